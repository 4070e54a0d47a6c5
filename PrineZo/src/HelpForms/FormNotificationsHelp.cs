/*
 * Shows read-only help for the notifications screen in a fixed dialog. The constructor fills the
 * rich text box from HelpText through UserManualLanguage.TextFor, appends manual figures to it,
 * then passes the button and box to HelpAsk. The bottom-bar handlers work from that same box and
 * topic key. One passes the box's current text to HelpAnnunciator.Toggle, one opens the manual
 * section, and Close stops FormVoiceSupport speech before closing.
 */
using System.Windows.Forms;
namespace PrineZo.HelpForms;

public partial class FormNotificationsHelp : Form
{
    /// <summary>
    /// This is the fallback argument to UserManualLanguage.TextFor. The same "Notifications" key is
    /// also passed to HelpManualFigures.Append and UserManualPdf.OpenSection.
    /// </summary>
    public const string HelpText = "Notifications\r\n\r\nSend email, text (SMS), and voice messages to groups of people. Voice can be a recording or spoken text. Email and " +
        "text use the church accounts that are already set up. If those accounts are not connected, Send Notifications Out cannot deliver.\r\n\r\nWrite the message. " +
        "The box is labeled Message to be Sent.\r\nRecord Message records a voice message. Load Message opens a message you already saved. Speak Message plays it. " +
        "Clear Message blanks it.\r\n\r\nChoose who receives it. Group Selection is the list of groups. Everyone selects all of them. All Off clears the group " +
        "checks. Show Groups opens the group list.\r\nConfigure Recipients opens Manage Group Subscriptions, where people are attached to groups. Show Groups opens " +
        "Notification Groups.\r\n\r\nNotification Groups has Group Name, Description, Active, and Creation Date. All Groups is the list. Type a name and " +
        "description, then Save Group. Delete Group removes the selected group. If people are subscribed, LorleVel™ also tells you it will remove those subscriptions. " +
        "Clear Form blanks that screen. Close returns here. Manage Associations opens Manage Group Subscriptions for the selected group.\r\n\r\nOn Manage Group " +
        "Subscriptions, Groups is the list. Subscriptions lists the people, with Email, SMS, and Voice for the selected group. Save stores the list. Close returns to " +
        "the screen that opened it. A person can be in more than one group.\r\n\r\nChoose how it is sent. Message Type has All, Voice, Email, and SMS. All Off clears " +
        "those choices.\r\n\r\nSend Notifications Out sends the message to the groups and methods you checked. Close returns to the main menu without sending. " +
        "Send a test to a small group before you use Everyone.\r\n\r\nEmail Polls is on the bottom bar. New poll asks a question. Send poll emails one link per answer " +
        "to people who opted in to email. Results shows the counts, who answered, and who has not answered. Group leaders can send polls to their own group starts " +
        "off. When it is on, a group leader whose role has Group polls can send to that group from this same screen.\r\n\r\nWrite Newsletter opens the newsletter. " +
        "Pick a template, edit the sections, preview it, or send it. It is not a button on the main menu.";
    public FormNotificationsHelp()
    {
        // This must run first, because every later line uses controls that it creates.
        InitializeComponent();
        UI.LorleVelToolTips.Attach(this);

        UI.RockMnemonic.Apply(this);

        // Text is set before figures are appended on the next step. Assigning Text afterwards
        // would replace the box's whole content, figures included.
        RichTextBoxNotificationsHelp.Text = UserManualLanguage.TextFor("Notifications", HelpText);

        HelpManualFigures.Append(RichTextBoxNotificationsHelp, "Notifications");
        // This runs last so it gets the box with its final content. ButtonAskLorleVel starts
        // hidden in the designer.
        HelpAsk.Apply(ButtonAskLorleVel, RichTextBoxNotificationsHelp);
    }

    /// <summary>
    /// This reads the box at click time, so it uses the displayed text rather than HelpText itself.
    /// </summary>
    private void ButtonNotificationsHelpAnnunciate_Click(object sender, System.EventArgs e) => HelpAnnunciator.Toggle(ButtonNotificationsHelpAnnunciate, RichTextBoxNotificationsHelp.Text, null);
    /// <summary>
    /// Escape and Enter also end up here, because this button is both CancelButton and
    /// AcceptButton.
    /// </summary>
    private void ButtonNotificationsHelpClose_Click(object sender, System.EventArgs e) { FormVoiceSupport.Instance.StopSpeaking(); Close(); }
    private void ButtonUserManual_Click(object sender, System.EventArgs e) => UserManualPdf.OpenSection("Notifications");
    private void ButtonAskLorleVel_Click(object sender, System.EventArgs e) => FormAskLorleVel.Show(this);

}
