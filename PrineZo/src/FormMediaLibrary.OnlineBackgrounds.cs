/*
 * Merges a remote catalog of free backgrounds into the media library form, turning each catalog
 * asset into a card with a negative synthetic id beside the local rows, which have positive ids.
 * EnsureOnlineCatalog fills _onlineSnapshot, and until that happens IncludeFreeBackgrounds,
 * FindAsset and the thumbnail methods do nothing. Loads, thumbnail fetches, still fetches and
 * downloads run on Task.Run and come back through BeginInvoke, and each one rechecks IsDisposed
 * and a generation counter so that stale results are dropped. All of them share the _onlineCts
 * token that StopOnlineBackgroundWork cancels. A download goes from StartBackgroundDownload to
 * FinishBackgroundDownload and StoreDownloadedBackground, then either ends a pick or refreshes the
 * catalog onto the stored row.
 */
using Microsoft.Win32;
using PrineZo.Security;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Net;
using System.Runtime.Versioning;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace PrineZo
{
    public partial class FormMediaLibrary : Form
    {

        /// <summary>
        /// Creates the Download button hidden; ApplyOnlineChrome shows it only while an online card
        /// is selected, and its click goes through the parameterless StartBackgroundDownload, which
        /// checks the busy, offline and selection state again.
        /// </summary>
        private void BuildFreeBackgroundDownload()
        {
            _downloadBackground = new RockPillButton
            {
                Name = "ButtonDownloadBackground",
                Text = Strings.Get("Media_ButtonDownload"),
                CenterText = true,
                Font = new Font("Segoe UI Semibold", 15F),
                ForeColor = Color.White,
                Location = new Point(264, 444),
                Size = new Size(120, 48),
                Visible = false
            };
            _downloadBackground.SetChromeFace(MediaCapsuleColors.SaveGreen);
            LorleVelToolTips.Set(
                _downloadBackground,
                "Media_ButtonDownload_ToolTip");
            _downloadBackground.Click += (_, _) => StartBackgroundDownload();
            CardEditor.Controls.Add(_downloadBackground);
        }

        /// <summary>
        /// Gives Save and Save link the save-green face and Play the view-blue face, with white
        /// text, after turning off their primary and light styles.
        /// </summary>
        private void ApplyMediaCapsuleColors()
        {
            ButtonSave.IsPrimary = false;
            ButtonSave.IsLight = false;
            ButtonSave.ForeColor = Color.White;
            ButtonSave.SetChromeFace(MediaCapsuleColors.SaveGreen);
            ButtonSaveLink.IsPrimary = false;
            ButtonSaveLink.IsLight = false;
            ButtonSaveLink.ForeColor = Color.White;
            ButtonSaveLink.SetChromeFace(MediaCapsuleColors.SaveGreen);
            ButtonPlay.IsPrimary = false;
            ButtonPlay.IsLight = false;
            ButtonPlay.ForeColor = Color.White;
            ButtonPlay.SetChromeFace(MediaCapsuleColors.ViewBlue);
        }

        /// <summary>
        /// Cancels the shared token so every pending load, thumbnail fetch and download sees
        /// cancellation, and swallows any exception Cancel throws, then tears down the clip view.
        /// </summary>
        private void StopOnlineBackgroundWork()
        {
            try { _onlineCts.Cancel(); }
            catch (Exception) { }
            StopClipPreview();
            if (_clipView != null)
            {
                // The field is cleared before Dispose, so StartClipAsync and AlignClipPreview,
                // which test _clipView for null, leave the disposed view alone.
                var view = _clipView;
                _clipView = null;
                _clipReady = false;
                view.Dispose();
            }
        }

        /// <summary>
        /// Adds online assets to the caller's list in place, in one of two modes: with
        /// everyCategory the list is replaced by OnlineBackgroundCards.Combine of rows and assets;
        /// otherwise assets are added only when the kind combo allows catalog backgrounds and each
        /// one passes the kind and search filters.
        /// </summary>
        private void IncludeFreeBackgrounds(
            System.Collections.Generic.List<MediaItem> matched,
            bool everyCategory = false)
        {
            if (_screenSample)
            {
                return;
            }
            // Reads the field once, so the checks and the loop below all use the same snapshot
            // even if a load replaces it.
            var snapshot = _onlineSnapshot;
            if (snapshot == null)
            {
                return;
            }
            if (!everyCategory && !MediaKinds.AllowsCatalogBackgrounds(ComboKind.Text))
            {
                return;
            }
            if (everyCategory)
            {
                var merged = OnlineBackgroundCards.Combine(
                    matched,
                    snapshot.Assets);
                // Clearing and refilling keeps the caller's list object, so whatever the caller
                // holds sees the merged rows.
                matched.Clear();
                matched.AddRange(merged);
                return;
            }
            // Local background rows whose files are missing on this PC are removed before the
            // online cards are added.
            HideCatalogFilesMissingHere(matched);
            foreach (var asset in snapshot.Assets)
            {
                // Assets that already have a local row are skipped, so the same background never
                // shows as both a local card and an online card.
                if (CatalogHas(asset)) continue;
                var item = asset.ToMediaItem();
                if (!everyCategory
                    && !MediaKinds.Matches(item, ComboKind.Text))
                {
                    continue;
                }
                // Runs the single item through the catalog filter with the search box text and
                // _rightsUse; an empty result means the search or rights rules reject it.
                if (!everyCategory && MediaCatalogFilter.Match(
                    new[] { item },
                    TextBoxSearch.Text,
                    "All",
                    _rightsUse).Count == 0)
                {
                    continue;
                }
                matched.Add(item);
            }
        }

        /// <summary>
        /// With no local catalog loaded, nothing counts as present, so every asset appears as an
        /// online card.
        /// </summary>
        private bool CatalogHas(OnlineBackgroundAsset asset)
        {
            if (_catalogItems == null) return false;
            return OnlineBackgroundCards.RepresentedOnThisPc(
                _catalogItems,
                asset);
        }

        private void HideCatalogFilesMissingHere(
            List<MediaItem> rows)
        {
            // When no snapshot has loaded, null is passed as the asset list.
            OnlineBackgroundCards.RemoveMissingBackgrounds(
                rows,
                _onlineSnapshot?.Assets,
                "Background");
        }

        /// <summary>
        /// Linear scan that returns the first asset OnlineBackgroundNames.MatchesLocal pairs with
        /// the item, or null when there is no item or no snapshot.
        /// </summary>
        private OnlineBackgroundAsset AssetFor(MediaItem item)
        {
            if (item == null || _onlineSnapshot == null)
            {
                return null;
            }
            foreach (var asset in _onlineSnapshot.Assets)
            {
                if (OnlineBackgroundNames.MatchesLocal(item, asset))
                {
                    return asset;
                }
            }
            return null;
        }

        /// <summary>
        /// Starts the catalog load at most once per form, guarded by _onlineStarted. A warm cached
        /// snapshot is used at once; otherwise the load runs in the background and its result is
        /// applied on the UI thread.
        /// </summary>
        private void EnsureOnlineCatalog()
        {
            if (_screenSample || _onlineStarted || IsDisposed) return;
            if (MediaCatalogWarm.TryOnline(out var warmed))
            {
                _onlineStarted = true;
                _onlineSnapshot = warmed;
                _onlineOffline = warmed.Offline;
                return;
            }
            // The flag is set before the task starts, so repeated calls during the load do not
            // start a second one.
            _onlineStarted = true;
            var token = _onlineCts.Token;
            Task.Run(
                async () => await OnlineBackgroundClient
                    .LoadAsync(token)
                    .ConfigureAwait(false),
                token).ContinueWith(task =>
            {
                // The continuation runs on a pool thread, so a closed form or a cancelled token
                // ends it before anything is marshalled.
                if (IsDisposed || token.IsCancellationRequested) return;
                // BeginInvoke throws once the window handle is gone, and the catch below silently
                // drops the result in that case.
                try
                {
                    BeginInvoke(new Action(() =>
                    {
                        // On a failed or cancelled load with no earlier snapshot, the catalog
                        // counts are marked ready, so the library can still render with local rows
                        // only.
                        if (IsDisposed || task.IsFaulted || task.IsCanceled)
                        {
                            if (!IsDisposed
                                && _onlineSnapshot == null)
                            {
                                _catalogCountsReady = true;
                                if (Visible)
                                {
                                    QueueCatalogRefresh(
                                        _selectedId);
                                }
                            }
                            return;
                        }
                        var incoming = task.Result;
                        // A refresh is queued only when the asset count, Version or Generated
                        // differs. For example, a reload with the same 40 assets and version but a
                        // new Generated string still counts as changed.
                        var changed = _onlineSnapshot == null
                            || _onlineSnapshot.Assets.Count
                                != incoming.Assets.Count
                            || _onlineSnapshot.Version
                                != incoming.Version
                            || !string.Equals(
                                _onlineSnapshot.Generated,
                                incoming.Generated,
                                StringComparison.Ordinal);
                        _onlineSnapshot = incoming;
                        _onlineOffline = incoming.Offline;
                        // Season tags from the incoming assets are copied onto the matching local
                        // catalog items.
                        CatalogSeasonTags.Backfill(
                            incoming.Assets,
                            _catalogItems);
                        if (changed && Visible) QueueCatalogRefresh(_selectedId);
                    }));
                }
                catch (Exception) { }
            });
        }

        /// <summary>
        /// Fetches missing thumbnails only for the visible online cards (negative ids), either from
        /// the local cache when offline or from the network.
        /// </summary>
        private void QueueOnlineThumbs(IReadOnlyList<MediaItem> visible)
        {
            if (_screenSample || _onlineSnapshot == null || visible.Count == 0) return;
            var pending = new List<OnlineBackgroundAsset>();
            foreach (var item in visible)
            {
                if (item.Id >= 0) continue;
                var asset = FindAsset(item.Id);
                if (asset != null && (asset.Thumb == null || asset.Thumb.Length == 0)) pending.Add(asset);
            }
            if (pending.Count == 0) return;
            // Bumping the generation makes any earlier batch stop at its next check, so only the
            // newest visible set keeps loading.
            var generation = ++_thumbGeneration;
            var offline = _onlineOffline;
            var folder = OnlineBackgroundFiles.Folder();
            var token = _onlineCts.Token;
            Task.Run(async () =>
            {
                foreach (var asset in pending)
                {
                    // Checked before each asset, so scrolling to a new set or cancelling stops the
                    // loop between fetches.
                    if (generation != _thumbGeneration || token.IsCancellationRequested) return;
                    var bytes = offline
                        ? OnlineBackgroundClient.ReadCachedThumb(folder, asset.FileName)
                        : await OnlineBackgroundClient
                            .FetchThumbAsync(folder, asset.FileName, asset.ThumbUrl, null, token)
                            .ConfigureAwait(false);
                    if (bytes == null || bytes.Length == 0 || generation != _thumbGeneration) continue;
                    // Stored on the asset, so later redraws and MirrorOnlineStill reuse the bytes
                    // without fetching again.
                    asset.Thumb = bytes;
                    // If BeginInvoke fails because the form has gone, the whole batch ends.
                    try { BeginInvoke(new Action(() => ApplyOnlineThumb(asset.SyntheticId, bytes))); }
                    catch (Exception) { return; }
                }
            }, token);
        }

        /// <summary>
        /// Finds local background rows with an empty thumbnail, builds a thumbnail for each in the
        /// background, shows it on the card and saves it to the database, so the next load already
        /// has it.
        /// </summary>
        private void RepairBlankBackgrounds(
            IReadOnlyList<MediaItem> items)
        {
            if (_screenSample || _onlineSnapshot == null
                || items.Count == 0)
            {
                return;
            }
            var jobs = new List<MediaItem>();
            foreach (var item in items)
            {
                if (item.Id > 0
                    && item.Thumbnail.Length == 0
                    && string.Equals(
                        item.Kind,
                        "Background",
                        StringComparison.OrdinalIgnoreCase))
                {
                    jobs.Add(item);
                }
            }
            if (jobs.Count == 0)
            {
                return;
            }
            // A newer repair call raises this counter, and this run then stops before its next
            // item and drops any result it has not yet shown.
            var generation = ++_repairGeneration;
            var folder = OnlineBackgroundFiles.Folder();
            // The asset list is captured before the task starts, so a snapshot replaced meanwhile
            // does not change the list being scanned.
            var assets = _onlineSnapshot.Assets;
            var offline = _onlineOffline;
            Task.Run(async () =>
            {
                foreach (var item in jobs)
                {
                    if (generation != _repairGeneration)
                    {
                        return;
                    }
                    OnlineBackgroundAsset asset = null;
                    foreach (var candidate in assets)
                    {
                        if (OnlineBackgroundNames.MatchesLocal(
                            item,
                            candidate))
                        {
                            asset = candidate;
                            break;
                        }
                    }
                    // With a matching asset, the thumbnail comes from the downloaded copy or the
                    // catalog folder; without one, it is read from the row's own stored file.
                    var bytes = asset == null
                        ? OnlineBackgroundThumbs.FromFile(
                            item.StorageLocation)
                        : OnlineBackgroundThumbs.ForDownload(
                            asset,
                            item.StorageLocation,
                            folder);
                    // The network fetch is tried only when nothing local worked and the app is
                    // online. It uses CancellationToken.None, so only the generation checks around
                    // it bound it.
                    if (bytes.Length == 0 && asset != null && !offline)
                    {
                        var fetched = await OnlineBackgroundClient
                            .FetchThumbAsync(
                                folder,
                                asset.FileName,
                                asset.ThumbUrl,
                                null,
                                System.Threading.CancellationToken.None)
                            .ConfigureAwait(false);
                        // Fetched bytes are kept only if OnlineBackgroundThumbs.IsImage accepts
                        // them.
                        if (fetched != null
                            && OnlineBackgroundThumbs.IsImage(fetched))
                        {
                            bytes = fetched;
                        }
                    }
                    if (bytes.Length == 0
                        || generation != _repairGeneration)
                    {
                        continue;
                    }
                    var id = item.Id;
                    var shown = bytes;
                    try
                    {
                        BeginInvoke(new Action(() =>
                        {
                            // Checked again on the UI thread, because a newer repair may have
                            // started while this delegate waited in the queue.
                            if (IsDisposed
                                || generation != _repairGeneration)
                            {
                                return;
                            }
                            foreach (var card in _cards)
                            {
                                if (card.ItemId != id) continue;
                                card.SetImage(shown);
                                break;
                            }
                            if (!_screenSample)
                            {
                                _database.SaveThumbnail(id, shown);
                            }
                        }));
                    }
                    catch (Exception) { return; }
                }
            });
        }

        /// <summary>
        /// Puts the bytes on the first card with that id, and into the preview as well when that
        /// card is selected.
        /// </summary>
        private void ApplyOnlineThumb(int id, byte[] bytes)
        {
            if (IsDisposed) return;
            foreach (var card in _cards)
            {
                if (card.ItemId != id) continue;
                card.SetImage(bytes);
                break;
            }
            if (_selectedId == id) ReplacePreview(bytes);
        }

        /// <summary>
        /// Ids of zero or more are database rows, so the lookup returns null without scanning; only
        /// negative synthetic ids can match an asset.
        /// </summary>
        private OnlineBackgroundAsset FindAsset(int id)
        {
            if (id >= 0 || _onlineSnapshot == null) return null;
            foreach (var asset in _onlineSnapshot.Assets)
            {
                if (asset.SyntheticId == id) return asset;
            }
            return null;
        }

        /// <summary>
        /// Sets the editor buttons for the selected item. Local items get Save back, the normal
        /// layout and no clip. Online items hide Save, disable Delete, show the still and either an
        /// offline note or a preview label, and start the clip for videos.
        /// </summary>
        private void ApplyOnlineChrome(MediaItem item)
        {
            var asset = item == null ? null : FindAsset(item.Id);
            var online = asset != null;
            if (_downloadBackground != null)
            {
                _downloadBackground.Visible = online;
                // Download stays visible but is disabled while offline or while another download
                // runs.
                _downloadBackground.Enabled = online
                    && !_onlineOffline && !_downloadBusy;
                if (online)
                {
                    _downloadBackground.BringToFront();
                }
            }
            if (!online)
            {
                ButtonSave.Visible = true;
                RestorePreviewHeight();
                StopClipPreview();
                return;
            }
            ButtonSave.Visible = false;
            ButtonDelete.Enabled = false;
            // Choose works on an online card only in choose mode and only when a download is
            // possible, because choosing means downloading first.
            ButtonChoose.Enabled = _choose
                && !_onlineOffline && !_downloadBusy;
            var video = asset.IsVideo;
            ButtonPlay.Visible = video;
            ButtonPlay.Enabled = video && !_onlineOffline;
            if (video) ButtonPlay.BringToFront();
            MirrorOnlineStill(item, asset);
            if (_onlineOffline)
            {
                LabelDuration.Text = Strings.Get("Media_OnlineOffline");
                StopClipPreview();
                return;
            }
            // Stopping first invalidates any earlier clip or still, and PlayClip then starts a
            // fresh generation.
            StopClipPreview();
            LabelDuration.Text = video
                ? Strings.Get("Media_OnlinePreview")
                : Strings.Get("Media_OnlineStill");
            if (video)
            {
                PlayClip(asset.PreviewUrl);
            }
        }

        /// <summary>
        /// Picks the preview in this order: the asset's fetched thumbnail, then the item's full
        /// image data, then its thumbnail, then the card's own still. The preview is replaced only
        /// if one of these has bytes.
        /// </summary>
        private void MirrorOnlineStill(
            MediaItem item,
            OnlineBackgroundAsset asset)
        {
            var preview = asset.Thumb ?? Array.Empty<byte>();
            if (preview.Length == 0 && item != null)
            {
                preview = item.ImageData.Length > 0
                    ? item.ImageData
                    : item.Thumbnail;
            }
            if (preview.Length == 0)
            {
                preview = CardStill(item?.Id ?? asset.SyntheticId);
            }
            if (preview.Length > 0)
            {
                ReplacePreview(preview);
            }
        }

        /// <summary>
        /// Returns true whenever the selection is an online asset, even when nothing plays because
        /// it is a still or the app is offline, so the caller treats the request as handled.
        /// </summary>
        private bool PlayOnlinePreview()
        {
            var asset = FindAsset(_selectedId);
            if (asset == null) return false;
            if (asset.IsVideo && !_onlineOffline)
            {
                PlayClip(asset.PreviewUrl);
            }
            return true;
        }

        /// <summary>
        /// Shows a looping video preview over the picture box in one WebView2 that is created on
        /// first use and reused. Only absolute http or https addresses are played.
        /// </summary>
        private void PlayClip(string url)
        {
            if (IsDisposed || !IsPreviewAddress(url)) return;
            // Raising the still generation keeps a still that is still downloading from replacing
            // the preview under the clip.
            _stillGeneration++;
            FitPreviewForClip(true);
            var generation = ++_clipGeneration;
            if (_clipView == null)
            {
                _clipView = new Microsoft.Web.WebView2.WinForms.WebView2
                {
                    Name = "WebBackgroundPreview",
                    Bounds = PicturePreview.Bounds
                };
                WebView2Release.Watch(_clipView);
                CardEditor.Controls.Add(_clipView);
            }
            _clipView.Bounds = PicturePreview.Bounds;
            _clipView.Visible = true;
            _clipView.BringToFront();
            // Not awaited; StartClipAsync handles and logs its own failures.
            StartClipAsync(url, generation);
        }

        /// <summary>
        /// Initializes the WebView2 once, then loads the clip page. ConfigureAwait(true) resumes on
        /// the UI thread, which the control requires.
        /// </summary>
        private async Task StartClipAsync(string url, int generation)
        {
            if (_clipView == null) return;
            try
            {
                if (!_clipReady)
                {
                    await GraphicsWebView.Ensure(
                            _clipView,
                            "Media Library",
                            _clipView.Name)
                        .ConfigureAwait(true);
                    _clipReady = true;
                }
                // Initialization can take a while; if another clip or StopClipPreview raised the
                // generation meanwhile, this older call returns without navigating.
                if (generation != _clipGeneration || _clipView == null
                    || IsDisposed) return;
                _clipView.NavigateToString(ClipHtml(url));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(
                    "A free background preview could not play.",
                    ex);
                // Only the current clip tears the preview down on error, so an older failing call
                // cannot stop a newer clip.
                if (generation == _clipGeneration && !IsDisposed)
                {
                    StopClipPreview();
                }
            }
        }

        /// <summary>
        /// Raising both generations cancels pending clip starts and still fetches. Navigating to an
        /// empty page stops playback and is done only once the view is initialized.
        /// </summary>
        private void StopClipPreview()
        {
            _clipGeneration++;
            _stillGeneration++;
            if (_clipView != null)
            {
                _clipView.Visible = false;
                if (_clipReady)
                {
                    try { _clipView.NavigateToString("<html><body></body></html>"); }
                    catch (Exception) { }
                }
            }
            RestorePreviewHeight();
        }

        /// <summary>
        /// Does nothing while a slide thumbnail is shown. With false it re-lays out the editor
        /// details; with true it lines the clip view up over the picture box and brings it to the
        /// front.
        /// </summary>
        private void FitPreviewForClip(bool clip)
        {
            if (_slideThumb != null || PicturePreview == null)
            {
                return;
            }
            if (!clip)
            {
                PlaceEditorDetails();
                return;
            }
            if (_clipView != null)
            {
                _clipView.Bounds = PicturePreview.Bounds;
                _clipView.BringToFront();
            }
        }

        private void RestorePreviewHeight()
        {
            if (_slideThumb != null) return;
            PlaceEditorDetails();
        }

        /// <summary>
        /// Lines the clip view up with the picture box again when it is shown, for use after the
        /// layout changes.
        /// </summary>
        private void AlignClipPreview()
        {
            if (_clipView == null || !_clipView.Visible
                || PicturePreview == null)
            {
                return;
            }
            _clipView.Bounds = PicturePreview.Bounds;
            _clipView.BringToFront();
        }

        /// <summary>
        /// Shows the cached thumbnail at once, then downloads the full image with a 20-second
        /// timeout and swaps it in if this is still the newest still request.
        /// </summary>
        private void ShowOnlineStill(OnlineBackgroundAsset asset)
        {
            var generation = ++_stillGeneration;
            if (asset.Thumb != null && asset.Thumb.Length > 0)
            {
                ReplacePreview(asset.Thumb);
            }
            var url = asset.Url;
            var token = _onlineCts.Token;
            Task.Run(
                async () => await OnlineBackgroundClient.ReadBytesAsync(
                        url,
                        TimeSpan.FromSeconds(20),
                        token)
                    .ConfigureAwait(false),
                token).ContinueWith(task =>
            {
                // A faulted or cancelled read gives null bytes, and the preview keeps the
                // thumbnail.
                if (IsDisposed || generation != _stillGeneration) return;
                var bytes = task.Status == TaskStatus.RanToCompletion
                    ? task.Result : null;
                if (bytes == null || bytes.Length == 0) return;
                try
                {
                    BeginInvoke(new Action(() =>
                    {
                        // Checked again on the UI thread, because a clip or a newer still may have
                        // started while the delegate was queued.
                        if (IsDisposed || generation != _stillGeneration) return;
                        ReplacePreview(bytes);
                    }));
                }
                catch (Exception) { }
            });
        }

        private void StartBackgroundDownload()
        {
            if (_downloadBusy || _onlineOffline || _downloadBackground == null) return;
            var asset = FindAsset(_selectedId);
            if (asset == null) return;
            StartBackgroundDownload(asset);
        }

        /// <summary>
        /// Downloads one asset at a time, with _downloadBusy as the lock, reports progress in the
        /// duration label, and hands the result to FinishBackgroundDownload on the UI thread.
        /// </summary>
        private void StartBackgroundDownload(
            OnlineBackgroundAsset asset)
        {
            if (asset == null || _downloadBusy || _onlineOffline
                || _downloadBackground == null) return;
            _downloadBusy = true;
            _downloadBackground.Enabled = false;
            var id = asset.SyntheticId;
            // The id of an existing local row for the same asset, so progress also shows when that
            // local row is selected instead of the online card.
            var shared = OnlineBackgroundNames.SharedRowId(
                _catalogItems, asset);
            var folder = OnlineBackgroundFiles.Folder();
            // Progress<T> captures the UI synchronization context when it is created here, so this
            // callback runs on the UI thread.
            var progress = new Progress<OnlineBackgroundProgress>(report =>
            {
                if (!IsDisposed && (_selectedId == id || _selectedId == shared))
                {
                    LabelDuration.Text = string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.Get("Media_DownloadProgress"),
                        report.Percent);
                }
            });
            var token = _onlineCts.Token;
            Task.Run(
                async () => await OnlineBackgroundClient.DownloadAsync(
                        asset,
                        folder,
                        progress,
                        token)
                    .ConfigureAwait(false),
                token).ContinueWith(task =>
            {
                // Maps the task's outcome to a result: cancellation becomes Canceled, any fault
                // becomes Network, and otherwise the client's own result is used.
                OnlineBackgroundDownloadResult result;
                if (task.IsCanceled || token.IsCancellationRequested)
                {
                    result = new OnlineBackgroundDownloadResult
                    {
                        Problem = OnlineBackgroundDownloadProblem.Canceled
                    };
                }
                else if (task.IsFaulted)
                {
                    result = new OnlineBackgroundDownloadResult
                    {
                        Problem = OnlineBackgroundDownloadProblem.Network
                    };
                }
                else result = task.Result;
                // If BeginInvoke fails, the busy flag is cleared here directly, so downloads do
                // not stay blocked.
                try
                {
                    BeginInvoke(new Action(() =>
                        FinishBackgroundDownload(id, asset, result)));
                }
                catch (Exception) { _downloadBusy = false; }
            });
        }

        /// <summary>
        /// Clears the busy flag first on every path, then either ends a pick with the stored row or
        /// refreshes the catalog to show it. Every failure clears _acceptDownloadedPick.
        /// </summary>
        private void FinishBackgroundDownload(
            int id,
            OnlineBackgroundAsset asset,
            OnlineBackgroundDownloadResult result)
        {
            _downloadBusy = false;
            if (IsDisposed) return;
            if (_downloadBackground != null)
            {
                // Enabled again only if the current selection, which may have changed during the
                // download, is still an online asset.
                _downloadBackground.Enabled = !_onlineOffline
                    && FindAsset(_selectedId) != null;
            }
            if (result.Problem == OnlineBackgroundDownloadProblem.Canceled)
            {
                _acceptDownloadedPick = false;
                return;
            }
            if (!result.Succeeded)
            {
                _acceptDownloadedPick = false;
                // The failure text is shown only if the downloaded card is still selected. A Hash
                // problem gets the mismatch message, and everything else gets the generic stopped
                // message.
                if (_selectedId == id)
                {
                    LabelDuration.Text = result.Problem
                        == OnlineBackgroundDownloadProblem.Hash
                        ? Strings.Get("Media_DownloadMismatch")
                        : Strings.Get("Media_DownloadStopped");
                }
                return;
            }
            var dbId = StoreDownloadedBackground(asset, result.Path);
            if (dbId <= 0)
            {
                _acceptDownloadedPick = false;
                if (_selectedId == id)
                {
                    LabelDuration.Text = Strings.Get(
                        "Media_DownloadNotAdded");
                }
                return;
            }
            // In choose mode the stored row is returned as the dialog result if CanReturn accepts
            // it; otherwise the flow falls through to a normal refresh.
            if (_acceptDownloadedPick && _picking)
            {
                _acceptDownloadedPick = false;
                var chosen = OnlineBackgroundFiles.ForThisComputer(
                    FullItem(dbId),
                    asset);
                CopyCatalogRights(chosen);
                if (CanReturn(chosen))
                {
                    _chosen = chosen;
                    FinishPick(DialogResult.OK);
                    return;
                }
            }
            _acceptDownloadedPick = false;
            if (asset.IsVideo)
            {
                // Video downloads make the refresh open the background-videos collection.
                _preferredCollectionKey = "background-videos";
            }
            // The forced refresh selects the new row and scrolls it into view.
            _scrollToKept = true;
            QueueCatalogRefresh(dbId, force: true);
        }

        /// <summary>
        /// Choosing an online card first downloads it; the accept flag tells
        /// FinishBackgroundDownload to close the dialog with the stored row.
        /// </summary>
        private void BeginChooseDownload()
        {
            if (!_choose || _downloadBusy) return;
            var asset = FindAsset(_selectedId);
            if (asset == null) return;
            if (_onlineOffline)
            {
                LabelDuration.Text = Strings.Get("Media_OnlineOffline");
                return;
            }
            _acceptDownloadedPick = true;
            StartBackgroundDownload();
        }

        /// <summary>
        /// Returns the database row id for the downloaded file, or -1 when it can be stored neither
        /// as an image nor as a file reference. A row already linked to the asset is reused and
        /// gets no new row.
        /// </summary>
        private int StoreDownloadedBackground(
            OnlineBackgroundAsset asset,
            string path)
        {
            var tags = asset.LibraryTags;
            var notes = OnlineBackgroundNames.LibraryNotes(asset.CreditLine);
            // The uploader is the signed-in app user, or the Windows account name when there is
            // none.
            var uploaded = UserContext.Current?.Username
                ?? WindowsIdentity.GetCurrent().Name;
            var poster = OnlineBackgroundThumbs.ForDownload(
                asset,
                path,
                OnlineBackgroundFiles.Folder());
            var sharedId = OnlineBackgroundNames.SharedRowId(
                _catalogItems,
                asset);
            if (sharedId > 0)
            {
                // The shared row only gets a new poster and season tags; its rights are left as
                // they are.
                if (poster.Length > 0)
                {
                    _database.SaveThumbnail(sharedId, poster);
                }
                CatalogSeasonTags.Apply(sharedId, asset);
                return sharedId;
            }
            int dbId;
            // Still images within MaxStoredImageBytes that MediaImagePrep can prepare are stored
            // inline; videos and larger or unpreparable images are stored as file references.
            if (!asset.IsVideo
                && new FileInfo(path).Length
                    <= MediaImagePrep.MaxStoredImageBytes
                && MediaImagePrep.TryPrepare(path, out var prepared, out _))
            {
                // The prepared record is rebuilt with every field copied just to swap in the
                // poster, used only when preparation produced no thumbnail.
                if (prepared.Thumbnail.Length == 0 && poster.Length > 0)
                {
                    prepared = new PreparedMediaImage
                    {
                        FileName = prepared.FileName,
                        Title = prepared.Title,
                        MimeType = prepared.MimeType,
                        Width = prepared.Width,
                        Height = prepared.Height,
                        ImageData = prepared.ImageData,
                        Thumbnail = poster,
                        Notice = prepared.Notice
                    };
                }
                dbId = _database.Add(
                    prepared,
                    "Background",
                    uploaded,
                    notes,
                    tags,
                    "Url",
                    asset.Url);
            }
            else if (MediaVideoPrep.TryPrepareFile(
                         path,
                         out PreparedMediaReference reference,
                         out _)
                || (!asset.IsVideo
                    && TryStillReference(path, asset, out reference)))
            {
                var preview = poster.Length > 0
                    ? poster
                    : reference.Thumbnail;
                var fromCatalog = new PreparedMediaReference
                {
                    FileName = reference.FileName,
                    Title = OnlineBackgroundNames.TitleFromFileName(
                        asset.FileName),
                    MimeType = reference.MimeType,
                    FileSize = reference.FileSize > 0
                        ? reference.FileSize
                        : asset.Bytes,
                    DurationSeconds = reference.DurationSeconds
                        ?? (asset.LengthSeconds.HasValue
                            ? (int?)Math.Round(
                                asset.LengthSeconds.Value,
                                MidpointRounding.AwayFromZero)
                            : null),
                    Thumbnail = preview,
                    StorageKind = "File",
                    StorageLocation = path
                };
                dbId = _database.AddReference(
                    fromCatalog,
                    "Background",
                    uploaded,
                    notes,
                    tags,
                    "Url",
                    asset.Url);
            }
            else return -1;
            // Rights and season tags are written only when the add returned a valid row id.
            if (dbId > 0)
            {
                _database.SaveRights(dbId, asset.LibraryRights);
                CatalogSeasonTags.Apply(dbId, asset);
            }
            return dbId;
        }

        /// <summary>
        /// Fails only when the file does not exist. Otherwise it builds a reference labelled
        /// image/jpeg whatever the file holds, with the asset's thumbnail or none.
        /// </summary>
        private static bool TryStillReference(
            string path,
            OnlineBackgroundAsset asset,
            out PreparedMediaReference reference)
        {
            reference = new PreparedMediaReference();
            if (!File.Exists(path)) return false;
            reference = new PreparedMediaReference
            {
                FileName = Path.GetFileName(path),
                Title = OnlineBackgroundNames.TitleFromFileName(
                    asset.FileName),
                MimeType = "image/jpeg",
                FileSize = new FileInfo(path).Length,
                Thumbnail = asset.Thumb ?? Array.Empty<byte>(),
                StorageKind = "File",
                StorageLocation = path
            };
            return true;
        }

        private static bool IsPreviewAddress(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttps
                    || uri.Scheme == Uri.UriSchemeHttp);
        }

        /// <summary>
        /// The address is HTML-encoded because it is placed inside a quoted src attribute. The
        /// video autoplays muted, loops and fills the page with contain scaling on a dark
        /// background.
        /// </summary>
        private static string ClipHtml(string url)
        {
            var encoded = WebUtility.HtmlEncode(url);
            return "<!DOCTYPE html><html><head><meta charset=\"utf-8\">" +
                "<style>html,body{margin:0;background:#111;height:100%}" +
                "video{width:100%;height:100%;object-fit:contain}</style>" +
                "</head><body><video src=\"" + encoded +
                "\" autoplay muted loop playsinline></video></body></html>";
        }

        /// <summary>
        /// Read-only view of _picking, which FinishBackgroundDownload also checks before ending a
        /// pick.
        /// </summary>
        private bool IsPicking
        {
            get { return _picking; }
        }
    }
}
