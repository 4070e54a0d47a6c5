/*
 * Runs an editor window that lists the slides read from a live announcement session and shows the
 * planned reading behind the selected slide in labeled boxes. Selection is kept in step both ways.
 * Picking a list entry shows that slide and tells the session to select it, and the session's
 * SlideSelected event moves the list back under the _syncing guard. Every box edit goes through
 * FieldsChanged, which copies the matched reading, reads the typed values into the copy and swaps
 * it into _plan, so the plan keeps what was typed even before anything is written. Apply and
 * Regenerate call SaveSelected, which writes one slide through the session and returns an error
 * text rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// The announcements editor. It shows the slide that is selected in
    /// PowerPoint and keeps the two programs pointing at the same slide.
    /// Clicking a slide in the editor moves PowerPoint to it; moving to a
    /// slide in PowerPoint moves the list. Changes are written to that
    /// slide only.
    /// </summary>
    public class FormEditAnnouncements : Form
    {
        /// <summary>
        /// The session is where Reload reads slides from. SelectSlide, WriteSlide, AddBedInstall
        /// and DeleteNumber go back through it, and it raises SlideSelected, which the constructor
        /// subscribes to.
        /// </summary>
        private readonly AnnouncementLiveSession _session;
        /// <summary>
        /// The snapshot from the last Reload. List box entry i is built from _live[i] in the same
        /// loop, and Current relies on that one-to-one order.
        /// </summary>
        private readonly List<AnnouncementSeenSlide> _live = new List<AnnouncementSeenSlide>();

        // The reading the slides were built from. Each slide is matched
        // to its own reading by where it was made, so editing a picture
        // prompt changes that slide and no other.
        private readonly List<AnnouncementPlannedSlide> _plan;
        /// <summary>
        /// True while the form itself changes the list's items or selection. The selection handler
        /// then does not show the slide again or send the selection back to the session, which
        /// would otherwise bounce between ListSlides_SelectedIndexChanged and PowerPointSelected.
        /// </summary>
        private bool _syncing;
        /// <summary>
        /// True while the form fills boxes in code. TextChanged events raised by that fill are not
        /// host edits. Without this, loading a slide would run FieldsChanged and mark the prompt as
        /// hand-edited.
        /// </summary>
        private bool _showing;
        /// <summary>
        /// Whether the prompt box holds the host's own text. ReadTyped copies it into
        /// ImagePromptEdited. While it is false, FieldsChanged replaces the box with a fresh
        /// suggestion on every field change.
        /// </summary>
        private bool _promptEdited;

        /// <summary>
        /// Photo paths chosen ahead with the left and right photo buttons; empty means none chosen
        /// yet. They are not cleared after a bed slide is added, so the next add reuses them.
        /// </summary>
        private string _leftPhoto = string.Empty;
        private string _rightPhoto = string.Empty;

        /// <summary>
        /// The name pair shown in place of the first two field boxes for Deacon readings; it stays
        /// hidden for every other kind.
        /// </summary>
        private readonly PrineZo.CustomControls.PersonNameContactControl _deaconNames =
            new PrineZo.CustomControls.PersonNameContactControl();
        /// <summary>
        /// The scrolling panel that ParkLower builds and fills with everything below the four field
        /// rows.
        /// </summary>
        private readonly Panel _lower = new Panel();

        private System.ComponentModel.IContainer components;
        private ListBox ListSlides;
        private Label LabelKind;
        private Label LabelPrompt;
        /// <summary>
        /// The four generic caption and box pairs. Their captions come from LabelFor and their
        /// visibility from the slide kind and FieldCount.
        /// </summary>
        private Label LabelField1;
        private TextBox TextField1;
        private Label LabelField2;
        private TextBox TextField2;
        private Label LabelField3;
        private TextBox TextField3;
        private Label LabelField4;
        private TextBox TextField4;
        /// <summary>
        /// This box is captioned Nursery or Notes by ShowEditor and feeds the reading's Body.
        /// </summary>
        private Label LabelSchedule;
        private TextBox TextSchedule;
        private Label LabelDirections;
        private TextBox TextDirections;
        /// <summary>
        /// Shown only for Sermon and Event slides, together with the directions box and the refresh
        /// button.
        /// </summary>
        private Label LabelImagePrompt;
        private TextBox TextImagePrompt;
        private Button ButtonRefreshPrompt;
        private Button ButtonApply;
        private Button ButtonRegenerate;
        private Button ButtonAddBed;
        private Button ButtonRemove;
        private Button ButtonPhotoLeft;
        private Button ButtonPhotoRight;
        private Button ButtonMonthPicture;
        private Button ButtonClose;
        private Label LabelStatus;

        public FormEditAnnouncements(
            AnnouncementLiveSession session,
            AnnouncementWeekInput input,
            IReadOnlyList<AnnouncementPlannedSlide> plan)
        {
            _session = session;
            // The list is copied, so Add, Remove and Replace here leave the caller's list alone.
            // The planned slide objects are still shared, so the writes to ImagePrompt in
            // ShowEditor and to ImagePath in ButtonMonthPicture_Click change objects the caller
            // also holds.
            _plan = new List<AnnouncementPlannedSlide>(plan);
            // InitializeComponent must run first, because ParkLower moves controls that it
            // creates.
            InitializeComponent();
            ParkLower();
            PrineZo.UI.LorleVelToolTips.Attach(this);

            // The deacon reading uses the two separate name boxes of the
            // name-search control, read back as the two text slots.
            _deaconNames.PlaceNamesOnly(this, 540, 140, 600);
            _deaconNames.Visible = false;
            // Name edits take the same FieldsChanged path as the text boxes, so the plan and the
            // banner follow them.
            _deaconNames.NamesChanged += FieldsChanged;

            TextField1.TextChanged += FieldsChanged;
            TextField2.TextChanged += FieldsChanged;
            TextField3.TextChanged += FieldsChanged;
            TextField4.TextChanged += FieldsChanged;
            TextSchedule.TextChanged += FieldsChanged;
            TextDirections.TextChanged += FieldsChanged;
            // The prompt box has its own handler, which marks the prompt as hand-edited before
            // handing off to the common path.
            TextImagePrompt.TextChanged += PromptBoxChanged;

            // The localized captions replace the designer's default texts set in
            // InitializeComponent.
            LabelDirections.Text = Strings.Get("EditAnnouncements_Directions");
            LabelImagePrompt.Text = Strings.Get("EditAnnouncements_ImagePrompt");
            ButtonRefreshPrompt.Text = Strings.Get("EditAnnouncements_RefreshPrompt");
            Text = Strings.Get("EditAnnouncements_Title");
            ButtonApply.Text = Strings.Get("EditAnnouncements_Apply");
            ButtonRegenerate.Text = Strings.Get("EditAnnouncements_Regenerate");
            ButtonAddBed.Text = Strings.Get("EditAnnouncements_AddBed");
            ButtonRemove.Text = Strings.Get("EditAnnouncements_Remove");
            ButtonPhotoLeft.Text = Strings.Get("EditAnnouncements_LeftPhoto");
            ButtonPhotoRight.Text = Strings.Get("EditAnnouncements_RightPhoto");
            ButtonMonthPicture.Text = Strings.Get("EditAnnouncements_MonthPicture");
            ButtonClose.Text = Strings.Get("EditAnnouncements_Close");
            LabelStatus.Text = Strings.Get("EditAnnouncements_StatusReady");

            _session.SlideSelected += PowerPointSelected;
            // Tells the session the editor is gone when the window closes.
            FormClosed += delegate { _session.ReleaseForm(); };
            // Reload is called last, once all handlers are wired. Its final selection of entry 0
            // runs outside _syncing, so the first slide is shown and selected in the session as
            // soon as the form opens.
            Reload();
        }

        /// <summary>Re-read the slides PowerPoint currently has.</summary>
        private void Reload()
        {
            _live.Clear();
            // The whole snapshot is replaced; indexes into the old list mean nothing after this.
            _live.AddRange(_session.ReadSlides());

            // Clearing the items can change the selection and raise SelectedIndexChanged. The
            // guard keeps that from showing a slide or reselecting it in the session halfway
            // through the rebuild.
            _syncing = true;
            ListSlides.Items.Clear();
            foreach (var seen in _live)
            {
                // Entries read as number, dot, name. For example, slide 3 with a blank list name
                // and kind Sermon shows "3. Sermon". The number uses invariant culture, so the
                // text does not depend on the machine's locale.
                var name = AnnouncementSlideIdentity.ListName(seen);
                if (string.IsNullOrWhiteSpace(name))
                    name = seen.Kind.ToString();

                ListSlides.Items.Add(
                    seen.Number.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    + ". " + name);
            }
            _syncing = false;

            // With no slides the selection stays at -1, and the editor boxes keep whatever they
            // last showed.
            if (ListSlides.Items.Count > 0)
                ListSlides.SelectedIndex = 0;
        }

        private void ListSlides_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_syncing)
                return;

            var seen = Current();
            if (seen == null)
                return;

            // The boxes are filled before the session is told. If the session answers with
            // SlideSelected, PowerPointSelected finds this entry already selected and does not
            // refill them.
            ShowEditor(seen);
            _session.SelectSlide(seen.Number);
        }

        /// <summary>
        /// PowerPoint moved on its own, so move the list to match and show
        /// that slide if it was not already shown.
        /// </summary>
        private void PowerPointSelected(int number, int slideId)
        {
            // The event can still arrive after the window has closed; a disposed form cannot be
            // updated or invoked.
            if (IsDisposed)
                return;

            if (InvokeRequired)
            {
                // BeginInvoke re-runs this handler on the UI thread without waiting, so the thread
                // raising the event is not held up by the editor.
                BeginInvoke(new Action(() => PowerPointSelected(number, slideId)));
                return;
            }

            // The slide id is tried first, and only when it is positive. The number is the
            // fallback. For example, an id of 0, or an id not in the snapshot, falls through to
            // the number search.
            var found = -1;
            if (slideId > 0)
                for (var i = 0; i < _live.Count; i++)
                    if (_live[i].SlideId == slideId) { found = i; break; }

            if (found < 0)
                for (var i = 0; i < _live.Count; i++)
                    if (_live[i].Number == number) { found = i; break; }

            // A slide not in the current snapshot is ignored, and the list keeps its selection;
            // nothing re-reads the deck here.
            if (found < 0)
                return;

            // This is compared before the selection is changed; afterwards the two would always be
            // equal.
            var alreadyShown = ListSlides.SelectedIndex == found;
            _syncing = true;
            ListSlides.SelectedIndex = found;
            _syncing = false;

            // Refilling the boxes only on a real change avoids reloading them, and resetting the
            // prompt-edited flag, when the event is an echo of the form's own SelectSlide.
            if (!alreadyShown)
                ShowEditor(_live[found]);
        }

        /// <summary>Put one slide's words up for editing.</summary>
        private void ShowEditor(AnnouncementSeenSlide seen)
        {
            // The guard spans the whole fill, because every SetField and prompt assignment below
            // raises TextChanged.
            _showing = true;

            var planned = Match(seen);
            // With no matching reading, the kind comes from the slide itself, the field boxes come
            // up empty, and the schedule box shows the slide's current text.
            var kind = planned?.Kind ?? seen.Kind;

            var listName = AnnouncementSlideIdentity.ListName(seen);
            LabelKind.Text = string.IsNullOrWhiteSpace(listName)
                ? kind.ToString()
                : listName;

            // This is true only when a reading matched and still lacks something. That is why
            // planned.PromptKey can be read without a null check on the next line.
            var needsPrompt = planned?.Prompt == true;
            LabelPrompt.Text = needsPrompt ? Strings.Get(planned.PromptKey) : string.Empty;
            // Amber marks a missing item, the same color the status label starts with in the
            // designer.
            LabelPrompt.BackColor = needsPrompt
                ? System.Drawing.Color.FromArgb(255, 210, 63)
                : System.Drawing.Color.White;
            LabelPrompt.ForeColor = System.Drawing.Color.Black;
            LabelStatus.Text = needsPrompt
                ? Strings.Get("EditAnnouncements_StatusMissing")
                : Strings.Get("EditAnnouncements_StatusReady");

            // Deacon readings are edited in the two separate name boxes
            // instead of the generic fields.
            var deacon = kind == AnnouncementSlideKind.Deacon;

            // SuppressLookup is held only while the names are filled in from the reading.
            // HideMatches then clears anything left open from the previous slide before the
            // control is shown or hidden.
            _deaconNames.SuppressLookup = true;
            if (deacon && planned != null)
            {
                _deaconNames.FirstName = planned.Field1;
                _deaconNames.LastName = planned.Field2;
            }
            else
            {
                // Any non-Deacon slide, or a Deacon slide with no reading, leaves the name boxes
                // empty, so ReadTyped never picks up names from a previous slide.
                _deaconNames.FirstName = string.Empty;
                _deaconNames.LastName = string.Empty;
            }

            _deaconNames.HideMatches();
            _deaconNames.Visible = deacon;
            _deaconNames.SuppressLookup = false;

            // For Deacon, fields 1 and 2 are hidden in favor of the name boxes, and fields 3 and 4
            // follow FieldCount, which is 2, so no generic box shows. A Sermon (count 4) shows all
            // four fields; an Event (count 2) shows fields 1 and 2.
            SetField(LabelField1, TextField1, !deacon,
                LabelFor(kind, 1), planned?.Field1);
            SetField(LabelField2, TextField2, !deacon && FieldCount(kind) >= 2,
                LabelFor(kind, 2), planned?.Field2);
            SetField(LabelField3, TextField3, FieldCount(kind) >= 3,
                LabelFor(kind, 3), planned?.Field3);
            SetField(LabelField4, TextField4, FieldCount(kind) >= 4,
                LabelFor(kind, 4), planned?.Field4);

            // Only these three kinds edit free text; ReadTyped copies it into Body only while the
            // box is visible.
            var hasSchedule = kind == AnnouncementSlideKind.Nursery
                || kind == AnnouncementSlideKind.BedInstall
                || kind == AnnouncementSlideKind.Weekly;

            LabelSchedule.Visible = hasSchedule;
            TextSchedule.Visible = hasSchedule;
            LabelSchedule.Text = Strings.Get(kind == AnnouncementSlideKind.Nursery
                ? "EditAnnouncements_Nursery"
                : "EditAnnouncements_Notes");
            // Which text fills the box: the slide's own text when there is no reading, the
            // reading's Prefill when it is still missing something and has one, and otherwise its
            // Body. For example, an incomplete Nursery reading with a non-empty Prefill shows the
            // Prefill.
            TextSchedule.Text = planned == null
                ? seen.Text
                : planned.Prompt && planned.Prefill.Length > 0
                    ? planned.Prefill
                    : planned.Body;

            // These kinds build or rebuild their slide content. Apply is captioned Generate for
            // them and Save otherwise, and only these kinds see Regenerate.
            var generating = kind == AnnouncementSlideKind.Sermon
                || kind == AnnouncementSlideKind.Deacon
                || kind == AnnouncementSlideKind.Event;
            ButtonApply.Text = Strings.Get(generating
                ? "EditAnnouncements_Generate"
                : "EditAnnouncements_Save");
            ButtonRegenerate.Visible = generating;

            var showArt = kind == AnnouncementSlideKind.Sermon
                || kind == AnnouncementSlideKind.Event;

            LabelDirections.Visible = showArt;
            TextDirections.Visible = showArt;
            // The directions box is filled even when hidden. ReadTyped reads it only while
            // visible, so hidden text is never written back.
            TextDirections.Text = planned?.Directions ?? string.Empty;
            if (showArt)
            {
                LabelDirections.BringToFront();
                TextDirections.BringToFront();
            }
            // The layout is placed before the prompt controls are brought forward and filled.
            // PlaceLower also sets their visibility to match showArt.
            PlaceLower(showArt, hasSchedule);

            if (showArt)
            {
                LabelImagePrompt.BringToFront();
                TextImagePrompt.BringToFront();
                ButtonRefreshPrompt.BringToFront();

                // A hand-edited prompt is restored word for word. Otherwise a fresh suggestion is
                // built from the reading and stored, trimmed, in the shared reading, so the
                // reading's prompt matches the box without an Apply.
                if (planned?.ImagePromptEdited == true)
                {
                    _promptEdited = true;
                    TextImagePrompt.Text = planned.ImagePrompt;
                }
                else
                {
                    _promptEdited = false;
                    TextImagePrompt.Text = AnnouncementGrokArt.SuggestedPrompt(planned);
                    if (planned != null)
                        planned.ImagePrompt = TextImagePrompt.Text.Trim();
                }
            }
            else
            {
                // Slides without art reset the flag and empty the box. The box is hidden, so
                // ReadTyped leaves the reading's prompt alone.
                _promptEdited = false;
                TextImagePrompt.Text = string.Empty;
            }
            // These are the same two kinds that ButtonRemove_Click accepts.
            ButtonRemove.Visible = kind == AnnouncementSlideKind.Event
                || kind == AnnouncementSlideKind.BedInstall;

            var isBed = kind == AnnouncementSlideKind.BedInstall;
            ButtonPhotoLeft.Visible = isBed;
            ButtonPhotoRight.Visible = isBed;

            // Welcome is the one kind whose completeness rests on ImagePath, which only this
            // button sets.
            ButtonMonthPicture.Visible = kind == AnnouncementSlideKind.Welcome;

            // From here on, box changes count as host edits.
            _showing = false;
        }

        private async void ButtonApply_Click(object sender, EventArgs e)
        {
            var seen = Current();
            var planned = seen == null ? null : Match(seen);
            if (seen == null || planned == null)
                return;

            // The save works on a copy, so the plan entry is swapped only once the write has been
            // attempted.
            var updated = Copy(planned);
            ReadTyped(updated);
            // A picture is composed only when the reading is complete, the kind is Sermon or
            // Event, and the slide is not updated in place. For example, a Sermon with no speaker
            // has Prompt true, so ComposeImage is false and no progress dialog appears.
            updated.ComposeImage = updated.Prompt == false &&
                (updated.Kind == AnnouncementSlideKind.Sermon || updated.Kind == AnnouncementSlideKind.Event) &&
                !updated.UpdateInPlace;
            // Deacon slides are always text-only in-place updates, whatever flags the reading
            // carried.
            if (updated.Kind == AnnouncementSlideKind.Deacon)
            {
                updated.ComposeImage = false;
                updated.UpdateInPlace = true;
            }

            // The progress dialog appears only when a picture is to be composed.
            var error = await SaveSelected(seen, updated, updated.ComposeImage);

            // Keep the reading even if the picture could not be built, so
            // the next visit shows the words the host typed rather than
            // starting the slide over. The status line then says what to
            // do; the host edits the prompt and tries again.
            Replace(planned, updated);

            // An empty text means success. Any text is the failure message from the write or from
            // an exception.
            if (error.Length > 0)
            {
                ShowPictureFailure(error);
                return;
            }

            // A slide that still lacks something keeps the missing status and the amber banner,
            // even after a successful write.
            LabelStatus.Text = updated.Prompt
                ? Strings.Get("EditAnnouncements_StatusMissing")
                : Strings.Get("EditAnnouncements_StatusSaved");
            LabelPrompt.Text = updated.Prompt ? Strings.Get(updated.PromptKey) : string.Empty;
            LabelPrompt.BackColor = updated.Prompt
                ? System.Drawing.Color.FromArgb(255, 210, 63)
                : System.Drawing.Color.White;
        }

        /// <summary>
        /// Build this slide's artwork again and put it in the same place
        /// in the deck, for example after correcting a speaker's name.
        /// </summary>
        private async void ButtonRegenerate_Click(object sender, EventArgs e)
        {
            var seen = Current();
            var planned = seen == null ? null : Match(seen);
            if (seen == null || planned == null)
                return;

            var updated = Copy(planned);
            ReadTyped(updated);
            // Unlike Apply, any non-Deacon kind not updated in place composes a picture here,
            // without the Sermon or Event check; the button is shown only for Sermon, Deacon and
            // Event.
            updated.ComposeImage = updated.Kind != AnnouncementSlideKind.Deacon && !updated.UpdateInPlace;
            if (updated.Kind == AnnouncementSlideKind.Deacon)
            {
                updated.ComposeImage = false;
                updated.UpdateInPlace = true;
            }

            // An incomplete reading stops here with nothing written and the copy dropped. The
            // typed values are already in the plan through FieldsChanged.
            if (updated.Prompt)
            {
                LabelStatus.Text = Strings.Get("EditAnnouncements_StatusMissing");
                return;
            }

            // The progress dialog always shows here. Its text is MakingPicture when composing and
            // SavingSlide otherwise, for example for Deacon.
            var error = await SaveSelected(seen, updated, true);
            if (error.Length > 0)
            {
                ShowPictureFailure(error);
                return;
            }

            LabelStatus.Text = Strings.Get("EditAnnouncements_StatusSaved");
        }

        /// <summary>
        /// Returns the error text, empty on success. Write failures come back as text instead of
        /// exceptions, and both save buttons are disabled for the whole call and re-enabled in
        /// finally.
        /// </summary>
        private async System.Threading.Tasks.Task<string> SaveSelected(
            AnnouncementSeenSlide seen, AnnouncementPlannedSlide updated, bool picture)
        {
            Form pictureProgress = null;

            if (picture)
            {
                var working = updated.ComposeImage
                    ? "AnnouncementProgress_MakingPicture"
                    : "AnnouncementProgress_SavingSlide";
                LabelStatus.Text = Strings.Get(working);
                // The label is painted right away, because the write that follows keeps the window
                // busy.
                LabelStatus.Refresh();

                var dialog = new Forms.FormAnnouncementProgress();
                pictureProgress = dialog;
                // The dialog starts at 30 percent; ReportPictureStep later moves it to 55 or 90.
                dialog.Report(Strings.Get(working), 30);
                dialog.HoldInFront();
                OwnedDialog.ShowOwnedInFront(this, dialog);
                dialog.Refresh();
                // Yield gives the message loop a turn with the dialog open before the write
                // begins.
                await System.Threading.Tasks.Task.Yield();
            }

            // With both buttons off, a second click cannot start another write while this one is
            // awaited; async void handlers would otherwise overlap.
            ButtonApply.Enabled = false;
            ButtonRegenerate.Enabled = false;
            UseWaitCursor = picture;

            try
            {
                // Progress keys are passed on only when a dialog exists. A null Error counts as
                // success.
                var result = await _session.WriteSlide(seen.Number, updated, seen.SlideId,
                    picture ? key => ReportPictureStep(pictureProgress, key) : (Action<string>)null);
                return result.Error ?? string.Empty;
            }
            catch (Exception ex)
            {
                // The failure is shown on the status line rather than as
                // an exception.
                SimpleFileLogger.LogWarning(
                    "The announcements slide could not be written. " + ex.Message, null);
                // The exception's message goes back through the same return path as a reported
                // error, so callers treat both alike.
                return ex.Message;
            }
            finally
            {
                // The dialog may already be closed and disposed, so it is closed only if still
                // alive.
                if (pictureProgress != null && !pictureProgress.IsDisposed)
                    pictureProgress.Close();

                ButtonApply.Enabled = true;
                ButtonRegenerate.Enabled = true;
                UseWaitCursor = false;
            }
        }

        private static void ReportPictureStep(Form progress, string key)
        {
            // The pattern test covers both a null progress form, when no picture was made, and a
            // dialog closed before the step arrived.
            if (!(progress is Forms.FormAnnouncementProgress dialog) || dialog.IsDisposed)
                return;

            // SavingSlide maps to 90 and any other step key to 55, on top of the starting 30.
            var percent = key == "AnnouncementProgress_SavingSlide" ? 90 : 55;
            dialog.Report(Strings.Get(key), percent);
        }

        private void ShowPictureFailure(string error)
        {
            var detail = error.Trim();
            // The detail is capped at 180 characters. For example, a 250-character message shows
            // its first 180 in the {0} slot of the localized text.
            if (detail.Length > 180)
                detail = detail.Substring(0, 180);

            LabelStatus.Text = Strings.Get("EditAnnouncements_StatusPictureFailed")
                .Replace("{0}", detail);
            LabelStatus.Refresh();

            // Brings the editor forward again after the progress dialog; an
            // InvalidOperationException from that is ignored.
            try { Activate(); } catch (InvalidOperationException) { }
        }

        private void ButtonAddBed_Click(object sender, EventArgs e)
        {
            var left = _leftPhoto;
            var right = _rightPhoto;
            // A photo not chosen ahead is asked for now, and short-circuiting stops at the first
            // cancel. For example, with left chosen and right not, one file dialog opens. Paths
            // picked here are used only for this add and not kept.
            if ((left.Length == 0 && !TryPhoto(out left)) ||
                (right.Length == 0 && !TryPhoto(out right)))
            {
                LabelStatus.Text = Strings.Get("EditAnnouncements_BedNeedPhotos");
                return;
            }

            // A number of 0 or less means the session did not add the slide, and the missing-item
            // status is shown.
            var number = _session.AddBedInstall(left, right);
            if (number <= 0)
            {
                LabelStatus.Text = Strings.Get("EditAnnouncements_StatusMissing");
                return;
            }

            // The new reading carries the deck number the session returned, so Match can pair it
            // with the new slide after Reload.
            _plan.Add(new AnnouncementPlannedSlide
            {
                Kind = AnnouncementSlideKind.BedInstall,
                SourceNumber = number,
                Title = "Bed Installs",
                TitleFont = 44f,
                DetailFont = 28f,
            });

            // Reload selects the first slide, not the one just added.
            Reload();
            LabelStatus.Text = Strings.Get("EditAnnouncements_StatusSaved");
        }

        private void ButtonRemove_Click(object sender, EventArgs e)
        {
            var seen = Current();
            if (seen == null)
                return;

            var planned = Match(seen);
            // The kind is checked again here even though the button is hidden for other kinds.
            if (planned == null || (planned.Kind != AnnouncementSlideKind.Event &&
                                   planned.Kind != AnnouncementSlideKind.BedInstall))
                return;

            // The order matters. The reading leaves the plan, the slide leaves the deck, and the
            // remaining readings are handed the deleted number before Reload re-reads the deck and
            // Match pairs slides again.
            _plan.Remove(planned);
            _session.DeleteNumber(seen.Number);

            AnnouncementSlideNumbers.AfterDelete(_plan, seen.Number);

            Reload();
        }

        private void ButtonPhotoLeft_Click(object sender, EventArgs e)
        {
            string path;
            if (TryPhoto(out path))
            {
                // The path is kept for the next bed add; nothing is written to the deck yet.
                _leftPhoto = path;
                LabelStatus.Text = Strings.Get("EditAnnouncements_LeftReady");
            }
        }

        private void ButtonPhotoRight_Click(object sender, EventArgs e)
        {
            string path;
            if (TryPhoto(out path))
            {
                _rightPhoto = path;
                LabelStatus.Text = Strings.Get("EditAnnouncements_RightReady");
            }
        }

        private void ButtonMonthPicture_Click(object sender, EventArgs e)
        {
            var seen = Current();
            var planned = seen == null ? null : Match(seen);
            string path;

            // Only a Welcome reading takes a month picture, and a cancelled file dialog changes
            // nothing.
            if (planned == null || planned.Kind != AnnouncementSlideKind.Welcome ||
                !TryPhoto(out path))
                return;

            // The shared reading is changed directly, with no copy. Clearing Prompt matches
            // StillMissing, where Welcome needs only ImagePath, and the deck is not changed until
            // Apply.
            planned.ImagePath = path;
            planned.Prompt = false;
            LabelPrompt.Text = string.Empty;
            LabelPrompt.BackColor = System.Drawing.Color.White;
            LabelStatus.Text = Strings.Get("EditAnnouncements_MonthReady");
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private bool TryPhoto(out string path)
        {
            path = string.Empty;
            // The using block disposes the dialog on every path. CheckFileExists makes the dialog
            // refuse names of files that do not exist.
            using (var dialog = new OpenFileDialog
            {
                Filter = "Pictures (*.png;*.jpg;*.jpeg)|*.png;*.jpg;*.jpeg",
                CheckFileExists = true,
            })
            {
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                    return false;

                // On cancel or an empty name, the result is false with path left empty.
                path = dialog.FileName ?? string.Empty;
                return path.Length > 0;
            }
        }

        /// <summary>The slide whose words are on screen right now.</summary>
        private AnnouncementSeenSlide Current()
        {
            // This guards both the -1 of no selection and an index past the snapshot.
            if (ListSlides.SelectedIndex < 0 || ListSlides.SelectedIndex >= _live.Count)
                return null;

            return _live[ListSlides.SelectedIndex];
        }

        /// <summary>
        /// Find the reading behind a slide the editor is showing. Matching
        /// by where the slide was made keeps edits landing on the right
        /// slide when two slides share a kind.
        /// </summary>
        private AnnouncementPlannedSlide Match(AnnouncementSeenSlide seen)
        {
            // Returns null when no reading pairs with the slide; every caller checks for that.
            return AnnouncementSlideMatch.Find(_plan, seen);
        }

        /// <summary>
        /// Put the updated reading back in place of the one a slide came
        /// from, so the next visit shows what the host typed.
        /// </summary>
        private void Replace(AnnouncementPlannedSlide previous, AnnouncementPlannedSlide updated)
        {
            // If the old reading is no longer in the plan, for example after a removal, the update
            // is dropped without notice.
            var index = _plan.IndexOf(previous);
            if (index >= 0)
                _plan[index] = updated;
        }

        /// <summary>
        /// A field-by-field copy. Every edit replaces the plan entry with a copy, so a property
        /// added to the reading but not here would be lost on the first keystroke.
        /// </summary>
        private static AnnouncementPlannedSlide Copy(AnnouncementPlannedSlide source)
        {
            return new AnnouncementPlannedSlide
            {
                Kind = source.Kind,
                SourceNumber = source.SourceNumber,
                Title = source.Title,
                Body = source.Body,
                Field1 = source.Field1,
                Field2 = source.Field2,
                Field3 = source.Field3,
                Field4 = source.Field4,
                Prefill = source.Prefill,
                Prompt = source.Prompt,
                PromptKey = source.PromptKey,
                TitleFont = source.TitleFont,
                DetailFont = source.DetailFont,
                ComposeImage = source.ComposeImage,
                ImagePath = source.ImagePath,
                When = source.When,
                Directions = source.Directions,
                ImagePrompt = source.ImagePrompt,
                ImagePromptEdited = source.ImagePromptEdited,
                EventId = source.EventId,
                UpdateInPlace = source.UpdateInPlace,
                Hidden = source.Hidden,
            };
        }

        private void ReadTyped(AnnouncementPlannedSlide updated)
        {
            if (updated.Kind == AnnouncementSlideKind.Deacon)
            {
                // For a Deacon reading, Body is the two names joined. For example, first "Ann" and
                // last "" give "Ann". Fields 3 and 4 keep the copied values.
                updated.Field1 = _deaconNames.FirstName.Trim();
                updated.Field2 = _deaconNames.LastName.Trim();
                updated.Body = (updated.Field1 + " " + updated.Field2).Trim();
            }
            else
            {
                updated.Field1 = TextField1.Text.Trim();
                updated.Field2 = TextField2.Text.Trim();
                updated.Field3 = TextField3.Text.Trim();
                updated.Field4 = TextField4.Text.Trim();
                // Body comes only from a visible schedule box, so kinds without one keep their
                // Body.
                if (TextSchedule.Visible)
                    updated.Body = TextSchedule.Text.Trim();
            }

            // The Sermon date is normalized on every read. The stored Field4 can therefore differ
            // from what the box shows, since FieldsChanged does not write it back.
            if (updated.Kind == AnnouncementSlideKind.Sermon)
                updated.Field4 = AnnouncementSlidePhrases.MonthDayYear(updated.Field4);

            if (TextDirections.Visible)
                updated.Directions = TextDirections.Text.Trim();

            if (TextImagePrompt.Visible)
            {
                // The box holds the prompt the picture would be built from.
                // An edit made in the box is kept through later field changes.
                updated.ImagePrompt = TextImagePrompt.Text.Trim();
                updated.ImagePromptEdited = _promptEdited;
            }

            // Completeness is worked out last, after every field has been read.
            updated.Prompt = StillMissing(updated);
        }

        /// <summary>
        /// The host typed in the prompt box, so their prompt is kept
        /// through later field changes until they ask for the suggested
        /// text again.
        /// </summary>
        private void PromptBoxChanged(object sender, EventArgs e)
        {
            if (_showing || _syncing)
                return;

            // The flag is set before the common path, so ReadTyped copies it into the reading and
            // FieldsChanged then leaves the typed prompt alone.
            _promptEdited = true;
            FieldsChanged(sender, e);
        }

        private void ButtonRefreshPrompt_Click(object sender, EventArgs e)
        {
            var seen = Current();
            var planned = seen == null ? null : Match(seen);
            // This works only while the prompt box is shown, that is, on Sermon and Event slides.
            if (planned == null || !TextImagePrompt.Visible)
                return;

            // The flag is cleared and the suggestion is built from the values now typed. It is
            // written into the box under _showing, so PromptBoxChanged does not mark it as
            // hand-edited again.
            _promptEdited = false;
            var updated = Copy(planned);
            ReadTyped(updated);
            updated.ImagePromptEdited = false;

            var suggested = AnnouncementGrokArt.SuggestedPrompt(updated);
            _showing = true;
            TextImagePrompt.Text = suggested;
            _showing = false;
            updated.ImagePrompt = suggested.Trim();
            Replace(planned, updated);
        }

        /// <summary>
        /// Move the boxes and buttons below the fields into one scrolling
        /// panel.
        /// </summary>
        private void ParkLower()
        {
            // Everything below the fields sits in one inner panel that
            // grows with the window, and scrolls when its boxes do not fit.
            _lower.Name = "PanelLower";
            // y 296 sits just below the field 4 row, whose box ends at 293. A height of 384 ends
            // the panel at 680, above the status line at 688.
            _lower.Location = new System.Drawing.Point(300, 296);
            _lower.Size = new System.Drawing.Size(868, 384);
            _lower.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
            _lower.AutoScroll = true;
            _lower.BackColor = System.Drawing.Color.White;
            // Adding the panel to the form and bringing it forward keeps it above the designer
            // controls it overlaps.
            Controls.Add(_lower);
            _lower.BringToFront();

            // The status line stays at the bottom and the list stretches with the window, while
            // the panel fills the space between.
            LabelStatus.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            ListSlides.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom;

            // Let the window grow no larger than the screen's working area.
            var working = Screen.PrimaryScreen?.WorkingArea ?? System.Drawing.Rectangle.Empty;
            // The window is capped at the working area only when that area is plausible (wider
            // than 400 and taller than 300). With no primary screen the area is empty and no cap
            // is set.
            if (working.Width > 400 && working.Height > 300)
                MaximumSize = working.Size;

            foreach (var control in new Control[]
            {
                LabelSchedule, TextSchedule, LabelDirections, TextDirections,
                LabelImagePrompt, TextImagePrompt, ButtonRefreshPrompt,
                ButtonApply, ButtonRegenerate, ButtonAddBed, ButtonRemove,
                ButtonPhotoLeft, ButtonPhotoRight, ButtonClose, ButtonMonthPicture,
            })
                _lower.Controls.Add(control);

            PrineZo.UI.LorleVelToolTips.Set(_lower, "EditAnnouncements_PanelLower_ToolTip", false);
        }

        private void PlaceLower(bool directions, bool schedule)
        {
            // The panel must not be scrolled from a previous slide, or
            // its own layout check will believe nothing fits.
            _lower.AutoScrollPosition = new System.Drawing.Point(0, 0);

            // Image prompt controls follow the directions flag, which ShowEditor sets only for
            // Sermon and Event.
            LabelImagePrompt.Visible = directions;
            TextImagePrompt.Visible = directions;
            ButtonRefreshPrompt.Visible = directions;

            if (!directions)
            {
                // Hidden art controls are parked at the panel's corner, so they cannot stretch the
                // panel's scroll area.
                LabelDirections.Location = new System.Drawing.Point(8, 8);
                TextDirections.Location = new System.Drawing.Point(8, 8);
                LabelImagePrompt.Location = new System.Drawing.Point(8, 8);
                TextImagePrompt.Location = new System.Drawing.Point(8, 8);
                ButtonRefreshPrompt.Location = new System.Drawing.Point(8, 8);
                if (!schedule)
                {
                    LabelSchedule.Location = new System.Drawing.Point(8, 8);
                    TextSchedule.Location = new System.Drawing.Point(8, 8);
                }
                if (schedule)
                {
                    // The schedule box gets the full 150 rows when no art boxes compete for space.
                    LabelSchedule.Location = new System.Drawing.Point(8, 8);
                    TextSchedule.Location = new System.Drawing.Point(8, 36);
                    TextSchedule.Size = new System.Drawing.Size(840, 150);
                }
                ButtonApply.Location = new System.Drawing.Point(8, 200);
                ButtonRegenerate.Location = new System.Drawing.Point(210, 200);
                ButtonAddBed.Location = new System.Drawing.Point(432, 200);
                ButtonRemove.Location = new System.Drawing.Point(8, 254);
                ButtonPhotoLeft.Location = new System.Drawing.Point(210, 254);
                ButtonPhotoRight.Location = new System.Drawing.Point(422, 254);
                ButtonClose.Location = new System.Drawing.Point(634, 254);
                ButtonMonthPicture.Location = new System.Drawing.Point(8, 308);
                // The button rows at 200, 254 and 308 fit the panel's 384 rows, so scrolling is
                // switched off.
                _lower.AutoScrollMinSize = System.Drawing.Size.Empty;
                _lower.AutoScrollPosition = new System.Drawing.Point(0, 0);
                return;
            }

            // Lay the boxes out one below the next, top to bottom, so a
            // wrapped sentence pushes the rest down rather than
            // overlapping them.
            var y = 0;
            LabelDirections.Location = new System.Drawing.Point(8, y);
            TextDirections.Location = new System.Drawing.Point(8, y + 28);
            TextDirections.Size = new System.Drawing.Size(840, 72);
            y = TextDirections.Bottom + 8;

            if (schedule)
            {
                LabelSchedule.Location = new System.Drawing.Point(8, y);
                TextSchedule.Location = new System.Drawing.Point(8, y + 28);
                TextSchedule.Size = new System.Drawing.Size(840, 56);
                y = TextSchedule.Bottom + 8;
            }

            LabelImagePrompt.Location = new System.Drawing.Point(8, y);
            TextImagePrompt.Location = new System.Drawing.Point(8, y + 28);
            TextImagePrompt.Size = new System.Drawing.Size(840, 160);
            y = TextImagePrompt.Bottom + 8;

            ButtonRefreshPrompt.Location = new System.Drawing.Point(8, y);

            var buttonTop = ButtonRefreshPrompt.Bottom + 12;
            ButtonApply.Location = new System.Drawing.Point(8, buttonTop);
            ButtonRegenerate.Location = new System.Drawing.Point(210, buttonTop);
            ButtonAddBed.Location = new System.Drawing.Point(432, buttonTop);

            var secondRow = buttonTop + 54;
            ButtonRemove.Location = new System.Drawing.Point(8, secondRow);
            ButtonPhotoLeft.Location = new System.Drawing.Point(210, secondRow);
            ButtonPhotoRight.Location = new System.Drawing.Point(422, secondRow);
            ButtonClose.Location = new System.Drawing.Point(634, secondRow);
            ButtonMonthPicture.Location = new System.Drawing.Point(8, secondRow + 54);

            var bottom = ButtonMonthPicture.Bottom + 12;
            // Only a height is set, so the panel scrolls down and never sideways. At 612 against a
            // 384-row panel, it scrolls.
            _lower.AutoScrollMinSize = bottom > _lower.ClientSize.Height
                ? new System.Drawing.Size(0, bottom)
                : System.Drawing.Size.Empty;
            // Scrolled back to the top again after the minimum size changes, so a new slide always
            // opens at its first box.
            _lower.AutoScrollPosition = new System.Drawing.Point(0, 0);
        }

        /// <summary>
        /// Keep the reading current as the host edits the boxes, and update
        /// the prompt line, so clearing a required text returns the banner.
        /// </summary>
        private void FieldsChanged(object sender, EventArgs e)
        {
            if (_showing || _syncing)
                return;

            // Edits go to the slide selected in the list, so a change arriving with nothing
            // selected, or with no matching reading, is ignored.
            var seen = Current();
            var planned = seen == null ? null : Match(seen);
            if (planned == null)
                return;

            var updated = Copy(planned);
            ReadTyped(updated);

            // The suggestion follows the fields only while the host has not typed their own
            // prompt.
            if (TextImagePrompt.Visible && !updated.ImagePromptEdited)
            {
                var suggested = AnnouncementGrokArt.SuggestedPrompt(updated);
                // The guard keeps this assignment from raising PromptBoxChanged and marking the
                // prompt as hand-edited.
                _showing = true;
                TextImagePrompt.Text = suggested;
                _showing = false;
                updated.ImagePrompt = suggested.Trim();
            }

            // The plan now holds what was typed, so leaving the slide and coming back shows it,
            // and Apply starts from it.
            Replace(planned, updated);

            LabelPrompt.Text = updated.Prompt ? Strings.Get(updated.PromptKey) : string.Empty;
            LabelPrompt.BackColor = updated.Prompt
                ? System.Drawing.Color.FromArgb(255, 210, 63)
                : System.Drawing.Color.White;
            LabelPrompt.ForeColor = System.Drawing.Color.Black;
            LabelStatus.Text = updated.Prompt
                ? Strings.Get("EditAnnouncements_StatusMissing")
                : Strings.Get("EditAnnouncements_StatusReady");
        }

        /// <summary>
        /// True when the slide still does not have what it needs to be
        /// written.
        /// </summary>
        private static bool StillMissing(AnnouncementPlannedSlide slide)
        {
            // Kinds not listed, such as Event, BedInstall and Weekly, never count as missing.
            // Attendance needs both counts; DeaconsMeeting and PrayerEncounter need only field 1.
            switch (slide.Kind)
            {
                case AnnouncementSlideKind.Welcome:
                    return slide.ImagePath.Length == 0;

                case AnnouncementSlideKind.Sermon:
                    return slide.Field1.Length == 0 || slide.Field2.Length == 0 ||
                        slide.Field3.Length == 0 || slide.Field4.Length == 0;

                case AnnouncementSlideKind.Deacon:
                    return slide.Field1.Length == 0 || slide.Field2.Length == 0;

                case AnnouncementSlideKind.Attendance:
                    return slide.Field1.Length == 0 || slide.Field2.Length == 0;

                case AnnouncementSlideKind.DeaconsMeeting:
                case AnnouncementSlideKind.PrayerEncounter:
                    return slide.Field1.Length == 0;

                case AnnouncementSlideKind.Nursery:
                    return slide.Body.Length == 0;
            }

            return false;
        }

        private static int FieldCount(AnnouncementSlideKind kind)
        {
            // Sets how many generic boxes a kind uses. ShowEditor applies it to fields 2 to 4,
            // while field 1's visibility depends only on the kind not being Deacon.
            switch (kind)
            {
                case AnnouncementSlideKind.Sermon: return 4;
                case AnnouncementSlideKind.Deacon: return 2;
                case AnnouncementSlideKind.Attendance: return 2;
                case AnnouncementSlideKind.Event: return 2;
                case AnnouncementSlideKind.DeaconsMeeting:
                case AnnouncementSlideKind.PrayerEncounter: return 1;
                case AnnouncementSlideKind.Welcome: return 1;
                default: return 0;
            }
        }

        private static string LabelFor(AnnouncementSlideKind kind, int field)
        {
            // An empty key means no caption, for example field 3 of an Event.
            var key = string.Empty;

            switch (kind)
            {
                case AnnouncementSlideKind.Welcome:
                    if (field == 1) key = "EditAnnouncements_Month";
                    break;

                case AnnouncementSlideKind.Sermon:
                    switch (field)
                    {
                        case 1: key = "EditAnnouncements_SermonTitle"; break;
                        case 2: key = "EditAnnouncements_Scripture"; break;
                        case 3: key = "EditAnnouncements_Speaker"; break;
                        case 4: key = "EditAnnouncements_Date"; break;
                    }
                    break;

                case AnnouncementSlideKind.Deacon:
                    key = field == 1 ? "EditAnnouncements_FirstName"
                        : field == 2 ? "EditAnnouncements_LastName" : string.Empty;
                    break;

                case AnnouncementSlideKind.Attendance:
                    key = field == 1 ? "EditAnnouncements_InPerson"
                        : field == 2 ? "EditAnnouncements_Viewers" : string.Empty;
                    break;

                case AnnouncementSlideKind.Event:
                    key = field == 1 ? "EditAnnouncements_Date"
                        : field == 2 ? "EditAnnouncements_Time" : string.Empty;
                    break;

                case AnnouncementSlideKind.DeaconsMeeting:
                case AnnouncementSlideKind.PrayerEncounter:
                    key = field == 1 ? "EditAnnouncements_Date"
                        : field == 2 ? "EditAnnouncements_Time" : string.Empty;
                    break;
            }

            // The key is looked up only when one was chosen.
            return key.Length == 0 ? string.Empty : Strings.Get(key);
        }

        private static void SetField(Label label, TextBox box, bool show,
            string caption, string value)
        {
            // Setting Text raises TextChanged, so callers fill through this only while _showing is
            // set. A null value shows as an empty box.
            label.Visible = show;
            box.Visible = show;
            label.Text = caption;
            box.Text = value ?? string.Empty;
        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here before the base form's own disposal.
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer positions. The controls moved into the lower panel later get new locations from
        /// PlaceLower, so their locations here matter only until the first slide is shown.
        /// </summary>
        private void InitializeComponent()
        {
            ListSlides = new ListBox();
            LabelKind = new Label();
            LabelPrompt = new Label();
            LabelField1 = new Label();
            TextField1 = new TextBox();
            LabelField2 = new Label();
            TextField2 = new TextBox();
            LabelField3 = new Label();
            TextField3 = new TextBox();
            LabelField4 = new Label();
            TextField4 = new TextBox();
            LabelSchedule = new Label();
            TextSchedule = new TextBox();
            LabelDirections = new Label();
            TextDirections = new TextBox();
            LabelImagePrompt = new Label();
            TextImagePrompt = new TextBox();
            ButtonRefreshPrompt = new Button();
            ButtonApply = new Button();
            ButtonRegenerate = new Button();
            ButtonAddBed = new Button();
            ButtonRemove = new Button();
            ButtonPhotoLeft = new Button();
            ButtonPhotoRight = new Button();
            ButtonMonthPicture = new Button();
            ButtonClose = new Button();
            LabelStatus = new Label();
            SuspendLayout();

            ListSlides.Font = new System.Drawing.Font("Segoe UI", 12f);
            ListSlides.FormattingEnabled = true;
            ListSlides.ItemHeight = 21;
            ListSlides.Location = new System.Drawing.Point(16, 16);
            ListSlides.Name = "ListSlides";
            ListSlides.Size = new System.Drawing.Size(280, 640);
            ListSlides.BackColor = System.Drawing.Color.White;
            ListSlides.ForeColor = System.Drawing.Color.Black;
            ListSlides.SelectedIndexChanged += ListSlides_SelectedIndexChanged;

            LabelKind.Font = new System.Drawing.Font("Segoe UI", 16f, System.Drawing.FontStyle.Bold);
            LabelKind.Location = new System.Drawing.Point(312, 12);
            LabelKind.Name = "LabelKind";
            LabelKind.Size = new System.Drawing.Size(840, 32);
            LabelKind.Text = "Slide";
            LabelKind.ForeColor = System.Drawing.Color.Black;
            LabelKind.BackColor = System.Drawing.Color.White;

            LabelPrompt.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelPrompt.Location = new System.Drawing.Point(312, 48);
            LabelPrompt.Name = "LabelPrompt";
            LabelPrompt.Size = new System.Drawing.Size(840, 88);
            LabelPrompt.ForeColor = System.Drawing.Color.Black;
            LabelPrompt.BackColor = System.Drawing.Color.White;

            LabelField1.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelField1.Location = new System.Drawing.Point(312, 148);
            LabelField1.Name = "LabelField1";
            LabelField1.Size = new System.Drawing.Size(220, 28);
            LabelField1.ForeColor = System.Drawing.Color.Black;

            TextField1.Font = new System.Drawing.Font("Segoe UI", 12f);
            TextField1.Location = new System.Drawing.Point(540, 144);
            TextField1.Name = "TextField1";
            TextField1.Size = new System.Drawing.Size(600, 29);
            TextField1.BackColor = System.Drawing.Color.White;
            TextField1.ForeColor = System.Drawing.Color.Black;

            LabelField2.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelField2.Location = new System.Drawing.Point(312, 188);
            LabelField2.Name = "LabelField2";
            LabelField2.Size = new System.Drawing.Size(220, 28);
            LabelField2.ForeColor = System.Drawing.Color.Black;

            TextField2.Font = new System.Drawing.Font("Segoe UI", 12f);
            TextField2.Location = new System.Drawing.Point(540, 184);
            TextField2.Name = "TextField2";
            TextField2.Size = new System.Drawing.Size(600, 29);
            TextField2.BackColor = System.Drawing.Color.White;
            TextField2.ForeColor = System.Drawing.Color.Black;

            LabelField3.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelField3.Location = new System.Drawing.Point(312, 228);
            LabelField3.Name = "LabelField3";
            LabelField3.Size = new System.Drawing.Size(220, 28);
            LabelField3.ForeColor = System.Drawing.Color.Black;

            TextField3.Font = new System.Drawing.Font("Segoe UI", 12f);
            TextField3.Location = new System.Drawing.Point(540, 224);
            TextField3.Name = "TextField3";
            TextField3.Size = new System.Drawing.Size(600, 29);
            TextField3.BackColor = System.Drawing.Color.White;
            TextField3.ForeColor = System.Drawing.Color.Black;

            LabelField4.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelField4.Location = new System.Drawing.Point(312, 268);
            LabelField4.Name = "LabelField4";
            LabelField4.Size = new System.Drawing.Size(220, 28);
            LabelField4.ForeColor = System.Drawing.Color.Black;

            TextField4.Font = new System.Drawing.Font("Segoe UI", 12f);
            TextField4.Location = new System.Drawing.Point(540, 264);
            TextField4.Name = "TextField4";
            TextField4.Size = new System.Drawing.Size(600, 29);
            TextField4.BackColor = System.Drawing.Color.White;
            TextField4.ForeColor = System.Drawing.Color.Black;

            LabelSchedule.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelSchedule.Location = new System.Drawing.Point(312, 308);
            LabelSchedule.Name = "LabelSchedule";
            LabelSchedule.Size = new System.Drawing.Size(400, 28);
            LabelSchedule.ForeColor = System.Drawing.Color.Black;

            TextSchedule.Font = new System.Drawing.Font("Segoe UI", 12f);
            TextSchedule.Location = new System.Drawing.Point(312, 340);
            TextSchedule.Multiline = true;
            TextSchedule.Name = "TextSchedule";
            TextSchedule.ScrollBars = ScrollBars.None;
            TextSchedule.Size = new System.Drawing.Size(840, 150);
            TextSchedule.BackColor = System.Drawing.Color.White;
            TextSchedule.ForeColor = System.Drawing.Color.Black;

            LabelDirections.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelDirections.Location = new System.Drawing.Point(312, 308);
            LabelDirections.Name = "LabelDirections";
            LabelDirections.Size = new System.Drawing.Size(840, 28);
            LabelDirections.Text = "Directions for the AI picture";
            LabelDirections.ForeColor = System.Drawing.Color.Black;
            LabelDirections.Visible = false;

            TextDirections.Font = new System.Drawing.Font("Segoe UI", 12f);
            TextDirections.Location = new System.Drawing.Point(312, 336);
            TextDirections.Multiline = true;
            TextDirections.Name = "TextDirections";
            TextDirections.ScrollBars = ScrollBars.Vertical;
            TextDirections.Size = new System.Drawing.Size(840, 80);
            TextDirections.AcceptsReturn = true;
            TextDirections.BackColor = System.Drawing.Color.White;
            TextDirections.ForeColor = System.Drawing.Color.Black;
            TextDirections.Visible = false;

            LabelImagePrompt.Font = new System.Drawing.Font("Segoe UI", 12f, System.Drawing.FontStyle.Bold);
            LabelImagePrompt.Location = new System.Drawing.Point(312, 424);
            LabelImagePrompt.Name = "LabelImagePrompt";
            LabelImagePrompt.Size = new System.Drawing.Size(840, 28);
            LabelImagePrompt.Text = "Prompt sent to the AI";
            LabelImagePrompt.ForeColor = System.Drawing.Color.Black;
            LabelImagePrompt.BackColor = System.Drawing.Color.White;
            LabelImagePrompt.Visible = false;

            TextImagePrompt.Font = new System.Drawing.Font("Segoe UI", 11f);
            TextImagePrompt.Location = new System.Drawing.Point(312, 452);
            TextImagePrompt.Multiline = true;
            TextImagePrompt.Name = "TextImagePrompt";
            TextImagePrompt.ScrollBars = ScrollBars.Vertical;
            TextImagePrompt.Size = new System.Drawing.Size(840, 200);
            TextImagePrompt.AcceptsReturn = true;
            TextImagePrompt.BackColor = System.Drawing.Color.White;
            TextImagePrompt.ForeColor = System.Drawing.Color.Black;
            TextImagePrompt.Visible = false;

            ButtonRefreshPrompt.Font = new System.Drawing.Font("Segoe UI", 11f);
            ButtonRefreshPrompt.Location = new System.Drawing.Point(312, 660);
            ButtonRefreshPrompt.Name = "ButtonRefreshPrompt";
            ButtonRefreshPrompt.Size = new System.Drawing.Size(360, 40);
            ButtonRefreshPrompt.Text = "Refresh suggested prompt";
            ButtonRefreshPrompt.UseVisualStyleBackColor = true;
            ButtonRefreshPrompt.ForeColor = System.Drawing.Color.Black;
            ButtonRefreshPrompt.BackColor = System.Drawing.Color.White;
            ButtonRefreshPrompt.Visible = false;
            ButtonRefreshPrompt.Click += ButtonRefreshPrompt_Click;

            ButtonApply.Font = new System.Drawing.Font("Segoe UI", 11f, System.Drawing.FontStyle.Bold);
            ButtonApply.Location = new System.Drawing.Point(312, 508);
            ButtonApply.Name = "ButtonApply";
            ButtonApply.Size = new System.Drawing.Size(190, 44);
            ButtonApply.Text = "Apply this slide";
            ButtonApply.UseVisualStyleBackColor = true;
            ButtonApply.ForeColor = System.Drawing.Color.Black;
            ButtonApply.Click += ButtonApply_Click;

            ButtonRegenerate.Font = new System.Drawing.Font("Segoe UI", 11f);
            ButtonRegenerate.Location = new System.Drawing.Point(514, 508);
            ButtonRegenerate.Name = "ButtonRegenerate";
            ButtonRegenerate.Size = new System.Drawing.Size(210, 44);
            ButtonRegenerate.Text = "Regenerate picture";
            ButtonRegenerate.UseVisualStyleBackColor = true;
            ButtonRegenerate.ForeColor = System.Drawing.Color.Black;
            ButtonRegenerate.Click += ButtonRegenerate_Click;

            ButtonAddBed.Font = new System.Drawing.Font("Segoe UI", 11f);
            ButtonAddBed.Location = new System.Drawing.Point(736, 508);
            ButtonAddBed.Name = "ButtonAddBed";
            ButtonAddBed.Size = new System.Drawing.Size(190, 44);
            ButtonAddBed.Text = "Add bed installs";
            ButtonAddBed.UseVisualStyleBackColor = true;
            ButtonAddBed.ForeColor = System.Drawing.Color.Black;
            ButtonAddBed.Click += ButtonAddBed_Click;

            ButtonRemove.Font = new System.Drawing.Font("Segoe UI", 11f);
            ButtonRemove.Location = new System.Drawing.Point(312, 562);
            ButtonRemove.Name = "ButtonRemove";
            ButtonRemove.Size = new System.Drawing.Size(190, 44);
            ButtonRemove.Text = "Remove this slide";
            ButtonRemove.UseVisualStyleBackColor = true;
            ButtonRemove.ForeColor = System.Drawing.Color.Black;
            ButtonRemove.Click += ButtonRemove_Click;

            ButtonPhotoLeft.Font = new System.Drawing.Font("Segoe UI", 11f);
            ButtonPhotoLeft.Location = new System.Drawing.Point(514, 562);
            ButtonPhotoLeft.Name = "ButtonPhotoLeft";
            ButtonPhotoLeft.Size = new System.Drawing.Size(200, 44);
            ButtonPhotoLeft.Text = "Left photo";
            ButtonPhotoLeft.UseVisualStyleBackColor = true;
            ButtonPhotoLeft.ForeColor = System.Drawing.Color.Black;
            ButtonPhotoLeft.Click += ButtonPhotoLeft_Click;

            ButtonPhotoRight.Font = new System.Drawing.Font("Segoe UI", 11f);
            ButtonPhotoRight.Location = new System.Drawing.Point(726, 562);
            ButtonPhotoRight.Name = "ButtonPhotoRight";
            ButtonPhotoRight.Size = new System.Drawing.Size(200, 44);
            ButtonPhotoRight.Text = "Right photo";
            ButtonPhotoRight.UseVisualStyleBackColor = true;
            ButtonPhotoRight.ForeColor = System.Drawing.Color.Black;
            ButtonPhotoRight.Click += ButtonPhotoRight_Click;

            ButtonMonthPicture.Font = new System.Drawing.Font("Segoe UI", 11f);
            ButtonMonthPicture.Location = new System.Drawing.Point(312, 616);
            ButtonMonthPicture.Name = "ButtonMonthPicture";
            ButtonMonthPicture.Size = new System.Drawing.Size(280, 44);
            ButtonMonthPicture.Text = "Month picture";
            ButtonMonthPicture.UseVisualStyleBackColor = true;
            ButtonMonthPicture.ForeColor = System.Drawing.Color.Black;
            ButtonMonthPicture.Visible = false;
            ButtonMonthPicture.Click += ButtonMonthPicture_Click;

            ButtonClose.Font = new System.Drawing.Font("Segoe UI", 11f);
            ButtonClose.Location = new System.Drawing.Point(938, 562);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new System.Drawing.Size(160, 44);
            ButtonClose.Text = "Close editor";
            ButtonClose.UseVisualStyleBackColor = true;
            ButtonClose.ForeColor = System.Drawing.Color.Black;
            ButtonClose.Click += ButtonClose_Click;

            LabelStatus.Font = new System.Drawing.Font("Segoe UI", 12f, System.Drawing.FontStyle.Bold);
            LabelStatus.Location = new System.Drawing.Point(16, 688);
            LabelStatus.Name = "LabelStatus";
            LabelStatus.Size = new System.Drawing.Size(1148, 44);
            LabelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            LabelStatus.ForeColor = System.Drawing.Color.Black;
            LabelStatus.BackColor = System.Drawing.Color.FromArgb(255, 210, 63);

            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(1180, 748);
            Controls.Add(ListSlides);
            Controls.Add(LabelKind);
            Controls.Add(LabelPrompt);
            Controls.Add(LabelField1);
            Controls.Add(TextField1);
            Controls.Add(LabelField2);
            Controls.Add(TextField2);
            Controls.Add(LabelField3);
            Controls.Add(TextField3);
            Controls.Add(LabelField4);
            Controls.Add(TextField4);
            Controls.Add(LabelSchedule);
            Controls.Add(TextSchedule);
            Controls.Add(LabelDirections);
            Controls.Add(TextDirections);
            Controls.Add(LabelImagePrompt);
            Controls.Add(TextImagePrompt);
            Controls.Add(ButtonRefreshPrompt);
            Controls.Add(ButtonApply);
            Controls.Add(ButtonRegenerate);
            Controls.Add(ButtonAddBed);
            Controls.Add(ButtonRemove);
            Controls.Add(ButtonPhotoLeft);
            Controls.Add(ButtonPhotoRight);
            Controls.Add(ButtonMonthPicture);
            Controls.Add(ButtonClose);
            Controls.Add(LabelStatus);
            Font = new System.Drawing.Font("Segoe UI", 12f);
            ForeColor = System.Drawing.Color.Black;
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimumSize = new System.Drawing.Size(1000, 640);
            Name = "FormEditAnnouncements";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Edit Announcements";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
