using System.Windows.Forms;

namespace PrineZo.Security;

/// <summary>
/// While a kiosk or display PC is locked, the key presses <see cref="KioskKeyLock"/> names are
/// swallowed before any of the program's windows sees them, so nobody can close or leave the
/// program from the keyboard.
/// </summary>
public static class KioskKeyboardHook
{
    private const int WmKeyDown = 0x0100;
    private const int WmSysKeyDown = 0x0104;

    private static readonly object Gate = new();
    private static KeyFilter? _filter;

    public static bool Engaged
    {
        get
        {
            lock (Gate)
            {
                return _filter != null;
            }
        }
    }

    public static void SetEngaged(bool engaged)
    {
        lock (Gate)
        {
            if (engaged && _filter == null)
            {
                _filter = new KeyFilter();
                Application.AddMessageFilter(_filter);
            }
            else if (!engaged && _filter != null)
            {
                Application.RemoveMessageFilter(_filter);
                _filter = null;
            }
        }
    }

    private sealed class KeyFilter : IMessageFilter
    {
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != WmKeyDown && m.Msg != WmSysKeyDown)
            {
                return false;
            }
            int key = (int)((long)m.WParam & 0xFFFF);
            Keys modifiers = Control.ModifierKeys;
            bool alt = m.Msg == WmSysKeyDown || (modifiers & Keys.Alt) == Keys.Alt;
            return KioskKeyLock.Blocks(alt, (modifiers & Keys.Control) == Keys.Control,
                (modifiers & Keys.Shift) == Keys.Shift, false, key);
        }
    }
}
