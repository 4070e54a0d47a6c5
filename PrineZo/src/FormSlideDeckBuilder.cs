/*
 * Runs a Windows Forms window where the user picks a deck type and a save folder, opens or creates
 * a deck, and edits each slide's title, body and picture, plus seconds for montages. Parallel
 * lists map each combo box row to its type id, save folder, template key and kind, or deck key. A
 * shared _loading flag keeps the change handlers quiet while code refills those combos or the
 * slide list. Before the actions that switch decks, save or export, KeepText copies the screen
 * into the current slide and Persist writes the deck through SlideOneOffStore. Montage and
 * graduation types replace the editor with a hosted step form, and the deck it finishes is
 * reloaded and selected in the folder list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Builds a slide deck of a chosen kind in a save folder: its slides are edited here, pictures are added, and
    /// the deck can be kept as a template, exported, saved to a file or sent by e-mail. Montage and graduation
    /// decks are made through their own steps shown inside this window.
    /// </summary>
    public partial class FormSlideDeckBuilder : Form
    {
        /// <summary>
        /// Setup order matters here. The steps host panel is added before ApplyTypeView uses it.
        /// The type and save-folder combos are filled under _loading, so their handlers stay quiet.
        /// ApplyTypeView is then called once directly to lay out the view for the first type.
        /// </summary>
        public FormSlideDeckBuilder()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Escape presses the Close button, which goes through FormClosing and so saves the
            // open deck.
            CancelButton = ButtonClose;
            Text = Strings.Get("SlideDeckBuilder_Form_Text");
            // Value 5 is set while the control still has its default range. The range 1 to 3600
            // set next is the same one ShowSlide clamps to, because NumericUpDown throws when
            // Value is set outside Minimum and Maximum.
            NumericSeconds.Value = 5;
            NumericSeconds.Minimum = 1;
            NumericSeconds.Maximum = 3600;
            FormClosing += FormSlideDeckBuilder_FormClosing;
            // Hidden host panel where the montage or graduation step form is placed. ApplyTypeView
            // resizes it to sit below the top row and above the status line.
            _stepsHost = new Panel
            {
                Name = "PanelTypeSteps",
                Location = new Point(0, 64),
                Size = new Size(1320, 560),
                Visible = false,
                BackColor = RockTheme.Page
            };
            PanelBody.Controls.Add(_stepsHost);
            FillTypes();
            FillSaveFolders(SlideDeckTypes.DefaultFolder("announcements"));
            // With no key to look for, ReloadLists normally ends up selecting the first deck, if
            // there is one.
            ReloadLists(string.Empty);
            ApplyTypeView();
        }

        /// <summary>
        /// The step forms live inside _stepsHost. Only one of _montage and _graduation is kept at a
        /// time, because showing one disposes the other.
        /// </summary>
        private Panel _stepsHost;
        private FormSlideMontage _montage;
        private FormSlideGraduation _graduation;

        /// <summary>
        /// Shows the builder modally in front of the owner; the using block disposes the window
        /// once the dialog returns.
        /// </summary>
        public static void Show(Form owner)
        {
            using (FormSlideDeckBuilder form = new FormSlideDeckBuilder())
                OwnedDialog.ShowDialogInFront(owner, form);
        }

        // -- the assembled decks ----------------------------------------------------------

        private readonly List<string> _folderSlugs = new List<string>();
        /// <summary>
        /// The deck open in the editor, or null when no folder is selected or the deck failed to
        /// load.
        /// </summary>
        private OneOffDeck _deck;
        /// <summary>
        /// List index whose text is on screen, so ListSlides_SelectedIndexChanged can save that
        /// slide after the selection has already moved.
        /// </summary>
        private int _shown = -1;
        /// <summary>
        /// Set while code refills the combos or the slide list; it makes the change handlers return
        /// early.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// Stops StartFromFormat from running a second time while one start is still in progress.
        /// </summary>
        private bool _starting;
        /// <summary>
        /// Records that the user chose a save folder, so changing the type no longer resets it to
        /// the type's default.
        /// </summary>
        private bool _saveFolderTouched;
        /// <summary>
        /// Client height of the plain editor view; ApplyTypeView uses 860 for montage and 980 for
        /// graduation instead.
        /// </summary>
        private const int EditorHeight = 880;

        private void ComboFolders_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_loading) return;
            // The old deck's on-screen text is stored and saved while _deck still points at it.
            // Only then is the newly selected deck loaded.
            KeepText();
            Persist();
            OpenSelectedFolder();
        }

        private void ListSlides_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_loading) return;
            // By now SelectedIndex already names the new row, so the text is kept into _shown, the
            // slide that was on screen, not into the newly selected one.
            KeepText(_shown);
            _shown = ListSlides.SelectedIndex;
            ShowSlide();
        }

        private void ButtonNewFolder_Click(object sender, EventArgs e)
        {
            // The current deck is saved before the prompt, because ReloadLists will replace _deck
            // with the new deck afterwards.
            KeepText();
            Persist();
            string type = SelectedType();
            string save = SelectedSaveFolder();
            string name;
            if (!FormPromptResponse.TryText(Strings.Get("SlideDeckBuilder_AskFolder"), FolderPrompt(type),
                Strings.Get("SlideDeckBuilder_UseThisName"), Strings.Get("SlideDeckBuilder_Cancel"), this, out name))
                return;
            OneOffDeck deck;
            string reason;
            // A failed create returns a reason code, which CodeText turns into a status message.
            // On success the lists are reloaded with the new deck's key, so it opens at once.
            if (!SlideOneOffStore.TryCreate(name, null, type, save, out deck, out reason)) { Say(CodeText(reason)); return; }
            ReloadLists(FolderKey(deck));
            Say(Strings.Get("SlideDeckBuilder_Saved"));
        }

        private void ComboDeckType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_loading) return;
            // Until the user picks a save folder, each type change moves the save folder to that
            // type's default.
            if (!_saveFolderTouched) FillSaveFolders(SlideDeckTypes.DefaultFolder(SelectedType()));
            ApplyTypeView();
        }

        private void ComboSaveFolder_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_loading) return;
            _saveFolderTouched = true;
            // The open step form, if any, is told about the new save folder so the decks it builds
            // land there.
            if (_montage != null) _montage.UseSaveFolder(SelectedSaveFolder());
            if (_graduation != null) _graduation.UseSaveFolder(SelectedSaveFolder());
        }

        private void ComboTemplates_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_loading) return;
            UpdateFromTemplateButton();
            // Picking a sermon format row starts a new sermon deck immediately, without pressing
            // the button.
            if (SelectedKind() == "format") StartFromFormat();
        }

        private void ButtonNewSaveFolder_Click(object sender, EventArgs e)
        {
            string name;
            if (!FormPromptResponse.TryText(Strings.Get("SlideDeckBuilder_AskSaveFolder"),
                Strings.Get("SlideDeckBuilder_AskSaveFolderLabel"), Strings.Get("SlideDeckBuilder_UseThisName"),
                Strings.Get("SlideDeckBuilder_Cancel"), this, out name)) return;
            string path;
            string reason;
            if (!SlideOneOffStore.TryCreateSaveFolder(name, null, out path, out reason)) { Say(CodeText(reason)); return; }
            // Marks the folder as user-chosen, so a later type change does not reset it, and
            // FillSaveFolders then selects the new path.
            _saveFolderTouched = true;
            FillSaveFolders(path);
            Say(Strings.Get("SlideDeckBuilder_Saved"));
        }

        private void ButtonFromTemplate_Click(object sender, EventArgs e)
        {
            // For a format row the button starts a sermon deck. Otherwise the selected row must be
            // a deck template, whose slug sits in _templateSlugs at the same index.
            if (SelectedKind() == "format") { StartFromFormat(); return; }
            int fromIndex = ComboTemplates.SelectedIndex;
            if (fromIndex < 0 || fromIndex >= _templateSlugs.Count)
            {
                // With no valid template row, the status line shows the hint for the current type
                // instead.
                Say(HintFor(SelectedType()));
                return;
            }
            KeepText();
            Persist();
            string name;
            if (!FormPromptResponse.TryText(Strings.Get("SlideDeckBuilder_AskFolder"), FolderPrompt(SelectedType()),
                Strings.Get("SlideDeckBuilder_UseThisName"), Strings.Get("SlideDeckBuilder_Cancel"), this, out name))
                return;
            OneOffDeck deck;
            string reason;
            // The new deck is built from the template's slug under the chosen type and save
            // folder. On success it is selected in the reloaded folder list.
            if (!SlideOneOffStore.TryFromTemplate(_templateSlugs[fromIndex], name, null, SelectedType(), SelectedSaveFolder(), out deck, out reason)) { Say(CodeText(reason)); return; }
            ReloadLists(FolderKey(deck));
            Say(Strings.Get("SlideDeckBuilder_Saved"));
        }

        private void ButtonOpenFormatDesigner_Click(object sender, EventArgs e)
        {
            // The designer may add or change formats, so the template list is rebuilt after it
            // closes.
            using (FormSermonFormatDesigner form = new FormSermonFormatDesigner()) OwnedDialog.ShowDialogInFront(this, form);
            ReloadTemplates();
        }

        /// <summary>
        /// Both handlers switch the deck type combo to a step type. SelectType redraws the view
        /// even when that type is already selected.
        /// </summary>
        private void ShowMontageStepsForScreenshot_Click(object sender, EventArgs e) { SelectType("montage"); }

        private void ShowGraduationStepsForScreenshot_Click(object sender, EventArgs e) { SelectType("graduation"); }

        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            if (!RequireDeck()) return;
            KeepText();
            OneOffDeckEdits.Add(_deck.Slides);
            Persist();
            // After adding, the last row of the rebuilt list is selected.
            BindSlides(_deck.Slides.Count - 1);
            Say(Strings.Get("SlideDeckBuilder_Saved"));
        }

        private void ButtonRemove_Click(object sender, EventArgs e)
        {
            int index;
            if (!RequireSlide(out index)) return;
            OneOffDeckEdits.Remove(_deck.Slides, index);
            Persist();
            // Example: with three slides, removing the last one (index 2) leaves two, so next
            // becomes 1. Removing index 0 keeps 0, which is now the former second slide. If no
            // slides remain, next is -1 and BindSlides clears the editor.
            int next = index >= _deck.Slides.Count ? _deck.Slides.Count - 1 : index;
            BindSlides(next);
        }

        /// <summary>
        /// Direction -1 moves the selection up one row and 1 moves it down, following the slide
        /// through MoveSelected.
        /// </summary>
        private void ButtonUp_Click(object sender, EventArgs e) { MoveSelected(-1); }

        private void ButtonDown_Click(object sender, EventArgs e) { MoveSelected(1); }

        private void ButtonPicture_Click(object sender, EventArgs e)
        {
            int index;
            if (!RequireSlide(out index)) return;
            // The text is kept first so the picture dialog's Topic and Points come from what is on
            // screen now.
            KeepText();
            OneOffSlide slide = _deck.Slides[index];
            bool montage = string.Equals(_deck.Kind, "montage", StringComparison.Ordinal);
            // The request falls back to the montage or announcements type when the deck has no
            // type, and to background placement when the slide has no placement.
            SlideImageRequest request = new SlideImageRequest
            {
                DeckType = string.IsNullOrEmpty(_deck.DeckType) ? (montage ? "montage" : "announcements") : _deck.DeckType,
                Placement = string.IsNullOrEmpty(slide.Placement) ? "background" : slide.Placement,
                Topic = slide.Title,
                Points = slide.Body
            };
            SlideImageResult result = FormSlideImageSource.Show(this, request);
            // An empty source leaves the slide unchanged, and nothing is saved.
            if (string.IsNullOrEmpty(result.Source)) return;
            OneOffDeckEdits.SetImage(slide, result.Source, result.MediaId, result.Location);
            // Videos are referenced only by their location. For pictures, the bytes are read and
            // stored with the slide so the deck carries its picture along.
            bool video = SlideMontage.IsVideo(slide.ImageLocation);
            byte[] picture = video ? null : PictureBytes(result);
            if (picture != null) SlideOneOffStore.RememberPicture(slide, _deck.Slug, null, picture, _deck.Kind, _deck.Folder);
            // For montages, the slide's seconds follow the media. A video with a positive length
            // shows for that long. A picture keeps its seconds, or, when they are below 1, takes
            // the deck default, and 5 when that default is 0 or less. Example: DefaultSeconds 0
            // and Seconds 0 gives 5.
            if (montage)
            {
                if (video)
                {
                    slide.MediaKind = "video";
                    int length = SlideMontage.VideoSeconds(slide.ImageLocation);
                    if (length > 0) slide.Seconds = length;
                }
                else
                {
                    slide.MediaKind = "picture";
                    if (slide.Seconds < 1) slide.Seconds = _deck.DefaultSeconds > 0 ? _deck.DefaultSeconds : 5;
                }
            }
            Persist();
            BindSlides(index);
            // A warning from the image source replaces the usual success message.
            Say(string.IsNullOrEmpty(result.Warning) ? Strings.Get("SlideDeckBuilder_PictureUpdated") : result.Warning);
        }

        private void ButtonSaveTemplate_Click(object sender, EventArgs e)
        {
            if (!RequireDeck()) return;
            KeepText();
            string name;
            // Asks for a template name; cancelling leaves the deck and the template list
            // unchanged.
            if (!FormPromptResponse.TryText(Strings.Get("SlideDeckBuilder_AskTemplate"),
                Strings.Get("SlideDeckBuilder_AskTemplateLabel"), Strings.Get("SlideDeckBuilder_UseThisName"),
                Strings.Get("SlideDeckBuilder_Cancel"), this, out name)) return;
            string slug;
            string reason;
            if (!SlideOneOffStore.TrySaveTemplate(_deck, name, null, out reason, out slug)) { Say(CodeText(slug)); return; }
            Persist();
            // The template list is rebuilt so the new template can be picked at once.
            ReloadTemplates();
            Say(Strings.Get("SlideDeckBuilder_Saved"));
        }

        private void ButtonExportPptx_Click(object sender, EventArgs e)
        {
            if (!RequireDeck()) return;
            KeepText();
            Persist();
            Say(Strings.Get("SlideDeckBuilder_ExportedPptx"));
        }

        private void ButtonExportPdf_Click(object sender, EventArgs e)
        {
            if (!RequireDeck()) return;
            KeepText();
            Persist();
            try
            {
                // The PDF goes to deck.pdf in the deck's own folder. Any exception is shown on the
                // status line.
                SlideDeckExport.WritePdf(_deck, Path.Combine(Folder(), "deck.pdf"));
                Say(Strings.Get("SlideDeckBuilder_ExportedPdf"));
            }
            catch (Exception exc) { Say(exc.Message); }
        }

        private void ButtonSaveFile_Click(object sender, EventArgs e)
        {
            if (!RequireDeck()) return;
            KeepText();
            Persist();
            // The suggested name is the deck's slug, and the chosen file's extension decides the
            // format.
            using (SaveFileDialog dialog = new SaveFileDialog
            {
                Filter = Strings.Get("SlideDeckBuilder_Filter"),
                FileName = _deck.Slug,
                AddExtension = true,
                OverwritePrompt = true
            })
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK) return;
                try
                {
                    // A name ending in .pdf, in any letter case, writes a PDF; every other name
                    // writes PPTX.
                    if (dialog.FileName.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)) SlideDeckExport.WritePdf(_deck, dialog.FileName);
                    else SlideDeckExport.WritePptx(_deck, dialog.FileName);
                    Say(Strings.Get("SlideDeckBuilder_SavedFile"));
                }
                catch (Exception exc) { Say(exc.Message); }
            }
        }

        private void ButtonEmail_Click(object sender, EventArgs e)
        {
            if (!RequireDeck()) return;
            KeepText();
            Persist();
            string recipient;
            if (!FormPromptResponse.TryText(Strings.Get("SlideDeckBuilder_AskEmail"),
                Strings.Get("SlideDeckBuilder_AskEmailLabel"), Strings.Get("SlideDeckBuilder_Send"),
                Strings.Get("SlideDeckBuilder_Cancel"), this, out recipient)) return;
            try
            {
                // A fresh PDF is written before sending so the attachment matches the saved deck.
                // SlideDeckShare.Files receives both the deck.pptx path and that PDF and returns
                // the attachments with their media types.
                string pdf = Path.Combine(Folder(), "deck.pdf");
                SlideDeckExport.WritePdf(_deck, pdf);
                List<MinistryOutboundMail.OutgoingFile> files = new List<MinistryOutboundMail.OutgoingFile>();
                foreach (DeckAttachment file in SlideDeckShare.Files(Path.Combine(Folder(), "deck.pptx"), pdf))
                    files.Add(new MinistryOutboundMail.OutgoingFile(file.Path, file.MediaType, file.MediaSubtype));
                MinistryOutboundMail.SendOutcome outcome = MinistryOutboundMail.SendFiles("Deck email", recipient,
                    _deck.Name, Strings.Get("SlideDeckBuilder_EmailBody"), files, true, true, true);
                // When the send was declined, the status line is left unchanged.
                if (!outcome.Declined) Say(outcome.UserText);
            }
            catch (Exception exc) { Say(exc.Message); }
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            if (!RequireDeck()) return;
            KeepText();
            Persist();
            // Rebinding refreshes the list labels, so an edited title or seconds value shows in
            // its row, while the same slide stays selected.
            BindSlides(ListSlides.SelectedIndex);
            Say(Strings.Get("SlideDeckBuilder_Saved"));
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            // Montage and graduation have their own help title and text; all other types share the
            // builder's help.
            string openedType = SelectedType();
            if (string.Equals(openedType, "montage", StringComparison.Ordinal))
                FormGeneralHelp.Show(this, Strings.Get("SlideMontage_Form_Text"), Strings.Get("SlideMontage_Help"), "Media Library", null, null);
            else if (string.Equals(openedType, "graduation", StringComparison.Ordinal))
                FormGeneralHelp.Show(this, Strings.Get("SlideGraduation_Form_Text"), Strings.Get("SlideGraduation_Help"), "Media Library", null, null);
            else
                FormGeneralHelp.Show(this, Text, Strings.Get("SlideDeckBuilder_Help"), "Media Library", null, null);
        }

        private void ButtonClose_Click(object sender, EventArgs e) { Close(); }

        private void FormSlideDeckBuilder_FormClosing(object sender, FormClosingEventArgs e)
        {
            // With no deck there is nothing to keep. Otherwise the screen is stored and saved, and
            // any exception from that is caught so closing goes ahead.
            if (_deck == null) return;
            try { KeepText(); Persist(); }
            catch (Exception) { }
        }

        private void MoveSelected(int direction)
        {
            int index;
            if (!RequireSlide(out index)) return;
            KeepText();
            // When Move reports false, nothing is saved and the selection stays where it was.
            // Otherwise the selection follows the moved slide to index + direction.
            if (!OneOffDeckEdits.Move(_deck.Slides, index, direction)) return;
            Persist();
            BindSlides(index + direction);
        }

        /// <summary>
        /// Parallel lists: row n of ComboTemplates, ComboDeckType or ComboSaveFolder is described
        /// by entry n here, so each list must be cleared and filled together with its combo.
        /// _templateKinds holds "format" or "deck" for each template row.
        /// </summary>
        private readonly List<string> _templateSlugs = new List<string>();
        private readonly List<string> _templateKinds = new List<string>();
        private readonly List<string> _typeIds = new List<string>();
        private readonly List<string> _saveFolders = new List<string>();

        private void ReloadLists(string selectSlug)
        {
            // Templates are reloaded first because ReloadTemplates clears _loading when it
            // finishes. _loading is set again here only after that.
            ReloadTemplates();
            _loading = true;
            _folderSlugs.Clear();
            ComboFolders.Items.Clear();
            // Each deck's key is paired with its label, with the type name added when the deck has
            // one. The pairs are sorted by label, ignoring case, so keys stay matched to their
            // rows.
            List<KeyValuePair<string, string>> order = new List<KeyValuePair<string, string>>();
            foreach (OneOffDeck item in SlideOneOffStore.ListAll(null))
            {
                string label = string.IsNullOrEmpty(item.DeckType)
                    ? item.Name
                    : string.Format(CultureInfo.CurrentCulture, Strings.Get("SlideDeckBuilder_DeckLabel"),
                        item.Name, TypeLabel(item.DeckType));
                order.Add(new KeyValuePair<string, string>(FolderKey(item), label));
            }
            order.Sort((left, right) => string.Compare(left.Value, right.Value, StringComparison.CurrentCultureIgnoreCase));
            foreach (KeyValuePair<string, string> entry in order)
            {
                string key = entry.Key;
                string text = entry.Value;
                _folderSlugs.Add(key);
                ComboFolders.Items.Add(text);
            }
            // The requested key is matched exactly first. Failing that, any key whose slug part
            // equals it is used; for example, "spring" finds "montage/spring". Failing both, the
            // first deck is picked when the list is not empty.
            int select = _folderSlugs.IndexOf(selectSlug);
            int sameNameElsewhere = select >= 0 ? -1 : _folderSlugs.FindIndex(key => key.EndsWith("/" + selectSlug, StringComparison.Ordinal));
            int pick = select >= 0 ? select : sameNameElsewhere;
            if (pick < 0 && ComboFolders.Items.Count > 0) pick = 0;
            if (pick >= 0) ComboFolders.SelectedIndex = pick;
            // _loading is cleared before opening. The deck is loaded here because the handler
            // ignored the SelectedIndex change made above.
            _loading = false;
            OpenSelectedFolder();
        }

        private void ReloadTemplates()
        {
            _loading = true;
            // The current selection is remembered by kind and key, not by row, because rows shift
            // when the list is rebuilt.
            string keepKind = SelectedKind();
            string keepKey = ComboTemplates.SelectedIndex >= 0 && ComboTemplates.SelectedIndex < _templateSlugs.Count
                ? _templateSlugs[ComboTemplates.SelectedIndex]
                : string.Empty;
            _templateSlugs.Clear();
            _templateKinds.Clear();
            ComboTemplates.Items.Clear();
            // Format rows appear only for the sermon type: built-in formats first, then the
            // catalog that ForActiveChurch returns.
            if (string.Equals(SelectedType(), "sermon", StringComparison.Ordinal))
            {
                foreach (SermonFormatDefinition format in SermonFormatLibrary.BuiltIns()) AddTemplateRow("format", format.Key, format.Name);
                // I/O, access and invalid-operation failures while reading that catalog are
                // ignored, so the built-in formats still show.
                try
                {
                    foreach (SermonFormatDefinition format in SermonFormatCatalog.ForActiveChurch().List())
                        AddTemplateRow("format", format.Key, format.Name);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidOperationException) { }
            }
            // Saved deck templates follow for every type.
            foreach (OneOffDeck deck in SlideOneOffStore.ListTemplates(null)) AddTemplateRow("deck", deck.Slug, deck.Name);
            int keep = -1;
            // Both kind and key must match, so a format and a deck template sharing a key are not
            // confused. With no match, the first row is selected.
            if (keepKey.Length > 0)
                for (int row = 0; row < _templateSlugs.Count; row++)
                    if (string.Equals(_templateKinds[row], keepKind, StringComparison.Ordinal)
                        && string.Equals(_templateSlugs[row], keepKey, StringComparison.Ordinal)) { keep = row; break; }
            if (keep < 0 && ComboTemplates.Items.Count > 0) keep = 0;
            if (keep >= 0) ComboTemplates.SelectedIndex = keep;
            _loading = false;
            UpdateFromTemplateButton();
        }

        private void AddTemplateRow(string kind, string key, string name)
        {
            _templateKinds.Add(kind);
            _templateSlugs.Add(key);
            ComboTemplates.Items.Add(name);
        }

        private void OpenSelectedFolder()
        {
            // When no valid row is selected, no deck is open and the editor is emptied.
            if (ComboFolders.SelectedIndex < 0 || ComboFolders.SelectedIndex >= _folderSlugs.Count)
            {
                _deck = null;
                BindSlides(-1);
                return;
            }
            string key = _folderSlugs[ComboFolders.SelectedIndex];
            // Splits the FolderKey form "folder/slug". Example: "announcements/easter" gives
            // folder "announcements" and slug "easter". A key without a slash is read as a slug in
            // "one-off".
            int split = key.IndexOf('/');
            string folder = split < 0 ? "one-off" : key.Substring(0, split);
            string slug = split < 0 ? key : key.Substring(split + 1);
            _deck = SlideOneOffStore.LoadAt(folder, slug, null);
            // A deck that fails to load leaves _deck null, and the editor shows no slide.
            BindSlides(_deck != null && _deck.Slides.Count > 0 ? 0 : -1);
        }

        private void BindSlides(int select)
        {
            // Rebuilds the slide list from _deck and selects the given row, falling back to the
            // first row when that row is out of range. _shown is set to the result before
            // ShowSlide fills the text boxes.
            _loading = true;
            ListSlides.Items.Clear();
            if (_deck != null)
            {
                foreach (OneOffSlide slide in _deck.Slides)
                {
                    // A blank title shows a placeholder. Line breaks in a title become spaces so
                    // each slide takes one list row.
                    string label = string.IsNullOrWhiteSpace(slide.Title)
                        ? Strings.Get("SlideDeckBuilder_BlankSlide")
                        : slide.Title.Replace("\r", " ").Replace("\n", " ");
                    if (string.Equals(_deck.Kind, "montage", StringComparison.Ordinal))
                    {
                        // Montage rows also show seconds: the slide's own when positive, otherwise
                        // the deck default.
                        int seconds = slide.Seconds > 0 ? slide.Seconds : _deck.DefaultSeconds;
                        label = string.Format(CultureInfo.CurrentCulture, Strings.Get("SlideDeckBuilder_SlideSeconds"),
                            label, seconds);
                    }
                    ListSlides.Items.Add(label);
                }
            }
            if (select >= 0 && select < ListSlides.Items.Count) ListSlides.SelectedIndex = select;
            else if (ListSlides.Items.Count > 0) ListSlides.SelectedIndex = 0;
            _shown = ListSlides.SelectedIndex;
            _loading = false;
            ShowSlide();
        }

        private void ShowSlide()
        {
            // Fills the editor from the selected slide, or clears it when none is selected.
            // _loading is held so that filling the controls does not trigger the handlers.
            _loading = true;
            OneOffSlide slide = Current();
            TextBoxTitle.Text = slide?.Title ?? string.Empty;
            TextBoxBody.Text = slide?.Body ?? string.Empty;
            bool montage = _deck != null && string.Equals(_deck.Kind, "montage", StringComparison.Ordinal);
            LabelSeconds.Visible = montage;
            NumericSeconds.Visible = montage;
            LabelMusic.Visible = montage;
            LabelMusicName.Visible = montage;
            if (montage && _deck != null)
            {
                // Seconds fall back to the deck default and are then clamped to 1..3600, the
                // NumericSeconds range, because an out-of-range Value would throw. Example: a
                // default of 0 gives 5, and 7200 gives 3600.
                int seconds = slide != null && slide.Seconds > 0 ? slide.Seconds : _deck.DefaultSeconds;
                if (seconds < 1) seconds = 5;
                if (seconds > 3600) seconds = 3600;
                NumericSeconds.Value = seconds;
                LabelMusicName.Text = MusicLabel(_deck);
            }
            _loading = false;
        }

        /// <summary>What the screen currently shows is what the slide should hold after Save.</summary>
        private void KeepText()
        {
            KeepText(ListSlides.SelectedIndex);
        }

        private void KeepText(int index)
        {
            // Does nothing without a deck or for an index outside the slides, such as -1 when
            // nothing is selected.
            if (_deck == null || index < 0 || index >= _deck.Slides.Count) return;
            OneOffDeckEdits.SetText(_deck.Slides[index], TextBoxTitle.Text, TextBoxBody.Text);
            // A montage also keeps how many seconds each slide shows.
            if (string.Equals(_deck.Kind, "montage", StringComparison.Ordinal))
                _deck.Slides[index].Seconds = (int)NumericSeconds.Value;
        }

        private void Persist()
        {
            // Writes the whole current deck through SlideOneOffStore; without a deck it does
            // nothing.
            if (_deck == null) return;
            SlideOneOffStore.Save(_deck, null);
        }

        private bool RequireDeck()
        {
            // When no deck is open, the need-folder message is shown and the caller stops.
            if (_deck != null) return true;
            Say(Strings.Get("SlideDeckBuilder_NeedFolder"));
            return false;
        }

        private bool RequireSlide(out int index)
        {
            // index is set before any check, so callers always get the list's selection, even on
            // failure.
            index = ListSlides.SelectedIndex;
            if (!RequireDeck()) return false;
            if (index < 0 || _deck.Slides.Count == 0 || index >= _deck.Slides.Count)
            {
                Say(Strings.Get("SlideDeckBuilder_NeedSlide"));
                return false;
            }
            return true;
        }

        private OneOffSlide Current()
        {
            if (_deck == null) return null;
            int index = ListSlides.SelectedIndex;
            if (index < 0 || index >= _deck.Slides.Count) return null;
            return _deck.Slides[index];
        }

        private string Folder()
        {
            // Returns the deck's own folder when one is open, otherwise the one-off folder for an
            // empty name.
            return _deck != null ? SlideOneOffStore.FolderFor(_deck, null) : SlideLibraryLayout.OneOffFolder(string.Empty, null);
        }

        // -- helpers ------------------------------------------------------------------------------------

        /// <summary>What a montage plays as its music, named by the music files' names.</summary>
        private static string MusicLabel(OneOffDeck deck)
        {
            // Several audio sources are listed by file name, joined by commas, in a sequence or
            // loop sentence chosen by MusicMode. Otherwise a single AudioPath shows its file name,
            // and with neither the no-music text is returned.
            if (deck.AudioSources != null && deck.AudioSources.Count > 0)
            {
                string names = string.Join(", ", System.Linq.Enumerable.Select(deck.AudioSources,
                    path => Path.GetFileName(path)));
                string key = string.Equals(deck.MusicMode, "sequence", StringComparison.Ordinal)
                    ? "SlideDeckBuilder_MusicSequence" : "SlideDeckBuilder_MusicLoop";
                return string.Format(CultureInfo.CurrentCulture, Strings.Get(key), names);
            }
            if (!string.IsNullOrWhiteSpace(deck.AudioPath)) return Path.GetFileName(deck.AudioPath);
            return Strings.Get("SlideDeckBuilder_NoMusic");
        }

        /// <summary>Starts a sermon deck from the sermon format picked here: the slides the format lists,
        /// saved into the save folder picked above and opened in the editor.</summary>
        private void StartFromFormat()
        {
            // Guards against a second start while the prompt is open or the lists are reloading.
            // The finally block clears the flag on every later exit, including a cancelled prompt.
            if (_starting) return;
            int index = ComboTemplates.SelectedIndex;
            // Only a "format" row can start a deck; any other selection shows the sermon hint.
            if (index < 0 || index >= _templateKinds.Count || _templateKinds[index] != "format")
            {
                Say(HintFor("sermon"));
                return;
            }
            SermonFormatDefinition format = SermonFormatLibrary.Resolve(_templateSlugs[index]);
            // A key that no longer resolves to a format also gets the sermon hint.
            if (format == null) { Say(HintFor("sermon")); return; }
            _starting = true;
            try
            {
                KeepText();
                Persist();
                string name;
                if (!FormPromptResponse.TryText(Strings.Get("SlideDeckBuilder_AskFolder"), FolderPrompt("sermon"),
                    Strings.Get("SlideDeckBuilder_UseThisName"), Strings.Get("SlideDeckBuilder_Cancel"), this, out name))
                    return;
                OneOffDeck deck;
                string reason;
                if (!SlideOneOffStore.TryCreate(name, null, "sermon", SelectedSaveFolder(), out deck, out reason))
                { Say(CodeText(reason)); return; }
                // The new deck's slides are replaced with the ones the format lists, and the deck
                // is saved again before it is selected in the reloaded list.
                deck.Slides = SermonFormatDeck.OneOffSlides(format);
                SlideOneOffStore.Save(deck, null);
                ReloadLists(FolderKey(deck));
                Say(Strings.Get("SlideDeckBuilder_Saved"));
            }
            finally
            {
                _starting = false;
            }
        }

        /// <summary>Shows the steps panel or the slide editor, depending on what is being made: montage and
        /// graduation decks get their steps, every other deck the editor, and a sermon deck also the format
        /// designer button.</summary>
        private void ApplyTypeView()
        {
            string type = SelectedType();
            bool sermon = string.Equals(type, "sermon", StringComparison.Ordinal);
            bool montage = string.Equals(type, "montage", StringComparison.Ordinal);
            bool graduation = string.Equals(type, "graduation", StringComparison.Ordinal);
            bool steps = montage || graduation;
            SetEditorVisible(!steps);
            LabelFormatNote.Visible = sermon;
            ButtonOpenFormatDesigner.Visible = sermon;
            // Height is 980 for graduation, 860 for montage and EditorHeight (880) otherwise, and
            // the width stays 1320. The window is resized only when the height differs.
            int height = graduation ? 980 : montage ? 860 : EditorHeight;
            if (ClientSize.Height != height) ClientSize = new Size(1320, height);
            if (_stepsHost != null)
            {
                // The status line sits 40 above the body's bottom for step types and at a fixed
                // 684 for the editor. The host spans the body width from 64 down to 4 above the
                // status line, at least 120 high. Example: status 684 gives a 616-high host.
                int status = steps ? PanelBody.ClientSize.Height - 40 : 684;
                LabelStatus.Top = status;
                _stepsHost.Bounds = new Rectangle(0, 64, Math.Max(1, PanelBody.ClientSize.Width), Math.Max(120, status - 68));
            }
            if (montage) ShowMontageSteps();
            else if (graduation) ShowGraduationSteps();
            else HideSteps();
            // Template rows depend on the type, because only sermon shows formats, so they are
            // reloaded. The type's hint then goes to the status line.
            ReloadTemplates();
            Say(HintFor(type));
        }

        private void ShowMontageSteps()
        {
            // The other step form is disposed first so only one step form is hosted at a time.
            DisposeHost(ref _graduation);
            if (_stepsHost == null) return;
            _stepsHost.Visible = true;
            _stepsHost.BringToFront();
            LabelStatus.BringToFront();
            // A new montage step is made only when none exists or the old one was disposed, and
            // its DeckMade event reloads the deck list. Otherwise the existing step is reused with
            // the current save folder.
            if (_montage == null || _montage.IsDisposed)
            {
                _montage = new FormSlideMontage();
                _montage.DeckMade += new EventHandler(MontageMade);
                _montage.PlaceIn(_stepsHost, SelectedSaveFolder());
            }
            else
            {
                _montage.UseSaveFolder(SelectedSaveFolder());
                _montage.Visible = true;
            }
            // The step's build button moves to the bottom bar at its narrow size, and this
            // window's Save button is hidden while the steps show.
            ParkBuildButton(_montage.BuildButton, false);
            ButtonSave.Visible = false;
        }

        private void ShowGraduationSteps()
        {
            DisposeHost(ref _montage);
            if (_stepsHost == null) return;
            _stepsHost.Visible = true;
            _stepsHost.BringToFront();
            LabelStatus.BringToFront();
            if (_graduation == null || _graduation.IsDisposed)
            {
                _graduation = new FormSlideGraduation();
                _graduation.DeckMade += new EventHandler(GraduationMade);
                _graduation.PlaceIn(_stepsHost, SelectedSaveFolder());
            }
            else
            {
                _graduation.UseSaveFolder(SelectedSaveFolder());
                _graduation.Visible = true;
            }
            // The graduation build button takes the wide slot on the bottom bar.
            ParkBuildButton(_graduation.BuildButton, true);
            ButtonSave.Visible = false;
        }

        private void HideSteps()
        {
            // Returning to the editor disposes both step forms, hides the host and shows Save
            // again.
            DisposeHost(ref _montage);
            DisposeHost(ref _graduation);
            if (_stepsHost != null) _stepsHost.Visible = false;
            ButtonSave.Visible = true;
        }

        private void MontageMade(object sender, EventArgs e)
        {
            FormSlideMontage step = sender as FormSlideMontage;
            // When a step finishes a deck, its ResultKey is selected in the reloaded folder list;
            // a sender of any other type is ignored.
            if (step != null) ReloadLists(step.ResultKey);
        }

        private void GraduationMade(object sender, EventArgs e)
        {
            FormSlideGraduation step = sender as FormSlideGraduation;
            if (step != null) ReloadLists(step.ResultKey);
        }

        /// <summary>Closes a step that is no longer wanted and makes room again for the next one.</summary>
        private static void DisposeHost<T>(ref T form) where T : Form
        {
            if (form == null) return;
            Form stale = form;
            // The caller's field is cleared before disposing, so later null checks see no form
            // rather than a disposed one.
            form = null;
            if (!stale.IsDisposed) stale.Dispose();
        }

        /// <summary>Puts a step's own build button on the window's bottom bar, beside Help and Close, and
        /// makes it visible there.</summary>
        private void ParkBuildButton(RockPillButton button, bool wide)
        {
            // Reparenting is skipped when the button is already on the bar. Wide buttons sit at
            // 520 and are 490 across; narrow ones sit at 736 and are 280 across. Both are 48 high
            // and 12 from the top.
            if (!ReferenceEquals(button.Parent, RockBottomBar)) button.Parent = RockBottomBar;
            button.Location = wide ? new Point(520, 12) : new Point(736, 12);
            button.Size = wide ? new Size(490, 48) : new Size(280, 48);
            button.Visible = true;
            button.BringToFront();
        }

        private void SetEditorVisible(bool visible)
        {
            // All editor controls are hidden or shown together. The montage seconds and music
            // controls are only hidden here, because ShowSlide decides when they show.
            LabelFolder.Visible = visible;
            ComboFolders.Visible = visible;
            ButtonNewFolder.Visible = visible;
            LabelTemplate.Visible = visible;
            ComboTemplates.Visible = visible;
            ButtonFromTemplate.Visible = visible;
            LabelSlides.Visible = visible;
            ListSlides.Visible = visible;
            LabelTitle.Visible = visible;
            TextBoxTitle.Visible = visible;
            LabelBody.Visible = visible;
            TextBoxBody.Visible = visible;
            ButtonAdd.Visible = visible;
            ButtonRemove.Visible = visible;
            ButtonUp.Visible = visible;
            ButtonDown.Visible = visible;
            ButtonPicture.Visible = visible;
            ButtonSaveTemplate.Visible = visible;
            ButtonExportPptx.Visible = visible;
            ButtonExportPdf.Visible = visible;
            ButtonSaveFile.Visible = visible;
            ButtonEmail.Visible = visible;
            if (!visible)
            {
                LabelSeconds.Visible = false;
                NumericSeconds.Visible = false;
                LabelMusic.Visible = false;
                LabelMusicName.Visible = false;
            }
        }

        private void UpdateFromTemplateButton()
        {
            // The button text and tooltip name a format or a template, according to the kind of
            // the selected row.
            bool sermon = SelectedKind() == "format";
            ButtonFromTemplate.Text = Strings.Get(sermon ? "SlideDeckBuilder_ButtonFromFormat_Text" : "SlideDeckBuilder_ButtonFromTemplate_Text");
            LorleVelToolTips.Set(ButtonFromTemplate, sermon ? "SlideDeckBuilder_ButtonFromFormat_ToolTip" : "SlideDeckBuilder_ButtonFromTemplate_ToolTip", true);
        }

        private void SelectType(string typeId)
        {
            // Unknown ids are ignored. Setting the already-selected index raises no change event,
            // so in that case the view is reapplied directly.
            int index = _typeIds.IndexOf(typeId);
            if (index < 0) return;
            if (ComboDeckType.SelectedIndex == index) { ApplyTypeView(); return; }
            ComboDeckType.SelectedIndex = index;
        }

        private string SelectedKind()
        {
            int index = ComboTemplates.SelectedIndex;
            // Returns empty when no template row is selected.
            if (index < 0 || index >= _templateKinds.Count) return string.Empty;
            return _templateKinds[index];
        }

        /// <summary>Asks for the new deck's folder name in the words of the kind of deck being made.</summary>
        private static string FolderPrompt(string deckType)
        {
            return Strings.Get(SlideDeckTypes.FolderNamePromptKey(deckType));
        }

        private static string HintFor(string type)
        {
            // Each known type has its own hint; any other type, including announcements, gets the
            // announcements hint.
            if (string.Equals(type, "sermon", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_HintSermon");
            if (string.Equals(type, "montage", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_HintMontage");
            if (string.Equals(type, "birthday", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_HintBirthday");
            if (string.Equals(type, "memorial", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_HintMemorial");
            if (string.Equals(type, "welcome", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_HintWelcome");
            if (string.Equals(type, "graduation", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_HintGraduation");
            return Strings.Get("SlideDeckBuilder_HintAnnouncements");
        }

        private void FillTypes()
        {
            // Fills the type ids and labels in SlideDeckTypes.All order and selects the first,
            // under _loading so the type handler does not run.
            _loading = true;
            _typeIds.Clear();
            ComboDeckType.Items.Clear();
            foreach (string kind in SlideDeckTypes.All)
            {
                _typeIds.Add(kind);
                ComboDeckType.Items.Add(TypeLabel(kind));
            }
            if (ComboDeckType.Items.Count > 0) ComboDeckType.SelectedIndex = 0;
            _loading = false;
        }

        private void FillSaveFolders(string select)
        {
            // The previous _loading value is restored at the end rather than cleared, so a caller
            // that is already loading stays protected.
            bool keep = _loading;
            _loading = true;
            _saveFolders.Clear();
            ComboSaveFolder.Items.Clear();
            foreach (string path in SlideOneOffStore.ListSaveFolders(null))
            {
                _saveFolders.Add(path);
                ComboSaveFolder.Items.Add(FolderLabel(path));
            }
            // The requested path is selected if it is listed, otherwise the first folder.
            int index = _saveFolders.IndexOf(select);
            if (index < 0 && _saveFolders.Count > 0) index = 0;
            if (index >= 0) ComboSaveFolder.SelectedIndex = index;
            _loading = keep;
        }

        private string SelectedType()
        {
            int index = ComboDeckType.SelectedIndex;
            // Without a valid selection, the type is announcements.
            if (index < 0 || index >= _typeIds.Count) return "announcements";
            return _typeIds[index];
        }

        private string SelectedSaveFolder()
        {
            int index = ComboSaveFolder.SelectedIndex;
            // Without a valid selection, the default folder for the current type is used.
            if (index < 0 || index >= _saveFolders.Count) return SlideDeckTypes.DefaultFolder(SelectedType());
            return _saveFolders[index];
        }

        private static string TypeLabel(string type)
        {
            if (string.Equals(type, "sermon", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_TypeSermon");
            if (string.Equals(type, "montage", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_TypeMontage");
            if (string.Equals(type, "birthday", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_TypeBirthday");
            if (string.Equals(type, "memorial", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_TypeMemorial");
            if (string.Equals(type, "welcome", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_TypeWelcome");
            if (string.Equals(type, "graduation", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_TypeGraduation");
            return Strings.Get("SlideDeckBuilder_TypeAnnouncements");
        }

        private static string FolderLabel(string folder)
        {
            // Known folder names get localized labels; any other path is shown as it is, and null
            // is shown as empty.
            if (string.Equals(folder, "sermons", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_FolderSermons");
            if (string.Equals(folder, "montage", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_FolderMontage");
            if (string.Equals(folder, "birthday", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_FolderBirthday");
            if (string.Equals(folder, "memorial", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_FolderMemorial");
            if (string.Equals(folder, "welcome", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_FolderWelcome");
            if (string.Equals(folder, "graduation", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_FolderGraduation");
            if (string.Equals(folder, "one-off", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_FolderOneOff");
            if (string.Equals(folder, "announcements", StringComparison.Ordinal)) return Strings.Get("SlideDeckBuilder_FolderAnnouncements");
            return folder ?? string.Empty;
        }

        /// <summary>How a deck is told apart from another of the same name: its folder and name.</summary>
        private static string FolderKey(OneOffDeck deck)
        {
            // Decks outside a recognized deck folder are keyed under "montage" for the montage
            // kind and "one-off" otherwise. OpenSelectedFolder splits the key at the first slash.
            // Example: deck "easter" in "announcements" gives "announcements/easter".
            string where = SlideLibraryLayout.IsDeckFolder(deck.Folder)
                ? deck.Folder
                : string.Equals(deck.Kind, "montage", StringComparison.Ordinal) ? "montage" : "one-off";
            return where + "/" + deck.Slug;
        }

        /// <summary>
        /// A null text shows as empty.
        /// </summary>
        private void Say(string text) { LabelStatus.Text = text ?? string.Empty; }

        /// <summary>Turns a failure code from the slide decks into a sentence a person can act on.</summary>
        private static string CodeText(string code)
        {
            // Each known code gets its own message. "music" names the file from
            // SlideMontage.LastMusicProblem, or no file when it is blank. Every other code is
            // shown as an invalid name.
            if (code == "exists") return Strings.Get("SlideDeckBuilder_FolderExists");
            if (code == "missing") return Strings.Get("SlideDeckBuilder_NeedTemplate");
            if (code == "empty") return Strings.Get("SlideMontage_NeedPicture");
            if (code == "music")
            {
                string file = string.IsNullOrWhiteSpace(SlideMontage.LastMusicProblem)
                    ? string.Empty : Path.GetFileName(SlideMontage.LastMusicProblem);
                return string.Format(CultureInfo.CurrentCulture, Strings.Get("SlideMontage_MusicFailed"), file);
            }
            return Strings.Get("SlideDeckBuilder_InvalidName");
        }

        /// <summary>The bytes of a slide's picture, so a deck keeps its pictures wherever it is opened.</summary>
        private static byte[] PictureBytes(SlideImageResult result)
        {
            // A readable local file is tried first, and an IOException gives null. Next come a
            // media library item's stored data, then its stored file. Any failure there, or having
            // no source at all, gives null.
            if (!string.IsNullOrWhiteSpace(result.Location) && File.Exists(result.Location))
            {
                try { return File.ReadAllBytes(result.Location); }
                catch (IOException) { return null; }
            }
            if (result.MediaId.HasValue && result.MediaId.Value > 0)
            {
                try
                {
                    MediaItem item = MediaLibraryDatabase.Instance.Get(result.MediaId.Value);
                    if (item == null) return null;
                    if (item.ImageData != null && item.ImageData.Length > 0) return item.ImageData;
                    if (!string.IsNullOrWhiteSpace(item.StorageLocation) && File.Exists(item.StorageLocation))
                        return File.ReadAllBytes(item.StorageLocation);
                }
                catch (Exception) { return null; }
            }
            return null;
        }
    }
}
