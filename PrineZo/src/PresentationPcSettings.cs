using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace PrineZo
{
    /// <summary>
    /// One PC's share in the presentation publication protocol.
    ///
    /// Per machine, kept in its own file beside the launcher's data rather than in the shared config.
    /// </summary>
    public sealed class PresentationPcSettings
    {
        public bool Enabled { get; set; }
        public bool AlsoSend { get; set; }
        public string ServiceBaseUrl { get; set; } = string.Empty;
        /// <summary>LorleVel or ProPresenter; which consumer this PC runs.</summary>
        public string Software { get; set; } = "LorleVel";
        /// <summary>
        /// For a LorleVel PC: the folder the package is applied to. For a ProPresenter PC: the folder
        /// ProPresenter watches. Per machine because the paths differ per site.
        /// </summary>
        public string ServiceFolder { get; set; } = string.Empty;
        public string ExecutablePath { get; set; } = string.Empty;
        public string ProMethod { get; set; } = "LocalApi";
        /// <summary>The folder PowerPoint and Keynote are read from, for whichever of the two this church runs.</summary>
        public string LibraryFolder { get; set; } = string.Empty;
        /// <summary>24-hour local HH:mm.</summary>
        public string PullTime { get; set; } = "07:00";
        public List<string> PullDays { get; set; } = new List<string> { "Sunday" };
        public int KeepDays { get; set; } = 7;
        /// <summary>How to open the built songs sheet.</summary>
        public string BuildProMethod { get; set; } = "LocalApi";
        public string ChurchName { get; set; } = string.Empty;
        public string ContactEmail { get; set; } = string.Empty;
    }

    /// <summary>
    /// One PC's memory of the last package it applied, kept beside the settings.
    /// </summary>
    public sealed class PresentationPcState
    {
        public string PackageId { get; set; } = string.Empty;
        public string Sha256 { get; set; } = string.Empty;
        public string ServiceDate { get; set; } = string.Empty;
        public string ServiceName { get; set; } = string.Empty;
        // The service a volunteer picked by hand.
        public string ChosenServiceDate { get; set; } = string.Empty;
        public string ChosenServiceName { get; set; } = string.Empty;
        public string ServiceStartLocal { get; set; } = string.Empty;
        public string BuiltBy { get; set; } = string.Empty;
        public string BuiltLocal { get; set; } = string.Empty;
        public string LastPullLocal { get; set; } = string.Empty;
        public string LastDetectLocal { get; set; } = string.Empty;
        // A held folder is still the package of that date, and the wait screen says so instead of
        // implying a service was just published while this PC serves the one before it.
        public bool UsingLastGood { get; set; }
        public string LastGoodDate { get; set; } = string.Empty;
    }

    public static class PresentationPcFile
    {
        public static string SettingsPath()
        {
            // Per machine, beside the launcher's machine data, not in the shared config.
            return Path.Combine(PrineZoDataFolder.MachineDirectory, "presentation-pc.json");
        }

        public static string StatePath()
        {
            return Path.Combine(PrineZoDataFolder.MachineDirectory, "presentation-pc-state.json");
        }

        /// <summary>
        /// A missing or unreadable file gives default settings, so callers never get null.
        /// </summary>
        public static PresentationPcSettings LoadSettings(string path = null)
        {
            return Read<PresentationPcSettings>(path ?? SettingsPath()) ?? new PresentationPcSettings();
        }

        public static PresentationPcState LoadState(string path = null)
        {
            return Read<PresentationPcState>(path ?? StatePath()) ?? new PresentationPcState();
        }

        /// <summary>
        /// Raised after the settings file is written.
        /// </summary>
        public static event EventHandler Changed;

        /// <summary>Used by the screens to decide whether to show the PC pages at all.</summary>
        public static bool IsThisPc()
        {
            // Reads the file on every call; nothing is cached.
            return LoadSettings().Enabled;
        }

        public static void SaveSettings(PresentationPcSettings settings, string path = null)
        {
            Write(path ?? SettingsPath(), settings);
            // Raised only after a write that did not throw.
            Changed?.Invoke(null, EventArgs.Empty);
        }

        public static void SaveState(PresentationPcState state, string path = null)
        {
            // Unlike SaveSettings, saving state raises no Changed event.
            Write(path ?? StatePath(), state);
        }

        /// <summary>The time a given service was sent, or null if never sent.</summary>
        public static DateTime? SentAt(IReadOnlyDictionary<string, string> sent, DateTime serviceDate, string serviceName)
        {
            if (sent == null)
                return null;
            // Key format "yyyy-MM-dd|name", name trimmed: 4 May 2025, " Morning " gives
            // "2025-05-04|Morning".
            var key = serviceDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "|" + (serviceName ?? string.Empty).Trim();
            if (!sent.TryGetValue(key, out var stamp))
                return null;
            // A stored stamp that does not parse counts as never sent.
            return DateTime.TryParse(stamp, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out var parsed) ? parsed : (DateTime?)null;
        }

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { WriteIndented = true };

        private static T Read<T>(string path)
        {
            try
            {
                // Any read or parse error, including a corrupt file, is swallowed and treated as
                // no file.
                return !File.Exists(path) ? default : JsonSerializer.Deserialize<T>(File.ReadAllText(path), JsonOptions);
            }
            catch (Exception)
            {
                return default;
            }
        }

        private static void Write<T>(string path, T value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Overwrites in place; the directory is created first so a first save on a new machine
            // succeeds.
            File.WriteAllText(path, JsonSerializer.Serialize(value, JsonOptions));
        }
    }
}
