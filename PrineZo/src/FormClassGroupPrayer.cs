/*
 * Shows the approved and waiting prayer lines owned by one class or group. An approver can decide
 * on waiting lines, change a line's privacy and queue a copy for the church list, and anyone can
 * print a handout from the chosen approved lines. The two static entry points refuse an id of zero
 * or less and otherwise open the form as a modal dialog; the sample factories build it from fixed
 * lines and make no database calls. A real form loads on Shown through LoadRows, which sets the
 * approval right and refills the two lists, and ShowRows then rebuilds the row controls from those
 * lists. The _filling flag is raised while controls are rebuilt or reverted, so CheckedChanged
 * handlers ignore changes made by code, and each change that affects the chosen lines ends in
 * RefreshFit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// A class or group leader's short prayer prompt for the people they serve,
    /// with its approval queue. The standard 1400 by 820 screen.
    /// </summary>
    public sealed class FormClassGroupPrayer : Form
    {
        /// <summary>
        /// The design size is both the starting ClientSize and the MinimumSize, and the Help and
        /// Close buttons are placed by subtracting from DesignWidth, so changing it moves them.
        /// </summary>
        public const int DesignWidth = 1400;
        public const int DesignHeight = 820;

        /// <summary>
        /// "Class" or "Group".
        /// </summary>
        private readonly string _kind;
        /// <summary>
        /// Id of the class or group, passed with _kind to every database call; the samples use 0.
        /// </summary>
        private readonly int _ownerId;
        /// <summary>
        /// Shown at the right of the header and used as the handout title and print name; a blank
        /// name falls back to the localized church list name.
        /// </summary>
        private readonly string _listName;

        /// <summary>
        /// Two scrolling lists: the approved rows that can go on the handout, and the waiting rows
        /// with Approve and Reject buttons.
        /// </summary>
        private readonly FlowLayoutPanel _approvedHost;
        private readonly FlowLayoutPanel _waitingHost;
        /// <summary>
        /// Checked by default; its state is passed to ClassGroupPrayerRules with the approved lines
        /// both for the overflow warning and for printing.
        /// </summary>
        private readonly RockToggle _leavePrivate;
        /// <summary>
        /// Holds the overflow warning and is set to an empty string when every chosen line fits.
        /// </summary>
        private readonly Label _overflow;
        private readonly Label _waitingTitle;

        /// <summary>While we change the screen, ignore its own changed events.</summary>
        private bool _filling;
        /// <summary>
        /// Sets whether rows are built with the privacy toggle and send button enabled, and is
        /// checked again by SendToChurch and Decide. Samples start true; a real form stays false
        /// until LoadRows asks the database.
        /// </summary>
        private bool _mayApprove;

        /// <summary>
        /// An id of zero or less shows a message and opens nothing; otherwise the form lives only
        /// for the dialog and is disposed by the using block when it closes.
        /// </summary>
        public static void ShowForClass(IWin32Window owner, int classId, string className)
        {
            if (classId <= 0)
            {
                OwnedDialog.ShowMessage(owner, Strings.Get("ClassPrayer_NeedClass"),
                    Strings.Get("ClassPrayer_FormClass"), MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }
            // "Class" picks the class titles, help category and messages in the constructor and
            // the methods below.
            using (FormClassGroupPrayer form = new FormClassGroupPrayer("Class", classId, className, false))
                OwnedDialog.ShowDialogInFront(owner, form);
        }

        public static void ShowForGroup(IWin32Window owner, int groupId, string groupName)
        {
            if (groupId <= 0)
            {
                OwnedDialog.ShowMessage(owner, Strings.Get("ClassPrayer_NeedGroup"),
                    Strings.Get("ClassPrayer_FormGroup"), MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }
            using (FormClassGroupPrayer form = new FormClassGroupPrayer("Group", groupId, groupName, false))
                OwnedDialog.ShowDialogInFront(owner, form);
        }

        /// <summary>The class view drawn from fixed lines.</summary>
        public static FormClassGroupPrayer SampleClass()
        {
            // Id 0 with sample set to true: rows come from FillSample, the Manage button is hidden
            // and no action touches the database.
            return new FormClassGroupPrayer("Class", 0, "Example Class", true);
        }

        public static FormClassGroupPrayer SampleGroup()
        {
            return new FormClassGroupPrayer("Group", 0, "Example Group", true);
        }

        /// <summary>The lines we are showing.</summary>
        private readonly List<ClassGroupPrayerLine> _approved = new List<ClassGroupPrayerLine>();
        private readonly List<ClassGroupPrayerLine> _waiting = new List<ClassGroupPrayerLine>();

        private readonly bool _sample;

        /// <summary>
        /// Any kind other than exactly "Group" becomes "Class", so the rest of the form only needs
        /// to test for "Group".
        /// </summary>
        public FormClassGroupPrayer(string kind, int ownerId, string listName, bool sample)
        {
            _kind = kind == "Group" ? "Group" : "Class";
            _ownerId = ownerId;
            _listName = string.IsNullOrWhiteSpace(listName) ? Strings.Get("ClassPrayer_ChurchList") : listName.Trim();
            _sample = sample;
            _mayApprove = sample;

            LorleVelToolTips.Attach(this);
            Text = _kind == "Group"
                ? Strings.Get("ClassPrayer_FormGroup")
                : Strings.Get("ClassPrayer_FormClass");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = true;
            MinimizeBox = false;
            ShowIcon = false;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(DesignWidth, DesignHeight);
            MinimumSize = new Size(DesignWidth, DesignHeight);
            BackColor = RockTheme.Page;
            // The header, body and footer each get their own fonts, so this form font mainly
            // applies to the labels that set none, such as the empty waiting placeholder.
            Font = new Font("Segoe UI", 12F);

            RockHeaderBar header = new RockHeaderBar
            {
                Dock = DockStyle.Top,
                Height = 72,
                Name = "RockHeaderBar"
            };
            // The title sits on the left from x 20 with width 520, and the list name is
            // right-aligned from x 540 with width 840, ending at 1380.
            header.Controls.Add(HeaderLabel(Text, 20, 520, ContentAlignment.MiddleLeft));
            header.Controls.Add(HeaderLabel(_listName, 540, 840, ContentAlignment.MiddleRight));

            Panel body = new Panel
            {
                Name = "PanelBody",
                Dock = DockStyle.Fill,
                BackColor = RockTheme.Page,
                Padding = new Padding(16)
            };
            // The body stacks top to bottom: approved title at 8, approved list from 44 to 324,
            // waiting title at 332, waiting list from 368 to 568, privacy toggle at 580 and
            // overflow text at 644.
            body.Controls.Add(SectionLabel(Strings.Get("ClassPrayer_Approved"), 8));
            _approvedHost = Host(44, 280, "PanelApprovedPrayers");
            _waitingTitle = SectionLabel(WaitingTitle(), 332);
            _waitingHost = Host(368, 200, "PanelWaitingPrayers");

            _leavePrivate = new RockToggle
            {
                Name = "ToggleLeavePrivateOff",
                Text = Strings.Get("ClassPrayer_LeavePrivate"),
                Font = new Font("Segoe UI Semibold", 16F),
                Location = new Point(16, 580),
                Size = new Size(1100, 56),
                Checked = true
            };
            LorleVelToolTips.Set(_leavePrivate, "ClassGroupPrayer_ToggleLeavePrivateOff_ToolTip", false);
            // Changing the toggle only redraws the overflow warning; PrintHandout reads the toggle
            // again when it runs.
            _leavePrivate.CheckedChanged += (_, _) => RefreshFit();

            _overflow = new Label
            {
                Name = "LabelHandoutOverflow",
                Location = new Point(16, 644),
                Size = new Size(1200, 40),
                ForeColor = RockTheme.Danger,
                Font = new Font("Segoe UI Semibold", 14F)
            };

            body.Controls.Add(_approvedHost);
            body.Controls.Add(_waitingTitle);
            body.Controls.Add(_waitingHost);
            body.Controls.Add(_leavePrivate);
            body.Controls.Add(_overflow);

            RockBottomBar footer = new RockBottomBar
            {
                Dock = DockStyle.Bottom,
                Height = 72,
                Name = "RockBottomBar"
            };

            RockPillButton printButton = new RockPillButton
            {
                Name = "ButtonPrintHandout",
                Text = Strings.Get("ClassPrayer_Print"),
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 15F),
                Location = new Point(16, 12),
                Size = new Size(280, 48)
            };
            LorleVelToolTips.Set(printButton, "ClassGroupPrayer_ButtonPrintHandout_ToolTip", false);
            printButton.Click += (_, _) => PrintHandout();

            RockPillButton help = new RockPillButton
            {
                Name = "ButtonHelp",
                Text = Strings.Get("ClassPrayer_Help"),
                CenterText = true,
                IsDanger = true,
                ForeColor = RockTheme.Danger,
                Font = new Font("Segoe UI Semibold", 15F),
                Location = new Point(DesignWidth - 324, 12),
                Size = new Size(120, 48)
            };
            LorleVelToolTips.Set(help, "ClassGroupPrayer_ButtonHelp_ToolTip", false);
            help.Click += ButtonHelp_Click;

            RockPillButton closeButton = new RockPillButton
            {
                Name = "ButtonClose",
                Text = Strings.Get("ClassPrayer_Close"),
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 15F),
                Location = new Point(DesignWidth - 192, 12),
                Size = new Size(180, 48)
            };
            LorleVelToolTips.Set(closeButton, "ClassGroupPrayer_ButtonClose_ToolTip", false);
            closeButton.Click += (_, _) => Close();

            RockPillButton manage = new RockPillButton
            {
                Name = "ButtonManageClassPrayerRequests",
                Text = Strings.Get("ClassPrayer_Manage"),
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 15F),
                Location = new Point(16 + 292, 12),
                Size = new Size(380, 48),
                Visible = !_sample
            };
            LorleVelToolTips.Set(manage, "ClassGroupPrayer_ButtonManage_ToolTip", false);
            manage.Click += (_, _) => OpenPrayerRequests();

            footer.Controls.Add(printButton);
            footer.Controls.Add(manage);
            footer.Controls.Add(help);
            footer.Controls.Add(closeButton);

            // The fill panel is added first and the docked bars after it; WinForms docks the
            // last-added controls first, so header and footer take their edges and the body gets
            // only the space left.
            Controls.Add(body);
            Controls.Add(footer);
            Controls.Add(header);
            RockMnemonic.Apply(this);

            // Samples fill at once. Real rows wait for Shown, so the database is read only once
            // the form is on screen.
            if (_sample)
                FillSample();
            else
                Shown += (_, _) => LoadRows();
        }

        /// <summary>
        /// Opens Prayer Requests already working on this class or group's prayer
        /// list, with the class or group picked. Hides it first if it is already
        /// showing, then reloads the lists here when it returns.
        /// </summary>
        private void OpenPrayerRequests()
        {
            try
            {
                // The shared instance is hidden first because ShowDialog cannot be called on a
                // form that is already visible.
                FormPrayerRequests form = FormPrayerRequests.Instance;
                if (form.Visible) form.Hide();

                // The form is pointed at this form's kind and owner id before it is shown.
                form.StartNewForList(_kind, _ownerId);
                OwnedDialog.ShowDialogInFront(this, form);
                // After the dialog returns, the owner link is cleared so the shared instance is
                // not left owned by this form, which is disposed when it closes.
                if (!form.IsDisposed && form.Owner == this) form.Owner = null;
            }
            catch (Exception ex)
            {
                // A failure is only logged; the lists below are still reloaded.
                SimpleFileLogger.LogWarning(
                    "Prayer Requests could not be opened from the class prayer list.", ex);
            }

            // Lists are reloaded because requests may have been changed in Prayer Requests; the
            // IsDisposed test skips the reload if this form was closed meanwhile.
            if (!IsDisposed) LoadRows();
        }

        private void ButtonHelp_Click(object? sender, EventArgs e)
        {
            string helpCategory = _kind == "Group" ? "Groups" : "Classes";
            FormGeneralHelp.Show(this, Text, Strings.Get("ClassPrayer_HelpText"), helpCategory, null, null);
        }

        private void LoadRows()
        {
            // With no current user the id is 0, and that is what the database permission check
            // receives.
            int userId = UserContext.Current?.PersonId ?? 0;
            // Staff or admin short-circuits the list-specific check, which then is not queried.
            _mayApprove = PrayerApprovers.CurrentIsStaffOrAdmin()
                          || PrineZoDatabase.Instance.PersonMayApproveList(_kind, _ownerId, userId);

            _approved.Clear();
            _approved.AddRange(PrineZoDatabase.Instance.ListApprovedOwnedPrayers(_kind, _ownerId));
            _waiting.Clear();
            _waiting.AddRange(PrineZoDatabase.Instance.ListWaitingOwnedPrayers(_kind, _ownerId));
            ShowRows();
        }

        private void FillSample()
        {
            // One plain approved line, one private approved line and one waiting line carrying a
            // flag text, so each row style appears.
            _approved.Add(new ClassGroupPrayerLine { Id = 1, Summary = "Healing for a neighbor", IncludeOnHandout = true });
            _approved.Add(new ClassGroupPrayerLine { Id = 2, Summary = "A private request for the class", ClassPrivate = true, IncludeOnHandout = true });
            _waiting.Add(new ClassGroupPrayerLine { Id = 3, Summary = "Please pray for safe travel", Flags = "Duplicate" });
            ShowRows();
        }

        private void ShowRows()
        {
            // Rows are rebuilt from the two lists under _filling, so any toggle change raised
            // while building is ignored by the row handlers.
            _filling = true;
            _approvedHost.Controls.Clear();
            _waitingHost.Controls.Clear();

            foreach (ClassGroupPrayerLine line in _approved)
                _approvedHost.Controls.Add(ApprovedRow(line));

            // An empty waiting list shows a placeholder label; an empty approved list shows
            // nothing.
            if (_waiting.Count == 0)
                _waitingHost.Controls.Add(new Label
                {
                    Text = Strings.Get("ClassPrayer_EmptyWaiting"),
                    AutoSize = true,
                    ForeColor = RockTheme.Label,
                    Margin = new Padding(4)
                });
            else
                foreach (ClassGroupPrayerLine line in _waiting)
                    _waitingHost.Controls.Add(WaitingRow(line));

            _filling = false;
            // The overflow warning is recomputed once, after every row exists.
            RefreshFit();
        }

        private Control ApprovedRow(ClassGroupPrayerLine line)
        {
            // Rows are 1340 wide so they fit inside the 1352-wide host.
            Panel row = new Panel { Width = 1340, Height = 64, Margin = new Padding(0, 0, 0, 8) };
            row.Controls.Add(LineLabel(line.Summary, 0, 420));

            RockToggle include = new RockToggle
            {
                Name = "ToggleInclude" + line.Id,
                Text = Strings.Get("ClassPrayer_Include"),
                Location = new Point(430, 8),
                Size = new Size(250, 48),
                Font = RowToggleFont(),
                Compact = true,
                Checked = line.IncludeOnHandout
            };
            LorleVelToolTips.Set(include, "ClassGroupPrayer_ToggleInclude_ToolTip", false);
            // The handler writes straight into the same line object held in _approved, so the next
            // ChosenLines call sees it; no database call is made for this toggle.
            include.CheckedChanged += (_, _) =>
            {
                if (_filling) return;
                line.IncludeOnHandout = include.Checked;
                RefreshFit();
            };

            RockToggle privacy = new RockToggle
            {
                Name = "TogglePrivate" + line.Id,
                Text = Strings.Get("ClassPrayer_Private"),
                Location = new Point(690, 8),
                Size = new Size(360, 48),
                Font = RowToggleFont(),
                Compact = true,
                Checked = line.ClassPrivate,
                Enabled = _mayApprove
            };
            LorleVelToolTips.Set(privacy, "ClassGroupPrayer_TogglePrivate_ToolTip", false);
            privacy.CheckedChanged += (_, _) => ChangePrivate(line, privacy);

            RockPillButton send = new RockPillButton
            {
                Name = "ButtonSendChurch" + line.Id,
                Text = Strings.Get("ClassPrayer_SendChurch"),
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 12F),
                Location = new Point(1060, 8),
                Size = new Size(270, 48),
                Enabled = _mayApprove
            };
            LorleVelToolTips.Set(send, "ClassGroupPrayer_ButtonSendChurch_ToolTip", false);
            send.Click += (_, _) => SendToChurch(line);

            row.Controls.Add(include);
            row.Controls.Add(privacy);
            row.Controls.Add(send);
            // Called last, once the toggles exist with their final text, so each can be measured.
            FitRowToggles(row, send, include, privacy);
            return row;
        }

        private static Font RowToggleFont() => new Font("Segoe UI", 11F);

        /// <summary>
        /// Sizes a row's wide toggles upward when the label needs more than one
        /// line, then centres the toggles and the button in the taller row.
        /// </summary>
        private static void FitRowToggles(Panel row, Control send,
            params RockToggle[] toggles)
        {
            // Example: a toggle whose label wraps to a preferred height of 70 becomes 70 high, the
            // row becomes 86, the toggles sit at top 8 and the 48-high button at top 19.
            int height = 48;
            foreach (RockToggle toggle in toggles)
            {
                int width = toggle.Width;
                // The width is pinned and the height left unlimited, so asking for the preferred
                // size lets only the height grow with wrapped text.
                toggle.MaximumSize = new Size(width, 0);
                Size preferred = toggle.GetPreferredSize(new Size(width, 0));
                toggle.Size = new Size(width, Math.Max(48, preferred.Height));
                height = Math.Max(height, toggle.Height);
            }

            // A row never drops below 64, which is the 48-pixel minimum control height plus 16.
            row.Height = Math.Max(64, height + 16);
            foreach (RockToggle toggle in toggles)
                toggle.Top = (row.Height - toggle.Height) / 2;
            send.Top = (row.Height - send.Height) / 2;
        }

        private Control WaitingRow(ClassGroupPrayerLine line)
        {
            Panel row = new Panel { Width = 1340, Height = 64, Margin = new Padding(0, 0, 0, 8) };
            row.Controls.Add(LineLabel(line.Summary, 0, 560));
            row.Controls.Add(new Label
            {
                Text = line.Flags ?? string.Empty,
                Location = new Point(570, 16),
                Size = new Size(220, 32),
                ForeColor = RockTheme.Danger
            });

            // Approve at x 820 and Reject at x 1040, each 200 wide and named with the line id.
            RockPillButton approve = ActionButton("ButtonApprove" + line.Id,
                Strings.Get("ClassPrayer_Approve"), 820, true);
            approve.Click += (_, _) => Decide(line, true);

            RockPillButton reject = ActionButton("ButtonReject" + line.Id,
                Strings.Get("ClassPrayer_Reject"), 1040, false);
            reject.Click += (_, _) => Decide(line, false);

            row.Controls.Add(approve);
            row.Controls.Add(reject);
            return row;
        }

        private void ChangePrivate(ClassGroupPrayerLine line, RockToggle privacy)
        {
            if (_filling)
                return;

            // The new value is read first because a failed save puts the toggle back.
            bool privateNow = privacy.Checked;

            if (_sample)
            {
                // Samples keep the change only in memory.
                line.ClassPrivate = privateNow;
                RefreshFit();
                return;
            }

            int userId = UserContext.Current?.PersonId ?? 0;
            ClassGroupPrayerOutcome outcome = PrineZoDatabase.Instance.SetOwnedPrivate(line.Id, userId, privateNow);
            if (outcome != ClassGroupPrayerOutcome.Ok)
            {
                // On failure the toggle is set back to the stored value under _filling, so the
                // revert does not call ChangePrivate again, and then the reason is shown.
                _filling = true;
                privacy.Checked = line.ClassPrivate;
                _filling = false;
                Tell(OutcomeText(outcome));
                return;
            }

            line.ClassPrivate = privateNow;
            // Once the database accepts the change, a line made private also has
            // IncludeInPresentation cleared in memory.
            if (privateNow)
                line.IncludeInPresentation = false;
            RefreshFit();
        }

        /// <summary>
        /// Queues a copy of a prayer for the Church List.
        /// </summary>
        private void SendToChurch(ClassGroupPrayerLine line)
        {
            // Checked again here even though the button is disabled for non-approvers when the row
            // is built.
            if (!_mayApprove)
            {
                Tell(NotApproverText());
                return;
            }

            if (_sample)
            {
                Tell(Strings.Get("ClassPrayer_SentChurch"));
                return;
            }

            int userId = UserContext.Current?.PersonId ?? 0;
            // The copy is queued in the database and the outcome, success or the reason for
            // refusal, is reported; the local lists are not changed.
            ClassGroupPrayerOutcome outcome = PrineZoDatabase.Instance.QueueChurchCopy(line.Id, userId);
            Tell(outcome == ClassGroupPrayerOutcome.Ok
                ? Strings.Get("ClassPrayer_SentChurch")
                : OutcomeText(outcome));
        }

        private void Decide(ClassGroupPrayerLine line, bool approve)
        {
            if (!_mayApprove)
            {
                Tell(NotApproverText());
                return;
            }

            if (_sample)
            {
                // A sample approval moves the line to the top of the approved list with
                // IncludeOnHandout on; a rejection only drops it.
                _waiting.Remove(line);
                if (approve)
                {
                    line.IncludeOnHandout = true;
                    _approved.Insert(0, line);
                }
                ShowRows();
                Tell(approve ? Strings.Get("ClassPrayer_ApprovedOk") : Strings.Get("ClassPrayer_RejectedOk"));
                return;
            }

            int userId = UserContext.Current?.PersonId ?? 0;
            // On success both lists are reloaded from the database rather than moving the line
            // locally; on failure nothing on screen changes.
            ClassGroupPrayerOutcome outcome = PrineZoDatabase.Instance.DecideOwnedPrayer(line.Id, userId, approve);
            if (outcome != ClassGroupPrayerOutcome.Ok)
            {
                Tell(OutcomeText(outcome));
                return;
            }

            LoadRows();
            Tell(approve ? Strings.Get("ClassPrayer_ApprovedOk") : Strings.Get("ClassPrayer_RejectedOk"));
        }

        private void PrintHandout()
        {
            // No chosen lines stops here, and the message says whether only private lines were
            // left off because of the toggle.
            List<string> chosen = ClassGroupPrayerRules.ChosenLines(_approved, _leavePrivate.Checked);
            if (chosen.Count == 0)
            {
                Tell(ClassGroupPrayerRules.OnlyPrivateChosen(_approved, _leavePrivate.Checked)
                    ? Strings.Get("ClassPrayer_NoLinesPrivate")
                    : Strings.Get("ClassPrayer_NoLines"));
                return;
            }

            // Any line that does not fit blocks printing, and the message gives the number left
            // off.
            PrayerHandoutFit fit = ClassGroupPrayerRules.Fit(chosen);
            if (fit.LeftOff > 0)
            {
                Tell(string.Format(Strings.Get("ClassPrayer_Overflow"), fit.LeftOff));
                return;
            }

            try
            {
                // The handout is dated today, and the catch below covers both the build and the
                // print offer.
                byte[] pdf = PrayerHandoutPdf.Build(_listName, DateTime.Today, fit.Lines);
                PrayerHandoutPrint.Offer(this, pdf, _listName);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("A prayer handout could not be built.", ex);
                Tell(Strings.Get("ClassPrayer_PdfFailed"));
            }
        }

        private void RefreshFit()
        {
            // The same choice and fit as PrintHandout, so the warning matches what printing would
            // refuse.
            List<string> chosen = ClassGroupPrayerRules.ChosenLines(_approved, _leavePrivate.Checked);
            PrayerHandoutFit fit = ClassGroupPrayerRules.Fit(chosen);
            _overflow.Text = fit.LeftOff > 0
                ? string.Format(Strings.Get("ClassPrayer_Overflow"), fit.LeftOff)
                : string.Empty;
        }

        private string WaitingTitle()
        {
            return _kind == "Group"
                ? Strings.Get("ClassPrayer_WaitingGroup")
                : Strings.Get("ClassPrayer_WaitingClass");
        }

        private string NotApproverText()
        {
            return _kind == "Group"
                ? Strings.Get("ClassPrayer_NotLeader")
                : Strings.Get("ClassPrayer_NotTeacher");
        }

        /// <summary>
        /// Callers pass only outcomes other than Ok; anything without its own case gets the generic
        /// cannot-save text.
        /// </summary>
        private string OutcomeText(ClassGroupPrayerOutcome outcome)
        {
            switch (outcome)
            {
                case ClassGroupPrayerOutcome.NotAllowed:
                    return NotApproverText();
                case ClassGroupPrayerOutcome.AlreadyWaiting:
                    return Strings.Get("ClassPrayer_AlreadyWaiting");
                case ClassGroupPrayerOutcome.AlreadyOnChurch:
                    return Strings.Get("ClassPrayer_AlreadyOnChurch");
                case ClassGroupPrayerOutcome.SameTextElsewhere:
                    return Strings.Get("ClassPrayer_SameTextElsewhere");
                default:
                    return Strings.Get("ClassPrayer_CannotSave");
            }
        }

        /// <summary>
        /// Every message is titled with the form title and shown with OK only and no icon.
        /// </summary>
        private void Tell(string message)
        {
            OwnedDialog.ShowMessage(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        /// <summary>
        /// A vertical list at x 16, 1352 wide, with wrapping off, that scrolls when rows exceed its
        /// height.
        /// </summary>
        private static FlowLayoutPanel Host(int top, int height, string name)
        {
            return new FlowLayoutPanel
            {
                Name = name,
                Location = new Point(16, top),
                Size = new Size(1352, height),
                AutoScroll = true,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                BackColor = RockTheme.Page
            };
        }

        private static Label SectionLabel(string text, int top)
        {
            return new Label
            {
                Text = text,
                Location = new Point(16, top),
                Size = new Size(800, 32),
                Font = new Font("Segoe UI Semibold", 16F),
                ForeColor = RockTheme.Label
            };
        }

        private static Label LineLabel(string text, int x, int width)
        {
            return new Label
            {
                Text = text,
                Location = new Point(x, 8),
                Size = new Size(width, 48),
                ForeColor = RockTheme.Label,
                Font = new Font("Segoe UI", 14F)
            };
        }

        private static RockPillButton ActionButton(string name, string text, int x, bool primary)
        {
            RockPillButton button = new RockPillButton
            {
                Name = name,
                Text = text,
                CenterText = true,
                IsPrimary = primary,
                IsLight = !primary,
                ForeColor = primary ? Color.White : RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 14F),
                Location = new Point(x, 8),
                Size = new Size(200, 48)
            };
            // The key is built from the form name and the button name, which includes the line id.
            LorleVelToolTips.Set(button, LorleVelToolTips.Key("FormClassGroupPrayer", name), false);
            return button;
        }

        private static Label HeaderLabel(string text, int x, int width, ContentAlignment align)
        {
            return new Label
            {
                Text = text,
                Location = new Point(x, 16),
                Size = new Size(width, 40),
                ForeColor = RockTheme.HeaderText,
                BackColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", align == ContentAlignment.MiddleRight ? 18F : 16F),
                TextAlign = align
            };
        }
    }
}
