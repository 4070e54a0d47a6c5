/*
 * Keeps custom newsletter templates in one indented JSON file, matching entries by key without
 * regard to case. Load returns the built-in wording from NewsletterCopy unless a custom entry
 * exists. Save rewrites the whole file after replacing or appending one entry with the next
 * version number. Reset removes the entry and returns the built-in wording. ToSaved and FromSaved
 * convert between the public and stored shapes, turning nulls into empty text and unknown kinds
 * into text.
 */
using Newtonsoft.Json;

namespace PrineZo;

/// <summary>
/// File persistence for newsletter wording's shared file. Saving one
/// template upserts only that template and preserves the other templates. Sections
/// store picture file names, not source paths.
/// Unreadable files fall back to the built-in wording.
/// </summary>
public static class NewsletterStore
{
    /// <summary>
    /// A null root leaves just the file name, which is relative to the current directory.
    /// </summary>
    public static string FilePath(string publicDataRoot) => Path.Combine(publicDataRoot ?? string.Empty, "newsletter-templates.json");

    public static NewsletterTemplate Load(string? filePath, string templateKey, string languageCode)
    {
        // The built-in copy is fetched even when a custom one wins, because its DisplayName and
        // Key are reused.
        NewsletterTemplate builtIn = NewsletterCopy.Get(templateKey, languageCode);
        FileModel? model = ReadFile(filePath);
        SavedTemplate? saved = Find(model, templateKey);
        // A missing or unreadable file gives null here, so the built-in wording is returned.
        if (saved == null || !saved.IsCustom) return builtIn;
        NewsletterTemplate result = FromSaved(saved);
        // DisplayName is never stored, and Key takes the built-in casing because the match ignores
        // case.
        result.DisplayName = builtIn.DisplayName;
        result.Key = builtIn.Key;
        return result;
    }

    /// <summary>
    /// Replaces that template's saved version and returns the stored copy with its new version number.
    /// </summary>
    public static NewsletterTemplate Save(string? filePath, NewsletterTemplate template)
    {
        ArgumentNullException.ThrowIfNull(template);
        // A missing file is treated as empty; a file that exists but cannot be read stops the
        // save, so the other stored templates are kept.
        FileModel? existing = ReadFile(filePath);
        // ReadFile returns null both for a missing file and a failed read, so File.Exists tells
        // the two apart.
        if (existing == null && !string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath))
            throw new IOException("The newsletter templates file could not be read.");
        FileModel model = existing ?? new FileModel();
        // A blank key never matches, so such a save appends a new entry at version 1.
        SavedTemplate? current = Find(model, template.Key);
        // Version continues from the stored one, e.g. stored 3 makes 4; a missing file
        // restarts at 1.
        int version = current == null ? 1 : current.Version + 1;

        SavedTemplate replacement = ToSaved(template, version);
        if (current == null) model.Templates.Add(replacement);
        else
        {
            int index = model.Templates.IndexOf(current);
            model.Templates[index] = replacement;
        }
        Write(filePath, model);
        // The returned copy has IsCustom true and the new version, but an empty DisplayName.
        return FromSaved(replacement);
    }

    public static NewsletterTemplate Reset(string? filePath, string templateKey, string languageCode)
    {
        FileModel? model = ReadFile(filePath);
        // Nothing is written when the file is missing or unreadable, and every entry with the key
        // is removed.
        if (model != null && !string.IsNullOrWhiteSpace(filePath))
        {
            model.Templates.RemoveAll(item => string.Equals(item.Key, templateKey, StringComparison.OrdinalIgnoreCase));
            Write(filePath, model);
        }
        return NewsletterCopy.Get(templateKey, languageCode);
    }

    private static SavedTemplate? Find(FileModel? model, string templateKey)
    {
        if (model == null || string.IsNullOrWhiteSpace(templateKey)) return null;
        foreach (SavedTemplate item in model.Templates)
        {
            // The first match wins if several entries share a key.
            if (string.Equals(item.Key, templateKey, StringComparison.OrdinalIgnoreCase)) return item;
        }
        return null;
    }

    private static FileModel? ReadFile(string? filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath)) return null;
        try
        {
            string json = File.ReadAllText(filePath);
            // JSON that deserializes to null, such as the literal null, is read as an empty model.
            return JsonConvert.DeserializeObject<FileModel>(json) ?? new FileModel();
        }
        catch (Exception ex) when (ex is IOException or JsonException)
        {
            // Other exceptions, such as access errors, are not caught here.
            return null;
        }
    }

    private static void Write(string? filePath, FileModel model)
    {
        string? directory = Path.GetDirectoryName(filePath!);
        if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
        File.WriteAllText(filePath!, JsonConvert.SerializeObject(model, Formatting.Indented));
    }

    private static SavedTemplate ToSaved(NewsletterTemplate template, int version)
    {
        // Every stored entry is marked custom, which is what Load checks.
        SavedTemplate saved = new()
        {
            Key = template.Key ?? string.Empty,
            Subject = template.Subject ?? string.Empty,
            IsCustom = true,
            Version = version
        };
        foreach (NewsletterSection item in template.Sections ?? new List<NewsletterSection>())
        {
            // A blank Id gets a new 32-digit GUID, an unknown or differently cased kind such as
            // "Events" becomes "text", and a picture path such as "C:\pics\a.png" is cut to
            // "a.png".
            saved.Sections.Add(new SavedSection
            {
                Id = string.IsNullOrWhiteSpace(item.Id) ? Guid.NewGuid().ToString("N") : item.Id,
                Kind = NewsletterSectionKind.IsKnown(item.Kind) ? item.Kind : NewsletterSectionKind.Text,
                Heading = item.Heading ?? string.Empty,
                Body = item.Body ?? string.Empty,
                ImageFile = Path.GetFileName(item.ImageFile ?? string.Empty)
            });
        }
        return saved;
    }

    private static NewsletterTemplate FromSaved(SavedTemplate saved)
    {
        NewsletterTemplate template = new()
        {
            Key = saved.Key ?? string.Empty,
            Subject = saved.Subject ?? string.Empty,
            IsCustom = saved.IsCustom,
            Version = saved.Version
        };
        // Loading repeats the kind and file-name rules for edited files, but a blank Id stays
        // blank here.
        foreach (SavedSection item in saved.Sections ?? new List<SavedSection>())
        {
            template.Sections.Add(new NewsletterSection
            {
                Id = item.Id ?? string.Empty,
                Kind = NewsletterSectionKind.IsKnown(item.Kind) ? item.Kind : NewsletterSectionKind.Text,
                Heading = item.Heading ?? string.Empty,
                Body = item.Body ?? string.Empty,
                ImageFile = Path.GetFileName(item.ImageFile ?? string.Empty)
            });
        }
        return template;
    }

    /// <summary>
    /// Properties missing from the JSON keep these defaults.
    /// </summary>
    private sealed class FileModel
    {
        public List<SavedTemplate> Templates { get; set; } = new();
    }

    private sealed class SavedTemplate
    {
        public string Key { get; set; } = string.Empty;
        public string Subject { get; set; } = string.Empty;
        public List<SavedSection> Sections { get; set; } = new();
        public bool IsCustom { get; set; }
        public int Version { get; set; }
    }

    private sealed class SavedSection
    {
        public string Id { get; set; } = string.Empty;
        public string Kind { get; set; } = NewsletterSectionKind.Text;
        public string Heading { get; set; } = string.Empty;
        public string Body { get; set; } = string.Empty;
        public string ImageFile { get; set; } = string.Empty;
    }
}
