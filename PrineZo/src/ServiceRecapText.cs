/*
 * Holds the text rules for sermon recaps: picking a transcript source, cutting a WebVTT transcript
 * to the sermon window, building the model prompt, parsing the reply, and writing editor, notes
 * and website forms. A transcript flows from SliceTranscript into BuildPrompt. The reply goes
 * through TryParseRecap into a ServiceRecapBody, and FormatEditor turns that body into labeled
 * text that TryParseRecap can read back through its labeled fallback. Clock helpers convert
 * between seconds and m:ss or h:mm:ss. The Mux helpers build caption requests, find a ready text
 * track and form stream and player URLs.
 */
#pragma warning disable CS1591

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace PrineZo;

/// <summary>Plain body shared by drafts, websites, and JSON parse.</summary>
public sealed class ServiceRecapBody
{
    public string Title { get; set; } = string.Empty;
    public List<string> Points { get; set; } = new();
    public List<string> Scripture { get; set; } = new();
    public List<string> Questions { get; set; } = new();
    /// <summary>
    /// The English fields stay empty unless the reply carried an english object or the labeled text
    /// had English sections.
    /// </summary>
    public string EnglishTitle { get; set; } = string.Empty;
    public List<string> EnglishPoints { get; set; } = new();
    public List<string> EnglishScripture { get; set; } = new();
    public List<string> EnglishQuestions { get; set; } = new();
}

/// <summary>Pure transcript, draft, prompt, and sermon-times rules.</summary>
public static class ServiceRecapText
{
    /// <summary>Truthful caption note; fixed English regardless of UI language.</summary>
    public const string CaptionNote = "Captions aren't available in this language.";

    /// <summary>Pick Auto, Mux, Whisper, backup, or need-key from settings and caption state.</summary>
    public static string ChooseTranscriptSource(ServiceRecapSettings settings, bool muxReady,
        bool muxFailed)
    {
        // A null settings object is replaced by defaults. Explicit choices win first: pc forces
        // local Whisper, and key skips Mux captions. Otherwise Mux is used only when its captions
        // are ready, have not failed and are marked available, and the configured backup decides
        // the rest.
        settings ??= ServiceRecapSettings.CreateDefault();
        if (string.Equals(settings.TranscriptionSource, "pc", StringComparison.OrdinalIgnoreCase))
        {
            return "whisper";
        }
        if (string.Equals(settings.TranscriptionSource, "key", StringComparison.OrdinalIgnoreCase))
        {
            return BackupOrNeedKey(settings);
        }
        if (muxReady && !muxFailed && settings.CaptionsAvailable)
        {
            return "mux";
        }
        if (settings.BackupTranscription.Equals("off", StringComparison.OrdinalIgnoreCase))
        {
            return "none";
        }
        return BackupOrNeedKey(settings);
    }

    public static bool BackupNeedsKey(string backup)
    {
        string b = (backup ?? string.Empty).Trim().ToLowerInvariant();
        // Only these three backup providers need an API key; whisper and anything else do not.
        return b == "openai" || b == "deepgram" || b == "assembly";
    }

    /// <summary>Whole transcript; VTT sermon bounds.</summary>
    public static string SliceTranscript(string transcript, bool sermonOnly, int startSeconds,
        int stopSeconds)
    {
        // Without sermonOnly the whole transcript comes back as plain text. With it, the window
        // must be valid and the text must contain cue arrows, otherwise the result is empty.
        string raw = transcript ?? string.Empty;
        if (!sermonOnly)
        {
            return PlainFromVtt(raw);
        }
        if (startSeconds < 0 || stopSeconds <= startSeconds)
        {
            return string.Empty;
        }
        if (!raw.Contains("-->", StringComparison.Ordinal))
        {
            return string.Empty;
        }
        List<string> lines = new List<string>();
        // Cues are blank-line separated blocks once CRLF is normalized; blocks without a timing
        // line, such as the WEBVTT header, are skipped.
        foreach (string block in Regex.Split(raw.Replace("\r\n", "\n"), "\n\n+"))
        {
            Match m = CueTime.Match(block);
            if (!m.Success)
            {
                continue;
            }
            // The millisecond groups 4 and 8 are ignored, so times are whole seconds.
            int start = Clock(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value);
            int stop = Clock(m.Groups[5].Value, m.Groups[6].Value, m.Groups[7].Value);
            // A cue is kept when it overlaps the window at all. For window 600 to 900, a cue from
            // 00:09:58.000 to 00:10:02.000 gives 598 to 602 and is kept because 602 is not below
            // 600.
            if (stop < startSeconds || start > stopSeconds)
            {
                continue;
            }
            // Removing the timing text leaves the cue words. Kept cues are joined with single
            // spaces, and line breaks inside a cue are kept.
            string body = CueTime.Replace(block, string.Empty).Trim();
            if (body.Length > 0 && !body.Equals("WEBVTT", StringComparison.OrdinalIgnoreCase))
            {
                lines.Add(body);
            }
        }
        return string.Join(" ", lines).Trim();
    }

    public static string BuildPrompt(string transcript, string language, bool includeEnglish)
    {
        // The English copy is requested only when asked for and the normalized language is not en,
        // so an English recap never gets a duplicate.
        string lang = ServiceRecapLanguage.PromptName(language);
        StringBuilder sb = new StringBuilder();
        sb.Append("Write a sermon recap as JSON. Use only ");
        sb.Append(lang);
        sb.Append(". Include a title, 3 to 5 main points, the scripture references, and 3 to 5 ");
        sb.Append("discussion questions. ");
        if (includeEnglish && !string.Equals(ServiceRecapLanguage.Normalize(language), "en",
                StringComparison.Ordinal))
        {
            sb.Append("Also include an English copy under the key english, with the same four ");
            sb.Append("fields. ");
        }
        sb.Append("Keys are title, points, scripture, and questions. ");
        sb.Append("points, scripture, and questions are arrays of strings. ");
        // The transcript goes last, after a blank line, so the instructions stay separate from it.
        sb.Append("Do not add a preamble.\n\nTranscript:\n");
        sb.Append(transcript ?? string.Empty);
        return sb.ToString();
    }

    public static bool TryParseRecap(string raw, out ServiceRecapBody body)
    {
        body = new ServiceRecapBody();
        string text = (raw ?? string.Empty).Trim();
        if (text.Length == 0)
        {
            return false;
        }
        // The JSON is cut from the first opening brace to the last closing brace, so prose or code
        // fences around the object are ignored.
        int open = text.IndexOf('{');
        int close = text.LastIndexOf('}');
        if (open >= 0 && close > open)
        {
            try
            {
                using JsonDocument doc = JsonDocument.Parse(text.Substring(open, close - open + 1));
                ReadJson(doc.RootElement, body, false);
                if (doc.RootElement.TryGetProperty("english", out JsonElement english)
                    && english.ValueKind == JsonValueKind.Object)
                {
                    ServiceRecapBody extra = new ServiceRecapBody();
                    ReadJson(english, extra, true);
                    body.EnglishTitle = extra.Title;
                    body.EnglishPoints = extra.Points;
                    body.EnglishScripture = extra.Scripture;
                    body.EnglishQuestions = extra.Questions;
                }
                // Success needs a title or at least one point. A well-formed reply with neither
                // returns false without trying the labeled parse.
                return body.Title.Length > 0 || body.Points.Count > 0;
            }
            catch (JsonException)
            {
                // A broken JSON object resets the partly filled body before falling back to
                // reading the editor's labeled format.
                body = new ServiceRecapBody();
            }
        }
        return ReadLabeled(text, body);
    }

    /// <summary>
    /// Writes the labeled layout that ReadLabeled reads back: a Title line, then each section
    /// header followed by dash items. The English block is written only when some English field has
    /// content.
    /// </summary>
    public static string FormatEditor(ServiceRecapBody body)
    {
        if (body == null)
        {
            body = new ServiceRecapBody();
        }
        List<string> lines = new List<string>();
        lines.Add("Title: " + body.Title);
        lines.Add("Main points:");
        foreach (string p in body.Points)
        {
            lines.Add("- " + p);
        }
        lines.Add("Scripture:");
        foreach (string s in body.Scripture)
        {
            lines.Add("- " + s);
        }
        lines.Add("Discussion questions:");
        foreach (string q in body.Questions)
        {
            lines.Add("- " + q);
        }
        if (body.EnglishTitle.Length > 0 || body.EnglishPoints.Count > 0
            || body.EnglishScripture.Count > 0 || body.EnglishQuestions.Count > 0)
        {
            lines.Add("English title: " + body.EnglishTitle);
            lines.Add("English points:");
            foreach (string p in body.EnglishPoints)
            {
                lines.Add("- " + p);
            }
            lines.Add("English scripture:");
            foreach (string s in body.EnglishScripture)
            {
                lines.Add("- " + s);
            }
            lines.Add("English questions:");
            foreach (string q in body.EnglishQuestions)
            {
                lines.Add("- " + q);
            }
        }
        return string.Join("\n", lines);
    }

    /// <summary>
    /// Builds the notes text with CRLF line ends and a trailing CRLF, with scripture joined by
    /// semicolons and points numbered from 1. Questions and English fields are left out.
    /// </summary>
    public static string SermonNotesText(ServiceRecapBody body, string serviceDate)
    {
        if (body == null)
        {
            body = new ServiceRecapBody();
        }
        List<string> lines = new List<string>();
        lines.Add("Sermon Title: " + body.Title);
        lines.Add("Service Date: " + (serviceDate ?? string.Empty).Trim());
        lines.Add("Scripture Reference(s): " + string.Join("; ", body.Scripture));
        for (int i = 0; i < body.Points.Count; i++)
        {
            lines.Add("Major Bullet Point " + (i + 1) + ": " + body.Points[i]);
        }
        return string.Join("\r\n", lines) + "\r\n";
    }

    public static string StatusAfterDraft(bool autoPublish)
    {
        // The published value returned here is the one WebsiteFields checks when setting its
        // published flag.
        return autoPublish ? "published" : "draft";
    }

    public static bool MayApprove(string roleName, bool isAdmin)
    {
        // The admin flag alone is enough; otherwise the trimmed role must be Staff or Admin,
        // ignoring case.
        if (isAdmin)
        {
            return true;
        }
        string r = (roleName ?? string.Empty).Trim();
        return r.Equals("Staff", StringComparison.OrdinalIgnoreCase)
            || r.Equals("Admin", StringComparison.OrdinalIgnoreCase);
    }

    public static Dictionary<string, string> WebsiteFields(ServiceRecapRecord record)
    {
        if (record == null)
        {
            record = new ServiceRecapRecord();
        }
        Dictionary<string, string> row =
            new Dictionary<string, string>(StringComparer.Ordinal);
        // Every value is a string: nulls become empty, lists become JSON arrays such as ["a","b"],
        // and booleans become 1 or 0. The title fills both sermon_title and service_recap_title.
        row["service_id"] = record.ServiceId ?? string.Empty;
        row["sermon_title"] = record.Title ?? string.Empty;
        row["sermon_date"] = record.ServiceDate ?? string.Empty;
        row["mux_playback_id"] = record.PlaybackId ?? string.Empty;
        row["service_recap_title"] = record.Title ?? string.Empty;
        row["service_recap_points"] = JsonSerializer.Serialize(record.Points ?? new List<string>());
        row["service_recap_scripture"] = JsonSerializer.Serialize(
            record.Scripture ?? new List<string>());
        row["service_recap_questions"] = JsonSerializer.Serialize(
            record.Questions ?? new List<string>());
        row["service_recap_english_title"] = record.EnglishTitle ?? string.Empty;
        row["service_recap_english_points"] = JsonSerializer.Serialize(
            record.EnglishPoints ?? new List<string>());
        row["service_recap_english_scripture"] = JsonSerializer.Serialize(
            record.EnglishScripture ?? new List<string>());
        row["service_recap_english_questions"] = JsonSerializer.Serialize(
            record.EnglishQuestions ?? new List<string>());
        row["sermon_notes_text"] = record.NotesText ?? string.Empty;
        row["service_recap_vtt"] = record.CaptionsVtt ?? string.Empty;
        row["service_recap_published"] = string.Equals(record.Status, "published",
            StringComparison.OrdinalIgnoreCase) ? "1" : "0";
        row["service_recap_captions"] = record.ShowCaptions ? "1" : "0";
        return row;
    }

    /// <summary>Parse m:ss or h:mm:ss; invalid becomes -1.</summary>
    public static int ParseClock(string text)
    {
        string t = (text ?? string.Empty).Trim();
        if (t.Length == 0)
        {
            return -1;
        }
        // Accepts two or three colon parts: "5:07" gives 307 and "1:05:30" gives 3930.
        // NumberStyles.None rejects signs and spaces, minutes and seconds must be at most 59, and
        // hours have no upper bound.
        string[] parts = t.Split(':');
        if (parts.Length < 2 || parts.Length > 3)
        {
            return -1;
        }
        if (!int.TryParse(parts[parts.Length - 1], NumberStyles.None,
                CultureInfo.InvariantCulture, out int sec))
        {
            return -1;
        }
        if (!int.TryParse(parts[parts.Length - 2], NumberStyles.None,
                CultureInfo.InvariantCulture, out int min))
        {
            return -1;
        }
        int hr = 0;
        if (parts.Length == 3 && !int.TryParse(parts[0], NumberStyles.None,
                CultureInfo.InvariantCulture, out hr))
        {
            return -1;
        }
        if (sec < 0 || min < 0 || hr < 0 || sec > 59 || min > 59)
        {
            return -1;
        }
        return hr * 3600 + min * 60 + sec;
    }

    public static string FormatClock(int seconds)
    {
        if (seconds < 0)
        {
            return string.Empty;
        }
        // Hours appear only when non-zero: 3930 gives "1:05:30" and 125 gives "2:05". Negative
        // input gives an empty string.
        int h = seconds / 3600;
        int m = (seconds % 3600) / 60;
        int s = seconds % 60;
        if (h > 0)
        {
            return h.ToString(CultureInfo.InvariantCulture) + ":"
                + m.ToString("00", CultureInfo.InvariantCulture) + ":"
                + s.ToString("00", CultureInfo.InvariantCulture);
        }
        return m.ToString(CultureInfo.InvariantCulture) + ":"
            + s.ToString("00", CultureInfo.InvariantCulture);
    }

    /// <summary>Newest PDF by Unix timestamp; tie keeps the last seen.</summary>
    public static string NewestPdf(IEnumerable<(string Name, long Unix)> files)
    {
        string best = string.Empty;
        // Starting at the lowest long lets any PDF win, and >= makes a later file with an equal
        // timestamp replace the earlier one. Names not ending in .pdf, ignoring case, are skipped.
        long bestAt = long.MinValue;
        if (files == null)
        {
            return best;
        }
        foreach ((string name, long at) in files)
        {
            if (string.IsNullOrWhiteSpace(name) || !name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            if (at >= bestAt)
            {
                bestAt = at;
                best = name;
            }
        }
        return best;
    }

    /// <summary>Mux JSON for a supported caption language; empty when unsupported.</summary>
    public static string CaptionTrackJson(string muxLanguageCode)
    {
        // Only six codes produce a body. The code is trimmed and lowercased, and its uppercase
        // form (ES for es) becomes the track name.
        string code = (muxLanguageCode ?? string.Empty).Trim().ToLowerInvariant();
        if (code != "en" && code != "es" && code != "pt" && code != "it" && code != "de" && code != "fr")
        {
            return string.Empty;
        }
        return JsonSerializer.Serialize(new
        {
            type = "text",
            text_type = "subtitles",
            language_code = code,
            name = code.ToUpperInvariant(),
            closed_captions = true,
            generated_subtitles = new[]
            {
                new
                {
                    language_code = code,
                    name = code.ToUpperInvariant()
                }
            }
        });
    }

    /// <summary>Find a ready text track id on an asset; tolerates the Mux data wrapper.</summary>
    public static bool ReadCaptionTrack(string assetJson, out string trackId, out bool failed)
    {
        trackId = string.Empty;
        failed = false;
        if (string.IsNullOrWhiteSpace(assetJson))
        {
            return false;
        }
        try
        {
            using JsonDocument doc = JsonDocument.Parse(assetJson);
            JsonElement root = doc.RootElement;
            // A response wrapped in data is unwrapped; a bare asset object is read as it is.
            if (root.TryGetProperty("data", out JsonElement wrapped))
            {
                root = wrapped;
            }
            if (!root.TryGetProperty("tracks", out JsonElement tracks) || tracks.ValueKind != JsonValueKind.Array)
            {
                return false;
            }
            foreach (JsonElement item in tracks.EnumerateArray())
            {
                string type = item.TryGetProperty("type", out JsonElement typeEl)
                    ? typeEl.GetString() ?? string.Empty : string.Empty;
                if (!type.Equals("text", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string status = item.TryGetProperty("status", out JsonElement statusEl)
                    ? statusEl.GetString() ?? string.Empty : string.Empty;
                // The first text track that is ready or completed returns its id. Errored or
                // failed text tracks only set failed and the loop goes on, so a later ready track
                // still returns true with failed also true.
                if (status.Equals("ready", StringComparison.OrdinalIgnoreCase)
                    || status.Equals("completed", StringComparison.OrdinalIgnoreCase))
                {
                    trackId = item.TryGetProperty("id", out JsonElement idEl)
                        ? idEl.GetString() ?? string.Empty : string.Empty;
                    return trackId.Length > 0;
                }
                if (status.Equals("errored", StringComparison.OrdinalIgnoreCase)
                    || status.Equals("failed", StringComparison.OrdinalIgnoreCase))
                {
                    failed = true;
                }
            }
        }
        catch (JsonException)
        {
        }
        // Malformed JSON, a missing tracks array or no ready text track all end here with false.
        return false;
    }

    public static string TranscriptUrl(string playbackId, string trackId, string extension)
    {
        string p = (playbackId ?? string.Empty).Trim();
        string t = (trackId ?? string.Empty).Trim();
        // Any extension other than vtt, ignoring case, becomes txt; for example playback abc,
        // track t1 and vtt give a stream path ending in abc/text/t1.vtt.
        string ext = extension.Equals("vtt", StringComparison.OrdinalIgnoreCase) ? "vtt" : "txt";
        if (p.Length == 0 || t.Length == 0)
        {
            return string.Empty;
        }
        return "https://stream.mux.com/" + p + "/text/" + t + "." + ext;
    }

    public static string PlayerUrl(string playbackId, bool hideCaptions)
    {
        string p = (playbackId ?? string.Empty).Trim();
        if (p.Length == 0)
        {
            return string.Empty;
        }
        // A value already containing :// is used as a full URL, and a bare id becomes a player
        // URL. The hide flag is appended once, after ? or & depending on whether a query already
        // exists.
        string url = p.Contains("://", StringComparison.Ordinal)
            ? p
            : "https://player.mux.com/" + p;
        if (!hideCaptions || url.Contains("default-hidden-captions", StringComparison.Ordinal))
        {
            return url;
        }
        return url + (url.Contains('?', StringComparison.Ordinal) ? "&" : "?")
            + "default-hidden-captions";
    }

    private static string BackupOrNeedKey(ServiceRecapSettings settings)
    {
        // A null backup counts as off. whisper needs no key. A key-based provider returns its own
        // name only when a key is set, else need-key, and anything else gives none.
        string backup = (settings.BackupTranscription ?? "off").Trim().ToLowerInvariant();
        if (backup == "whisper")
        {
            return "whisper";
        }
        if (!BackupNeedsKey(backup))
        {
            return "none";
        }
        return string.IsNullOrWhiteSpace(settings.BackupApiKey) ? "need-key" : backup;
    }

    private static string PlainFromVtt(string raw)
    {
        // Text without cue arrows is treated as already plain and only trimmed.
        if (!raw.Contains("-->", StringComparison.Ordinal))
        {
            return raw.Trim();
        }
        // Reuse slice with a very wide window to strip cue timing lines.
        return SliceTranscript(raw, true, 0, 536870911);
    }

    private static int Clock(string hours, string minutes, string seconds)
    {
        // The inputs come from the cue pattern's two-digit groups, so the digit parsing is given
        // only digits.
        return int.Parse(hours, CultureInfo.InvariantCulture) * 3600
            + int.Parse(minutes, CultureInfo.InvariantCulture) * 60
            + int.Parse(seconds, CultureInfo.InvariantCulture);
    }

    private static void ReadJson(JsonElement element, ServiceRecapBody body, bool english)
    {
        // Missing or wrongly typed fields become empty values, and each list holds at most five
        // items.
        body.Title = TextProp(element, "title");
        body.Points = ListProp(element, "points");
        body.Scripture = ListProp(element, "scripture");
        body.Questions = ListProp(element, "questions");
    }

    private static string TextProp(JsonElement element, string name)
    {
        if (!element.TryGetProperty(name, out JsonElement value))
        {
            return string.Empty;
        }
        if (value.ValueKind != JsonValueKind.String)
        {
            return string.Empty;
        }
        return (value.GetString() ?? string.Empty).Trim();
    }

    private static List<string> ListProp(JsonElement element, string name)
    {
        List<string> items = new List<string>();
        if (!element.TryGetProperty(name, out JsonElement value) || value.ValueKind != JsonValueKind.Array)
        {
            return items;
        }
        foreach (JsonElement one in value.EnumerateArray())
        {
            // Non-string entries and blank strings are dropped, and reading stops once five items
            // are kept.
            string line = one.ValueKind == JsonValueKind.String ? (one.GetString() ?? string.Empty) : string.Empty;
            line = line.Trim();
            if (line.Length > 0)
            {
                items.Add(line);
            }
            if (items.Count == 5)
            {
                break;
            }
        }
        return items;
    }

    private static bool ReadLabeled(string text, ServiceRecapBody body)
    {
        string section = string.Empty;
        string[] lines = text.Replace("\r\n", "\n").Split('\n');
        foreach (string rawLine in lines)
        {
            string line = rawLine.Trim();
            if (line.Length == 0)
            {
                continue;
            }
            // Title lines and section headers match ignoring case, and a title line ends any open
            // section.
            if (Starts(line, "Title:", out string title))
            {
                body.Title = title;
                section = string.Empty;
                continue;
            }
            if (Starts(line, "English title:", out string etitle))
            {
                body.EnglishTitle = etitle;
                section = string.Empty;
                continue;
            }
            if (line.Equals("Main points:", StringComparison.OrdinalIgnoreCase))
            {
                section = "points";
                continue;
            }
            if (line.Equals("Scripture:", StringComparison.OrdinalIgnoreCase))
            {
                section = "scripture";
                continue;
            }
            if (line.Equals("Discussion questions:", StringComparison.OrdinalIgnoreCase))
            {
                section = "questions";
                continue;
            }
            if (line.Equals("English points:", StringComparison.OrdinalIgnoreCase))
            {
                section = "english";
                continue;
            }
            if (line.Equals("English scripture:", StringComparison.OrdinalIgnoreCase))
            {
                section = "english-scripture";
                continue;
            }
            if (line.Equals("English questions:", StringComparison.OrdinalIgnoreCase))
            {
                section = "english-questions";
                continue;
            }
            // Outside a header only dash items count, and other lines are ignored. Items before
            // any section header fall into Points through the default branch.
            if (!line.StartsWith("-", StringComparison.Ordinal))
            {
                continue;
            }
            string item = line.TrimStart('-').Trim();
            if (item.Length == 0)
            {
                continue;
            }
            List<string> target = section switch
            {
                "scripture" => body.Scripture,
                "questions" => body.Questions,
                "english" => body.EnglishPoints,
                "english-scripture" => body.EnglishScripture,
                "english-questions" => body.EnglishQuestions,
                _ => body.Points
            };
            // Each list keeps its first five items and ignores later ones, the same cap ListProp
            // applies.
            if (target.Count < 5)
            {
                target.Add(item);
            }
        }
        // Success uses the same rule as the JSON path: a title or at least one point.
        return body.Title.Length > 0 || body.Points.Count > 0;
    }

    private static bool Starts(string line, string label, out string value)
    {
        // A case-insensitive prefix test; the rest of the line after the label is trimmed and
        // returned.
        if (line.StartsWith(label, StringComparison.OrdinalIgnoreCase))
        {
            value = line.Substring(label.Length).Trim();
            return true;
        }
        value = string.Empty;
        return false;
    }

    /// <summary>
    /// Matches hh:mm:ss, then a dot or comma and three digits, on both sides of the arrow. Groups 1
    /// to 3 and 5 to 7 hold the start and stop hours, minutes and seconds. Cue times written
    /// without an hour field do not match.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex CueTime =
        new System.Text.RegularExpressions.Regex(
            @"(\d{2}):(\d{2}):(\d{2})[.,](\d{3})\s*-->\s*(\d{2}):(\d{2}):(\d{2})[.,](\d{3})",
            System.Text.RegularExpressions.RegexOptions.Compiled);
}
