using PrineZo.HelpForms;
using PrineZo.Properties;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.Camera;
using PrineZo.UI;

namespace PrineZo.Forms
{
    public partial class FormTakePicture : Form
    {
        /// <summary>
        /// The one window that Instance hands out. It is created again once the previous one has
        /// been disposed.
        /// </summary>
        private static FormTakePicture _instance;

        // Public property so you can access the single instance


        public static FormTakePicture Instance
        {
            // Every caller shares this window, so its picture and zoom state carry over between
            // callers until ResetForm runs.
            get
            {
                // If instance is null or has been disposed, create a new one
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new FormTakePicture();
                }
                return _instance;
            }
        }

        private Image _originalImage; // Store the original image
        private float _zoomFactor = 1.0f; // Start at 100% zoom
        private PointF _offset = new PointF(0, 0); // Adjust starting point for the zoomed image
        private string _imagePath; // Store the image path if selected from file
        private bool _imageChanged; // Track if the image has been changed
        private bool _isDragging;  // Indicates if the user is dragging the image
        private Point _dragStart;  // Starting point for the drag
        private CameraPhotoContext _cameraContext = CameraPhotoContext.Child();
        private float _fitZoom = 1.0f; // zoom level that shows the whole picture

        // Add a bool flag so the caller knows whether the user cleared the picture.
        public bool LastCaptureCleared { get; private set; }

        public FormTakePicture()
        {
            InitializeComponent();

            // The network camera button goes to the right of Clear form, and the
            // phone button to the right of that.
            AddNetworkCameraButton();
            AddFromPhoneButton();

            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            _originalImage = null;
            _imagePath = null;
            _imageChanged = false;
            // The designer sets Zoom and a placeholder image. Normal mode lets
            // PictureBoxImage_Paint do all the scaling, so the zoom and pan below stay in charge
            // of what is shown.
            PictureBoxImage.SizeMode = PictureBoxSizeMode.Normal;
            PictureBoxImage.BackColor = Color.DarkGray;

            // Subscribe to the Paint event
            PictureBoxImage.Paint += PictureBoxImage_Paint;

            // Add custom events
            PictureBoxImage.MouseDown += PictureBoxImage_MouseDown;
            PictureBoxImage.MouseMove += PictureBoxImage_MouseMove;
            PictureBoxImage.MouseUp += PictureBoxImage_MouseUp;
        }

        public Image Image => _originalImage;

        // Show the window as the picture-taking panel. The picture comes back on
        // the returned image and ImagePath.
        public Image ShowForCapture(IWin32Window owner)
        {
            return ShowForCapture(owner, CameraPhotoContext.Child());
        }

        public Image ShowForCapture(IWin32Window owner, CameraPhotoContext cameraContext)
        {
            // A null context falls back to the same default as the one-argument overload.
            _cameraContext = cameraContext ?? CameraPhotoContext.Child();

            LastCaptureCleared = false;
            // The buttons are switched before the visibility check, so an already open window also
            // reflects the current camera setup.
            ShowCameraChoice(CameraSettingsStore.IsSetUp);

            // A form that is already showing does not open a second one.
            if (Visible)
            {
                if (WindowState == FormWindowState.Minimized)
                {
                    WindowState = FormWindowState.Normal;
                }

                BringToFront();
                // The window already showing keeps its picture; this call gives the caller
                // nothing.
                return null;
            }

            // Clears any picture left from an earlier use of the shared window before a new one is
            // taken.
            ResetForm();

            if (CameraSettingsStore.IsSetUp)
            {
                // showThisWindow comes back true only when the camera window threw a
                // CameraException. Then this window opens as the fallback; otherwise its result,
                // even null, is final.
                Image networkImage = TakeDirectWithNetworkCamera(owner, out bool showThisWindow);
                if (!showThisWindow)
                {
                    return networkImage;
                }
            }

            OwnedDialog.ShowDialogInFront(owner, this);

            // Nothing loaded, or the window was disposed while shown, both give null.
            if (IsDisposed || _originalImage == null)
            {
                return null;
            }

            // Returns a copy because _originalImage is disposed by the next ResetForm or picture
            // load. The caller owns and must dispose the copy.
            return new Bitmap(_originalImage);
        }

        public string ImagePath => _imagePath;

        public void ResetForm()
        {
            PictureBoxImage.Image = null;
            // The box's own image is dropped first, so it never points at a disposed image.
            _originalImage?.Dispose();
            _originalImage = null;
            _imagePath = null;
            _imageChanged = false;
            _zoomFactor = 1.0f;
            _offset = new PointF(0, 0);
            PictureBoxImage.Invalidate(); // Force a repaint
        }

        // Back to the plain zoom and pan view.
        private void ResetView()
        {
            // Only the view is reset. _fitZoom keeps its last value and still sets the zoom-out
            // limit.
            _zoomFactor = 1.0f;
            _offset = new PointF(0, 0);
            PictureBoxImage.Invalidate();
        }

        // Open the network camera window. When the camera cannot be checked, the
        // picture-taking choices are shown instead.
        private Image TakeDirectWithNetworkCamera(IWin32Window owner, out bool showThisWindow)
        {
            // The default is false. Every normal return, including Cancel, hands its result
            // straight back without showing this window.
            showThisWindow = false;

            try
            {
                using (var networkCameraForm = new FormNetworkCamera(_cameraContext) { AllowFromFile = true })
                {
                    DialogResult choice = OwnedDialog.ShowDialogInFront(owner, networkCameraForm);
                    // A cleared picture also ends with OK, so it is checked before taking an
                    // image. The caller learns of it from LastCaptureCleared.
                    if (choice == DialogResult.OK && networkCameraForm.PictureCleared)
                    {
                        LastCaptureCleared = true;
                        return null;
                    }

                    if (choice == DialogResult.OK)
                    {
                        return networkCameraForm.TakeCapturedImage();
                    }

                    return null;
                }
            }
            catch (CameraException e)
            {
                // The camera settings or network could not be checked, so the
                // picture-taking choices come back.
                CameraMessages.Log("open the camera window from Take Picture", e);
                OwnedDialog.ShowMessage(owner, CameraMessages.FriendlyText(e.Failure),
                    Strings.Get("NetworkCamera_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                showThisWindow = true;
                return null;
            }
        }

        private async Task<bool> GetImageFromFile() // Made async to allow awaiting the picker
        {
            // Ask for a choice from the picture library instead of a plain file browser here.
            MediaLibraryPictureChoice choice = await MediaLibraryPicture.ChooseAsync(this, null, false, true);
            if (choice == null)
            {
                return false;
            }

            try
            {
                // Image.FromFile keeps the file open for as long as the image lives.
                Image loadedImage = Image.FromFile(choice.Path);
                _originalImage?.Dispose();
                _originalImage = loadedImage;
                _imagePath = choice.Path;

                // File images are shown at their full size; the zoom buttons
                // can magnify or shrink them from there.
                ResetView();
                _imageChanged = true;
                return true;
            }
            catch (Exception ex) when (ex is OutOfMemoryException or IOException or ArgumentException or UnauthorizedAccessException)
            {
                SimpleFileLogger.LogWarning("The library picture could not be opened. " + ex.Message);
                return false;
            }
        }

        // The way to get a picture from a phone.
        private void AddFromPhoneButton()
        {
            ButtonFromPhone = new RockPillButton
            {
                BackColor = Color.WhiteSmoke,
                FlatStyle = FlatStyle.Popup,
                Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0),
                Location = new Point(ButtonClearForm.Right + 12, ButtonClearForm.Top),
                Name = "ButtonFromPhone",
                CenterText = true,
                WrapText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                Size = new Size(200, 48),
                TabIndex = 255,
                Text = Strings.Get("FromPhone_Button_Text"),
                UseVisualStyleBackColor = false
            };
            LorleVelToolTips.Set(ButtonFromPhone, "TakePicture_ButtonFromPhone_ToolTip");
            ButtonFromPhone.Click += (_, _) => GetImageFromPhone();
            PanelBody.Controls.Add(ButtonFromPhone);
        }

        // Takes the picture on the phone and shows it here.
        private void GetImageFromPhone()
        {
            Image phoneImage = PhonePicture.Get(this);
            if (phoneImage == null)
            {
                return;
            }

            _originalImage?.Dispose();
            _originalImage = phoneImage;
            _imagePath = null;
            // Unlike a library file, phone and network photos open fitted to the box.
            FitView();
            _imageChanged = true;
        }

        // The picture choice that uses the network camera.
        private void AddNetworkCameraButton()
        {
            ButtonTakePhotoWithCamera = new RockPillButton
            {
                BackColor = Color.WhiteSmoke,
                FlatStyle = FlatStyle.Popup,
                Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0),
                Location = new Point(ButtonClearForm.Right + 12, ButtonClearForm.Top),
                Name = "ButtonTakePhotoWithCamera",
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                Size = new Size(300, 48),
                TabIndex = 256,
                Text = Strings.Get("TakePicture_ButtonTakePhotoWithCamera_Text"),
                UseVisualStyleBackColor = false,
                Visible = false
            };
            LorleVelToolTips.Set(ButtonTakePhotoWithCamera, "TakePicture_ButtonTakePhotoWithCamera_ToolTip");
            ButtonTakePhotoWithCamera.Click += ButtonTakePhotoWithCamera_Click;
            PanelBody.Controls.Add(ButtonTakePhotoWithCamera);
        }

        // Network camera ready uses the full-size camera button. Otherwise the compact
        // Take Picture and Adjust tools remain available for the webcam path.
        private void ShowCameraChoice(bool networkCamera)
        {
            Control[] adjustmentControls =
            {
                ButtonTakePicture,
                ButtonZoomIn, ButtonZoomOut, ButtonPanUp, ButtonPanDown, ButtonPanLeft, ButtonPanRight
            };

            foreach (Control control in adjustmentControls)
            {
                control.Visible = !networkCamera;
            }

            ButtonTakePhotoWithCamera.Visible = networkCamera;
            if (networkCamera)
            {
                // The camera button moves into the picture card beside the preview, and back to
                // the body row otherwise. The parent is checked so repeated calls do not re-add
                // it.
                if (ButtonTakePhotoWithCamera.Parent != GroupBoxPicture)
                {
                    PanelBody.Controls.Remove(ButtonTakePhotoWithCamera);
                    GroupBoxPicture.Controls.Add(ButtonTakePhotoWithCamera);
                }

                // With the 450-wide box at x 6, the button starts at 456 + 16 = 472. In the
                // 880-wide card that leaves about 880 - 472 - 12 = 396. It is never narrower than
                // 200.
                int preferredWidth = PictureBoxImage.Right + 16;
                int availableWidth = GroupBoxPicture.ClientSize.Width - preferredWidth - 12;
                ButtonTakePhotoWithCamera.Bounds = new Rectangle(preferredWidth, PictureBoxImage.Top,
                    Math.Max(200, availableWidth), 64);
                ButtonTakePhotoWithCamera.IsLight = false;
                ButtonTakePhotoWithCamera.IsPrimary = true;
                ButtonTakePhotoWithCamera.ForeColor = Color.White;
                ButtonTakePhotoWithCamera.WrapText = true;
                ButtonTakePhotoWithCamera.BringToFront();
            }
            else
            {
                if (ButtonTakePhotoWithCamera.Parent != PanelBody)
                {
                    GroupBoxPicture.Controls.Remove(ButtonTakePhotoWithCamera);
                    PanelBody.Controls.Add(ButtonTakePhotoWithCamera);
                }

                // In the body row it sits 12 pixels to the right of the phone button.
                ButtonTakePhotoWithCamera.Bounds = new Rectangle(ButtonFromPhone.Right + 12, ButtonClearForm.Top, 300, 48);
                ButtonTakePhotoWithCamera.IsPrimary = false;
                ButtonTakePhotoWithCamera.IsLight = true;
                ButtonTakePhotoWithCamera.ForeColor = RockTheme.Header;
            }
        }

        private void TakePhotoWithNetworkCamera()
        {
            using (var networkCameraForm = new FormNetworkCamera(_cameraContext))
            {
                if (OwnedDialog.ShowDialogInFront(this, networkCameraForm) != DialogResult.OK)
                {
                    return;
                }

                Image capturedImage = networkCameraForm.TakeCapturedImage();
                // OK with no image leaves the current picture as it was.
                if (capturedImage == null)
                {
                    return;
                }

                _originalImage?.Dispose();
                _originalImage = capturedImage;
                FitView();
                _imageChanged = true;
            }
        }

        // Shows the whole picture so it can be judged before the zoom buttons are used.
        private void FitView()
        {
            ResetView();
            if (_originalImage == null || _originalImage.Width <= 0 || _originalImage.Height <= 0)
            {
                return;
            }

            // Example: a 1800x1050 photo in the 450x350 box gives min(0.25, 0.333) = 0.25. A
            // 300x200 photo gives 1.5, which line 362 caps at 1, so small pictures are never
            // enlarged.
            float fitZoom = Math.Min(
                PictureBoxImage.ClientSize.Width / (float)_originalImage.Width,
                PictureBoxImage.ClientSize.Height / (float)_originalImage.Height);

            _fitZoom = Math.Min(1f, fitZoom);   // the most the zoom buttons step back out to
            _zoomFactor = _fitZoom;
            PictureBoxImage.Invalidate();
        }

        // A handler must not let an exception escape onto the UI thread.
        private void ButtonTakePhotoWithCamera_Click(object sender, EventArgs e)
        {
            try
            {
                TakePhotoWithNetworkCamera();
            }
            catch (CameraException ex)
            {
                CameraMessages.Log("open the camera window", ex);
                OwnedDialog.ShowMessage(this, CameraMessages.FriendlyText(ex.Failure),
                    Strings.Get("NetworkCamera_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void TakePicture()
        {
            Image capturedImage = USBCameraDialog.ShowCaptureDialog(this);
            if (capturedImage != null)
            {
                _originalImage?.Dispose();
                // The form keeps its own copy and disposes the dialog's image, so only one owner
                // holds each image.
                _originalImage = new Bitmap(capturedImage);
                _imagePath = null;
                ResetView();
                _imageChanged = true;
                capturedImage.Dispose();
            }
        }

        private void ZoomImage(float zoomFactor)
        {
            if (_originalImage == null) return;

            // Calculate the point to zoom on, relative to the center of the picture box
            PointF zoomCenter = new PointF(
                (PictureBoxImage.ClientSize.Width / 2f - _offset.X) / _zoomFactor,
                (PictureBoxImage.ClientSize.Height / 2f - _offset.Y) / _zoomFactor);

            // Apply the zoom factor, limited to 800% and down to 25% or the whole-picture zoom
            _zoomFactor *= zoomFactor;
            // The lower limit is 0.25, or the fit zoom when that is smaller. A fit zoom of 0.1
            // therefore allows zooming out to 0.1, and the upper limit is 8.
            _zoomFactor = Math.Clamp(_zoomFactor, Math.Min(0.25f, _fitZoom), 8.0f);

            // Recalculate the offset to keep the zoom centered
            _offset.X = PictureBoxImage.ClientSize.Width / 2f - zoomCenter.X * _zoomFactor;
            _offset.Y = PictureBoxImage.ClientSize.Height / 2f - zoomCenter.Y * _zoomFactor;

            // Ensure the offset stays within bounds
            ClampOffset();

            PictureBoxImage.Invalidate(); // Force repaint
        }

        private void Pan(int deltaX, int deltaY)
        {
            if (_originalImage == null) return; // Ensure an image is loaded

            // The offset moves against the delta. Pan(10, 0) shifts the view 10 screen pixels
            // further right in the image, and dragging right does the same.
            _offset.X -= deltaX;
            _offset.Y -= deltaY;

            ClampOffset(); // Ensure the offset stays within bounds

            PictureBoxImage.Invalidate(); // Force repaint
        }

        private void ClampOffset()
        {
            if (_originalImage == null) return; // Ensure an image is loaded

            // The offset runs from -(scaled size - box size) to 0. Example: an 800-wide image at
            // zoom 1 in the 450 box allows X from -350 to 0. An image narrower than the box allows
            // only 0.
            float maxOffsetX = Math.Max(0, _originalImage.Width * _zoomFactor - PictureBoxImage.ClientSize.Width);
            float maxOffsetY = Math.Max(0, _originalImage.Height * _zoomFactor - PictureBoxImage.ClientSize.Height);

            _offset.X = Math.Clamp(_offset.X, -maxOffsetX, 0); // Clamp X
            _offset.Y = Math.Clamp(_offset.Y, -maxOffsetY, 0); // Clamp Y
        }

        private void PictureBoxImage_Paint(object sender, PaintEventArgs e)
        {
            if (_originalImage == null) return; // Ensure an image is loaded

            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

            var pictureBoxRect = PictureBoxImage.ClientRectangle;

            // If the image at the current zoom fits inside the box, draw it whole
            // and centred.
            float scaledWidth = _originalImage.Width * _zoomFactor;
            float scaledHeight = _originalImage.Height * _zoomFactor;
            if (scaledWidth <= pictureBoxRect.Width && scaledHeight <= pictureBoxRect.Height)
            {
                RectangleF whole = new RectangleF(
                    (pictureBoxRect.Width - scaledWidth) / 2f,
                    (pictureBoxRect.Height - scaledHeight) / 2f,
                    scaledWidth, scaledHeight);
                e.Graphics.DrawImage(_originalImage, whole);
                return;
            }

            // Otherwise work out the source rectangle (the part of the original image to show)
            float x = -_offset.X / _zoomFactor;  // Top-left X in the original image
            float y = -_offset.Y / _zoomFactor;  // Top-left Y in the original image
            float width = pictureBoxRect.Width / _zoomFactor;  // Width of visible portion
            float height = pictureBoxRect.Height / _zoomFactor; // Height of visible portion

            // Clamp to make sure we don't go out of the image bounds
            x = Math.Max(0, Math.Min(x, _originalImage.Width - width));
            y = Math.Max(0, Math.Min(y, _originalImage.Height - height));

            RectangleF sourceRect = new RectangleF(x, y, width, height);

            // Draw only the zoomed portion (Fill)
            e.Graphics.DrawImage(_originalImage, pictureBoxRect, sourceRect, GraphicsUnit.Pixel);
        }

        private void PictureBoxImage_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && _originalImage != null)
            {
                _isDragging = true;
                // _dragStart moves on every MouseMove, so each Pan call gets only the step since
                // the last event.
                _dragStart = e.Location;
                PictureBoxImage.Cursor = Cursors.SizeAll;
            }
        }

        private void PictureBoxImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging)
            {
                // Calculate distance moved from last drag point
                int deltaX = e.X - _dragStart.X;
                int deltaY = e.Y - _dragStart.Y;

                // Call Pan function with the delta values
                Pan(deltaX, deltaY);

                // Update the drag start position
                _dragStart = e.Location;
            }
        }

        private void PictureBoxImage_MouseUp(object sender, MouseEventArgs e)
        {
            // Any button release ends a drag.
            _isDragging = false;
            PictureBoxImage.Cursor = Cursors.Default;
        }

        private void TakePictureHelp()
        {
            using (var formTakePictureHelp = new FormTakePictureHelp())
            {
                OwnedDialog.Show(this, formTakePictureHelp);
            }
        }

        private async void ButtonImageFromFile_Click(object sender, EventArgs e)
        {
            await GetImageFromFile();
        }

        private void ButtonTakePicture_Click(object sender, EventArgs e)
        {
            TakePicture();
        }

        private void ButtonZoomIn_Click(object sender, EventArgs e)
        {
            ZoomImage(1.1f); // Zoom in by 10%
        }

        private void ButtonZoomOut_Click(object sender, EventArgs e)
        {
            ZoomImage(0.9f); // Zoom out by 10%
        }

        private void ButtonPanUp_Click(object sender, EventArgs e)
        {
            Pan(0, -10);
        }

        private void ButtonPanLeft_Click(object sender, EventArgs e)
        {
            Pan(-10, 0);
        }

        private void ButtonPanRight_Click(object sender, EventArgs e)
        {
            Pan(10, 0);
        }

        private void ButtonPanDown_Click(object sender, EventArgs e)
        {
            Pan(0, 10);
        }

        private void ButtonTakePictureHelp_Click(object sender, EventArgs e)
        {
            TakePictureHelp();
        }

        private void ButtonTakePictureClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ButtonClearForm_Click(object sender, EventArgs e)
        {
            ResetForm();
        }
    }
}
