/*
 * A read-only window that fetches member prayer lists from the database singleton on a worker
 * thread and shows them as plain text. The constructor builds a header bar and a body panel
 * holding a status label, a multiline read-only text box and two buttons. The first load starts in
 * OnShown, and later loads start from Reload. Both paths go through LoadAsync, which uses the
 * _loading flag to ignore overlapping calls and checks that the form still exists after its await
 * before touching controls. ListHeading picks each section's heading, and MakeButton builds the
 * two pill buttons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// The Member Prayer Lists view: its own fixed window, with every seeded request rendered as a plain read-only list,
    /// a Reload button and a Close button. It only reads.
    /// </summary>
    public sealed class FormMemberPrayerList : Form
    {
        private readonly Label _status;
        private readonly TextBox _list;
        private readonly RockPillButton _reload;
        /// <summary>
        /// Set at the start of LoadAsync and cleared in its finally block, so a load requested
        /// while another is awaiting returns at once instead of running twice.
        /// </summary>
        private bool _loading;

        public FormMemberPrayerList()
        {
            LorleVelToolTips.Attach(this);
            Text = Strings.Get("MemberPrayers_Title");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            // Together with Dpi scaling, the pixel sizes below are laid out for 96 DPI and scaled
            // to the screen's actual DPI.
            AutoScaleDimensions = new SizeF(96, 96);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(900, 640);
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 14F);

            var header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64 };
            var title = new Label
            {
                AutoSize = false,
                Location = new Point(20, 14),
                Size = new Size(860, 36),
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 16F),
                Text = Strings.Get("MemberPrayers_Title")
            };
            LorleVelToolTips.Set(title, "MemberPrayers_LabelTitle_ToolTip");
            header.Controls.Add(title);

            var body = new Panel { Dock = DockStyle.Fill, BackColor = RockTheme.Page };
            LorleVelToolTips.Set(body, "MemberPrayers_LabelTitle_ToolTip");

            _status = new Label { AutoSize = false, Location = new Point(20, 12), Size = new Size(860, 36) };
            LorleVelToolTips.Set(_status, "MemberPrayers_LabelStatus_ToolTip");
            body.Controls.Add(_status);

            _list = new TextBox
            {
                Location = new Point(20, 52),
                Size = new Size(860, 432),
                Multiline = true,
                ReadOnly = true,
                WordWrap = true,
                ScrollBars = ScrollBars.Vertical,
                BackColor = Color.White,
                TabStop = true
            };
            LorleVelToolTips.Set(_list, "MemberPrayers_TextList_ToolTip");
            body.Controls.Add(_list);

            _reload = MakeButton(Strings.Get("MemberPrayers_ButtonReload_Text"), 20, 500, 300, "MemberPrayers_ButtonReload_ToolTip");
            // A click during a running load is dropped by the _loading check rather than queued;
            // the button is also disabled while loading.
            _reload.Click += async (_, _) => await LoadAsync();
            body.Controls.Add(_reload);

            var close = MakeButton(Strings.Get("MemberPrayers_ButtonClose_Text"), 640, 500, 240, "MemberPrayers_ButtonClose_ToolTip");
            close.Click += (_, _) => Close();
            body.Controls.Add(close);

            // BringToFront puts the body at the front of the z-order, so it is docked last and
            // fills only the space left under the top-docked header.
            Controls.Add(body);
            Controls.Add(header);
            body.BringToFront();
        }

        /// <summary>
        /// Loading waits until the window is visible, so the empty form is drawn first and the
        /// status line can show progress.
        /// </summary>
        protected override async void OnShown(EventArgs e)
        {
            base.OnShown(e);
            await LoadAsync();
        }

        /// <summary>
        /// Loads every seeded list on a worker thread, shows a plain count, and renders each
        /// list's requests in turn under a one-line heading. A failure becomes a plain message, never a popup.
        /// </summary>
        private async Task LoadAsync()
        {
            if (_loading || IsDisposed)
                return;

            _loading = true;
            try
            {
                _reload.Enabled = false;
                _status.Text = Strings.Get("MemberPrayers_Loading");

                // One list pass on the worker thread.
                List<MemberPrayerList> lists;
                try
                {
                    // The database call runs off the UI thread; the await resumes on the UI
                    // thread, so the control updates that follow are allowed.
                    lists = await Task.Run(() => PrineZoDatabase.Instance.ListMemberPrayerLists());
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning("Member prayer lists: loading the lists failed.", ex);
                    // Null marks a failed fetch, which is reported differently from a successful
                    // fetch with no requests.
                    lists = null;
                }

                // The window may have closed during the await; returning here still runs the
                // finally block, which repeats this check before re-enabling Reload.
                if (IsDisposed || !IsHandleCreated)
                    return;

                if (lists == null)
                {
                    _status.Text = Strings.Get("MemberPrayers_LoadFailed");
                    _list.Text = string.Empty;
                    return;
                }

                // Null lists and lists with null Requests count as zero; lists holding 3, null and
                // 2 requests give a total of 5.
                int total = 0;
                foreach (var list in lists)
                    total += list?.Requests?.Count ?? 0;

                if (total == 0)
                {
                    _status.Text = Strings.Get("MemberPrayers_Empty");
                    _list.Text = string.Empty;
                    return;
                }

                // The total is passed as the first argument of the localized count format.
                _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("MemberPrayers_Count"), total);

                // A one-line heading names each non-empty list, then its requests follow.
                var sb = new StringBuilder();
                foreach (var list in lists)
                {
                    // Skipping empty lists means no heading is printed without requests under it,
                    // which matches how the total was counted.
                    if (list?.Requests == null || list.Requests.Count == 0)
                        continue;

                    // Adds a blank line between sections but none before the first.
                    if (sb.Length > 0)
                        sb.AppendLine();

                    sb.AppendLine(ListHeading(list));
                    foreach (var request in list.Requests)
                        sb.AppendLine("• " + request);
                }

                // TrimEnd removes the trailing newline left by the last AppendLine.
                _list.Text = sb.ToString().TrimEnd();
                // Places the caret at the start with nothing selected, so the text box opens on
                // the top of the list.
                _list.SelectionStart = 0;
                _list.SelectionLength = 0;
            }
            catch (Exception ex)
            {
                // One plain line plus a log line; never a MessageBox, never a crash.
                try
                {
                    // The logger call has its own guard so that a logging failure cannot escape
                    // this handler.
                    SimpleFileLogger.LogWarning("Member prayer lists: the window could not show the lists.", ex);
                }
                catch (Exception)
                {
                }

                // The status line is updated only while the form and its controls still exist.
                if (!IsDisposed && IsHandleCreated)
                    _status.Text = Strings.Get("MemberPrayers_LoadFailed");
            }
            finally
            {
                _loading = false;
                // Reload stays disabled if the form closed mid-load.
                if (!IsDisposed && IsHandleCreated)
                    _reload.Enabled = true;
            }
        }

        /// <summary>The one-line heading for a list: the Church one, or the class or group name.</summary>
        private static string ListHeading(MemberPrayerList list)
        {
            // Class and Group headings include the list name; any other kind, including Church,
            // gets the fixed church heading without a name.
            switch (list.Kind)
            {
                case MemberPrayerListKind.Class:
                    return string.Format(CultureInfo.CurrentCulture, Strings.Get("MemberPrayers_ClassList"), list.Name);
                case MemberPrayerListKind.Group:
                    return string.Format(CultureInfo.CurrentCulture, Strings.Get("MemberPrayers_GroupList"), list.Name);
                default:
                    return Strings.Get("MemberPrayers_ChurchList");
            }
        }

        /// <summary>
        /// Every button gets the same font and a height of 56; only the caption, position, width
        /// and tooltip key vary.
        /// </summary>
        private static RockPillButton MakeButton(string caption, int left, int top, int width, string toolTipKey)
        {
            var button = new RockPillButton
            {
                Text = caption,
                Font = new Font("Segoe UI Semibold", 14F),
                Location = new Point(left, top),
                Size = new Size(width, 56)
            };
            LorleVelToolTips.Set(button, toolTipKey);
            return button;
        }
    }
}
