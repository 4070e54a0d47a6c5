/*
 * Keeps an in-memory table of capture outcomes keyed by language folder and screen index, and
 * rewrites the whole log file after every change. Seed fills the table with a Failed row for each
 * screen in each language. Record then overwrites the matching row, or appends a new one when no
 * row matches. A single lock guards the table, the file write and Text.
 */
using System.Text;

namespace PrineZo;

/// <summary>
/// Writes a plain-text validation log beside the manual pictures: one line per
/// required screen per language with a saved, kept, skipped, or failed status.
/// </summary>
public sealed class ManualScreenshotCaptureLog
{
    public const string FileName = "capture-log.txt";

    public const string Saved = "saved";
    public const string Kept = "kept";
    public const string Skipped = "skipped";
    public const string Failed = "failed";

    /// <summary>
    /// Seed, Record and Text all take this lock, so concurrent passes cannot interleave list edits
    /// or file writes.
    /// </summary>
    private readonly object _gate = new();
    private readonly List<Row> _rows = new();

    public ManualScreenshotCaptureLog(string path)
    {
        // A null path becomes empty, and Flush then skips writing so the log lives only in memory.
        Path = path ?? "";
    }

    public string Path { get; }

    public static string FilePath(string manualDirectory)
        => System.IO.Path.Combine(manualDirectory, "screenshots", FileName);

    /// <summary>
    /// Starts a fresh log: one line per required screen per language, marked
    /// <see cref="Failed"/> until its pass records it as done.
    /// </summary>
    public void Seed(IReadOnlyList<string> folders, IReadOnlyList<ManualScreenshotEntry> screens)
    {
        lock (_gate)
        {
            // Seeding replaces any earlier rows. With null inputs the file is still rewritten,
            // holding only the header.
            _rows.Clear();
            if (folders == null || screens == null)
            {
                Flush();
                return;
            }

            int total = screens.Count;
            foreach (string code in folders)
            {
                // Codes are normalised the same way Record normalises them, so for example "pt"
                // and "pt-BR" both become "pt-BR" and later records find their row.
                string folder = ManualScreenshotLanguage.FolderFor(code);
                for (int index = 0; index < total; index++)
                {
                    ManualScreenshotEntry screen = screens[index];
                    _rows.Add(new Row(folder, index, total, screen.FileName ?? "", Failed,
                        "The pass stopped before this screen."));
                }
            }

            Flush();
        }
    }

    public void Record(string folder, int index, string fileName, string status, string reason)
    {
        lock (_gate)
        {
            string language = ManualScreenshotLanguage.FolderFor(folder);
            // A blank status counts as failed.
            string state = string.IsNullOrWhiteSpace(status) ? Failed : status.Trim();
            string detail = OneLine(reason);

            for (int i = 0; i < _rows.Count; i++)
            {
                Row row = _rows[i];
                if (row.Index != index || !string.Equals(row.Language, language, StringComparison.Ordinal))
                {
                    continue;
                }

                // A row already saved or kept can only be replaced by another saved, so a later
                // failed or skipped record for that screen is ignored.
                if (row.Status is Saved or Kept && state != Saved)
                {
                    return;
                }

                _rows[i] = new Row(language, index, row.Total,
                    string.IsNullOrWhiteSpace(fileName) ? row.FileName : fileName, state, detail);
                Flush();
                return;
            }

            // A record with no seeded row is appended with a Total of 0, so its step prints
            // without a "/total" part.
            _rows.Add(new Row(language, index, 0, fileName ?? "", state, detail));
            Flush();
        }
    }

    public string Text()
    {
        lock (_gate)
        {
            return Build();
        }
    }

    private void Flush()
    {
        if (string.IsNullOrWhiteSpace(Path))
        {
            return;
        }

        try
        {
            string? folder = System.IO.Path.GetDirectoryName(Path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            // Writes UTF-8 without a byte-order mark and rewrites the full text each time.
            File.WriteAllText(Path, Build(), new UTF8Encoding(false));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            SimpleFileLogger.LogError("Could not write the screenshot capture log.", ex);
        }
    }

    private string Build()
    {
        var sb = new StringBuilder();
        sb.AppendLine("LorleVel capture log");
        sb.AppendLine("One line per screen: language, step, file, status, reason.");
        sb.AppendLine("status is saved, kept, skipped, or failed.");
        sb.AppendLine("kept means Recapture skipped only left an existing picture in place.");
        sb.AppendLine();
        foreach (Row row in _rows)
        {
            // Steps are 1-based, so index 0 with a total of 12 prints "1/12" and an unseeded index
            // 2 prints "3".
            string step = row.Total > 0
                ? $"{(row.Index + 1).ToString(System.Globalization.CultureInfo.InvariantCulture)}/{row.Total.ToString(System.Globalization.CultureInfo.InvariantCulture)}"
                : (row.Index + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
            sb.Append(row.Language);
            sb.Append('\t');
            sb.Append(step);
            sb.Append('\t');
            sb.Append(row.FileName);
            sb.Append('\t');
            sb.Append(row.Status);
            sb.Append('\t');
            sb.AppendLine(row.Reason);
        }

        return sb.ToString();
    }

    private static string OneLine(string reason)
    {
        if (string.IsNullOrWhiteSpace(reason))
        {
            return "";
        }

        // CR and LF become spaces so a reason cannot break its tab-separated row. For example,
        // "a\r\nb" becomes "a  b".
        return reason.Replace("\r", " ", StringComparison.Ordinal)
            .Replace("\n", " ", StringComparison.Ordinal)
            .Trim();
    }

    /// <summary>
    /// Rows are immutable, so Record replaces the list element rather than editing it.
    /// </summary>
    private readonly struct Row
    {
        public Row(string language, int index, int total, string fileName, string status, string reason)
        {
            Language = language;
            Index = index;
            Total = total;
            FileName = fileName;
            Status = status;
            Reason = reason;
        }

        public string Language { get; }

        public int Index { get; }

        public int Total { get; }

        public string FileName { get; }

        public string Status { get; }

        public string Reason { get; }
    }
}
