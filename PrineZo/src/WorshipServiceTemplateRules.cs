using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace PrineZo
{
    /// <summary>
    /// The knowledge behind serviceless-plan songs and church/bulletin sync, pure so that every
    /// decision can be tried without any disk, network or user interface.
    /// </summary>
    public static class WorshipServiceTemplateRules
    {
        /// <summary>The one unnamed church row; the name the bulletin settings have always used.</summary>
        public const string ChurchServiceName = "";

        /// <summary>The songs and bulletin items a serviceless plan should receive.</summary>
        /// <param name="reached">
        /// Whether every stored template could actually be read. When this is false nothing is picked.
        /// </param>
        /// <param name="serviceName">The plan's service name; empty for an unnamed plan.</param>
        /// <param name="services">
        /// The named service templates, keyed by the service name they were stored under.
        /// </param>
        /// <param name="church">The saved church template.</param>
        /// <param name="builtIn">The list the unnamed church row resolves to when none is saved.</param>
        /// <remarks>
        /// A plan with a name follows that service's saved list; only when no list with the name is
        /// stored does it fall back to the church list, and then to the built-in list. An unnamed plan
        /// always follows the church list. The matching ignores case and surrounding blanks.
        /// </remarks>
        public static WorshipTemplatePick Pick(
            bool reached,
            string serviceName,
            IReadOnlyDictionary<string, List<WorshipTemplateLine>> services,
            IReadOnlyList<BulletinTemplateItem> church,
            IReadOnlyList<BulletinTemplateItem> builtIn)
        {
            // When any template read failed, the result is Unreachable rather than a fallback
            // list.
            if (!reached)
            {
                return WorshipTemplatePick.Unreachable();
            }

            // A named service wins even over a saved church list; MatchingService returns null for
            // a missing name or a list with no usable lines.
            List<WorshipTemplateLine> named = MatchingService(services, serviceName);
            if (named != null)
            {
                return new WorshipTemplatePick(
                    WorshipTemplateOrigin.ServiceName, named, Array.Empty<BulletinTemplateItem>());
            }

            // An empty or all-blank church list counts as unsaved and falls through to the
            // built-in list.
            List<BulletinTemplateItem> saved = KeptChurchItems(church);
            if (saved.Count > 0)
            {
                return new WorshipTemplatePick(
                    WorshipTemplateOrigin.Church, Array.Empty<WorshipTemplateLine>(), saved);
            }

            // The built-in list passes the same filter, so it can itself come back empty.
            return new WorshipTemplatePick(
                WorshipTemplateOrigin.BuiltIn, Array.Empty<WorshipTemplateLine>(), KeptChurchItems(builtIn));
        }

        /// <summary>What reaching a database that holds no templates would mean for the planner.</summary>
        /// <param name="churchRowExists">
        /// Whether the unnamed church row is actually present; when it is, the church list is left alone.
        /// </param>
        /// <param name="storedServiceNames">The service names the database already holds.</param>
        /// <param name="localChurch">
        /// This computer's church list. Null when it could not be read, and that answer means
        /// exactly "nothing to offer" - it is never replaced by the built-in list here.
        /// </param>
        /// <param name="localServices">
        /// This computer's named service templates by the name they are stored under. Names already
        /// present in the database are excluded, so a service that has its own list there keeps it.
        /// </param>
        public static WorshipTemplateUpload Plan(
            bool churchRowExists,
            IReadOnlyCollection<string> storedServiceNames,
            IReadOnlyList<BulletinTemplateItem> localChurch,
            IReadOnlyDictionary<string, List<WorshipTemplateLine>> localServices)
        {
            List<BulletinTemplateItem> church = null;
            // When the church row exists its contents are never replaced, even when they are
            // empty.
            if (!churchRowExists)
            {
                List<BulletinTemplateItem> kept = KeptChurchItems(localChurch);
                // A local list with no usable items uploads nothing, so Church stays null.
                if (kept.Count > 0)
                {
                    church = kept;
                }
            }

            List<KeyValuePair<string, List<WorshipTemplateLine>>> services =
                new List<KeyValuePair<string, List<WorshipTemplateLine>>>();
            if (localServices != null)
            {
                foreach (KeyValuePair<string, List<WorshipTemplateLine>> entry in localServices)
                {
                    // Names are trimmed before matching and storing, e.g. " Evening " is uploaded
                    // as "Evening".
                    string name = (entry.Key ?? string.Empty).Trim();
                    if (name.Length == 0
                        || HasService(storedServiceNames, name)
                        || HasService(services, name))
                    {
                        continue;
                    }
                    List<WorshipTemplateLine> kept = KeptServiceLines(entry.Value);
                    // A service whose lines are all blank is skipped rather than uploaded empty.
                    if (kept.Count > 0)
                    {
                        services.Add(new KeyValuePair<string, List<WorshipTemplateLine>>(name, kept));
                    }
                }
            }

            return new WorshipTemplateUpload(church, services);
        }

        /// <summary>
        /// The lines a named plan gets from its matching saved service template. Null when there is
        /// no service name, or nothing saved under it holds a line worth applying.
        /// </summary>
        public static List<WorshipTemplateLine> MatchingService(
            IReadOnlyDictionary<string, List<WorshipTemplateLine>> services, string serviceName)
        {
            string wanted = (serviceName ?? string.Empty).Trim();
            if (wanted.Length == 0 || services == null)
            {
                return null;
            }
            foreach (KeyValuePair<string, List<WorshipTemplateLine>> entry in services)
            {
                // Case-insensitive and trimmed; the first matching key decides, even when its
                // lines are blank.
                if (!string.Equals((entry.Key ?? string.Empty).Trim(), wanted, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                List<WorshipTemplateLine> kept = KeptServiceLines(entry.Value);
                // A matching entry with no usable lines returns null instead of continuing to
                // other keys.
                return kept.Count > 0 ? kept : null;
            }
            return null;
        }

        /// <summary>Whether a stored template name is the same service, ignoring case and blanks.</summary>
        public static bool HasService(IReadOnlyCollection<string> stored, string serviceName)
        {
            // Reuses the private overload by pairing each name with an empty list; only the keys
            // are compared.
            return HasService(
                stored == null
                    ? null
                    : stored.Select(name => new KeyValuePair<string, List<WorshipTemplateLine>>(name, new List<WorshipTemplateLine>())),
                serviceName);
        }

        /// <summary>The fixed church items worth applying: one with a title or with fixed words.</summary>
        public static List<BulletinTemplateItem> KeptChurchItems(IReadOnlyList<BulletinTemplateItem> items)
        {
            List<BulletinTemplateItem> kept = new List<BulletinTemplateItem>();
            if (items == null)
            {
                return kept;
            }
            foreach (BulletinTemplateItem item in items)
            {
                if (item == null)
                {
                    continue;
                }
                string title = (item.Title ?? string.Empty).Trim();
                string fixedText = (item.FixedText ?? string.Empty).Trim();
                if (title.Length == 0 && fixedText.Length == 0)
                {
                    continue;
                }
                // Stored as fresh trimmed copies, so the caller's items are never changed.
                kept.Add(new BulletinTemplateItem { Title = title, FixedText = fixedText });
            }
            return kept;
        }

        /// <summary>The service lines worth uploading: one with a kind or a title of its own.</summary>
        public static List<WorshipTemplateLine> KeptServiceLines(IReadOnlyList<WorshipTemplateLine> lines)
        {
            List<WorshipTemplateLine> kept = new List<WorshipTemplateLine>();
            if (lines == null)
            {
                return kept;
            }
            foreach (WorshipTemplateLine line in lines)
            {
                if (line == null)
                {
                    continue;
                }
                string kind = (line.Kind ?? string.Empty).Trim();
                string title = (line.Title ?? string.Empty).Trim();
                if (kind.Length == 0 && title.Length == 0)
                {
                    continue;
                }
                kept.Add(new WorshipTemplateLine
                {
                    Kind = WorshipItemKinds.Normalize(kind),
                    Title = title,
                    DurationSeconds = line.DurationSeconds < 0 ? 0 : line.DurationSeconds,
                    GeneratedDeckId = line.GeneratedDeckId < 0 ? 0 : line.GeneratedDeckId
                });
            }
            return kept;
        }

        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true
        };

        /// <summary>The JSON the church row holds for these items, built here rather than in the UI.</summary>
        public static string ChurchJson(IReadOnlyList<BulletinTemplateItem> items)
        {
            // Empty or blank items are dropped before writing, so the stored JSON only holds kept
            // items.
            return JsonSerializer.Serialize(
                new BulletinServiceTemplate { Items = KeptChurchItems(items) }, Json);
        }

        /// <summary>
        /// The church items a stored JSON value holds; empty when there is nothing there or it cannot
        /// be read.
        /// </summary>
        public static List<BulletinTemplateItem> ReadChurch(string json)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(json))
                {
                    return new List<BulletinTemplateItem>();
                }
                BulletinServiceTemplate parsed = JsonSerializer.Deserialize<BulletinServiceTemplate>(json, Json);
                // A JSON null value gives null, which KeptChurchItems turns into an empty list.
                return KeptChurchItems(parsed?.Items);
            }
            catch (JsonException)
            {
                return new List<BulletinTemplateItem>();
            }
        }

        /// <summary>The JSON a service template row holds for these lines.</summary>
        public static string ServiceJson(IReadOnlyList<WorshipTemplateLine> lines)
        {
            return JsonSerializer.Serialize(KeptServiceLines(lines), Json);
        }

        /// <summary>
        /// The lines a service template row holds; empty when there is nothing there or it cannot be read.
        /// </summary>
        public static List<WorshipTemplateLine> ReadService(string json)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(json))
                {
                    return new List<WorshipTemplateLine>();
                }
                List<WorshipTemplateLine> parsed = JsonSerializer.Deserialize<List<WorshipTemplateLine>>(json, Json);
                return KeptServiceLines(parsed);
            }
            catch (JsonException)
            {
                return new List<WorshipTemplateLine>();
            }
        }

        /// <summary>How a service name is stored: trimmed and at most 120 characters.</summary>
        public static string StoredServiceName(string serviceName)
        {
            string name = (serviceName ?? string.Empty).Trim();
            // Names are cut to 120 characters after trimming, e.g. a 130-character name keeps its
            // first 120.
            return name.Length > 120 ? name.Substring(0, 120) : name;
        }

        /// <summary>
        /// Where a church's saved bulletin order sits.
        /// </summary>
        /// <param name="tenantId">The church the file belongs to.</param>
        /// <param name="dataDirectory">The data folder; the local one when empty.</param>
        public static string ChurchOrderPath(int tenantId, string dataDirectory = null)
        {
            string directory = string.IsNullOrWhiteSpace(dataDirectory)
                ? LocalDatabaseSettings.DataDirectory
                : dataDirectory;
            // Invariant culture keeps the tenant number free of locale formatting in the file
            // name.
            return Path.Combine(directory, "bulletins", tenantId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "-order.json");
        }

        private static bool HasService(
            IEnumerable<KeyValuePair<string, List<WorshipTemplateLine>>> stored, string serviceName)
        {
            if (stored == null)
            {
                return false;
            }
            foreach (KeyValuePair<string, List<WorshipTemplateLine>> entry in stored)
            {
                // The caller passes an already trimmed name; only the stored key is trimmed here.
                if (string.Equals(
                    (entry.Key ?? string.Empty).Trim(), serviceName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
