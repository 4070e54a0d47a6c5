/*
 * Turns typed entries, CSV imports, slide text and per-recording viewer figures into attendance
 * suggestions and records, and turns stored records into reports, CSV exports and dashboard lines.
 * Every member is static and keeps no state, so calls can come in any order. Viewer figures go
 * from GroupForDate, which buckets recordings by local date and service and combines each bucket,
 * to SumViewers and FirstReason. The reason codes in the Reason constants stay in
 * ServiceViewerGroup results until ReasonText turns them into display text.
 */
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace PrineZo
{
    /// <summary>Pure decisions for the service headcount, online viewers, Sunday attendance, and dashboard parts.</summary>
    public static class WorshipServiceHeadcountRules
    {
        /// <summary>
        /// TryNote accepts a trimmed note only if it has at most this many characters.
        /// </summary>
        public const int NoteMaximum = 500;
        /// <summary>
        /// Minutes after local midnight before which MondayPullDue says no; 480 is 8 × 60, which is
        /// 08:00.
        /// </summary>
        public const int MondayPullMinutes = 480;
        public const int RetentionDays = 90;

        /// <summary>
        /// The three reason codes go into ServiceViewerGroup.Reason, and ReasonText maps each one
        /// to display text. Any other code maps to an empty string.
        /// </summary>
        public const string ReasonNotConfigured = "not-configured";
        public const string ReasonCallFailed = "call-failed";
        public const string ReasonNoRecording = "no-recording";

        /// <summary>Blank yields no value; non-blank must parse as a whole count.</summary>
        public static bool TryOptional(string typed, out int? count)
        {
            // count is cleared before any test, so it is null both for blank input and for text
            // that fails to parse.
            count = null;
            if (string.IsNullOrWhiteSpace(typed))
            {
                return true;
            }

            int parsed;
            // Whether a value counts as a whole count is decided by the shared headcount parser. A
            // blank entry never reaches it.
            if (!WorshipHeadcountRules.TryParse(typed, out parsed))
            {
                return false;
            }

            count = parsed;
            return true;
        }

        public static bool TryNote(string typed, out string note)
        {
            // Null becomes an empty note, which passes. The trimmed text is given back even when
            // it is too long, so callers must check the result before they store it.
            note = (typed ?? string.Empty).Trim();
            return note.Length <= NoteMaximum;
        }

        public static bool ShouldReplaceOnline(bool existingTyped, bool overwriteTyped)
        {
            // A value the user did not type is always replaced. A typed value is replaced only
            // when the new value was typed too: (false, any) gives true, (true, false) gives
            // false, (true, true) gives true.
            return !existingTyped || overwriteTyped;
        }

        public static string PromptDefault(int? checkIn)
        {
            // The suggested default is blank for a missing check-in count and for zero or negative
            // counts, so the prompt never offers 0. Otherwise it holds the invariant-culture
            // digits, for example "42".
            return checkIn.HasValue && checkIn.Value > 0
                ? checkIn.Value.ToString(CultureInfo.InvariantCulture)
                : string.Empty;
        }

        /// <summary>One automatic local Monday pull at or after 08:00.</summary>
        public static bool MondayPullDue(DateTime now, DateTime? lastClaimed)
        {
            if (now.DayOfWeek != DayOfWeek.Monday)
            {
                return false;
            }
            // A claim earlier on the same calendar day blocks a second pull. Only the date part is
            // compared, so a claim at 08:01 blocks a run at 23:00 that same Monday.
            if (lastClaimed.HasValue && lastClaimed.Value.Date == now.Date)
            {
                return false;
            }
            // Minutes since midnight: 07:59 gives 479, which is not due, and 08:00 gives 480,
            // which is due.
            int minutes = now.Hour * 60 + now.Minute;
            return minutes >= MondayPullMinutes;
        }

        public static DateTime PreviousSunday(DateTime day)
        {
            // The time of day is dropped first, so the result is always midnight. A Sunday input
            // gives back its own date, and a Wednesday steps back three days.
            DateTime result = day.Date;
            while (result.DayOfWeek != DayOfWeek.Sunday)
            {
                result = result.AddDays(-1);
            }
            return result;
        }

        public static IReadOnlyList<DateTime> BackfillSundays(DateTime today, int days)
        {
            List<DateTime> result = new List<DateTime>();
            // A negative span is treated as zero. Then only today itself is checked, and it is
            // returned if it is a Sunday.
            int safeDays = days < 0 ? 0 : days;
            // The window runs from today minus the span up to today, with both ends included. A
            // span of 14 covers 15 dates, so it yields two or three Sundays depending on the
            // weekday.
            DateTime first = today.Date.AddDays(-safeDays);
            for (DateTime day = first; day <= today.Date; day = day.AddDays(1))
            {
                if (day.DayOfWeek == DayOfWeek.Sunday)
                {
                    result.Add(day);
                }
            }
            return result;
        }

        /// <summary>Rule chain for a recording's service: Wednesday, evening title/hour, then the default morning.</summary>
        public static string ServiceForRecording(DateTime localCreated, string title)
        {
            // The checks run in a fixed order, so a Wednesday recording is "wednesday" even when
            // its title says evening.
            if (localCreated.DayOfWeek == DayOfWeek.Wednesday)
            {
                return "wednesday";
            }
            string safeTitle = title ?? string.Empty;
            // A title with "evening" or "revival", or a local start at 15:00 or later, marks the
            // evening service. Anything else falls through to the morning service.
            if (safeTitle.Contains("evening", StringComparison.OrdinalIgnoreCase)
                || safeTitle.Contains("revival", StringComparison.OrdinalIgnoreCase)
                || localCreated.Hour >= 15)
            {
                return "sunday-evening";
            }
            return "sunday-morning";
        }

        /// <summary>Sums available unique viewers for one service and preserves unavailable diagnostics.</summary>
        public static ServiceViewerGroup Combine(string serviceKey, IEnumerable<MuxAssetFact> assets)
        {
            int total = 0;
            bool any = false;
            List<string> ids = new List<string>();
            string reason = string.Empty;
            string detail = string.Empty;
            if (assets != null)
            {
                foreach (MuxAssetFact asset in assets)
                {
                    // Only assets with a viewer figure add to the total. An asset with viewers but
                    // a blank id still counts and is just left out of the id list.
                    if (asset.Viewers.HasValue)
                    {
                        any = true;
                        total += asset.Viewers.Value;
                        if (!string.IsNullOrWhiteSpace(asset.AssetId))
                        {
                            ids.Add(asset.AssetId.Trim());
                        }
                    }
                    else if (reason.Length == 0)
                    {
                        reason = string.IsNullOrWhiteSpace(asset.Reason) ? ReasonCallFailed : asset.Reason;
                        detail = asset.Detail ?? string.Empty;
                    }
                }
            }
            // Viewers stay null only when no asset had a figure. If any asset had one, the reason
            // and detail are cleared. For example, assets with 120 viewers and with none give a
            // total of 120 and no reason.
            return new ServiceViewerGroup(
                serviceKey,
                any ? total : (int?)null,
                string.Join(",", ids),
                any ? string.Empty : reason,
                any ? string.Empty : detail);
        }

        public static IReadOnlyList<ServiceViewerGroup> GroupForDate(
            IEnumerable<MuxAssetFact> assets, DateTime serviceDate, TimeZoneInfo zone)
        {
            // A null zone falls back to the machine's local zone.
            TimeZoneInfo useZone = zone ?? TimeZoneInfo.Local;
            Dictionary<string, List<MuxAssetFact>> groups = new Dictionary<string, List<MuxAssetFact>>(StringComparer.Ordinal);
            if (assets != null)
            {
                foreach (MuxAssetFact asset in assets)
                {
                    // CreatedUtc is marked as UTC before conversion, so its kind is ignored and
                    // the value is always read as UTC. A recording made late on Saturday UTC can
                    // still fall on the Sunday service date, or miss it, once it is in local time.
                    DateTime local = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(asset.CreatedUtc, DateTimeKind.Utc), useZone);
                    if (local.Date != serviceDate.Date)
                    {
                        continue;
                    }
                    // The service bucket is chosen from the local time, not the UTC time, so the
                    // hour-15 evening rule applies to local clock hours.
                    string key = ServiceForRecording(local, asset.Title);
                    List<MuxAssetFact> bucket;
                    if (!groups.TryGetValue(key, out bucket))
                    {
                        bucket = new List<MuxAssetFact>();
                        groups.Add(key, bucket);
                    }
                    bucket.Add(asset);
                }
            }
            List<ServiceViewerGroup> result = new List<ServiceViewerGroup>();
            // The output follows the order of WorshipServiceKeys.All, not the order the recordings
            // arrived in. Services with no recording that day are left out. So FirstReason sees
            // the groups in this fixed order.
            foreach (string key in WorshipServiceKeys.All)
            {
                List<MuxAssetFact> bucket;
                if (groups.TryGetValue(key, out bucket))
                {
                    result.Add(Combine(key, bucket));
                }
            }
            return result;
        }

        /// <summary>
        /// A null sequence gives null. The total is null when no group has a figure, which keeps
        /// "no data" apart from a real total of zero viewers.
        /// </summary>
        public static int? SumViewers(IEnumerable<ServiceViewerGroup> groups)
        {
            if (groups == null)
            {
                return null;
            }
            bool any = false;
            int total = 0;
            foreach (ServiceViewerGroup group in groups)
            {
                if (group.Viewers.HasValue)
                {
                    any = true;
                    total += group.Viewers.Value;
                }
            }
            return any ? total : (int?)null;
        }

        /// <summary>
        /// Returns the reason of the first group that has no viewers and a non-blank reason, and
        /// gives back that group's detail as well. Null input, or input with no such group, gives
        /// an empty reason and empty detail.
        /// </summary>
        public static string FirstReason(IEnumerable<ServiceViewerGroup> groups, out string detail)
        {
            detail = string.Empty;
            if (groups == null)
            {
                return string.Empty;
            }
            foreach (ServiceViewerGroup group in groups)
            {
                if (!group.Viewers.HasValue && !string.IsNullOrWhiteSpace(group.Reason))
                {
                    detail = group.Detail ?? string.Empty;
                    return group.Reason;
                }
            }
            return string.Empty;
        }

        public static string ReasonText(string code, string detail)
        {
            if (code == ReasonNotConfigured)
            {
                return Strings.Get("Headcount_ReasonNotConfigured");
            }
            if (code == ReasonCallFailed)
            {
                // The trimmed detail goes in by a plain ordinal replace of the {0} token, so
                // braces inside the detail are copied as they are and are not read as format
                // items.
                string safeDetail = (detail ?? string.Empty).Trim();
                return Strings.Get("Headcount_ReasonCallFailed").Replace("{0}", safeDetail, StringComparison.Ordinal);
            }
            if (code == ReasonNoRecording)
            {
                return Strings.Get("Headcount_ReasonNoRecording");
            }
            return string.Empty;
        }

        public static string PartialClassNote(int savedClasses, int activeClasses)
        {
            // No note is made when either count is zero or less, or when every active class has
            // saved. For example, 3 saved of 5 active gives missing = 2, and the text gets 2 and
            // 5.
            if (activeClasses <= 0 || savedClasses <= 0 || savedClasses >= activeClasses)
            {
                return string.Empty;
            }
            int missing = activeClasses - savedClasses;
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("Headcount_PartialClasses"),
                missing.ToString(CultureInfo.CurrentCulture),
                activeClasses.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// The class note and the online reason text each go on their own line, and blank parts are
        /// left out. When neither part has text, the result is an empty string.
        /// </summary>
        public static string ReviewNote(string partialClasses, string onlineReason, string detail)
        {
            List<string> lines = new List<string>();
            if (!string.IsNullOrWhiteSpace(partialClasses))
            {
                lines.Add(partialClasses.Trim());
            }
            string online = ReasonText(onlineReason, detail);
            if (online.Length > 0)
            {
                lines.Add(online);
            }
            return string.Join(Environment.NewLine, lines);
        }

        public static bool TryService(string text, out string key)
        {
            string trimmed = (text ?? string.Empty).Trim();
            // Blank service text means the morning service, so CSV rows may leave the service cell
            // empty.
            if (trimmed.Length == 0
                || trimmed.Equals("sunday-morning", StringComparison.OrdinalIgnoreCase))
            {
                key = "sunday-morning";
                return true;
            }
            // The checks go from specific to general, and "evening" is checked before "wednesday".
            // So "Wednesday evening" becomes sunday-evening and "Sunday morning" becomes
            // sunday-morning. Text with none of the words, such as "Friday", is rejected.
            if (trimmed.Equals("sunday-evening", StringComparison.OrdinalIgnoreCase)
                || trimmed.Contains("evening", StringComparison.OrdinalIgnoreCase))
            {
                key = "sunday-evening";
                return true;
            }
            if (trimmed.Equals("wednesday", StringComparison.OrdinalIgnoreCase)
                || trimmed.Contains("wednesday", StringComparison.OrdinalIgnoreCase))
            {
                key = "wednesday";
                return true;
            }
            if (trimmed.Contains("morning", StringComparison.OrdinalIgnoreCase)
                || trimmed.Contains("sunday", StringComparison.OrdinalIgnoreCase))
            {
                key = "sunday-morning";
                return true;
            }
            key = string.Empty;
            return false;
        }

        public static IReadOnlyList<WorshipCountSuggestion> ParseCsv(string csv, out IReadOnlyList<string> errors)
        {
            List<WorshipCountSuggestion> rows = new List<WorshipCountSuggestion>();
            List<string> problems = new List<string>();
            // errors shares the list that is filled below, so the caller sees every line problem
            // even though rows are still returned for the good lines.
            errors = problems;
            if (string.IsNullOrWhiteSpace(csv))
            {
                return rows;
            }
            // CRLF, lone CR and LF endings are all turned into LF before the split. lineIndex
            // therefore counts physical lines, blank ones included, so a reported line number
            // matches the file.
            string[] lines = csv.Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n').Split('\n');
            bool headerHandled = false;
            for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
            {
                string line = lines[lineIndex].Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                string[] cells = SplitCsv(line);
                // Only the first non-blank line may be taken as a header, and only when its first
                // cell contains "date". After that, every line is read as data.
                if (!headerHandled && LooksLikeHeader(cells))
                {
                    headerHandled = true;
                    continue;
                }
                headerHandled = true;
                DateTime date;
                // Columns in order are date, service, campus, in-person count and optional online
                // viewers. A missing cell is read as an empty string, so a short row fails the
                // check for that column and does not throw.
                if (!TryDate(cells.Length > 0 ? cells[0] : string.Empty, out date))
                {
                    problems.Add(LineProblem(lineIndex, Strings.Get("Headcount_CsvDate")));
                    continue;
                }
                string service;
                if (!TryService(cells.Length > 1 ? cells[1] : string.Empty, out service))
                {
                    problems.Add(LineProblem(lineIndex, Strings.Get("Headcount_CsvService")));
                    continue;
                }
                string campus = cells.Length > 2 ? cells[2].Trim() : string.Empty;
                int count;
                if (!WorshipHeadcountRules.TryParse(cells.Length > 3 ? cells[3] : string.Empty, out count))
                {
                    problems.Add(LineProblem(lineIndex, Strings.Get("Headcount_CsvCount")));
                    continue;
                }
                int? viewers = null;
                // An empty or missing fifth cell leaves viewers null. Only a non-blank value that
                // fails to parse rejects the row.
                if (cells.Length > 4 && !string.IsNullOrWhiteSpace(cells[4]))
                {
                    if (!TryOptional(cells[4], out viewers))
                    {
                        problems.Add(LineProblem(lineIndex, Strings.Get("Headcount_CsvOnline")));
                        continue;
                    }
                }
                // Each good row keeps only the date part and is tagged with the source "csv".
                // Cells after the fifth, such as the note column that ToCsv writes, are ignored.
                rows.Add(new WorshipCountSuggestion
                {
                    Date = date.Date,
                    ServiceKey = service,
                    CampusKey = campus,
                    InPerson = count,
                    OnlineViewers = viewers,
                    Source = "csv"
                });
            }
            return rows;
        }

        public static IReadOnlyList<WorshipCountSuggestion> ReadSlideText(string text, string source)
        {
            List<WorshipCountSuggestion> result = new List<WorshipCountSuggestion>();
            if (string.IsNullOrWhiteSpace(text))
            {
                return result;
            }
            // All dates are matched once, up front. Each attendance match is then paired with a
            // date by its position in the text.
            MatchCollection dates = DatePattern.Matches(text);
            MatchCollection attendance = AttendancePattern.Matches(text);
            int previousEnd = 0;
            foreach (Match match in attendance)
            {
                // Service words are read no further back than the end of the count before, so an
                // earlier service's label is not read for this one.
                int after = previousEnd;
                // previousEnd moves forward before the parse check, so a count that fails to parse
                // still marks where the next count's service window starts.
                previousEnd = match.Index + match.Length;
                int count;
                if (!WorshipHeadcountRules.TryParse(match.Groups[1].Value, out count))
                {
                    continue;
                }
                DateTime date;
                int datePos;
                // A count with no usable date anywhere in the text is skipped, not given a default
                // date.
                if (!NearestDate(dates, match.Index, out date, out datePos))
                {
                    continue;
                }
                // The context window runs from 40 characters before the earlier of the date and
                // the count to 80 characters past the count's end. It is clamped to the text
                // bounds. The online figure is searched only inside this window, and service
                // words only in the part of it that ends with the count and starts after the count
                // before.
                int start = Math.Max(0, Math.Min(datePos, match.Index) - 40);
                // Example: a date at 100 and a count match at 130 of length 15 give start 60 and
                // end 225.
                int end = Math.Min(text.Length, Math.Max(datePos, match.Index) + match.Length + 80);
                string context = text.Substring(start, end - start);
                int serviceStart = Math.Max(start, after);
                string serviceContext = text.Substring(serviceStart, match.Index + match.Length - serviceStart);
                string service = "sunday-morning";
                // "evening" is checked before "wednesday", and the morning service is the default
                // when neither word appears.
                if (serviceContext.Contains("evening", StringComparison.OrdinalIgnoreCase))
                {
                    service = "sunday-evening";
                }
                else if (serviceContext.Contains("wednesday", StringComparison.OrdinalIgnoreCase))
                {
                    service = "wednesday";
                }
                int? online = null;
                // Only the first online-viewer label in the window is used. If it is missing or
                // its number fails to parse, the suggestion has no online figure.
                Match onlineMatch = OnlinePattern.Match(context);
                int viewers;
                if (onlineMatch.Success && WorshipHeadcountRules.TryParse(onlineMatch.Groups[1].Value, out viewers))
                {
                    online = viewers;
                }
                // Slide suggestions never carry a campus. The given source is stored, with null
                // stored as empty.
                result.Add(new WorshipCountSuggestion
                {
                    Date = date.Date,
                    ServiceKey = service,
                    CampusKey = string.Empty,
                    InPerson = count,
                    OnlineViewers = online,
                    Source = source ?? string.Empty
                });
            }
            return result;
        }

        public static string TextFromSlideXml(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return string.Empty;
            }
            StringBuilder builder = new StringBuilder();
            // Each text run of the form <a:t>…</a:t> is taken in document order. Entities such as
            // &amp; are decoded, and each non-blank run becomes its own line, so labels and
            // numbers on separate runs end up on separate lines.
            foreach (Match match in SlideTextPattern.Matches(xml))
            {
                string text = WebUtility.HtmlDecode(match.Groups[1].Value).Trim();
                if (text.Length > 0)
                {
                    builder.AppendLine(text);
                }
            }
            return builder.ToString();
        }

        public static WorshipHeadcountReport Build(DateTime from, DateTime to, string serviceKey,
            IEnumerable<WorshipServiceRecord> rows, IEnumerable<WorshipServiceRecord> priorRows)
        {
            List<WorshipServiceRecord> selected = Filter(rows, from, to, serviceKey);
            // The comparison window is the same range one calendar year earlier with the same
            // service filter. AddYears turns 29 February into 28 February.
            List<WorshipServiceRecord> prior = Filter(priorRows, from.AddYears(-1), to.AddYears(-1), serviceKey);
            List<int> counts = InPerson(selected);
            List<int> priorCounts = InPerson(prior);
            // Average and ThisAverage hold the same value. Highest and Lowest are null when no
            // selected row has an in-person count.
            return new WorshipHeadcountReport
            {
                Rows = selected,
                Average = Average(counts),
                Highest = Extreme(selected, true),
                Lowest = Extreme(selected, false),
                Weeks = Periods(selected, true),
                Months = Periods(selected, false),
                ThisTotal = Sum(counts),
                PriorTotal = Sum(priorCounts),
                PriorHasCounts = priorCounts.Count > 0,
                ThisAverage = Average(counts),
                PriorAverage = Average(priorCounts)
            };
        }

        public static string ReportText(WorshipHeadcountReport report, DateTime from, DateTime to)
        {
            List<string> lines = new List<string>();
            lines.Add(Strings.Get("Headcount_ReportTitle"));
            // Both ends of the range are shown as yyyy-MM-dd in the invariant culture, whatever
            // the user's culture.
            lines.Add(from.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " – " + to.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            // The empty message is chosen when no row has an in-person count, not only when there
            // are no rows. So a range with only online figures still reports as empty.
            if (report == null || InPerson(report.Rows).Count == 0)
            {
                lines.Add(Strings.Get("Headcount_ReportEmpty"));
                return string.Join(Environment.NewLine, lines);
            }
            lines.Add(string.Format(CultureInfo.CurrentCulture, Strings.Get("Headcount_ReportAverage"), FormatAverage(report.Average)));
            if (report.Highest != null && report.Highest.InPerson.HasValue)
            {
                lines.Add(string.Format(CultureInfo.CurrentCulture, Strings.Get("Headcount_ReportHigh"),
                    report.Highest.InPerson.Value.ToString(CultureInfo.CurrentCulture),
                    report.Highest.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " " + WorshipServiceKeys.Label(report.Highest.ServiceKey)));
            }
            if (report.Lowest != null && report.Lowest.InPerson.HasValue)
            {
                lines.Add(string.Format(CultureInfo.CurrentCulture, Strings.Get("Headcount_ReportLow"),
                    report.Lowest.InPerson.Value.ToString(CultureInfo.CurrentCulture),
                    report.Lowest.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " " + WorshipServiceKeys.Label(report.Lowest.ServiceKey)));
            }
            foreach (WorshipHeadcountPeriod week in report.Weeks)
            {
                lines.Add(string.Format(CultureInfo.CurrentCulture, Strings.Get("Headcount_ReportWeek"),
                    week.Start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), week.Total.ToString(CultureInfo.CurrentCulture)));
            }
            foreach (WorshipHeadcountPeriod month in report.Months)
            {
                lines.Add(string.Format(CultureInfo.CurrentCulture, Strings.Get("Headcount_ReportMonth"),
                    month.Start.ToString("yyyy-MM", CultureInfo.InvariantCulture), month.Total.ToString(CultureInfo.CurrentCulture)));
            }
            // The year-over-year line is shown only when the prior window had at least one
            // in-person count. Otherwise a fixed "none" line takes its place.
            if (report.PriorHasCounts)
            {
                lines.Add(string.Format(CultureInfo.CurrentCulture, Strings.Get("Headcount_ReportYear"),
                    report.ThisTotal.ToString(CultureInfo.CurrentCulture), FormatAverage(report.ThisAverage),
                    report.PriorTotal.ToString(CultureInfo.CurrentCulture), FormatAverage(report.PriorAverage)));
            }
            else
            {
                lines.Add(Strings.Get("Headcount_ReportYearNone"));
            }
            return string.Join(Environment.NewLine, lines);
        }

        public static string ToCsv(IEnumerable<WorshipServiceRecord> rows)
        {
            StringBuilder builder = new StringBuilder();
            // The header comes from the string table. Each row then writes date, service, campus,
            // in-person, online and note, and a missing number becomes an empty cell.
            builder.AppendLine(Strings.Get("Headcount_CsvHeader"));
            if (rows == null)
            {
                return builder.ToString();
            }
            foreach (WorshipServiceRecord row in rows)
            {
                builder.Append(row.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                builder.Append(',');
                builder.Append(Csv(row.ServiceKey));
                builder.Append(',');
                builder.Append(Csv(row.CampusKey));
                builder.Append(',');
                builder.Append(row.InPerson.HasValue ? row.InPerson.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);
                builder.Append(',');
                builder.Append(row.OnlineViewers.HasValue ? row.OnlineViewers.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);
                builder.Append(',');
                builder.AppendLine(Csv(row.Note));
            }
            return builder.ToString();
        }

        public static string YearLine(int year, IEnumerable<WorshipServiceRecord> morningRows)
        {
            // Rows without an in-person count are left out. If none remain, the line is empty
            // rather than a row of dashes.
            List<int> counts = InPerson(morningRows);
            if (counts.Count == 0)
            {
                return string.Empty;
            }
            // High and low both start at the first count, so a single count is both the high and
            // the low.
            int high = counts[0];
            int low = counts[0];
            foreach (int count in counts)
            {
                if (count > high)
                {
                    high = count;
                }
                if (count < low)
                {
                    low = count;
                }
            }
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("Headcount_ExposureYear"),
                year.ToString(CultureInfo.InvariantCulture), FormatAverage(Average(counts)),
                high.ToString(CultureInfo.CurrentCulture), low.ToString(CultureInfo.CurrentCulture));
        }

        public static string DashboardLine(DateTime sunday, int? inPerson, string sundaySchool, string online)
        {
            // A missing in-person count, or a blank Sunday school or online text, is shown as the
            // dash string.
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("Headcount_Dashboard"),
                sunday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                inPerson.HasValue ? inPerson.Value.ToString(CultureInfo.CurrentCulture) : Strings.Get("Headcount_ExposureDash"),
                string.IsNullOrWhiteSpace(sundaySchool) ? Strings.Get("Headcount_ExposureDash") : sundaySchool.Trim(),
                string.IsNullOrWhiteSpace(online) ? Strings.Get("Headcount_ExposureDash") : online.Trim());
        }

        private static List<WorshipServiceRecord> Filter(IEnumerable<WorshipServiceRecord> rows, DateTime from, DateTime to, string serviceKey)
        {
            List<WorshipServiceRecord> result = new List<WorshipServiceRecord>();
            if (rows == null)
            {
                return result;
            }
            string service = serviceKey ?? string.Empty;
            foreach (WorshipServiceRecord row in rows)
            {
                // Both ends are inclusive and only dates are compared, so a row at any time on the
                // to-date is kept.
                if (row.Date.Date < from.Date || row.Date.Date > to.Date)
                {
                    continue;
                }
                // An empty or null service key means all services. Otherwise the key must match
                // exactly, case included.
                if (service.Length > 0 && !string.Equals(row.ServiceKey, service, StringComparison.Ordinal))
                {
                    continue;
                }
                result.Add(row);
            }
            // Rows are sorted by date, then by service key in ordinal order. Extreme depends on
            // this order when counts tie.
            result.Sort(delegate(WorshipServiceRecord left, WorshipServiceRecord right)
            {
                int byDate = left.Date.CompareTo(right.Date);
                return byDate != 0 ? byDate : string.Compare(left.ServiceKey, right.ServiceKey, StringComparison.Ordinal);
            });
            return result;
        }

        private static List<int> InPerson(IEnumerable<WorshipServiceRecord> rows)
        {
            List<int> counts = new List<int>();
            if (rows == null)
            {
                return counts;
            }
            foreach (WorshipServiceRecord row in rows)
            {
                if (row.InPerson.HasValue)
                {
                    counts.Add(row.InPerson.Value);
                }
            }
            return counts;
        }

        private static int Sum(IReadOnlyList<int> counts)
        {
            int total = 0;
            foreach (int count in counts)
            {
                total += count;
            }
            return total;
        }

        private static double? Average(IReadOnlyList<int> counts)
        {
            if (counts.Count == 0)
            {
                return null;
            }
            // Example: counts 100, 150 and 200 give 450 / 3.0 = 150.0. An empty list gives null,
            // not a division by zero.
            return Sum(counts) / (double)counts.Count;
        }

        private static string FormatAverage(double? average)
        {
            if (!average.HasValue)
            {
                return Strings.Get("Headcount_ExposureDash");
            }
            // Always one decimal place, in the current culture, so 150 shows as "150.0" and
            // "150,0" in cultures that use a decimal comma.
            return average.Value.ToString("0.0", CultureInfo.CurrentCulture);
        }

        private static WorshipServiceRecord Extreme(IReadOnlyList<WorshipServiceRecord> rows, bool highest)
        {
            WorshipServiceRecord result = null;
            foreach (WorshipServiceRecord row in rows)
            {
                if (!row.InPerson.HasValue)
                {
                    continue;
                }
                if (result == null)
                {
                    result = row;
                    continue;
                }
                // The comparison is strict, so on a tie the first row in the sorted order wins.
                // That is the earliest date, then the lowest service key.
                bool replace = highest ? row.InPerson.Value > result.InPerson.Value : row.InPerson.Value < result.InPerson.Value;
                if (replace)
                {
                    result = row;
                }
            }
            return result;
        }

        private static IReadOnlyList<WorshipHeadcountPeriod> Periods(IReadOnlyList<WorshipServiceRecord> rows, bool weekly)
        {
            SortedDictionary<DateTime, List<int>> buckets = new SortedDictionary<DateTime, List<int>>();
            foreach (WorshipServiceRecord row in rows)
            {
                if (!row.InPerson.HasValue)
                {
                    continue;
                }
                // A weekly bucket is keyed by the Sunday on or before the row's date, and a
                // monthly bucket by the first day of its month. For example, Wednesday 10 January
                // goes to Sunday 7 January and to 1 January.
                DateTime start = weekly ? PreviousSunday(row.Date) : new DateTime(row.Date.Year, row.Date.Month, 1);
                List<int> bucket;
                if (!buckets.TryGetValue(start, out bucket))
                {
                    bucket = new List<int>();
                    buckets.Add(start, bucket);
                }
                bucket.Add(row.InPerson.Value);
            }
            List<WorshipHeadcountPeriod> result = new List<WorshipHeadcountPeriod>();
            foreach (KeyValuePair<DateTime, List<int>> bucket in buckets)
            {
                // The SortedDictionary returns periods in date order. Each bucket holds at least
                // one count, so the fallback of zero for the average is never used.
                result.Add(new WorshipHeadcountPeriod(bucket.Key, Sum(bucket.Value), bucket.Value.Count, Average(bucket.Value) ?? 0));
            }
            return result;
        }

        private static bool LooksLikeHeader(string[] cells)
        {
            if (cells.Length == 0)
            {
                return false;
            }
            return cells[0].Contains("date", StringComparison.OrdinalIgnoreCase);
        }

        private static string LineProblem(int index, string reason)
        {
            // lineIndex is zero-based, so one is added to give the line number people see in the
            // file.
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("Headcount_CsvLine"),
                (index + 1).ToString(CultureInfo.CurrentCulture), reason);
        }

        private static bool TryDate(string text, out DateTime date)
        {
            date = new DateTime(1, 1, 1);
            string trimmed = text.Trim();
            if (trimmed.Length == 0)
            {
                return false;
            }
            // Dates are tried in order: exact yyyy-MM-dd, then the invariant culture, then the
            // current culture. Under the invariant culture, "03/04/2024" is read month first, as 4
            // March.
            if (DateTime.TryParseExact(trimmed, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return true;
            }
            if (DateTime.TryParse(trimmed, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out date))
            {
                return true;
            }
            return DateTime.TryParse(trimmed, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out date);
        }

        private static bool NearestDate(MatchCollection dates, int countAt, out DateTime date, out int dateAt)
        {
            date = new DateTime(1, 1, 1);
            dateAt = -1;
            Match before = null;
            foreach (Match match in dates)
            {
                // The latest date that starts at or before the count wins. Matches come in text
                // order, so the last one that qualifies is kept.
                if (match.Index <= countAt && (before == null || match.Index > before.Index))
                {
                    before = match;
                }
            }
            // When no date comes before the count, the first date in the text is used, even though
            // it comes after the count.
            if (before == null)
            {
                foreach (Match match in dates)
                {
                    before = match;
                    break;
                }
            }
            if (before == null || !TryDate(before.Value, out date))
            {
                return false;
            }
            dateAt = before.Index;
            return true;
        }

        private static string[] SplitCsv(string line)
        {
            List<string> cells = new List<string>();
            StringBuilder current = new StringBuilder();
            bool quoted = false;
            for (int index = 0; index < line.Length; index++)
            {
                char value = line[index];
                if (value == '"')
                {
                    // Inside quotes, a doubled quote gives one literal quote. Any other quote
                    // switches quoted mode and is not copied.
                    if (quoted && index + 1 < line.Length && line[index + 1] == '"')
                    {
                        current.Append('"');
                        index++;
                    }
                    else
                    {
                        quoted = !quoted;
                    }
                    continue;
                }
                // A comma splits cells only outside quotes. For example, "a,b",c gives the cells
                // a,b and c. Cells are not trimmed here.
                if (value == ',' && !quoted)
                {
                    cells.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(value);
            }
            // The last cell is always added, so a line ending in a comma gives a trailing empty
            // cell.
            cells.Add(current.ToString());
            return cells.ToArray();
        }

        private static string Csv(string value)
        {
            string safe = value ?? string.Empty;
            // A value is quoted only when it holds a comma, a quote or a line break, and inner
            // quotes are doubled. For example, say "hi", ok becomes "say ""hi"", ok".
            if (safe.IndexOfAny(new char[] { ',', '"', '\n', '\r' }) < 0)
            {
                return safe;
            }
            return "\"" + safe.Replace("\"", "\"\"", StringComparison.Ordinal) + "\"";
        }

        /// <summary>
        /// Three date forms are accepted: yyyy-MM-dd, a slash form with a four-digit year, and a
        /// month name or its abbreviation followed by day and year, such as "Mar. 3, 2024".
        /// </summary>
        private static readonly Regex DatePattern = new Regex(
            @"\b(?:\d{4}-\d{2}-\d{2}|\d{1,2}/\d{1,2}/\d{4}|(?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec)[a-z]*\.?\s+\d{1,2},?\s+\d{4})\b",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
        /// <summary>
        /// The label must be followed by an ASCII or full-width colon. Group 1 captures up to seven
        /// digits and commas, such as "1,234".
        /// </summary>
        private static readonly Regex AttendancePattern = new Regex(
            @"(?:attendance|in[ -]?person(?:\s+headcount)?|headcount)\s*[:：]\s*([0-9,]{1,7})",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
        /// <summary>
        /// Only these viewer labels are recognised, and each takes the same colon and number form
        /// as the attendance pattern.
        /// </summary>
        private static readonly Regex OnlinePattern = new Regex(
            @"(?:online viewers|MUX\.com online viewers|MUX\.com unique viewers(?:,\s*past week)?)\s*[:：]\s*([0-9,]{1,7})",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
        /// <summary>
        /// Only the text inside &lt;a:t&gt; elements is captured, and a run that contains a '&lt;'
        /// is not matched.
        /// </summary>
        private static readonly Regex SlideTextPattern = new Regex(@"<a:t[^>]*>([^<]*)</a:t>",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    }
}
