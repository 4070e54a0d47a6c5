namespace PrineZo;

using System.Reflection;
using System.Windows.Forms;

public static partial class ManualScreenshotLanguageRefresh
{
    private static int _applying;

    /// <summary>True while a form's captions are being put into the current language.</summary>
    public static bool IsApplying => System.Threading.Volatile.Read(ref _applying) > 0;

    /// <summary>
    /// Puts an open form's captions into the current UI language: the window title and each
    /// control field whose caption has a Strings entry named after the screen, the field and the
    /// property ("Visitor_ButtonRegisterVisitor_Text" for FormVisitor's ButtonRegisterVisitor).
    /// </summary>
    public static void Apply(Form form)
    {
        if (form == null || form.IsDisposed)
        {
            return;
        }
        System.Threading.Interlocked.Increment(ref _applying);
        using (new ApplyScope())
        {
            string screen = form.GetType().Name;
            if (screen.StartsWith("Form", StringComparison.Ordinal) && screen.Length > 4)
            {
                screen = screen.Substring(4);
            }
            if (TryCaption(screen + "_Form_Text", out string title))
            {
                form.Text = title;
            }
            foreach (FieldInfo field in form.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.GetValue(form) is Control control && !control.IsDisposed
                    && TryCaption(screen + "_" + field.Name + "_Text", out string text))
                {
                    control.Text = text;
                }
            }
        }
    }

    private static bool TryCaption(string key, out string text)
    {
        // Strings.Get answers with the key itself when no entry has that name.
        text = Strings.Get(key);
        return !string.Equals(text, key, StringComparison.Ordinal);
    }
}
