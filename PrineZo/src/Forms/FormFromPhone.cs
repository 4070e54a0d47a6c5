using QRCoder;

using PrineZo.UI;

using System.Globalization;
using System.Runtime.InteropServices;

namespace PrineZo.Forms
{

    /// <summary>
    /// The two ways of reaching the same photo library as the computer. Pulled
    /// out of the form because deciding which branch a click followed is the part
    /// that could be written wrong, and it needs no window to be tested.
    /// </summary>
    public static class PhonePicture
    {
        /// <summary>
        /// Runs the whole question: which way should the phone reach us. Shows
        /// the choice, then whichever capture that names, and hands back the one
        /// picture - or null when nothing came, which the choice form allows for
        /// and which the caller then treats as "nothing was done".
        /// </summary>
        /// <remarks>
        /// Owned by the form that opened this one, every window shown here. This
        /// form is shown modally from a form that is the main window's child, so
        /// a dialog opened without an owner came up first and the main window
        /// beside it - it could still be clicked, behind a window that would not
        /// move to it. Owned means it always appears in front of its own window.
        /// </remarks>
        public static Image? Get(IWin32Window owner)
        {
            PhoneRoute route;
            using (var choice = new FormFromPhoneChoice())
            {
                if (OwnedDialog.ShowDialogInFront(owner, choice) != DialogResult.OK)
                    return null;
                route = choice.Route;
            }

            // Any route other than QrCode goes to the phone camera.
            return route == PhoneRoute.QrCode
                ? FromQrCode(owner) : FromPhoneCamera(owner);
        }

        private static Image? FromQrCode(IWin32Window owner)
        {
            using var photo = new FormPhonePhoto();
            return OwnedDialog.ShowDialogInFront(owner, photo) == DialogResult.OK ? photo.TakePhoto() : null;
        }

        private static Image? FromPhoneCamera(IWin32Window owner)
        {
            IReadOnlyList<CameraDeviceChoice> cameras;
            try
            {
                cameras = USBCameraDialog.ListCameras();
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogWarning("From Phone: the list of cameras could not be read.", exception);
                // A failure to list the cameras is treated like having none, so the person gets
                // the message instead of an error.
                cameras = Array.Empty<CameraDeviceChoice>();
            }

            // With no camera there is nothing to pick, so the picker is never shown.
            if (cameras.Count == 0)
            {
                OwnedDialog.ShowMessage(owner, Strings.Get("PhoneCamera_None"), Strings.Get("PhoneCamera_Title"),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }

            int chosen;
            using (var picker = new FormPhoneCameraPicker(cameras))
            {
                if (OwnedDialog.ShowDialogInFront(owner, picker) != DialogResult.OK) return null;
                chosen = picker.ChosenIndex;
            }

            return USBCameraDialog.ShowCaptureDialog(owner, chosen);
        }

        /// <summary>
        /// Builds the upright picture everything downstream expects, from the
        /// bytes a photo arrived as. Returns null when the bytes are not one.
        /// </summary>
        public static Bitmap? Upright(byte[] bytes)
        {
            // Null or empty bytes return null before any decoding is tried.
            if (bytes == null || bytes.Length == 0) return null;
            try
            {
                using var stream = new MemoryStream(bytes);
                using var decoded = Image.FromStream(stream);
                int orientation = MediaImagePrep.ReadOrientation(decoded);

                // A clone is kept anyway: the stream and the decoded image both
                // go away when this method returns, and the caller keeps this one
                // with no way of knowing where the bytes came from. The rotation
                // is baked into the copy.
                var photo = new Bitmap(decoded);
                RotateFlipType flip = MediaImagePrep.FlipForOrientation(orientation);
                // RotateFlip is skipped when the orientation needs no change, so an upright photo
                // is not processed again.
                if (flip != RotateFlipType.RotateNoneFlipNone) photo.RotateFlip(flip);
                return photo;
            }
            catch (Exception exception) when (exception is ArgumentException or ExternalException or OutOfMemoryException)
            {
                // Not a picture: a video, a file that could not be written out,
                // or bytes the imaging code cannot read. Named, and not shown.
                SimpleFileLogger.LogWarning("From Phone: the picture from the phone could not be opened.", exception);
                return null;
            }
        }
    }

    /// <summary>
    /// One camera of the computer as a person would choose it - its number in
    /// the camera library and its name. Holds no device, so it can be listed,
    /// sorted and tested without a camera being turned on to find out what is there.
    /// </summary>
    public sealed record CameraDeviceChoice(int Index, string Name, bool LooksLikePhone);

    // ================================================================
    //  The home page: one question, three answers
    // ================================================================

    internal sealed class FormFromPhoneChoice : Form
    {
        public PhoneRoute Route { get; private set; }

        public FormFromPhoneChoice()
        {
            PhoneForms.Frame(this, Strings.Get("FromPhone_Choice_Title"), new Size(640, 420));

            var lead = PhoneForms.Lead(Strings.Get("FromPhone_Choice_Lead"), new Rectangle(24, 84, 592, 56));

            var scanQr = PhoneForms.Pill("ButtonScanQrCode", Strings.Get("FromPhone_ButtonScanQr_Text"),
                new Rectangle(24, 148, 592, 64), primary: true, "FromPhone_ButtonScanQr_ToolTip");

            var scanQrNote = PhoneForms.Lead(Strings.Get("FromPhone_ScanQr_Note"), new Rectangle(24, 214, 592, 28));
            scanQrNote.Font = new Font("Segoe UI", 11F);

            var bluetooth = PhoneForms.Pill("ButtonBluetoothCamera", Strings.Get("FromPhone_ButtonBluetooth_Text"),
                new Rectangle(24, 252, 592, 56), primary: false, "FromPhone_ButtonBluetooth_ToolTip");

            var bar = PhoneForms.Bar(this);
            var cancel = PhoneForms.Pill("ButtonCancel", Strings.Get("Common_Cancel"),
                new Rectangle(464, 12, 160, 48), primary: false, "FromPhone_ButtonCancel_ToolTip");
            // Clicking Cancel, or pressing Esc through CancelButton, closes the dialog with Cancel
            // and Route left unread.
            cancel.DialogResult = DialogResult.Cancel;
            bar.Controls.Add(cancel);

            scanQr.Click += (_, _) => Choose(PhoneRoute.QrCode);
            bluetooth.Click += (_, _) => Choose(PhoneRoute.PhoneCamera);

            Controls.AddRange(new Control[] { lead, scanQr, scanQrNote, bluetooth });
            CancelButton = cancel;
            // Enter picks the QR-code route, the same as clicking it.
            AcceptButton = scanQr;
            ActiveControl = scanQr;

            PhoneForms.Finish(this);
        }

        private void Choose(PhoneRoute route)
        {
            Route = route;
            // DialogResult is set before Close, so the caller reads OK and then Route.
            DialogResult = DialogResult.OK;
            Close();
        }
    }

    // ================================================================
    //  Take picture from QR-code
    // ================================================================

    internal sealed class FormPhonePhoto : Form
    {
        private readonly PictureBox _qr = new PictureBox();
        private readonly Label _status = new Label();
        private readonly ProgressBar _progress = new ProgressBar();

        private MediaPhoneListener? _listener;
        private Bitmap? _photo;

        // Nobody came to the address by the time this runs out, so the page is
        // reported and taken down rather than left answering a phone that is not
        // coming. Long, because the person is still finding their photos.
        private readonly System.Windows.Forms.Timer _notOpened = new() { Interval = (int)TimeSpan.FromMinutes(5).TotalMilliseconds };
        private bool _pageOpened;

        // The relayed session (see PhotoRelayClient): a code made on the church
        // website rather than an address on this network.
        private PhotoRelaySession? _relay;
        private readonly System.Windows.Forms.Timer _relayPoll = new() { Interval = (int)PhotoRelayRules.PollEvery.TotalMilliseconds };
        private readonly CancellationTokenSource _life = new();
        private bool _relayBusy;
        private DateTime _relayUntil;

        private Label? _note;

        public FormPhonePhoto()
        {
            PhoneForms.Frame(this, Strings.Get("PhonePhoto_Title"), new Size(840, 560));

            _qr.Name = "PictureBoxPhoneQr";
            _qr.Location = new Point(24, 88);
            _qr.Size = new Size(300, 300);
            _qr.SizeMode = PictureBoxSizeMode.Zoom;
            _qr.BackColor = Color.White;
            LorleVelToolTips.Set(_qr, "PhonePhoto_QrCode_ToolTip");

            _status.Name = "LabelPhoneStatus";
            _status.Location = new Point(344, 88);
            _status.Size = new Size(472, 206);
            _status.Font = new Font("Segoe UI", 12F);
            _status.ForeColor = RockTheme.Label;
            _status.Text = Strings.Get("PhonePhoto_Starting");
            _status.UseMnemonic = false;
            LorleVelToolTips.Set(_status, "PhonePhoto_Status_ToolTip");

            _progress.Name = "ProgressPhonePhoto";
            _progress.Location = new Point(344, 300);
            _progress.Size = new Size(472, 22);
            LorleVelToolTips.Set(_progress, "PhonePhoto_Progress_ToolTip");

            var note = PhoneForms.Lead(Strings.Get("PhonePhoto_Note"), new Rectangle(24, 400, 792, 76));
            note.Font = new Font("Segoe UI", 12F);
            _note = note;

            var bar = PhoneForms.Bar(this);
            var close = PhoneForms.Pill("ButtonClose", Strings.Get("TakePicture_ButtonTakePictureClose_Text"),
                new Rectangle(664, 12, 160, 48), primary: false, "PhonePhoto_ButtonClose_ToolTip");
            close.DialogResult = DialogResult.Cancel;
            bar.Controls.Add(close);

            Controls.AddRange(new Control[] { _qr, _status, _progress, note });
            CancelButton = close;

            PhoneForms.Finish(this);

            // Shown once the window is there; starting the page sooner raced the
            // window being created and a photo could arrive before anything could
            // show it.
            Load += async (_, _) => await StartAsync();
            // Closing by any path, whether Close, a photo arriving or Cancel, ends the relay
            // session and the page on this network.
            FormClosed += (_, _) => EndRelayAndPage();

            _relayPoll.Tick += async (_, _) => await PollRelayAsync();
            _notOpened.Tick += (_, _) => ShowNotReached();
        }

        /// <summary>The photo the phone sent, or null when this window was closed without one.</summary>
        public Image? TakePhoto()
        {
            Image? photo = _photo;
            // After this call, Dispose no longer frees the Bitmap. Calling TakePhoto a second time
            // returns null.
            _photo = null;   // ownership of the Bitmap passes to the caller
            return photo;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only a photo that was never taken is disposed here. A photo already handed out
                // is the caller's to free.
                _photo?.Dispose();
                _qr.Image?.Dispose();
                _listener?.Dispose();
                _notOpened.Dispose();
                _relayPoll.Dispose();
                _life.Dispose();
            }
            base.Dispose(disposing);
        }

        // Tries the church website's route (see PhotoRelayClient) for a short
        // while; if that cannot be reached, the page on this network is used
        // instead.
        private async Task StartAsync()
        {
            PhotoRelaySession? made = null;
            try
            {
                // Linked to _life, so closing the window cancels the request early as well as the
                // eight-second limit does.
                using var quick = CancellationTokenSource.CreateLinkedTokenSource(_life.Token);
                // A short limit keeps the person from waiting long on a blank window when the
                // website cannot be reached. After it, the page on this network takes over.
                quick.CancelAfter(TimeSpan.FromSeconds(8));
                made = await PhotoRelayClient.CreateAsync(quick.Token);
            }
            catch (Exception exception) when (exception is OperationCanceledException or HttpRequestException or ObjectDisposedException)
            {
                SimpleFileLogger.LogWarning("From Phone: the church website photo session could not be made; using the Wi-Fi page.", exception);
            }

            // The window can be closed during the wait of up to eight seconds. A session made in
            // that time is cancelled here, because nothing else will ever poll it or end it.
            if (IsDisposed)
            {
                if (made != null) PhotoRelayClient.CancelAsync(made);
                return;
            }

            if (made == null)
            {
                SimpleFileLogger.LogWarning("From Phone: the church website photo relay is not available; using the Wi-Fi page.", null);
                StartPage();
                return;
            }

            _relay = made;
            // The deadline is kept on this computer, in UTC, so a change of clock time zone does
            // not lengthen or shorten it.
            _relayUntil = DateTime.UtcNow + PhotoRelayRules.Lifetime;
            _status.Text = Strings.Get("PhotoRelay_ScanLead");
            if (_note != null) _note.Text = Strings.Get("PhotoRelay_Note");
            ShowQr(made.QrUrl);
            _relayPoll.Start();
        }

        private async Task PollRelayAsync()
        {
            PhotoRelaySession? session = _relay;
            // The timer keeps ticking while a poll is awaited. _relayBusy stops a second poll from
            // starting before the first returns, and a null _relay means the session has already
            // ended or was never made.
            if (session == null || _relayBusy || IsDisposed) return;

            // The lifetime is checked here, so an expired session stops polling even if the
            // website never reports Expired.
            if (DateTime.UtcNow >= _relayUntil)
            {
                _relayPoll.Stop();
                _status.ForeColor = RockTheme.Danger;
                _status.Text = Strings.Get("PhotoRelay_Expired");
                return;
            }

            _relayBusy = true;
            try
            {
                (PhotoRelayState state, byte[]? bytes) = await PhotoRelayClient.PollAsync(session, _life.Token);
                if (IsDisposed) return;

                switch (state)
                {
                    case PhotoRelayState.Opened:
                        _status.Text = Strings.Get("PhotoRelay_Opened");
                        break;

                    case PhotoRelayState.Expired:
                        _relayPoll.Stop();
                        // Clearing _relay makes any tick already queued return at once, and
                        // EndRelayAndPage then has nothing to cancel.
                        _relay = null;
                        _status.ForeColor = RockTheme.Danger;
                        _status.Text = Strings.Get("PhotoRelay_Expired");
                        break;

                    case PhotoRelayState.Ready:
                        _relayPoll.Stop();
                        _relay = null;
                        // Ready with no bytes counts as a failure of this session. Polling stays
                        // stopped either way.
                        if (bytes == null)
                        {
                            _status.ForeColor = RockTheme.Danger;
                            _status.Text = Strings.Get("PhotoRelay_Failed");
                            break;
                        }
                        ReceiveBytes(bytes);
                        break;
                }
            }
            catch (ObjectDisposedException)
            {
                // Closed between the check and this - nothing to tell anyone.
            }
            catch (OperationCanceledException)
            {
                // Closed while the poll was awaited, or the request timed out - the next tick tries again.
            }
            catch (HttpRequestException exception)
            {
                // The website could not be reached this time; the next tick tries again.
                SimpleFileLogger.LogWarning("From Phone: the church website photo session could not be polled.", exception);
            }
            finally
            {
                // Reset in finally, so a failed or cancelled poll does not block every later tick.
                _relayBusy = false;
            }
        }

        private void EndRelayAndPage()
        {
            _relayPoll.Stop();
            // Cancels any create or poll still in flight before the session is cancelled.
            _life.Cancel();
            PhotoRelaySession? session = _relay;
            _relay = null;
            // Not awaited. The window is closing and waits for nothing from the website.
            if (session != null) PhotoRelayClient.CancelAsync(session);   // fire-and-forget
            _listener?.Dispose();
        }

        private void StartPage()
        {
            string storageFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PrineZo", "PhonePhoto");

            // The port may already be taken - another window of this set, or some
            // other program.
            try
            {
                // A false result and a null listener are both treated as not started.
                if (!MediaPhoneListener.TryStart(storageFolder, out MediaPhoneListener? listener, out string error, openBrowser: true)
                    || listener == null)
                {
                    SimpleFileLogger.LogWarning("From Phone: the phone page did not start. " + error, null);
                    _status.Text = Strings.Get("PhonePhoto_NotStarted");
                    return;
                }

                _listener = listener;
                _listener.FileAccepted += OnFile;
                _listener.UploadProgress += OnProgress;
                _listener.PageOpened += OnPageOpened;

                // The address is shown only once the listener is running, so the code never points
                // at a page that is not answering.
                ShowAddress(listener.PageUrl);

                // Nothing is logged by the host while the address is up, so a
                // church laptop parked on a hotel network has no trace of why
                // nothing came. This notices and says so.
                _notOpened.Start();
            }
            catch (System.Net.Sockets.SocketException exception)
            {
                SimpleFileLogger.LogWarning("From Phone: the phone page did not start.", exception);
                _status.Text = Strings.Get("PhonePhoto_NotStarted");
            }
            catch (IOException exception)
            {
                SimpleFileLogger.LogWarning("From Phone: the phone page did not start.", exception);
                _status.Text = Strings.Get("PhonePhoto_NotStarted");
            }
            catch (UnauthorizedAccessException exception)
            {
                SimpleFileLogger.LogWarning("From Phone: the phone page did not start.", exception);
                _status.Text = Strings.Get("PhonePhoto_NotStarted");
            }
            catch (InvalidOperationException exception)
            {
                SimpleFileLogger.LogWarning("From Phone: the phone page did not start.", exception);
                _status.Text = Strings.Get("PhonePhoto_NotStarted");
            }
        }

        private void ShowAddress(string pageUrl)
        {
            // The resource string takes the page address as its one placeholder. The network lines
            // follow after a blank line.
            _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("PhonePhoto_ScanLead"), pageUrl)
                           + "\r\n\r\n" + NetworkLines();
            ShowQr(pageUrl);
        }

        private void ShowQr(string pageUrl)
        {
            // Frees the previous code before it is replaced, in case the website code is ever
            // followed by another.
            _qr.Image?.Dispose();

            using var generator = new QRCodeGenerator();
            using QRCodeData data = generator.CreateQrCode(pageUrl, QRCodeGenerator.ECCLevel.Q);
            using var code = new PngByteQRCode(data);
            // Six pixels per module. The picture box zooms the image to fit its 300 by 300 area.
            using var stream = new MemoryStream(code.GetGraphic(6));
            using Image image = Image.FromStream(stream);
            // The decoded image is disposed when this method returns, so the
            // picture box gets a copy it can keep.
            _qr.Image = new Bitmap(image);
        }

        private string NetworkLines()
        {
            string network = _listener?.NetworkHint ?? string.Empty;
            // With no network hint, the line naming this computer's network is left out and only
            // the same-Wi-Fi line remains.
            string networkLine = network.Length == 0
                ? string.Empty
                : string.Format(CultureInfo.CurrentCulture, Strings.Get("PhonePhoto_ThisComputerNetwork"), network) + " ";

            return networkLine + Strings.Get("PhonePhoto_SameWifi");
        }

        private void OnPageOpened()
        {
            _pageOpened = true;

            // Fires on the listener's worker thread.
            if (IsDisposed || !IsHandleCreated) return;
            BeginInvoke(new Action(() => _notOpened.Stop()));
        }

        private void ShowNotReached()
        {
            _notOpened.Stop();
            // A phone that opened the page, a photo already received, or a page that never started
            // all mean there is nothing to warn about.
            if (_pageOpened || _photo != null || _listener == null) return;

            SimpleFileLogger.LogWarning("From Phone: no phone opened " + _listener.PageUrl + " within 5 minutes. The phone may be on another network, or the network is Public, or the firewall blocks the port.", null);
            _status.ForeColor = RockTheme.Danger;
            _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("PhonePhoto_NotReached"), _listener.NetworkHint);
        }

        private void OnProgress(MediaPhoneProgress progress)
        {
            if (IsDisposed || !IsHandleCreated) return;
            BeginInvoke(new Action(() =>
            {
                // When no total is known (zero or less), the percentage cannot be computed, so the
                // bar spins instead of being divided by zero.
                if (progress.Total > 0)
                {
                    // The percentage is capped at 100, so a count that runs past Total cannot push
                    // the bar out of range. For example, Received 512 of Total 2048 gives 25.
                    int percent = (int)Math.Min(100, (progress.Received * 100) / progress.Total);
                    _progress.Style = ProgressBarStyle.Continuous;
                    _progress.Value = percent;
                    _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("PhonePhoto_Receiving"), percent);
                }
                else
                {
                    _progress.Style = ProgressBarStyle.Marquee;
                }
            }));
        }

        private void OnFile(MediaPhoneFile file)
        {
            if (IsDisposed || !IsHandleCreated) return;
            BeginInvoke(new Action(() => Receive(file)));
        }

        private void Receive(MediaPhoneFile file)
        {
            // The first photo wins and later uploads are dropped. An upload that carries a video
            // path is ignored, because only a still picture is wanted.
            if (_photo != null || file.VideoPath.Length > 0) return;   // a photo only
            ReceiveBytes(file.ImageBytes);
        }

        // Shared by both routes: the page on this network and the church
        // website's session deliver the same thing - a JPEG or PNG as bytes.
        private void ReceiveBytes(byte[] bytes)
        {
            // Both routes end here, so this guard also keeps a second arrival from replacing or
            // leaking the first Bitmap.
            if (_photo != null) return;

            Bitmap? photo = PhonePicture.Upright(bytes);
            if (photo == null)
            {
                _status.Text = Strings.Get("PhonePhoto_CannotRead");
                return;
            }

            _photo = photo;
            DialogResult = DialogResult.OK;
            Close();
        }
    }

    // ================================================================
    //  The computer's cameras, for the phone camera connected as a webcam
    // ================================================================

    internal sealed class FormPhoneCameraPicker : Form
    {
        /// <summary>
        /// Stays -1 unless Use succeeds, and the caller reads it only after OK.
        /// </summary>
        public int ChosenIndex { get; private set; } = -1;

        private readonly IReadOnlyList<CameraDeviceChoice> _cameras;
        private readonly ListBox _list = new ListBox();

        public FormPhoneCameraPicker(IReadOnlyList<CameraDeviceChoice> cameras)
        {
            // Phones first: a computer with three webcams is common, and the
            // phone is the one this exists for. The numbers stay the camera
            // library's, which is what the capture form needs.
            _cameras = cameras.OrderByDescending(c => c.LooksLikePhone).ToList();

            PhoneForms.Frame(this, Strings.Get("PhoneCamera_Title"), new Size(640, 500));

            bool anyPhone = _cameras.Any(c => c.LooksLikePhone);
            Label lead = PhoneForms.Lead(Strings.Get(anyPhone ? "PhoneCamera_Lead" : "PhoneCamera_NoPhoneLead"),
                new Rectangle(24, 84, 592, 120));

            _list.Name = "ListBoxPhoneCameras";
            _list.Location = new Point(24, 212);
            _list.Size = new Size(592, 180);
            _list.Font = new Font("Segoe UI", 14F);
            _list.IntegralHeight = false;
            foreach (CameraDeviceChoice camera in _cameras)
                _list.Items.Add(camera.LooksLikePhone
                    ? string.Format(CultureInfo.CurrentCulture, Strings.Get("PhoneCamera_PhoneItem"), camera.Name) : camera.Name);
            // The first item is selected, so Enter or Use works without a click. After sorting,
            // that item is a phone whenever there is one.
            if (_list.Items.Count > 0) _list.SelectedIndex = 0;
            LorleVelToolTips.Set(_list, "PhoneCamera_List_ToolTip");

            RockBottomBar bar = PhoneForms.Bar(this);
            RockPillButton use = PhoneForms.Pill("ButtonUseCamera", Strings.Get("PhoneCamera_ButtonUse_Text"),
                new Rectangle(232, 12, 220, 48), primary: true, "PhoneCamera_ButtonUse_ToolTip");
            RockPillButton cancel = PhoneForms.Pill("ButtonCancel", Strings.Get("Common_Cancel"),
                new Rectangle(464, 12, 160, 48), primary: false, "PhoneCamera_ButtonCancel_ToolTip");
            cancel.DialogResult = DialogResult.Cancel;

            use.Click += (_, _) => Use();
            _list.DoubleClick += (_, _) => Use();
            bar.Controls.Add(use);
            bar.Controls.Add(cancel);

            Controls.AddRange(new Control[] { lead, _list });
            AcceptButton = use;
            CancelButton = cancel;
            ActiveControl = _list;

            PhoneForms.Finish(this);
        }

        private void Use()
        {
            int selected = _list.SelectedIndex;
            // With nothing selected, SelectedIndex is -1. Clicking Use then does nothing and the
            // window stays open.
            if (selected < 0 || selected >= _cameras.Count) return;
            // The camera library's number is stored, not the list position, because sorting has
            // changed the positions.
            ChosenIndex = _cameras[selected].Index;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
