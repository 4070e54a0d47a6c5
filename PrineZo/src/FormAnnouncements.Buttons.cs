using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.Forms;

namespace PrineZo
{
    // The buttons of the Announcements screen.
    public partial class FormAnnouncements
    {
        /// <summary>
        /// Builds the coming Sunday's announcements deck and its PDF behind the progress window:
        /// the preview's slides, the headcount and viewers, the calendar events and the review of
        /// each generated slide.
        /// </summary>
        private async void ButtonCreateAnnouncements_Click(object sender, EventArgs e)
        {
            // A second click while a deck is being built is ignored.
            if (_creatingAnnouncements) { return; }
            _creatingAnnouncements = true;
            ButtonCreateAnnouncements.Enabled = false;
            DateTime nextSunday = GetNextSunday(DateTime.Today);
            _progress = new FormAnnouncementProgress();
            try
            {
                _progress.Report(Strings.Get("AnnouncementProgress_Reading"), 5);
                OwnedDialog.ShowOwnedInFront(this, _progress);
                _progress.HoldInFront();
                // The progress window paints before the build starts.
                await Task.Yield();
                string path = await CreateAnnouncementsPowerPointAsync(nextSunday);
                if (!string.IsNullOrEmpty(path))
                {
                    _createdAnnouncementSunday = nextSunday.Date;
                    _createdDeckPath = path;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The announcements could not be created.", ex);
                Instance.Ask("Creation Error", "The announcements could not be created. " + ex.Message);
            }
            finally
            {
                FormAnnouncementProgress progress = _progress;
                _progress = null;
                if (progress != null && !progress.IsDisposed) { progress.Close(); }
                if (!IsDisposed)
                {
                    HideCreateProgress();
                    ButtonCreateAnnouncements.Enabled = true;
                }
                _creatingAnnouncements = false;
            }
        }

        private void ButtonEditAnnouncementsPowerPoint_Click(object sender, EventArgs e)
        {
            PrineZoMain.Instance.OpenPowerPointForEditing(this, ThisSundayAnnouncementsFile(".pptx"),
                Strings.Get("Worship_ViewMissingAnnouncements"));
        }

        private void ButtonChurchEmail_Click(object sender, EventArgs e)
        {
            string ministryEmail = EmailPrefill.MinistryEmailAddress();
            if (ministryEmail.Length == 0)
            {
                Instance.Ask("Church Email",
                    "Set Email under App Settings, Ministry Information, before using Church Email.", "Continue", false);
                return;
            }
            TextBoxAnnouncementsEmail.Text = ministryEmail;
            _emailSend.Apply();
        }

        private async void ButtonEmailAnnouncements_Click(object sender, EventArgs e)
        {
            if (!TryAnnouncementsDestination(out string destination)) { return; }
            string confirm = Instance.Ask("Email PowerPoint & PDF",
                "Email the announcements PowerPoint and PDF to " + destination + "?", "Yes", false, "", "No");
            if (confirm == "Yes") { await EmailLatestAnnouncementsPowerPointAndPdf(destination); }
        }

        private async void ButtonEmailAnnouncementsPowerPoint_Click(object sender, EventArgs e)
        {
            if (!TryAnnouncementsDestination(out string destination)) { return; }
            string confirm = Instance.Ask("Email Announcements PowerPoint",
                "Email the announcements PowerPoint to " + destination + "?", "Yes", false, "", "No");
            if (confirm == "Yes") { await EmailLatestAnnouncementsPowerPoint(destination); }
        }

        private async void ButtonEmailAnnouncementsPdf_Click(object sender, EventArgs e)
        {
            if (!TryAnnouncementsDestination(out string destination)) { return; }
            string confirm = Instance.Ask("Email PDF",
                "Email the announcements PDF to " + destination + "?", "Yes", false, "", "No");
            if (confirm == "Yes") { await EmailLatestAnnouncementsPdf(destination); }
        }

        private void ButtonTeamsSchedules_Click(object sender, EventArgs e)
        {
            FormTeamsSchedules.ShowForCurrentUser(this, ButtonTeamsSchedules);
            // Team slide choices can change there.
            LoadTeamSlideToggles();
        }

        private void ButtonSlideFiles_Click(object sender, EventArgs e)
        {
            FormSlideFiles.Show(this);
        }

        /// <summary>
        /// Opens Recurring Slides for the coming Sunday: each recurring slide read the same way the
        /// deck is built, where a name on it is corrected and the church-contact screenshot is set.
        /// </summary>
        private void ButtonRecurringSlides_Click(object sender, EventArgs e)
        {
            DateTime nextSunday = GetNextSunday(DateTime.Today);
            using (FormRecurringSlides form = new FormRecurringSlides(key => RecurringSlideFor(key, nextSunday)))
            {
                OwnedDialog.ShowDialogInFront(this, form);
            }
        }

        /// <summary>One recurring slide by its notes key, as the deck build reads it; the deacon
        /// slide lists the whole rotation so a later month's name can be corrected too.</summary>
        internal static RecurringSlideContent RecurringSlideFor(string key, DateTime sunday)
        {
            switch (key)
            {
                case AnnouncementSlideNotesDatabase.ChurchContact: return ChurchContactSlide();
                case AnnouncementSlideNotesDatabase.Deacon:
                    List<DeaconSlideSource> sources = DeaconSources();
                    Dictionary<string, string> overrides = AnnouncementSlideNotesDatabase.Instance.Read("deacon");
                    RecurringSlideContent deacon = RecurringSlideRegistry.Deacon(sources, sunday.Year, sunday.Month, overrides, RecurringSlideLabels.Current);
                    return new RecurringSlideContent { Kind = deacon.Kind, Title = deacon.Title, Body = deacon.Body, Period = deacon.Period,
                        Lines = RecurringSlideRegistry.DeaconRoster(sources, overrides) };
                case AnnouncementSlideNotesDatabase.Nursery: return NurserySlide(sunday) ?? new RecurringSlideContent();
                case AnnouncementSlideNotesDatabase.Security: return SecuritySlide(sunday);
                case AnnouncementSlideNotesDatabase.Trustees: return TrusteeSlide();
                default: return StaffSlide();
            }
        }

        private void ButtonUpcomingEvents_Click(object sender, EventArgs e)
        {
            using (FormUpcomingEvents form = new FormUpcomingEvents())
            {
                OwnedDialog.ShowDialogInFront(this, form);
            }
            // A category saved there changes the event slides, so the preview is laid out again.
            _previewSlides = null;
        }

        private void ButtonHeadcount_Click(object sender, EventArgs e)
        {
            using (FormWorshipHeadcount form = new FormWorshipHeadcount())
            {
                OwnedDialog.ShowDialogInFront(this, form);
            }
        }

        private void ButtonCreateBulletin_Click(object sender, EventArgs e)
        {
            FormBulletin bulletin = FormBulletin.Instance;
            OwnedDialog.ShowOwnedInFront(this, bulletin);
        }

        /// <summary>
        /// Lists the slides the next deck will have (built-in, calendar, recurring and custom, in
        /// their saved order); the choices made there are used by the next Create.
        /// </summary>
        private void ButtonPreview_Click(object sender, EventArgs e)
        {
            DateTime nextSunday = GetNextSunday(DateTime.Today);
            List<AnnouncementPreviewSlide> slides = _previewSlides;
            if (slides == null)
            {
                IReadOnlyList<UpcomingEventSlide> events;
                try { events = LoadUpcomingEventSlides(nextSunday); }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning("Upcoming events could not be read for the preview.", ex);
                    events = Array.Empty<UpcomingEventSlide>();
                }
                slides = AnnouncementPreviewPlan.Arrange(events,
                    AnnouncementSlideNotesDatabase.Instance.Read(AnnouncementPreviewPlan.NotesKey),
                    AnnouncementPreviewLabels.Current, _teamChoices,
                    TeamsDatabase.Instance.CustomPreviewSlides());
            }
            using (FormAnnouncementPreview preview = new FormAnnouncementPreview(new List<AnnouncementPreviewSlide>(slides)))
            {
                if (OwnedDialog.ShowDialogInFront(this, preview) == DialogResult.OK)
                {
                    _previewSlides = preview.Slides.ToList();
                    // The choices are kept as the preview notes that Arrange reads back next time;
                    // a note whose slide is gone (a removed slide) is deleted.
                    Dictionary<string, string> notes = AnnouncementPreviewPlan.NotesFor(_previewSlides);
                    foreach (string gone in AnnouncementSlideNotesDatabase.Instance.Read(AnnouncementPreviewPlan.NotesKey).Keys)
                        if (!notes.ContainsKey(gone)) notes[gone] = string.Empty;
                    foreach (KeyValuePair<string, string> note in notes)
                        AnnouncementSlideNotesDatabase.Instance.Save(AnnouncementPreviewPlan.NotesKey, note.Key, note.Value);
                }
            }
        }
    }
}
