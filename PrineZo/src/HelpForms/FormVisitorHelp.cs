/*
 * Runs the fixed-size, topmost help dialog for the visitor registration screen. The constructor
 * builds the controls, fills the read-only text box with what UserManualLanguage.TextFor returns
 * for the "Visitors" key and HelpText, lets HelpManualFigures and HelpAsk add to that box, and
 * lets HelpAsk decide whether the hidden Ask button appears. The bottom buttons read the box aloud
 * through HelpAnnunciator, open the "Visitors" manual section, open the ask window, or stop any
 * speech and close.
 */
using System;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.HelpForms
{
    public partial class FormVisitorHelp : Form
    {
        public FormVisitorHelp()
        {
            // Must run first: every later call works on controls it creates, and ButtonAskLorleVel
            // starts hidden here until HelpAsk.Apply sets its visibility.
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            RichTextBoxVisitorHelp.Text = UserManualLanguage.TextFor("Visitors", HelpText);
            // Comes after the text is set, since it adds to that box; HelpAsk then reads the
            // finished text and appends nothing when it is blank.
            HelpManualFigures.Append(RichTextBoxVisitorHelp, "Visitors");
            HelpAsk.Apply(ButtonAskLorleVel, RichTextBoxVisitorHelp);
        }

        public const string HelpText =
@"Register Visitor

Type the visitor's first and last name on this screen. First and Last are required. Two letters in either box open a Matches list under the name. Click a match to load that person, or keep typing to add someone new. The list does not cover phone, email, or address.

A new visitor also needs a household. Type the surname in Household and pick the family, or choose New household. A new household uses this person's last name, phone, and address. Choose household still opens the full household window. The household name is not the last name. Street, apartment, city, state, zip, and country belong to that household.

Phone and Email may be left blank. If you type them, they must be valid. Phone is formatted as you type. Preferred or Nickname is optional.

Visitor stays checked. That writes the visitor row. First visit is today unless you change the date. How they heard is Friend, Website, Drive-by, Invitation, or Other. Please Contact means the church should follow up with this guest. Comments on this screen are the visitor comments. They are not the notes stored on the person.

More details opens Visitor details. That window asks for prefix, middle name, suffix, gender, and date of birth. Gender is required: choose Male or Female before saving. Name, preferred name, phone, email, comments, and household stay on this screen. Saving Visitor details keeps those values. Newsletter, contact permission, overdue alerts, and background checks are not on Visitor details.

The visitor list on the right loads someone who is already registered. Mark as Present and Save Any Changes stays off until a first name, a last name, and a household are set. It writes the person and the visit. Add another person to this household keeps the household and the last name. Selection & Stats then shows how many times they have visited, including Visits and Last.

Print Visitor Label asks you to confirm, then prints a label for the name on the screen. The printer is chosen under App Settings, Label Printer.

Remove Entry deletes the visitor entry after you confirm. Clear Form erases this screen without saving. Close asks you to finish or save when a name or household is started. Closing an empty visitor screen does not ask to save.

Next, Back, or a touch moves between fields. Virtual Keyboard types into the field that has focus.";

        /// <summary>
        /// This button is also the AcceptButton and CancelButton, so Enter and Esc end up here too;
        /// speech is stopped before the window closes.
        /// </summary>
        private void ButtonVisitorHelpClose_Click(object sender, EventArgs e)
        {
            FormVoiceSupport.Instance.StopSpeaking();
            Close();
        }

        private void ButtonVisitorHelpAnnunciate_Click(object sender, EventArgs e)
        {
            // Reads whatever the box holds at click time, including anything appended to it in the
            // constructor.
            HelpAnnunciator.Toggle(ButtonVisitorHelpAnnunciate, RichTextBoxVisitorHelp.Text);
        }

        private void ButtonUserManual_Click(object sender, EventArgs e)
        {
            UserManualPdf.OpenSection("Visitors");
        }

        private void ButtonAskLorleVel_Click(object sender, EventArgs e)
        {
            FormAskLorleVel.Show(this);
        }
    }
}
