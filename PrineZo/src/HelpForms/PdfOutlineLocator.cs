/*
 * Reads a whole PDF into memory and, with a small parser of its own, turns its bookmark outline,
 * page tree and link annotations into page numbers and points measured from each page's top-left
 * corner. Each public method builds a fresh PdfFile, which indexes once through EnsureIndex: it
 * follows the cross-reference chain, falls back to scanning for object headers, and as a last try
 * repeats both on a copy with CR LF pairs collapsed. After indexing, Load parses objects on demand
 * from the offset table, from object streams or from its cache. WalkPages must run before any
 * destination is resolved, because destinations name pages by object number. Every PdfFile reader
 * shares one byte array and one cursor, so helpers that read elsewhere save and restore them. Any
 * exception at the public level is logged and becomes null or an empty result.
 */
using System.Globalization;
using System.IO.Compression;
using System.Text;

namespace PrineZo.HelpForms;

/// <summary>
/// Finds the destination of a named bookmark in a PDF's outline, and reads
/// the outline, the page sizes and the links the manual viewer needs.
/// </summary>
public static class PdfOutlineLocator
{
    /// <summary>Reads the page the named bookmark points at, and where on it.</summary>
    public static UserManualSectionView? Find(string pdfPath, string sectionTitle)
    {
        // A blank argument or a missing file returns null at once, without reading anything and
        // without logging.
        if (string.IsNullOrWhiteSpace(pdfPath) || string.IsNullOrWhiteSpace(sectionTitle) || !File.Exists(pdfPath))
        {
            return null;
        }

        try
        {
            // The whole file is read and parsed afresh on every call; no state survives between
            // calls.
            PdfFile pdf = new(File.ReadAllBytes(pdfPath));
            return pdf.FindTitle(sectionTitle);
        }
        catch (Exception ex)
        {
            // Any exception lands here, not only InvalidDataException from the parser; for
            // example, Convert.ToByte throws FormatException on a non-hex digit.
            LogOutlineFailure(ex);
            return null;
        }
    }

    /// <summary>
    /// Reads the whole outline as a flat list, depth-first, in document
    /// order, each entry carrying its own destination.
    /// </summary>
    public static IReadOnlyList<PdfOutlineEntry> List(string pdfPath)
    {
        // Same guard as Find, but the empty result is an empty array rather than null.
        if (string.IsNullOrWhiteSpace(pdfPath) || !File.Exists(pdfPath))
        {
            return Array.Empty<PdfOutlineEntry>();
        }

        try
        {
            // A new parser per call, as in Find.
            PdfFile pdf = new(File.ReadAllBytes(pdfPath));
            return pdf.ListEntries();
        }
        catch (Exception ex)
        {
            LogOutlineFailure(ex);
            return Array.Empty<PdfOutlineEntry>();
        }
    }

    /// <summary>
    /// Reads the page sizes, the outline with each destination's point on
    /// its page, and the links of the PDF. An empty map when the file cannot
    /// be read.
    /// </summary>
    public static PdfDocumentMap Read(string pdfPath)
    {
        // PdfDocumentMap.Empty stands for "nothing readable", both here and after a failure.
        if (string.IsNullOrWhiteSpace(pdfPath) || !File.Exists(pdfPath))
        {
            return PdfDocumentMap.Empty;
        }

        try
        {
            PdfFile pdf = new(File.ReadAllBytes(pdfPath));
            // ReadMap also collects page sizes and links, which List and Find leave out.
            return pdf.ReadMap();
        }
        catch (Exception ex)
        {
            LogOutlineFailure(ex);
            return PdfDocumentMap.Empty;
        }
    }

    /// <summary>Records why the outline could not be read.</summary>
    private static void LogOutlineFailure(Exception ex)
    {
        try
        {
            // The same message serves all three entry points, and the caught exception is passed
            // along with it.
            SimpleFileLogger.WriteError("Could not read the PDF outline. The PDF opens with no bookmark jump.", ex);
        }
        catch (Exception)
        {
            // logging must never take the form down
        }
    }

    /// <summary>The subset of a PDF reader the locator actually needs.</summary>
    private sealed class PdfFile
    {
        /// <summary>
        /// Maps an object number to the byte offset in _data where its "N G obj" header starts. It
        /// is filled from classic tables, from type 1 entries of cross-reference streams, or by
        /// ScanObjects.
        /// </summary>
        private readonly Dictionary<int, long> _offsets = new();
        /// <summary>
        /// Parsed values by object number. It serves as Load's cache, and it is also where members
        /// of expanded object streams are placed.
        /// </summary>
        private readonly Dictionary<int, PdfObj> _objects = new();
        /// <summary>
        /// Type 2 entries of cross-reference streams: the object stream holding the object, and its
        /// index there. Load uses only the stream number, and finds the member by number from the
        /// stream's own header.
        /// </summary>
        private readonly Dictionary<int, (int Stream, int Index)> _compressed = new();
        /// <summary>
        /// Every number already met in a newer cross-reference section, free entries included, so
        /// an older section cannot redefine or revive it.
        /// </summary>
        private readonly HashSet<int> _defined = new();
        /// <summary>
        /// Streams already expanded, so that a second request for any member returns at once
        /// instead of parsing the stream again.
        /// </summary>
        private readonly HashSet<int> _expandedStreams = new();
        /// <summary>
        /// Leaf page object number to its box with a 1-based page number. ViewOf looks pages up
        /// here, so it stays empty until WalkPages runs.
        /// </summary>
        private readonly Dictionary<int, PageBox> _pages = new();
        /// <summary>
        /// Leaf pages in the order WalkPages visits them, each with its dictionary, which ReadMap
        /// needs to reach the page's annotations.
        /// </summary>
        private readonly List<PageNode> _pageNodes = new();
        /// <summary>
        /// Filled by ReadPageLinks and handed out as-is by ReadMap.
        /// </summary>
        private readonly List<PdfLinkAnnotation> _links = new();
        /// <summary>
        /// Not readonly: EnsureIndex may swap in a repaired copy, and WithBytes temporarily swaps
        /// in decoded stream bytes.
        /// </summary>
        private byte[] _data;
        /// <summary>
        /// The single read cursor used by every lexing and parsing method, and moved by each of
        /// them.
        /// </summary>
        private int _pos;
        /// <summary>
        /// Object number of the catalog; 0 means not yet found.
        /// </summary>
        private int _root;
        /// <summary>
        /// Set once EnsureIndex has run, whatever the outcome.
        /// </summary>
        private bool _indexed;

        public PdfFile(byte[] data)
        {
            _data = data;
        }

        /// <summary>
        /// Depth-first search of the outline for the first bookmark whose title equals the given
        /// one exactly. Returns null when there is no outline, no match, or the match has no usable
        /// destination.
        /// </summary>
        public UserManualSectionView? FindTitle(string title)
        {
            EnsureIndex();

            PdfDict root = LoadDict(_root);
            // RefOf gives 0 when Outlines is absent or stored directly rather than as a reference,
            // and both cases end with no result.
            int outlines = RefOf(root, "Outlines");
            if (outlines == 0)
            {
                return null;
            }

            // Pages are walked before the outline because ViewOf resolves destinations through
            // _pages; without this step every bookmark would yield null.
            WalkPages(RefOf(root, "Pages"), null);

            PdfDict outline = LoadDict(outlines);
            // The outline dictionary's First is its first top-level bookmark; WalkOutline then
            // follows Next and First from there.
            return WalkOutline(RefOf(outline, "First"), title);
        }

        /// <summary>
        /// The whole outline, flattened depth-first; each entry carries its
        /// nesting depth.
        /// </summary>
        public IReadOnlyList<PdfOutlineEntry> ListEntries()
        {
            // Same preparation as FindTitle: index, catalog, page tree, then the outline.
            EnsureIndex();

            PdfDict root = LoadDict(_root);
            int outlines = RefOf(root, "Outlines");
            if (outlines == 0)
            {
                return Array.Empty<PdfOutlineEntry>();
            }

            WalkPages(RefOf(root, "Pages"), null);

            List<PdfOutlineEntry> entries = new();
            PdfDict outline = LoadDict(outlines);
            // Top-level bookmarks get depth 0; each level of First children adds one.
            CollectOutline(RefOf(outline, "First"), 0, entries);
            return entries;
        }

        public PdfDocumentMap ReadMap()
        {
            EnsureIndex();

            PdfDict root = LoadDict(_root);
            // Unlike the outline-only methods, pages are walked even when there is no outline, so
            // page sizes and links are still returned.
            WalkPages(RefOf(root, "Pages"), null);

            // Links are read once the page tree is known, because -- like
            // the outline's destinations -- the annotations name their
            // destinations by object number.
            foreach ((PageBox page, PdfDict dict) in _pageNodes)
            {
                ReadPageLinks(dict, page);
            }

            List<PdfOutlineEntry> outline = new();
            int outlines = RefOf(root, "Outlines");
            if (outlines != 0)
            {
                // With no outline the list stays empty while pages and links are still filled.
                CollectOutline(RefOf(LoadDict(outlines), "First"), 0, outline);
            }

            List<PdfPageSize> pages = new(_pageNodes.Count);
            foreach ((PageBox page, _) in _pageNodes)
            {
                // Width and height in PDF units from the media box; for example, [0 0 612 792]
                // gives 612 by 792.
                pages.Add(new PdfPageSize(page.Right - page.Left, page.TopEdge - page.Bottom));
            }

            return new PdfDocumentMap(pages, outline, _links);
        }

        // -------------------------------------------------------- cross-refs

        private void EnsureIndex()
        {
            // Indexing runs once per instance. The flag is set before the attempt, so a failed
            // index is not repeated by a later call on the same object.
            if (_indexed)
            {
                return;
            }

            _indexed = true;

            // The original bytes are kept so they can be restored if the repaired copy does no
            // better.
            byte[] untouched = _data;
            if (TryIndex())
            {
                return;
            }

            // Offsets in the tables count bytes. In a file where each LF has become CR LF, every
            // offset lies past its target, and dropping the CR of each pair undoes that shift.
            byte[]? repaired = DropCarriageReturnBeforeLineFeed(untouched);
            if (repaired == null)
            {
                // No CR LF pair, so there is nothing to repair.
                return;
            }

            _data = repaired;
            if (!TryIndex())
            {
                // The repaired copy also failed, so the original bytes come back and are indexed
                // once more. The tables then reflect the real file, and any later Load failure
                // surfaces as an exception.
                _data = untouched;
                TryIndex();
            }
        }

        /// <summary>
        /// Builds the offset tables from the cross-references, or by scanning
        /// the file when they cannot be read.
        /// </summary>
        private bool TryIndex()
        {
            // Each attempt starts from empty tables, so a previous attempt on other bytes leaves
            // nothing behind.
            ClearIndex();

            try
            {
                ParseXrefChain();
                // A chain that parses is accepted only if its Root really loads as a dictionary;
                // tables can parse cleanly yet point to the wrong bytes.
                if (CatalogLoads())
                {
                    return true;
                }

                // Offsets from the failed chain are dropped before the scan so the two sources are
                // never mixed.
                ClearIndex();
            }
            catch (InvalidDataException)
            {
                ClearIndex();
            }

            // The cross-reference tables are a lookup into a file that holds
            // its objects anyway, so a file with a damaged or lying table is
            // still readable by brute force.
            try
            {
                // The scan is the last resort for these bytes. It fails only when no catalog can
                // be found or a parse error escapes it.
                ScanObjects();
                return CatalogLoads();
            }
            catch (InvalidDataException)
            {
                ClearIndex();
                return false;
            }
        }

        /// <summary>True when the root number loads as a dictionary.</summary>
        private bool CatalogLoads()
        {
            // A zero root means neither the trailers nor the scan named a catalog.
            if (_root == 0)
            {
                return false;
            }

            try
            {
                // Loading caches the catalog in _objects; callers later fetch it again through
                // LoadDict.
                return Load(_root) is PdfDict;
            }
            catch (InvalidDataException)
            {
                return false;
            }
        }

        /// <summary>Forgets whatever an earlier attempt built, so a retry starts empty.</summary>
        private void ClearIndex()
        {
            // The page list and link list are not cleared here; they are filled only after
            // indexing has finished.
            _offsets.Clear();
            _objects.Clear();
            _compressed.Clear();
            _defined.Clear();
            _expandedStreams.Clear();
            _root = 0;
            _pos = 0;
        }

        /// <summary>
        /// Walks the file's own back-pointers from the <c>startxref</c> it
        /// names, at most sixteen sections and none twice.
        /// </summary>
        private void ParseXrefChain()
        {
            // FindStartXref throws when the keyword or its number is missing. LocateSection
            // tolerates an offset that is slightly off.
            int position = LocateSection(FindStartXref());
            if (position < 0)
            {
                throw new InvalidDataException("The PDF cross-reference section was not found.");
            }

            // Remembers section starts so that a Prev pointer back to a section already read ends
            // the walk instead of looping.
            HashSet<int> visited = new();
            int guard = 0;

            while (position >= 0)
            {
                // When a position repeats, visited.Add fails first and the counter is not
                // advanced. Otherwise the counter lets the seventeenth section stop the walk.
                if (!visited.Add(position) || guard++ >= 16)
                {
                    break;
                }

                int previous;
                // A classic table starts with the keyword xref, while a cross-reference stream
                // starts as an ordinary "N G obj" object; hybrid chains may mix both.
                if (IsXrefKeywordAt(position))
                {
                    previous = ParseClassic(position);
                }
                else if (IsIndirectObject(position))
                {
                    previous = ParseXrefStream(position);
                }
                else
                {
                    throw new InvalidDataException("Expected PDF keyword xref.");
                }

                // The previous section's offset is located with the same ±64 byte tolerance as the
                // first one.
                position = previous >= 0 ? LocateSection(previous) : -1;
            }

            // The chain was read, but no trailer or stream dictionary named a Root reference.
            if (_root == 0)
            {
                throw new InvalidDataException("The PDF catalog is missing.");
            }
        }

        /// <summary>
        /// Reads one classic section and hands back its back-pointer, or -1
        /// when there is none. The newest section is read first, so an object
        /// it defines is not overridden by an older one.
        /// </summary>
        private int ParseClassic(int position)
        {
            _pos = position;
            // Throws unless "xref" follows, after any whitespace or comments.
            ExpectKeyword("xref");

            while (true)
            {
                SkipWs();
                // A classic table is a run of subsections, each "start count" followed by that
                // many entries, and the run ends at the trailer keyword.
                if (MatchesKeyword("trailer"))
                {
                    break;
                }

                // For example, "0 6" means the six entries that follow describe objects 0 to 5.
                int subsectionStart = ReadInt();
                int count = ReadInt();
                // Only one line end is skipped, so _pos must then sit on the first 20-byte entry.
                SkipEol();

                for (int i = 0; i < count; i++)
                {
                    // Each entry is exactly 20 bytes: a 10-digit offset, a space, a 5-digit
                    // generation, a space, the type letter and a two-byte line end. In "0000000017
                    // 00000 n" followed by CR LF, byte 17 is 'n' and the offset is 17.
                    if (_pos + 20 > _data.Length)
                    {
                        throw new InvalidDataException("The PDF cross-reference table is truncated.");
                    }

                    int now = subsectionStart + i;
                    char type = (char)_data[_pos + 17];
                    // The first section to mention a number claims it. A free 'f' entry still
                    // claims it, so an older section cannot give that number an offset.
                    if (_defined.Add(now) && type == 'n')
                    {
                        _offsets[now] = ParseOffset(_pos);
                    }

                    _pos += 20;
                }
            }

            ExpectKeyword("trailer");
            // The trailer dictionary follows the keyword; ReadDict skips any whitespace first.
            PdfDict trailer = ReadDict();

            // The newest section is read first, so its Root wins over older trailers.
            if (_root == 0)
            {
                _root = RefOf(trailer, "Root");
            }

            int prev = IntOf(trailer, "Prev");
            // A Prev of 0, or none at all, ends the chain.
            return prev <= 0 ? -1 : prev;
        }

        /// <summary>
        /// Reads one cross-reference stream and hands back its back-pointer,
        /// or -1 when there is none.
        /// </summary>
        private int ParseXrefStream(int position)
        {
            _pos = position;
            // The object number and generation are read only to move past them.
            ReadInt();
            ReadInt();
            ExpectKeyword("obj");

            PdfDict dict = ReadDict();
            // An indirect object at a section start that is not an XRef stream cannot be used as a
            // cross-reference section.
            if (NameOf(dict, "Type") != "XRef")
            {
                throw new InvalidDataException("Expected PDF keyword xref.");
            }

            // The cursor sits just after the stream dictionary, which is where ReadStreamBytes
            // expects to start.
            byte[] raw = ReadStreamBytes(dict);
            byte[] data = DecodeStream(dict, raw);

            // W gives the byte width of the three fields of each row, and a width of 0 leaves that
            // field out.
            int[] widths = IntArray(dict, "W");
            if (widths.Length < 3)
            {
                throw new InvalidDataException("The PDF cross-reference stream has no widths.");
            }

            int[] index = IntArray(dict, "Index");
            if (index.Length < 2)
            {
                int size = IntOf(dict, "Size");
                // Without an Index array the stream covers objects 0 to Size-1. If Size is missing
                // too, the row count is inferred: W [1 2 1] over 40 bytes gives 10 rows.
                index = new[] { 0, size > 0 ? size : data.Length / Math.Max(1, widths[0] + widths[1] + widths[2]) };
            }

            int cursor = 0;
            // Index holds pairs (first number, count); a trailing odd value is ignored.
            for (int section = 0; section + 1 < index.Length; section += 2)
            {
                int start = index[section];
                int count = index[section + 1];
                for (int j = 0; j < count; j++)
                {
                    // A width of 0 reads nothing and yields 0, so the cursor only moves over the
                    // fields that are present.
                    long t = ReadBe(data, ref cursor, widths[0]);
                    long f2 = ReadBe(data, ref cursor, widths[1]);
                    long f3 = ReadBe(data, ref cursor, widths[2]);
                    // When the type field has width 0 every row counts as type 1, an object at a
                    // byte offset.
                    int type = widths[0] == 0 ? 1 : (int)t;
                    int now = start + j;
                    if (_defined.Add(now))
                    {
                        // Type 1 stores an offset. Type 2 stores the object stream number and the
                        // index. Type 0, a free entry, only claims the number in _defined.
                        if (type == 1)
                        {
                            _offsets[now] = f2;
                        }
                        else if (type == 2)
                        {
                            _compressed[now] = ((int)f2, (int)f3);
                        }
                    }
                }
            }

            if (_root == 0)
            {
                // The cross-reference stream dictionary also acts as the trailer, so Root is read
                // from it.
                _root = RefOf(dict, "Root");
            }

            int prev = IntOf(dict, "Prev");
            return prev <= 0 ? -1 : prev;
        }

        private int FindStartXref()
        {
            // Only the last 64 KiB is searched, and LastIndexOf picks the final startxref, the one
            // written by the newest incremental update.
            int tailLength = Math.Min(_data.Length, 65536);
            // ASCII decoding yields one char per byte, so positions in the string match byte
            // positions within the tail.
            string tail = Encoding.ASCII.GetString(_data, _data.Length - tailLength, tailLength);
            int keyword = tail.LastIndexOf("startxref", StringComparison.Ordinal);
            if (keyword < 0)
            {
                throw new InvalidDataException("The PDF has no startxref.");
            }

            int start = keyword + "startxref".Length;
            while (start < tail.Length && char.IsWhiteSpace(tail[start]))
            {
                start++;
            }

            int end = start;
            while (end < tail.Length && char.IsDigit(tail[end]))
            {
                end++;
            }

            // NumberStyles.None accepts plain digits only. A value too large for int fails here
            // and throws.
            if (end == start || !int.TryParse(tail.AsSpan(start, end - start), NumberStyles.None, CultureInfo.InvariantCulture, out int offset))
            {
                throw new InvalidDataException("The PDF startxref offset is missing.");
            }

            return offset;
        }

        /// <summary>
        /// Where a section starts, given where its trailer pointer says the
        /// section is. A section up to 64 bytes either side is accepted.
        /// </summary>
        private int LocateSection(int offset)
        {
            if (offset < 0)
            {
                return -1;
            }

            // An exact hit is taken first.
            if (SectionAt(offset))
            {
                return offset;
            }

            // The search steps outward one byte at a time, trying the earlier side before the
            // later at each distance. An offset 2 bytes past the real start is found on the second
            // step as "before".
            for (int delta = 1; delta <= 64; delta++)
            {
                int before = offset - delta;
                int after = offset + delta;
                if (SectionAt(before))
                {
                    return before;
                }

                if (SectionAt(after))
                {
                    return after;
                }
            }

            return -1;
        }

        private bool SectionAt(int position)
        {
            // Out-of-range positions are rejected first, so the probes below never start outside
            // the data.
            return position >= 0 && position < _data.Length && (IsXrefKeywordAt(position) || IsIndirectObject(position));
        }

        private bool IsXrefKeywordAt(int position)
        {
            // MatchesKeyword skips whitespace and comments before comparing, so a position on
            // blanks just before "xref" still counts; the cursor is restored either way.
            int saved = _pos;
            _pos = position;
            bool result = MatchesKeyword("xref");
            _pos = saved;
            return result;
        }

        private bool IsIndirectObject(int position)
        {
            int saved = _pos;
            try
            {
                _pos = position;
                SkipWs();
                // The object number must start at the first non-blank byte, which must be an ASCII
                // digit.
                if (_pos >= _data.Length || _data[_pos] < 48 || _data[_pos] > 57)
                {
                    return false;
                }

                // ReadInt throws InvalidDataException on non-numeric text, which the catch below
                // turns into false.
                ReadInt();
                ReadInt();
                return MatchesKeyword("obj");
            }
            catch (InvalidDataException)
            {
                return false;
            }
            finally
            {
                _pos = saved;
            }
        }

        /// <summary>
        /// Builds the object table by brute force from every "N G obj"
        /// header in the file; a later header for the same number wins, and
        /// the catalog is then found by its <c>/Type /Catalog</c>.
        ///
        /// Object streams are expanded after the scan rather than during
        /// it, because the members live inside the stream: expanding at
        /// first sight would chase them before the rest of the file had
        /// been looked at.
        /// </summary>
        private void ScanObjects()
        {
            // Each occurrence of the bytes "obj" is a candidate header keyword; the checks below
            // reject the others.
            for (int i = 0; i + 3 < _data.Length; i++)
            {
                if (_data[i] != 'o' || _data[i + 1] != 'b' || _data[i + 2] != 'j')
                {
                    continue;
                }

                // This rejects "endobj": the byte before its 'o' is 'd', which is not a delimiter.
                if (i > 0 && !IsDelimiter(_data[i - 1]))
                {
                    continue;
                }

                int after = i + 3;
                if (after < _data.Length && !IsDelimiter(_data[after]))
                {
                    continue;
                }

                // The keyword is kept only when "number generation" stands directly before it.
                if (!TryHeaderBeforeObj(i, out int number, out int header))
                {
                    continue;
                }

                // When the same number appears again further on, the later header's offset
                // replaces the earlier one.
                _offsets[number] = header;
                _compressed.Remove(number);
            }

            // Finding the root needs every scanned object, so it runs only after the whole file
            // has been scanned.
            DiscoverRoot();
        }

        /// <summary>
        /// Reads the object number and generation written before an
        /// <c>obj</c> keyword, and where the header starts.
        /// </summary>
        private bool TryHeaderBeforeObj(int objKeyword, out int number, out int header)
        {
            number = 0;
            header = 0;

            // The header is read backwards from the keyword. For "12 0 obj": blanks are skipped,
            // the generation "0" is read, at least one blank is required, then "12" is read and
            // the header starts at '1'.
            int cursor = objKeyword - 1;
            while (cursor >= 0 && IsSpace(_data[cursor]))
            {
                cursor--;
            }

            int generationEnd = cursor;
            while (cursor >= 0 && _data[cursor] >= '0' && _data[cursor] <= '9')
            {
                cursor--;
            }

            // There must be at least one generation digit, and it must be preceded by whitespace
            // rather than by the start of the file or another character.
            if (cursor == generationEnd || cursor < 0 || !IsSpace(_data[cursor]))
            {
                return false;
            }

            while (cursor >= 0 && IsSpace(_data[cursor]))
            {
                cursor--;
            }

            int numberEnd = cursor;
            while (cursor >= 0 && _data[cursor] >= '0' && _data[cursor] <= '9')
            {
                cursor--;
            }

            // No digits before the generation means there is no object number.
            if (cursor == numberEnd)
            {
                return false;
            }

            header = cursor + 1;
            // A digit run glued to a preceding letter, as in "a12 0 obj", is not a header.
            if (header > 0 && !IsDelimiter(_data[header - 1]))
            {
                return false;
            }

            string digits = Encoding.ASCII.GetString(_data, header, numberEnd - header + 1);
            // Object 0 is refused, along with numbers too large for int.
            return int.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out number) && number > 0;
        }

        private void DiscoverRoot()
        {
            // Every scanned object is loaded. This fills the cache and lets each dictionary's Type
            // steer the steps below.
            foreach (int number in _offsets.Keys.ToList())
            {
                try
                {
                    // For a stream object Load reads only its dictionary; the stream body is left
                    // unparsed.
                    if (Load(number) is PdfDict dict)
                    {
                        string? type = NameOf(dict, "Type");
                        // The first Catalog met sets the root, unless an XRef stream's Root
                        // reference was met earlier and set it.
                        if (type == "Catalog" && _root == 0)
                        {
                            _root = number;
                        }
                        else if (type == "XRef" && _root == 0)
                        {
                            _root = RefOf(dict, "Root");
                        }
                        else if (type == "ObjStm")
                        {
                            // Expanding an object stream puts its members into _objects, which is
                            // where the second pass below looks.
                            ExpandObjectStream(number);
                        }
                    }
                }
                catch (InvalidDataException)
                {
                    // an unreadable object is skipped
                }
            }

            if (_root != 0)
            {
                return;
            }

            // A catalog stored inside an object stream has no header in the file. It can only be
            // found among the expanded members, and the first one met wins.
            foreach (KeyValuePair<int, PdfObj> found in _objects)
            {
                if (found.Value is PdfDict dict && NameOf(dict, "Type") == "Catalog")
                {
                    _root = found.Key;
                    return;
                }
            }
        }

        /// <summary>
        /// The file with every CR LF pair turned into a single LF, or null
        /// when it has none.
        /// </summary>
        private static byte[]? DropCarriageReturnBeforeLineFeed(byte[] data)
        {
            int pairs = 0;
            // A first pass counts the pairs, so the copy can be allocated at its exact size and a
            // file without pairs costs no copy.
            for (int i = 0; i + 1 < data.Length; i++)
            {
                if (data[i] == '\r' && data[i + 1] == '\n')
                {
                    pairs++;
                }
            }

            if (pairs == 0)
            {
                return null;
            }

            byte[] repaired = new byte[data.Length - pairs];
            int target = 0;
            for (int i = 0; i < data.Length; i++)
            {
                // Only a CR directly followed by LF is dropped; a lone CR is kept. For example,
                // "a", CR, LF, "b" becomes "a", LF, "b", one byte shorter.
                if (data[i] != '\r' || i + 1 >= data.Length || data[i + 1] != '\n')
                {
                    repaired[target++] = data[i];
                }
            }

            return repaired;
        }

        /// <summary>
        /// Reads a big-endian unsigned field; the two bytes 01 2C at width 2 give 300.
        /// </summary>
        private static long ReadBe(byte[] data, ref int cursor, int width)
        {
            if (width <= 0)
            {
                return 0;
            }

            // A row that runs past the decoded data is treated as corrupt, not padded.
            if (cursor + width > data.Length)
            {
                throw new InvalidDataException("The PDF cross-reference stream is truncated.");
            }

            long value = 0;
            for (int i = 0; i < width; i++)
            {
                value = value << 8 | data[cursor++];
            }

            return value;
        }

        // ------------------------------------------------------------ pages

        private void WalkPages(int objectNumber, PageBox? inherited)
        {
            if (objectNumber == 0)
            {
                return;
            }

            PdfDict node = LoadDict(objectNumber);
            // A node's own MediaBox wins; otherwise the parent's is used, and with neither a 612
            // by 792 box is assumed.
            PageBox box = MediaBox(node) ?? inherited ?? new PageBox(0, 0, 612, 792);

            // Any node with a Kids array is treated as an inner node, whatever its Type. Kids
            // given directly instead of by reference are skipped.
            if (node.Items.TryGetValue("Kids", out PdfObj? kids) && kids is PdfArray kidArray)
            {
                foreach (PdfObj kid in kidArray.Items)
                {
                    if (kid is PdfRefObj kidRef)
                    {
                        WalkPages(kidRef.ObjectNumber, box);
                    }
                }

                return;
            }

            // Page numbers are 1-based: the first leaf gets 1 because _pages is still empty then.
            PageBox page = new(box.Left, box.Bottom, box.Right, box.TopEdge, _pages.Count + 1);
            _pages[objectNumber] = page;
            _pageNodes.Add(new PageNode(page, node));
        }

        /// <summary>
        /// The media box is [left bottom right top] in PDF units, and a non-numeric entry counts as
        /// 0. Fewer than four entries gives null, so the inherited box applies.
        /// </summary>
        private static PageBox? MediaBox(PdfDict dict)
        {
            if (!dict.Items.TryGetValue("MediaBox", out PdfObj? value) || value is not PdfArray box || box.Items.Count < 4)
            {
                return null;
            }

            double left = NumberOf(box.Items[0]);
            double bottom = NumberOf(box.Items[1]);
            double right = NumberOf(box.Items[2]);
            double top = NumberOf(box.Items[3]);
            return new PageBox(left, bottom, right, top);
        }

        // ---------------------------------------------------------- outline

        private UserManualSectionView? WalkOutline(int objectNumber, string title)
        {
            // Walks siblings through Next and descends through First before moving on, so the
            // first match in document order is returned.
            while (objectNumber != 0)
            {
                PdfDict item = LoadDict(objectNumber);
                // Titles are compared with exact ordinal equality, so case and surrounding spaces
                // must match.
                if (StringOf(item, "Title") == title)
                {
                    return ViewOf(item);
                }

                int first = RefOf(item, "First");
                if (first != 0)
                {
                    // Only a hit inside the subtree stops the walk; otherwise the search continues
                    // with the next sibling.
                    UserManualSectionView? found = WalkOutline(first, title);
                    if (found.HasValue)
                    {
                        return found;
                    }
                }

                objectNumber = RefOf(item, "Next");
            }

            return null;
        }

        private void CollectOutline(int objectNumber, int depth, List<PdfOutlineEntry> entries)
        {
            while (objectNumber != 0)
            {
                PdfDict item = LoadDict(objectNumber);
                string? title = StringOf(item, "Title");
                UserManualSectionView? view = ViewOf(item);
                // A bookmark without a title or a usable destination is left out, but its children
                // are still visited below.
                if (!string.IsNullOrWhiteSpace(title) && view.HasValue)
                {
                    UserManualSectionView target = view.Value;
                    entries.Add(new PdfOutlineEntry(title, target.PageNumber, target.Left, target.Top, depth));
                }

                int first = RefOf(item, "First");
                if (first != 0)
                {
                    // Children are listed right after their parent, one level deeper.
                    CollectOutline(first, depth + 1, entries);
                }

                objectNumber = RefOf(item, "Next");
            }
        }

        /// <summary>
        /// The page a destination points at, and the point on it measured
        /// from the page's top left corner.
        /// </summary>
        private UserManualSectionView? ViewOf(PdfDict item)
        {
            // The destination array must start with a reference to a page object; an array that
            // names a page by number instead yields null.
            PdfArray? destination = DestinationArray(item);
            if (destination == null || destination.Items.Count < 2 || destination.Items[0] is not PdfRefObj pageRef)
            {
                return null;
            }

            // The page must be a leaf recorded by WalkPages; a reference to anything else yields
            // null.
            if (!_pages.TryGetValue(pageRef.ObjectNumber, out PageBox? page) || page == null)
            {
                return null;
            }

            string fit = destination.Items[1] is PdfName name ? name.Value : string.Empty;
            double left = 0;
            double? top = null;
            // /XYZ carries left at index 2 and top at index 3, and a null left means the page's
            // left edge. /FitH and /FitBH carry only top at index 2. Any other fit resolves to the
            // page's top-left corner.
            if (fit == "XYZ")
            {
                left = NumberOr(destination, 2, page.Left);
                top = NullableNumber(destination, 3);
            }
            else if (fit == "FitH" || fit == "FitBH")
            {
                top = NullableNumber(destination, 2);
            }

            // These convert to offsets from the top-left corner. On a [0 0 612 792] page, /XYZ 72
            // 700 gives x 72 and y 92.
            double x = left - page.Left;
            double y = top.HasValue ? page.TopEdge - top.Value : 0;
            // Points above or left of the page are clamped to its edge; a top of 800 on that page
            // would give -8, which becomes 0.
            if (x < 0)
            {
                x = 0;
            }

            if (y < 0)
            {
                y = 0;
            }

            return new UserManualSectionView(page.PageNumber, x, y);
        }

        /// <summary>
        /// Dest is tried first, directly or through a reference. Failing that, an action's D entry
        /// is used; the action's type is not checked here.
        /// </summary>
        private PdfArray? DestinationArray(PdfDict item)
        {
            if (item.Items.TryGetValue("Dest", out PdfObj? dest))
            {
                if (dest is PdfRefObj destRef)
                {
                    dest = Load(destRef.ObjectNumber);
                }

                // A Dest that resolves to a name or string is not an array and falls through to
                // the action lookup.
                if (dest is PdfArray array)
                {
                    return array;
                }
            }

            if (!item.Items.TryGetValue("A", out PdfObj? action))
            {
                return null;
            }

            // The action may be stored directly or by reference. LoadDict throws
            // InvalidDataException when the reference is not a dictionary.
            PdfDict? actionDict = action is PdfRefObj actionRef ? LoadDict(actionRef.ObjectNumber) : action as PdfDict;
            if (actionDict == null || !actionDict.Items.TryGetValue("D", out PdfObj? target))
            {
                return null;
            }

            if (target is PdfRefObj targetRef)
            {
                target = Load(targetRef.ObjectNumber);
            }

            // Only one level of reference is resolved, and a D that is not an array gives null.
            return target as PdfArray;
        }

        // ------------------------------------------------------------ links

        private void ReadPageLinks(PdfDict pageDict, PageBox page)
        {
            // A page without annotations contributes no links.
            if (!pageDict.Items.TryGetValue("Annots", out PdfObj? annots))
            {
                return;
            }

            try
            {
                // Annots may be an indirect array; a failure to load it skips only this page.
                annots = Resolve(annots);
            }
            catch (InvalidDataException)
            {
                return;
            }

            if (annots is not PdfArray annotArray)
            {
                return;
            }

            // Each annotation has its own try, so one unreadable entry does not drop the rest of
            // the page's links.
            foreach (PdfObj entry in annotArray.Items)
            {
                try
                {
                    // Only Link annotations are kept; other subtypes are skipped.
                    if (Resolve(entry) is not PdfDict annot || NameOf(annot, "Subtype") != "Link")
                    {
                        continue;
                    }

                    // A link whose rectangle is missing or has no area is skipped before its
                    // action is examined.
                    if (!TryLinkRect(annot, page, out double left, out double top, out double right, out double bottom))
                    {
                        continue;
                    }

                    // A URI link is recorded with target page 0 and a zero point, which marks it
                    // as external.
                    string? uri = UriOf(annot);
                    if (!string.IsNullOrWhiteSpace(uri))
                    {
                        _links.Add(new PdfLinkAnnotation(page.PageNumber, left, top, right, bottom, 0, 0, 0, uri));
                        continue;
                    }

                    // Otherwise the link's destination is resolved the same way as a bookmark's,
                    // through ViewOf.
                    UserManualSectionView? view = ViewOf(annot);
                    if (!view.HasValue)
                    {
                        continue;
                    }

                    UserManualSectionView target = view.Value;
                    _links.Add(new PdfLinkAnnotation(page.PageNumber, left, top, right, bottom, target.PageNumber, target.Left, target.Top, null));
                }
                catch (InvalidDataException)
                {
                    // an unreadable link is skipped
                }
            }
        }

        /// <summary>
        /// Only an action whose S is /URI counts, and its URI must be a non-blank string, returned
        /// trimmed.
        /// </summary>
        private string? UriOf(PdfDict annot)
        {
            if (!annot.Items.TryGetValue("A", out PdfObj? action))
            {
                return null;
            }

            action = Resolve(action);
            if (action is not PdfDict actionDict || NameOf(actionDict, "S") != "URI")
            {
                return null;
            }

            if (!actionDict.Items.TryGetValue("URI", out PdfObj? uri))
            {
                return null;
            }

            uri = Resolve(uri);
            if (uri is not PdfString text || string.IsNullOrWhiteSpace(text.Value))
            {
                return null;
            }

            return text.Value.Trim();
        }

        private bool TryLinkRect(PdfDict annot, PageBox page, out double left, out double top, out double right, out double bottom)
        {
            left = 0;
            top = 0;
            right = 0;
            bottom = 0;

            if (!annot.Items.TryGetValue("Rect", out PdfObj? rect))
            {
                return false;
            }

            // Rect may itself be stored by reference, and one level is resolved.
            rect = Resolve(rect);
            if (rect is not PdfArray corners || corners.Items.Count < 4)
            {
                return false;
            }

            double x1 = NumberOf(corners.Items[0]);
            double y1 = NumberOf(corners.Items[1]);
            double x2 = NumberOf(corners.Items[2]);
            double y2 = NumberOf(corners.Items[3]);
            // Corners can come in any order, so Min and Max normalise them before the y axis is
            // flipped to a top-left origin. On a [0 0 612 792] page, Rect [72 700 200 720] gives
            // left 72, right 200, top 72 and bottom 92.
            left = Math.Min(x1, x2) - page.Left;
            right = Math.Max(x1, x2) - page.Left;
            top = page.TopEdge - Math.Max(y1, y2);
            bottom = page.TopEdge - Math.Min(y1, y2);
            // A rectangle of zero width or height is rejected.
            return right > left && bottom > top;
        }

        // ---------------------------------------------------------- objects

        private PdfObj Resolve(PdfObj value)
        {
            // Resolves a single level; a reference that loads to another reference is returned as
            // that reference.
            return value is PdfRefObj reference ? Load(reference.ObjectNumber) : value;
        }

        private PdfDict LoadDict(int objectNumber)
        {
            if (Load(objectNumber) is PdfDict dict)
            {
                return dict;
            }

            // Callers that reach a non-dictionary get InvalidDataException, which is the one
            // exception type the inner catch blocks handle.
            throw new InvalidDataException("PDF object " + objectNumber.ToString(CultureInfo.InvariantCulture) + " is not a dictionary.");
        }

        /// <summary>
        /// The cache is checked first, then object streams, then byte offsets. An object already
        /// expanded from a stream or loaded before is never parsed again.
        /// </summary>
        private PdfObj Load(int objectNumber)
        {
            if (_objects.TryGetValue(objectNumber, out PdfObj? cached))
            {
                return cached;
            }

            if (_compressed.TryGetValue(objectNumber, out (int Stream, int Index) location))
            {
                // The whole stream is expanded, and its member is then found in the cache by
                // number.
                ExpandObjectStream(location.Stream);
                if (_objects.TryGetValue(objectNumber, out cached))
                {
                    return cached;
                }

                throw new InvalidDataException("PDF object " + objectNumber.ToString(CultureInfo.InvariantCulture) + " is missing from its object stream.");
            }

            if (!_offsets.TryGetValue(objectNumber, out long offset))
            {
                throw new InvalidDataException("PDF object " + objectNumber.ToString(CultureInfo.InvariantCulture) + " has no offset.");
            }

            // Loading moves the shared cursor, so a caller in the middle of a read must save _pos
            // itself, as StreamLength does.
            _pos = (int)offset;
            ReadInt();
            ReadInt();
            ExpectKeyword("obj");
            // Exactly one value is read after "obj". For a stream that is its dictionary; the body
            // is not parsed here.
            PdfObj value = ReadValue();
            _objects[objectNumber] = value;
            return value;
        }

        private void ExpandObjectStream(int streamObject)
        {
            // Add fails for a stream already expanded, which ends the call at once.
            if (!_expandedStreams.Add(streamObject))
            {
                return;
            }

            if (!_offsets.TryGetValue(streamObject, out long offset))
            {
                throw new InvalidDataException("PDF object stream " + streamObject.ToString(CultureInfo.InvariantCulture) + " has no offset.");
            }

            // The stream's dictionary is read by hand here, not through Load, so that the cursor
            // ends right before the stream keyword.
            _pos = (int)offset;
            ReadInt();
            ReadInt();
            ExpectKeyword("obj");
            PdfDict dict = ReadDict();
            byte[] decoded = DecodeStream(dict, ReadStreamBytes(dict));
            // N is the number of members; First is where their values begin in the decoded bytes.
            int count = IntOf(dict, "N");
            int first = IntOf(dict, "First");
            List<(int Number, int Offset)> pairs = new(Math.Max(0, count));

            // Both the header pairs and the values are read from the decoded bytes, which
            // WithBytes swaps in as _data.
            WithBytes(decoded, () =>
            {
                _pos = 0;
                for (int i = 0; i < count; i++)
                {
                    // The header is N pairs of "object number, offset relative to First".
                    int number = ReadInt();
                    int relative = ReadInt();
                    pairs.Add((number, relative));
                }

                foreach ((int number, int relative) in pairs)
                {
                    // A member already in the cache keeps its cached value instead of being
                    // replaced.
                    if (!_objects.ContainsKey(number))
                    {
                        _pos = first + relative;
                        _objects[number] = ReadValue();
                    }
                }
            });
        }

        /// <summary>Runs the action against other bytes, restoring the file and the cursor afterwards.</summary>
        private void WithBytes(byte[] source, Action action)
        {
            // The file bytes and cursor are saved and restored in finally, so a throwing action
            // still leaves the parser on the file.
            byte[] savedData = _data;
            int savedPos = _pos;
            _data = source;
            try
            {
                action();
            }
            finally
            {
                _data = savedData;
                _pos = savedPos;
            }
        }

        // ---------------------------------------------------------- streams

        private byte[] ReadStreamBytes(PdfDict dict)
        {
            // The precondition is that the cursor sits just after the stream dictionary. The
            // length is resolved first, because an indirect Length loads another object.
            int length = StreamLength(dict);
            SkipWs();
            ExpectKeyword("stream");
            // After the stream keyword, a CR, an LF or a CR LF is skipped, and the body starts
            // right after it.
            if (_pos < _data.Length && _data[_pos] == '\r')
            {
                _pos++;
            }

            if (_pos < _data.Length && _data[_pos] == '\n')
            {
                _pos++;
            }

            // Writing the bound as a subtraction avoids overflowing _pos + length. A negative
            // length is refused.
            if (length < 0 || _pos > _data.Length - length)
            {
                throw new InvalidDataException("The PDF stream is truncated.");
            }

            byte[] bytes = new byte[length];
            Buffer.BlockCopy(_data, _pos, bytes, 0, length);
            // The cursor is left just past the body.
            _pos += length;
            return bytes;
        }

        private int StreamLength(PdfDict dict)
        {
            // A stream without Length cannot be sliced, because the body is not searched for
            // endstream.
            if (!dict.Items.TryGetValue("Length", out PdfObj? value))
            {
                throw new InvalidDataException("A PDF stream has no length.");
            }

            if (value is PdfRefObj reference)
            {
                // Loading the length object moves the cursor, which still
                // has to read the stream body that follows.
                int saved = _pos;
                value = Load(reference.ObjectNumber);
                _pos = saved;
            }

            if (value is PdfNumber number)
            {
                // The length is truncated to int.
                return (int)number.Value;
            }

            throw new InvalidDataException("A PDF stream length could not be read.");
        }

        private byte[] DecodeStream(PdfDict dict, byte[] raw)
        {
            byte[] data = raw;
            // Filters are applied in the order listed. Only Flate and ASCIIHex, in full or
            // abbreviated form, are handled, and any other filter throws.
            foreach (string filter in FilterNames(dict))
            {
                if (filter == "FlateDecode" || filter == "Fl")
                {
                    data = Inflate(data);
                }
                else if (filter == "ASCIIHexDecode" || filter == "AHx")
                {
                    data = DecodeAsciiHex(data);
                }
                else
                {
                    throw new InvalidDataException("PDF stream filter " + filter + " is not supported.");
                }
            }

            // The predictor, if any, is undone after all the filters have run.
            PdfDict? parms = PredictorParms(dict);
            if (parms == null)
            {
                return data;
            }

            int predictor = IntOf(parms, "Predictor");
            // Predictor 1 or none means the filtered bytes are final.
            if (predictor <= 1)
            {
                return data;
            }

            // When Columns is absent, the sum of the W widths is used, which fits cross-reference
            // streams: W [1 2 1] gives 4 columns.
            int columns = IntOf(parms, "Columns");
            if (columns <= 1)
            {
                int total = 0;
                foreach (int width in IntArray(dict, "W"))
                {
                    total += width;
                }

                columns = total > 1 ? total : 1;
            }

            int colors = IntOf(parms, "Colors");
            if (colors <= 0)
            {
                colors = 1;
            }

            int bits = IntOf(parms, "BitsPerComponent");
            if (bits <= 0)
            {
                bits = 8;
            }

            // Bytes per pixel: the default 1 colour at 8 bits gives 1, and at least 1 is always
            // used.
            int samples = Math.Max(1, colors * bits / 8);
            // Values of 10 and up mean PNG predictors, where the filter is chosen per row. A value
            // of 2 means TIFF differencing, and any other value leaves the data unchanged.
            if (predictor >= 10)
            {
                return UnpredictPng(data, columns, samples);
            }

            if (predictor == 2)
            {
                return UnpredictTiff(data, columns, samples);
            }

            return data;
        }

        private List<string> FilterNames(PdfDict dict)
        {
            List<string> names = new();
            // The filter list is read from Filter, or from F when Filter is absent.
            if (!dict.Items.TryGetValue("Filter", out PdfObj? value) && !dict.Items.TryGetValue("F", out value))
            {
                return names;
            }

            if (value is PdfRefObj reference)
            {
                value = Load(reference.ObjectNumber);
            }

            if (value is PdfName name)
            {
                names.Add(name.Value);
            }
            else if (value is PdfArray array)
            {
                foreach (PdfObj entry in array.Items)
                {
                    // Array entries may be references, and entries that are not names are ignored.
                    PdfObj resolved = entry is PdfRefObj entryRef ? Load(entryRef.ObjectNumber) : entry;
                    if (resolved is PdfName entryName)
                    {
                        names.Add(entryName.Value);
                    }
                }
            }

            return names;
        }

        private PdfDict? PredictorParms(PdfDict dict)
        {
            // Parameters come from DecodeParms, or from DP when it is absent.
            if (!dict.Items.TryGetValue("DecodeParms", out PdfObj? value) && !dict.Items.TryGetValue("DP", out value))
            {
                return null;
            }

            if (value is PdfRefObj reference)
            {
                value = Load(reference.ObjectNumber);
            }

            if (value is PdfDict parms)
            {
                return parms;
            }

            if (value is PdfArray array)
            {
                foreach (PdfObj entry in array.Items)
                {
                    PdfObj resolved = entry is PdfRefObj entryRef ? Load(entryRef.ObjectNumber) : entry;
                    // In an array, the first parameter dictionary with a real predictor is used,
                    // whatever its position relative to its filter.
                    if (resolved is PdfDict entryParms && IntOf(entryParms, "Predictor") > 1)
                    {
                        return entryParms;
                    }
                }
            }

            return null;
        }

        private static byte[] Inflate(byte[] data)
        {
            try
            {
                // The zlib wrapper is tried first. If its header or checksum is rejected, the same
                // bytes are inflated again as raw deflate.
                return InflateWith(data, true);
            }
            catch (InvalidDataException)
            {
                return InflateWith(data, false);
            }
        }

        /// <summary>
        /// Each attempt builds its own input stream, so the retry starts at byte 0.
        /// </summary>
        private static byte[] InflateWith(byte[] data, bool zlib)
        {
            using MemoryStream input = new(data);
            using Stream inflater = zlib
                ? new ZLibStream(input, CompressionMode.Decompress)
                : new DeflateStream(input, CompressionMode.Decompress);
            using MemoryStream output = new();
            inflater.CopyTo(output);
            return output.ToArray();
        }

        private static byte[] DecodeAsciiHex(byte[] data)
        {
            StringBuilder digits = new(data.Length);
            foreach (byte value in data)
            {
                // The '>' marker ends the data, and everything after it is ignored.
                if (value == '>')
                {
                    break;
                }

                if (!char.IsWhiteSpace((char)value))
                {
                    digits.Append((char)value);
                }
            }

            // An odd count is padded with '0', so the digits "ABC" give the bytes AB and C0.
            if (digits.Length % 2 == 1)
            {
                digits.Append('0');
            }

            byte[] output = new byte[digits.Length / 2];
            for (int i = 0; i < output.Length; i++)
            {
                // A non-hex character makes Convert.ToByte throw FormatException, which is not
                // InvalidDataException.
                output[i] = Convert.ToByte(digits.ToString(i * 2, 2), 16);
            }

            return output;
        }

        private static byte[] UnpredictPng(byte[] data, int columns, int samples)
        {
            if (columns <= 0)
            {
                return data;
            }

            // Each row is a filter-type byte followed by columns data bytes.
            int rowLength = columns + 1;
            if (rowLength <= 1 || data.Length < rowLength)
            {
                return data;
            }

            // A partial last row is dropped: with 4 columns, 15 bytes make 3 rows and 12 output
            // bytes.
            int rows = data.Length / rowLength;
            byte[] output = new byte[rows * columns];
            // The row above the first one counts as all zeros.
            byte[] previous = new byte[columns];
            for (int row = 0; row < rows; row++)
            {
                int filter = data[row * rowLength];
                int source = row * rowLength + 1;
                int target = row * columns;
                for (int i = 0; i < columns; i++)
                {
                    // Left and upper-left lie samples bytes back in the already decoded output;
                    // before that they count as 0.
                    byte left = i >= samples ? output[target + i - samples] : (byte)0;
                    byte up = previous[i];
                    byte upLeft = i >= samples ? previous[i - samples] : (byte)0;
                    byte raw = data[source + i];
                    // Types 1 to 4 add the left byte, the byte above, their average, or the Paeth
                    // guess. Byte casts wrap modulo 256, and an unknown type copies the raw byte.
                    output[target + i] = filter switch
                    {
                        1 => (byte)(raw + left),
                        2 => (byte)(raw + up),
                        3 => (byte)(raw + (left + up) / 2),
                        4 => (byte)(raw + Paeth(left, up, upLeft)),
                        _ => raw,
                    };
                }

                // The decoded row becomes "up" for the next row.
                Buffer.BlockCopy(output, target, previous, 0, columns);
            }

            return output;
        }

        private static byte[] UnpredictTiff(byte[] data, int columns, int samples)
        {
            if (columns <= 0 || data.Length < columns)
            {
                return data;
            }

            // Each row adds to every byte the decoded byte samples before it, working on a copy.
            byte[] output = (byte[])data.Clone();
            int rows = output.Length / columns;
            for (int row = 0; row < rows; row++)
            {
                int start = row * columns;
                for (int i = samples; i < columns; i++)
                {
                    output[start + i] = (byte)(output[start + i] + output[start + i - samples]);
                }
            }

            return output;
        }

        /// <summary>
        /// Chooses whichever neighbour is closest to left + up - upLeft, with ties going to left,
        /// then up. Left 10, up 20 and upLeft 15 give an estimate of 15 and distances 5, 5 and 0,
        /// so upLeft is chosen.
        /// </summary>
        private static byte Paeth(byte left, byte up, byte upLeft)
        {
            int estimate = left + up - upLeft;
            int toLeft = Math.Abs(estimate - left);
            int toUp = Math.Abs(estimate - up);
            int toUpLeft = Math.Abs(estimate - upLeft);
            if (toLeft <= toUp && toLeft <= toUpLeft)
            {
                return left;
            }

            if (toUp <= toUpLeft)
            {
                return up;
            }

            return upLeft;
        }

        // ----------------------------------------------------------- values

        private PdfObj ReadValue()
        {
            SkipWs();
            if (_pos >= _data.Length)
            {
                throw new InvalidDataException("The PDF ended inside a value.");
            }

            // The first non-blank byte decides the kind of value.
            byte first = _data[_pos];
            if (first == '<')
            {
                // The two bytes "<<" open a dictionary, while a single '<' opens a hex string.
                if (_pos + 1 < _data.Length && _data[_pos + 1] == '<')
                {
                    return ReadDict();
                }

                return ReadHexString();
            }

            if (first == '(')
            {
                return ReadLiteralString();
            }

            if (first == '[')
            {
                return ReadArray();
            }

            if (first == '/')
            {
                return new PdfName(ReadName());
            }

            // A number may be the start of an "N G R" reference, which ReadNumberOrReference
            // decides.
            if (first == '+' || first == '-' || first == '.' || (first >= '0' && first <= '9'))
            {
                return ReadNumberOrReference();
            }

            // MatchesKeyword only peeks, so ExpectKeyword is needed to move past the word.
            if (MatchesKeyword("null"))
            {
                ExpectKeyword("null");
                return PdfNull.Instance;
            }

            if (MatchesKeyword("true") || MatchesKeyword("false"))
            {
                // Booleans are consumed and yield the same PdfNull value as null.
                ExpectKeyword(MatchesKeyword("true") ? "true" : "false");
                return PdfNull.Instance;
            }

            // Any other byte, such as a bare keyword like stream or endobj, ends the read with an
            // exception.
            throw new InvalidDataException("The PDF value could not be read.");
        }

        private PdfDict ReadDict()
        {
            ExpectBytes("<<");
            // Keys are compared ordinally, and a repeated key keeps the last value.
            Dictionary<string, PdfObj> items = new(StringComparer.Ordinal);
            while (true)
            {
                SkipWs();
                if (_pos + 1 < _data.Length && _data[_pos] == '>' && _data[_pos + 1] == '>')
                {
                    _pos += 2;
                    return new PdfDict(items);
                }

                // Anything other than a name in key position throws, and so does data that ends
                // before ">>".
                string key = ReadName();
                items[key] = ReadValue();
            }
        }

        private PdfArray ReadArray()
        {
            ExpectBytes("[");
            List<PdfObj> items = new();
            while (true)
            {
                SkipWs();
                if (_pos < _data.Length && _data[_pos] == ']')
                {
                    _pos++;
                    return new PdfArray(items);
                }

                // ReadValue throws at end of data, so an unclosed array fails rather than looping.
                items.Add(ReadValue());
            }
        }

        private PdfObj ReadNumberOrReference()
        {
            // For "12 0 R" the reference points to object 12 and the generation is dropped. For
            // "[1 2 3]" the probe finds no R after "1 2" and rewinds, so three numbers result.
            double number = ReadNumber();
            int afterNumber = _pos;
            SkipWs();
            if (_pos < _data.Length)
            {
                byte next = _data[_pos];
                if (next == '+' || next == '-' || next == '.' || (next >= '0' && next <= '9'))
                {
                    ReadNumber();
                    SkipWs();
                    if (MatchesKeyword("R"))
                    {
                        ExpectKeyword("R");
                        return new PdfRefObj((int)number);
                    }
                }
            }

            // The cursor goes back to just after the first number, leaving the second number to be
            // read as a value of its own.
            _pos = afterNumber;
            return new PdfNumber(number);
        }

        private string ReadName()
        {
            SkipWs();
            if (_pos >= _data.Length || _data[_pos] != '/')
            {
                throw new InvalidDataException("A PDF name is missing.");
            }

            // The slash is not part of the stored name.
            _pos++;
            StringBuilder name = new();
            while (_pos < _data.Length && !IsDelimiter(_data[_pos]))
            {
                byte value = _data[_pos++];
                // "#xx" is a hex-coded byte, so "/A#20B" reads as "A B". A '#' among the last two
                // bytes of data is kept as is.
                if (value == '#' && _pos + 1 < _data.Length)
                {
                    name.Append((char)Convert.ToInt32(Encoding.ASCII.GetString(_data, _pos, 2), 16));
                    _pos += 2;
                }
                else
                {
                    name.Append((char)value);
                }
            }

            return name.ToString();
        }

        private PdfString ReadHexString()
        {
            ExpectBytes("<");
            StringBuilder digits = new();
            // Whitespace between the hex digits is ignored, as in DecodeAsciiHex.
            while (_pos < _data.Length && _data[_pos] != '>')
            {
                byte value = _data[_pos++];
                if (!char.IsWhiteSpace((char)value))
                {
                    digits.Append((char)value);
                }
            }

            if (_pos >= _data.Length || _data[_pos] != '>')
            {
                throw new InvalidDataException("A PDF hex string is not closed.");
            }

            _pos++;
            if (digits.Length % 2 == 1)
            {
                digits.Append('0');
            }

            int length = digits.Length / 2;
            byte[] bytes = new byte[length];
            for (int i = 0; i < length; i++)
            {
                bytes[i] = Convert.ToByte(digits.ToString(i * 2, 2), 16);
            }

            string text;
            // A leading FE FF means UTF-16 big-endian and FF FE means little-endian, with the mark
            // itself dropped; anything else is Latin-1. So <FEFF0041> reads as "A".
            if (length >= 2 && bytes[0] == 0xFE && bytes[1] == 0xFF)
            {
                text = Encoding.BigEndianUnicode.GetString(bytes, 2, length - 2);
            }
            else if (length >= 2 && bytes[0] == 0xFF && bytes[1] == 0xFE)
            {
                text = Encoding.Unicode.GetString(bytes, 2, length - 2);
            }
            else
            {
                text = Encoding.Latin1.GetString(bytes);
            }

            return new PdfString(text);
        }

        private PdfString ReadLiteralString()
        {
            ExpectBytes("(");
            List<byte> bytes = new();
            // Unescaped parentheses must balance, and only the ')' that brings the depth to 0 ends
            // the string.
            int depth = 1;
            while (_pos < _data.Length && depth > 0)
            {
                byte value = _data[_pos++];
                if (value == '\\')
                {
                    if (_pos >= _data.Length)
                    {
                        break;
                    }

                    byte escaped = _data[_pos++];
                    switch (escaped)
                    {
                        // A backslash before a line end is a line continuation and adds nothing;
                        // CR LF is handled the same way below.
                        case (byte)'\n':
                            break;
                        case (byte)'n':
                            bytes.Add((byte)'\n');
                            break;
                        case (byte)'r':
                            bytes.Add((byte)'\r');
                            break;
                        case (byte)'t':
                            bytes.Add((byte)'\t');
                            break;
                        case (byte)'b':
                            bytes.Add((byte)'\b');
                            break;
                        case (byte)'f':
                            bytes.Add((byte)'\f');
                            break;
                        case (byte)'(':
                        case (byte)')':
                        case (byte)'\\':
                            bytes.Add(escaped);
                            break;
                        case (byte)'\r':
                            if (_pos < _data.Length && _data[_pos] == '\n')
                            {
                                _pos++;
                            }

                            break;
                        default:
                            // Up to three octal digits make one byte, so \101 gives 65.
                            if (escaped >= '0' && escaped <= '7')
                            {
                                int octal = escaped - '0';
                                int extra = 0;
                                while (extra < 2 && _pos < _data.Length && _data[_pos] >= '0' && _data[_pos] <= '7')
                                {
                                    octal = octal * 8 + (_data[_pos++] - '0');
                                    extra++;
                                }

                                bytes.Add((byte)octal);
                            }
                            else
                            {
                                // For an unknown escape the backslash is dropped and the character
                                // kept.
                                bytes.Add(escaped);
                            }

                            break;
                    }

                    continue;
                }

                if (value == '(')
                {
                    depth++;
                    bytes.Add(value);
                }
                else if (value == ')')
                {
                    // The closing parenthesis at depth 0 is not part of the text.
                    depth--;
                    if (depth > 0)
                    {
                        bytes.Add(value);
                    }
                }
                else
                {
                    bytes.Add(value);
                }
            }

            byte[] raw = bytes.ToArray();
            // A FE FF mark means UTF-16 big-endian; without one the bytes are read as Latin-1.
            if (raw.Length >= 2 && raw[0] == 0xFE && raw[1] == 0xFF)
            {
                return new PdfString(Encoding.BigEndianUnicode.GetString(raw, 2, raw.Length - 2));
            }

            return new PdfString(Encoding.Latin1.GetString(raw));
        }

        private double ReadNumber()
        {
            SkipWs();
            int start = _pos;
            // Accepts an optional sign, then digits and dots, so "-.5" gives -0.5. An empty or
            // malformed run fails to parse and throws InvalidDataException.
            if (_pos < _data.Length && (_data[_pos] == '+' || _data[_pos] == '-'))
            {
                _pos++;
            }

            while (_pos < _data.Length && ((_data[_pos] >= '0' && _data[_pos] <= '9') || _data[_pos] == '.'))
            {
                _pos++;
            }

            string text = Encoding.ASCII.GetString(_data, start, _pos - start);
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
            {
                throw new InvalidDataException("A PDF number could not be read.");
            }

            return value;
        }

        private int ReadInt()
        {
            // The cast truncates toward zero, so 3.9 reads as 3.
            return (int)ReadNumber();
        }

        // ----------------------------------------------------------- lexing

        private void ExpectKeyword(string keyword)
        {
            if (!MatchesKeyword(keyword))
            {
                throw new InvalidDataException("Expected PDF keyword " + keyword + ".");
            }

            // MatchesKeyword has already skipped any whitespace, so this only moves past the word
            // itself.
            _pos += keyword.Length;
        }

        private bool MatchesKeyword(string keyword)
        {
            // Whitespace is consumed even when the match fails. The keyword must end at a
            // delimiter, so "xrefs" does not match "xref", while "trailer<<" matches "trailer".
            SkipWs();
            if (_pos + keyword.Length > _data.Length)
            {
                return false;
            }

            for (int i = 0; i < keyword.Length; i++)
            {
                if (_data[_pos + i] != (byte)keyword[i])
                {
                    return false;
                }
            }

            int end = _pos + keyword.Length;
            return end >= _data.Length || IsDelimiter(_data[end]);
        }

        private void ExpectBytes(string text)
        {
            // No delimiter is required after the bytes, which suits punctuation such as "<<" and
            // "[".
            SkipWs();
            for (int i = 0; i < text.Length; i++)
            {
                if (_pos >= _data.Length || _data[_pos] != (byte)text[i])
                {
                    throw new InvalidDataException("Expected " + text + " in the PDF.");
                }

                _pos++;
            }
        }

        private void SkipWs()
        {
            while (_pos < _data.Length)
            {
                byte value = _data[_pos];
                if (IsSpace(value))
                {
                    _pos++;
                }
                else if (value == '%')
                {
                    // A comment runs from % to the end of the line and is skipped like whitespace.
                    while (_pos < _data.Length && _data[_pos] != '\n' && _data[_pos] != '\r')
                    {
                        _pos++;
                    }
                }
                else
                {
                    return;
                }
            }
        }

        private void SkipEol()
        {
            // Skips one line end only: CR, LF or CR LF.
            if (_pos < _data.Length && _data[_pos] == '\r')
            {
                _pos++;
            }

            if (_pos < _data.Length && _data[_pos] == '\n')
            {
                _pos++;
            }
        }

        private long ParseOffset(int entry)
        {
            // The offset is read as ten decimal digits from the start of the entry, so
            // "0000012345" gives 12345.
            long offset = 0;
            for (int i = 0; i < 10; i++)
            {
                offset = offset * 10 + (_data[entry + i] - '0');
            }

            return offset;
        }

        private static bool IsSpace(byte value)
        {
            // These are the PDF whitespace bytes: NUL, tab, LF, form feed, CR and space.
            return value is 0 or 9 or 10 or 12 or 13 or 32;
        }

        private static bool IsDelimiter(byte value)
        {
            // Whitespace, plus the bytes that can start or end a token; these end names and
            // keywords.
            return IsSpace(value)
                || value == '%' || value == '(' || value == ')' || value == '/'
                || value == '<' || value == '>' || value == '[' || value == ']'
                || value == '{' || value == '}';
        }

        // ---------------------------------------------------------- helpers

        private static string? NameOf(PdfDict dict, string key)
        {
            // None of these helpers resolve references. A value stored indirectly reads as null or
            // 0, and RefOf reads any direct value as 0.
            return dict.Items.TryGetValue(key, out PdfObj? value) && value is PdfName name ? name.Value : null;
        }

        private static int[] IntArray(PdfDict dict, string key)
        {
            if (!dict.Items.TryGetValue(key, out PdfObj? value) || value is not PdfArray array)
            {
                return Array.Empty<int>();
            }

            int[] result = new int[array.Items.Count];
            for (int i = 0; i < array.Items.Count; i++)
            {
                // Entries that are not numbers become 0, and values are truncated to int.
                result[i] = array.Items[i] is PdfNumber number ? (int)number.Value : 0;
            }

            return result;
        }

        private static int IntOf(PdfDict dict, string key)
        {
            return dict.Items.TryGetValue(key, out PdfObj? value) && value is PdfNumber number ? (int)number.Value : 0;
        }

        private static int RefOf(PdfDict dict, string key)
        {
            return dict.Items.TryGetValue(key, out PdfObj? value) && value is PdfRefObj reference ? reference.ObjectNumber : 0;
        }

        private static string? StringOf(PdfDict dict, string key)
        {
            return dict.Items.TryGetValue(key, out PdfObj? value) && value is PdfString text ? text.Value : null;
        }

        private static double NumberOf(PdfObj value)
        {
            return value is PdfNumber number ? number.Value : 0;
        }

        private static double NumberOr(PdfArray array, int index, double fallback)
        {
            return NullableNumber(array, index) ?? fallback;
        }

        private static double? NullableNumber(PdfArray array, int index)
        {
            // An index past the end, an explicit null or a non-number all give null.
            if (index >= array.Items.Count || array.Items[index] is PdfNull)
            {
                return null;
            }

            return array.Items[index] is PdfNumber number ? number.Value : null;
        }

        /// <summary>
        /// The parsed value kinds. Stream bodies have no kind here and are read only through
        /// ReadStreamBytes.
        /// </summary>
        private abstract record PdfObj;

        private sealed record PdfNull : PdfObj
        {
            public static readonly PdfNull Instance = new();
        }

        private sealed record PdfName(string Value) : PdfObj;

        private sealed record PdfString(string Value) : PdfObj;

        private sealed record PdfNumber(double Value) : PdfObj;

        private sealed record PdfRefObj(int ObjectNumber) : PdfObj;

        private sealed record PdfArray(List<PdfObj> Items) : PdfObj;

        private sealed record PdfDict(Dictionary<string, PdfObj> Items) : PdfObj;

        /// <summary>
        /// Keeps a leaf page's box together with its dictionary, so its links can be read after the
        /// tree has been walked.
        /// </summary>
        private readonly record struct PageNode(PageBox Page, PdfDict Dict);

        /// <summary>
        /// PageNumber stays 0 for boxes read by MediaBox; only the leaf boxes built in WalkPages
        /// carry a 1-based number.
        /// </summary>
        private sealed record PageBox(double Left, double Bottom, double Right, double TopEdge, int PageNumber = 0);
    }
}
