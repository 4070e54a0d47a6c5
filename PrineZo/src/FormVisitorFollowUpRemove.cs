/*
 * Asks the user to confirm removing a named person from the follow-up list and reports the answer
 * as a bool. Confirm builds the dialog, shows it through OwnedDialog.Show and returns true only
 * when the result is OK. Only the Remove button sets OK before closing; every other way of closing
 * leaves a result that reads as not confirmed.
 */
using PrineZo.UI;
namespace PrineZo
{
    /// <summary>
    /// Confirm removal from the visitor follow-up list.
    /// </summary>
    public sealed class FormVisitorFollowUpRemove : Form
    {
        private FormVisitorFollowUpRemove(string personName)
        {
            // Title is assigned first because the header label copies Text.
            Text = Strings.Get("VisitorFollowUp_RemoveTitle");
            Name = "FormVisitorFollowUpRemove";
            ClientSize = new Size(640, 280);
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 12F);

            RockHeaderBar header = new() { Dock = DockStyle.Top, Height = 64 };
            header.Controls.Add(new Label
            {
                Text = Text,
                ForeColor = RockTheme.HeaderText,
                Font = new Font("Segoe UI Semibold", 16F),
                AutoSize = false,
                Bounds = new Rectangle(20, 14, 600, 36),
                TextAlign = ContentAlignment.MiddleLeft
            });

            Label body = new()
            {
                Text = string.Format(Strings.Get("VisitorFollowUp_RemoveBody"), personName),
                Bounds = new Rectangle(24, 24, 592, 80),
                Font = new Font("Segoe UI", 14F)
            };

            RockBottomBar bottom = new() { Dock = DockStyle.Bottom, Height = 72 };
            RockPillButton remove = new()
            {
                Name = "ButtonRemoveConfirm",
                Text = Strings.Get("VisitorFollowUp_RemoveConfirm"),
                CenterText = true,
                IsDanger = true,
                ForeColor = RockTheme.Danger,
                Font = new Font("Segoe UI Semibold", 12F),
                Bounds = new Rectangle(300, 12, 160, 48)
            };
            LorleVelToolTips.Set(remove, "VisitorFollowUp_RemoveConfirm_ToolTip");
            // Remove records OK in DialogResult and then closes; this is the only place in the
            // form that sets OK.
            remove.Click += (_, _) =>
            {
                DialogResult = DialogResult.OK;
                Close();
            };
            RockPillButton cancel = new()
            {
                Name = "ButtonCancelRemove",
                Text = Strings.Get("VisitorFollowUp_Cancel"),
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 12F),
                Bounds = new Rectangle(476, 12, 140, 48)
            };
            LorleVelToolTips.Set(cancel, "VisitorFollowUp_Cancel_ToolTip");
            // Cancel closes without setting DialogResult, so Confirm sees a non-OK result and
            // returns false; Esc does the same through CancelButton.
            cancel.Click += (_, _) => Close();
            CancelButton = cancel;
            bottom.Controls.Add(remove);
            bottom.Controls.Add(cancel);

            Panel page = new() { Dock = DockStyle.Fill, BackColor = RockTheme.Page };
            page.Controls.Add(body);
            // The page is added before the docked bars because WinForms docks the last-added
            // controls first, so header and bottom take their edges and the page fills the middle.
            Controls.Add(page);
            Controls.Add(bottom);
            Controls.Add(header);
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }

        /// <returns>True when the user confirms removal.</returns>
        public static bool Confirm(Form owner, string personName)
        {
            using FormVisitorFollowUpRemove dialog = new(personName);
            DialogResult result = OwnedDialog.Show(owner, dialog);
            // Any result other than OK, including closing with the title-bar button, counts as not
            // confirmed.
            return result == DialogResult.OK;
        }
    }
}
