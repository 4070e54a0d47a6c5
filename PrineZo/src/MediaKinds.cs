using System.Globalization;
using System.IO;

namespace PrineZo
{
    /// <summary>The kinds of media the library keeps, and the kind filter of the category list.</summary>
    public static class MediaKinds
    {
        public static readonly string[] All = { "Photo", "Background", "Logo", "Diagram", "Map", "Video", "Other" };

        /// <summary>The library spelling of a kind; blank is a photo, anything unknown is Other.</summary>
        public static string Normalize(string kind)
        {
            string text = (kind ?? string.Empty).Trim();
            if (text.Length == 0) return "Photo";
            foreach (string known in All)
            {
                if (string.Equals(known, text, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(known + "s", text, StringComparison.OrdinalIgnoreCase))
                {
                    return known;
                }
            }
            return "Other";
        }

        /// <summary>The kind the list is filtered to; empty for "All" or nothing chosen.</summary>
        public static string Filter(string kind)
        {
            string text = (kind ?? string.Empty).Trim();
            if (text.Length == 0 || string.Equals(text, "All", StringComparison.OrdinalIgnoreCase)) return string.Empty;
            return Normalize(text);
        }

        /// <summary>True when the item is of the filtered kind (every item when there is no filter).</summary>
        public static bool Matches(MediaItem item, string kind)
        {
            if (item == null) return false;
            string filter = Filter(kind);
            return filter.Length == 0 || string.Equals(Normalize(item.Kind), filter, StringComparison.Ordinal);
        }

        /// <summary>The free online backgrounds are offered under All and Background only.</summary>
        public static bool AllowsCatalogBackgrounds(string kind)
        {
            string filter = Filter(kind);
            return filter.Length == 0 || filter == "Background";
        }
    }

    /// <summary>Where an item's bytes live: in the database, in a file, or at a web address.</summary>
    public static class MediaStorage
    {
        public static string Normalize(string storageKind)
        {
            string text = (storageKind ?? string.Empty).Trim();
            if (string.Equals(text, "File", StringComparison.OrdinalIgnoreCase)) return "File";
            if (string.Equals(text, "Url", StringComparison.OrdinalIgnoreCase)) return "Url";
            return "Database";
        }

        /// <summary>True when the item is kept outside the database.</summary>
        public static bool IsExternal(string storageKind) => Normalize(storageKind) != "Database";
    }

    /// <summary>How an item came into the library.</summary>
    public static class MediaSources
    {
        public static readonly string[] All = { "File", "Url", "Phone", "Web search", "Email form", "AI generated" };

        /// <summary>The library spelling of a source; anything unknown counts as a file.</summary>
        public static string Normalize(string source)
        {
            string text = (source ?? string.Empty).Trim();
            foreach (string known in All)
            {
                if (string.Equals(known, text, StringComparison.OrdinalIgnoreCase)) return known;
            }
            return "File";
        }
    }

    /// <summary>File dialog filters for picking media.</summary>
    public static class MediaPickFilters
    {
        /// <summary>The filter with an "All files" choice after it, for files with unusual extensions.</summary>
        public static string WithAllFiles(string filter)
        {
            string text = (filter ?? string.Empty).Trim();
            return text.Length == 0 ? "All files|*.*" : text + "|All files|*.*";
        }
    }

    /// <summary>The Media Library window size this PC remembers between openings.</summary>
    public static class MediaLibraryWindowSize
    {
        public readonly record struct Remembered(bool HasSize, int Width, int Height, bool Maximized);

        public readonly record struct Choice(int Width, int Height, bool Maximized);

        static string FilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LorleVel", "media-library-window.txt");

        /// <summary>The saved size; HasSize is false when none was saved or it cannot be read.</summary>
        public static Remembered Load()
        {
            try
            {
                if (!File.Exists(FilePath)) return new Remembered(false, 0, 0, false);
                string[] parts = File.ReadAllText(FilePath).Trim().Split(',');
                if (parts.Length >= 2
                    && int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int width)
                    && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int height)
                    && width > 0 && height > 0)
                {
                    bool maximized = parts.Length >= 3 && parts[2].Trim() == "1";
                    return new Remembered(true, width, height, maximized);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                SimpleFileLogger.LogWarning("The Media Library window size could not be read. " + ex.Message);
            }
            return new Remembered(false, 0, 0, false);
        }

        public static void Save(int width, int height, bool maximized)
        {
            if (width <= 0 || height <= 0) return;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, string.Join(",",
                    width.ToString(CultureInfo.InvariantCulture),
                    height.ToString(CultureInfo.InvariantCulture),
                    maximized ? "1" : "0"));
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                SimpleFileLogger.LogWarning("The Media Library window size could not be saved. " + ex.Message);
            }
        }

        /// <summary>The saved size held between the window's minimum and the screen; no saved size gives the minimum.</summary>
        public static Choice Choose(Remembered saved, Size minimum, Size screen)
        {
            int width = saved.HasSize ? saved.Width : minimum.Width;
            int height = saved.HasSize ? saved.Height : minimum.Height;
            int maxWidth = screen.Width > 0 ? Math.Max(minimum.Width, screen.Width) : int.MaxValue;
            int maxHeight = screen.Height > 0 ? Math.Max(minimum.Height, screen.Height) : int.MaxValue;
            width = Math.Min(maxWidth, Math.Max(minimum.Width, width));
            height = Math.Min(maxHeight, Math.Max(minimum.Height, height));
            return new Choice(width, height, saved.Maximized);
        }
    }
}
