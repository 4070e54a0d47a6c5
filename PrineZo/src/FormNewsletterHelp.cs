/*
 * Builds a fixed-size modal help dialog for the newsletter composer, laid out as a title header, a
 * read-only rich text body and a bottom bar of three pill buttons. The constructor fills the body
 * from UserManualLanguage.TextFor with HelpText as input, then wires the annunciate button to
 * toggle over the body text, the manual button to open the "Notifications" manual section, and the
 * close button to stop speech and cancel. ShowForCurrentUser is the entry point: it creates the
 * dialog, shows it over the owner and disposes it afterwards.
 */
using PrineZo.HelpForms;
using PrineZo.UI;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Help for the newsletter composer. It opens from Write newsletter on
    /// Notifications, not from the main menu.
    /// </summary>
    public sealed class FormNewsletterHelp : Form
    {
        /// <summary>
        /// With AutoScaleMode.Dpi and a 96 DPI design base, this client size grows with the screen:
        /// at 144 DPI the 920 by 560 design becomes about 1380 by 840.
        /// </summary>
        public const int DesignWidth = 920;
        public const int DesignHeight = 560;

        /// <summary>
        /// Paragraphs are split by doubled \r\n pairs, which the RichTextBox shows as blank lines
        /// between blocks.
        /// </summary>
        public const string HelpText =
            "Newsletter\r\n"
            + "\r\n"
            + "Write Newsletter on Notifications opens this screen. It is not a button on the main menu.\r\n"
            + "\r\n"
            + "Template lists Monthly newsletter, Weekly update, and Special event announcement. "
            + "Subject is the email subject. "
            + "Email groups are the notification groups that receive Send newsletter. "
            + "Check a group to include the people who have Email checked for that group.\r\n"
            + "\r\n"
            + "Sections lists the blocks in the email. Move section up and Move section down "
            + "change the order. Add section adds a block. Remove section asks first, then "
            + "removes that block.\r\n"
            + "\r\n"
            + "Section heading and Section wording are what people read. "
            + "Section kind is Wording, Upcoming events, Prayer requests, or Picture and wording. "
            + "Upcoming events fills from the church calendar. "
            + "Prayer requests include only requests approved for sharing. "
            + "Staff-only requests and requests still in the approval queue are left out. "
            + "Choose image stores a picture on this computer. Remove image clears it.\r\n"
            + "\r\n"
            + "Wording can include {FirstName}, {LastName}, {ChurchName}, {ServiceTimes}, "
            + "{WebsiteUrl}, and {StaffName}.\r\n"
            + "\r\n"
            + "Save template wording keeps this church's wording for future newsletters. "
            + "Reset to default asks first, then restores the built-in wording. "
            + "Newsletters already sent stay as they were.\r\n"
            + "\r\n"
            + "Preview newsletter shows the email. Send test to me sends one copy to the "
            + "email on your person record. Send newsletter sends to the checked email "
            + "groups through the same Brevo sender as other LorleVel™ mail. "
            + "Close returns to Notifications without sending.\r\n"
            + "\r\n"
            + "LorleVel™ runs on Windows 11 Pro.";

        public FormNewsletterHelp()
        {
            // Tooltips attach first so the LorleVelToolTips.Set calls below have this form's
            // tooltip host ready.
            LorleVelToolTips.Attach(this);
            Text = Strings.Newsletter_HelpTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(DesignWidth, DesignHeight);
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);

            // The 56-pixel height fits the 32-pixel title label placed at y 12, leaving 12 pixels
            // above and below it.
            var header = new RockHeaderBar
            {
                Dock = DockStyle.Top,
                Height = 56,
            };
            header.Controls.Add(new Label
            {
                Text = Strings.Newsletter_HelpTitle,
                Location = new Point(20, 12),
                Size = new Size(880, 32),
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point),
            });

            // The box shows whatever UserManualLanguage.TextFor returns for the "Newsletter" key
            // and HelpText, so the visible text need not match HelpText exactly.
            _text = new RichTextBox
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                BorderStyle = BorderStyle.None,
                BackColor = RockTheme.Page,
                Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point),
                Text = UserManualLanguage.TextFor("Newsletter", HelpText),
            };
            // Runs after Text is assigned because setting a RichTextBox's Text replaces its whole
            // content, which would wipe anything appended earlier.
            HelpManualFigures.Append(_text, "Newsletter");
            LorleVelToolTips.Set(_text, "NewsletterHelp_Text_ToolTip", false);

            var bottom = new RockBottomBar
            {
                Dock = DockStyle.Bottom,
                Height = 64,
            };

            _annunciate = Pill(Strings.Newsletter_HelpAnnunciate, "Newsletter_ButtonAnnunciate_ToolTip", true);
            _annunciate.SetBounds(16, 10, 220, 44);
            // The lambda reads _text.Text at click time, so the toggle works on whatever the box
            // holds then, not on the HelpText constant.
            _annunciate.Click += (_, __) => HelpAnnunciator.Toggle(
                _annunciate, _text.Text, Strings.Newsletter_HelpAnnunciate);

            var manual = Pill(Strings.Newsletter_HelpManual, "Newsletter_ButtonManual_ToolTip", false);
            manual.SetBounds(248, 10, 180, 44);
            manual.Click += (_, __) => UserManualPdf.OpenSection("Notifications");

            var close = Pill(Strings.Newsletter_HelpClose, "Newsletter_ButtonHelpClose_ToolTip", false);
            // Spans x 760 to 900, leaving the same 20-pixel right margin that the header label
            // keeps inside the 920-pixel width.
            close.SetBounds(760, 10, 140, 44);
            close.Click += ButtonNewsletterHelpClose_Click;
            // Covers closes that bypass the close button, such as the title-bar close box, so
            // speech never outlives the dialog.
            FormClosed += (_, __) => FormVoiceSupport.Instance.StopSpeaking();

            bottom.Controls.Add(_annunciate);
            bottom.Controls.Add(manual);
            bottom.Controls.Add(close);

            // Docking is laid out from the last-added control back to the first, so the header and
            // bottom bar claim their strips first and the Fill text box, added first, takes only
            // the space left between them.
            Controls.Add(_text);
            Controls.Add(bottom);
            Controls.Add(header);
            RockMnemonic.Apply(this);
        }

        /// <summary>
        /// Stops speech before closing; the FormClosed handler calls StopSpeaking again on this
        /// path.
        /// </summary>
        private void ButtonNewsletterHelpClose_Click(object sender, EventArgs e)
        {
            FormVoiceSupport.Instance.StopSpeaking();
            DialogResult = DialogResult.Cancel;
            Close();
        }

        public static void ShowForCurrentUser(IWin32Window owner)
        {
            // The using block disposes the dialog, with its fonts and controls, once the modal
            // show returns.
            using (var dialog = new FormNewsletterHelp())
            {
                OwnedDialog.ShowDialogInFront(owner, dialog);
            }
        }

        private readonly RichTextBox _text;
        private readonly RockPillButton _annunciate;

        /// <summary>
        /// Only the annunciate button passes help as true, which gives it the danger style and
        /// colour; the other two get the light style with header-coloured text.
        /// </summary>
        private static RockPillButton Pill(
            string text,
            string toolTipKey,
            bool help)
        {
            var button = new RockPillButton
            {
                Text = text,
                CenterText = true,
                Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point),
            };
            if (help)
            {
                button.IsDanger = true;
                button.ForeColor = RockTheme.Danger;
            }
            else
            {
                button.IsLight = true;
                button.ForeColor = RockTheme.Header;
            }

            LorleVelToolTips.Set(button, toolTipKey, false);
            return button;
        }
    }
}
