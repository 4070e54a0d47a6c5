using Xunit;

namespace PrineZo.Tests;

// Worship & Media: songs, scripture, sermon notes, bulletin, headcount and plan videos.
public class WorshipTests
{
    // ---- Songs: a plan title finds its library song; arrangements get their defaults ----

    [Fact]
    public void Plan_title_matches_library_song_ignoring_case_punctuation_and_spacing()
    {
        var library = new[] { "Great Is Thy Faithfulness", " It Is Well " };
        Assert.Equal("It Is Well", WorshipSongMatch.Match("it is  well!", library));
        Assert.Null(WorshipSongMatch.Match("Amazing Grace", library));
        // Titles that are only punctuation never match each other.
        Assert.False(WorshipSongMatch.Same("!!", "??"));
    }

    [Fact]
    public void Arrangement_rules_cap_tempo_add_one_default_per_keyed_song_and_accept_chart_files()
    {
        Assert.Null(SongArrangementRules.TempoOrNull(0m));
        Assert.Equal(120, SongArrangementRules.TempoOrNull(120.9m));
        Assert.Equal(300, SongArrangementRules.TempoOrNull(450m));

        var songs = new[]
        {
            new WorshipSong { SongId = 1, SongKey = " G " },
            new WorshipSong { SongId = 2, SongKey = "D" },
            new WorshipSong { SongId = 3, SongKey = "" },
        };
        var existing = new[] { new SongArrangement { SongId = 2, Name = "Acoustic" } };
        var missing = SongArrangementRules.MissingDefaults(songs, existing);
        var only = Assert.Single(missing);
        Assert.Equal(1, only.SongId);
        Assert.Equal("G", only.SongKey);
        Assert.Equal(SongArrangementRules.DefaultName, only.Name);

        Assert.True(SongArrangementRules.AllowedFile(" Chart.PDF "));
        Assert.False(SongArrangementRules.AllowedFile("chart.docx"));
    }

    // ---- Scripture: references a plan line accepts ----

    [Fact]
    public void Scripture_reference_reads_book_chapter_and_verse_range()
    {
        Assert.True(ScripturePlanReference.TryParts("1 John 3:16-18", out var book, out var chapter, out var start, out var end));
        Assert.Equal(("1 John", 3, 16, 18), (book, chapter, start, end));
        Assert.True(ScripturePlanReference.TryParts("John 3:16", out _, out _, out start, out end));
        Assert.Equal(start, end);
        // A backwards range, verse zero and a missing verse are refused.
        Assert.False(ScripturePlanReference.IsValid("John 3:18-16"));
        Assert.False(ScripturePlanReference.IsValid("John 3:0"));
        Assert.False(ScripturePlanReference.IsValid("John 3"));
    }

    // ---- Sermon notes: which notes a service uses when there is an in-app draft and an email ----

    [Fact]
    public void Sermon_body_prefers_the_nearer_upcoming_notes_and_asks_only_for_the_same_day()
    {
        var today = new DateTime(2026, 12, 9);
        var sunday = new DateTime(2026, 12, 13);
        var nextSunday = new DateTime(2026, 12, 20);
        Assert.Equal(SermonBodyOrigin.InApp, SermonBodyChoice.Pick(true, sunday, true, nextSunday, true, today));
        Assert.Equal(SermonBodyOrigin.Email, SermonBodyChoice.Pick(true, sunday, true, sunday, true, today));
        Assert.True(SermonBodyChoice.NeedsChoice(true, sunday, true, sunday, today));
        // A past draft never beats a current email; nothing usable gives None.
        Assert.Equal(SermonBodyOrigin.Email, SermonBodyChoice.Pick(true, today.AddDays(-3), true, sunday, false, today));
        Assert.Equal(SermonBodyOrigin.None, SermonBodyChoice.Pick(true, today.AddDays(-3), false, null, false, today));
    }

    // ---- Bulletin: the order of service comes from the plan, and a template back into a plan ----

    [Fact]
    public void Bulletin_order_of_service_follows_plan_sort_order_and_skips_untitled_lines()
    {
        var plan = new WorshipPlan
        {
            Items =
            {
                new WorshipPlanItem { SortOrder = 3, Title = "Benediction" },
                new WorshipPlanItem { SortOrder = 1, Title = "", Scripture = "Psalm 23:1-6", Note = " Responsive " },
                new WorshipPlanItem { SortOrder = 2, Title = "  " },
            }
        };
        var lines = WorshipPlanBulletinFeed.FromPlan(plan);
        Assert.Equal(new[] { "Psalm 23:1-6", "Benediction" }, lines.Select(line => line.Title));
        Assert.Equal("Responsive", lines[0].FixedText);
        Assert.Empty(WorshipPlanBulletinFeed.FromPlan(null));
    }

    [Fact]
    public void Bulletin_template_becomes_plan_lines_with_kinds_from_their_titles()
    {
        var items = WorshipChurchTemplate.FromBulletin(new[]
        {
            new BulletinTemplateItem { Title = "Scripture prayer" },
            new BulletinTemplateItem { Title = "", FixedText = "Welcome" },
            new BulletinTemplateItem { Title = "Hymn of response" },
            new BulletinTemplateItem { Title = " ", FixedText = " " },
        });
        Assert.Equal(new[] { 1, 2, 3 }, items.Select(item => item.SortOrder));
        Assert.Equal(WorshipItemKinds.Scripture, items[0].Kind);
        Assert.Equal("Welcome", items[1].Title);
        Assert.Equal(WorshipItemKinds.Song, items[2].Kind);
        Assert.Equal(BulletinFormats.Single, BulletinFormats.Normalize("poster"));
        Assert.False(BulletinFormats.IsFixed(BulletinFormats.Booklet));
    }

    // ---- Worship headcount: typed counts and the Sunday a week reports ----

    [Fact]
    public void Headcount_accepts_whole_counts_with_commas_and_reports_the_previous_sunday()
    {
        Assert.True(WorshipHeadcountRules.TryParse(" 1,204 ", out var count));
        Assert.Equal(1204, count);
        Assert.False(WorshipHeadcountRules.TryParse("-5", out _));
        Assert.False(WorshipHeadcountRules.TryParse("12.5", out _));
        Assert.False(WorshipHeadcountRules.TryParse("", out _));

        // Announcements for Sunday the 13th report Sunday the 6th; on Wednesday the 9th, the 6th too.
        Assert.Equal(new DateTime(2026, 12, 6), WorshipHeadcountRules.ReportedService(new DateTime(2026, 12, 13)));
        Assert.Equal(new DateTime(2026, 12, 6), WorshipHeadcountRules.ReportedService(new DateTime(2026, 12, 9)));
        Assert.Equal("sunday-morning", WorshipServiceKeys.All[0]);
        Assert.False(WorshipServiceKeys.IsKnown("Sunday-Morning"));
    }

    // ---- Worship planner: a plan video's stored form and its state ----

    [Fact]
    public void Plan_video_round_trips_and_a_flat_field_map_is_not_read_as_a_video()
    {
        var video = new WorshipVideo { Source = "library", Reference = @"D:\Videos\Intro.mp4", TrimStartSeconds = 5, Autoplay = false };
        var back = WorshipVideo.FromJson(WorshipVideo.ToJson(video));
        Assert.NotNull(back);
        Assert.Equal(video.Reference, back.Reference);
        Assert.Equal(5, back.TrimStartSeconds);
        Assert.False(back.Autoplay);
        Assert.Null(WorshipVideo.FromJson("{\"file\":\"D:\\\\Videos\\\\Intro.mp4\",\"autoplay\":\"true\"}"));
        Assert.Null(WorshipVideo.FromJson("not json"));
        Assert.Equal(string.Empty, WorshipVideo.ToJson(null));
    }

    [Fact]
    public void Plan_video_state_follows_its_source()
    {
        var missingFile = WorshipVideoRules.DecideStatus(new WorshipVideo { Source = "library", Reference = "/no/such/file.mp4" }, false, false, true);
        Assert.Equal("missing", missingFile.Status);
        var permitted = WorshipVideoRules.Describe("https://example.org/clip.mp4", true, " CCLI video ");
        Assert.Equal("download", permitted.Source);
        Assert.Equal("CCLI video", permitted.LicenseNote);
        Assert.Equal("downloading", WorshipVideoRules.DecideStatus(permitted, false, false, true).Status);
        var page = WorshipVideoRules.Describe("https://www.youtube.com/watch?v=abc", false, null);
        Assert.Equal("link", WorshipVideoRules.DecideStatus(page, false, false, true).Status);
        Assert.Null(WorshipVideoRules.Describe("   ", true, null));
        // Packing respects the church's choice and the size cap in MB.
        Assert.False(WorshipVideoRules.IncludeFileInPackage(false, 500, 10));
        Assert.False(WorshipVideoRules.IncludeFileInPackage(true, 1, 2 * 1024 * 1024));
        Assert.Equal("03 Call to worship.mp4", WorshipVideoRules.FileName(3, "Call to worship", @"D:\x\clip.mp4"));
    }
}
