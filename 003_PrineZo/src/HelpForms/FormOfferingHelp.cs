using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.HelpForms
{
    /// <summary>Read-only guide for Offering and its screens, one topic at a time ("Offering", "Funds").</summary>
    public class FormOfferingHelp : Form
    {
        private RichTextBox RichTextBoxOfferingHelp;
        private Button ButtonClose;

        /// <summary>Opens the guide for a topic over the owner, or as a sample during a manual screenshot session.</summary>
        public static void Show(Form owner, string topic)
        {
            if (FormManualScreenshotCapture.IsSessionOpen)
            {
                ScreenshotSampleWindow.Show(new FormOfferingHelp(topic), owner);
                return;
            }

            using (FormOfferingHelp dialog = new FormOfferingHelp(topic))
            {
                PrineZoMain.Instance.ConditionallyOpenVirtualKeyboard(dialog);
                OwnedDialog.Show(owner, dialog);
            }
        }

        public FormOfferingHelp(string topic)
        {
            InitializeComponent();
            string key = string.IsNullOrWhiteSpace(topic) ? "Offering" : topic.Trim();
            string english = key == "Funds"
                ? "Funds lists the funds a gift can be given to. Add a fund, rename it, or retire it; a retired fund is hidden from new gifts and past gifts keep it."
                : "Offering records the gifts of one offering date: checks, named cash, loose cash and Tithe.ly gifts. A gift can be split across funds; the fund lines must add up to the gift. The totals, reports and giving statements are built from these gifts.";
            Text = key + " Help";
            RichTextBoxOfferingHelp.Text = UserManualLanguage.TextFor(key, english);
            HelpManualFigures.Append(RichTextBoxOfferingHelp, key);
        }

        private void InitializeComponent()
        {
            RichTextBoxOfferingHelp = new RichTextBox();
            ButtonClose = new Button();
            SuspendLayout();

            RichTextBoxOfferingHelp.Location = new Point(12, 12);
            RichTextBoxOfferingHelp.Size = new Size(616, 380);
            RichTextBoxOfferingHelp.ReadOnly = true;
            RichTextBoxOfferingHelp.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            RichTextBoxOfferingHelp.Name = "RichTextBoxOfferingHelp";

            ButtonClose.Location = new Point(508, 402);
            ButtonClose.Size = new Size(120, 32);
            ButtonClose.Text = "Close";
            ButtonClose.DialogResult = DialogResult.OK;
            ButtonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ButtonClose.Name = "ButtonClose";

            CancelButton = ButtonClose;
            ClientSize = new Size(640, 446);
            Controls.AddRange(new Control[] { RichTextBoxOfferingHelp, ButtonClose });
            Name = "FormOfferingHelp";
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }
    }
}
