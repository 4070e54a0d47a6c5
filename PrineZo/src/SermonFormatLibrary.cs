/*
 * Loads Sermon Builder format templates from a JSON resource embedded in the assembly and from a
 * per-church JSON file, passing every entry through Parse and Clean so keys, names and labels are
 * normalised before use. Resolve looks in the built-ins first and then in the active church's
 * catalog, so a built-in key always wins. The catalog guards each read-modify-write under a
 * per-instance lock and remembers whether its last read failed, so a Save never replaces a file it
 * could not read. Formats handed out are clones, so callers can edit them freely. Blocks and
 * BodySections group and filter a format's sections for building a sermon.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Versioning;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PrineZo
{
    /// <summary>
    /// Sermon Builder format templates, read from the embedded JSON resource, with section descriptors and validation.
    /// </summary>
    public static class SermonFormatLibrary
    {
        /// <summary>
        /// BuiltIns returns an empty list when no resource with this name is embedded.
        /// </summary>
        public const string ResourceName = "PrineZo.sermon-formats.json";

        /// <summary>
        /// Nothing is cached: the resource is read and parsed again on every call, and BuiltIn,
        /// Find, Save and Remove all go through here. Entries in the resource without the BuiltIn
        /// flag are dropped.
        /// </summary>
        public static IReadOnlyList<SermonFormatDefinition> BuiltIns()
        {
            Assembly assembly = typeof(SermonFormatLibrary).Assembly;
            using Stream stream = assembly.GetManifestResourceStream(ResourceName);
            // With no resource, BuiltIn finds nothing and every key falls through to the church
            // catalog.
            if (stream == null) return Array.Empty<SermonFormatDefinition>();
            using StreamReader reader = new StreamReader(stream);
            return Parse(reader.ReadToEnd()).Where(format => format.BuiltIn).ToList();
        }

        /// <summary>
        /// Blank text, malformed JSON or a missing "formats" array all give an empty list rather
        /// than an exception. Invalid entries are dropped one by one by Clean, and the valid ones
        /// keep their order.
        /// </summary>
        public static IReadOnlyList<SermonFormatDefinition> Parse(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return Array.Empty<SermonFormatDefinition>();
            try
            {
                // Property names match in any case and enums are read by name, matching what Write
                // produces.
                SermonFormatFile file = JsonSerializer.Deserialize<SermonFormatFile>(json, JsonOptions());
                if (file?.Formats == null) return Array.Empty<SermonFormatDefinition>();
                List<SermonFormatDefinition> formats = new List<SermonFormatDefinition>();
                foreach (SermonFormatDefinition format in file.Formats)
                {
                    SermonFormatDefinition cleaned = Clean(format);
                    if (cleaned != null) formats.Add(cleaned);
                }
                return formats;
            }
            catch (JsonException)
            {
                return Array.Empty<SermonFormatDefinition>();
            }
        }

        /// <summary>
        /// Returns null both for an unknown key and when the catalog file cannot be opened, so
        /// callers cannot tell these apart.
        /// </summary>
        public static SermonFormatDefinition Resolve(string key)
        {
            SermonFormatDefinition builtIn = BuiltIn(key);
            if (builtIn != null) return builtIn;
            try { return SermonFormatCatalog.ForActiveChurch().Find(key); }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// The key is trimmed and compared ignoring case, so " Classic " matches "classic". Clean
        /// rejects blank keys, so a null or blank key returns null.
        /// </summary>
        public static SermonFormatDefinition BuiltIn(string key)
        {
            string token = (key ?? string.Empty).Trim();
            foreach (SermonFormatDefinition format in BuiltIns())
            {
                if (format.Key.Equals(token, StringComparison.OrdinalIgnoreCase)) return Clone(format);
            }
            return null;
        }

        /// <summary>
        /// The section types in the fixed order they are listed here.
        /// </summary>
        public static IReadOnlyList<SermonSectionType> Types { get; } = new[]
        {
            SermonSectionType.Heading, SermonSectionType.Scripture, SermonSectionType.Point, SermonSectionType.SubPoint,
            SermonSectionType.Verse, SermonSectionType.Scene, SermonSectionType.FreeText
        };

        public static IReadOnlyList<SermonSlideLayout> Layouts { get; } = new[]
        {
            SermonSlideLayout.Title, SermonSlideLayout.Scripture, SermonSlideLayout.Point,
            SermonSlideLayout.Body, SermonSlideLayout.Picture, SermonSlideLayout.Closing
        };

        /// <summary>
        /// Any value not matched by a case gets the FreeText label.
        /// </summary>
        public static string TypeName(SermonSectionType type)
        {
            switch (type)
            {
                case SermonSectionType.Heading: return Strings.SermonSectionType_Heading;
                case SermonSectionType.Scripture: return Strings.SermonSectionType_Scripture;
                case SermonSectionType.Point: return Strings.SermonSectionType_Point;
                case SermonSectionType.SubPoint: return Strings.SermonSectionType_SubPoint;
                case SermonSectionType.Verse: return Strings.SermonSectionType_Verse;
                case SermonSectionType.Scene: return Strings.SermonSectionType_Scene;
                default: return Strings.SermonSectionType_FreeText;
            }
        }

        /// <summary>
        /// Any value not matched by a case, Body included, gets the Body label.
        /// </summary>
        public static string LayoutName(SermonSlideLayout layout)
        {
            switch (layout)
            {
                case SermonSlideLayout.Title: return Strings.SermonSlideLayout_Title;
                case SermonSlideLayout.Scripture: return Strings.SermonSlideLayout_Scripture;
                case SermonSlideLayout.Point: return Strings.SermonSlideLayout_Point;
                case SermonSlideLayout.Picture: return Strings.SermonSlideLayout_Picture;
                case SermonSlideLayout.Closing: return Strings.SermonSlideLayout_Closing;
                default: return Strings.SermonSlideLayout_Body;
            }
        }

        /// <summary>
        /// Lowercases the name and keeps only ASCII letters and digits, turning each run of other
        /// characters into one dash. For example, "Main Point #2!" becomes "main-point-2-" and is
        /// then trimmed to "main-point-2". Leading symbols add nothing because a dash is only
        /// appended after some text, and letters such as 'é' count as separators.
        /// </summary>
        public static string KeyFromName(string name)
        {
            StringBuilder key = new StringBuilder();
            string source = (name ?? string.Empty).Trim().ToLowerInvariant();
            foreach (char c in source)
            {
                if ((c >= 'a' && c <= 'z') || (c >= '0' && c <= '9')) key.Append(c);
                else if (key.Length > 0 && key[key.Length - 1] != '-') key.Append('-');
            }
            string result = key.ToString().Trim('-');
            // A null, empty or all-symbol name falls back to "format".
            return result.Length == 0 ? "format" : result;
        }

        /// <summary>
        /// Groups the sections in order: each run of consecutive repeatable sections shares one
        /// block, and each non-repeatable section gets a block of its own. For example, Title,
        /// Point (repeatable), SubPoint (repeatable), Closing gives [Title], [Point, SubPoint],
        /// [Closing]. A non-repeatable section between two repeatable ones splits them into
        /// separate blocks.
        /// </summary>
        public static IReadOnlyList<SermonFormatBlock> Blocks(SermonFormatDefinition definition)
        {
            List<SermonFormatBlock> blocks = new List<SermonFormatBlock>();
            if (definition == null) return blocks;
            SermonFormatBlock current = null;
            foreach (SermonFormatSection section in definition.Sections)
            {
                // Sections with no key are skipped entirely and do not break a repeatable run.
                if (section == null || section.Key.Length == 0) continue;
                if (section.Repeatable && current != null && current.Repeatable) current.Sections.Add(section);
                else
                {
                    current = new SermonFormatBlock { Repeatable = section.Repeatable };
                    current.Sections.Add(section);
                    blocks.Add(current);
                }
            }
            return blocks;
        }

        /// <summary>The sections in order, without the first standalone title section, the first standalone scripture
        /// section and the last standalone closing section.</summary>
        public static IReadOnlyList<SermonFormatSection> BodySections(SermonFormatDefinition definition)
        {
            if (definition == null) return Array.Empty<SermonFormatSection>();
            HashSet<SermonFormatSection> skipped = new HashSet<SermonFormatSection>();
            // Repeatable sections with these layouts are never skipped. Only the first title and
            // first scripture matches are chosen.
            SermonFormatSection title = definition.Sections.FirstOrDefault(section => section.Layout == SermonSlideLayout.Title && !section.Repeatable);
            SermonFormatSection scripture = definition.Sections.FirstOrDefault(section => section.Layout == SermonSlideLayout.Scripture && !section.Repeatable);
            // LastOrDefault: for closing it is the last match that is removed, not the first.
            SermonFormatSection closing = definition.Sections.LastOrDefault(section => section.Layout == SermonSlideLayout.Closing && !section.Repeatable);
            if (title != null) skipped.Add(title);
            if (scripture != null) skipped.Add(scripture);
            if (closing != null) skipped.Add(closing);
            return definition.Sections.Where(section => !skipped.Contains(section)).ToList();
        }

        /// <summary>
        /// Builds a new definition with a new section list and new section objects, so adding,
        /// removing or editing sections on the copy leaves the source unchanged. No cleaning
        /// happens here.
        /// </summary>
        public static SermonFormatDefinition Clone(SermonFormatDefinition format)
        {
            if (format == null) return null;
            SermonFormatDefinition copy = new SermonFormatDefinition { Key = format.Key, Name = format.Name, BuiltIn = format.BuiltIn };
            foreach (SermonFormatSection section in format.Sections)
                copy.Sections.Add(new SermonFormatSection { Key = section.Key, Type = section.Type, Label = section.Label, Repeatable = section.Repeatable, Layout = section.Layout });
            return copy;
        }

        /// <summary>
        /// Returns null for a format with a blank key or no sections. The format key is only
        /// trimmed, while section keys are rebuilt with KeyFromName. A blank name falls back to the
        /// key.
        /// </summary>
        private static SermonFormatDefinition Clean(SermonFormatDefinition format)
        {
            if (format == null) return null;
            string key = (format.Key ?? string.Empty).Trim();
            if (key.Length == 0 || format.Sections == null || format.Sections.Count == 0) return null;
            SermonFormatDefinition result = new SermonFormatDefinition
            {
                Key = key,
                Name = string.IsNullOrWhiteSpace(format.Name) ? key : format.Name.Trim(),
                BuiltIn = format.BuiltIn
            };
            // Section keys are deduplicated ignoring case after normalising, and the first one
            // wins. For example, "Main Point" and "main-point" both become "main-point", so the
            // second is dropped.
            HashSet<string> keys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (SermonFormatSection section in format.Sections)
            {
                string sectionKey = KeyFromName(section?.Key);
                // Because of the short-circuit, a null section never reserves a key. A blank label
                // falls back to the normalised key.
                if (section != null && keys.Add(sectionKey))
                    result.Sections.Add(new SermonFormatSection { Key = sectionKey, Type = section.Type, Label = string.IsNullOrWhiteSpace(section.Label) ? sectionKey : section.Label.Trim(), Repeatable = section.Repeatable, Layout = section.Layout });
            }
            // A format whose sections were all null is rejected here.
            return result.Sections.Count == 0 ? null : result;
        }

        /// <summary>
        /// The shape of the JSON: an object whose "formats" property holds the array of
        /// definitions.
        /// </summary>
        private sealed class SermonFormatFile
        {
            public List<SermonFormatDefinition> Formats { get; set; }
        }

        private static JsonSerializerOptions JsonOptions()
        {
            return new JsonSerializerOptions { PropertyNameCaseInsensitive = true, PropertyNamingPolicy = JsonNamingPolicy.CamelCase, Converters = { new JsonStringEnumConverter() } };
        }
    }

    /// <summary>Persists custom Sermon Builder format templates. The bundled starter outline remains immutable.</summary>
    public sealed class SermonFormatCatalog
    {
        private readonly string _path;
        /// <summary>
        /// Serialises Read and Write within this instance only. ForActiveChurch builds a new
        /// instance on every call, so separate instances do not share this lock.
        /// </summary>
        private readonly object _gate = new object();
        /// <summary>
        /// Reset at the start of each Read, and checked by Save right after its Read inside the
        /// same lock.
        /// </summary>
        private bool _readFailed;

        public SermonFormatCatalog(string path)
        {
            _path = path ?? string.Empty;
        }

        /// <summary>
        /// For example, tenant 7 gives the file "7-formats.json" under the data directory's
        /// "sermons" folder. The id is formatted with the invariant culture, so the name does not
        /// depend on locale.
        /// </summary>
        [SupportedOSPlatform("windows")]
        public static SermonFormatCatalog ForActiveChurch()
        {
            string directory = Path.Combine(LocalDatabaseSettings.DataDirectory, "sermons");
            string fileName = ChurchTenantService.Instance.ActiveTenantId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "-formats.json";
            return new SermonFormatCatalog(Path.Combine(directory, fileName));
        }

        public IReadOnlyList<SermonFormatDefinition> List()
        {
            // A failed read yields an empty list here, the same as when no formats have been
            // saved.
            lock (_gate) return Read().Select(SermonFormatLibrary.Clone).Where(format => format != null).Cast<SermonFormatDefinition>().ToList();
        }

        public SermonFormatDefinition Find(string key)
        {
            string token = (key ?? string.Empty).Trim();
            // A blank token, or a key that belongs to a built-in, is answered from the built-ins
            // without reading the file. A blank token gives null.
            if (token.Length == 0 || SermonFormatLibrary.BuiltIn(token) != null) return SermonFormatLibrary.BuiltIn(token);
            lock (_gate) return SermonFormatLibrary.Clone(Read().FirstOrDefault(format => format.Key.Equals(token, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Refuses null, a blank key, a format flagged as built-in, and any key that matches a
        /// built-in ignoring case. The key is stored as given, with no KeyFromName normalising.
        /// </summary>
        public bool Save(SermonFormatDefinition format)
        {
            SermonFormatDefinition cleaned = format == null ? null : SermonFormatLibrary.Clone(format);
            if (cleaned == null || cleaned.Key.Length == 0 || cleaned.BuiltIn || SermonFormatLibrary.BuiltIn(cleaned.Key) != null) return false;
            cleaned.BuiltIn = false;
            lock (_gate)
            {
                List<SermonFormatDefinition> formats = Read();
                // The read failed, so the file is left as it is instead of being overwritten with
                // only this format.
                if (_readFailed) return false;
                int existing = formats.FindIndex(item => item.Key.Equals(cleaned.Key, StringComparison.OrdinalIgnoreCase));
                // Replacing in place keeps the format's position in the file, and a new key is
                // appended at the end.
                if (existing >= 0) formats[existing] = cleaned; else formats.Add(cleaned);
                return Write(formats);
            }
        }

        /// <summary>
        /// Built-in keys cannot be removed. Every stored entry whose key matches ignoring case is
        /// removed.
        /// </summary>
        public bool Remove(string key)
        {
            string token = (key ?? string.Empty).Trim();
            if (token.Length == 0 || SermonFormatLibrary.BuiltIn(token) != null) return false;
            lock (_gate)
            {
                List<SermonFormatDefinition> formats = Read();
                int removed = formats.RemoveAll(item => item.Key.Equals(token, StringComparison.OrdinalIgnoreCase));
                // Nothing was removed: leave the file untouched rather than rewriting it unchanged.
                if (removed == 0) return false;
                return Write(formats);
            }
        }

        /// <summary>
        /// Writes camelCase names, enums by name and indented text, which Parse reads back. Returns
        /// the write helper's result unchanged.
        /// </summary>
        private bool Write(List<SermonFormatDefinition> formats)
        {
            SermonFormatFileModel file = new SermonFormatFileModel { Formats = formats };
            JsonSerializerOptions options = new JsonSerializerOptions
            {
                WriteIndented = true,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                Converters = { new JsonStringEnumConverter() }
            };
            return PrineZoDataFolder.TryWriteExact(_path, JsonSerializer.Serialize(file, options));
        }

        /// <summary>
        /// A missing file is an empty catalog, not a failure.
        /// </summary>
        private List<SermonFormatDefinition> Read()
        {
            _readFailed = false;
            try
            {
                if (!File.Exists(_path)) return new List<SermonFormatDefinition>();
                string text = File.ReadAllText(_path);
                // Checks the syntax first because Parse swallows JsonException and would return an
                // empty list. Throwing here sets _readFailed, so Save will not overwrite a corrupt
                // file. Whitespace-only text skips the check and reads as empty.
                if (!string.IsNullOrWhiteSpace(text)) using (JsonDocument.Parse(text)) { }
                // Entries flagged BuiltIn are dropped, so the file cannot add built-ins.
                return SermonFormatLibrary.Parse(text).Where(format => !format.BuiltIn).ToList();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is JsonException)
            {
                // An unreadable file reads as empty; a Save after this refuses to write so the
                // file is not replaced.
                _readFailed = true;
                return new List<SermonFormatDefinition>();
            }
        }

        /// <summary>
        /// Serialised by Write; the list starts empty rather than null.
        /// </summary>
        private sealed class SermonFormatFileModel
        {
            public List<SermonFormatDefinition> Formats { get; set; } = new List<SermonFormatDefinition>();
        }
    }
}
