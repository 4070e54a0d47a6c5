using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace PrineZo.Security;

/// <summary>
/// Hides or disables the buttons a WinForms screen may not use at the current level.
///
/// The needed level is read from the button's name: Send/Upload/Publish/Notify need Send,
/// Email/Print/Export/Pdf need Email &amp; Print, Save/Delete/Create/New/Edit/Generate/Add/Remove/
/// Approve/... need Create &amp; Edit. Close, Help, Cancel, Preview, View, Login, Refresh and
/// Keyboard buttons stay open whatever level a screen has.
/// </summary>
public static class ScreenAccessUi
{
    private static readonly ConditionalWeakTable<Button, object> Concealed = new();

    /// <summary>
    /// Levels are read once per call, so a later sign-in needs Conceal to run again.
    /// </summary>
    public static void Conceal(Control? root, string? screenKey)
    {
        if (root == null || string.IsNullOrWhiteSpace(screenKey))
        {
            return;
        }
        var level = ScreenAccessRuntime.Level(screenKey);
        Walk(root, level);
    }

    /// <summary>Shows or hides a single control.</summary>
    public static void Show(Control? control, bool allowed)
    {
        if (control == null)
        {
            return;
        }
        control.Visible = allowed;
    }

    private static void Walk(Control root, ScreenAccessLevel level)
    {
        foreach (Control child in root.Controls)
        {
            if (child is Button button)
            {
                Apply(button, level);
            }
            // Recurses into containers so nested buttons are also checked.
            if (child.HasChildren)
            {
                Walk(child, level);
            }
        }
    }

    private static void Apply(Button button, ScreenAccessLevel level)
    {
        // Unrecognised names return null and the button is left as it is.
        var required = Required(button.Name);
        if (required == null)
        {
            return;
        }

        var allowed = ScreenAccessMap.Allows(level, required.Value);
        // An allowed button keeps what its own screen set (FormContact hides a mailbox with no
        // address); only a button this class hid or disabled is given back.
        if (allowed && !Concealed.TryGetValue(button, out _))
        {
            return;
        }
        Concealed.Remove(button);
        if (!allowed)
        {
            Concealed.Add(button, new object());
        }

        // Buttons inside a TableLayoutPanel are disabled rather than hidden.
        if (button.Parent is TableLayoutPanel)
        {
            button.Enabled = allowed;
            return;
        }

        try
        {
            button.Visible = allowed;
        }
        catch (ArgumentException)
        {
            button.Enabled = allowed;
        }
    }

    private static ScreenAccessLevel? Required(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        // Checked first because names are matched by substring: a button named ViewSend stays
        // open.
        if (Has(name, "Close") || Has(name, "Help") || Has(name, "Cancel") || Has(name, "Preview")
            || Has(name, "View") || Has(name, "Login") || Has(name, "Refresh") || Has(name, "Keyboard"))
        {
            return null;
        }
        // Order matters: a name holding both Send and Email needs Send, the strongest match.
        if (Has(name, "Send") || Has(name, "Upload") || Has(name, "Publish") || Has(name, "Notify"))
        {
            return ScreenAccessLevel.Send;
        }
        if (Has(name, "Email") || Has(name, "Print") || Has(name, "Export") || Has(name, "Pdf"))
        {
            return ScreenAccessLevel.EmailPrint;
        }
        if (Has(name, "Save") || Has(name, "Delete") || Has(name, "Create") || Has(name, "New")
            || Has(name, "Edit") || Has(name, "Generate") || Has(name, "Add") || Has(name, "Remove")
            || Has(name, "Approve") || Has(name, "Import") || Has(name, "Sync") || Has(name, "Manage")
            || Has(name, "Adopt") || Has(name, "Submit") || Has(name, "Scan"))
        {
            return ScreenAccessLevel.CreateEdit;
        }
        return null;
    }

    /// <summary>
    /// Substring match ignoring case: "btnRenew" contains New and needs Create &amp; Edit.
    /// </summary>
    private static bool Has(string name, string token) =>
        name.Contains(token, StringComparison.OrdinalIgnoreCase);
}
