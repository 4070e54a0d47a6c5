/*
 * Shows a PDF as a vertical stack of PictureBoxes, one per page, in a scrolling panel below a bar
 * of navigation and zoom buttons. LoadAsync reads the document off the UI thread and adds one box
 * per page, tagged with its size in points. It then sizes every box for the current zoom and calls
 * RenderVisible. RenderVisible draws pages near the view and disposes the images of distant ones;
 * scrolling and resizing run it again. A zoom change empties all boxes by resizing them and
 * scrolls back to the same page. Clear releases the boxes and the document.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;
using PdfiumViewer;

namespace PrineZo.HelpForms
{
    /// <summary>
    /// A PDF shown page under page in one scrolling area, with page and zoom buttons above it.
    /// Pages are drawn as they scroll into view and let go of when far out of it.
    /// </summary>
    public class LorleVelPdfView : UserControl
    {
        /// <summary>
        /// PDF sizes are in points, 72 per inch. Multiplying by 96/72 gives pixels at zoom 1, so a
        /// 612-point-wide page is 816 pixels.
        /// </summary>
        private const float BaseDpi = 96f;
        private readonly FlowLayoutPanel _bar;
        private readonly FlowLayoutPanel _pages;
        private readonly Label _labelPage;
        private readonly Label _labelStatus;
        private readonly List<PictureBox> _boxes = new List<PictureBox>();
        private PdfDocument _document;
        private float _zoom = 1f;

        public LorleVelPdfView()
        {
            _pages = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                AutoScroll = true,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                BackColor = Color.DimGray,
            };
            _pages.Scroll += (_, _) => RenderVisible();
            _pages.Resize += (_, _) => RenderVisible();
            _bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = false };
            _labelPage = new Label { AutoSize = true, Margin = new Padding(8, 8, 8, 0) };
            _labelStatus = new Label { AutoSize = true, Margin = new Padding(8, 8, 8, 0), Text = Strings.LorleVelPdfView_LabelStatus_Text };
            _bar.Controls.Add(Button(Strings.LorleVelPdfView_ButtonFirst_Text, () => GoToPage(1)));
            _bar.Controls.Add(Button(Strings.LorleVelPdfView_ButtonPrevious_Text, () => GoToPage(CurrentPage - 1)));
            _bar.Controls.Add(_labelPage);
            _bar.Controls.Add(Button(Strings.LorleVelPdfView_ButtonNext_Text, () => GoToPage(CurrentPage + 1)));
            _bar.Controls.Add(Button(Strings.LorleVelPdfView_ButtonLast_Text, () => GoToPage(PageCount)));
            _bar.Controls.Add(Button(Strings.LorleVelPdfView_ButtonZoomOut_Text, () => SetZoom(_zoom / 1.25f)));
            _bar.Controls.Add(Button(Strings.LorleVelPdfView_ButtonZoomIn_Text, () => SetZoom(_zoom * 1.25f)));
            _bar.Controls.Add(Button(Strings.LorleVelPdfView_ButtonFitWidth_Text, FitWidth));
            _bar.Controls.Add(_labelStatus);
            // _bar is added last, so it is docked first along the top, and the Fill panel takes
            // only the space below it.
            Controls.Add(_pages);
            Controls.Add(_bar);
        }

        public int PageCount => _boxes.Count;

        /// <summary>The 1-based page at the top of the view; 0 with nothing loaded.</summary>
        public int CurrentPage
        {
            get
            {
                for (int i = 0; i < _boxes.Count; i++)
                {
                    // Box positions are relative to the scrolled panel, so the first box whose
                    // bottom lies below the panel's top is the page being viewed. With no pages
                    // this returns 0.
                    if (_boxes[i].Bottom > 0) return i + 1;
                }
                return _boxes.Count;
            }
        }

        /// <summary>Reads the PDF off the screen's thread and shows it. False when it cannot be read.</summary>
        public async Task<bool> LoadAsync(string path)
        {
            Clear();
            // An empty path leaves an empty viewer and counts as success, not failure.
            if (string.IsNullOrEmpty(path)) return true;
            try
            {
                _document = await Task.Run(() => PdfDocument.Load(path));
            }
            catch (Exception exception)
            {
                Trace.WriteLine("warning: PDF viewer could not read " + path + ": " + exception.Message);
                return false;
            }
            // The control can be disposed while the load is awaited. The document is then released
            // and the load reported as failed.
            if (IsDisposed)
            {
                _document.Dispose();
                _document = null;
                return false;
            }

            _pages.SuspendLayout();
            foreach (SizeF size in _document.PageSizes)
            {
                var box = new PictureBox { BackColor = Color.White, Margin = new Padding(8), SizeMode = PictureBoxSizeMode.Zoom, Tag = size };
                _boxes.Add(box);
                _pages.Controls.Add(box);
            }
            SizeBoxes();
            _pages.ResumeLayout();
            RenderVisible();
            return true;
        }

        /// <summary>Scrolls to a 1-based page and the point on it given in PDF points from its top.</summary>
        public void GoTo(UserManualSectionView view)
        {
            // Top is in points. For example, Top 144 at zoom 1.5 gives 144 * 96 / 72 * 1.5 = 288
            // pixels down the page.
            ScrollTo(view.PageNumber, (int)(view.Top * BaseDpi / 72f * _zoom));
        }

        public void GoToPage(int page)
        {
            ScrollTo(page, 0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Clear();
            base.Dispose(disposing);
        }

        private void ScrollTo(int page, int offset)
        {
            if (_boxes.Count == 0) return;
            // The page is clamped: page 0 goes to the first page, and page 99 of a 10-page
            // document goes to the last. So Previous on page 1 and Next on the last page stay put.
            int index = Math.Max(0, Math.Min(_boxes.Count - 1, page - 1));
            // AutoScrollPosition.Y is negative when scrolled, so subtracting it turns the box's
            // on-screen Top into a content position. Example: Top 200 while scrolled 500 down
            // gives 700; minus the margin 8, plus offset 0, gives 692.
            int y = _boxes[index].Top - _pages.AutoScrollPosition.Y - _boxes[index].Margin.Top + offset;
            _pages.AutoScrollPosition = new Point(0, Math.Max(0, y));
            RenderVisible();
        }

        private void SetZoom(float zoom)
        {
            // The page is read before resizing, because resizing moves every box.
            int page = CurrentPage;
            // Repeated zoom-in from 1 goes 1.25, 1.5625 and so on, stopping at 4.
            _zoom = Math.Max(0.25f, Math.Min(4f, zoom));
            SizeBoxes();
            GoToPage(page);
        }

        private void FitWidth()
        {
            if (_boxes.Count == 0) return;
            var size = (SizeF)_boxes[0].Tag;
            float width = size.Width * BaseDpi / 72f;
            // The width comes from the first page only. Example: a 612-point page is 816 pixels,
            // so a panel 856 wide gives (856 - 40) / 816 = 1.0.
            if (width > 0) SetZoom((_pages.ClientSize.Width - 40) / width);
        }

        private void SizeBoxes()
        {
            foreach (PictureBox box in _boxes)
            {
                var size = (SizeF)box.Tag;
                // Images drawn at the old zoom are dropped; RenderVisible draws them again at the
                // new size.
                box.Image?.Dispose();
                box.Image = null;
                box.Size = new Size((int)(size.Width * BaseDpi / 72f * _zoom), (int)(size.Height * BaseDpi / 72f * _zoom));
            }
        }

        private void RenderVisible()
        {
            if (_document is null) return;
            Rectangle shown = _pages.ClientRectangle;
            // The rectangle grows by one view height above and below, so pages just out of view
            // are drawn ahead and farther pages are released.
            shown.Inflate(0, shown.Height);
            for (int i = 0; i < _boxes.Count; i++)
            {
                PictureBox box = _boxes[i];
                if (shown.IntersectsWith(box.Bounds))
                {
                    // Rendering at 96 * zoom DPI gives an image matching the box's pixel size.
                    if (box.Image is null) box.Image = _document.Render(i, BaseDpi * _zoom, BaseDpi * _zoom, PdfRenderFlags.Annotations);
                }
                else if (box.Image is not null)
                {
                    Image old = box.Image;
                    // The box lets go of the image before it is disposed, so it never paints a
                    // disposed image.
                    box.Image = null;
                    old.Dispose();
                }
            }
            _labelPage.Text = string.Format(Strings.LorleVelPdfView_LabelPage_Text, CurrentPage, PageCount);
        }

        private void Clear()
        {
            foreach (PictureBox box in _boxes)
            {
                box.Image?.Dispose();
                box.Dispose();
            }
            _boxes.Clear();
            _pages.Controls.Clear();
            _document?.Dispose();
            _document = null;
        }

        private static Button Button(string text, Action click)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (_, _) => click();
            return button;
        }
    }
}
