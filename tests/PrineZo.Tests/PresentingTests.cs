/*
 * Drives the announcement, media library, presenter and presentation-PC code through xUnit facts.
 * Most facts call static helpers with literal inputs and compare exact results. Forms are built
 * in-process, and their controls are found by name so a test can press buttons or read state.
 * Facts that touch the church database first call ScratchDatabase and hold the returned scope with
 * using for the whole body. Some facts reach private members by reflection, so renaming those
 * members breaks a test at run time rather than at build time. Files are written under the system
 * temp folder, mostly with random names, and deleted afterwards.
 */
using System.Drawing;
using System.Drawing.Imaging;
using MySqlConnector;
using System.Windows.Forms;
using PrineZo.Forms;
using Xunit;

namespace PrineZo.Tests;

// Announcements, Media Library, presenter and PC display jobs, through the program's own code.
public class PresentingTests
{
    // --- Announcements: the week's slides -------------------------------------------------

    [Fact]
    public void Slide_review_returns_the_edited_words_only_after_they_change()
    {
        // The review form gets a rendered card, a position label and the slide's current words;
        // those words are the baseline the Edit button compares against.
        using var review = new FormAnnouncementSlideReview(UpcomingEventSlideArt.RenderCard("Youth night\nFriday 6:30 PM"),
            "Slide 2 of 9", "Friday 6:30 PM");
        // Showing the form is needed because Button.PerformClick raises Click only when the button
        // can be selected, which requires it to be visible and enabled.
        review.Show();
        // The string indexer searches only the form's direct children by Name, so moving these
        // controls into a panel would make it return null.
        var edit = (Button)review.Controls["ButtonEdit"];
        var words = (TextBox)review.Controls["TextSlideWords"];
        // Before anything is typed, the result reads as Cancel and Edit stays disabled because the
        // words still equal the starting text.
        Assert.Equal(AnnouncementSlideReviewAction.Cancel, review.Result.Action);
        Assert.False(edit.Enabled);

        // The Text setter raises TextChanged synchronously, so Edit is enabled by the time the
        // next line checks it.
        words.Text = "Friday 7:00 PM";
        Assert.True(edit.Enabled);
        edit.PerformClick();

        // The click records both the Edit action and the text as it stood when pressed.
        Assert.Equal(AnnouncementSlideReviewAction.Edit, review.Result.Action);
        Assert.Equal("Friday 7:00 PM", review.Result.EditedText);
    }

    [Fact]
    public void Attendance_prompt_reads_skip_counts_and_rejects_anything_else()
    {
        // Input that equals the skip word and input that is only blank both count as skipped.
        Assert.Equal(WorshipCountSlide.Choice.Skipped, WorshipCountSlide.Interpret("Skip", "Skip", out _));
        Assert.Equal(WorshipCountSlide.Choice.Skipped, WorshipCountSlide.Interpret("  ", "Skip", out _));
        // Surrounding spaces are trimmed before parsing, so " 134 " is saved as 134.
        Assert.Equal(WorshipCountSlide.Choice.Saved, WorshipCountSlide.Interpret(" 134 ", "Skip", out int count));
        Assert.Equal(134, count);
        // A negative number parses as an integer but is still rejected, as is text with words
        // around a number.
        Assert.Equal(WorshipCountSlide.Choice.Invalid, WorshipCountSlide.Interpret("-5", "Skip", out _));
        Assert.Equal(WorshipCountSlide.Choice.Invalid, WorshipCountSlide.Interpret("about 90", "Skip", out _));
    }

    [Fact]
    public void Attendance_slide_lists_the_last_Sundays_newest_first_with_a_dash_for_a_missing_count()
    {
        // A Wednesday reports back to the Sunday before it.
        var sundays = WorshipCountSlide.SundaysEnding(new DateTime(2026, 10, 14), 3);
        // The list starts at the latest Sunday on or before the given day and steps back a week at
        // a time; a Wednesday reaches back three days to its Sunday.
        Assert.Equal(new[] { new DateTime(2026, 10, 11), new DateTime(2026, 10, 4), new DateTime(2026, 9, 27) }, sundays);

        // The block holds one line per count joined by '\n' with no trailing newline, so two
        // counts split into exactly two lines.
        string block = WorshipCountSlide.DateBlock(new[]
        {
            new WorshipSundayCount(sundays[0], 134),
            new WorshipSundayCount(sundays[1], null),
        });
        string[] lines = block.Split('\n');
        Assert.Equal(2, lines.Length);
        Assert.EndsWith("134", lines[0]);
        // A null count is shown as an em dash (U+2014) instead of a number.
        Assert.EndsWith("\u2014", lines[1]);
        // The many-line layout is used only when every line fits the text box.
        Assert.True(WorshipCountSlide.LinesFit(200f, 28f, 4));
        // Read as box height, line height and line count: four lines of 28 take 112, which fits in
        // 200 but not in 100.
        Assert.False(WorshipCountSlide.LinesFit(100f, 28f, 4));
        // A zero line height is refused rather than treated as fitting any number of lines.
        Assert.False(WorshipCountSlide.LinesFit(200f, 0f, 4));
    }

    [Fact]
    public void Event_slide_band_holds_the_caption_and_a_long_title_gets_smaller()
    {
        // Both layouts use the same 960 by 540 page, so their title fonts and rectangles can be
        // compared directly.
        var shortTitle = UpcomingEventSlideLayout.Place(960f, 540f, "Youth night", "Friday, October 16, 6:30 PM");
        var longTitle = UpcomingEventSlideLayout.Place(960f, 540f,
            "Church-wide work day, lunch and afternoon games for every family in the congregation", "Saturday\nMeet at the church");

        // The band must enclose the detail text, and the detail must start below the title.
        Assert.True(shortTitle.Band.Bottom >= shortTitle.Detail.Bottom);
        Assert.True(shortTitle.Detail.Top >= shortTitle.Title.Bottom);
        // The long title is drawn in a smaller font, yet the band still ends within the page
        // height of 540.
        Assert.True(longTitle.TitleFont < shortTitle.TitleFont);
        Assert.True(longTitle.Band.Bottom <= 540f);
        // 960 by 540 is 16:9 and counts as widescreen; 720 by 540 is 4:3 and does not.
        Assert.True(UpcomingEventSlideLayout.IsWidescreen(960f, 540f));
        Assert.False(UpcomingEventSlideLayout.IsWidescreen(720f, 540f));
    }

    [Fact]
    public void Week_plan_names_the_deacon_from_the_roster_or_asks_about_last_months_name()
    {
        var sunday = new DateTime(2026, 10, 18);
        // When the roster supplies both names, the deacon slide body joins them with a space and
        // needs no prompt.
        var fromRoster = AnnouncementWeekPlan.Build(new AnnouncementWeekInput { Sunday = sunday, DeaconFirst = "Ann", DeaconLast = "Lee" });
        var deacon = fromRoster.Single(slide => slide.Kind == AnnouncementSlideKind.Deacon);
        Assert.Equal("Ann Lee", deacon.Body);
        Assert.False(deacon.Prompt);

        // Choose reads the name from the second line of last month's slide text; with a three-word
        // name, the first two words become the first name and the last word the last name. The
        // slide's month is earlier than the Sunday's, so Prompt is set.
        var lastMonth = AnnouncementDeaconChoice.Choose("Deacon of the Month\nMary Ann Smith\nSeptember 2026", "", "", sunday);
        Assert.Equal(("Mary Ann", "Smith", true), (lastMonth.First, lastMonth.Last, lastMonth.Prompt));
        // When the slide's month matches the Sunday's month, the name is current and no prompt is
        // raised.
        var thisMonth = AnnouncementDeaconChoice.Choose("Deacon of the Month\nBob Ray\nOctober 2026", "", "", sunday);
        Assert.False(thisMonth.Prompt);

        // With no roster names and no prior slide text, the deacon slide still appears but asks
        // for a name.
        var empty = AnnouncementWeekPlan.Build(new AnnouncementWeekInput { Sunday = sunday });
        Assert.True(empty.Single(slide => slide.Kind == AnnouncementSlideKind.Deacon).Prompt);
    }

    // --- Media Library ---------------------------------------------------------------------

    [Fact]
    public void Week_deck_is_the_highest_copy_for_that_Sunday_and_a_new_copy_or_PDF_never_takes_a_used_name()
    {
        var sunday = new DateTime(2026, 12, 13);
        string[] decks =
        {
            "Announcements PowerPoint for Dec 13 2026.pptx",
            "Announcements PowerPoint for Dec 13 2026 (2).pptx",
            "~$Announcements PowerPoint for Dec 13 2026 (3).pptx",
            "Announcements PowerPoint for Dec 06 2026 (4).pptx",
            "Notes for Dec 13 2026.pptx",
        };
        // Only names with the deck prefix and this Sunday's date count; the lock file starting
        // with "~$" is skipped even though its "(3)" is higher, so "(2)" wins.
        Assert.Equal(decks[1], AnnouncementWeekFiles.ForSunday(decks, sunday));
        // PriorDeck looks to earlier Sundays and returns the deck dated a week before.
        Assert.Equal(decks[3], AnnouncementWeekFiles.PriorDeck(decks, sunday));
        // No deck carries the following Sunday's date, so the result is null.
        Assert.Null(AnnouncementWeekFiles.ForSunday(decks, sunday.AddDays(7)));

        string folder = Path.Combine(Path.GetTempPath(), "presenting-week");
        string source = Path.Combine(folder, "Announcements PowerPoint for Dec 13 2026.pptx");
        // The exists callback reports every name as free, so the first numbered copy, "(1)", is
        // chosen beside the source.
        Assert.Equal(Path.Combine(folder, "Announcements PowerPoint for Dec 13 2026 (1).pptx"),
            AnnouncementWeekFiles.SaveAsPath(folder, sunday, source, _ => false));
        // Intended gives the PDF name that goes with the deck path.
        string pdf = AnnouncementPdfNames.Intended(source);
        // NextVersion probes " - n.pdf" names through the callback; every name except the " - 3"
        // one reports as taken, so the third version is returned.
        Assert.Equal(Path.Combine(folder, "Announcements PowerPoint for Dec 13 2026 - 3.pdf"),
            AnnouncementPdfNames.NextVersion(pdf, path => !path.EndsWith(" - 3.pdf", StringComparison.Ordinal)));
    }

    [Fact]
    public void Create_finds_the_shipped_template_and_a_deck_saved_for_the_Sunday_is_reopened_or_an_earlier_one_copied()
    {
        var sunday = new DateTime(2026, 12, 20);
        // A fresh random root keeps runs apart, so File.Copy below never meets an existing
        // destination.
        string root = Path.Combine(Path.GetTempPath(), "presenting-start-" + Guid.NewGuid().ToString("N"));
        // The build ships the template in Templates beside PrineZo.exe; the first settings load
        // copies it into the church's announcements folder.
        var settings = new FormApplicationSettings.SettingsData();
        // FillBlankPaths fills the empty settings paths, taking templates from the folder beside
        // the test assembly and placing the announcements folder under root.
        InstalledTemplates.FillBlankPaths(settings, Path.Combine(Path.GetDirectoryName(typeof(InstalledTemplates).Assembly.Location), "Templates"), root);
        string folder = settings.PathToAnnouncementsPowerPoints;
        string template = InstalledTemplates.AnnouncementsTemplatePath(folder);
        // The template path is the announcements folder plus the fixed template file name.
        Assert.Equal(Path.Combine(folder, InstalledTemplates.AnnouncementsTemplateFileName), template);
        // The copied template opens as a deck of nine slides.
        Assert.Equal(9, AnnouncementDeckEditor.Count(template));
        // No deck for the Sunday: Create builds from the template, and a week's start copies it.
        Assert.False(AnnouncementSundayStart.HasSundayDeck(folder, sunday));
        // With no deck yet and no choice passed (null), Resolve plans a copy from the template.
        Assert.True(AnnouncementSundayStart.Resolve(folder, sunday, template, null, false).Copy.FromTemplate);

        string saved = Path.Combine(folder, "Announcements PowerPoint for Dec 20 2026.pptx");
        string prior = Path.Combine(folder, "Announcements PowerPoint for Dec 13 2026.pptx");
        // File.Copy throws if the destination exists; the fresh root rules that out.
        File.Copy(template, saved);
        File.Copy(template, prior);
        Assert.True(AnnouncementSundayStart.HasSundayDeck(folder, sunday));
        // Once a deck for the Sunday exists, passing no choice leaves the result not Ready, so the
        // caller has to ask.
        Assert.False(AnnouncementSundayStart.Resolve(folder, sunday, template, null, false).Ready);
        // Passing true for the first choice reopens the deck already saved for the Sunday.
        Assert.Equal(saved, AnnouncementSundayStart.Resolve(folder, sunday, template, true, false).OpenPath);
        // Passing false and then true replaces that deck with a copy of the previous Sunday's
        // deck, writing over the saved path.
        var replace = AnnouncementSundayStart.Resolve(folder, sunday, template, false, true).Copy;
        Assert.Equal((prior, saved, false), (replace.SourcePath, replace.DestinationPath, replace.FromTemplate));
        // Passing false for both keeps the saved deck and plans a new numbered copy beside it.
        Assert.Equal(Path.Combine(folder, "Announcements PowerPoint for Dec 20 2026 (1).pptx"),
            AnnouncementSundayStart.Resolve(folder, sunday, template, false, false).Copy.DestinationPath);
        Directory.Delete(root, true);
    }

    [Fact]
    public void Announcements_added_in_the_preview_are_read_back_from_the_saved_notes_and_a_removed_one_is_not()
    {
        // The notes table lives in the database, so this fact needs the scratch schema.
        using var scope = ScratchDatabase();
        var notesDb = AnnouncementSlideNotesDatabase.Instance;
        // Passing null with the saved notes yields the default slides plus any custom ones read
        // back.
        var slides = AnnouncementPreviewPlan.Arrange(null, notesDb.Read(AnnouncementPreviewPlan.NotesKey));
        // The body holds a tab so the read-back below checks that tabs survive the notes format.
        var picnic = new AnnouncementPreviewSlide { Key = AnnouncementPreviewPlan.NewCustomKey(), Title = "Fall picnic", Body = "Saturday\tnoon" };
        // This slide is saved excluded, to check that the Included flag round-trips.
        var coats = new AnnouncementPreviewSlide { Key = AnnouncementPreviewPlan.NewCustomKey(), Title = "Coat drive", Included = false };
        slides.Add(picnic);
        slides.Add(coats);
        // NotesFor turns the slide list into key and text pairs; Save returns true when the row is
        // written.
        foreach (var note in AnnouncementPreviewPlan.NotesFor(slides))
            Assert.True(notesDb.Save(AnnouncementPreviewPlan.NotesKey, note.Key, note.Value));

        var back = AnnouncementPreviewPlan.Arrange(null, notesDb.Read(AnnouncementPreviewPlan.NotesKey));
        // Custom slides come back after the rest, in the order they were added.
        Assert.Equal(new[] { "Fall picnic", "Coat drive" }, back.Skip(back.Count - 2).Select(slide => slide.Title));
        // The tab in the body is still there after the round trip.
        Assert.Equal("Saturday\tnoon", back.Single(slide => slide.Key == picnic.Key).Body);
        Assert.False(back.Single(slide => slide.Key == coats.Key).Included);

        // Removing a slide in the preview saves its note empty, which deletes it.
        Assert.True(notesDb.Save(AnnouncementPreviewPlan.NotesKey, coats.Key, ""));
        Assert.True(notesDb.Save(AnnouncementPreviewPlan.NotesKey, picnic.Key, ""));
        // After both notes are saved empty, neither key appears in the arranged list.
        Assert.DoesNotContain(AnnouncementPreviewPlan.Arrange(null, notesDb.Read(AnnouncementPreviewPlan.NotesKey)),
            slide => slide.Key == coats.Key || slide.Key == picnic.Key);
    }

    [Fact]
    public void Tag_box_splits_on_commas_and_semicolons_and_drops_repeats()
    {
        // Commas and semicolons both split, pieces are trimmed, empties dropped, and a repeat that
        // differs only in case ("easter") is dropped, keeping the first spelling.
        Assert.Equal(new[] { "Easter", "sunrise", "Choir" }, MediaTagText.Parse(" Easter, sunrise;easter ,, Choir "));
        // Join trims each tag, skips empty and null entries, and separates the rest with a comma
        // and space.
        Assert.Equal("Easter, Choir", MediaTagText.Join(new[] { " Easter ", "", null, "Choir" }));
        // Text made only of separators and spaces holds no tag.
        Assert.False(MediaTagText.HasAny(" , ; "));
        Assert.True(MediaTagText.HasAny(new[] { "", "logo" }));
    }

    [Fact]
    public void Library_window_sized_for_three_columns_shows_three_columns()
    {
        // The scroll bar width is passed in so the column count reflects the space left once the
        // bar shows.
        const int scrollBar = 17;
        // ClientWidthForColumns gives the window client width meant to hold exactly three card
        // columns.
        int client = MediaLibraryLayout.ClientWidthForColumns(3, scrollBar);
        // The grid width is the client width minus a margin on each side, the editor panel and the
        // editor's right margin.
        int grid = client - MediaLibraryLayout.Margin * 2 - MediaLibraryLayout.EditorWidth - MediaLibraryLayout.EditorRightMargin;
        var tile = MediaLibraryLayout.ColumnsFor(grid, 8, 12, scrollBar);

        // Feeding that grid width back must give the three columns it was sized for.
        Assert.Equal(3, tile.Columns);
        // The picture and title rectangles must fit inside the card's own size.
        Assert.True(tile.Picture.Right <= tile.CardWidth && tile.Title.Bottom <= tile.CardHeight);
        // The designer's 760-pixel grid holds four cards.
        Assert.Equal(4, MediaLibraryLayout.ColumnsFor(760, 8, 12, scrollBar).Columns);
        // The editor preview is 16:9 inside the panel's margins.
        Assert.Equal(new Rectangle(16, 32, 368, 207), MediaLibraryLayout.PreviewPicture(400, 16, 32));
    }

    [Fact]
    public void A_pick_started_while_the_library_is_hidden_keeps_the_bottom_bar_the_library_shows()
    {
        using var scope = ScratchDatabase();
        // The library is built with false and never shown, so it stays hidden for the whole fact.
        using var library = new FormMediaLibrary(false);
        // CaptureBrowse is private, so it is found and invoked by reflection; its snapshot exposes
        // a Bar property mapping button names to visibility.
        var snap = typeof(FormMediaLibrary).GetMethod("CaptureBrowse", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(library, null)!;
        var bar = (Dictionary<string, bool>)snap.GetType().GetProperty("Bar")!.GetValue(snap)!;

        // A hidden form reads every button as hidden; the snapshot keeps what browsing shows.
        Assert.False(library.Visible);
        // Add and Close belong to the browse bar and read as shown, while Choose, used only when
        // picking, reads as hidden.
        Assert.True(bar["ButtonAdd"]);
        Assert.True(bar["ButtonClose"]);
        Assert.False(bar["ButtonChoose"]);
    }

    [Fact]
    public void Media_is_cleared_for_a_use_only_with_a_known_licence_that_allows_it_and_has_not_run_out()
    {
        var today = new DateTime(2026, 10, 18);
        var licensed = new MediaRights { License = "Licensed", AllowedUses = new List<string> { "Slides", "Stream" }, Expires = today };
        // Use names match without regard to case, and the licence is still valid on its expiry
        // day.
        Assert.True(MediaRightsRules.ClearedFor(licensed, "slides", today));
        // A use missing from the allowed list is not cleared.
        Assert.False(MediaRightsRules.ClearedFor(licensed, "Print", today));
        // The day after expiry the same use is refused.
        Assert.False(MediaRightsRules.ClearedFor(licensed, "Slides", today.AddDays(1)));
        // Once past its expiry date, the item's badge is the expired key.
        Assert.Equal(MediaRightsRules.ExpiredKey, MediaRightsRules.BadgeKey(new MediaItem { Rights = licensed }, today.AddDays(1)));

        var minor = new MediaRights { License = "Church-owned", MinorShown = true, AllowedUses = new List<string> { "Slides" } };
        // A minor shown with no release on file blocks clearance, even with a known licence and an
        // allowed use.
        Assert.False(MediaRightsRules.ClearedFor(minor, "Slides", today));
        // The warning for that case is the no-release key.
        Assert.Equal(MediaRightsRules.NoReleaseKey, MediaRightsRules.WarningKey(minor, today));
        // Rights with nothing filled in warn with the unknown key.
        Assert.Equal(MediaRightsRules.UnknownKey, MediaRightsRules.WarningKey(new MediaRights(), today));
    }

    [Fact]
    public void Rights_rows_read_back_in_the_licence_vocabulary_with_raw_flags()
    {
        // The arguments mix types as raw rows do: spaced and differently cased licence text, a
        // padded credit, 1L for true, null for false, the string "true", uses with a repeat and
        // two separators, and an expiry carrying a time.
        var row = MediaRightsRead.Row(" church owned ", " Lightstock ", 1L, null, "true", "Slides; slides, Print", new DateTime(2027, 1, 1, 13, 0, 0));
        // The licence is mapped onto its vocabulary spelling, with the hyphen and capital
        // restored.
        Assert.Equal("Church-owned", row.License);
        Assert.Equal("Lightstock", row.Credit);
        Assert.True(row.PeopleShown);
        Assert.False(row.MinorShown);
        Assert.True(row.ReleaseOnFile);
        // Uses are split and deduplicated without regard to case, keeping the first spelling.
        Assert.Equal(new[] { "Slides", "Print" }, row.AllowedUses);
        // The time of day is dropped from the expiry.
        Assert.Equal(new DateTime(2027, 1, 1), row.Expires);
        // A licence outside the vocabulary reads back as Unknown.
        Assert.Equal("Unknown", MediaRightsRead.ReadBack(new MediaRights { License = "Borrowed" }).License);
        // An abandoned pick keeps the committed licence.
        Assert.Equal(3, MediaRightsRead.LicenseToSave(-1, 3));
    }

    // The library, season and stage-layout jobs store in the church database; these run them
    // against a scratch schema on this machine's MariaDB (root over the local socket).
    private static IDisposable ScratchDatabase()
    {
        // Connects as root over the local Unix socket with SSL off.
        const string server = "Server=/run/mysqld/mysqld.sock;Protocol=Unix;User ID=root;SslMode=None;";
        using (var connection = new MySqlConnection(server))
        {
            connection.Open();
            // IF NOT EXISTS lets every fact reuse one schema, so rows from earlier runs can
            // remain; facts use random tags and names for that reason.
            using var create = new MySqlCommand("CREATE DATABASE IF NOT EXISTS prinezo_presenting_tests", connection);
            create.ExecuteNonQuery();
        }
        // The database name is appended to the same server string, and the returned scope is what
        // callers dispose.
        return PrineZoDatabase.UseConnection(server + "Database=prinezo_presenting_tests;");
    }

    [Fact]
    public void Imported_picture_is_found_again_by_its_tag_and_an_import_without_tags_is_refused()
    {
        using var scope = ScratchDatabase();
        string file = Path.Combine(Path.GetTempPath(), "presenting-harvest.png");
        // A blank 320 by 180 PNG is enough input for image preparation.
        using (var bitmap = new Bitmap(320, 180)) bitmap.Save(file, ImageFormat.Png);
        // The error text is passed as the assertion message, so a failure shows why preparation
        // failed.
        Assert.True(MediaImagePrep.TryPrepare(file, out PreparedMediaImage image, out string error), error);
        // A random suffix keeps rows left by earlier runs from matching the search below.
        string tag = "harvest" + Guid.NewGuid().ToString("N").Substring(0, 8);

        // Tags that are only blank or empty count as none, and Add returns -1 instead of an id.
        Assert.Equal(-1, MediaLibraryDatabase.Instance.Add(image, "Photo", "admin", "", new[] { " ", "" }));
        int id = MediaLibraryDatabase.Instance.Add(image, "Photo", "admin", "", new[] { tag, "autumn" });

        Assert.True(id > 0);
        // Searching the upper-case tag still finds the item, so tag search ignores case; the match
        // must be this one id alone.
        var found = MediaLibraryDatabase.Instance.Search(tag.ToUpperInvariant(), "All", out string searchError);
        Assert.Equal("", searchError);
        Assert.Equal(new[] { id }, found.Select(item => item.Id));
        // A kind filter of Video excludes the item added as a Photo.
        Assert.Empty(MediaLibraryDatabase.Instance.Search(tag, "Video", out _));
        // Deleting the row keeps the shared schema from growing with each run.
        Assert.True(MediaLibraryDatabase.Instance.Delete(id));
    }

    [Fact]
    public void Collection_needs_a_name_and_a_tag_gathers_pictures_by_that_tag_and_refuses_a_second_of_the_same_name()
    {
        using var scope = ScratchDatabase();
        var library = MediaLibraryDatabase.Instance;
        string name = "Youth " + Guid.NewGuid().ToString("N").Substring(0, 6);
        // A blank name is refused with the need-name message and -1.
        Assert.Equal(-1, library.AddCollection("  ", "youth", out string noName));
        Assert.Equal(Strings.MediaLibrary_CollectionNeedName, noName);
        // Tag text that is only separators counts as no tag.
        Assert.Equal(-1, library.AddCollection(name, " ; ", out string noTag));
        Assert.Equal(Strings.MediaLibrary_CollectionNeedTag, noTag);

        // The same separators split the collection's tags, giving two here.
        int id = library.AddCollection(name, "youth, retreat", out string error);
        Assert.True(id > 0, error);
        var collection = library.ListCollections().Single(c => c.Id == id);
        // These items exist only in memory; counting needs no database rows.
        var pictures = new[] { new MediaItem { Id = 1, Tags = new[] { "Retreat" } }, new MediaItem { Id = 2, Tags = new[] { "choir" } } };
        // The first item matches "retreat" despite the capital, the second matches neither tag, so
        // the count is 1.
        Assert.Equal(1, MediaCollection.Count(pictures, collection));
        // A second collection with the same name is refused with the duplicate message.
        Assert.Equal(-1, library.AddCollection(name, "other", out string taken));
        Assert.Equal(Strings.MediaLibrary_CollectionDuplicate, taken);
        Assert.True(library.DeleteCollection(id));
    }

    [Fact]
    public void Renamed_and_hidden_season_is_read_back_after_a_save()
    {
        using var scope = ScratchDatabase();
        // Every read here passes force: true, and the "lent" row must be present exactly once.
        var rows = MediaSeasonDatabase.Instance.Load(force: true).Seasons;
        var lent = rows.Single(row => row.Key == "lent");
        lent.Name = "Lenten weeks";
        lent.Hidden = true;

        // SaveAsync is waited on through Result, which blocks until the save finishes.
        Assert.Equal(MediaSeasonSaveResult.Saved, MediaSeasonDatabase.Instance.SaveAsync(rows).Result);
        var back = MediaSeasonDatabase.Instance.Load(force: true);
        // Reached shows the load actually got rows from the database.
        Assert.True(back.Reached);
        var saved = back.Seasons.Single(row => row.Key == "lent");
        Assert.Equal("Lenten weeks", saved.Name);
        Assert.True(saved.Hidden);

        // Clearing the name and showing the season again puts the row back, so later runs against
        // the same schema start from the default.
        saved.Name = "";
        saved.Hidden = false;
        Assert.Equal(MediaSeasonSaveResult.Saved, MediaSeasonDatabase.Instance.SaveAsync(back.Seasons).Result);
        // A blank name goes back to the season's own English name.
        Assert.Equal("Lent", MediaSeasonDatabase.Instance.Load(force: true).Seasons.Single(row => row.Key == "lent").Name);
    }

    // --- Presenter -------------------------------------------------------------------------
    [Fact]
    public void Stage_layout_is_saved_and_read_back_and_two_layouts_with_one_name_are_refused()
    {
        using var scope = ScratchDatabase();
        // Reached must be true, or the presets below would not reflect the database.
        var stored = StageLayoutDatabase.Instance.Load();
        Assert.True(stored.Reached);
        // Every stored row id is passed to Save as the second argument, and afterwards the load
        // holds only the new layout, as Single requires.
        var old = stored.Presets.Select(p => p.RowId).ToList();
        var side = StageLayoutProfile.Classic();
        side.Name = "Side " + Guid.NewGuid().ToString("N").Substring(0, 6);
        side.Kind = "side";
        side.ShowClock = false;

        // The third argument is false in both saves here.
        Assert.Equal(StageLayoutSaveResult.Saved, StageLayoutDatabase.Instance.Save(new[] { side }, old, false));
        var back = StageLayoutDatabase.Instance.Load().Presets.Single();
        Assert.Equal(side.Name, back.Name);
        Assert.Equal("side", back.Kind);
        Assert.False(back.ShowClock);

        // The second name differs only in case, so names are compared without regard to case.
        var twin = StageLayoutProfile.Classic();
        twin.Name = side.Name.ToUpperInvariant();
        // Passing no ids to remove keeps the saved layout, so it clashes with the new one.
        Assert.Equal(StageLayoutSaveResult.NameTaken, StageLayoutDatabase.Instance.Save(new[] { back, twin }, Array.Empty<int>(), false));
    }

    [Fact]
    public void Stage_chords_stay_over_their_own_line_when_the_first_line_has_none()
    {
        // The chord text starts with a newline, so the first lyric line has no chords and "G
        // C" lands above the second line instead of moving up to the first.
        Assert.Equal("Amazing grace\nG      C\nHow sweet the sound",
            SongStageChart.StageText("Amazing grace\nHow sweet the sound", "\nG      C", "lyrics"));
    }

    [Fact]
    public void Stored_stage_layout_with_a_fractional_next_size_percent_still_reads()
    {
        var read = StageLayoutProfile.TryReadStored("{\"Name\":\"Side\",\"CurrentSizePt\":60,\"NextSizePercent\":72.5}");
        // The stored percent is 72.5, not a whole number, and must still parse.
        Assert.NotNull(read);
        // 72 percent of 60 is 43.2 and would round to 43; the expected 44 shows the percent rounds
        // half away from zero to 73 rather than to the even 72.
        Assert.Equal("Side", read!.Name);
        // 73 percent of 60 points, rounded.
        Assert.Equal(44, read.NextSizePt);
    }

    [Fact]
    public void Fallback_slide_is_kept_in_its_file_and_a_damaged_file_reads_as_blank()
    {
        string file = Path.Combine(Path.GetTempPath(), "presenting-fallback-" + Guid.NewGuid().ToString("N") + ".json");
        // Save trims the surrounding spaces and the trailing newline from the text.
        Assert.True(PresenterFallbackStore.Save(new PresenterFallbackSlide { Text = "  Welcome to worship \n", FadeMilliseconds = 800 }, file));
        var back = PresenterFallbackStore.Load(file);
        Assert.Equal("Welcome to worship", back.Text);
        Assert.Equal(800, back.FadeMilliseconds);

        // Truncated JSON stands in for a damaged file.
        File.WriteAllText(file, "{ \"Text\": ");
        // Load returns a blank slide instead of throwing.
        Assert.Equal("", PresenterFallbackStore.Load(file).Text);
        File.Delete(file);
    }

    [Fact]
    public void Presenter_covers_again_after_its_cover_window_was_closed_and_closes_when_disposed_twice()
    {
        // The presenter form is taken from the screen-check catalog by its id.
        var presenter = ScreenCheckCatalog.Find("presenter-service").Open();
        presenter.Show();
        // Find with true searches nested containers, unlike the string indexer used earlier.
        void Press(string name) => ((Button)presenter.Controls.Find(name, true).Single()).PerformClick();
        // Black opens a PresenterCoverVeil form, found here through Application.OpenForms.
        Press("ButtonPresenterBlack");
        var veil = Application.OpenForms.OfType<PresenterCoverVeil>().Single();
        // The veil is closed from outside, as if the user shut it.
        veil.Close();

        // After Previous, Black must bring up a live, visible cover rather than reuse the closed
        // one.
        Press("ButtonPresenterPrevious");
        Press("ButtonPresenterBlack");

        Assert.Contains(Application.OpenForms.OfType<PresenterCoverVeil>(), cover => cover.Visible && !cover.IsDisposed);
        // Close on a modeless form that was shown disposes it, so the Dispose that follows is a
        // second disposal and must not throw.
        presenter.Close();
        presenter.Dispose();
        Assert.True(presenter.IsDisposed);
    }


    [Fact]
    public void Deck_page_render_loop_runs_once_and_takes_one_more_pass_for_scrolling_during_it()
    {
        // NoteScroll returns true only when it starts the loop; while the loop runs, later scrolls
        // are just remembered.
        var pace = new DeckRenderPace();
        Assert.True(pace.NoteScroll());      // starts the loop
        Assert.False(pace.NoteScroll());     // already running: only remembered
        Assert.False(pace.NoteScroll());
        // NoteFinished returns true when scrolls arrived during the pass, asking for one more.
        Assert.True(pace.NoteFinished());    // one more pass for the scrolling
        Assert.False(pace.NoteFinished());   // nothing new: the loop ends
        Assert.False(pace.Busy);

        // After the loop ends, the next scroll starts it again.
        Assert.True(pace.NoteScroll());
        // Cancel clears Busy, so the following scroll starts a fresh loop.
        pace.Cancel();
        Assert.False(pace.Busy);
        Assert.True(pace.NoteScroll());
    }

    [Fact]
    public void Slide_sits_letterboxed_in_the_middle_of_any_preview_area()
    {
        // A wide area bounds the height: 540 high gives 960 wide at 16:9, centred with (1280 -
        // 960) / 2 = 160 on each side.
        Assert.Equal(new Rectangle(160, 0, 960, 540), PresenterPreviewFrame.Slide(new Rectangle(0, 0, 1280, 540)));
        // A tall area bounds the width: 640 wide gives 360 high, placed (620 - 360) / 2 = 130
        // down, with the area's x of 10 kept.
        Assert.Equal(new Rectangle(10, 130, 640, 360), PresenterPreviewFrame.Slide(new Rectangle(10, 0, 640, 620)));
        // An empty area still yields a 1 by 1 rectangle.
        Assert.Equal(new Rectangle(0, 0, 1, 1), PresenterPreviewFrame.Slide(Rectangle.Empty));
    }

    [Fact]
    public void Picture_card_shows_the_picture_itself()
    {
        string file = Path.Combine(Path.GetTempPath(), "presenter-picture-" + Guid.NewGuid().ToString("N") + ".png");
        using (var picture = new Bitmap(160, 90))
        {
            // A solid red picture makes any pixel of a scaled copy read red.
            using (var graphics = Graphics.FromImage(picture)) graphics.Clear(Color.Red);
            picture.Save(file, ImageFormat.Png);
        }
        try
        {
            // The card is 64 by 36, the same shape as the 160 by 90 picture.
            using var card = (Bitmap)PresenterSlideThumbs.Render(new PresenterSlideFace { Mode = "picture", Path = file }, 64, 36);
            // ToArgb is compared because Color equality also compares whether a colour is named,
            // and Color.Red is named while GetPixel returns an unnamed colour.
            Assert.Equal(Color.Red.ToArgb(), card.GetPixel(32, 18).ToArgb());
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void Stage_view_shows_the_next_slide_words_inside_the_item_and_the_next_song_and_countdown()
    {
        // The current song is item 1; the speaker item between lets the next-song lookup skip a
        // non-song to reach item 3.
        var lines = new[]
        {
            new PresenterLine { Title = "Welcome", Kind = "text" },
            new PresenterLine { Title = "Amazing Grace", Kind = "song" },
            new PresenterLine { Title = "Sermon", Kind = "speaker" },
            new PresenterLine { Title = "How Great Thou Art", Kind = "song" },
        };
        // The slide source offers two text slides, so slide index 1 has words to show.
        var slides = new FakeSlides(new[] { "Verse one", "Chorus" });
        var now = new DateTime(2026, 10, 18, 10, 20, 0);
        // Current and next cues share item 1, with the next cue one slide further on.
        var current = new PresenterCue { ItemIndex = 1, Title = "Amazing Grace", Kind = "song", SlideIndex = 0, SlideCount = 2, SlidesReady = true };
        var next = new PresenterCue { ItemIndex = 1, Title = "Amazing Grace", Kind = "song", SlideIndex = 1, SlideCount = 2, SlidesReady = true };

        // The service starts ten minutes after now, so the countdown reads 10:00.
        var view = StageView.Build(lines, current, next, slides, now.AddMinutes(10), now, "Key change", System.Globalization.CultureInfo.InvariantCulture);
        Assert.Equal("Verse one", view.CurrentLyrics);
        Assert.True(view.NextSlideSameItem);
        // Because the next cue is in the same item, its slide's words are shown.
        Assert.Equal("Chorus", view.NextSlideWords);
        // The next song is the first song line after the current item, passing over the sermon.
        Assert.Equal("How Great Thou Art", view.NextSongTitle);
        Assert.Equal("10:00", view.CountdownClock);
        Assert.False(view.ServiceHasStarted);

        // A next cue in a different item gives no next-slide words.
        var nextItem = new PresenterCue { ItemIndex = 2, Title = "Sermon", SlideCount = 1 };
        // A start one minute before now means the service has begun.
        var started = StageView.Build(lines, current, nextItem, slides, now.AddMinutes(-1), now, "", System.Globalization.CultureInfo.InvariantCulture);
        Assert.Equal(string.Empty, started.NextSlideWords);
        Assert.True(started.ServiceHasStarted);
        // One hour, one minute and 4.2 seconds reads as 1:01:05: a partial second rounds up, and
        // the hours are not zero-padded.
        Assert.Equal("1:01:05", StageView.Countdown(new TimeSpan(1, 1, 4).Add(TimeSpan.FromMilliseconds(200)), System.Globalization.CultureInfo.InvariantCulture));
    }

    [Fact]
    public void Service_start_is_the_earliest_planned_time_on_the_service_day_or_none()
    {
        var day = new DateTime(2026, 10, 18, 15, 30, 0);
        var times = new TimeSpan?[] { new TimeSpan(10, 45, 0), null, new TimeSpan(10, 30, 0) };
        // The earliest non-null time is placed on the given day's date; the day's own time of day
        // plays no part.
        Assert.Equal(new DateTime(2026, 10, 18, 10, 30, 0), StageView.PlanStart(day, times));
        // With no planned times at all, there is no start.
        Assert.Null(StageView.PlanStart(day, new TimeSpan?[] { null }));
    }

    /// <summary>
    /// Serves a fixed word list as text slides, with the slide index fixed at 0.
    /// </summary>
    private sealed class FakeSlides : IStageSlideSource
    {
        private readonly string[] _words;
        public FakeSlides(string[] words) { _words = words; }
        /// <summary>
        /// The empty accessors drop every handler, so subscribers are never called.
        /// </summary>
        public event EventHandler SlidesChanged { add { } remove { } }
        public int SlideIndex => 0;
        public int SlideCount => _words.Length;
        public bool SlidesReady => true;
        public IReadOnlyList<string> TextSlides => _words;
        /// <summary>
        /// The first word list entry is the current slide, so an empty list would throw here.
        /// </summary>
        public string CurrentSlideWords => _words[0];
        public string CurrentSection => string.Empty;
        public string SectionAt(int index) => string.Empty;
        public string StageChordsAt(int index) => string.Empty;
    }

    [Fact]
    public void Saved_monitor_matches_on_serial_then_connector_and_never_across_models()
    {
        var saved = EdidIdentity.Create("DEL", "U2720Q", "ABC123", "DP-1");
        // Case is ignored, and a matching serial is Exact even on a different connector.
        Assert.Equal(EdidMatchQuality.Exact, EdidMatcher.Compare(saved, EdidIdentity.Create("del", "U2720Q", "abc123", "HDMI-1")));
        // Same model and connector but a different serial is no match; the connector does not
        // rescue a serial mismatch.
        Assert.Equal(EdidMatchQuality.None, EdidMatcher.Compare(saved, EdidIdentity.Create("DEL", "U2720Q", "XYZ999", "DP-1")));
        // With both serials blank, the connector decides, compared without regard to case.
        Assert.Equal(EdidMatchQuality.ByConnector, EdidMatcher.Compare(EdidIdentity.Create("DEL", "U2720Q", "", "DP-1"), EdidIdentity.Create("DEL", "U2720Q", "", "dp-1")));
        // A different model is no match even when serial and connector agree.
        Assert.Equal(EdidMatchQuality.None, EdidMatcher.Compare(saved, EdidIdentity.Create("DEL", "P2419H", "ABC123", "DP-1")));
    }

    [Fact]
    public void Slide_file_that_is_not_there_is_reported_missing_not_as_out_of_its_purpose_folder()
    {
        // The random folder never exists, so the file is missing.
        string path = Path.Combine(Path.GetTempPath(), "prinezo-gone-" + Guid.NewGuid().ToString("N"), "slides", "announcements", "welcome.slide");
        // ReadFile reports problems as issues instead of throwing; exactly one is expected.
        var issue = Assert.Single(SlideDescriptorReader.ReadFile(path).Issues);
        // The single issue must carry a different id from "V-20".
        Assert.NotEqual("V-20", issue.Id);
        // The message names the path so the missing file can be found.
        Assert.Contains(path, issue.Message);
    }

    [Fact]
    public void Deck_view_of_a_long_deck_keeps_only_some_page_pictures()
    {
        string folder = Path.Combine(Path.GetTempPath(), "prinezo-deck-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string pdf = Path.Combine(folder, "long.pdf");
        try
        {
            using (var document = new PdfSharp.Pdf.PdfDocument())
            {
                // Forty pages give the cache more than it keeps at once.
                for (int i = 0; i < 40; i++)
                {
                    var page = document.AddPage();
                    using var graphics = PdfSharp.Drawing.XGraphics.FromPdfPage(page);
                    // Each page is filled edge to edge, so every render has content.
                    graphics.DrawRectangle(PdfSharp.Drawing.XBrushes.Navy, 0, 0, page.Width.Point, page.Height.Point);
                }
                document.Save(pdf);
            }
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // WorshipDeckPages is not accessible here, so it is loaded by name from the assembly
            // that holds WorshipDeckViewport.
            var type = typeof(WorshipDeckViewport).Assembly.GetType("PrineZo.WorshipDeckPages")!;
            // The constructor takes one string, passed as "DeckPages".
            using var pages = (Control)Activator.CreateInstance(type, "DeckPages")!;
            // The private _pace and _cache fields are read by reflection; the cache is keyed by
            // page index.
            var pace = (DeckRenderPace)type.GetField("_pace", flags)!.GetValue(pages)!;
            var cache = (System.Collections.IDictionary)type.GetField("_cache", flags)!.GetValue(pages)!;
            // Runs the start action on a pool thread and waits, then polls every 5 ms for up to
            // 120 seconds until a pass has ended and at least one page is kept.
            void Settle(Action start)
            {
                // The render loop runs on the pool; a pass is over once pages are kept and it is no longer busy.
                Task.Run(start).Wait();
                var watch = System.Diagnostics.Stopwatch.StartNew();
                while (watch.Elapsed < TimeSpan.FromSeconds(120) && (pace.Busy || cache.Count == 0))
                {
                    Thread.Sleep(5);
                }
            }
            // Open is invoked by reflection because the type cannot be named here.
            Settle(() => type.GetMethod("Open")!.Invoke(pages, new object[] { pdf }));
            int kept = cache.Count;
            // More than a couple of pages and fewer than all 40 must be kept.
            Assert.InRange(kept, 3, 39);
            // Scrolling to the last page draws it and lets an older page go, so the count holds.
            Settle(() => type.GetMethod("SetOffset", flags)!.Invoke(pages, new object[] { int.MaxValue }));
            // Page 39 is the last of 40, counted from zero.
            Assert.True(cache.Contains(39));
            // The kept count is unchanged after scrolling.
            Assert.Equal(kept, cache.Count);
        }
        finally { Directory.Delete(folder, true); }
    }

    [Fact]
    public void Live_scripture_cards_rebuilt_let_go_of_the_old_cards_and_their_fonts()
    {
        // The panel is disposed at the end through using.
        using var panel = new ScriptureListenPanel(true);
        // A spoken reference builds the first set of cards.
        panel.AcceptTranscript("Turn to John chapter three verse sixteen");
        var cards = panel.Controls.Find("PanelScriptureCards", true).Single();
        // The first card and the font of its first child are kept to check after the rebuild.
        var old = cards.Controls.Cast<Control>().First();
        var font = old.Controls.Cast<Control>().First().Font;
        // A second reference rebuilds the cards.
        panel.AcceptTranscript("and Romans chapter eight verse twenty-eight");
        Assert.True(old.IsDisposed);
        // GetHeight on a disposed font throws ArgumentException, which shows the old font was
        // disposed with its card.
        Assert.Throws<ArgumentException>(() => font.GetHeight());
    }

    // --- PC displays -----------------------------------------------------------------------

    [Fact]
    public void Wall_calendar_settings_are_trimmed_and_bad_values_read_as_defaults()
    {
        // Text values arrive padded, the fit name is not a known one, and the overlay value is out
        // of range.
        var look = WallCalendarAppearance.FromStored(" C:\\Pictures\\hall.jpg ", "sideways", " Segoe UI ", 0, false, false,
            " Dark ", 250, true, 5, 30, " DISPLAY2 ");
        Assert.Equal("C:\\Pictures\\hall.jpg", look.WallpaperPath);
        // An unknown fit name reads as fill.
        Assert.Equal(WallCalendarWallpaper.FitFill, look.WallpaperFit);
        // The out-of-range overlay reads as the default percent.
        Assert.Equal(WallCalendarTheme.DefaultOverlayPercent, look.OverlayOpacity);
        Assert.Equal("DISPLAY2", look.DisplayId);
    }

    [Fact]
    public void Presentation_pc_pulls_once_after_the_pull_time_and_looks_again_until_the_service()
    {
        var sunday = new DateTime(2026, 10, 18);
        var pullTime = new TimeSpan(7, 0, 0);
        // A pull day is any day whose weekday is in the list.
        bool due = LorleVel.HostedDb.PresentationPullRules.IsPullDay(new[] { DayOfWeek.Sunday }, sunday.AddHours(8));
        Assert.True(due);
        Assert.False(LorleVel.HostedDb.PresentationPullRules.IsPullDay(new[] { DayOfWeek.Sunday }, sunday.AddDays(1)));

        // Before the pull time nothing is due, even with no earlier pull.
        Assert.False(LorleVel.HostedDb.PresentationPullRules.DueAtClock(due, pullTime, sunday.AddHours(6.5), null));
        // After the pull time, a last pull a week old makes a pull due again.
        Assert.True(LorleVel.HostedDb.PresentationPullRules.DueAtClock(due, pullTime, sunday.AddHours(8), sunday.AddDays(-7).AddHours(7)));
        // A pull already made after today's pull time means no second one.
        Assert.False(LorleVel.HostedDb.PresentationPullRules.DueAtClock(due, pullTime, sunday.AddHours(8), sunday.AddHours(7.1)));

        DateTime start = sunday.AddHours(10.5);
        // With the service at 10:30, a look 18 minutes before now is due again.
        Assert.True(LorleVel.HostedDb.PresentationPullRules.DueDetect(due, sunday.AddHours(9), start, sunday.AddHours(8.7)));
        // A look 6 minutes before now is not yet due again.
        Assert.False(LorleVel.HostedDb.PresentationPullRules.DueDetect(due, sunday.AddHours(9), start, sunday.AddHours(8.9)));
        // Once the service has started, no look is due even with none before.
        Assert.False(LorleVel.HostedDb.PresentationPullRules.DueDetect(due, sunday.AddHours(11), start, null));
    }

    [Fact]
    public void Presentation_pc_shows_the_running_service_then_the_next_then_the_last()
    {
        var sunday = new DateTime(2026, 10, 18);
        // Each entry carries a date key, a service name and a start time.
        var early = new LorleVel.HostedDb.PlannerServiceWhen("2026-10-18", "Early", sunday.AddHours(8.5));
        var late = new LorleVel.HostedDb.PlannerServiceWhen("2026-10-18", "Late", sunday.AddHours(11));
        // The late service is listed first, so the result cannot come from list order.
        var services = new[] { late, early };

        // A service that started at 8:30 and is still running is preferred over a later one.
        Assert.Equal("Early", LorleVel.HostedDb.PresentationServiceSelection.Closest(services, sunday.AddHours(9)).Value.ServiceName);
        // Before any service begins, the next one ahead is chosen.
        Assert.Equal("Early", LorleVel.HostedDb.PresentationServiceSelection.Closest(services, sunday.AddHours(6)).Value.ServiceName);
        // After all of them, the last one is shown.
        Assert.Equal("Late", LorleVel.HostedDb.PresentationServiceSelection.Closest(services, sunday.AddDays(1)).Value.ServiceName);
        // An empty list gives null; otherwise the result is a nullable value read through Value.
        Assert.Null(LorleVel.HostedDb.PresentationServiceSelection.Closest(System.Array.Empty<LorleVel.HostedDb.PlannerServiceWhen>(), sunday));
        // Three and a half hours after its start, the time is outside the service window.
        Assert.False(LorleVel.HostedDb.PresentationServiceSelection.InServiceWindow(sunday.AddHours(11), sunday.AddHours(14.5)));
    }

    [Fact]
    public void Presentation_pc_program_names_fall_back_to_lorlevel_and_default_folders_follow_the_program()
    {
        // A known program name is trimmed and matched without regard to case, returning its
        // canonical spelling.
        Assert.Equal("ProPresenter", LorleVel.HostedDb.PresentationPcSoftware.Canonical(" propresenter "));
        // A name outside the known set falls back to LorleVel.
        Assert.Equal("LorleVel", LorleVel.HostedDb.PresentationPcSoftware.Canonical("Keynote"));
        // LorleVel needs no separate program to open.
        Assert.False(LorleVel.HostedDb.PresentationPcSoftware.ShowsProgramToOpen("LorleVel"));
        // A program's default folder counts as automatic, as does a blank folder.
        Assert.True(LorleVel.HostedDb.PresentationPcSoftware.IsAutomaticFolder(LorleVel.HostedDb.PresentationPcSoftware.DefaultFolder("EasyWorship")));
        Assert.True(LorleVel.HostedDb.PresentationPcSoftware.IsAutomaticFolder("  "));
        // A folder the user typed counts as not automatic.
        Assert.False(LorleVel.HostedDb.PresentationPcSoftware.IsAutomaticFolder("D:\\Sunday"));
    }

    [Fact]
    public void Week_plan_updates_the_deacons_meeting_slide_for_the_coming_meeting_when_the_last_one_is_past()
    {
        var sunday = new DateTime(2026, 10, 18);
        // One meeting falls a week before the Sunday and one a week after.
        var plan = AnnouncementWeekPlan.Build(new AnnouncementWeekInput
        {
            Sunday = sunday,
            Events = new[]
            {
                new UpcomingEventSlide { Key = "past", Title = "Deacons Meeting", When = sunday.AddDays(-7).AddHours(18) },
                new UpcomingEventSlide { Key = "next", Title = "Deacons Meeting", When = sunday.AddDays(7).AddHours(18) },
            }
        });
        AnnouncementPlannedSlide meeting = plan.Single(slide => slide.Kind == AnnouncementSlideKind.DeaconsMeeting);
        // The meeting a week ahead keeps the deacons' meeting slide shown even though the other
        // one is past.
        Assert.False(meeting.Hidden);
    }

    [Fact]
    public void New_slide_background_keeps_the_slide_words_on_the_page_that_is_saved()
    {
        // A sample session is used and disposed through using.
        using var session = AnnouncementDeckSession.Sample();
        byte[] picture;
        using (var bitmap = new System.Drawing.Bitmap(64, 36))
        {
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                graphics.Clear(System.Drawing.Color.SeaGreen);
            // A small solid PNG serves as the new background.
            picture = AnnouncementDeckPictures.Png(bitmap);
        }

        session.SetBackground(picture);

        // The saved page must differ from the background alone, scaled to the page size, so the
        // slide words are drawn on it.
        Assert.NotEqual(AnnouncementDeckPictures.Cover(picture, AnnouncementDeckRenderer.PageWidth, AnnouncementDeckRenderer.PageHeight), session.CurrentPage);
    }
}
