/*
 * Asks the user what to do with unsaved worship changes and returns one of three choices: save,
 * drop or stay. The short Show overload fills in localized strings and forwards to the full one.
 * The full overload first lets DemoCapturePrompt.TryAutoAnswer supply an answer, which it maps
 * back to a choice by button label. Only if no answer comes back does it build
 * WorshipUnsavedDialog, clear splashes and show it in front of the owner. The dialog reuses the
 * FormPromptResponse layout and fills its three response buttons; on load it widens them to a
 * shared size that fits the longest label.
 */
namespace PrineZo;

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineZo.UI;
static class WorshipUnsavedPrompt
{
    /// <summary>
    /// The tooltip arguments are passed as keys rather than resolved text, unlike the other
    /// strings, and reach LorleVelToolTips.Set unchanged.
    /// </summary>
    public static WorshipUnsavedChoice Show(Form owner) => Show(owner,
        Strings.Get("Worship_UnsavedTitle"), Strings.Get("Worship_UnsavedMessage"),
        Strings.Get("Worship_UnsavedSave"), Strings.Get("Worship_UnsavedDiscard"), Strings.Get("Worship_UnsavedCancel"),
        "Worship_UnsavedSave_ToolTip", "Worship_UnsavedDiscard_ToolTip", "Worship_UnsavedCancel_ToolTip");

    public static WorshipUnsavedChoice Show(Form owner, string title, string message,
        string save, string discard, string cancel, string saveTip, string discardTip, string cancelTip)
    {
        if (DemoCapturePrompt.TryAutoAnswer(false, string.Empty, save, discard, cancel, out string captured))
            return Map(captured, save, discard);
        using WorshipUnsavedDialog dialog = new(title, message, save, discard, cancel, saveTip, discardTip, cancelTip);
        StartupDialogGuard.ClearSplashes(dialog.Text);
        DialogResult answer = OwnedDialog.ShowFront(owner, dialog);
        // Any result other than OK or No yields Stay, so an unexpected result never saves or
        // discards.
        return answer switch
        {
            DialogResult.OK => WorshipUnsavedChoice.Save,
            DialogResult.No => WorshipUnsavedChoice.Drop,
            _ => WorshipUnsavedChoice.Stay
        };
    }

    /// <summary>
    /// Compares ordinally against the button labels, so an automatic answer must match a label
    /// exactly, case included; anything matching neither label becomes Stay.
    /// </summary>
    private static WorshipUnsavedChoice Map(string answer, string save, string discard) =>
        string.Equals(answer, save, StringComparison.Ordinal) ? WorshipUnsavedChoice.Save :
        string.Equals(answer, discard, StringComparison.Ordinal) ? WorshipUnsavedChoice.Drop :
        WorshipUnsavedChoice.Stay;
}

sealed class WorshipUnsavedDialog : FormPromptResponse
{
    public WorshipUnsavedDialog(string title, string message, string save, string discard, string cancel,
        string saveTip, string discardTip, string cancelTip)
    {
        Text = title;
        Label heading = FindLabel("LabelPageTitle"); heading.Text = title;
        Label text = FindLabel("LabelPrompt"); text.Text = message;
        Control stock = Controls.Find("PanelResponse", true).First(); stock.Visible = false;
        RockPillButton saveButton = FindButton("ButtonResponse1");
        RockPillButton discardButton = FindButton("ButtonResponse2");
        RockPillButton cancelButton = FindButton("ButtonResponse3");
        saveButton.Text = save; discardButton.Text = discard; cancelButton.Text = cancel;
        saveButton.Visible = discardButton.Visible = cancelButton.Visible = true;
        PaintSave(saveButton); PaintDiscard(discardButton);
        LorleVelToolTips.Set(saveButton, saveTip, true);
        LorleVelToolTips.Set(discardButton, discardTip, true);
        LorleVelToolTips.Set(cancelButton, cancelTip, true);
        // With these set, Enter clicks Save and Escape clicks Cancel.
        AcceptButton = saveButton; CancelButton = cancelButton;
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        RockPillButton save = FindButton("ButtonResponse1");
        RockPillButton discard = FindButton("ButtonResponse2");
        RockPillButton cancel = FindButton("ButtonResponse3");
        // Falls back to 48 px while the button has no height yet; the height also sets the minimum
        // horizontal padding used below.
        int height = save.Height > 0 ? save.Height : 48;
        int width = 200;
        foreach (RockPillButton button in new[] { save, discard, cancel })
        {
            Size measured = TextRenderer.MeasureText(button.Text ?? string.Empty, button.Font,
                new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
            // For example, with height 48 and a label measuring 180 px, width becomes max(200, 180
            // + 48) = 228; the widest result is then applied to all three buttons.
            width = Math.Max(width, measured.Width + Math.Max(24, height));
            button.AutoSize = false;
            button.CenterText = true;
        }
        foreach (RockPillButton button in new[] { save, discard, cancel })
            button.Size = new Size(width, height);
        // Three buttons with 16 px gaps plus 48 px of margin; at width 228 that is 48 + 3 × 244 =
        // 780. The form only grows here and never shrinks.
        int needed = (3 * 16) + (3 * (width + 16));
        if (needed > ClientSize.Width)
            ClientSize = new Size(needed, ClientSize.Height);
    }

    private static void PaintSave(RockPillButton button)
    {
        button.IsPrimary = button.IsLight = button.IsDanger = false;
        button.ForeColor = Color.White;
        button.SetChromeFace(Color.FromArgb(22, 163, 74));
    }

    private static void PaintDiscard(RockPillButton button)
    {
        button.IsPrimary = button.IsLight = false;
        button.IsDanger = true;
        button.SetChromeFace(null);
    }

    /// <summary>
    /// First throws if no control of that name exists anywhere in the tree, and the cast throws if
    /// it has another type, so the base layout must provide these names.
    /// </summary>
    private Label FindLabel(string name) => (Label)Controls.Find(name, true).First();
    private RockPillButton FindButton(string name) => (RockPillButton)Controls.Find(name, true).First();
}
