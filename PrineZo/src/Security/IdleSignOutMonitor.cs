using System.Windows.Forms;

namespace PrineZo.Security;

/// <summary>
/// Signs the person out of a kiosk or staff office PC that has been left untouched. Any key or
/// mouse input in the program's windows counts as activity. Once the idle time reaches the limit
/// less the warning, <see cref="FormStillThere"/> asks whether someone is still there; no answer
/// raises <see cref="SignOutRequested"/>. The decision is asked for on every tick, so it follows
/// the settings and whoever is signed in at that moment.
/// </summary>
public sealed class IdleSignOutMonitor : IDisposable
{
    private const int WmKeyDown = 0x0100;
    private const int WmSysKeyDown = 0x0104;
    private const int WmMouseMove = 0x0200;
    private const int WmLButtonDown = 0x0201;
    private const int WmRButtonDown = 0x0204;
    private const int WmMouseWheel = 0x020A;

    private readonly Func<IdleDecision> _decide;
    private readonly Func<Form> _owner;
    private readonly ActivityFilter _filter;
    private readonly System.Windows.Forms.Timer _timer = new() { Interval = 1000 };
    private bool _asking;
    private bool _started;

    public event EventHandler<IdleKind>? SignOutRequested;

    public IdleSignOutMonitor(Func<IdleDecision> decide, Func<Form> owner)
    {
        _decide = decide ?? throw new ArgumentNullException(nameof(decide));
        _owner = owner ?? throw new ArgumentNullException(nameof(owner));
        _filter = new ActivityFilter();
        _timer.Tick += OnTick;
    }

    /// <summary>When the last key or mouse input was seen.</summary>
    public DateTime LastActivityUtc => _filter.LastUtc;

    public void Start()
    {
        if (_started)
        {
            return;
        }
        _started = true;
        _filter.LastUtc = DateTime.UtcNow;
        Application.AddMessageFilter(_filter);
        _timer.Start();
    }

    public void Stop()
    {
        if (!_started)
        {
            return;
        }
        _started = false;
        _timer.Stop();
        Application.RemoveMessageFilter(_filter);
    }

    public void Dispose()
    {
        Stop();
        _timer.Dispose();
    }

    private void OnTick(object? sender, EventArgs e)
    {
        if (_asking)
        {
            return;
        }
        IdleDecision decision = _decide();
        if (decision.Kind == IdleKind.None || decision.TimeoutSeconds <= 0)
        {
            // Nothing to watch now; idle time starts counting when a decision applies.
            _filter.LastUtc = DateTime.UtcNow;
            return;
        }

        int idleSeconds = (int)(DateTime.UtcNow - _filter.LastUtc).TotalSeconds;
        if (idleSeconds < decision.TimeoutSeconds - decision.WarningSeconds)
        {
            return;
        }

        Form owner = _owner();
        if (owner == null || owner.IsDisposed)
        {
            return;
        }

        _asking = true;
        try
        {
            if (FormStillThere.Ask(owner, decision.WarningSeconds))
            {
                _filter.LastUtc = DateTime.UtcNow;
                return;
            }
            _filter.LastUtc = DateTime.UtcNow;
            SignOutRequested?.Invoke(this, decision.Kind);
        }
        finally
        {
            _asking = false;
        }
    }

    private sealed class ActivityFilter : IMessageFilter
    {
        public DateTime LastUtc { get; set; } = DateTime.UtcNow;

        public bool PreFilterMessage(ref Message m)
        {
            switch (m.Msg)
            {
                case WmKeyDown:
                case WmSysKeyDown:
                case WmMouseMove:
                case WmLButtonDown:
                case WmRButtonDown:
                case WmMouseWheel:
                    LastUtc = DateTime.UtcNow;
                    break;
            }
            return false;
        }
    }
}
