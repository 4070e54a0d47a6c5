namespace PrineZo;

/// <summary>
/// Listens for the stage pedal, which sends the layout's next and back keys (PageDown and PageUp
/// by default). Keys are caught in the program's own message loop before any window handles
/// them, so a press counts whichever LorleVel window has the focus. The stage layout editor can
/// arm a one-time probe that reports the next key pressed.
/// </summary>
public static class StagePedalHook
{
    private const int WM_KEYDOWN = 0x0100;
    private const int WM_SYSKEYDOWN = 0x0104;

    private static readonly object Gate = new object();
    private static Filter? _filter;
    private static bool _live;
    private static Keys _next = Keys.PageDown;
    private static Keys _back = Keys.PageUp;
    private static Action<StagePedalPress>? _onPress;
    private static Action<int>? _probe;

    /// <summary>Turns the pedal on or off for the given layout; while on, presses go to <paramref name="onPress"/>.</summary>
    public static void SetLive(bool live, StageLayoutProfile? layout = null, Action<StagePedalPress>? onPress = null, IntPtr handle = default)
    {
        lock (Gate)
        {
            _live = live && onPress is not null;
            _onPress = _live ? onPress : null;
            StageLayoutProfile profile = layout ?? StageLayoutProfile.Classic();
            _next = KeyOf(profile.PedalNext, Keys.PageDown);
            _back = KeyOf(profile.PedalBack, Keys.PageUp);
            Sync();
        }
    }

    /// <summary>Reports the next key pressed to <paramref name="probe"/> once; null disarms the probe.</summary>
    public static void ArmProbe(Action<int>? probe)
    {
        lock (Gate)
        {
            _probe = probe;
            Sync();
        }
    }

    // The filter is installed only while the pedal is live or a probe is armed.
    private static void Sync()
    {
        bool wanted = _live || _probe is not null;
        if (wanted && _filter is null)
        {
            _filter = new Filter();
            Application.AddMessageFilter(_filter);
        }
        else if (!wanted && _filter is not null)
        {
            Application.RemoveMessageFilter(_filter);
            _filter = null;
        }
    }

    private static Keys KeyOf(string name, Keys fallback)
        => Enum.TryParse((name ?? string.Empty).Trim(), true, out Keys key) && key != Keys.None ? key : fallback;

    // True when the key was the pedal's and was handled here.
    private static bool Heard(Keys key)
    {
        Action<int>? probe;
        Action<StagePedalPress>? press = null;
        bool forward = false;
        lock (Gate)
        {
            probe = _probe;
            if (probe is not null)
            {
                _probe = null;
                Sync();
            }
            else if (_live && (key == _next || key == _back))
            {
                press = _onPress;
                forward = key == _next;
            }
        }
        if (probe is not null)
        {
            probe((int)key);
            return true;
        }
        if (press is null) return false;
        press(new StagePedalPress(forward, (int)key));
        return true;
    }

    private sealed class Filter : IMessageFilter
    {
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != WM_KEYDOWN && m.Msg != WM_SYSKEYDOWN) return false;
            Keys key = (Keys)(unchecked((int)(long)m.WParam) & 0xFFFF);
            return Heard(key);
        }
    }
}
