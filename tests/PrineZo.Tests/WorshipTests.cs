/*
 * Tests the worship and media features. Most tests pass small hand-built values to static rule
 * classes, such as song matching, scripture references, headcounts, the CCLI report and plan
 * videos, and check the results. The tests after the Lazy field use the sample database: each one
 * first requires Sample.Value, saves rows on a random far-off day, and turns test mode off again
 * in Dispose. The Windows Forms tests open real forms, find controls by name through the recursive
 * Below walk, and answer modal windows with a Timer. Several tests reach private members through
 * reflection.
 */
using Xunit;

namespace PrineZo.Tests;

// Worship & Media: songs, scripture, sermon notes, bulletin, headcount and plan videos.
public class WorshipTests : IDisposable
{
    // ---- Songs: a plan title finds its library song; arrangements get their defaults ----

    [Fact]
    public void Plan_title_matches_library_song_ignoring_case_punctuation_and_spacing()
    {
        // The second library title has spaces around it, and the match returns it trimmed. The
        // typed title differs from it in case, in a doubled space and in a trailing "!", and still
        // matches.
        var library = new[] { "Great Is Thy Faithfulness", " It Is Well " };
        Assert.Equal("It Is Well", WorshipSongMatch.Match("it is  well!", library));
        // A title that is not in the library gives null rather than the closest title.
        Assert.Null(WorshipSongMatch.Match("Amazing Grace", library));
        // Titles that are only punctuation never match each other.
        Assert.False(WorshipSongMatch.Same("!!", "??"));
    }

    /// <summary>
    /// MissingDefaults proposes an arrangement only for a song that has a key and has no
    /// arrangement yet.
    /// </summary>
    [Fact]
    public void Arrangement_rules_cap_tempo_add_one_default_per_keyed_song_and_accept_chart_files()
    {
        // A tempo of zero gives null, so no tempo is stored.
        Assert.Null(SongArrangementRules.TempoOrNull(0m));
        // 120.9 gives 120, so the fraction is cut off rather than rounded up.
        Assert.Equal(120, SongArrangementRules.TempoOrNull(120.9m));
        // 450 is above the ceiling and comes back as 300.
        Assert.Equal(300, SongArrangementRules.TempoOrNull(450m));

        // Song 1 has a key and no arrangement. Song 2 already has one. Song 3 has an empty key.
        // Only song 1 should get a default.
        var songs = new[]
        {
            new WorshipSong { SongId = 1, SongKey = " G " },
            new WorshipSong { SongId = 2, SongKey = "D" },
            new WorshipSong { SongId = 3, SongKey = "" },
        };
        var existing = new[] { new SongArrangement { SongId = 2, Name = "Acoustic" } };
        // Song 2's existing arrangement has a name other than the default, and it still counts as
        // having one.
        var missing = SongArrangementRules.MissingDefaults(songs, existing);
        var only = Assert.Single(missing);
        Assert.Equal(1, only.SongId);
        // The spaces around " G " are gone in the proposed arrangement's key.
        Assert.Equal("G", only.SongKey);
        Assert.Equal(SongArrangementRules.DefaultName, only.Name);

        // The file name is trimmed and its extension is matched without regard to case. ".docx" is
        // refused.
        Assert.True(SongArrangementRules.AllowedFile(" Chart.PDF "));
        Assert.False(SongArrangementRules.AllowedFile("chart.docx"));
    }

    /// <summary>
    /// Normalize maps flats and sharps to one sharp/flat pair and reads "flat" and "minor" spelled
    /// out. Text it cannot read is kept, with its spaces collapsed.
    /// </summary>
    [Fact]
    public void Song_key_reads_spelled_out_keys_and_keeps_an_odd_stored_one()
    {
        // "Gb" and "db" each land on the pair that names both spellings, whatever the letter case.
        Assert.Equal("F♯/G♭", SongKeys.Normalize("Gb"));
        Assert.Equal("C♯/D♭", SongKeys.Normalize("db"));
        Assert.Equal("E♭m", SongKeys.Normalize("e flat minor"));
        // A trailing "major" is dropped, because a plain letter already means a major key.
        Assert.Equal("G", SongKeys.Normalize("G major"));
        Assert.Equal("open tuning", SongKeys.Normalize("  open   tuning "));
        // "cm" matches an existing choice, so WithStored adds nothing and the count equals
        // Choices.Length.
        Assert.Equal(SongKeys.Choices.Length, SongKeys.WithStored("cm").Count);
        // A stored value that matches no choice is appended at the end, trimmed, so it can still
        // be picked.
        Assert.Equal("Capo 2", SongKeys.WithStored(" Capo 2 ").Last());
    }

    [Fact]
    public void Song_lyrics_keep_blank_line_blocks_apart_so_each_verse_gets_its_own_card()
    {
        // The lyrics hold two blocks of two lines, with one blank line between them.
        string lyrics = WorshipSongContent.FormatLyrics("Amazing grace\nHow sweet the sound\n\nT'was grace\nThat taught my heart");
        // SplitLyrics cuts at the blank line, so each verse becomes one card: two blocks give two
        // cards.
        Assert.Equal(2, WorshipSlideText.SplitLyrics(lyrics).Count);
    }

    [Fact]
    public void Song_without_a_built_deck_previews_its_key_and_ccli_number()
    {
        // The predicate answers false for every title, so no built deck exists for this song.
        var item = new WorshipPlanItem { Kind = "song", Title = "Amazing Grace", SongKey = "G", CcliNumber = "22025" };
        var model = WorshipPreview.Describe(item, "", "Amazing Grace", _ => false);
        // Without a deck the preview falls back to text mode. The message joins the key and the
        // CCLI number with one space.
        Assert.Equal("text", model.Mode);
        Assert.Equal("G 22025", model.Message);
    }

    // ---- Scripture: references a plan line accepts ----

    [Fact]
    public void Scripture_reference_reads_book_chapter_and_verse_range()
    {
        // "1 John" keeps its leading number as part of the book name, and "16-18" splits into a
        // start verse and an end verse.
        Assert.True(ScripturePlanReference.TryParts("1 John 3:16-18", out var book, out var chapter, out var start, out var end));
        Assert.Equal(("1 John", 3, 16, 18), (book, chapter, start, end));
        // A single verse gives the same start and end, so callers can treat every reference as a
        // range.
        Assert.True(ScripturePlanReference.TryParts("John 3:16", out _, out _, out start, out end));
        Assert.Equal(start, end);
        // A backwards range, verse zero and a missing verse are refused.
        Assert.False(ScripturePlanReference.IsValid("John 3:18-16"));
        // Verse zero is refused like a reversed range. A reference without any verse is refused
        // too.
        Assert.False(ScripturePlanReference.IsValid("John 3:0"));
        Assert.False(ScripturePlanReference.IsValid("John 3"));
    }

    [Fact]
    public void Scripture_quotation_stores_the_pick_and_warns_past_the_publishers_limit()
    {
        // Reference is the reverse of TryParts. A range of one verse prints without the "-end"
        // part.
        Assert.Equal("John 3:16-18", ScriptureQuotation.Reference("John", 3, 16, 18));
        Assert.Equal("John 3:16", ScriptureQuotation.Reference("John", 3, 16, 16));
        // Find trims the code and ignores its case, and it returns the shared instance, so
        // Assert.Same holds.
        Assert.Same(ScriptureQuotation.Niv, ScriptureQuotation.Find(" NIV "));
        // An unknown code falls back to the Kjv instance rather than null.
        Assert.Same(ScriptureQuotation.Kjv, ScriptureQuotation.Find("unknown"));

        // Store merges into the JSON it is given. The existing "note" key survives, and the body
        // is trimmed before it is stored.
        string json = ScriptureQuotation.Store("{\"note\":\"x\"}", "niv", " For God so loved ", "credit", 3);
        Assert.Equal("niv", WorshipItemCapture.Get(json, "translation"));
        Assert.Equal("For God so loved", WorshipItemCapture.Get(json, "body"));
        Assert.Equal("x", WorshipItemCapture.Get(json, "note"));

        // Both plan lines carry a translation inside ItemJson. The test then counts only the lines
        // in the asked-for translation.
        var plan = new List<WorshipPlanItem>
        {
            new WorshipPlanItem { Kind = "scripture", Scripture = "Psalm 119:1-176", ItemJson = ScriptureQuotation.Store(null, "niv", "", "", 0) },
            new WorshipPlanItem { Kind = "scripture", Scripture = "John 1:1-5", ItemJson = ScriptureQuotation.Store(null, "kjv", "", "", 5) },
        };
        // Only the niv line counts. Psalm 119:1-176 gives 176 verses, and the kjv line's five
        // verses are left out.
        Assert.Equal(176, ScriptureQuotation.PlanVerses(plan, "niv"));
        // Public-domain text has no limit; a licensed one warns past its verse limit or at a whole book.
        Assert.Equal(string.Empty, ScriptureQuotation.Warning("kjv", 5000, 10, 31));
        // For niv, 176 verses gives an empty warning, while 495 verses with the same other
        // arguments gives a non-empty one.
        Assert.Equal(string.Empty, ScriptureQuotation.Warning("niv", 176, 10, 1000));
        Assert.NotEqual(string.Empty, ScriptureQuotation.Warning("niv", 495, 10, 1000));
        // For esv, equal third and fourth arguments give a warning even at zero verses, which the
        // comment above calls a whole book.
        Assert.NotEqual(string.Empty, ScriptureQuotation.Warning("esv", 0, 25, 25));
    }

    [Fact]
    public void Sermon_verse_list_reads_a_reference_after_an_unreadable_line_and_a_vs_mark()
    {
        // The first line holds no reference. It is kept as a row with its own text, so nothing the
        // pastor wrote is lost.
        var rows = SermonVerseList.ParseWritten("Sermon series 4\nJohn 3:16, vs. 18");
        // "vs. 18" carries no book or chapter. It takes "John 3" from the reference before it on
        // the same line.
        Assert.Equal(new[] { "Sermon series 4", "John 3:16", "John 3:18" }, rows.Select(row => row.Display));
        // The borrowed row counts as parsed, not as free text.
        Assert.True(rows[2].Parsed);
    }

    // ---- Sermon notes: which notes a service uses when there is an in-app draft and an email ----

    [Fact]
    public void Sermon_body_prefers_the_nearer_upcoming_notes_and_asks_only_for_the_same_day()
    {
        // Today is a Wednesday. The draft and the email refer to the Sunday four days ahead or to
        // the Sunday after it.
        var today = new DateTime(2026, 12, 9);
        var sunday = new DateTime(2026, 12, 13);
        var nextSunday = new DateTime(2026, 12, 20);
        // The draft is for the nearer Sunday and the email for the later one, so the in-app draft
        // wins.
        Assert.Equal(SermonBodyOrigin.InApp, SermonBodyChoice.Pick(true, sunday, true, nextSunday, true, today));
        // With both on the same Sunday the pick goes to the email, and NeedsChoice reports that
        // the pastor should be asked.
        Assert.Equal(SermonBodyOrigin.Email, SermonBodyChoice.Pick(true, sunday, true, sunday, true, today));
        Assert.True(SermonBodyChoice.NeedsChoice(true, sunday, true, sunday, today));
        // A past draft never beats a current email; nothing usable gives None.
        Assert.Equal(SermonBodyOrigin.Email, SermonBodyChoice.Pick(true, today.AddDays(-3), true, sunday, false, today));
        // A past draft and no email leave nothing usable, and the result is None rather than the
        // stale draft.
        Assert.Equal(SermonBodyOrigin.None, SermonBodyChoice.Pick(true, today.AddDays(-3), false, null, false, today));
    }

    [Fact]
    public void Sermon_notes_pdf_is_found_by_a_full_month_name_in_its_file_name()
    {
        // The file name must spell out the month and give the same day of the month. The same
        // month on another Sunday fails.
        Assert.True(SermonNotesPdfMatch.FileNameMatches("July 5, 2026.pdf", new DateTime(2026, 7, 5)));
        Assert.False(SermonNotesPdfMatch.FileNameMatches("July 12, 2026.pdf", new DateTime(2026, 7, 5)));
    }

    [Fact]
    public void Sermon_format_save_leaves_a_catalog_file_it_cannot_read_as_it_is()
    {
        // Each run uses its own file in the temp folder, so parallel or earlier runs never share a
        // catalog.
        string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "formats-" + Guid.NewGuid().ToString("N") + ".json");
        // Each format has one Point section. Only the Key differs between the two saves.
        SermonFormatDefinition Format(string key) => new SermonFormatDefinition { Key = key, Sections = { new SermonFormatSection { Key = "point", Type = SermonSectionType.Point } } };
        try
        {
            var catalog = new SermonFormatCatalog(path);
            Assert.True(catalog.Save(Format("first")));
            // A half-written file reads as nothing; saving then would keep only the new format.
            string damaged = System.IO.File.ReadAllText(path).TrimEnd().TrimEnd('}');
            System.IO.File.WriteAllText(path, damaged);
            // Save refuses, because writing would replace the unreadable catalog with only
            // "second" and lose "first".
            Assert.False(catalog.Save(Format("second")));
            // The damaged text is still there, unchanged to the byte, so a person can repair the
            // file by hand.
            Assert.Equal(damaged, System.IO.File.ReadAllText(path));
        }
        finally
        {
            System.IO.File.Delete(path);
        }
    }

    // ---- Bulletin: the order of service comes from the plan, and a template back into a plan ----

    [Fact]
    public void Bulletin_order_of_service_follows_plan_sort_order_and_skips_untitled_lines()
    {
        // The items are added out of order (3, 1, 2) to show that FromPlan sorts by SortOrder and
        // not by list position.
        var plan = new WorshipPlan
        {
            Items =
            {
                new WorshipPlanItem { SortOrder = 3, Title = "Benediction" },
                new WorshipPlanItem { SortOrder = 1, Title = "", Scripture = "Psalm 23:1-6", Note = " Responsive " },
                new WorshipPlanItem { SortOrder = 2, Title = "  " },
            }
        };
        // Item 1 has no title but has a scripture reference, so the reference becomes its title.
        // Item 2's title is only spaces and it has no scripture, so it is skipped.
        var lines = WorshipPlanBulletinFeed.FromPlan(plan);
        Assert.Equal(new[] { "Psalm 23:1-6", "Benediction" }, lines.Select(line => line.Title));
        // The note " Responsive " is trimmed into FixedText for the first line.
        Assert.Equal("Responsive", lines[0].FixedText);
        // A null plan gives an empty list rather than an exception.
        Assert.Empty(WorshipPlanBulletinFeed.FromPlan(null));
    }

    [Fact]
    public void Bulletin_template_becomes_plan_lines_with_kinds_from_their_titles()
    {
        // The fourth template item is blank in both fields and is dropped. The other three are
        // numbered from 1 in the order they come.
        var items = WorshipChurchTemplate.FromBulletin(new[]
        {
            new BulletinTemplateItem { Title = "Scripture prayer" },
            new BulletinTemplateItem { Title = "", FixedText = "Welcome" },
            new BulletinTemplateItem { Title = "Hymn of response" },
            new BulletinTemplateItem { Title = " ", FixedText = " " },
        });
        Assert.Equal(new[] { 1, 2, 3 }, items.Select(item => item.SortOrder));
        // "Scripture prayer" becomes a scripture line and "Hymn of response" a song line, judged
        // from words in the titles.
        Assert.Equal(WorshipItemKinds.Scripture, items[0].Kind);
        // An item without a title takes its fixed text "Welcome" as the title.
        Assert.Equal("Welcome", items[1].Title);
        Assert.Equal(WorshipItemKinds.Song, items[2].Kind);
        // An unknown format name falls back to Single.
        Assert.Equal(BulletinFormats.Single, BulletinFormats.Normalize("poster"));
        Assert.False(BulletinFormats.IsFixed(BulletinFormats.Booklet));
    }

    // ---- Worship headcount: the count, the CSV import, the Monday pull and the range report ----

    [Fact]
    public void Headcount_report_averages_the_range_and_compares_the_year_before()
    {
        // Two morning counts fall in the range. The evening row on the same day is another
        // service, and the last row is outside the range.
        var rows = new[]
        {
            new WorshipServiceRecord { Date = new DateTime(2026, 11, 1), InPerson = 100 },
            new WorshipServiceRecord { Date = new DateTime(2026, 11, 8), InPerson = 140 },
            new WorshipServiceRecord { Date = new DateTime(2026, 11, 8), ServiceKey = "sunday-evening", InPerson = 30 },
            new WorshipServiceRecord { Date = new DateTime(2026, 12, 6), InPerson = 500 },
        };
        var prior = new[] { new WorshipServiceRecord { Date = new DateTime(2025, 11, 2), InPerson = 90 } };
        // The range covers one month and only the sunday-morning service. Rows that set no
        // ServiceKey count as that service here.
        var report = WorshipServiceHeadcountRules.Build(new DateTime(2026, 11, 1), new DateTime(2026, 11, 30), "sunday-morning", rows, prior);
        Assert.Equal(2, report.Rows.Count);
        // The average is (100 + 140) / 2 = 120, the total is 240 and the highest row is the 140
        // one.
        Assert.Equal(120, report.Average);
        Assert.Equal(140, report.Highest!.InPerson);
        Assert.Equal(240, report.ThisTotal);
        // The year-before list is summed the same way, giving 90, and PriorHasCounts is true
        // because it has a count.
        Assert.Equal(90, report.PriorTotal);
        Assert.True(report.PriorHasCounts);
    }

    [Fact]
    public void Headcount_csv_import_reads_rows_and_names_each_bad_line()
    {
        // The header names Date, Service, Campus, Count and Online. The second line leaves "1,204"
        // unquoted, so its comma starts a new column.
        string csv = "Date,Service,Campus,Count,Online\n"
            + "2026-12-06,Sunday evening,,1,204,\n"
            + "2026-12-06,Sunday morning,,\"1,204\",88\n"
            + "not a date,,,5\n"
            + "2026-12-06,Friday,,5\n"
            + "2026-12-06,,,-3\n";
        // ParseCsv returns the good rows and fills errors with one entry for each bad line.
        var rows = WorshipServiceHeadcountRules.ParseCsv(csv, out var errors);
        Assert.Equal(2, rows.Count);
        Assert.Equal("sunday-evening", rows[0].ServiceKey);
        // The unquoted line reads only the "1" before the comma as the count.
        Assert.Equal(1, rows[0].InPerson);
        // Quoted, "1,204" stays in one field and its thousands comma is read, giving 1204, with 88
        // online.
        Assert.Equal(1204, rows[1].InPerson);
        Assert.Equal(88, rows[1].OnlineViewers);
        // The three bad lines each give one error: an unreadable date, a service name with no
        // known key, and a negative count.
        Assert.Equal(3, errors.Count);
    }

    [Fact]
    public void Headcount_rules_for_counts_services_the_monday_pull_and_typed_online_figures()
    {
        // The spaces and the thousands comma are accepted. A negative number or a fraction is
        // refused, because a headcount is a whole, non-negative number.
        Assert.True(WorshipHeadcountRules.TryParse(" 1,204 ", out var count));
        Assert.Equal(1204, count);
        Assert.False(WorshipHeadcountRules.TryParse("-5", out _));
        Assert.False(WorshipHeadcountRules.TryParse("12.5", out _));
        // Announcements for Sunday the 13th report Sunday the 6th; on Wednesday the 9th, the 6th too.
        Assert.Equal(new DateTime(2026, 12, 6), WorshipHeadcountRules.ReportedService(new DateTime(2026, 12, 13)));
        Assert.Equal(new DateTime(2026, 12, 6), WorshipHeadcountRules.ReportedService(new DateTime(2026, 12, 9)));

        // Extra words around "Sunday Evening" are allowed. "Friday" matches no service and is
        // refused.
        Assert.True(WorshipServiceHeadcountRules.TryService("Sunday Evening Worship", out var key));
        Assert.Equal("sunday-evening", key);
        Assert.False(WorshipServiceHeadcountRules.TryService("Friday", out _));

        // This is the Monday at 8:00. A minute earlier, with no pull recorded, is too early.
        var monday = new DateTime(2026, 12, 14, 8, 0, 0);
        // The last pull a week before makes a new pull due. A pull already made that same day
        // makes it not due.
        Assert.True(WorshipServiceHeadcountRules.MondayPullDue(monday, new DateTime(2026, 12, 7)));
        Assert.False(WorshipServiceHeadcountRules.MondayPullDue(monday.AddMinutes(-1), null));
        Assert.False(WorshipServiceHeadcountRules.MondayPullDue(monday, monday.Date));

        // A count typed by hand is only replaced by a pull when asked.
        Assert.False(WorshipServiceHeadcountRules.ShouldReplaceOnline(true, false));
        Assert.True(WorshipServiceHeadcountRules.ShouldReplaceOnline(false, false));
    }

    [Fact]
    public void Headcount_slide_text_gives_each_count_the_service_named_in_its_own_section()
    {
        // Each "Attendance" line is paired with the service name above it in the same section. The
        // second argument is passed as "slide".
        var rows = WorshipServiceHeadcountRules.ReadSlideText(
            "Dec 6, 2026\nMorning worship\nAttendance: 142\nEvening service\nAttendance: 38", "slide");
        Assert.Equal(new[] { "sunday-morning", "sunday-evening" }, rows.Select(row => row.ServiceKey));
        Assert.Equal(new[] { 142, 38 }, rows.Select(row => row.InPerson));
        // The other way round, the evening's name is not read for the morning count after it.
        rows = WorshipServiceHeadcountRules.ReadSlideText(
            "Dec 6, 2026\nEvening service\nAttendance: 38\nMorning worship\nAttendance: 142", "slide");
        Assert.Equal(new[] { "sunday-evening", "sunday-morning" }, rows.Select(row => row.ServiceKey));
    }

    // ---- CCLI report: song uses across finalized services ----

    [Fact]
    public void Ccli_report_counts_each_song_once_per_finalized_service_in_range()
    {
        // The helper builds a plan that counts copies and streaming, with the given day, finalized
        // flag and items.
        WorshipPlan Plan(DateTime day, bool done, params WorshipPlanItem[] items)
        {
            var plan = new WorshipPlan { ServiceDate = day, Done = done, CountCopies = true, CountStreaming = true };
            plan.Items.AddRange(items);
            return plan;
        }
        WorshipPlanItem Song(int id, string title, string ccli = "") => new WorshipPlanItem { Kind = "song", SongId = id, Title = title, CcliNumber = ccli };
        // The first plan lists the same song twice. The third is not finalized, and the fourth
        // falls after the end of the range.
        var plans = new[]
        {
            Plan(new DateTime(2026, 12, 6), true, Song(1, "Amazing Grace", "22025"), Song(1, "Amazing Grace", "22025"), Song(2, "New Song")),
            Plan(new DateTime(2026, 12, 13), true, Song(1, "Amazing Grace", "22025")),
            Plan(new DateTime(2026, 12, 20), false, Song(1, "Amazing Grace", "22025")),
            Plan(new DateTime(2027, 1, 3), true, Song(1, "Amazing Grace", "22025")),
        };
        // The end date comes before the start date in this call.
        var report = CcliReportBuilder.Build(plans, new DateTime(2026, 12, 31), new DateTime(2026, 12, 1));
        var grace = Assert.Single(report.Rows, row => row.CcliNumber == "22025");
        // Two finalized services in range use the song, so it counts 2 even though the first plan
        // lists it twice.
        Assert.Equal(2, grace.TimesUsed);
        Assert.Equal(2, grace.Copies);
        // The song without a CCLI number is listed by title in MissingNumbers instead of being
        // dropped.
        Assert.Equal(new[] { "New Song" }, report.MissingNumbers);

        // The library title differs in case and has a trailing "!". ApplyAuthors still matches it,
        // fills in the number and author, and takes the title off the missing list.
        CcliReportBuilder.ApplyAuthors(report, new[] { new WorshipSong { Title = "new song!", CcliNumber = "777", Author = "A. Writer" } });
        Assert.Empty(report.MissingNumbers);
        string csv = CcliReportBuilder.ToCsv(report);
        // The CSV starts with CsvHeader and a CRLF line ending.
        Assert.StartsWith(CcliReportBuilder.CsvHeader + "\r\n", csv);
        Assert.Contains("777,New Song,A. Writer,1,1,1,0", csv);
    }

    // ---- Bulletin: its PDF ----

    [Fact]
    public void Bulletin_pdf_is_written_for_the_order_of_service()
    {
        var content = new BulletinContent { ChurchName = "Grace Chapel", DateLine = "December 13, 2026" };
        content.OrderLines.Add("Call to worship");
        content.OrderLines.Add("Hymn 23");
        // Lines gives the text lines before any PDF is written, so the content can be checked
        // without parsing the PDF.
        Assert.Contains(BulletinDocument.Lines(content), line => line.Text.Contains("Hymn 23"));
        byte[] pdf = BulletinDocument.PdfBytes(content);
        Assert.True(pdf.Length > 100);
        // Every PDF file starts with the "%PDF" header, so the first four bytes show that a real
        // PDF came back.
        Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
    }

    // ---- Worship planner: a plan video's stored form and its state ----

    [Fact]
    public void Plan_video_round_trips_and_a_flat_field_map_is_not_read_as_a_video()
    {
        // Autoplay is set to false and TrimStartSeconds to 5, so the round trip proves that values
        // other than the defaults survive.
        var video = new WorshipVideo { Source = "library", Reference = @"D:\Videos\Intro.mp4", TrimStartSeconds = 5, Autoplay = false };
        var back = WorshipVideo.FromJson(WorshipVideo.ToJson(video));
        Assert.NotNull(back);
        Assert.Equal(video.Reference, back.Reference);
        Assert.Equal(5, back.TrimStartSeconds);
        Assert.False(back.Autoplay);
        // Text that parses as JSON but holds only flat keys without the video shape gives null
        // rather than a half-filled video. So does text that is not JSON at all.
        Assert.Null(WorshipVideo.FromJson("{\"file\":\"D:\\\\Videos\\\\Intro.mp4\",\"autoplay\":\"true\"}"));
        Assert.Null(WorshipVideo.FromJson("not json"));
        // A null video is stored as an empty string, not as "null".
        Assert.Equal(string.Empty, WorshipVideo.ToJson(null));
    }

    [Fact]
    public void Plan_video_state_follows_its_source()
    {
        // A library source whose file is not on disk has the state "missing".
        var missingFile = WorshipVideoRules.DecideStatus(new WorshipVideo { Source = "library", Reference = "/no/such/file.mp4" }, false, false, true);
        Assert.Equal("missing", missingFile.Status);
        // A direct file URL that is allowed to be downloaded gets the source "download", with the
        // license note trimmed.
        var permitted = WorshipVideoRules.Describe("https://example.org/clip.mp4", true, " CCLI video ");
        Assert.Equal("download", permitted.Source);
        Assert.Equal("CCLI video", permitted.LicenseNote);
        // A downloadable source that has not been fetched yet is in the state "downloading".
        Assert.Equal("downloading", WorshipVideoRules.DecideStatus(permitted, false, false, true).Status);
        var page = WorshipVideoRules.Describe("https://www.youtube.com/watch?v=abc", false, null);
        // A page URL that is not allowed to be downloaded stays a link.
        Assert.Equal("link", WorshipVideoRules.DecideStatus(page, false, false, true).Status);
        // A blank reference describes no video at all.
        Assert.Null(WorshipVideoRules.Describe("   ", true, null));
        // Packing respects the church's choice and the size cap in MB.
        Assert.False(WorshipVideoRules.IncludeFileInPackage(false, 500, 10));
        // With packing allowed and a cap of 1, a third argument of 2 × 1024 × 1024 = 2,097,152 is
        // still refused.
        Assert.False(WorshipVideoRules.IncludeFileInPackage(true, 1, 2 * 1024 * 1024));
        // The plan position is padded to two digits, followed by the title and the source file's
        // extension.
        Assert.Equal("03 Call to worship.mp4", WorshipVideoRules.FileName(3, "Call to worship", @"D:\x\clip.mp4"));
    }

    [Fact]
    public void Fade_seconds_typed_with_a_decimal_comma_read_as_one_and_a_half()
    {
        // The current culture is saved, switched to German, where the decimal separator is a
        // comma, and restored in finally, so later tests do not run under it.
        var before = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            // "1,5" reads as 1.5 and not as 15.
            Assert.True(WorshipFadeItem.TryParseSeconds("1,5", out decimal seconds));
            Assert.Equal(1.5m, seconds);
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = before;
        }
    }
    // ---- Against the sample database (lorlevel_test_run), as the program opens it ----

    private static readonly Lazy<bool> Sample = new Lazy<bool>(() =>
    {
        // Arm puts the program into test mode before the local database is opened, so the program
        // opens the sample database.
        TestRun.Arm();
        // If the database cannot be opened, the value is false. Each database test asserts
        // Sample.Value first and fails at once rather than on a later query.
        if (!LocalDatabaseStartup.TryQuiet()) return false;
        // The startup schema is applied once, because Lazy runs this body only the first time
        // Value is read.
        ChurchDatabaseBootstrap.ApplyStartupSchema();
        return true;
    });

    /// <summary>
    /// One shared generator picks fresh days and CCLI numbers for the database tests.
    /// </summary>
    private static readonly Random Pick = new Random();

    // The program never leaves test mode once armed; the other classes' scratch databases must
    // not be sent to the sample database, so each test here arms it again and leaves it off.
    public WorshipTests() { if (Sample.IsValueCreated) TestRun.Arm(); }

    /// <summary>
    /// Test mode is switched off after every test in this class, and the constructor switches it on
    /// again only once Sample has run.
    /// </summary>
    public void Dispose() => typeof(TestRun).GetProperty(nameof(TestRun.IsActive)).SetValue(null, false);

    // A service day far ahead, different on each run, so rows left by earlier runs never match.
    private static DateTime FreshDay() => new DateTime(2090, 1, 1).AddDays(Pick.Next(0, 3650));

    /// <summary>
    /// Each step here touches the sample database.
    /// </summary>
    [Fact]
    public void Planner_saves_songs_and_scripture_in_order_and_refuses_a_stale_copy()
    {
        Assert.True(Sample.Value);
        var db = WorshipPlannerDatabase.Instance;
        var song = new WorshipSong { Title = "Test Hymn " + Guid.NewGuid().ToString("N"), Author = "A. Writer", Lyrics = "Line one\nLine two" };
        Assert.True(db.SaveSong(song));
        // SaveSong fills SongId on the object it is given, and the plan line below uses that id.
        Assert.True(song.SongId > 0);

        var plan = new WorshipPlan { ServiceDate = FreshDay(), ServiceName = "Morning" };
        plan.Items.Add(new WorshipPlanItem { SortOrder = 1, Kind = "song", SongId = song.SongId, Title = song.Title });
        plan.Items.Add(new WorshipPlanItem { SortOrder = 2, Kind = "scripture", Title = "John 3:16-17", Scripture = "John 3:16-17" });
        Assert.True(db.SavePlan(plan));
        // This copy is read before the next save. It is the stale copy the conflict check refuses
        // later.
        var stale = db.FirstForDate(plan.ServiceDate);

        // Moving the scripture above the song and saving again keeps the new order.
        plan.Items.Reverse();
        // Reversing the list alone does not change the stored order. SortOrder is renumbered 1..n
        // to match the new positions.
        for (int i = 0; i < plan.Items.Count; i++) plan.Items[i].SortOrder = i + 1;
        Assert.True(db.SavePlan(plan));
        var back = db.FirstForDate(plan.ServiceDate);
        // The read-back order follows SortOrder, so the scripture now comes before the song.
        Assert.Equal(new[] { "scripture", "song" }, back.Items.Select(item => item.Kind));
        // The song line keeps its SongId after the reorder, so the link to the library song
        // survives.
        Assert.Equal(song.SongId, back.Items[1].SongId);

        // A copy read before that save is now out of date, and its save is refused.
        Assert.False(db.TrySavePlan(stale, false, out bool conflict));
        Assert.True(conflict);
        // A plan whose service name is only spaces is refused.
        Assert.False(db.SavePlan(new WorshipPlan { ServiceDate = plan.ServiceDate, ServiceName = "  " }));
    }

    [Fact]
    public void Song_library_keeps_one_song_per_ccli_number_and_arrangements_need_a_name()
    {
        Assert.True(Sample.Value);
        var db = WorshipPlannerDatabase.Instance;
        // A random eight-digit number keeps this run clear of rows that earlier runs left behind.
        string ccli = Pick.Next(10000000, 99999999).ToString(System.Globalization.CultureInfo.InvariantCulture);
        var first = new WorshipSong { Title = "First " + ccli, CcliNumber = ccli };
        Assert.True(db.SaveSong(first));
        // A second song with the same number is refused. So is a song whose title is only spaces.
        Assert.False(db.SaveSong(new WorshipSong { Title = "Second " + ccli, CcliNumber = ccli }));
        Assert.False(db.SaveSong(new WorshipSong { Title = " " }));
        // Saving the same song again with its own number is not a duplicate.
        first.Author = "Edited";
        // The first song saved again with its own number is an update and not a duplicate.
        Assert.True(db.SaveSong(first));
        Assert.Equal("Edited", db.FindSongByCcli(ccli).Author);

        var arrangements = SongArrangementDatabase.Instance;
        // A name of only spaces is refused. A named arrangement keeps its key and tempo.
        Assert.False(arrangements.Save(new SongArrangement { SongId = first.SongId, Name = "   " }));
        Assert.True(arrangements.Save(new SongArrangement { SongId = first.SongId, Name = "Acoustic", SongKey = "G", Bpm = 72 }));
        var row = Assert.Single(arrangements.List(first.SongId));
        Assert.Equal("Acoustic", row.Name);
        Assert.Equal(72, row.Bpm);
    }

    [Fact]
    public void Removing_every_arrangement_of_a_keyed_song_leaves_none_on_the_next_list()
    {
        Assert.True(Sample.Value);
        var song = new WorshipSong { Title = "Keyed " + Guid.NewGuid().ToString("N"), SongKey = "G" };
        Assert.True(WorshipPlannerDatabase.Instance.SaveSong(song));
        var arrangements = SongArrangementDatabase.Instance;
        Assert.True(arrangements.Save(new SongArrangement { SongId = song.SongId, Name = "Acoustic", SongKey = "G" }));
        // Every listed arrangement is removed through its own id.
        foreach (var row in arrangements.List(song.SongId))
            Assert.True(arrangements.Remove(row.ArrangementId));
        // The list is read again after the removals. An empty list shows that no default comes
        // back for the keyed song.
        Assert.Empty(arrangements.List(song.SongId));
    }

    [Fact]
    public void Headcount_is_saved_per_service_and_a_record_without_a_count_is_refused()
    {
        Assert.True(Sample.Value);
        var db = WorshipHeadcountDatabase.Instance;
        DateTime day = FreshDay();
        // The first save marks the online figure as typed by hand. A record with no in-person
        // count is refused.
        Assert.True(db.SaveRecord(new WorshipServiceRecord { Date = day, InPerson = 142, OnlineViewers = 35, OnlineTyped = true }, false));
        Assert.False(db.SaveRecord(new WorshipServiceRecord { Date = day, InPerson = null }, false));
        // The record saved without a ServiceKey is read back under "sunday-morning", with an empty
        // third key.
        var back = db.ReadRecord(day, "sunday-morning", string.Empty);
        Assert.Equal(142, back.InPerson);
        Assert.Equal(35, back.OnlineViewers);
        // A second save of the count keeps the online figure typed before.
        Assert.True(db.SaveRecord(new WorshipServiceRecord { Date = day, InPerson = 150 }, true));
        Assert.Equal(35, db.ReadRecord(day, "sunday-morning", string.Empty).OnlineViewers);
        Assert.Equal(150, Assert.Single(db.ListRange(day, day, string.Empty)).InPerson);
    }

    // ---- Sermon notes: kept per service day; the coming one opens first ----

    [Fact]
    public void Sermon_notes_are_kept_per_day_and_the_coming_service_opens_before_an_older_one()
    {
        string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sermons-" + Guid.NewGuid().ToString("N") + ".json");
        try
        {
            // Each run uses a store file of its own in the temp folder.
            var store = new SermonNotesStore(path);
            var today = new DateTime(2026, 12, 9);
            // One sermon is before "today" and one after, so both sides of TryNextOrNewest can be
            // checked.
            Assert.True(store.Save(new DateTime(2026, 12, 6), "Sermon Title: Past"));
            Assert.True(store.Save(new DateTime(2026, 12, 13), "Sermon Title: Grace Enough\nScripture: Ephesians 2:8-9\n1. Grace is a gift"));
            // A new store on the same path reads the body back, which shows the save reached the
            // file.
            Assert.True(new SermonNotesStore(path).TryGet(new DateTime(2026, 12, 13), out string body));
            // The outline parser takes the title from the "Sermon Title:" line.
            Assert.Equal("Grace Enough", SermonNotesOutline.Parse(body).Title);
            // From a Wednesday, the coming Sunday opens rather than the one just past.
            Assert.True(store.TryNextOrNewest(today, out DateTime opened, out _));
            Assert.Equal(new DateTime(2026, 12, 13), opened);
            // With nothing coming, the newest past sermon opens.
            Assert.True(store.TryNextOrNewest(new DateTime(2026, 12, 14), out opened, out _));
            Assert.Equal(new DateTime(2026, 12, 13), opened);
            // A day with no saved notes gives false.
            Assert.False(store.TryGet(new DateTime(2026, 12, 20), out _));
        }
        finally
        {
            System.IO.File.Delete(path);
        }
    }

    // ---- Build the deck: without EasyWorship the dated folder gets the order of service ----

    [Fact]
    public void Deck_build_without_easyworship_writes_the_order_of_service_folder()
    {
        // The root folder is unique for each run and is deleted in finally, whatever the result.
        string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "worship-" + Guid.NewGuid().ToString("N"));
        try
        {
            var plan = new WorshipPlan { ServiceDate = new DateTime(2026, 12, 13), ServiceName = "Morning" };
            plan.Items.Add(new WorshipPlanItem { SortOrder = 1, Kind = "scripture", Title = "John 3:16-17", Scripture = "John 3:16-17" });
            plan.Items.Add(new WorshipPlanItem { SortOrder = 2, Kind = "song", Title = "Amazing Grace", CcliNumber = "22025" });
            // The library path names a folder that does not exist, so the outcome is
            // LibraryMissing. The order-of-service folder is still written under root.
            var result = EasyWorshipScheduleBuilder.TryWrite(plan, new WorshipDecks(), System.IO.Path.Combine(root, "no-library"), root, Array.Empty<string>());
            Assert.Equal(EasyWorshipScheduleOutcome.LibraryMissing, result.Outcome);
            string order = System.IO.File.ReadAllText(System.IO.Path.Combine(result.Folder, "00-order-of-service.txt"));
            // The order file lists the scripture before the song, following SortOrder, and
            // includes the song's CCLI number.
            Assert.True(order.IndexOf("John 3:16-17", StringComparison.Ordinal) < order.IndexOf("Amazing Grace", StringComparison.Ordinal));
            Assert.Contains("22025", order);
        }
        finally
        {
            if (System.IO.Directory.Exists(root)) System.IO.Directory.Delete(root, true);
        }
    }
    // ---- Sermon form: the sermon notes' "fill out form" opens it with a point to type ----

    [Fact]
    public void Sermon_form_opens_with_a_point_row_that_drops_blank_sub_points_and_renumbers()
    {
        // A new form already holds one point editor, so the test needs no button press to get one.
        using var form = new FormSermonEntry();
        var editor = Below(form).OfType<SermonPointEditor>().First();
        var point = new SermonPoint { Text = "Grace is a gift", Verse = "Ephesians 2:8" };
        // The first sub point is only spaces and the second has text.
        point.SubPoints.Add(new SermonSubPoint { Text = "  " });
        point.SubPoints.Add(new SermonSubPoint { Text = "Not of works" });
        editor.LoadPoint(point);
        // Read takes the point's number, 2. The blank sub point is dropped and the remaining one
        // is renumbered to 1.
        var back = editor.Read(2);
        Assert.Equal(2, back.Number);
        Assert.Equal("Ephesians 2:8", back.Verse);
        var sub = Assert.Single(back.SubPoints);
        Assert.Equal(1, sub.Number);
        Assert.Equal("Not of works", sub.Text);
    }

    [Fact]
    public void Sermon_form_moves_the_conclusion_below_a_point_that_gets_a_sub_point()
    {
        using var form = new FormSermonEntry();
        // Show makes the layout run, so the screen positions compared below are real.
        form.Show();
        var editor = Below(form).OfType<SermonPointEditor>().First();
        var add = Below(editor).OfType<System.Windows.Forms.Button>().First(button => button.Text == Strings.SermonPointEditor_ButtonAddSubPoint_Text);
        var conclusion = Below(form).First(control => control.Name == "LabelConclusion");
        // Two clicks add two sub points, each making the editor taller.
        add.PerformClick();
        add.PerformClick();
        // The bottom of the add button must sit at or above the top of the conclusion label, so
        // the label moved down with the growing editor.
        Assert.True(add.PointToScreen(System.Drawing.Point.Empty).Y + add.Height <= conclusion.PointToScreen(System.Drawing.Point.Empty).Y);
    }

    // ---- Item fields: a reference the plan cannot read is shown above the fields ----

    [Fact]
    public void Item_fields_show_an_unreadable_reference_in_a_band_that_leaves_the_fields_clear()
    {
        // The form comes from the screen-check catalog under its name.
        using var form = ScreenCheckCatalog.Find("worship-scripture-fields").Open();
        form.Show();
        // "Nowhere" cannot be read as a reference, so OK has to refuse it.
        Below(form).OfType<System.Windows.Forms.TextBox>().First(box => box.Name == "TextFieldscripture").Text = "Nowhere";
        // The message box that the press raises is answered as a user would, by closing it.
        using var answer = new System.Windows.Forms.Timer { Interval = 200 };
        answer.Tick += (_, _) =>
        {
            foreach (var open in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToArray())
                if (open != form) open.Close();
        };
        answer.Start();
        ((System.Windows.Forms.Button)Below(form).First(control => control.Name == "ButtonFieldsOk")).PerformClick();
        answer.Stop();
        // The error band shows and the form stays open with DialogResult None. The band and the
        // fields panel do not overlap.
        var band = Below(form).First(control => control.Name == "LabelFieldError");
        var fields = Below(form).First(control => control.Name == "PanelFields");
        Assert.True(band.Visible);
        Assert.Equal(System.Windows.Forms.DialogResult.None, form.DialogResult);
        Assert.False(band.Bounds.IntersectsWith(fields.Bounds));
        form.Close();
    }

    // ---- Planner: a scripture row is chosen in the scripture picker ----

    [Fact]
    public void Adding_a_scripture_row_opens_the_scripture_picker_and_places_the_chosen_passage()
    {
        // The private _items list is read through reflection so the new row can be checked without
        // going through the grid.
        using var planner = new FormWorshipPlanner(true, null);
        planner.Show();
        var items = (List<WorshipPlanItem>)typeof(FormWorshipPlanner).GetField("_items", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(planner)!;
        int before = items.Count;
        bool picked = false;
        // The picker is answered as a user would: a licensed translation, its pasted text, Add.
        using var answer = new System.Windows.Forms.Timer { Interval = 200 };
        answer.Tick += (_, _) =>
        {
            var picker = System.Windows.Forms.Application.OpenForms.OfType<FormScripturePicker>().FirstOrDefault();
            answer.Stop();
            // If no picker opened, every other open window is closed, so RunInsert returns and the
            // assertions below fail instead of the test hanging.
            if (picker == null)
            {
                // Any other window (the fields editor) is closed, so the test ends instead of waiting.
                foreach (var open in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToArray())
                    if (open != planner) open.Close();
                return;
            }
            picked = true;
            var translation = Below(picker).OfType<System.Windows.Forms.ComboBox>().First(box => box.Name == "ComboScriptureTranslation");
            // The translation whose caption contains "(ESV)" is chosen, and the passage text is
            // pasted as a user would.
            translation.SelectedIndex = translation.Items.Cast<object>().ToList().FindIndex(item => item.ToString()!.Contains("(ESV)"));
            Below(picker).OfType<System.Windows.Forms.TextBox>().First(box => box.Name == "TextScripturePassage").Text = "For God so loved the world.";
            ((System.Windows.Forms.Button)Below(picker).First(control => control.Name == "ButtonScriptureAdd")).PerformClick();
        };
        answer.Start();
        // What the Add item menu's scripture entry runs.
        typeof(FormWorshipPlanner).GetMethod("RunInsert", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
            .Invoke(planner, new object[] { "end", before, "scripture" });
        answer.Stop();
        Assert.True(picked);
        Assert.Equal(before + 1, items.Count);
        Assert.Equal("scripture", items[^1].Kind);
        // The timer never changes book, chapter or verse, so "John 3:16" is the picker's starting
        // passage. The pasted text ends up in ItemJson.
        Assert.Equal("John 3:16", items[^1].Scripture);
        Assert.Contains("For God so loved the world.", items[^1].ItemJson);
        planner.Close();
    }

    /// <summary>
    /// Walks the control tree depth first: each child, then all of that child's descendants, before
    /// the next child.
    /// </summary>
    private static IEnumerable<System.Windows.Forms.Control> Below(System.Windows.Forms.Control root)
    {
        foreach (System.Windows.Forms.Control child in root.Controls)
        {
            yield return child;
            foreach (var grand in Below(child)) yield return grand;
        }
    }

    // ---- Sermon Notes window: printed notes in message order, the email/draft ask, the shipped scripture words ----

    [Fact]
    public void Sermon_notes_print_title_then_points_in_message_order_to_docx_and_pdf()
    {
        // The docx and pdf paths share one unique name in the temp folder, and both files are
        // deleted at the end.
        string docx = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zed-notes-" + Guid.NewGuid().ToString("N") + ".docx");
        var outline = SermonNotesOutline.Parse("Sermon Title: Zed Test\nMajor Bullet Point 1: First\nMajor Bullet Point 2: Second");
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
        // Both writers are private static methods and are called through reflection with the
        // parsed outline.
        typeof(FormSermonNotes).GetMethod("WriteNotesDocument", flags)!.Invoke(null, new object[] { outline, docx });
        typeof(FormSermonNotes).GetMethod("WriteNotesPdf", flags)!.Invoke(null, new object[] { outline, docx + ".pdf" });
        using (var document = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(docx, false))
        {
            // The body's paragraphs, in order, are the title and then the points in the order of
            // their numbers.
            Assert.Equal(new[] { "Zed Test", "First", "Second" },
                document.MainDocumentPart!.Document.Body!.Elements<DocumentFormat.OpenXml.Wordprocessing.Paragraph>().Select(p => p.InnerText));
        }
        // Read as text, the PDF file begins with the standard "%PDF" header.
        Assert.StartsWith("%PDF", System.IO.File.ReadAllText(docx + ".pdf"));
        System.IO.File.Delete(docx);
        System.IO.File.Delete(docx + ".pdf");
    }

    [Fact]
    public void Same_sunday_email_and_draft_ask_the_pastor_and_only_a_button_caption_is_a_choice()
    {
        DateTime day = DateTime.Today.AddDays(7);
        // Here NeedsChoice is called without a today argument, on days a week ahead. Sources for
        // the same Sunday ask; a week apart, they do not.
        Assert.True(SermonBodyChoice.NeedsChoice(true, day, true, day));
        Assert.False(SermonBodyChoice.NeedsChoice(true, day, true, day.AddDays(7)));
        // The captions are built from dates. The email caption uses the day before, so the two
        // captions differ.
        string useApp = SermonSourcePrompt.AppButton(day), useEmail = SermonSourcePrompt.EmailButton(day.AddDays(-1));
        // FromAnswer maps the pressed caption back to an origin. The Cancel caption gives
        // Cancelled.
        Assert.Equal(SermonBodyOrigin.Email, SermonBodyChoice.FromAnswer(useEmail, useApp, useEmail));
        Assert.Equal(SermonBodyOrigin.Cancelled, SermonBodyChoice.FromAnswer(SermonSourcePrompt.CancelButton(), useApp, useEmail));
    }

    [Fact]
    public void Built_scripture_files_give_kjv_and_web_words_and_asv_stays_missing()
    {
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
        // Folder is a private static property. It is saved here and set back at the end.
        var folder = typeof(ScriptureLibrary).GetProperty("Folder", flags)!;
        object shipped = folder.GetValue(null)!;
        // The files the PrineZo build wrote beside PrineZo.exe (.ci/scripture).
        folder.SetValue(null, System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(WorshipTests).Assembly.Location)!, "..", "..", "..", "..", "PrineZo", "bin", "Debug", "Scripture")));
        ((System.Collections.IDictionary)typeof(ScriptureLibrary).GetField("Loaded", flags)!.GetValue(null)!).Clear();
        string kjv = ScriptureLibrary.Words("kjv", "Song of Songs", 1, 1, 2), web = ScriptureLibrary.Words("web", "Song of Songs", 1, 1, 2);
        Assert.NotEmpty(kjv);
        Assert.NotEmpty(web);
        // The two translations must give different words for the same verses, which shows each
        // file is read on its own.
        Assert.NotEqual(kjv, web);
        // No asv file is in the build, so the words come back empty.
        Assert.Empty(ScriptureLibrary.Words("asv", "John", 3, 16, 16));
        folder.SetValue(null, shipped);
        ((System.Collections.IDictionary)typeof(ScriptureLibrary).GetField("Loaded", flags)!.GetValue(null)!).Clear();
    }

    // ---- Planner: the yellow status line holds every line of a long notice ----

    [Fact]
    public void Planner_status_grows_to_hold_a_long_notice_and_shrinks_back_for_a_short_one()
    {
        using var planner = new FormWorshipPlanner(true, null);
        planner.Show();
        var status = (System.Windows.Forms.Label)Below(planner).First(control => control.Name == "LabelStatus");
        // The notice is repeated eight times so that it wraps over several lines at the label's
        // width.
        status.Text = string.Join(" ", Enumerable.Repeat("No prayer PowerPoint was found for Sunday in LorleVel/Church/PowerPoints/PrayerRequests/.", 8));
        // The height the text needs is measured with word breaking at the label's current width,
        // which is how the label draws it.
        var needed = System.Windows.Forms.TextRenderer.MeasureText(status.Text, status.Font, new System.Drawing.Size(status.Width, int.MaxValue), System.Windows.Forms.TextFormatFlags.WordBreak | System.Windows.Forms.TextFormatFlags.NoPrefix);
        Assert.True(status.Height >= needed.Height, status.Height + " < " + needed.Height);
        status.Text = "Saved";
        // A short notice brings the label back to the fixed height of 68.
        Assert.Equal(68, status.Height);
        planner.Close();
    }

    // ---- AI picture window: a shorter window keeps its last line above the button bar ----

    [Fact]
    public void Ai_picture_body_ends_at_the_button_bar_when_the_window_is_shorter()
    {
        // The constructor is not public, so Activator builds the form with four arguments through
        // reflection.
        using var form = (FormAiImage)Activator.CreateInstance(typeof(FormAiImage), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new object?[] { true, "", null, false }, null)!;
        form.Show();
        // The window is made shorter, 800 pixels high inside.
        form.ClientSize = new System.Drawing.Size(form.ClientSize.Width, 800);
        var body = form.Controls.OfType<System.Windows.Forms.Panel>().First(panel => panel.AutoScroll);
        var bar = form.Controls.OfType<PrineZo.UI.RockBottomBar>().First();
        // The scrolling body ends exactly at the top of the button bar, so its last line is not
        // hidden behind the bar.
        Assert.Equal(bar.Top, body.Bottom);
        form.Close();
    }

    // ---- Scripture picker: it opens on the book the plan's scripture box names ----

    [Fact]
    public void Scripture_picker_opens_on_a_short_typed_book_after_the_Scripture_label()
    {
        // The box text has a "Scripture:" label before the reference. The picker skips the label
        // and selects the book "Mark".
        using var picker = new FormScripturePicker(null, "Scripture: Mark 2:1-5");
        var book = picker.Controls.Find("ComboScriptureBook", true).OfType<System.Windows.Forms.ComboBox>().Single();
        Assert.Equal("Mark", book.Text);
    }

    // ---- Songs window: after sorting, Edit and Delete act on the song the chosen row shows ----

    [Fact]
    public void Song_list_sorted_by_title_edits_the_song_on_the_chosen_row()
    {
        using var songs = new FormWorshipSongs(true);
        songs.Show();
        var grid = (System.Windows.Forms.DataGridView)songs.Controls.Find("GridSongs", true).Single();
        // A click on the Title header, twice: Z to A puts How Great Thou Art on the first row.
        grid.Sort(grid.Columns["Title"], System.ComponentModel.ListSortDirection.Descending);
        grid.CurrentCell = grid.Rows[0].Cells[0];
        // Selected is private and is read through reflection after the current cell is set to row
        // 0.
        var chosen = (WorshipSong)typeof(FormWorshipSongs).GetMethod("Selected", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(songs, null)!;
        Assert.Equal("How Great Thou Art", grid.Rows[0].Cells[0].Value);
        // The chosen song matches the title shown on the row.
        Assert.Equal("How Great Thou Art", chosen.Title);
        songs.Close();
    }

    [Fact]
    public void Scripture_library_counts_the_last_chapter_of_proverbs_and_the_real_verses_of_the_prophets()
    {
        // Proverbs must report 31 chapters, and its chapter 31 has 31 verses.
        Assert.Equal(31, ScriptureLibrary.Chapters("Proverbs"));
        Assert.Equal(31, ScriptureLibrary.Verses("Proverbs", 31));
        // Each count checks a single chapter's verse count in the library's table.
        Assert.Equal(42, ScriptureLibrary.Verses("2 Chronicles", 6));
        Assert.Equal(13, ScriptureLibrary.Verses("Isaiah", 6));
        Assert.Equal(64, ScriptureLibrary.Verses("Jeremiah", 51));
    }

    // ---- Lyric follow: the last sung slide of a set, with a skipped card after it ----

    [Fact]
    public void Lyric_follow_completes_on_the_last_sung_slide_when_only_skipped_cards_follow()
    {
        var slides = new[] { "Amazing grace how sweet the sound\nThat saved a wretch like me", "I once was lost but now am found" };
        var skip = new[] { false, true };
        // The heard words are the second line of slide 0, and slide 1 is marked to be skipped.
        LyricReading read = LyricFollow.Read(slides, skip, 0, "that saved a wretch like me", 1);
        // No sung slide follows, so the set is complete and the position stays on slide 0.
        Assert.True(read.Complete);
        Assert.Equal(0, read.Slide);
    }

    // ---- Scripture text: a plain-text reply is shown as its verse ----

    [Fact]
    public void Scripture_text_shows_a_plain_text_body_on_one_line()
    {
        // The reply is plain text rather than JSON. Its escaped "\n" becomes a space, and the
        // trailing line break is trimmed.
        Assert.Equal("In the beginning God created the heaven and the earth.",
            ScriptureText.FromBibleApiJson("In the beginning God created\\nthe heaven and the earth.\r\n", "kjv"));
    }

    // ---- Sermon series: a series file it cannot read is not overwritten ----

    [Fact]
    public void Sermon_series_save_leaves_a_series_file_it_cannot_read_as_it_is()
    {
        // Each run uses a series file of its own in the temp folder.
        string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "series-" + Guid.NewGuid().ToString("N") + ".json");
        try
        {
            var catalog = new SermonSeriesCatalog(path);
            Assert.True(catalog.Save(new SermonSeriesRecord { Name = "Advent" }));
            // A half-written file reads as nothing; saving then would keep only the new series.
            string damaged = System.IO.File.ReadAllText(path).TrimEnd().TrimEnd('}');
            System.IO.File.WriteAllText(path, damaged);
            // Save refuses rather than writing only "Lent" over the unreadable file, and the
            // damaged text stays as it was.
            Assert.False(catalog.Save(new SermonSeriesRecord { Name = "Lent" }));
            Assert.Equal(damaged, System.IO.File.ReadAllText(path));
        }
        finally
        {
            System.IO.File.Delete(path);
        }
    }

    // ---- Scripture library: a short book name typed with a space after its number ----

    [Fact]
    public void Scripture_library_knows_a_numbered_book_abbreviation_typed_with_a_space()
    {
        // Book names are shortened and typed with a space after their number. They resolve to 1
        // Samuel and 2 Kings.
        Assert.Equal(31, ScriptureLibrary.Chapters("1 Sam"));
        Assert.Equal(27, ScriptureLibrary.Verses("2 Kgs", 9));
    }

    // ---- Format designer: the repeatable toggle is not hidden behind the layout box ----

    [Fact]
    public void Format_designer_repeatable_toggle_is_covered_by_no_other_control()
    {
        string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "formats-" + Guid.NewGuid().ToString("N") + ".json");
        // The catalog points at a new temp path. The test needs only the designer's layout.
        using var designer = new FormSermonFormatDesigner(new SermonFormatCatalog(path));
        var toggle = designer.Controls["ToggleRepeatable"];
        // No other top-level control of the designer overlaps the toggle's bounds.
        Assert.DoesNotContain(designer.Controls.Cast<System.Windows.Forms.Control>(), control => control != toggle && control.Bounds.IntersectsWith(toggle.Bounds));
    }
}
