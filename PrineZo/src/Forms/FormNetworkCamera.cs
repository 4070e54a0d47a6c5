/*
 * A dialog that shows a live camera preview and returns one still image: from the camera, from a
 * file, or none when the person clears the picture. Once the window is shown, a polling loop
 * fetches a preview snapshot every half second. Take Photo pauses that loop by setting the framing
 * token source, then either grabs a full snapshot or runs an auto-framing session whose progress
 * updates the preview and the prompt. Each image path ends in Finish, which stores the image and
 * closes with OK, and the caller takes ownership through TakeCapturedImage. Closing cancels both
 * loops and disposes the camera and any image not taken.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.Camera;

namespace PrineZo.Forms
{
    /// <summary>
    /// Takes a photo with the network camera saved in App Settings: a live preview, then Take
    /// Photo frames the person (or household) with the camera's motors and keeps the best shot.
    /// Without a face finder on this computer the photo is the camera's full picture as it is.
    /// </summary>
    public partial class FormNetworkCamera : Form
    {
        private readonly CameraPhotoContext _context;
        private readonly ICameraController _camera;
        /// <summary>
        /// Cancelled when the form closes; the preview loop watches it, and so does any framing run
        /// through its linked source.
        /// </summary>
        private readonly CancellationTokenSource _closing = new CancellationTokenSource();
        /// <summary>
        /// Non-null only while a Take Photo run is in progress; the preview loop skips fetching
        /// while it is set, and the click handler uses it to refuse a second run.
        /// </summary>
        private CancellationTokenSource? _framing;
        /// <summary>
        /// Owned by the form until TakeCapturedImage hands it out; OnFormClosed disposes it if it
        /// is still held.
        /// </summary>
        private Image? _captured;
        /// <summary>
        /// Set when a camera failure is judged not worth retrying; it ends the preview loop for
        /// good and keeps Take Photo disabled.
        /// </summary>
        private bool _previewStopped;

        /// <exception cref="CameraException">No camera is set up, or its kind is not supported.</exception>
        public FormNetworkCamera(CameraPhotoContext context)
        {
            // A null context falls back to the child context. The camera is built from stored
            // settings before the controls exist, so an unusable setup throws before any window is
            // made.
            _context = context ?? CameraPhotoContext.Child();
            _camera = CameraControllerFactory.Create(CameraSettingsStore.Load());
            InitializeComponent();
            Text = Strings.Get("NetworkCamera_Form_Text");
        }

        /// <summary>Shows From File, for a picture already on this computer.</summary>
        public bool AllowFromFile
        {
            get => ButtonFromFile.Visible;
            set => ButtonFromFile.Visible = value;
        }

        /// <summary>True when the person chose to clear the picture rather than take one.</summary>
        public bool PictureCleared { get; private set; }

        /// <summary>The photo taken, handed to the caller (who disposes it); null when there is none.</summary>
        public Image? TakeCapturedImage()
        {
            var image = _captured;
            // Clearing the field passes ownership to the caller, so OnFormClosed will not dispose
            // the returned image.
            _captured = null;
            return image;
        }

        /// <summary>
        /// This is async void because it overrides an event hook. The loop's awaits resume on the
        /// UI thread, which is why the loop can set controls directly.
        /// </summary>
        protected override async void OnShown(EventArgs e)
        {
            base.OnShown(e);
            await PreviewLoopAsync(_closing.Token);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Cancellation comes first, so pending snapshot and framing awaits are told to stop
            // before the camera they use is disposed.
            _closing.Cancel();
            _framing?.Cancel();
            base.OnFormClosed(e);
            _camera.Dispose();
            // Passing null disposes whatever image is still in the preview box.
            SetPreview(null);
            _captured?.Dispose();
        }

        /// <summary>Shows the camera's picture about twice a second until framing starts or the window closes.</summary>
        private async Task PreviewLoopAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested && !_previewStopped)
            {
                // While a framing run is using the camera, the loop only waits, so the preview
                // resumes on its own once the run clears _framing.
                if (_framing == null)
                {
                    try
                    {
                        var jpeg = await _camera.GetSnapshotAsync(CameraSnapshotSize.Preview, token);
                        SetPreview(CameraImaging.DecodeJpeg(jpeg));
                        // A good frame clears any earlier error text.
                        LabelStatus.Text = "";
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                    catch (CameraException ex)
                    {
                        CameraMessages.Log("Preview", ex);
                        LabelStatus.Text = CameraMessages.FriendlyText(ex.Failure);
                        // Any other failure leaves its message up and is retried after the delay;
                        // only failures that CameraMessages marks as final end the loop.
                        if (CameraMessages.StopsRetrying(ex.Failure))
                        {
                            _previewStopped = true;
                            ButtonTakePhoto.Enabled = false;
                            return;
                        }
                    }
                }

                try
                {
                    // The 500 ms wait gives at most about two preview frames a second, and it is
                    // cancellable, so closing ends it at once.
                    await Task.Delay(500, token);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }

        private async void ButtonTakePhoto_Click(object sender, EventArgs e)
        {
            if (_framing != null)
            {
                return;
            }

            // The run's source is linked to the closing source, so closing the window cancels the
            // run too.
            _framing = CancellationTokenSource.CreateLinkedTokenSource(_closing.Token);
            ButtonTakePhoto.Enabled = false;
            try
            {
                var detector = await FaceDetectorFactory.GetAsync();
                if (detector == null)
                {
                    // No face finder here: the camera's full picture as it is framed now.
                    var jpeg = await _camera.GetSnapshotAsync(CameraSnapshotSize.Full, _framing.Token);
                    Finish(CameraImaging.DecodeJpeg(jpeg));
                    return;
                }

                var session = new AutoFrameSession(_camera, detector, new GdiFrameDecoder(), new SystemCameraClock(),
                    new AutoFrameOptions { Context = _context });
                // A Progress created here posts each report to the UI thread, so the handler can
                // set the preview and status label directly.
                var progress = new Progress<AutoFrameProgress>(step =>
                {
                    if (step.PreviewJpeg != null)
                    {
                        SetPreview(CameraImaging.DecodeJpeg(step.PreviewJpeg));
                    }

                    // The prompt depends on the stage and the number of faces found; a stage with
                    // no prompt blanks the label.
                    var prompt = FramingPrompts.ForStage(step.Stage, step.Faces.Count);
                    LabelStatus.Text = prompt.HasValue ? Strings.Get(FramingPrompts.Key(prompt.Value)) : "";
                });
                var result = await session.RunAsync(progress, _framing.Token);
                if (result.Outcome == AutoFrameOutcome.Captured && result.PhotoJpeg != null)
                {
                    // The full decoded photo is disposed when this block ends, and Finish keeps
                    // only what Crop returns. A failed decode passes null, which Finish reports as
                    // a bad answer.
                    using var photo = CameraImaging.DecodeJpeg(result.PhotoJpeg);
                    Finish(photo == null ? null : CameraImaging.Crop(photo, result.Crop));
                    return;
                }

                // Any other outcome, or Captured without a photo, leaves the window open with a
                // hint. NoFace gets its own wording, and every other case asks the person to face
                // the camera.
                LabelStatus.Text = result.Outcome == AutoFrameOutcome.NoFace
                    ? Strings.Get("NetworkCamera_Say_NoFace")
                    : Strings.Get("NetworkCamera_Say_FaceCamera");
            }
            catch (OperationCanceledException)
            {
            }
            catch (CameraException ex)
            {
                CameraMessages.Log("Take photo", ex);
                LabelStatus.Text = CameraMessages.FriendlyText(ex.Failure);
            }
            finally
            {
                // Clearing _framing lets the preview loop poll again and lets a later click start
                // a new run.
                _framing?.Dispose();
                _framing = null;
                // Finish may already have closed and disposed the form, so the button is touched
                // only while the form still exists.
                if (!IsDisposed)
                {
                    ButtonTakePhoto.Enabled = !_previewStopped;
                }
            }
        }

        private void ButtonFromFile_Click(object sender, EventArgs e)
        {
            using var dialog = new OpenFileDialog { Filter = "Pictures|*.jpg;*.jpeg;*.png;*.bmp;*.gif" };
            if (dialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            try
            {
                // A copy, so the file is not held open.
                using var file = Image.FromFile(dialog.FileName);
                Finish(new Bitmap(file));
            }
            catch (Exception ex) when (ex is IOException or OutOfMemoryException or ArgumentException)
            {
                // GDI+ reports an unreadable or unsupported picture as OutOfMemoryException, so
                // that is caught alongside the I/O and argument errors; the message is shown and
                // the window stays open.
                LabelStatus.Text = ex.Message;
            }
        }

        private void ButtonClearPicture_Click(object sender, EventArgs e)
        {
            // This closes with OK but no image; callers tell it apart from a photo by
            // PictureCleared.
            PictureCleared = true;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void Finish(Image? photo)
        {
            // A null photo means decoding or cropping failed, and the window stays open for
            // another try.
            if (photo == null)
            {
                LabelStatus.Text = CameraMessages.FriendlyText(CameraFailure.BadAnswer);
                return;
            }

            // A second image replaces the first, so the first is disposed here.
            _captured?.Dispose();
            _captured = photo;
            LabelStatus.Text = Strings.Get("NetworkCamera_Say_PhotoTaken");
            DialogResult = DialogResult.OK;
            Close();
        }

        private void SetPreview(Image? image)
        {
            // The old image is disposed only after the box points at the new one, so the control
            // never paints a disposed image.
            var old = PictureBoxPreview.Image;
            PictureBoxPreview.Image = image;
            old?.Dispose();
        }
    }
}
