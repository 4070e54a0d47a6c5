/*
 * Wraps the library picker so it yields one usable file for a backdrop or slide, or that file's
 * bytes. ChooseAsync opens a pick and maps the chosen item to a file with
 * WorshipSlideBackground.FileFor. It rejects a missing file or a wrong kind with an information
 * message and returns null, as on cancel. The three-argument overload always uses worship mode and
 * lets videos through on request. ChooseBytesAsync reads the picked picture into memory.
 */
using PrineZo.Security;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>A single library picture for a backdrop or a slide.</summary>
    public sealed class MediaLibraryPictureChoice
    {
        public int Id { get; init; }
        public string Path { get; init; } = string.Empty;
    }

    public static class MediaLibraryPicture
    {
        /// <summary>Picks one picture from the library, or returns null if cancelled; a GIF only when allowGif.</summary>
        public static async Task<MediaLibraryPictureChoice> ChooseAsync(Form owner, Button button, bool worship, bool picturesOnly, bool allowGif = true)
        {
            // A missing or disposed owner gives null instead of an exception, unlike
            // MediaLibraryOpen, which throws on a null owner.
            if (owner == null || owner.IsDisposed) { return null; }

            MediaLibraryPick pick = new MediaLibraryPick();
            if (worship) { pick.Worship = true; }
            MediaItem item = await MediaLibraryOpen.ChooseAsync(owner, button, pick);
            // The owner may have closed while the picker was open, so the result is dropped in
            // that case.
            if (item == null || owner.IsDisposed) { return null; }

            string file = WorshipSlideBackground.FileFor(item);
            // The GIF test compares the extension ignoring case, so ".GIF" is refused too, and it
            // applies even when Usable accepts the file.
            if (!Usable(file, picturesOnly) || (!allowGif && string.Equals(Path.GetExtension(file), ".gif", StringComparison.OrdinalIgnoreCase)))
            {
                OwnedDialog.ShowMessage(owner, Strings.Get("MediaLibrary_PictureMissing"),
                    Strings.Get("MediaLibrary_ChooseTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }
            return new MediaLibraryPictureChoice { Id = item.Id, Path = file };
        }

        /// <summary>Picks a worship background from the library: a picture, or also a video when <paramref name="includeVideos"/> is set.</summary>
        public static Task<MediaLibraryPictureChoice> ChooseAsync(Form owner, Button button, bool includeVideos)
            => ChooseAsync(owner, button, true, !includeVideos);

        /// <summary>Picks one picture from the library and returns its bytes, or null if cancelled.</summary>
        public static async Task<byte[]> ChooseBytesAsync(Form owner, Button button, bool worship)
        {
            MediaLibraryPictureChoice choice = await ChooseAsync(owner, button, worship, picturesOnly: true);
            if (choice == null) { return null; }
            // Only IO and access errors are caught and reported here; any other exception reaches
            // the caller.
            try { return File.ReadAllBytes(choice.Path); }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                SimpleFileLogger.LogWarning("A library picture could not be read. " + ex.Message);
                if (!owner.IsDisposed)
                {
                    OwnedDialog.ShowMessage(owner, Strings.Get("MediaLibrary_PictureMissing"),
                        Strings.Get("MediaLibrary_ChooseTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return null;
            }
        }

        private static bool Usable(string path, bool picturesOnly)
        {
            if (path.Length == 0 || !File.Exists(path)) { return false; }
            string kind = WorshipFileKind.FromPath(path);
            // Audio, PDF and PowerPoint files are refused in both modes.
            if (kind == "audio" || kind == "pdf" || kind == "powerpoint") { return false; }
            if (picturesOnly && kind == "video") { return false; }
            // Outside picture-only mode, any named kind other than image or video is refused, but
            // an empty kind passes; in picture-only mode this line never refuses, so an unlisted
            // kind such as "text" would be accepted.
            if (!picturesOnly && kind != "image" && kind != "video" && kind.Length > 0) { return false; }
            return true;
        }
    }
}
