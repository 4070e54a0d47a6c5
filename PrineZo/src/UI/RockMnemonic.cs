using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace PrineZo.UI;

/// Windows Forms renders an ampersand as an underlined access key, so captions such as
/// "Schedule &amp; Automation" would underline a letter instead of showing the ampersand.
/// The captions stay untouched; only the rendering flag changes.
public static class RockMnemonic
{
    /// Walks a form tree and switches mnemonic processing off on every label and button.
    public static void Apply(Control root)
    {
        // Runs before the layout capture and the text fit, so captions are measured with mnemonic
        // processing already off and an ampersand counts as a printed character.
        Visit(root);
        RockBottomBarLayout.Capture(root);
        StyleCTextGuard.Fit(root);
        if (root is Form form)
        {
            RockBottomBarLayout.Attach(form);
        }
    }

    private static void Visit(Control control)
    {
        if (control is Label label)
        {
            label.UseMnemonic = false;
        }
        else if (control is ButtonBase button)
        {
            button.UseMnemonic = false;
        }
        // Catches controls that are added to the form after I apply it.
        control.ControlAdded -= ChildAdded;
        control.ControlAdded += ChildAdded;
        foreach (Control child in control.Controls)
        {
            Visit(child);
        }
    }

    private static void ChildAdded(object? sender, ControlEventArgs e)
    {
        if (e.Control is not null)
        {
            Visit(e.Control);
        }
    }
}
