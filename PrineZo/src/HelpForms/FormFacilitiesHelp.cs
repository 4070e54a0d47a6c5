using System;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.HelpForms
{
    public partial class FormFacilitiesHelp : Form
    {
        /// <summary>Opens Facilities help without requiring a concrete form instance.</summary>
        /// <param name="owner">Open Facilities window or parent form.</param>
        /// <param name="title">Window title role text.</param>
        /// <param name="helpText">Plain-text explanation shown in the documentation card.</param>
        /// <param name="manualSection">Operator user manual heading to open for deeper workflow context.</param>
        public static void Show(Form owner, string title, string helpText, string manualSection)
        {
            // A blank or whitespace helpText switches to the built-in Facilities text, and the
            // caller's title is then ignored in favour of "Facilities Help".
            using (var form = string.IsNullOrWhiteSpace(helpText)
                ? new FormFacilitiesHelp(manualSection)
                : new FormFacilitiesHelp(title, helpText, manualSection))
            {
                // The using block disposes the form once OwnedDialog.Show returns, so the form
                // must not be used after this call.
                PrineZoMain.Instance.ConditionallyOpenVirtualKeyboard(form);
                OwnedDialog.Show(owner, form);
            }
        }

        /// <summary>Creates generic Facilities help.</summary>
        public FormFacilitiesHelp()
            : this("Facilities")
        {
        }

        /// <summary>Creates contextual Facilities help using the screen's embedded help text.</summary>
        /// <param name="manualSection">Operator user manual heading that explains the calling Facilities screen's workflow.</param>
        public FormFacilitiesHelp(string manualSection)
            : this("Facilities Help", "Use Facilities to request a building or room.\r\n\r\nRequest a Reservation submits a pending request. It is not on the calendar until someone with Facility Approve approves it.\r\n\r\nMy Reservations shows your requests. Schedule shows approved bookings for a week.\r\n\r\nManage Facilities is for staff who maintain the list of buildings and rooms. Sanctuary and Fellowship Hall are reserved as whole facilities. Classrooms are rooms under a facility such as Education Wing, and that wing itself is not reservable.\r\n\r\nSet the Facilities Google Calendar ID on Manage Facilities. Approved reservations are written there, not to the public church calendar. Authorize Google Calendar on that screen signs in ahead of time. If the browser sign-in does not finish, the OAuth client must be a Google Desktop app client. Sign Out Google clears the saved account.\r\n\r\nChanging the time or rooms on an approved reservation sends it back for approval and removes it from the calendar.", manualSection)
        {
        }

        /// <summary>Creates documentation-driven Facilities help.</summary>
        /// <param name="title">Page heading role title.</param>
        /// <param name="helpText">Plain-text help content.</param>
        /// <param name="manualSection">Operator user manual heading for the workflow being explained.</param>
        public FormFacilitiesHelp(string title, string helpText, string manualSection)
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // A blank section falls back to "Facilities", so the figures, the text lookup and the
            // manual button always get a heading.
            _manualSection = string.IsNullOrWhiteSpace(manualSection) ? "Facilities" : manualSection;

            string displayTitle = string.IsNullOrWhiteSpace(title) ? "Facilities Help" : title;
            Text = displayTitle;
            LabelPageTitle.Text = displayTitle;
            // A null helpText becomes an empty string before the lookup. The localized result
            // replaces the caller's text for display and for speech.
            RichTextBoxFacilitiesHelp.Text = UserManualLanguage.TextFor(_manualSection, helpText ?? "");

            // This must run after the Text assignment above, because setting RichTextBox.Text
            // replaces all existing content, including anything appended here.
            HelpManualFigures.Append(RichTextBoxFacilitiesHelp, _manualSection);
            // This runs last so the ask handler sees the final text, including any appended
            // figures.
            HelpAsk.Apply(ButtonAskLorleVel, RichTextBoxFacilitiesHelp);
        }

        private void ButtonFacilitiesHelpAnnunciate_Click(object sender, EventArgs e)
        {
            // This reads the box's current text, so anything appended by HelpManualFigures is read
            // aloud as well.
            HelpAnnunciator.Toggle(
                ButtonFacilitiesHelpAnnunciate,
                RichTextBoxFacilitiesHelp.Text,
                null);
        }

        private void ButtonFacilitiesHelpClose_Click(object sender, EventArgs e)
        {
            // Speech is stopped first so read-aloud does not continue after the dialog is gone.
            FormVoiceSupport.Instance.StopSpeaking();
            Close();
        }

        private void ButtonUserManual_Click(object sender, EventArgs e)
        {
            UserManualPdf.OpenSection(_manualSection);
        }

        private void ButtonAskLorleVel_Click(object sender, EventArgs e)
        {
            FormAskLorleVel.Show(this);
        }

        private readonly string _manualSection;
    }
}
