/*
 * Shows the plan's series picture and lays out every region of the planner body. ShowSeriesImage
 * reads the series JSON and asks SeriesPictureReady where the picture can be found. It may start
 * RequestSeriesDownload, whose callback returns to the UI thread through BeginInvoke into
 * ApplySeriesDownload, which checks that the result still applies and then calls ShowSeriesImage
 * again. The fields _seriesShown and _seriesFetch hold the last shown path and the download in
 * flight, so repeat calls neither reload nor refetch. ArrangeShell stacks bands upward from the
 * bottom (action buttons, status, note, lyric notice) and gives the height that is left to the
 * list panes, using the fitting and measuring helpers below.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Management;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormWorshipPlanner
    {
        private void ShowSeriesImage()
        {
            // With no live picture box there is nothing to draw into, so no download is started
            // either.
            if (_seriesPicture == null || _seriesPicture.IsDisposed)
                return;
            SeriesPicture picture = SeriesPicture.Read(_plan.SeriesJson);
            SeriesPicturePlace place = SeriesPictureReady(picture);
            // The download only fetches the file; the method still goes on to show whatever path
            // Place chose, which may be empty until the download finishes and ApplySeriesDownload
            // calls back.
            if (place.Download)
                RequestSeriesDownload(picture);
            string path = place.Path;
            // Paths compare case-insensitively. The early return also needs a non-null Image, so a
            // path whose load failed last time is tried again on the next call.
            if (string.Equals(path, _seriesShown, StringComparison.OrdinalIgnoreCase)
                && _seriesPicture.Image != null)
                return;
            // The path is recorded before loading. The old image is detached from the box before
            // it is disposed, so the control never paints a disposed image.
            _seriesShown = path;
            Image old = _seriesPicture.Image;
            _seriesPicture.Image = null;
            old?.Dispose();
            // An empty or missing path leaves the box blank, because the old image has already
            // been removed.
            if (path.Length == 0 || !File.Exists(path))
                return;
            try
            {
                using Image bitmap = Image.FromFile(path);
                _seriesPicture.Image = new Bitmap(bitmap);
            }
            catch (Exception ex) when (ex is IOException or ArgumentException or OutOfMemoryException)
            {
                SimpleFileLogger.LogWarning("The series picture could not be shown. " + ex.Message);
            }
        }

        /// <summary>
        /// Gathers two candidate locations: the picture's own path, if that file exists, and the
        /// local copy the asset store reports when the picture carries an asset reference.
        /// SeriesPicture.Place chooses between them and decides whether a download is needed. The
        /// last argument is true only when the stored hash has 64 characters, the length of a hex
        /// SHA-256 digest.
        /// </summary>
        private SeriesPicturePlace SeriesPictureReady(SeriesPicture picture)
        {
            bool annual = picture.Path.Length > 0 && File.Exists(picture.Path);
            string cached = string.Empty;
            PlanAssetRef asset = SeriesPicture.Asset(picture);
            if (asset != null)
                cached = PlanAssetTransfer.OpenPath(asset, string.Empty);
            return SeriesPicture.Place(annual, picture.Path, cached,
                picture.Sha256.Length == 64);
        }

        /// <summary>
        /// Starts a background fetch of the series asset once per plan and hash. Sample plans, a
        /// disposed form and pictures without an asset reference never download. The key
        /// "planId:sha" (for example "12:ab…") is stored in _seriesFetch, so a second call for the
        /// same key returns while the first is still pending.
        /// </summary>
        private void RequestSeriesDownload(SeriesPicture picture)
        {
            PlanAssetRef asset = SeriesPicture.Asset(picture);
            if (asset == null || _sample || IsDisposed)
                return;
            // The plan id and hash are captured now so the callback can later tell whether the
            // user has moved to another plan or picture in the meantime.
            int planId = _plan.PlanId;
            string sha = asset.Sha256;
            // InvariantCulture keeps the numeric part of the key the same in every culture, so the
            // key built in ApplySeriesDownload matches this one.
            string cached = planId.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + ":" + sha;
            if (string.Equals(_seriesFetch, cached, StringComparison.OrdinalIgnoreCase))
                return;
            _seriesFetch = cached;
            string name = picture.Name.Length > 0 ? picture.Name : asset.FileName;
            NoteAsset(Strings.Get("Worship_AssetDownloading"), name);
            // The completion callback does not touch controls itself. It hands the notice to
            // ApplySeriesDownload through BeginInvoke, which runs on the form's UI thread.
            PlanAssetTransfer.EnsureLocal(asset, notice =>
            {
                if (IsDisposed)
                    return;
                try
                {
                    // If the form's handle is gone, BeginInvoke throws InvalidOperationException;
                    // the catch below drops the result in that case.
                    BeginInvoke(new Action(() => ApplySeriesDownload(
                        planId, sha, notice)));
                }
                catch (InvalidOperationException)
                {
                }
            });
        }

        /// <summary>
        /// Finishes a download on the UI thread. The in-flight key is cleared only if it still
        /// equals this request's key, so a newer request started meanwhile keeps its own key.
        /// </summary>
        private void ApplySeriesDownload(int planId, string sha, PlanAssetNotice notice)
        {
            if (IsDisposed)
                return;
            string cached = planId.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + ":" + sha;
            if (string.Equals(_seriesFetch, cached, StringComparison.OrdinalIgnoreCase))
                _seriesFetch = string.Empty;
            SeriesPicture picture = SeriesPicture.Read(_plan.SeriesJson);
            // StillCurrent compares the captured plan id and hash with the plan and picture now
            // loaded. A result for a plan or picture the user has left is discarded without any
            // notice.
            if (!SeriesPicture.StillCurrent(planId, sha, _plan.PlanId, picture.Sha256))
                return;
            if (!notice.Ready)
            {
                NoteAsset(Strings.Get("Worship_AssetDownloadFailed"), notice.FileName);
                return;
            }
            // ShowSeriesImage locates the picture again through SeriesPictureReady, so the newly
            // cached file is picked up by the same rules as a normal load.
            ShowSeriesImage();
            string name = notice.FileName.Length > 0 ? notice.FileName : picture.Name;
            NoteAsset(Strings.Get("Worship_AssetDownloadReady"), name);
        }

        /// <summary>
        /// Runs only when the body is at least 200×200 and the order list exists. Smaller client
        /// sizes leave the previous layout in place.
        /// </summary>
        private void ArrangeShell()
        {
            if (_body == null || _body.ClientSize.Width < 200
                || _body.ClientSize.Height < 200 || _order == null)
                return;
            int width = _body.ClientSize.Width;
            int height = _body.ClientSize.Height;
            FitTopRow(width);
            // The mode tabs start below the lowest visible control whose top lies in the first 24
            // pixels, which is the top row placed by FitTopRow. The tabs themselves are excluded.
            int modeTop = 8;
            foreach (Control child in _body.Controls)
            {
                if (child.Visible && child.Top <= 24 && child.Name != "ModeTabs")
                    modeTop = Math.Max(modeTop, child.Bottom + 8);
            }
            if (_modes != null)
            {
                // The row height is taken from the tabs' current font before their font is set to
                // the form's Font. It is at least 40; for example, a font height of 24 gives 46.
                int modeRow = Math.Max(40, _modes.Font.Height + 22);
                _modes.Font = Font;
                _modes.SetBounds(8, modeTop, Math.Max(200, width - 16), modeRow);
                _modes.LayoutTabs();
                modeTop = _modes.Bottom;
            }
            if (_planningBar != null)
            {
                // The planning bar sits 4 pixels under the tabs, and everything below starts from
                // its bottom.
                PlacePlanningBar(8, modeTop + 4, Math.Max(240, width - 16));
                modeTop = _planningBar.Bottom;
            }
            // All action buttons share one height, at least 40 and at least font height plus 18; a
            // font height of 26 gives 44.
            int buttonHeight = 40;
            foreach (string name in new[]
            {
                "ButtonAddItem", "ButtonRemoveItem",
                "ButtonBuildNow", "ButtonSave"
            })
            {
                Control candidate = _body.Controls[name];
                if (candidate != null)
                    buttonHeight = Math.Max(buttonHeight, candidate.Font.Height + 18);
            }
            Control email = _body.Controls["ButtonCheckEmail"];
            // The status row's buttons are sized from their text. For example, at width 1200 with
            // email 120, undo 160, no media and song 160, reserved is 8+120+168+0+168 = 464 and
            // statusW is 1200−464−16 = 720.
            int emailW = email == null ? 0 : Math.Max(email.Width,
                TextWidth(email) + 28);
            int undoW = _undoService != null && _undoService.Visible
                ? Math.Max(160, TextWidth(_undoService) + 28) : 0;
            int mediaW = _tabMedia != null && _tabMedia.Visible
                ? Math.Max(180, TextWidth(_tabMedia) + 28) : 0;
            int songW = _tabSongSelect != null ? Math.Max(160, TextWidth(_tabSongSelect) + 28) : 0;
            int reserved = 8 + emailW + (undoW > 0 ? undoW + 8 : 0)
                + (mediaW > 0 ? mediaW + 8 : 0) + (songW > 0 ? songW + 8 : 0);
            int statusW = Math.Max(180, width - reserved - 16);
            // Status height grows with the text size and never drops below 56. At 12pt or smaller
            // it is 68; at 18pt the scale is 1.5, giving 102. A longer text makes it taller, up to
            // a quarter of the body, so its last line is not cut.
            int statusH = Math.Max(Math.Max(56, (int)Math.Round(68f *
                Math.Max(1f, Font.Size / 12f))), Math.Min(height / 4, TextRenderer.MeasureText(_status.Text,
                _status.Font, new Size(statusW, int.MaxValue), TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix).Height + 8));
            // Uses the same visibility and width rules as PlaceActionButtons, so the height
            // reserved here matches the rows actually placed. Two rows of 40 give a block of 88.
            int actionRows = ActionRowCount(width);
            int actionBlock = actionRows * buttonHeight + (actionRows - 1) * 8;
            int actionTop = height - actionBlock - 8;
            int noteH = _backgroundNote.Visible && _backgroundNote.Text.Length > 0 ? 36 : 0;
            int lyricH = LyricNoticeHeight(statusW);
            int gap = lyricH > 0 ? 8 : 0;
            // Bands stack upward. With height 800, one row of 40 buttons, statusH 68 and no note,
            // actionTop is 752 and statusTop is 676. With no lyric notice, listBottom is 676; with
            // a top of 100, bodyH is 676−100−8 = 568.
            int statusTop = actionTop - statusH - 8 - noteH;
            int lyricTop = statusTop - gap - lyricH;
            int listBottom = lyricH > 0 ? lyricTop : statusTop;
            int progressedTop = Math.Max(44, modeTop);
            // bodyH is at least 160 whatever the window height.
            int bodyH = Math.Max(160, listBottom - progressedTop - 8);
            bool mediaVisible = _proMedia != null && _proMedia.Visible;
            bool decksVisible = _decks != null && _decks.Visible;
            bool suggestionVisible = _palette != null && _palette.Visible;
            // The column split is told whether a right pane is wanted (decks or palette) and
            // whether the media pane is showing. It returns the order width and, when RightOpen,
            // the right column's left edge and width.
            WorshipColumnSplit columns = WorshipPlannerColumns.Split(width,
                decksVisible || suggestionVisible, false, mediaVisible);
            int orderW = columns.OrderWidth;
            _order.SetBounds(8, progressedTop, orderW, bodyH);
            _order.Fit(orderW, bodyH);
            _order.Invalidate(true);

            // When no right column is open, the right-side panes start 16 pixels after the order
            // list and take the rest, less 24 for the margins.
            int rightW = columns.RightOpen ? columns.RightWidth
                : Math.Max(200, width - orderW - 24);
            int rightL = columns.RightOpen ? columns.RightLeft : (16 + orderW);
            _decks.SetBounds(rightL, progressedTop, rightW, bodyH);
            if (_proMedia != null)
            {
                _proMedia.SetBounds(rightL, progressedTop, rightW, bodyH);
                _proMedia.Fit();
            }
            // The decks and media panes share one rectangle, so only one is raised: media wins
            // over decks. The palette is raised afterwards, so a visible palette ends up on top of
            // both.
            if (mediaVisible)
                _proMedia?.BringToFront();
            else if (decksVisible)
                _decks.BringToFront();
            int paletteL = columns.RightOpen ? columns.RightLeft : (16 + orderW);
            int paletteW = columns.RightOpen ? columns.RightWidth
                : Math.Max(280, width - orderW - 24);
            _palette.SetBounds(paletteL, progressedTop, Math.Max(280, paletteW), bodyH);
            if (suggestionVisible)
                _palette.BringToFront();
            PlaceAddPalette();
            // The week and more panels cover the full body width in the same vertical band as the
            // order list.
            _week.SetBounds(8, progressedTop, width - 16, bodyH);
            _more.SetBounds(8, progressedTop, width - 16, bodyH);
            PlaceMoreRows();
            // PlaceMoreRows turns scrolling off. It is turned back on only when the lowest visible
            // child ends more than 4 pixels below the panel's height, with 8 pixels of room below
            // it.
            int moreContentBottom = 0;
            foreach (Control child in _more.Controls)
            {
                if (child.Visible)
                    moreContentBottom = Math.Max(moreContentBottom, child.Bottom);
            }
            bool overflow = moreContentBottom > bodyH + 4;
            _more.AutoScroll = overflow;
            _more.AutoScrollMinSize = overflow
                ? new Size(0, moreContentBottom + 8) : Size.Empty;
            PlaceDecks(rightW, bodyH);
            _week.Fit(width - 16, bodyH);

            _status.SetBounds(8, statusTop, statusW, statusH);
            // The background note goes directly under the status box. Otherwise it collapses to an
            // empty rectangle so it takes no space.
            if (noteH > 0)
            {
                _backgroundNote.SetBounds(8, statusTop + statusH + 4, statusW, noteH - 4);
                _backgroundNote.BringToFront();
            }
            else
            {
                _backgroundNote.SetBounds(0, 0, 0, 0);
            }
            if (lyricH > 0)
            {
                PlaceLyricNotice(8, lyricTop, statusW, lyricH);
                _lyricNotice?.BringToFront();
            }
            int rightEdge = width - 8;
            // The status-row buttons are centred vertically on the status box; statusH 68 and
            // buttonHeight 40 give an offset of 14. They are then placed from the right edge
            // leftward: email, undo, media, song.
            int emailY = statusTop
                + Math.Max(0, (statusH - buttonHeight) / 2);
            if (email != null)
            {
                rightEdge -= emailW;
                email.SetBounds(rightEdge, emailY, emailW, buttonHeight);
                rightEdge -= 8;
            }
            if (_undoService != null && _undoService.Visible)
            {
                rightEdge -= undoW;
                _undoService.SetBounds(rightEdge, emailY, undoW, buttonHeight);
                rightEdge -= 8;
            }
            if (_tabMedia != null && mediaW > 0)
            {
                rightEdge -= mediaW;
                _tabMedia.SetBounds(rightEdge, emailY, mediaW, buttonHeight);
                rightEdge -= 8;
            }
            if (_tabSongSelect != null && songW > 0)
            {
                rightEdge -= songW;
                _tabSongSelect.SetBounds(rightEdge, emailY, songW, buttonHeight);
            }
            PlaceActionButtons(width, actionTop, buttonHeight);
            ResizeHeaderTitle();
        }

        /// <summary>
        /// Measures the visible top-row controls in fixed order. If they overflow, width is taken
        /// first from ComboService and then from DateService, neither going below 110. Each control
        /// is then placed left to right with 8-pixel gaps.
        /// </summary>
        private void FitTopRow(int width)
        {
            string[] names = new[] { "LabelDate", "DateService", "LabelService", "ComboService", "ButtonLoadPlan" };
            List<Control> controls = new List<Control>();
            foreach (string name in names)
            {
                Control child = _body.Controls[name];
                if (child != null && child.Visible)
                    controls.Add(child);
            }
            if (controls.Count == 0)
                return;

            int gap = 8;
            // The available width is at least 240, even on a very narrow body.
            int right = Math.Max(240, width - 8);
            int[] widths = new int[controls.Count];
            for (int i = 0; i < controls.Count; i++)
                widths[i] = TopRowWidth(controls[i]);

            // The total counts the 8-pixel left margin plus gaps between controls only; for
            // example, widths 60, 150, 70, 220, 100 give 8+600+32 = 640.
            int total = 8;
            for (int i = 0; i < widths.Length; i++)
                total += widths[i] + (i == 0 ? 0 : gap);
            if (total > right)
            {
                int over = total - right;
                // With total 900 and right 800, over is 100 and a 220-wide combo shrinks to 120.
                // If the combo were 150, it would give 40 and the date picker the remaining 60.
                ShrinkTop(controls, widths, "ComboService", 110, ref over);
                ShrinkTop(controls, widths, "DateService", 110, ref over);
            }

            int height = 0;
            foreach (Control child in controls)
                height = Math.Max(height, child.Height);

            int left = 8;
            for (int i = 0; i < controls.Count; i++)
            {
                Control child = controls[i];
                // Labels get a fixed text height and lose AutoSize so the computed width holds.
                // Other controls keep their own height, and each is centred on the tallest one, 2
                // pixels down.
                int childHeight = child is Label
                    ? Math.Max(child.Font.Height + 8, 22)
                    : child.Height;
                int top = 2 + Math.Max(0, (height - childHeight) / 2);
                if (child is Label label)
                {
                    label.AutoSize = false;
                    label.SetBounds(left, top, widths[i], childHeight);
                }
                else
                    child.SetBounds(left, top, widths[i], childHeight);
                left += widths[i] + gap;
            }
        }

        /// <summary>
        /// Decides per tool name whether a control in the more panel is shown. The checks run in
        /// order, so the first matching rule wins, and names not listed here are always shown.
        /// </summary>
        private bool PlanToolShown(Control child)
        {
            string name = child.Name ?? string.Empty;
            // This label follows _lorleVelShown directly.
            if (name == "LabelLorleVelPresent")
                return _lorleVelShown;
            // When the lorlevel panel is shown it replaces these send, package, schedule and
            // output tools, so they are hidden whatever the other flags say.
            if (_lorleVelShown && name is
                "CheckAlsoSend" or
                "ComboBuildDay" or "TextBuildTime" or
                "LabelVideoCap" or
                "ButtonSendPresentation" or "ComboProMethod" or "ToggleSaturday" or
                "LabelPackageChurch" or "ButtonPackagesOnly" or "ButtonBrowseOutput" or
                "ToggleUploadVideos" or "TextPackageChurch" or
                "LabelPackageEmail" or "TextPackageEmail" or "TextOutputFolder" or
                "LabelOutput" or "LabelNotify" or "TextNotify" or "TextVideoCap")
                return false;
            // Pro build tools follow _proBuildShown, and the Easy build tools on the next rule
            // follow _easyBuildShown.
            if (name is "ButtonBuildPro" or "LabelLibrary" or "TextLibraryFolder"
                or "ButtonBrowseLibrary" or "ButtonSaveFolder")
                return _proBuildShown;
            if (name is "ButtonBuildEasy" or "ButtonBuildEasySchedule" or
                "LabelEasyLibrary" or "TextEasyLibrary" or "ButtonEasyLibrary")
                return _easyBuildShown;
            return true;
        }

        /// <summary>
        /// Lays the more panel out as fixed rows of named controls. Each row goes through
        /// WorshipPlanToolsLayout.Flow, and the next row starts 12 pixels below the row's lowest
        /// rectangle. Panels narrower than 80 pixels are left as they are.
        /// </summary>
        private void PlaceMoreRows()
        {
            if (_more.ClientSize.Width < 80)
                return;
            // The layout is suspended for the many SetBounds calls and always resumed in the
            // finally block, even if measuring throws.
            _more.SuspendLayout();
            try
            {
                foreach (Control child in _more.Controls)
                    child.Visible = PlanToolShown(child);
                // Scrolling is reset to the top so the y values computed below are not shifted by
                // an earlier scroll offset. ArrangeShell turns scrolling back on afterwards if the
                // content overflows.
                _more.AutoScroll = false;
                _more.AutoScrollMinSize = Size.Empty;
                _more.AutoScrollPosition = Point.Empty;
                string[][] rows = new[]
                {
                    new[] { "LabelHymnalPlanTitle" },
                    new[] { "TextHymnalPlanPath", "ButtonHymnalPlanBrowse" },
                    new[] { "TextHymnalPlanTemplate" },
                    new[] { "LabelHymnalPlanAlign", "ComboHymnalPlanAlign", "ButtonHymnalPlanSave", "ButtonHymnalPlanClear" },
                    new[] { "LabelHymnalPlanStatus" },
                    new[] { "ButtonRefreshDecks", "ButtonStartBlank", "ButtonStartTemplate", "ButtonCopyLast", "ButtonAddService", "ButtonRemoveService", "ButtonDeletePlan" },
                    new[] { "ButtonPrint", "LabelEmail", "TextEmail", "ButtonEmail", "LabelShare", "ComboShare", "ButtonShare" },
                    new[] { "LabelPresentation", "ComboPresentation", "LabelLorleVelPresent" },
                    new[] { "ButtonBuildPro", "ButtonBuildEasy", "ButtonBuildEasySchedule", "ButtonSongs", "ButtonCcli", "ButtonFetchLyrics" },
                    new[] { "CheckAlsoSend", "ButtonSendPresentation", "ComboProMethod",
                            "LabelPackageChurch", "TextPackageChurch", "LabelPackageEmail",
                            "TextPackageEmail", "ButtonPackagesOnly" },
                    new[] { "LabelEasyLibrary", "TextEasyLibrary", "ButtonEasyLibrary" },
                    new[] { "LabelLibrary", "TextLibraryFolder", "ButtonBrowseLibrary", "ButtonSaveFolder" },
                    new[] { "LabelOutput", "TextOutputFolder", "ButtonBrowseOutput" },
                    new[] { "ToggleDone", "ToggleCopies", "ToggleStreaming", "ToggleOther" },
                    new[] { "ToggleSaturday", "ComboBuildDay", "TextBuildTime", "LabelNotify", "TextNotify" },
                    new[] { "ToggleUploadVideos", "LabelVideoCap", "TextVideoCap" },
                    new[] { "LabelTypeName", "TextTypeName", "LabelTypeDetail", "TextTypeDetail", "ButtonSaveTypes" },
                    new[] { "LabelGeneratedDecks", "ListGeneratedDecks", "ButtonDeckAdd", "ButtonDeckEdit", "ButtonDeckRemove" },
                    new[] { "ButtonCustomizeKinds", "ButtonSaveTemplate" }
                };
                int width = _more.ClientSize.Width;
                int y = 8;
                foreach (string[] rowNames in rows)
                {
                    List<Control> row = new List<Control>();
                    foreach (string name in rowNames)
                    {
                        Control child = _more.Controls[name];
                        // Missing or hidden controls are dropped from the row. A row with nothing
                        // left adds no vertical space.
                        if (child != null && PlanToolShown(child))
                            row.Add(child);
                    }
                    if (row.Count == 0)
                        continue;
                    int[] widths = new int[row.Count];
                    int[] heights = new int[row.Count];
                    for (int i = 0; i < row.Count; i++)
                    {
                        // UseMnemonic = false keeps ampersands visible if another
                        // culture puts one in the label.
                        if (row[i] is Label mailLabel && mailLabel.Name == "LabelEmail")
                        {
                            mailLabel.Text = Strings.Get("Worship_EmailAddress");
                            mailLabel.UseMnemonic = false;
                            mailLabel.ForeColor = Color.Black;
                            mailLabel.TextAlign = ContentAlignment.MiddleLeft;
                        }
                        Size measured = MeasurePlanControl(row[i], width);
                        widths[i] = measured.Width;
                        heights[i] = measured.Height;
                    }
                    // Flow returns one rectangle per control, in row order, from the measured
                    // sizes, the panel width and the row's top.
                    Rectangle[] bounds = WorshipPlanToolsLayout.Flow(widths, heights, width, y);
                    for (int i = 0; i < row.Count; i++)
                    {
                        if (row[i] is Label label)
                        {
                            label.AutoSize = false;
                            // Label descendants can render as a separate parent-colored strip in WinForms.
                            // Own the surface and text color directly so the footer is not overlaid by the panel.
                            label.ForeColor = Color.Black;
                            label.BackColor = RockTheme.Page;
                            if (label.Name == "LabelEmail" && string.IsNullOrWhiteSpace(label.Text))
                                label.Text = Strings.Get("Worship_EmailAddress");
                        }
                        row[i].SetBounds(bounds[i].X, bounds[i].Y, bounds[i].Width, bounds[i].Height);
                        // Labels are raised first and buttons after them, so where rectangles
                        // touch, buttons end up above labels.
                        if (row[i] is Label)
                            row[i].BringToFront();
                    }
                    foreach (Control child in row)
                    {
                        if (child is Button)
                            child.BringToFront();
                    }
                    int rowBottom = y;
                    foreach (Rectangle bound in bounds)
                        rowBottom = Math.Max(rowBottom, bound.Bottom);
                    y = rowBottom + 12;
                }
            }
            finally
            {
                _more.ResumeLayout();
            }
        }

        /// <summary>
        /// Returns the preferred size of a more-panel control. Every width is capped at the panel
        /// width less 16, and never below 80.
        /// </summary>
        private static Size MeasurePlanControl(Control child, int panelWidth)
        {
            int limit = Math.Max(80, panelWidth - 16);
            if (child is Label label)
            {
                if (label.Name == "LabelEmail")
                {
                    // The text is reloaded from Strings before measuring and measured on one line
                    // with 16 pixels added. The width is kept between 120 and the limit; for
                    // example, text 90 wide gives 120.
                    label.Text = Strings.Get("Worship_EmailAddress");
                    Size size = TextRenderer.MeasureText(
                        string.IsNullOrEmpty(label.Text) ? " " : label.Text,
                        label.Font, new Size(int.MaxValue, int.MaxValue),
                        TextFormatFlags.SingleLine | TextFormatFlags.NoPadding
                        | TextFormatFlags.NoPrefix);
                    int width = size.Width + 16;
                    return new Size(Math.Min(limit, Math.Max(120, width)),
                        Math.Max(label.Font.Height + 8, 28));
                }
                if (label.Name == "LabelHymnalPlanStatus")
                {
                    // The Hymnal handoff status is a sentence, not a short
                    // control label. Measure it as wrapped text so restored
                    // plans keep the whole resource folder path visible.
                    int wrapped = Math.Min(limit, 980);
                    Size textSize = TextRenderer.MeasureText(
                        string.IsNullOrEmpty(label.Text) ? " " : label.Text,
                        label.Font, new Size(Math.Max(40, wrapped - 8), int.MaxValue),
                        TextFormatFlags.WordBreak | TextFormatFlags.NoPadding
                        | TextFormatFlags.NoPrefix);
                    return new Size(wrapped, Math.Max(label.Font.Height + 8,
                        textSize.Height + 8));
                }
                // Uses a width of at most 640 and a height of at least 44, with the label's own
                // padding added around the wrapped text.
                if (label.Name == "LabelLorleVelPresent")
                {
                    int width = Math.Min(limit, 640);
                    string text = string.IsNullOrEmpty(label.Text) ? " " : label.Text;
                    Font font = label.Font;
                    const int horizontalPadding = 40;
                    // Measure it as wrapped text so its complete steps remain readable.
                    Size textSize = TextRenderer.MeasureText(text, font,
                        new Size(Math.Max(horizontalPadding, width - label.Padding.Horizontal),
                            int.MaxValue),
                        TextFormatFlags.WordBreak | TextFormatFlags.NoPadding
                        | TextFormatFlags.NoPrefix);
                    return new Size(width, Math.Max(44,
                        textSize.Height + label.Padding.Vertical + 8));
                }
                // Any other label is measured by LabelWidth and given one text line of height, at
                // least 22.
                return new Size(Math.Min(limit, LabelWidth(label)),
                    Math.Max(label.Font.Height + 8, 22));
            }
            if (child is Button)
            {
                // Buttons get 36 pixels beyond their text and at least 72×40; text 50 wide gives
                // 86.
                int width = Math.Max(72, TextWidth(child) + 36);
                int height = Math.Max(40, child.Font.Height + 18);
                return new Size(Math.Min(limit, width), height);
            }
            // This branch comes before the CheckBox branch, so a RockToggle always gets the
            // DPI-aware measure.
            if (child is RockToggle)
                return MeasureToggle(child, limit);
            if (child is CheckBox)
            {
                int width = Math.Max(220, TextWidth(child) + 32);
                return new Size(Math.Min(limit, width), Math.Max(32, child.Font.Height + 12));
            }
            if (child.Name == "TextHymnalPlanTemplate")
            {
                // The handoff template is intentionally multi-line and lives in
                // its own row. Leave room for four rendered lines at the current
                // text size in every culture, including the larger-text layouts.
                float textScale = Math.Max(1f, child.Font.Size / 12f);
                // At 12pt or smaller the width is 760; at 15pt the scale is 1.25, giving 950,
                // before the cap to the panel limit.
                int width = Math.Min(limit, (int)Math.Round(760f * textScale));
                int height = child.Font.Height * 4 + 16;
                return new Size(width, height);
            }
            // Scale the designer's compact widths with the font.
            float scale = Math.Max(1f, child.Font.Size / 12f);
            int designWidth;
            switch (child.Name)
            {
                case "TextLibraryFolder":
                case "TextEasyLibrary":
                case "TextOutputFolder":
                case "TextNotify":
                    designWidth = 420;
                    break;
                case "TextHymnalPlanPath":
                    designWidth = 560;
                    break;
                case "ComboHymnalPlanAlign":
                    designWidth = 220;
                    break;
                case "TextBuildTime":
                    designWidth = 120;
                    break;
                case "ComboBuildDay":
                    designWidth = 160;
                    break;
                case "ComboPresentation":
                    designWidth = 280;
                    break;
                case "ComboShare":
                    designWidth = 180;
                    break;
                case "ListGeneratedDecks":
                    designWidth = 280;
                    break;
                default:
                    designWidth = 220;
                    break;
            }
            int baseWidth = designWidth;
            int maximum = Math.Max(80, (int)Math.Round(baseWidth * scale));
            // The generated decks list gets a fixed 120-pixel height; other inputs get a
            // single-line height of at least 32.
            int rowHeight = child.Name == "ListGeneratedDecks"
                ? 120 : Math.Max(32, child.Font.Height + 14);
            return new Size(Math.Min(limit, maximum), rowHeight);
        }

        /// <summary>
        /// Sizes a toggle as its text plus a switch area of 102 pixels at 96 DPI, scaled by the
        /// device DPI and never below 96 DPI. For example, 144 DPI gives 153. If the single-line
        /// width fits the limit, the width is at least 220 scaled. Otherwise the text wraps in the
        /// space left beside the switch and the toggle fills the whole limit.
        /// </summary>
        private static Size MeasureToggle(Control child, int panelLimit)
        {
            int dpi = child.DeviceDpi < 96 ? 96 : child.DeviceDpi;
            int indicator = Math.Max(1, (int)Math.Round(102f * (dpi / 96f)));
            string text = string.IsNullOrEmpty(child.Text) ? " " : child.Text;
            Size textSize = TextRenderer.MeasureText(text, child.Font,
                new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.SingleLine | TextFormatFlags.NoPadding
                | TextFormatFlags.NoPrefix);
            int single = textSize.Width + indicator;
            // The height is at least 56 scaled, or font height plus 20 scaled; at 96 DPI with a
            // font height of 20 that is 56.
            int height = Math.Max((int)Math.Round(56f * (dpi / 96f)),
                child.Font.Height + (int)Math.Round(20f * (dpi / 96f)));
            if (single <= panelLimit)
                return new Size(Math.Max((int)Math.Round(220f * (dpi / 96f)), single), height);
            int textLimit = Math.Max(40, panelLimit - indicator);
            Size wrapped = TextRenderer.MeasureText(text, child.Font,
                new Size(textLimit, int.MaxValue),
                TextFormatFlags.WordBreak | TextFormatFlags.NoPadding
                | TextFormatFlags.NoPrefix);
            // A wrapped toggle grows taller by the wrapped text height, but never gets shorter
            // than the single-line height.
            int wrappedHeight = Math.Max(height,
                wrapped.Height + (int)Math.Round(20f * (dpi / 96f)));
            return new Size(panelLimit, wrappedHeight);
        }

        /// <summary>
        /// Preferred widths for the top row. Labels use LabelWidth, buttons their text plus 36 (at
        /// least 72), and date pickers are measured on today's date.
        /// </summary>
        private static int TopRowWidth(Control child)
        {
            if (child is Label label)
                return LabelWidth(label);
            if (child is Button)
            {
                Size size = TextRenderer.MeasureText(child.Text ?? string.Empty,
                    child.Font, new Size(int.MaxValue, int.MaxValue),
                    TextFormatFlags.SingleLine | TextFormatFlags.NoPadding
                    | TextFormatFlags.NoPrefix);
                return Math.Max(72, size.Width + 36);
            }
            if (child is DateTimePicker)
            {
                // In the custom pattern, "/" takes the current culture's date separator, so the
                // width follows the user's locale. Sixteen pixels of width are lost each time the
                // M/d/yyyy text is one character shorter.
                string text = DateTime.Today.ToString("M/d/yyyy",
                    System.Globalization.CultureInfo.CurrentCulture);
                Size size = TextRenderer.MeasureText(text, child.Font,
                    new Size(int.MaxValue, int.MaxValue),
                    TextFormatFlags.SingleLine | TextFormatFlags.NoPadding
                    | TextFormatFlags.NoPrefix);
                return Math.Max(140, size.Width + 56);
            }
            // Empty combos are measured on the sample text "Sunday morning" so they do not
            // collapse. The result is kept between 120 and 220.
            string value = child.Text ?? string.Empty;
            if (value.Length == 0)
                value = "Sunday morning";
            Size textSize = TextRenderer.MeasureText(value, child.Font,
                new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.SingleLine | TextFormatFlags.NoPadding
                | TextFormatFlags.NoPrefix);
            return Math.Max(120, Math.Min(220, textSize.Width + 36));
        }

        /// <summary>
        /// Removes up to over pixels from the named control without going below minimum, and
        /// reduces over by the amount actually removed. When over is already zero or less, nothing
        /// changes.
        /// </summary>
        private static void ShrinkTop(List<Control> controls, int[] widths, string name,
            int minimum, ref int over)
        {
            if (over <= 0)
                return;
            for (int i = 0; i < controls.Count; i++)
            {
                if (!string.Equals(controls[i].Name, name, StringComparison.Ordinal))
                    continue;
                int target = Math.Max(minimum, widths[i] - over);
                over -= widths[i] - target;
                widths[i] = target;
            }
        }

        /// <summary>
        /// Places the action buttons at y. If they all fit on one line they are placed in order;
        /// otherwise the first five (or fewer) go on the first row and the rest on a second row,
        /// height plus 8 lower.
        /// </summary>
        private void PlaceActionButtons(int width, int y, int height)
        {
            string[] names = new[]
            {
                "ButtonAddItem", "ButtonRemoveItem",
                "ButtonClearAll",
                "ButtonMoveUp", "ButtonMoveDown",
                "ButtonPresent",
                "ButtonBuildNow", "ButtonSave"
            };
            List<Control> controls = new List<Control>();
            foreach (string name in names)
            {
                Control control = _body.Controls[name];
                if (control != null && control.Visible)
                    controls.Add(control);
            }
            if (controls.Count == 0)
                return;
            const int gap = 8;
            int[] widths = new int[controls.Count];
            int total = gap;
            for (int i = 0; i < controls.Count; i++)
            {
                // The width formula and the fit test match ActionRowCount exactly, so ArrangeShell
                // reserves the same number of rows as are placed here. For example, eight 100-wide
                // buttons need 8+8×108 = 872 and fit on one row at width 900.
                widths[i] = Math.Max(72, TextWidth(controls[i]) + 28);
                total += widths[i] + gap;
            }
            int left = gap;
            if (total <= width)
            {
                for (int i = 0; i < controls.Count; i++)
                {
                    controls[i].SetBounds(left, y, widths[i], height);
                    left += widths[i] + gap;
                }
                return;
            }

            int onRowOne = Math.Min(5, controls.Count);
            left = gap;
            for (int i = 0; i < onRowOne; i++)
            {
                controls[i].SetBounds(left, y, widths[i], height);
                left += widths[i] + gap;
            }
            left = gap;
            for (int i = onRowOne; i < controls.Count; i++)
            {
                controls[i].SetBounds(left, y + height + gap, widths[i], height);
                left += widths[i] + gap;
            }
        }

        private int ActionRowCount(int width)
        {
            string[] names = new[]
            {
                "ButtonAddItem", "ButtonRemoveItem", "ButtonClearAll",
                "ButtonMoveUp", "ButtonMoveDown", "ButtonPresent",
                "ButtonBuildNow", "ButtonSave"
            };
            int gap = 8;
            int left = gap;
            int visible = 0;
            foreach (string name in names)
            {
                Control control = _body.Controls[name];
                if (control == null || !control.Visible)
                    continue;
                visible++;
                left += Math.Max(72, TextWidth(control) + 28) + gap;
            }
            // Returns 2 only when at least one action button is visible and the summed widths with
            // gaps exceed the width; otherwise it returns 1, which is also the case when no button
            // is visible.
            return visible > 0 && left > width ? 2 : 1;
        }

        /// <summary>
        /// Single-line text width with no padding. Without NoPrefix, an ampersand is handled as a
        /// mnemonic marker rather than measured as a visible character.
        /// </summary>
        private static int TextWidth(Control control)
        {
            return TextRenderer.MeasureText(control.Text ?? string.Empty,
                control.Font, new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.SingleLine | TextFormatFlags.NoPadding)
                .Width;
        }

    }
}
