/*
 * Shows the Take Picture help dialog. The constructor lays out the designer controls, then fills
 * the read-only text box from the "Photos and labels" section through UserManualLanguage.TextFor,
 * passing the built-in HelpText, and adds that section's figures. The bottom-bar buttons read the
 * box's current text aloud, open the same manual section, open the ask window, or stop speech and
 * close. The ask button starts hidden in the layout and is handed, with the text box, to
 * HelpAsk.Apply.
 */
using System;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.HelpForms;

/// <summary>
/// Plain-language Take Picture help.
/// </summary>
public partial class FormTakePictureHelp : Form {
	/// <summary>
	/// Paragraphs are split by CRLF pairs. Being const, its value is compiled into any code that
	/// refers to it.
	/// </summary>
	public const string HelpText =
		"Take Picture\r\n\r\n" +
		"Take Picture uses the camera. From File loads a picture you already saved.\r\n\r\n" +
		"Pan Up, Pan Down, Pan Left, and Pan Right move the crop. Zoom In and Zoom Out change how close the picture is. You can also drag the picture.\r\n\r\n" +
		"Clear Form blanks this screen. Close returns to the child check-in or authorized pickup screen that opened it. The picture shown here is the one stored for that child or pickup.\r\n\r\n" +
		"With a network camera set up in App Settings, Take Picture and Change Picture open the Network Camera window straight away. Use its arrow and zoom buttons, Take Photo, or From File there. Close Without Photo keeps the picture you had. When nobody is in view, the camera zooms out and looks around for a face for up to about 30 seconds (Looking around for a face...). Any camera button stops the search. If no face is found, the camera goes back to its saved position. Try Framing Again starts over.\r\n\r\n" +
		"From Phone (in both windows) gets the picture from a phone. Scan QR Code shows a code: scan it on a phone on the church Wi-Fi, then tap Take Photo or Choose Photo. Bluetooth Phone Camera uses the camera of a phone paired with this computer as the live camera, even when a USB camera is plugged in.\r\n\r\n" +
		"Clear Form in the Network Camera window removes the current picture after you say Yes.\r\n\r\n" +
		"While it frames, the Network Camera window speaks short prompts through the computer speakers: Looking for you, Please face the camera, Hold still, and Got it, photo taken. Each is said once. Voice settings and mute are respected. The camera turns to center the face and zooms in for a head-and-shoulders photo, or the whole group with every face in view.";

	public FormTakePictureHelp() {
		InitializeComponent();
		LorleVelToolTips.Attach(this);
		RockMnemonic.Apply(this);
		// Text must be set before figures are appended, because assigning Text replaces everything
		// already in the box.
		RichTextBoxHelp.Text = UserManualLanguage.TextFor("Photos and labels", HelpText);
		HelpManualFigures.Append(RichTextBoxHelp, "Photos and labels");
		HelpAsk.Apply(ButtonAskLorleVel, RichTextBoxHelp);
	}

	private void ButtonAnnunciate_Click(object sender, EventArgs e) {
		// Reads the displayed text, which is what TextFor returned rather than necessarily
		// HelpText.
		HelpAnnunciator.Toggle(ButtonAnnunciateHelp, RichTextBoxHelp.Text, null);
	}

	private void ButtonClose_Click(object sender, EventArgs e) {
		// Speech is stopped first so reading started here does not continue after the dialog
		// closes.
		FormVoiceSupport.Instance.StopSpeaking();
		Close();
	}

	private void ButtonUserManual_Click(object sender, EventArgs e) {
		UserManualPdf.OpenSection("Photos and labels");
	}

	private void ButtonAskLorleVel_Click(object sender, EventArgs e) {
		FormAskLorleVel.Show(this);
	}
}
