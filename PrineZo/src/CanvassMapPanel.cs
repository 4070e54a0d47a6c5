/*
 * Hosts a WebView2 page that shows an OpenStreetMap map and talks to it in JSON web messages. Each
 * public command serializes an object with an "op" field and passes it to Send. Send holds the
 * command in _pending until the page posts a "ready" event, and OnMessage then flushes the queue
 * in order and raises MapReady. Messages coming back from the page turn into ShapeCompleted or
 * PinClicked events, or into a warning that is logged once. Startup waits until the control has a
 * handle and is visible, and a failed navigation hides the browser behind a fallback label.
 */
namespace PrineZo;

using System.Text.Json;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using PrineZo.UI;

/// <summary>
/// An OpenStreetMap view for marking the area as a shape.
/// </summary>
public sealed partial class CanvassMapPanel : UserControl
{
    /// <summary>
    /// This becomes true only when the page reports "ready". Until then Send queues commands rather
    /// than posting them.
    /// </summary>
    private bool _ready;
    /// <summary>
    /// This makes the tile-failure warning appear at most once for each panel instance.
    /// </summary>
    private bool _tilesLogged;
    private bool _starting;
    private bool _started;

    /// <summary>
    /// The field is not readonly because ReplacePage swaps in a new WebView2.
    /// </summary>
    private WebView2 _page = new()
    {
        Dock = DockStyle.Fill,
        Name = "WebViewCanvassMap",
    };

    /// <summary>
    /// The label starts hidden under the page. Fail sets its text and brings it to the front.
    /// </summary>
    private readonly Label _fallback = new()
    {
        Dock = DockStyle.Fill,
        Visible = false,
        TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
    };

    /// <summary>
    /// Commands wait here in send order until the "ready" message flushes them.
    /// </summary>
    private readonly List<string> _pending = new();

    public CanvassMapPanel()
    {
        LorleVelToolTips.Attach(this);
        Name = "PanelCanvassMap";
        BackColor = System.Drawing.Color.White;
        _fallback.Name = "LabelMapFallback";
        _fallback.Font = new System.Drawing.Font("Segoe UI", 12F);
        _fallback.ForeColor = System.Drawing.Color.FromArgb(71, 85, 105);
        _fallback.Padding = new Padding(16);
        // Every page this control creates is registered with WebView2Release, both here and in
        // ReplacePage.
        WebView2Release.Watch(_page);
        Controls.Add(_page);
        Controls.Add(_fallback);
    }

    public event EventHandler? MapReady;

    public event EventHandler<string>? ShapeCompleted;

    public event Action<int, int>? PinClicked;

    /// <summary>
    /// Having a handle, being visible and having a visible parent can each be the last condition to
    /// become true, so all three hooks try to start.
    /// </summary>
    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        StartWhenShown();
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);
        StartWhenShown();
    }

    protected override void OnParentVisibleChanged(EventArgs e)
    {
        base.OnParentVisibleChanged(e);
        StartWhenShown();
    }

    /// <summary>
    /// Starts once, from a later message-loop turn, and only when the panel is showing.
    /// </summary>
    private void StartWhenShown()
    {
        // This returns until every condition holds, so repeated handle or visibility changes
        // cannot start the page twice.
        if (_started || _starting || IsDisposed || Disposing || !IsHandleCreated || !Visible)
        {
            return;
        }

        // BeginInvoke runs the start on a later message-loop turn, and the returned task is
        // discarded.
        _ = BeginInvoke(() => { _ = StartAsync(); });
    }

    public void CenterOn(double latitude, double longitude, int zoom)
    {
        // The anonymous object serializes with its property names as written, for example
        // {"op":"center","latitude":…,"longitude":…,"zoom":…}.
        Send(JsonSerializer.Serialize(new { op = "center", latitude, longitude, zoom }));
    }

    public void SetMode(string mode)
    {
        Send(JsonSerializer.Serialize(new { op = "mode", mode }));
    }

    public void FinishShape()
    {
        Send(JsonSerializer.Serialize(new { op = "finish" }));
    }

    public void FitShape(int maxZoom = 17)
    {
        Send(JsonSerializer.Serialize(new { op = "fit", maxZoom }));
    }

    public void ShowShape(string text)
    {
        var corners = new List<object>();
        // Text that cannot be read sends an empty corner list, which has the same effect as
        // ClearShape.
        if (CanvassBoundary.TryReadShape(text, out _, out var read))
        {
            foreach (var corner in read)
            {
                corners.Add(new { lat = corner.Latitude, lng = corner.Longitude });
            }
        }

        Send(JsonSerializer.Serialize(new { op = "shape", corners }));
    }

    public void ClearShape()
    {
        Send(JsonSerializer.Serialize(new { op = "shape", corners = Array.Empty<object>() }));
    }

    public void ShowNote(string text)
    {
        // A null note is sent as an empty string.
        Send(JsonSerializer.Serialize(new { op = "note", text = text ?? string.Empty }));
    }

    public void ShowPins(
        IEnumerable<CanvassStopRow> stops,
        int selectedStreetId,
        string legendTitle,
        Func<int, int, string> ownerName)
    {
        Send(CanvassMapView.PinsCommand(stops, selectedStreetId, legendTitle, ownerName));
    }

    /// <summary>
    /// Puts a fresh page in place and lets the previous one go.
    /// </summary>
    private void ReplacePage()
    {
        // The new page is added before the old one is detached, so the control always holds a
        // page.
        var previous = _page;
        _page = new WebView2
        {
            Dock = DockStyle.Fill,
            Name = "WebViewCanvassMap",
        };
        WebView2Release.Watch(_page);
        Controls.Add(_page);
        WebView2Release.Detach(previous);
    }

    private void OnTileRequest(object? sender, CoreWebView2WebResourceRequestedEventArgs e)
    {
        // SetHeader can throw ArgumentException. Each header is tried separately, so a rejected
        // one leaves the request as it was and does not block the other.
        try
        {
            e.Request.Headers.SetHeader("User-Agent", "LorleVel/1.0 (church neighborhood canvass; https://churchapp.example)");
        }
        catch (ArgumentException)
        {
        }

        try
        {
            e.Request.Headers.SetHeader("Referer", "https://churchapp.example/canvass");
        }
        catch (ArgumentException)
        {
        }
    }

    private void OnMessage(object? sender, CoreWebView2WebMessageReceivedEventArgs e)
    {
        string text;
        try
        {
            // A message that cannot be read as a string is logged and dropped.
            text = e.TryGetWebMessageAsString();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("OpenStreetMap street map sent a message that could not be read.", ex);
            return;
        }

        try
        {
            using var message = JsonDocument.Parse(text);
            var root = message.RootElement;
            // A missing "event" property gives an empty kind that matches no case, so the message
            // is ignored.
            var kind = root.TryGetProperty("event", out var value) ? value.GetString() ?? string.Empty : string.Empty;
            switch (kind)
            {
                case "ready":
                    _ready = true;
                    // Queued commands go out in the order they were sent. The queue is cleared
                    // afterwards even if CoreWebView2 is null and nothing was posted.
                    foreach (var json in _pending)
                    {
                        _page.CoreWebView2?.PostWebMessageAsString(json);
                    }

                    _pending.Clear();
                    MapReady?.Invoke(this, EventArgs.Empty);
                    break;

                case "shape":
                    var shape = root.TryGetProperty("text", out var shapeText) ? shapeText.GetString() ?? string.Empty : string.Empty;
                    ShapeCompleted?.Invoke(this, shape);
                    break;

                case "pin":
                case "street":
                    // A missing or non-numeric id becomes 0. A street click with no stopId
                    // therefore raises PinClicked(0, streetId).
                    var stopId = root.TryGetProperty("stopId", out var stop) && stop.ValueKind == JsonValueKind.Number ? stop.GetInt32() : 0;
                    var street = root.TryGetProperty("streetId", out var on) && on.ValueKind == JsonValueKind.Number ? on.GetInt32() : 0;
                    PinClicked?.Invoke(stopId, street);
                    break;

                case "tiles":
                    if (!_tilesLogged)
                    {
                        _tilesLogged = true;
                        SimpleFileLogger.LogWarning("OpenStreetMap map tiles did not load for the street map.");
                    }

                    break;
            }
        }
        catch (Exception ex)
        {
            // Bad JSON or a value of the wrong type is logged together with the raw message text.
            SimpleFileLogger.LogWarning("OpenStreetMap street map message could not be used. " + text, ex);
        }
    }

    private void Send(string json)
    {
        if (IsDisposed)
        {
            return;
        }

        // Posting needs both the ready flag and a live CoreWebView2. Otherwise the command is
        // queued, and only a later "ready" message flushes it.
        if (_ready && _page.CoreWebView2 is not null)
        {
            _page.CoreWebView2.PostWebMessageAsString(json);
            return;
        }

        _pending.Add(json);
    }

    private void Fail(string detail, Exception? ex = null)
    {
        SimpleFileLogger.LogWarning(detail, ex);
        // Hiding the browser and raising the label leaves a readable message in place of the map.
        _page.Visible = false;
        _fallback.Text = Strings.Get("Canvass_MapUnavailable");
        _fallback.Visible = true;
        _fallback.BringToFront();
    }

    private void OnNavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs e)
    {
        // Only a failed navigation is handled here, and a successful one leaves the view
        // unchanged.
        if (!e.IsSuccess)
        {
            Fail("OpenStreetMap street map did not open. Navigation " + e.WebErrorStatus);
        }
    }
}
