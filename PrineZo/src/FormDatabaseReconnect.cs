using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using MySqlConnector;
using PrineZo.UI;

namespace PrineZo
{
    /*
     * The modal that replaces "Could not connect to database." while the
     * church's database is unreachable.
     *
     * It owns no session state: the caller's connection string already selects
     * the right database (the portal's, or which church's), and the pool for it
     * is cleared before the first probe.
     *
     * Every probe result is written as a DatabaseUnreachable line. That record
     * of what happened, and when, is the whole point of the feature.
     */
    public sealed class FormDatabaseReconnect : Form
    {
        private readonly string _prepared;

        private readonly Label _message;
        private readonly ProgressBar _progress;
        private readonly System.Windows.Forms.Timer _timer;

        private int _attempt;        // probes dispatched; the first one is number 1
        private int _failures;       // probes that did not answer; drives the back-off
        private bool _probing;
        private bool _patient;       // past AutoRetryFor: keep trying, but say so
        private bool _closed;

        private readonly DateTime _startedUtc = DateTime.UtcNow;

        /// <summary>
        /// Bumped on close. The value itself carries no meaning; only equality with a captured copy
        /// matters.
        /// </summary>
        private int _generation = 1;
        /// <summary>
        /// Replaced on every failed probe before it is read for a countdown.
        /// </summary>
        private TimeSpan _delay = TimeSpan.FromSeconds(3);
        /// <summary>
        /// Replaced on every failed probe. OnTick reads it only while no probe is in flight.
        /// </summary>
        private DateTime _nextUtc = DateTime.UtcNow;

        private RockPillButton ButtonRetry { get; }
        private RockPillButton ButtonCancel { get; }

        public FormDatabaseReconnect(string connectionString)
        {
            // A null connection string is kept as an empty string, so the logs and the probe
            // always receive a string.
            _prepared = connectionString ?? "";

            SuspendLayout();
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            ClientSize = new Size(860, 400);
            Font = new Font("Segoe UI", 12F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "FormDatabaseReconnect";
            Text = Strings.Get("Database_Unreachable_Caption");

            // ----------------------------------------------------------------
            // Header, page, footer: the prompt's shell.
            // ----------------------------------------------------------------
            var header = new RockHeaderBar
            {
                Name = "RockHeaderBar",
                Dock = DockStyle.Top,
                Height = 64,
                BackColor = RockTheme.Header,
                ForeColor = RockTheme.HeaderText
            };
            header.Controls.Add(new Label
            {
                Name = "LabelBrand",
                Text = Strings.Get("PromptResponse_LabelBrand_Text"),
                Font = new Font("Segoe UI Semibold", 16F),
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                Location = new Point(20, 16),
                Size = new Size(220, 32),
                TextAlign = ContentAlignment.MiddleLeft,
                UseMnemonic = false
            });
            header.Controls.Add(new Label
            {
                Name = "LabelPageTitle",
                Text = Strings.Get("Database_Unreachable_Caption"),
                Font = new Font("Segoe UI Semibold", 18F),
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                TextAlign = ContentAlignment.MiddleRight,
                Location = new Point(250, 12),
                Size = new Size(590, 40),
                AutoEllipsis = true,
                UseMnemonic = false
            });

            _message = new Label
            {
                Name = "LabelReconnect",
                Dock = DockStyle.Fill,
                Font = new Font("Segoe UI", 16F),
                ForeColor = RockTheme.Label,
                BackColor = RockTheme.Page,
                Padding = new Padding(24, 16, 24, 8),
                TextAlign = ContentAlignment.TopLeft,
                UseMnemonic = false,
                Text = string.Format(Strings.Get("Database_Unreachable_Reconnecting"), "1")
            };

            // ProgressBar Value is clamped to [Minimum, Maximum]; the bar is
            // determinate while it counts down and an indeterminate marquee
            // while a probe is actually in flight.
            var progressHost = new Panel
            {
                Name = "PanelReconnectProgress",
                Dock = DockStyle.Bottom,
                Height = 56,
                BackColor = RockTheme.Page,
                Padding = new Padding(24, 8, 24, 16)
            };
            _progress = new ProgressBar
            {
                Name = "ProgressReconnect",
                Dock = DockStyle.Fill,
                Minimum = 0,
                Maximum = 1000,
                Style = ProgressBarStyle.Marquee,
                MarqueeAnimationSpeed = 30
            };
            LorleVelToolTips.Set(_progress, "Database_Unreachable_Progress_ToolTip");
            progressHost.Controls.Add(_progress);

            var page = new Panel
            {
                Name = "PanelPage",
                Dock = DockStyle.Fill,
                BackColor = RockTheme.Page
            };
            page.Controls.Add(_message);
            // Added after the message, so the progress strip docks to the bottom first and the
            // message fills the space above it.
            page.Controls.Add(progressHost);

            var footer = new RockBottomBar
            {
                Name = "RockBottomBar",
                Dock = DockStyle.Bottom,
                Height = 72,
                BackColor = RockTheme.Header
            };
            var nav = new FlowLayoutPanel
            {
                Name = "FlowLayoutPanelButtons",
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.RightToLeft,
                WrapContents = false,
                Padding = new Padding(12, 12, 12, 12),
                BackColor = RockTheme.Header
            };

            ButtonCancel = new RockPillButton
            {
                Name = "ButtonCancel",
                Text = Strings.Get("Common_Cancel"),
                Size = new Size(200, 48),
                Margin = new Padding(8, 0, 8, 0),
                CenterText = true,
                WrapText = false,
                FlatStyle = FlatStyle.Flat,
                IsLight = true,
                ForeColor = RockTheme.Header,
                UseVisualStyleBackColor = false,
                Font = new Font("Segoe UI Semibold", 15F),
                DialogResult = DialogResult.Cancel,
                TabIndex = 1
            };
            LorleVelToolTips.Set(ButtonCancel, "Database_Unreachable_Cancel_ToolTip");

            ButtonRetry = new RockPillButton
            {
                Name = "ButtonRetry",
                Text = Strings.Get("Common_Retry"),
                Size = new Size(200, 48),
                Margin = new Padding(8, 0, 8, 0),
                CenterText = true,
                WrapText = false,
                FlatStyle = FlatStyle.Flat,
                IsPrimary = true,
                ForeColor = Color.White,
                UseVisualStyleBackColor = false,
                Font = new Font("Segoe UI Semibold", 15F),
                DialogResult = DialogResult.None,
                TabIndex = 0
            };
            LorleVelToolTips.Set(ButtonRetry, "Database_Unreachable_Retry_ToolTip");
            // Retry runs a probe now; the form closes only when that probe succeeds.
            ButtonRetry.Click += (s, e) => StartProbe();

            // With right-to-left flow, the first control added sits at the far right. Cancel ends
            // up rightmost, with Retry to its left.
            nav.Controls.Add(ButtonCancel);
            nav.Controls.Add(ButtonRetry);
            footer.Controls.Add(nav);

            // Docked controls added later are laid out first. Header and footer therefore claim
            // the top and bottom before the page fills what is left.
            Controls.Add(page);
            Controls.Add(footer);
            Controls.Add(header);

            AcceptButton = ButtonRetry;
            CancelButton = ButtonCancel;

            // At 200 ms, the countdown and the bar refresh five times a second. This interval is
            // not the retry delay.
            _timer = new System.Windows.Forms.Timer { Interval = 200 };
            _timer.Tick += OnTick;

            LorleVelToolTips.Attach(this);
            // Accelerators are registered after Attach. Nothing here is
            // assigned or toggled from now on, so one walk at construction
            // is sufficient.
            RockMnemonic.Apply(this);
            ResumeLayout(false);
        }

        // ============================================================
        // SCHEDULER
        // The single timer runs for the form's whole life and decides when the
        // next probe is due. No second timer runs alongside it; the generation
        // counter guards against a probe result arriving after the form closed.
        // ============================================================

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // OnShown can run more than once. Only the first showing clears the pool and starts
            // probing.
            if (_attempt > 0)
                return;

            if (_closed)
                return;

            // The pooled MySqlConnection this very call site threw out is bad
            // too, and until it is discarded a retry would reconnect onto a
            // dead socket.
            PrineZoDatabase.ClearPreparedPool(_prepared);

            // The first probe runs at once, so it is logged as number 1 with no delay.
            DatabaseUnreachable.LogProbeScheduled("reconnecting", _prepared, 1, TimeSpan.Zero);

            _timer.Start();
            StartProbe();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            _closed = true;
            _generation++;                  // invalidate the in-flight continuation
            _timer.Stop();

            // Any close that is not a successful reconnect reports Cancel, including the title-bar
            // close button and the Other path.
            if (DialogResult != DialogResult.Retry)
            {
                DialogResult = DialogResult.Cancel;
            }

            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }

        // ============================================================
        // PROBING
        // ============================================================

        /* Tick is a clock that decides when the NEXT probe is due and touches
         * nothing else. While waiting, the ticks only update the countdown; the
         * probe itself runs once per step, on a thread. Its answer comes back
         * through BeginInvoke, because the form can be closed mid-probe. All of
         * the form's state is touched on the UI thread.
         */
        private void OnTick( object sender, EventArgs e )
        {
            // The timer keeps ticking while a probe is in flight. These ticks do nothing, so only
            // one probe is ever outstanding.
            if (_closed || _probing)
                return;

            TimeSpan left = _nextUtc - DateTime.UtcNow;
            if (left <= TimeSpan.Zero)
            {
                StartProbe();
            }
            else
            {
                ShowWaiting( left );
            }
        }

        private void StartProbe()
        {
            if (_closed || _probing)
            {
                return;
            }

            // Incremented before ShowProbing so the message shows this probe's number.
            _attempt++;
            _probing = true;
            ShowProbing();

            // Captured on the UI thread so the continuation can tell later whether the form has
            // closed since this probe was dispatched.
            int generation = _generation;
            string prepared = _prepared;

            Task work = Task.Run( () =>
            {
                ChurchProbeResult result;
                Exception error;
                try
                {
                    result = PrineZoDatabase.ProbeChurchDatabase( prepared, out error );
                }
                catch (Exception ex)
                {
                    // Last-resort guard: the point of this path is to never
                    // panic-crash.
                    result = ChurchProbeResult.Down;
                    // Any throw from the probe is treated as Down, so it is retried and never
                    // shown as a login or configuration error.
                    error = ex;
                }

                try
                {
                    // A form without a handle, or one already disposed, cannot accept BeginInvoke,
                    // so the result is dropped here.
                    if (!IsHandleCreated || IsDisposed)
                    {
                        return;
                    }
                    // BeginInvoke marshals the result back to the UI thread, where all of the
                    // form's fields and controls are touched. The probe thread itself writes none
                    // of them.
                    BeginInvoke( new Action( () => OnProbeFinished( generation, result, error ) ) );
                }
                catch (Exception)
                {
                    // The form closed while the probe was in flight; there is
                    // no one left to tell.
                }
            } );

            if (work.IsFaulted && !_closed)
            {
                _probing = false;
            }
        }

        private void OnProbeFinished(int generation, ChurchProbeResult result, Exception error)
        {
            // A result from an earlier generation, or one arriving after close, is dropped without
            // touching any state. Closing bumps the generation, so a probe started before close
            // can never act on the form.
            if (_closed || generation != _generation || IsDisposed)
            {
                return;
            }

            // Cleared before any branch, so either the next tick can schedule a probe or the form
            // closes.
            _probing = false;

            if (result == ChurchProbeResult.Reached)
            {
                // _attempt is the number of the probe that succeeded.
                DatabaseUnreachable.LogRecovered("reconnecting", _prepared, _attempt);

                // The records were never touched; the caller's next open just
                // sees a server again.
                DialogResult = DialogResult.Retry;
                Close();
                return;
            }

            if (result == ChurchProbeResult.Other)
            {
                // A live server is refusing this login, or something else is
                // wrong with the church's row. Retrying cannot change any of
                // that - report it and stop.
                _timer.Stop();
                ReportOther(error);
                // Set explicitly so the caller sees Cancel after a non-retryable error.
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            _failures++;
            // Measured from when the form was constructed, not from the first failure. Once
            // AutoRetryFor has passed, every further wait uses the maximum delay and the message
            // switches to the "still trying" text.
            _patient = DateTime.UtcNow - _startedUtc >= DatabaseUnreachable.AutoRetryFor;
            _delay = _patient
                ? DatabaseUnreachable.MaxDialogDelay
                : DatabaseUnreachable.DialogRetryDelay(_failures);
            // The deadline OnTick compares against. ShowWaiting also divides by _delay, so both
            // must be set before it is called.
            _nextUtc = DateTime.UtcNow + _delay;

            DatabaseUnreachable.LogProbeFailed("reconnecting", error, _prepared, _attempt, _delay);
            // Logs the number of the probe this wait leads to, and the delay before it runs.
            DatabaseUnreachable.LogProbeScheduled("reconnecting", _prepared, _attempt + 1, _delay);

            ShowWaiting(_delay);
        }

        private void ShowProbing()
        {
            _message.Text = string.Format(Strings.Get("Database_Unreachable_Reconnecting"), _attempt.ToString(System.Globalization.CultureInfo.CurrentCulture));
            _progress.Style = ProgressBarStyle.Marquee;
            _progress.MarqueeAnimationSpeed = 30;
        }

        private void ShowWaiting(TimeSpan left)
        {
            // Rounding up keeps the countdown from reaching zero before the probe starts, and the
            // floor of 1 stops it showing "0". For example, 2.3 s left shows 3, and 0.2 s left
            // shows 1.
            int seconds = Math.Max(1, (int)Math.Ceiling(left.TotalSeconds));
            string key = _patient
                ? "Database_Unreachable_StillTrying"
                : "Database_Unreachable_Waiting";

            _message.Text = string.Format(Strings.Get(key), seconds.ToString(System.Globalization.CultureInfo.CurrentCulture));

            // Continuous, so Value can move: fraction elapsed of this wait.
            _progress.Style = ProgressBarStyle.Continuous;
            // The fraction of this wait that has passed, scaled to the bar's 0..1000 range. With a
            // 3000 ms delay and 1200 ms left, elapsed is 1800, so Value is 600. The floor of 1 ms
            // avoids dividing by zero, and the clamp keeps Value inside the bar's range.
            double total = Math.Max(1, _delay.TotalMilliseconds);
            double elapsed = total - left.TotalMilliseconds;
            int value = (int)Math.Clamp(elapsed / total * 1000D, 0D, 1000D);
            _progress.Value = value;
        }

        private static void ReportOther(Exception error)
        {
            if (error is MySqlException sqlEx)
            {
                SimpleFileLogger.LogError("MySQL Error", sqlEx);
                // The error number uses the invariant culture, while the counts shown to the user
                // use the current culture.
                OwnedDialog.ShowMessage( "MySQL Error " + sqlEx.Number.ToString(System.Globalization.CultureInfo.InvariantCulture) + ": " + sqlEx.Message);
            }
            else
            {
                // The error may be null here. The message below falls back to "Unknown".
                SimpleFileLogger.LogError("Connection error", error );

                OwnedDialog.ShowMessage( "Connection error: " + ( error == null ? "Unknown" : error.Message ) );
            }
        }

    }
}
