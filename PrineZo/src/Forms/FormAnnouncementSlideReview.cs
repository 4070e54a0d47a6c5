/*
 * Shows one generated slide in a modal dialog and records what the reviewer decides. Every button
 * routes through Finish, which stores an AnnouncementSlideReviewResult, sets the DialogResult and
 * closes the form. The caller reads Result after the dialog returns; it stays Cancelled if the
 * window closes any other way. "Use my words" is enabled only while the text differs from the text
 * passed in. The picture is copied into a bitmap that the form owns and releases in Dispose.
 */
using System.IO;

namespace PrineZo.Forms
{
    /// <summary>
    /// Shows one generated announcement slide for review: its picture, its place in the deck and
    /// its words. The reviewer keeps it, has it made again, leaves it out, fixes its words or stops.
    /// </summary>
    public sealed class FormAnnouncementSlideReview : Form
    {
        private readonly Label LabelPosition;
        private readonly Label LabelReviewNote;
        private readonly PictureBox PictureSlide;
        private readonly TextBox TextSlideWords;
        private readonly Button ButtonUse;
        private readonly Button ButtonRedo;
        private readonly Button ButtonSkip;
        private readonly Button ButtonEdit;
        private readonly Button ButtonCancel;
        /// <summary>
        /// This is the baseline that the edit button is compared against; null text is stored as
        /// empty.
        /// </summary>
        private readonly string _originalText;

        /// <summary>The reviewer's choice; Cancel until a button is pressed.</summary>
        public AnnouncementSlideReviewResult Result { get; private set; } = AnnouncementSlideReviewResult.Cancelled;

        public FormAnnouncementSlideReview(byte[] png, string position, string text, string reviewNote = null)
        {
            _originalText = text ?? string.Empty;
            Name = "FormAnnouncementSlideReview";
            Text = "Review slide";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(1000, 760);
            Font = new Font("Segoe UI", 11F);

            LabelPosition = new Label
            {
                Name = "LabelPosition",
                Text = position ?? string.Empty,
                Location = new Point(20, 12),
                Size = new Size(960, 28),
                Font = new Font("Segoe UI Semibold", 13F),
            };
            // A note pushes the picture down from y 48 to y 90 to make room for the red note
            // label.
            bool hasNote = !string.IsNullOrWhiteSpace(reviewNote);
            LabelReviewNote = new Label
            {
                Name = "LabelReviewNote",
                Text = reviewNote ?? string.Empty,
                Location = new Point(20, 42),
                Size = new Size(960, 44),
                ForeColor = Color.FromArgb(153, 27, 27),
                Visible = hasNote,
            };
            PictureSlide = new PictureBox
            {
                Name = "PictureSlide",
                Location = new Point(20, hasNote ? 90 : 48),
                Size = new Size(960, 480),
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = Color.Black,
                Image = LoadPicture(png),
            };
            // The height keeps the box ending at y 690 either way. With a note the picture ends at
            // 570, giving a height of 110; without one it ends at 528, giving 152.
            TextSlideWords = new TextBox
            {
                Name = "TextSlideWords",
                Multiline = true,
                ScrollBars = ScrollBars.Vertical,
                Text = _originalText,
                Location = new Point(20, PictureSlide.Bottom + 10),
                Size = new Size(960, 700 - PictureSlide.Bottom - 20),
            };
            // The ordinal comparison means any change, even to case or whitespace, enables the
            // button, and typing back the original text disables it again.
            TextSlideWords.TextChanged += (_, _) =>
                ButtonEdit.Enabled = !string.Equals(TextSlideWords.Text, _originalText, StringComparison.Ordinal);

            // The buttons are 176 px wide at 196 px steps, so the last one ends at x 980 on the
            // 1000 px client area.
            ButtonUse = MakeButton("ButtonUse", "Use slide", 20);
            ButtonRedo = MakeButton("ButtonRedo", "Make again", 216);
            ButtonSkip = MakeButton("ButtonSkip", "Leave out", 412);
            ButtonEdit = MakeButton("ButtonEdit", "Use my words", 608);
            ButtonCancel = MakeButton("ButtonCancel", "Stop", 804);
            // The button starts disabled because the box initially holds the original text, and
            // TextChanged has not fired yet.
            ButtonEdit.Enabled = false;

            ButtonUse.Click += (_, _) => Finish(AnnouncementSlideReviewAction.Use, string.Empty);
            ButtonRedo.Click += (_, _) => Finish(AnnouncementSlideReviewAction.Redo, string.Empty);
            ButtonSkip.Click += (_, _) => Finish(AnnouncementSlideReviewAction.Skip, string.Empty);
            ButtonEdit.Click += (_, _) => Finish(AnnouncementSlideReviewAction.Edit, TextSlideWords.Text);
            ButtonCancel.Click += (_, _) => Finish(AnnouncementSlideReviewAction.Cancel, string.Empty);

            Controls.AddRange(new Control[] { LabelPosition, LabelReviewNote, PictureSlide, TextSlideWords,
                ButtonUse, ButtonRedo, ButtonSkip, ButtonEdit, ButtonCancel });
            // Enter and Esc click these buttons, so they also go through Finish.
            AcceptButton = ButtonUse;
            CancelButton = ButtonCancel;
        }

        private Button MakeButton(string name, string text, int left) => new Button
        {
            Name = name,
            Text = text,
            Location = new Point(left, 708),
            Size = new Size(176, 40),
        };

        private void Finish(AnnouncementSlideReviewAction action, string editedText)
        {
            // Cancel maps to the shared Cancelled value. Only Edit passes real text; the other
            // buttons pass empty text.
            Result = action == AnnouncementSlideReviewAction.Cancel
                ? AnnouncementSlideReviewResult.Cancelled
                : new AnnouncementSlideReviewResult { Action = action, EditedText = editedText ?? string.Empty };
            DialogResult = action == AnnouncementSlideReviewAction.Cancel ? DialogResult.Cancel : DialogResult.OK;
            Close();
        }

        // A missing or unreadable export shows the review without a picture.
        private static Image LoadPicture(byte[] png)
        {
            if (png == null || png.Length == 0) return null;
            try
            {
                // Image.FromStream needs its stream kept open for the image's lifetime. Copying
                // into a new Bitmap lets both the stream and the loaded image be disposed here.
                using var stream = new MemoryStream(png);
                using var loaded = Image.FromStream(stream);
                return new Bitmap(loaded);
            }
            catch (ArgumentException)
            {
                // Only ArgumentException, which Image.FromStream raises for data it cannot read as
                // an image, is absorbed; other exceptions reach the caller.
                return null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The image is detached before it is disposed, so the PictureBox never holds a
                // disposed bitmap.
                Image image = PictureSlide.Image;
                PictureSlide.Image = null;
                image?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
