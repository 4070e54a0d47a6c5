/*
 * Turns a typed or dictated sermon description into a reviewed slide deck. A build sends the
 * description to the active AI provider and parses the reply into a plan of slide drafts, shown
 * one at a time in editable heading and body boxes. Edits are written back into the current draft
 * and clear its approval, Approve marks it and moves on, and each shown slide gets a picture: a
 * Media Library match first, otherwise a generated image when images are enabled. Saving needs
 * every draft approved, turns the plan into a dated outline and stores it. ApplyGates recomputes
 * which controls are enabled after each state change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Lets a pastor describe a sermon in plain words and review an AI draft before it is saved.
    /// </summary>
    public sealed class FormSermonAiDeck : Form
    {
        /// <summary>
        /// Null until a build succeeds or the sample is loaded; Current and ApplyGates treat a null
        /// plan as having no slides.
        /// </summary>
        private SermonAiDeckPlan _plan;
        /// <summary>
        /// _loading stops RememberEdits from treating text filled in by ShowSlide as a user edit;
        /// _busy blocks a second build and disables input while an AI request is running.
        /// </summary>
        private bool _loading, _busy;
        private readonly TextBox _description = new TextBox();
        private readonly TextBox _heading = new TextBox();
        private readonly TextBox _body = new TextBox();
        private readonly Label _status = new Label();
        private readonly Label _progress = new Label();
        private readonly Label _picture = new Label();
        private readonly PictureBox _preview = new PictureBox();
        private readonly RockPillButton _mic = new RockPillButton();
        /// <summary>
        /// Holds the mic button while dictation runs so the callback can restore its ready glyph;
        /// null when not listening.
        /// </summary>
        private RockPillButton _listening;
        private readonly RockPillButton _build = new RockPillButton();
        private readonly RockPillButton _back = new RockPillButton();
        private readonly RockPillButton _approve = new RockPillButton();
        private readonly RockPillButton _regenerate = new RockPillButton();
        private readonly RockPillButton _save = new RockPillButton();
        /// <summary>
        /// Drafts whose picture has already been chosen, so stepping back to a slide does not
        /// search or generate again. It is cleared when a full build replaces the plan.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<SermonAiSlideDraft> _pictured = new();
        /// <summary>
        /// -1 means no slide is selected, and Current returns null for it.
        /// </summary>
        private int _index = -1;

        // True while the screen shows a sample for a screenshot, with no AI call.
        private bool _holdNetwork;

        public FormSermonAiDeck()
        {
            LorleVelToolTips.Set(_description, "SermonAiDeck_Description_ToolTip");
            LorleVelToolTips.Set(_heading, "SermonAiDeck_Heading_ToolTip");
            LorleVelToolTips.Set(_body, "SermonAiDeck_Body_ToolTip");
            LorleVelToolTips.Set(_mic, "SermonAiDeck_ButtonMicAi_ToolTip");
            LorleVelToolTips.Set(_build, "SermonAiDeck_ButtonBuildAi_ToolTip");
            LorleVelToolTips.Set(_back, "SermonAiDeck_ButtonBack_ToolTip");
            LorleVelToolTips.Set(_approve, "SermonAiDeck_ButtonApproveAi_ToolTip");
            LorleVelToolTips.Set(_regenerate, "SermonAiDeck_ButtonRegenerateAi_ToolTip");
            LorleVelToolTips.Set(_save, "SermonAiDeck_ButtonSaveAi_ToolTip");
            LorleVelToolTips.Attach(this);

            this.Text = Strings.SermonAi_Form_Text;
            Name = "FormSermonAiDeck";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false; MinimizeBox = false;
            ShowIcon = false; ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            // Every control below uses fixed pixel positions; Dpi scaling from a 96 DPI base
            // scales them on other displays.
            ClientSize = new Size(880, 760);
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 12F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);

            // --- Header -------------------------------------------------------
            var header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64 };
            header.Controls.Add(new Label { Text = Strings.SermonEntry_LabelBrand_Text,
                Font = new Font("Segoe UI Semibold", 16F), ForeColor = RockTheme.HeaderText, BackColor = RockTheme.Header,
                Location = new Point(20, 16), Size = new Size(220, 32) });
            header.Controls.Add(new Label { Text = Strings.SermonAi_Form_Text,
                Font = new Font("Segoe UI Semibold", 18F), ForeColor = RockTheme.HeaderText, BackColor = RockTheme.Header,
                TextAlign = ContentAlignment.MiddleCenter, Location = new Point(250, 12), Size = new Size(600, 40) });

            // --- Body ---------------------------------------------------------
            var body = new Panel { Location = new Point(0, 64), Size = new Size(880, 624), BackColor = RockTheme.Page };

            body.Controls.Add(new Label { Text = Strings.SermonAi_LabelDescribe,
                Location = new Point(24, 8), Size = new Size(700, 28) });
            _description.Location = new Point(24, 40); _description.Size = new Size(700, 96);
            _description.Multiline = true; _description.ScrollBars = ScrollBars.Vertical;
            _description.Font = new Font("Segoe UI", 12F);
            body.Controls.Add(_description);

            StyleButton(_mic, Strings.SermonEntry_ButtonMicScripture_Text, new Point(740, 40), new Size(110, 48), false);
            _mic.Name = "ButtonMicAi";
            // The same button starts dictation and, if already listening, stops it.
            _mic.Click += (_, _) => Dictate();
            MicGlyph.ShowReady(_mic);
            body.Controls.Add(_mic);

            StyleButton(_build, Strings.SermonAi_ButtonBuild, new Point(24, 148), new Size(220, 48), true);
            _build.Name = "ButtonBuildAi";
            // false rebuilds the whole deck, while the Regenerate button passes true to replace
            // only the current slide.
            _build.Click += async (_, _) => await BuildAsync(false);
            body.Controls.Add(_build);

            _status.Location = new Point(260, 156); _status.Size = new Size(590, 36);
            _status.Text = "";
            body.Controls.Add(_status);

            _progress.Location = new Point(24, 208); _progress.Size = new Size(820, 28);
            _progress.Font = new Font("Segoe UI Semibold", 12F);
            body.Controls.Add(_progress);

            body.Controls.Add(new Label { Text = Strings.SermonAi_Heading,
                Location = new Point(24, 240), Size = new Size(820, 24) });
            _heading.Location = new Point(24, 268); _heading.Size = new Size(820, 32);
            _heading.Font = new Font("Segoe UI", 12F);
            // Each keystroke is copied into the current draft at once, so stepping away never
            // loses an edit.
            _heading.TextChanged += (_, _) => RememberEdits();
            body.Controls.Add(_heading);

            body.Controls.Add(new Label { Text = Strings.SermonAi_Body,
                Location = new Point(24, 308), Size = new Size(820, 24) });
            _body.Location = new Point(24, 336); _body.Size = new Size(820, 120);
            _body.Multiline = true; _body.ScrollBars = ScrollBars.Vertical;
            _body.Font = new Font("Segoe UI", 12F);
            _body.TextChanged += (_, _) => RememberEdits();
            body.Controls.Add(_body);

            _picture.Location = new Point(360, 468); _picture.Size = new Size(490, 120);
            _picture.Text = Strings.SermonAi_PictureNone;
            body.Controls.Add(_picture);
            _preview.Location = new Point(24, 468); _preview.Size = new Size(320, 140);
            _preview.SizeMode = PictureBoxSizeMode.Zoom;
            _preview.BackColor = Color.White; _preview.BorderStyle = BorderStyle.FixedSingle;
            body.Controls.Add(_preview);

            // --- Bottom bar ---------------------------------------------------
            var bottom = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
            StyleButton(_back, Strings.SermonAi_ButtonBack, new Point(16, 12), new Size(110, 48), false);
            // Moves one slide back; there is no forward button, because Approve does the
            // advancing.
            _back.Click += (_, _) => Step(-1);

            StyleButton(_approve, Strings.SermonAi_ButtonApprove, new Point(136, 12), new Size(150, 48), true);
            _approve.Name = "ButtonApproveAi";
            _approve.Click += (_, _) => Approve();

            StyleButton(_regenerate, Strings.SermonAi_ButtonRegenerate, new Point(296, 12), new Size(180, 48), false);
            _regenerate.Name = "ButtonRegenerateAi";
            _regenerate.Click += async (_, _) => await BuildAsync(true);

            StyleButton(_save, Strings.SermonAi_ButtonSave, new Point(486, 12), new Size(180, 48), true);
            _save.Name = "ButtonSaveAi";
            _save.Click += (_, _) => SaveSermon();

            var help = new RockPillButton { Name = "ButtonHelp" };
            LorleVelToolTips.Set(help, "SermonEntry_ButtonHelp_ToolTip");
            StyleButton(help, Strings.SermonEntry_ButtonHelp_Text, new Point(676, 12), new Size(120, 48), false);
            help.IsDanger = true;
            help.Click += (_, _) => FormGeneralHelp.Show(this, this.Text, Strings.Get("SermonAiDeck_HelpBody"));

            var close = new RockPillButton { Name = "ButtonClose" };
            LorleVelToolTips.Set(close, "SermonAiDeck_ButtonClose_ToolTip");
            StyleButton(close, Strings.SermonAi_ButtonClose, new Point(808, 12), new Size(140, 48), false);
            close.Click += (_, _) => Close();

            bottom.Controls.Add(_back);
            bottom.Controls.Add(_approve);
            bottom.Controls.Add(_regenerate);
            bottom.Controls.Add(_save);
            bottom.Controls.Add(help);
            bottom.Controls.Add(close);

            Controls.Add(body);
            Controls.Add(bottom);
            Controls.Add(header);

            // With no plan yet, the initial gate pass leaves only Build, the mic and the
            // description box enabled.
            RockMnemonic.Apply(this);
            ApplyGates();
        }

        /// <summary>
        /// Screenshot use only. Shows the screen with sample text and no AI call, never a file.
        /// </summary>
        public void UseSampleDescriptionForScreenshot()
        {
            // Set first so BuildAsync, EnsurePictureAsync and SaveSermon all return early instead
            // of calling out or writing.
            _holdNetwork = true;
            _description.Text = "Example Sunday sermon for Grace Community Church. Welcome, worship, and sending.";
            var plan = new SermonAiDeckPlan { Format = SermonFormat.Points, Title = "Example Sunday sermon", Scripture = "Psalm 100" };
            plan.Slides.Add(new SermonAiSlideDraft { Heading = "Welcome", Body = "Grace Community Church gathers for worship." });
            plan.Slides.Add(new SermonAiSlideDraft { Heading = "Sending", Body = "Go in peace. This sample is not sent to an AI service." });
            _plan = plan;
            // Selects the first sample slide so ShowSlide fills the boxes and the progress label.
            _index = 0;
            ShowSlide();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Stops dictation so its callback does not arrive for a closing form, then detaches
            // the preview image before disposing it so the PictureBox never paints a disposed
            // image.
            DictationService.Stop();
            var image = _preview.Image;
            _preview.Image = null;
            image?.Dispose();
            base.OnFormClosing(e);
        }

        // -----------------------------------------------------------------
        // Building
        // -----------------------------------------------------------------

        private async Task BuildAsync(bool replaceOne)
        {
            // Ignores clicks that arrive while a request is still running.
            if (_busy) return;
            if (_holdNetwork)
            {
                _status.Text = "This demo picture does not send anything.";
                return;
            }
            // Returns without a message when the user may not change sermon notes or the AI
            // feature is unavailable.
            if (!UserContext.CanUpdate("SermonNotes") || !SermonAiDeck.Available()) return;

            var description = _description.Text.Trim();
            if (description.Length == 0) { Tell(Strings.SermonAi_NeedDescription); return; }
            // Regenerating needs a current slide to send back with the prompt.
            if (replaceOne && Current() == null) return;

            // Dictation is stopped and input disabled so the description cannot change while the
            // request is out.
            DictationService.Stop();
            _busy = true;
            ApplyGates();
            _status.Text = Strings.SermonAi_Working;

            try
            {
                IAiProvider provider = AiServices.Active();
                // A regenerate prompt carries the current heading and body along with the
                // description; a full build sends only the description.
                string prompt = replaceOne
                    ? SermonAiDeck.RegeneratePrompt(description, Current()?.Heading, Current()?.Body)
                    : SermonAiDeck.UserPrompt(description);

                AskLorleVelResult result = await provider.AnswerAsync(
                    AiServices.ReadActiveKey(), AiServices.ReadActiveModel(), SermonAiDeck.SystemPrompt, null, prompt);
                // The form may have closed while awaiting the reply; no control is touched after
                // that.
                if (IsDisposed) return;

                // An empty or whitespace reply counts as a failure even when the provider reports
                // success.
                if (!result.Ok || string.IsNullOrWhiteSpace(result.Text))
                {
                    Tell(string.Format(Strings.SermonAi_BuildFailed, result.Error));
                    return;
                }

                if (replaceOne)
                {
                    var one = SermonAiDeck.ParseSlide(result.Text);
                    // The plan and index are checked again after the await, and a reply that does
                    // not parse as one slide is reported as a failure.
                    if (one == null || _plan == null || _index < 0 || _index >= _plan.Slides.Count)
                    {
                        Tell(string.Format(Strings.SermonAi_BuildFailed, result.Error));
                        return;
                    }
                    // The parsed slide is a new draft object, so it is not yet in _pictured and
                    // gets its own picture lookup below.
                    _plan.Slides[_index] = one;
                    ShowSlide();
                    await EnsurePictureAsync(one);
                }
                else
                {
                    var plan = SermonAiDeck.ParseReply(result.Text);
                    if (plan == null || plan.Slides.Count == 0)
                    {
                        Tell(string.Format(Strings.SermonAi_BuildFailed, result.Error));
                        return;
                    }
                    // A new plan starts at the first slide and forgets every picture choice made
                    // for the old drafts.
                    _plan = plan;
                    _index = 0;
                    _pictured.Clear();
                    // The status line names the sermon format the reply chose.
                    _status.Text = SermonFormatInfo.Display(plan.Format);
                    ShowSlide();
                    // Only the first slide's picture is resolved now; the others are resolved as
                    // the user steps to them.
                    await EnsurePictureAsync(plan.Slides[0]);
                }
            }
            catch (Exception ex)
            {
                // Exceptions after the form has closed are dropped without logging or a message.
                if (IsDisposed) return;
                SimpleFileLogger.LogError("Sermon deck could not be built.", ex);
                Tell(string.Format(Strings.SermonAi_BuildFailed, ex.Message));
            }
            finally
            {
                // Runs on every path, including the early returns, so the form is never left stuck
                // in the busy state.
                _busy = false;
                if (!IsDisposed) ApplyGates();
            }
        }

        /// <summary>The Media Library item a slide should use, then a generated image when needed.</summary>
        private async Task EnsurePictureAsync(SermonAiSlideDraft slide)
        {
            // The sample shows whatever picture fields its drafts already hold, without a search
            // or generation.
            if (_holdNetwork)
            {
                ShowPicture(slide);
                return;
            }
            // An already resolved slide is only redisplayed.
            if (_pictured.Contains(slide)) { ShowPicture(slide); return; }

            try
            {
                // Clears earlier picture fields so a failed lookup leaves the slide with no
                // picture instead of a stale one.
                slide.MediaId = 0;
                slide.PicturePath = string.Empty;
                slide.PictureTitle = string.Empty;

                // A slide with no picture query keeps no picture.
                if (!string.IsNullOrWhiteSpace(slide.PictureQuery))
                {
                    // The Media Library is tried first; a generated image is made only when no
                    // library item fits and images are enabled.
                    SermonLibraryPicture pick = FindLibraryPicture(slide);
                    if (pick != null)
                    {
                        slide.MediaId = pick.MediaId;
                        slide.PictureTitle = pick.Title;
                    }
                    else if (AiServices.ImagesEnabled())
                    {
                        await GeneratePictureAsync(slide);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Sermon deck could not choose a picture.", ex);
            }

            // Recorded even after an exception, so a failing lookup is not retried on each visit
            // to the slide.
            _pictured.Add(slide);
            // The user may have stepped to another slide during generation, so the preview is only
            // updated when this draft is still current.
            if (!IsDisposed && ReferenceEquals(slide, Current())) ShowPicture(slide);
        }

        private static SermonLibraryPicture FindLibraryPicture(SermonAiSlideDraft slide)
        {
            try
            {
                // The search uses the slide's picture query; collections are listed only when the
                // search returned an empty error string, otherwise an empty list is passed on.
                IReadOnlyList<MediaItem> pictures = MediaLibraryDatabase.Instance.Search(slide.PictureQuery, string.Empty, out string error);
                IReadOnlyList<MediaCollection> folders = error.Length == 0
                    ? MediaLibraryDatabase.Instance.ListCollections() : Array.Empty<MediaCollection>();
                return SermonAiDeck.ChoosePicture(slide, pictures, folders);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Sermon deck could not search the Media Library.", ex);
                // A null pick makes EnsurePictureAsync fall back to generation.
                return null;
            }
        }

        private static async Task GeneratePictureAsync(SermonAiSlideDraft slide)
        {
            try
            {
                // Each picture gets its own file under the temp folder, named by a GUID in "N"
                // format (32 hex digits, no hyphens), so drafts never overwrite one another.
                string folder = Path.Combine(Path.GetTempPath(), "LorleVel", "sermon-deck");
                Directory.CreateDirectory(folder);
                string path = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".png");
                // The returned image is disposed straight away; only the file on disk is kept, and
                // its path is recorded only if that file exists.
                using (System.Drawing.Image made = await AiServices.GenerateImageAsync(slide.PictureQuery, path, "16:9", "standard"))
                {
                    if (File.Exists(path)) slide.PicturePath = path;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Sermon deck could not create a picture.", ex);
            }
        }

        // -----------------------------------------------------------------
        // Review
        // -----------------------------------------------------------------

        private void Approve()
        {
            // Approving needs both a plan and a current slide.
            var slide = Current();
            if (slide == null || _plan == null) return;
            // Edits are stored before the flag is set, because RememberEdits clears approval when
            // the text differs; setting the flag first could see it cleared again.
            RememberEdits();
            slide.Approved = true;

            // Step to the next slide, or stay on the last one.
            if (_index < _plan.Slides.Count - 1)
            {
                _index++;
                ShowSlide();
                EnsurePictureAsync(_plan.Slides[_index]);
            }
            else
            {
                ShowSlide();
            }
            ApplyGates();
        }

        private void Step(int step)
        {
            // Step(-1) from index 0 gives -1 and is ignored, as is stepping past the last slide.
            if (_plan == null || _plan.Slides.Count == 0) return;
            int next = _index + step;
            if (next < 0 || next >= _plan.Slides.Count) return;
            _index = next;
            ShowSlide();
            EnsurePictureAsync(_plan.Slides[_index]);
            ApplyGates();
        }

        private void ShowSlide()
        {
            var slide = Current();
            // _loading is raised around the assignments because setting Text fires TextChanged,
            // which would otherwise clear the draft's approval.
            _loading = true;
            _heading.Text = slide?.Heading ?? string.Empty;
            _body.Text = slide?.Body ?? string.Empty;
            _loading = false;

            // Shows position and count, for example index 0 in a 5 slide plan is passed as 1 and
            // 5.
            _progress.Text = _plan != null && slide != null
                ? string.Format(Strings.SermonAi_SlideProgress, _index + 1, _plan.Slides.Count)
                : string.Empty;
            ShowPicture(slide);
            ApplyGates();
        }

        private void ShowPicture(SermonAiSlideDraft slide)
        {
            // The old image is detached before it is disposed, and this runs even when no slide is
            // shown.
            var old = _preview.Image;
            _preview.Image = null;
            old?.Dispose();

            if (slide == null) { _picture.Text = Strings.SermonAi_PictureNone; return; }

            // A library item takes precedence over a generated file, which takes precedence over
            // no picture.
            if (slide.MediaId > 0) _picture.Text = string.Format(Strings.SermonAi_PictureLibrary, slide.PictureTitle);
            else if (slide.PicturePath.Length > 0) _picture.Text = Strings.SermonAi_PictureGenerated;
            else _picture.Text = Strings.SermonAi_PictureNone;

            // The file is resolved from the media id together with the generated path or, when
            // there is none, the picture title; an empty or missing result leaves the preview
            // blank.
            string file = SermonScenePicture.ResolveFile(slide.MediaId, slide.PicturePath.Length > 0 ? slide.PicturePath : slide.PictureTitle);
            if (file.Length == 0 || !File.Exists(file)) return;

            try
            {
                // The stream allows shared read and write, and the loaded image is copied into a
                // new Bitmap so the preview does not depend on the stream that the using blocks
                // close.
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var loaded = System.Drawing.Image.FromStream(stream))
                    _preview.Image = new Bitmap(loaded);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException or ArgumentException)
            {
                // An unreadable image leaves the preview empty while the label still names the
                // picture's source.
                _preview.Image = null;
            }
        }

        private void RememberEdits()
        {
            // Ignores text changes made by ShowSlide itself.
            if (_loading) return;
            var slide = Current();
            if (slide == null) return;
            string heading = _heading.Text, body = _body.Text;
            // Text identical to the draft keeps its approval, so redisplaying a slide does not
            // reset it.
            if (heading == slide.Heading && body == slide.Body) return;
            slide.Heading = heading;
            slide.Body = body;
            slide.Approved = false;   // an edited slide needs approving again
            ApplyGates();
        }

        // -----------------------------------------------------------------
        // Save
        // -----------------------------------------------------------------

        private void SaveSermon()
        {
            if (_holdNetwork)
            {
                _status.Text = "This demo picture is not stored.";
                return;
            }
            // Saving needs a non-empty plan in which every slide is present and approved.
            if (_plan == null || _plan.Slides.Count == 0 || _plan.Slides.Any(slide => slide == null || !slide.Approved))
            {
                Tell(Strings.SermonAi_NeedApproval);
                return;
            }
            // Permission is checked again at save time, returning without a message when update is
            // not allowed.
            if (!UserContext.CanUpdate("SermonNotes")) return;

            // The sermon is saved under the default service date computed from today.
            DateTime date = SermonNotesOutline.DefaultServiceDate(DateTime.Today);
            SermonNotesOutline outline = SermonAiDeck.ToOutline(_plan, date);
            // Series styling is copied onto the outline before it is turned into text, so the
            // saved body includes it.
            ApplySeriesLook(outline);
            bool saved;
            // Only the three listed exception types are logged and treated as a failed save; any
            // other exception is not caught here.
            try { saved = SermonNotesStore.ForActiveChurch().Save(date, outline.ToEmailBody()); }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException)
            {
                SimpleFileLogger.LogError("Sermon deck could not be saved.", ex);
                saved = false;
            }

            if (!saved) { Tell(Strings.SermonAi_SaveFailed); return; }
            // The confirmation shows the date as full month name, day and four digit year.
            _status.Text = string.Format(Strings.SermonAi_Saved, date.ToString("MMMM d, yyyy"));
        }

        /// <summary>Borrows the look a sermon series was designed with, so a new draft matches any sermon already saved in it.</summary>
        private static void ApplySeriesLook(SermonNotesOutline outline)
        {
            // Only series sermons with a non-blank series name borrow a look; all others are left
            // unchanged.
            if (outline.Format != SermonFormat.Series || string.IsNullOrWhiteSpace(outline.SeriesName)) return;
            try
            {
                SermonSeriesRecord record = SermonSeriesCatalog.ForActiveChurch().Find(outline.SeriesName);
                // A series name not found in the catalog leaves the outline without a series look.
                if (record == null) return;
                // Null values from the record are stored as empty strings.
                outline.SeriesLook = record.Look ?? string.Empty;
                outline.SeriesTitleGraphic = record.TitleGraphic ?? string.Empty;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException)
            {
                // A catalog that cannot be read is logged, and the outline is saved without a
                // series look.
                SimpleFileLogger.LogError("Sermon deck could not read the series list.", ex);
            }
        }

        // -----------------------------------------------------------------
        // Helpers
        // -----------------------------------------------------------------

        private void Dictate()
        {
            // A tap while listening only stops dictation.
            if (DictationService.IsListening) { DictationService.Stop(); return; }
            _listening = _mic;
            MicGlyph.ShowRecording(_mic);
            // The callback returns nothing if the form has closed, restores the mic glyph, and
            // inserts non-blank trimmed text at the caret in the description box.
            DictationService.Tap(this, outcome =>
            {
                if (IsDisposed) return;
                if (_listening != null && !_listening.IsDisposed) MicGlyph.ShowReady(_listening);
                _listening = null;
                if (!string.IsNullOrWhiteSpace(outcome.Text)) CaretInsert.Into(_description, outcome.Text.Trim());
            }, "Sermon");
        }

        private void ApplyGates()
        {
            // haveSlide needs a plan with slides and a valid current index; allApproved further
            // needs every draft present and approved, the same rule SaveSermon checks.
            bool haveSlide = _plan != null && _plan.Slides.Count > 0 && Current() != null;
            bool allApproved = haveSlide && _plan.Slides.All(slide => slide != null && slide.Approved);

            _build.Enabled = !_busy;
            _mic.Enabled = !_busy;
            _description.Enabled = !_busy;

            // Back is off on the first slide; every control here is off while a build is running.
            _back.Enabled = !_busy && haveSlide && _index > 0;
            _approve.Enabled = !_busy && haveSlide;
            _regenerate.Enabled = !_busy && haveSlide;
            _heading.Enabled = !_busy && haveSlide;
            _body.Enabled = !_busy && haveSlide;
            // Save stays disabled until every slide has been approved.
            _save.Enabled = !_busy && allApproved;
        }

        /// <summary>
        /// Returns null when there is no plan or the index is outside the slide list, including the
        /// initial -1.
        /// </summary>
        private SermonAiSlideDraft Current()
            => _plan != null && _index >= 0 && _index < _plan.Slides.Count ? _plan.Slides[_index] : null;

        /// <summary>
        /// Messages go through the main window's prompt with an OK button.
        /// </summary>
        private static void Tell(string message)
            => PrineZoMain.Instance.PromptForResponse("Sermon", message, Strings.Common_OK, false, "", "", true);

        /// <summary>
        /// Primary buttons get white text, all others the header color, and IsLight is always the
        /// opposite of IsPrimary.
        /// </summary>
        private static void StyleButton(RockPillButton button, string text, Point location, Size size, bool primary)
        {
            button.Text = text;
            button.Location = location;
            button.Size = size;
            button.CenterText = true;
            button.Font = new Font("Segoe UI Semibold", 12F);
            button.IsPrimary = primary;
            button.IsLight = !primary;
            button.ForeColor = primary ? Color.White : RockTheme.Header;
            button.UseVisualStyleBackColor = false;
        }
    }
}
