/*
 * Turns Granola JSON strings into folder ids, note list items, filed notes and transcript text.
 * Each public method parses its own JsonDocument and keeps no state between calls. Paged reads
 * hand back cursor and hasMore through out parameters for the caller to use when fetching the next
 * page. The Text and Bool helpers treat missing or wrongly typed properties as empty or false, so
 * partial payloads still parse. Malformed JSON is not caught, so the exception from
 * JsonDocument.Parse reaches the caller.
 */
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// Pure parsing for Granola API payloads.
/// </summary>
public static class GranolaNotes
{
    /// <summary>Folder ids whose display name matches, plus paging state.</summary>
    public static List<string> MatchingFolders(string json, string folderName, out string cursor, out bool hasMore)
    {
        // The out values are set before any early return, so a skipped or short payload reports an
        // empty cursor and hasMore false.
        cursor = string.Empty;
        hasMore = false;
        List<string> ids = new List<string>();
        // A null or blank folder name matches nothing, so the JSON is never parsed and an empty
        // list comes back.
        string wanted = (folderName ?? string.Empty).Trim();
        if (wanted.Length == 0 || string.IsNullOrWhiteSpace(json))
        {
            return ids;
        }

        using (JsonDocument document = JsonDocument.Parse(json))
        {
            JsonElement root = document.RootElement;
            // Paging fields are read before the folders check, so a page without a folders array
            // still reports cursor and hasMore.
            hasMore = Bool(root, "hasMore");
            cursor = Text(root, "cursor");
            JsonElement folders;
            if (!root.TryGetProperty("folders", out folders) ||
                folders.ValueKind != JsonValueKind.Array)
            {
                return ids;
            }

            foreach (JsonElement folder in folders.EnumerateArray())
            {
                // Both sides are trimmed and compared ordinally, ignoring case. For example, a
                // wanted name of "  Board " matches a folder named "board". Several folders can
                // match, so more than one id may come back.
                if (!string.Equals(
                    Text(folder, "name"),
                    wanted,
                    StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string id = Text(folder, "id");
                // Folders whose id is missing or not a string are skipped even when their name
                // matches.
                if (id.Length > 0)
                {
                    ids.Add(id);
                }
            }
        }

        return ids;
    }

    /// <summary>One page of the notes list, with the paging cursor.</summary>
    public static List<GranolaNoteListItem> ReadList(string json, out string cursor, out bool hasMore)
    {
        cursor = string.Empty;
        hasMore = false;
        List<GranolaNoteListItem> items = new List<GranolaNoteListItem>();
        if (string.IsNullOrWhiteSpace(json))
        {
            return items;
        }

        using (JsonDocument document = JsonDocument.Parse(json))
        {
            JsonElement root = document.RootElement;
            hasMore = Bool(root, "hasMore");
            cursor = Text(root, "cursor");
            JsonElement notes;
            if (!root.TryGetProperty("notes", out notes) ||
                notes.ValueKind != JsonValueKind.Array)
            {
                return items;
            }

            foreach (JsonElement note in notes.EnumerateArray())
            {
                string id = Text(note, "id");
                // Only notes without a string id are dropped. Other missing fields become empty
                // strings, so list items can be partial.
                if (id.Length == 0)
                {
                    continue;
                }

                string owner = string.Empty;
                JsonElement author;
                if (note.TryGetProperty("owner", out author) &&
                    author.ValueKind == JsonValueKind.Object)
                {
                    owner = Text(author, "name");
                }

                // CreatedLocal is DateTime.MinValue when created_at is absent or does not parse.
                items.Add(new GranolaNoteListItem
                {
                    Id = id,
                    Title = Text(note, "title"),
                    CreatedLocal = Local(Text(note, "created_at")),
                    Owner = owner
                });
            }
        }

        return items;
    }

    /// <summary>One note ready to file, or null when the payload holds none.</summary>
    public static GranolaFiledNote ReadNote(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return null;
        }

        using (JsonDocument document = JsonDocument.Parse(json))
        {
            JsonElement root = document.RootElement;
            string id = Text(root, "id");
            if (id.Length == 0)
            {
                return null;
            }

            string title = Text(root, "title");
            // The meeting name starts as the note title and is replaced only by a non-empty
            // calendar event title.
            string meeting = title;
            DateTime when = Local(Text(root, "created_at"));

            JsonElement calendar;
            if (root.TryGetProperty("calendar_event", out calendar) &&
                calendar.ValueKind == JsonValueKind.Object)
            {
                string eventTitle = Text(calendar, "event_title");
                if (eventTitle.Length > 0)
                {
                    meeting = eventTitle;
                }

                // A calendar start time overrides created_at only when it parses. Otherwise when
                // keeps the created_at value.
                DateTime start = Local(Text(calendar, "scheduled_start_time"));
                if (start != DateTime.MinValue)
                {
                    when = start;
                }
            }

            // When neither timestamp parsed, today's local date is used, so DocumentDate is never
            // MinValue.
            if (when == DateTime.MinValue)
            {
                when = DateTime.Today;
            }

            string markdown = Text(root, "summary_markdown");
            // The markdown summary wins. The plain text summary is used only when markdown is
            // missing or empty.
            string summary = markdown.Length > 0
                ? markdown
                : Text(root, "summary_text");

            string author = string.Empty;
            JsonElement owner;
            if (root.TryGetProperty("owner", out owner) &&
                owner.ValueKind == JsonValueKind.Object)
            {
                author = Text(owner, "name");
            }

            // Title falls back to the meeting name. That name can itself be empty when neither a
            // title nor an event title was sent.
            return new GranolaFiledNote
            {
                Id = id,
                WebUrl = Text(root, "web_url"),
                Title = title.Length > 0 ? title : meeting,
                MeetingName = meeting,
                DocumentDate = when.Date,
                Summary = summary,
                Attendees = AttendeeLine(root),
                Author = author,
                Transcript = TranscriptText(root)
            };
        }
    }

    /// <summary>One fetched transcript page — the lines, plus the cursor and
    /// whether more pages remained. Two shapes arrive here: a bare array with
    /// no cursor and no more, or an object with all three.</summary>
    public static string ReadTranscriptPage(string json, out string cursor, out bool hasMore)
    {
        cursor = string.Empty;
        hasMore = false;
        if (string.IsNullOrWhiteSpace(json))
        {
            return string.Empty;
        }

        using (JsonDocument document = JsonDocument.Parse(json))
        {
            JsonElement root = document.RootElement;
            // A bare top-level array is taken as the lines themselves, and cursor and hasMore keep
            // their empty defaults.
            if (root.ValueKind == JsonValueKind.Array)
            {
                return Lines(root);
            }

            hasMore = Bool(root, "hasMore");
            cursor = Text(root, "cursor");

            JsonElement lines;
            if (root.TryGetProperty("transcript", out lines) &&
                lines.ValueKind == JsonValueKind.Array)
            {
                return Lines(lines);
            }
            return string.Empty;
        }
    }

    /// <summary>Names of people on the calendar event, comma separated.</summary>
    private static string AttendeeLine(JsonElement root)
    {
        // Top-level attendees come first. Calendar invitees are read only when that list yields no
        // names, so the two lists are never merged.
        List<string> names = new List<string>();
        AddPeople(root, "attendees", names);

        JsonElement calendar;
        if (names.Count == 0 && root.TryGetProperty("calendar_event", out calendar) &&
            calendar.ValueKind == JsonValueKind.Object)
        {
            AddPeople(calendar, "invitees", names);
        }

        return string.Join(", ", names);
    }

    private static void AddPeople(JsonElement parent, string property, List<string> names)
    {
        JsonElement people;
        if (!parent.TryGetProperty(property, out people) ||
            people.ValueKind != JsonValueKind.Array)
        {
            return;
        }

        foreach (JsonElement person in people.EnumerateArray())
        {
            // A person without a name is listed by email. Duplicates are skipped ignoring case and
            // the first spelling is kept, so "Ann" followed by "ANN" yields just "Ann".
            string name = Text(person, "name");
            if (name.Length == 0)
            {
                name = Text(person, "email");
            }

            if (name.Length > 0 && !names.Contains(name, StringComparer.OrdinalIgnoreCase))
            {
                names.Add(name);
            }
        }
    }

    /// <summary>Full transcript as plain lines, each attributed when known.</summary>
    private static string TranscriptText(JsonElement root)
    {
        JsonElement lines;
        if (!root.TryGetProperty("transcript", out lines) ||
            lines.ValueKind != JsonValueKind.Array)
        {
            return string.Empty;
        }

        return Lines(lines);
    }

    private static string Lines(JsonElement items)
    {
        StringBuilder built = new StringBuilder();
        // Lines with empty text are skipped, and a line break goes only between kept lines, with
        // none before the first or after the last. For example, entries with text "Hi" from
        // speaker "Ann", empty text, and "Bye" with no speaker give "Ann: Hi", a newline, then
        // "Bye".
        foreach (JsonElement line in items.EnumerateArray())
        {
            string text = Text(line, "text");
            if (text.Length == 0)
            {
                continue;
            }

            string speaker = Speaker(line);
            if (built.Length > 0)
            {
                built.AppendLine();
            }

            if (speaker.Length > 0)
            {
                built.Append(speaker);
                built.Append(": ");
            }

            built.Append(text);
        }

        return built.ToString();
    }

    /// <summary>How a transcript line is credited: a name or diarization label
    /// first, then the audio source, then the attribution.</summary>
    private static string Speaker(JsonElement item)
    {
        // A line with no speaker object, or one that is not an object, is written without any
        // prefix.
        JsonElement speaker;
        if (!item.TryGetProperty("speaker", out speaker) ||
            speaker.ValueKind != JsonValueKind.Object)
        {
            return string.Empty;
        }

        string name = Text(speaker, "name");
        if (name.Length > 0)
        {
            return name;
        }

        string diarization = Text(speaker, "diarization_label");
        if (diarization.Length > 0)
        {
            return diarization;
        }

        string source = Text(speaker, "source");
        // A source of "microphone" or "speaker" maps to the two labels from Strings.Get, and it
        // takes precedence over any attribution value.
        if (source.Equals("microphone", StringComparison.OrdinalIgnoreCase))
        {
            return Strings.Get("ClerkGranola_SpeakerMe");
        }
        if (source.Equals("speaker", StringComparison.OrdinalIgnoreCase))
        {
            return Strings.Get("ClerkGranola_SpeakerThem");
        }

        string attribution = Text(speaker, "attribution");
        if (attribution.Equals("me", StringComparison.OrdinalIgnoreCase))
        {
            return Strings.Get("ClerkGranola_SpeakerMe");
        }
        if (attribution.Equals("them", StringComparison.OrdinalIgnoreCase))
        {
            return Strings.Get("ClerkGranola_SpeakerThem");
        }
        // Any other attribution text is returned unchanged, and it is empty when attribution is
        // absent, leaving the line unprefixed.
        return attribution;
    }

    /// <summary>Granola sends UTC instants; churches think in local time.</summary>
    private static DateTime Local(string raw)
    {
        if (raw.Length == 0)
        {
            return DateTime.MinValue;
        }

        DateTimeOffset parsed;
        // RoundtripKind honours an offset or Z in the string, and LocalDateTime converts that
        // instant to this machine's time zone. Empty or unparseable input gives DateTime.MinValue,
        // which callers treat as no date.
        if (DateTimeOffset.TryParse(raw, CultureInfo.InvariantCulture,
            DateTimeStyles.RoundtripKind, out parsed))
        {
            return parsed.LocalDateTime;
        }

        return DateTime.MinValue;
    }

    private static string Text(JsonElement element, string name)
    {
        JsonElement value;
        if (!element.TryGetProperty(name, out value) ||
            value.ValueKind != JsonValueKind.String)
        {
            return string.Empty;
        }

        // Numbers, nulls and other non-string kinds count as missing, and string values come back
        // trimmed.
        return (value.GetString() ?? string.Empty).Trim();
    }

    private static bool Bool(JsonElement element, string name)
    {
        JsonElement value;
        // Only a JSON true literal counts. The string "true", a missing property or any other kind
        // gives false.
        return element.TryGetProperty(name, out value) &&
            value.ValueKind == JsonValueKind.True;
    }
}
