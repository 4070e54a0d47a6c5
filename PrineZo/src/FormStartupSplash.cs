/*
 * Shows a borderless, non-activating, topmost splash window of 520 by 280 pixels with a logo
 * control, a thin shimmer bar, a status line and a version line, centred on a given monitor. The
 * constructor builds the children, sets the status text from a translation key and centres the
 * window. When the window is shown it restarts a stopwatch and, if the system allows animation,
 * starts a 16 ms timer. Each tick passes the elapsed milliseconds to the logo and the bar, which
 * repaint from that value. Closing goes through RequestClose, and a close asked for before the
 * handle existed is carried out from OnShown.
 */
using FormsTimer = System.Windows.Forms.Timer;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Graphics = System.Drawing.Graphics;
using Image = System.Drawing.Image;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

namespace PrineZo {
    /// <summary>
    /// The LorleVel startup splash: a borderless, topmost window centred on the given monitor.
    /// </summary>
    internal sealed class FormStartupSplash : Form, LorleVelAppIcon.ISeparateUiThread {
        /// <summary>
        /// The embedded white logo.
        /// </summary>
        private const string LogoResource = "PrineZo.Resources.LorleVelFullLogoWhite.png";

        /// <summary>
        /// The monitor rectangle, kept so the window can be centred both in the constructor and
        /// again in OnShown.
        /// </summary>
        private readonly Rectangle _monitor;
        private readonly SplashMark _mark;
        private readonly SplashBar _bar;
        private readonly Label _status;
        private readonly Label _version;
        /// <summary>
        /// Ticks only when _animate is true; each tick runs Advance.
        /// </summary>
        private readonly FormsTimer _motion;
        private readonly bool _animate;
        /// <summary>
        /// Restarted in OnShown, so elapsed time counts from the first showing rather than from
        /// construction.
        /// </summary>
        private readonly Stopwatch _clock = new Stopwatch();

        /// <summary>
        /// The last non-blank key, kept so UseLanguage can re-read the same message in a new
        /// culture; after the constructor it is never null or blank.
        /// </summary>
        private string _statusKey;

        // The thread that created the form.
        private readonly int _uiThreadId = Environment.CurrentManagedThreadId;

        /// <summary>
        /// The id captured by the field initialiser, that is, the thread that ran this constructor.
        /// </summary>
        int LorleVelAppIcon.ISeparateUiThread.CreatorThreadId { get { return this._uiThreadId; } }

        public FormStartupSplash(Rectangle monitor, string statusKey) {
            this._monitor = monitor;
            // A null or blank key falls back to "Splash_Starting".
            this._statusKey = string.IsNullOrWhiteSpace(statusKey) ? "Splash_Starting" : statusKey;
            this._animate = StartupSplashMotion.WindowsAllowsAnimation();

            // No title bar, icon, or system buttons.
            this.FormBorderStyle = FormBorderStyle.None;
            // Manual placement, so the Bounds set from StartupSplashLayout.CenterOn are kept.
            this.StartPosition = FormStartPosition.Manual;
            this.ShowInTaskbar = false;
            this.ControlBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.TopMost = true;
            this.BackColor = PrineZo.UI.RockTheme.Header;
            this.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.Font = new Font("Segoe UI", 12.0f);
            this.ClientSize = new Size(520, 280);

            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.DoubleBuffered = true;
            this.Text = "LorleVel";
            this.AccessibleName = "LorleVel";
            // The logo fills the top band: 40 + 440 leaves a 40 px margin on each side of the 520
            // px window, and it ends at y 136.
            _mark = new SplashMark(LoadLogo(), this._animate) {
                Size = new Size(440, 108),
                Location = new Point(40, 28)
            };
            // The bar sits 20 px below the logo band and shares its width and margins.
            _bar = new SplashBar(this._animate) {
                Location = new Point(40, 156),
                Size = new Size(440, 4)
            };
            // The status label spans 24 to 496, centred in the window, between the bar and the
            // version line.
            _status = new Label {
                ForeColor = PrineZo.UI.RockTheme.HeaderText,
                BackColor = PrineZo.UI.RockTheme.Header,
                Font = new Font("Segoe UI", 12.0f),
                TextAlign = ContentAlignment.MiddleCenter,
                AutoSize = false,
                Location = new Point(24, 172),
                Size = new Size(472, 52)
            };
            _version = new Label {
                ForeColor = PrineZo.UI.RockTheme.LightPill,
                BackColor = PrineZo.UI.RockTheme.Header,
                Font = new Font("Segoe UI", 9.0f),
                TextAlign = ContentAlignment.BottomCenter,
                AutoSize = false,
                Location = new Point(24, 232),
                Size = new Size(472, 32),
                Text = FormStartupSplash.ReadVersion()
            };
            // A 16 ms interval gives about 60 ticks a second.
            _motion = new FormsTimer { Interval = 16 };
            _motion.Tick += (_, _) => this.Advance();

            this.Controls.Add(this._mark);
            this.Controls.Add(this._bar);
            this.Controls.Add(this._status);
            this.Controls.Add(this._version);

            // Needs _status to exist, so it runs after the labels are built.
            this.SetStatus(this._statusKey);
            // Centred with the outer Size, which for a borderless form matches the 520 by 280
            // client area.
            this.Bounds = StartupSplashLayout.CenterOn(this._monitor, this.Size);

            LorleVelAppIcon.ApplyOnOwningThread(this);
        }

        /// <summary>
        /// Together with WS_EX_NOACTIVATE this keeps the splash from taking focus from other
        /// windows when it appears.
        /// </summary>
        protected override bool ShowWithoutActivation { get { return true; } }

        protected override CreateParams CreateParams {
            get {
                CreateParams parameters = base.CreateParams;
                // WS_EX_TOOLWINDOW keeps the window out of the Alt+Tab list, and WS_EX_COMPOSITED
                // paints it and its children double-buffered, which stops the animated controls
                // from flickering.
                parameters.ExStyle |= 0x00000080; // WS_EX_TOOLWINDOW
                parameters.ExStyle |= 0x08000000; // WS_EX_NOACTIVATE
                parameters.ExStyle |= 0x02000000; // WS_EX_COMPOSITED
                return parameters;
            }
        }

        /// <summary>Sets the status line from a translation key.</summary>
        public void SetStatus(string key) {
            // A blank key keeps the previous one, so SetStatus(null) only refreshes the text.
            if (!string.IsNullOrWhiteSpace(key)) {
                this._statusKey = key;
            }

            _status.Text = Strings.Get(this._statusKey);
        }

        /// <summary>
        /// Switches the thread's cultures and re-reads the status line in the new language.
        /// </summary>
        public void UseLanguage(CultureInfo ui, CultureInfo culture) {
            // A null argument leaves that culture unchanged.
            if (ui != null) {
                Thread.CurrentThread.CurrentUICulture = ui;
                CultureInfo.CurrentUICulture = ui;
            }

            if (culture != null) {
                Thread.CurrentThread.CurrentCulture = culture;
                CultureInfo.CurrentCulture = culture;
            }

            // Re-reads the remembered key so the text follows the culture just set.
            this.SetStatus(this._statusKey);
            KoreanUiFont.Apply(this);
        }

        /// <summary>
        /// Closes the splash once its handle exists.
        /// </summary>
        public void RequestClose() {
            // Before the handle exists there is nothing to close here; OnShown checks
            // StartupSplash.CloseWasRequested and calls this method again.
            if (this.IsDisposed || !this.IsHandleCreated) {
                return;
            }

            // Let the main window come to the front before this one leaves the screen.
            this.TopMost = false;
            // The second check runs after TopMost changes, in case the form has been disposed by
            // then.
            if (!this.IsDisposed) {
                this.Close();
            }

            // Under Mono the sign-in's ShowDialog disables every open form, this one too, and a
            // disabled form ignores Close; ending this thread's message loop takes it down.
            if (!this.IsDisposed) {
                // Only reached when Close has not disposed the form.
                Application.ExitThread();
            }
        }

        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            // Centres again using the size the window has now that it is shown.
            this.Bounds = StartupSplashLayout.CenterOn(this._monitor, this.Size);
            // Elapsed time starts at zero on the first showing.
            this._clock.Restart();
            if (this._animate) {
                this._motion.Start();
            }

            // The main UI may already have asked for the close before the handle existed.
            if (StartupSplash.CloseWasRequested && this.IsHandleCreated && !this.IsDisposed) {
                // Posted rather than called directly, so the close runs after OnShown has
                // returned; the lambda checks disposal and handle again because the form may have
                // changed state by the time it runs.
                this.BeginInvoke(new Action(() => {
                    if (!this.IsDisposed && this.IsHandleCreated) {
                        this.RequestClose();
                    }
                }));
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                // The timer is stopped before it is disposed so no further Advance tick arrives;
                // Advance also returns early once the form is disposed.
                _motion.Stop();
                _motion.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// One motion tick, on the UI timer. Without animation the timer stays stopped.
        /// </summary>
        private void Advance() {
            if (this.IsDisposed) {
                return;
            }

            // Clamped to the int range, about 24 days.
            int elapsed = this._clock.ElapsedMilliseconds >= int.MaxValue
                ? int.MaxValue
                : (int)this._clock.ElapsedMilliseconds;

            // For example, 1.5 s after showing, both controls receive 1500 and repaint from that
            // value.
            _mark.SetElapsed(elapsed, this._animate);
            _bar.SetElapsed(elapsed);
        }

        /// <summary>
        /// Tries the application version first, then the assembly version, and returns an empty
        /// string if both fail; every failure is logged as a warning.
        /// </summary>
        private static string ReadVersion() {
            try {
                return BuildInfo.Abbreviate(FeedbackReport.AppVersion());
            } catch (Exception ex) {
                SimpleFileLogger.WriteWarning("The startup splash could not read the version.", ex);
                try {
                    // A missing assembly version becomes an empty string before it is abbreviated.
                    string assembly = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty;
                    return BuildInfo.Abbreviate(assembly);
                } catch (Exception other) {
                    // The splash can go on without a version line.
                    SimpleFileLogger.WriteWarning("The startup splash could not read the assembly version.", other);
                    return string.Empty;
                }
            }
        }

        /// <summary>The white logo, loaded from the embedded resource.</summary>
        private static Image LoadLogo() {
            try {
                // GetManifestResourceStream returns null when no resource has this name, which is
                // handled just below.
                using (Stream stream = typeof(FormStartupSplash).Assembly.GetManifestResourceStream(FormStartupSplash.LogoResource)) {
                    if (stream == null) {
                        SimpleFileLogger.WriteWarning("The LorleVel logo for the startup splash was not in the program.", null);
                        return null;
                    }

                    // The decoded image is disposed by the using block once it has been copied
                    // into a new Bitmap.
                    using (Image decoded = Image.FromStream(stream)) {
                        // A copy, so the stream can be closed.
                        return new Bitmap(decoded);
                    }
                }
            } catch (Exception ex) {
                // Without the logo, the splash shows the word LorleVel™ in its place.
                SimpleFileLogger.WriteWarning("The LorleVel logo for the startup splash could not be loaded.", ex);
                // A null logo makes SplashMark paint the word instead.
                return null;
            }
        }

        /// <summary>
        /// The centrepiece: the white logo, drawn from precomputed layers when animated, or the
        /// word LorleVel™ when the logo is missing.
        /// </summary>
        private sealed class SplashMark : Control {
            /// <summary>
            /// Owned by this control and disposed with it.
            /// </summary>
            private Image _image;
            /// <summary>
            /// Stays null when animation is off or the logo is missing, and DrawFrame receives it
            /// either way.
            /// </summary>
            private StartupSplashLogo.Layers _layers;
            private int _elapsed;
            private bool _animate;

            public SplashMark(Image image, bool animate) {
                this._image = image;
                this._animate = animate;
                if (animate) {
                    // Layers are only built when the image is a Bitmap, which LoadLogo always
                    // returns when it succeeds.
                    if (image is Bitmap bitmap) {
                        // The layers are precomputed, so the timer tick only copies them.
                        this._layers = StartupSplashLogo.Separate(bitmap);
                    }
                }

                // The control paints everything itself in OnPaint, double-buffered, with no
                // separate background erase.
                this.SetStyle(ControlStyles.UserPaint
                    | ControlStyles.AllPaintingInWmPaint
                    | ControlStyles.OptimizedDoubleBuffer, true);
                this.TabStop = false;
                this.BackColor = PrineZo.UI.RockTheme.Header;
                this.AccessibleName = "LorleVel";

                // The bold font is only needed when the word is drawn in place of the logo.
                if (image == null) {
                    // The font for the word drawn in place of the logo.
                    this.Font = new Font("Segoe UI", 22.0f, FontStyle.Bold);
                }
            }

            /// <summary>
            /// Only stores the values and invalidates; the drawing happens in the next OnPaint.
            /// </summary>
            public void SetElapsed(int elapsedMs, bool animate) {
                this._elapsed = elapsedMs;
                this._animate = animate;
                this.Invalidate();
            }

            protected override void OnPaint(PaintEventArgs e) {
                Graphics g = e.Graphics;
                g.Clear(PrineZo.UI.RockTheme.Header);
                // The fade is used only on the word path; the image path passes the elapsed time
                // to DrawFrame instead.
                float fade = StartupSplashMotion.Fade(this._elapsed, this._animate);

                if (this._image == null) {
                    this.PaintWord(g, fade);
                    return;
                }

                Rectangle target = SplashMark.Zoom(this._image.Size, this.ClientRectangle);
                StartupSplashLogo.DrawFrame(g, this._image, this._layers, target, this._elapsed, this._animate);
            }

            protected override void Dispose(bool disposing) {
                if (disposing) {
                    // Fields are set to null after disposal, so a second Dispose call does
                    // nothing.
                    this._layers?.Dispose();
                    this._layers = null;
                    this._image?.Dispose();
                    this._image = null;
                }

                base.Dispose(disposing);
            }

            private void PaintWord(Graphics g, float fade) {
                // A zero or negative fade draws nothing, which leaves only the cleared background.
                if (fade <= 0.0f) {
                    return;
                }

                // For example, fade 0.5 gives 127.5, which truncates to 127; the clamp keeps fades
                // above 1 at 255.
                int alpha = (int)Math.Clamp(fade * 255.0f, 0.0f, 255.0f);
                using (var brush = new SolidBrush(Color.FromArgb(alpha, PrineZo.UI.RockTheme.HeaderText)))
                using (var format = new StringFormat {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                }) {
                    g.DrawString("LorleVel™", this.Font, brush, this.ClientRectangle, format);
                }
            }

            /// <summary>The area the image is drawn into: as large as fits, centred, keeping its aspect ratio.</summary>
            private static Rectangle Zoom(Size image, Rectangle box) {
                // For an empty image or box, the whole box is returned unchanged.
                if (image.Width <= 0 || image.Height <= 0 || box.Width <= 0 || box.Height <= 0) {
                    return box;
                }

                // For example, a 400 by 200 image in a 440 by 108 box gives ratios 1.1 and 0.54,
                // so 0.54 is used: the image becomes 216 by 108 and sits at x offset (440 - 216) /
                // 2 = 112.
                float ratio = Math.Min((float)box.Width / image.Width, (float)box.Height / image.Height);
                int width = Math.Max(1, (int)(image.Width * ratio));
                int height = Math.Max(1, (int)(image.Height * ratio));
                return new Rectangle(box.X + ((box.Width - width) / 2), box.Y + ((box.Height - height) / 2), width, height);
            }
        }

        /// <summary>The thin bar under the logo, with a pale band of light passing across it.</summary>
        private sealed class SplashBar : Control {
            private readonly bool _animate;
            private int _elapsed;

            public SplashBar(bool animate) {
                this._animate = animate;
                this.SetStyle(ControlStyles.UserPaint
                    | ControlStyles.AllPaintingInWmPaint
                    | ControlStyles.OptimizedDoubleBuffer, true);
                this.TabStop = false;
                // Matches the 4 px height the form gives the bar.
                this.Height = 4;
            }

            public void SetElapsed(int elapsedMs) {
                this._elapsed = elapsedMs;
                this.Invalidate();
            }

            protected override void OnPaint(PaintEventArgs e) {
                Graphics g = e.Graphics;
                g.Clear(PrineZo.UI.RockTheme.Pill);

                int width = this.Width;
                int height = this.Height;
                if (width <= 0 || height <= 0) {
                    return;
                }

                using (var bed = new SolidBrush(PrineZo.UI.RockTheme.Primary)) {
                    g.FillRectangle(bed, 0, 0, width, height);
                }

                // A band about a third of the bar's width, with soft edges.
                int band = Math.Max(36, width / 3);
                // ShimmerLeft returns int.MinValue when no band should be drawn. Band width is a
                // third of the bar with a 36 px minimum: a 440 px bar gets 146 px, a 90 px bar
                // gets 36.
                int left = StartupSplashMotion.ShimmerLeft(this._elapsed, width, band, this._animate);
                if (left == int.MinValue || band <= 0) {
                    return;
                }

                // The band may extend past either end of the bar, and drawing is clipped to the
                // control.
                var area = new Rectangle(left, 0, band, height);
                if (area.Width <= 0 || area.Height <= 0) {
                    return;
                }

                // The colours given to the constructor are replaced by the blend, which runs from
                // transparent at the edges to a translucent pale colour (alpha 180) at the centre.
                using (var glint = new LinearGradientBrush(area, Color.Transparent, Color.Transparent, LinearGradientMode.Horizontal)) {
                    glint.InterpolationColors = new ColorBlend {
                        Colors = new[] { Color.Transparent, Color.FromArgb(180, PrineZo.UI.RockTheme.LightPill), Color.Transparent },
                        Positions = new[] { 0.0f, 0.5f, 1.0f }
                    };
                    g.FillRectangle(glint, area);
                }
            }
        }
    }
}
