using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MySqlConnector;
using static PrineZo.StreamProviderIds;

namespace PrineZo
{
    // Ids are stored in settings. Changing one string loses saved choices.
    /// <summary>Fixed provider ids stored in Settings. Do not rename them.</summary>
    public static class StreamProviderIds
    {
        /// <summary>
        /// These exact strings are saved in settings and compared with ordinal matching.
        /// </summary>
        public const string Mux = "Mux";
        public const string YouTube = "YouTube";
        public const string Facebook = "Facebook";
        public const string Vimeo = "Vimeo";

        /// <summary>Canonical ids in checklist order.</summary>
        public static readonly string[] All = { Mux, YouTube, Facebook, Vimeo };
    }

    /// <summary>One provider checkbox in Settings.</summary>
    public sealed class StreamProviderChoice
    {
        public StreamProviderChoice(string id, string displayName)
        {
            Id = id;
            DisplayName = displayName;
        }

        public string Id { get; }
        public string DisplayName { get; }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    /// <summary>Live stream providers: ids, ingest hosts, saved fields and stream keys.</summary>
    public static class StreamProviders
    {
        /// <summary>
        /// Built in ingest servers used when a provider's saved ingest field is blank.
        /// </summary>
        public const string MuxIngestDefault = "rtmps://global-live.mux.com:443/app";
        public const string YouTubeIngestDefault = "rtmp://a.rtmp.youtube.com/live2";
        public const string FacebookIngestDefault = "rtmps://live-api-s.facebook.com:443/rtmp/";
        public const string VimeoIngestDefault = "rtmps://rtmp-global.cloud.vimeo.com:443/live";

        public const string MuxPlayerPrefix = "https://player.mux.com/";

        // Normalize always returns a known id; anything unknown becomes Mux.
        /// <summary>Maps free text to a canonical id, ignoring case.</summary>
        public static string Normalize(string id)
        {
            // Unknown, null or blank input falls through to Mux, so callers always get one of the
            // four ids.
            if (string.Equals(id, YouTube, StringComparison.OrdinalIgnoreCase)) return YouTube;
            if (string.Equals(id, Facebook, StringComparison.OrdinalIgnoreCase)) return Facebook;
            if (string.Equals(id, Vimeo, StringComparison.OrdinalIgnoreCase)) return Vimeo;
            return Mux;
        }

        /// <summary>Product names for logs and the live event picker. Not serialized.</summary>
        public static string DisplayName(string id)
        {
            switch (Normalize(id))
            {
                case YouTube:
                    return "YouTube Live";
                case Facebook:
                    return "Facebook Live";
                case Vimeo:
                    return "Vimeo Livestream";
                default:
                    return "MUX.com";
            }
        }

        /// <summary>Built in ingest host for the provider.</summary>
        public static string DefaultIngestUrl(string id)
        {
            switch (Normalize(id))
            {
                case YouTube:
                    return YouTubeIngestDefault;
                case Facebook:
                    return FacebookIngestDefault;
                case Vimeo:
                    return VimeoIngestDefault;
                default:
                    return MuxIngestDefault;
            }
        }

        /// <summary>Parses the stored comma list into a non empty ordered subset.</summary>
        public static IReadOnlyList<string> ParseEnabled(string stored)
        {
            HashSet<string> set = new HashSet<string>(StringComparer.Ordinal);
            if (!string.IsNullOrWhiteSpace(stored))
            {
                foreach (string piece in stored.Split(','))
                {
                    string t = piece.Trim();
                    // Unknown names are skipped before Normalize, which would otherwise turn them
                    // into Mux.
                    if (t.Length == 0 || !IsKnown(t))
                        continue;
                    // The set drops duplicates; "youtube, YouTube" gives one YouTube entry.
                    set.Add(Normalize(t));
                }
            }

            List<string> ordered = new List<string>();
            // Output follows the All order, not the typed order; "Vimeo,Mux" becomes Mux, Vimeo.
            foreach (string id in StreamProviderIds.All)
            {
                if (set.Contains(id))
                    ordered.Add(id);
            }

            // Never empty: no valid entry falls back to Mux alone.
            if (ordered.Count == 0)
                ordered.Add(Mux);

            return ordered;
        }

        /// <summary>Canonical ids in checklist order, joined by commas for EnabledStreamProviders.</summary>
        public static string FormatEnabled(IEnumerable<string> ids)
        {
            // Goes through ParseEnabled, so null or all unknown ids save as "Mux".
            return string.Join(",", ParseEnabled(ids == null ? "" : string.Join(",", ids)));
        }

        /// <summary>Keeps the saved choice when enabled, otherwise the first enabled provider.</summary>
        public static string NormalizeActive(string active, IReadOnlyList<string> enabled)
        {
            // An empty list is replaced by the Mux default, so the index below always exists.
            IReadOnlyList<string> peopleCanUse = enabled.Count == 0 ? ParseEnabled("") : enabled;
            string want = Normalize(active);
            foreach (string id in peopleCanUse)
            {
                if (id == want)
                    return id;
            }
            // A saved choice no longer enabled moves to the first enabled id; Vimeo with
            // Mux,YouTube enabled gives Mux.
            return peopleCanUse[0];
        }

        /// <summary>True when a stream key is saved, so ingest should follow.</summary>
        public static bool ShouldApplyIngest(string streamKey)
        {
            return !string.IsNullOrWhiteSpace(streamKey);
        }

        /// <summary>The trimmed saved ingest field, else the built in host.</summary>
        public static string IngestOrDefault(string saved, string fallback)
        {
            if (!string.IsNullOrWhiteSpace(saved))
                return saved.Trim();
            return fallback;
        }

        // MUX only stores the playback id; the player base is known. Other
        // hosts store the watch page address.
        /// <summary>Mux player address from playback id, else the stored watch page address for the provider.</summary>
        public static string WatchUrl(string providerId, string muxPlaybackId, string storedWatchUrl)
        {
            if (Normalize(providerId) == Mux)
            {
                // A blank playback id yields an empty address, not the bare player prefix.
                string id = (muxPlaybackId ?? "").Trim();
                if (id.Length > 0)
                    return MuxPlayerPrefix + id;
                return "";
            }
            return (storedWatchUrl ?? "").Trim();
        }

        public static bool UsesMuxArchive(string providerId)
        {
            return Normalize(providerId) == Mux;
        }

        /// <summary>Enabled ids in checklist order.</summary>
        public static IReadOnlyList<string> Enabled()
        {
            return ParseEnabled(PrineZo.Properties.Settings.Default.EnabledStreamProviders);
        }

        /// <summary>Saved active checkbox normalized against Enabled().</summary>
        public static string ActiveId()
        {
            return NormalizeActive(
                PrineZo.Properties.Settings.Default.ActiveStreamProvider,
                Enabled());
        }

        /// <summary>A lone checked provider cannot be toggled off in Settings.</summary>
        public static bool ActiveChoiceIsLocked(IReadOnlyList<string> enabled)
        {
            // Zero or one enabled counts as locked, since parsing always keeps at least one
            // provider.
            return enabled.Count <= 1;
        }

        public static bool ActiveChoiceIsLocked()
        {
            return ActiveChoiceIsLocked(Enabled());
        }

        /// <summary>Writes EnabledStreamProviders and keeps the active pick inside range.</summary>
        public static void SaveEnabled(IEnumerable<string> ids)
        {
            // Parsed twice so the saved list is always canonical, ordered and non empty before the
            // active pick is checked against it.
            IReadOnlyList<string> normalized = ParseEnabled(FormatEnabled(ids));
            PrineZo.Properties.Settings.Default.EnabledStreamProviders =
                string.Join(",", normalized);
            // The active provider is rechecked so it cannot stay on a provider that was just
            // disabled.
            PrineZo.Properties.Settings.Default.ActiveStreamProvider =
                NormalizeActive(PrineZo.Properties.Settings.Default.ActiveStreamProvider, normalized);
            PrineZo.Properties.Settings.Default.Save();
        }

        /// <summary>Writes ActiveStreamProvider without changing the enabled list.</summary>
        public static void SaveActive(string id)
        {
            PrineZo.Properties.Settings.Default.ActiveStreamProvider = NormalizeActive(id, Enabled());
            PrineZo.Properties.Settings.Default.Save();
        }

        /// <summary>Ingest URL for the active provider.</summary>
        public static string CurrentIngestUrl()
        {
            return IngestUrl(ActiveId());
        }

        /// <summary>Saved stream key for the active provider.</summary>
        public static string CurrentStreamKey()
        {
            return StreamKey(ActiveId());
        }

        public static string CurrentWatchUrl()
        {
            string id = ActiveId();
            // Mux builds its address from the playback id; the others read their saved watch page.
            if (id == Mux)
                return WatchUrl(id, MelronorIntegrationDefaults.EffectiveMuxPlaybackId, "");
            return WatchUrl(id, "", WatchUrlSetting(id));
        }

        /// <summary>Label for one OBS server value, matching known ingest URLs by host.</summary>
        public static string DescribeObsServer(string obsServer)
        {
            return DescribeObsServer(obsServer, CurrentKnownIngests());
        }

        public static string DescribeObsServer(string obsServer, IReadOnlyList<(string Id, string Url)> knownIngests)
        {
            string known = ProviderForObsServer(obsServer, knownIngests);
            if (known != null)
                return DisplayName(known);

            string host;
            if (TryObsServerHost(obsServer, out host))
                return host;
            return "an unknown server";
        }

        /// <summary>True when the server is a known ingest host of the provider.</summary>
        public static bool ObsServerMatchesProvider(string obsServer, string providerId)
        {
            return ObsServerMatchesProvider(obsServer, providerId, CurrentKnownIngests());
        }

        public static bool ObsServerMatchesProvider(
            string obsServer,
            string providerId,
            IReadOnlyList<(string Id, string Url)> knownIngests)
        {
            string known = ProviderForObsServer(obsServer, knownIngests);
            return known != null && string.Equals(known, Normalize(providerId), StringComparison.Ordinal);
        }

        // Each provider's default and saved ingest URL.
        private static List<(string Id, string Url)> CurrentKnownIngests()
        {
            List<(string Id, string Url)> list = new List<(string, string)>();
            foreach (string id in StreamProviderIds.All)
            {
                // Both default and saved addresses are listed, so a server still on the default
                // host is recognised after a custom one is saved.
                list.Add((id, DefaultIngestUrl(id)));
                list.Add((id, IngestUrl(id)));
            }
            return list;
        }

        // A saved URL on a host other than the provider's default wins at once;
        // otherwise the first default host match is used.
        private static string ProviderForObsServer(string obsServer, IReadOnlyList<(string Id, string Url)> knownIngests)
        {
            string host;
            if (!TryObsServerHost(obsServer, out host))
                return null;

            string defaultMatch = null;
            foreach (var entry in knownIngests)
            {
                string id = entry.Id;
                string url = entry.Url;
                if (HostEquals(host, url))
                {
                    // A match with a saved host that differs from the default is returned at once,
                    // before a later default match can claim it.
                    if (!HostEquals(host, DefaultIngestUrl(id)))
                        return Normalize(id);
                    // Among default matches the first in list order wins.
                    if (defaultMatch == null)
                        defaultMatch = Normalize(id);
                }
            }
            return defaultMatch;
        }

        private static bool HostEquals(string host, string url)
        {
            string otherHost;
            return TryObsServerHost(url, out otherHost)
                && string.Equals(host, otherHost, StringComparison.OrdinalIgnoreCase);
        }

        // A value without a scheme is read as rtmp://.
        /// <summary>Host from a broadcast server URL, or false when none is present.</summary>
        public static bool TryObsServerHost(string server, out string host)
        {
            host = "";
            if (string.IsNullOrWhiteSpace(server))
                return false;

            string v = server.Trim();
            if (!v.Contains("://"))
                v = "rtmp://" + v;

            Uri uri;
            if (!Uri.TryCreate(v, UriKind.Absolute, out uri))
                return false;
            if (string.IsNullOrWhiteSpace(uri.Host))
                return false;

            host = uri.Host;
            return true;
        }

        public static string SavedIngestUrl(string id)
        {
            string saved;
            switch (Normalize(id))
            {
                case YouTube:
                    saved = PrineZo.Properties.Settings.Default.YouTubeIngestUrl;
                    break;
                case Facebook:
                    saved = PrineZo.Properties.Settings.Default.FacebookIngestUrl;
                    break;
                case Vimeo:
                    saved = PrineZo.Properties.Settings.Default.VimeoIngestUrl;
                    break;
                default:
                    saved = PrineZo.Properties.Settings.Default.MuxIngestUrl;
                    break;
            }
            // Unlike IngestUrl, this returns an empty string for a blank field, not the built in
            // host.
            return (saved ?? "").Trim();
        }

        /// <summary>Settings name of the stream key by id.</summary>
        public static string StreamKeySettingName(string id)
        {
            switch (Normalize(id))
            {
                case YouTube:
                    return "YouTubeStreamKey";
                case Facebook:
                    return "FacebookStreamKey";
                case Vimeo:
                    return "VimeoStreamKey";
                default:
                    return "MuxStreamKey";
            }
        }

        /// <summary>Saved ingest URL, or the built in host when blank.</summary>
        public static string IngestUrl(string id)
        {
            string saved;
            switch (Normalize(id))
            {
                case YouTube:
                    saved = PrineZo.Properties.Settings.Default.YouTubeIngestUrl;
                    break;
                case Facebook:
                    saved = PrineZo.Properties.Settings.Default.FacebookIngestUrl;
                    break;
                case Vimeo:
                    saved = PrineZo.Properties.Settings.Default.VimeoIngestUrl;
                    break;
                default:
                    saved = PrineZo.Properties.Settings.Default.MuxIngestUrl;
                    break;
            }
            // Blank or whitespace saved text falls back to the built in host; other values are
            // trimmed.
            return IngestOrDefault(saved, DefaultIngestUrl(Normalize(id)));
        }

        // Precedence: the saved setting, then the secret settings store, then
        // the user settings of the open Settings form.
        /// <summary>Stream key from the first source that has one.</summary>
        public static string ActiveStreamKey(string id)
        {
            string pc = StreamKey(id);
            string secret = "";
            string streamKeySetting = StreamKeySettingName(id);
            try
            {
                if (OperatingSystem.IsWindows())
                {
                    // The secret store is read only on Windows; on other systems that source is
                    // treated as blank.
                    Dictionary<string, string> shipped = AppSettingsSecretStore.ReadSettings();
                    string v;
                    if (shipped.TryGetValue(streamKeySetting, out v))
                        secret = v ?? "";
                }
            }
            catch (Exception)
            {
                // A failure here counts as blank, so the remaining sources still decide.
                secret = "";
            }

            string openForm = "";
            try
            {
                var f = FormApplicationSettings.Instance;
                if (f?.UserSettings != null)
                {
                    // Matching on the setting name keeps this in line with StreamKeySettingName;
                    // an unknown id reads the Mux key.
                    switch (streamKeySetting)
                    {
                        case "YouTubeStreamKey":
                            openForm = f.UserSettings.YouTubeStreamKey;
                            break;
                        case "FacebookStreamKey":
                            openForm = f.UserSettings.FacebookStreamKey;
                            break;
                        case "VimeoStreamKey":
                            openForm = f.UserSettings.VimeoStreamKey;
                            break;
                        default:
                            openForm = f.UserSettings.MuxStreamKey;
                            break;
                    }
                    openForm = openForm ?? "";
                }
            }
            catch (Exception)
            {
                // Any failure reading the form counts as blank instead of stopping the lookup.
                openForm = "";
            }

            return StreamCredentialCheck.ResolveStreamKey(pc, secret, openForm);
        }

        /// <summary>Saved stream key for the provider, or empty.</summary>
        public static string StreamKey(string id)
        {
            string saved;
            switch (Normalize(id))
            {
                case YouTube:
                    saved = PrineZo.Properties.Settings.Default.YouTubeStreamKey;
                    break;
                case Facebook:
                    saved = PrineZo.Properties.Settings.Default.FacebookStreamKey;
                    break;
                case Vimeo:
                    saved = PrineZo.Properties.Settings.Default.VimeoStreamKey;
                    break;
                default:
                    saved = PrineZo.Properties.Settings.Default.MuxStreamKey;
                    break;
            }
            // Returned untrimmed; ResolveStreamKey trims when it picks this value.
            return saved ?? "";
        }

        private static string WatchUrlSetting(string id)
        {
            // Matches raw ids without Normalize; CurrentWatchUrl passes an id that ActiveId has
            // already normalized.
            switch (id)
            {
                case YouTube:
                    return PrineZo.Properties.Settings.Default.YouTubeWatchUrl ?? "";
                case Facebook:
                    return PrineZo.Properties.Settings.Default.FacebookWatchUrl ?? "";
                case Vimeo:
                    return PrineZo.Properties.Settings.Default.VimeoWatchUrl ?? "";
                default:
                    return "";
            }
        }

        private static bool IsKnown(string id)
        {
            foreach (string k in StreamProviderIds.All)
            {
                if (string.Equals(k, id, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}
