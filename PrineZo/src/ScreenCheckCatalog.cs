/*
 * Lists the screens the screen check can capture. Each entry pairs a stable id with a factory that
 * opens one form in a demo state. ScreenCheckPlan matches changed file paths against each entry's
 * FormType and Files to pick screens, and falls back to ListedSet when nothing maps; Find resolves
 * a single id. The Open factories are lambdas that run only when invoked, so loading the catalog
 * builds no forms. The order of Screens also sets the order in which the plan returns selected
 * ids.
 */
using System.Drawing;
using System.Windows.Forms;

using PrineZo.Forms;
using PrineZo.Support;

namespace PrineZo;

/// <summary>One form state for release screenshots.</summary>
public sealed class ScreenCheckScreen
{
    /// <summary>
    /// Stable key used by Find, by ListedSet and in plan output. Comparisons on it are ordinal and
    /// case-sensitive. It must stay unique across Screens: Find returns the first entry with a
    /// given id, so a later duplicate could never be found.
    /// </summary>
    public string Id { get; init; }

    /// <summary>
    /// Label for the shot. Several screens share a FormType but each has its own Title, as with the
    /// six worship-planner entries.
    /// </summary>
    public string Title { get; init; }

    /// <summary>
    /// Name of the form class, written with nameof in every entry so that renaming the class
    /// carries through. ScreenCheckPlan compares it with the file name after Forms/ or HelpForms/:
    /// "FormPeople" selects Forms/FormPeople.cs and Forms/FormPeople.Designer.cs, but not
    /// Forms/FormPeopleList.cs.
    /// </summary>
    public string FormType { get; init; }

    /// <summary>
    /// Marks a kiosk screen. Among the entries below, only kiosk-my-info sets it.
    /// </summary>
    public bool Kiosk { get; init; }

    /// <summary>True when the shot must use the logical 16:9 monitor (kiosk, presenter output).</summary>
    public bool LogicalMonitor { get; init; }

    /// <summary>Extra files that select this screen beyond Forms/<see cref="FormType"/>.cs and HelpForms/<see cref="FormType"/>.cs.</summary>
    public string[] Files { get; init; } = Array.Empty<string>();

    /// <summary>
    /// Factory that builds the form in its screen-check state. Many entries call a static
    /// OpenForScreenCheck-style method on the form; others construct the form directly, passing a
    /// flag or mode argument.
    /// </summary>
    public Func<Form> Open { get; init; }
}

/// <summary>Static screen list. Forms open with demo data via OpenForScreenCheck.</summary>
public static class ScreenCheckCatalog
{
    /// <summary>
    /// Ids added when the plan falls back to a default set. Each must also be an Id in Screens,
    /// because the plan builds its result by walking Screens; an id listed here but absent there
    /// would be dropped without notice.
    /// </summary>
    public static readonly string[] ListedSet = ["people", "approval-queue-empty", "approval-queue-row", "kiosk-my-info"];

    /// <summary>
    /// Opens the media library demo form, then overrides its size, so one form can be captured at
    /// several fixed sizes.
    /// </summary>
    private static Form OpenMediaLibraryAt(int width, int height)
    {
        // Uses the same demo opener as the plain media-library entry, so only the size differs
        // between the three media library shots.
        var form = FormMediaLibrary.OpenForScreenCheck();
        // ClientSize sets the inner client area, not the outer window, so the border and title bar
        // are added around the requested size (for example 1200 by 824 for the small entry). The
        // large entry's width comes from MediaLibraryLayout.ClientWidthForColumns.
        form.ClientSize = new Size(width, height);
        return form;
    }

    /// <summary>
    /// Ordered catalog of screens; reordering entries reorders the ids in every plan result.
    /// Entries that share a FormType are all selected by a change to that form's files. For
    /// example, editing Forms/FormWebsiteApproval.cs selects the three approval-queue screens.
    /// </summary>
    public static readonly ScreenCheckScreen[] Screens =
    [
        new() { Id = "people", Title = "People", FormType = nameof(FormPeople), LogicalMonitor = true,
            Files = ["UI/PeopleFormLayout.cs", "Forms/ClassAgeSuggestBoard.cs"],
            Open = () => new FormPeople() },
        new() { Id = "approval-queue-empty", Title = "Approval Queue (empty)", FormType = nameof(FormWebsiteApproval),
            Open = () => FormWebsiteApproval.OpenForScreenCheck(false) },
        new() { Id = "approval-queue-row", Title = "Approval Queue (one sample row)", FormType = nameof(FormWebsiteApproval),
            Open = () => FormWebsiteApproval.OpenForScreenCheck(true) },
        new() { Id = "approval-queue-family", Title = "Approval Queue (family info)", FormType = nameof(FormWebsiteApproval),
            Open = () => FormWebsiteApproval.OpenFamilyInfoForScreenCheck() },
        new() { Id = "family-person-match", Title = "Family info person already on file", FormType = nameof(FormFamilyPersonMatch),
            Open = () => FormFamilyPersonMatch.OpenForScreenCheck() },
        new() { Id = "kiosk-my-info", Title = "Kiosk My Info", FormType = nameof(FormKioskMyInfo), Kiosk = true,
            Open = () => new FormKioskMyInfo(true) },
        new() { Id = "media-library", Title = "Media Library", FormType = nameof(FormMediaLibrary),
            Open = () => FormMediaLibrary.OpenForScreenCheck() },
        new() { Id = "media-library-narrow", Title = "Media Library small", FormType = nameof(FormMediaLibrary),
            Open = () => OpenMediaLibraryAt(1200, 824) },
        new() { Id = "media-library-wide", Title = "Media Library large", FormType = nameof(FormMediaLibrary),
            Open = () => OpenMediaLibraryAt(MediaLibraryLayout.ClientWidthForColumns(5, 17), 900) },
        new() { Id = "media-seasons", Title = "Media seasons", FormType = nameof(FormMediaSeasonEditor),
            Open = () => FormMediaSeasonEditor.OpenForScreenCheck() },
        new() { Id = "worship-planner", Title = "Worship planner", FormType = nameof(FormWorshipPlanner),
            Files = ["Forms/WorshipDeckViewport.cs", "Forms/WorshipDeckPages.cs", "Services/Worship/WorshipItemThumb.cs"],
            Open = () => new FormWorshipPlanner(true, null) },
        new() { Id = "worship-planner-blank", Title = "Worship planner blank plan", FormType = nameof(FormWorshipPlanner),
            Files = ["Forms/WorshipDeckViewport.cs", "Forms/WorshipDeckPages.cs"],
            Open = () => new FormWorshipPlanner(true, "blank") },
        new() { Id = "worship-planner-week", Title = "Worship planner this week", FormType = nameof(FormWorshipPlanner),
            Files = ["Forms/WorshipDeckViewport.cs", "Forms/WorshipDeckPages.cs"],
            Open = () => new FormWorshipPlanner(true, "week") },
        new() { Id = "worship-planner-add", Title = "Worship planner add item", FormType = nameof(FormWorshipPlanner),
            Files = ["Forms/WorshipDeckViewport.cs", "Forms/WorshipDeckPages.cs"],
            Open = () => new FormWorshipPlanner(true, "add") },
        new() { Id = "worship-planner-media", Title = "Worship planner ProPresenter media", FormType = nameof(FormWorshipPlanner),
            Files = ["Forms/WorshipDeckViewport.cs", "Forms/WorshipDeckPages.cs"],
            Open = () => new FormWorshipPlanner(true, "media") },
        new() { Id = "worship-planner-tools", Title = "Worship planner plan tools", FormType = nameof(FormWorshipPlanner),
            Files = ["Forms/WorshipDeckViewport.cs", "Forms/WorshipDeckPages.cs"],
            Open = () => new FormWorshipPlanner(true, "more") },
        new() { Id = "scripture-picker", Title = "Scripture picker", FormType = nameof(FormScripturePicker),
            Open = () => new FormScripturePicker(true) },
        new() { Id = "ccli-report", Title = "CCLI report", FormType = nameof(FormCcliReport),
            Files = ["Forms/WorshipChrome.cs"], Open = () => new FormCcliReport(true) },
        new() { Id = "worship-songs", Title = "Song library", FormType = nameof(FormWorshipSongs),
            Files = ["Forms/WorshipChrome.cs"],
            Open = () => new FormWorshipSongs(true) },
        new() { Id = "worship-song-editor", Title = "Song editor", FormType = nameof(FormWorshipSong),
            Files = ["Forms/WorshipChrome.cs", "Forms/WorshipSlideLookBox.cs", "Forms/HymnalCardGroup.cs"],
            Open = () => FormWorshipSong.OpenForScreenCheck() },
        new() { Id = "song-arrangements", Title = "Song arrangements", FormType = nameof(FormSongArrangements),
            Open = () => FormSongArrangements.OpenForScreenCheck() },
        new() { Id = "songselect", Title = "SongSelect", FormType = nameof(FormSongSelect),
            Files = ["Forms/WorshipChrome.cs"],
            Open = () => FormSongSelect.OpenForScreenCheck() },
        new() { Id = "chosen-clips", Title = "The Chosen clips", FormType = nameof(FormChosenClips),
            Open = () => FormChosenClips.OpenForScreenCheck() },
        new() { Id = "worship-song-fields", Title = "Worship song item", FormType = nameof(FormWorshipItemFields),
            Open = () => FormWorshipItemFields.OpenForScreenCheck() },
        new() { Id = "worship-scripture-fields", Title = "Scripture", FormType = nameof(FormWorshipItemFields),
            Open = () => FormWorshipItemFields.OpenScriptureForScreenCheck() },
        new() { Id = "worship-countdown-fields", Title = "Countdown item", FormType = nameof(FormWorshipItemFields),
            Open = () => FormWorshipItemFields.OpenCountdownForScreenCheck() },
        new() { Id = "worship-video-fields", Title = "Video item", FormType = nameof(FormWorshipItemFields),
            Open = () => FormWorshipItemFields.OpenVideoForScreenCheck() },
        new() { Id = "worship-item-preview", Title = "Worship item preview", FormType = nameof(FormWorshipItemViewer),
            Files = ["Forms/WorshipPreviewPane.cs", "Services/Worship/WorshipViewerChromeLayout.cs"],
            Open = () => FormWorshipItemViewer.OpenForScreenCheck() },
        new() { Id = "worship-countdown-video-preview", Title = "Countdown video preview", FormType = nameof(FormWorshipItemViewer),
            Open = () => FormWorshipItemViewer.OpenCountdownVideoForScreenCheck() },
        new() { Id = "worship-stage-song", Title = "Worship stage song", FormType = nameof(FormWorshipStage),
            Open = () => FormWorshipStage.OpenSongForScreenCheck() },
        new() { Id = "worship-stage-countdown-video", Title = "Worship stage countdown video", FormType = nameof(FormWorshipStage),
            Open = () => FormWorshipStage.OpenCountdownVideoForScreenCheck() },
        new() { Id = "worship-announcements-preview", Title = "Announcements deck preview", FormType = nameof(FormWorshipItemViewer),
            Files = ["Forms/WorshipPreviewPane.cs", "Services/Worship/WorshipViewerChromeLayout.cs"],
            Open = () => FormWorshipItemViewer.OpenAnnouncementsForScreenCheck() },
        new() { Id = "worship-sermon-preview", Title = "Sermon Notes deck preview", FormType = nameof(FormWorshipItemViewer),
            Files = ["Forms/WorshipPreviewPane.cs", "Services/Worship/WorshipViewerChromeLayout.cs"],
            Open = () => FormWorshipItemViewer.OpenSermonForScreenCheck() },
        new() { Id = "worship-prayer-preview", Title = "Prayer Requests deck preview", FormType = nameof(FormWorshipItemViewer),
            Files = ["Forms/WorshipPreviewPane.cs", "Services/Worship/WorshipViewerChromeLayout.cs"],
            Open = () => FormWorshipItemViewer.OpenPrayerForScreenCheck() },
        new() { Id = "sermon-notes", Title = "Sermon notes", FormType = nameof(FormSermonNotes),
            Open = () => FormSermonNotes.OpenForScreenCheck() },
        new() { Id = "prayer-requests", Title = "Prayer requests", FormType = nameof(FormPrayerRequests),
            Open = () => FormPrayerRequests.OpenForScreenCheck() },
        new() { Id = "live-stream", Title = "Live Stream", FormType = nameof(FormLiveStream),
            Files = ["Forms/ScriptureListenPanel.cs", "Forms/ScriptureListenPanel.Designer.cs",
                "Forms/ServiceRecapEditor.cs", "Forms/ServiceRecapEditor.Designer.cs",
                "Forms/ServiceRecapSettingsHost.cs", "Forms/ServiceRecapSettingsHost.Designer.cs"],
            Open = () => FormLiveStream.OpenForScreenCheck() },
        new() { Id = "contact-us", Title = "Contact Us", FormType = nameof(FormContact),
            Open = () => FormContact.OpenForScreenCheck() },
        new() { Id = "app-settings", Title = "App Settings", FormType = nameof(FormApplicationSettings),
            Files = ["Forms/ServiceRecapSettingsHost.cs", "Forms/ServiceRecapSettingsHost.Designer.cs",
                "Forms/ClerkDocumentsSettingsControl.cs", "Forms/ClerkDocumentsSettingsControl.Designer.cs",
                "Forms/FormApplicationSettings.ClerkDocuments.cs"],
            Open = () => new FormApplicationSettings() },
        new() { Id = "church-webmail", Title = "Church webmail", FormType = nameof(FormChurchWebmail),
            Open = () => FormChurchWebmail.OpenForScreenCheck() },
        new() { Id = "presenter-service", Title = "Presenter service list", FormType = nameof(FormPresenterService),
            LogicalMonitor = true,
            Files = ["Services/Worship/WorshipItemThumb.cs"],
            Open = () => FormPresenterService.OpenForScreenCheck() },
        new() { Id = "presenter-fallback", Title = "Presenter fallback slide", FormType = nameof(FormPresenterFallback),
            Open = () => FormPresenterFallback.OpenForScreenCheck() },
        new() { Id = "presenter-output", Title = "Presenter projector", FormType = nameof(FormPresenterOutput),
            LogicalMonitor = true,
            Open = () => FormPresenterOutput.OpenForScreenCheck() },
        new() { Id = "developer", Title = "Developer", FormType = nameof(FormDeveloper),
            Open = () => PrineZo.Forms.FormDeveloper.OpenForScreenCheck() },
        new() { Id = "test-walk-report", Title = "Test walk report", FormType = nameof(FormTestWalkReport),
            Open = () => PrineZo.Forms.FormTestWalkReport.OpenForScreenCheck() },
        new() { Id = "test-mode-banner", Title = "Test mode banner", FormType = nameof(FormTestModeBanner),
            Open = () => PrineZo.Forms.FormTestModeBanner.OpenForScreenCheck() },
        new() { Id = "presenter-stage", Title = "Presenter band stage", FormType = nameof(FormStageDisplay),
            LogicalMonitor = true,
            Open = () => FormStageDisplay.OpenForScreenCheck() },
        new() { Id = "stage-layout", Title = "Stage layout", FormType = nameof(FormStageLayout),
            LogicalMonitor = true,
            Open = () => FormStageLayout.OpenForScreenCheck() },
        new() { Id = "presenter-next-match", Title = "Presenter preview and stage next", FormType = nameof(FormPresenterNextMatch),
            Open = () => FormPresenterNextMatch.OpenForScreenCheck() },
        new() { Id = "clerk-documents", Title = "Church Clerk", FormType = nameof(FormClerkDocuments),
            Open = () => FormClerkDocuments.OpenForScreenCheck() },
        new() { Id = "clerk-roll", Title = "Church Clerk roll", FormType = nameof(FormClerkDocuments),
            Open = () => FormClerkDocuments.OpenRollForScreenCheck() },
        new() { Id = "clerk-roll-phone", Title = "Church Clerk scan with phone", FormType = nameof(FormClerkRollPhone),
            Open = () => FormClerkRollPhone.OpenForScreenCheck() },
        new() { Id = "clerk-link-meetings", Title = "Church Clerk link earlier documents", FormType = nameof(FormClerkLinkMeetings),
            Open = () => FormClerkLinkMeetings.OpenForScreenCheck() },
        new() { Id = "clerk-duplicate", Title = "Church Clerk duplicate file", FormType = nameof(FormClerkDuplicate),
            Open = () => FormClerkDuplicate.OpenForScreenCheck() },
        new() { Id = "clerk-purge", Title = "Church Clerk delete permanently", FormType = nameof(FormClerkPurgeConfirm),
            Open = () => FormClerkPurgeConfirm.OpenForScreenCheck() },
        new() { Id = "clerk-preview", Title = "Church Clerk picture preview", FormType = nameof(FormClerkPreview),
            Open = () => FormClerkPreview.OpenForScreenCheck() },
        new() { Id = "clerk-email", Title = "Church Clerk email", FormType = nameof(FormClerkEmail),
            Open = () => FormClerkEmail.OpenForScreenCheck() },
        new() { Id = "clerk-granola-import", Title = "Church Clerk Granola import", FormType = nameof(FormGranolaImport),
            Open = () => FormGranolaImport.OpenForScreenCheck() },
        new() { Id = "clerk-print-choice", Title = "Church Clerk print files", FormType = nameof(FormClerkPrintChoice),
            Open = () => FormClerkPrintChoice.OpenForScreenCheck() },
        new() { Id = "clerk-document-qr", Title = "Church Clerk document code", FormType = nameof(FormClerkDocumentQr),
            Open = () => FormClerkDocumentQr.OpenForScreenCheck() },
        new() { Id = "clerk-documents-settings", Title = "Church Clerk Settings", FormType = nameof(FormClerkDocumentsSettings),
            Files = ["Forms/ClerkDocumentsSettingsControl.cs", "Forms/ClerkDocumentsSettingsControl.Designer.cs"],
            Open = () => FormClerkDocumentsSettings.OpenForScreenCheck() },
        new() { Id = "clerk-documents-help", Title = "Church Clerk Help", FormType = nameof(HelpForms.FormClerkDocumentsHelp),
            Open = () => PrineZo.HelpForms.FormClerkDocumentsHelp.OpenForScreenCheck() },
        new() { Id = "app-settings-clerk", Title = "App Settings Clerk Documents", FormType = nameof(FormApplicationSettings),
            Files = ["Forms/ClerkDocumentsSettingsControl.cs", "Forms/ClerkDocumentsSettingsControl.Designer.cs",
                "Forms/FormApplicationSettings.ClerkDocuments.cs"],
            Open = () =>
            {
                // The Clerk Documents tab is selected before the form is returned, so the capture
                // shows that tab rather than the settings form's default one. This is what
                // separates this entry from app-settings, which shares its FormType.
                var form = new FormApplicationSettings();
                form.SelectClerkDocumentsTab();
                return form;
            } }
        ];

    /// <summary>
    /// Looks up a screen with a linear scan over Screens. It returns the first entry whose Id
    /// equals the argument exactly, or null when there is none; a null id also returns null.
    /// </summary>
    public static ScreenCheckScreen Find(string id)
    {
        foreach (var screen in Screens)
        {
            // The comparison is ordinal, so "People" does not find the "people" entry.
            if (string.Equals(screen.Id, id, StringComparison.Ordinal))
                return screen;
        }
        return null;
    }
}
