/*
 * Lays out the Media Library window and keeps its thumbnail catalog in step with the database.
 * Header slots, window size and position, and the collections column are computed from measured
 * control sizes and the screen's working area. Collection rows take drops: outside files are
 * imported, and dragged item ids are tagged into the collection under the pointer. Reload and
 * ReadCatalog fill the shared fields _catalogItems, _catalogCollections, _catalogError and
 * _catalogAtUtc, from a warm shared cache or from the database. ShowMatches and BuildMatches then
 * reuse, trim or queue ThumbCards, with _loading raised so list selection events fired during
 * refills are ignored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormMediaLibrary
    {
        /// <summary>
        /// Widens the intro label, then gets header slots from MediaLibraryLayout.PlaceHeader using
        /// measured text widths and applies only their horizontal parts. The restricted-documents
        /// button is measured as 0 when it is absent or hidden, so it claims no space. The title
        /// and that button are brought to front afterwards so they paint over any overlap.
        /// </summary>
        private void PlaceLibraryChrome()
        {
            if (LabelIntro != null && PanelBody != null)
            {
                // Fills the body minus equal margins on both sides. Example: body 900 wide with
                // the intro at Left 24 gives 852. The width never drops below 200.
                LabelIntro.Width = Math.Max(200, PanelBody.ClientSize.Width - LabelIntro.Left * 2);
            }
            if (LabelPageTitle == null || RockHeaderBar == null)
            {
                return;
            }

            // Clears ellipsis and the size cap so the title is measured and shown with its full
            // text before a slot is chosen.
            LabelPageTitle.AutoEllipsis = false;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleLeft;
            LabelPageTitle.MaximumSize = Size.Empty;
            // Looked up by name among the header's controls, so it can be null.
            Control restricted = RockHeaderBar.Controls["ButtonRestrictedDocuments"];
            bool restrictedVisible = restricted != null && restricted.Visible;
            var header = MediaLibraryLayout.PlaceHeader(
                RockHeaderBar.ClientSize.Width,
                RockHeaderBar.ClientSize.Height,
                MeasuredWidth(LabelBrand, 8),
                MeasuredWidth(ButtonPromptRules, 36),
                MeasuredWidth(ButtonBuildDeck, 36),
                restrictedVisible ? MeasuredWidth(restricted, 36) : 0,
                MeasuredWidth(LabelPageTitle, 28),
                Math.Max(32, LabelPageTitle.Height));
            ApplyHeaderSlot(LabelBrand, header.Brand);
            ApplyHeaderSlot(ButtonPromptRules, header.Rules);
            ApplyHeaderSlot(ButtonBuildDeck, header.Deck);
            // When the button is hidden, null is passed and ApplyHeaderSlot leaves it alone.
            ApplyHeaderSlot(restrictedVisible ? restricted : null, header.Restricted);
            ApplyHeaderSlot(LabelPageTitle, header.Title);
            restricted?.BringToFront();
            LabelPageTitle.BringToFront();
        }

        /// <summary>
        /// Returns the text width plus padding, or 0 for a null, hidden or empty-text control so
        /// that control gets no header space. A nonzero result is at least 1. Example: 60 px of
        /// text with padding 36 gives 96.
        /// </summary>
        private static int MeasuredWidth(Control control, int padding)
        {
            if (control == null || !control.Visible || string.IsNullOrEmpty(control.Text))
            {
                return 0;
            }
            // Unbounded size, single line, no padding and NoPrefix, so an ampersand is measured as
            // a literal character.
            int textWidth = TextRenderer.MeasureText(
                control.Text,
                control.Font,
                new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.NoPadding | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix).Width;
            return Math.Max(1, textWidth + padding);
        }

        /// <summary>
        /// Only X and Width are changed; Top and Height keep their designed values. A slot whose
        /// width is zero or less leaves the control where it was.
        /// </summary>
        private static void ApplyHeaderSlot(Control control, Rectangle slot)
        {
            if (control == null || slot.Width <= 0)
            {
                return;
            }
            control.SetBounds(slot.X, control.Top, slot.Width, control.Height);
        }

        /// <summary>
        /// Skipped during screen sampling, an active screen check, after disposal, or while a
        /// keep-clear rectangle is set, so those modes keep their own frame. Otherwise it falls
        /// back to Owner, returns to Normal state so the size takes effect, and applies OpenSize
        /// when both sides are positive. It then either places the window beside a live, visible
        /// owner or clamps the current location into the working area.
        /// </summary>
        private void ApplyOpenFrame(Form owner)
        {
            if (_screenSample || ScreenCheckSession.IsActive || IsDisposed || _keepClear.Width > 0)
            {
                return;
            }
            if (owner == null)
            {
                owner = Owner;
            }
            Rectangle work = WorkingAreaOf(owner);
            Size openSize = OpenSize(work.Size);
            if (WindowState != FormWindowState.Normal)
            {
                WindowState = FormWindowState.Normal;
            }
            if (openSize.Width > 0 && openSize.Height > 0)
            {
                if (Width != openSize.Width || Height != openSize.Height)
                {
                    Size = openSize;
                }
            }
            if (owner != null && !owner.IsDisposed && owner.Visible && owner.Bounds.Width > 0 && owner.Bounds.Height > 0)
            {
                // The opener is moved aside only when it is the worship planner.
                PlaceOnScreen(work, owner, owner.Bounds, owner is FormWorshipPlanner);
                return;
            }
            // Clamps each axis into the work area. Example: work area 0..1920, Width 1000 and Left
            // 1500 give 920. A window wider than the work area ends up at work.Left because Max is
            // applied last.
            int left = Math.Max(work.Left, Math.Min(Left, work.Right - Width));
            int top = Math.Max(work.Top, Math.Min(Top, work.Bottom - Height));
            Location = new Point(left, top);
        }

        /// <summary>
        /// Both branches pass a candidate size with MinimumSize and the screen size to
        /// MediaLibraryWindowSize.Choose. The candidate is the preferred three-column size when
        /// nothing is saved, and the saved width and height otherwise. Either way the candidate's
        /// maximized flag is false.
        /// </summary>
        private Size OpenSize(Size screen)
        {
            MediaLibraryWindowSize.Remembered saved = MediaLibraryWindowSize.Load();
            Size preferred = PreferredThreeColumnSize();
            if (!saved.HasSize)
            {
                MediaLibraryWindowSize.Choice first = MediaLibraryWindowSize.Choose(
                    new MediaLibraryWindowSize.Remembered(true, preferred.Width, preferred.Height, false),
                    MinimumSize,
                    screen);
                return new Size(first.Width, first.Height);
            }

            MediaLibraryWindowSize.Choice current = MediaLibraryWindowSize.Choose(
                new MediaLibraryWindowSize.Remembered(true, saved.Width, saved.Height, false),
                MinimumSize,
                screen);
            return new Size(current.Width, current.Height);
        }

        private Size PreferredThreeColumnSize()
        {
            // Client width that fits three tile columns, taking the vertical scrollbar width into
            // account.
            int clientWidth = MediaLibraryLayout.ClientWidthForColumns(3, SystemInformation.VerticalScrollBarWidth);
            // Uses a fixed client height of 824 and converts the client size to the outer window
            // size, which includes borders and caption.
            return SizeFromClientSize(new Size(clientWidth, 824));
        }

        /// <summary>
        /// Uses the owner's screen when the owner is live, otherwise this form's screen. Any
        /// exception is logged as a warning and a fixed 1920 by 1080 rectangle at the origin is
        /// returned, so opening never fails on a monitor query.
        /// </summary>
        private Rectangle WorkingAreaOf(Form owner)
        {
            try
            {
                return DialogScreenHost.WorkingArea(owner != null && !owner.IsDisposed ? owner : this, this);
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogWarning("Media Library could not read the monitor. " + error.Message);
            }
            return new Rectangle(0, 0, 1920, 1080);
        }

        /// <summary>
        /// Computes bounds beside the clear rectangle. When moveOpener is set and those bounds
        /// still overlap the planner, the planner is moved out of the way first. The library bounds
        /// are then recomputed against the planner's new position, leaving the two windows side by
        /// side.
        /// </summary>
        private void PlaceOnScreen(Rectangle work, Form opener, Rectangle clear, bool moveOpener)
        {
            Rectangle bounds = WorshipMediaPlace.LibraryBeside(work, clear, Size, MinimumSize);
            if (moveOpener)
            {
                var planner = opener as FormWorshipPlanner;
                if (planner != null && !planner.IsDisposed && bounds.IntersectsWith(planner.Bounds))
                {
                    Rectangle moved = WorshipMediaPlace.OwnerClearOf(work, planner.Bounds, bounds);
                    planner.Bounds = moved;
                    bounds = WorshipMediaPlace.LibraryBeside(work, moved, Size, MinimumSize);
                }
            }
            // Normal state is set before Bounds so the new bounds become the visible frame rather
            // than the restore bounds of a maximized window.
            if (WindowState != FormWindowState.Normal)
            {
                WindowState = FormWindowState.Normal;
            }
            Bounds = bounds;
        }

        private void LogLibraryFrame(string when)
        {
            // Records the current WindowState into _frameState as a side effect of logging.
            _frameState = WindowState;
            SimpleFileLogger.LogInfo("Media Library " + when
                + " bounds " + Bounds.X.ToString() + "," + Bounds.Y.ToString() + " "
                + Bounds.Width.ToString() + "x" + Bounds.Height.ToString()
                + " columns " + _binTile.Columns.ToString());
        }

        /// <summary>
        /// Saves only after _sizeReady is set, and never while sampling, during a screen check, in
        /// keep-clear mode or when minimized, so temporary frames are not remembered.
        /// </summary>
        private void RememberMediaLibrarySize()
        {
            if (!_sizeReady || _screenSample || ScreenCheckSession.IsActive || _keepClear.Width > 0
                || WindowState == FormWindowState.Minimized)
            {
                return;
            }
            if (WindowState == FormWindowState.Maximized)
            {
                // When maximized, the restore size is stored along with the maximized flag, so the
                // normal size survives for the next open.
                MediaLibraryWindowSize.Save(RestoreBounds.Width, RestoreBounds.Height, true);
                return;
            }
            MediaLibraryWindowSize.Save(Width, Height, false);
        }

        /// <summary>
        /// Lays out the column from the bottom up: the button row sits one gap above the bottom,
        /// the status sits above it, and the list fills what is left. The width is taken from
        /// _lockedCollectionWidth when that is positive, is never below 160, and is shared by the
        /// heading, list and status.
        /// </summary>
        private void ArrangeCollectionsColumn(int gap)
        {
            int lockedWidth = _lockedCollectionWidth > 0 ? _lockedCollectionWidth : _collections.Width;
            int width = Math.Max(160, lockedWidth);
            _collections.Width = width;
            Control bigHeading = PanelBody.Controls["LabelCollections"];
            if (bigHeading != null)
            {
                bigHeading.Width = width;
                _collections.Left = bigHeading.Left;
            }

            _collectionStatus.Left = _collections.Left;
            _collectionStatus.Width = width;

            Control add = PanelBody.Controls["ButtonAddCollection"];
            // Without an add button, the rename button's height sets the height of the button row.
            int buttonHeight = add != null ? add.Height : _collectionRename.Height;
            // Example: body 700 tall, gap 8 and buttons 32 tall put the buttons at 660 and a 44 px
            // status at 608.
            int buttonTop = PanelBody.ClientSize.Height - gap - buttonHeight;
            if (add != null)
            {
                add.Top = buttonTop;
            }
            _collectionRename.Top = buttonTop;
            _collectionDelete.Top = buttonTop;

            int statusHeight = Math.Max(44, _collectionStatus.Height);
            int statusTop = buttonTop - gap - statusHeight;
            _collectionStatus.SetBounds(_collectionStatus.Left, statusTop, _collectionStatus.Width, statusHeight);

            // Asks for room for 14 rows or for every item, whichever is more, plus 4 px. The list
            // is clamped to the space above the status but never below 120. Example: 20 items at
            // 18 px want 364; with Top 60, status at 608 and gap 8, the available 540 leaves 364.
            int rowsWanted = Math.Max(14, _collections.Items.Count);
            int wantedHeight = rowsWanted * Math.Max(1, _collections.ItemHeight) + 4;
            int available = statusTop - gap - _collections.Top;
            _collections.Height = Math.Max(120, Math.Min(available, wantedHeight));
        }

        /// <summary>
        /// Recomputes tile columns for the thumbnail panel, pushes the result into every card, then
        /// refits the scrolling.
        /// </summary>
        private void ApplyBinTiles()
        {
            if (FlowThumbs == null)
            {
                return;
            }

            int available = FlowThumbs.ClientSize.Width;
            // Adds the scrollbar width back, so the width passed in does not depend on whether the
            // bar is currently showing.
            if (FlowThumbs.VerticalScroll.Visible)
            {
                available += SystemInformation.VerticalScrollBarWidth;
            }
            _binTile = MediaLibraryLayout.ColumnsFor(
                available,
                FlowThumbs.Padding.Horizontal,
                12,
                SystemInformation.VerticalScrollBarWidth);

            foreach (ThumbCard card in _cards)
            {
                card.ApplyBin(_binTile);
            }
            FitThumbScroll();
        }

        /// <summary>
        /// Owner-draws the collection rows. The drop-target row (_dropHighlight) gets the primary
        /// fill and white text and overrides selection. A selected row gets the pressed-card fill
        /// and a focus rectangle. Indexes outside the item range, such as -1, are ignored.
        /// </summary>
        private void Collections_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= _collections.Items.Count)
            {
                return;
            }

            bool highlighted = e.Index == _dropHighlight;
            bool selected = (e.State & DrawItemState.Selected) != 0;
            Color fill = highlighted ? RockTheme.Primary : selected ? RockTheme.CardPressed : _collections.BackColor;
            Color textColor = highlighted ? Color.White : RockTheme.Label;

            using (var brush = new SolidBrush(fill))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
            // Text is inset 8 px on the left and 4 px on the right, with the width floored at 0
            // for very narrow rows. A null item draws as empty text.
            var textBounds = new Rectangle(e.Bounds.X + 8, e.Bounds.Y, Math.Max(0, e.Bounds.Width - 12), e.Bounds.Height);
            TextRenderer.DrawText(e.Graphics, _collections.Items[e.Index]?.ToString() ?? "", e.Font ?? _collections.Font,
                textBounds, textColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            if (selected && !highlighted)
            {
                e.DrawFocusRectangle();
            }
        }

        private void Collections_DragEnter(object sender, DragEventArgs e)
        {
            UpdateCollectionDrag(e);
        }

        private void Collections_DragOver(object sender, DragEventArgs e)
        {
            UpdateCollectionDrag(e);
        }

        private void Collections_DragLeave(object sender, EventArgs e)
        {
            // -1 means no row is highlighted.
            SetDropHighlight(-1);
        }

        /// <summary>
        /// Handles two kinds of drop. File paths without the item-id format are imported through
        /// AddFiles, whatever row they land on. Item ids are tagged into the collection of the row
        /// under the pointer.
        /// </summary>
        private void Collections_DragDrop(object sender, DragEventArgs e)
        {
            // The item-id check comes first, so a payload that carries both ids and files is
            // treated as an item drag.
            if (e.Data != null && !e.Data.GetDataPresent("LorleVel.MediaItemIds") && e.Data.GetData(DataFormats.FileDrop) is string[] paths)
            {
                e.Effect = DragDropEffects.Copy;
                AddFiles(paths);
                return;
            }

            int[] ids = ReadDragIds(e);
            CollectionRow row = RowUnder(e);
            SetDropHighlight(-1);
            if (ids.Length == 0 || row == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            // A null tag means the collection cannot take drops; its reject text is shown as a
            // problem.
            string tag = MediaCollection.DropTag(row.Collection);
            if (tag == null)
            {
                e.Effect = DragDropEffects.None;
                ShowDropStatus(MediaCollection.RejectText(row.Collection), false, true);
                return;
            }

            e.Effect = DragDropEffects.Copy;
            bool added;
            bool problem;
            string message = ApplyCollectionDrop(row.Collection, tag, ids, out added, out problem);
            // The reload and status message are not run here; the closure is stored in
            // _afterItemDrag and does them when invoked. It reloads only when something was added.
            _afterItemDrag = () =>
            {
                if (added)
                {
                    Reload(_selectedId, true);
                }
                ShowDropStatus(message, added, problem);
            };
        }

        /// <summary>
        /// Sets the drag effect while the pointer moves over the list. Outside files always copy.
        /// Item ids copy only over a row whose collection yields a drop tag; otherwise the effect
        /// is none and the reject text is shown. Any other payload gets none.
        /// </summary>
        private void UpdateCollectionDrag(DragEventArgs e)
        {
            if (e.Data != null && e.Data.GetDataPresent(DataFormats.FileDrop) && !e.Data.GetDataPresent("LorleVel.MediaItemIds"))
            {
                e.Effect = DragDropEffects.Copy;
                return;
            }

            if (e.Data == null || !e.Data.GetDataPresent("LorleVel.MediaItemIds"))
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            CollectionRow row = RowUnder(e);
            if (row == null || MediaCollection.DropTag(row.Collection) == null)
            {
                e.Effect = DragDropEffects.None;
                if (row != null)
                {
                    ShowDropStatus(MediaCollection.RejectText(row.Collection), false, true);
                }
                return;
            }
            e.Effect = DragDropEffects.Copy;
            // A danger-coloured status left over from an earlier rejected row is cleared once the
            // pointer is over a row that accepts the drop.
            if (_collectionStatus.ForeColor == RockTheme.Danger)
            {
                ShowDropStatus("", false, false);
            }
        }

        /// <summary>
        /// Converts the drag's screen point to list coordinates and finds the row there. As a side
        /// effect it moves the highlight to that row, or clears it when the point is off the rows
        /// or the item is not a CollectionRow.
        /// </summary>
        private CollectionRow RowUnder(DragEventArgs e)
        {
            Point point = _collections.PointToClient(new Point(e.X, e.Y));
            int index = _collections.IndexFromPoint(point);
            if (index < 0 || index >= _collections.Items.Count || !(_collections.Items[index] is CollectionRow row))
            {
                SetDropHighlight(-1);
                return null;
            }
            SetDropHighlight(index);
            return row;
        }

        /// <summary>
        /// Does nothing when the index is unchanged; otherwise repaints only the old and new rows
        /// instead of the whole list.
        /// </summary>
        private void SetDropHighlight(int index)
        {
            if (index == _dropHighlight)
            {
                return;
            }
            int previous = _dropHighlight;
            _dropHighlight = index;
            InvalidateCollectionRow(previous);
            InvalidateCollectionRow(index);
        }

        private void InvalidateCollectionRow(int index)
        {
            if (index < 0 || index >= _collections.Items.Count)
            {
                return;
            }
            _collections.Invalidate(_collections.GetItemRectangle(index));
        }

        /// <summary>
        /// Returns an empty array when the format is missing or its data is not an int array, so
        /// callers only need to check the length.
        /// </summary>
        private static int[] ReadDragIds(DragEventArgs e)
        {
            if (e.Data == null || !e.Data.GetDataPresent("LorleVel.MediaItemIds"))
            {
                return Array.Empty<int>();
            }
            return e.Data.GetData("LorleVel.MediaItemIds") is int[] ids ? ids : Array.Empty<int>();
        }

        /// <summary>
        /// Tags each distinct positive id into the collection by saving its details with the tags
        /// from TagsAfterDrop. Duplicate and non-positive ids are skipped silently. Ids not in the
        /// catalog, and saves that fail, count as failures. Items for which GainsTag is false are
        /// skipped without being counted.
        /// </summary>
        private string ApplyCollectionDrop(MediaCollection collection, string tag, int[] ids, out bool added, out bool problem)
        {
            int pictures = 0, videos = 0, failures = 0;
            var seen = new HashSet<int>();
            foreach (int id in ids)
            {
                if (id <= 0 || !seen.Add(id))
                {
                    continue;
                }
                MediaItem item = CatalogItem(id);
                if (item == null)
                {
                    failures++;
                    continue;
                }
                if (!MediaCollection.GainsTag(item.Tags, tag))
                {
                    continue;
                }
                // The title falls back to the file name. If both are blank, no save is attempted
                // and the item counts as a failure.
                string title = string.IsNullOrWhiteSpace(item.Title) ? item.FileName : item.Title;
                if (string.IsNullOrWhiteSpace(title)
                    || !_database.UpdateDetails(id, title, item.Kind, item.Notes, MediaCollection.TagsAfterDrop(item.Tags, tag)))
                {
                    failures++;
                    continue;
                }
                // Kind "Video", in any letter case, counts as a video; every other kind counts as
                // a picture.
                if (string.Equals(item.Kind, "Video", StringComparison.OrdinalIgnoreCase))
                {
                    videos++;
                }
                else
                {
                    pictures++;
                }
            }

            // Any success is reported as added, with no problem, even if other ids failed. Nothing
            // added with failures gives the save-failed text; nothing added and no failures gives
            // the already text. Example: 3 ids, 2 skipped by GainsTag and 1 missing from the
            // catalog gives problem true.
            added = pictures + videos > 0;
            problem = !added && failures > 0;
            if (added)
            {
                return MediaCollection.AddedConfirmation(pictures, videos, collection.DisplayName);
            }
            return problem
                ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.MediaLibrary_DropSaveFailed, collection.DisplayName)
                : string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.MediaLibrary_DropAlready, collection.DisplayName);
        }

        /// <summary>
        /// Linear search of the cached catalog. Returns null when the catalog is not loaded or the
        /// id is absent.
        /// </summary>
        private MediaItem CatalogItem(int id)
        {
            if (_catalogItems != null)
            {
                foreach (MediaItem item in _catalogItems)
                {
                    if (item.Id == id)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        private void ShowDropStatus(string text, bool added, bool problem)
        {
            _collectionStatus.Text = text ?? "";
            // Header colour for success, danger colour for problems, label colour otherwise; null
            // text shows as empty.
            _collectionStatus.ForeColor = added ? RockTheme.Header : problem ? RockTheme.Danger : RockTheme.Label;
        }

        private void Collections_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored while _loading, so refilling the list in code does not start another reload.
            if (_loading || !(_collections.SelectedItem is CollectionRow row))
            {
                return;
            }
            _collectionId = row.Collection.Id;
            ApplyCollectionButtons(row.Collection);
            Reload(_selectedId);
        }

        private void ApplyCollectionButtons(MediaCollection collection)
        {
            // Only collections with a positive id that are not built in can be renamed or deleted.
            bool editable = collection.Id > 0 && !collection.BuiltIn;
            _collectionRename.Enabled = editable;
            _collectionDelete.Enabled = editable;
        }

        private void AddCollection()
        {
            if (!FormMediaCollection.TryEdit(this, false, "", "", out string name, out string customTag))
            {
                return;
            }
            // A non-positive id means the add failed, and the returned problem text is shown.
            int addedId = _database.AddCollection(name, customTag, out string problem);
            if (addedId <= 0)
            {
                OwnedDialog.ShowMessage(this, problem, Strings.MediaLibrary_Collections, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The new collection becomes current, and the forced reload brings it into the list.
            _collectionId = addedId;
            Reload(_selectedId, true);
        }

        private void RenameCollection()
        {
            // Does nothing unless a CollectionRow that is not built in is selected.
            if (!(_collections.SelectedItem is CollectionRow row) || row.Collection.BuiltIn)
            {
                return;
            }
            // The existing tags are joined back into text to prefill the dialog.
            if (!FormMediaCollection.TryEdit(this, true, row.Collection.Name, MediaTagText.Join(row.Collection.Tags), out string name, out string customTag))
            {
                return;
            }
            if (!_database.RenameCollection(row.Collection.Id, name, customTag, out string problem))
            {
                OwnedDialog.ShowMessage(this, problem, Strings.MediaLibrary_Collections, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Reload(_selectedId, true);
        }

        private void DeleteCollection()
        {
            if (!(_collections.SelectedItem is CollectionRow row) || row.Collection.BuiltIn)
            {
                return;
            }
            DialogResult answer = OwnedDialog.ShowMessage(this,
                string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.MediaLibrary_CollectionDeleteAsk, row.Collection.DisplayName),
                Strings.MediaLibrary_Collections, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            // Anything but Yes cancels the delete.
            if (answer != DialogResult.Yes)
            {
                return;
            }
            if (!_database.DeleteCollection(row.Collection.Id))
            {
                OwnedDialog.ShowMessage(this, Strings.MediaLibrary_CollectionSaveFailed, Strings.MediaLibrary_Collections, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Clears the current collection id before the forced reload, since the deleted one no
            // longer exists.
            _collectionId = 0;
            Reload(_selectedId, true);
        }

        /// <summary>
        /// Uses the cached catalog only when it is loaded and error-free, and either a warm cache
        /// is available or it is younger than CatalogTtl. force bypasses both checks.
        /// </summary>
        private void Reload(int keepId, bool force = false)
        {
            bool warm = !force && MediaCatalogWarm.TryLibrary(out MediaLibraryBrowse _);
            bool cached = _catalogItems != null
                && string.IsNullOrEmpty(_catalogError)
                && (warm || (DateTime.UtcNow - _catalogAtUtc < CatalogTtl));
            if (force || !cached)
            {
                ReadCatalog(force);
            }

            // _loading stays raised while ShowMatches refills controls, so selection events are
            // ignored; finally lowers it even if something throws.
            _loading = true;
            try
            {
                AttachRights(_catalogItems);
                // A null catalog is shown as an empty list.
                ShowMatches(_catalogItems ?? new List<MediaItem>(), _catalogCollections, _catalogError, keepId);
            }
            finally
            {
                _loading = false;
            }
        }

        /// <summary>
        /// Prefers the warm shared cache unless forced, copying its item list. Otherwise it
        /// searches everything in the database and lists the collections. Only an error-free
        /// database read is stored back into the warm cache. Timings are logged only while _picking
        /// is set.
        /// </summary>
        private void ReadCatalog(bool force)
        {
            var timer = System.Diagnostics.Stopwatch.StartNew();
            if (_picking)
            {
                SimpleFileLogger.LogInfo("Media picker catalog read start");
            }
            if (!force && MediaCatalogWarm.TryLibrary(out MediaLibraryBrowse warmed))
            {
                _catalogItems = new List<MediaItem>(warmed.Items);
                _catalogCollections = warmed.Collections;
                _catalogError = warmed.Error ?? string.Empty;
                _catalogAtUtc = DateTime.UtcNow;
                ApplyInboxCount(warmed.InboxCount);
                if (_picking)
                {
                    SimpleFileLogger.LogInfo("Media picker catalog read warm ms " + timer.ElapsedMilliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                return;
            }

            IReadOnlyList<MediaItem> all = _database.Search("", "All", out string error);
            _catalogCollections = _database.ListCollections();
            _catalogError = error ?? "";
            // _fullItems is cleared on every database read; a warm read leaves it as it was.
            _fullItems.Clear();
            if (!string.IsNullOrEmpty(_catalogError))
            {
                _catalogItems = new List<MediaItem>();
                // MinValue makes the catalog look expired, and the error string also blocks the
                // cached path in Reload.
                _catalogAtUtc = DateTime.MinValue;
                return;
            }
            _catalogItems = new List<MediaItem>(all);
            _catalogAtUtc = DateTime.UtcNow;
            MediaCatalogWarm.Store(new MediaLibraryBrowse
            {
                Items = _catalogItems,
                Collections = _catalogCollections,
                Error = _catalogError
            });
            if (_picking)
            {
                SimpleFileLogger.LogInfo("Media picker catalog read done ms " + timer.ElapsedMilliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    + " items " + _catalogItems.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Installs a supplied browse result the same way ReadCatalog does. It seeds _fullItems
        /// with the browse's First item and shows the items with no item kept selected. It then
        /// applies the inbox count and stores the result in the warm cache, all while _loading is
        /// raised.
        /// </summary>
        private void ShowPrepared(MediaLibraryBrowse browse)
        {
            _preparedFirst = browse.First;
            _catalogItems = new List<MediaItem>(browse.Items);
            _catalogCollections = browse.Collections;
            _catalogError = browse.Error ?? "";
            _catalogAtUtc = string.IsNullOrEmpty(_catalogError) ? DateTime.UtcNow : DateTime.MinValue;
            _fullItems.Clear();
            if (browse.First != null)
            {
                _fullItems[browse.First.Id] = browse.First;
            }

            _loading = true;
            try
            {
                AttachRights(_catalogItems);
                ShowMatches(_catalogItems, browse.Collections, browse.Error, 0);
                ApplyInboxCount(browse.InboxCount);
                MediaCatalogWarm.Store(browse);
            }
            finally
            {
                _loading = false;
            }
        }

        /// <summary>
        /// Reentrancy guard: a call made while cards are being built only marks them stale. Once
        /// the build ends, a stale mark queues one catalog refresh. While _thumbFollowUps is
        /// raised, a nested call does not queue another.
        /// </summary>
        private void ShowMatches(IReadOnlyList<MediaItem> matched, IReadOnlyList<MediaCollection> collections, string error, int keepId)
        {
            if (_buildingThumbs)
            {
                _thumbsStale = true;
                return;
            }
            _buildingThumbs = true;
            try
            {
                BuildMatches(matched, collections, error, keepId);
            }
            finally
            {
                _buildingThumbs = false;
            }
            if (_thumbsStale && _thumbFollowUps < 1)
            {
                _thumbsStale = false;
                _thumbFollowUps++;
                try
                {
                    QueueCatalogRefresh(_selectedId, false);
                }
                finally
                {
                    _thumbFollowUps--;
                }
            }
        }

        /// <summary>
        /// Builds the card universe from the matched items, adding free backgrounds only when there
        /// is no error. On error it clears the cards and selection, refills the collections with no
        /// items, and shows the message in place of the thumbnails. Otherwise it reuses cards when
        /// the id set already matches, adjusts the cards in place, and queues builds for any
        /// missing cards. Only when every card exists does it run tiling, online thumbnails,
        /// background repair and filtering.
        /// </summary>
        private void BuildMatches(IReadOnlyList<MediaItem> matched, IReadOnlyList<MediaCollection> collections, string error, int keepId)
        {
            EnsureOnlineCatalog();
            var universe = new List<MediaItem>(matched);
            if (string.IsNullOrEmpty(error))
            {
                IncludeFreeBackgrounds(universe, true);
            }

            if (!string.IsNullOrEmpty(error))
            {
                _pendingCards = null;
                ClearThumbs();
                // Raised around FillCollections so the list's selection changes do not trigger a
                // reload.
                _loading = true;
                try
                {
                    FillCollections(collections, Array.Empty<MediaItem>());
                }
                finally
                {
                    _loading = false;
                }
                LabelEmpty.Text = error;
                LabelEmpty.Visible = true;
                FlowThumbs.Visible = false;
                _selectedId = 0;
                _selectedIds.Clear();
                ShowEditor(null);
                _shownFilter = string.Empty;
                return;
            }

            bool sameUniverse = SameCardSet(universe);
            if (sameUniverse)
            {
                _pendingCards = null;
                ApplyCardFilter(universe, collections, keepId);
                return;
            }

            int missing = CountMissing(universe);
            // Between 1 and 12 new items are added by keeping the visible thumbs, falling back to
            // SyncCards. With more than 12 new items, or none missing but extra cards present,
            // stale cards are only dropped. Example: 5 new items take the repair path; 40 take the
            // drop path, and QueueCardBuild then creates the rest.
            if (missing > 0 && missing <= 12)
            {
                bool repaired = KeepVisibleThumbs(universe, keepId);
                if (!repaired)
                {
                    SyncCards(universe, keepId);
                }
            }
            else
            {
                DropCardsNotIn(universe);
            }

            if (MissingCards(universe))
            {
                QueueCardBuild(universe, collections, keepId);
                return;
            }

            ApplyBinTiles();
            QueueOnlineThumbs(universe);
            RepairBlankBackgrounds(universe);
            ApplyCardFilter(universe, collections, keepId);
        }

        /// <summary>
        /// True only when the counts match and every card's id is in the universe. An empty card
        /// list never matches, so the first load always builds.
        /// </summary>
        private bool SameCardSet(IReadOnlyList<MediaItem> universe)
        {
            if (_cards.Count == 0 || _cards.Count != universe.Count)
            {
                return false;
            }
            var wanted = new HashSet<int>();
            foreach (MediaItem item in universe)
            {
                wanted.Add(item.Id);
            }
            foreach (ThumbCard card in _cards)
            {
                if (!wanted.Contains(card.ItemId))
                {
                    return false;
                }
            }
            return true;
        }

        private int CountMissing(IReadOnlyList<MediaItem> universe)
        {
            var have = new HashSet<int>();
            foreach (ThumbCard card in _cards)
            {
                have.Add(card.ItemId);
            }
            int count = 0;
            foreach (MediaItem item in universe)
            {
                if (!have.Contains(item.Id))
                {
                    count++;
                }
            }
            return count;
        }

        private void DropCardsNotIn(IReadOnlyList<MediaItem> universe)
        {
            var wanted = new HashSet<int>();
            foreach (MediaItem item in universe)
            {
                wanted.Add(item.Id);
            }
            // Walks backwards so RemoveAt does not shift indexes that are still to be visited.
            // Each removed card is released, then disposed.
            for (int index = _cards.Count - 1; index >= 0; index--)
            {
                if (wanted.Contains(_cards[index].ItemId))
                {
                    continue;
                }
                ThumbCard gone = _cards[index];
                _cards.RemoveAt(index);
                gone.Release();
                gone.Dispose();
            }
        }

        /// <summary>
        /// Stops at the first universe item that has no card.
        /// </summary>
        private bool MissingCards(IReadOnlyList<MediaItem> universe)
        {
            var have = new HashSet<int>();
            foreach (ThumbCard card in _cards)
            {
                have.Add(card.ItemId);
            }
            foreach (MediaItem item in universe)
            {
                if (!have.Contains(item.Id))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stores the collections and keep id for use once the pump finishes. A pending list of the
        /// same length keeps its position and is only pumped when no pump is running or posted. Any
        /// other universe restarts the build from index 0.
        /// </summary>
        private void QueueCardBuild(List<MediaItem> universe, IReadOnlyList<MediaCollection> collections, int keepId)
        {
            _pendingCollections = collections;
            _pendingKeepId = keepId;
            if (_pendingCards != null && _pendingCards.Count == universe.Count)
            {
                if (!_pumpingCards && !_cardPumpPosted)
                {
                    PumpCardBuild();
                }
                return;
            }
            _pendingCards = universe;
            _pendingIndex = 0;
            PumpCardBuild();
        }
    }
}
