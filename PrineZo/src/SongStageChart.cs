using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static System.StringComparison;

namespace PrineZo;

public static class SongStageChart
{
    // First line of the stored form.
    private const string Header = "#LorleVelStageChords 1";

    public const string RowMarker = "|";

    public static bool HasChords(string chart) =>
        !string.IsNullOrWhiteSpace(chart) && Lines(chart).Any(line =>
        {
            string row = line.Trim();
            // Comment and section lines do not count; a row is a chord row when anything but the
            // marker and spaces remains.
            if (row.Length == 0 || row[0] == '#' || row[0] == '@') return false;
            if (row[0] == '|') row = row[1..];
            return row.Trim().Length > 0;
        });

    // Every section opens with an @Name line (@*Name when lyric free) followed by its chord
    // rows, each prefixed with the row marker.
    public static string Store(IReadOnlyList<SongLyricBlock> blocks)
    {
        // Nothing is stored unless some block carries chords, so an all-empty chart becomes an
        // empty string, not a bare header.
        if (blocks == null || blocks.Count == 0 || !blocks.Any(block => HasChords(block.StageChords))) return string.Empty;
        var lines = new List<string> { Header };
        foreach (SongLyricBlock block in blocks)
        {
            string name = SongLyricCards.DisplayLabel(block.Heading);
            // "@*" marks a lyric-free section so Read can tell it from a lyric one on load.
            lines.Add((block.LyricFree ? "@*" : "@") + name);
            // Blank rows are kept with their marker so rows stay aligned with lyric lines.
            foreach (string row in ChordRows(block)) lines.Add(RowMarker + row);
        }
        return string.Join('\n', lines);
    }

    public static IReadOnlyList<SongLyricBlock> Apply(IReadOnlyList<SongLyricBlock> blocks, string chart)
    {
        var result = new List<SongLyricBlock>();
        if (blocks != null) result.AddRange(blocks);
        if (!HasChords(chart)) return result;
        var sections = Read(chart);
        var claimed = new bool[sections.Count];
        for (int i = 0; i < result.Count; i++)
        {
            SongLyricBlock block = result[i];
            int at = Find(sections, claimed, SongLyricCards.DisplayLabel(block.Heading));
            if (at < 0) continue;
            claimed[at] = true;
            // A repeated heading reuses the last matching section once every section of that name
            // is claimed.
            string stageChords = Fit(sections[at].Rows, block);
            result[i] = new SongLyricBlock(block.Heading, block.Lines, block.StartLine, block.LyricFree, stageChords);
        }
        return result;
    }

    // Save path. Writes the chart back out so the stored form is what the cards carry; chord
    // only sections no card could take are written back after them.
    public static string Realign(string chart, IReadOnlyList<SongLyricBlock> blocks)
    {
        if (!HasChords(chart)) return string.Empty;
        var held = new List<SongStageChart.ChartSection>();
        IReadOnlyList<SongLyricBlock> cards = KeepChordOnly(blocks, chart, insertMissing: false, held: held);
        return WithHeldSections(Store(cards), held);
    }

    // Cards of the chord only family that carry no words.
    public static int ChordOnlyCardCount(IReadOnlyList<SongLyricBlock> blocks)
    {
        if (blocks == null) return 0;
        int count = 0;
        foreach (SongLyricBlock block in blocks) if (IsWordlessFamily(block)) count++;
        return count;
    }

    // Delete path. When the save hands over fewer chord only cards than were loaded, the
    // sections of the removed cards leave the chart and the rest is written back as it was.
    // Otherwise, or when no removed card maps to a section, the chart is realigned to the
    // saved cards.
    public static string WithoutDeletedChordOnly(string chart, IReadOnlyList<SongLyricBlock> before, IReadOnlyList<SongLyricBlock> after)
    {
        if (!HasChords(chart)) return string.Empty;
        IReadOnlyList<SongLyricBlock> loaded = before ?? System.Array.Empty<SongLyricBlock>();
        IReadOnlyList<SongLyricBlock> saved = after ?? System.Array.Empty<SongLyricBlock>();
        // No chord-only card was lost, so a plain realign covers renames, edits and additions.
        if (ChordOnlyCardCount(loaded) <= ChordOnlyCardCount(saved)) return Realign(chart, saved);

        List<int> removed = RemovedChordOnlyIndexes(loaded, saved);
        var sections = Read(chart);
        int[] mapped = MapBlocksToSections(sections, loaded);
        var doomed = new System.Collections.Generic.HashSet<int>();
        foreach (int cardIndex in removed)
            if (cardIndex >= 0 && cardIndex < mapped.Length && mapped[cardIndex] >= 0) doomed.Add(mapped[cardIndex]);
        if (doomed.Count == 0) return Realign(chart, saved);
        var lines = new List<string> { Header };
        for (int i = 0; i < sections.Count; i++)
        {
            if (doomed.Contains(i)) continue;
            SongStageChart.ChartSection section = sections[i];
            lines.Add((section.LyricFree ? "@*" : "@") + section.Name);
            foreach (string row in section.Rows) lines.Add(RowMarker + row);
        }
        // Only the header left means every section was removed, which is stored as empty rather
        // than as a bare header.
        return lines.Count > 1 ? string.Join('\n', lines) : string.Empty;
    }

    // Aligns the loaded and saved cards along their longest common run of unchanged cards;
    // the loaded chord only cards left unmatched are the ones removed.
    private static List<int> RemovedChordOnlyIndexes(IReadOnlyList<SongLyricBlock> before, IReadOnlyList<SongLyricBlock> after)
    {
        int n = before.Count;
        int m = after.Count;
        int[,] table = new int[n + 1, m + 1];
        // Longest-common-subsequence table filled from the end: table[i, j] is the longest run of
        // matching cards between before[i..] and after[j..]. For three loaded cards Intro, Verse,
        // Chorus and saved Verse, Chorus, table[0, 0] is 2 and only Intro stays unmatched.
        for (int i = n - 1; i >= 0; i--)
            for (int j = m - 1; j >= 0; j--)
                table[i, j] = SameStructure(before[i], after[j])
                    ? table[i + 1, j + 1] + 1
                    : System.Math.Max(table[i + 1, j], table[i, j + 1]);
        var matched = new bool[n];
        int r = 0, s = 0;
        while (r < n && s < m)
        {
            // A pair is taken only when matching it keeps the optimal length, so an equal card
            // that sits outside the best alignment is skipped rather than claimed early.
            if (SameStructure(before[r], after[s]) && table[r, s] == table[r + 1, s + 1] + 1)
            {
                matched[r] = true;
                r++;
                s++;
            }
            else if (table[r + 1, s] >= table[r, s + 1]) r++;
            else s++;
        }
        var cardIndexes = new List<int>();
        // Only wordless chord-only cards count as removed; unmatched lyric cards are ignored
        // because their sections are not dropped here.
        for (int i = 0; i < n; i++) if (!matched[i] && IsWordlessFamily(before[i])) cardIndexes.Add(i);
        return cardIndexes;
    }

    /// <summary>
    /// Heading compared case-insensitively on the display label, lyric lines compared exactly;
    /// stage chords are not compared, so a card whose chords alone changed still matches.
    /// </summary>
    private static bool SameStructure(SongLyricBlock before, SongLyricBlock after)
    {
        if (!string.Equals(SongLyricCards.DisplayLabel(before.Heading), SongLyricCards.DisplayLabel(after.Heading), System.StringComparison.OrdinalIgnoreCase)) return false;
        if (before.Lines.Count != after.Lines.Count) return false;
        for (int i = 0; i < before.Lines.Count; i++)
            if (!string.Equals(before.Lines[i], after.Lines[i], System.StringComparison.Ordinal)) return false;
        return true;
    }

    // Each card's section, searched forward from the last claim: the first section of the
    // card's name or, for a wordless card, the first held chord only section.
    private static int[] MapBlocksToSections(List<SongStageChart.ChartSection> sections, IReadOnlyList<SongLyricBlock> blocks)
    {
        var mapped = new int[blocks.Count];
        for (int i = 0; i < mapped.Length; i++) mapped[i] = -1;
        int from = 0;
        for (int card = 0; card < blocks.Count; card++)
        {
            SongLyricBlock block = blocks[card];
            string name = SongLyricCards.DisplayLabel(block.Heading);
            int at = -1;
            // The search moves forward only, so mapping follows chart order; a card whose section
            // comes earlier than the last claim stays -1 and does not pull the cursor back.
            for (int s = from; s < sections.Count; s++)
            {
                SongStageChart.ChartSection section = sections[s];
                if (string.Equals(section.Name, name, System.StringComparison.OrdinalIgnoreCase)
                    || (IsWordlessFamily(block) && IsHeldChordOnly(section))) { at = s; break; }
            }
            if (at >= 0)
            {
                mapped[card] = at;
                from = at + 1;
            }
        }
        return mapped;
    }

    // The cards with the chart applied. A wordless chord only card carries no lines and its
    // section's non-blank rows as its stage chords.
    public static IReadOnlyList<SongLyricBlock> KeepChordOnly(IReadOnlyList<SongLyricBlock> blocks, string chart) =>
        KeepChordOnly(blocks, chart, insertMissing: true, null);

    // With insertMissing off, a chord only section no card can take is not inserted; held
    // collects it so the caller can write it back.
    private static IReadOnlyList<SongLyricBlock> KeepChordOnly(IReadOnlyList<SongLyricBlock> blocks, string chart, bool insertMissing, List<SongStageChart.ChartSection>? held)
    {
        var result = new List<SongLyricBlock>();
        if (blocks != null) result.AddRange(blocks);
        if (!HasChords(chart)) return result;
        var sections = Read(chart);
        var claimed = new bool[sections.Count];
        var matchedAt = new int[sections.Count];
        for (int i = 0; i < matchedAt.Length; i++) matchedAt[i] = -1;
        for (int i = 0; i < result.Count; i++)
        {
            SongLyricBlock block = result[i];
            int at = Find(sections, claimed, SongLyricCards.DisplayLabel(block.Heading));
            if (at < 0) continue;
            claimed[at] = true;
            // Remembers the first card that claimed each section; PlaceChordOnly uses these
            // positions to bound where an unclaimed section may go.
            if (matchedAt[at] < 0) matchedAt[at] = i;
            bool wordless = IsWordlessFamily(block);
            // A wordless card gets only the section's non-blank rows and is turned lyric free with
            // no lines; other cards get one row per lyric line through Fit.
            string stageChords = wordless ? ChordOnlyRows(sections[at]) : Fit(sections[at].Rows, block);
            result[i] = wordless
                ? new SongLyricBlock(block.Heading, System.Array.Empty<string>(), block.StartLine, lyricFree: true, stageChords)
                : new SongLyricBlock(block.Heading, block.Lines, block.StartLine, block.LyricFree, stageChords);
        }
        // A chord only chart part no card claimed is placed between the cards matched before
        // and after it. One that cannot be placed goes to the held list for the caller.
        for (int s = 0; s < sections.Count; s++)
        {
            // Only lyric-free sections with chord rows, unnamed or named as a played part, are
            // placed; an unclaimed lyric section is dropped.
            if (claimed[s] || !IsHeldChordOnly(sections[s])) continue;
            if (!PlaceChordOnly(result, sections, matchedAt, s, insertMissing)) held?.Add(sections[s]);
            // Marked claimed even when held, so a later placement never sees it as free.
            claimed[s] = true;
        }
        return result;
    }

    // The lyric text with the chart's chord only parts kept as cards. When the structure is
    // unchanged the typed text stays as it is; otherwise it is rebuilt through the lyric
    // format and keeps its line endings.
    public static string LyricsKeepingChordOnly(string lyrics, string chart)
    {
        string source = lyrics ?? string.Empty;
        IReadOnlyList<SongLyricBlock> before = SongLyricSections.Parse(source);
        IReadOnlyList<SongLyricBlock> after = KeepChordOnly(before, chart);
        // Equal shape means KeepChordOnly changed no heading, line or lyric-free flag, so
        // returning the typed source keeps its exact spacing and comments.
        if (SameShape(before, after)) return source;
        string rebuilt = SongLyricSections.Compose(after);
        // Compose emits "\n"; text typed with CRLF gets CRLF back. Mixed endings become all CRLF.
        if (source.Contains("\r\n", System.StringComparison.Ordinal)) rebuilt = rebuilt.Replace("\n", "\r\n", System.StringComparison.Ordinal);
        return rebuilt;
    }

    // The loaded chart is kept when the derived one carries no chords.
    public static string KeepLoaded(string loaded, string derived) =>
        HasChords(loaded) && !HasChords(derived) ? (loaded ?? string.Empty) : (derived ?? string.Empty);

    /// <summary>
    /// The stage lane: the audience lane's pages, each carrying the chords of its own lines.
    /// </summary>
    public static IReadOnlyList<WorshipSlidePage> StageCards(string title, string lyrics, string chart, string? defaultKey, string? serviceKey)
    {
        // Pages are split with the same limit of 5 the audience lane uses, so stage pages line up
        // one for one with audience pages.
        IReadOnlyList<WorshipSlidePage> cards = WorshipSlideText.SplitSong(title ?? string.Empty, lyrics ?? string.Empty, 5);
        return Attach(cards, lyrics, chart, defaultKey, serviceKey);
    }

    /// <summary>
    /// Rewrites the chart in the given section order. Unnamed sections come first, and
    /// sections the order does not name follow at the end in their own order.
    /// </summary>
    public static string ApplyOrder(string chart, string lyrics, string? orderText)
    {
        // Returned unchanged when there is no order, not re-stored, so its layout is not
        // normalized.
        if (!HasChords(chart) || SongSectionOrder.ReadList(orderText).Count == 0) return chart ?? string.Empty;
        IReadOnlyList<SongLyricBlock> loaded = Apply(SongLyricSections.Parse(lyrics), chart);
        var used = new bool[loaded.Count];
        var ordered = new List<SongLyricBlock>();
        for (int i = 0; i < loaded.Count; i++)
        {
            // Cards with an empty display label go first in their own order.
            if (SongLyricCards.DisplayLabel(loaded[i].Heading).Length != 0) continue;
            ordered.Add(loaded[i]);
            used[i] = true;
        }
        foreach (string label in SongSectionOrder.ReadList(orderText))
            for (int i = 0; i < loaded.Count; i++)
                if (!used[i] && string.Equals(SongLyricCards.DisplayLabel(loaded[i].Heading), label, System.StringComparison.OrdinalIgnoreCase))
                {
                    ordered.Add(loaded[i]);
                    used[i] = true;
                    break;
                }
        for (int i = 0; i < loaded.Count; i++) if (!used[i]) ordered.Add(loaded[i]);
        return Store(ordered);
    }

    public static string ForService(string chart, string? defaultKey, string? serviceKey)
    {
        int steps = ChordPitch.ServiceSteps(defaultKey, serviceKey);
        // No shift or no chords returns the chart as given; Transpose only touches marked rows and
        // trims their trailing spaces.
        return steps == 0 || !HasChords(chart) ? (chart ?? string.Empty) : Transpose(chart, steps, ChordPitch.SpellingFor(serviceKey));
    }

    public static string Transpose(string chart, int steps, string spelling)
    {
        if (string.IsNullOrWhiteSpace(chart)) return string.Empty;
        var lines = new List<string>();
        foreach (string line in Lines(chart))
            lines.Add(line.StartsWith(RowMarker) ? RowMarker + ChordPitch.TransposeLine(line[RowMarker.Length..], steps, spelling).TrimEnd() : line);
        return string.Join('\n', lines);
    }

    // Gives every page the chords of its section in the service key. Pages of one section take
    // its rows in turn, one per non-blank body line; a lyric free page takes all of them.
    public static IReadOnlyList<WorshipSlidePage> Attach(IReadOnlyList<WorshipSlidePage> pages, string lyrics, string chart, string? defaultKey, string? serviceKey)
    {
        IReadOnlyList<WorshipSlidePage> source = pages ?? System.Array.Empty<WorshipSlidePage>();
        if (!HasChords(chart)) return source;
        string serviceChart = ForService(chart, defaultKey, serviceKey);
        IReadOnlyList<SongLyricBlock> blocks = Apply(SongLyricSections.Parse(lyrics), serviceChart);
        var used = new bool[blocks.Count];
        SongLyricBlock? block = null;
        var rows = new List<string>();
        int next = 0;
        // The opening section name is a control character no page section can equal, so the first
        // page always loads its block even when its section name is empty.
        string section = "\u0001";
        var result = new List<WorshipSlidePage>(source.Count);
        foreach (WorshipSlidePage page in source)
        {
            string name = page.Section ?? string.Empty;
            // A new section starts whenever the page's section name changes, so two separate runs
            // of the same name draw from two instances through Take.
            if (!string.Equals(name, section, System.StringComparison.Ordinal))
            {
                section = name;
                block = Take(blocks, used, name);
                // An unmatched section gives its pages empty stage chords rather than the previous
                // section's.
                rows = block == null ? new List<string>() : ContentRows(block);
                next = 0;
            }
            string stageChords = string.Empty;
            if (block != null)
            {
                if (page.LyricFree)
                {
                    // A lyric-free page gets every non-blank row of its block, and the row cursor
                    // does not move.
                    stageChords = string.Join('\n', rows.Where(row => row.Trim().Length > 0));
                }
                else
                {
                    // Only non-blank body lines count, matching ContentRows which dropped rows
                    // beside blank lyric lines; a page of 3 lines starting at next 2 takes rows 2
                    // to 4.
                    int count = BodyLines(page.Body);
                    var taken = new List<string>();
                    for (int i = 0; i < count && next + i < rows.Count; i++) taken.Add(rows[next + i]);
                    // The cursor advances by the full count even past the last row, so later pages
                    // of an exhausted section get empty chords.
                    next += count;
                    stageChords = string.Join('\n', taken).TrimEnd();
                }
            }
            result.Add(new WorshipSlidePage
            {
                Section = page.Section ?? string.Empty,
                Body = page.Body ?? string.Empty,
                LyricFree = page.LyricFree,
                StageChords = stageChords
            });
        }
        return result;
    }

    // The editable overlay: each written heading, then every lyric line with its marked chord
    // row above it. Lyric free parts carry their non-blank chord rows only.
    public static string Overlay(IReadOnlyList<SongLyricBlock> blocks)
    {
        if (blocks == null || blocks.Count == 0) return string.Empty;
        var lines = new List<string>();
        foreach (SongLyricBlock block in blocks)
        {
            string heading = SongLyricCards.WrittenHeading(block.Heading, block.LyricFree);
            if (heading.Length > 0) lines.Add(heading);
            List<string> rows = ChordRows(block).ToList();
            if (block.LyricFree)
            {
                foreach (string row in rows) if (row.Trim().Length > 0) lines.Add(RowMarker + row);
                continue;
            }
            for (int i = 0; i < block.Lines.Count; i++)
            {
                // A lyric line beyond the chord rows simply has no row above it; a blank row
                // writes nothing, so it reads back as an unmarked line.
                string row = i < rows.Count ? rows[i] : string.Empty;
                if (row.Trim().Length > 0) lines.Add(RowMarker + row);
                lines.Add(block.Lines[i]);
            }
        }
        // Trim removes any leading and trailing blank lines of the overlay as a whole.
        return string.Join('\n', lines).Trim();
    }

    // Reads the overlay back into cards. A marked row directly above a lyric line is that
    // line's chords; a marked row with no lyric line below it stands alone.
    public static IReadOnlyList<SongLyricBlock> ReadOverlay(string text)
    {
        // CRLF is folded first, then lone CR, so "\r\n" never yields an extra empty line.
        string[] lines = (text ?? string.Empty).Replace("\r\n", "\n", System.StringComparison.Ordinal).Replace('\r', '\n').Split('\n', System.StringSplitOptions.None);
        var blocks = new List<SongLyricBlock>();
        string heading = string.Empty;
        bool open = false;
        bool stored = false;
        var lyrics = new List<string>();
        var chords = new List<string>();
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            if (WorshipSlideText.TrySection(line, out _) || SongLyricCards.IsStoredHeading(line))
            {
                if (open) blocks.Add(Finish(heading, lyrics, chords, stored));
                heading = line.Trim();
                stored = SongLyricCards.IsStoredHeading(line);
                lyrics = new List<string>();
                chords = new List<string>();
                open = true;
                continue;
            }
            // Text before any heading opens an unnamed part.
            if (!open)
            {
                heading = string.Empty;
                stored = false;
                lyrics = new List<string>();
                chords = new List<string>();
                open = true;
            }
            bool marked = IsMarkedRow(line);
            bool hasNext = i + 1 < lines.Length;
            bool nextMarked = hasNext && IsMarkedRow(lines[i + 1]);
            bool nextHeading = hasNext && (WorshipSlideText.TrySection(lines[i + 1], out _) || SongLyricCards.IsStoredHeading(lines[i + 1]));
            // A marked row pairs with the next line only when that line is unmarked, not a heading
            // and not blank, and the pair consumes both lines.
            if (marked && hasNext && !nextMarked && !nextHeading && lines[i + 1].Trim().Length > 0)
            {
                chords.Add(Unmark(line).TrimEnd());
                lyrics.Add(lines[i + 1]);
                i++;
            }
            else if (marked)
            {
                // A marked row with nothing usable below is kept as a chord row with no lyric, so
                // chords and lyrics lists can differ in length here.
                chords.Add(Unmark(line).TrimEnd());
            }
            else
            {
                // An unmarked line, blank ones included, takes an empty chord row so rows stay
                // aligned with lyric lines.
                chords.Add(string.Empty);
                lyrics.Add(line);
            }
        }
        if (open) blocks.Add(Finish(heading, lyrics, chords, stored));
        return blocks;
    }

    // The text a stage screen shows: the chords alone in chords only mode, otherwise each
    // chord row above its lyric line.
    public static string StageText(string body, string chords, string mode)
    {
        string words = body ?? string.Empty;
        if (!HasChords(chords)) return words;
        string stage = ForStage(chords);
        if (StageChordChoice.IsChordsOnly(mode)) return stage;
        var lines = new List<string>();
        string[] lyricRows = words.Replace("\r\n", "\n", System.StringComparison.Ordinal).Replace('\r', '\n').Split('\n', System.StringSplitOptions.None);
        string[] chordRows = StageRows(chords);
        // Walks the longer of the two so trailing chords with no lyric line still show and extra
        // lyric lines still show.
        for (int i = 0, count = System.Math.Max(lyricRows.Length, chordRows.Length); i < count; i++)
        {
            string chord = i < chordRows.Length ? chordRows[i] : string.Empty;
            string lyric = i < lyricRows.Length ? lyricRows[i] : string.Empty;
            if (chord.Trim().Length > 0) lines.Add(chord.TrimEnd());
            // A lyric row is written even when empty so the words keep their blank lines.
            if (i < lyricRows.Length) lines.Add(lyric);
        }
        return string.Join('\n', lines).TrimEnd();
    }

    // The words of every page that has any, one paragraph per page.
    public static string AudienceBodies(IReadOnlyList<WorshipSlidePage> pages)
    {
        if (pages == null || pages.Count == 0) return string.Empty;
        var bodies = new List<string>();
        foreach (WorshipSlidePage page in pages)
        {
            if (page.LyricFree) continue;
            string body = (page.Body ?? string.Empty).Trim();
            if (body.Length > 0) bodies.Add(body);
        }
        return string.Join("\n\n", bodies);
    }

    /// <summary>
    /// Splits stage pages whose words and chords together no longer fit the projected field.
    /// </summary>
    public static IReadOnlyList<WorshipSlidePage> SplitToFit(IReadOnlyList<WorshipSlidePage>? pages)
    {
        return SplitToFit(pages, 32);
    }

    // Measured on a 1920 by 1080 reference screen at the sizes the stage lane draws.
    public static IReadOnlyList<WorshipSlidePage> SplitToFit(IReadOnlyList<WorshipSlidePage>? pages, int points)
    {
        // The lyric face uses a fixed 60 while the chord face follows the given points; both are
        // clamped to at least one pixel so a Font can be built.
        float chordPixels = StageChordPaint.Pixels(points, 1920, 1080);
        float lyricPixels = StageBandFit.DrawPixels(60, 1920, 1080);
        using var chordFont = new Font("Segoe UI", System.Math.Max(1f, chordPixels), System.Drawing.FontStyle.Bold, GraphicsUnit.Pixel);
        using var lyricFont = new Font("Segoe UI", System.Math.Max(1f, lyricPixels), System.Drawing.FontStyle.Bold, GraphicsUnit.Pixel);
        // Measured into a 1800 by 480 field of the reference screen.
        return SplitToFit(pages, lyricFont, chordFont, 1800, 480);
    }

    /// <summary>
    /// The same walk measured against the given lyric and chord faces.
    /// </summary>
    public static IReadOnlyList<WorshipSlidePage> SplitToFit(IReadOnlyList<WorshipSlidePage>? pages, Font lyricFont, Font chordFont, int width, int height)
    {
        // With no chords on any page the same list is returned without splitting; null becomes an
        // empty array.
        if (pages == null || pages.Count == 0 || !pages.Any(page => HasChords(page.StageChords))) return pages ?? System.Array.Empty<WorshipSlidePage>();
        var result = new List<WorshipSlidePage>();
        foreach (WorshipSlidePage page in pages) result.AddRange(SplitOne(page, lyricFont, chordFont, width, height));
        return result;
    }

    /// <summary>
    /// Keeps the leading lines of a text that fit inside the box, making the text shorter
    /// rather than the type smaller. The first line always stays.
    /// </summary>
    public static string Fitting(string text, Font font, int width, int height)
    {
        // Split always yields at least one element, so the length check only guards the empty case
        // in principle; the first line is kept even when it alone is too tall.
        string[] lines = (text ?? string.Empty).Replace("\r\n", "\n", System.StringComparison.Ordinal).Replace('\r', '\n').Split('\n', System.StringSplitOptions.None).ToArray();
        if (lines.Length == 0) return string.Empty;
        var fitted = new List<string>();
        foreach (string line in lines)
        {
            fitted.Add(line);
            // A line that makes the text overflow is dropped and the walk stops, so later shorter
            // lines are not tried.
            if (fitted.Count > 1 && MeasuresOver(string.Join('\n', fitted), font, width, height)) { fitted.RemoveAt(fitted.Count - 1); break; }
        }
        return string.Join('\n', fitted).TrimEnd();
    }

    // Chord only cards carry their rows in the stage chords beside an empty body, so splitting
    // has to move the chord rows with their line rather than the body alone.
    private static IEnumerable<WorshipSlidePage> SplitOne(WorshipSlidePage page, Font lyricFont, Font chordFont, int width, int height)
    {
        if (!HasChords(page.StageChords)) { yield return page; yield break; }
        int boxWidth = System.Math.Max(1, width);
        int boxHeight = System.Math.Max(1, height);
        string[] chords = StageRows(page.StageChords);
        // A lyric-free page splits on its chord rows alone, since its body is never shown.
        string[] words = page.LyricFree ? System.Array.Empty<string>() : Lines(page.Body).ToArray();
        int count = System.Math.Max(chords.Length, words.Length);
        var chordChunk = new List<string>();
        var wordChunk = new List<string>();
        for (int index = 0; index < count; index++)
        {
            string chord = index < chords.Length ? chords[index] : string.Empty;
            string word = index < words.Length ? words[index] : string.Empty;
            // The running page is closed before adding a line that would overflow it; an empty
            // running page is never closed, so the first line is always tried on its own.
            if (wordChunk.Count > 0 && !Fits(Join(wordChunk, word), Join(chordChunk, chord), lyricFont, chordFont, boxWidth, boxHeight))
            {
                yield return PageFrom(page, wordChunk, chordChunk);
                wordChunk.Clear(); chordChunk.Clear();
            }
            // This check runs on the line alone after the running page was possibly closed, so an
            // oversized line always gets its own pages.
            if (!Fits(word, chord, lyricFont, chordFont, boxWidth, boxHeight))
            {
                // A single line that alone outgrows the field goes out on pages of its own,
                // wrapped into pieces that keep each chord over the word it was typed over.
                if (wordChunk.Count > 0) { yield return PageFrom(page, wordChunk, chordChunk); wordChunk.Clear(); chordChunk.Clear(); }
                foreach (WorshipSlidePage wrapped in SplitWrapped(page, word, chord, lyricFont, chordFont, boxWidth, boxHeight)) yield return wrapped;
                continue;
            }
            wordChunk.Add(word);
            chordChunk.Add(chord);
        }
        // The last page is emitted even when it holds only chord rows.
        if (wordChunk.Count > 0 || chordChunk.Count > 0) yield return PageFrom(page, wordChunk, chordChunk);
    }

    // Wraps one over-long line into the pieces the placement gives it and packs them onto
    // pages that fit.
    private static IEnumerable<WorshipSlidePage> SplitWrapped(WorshipSlidePage page, string word, string chord, Font lyricFont, Font chordFont, int width, int height)
    {
        IReadOnlyList<StageChordPiece> pieces = StageChordPlacement.Pieces(word, chord, lyricFont, width);
        var wordChunk = new List<string>();
        var chordChunk = new List<string>();
        foreach (StageChordPiece piece in pieces)
        {
            // Same greedy packing as SplitOne, at the level of wrapped pieces.
            if (wordChunk.Count > 0 && !Fits(Join(wordChunk, piece.Lyric), Join(chordChunk, piece.Chords), lyricFont, chordFont, width, height))
            {
                yield return PageFrom(page, wordChunk, chordChunk);
                wordChunk.Clear(); chordChunk.Clear();
            }
            if (!Fits(piece.Lyric, piece.Chords, lyricFont, chordFont, width, height))
            {
                if (wordChunk.Count > 0) { yield return PageFrom(page, wordChunk, chordChunk); wordChunk.Clear(); chordChunk.Clear(); }
                // A piece which alone still outgrows the field is divided at its chord marks.
                foreach (WorshipSlidePage split in SplitLine(page, piece.Lyric, piece.Chords, lyricFont, chordFont, width, height)) yield return split;
                continue;
            }
            wordChunk.Add(piece.Lyric);
            chordChunk.Add(piece.Chords);
        }
        if (wordChunk.Count > 0 || chordChunk.Count > 0) yield return PageFrom(page, wordChunk, chordChunk);
    }

    // Divides one over tall line at its own marks. Each part takes as many marks as still fit
    // with the words; the words ride the first part they fit beside, or go out alone at the end.
    private static IEnumerable<WorshipSlidePage> SplitLine(WorshipSlidePage page, string word, string chord, Font lyricFont, Font chordFont, int width, int height)
    {
        IReadOnlyList<StageChordMark> marks = StageChordPlacement.Marks(chord);
        // A line without marks has no boundary to divide at.
        if (marks.Count == 0) { yield return PageFrom(page, new List<string> { word }, new List<string> { chord }); yield break; }
        int start = 0;
        // An empty line counts as already placed, so no wordless trailing page is produced.
        bool lyricPlaced = word.Length == 0;
        while (start < marks.Count)
        {
            int take = 1;
            while (start + take < marks.Count && Fits(lyricPlaced ? string.Empty : word, Slice(marks, start, start + take + 1), lyricFont, chordFont, width, height)) take++;
            string body = lyricPlaced ? string.Empty : word;
            string chunk = Slice(marks, start, start + take);
            if (!lyricPlaced && !Fits(body, chunk, lyricFont, chordFont, width, height))
            {
                // The words do not fit beside even one mark: this part goes out with its
                // chords alone.
                take = 1;
                while (start + take < marks.Count && Fits(string.Empty, Slice(marks, start, start + take + 1), lyricFont, chordFont, width, height)) take++;
                body = string.Empty;
                chunk = Slice(marks, start, start + take);
            }
            yield return PageFrom(page, new List<string> { body }, new List<string> { chunk });
            // Once the words went out with a part, later parts carry chords only.
            if (!lyricPlaced && string.Equals(body, word, System.StringComparison.Ordinal)) lyricPlaced = true;
            start += System.Math.Max(1, take);
        }
        // When no part could hold the words, they go out on a final page with no chords.
        if (!lyricPlaced) yield return PageFrom(page, new List<string> { word }, new List<string>());
    }

    // Every mark from one through another, written back at its own columns so the render keeps
    // each chord over its word rather than squeezing the part's arrangement together.
    private static string Slice(IReadOnlyList<StageChordMark> marks, int from, int to)
    {
        if (to <= from) return string.Empty;
        // The row is as wide as the end of the last mark in the range; earlier marks keep their
        // own columns, so the chosen part keeps its leading spaces. A mark at column 4 with symbol
        // "Am" gives a row of six characters.
        int last = marks[to - 1].Column + marks[to - 1].Symbol.Length;
        var columns = new char[System.Math.Max(0, last)];
        for (int i = 0; i < columns.Length; i++) columns[i] = ' ';
        for (int i = from; i < to; i++)
        {
            string symbol = marks[i].Symbol;
            // The bound stops a symbol from writing past the row when marks overlap the last one's
            // end.
            for (int j = marks[i].Column, k = 0; k < symbol.Length && j + k < columns.Length; k++) columns[j + k] = symbol[k];
        }
        return new string(columns).TrimEnd();
    }

    private static string Join(List<string> lines, string next) => lines.Count == 0 ? next : string.Join('\n', lines) + "\n" + next;

    // An empty part always fits.
    private static bool Fits(string words, string chords, Font lyricFont, Font chordFont, int width, int height)
    {
        // Chords that are only spaces count as empty here, but words of spaces do not.
        if (words.Length == 0 && chords.Trim().Length == 0) return true;
        return StageChordPlacement.Height(words, chords, lyricFont, chordFont, width) <= System.Math.Max(1, height);
    }

    private static WorshipSlidePage PageFrom(WorshipSlidePage page, List<string> words, List<string> chords) => new()
    {
        Section = page.Section ?? string.Empty,
        Body = page.LyricFree ? string.Empty : string.Join('\n', words).TrimEnd(),
        LyricFree = page.LyricFree,
        StageChords = string.Join('\n', chords).TrimEnd()
    };

    // Measured wrapped to the box width.
    private static bool MeasuresOver(string text, Font font, int width, int height) =>
        text.Trim().Length > 0 && TextRenderer.MeasureText(text, font, new Size(System.Math.Max(1, width), int.MaxValue), TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl).Height > System.Math.Max(1, height);

    // The stage lane's chord rows: markers removed, trailing spaces trimmed, and blank rows
    // at the start and end dropped.
    public static string ForStage(string chords)
    {
        var rows = new List<string>();
        foreach (string line in Lines(chords)) rows.Add(Unmark(line).TrimEnd());
        int first = 0;
        while (first < rows.Count && rows[first].Length == 0) first++;
        int last = rows.Count - 1;
        while (last >= first && rows[last].Length == 0) last--;
        if (last < first) return string.Empty;
        return string.Join('\n', rows.GetRange(first, last - first + 1));
    }

    // The chord rows with markers removed and trailing blank rows dropped; leading blank rows
    // stay so each row keeps its place beside its lyric line.
    internal static string[] StageRows(string chords)
    {
        var rows = Lines(chords).Select(line => Unmark(line).TrimEnd()).ToList();
        while (rows.Count > 0 && rows[^1].Length == 0) rows.RemoveAt(rows.Count - 1);
        return rows.ToArray();
    }

    // A marked row opens, after any indent, with the row marker.
    private static bool IsMarkedRow(string row) => (row ?? string.Empty).TrimStart().StartsWith(RowMarker, System.StringComparison.Ordinal);

    private static string Unmark(string row)
    {
        string text = row ?? string.Empty;
        // Only a marker that is the first non-space character is removed; a "|" later in the row
        // is chord text and stays.
        int at = text.IndexOf(RowMarker, System.StringComparison.Ordinal);
        if (at < 0) return text;
        for (int i = 0; i < at; i++) if (!char.IsWhiteSpace(text[i])) return text;
        return text[(at + RowMarker.Length)..];
    }

    // Closes one overlay part.
    private static SongLyricBlock Finish(string heading, List<string> lyrics, List<string> chords, bool stored)
    {
        bool words = lyrics.Exists(line => line.Trim().Length > 0);
        // A stored heading or a part without words is lyric free: it keeps only its chord rows
        // that hold chords, and no lyric lines.
        bool lyricFree = stored || !words;
        string? chart = string.Join('\n', lyricFree ? chords.Where(row => row.Trim().Length > 0) : chords);
        if (lyricFree) lyrics = new List<string>();
        return new SongLyricBlock(heading, lyrics, 0, lyricFree, chart.TrimEnd());
    }

    // Gives an unclaimed chord only section to an open instrumental card between the cards
    // matched around it, or inserts a new instrumental card there.
    private static bool PlaceChordOnly(List<SongLyricBlock> list, List<SongStageChart.ChartSection> sections, int[] matchedAt, int chartIndex, bool insertMissing)
    {
        int earlier = -1;
        // The range runs from just after the card matched to the nearest earlier claimed section
        // up to the card matched to the nearest later one, or the list end when none follows.
        for (int i = chartIndex - 1; i >= 0; i--)
            if (matchedAt[i] >= 0) { earlier = matchedAt[i]; break; }
        int stoppedAt = list.Count;
        for (int i = chartIndex + 1; i < sections.Count; i++)
            if (matchedAt[i] >= 0) { stoppedAt = matchedAt[i]; break; }
        // An open card named instrumental is preferred; otherwise the first open chord only
        // card in range takes the section.
        int named = -1;
        int fallback = -1;
        // Min guards against a stoppedAt that an earlier insertion left past the list end.
        for (int i = earlier + 1; i < System.Math.Min(stoppedAt, list.Count); i++)
        {
            if (!IsOpenInstrumental(list[i])) continue;
            if (IsInstrumentalName(list[i].Heading)) { named = i; break; }
            if (fallback < 0) fallback = i;
        }
        int target = named >= 0 ? named : fallback;
        var rows = ChordOnlyRows(sections[chartIndex]);
        if (target >= 0)
        {
            SongLyricBlock block = list[target];
            list[target] = new SongLyricBlock(block.Heading, System.Array.Empty<string>(), block.StartLine, lyricFree: true, rows);
            return true;
        }
        if (!insertMissing) return false;
        // No card can take it: insert an instrumental where its chart section met the words.
        int insertAt = stoppedAt < 0 || stoppedAt > list.Count ? list.Count : stoppedAt;
        list.Insert(insertAt, new SongLyricBlock(InstrumentalHeading(), System.Array.Empty<string>(), 0, lyricFree: true, rows));
        // Shifts the remembered positions past the insert so the next placement still bounds on
        // the right cards.
        for (int i = 0; i < matchedAt.Length; i++) if (matchedAt[i] >= insertAt) matchedAt[i]++;
        return true;
    }

    private static string WithHeldSections(string stored, List<SongStageChart.ChartSection> held)
    {
        if (held.Count == 0) return stored;
        var lines = new List<string>();
        if (stored.Length == 0) lines.Add(Header); else lines.AddRange(Lines(stored));
        foreach (SongStageChart.ChartSection section in held)
        {
            lines.Add((section.LyricFree ? "@*" : "@") + section.Name);
            foreach (string row in section.Rows) if (row.Trim().Length > 0) lines.Add(RowMarker + row.TrimEnd());
        }
        return string.Join('\n', lines);
    }

    // A lyric free section holding chord rows, unnamed or named as a chord only part.
    private static bool IsHeldChordOnly(SongStageChart.ChartSection section)
    {
        // A lyric-free section with only blank rows is not held, so it can be dropped.
        if (!section.LyricFree || !section.Rows.Exists(row => row.Trim().Length > 0)) return false;
        return section.Name.Trim().Length == 0 || IsChordOnlyFamily(section.Name);
    }

    // A chord only card is open while it has no words and no chords of its own.
    private static bool IsOpenInstrumental(SongLyricBlock block) => IsWordlessFamily(block) && !HasChords(block.StageChords);

    // A card named as a chord only part that is lyric free or has only blank lines.
    private static bool IsWordlessFamily(SongLyricBlock block)
    {
        if (!IsChordOnlyFamily(block.Heading)) return false;
        if (block.LyricFree) return true;
        // A chord-only name with only blank lines still counts as wordless, so an Intro typed with
        // empty lines is treated like a lyric-free one.
        foreach (string line in block.Lines) if (line.Trim().Length > 0) return false;
        return true;
    }

    // Strict match: "instrumental" or its localized name.
    private static bool IsInstrumentalName(string name)
    {
        string folded = FoldSection(name);
        if (folded == "instrumental") return true;
        // The localized name is compared too, but only when it folds to something non-empty.
        string localized = FoldSection(Strings.Get("Worship_SectionInstrumental"));
        return localized.Length > 0 && folded == localized;
    }

    // The names of parts that are played rather than sung, in the supported languages.
    private static bool IsChordOnlyFamily(string name)
    {
        string folded = FoldSection(name);
        if (folded.Length == 0) return false;
        switch (folded)
        {
            case "intro":
            case "outro":
            case "final":
            case "instrumental":
            case "interlude":
            case "turnaround":
            case "interludio":
            case "ending":
            case "outtro":
            case "tag":
            case "인트로":
            case "간주":
            case "엔딩":
            case "태그":
            case "아웃트로":
            case "etiqueta":
                return true;
        }
        string localized = FoldSection(Strings.Get("Worship_SectionInstrumental"));
        return localized.Length > 0 && folded == localized;
    }

    // A heading still reads as the section it names whatever its spaces, hyphens,
    // underscores, case and trailing digits.
    private static string FoldSection(string name)
    {
        string text = SongLyricCards.DisplayLabel(name).Trim();
        var folded = new System.Text.StringBuilder(text.Length);
        foreach (char ch in text)
        {
            if (ch != ' ' && ch != '-' && ch != '_') folded.Append(char.ToLowerInvariant(ch));
        }
        string value = folded.ToString();
        int digits = value.Length;
        while (digits > 0 && char.IsDigit(value[digits - 1])) digits--;
        if (digits > 0 && digits < value.Length) value = value[..digits];
        return value;
    }

    // An inserted part needs a name of its own; an unresolved key reference reads as the
    // constant name rather than a word, so the built-in English name stands in for it.
    private static string InstrumentalHeading()
    {
        string name = Strings.Get("Worship_SectionInstrumental");
        // A lookup that returns its own key is taken as unresolved.
        return name.Length > 0 && !string.Equals(name, "Worship_SectionInstrumental", System.StringComparison.Ordinal) ? name : "Instrumental";
    }

    // A chord only part's rows with the blank ones dropped.
    private static string ChordOnlyRows(SongStageChart.ChartSection section) => string.Join('\n', section.Rows.Where(row => row.Trim().Length > 0));

    private static bool SameShape(IReadOnlyList<SongLyricBlock> before, IReadOnlyList<SongLyricBlock> after)
    {
        if (before.Count != after.Count) return false;
        for (int i = 0; i < before.Count; i++)
        {
            if (before[i].LyricFree != after[i].LyricFree) return false;
            if (!string.Equals(SongLyricCards.DisplayLabel(before[i].Heading), SongLyricCards.DisplayLabel(after[i].Heading), System.StringComparison.Ordinal)) return false;
            if (before[i].Lines.Count != after[i].Lines.Count) return false;
            for (int j = 0; j < before[i].Lines.Count; j++)
                if (!string.Equals(before[i].Lines[j], after[i].Lines[j], System.StringComparison.Ordinal)) return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the first unclaimed section of the name; once every section of that name is claimed,
    /// the last one is handed out again, so a repeated chorus card reuses the final chart chorus.
    /// -1 only when no section has the name.
    /// </summary>
    private static int Find(List<SongStageChart.ChartSection> sections, bool[] used, string name)
    {
        int last = -1;
        for (int i = 0; i < sections.Count; i++)
        {
            if (!string.Equals(sections[i].Name, name, System.StringComparison.OrdinalIgnoreCase)) continue;
            last = i;
            if (!used[i]) return i;
        }
        return last;
    }

    // The first unclaimed block of the section's name; once all are claimed, the last one of
    // that name serves again so no instance is left bare.
    private static SongLyricBlock? Take(IReadOnlyList<SongLyricBlock> blocks, bool[] used, string section)
    {
        int last = -1;
        for (int i = 0; i < blocks.Count; i++)
        {
            if (!string.Equals(SongLyricCards.DisplayLabel(blocks[i].Heading), section, System.StringComparison.OrdinalIgnoreCase)) continue;
            last = i;
            if (used[i]) continue;
            used[i] = true;
            return blocks[i];
        }
        return last >= 0 ? blocks[last] : null;
    }

    // A lyric free card's chart is all body: a chord row typed above a heading has nothing to
    // label, and the card's stage lane is the chart itself.
    private static List<string> ContentRows(SongLyricBlock block)
    {
        List<string> rows = ChordRows(block).ToList();
        if (block.LyricFree) return rows;
        // A row kept beside a blank lyric line would point at a blank this card does not have.
        var attached = new List<string>();
        for (int i = 0; i < block.Lines.Count; i++)
            if (block.Lines[i].Trim().Length > 0) attached.Add(i < rows.Count ? rows[i] : string.Empty);
        // If every lyric line is blank, the raw rows are used so the chords are not lost.
        return attached.Count == 0 ? rows : attached;
    }

    private static string Fit(IReadOnlyList<string> rows, SongLyricBlock block)
    {
        // Lyric-free blocks keep only rows with chords; others get exactly one row per lyric line,
        // padded with empty rows or cut off at the line count.
        if (block.LyricFree) return string.Join('\n', rows.Where(row => row.Trim().Length > 0));
        var fitted = new List<string>();
        // Chart rows beyond the card's lines are dropped here.
        for (int i = 0, count = block.Lines.Count; i < count; i++) fitted.Add(i < rows.Count ? rows[i] : string.Empty);
        return string.Join('\n', fitted).TrimEnd();
    }

    private static IEnumerable<string> ChordRows(SongLyricBlock block)
    {
        string text = (block.StageChords ?? string.Empty).Replace("\r\n", "\n", System.StringComparison.Ordinal).Replace('\r', '\n');
        // An empty chart yields no rows at all rather than one empty row.
        if (text.Length == 0) yield break;
        foreach (string row in text.Split('\n', System.StringSplitOptions.None)) yield return row.TrimEnd();
    }

    private static int BodyLines(string body)
    {
        if (string.IsNullOrEmpty(body)) return 0;
        int count = 0;
        foreach (string line in body.Replace("\r\n", "\n", System.StringComparison.Ordinal).Replace('\r', '\n').Split('\n', System.StringSplitOptions.None))
        {
            if (line.Trim().Length > 0) count++;
        }
        return count;
    }

    /// <summary>
    /// A chord row before any @ line opens one unnamed, lyric-bearing section; a "#" line anywhere,
    /// not just the header, is skipped, and so is an empty line, so blank rows survive only while
    /// they still carry the row marker.
    /// </summary>
    private static List<SongStageChart.ChartSection> Read(string chart)
    {
        var sections = new List<SongStageChart.ChartSection>();
        ChartSection current = null;
        foreach (string line in Lines(chart))
        {
            if (line.Length == 0 || line.StartsWith('#')) continue;
            if (line.StartsWith('@'))
            {
                bool lyricFree = line.Length > 1 && line[1] == '*';
                string name = lyricFree ? line[2..].Trim() : line[1..].Trim();
                current = new SongStageChart.ChartSection(name, lyricFree);
                sections.Add(current);
                continue;
            }
            if (current == null) current = new SongStageChart.ChartSection(string.Empty, lyricFree: false);
            // Only the implicit unnamed section is added here; a named one was already added when
            // its @ line was read.
            if (sections.Count == 0) sections.Add(current);
            current.Rows.Add(line.StartsWith(RowMarker) ? line[RowMarker.Length..] : line);
        }
        return sections;
    }

    private static IEnumerable<string> Lines(string chart)
    {
        string text = (chart ?? string.Empty).Replace("\r\n", "\n", System.StringComparison.Ordinal).Replace('\r', '\n');
        foreach (string line in text.Split('\n', System.StringSplitOptions.None)) yield return line;
    }

    private sealed class ChartSection
    {
        public ChartSection(string name, bool lyricFree)
        {
            Name = name;
            LyricFree = lyricFree;
        }

        public string Name { get; }
        public bool LyricFree { get; }
        public List<string> Rows { get; } = new();
    }
}
