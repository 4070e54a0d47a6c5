using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace PrineZo;

/// <summary>
/// Fills a folder for EasyWorship with a run sheet first, then the plan's items
/// in plan order, each numbered so the folder sorts the way the service runs.
/// </summary>
public static class EasyWorshipFolderWriter
{
    /// <summary>
    /// A "00-" prefix sorts ahead of every numbered item, and RemoveOldDecks never deletes it
    /// because it skips the run sheet by name.
    /// </summary>
    public const string RunSheetName = "00-order-of-service";

    /// <summary>
    /// Returns the folder it filled, or an empty string when the root is blank or the plan is null.
    /// A null deck map counts as no decks.
    /// </summary>
    public static string Write(string root, WorshipPlan plan, IReadOnlyDictionary<string, string> deckPaths, IEnumerable<WorshipSong>? songs = null)
    {
        if (string.IsNullOrWhiteSpace(root) || plan == null)
        {
            return string.Empty;
        }

        string name = Safe(WorshipPlaylistDecision.PlaylistName(plan.ServiceDate, plan.ServiceName));
        string folder = Path.Combine(root, name);
        Directory.CreateDirectory(folder);
        // This runs before anything is copied, so only this build's numbered decks are left in the
        // folder.
        RemoveOldDecks(folder);

        // The run sheet leads with the service date and the playlist name.
        var run = new List<string> { plan.ServiceDate.ToString("dddd, MMMM d, yyyy", System.Globalization.CultureInfo.CurrentCulture), WorshipPlaylistDecision.PlaylistName(plan.ServiceDate, plan.ServiceName) };
        var decks = deckPaths ?? new Dictionary<string, string>();
        // Shared across the loop so that CopyDeck can refuse a deck key it has already copied.
        var copied = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // This only moves on when an item adds a line, so the numbers stay consecutive: 01, 02, 03
        // and so on.
        int position = 1;
        foreach (var entry in plan.Items.OrderBy(row => row.SortOrder))
        {
            string kind = WorshipItemKinds.Normalize(entry.Kind);

            // Numbered, so the order holds when the folder is sorted by name.
            string number = position.ToString("00", System.Globalization.CultureInfo.InvariantCulture);

            // A song's title comes from the song list; every other item uses its own trimmed
            // title, which may be empty.
            string title = kind == "song" ? WorshipSongText.Describe(entry, songs) : (entry.Title ?? string.Empty).Trim();

            if (kind == "song")
            {
                // A song is named as described for the screen, followed by its licence number and key.
                run.Add($"{number}. Song — {title} — CCLI {Blank((entry.CcliNumber ?? string.Empty).Trim())} — Key {Blank((entry.SongKey ?? string.Empty).Trim())}");
                position++;

                continue;
            }

            // A video that cannot be copied does not stop here. It falls through to the deck and
            // file checks, and then to the reference note.
            if (kind == "video" && CopyVideo(folder, number, title, entry, out string copiedVideo))
            {
                run.Add($"{number}. Video — {title} — {copiedVideo}");
                position++;

                continue;
            }

            // A "generated" item with an id looks up its own key, for example "generated:4". Every
            // other item looks up its kind.
            if (CopyDeck(folder, number, title, DeckKey(entry, kind), decks, copied, out string fileName))
            {
                run.Add($"{number}. {title} — {fileName}");
                position++;

                continue;
            }

            // A null or empty result falls through to the note line below.
            IReadOnlyList<string> placed = WorshipEasyItemFiles.Place(entry, folder, number);
            if (placed != null && placed.Count > 0)
            {
                run.Add($"{number}. {title} — {string.Join(", ", placed)}");
                position++;

                continue;
            }

            // A placeholder, a blank line, a video we could not copy — say where it was pointed rather than
            // leaving a bare number with nothing after it.
            string note = (entry.Note ?? string.Empty).Trim();
            if (kind == "video" && (entry.Video?.Reference ?? string.Empty).Trim().Length > 0)
            {
                string reference = (entry.Video?.Reference ?? string.Empty).Trim();
                note = note.Length == 0 ? reference : $"{note} — {reference}";
            }

            run.Add(note.Length == 0 ? $"{number}. {title}" : $"{number}. {title} — {note}");
            position++;
        }

        // Each line is passed through SongLyricCards.ForPlaylist, after all lines are built,
        // before they are written to the text file and the PDF.
        for (int j = 0; j < run.Count; j++)
        {
            run[j] = SongLyricCards.ForPlaylist(run[j]);
        }

        // Uses CRLF line endings and ends with one, so the last line is terminated too.
        string sheet = string.Join("\r\n", run) + "\r\n";
        File.WriteAllText(Path.Combine(folder, $"{RunSheetName}.txt"), sheet, System.Text.Encoding.UTF8);

        // The same list as a PDF.
        WriteRunSheetPdf(Path.Combine(folder, $"{RunSheetName}.pdf"), run);

        return folder;
    }

    private static void WriteRunSheetPdf(string path, IReadOnlyList<string> lines)
    {
        // This sets QuestPDF's process-wide license setting on every call, before the document is
        // generated.
        QuestPDF.Settings.License = LicenseType.Professional;

        Document
            .Create(container => container.Page(page =>
            {
                page.Size(PageSizes.Letter);
                page.Margin(48);
                page.DefaultTextStyle(style => style.FontSize(12));
                page.Content().Column(column =>
                {
                    foreach (string line in lines)
                    {
                        column.Item().PaddingBottom(6).Text(line);
                    }
                });
            }))
            .GeneratePdf(path);
    }

    // The folder is rebuilt every time, so a deck, PDF or video that carries a leading position number belongs
    // to an earlier build and goes — otherwise a smaller service would still show earlier items.
    private static void RemoveOldDecks(string folder)
    {
        foreach (string file in Directory.GetFiles(folder))
        {
            string name = Path.GetFileName(file);

            // Only names shaped "NN-…", with two digits and a dash, are taken as numbered output.
            // The run sheet and any other files stay.
            if (name.Length <= 3 || !char.IsDigit(name[0]) || !char.IsDigit(name[1]) || name[2] != '-')
            {
                continue;
            }

            bool isOldPdf = file.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(Path.GetFileNameWithoutExtension(file), RunSheetName, StringComparison.OrdinalIgnoreCase);
            if (!WorshipPowerPoint.IsDeck(file) && !WorshipVideoRules.IsVideoFile(file) && !isOldPdf)
            {
                continue;
            }

            try
            {
                File.Delete(file);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                // A file held open is left alone rather than failing the whole build.
            }
        }
    }

    // A video is copied under its own extension.
    private static bool CopyVideo(string folder, string number, string title, WorshipPlanItem item, out string fileName)
    {
        fileName = string.Empty;

        string source = item.Video?.Reference ?? string.Empty;

        if (!File.Exists(source) || !WorshipVideoRules.IsVideoFile(source))
        {
            return false;
        }

        // Without the source extension the copy would lose its type. For example, "03-Welcome"
        // plus ".mp4" gives "03-Welcome.mp4".
        fileName = $"{number}-{Safe(title)}{Path.GetExtension(source)}";

        try
        {
            File.Copy(source, Path.Combine(folder, fileName), overwrite: true);

            return true;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Cleared so that a failed copy gives back no name.
            fileName = string.Empty;

            return false;
        }
    }

    private static string DeckKey(WorshipPlanItem item, string kind)
        => kind == "generated" && item.GeneratedDeckId > 0
            ? $"generated:{item.GeneratedDeckId.ToString(System.Globalization.CultureInfo.InvariantCulture)}"
            : kind;

    // Copied once per key, so a deck on the plan twice shows once.
    private static bool CopyDeck(string folder, string number, string title, string kind, IReadOnlyDictionary<string, string> decks, HashSet<string> copied, out string fileName)
    {
        fileName = string.Empty;

        if (!decks.TryGetValue(kind, out string? source) || string.IsNullOrWhiteSpace(source) || !File.Exists(source))
        {
            return false;
        }

        bool isDeck = WorshipPowerPoint.IsDeck(source);
        bool isPdf = source.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase);

        if (!isDeck && !isPdf)
        {
            return false;
        }

        // This comes after the file checks, so a key that fails those checks is not marked as
        // copied and can still be tried again.
        if (!copied.Add(kind))
        {
            return false;
        }

        // An untitled item is named after its key, so the file name is never just the number.
        string name = title.Length == 0 ? kind : title;
        fileName = $"{number}-{Safe(name)}{Path.GetExtension(source)}";

        // Unlike CopyVideo, copy errors here are not caught and reach the caller.
        File.Copy(source, Path.Combine(folder, fileName), overwrite: true);

        return true;
    }

    private static string Blank(string value) => value.Length == 0 ? "—" : value;

    private static string Safe(string name) => ProPresenterProFile.SafeFile(name);
}
