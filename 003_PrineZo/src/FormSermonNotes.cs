using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// The sermon notes of a service day (Sermon Title, Scripture, Speaker, Date of Service and the
    /// outline, see <see cref="SermonNotesOutline"/>), kept per church in
    /// <see cref="SermonNotesStore"/>, where the announcements, the stage feed and the recap read them.
    /// </summary>
    public sealed class FormSermonNotes : Form
    {
        private static FormSermonNotes _instance;

        private readonly DateTimePicker DatePickerService = new DateTimePicker();
        private readonly TextBox TextBoxNotes = new TextBox();
        private readonly Label LabelStatus = new Label();
        private readonly Button ButtonSave = new Button();
        private readonly Button ButtonClose = new Button();
        private readonly Button ButtonFillOutForm = new Button();
        private readonly Button ButtonBuildWithAi = new Button();
        private bool _loading;

        /// <summary>The one sermon notes window; a closed one is replaced.</summary>
        public static FormSermonNotes Instance
        {
            get
            {
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new FormSermonNotes();
                }
                return _instance;
            }
        }

        /// <summary>A separate copy for the screen check, closed for real when done.</summary>
        public static FormSermonNotes OpenForScreenCheck()
        {
            return new FormSermonNotes();
        }

        /// <summary>The announcement fields (title, scripture, speaker, date) of a sermon notes text.</summary>
        public static SermonNotesOutline ParseSermonAnnouncementFields(string raw)
        {
            return SermonNotesOutline.Parse(raw);
        }

        private FormSermonNotes()
        {
            Name = "FormSermonNotes";
            Text = Strings.Get("SermonNotes_Form_Text");
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(720, 560);

            DatePickerService.Name = "DatePickerService";
            DatePickerService.Format = DateTimePickerFormat.Short;
            DatePickerService.Location = new Point(20, 16);
            DatePickerService.Width = 160;
            DatePickerService.ValueChanged += (_, _) => LoadDay();

            TextBoxNotes.Name = "TextBoxNotes";
            TextBoxNotes.Multiline = true;
            TextBoxNotes.ScrollBars = ScrollBars.Vertical;
            TextBoxNotes.AcceptsReturn = true;
            TextBoxNotes.Location = new Point(20, 52);
            TextBoxNotes.Size = new Size(680, 420);
            TextBoxNotes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            LabelStatus.Name = "LabelStatus";
            LabelStatus.Location = new Point(20, 484);
            LabelStatus.Size = new Size(400, 40);
            LabelStatus.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

            ButtonSave.Name = "ButtonSave";
            ButtonSave.Text = Strings.Get("SermonNotes_ButtonSave_Text");
            ButtonSave.Location = new Point(440, 500);
            ButtonSave.Size = new Size(120, 34);
            ButtonSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ButtonSave.Click += ButtonSave_Click;

            ButtonClose.Name = "ButtonClose";
            ButtonClose.Text = Strings.Get("SermonNotes_ButtonSermonNotesClose_Text");
            ButtonClose.Location = new Point(580, 500);
            ButtonClose.Size = new Size(120, 34);
            ButtonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ButtonClose.Click += (_, _) => Close();

            // The sermon form (title, passages, points, conclusion) writes to the same store, so the
            // day is read again when it closes.
            ButtonFillOutForm.Name = "ButtonSermonNotesFillOutForm";
            ButtonFillOutForm.Text = Strings.Get("SermonNotes_ButtonSermonNotesFillOutForm_Text");
            ButtonFillOutForm.Location = new Point(200, 12);
            ButtonFillOutForm.Size = new Size(200, 30);
            ButtonFillOutForm.Click += (_, _) =>
            {
                using (FormSermonEntry entry = new FormSermonEntry())
                {
                    OwnedDialog.ShowDialogInFront(this, entry);
                }
                LoadDay();
            };

            // The sermon's slides are drafted from its notes by the AI deck builder.
            ButtonBuildWithAi.Name = "ButtonBuildWithAi";
            ButtonBuildWithAi.Text = Strings.Get("SermonNotes_ButtonBuildWithAi_Text");
            ButtonBuildWithAi.Location = new Point(420, 12);
            ButtonBuildWithAi.Size = new Size(200, 30);
            ButtonBuildWithAi.Click += (_, _) =>
            {
                using (FormSermonAiDeck deck = new FormSermonAiDeck())
                {
                    OwnedDialog.ShowDialogInFront(this, deck);
                }
            };

            Controls.AddRange(new Control[] { DatePickerService, ButtonFillOutForm, ButtonBuildWithAi, TextBoxNotes, LabelStatus, ButtonSave, ButtonClose });
            Load += (_, _) => OpenNextOrNewest();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The shared window only hides when the user closes it, so it can be shown again.
            if (e.CloseReason == CloseReason.UserClosing && ReferenceEquals(this, _instance))
            {
                e.Cancel = true;
                Hide();
                return;
            }
            base.OnFormClosing(e);
        }

        // Opens on the coming service's notes, else the newest saved ones, else today.
        private void OpenNextOrNewest()
        {
            DateTime day = DateTime.Now.Date;
            try
            {
                if (SermonNotesStore.ForActiveChurch().TryNextOrNewest(DateTime.Now.Date, out DateTime saved, out _))
                {
                    day = saved.Date;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The saved sermon notes could not be read.", ex);
            }
            _loading = true;
            DatePickerService.Value = day;
            _loading = false;
            LoadDay();
        }

        private void LoadDay()
        {
            if (_loading)
            {
                return;
            }
            LabelStatus.Text = string.Empty;
            try
            {
                TextBoxNotes.Text = SermonNotesStore.ForActiveChurch().TryGet(DatePickerService.Value.Date, out string body) ? body : string.Empty;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The sermon notes could not be read.", ex);
                TextBoxNotes.Text = string.Empty;
            }
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            SermonNotesOutline outline = ParseSermonAnnouncementFields(TextBoxNotes.Text);
            if (outline.DateText.Length > 0 && !outline.ServiceDate.HasValue)
            {
                LabelStatus.Text = SermonNotesOutline.UnreadableServiceDateMessage;
                return;
            }
            bool saved = SermonNotesStore.ForActiveChurch().Save(DatePickerService.Value.Date, TextBoxNotes.Text);
            LabelStatus.Text = saved ? Strings.Get("SermonNotes_Saved") : Strings.Get("SermonNotes_NotSaved");
        }
    }
}
