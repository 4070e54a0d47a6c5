/*
 * Shows a PDF deck as a vertical stack of page images in a scrollable panel, drawing pages in the
 * background with Windows.Data.Pdf and caching them as GDI+ bitmaps up to the CachedPages limit.
 * Open reads the whole file into memory and measures each page, and Relayout turns those sizes
 * into boxes through WorshipDeckPageLayout. Wheel and scrollbar moves change _offset, repaint, and
 * ask for a paced render of the pages in view and then the rest. Every async step captures
 * _generation and stops once Open, Close or Dispose has bumped it, so old work cannot touch a
 * newer document. A left press followed by enough movement raises DragGesture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using PrineZo.UI;
using PdfDocument = Windows.Data.Pdf.PdfDocument;
using PdfPage = Windows.Data.Pdf.PdfPage;
using PdfPageRenderOptions = Windows.Data.Pdf.PdfPageRenderOptions;

namespace PrineZo
{
    internal sealed class WorshipDeckPages : Panel
    {
        /// <summary>
        /// Static, so PDF loading and page rendering run one at a time across every instance of
        /// this control, not just within one.
        /// </summary>
        private static readonly SemaphoreSlim PageDraw = new SemaphoreSlim(1, 1);
        /// <summary>Most page bitmaps kept at once; pages on screen are kept even past it.</summary>
        private const int CachedPages = 24;
        private readonly VScrollBar _bar;
        /// <summary>
        /// Rendered page bitmaps keyed by page index; this class owns and disposes each one.
        /// </summary>
        private readonly Dictionary<int, Bitmap> _cache = new Dictionary<int, Bitmap>();
        /// <summary>
        /// Order in which pages entered the cache, which Remember passes to PageToDrop to pick an
        /// eviction.
        /// </summary>
        private readonly LinkedList<int> _cacheOrder = new LinkedList<int>();
        /// <summary>
        /// Pages whose render threw or came back empty; they are skipped until Release clears the
        /// set.
        /// </summary>
        private readonly HashSet<int> _failed = new HashSet<int>();
        private IReadOnlyList<DeckPageBox> _boxes = Array.Empty<DeckPageBox>();
        /// <summary>
        /// Page sizes read at load, in the units of PdfPage.Size, which Relayout scales to pixel
        /// boxes.
        /// </summary>
        private List<(double Width, double Height)> _pageDips = new List<(double, double)>();
        private PdfDocument _document;
        private Windows.Storage.Streams.IRandomAccessStream _pdfBytes;
        private string _path = string.Empty;
        private DateTime _openedWriteUtc;
        /// <summary>
        /// Bumped by LoadAsync, Close and Dispose; async work compares its captured copy against
        /// this and gives up when they differ.
        /// </summary>
        private int _generation;
        private int _documentHeight;
        /// <summary>
        /// Scroll position in pixels from the top of the stacked document; ApplyBar and SetOffset
        /// keep it within 0 to document height minus viewport.
        /// </summary>
        private int _offset;
        /// <summary>
        /// True between a left press and either release or the move that raises DragGesture, so the
        /// gesture fires once per press.
        /// </summary>
        private bool _arming;
        /// <summary>
        /// Set while code assigns _bar.Value, so the ValueChanged handler does not feed that change
        /// back into SetOffset.
        /// </summary>
        private bool _movingBar;
        /// <summary>
        /// Press point in screen coordinates, so it stays comparable after capture while the cursor
        /// leaves the control.
        /// </summary>
        private Point _press;
        private readonly DeckRenderPace _pace = new DeckRenderPace();
        /// <summary>
        /// Width used by the last layout; -1 means none, so the next resize with a document always
        /// lays out again.
        /// </summary>
        private int _clientWidth = -1;

        public WorshipDeckPages(string name)
        {
            Name = name;
            Dock = DockStyle.Fill;
            Visible = false;
            BackColor = Color.White;
            Cursor = Cursors.SizeAll;
            // Full user painting with double buffering; PaintPages clears and redraws the whole
            // client area each time.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            _bar = new VScrollBar { Name = name + "Scroll", Dock = DockStyle.Right, Visible = false };
            // Changes made by code, or while the bar is hidden, are ignored; only user scrolling
            // reaches SetOffset.
            _bar.ValueChanged += (_, _) =>
            {
                if (_movingBar || !_bar.Visible)
                {
                    return;
                }
                SetOffset(_bar.Value);
            };
            Controls.Add(_bar);
            LorleVelToolTips.Set(this, "Worship_DeckPages_ToolTip");
            // WinForms sends wheel messages to the focused control, so taking focus on hover lets
            // the wheel scroll the deck without a click.
            MouseEnter += (_, _) =>
            {
                if (!Focused && Visible)
                {
                    Focus();
                }
            };
        }

        /// <summary>
        /// Raised once per left press after the pointer has moved far enough; the press capture is
        /// released before it fires.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event Action DragGesture;

        /// <summary>
        /// Raised only when a load fails or has no drawable pages and its generation is still
        /// current.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event Action LoadFailed;

        public void Open(string path)
        {
            // Fire and forget: LoadAsync handles its own errors and reports them through
            // LoadFailed.
            _ = LoadAsync(path);
        }

        public bool IsShowing(string path)
        {
            // A path counts as shown only with a loaded document with pages and a case-insensitive
            // match on the path.
            if (_document == null || _boxes.Count == 0 || _path.Length == 0 || !string.Equals(_path, path ?? string.Empty, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            try
            {
                // Allows 500 ms of slack: a file rewritten 400 ms after the recorded write time
                // still counts as shown, one rewritten 600 ms later does not.
                return File.GetLastWriteTimeUtc(path) <= _openedWriteUtc.AddMilliseconds(500);
            }
            catch (Exception)
            {
                // When the write time cannot be read, the loaded copy is kept rather than forcing
                // a reload.
                return true;
            }
        }

        public void Close()
        {
            // Bumping the generation first makes any in-flight load or render drop its result
            // instead of writing into the cleared state.
            _generation++;
            Release();
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _generation++;
                Release();
            }
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // GDI+ failures during a paint skip the rest of that frame; the next Invalidate paints
            // again.
            try
            {
                PaintPages(e);
            }
            catch (Exception ex) when (ex is OutOfMemoryException or ArgumentException or ExternalException)
            {
            }
        }

        private void PaintPages(PaintEventArgs e)
        {
            e.Graphics.Clear(Color.White);
            // top and bottom are in document coordinates, so boxes are tested against them before
            // being shifted up by _offset.
            int top = _offset;
            int bottom = _offset + Math.Max(1, ClientSize.Height);
            using var placeholder = new SolidBrush(Color.FromArgb(244, 246, 248));
            foreach (var box in _boxes)
            {
                if (box.Y + box.Height < top || box.Y > bottom)
                {
                    continue;
                }
                int y = box.Y - _offset;
                // Missing pages and pages whose bitmap cannot be drawn both get the light grey
                // placeholder; a bitmap that fails to draw is dropped so a later render can
                // replace it.
                if (!_cache.TryGetValue(box.Index, out var bitmap) || !TryDrawPage(e.Graphics, bitmap, box.X, y, box.Width, box.Height))
                {
                    if (bitmap != null)
                    {
                        DropPage(box.Index, bitmap);
                    }
                    e.Graphics.FillRectangle(placeholder, box.X, y, box.Width, box.Height);
                }
            }
        }

        private static bool TryDrawPage(Graphics graphics, Bitmap bitmap, int x, int y, int width, int height)
        {
            try
            {
                if (bitmap.Width < 1 || bitmap.Height < 1)
                {
                    return false;
                }
                // The bitmap is stretched to the box, so a bitmap rendered for an older width
                // still fills the new box until replaced.
                graphics.DrawImage(bitmap, x, y, width, height);
                return true;
            }
            catch (Exception ex) when (ex is OutOfMemoryException or ArgumentException or ExternalException)
            {
                return false;
            }
        }

        private void DropPage(int index, Bitmap bitmap)
        {
            // Only removes the cache entry if it still holds this exact bitmap, so a newer bitmap
            // stored at the same index is left alone.
            if (_cache.TryGetValue(index, out var current) && ReferenceEquals(current, bitmap))
            {
                _cache.Remove(index);
                _cacheOrder.Remove(index);
            }
            try
            {
                // The given bitmap is disposed either way, and errors from disposing are ignored.
                bitmap.Dispose();
            }
            catch (Exception)
            {
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // When only the height changed, the page widths stay valid and just the scrollbar
            // range and offset need updating.
            if (_document == null || WorshipDeckPageLayout.SameOuterWidth(_clientWidth, OuterWidth()))
            {
                ApplyBar();
                return;
            }
            Relayout(keepOffset: true);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Values below 1 fall back to 3 lines, and each line is 20 pixels: with 3 lines one
            // notch moves 60 pixels, up for a positive delta and down for a negative one.
            int step = SystemInformation.MouseWheelScrollLines;
            if (step < 1)
            {
                step = 3;
            }
            SetOffset(_offset - Math.Sign(e.Delta) * step * 20);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            _arming = true;
            _press = Cursor.Position;
            // Capture keeps move events arriving if the pointer leaves the panel before the
            // gesture threshold is reached.
            Capture = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!_arming || (e.Button & MouseButtons.Left) == 0)
            {
                return;
            }
            if (!WorshipDeckPageLayout.MovedFarEnough(_press, Cursor.Position, 6))
            {
                return;
            }
            _arming = false;
            Capture = false;
            DragGesture?.Invoke();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _arming = false;
            Capture = false;
        }

        private async Task LoadAsync(string path)
        {
            // No ConfigureAwait is used, so when Open runs on the UI thread each await resumes
            // there, which lets the fields below be set without locks.
            int generation = ++_generation;
            Release();
            _path = path ?? string.Empty;
            Windows.Storage.Streams.IRandomAccessStream pdfBytes = null;
            PdfDocument document = null;
            try
            {
                // The file is read fully on a worker thread and served from memory, so the PDF
                // library never holds the file itself open.
                byte[] bytes = await Task.Run(() => File.ReadAllBytes(path));
                // Taken after the read, it is the time IsShowing later compares the file against.
                var writeUtc = File.GetLastWriteTimeUtc(path);
                pdfBytes = new Windows.Storage.Streams.InMemoryRandomAccessStream();
                await pdfBytes.WriteAsync(bytes.AsBuffer());
                pdfBytes.Seek(0);
                await PageDraw.WaitAsync();
                List<(double Width, double Height)> pages;
                try
                {
                    // Loading and measuring hold PageDraw so they never overlap a page render for
                    // any deck.
                    document = await PdfDocument.LoadFromStreamAsync(pdfBytes);
                    pages = new List<(double, double)>();
                    // A password-protected document leaves the page list empty, which the check
                    // below reports as a failure.
                    if (!document.IsPasswordProtected)
                    {
                        for (uint index = 0; index < document.PageCount; index++)
                        {
                            using var pdfPage = document.GetPage(index);
                            pages.Add((pdfPage.Size.Width, pdfPage.Size.Height));
                        }
                    }
                }
                finally
                {
                    PageDraw.Release();
                }
                // A newer Open, Close or Dispose happened while awaiting, so this load's stream is
                // discarded without touching the control.
                if (generation != _generation || IsDisposed)
                {
                    pdfBytes.Dispose();
                    return;
                }
                if (document == null || document.IsPasswordProtected || pages.Count == 0)
                {
                    pdfBytes.Dispose();
                    SimpleFileLogger.LogInfo("Deck PDF has no pages that can be drawn " + path);
                    LoadFailed?.Invoke();
                    return;
                }
                // Ownership passes to the fields and the locals are cleared, so the catch block
                // cannot dispose a stream the control now uses.
                _pdfBytes = pdfBytes;
                pdfBytes = null;
                _document = document;
                document = null;
                _openedWriteUtc = writeUtc;
                _pageDips = pages;
                // A new document always starts scrolled to the top.
                Relayout(keepOffset: false);
                RequestRender();
            }
            catch (Exception ex)
            {
                pdfBytes?.Dispose();
                SimpleFileLogger.LogError("Could not draw the deck PDF " + path, ex);
                // Only the current generation resets state and reports failure; a stale load just
                // logs.
                if (generation == _generation && !IsDisposed)
                {
                    Release();
                    LoadFailed?.Invoke();
                }
            }
        }

        private void Relayout(bool keepOffset)
        {
            var document = _document;
            if (document == null)
            {
                _boxes = Array.Empty<DeckPageBox>();
                _documentHeight = 0;
                ApplyBar();
                return;
            }
            var dips = _pageDips;
            _clientWidth = OuterWidth();
            int width = Math.Max(1, _clientWidth);
            _boxes = WorshipDeckPageLayout.Stack(dips, width);
            _documentHeight = WorshipDeckPageLayout.DocumentHeight(_boxes);
            // If the stack is taller than the viewport the bar will show, so the pages are stacked
            // again narrower to keep them clear of it; at 800 pixels wide with a 17-pixel bar they
            // are laid out at 783.
            if (_documentHeight > Math.Max(1, ClientSize.Height))
            {
                width = Math.Max(1, _clientWidth - BarThickness());
                _boxes = WorshipDeckPageLayout.Stack(dips, width);
                _documentHeight = WorshipDeckPageLayout.DocumentHeight(_boxes);
            }
            if (!keepOffset)
            {
                _offset = 0;
            }
            ApplyBar();
            Invalidate();
        }

        private int OuterWidth()
        {
            return WorshipDeckPageLayout.OuterWidth(ClientSize.Width, _bar.Visible, _bar.Width);
        }

        private int BarThickness()
        {
            // Uses the larger of the bar's own width and the system scrollbar width.
            return Math.Max(_bar.Width, SystemInformation.VerticalScrollBarWidth);
        }

        private void RequestRender()
        {
            if (_document == null || IsDisposed)
            {
                return;
            }
            // DeckRenderPace decides whether this request starts a new render loop; when it
            // returns false none is started here.
            if (!_pace.NoteScroll())
            {
                return;
            }
            _ = RenderPacedAsync(_generation);
        }

        private async Task RenderPacedAsync(int generation)
        {
            try
            {
                // Renders repeat as long as the pace reports more work after each pass and the
                // generation is unchanged.
                while (generation == _generation && !IsDisposed)
                {
                    await RenderAheadAsync(generation);
                    if (generation != _generation || IsDisposed)
                    {
                        return;
                    }
                    if (!_pace.NoteFinished())
                    {
                        return;
                    }
                }
            }
            finally
            {
                // If the loop exits while the pace still reports Busy, including through a
                // generation change or an exception, Cancel is called on it.
                if (_pace.Busy)
                {
                    _pace.Cancel();
                }
            }
        }

        private async Task RenderAheadAsync(int generation)
        {
            // Pages in view plus two spare are drawn first; the rest of the deck follows in order,
            // while the cache has room, so that later scrolling finds pages already cached.
            var visible = WorshipDeckPageLayout.PagesToDraw(_boxes, _offset, ClientSize.Height, lookahead: 2);
            var wanted = new HashSet<int>(visible);
            foreach (int index in visible)
            {
                if (generation != _generation || IsDisposed)
                {
                    return;
                }
                await RenderOneAsync(index, generation);
            }
            foreach (var box in _boxes)
            {
                if (wanted.Contains(box.Index))
                {
                    continue;
                }
                // Prefetch of pages outside the view stops as soon as the cache holds CachedPages
                // bitmaps.
                if (generation != _generation || IsDisposed || _cache.Count >= CachedPages)
                {
                    return;
                }
                await RenderOneAsync(box.Index, generation);
            }
        }

        private async Task RenderOneAsync(int index, int generation)
        {
            var document = _document;
            // Failed pages are not retried, and the box is looked up by list position, so _boxes
            // must hold one box per page in page order.
            if (document == null || index < 0 || index >= _boxes.Count || _failed.Contains(index))
            {
                return;
            }
            var box = _boxes[index];
            // The layout helper decides from whether a bitmap is already cached whether to skip;
            // this check runs before waiting on PageDraw.
            if (WorshipDeckPageLayout.KeepDrawnPage(_cache.ContainsKey(index)))
            {
                return;
            }
            await PageDraw.WaitAsync();
            try
            {
                using var pdfPage = document.GetPage((uint)index);
                // The generation is checked after every await, since Close or another Open can run
                // while this render is suspended.
                if (generation != _generation || IsDisposed)
                {
                    return;
                }
                await pdfPage.PreparePageAsync();
                if (generation != _generation || IsDisposed)
                {
                    return;
                }
                // The page is rendered at the box's pixel size onto opaque white, encoded as PNG.
                var options = new PdfPageRenderOptions
                {
                    DestinationWidth = (uint)box.Width,
                    DestinationHeight = (uint)box.Height,
                    BitmapEncoderId = Windows.Graphics.Imaging.BitmapEncoder.PngEncoderId,
                    BackgroundColor = new Windows.UI.Color { A = 255, R = 255, G = 255, B = 255 }
                };
                using var memory = new Windows.Storage.Streams.InMemoryRandomAccessStream();
                await pdfPage.RenderToStreamAsync(memory, options);
                if (generation != _generation || IsDisposed)
                {
                    return;
                }
                // Fewer than eight bytes cannot even hold a PNG signature, so the page is marked
                // failed instead of being decoded.
                if (memory.Size < 8)
                {
                    LogPageFailure(index, "The page render was empty.", null);
                    if (generation == _generation && !IsDisposed)
                    {
                        _failed.Add(index);
                        Invalidate();
                    }
                    return;
                }
                memory.Seek(0);
                using var input = memory.AsStreamForRead();
                // The PNG is copied into a managed stream because a Bitmap built from a stream
                // needs that stream for its whole life.
                using var copy = new MemoryStream();
                await input.CopyToAsync(copy);
                if (generation != _generation || IsDisposed)
                {
                    return;
                }
                copy.Position = 0;
                using var decoded = new Bitmap(copy);
                // Drawing into a new 32-bit ARGB bitmap gives a cached image independent of the
                // stream, which is disposed when this method ends.
                Bitmap bitmap = CopyBitmap(decoded);
                if (IsDisposed || generation != _generation)
                {
                    bitmap.Dispose();
                    return;
                }
                // IsMostlyWhite's verdict goes to the layout helper; a page it rejects is
                // discarded without being marked failed, so it may be rendered again later.
                if (!WorshipDeckPageLayout.StoreRenderedPage(IsMostlyWhite(bitmap)))
                {
                    bitmap.Dispose();
                    return;
                }
                Remember(index, bitmap);
                Invalidate();
            }
            catch (Exception ex)
            {
                LogPageFailure(index, "The page could not be drawn.", ex);
                if (generation == _generation && !IsDisposed)
                {
                    _failed.Add(index);
                    Invalidate();
                }
            }
            finally
            {
                PageDraw.Release();
            }
        }

        private void LogPageFailure(int index, string detail, Exception ex)
        {
            SimpleFileLogger.LogError("Could not draw deck page " + (index + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) + " of " + _path + ". " + detail, ex);
        }

        private void Remember(int index, Bitmap bitmap)
        {
            // Checked again because two renders of the same page can both pass the earlier check
            // before PageDraw lets them through.
            if (WorshipDeckPageLayout.KeepDrawnPage(_cache.ContainsKey(index)))
            {
                bitmap.Dispose();
                return;
            }
            _cache[index] = bitmap;
            _cacheOrder.AddLast(index);
            // Past the limit the oldest page off screen is dropped, so a long deck does not keep
            // every page's bitmap at once.
            int drop = WorshipDeckPageLayout.PageToDrop(_cacheOrder, new HashSet<int>(WorshipDeckPageLayout.PagesToDraw(_boxes, _offset, ClientSize.Height, lookahead: 2)), CachedPages);
            // A negative result means nothing needs dropping.
            if (drop >= 0 && _cache.TryGetValue(drop, out var old))
            {
                DropPage(drop, old);
            }
        }

        private static Bitmap CopyBitmap(Bitmap source)
        {
            var copy = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);
            using var graphics = Graphics.FromImage(copy);
            graphics.DrawImage(source, 0, 0, copy.Width, copy.Height);
            return copy;
        }

        private static bool IsMostlyWhite(Bitmap bitmap)
        {
            // Bitmaps smaller than 2 by 2 count as mostly white without sampling.
            if (bitmap.Width < 2 || bitmap.Height < 2)
            {
                return true;
            }
            int white = 0;
            int total = 0;
            // Samples a grid with steps of one eighth of each side: 800 wide gives x at 0, 100, up
            // to 700, which is 8 columns, while 805 wide also samples 800, giving 9.
            int stepX = Math.Max(1, bitmap.Width / 8);
            int stepY = Math.Max(1, bitmap.Height / 8);
            for (int y = 0; y < bitmap.Height; y += stepY)
            {
                for (int x = 0; x < bitmap.Width; x += stepX)
                {
                    var color = bitmap.GetPixel(x, y);
                    total++;
                    if (color.R >= 250 && color.G >= 250 && color.B >= 250)
                    {
                        white++;
                    }
                }
            }
            // Integer percentage with a 98 threshold: 63 white of 64 samples gives 98 and passes,
            // 62 of 64 gives 96 and does not.
            return total > 0 && (white * 100 / total) >= 98;
        }

        private void ApplyBar()
        {
            int viewport = Math.Max(1, ClientSize.Height);
            int range = Math.Max(0, _documentHeight - viewport);
            // A document no taller than the viewport hides the bar and pins the view to the top.
            if (range == 0)
            {
                _bar.Visible = false;
                _offset = 0;
                return;
            }
            if (_offset > range)
            {
                _offset = range;
            }
            _bar.Visible = true;
            // One arrow click scrolls 24 pixels.
            _bar.SmallChange = 24;
            _bar.LargeChange = 1;
            _bar.Maximum = Math.Max(1, range);
            int large = Math.Min(viewport, range);
            _bar.LargeChange = Math.Max(1, large);
            // A WinForms scrollbar's Value can reach only Maximum - LargeChange + 1, so this lets
            // Value reach exactly range: a 3000-pixel document in a 600-pixel view gives range
            // 2400, LargeChange 600, Maximum 2999, top value 2400.
            _bar.Maximum = range + _bar.LargeChange - 1;
            int highest = Math.Max(0, _bar.Maximum - _bar.LargeChange + 1);
            int position = Math.Min(_offset, highest);
            if (_bar.Value != position)
            {
                _movingBar = true;
                try
                {
                    _bar.Value = position;
                }
                finally
                {
                    _movingBar = false;
                }
            }
        }

        private void SetOffset(int y)
        {
            int viewport = Math.Max(1, ClientSize.Height);
            int range = Math.Max(0, _documentHeight - viewport);
            // Clamped to the scroll range: with range 2400, a wheel move to -60 becomes 0 and one
            // to 2500 becomes 2400.
            int next = Math.Clamp(y, 0, range);
            // An unchanged offset neither repaints nor starts a render.
            if (next == _offset)
            {
                return;
            }
            _offset = next;
            if (_bar.Visible)
            {
                int highest = Math.Max(0, _bar.Maximum - _bar.LargeChange + 1);
                int position = Math.Min(_offset, highest);
                if (_bar.Value != position)
                {
                    _movingBar = true;
                    try
                    {
                        _bar.Value = position;
                    }
                    finally
                    {
                        _movingBar = false;
                    }
                }
            }
            Invalidate();
            // Scrolling may bring unrendered pages into view, so each real move asks for a render.
            RequestRender();
        }

        /// <summary>
        /// Does not change _generation; callers bump it first so in-flight work sees the change.
        /// </summary>
        private void Release()
        {
            _document = null;
            var bytes = _pdfBytes;
            _pdfBytes = null;
            try
            {
                // The in-memory copy of the PDF is closed; a failure is logged as a warning and
                // the rest of the reset still runs.
                bytes?.Dispose();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The deck PDF copy could not be closed. " + ex.Message);
            }
            _openedWriteUtc = DateTime.MinValue;
            _pageDips = new List<(double, double)>();
            _boxes = Array.Empty<DeckPageBox>();
            _documentHeight = 0;
            _offset = 0;
            _clientWidth = -1;
            _failed.Clear();
            // Resets the pace so the next RequestRender after a reload can start a fresh loop.
            _pace.Cancel();
            _bar.Visible = false;
            // Every cached bitmap is disposed here, since the cache owns them and they belong to
            // the released document.
            foreach (var bitmap in _cache.Values)
            {
                bitmap.Dispose();
            }
            _cache.Clear();
            _cacheOrder.Clear();
        }
    }
}
