/*
 * Shows a heads-up dialog when PowerPoint, Word or both are missing, with an opt-out check box.
 * ShowFor returns at once when neither is missing, otherwise clears splashes and shows the form
 * owned by the caller, logging any exception instead of throwing. The form builds its controls in
 * code in a one-column layout, and OfficeHeadsUpText supplies every string. Whenever the form
 * closes, Remember runs the caller's callback if the box is still ticked, logging a failure
 * instead of throwing.
 */
using PrineZo.UI;

namespace PrineZo;

public sealed class FormOfficeHeadsUp : Form
{
    private readonly CheckBox _dontShowAgain;
    /// <summary>
    /// Callback that saves the opt-out; when it is null nothing is saved even if the box is ticked.
    /// </summary>
    private readonly Action? _remember;

    private FormOfficeHeadsUp(bool powerPointMissing, bool wordMissing, Action? remember)
    {
        _remember = remember;
        Text = OfficeHeadsUpText.Title;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        AutoScaleMode = AutoScaleMode.Font;
        Font = new Font("Segoe UI", 10F);
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Padding = new Padding(16);

        TableLayoutPanel layout = new()
        {
            AutoSize = true,
            AutoSizeMode = AutoSizeMode.GrowAndShrink,
            ColumnCount = 1,
            Dock = DockStyle.Fill
        };

        Label message = new()
        {
            Name = "LabelOfficeHeadsUp",
            AutoSize = true,
            MaximumSize = new Size(460, 0),
            Text = OfficeHeadsUpText.Message(powerPointMissing, wordMissing),
            Margin = new Padding(0, 0, 0, 12)
        };

        _dontShowAgain = new CheckBox
        {
            Name = "CheckBoxDontShowAgain",
            AutoSize = true,
            Checked = true,
            Text = OfficeHeadsUpText.DontShowAgain,
            Margin = new Padding(0, 0, 0, 12)
        };

        Button okay = new()
        {
            Name = "ButtonGotIt",
            AutoSize = true,
            Text = OfficeHeadsUpText.GotIt,
            Anchor = AnchorStyles.Right,
            DialogResult = DialogResult.OK,
            MinimumSize = new Size(110, 34)
        };
        okay.Click += (_, _) => Close();

        LorleVelToolTips.Set(_dontShowAgain, "OfficeHeadsUp_DontShowAgain_ToolTip", replace: false);
        LorleVelToolTips.Set(okay, "OfficeHeadsUp_GotIt_ToolTip", replace: false);
        LorleVelToolTips.Set(message, "OfficeHeadsUp_Message_ToolTip", replace: false);

        layout.Controls.Add(message);
        layout.Controls.Add(_dontShowAgain);
        layout.Controls.Add(okay);
        Controls.Add(layout);
        AcceptButton = okay;
        // Enter and Escape both map to the same button, so every keyboard close takes the OK path.
        CancelButton = okay;
        // Hooking FormClosed rather than the button click means a title-bar close also saves the
        // choice.
        FormClosed += (_, _) => Remember();
    }

    public static void ShowFor(Form owner, bool powerPointMissing, bool wordMissing, Action? remember)
    {
        if (!powerPointMissing && !wordMissing)
        {
            return;
        }

        try
        {
            StartupDialogGuard.ClearSplashes(OfficeHeadsUpText.Title);
            FormOfficeHeadsUp heads = new(powerPointMissing, wordMissing, remember);
            OwnedDialog.ShowOwnedInFront(owner, heads);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Office heads-up could not be shown. LorleVel keeps running.", ex);
        }
    }

    private void Remember()
    {
        if (!_dontShowAgain.Checked || _remember == null)
        {
            return;
        }

        try { _remember(); }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Office heads-up: saving \"Don't show this again\" failed. It may show again next time.", ex);
        }
    }
}

public static class OfficeHeadsUpText
{
    public static string Title => Strings.Get("OfficeHeadsUp_Title");

    public static string Message(bool powerPointMissing, bool wordMissing)
    {
        // With one flag true the ternary picks its message; both false falls to the Word message,
        // a case ShowFor never passes.
        if (powerPointMissing && wordMissing)
        {
            return Strings.Get("OfficeHeadsUp_BothMissing");
        }

        return Strings.Get(powerPointMissing ? "OfficeHeadsUp_PowerPointMissing" : "OfficeHeadsUp_WordMissing");
    }

    public static string DontShowAgain => Strings.Get("OfficeHeadsUp_DontShowAgain");
    public static string GotIt => Strings.Get("OfficeHeadsUp_GotIt");
}
