/*
 * Form for typing a sermon outline for one service date and saving it to the active church's
 * sermon notes store. Construction fills the dropdowns, loads any sermon saved for the default
 * date through LoadSermonForDate, and only then attaches change handlers, so loading never marks
 * the form dirty. LoadSermonForDate clears every list and fills from the parsed stored text or
 * from blank defaults, then calls ApplyFormat; ReadOutline turns the controls back into an
 * outline, which TrySave checks, stores and, for a series, records in the series catalog. Dictate
 * sends voice input from any mic button into its text box, with _mic tracking the one button
 * showing the recording glyph.
 */
using PrineZo.HelpForms;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormSermonEntry : Form
    {
        private readonly SermonCustomFields _customFields;
        /// <summary>
        /// Answers of a loaded custom-format sermon, held until ApplyFormat loads them into the
        /// custom fields; null when none are waiting.
        /// </summary>
        private IReadOnlyList<SermonSectionAnswer> _pendingCustom;
        private readonly SermonNotesStore _store = SermonNotesStore.ForActiveChurch();
        private readonly SermonSeriesCatalog _series = SermonSeriesCatalog.ForActiveChurch();
        private readonly Panel _customPanel = new Panel();
        /// <summary>
        /// Key of the custom format whose fields are on screen; empty while a built-in format is
        /// shown.
        /// </summary>
        private string _shownCustom = string.Empty;
        private bool _dirty;
        /// <summary>
        /// Starts true so everything done during construction counts as loading rather than
        /// editing.
        /// </summary>
        private bool _filling = true;
        /// <summary>
        /// Date part of the service date whose sermon is on screen; the picker returns here when a
        /// date change is cancelled.
        /// </summary>
        private DateTime _loadedDate;
        /// <summary>
        /// Button currently showing the recording glyph, or null; reset to ready when dictation
        /// ends or a row is removed.
        /// </summary>
        private RockPillButton _mic;

        #region Load and dictation
        public FormSermonEntry()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            ComboBoxServiceType.Items.AddRange(SermonNotesOutline.ServiceTypes);
            ComboBoxServiceType.SelectedIndex = 0;
            // DropDown lets a new series name be typed as well as picked from the list.
            ComboBoxSeries.DropDownStyle = ComboBoxStyle.DropDown;
            foreach (SermonFormat format in SermonFormatInfo.All)
                ComboBoxFormat.Items.Add(new FormatChoice(format));
            // A failure to read the custom formats is logged and the form still opens with the
            // built-in formats listed.
            try
            {
                foreach (SermonFormatDefinition custom in SermonFormatCatalog.ForActiveChurch().List())
                    ComboBoxFormat.Items.Add(new FormatChoice(custom));
            }
            catch (System.Exception error) when (error is System.IO.IOException
                || error is System.UnauthorizedAccessException
                || error is InvalidOperationException)
            {
                SimpleFileLogger.LogError("Sermon form could not read custom formats.", error);
            }
            // The custom fields receive Dictate and MarkDirty as callbacks, so their mics and
            // edits work like the built-in fields.
            _customFields = new SermonCustomFields(this, Dictate, MarkDirty);
            _customPanel.Name = "PanelCustomFormat";
            _customPanel.Location = new System.Drawing.Point(16, 280);
            _customPanel.Size = new System.Drawing.Size(1008, 390);
            _customPanel.Visible = false;
            _customPanel.Controls.Add(_customFields.Host);
            PanelBody.Controls.Add(_customPanel);
            // Selected before the SelectedIndexChanged handler is attached, so ApplyFormat does
            // not run here; LoadSermonForDate calls it.
            ComboBoxFormat.SelectedIndex = 0;
            // Set while no ValueChanged handler is attached, so this does not trigger the
            // date-change prompt or load.
            DateTimePickerServiceDate.Value = SermonNotesOutline.DefaultServiceDate(DateTime.Today);
            MicGlyph.ShowReady(ButtonMicScripture);
            MicGlyph.ShowReady(ButtonMicConclusion);
            MicGlyph.ShowReady(ButtonMicInvitation);
            MicGlyph.ShowReady(ButtonMicLesson);
            MicGlyph.ShowReady(ButtonMicTheme);
            MicGlyph.ShowReady(ButtonMicSummary);
            MicGlyph.ShowReady(ButtonMicRecap);
            MicGlyph.ShowReady(ButtonMicThisMessage);
            ShowWebsiteLink();
            LoadSermonForDate(DateTimePickerServiceDate.Value);
            // Loading ends here, before any handler is attached; later changes from the person
            // mark the form dirty.
            _filling = false;

            TextBoxTitle.TextChanged += (_, _) => MarkDirty();
            TextBoxSpeaker.TextChanged += (_, _) => MarkDirty();
            TextBoxScripture.TextChanged += (_, _) => MarkDirty();
            TextBoxConclusion.TextChanged += (_, _) => MarkDirty();
            TextBoxInvitation.TextChanged += (_, _) => MarkDirty();
            TextBoxLesson.TextChanged += (_, _) => MarkDirty();
            TextBoxTheme.TextChanged += (_, _) => MarkDirty();
            TextBoxSummary.TextChanged += (_, _) => MarkDirty();
            TextBoxSeriesLook.TextChanged += (_, _) => MarkDirty();
            TextBoxTitleGraphic.TextChanged += (_, _) => MarkDirty();
            TextBoxRecap.TextChanged += (_, _) => MarkDirty();
            TextBoxThisMessage.TextChanged += (_, _) => MarkDirty();
            ComboBoxServiceType.SelectedIndexChanged += (_, _) => MarkDirty();
            // A format change shows the matching sections first and then marks dirty, which does
            // nothing during a load.
            ComboBoxFormat.SelectedIndexChanged += (_, _) => { ApplyFormat(); MarkDirty(); };
            ComboBoxSeries.SelectedIndexChanged += (_, _) => ApplyChosenSeries();
            ComboBoxSeries.TextChanged += (_, _) => MarkDirty();
            DateTimePickerServiceDate.ValueChanged += DateTimePickerServiceDate_ValueChanged;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Laid out again once the form is loaded, with controls at their final sizes.
            ArrangeSections();
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            // Text measurements change with DPI, so the layout is recomputed.
            ArrangeSections();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            TextBoxTitle.Focus();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Stopped on close so no dictation keeps running after the form is gone.
            DictationService.Stop();
            base.OnFormClosed(e);
        }

        private void LoadSermonForDate(DateTime date)
        {
            // The previous flag is restored in finally rather than set to false, so a load run
            // during construction stays inside the constructor's loading state.
            bool previousFilling = _filling;
            _filling = true;
            try
            {
                ClearPoints();
                ClearRows(FlowPassages);
                ClearRows(FlowScenes);
                ClearRows(FlowTopical);
                ClearRows(FlowSlides);
                // With nothing stored for the date, every field is blanked and the speaker comes
                // from SermonSpeaker.Choose with no saved speaker and the church's senior pastor
                // name.
                if (_store.TryGet(date, out string body))
                    ApplyOutline(SermonNotesOutline.Parse(body));
                else
                {
                    TextBoxTitle.Text = string.Empty;
                    TextBoxScripture.Text = string.Empty;
                    TextBoxConclusion.Text = string.Empty;
                    TextBoxInvitation.Text = string.Empty;
                    TextBoxLesson.Text = string.Empty;
                    TextBoxTheme.Text = string.Empty;
                    TextBoxSummary.Text = string.Empty;
                    TextBoxRecap.Text = string.Empty;
                    TextBoxThisMessage.Text = string.Empty;
                    TextBoxSeriesLook.Text = string.Empty;
                    TextBoxTitleGraphic.Text = string.Empty;
                    TextBoxSpeaker.Text = SermonSpeaker.Choose(null, ChurchTenantService.Instance.SeniorPastorName);
                    ComboBoxServiceType.SelectedItem = SermonNotesOutline.ServiceTypes[0];
                    SelectFormat(SermonFormat.Points);
                    LoadSeriesNames(string.Empty);
                    AddPoint(null);
                }
                // Both paths end here: lists are topped up and sections shown for the selected
                // format, then the date is recorded and _dirty cleared last so the freshly loaded
                // sermon counts as unchanged.
                EnsureMinimumRows();
                ApplyFormat();
                _loadedDate = date.Date;
                _dirty = false;
                LabelStatus.Text = string.Empty;
            }
            finally
            {
                _filling = previousFilling;
            }
        }

        private void ApplyOutline(SermonNotesOutline outline)
        {
            TextBoxTitle.Text = outline.Title;
            TextBoxScripture.Text = outline.Scripture;
            TextBoxConclusion.Text = outline.Conclusion;
            TextBoxInvitation.Text = outline.Invitation;
            TextBoxLesson.Text = outline.Lesson;
            TextBoxTheme.Text = outline.Theme;
            TextBoxSummary.Text = outline.Summary;
            TextBoxRecap.Text = outline.LastWeekRecap;
            TextBoxThisMessage.Text = outline.ThisMessage;
            TextBoxSeriesLook.Text = outline.SeriesLook;
            TextBoxTitleGraphic.Text = outline.SeriesTitleGraphic;
            TextBoxSpeaker.Text = SermonSpeaker.Choose(outline.Speaker, ChurchTenantService.Instance.SeniorPastorName);
            ComboBoxServiceType.SelectedItem = SermonNotesOutline.NormalizeServiceType(outline.ServiceType);
            if (outline.UsesCustomFormat)
            {
                // The answers are stored before the selection changes, since the
                // SelectedIndexChanged handler may run ApplyFormat at once; if the index does not
                // change, the ApplyFormat at the end of LoadSermonForDate loads them.
                _pendingCustom = outline.CustomSections.ToList();
                SelectCustom(outline.CustomFormatKey);
            }
            else SelectFormat(outline.Format);
            LoadSeriesNames(outline.SeriesName);
            // Rows are appended to lists that were cleared just before; AddSlide drops any slide
            // beyond the fifth.
            foreach (SermonPoint point in outline.Points) AddPoint(point);
            foreach (SermonPassage passage in outline.Passages) AddPassage(passage);
            foreach (SermonScene scene in outline.Scenes) AddScene(scene);
            foreach (SermonTopicalPassage passage in outline.TopicalPassages) AddTopical(passage);
            foreach (SermonDevotionalSlide slide in outline.DevotionalSlides) AddSlide(slide);
        }

        private SermonNotesOutline ReadOutline(DateTime serviceDate)
        {
            // Every text is trimmed. ServiceType falls back to the first type when nothing is
            // selected, and DateText uses the current culture's month name.
            SermonNotesOutline outline = new SermonNotesOutline
            {
                Title = TextBoxTitle.Text.Trim(),
                Scripture = TextBoxScripture.Text.Trim(),
                Speaker = TextBoxSpeaker.Text.Trim(),
                ServiceType = ComboBoxServiceType.SelectedItem?.ToString() ?? SermonNotesOutline.ServiceTypes[0],
                Conclusion = TextBoxConclusion.Text.Trim(),
                Invitation = TextBoxInvitation.Text.Trim(),
                Lesson = TextBoxLesson.Text.Trim(),
                Theme = TextBoxTheme.Text.Trim(),
                Summary = TextBoxSummary.Text.Trim(),
                SeriesName = ComboBoxSeries.Text.Trim(),
                SeriesLook = TextBoxSeriesLook.Text.Trim(),
                SeriesTitleGraphic = TextBoxTitleGraphic.Text.Trim(),
                LastWeekRecap = TextBoxRecap.Text.Trim(),
                ThisMessage = TextBoxThisMessage.Text.Trim(),
                Format = SelectedFormat(),
                DateText = serviceDate.ToString("MMMM d, yyyy"),
                ServiceDate = serviceDate.Date
            };
            FormatChoice choice = SelectedChoice();
            outline.CustomFormatKey = choice != null && choice.IsCustom ? choice.CustomKey : string.Empty;
            // Numbers restart at 1 for each list and follow display order, matching the headings
            // set by Renumber and RenumberRows.
            int number = 1;
            foreach (SermonPointEditor editor in PointEditors())
            {
                outline.Points.Add(editor.Read(number));
                number++;
            }
            number = 1;
            foreach (SermonFormatRowEditor row in RowEditors(FlowPassages))
            {
                outline.Passages.Add(new SermonPassage
                {
                    Number = number,
                    Reference = row.PrimaryText,
                    Explanation = row.SecondaryText,
                    CrossReference = row.ExtraText
                });
                number++;
            }
            number = 1;
            foreach (SermonFormatRowEditor row in RowEditors(FlowScenes))
            {
                outline.Scenes.Add(new SermonScene
                {
                    Number = number,
                    Text = row.PrimaryText,
                    MediaId = row.MediaId,
                    PictureTitle = row.PictureTitle
                });
                number++;
            }
            number = 1;
            foreach (SermonFormatRowEditor row in RowEditors(FlowTopical))
            {
                outline.TopicalPassages.Add(new SermonTopicalPassage
                {
                    Number = number,
                    Reference = row.PrimaryText,
                    Note = row.SecondaryText
                });
                number++;
            }
            number = 1;
            foreach (SermonFormatRowEditor row in RowEditors(FlowSlides))
            {
                outline.DevotionalSlides.Add(new SermonDevotionalSlide { Number = number, Text = row.PrimaryText });
                number++;
            }
            if (outline.UsesCustomFormat) _customFields.Write(outline);
            return outline;
        }

        private bool TrySave(DateTime serviceDate)
        {
            if (TextBoxTitle.Text.Trim().Length == 0)
            {
                PrineZoMain.Instance.PromptForResponse("Sermon", "Enter a title.", "OK", false, "", "", true, "", false);
                TextBoxTitle.Focus();
                return false;
            }
            SermonNotesOutline outline = ReadOutline(serviceDate);
            if (outline.Format == SermonFormat.Devotional)
            {
                // Only slides with text count. Example: three rows with one left blank counts 2,
                // so the save is refused with the devotional count message.
                int slides = outline.DevotionalSlides.Count(slide => !string.IsNullOrWhiteSpace(slide.Text));
                if (slides < 3 || slides > 5)
                {
                    PrineZoMain.Instance.PromptForResponse("Sermon", Strings.SermonEntry_DevotionalCount, "OK", false, "", "", true, "", false);
                    return false;
                }
            }
            // When the store refuses, nothing else changes: _dirty stays set and the series
            // catalog is untouched, because the series record is saved only after the sermon.
            if (!_store.Save(serviceDate, outline.ToEmailBody()))
            {
                OwnedDialog.ShowMessage(this, "LorleVel™ could not save this on this PC. Nothing was changed.",
                    "Sermon", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (outline.Format == SermonFormat.Series)
                _series.Save(new SermonSeriesRecord
                {
                    Name = outline.SeriesName,
                    Look = outline.SeriesLook,
                    TitleGraphic = outline.SeriesTitleGraphic
                });
            _dirty = false;
            LabelStatus.Text = "Saved the sermon for " + serviceDate.ToString("MMMM d, yyyy") + ".";
            return true;
        }

        private void ShowWebsiteLink()
        {
            // The link is always shown; whether the address is a usable web address is checked
            // when it is clicked.
            LinkOpenWebsite.Tag = WebsiteFormUrl();
            LinkOpenWebsite.Visible = true;
        }

        /// <summary>The sermon form's own page when App Settings names one, otherwise the shared Website
        /// form pages setting for every other form. Only a web address is used: an email address in the
        /// sermon box stays for the Sermon Notes reader and is never opened as a page.</summary>
        private static string WebsiteFormUrl()
        {
            return SermonWebsiteForm.Url(FormApplicationSettings.Instance.UserSettings?.SermonNotesEmailUrl,
                ChurchTenantService.Instance.SermonNotesPageUrl);
        }

        private void Dictate(RockPillButton button, TextBox box)
        {
            // Any mic press while listening stops the current dictation instead of starting
            // another, even on a different button.
            if (DictationService.IsListening) { DictationService.Stop(); return; }
            _mic = button;
            MicGlyph.ShowRecording(button);
            DictationService.Tap(this, outcome =>
            {
                // The result can arrive after the form has closed, when there is nothing left to
                // update.
                if (IsDisposed) return;
                if (_mic != null && !_mic.IsDisposed) MicGlyph.ShowReady(_mic);
                _mic = null;
                if (!string.IsNullOrWhiteSpace(outcome.Text))
                {
                    // Recognised text is trimmed and inserted at the caret of the box whose mic
                    // was pressed.
                    CaretInsert.Into(box, outcome.Text.Trim());
                    return;
                }
                // A stop by the person, a failure or an outcome already explained ends quietly;
                // otherwise a no-speech message is shown, built with the outcome's TimedOut flag.
                if (outcome.UserStopped || outcome.Failed || outcome.Explained) return;
                string message = DictationMessages.NoSpeech(outcome.TimedOut, Strings.Get("SermonEntry_ButtonMicScripture_Text"));
                PrineZoMain.Instance.PromptForResponse("Sermon", message, "OK", false, "", "", true, "", false);
            }, "Sermon");
        }
        #endregion
    }
}
