using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace PrineZo
{
    /// <summary>
    /// Which slides may take a picture or a video as their background, and what that background
    /// amounts to. One knowledge, because the Actions rule and the drag-and-drop that sets a slide's
    /// background in the lyrics editor must never disagree about what a given slide accepts.
    /// </summary>
    public static class WorshipSlideBackground
    {
        /// <summary>
        /// Whether an item of this kind has a slide that can be given a picture or a video: a song,
        /// a countdown, scripture, text or a message.
        /// </summary>
        public static bool Accepts(string kind)
        {
            // Normalized first so the kind spellings agree with the stored form.
            string stored = WorshipItemKinds.Normalize(kind);
            return stored == "song"
                || stored == "countdown"
                || stored == "scripture"
                || stored == "text"
                || stored == "message";
        }

        /// <summary>Whether a file names a picture or a video rather than something else.</summary>
        public static bool IsPictureOrVideo(string path)
        {
            string kind = WorshipFileKind.FromPath(path);
            return kind == "image" || kind == "video";
        }

        /// <summary>
        /// Whether a slide look carries a picture or a video file as its background.
        /// </summary>
        public static bool HasFile(WorshipSlideLook look)
        {
            string path;
            return IsPicture(look, out path) || IsVideo(look, out path);
        }

        /// <summary>Whether a background is a picture file; gives the file's path either way.</summary>
        public static bool IsPicture(WorshipSlideLook look, out string path)
        {
            path = FileOf(look);
            // An empty path is never a picture, whatever the stored kind says.
            return path.Length > 0 && KindForFile(KindOf(look), path).Equals("picture", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A background's real picture/video type. A stored picture kind whose file name is a video
        /// counts as a video; an empty stored kind follows the file name.
        /// </summary>
        public static string KindForFile(string storedKind, string path)
        {
            string kind = (storedKind ?? string.Empty).Trim();
            bool looksVideo = WorshipFileKind.FromPath(path) == "video";
            bool looksImage = WorshipFileKind.FromPath(path) == "image";
            // A stored video kind always stays video, even when the file name looks like a
            // picture.
            if (kind.Equals("video", StringComparison.OrdinalIgnoreCase) || (kind.Length == 0 && looksVideo))
            {
                return "video";
            }
            if (kind.Equals("picture", StringComparison.OrdinalIgnoreCase)
                || kind.Equals("image", StringComparison.OrdinalIgnoreCase)
                || kind.Equals("photo", StringComparison.OrdinalIgnoreCase))
            {
                // Picture, image and photo all map to "picture" unless the file name is a video.
                return looksVideo ? "video" : "picture";
            }
            // Any other stored kind, such as "color", is returned trimmed as stored; an empty kind
            // with a non-media file gives "".
            return kind.Length == 0 && looksImage ? "picture" : kind;
        }

        /// <summary>
        /// A picture that is really there even when the stored file name missed a drifted extension.
        /// </summary>
        public static string LocalFile(WorshipSlideLook look)
        {
            return OnlineBackgroundFiles.PreferLocal(FileOf(look));
        }

        /// <summary>Whether a background is a video file; gives the file's path either way.</summary>
        public static bool IsVideo(WorshipSlideLook look, out string path)
        {
            path = FileOf(look);
            return path.Length > 0 && KindForFile(KindOf(look), path).Equals("video", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The background and heading colours a slide is shown with: the item's own look resolved
        /// against <paramref name="fallback"/> through <see cref="WorshipSlideLook.Resolve"/>.
        /// </summary>
        public static WorshipSlideLook Overlay(string itemJson, WorshipSlideLook fallback, bool scripture)
        {
            return WorshipSlideLook.Resolve(WorshipSlideLook.FromItem(itemJson), fallback, scripture);
        }

        /// <summary>True when two slide looks show the same background - same kind and same file or colour.</summary>
        public static bool SameBackground(WorshipSlideLook left, WorshipSlideLook right)
        {
            // Ignores case and surrounding blanks in both kind and file or colour.
            return string.Equals(KindOf(left), KindOf(right), StringComparison.OrdinalIgnoreCase)
                && string.Equals(FileOf(left), FileOf(right), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Keep a song slide's look on an item the lyrics editor had already opened.
        /// </summary>
        /// <remarks>
        /// A picture or a video goes on as the item's background through <see cref="TryApply"/>. A
        /// colour is written over the item's own look; anything else clears the item's background.
        /// </remarks>
        public static bool ApplyEditorBackground(WorshipPlanItem item, WorshipSlideLook look)
        {
            // Only song items take an editor look; other kinds return false.
            if (item == null || WorshipItemKinds.Normalize(item.Kind) != "song")
            {
                return false;
            }
            string path;
            if (IsPicture(look, out path))
            {
                return TryApply(item, path);
            }
            if (IsVideo(look, out path))
            {
                return TryApply(item, path);
            }

            // Unreadable item JSON leaves the item unchanged.
            Dictionary<string, string> map = ReadMap(item.ItemJson);
            if (map == null)
            {
                return false;
            }
            map["kind"] = "song";
            string kind = KindOf(look);
            string background = FileOf(look);
            // Only a colour value beginning with '#' is written; any other colour or kind clears
            // the background.
            if (kind.Equals("color", StringComparison.OrdinalIgnoreCase) && background.StartsWith('#'))
            {
                WorshipSlideLook merged = WorshipSlideLook.FromItem(item.ItemJson);
                merged.WithBackground("color", background).WriteItem(map);
            }
            else
            {
                map.Remove("background");
                map.Remove("backgroundKind");
            }
            item.ItemJson = JsonSerializer.Serialize(map);
            return true;
        }

        /// <summary>
        /// Set a picture or a video as the picked item's background. Every item keeps its kind. Returns
        /// true and updates the item's configuration when the item accepts a background and the path
        /// names a supported picture or video. Anything else changes nothing.
        /// </summary>
        public static bool TryApply(WorshipPlanItem item, string path)
        {
            if (item == null)
            {
                return false;
            }
            string kind = WorshipItemKinds.Normalize(item.Kind);
            string picked = (path ?? string.Empty).Trim();
            // The kind must take a background and the path must name a picture or video; otherwise
            // nothing is written.
            if (!Accepts(kind) || !IsPictureOrVideo(picked))
            {
                return false;
            }

            Dictionary<string, string> map = ReadMap(item.ItemJson);
            if (map == null)
            {
                return false;
            }
            // The normalized kind is written back so the item keeps its own kind.
            map["kind"] = kind;
            if (kind == "countdown")
            {
                // A countdown's background is its own `background` field; it never reads a slide look.
                map["background"] = picked;
            }
            else
            {
                bool isVideo = WorshipFileKind.FromPath(picked) == "video";
                // Overlay only the background fields, so a colour the slide already carried survives.
                WorshipSlideLook merged = WorshipSlideLook.FromItem(item.ItemJson);
                merged.WithBackground(isVideo ? "video" : "picture", picked)
                    .WriteItem(map);
            }
            // Serialized only after a successful change, so a failing path never touches ItemJson.
            item.ItemJson = JsonSerializer.Serialize(map);
            return true;
        }

        /// <summary>
        /// A picture or video file for a background-library row: the stored file when it already is one,
        /// otherwise the image data carried over to a cached file the backgrounds renderer can use. A
        /// video is never carried over this way - a row without its file cannot be played.
        /// </summary>
        public static string FileFor(MediaItem item)
        {
            if (item == null)
            {
                return string.Empty;
            }
            string existing = OnlineBackgroundFiles.ExistingPath(item.StorageLocation, item.FileName);
            if (existing.Length > 0)
            {
                return existing;
            }
            // Without a stored file only picture bytes can be used; a video file name or empty
            // data gives "".
            if (item.ImageData.Length == 0 || WorshipVideoRules.IsVideoFile(item.FileName))
            {
                return string.Empty;
            }
            // Bytes starting FF D8 are saved as .jpg, everything else as .png.
            string extension = item.ImageData.Length >= 2 && item.ImageData[0] == 0xFF && item.ImageData[1] == 0xD8
                ? ".jpg"
                : ".png";
            string folder = Path.Combine(OnlineBackgroundFiles.Folder(), "chosen");
            string target = Path.Combine(folder, "library-" + item.Id.ToString(CultureInfo.InvariantCulture) + extension);
            try
            {
                Directory.CreateDirectory(folder);
                // An existing cache file is reused and never overwritten, even if the row's data
                // changed.
                if (!File.Exists(target))
                {
                    File.WriteAllBytes(target, item.ImageData);
                }
                return target;
            }
            catch (Exception caught)
            {
                SimpleFileLogger.LogWarning("A slide background could not be saved.", caught);
                return string.Empty;
            }
        }

        /// <summary>True when a file drag carries at least one picture or video, or a file without a readable path; an unreadable file drop counts as a background too.</summary>
        public static bool DragCarriesPicture(System.Windows.Forms.IDataObject data)
        {
            if (!WorshipMediaDrag.IsFileDrag(data))
            {
                return false;
            }
            List<WorshipDroppedFile> files;
            try
            {
                files = WorshipMediaDrag.Read(data);
            }
            catch (Exception)
            {
                return true;
            }
            // A file drag with no readable entries also counts as carrying a picture.
            if (files.Count == 0)
            {
                return true;
            }
            foreach (WorshipDroppedFile file in files)
            {
                // A file without a path is accepted too, so the drop is not rejected for it.
                if (file.Path.Length == 0 || IsPictureOrVideo(file.Path))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Whether a background-library row is something the backgrounds renderer can use: a picture or
        /// video by the given path, by its stored file name or location, or by its kind.
        /// </summary>
        public static bool LibraryCanBeBackground(MediaItem item, string path)
        {
            string picked = (path ?? string.Empty).Trim();
            // A usable path answers true before the row is looked at.
            if (IsPictureOrVideo(picked))
            {
                return true;
            }
            if (item == null)
            {
                // Without a row, only an empty path is accepted.
                return picked.Length == 0;
            }
            if (IsPictureOrVideo(item.FileName) || IsPictureOrVideo(item.StorageLocation))
            {
                return true;
            }
            string kind = (item.Kind ?? string.Empty).Trim();
            // Kind names are matched ignoring case and surrounding blanks.
            return kind.Equals("Photo", StringComparison.OrdinalIgnoreCase)
                || kind.Equals("Diagram", StringComparison.OrdinalIgnoreCase)
                || kind.Equals("Map", StringComparison.OrdinalIgnoreCase)
                || kind.Equals("Video", StringComparison.OrdinalIgnoreCase)
                || kind.Equals("Background", StringComparison.OrdinalIgnoreCase)
                || kind.Equals("Logo", StringComparison.OrdinalIgnoreCase);
        }

        private static string FileOf(WorshipSlideLook look)
        {
            return (look?.Background ?? string.Empty).Trim();
        }

        private static string KindOf(WorshipSlideLook look)
        {
            return (look?.BackgroundKind ?? string.Empty).Trim();
        }

        private static Dictionary<string, string> ReadMap(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                // Blank JSON starts a new empty map rather than failing.
                return new Dictionary<string, string>(StringComparer.Ordinal);
            }
            try
            {
                Dictionary<string, string> map = JsonSerializer.Deserialize<Dictionary<string, string>>(json);
                // JSON null gives null, which callers treat as unreadable; the copy compares keys
                // ordinally.
                return map == null ? null : new Dictionary<string, string>(map, StringComparer.Ordinal);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
