/*
 * Shows a live list of pending "NurseryPickup" requests from the database and lets staff show,
 * reject or clear each one. The timer tick and the Load event both call RefreshListAsync, which
 * reads the queue, compares its ids with the previous poll to spot arrivals, and rebuilds the rows
 * through DrawRows only when the ordered id list has changed. Each row's buttons route through
 * ActAsync, which runs the chosen action, shows any staff note and then forces a fresh redraw. A
 * static field keeps one screen open at a time for Open to reuse.
 */
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Media;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// Live approval screen. A background timer refreshes the queue every two
/// seconds and brings the window forward when a new request arrives, so
/// nothing waits for a button press.
/// </summary>
public partial class FormProPresenterRequests : Form
{
    /// <summary>
    /// The instance Open reuses; the FormClosed handler attached in Open clears it, so a closed
    /// form is never shown again.
    /// </summary>
    private static FormProPresenterRequests? _open;

    private readonly System.Windows.Forms.Timer _timer;
    /// <summary>
    /// Ids from the last poll; a row counts as newly arrived only when its id is missing here.
    /// </summary>
    private readonly HashSet<int> _seen = [];
    /// <summary>
    /// Ids of the last drawn list, comma-joined in query order; while it matches, repeated polls
    /// leave the existing row controls in place.
    /// </summary>
    private string _signature = string.Empty;
    /// <summary>
    /// Stays false until the first poll finishes, so requests already waiting when the screen opens
    /// fill _seen without raising the arrival alert.
    /// </summary>
    private bool _primed;
    /// <summary>
    /// Set while a refresh runs; a call arriving meanwhile returns at once instead of starting a
    /// second pass.
    /// </summary>
    private bool _refreshing;

    public FormProPresenterRequests()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        _timer = new System.Windows.Forms.Timer { Interval = 2000 };
        // A Windows Forms timer raises Tick on the UI thread, and ConfigureAwait(true) keeps the
        // continuation there so controls can be touched.
        _timer.Tick += async (_, _) => await RefreshListAsync().ConfigureAwait(true);
        Load += async (_, _) => await RefreshListAsync().ConfigureAwait(true);
        // Stops further ticks from refreshing a form that has closed.
        FormClosed += (_, _) => _timer.Stop();
        _timer.Start();
    }

    /// <summary>Opens (or re-focuses) the approval screen.</summary>
    public static void Open()
    {
        // An existing instance is reused only when Keep accepts it; otherwise a new screen is
        // built.
        if (_open != null && CapturePassLanguage.Keep(_open))
        {
            // ShowOwnedInFront (not just Activate) so the screen comes to the
            // front even while child forms are covering it.
            OwnedDialog.ShowOwnedInFront(PrineZoMain.Instance, _open);
            return;
        }
        _open = new FormProPresenterRequests();
        CapturePassLanguage.Note(_open);
        _open.FormClosed += (_, _) => _open = null;
        OwnedDialog.ShowOwnedInFront(PrineZoMain.Instance, _open);
    }

    private async Task RefreshListAsync()
    {
        // Skips ticks that arrive after the form has been disposed.
        if (_refreshing || IsDisposed) return;
        _refreshing = true;
        try
        {
            var rows = PrineZoDatabase.Instance.ListPendingProPresenterRequests("NurseryPickup");
            var arrived = false;
            var ids = new HashSet<int>();
            foreach (var row in rows)
            {
                ids.Add(row.Id);
                // Example: _seen holds {4,7} and the query returns 4,7,9, so 9 is new and arrived
                // becomes true; returning only 4 raises nothing.
                if (_primed && !_seen.Contains(row.Id)) arrived = true;
            }
            // _seen is replaced rather than merged, so an id that leaves the queue and later
            // reappears alerts again.
            _seen.Clear();
            foreach (var id in ids) _seen.Add(id);
            _primed = true;

            // Order matters here: the same ids in a new order, "4,7" then "7,4", also trigger a
            // redraw.
            var signature = string.Join(",", rows.Select(row => row.Id.ToString(CultureInfo.InvariantCulture)));
            if (signature != _signature)
            {
                _signature = signature;
                DrawRows(rows);
            }

            // The alert runs after drawing, so the new row is already on screen when the window
            // activates.
            if (arrived)
            {
                LabelNotice.Visible = true;
                LabelNotice.Text = Strings.ProPresenterRequests_LabelNotice_Text;
                SystemSounds.Exclamation.Play();
                Activate();
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("ProPresenter request list failed.", exception);
        }
        finally
        {
            // Releases the guard even after a logged failure, so the next tick can try again.
            _refreshing = false;
        }
    }

    private void DrawRows(List<ProPresenterRequestRow> rows)
    {
        LabelEmpty.Visible = rows.Count == 0;
        // Controls are collected first because removing them while enumerating PanelRows.Controls
        // would change the collection mid-loop.
        var doomed = new List<Control>();
        foreach (Control control in PanelRows.Controls)
        {
            if (control != LabelEmpty) doomed.Add(control);
        }
        foreach (var control in doomed)
        {
            PanelRows.Controls.Remove(control);
            control.Dispose();
        }

        var y = rows.Count == 0 ? 56 : 4;
        foreach (var row in rows)
        {
            var panel = BuildRow(row);
            panel.Location = new Point(4, y);
            // Example: a client width of 1008 gives 980; anything below 988 falls back to 960.
            panel.Width = Math.Max(960, PanelRows.ClientSize.Width - 28);
            PanelRows.Controls.Add(panel);
            // Rows are 64 high with an 8-pixel gap, so they land at y = 4, 76, 148 and so on.
            y += panel.Height + 8;
        }
    }

    private Panel BuildRow(ProPresenterRequestRow row)
    {
        var panel = new Panel { Height = 64, BackColor = RockTheme.Card };
        panel.Controls.Add(new Label
        {
            Text = row.PickupCode,
            Font = new Font("Segoe UI Semibold", 14F),
            ForeColor = RockTheme.Label,
            Location = new Point(8, 16),
            Size = new Size(140, 32)
        });
        panel.Controls.Add(new Label
        {
            Text = row.RequestedBy,
            Font = new Font("Segoe UI", 12F),
            ForeColor = RockTheme.Label,
            Location = new Point(156, 18),
            Size = new Size(200, 28)
        });
        panel.Controls.Add(new Label
        {
            Text = row.RequestedAt.ToString("t", CultureInfo.CurrentCulture),
            Font = new Font("Segoe UI", 12F),
            ForeColor = RockTheme.Label,
            Location = new Point(364, 18),
            Size = new Size(140, 28)
        });

        var showButton = new RockPillButton
        {
            Name = "ButtonShowRequest",
            Text = Strings.ProPresenterRequests_ButtonShow_Text,
            CenterText = true,
            IsPrimary = true,
            ForeColor = Color.White,
            Font = new Font("Segoe UI Semibold", 15F),
            Location = new Point(500, 8),
            Size = new Size(120, 48)
        };
        LorleVelToolTips.Set(showButton, "ProPresenterRequests_ButtonShow_ToolTip", false);
        // Copies the id into a local that the three click handlers capture.
        var requestId = row.Id;
        showButton.Click += async (_, _) => await ActAsync(requestId, NurseryProPresenter.ShowQueuedAsync).ConfigureAwait(true);
        panel.Controls.Add(showButton);

        var rejectButton = new RockPillButton
        {
            Name = "ButtonRejectRequest",
            Text = Strings.ProPresenterRequests_ButtonReject_Text,
            CenterText = true,
            IsDanger = true,
            Font = new Font("Segoe UI Semibold", 15F),
            Location = new Point(632, 8),
            Size = new Size(160, 48)
        };
        LorleVelToolTips.Set(rejectButton, "ProPresenterRequests_ButtonReject_ToolTip", false);
        // Reject is synchronous, so its result is wrapped in a completed task to fit ActAsync's
        // signature.
        rejectButton.Click += async (_, _) => await ActAsync(requestId, id => Task.FromResult(NurseryProPresenter.Reject(id))).ConfigureAwait(true);
        panel.Controls.Add(rejectButton);

        var clearButton = new RockPillButton
        {
            Name = "ButtonClearRequest",
            Text = Strings.ProPresenterRequests_ButtonClear_Text,
            CenterText = true,
            IsLight = true,
            Font = new Font("Segoe UI Semibold", 15F),
            Location = new Point(804, 8),
            Size = new Size(160, 48)
        };
        LorleVelToolTips.Set(clearButton, "ProPresenterRequests_ButtonClear_ToolTip", false);
        clearButton.Click += async (_, _) => await ActAsync(requestId, NurseryProPresenter.ClearQueuedAsync).ConfigureAwait(true);
        panel.Controls.Add(clearButton);

        return panel;
    }

    /// <summary>
    /// A thrown action is logged and turned into a result whose StaffNote comes from InlineStatus;
    /// the notice label changes only for a non-blank note, and an earlier note stays visible
    /// otherwise.
    /// </summary>
    private async Task ActAsync(int requestId, Func<int, Task<NurseryScreenResult>> action)
    {
        NurseryScreenResult result;
        try
        {
            result = await action(requestId).ConfigureAwait(true);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("ProPresenter request action failed.", exception);
            result = new NurseryScreenResult { StaffNote = ErrorReportClassifier.InlineStatus("ProPresenter") };
        }
        if (!string.IsNullOrWhiteSpace(result.StaffNote))
        {
            LabelNotice.Visible = true;
            LabelNotice.Text = result.StaffNote;
        }
        // Clearing the signature forces RefreshListAsync to redraw even when the id list is
        // unchanged.
        _signature = string.Empty;
        await RefreshListAsync().ConfigureAwait(true);
    }

    private void ButtonClose_Click(object sender, EventArgs e)
    {
        Close();
    }
}
