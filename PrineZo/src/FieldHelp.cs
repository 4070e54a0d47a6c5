using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>One box of help text: a plain-language core everyone reads, plus optional "Advanced" detail.</summary>
public sealed class FieldHelpText
{
    public string Title { get; set; } = "";
    public string What { get; set; } = "";
    public string UsedFor { get; set; } = "";
    public string Billing { get; set; } = "";
    public List<string> Steps { get; set; } = new();
    public string Url { get; set; } = "";
    public string UrlLabel { get; set; } = "";
    public string Safety { get; set; } = "";

    public string Body(string whatHeading, string usedHeading, string billingHeading, string stepsHeading)
    {
        // Each heading is followed by its text and then a blank line. Title, Url, UrlLabel and
        // Safety are not part of the body.
        var lines = new List<string> { whatHeading, What, string.Empty, usedHeading, UsedFor, string.Empty, billingHeading, Billing, string.Empty, stepsHeading };
        // Steps are numbered from 1 with invariant digits. With no steps, the steps heading is the
        // last line.
        for (var i = 0; i < Steps.Count; i++) lines.Add((i + 1).ToString(CultureInfo.InvariantCulture) + ". " + Steps[i]);
        return string.Join(Environment.NewLine, lines);
    }
}

/// <summary>field-help.json: help per control, plus the few phrases around it.</summary>
public sealed class FieldHelpFile
{
    /// <summary>
    /// Outer key is the language code, inner key the phrase name.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> Ui { get; set; } =
        new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Outer key is "Form.Control" or the control name alone, inner key the language code.
    /// </summary>
    public Dictionary<string, Dictionary<string, FieldHelpText>> Fields { get; set; } =
        new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Which provider section replaces a shared field, for example cloudTranscriptionModel.
    /// </summary>
    public Dictionary<string, string> ProviderFields { get; set; } =
        new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Provider id, then the section key from ProviderFields, then the language code.
    /// </summary>
    public Dictionary<string, Dictionary<string, Dictionary<string, FieldHelpText>>> Providers { get; set; } =
        new(StringComparer.OrdinalIgnoreCase);
}

/// <summary>
/// The "What is this?" help for screens, embedded in the program, so it cannot lose its file.
///
/// Keep each entry shorter than the text already on the screen. One short sentence is
/// better than three; lead with what the field is ("The name your church uses"). Say how
/// to choose, not just what it is. Never promise a checkbox or action the code does not have.
/// </summary>
public static class FieldHelpCatalog
{
    private const string ResourceName = "PrineZo.field-help.json";
    /// <summary>
    /// Lazy reads and parses the resource once, on first use. With the default thread-safe mode, an
    /// exception from Load is cached and thrown again on every later access.
    /// </summary>
    private static readonly Lazy<FieldHelpFile> File = new(Load);

    /// <summary>
    /// Take the key from the form's own type first, then from the control name alone.
    /// Returns null when the file has no help for the control.
    /// </summary>
    public static string? KeyFor(string formTypeName, string controlName)
    {
        var document = File.Value;
        // The form-qualified key is tried first, so two forms can word help differently for
        // controls with the same name.
        var typed = $"{formTypeName}.{controlName}";
        if (document.Fields.ContainsKey(typed)) return typed;
        if (document.Fields.ContainsKey(controlName)) return controlName;
        return null;
    }

    public static FieldHelpText? TextFor(string key) => TextFor(key, null);

    public static FieldHelpText? TextFor(string key, string? providerId)
    {
        var document = File.Value;
        if (!string.IsNullOrWhiteSpace(providerId))
        {
            // Provider text is tried only when a provider id is given. Any missing link in the
            // chain falls through to the shared field text.
            var slot = ProviderSlotKey(document, key);
            if (document.ProviderFields.TryGetValue(slot, out var sectionKey)
                && !string.IsNullOrWhiteSpace(sectionKey)
                && document.Providers.TryGetValue(providerId!, out var providerSections)
                && providerSections is not null
                && providerSections.TryGetValue(sectionKey, out var byLanguage)
                && byLanguage is not null)
            {
                var provider = Pick(byLanguage);
                if (provider is not null) return provider;
            }
        }

        // Returns null for an unknown key and also for a key whose language map came out of the
        // file as null.
        if (!document.Fields.TryGetValue(key, out var languages) || languages is null) return null;
        return Pick(languages);
    }

    /// <summary>
    /// Keys live under forms and look like SettingsLibrary.CloudTranscriptionModelCombo.
    /// A provider section may be named after the control alone, for example cloudTranscriptionModel.
    /// </summary>
    private static string ProviderSlotKey(FieldHelpFile document, string key)
    {
        // With no dot, or a trailing dot, the whole key is used.
        // "SettingsLibrary.CloudTranscriptionModelCombo" tries "CloudTranscriptionModelCombo"
        // first.
        var dot = key.LastIndexOf('.');
        if (dot >= 0 && dot < key.Length - 1)
        {
            var tail = key[(dot + 1)..];
            if (document.ProviderFields.ContainsKey(tail)) return tail;
        }

        return key;
    }

    private static FieldHelpText? Pick(Dictionary<string, FieldHelpText> languages)
    {
        var language = UserManualLanguage.CurrentCode;
        // A missing or null entry in the current language falls back to "en". It returns null only
        // when English is missing too.
        if (languages.TryGetValue(language, out var text) && text is not null) return text;
        return languages.TryGetValue("en", out var fallback) ? fallback : null;
    }

    public static string Ui(string name) => Ui(UserManualLanguage.CurrentCode, name);

    public static string Ui(string language, string name)
    {
        var document = File.Value;
        // A blank phrase in the current language counts as missing. When English lacks it as well,
        // the name itself comes back, and Phrase relies on that.
        if (document.Ui.TryGetValue(language, out var phrases)
            && phrases is not null
            && phrases.TryGetValue(name, out var text)
            && !string.IsNullOrWhiteSpace(text)) return text;
        return document.Ui.TryGetValue("en", out var english) && english is not null && english.TryGetValue(name, out var fallback)
            ? fallback ?? name
            : name;
    }

    public static void Show(Form owner, string key) => Show(owner, key, null);

    public static void Show(Form owner, string key, string? providerId)
    {
        var text = TextFor(key, providerId);
        // A key with no help text opens nothing and raises no error.
        if (text is null) return;
        using var dialog = new FormFieldHelp();
        dialog.Apply(text);
        OwnedDialog.Show(owner, dialog);
    }

    public static IReadOnlyCollection<string> Keys => File.Value.Fields.Keys;

    /// <summary>The whole file.</summary>
    public static FieldHelpFile Document => File.Value;

    private static FieldHelpFile Load()
    {
        // The name is the root namespace plus the file name. Renaming either makes every help
        // lookup throw this exception.
        using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName)
            ?? throw new InvalidOperationException("Field help is not in the program: " + ResourceName);
        var document = JsonSerializer.Deserialize<FieldHelpFile>(stream, new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
        });
        // A JSON null document becomes an empty file, so lookups return null and phrases return
        // their own names.
        return document ?? new FieldHelpFile();
    }
}
