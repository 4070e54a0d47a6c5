using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo;

/// <summary>
/// Markdown-style heading cards: §Verse 1 — Plan parser and WorshipSlideText both treat these as headings.
/// </summary>
public static class SongLyricCards
{
    /// <summary>Card marker.</summary>
    public const string Mark = "§";

    /// <summary>Room for Chorus 1 + rolling key (Major Bb) without truncation.</summary>
    public const int MaxLabel = 60;

    /// <summary>True when the heading opts into the label-only lyric-free screen.</summary>
    public static bool IsStoredHeading(string? line) => TryStored(line, out _);

    /// <summary>
    /// Label text after a leading marker when the source heading is still available, else empty.
    /// </summary>
    public static bool TryStored(string? line, out string label)
    {
        label = string.Empty;
        // Brackets, colons and whitespace are stripped from both ends first, so "[§Bridge]:" still
        // reads as a marked heading.
        var t = (line ?? string.Empty).Trim().Trim('[', ']', ':', ' ', '\t');
        if (!t.StartsWith(Mark, StringComparison.Ordinal) || t.Length <= Mark.Length)
            return false;
        var body = t[Mark.Length..].Trim();
        // A label that is empty, longer than 60 characters or contains a second marker is
        // rejected. Such a line is not a stored heading and DisplayLabel gives back the trimmed
        // line unchanged.
        if (body.Length == 0 || body.Length > MaxLabel || body.Contains(Mark, StringComparison.Ordinal))
            return false;
        label = body;
        return true;
    }

    /// <summary>Heading text shown in the editor and played in the header without § and sung lyrics.</summary>
    public static string DisplayLabel(string? line) =>
        TryStored(line, out var label) ? label : (line ?? string.Empty).Trim();

    /// <summary>Write-time heading value for the editor and plain lyric backup.</summary>
    public static string StoredHeading(string? display)
    {
        var label = DisplayLabel(display);
        if (label.Length == 0)
            label = "Instrumental";
        if (label.Length > MaxLabel)
            label = label[..MaxLabel].Trim();
        return Mark + label;
    }

    /// <summary>
    /// A heading makes a lyric free card only when Worship text loses the section: unknown names
    /// or an instrumental band cue. Plain Verse/Chorus/Bridge stay ordinary headings from the
    /// wizard or a pasted arrangement and can coexist with picture-backed editor rows.
    /// </summary>
    public static bool NeedsMark(string? heading)
    {
        var label = DisplayLabel(heading);
        if (label.Length == 0)
            return false;
        // A label that WorshipSlideText does not know as a section needs the marker. Otherwise
        // Worship text would read the line as lyrics.
        return !WorshipSlideText.TrySection(label, out _);
    }

    /// <summary>
    /// Heading text for songs.txt. Lyric-free cards and headings that are not known sections gain
    /// the § marker; known sung sections stay clean.
    /// </summary>
    public static string WrittenHeading(string? heading, bool lyricFree)
    {
        var label = DisplayLabel(heading);
        if (label.Length == 0)
            return string.Empty;
        return lyricFree || NeedsMark(label) ? StoredHeading(label) : label;
    }

    /// <summary>Playlist/PDF body rows cannot leak the internal hold marker.</summary>
    public static string ForPlaylist(string? text)
    {
        var value = text ?? string.Empty;
        if (value.IndexOf(Mark, StringComparison.Ordinal) < 0)
            return value;
        return value.Replace(Mark, string.Empty, StringComparison.Ordinal);
    }
}

/// <summary>
/// Editor-only undo/redo for section reorder (not saved to songs.txt).
/// </summary>
public sealed class SongLyricHistory
{
    private readonly List<Step> _undo = new();
    private readonly List<Step> _redo = new();

    public int UndoCount => _undo.Count;
    public int RedoCount => _redo.Count;

    public void Clear()
    {
        _undo.Clear();
        _redo.Clear();
    }

    public void ClearRedo() => _redo.Clear();

    public void PushUndo(string text, bool showChords, string? chart = null, string? spelling = null, string? songKey = null)
    {
        _undo.Add(new Step(text ?? string.Empty, showChords, chart ?? string.Empty, spelling ?? string.Empty, songKey ?? string.Empty));
        // The undo list keeps at most the 80 most recent steps, and the oldest is dropped first.
        if (_undo.Count > 80)
            _undo.RemoveAt(0);
    }

    public bool TryUndo(string currentText, bool showChords, out Step prior, string? chart = null, string? spelling = null, string? songKey = null)
    {
        prior = default;
        if (_undo.Count == 0)
            return false;
        // Undo saves the current state to redo before it returns the previous state, so redo can
        // bring it back.
        _redo.Add(new Step(currentText ?? string.Empty, showChords, chart ?? string.Empty, spelling ?? string.Empty, songKey ?? string.Empty));
        prior = _undo[^1];
        _undo.RemoveAt(_undo.Count - 1);
        return true;
    }

    public bool TryRedo(string currentText, bool showChords, out Step next, string? chart = null, string? spelling = null, string? songKey = null)
    {
        next = default;
        if (_redo.Count == 0)
            return false;
        // Redo goes through PushUndo, so the 80-step limit applies here too. PushUndo does not
        // clear the redo list.
        PushUndo(currentText, showChords, chart, spelling, songKey);
        next = _redo[^1];
        _redo.RemoveAt(_redo.Count - 1);
        return true;
    }

    public readonly record struct Step(
        string Text,
        bool ShowChords,
        string Chart,
        string Spelling,
        string SongKey);
}

public sealed class SongLyricBlock
{
    public SongLyricBlock(
        string heading,
        IReadOnlyList<string> lines,
        int startLine,
        bool lyricFree = false,
        string? stageChords = null)
    {
        Heading = heading ?? string.Empty;
        Lines = lines ?? Array.Empty<string>();
        StartLine = startLine;
        LyricFree = lyricFree;
        StageChords = stageChords ?? string.Empty;
    }

    public string Heading { get; }
    public IReadOnlyList<string> Lines { get; }
    public int StartLine { get; }
    public bool LyricFree { get; }

    /// <summary>Stage chord words for this section only (same first line count as lyrics).</summary>
    public string StageChords { get; }
}

public static class SongLyricSections
{
    /// <summary>Section splitting stays conservative when creating output for many projectors.</summary>
    public const int SlideLines = 5;

    /// <summary>
    /// Authored rendered text is the unit between blank-line boundaries. Reorder decisions are made
    /// from rendered headings and bodies, not from hidden legacy markup.
    /// </summary>
    public static IReadOnlyList<SongLyricBlock> Parse(string text)
    {
        var src = Normalize(text);
        if (src.Length == 0)
            return Array.Empty<SongLyricBlock>();

        // Every section heading starts a new block, even one straight after another heading. A
        // heading with no lines below it becomes a block whose body is empty.
        var lines = src.Split('\n');
        var blocks = new List<SongLyricBlock>();
        string heading = string.Empty;
        int startLine = 0;
        var body = new List<string>();
        bool active = false;
        bool stored = false;

        for (int i = 0; i < lines.Length; i++)
        {
            if (WorshipSlideText.TrySection(lines[i], out _))
            {
                if (active)
                    blocks.Add(Finish(heading, body, startLine, stored));

                heading = lines[i];
                startLine = i;
                body = new List<string>();
                stored = SongLyricCards.IsStoredHeading(lines[i]);
                active = true;
                continue;
            }

            // Text that comes before the first heading becomes one headless block. Its empty
            // heading keeps Compose from writing a heading line for it.
            if (!active)
            {
                heading = string.Empty;
                startLine = i;
                body = new List<string>();
                stored = false;
                active = true;
            }
            body.Add(lines[i]);
        }

        if (active)
            blocks.Add(Finish(heading, body, startLine, stored));

        return blocks;
    }

    /// <summary>
    /// Composes an editor source while preserving card representation.
    /// </summary>
    public static string Compose(IReadOnlyList<SongLyricBlock>? blocks)
    {
        if (blocks is null || blocks.Count == 0)
            return string.Empty;

        var lines = new List<string>();

        foreach (var block in blocks)
        {
            // A heading can come back with the marker added, for a lyric-free or unknown card, or
            // without it. Because of that, Compose(Parse(x)) may differ from x, and RoundTrip is
            // there to detect this.
            var heading = SongLyricCards.WrittenHeading(block.Heading, block.LyricFree);
            if (heading.Length > 0)
                lines.Add(heading);
            lines.AddRange(block.Lines);
        }

        // The final trim drops leading and trailing blank lines. A song that starts with blank
        // headless lines therefore does not round-trip exactly.
        return string.Join('\n', lines).Trim();
    }

    /// <summary>True when arbitrary editor text has one stable block representation.</summary>
    public static bool RoundTrip(string? text)
    {
        // Both sides are compared after CRLF and lone CR are turned into LF and the text is
        // trimmed. Line-ending differences alone never make this false.
        var any = Normalize(text);
        return string.Equals(any, Compose(Parse(any)), StringComparison.Ordinal);
    }

    public static IReadOnlyList<SongLyricBlock> Move(IReadOnlyList<SongLyricBlock>? blocks, int index, int delta)
    {
        return MoveTo(blocks, index, index + delta);
    }

    public static IReadOnlyList<SongLyricBlock> MoveTo(IReadOnlyList<SongLyricBlock>? blocks, int from, int to)
    {
        var output = Copy(blocks);
        // A move that is out of range or does nothing returns an unchanged copy. Callers always
        // get a fresh list, never the one they passed in.
        if (from < 0 || to < 0 || from >= output.Count || to >= output.Count || from == to)
            return output;

        var block = output[from];
        output.RemoveAt(from);
        output.Insert(to, block);
        return output;
    }

    /// <summary>
    /// Copies a block for repetition. Numbered sections advance to the next free number in the
    /// same stem, so Verse 1 duplicates as Verse 2 and a second Verse 1 paste becomes Verse 3.
    /// </summary>
    public static IReadOnlyList<SongLyricBlock> Duplicate(IReadOnlyList<SongLyricBlock>? blocks, int index)
    {
        var output = Copy(blocks);
        if (index < 0 || index >= output.Count)
            return output;

        var source = output[index];
        var heading = source.Heading;
        // Only headings with a number of 1 or more get renumbered. A bare "Chorus" is copied with
        // the same heading.
        if (TryStem(source.Heading, out var stem, out int number) && number > 0)
            heading = stem + " " + NextNumber(output, stem).ToString(System.Globalization.CultureInfo.InvariantCulture);

        output.Insert(index + 1, new SongLyricBlock(
            heading, source.Lines.ToArray(), 0, source.LyricFree, source.StageChords));
        return output;
    }

    public static IReadOnlyList<SongLyricBlock> Delete(IReadOnlyList<SongLyricBlock>? blocks, int index)
    {
        var output = Copy(blocks);
        if (index < 0 || index >= output.Count)
            return output;
        output.RemoveAt(index);
        return output;
    }

    public static IReadOnlyList<SongLyricBlock> Insert(
        IReadOnlyList<SongLyricBlock>? blocks,
        int index,
        string? heading)
    {
        var output = Copy(blocks);
        var block = new SongLyricBlock(heading ?? string.Empty, Array.Empty<string>(), 0);
        // An index outside 0 to Count appends the card at the end instead of rejecting it. Insert
        // and InsertLyricFree both do this.
        if (index < 0 || index > output.Count)
            output.Add(block);
        else
            output.Insert(index, block);
        return output;
    }

    /// <summary>
    /// Instrumental hold card (whole section lyric-free). Heading text is persisted with §;
    /// the editor line shows the band cue without §.
    /// </summary>
    public static IReadOnlyList<SongLyricBlock> InsertLyricFree(
        IReadOnlyList<SongLyricBlock>? blocks,
        int index,
        string? heading)
    {
        var output = Copy(blocks);
        var label = SongLyricCards.DisplayLabel(heading);
        if (label.Length == 0)
            label = "Instrumental";
        // LyricFree is the real contract; § only preserves the same screen through a
        // text-only backup.
        var block = new SongLyricBlock(label, Array.Empty<string>(), 0, lyricFree: true);
        if (index < 0 || index > output.Count)
            output.Add(block);
        else
            output.Insert(index, block);
        return output;
    }

    /// <summary>
    /// Renames a section while preserving its body and any authored suffix. Lyric free sections
    /// retain their marker automatically; ordinary sections carry none.
    /// </summary>
    public static IReadOnlyList<SongLyricBlock> Rename(
        IReadOnlyList<SongLyricBlock>? blocks,
        int index,
        string? heading)
    {
        var output = Copy(blocks);
        if (index < 0 || index >= output.Count)
            return output;

        var next = SongLyricCards.DisplayLabel(heading);
        var old = SongLyricCards.DisplayLabel(output[index].Heading);
        // A blank name or a name equal to the current label leaves the list unchanged, so an undo
        // step is not spent on a rename that does nothing.
        if (next.Length == 0 || string.Equals(next, old, StringComparison.Ordinal))
            return output;
        // The cut is at 60 characters and then trimmed, which matches StoredHeading so both paths
        // agree on the stored label length.
        if (next.Length > SongLyricCards.MaxLabel)
            next = next[..SongLyricCards.MaxLabel].Trim();

        var source = output[index];
        // The marker here depends only on the new name, while LyricFree is carried over unchanged.
        // Compose still re-marks lyric-free blocks when writing.
        var writeHeading = SongLyricCards.NeedsMark(next)
            ? SongLyricCards.StoredHeading(next)
            : next;
        output[index] = new SongLyricBlock(
            writeHeading, source.Lines, source.StartLine, source.LyricFree, source.StageChords);
        return output;
    }

    /// <summary>
    /// Suggestion for repeatable sections: plain first instance, numbered after that (unless always
    /// number is on).
    /// </summary>
    public static string NumberedHeading(
        IReadOnlyList<SongLyricBlock>? blocks,
        string? word,
        bool alwaysNumber)
    {
        var root = (word ?? string.Empty).Trim();
        if (root.Length == 0)
            return string.Empty;

        bool exists = false;
        int maxNumber = 0;
        foreach (var block in blocks ?? Array.Empty<SongLyricBlock>())
        {
            if (TryStem(block.Heading, out var stem, out int number)
                && string.Equals(stem, root, StringComparison.OrdinalIgnoreCase)
                && number > 0)
            {
                exists = true;
                maxNumber = Math.Max(maxNumber, number);
            }
        }
        // Without alwaysNumber, the first instance stays plain. After that, numbering continues
        // from the highest number; with "Chorus 2" present, the result is "Chorus 3". A plain
        // "Chorus" on its own does not count as existing.
        if (!alwaysNumber && !exists)
            return root;
        return root + " " + (maxNumber + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Splits after the fifth non-blank line of a section by inserting a blank spacer line.
    /// Existing authored breaks already create extra slides.
    /// </summary>
    public static bool Split(
        IReadOnlyList<SongLyricBlock>? blocks,
        int index,
        out IReadOnlyList<SongLyricBlock> split)
    {
        var output = Copy(blocks);
        split = output;
        if (index < 0 || index >= output.Count)
            return false;

        var body = new List<string>(output[index].Lines);
        int nonBlank = 0;
        int splitAt = -1;
        for (int i = 0; i < body.Count; i++)
        {
            if (body[i].Trim().Length == 0)
                continue;
            nonBlank++;
            if (nonBlank == SlideLines)
            {
                splitAt = i + 1;
                break;
            }
        }
        // False is also returned when the section has fewer than five non-blank lines, or when the
        // fifth one is the last line, because there is nothing to move onto a second slide.
        if (splitAt < 0 || splitAt >= body.Count)
            return false;
        // Never strand a blank line on either half.
        if (body[splitAt - 1].Trim().Length == 0 || body[splitAt].Trim().Length == 0)
            return false;

        body.Insert(splitAt, string.Empty);
        var parts = output[index].StageChords ?? string.Empty;
        // The stage chord lines get a blank at the same index as the lyric body. This keeps chord
        // line n paired with lyric line n after the split.
        var stageChords = InsertChordGap(parts, splitAt);
        output[index] = new SongLyricBlock(
            output[index].Heading,
            body,
            output[index].StartLine,
            output[index].LyricFree,
            stageChords);

        split = output;
        return true;
    }

    /// <summary>Keeps stage chord lines aligned when a body gains a blank spacer for a split.</summary>
    static string InsertChordGap(string stageChords, int at)
    {
        var chords = stageChords ?? string.Empty;
        if (chords.Length == 0)
            return string.Empty;
        var lines = new List<string>(
            chords.Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n').Split('\n'));
        // If there are fewer chord lines than the split index, the blank goes at the end instead,
        // so the insert cannot throw.
        int spot = Math.Clamp(at, 0, lines.Count);
        lines.Insert(spot, string.Empty);
        return string.Join('\n', lines);
    }

    public static string FirstSlide(SongLyricBlock? block)
    {
        if (block is null)
            return string.Empty;
        var body = new List<string>();
        foreach (var line in block.Lines)
        {
            var trimmed = line.Trim();
            if (trimmed.Length == 0)
            {
                if (body.Count > 0)
                    break;
                continue;
            }
            body.Add(trimmed);
            if (body.Count >= SlideLines)
                break;
        }
        return string.Join('\n', body);
    }

    /// <summary>
    /// Splits a numbered section heading into its stem and number. Only the stem may be shared
    /// by numbered sections; bare playlist cues such as "intro" are a different identity and must
    /// not absorb or renumber "intro 1" merely because the spelling contains the same stem.
    /// </summary>
    public static bool TryStem(string? heading, out string stem, out int number)
    {
        stem = string.Empty;
        number = 0;
        var core = (heading ?? string.Empty).Trim().Trim('[', ']', ':', ' ', '\t');
        // A heading only counts as a section if WorshipSlideText accepts it. Anything else gives
        // false and is never counted toward numbering.
        if (core.Length == 0 || !WorshipSlideText.TrySection(core, out _))
            return false;

        // Only the last space-separated token is read as a number. "Verse 1 2" gives stem "Verse
        // 1" and number 2. A zero or negative tail is left as part of the stem.
        int space = core.LastIndexOf(' ');
        if (space > 0 && int.TryParse(core[(space + 1)..],
                System.Globalization.NumberStyles.Integer,
                System.Globalization.CultureInfo.InvariantCulture,
                out int parsed) && parsed > 0)
        {
            stem = core[..space];
            number = parsed;
            return true;
        }
        stem = core;
        return true;
    }

    static int NextNumber(IReadOnlyList<SongLyricBlock> blocks, string stem)
    {
        int maxNumber = 0;
        foreach (var block in blocks)
        {
            if (TryStem(block.Heading, out var candidate, out int number)
                && number > 0
                && string.Equals(candidate, stem, StringComparison.OrdinalIgnoreCase))
            {
                maxNumber = Math.Max(maxNumber, number);
            }
        }
        return maxNumber + 1;
    }

    static List<SongLyricBlock> Copy(IReadOnlyList<SongLyricBlock>? blocks)
    {
        var output = new List<SongLyricBlock>();
        if (blocks is not null)
            output.AddRange(blocks);
        return output;
    }

    static string Normalize(string? text) =>
        (text ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal)
            .Replace('\r', '\n').Trim();

    static SongLyricBlock Finish(
        string heading,
        List<string> lines,
        int start,
        bool stored)
    {
        bool hasBody = false;
        foreach (var line in lines)
        {
            if (line.Trim().Length > 0)
            {
                hasBody = true;
                break;
            }
        }

        // A block is lyric-free only when its heading carried the marker and every body line is
        // blank. A marked heading that has lyrics under it stays an ordinary sung section.
        bool free = stored && !hasBody;
        // A marked heading is stripped back to its label and then re-marked below if it still
        // needs the marker. The same label therefore always comes out in the same written form.
        string display = stored ? SongLyricCards.DisplayLabel(heading) : heading;
        // Unknown names such as "Band Hold" keep or gain the marker even when they have lyrics.
        // Known sections such as "Verse 1" come back without it.
        if (SongLyricCards.NeedsMark(display))
            display = SongLyricCards.StoredHeading(display);
        return new SongLyricBlock(display, lines, start, free);
    }
}

/// <summary>
/// Display copy for slides: lyric lines only, stage chords stay in the song field.
/// </summary>
public static class SongLyricSlides
{
    /// <summary>
    /// Editor text for WorshipSlideText.SplitLyrics: labels kept, chords stripped,
    /// blank spacer rows removed, section breaks between bodies.
    /// </summary>
    public static string ForEditor(string? raw)
    {
        var plain = Plain(raw);
        var pages = WorshipSlideText.SplitLyrics(plain, SongLyricSections.SlideLines, int.MaxValue);
        if (pages.Count == 0)
            return plain;
        return Render(pages);
    }

    public static string ForTextBox(string? raw) =>
        ForEditor(raw).Replace("\n", "\r\n", StringComparison.Ordinal);

    public static string ForStorage(string? text) =>
        (text ?? string.Empty)
        .Replace("\r\n", "\n", StringComparison.Ordinal)
        .Replace('\r', '\n')
        .Trim();

    /// <summary>
    /// First lyric body for PDF/Keynote, from the same split as the song words; the title when
    /// there is none.
    /// </summary>
    public static string FirstSlideBody(string? raw, string? title)
    {
        foreach (var body in Bodies(raw))
            return body;
        return (title ?? string.Empty).Trim();
    }

    public static IReadOnlyList<string> Bodies(string? raw)
    {
        var plain = Plain(raw);
        var pages = WorshipSlideText.SplitLyrics(plain, SongLyricSections.SlideLines, int.MaxValue);
        var bodies = new List<string>();
        foreach (var page in pages)
        {
            if (string.IsNullOrWhiteSpace(page.Body))
                continue;
            bodies.Add(page.Body ?? string.Empty);
        }
        return bodies;
    }

    /// <summary>
    /// One blank line separates lyrics. A blank between two lyric lines (no section heading)
    /// splits a section into separate slides like reorder/split.
    /// </summary>
    public static bool HasInteriorSlideBreak(string? text)
    {
        bool sawBlank = false;
        foreach (var raw in Lines(text))
        {
            var trimmed = raw.Trim();
            if (trimmed.Length == 0)
            {
                sawBlank = true;
                continue;
            }
            if (sawBlank && !WorshipSlideText.TrySection(trimmed, out _))
                return true;
            sawBlank = false;
        }
        return false;
    }

    /// <summary>
    /// Projection split: each stored block becomes one or more pages. A lyric-free card yields
    /// a labeled black page; an ordinary blank source row is editor spacing and yields nothing.
    /// </summary>
    public static IReadOnlyList<WorshipSlidePage> SplitAuthored(
        string? text,
        int maxLines = int.MaxValue)
    {
        int limit = maxLines < 1 ? 1 : maxLines;
        var pages = new List<WorshipSlidePage>();
        string section = string.Empty;
        bool storedFree = false;
        bool freeEmitted = false;
        var body = new List<string>();
        foreach (var raw in Lines(text))
        {
            var trimmed = raw.Trim();
            if (trimmed.Length == 0)
            {
                LeaveAuthored(pages, section, body, limit, storedFree, ref freeEmitted);
                continue;
            }

            if (WorshipSlideText.TrySection(trimmed, out var heading))
            {
                LeaveAuthored(pages, section, body, limit, storedFree, ref freeEmitted);
                section = heading;
                storedFree = SongLyricCards.IsStoredHeading(trimmed);
                freeEmitted = false;
                continue;
            }
            body.Add(trimmed);
        }
        LeaveAuthored(pages, section, body, limit, storedFree, ref freeEmitted);
        return pages;
    }

    static void LeaveAuthored(
        List<WorshipSlidePage> pages,
        string section,
        List<string> body,
        int limit,
        bool free,
        ref bool emittedFree)
    {
        if (body.Count == 0)
        {
            // Only one black page is shown per lyric-free heading. Blank rows after the first one
            // do not add more pages.
            if (free && !emittedFree && section.Length > 0)
            {
                pages.Add(new WorshipSlidePage
                {
                    Section = section,
                    Body = string.Empty,
                    LyricFree = true
                });
                emittedFree = true;
            }
            return;
        }

        Flush(pages, section, body, limit);
        // Once a section has produced lyric pages, later blank rows cannot add a black page for
        // it.
        emittedFree = true;
    }

    static string Render(IReadOnlyList<WorshipSlidePage> pages)
    {
        var blocks = new List<string>();
        // The start value cannot match any real heading, so the first labelled page always shows
        // its heading.
        string lastHeading = "\u0001";

        foreach (var page in pages)
        {
            var heading = (page.Section ?? string.Empty).Trim();
            var label = SongLyricCards.WrittenHeading(heading, page.LyricFree);

            if (page.LyricFree)
            {
                if (label.Length > 0)
                {
                    blocks.Add(label);
                    lastHeading = label;
                }
                continue;
            }

            var rows = new List<string>();
            // Pages in a row from the same section show the heading only once, because the editor
            // text is not meant to repeat it on every slide.
            if (label.Length > 0 && !string.Equals(label, lastHeading, StringComparison.Ordinal))
            {
                rows.Add(label);
                lastHeading = label;
            }
            else if (heading.Length == 0)
                lastHeading = string.Empty; // blank line closed the section without a new heading

            foreach (var raw in (page.Body ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).Split('\n'))
            {
                var line = raw.Trim();
                if (line.Length > 0)
                    rows.Add(line);
            }
            if (rows.Count > 0)
                blocks.Add(string.Join("\n", rows));
        }

        return string.Join("\n\n", blocks);
    }

    static void Flush(List<WorshipSlidePage> pages, string section, List<string> body, int limit)
    {
        // Bodies, or chunks of them, that are only song credits produce no page.
        if (body.Count == 0 || SongSelectCredits.IsCreditsOnly(body))
        {
            body.Clear();
            return;
        }

        int n = limit < 1 ? 1 : limit;
        if (n >= body.Count)
        {
            pages.Add(new WorshipSlidePage { Section = section, Body = string.Join("\n", body) });
            body.Clear();
            return;
        }

        for (int i = 0; i < body.Count; i += n)
        {
            // A body longer than the limit is cut into chunks of that size. With a limit of 5,
            // seven lines give pages of 5 and 2 lines.
            var chunk = body.Skip(i).Take(n).ToList();
            if (!SongSelectCredits.IsCreditsOnly(chunk))
                pages.Add(new WorshipSlidePage { Section = section, Body = string.Join("\n", chunk) });
        }
        body.Clear();
    }

    static string Plain(string? raw)
    {
        var text = raw ?? string.Empty;
        // RTF input is turned into plain lyrics first, and then line endings are normalized the
        // same way as plain text.
        if (text.TrimStart().StartsWith("{\\rtf", StringComparison.OrdinalIgnoreCase))
            return WorshipSongContent.FormatLyrics(text)
                .Replace("\r\n", "\n", StringComparison.Ordinal)
                .Replace('\r', '\n')
                .Trim();
        return text.Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n').Trim();
    }

    static IEnumerable<string> Lines(string? text)
    {
        var normalized = (text ?? string.Empty)
            .Replace("\r\n", "\n", StringComparison.Ordinal)
            .Replace('\r', '\n');
        return normalized.Split('\n');
    }
}

/// <summary>
/// Lyric / credit point-size steps shared by the plan slide wizard and song library editor.
/// </summary>
public static class SongPointSizes
{
    /// <summary>
    /// Top screen rung. 300 pt lets one verse line be a commanding call to
    /// worship; the projector shrink-to-fit still protects any line whose slot it
    /// would overflow, so the top of the ladder fails upward into an auto-fit
    /// rather than off the edge.
    /// </summary>
    public const double Largest = 300.0;

    /// <summary>
    /// Validates the editor's optional point field. Absent means auto-fit; a present value
    /// must be an actual positive number and is rejected before it can reach songs.txt.
    /// </summary>
    /// <remarks>
    /// Current culture is tried first so users can type their native decimal notation.
    /// Invariant remains a fallback for imported "48.5" values. Exponent notation is
    /// locale-independent in both parsers, so "1E2" is accepted as a documented edge case.
    /// </remarks>
    public static bool TryPoints(string? text, out double points)
    {
        points = 0;
        var trimmed = (text ?? string.Empty).Trim();
        if (trimmed.Length == 0)
            return false;

        // Current culture is tried first. If it fails, the invariant culture is used, so "48.5" is
        // still read in comma-decimal cultures.
        if (!double.TryParse(
            trimmed,
            System.Globalization.NumberStyles.Float,
            System.Globalization.CultureInfo.CurrentCulture,
            out points) &&
            !double.TryParse(
                trimmed,
                System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture,
                out points))
        {
            points = 0;
            return false;
        }
        // Zero, negative values and NaN all come out as 0 with a false result. A positive infinity
        // such as "1E400" does pass.
        if (points <= 0)
            points = 0;
        return points > 0;
    }

    /// <summary>
    /// Projectable sizes preserved as distinct steps. Auto-fit is the default and still only
    /// shrinks. Lower rungs are for very long congregational lines, while the high end keeps a
    /// small room from requiring line breaks merely to be seen from the back.
    /// </summary>
    public static readonly double[] Lyric =
        { 12, 14, 16, 18, 20, 24, 28, 32, 36, 40, 48, 56, 64, 72, 80, 96, 120, 144, 160,
          200, 240, 300 };

    /// <summary>Credit lines are treated as ordinary text in the step editor, not hard-capped.</summary>
    public static readonly double[] Credit =
        { 10, 12, 14, 16, 18, 20, 24, 28, 32, 36 };
}
