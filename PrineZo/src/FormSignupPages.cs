/*
 * Shows a dialog for creating, editing, publishing and deleting sign-up pages, and for exporting
 * each page's public link as text or as a QR code. The left list (`_pages`) and `_saved` hold the
 * drafts at the same indexes. Selecting a row copies that draft into the editing controls through
 * `LoadSelected`. `ReadForm` turns the controls back into a draft, which `SavePage` validates,
 * stores, publishes and then reselects after a reload. `_id` tracks the page being edited: 0 means
 * unsaved, which disables the link, QR and delete actions. In sample mode the dialog is filled
 * with fixed data, never touches the databases, and ignores save and delete.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PrineZo.Newsletter;
using PrineZo.Signup;
using PrineZo.UI;

namespace PrineZo
{
    public sealed class FormSignupPages : Form
    {
        /// <summary>
        /// When true, the form holds only the fixed demo page, and `SavePage` and `DeletePage`
        /// return at once.
        /// </summary>
        private readonly bool _sample;
        private readonly ListBox _pages;
        private readonly TextBox _title;
        private readonly TextBox _description;
        private readonly Label _image;
        private readonly ComboBox _list;
        private readonly CheckBox _nameRequired;
        private readonly TextBox _thanks;
        private readonly CheckBox _confirm;
        private readonly Label _link;
        private readonly Label _shortcode;
        private readonly Label _note;
        /// <summary>
        /// Parallel to `_pages.Items`: row i of the list box shows `_saved[i].Title`, so both must
        /// be filled and cleared together.
        /// </summary>
        private readonly List<SignupPageDraft> _saved = new List<SignupPageDraft>();
        /// <summary>
        /// Parallel to `_list.Items`: slot 0 is always the newsletter entry with Id 0, and later
        /// slots are notification groups, so a combo index maps straight to a group id.
        /// </summary>
        private readonly List<(int Id, string Name)> _groups = new List<(int Id, string Name)>();
        /// <summary>
        /// Id of the page being edited; 0 or less means it has not been saved, so there is no link,
        /// QR code or delete.
        /// </summary>
        private int _id;
        /// <summary>
        /// Full path of the chosen picture; the `_image` label shows only its file name, so this
        /// field is what `ReadForm` saves.
        /// </summary>
        private string _imagePath = string.Empty;

        public FormSignupPages()
            : this(false)
        {
            LorleVelToolTips.Attach(this);
        }

        /// <summary>
        /// Builds the whole layout with fixed pixel positions, then fills it either with sample
        /// data or from the databases.
        /// </summary>
        private FormSignupPages(bool sample)
        {
            LorleVelToolTips.Attach(this);
            _sample = sample;
            Text = Strings.Get("Signup_Form_Text");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(1100, 800);
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 12F);

            RockHeaderBar header = new RockHeaderBar { Dock = DockStyle.Top, Height = 56 };
            header.Controls.Add(new Label { AutoSize = false, Location = new Point(16, 12), Size = new Size(180, 32), ForeColor = RockTheme.HeaderText, BackColor = RockTheme.Header, Font = new Font("Segoe UI Semibold", 16F), Text = Strings.Get("Signup_Brand") });
            header.Controls.Add(new Label { AutoSize = false, Location = new Point(210, 12), Size = new Size(860, 32), ForeColor = RockTheme.HeaderText, BackColor = RockTheme.Header, Font = new Font("Segoe UI Semibold", 16F), TextAlign = ContentAlignment.MiddleCenter, Text = Strings.Get("Signup_Form_Text") });
            Controls.Add(header);

            RockBottomBar bar = new RockBottomBar { Dock = DockStyle.Bottom, Height = 112 };
            Bar(bar, Strings.Get("Signup_ButtonSave"), 12, 12, 200, SavePage, false);
            Bar(bar, Strings.Get("Signup_ButtonNew"), 220, 12, 180, NewPage, false);
            Bar(bar, Strings.Get("Signup_ButtonCopy"), 408, 12, 140, CopyLink, false);
            Bar(bar, Strings.Get("Signup_ButtonPng"), 556, 12, 180, delegate { SaveQr(false); }, false);
            Bar(bar, Strings.Get("Signup_ButtonSvg"), 744, 12, 180, delegate { SaveQr(true); }, false);
            Bar(bar, Strings.Get("Signup_ButtonDelete"), 12, 64, 220, DeletePage, true);
            Bar(bar, Strings.Get("Signup_ButtonClose"), 932, 64, 140, Close, false);
            Controls.Add(bar);

            Panel body = new Panel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = RockTheme.Page };
            Controls.Add(body);
            // Fill docks last (front of the z-order), so the header and bar keep their edges.
            body.BringToFront();

            _pages = new ListBox { Location = new Point(16, 16), Size = new Size(280, 480) };
            LorleVelToolTips.Set(_pages, "SignupPages_Pages_ToolTip", false);
            // Each selection change, including the change to -1 caused by clearing or deselecting,
            // runs `LoadSelected`, which ignores indexes outside `_saved`.
            _pages.SelectedIndexChanged += (_, _) => LoadSelected();
            body.Controls.Add(_pages);

            int x = 320;
            body.Controls.Add(Caption(Strings.Get("Signup_LabelTitle"), x, 8));
            _title = new TextBox { Location = new Point(x, 32), Size = new Size(740, 28) };
            LorleVelToolTips.Set(_title, "SignupPages_Title_ToolTip", false);
            body.Controls.Add(_title);

            body.Controls.Add(Caption(Strings.Get("Signup_LabelDescription"), x, 68));
            _description = new TextBox { Location = new Point(x, 92), Size = new Size(740, 80), Multiline = true };
            LorleVelToolTips.Set(_description, "SignupPages_Description_ToolTip", false);
            body.Controls.Add(_description);

            body.Controls.Add(Caption(Strings.Get("Signup_LabelImage"), x, 180));
            _image = new Label { AutoSize = false, Location = new Point(x, 204), Size = new Size(360, 28), Text = Strings.Get("Signup_NoImage") };
            body.Controls.Add(_image);
            RockPillButton pickImage = Pill(Strings.Get("Signup_ButtonImage"), x + 370, 198, 160);
            pickImage.Click += (_, _) => ChooseImage();
            body.Controls.Add(pickImage);
            RockPillButton clearImage = Pill(Strings.Get("Signup_ButtonClearImage"), x + 540, 198, 160);
            // Clearing only resets the path and label; the stored page keeps its old image until
            // the next save.
            clearImage.Click += (_, _) =>
            {
                _imagePath = string.Empty;
                _image.Text = Strings.Get("Signup_NoImage");
            };
            body.Controls.Add(clearImage);

            body.Controls.Add(Caption(Strings.Get("Signup_LabelList"), x, 240));
            _list = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(x, 264), Size = new Size(420, 32) };
            LorleVelToolTips.Set(_list, "SignupPages_List_ToolTip", false);
            body.Controls.Add(_list);
            _nameRequired = new CheckBox { AutoSize = true, Location = new Point(x, 308), Text = Strings.Get("Signup_LabelName") };
            LorleVelToolTips.Set(_nameRequired, "SignupPages_NameRequired_ToolTip", false);
            body.Controls.Add(_nameRequired);

            body.Controls.Add(Caption(Strings.Get("Signup_LabelThanks"), x, 340));
            _thanks = new TextBox { Location = new Point(x, 364), Size = new Size(740, 28), Text = Strings.Get("Signup_DefaultThanks") };
            LorleVelToolTips.Set(_thanks, "SignupPages_Thanks_ToolTip", false);
            body.Controls.Add(_thanks);
            _confirm = new CheckBox { AutoSize = true, Location = new Point(x, 404), Text = Strings.Get("Signup_LabelConfirm") };
            LorleVelToolTips.Set(_confirm, "SignupPages_Confirm_ToolTip", false);
            body.Controls.Add(_confirm);
            body.Controls.Add(new Label { AutoSize = false, Location = new Point(x, 432), Size = new Size(740, 40), Text = Strings.Get("Signup_ConfirmNote") });

            body.Controls.Add(Caption(Strings.Get("Signup_LabelLink"), x, 476));
            _link = new Label { AutoSize = false, Location = new Point(x, 500), Size = new Size(740, 24) };
            body.Controls.Add(_link);
            body.Controls.Add(Caption(Strings.Get("Signup_LabelShortcode"), x, 528));
            _shortcode = new Label { AutoSize = false, Location = new Point(x, 552), Size = new Size(740, 24) };
            body.Controls.Add(_shortcode);
            _note = new Label { AutoSize = false, Location = new Point(x, 584), Size = new Size(740, 48), ForeColor = RockTheme.Danger };
            body.Controls.Add(_note);

            // The sample path fills the form from fixed values, so a screenshot window can show it
            // without database access.
            if (_sample)
            {
                FillSample();
            }
            else
            {
                LoadGroups();
                Reload();
            }
        }

        /// <summary>
        /// Builds a form in sample mode and hands it to the screenshot window instead of showing it
        /// as a normal dialog.
        /// </summary>
        public static void ShowSample(Form owner)
        {
            FormSignupPages sample = new FormSignupPages(true);
            ScreenshotSampleWindow.Show(sample, owner);
        }

        /// <summary>
        /// Group id 4 sits in slot 1 of `_groups`, matching the draft's `GroupId`, so `SelectList`
        /// would pick "Choir". The draft is added to `_saved` before its row, so setting
        /// `SelectedIndex` to 0 fires `LoadSelected` and fills the editing controls.
        /// </summary>
        private void FillSample()
        {
            _groups.Add((0, Strings.Get("Signup_ListNewsletter")));
            _groups.Add((4, "Choir"));
            _list.Items.Add(Strings.Get("Signup_ListNewsletter"));
            _list.Items.Add("Choir");
            _list.SelectedIndex = 1;
            SignupPageDraft page = new SignupPageDraft { Id = 4, Title = "Choir", Description = "Sing with us.", ListKind = "group", GroupId = 4, ThankYou = Strings.Get("Signup_DefaultThanks"), Slug = "choir-4" };
            _saved.Add(page);
            _pages.Items.Add(page.Title);
            _pages.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds `_groups` and `_list` together so their indexes stay aligned. Entries with an
        /// id of 0 or less, or a blank name, are skipped. If listing fails, the error is logged and
        /// only the newsletter choice remains.
        /// </summary>
        private void LoadGroups()
        {
            _groups.Clear();
            _list.Items.Clear();
            _groups.Add((0, Strings.Get("Signup_ListNewsletter")));
            _list.Items.Add(Strings.Get("Signup_ListNewsletter"));
            try
            {
                foreach ((int id, string name) in NotificationsDatabase.Instance.ListGroupChoices())
                {
                    if (id > 0 && !string.IsNullOrWhiteSpace(name))
                    {
                        _groups.Add((id, name));
                        _list.Items.Add(name);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not list notification groups", ex);
            }
            if (_list.Items.Count > 0)
            {
                _list.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Clears `_saved` and the rows, then refills them in the order the database returns; any
        /// current selection is lost, and callers reselect with `SelectId`.
        /// </summary>
        private void Reload()
        {
            _saved.Clear();
            _pages.Items.Clear();
            foreach (SignupPageDraft page in PrineZoDatabase.Instance.ListSignupPages())
            {
                _saved.Add(page);
                _pages.Items.Add(page.Title);
            }
        }

        /// <summary>
        /// The bounds check matters because clearing `_pages` or setting -1 raises the selection
        /// event while `_saved` may be empty.
        /// </summary>
        private void LoadSelected()
        {
            if (_pages.SelectedIndex < 0 || _pages.SelectedIndex >= _saved.Count)
            {
                return;
            }
            SignupPageDraft page = _saved[_pages.SelectedIndex];
            _id = page.Id;
            _title.Text = page.Title;
            _description.Text = page.Description;
            _imagePath = page.ImagePath;
            // Only the file name is shown, for example a path ending in "choir.png" shows
            // "choir.png", while the full path goes to `_imagePath`.
            _image.Text = string.IsNullOrWhiteSpace(page.ImagePath) ? Strings.Get("Signup_NoImage") : Path.GetFileName(page.ImagePath);
            _nameRequired.Checked = page.NameRequired;
            // A blank stored thank-you text is replaced by the default one, so saving again stores
            // the default.
            _thanks.Text = string.IsNullOrWhiteSpace(page.ThankYou) ? Strings.Get("Signup_DefaultThanks") : page.ThankYou;
            _confirm.Checked = page.DoubleOptIn;
            SelectList(page);
            ShowLink(page);
        }

        /// <summary>
        /// Non-group pages select the newsletter slot 0. For a group page the matching `_groups`
        /// slot is chosen; if the group is no longer listed, the combo keeps whatever it showed
        /// before.
        /// </summary>
        private void SelectList(SignupPageDraft page)
        {
            if (!string.Equals(page.ListKind, "group", StringComparison.OrdinalIgnoreCase))
            {
                _list.SelectedIndex = 0;
                return;
            }
            for (int i = 0; i < _groups.Count; i++)
            {
                if (_groups[i].Id == page.GroupId)
                {
                    _list.SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// A combo index of 0, or -1 when nothing is selected, gives a newsletter page with
        /// `GroupId` 0. For example, index 2 with `_groups[2]` = (7, "Youth") gives `ListKind`
        /// "group" and `GroupId` 7.
        /// </summary>
        private SignupPageDraft ReadForm()
        {
            int selected = _list.SelectedIndex;
            bool group = selected > 0 && selected < _groups.Count;
            return new SignupPageDraft
            {
                Id = _id,
                Title = _title.Text.Trim(),
                Description = _description.Text.Trim(),
                ImagePath = _imagePath,
                ListKind = group ? "group" : "newsletter",
                GroupId = group ? _groups[selected].Id : 0,
                NameRequired = _nameRequired.Checked,
                ThankYou = _thanks.Text.Trim(),
                DoubleOptIn = _confirm.Checked,
            };
        }

        /// <summary>
        /// Runs as an async void click handler, so everything after the await resumes on the UI
        /// thread. `Validate` returns a string key on failure or null on success, and `Tell`
        /// localizes the key.
        /// </summary>
        private async void SavePage()
        {
            if (_sample)
            {
                return;
            }
            SignupPageDraft page = ReadForm();
            string problem = SignupPageRules.Validate(page);
            if (problem != null)
            {
                Tell(Strings.Get(problem));
                return;
            }
            // A result of 0 or less is treated as a failed save; otherwise it is the page's id,
            // which becomes `_id` so later actions apply to this page.
            int saved = PrineZoDatabase.Instance.SaveSignupPage(page);
            if (saved <= 0)
            {
                Tell(Strings.Get("Signup_NotSaved"));
                return;
            }
            _id = saved;
            page.Id = saved;
            // The slug is built from the saved title and the new id. It is set before `ShowLink`
            // so the link and shortcode appear even if publishing to the website then fails.
            page.Slug = SignupPageRules.Slug(page.Title, saved);
            ShowLink(page);
            // The second argument is false here and true in `DeletePage`; a result that is not
            // `Ok` still leaves the page saved locally and only changes the message.
            SignupPublishResult missed = await SignupPublisher.SendAsync(page, false);
            Tell(missed.Ok ? Strings.Get("Signup_Saved") : Strings.Get("Signup_WebsiteMissed"));
            // Reloading drops the selection, so `SelectId` picks the saved row again, which fires
            // `LoadSelected` and refills the controls from the stored draft.
            Reload();
            SelectId(saved);
        }

        /// <summary>
        /// Resets every control to the defaults for a new page. Setting `_id` to 0 disables link,
        /// QR and delete until the page is saved. Setting the page selection to -1 fires
        /// `LoadSelected`, which returns early, so the cleared fields stay.
        /// </summary>
        private void NewPage()
        {
            _id = 0;
            _title.Text = string.Empty;
            _description.Text = string.Empty;
            _imagePath = string.Empty;
            _image.Text = Strings.Get("Signup_NoImage");
            _nameRequired.Checked = false;
            _thanks.Text = Strings.Get("Signup_DefaultThanks");
            _confirm.Checked = false;
            if (_list.Items.Count > 0)
            {
                _list.SelectedIndex = 0;
            }
            _link.Text = string.Empty;
            _shortcode.Text = string.Empty;
            _pages.SelectedIndex = -1;
            _note.Text = string.Empty;
        }

        /// <summary>
        /// `CurrentUrl` is empty both for an unsaved page and when no site address gives a URL, and
        /// both cases show the same message. Clipboard errors are logged and reported rather than
        /// thrown.
        /// </summary>
        private void CopyLink()
        {
            string url = CurrentUrl();
            if (url.Length == 0)
            {
                Tell(Strings.Get("Signup_NeedSite"));
                return;
            }
            try
            {
                Clipboard.SetText(url);
                Tell(Strings.Get("Signup_Copied"));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not copy the sign-up link", ex);
                Tell(Strings.Get("Signup_CopyFailed"));
            }
        }

        /// <summary>
        /// Uses the same URL as `CopyLink`. The suggested file name is the slug of the current
        /// title and id plus the extension, or "signup.png" or "signup.svg" when the title is
        /// blank. The file is written only if the dialog returns OK, and the dialog is disposed
        /// afterwards.
        /// </summary>
        private void SaveQr(bool svg)
        {
            string url = CurrentUrl();
            if (url.Length == 0)
            {
                Tell(Strings.Get("Signup_NeedSite"));
                return;
            }
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = svg ? "SVG (*.svg)|*.svg" : "PNG (*.png)|*.png";
                dialog.FileName = (string.IsNullOrWhiteSpace(_title.Text) ? "signup" : SignupPageRules.Slug(_title.Text, _id)) + (svg ? ".svg" : ".png");
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }
                if (svg)
                {
                    File.WriteAllText(dialog.FileName, SignupQr.Svg(url));
                }
                else
                {
                    File.WriteAllBytes(dialog.FileName, SignupQr.Png(url));
                }
            }
        }

        /// <summary>
        /// Sample mode and unsaved pages return at once. The prompt returns the text of the chosen
        /// button, so only an exact ordinal match with the localized "Yes" text continues.
        /// </summary>
        private async void DeletePage()
        {
            if (_sample || _id <= 0)
            {
                return;
            }
            string choice = PrineZoMain.Instance.PromptForResponse(
                Strings.Get("Signup_DeleteTitle"),
                DeleteConfirmText.Format(Strings.Get("Signup_DeleteBody"), _title.Text),
                Strings.Get("Common_Yes"),
                false,
                string.Empty,
                Strings.Get("Common_No"),
                false,
                string.Empty,
                false);
            if (!string.Equals(choice, Strings.Get("Common_Yes"), StringComparison.Ordinal))
            {
                return;
            }
            // The draft is built from the controls before `NewPage` clears them, so the website
            // removal call still gets the title and settings. The database row is deleted before
            // that call is awaited.
            SignupPageDraft page = ReadForm();
            page.Id = _id;
            PrineZoDatabase.Instance.DeleteSignupPage(_id);
            await SignupPublisher.SendAsync(page, true);
            // Clears the editor before reloading, so no stale `_id` points at the deleted page.
            NewPage();
            Reload();
            Tell(Strings.Get("Signup_Deleted"));
        }

        /// <summary>
        /// A null choice means the picker closed without a picture, and the current image is kept.
        /// </summary>
        private async void ChooseImage()
        {
            MediaLibraryPictureChoice choice = await MediaLibraryPicture.ChooseAsync(this, null, false, true);
            if (choice == null)
            {
                return;
            }
            _imagePath = choice.Path;
            _image.Text = Path.GetFileName(choice.Path);
        }

        /// <summary>
        /// Builds the public URL from the church address and the stored slug. When `PublicUrl`
        /// returns an empty string, the link label shows the need-site message instead.
        /// </summary>
        private void ShowLink(SignupPageDraft page)
        {
            if (page.Id <= 0)
            {
                _link.Text = string.Empty;
                _shortcode.Text = string.Empty;
                return;
            }
            string url = SignupPageRules.PublicUrl(NewsletterSite.ChurchAddress(), page.Slug);
            _link.Text = url.Length == 0 ? Strings.Get("Signup_NeedSite") : url;
            // For example, page 4 gives "[lorlevel_signup id=4]".
            _shortcode.Text = "[lorlevel_signup id=" + page.Id + "]";
        }

        /// <summary>
        /// Builds the slug from the title as currently typed plus `_id`, not from the stored slug,
        /// so unsaved title edits change the copied link and QR code.
        /// </summary>
        private string CurrentUrl()
        {
            if (_id <= 0)
            {
                return string.Empty;
            }
            return SignupPageRules.PublicUrl(NewsletterSite.ChurchAddress(), SignupPageRules.Slug(_title.Text, _id));
        }

        /// <summary>
        /// Selecting the row fires `LoadSelected`; if no saved draft has this id, the selection is
        /// left unchanged.
        /// </summary>
        private void SelectId(int id)
        {
            for (int i = 0; i < _saved.Count; i++)
            {
                if (_saved[i].Id == id)
                {
                    _pages.SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Messages appear in the red note label under the form; null shows nothing.
        /// </summary>
        private void Tell(string message)
        {
            _note.Text = message ?? string.Empty;
        }

        private static Label Caption(string text, int x, int y)
        {
            return new Label { AutoSize = true, Location = new Point(x, y), Text = text };
        }

        /// <summary>
        /// Light-style button 40 pixels high; the caller attaches its click handler.
        /// </summary>
        private static RockPillButton Pill(string text, int x, int y, int width)
        {
            RockPillButton button = new RockPillButton { Text = text, Location = new Point(x, y), Size = new Size(width, 40), CenterText = true, IsLight = true };
            LorleVelToolTips.Set(button, "SignupPages_Pill_ToolTip", false);
            return button;
        }

        /// <summary>
        /// Adds a 44-pixel bottom-bar button that calls `click` on each click. `danger` switches it
        /// from the light style to the danger style, as used for delete.
        /// </summary>
        private static void Bar(RockBottomBar bar, string text, int x, int y, int width, Action click, bool danger = false)
        {
            RockPillButton button = new RockPillButton
            {
                Text = text,
                Location = new Point(x, y),
                Size = new Size(width, 44),
                CenterText = true,
                IsLight = !danger,
                IsDanger = danger,
            };
            LorleVelToolTips.Set(button, "SignupPages_Button_ToolTip", false);
            button.Click += (_, _) => click();
            bar.Controls.Add(button);
        }
    }
}
