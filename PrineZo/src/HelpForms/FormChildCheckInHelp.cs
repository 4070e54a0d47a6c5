/*
 * Shows the lobby child check-in help as a fixed, top-most dialog. The constructor builds the
 * controls, adds tooltips and mnemonics, fills the read-only box with the text
 * UserManualLanguage.TextFor returns for the "Children and check-in" section (given HelpText),
 * appends figures, then lets HelpAsk handle the hidden ask button. The bottom buttons toggle
 * reading the text aloud, open the same manual section, open the ask form, or stop speech and
 * close.
 */
using System;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.HelpForms
{
    public partial class FormChildCheckInHelp : Form
    {
        /// <summary>
        /// Passed to UserManualLanguage.TextFor with the section title; as a public const, its
        /// value is compiled into any code that reads it.
        /// </summary>
        public const string HelpText =
            "Child check-in\r\n\r\n" +
            "This is the lobby check-in screen. It is not the same thing as enrolling a child in " +
            "Sunday School.\r\n\r\n" +
            "Find a child by last name, by the last four digits of the phone, or by scanning the " +
            "family card. The screen shows the child's photo, allergies or medical notes, the class " +
            "and room, and the photos and names of the adults who may pick the child up. Those photos " +
            "are a visual check. LorleVel does not identify anyone from a photo.\r\n\r\n" +
            "Check in and Check out set the time. Print tag prints the child tag and the parent stub " +
            "with the same security code. The printer and the label size are the ones under App " +
            "Settings, the Tools tab, Label Printer.\r\n\r\n" +
            "Print new card finds the family, replaces the old code so the lost card no longer works, " +
            "and prints a new card right away. A picture of that code is also saved so it can be added " +
            "to a phone wallet.\r\n\r\n" +
            "Phone check-in settings turns on Let parents check in from their phone. It is off until " +
            "you turn it on. When it is on, and the church website can be reached, a QR code on this " +
            "screen changes about every minute. A parent scans it with the phone camera. No app is " +
            "installed. The parent signs in to the Member Area, chooses the children, and presses " +
            "Check in. This screen then prints the child label, with allergy and medical notes, and " +
            "the pickup tag. Visitors still use this screen. When the website cannot be reached, the " +
            "QR code is hidden. " +
            "First time here opens visitor registration for a new household. Add a child adds a child " +
            "to the household on the screen, and asks when another family has the same name. Edit " +
            "child opens that same child section. Close returns to the main menu.";

        public FormChildCheckInHelp()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            richTextBox1Help.Text = UserManualLanguage.TextFor(
                "Children and check-in", HelpText);
            // Runs after Text is set so the figures follow the help text; setting Text afterwards
            // would replace them.
            HelpManualFigures.Append(richTextBox1Help, "Children and check-in");
            // The designer creates ButtonAskLorleVel hidden, so it appears only if this call shows
            // it.
            HelpAsk.Apply(ButtonAskLorleVel, richTextBox1Help);
        }

        private void ButtonAnnunciate_Click(object sender, EventArgs e)
        {
            // Reads the box's Text at click time, so it uses whatever the constructor put there,
            // not HelpText directly.
            HelpAnnunciator.Toggle(ButtonAnnunciate, richTextBox1Help.Text, null);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            // ButtonClose is also the form's Accept and Cancel button, so Enter and Escape come
            // through here and stop speech too.
            FormVoiceSupport.Instance.StopSpeaking();
            Close();
        }

        private void ButtonUserManual_Click(object sender, EventArgs e)
        {
            // This section title must match the one used in the constructor so the manual and the
            // dialog show the same topic.
            UserManualPdf.OpenSection("Children and check-in");
        }

        private void ButtonAskLorleVel_Click(object sender, EventArgs e)
        {
            FormAskLorleVel.Show(this);
        }
    }
}
