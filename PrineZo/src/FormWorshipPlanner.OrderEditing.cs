/*
 * Edits the service order held in _items and keeps the lyric sign-in prompt for the embedded
 * SongSelect page. Keyboard keys and board menu commands copy, paste, duplicate, remove, insert
 * and move lines. Dropped files either become new lines or set a slide background. Most structural
 * edits take a list snapshot first (RememberList or BeginBatch), so one user action is one undo
 * step in _listUndo/_listRedo. Inserts pass their target through _insertAt, which PlaceItem reads.
 * Edits that move lines read the presenter's on-air index and slide first, shift them with
 * PresenterPlanEdit for each insert or remove, and pass the result to PersistStructure or
 * PublishPresenter so the live output stays on the same line.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace PrineZo
{
    public partial class FormWorshipPlanner : Form
    {
        /// <summary>
        /// Attaches a continuation that runs only when the task faulted: it is skipped on success
        /// and on cancellation. Reading completed.Exception marks the fault as observed, so it is
        /// not raised later as an unobserved task exception. ExecuteSynchronously keeps this light
        /// handler on the thread that completes the task.
        /// </summary>
        private static void ObserveScript(Task task) {
            task.ContinueWith(
                delegate(Task completed) {
                    GC.KeepAlive(completed.Exception);
                },
                CancellationToken.None,
                TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default);
        }

        /// <summary>
        /// Reports whether the embedded page is showing a sign-in screen. A missing page gives an
        /// empty probe, and the Href fallback below then stays empty too.
        /// </summary>
        private async Task<bool> PageAsksForSignInAsync()
        {
            CoreWebView2 core = _songSelectPage == null ? null : _songSelectPage.CoreWebView2;
            SongSelectPageProbe probe = await ReadProbeAsync(core);
            // The script can fail or return no href; the view's Source still gives
            // SongSelectLyrics.IsSignIn a URL to judge by.
            if (probe.Href.Length == 0)
            {
                probe.Href = core == null ? string.Empty : core.Source ?? string.Empty;
            }
            return SongSelectLyrics.IsSignIn(probe);
        }

        /// <summary>
        /// Runs a small script in the page that returns its URL, title and up to 500 characters of
        /// visible text with whitespace collapsed, then parses that JSON into a probe. Whenever the
        /// page cannot be read, an empty probe is returned instead of an exception, so callers only
        /// need to test for empty fields.
        /// </summary>
        private async Task<SongSelectPageProbe> ReadProbeAsync(CoreWebView2 core)
        {
            // A closed fetch or a disposed form must not touch the web view again.
            if (core == null || IsDisposed || _lyricFetchClosed)
            {
                return new SongSelectPageProbe();
            }
            try
            {
                string raw = await RunPageScriptAsync(core,
                    "(function(){\r\n" +
                    "  var href=location.href||'';\r\n" +
                    "  var title=document.title||'';\r\n" +
                    "  var body='';\r\n" +
                    "  if(document.body){\r\n" +
                    "    body=(document.body.innerText||'').replace(/\\s+/g,' ').trim().slice(0,500);\r\n" +
                    "  }\r\n" +
                    "  return JSON.stringify({href:href, title:title, body:body});\r\n" +
                    "})()");
                return SongSelectLyrics.ParseProbe(raw);
            }
            catch (Exception ex)
            {
                // Only the message is logged as a warning, because an unreadable page is treated
                // as "unknown", not as an error.
                SimpleFileLogger.LogWarning("Could not read the SongSelect page. " + ex.Message);
                return new SongSelectPageProbe();
            }
        }

        /// <summary>
        /// Restarts a paused lyric queue once the user has signed in. Each guard below returns
        /// without resuming, so the queue stays paused until the page is readable, is not a sign-in
        /// page, and is on the songselect.ccli.com host. Resume must run before PumpAsync, or the
        /// pump would find the queue still paused.
        /// </summary>
        private async Task MaybeResumeLyricFetchAsync()
        {
            if (!_lyricQueue.IsPaused || IsDisposed || _lyricFetchClosed)
            {
                return;
            }
            CoreWebView2 core = _songSelectPage == null ? null : _songSelectPage.CoreWebView2;
            if (core == null)
            {
                return;
            }
            SongSelectPageProbe probe = await ReadProbeAsync(core);
            if (probe.Href.Length == 0)
            {
                probe.Href = core.Source ?? string.Empty;
            }
            // Still no URL even after the Source fallback: the page state is unknown, so the queue
            // stays paused.
            if (probe.Href.Length == 0)
            {
                return;
            }
            if (SongSelectLyrics.IsSignIn(probe))
            {
                return;
            }
            // Being off the sign-in page is not enough; a page on another host does not count as a
            // signed-in session.
            if (!probe.Href.Contains("songselect.ccli.com", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            _lyricQueue.Resume();
            HideLyricNotice();
            await PumpAsync();
        }

        /// <summary>
        /// Shows the sign-in panel, building it on first use. ArrangeShell runs only when
        /// visibility actually changes, so repeated calls while the prompt is up cost nothing.
        /// </summary>
        private void ShowLyricNotice()
        {
            if (IsDisposed || _body == null)
            {
                return;
            }
            EnsureLyricNotice();
            if (_lyricNotice.Visible)
            {
                return;
            }
            _lyricNotice.Visible = true;
            ArrangeShell();
        }

        /// <summary>
        /// Mirror of ShowLyricNotice: does nothing when the panel was never built or is already
        /// hidden.
        /// </summary>
        private void HideLyricNotice()
        {
            if (_lyricNotice == null || !_lyricNotice.Visible || IsDisposed)
            {
                return;
            }
            _lyricNotice.Visible = false;
            ArrangeShell();
        }

        /// <summary>
        /// Builds the notice panel, its label and its button once, and adds them to _body.
        /// PlaceLyricNotice later sets every bound, so the Location and Size given here apply only
        /// until it runs.
        /// </summary>
        private void EnsureLyricNotice()
        {
            if (_lyricNotice != null)
            {
                return;
            }
            _lyricNotice = new Panel
            {
                Name = "PanelLyricSignIn",
                Visible = false,
                BackColor = PrineZo.UI.RockTheme.Header,
                ForeColor = Color.White,
                Location = new Point(8, 400),
                Size = new Size(640, 64)
            };
            _lyricSignInText = new Label
            {
                Name = "LabelLyricSignIn",
                AutoSize = false,
                ForeColor = Color.White,
                BackColor = PrineZo.UI.RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 11f),
                TextAlign = ContentAlignment.MiddleLeft,
                UseMnemonic = false,
                Text = Strings.Get("Worship_LyricSignIn")
            };
            PrineZo.UI.LorleVelToolTips.Set(_lyricSignInText, "Worship_LyricSignIn_ToolTip", false);
            _lyricSignIn = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonLyricSignIn",
                Text = Strings.Get("Worship_LyricSignInButton"),
                CenterText = true,
                Font = new Font("Segoe UI Semibold", 11f),
                ForeColor = Color.White,
                Size = new Size(220, 40)
            };
            _lyricSignIn.IsPrimary = false;
            _lyricSignIn.IsLight = false;
            _lyricSignIn.IsDanger = false;
            _lyricSignIn.SetChromeFace(WorshipViewerChromeLayout.ViewBlue);
            PrineZo.UI.LorleVelToolTips.Set(_lyricSignIn, "Worship_LyricSignInButton_ToolTip", false);
            _lyricSignIn.Click += (object _, EventArgs _) => SignInToSongSelectForLyrics();
            _lyricNotice.Controls.Add(_lyricSignInText);
            _lyricNotice.Controls.Add(_lyricSignIn);
            _body.Controls.Add(_lyricNotice);
        }

        /// <summary>
        /// Computes the panel height needed at a given width, or 0 while the notice is hidden. The
        /// button gets its text width plus 36, kept between 160 and 320. The text wraps in what is
        /// left after the button and 28 pixels of margin, at least 80. Example: width 640, button
        /// text 150 wide, font height 20: button 186, text width 426, button height max(40, 38) =
        /// 40; if the text wraps to 40 pixels, the result is max(56, 56) = 56.
        /// </summary>
        private int LyricNoticeHeight(int width)
        {
            if (_lyricNotice == null || !_lyricNotice.Visible || _lyricSignInText == null || _lyricSignIn == null)
            {
                return 0;
            }
            int buttonWidth = Math.Min(320, Math.Max(160, TextRenderer.MeasureText(_lyricSignIn.Text, _lyricSignIn.Font).Width + 36));
            int textWidth = Math.Max(80, width - buttonWidth - 28);
            Size text = TextRenderer.MeasureText(_lyricSignInText.Text, _lyricSignInText.Font, new Size(textWidth, int.MaxValue), TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
            int buttonHeight = Math.Max(40, _lyricSignIn.Font.Height + 18);
            return Math.Max(buttonHeight + 16, text.Height + 16);
        }

        /// <summary>
        /// Lays out the label and the button inside the given bounds. On a narrow panel the button
        /// goes under the text; otherwise it is right-aligned and vertically centred beside the
        /// text.
        /// </summary>
        private void PlaceLyricNotice(int x, int y, int width, int height)
        {
            if (_lyricNotice == null || _lyricSignInText == null || _lyricSignIn == null)
            {
                return;
            }
            _lyricNotice.SetBounds(x, y, width, height);
            // The button is at most width - 24 (never below 120), so it still fits when the panel
            // is narrow.
            int buttonWidth = Math.Min(Math.Max(120, width - 24), Math.Max(160, TextRenderer.MeasureText(_lyricSignIn.Text, _lyricSignIn.Font).Width + 36));
            int buttonHeight = Math.Max(40, _lyricSignIn.Font.Height + 18);
            // Example: width 300 with a 186-wide button is below 186 + 180 = 366, so the stacked
            // layout is used; at width 640 the side-by-side layout is used.
            if (width < buttonWidth + 180)
            {
                // The text keeps whatever height the button and 16 pixels of spacing leave, but
                // never less than 24.
                int textHeight = Math.Max(24, height - buttonHeight - 16);
                _lyricSignInText.SetBounds(8, 4, Math.Max(40, width - 16), textHeight);
                _lyricSignIn.SetBounds(8, textHeight + 8, buttonWidth, buttonHeight);
            }
            else
            {
                int buttonX = width - buttonWidth - 8;
                _lyricSignIn.SetBounds(buttonX, Math.Max(8, (height - buttonHeight) / 2), buttonWidth, buttonHeight);
                _lyricSignInText.SetBounds(8, 4, Math.Max(40, buttonX - 16), Math.Max(24, height - 8));
            }
        }

        /// <summary>
        /// Shows newly fetched lyrics for a library song. The grid is rebound first, and a failure
        /// there is logged so the viewer and stage refresh still runs. Only the first song line
        /// linked to this SongId supplies the preview model. If no line uses the song, only the
        /// grid is refreshed.
        /// </summary>
        private void RefreshLyricSurfaces(WorshipSong song)
        {
            if (IsDisposed)
            {
                return;
            }
            try
            {
                BindGrid();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The order could not show the new lyrics.", ex);
            }

            WorshipPreviewModel model = null;
            foreach (WorshipPlanItem item in _items)
            {
                if (!string.Equals(WorshipItemKinds.Normalize(item.Kind), "song", StringComparison.Ordinal))
                {
                    continue;
                }
                WorshipSong lib = LibrarySongFor(item);
                if (lib != null && lib.SongId == song.SongId)
                {
                    model = ModelFor(item);
                    break;
                }
            }
            if (model == null)
            {
                return;
            }
            FormWorshipItemViewer.RefreshSong(song.SongId, model);
            FormWorshipStage.RefreshSong(song.SongId, model);
        }

        /// <summary>
        /// The flag is set before disposal, so ReadProbeAsync and MaybeResumeLyricFetchAsync stop
        /// using the page even if Dispose throws.
        /// </summary>
        private void CloseLyricFetch()
        {
            _lyricFetchClosed = true;
            try
            {
                _lyricFetchPage?.Dispose();
                _lyricFetchPage = null;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The SongSelect lyric browser was not closed. " + ex.Message);
            }
        }

        /// <summary>
        /// Pushes a copy of the whole list onto the undo stack. Nothing is pushed while
        /// RestoreItems is rebuilding the list or while a batch is open, so a multi-line edit stays
        /// one step. At most 40 snapshots are kept: the 41st drops the oldest. Any new edit clears
        /// redo, because the redo snapshots came from the state that is being replaced.
        /// </summary>
        private void RememberList()
        {
            if (_restoringList || _batchUndo)
            {
                return;
            }
            // Each item goes through CopyItem, so later edits to live items do not change the
            // snapshot.
            _listUndo.Add(_items.Select(CopyItem).ToList());
            if (_listUndo.Count > 40)
            {
                _listUndo.RemoveAt(0);
            }
            _listRedo.Clear();
        }

        /// <summary>
        /// The snapshot must be taken before _batchUndo is set, since RememberList returns early
        /// once the flag is on.
        /// </summary>
        private void BeginBatch()
        {
            RememberList();
            _batchUndo = true;
        }

        private void EndBatch()
        {
            _batchUndo = false;
        }

        /// <summary>
        /// Used when a batch ended up changing nothing: it removes the newest snapshot, the one
        /// BeginBatch pushed, so no empty undo step remains.
        /// </summary>
        private void CancelBatch()
        {
            _batchUndo = false;
            if (_listUndo.Count > 0)
            {
                _listUndo.RemoveAt(_listUndo.Count - 1);
            }
        }

        /// <summary>
        /// Clears both stacks and any open batch, so undo cannot bring back the lines of a list
        /// that has been replaced.
        /// </summary>
        private void ForgetListHistory()
        {
            _listUndo.Clear();
            _listRedo.Clear();
            _batchUndo = false;
        }

        /// <summary>
        /// Saves the current list for redo, then pops and restores the newest undo snapshot.
        /// </summary>
        private void UndoListChange()
        {
            if (_listUndo.Count == 0)
            {
                _status.Text = Strings.Get("Worship_UndoNone");
                return;
            }
            _listRedo.Add(_items.Select(CopyItem).ToList());
            List<WorshipPlanItem> previous = _listUndo[_listUndo.Count - 1];
            _listUndo.RemoveAt(_listUndo.Count - 1);
            RestoreItems(previous);
            _status.Text = Strings.Get("Worship_Undone");
        }

        /// <summary>
        /// The current list goes straight onto _listUndo, not through RememberList, so the redo
        /// stack is kept for further redos.
        /// </summary>
        private void RedoListChange()
        {
            if (_listRedo.Count == 0)
            {
                _status.Text = Strings.Get("Worship_RedoNone");
                return;
            }
            _listUndo.Add(_items.Select(CopyItem).ToList());
            List<WorshipPlanItem> next = _listRedo[_listRedo.Count - 1];
            _listRedo.RemoveAt(_listRedo.Count - 1);
            RestoreItems(next);
            _status.Text = Strings.Get("Worship_Redone");
        }

        /// <summary>
        /// Replaces the live list with copies of a snapshot. The snapshot is copied again so it
        /// stays unchanged in history and can be restored twice. _restoringList stops BindGrid or
        /// ShowInline from recording the restore as a new edit, and the finally clears it even if
        /// binding throws.
        /// </summary>
        private void RestoreItems(List<WorshipPlanItem> items)
        {
            _restoringList = true;
            try
            {
                _items.Clear();
                _items.AddRange(items.Select(CopyItem));
                // The selection is clamped to the shorter list; an empty list gives -1, and then
                // no inline editor is shown.
                if (_selected >= _items.Count)
                {
                    _selected = _items.Count - 1;
                }
                BindGrid();
                if (_selected >= 0)
                {
                    ShowInline(_selected);
                }
            }
            finally
            {
                _restoringList = false;
            }
        }

        /// <summary>
        /// Handles order shortcuts only while the order board is visible and no text box has focus,
        /// so Delete, Ctrl+C and the arrow keys keep their normal meaning while typing. Returns
        /// true when the key was used.
        /// </summary>
        private bool TryOrderKey(Keys keyData)
        {
            if (_order == null || !_order.Visible || TypingInBox())
            {
                return false;
            }
            if (keyData == Keys.Delete)
            {
                RemoveSelectedLines();
                return true;
            }
            if (keyData == (Keys.Control | Keys.C))
            {
                CopySelectedLines();
                return true;
            }
            if (keyData == (Keys.Control | Keys.V))
            {
                PasteLines();
                return true;
            }
            if (keyData == (Keys.Control | Keys.D))
            {
                DuplicateLines();
                return true;
            }
            if (keyData == (Keys.Control | Keys.Z))
            {
                UndoListChange();
                return true;
            }
            if (keyData == (Keys.Control | Keys.Y))
            {
                RedoListChange();
                return true;
            }
            // Enter opens the song editor for a song line and the field editor for any other line.
            if (keyData == Keys.Enter)
            {
                int chosen = SelectedIndex();
                if (chosen >= 0 && chosen < _items.Count && WorshipItemKinds.Normalize(_items[chosen].Kind) == "song")
                {
                    EditSong(chosen);
                }
                else
                {
                    EditFields(chosen);
                }
                return true;
            }
            if (keyData == Keys.Up)
            {
                NudgeSelection(-1);
                return true;
            }
            if (keyData == Keys.Down)
            {
                NudgeSelection(1);
                return true;
            }
            return false;
        }

        private void NudgeSelection(int delta)
        {
            if (_items.Count == 0)
            {
                return;
            }

            int current = SelectedIndex();
            int next = current < 0
                ? 0
                : Math.Max(0, Math.Min(_items.Count - 1, current + delta));
            _selected = next;
            _order.Choose(next);
            ShowInline(next);
        }

        /// <summary>
        /// Returns the selected rows in ascending order: the board's multi-selection, filtered to
        /// valid indexes, or else the single selected row. Duplicate and remove depend on this
        /// order for their index arithmetic.
        /// </summary>
        private List<int> SelectedIndexes()
        {
            List<int> rows = new List<int>();
            if (_order != null)
            {
                foreach (int index in _order.SelectedIndices)
                {
                    if (index >= 0 && index < _items.Count)
                    {
                        rows.Add(index);
                    }
                }
            }
            if (rows.Count == 0 && SelectedIndex() >= 0)
            {
                rows.Add(SelectedIndex());
            }
            rows.Sort();
            return rows;
        }

        /// <summary>
        /// Fills an in-form clipboard with copies of the selected lines, so editing a line after
        /// copying does not change what gets pasted.
        /// </summary>
        private void CopySelectedLines()
        {
            List<int> rows = SelectedIndexes();
            if (rows.Count == 0)
            {
                _status.Text = Strings.Get("Worship_SelectItem");
                return;
            }
            _copiedLines = rows.Select(index => CopyItem(_items[index])).ToList();
            _status.Text = Strings.Get("Worship_CopiedLines");
        }

        /// <summary>
        /// Inserts the copied lines after the selection, or at the end when nothing is selected, as
        /// one undo step. Each line is copied again so the clipboard can be pasted more than once.
        /// ItemId 0 and the stripped line key make every pasted line a new line and not a second
        /// reference to its source.
        /// </summary>
        private void PasteLines()
        {
            if (_copiedLines.Count == 0)
            {
                _status.Text = Strings.Get("Worship_NoClipboard");
                return;
            }

            int airIndex = FormPresenterService.OnAirIndex;
            int airSlide = FormPresenterService.OnAirSlide;
            int insertAt = SelectedIndex();
            insertAt = insertAt < 0 ? _items.Count : insertAt + 1;
            BeginBatch();
            try
            {
                foreach (WorshipPlanItem source in _copiedLines)
                {
                    WorshipPlanItem item = CopyItem(source);
                    item.ItemId = 0;
                    item.ItemJson = PlanAssetIdentity.WithoutLineKey(item.ItemJson);
                    _insertAt = insertAt;
                    airIndex = PresenterPlanEdit.AfterInsert(airIndex, insertAt);
                    PlaceItem(item);
                    // The next line goes right after the one just placed, read from _selected, so
                    // pasted lines keep their copied order.
                    insertAt = _selected + 1;
                }
            }
            finally
            {
                EndBatch();
            }
            // The on-air index has been shifted for every inserted line, so the presenter stays on
            // the line it was showing.
            PersistStructure(airIndex, airSlide);
            _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_PastedLines"), _copiedLines.Count);
            ShowInline(_selected);
        }

        /// <summary>
        /// Inserts a copy directly after each selected line. Rows are ascending, so each earlier
        /// insert pushes later rows down by one; inserted adds that shift. Example: rows 1 and 3:
        /// the copy of 1 goes to 2, then the old row 3 is now at 4 and its copy goes to 5.
        /// </summary>
        private void DuplicateLines()
        {
            List<int> rows = SelectedIndexes();
            if (rows.Count == 0)
            {
                _status.Text = Strings.Get("Worship_SelectItem");
                return;
            }

            int airIndex = FormPresenterService.OnAirIndex;
            int airSlide = FormPresenterService.OnAirSlide;
            BeginBatch();
            int inserted = 0;
            try
            {
                foreach (int row in rows)
                {
                    WorshipPlanItem copy = CopyItem(_items[row + inserted]);
                    copy.ItemId = 0;
                    copy.ItemJson = PlanAssetIdentity.WithoutLineKey(copy.ItemJson);
                    int insertAt = row + inserted + 1;
                    _insertAt = insertAt;
                    airIndex = PresenterPlanEdit.AfterInsert(airIndex, insertAt);
                    PlaceItem(copy);
                    inserted++;
                }
            }
            finally
            {
                EndBatch();
            }
            PersistStructure(airIndex, airSlide);
            _status.Text = Strings.Get("Worship_Duplicated");
            ShowInline(_selected);
        }

        /// <summary>
        /// Removes the selected lines as one undo step, saves, and tells the presenter where live
        /// output now stands.
        /// </summary>
        private void RemoveSelectedLines()
        {
            List<int> rows = SelectedIndexes();
            if (rows.Count == 0)
            {
                _status.Text = Strings.Get("Worship_SelectItem");
                return;
            }

            // The new live place is worked out before any line is removed. Rows are visited from
            // highest to lowest with a shrinking count, and once the live line itself is removed
            // the place becomes blank and stays blank.
            int originalAir = FormPresenterService.OnAirIndex;
            PresenterLivePlace place = new PresenterLivePlace(originalAir, false);
            int count = _items.Count;
            foreach (int row in rows.OrderByDescending(row => row))
            {
                if (!place.Blank)
                {
                    place = PresenterPlanEdit.AfterRemove(place.Index, row, count);
                }
                count--;
            }
            bool airRemoved = rows.Contains(originalAir);
            // When the live line is deleted, the slide resets to 0; otherwise the current slide is
            // kept.
            int airSlide = airRemoved ? 0 : FormPresenterService.OnAirSlide;

            BeginBatch();
            try
            {
                // Removing from the highest index down keeps the lower indexes still to be removed
                // valid.
                for (int i = rows.Count - 1; i >= 0; i--)
                {
                    _items.RemoveAt(rows[i]);
                }
            }
            finally
            {
                EndBatch();
            }
            // Selects the line that moved into the first removed position, or the new last line;
            // an empty list gives -1.
            _selected = Math.Min(rows[0], _items.Count - 1);
            BindGrid();
            if (_selected >= 0)
            {
                ShowInline(_selected);
            }
            SavePlan();
            _status.Text = Strings.Get("Worship_ItemRemoved");
            PublishPresenter(place.Index, airSlide, place.Blank);
        }

        /// <summary>
        /// Runs a command chosen on a line of the order board. The line is selected first.
        /// Out-of-range indexes are ignored.
        /// </summary>
        internal void HandleOrderCommand(int index, string command)
        {
            if (index < 0 || index >= _items.Count)
            {
                return;
            }
            _selected = index;
            // A bare "above" or "below" carries no kind, so the line is only selected.
            if (command == "above" || command == "below")
            {
                return;
            }
            if (command.StartsWith("above:", StringComparison.Ordinal) || command.StartsWith("below:", StringComparison.Ordinal))
            {
                bool above = command.StartsWith("above:", StringComparison.Ordinal);
                // "above:" and "below:" are both six characters, so the kind token always starts
                // at index 6.
                InsertKind(index, above, command.Substring(above ? 6 : 6));
                return;
            }
            // The delete prompt is owned by the presenter window when it is the active form,
            // otherwise by this form.
            if (command == "delete") { RemoveAt(index, ActiveForm is FormPresenterService ? ActiveForm : this); return; }
            if (command == "duplicate") { DuplicateAt(index); return; }
            if (command == "moveup") { _selected = index; Move(-1); return; }
            if (command == "movedown") { _selected = index; Move(1); return; }
            if (command == "view") { OpenViewer(index); return; }
            if (command == "edit") { EditChosen(index); return; }
            if (command == "settings") { EditFields(index); return; }
            if (command == "location") { OpenFileLocation(index); return; }
            if (command == "songpage") { ShowSongSelectPage(index); }
        }

        /// <summary>
        /// Above inserts at the line's own index; below inserts at the next index.
        /// </summary>
        private void InsertKind(int index, bool above, string token)
        {
            InsertToken(above ? index : index + 1, token);
        }

        /// <summary>
        /// Adds a line of the given kind at a clamped position; at may equal Count, which means the
        /// end.
        /// </summary>
        private void InsertToken(int at, string token)
        {
            at = Math.Max(0, Math.Min(at, _items.Count));
            if (string.Equals(token, "chosen", StringComparison.Ordinal))
            {
                OpenChosenClips(at);
                return;
            }
            int airIndex = FormPresenterService.OnAirIndex;
            int airSlide = FormPresenterService.OnAirSlide;
            // NumberStyles.None accepts digits only: "deck:12" gives 12, while "deck:-1" or "deck:
            // 5" fail and fall through to the normal kind handling.
            if (token.StartsWith("deck:", StringComparison.Ordinal) &&
                int.TryParse(token.Substring("deck:".Length), NumberStyles.None, CultureInfo.InvariantCulture, out int deckId))
            {
                GeneratedDeckDefinition deck = _generatedDecks.FirstOrDefault(row => row.DeckId == deckId);
                _insertAt = at;
                // If the deck is not in _generatedDecks, the line still gets the deck id, with the
                // generic localized title.
                PlaceItem(new WorshipPlanItem { Kind = "generated", Title = deck?.Name ?? Strings.Get("Worship_GeneratedDecks"), GeneratedDeckId = deckId });
                // The on-air index is shifted at _selected, where PlaceItem actually put the line.
                PersistStructure(PresenterPlanEdit.AfterInsert(airIndex, _selected), airSlide);
                return;
            }
            string kind = WorshipItemKinds.Normalize(token);
            if (WorshipFileKind.IsFile(kind))
            {
                // _editingRow is cleared so the picked media is added as a new line at _insertAt
                // and does not replace the current row.
                _editingRow = false;
                _insertAt = at;
                PickMedia(MediaKindArg(kind));
                return;
            }
            if (kind == "song")
            {
                AddSongAt(at, false, true);
                return;
            }
            if (kind == "scripture")
            {
                // The passage is chosen in the scripture picker. PlaceItem reads _insertAt, and a
                // pick that places nothing clears it so a later add does not reuse it.
                _placed = false;
                _insertAt = at;
                AddScripture();
                if (!_placed) { _insertAt = -1; return; }
                PersistStructure(PresenterPlanEdit.AfterInsert(airIndex, _selected), airSlide);
                return;
            }
            // Every other kind asks for its fields first; a null result means the dialog was
            // cancelled and nothing is inserted.
            WorshipPlanItem fields = AskFields(kind, null, null);
            if (fields == null)
            {
                return;
            }
            _insertAt = at;
            PlaceItem(fields);
            PersistStructure(PresenterPlanEdit.AfterInsert(airIndex, _selected), airSlide);
        }

        /// <summary>
        /// Maps a file kind to the media picker's argument. Any kind not listed, such as an
        /// unrecognised one, opens the picker for video.
        /// </summary>
        private static string MediaKindArg(string kind)
        {
            if (kind == "powerpoint") return "powerpoint";
            if (kind == "image") return "image";
            if (kind == "pdf") return "pdf";
            if (kind == "audio") return "audio";
            return "video";
        }

        /// <summary>
        /// Handles files dropped on the order. A drop onto a line that accepts a background sets
        /// that background and inserts nothing. Otherwise each file becomes a new line at the drop
        /// position, in order, as one undo step. Files that cannot be used are skipped, and their
        /// message is shown.
        /// </summary>
        private void DropFiles(WorshipOrderFileDrop drop)
        {
            if (drop.Files == null || drop.Files.Count == 0)
            {
                return;
            }
            if (drop.ItemIndex >= 0 && TryAssignBackground(drop.Files, drop.ItemIndex))
            {
                return;
            }
            IReadOnlyList<WorshipDroppedFile> files = drop.Files;
            int airIndex = FormPresenterService.OnAirIndex;
            int airSlide = FormPresenterService.OnAirSlide;
            BeginBatch();
            int at = Math.Max(0, Math.Min(drop.InsertIndex, _items.Count));
            int added = 0;
            string last = string.Empty;
            try
            {
                foreach (WorshipDroppedFile file in files)
                {
                    // The position before TryStageFile advances at is the one the on-air index
                    // must shift by.
                    int insertIndex = at;
                    string message;
                    if (!TryStageFile(file, ref at, out message))
                    {
                        if (message.Length > 0)
                        {
                            _status.Text = message;
                        }
                        continue;
                    }
                    airIndex = PresenterPlanEdit.AfterInsert(airIndex, insertIndex);
                    added++;
                    last = message;
                }
            }
            finally
            {
                // When no file was added, the snapshot BeginBatch took is removed so undo has no
                // empty step.
                if (added == 0) { CancelBatch(); } else { EndBatch(); }
            }
            if (added == 0)
            {
                return;
            }
            // One file shows its own "added" message; several show a count. Example: three files
            // with one unknown type gives the count message with 2.
            _status.Text = added == 1 ? last : string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_AddedCount"), added);
            ShowInline(_selected);
            PersistStructure(airIndex, airSlide);
        }

        /// <summary>
        /// Uses the planner's own order board for the deferred refresh.
        /// </summary>
        private bool TryAssignBackground(IReadOnlyList<WorshipDroppedFile> files, int index)
        {
            return TryAssignBackground(files, index, _order);
        }

        /// <summary>
        /// Tries to use the first usable dropped file as the background of the line at index.
        /// Returns true when the drop was handled, whether by applying the background or by showing
        /// a reason it cannot be used. Returns false when the line does not take backgrounds or no
        /// file qualifies with nothing to report, so the caller inserts the files as lines.
        /// </summary>
        private bool TryAssignBackground(IReadOnlyList<WorshipDroppedFile> files, int index, WorshipOrderBoard board)
        {
            if (index < 0 || index >= _items.Count)
            {
                return false;
            }
            WorshipPlanItem item = _items[index];
            if (!WorshipSlideBackground.Accepts(item.Kind))
            {
                return false;
            }
            string path = string.Empty;
            string problem = string.Empty;
            foreach (WorshipDroppedFile file in files)
            {
                string found;
                string reason;
                if (!TryBackgroundPath(file, out found, out reason))
                {
                    // A file with a reason ends the search and its message is shown. A file
                    // rejected with no reason is skipped for the next one.
                    if (reason.Length > 0)
                    {
                        problem = reason;
                        break;
                    }
                    continue;
                }
                path = found;
                break;
            }
            if (path.Length == 0)
            {
                if (problem.Length > 0)
                {
                    _status.Text = problem;
                    return true;
                }
                return false;
            }
            // The snapshot is taken only once a path is known, and it is removed again if applying
            // fails, so a failed drop leaves no undo step.
            RememberList();
            if (!WorshipSlideBackground.TryApply(item, path))
            {
                if (_listUndo.Count > 0)
                {
                    _listUndo.RemoveAt(_listUndo.Count - 1);
                }
                _status.Text = Strings.Get("Worship_DropUnknown");
                return true;
            }
            _selected = index;
            // The status names the line by its title, or by its type's display name when the title
            // is blank.
            string kindName = (item.Title ?? string.Empty).Trim();
            if (kindName.Length == 0)
            {
                kindName = WorshipTypeCatalog.NameOf(item.Kind, _types);
            }
            string status = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_BackgroundSet"), kindName);
            _status.Text = status;

            // Defer the refresh until the drag loop has finished.
            int captured = index;
            // Copies are captured for the deferred callback, so it uses the values from this drop.
            string capturedPath = path;
            string capturedKind = WorshipItemKinds.Normalize(item.Kind);
            SimpleFileLogger.LogInfo(
                "Worship background drop refresh queued index "
                + captured.ToString(CultureInfo.InvariantCulture)
                + " kind "
                + capturedKind
                + " video "
                + WorshipVideoRules.IsVideoFile(capturedPath)
                + " path "
                + capturedPath);
            // The grid refresh and save wait until the board's drag operation has ended;
            // FinishBackgroundDrop does them.
            board.AfterDragDrop(() => FinishBackgroundDrop(captured, capturedPath, status));
            return true;
        }

        /// <summary>
        /// Entry point for a background dropped in the presenter window's order board. The on-air
        /// index and slide are read before the change, only so the log records which live position
        /// was kept.
        /// </summary>
        internal void AssignPresenterBackground(WorshipOrderFileDrop drop, WorshipOrderBoard board)
        {
            if (board == null || drop.Files == null || drop.ItemIndex < 0)
            {
                return;
            }
            int airIndex = FormPresenterService.OnAirIndex;
            int airSlide = FormPresenterService.OnAirSlide;
            if (!TryAssignBackground(drop.Files, drop.ItemIndex, board))
            {
                return;
            }
            SimpleFileLogger.LogInfo(
                "Presenter background drop kept live index "
                + airIndex.ToString(CultureInfo.InvariantCulture)
                + " slide "
                + airSlide.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Runs after the drag loop. The index is checked again because the list may have changed
        /// since the drop. The refresh, inline view and save of the line happen here, and any
        /// exception is logged so the board's callback does not fail.
        /// </summary>
        private void FinishBackgroundDrop(int index, string path, string message)
        {
            SimpleFileLogger.LogInfo(
                "Worship background drop refresh enter index "
                + index.ToString(CultureInfo.InvariantCulture)
                + " path "
                + path);
            try
            {
                if (IsDisposed || index < 0 || index >= _items.Count)
                {
                    return;
                }
                BindGrid();
                ShowInline(index);
                PersistLine(index, true);
                _status.Text = message;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Worship background drop refresh failed.", ex);
            }
            finally
            {
                SimpleFileLogger.LogInfo(
                    "Worship background drop refresh leave index "
                    + index.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Resolves a dropped file to an existing picture or video. A library item must pass its
        /// rights check, and its cached file is used when one exists. message stays empty when the
        /// file simply is not a picture or video, which lets the caller try the next file quietly.
        /// </summary>
        private bool TryBackgroundPath(WorshipDroppedFile file, out string path, out string message)
        {
            path = (file.Path ?? string.Empty).Trim();
            message = string.Empty;
            MediaItem library = null;
            if (file.MediaId > 0)
            {
                string storage = path;
                string mediaTitle;
                string needsMessage;
                // storage may be replaced with the library's storage location when the drop
                // carried no path.
                if (!LibraryAllows(file.MediaId, ref storage, out mediaTitle, out needsMessage, out library))
                {
                    string what = storage.Length > 0 ? storage : path;
                    // A rights message is given only when this item could have been a background;
                    // otherwise the file is skipped without a message.
                    if (WorshipSlideBackground.LibraryCanBeBackground(library, what))
                    {
                        message = needsMessage.Length > 0 ? needsMessage : Strings.Get("Worship_MediaRights");
                        // The generic rights text is replaced by the version naming the item when
                        // its title is known.
                        if (mediaTitle.Length > 0 && message == Strings.Get("Worship_MediaRights"))
                        {
                            message = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_DropRights"), mediaTitle);
                        }
                    }
                    return false;
                }
                path = storage;
            }
            if (library != null)
            {
                // A cached file for the library item takes priority over the dropped path.
                string cached = WorshipSlideBackground.FileFor(library);
                if (cached.Length > 0)
                {
                    path = cached;
                }
            }
            if (!WorshipSlideBackground.IsPictureOrVideo(path) || !File.Exists(path))
            {
                // A "file not found" message is shown only when the name looks like a picture or
                // video, so a document silently falls through.
                string what = path.Length > 0 ? path : (library?.FileName ?? string.Empty);
                if (WorshipSlideBackground.IsPictureOrVideo(what))
                {
                    message = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_FileNotFound"), what);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Turns one dropped file into a new line at at, after the rights check for library items.
        /// On success at moves past the placed line, so the next file goes after it, and message
        /// holds the "added" text.
        /// </summary>
        private bool TryStageFile(WorshipDroppedFile file, ref int at, out string message)
        {
            message = string.Empty;
            string path = file.Path ?? string.Empty;
            string title = string.Empty;
            if (file.MediaId > 0 && !LibraryAllows(file.MediaId, ref path, out title, out message, out _))
            {
                return false;
            }
            // An empty kind means the extension is not a supported type, so the file is rejected
            // with the unknown-drop message.
            string kind = WorshipFileKind.FromPath(path);
            if (kind.Length == 0)
            {
                message = Strings.Get("Worship_DropUnknown");
                return false;
            }
            _insertAt = at;
            WorshipPlanItem item = ItemForFile(kind, path, title, null);
            PlaceItem(item);
            at = _selected + 1;
            message = AddedText(kind, item.Title);
            return true;
        }

        // Reads the row so a dragged file keeps the title it had in the
        // library, and its storage location when it has no path.
        private bool LibraryAllows(int id, ref string path, out string title, out string message, out MediaItem item)
        {
            // A missing row, a rights refusal and a read error all return false with a message;
            // item is still set on a rights refusal, which TryBackgroundPath uses.
            title = string.Empty;
            message = string.Empty;
            item = null;
            try
            {
                item = MediaLibraryDatabase.Instance.Get(id);
                if (item == null)
                {
                    message = Strings.Get("Worship_MediaRights");
                    return false;
                }
                title = item.Title ?? string.Empty;
                if (path.Length == 0)
                {
                    path = item.StorageLocation ?? string.Empty;
                }
                // The name in the refusal is the library title, or the file name of the path when
                // the title is blank.
                if (!WorshipItemCapture.MayUse(item.Rights))
                {
                    string name = title.Length > 0 ? title : Path.GetFileName(path);
                    message = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_DropRights"), name);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // A database error is logged and reported as a rights problem, so the file is not
                // used.
                SimpleFileLogger.LogError("Could not read rights for media item " + id.ToString(CultureInfo.InvariantCulture) + ".", ex);
                message = Strings.Get("Worship_MediaRights");
                return false;
            }
        }
    }
}
