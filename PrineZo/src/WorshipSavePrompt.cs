/*
 * Asks the user to confirm saving, replacing or deleting a worship plan, and returns true only
 * when the action button is chosen. Each confirm method builds a localized message and first lets
 * DemoCapturePrompt.TryAutoAnswer supply a reply, which counts as yes only if it matches the
 * action label exactly. Otherwise it shows a WorshipSaveDialog in front of the owner, and an OK
 * result means accept. WorshipSaveDialog reuses the FormPromptResponse controls, found by name: it
 * hides the text entry and the third button, styles the action button as danger or with a custom
 * colour, and on load gives both buttons one shared size.
 */
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Save, Replace and Delete confirmations for worship plans.
    /// </summary>
    public static class WorshipSavePrompt
    {
        /// <summary>Save or Replace / Cancel confirmation for saving the plan.</summary>
        public static bool Confirm(Form owner, string caption, bool replacing, int savedItems)
        {
            // Save uses Save / Cancel; Replace uses Replace / Cancel.
            string action = Strings.Get(replacing ? "Worship_SaveReplace" : "Worship_SaveConfirmSave");
            string cancel = Strings.Get("Worship_SaveConfirmCancel");
            string message = Message(caption, replacing, savedItems);

            string autoReply;
            // When an automatic reply is available, no dialog is created. The reply is compared by
            // exact ordinal match with the action text, so any other reply, including the cancel
            // label, returns false.
            if (DemoCapturePrompt.TryAutoAnswer(
                    displayTextBox: false,
                    defaultValue: string.Empty,
                    button1: action,
                    button2: cancel,
                    button3: string.Empty,
                    response: out autoReply))
            {
                return string.Equals(autoReply, action, StringComparison.Ordinal);
            }

            // replacing selects the danger style and the replace tooltip; using disposes the
            // dialog once the modal call returns.
            using var dialog = new WorshipSaveDialog(
                Strings.Get("Worship_SaveConfirmTitle"),
                message,
                action,
                cancel,
                replacing);
            // This must come after construction, because dialog.Text is set to the title inside
            // the constructor.
            StartupDialogGuard.ClearSplashes(dialog.Text);
            DialogResult result = OwnedDialog.ShowFront(owner, dialog);
            // Any result other than OK, including closing the window, counts as a refusal.
            return result == DialogResult.OK;
        }

        /// <summary>
        /// There are three cases. A new save formats only the caption. A replace of exactly one
        /// item uses the singular text. Any other count, including 0, uses the plural text with the
        /// count as {1}. Example: replacing with savedItems 3 gives the replace text with {0} as
        /// the caption and {1} as "3".
        /// </summary>
        public static string Message(string caption, bool replacing, int savedItems)
        {
            if (!replacing)
            {
                return string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Worship_SaveConfirmNew"),
                    caption);
            }
            else if (savedItems == 1)
            {
                return string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Worship_SaveConfirmReplaceOne"),
                    caption);
            }
            else
            {
                return string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Worship_SaveConfirmReplace"),
                    caption,
                    savedItems.ToString(System.Globalization.CultureInfo.CurrentCulture));
            }
        }

        /// <summary>
        /// Confirmation before a plan is removed: Delete and Cancel, with the danger style on Delete.
        /// </summary>
        public static bool ConfirmDelete(Form owner, string caption, int savedItems)
        {
            string action = Strings.Get("Worship_DeletePlan");
            string cancel = Strings.Get("Worship_DeletePlanCancel");
            // Uses the same singular and plural split as Message, but deletion has no case for a
            // new plan.
            string message = savedItems == 1
                ? string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Worship_DeletePlanMessageOne"),
                    caption)
                : string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Worship_DeletePlanMessage"),
                    caption,
                    savedItems.ToString(System.Globalization.CultureInfo.CurrentCulture));

            string autoReply;
            if (DemoCapturePrompt.TryAutoAnswer(
                    displayTextBox: false,
                    defaultValue: string.Empty,
                    button1: action,
                    button2: cancel,
                    button3: string.Empty,
                    response: out autoReply))
            {
                return string.Equals(autoReply, action, StringComparison.Ordinal);
            }

            // Passing true for replacing gives Delete the danger style, and the explicit tooltip
            // keys replace the replace-mode defaults.
            using var dialog = new WorshipSaveDialog(
                Strings.Get("Worship_DeletePlanTitle"),
                message,
                action,
                cancel,
                true,
                "Worship_DeletePlan_ToolTip",
                "Worship_DeletePlanCancel_ToolTip");
            StartupDialogGuard.ClearSplashes(dialog.Text);
            DialogResult result = OwnedDialog.ShowFront(owner, dialog);
            return result == DialogResult.OK;
        }
    }

    /// <summary>
    /// Two-button prompt built on FormPromptResponse that sizes both buttons so the
    /// action text is not clipped.
    /// </summary>
    internal sealed class WorshipSaveDialog : FormPromptResponse
    {
        /// <summary>
        /// Controls are found by name with a recursive search, and First throws if a name is
        /// absent. The response panel is hidden because these prompts take no typed input.
        /// </summary>
        public WorshipSaveDialog(
            string title,
            string message,
            string action,
            string cancel,
            bool replacing,
            string actionTipKey = "",
            string cancelTipKey = "")
        {
            Text = title;
            ((Label)Controls.Find("LabelPageTitle", true).First()).Text = title;
            ((Label)Controls.Find("LabelPrompt", true).First()).Text = message;
            Controls.Find("PanelResponse", true).First().Visible = false;

            RockPillButton yes = (RockPillButton)Controls.Find("ButtonResponse1", true).First();
            RockPillButton no = (RockPillButton)Controls.Find("ButtonResponse2", true).First();
            RockPillButton hidden = (RockPillButton)Controls.Find("ButtonResponse3", true).First();

            yes.Text = action;
            no.Text = cancel;
            yes.Visible = true;
            no.Visible = true;
            hidden.Visible = false;

            // Replace and delete clear the chrome face and use the danger flag. A new save clears
            // every style flag and uses white text on a fixed custom chrome colour instead.
            if (replacing)
            {
                yes.IsPrimary = false;
                yes.IsLight = false;
                yes.IsDanger = true;
                yes.SetChromeFace(null);
                // An empty tip key falls back to the default for the mode; the delete prompt
                // passes its own keys to override it.
                LorleVelToolTips.Set(yes, actionTipKey.Length > 0 ? actionTipKey : "Worship_SaveReplace_ToolTip", true);
            }
            else
            {
                yes.IsPrimary = false;
                yes.IsLight = false;
                yes.IsDanger = false;
                yes.ForeColor = Color.White;
                yes.SetChromeFace(Color.FromArgb(22, 163, 74));
                LorleVelToolTips.Set(yes, actionTipKey.Length > 0 ? actionTipKey : "Worship_SaveConfirmSave_ToolTip", true);
            }

            LorleVelToolTips.Set(no, cancelTipKey.Length > 0 ? cancelTipKey : "Worship_SaveConfirmCancel_ToolTip", true);

            // Enter activates the action button and Escape activates cancel.
            AcceptButton = yes;
            CancelButton = no;
        }

        /// <summary>
        /// Runs after base.OnLoad, so these settings apply on top of whatever the base form does
        /// when it loads. Cancel is styled light here and gets the default cancel label if its text
        /// is blank.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            RockPillButton yes = (RockPillButton)Controls.Find("ButtonResponse1", true).First();
            RockPillButton no = (RockPillButton)Controls.Find("ButtonResponse2", true).First();
            RockPillButton hidden = (RockPillButton)Controls.Find("ButtonResponse3", true).First();

            hidden.Visible = false;
            hidden.Width = 0;
            no.Visible = true;
            no.Text = string.IsNullOrWhiteSpace(no.Text) ? Strings.Get("Worship_SaveConfirmCancel") : no.Text;
            no.IsPrimary = false;
            no.IsDanger = false;
            no.IsLight = true;

            // A button that has no height yet falls back to 48 pixels.
            int rowH = yes.Height > 0 ? yes.Height : 48;
            int pillW = 160;
            foreach (RockPillButton button in new[] { yes, no })
            {
                Size measured = TextRenderer.MeasureText(
                    button.Text ?? string.Empty,
                    button.Font,
                    new Size(int.MaxValue, int.MaxValue),
                    TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
                // The shared width is the largest of 160 and each label's measured width plus
                // max(24, rowH). Example: with rowH 48, a 130-pixel label needs 178 and a 60-pixel
                // label needs 108, so both buttons become 178 wide.
                pillW = Math.Max(pillW, measured.Width + Math.Max(24, rowH));
                button.AutoSize = false;
                button.CenterText = true;
            }

            // Sizing waits for a second pass because the shared width is known only after both
            // labels have been measured.
            foreach (RockPillButton button in new[] { yes, no })
            {
                button.Size = new Size(pillW, rowH);
            }
        }
    }
}
