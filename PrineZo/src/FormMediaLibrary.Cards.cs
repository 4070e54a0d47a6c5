/*
 * Builds thumbnail cards for media items in batches of at most 40 per posted call, and after each
 * batch filters which cards are visible by search text, kind, rights, PowerPoint pick, season and
 * selected collection. Each filter pass also refills the collection list with counts, picks the
 * item to select, and refreshes the editor panel. Dropped or picked files are sorted into pictures
 * and videos, prepared, and held in `_batch` until tags are entered; they are then stored and the
 * library reloads. The card pump is driven by the shared fields `_pendingCards` and
 * `_pendingIndex`, and selection by `_selectedId` (the anchor and editor item) and `_selectedIds`,
 * which support click, Shift range, Ctrl toggle and dragging.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormMediaLibrary : Form
    {
        /// <summary>
        /// Creates up to 40 new hidden cards per call, starting at `_pendingIndex` and skipping
        /// items that already have a card. While items remain, it filters the cards made so far and
        /// posts the next batch. Once the list is used up, it clears `_pendingCards` and runs the
        /// finishing steps. Example: 100 new items are built as 40, 40 and 20 over three posted
        /// calls.
        /// </summary>
        private void PumpCardBuild()
        {
            if (IsDisposed || _pendingCards == null) return;
            // Cleared first so that `ScheduleNextCardBatch`, called later in this same call, is
            // allowed to post again.
            _cardPumpPosted = false;
            // The list is held in a local so the loop and the final steps work on the list this
            // call started with, even if the field is changed meanwhile.
            List<MediaItem> all = _pendingCards;
            _pumpingCards = true;
            int batch = 0;
            // Layout is suspended while many controls are added; `ResumeLayout(false)` in the
            // finally restores it without forcing an immediate layout pass.
            FlowThumbs.SuspendLayout();
            try
            {
                while (_pendingIndex < all.Count && batch < 40)
                {
                    MediaItem item = all[_pendingIndex];
                    _pendingIndex++;
                    // `HasCard` scans `_cards` linearly, so a batch costs up to 40 scans of the
                    // existing cards.
                    if (HasCard(item.Id)) continue;
                    ThumbCard card;
                    // A `Win32Exception` ends the build for the rest of the list by moving the
                    // index to the end, while any other exception skips only the failing item;
                    // both are logged.
                    try { card = CreateCard(item); }
                    catch (Win32Exception ex)
                    {
                        SimpleFileLogger.LogError("Media Library could not create a thumbnail.", ex);
                        _pendingIndex = all.Count;
                        break;
                    }
                    catch (Exception ex)
                    {
                        SimpleFileLogger.LogError("Media Library could not create a thumbnail.", ex);
                        continue;
                    }
                    // Cards are added hidden; `ApplyCardFilter` decides visibility afterwards.
                    card.Visible = false;
                    _cards.Add(card);
                    FlowThumbs.Controls.Add(card);
                    // Only cards actually created count toward the 40, so duplicates and failures
                    // do not shorten a batch.
                    batch++;
                }
            }
            finally
            {
                FlowThumbs.ResumeLayout(false);
                _pumpingCards = false;
            }

            // The field is read again after the loop; if it is null by now, neither the partial
            // nor the final steps run.
            if (_pendingCards == null) return;
            // Items remain, so the partial set is filtered now to let the grid fill in
            // progressively, then the next batch is posted.
            if (_pendingIndex < all.Count)
            {
                IReadOnlyList<MediaCollection> collections = _pendingCollections ?? Array.Empty<MediaCollection>();
                int keep = _pendingKeepId;
                ApplyCardFilter(all, collections, keep);
                ScheduleNextCardBatch();
                return;
            }

            // Values are captured before `_pendingCards` is cleared. Clearing it before
            // `ApplyCardFilter` lets that method see the pump as finished and stop waiting for the
            // kept item.
            List<MediaItem> done = all;
            IReadOnlyList<MediaCollection> colls = _pendingCollections ?? Array.Empty<MediaCollection>();
            int keepId = _pendingKeepId;
            _pendingCards = null;
            ApplyBinTiles();
            QueueOnlineThumbs(done);
            RepairBlankBackgrounds(done);
            ApplyCardFilter(done, colls, keepId);
        }

        /// <summary>
        /// Posts `PumpCardBuild` through `BeginInvoke`, and `_cardPumpPosted` keeps at most one
        /// call queued. `BeginInvoke` needs a window handle, so a hidden form without one first
        /// tries `EnsureWarmHandle`; otherwise the build waits for `HandleCreated`.
        /// </summary>
        private void ScheduleNextCardBatch()
        {
            if (_cardPumpPosted || IsDisposed || _pendingCards == null) return;
            if (!IsHandleCreated && !Visible) EnsureWarmHandle();
            if (IsHandleCreated)
            {
                _cardPumpPosted = true;
                // If `BeginInvoke` throws, the posted flag is reset so a later schedule can retry,
                // and the build falls back to waiting for the handle.
                try { BeginInvoke((Action)PumpCardBuild); }
                catch (InvalidOperationException) { _cardPumpPosted = false; WaitForCardBuildHandle(); }
                return;
            }
            WaitForCardBuildHandle();
        }

        /// <summary>
        /// `_cardBuildOnHandle` keeps the handler from being attached twice, which would run the
        /// pump twice when the handle appears.
        /// </summary>
        private void WaitForCardBuildHandle()
        {
            if (_cardBuildOnHandle || IsDisposed) return;
            _cardBuildOnHandle = true;
            HandleCreated += ContinueCardBuildWhenShown;
        }

        /// <summary>
        /// Unsubscribes first so each wait resumes the pump once; `PumpCardBuild` then schedules
        /// any further batches itself.
        /// </summary>
        private void ContinueCardBuildWhenShown(object? sender, EventArgs e)
        {
            HandleCreated -= ContinueCardBuildWhenShown;
            _cardBuildOnHandle = false;
            if (IsDisposed || _pendingCards == null) return;
            PumpCardBuild();
        }

        private bool HasCard(int id)
        {
            foreach (ThumbCard card in _cards) if (card.ItemId == id) return true;
            return false;
        }

        /// <summary>
        /// Narrows the universe by search text, kind, rights filter, PowerPoint pick and season,
        /// then rebuilds the collection list with counts over that set. Only cards whose item is in
        /// the selected collection are shown. It then updates the empty-state label, records the
        /// filter key and selects an item: `keepId` if its card is visible, otherwise the first
        /// visible card.
        /// </summary>
        private void ApplyCardFilter(IReadOnlyList<MediaItem> universe,
            IReadOnlyList<MediaCollection> collections, int keepId)
        {
            IReadOnlyList<MediaItem> matched = MediaCatalogFilter.Match(universe,
                TextBoxSearch.Text, ComboKind.Text, _rightsUse, null);
            // The PowerPoint restriction is applied on top of the catalog filter, and it only runs
            // when `PowerPointPick` is true.
            if (PowerPointPick())
                matched = matched.Where(row => WorshipFileKind.IsPowerPointFile(LibraryFile(row))).ToList();
            List<MediaItem> seasonScoped = new List<MediaItem>(matched.Count);
            // The season filter runs before the collections are filled, so the collection counts
            // leave out season-hidden items.
            foreach (MediaItem row in matched) if (SeasonShows(row)) seasonScoped.Add(row);
            // `_loading` is raised while the collection list is rebuilt; the finally resets it
            // even if filling throws.
            _loading = true;
            try { FillCollections(collections, seasonScoped); }
            finally { _loading = false; }

            MediaCollection selected = SelectedCollection(collections);
            HashSet<int> show = new HashSet<int>();
            foreach (MediaItem row in seasonScoped)
                if (MediaCollection.Matches(row, selected) && SeasonShows(row)) show.Add(row.Id);

            int visible = 0;
            // Every card is re-evaluated, so cards whose item is absent from this universe are
            // hidden too.
            foreach (ThumbCard card in _cards)
            {
                bool on = show.Contains(card.ItemId);
                card.Visible = on;
                if (on) visible++;
            }
            // Stores the key of search text, kind and collection id that this pass was built for.
            _shownFilter = GridFilter();

            // This flag only chooses the wording of the empty label: "no matches" when any filter
            // narrows the view, or "nothing yet" when none does.
            bool filtered = !string.IsNullOrWhiteSpace(TextBoxSearch.Text)
                || MediaKinds.Filter(ComboKind.Text).Length > 0
                || _rightsUse.Length > 0 || !selected.IsAll;
            LabelEmpty.Text = filtered
                ? "No pictures or videos match."
                : "No pictures or videos yet. Add pictures, add a video, or drop files here.";
            LabelEmpty.Visible = visible == 0;
            FlowThumbs.Visible = visible > 0;
            FitThumbScroll();

            // Example: visible cards 7, 3, 9 in grid order with `keepId` 9 gives `pick` = 9; with
            // `keepId` 5 it gives 7. A `pick` of 0 means no card is visible.
            int pick = 0;
            foreach (ThumbCard card in _cards)
            {
                if (!card.Visible) continue;
                if (card.ItemId == keepId) { pick = keepId; break; }
                if (pick == 0) pick = card.ItemId;
            }
            // When nothing is visible but cards are still being built and a kept item is awaited,
            // the selection is left alone for a later batch. Otherwise the selection is cleared
            // and the editor is emptied.
            if (pick == 0)
            {
                if (_scrollToKept && _pendingCards != null) return;
                _scrollToKept = false;
                _selectedId = 0;
                _selectedIds.Clear();
                ShowEditor(null);
                return;
            }

            if (_scrollToKept && pick != keepId)
            {
                // Tiles can still be appending; wait for the kept item until the card pump is done.
                if (_pendingCards != null) return;
                _scrollToKept = false;
            }

            // A full `SelectItem` runs when scrolling to the kept item, when the choice changed,
            // or when no preview is loaded; otherwise only the tile highlighting is repainted.
            if (_scrollToKept || pick != _selectedId
                || PicturePreview.Image == null)
                SelectItem(pick, true);
            else
                PaintSelection();
            // The flag is cleared before scrolling so one request scrolls only once.
            if (_scrollToKept) { _scrollToKept = false; ScrollThumbIntoView(keepId); }
        }

        /// <summary>
        /// Scrolls to the first visible, undisposed card with this id; ids of 0 or less are
        /// ignored.
        /// </summary>
        private void ScrollThumbIntoView(int id)
        {
            if (FlowThumbs == null || id <= 0) return;
            foreach (ThumbCard card in _cards)
            {
                if (card.ItemId != id || !card.Visible || card.IsDisposed) continue;
                FlowThumbs.ScrollControlIntoView(card);
                return;
            }
        }

        /// <summary>
        /// True when any of the three sources marks counts as usable. It is passed to each
        /// `CollectionRow` and gates the count log.
        /// </summary>
        private bool CollectionCountsReady
        {
            get { return _screenSample || _onlineSnapshot != null || _catalogCountsReady; }
        }

        /// <summary>
        /// Rebuilds the rows with counts over `matched`, skipping the `backgrounds` key, and adds a
        /// lone All row with the matched total when nothing else remains. `OpeningIndex` picks the
        /// row from the preferred key and the current id; the key it returns is stored back, and
        /// the selected row's id becomes `_collectionId`.
        /// </summary>
        private void FillCollections(IReadOnlyList<MediaCollection> collections,
            IReadOnlyList<MediaItem> matched)
        {
            // The rows are being replaced, so any drop highlight index would point at stale rows.
            _dropHighlight = -1;
            _collections.Items.Clear();
            List<MediaCollection> order = new List<MediaCollection>();
            for (int i = 0; i < collections.Count; i++)
            {
                MediaCollection collection = collections[i];
                if (string.Equals(collection.Key, "backgrounds", StringComparison.Ordinal)) continue;
                _collections.Items.Add(new CollectionRow(collection,
                    MediaCollection.Count(matched, collection), CollectionCountsReady));
                order.Add(collection);
            }
            if (_collections.Items.Count == 0)
            {
                _collections.Items.Add(new CollectionRow(MediaCollection.All,
                    matched.Count, CollectionCountsReady));
                order.Add(MediaCollection.All);
            }
            string openKey;
            int opening = MediaCollection.OpeningIndex(order, _preferredCollectionKey, _collectionId, out openKey);
            _preferredCollectionKey = openKey;
            _collections.SelectedIndex = opening;
            // The pattern check covers an index of -1 or an item that is not a `CollectionRow`.
            if (_collections.SelectedItem is CollectionRow row)
            {
                _collectionId = row.Collection.Id;
                ApplyCollectionButtons(row.Collection);
            }
            _collections.Refresh();
            LogCollectionCounts(collections, matched);
        }

        /// <summary>
        /// Logs counts the first time they are ready; after that, `_collectionCountsLogged` stops
        /// any repeat.
        /// </summary>
        private void LogCollectionCounts(IReadOnlyList<MediaCollection> collections,
            IReadOnlyList<MediaItem> matched)
        {
            if (!CollectionCountsReady || _collectionCountsLogged) return;
            _collectionCountsLogged = true;
            int videos = 0;
            int pictures = 0;
            foreach (MediaCollection c in collections)
            {
                // A key that is absent leaves its count at 0; if a key appears twice, the later
                // collection's count wins.
                if (string.Equals(c.Key, "background-videos", StringComparison.Ordinal))
                    videos = MediaCollection.Count(matched, c);
                else if (string.Equals(c.Key, "background-images", StringComparison.Ordinal))
                    pictures = MediaCollection.Count(matched, c);
            }
            // Invariant-culture formatting keeps the logged numbers the same across locales.
            string catalog = _onlineSnapshot == null
                ? "catalog not loaded"
                : "catalog version " + _onlineSnapshot.Version.ToString(CultureInfo.InvariantCulture)
                    + " generated " + _onlineSnapshot.Generated;
            SimpleFileLogger.LogInfo("Media Library counts. Background videos "
                + videos.ToString(CultureInfo.InvariantCulture)
                + ", background images " + pictures.ToString(CultureInfo.InvariantCulture)
                + ", all " + matched.Count.ToString(CultureInfo.InvariantCulture)
                + ". " + catalog + ".");
        }

        /// <summary>
        /// Sets the preferred key and, when rows exist, moves the list to the matching row. If the
        /// index changes, it returns without touching `_collectionId`; only when that row is
        /// already selected does it sync the id here.
        /// </summary>
        private void PreferBackgroundVideos()
        {
            _preferredCollectionKey = "background-videos";
            if (_collections == null || _collections.Items.Count == 0)
                return;
            List<MediaCollection> order = new List<MediaCollection>();
            foreach (object raw in _collections.Items)
                if (raw is CollectionRow row) order.Add(row.Collection);
            string key;
            int opening = MediaCollection.OpeningIndex(order, _preferredCollectionKey, _collectionId, out key);
            _preferredCollectionKey = key;
            // Guards against an index outside the current rows.
            if (opening < 0 || opening >= _collections.Items.Count) return;
            if (_collections.SelectedIndex != opening)
            {
                _collections.SelectedIndex = opening;
                return;
            }
            if (_collections.Items[opening] is CollectionRow already)
                _collectionId = already.Collection.Id;
        }

        /// <summary>
        /// Falls back to All when no collection in the list has `_collectionId`.
        /// </summary>
        private MediaCollection SelectedCollection(IReadOnlyList<MediaCollection> collections)
        {
            foreach (MediaCollection collection in collections)
                if (collection.Id == _collectionId) return collection;
            return MediaCollection.All;
        }

        /// <summary>
        /// Every path that is not a video goes to the picture list, where image preparation decides
        /// whether it can be used.
        /// </summary>
        private void AddFiles(IEnumerable<string> paths)
        {
            List<string> pictures = new List<string>();
            List<string> videos = new List<string>();
            foreach (string path in ExpandDropped(paths))
            {
                if (MediaVideoPrep.IsVideoFile(path)) videos.Add(path);
                else pictures.Add(path);
            }
            BeginBatch(pictures, videos);
        }

        /// <summary>
        /// Lazy iterator: each folder is replaced by the media files `ListMediaFiles` returns for
        /// it, and every other path is passed through unchanged.
        /// </summary>
        private static IEnumerable<string> ExpandDropped(IEnumerable<string> paths)
        {
            foreach (string path in paths)
            {
                if (Directory.Exists(path))
                {
                    foreach (string inside in MediaFolderImport.ListMediaFiles(path)) yield return inside;
                    continue;
                }
                yield return path;
            }
        }

        private void AddVideoFiles(IReadOnlyList<string> paths)
        {
            BeginBatch(new List<string>(), paths);
        }

        /// <summary>
        /// Prepares pictures, then videos, keeping successes in `_batch` and up to three problem
        /// messages. If nothing survives, it shows those messages and returns without opening the
        /// panel. Otherwise it shows the batch panel asking for tags, with the link and inbox
        /// panels hidden.
        /// </summary>
        private void BeginBatch(IReadOnlyList<string> pictures, IReadOnlyList<string> videos)
        {
            _batch.Clear();
            _batchProblems.Clear();
            foreach (string path in pictures)
            {
                if (!MediaImagePrep.TryPrepare(path, out PreparedMediaImage prepared, out string error))
                {
                    RememberProblem(error);
                    continue;
                }
                // A picture that prepared successfully can still carry a notice; the notice is
                // reported, but the file stays in the batch.
                if (!string.IsNullOrEmpty(prepared.Notice)) RememberProblem(prepared.Notice);
                _batch.Add(new PendingFile { Image = prepared });
            }
            foreach (string path in videos)
            {
                if (!MediaVideoPrep.TryPrepareFile(path, out PreparedMediaReference? reference, out string error))
                {
                    RememberProblem(error);
                    continue;
                }
                _batch.Add(new PendingFile { Reference = reference });
            }
            if (_batch.Count == 0)
            {
                string none = _batchProblems.Count == 0
                    ? "Nothing was added."
                    : "Nothing was added. "
                        + string.Join(" ", _batchProblems);
                OwnedDialog.ShowMessage(this, none, "Media Library",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            int count = _batch.Count;
            // Example: one file shows the plain tag-required text, while five files show
            // `BatchCount` formatted with 5.
            LabelBatchMessage.Text = count == 1
                ? Strings.MediaLibrary_TagRequired
                : string.Format(CultureInfo.CurrentCulture, Strings.MediaLibrary_BatchCount, count);
            TextBoxBatchTags.Text = "";
            // With the tag box just emptied, the gate leaves Apply disabled until a tag is typed.
            ApplyBatchGate();
            PanelVideoLink.Visible = false;
            PanelInbox.Visible = false;
            PanelBatch.Visible = true;
            PanelBatch.BringToFront();
            FocusWhenReady(TextBoxBatchTags);
        }

        /// <summary>
        /// Keeps at most three non-empty messages; later ones are dropped so the dialog stays
        /// short.
        /// </summary>
        private void RememberProblem(string error)
        {
            if (_batchProblems.Count < 3 && error.Length > 0) _batchProblems.Add(error);
        }

        /// <summary>
        /// Requires a tag, parses the tags once, and stores every pending file with those tags and
        /// the current username (empty when there is no user). Images are stored as "Photo" and
        /// references as "Video". An id of 0 or less counts as not stored. The library then reloads
        /// on the last stored id.
        /// </summary>
        private void ButtonApplyBatch_Click(object? sender, EventArgs e)
        {
            if (!MediaTagText.HasAny(TextBoxBatchTags.Text))
            {
                OwnedDialog.ShowMessage(this, "Add at least one tag.", "Media Library",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                FocusWhenReady(TextBoxBatchTags);
                return;
            }
            IReadOnlyList<string> tags = MediaTagText.Parse(TextBoxBatchTags.Text);
            string who = UserContext.Current?.Username ?? string.Empty;
            int added = 0;
            // Starts at the current selection, so if nothing stores, the reload keeps the item
            // already shown.
            int lastId = _selectedId;
            // Carries the preparation problems forward, and storage failures only add to them
            // while fewer than three are held.
            List<string> problems = new List<string>(_batchProblems);
            foreach (PendingFile file in _batch)
            {
                int id;
                if (file.Image != null)
                {
                    id = _database.Add(file.Image, "Photo", who, "",
                        tags, "File", "");
                    if (id <= 0 && problems.Count < 3) problems.Add(file.Image.FileName + " was not stored.");
                }
                else if (file.Reference != null)
                {
                    id = _database.AddReference(file.Reference, "Video", who, "",
                        tags, "File", "");
                    if (id <= 0 && problems.Count < 3) problems.Add(file.Reference.FileName + " was not stored.");
                }
                else continue;
                if (id > 0)
                {
                    added++;
                    lastId = id;
                }
            }
            // The batch is emptied and the panel hidden before the reload.
            _batch.Clear();
            PanelBatch.Visible = false;
            Reload(lastId, true);
            // The dialog appears only when problems exist. Example: four stored and one failed
            // gives "Added 4 items. name was not stored."
            if (problems.Count == 0) return;
            string message = added == 0
                ? "Nothing was added. " + string.Join(" ", problems)
                : "Added " + added.ToString(CultureInfo.InvariantCulture)
                    + (added == 1 ? " item. " : " items. ") + string.Join(" ", problems);
            OwnedDialog.ShowMessage(this, message, "Media Library",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void ButtonCancelBatch_Click(object? sender, EventArgs e)
        {
            _batch.Clear();
            PanelBatch.Visible = false;
        }

        /// <summary>
        /// Makes `id` the only selection (0 clears it) and repaints the tiles. The editor item
        /// comes from `_preparedFirst` when its id matches, which is then consumed into
        /// `_fullItems`; otherwise from the cache; otherwise, for grid clicks only, from the card's
        /// item. No database read happens here.
        /// </summary>
        private void SelectItem(int id, bool fromGrid)
        {
            _selectedId = id;
            _selectedIds.Clear();
            if (id > 0) _selectedIds.Add(id);
            PaintSelection();
            MediaItem? item = null;
            if (_preparedFirst != null && _preparedFirst.Id == id)
            {
                item = _preparedFirst;
                _preparedFirst = null;
                _fullItems[id] = item;
            }
            else if (_fullItems.TryGetValue(id, out MediaItem? shown))
            {
                item = shown;
            }
            if (item == null && fromGrid)
                foreach (ThumbCard card in _cards) if (card.ItemId == id) { item = card.Item; break; }
            ShowEditor(item);
            ApplyBulkSelection();
        }

        /// <summary>
        /// Cache first, then the database; only hits are cached, so a null result is queried again
        /// on the next call.
        /// </summary>
        private MediaItem? FullItem(int id)
        {
            if (id <= 0) return null;
            if (_fullItems.TryGetValue(id, out MediaItem? cached)) return cached;
            MediaItem? item = _database.Get(id);
            if (item != null) _fullItems[id] = item;
            return item;
        }

        /// <summary>
        /// Fills the editor from the item, or clears it for null. `any` needs a positive id, so
        /// negative-id items are displayed but their fields stay disabled. Pending turn data is
        /// reset. The preview uses the full image data, then the thumbnail, then the card's still
        /// image.
        /// </summary>
        private void ShowEditor(MediaItem? item)
        {
            bool any = item != null && item.Id > 0;
            TextBoxTitle.Text = item?.Title ?? "";
            string shownKind = MediaKinds.Normalize(item?.Kind);
            // A kind that is missing from the combo leaves the previous selection in place.
            if (ComboEditKind.Items.Contains(shownKind)) ComboEditKind.SelectedItem = shownKind;
            TextBoxTags.Text = MediaTagText.Join(item?.Tags);
            TextBoxNotes.Text = item?.Notes ?? "";
            _turnedBytes = null;
            _turnedThumb = null;
            _turnedMime = "";
            LabelDuration.Text = item == null ? "" : DescribeArrival(item);
            // Turning is enabled only for items whose image bytes are stored in the database.
            bool storedInDb = any && item!.ImageData.Length > 0 && item.StorageKind == "Database";
            SetTurnEnabled(storedInDb);
            bool playable = any && FileIsHere(item);
            ButtonPlay.Visible = playable;
            ButtonPlay.Enabled = playable;
            byte[] photo = item == null ? Array.Empty<byte>()
                : (item.ImageData.Length > 0 ? item.ImageData : item.Thumbnail);
            // With a null item, the still image is looked up for `_selectedId`.
            if (photo.Length == 0) photo = CardStill(item?.Id ?? _selectedId);
            ReplacePreview(photo);
            RefreshSlideThumb(item);
            ShowRights(item?.Rights);
            TextBoxTitle.Enabled = any;
            ComboEditKind.Enabled = any;
            TextBoxTags.Enabled = any;
            TextBoxNotes.Enabled = any;
            ButtonDelete.Enabled = any;
            ButtonChoose.Enabled = any;
            // Runs after the tag box is filled, so Save matches the tags just loaded.
            ApplyTagGate();
            ApplyOnlineChrome(item);
        }

        /// <summary>A saved item always carries a tag the picker can find.</summary>
        private void ApplyTagGate()
        {
            bool any = _selectedId > 0;
            bool hasTags = MediaTagText.HasAny(TextBoxTags.Text);
            ButtonSave.Enabled = any && hasTags;
            LabelTagsCaption.Text = any && !hasTags ? Strings.MediaLibrary_TagRequired : Strings.MediaLibrary_LabelTagsCaption_Text;
            LabelTagsCaption.ForeColor = any && !hasTags ? RockTheme.Danger : RockTheme.Label;
        }

        /// <summary>
        /// The same tag rule for the link panel; it does not depend on a selection.
        /// </summary>
        private void ApplyLinkGate()
        {
            bool hasTags = MediaTagText.HasAny(TextBoxLinkTags.Text);
            ButtonSaveLink.Enabled = hasTags;
            LabelLinkRequired.Text = hasTags ? "" : Strings.MediaLibrary_TagRequired;
        }

        private void ApplyBatchGate()
        {
            bool hasTags = MediaTagText.HasAny(TextBoxBatchTags.Text);
            ButtonApplyBatch.Enabled = hasTags;
            LabelBatchRequired.Text = hasTags ? "" : Strings.MediaLibrary_TagRequired;
        }

        /// <summary>
        /// Maps the normalized source to a sentence, with any unlisted source reading "From a
        /// file.". Example: a video of 95 seconds from Url gives "Length: 1 minute 35 seconds From
        /// a web address."
        /// </summary>
        private static string DescribeArrival(MediaItem item)
        {
            string source = MediaSources.Normalize(item.Source);
            string where = source == "Url" ? "From a web address."
                : source == "Phone" ? "From a phone."
                : source == "Web search" ? "From a web search."
                : source == "Email form" ? "From an email form."
                : source == "AI generated" ? "From AI Generate."
                : "From a file.";
            return item.Kind == "Video" ? FormatDuration(item.DurationSeconds) + " " + where : where;
        }

        /// <summary>
        /// Null means the length is unknown; negative values clamp to 0. Examples: 1 gives "Length:
        /// 1 second", 60 gives "Length: 1 minute", and 125 gives "Length: 2 minutes 5 seconds".
        /// </summary>
        private static string FormatDuration(int? seconds)
        {
            if (seconds == null) return "Length is not stored.";
            int total = Math.Max(0, seconds.Value);
            if (total < 60)
                return "Length: "
                    + total.ToString(CultureInfo.InvariantCulture)
                    + (total == 1 ? " second" : " seconds");
            int minutes = total / 60;
            int rest = total % 60;
            string head = "Length: "
                + minutes.ToString(CultureInfo.InvariantCulture)
                + (minutes == 1 ? " minute" : " minutes");
            if (rest == 0) return head;
            return head + " " + rest.ToString(CultureInfo.InvariantCulture)
                + (rest == 1 ? " second" : " seconds");
        }

        /// <summary>
        /// Items with negative ids get the free-download badge and are dimmed while
        /// `_onlineOffline` is set. Other items get a rights badge key for today, where an empty
        /// key means no badge. In worship pick mode, items whose rights forbid use get a blocked
        /// tooltip.
        /// </summary>
        private ThumbCard CreateCard(MediaItem item)
        {
            ThumbCard card = new ThumbCard(item);
            if (_worshipPick && !WorshipItemCapture.MayUse(item.Rights))
                LorleVelToolTips.Set(card, "Worship_MediaBlocked_ToolTip", false);
            if (item.Id < 0)
            {
                card.SetBadge(Strings.Get("Media_FreeDownload"));
                card.SetDimmed(_onlineOffline);
            }
            else
            {
                string badge = MediaRightsRules.BadgeKey(item, DateTime.Today);
                card.SetBadge(badge.Length == 0 ? string.Empty : Strings.Get(badge));
            }
            // The lambdas capture this card, so hover and the season menu act on it; the handlers
            // are not detached here.
            card.MouseEnter += (_, _) => ArmHover(card);
            card.MouseLeave += (_, _) => LeaveHover(card);
            card.Selected += Card_Selected;
            card.ChooseRequested += Card_ChooseRequested;
            card.DragRequested += Card_DragRequested;
            card.SeasonRequested += (_, _) => ShowSeasonMenu(card);
            card.WireDrop(MediaLibrary_DragEnter, MediaLibrary_DragDrop);
            return card;
        }

        /// <summary>
        /// Order matters: the click that follows a drag is swallowed once; choose mode always
        /// single-selects; Shift is tested before Ctrl, so Shift+Ctrl makes a range.
        /// </summary>
        private void Card_Selected(object? sender, EventArgs e)
        {
            if (_ignoreCardClick) { _ignoreCardClick = false; return; }
            if (sender is not ThumbCard card) return;
            if (_choose) { SelectItem(card.ItemId, true); return; }
            if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift) { SelectRange(card.ItemId); return; }
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control) { ToggleSelected(card); return; }
            SelectItem(card.ItemId, true);
        }

        /// <summary>
        /// The range is worked out over the visible tiles only, from the current anchor
        /// to id.
        /// </summary>
        private void SelectRange(int id)
        {
            List<int> visible = new List<int>();
            foreach (ThumbCard card in _cards) if (card.Visible) visible.Add(card.ItemId);
            _selectedIds.Clear();
            foreach (int visibleId in MediaGridSelection.Range(visible, _selectedId, id))
                _selectedIds.Add(visibleId);
            // The clicked id becomes the new anchor, so the next Shift-click ranges from here.
            _selectedId = id;
            PaintSelection();
            ShowEditor(EditorItem(id));
            ApplyBulkSelection();
        }

        /// <summary>Ctrl+click adds or removes a tile without dropping the rest.</summary>
        private void ToggleSelected(ThumbCard card)
        {
            int id = card.ItemId;
            if (_selectedIds.Contains(id))
            {
                // The last selected tile cannot be toggled off, so Ctrl-click never leaves the
                // selection empty.
                if (_selectedIds.Count == 1) return;
                _selectedIds.Remove(id);
                if (_selectedId == id)
                {
                    _selectedId = 0;
                    // When the anchor is removed, the new anchor is whichever id `_selectedIds`
                    // yields first.
                    foreach (int keep in _selectedIds) { _selectedId = keep; break; }
                    ShowEditor(EditorItem(_selectedId));
                }
            }
            else
            {
                _selectedIds.Add(id);
                _selectedId = id;
                ShowEditor(EditorItem(id));
            }
            PaintSelection();
            ApplyBulkSelection();
        }

        private void PaintSelection()
        {
            foreach (ThumbCard card in _cards) card.MarkSelected(_selectedIds.Contains(card.ItemId));
        }

        /// <summary>
        /// Acts only when the item's own rights forbid use; it then overwrites the item's rights in
        /// place with the catalog's, unless the catalog license is "Unknown" in any letter case.
        /// </summary>
        private void CopyCatalogRights(MediaItem? item)
        {
            if (item == null || WorshipItemCapture.MayUse(item.Rights)) return;
            MediaItem? catalog = CatalogItem(item.Id);
            if (catalog?.Rights != null
                && !string.Equals(catalog.Rights.License, "Unknown", StringComparison.OrdinalIgnoreCase))
                item.Rights = catalog.Rights;
        }

        /// <summary>
        /// Cache first, then the card's item; unlike `FullItem`, it never reads the database.
        /// </summary>
        private MediaItem? EditorItem(int id)
        {
            if (_fullItems.TryGetValue(id, out MediaItem? item)) return item;
            foreach (ThumbCard card in _cards) if (card.ItemId == id) return card.Item;
            return null;
        }

        /// <summary>
        /// Starting a drag carries every selected tile, file and all, to the Worship screen
        /// and out to File Explorer.
        /// </summary>
        private void Card_DragRequested(object? sender, EventArgs e)
        {
            // Prevents a nested drag while one is running; cards with negative ids yield no ids
            // and start no drag.
            if (_draggingItems || sender is not ThumbCard card) return;
            int[] ids = IdsToDrag(card);
            if (ids.Length == 0) return;
            DataObject payload = new DataObject();
            // The id array is stored under a custom format with auto-conversion off.
            payload.SetData("LorleVel.MediaItemIds", false, ids);
            System.Collections.Specialized.StringCollection files
                = new System.Collections.Specialized.StringCollection();
            List<WorshipDroppedFile> worshipPayload = new List<WorshipDroppedFile>();
            string tempFolder = Path.Combine(Path.GetTempPath(), "lorlevel-media-drag");
            // Files follow grid order, not selection order. Items whose `PathFor` result is empty
            // still go into the worship payload, just not the file list.
            foreach (ThumbCard picked in _cards)
            {
                if (!_selectedIds.Contains(picked.ItemId)) continue;
                string file = MediaDragFiles.PathFor(picked.Item!, tempFolder);
                worshipPayload.Add(new WorshipDroppedFile(picked.ItemId, file));
                if (file.Length > 0) files.Add(file);
            }
            if (files.Count > 0) payload.SetFileDropList(files);
            string workEncoded = WorshipMediaDrag.Encode(worshipPayload);
            if (workEncoded.Length > 0)
                payload.SetData("LorleVel.WorshipMedia", true, workEncoded);
            _draggingItems = true;
            // Set so the `Selected` event raised after the drag is ignored once.
            _ignoreCardClick = true;
            // `DoDragDrop` returns only when the drag ends. The finally then clears the flags and
            // highlight and runs any deferred rebuild exactly once.
            try { DoDragDrop(payload, DragDropEffects.Copy); }
            finally
            {
                _draggingItems = false;
                SetDropHighlight(-1);
                Action? rebuild = _afterItemDrag;
                _afterItemDrag = null;
                rebuild?.Invoke();
            }
        }

        /// <summary>
        /// Dragging a tile that is not selected first makes it the only selection; only positive
        /// ids are returned.
        /// </summary>
        private int[] IdsToDrag(ThumbCard card)
        {
            if (card.ItemId < 0) return Array.Empty<int>();
            if (!_selectedIds.Contains(card.ItemId)) SelectItem(card.ItemId, true);
            List<int> ids = new List<int>();
            foreach (int id in _selectedIds) if (id > 0) ids.Add(id);
            return ids.ToArray();
        }

        /// <summary>
        /// Outside choose mode, this request does nothing.
        /// </summary>
        private void Card_ChooseRequested(object? sender, EventArgs e)
        {
            if (_choose) ButtonChoose_Click(sender, e);
        }

        /// <summary>After a save, replace the clicked tile in place when the filtered grid is unchanged.</summary>
        private bool KeepVisibleThumbs(IReadOnlyList<MediaItem> items, int savedId)
        {
            // True only when the items match the cards one-for-one in the same order; a `savedId`
            // of 0 then refreshes nothing. Example: items 4, 8, 2 against cards 4, 8, 2 with
            // `savedId` 8 reshows index 1 and returns true; cards 4, 2 return false.
            if (items.Count == 0 || items.Count != _cards.Count) return false;
            for (int i = 0; i < items.Count; i++)
                if (items[i].Id != _cards[i].ItemId) return false;
            if (savedId == 0) return true;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Id != savedId) continue;
                _cards[i].Show(items[i], true);
                string badge = MediaRightsRules.BadgeKey(items[i], DateTime.Today);
                _cards[i].SetBadge(badge.Length == 0 ? string.Empty : Strings.Get(badge));
                break;
            }
            return true;
        }

        /// <summary>
        /// Joins the trimmed search text, kind and collection id with newlines, for example
        /// "sun\nVideo\n12". The null checks cover controls that do not exist yet.
        /// </summary>
        private string GridFilter()
        {
            return (TextBoxSearch?.Text ?? string.Empty).Trim()
                + "\n" + (ComboKind?.Text ?? string.Empty).Trim()
                + "\n" + _collectionId.ToString(CultureInfo.InvariantCulture);
        }
    }
}
