using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// One dropped library file, with a media id whenever Worship Builder put
/// one on the clipboard.  The id lets a plan row point at the exact library
/// row; the path is the fallback for drags from File Explorer or any source
/// without a PRINEZO format behind it.
/// </summary>
public readonly record struct WorshipDroppedFile(int MediaId, string Path);

/// <summary>
/// How the two ends of a PRINEZO media drag give and take the file: the
/// PRINEZO format, the media ids, and the file's own path.
/// A drag that only carries File Explorer's drop list still moves the
/// file - it is just saved under the file's name.
/// </summary>
public static class WorshipMediaDrag
{
    public const string Format = "LorleVel.WorshipMedia";

    /// <summary>
    /// Everything a dragged library row can answer with.  <see cref="Format"/>
    /// holds one row per line: the media id, a tab, then the library file's
    /// own path (empty for a row without one, like a lyric slide).
    /// <see cref="DataFormats.FileDrop"/> is set from the paths of rows whose
    /// file exists, so File Explorer and other programs can take the drop.
    /// </summary>
    public static void Put(DataObject data, IReadOnlyList<WorshipDroppedFile> rows)
    {
        if (data is null || rows is null || rows.Count == 0)
        {
            return;
        }

        string encoded = Encode(rows);
        if (encoded.Length > 0)
        {
            data.SetData(Format, true, encoded);
        }

        StringCollection paths = [];
        foreach (WorshipDroppedFile row in rows)
        {
            if (row.Path.Length > 0 && File.Exists(row.Path))
            {
                paths.Add(row.Path);
            }
        }

        if (paths.Count > 0)
        {
            data.SetFileDropList(paths);
        }
    }

    /// <summary>
    /// The dragged rows in drop order, or an empty list when the data object
    /// carries no files at all - the caller treats that as nothing to attach.
    /// </summary>
    public static List<WorshipDroppedFile> Read(IDataObject? data)
    {
        if (data is null)
        {
            return [];
        }

        string? encoded = Present(data, Format)
            ? data.GetData(Format) as string : null;
        int[]? ids = Present(data, "LorleVel.MediaItemIds")
            ? data.GetData("LorleVel.MediaItemIds") as int[] : null;
        string[]? paths = Present(data, DataFormats.FileDrop)
            ? data.GetData(DataFormats.FileDrop) as string[] : null;
        return Combine(encoded, ids, paths);
    }

    /// <summary>
    /// True for a drag a PRINEZO list can use as a file - the PRINEZO format,
    /// the legacy id format, or File Explorer's drop list.
    /// </summary>
    public static bool IsFileDrag(IDataObject? data)
    {
        return data is not null
            && (Present(data, Format)
                || Present(data, DataFormats.FileDrop)
                || Present(data, "LorleVel.MediaItemIds"));
    }

    public static string Encode(IReadOnlyList<WorshipDroppedFile> rows)
    {
        if (rows is null || rows.Count == 0)
        {
            return string.Empty;
        }

        StringBuilder builder = new();
        foreach (WorshipDroppedFile row in rows)
        {
            // Newlines are stripped from the path because a newline ends a row in the encoded
            // format and would split one path into two rows.
            string path = (row.Path ?? string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty);
            // A row with no id and no path carries nothing to drop, so it is left out.
            if (row.MediaId <= 0 && path.Length == 0)
            {
                continue;
            }

            builder.Append(row.MediaId.ToString(CultureInfo.InvariantCulture));
            builder.Append('\t');
            builder.Append(path);
            builder.Append('\n');
        }

        return builder.ToString();
    }

    /// <summary>The drop's rows: prefer the id rows; fall back to the file drag list.</summary>
    public static List<WorshipDroppedFile> Combine(string? encoded, int[]? ids, string[]? paths)
    {
        List<WorshipDroppedFile> rows = [];
        if (!string.IsNullOrWhiteSpace(encoded))
        {
            foreach (string line in encoded.Split('\n'))
            {
                string row = line.Trim();
                if (row.Length == 0)
                {
                    continue;
                }

                int tab = row.IndexOf('\t');
                string idText = tab < 0 ? row : row[..tab];
                string path = tab < 0 ? string.Empty : row[(tab + 1)..].Trim();
                // An id that is not a number becomes 0, and the row still survives if it has a
                // path.
                if (!int.TryParse(idText, NumberStyles.None, CultureInfo.InvariantCulture, out int id))
                {
                    id = 0;
                }

                if (id > 0 || path.Length > 0)
                {
                    rows.Add(new WorshipDroppedFile(id, path));
                }
            }
        }

        // Encoded rows already carry their own paths, so the drop list adds nothing to them.
        bool fromEncoded = rows.Count > 0;

        // The legacy id array is used only when the encoded format gave no rows.
        if (rows.Count == 0 && ids is not null)
        {
            foreach (int id in ids)
            {
                if (id > 0)
                {
                    rows.Add(new WorshipDroppedFile(id, string.Empty));
                }
            }
        }

        if (paths is null || paths.Length == 0 || fromEncoded)
        {
            return rows;
        }

        if (rows.Count == 0)
        {
            foreach (string path in paths)
            {
                if (!string.IsNullOrWhiteSpace(path))
                {
                    rows.Add(new WorshipDroppedFile(0, path));
                }
            }

            return rows;
        }

        // Paths from the file drop list fill only rows that have no path, in order. Rows without
        // files are left out of that list, so a path can end up on a different row than the one it
        // came from.
        int next = 0;
        for (int i = 0; i < rows.Count && next < paths.Length; i++)
        {
            if (rows[i].Path.Length == 0 && !string.IsNullOrWhiteSpace(paths[next]))
            {
                rows[i] = rows[i] with { Path = paths[next] };
                next++;
            }
        }

        return rows;
    }

    private static bool Present(IDataObject data, string format)
    {
        try
        {
            // Any exception counts as absent, so one bad format from the source cannot break the
            // whole drop.
            return data.GetDataPresent(format);
        }
        catch (Exception)
        {
            // A drag source may decline to answer a format probe.
            return false;
        }
    }
}
