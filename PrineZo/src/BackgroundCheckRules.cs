/*
 * Turns stored background-check and training rows into the statuses, marks, filters, counts,
 * printed reports and CSV that the screens show. BackgroundCheckLookup keeps a per-person map and
 * the settings from BackgroundCheckDatabase, and reloads them once 30 seconds have passed or after
 * Forget. Mark and Find return nothing unless the user passes BackgroundCheckAccess.CanSee. The
 * status logic is built in layers. Normalize maps unknown codes to not_started, Effective turns a
 * cleared status past its expiry into expired, Listed adds the expiring state inside the warning
 * window, and Overall takes the worse of the check and any tracked training by Rank. Matches,
 * Filter, Counts, Report, Csv, ScheduleMark and ListLine all build on Overall or Listed, using the
 * same today and settings values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PrineZo
{
    /// <summary>One person's background check, with optional training.</summary>
    public sealed class BackgroundCheckRecord
    {
        /// <summary>
        /// Key of the cached lookup map; Validate rejects zero or negative ids with "person".
        /// </summary>
        public int PersonId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string CheckStatus { get; set; } = BackgroundCheckStatus.NotStarted;
        /// <summary>
        /// Only the date part is compared anywhere below, so the time of day never changes a
        /// result.
        /// </summary>
        public DateTime? CheckCompleted { get; set; }
        public DateTime? CheckExpires { get; set; }
        /// <summary>Whether training is tracked next to the background check.</summary>
        public bool TrainingTracked { get; set; }
        /// <summary>
        /// Read only when TrainingTracked is true; otherwise every rule below ignores the training
        /// status and dates.
        /// </summary>
        public string TrainingStatus { get; set; } = BackgroundCheckStatus.NotStarted;
        public DateTime? TrainingCompleted { get; set; }
        public DateTime? TrainingExpires { get; set; }
        /// <summary>
        /// Printed only in the detail Report and the detail CSV.
        /// </summary>
        public string Notes { get; set; } = string.Empty;
    }

    /// <summary>Stored status codes, plus the listed-only expiring state.</summary>
    public static class BackgroundCheckStatus
    {
        public const string NotStarted = "not_started";
        public const string Pending = "pending";
        public const string Cleared = "cleared";
        public const string Failed = "failed";
        public const string Expired = "expired";
        /// <summary>
        /// Never stored: it is missing from Stored, so IsStored rejects it and Normalize would turn
        /// it into not_started.
        /// </summary>
        public const string Expiring = "expiring";

        public static readonly string[] Stored = { NotStarted, Pending, Cleared, Failed, Expired };

        public static bool IsStored(string? code)
        {
            // Trimmed, so " cleared " counts as stored, while null becomes empty and fails; the
            // comparison is case-sensitive, so "Cleared" fails.
            var value = (code ?? string.Empty).Trim();
            foreach (var stored in Stored)
            {
                if (stored == value) return true;
            }
            return false;
        }
    }

    /// <summary>Cached records and settings, reloaded after a short while.</summary>
    public static class BackgroundCheckLookup
    {
        /// <summary>
        /// Guards the reload fields in Ensure and Forget.
        /// </summary>
        private static readonly object Gate = new object();
        private static Dictionary<int, BackgroundCheckRecord> _rows = new Dictionary<int, BackgroundCheckRecord>();
        private static BackgroundCheckSettings _settings = BackgroundCheckSettings.CreateDefault();
        /// <summary>
        /// MinValue together with _ready false makes the first Ensure call load from the database.
        /// </summary>
        private static DateTime _loadedUtc = DateTime.MinValue;
        private static bool _ready;

        /// <summary>
        /// Refreshes the cache as needed but, unlike Mark and Find, does not check access.
        /// </summary>
        public static BackgroundCheckSettings Settings
        {
            get
            {
                Ensure();
                return _settings;
            }
        }

        public static void Forget()
        {
            lock (Gate)
            {
                // Clearing both fields makes the next Ensure reload whatever the age of the cache.
                _loadedUtc = DateTime.MinValue;
                _ready = false;
            }
        }

        public static string Mark(int personId)
        {
            // The id and access checks come first, so an invalid id or a user without CanSee never
            // triggers a load; Ensure returns true whenever it returns.
            if (personId <= 0 || !BackgroundCheckAccess.CanSee() || !Ensure()) return string.Empty;
            // A person with no record leaves row null, which Overall treats as not_started.
            _rows.TryGetValue(personId, out var row);
            // Managers get the detailed label, and everyone else sees only cleared or the
            // needs-check text.
            return BackgroundCheckRules.ScheduleMark(row, BackgroundCheckAccess.CanManage(), DateTime.Today, _settings);
        }

        public static BackgroundCheckRecord? Find(int personId)
        {
            if (personId <= 0 || !BackgroundCheckAccess.CanSee() || !Ensure()) return null;
            _rows.TryGetValue(personId, out var row);
            return row;
        }

        public static string Decorate(string? name, int personId)
        {
            // An empty mark, as for users who cannot see checks, leaves just the trimmed name.
            return BackgroundCheckRules.Decorate(name, Mark(personId));
        }

        private static bool Ensure()
        {
            lock (Gate)
            {
                // The cache counts as fresh for under 30 seconds: a load at 10:00:00 UTC serves
                // calls until about 10:00:29.
                if (_ready && (DateTime.UtcNow - _loadedUtc).TotalSeconds < 30) return true;
                // Both values are loaded into locals first and then assigned together, so the map
                // and settings come from the same reload.
                var rows = BackgroundCheckDatabase.Instance.LoadMap();
                var settings = BackgroundCheckDatabase.Instance.ReadSettings();
                _rows = rows;
                _settings = settings;
                _loadedUtc = DateTime.UtcNow;
                _ready = true;
                return true;
            }
        }
    }

    /// <summary>Who may manage background checks and who may see them.</summary>
    public static class BackgroundCheckAccess
    {
        public const string Manage = "BackgroundChecks";

        public static bool CanManage()
        {
            return PrineZo.Security.UserContext.CanUpdate(Manage);
        }

        /// <summary>Managers, and users of the screens that show who is cleared.</summary>
        public static bool CanSee()
        {
            // Any one of these permissions is enough to see whether people are cleared.
            return CanManage()
                || PrineZo.Security.UserContext.CanAccess("Announcements")
                || PrineZo.Security.UserContext.CanAccess("TeamsEdit")
                || PrineZo.Security.UserContext.CanAccess("Vbs")
                || PrineZo.Security.UserContext.CanAccess("VbsManage");
        }
    }

    public sealed class BackgroundCheckSettings
    {
        public const int DefaultWarnDays = 30;

        public bool WarnBefore { get; set; } = true;
        /// <summary>
        /// Used through ClampDays, so values outside 1 to 365 are pulled into that range when
        /// checked.
        /// </summary>
        public int WarnDays { get; set; } = DefaultWarnDays;

        public static BackgroundCheckSettings CreateDefault()
        {
            return new BackgroundCheckSettings();
        }
    }

    public static class BackgroundCheckRules
    {
        /// <summary>
        /// Status filter value that keeps every row whose overall status is anything but cleared,
        /// expiring included.
        /// </summary>
        public const string NeedsAttention = "needs";

        public static string Normalize(string? code)
        {
            var value = (code ?? string.Empty).Trim();
            return BackgroundCheckStatus.IsStored(value) ? value : BackgroundCheckStatus.NotStarted;
        }

        public static int ClampDays(int days)
        {
            // Examples: 0 or a negative gives 1, 400 gives 365, and 30 stays 30.
            if (days < 1) return 1;
            return Math.Min(days, 365);
        }

        /// <summary>Empty means save may continue.</summary>
        public static string Validate(BackgroundCheckRecord row)
        {
            // Returns the code of the first failing rule, so a row with several problems reports
            // only the earliest in this order.
            if (row == null || row.PersonId <= 0) return "person";
            if (!BackgroundCheckStatus.IsStored(row.CheckStatus)) return "status";
            // The same day on both dates is allowed; only a completion date later than the expiry
            // fails.
            if (DatesReversed(row.CheckCompleted, row.CheckExpires)) return "dates";
            if (row.TrainingTracked)
            {
                if (!BackgroundCheckStatus.IsStored(row.TrainingStatus)) return "training";
                if (DatesReversed(row.TrainingCompleted, row.TrainingExpires)) return "training_dates";
            }
            return string.Empty;
        }

        /// <summary>A cleared status past its expiry date counts as expired.</summary>
        public static string Effective(string? stored, DateTime? expires, DateTime today)
        {
            // Normalizing first means an unknown or blank code is judged as not_started.
            var code = Normalize(stored);
            if (code == BackgroundCheckStatus.Expired) return BackgroundCheckStatus.Expired;
            // An expiry of today still counts as cleared, and one of yesterday counts as expired;
            // pending, failed and not_started keep their code even with a past date.
            if (code == BackgroundCheckStatus.Cleared && expires.HasValue && expires.Value.Date < today.Date)
            {
                return BackgroundCheckStatus.Expired;
            }
            return code;
        }

        public static bool IsExpiring(string? stored, DateTime? expires, DateTime today, BackgroundCheckSettings? settings)
        {
            // Null settings act like the defaults: warnings on, 30 days.
            var rules = settings ?? BackgroundCheckSettings.CreateDefault();
            if (!rules.WarnBefore || !expires.HasValue) return false;
            // Only a status that is still effectively cleared can be expiring, so past-due and
            // non-cleared rows are excluded here.
            if (Effective(stored, expires, today) != BackgroundCheckStatus.Cleared) return false;
            var day = expires.Value.Date;
            var start = today.Date;
            // Both ends are inclusive: with today March 1 and WarnDays 30, expiries from March 1
            // through March 31 count as expiring.
            return day >= start && day <= start.AddDays(ClampDays(rules.WarnDays));
        }

        /// <summary>Collapse expiring into its own filter value for the Status column and totals.</summary>
        public static string Listed(string? stored, DateTime? expires, DateTime today, BackgroundCheckSettings? settings)
        {
            // Checked before Effective because Effective would report an expiring row as plain
            // cleared.
            if (IsExpiring(stored, expires, today, settings)) return BackgroundCheckStatus.Expiring;
            return Effective(stored, expires, today);
        }

        /// <summary>The check wins unless training is strictly worse.</summary>
        public static string Overall(BackgroundCheckRecord? row, DateTime today, BackgroundCheckSettings? settings)
        {
            if (row == null) return BackgroundCheckStatus.NotStarted;
            var check = Listed(row.CheckStatus, row.CheckExpires, today, settings);
            if (!row.TrainingTracked) return check;
            var training = Listed(row.TrainingStatus, row.TrainingExpires, today, settings);
            // Ties go to the check. By Rank, cleared check (0) with pending training (15) gives
            // pending, and failed (40) with expired (50) gives expired.
            return Rank(training) > Rank(check) ? training : check;
        }

        /// <summary>True when tracked training ranks worse than the check.</summary>
        public static bool TrainingIsWorse(BackgroundCheckRecord? row, DateTime today, BackgroundCheckSettings? settings)
        {
            // Uses the same comparison as Overall, so it is true exactly when Overall returned the
            // training status.
            if (row == null || !row.TrainingTracked) return false;
            var check = Listed(row.CheckStatus, row.CheckExpires, today, settings);
            var training = Listed(row.TrainingStatus, row.TrainingExpires, today, settings);
            return Rank(training) > Rank(check);
        }

        /// <summary>What the person screen says. With detail, the check and any training with their dates.</summary>
        public static string PersonSummary(BackgroundCheckRecord? row, bool detail, DateTime today, BackgroundCheckSettings? settings)
        {
            // Without detail this is the short mark: cleared, or the needs-check text.
            if (!detail) return ScheduleMark(row, false, today, settings);
            if (row == null) return Strings.Get("BackgroundChecks_CheckWord") + ": " + Label(BackgroundCheckStatus.NotStarted);
            var text = new StringBuilder();
            // Listed is used here, so the person screen can show expiring even though it is never
            // stored.
            text.Append(Strings.Get("BackgroundChecks_CheckWord")).Append(": ")
                .Append(Label(Listed(row.CheckStatus, row.CheckExpires, today, settings)));
            // AppendDate writes nothing for a missing date, so undated rows show only the status.
            AppendDate(text, Strings.Get("BackgroundChecks_ColumnCompleted"), row.CheckCompleted);
            AppendDate(text, Strings.Get("BackgroundChecks_ColumnExpires"), row.CheckExpires);
            if (row.TrainingTracked)
            {
                text.Append(". ").Append(Strings.Get("BackgroundChecks_TrainingStatus")).Append(": ")
                    .Append(Label(Listed(row.TrainingStatus, row.TrainingExpires, today, settings)));
                AppendDate(text, Strings.Get("BackgroundChecks_ColumnCompleted"), row.TrainingCompleted);
                AppendDate(text, Strings.Get("BackgroundChecks_ColumnExpires"), row.TrainingExpires);
            }
            return text.ToString();
        }

        /// <summary>True when the row passes both the status and the expiry filter.</summary>
        public static bool Matches(
            BackgroundCheckRecord? row,
            string? statusFilter,
            string? expiryFilter,
            DateTime today,
            BackgroundCheckSettings? settings)
        {
            // Blank or "all" skips the status test; any other value must equal the overall code
            // exactly, such as "expiring".
            var filter = (statusFilter ?? string.Empty).Trim();
            var overall = Overall(row, today, settings);
            if (filter == NeedsAttention)
            {
                // A cleared person fails the "needs" filter, and every other overall status passes
                // it.
                if (overall == BackgroundCheckStatus.Cleared) return false;
            }
            else if (filter.Length > 0 && filter != "all" && overall != filter)
            {
                return false;
            }
            // Rows that pass the status test must also pass the expiry filter.
            return ExpiryMatches(row, expiryFilter, today, settings);
        }

        public static List<BackgroundCheckRecord> Filter(
            IEnumerable<BackgroundCheckRecord>? rows,
            string? statusFilter,
            string? expiryFilter,
            DateTime today,
            BackgroundCheckSettings? settings)
        {
            var output = new List<BackgroundCheckRecord>();
            // A null sequence gives an empty list; matching rows keep their input order.
            if (rows == null) return output;
            foreach (var row in rows)
            {
                if (Matches(row, statusFilter, expiryFilter, today, settings)) output.Add(row);
            }
            return output;
        }

        public static (int Expired, int Expiring) Counts(IEnumerable<BackgroundCheckRecord>? rows, DateTime today, BackgroundCheckSettings? settings)
        {
            var expired = 0;
            var expiring = 0;
            if (rows == null) return (0, 0);
            foreach (var row in rows)
            {
                var overall = Overall(row, today, settings);
                // Based on Overall, so a person with an expiring check and expired training counts
                // once, as expired.
                if (overall == BackgroundCheckStatus.Expired) expired++;
                else if (overall == BackgroundCheckStatus.Expiring) expiring++;
            }
            return (expired, expiring);
        }

        public static string Report(
            IEnumerable<BackgroundCheckRecord>? rows,
            bool detail,
            DateTime today,
            BackgroundCheckSettings? settings)
        {
            // Copied to a list once so the source is enumerated only once for both the counts and
            // the lines.
            var list = rows == null ? new List<BackgroundCheckRecord>() : rows.ToList();
            var (expired, expiring) = Counts(list, today, settings);
            var text = new StringBuilder();
            text.AppendLine(Strings.Get("BackgroundChecks_PrintTitle"));
            // The localized format receives the expired count first and the expiring count second.
            text.AppendLine(string.Format(CultureInfo.CurrentCulture, Strings.Get("BackgroundChecks_Counts"), expired, expiring));
            text.AppendLine();
            // The title and counts are still printed above the empty-list line.
            if (list.Count == 0) text.AppendLine(Strings.Get("BackgroundChecks_None"));
            foreach (var row in list)
            {
                text.AppendLine(ListLine(row, detail, today, settings));
                if (detail && !string.IsNullOrWhiteSpace(row.Notes))
                {
                    // Notes appear indented by two spaces under their person, detail only.
                    text.AppendLine("  " + row.Notes.Trim());
                }
            }
            // Trimming drops the trailing line break left by the last AppendLine.
            return text.ToString().Trim();
        }

        public static string Csv(
            IEnumerable<BackgroundCheckRecord>? rows,
            bool detail,
            DateTime today,
            BackgroundCheckSettings? settings)
        {
            var text = new StringBuilder();
            // Detail writes eight columns, with training and notes; otherwise only name and mark.
            if (detail)
            {
                text.AppendLine(string.Join(",", new[]
                {
                    Cell(Strings.Get("BackgroundChecks_ColumnName")),
                    Cell(Strings.Get("BackgroundChecks_ColumnCheck")),
                    Cell(Strings.Get("BackgroundChecks_ColumnCompleted")),
                    Cell(Strings.Get("BackgroundChecks_ColumnExpires")),
                    Cell(Strings.Get("BackgroundChecks_ColumnTraining")),
                    Cell(Strings.Get("BackgroundChecks_TrainingCompleted")),
                    Cell(Strings.Get("BackgroundChecks_TrainingExpires")),
                    Cell(Strings.Get("BackgroundChecks_ColumnNotes"))
                }));
            }
            else
            {
                text.AppendLine(Cell(Strings.Get("BackgroundChecks_ColumnName")) + "," + Cell(Strings.Get("BackgroundChecks_LabelStatus")));
            }
            if (rows != null)
            {
                foreach (var row in rows)
                {
                    // A blank name falls back to "Person " and the id, for example "Person 12".
                    var name = string.IsNullOrWhiteSpace(row.Name) ? "Person " + row.PersonId.ToString(CultureInfo.InvariantCulture) : row.Name.Trim();
                    if (!detail)
                    {
                        // Same short mark as schedules: cleared, or the needs-check text.
                        text.AppendLine(Cell(name) + "," + Cell(ScheduleMark(row, false, today, settings)));
                        continue;
                    }
                    // Untracked training shows the not-tracked text, and its two date cells stay
                    // empty.
                    var training = row.TrainingTracked ? Label(Listed(row.TrainingStatus, row.TrainingExpires, today, settings)) : Strings.Get("BackgroundChecks_NotTracked");
                    text.AppendLine(string.Join(",", new[]
                    {
                        Cell(name),
                        Cell(Label(Listed(row.CheckStatus, row.CheckExpires, today, settings))),
                        Cell(DateText(row.CheckCompleted)),
                        Cell(DateText(row.CheckExpires)),
                        Cell(training),
                        Cell(row.TrainingTracked ? DateText(row.TrainingCompleted) : string.Empty),
                        Cell(row.TrainingTracked ? DateText(row.TrainingExpires) : string.Empty),
                        Cell(row.Notes)
                    }));
                }
            }
            // The header row is written even when rows is null.
            return text.ToString();
        }

        public static string Label(string? code)
        {
            // Anything not matched, including unknown codes, gets the not-started label.
            return (code ?? string.Empty).Trim() switch
            {
                BackgroundCheckStatus.Pending => Strings.Get("BackgroundChecks_StatusPending"),
                BackgroundCheckStatus.Cleared => Strings.Get("BackgroundChecks_StatusCleared"),
                BackgroundCheckStatus.Failed => Strings.Get("BackgroundChecks_StatusFailed"),
                BackgroundCheckStatus.Expired => Strings.Get("BackgroundChecks_StatusExpired"),
                BackgroundCheckStatus.Expiring => Strings.Get("BackgroundChecks_StatusExpiring"),
                _ => Strings.Get("BackgroundChecks_StatusNotStarted")
            };
        }

        /// <summary>What a schedule shows after the name.</summary>
        public static string ScheduleMark(BackgroundCheckRecord? row, bool detail, DateTime today, BackgroundCheckSettings? settings)
        {
            var overall = Overall(row, today, settings);
            if (!detail)
            {
                // Without detail every status other than cleared, expiring included, reads as
                // needing a check.
                return overall == BackgroundCheckStatus.Cleared
                    ? Strings.Get("BackgroundChecks_StatusCleared")
                    : Strings.Get("BackgroundChecks_NeedsCheck");
            }
            // When training decided the result, overall is the training status, so the
            // training-specific wording names what is wrong.
            if (TrainingIsWorse(row, today, settings)) return TrainingLabel(overall);
            return Label(overall);
        }

        public static string Decorate(string? name, string? mark)
        {
            var person = (name ?? string.Empty).Trim();
            var state = (mark ?? string.Empty).Trim();
            // With a blank name only the mark is returned, and with a blank mark only the name;
            // otherwise they are joined by a spaced dash.
            if (person.Length == 0) return state;
            if (state.Length == 0) return person;
            return person + " — " + state;
        }

        /// <summary>One line per person: name, mark and, with detail, the deciding expiry date.</summary>
        public static string ListLine(BackgroundCheckRecord? row, bool detail, DateTime today, BackgroundCheckSettings? settings)
        {
            // Same blank-name fallback as Csv.
            var name = string.IsNullOrWhiteSpace(row!.Name) ? "Person " + row.PersonId.ToString(CultureInfo.InvariantCulture) : row.Name.Trim();
            var mark = ScheduleMark(row, detail, today, settings);
            if (!detail) return Decorate(name, mark);
            // The date shown is the one behind the result: the training expiry when training is
            // worse, otherwise the check expiry.
            DateTime? expires = TrainingIsWorse(row, today, settings) ? row.TrainingExpires : row.CheckExpires;
            if (!expires.HasValue) return Decorate(name, mark);
            // The date uses a fixed year-month-day form regardless of culture.
            return Decorate(name, mark) + " — " + expires.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static string TrainingLabel(string? code)
        {
            // Cleared has no training-specific wording and uses the general cleared label.
            return (code ?? string.Empty).Trim() switch
            {
                BackgroundCheckStatus.Pending => Strings.Get("BackgroundChecks_TrainingPending"),
                BackgroundCheckStatus.Failed => Strings.Get("BackgroundChecks_TrainingFailed"),
                BackgroundCheckStatus.Expired => Strings.Get("BackgroundChecks_TrainingExpired"),
                BackgroundCheckStatus.Expiring => Strings.Get("BackgroundChecks_TrainingExpiring"),
                BackgroundCheckStatus.Cleared => Strings.Get("BackgroundChecks_StatusCleared"),
                _ => Strings.Get("BackgroundChecks_TrainingNotStarted")
            };
        }

        private static int Rank(string? code)
        {
            // Higher means worse. Cleared and unknown codes both score 0, so they never beat
            // anything in Overall.
            return (code ?? string.Empty).Trim() switch
            {
                BackgroundCheckStatus.Expired => 50,
                BackgroundCheckStatus.Failed => 40,
                BackgroundCheckStatus.Expiring => 30,
                BackgroundCheckStatus.NotStarted => 20,
                BackgroundCheckStatus.Pending => 15,
                _ => 0
            };
        }

        /// <summary>Dated and Undated mean dated on either the check or tracked training.</summary>
        private static bool ExpiryMatches(
            BackgroundCheckRecord? row,
            string? expiryFilter,
            DateTime today,
            BackgroundCheckSettings? settings)
        {
            var filter = (expiryFilter ?? string.Empty).Trim();
            // Blank or "all" accepts every row without looking at it.
            if (filter.Length == 0 || filter == "all") return true;

            // Training dates count only when training is tracked, matching the summary.
            var hasDate = row!.CheckExpires.HasValue || (row.TrainingTracked && row.TrainingExpires.HasValue);
            var overall = Overall(row, today, settings);
            // An unrecognized filter value accepts every row.
            return filter switch
            {
                "expired" => overall == BackgroundCheckStatus.Expired,
                "expiring" => overall == BackgroundCheckStatus.Expiring,
                "dated" => hasDate,
                "undated" => !hasDate,
                _ => true
            };
        }

        private static bool DatesReversed(DateTime? completed, DateTime? expires)
        {
            // False when either date is missing, so partly filled rows pass Validate.
            return completed.HasValue && expires.HasValue && completed.Value.Date > expires.Value.Date;
        }

        private static void AppendDate(StringBuilder text, string label, DateTime? day)
        {
            if (!day.HasValue) return;
            // Uses the current culture's short date, unlike the fixed yyyy-MM-dd in the CSV and
            // list lines.
            text.Append(". ").Append(label).Append(' ').Append(day.Value.ToString("d", CultureInfo.CurrentCulture));
        }

        private static string DateText(DateTime? day)
        {
            return day?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? string.Empty;
        }

        /// <summary>Line breaks become spaces; commas and quotes are quoted.</summary>
        private static string Cell(string? value)
        {
            // Line breaks become spaces so each record stays on one CSV line.
            var text = (value ?? string.Empty)
                .Replace("\r\n", " ", StringComparison.Ordinal)
                .Replace('\n', ' ')
                .Replace('\r', ' ');
            if (text.IndexOfAny(new[] { ',', '"', '\n' }) < 0) return text;
            // Inner quotes are doubled, so a"b becomes "a""b" with surrounding quotes.
            return "\"" + text.Replace("\"", "\"\"", StringComparison.Ordinal) + "\"";
        }
    }
}
