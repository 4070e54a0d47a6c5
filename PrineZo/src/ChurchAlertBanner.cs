/*
 * Shows the church alerts that are active now as a strip docked at the top of a form, with one row
 * per alert holding a title, a body and a dismiss button. The strip collapses to zero height when
 * there are none. Attach adds at most one banner to a form and fills it at once, and a one-minute
 * timer then rebuilds the rows. Alerts dismissed on this computer are kept as a set of ids, loaded
 * from a comma-separated file and rewritten on each dismissal, so they stay hidden after a
 * restart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    public sealed class ChurchAlertBanner : Panel
    {
        /// <summary>
        /// Holds the ids dismissed on this computer, joined by commas, such as "3,7,12".
        /// </summary>
        private const string DismissedFile = "church-alert-dismissed.txt";
        private readonly bool _publicOnly;
        private readonly System.Windows.Forms.Timer _timer;
        private readonly HashSet<int> _dismissed = new();

        private ChurchAlertBanner(bool publicOnly)
        {
            _publicOnly = publicOnly;
            Name = "ChurchAlertBanner";
            Dock = DockStyle.Top;
            // Starts hidden and at zero height, so the banner takes no room until a refresh finds
            // alerts.
            Height = 0;
            Visible = false;
            BackColor = PrineZo.UI.RockTheme.Card;
            AutoScroll = true;
            // Loaded before the timer starts, so the very first refresh already leaves dismissed
            // alerts out.
            LoadDismissed();
            _timer = new System.Windows.Forms.Timer { Interval = 60000 };
            _timer.Tick += (_, _) => RefreshAlerts();
            _timer.Start();
            // Disposing the timer with the handle stops ticks from rebuilding a banner whose form
            // is gone.
            HandleDestroyed += (_, _) => _timer.Dispose();
        }

        public static void Attach(Form form, bool publicOnly)
        {
            if (form == null || form.IsDisposed)
            {
                return;
            }

            if (form.Controls.OfType<ChurchAlertBanner>().Any())
            {
                return;
            }

            var banner = new ChurchAlertBanner(publicOnly);
            form.Controls.Add(banner);
            form.Controls.SetChildIndex(banner, 0);
            banner.RefreshAlerts();
        }

        /// <summary>True when no one is signed in or the signed-in user is a guest.</summary>
        public static bool KioskIsGuest()
        {
            var user = PrineZo.Security.UserContext.Current;
            return user == null || PrineZo.Security.ScreenAccessMap.IsGuestName(user.Username);
        }

        public void RefreshAlerts()
        {
            if (IsDisposed)
            {
                return;
            }

            IReadOnlyList<ChurchAlertBannerItem> active;
            try
            {
                active = ChurchAlertStore.ActiveBanners(_publicOnly)
                    .Where(item => !_dismissed.Contains(item.AlertId))
                    .ToList();
            }
            catch (Exception)
            {
                // Any failure while reading shows no alerts, which collapses the banner; the next
                // tick tries again.
                active = Array.Empty<ChurchAlertBannerItem>();
            }

            // Clear only detaches the rows, so they are copied first and then disposed. Each
            // label's font is disposed too, because every refresh makes new Font objects.
            var oldRows = Controls.Cast<Control>().ToList();
            Controls.Clear();
            foreach (Control control in oldRows)
            {
                var font = control is Label label ? label.Font : null;
                control.Dispose();
                font?.Dispose();
            }
            if (active.Count == 0)
            {
                Height = 0;
                Visible = false;
                return;
            }

            // Each row is 76 px tall: a 28 px title, a 36 px body under it and a 12 px gap,
            // starting 8 px from the top.
            int top = 8;
            foreach (ChurchAlertBannerItem item in active)
            {
                // Labels leave 220 px on the right for the button, with a minimum width of 200 px.
                // At a width of 1000 the labels are 780 px wide and the button starts at x 800.
                var title = new Label
                {
                    AutoSize = false,
                    Location = new Point(12, top),
                    Size = new Size(Math.Max(200, Width - 220), 28),
                    Font = new Font("Segoe UI Semibold", 14f, FontStyle.Regular, GraphicsUnit.Pixel),
                    ForeColor = item.Urgent ? PrineZo.UI.RockTheme.Danger : PrineZo.UI.RockTheme.Header,
                    Text = item.Title,
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
                };

                var body = new Label
                {
                    AutoSize = false,
                    Location = new Point(12, top + 28),
                    Size = new Size(Math.Max(200, Width - 220), 36),
                    Font = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Pixel),
                    ForeColor = PrineZo.UI.RockTheme.Label,
                    Text = item.Body,
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
                };

                var dismiss = new PrineZo.UI.RockPillButton
                {
                    Text = Strings.Get("ChurchAlert_Dismiss"),
                    Location = new Point(Math.Max(220, Width - 200), top + 12),
                    Size = new Size(180, 40),
                    Anchor = AnchorStyles.Top | AnchorStyles.Right,
                    CenterText = true,
                    IsLight = true,
                    ForeColor = PrineZo.UI.RockTheme.Header
                };
                PrineZo.UI.LorleVelToolTips.Set(dismiss, "ChurchAlertBanner_Dismiss_ToolTip", false);
                int captured = item.AlertId;
                dismiss.Click += (_, _) => Dismiss(captured);

                Controls.Add(title);
                Controls.Add(body);
                Controls.Add(dismiss);
                top += 76;
            }

            // Capped at 240 px, with AutoScroll letting further rows scroll. Two alerts give 8 +
            // 152 + 8 = 168 px; three would give 244 and are cut to 240.
            Height = Math.Min(top + 8, 240);
            Visible = true;
            BringToFront();
        }

        private void Dismiss(int alertId)
        {
            _dismissed.Add(alertId);
            try
            {
                PrineZoDataFolder.TryWriteText(DismissedFile, string.Join(",", _dismissed));
            }
            catch (Exception ex)
            {
                // A failed save is only logged; the alert still stays hidden for the rest of this
                // run.
                SimpleFileLogger.LogError("A dismissed church alert was not saved on this PC.", ex);
            }

            // The rebuild disposes the old rows, this button among them, so it runs once the
            // click is over.
            if (IsHandleCreated)
            {
                BeginInvoke((Action)RefreshAlerts);
            }
            else
            {
                // With no handle there is nothing to post to, so the rebuild runs at once.
                RefreshAlerts();
            }
        }

        private void LoadDismissed()
        {
            try
            {
                string path = PrineZoDataFolder.NewestExisting(DismissedFile);
                if (!File.Exists(path))
                {
                    return;
                }

                // Tokens are trimmed, empty ones dropped and non-numbers skipped, so " 3, x,7"
                // yields 3 and 7.
                foreach (string token in File.ReadAllText(path).Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries))
                {
                    if (int.TryParse(token, out int id))
                    {
                        _dismissed.Add(id);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
