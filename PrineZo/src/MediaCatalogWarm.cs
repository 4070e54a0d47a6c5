namespace PrineZo;

/// <summary>
/// <b>Media Library warm-up:</b> load the local library and our online
/// background list ONCE in the background when the app starts, keep the
/// results in memory, and give the window those same lists the instant it
/// opens.  Opening the window then shows what we already have instead of
/// waiting on the database and the network every single time, and a
/// background refresh puts anything that changed since into that list
/// afterwards.
/// </summary>
public static class MediaCatalogWarm
{
    /// <summary>Start the one background load for this run of the app.</summary>
    public static void Start()
    {
        // Only the first call starts a load; the exchange makes a second or concurrent call return
        // at once, so the warm-up runs once per process.
        if (System.Threading.Interlocked.Exchange(ref _started, 1) != 0)
        {
            return;
        }
        // Captured on the calling thread so Load can post the grid install back to it; when Start
        // is called off the UI thread this is null and no grid is installed.
        _ui = System.Threading.SynchronizationContext.Current;
        System.Threading.Tasks.Task.Run(Load);
    }

    /// <summary>The library we already loaded, if warm-up has one ready.</summary>
    public static bool TryLibrary(out MediaLibraryBrowse browse)
    {
        lock (Gate)
        {
            // An empty library counts as not ready, so the window reads the database itself rather
            // than showing an empty grid.
            if (_library == null || !string.IsNullOrEmpty(_library.Error) || _library.Items.Count == 0)
            {
                browse = new MediaLibraryBrowse();
                return false;
            }
            browse = _library;
            return true;
        }
    }

    /// <summary>The online list and kept thumbnails, if warm-up has them.</summary>
    public static bool TryOnline(out OnlineBackgroundSnapshot snapshot)
    {
        lock (Gate)
        {
            if (_online == null)
            {
                snapshot = new OnlineBackgroundSnapshot();
                return false;
            }
            snapshot = _online;
            return true;
        }
    }

    /// <summary>Drop the kept list so a save makes the next open read the new one.</summary>
    public static void Invalidate()
    {
        lock (Gate)
        {
            // Only the library is dropped; the online snapshot and the signature stay, so a later
            // RefreshIfChanged still compares against the last stored ids.
            _library = null;
        }
    }

    /// <summary>Keep a freshly loaded library for the next open.</summary>
    public static void Store(MediaLibraryBrowse browse)
    {
        // A failed read is never kept, so an error never replaces a good library.
        if (browse == null || !string.IsNullOrEmpty(browse.Error))
        {
            return;
        }
        lock (Gate)
        {
            _library = browse;
            _signature = Signature(browse.Items);
        }
    }

    /// <summary>
    /// Reread the library in the background and, only if something was added or
    /// removed, hand the new list to the window.  Usually nothing changed and
    /// nothing is repainted at all.
    /// </summary>
    public static void RefreshIfChanged(Action onChanged)
    {
        System.Threading.Tasks.Task.Run(
            () =>
            {
                // Runs on a pool thread; onChanged is invoked on that thread too, so a caller that
                // touches controls must marshal to the UI itself.
                MediaLibraryBrowse read = ReadLibrary();
                // A failed reread leaves the kept list as it is and raises nothing.
                if (!string.IsNullOrEmpty(read.Error))
                {
                    return;
                }
                bool changed;
                lock (Gate)
                {
                    // Compared under the lock so a concurrent Store or Load cannot slip between
                    // the compare and the swap.
                    string signature = Signature(read.Items);
                    // Only the set of ids is compared: an edit that keeps the same ids, such as a
                    // renamed title or changed tags, counts as unchanged and is not handed over.
                    changed = !string.Equals(signature, _signature, StringComparison.Ordinal);
                    if (changed)
                    {
                        _library = read;
                        _signature = signature;
                    }
                }
                if (changed)
                {
                    onChanged?.Invoke();
                }
            });
    }

    private static void Load()
    {
        try
        {
            // The library is read before the online list, so a slow network only delays the online
            // part of the same warm-up, not the database read.
            MediaLibraryBrowse library = ReadLibrary();
            OnlineBackgroundSnapshot online =
                OnlineBackgroundClient.LoadAsync(CancellationToken.None).GetAwaiter().GetResult();
            // Thumbnails are filled before the snapshot is published, so the window never sees a
            // snapshot whose thumbs are still being written.
            RememberThumbs(online);
            lock (Gate)
            {
                if (string.IsNullOrEmpty(library.Error))
                {
                    _library = library;
                    _signature = Signature(library.Items);
                }
                // The online snapshot is kept even when the library read failed.
                _online = online;
            }
            if (string.IsNullOrEmpty(library.Error))
            {
                // Runs outside the lock; it reads the kept online assets and library items while
                // other threads may already be using them.
                PrineZo.CatalogSeasonTags.Backfill(online.Assets, library.Items);
            }
            // The window's controls live on the UI thread, so the grid is
            // installed there.
            _ui?.Post(_ => FormMediaLibrary.InstallWarmGrid(), null);
        }
        catch (Exception e)
        {
            // Any failure ends the warm-up silently; the window then falls back to loading on open
            // because TryLibrary and TryOnline report nothing ready.
            SimpleFileLogger.LogError("Media Library warm-up did not finish.", e);
        }
    }

    /// <summary>
    /// Fill in the online thumbnails from the disk cache; those still missing
    /// are fetched from the network when online, for at most two minutes.
    /// </summary>
    private static void RememberThumbs(OnlineBackgroundSnapshot snapshot)
    {
        string folder = OnlineBackgroundFiles.Folder();
        List<OnlineBackgroundAsset> misses = new List<OnlineBackgroundAsset>();
        foreach (OnlineBackgroundAsset asset in snapshot.Assets)
        {
            // A thumb already carried by the snapshot is kept and never read again.
            if (asset.Thumb is { Length: > 0 })
            {
                continue;
            }
            byte[] disk = OnlineBackgroundClient.ReadCachedThumb(folder, asset.FileName);
            if (disk is { Length: > 0 })
            {
                asset.Thumb = disk;
            }
            else if (!snapshot.Offline)
            {
                misses.Add(asset);
            }
        }
        // The deadline is checked before each fetch, not during one, so a single slow fetch can
        // run past the two minutes.
        DateTime stop = DateTime.UtcNow.AddMinutes(2);
        foreach (OnlineBackgroundAsset asset in misses)
        {
            if (DateTime.UtcNow > stop)
            {
                break;
            }
            byte[] fetched = OnlineBackgroundClient
                .FetchThumbAsync(folder, asset.FileName, asset.ThumbUrl, null,
                    CancellationToken.None).GetAwaiter().GetResult();
            if (fetched is { Length: > 0 })
            {
                asset.Thumb = fetched;
            }
        }
    }

    private static MediaLibraryBrowse ReadLibrary()
    {
        MediaLibraryDatabase database = MediaLibraryDatabase.Instance;
        // An empty query with "All" is the full library; collections and inbox count are read only
        // when that search succeeded.
        IReadOnlyList<MediaItem> items = database.Search(string.Empty, "All", out string error);
        return new MediaLibraryBrowse
        {
            Items = items,
            Collections = string.IsNullOrEmpty(error) ? database.ListCollections() : Array.Empty<MediaCollection>(),
            InboxCount = string.IsNullOrEmpty(error) ? database.CountInbox() : 0,
            Error = error ?? string.Empty,
        };
    }

    /// <summary>Just the sorted ids -- enough to know whether anything changed.</summary>
    private static string Signature(IReadOnlyList<MediaItem> items)
    {
        var ids = new List<int>(items.Count);
        foreach (MediaItem item in items)
        {
            ids.Add(item.Id);
        }
        // Sorted so the same items in a different order give the same signature, e.g. ids 7,3,5
        // and 5,7,3 both give "3,5,7".
        ids.Sort();
        return string.Join(',', ids);
    }

    private static readonly object Gate = new object();
    private static int _started;
    private static MediaLibraryBrowse _library;
    private static OnlineBackgroundSnapshot _online;
    private static string _signature = string.Empty;
    private static System.Threading.SynchronizationContext _ui;
}
