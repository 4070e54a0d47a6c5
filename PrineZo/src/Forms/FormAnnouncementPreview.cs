/*
 * Shows the announcement screens as a checklist the user can review, and then, when an editable
 * PowerPoint deck is found, switches to paging through and editing that deck before the build. In
 * checklist mode `_slides` holds the state. Each edit first copies the check boxes into it with
 * `ReadChecks`, then changes the list, then rebuilds the `CheckedListBox` through `ShowSlides`,
 * which also redraws the thumbnail. The first time the form is shown, `OnShown` may open an
 * `AnnouncementDeckSession`; if that deck has slides, `EnterDeckMode` hides the checklist, resizes
 * the window, and from then on layout and drawing go through `ArrangeDeck` and `ShowDeckPage`.
 * While the session reports `Dirty`, `ButtonGenerate_Click`, `ButtonClose_Click` and
 * `OnFormClosing` each offer to save before the window closes, and the caller reads `Slides` once
 * the dialog ends with OK.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms
{
    /// <summary>
    /// The opening check of the announcements deck. The people choose screens, can add their own, decide which to leave
    /// out, and then build the PowerPoint from what they chose rather than from the whole list.
    /// </summary>
    public class FormAnnouncementPreview : Form
    {
        /// <summary>
        /// This list is owned by the window and edited in place: reordering, adding, removing and
        /// picture choices all change it, and `Slides` hands the same list back to the caller. A
        /// null argument becomes an empty list, so every handler can index it without a null check.
        /// </summary>
        private readonly List<AnnouncementPreviewSlide> _slides;

        // While the list is being filled it fires selection events; the thumbnail is drawn once when filling is done.
        private bool _filling;

        // The deck that stays open after the checklist. Null unless there is a PowerPoint to edit.
        private AnnouncementDeckSession _deck;

        // Once the deck opens the only screen is the deck, full size, scrolling between its slides.
        private bool _deckMode;

        // The background screenshot keeps the checklist shown even when a PowerPoint is on the computer.
        private bool _keepChecklist;
        /// <summary>
        /// Set the first time `OnShown` runs, so the search for a deck happens at most once for
        /// this window.
        /// </summary>
        private bool _deckPrepared;

        // Pictures already loaded during this window, by Media Library id, including empty ones that could not be read.
        private readonly Dictionary<int, byte[]> _photos = new Dictionary<int, byte[]>();

        /// <summary>
        /// Set once a close has been confirmed by Generate, Close or `OnFormClosing`, so
        /// `OnFormClosing` does not ask about unsaved deck edits a second time during the same
        /// close.
        /// </summary>
        private bool _allowClose;

        // The slide on screen just had its background changed, so the note about that is shown.
        private bool _backgroundNote;

        /// <summary>
        /// Layout and list filling are skipped when the designer hosts the form. `ShowSlides(-1)`
        /// fills the list with no row selected, so the first thumbnail is rendered without any
        /// slide's wording.
        /// </summary>
        public FormAnnouncementPreview(List<AnnouncementPreviewSlide> slides)
        {
            _slides = slides ?? new List<AnnouncementPreviewSlide>();
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            if (System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
            {
                return;
            }

            Arrange();
            ShowSlides(-1);
        }

        /// <summary>The screens and their choices, which the caller reads once this window closes.</summary>
        public IReadOnlyList<AnnouncementPreviewSlide> Slides => _slides;

        /// <summary>
        /// Every resize runs layout again, and `Arrange` picks the checklist or deck arrangement
        /// from `_deckMode`. The `ClientSize` change made in `EnterDeckMode` arrives here too,
        /// after `_deckMode` is already true.
        /// </summary>
        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            Arrange();
        }

        /// <summary>
        /// Positions the checklist controls from the rectangles `AnnouncementPreviewLayout`
        /// computes for the current client size and the widths of the three bottom buttons. In deck
        /// mode the deck layout is used instead.
        /// </summary>
        private void Arrange()
        {
            if (_deckMode)
            {
                ArrangeDeck();
                return;
            }

            // A resize can arrive while the form is still being built, before these controls
            // exist, so layout waits until they have all been created.
            if (ButtonClose == null || ButtonHelp == null || ButtonGenerate == null || CheckedListSlides == null || LabelNote == null)
            {
                return;
            }

            var place = AnnouncementPreviewLayout.Place(ClientSize.Width, ClientSize.Height,
                ButtonGenerate.Width, ButtonHelp.Width, ButtonClose.Width);
            ButtonGenerate.SetBounds(place.Generate.X, place.Generate.Y, place.Generate.Width, place.Generate.Height);
            ButtonHelp.SetBounds(place.Help.X, place.Help.Y, place.Help.Width, place.Help.Height);
            ButtonClose.SetBounds(place.Close.X, place.Close.Y, place.Close.Width, place.Close.Height);
            CheckedListSlides.SetBounds(place.List.X, place.List.Y, place.List.Width, place.List.Height);
            LabelNote.SetBounds(place.Note.X, place.Note.Y, place.Note.Width, place.Note.Height);
            // `PictureSlide` is checked on its own, so the other controls are still placed when it
            // is absent.
            if (PictureSlide != null)
            {
                PictureSlide.SetBounds(place.Thumb.X, place.Thumb.Y, place.Thumb.Width, place.Thumb.Height);
            }
        }

        // The whole list is redrawn after every change so each check box stays with the slide it belongs to.
        private void ShowSlides(int selected)
        {
            // `_filling` stays true through `Clear`, `Add` and the selection below, each of which
            // can raise `SelectedIndexChanged`. The handler ignores those events, and the
            // thumbnail is drawn once after the `finally` block has reset the flag.
            _filling = true;
            try
            {
                CheckedListSlides.Items.Clear();
                foreach (AnnouncementPreviewSlide slide in _slides)
                {
                    // Each row reads "[tag] title", with the tag looked up from the slide's key. A
                    // slide with a picture also gets " — " and the picture's trimmed title, or a
                    // generic caption when that title is blank. For example, title Picnic with
                    // picture Park gives "[tag] Picnic — Park".
                    string tag = Strings.Get(AnnouncementPreviewPlan.SourceTagKey(slide.Key));
                    string label = "[" + tag + "] " + slide.Title;
                    if (slide.MediaId.HasValue)
                    {
                        string picture = string.IsNullOrWhiteSpace(slide.PictureTitle)
                            ? Strings.Preview_PictureChosen : slide.PictureTitle.Trim();
                        label = label + " — " + picture;
                    }
                    // The check state comes from `Included`, so any ticks not yet copied back by
                    // `ReadChecks` are lost when the list is rebuilt.
                    CheckedListSlides.Items.Add(label, slide.Included);
                }

                // An out-of-range value such as -1 leaves nothing selected instead of throwing.
                // Callers pass -1 or a computed row that may fall outside a list that has just
                // been emptied.
                if (selected >= 0 && selected < CheckedListSlides.Items.Count)
                {
                    CheckedListSlides.SelectedIndex = selected;
                }
            }
            finally
            {
                _filling = false;
            }

            ShowSelectedThumb();
        }

        /// <summary>
        /// Copies each check box back into the matching slide's `Included` flag. Rows and slides
        /// share indexes because `ShowSlides` builds one row per slide, in order. The `Min` keeps
        /// the loop inside both collections if their counts ever differ.
        /// </summary>
        private void ReadChecks()
        {
            int count = System.Math.Min(_slides.Count, CheckedListSlides.Items.Count);
            for (int index = 0; index < count; index++)
            {
                _slides[index].Included = CheckedListSlides.GetItemChecked(index);
            }
        }

        private void ButtonUp_Click(object sender, System.EventArgs e)
        {
            MoveSelected(-1);
        }

        private void ButtonDown_Click(object sender, System.EventArgs e)
        {
            MoveSelected(1);
        }

        /// <summary>
        /// Moves the selected slide one place up (-1) or down (+1). Example with 4 slides and row 3
        /// selected: moving down gives target 4, which is out of range, so nothing happens. Moving
        /// up removes slide 3, reinserts it at 2 and reselects row 2, so the selection follows the
        /// slide.
        /// </summary>
        private void MoveSelected(int delta)
        {
            int index = CheckedListSlides.SelectedIndex;
            int target = index + delta;
            if (index < 0 || target < 0 || target >= _slides.Count)
            {
                return;
            }

            // Checks must be read before the order changes; afterwards the row indexes no longer
            // match the slides the ticks were made for.
            ReadChecks();
            AnnouncementPreviewSlide moved = _slides[index];
            _slides.RemoveAt(index);
            _slides.Insert(target, moved);
            ShowSlides(target);
        }

        /// <summary>
        /// Adds a user-written slide through a chain of prompts: kind (custom or recurring), then
        /// title, then body. Leaving any prompt ends without adding anything. The title is clipped
        /// before the empty and duplicate tests, so the value compared is exactly what would be
        /// stored. A title that clips to nothing, or one already in use, is refused with a message.
        /// </summary>
        private void ButtonAdd_Click(object sender, System.EventArgs e)
        {
            ReadChecks();

            string custom = Strings.Get("Preview_AddCustom");
            string recurring = Strings.Get("Preview_AddRecurring");
            string cancel = Strings.Get("Preview_AddCancel");
            string kind = FormPromptResponse.Show(Strings.Get("Preview_AddWindow"),
                Strings.Get("Preview_AddKind"), custom, false, "", recurring, false, cancel, false, this, true, false, "", "", "", "", false, false);
            // An empty answer means the prompt was closed without a choice, which is treated the
            // same as Cancel.
            if (kind.Length == 0 || string.Equals(kind, cancel, System.StringComparison.Ordinal))
            {
                return;
            }

            bool recurringSlide = string.Equals(kind, recurring, System.StringComparison.Ordinal);

            if (!FormPromptResponse.TryText(Strings.Get("Preview_AddWindow"), Strings.Get("Preview_AddTitleLabel"),
                Strings.Get("Preview_AddOk"), cancel, this, out string title))
            {
                return;
            }

            title = AnnouncementPreviewPlan.ClipTitle(title);
            if (title.Length == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_AddNeedTitle"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (AnnouncementPreviewPlan.HasTitle(_slides, title))
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_AddDuplicate"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (!FormPromptResponse.TryText(Strings.Get("Preview_AddWindow"), Strings.Get("Preview_AddBodyLabel"),
                Strings.Get("Preview_AddOk"), cancel, this, out string body))
            {
                return;
            }

            // The new slide starts checked and goes to the end of the list, where `ShowSlides`
            // then selects it. Each kind gets its key from a different generator, and that key is
            // what sets its tag in the list.
            _slides.Add(new AnnouncementPreviewSlide
            {
                Key = recurringSlide ? AnnouncementPreviewPlan.NewRecurringKey() : AnnouncementPreviewPlan.NewCustomKey(),
                Title = title,
                Body = AnnouncementPreviewPlan.ClipBody(body),
                Included = true
            });
            ShowSlides(_slides.Count - 1);
        }

        /// <summary>
        /// Removes the selected slide after confirmation, unless `AnnouncementPreviewPlan` refuses
        /// that key. A refusal shows the message whose key `BlockedReasonKey` returns.
        /// </summary>
        private void ButtonRemove_Click(object sender, System.EventArgs e)
        {
            int index = CheckedListSlides.SelectedIndex;
            if (index < 0 || index >= _slides.Count)
            {
                return;
            }

            ReadChecks();
            AnnouncementPreviewSlide slide = _slides[index];
            if (!AnnouncementPreviewPlan.CanRemove(slide.Key))
            {
                OwnedDialog.ShowMessage(this, Strings.Get(AnnouncementPreviewPlan.BlockedReasonKey(slide.Key)), Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string yes = Strings.Get("Preview_RemoveYes");
            string cancel = Strings.Get("Preview_RemoveCancel");
            // The slide's title replaces {0} in the confirmation text. Only the exact Yes answer
            // removes the slide; closing the prompt keeps it.
            string answer = FormPromptResponse.Show(Text, Strings.Get("Preview_RemoveConfirm").Replace("{0}", slide.Title), yes, false, "", cancel, false, "", false, this, true, false, "", "", "", "", false, false);
            if (!string.Equals(answer, yes, System.StringComparison.Ordinal))
            {
                return;
            }

            _slides.RemoveAt(index);
            // The selection stays on the same row, or moves to the new last row. Removing row 3 of
            // 4 leaves 3 slides and selects `Min(3, 2)` = 2. Removing the only slide selects
            // `Min(0, -1)` = -1, which leaves nothing selected.
            ShowSlides(System.Math.Min(index, _slides.Count - 1));
        }

        /// <summary>
        /// Attaches a Media Library picture to the selected slide. The chooser is given the slide's
        /// title, body and whether its key is church-contact. The row index is read before the
        /// await, and the slide at that index is updated afterwards.
        /// </summary>
        private async void ButtonPicture_Click(object sender, System.EventArgs e)
        {
            int index = CheckedListSlides.SelectedIndex;
            if (index < 0 || index >= _slides.Count)
            {
                return;
            }

            AnnouncementPreviewSlide slide = _slides[index];
            var look = new AnnouncementSlidePreview
            {
                Title = slide.Title,
                Detail = slide.Body,
                ChurchContact = string.Equals(slide.Key, "church-contact", System.StringComparison.Ordinal)
            };

            MediaItem item = await MediaLibraryOpen.ChooseAsync(this, ButtonPicture, look);
            // A null item means the chooser was closed. Ids of zero or below are not stored, which
            // matches `PhotoFor` treating such ids as no picture.
            if (item == null || item.Id <= 0)
            {
                return;
            }

            // Only pictures that can be drawn are accepted: the item carries its image, or it is a photo whose file is
            // on this computer.
            bool hasPicture = item.ImageData != null && item.ImageData.Length > 0;
            // A photo without bytes is accepted only if its file exists now. `PhotoFor` later
            // reads that file using the same test.
            bool usesFile = !hasPicture && string.Equals(item.Kind, "Photo", System.StringComparison.Ordinal)
                && !string.IsNullOrWhiteSpace(item.StorageLocation) && File.Exists(item.StorageLocation);
            if (!hasPicture && !usesFile)
            {
                OwnedDialog.ShowMessage(this, Strings.Preview_PictureNeedsPhoto, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Checks are read before `ShowSlides` rebuilds the list, so the current ticks survive
            // the redraw.
            ReadChecks();
            _slides[index].MediaId = item.Id;
            _slides[index].PictureTitle = item.Title ?? string.Empty;
            // Pictures that arrive with their bytes are cached at once. File-based photos are read
            // later, by `PhotoFor`, when the thumbnail needs them.
            if (item.ImageData != null && item.ImageData.Length > 0)
            {
                _photos[item.Id] = item.ImageData;
            }

            ShowSlides(index);
        }

        /// <summary>
        /// Ignored while `ShowSlides` is refilling the list, because `ShowSlides` draws the
        /// thumbnail itself once it has finished.
        /// </summary>
        private void CheckedListSlides_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (_filling)
            {
                return;
            }
            ShowSelectedThumb();
        }

        // Draws the selected slide's wording over its chosen picture.
        private void ShowSelectedThumb()
        {
            if (PictureSlide == null)
            {
                return;
            }

            int index = CheckedListSlides.SelectedIndex;
            // With no selection the slide is null, and the thumbnail is rendered at 640 by 360
            // from null wording and no picture.
            AnnouncementPreviewSlide slide = index >= 0 && index < _slides.Count ? _slides[index] : null;
            using System.Drawing.Image photo = PhotoFor(slide?.MediaId);
            using System.Drawing.Bitmap drawn = AnnouncementSlideThumb.Render(slide?.Title, slide?.Body, photo,
                slide != null && string.Equals(slide.Key, "church-contact", System.StringComparison.Ordinal), 640, 360);
            // The rendered bitmap is disposed when the method ends, so the picture box gets its
            // own copy. The old image is disposed only after it has been replaced, never while it
            // is still shown.
            System.Drawing.Image previous = PictureSlide.Image;
            PictureSlide.Image = new System.Drawing.Bitmap(drawn);
            previous?.Dispose();
        }

        /// <summary>The picture being shown, cached per item so paging back and forth costs nothing the second time.</summary>
        private System.Drawing.Image PhotoFor(int? id)
        {
            // No id, or an id of zero or below, means no picture, and `ImageFrom` is not called.
            if (!id.HasValue || id.Value <= 0)
            {
                return null;
            }

            // The first request for an id loads its bytes once: the item's own image data if it
            // has any, otherwise the contents of a Photo item's file when that file exists.
            // Whatever results is stored, including an empty array after a missing item or an IO
            // or access failure, so later repaints go to neither the library nor the disk.
            if (!_photos.TryGetValue(id.Value, out byte[] bytes))
            {
                // Settings or Media Library may fail while Announcements opens. An empty value prevents retrying on
                // every repaint.
                bytes = System.Array.Empty<byte>();
                try
                {
                    MediaItem item = MediaLibraryDatabase.Instance.Get(id.Value);
                    if (item?.ImageData != null && item.ImageData.Length > 0)
                    {
                        bytes = item.ImageData;
                    }
                    else if (item != null && string.Equals(item.Kind, "Photo", System.StringComparison.Ordinal)
                        && !string.IsNullOrWhiteSpace(item.StorageLocation) && File.Exists(item.StorageLocation))
                    {
                        bytes = File.ReadAllBytes(item.StorageLocation);
                    }
                }
                catch (IOException)
                {
                    bytes = System.Array.Empty<byte>();
                }
                catch (System.UnauthorizedAccessException)
                {
                    bytes = System.Array.Empty<byte>();
                }
                _photos[id.Value] = bytes;
            }

            // A new image is made from the cached bytes on every call; `ShowSelectedThumb`
            // disposes it once the thumbnail is drawn.
            return AnnouncementSlideThumb.ImageFrom(bytes);
        }

        /// <summary>
        /// Each picture box's image is detached before it is disposed, so the control is not left
        /// pointing at a disposed image. The deck session is disposed and cleared last.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            System.Drawing.Image image = PictureSlide?.Image;
            if (PictureSlide != null)
            {
                PictureSlide.Image = null;
            }
            image?.Dispose();

            System.Drawing.Image deckImage = PictureDeck?.Image;
            if (PictureDeck != null)
            {
                PictureDeck.Image = null;
            }
            deckImage?.Dispose();

            _deck?.Dispose();
            _deck = null;
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Takes the picture off the selected slide. The `_photos` cache is kept, so choosing the
        /// same picture again draws without reloading it.
        /// </summary>
        private void ButtonClear_Click(object sender, System.EventArgs e)
        {
            int index = CheckedListSlides.SelectedIndex;
            if (index < 0 || index >= _slides.Count)
            {
                return;
            }

            ReadChecks();
            _slides[index].MediaId = null;
            _slides[index].PictureTitle = string.Empty;
            ShowSlides(index);
        }

        /// <summary>
        /// Accepts the checklist and closes with OK. With unsaved deck edits the user may save
        /// first, carry on with the saved deck, or stay; a save that fails keeps the window open.
        /// </summary>
        private void ButtonGenerate_Click(object sender, System.EventArgs e)
        {
            // Generating from the opened PowerPoint writes the saved deck rather than the built-in pages. Ask first so
            // unsaved page work cannot be lost or silently changed for this one bulletin.
            if (_deckMode && _deck is { Dirty: true })
            {
                string save = Strings.Get("Preview_UnsavedGenerateSave");
                string useSaved = Strings.Get("Preview_UnsavedGenerateContinue");
                string stay = Strings.Get("Preview_Stay");
                string answer = FormPromptResponse.Show(Text, Strings.Get("Preview_UnsavedGenerate"), save, false, "", useSaved, false, stay, false, this, true, false, "", "", "", "", false, false);
                if (answer.Length == 0 || string.Equals(answer, stay, System.StringComparison.Ordinal))
                {
                    return;
                }
                if (string.Equals(answer, save, System.StringComparison.Ordinal) && !TrySaveDeck(showDone: false))
                {
                    return;
                }
            }

            // Included flags are read first because the caller reads them after this window
            // closes. `_allowClose` is set before `Close` so `OnFormClosing` does not ask about
            // unsaved edits again.
            ReadChecks();
            _allowClose = true;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// In deck mode the deck help text is appended after a blank line.
        /// </summary>
        private void ButtonHelp_Click(object sender, System.EventArgs e)
        {
            string help = Strings.Preview_Help;
            if (_deckMode)
            {
                help = help + "\r\n\r\n" + Strings.Get("Preview_DeckHelp");
            }
            PrineZo.HelpForms.FormGeneralHelp.Show(this, Strings.Preview_Form_Text, help, "Announcements", null, null);
        }

        /// <summary>
        /// `ButtonClose` is also the form's `CancelButton`, so Esc arrives here and goes through
        /// `ConfirmLeave` as well. After that, `_allowClose` stops `OnFormClosing` from asking a
        /// second time.
        /// </summary>
        private void ButtonClose_Click(object sender, System.EventArgs e)
        {
            if (!ConfirmLeave())
            {
                return;
            }

            _allowClose = true;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>Used only for the background screenshot, so the checklist stays on screen.</summary>
        public void KeepChecklistForScreenshot()
        {
            // Makes `OnShown` return before opening any deck, so the window stays on the
            // checklist.
            _keepChecklist = true;
        }

        /// <summary>Used only for the background screenshot, so the deck is seen there too.</summary>
        public void UseSampleDeckForScreenshot()
        {
            // Replaces any deck already held with a sample session. `OnShown` only searches the
            // settings folder when `_deck` is null, so it uses this sample instead.
            _deck?.Dispose();
            _deck = AnnouncementDeckSession.Sample();
        }

        /// <summary>Used after the background screenshot has changed language and before it is saved.</summary>
        public void ApplyCaptureLanguage()
        {
            // Only the deck page is redrawn. Its count label is formatted from localized text, so
            // it follows the new language.
            if (_deckMode)
            {
                ShowDeckPage();
            }
        }

        /// <summary>
        /// Runs its deck search once per window: after the first showing it looks for a deck,
        /// unless the checklist was asked to stay or a deck is already held. The deck is opened
        /// from the folder in settings. When `TryOpen` fails with an empty message the checklist
        /// stays silently; otherwise the message is shown. Any exception is logged and reported,
        /// and the checklist stays. A deck with no slides never enters deck mode.
        /// </summary>
        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            if (_deckPrepared)
            {
                return;
            }

            _deckPrepared = true;
            if (_keepChecklist)
            {
                return;
            }

            if (_deck == null)
            {
                try
                {
                    if (!AnnouncementDeckSession.TryOpen(AnnouncementDeckCatalog.FolderFromSettings(), out AnnouncementDeckSession opened, out string failed))
                    {
                        if (failed.Length > 0)
                        {
                            OwnedDialog.ShowMessage(this, failed, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        return;
                    }
                    _deck = opened;
                }
                catch (System.Exception ex)
                {
                    SimpleFileLogger.LogWarning("The announcements preview could not look for a deck.", ex);
                    OwnedDialog.ShowMessage(this, Strings.Get("Preview_DeckOpenFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }

            if (_deck == null || _deck.Count == 0)
            {
                return;
            }
            EnterDeckMode();
        }

        /// <summary>
        /// Covers every way the window closes, including the title-bar button. A close is cancelled
        /// when no earlier step allowed it, deck mode has unsaved edits, and the user picks Stay or
        /// the save fails. `DialogResult` is then reset to None so the caller sees no result.
        /// Otherwise `_allowClose` is set so the question is not repeated.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Unsaved slide edits are asked about once here, covering the title-bar close button as well as Close.
            if (!_allowClose && _deckMode && _deck is { Dirty: true } && !ConfirmLeave())
            {
                e.Cancel = true;
                DialogResult = DialogResult.None;
            }
            else if (!e.Cancel)
            {
                _allowClose = true;
            }
            base.OnFormClosing(e);
        }

        //
        // The deck itself.
        //

        private void ButtonPrevious_Click(object sender, System.EventArgs e)
        {
            // When `Move` reports no step nothing is redrawn. A successful move clears the
            // background note, which belongs only to the slide whose background was just changed.
            if (_deck != null && _deck.Move(-1))
            {
                _backgroundNote = false;
                ShowDeckPage();
            }
        }

        private void ButtonNext_Click(object sender, System.EventArgs e)
        {
            if (_deck != null && _deck.Move(1))
            {
                _backgroundNote = false;
                ShowDeckPage();
            }
        }

        /// <summary>
        /// Deletes the slide on screen after confirmation. A one-slide deck is refused before
        /// asking, and again if `DeleteCurrent` reports it could not delete. Failures inside the
        /// session are logged and reported without closing the window.
        /// </summary>
        private void ButtonDeleteSlide_Click(object sender, System.EventArgs e)
        {
            if (_deck == null || !_deck.CanEdit)
            {
                return;
            }

            if (_deck.Count <= 1)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_DeleteLast"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string yes = Strings.Get("Preview_DeleteYes");
            string cancel = Strings.Get("Preview_DeleteCancel");
            // The confirmation names the slide by its position, formatted like the count label.
            // For example, the third of seven slides is passed as 3 and 7, because `Index` counts
            // from zero.
            string answer = FormPromptResponse.Show(Text, DeleteConfirmText.Format(Strings.Get("Preview_DeleteConfirm"),
                string.Format(CultureInfo.CurrentCulture, Strings.Get("Preview_SlideCount"), _deck.Index + 1, _deck.Count)),
                yes, false, "", cancel, false, "", false, this, true, true, "", "", "", "", false, false);
            if (!string.Equals(answer, yes, System.StringComparison.Ordinal))
            {
                return;
            }

            try
            {
                if (!_deck.DeleteCurrent())
                {
                    OwnedDialog.ShowMessage(this, Strings.Get("Preview_DeleteLast"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                _backgroundNote = false;
                ShowDeckPage();
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogWarning("The slide on screen could not be deleted.", ex);
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_EditFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Duplicates the slide on screen through the session, then redraws whichever page the
        /// session makes current. Exceptions are logged and reported.
        /// </summary>
        private void ButtonDuplicate_Click(object sender, System.EventArgs e)
        {
            if (_deck == null || !_deck.CanEdit)
            {
                return;
            }

            try
            {
                _deck.DuplicateCurrent();
                _backgroundNote = false;
                ShowDeckPage();
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogWarning("The slide on screen could not be duplicated.", ex);
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_EditFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Inserts a slide from one of three sources chosen in a dialog: a blank slide with a
        /// chosen background, a slide from the announcement library, or a slide from a PowerPoint
        /// file. Each helper returns false when the user backs out or nothing usable is found, and
        /// then the page is not redrawn. Exceptions the helpers throw are logged and reported here.
        /// </summary>
        private async void ButtonInsert_Click(object sender, System.EventArgs e)
        {
            if (_deck == null || !_deck.CanEdit)
            {
                return;
            }

            using FormAnnouncementDeckInsert dialog = new FormAnnouncementDeckInsert();
            if (OwnedDialog.ShowDialogInFront(this, dialog) != DialogResult.OK)
            {
                return;
            }

            try
            {
                bool inserted = dialog.Choice switch
                {
                    AnnouncementDeckInsertChoice.Blank => await InsertBlankAsync(),
                    AnnouncementDeckInsertChoice.Library => await InsertLibraryAsync(),
                    AnnouncementDeckInsertChoice.File => InsertFromFile(),
                    _ => false,
                };
                if (!inserted)
                {
                    return;
                }

                _backgroundNote = false;
                ShowDeckPage();
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogWarning("A slide could not be inserted into the announcements deck.", ex);
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_InsertFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Replaces the background of the slide on screen with picture bytes from the library, a
        /// file, or AI generation from the dialog's description. Null or empty bytes mean the user
        /// backed out or a message was already shown, so nothing changes. After a change, the
        /// background note shows for this slide until the next navigation or edit clears it.
        /// </summary>
        private async void ButtonEditSlide_Click(object sender, System.EventArgs e)
        {
            if (_deck == null || !_deck.CanEdit)
            {
                return;
            }

            using FormAnnouncementDeckEdit dialog = new FormAnnouncementDeckEdit();
            if (OwnedDialog.ShowDialogInFront(this, dialog) != DialogResult.OK)
            {
                return;
            }

            try
            {
                byte[] bytes = dialog.Choice switch
                {
                    AnnouncementDeckEditChoice.Library => await ChooseBackgroundAsync(ButtonEditSlide),
                    AnnouncementDeckEditChoice.File => await ChoosePictureFile(),
                    AnnouncementDeckEditChoice.Ai => await GenerateBackgroundAsync(dialog.Description),
                    _ => null,
                };
                if (bytes == null || bytes.Length == 0)
                {
                    return;
                }

                _deck.SetBackground(bytes);
                _backgroundNote = true;
                ShowDeckPage();
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogWarning("The slide background could not be changed.", ex);
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_EditFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// With no deck, or no unsaved edits, only an information message is shown. After a
        /// successful save the page is redrawn, so the Save button's enabled state follows `Dirty`
        /// again.
        /// </summary>
        private void ButtonSaveDeck_Click(object sender, System.EventArgs e)
        {
            if (_deck == null || !_deck.Dirty)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_SaveNone"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (TrySaveDeck(showDone: true))
            {
                ShowDeckPage();
            }
        }

        /// <summary>
        /// Switches the window to deck mode: the checklist controls are hidden, the deck controls
        /// are shown, and the client area is resized to fit the screen's working area. Width is
        /// clamped to 960..1248 from the screen width less 32, and height to 700..900 from the
        /// height less 48; both shrink further only on small screens. A 1920 by 1080 area gives
        /// 1248 by 900, and a 1024 by 768 area gives 992 by 720.
        /// </summary>
        private void EnterDeckMode()
        {
            _deckMode = true;

            LabelSlides.Visible = false;
            CheckedListSlides.Visible = false;
            ButtonUp.Visible = false;
            ButtonDown.Visible = false;
            ButtonPicture.Visible = false;
            ButtonClear.Visible = false;
            ButtonAdd.Visible = false;
            ButtonRemove.Visible = false;
            LabelNote.Visible = false;
            PictureSlide.Visible = false;

            PictureDeck.Visible = true;
            LabelCount.Visible = true;
            ButtonPrevious.Visible = true;
            ButtonNext.Visible = true;
            ButtonDeleteSlide.Visible = true;
            ButtonDuplicate.Visible = true;
            ButtonInsert.Visible = true;
            ButtonEditSlide.Visible = true;
            ButtonSaveDeck.Visible = true;

            // Example for a narrow area: a width of 900 gives `Max(960, 868)` = 960, which exceeds
            // 900, so the width becomes `Max(800, 900)` = 900. The resize below is laid out by
            // `ArrangeDeck`, because `_deckMode` is already true.
            System.Drawing.Rectangle screen = Screen.FromControl(this).WorkingArea;
            int width = System.Math.Min(1248, System.Math.Max(960, screen.Width - 32));
            int height = System.Math.Min(900, System.Math.Max(700, screen.Height - 48));
            if (screen.Width > 0 && width > screen.Width)
            {
                width = System.Math.Max(800, screen.Width);
            }
            if (screen.Height > 0 && height > screen.Height)
            {
                height = System.Math.Max(640, screen.Height);
            }
            ClientSize = new System.Drawing.Size(width, height);

            ArrangeDeck();
            ShowDeckPage();
        }

        /// <summary>
        /// Lays out the deck controls from `AnnouncementDeckPreviewLayout`. The note label is
        /// filled first, because whether it has text decides if 64 is reserved for it.
        /// `ShowDeckPage` calls this after every page, so a note that appears or clears also
        /// changes the layout.
        /// </summary>
        private void ArrangeDeck()
        {
            // This also runs from `Arrange` during resizes, which can happen before these controls
            // exist.
            if (ButtonClose == null || PictureDeck == null || RockBottomBar == null)
            {
                return;
            }

            string note = DeckNote();
            LabelDeckNote.Visible = note.Length > 0;
            LabelDeckNote.Text = note;

            var place = AnnouncementDeckPreviewLayout.Place(ClientSize.Width, ClientSize.Height,
                note.Length > 0 ? 64 : 0,
                ButtonPrevious.Width, ButtonNext.Width, ButtonDeleteSlide.Width, ButtonDuplicate.Width,
                ButtonInsert.Width, ButtonEditSlide.Width, ButtonSaveDeck.Width,
                ButtonGenerate.Width, ButtonHelp.Width, ButtonClose.Width);

            PictureDeck.SetBounds(place.Picture.X, place.Picture.Y, place.Picture.Width, place.Picture.Height);
            LabelCount.SetBounds(place.Count.X, place.Count.Y, place.Count.Width, place.Count.Height);
            LabelDeckNote.SetBounds(place.Note.X, place.Note.Y, place.Note.Width, place.Note.Height);
            ButtonPrevious.SetBounds(place.Previous.X, place.Previous.Y, place.Previous.Width, place.Previous.Height);
            ButtonNext.SetBounds(place.Next.X, place.Next.Y, place.Next.Width, place.Next.Height);
            ButtonDeleteSlide.SetBounds(place.Delete.X, place.Delete.Y, place.Delete.Width, place.Delete.Height);
            ButtonDuplicate.SetBounds(place.Duplicate.X, place.Duplicate.Y, place.Duplicate.Width, place.Duplicate.Height);
            ButtonInsert.SetBounds(place.Insert.X, place.Insert.Y, place.Insert.Width, place.Insert.Height);
            ButtonEditSlide.SetBounds(place.Edit.X, place.Edit.Y, place.Edit.Width, place.Edit.Height);
            ButtonSaveDeck.SetBounds(place.Save.X, place.Save.Y, place.Save.Width, place.Save.Height);
            ButtonGenerate.SetBounds(place.Generate.X, place.Generate.Y, place.Generate.Width, place.Generate.Height);
            ButtonHelp.SetBounds(place.Help.X, place.Help.Y, place.Help.Width, place.Help.Height);
            ButtonClose.SetBounds(place.Close.X, place.Close.Y, place.Close.Width, place.Close.Height);
        }

        /// <summary>
        /// Shows the current page and refreshes the count label and button states. The page bytes
        /// are decoded into a temporary image and copied into a new bitmap, so the picture box
        /// keeps nothing tied to the stream. A page that cannot be decoded is logged, and the
        /// previous picture stays on screen.
        /// </summary>
        private void ShowDeckPage()
        {
            if (_deck == null || PictureDeck == null || _deck.Count == 0)
            {
                return;
            }

            LabelCount.Text = string.Format(CultureInfo.CurrentCulture,
                Strings.Get("Preview_SlideCount"), _deck.Index + 1, _deck.Count);

            try
            {
                using var stream = new MemoryStream(_deck.CurrentPage);
                using Image image = Image.FromStream(stream);
                Image previous = PictureDeck.Image;
                PictureDeck.Image = new System.Drawing.Bitmap(image);
                previous?.Dispose();
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogWarning("The slide on screen could not be drawn.", ex);
            }

            bool editable = _deck.CanEdit;
            // Navigation follows the index: with 5 slides, index 0 disables Previous and index 4
            // disables Next. The editing buttons need `CanEdit`; Delete also needs more than one
            // slide, and Save needs unsaved changes.
            ButtonPrevious.Enabled = _deck.Index > 0;
            ButtonNext.Enabled = _deck.Index < _deck.Count - 1;
            ButtonDeleteSlide.Enabled = editable && _deck.Count > 1;
            ButtonDuplicate.Enabled = editable;
            ButtonInsert.Enabled = editable;
            ButtonEditSlide.Enabled = editable;
            ButtonSaveDeck.Enabled = editable && _deck.Dirty;
            ArrangeDeck();
        }

        /// <summary>
        /// Picks at most one note, in this order: missing PowerPoint when the deck cannot be
        /// edited, then the background note right after a background change, then the approximate
        /// note. An empty string hides the label.
        /// </summary>
        private string DeckNote()
        {
            if (_deck == null)
            {
                return string.Empty;
            }

            if (!_deck.CanEdit)
            {
                return Strings.Get("Preview_DeckMissingPowerPoint");
            }
            if (_backgroundNote)
            {
                return Strings.Get("Preview_BackgroundNote");
            }
            if (_deck.Approximate)
            {
                return Strings.Get("Preview_ApproximateNote");
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns true when the window may close. Outside deck mode, or with no unsaved edits, no
        /// question is asked. Stay or a dismissed prompt keeps the window open; Discard allows
        /// closing without saving; Save allows it only if the save succeeds.
        /// </summary>
        private bool ConfirmLeave()
        {
            if (!_deckMode || _deck is not { Dirty: true })
            {
                return true;
            }

            string save = Strings.Get("Preview_UnsavedGenerateSave");
            string discard = Strings.Get("Preview_UnsavedCloseDiscard");
            string stay = Strings.Get("Preview_Stay");
            string answer = FormPromptResponse.Show(Text, Strings.Get("Preview_UnsavedClose"), save, false, "", discard, false, stay, false, this, true, false, "", "", "", "", false, false);
            if (answer.Length == 0 || string.Equals(answer, stay, System.StringComparison.Ordinal))
            {
                return false;
            }
            if (string.Equals(answer, discard, System.StringComparison.Ordinal))
            {
                return true;
            }
            return string.Equals(answer, save, System.StringComparison.Ordinal) && TrySaveDeck(showDone: false);
        }

        /// <summary>
        /// Saves the deck and reports whether it worked. A failure is logged with the session's
        /// source PowerPoint and shown to the user, and the false result stops the calling close or
        /// generate. `showDone` controls the success message, which is left out when saving is part
        /// of leaving.
        /// </summary>
        private bool TrySaveDeck(bool showDone)
        {
            if (_deck == null)
            {
                return false;
            }

            try
            {
                _deck.Save();
                if (showDone)
                {
                    OwnedDialog.ShowMessage(this, Strings.Get("Preview_SaveDone"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return true;
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogWarning("The announcements deck could not be saved. PowerPoint: " + _deck.SourcePowerPoint, ex);
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_SaveFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
        }

        // A blank slide is a new slide that holds only a chosen background picture.
        private async System.Threading.Tasks.Task<bool> InsertBlankAsync()
        {
            // The background comes from the same chooser Edit uses. Nothing is inserted if the
            // user backs out or there is no deck.
            byte[] background = await ChooseBackgroundAsync(ButtonInsert);
            if (background == null || background.Length == 0 || _deck == null)
            {
                return false;
            }
            _deck.InsertPicture(background);
            return true;
        }

        /// <summary>
        /// Inserts one slide from a library PowerPoint. Library entries whose PowerPoint path is
        /// empty, or whose file is missing, are dropped before the user chooses. If the chosen file
        /// has more than one slide the user picks which one; with exactly one, slide 0 is used
        /// without asking.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> InsertLibraryAsync()
        {
            if (_deck == null)
            {
                return false;
            }

            try
            {
                // The announcement slides are put into Media Library first so the list below has something to offer.
                SlideLibrary.EnsureSeeded(null);
            }
            catch (System.Exception ex)
            {
                // A seeding failure is only logged; slides already in the library can still be
                // listed.
                SimpleFileLogger.LogWarning("Announcement slides in Media Library could not be prepared.", ex);
            }

            IReadOnlyList<AnnouncementLibrarySlide> slides = AnnouncementDeckCatalog.LibrarySlides(null);
            if (slides.Count == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_NoLibrarySlides"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            var withFiles = new List<AnnouncementLibrarySlide>();
            foreach (AnnouncementLibrarySlide slide in slides)
            {
                if (slide.PowerPointPath.Length > 0 && File.Exists(slide.PowerPointPath))
                {
                    withFiles.Add(slide);
                }
            }
            if (withFiles.Count == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_LibraryNeedsPowerPoint"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            var captions = new List<string>(withFiles.Count);
            foreach (AnnouncementLibrarySlide slide in withFiles)
            {
                captions.Add(slide.Title);
            }
            if (!PickCaption(captions, false, out int source))
            {
                return false;
            }

            // `source` indexes `withFiles`, not `slides`, because only the filtered captions were
            // shown.
            string path = withFiles[source].PowerPointPath;
            int count;
            IReadOnlyList<string> sourceCaptions;
            try
            {
                // Count and captions are read before the deck changes, so an unreadable file is
                // reported without touching the deck.
                count = AnnouncementDeckEditor.Count(path);
                sourceCaptions = AnnouncementDeckEditor.Captions(path);
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogWarning("An announcement slide file could not be read. " + path, ex);
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_InsertFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            if (count <= 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_LibraryNeedsPowerPoint"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            int index = 0;
            if (count > 1 && !PickCaption(sourceCaptions, false, out index))
            {
                return false;
            }

            _deck.InsertFrom(path, index);
            return true;
        }

        /// <summary>
        /// Inserts one slide from a PowerPoint the user picks, with the same count and caption
        /// steps as the library path. A file with zero slides is reported as an insert failure.
        /// </summary>
        private bool InsertFromFile()
        {
            if (_deck == null)
            {
                return false;
            }

            using var picker = new OpenFileDialog
            {
                Filter = Strings.Get("Preview_PowerPointFilter"),
                Title = Strings.Get("Preview_PickPowerPointTitle"),
                CheckFileExists = true,
                Multiselect = false
            };
            if (OwnedDialog.ShowFileDialog(this, picker) != DialogResult.OK || string.IsNullOrWhiteSpace(picker.FileName))
            {
                return false;
            }

            string path = picker.FileName;
            int count;
            IReadOnlyList<string> captions;
            try
            {
                count = AnnouncementDeckEditor.Count(path);
                captions = AnnouncementDeckEditor.Captions(path);
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogWarning("The chosen PowerPoint could not be read. " + path, ex);
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_InsertFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            if (count <= 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_InsertFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            int index = 0;
            if (count > 1 && !PickCaption(captions, false, out index))
            {
                return false;
            }

            _deck.InsertFrom(path, index);
            return true;
        }

        /// <summary>
        /// Returns background picture bytes, or null when the user backed out or a message has
        /// already been shown. When installed background files exist, the user picks one by file
        /// name and it is read through `AnnouncementDeckPictures`. Only when none are listed, or
        /// listing failed, does Media Library open.
        /// </summary>
        private async System.Threading.Tasks.Task<byte[]> ChooseBackgroundAsync(System.Windows.Forms.Button button)
        {
            // Installed backgrounds are offered first; when there are none, a picture is chosen from Media Library.
            IReadOnlyList<string> files;
            try
            {
                files = AnnouncementDeckCatalog.BackgroundPictures(null);
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogWarning("Slide backgrounds could not be listed.", ex);
                files = System.Array.Empty<string>();
            }
            if (files.Count > 0)
            {
                var captions = new List<string>(files.Count);
                foreach (string path in files)
                {
                    captions.Add(Path.GetFileName(path));
                }
                if (!PickCaption(captions, true, out int chosen))
                {
                    return null;
                }

                // A file that cannot be read is logged with its path and reason, and the user sees
                // one general message.
                if (!AnnouncementDeckPictures.TryReadFile(files[chosen], out byte[] image, out string reason))
                {
                    SimpleFileLogger.LogWarning("A slide background could not be read. " + files[chosen] + " " + reason, new InvalidDataException(reason));
                    OwnedDialog.ShowMessage(this, Strings.Get("Preview_PictureFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return null;
                }
                return image;
            }

            try
            {
                // This window and the calling button are passed to the library chooser.
                // `TryPicture` then accepts the item's own image data or a readable Photo file.
                MediaItem item = await MediaLibraryOpen.ChooseAsync(this, button);
                if (item == null)
                {
                    return null;
                }
                if (!TryPicture(item, out byte[] picture))
                {
                    OwnedDialog.ShowMessage(this, Strings.Get("Preview_NoBackgrounds"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return null;
                }
                return picture;
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogWarning("Media Library could not provide a slide background.", ex);
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_NoBackgrounds"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }
        }

        /// <summary>
        /// Null and empty results are both returned as null, which the Edit handler treats as no
        /// change.
        /// </summary>
        private async System.Threading.Tasks.Task<byte[]> ChoosePictureFile()
        {
            byte[] bytes = await MediaLibraryPicture.ChooseBytesAsync(this, null, false);
            return bytes == null || bytes.Length == 0 ? null : bytes;
        }

        /// <summary>
        /// Makes a 16:9 background from the user's description. A blank description, AI images
        /// turned off, or AI settings that cannot be read each stop with a message before anything
        /// is generated. The picture is written to a uniquely named temporary PNG and read back
        /// through `AnnouncementDeckPictures`. The file is deleted in `finally` whatever the
        /// outcome, and the wait cursor shows for the whole call.
        /// </summary>
        private async System.Threading.Tasks.Task<byte[]> GenerateBackgroundAsync(string description)
        {
            if (string.IsNullOrWhiteSpace(description))
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_NeedDescription"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }

            bool enabled;
            try
            {
                enabled = AiServices.ImagesEnabled();
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogWarning("AI Services could not be read for a slide background.", ex);
                enabled = false;
            }
            if (!enabled)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_AiOff"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }

            // The GUID in "N" format is 32 hex digits without hyphens, so each call gets its own
            // file name in the temp folder.
            string path = Path.Combine(Path.GetTempPath(), "LorleVel-announcement-ai-" + System.Guid.NewGuid().ToString("N") + ".png");
            UseWaitCursor = true;
            try
            {
                // The trimmed description is passed as argument {0} to the localized prompt text.
                string prompt = string.Format(CultureInfo.CurrentCulture, Strings.Get("Preview_AiPrompt"), description.Trim());
                // The picture is made in 16:9 so it fits the slide.
                using System.Drawing.Image image = await AiServices.GenerateImageAsync(prompt, path, "16:9", "standard");
                // Success needs both a returned image and the file on disk, because the bytes used
                // are read from that file.
                if (image == null || !File.Exists(path))
                {
                    SimpleFileLogger.LogWarning("Generate with AI did not return a slide background. " + path, new System.InvalidOperationException(prompt));
                    OwnedDialog.ShowMessage(this, Strings.Get("Preview_AiFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return null;
                }
                if (!AnnouncementDeckPictures.TryReadFile(path, out byte[] picture, out string failureReason))
                {
                    SimpleFileLogger.LogWarning("The generated slide background could not be read. " + path + " " + failureReason, new InvalidDataException(failureReason));
                    OwnedDialog.ShowMessage(this, Strings.Get("Preview_AiFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return null;
                }
                return picture;
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogWarning("Generate with AI could not make a slide background. " + path, ex);
                OwnedDialog.ShowMessage(this, Strings.Get("Preview_AiFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }
            finally
            {
                UseWaitCursor = false;
                // A file that cannot be deleted is only logged, so cleanup does not replace the
                // result already decided.
                try
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
                catch (System.Exception ex)
                {
                    SimpleFileLogger.LogWarning("A temporary slide picture could not be deleted. " + path, ex);
                }
            }
        }

        // Lets the user pick one caption from the list; false when nothing was chosen.
        private bool PickCaption(IReadOnlyList<string> captions, bool usePicture, out int index)
        {
            // `index` is -1 whenever false is returned, so callers must not use it in that case.
            index = -1;
            using var pick = new FormAnnouncementDeckPick(captions, usePicture);
            // An OK with no row selected counts as no choice.
            if (OwnedDialog.ShowDialogInFront(this, pick) != DialogResult.OK || pick.SelectedIndex < 0)
            {
                return false;
            }

            index = pick.SelectedIndex;
            return true;
        }

        /// <summary>
        /// Gets picture bytes from a Media Library item: its image data when present, otherwise the
        /// contents of a Photo item's stored file when it reads successfully and is not empty. A
        /// Photo whose file fails is logged with the reason, or with the path when there is no
        /// reason. Other kinds without image data return false silently. `picture` is an empty
        /// array whenever false is returned.
        /// </summary>
        private static bool TryPicture(MediaItem item, out byte[] picture)
        {
            picture = System.Array.Empty<byte>();
            if (item.ImageData != null && item.ImageData.Length > 0)
            {
                picture = item.ImageData;
                return true;
            }

            if (string.Equals(item.Kind, "Photo", System.StringComparison.Ordinal) && !string.IsNullOrWhiteSpace(item.StorageLocation))
            {
                if (AnnouncementDeckPictures.TryReadFile(item.StorageLocation, out picture, out string failureReason)
                    && picture.Length > 0)
                {
                    return true;
                }

                SimpleFileLogger.LogWarning("A Media Library item had no picture. " + item.StorageLocation + " " + failureReason,
                    new InvalidDataException(string.IsNullOrWhiteSpace(failureReason) ? item.StorageLocation : failureReason));
            }
            picture = System.Array.Empty<byte>();
            return false;
        }

        /// <summary>
        /// Disposed in `Dispose` only when it has been set.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Help, Close and Generate sit in the bottom bar and serve both modes; their widths feed
        /// both layout helpers.
        /// </summary>
        private PrineZo.UI.RockPillButton ButtonHelp;
        private PrineZo.UI.RockPillButton ButtonClose;
        private PrineZo.UI.RockPillButton ButtonGenerate;
        /// <summary>
        /// `ButtonUp` through `ButtonRemove` belong to the checklist and are hidden by
        /// `EnterDeckMode`.
        /// </summary>
        private PrineZo.UI.RockPillButton ButtonUp;
        private PrineZo.UI.RockPillButton ButtonDown;
        private PrineZo.UI.RockPillButton ButtonPicture;
        private PrineZo.UI.RockPillButton ButtonClear;
        private PrineZo.UI.RockPillButton ButtonAdd;
        private PrineZo.UI.RockPillButton ButtonRemove;
        /// <summary>
        /// The bottom bar also holds `ButtonSaveDeck`, so Save appears beside Generate in deck
        /// mode. `ArrangeDeck` returns early until this bar exists.
        /// </summary>
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private System.Windows.Forms.Label LabelSlides;
        private System.Windows.Forms.CheckedListBox CheckedListSlides;
        private System.Windows.Forms.Label LabelNote;
        /// <summary>
        /// Thumbnail of the selected checklist slide. Its images are created by `ShowSelectedThumb`
        /// and released in `OnFormClosed`.
        /// </summary>
        private System.Windows.Forms.PictureBox PictureSlide;
        /// <summary>
        /// The deck controls from here to `PictureDeck` start hidden and are shown only by
        /// `EnterDeckMode`.
        /// </summary>
        private PrineZo.UI.RockPillButton ButtonPrevious;
        private PrineZo.UI.RockPillButton ButtonNext;
        private PrineZo.UI.RockPillButton ButtonDeleteSlide;
        private PrineZo.UI.RockPillButton ButtonDuplicate;
        private PrineZo.UI.RockPillButton ButtonInsert;
        private PrineZo.UI.RockPillButton ButtonEditSlide;
        private PrineZo.UI.RockPillButton ButtonSaveDeck;
        private System.Windows.Forms.Label LabelCount;
        private System.Windows.Forms.Label LabelDeckNote;
        /// <summary>
        /// Shows the current deck page zoomed on black. `ShowDeckPage` replaces its image, and
        /// `OnFormClosed` releases it.
        /// </summary>
        private System.Windows.Forms.PictureBox PictureDeck;

        /// <summary>
        /// The images held by the picture boxes, and the deck session, are released in
        /// `OnFormClosed` rather than here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls for both modes: the deck controls are created hidden and the
        /// checklist is visible. Enter presses Generate and Esc presses Close, so both go through
        /// the same checks as clicking. The form is a fixed, top-most dialog, centred on its parent
        /// and scaled by DPI. At run time, `Arrange` or `ArrangeDeck` replaces the bounds of the
        /// laid-out controls set here.
        /// </summary>
        private void InitializeComponent()
        {
            ButtonHelp = new PrineZo.UI.RockPillButton();
            ButtonClose = new PrineZo.UI.RockPillButton();
            ButtonGenerate = new PrineZo.UI.RockPillButton();
            ButtonUp = new PrineZo.UI.RockPillButton();
            ButtonDown = new PrineZo.UI.RockPillButton();
            ButtonPicture = new PrineZo.UI.RockPillButton();
            ButtonClear = new PrineZo.UI.RockPillButton();
            ButtonAdd = new PrineZo.UI.RockPillButton();
            ButtonRemove = new PrineZo.UI.RockPillButton();
            ButtonPrevious = new PrineZo.UI.RockPillButton();
            ButtonNext = new PrineZo.UI.RockPillButton();
            ButtonDeleteSlide = new PrineZo.UI.RockPillButton();
            ButtonDuplicate = new PrineZo.UI.RockPillButton();
            ButtonInsert = new PrineZo.UI.RockPillButton();
            ButtonEditSlide = new PrineZo.UI.RockPillButton();
            ButtonSaveDeck = new PrineZo.UI.RockPillButton();
            LabelCount = new System.Windows.Forms.Label();
            LabelDeckNote = new System.Windows.Forms.Label();
            PictureDeck = new System.Windows.Forms.PictureBox();
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new System.Windows.Forms.Label();
            LabelPageTitle = new System.Windows.Forms.Label();
            PanelBody = new System.Windows.Forms.Panel();
            LabelSlides = new System.Windows.Forms.Label();
            CheckedListSlides = new System.Windows.Forms.CheckedListBox();
            LabelNote = new System.Windows.Forms.Label();
            PictureSlide = new System.Windows.Forms.PictureBox();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)PictureSlide).BeginInit();
            ((System.ComponentModel.ISupportInitialize)PictureDeck).BeginInit();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // ButtonHelp
            //
            ButtonHelp.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonHelp.ForeColor = PrineZo.UI.RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new System.Drawing.Point(796, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.CenterText = true;
            ButtonHelp.AccessibleName = Strings.Preview_ButtonHelp_AccessibleName;
            ButtonHelp.Size = new System.Drawing.Size(120, 48);
            ButtonHelp.TabIndex = 0;
            ButtonHelp.Text = Strings.Preview_ButtonHelp_Text;
            ButtonHelp.UseVisualStyleBackColor = false;
            ButtonHelp.Click += ButtonHelp_Click;
            //
            // ButtonClose
            //
            ButtonClose.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonClose.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonClose.IsLight = true;
            ButtonClose.Location = new System.Drawing.Point(928, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.CenterText = true;
            ButtonClose.Size = new System.Drawing.Size(160, 48);
            ButtonClose.TabIndex = 1;
            ButtonClose.Text = Strings.Preview_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += ButtonClose_Click;
            //
            // ButtonGenerate
            //
            ButtonGenerate.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonGenerate.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonGenerate.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonGenerate.IsPrimary = true;
            ButtonGenerate.Location = new System.Drawing.Point(584, 12);
            ButtonGenerate.Name = "ButtonGenerate";
            ButtonGenerate.CenterText = true;
            ButtonGenerate.Size = new System.Drawing.Size(200, 48);
            ButtonGenerate.TabIndex = 6;
            ButtonGenerate.Text = Strings.Preview_ButtonGenerate_Text;
            ButtonGenerate.UseVisualStyleBackColor = false;
            ButtonGenerate.Click += ButtonGenerate_Click;
            //
            // ButtonUp
            //
            ButtonUp.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonUp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonUp.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonUp.IsLight = true;
            ButtonUp.Location = new System.Drawing.Point(560, 56);
            ButtonUp.Name = "ButtonUp";
            ButtonUp.CenterText = true;
            ButtonUp.Size = new System.Drawing.Size(160, 48);
            ButtonUp.TabIndex = 2;
            ButtonUp.Text = Strings.Preview_ButtonUp_Text;
            ButtonUp.UseVisualStyleBackColor = false;
            ButtonUp.Click += ButtonUp_Click;
            //
            // ButtonDown
            //
            ButtonDown.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonDown.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonDown.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonDown.IsLight = true;
            ButtonDown.Location = new System.Drawing.Point(736, 56);
            ButtonDown.Name = "ButtonDown";
            ButtonDown.CenterText = true;
            ButtonDown.Size = new System.Drawing.Size(160, 48);
            ButtonDown.TabIndex = 3;
            ButtonDown.Text = Strings.Preview_ButtonDown_Text;
            ButtonDown.UseVisualStyleBackColor = false;
            ButtonDown.Click += ButtonDown_Click;
            //
            // ButtonPicture
            //
            ButtonPicture.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonPicture.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonPicture.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonPicture.IsLight = true;
            ButtonPicture.Location = new System.Drawing.Point(560, 116);
            ButtonPicture.Name = "ButtonPicture";
            ButtonPicture.CenterText = true;
            ButtonPicture.Size = new System.Drawing.Size(220, 48);
            ButtonPicture.TabIndex = 4;
            ButtonPicture.Text = Strings.Preview_ButtonPicture_Text;
            ButtonPicture.UseVisualStyleBackColor = false;
            ButtonPicture.Click += ButtonPicture_Click;
            //
            // ButtonClear
            //
            ButtonClear.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonClear.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonClear.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonClear.IsLight = true;
            ButtonClear.Location = new System.Drawing.Point(796, 116);
            ButtonClear.Name = "ButtonClear";
            ButtonClear.CenterText = true;
            ButtonClear.Size = new System.Drawing.Size(220, 48);
            ButtonClear.TabIndex = 5;
            ButtonClear.Text = Strings.Preview_ButtonClear_Text;
            ButtonClear.UseVisualStyleBackColor = false;
            ButtonClear.Click += ButtonClear_Click;
            //
            // ButtonAdd
            //
            ButtonAdd.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonAdd.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonAdd.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonAdd.IsLight = true;
            ButtonAdd.Location = new System.Drawing.Point(560, 176);
            ButtonAdd.Name = "ButtonAdd";
            ButtonAdd.CenterText = true;
            ButtonAdd.Size = new System.Drawing.Size(516, 48);
            ButtonAdd.TabIndex = 6;
            ButtonAdd.Text = Strings.Preview_ButtonAdd_Text;
            ButtonAdd.UseVisualStyleBackColor = false;
            ButtonAdd.Click += ButtonAdd_Click;
            //
            // ButtonRemove
            //
            ButtonRemove.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonRemove.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonRemove.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonRemove.IsLight = true;
            ButtonRemove.Location = new System.Drawing.Point(560, 236);
            ButtonRemove.Name = "ButtonRemove";
            ButtonRemove.CenterText = true;
            ButtonRemove.Size = new System.Drawing.Size(516, 48);
            ButtonRemove.TabIndex = 7;
            ButtonRemove.Text = Strings.Preview_ButtonRemove_Text;
            ButtonRemove.UseVisualStyleBackColor = false;
            ButtonRemove.Click += ButtonRemove_Click;
            //
            // ButtonPrevious
            //
            ButtonPrevious.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonPrevious.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonPrevious.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonPrevious.IsLight = true;
            ButtonPrevious.Location = new System.Drawing.Point(24, 400);
            ButtonPrevious.Name = "ButtonPrevious";
            ButtonPrevious.CenterText = true;
            ButtonPrevious.Size = new System.Drawing.Size(220, 48);
            ButtonPrevious.TabIndex = 10;
            ButtonPrevious.Text = Strings.Get("Preview_ButtonPrevious_Text");
            ButtonPrevious.UseVisualStyleBackColor = false;
            ButtonPrevious.Visible = false;
            ButtonPrevious.Click += ButtonPrevious_Click;
            //
            // ButtonNext
            //
            ButtonNext.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonNext.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonNext.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonNext.IsLight = true;
            ButtonNext.Location = new System.Drawing.Point(256, 400);
            ButtonNext.Name = "ButtonNext";
            ButtonNext.CenterText = true;
            ButtonNext.Size = new System.Drawing.Size(200, 48);
            ButtonNext.TabIndex = 11;
            ButtonNext.Text = Strings.Get("Preview_ButtonNext_Text");
            ButtonNext.UseVisualStyleBackColor = false;
            ButtonNext.Visible = false;
            ButtonNext.Click += ButtonNext_Click;
            //
            // ButtonDeleteSlide
            //
            ButtonDeleteSlide.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonDeleteSlide.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonDeleteSlide.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonDeleteSlide.IsLight = true;
            ButtonDeleteSlide.Location = new System.Drawing.Point(24, 456);
            ButtonDeleteSlide.Name = "ButtonDeleteSlide";
            ButtonDeleteSlide.CenterText = true;
            ButtonDeleteSlide.Size = new System.Drawing.Size(200, 48);
            ButtonDeleteSlide.TabIndex = 12;
            ButtonDeleteSlide.Text = Strings.Get("Preview_ButtonDelete_Text");
            ButtonDeleteSlide.UseVisualStyleBackColor = false;
            ButtonDeleteSlide.Visible = false;
            ButtonDeleteSlide.Click += ButtonDeleteSlide_Click;
            //
            // ButtonDuplicate
            //
            ButtonDuplicate.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonDuplicate.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonDuplicate.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonDuplicate.IsLight = true;
            ButtonDuplicate.Location = new System.Drawing.Point(236, 456);
            ButtonDuplicate.Name = "ButtonDuplicate";
            ButtonDuplicate.CenterText = true;
            ButtonDuplicate.Size = new System.Drawing.Size(220, 48);
            ButtonDuplicate.TabIndex = 13;
            ButtonDuplicate.Text = Strings.Get("Preview_ButtonDuplicate_Text");
            ButtonDuplicate.UseVisualStyleBackColor = false;
            ButtonDuplicate.Visible = false;
            ButtonDuplicate.Click += ButtonDuplicate_Click;
            //
            // ButtonInsert
            //
            ButtonInsert.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonInsert.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonInsert.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonInsert.IsLight = true;
            ButtonInsert.Location = new System.Drawing.Point(468, 456);
            ButtonInsert.Name = "ButtonInsert";
            ButtonInsert.CenterText = true;
            ButtonInsert.Size = new System.Drawing.Size(200, 48);
            ButtonInsert.TabIndex = 14;
            ButtonInsert.Text = Strings.Get("Preview_ButtonInsert_Text");
            ButtonInsert.UseVisualStyleBackColor = false;
            ButtonInsert.Visible = false;
            ButtonInsert.Click += ButtonInsert_Click;
            //
            // ButtonEditSlide
            //
            ButtonEditSlide.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonEditSlide.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonEditSlide.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonEditSlide.IsLight = true;
            ButtonEditSlide.Location = new System.Drawing.Point(680, 456);
            ButtonEditSlide.Name = "ButtonEditSlide";
            ButtonEditSlide.CenterText = true;
            ButtonEditSlide.Size = new System.Drawing.Size(160, 48);
            ButtonEditSlide.TabIndex = 15;
            ButtonEditSlide.Text = Strings.Get("Preview_ButtonEdit_Text");
            ButtonEditSlide.UseVisualStyleBackColor = false;
            ButtonEditSlide.Visible = false;
            ButtonEditSlide.Click += ButtonEditSlide_Click;
            //
            // ButtonSaveDeck
            //
            ButtonSaveDeck.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            ButtonSaveDeck.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonSaveDeck.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonSaveDeck.IsPrimary = true;
            ButtonSaveDeck.Location = new System.Drawing.Point(352, 12);
            ButtonSaveDeck.Name = "ButtonSaveDeck";
            ButtonSaveDeck.CenterText = true;
            ButtonSaveDeck.Size = new System.Drawing.Size(220, 48);
            ButtonSaveDeck.TabIndex = 16;
            ButtonSaveDeck.Text = Strings.Get("Preview_ButtonSave_Text");
            ButtonSaveDeck.UseVisualStyleBackColor = false;
            ButtonSaveDeck.Visible = false;
            ButtonSaveDeck.Click += ButtonSaveDeck_Click;
            //
            // LabelCount
            //
            LabelCount.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelCount.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelCount.Location = new System.Drawing.Point(24, 12);
            LabelCount.Name = "LabelCount";
            LabelCount.Size = new System.Drawing.Size(400, 36);
            LabelCount.TabIndex = 17;
            LabelCount.Text = Strings.Get("Preview_SlideCount");
            LabelCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            LabelCount.Visible = false;
            //
            // LabelDeckNote
            //
            LabelDeckNote.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelDeckNote.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelDeckNote.Location = new System.Drawing.Point(24, 48);
            LabelDeckNote.Name = "LabelDeckNote";
            LabelDeckNote.Size = new System.Drawing.Size(1000, 48);
            LabelDeckNote.TabIndex = 18;
            LabelDeckNote.Visible = false;
            //
            // PictureDeck
            //
            PictureDeck.BackColor = System.Drawing.Color.Black;
            PictureDeck.Location = new System.Drawing.Point(24, 100);
            PictureDeck.Name = "PictureDeck";
            PictureDeck.Size = new System.Drawing.Size(640, 360);
            PictureDeck.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            PictureDeck.TabIndex = 19;
            PictureDeck.TabStop = false;
            PictureDeck.Visible = false;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonSaveDeck);
            RockBottomBar.Controls.Add(ButtonGenerate);
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            RockBottomBar.Location = new System.Drawing.Point(0, 596);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new System.Drawing.Size(1100, 72);
            RockBottomBar.TabIndex = 1;
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new System.Drawing.Size(1100, 64);
            RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelBrand.Location = new System.Drawing.Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new System.Drawing.Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.Preview_LabelBrand_Text;
            LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new System.Drawing.Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new System.Drawing.Size(800, 36);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.Preview_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // PanelBody
            //
            PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            PanelBody.Controls.Add(PictureDeck);
            PanelBody.Controls.Add(LabelCount);
            PanelBody.Controls.Add(LabelDeckNote);
            PanelBody.Controls.Add(ButtonPrevious);
            PanelBody.Controls.Add(ButtonNext);
            PanelBody.Controls.Add(ButtonDeleteSlide);
            PanelBody.Controls.Add(ButtonDuplicate);
            PanelBody.Controls.Add(ButtonInsert);
            PanelBody.Controls.Add(ButtonEditSlide);
            PanelBody.Controls.Add(PictureSlide);
            PanelBody.Controls.Add(LabelSlides);
            PanelBody.Controls.Add(CheckedListSlides);
            PanelBody.Controls.Add(ButtonUp);
            PanelBody.Controls.Add(ButtonDown);
            PanelBody.Controls.Add(ButtonPicture);
            PanelBody.Controls.Add(ButtonClear);
            PanelBody.Controls.Add(ButtonAdd);
            PanelBody.Controls.Add(ButtonRemove);
            PanelBody.Controls.Add(LabelNote);
            PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            PanelBody.Location = new System.Drawing.Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new System.Drawing.Size(1100, 532);
            PanelBody.TabIndex = 2;
            //
            // LabelSlides
            //
            LabelSlides.Font = new System.Drawing.Font("Segoe UI", 14F);
            LabelSlides.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelSlides.Location = new System.Drawing.Point(24, 24);
            LabelSlides.Name = "LabelSlides";
            LabelSlides.Size = new System.Drawing.Size(500, 28);
            LabelSlides.TabIndex = 0;
            LabelSlides.Text = Strings.Preview_LabelSlides_Text;
            //
            // CheckedListSlides
            //
            CheckedListSlides.CheckOnClick = true;
            CheckedListSlides.Font = new System.Drawing.Font("Segoe UI", 14F);
            CheckedListSlides.IntegralHeight = false;
            CheckedListSlides.Location = new System.Drawing.Point(24, 56);
            CheckedListSlides.Name = "CheckedListSlides";
            CheckedListSlides.Size = new System.Drawing.Size(512, 340);
            CheckedListSlides.TabIndex = 1;
            CheckedListSlides.SelectedIndexChanged += CheckedListSlides_SelectedIndexChanged;
            //
            // LabelNote
            //
            LabelNote.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelNote.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelNote.Location = new System.Drawing.Point(24, 404);
            LabelNote.Name = "LabelNote";
            LabelNote.Size = new System.Drawing.Size(512, 120);
            LabelNote.TabIndex = 7;
            LabelNote.Text = Strings.Preview_Note;
            //
            // PictureSlide
            //
            PictureSlide.BackColor = System.Drawing.Color.Black;
            PictureSlide.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            PictureSlide.Location = new System.Drawing.Point(664, 296);
            PictureSlide.Name = "PictureSlide";
            PictureSlide.Size = new System.Drawing.Size(320, 180);
            PictureSlide.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            PictureSlide.TabIndex = 8;
            PictureSlide.TabStop = false;
            //
            // FormAnnouncementPreview
            //
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            AcceptButton = ButtonGenerate;
            BackColor = PrineZo.UI.RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new System.Drawing.Size(1100, 668);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormAnnouncementPreview";
            ShowIcon = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = Strings.Preview_Form_Text;
            TopMost = true;
            ActiveControl = CheckedListSlides;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)PictureSlide).EndInit();
            ((System.ComponentModel.ISupportInitialize)PictureDeck).EndInit();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
