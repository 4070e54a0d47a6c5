/*
 * Shows a QR code that points a phone on the local network at a page served by MediaPhoneListener,
 * then files in whatever the phone uploads. The listener's progress and file events are moved onto
 * the UI thread with BeginInvoke. Each received file is prepared as a video reference or an image,
 * stored as an inbox row, and appended to both _pending and the _files list at the same index. The
 * tag box edits the selected entry's tags. Accept moves the inbox row into the library with the
 * parsed tags, and Skip discards it. Closing the window disposes the listener.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using QRCoder;
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    // A new file is not in the library until someone gives it at least one tag.
    public sealed class FormMediaPhone : Form
    {
        /// <summary>
        /// Set while ShowSelectedTags writes into _tags, so the TextChanged handler does not copy
        /// the loaded text back onto an entry.
        /// </summary>
        private bool _loadingTags;
        /// <summary>
        /// Stays null in demo mode, when TryStart fails or when startup throws, so every use of it
        /// checks for null.
        /// </summary>
        private MediaPhoneListener _listener;

        /// <summary>
        /// Body text for the Help button's dialog; the note label below repeats much of it in
        /// shorter form.
        /// </summary>
        private const string HelpText =
            "Add from phone\r\n\r\n" +
            "A QR code opens a page on a phone that is on the same local network. The link lasts 10 minutes and works once.\r\n\r\n" +
            "A file from the phone waits in the inbox. It is not in the library and Choose cannot pick it. Type at least one tag on this window and press Accept, or accept it later from Inbox. Skip drops a file. A video is stored as a file path, not in the database.\r\n\r\nClose stops the page. Files already in the inbox stay there.";

        private readonly PictureBox _qr = new PictureBox();
        private readonly Label _status = new Label();
        private readonly Label _progressText = new Label();
        private readonly ProgressBar _progress = new ProgressBar();
        private readonly ListBox _files = new ListBox();
        private readonly TextBox _tags = new TextBox();
        /// <summary>
        /// One entry per line in _files, in the same order. Every index taken from
        /// _files.SelectedIndex is also used on this list, so the two must always be added to and
        /// removed from together.
        /// </summary>
        private readonly List<WaitingFile> _pending = new List<WaitingFile>();
        private readonly RockPillButton _accept = new RockPillButton();
        private readonly MediaLibraryDatabase _database = MediaLibraryDatabase.Instance;

        /// <summary>
        /// Builds the whole layout by hand at fixed pixel positions, then wires Load and FormClosed
        /// so the listener's lifetime matches the window's.
        /// </summary>
        public FormMediaPhone()
        {
            LorleVelToolTips.Set(_files, "MediaPhone_Files_ToolTip");
            LorleVelToolTips.Set(_tags, "MediaPhone_TextBoxPhoneTags_ToolTip");
            LorleVelToolTips.Set(_accept, "MediaPhone_ButtonAcceptPhone_ToolTip");
            LorleVelToolTips.Attach(this);

            Text = Strings.MediaLibrary_PhoneTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(840, 700);
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 12F);

            // The coordinates above and below are written for 96 DPI, and Dpi mode scales them to
            // the screen's real DPI.
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);

            RockHeaderBar header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64 };
            header.Controls.Add(new Label
            {
                Text = Strings.MediaLibrary_LabelBrand_Text, Font = new Font("Segoe UI Semibold", 16F),
                ForeColor = RockTheme.HeaderText, BackColor = RockTheme.Header,
                Location = new Point(20, 16), Size = new Size(220, 32)
            });
            header.Controls.Add(new Label
            {
                Text = Strings.MediaLibrary_PhoneTitle, Font = new Font("Segoe UI Semibold", 20F),
                ForeColor = RockTheme.HeaderText, BackColor = RockTheme.Header,
                TextAlign = ContentAlignment.MiddleLeft,
                Location = new Point(250, 12), Size = new Size(570, 40)
            });

            _qr.Location = new Point(24, 88);
            _qr.Size = new Size(280, 280);
            _qr.SizeMode = PictureBoxSizeMode.Zoom;
            _qr.BackColor = Color.White;

            _status.Location = new Point(320, 88);
            _status.Size = new Size(496, 100);
            _status.Font = new Font("Segoe UI", 11F);
            _status.Text = Strings.MediaLibrary_PhoneStarting;

            _progressText.Name = "LabelPhoneProgress";
            _progressText.Location = new Point(320, 192);
            _progressText.Size = new Size(496, 28);
            _progressText.Font = new Font("Segoe UI", 12F);

            _progress.Name = "ProgressPhone";
            _progress.Location = new Point(320, 222);
            _progress.Size = new Size(496, 22);

            Label waitCaption = new Label
            {
                Text = Strings.MediaLibrary_PhoneWaiting,
                Font = new Font("Segoe UI", 14F),
                Location = new Point(320, 260), Size = new Size(496, 28)
            };

            _files.Location = new Point(320, 292);
            _files.Size = new Size(496, 72);
            _files.Font = new Font("Segoe UI", 12F);
            // Changing the selection reloads the tag box from that entry and rechecks whether
            // Accept may be pressed.
            _files.SelectedIndexChanged += delegate { ShowSelectedTags(); };

            Label tagCaption = new Label
            {
                Text = Strings.MediaLibrary_LabelTagsCaption_Text, Font = new Font("Segoe UI", 12F),
                Location = new Point(320, 372), Size = new Size(80, 28)
            };

            _tags.Name = "TextBoxPhoneTags";
            _tags.Location = new Point(400, 370);
            _tags.Size = new Size(416, 29);
            _tags.Font = new Font("Segoe UI", 12F);
            _tags.PlaceholderText = Strings.MediaLibrary_TagsPlaceholder;
            // Every keystroke stores the text on the selected entry, unless ShowSelectedTags is
            // the one setting the text.
            _tags.TextChanged += delegate { RememberTags(); };

            Label tagNote = new Label
            {
                Name = "LabelPhoneTagRequired",
                Text = Strings.MediaLibrary_TagRequired,
                Font = new Font("Segoe UI", 12F),
                ForeColor = RockTheme.Danger,
                Location = new Point(320, 404), Size = new Size(496, 28)
            };

            Label note = new Label
            {
                Name = "LabelPhoneInbox",
                Text =
                    "A file from the phone waits in the inbox. It is not in the library and Choose cannot pick it. " +
                    "Add at least one tag. Accept it on Media Library. " +
                    "The link works for 10 minutes, once, and only on this local network. A video is saved as a file. " +
                    "It is not stored in the database. " +
                    "Windows may ask to allow LorleVel™ on private networks.",
                Location = new Point(24, 440), Size = new Size(792, 140),
                Font = new Font("Segoe UI", 12F)
            };

            RockBottomBar bottom = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };

            RockPillButton help = new RockPillButton
            {
                Name = "ButtonHelp", Text = Strings.MediaLibrary_ButtonHelp_Text, CenterText = true, IsDanger = true,
                Location = new Point(16, 12), Size = new Size(120, 48), Font = new Font("Segoe UI Semibold", 15F)
            };
            LorleVelToolTips.Set(help, "MediaPhone_ButtonHelp_ToolTip");
            help.Click += delegate { FormGeneralHelp.Show(this, "Add from phone", HelpText, "Media Library", null, null); };

            RockPillButton skip = new RockPillButton
            {
                Name = "ButtonSkipPhone", Text = Strings.MediaLibrary_Skip, CenterText = true,
                IsLight = true, Location = new Point(148, 12), Size = new Size(120, 48), Font = new Font("Segoe UI Semibold", 15F)
            };
            LorleVelToolTips.Set(skip, "MediaPhone_ButtonSkipPhone_ToolTip");
            skip.Click += delegate { SkipSelected(); };

            _accept.Name = "ButtonAcceptPhone";
            _accept.Text = Strings.MediaLibrary_Accept;
            _accept.CenterText = true;
            _accept.IsPrimary = true;
            _accept.ForeColor = Color.White;
            // Starts disabled because no file is waiting yet; only ApplyAcceptGate turns it on.
            _accept.Enabled = false;
            _accept.Location = new Point(496, 12);
            _accept.Size = new Size(160, 48);
            _accept.Font = new Font("Segoe UI Semibold", 15F);
            _accept.Click += delegate { AcceptSelected(); };

            RockPillButton close = new RockPillButton
            {
                Name = "ButtonClose", Text = Strings.MediaLibrary_ButtonClose_Text, CenterText = true,
                IsLight = true, Location = new Point(668, 12), Size = new Size(160, 48), Font = new Font("Segoe UI Semibold", 15F)
            };
            LorleVelToolTips.Set(close, "MediaPhone_ButtonClose_ToolTip");
            close.Click += delegate { Close(); };

            bottom.Controls.Add(close);
            bottom.Controls.Add(_accept);
            bottom.Controls.Add(skip);
            bottom.Controls.Add(help);

            Controls.Add(header);
            Controls.Add(_qr);
            Controls.Add(_status);
            Controls.Add(_progressText);
            Controls.Add(_progress);
            Controls.Add(waitCaption);
            Controls.Add(_files);
            Controls.Add(tagCaption);
            Controls.Add(_tags);
            Controls.Add(tagNote);
            Controls.Add(note);
            Controls.Add(bottom);

            // Makes Escape act like the Close button, which leads to FormClosed and the listener's
            // disposal.
            CancelButton = close;
            RockMnemonic.Apply(this);

            // Started on Load rather than in the constructor, so the window handle exists before
            // the listener can raise events that need BeginInvoke.
            Load += delegate { StartPage(); };
            FormClosed += delegate { _listener?.Dispose(); };
        }

        public static void Show(Form owner)
        {
            // The using block disposes the dialog once OwnedDialog.Show returns, and disposal also
            // closes the listener through FormClosed.
            using (FormMediaPhone dialog = new FormMediaPhone())
            {
                OwnedDialog.Show(owner, dialog);
            }
        }

        // The phone page runs in this process, so it stops the moment this window closes.
        private void StartPage()
        {
            // In this mode a fixed sample address is shown and no listener starts, so _listener
            // stays null and no files ever arrive.
            if (DemoCaptureMinistry.IsApplied)
            {
                ShowPageAddress("http://192.168.1.25:5000/p/EXAMPLE");
                return;
            }

            // Uploaded files are received into a per-user folder under LocalApplicationData.
            string inbox = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "PrineZo", "MediaLibrary", "phone");
            try
            {
                MediaPhoneListener listener;
                string error;
                // A false result or a null listener both count as failure; the listener's error
                // text replaces the status and _listener stays null.
                if (!MediaPhoneListener.TryStart(inbox, out listener, out error) || listener == null)
                {
                    _status.Text = error;
                    return;
                }

                _listener = listener;
                // Handlers are attached only after _listener is set, so Deposit can call KeepVideo
                // on it as soon as the first file arrives.
                _listener.FileAccepted += OnFile;
                _listener.UploadProgress += OnProgress;
                ShowPageAddress(listener.PageUrl);
            }
            catch (Exception error)
            {
                // Any exception from starting is shown as status text instead of escaping the Load
                // event.
                _status.Text = "The phone page did not start. " + error.Message;
            }
        }

        private void ShowPageAddress(string pageUrl)
        {
            _status.Text = "On the phone, open the camera and scan this code.\r\n\r\n" + pageUrl;

            // The network hint line is added only when a listener exists and returns a non-empty
            // hint; in demo mode it is left out.
            string network = _listener?.NetworkHint ?? string.Empty;
            if (network.Length > 0)
            {
                _status.Text += "\r\n" + string.Format(CultureInfo.CurrentCulture,
                    Strings.Get("PhonePhoto_ThisComputerNetwork"), network) + " " + Strings.Get("PhonePhoto_SameWifi");
            }

            // Encodes the URL with error correction level Q and renders it as PNG bytes at 6
            // pixels per module, which the Zoom picture box then scales to fit.
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(pageUrl, QRCodeGenerator.ECCLevel.Q))
            using (PngByteQRCode imageGenerator = new PngByteQRCode(data))
            {
                byte[] png = imageGenerator.GetGraphic(6);
                using (MemoryStream stream = new MemoryStream(png))
                using (Image image = Image.FromStream(stream))
                    _qr.Image = new Bitmap(image);
            }
        }

        private void OnProgress(MediaPhoneProgress progress)
        {
            // BeginInvoke needs a live window handle, so events that arrive before the handle
            // exists or after disposal are dropped.
            if (IsDisposed || !IsHandleCreated)
                return;
            BeginInvoke(new Action(delegate
            {
                // Falls back to the word "file" when the phone sent no name.
                string name = string.IsNullOrWhiteSpace(progress.FileName) ? "file" : progress.FileName;
                // A completed upload fills the bar and shows the received text, whatever the byte
                // counts were.
                if (progress.Complete)
                {
                    _progress.Style = ProgressBarStyle.Continuous;
                    _progress.Value = 100;
                    _progressText.Text = Strings.MediaLibrary_PhoneReceived;
                    return;
                }

                if (progress.Total > 0)
                {
                    // With a known size the percentage is capped at 100. For example, 512 bytes of
                    // 2048 gives 25, and a count that overshoots the total still shows 100.
                    int percent = (int)Math.Min(100, progress.Received * 100 / progress.Total);
                    _progress.Style = ProgressBarStyle.Continuous;
                    _progress.Value = percent;
                    _progressText.Text = string.Format(CultureInfo.CurrentCulture, Strings.MediaLibrary_PhoneReceiving, name, percent);
                    return;
                }

                // With no known total the bar switches to a marquee, and the text shows megabytes
                // received so far. For example, 3,145,728 bytes shows as 3.0.
                _progress.Style = ProgressBarStyle.Marquee;
                double megabytes = progress.Received / (double)(1024 * 1024);
                _progressText.Text = string.Format(CultureInfo.CurrentCulture, Strings.MediaLibrary_PhoneReceivingMb, name, megabytes.ToString("0.0", CultureInfo.CurrentCulture));
            }));
        }

        private void OnFile(MediaPhoneFile file)
        {
            if (IsDisposed || !IsHandleCreated)
                return;
            BeginInvoke(new Action(delegate { Deposit(file); }));
        }

        private void Deposit(MediaPhoneFile file)
        {
            // The signed-in user's name is recorded on the inbox row, or an empty string when no
            // user is set.
            string who = UserContext.Current?.Username ?? "";

            int inboxId;
            // A non-empty VideoPath marks a video, which is stored as a reference. Anything else
            // is treated as an image whose bytes came with the upload.
            if (file.VideoPath.Length > 0)
            {
                PreparedMediaReference video;
                string videoError;
                if (!MediaVideoPrep.TryPrepareFile(file.VideoPath, out video, out videoError))
                {
                    OwnedDialog.ShowMessage(this, videoError, "Add from phone",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                if (!string.IsNullOrWhiteSpace(file.Title))
                    video = WithTitle(video, file.Title);

                // A positive id means the inbox row was written; KeepVideo is called on the
                // listener only then.
                inboxId = _database.AddReferenceToInbox(video, "Video", who, "", "Phone", "", file.Tags);
                if (inboxId > 0 && _listener != null)
                    _listener.KeepVideo(file.VideoPath);
            }
            else
            {
                PreparedMediaImage image;
                string imageError;
                if (!MediaImagePrep.TryPrepareBytes(file.FileName, file.MimeType, file.ImageBytes, out image, out imageError))
                {
                    OwnedDialog.ShowMessage(this, imageError, "Add from phone",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                if (!string.IsNullOrWhiteSpace(file.Title))
                    image = WithTitle(image, file.Title);

                // Any notice from image preparation is shown before the row is written, but it
                // does not stop the insert.
                if (!string.IsNullOrEmpty(image.Notice))
                {
                    OwnedDialog.ShowMessage(this, image.Notice, Strings.MediaLibrary_PhoneTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                inboxId = _database.AddImageToInbox(image, "Photo", who, "", "Phone", "", file.Tags);
            }

            // An id of zero or less from either insert means no row was written, so nothing is
            // added to the waiting list.
            if (inboxId <= 0)
            {
                OwnedDialog.ShowMessage(this, file.FileName + " was not placed in the inbox.",
                    "Add from phone", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Tags sent by the phone become the entry's starting tags.
            _pending.Add(new WaitingFile(inboxId, file.Tags));
            _files.Items.Add(file.FileName);
            // Selecting the first arrival raises SelectedIndexChanged, which fills the tag box
            // with its tags and updates Accept.
            if (_files.Items.Count == 1)
                _files.SelectedIndex = 0;

            _status.Text = file.FileName + " is in the inbox. It is not in the library. Add at least one tag.";
        }

        private void SkipSelected()
        {
            // Does nothing when no line is selected. Otherwise it discards the inbox row and
            // removes the entry from both lists at the same index.
            int index = _files.SelectedIndex;
            if (index < 0 || index >= _pending.Count)
                return;

            WaitingFile entry = _pending[index];
            _database.DiscardInbox(entry.InboxId);
            _pending.RemoveAt(index);
            _files.Items.RemoveAt(index);
            // Keeps a selection on the same position, or the new last line. For example, removing
            // index 2 of 3 selects index 1.
            if (_files.Items.Count > 0)
                _files.SelectedIndex = Math.Min(index, _files.Items.Count - 1);
        }

        /// <summary>
        /// Returns a new object holding the trimmed title, capped at 255 characters, along with the
        /// fields listed below; the original is left unchanged.
        /// </summary>
        private static PreparedMediaImage WithTitle(PreparedMediaImage image, string title)
        {
            string clean = title.Trim();
            // A 300-character title keeps its first 255 characters; a shorter one is only trimmed.
            if (clean.Length > 255)
                clean = clean.Substring(0, 255);

            PreparedMediaImage copy = new PreparedMediaImage
            {
                FileName = image.FileName,
                Title = clean,
                MimeType = image.MimeType,
                Width = image.Width,
                Height = image.Height,
                ImageData = image.ImageData,
                Thumbnail = image.Thumbnail,
            };
            return copy;
        }

        /// <summary>
        /// The video counterpart of the method above, with the same trim and 255-character cap,
        /// copying the reference's storage fields.
        /// </summary>
        private static PreparedMediaReference WithTitle(PreparedMediaReference reference, string title)
        {
            string clean = title.Trim();
            if (clean.Length > 255)
                clean = clean.Substring(0, 255);

            PreparedMediaReference copy = new PreparedMediaReference
            {
                FileName = reference.FileName,
                Title = clean,
                MimeType = reference.MimeType,
                FileSize = reference.FileSize,
                DurationSeconds = reference.DurationSeconds,
                Thumbnail = reference.Thumbnail,
                StorageKind = reference.StorageKind,
                StorageLocation = reference.StorageLocation,
            };
            return copy;
        }

        // Tags live on the inbox row until the file is accepted, one row per file.
        private void ShowSelectedTags()
        {
            // The flag suppresses RememberTags while the text is replaced. An index with no entry
            // clears the box, and the gate is rechecked afterwards.
            _loadingTags = true;
            int index = _files.SelectedIndex;
            _tags.Text = index >= 0 && index < _pending.Count ? _pending[index].Tags : "";
            _loadingTags = false;
            ApplyAcceptGate();
        }

        private void RememberTags()
        {
            if (!_loadingTags)
            {
                int index = _files.SelectedIndex;
                if (index >= 0 && index < _pending.Count)
                    _pending[index].Tags = _tags.Text;
            }
            ApplyAcceptGate();
        }

        /// <summary>
        /// Accept is enabled only when the selection maps to an entry and MediaTagText.HasAny finds
        /// a tag in the current text.
        /// </summary>
        private void ApplyAcceptGate()
        {
            bool selected = _files.SelectedIndex >= 0 && _files.SelectedIndex < _pending.Count;
            _accept.Enabled = selected && MediaTagText.HasAny(_tags.Text);
        }

        private void AcceptSelected()
        {
            int index = _files.SelectedIndex;
            if (index < 0 || index >= _pending.Count)
                return;
            // Repeats the gate's tag check, so pressing Accept with no tags shows a message
            // instead of writing anything.
            if (!MediaTagText.HasAny(_tags.Text))
            {
                OwnedDialog.ShowMessage(this, "Add at least one tag.", Strings.MediaLibrary_PhoneTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            WaitingFile entry = _pending[index];
            // Uses the text currently in the tag box, parsed by MediaTagText.Parse. An id of zero
            // or less means failure, and the entry stays listed so it can be tried again.
            int id = _database.AcceptInbox(entry.InboxId, MediaTagText.Parse(_tags.Text));
            if (id <= 0)
            {
                OwnedDialog.ShowMessage(this, "That file was not added.", Strings.MediaLibrary_PhoneTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Runs only after a successful accept, keeping _pending and _files aligned.
            _pending.RemoveAt(index);
            _files.Items.RemoveAt(index);
            if (_files.Items.Count > 0)
                _files.SelectedIndex = Math.Min(index, _files.Items.Count - 1);
            else
                ShowSelectedTags();
            _status.Text = "That file is in the library.";
        }

        /// <summary>
        /// Holds an inbox row id and its tags as edited; the id is fixed when the entry is created,
        /// while the tags change with each edit.
        /// </summary>
        private sealed class WaitingFile
        {
            public WaitingFile(int inboxId, string tags)
            {
                InboxId = inboxId;
                // A null tag string is stored as empty so the tag box and HasAny always get a
                // string.
                Tags = tags ?? "";
            }

            public int InboxId { get; private set; }
            public string Tags { get; set; }
        }
    }
}
