/*
 * Lays out paper sign-in sheets for a meeting and turns scans of them back into a roll with quorum
 * totals. Place sorts members, sizes the run with Counts and fills slots through AddSlot, and
 * gives each side a checksummed code from SideCode that Stamp later rebuilds with a layout id. To
 * read a scan, AlignSheet finds the three corner marks and the orientation, MappedBox and
 * MappedCodeBox project point positions onto that aligned image, and CountDark with ReadMark
 * grades each box. ReadSides matches a page's header text to a printed side through TryMatch and
 * FindSide and emits hits, which Combine or Merge fold into one row per person before Totals and
 * PdfPlan summarise them. The point constants below are shared by the print geometry and the scan
 * geometry, so they must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace PrineZo
{
    public static class ClerkRollRules
    {
        /// <summary>
        /// The slot arithmetic in AddSlot and SlotKey assumes RowsPerSide equals RowsPerColumn
        /// times ColumnsPerSide (31 × 2 = 62), so change these together.
        /// </summary>
        public const int RowsPerColumn = 31;
        /// <summary>
        /// Besides columns on a side, this value also serves as sides per sheet: Counts divides
        /// sides by it to get pages, and Place treats even side indexes as fronts.
        /// </summary>
        public const int ColumnsPerSide = 2;
        public const int RowsPerSide = 62;
        public const int DefaultWriteInLines = 8;
        /// <summary>
        /// Page size in points. Box and HeaderBandHeight scale point positions to pixels by image
        /// width over 612 and image height over 792.
        /// </summary>
        public const int PageWidthPt = 612;
        public const int PageHeightPt = 792;
        public const int MarginPt = 36;
        /// <summary>
        /// MarginPt plus HeaderPt gives the 108 pt where the first slot row starts in Box,
        /// MappedBox and HeaderBandHeight.
        /// </summary>
        public const int HeaderPt = 72;
        public const int RowHeightPt = 21;
        public const int InitialsWidthPt = 43;
        public const int InitialsHeightPt = 16;
        /// <summary>
        /// TryCornerCenters requires the top-right and bottom-left marks to be at least
        /// CornerInsetPt/CornerMarkPt (14/10) times longer on their long side, so this pair of
        /// values also sets that shape test.
        /// </summary>
        public const int CornerInsetPt = 14;
        /// <summary>
        /// ReadNumber multiplies by this value for each digit, so it also acts as the decimal base
        /// when sheet codes are parsed. Changing it changes how codes are read.
        /// </summary>
        public const int CornerMarkPt = 10;
        public const int WideMarkPt = 18;
        public const int TallMarkPt = 18;
        /// <summary>
        /// The code strip runs from 86 to 102 pt, inside the 108 pt header band that
        /// HeaderBandHeight measures.
        /// </summary>
        public const int CodeBoxXPt = 36;
        public const int CodeBoxYPt = 86;
        public const int CodeBoxWidthPt = 280;
        public const int CodeBoxHeightPt = 16;
        public const int ColumnGapPt = 12;
        public const int NameLineWidthPt = 220;
        /// <summary>
        /// Grades returned by ReadMark, and the values ReadSides expects in PageRead.Marks.
        /// </summary>
        public const int MarkEmpty = 0;
        public const int MarkNeedsLook = 1;
        public const int MarkPresent = 2;
        public const int ScanSourcePhone = 0;
        public const int ScanSourceFile = 1;
        public const int ScanRead = 0;
        public const int ScanWaiting = 1;
        public const int ScanSkipped = 2;
        public const int ScanUnread = 3;
        /// <summary>
        /// Expected mark centres in points: 19 = 14 + 10/2 for the top-left square, 589 = 612 − 14
        /// − 18/2 for the x of the wide top-right mark, and 777 = 792 − 14 − 18/2 for the y of the
        /// tall bottom-left mark. AlignSheet derives scale from the gaps of 570 and 758 pt between
        /// them.
        /// </summary>
        const double SquareCenterPt = 19d;
        const double WideCenterXPt = 589d;
        const double TallCenterYPt = 777d;

        /// <summary>
        /// Prefers the preferred given name over the first name and joins the parts as "family,
        /// given". If either part is blank after trimming, only the other is returned, and if both
        /// are blank the result is an empty string. Example: last L, first F and preferred P give
        /// "L, P"; with P blank the result is "L, F".
        /// </summary>
        public static string DisplayName(string last, string first, string preferred)
        {
            var family = (last ?? string.Empty).Trim();
            var given = (preferred ?? string.Empty).Trim();
            if (given.Length == 0) given = (first ?? string.Empty).Trim();
            if (family.Length == 0) return given;
            if (given.Length == 0) return family;
            return family + ", " + given;
        }

        /// <summary>
        /// Drops nulls and entries without a positive PersonId. It then orders by trimmed family
        /// name, ignoring case, and breaks ties with the full display name, so members who share a
        /// surname are ordered by their given or preferred name.
        /// </summary>
        public static List<SignInPerson> SortMembers(IEnumerable<SignInPerson> people)
        {
            var ordered = new List<SignInPerson>();
            if (people == null) return ordered;
            foreach (var person in people) if (person != null && person.PersonId > 0) ordered.Add(person);
            ordered.Sort((left, right) =>
            {
                var family = string.Compare(left.Last?.Trim(), right.Last?.Trim(), StringComparison.OrdinalIgnoreCase);
                if (family != 0) return family;
                return string.Compare(DisplayName(left.Last, left.First, left.Preferred), DisplayName(right.Last, right.First, right.Preferred), StringComparison.OrdinalIgnoreCase);
            });
            return ordered;
        }

        /// <summary>
        /// Rows are members plus write-in lines, never fewer than one, so an empty roll still
        /// prints one side. Sides and pages both round up. Example: 100 members + 8 lines = 108
        /// rows, (108 + 61) / 62 = 2 sides, (2 + 1) / 2 = 1 page. With 130 members, 138 rows give 3
        /// sides and 2 pages.
        /// </summary>
        public static (int Sides, int Pages) Counts(int memberCount, int writeInLines)
        {
            var rows = Math.Max(0, memberCount) + Math.Max(0, writeInLines);
            if (rows < 1) rows = 1;
            var sides = (rows + RowsPerSide - 1) / RowsPerSide;
            var pages = (sides + ColumnsPerSide - 1) / ColumnsPerSide;
            return (sides, pages);
        }

        /// <summary>
        /// Members fill slots first in sorted order, and blank write-in lines continue the same
        /// running slot count, so write-ins always follow the last member. Counts receives the
        /// clamped write-in count, so every slot index lands on a side that exists.
        /// </summary>
        public static List<SignInSide> Place(IEnumerable<SignInPerson> people, int meetingId, int writeInLines)
        {
            var ordered = SortMembers(people);
            var extra = writeInLines < 0 ? 0 : writeInLines;
            var (sides, pages) = Counts(ordered.Count, extra);
            var result = new List<SignInSide>();
            for (var index = 0; index < sides; index++)
            {
                // Side indexes alternate front and back: 0 is page 1 front, 1 is page 1 back and 2
                // is page 2 front. Each code is built with layout 0 until Stamp replaces it.
                var pageNumber = (index / ColumnsPerSide) + 1;
                var front = index % ColumnsPerSide == 0;
                result.Add(new SignInSide
                {
                    SideIndex = index,
                    PageNumber = pageNumber,
                    PageCount = pages,
                    Front = front,
                    // Layout identity is added by the print/verification layer.
                    Mark = SideCode(0, meetingId, pageNumber, front)
                });
            }
            var slot = 0;
            foreach (var member in ordered)
            {
                AddSlot(result, slot, member.PersonId, DisplayName(member.Last, member.First, member.Preferred), member.Voting, false);
                slot++;
            }
            for (var line = 0; line < extra; line++)
            {
                AddSlot(result, slot, 0, string.Empty, false, true);
                slot++;
            }
            return result;
        }

        /// <summary>
        /// Produces "SW|" + body + "|C" + two hex digits, clamping negative ids to 0 and pages
        /// below 1 to 1. For layout 0, meeting 12, page 1 front, the body is "L0M12P1SF". Its
        /// character codes sum to 582, and 582 mod 256 = 70 = 0x46, giving "SW|L0M12P1SF|C46".
        /// </summary>
        public static string SideCode(int layoutId, int meetingId, int pageNumber, bool front)
        {
            var layout = layoutId < 0 ? 0 : layoutId;
            var meeting = meetingId < 0 ? 0 : meetingId;
            var page = pageNumber < 1 ? 1 : pageNumber;
            var body = "L" + layout.ToString(CultureInfo.InvariantCulture)
                + "M" + meeting.ToString(CultureInfo.InvariantCulture)
                + "P" + page.ToString(CultureInfo.InvariantCulture)
                + "S" + (front ? "F" : "B");
            return "SW|" + body + "|C" + CodeCheck(body);
        }

        /// <summary>
        /// Mutates each side in place, setting LayoutId and rebuilding Mark so the printed code
        /// carries the layout id. Call it after Place once the layout id is known. FindSide treats
        /// a layout id of 0 or less as matching any layout.
        /// </summary>
        public static void Stamp(IList<SignInSide> sides, int layoutId, int meetingId)
        {
            if (sides == null) return;
            foreach (var side in sides)
            {
                side.LayoutId = layoutId;
                side.Mark = SideCode(layoutId, meetingId, side.PageNumber, side.Front);
            }
        }

        /// <summary>
        /// Normalises the scanned header text, parses and checksum-checks the code, and accepts it
        /// only for meetingId. A valid code for another meeting returns false with differentMeeting
        /// set and layoutId filled, while pageNumber and front keep their defaults. Unreadable text
        /// returns false with all outputs at their defaults.
        /// </summary>
        public static bool TryMatch(string text, int meetingId, out int layoutId, out int pageNumber, out bool front, out bool differentMeeting)
        {
            layoutId = 0;
            pageNumber = 0;
            front = true;
            differentMeeting = false;
            var compact = CompactCode(text);
            if (!TryReadCode(compact, out var foundLayout, out var code, out var page, out var isFront)) return false;
            layoutId = foundLayout;
            if (code != meetingId)
            {
                differentMeeting = true;
                return false;
            }
            pageNumber = page;
            front = isFront;
            return true;
        }

        public static bool MayVoteListed(bool categoriesRead, bool activeChurchMember, bool prospect, bool unconfirmed, DateTime? birth, int? minimumAge, DateTime onDate)
        {
            // A listed voter has no independent read of the categories here,
            // so missing evidence must withhold the vote.
            if (!categoriesRead) return false;
            return MayVote(activeChurchMember, prospect, unconfirmed, birth, minimumAge, onDate);
        }

        public static IReadOnlyList<string> UnscannedCopyProblems(int copiesPrinted, int sidesScanned)
        {
            return Array.Empty<string>();
        }

        /// <summary>
        /// Maps a slot to pixels by plain proportional scaling, with no rotation or corner-mark
        /// correction; MappedBox does that. Columns clamp to 0..1 and negative rows to 0; 264 pt
        /// columns plus the 12 pt gap fill the 540 pt between margins. Example: column 1, row 30 on
        /// a 1224 × 1584 image gives points (312, 738), pixels (624, 1476) and a box of 86 × 32.
        /// </summary>
        public static SlotBox Box(int column, int row, int imageWidth, int imageHeight)
        {
            var width = imageWidth < 1 ? 1 : imageWidth;
            var height = imageHeight < 1 ? 1 : imageHeight;
            var side = column < 0 ? 0 : column;
            if (side > ColumnsPerSide - 1) side = ColumnsPerSide - 1;
            var rowIndex = row < 0 ? 0 : row;
            const int columnWidth = 264;
            var xPoints = MarginPt + (side * (columnWidth + ColumnGapPt));
            var yPoints = 108 + (rowIndex * RowHeightPt);
            var x = width * xPoints / PageWidthPt;
            var y = height * yPoints / PageHeightPt;
            var boxWidth = Math.Max(1, width * InitialsWidthPt / PageWidthPt);
            var boxHeight = Math.Max(1, height * InitialsHeightPt / PageHeightPt);
            return new SlotBox(x, y, boxWidth, boxHeight);
        }

        /// <summary>
        /// Pixel height of the top 108 pt (margin plus header), clamped to between 1 and the image
        /// height. A 1584 px image gives 1584 × 108 / 792 = 216.
        /// </summary>
        public static int HeaderBandHeight(int imageHeight)
        {
            var height = imageHeight < 1 ? 1 : imageHeight;
            return Math.Max(1, Math.Min(height, height * 108 / PageHeightPt));
        }

        /// <summary>
        /// Grades by dark fraction: at most 1% is empty, below 8% needs a look, and 8% or more is
        /// present. An empty sample needs a look rather than counting as blank. Example: 30 dark of
        /// 600 is 5%, so the result is MarkNeedsLook.
        /// </summary>
        public static int ReadMark(int darkPixels, int samplePixels)
        {
            if (samplePixels <= 0) return MarkNeedsLook;
            if (darkPixels < 0) darkPixels = 0;
            var fraction = (double)darkPixels / samplePixels;
            if (fraction <= 0.010) return MarkEmpty;
            if (fraction < 0.08) return MarkNeedsLook;
            return MarkPresent;
        }
        /// <summary>
        /// Counts set flags in a row-major mask with rows stride long, inside the box shrunk by
        /// inset on every side. An inset of half the box or more leaves no area and returns 0. Flat
        /// indexes outside the array count as not dark.
        /// </summary>
        public static int CountDark(bool[] dark, int stride, SlotBox box, int inset)
        {
            if (dark == null || stride < 1 || box.Width < 1 || box.Height < 1) return 0;
            var margin = inset < 0 ? 0 : inset;
            var left = box.X + margin;
            var top = box.Y + margin;
            var right = box.X + box.Width - margin;
            var bottom = box.Y + box.Height - margin;
            var count = 0;
            for (var y = top; y < bottom; y++)
            {
                var row = y * stride;
                for (var x = left; x < right; x++)
                {
                    var index = row + x;
                    if (index >= 0 && index < dark.Length && dark[index]) count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Requires an active member who is neither a prospect nor unconfirmed. With no positive
        /// minimum age, that is enough; with one, a missing birth date refuses the vote.
        /// </summary>
        public static bool MayVote(bool activeChurchMember, bool prospect, bool unconfirmed, DateTime? birth, int? minimumAge, DateTime onDate)
        {
            if (!activeChurchMember || prospect || unconfirmed) return false;
            if (minimumAge == null || minimumAge <= 0) return true;
            if (birth == null) return false;
            // Age is the year difference, less one if the birthday has not yet come by onDate.
            // Someone whose 18th birthday falls the day after onDate therefore counts as 17.
            var age = onDate.Year - birth.Value.Year;
            if (birth.Value.Date > onDate.Date.AddYears(-age)) age--;
            return age >= minimumAge.Value;
        }

        public static bool VotingChanged(bool printedVoting, bool votingNow)
        {
            return printedVoting != votingNow;
        }
        /// <summary>
        /// Uses only non-blank, reliable pages whose header parses as a code for this meeting and
        /// matches a known side. Anything else, including a code for another meeting, is skipped
        /// without a hit. Marks, write-in text and line images are all looked up by SlotKey, and a
        /// missing mark counts as empty.
        /// </summary>
        public static List<RollHit> ReadSides(IReadOnlyList<SignInSide> sides, IEnumerable<PageRead> pages, int meetingId)
        {
            var hits = new List<RollHit>();
            if (pages == null) return hits;
            foreach (var page in pages)
            {
                if (page == null || page.Blank || !page.Reliable) continue;
                if (!TryMatch(page.Header, meetingId, out var layoutId, out var pageNumber, out var front, out var differentMeeting)) continue;
                var side = FindSide(sides, layoutId, pageNumber, front);
                if (side == null) continue;
                foreach (var slot in side.Slots)
                {
                    var mark = page.Marks.TryGetValue(SlotKey(slot), out var value) ? value : MarkEmpty;
                    var text = page.WriteInText.TryGetValue(SlotKey(slot), out var read) ? read ?? string.Empty : string.Empty;
                    if (slot.WriteIn)
                    {
                        // Blank handwritten lines are not people. A partially
                        // written line is reported for review instead of being
                        // credited as present.
                        if (mark == MarkEmpty && text.Trim().Length == 0) continue;
                        var lineImage = page.LineImages.TryGetValue(SlotKey(slot), out var thumbnail) ? thumbnail : null;
                        // A write-in counts as present only with a clear mark. It needs a look
                        // unless it has both a clear mark and some text; a name that is blank
                        // after trimming is kept as an empty Name.
                        hits.Add(new RollHit { Name = text.Trim(), Present = mark == MarkPresent, WriteIn = true, NeedsLook = mark != MarkPresent || text.Trim().Length == 0, LineImage = lineImage });
                        continue;
                    }
                    if (mark == MarkEmpty) continue; // Leave no row unless someone made a mark.
                    // A faint member mark yields a row with Present false and NeedsLook true; a
                    // clear mark gives Present true.
                    hits.Add(new RollHit
                    {
                        PersonId = slot.PersonId,
                        Name = slot.DisplayName,
                        Present = mark == MarkPresent,
                        Voting = slot.Voting,
                        NeedsLook = mark == MarkNeedsLook
                    });
                }
            }
            return hits;
        }

        /// <summary>
        /// Builds one row per person. Members merge on PersonId; write-ins merge on names that
        /// match letter for letter, ignoring case, spaces and punctuation. Hits marked as from
        /// another meeting never merge by name and are always flagged. Rows needing a look come
        /// first, then the rest in name order.
        /// </summary>
        public static List<RollPerson> Combine(IEnumerable<RollHit> hits)
        {
            var result = new List<RollPerson>();
            if (hits == null) return result;
            foreach (var hit in hits)
            {
                if (hit == null) continue;
                RollPerson existing = null;
                if (hit.PersonId > 0)
                {
                    existing = result.Find(person => person.PersonId == hit.PersonId);
                }
                else if (!hit.DifferentMeeting)
                {
                    // Exact names merge; one-letter typos are not identified with
                    // each other. Mark both rows and make the clerk confirm.
                    existing = result.Find(person => person.PersonId == 0 && !person.DifferentMeeting && SameName(person.Name, hit.Name));
                    // When there is no exact match, a name one edit away from an earlier visitor
                    // row flags that earlier row.
                    var similar = result.Find(person => person.PersonId == 0 && !person.DifferentMeeting && OneApart(person.Name, hit.Name));
                    if (existing == null && similar != null)
                    {
                        similar.PossibleDuplicate = true;
                        similar.NeedsLook = true;
                    }
                }
                if (existing == null)
                {
                    // A one-letter visitor difference is a prompt, not a second
                    // identity.
                    var possible = hit.PersonId <= 0 && result.Exists(person => person.PersonId == 0 && OneApart(person.Name, hit.Name));
                    result.Add(new RollPerson
                    {
                        PersonId = hit.PersonId,
                        Name = hit.Name ?? string.Empty,
                        Present = hit.Present,
                        Voting = hit.Voting,
                        WriteIn = hit.WriteIn,
                        NeedsLook = hit.NeedsLook || hit.DifferentMeeting || possible,
                        DifferentMeeting = hit.DifferentMeeting,
                        PossibleDuplicate = possible,
                        LineImage = hit.LineImage
                    });
                    continue;
                }
                // Any present hit makes the row present, and any voting hit makes it voting. The
                // flag for a look survives only while the row is still not present; once any hit
                // shows a clear mark, the row is settled.
                existing.Present = existing.Present || hit.Present;
                existing.Voting = existing.Voting || hit.Voting;
                existing.NeedsLook = (existing.NeedsLook || hit.NeedsLook || hit.DifferentMeeting) && !existing.Present;
                if (hit.Present) existing.NeedsLook = false;
                if (hit.LineImage != null) existing.LineImage = hit.LineImage;
                // Takes the name from a later hit only when the stored name is empty.
                if (existing.Name.Length == 0) existing.Name = hit.Name ?? string.Empty;
            }
            result.Sort((left, right) =>
            {
                // Comparing right to left sorts true before false, so flagged rows come first.
                var attention = right.NeedsLook.CompareTo(left.NeedsLook);
                if (attention != 0) return attention;
                return string.Compare(left.Name, right.Name, StringComparison.OrdinalIgnoreCase);
            });
            return result;
        }

        /// <summary>
        /// Counts only rows that are present, not flagged for a look and not from another meeting.
        /// Members with Voting set count as voting present. Other rows without a positive id, or
        /// marked as write-ins, count as visitors, and remaining members count only toward Present.
        /// Met compares voting present with the count from ClerkMeetingRules.Needed; for example,
        /// 30 against 25 is met.
        /// </summary>
        public static RollTotals Totals(IEnumerable<RollPerson> people, int quorumMode, int quorumValue, int votingOnRolls)
        {
            var present = 0;
            var voting = 0;
            var visitors = 0;
            if (people != null)
            {
                foreach (var person in people)
                {
                    if (person == null || !person.Present || person.NeedsLook || person.DifferentMeeting) continue;
                    present++;
                    if (person.Voting && person.PersonId > 0) voting++;
                    else if (person.PersonId <= 0 || person.WriteIn) visitors++;
                }
            }
            var needed = ClerkMeetingRules.Needed(quorumMode, quorumValue, votingOnRolls);
            return new RollTotals { Present = present, VotingPresent = voting, Visitors = visitors, Needed = needed, Met = voting >= needed };
        }

        /// <summary>
        /// Returns a summary line first, then one line per present, unflagged row in the given
        /// order, then one scan line per page number from 1 to scanPages. Zero or fewer pages add
        /// no scan lines. The summary format receives present, voting present, needed and the met
        /// or not-met word as {0} to {3}, formatted in the current culture. Write-ins and rows
        /// without a positive id get visitorSuffix appended.
        /// </summary>
        public static List<RollPdfLine> PdfPlan(RollTotals totals, IEnumerable<RollPerson> people, int scanPages, string summaryFormat, string metWord, string notMetWord, string visitorSuffix)
        {
            var outcome = totals.Met ? metWord : notMetWord;
            var summary = string.Format(CultureInfo.CurrentCulture, summaryFormat ?? "{0} {1} {2} {3}", totals.Present, totals.VotingPresent, totals.Needed, outcome);
            var lines = new List<RollPdfLine> { new RollPdfLine { Role = "summary", Text = summary } };
            if (people != null)
            {
                foreach (var person in people)
                {
                    if (person == null || !person.Present || person.NeedsLook) continue;
                    lines.Add(new RollPdfLine { Role = "person", Text = person.Name + ((!person.WriteIn && person.PersonId > 0) ? string.Empty : (visitorSuffix ?? string.Empty)) });
                }
            }
            for (var page = 1; page <= scanPages; page++) lines.Add(new RollPdfLine { Role = "scan", Text = page.ToString(CultureInfo.InvariantCulture) });
            return lines;
        }

        public static bool MayChange(bool approved)
        {
            // An approved roll stays unchanged.
            return !approved;
        }

        public static bool MayReopen(bool isAdministrator, bool isChurchClerk)
        {
            return isAdministrator || isChurchClerk;
        }

        public static bool IsWaiting(int status) => status == ScanWaiting;
        public static bool IsUnread(int status) => status == ScanUnread;
        /// <summary>
        /// Approval is allowed only when no scanned pages are waiting; a negative count is treated
        /// as none.
        /// </summary>
        public static bool MayApproveRoll(int waitingPages) => waitingPages <= 0;

        /// <summary>
        /// Returns null for a null list or an out-of-range index instead of throwing.
        /// </summary>
        public static T PageAt<T>(IReadOnlyList<T> pages, int index) where T : class
        {
            return pages != null && index >= 0 && index < pages.Count ? pages[index] : null;
        }

        /// <summary>
        /// Trims each name, drops blanks and exact case-sensitive repeats, and keeps first-seen
        /// order, joined with ", ".
        /// </summary>
        public static string JoinNames(IEnumerable<string> names)
        {
            var values = new List<string>();
            if (names == null) return string.Empty;
            foreach (var value in names)
            {
                var text = (value ?? string.Empty).Trim();
                if (text.Length == 0 || values.Contains(text)) continue;
                values.Add(text);
            }
            return string.Join(", ", values);
        }

        /// <summary>
        /// Compares ignoring case. A blank checksum or a null list never matches.
        /// </summary>
        public static bool IsKnownChecksum(IEnumerable<string> checksums, string checksum)
        {
            if (string.IsNullOrWhiteSpace(checksum) || checksums == null) return false;
            foreach (var value in checksums)
                if (string.Equals(value, checksum, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        /// <summary>
        /// Folds new hits into an existing roll. Hits are combined first, then matched to rows by
        /// PersonId or by a same-letters name. Rows from current are the same objects, so matches
        /// are updated in place. A new visitor one edit away from any existing visitor flags both.
        /// Rows with ClerkChosen keep their values and only take a newer line image.
        /// </summary>
        public static List<RollPerson> Merge(IEnumerable<RollPerson> current, IEnumerable<RollHit> hits)
        {
            var result = new List<RollPerson>();
            if (current != null) foreach (var person in current) if (person != null) result.Add(person);
            foreach (var incoming in Combine(hits))
            {
                var existing = incoming.PersonId > 0
                    ? result.Find(person => person.PersonId == incoming.PersonId)
                    : result.Find(person => person.PersonId <= 0 && SameName(person.Name, incoming.Name));
                if (existing == null)
                {
                    if (incoming.PersonId <= 0)
                    {
                        foreach (var other in result)
                            if (other.PersonId <= 0 && OneApart(other.Name, incoming.Name))
                            {
                                other.PossibleDuplicate = true;
                                other.NeedsLook = true;
                                incoming.PossibleDuplicate = true;
                                incoming.NeedsLook = true;
                            }
                    }
                    result.Add(incoming);
                }
                else if (existing.ClerkChosen)
                {
                    if (incoming.LineImage != null) existing.LineImage = incoming.LineImage;
                }
                else
                {
                    existing.Present = existing.Present || incoming.Present;
                    existing.Voting = existing.Voting || incoming.Voting;
                    // Unlike Combine, this replaces the existing flag instead of keeping it, so an
                    // incoming row without the flag clears an earlier one.
                    existing.NeedsLook = incoming.NeedsLook && !existing.Present;
                    if (incoming.LineImage != null) existing.LineImage = incoming.LineImage;
                }
            }
            result.Sort((left, right) =>
            {
                var attention = right.NeedsLook.CompareTo(left.NeedsLook);
                if (attention != 0) return attention;
                return string.Compare(left.Name, right.Name, StringComparison.OrdinalIgnoreCase);
            });
            return result;
        }

        /// <summary>
        /// Splits a running slot index into side, column and row. Example: slot 95 gives side 95 /
        /// 62 = 1 and local index 33, so column 33 / 31 = 1 and row 33 % 31 = 2. Indexes past the
        /// last side are dropped.
        /// </summary>
        static void AddSlot(List<SignInSide> sides, int index, int personId, string name, bool voting, bool writeIn)
        {
            var sideIndex = index / RowsPerSide;
            if (sideIndex < 0 || sideIndex >= sides.Count) return;
            var local = index % RowsPerSide;
            sides[sideIndex].Slots.Add(new SignInSlot
            {
                SideIndex = sideIndex,
                Column = local / RowsPerColumn,
                Row = local % RowsPerColumn,
                PersonId = personId,
                DisplayName = name,
                Voting = voting,
                WriteIn = writeIn
            });
        }

        /// <summary>
        /// Returns the first side with the same page number and face. A layout id of 0 or less, on
        /// either the code or the side, matches any layout, so sheets read before Stamp or without
        /// a layout id still resolve.
        /// </summary>
        static SignInSide FindSide(IReadOnlyList<SignInSide> sides, int layoutId, int pageNumber, bool front)
        {
            if (sides == null) return null;
            foreach (var side in sides)
            {
                var sameLayout = layoutId <= 0 || side.LayoutId <= 0 || side.LayoutId == layoutId;
                if (sameLayout && side.PageNumber == pageNumber && side.Front == front) return side;
            }
            return null;
        }

        /// <summary>
        /// Reverses AddSlot's split back to the position within a side (column × 31 + row). This is
        /// the key for PageRead.Marks, WriteInText and LineImages.
        /// </summary>
        static int SlotKey(SignInSlot slot) => (slot.Column * RowsPerColumn) + slot.Row;

        /// <summary>
        /// True only for names whose letters, uppercased and stripped of spaces and punctuation,
        /// differ by exactly one edit. Identical names, empty names and names whose lengths differ
        /// by more than one return false. "JON" and "JOHN" are one insertion apart.
        /// </summary>
        static bool OneApart(string left, string right)
        {
            var a = Letters(left);
            var b = Letters(right);
            if (a.Length == 0 || b.Length == 0 || a == b || Math.Abs(a.Length - b.Length) > 1) return false;
            return Distance(a, b) == 1;
        }

        /// <summary>
        /// Equality on letters only, ignoring case. A name with no letters never matches, not even
        /// itself.
        /// </summary>
        static bool SameName(string left, string right)
        {
            var a = Letters(left);
            return a.Length > 0 && a == Letters(right);
        }
        /// <summary>
        /// Returns two uppercase hex digits of the character-code sum mod 256, as worked through in
        /// SideCode.
        /// </summary>
        static string CodeCheck(string body)
        {
            var sum = 0;
            foreach (var ch in body) sum = (sum + ch) % 256;
            return sum.ToString("X2", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Uppercases and keeps only letters, digits and '|', so spacing or punctuation inside a
        /// read header, such as "sw | l0 m12", reduces to "SW|L0M12".
        /// </summary>
        static string CompactCode(string text)
        {
            var value = new StringBuilder();
            foreach (var ch in (text ?? string.Empty).ToUpperInvariant())
                if (char.IsLetterOrDigit(ch) || ch == '|') value.Append(ch);
            return value.ToString();
        }

        /// <summary>
        /// Finds the code by "SW|L", or by "SWL" when the pipe was lost, then reads the numbers
        /// between L and M, M and P, and P and S, and the F or B after S. The check digits follow
        /// "|C" or a bare "C" and are compared with CodeCheck of a body rebuilt from the parsed
        /// values. Only the first two check characters are compared, so trailing text is ignored.
        /// </summary>
        static bool TryReadCode(string compact, out int layoutId, out int meetingId, out int pageNumber, out bool front)
        {
            layoutId = 0;
            meetingId = 0;
            pageNumber = 0;
            front = true;
            var start = compact.IndexOf("SW|L", StringComparison.Ordinal);
            if (start < 0) start = compact.IndexOf("SWL", StringComparison.Ordinal);
            if (start < 0) return false;
            var token = compact.Substring(start);
            var layout = ReadNumber(token, 'L', 'M');
            var meeting = ReadNumber(token, 'M', 'P');
            var page = ReadNumber(token, 'P', 'S');
            var sideMarker = SideMarker(token);
            // Layout and meeting may be 0, but page must be at least 1, matching SideCode's
            // clamping.
            if (layout < 0 || meeting < 0 || page < 1 || sideMarker < 0 || sideMarker + 1 >= token.Length) return false;
            var side = token[sideMarker + 1];
            if (side != 'F' && side != 'B') return false;
            var checkStart = token.IndexOf("|C", sideMarker, StringComparison.Ordinal);
            if (checkStart < 0) checkStart = token.IndexOf('C', sideMarker);
            if (checkStart < 0 || checkStart + 1 >= token.Length) return false;
            var signed = "L" + layout.ToString(CultureInfo.InvariantCulture) + "M" + meeting.ToString(CultureInfo.InvariantCulture) + "P" + page.ToString(CultureInfo.InvariantCulture) + "S" + side;
            var expected = CodeCheck(signed);
            var checkText = token.Substring(checkStart + (token[checkStart] == '|' ? 2 : 1));
            if (checkText.Length < 2 || !string.Equals(checkText.Substring(0, 2), expected, StringComparison.Ordinal)) return false;
            layoutId = layout;
            meetingId = meeting;
            pageNumber = page;
            front = side == 'F';
            return true;
        }

        /// <summary>
        /// Returns the index of the 'S' that directly follows the page digits after the first 'P',
        /// or -1 if anything else follows them.
        /// </summary>
        static int SideMarker(string token)
        {
            var offset = token.IndexOf('P');
            if (offset < 0) return -1;
            var next = offset + 1;
            while (next < token.Length && char.IsDigit(token[next])) next++;
            return next < token.Length && token[next] == 'S' ? next : -1;
        }

        /// <summary>
        /// Reads the digits right after the first occurrence of start and accepts them only when
        /// end immediately follows. A missing start, no digits or any other following character
        /// gives -1. With CornerMarkPt at 10, "M12P" yields 12.
        /// </summary>
        static int ReadNumber(string token, char start, char end)
        {
            var offset = token.IndexOf(start);
            if (offset < 0 || offset + 1 >= token.Length || !char.IsDigit(token[offset + 1])) return -1;
            var value = 0;
            var index = offset + 1;
            while (index < token.Length && char.IsDigit(token[index]))
            {
                value = (value * CornerMarkPt) + (token[index] - '0');
                index++;
            }
            return index < token.Length && token[index] == end ? value : -1;
        }
        /// <summary>
        /// Keeps only letters, uppercased with invariant casing, for SameName and OneApart.
        /// </summary>
        static string Letters(string value)
        {
            var letters = new StringBuilder();
            foreach (var ch in value ?? string.Empty)
                if (char.IsLetter(ch)) letters.Append(char.ToUpperInvariant(ch));
            return letters.ToString();
        }

        /// <summary>
        /// Tries 0 to 3 clockwise quarter turns until the three corner marks are found with the
        /// expected shapes. Scale comes from the distances between mark centres divided by 570 and
        /// 758 pt, and the top and left edge directions are stored as cosines and sines. Example:
        /// at 2 px per pt with marks at (38, 38) and (1178, 38), scaleX = 1140 / 570 = 2 and
        /// OriginX = 38 − 19 × 2 = 0.
        /// </summary>
        public static SheetAlign AlignSheet(byte[] gray, int width, int height)
        {
            // An image under 40 px on either side, or with fewer bytes than width × height, is
            // returned as it is, with Found false.
            if (gray == null || width < 40 || height < 40 || gray.Length < width * height)
                return new SheetAlign { Pixels = gray ?? Array.Empty<byte>(), Width = Math.Max(0, width), Height = Math.Max(0, height) };
            for (var turns = 0; turns < 4; turns++)
            {
                var pixels = RotateClockwise(gray, width, height, turns, out var normalizedWidth, out var normalizedHeight);
                if (!TryCornerCenters(pixels, normalizedWidth, normalizedHeight, out var leftX, out var leftY, out var rightX, out var rightY, out var bottomX, out var bottomY))
                    continue;
                const double wideDistance = WideCenterXPt - SquareCenterPt;
                const double tallDistance = TallCenterYPt - SquareCenterPt;
                var topX = rightX - leftX;
                var topY = rightY - leftY;
                var sideX = bottomX - leftX;
                var sideY = bottomY - leftY;
                var topLength = Math.Sqrt((topX * topX) + (topY * topY));
                var sideLength = Math.Sqrt((sideX * sideX) + (sideY * sideY));
                if (topLength < 8d || sideLength < 8d || wideDistance <= 0d || tallDistance <= 0d) continue;
                var scaleX = topLength / wideDistance;
                var scaleY = sideLength / tallDistance;
                // Reject a damaged or wrong crop.
                if (scaleX < 0.25 || scaleY < 0.25 || scaleX > 8d || scaleY > 8d) continue;
                return new SheetAlign
                {
                    Found = true,
                    Turns = turns,
                    Pixels = pixels,
                    Width = normalizedWidth,
                    Height = normalizedHeight,
                    OriginX = leftX - (SquareCenterPt * scaleX),
                    OriginY = leftY - (SquareCenterPt * scaleY),
                    ScaleX = scaleX,
                    ScaleY = scaleY,
                    LeftX = leftX,
                    LeftY = leftY,
                    CosTop = topX / topLength,
                    SinTop = topY / topLength,
                    CosLeft = sideX / sideLength,
                    SinLeft = sideY / sideLength
                };
            }
            // If no turn works, Found stays false and the original unrotated pixels are returned.
            return new SheetAlign { Pixels = gray, Width = width, Height = height };
        }

        /// <summary>
        /// Uses the same slot positions as Box but in aligned coordinates. The result therefore
        /// indexes align.Pixels with align.Width as the stride, not the original scan, whenever
        /// Turns is nonzero.
        /// </summary>
        public static SlotBox MappedBox(SheetAlign align, int column, int row)
        {
            var page = column < 0 ? 0 : column;
            if (page > ColumnsPerSide - 1) page = ColumnsPerSide - 1;
            var boxRow = row < 0 ? 0 : row;
            const int columnWidth = 264;
            var x = MarginPt + (page * (columnWidth + ColumnGapPt));
            var y = 108 + (boxRow * RowHeightPt);
            return MapRect(align, x, y, InitialsWidthPt, InitialsHeightPt);
        }

        /// <summary>
        /// Maps the header code strip, 280 × 16 pt at (36, 86).
        /// </summary>
        public static SlotBox MappedCodeBox(SheetAlign align)
        {
            return MapRect(align, CodeBoxXPt, CodeBoxYPt, CodeBoxWidthPt, CodeBoxHeightPt);
        }
        /// <summary>
        /// True when there are at least four boxes and 80% or more are marked. Example: 4 of 5
        /// gives 20 ≥ 20, which is true; 3 of 5 gives 15 &lt; 20, which is false.
        /// </summary>
        public static bool TooManyMarks(int markedBoxes, int boxes)
        {
            return boxes >= 4 && markedBoxes * 5 >= boxes * 4;
        }

        /// <summary>
        /// Projects a rectangle given in points into the aligned image. Its offset from the
        /// top-left mark centre is scaled and laid along the measured top and left edge directions.
        /// Only the corner position is rotated; width and height are just scaled. Example: upright,
        /// scale 2, anchor (38, 38) and a slot at (36, 108) pt give offset (17, 89), pixel (72,
        /// 216) and size 86 × 32.
        /// </summary>
        static SlotBox MapRect(SheetAlign align, double xPt, double yPt, double widthPt, double heightPt)
        {
            // Nonpositive scales fall back to 1.
            var scaleX = align.ScaleX <= 0d ? 1d : align.ScaleX;
            var scaleY = align.ScaleY <= 0d ? 1d : align.ScaleY;
            // Alignment can come from a test or previously recorded value with
            // an unset orientation. Treat that as an unrotated upright sheet
            // instead of collapsing every target to one point.
            var cosTop = align.CosTop;
            var sinTop = align.SinTop;
            var cosLeft = align.CosLeft;
            var sinLeft = align.SinLeft;
            if (Math.Abs(cosTop) < 0.0001 && Math.Abs(sinTop) < 0.0001) cosTop = 1d;
            if (Math.Abs(cosLeft) < 0.0001 && Math.Abs(sinLeft) < 0.0001) sinLeft = 1d;
            var anchorX = align.LeftX;
            var anchorY = align.LeftY;
            // When LeftX and LeftY are unset, the anchor is rebuilt from the origin, which
            // AlignSheet sets to the mark centre minus 19 pt times the scale.
            if (Math.Abs(anchorX) < 0.001 && Math.Abs(anchorY) < 0.001)
            {
                anchorX = align.OriginX + (SquareCenterPt * scaleX);
                anchorY = align.OriginY + (SquareCenterPt * scaleY);
            }
            var pointX = xPt - SquareCenterPt;
            var pointY = yPt - SquareCenterPt;
            var x = (int)Math.Round(anchorX + (pointX * scaleX * cosTop) + (pointY * scaleY * cosLeft));
            var y = (int)Math.Round(anchorY + (pointX * scaleX * sinTop) + (pointY * scaleY * sinLeft));
            var width = Math.Max(1, (int)Math.Round(widthPt * scaleX));
            var height = Math.Max(1, (int)Math.Round(heightPt * scaleY));
            return new SlotBox(x, y, width, height);
        }

        /// <summary>
        /// Searches windows of 32 pt, at least 16 px, in the top-left, top-right and bottom-left
        /// corners; 32 pt equals the 14 pt inset plus an 18 pt mark. The top-right blob must be at
        /// least 1.4 times as wide as it is tall, in integer math (height 10 needs width 14 or
        /// more). The bottom-left blob must be at least 1.4 times as tall as it is wide. The
        /// top-left blob has no shape test.
        /// </summary>
        static bool TryCornerCenters(byte[] pixels, int width, int height, out double leftX, out double leftY, out double rightX, out double rightY, out double bottomX, out double bottomY)
        {
            leftX = leftY = rightX = rightY = bottomX = bottomY = 0d;
            var windowWidth = Math.Max(16, width * 32 / PageWidthPt);
            var windowHeight = Math.Max(16, height * 32 / PageHeightPt);
            if (!BlobCenter(pixels, width, height, 0, 0, windowWidth, windowHeight, out leftX, out leftY, out _, out _, out _)) return false;
            if (!BlobCenter(pixels, width, height, width - windowWidth, 0, windowWidth, windowHeight, out rightX, out rightY, out var rightWidth, out var rightHeight, out _)) return false;
            if (rightWidth < rightHeight * CornerInsetPt / CornerMarkPt) return false;
            if (!BlobCenter(pixels, width, height, 0, height - windowHeight, windowWidth, windowHeight, out bottomX, out bottomY, out var bottomWidth, out var bottomHeight, out _)) return false;
            return bottomHeight >= bottomWidth * CornerInsetPt / CornerMarkPt;
        }
        /// <summary>
        /// Treats gray values below 96 as dark and returns the centroid and bounding-box size of
        /// all dark pixels in the window, clipped to the image; stride is the image width. A window
        /// with fewer than 8 dark pixels fails.
        /// </summary>
        static bool BlobCenter(byte[] pixels, int stride, int height, int x, int y, int width, int boxHeight, out double centerX, out double centerY, out int blobWidth, out int blobHeight, out int count)
        {
            centerX = centerY = 0d;
            blobWidth = blobHeight = count = 0;
            var minimumX = stride;
            var minimumY = height;
            var maximumX = -1;
            var maximumY = -1;
            long sumX = 0;
            long sumY = 0;
            var right = Math.Min(stride, x + width);
            var bottom = Math.Min(height, y + boxHeight);
            for (var row = Math.Max(0, y); row < bottom; row++)
            {
                var rowStart = row * stride;
                for (var column = Math.Max(0, x); column < right; column++)
                {
                    if (pixels[rowStart + column] >= 96) continue;
                    count++;
                    sumX += column;
                    sumY += row;
                    if (column < minimumX) minimumX = column;
                    if (column > maximumX) maximumX = column;
                    if (row < minimumY) minimumY = row;
                    if (row > maximumY) maximumY = row;
                }
            }
            if (count < 8 || maximumX < minimumX || maximumY < minimumY) return false;
            centerX = (double)sumX / count;
            centerY = (double)sumY / count;
            blobWidth = maximumX - minimumX + 1;
            blobHeight = maximumY - minimumY + 1;
            return true;
        }

        /// <summary>
        /// Normalises turns to 0..3, so −1 becomes 3, and rotates 90° clockwise per turn: pixel (x,
        /// y) moves to (height − 1 − y, x) and width and height swap. Zero turns returns the source
        /// array itself. Example: in a 3 × 2 image, the top-left pixel lands at (1, 0), the
        /// top-right corner of the 2 × 3 result.
        /// </summary>
        static byte[] RotateClockwise(byte[] source, int width, int height, int turns, out int newWidth, out int newHeight)
        {
            turns = ((turns % 4) + 4) % 4;
            var current = source;
            var currentWidth = width;
            var currentHeight = height;
            for (var turn = 0; turn < turns; turn++)
            {
                var rotated = new byte[currentWidth * currentHeight];
                for (var y = 0; y < currentHeight; y++)
                    for (var x = 0; x < currentWidth; x++)
                    {
                        var targetX = currentHeight - 1 - y;
                        var targetY = x;
                        rotated[(targetY * currentHeight) + targetX] = current[(y * currentWidth) + x];
                    }
                var swap = currentWidth;
                currentWidth = currentHeight;
                currentHeight = swap;
                current = rotated;
            }
            newWidth = currentWidth;
            newHeight = currentHeight;
            return current;
        }

        /// <summary>
        /// Computes the Levenshtein edit distance with a full table, where each cell is the
        /// cheapest of a delete, an insert or a substitution. "JON" to "JOHN" is 1. The cost grows
        /// with the product of the two lengths.
        /// </summary>
        static int Distance(string left, string right)
        {
            var matrix = new int[left.Length + 1, right.Length + 1];
            for (var i = 0; i <= left.Length; i++) matrix[i, 0] = i;
            for (var j = 0; j <= right.Length; j++) matrix[0, j] = j;
            for (var i = 1; i <= left.Length; i++)
                for (var j = 1; j <= right.Length; j++)
                {
                    var cost = left[i - 1] == right[j - 1] ? 0 : 1;
                    var delete = matrix[i - 1, j] + 1;
                    var insert = matrix[i, j - 1] + 1;
                    matrix[i, j] = Math.Min(Math.Min(delete, insert), matrix[i - 1, j - 1] + cost);
                }
            return matrix[left.Length, right.Length];
        }
    }
}
