using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// Honest friction for a Clerk document purge.
///
/// One document is IRREVERSIBLE once purged. A routine modal invites reflex
/// confirmation, so the Clerk must TYPE the confirmation word to arm the red
/// Delete button.
///
/// Modal and in its own window.
/// </summary>
public partial class FormClerkPurgeConfirm : Form
{
    public FormClerkPurgeConfirm()
    {
        InitializeComponent();

        // Tooltips, Alt underlines, theme colors.
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);

        ButtonDelete.SetChromeFace(Color.FromArgb(220, 38, 38));
        ButtonDelete.ForeColor = Color.White;
        ButtonCancel.IsPrimary = false;
        ButtonCancel.SetChromeFace(Color.FromArgb(226, 232, 240));
        ButtonCancel.ForeColor = RockTheme.Label;

        // Checks the still-empty box, so Delete always starts disarmed, whatever the designer set.
        ApplyWord();
    }

    /// <summary>What the Clerk typed; the caller checks it with ClerkPurgeConfirm.AcceptsWord.</summary>
    public string TypedWord => TextConfirm.Text;

    /// <summary>
    /// Name the document. The prompt must say WHAT is going, because arming the
    /// button through this gate is the whole of the protection.
    /// </summary>
    public void SetDocument(string title, string date)
    {
        LabelPrompt.Text = string.Format(
            System.Globalization.CultureInfo.CurrentCulture,
            Strings.Get("ClerkPurge_LabelPrompt"),
            title ?? string.Empty,
            date ?? string.Empty);
    }

    /// <summary>
    /// Builds the gate exactly as it would appear, with a sample document, for
    /// FormScreenCheck: the gate's OWN geometry.
    /// </summary>
    public static FormClerkPurgeConfirm OpenForScreenCheck()
    {
        FormClerkPurgeConfirm gate = new();
        // Sample text only, to fill the prompt for the layout check. No stored document is
        // involved.
        gate.SetDocument("Board minutes", "3/2/2026");
        return gate;
    }

    private void TextConfirm_TextChanged(object sender, EventArgs e)
    {
        ApplyWord();
    }

    private void ApplyWord()
    {
        ButtonDelete.Enabled = ClerkPurgeConfirm.AcceptsWord(TextConfirm.Text);
    }

    private void ButtonDelete_Click(object sender, EventArgs e)
    {
        // Enabled already says it; this repeats it so the invariant — the only
        // route to the delete is through the typed word — does not rest on the
        // property alone.
        if (!ClerkPurgeConfirm.AcceptsWord(TextConfirm.Text))
        {
            // The Delete button was enabled without a valid word, so re-sync it and leave
            // DialogResult unset, keeping the dialog open.
            ApplyWord();
            return;
        }

        // OK is reached only after the word check above. The caller still checks TypedWord with
        // AcceptsWord before purging.
        DialogResult = DialogResult.OK;
        Close();
    }

    private void ButtonCancel_Click(object sender, EventArgs e)
    {
        // Enter and Escape both land here, because the designer makes Cancel both AcceptButton and
        // CancelButton. A reflex keypress never confirms.
        DialogResult = DialogResult.Cancel;
        Close();
    }
}
