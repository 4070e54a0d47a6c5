/*
 * A dialog for adding a web picture to the media library, either by searching the Google Custom
 * Search image API or by pasting an image address. The constructor builds a fixed layout and loads
 * the saved search key and engine id. The Search button runs SearchAsync, which fills _hits and
 * the results list in the same order. The Add button runs AddAsync, which picks an address,
 * downloads and prepares the image, and stores it with the typed tags before closing. Show returns
 * the stored id through _lastId, and _adding and _closed guard the awaited download.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    public sealed class FormMediaWebSearch : Form
    {
        /// <summary>
        /// Id of the stored picture. It stays 0 unless a database add returns a positive id, and
        /// Show reads it after the dialog ends, so 0 means nothing was stored.
        /// </summary>
        private int _lastId;
        /// <summary>
        /// True only while AddAsync awaits the download, so a second Add click in that window
        /// returns at once instead of starting another download.
        /// </summary>
        private bool _adding;
        /// <summary>
        /// Set by FormClosed. AddAsync checks it after its await so that a download finishing after
        /// the user closed the dialog shows no message and writes nothing.
        /// </summary>
        private bool _closed;
        /// <summary>
        /// Text for the Help button, passed to FormGeneralHelp.
        /// </summary>
        private const string HelpText =
            "Web search\r\n\r\n" +
            "Use a picture only when the church has the right to use it.\r\n\r\n" +
            "Search uses a Google search key and a search engine id saved on this computer. " +
            "Without those, paste an image address that starts with http:// or https://.\r\n\r\n" +
            "Add stays off until you type a tag. Add at least one tag. " +
            "Add stores the picture and the address it came from. " +
            "The church AI key is not an image search key.";

        private readonly TextBox _query = new TextBox();
        private readonly ListBox _results = new ListBox();
        private readonly TextBox _address = new TextBox();
        private readonly TextBox _key = new TextBox();
        private readonly TextBox _engine = new TextBox();
        private readonly TextBox _tags = new TextBox();
        /// <summary>
        /// Kept in step with the items of _results: list item i is the title of _hits[i].
        /// SearchAsync replaces both together, and AddAsync uses _results.SelectedIndex to index
        /// into this list.
        /// </summary>
        private readonly List<MediaSearchHit> _hits = new List<MediaSearchHit>();
        private readonly MediaLibraryDatabase _database = MediaLibraryDatabase.Instance;
        /// <summary>
        /// Kept as a field so SearchAsync can disable it while a request is running.
        /// </summary>
        private readonly RockPillButton _search = new RockPillButton();

        public FormMediaWebSearch()
        {
            LorleVelToolTips.Set(_query, "MediaWebSearch_Query_ToolTip");
            LorleVelToolTips.Set(_results, "MediaWebSearch_Results_ToolTip");
            LorleVelToolTips.Set(_address, "MediaWebSearch_Address_ToolTip");
            LorleVelToolTips.Set(_key, "MediaWebSearch_Key_ToolTip");
            LorleVelToolTips.Set(_engine, "MediaWebSearch_Engine_ToolTip");
            LorleVelToolTips.Set(_tags, "MediaWebSearch_Tags_ToolTip");
            LorleVelToolTips.Set(_search, "MediaWebSearch_ButtonSearchWeb_ToolTip");
            LorleVelToolTips.Attach(this);
            Text = Strings.MediaLibrary_WebTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // Positions and sizes below are laid out for 96 DPI, and AutoScaleMode.Dpi with a
            // 96-dpi base scales them on other displays.
            ClientSize = new Size(880, 720);
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 12F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);

            var header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64 };
            header.Controls.Add(new Label
            {
                Text = Strings.MediaLibrary_LabelBrand_Text,
                Font = new Font("Segoe UI Semibold", 16F),
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                Location = new Point(20, 16),
                Size = new Size(220, 32)
            });
            header.Controls.Add(new Label
            {
                Text = Strings.MediaLibrary_WebTitle,
                Font = new Font("Segoe UI Semibold", 20F),
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                TextAlign = ContentAlignment.MiddleCenter,
                Location = new Point(250, 12),
                Size = new Size(610, 40)
            });

            var warning = new Label
            {
                Text = "Use a picture only when the church has the right to use it.",
                Font = new Font("Segoe UI Semibold", 14F),
                ForeColor = RockTheme.Label,
                Location = new Point(24, 80),
                Size = new Size(832, 28)
            };
            var searchLabel = new Label
            {
                Text = Strings.MediaLibrary_LabelSearch_Text,
                Location = new Point(24, 120),
                Size = new Size(80, 28),
                Font = new Font("Segoe UI", 14F)
            };
            _query.Location = new Point(110, 118);
            _query.Size = new Size(520, 32);
            _query.Font = new Font("Segoe UI", 14F);
            _search.Text = Strings.MediaLibrary_LabelSearch_Text;
            _search.Name = "ButtonSearchWeb";
            _search.CenterText = true;
            _search.IsPrimary = true;
            _search.ForeColor = Color.White;
            _search.Location = new Point(644, 112);
            _search.Size = new Size(160, 48);
            _search.Font = new Font("Segoe UI Semibold", 15F);
            // Async event lambda. SearchAsync catches failures of the request itself, so the
            // handler normally has nothing to rethrow.
            _search.Click += async (_, _) => await SearchAsync();
            _results.Location = new Point(24, 176);
            _results.Size = new Size(832, 160);
            _results.Font = new Font("Segoe UI", 12F);

            var pasteLabel = new Label
            {
                Text = Strings.MediaLibrary_WebPaste,
                Location = new Point(24, 348),
                Size = new Size(832, 28),
                Font = new Font("Segoe UI", 14F)
            };
            _address.Location = new Point(24, 380);
            _address.Size = new Size(832, 29);
            _address.Font = new Font("Segoe UI", 12F);
            _address.PlaceholderText = "https://";

            var tagLabel = new Label
            {
                Text = Strings.MediaLibrary_LabelTagsCaption_Text,
                Location = new Point(24, 420),
                Size = new Size(80, 28),
                Font = new Font("Segoe UI", 14F)
            };
            _tags.Location = new Point(110, 418);
            _tags.Size = new Size(746, 29);
            _tags.Font = new Font("Segoe UI", 12F);
            _tags.PlaceholderText = Strings.MediaLibrary_TagsPlaceholder;
            // Starts with the required-tag message because the tag box starts empty. The
            // TextChanged handler clears or restores it.
            var tagRequired = new Label
            {
                Name = "LabelTagRequired",
                Text = Strings.MediaLibrary_TagRequired,
                Location = new Point(110, 448),
                Size = new Size(500, 24),
                Font = new Font("Segoe UI", 12F),
                ForeColor = RockTheme.Danger
            };

            var keyLabel = new Label
            {
                Text = Strings.MediaLibrary_WebKey,
                Location = new Point(24, 496),
                Size = new Size(180, 28),
                Font = new Font("Segoe UI", 12F)
            };
            _key.Location = new Point(210, 494);
            _key.Size = new Size(646, 29);
            // The search key is masked like a password.
            _key.UseSystemPasswordChar = true;
            _key.Font = new Font("Segoe UI", 12F);
            var engineLabel = new Label
            {
                Text = Strings.MediaLibrary_WebEngine,
                Location = new Point(24, 536),
                Size = new Size(180, 28),
                Font = new Font("Segoe UI", 12F)
            };
            _engine.Location = new Point(210, 534);
            _engine.Size = new Size(646, 29);
            _engine.Font = new Font("Segoe UI", 12F);
            var keyNote = new Label
            {
                Text = Strings.MediaLibrary_WebKeyNote,
                Location = new Point(24, 572),
                Size = new Size(832, 48),
                Font = new Font("Segoe UI", 12F)
            };
            // Prefills the key and engine id saved by an earlier search, so a returning user can
            // search without retyping them.
            MediaSearchSettings.Read(out var key, out var engine);
            _key.Text = key;
            _engine.Text = engine;

            var footer = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
            var help = new RockPillButton
            {
                Name = "ButtonHelp",
                Text = Strings.MediaLibrary_ButtonHelp_Text,
                CenterText = true,
                IsDanger = true,
                Location = new Point(16, 12),
                Size = new Size(120, 48),
                Font = new Font("Segoe UI Semibold", 15F),
            };
            LorleVelToolTips.Set(help, "MediaWebSearch_ButtonHelp_ToolTip");
            help.Click += (_, _) => PrineZo.HelpForms.FormGeneralHelp.Show(this,
                "Web search", HelpText, "Media Library");
            // Starts disabled and is enabled only by the tag TextChanged handler once the tag text
            // parses to at least one tag.
            var add = new RockPillButton
            {
                Name = "ButtonAddWeb",
                Text = Strings.MediaLibrary_ButtonSaveLink_Text,
                CenterText = true,
                IsPrimary = true,
                ForeColor = Color.White,
                Enabled = false,
                Location = new Point(576, 12),
                Size = new Size(120, 48),
                Font = new Font("Segoe UI Semibold", 15F),
            };
            LorleVelToolTips.Set(add, "MediaWebSearch_ButtonAddWeb_ToolTip");
            add.Click += async (_, _) => await AddAsync();
            // Keeps the Add button and the red tag message in step. With tags present the button
            // is on and the message is empty; otherwise the button is off and the message returns.
            _tags.TextChanged += (_, _) =>
            {
                bool ok = MediaTagText.HasAny(_tags.Text);
                add.Enabled = ok;
                tagRequired.Text = ok ? "" : Strings.MediaLibrary_TagRequired;
            };
            var close = new RockPillButton
            {
                Name = "ButtonClose",
                Text = Strings.MediaLibrary_ButtonClose_Text,
                CenterText = true,
                IsLight = true,
                Location = new Point(708, 12),
                Size = new Size(160, 48),
                Font = new Font("Segoe UI Semibold", 15F),
            };
            LorleVelToolTips.Set(close, "MediaWebSearch_ButtonClose_ToolTip");
            close.Click += (_, _) => Close();
            // Lets AddAsync notice, after its await, that the dialog has gone.
            FormClosed += (_, _) => _closed = true;
            footer.Controls.Add(close);
            footer.Controls.Add(add);
            footer.Controls.Add(help);

            Controls.Add(header);
            Controls.Add(warning);
            Controls.Add(searchLabel);
            Controls.Add(_query);
            Controls.Add(_search);
            Controls.Add(_results);
            Controls.Add(pasteLabel);
            Controls.Add(_address);
            Controls.Add(tagLabel);
            Controls.Add(_tags);
            Controls.Add(tagRequired);
            Controls.Add(keyLabel);
            Controls.Add(_key);
            Controls.Add(engineLabel);
            Controls.Add(_engine);
            Controls.Add(keyNote);
            Controls.Add(footer);
            // Escape acts as Close.
            CancelButton = close;
            RockMnemonic.Apply(this);
        }

        /// <summary>
        /// Shows the dialog through OwnedDialog and returns the id of the picture it stored, or 0
        /// when the user closed it without a successful add. _lastId is read before the using block
        /// disposes the form.
        /// </summary>
        public static int Show(Form owner)
        {
            using var form = new FormMediaWebSearch();
            OwnedDialog.Show(owner, form);
            return form._lastId;
        }

        /// <summary>
        /// Runs one image search for the query text and lists the titles of the hits, reporting an
        /// empty query, missing settings, a parse failure or a request failure in a message box.
        /// </summary>
        private async Task SearchAsync()
        {
            string query = _query.Text.Trim();
            if (query.Length == 0)
            {
                OwnedDialog.ShowMessage(this, "Enter words to search for.", "Web search",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Saves the key and engine id before checking them, so whatever the user typed is kept
            // for next time even if it is incomplete.
            MediaSearchSettings.Save(_key.Text, _engine.Text);
            if (!MediaImageSearch.CanSearch(_key.Text, _engine.Text))
            {
                OwnedDialog.ShowMessage(this,
                    "Image search needs a Google search key and a search engine id. Paste an image address instead.",
                    "Web search", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Sends focus to the address box so the user can paste an address instead.
                if (_address.Visible && _address.Enabled) _address.Focus();
                return;
            }
            // Blocks overlapping searches. The finally block turns the button back on for every
            // path, including the early return after a parse failure.
            _search.Enabled = false;
            try
            {
                // Asks for up to eight image results with safe search active. Each value is
                // escaped, so a query such as red rose is sent as red%20rose.
                string url = "https://www.googleapis.com/customsearch/v1?searchType=image&num=8&safe=active"
                    + "&key=" + Uri.EscapeDataString(_key.Text.Trim())
                    + "&cx=" + Uri.EscapeDataString(_engine.Text.Trim())
                    + "&q=" + Uri.EscapeDataString(query);
                // A new client per search with a 20-second limit. A timeout or a non-success
                // status surfaces as an exception and reaches the catch below.
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
                string body = await client.GetStringAsync(url);
                // On failure TryParseHits supplies the message to show, and the existing results
                // are left as they were.
                if (!MediaImageSearch.TryParseHits(body, out var hits, out string help))
                {
                    OwnedDialog.ShowMessage(this, help, "Web search",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // Replaces _hits and the list items together so their indexes still match, then
                // selects the first hit so Add can use it right away.
                _hits.Clear();
                _hits.AddRange(hits);
                _results.Items.Clear();
                foreach (var hit in hits) _results.Items.Add(hit.Title);
                _results.SelectedIndex = 0;
            }
            catch (Exception)
            {
                OwnedDialog.ShowMessage(this, "Image search did not answer. Paste an image address instead.",
                    "Web search", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                _search.Enabled = true;
            }
        }

        /// <summary>
        /// Stores one picture. It checks the tags, picks the address and title, downloads and
        /// prepares the image, stores it with the parsed tags and the source address, then closes
        /// the dialog with _lastId set.
        /// </summary>
        private async Task AddAsync()
        {
            if (_adding) return;
            // Checked again here because the tag rule must hold whichever way this method is
            // reached.
            if (!MediaTagText.HasAny(_tags.Text))
            {
                OwnedDialog.ShowMessage(this, "Add at least one tag.", "Web search",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                if (_tags.Visible && _tags.Enabled) _tags.Focus();
                return;
            }
            string address;
            string title;
            // A selected hit is used only while the address box is blank; any pasted text wins
            // over the selection. For example, with a hit selected and the box holding an address
            // ending in a.png, that pasted address is downloaded and the title is empty.
            if (_results.SelectedIndex >= 0 && _results.SelectedIndex < _hits.Count && string.IsNullOrWhiteSpace(_address.Text))
            {
                var hit = _hits[_results.SelectedIndex];
                address = hit.ImageUrl;
                title = hit.Title;
            }
            else if (!string.IsNullOrWhiteSpace(_address.Text))
            {
                address = _address.Text.Trim();
                // A pasted address has no known title, so the title produced by image preparation
                // is kept (see the length check below).
                title = "";
            }
            else if (_results.SelectedIndex >= 0 && _results.SelectedIndex < _hits.Count)
            {
                var hit = _hits[_results.SelectedIndex];
                address = hit.ImageUrl;
                title = hit.Title;
            }
            else
            {
                OwnedDialog.ShowMessage(this, "Choose a result or paste an image address.",
                    "Web search", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Only the download is guarded; the checks above return before any await.
            _adding = true;
            var (bytes, mimeType, error) = await MediaImageSearch.DownloadAsync(address, CancellationToken.None);
            _adding = false;
            // The user may have closed the dialog during the download, so stop without messages or
            // storage.
            if (_closed) return;
            // An empty error string means the download succeeded.
            if (error.Length > 0)
            {
                OwnedDialog.ShowMessage(this, error, "Web search",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The file name taken from the address is what image preparation works from.
            string fileName = FileNameFrom(address);
            if (!MediaImagePrep.TryPrepareBytes(fileName, mimeType, bytes,
                    out PreparedMediaImage prepared, out string prepFailure))
            {
                OwnedDialog.ShowMessage(this, prepFailure, "Web search",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // For a search hit, a new PreparedMediaImage copies every prepared field and replaces
            // the title with the hit title cut to 255 characters. A 300-character title keeps its
            // first 255.
            if (title.Length > 0)
            {
                prepared = new PreparedMediaImage
                {
                    FileName = prepared.FileName,
                    Title = title.Length > 255 ? title.Substring(0, 255) : title,
                    MimeType = prepared.MimeType,
                    Width = prepared.Width,
                    Height = prepared.Height,
                    ImageData = prepared.ImageData,
                    Thumbnail = prepared.Thumbnail,
                };
            }
            // Stores the picture as a Photo with the current user name (empty when no user is
            // set), the parsed tags, the source label "Web search" and the address it came from.
            int id = _database.Add(prepared, "Photo",
                UserContext.Current?.Username ?? "", "", MediaTagText.Parse(_tags.Text), "Web search", address);
            // An id of 0 or less counts as not stored; the dialog stays open so the user can try
            // again.
            if (id <= 0)
            {
                OwnedDialog.ShowMessage(this, "That picture was not stored.", "Web search",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Recording the id before closing lets Show return it.
            _lastId = id;
            Close();
        }

        /// <summary>
        /// Builds a file name from the last path segment of the address, falling back to
        /// picture.jpg. An address ending in /img/rose%20red.png gives rose red.png. An address
        /// with only a root path gives an empty name, and so does one that is not absolute, and
        /// both fall back.
        /// </summary>
        private static string FileNameFrom(string address)
        {
            if (!Uri.TryCreate(address, UriKind.Absolute, out Uri uri)) return "picture.jpg";
            string last = uri.Segments.Length > 0 ? uri.Segments[uri.Segments.Length - 1] : "";
            // Unescapes %20 and similar sequences, and trims the slash that path segments other
            // than the last carry.
            string name = Uri.UnescapeDataString(last).Trim('/');
            if (name.Length == 0 || !MediaImagePrep.IsImageFile(name)) return "picture.jpg";
            // Names are capped at 255 characters.
            return name.Length > 255 ? name.Substring(0, 255) : name;
        }
    }
}
