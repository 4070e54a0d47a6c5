/*
 * Help window for the Contact Us screen. HelpText builds the help body on each read and splices in
 * the topic names from FormContact.Topics. The constructor loads that text into RichTextBoxHelp
 * under the "Contact Us" key, then adds manual figures and the ask button. Button handlers read
 * the text aloud, close, open the manual section or open the ask window.
 */
using System;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.HelpForms;

public partial class FormContactHelp : Form
{
	/// <summary>
	/// Rebuilt on every get, so the topic sentence follows the current contents of
	/// FormContact.Topics rather than a cached copy.
	/// </summary>
	public static string HelpText
	{
		get
		{
			string[] topics = PrineZo.FormContact.Topics;
			// Null or empty gives "a topic", and one topic gives that name alone. Otherwise the
			// first n-1 names are joined with commas and the last is added after ", or ". For
			// example, {"Prayer","Visit","Other"} gives "Prayer, Visit, or Other", and two topics
			// give "A, or B".
			string topicList = (topics == null || topics.Length == 0)
				? "a topic"
				: topics.Length == 1
					? topics[0]
					: string.Join(", ", topics, 0, topics.Length - 1) + ", or " + topics[topics.Length - 1];

			return "Contact Us\r\n"
				+ "\r\n"
				+ "The screen shows the church's public information and the request you type. It does "
				+ "not list church members.\r\n"
				+ "\r\n"
				+ "The ministry name is at the top. It is the name saved under App Settings, Ministry "
				+ "Information. When that name is blank, the heading says Contact Us. Letters, stream "
				+ "titles, and notification mail use the active church name in that case.\r\n"
				+ "\r\n"
				+ "How to reach us shows the address, phone, email, and website from Ministry Information. "
				+ "A line is hidden when that setting is blank. Address, phone, and email are text you can "
				+ "read. They do not open a mail program. When a website is saved, the Website label is a "
				+ "link. Clicking it opens that saved website, the same address the Visit Church Website "
				+ "button uses. When Website is blank, that label stays plain text, and the main Visit "
				+ "Church Website button opens the website stored on the active church instead.\r\n"
				+ "\r\n"
				+ "When we meet shows the service times saved under Ministry Information. That section is "
				+ "hidden when service times are blank.\r\n"
				+ "\r\n"
				+ "What we believe shows the statement of faith saved under Ministry Information. The "
				+ "statement stays plain text. When a What we believe URL is saved under Ministry "
				+ "Information, the What we believe heading is a link. Clicking it opens that saved page "
				+ "the same way the Visit Church Website button opens the church website. When that URL is "
				+ "blank, the label stays plain text. The section is hidden when the statement and that URL "
				+ "are both blank.\r\n"
				+ "\r\n"
				+ "Send a request\r\n"
				+ "Name is required. Message is required.\r\n"
				+ "Enter a phone number, an email address, or both. At least one is required. Phone and "
				+ "email are checked the same way as People and Visitor. Phone is formatted as you type.\r\n"
				+ "Topic is required. Choose " + topicList + ".\r\n"
				+ "\r\n"
				+ "Clear blanks the request. It does not change ministry information.\r\n"
				+ "Send request saves the request in the LorleVel™ database. The saved message includes the "
				+ "ministry phone and email so a person can follow up. If that message says a copy was "
				+ "emailed, the mail sender accepted it. If mail was not sent, the saved message does not "
				+ "say that an email went out.\r\n"
				+ "Close hides this screen.\r\n"
				+ "Help is this text.\r\n"
				+ "\r\n"
				+ "Unanswered requests appears only for an administrator, the same people who can open App "
				+ "Settings. It lists the date, name, topic, and whether the request was reviewed. "
				+ "Unanswered requests are listed until Include reviewed is checked. Open a row to read "
				+ "the message and mark it reviewed.";
		}
	}

	public FormContactHelp()
	{
		InitializeComponent();
		LorleVelToolTips.Attach(this);
		RockMnemonic.Apply(this);
		// The text is set before the figures are appended, since a later assignment to Text would
		// replace whatever Append added.
		RichTextBoxHelp.Text = UserManualLanguage.TextFor("Contact Us", HelpText);
		HelpManualFigures.Append(RichTextBoxHelp, "Contact Us");
		HelpAsk.Apply(ButtonAskLorleVel, RichTextBoxHelp);
	}

	private void ButtonAnnunciate_Click(object sender, EventArgs e)
	{
		// Passes the box's current text, so what is read matches what is displayed.
		HelpAnnunciator.Toggle(ButtonAnnunciateHelp, RichTextBoxHelp.Text, null);
	}

	private void ButtonClose_Click(object sender, EventArgs e)
	{
		// Speech on the shared voice instance is stopped first, so it does not keep running after
		// this window is gone.
		FormVoiceSupport.Instance.StopSpeaking();
		Close();
	}

	private void ButtonUserManual_Click(object sender, EventArgs e)
	{
		// Uses the same "Contact Us" section key as the constructor.
		UserManualPdf.OpenSection("Contact Us");
	}

	private void ButtonAskLorleVel_Click(object sender, EventArgs e)
	{
		// This form is passed as the owner of the ask window.
		FormAskLorleVel.Show(this);
	}
}
