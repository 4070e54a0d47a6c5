using System.Globalization;
using System.IO;

namespace LorleVel.HostedDb
{
    /// <summary>The presentation program a presentation PC runs the service package in.</summary>
    public static class PresentationPcSoftware
    {
        public const string LorleVel = "LorleVel";
        public const string EasyWorship = "EasyWorship";
        public const string ProPresenter = "ProPresenter";

        public static readonly string[] Choices = { LorleVel, EasyWorship, ProPresenter };

        /// <summary>The known spelling; blank or unknown is LorleVel's own presenter.</summary>
        public static string Canonical(string software)
        {
            string text = (software ?? string.Empty).Trim();
            foreach (string known in Choices)
            {
                if (string.Equals(known, text, StringComparison.OrdinalIgnoreCase)) return known;
            }
            return LorleVel;
        }

        /// <summary>Only ProPresenter has a transfer method and a library folder.</summary>
        public static bool ShowsProPresenterFields(string software) => Canonical(software) == ProPresenter;

        /// <summary>An outside program is opened with the service; LorleVel presents by itself.</summary>
        public static bool ShowsProgramToOpen(string software) => Canonical(software) != LorleVel;

        /// <summary>Where the service package is unpacked for this program unless staff choose a folder.</summary>
        public static string DefaultFolder(string software)
            => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "LorleVel Services", Canonical(software));

        /// <summary>True for a blank folder or one of the default folders, which follow a change of program.</summary>
        public static bool IsAutomaticFolder(string folder)
        {
            string text = (folder ?? string.Empty).Trim().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (text.Length == 0) return true;
            foreach (string known in Choices)
            {
                if (string.Equals(text, DefaultFolder(known), StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }
    }

    /// <summary>One planned service as the presentation PC sees it: its date, name and start.</summary>
    public readonly record struct PlannerServiceWhen(string ServiceDateIso, string ServiceName, DateTime StartLocal);

    /// <summary>When the presentation PC pulls the week's service package.</summary>
    public static class PresentationPullRules
    {
        /// <summary>Sunday, when no day is chosen.</summary>
        public static readonly IReadOnlyList<DayOfWeek> DefaultDays = new[] { DayOfWeek.Sunday };

        /// <summary>07:00, when no time is chosen.</summary>
        public static readonly TimeSpan DefaultPullTime = new TimeSpan(7, 0, 0);

        /// <summary>How often a pull day looks again for a newer package before the service.</summary>
        public static readonly TimeSpan DetectEvery = TimeSpan.FromMinutes(15);

        public static bool IsPullDay(IReadOnlyList<DayOfWeek> days, DateTime now)
        {
            IReadOnlyList<DayOfWeek> chosen = days is { Count: > 0 } ? days : DefaultDays;
            return chosen.Contains(now.DayOfWeek);
        }

        /// <summary>On a pull day, once the pull time has passed and today's pull has not run yet.</summary>
        public static bool DueAtClock(bool pullDay, TimeSpan pullTime, DateTime now, DateTime? lastPull)
        {
            if (!pullDay) return false;
            DateTime at = now.Date + pullTime;
            if (now < at) return false;
            return !lastPull.HasValue || lastPull.Value < at;
        }

        /// <summary>On a pull day before the service starts, every quarter hour, to catch a package rebuilt after the pull.</summary>
        public static bool DueDetect(bool pullDay, DateTime now, DateTime? serviceStart, DateTime? lastDetect)
        {
            if (!pullDay) return false;
            if (serviceStart.HasValue && now >= serviceStart.Value) return false;
            return !lastDetect.HasValue || now - lastDetect.Value >= DetectEvery;
        }
    }

    /// <summary>Which service package the presentation PC shows, and when a service counts as running.</summary>
    public static class PresentationServiceSelection
    {
        /// <summary>A service is treated as running from an hour before it starts.</summary>
        public static readonly TimeSpan WindowBefore = TimeSpan.FromHours(1);

        /// <summary>...until three hours after it started.</summary>
        public static readonly TimeSpan WindowAfter = TimeSpan.FromHours(3);

        public static bool InServiceWindow(DateTime start, DateTime now)
            => now >= start - WindowBefore && now <= start + WindowAfter;

        /// <summary>"Sunday, May 4, 10:30 AM - Morning Worship"; the name is left off when blank.</summary>
        public static string ListLabel(DateTime start, string serviceName)
        {
            string when = start.TimeOfDay == TimeSpan.Zero
                ? start.ToString("dddd, MMMM d", CultureInfo.CurrentCulture)
                : start.ToString("dddd, MMMM d, h:mm tt", CultureInfo.CurrentCulture);
            string name = (serviceName ?? string.Empty).Trim();
            return name.Length == 0 ? when : when + " - " + name;
        }

        /// <summary>The running service, else the next one to start, else the latest past one; null for none.</summary>
        public static PlannerServiceWhen? Closest(IReadOnlyList<PlannerServiceWhen> services, DateTime now)
        {
            if (services == null || services.Count == 0) return null;
            foreach (var service in services.OrderBy(s => s.StartLocal))
            {
                if (InServiceWindow(service.StartLocal, now)) return service;
            }
            var upcoming = services.Where(s => s.StartLocal > now).OrderBy(s => s.StartLocal).ToList();
            if (upcoming.Count > 0) return upcoming[0];
            return services.OrderByDescending(s => s.StartLocal).First();
        }
    }
}
