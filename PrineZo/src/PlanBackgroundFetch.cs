/*
 * Works out which slide backgrounds a worship plan refers to, decides for each one whether it is
 * already on this computer, can be downloaded or cannot be had, and downloads the ones it can.
 * Collect and CollectModels gather candidate paths from plan items or preview models; Decide turns
 * them into PlanBackgroundJob records using the media library and the online catalog. Request runs
 * that pipeline on a worker thread and reports status text and each arrived file back on the UI
 * thread, and WithDownloaded lets the caller point an existing preview model at a downloaded file.
 * Runs are serialised by one semaphore, so a later request waits for the current one to finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// What one plan slide needs from the internet so its still can be drawn here: the file, where
    /// it lives, and the checksum that says it is the same file the plan was saved with.
    /// </summary>
    public sealed class PlanBackgroundJob
    {
        /// <summary>
        /// The trimmed path as the plan stored it; used in log lines.
        /// </summary>
        public string StoredPath { get; init; } = string.Empty;
        public string FileName { get; init; } = string.Empty;
        /// <summary>
        /// Where the file already is when Ready, or where the download is meant to go when
        /// Download; empty for a Warn job.
        /// </summary>
        public string LocalPath { get; init; } = string.Empty;
        public string SourceUrl { get; init; } = string.Empty;
        /// <summary>
        /// The catalog's checksum, only when the download address is the catalog's own; otherwise
        /// empty.
        /// </summary>
        public string Sha256 { get; init; } = string.Empty;
        /// <summary>
        /// The catalog's size for the same case as Sha256; zero otherwise.
        /// </summary>
        public long Bytes { get; init; }
        /// <summary>
        /// On jobs from Decide exactly one of Ready, Download and Warn is true.
        /// </summary>
        public bool Ready { get; init; }
        public bool Download { get; init; }
        public bool Warn { get; init; }
    }

    /// <summary>
    /// Finds a plan's slide stills and brings back any that this PC does not have, so a freshly
    /// installed machine is not left with black boxes where the background should be.
    /// </summary>
    public static class PlanBackgroundFetch
    {
        /// <summary>
        /// One permit, so only one RunAsync works at a time in the process; later requests wait
        /// their turn rather than being dropped.
        /// </summary>
        static readonly SemaphoreSlim Gate = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Every still path a plan's slides name, in plan order, followed by the fallback image.
        /// </summary>
        public static IReadOnlyList<string> Collect(
            IEnumerable<WorshipPlanItem> items,
            Func<WorshipPlanItem, string> songStyle,
            string fallbackImage)
        {
            // found keeps plan order, while seen drops repeats of the same trimmed path, compared
            // ignoring case.
            List<string> found = new List<string>();
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (items != null)
            {
                foreach (WorshipPlanItem item in items)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    // The item's background entry is taken from any folder; Add still drops
                    // blanks, values starting with '#' and web addresses.
                    Add(found, seen, WorshipItemCapture.Get(item.ItemJson, "background"));

                    // The item's own file and its video reference count only when
                    // IsBackgroundsPath accepts them, so ordinary media files used as slides are
                    // not collected here.
                    string file = WorshipItemCapture.Get(item.ItemJson, "file");
                    if (OnlineBackgroundFiles.IsBackgroundsPath(file))
                    {
                        Add(found, seen, file);
                    }

                    string videoFallback = item.Video?.Reference ?? string.Empty;
                    if (OnlineBackgroundFiles.IsBackgroundsPath(videoFallback))
                    {
                        Add(found, seen, videoFallback);
                    }

                    // Song items take their background from the song's style text, parsed into a
                    // slide look.
                    if (songStyle != null && WorshipItemKinds.Normalize(item.Kind) == "song")
                    {
                        Add(found, seen, WorshipSlideLook.Parse(songStyle(item)).Background);
                    }
                }
            }
            // Added last, so it follows every slide path and is skipped when a slide already named
            // it.
            Add(found, seen, fallbackImage);
            return found;
        }

        /// <summary>The stills of a plan still standing, for checking one already open before it goes live.</summary>
        public static IReadOnlyList<string> CollectModels(IEnumerable<WorshipPreviewModel> models, string fallbackImage)
        {
            List<string> found = new List<string>();
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (models != null)
            {
                foreach (WorshipPreviewModel model in models)
                {
                    if (model == null)
                    {
                        continue;
                    }
                    Add(found, seen, model.Look?.Background);
                    // Countdown, picture, video and missing modes show Path or MissingPath as the
                    // slide itself, so both are collected from any folder; other modes collect
                    // them only when either one is a backgrounds path.
                    bool forHold = model.Mode == "countdown" || model.Mode == "picture" || model.Mode == "video" || model.Mode == "missing";
                    if (forHold)
                    {
                        Add(found, seen, model.Path);
                        Add(found, seen, model.MissingPath);
                    }
                    else if (OnlineBackgroundFiles.IsBackgroundsPath(model.Path) || OnlineBackgroundFiles.IsBackgroundsPath(model.MissingPath))
                    {
                        Add(found, seen, model.Path);
                        Add(found, seen, model.MissingPath);
                    }
                }
            }
            Add(found, seen, fallbackImage);
            return found;
        }

        /// <summary>
        /// What to do with each stored still: leave it alone, remember where a download will put it, or say
        /// it cannot be had. A still that is not here and has no address cannot ever be fixed, so it is the
        /// one case that should be written into the log.
        /// </summary>
        public static IReadOnlyList<PlanBackgroundJob> Decide(
            IEnumerable<string> storedPaths,
            IEnumerable<MediaItem> library,
            IEnumerable<OnlineBackgroundAsset> catalog,
            string folder)
        {
            List<PlanBackgroundJob> decided = new List<PlanBackgroundJob>();
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // A null path list gives an empty result; a null library or catalog is treated as
            // empty below.
            if (storedPaths == null)
            {
                return decided;
            }
            // Null rows, and catalog assets with no file name, are dropped so the finders never
            // see them.
            List<MediaItem> rows = library == null ? new List<MediaItem>() : library.Where(item => item != null).ToList();
            List<OnlineBackgroundAsset> assets = catalog == null ? new List<OnlineBackgroundAsset>() : catalog.Where(asset => asset != null && asset.FileName.Length > 0).ToList();

            foreach (string path in storedPaths)
            {
                string clean = (path ?? string.Empty).Trim();
                if (!IsBackgroundFile(clean))
                {
                    continue;
                }
                // Jobs are keyed by the cleaned file name, not the full path: two stored paths in
                // different folders that both end in sky.jpg produce one job.
                string name = OnlineBackgroundFiles.SafeFileName(Path.GetFileName(clean));
                if (name.Length == 0 || !seen.Add(name))
                {
                    // The same still on several slides is one file, fetched once.
                    continue;
                }
                // Already on this computer: a Ready job with its local path and nothing to
                // download.
                string local = OnlineBackgroundFiles.ExistingPath(clean, name, folder);
                if (local.Length > 0)
                {
                    decided.Add(new PlanBackgroundJob { StoredPath = clean, FileName = name, LocalPath = local, Ready = true });
                    continue;
                }
                MediaItem row = FindLibrary(rows, name);
                OnlineBackgroundAsset asset = FindAsset(assets, name);
                // A library row's own web address comes first; anything that is not http or https
                // counts as no address.
                string url = Http(row?.SourceUrl);
                string checksum = string.Empty;
                long bytes = 0;
                if (asset != null)
                {
                    if (url.Length == 0)
                    {
                        url = Http(asset.Url);
                    }
                    // The checksum only comes along when the address is still the asset's own.
                    bool index = url.Length == 0 || string.Equals(url, (asset.Url ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
                    // Example: if the library row has its own address different from the catalog
                    // asset's, index is false and the job downloads from the row's address with no
                    // checksum or size; if the row has none, the asset's address is used and its
                    // checksum and size come with it.
                    if (url.Length > 0 && index)
                    {
                        checksum = (asset.Sha256 ?? string.Empty).Trim();
                        bytes = asset.Bytes;
                    }
                }
                // A download needs both an address and a target file; lacking either turns the job
                // into a Warn job with every download field cleared.
                string target = OnlineBackgroundFiles.LocalFile(name, folder);
                bool fetch = url.Length > 0 && target.Length > 0;
                decided.Add(new PlanBackgroundJob
                {
                    StoredPath = clean,
                    FileName = name,
                    LocalPath = fetch ? target : string.Empty,
                    SourceUrl = fetch ? url : string.Empty,
                    Sha256 = fetch ? checksum : string.Empty,
                    Bytes = fetch ? bytes : 0,
                    Download = fetch,
                    Warn = !fetch
                });
            }
            return decided;
        }

        /// <summary>The one line shown while a plan is waiting, and the one shown after, so neither lingers.</summary>
        public static string Status(bool downloading, IReadOnlyList<string> missingNames)
        {
            // Example: downloading set with missing names "a.jpg" and " A.JPG" gives the
            // downloading line plus the single-name missing line for a.jpg, joined by CRLF; with
            // nothing to say the result is empty, which clears the status.
            List<string> parts = new List<string>();
            if (downloading)
            {
                parts.Add(Strings.Get("Worship_BackgroundsDownloading"));
            }
            List<string> names = new List<string>();
            if (missingNames != null)
            {
                foreach (string name in missingNames)
                {
                    string clean = (name ?? string.Empty).Trim();
                    if (clean.Length > 0 && !names.Contains(clean, StringComparer.OrdinalIgnoreCase))
                    {
                        names.Add(clean);
                    }
                }
            }
            if (names.Count == 1)
            {
                parts.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("Worship_BackgroundMissing"), names[0]));
            }
            else if (names.Count > 1)
            {
                parts.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("Worship_BackgroundsMissing"), string.Join(", ", names)));
            }
            return string.Join("\r\n", parts);
        }

        /// <summary>
        /// Writes one warning per Warn job; Ready and Download jobs stay silent.
        /// </summary>
        public static void LogMissing(IEnumerable<PlanBackgroundJob> jobs)
        {
            if (jobs == null)
            {
                return;
            }
            foreach (PlanBackgroundJob job in jobs)
            {
                if (job != null && job.Warn)
                {
                    SimpleFileLogger.LogWarning("A worship background is not on this computer and has no download address: " + job.StoredPath);
                }
            }
        }

        /// <summary>
        /// Returns the same model when the download does not concern it; otherwise builds a new
        /// model and sets no property of the input.
        /// </summary>
        public static WorshipPreviewModel WithDownloaded(WorshipPreviewModel model, string localPath)
        {
            if (model == null || string.IsNullOrWhiteSpace(localPath) || !File.Exists(localPath))
            {
                return model;
            }
            // Matching is by file name only, ignoring case, so a stored path in any folder matches
            // a download with the same name.
            string localFile = Path.GetFileName(localPath);
            bool sharedPath = SameFile(model.Path, localFile);
            bool sharedMissing = SameFile(model.MissingPath, localFile);
            bool sharedLook = model.Look != null && SameFile(model.Look.Background, localFile);
            if (!sharedPath && !sharedMissing && !sharedLook)
            {
                return model;
            }
            string path = model.Path ?? string.Empty;
            string missing = model.MissingPath ?? string.Empty;
            string mode = model.Mode ?? string.Empty;
            WorshipSlideLook look = model.Look ?? new WorshipSlideLook();
            bool changed = false;
            // The missing marker is cleared whenever the downloaded name matches it.
            if (sharedMissing)
            {
                missing = string.Empty;
                changed = true;
            }
            // Example: mode "missing" with MissingPath ending in sky.jpg and a downloaded sky.jpg
            // clears MissingPath, sets Path to the download and switches the mode to picture, or
            // to video for a video file; other modes only get their look background replaced
            // below.
            if ((sharedPath || sharedMissing) && (mode == "countdown" || mode == "picture" || mode == "video" || mode == "missing")
                && !string.Equals(path, localPath, StringComparison.OrdinalIgnoreCase))
            {
                path = localPath;
                changed = true;
                if (mode == "missing")
                {
                    mode = WorshipVideoRules.IsVideoFile(localPath) ? "video" : "picture";
                }
            }
            if (sharedLook && !string.Equals(look.Background, localPath, StringComparison.OrdinalIgnoreCase))
            {
                look = look.WithBackground(look.BackgroundKind, localPath);
                changed = true;
            }
            if (!changed)
            {
                return model;
            }
            // Every other property is copied across one by one; any model property not listed here
            // comes back at its default.
            return new WorshipPreviewModel
            {
                Mode = mode,
                Title = model.Title,
                Message = model.Message,
                Detail = model.Detail,
                Path = path,
                Seconds = model.Seconds,
                AdvanceWhenZero = model.AdvanceWhenZero,
                Autoplay = model.Autoplay,
                MissingPath = missing,
                Kind = model.Kind,
                Ccli = model.Ccli,
                SongId = model.SongId,
                PlanIndex = model.PlanIndex,
                OfferLyricImport = model.OfferLyricImport,
                Author = model.Author,
                OpenScreen = model.OpenScreen,
                Look = look,
                SlideBody = model.SlideBody,
                TimingPath = model.TimingPath
            };
        }

        /// <summary>
        /// Checks a plan's stills against this PC and brings any that are missing back, one at a time.
        /// Progress is reported on the UI thread; finishing is left to the caller, which knows what is
        /// already open and what can be re-read. Does nothing while a screen check is running.
        /// </summary>
        public static void Request(
            Control ui,
            IEnumerable<string> storedPaths,
            Action<string> status,
            Action<string> arrived)
        {
            // Without a control to post to, or while a screen check is running, nothing is checked
            // and no callback is called.
            if (ui == null || ScreenCheckSession.IsActive)
            {
                return;
            }
            List<string> paths = new List<string>();
            if (storedPaths != null)
            {
                foreach (string path in storedPaths)
                {
                    // Blank, '#', web-address and non-still paths are dropped before any work
                    // starts; if none remain, nothing runs.
                    if (IsBackgroundFile(path))
                    {
                        paths.Add(path.Trim());
                    }
                }
            }
            if (paths.Count == 0)
            {
                return;
            }
            // Not awaited; RunAsync catches and logs its own failures.
            _ = Task.Run(() => RunAsync(ui, paths, status, arrived));
        }

        static async Task RunAsync(
            Control ui,
            List<string> paths,
            Action<string> status,
            Action<string> arrived)
        {
            // Waits for any earlier run, so a second plan opened quickly is checked after the
            // first one finishes.
            await Gate.WaitAsync().ConfigureAwait(false);
            try
            {
                IReadOnlyList<MediaItem> library = ReadLibrary();
                IReadOnlyList<OnlineBackgroundAsset> catalog = await ReadCatalogAsync().ConfigureAwait(false);
                CatalogSeasonTags.Backfill(catalog, library);
                IReadOnlyList<PlanBackgroundJob> jobs = Decide(paths, library, catalog, OnlineBackgroundFiles.Folder());
                List<PlanBackgroundJob> downloads = jobs.Where(job => job.Download).ToList();
                List<string> missing = jobs.Where(job => job.Warn).Select(job => job.FileName).ToList();
                // Stills that cannot be had are logged once, before any download starts.
                LogMissing(jobs);
                if (downloads.Count == 0 && missing.Count == 0)
                {
                    // Nothing is missing, so the caller's own hand-off is the whole answer.
                    Post(ui, () => status?.Invoke(string.Empty));
                    return;
                }
                // The first status shows the downloading line plus the names already known to be
                // unobtainable.
                Post(ui, () => status?.Invoke(Status(downloads.Count > 0, missing)));

                foreach (PlanBackgroundJob job in downloads)
                {
                    // A file that appeared after Decide ran is reported as arrived without
                    // downloading it again.
                    if (File.Exists(job.LocalPath))
                    {
                        Post(ui, () => arrived?.Invoke(job.LocalPath));
                        continue;
                    }
                    // Rebuilt from the job, so the download uses the address, checksum and size
                    // Decide chose.
                    OnlineBackgroundAsset asset = new OnlineBackgroundAsset { FileName = job.FileName, Url = job.SourceUrl, Sha256 = job.Sha256, Bytes = job.Bytes };
                    OnlineBackgroundDownloadResult result;
                    try
                    {
                        result = await OnlineBackgroundClient.DownloadAsync(asset, OnlineBackgroundFiles.Folder()).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        SimpleFileLogger.LogWarning("A worship background could not be downloaded: " + job.StoredPath + ". " + ex.Message);
                        // A thrown download is turned into a network problem so it follows the
                        // same failure branch below.
                        result = new OnlineBackgroundDownloadResult { Problem = OnlineBackgroundDownloadProblem.Network };
                    }
                    // Success needs the result to say so and the file to exist on disk; otherwise
                    // the name joins the missing list once.
                    if (result.Succeeded && result.Path.Length > 0 && File.Exists(result.Path))
                    {
                        string saved = result.Path;
                        Post(ui, () => arrived?.Invoke(saved));
                    }
                    else
                    {
                        SimpleFileLogger.LogWarning("A worship background could not be downloaded: " + job.StoredPath + " (" + result.Problem + ")");
                        if (!missing.Contains(job.FileName, StringComparer.OrdinalIgnoreCase))
                        {
                            missing.Add(job.FileName);
                        }
                    }
                }
                // The final status drops the downloading line and lists every still that could not
                // be had, or is empty when all arrived.
                Post(ui, () => status?.Invoke(Status(false, missing)));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Worship backgrounds could not be checked. " + ex.Message);
                // An unexpected failure clears the status line instead of leaving the downloading
                // message showing.
                Post(ui, () => status?.Invoke(string.Empty));
            }
            finally
            {
                // Released in finally, so a failed run never blocks later requests.
                Gate.Release();
            }
        }

        /// <summary>
        /// A failed read gives an empty list, so Decide still works from the catalog alone.
        /// </summary>
        static IReadOnlyList<MediaItem> ReadLibrary()
        {
            try
            {
                return MediaLibraryDatabase.Instance.Search(string.Empty, string.Empty, out _);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The media library could not be read for plan backgrounds. " + ex.Message);
                return Array.Empty<MediaItem>();
            }
        }

        /// <summary>
        /// A failed read gives an empty list, so addresses from library rows still work.
        /// </summary>
        static async Task<IReadOnlyList<OnlineBackgroundAsset>> ReadCatalogAsync()
        {
            try
            {
                OnlineBackgroundSnapshot snapshot = await OnlineBackgroundClient.LoadAsync().ConfigureAwait(false);
                return snapshot.Assets ?? Array.Empty<OnlineBackgroundAsset>();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The background catalog could not be read for a worship plan. " + ex.Message);
                return Array.Empty<OnlineBackgroundAsset>();
            }
        }

        /// <summary>
        /// Runs the action on the UI thread: posted with BeginInvoke from a worker thread, run
        /// directly when already there, and skipped once the control is disposed.
        /// </summary>
        static void Post(Control ui, Action action)
        {
            try
            {
                if (ui.IsDisposed)
                {
                    return;
                }
                if (ui.InvokeRequired)
                {
                    ui.BeginInvoke(action);
                }
                else
                {
                    action.Invoke();
                }
            }
            catch (Exception)
            {
                // The preview control is already gone; the download finished after it closed.
            }
        }

        /// <summary>
        /// A row matches by its stored file name, by the file name of its storage location, or by
        /// the last segment of its source address.
        /// </summary>
        static MediaItem FindLibrary(IReadOnlyList<MediaItem> rows, string fileName)
        {
            MediaItem fallback = null;
            foreach (MediaItem item in rows)
            {
                bool same = Same(item.FileName, fileName)
                    || Same(Path.GetFileName(item.StorageLocation ?? string.Empty), fileName)
                    || UrlEndsWith(item.SourceUrl, fileName);
                if (same)
                {
                    // A row with a download address is preferred; the first match without one is the fallback.
                    if (Http(item.SourceUrl).Length > 0)
                    {
                        return item;
                    }
                    fallback ??= item;
                }
            }
            return fallback;
        }

        /// <summary>
        /// The first asset whose current or previous file name matches, so a renamed catalog file
        /// is still found under its old name.
        /// </summary>
        static OnlineBackgroundAsset FindAsset(IReadOnlyList<OnlineBackgroundAsset> assets, string fileName)
        {
            foreach (OnlineBackgroundAsset asset in assets)
            {
                if (Same(asset.FileName, fileName) || Same(asset.PreviousFileName, fileName))
                {
                    return asset;
                }
            }
            return null;
        }

        /// <summary>
        /// Only absolute addresses count; the last segment of the address path is compared with the
        /// file name.
        /// </summary>
        static bool UrlEndsWith(string url, string fileName)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && Same(Path.GetFileName(uri.AbsolutePath), fileName);
        }

        /// <summary>
        /// Returns the trimmed address only for absolute http or https URLs; anything else, file
        /// paths included, becomes empty, which the callers treat as no address.
        /// </summary>
        static string Http(string url)
        {
            string clean = (url ?? string.Empty).Trim();
            return Uri.TryCreate(clean, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp)
                ? clean
                : string.Empty;
        }

        /// <summary>
        /// A still path is non-blank, does not start with '#', is not a web address, and is either
        /// a backgrounds path or a picture or video file.
        /// </summary>
        static bool IsBackgroundFile(string path)
        {
            string clean = (path ?? string.Empty).Trim();
            if (clean.Length == 0 || clean.StartsWith('#'))
            {
                return false;
            }
            if (clean.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || clean.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return OnlineBackgroundFiles.IsBackgroundsPath(clean) || WorshipSlideBackground.IsPictureOrVideo(clean);
        }

        static bool SameFile(string path, string fileName)
        {
            return Same(Path.GetFileName(path ?? string.Empty), fileName);
        }

        /// <summary>
        /// A blank value on either side never matches, so two empty names are not taken as the same
        /// file.
        /// </summary>
        static bool Same(string left, string right)
        {
            return string.IsNullOrWhiteSpace(left) || string.IsNullOrWhiteSpace(right)
                ? false
                : string.Equals(left.Trim(), right.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Adds the trimmed path once, and only when it qualifies as a still.
        /// </summary>
        static void Add(List<string> found, HashSet<string> seen, string path)
        {
            string clean = (path ?? string.Empty).Trim();
            if (!IsBackgroundFile(clean) || !seen.Add(clean))
            {
                return;
            }
            found.Add(clean);
        }
    }
}
