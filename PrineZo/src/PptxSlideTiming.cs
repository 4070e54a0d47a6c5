/*
 * Reads loop-until-Esc, the use-timings flag and each slide's auto-advance time and transition
 * straight from a .pptx zip package, and merges that reading with a second one. Read takes show
 * settings from presProps.xml and orders slide parts through presentation.xml and its
 * relationships, falling back to numbered file names. It then reads each slide's transition
 * elements. A blank, non-.pptx or missing path, or any caught read or parse error, yields the
 * shared Empty instance instead of throwing. Merge pairs slides by index, preferring the package's
 * set values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace PrineZo;

/// <summary>One slide's own timing, read for export only.
/// Zeros mean none was set.</summary>
public sealed class PptxSlideTiming
{
    /// <summary>
    /// Zero when the slide has no transition element or no positive advTm.
    /// </summary>
    public int AdvanceMilliseconds { get; init; }
    /// <summary>
    /// The local name of the winning transition element's first real child, for example "fade";
    /// empty when there is none.
    /// </summary>
    public string Transition { get; init; } = string.Empty;
    /// <summary>
    /// Set by TransitionLength from the transition and its spd value, so it is 0, 250, 500 or 1000.
    /// </summary>
    public int TransitionMilliseconds { get; init; }
}

/// <summary>The deck-wide show and per-slide settings, read from a finished file.</summary>
public sealed class PptxDeckTiming
{
    /// <summary>
    /// Returned on every failure; its Slides list is empty rather than null, so callers can loop
    /// over it directly.
    /// </summary>
    public static readonly PptxDeckTiming Empty = new();

    public bool LoopUntilEsc { get; init; }
    public bool ShowTimingsDisabled { get; init; }
    public IReadOnlyList<PptxSlideTiming> Slides { get; init; } = Array.Empty<PptxSlideTiming>();

    public static PptxDeckTiming Read(string path)
    {
        if (string.IsNullOrWhiteSpace(path) || !path.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase) || !File.Exists(path))
            return Empty;

        // A file that is not a valid zip, broken XML or a bad entry path collapses to Empty, so a
        // damaged file reads as having no timings.
        try
        {
            using System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.OpenRead(path);
            bool loop = false;
            bool timingsOff = false;
            // Both flags stay false when presProps.xml or its showPr element is missing.
            ReadShow(zip, ref loop, ref timingsOff);

            List<string> order = SlidePaths(zip);
            List<PptxSlideTiming> slides = new(order.Count);
            foreach (string name in order) slides.Add(ReadSlide(zip, name, timingsOff));
            return new PptxDeckTiming { LoopUntilEsc = loop, ShowTimingsDisabled = timingsOff, Slides = slides };
        }
        catch (Exception ex) when (ex is IOException or InvalidDataException or XmlException or ArgumentException)
        {
            return Empty;
        }
    }

    private static void ReadShow(System.IO.Compression.ZipArchive zip, ref bool loop, ref bool timingsOff)
    {
        System.IO.Compression.ZipArchiveEntry? entry = zip.GetEntry("ppt/presProps.xml");
        if (entry == null) return;
        using Stream stream = entry.Open();
        using XmlReader reader = Open(stream);
        while (reader.Read())
        {
            if (reader.NodeType != XmlNodeType.Element || reader.LocalName != "showPr") continue;
            // Only the first showPr element is read; the method returns right after it.
            loop = Truth(reader.GetAttribute("loop"));
            string? use = reader.GetAttribute("useTimings");
            // An absent useTimings attribute counts as timings on; only an explicit value other
            // than "1" or "true" turns them off.
            timingsOff = use != null && !Truth(use);
            return;
        }
    }

    /// <summary>Resolves the presentation's own slide order through its relationships — filename order is only a fallback.</summary>
    private static List<string> SlidePaths(System.IO.Compression.ZipArchive zip)
    {
        List<string> ordered = new();
        Dictionary<string, string> relationships = Relationships(zip, "ppt/_rels/presentation.xml.rels");

        System.IO.Compression.ZipArchiveEntry? presentation = zip.GetEntry("ppt/presentation.xml");
        // Without slide relationships no id can be resolved, so presentation.xml is skipped and
        // the file-name fallback runs.
        if (presentation != null && relationships.Count > 0)
        {
            using Stream stream = presentation.Open();
            using XmlReader reader = Open(stream);
            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.Element || reader.LocalName != "sldId") continue;
                // sldId names its slide through r:id in the relationships namespace; the
                // unqualified id is tried only when that is empty.
                string id = reader.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships") ?? string.Empty;
                if (id.Length == 0) id = reader.GetAttribute("id") ?? string.Empty;
                // Ids with no slide relationship are dropped, so they add no empty slides.
                if (relationships.TryGetValue(id, out string? target)) ordered.Add(target);
            }
        }

        if (ordered.Count > 0) return ordered;

        // Entries are sorted by the number in their file name, so slide10 comes after slide2;
        // names without digits sort last.
        foreach (System.IO.Compression.ZipArchiveEntry entry in zip.Entries.OrderBy(row => SlideNumber(row.FullName)))
        {
            if (!entry.FullName.StartsWith("ppt/slides/slide", StringComparison.OrdinalIgnoreCase)) continue;
            if (!entry.FullName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)) continue;
            if (entry.FullName.Contains("/_rels/", StringComparison.Ordinal)) continue;
            ordered.Add(entry.FullName);
        }

        return ordered;
    }

    private static int SlideNumber(string name)
    {
        int slash = name.LastIndexOf('/');
        string file = slash >= 0 ? name.Substring(slash + 1) : name;
        string digits = string.Empty;
        foreach (char letter in file)
        {
            // Every digit in the file name is concatenated, so "slide12.xml" gives "12".
            if (char.IsDigit(letter)) digits += letter;
        }

        // NumberStyles.None rejects signs; a digit string too long for int fails to parse and also
        // sorts last.
        return int.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out int number) ? number : int.MaxValue;
    }

    private static Dictionary<string, string> Relationships(System.IO.Compression.ZipArchive zip, string entryName)
    {
        Dictionary<string, string> map = new(StringComparer.Ordinal);
        System.IO.Compression.ZipArchiveEntry? entry = zip.GetEntry(entryName);
        if (entry == null) return map;

        using Stream stream = entry.Open();
        using XmlReader reader = Open(stream);
        while (reader.Read())
        {
            if (reader.NodeType != XmlNodeType.Element || reader.LocalName != "Relationship") continue;
            string id = reader.GetAttribute("Id") ?? string.Empty;
            string type = reader.GetAttribute("Type") ?? string.Empty;
            string target = reader.GetAttribute("Target") ?? string.Empty;
            // Only Type values ending in "/slide" are kept, so types such as ".../slideMaster" do
            // not match; a repeated Id overwrites the earlier target.
            if (id.Length > 0 && target.Length > 0 && type.EndsWith("/slide", StringComparison.OrdinalIgnoreCase))
                map[id] = PackagePath(target);
        }

        return map;
    }

    private static string PackagePath(string target)
    {
        // Targets are relative to ppt/: "slides/slide3.xml" becomes "ppt/slides/slide3.xml", and
        // "/ppt/slides/slide1.xml" only loses its leading slash.
        string value = target.Replace('\\', '/').Trim();
        while (value.StartsWith("../", StringComparison.Ordinal))
            value = value.Substring(3);
        value = value.TrimStart('/');
        if (!value.StartsWith("ppt/", StringComparison.OrdinalIgnoreCase))
            value = "ppt/" + value;
        return value;
    }

    /// <summary>Combines the package's reading with COM's, slide by slide.
    /// The package's own value wins where it is set and COM's fills the gaps; the show-timings flag is the package's.</summary>
    public static PptxDeckTiming Merge(PptxDeckTiming package, PptxDeckTiming com)
    {
        // Null readings are treated as Empty, so either side may be missing.
        PptxDeckTiming left = package ?? Empty;
        PptxDeckTiming right = com ?? Empty;
        // The longer list sets the count; the shorter side gives zero values for the slides it
        // lacks.
        int count = Math.Max(left.Slides.Count, right.Slides.Count);
        List<PptxSlideTiming> slides = new(count);

        for (int index = 0; index < count; index++)
        {
            PptxSlideTiming a = index < left.Slides.Count ? left.Slides[index] : new PptxSlideTiming();
            PptxSlideTiming b = index < right.Slides.Count ? right.Slides[index] : new PptxSlideTiming();
            // Each field is chosen on its own, so a slide with a package advance of 0 and a COM
            // advance of 4000 takes 4000, while still keeping the package's transition.
            int advance = a.AdvanceMilliseconds > 0 ? a.AdvanceMilliseconds : b.AdvanceMilliseconds;
            string transition = a.Transition.Length > 0 ? a.Transition : b.Transition;
            int length = a.TransitionMilliseconds > 0 ? a.TransitionMilliseconds : b.TransitionMilliseconds;
            slides.Add(new PptxSlideTiming { AdvanceMilliseconds = advance, Transition = transition, TransitionMilliseconds = length });
        }

        return new PptxDeckTiming
        {
            LoopUntilEsc = left.LoopUntilEsc || right.LoopUntilEsc,
            ShowTimingsDisabled = left.ShowTimingsDisabled,
            Slides = slides,
        };
    }

    private static PptxSlideTiming ReadSlide(System.IO.Compression.ZipArchive zip, string name, bool timingsOff)
    {
        System.IO.Compression.ZipArchiveEntry? entry = zip.GetEntry(name);
        if (entry == null) return new PptxSlideTiming();

        using Stream stream = entry.Open();
        using XmlReader reader = Open(stream);
        // Starting at -1 lets the first transition win even with no advTm, since its advance of 0
        // is greater.
        int advance = -1;
        string transition = string.Empty;
        string speed = string.Empty;
        bool found = false;
        while (reader.Read())
        {
            // A slide can hold several transition elements; each one competes through
            // ReadTransition, and the largest advance wins.
            if (reader.NodeType != XmlNodeType.Element || reader.LocalName != "transition") continue;
            found = true;
            ReadTransition(reader, ref advance, ref transition, ref speed);
        }

        if (!found) return new PptxSlideTiming();
        // Once any transition was read the best advance is at least 0; Max keeps the -1 start out
        // of the result.
        int milliseconds = Math.Max(0, advance);
        return new PptxSlideTiming
        {
            AdvanceMilliseconds = milliseconds,
            Transition = transition,
            TransitionMilliseconds = TransitionLength(transition, speed),
        };
    }

    private static void ReadTransition(XmlReader reader, ref int bestAdvance, ref string bestTransition, ref string bestSpeed)
    {
        int advance = 0;
        // advTm must be a plain positive integer; "0", a sign or other text leaves advance at 0.
        string? value = Attribute(reader, "advTm");
        if (value != null && int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out int parsed) && parsed > 0)
            advance = parsed;

        string speed = Attribute(reader, "spd") ?? string.Empty;
        string transition = string.Empty;
        if (!reader.IsEmptyElement)
        {
            int depth = reader.Depth;
            // Walks the element's subtree up to its matching end element at the same depth,
            // leaving the reader there for the caller's loop.
            while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
            {
                if (reader.NodeType != XmlNodeType.Element) continue;
                if (reader.LocalName == "transition")
                {
                    // Nested transition elements recurse and compete against the same best values
                    // as their parent.
                    ReadTransition(reader, ref bestAdvance, ref bestTransition, ref bestSpeed);
                    continue;
                }

                // The first child element that is not a markup-compatibility wrapper names the
                // transition; later children are ignored.
                if (transition.Length == 0 && reader.LocalName is not ("AlternateContent" or "Choice" or "Fallback"))
                    transition = reader.LocalName;
            }
        }

        // Strictly greater, so on a tie the earlier element keeps its values.
        if (advance > bestAdvance)
        {
            bestAdvance = advance;
            bestTransition = transition;
            bestSpeed = speed;
        }
    }

    private static string? Attribute(XmlReader reader, string localName)
    {
        string? value = reader.GetAttribute(localName);
        if (value != null) return value;

        // Falls back to any attribute with this local name, whatever its namespace.
        if (!reader.MoveToFirstAttribute()) return null;
        string? found = null;
        do
        {
            if (reader.LocalName == localName)
            {
                found = reader.Value;
                break;
            }
        }
        while (reader.MoveToNextAttribute());
        // Returns the reader to the element, so the caller's IsEmptyElement and Depth refer to the
        // element again and not to an attribute.
        reader.MoveToElement();
        return found;
    }

    private static int TransitionLength(string transition, string speed)
    {
        // No transition, "cut" or "none" takes no time, whatever the speed.
        if (transition.Length == 0 || transition.Equals("cut", StringComparison.OrdinalIgnoreCase)
            || transition.Equals("none", StringComparison.OrdinalIgnoreCase))
            return 0;

        if (speed.Equals("slow", StringComparison.OrdinalIgnoreCase)) return 1000;
        if (speed.Equals("fast", StringComparison.OrdinalIgnoreCase)) return 250;
        // A missing or any other spd value counts as medium.
        return 500;
    }

    private static bool Truth(string? value)
    {
        // Only "1" or "true" in any case counts as set; null, "0" and "false" do not.
        return value != null && (value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase));
    }

    private static XmlReader Open(Stream stream)
    {
        // A DTD in package XML raises XmlException, which Read turns into Empty; with no resolver,
        // no outside resource is fetched.
        XmlReaderSettings settings = new() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
        return XmlReader.Create(stream, settings);
    }
}
