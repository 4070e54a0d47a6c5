/*
 * Shows a read-only help window for one topic, such as "Offering" or "Funds". The static Show
 * method either hands a fresh window to the screenshot sample path while a manual screenshot
 * session is open, or shows it as an owned dialog and disposes it afterwards. The constructor
 * builds the controls, settles the topic key and its English text, and fills the text box from
 * them. The buttons read the text aloud, open the manual at the topic's section, or open the Ask
 * window. Closing the window stops any speech.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.HelpForms
{
    /// <summary>Read-only guide for Offering and its screens, one topic at a time ("Offering", "Funds").</summary>
    public class FormOfferingHelp : Form
    {
        private RichTextBox RichTextBoxOfferingHelp;
        private Button ButtonClose;
        private Button ButtonOfferingHelpAnnunciate;
        private Button ButtonOfferingHelpUserManual;
        private Button ButtonAskLorleVel;
        private readonly string _topic;

        /// <summary>Opens the guide for a topic over the owner, or as a sample during a manual screenshot session.</summary>
        public static void Show(Form owner, string topic)
        {
            if (FormManualScreenshotCapture.IsSessionOpen)
            {
                ScreenshotSampleWindow.Show(new FormOfferingHelp(topic), owner);
                return;
            }

            // The using block disposes the dialog once OwnedDialog.Show returns. The sample path
            // above passes its window on without disposing it.
            using (FormOfferingHelp dialog = new FormOfferingHelp(topic))
            {
                PrineZoMain.Instance.ConditionallyOpenVirtualKeyboard(dialog);
                OwnedDialog.Show(owner, dialog);
            }
        }

        public FormOfferingHelp(string topic)
        {
            InitializeComponent();
            // A blank or null topic becomes "Offering". Any other topic, for example "Gifts", gets
            // the Offering English text but keeps its own key for the title and the manual
            // section.
            string key = string.IsNullOrWhiteSpace(topic) ? "Offering" : topic.Trim();
            _topic = key;
            string english = key == "Funds"
                ? "Funds lists the funds a gift can be given to. Add a fund, rename it, or retire it; a retired fund is hidden from new gifts and past gifts keep it."
                : "Offering records the gifts of one offering date: checks, named cash, loose cash and Tithe.ly gifts. A gift can be split across funds; the fund lines must add up to the gift. The totals, reports and giving statements are built from these gifts.";
            Text = key + " Help";
            // Assigning Text replaces the box's contents, so it must come before the figures are
            // appended and before HelpAsk is applied to this box.
            RichTextBoxOfferingHelp.Text = UserManualLanguage.TextFor(key, english);
            HelpManualFigures.Append(RichTextBoxOfferingHelp, key);
            HelpAsk.Apply(ButtonAskLorleVel, RichTextBoxOfferingHelp);
        }

        private void ButtonOfferingHelpAnnunciate_Click(object sender, System.EventArgs e)
        {
            HelpAnnunciator.Toggle(ButtonOfferingHelpAnnunciate, RichTextBoxOfferingHelp.Text, null);
        }

        private void ButtonOfferingHelpUserManual_Click(object sender, System.EventArgs e)
        {
            // _topic is the trimmed key, so " Funds " opens the "Funds" section.
            UserManualPdf.OpenSection(_topic);
        }

        private void ButtonAskLorleVel_Click(object sender, System.EventArgs e)
        {
            FormAskLorleVel.Show(this);
        }

        // Stops any help still being read aloud when the window closes.
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            FormVoiceSupport.Instance.StopSpeaking();
            base.OnFormClosed(e);
        }

        private void InitializeComponent()
        {
            RichTextBoxOfferingHelp = new RichTextBox();
            ButtonClose = new Button();
            ButtonOfferingHelpAnnunciate = new Button();
            ButtonOfferingHelpUserManual = new Button();
            ButtonAskLorleVel = new Button();
            SuspendLayout();

            RichTextBoxOfferingHelp.Location = new Point(12, 12);
            RichTextBoxOfferingHelp.Size = new Size(616, 380);
            RichTextBoxOfferingHelp.ReadOnly = true;
            RichTextBoxOfferingHelp.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            RichTextBoxOfferingHelp.Name = "RichTextBoxOfferingHelp";

            ButtonClose.Location = new Point(508, 402);
            ButtonClose.Size = new Size(120, 32);
            ButtonClose.Text = Strings.Get("OfferingHelp_ButtonOfferingHelpClose_Text");
            ButtonClose.DialogResult = DialogResult.OK;
            ButtonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ButtonClose.Name = "ButtonClose";

            ButtonOfferingHelpAnnunciate.Location = new Point(12, 402);
            ButtonOfferingHelpAnnunciate.Size = new Size(140, 32);
            ButtonOfferingHelpAnnunciate.Text = Strings.Get("OfferingHelp_ButtonOfferingHelpAnnunciate_Text");
            ButtonOfferingHelpAnnunciate.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            ButtonOfferingHelpAnnunciate.Name = "ButtonOfferingHelpAnnunciate";
            ButtonOfferingHelpAnnunciate.Click += ButtonOfferingHelpAnnunciate_Click;
            ButtonOfferingHelpUserManual.Location = new Point(160, 402);
            ButtonOfferingHelpUserManual.Size = new Size(140, 32);
            ButtonOfferingHelpUserManual.Text = Strings.Get("OfferingHelp_ButtonOfferingHelpUserManual_Text");
            ButtonOfferingHelpUserManual.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            ButtonOfferingHelpUserManual.Name = "ButtonOfferingHelpUserManual";
            ButtonOfferingHelpUserManual.Click += ButtonOfferingHelpUserManual_Click;
            ButtonAskLorleVel.Location = new Point(308, 402);
            ButtonAskLorleVel.Size = new Size(140, 32);
            ButtonAskLorleVel.Text = Strings.Get("OfferingHelp_ButtonAskLorleVel_Text");
            ButtonAskLorleVel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            ButtonAskLorleVel.Visible = false;
            ButtonAskLorleVel.Name = "ButtonAskLorleVel";
            ButtonAskLorleVel.Click += ButtonAskLorleVel_Click;

            CancelButton = ButtonClose;
            ClientSize = new Size(640, 446);
            Controls.AddRange(new Control[] { RichTextBoxOfferingHelp, ButtonOfferingHelpAnnunciate, ButtonOfferingHelpUserManual, ButtonAskLorleVel, ButtonClose });
            Name = "FormOfferingHelp";
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }
    }
}
