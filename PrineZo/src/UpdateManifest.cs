using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// The tiny <c>latest.json</c> file every running copy of LorleVel checks when
/// it opens. The request returns in a fraction of a second — it never
/// downloads the installer — so a church office on a slow line is not stalled.
///
/// A manifest is only believed when it names the expected installer file and a
/// download address this program already uses for installers. Someone who can
/// change the file but not the download page cannot send every copy to a page
/// of their choosing.
/// </summary>
public sealed class UpdateManifest
{
    public const string DefaultUrl = "https://downloads.publisher.example/latest.json";
    public const string FallbackUrl = "https://publisher.example/updates/latest.json";
    public const string PublisherHost = "publisher.example";
    public const string DownloadHost = "downloads.publisher.example";

    private readonly Dictionary<string, string> _notes;

    private UpdateManifest(
        string versionText,
        Version version,
        Uri url,
        string sha256,
        string minimumText,
        Version? minimum,
        Dictionary<string, string> notes)
    {
        VersionText = versionText;
        Version = version;
        Url = url;
        Sha256 = sha256;
        MinimumText = minimumText;
        Minimum = minimum;
        _notes = notes;
    }

    /// <summary>What the file claims, spelled the way it was written.</summary>
    public string VersionText { get; }

    /// <summary>The parsed version, padded as the rest of the program pads it.</summary>
    public Version Version { get; }

    /// <summary>Where this copy will download. Already checked against the allowed hosts.</summary>
    public Uri Url { get; }

    /// <summary>The expected file checksum (SHA-256), 64 lower-case hex characters.</summary>
    public string Sha256 { get; }

    /// <summary>The oldest version that may keep running, if the file set one.</summary>
    public string MinimumText { get; }

    /// <summary>The parsed <see cref="MinimumText"/>, when it was there and it read.</summary>
    public Version? Minimum { get; }

    /// <summary>
    /// Parses the file. Returns false — with a reason — when anything is wrong,
    /// so a bad file is treated exactly like no file: nobody is interrupted,
    /// and the people running LorleVel are told of nothing.
    /// </summary>
    public static bool TryParse(string json, out UpdateManifest? manifest, out string error)
    {
        manifest = null;
        error = "";
        // Each failure sets a reason and returns false, and manifest stays null.
        if (string.IsNullOrWhiteSpace(json))
        {
            error = "The update manifest was empty.";
            return false;
        }

        try
        {
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            if (root.ValueKind != JsonValueKind.Object)
            {
                error = "The update manifest was not an object.";
                return false;
            }

            // A version that does not parse is rejected before the URL check, because the
            // installer file name is built from this text.
            if (!TryString(root, "version", out var versionText) || !TryVersion(versionText, out var version) || version is null)
            {
                error = "The update manifest version is missing.";
                return false;
            }

            // The URL must name the installer for this exact version on an allowed host; for 2.1.0
            // that is LorleVel-Setup-2.1.0.exe.
            if (!TryString(root, "url", out var urlText) || !IsInstallerUrl(urlText, versionText, out var url) || url is null)
            {
                error = "The update address must be https://downloads.publisher.example/LorleVel-Setup-" + versionText + ".exe or https://publisher.example/.../LorleVel-Setup-" + versionText + ".exe.";
                return false;
            }

            if (!TryString(root, "sha256", out var hashText) || !UpdateHash.IsHexSha256(hashText))
            {
                error = "The update manifest hash is missing.";
                return false;
            }

            var minimumText = "";
            Version? minimum = null;
            // Minimum is optional: a missing, null or blank value leaves it unset, but text that
            // is present and unreadable rejects the whole file.
            if (TryString(root, "minimum", out var minimumValue) && !string.IsNullOrWhiteSpace(minimumValue))
            {
                minimumText = minimumValue.Trim();
                if (!TryVersion(minimumText, out minimum))
                {
                    error = "The update manifest minimum version could not be read.";
                    return false;
                }
            }

            // Keys match regardless of case, so "PT-BR" and "pt-br" find the same note.
            var notes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (root.TryGetProperty("notes", out var notesValue) && notesValue.ValueKind != JsonValueKind.Null)
            {
                if (notesValue.ValueKind != JsonValueKind.Object)
                {
                    error = "The update notes were not an object.";
                    return false;
                }

                foreach (var property in notesValue.EnumerateObject())
                {
                    // Non-string note values are skipped rather than failing the whole manifest.
                    if (property.Value.ValueKind != JsonValueKind.String)
                        continue;

                    // A later key that differs only in case overwrites the earlier one.
                    notes[property.Name] = property.Value.GetString() ?? "";
                }
            }

            manifest = new UpdateManifest(
                versionText.Trim(),
                version,
                url,
                UpdateHash.Normalize(hashText),
                minimumText,
                minimum,
                notes);
            return true;
        }
        catch (JsonException ex)
        {
            error = ex.Message;
            return false;
        }
    }

    /// <summary>Whether <paramref name="available"/> is later than <paramref name="current"/>.</summary>
    public static bool IsNewer(Version? current, Version? available)
    {
        var c = Normalize(current);
        var a = Normalize(available);
        return a > c;
    }

    /// <summary>
    /// Whether this package must be installed before LorleVel can keep running —
    /// the running copy is older than the file's <c>minimum</c>.
    /// </summary>
    public bool IsRequiredFor(Version? current)
    {
        // Without a minimum in the file, no update is ever required.
        return Minimum is not null && Normalize(current) < Minimum;
    }

    /// <summary>
    /// The release notes for this copy's language, falling back to English, and
    /// to nothing at all if the manifest carried none — the prompt then uses the
    /// text it has always shown.
    /// </summary>
    public string NotesFor(CultureInfo? culture)
    {
        var key = NoteKey(culture ?? CultureInfo.CurrentUICulture);
        if (TryNote(key, out var text))
            return text;

        // The English lookup is skipped when English was already the first key tried.
        if (!string.Equals(key, "en", StringComparison.OrdinalIgnoreCase)
            && TryNote("en", out text))
        {
            return text;
        }

        return "";
    }

    /// <summary>
    /// What the update prompt shows as the reason: the release notes when there
    /// are any, otherwise the prompt's ordinary text. When the running copy is
    /// older than the file's minimum, the required line is shown first because
    /// the notes may not mention that the install cannot be skipped.
    /// </summary>
    public static string ComposePrompt(string? notes, string fallback, bool required, string? requiredLine)
    {
        // A null fallback gives an empty body instead of throwing.
        var body = string.IsNullOrWhiteSpace(notes) ? fallback ?? "" : notes!.Trim();
        if (!required || string.IsNullOrWhiteSpace(requiredLine))
            return body;

        // The line break is CRLF, which is what a Windows Forms label or text box needs to show a
        // new line.
        return requiredLine!.Trim() + "\r\n\r\n" + body;
    }

    /// <summary>
    /// The only addresses this program will fetch an installer from. An address
    /// inside a manifest is no more trustworthy than the manifest itself, so the
    /// host is fixed rather than taken from the file — and the address must
    /// still name the expected installer file.
    /// </summary>
    public static bool IsInstallerUrl(string? url, string versionText, out Uri? parsed)
    {
        parsed = null;
        if (string.IsNullOrWhiteSpace(url) || string.IsNullOrWhiteSpace(versionText))
            return false;

        if (!Uri.TryCreate(url.Trim(), UriKind.Absolute, out var uri))
            return false;

        if (!string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
            return false;

        // Addresses of the form user@host are refused, so a lookalike host cannot hide before an @
        // sign.
        if (!string.IsNullOrEmpty(uri.UserInfo))
            return false;

        // Only the exact host names are accepted; a subdomain or a longer name that ends with an
        // allowed host does not pass.
        if (!IsDownloadHost(uri.Host))
            return false;

        // The path is unescaped first, so an encoded name such as %2D compares against the plain
        // file name.
        var file = Path.GetFileName(Uri.UnescapeDataString(uri.AbsolutePath));
        var expected = InstallerFileName(versionText.Trim());
        // Only the last path segment is compared, so any folder on an allowed host is accepted;
        // the match ignores case.
        if (!string.Equals(file, expected, StringComparison.OrdinalIgnoreCase))
            return false;

        parsed = uri;
        return true;
    }

    public static string InstallerFileName(string versionText)
    {
        return "LorleVel-Setup-" + (versionText ?? "").Trim() + ".exe";
    }

    public static Version Normalize(Version? version)
    {
        if (version is null)
            return new Version(0, 0, 0, 0);

        // Version reports missing Build and Revision as -1; raising them to 0 lets versions with 2
        // to 4 parts compare correctly.
        return new Version(
            Math.Max(0, version.Major),
            Math.Max(0, version.Minor),
            Math.Max(0, version.Build),
            Math.Max(0, version.Revision));
    }

    public static bool TryVersion(string? text, out Version? version)
    {
        version = null;
        if (string.IsNullOrWhiteSpace(text))
            return false;

        // Version.TryParse needs at least major.minor, so "3" on its own is rejected.
        if (!Version.TryParse(text.Trim(), out var parsed) || parsed is null || parsed.Major < 0)
            return false;

        version = Normalize(parsed);
        return true;
    }

    /// <summary>
    /// The release-notes key for a culture — Portuguese reads as <c>pt-BR</c>,
    /// Spanish as <c>es</c>, Korean as <c>ko</c>, and every other culture as
    /// English.
    /// </summary>
    public static string NoteKey(CultureInfo culture)
    {
        var name = culture?.Name ?? "";
        var two = culture?.TwoLetterISOLanguageName ?? "";

        // A culture's Name and its two-letter language are both checked, so "pt-PT" is also mapped
        // to the pt-BR notes.
        if (name.StartsWith("pt", StringComparison.OrdinalIgnoreCase)
            || string.Equals(two, "pt", StringComparison.OrdinalIgnoreCase))
        {
            return "pt-BR";
        }

        if (name.StartsWith("es", StringComparison.OrdinalIgnoreCase)
            || string.Equals(two, "es", StringComparison.OrdinalIgnoreCase))
        {
            return "es";
        }

        if (name.StartsWith("ko", StringComparison.OrdinalIgnoreCase)
            || string.Equals(two, "ko", StringComparison.OrdinalIgnoreCase))
        {
            return "ko";
        }

        return "en";
    }

    private static bool IsDownloadHost(string host)
    {
        if (string.Equals(host, DownloadHost, StringComparison.OrdinalIgnoreCase))
            return true;

        return string.Equals(host, PublisherHost, StringComparison.OrdinalIgnoreCase);
    }

    private bool TryNote(string key, out string text)
    {
        text = "";
        if (_notes.TryGetValue(key, out var value) && !string.IsNullOrWhiteSpace(value))
        {
            text = value.Trim();
            return true;
        }

        // A file written before regional languages existed carries a bare "pt".
        if (string.Equals(key, "pt-BR", StringComparison.OrdinalIgnoreCase)
            && _notes.TryGetValue("pt", out var portuguese)
            && !string.IsNullOrWhiteSpace(portuguese))
        {
            text = portuguese.Trim();
            return true;
        }

        return false;
    }

    private static bool TryString(JsonElement root, string name, out string value)
    {
        value = "";
        if (!root.TryGetProperty(name, out var element))
            return false;

        if (element.ValueKind == JsonValueKind.Null)
            return true;

        if (element.ValueKind != JsonValueKind.String)
            return false;

        value = element.GetString() ?? "";
        return true;
    }
}
