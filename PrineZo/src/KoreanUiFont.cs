/*
 * When the app language is Korean, replaces control fonts that cannot show Hangul with a similar
 * font that can. Install hooks Application.Idle, removing the handler first so repeat calls do not
 * add it twice. Each idle pass walks every open form that LorleVelAppIcon.CanTouch allows, through
 * its whole control tree. Fonts made here are kept per control in a weak table, so a later
 * replacement can dispose the one it supersedes.
 */
using System.Runtime.CompilerServices;

namespace PrineZo;

public static class KoreanUiFont
{
    private static readonly ConditionalWeakTable<Control, Font> Owned = new();

    public static void Install()
    {
        Application.Idle -= OnIdle;
        Application.Idle += OnIdle;
    }

    public static void Apply(Control? root)
    {
        if (root == null || !AppLanguage.UsingKorean)
        {
            return;
        }

        ApplyOne(root);
        foreach (Control child in root.Controls)
        {
            Apply(child);
        }
    }

    private static void OnIdle(object? sender, EventArgs e)
    {
        if (!AppLanguage.UsingKorean)
        {
            return;
        }

        // Copies the open-forms list first, so the loop does not run over the live collection
        // while fonts change.
        foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
        {
            if (LorleVelAppIcon.CanTouch(form))
            {
                Apply(form);
            }
        }
    }

    private static void ApplyOne(Control control)
    {
        var current = control.Font;
        if (OutputFonts.SupportsHangul(current.FontFamily.Name))
        {
            return;
        }

        var replacement = OutputFonts.CreateLike(current);
        // A replacement that still lacks Hangul is disposed, and the control keeps its font.
        if (!OutputFonts.SupportsHangul(replacement.FontFamily.Name))
        {
            replacement.Dispose();
            return;
        }

        control.Font = replacement;
        // Only a font this class created earlier is disposed, after the control has switched away
        // from it; fonts from elsewhere are left alone.
        if (Owned.TryGetValue(control, out var previous))
        {
            Owned.Remove(control);
            previous.Dispose();
        }

        Owned.Add(control, replacement);
    }
}
