using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using PrineZo.Security;

namespace PrineZo
{
    /// <summary>
    /// Stores licensed clips of The Chosen in the media library with their rights, and repairs clip
    /// thumbnails in the background.
    /// </summary>
    public static class ChosenClipLibrary
    {
        /// <summary>
        /// Returns the new library id, or -1 when the path is refused, the file cannot be prepared
        /// or the database adds nothing. Nothing is written to the library before the checks pass.
        /// </summary>
        public static int Store(ChosenClipFile file)
        {
            if (!ChosenClip.ReferenceIsShared(file.Path))
            {
                SimpleFileLogger.LogWarning(
                    "The Chosen clip was not stored because the path is not "
                    + "a local video.");
                return -1;
            }
            PreparedMediaReference item;
            string error;
            if (!MediaVideoPrep.TryPrepareFile(file.Path, out item, out error))
            {
                SimpleFileLogger.LogWarning(
                    "The Chosen clip was not stored. " + error);
                return -1;
            }
            // A null or blank title from the caller falls back to the title the preparation step
            // read from the file.
            var title = (file.Title ?? string.Empty).Trim();
            if (title.Length == 0)
                title = item.Title;
            // A newly stored or corrected original always gets a fresh
            // chance.
            Interlocked.Exchange(ref _repairClean, 0);
            // Clearing the count under the same lock the sweep uses keeps a replaced file from
            // staying stuck at the try limit.
            lock (RepairGate)
                RepairAttempts.Remove(file.Path);
            var ready = new PreparedMediaReference
            {
                FileName = item.FileName,
                Title = title, MimeType = item.MimeType,
                FileSize = item.FileSize,
                DurationSeconds = item.DurationSeconds,
                Thumbnail = FrameOrIcon(file.Path, item.Thumbnail),
                StorageKind = item.StorageKind,
                StorageLocation = item.StorageLocation
            };
            // The "The Chosen" tag added here is what HasChosenTag looks for, so the repair sweep
            // only ever touches clips stored this way.
            var id = MediaLibraryDatabase.Instance.AddReference(ready, "Video",
                PrineZo.Security.UserContext.Current?.Username ?? string.Empty,
                string.Empty, new[] { "The Chosen" }, "File",
                "https://resources.comeandseefoundation.org/clips");
            if (id <= 0)
                return -1;
            var usage = new List<string> { "Slides", "Stream" };
            // A failure to save rights is logged but the id is still returned, because the item
            // already exists in the library.
            var saved = MediaLibraryDatabase.Instance.SaveRights(id,
                new MediaRights
                {
                    License = "Permission given",
                    Credit = "The Chosen, Come and See Foundation",
                    AllowedUses = usage
                }, true);
            if (!saved)
                SimpleFileLogger.LogWarning(
                    "The Chosen clip rights were not saved for item "
                    + id.ToString(CultureInfo.InvariantCulture) + ".");
            MediaCatalogWarm.Invalidate();
            return id;
        }

        /// <summary>
        /// Guards RepairAttempts, which Store and the background sweep can touch at the same time.
        /// </summary>
        private static readonly object RepairGate = new object();
        /// <summary>
        /// Paths are compared ignoring case, matching how Windows treats file names, so two
        /// spellings share one count.
        /// </summary>
        private static readonly Dictionary<string, int> RepairAttempts =
            new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 1 while a sweep is queued or running, 0 otherwise; set by compare-exchange so only one
        /// sweep runs at a time.
        /// </summary>
        private static int _repairRunning;
        /// <summary>
        /// 1 once a sweep ended with nothing busy and no retries left; Store sets it back to 0.
        /// </summary>
        private static int _repairClean;
        public const int RepairTries = 3;

        /// <summary>
        /// Queues one background repair of the stored clip thumbnails,
        /// unless a screen check is running, the last sweep found nothing
        /// left to do, or a repair is already running.
        /// </summary>
        public static void ScheduleRepair()
        {
            if (ScreenCheckSession.IsActive
                || Volatile.Read(ref _repairClean) == 1)
                return;
            // Only the caller that moves the flag from 0 to 1 queues the work; all others return.
            if (Interlocked.CompareExchange(
                    ref _repairRunning, 1, 0) != 0)
                return;
            PresenterBackground.Queue(() =>
            {
                try
                {
                    RepairStoredFrames();
                }
                finally
                {
                    // Cleared in finally so an exception inside the sweep does not block every
                    // later schedule.
                    Interlocked.Exchange(ref _repairRunning, 0);
                }
            });
        }

        /// <summary>
        /// Replaces the thumbnail of every stored clip that still needs
        /// one with a frame from the film. A file that keeps failing is
        /// tried at most three times, so the sweep does not run forever.
        /// </summary>
        public static void RepairStoredFrames()
        {
            var items = MediaLibraryDatabase.Instance.Search(string.Empty,
                "Video", out var why);
            // A failed search leaves the clean mark down, so the next schedule tries again.
            if (why.Length > 0)
            {
                SimpleFileLogger.LogWarning(
                    "Chosen clip thumbnails were not repaired. " + why);
                return;
            }
            var repaired = 0;
            var busy = false;
            var failed = false;
            foreach (var item in items)
            {
                if (!HasChosenTag(item)
                    || !ChosenClipFrames.NeedsReplacement(item.Thumbnail))
                    continue;
                var file = item.StorageLocation ?? string.Empty;
                if (file.Length == 0 || !File.Exists(file))
                    continue;
                // A missing entry leaves tried at 0, so a file never seen before gets its full
                // three tries.
                int tried;
                lock (RepairGate)
                    RepairAttempts.TryGetValue(file, out tried);
                if (tried >= RepairTries)
                    continue;
                if (WorshipPlaybackHold.IsPlaying(file))
                {
                    // The clip is on air right now. Do not count the
                    // try: the sweep stays unfinished so a later one
                    // can put it right.
                    busy = true;
                    continue;
                }
                var picture = FrameOrIcon(file, Array.Empty<byte>());
                if (picture.Length == 0 || ChosenClipFrames.NeedsReplacement(picture))
                {
                    // With RepairTries at 3, the third failure stores 3 and leaves failed unset,
                    // so a file that never yields a frame lets the sweep be marked clean.
                    var now = tried + 1;
                    lock (RepairGate)
                        RepairAttempts[file] = now;
                    // No frame yet, but the clean mark stays held until
                    // the tries run out.
                    if (now < RepairTries)
                        failed = true;
                    continue;
                }
                // A database refusal neither counts as a try nor holds the clean mark down.
                if (!MediaLibraryDatabase.Instance.ReplaceThumbnail(item.Id,
                        picture))
                    continue;
                repaired++;
                lock (RepairGate)
                    RepairAttempts.Remove(file);
            }
            // Busy and failed both leave the mark down, so the next
            // visit tries again.
            if (!busy && !failed)
                Interlocked.Exchange(ref _repairClean, 1);
            // Listeners and the cache are only disturbed when a thumbnail actually changed.
            if (repaired == 0)
                return;
            MediaCatalogWarm.Invalidate();
            PrineZo.AppDataChanged.Raise(PrineZo.AppDataArea.Media);
        }

        private static bool HasChosenTag(MediaItem item)
        {
            foreach (var tag in item.Tags)
                if (string.Equals(tag, "The Chosen",
                        StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        /// <summary>
        /// The film's real opening when it can be reached; otherwise the
        /// fallback, so a missing player never blocks a valid film.
        /// </summary>
        private static byte[] FrameOrIcon(string path, byte[] fallback)
        {
            try
            {
                // Blocks on the async grab; the sweep already runs on the background queue, but a
                // call from Store waits on its own thread.
                var picture = WorshipVideoFrame.TryGrabVisibleAsync(path, 160)
                    .GetAwaiter().GetResult();
                // A null picture is allowed in a using statement, so the null check inside is
                // still reached.
                using (picture)
                {
                    // A nearly black frame counts as no frame, so a dark opening keeps the
                    // fallback.
                    if (picture == null || WorshipVideoFrame.IsNearlyBlack(picture))
                        return fallback;
                    using (var bytes = new MemoryStream())
                    {
                        picture.Save(bytes, System.Drawing.Imaging.ImageFormat.Jpeg);
                        var out_ = bytes.ToArray();
                        // An empty encoding also returns the fallback.
                        return out_.Length > 0 ? out_ : fallback;
                    }
                }
            }
            catch (Exception e)
            {
                SimpleFileLogger.LogWarning(
                    "The Chosen clip frame was not read. " + e.Message);
                return fallback;
            }
        }

        /// <summary>
        /// Stores the clip, then reads back what the database holds for it.
        /// </summary>
        public static ChosenClipStored StoreAndRead(ChosenClipFile file)
        {
            var id = Store(file);
            // A failed store gives a null item alongside its -1 id.
            var stored = id > 0 ? MediaLibraryDatabase.Instance.Get(id) : null;
            return new ChosenClipStored(id, stored);
        }
    }
}
