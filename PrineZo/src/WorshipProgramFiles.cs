using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo
{
    /// <summary>A plan line: a title and what it holds — no content.</summary>
    public sealed class WorshipProgramLine
    {
        /// <summary>What the line shows.</summary>
        public string Title { get; set; } = string.Empty;
        /// <summary>The normalised item kind.</summary>
        public string Kind { get; set; } = string.Empty;
    }

    /// <summary>One FreeShow library entry — its name and the item kind it was made from.</summary>
    public sealed class FreeShowItem
    {
        /// <summary>The entry's name.</summary>
        [JsonPropertyName("name")]
        public string Name { get; set; } = string.Empty;
        /// <summary>The item kind the entry was made from.</summary>
        [JsonPropertyName("type")]
        public string Type { get; set; } = string.Empty;
    }

    /// <summary>A FreeShow project — its name and the shows in it.</summary>
    public sealed class FreeShowProject
    {
        /// <summary>The project's name.</summary>
        [JsonPropertyName("name")]
        public string Name { get; set; } = string.Empty;
        /// <summary>The library entries, in order.</summary>
        [JsonPropertyName("shows")]
        public List<FreeShowItem> Shows { get; set; } = new List<FreeShowItem>();
    }

    /// <summary>Builds the presentation programs' own service files from a plan.</summary>
    public static class WorshipProgramFiles
    {
        /// <summary>
        /// Write the FreeShow library — one .project file naming every step in order.
        /// </summary>
        public static string WriteFreeShow(string folder, WorshipPlan plan)
        {
            if (string.IsNullOrWhiteSpace(folder) || plan == null)
                return string.Empty;

            var shows = new List<Dictionary<string, string>>();
            // Lines already leaves out the items FreeShow cannot import, so the project lists only
            // what it can load.
            foreach (WorshipProgramLine line in Lines(plan, "FreeShow"))
                shows.Add(new Dictionary<string, string> { ["name"] = line.Title, ["type"] = line.Kind });

            string path = Path.Combine(folder, "service.project");

            var project = new FreeShowProject
            {
                Name = plan.ServiceName ?? string.Empty,
                Shows = shows.Select(show => new FreeShowItem
                {
                    Name = show["name"],
                    Type = show["type"]
                }).ToList()
            };
            // The file is written whole each time, replacing any earlier project.
            File.WriteAllText(path, JsonSerializer.Serialize(project), Encoding.UTF8);
            return path;
        }

        /// <summary>
        /// Write the OpenLP service file — a zip holding the service lines as JSON and each song as XML.
        /// </summary>
        public static string WriteOpenLp(string folder, WorshipPlan plan)
        {
            if (string.IsNullOrWhiteSpace(folder) || plan == null)
                return string.Empty;

            string path = Path.Combine(folder, "service.osz");
            // The old archive is deleted first because ZipArchiveMode.Create will not open over an
            // existing file.
            if (File.Exists(path))
                File.Delete(path);

            var lines = Lines(plan, "OpenLP");
            using var archive = ZipFile.Open(path, ZipArchiveMode.Create);

            var entry = archive.CreateEntry("service.osj");
            using (var writer = new StreamWriter(entry.Open(), Encoding.UTF8))
                writer.Write(JsonSerializer.Serialize(lines));

            // Each song the service holds also goes in as its own XML entry beside the service file.
            int song = 1;
            foreach (var line in lines)
            {
                if (!string.Equals(line.Kind, "song", System.StringComparison.Ordinal))
                    continue;
                var songEntry = archive.CreateEntry("songs/" + song.ToString(CultureInfo.InvariantCulture) + ".xml");
                using var songWriter = new StreamWriter(songEntry.Open(), Encoding.UTF8);
                songWriter.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<song><title>"
                    + System.Net.WebUtility.HtmlEncode(line.Title) + "</title></song>");
                song++;
            }
            return path;
        }

        /// <summary>The show names in a FreeShow project's library, in order.</summary>
        public static List<string> ReadFreeShowTitles(string json)
        {
            var titles = new List<string>();
            if (string.IsNullOrWhiteSpace(json))
                return titles;
            using var document = JsonDocument.Parse(json);
            // A root without "shows" gives an empty list rather than an error.
            if (!document.RootElement.TryGetProperty("shows", out var shows))
                return titles;
            foreach (var entry in shows.EnumerateArray())
                if (entry.TryGetProperty("name", out var name))
                    titles.Add(name.GetString() ?? string.Empty);
            return titles;
        }

        /// <summary>The item titles in an OpenLP service file, in service order.</summary>
        public static List<string> ReadOpenLpTitles(string path)
        {
            var titles = new List<string>();
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                return titles;

            using var archive = ZipFile.OpenRead(path);
            var entry = archive.GetEntry("service.osj");
            // An archive without the service entry gives no titles rather than an error.
            if (entry == null)
                return titles;

            using var reader = new StreamReader(entry.Open(), Encoding.UTF8);
            var lines = JsonSerializer.Deserialize<List<WorshipProgramLine>>(reader.ReadToEnd());
            if (lines == null)
                return titles;
            foreach (var line in lines)
                titles.Add(line.Title ?? string.Empty);
            return titles;
        }

        /// <summary>
        /// The plan, line by line — one per item, nothing combined. Only the lines the program
        /// cannot import are left out.
        /// </summary>
        private static List<WorshipProgramLine> Lines(WorshipPlan plan, string program)
        {
            var lines = new List<WorshipProgramLine>();
            foreach (var item in plan.Items ?? new List<WorshipPlanItem>())
            {
                // Items the program can only note are dropped; every other item becomes exactly
                // one line, in plan order.
                if (WorshipProgramSupport.For(program, item.Kind).Fit == WorshipProgramFit.Note)
                    continue;
                lines.Add(new WorshipProgramLine
                {
                    Title = (item.Title ?? string.Empty).Trim(),
                    Kind = WorshipItemKinds.Normalize(item.Kind)
                });
            }
            return lines;
        }
    }
}
