/*
 * Shows a modal dialog for planning a follow-up email to recipients who did not open or did not
 * click, and hands back a send flag and an optional resend plan. Static Show builds the form,
 * shows it in front of the owner and reads the private _result after the dialog closes. Two check
 * boxes are kept from being ticked together by Exclusive, guarded by a reentrancy flag. The
 * primary button builds a plan from the boxes, day count and subject. The secondary button, and
 * any close that does not end in a send, give no plan and a Send flag equal to the inverse of
 * abortOnSecondary.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    public sealed class FormEmailResendChoice : Form
    {
        public const int DesignWidth = 1100;
        public const int DesignHeight = 640;

        /// <summary>
        /// abortOnSecondary fixes what the secondary button and a plain close return: true gives
        /// Send false, false gives Send true with a null Plan.
        /// </summary>
        public static EmailResendDialogResult Show(IWin32Window owner, string intro, string primaryText, string secondaryText, bool abortOnSecondary)
        {
            using (FormEmailResendChoice dlg = new FormEmailResendChoice(intro, primaryText, secondaryText, abortOnSecondary))
            {
                OwnedDialog.ShowDialogInFront(owner, dlg);
                // Read inside the using block, before the form is disposed; it holds whatever
                // CloseWith or the FormClosing handler stored last.
                return dlg._result;
            }
        }

        /// <summary>
        /// Passes true for abortOnSecondary and ignores the result, so this only shows the dialog.
        /// </summary>
        public static void ShowSample(IWin32Window owner)
        {
            Show(owner, Strings.EmailResendChoice_Sample_Text, Strings.Newsletter_SendYes, Strings.Newsletter_SendNo, true);
        }

        private readonly CheckBox _open;
        private readonly CheckBox _click;
        private readonly NumericUpDown _days;
        private readonly TextBox _subject;
        private readonly bool _abortOnSecondary;
        /// <summary>
        /// Set only while Exclusive unticks the other box, so that box's CheckedChanged handler
        /// returns without acting.
        /// </summary>
        private bool _audienceLock;
        /// <summary>
        /// Starts with Send false and Plan null, which the FormClosing handler reads as no sending
        /// choice made yet.
        /// </summary>
        private EmailResendDialogResult _result = new EmailResendDialogResult();

        private FormEmailResendChoice(string intro, string primaryText, string secondaryText, bool abortOnSecondary)
        {
            _abortOnSecondary = abortOnSecondary;
            LorleVelToolTips.Attach(this);
            Text = Strings.EmailResendChoice_Form_Text;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            // With Dpi scaling from a 96 DPI design, a 144 DPI screen scales this by 1.5, giving
            // 1650 by 960.
            ClientSize = new Size(DesignWidth, DesignHeight);
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);

            RockHeaderBar header = new RockHeaderBar { Dock = DockStyle.Top, Height = 72, Name = "RockHeaderBar" };
            header.Controls.Add(HeaderLabel(Strings.EmailResendChoice_LabelBrand_Text, 20, 220, ContentAlignment.MiddleLeft));
            header.Controls.Add(HeaderLabel(Strings.EmailResendChoice_PageTitle_Text, 250, 830, ContentAlignment.MiddleRight));

            // The intro from the caller comes first, then one resource string formatted with
            // another as its argument.
            Label note = new Label { Name = "LabelNote", Text = intro + Environment.NewLine + string.Format(Strings.EmailResendChoice_LabelNote_Text, Strings.EmailResults_LabelNote_Text), Location = new Point(16, 12), Size = new Size(1068, 132), ForeColor = RockTheme.Label };

            Label resendIntro = new Label { Name = "LabelDefault", Text = Strings.EmailResendChoice_LabelDefault_Text, Location = new Point(16, 152), Size = new Size(1068, 32), Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point), ForeColor = RockTheme.Label };

            _open = new CheckBox { Name = "CheckBoxNoOpen", Text = Strings.EmailResendChoice_CheckBoxNoOpen_Text, Location = new Point(16, 196), AutoSize = true, ForeColor = RockTheme.Label };
            _click = new CheckBox { Name = "CheckBoxNoClick", Text = Strings.EmailResendChoice_CheckBoxNoClick_Text, Location = new Point(16, 236), AutoSize = true, ForeColor = RockTheme.Label };
            LorleVelToolTips.Set(_open, "EmailResendChoice_CheckBoxNoOpen_ToolTip", false);
            LorleVelToolTips.Set(_click, "EmailResendChoice_CheckBoxNoClick_ToolTip", false);
            // These defaults are set before the handlers below are attached, so Exclusive does not
            // run for them.
            _click.Checked = true;
            _open.Checked = false;
            _open.CheckedChanged += (_, _) => Exclusive(_open, _click);
            _click.CheckedChanged += (_, _) => Exclusive(_click, _open);

            Label delayLabel = new Label { Name = "LabelDays", Text = Strings.EmailResendChoice_LabelDays_Text, Location = new Point(16, 284), Size = new Size(200, 28), ForeColor = RockTheme.Label };
            // The control limits entry to 1 through 14, starting at 3; CurrentPlan still passes
            // the value through ClampDelayDays.
            _days = new NumericUpDown { Name = "NumericDays", Location = new Point(220, 280), Size = new Size(80, 32), Minimum = 1, Maximum = 14, Value = 3, Font = Font };
            LorleVelToolTips.Set(_days, "EmailResendChoice_NumericDays_ToolTip", false);

            Label subjectLabel = new Label { Name = "LabelSubject", Text = Strings.EmailResendChoice_LabelSubject_Text, Location = new Point(16, 332), Size = new Size(400, 28), ForeColor = RockTheme.Label };
            _subject = new TextBox { Name = "TextSubject", Location = new Point(16, 364), Size = new Size(1068, 32), Font = Font };
            LorleVelToolTips.Set(_subject, "EmailResendChoice_TextSubject_ToolTip", false);

            Panel body = new Panel { Dock = DockStyle.Fill, BackColor = RockTheme.Page, Name = "PanelBody" };
            body.Controls.Add(note);
            body.Controls.Add(resendIntro);
            body.Controls.Add(_open);
            body.Controls.Add(_click);
            body.Controls.Add(delayLabel);
            body.Controls.Add(_days);
            body.Controls.Add(subjectLabel);
            body.Controls.Add(_subject);

            RockBottomBar bottom = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72, Name = "RockBottomBar" };
            RockPillButton help = new RockPillButton { Name = "ButtonHelp", Text = Strings.EmailResendChoice_ButtonHelp_Text, CenterText = true, IsDanger = true, ForeColor = RockTheme.Danger, Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point), Location = new Point(16, 12), Size = new Size(120, 48) };
            LorleVelToolTips.Set(help, "EmailResendChoice_ButtonHelp_ToolTip", false);
            // Opens a message through the main instance and leaves the dialog open with _result
            // unchanged.
            help.Click += (_, _) => PrineZoMain.Instance.PromptForResponse(Strings.EmailResendChoice_Form_Text, string.Format(Strings.EmailResendChoice_Help_Text, Strings.EmailResults_LabelNote_Text), Strings.EmailResults_ButtonClose_Text, false, "", "", true, "", true);
            RockPillButton skip = new RockPillButton { Name = "ButtonSkip", Text = secondaryText, CenterText = true, IsLight = true, ForeColor = RockTheme.Header, Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point), Location = new Point(572, 12), Size = new Size(280, 48) };
            LorleVelToolTips.Set(skip, "EmailResendChoice_ButtonSkip_ToolTip", false);
            // With abortOnSecondary true this stores Send false, and the FormClosing handler then
            // stores the same values again.
            skip.Click += (_, _) => CloseWith(!_abortOnSecondary, null);
            RockPillButton send = new RockPillButton { Name = "ButtonSend", Text = primaryText, CenterText = true, IsPrimary = true, Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point), Location = new Point(868, 12), Size = new Size(220, 48) };
            LorleVelToolTips.Set(send, "EmailResendChoice_ButtonSend_ToolTip", false);
            // The plan is null when both boxes are clear, so a send can carry no plan.
            send.Click += (_, _) => CloseWith(true, CurrentPlan());
            bottom.Controls.Add(help);
            bottom.Controls.Add(skip);
            bottom.Controls.Add(send);

            // The Fill panel is added first so docking lays out the header and bottom bars before
            // it, leaving the body the space between them.
            Controls.Add(body);
            Controls.Add(bottom);
            Controls.Add(header);
            RockMnemonic.Apply(this);
            // Catches closes that did not go through CloseWith. A CloseWith result that sends is
            // kept, and one that does not send already matches this fallback.
            FormClosing += (_, _) =>
            {
                if (!_result.Send)
                {
                    _result = new EmailResendDialogResult { Send = !_abortOnSecondary, Plan = null };
                }
            };
        }

        /// <summary>
        /// Acts only when source has just been ticked; unticking a box leaves the other alone, so
        /// both can end up clear. Ticking NoOpen while NoClick is ticked runs Exclusive(_open,
        /// _click), which sets the lock and unticks _click; _click's handler then calls
        /// Exclusive(_click, _open), which returns at once.
        /// </summary>
        private void Exclusive(CheckBox source, CheckBox other)
        {
            if (_audienceLock || !source.Checked) return;
            _audienceLock = true;
            other.Checked = false;
            _audienceLock = false;
        }

        private EmailResendPlan CurrentPlan()
        {
            // Both boxes clear means no audience, so no plan is built.
            if (!_open.Checked && !_click.Checked) return null;
            // NoOpen wins if both boxes are ticked, although Exclusive keeps that from
            // happening. The subject is trimmed, so an all-space entry becomes empty.
            return new EmailResendPlan { Enabled = true, Audience = _open.Checked ? EmailResendAudience.NoOpen : EmailResendAudience.NoClick, DelayDays = EmailResendRules.ClampDelayDays((int)_days.Value), Subject = _subject.Text.Trim() };
        }

        private void CloseWith(bool send, EmailResendPlan plan)
        {
            _result = new EmailResendDialogResult { Send = send, Plan = plan };
            // DialogResult is set before Close so the dialog returns a value that matches this
            // result.
            DialogResult = send ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }

        private static Label HeaderLabel(string text, int x, int width, ContentAlignment align)
        {
            // The brand label on the left uses 16 point and the title on the right 20 point; a top
            // of 16 and height of 40 leave 16 pixels below in the 72-pixel header bar.
            return new Label { Text = text, Location = new Point(x, 16), Size = new Size(width, 40), Font = new Font("Segoe UI Semibold", align == ContentAlignment.MiddleLeft ? 16F : 20F, FontStyle.Regular, GraphicsUnit.Point), ForeColor = RockTheme.HeaderText, BackColor = RockTheme.Header, TextAlign = align };
        }
    }
}
