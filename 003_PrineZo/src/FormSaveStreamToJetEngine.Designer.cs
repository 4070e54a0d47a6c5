using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    partial class FormSaveStreamToJetEngine
    {
        private GroupBox GroupBoxWorshipServiceDetails;
        private Label LabelSermonTitle;
        private TextBox TextBoxSermonTitle;
        private Label LabelSpeakersFullName;
        private TextBox TextBoxSpeakersFullName;
        private DateTimePicker DateTimePickerSermonDate;
        private GroupBox GrouBoxScripture;
        private TextBox TextBoxScripture;
        private Button ButtonSermonNotesFileOpen;
        private TextBox TextBoxSermonNotesFile;
        private Button ButtonThumbnailFileOpen;
        private TextBox TextBoxThumbnailFile;
        private Button ButtonAnnouncementsFileOpen;
        private TextBox TextBoxAnnouncementsFile;
        private ProgressBar ProgressBarUpload;
        private Label LabelStatus;
        private Button ButtonUploadToWebsite;
        private Button ButtonCancel;

        private void InitializeComponent()
        {
            GroupBoxWorshipServiceDetails = new GroupBox();
            LabelSermonTitle = new Label();
            TextBoxSermonTitle = new TextBox();
            LabelSpeakersFullName = new Label();
            TextBoxSpeakersFullName = new TextBox();
            DateTimePickerSermonDate = new DateTimePicker();
            GrouBoxScripture = new GroupBox();
            TextBoxScripture = new TextBox();
            ButtonSermonNotesFileOpen = new Button();
            TextBoxSermonNotesFile = new TextBox();
            ButtonThumbnailFileOpen = new Button();
            TextBoxThumbnailFile = new TextBox();
            ButtonAnnouncementsFileOpen = new Button();
            TextBoxAnnouncementsFile = new TextBox();
            ProgressBarUpload = new ProgressBar();
            LabelStatus = new Label();
            ButtonUploadToWebsite = new Button();
            ButtonCancel = new Button();
            GroupBoxWorshipServiceDetails.SuspendLayout();
            GrouBoxScripture.SuspendLayout();
            SuspendLayout();

            GroupBoxWorshipServiceDetails.Location = new Point(12, 12);
            GroupBoxWorshipServiceDetails.Size = new Size(560, 150);
            GroupBoxWorshipServiceDetails.Name = "GroupBoxWorshipServiceDetails";
            GroupBoxWorshipServiceDetails.Text = Strings.SaveStreamToJetEngine_GroupBoxWorshipServiceDetails_Title;
            GroupBoxWorshipServiceDetails.Controls.AddRange(new Control[] { LabelSermonTitle, TextBoxSermonTitle, LabelSpeakersFullName, TextBoxSpeakersFullName, DateTimePickerSermonDate });

            LabelSermonTitle.Location = new Point(12, 28);
            LabelSermonTitle.Size = new Size(160, 24);
            LabelSermonTitle.Name = "LabelSermonTitle";
            LabelSermonTitle.Text = Strings.SaveStreamToJetEngine_LabelSermonTitle_Text;

            TextBoxSermonTitle.Location = new Point(180, 26);
            TextBoxSermonTitle.Size = new Size(364, 24);
            TextBoxSermonTitle.Name = "TextBoxSermonTitle";

            LabelSpeakersFullName.Location = new Point(12, 64);
            LabelSpeakersFullName.Size = new Size(160, 24);
            LabelSpeakersFullName.Name = "LabelSpeakersFullName";
            LabelSpeakersFullName.Text = Strings.SaveStreamToJetEngine_LabelSpeakersFullName_Text;

            TextBoxSpeakersFullName.Location = new Point(180, 62);
            TextBoxSpeakersFullName.Size = new Size(364, 24);
            TextBoxSpeakersFullName.Name = "TextBoxSpeakersFullName";

            DateTimePickerSermonDate.Location = new Point(180, 100);
            DateTimePickerSermonDate.Size = new Size(200, 24);
            DateTimePickerSermonDate.Format = DateTimePickerFormat.Short;
            DateTimePickerSermonDate.Name = "DateTimePickerSermonDate";

            GrouBoxScripture.Location = new Point(12, 170);
            GrouBoxScripture.Size = new Size(560, 64);
            GrouBoxScripture.Name = "GrouBoxScripture";
            GrouBoxScripture.Text = Strings.SaveStreamToJetEngine_GrouBoxScripture_Title;
            GrouBoxScripture.Controls.Add(TextBoxScripture);

            TextBoxScripture.Location = new Point(12, 26);
            TextBoxScripture.Size = new Size(532, 24);
            TextBoxScripture.Name = "TextBoxScripture";

            ButtonSermonNotesFileOpen.Location = new Point(12, 246);
            ButtonSermonNotesFileOpen.Size = new Size(220, 30);
            ButtonSermonNotesFileOpen.Name = "ButtonSermonNotesFileOpen";
            ButtonSermonNotesFileOpen.Text = Strings.SaveStreamToJetEngine_ButtonSermonNotesFileOpen_Text;

            TextBoxSermonNotesFile.Location = new Point(240, 249);
            TextBoxSermonNotesFile.Size = new Size(332, 24);
            TextBoxSermonNotesFile.Name = "TextBoxSermonNotesFile";

            ButtonThumbnailFileOpen.Location = new Point(12, 284);
            ButtonThumbnailFileOpen.Size = new Size(220, 30);
            ButtonThumbnailFileOpen.Name = "ButtonThumbnailFileOpen";
            ButtonThumbnailFileOpen.Text = Strings.SaveStreamToJetEngine_ButtonThumbnailFileOpen_Text;

            TextBoxThumbnailFile.Location = new Point(240, 287);
            TextBoxThumbnailFile.Size = new Size(332, 24);
            TextBoxThumbnailFile.Name = "TextBoxThumbnailFile";

            ButtonAnnouncementsFileOpen.Location = new Point(12, 322);
            ButtonAnnouncementsFileOpen.Size = new Size(220, 30);
            ButtonAnnouncementsFileOpen.Name = "ButtonAnnouncementsFileOpen";
            ButtonAnnouncementsFileOpen.Text = Strings.SaveStreamToJetEngine_ButtonAnnouncementsFileOpen_Text;

            TextBoxAnnouncementsFile.Location = new Point(240, 325);
            TextBoxAnnouncementsFile.Size = new Size(332, 24);
            TextBoxAnnouncementsFile.Name = "TextBoxAnnouncementsFile";

            ProgressBarUpload.Location = new Point(12, 366);
            ProgressBarUpload.Size = new Size(560, 18);
            ProgressBarUpload.Name = "ProgressBarUpload";

            LabelStatus.Location = new Point(12, 392);
            LabelStatus.Size = new Size(560, 24);
            LabelStatus.Name = "LabelStatus";

            ButtonUploadToWebsite.Location = new Point(292, 424);
            ButtonUploadToWebsite.Size = new Size(160, 34);
            ButtonUploadToWebsite.Name = "ButtonUploadToWebsite";
            ButtonUploadToWebsite.Text = Strings.SaveStreamToJetEngine_ButtonUploadToWebsite_Text;

            ButtonCancel.Location = new Point(460, 424);
            ButtonCancel.Size = new Size(112, 34);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Text = Strings.SaveStreamToJetEngine_ButtonCancel_Text;

            AcceptButton = ButtonUploadToWebsite;
            ClientSize = new Size(584, 470);
            Controls.AddRange(new Control[] { GroupBoxWorshipServiceDetails, GrouBoxScripture, ButtonSermonNotesFileOpen, TextBoxSermonNotesFile,
                ButtonThumbnailFileOpen, TextBoxThumbnailFile, ButtonAnnouncementsFileOpen, TextBoxAnnouncementsFile,
                ProgressBarUpload, LabelStatus, ButtonUploadToWebsite, ButtonCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormSaveStreamToJetEngine";
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.SaveStreamToJetEngine_Form_Text;
            GroupBoxWorshipServiceDetails.ResumeLayout(false);
            GrouBoxScripture.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
