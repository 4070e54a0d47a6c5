/*
 * Keeps the hymnal card settings as indented JSON, by default in a file under the user's local
 * application data folder. Load normalizes each field through HymnalCardEditor and falls back to
 * Fresh settings when the file is missing or unreadable. Fresh points at the shipped CSV when it
 * exists. Save writes whatever it is given, or fresh settings for null, creating the folder first.
 */
using System;
using System.IO;
using System.Text.Json;

namespace PrineZo
{
    /// <summary>
    /// The hymnal card choice Settings saves: which index file, the words, their
    /// alignment, and whether the cards are on at all.
    /// </summary>
    public sealed class HymnalCardSettings
    {
        private const string DefaultTemplate =
            "You can find {title} number {number} in the blue Baptist Hymnal";

        /// <summary>
        /// Matching is case-insensitive, so a hand-edited "path" key still binds to Path.
        /// </summary>
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            WriteIndented = true
        };

        public static string DefaultFile =>
            System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "LorleVel", "hymnal-card.json");

        public static string ShippedFile =>
            System.IO.Path.Combine(AppContext.BaseDirectory, "Hymnals", "baptist-hymnal-1975.csv");

        public string Path { get; set; } = string.Empty;

        public string Template { get; set; } = DefaultTemplate;

        public string Align { get; set; } = "center";

        public bool CardsOn { get; set; } = true;

        /// <summary>A missing or unreadable file gives the fresh settings.</summary>
        public static HymnalCardSettings Load(string? path = null)
        {
            var file = FilePath(path);
            try
            {
                // On first run the settings are fresh, with the cards on and using the shipped
                // book when it exists.
                if (!File.Exists(file)) return Fresh();
                var settings = JsonSerializer.Deserialize<HymnalCardSettings>(File.ReadAllText(file), Json);
                // A JSON document that is the literal null deserializes to null.
                if (settings == null) return Fresh();
                // A JSON null path becomes empty. CardsOn is not normalized; if the property is
                // missing, the initializer's true stands.
                settings.Path = (settings.Path ?? string.Empty).Trim();
                settings.Template = HymnalCardEditor.Words(settings.Template);
                settings.Align = HymnalCardEditor.CanonicalAlign(settings.Align);
                return settings;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is JsonException)
            {
                // Only these three exception types are caught; anything else reaches the caller.
                SimpleFileLogger.LogWarning("The hymnal card settings could not be read. " + ex.Message, null);
                return Fresh();
            }
        }

        public static void Save(HymnalCardSettings? settings, string? path = null)
        {
            var file = FilePath(path);
            try
            {
                var folder = System.IO.Path.GetDirectoryName(file);
                // Creates the LorleVel folder under LocalApplicationData on first save.
                if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
                // Null settings are saved as fresh ones.
                File.WriteAllText(file, JsonSerializer.Serialize(settings ?? Fresh(), Json));
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                SimpleFileLogger.LogWarning("The hymnal card settings could not be saved. " + ex.Message, null);
            }
        }

        private static HymnalCardSettings Fresh()
        {
            // Checked at call time; if the shipped file is missing, Path stays empty and
            // HymnalCards treats that as no cards.
            var shipped = ShippedFile;
            return new HymnalCardSettings
            {
                Path = File.Exists(shipped) ? shipped : string.Empty,
                Template = DefaultTemplate,
                Align = "center",
                CardsOn = true
            };
        }

        private static string FilePath(string? path)
        {
            // A null or whitespace path means the default file; any other path is trimmed.
            return string.IsNullOrWhiteSpace(path) ? DefaultFile : path.Trim();
        }
    }
}
