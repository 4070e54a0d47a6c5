/*
 * Opens a DirectShow video capture device, shows a live preview and returns one still frame as an
 * image. The constructor chooses the device (an explicit index, or an automatic pick that prefers
 * USB cameras), builds the graph in SetupCamera and starts it at once. Frames run from the capture
 * filter through a sample grabber, whose callback copies each RGB24 frame into lastFrame under
 * frameLock. The preview is either an overlay video window inside the picture box or, without
 * hardware, a timer that repaints clones of lastFrame. The snapshot button clones lastFrame into
 * CapturedImage and closes the dialog with OK. Camera failures go through NoteCameraLoss, which
 * may drop the graph, and closing the form runs Cleanup to stop and release the graph and the last
 * frame.
 */
using DirectShowLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms
{
    /// <summary>
    /// Holds the DirectShow graph for the life of the dialog; the graph fields are set in
    /// SetupCamera and cleared by either Cleanup or DropDeadGraph.
    /// </summary>
    public class USBCameraDialog : Form
    {
        /// <summary>
        /// mediaControl, basicVideo and videoWindow are casts of this same graph object, so they
        /// stop being usable once it is released.
        /// </summary>
        private IFilterGraph2 filterGraph;
        private ICaptureGraphBuilder2 captureGraph;
        private IMediaControl mediaControl;
        private IVideoWindow videoWindow;
        private IBasicVideo basicVideo;
        /// <summary>
        /// Delivers frames to SampleGrabberCB.BufferCB and also buffers samples inside the grabber.
        /// </summary>
        private ISampleGrabber sampleGrabber;
        // Frame size the sample grabber negotiated, read once the stream is rendered.
        private int grabberWidth;
        private int grabberHeight;
        /// <summary>
        /// Newest frame, replaced by the grabber callback off the UI thread; every read or replace
        /// holds frameLock, and readers take a clone because the next callback disposes this
        /// bitmap.
        /// </summary>
        private Bitmap lastFrame;
        /// <summary>
        /// Created only in software-preview mode; its ticks redraw the picture box from lastFrame.
        /// </summary>
        private System.Windows.Forms.Timer _softwarePreview;
        /// <summary>
        /// Guards lastFrame between the callback thread and the UI thread; it is also passed as the
        /// sender when the constructor starts capture, which StartButton_Click ignores.
        /// </summary>
        private object frameLock = new object();
        /// <summary>
        /// Set by DropDeadGraph so that a second reported loss does nothing.
        /// </summary>
        private bool _graphReleased;
        private IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private PictureBox pictureBox;
        private RockPillButton startButton;
        private RockPillButton stopButton;
        private RockPillButton snapshotButton;
        private RockPillButton okButton;
        private RockPillButton cancelButton;

        /// <summary>
        /// A clone of lastFrame made by the snapshot, separate from the bitmap Cleanup disposes;
        /// stays null when no snapshot was taken.
        /// </summary>
        public Image CapturedImage { get; private set; }

        /// <summary>
        /// -1 selects the automatic camera choice.
        /// </summary>
        public USBCameraDialog() : this(-1) { }

        // Which camera to open: -1 means "auto" (see ChooseCaptureDevice),
        // anything else is an index into the captureDevices table.
        private readonly int _deviceIndex = -1;

        /// <summary>
        /// The controls are built first because SetupCamera uses pictureBox.Handle and may disable
        /// startButton; in the designer it returns before any hardware is touched.
        /// </summary>
        public USBCameraDialog(int deviceIndex)
        {
            _deviceIndex = deviceIndex;
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;

            SetupCamera();
            System.Threading.Thread.Sleep(50);
            // mediaControl is still null when no camera was found, when setup threw before the
            // graph existed, or when a recorded loss dropped the graph, so capture starts only
            // with a built graph.
            if (mediaControl != null)
                StartButton_Click(frameLock, new EventArgs());
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            FocusCameraWhenReady();
        }

        /// <summary>
        /// Gives focus to the first focusable button in the order start, snapshot, stop, cancel;
        /// once capture is running start is disabled, so focus normally lands on snapshot.
        /// </summary>
        private void FocusCameraWhenReady()
        {
            if (startButton.CanFocus)
                startButton.Focus();
            else if (snapshotButton.CanFocus)
                snapshotButton.Focus();
            else if (stopButton.CanFocus)
                stopButton.Focus();
            else if (cancelButton.CanFocus)
                cancelButton.Focus();
        }

        /// <summary>
        /// Builds capture -&gt; grabber -&gt; renderer and attaches the preview. Any exception is
        /// reported to NoteCameraLoss and shown, leaving whatever fields were already set.
        /// </summary>
        private void SetupCamera()
        {
            try
            {
                // List available capture devices
                DsDevice[] captureDevices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);

                // An explicit index is used only when it is inside the device array; an
                // out-of-range index, such as 3 with two cameras, falls back to the automatic
                // choice instead of failing.
                DsDevice captureDevice =
                    _deviceIndex >= 0 && captureDevices != null && _deviceIndex < captureDevices.Length
                        ? captureDevices[_deviceIndex]
                        : ChooseCaptureDevice(captureDevices);

                if (captureDevice == null)
                {
                    // With no camera no graph is built, so nothing can be started.
                    OwnedDialog.ShowMessage("No video capture devices found!");
                    startButton.Enabled = false;
                    return;
                }

                // Create the filter graph and capture graph builder
                filterGraph = (IFilterGraph2)new FilterGraph();
                captureGraph = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();

                // Obtain the media control interface from the filter graph
                mediaControl = (IMediaControl)filterGraph;

                // Initialize the capture graph builder
                captureGraph.SetFiltergraph((IGraphBuilder)filterGraph);

                IBaseFilter captureFilter;
                // Create the capture filter from the selected device's moniker
                filterGraph.AddSourceFilterForMoniker(captureDevice.Mon, null, captureDevice.Name, out captureFilter);

                // Create and add the sample grabber filter
                sampleGrabber = (ISampleGrabber)new SampleGrabber();
                // The media type is set before RenderStream connects the grabber so the pins
                // negotiate 24-bit RGB, the layout BufferCB assumes.
                ConfigureSampleGrabber(sampleGrabber);
                filterGraph.AddFilter((IBaseFilter)sampleGrabber, "SampleGrabber");

                // Decide the renderer once and keep it consistent: a Null Renderer when not using hardware,
                // otherwise the overlay Video Renderer. The same flag gates the PictureBox drawing below, so we
                // never ask for an overlay or build a renderer that we don't intend to show.
                bool useSoftwarePreview = !GraphicsDeviceSession.Current.UseHardware;

                IBaseFilter renderer;
                if (useSoftwarePreview)
                    renderer = (IBaseFilter)new NullRenderer();
                else
                    renderer = (IBaseFilter)new VideoRenderer();

                filterGraph.AddFilter(renderer, useSoftwarePreview ? "Null Renderer" : "Video Renderer");

                // Render the stream: capture -> sample grabber -> [overlay renderer | null renderer]
                captureGraph.RenderStream(PinCategory.Preview, MediaType.Video, captureFilter, (IBaseFilter)sampleGrabber, renderer);
                // The graph holds its own references to these filters.
                Marshal.ReleaseComObject(captureFilter);
                Marshal.ReleaseComObject(renderer);
                // Read after RenderStream because the connected media type exists only once the
                // pins are connected; if it fails both sizes stay 0 and BufferCB asks basicVideo
                // instead.
                GetGrabberVideoSize(sampleGrabber, out grabberWidth, out grabberHeight);

                // Needed in both modes: BufferCB copies nothing while basicVideo is null.
                basicVideo = (IBasicVideo)filterGraph;
                if (!useSoftwarePreview)
                {
                    videoWindow = (IVideoWindow)filterGraph;
                    // The overlay becomes a child window of the picture box, positioned in its
                    // client coordinates and sized to fill it.
                    videoWindow.put_Owner(pictureBox.Handle);
                    videoWindow.put_WindowStyle(WindowStyle.Child | WindowStyle.ClipChildren);
                    videoWindow.SetWindowPosition(0, 0, pictureBox.Width, pictureBox.Height);
                }
                else
                {
                    // No overlay: pull the frames the sample grabber already captured and draw them ourselves.
                    _softwarePreview = new System.Windows.Forms.Timer { Interval = 200 };
                    _softwarePreview.Tick += (_, _) => PaintGrabbedFrame();
                    _softwarePreview.Start();
                }
            }
            catch (Exception ex)
            {
                // The loss is recorded first, which may drop the graph, and the message follows.
                NoteCameraLoss(ex);
                OwnedDialog.ShowMessage("Error setting up camera: " + ex.Message);
            }
        }

        // Camera choice: prefer a USB camera, then any other camera. A Bluetooth or phone camera is a fallback
        // only, taken when no other camera is present.
        private static DsDevice ChooseCaptureDevice(DsDevice[] captureDevices)
        {
            // A null result makes SetupCamera report that no device was found.
            if (captureDevices == null || captureDevices.Length == 0)
                return null;

            DsDevice usb = null, other = null, bluetooth = null;
            foreach (DsDevice candidate in captureDevices)
            {
                if (candidate == null)
                    continue;

                if (IsUsbCamera(candidate))
                {
                    usb ??= candidate;
                }
                else if (IsBluetoothCamera(candidate))
                {
                    bluetooth ??= candidate;    // last resort
                }
                else
                {
                    other ??= candidate;
                }
            }

            return usb ?? other ?? bluetooth;
        }

        // True when the device's name or path mentions USB.
        private static bool IsUsbCamera(DsDevice device)
        {
            return DeviceIdentity(device).Contains("usb", StringComparison.OrdinalIgnoreCase);
        }

        // True when the device's name or path points to a Bluetooth or phone camera.
        private static bool IsBluetoothCamera(DsDevice device)
        {
            string identity = DeviceIdentity(device);
            // Matching is a case-insensitive substring test over name and path together.
            return identity.Contains("bluetooth", StringComparison.OrdinalIgnoreCase)
                || identity.Contains("bth", StringComparison.OrdinalIgnoreCase)
                || identity.Contains("phone", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Joins name and device path with a space; if reading the path throws it falls back to the
        /// name alone, and a null device gives an empty string, so callers never call Contains on
        /// null.
        /// </summary>
        private static string DeviceIdentity(DsDevice device)
        {
            if (device == null)
                return string.Empty;

            try
            {
                return (device.Name ?? string.Empty) + " " + (device.DevicePath ?? string.Empty);
            }
            catch (Exception)
            {
                return device.Name ?? string.Empty;
            }
        }

        private void ConfigureSampleGrabber(ISampleGrabber sampleGrabber)
        {
            AMMediaType amMediaType = new AMMediaType
            {
                majorType = MediaType.Video,
                subType = MediaSubType.RGB24, // Use 24-bit RGB format
                formatType = FormatType.VideoInfo
            };
            sampleGrabber.SetMediaType(amMediaType);

            // Set the callback to receive sample data (using BufferCB mode)
            sampleGrabber.SetCallback(new SampleGrabberCB(this), 1); // 1 indicates BufferCB callback mode

            // Configure the sample grabber
            sampleGrabber.SetOneShot(false);
            sampleGrabber.SetBufferSamples(true);
        }

        /// <summary>
        /// Also called from the constructor to start capture at once. On success only stop and
        /// snapshot are enabled; on failure the button states stay as they were.
        /// </summary>
        private void StartButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Start the filter graph (video streaming)
                mediaControl.Run();
                startButton.Enabled = false;
                stopButton.Enabled = true;
                snapshotButton.Enabled = true;
            }
            catch (Exception ex)
            {
                NoteCameraLoss(ex);
                OwnedDialog.ShowMessage("Error starting capture: " + ex.Message);
            }
        }

        /// <summary>
        /// Mirrors StartButton_Click: on success only start is enabled again.
        /// </summary>
        private void StopButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Stop the filter graph
                mediaControl.Stop();
                startButton.Enabled = true;
                stopButton.Enabled = false;
                snapshotButton.Enabled = false;
            }
            catch (Exception ex)
            {
                NoteCameraLoss(ex);
                OwnedDialog.ShowMessage("Error stopping capture: " + ex.Message);
            }
        }

        /// <summary>
        /// frameLock is held for the whole sequence so the callback cannot replace or dispose
        /// lastFrame between the two clones. Two separate clones let the picture box and the caller
        /// each dispose their own image. Nothing happens before the first frame has arrived.
        /// </summary>
        private void SnapshotButton_Click(object sender, EventArgs e)
        {
            // Grab the last captured frame
            lock (frameLock)
            {
                if (lastFrame != null)
                {
                    pictureBox.Image = (Image)lastFrame.Clone();
                    CapturedImage = (Image)lastFrame.Clone();
                    mediaControl.Pause();
                    startButton.Enabled = true;
                    stopButton.Enabled = false;
                    snapshotButton.Enabled = false;
                    okButton.Enabled = true;
                    System.Threading.Thread.Sleep(50);
                    // okButton carries DialogResult.OK, so this click ends the modal dialog with
                    // OK.
                    okButton.PerformClick();
                }
            }
        }

        /// <summary>
        /// Runs on every close path, whether OK, Cancel or the window's close box.
        /// </summary>
        private void CameraDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            Cleanup();
        }

        /// <summary>
        /// The timer stops first so no tick reads frames during teardown. A failing Stop is passed
        /// to NoteCameraLoss, but the releases below still run; after DropDeadGraph the fields are
        /// already null and nothing is released here.
        /// </summary>
        private void Cleanup()
        {
            if (_softwarePreview != null)
            {
                _softwarePreview.Stop();
                _softwarePreview.Dispose();
                _softwarePreview = null;
            }

            try
            {
                // Stop the filter graph if it is running
                if (mediaControl != null)
                {
                    mediaControl.Stop();
                    // Hide the overlay window, if there was one
                    if (videoWindow != null)
                    {
                        videoWindow.put_Visible(OABool.False);
                        videoWindow.put_Owner(IntPtr.Zero);
                    }
                }
            }
            catch (Exception ex)
            {
                NoteCameraLoss(ex);
            }

            // Release the graph objects so the camera device is freed now
            if (sampleGrabber != null)
                Marshal.ReleaseComObject(sampleGrabber);
            if (captureGraph != null)
                Marshal.ReleaseComObject(captureGraph);
            if (filterGraph != null)
                Marshal.ReleaseComObject(filterGraph);
            // The interface fields are cleared too because they are the same graph object that was
            // just released.
            mediaControl = null;
            videoWindow = null;
            basicVideo = null;
            sampleGrabber = null;
            captureGraph = null;
            filterGraph = null;

            // Dispose of any captured frame
            lock (frameLock)
            {
                lastFrame?.Dispose();
                lastFrame = null;
            }
        }

        // Reads the frame size from the sample grabber's connected media type.
        private static bool GetGrabberVideoSize(ISampleGrabber grabber, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (grabber == null)
                return false;

            AMMediaType mt = new AMMediaType();
            try
            {
                if (grabber.GetConnectedMediaType(mt) < 0 || mt.formatType != FormatType.VideoInfo || mt.formatPtr == IntPtr.Zero)
                    return false;
                VideoInfoHeader vih = (VideoInfoHeader)Marshal.PtrToStructure(mt.formatPtr, typeof(VideoInfoHeader));
                width = vih.BmiHeader.Width;
                height = Math.Abs(vih.BmiHeader.Height);
                return width > 0 && height > 0;
            }
            finally
            {
                // Frees the format block on every path, including the early return.
                DsUtils.FreeAMMediaType(mt);
            }
        }

        // Software preview: the SampleGrabberCB has already captured each frame into lastFrame - draw it.
        private void PaintGrabbedFrame()
        {
            Bitmap sourceFrame;
            lock (frameLock)
            {
                sourceFrame = lastFrame != null ? (Bitmap)lastFrame.Clone() : null;
            }

            // Nothing to draw before the first frame; the clone is disposed if the picture box is
            // gone so it does not leak.
            if (sourceFrame == null || pictureBox.IsDisposed)
            {
                sourceFrame?.Dispose();
                return;
            }

            // Hand the clone to the PictureBox, then free the previous one - never while it is still on screen.
            Image previous = pictureBox.Image;
            pictureBox.Image = sourceFrame;
            // The old image is disposed only after the new one is shown, and never when it is
            // lastFrame itself, which the callback still owns.
            if (!ReferenceEquals(previous, lastFrame))
                previous?.Dispose();
        }

        // A recoverable graphics exception: report it to the shared session, drop the dead graph if the session
        // asks for it, and tell the operator if the session asks for that.
        private void NoteCameraLoss(Exception ex)
        {
            if (!GraphicsDeviceSession.IsRecoverable(ex))
                return;

            GraphicsRecovery recovery = GraphicsDeviceSession.Current.Report(ex, "USB camera", "preview");
            if (recovery.Recreate)
                DropDeadGraph();

            if (recovery.TellOperator)
                GraphicsRecoveryNotice.Show();
        }

        // The filter graph lost its device. Release it once, and never touch it again - these objects are dead COM
        // pointers, and calling into them again is just a second, noisier failure.
        private void DropDeadGraph()
        {
            if (_graphReleased)
                return;

            _graphReleased = true;

            if (_softwarePreview != null)
            {
                _softwarePreview.Stop();
                _softwarePreview.Dispose();
                _softwarePreview = null;
            }

            mediaControl = null;
            videoWindow = null;
            basicVideo = null;
            sampleGrabber = null;
            captureGraph = null;
            filterGraph = null;
        }

        // Shows the camera dialog and returns the captured image, or null if it was cancelled.
        public static Image ShowCaptureDialog(IWin32Window owner)
        {
            return ShowCaptureDialog(owner, -1);
        }

        /// <summary>
        /// The dialog is disposed after CapturedImage is read; that image is a clone that Cleanup
        /// does not dispose, so the caller owns it.
        /// </summary>
        public static Image ShowCaptureDialog(IWin32Window owner, int deviceIndex)
        {
            using (USBCameraDialog dlg = new USBCameraDialog(deviceIndex))
            {
                return OwnedDialog.ShowDialogInFront(owner, dlg) == DialogResult.OK ? dlg.CapturedImage : null;
            }
        }

        // The cameras DirectShow sees right now, in index order - a Bluetooth one flagged so the operator can
        // recognise it. Empty when there is no camera at all.
        public static IReadOnlyList<CameraDeviceChoice> ListCameras()
        {
            List<CameraDeviceChoice> choices = new List<CameraDeviceChoice>();
            DsDevice[] captureDevices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);

            if (captureDevices == null)
                return choices;

            for (int i = 0; i < captureDevices.Length; i++)
            {
                DsDevice candidate = captureDevices[i];
                if (candidate != null)
                    choices.Add(new CameraDeviceChoice(i, candidate.Name ?? string.Empty, IsBluetoothCamera(candidate) && !IsUsbCamera(candidate)));
            }

            return choices;
        }

        /// <summary>
        /// Disposes only the designer components; the graph is released by Cleanup when the form
        /// closes, not here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) { components.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Stop, snapshot and OK start disabled; OK carries DialogResult.OK and
        /// Cancel carries DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            pictureBox = new PictureBox();
            startButton = new RockPillButton();
            stopButton = new RockPillButton();
            snapshotButton = new RockPillButton();
            okButton = new RockPillButton();
            cancelButton = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox).BeginInit();
            SuspendLayout();
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(800, 64);
            //
            // LabelBrand
            //
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.Text = Strings.UsbCamera_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(530, 36);
            LabelPageTitle.Text = Strings.UsbCamera_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // pictureBox
            //
            pictureBox.BorderStyle = BorderStyle.FixedSingle;
            pictureBox.Location = new Point(16, 16);
            pictureBox.Name = "pictureBox";
            pictureBox.Size = new Size(768, 460);
            pictureBox.TabIndex = 0;
            pictureBox.TabStop = false;
            //
            // startButton
            //
            startButton.CenterText = true;
            startButton.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            startButton.ForeColor = RockTheme.Header;
            startButton.IsLight = true;
            startButton.Location = new Point(16, 492);
            startButton.Name = "startButton";
            startButton.Size = new Size(120, 48);
            startButton.TabIndex = 1;
            startButton.Text = Strings.UsbCamera_startButton_Text;
            startButton.Click += StartButton_Click;
            //
            // stopButton
            //
            stopButton.CenterText = true;
            stopButton.Enabled = false;
            stopButton.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            stopButton.ForeColor = RockTheme.Header;
            stopButton.IsLight = true;
            stopButton.Location = new Point(188, 492);
            stopButton.Name = "stopButton";
            stopButton.Size = new Size(120, 48);
            stopButton.TabIndex = 2;
            stopButton.Text = Strings.UsbCamera_stopButton_Text;
            stopButton.Click += StopButton_Click;
            //
            // snapshotButton
            //
            snapshotButton.CenterText = true;
            snapshotButton.Enabled = false;
            snapshotButton.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            snapshotButton.ForeColor = System.Drawing.Color.White;
            snapshotButton.IsPrimary = true;
            snapshotButton.Location = new Point(360, 492);
            snapshotButton.Name = "snapshotButton";
            snapshotButton.Size = new Size(160, 48);
            snapshotButton.TabIndex = 3;
            snapshotButton.Text = Strings.UsbCamera_snapshotButton_Text;
            snapshotButton.Click += SnapshotButton_Click;
            //
            // okButton
            //
            okButton.CenterText = true;
            okButton.DialogResult = DialogResult.OK;
            okButton.Enabled = false;
            okButton.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            okButton.ForeColor = System.Drawing.Color.White;
            okButton.IsPrimary = true;
            okButton.Location = new Point(532, 492);
            okButton.Name = "okButton";
            okButton.Size = new Size(120, 48);
            okButton.TabIndex = 4;
            okButton.Text = Strings.UsbCamera_okButton_Text;
            //
            // cancelButton
            //
            cancelButton.CenterText = true;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            cancelButton.ForeColor = RockTheme.Header;
            cancelButton.IsLight = true;
            cancelButton.Location = new Point(664, 492);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(120, 48);
            cancelButton.TabIndex = 5;
            cancelButton.Text = Strings.UsbCamera_cancelButton_Text;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(pictureBox);
            PanelBody.Controls.Add(startButton);
            PanelBody.Controls.Add(stopButton);
            PanelBody.Controls.Add(snapshotButton);
            PanelBody.Controls.Add(okButton);
            PanelBody.Controls.Add(cancelButton);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(800, 586);
            //
            // USBCameraDialog
            //
            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = cancelButton;
            ClientSize = new Size(800, 650);
            Controls.Add(PanelBody);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "USBCameraDialog";
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.UsbCamera_Form_Text;
            TopMost = true;
            FormClosing += CameraDialog_FormClosing;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pictureBox).EndInit();
            ResumeLayout(false);
        }
        /// <summary>
        /// Registered by ConfigureSampleGrabber in buffer mode, so only BufferCB receives frames.
        /// </summary>
        private class SampleGrabberCB : ISampleGrabberCB
        {
            private USBCameraDialog parent;

            public SampleGrabberCB(USBCameraDialog parent)
            {
                this.parent = parent;
            }

            // Implement SampleCB as required by ISampleGrabberCB
            public int SampleCB(double SampleTime, IMediaSample pSample)
            {
                // Unused in buffer mode; 0 reports success.
                return 0;
            }

            // Implement BufferCB as required by ISampleGrabberCB
            public unsafe int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen)
            {
                // Retrieve the current video format to get width and height
                if (parent.basicVideo != null)
                {
                    // The size the grabber negotiated; the graph is asked only when it gave none.
                    int width = parent.grabberWidth, height = parent.grabberHeight;
                    // Falls back to the graph's video size only when the grabber gave none.
                    if (width <= 0 || height <= 0)
                        parent.basicVideo.GetVideoSize(out width, out height);

                    // Calculate stride (row size in bytes, aligned to 4-byte boundary)
                    int stride = width * 3;
                    // Rounds the source row up to a multiple of 4 bytes: width 641 gives 1923,
                    // rounded to 1924; width 640 stays 1920.
                    stride = (stride + 3) & ~3;

                    // Create a new Bitmap from the captured frame
                    lock (parent.frameLock)
                    {
                        // Disposing here is why readers never keep this reference and work on
                        // clones instead.
                        parent.lastFrame?.Dispose();

                        parent.lastFrame = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                        BitmapData bmpData = parent.lastFrame.LockBits(
                            new Rectangle(0, 0, width, height),
                            ImageLockMode.WriteOnly,
                            PixelFormat.Format24bppRgb);

                        // Each row is staged through a managed buffer of exactly width*3 bytes,
                        // skipping source padding; the destination offset uses the bitmap's own
                        // stride.
                        byte[] rowBuffer = new byte[width * 3];
                        IntPtr currentSource = pBuffer;

                        for (int y = 0; y < height; y++)
                        {
                            Marshal.Copy(currentSource, rowBuffer, 0, width * 3);
                            Marshal.Copy(rowBuffer, 0, (IntPtr)((byte*)bmpData.Scan0 + (height - 1 - y) * bmpData.Stride), width * 3);
                            currentSource = IntPtr.Add(currentSource, stride);
                        }

                        parent.lastFrame.UnlockBits(bmpData);
                    }
                }
                // Returns 0 even when no frame was copied, so a missing basicVideo just drops the
                // frame.
                return 0;
            }
        }
    }
}
