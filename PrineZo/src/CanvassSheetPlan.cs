using System.Text.RegularExpressions;

namespace PrineZo
{
    /// <summary>
    /// The streets a walk covers, set three to a page. The order of the addresses on each page is the order of the boxes
    /// printed on it, and the code is what a scan is held against when it is read back.
    /// </summary>
    public static class CanvassSheetPlan
    {
        /// <summary>
        /// Three addresses to a page; Pages and the numbering of lines on a sheet both depend on
        /// this number.
        /// </summary>
        public const int DoorsPerPage = 3;

        /// <summary>
        /// The order the results are printed in on each line. A tick in a box coming back is read against this same list.
        /// </summary>
        public static readonly string[] MarkOrder = new[]
        {
            "talked",
            "left_card",
            "not_home",
            "do_not_return",
            "wants_visit",
            "prayer_request"
        };

        public static CanvassWalkLine FromStop(CanvassStopRow stop)
        {
            return new CanvassWalkLine
            {
                StopId = stop.StopId,
                StreetId = stop.StreetId,
                AreaId = stop.AreaId,
                TeamId = stop.TeamId,
                ClassId = stop.ClassId,
                GroupId = stop.GroupId,
                Street = stop.Street,
                Address = stop.Address,
                Place = stop.PlaceName,
                DoNotReturn = stop.DoNotReturn,
                MemberHome = stop.MemberHome
            };
        }

        /// <summary>
        /// Each street's addresses are kept together, the streets taken in the order they first appear, and split into
        /// pages of three numbered from one for each street. A walk with no addresses gets a single blank page.
        /// </summary>
        public static System.Collections.Generic.IReadOnlyList<CanvassSheetPage> Pages(System.Collections.Generic.IReadOnlyList<CanvassWalkLine> lines)
        {
            System.Collections.Generic.List<CanvassSheetPage> pages = new System.Collections.Generic.List<CanvassSheetPage>();
            System.Collections.Generic.IReadOnlyList<CanvassWalkLine> source = lines ?? System.Array.Empty<CanvassWalkLine>();
            if (source.Count == 0)
            {
                // This blank page still gets a code, made from zeros and the check of an empty
                // list.
                pages.Add(Make(System.Array.Empty<CanvassWalkLine>(), 1));
                return pages;
            }

            System.Collections.Generic.List<string> order = new System.Collections.Generic.List<string>();
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<CanvassWalkLine>> groups = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<CanvassWalkLine>>(System.StringComparer.Ordinal);
            foreach (CanvassWalkLine line in source)
            {
                // The street's id decides where there is one, its name otherwise.
                string key = line.StreetId > 0 ? "id:" + line.StreetId.ToString(System.Globalization.CultureInfo.InvariantCulture) : "name:" + (line.Street ?? string.Empty).Trim().ToUpperInvariant();
                System.Collections.Generic.List<CanvassWalkLine> group;
                if (!groups.TryGetValue(key, out group))
                {
                    group = new System.Collections.Generic.List<CanvassWalkLine>();
                    groups.Add(key, group);
                    order.Add(key);
                }

                group.Add(line);
            }

            foreach (string key in order)
            {
                System.Collections.Generic.List<CanvassWalkLine> group = groups[key];
                int pageNumber = 1;
                // Page numbers start again at one for each street; seven addresses on one street
                // make pages of 3, 3 and 1.
                for (int index = 0; index < group.Count; index += DoorsPerPage)
                {
                    int count = System.Math.Min(DoorsPerPage, group.Count - index);
                    CanvassWalkLine[] doors = new CanvassWalkLine[count];
                    for (int door = 0; door < count; door ++)
                    {
                        doors[door] = group[index + door];
                    }

                    pages.Add(Make(doors, pageNumber));
                    pageNumber ++;
                }
            }

            return pages;
        }

        /// <summary>
        /// A page's code is four numbers and a short check of what is on it, so a sheet taken off a walk that changed before
        /// it came back no longer matches and is not taken for one that does.
        /// </summary>
        public static string Code(int areaId, int teamId, int streetId, int pageNumber, System.Collections.Generic.IReadOnlyList<int> stopIds)
        {
            // Page numbers below one are written as one, and negative ids as zero, so the code
            // always fits the pattern Normalize looks for.
            int page = pageNumber < 1 ? 1 : pageNumber;
            return string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "SWC-{0}-{1}-{2}-{3}-{4}",
                System.Math.Max(0, areaId),
                System.Math.Max(0, teamId),
                System.Math.Max(0, streetId),
                page,
                Check(stopIds));
        }

        /// <summary>
        /// A sixteen-bit check in hex of the addresses on a page, in the order they are printed, so a page whose addresses
        /// changed no longer matches.
        /// </summary>
        public static string Check(System.Collections.Generic.IReadOnlyList<int> stopIds)
        {
            // The stop ids are joined with commas, so the stops 12 and 3 give "12,3"; the same ids
            // in a different order give a different check.
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            if (stopIds != null)
            {
                for (int index = 0; index < stopIds.Count; index ++)
                {
                    if (index > 0)
                    {
                        builder.Append(',');
                    }

                    builder.Append(stopIds[index].ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
            }

            // A sixteen-bit CRC with polynomial 0x1021, starting from 0xFFFF, taken over the ASCII
            // bytes one bit at a time from the top.
            ushort crc = 0xFFFF;
            foreach (byte value in System.Text.Encoding.ASCII.GetBytes(builder.ToString()))
            {
                crc ^= (ushort)(value << 8);
                for (int bit = 0; bit < 8; bit ++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }

            // Always four upper case hex digits, matching the last part of CodePattern.
            return crc.ToString("X4", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Finds a sheet's code in text that was read off it. A prefix, a file name or surrounding text makes no difference.</summary>
        public static string Normalize(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            // The text is put into upper case first, so a code read or typed in lower case is
            // still found; only the first match counts.
            Match match = CodePattern.Match(text.ToUpperInvariant());
            return match.Success ? match.Value : string.Empty;
        }

        public static bool TryParse(string text, out CanvassSheetCode code)
        {
            code = new CanvassSheetCode();
            string normal = Normalize(text);
            if (normal.Length == 0)
            {
                return false;
            }

            string[] parts = normal.Split('-');
            if (parts.Length != 6)
            {
                return false;
            }

            // NumberStyles.None lets in digits only, and a number too big for an int makes the
            // parse fail.
            if (!int.TryParse(parts[1], System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int areaId)
                || !int.TryParse(parts[2], System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int teamId)
                || !int.TryParse(parts[3], System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int streetId)
                || !int.TryParse(parts[4], System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int pageNumber))
            {
                return false;
            }

            code = new CanvassSheetCode { AreaId = areaId, TeamId = teamId, StreetId = streetId, PageNumber = pageNumber, Check = parts[5] };
            return true;
        }

        private static CanvassSheetPage Make(System.Collections.Generic.IReadOnlyList<CanvassWalkLine> lines, int pageNumber)
        {
            CanvassWalkLine first = lines.Count > 0 ? lines[0] : null;
            System.Collections.Generic.List<int> stopIds = new System.Collections.Generic.List<int>();
            foreach (CanvassWalkLine line in lines)
            {
                stopIds.Add(line.StopId);
            }

            // A page's numbers come from its first line only; Pages puts only one street on a
            // page, so the first line speaks for all of them.
            int areaId = first?.AreaId ?? 0;
            int teamId = first?.TeamId ?? 0;
            int streetId = first?.StreetId ?? 0;
            return new CanvassSheetPage
            {
                Code = Code(areaId, teamId, streetId, pageNumber, stopIds),
                AreaId = areaId,
                TeamId = teamId,
                StreetId = streetId,
                PageNumber = pageNumber,
                Street = first?.Street ?? string.Empty,
                Lines = lines
            };
        }

        /// <summary>
        /// The check must be exactly four hex digits; the numbers may have any length.
        /// </summary>
        private static readonly Regex CodePattern = new Regex(@"SWC-\d+-\d+-\d+-\d+-[0-9A-F]{4}", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    }

    /// <summary>
    /// One printed page of a walk: the numbers its code is made from, its street and the addresses on it in printed order.
    /// </summary>
    public sealed class CanvassSheetPage
    {
        public int AreaId { get; init; }
        public int TeamId { get; init; }
        public int StreetId { get; init; }
        public int PageNumber { get; init; }
        public string Code { get; init; } = string.Empty;
        public string Street { get; init; } = string.Empty;
        public System.Collections.Generic.IReadOnlyList<CanvassWalkLine> Lines { get; init; } = System.Array.Empty<CanvassWalkLine>();
    }

    /// <summary>
    /// The numbers and the check a page's code is read back into, so the page it names can be found and compared with the
    /// one it is filed against.
    /// </summary>
    public sealed class CanvassSheetCode
    {
        public int AreaId { get; init; }
        public int TeamId { get; init; }
        public int StreetId { get; init; }
        public int PageNumber { get; init; }
        public string Check { get; init; } = string.Empty;
    }
}
