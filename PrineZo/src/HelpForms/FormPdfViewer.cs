using System.Diagnostics;
using System.Drawing;

namespace PrineZo.HelpForms
{
    /// <summary>
    /// A window showing one PDF (the user manual, the licences, a clerk document), optionally
    /// opened at a section. Its size is remembered between openings.
    /// </summary>
    public class FormPdfViewer : Form
    {
        private readonly string _path;
        private readonly UserManualSectionView? _view;
        private readonly LorleVelPdfView _pdfView;

        public FormPdfViewer(string path, string title)
            : this(path, title, null)
        {
        }

        public FormPdfViewer(string path, string title, UserManualSectionView? view)
        {
            _path = path ?? string.Empty;
            _view = view;
            Text = title ?? string.Empty;
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(900, 1000);
            _pdfView = new LorleVelPdfView { Dock = DockStyle.Fill };
            Controls.Add(_pdfView);

            PdfViewerWindowSize.Remembered remembered = PdfViewerWindowSize.Load(null);
            // Opens inside the screen's working area, a remembered size clamped to it.
            PdfViewerWindowLayout.Placement placement = PdfViewerWindowLayout.Open(Screen.FromPoint(Cursor.Position).WorkingArea, true,
                remembered.Width, remembered.Height, remembered.HasSize, remembered.Maximized, DeviceDpi);
            StartPosition = FormStartPosition.Manual;
            Bounds = placement.Bounds;
            if (placement.Maximized) WindowState = FormWindowState.Maximized;
        }

        /// <summary>Opens the viewer beside its owner.</summary>
        public static void Show(IWin32Window owner, string path, string title)
        {
            Show(owner, path, title, null, false);
        }

        /// <summary>
        /// Opens the viewer at <paramref name="view"/> when given. A PDF the viewer cannot read is
        /// handed to the computer's own PDF program when <paramref name="openExternallyOnFailure"/>
        /// is set; else the user is told.
        /// </summary>
        public static async void Show(IWin32Window owner, string path, string title, UserManualSectionView? view, bool openExternallyOnFailure)
        {
            var viewer = new FormPdfViewer(path, title, view);
            if (owner is null) viewer.Show();
            else viewer.Show(owner);
            if (await viewer.LoadAsync()) return;
            viewer.Close();
            if (openExternallyOnFailure && UserManualPdf.TryOpenExternal(path, view)) return;
            MessageBox.Show(owner, "The PDF could not be opened.", title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        protected override async void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            await LoadAsync();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            bool maximized = WindowState == FormWindowState.Maximized;
            Size size = maximized ? RestoreBounds.Size : Size;
            PdfViewerWindowSize.Save(size.Width, size.Height, maximized, null);
        }

        private System.Threading.Tasks.Task<bool> _loadTask;

        /// <summary>Loads the PDF once, however many times it is asked for.</summary>
        private System.Threading.Tasks.Task<bool> LoadAsync()
        {
            return _loadTask ??= LoadOnceAsync();
        }

        private async System.Threading.Tasks.Task<bool> LoadOnceAsync()
        {
            if (!await _pdfView.LoadAsync(_path)) return false;
            if (_view.HasValue) _pdfView.GoTo(_view.Value);
            return true;
        }
    }
}
