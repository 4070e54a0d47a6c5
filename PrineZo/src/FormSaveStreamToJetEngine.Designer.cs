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
        private ListBox ListBoxScripture;
        private Button ButtonAddScriptureReference;
        private Button ButtonDeleteBibleReference;
        private Button ButtonIncludeWholeChapter;
        private Button ButtonGenerateImage;
        private Button ButtonShowImages;
        private GroupBox GroupBoxMuxAssetTitle;
        private Label LabelMuxAsset;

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
            ListBoxScripture = new ListBox();
            ButtonAddScriptureReference = new Button();
            ButtonDeleteBibleReference = new Button();
            ButtonIncludeWholeChapter = new Button();
            ButtonGenerateImage = new Button();
            ButtonShowImages = new Button();
            GroupBoxMuxAssetTitle = new GroupBox();
            LabelMuxAsset = new Label();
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
            GrouBoxScripture.Size = new Size(560, 170);
            GrouBoxScripture.Name = "GrouBoxScripture";
            GrouBoxScripture.Text = Strings.SaveStreamToJetEngine_GrouBoxScripture_Title;
            GrouBoxScripture.Controls.AddRange(new Control[] { TextBoxScripture, ButtonAddScriptureReference, ButtonDeleteBibleReference, ButtonIncludeWholeChapter, ListBoxScripture });

            TextBoxScripture.Location = new Point(12, 26);
            TextBoxScripture.Size = new Size(532, 24);
            TextBoxScripture.Name = "TextBoxScripture";

            ButtonAddScriptureReference.Location = new Point(12, 56);
            ButtonAddScriptureReference.Size = new Size(172, 30);
            ButtonAddScriptureReference.Name = "ButtonAddScriptureReference";
            ButtonAddScriptureReference.Text = Strings.Get("SaveStreamToJetEngine_ButtonAddScriptureReference_Text");

            ButtonDeleteBibleReference.Location = new Point(192, 56);
            ButtonDeleteBibleReference.Size = new Size(172, 30);
            ButtonDeleteBibleReference.Name = "ButtonDeleteBibleReference";
            ButtonDeleteBibleReference.Text = Strings.Get("SaveStreamToJetEngine_ButtonDeleteBibleReference_Text");

            ButtonIncludeWholeChapter.Location = new Point(372, 56);
            ButtonIncludeWholeChapter.Size = new Size(172, 30);
            ButtonIncludeWholeChapter.Name = "ButtonIncludeWholeChapter";
            ButtonIncludeWholeChapter.Text = Strings.Get("SaveStreamToJetEngine_ButtonIncludeWholeChapter_Text");

            ListBoxScripture.Location = new Point(12, 94);
            ListBoxScripture.Size = new Size(532, 66);
            ListBoxScripture.IntegralHeight = false;
            ListBoxScripture.Name = "ListBoxScripture";

            ButtonSermonNotesFileOpen.Location = new Point(12, 352);
            ButtonSermonNotesFileOpen.Size = new Size(220, 30);
            ButtonSermonNotesFileOpen.Name = "ButtonSermonNotesFileOpen";
            ButtonSermonNotesFileOpen.Text = Strings.SaveStreamToJetEngine_ButtonSermonNotesFileOpen_Text;

            TextBoxSermonNotesFile.Location = new Point(240, 355);
            TextBoxSermonNotesFile.Size = new Size(332, 24);
            TextBoxSermonNotesFile.Name = "TextBoxSermonNotesFile";

            // Generate, File and Show Images share one row under the thumbnail path.
            SaveStreamLayoutRow(ButtonGenerateImage, ButtonThumbnailFileOpen, ButtonShowImages, 422);
            ButtonThumbnailFileOpen.Name = "ButtonThumbnailFileOpen";
            ButtonThumbnailFileOpen.Text = Strings.SaveStreamToJetEngine_ButtonThumbnailFileOpen_Text;

            TextBoxThumbnailFile.Location = new Point(12, 392);
            TextBoxThumbnailFile.Size = new Size(560, 24);

            ButtonGenerateImage.Name = "ButtonGenerateImage";
            ButtonGenerateImage.Text = Strings.Get("SaveStreamToJetEngine_ButtonGenerateImage_Text");

            ButtonShowImages.Name = "ButtonShowImages";
            ButtonShowImages.Text = Strings.Get("SaveStreamToJetEngine_ButtonShowImages_Text");
            TextBoxThumbnailFile.Name = "TextBoxThumbnailFile";

            ButtonAnnouncementsFileOpen.Location = new Point(12, 462);
            ButtonAnnouncementsFileOpen.Size = new Size(220, 30);
            ButtonAnnouncementsFileOpen.Name = "ButtonAnnouncementsFileOpen";
            ButtonAnnouncementsFileOpen.Text = Strings.SaveStreamToJetEngine_ButtonAnnouncementsFileOpen_Text;

            TextBoxAnnouncementsFile.Location = new Point(240, 465);

            GroupBoxMuxAssetTitle.Location = new Point(12, 500);
            GroupBoxMuxAssetTitle.Size = new Size(560, 56);
            GroupBoxMuxAssetTitle.Name = "GroupBoxMuxAssetTitle";
            GroupBoxMuxAssetTitle.Text = Strings.Get("SaveStreamToJetEngine_GroupBoxMuxAssetTitle_Title");
            GroupBoxMuxAssetTitle.Controls.Add(LabelMuxAsset);

            LabelMuxAsset.Location = new Point(12, 24);
            LabelMuxAsset.Size = new Size(532, 24);
            LabelMuxAsset.Name = "LabelMuxAsset";
            TextBoxAnnouncementsFile.Size = new Size(332, 24);
            TextBoxAnnouncementsFile.Name = "TextBoxAnnouncementsFile";

            ProgressBarUpload.Location = new Point(12, 566);
            ProgressBarUpload.Size = new Size(560, 18);
            ProgressBarUpload.Name = "ProgressBarUpload";

            LabelStatus.Location = new Point(12, 592);
            LabelStatus.Size = new Size(560, 24);
            LabelStatus.Name = "LabelStatus";

            ButtonUploadToWebsite.Location = new Point(292, 624);
            ButtonUploadToWebsite.Size = new Size(160, 34);
            ButtonUploadToWebsite.Name = "ButtonUploadToWebsite";
            ButtonUploadToWebsite.Text = Strings.SaveStreamToJetEngine_ButtonUploadToWebsite_Text;

            ButtonCancel.Location = new Point(460, 624);
            ButtonCancel.Size = new Size(112, 34);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Text = Strings.SaveStreamToJetEngine_ButtonCancel_Text;

            AcceptButton = ButtonUploadToWebsite;
            ClientSize = new Size(584, 670);
            Controls.AddRange(new Control[] { GroupBoxWorshipServiceDetails, GrouBoxScripture, ButtonSermonNotesFileOpen, TextBoxSermonNotesFile,
                ButtonThumbnailFileOpen, TextBoxThumbnailFile, ButtonGenerateImage, ButtonShowImages, ButtonAnnouncementsFileOpen, TextBoxAnnouncementsFile, GroupBoxMuxAssetTitle,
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

        /// <summary>Places the thumbnail card's three buttons by SaveStreamLayout, the card starting at x 12.</summary>
        private static void SaveStreamLayoutRow(Button generate, Button fileOpen, Button showImages, int y)
        {
            UI.SaveStreamLayout.ThumbnailRow row = UI.SaveStreamLayout.ThumbnailButtons(584, y, 30);
            generate.Bounds = row.Generate;
            fileOpen.Bounds = row.FileOpen;
            showImages.Bounds = row.ShowImages;
        }
    }
}
