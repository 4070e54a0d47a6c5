/*
 * Shows the facility reservations waiting for approval in a grid, with a detail panel and a
 * public-calendar switch for the selected one. Reload fetches the "Pending" reservations into
 * _pending, fills one grid row per reservation and tags each row with its ReservationId; the
 * selection and switch handlers look that id up in _pending, while the action buttons re-read it
 * from the database. The _syncingPublicCheck flag is raised whenever code itself changes the grid
 * or the switch, so the event handlers skip those changes. Approve and reject await
 * FacilityApprovalActions, guarded by _busy, then reload and refresh the main window's queue
 * count.
 */
using PrineZo.HelpForms;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    public class FormFacilityApproval : Form
    {
        /// <summary>
        /// Cached pending reservations in the order their rows were added; replaced on each Reload
        /// and patched in place when the public switch changes.
        /// </summary>
        private List<ReservationsDatabase.FacilityReservation> _pending = new List<ReservationsDatabase.FacilityReservation>();

        /// <summary>
        /// True while an approve or reject is awaiting, so a second click on either returns at
        /// once.
        /// </summary>
        private bool _busy;

        /// <summary>
        /// While true, SelectionChanged and CheckedChanged return without acting, so changes made
        /// by code are not treated as user input or written to the database.
        /// </summary>
        private bool _syncingPublicCheck;

        private System.ComponentModel.IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardQueue;
        private DataGridView DataGridViewPending;
        private Label LabelApprovalEmpty;
        private Panel PanelApprovalDetail;
        private Label LabelApprovalDetail;
        private CheckBox CheckBoxQueuePublic;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonApprovalHelp;
        private RockPillButton ButtonQueueApprove;
        private RockPillButton ButtonQueueReject;
        private RockPillButton ButtonQueueOpen;
        private RockPillButton ButtonQueueRefresh;
        private RockPillButton ButtonApprovalClose;

        public FormFacilityApproval()
        {
            InitializeComponent();

            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // Columns are added here rather than generated; their order When, Title, Where,
            // Contact must match the argument order of Rows.Add in Reload.
            DataGridViewPending.AutoGenerateColumns = false;
            DataGridViewPending.ReadOnly = true;
            DataGridViewPending.AllowUserToAddRows = false;
            DataGridViewPending.AllowUserToDeleteRows = false;
            DataGridViewPending.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            DataGridViewPending.MultiSelect = false;
            DataGridViewPending.RowHeadersVisible = false;
            // Runs after InitializeComponent, so this 44 replaces the 36 set there.
            DataGridViewPending.RowTemplate.Height = 44;
            DataGridViewPending.Font = new Font("Segoe UI", 14F);
            DataGridViewPending.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            DataGridViewPending.Columns.Add("When", "When");
            DataGridViewPending.Columns.Add("Title", "Title");
            DataGridViewPending.Columns.Add("Where", "Where");
            DataGridViewPending.Columns.Add("Contact", "Contact");
            Reload();
        }

        private void Reload()
        {
            // Runs first on every reload, including the one from the constructor.
            PrineZoDatabase.Instance.NotifyUnsentFacilityRequests();
            // Rows.Clear and Rows.Add raise SelectionChanged; the flag keeps those events from
            // showing details midway through the refill.
            _syncingPublicCheck = true;
            _pending = new ReservationsDatabase().GetByStatus("Pending");
            DataGridViewPending.Rows.Clear();
            foreach (ReservationsDatabase.FacilityReservation item in _pending)
            {
                // Spaces joined with ", ", or an empty cell when Spaces is null.
                string where = item.Spaces == null ? "" : string.Join(", ", item.Spaces.Select((ReservationsDatabase.FacilityReservationSpace space) => space.ToString()));
                int row = DataGridViewPending.Rows.Add(item.StartDateTime.ToString("ddd MMM d, h:mm tt"), item.Title, where, item.ContactName);
                // The tag is the only link from a row back to its reservation; every handler casts
                // it to int.
                DataGridViewPending.Rows[row].Tag = item.ReservationId;
            }
            LabelApprovalEmpty.Visible = _pending.Count == 0;
            DataGridViewPending.Visible = _pending.Count > 0;
            _syncingPublicCheck = false;
            // With no pending rows or no tagged current row, the detail shows only the count, for
            // example "3 waiting for approval.", or nothing for 0, and the switch is cleared and
            // disabled.
            if (_pending.Count == 0 || DataGridViewPending.CurrentRow == null || DataGridViewPending.CurrentRow.Tag == null)
            {
                LabelApprovalDetail.Text = _pending.Count == 0 ? "" : _pending.Count + " waiting for approval.";
                _syncingPublicCheck = true;
                CheckBoxQueuePublic.Checked = false;
                CheckBoxQueuePublic.Enabled = false;
                _syncingPublicCheck = false;
            }
            else
            {
                int selectedId = (int)DataGridViewPending.CurrentRow.Tag;
                ReservationsDatabase.FacilityReservation match = _pending.FirstOrDefault((ReservationsDatabase.FacilityReservation item) => item.ReservationId == selectedId);
                // A lookup that finds nothing yields a ReservationId of 0, which this test treats
                // as no match.
                if (match.ReservationId > 0)
                {
                    ShowDetail(match);
                }
            }
        }

        /// <summary>
        /// Re-reads the reservation from the database by the selected row's id, so actions use
        /// current data rather than the cached copy; when it has gone, the user is told and the
        /// list reloads. On false the out value is an empty reservation.
        /// </summary>
        private bool TryGetSelected(out ReservationsDatabase.FacilityReservation reservation)
        {
            reservation = new ReservationsDatabase.FacilityReservation();
            if (DataGridViewPending.CurrentRow == null || DataGridViewPending.CurrentRow.Tag == null)
            {
                PrineZoMain.Instance.PromptForResponse("Approval", "Select a request first.");
                return false;
            }
            int id = (int)DataGridViewPending.CurrentRow.Tag;
            reservation = new ReservationsDatabase().GetReservation(id);
            if (reservation.ReservationId <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("Approval", "That request is no longer available.");
                Reload();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the cached list, not the database, so changing the selection costs no query.
        /// </summary>
        private void DataGridViewPending_SelectionChanged(object sender, EventArgs e)
        {
            if (_syncingPublicCheck) { return; }
            if (DataGridViewPending.CurrentRow == null || DataGridViewPending.CurrentRow.Tag == null)
            {
                return;
            }
            int id = (int)DataGridViewPending.CurrentRow.Tag;
            ReservationsDatabase.FacilityReservation match = _pending.FirstOrDefault((ReservationsDatabase.FacilityReservation item) => item.ReservationId == id);
            if (match.ReservationId <= 0)
            {
                return;
            }
            ShowDetail(match);
        }

        /// <summary>
        /// Detail lines are title, full start and end time, spaces, then purpose and contact email
        /// only when they are not blank.
        /// </summary>
        private void ShowDetail(ReservationsDatabase.FacilityReservation match)
        {
            string where = match.Spaces == null ? "" : string.Join(", ", match.Spaces.Select((ReservationsDatabase.FacilityReservationSpace space) => space.ToString()));
            LabelApprovalDetail.Text = match.Title + "\n" + match.StartDateTime.ToString("dddd, MMM d, yyyy h:mm tt") + " to " + match.EndDateTime.ToString("h:mm tt") + "\n" + where + (string.IsNullOrWhiteSpace(match.Purpose) ? "" : "\n" + match.Purpose) + (string.IsNullOrWhiteSpace(match.ContactEmail) ? "" : "\n" + match.ContactEmail);
            // The caller's flag is saved and restored rather than cleared, so a caller that
            // already holds it keeps it.
            bool before = _syncingPublicCheck;
            _syncingPublicCheck = true;
            // Setting Checked raises CheckedChanged; the raised flag stops that handler from
            // writing the same value back.
            CheckBoxQueuePublic.Checked = match.ShowOnPublicCalendar;
            CheckBoxQueuePublic.Enabled = true;
            _syncingPublicCheck = before;
        }

        private void CheckBoxQueuePublic_CheckedChanged(object sender, EventArgs e)
        {
            if (_syncingPublicCheck) { return; }
            if (DataGridViewPending.CurrentRow == null || DataGridViewPending.CurrentRow.Tag == null)
            {
                return;
            }
            int id = (int)DataGridViewPending.CurrentRow.Tag;
            bool onCalendar = CheckBoxQueuePublic.Checked;
            // When the database write fails, the switch is flipped back under the flag so the
            // revert does not trigger another write.
            if (!new ReservationsDatabase().SetShowOnPublicCalendar(id, onCalendar))
            {
                _syncingPublicCheck = true;
                CheckBoxQueuePublic.Checked = !onCalendar;
                _syncingPublicCheck = false;
                return;
            }
            for (int i = 0; i < _pending.Count; i++)
            {
                if (_pending[i].ReservationId == id)
                {
                    ReservationsDatabase.FacilityReservation reservation = _pending[i];
                    reservation.ShowOnPublicCalendar = onCalendar;
                    // The edited reservation is stored back into the list so later lookups see the
                    // new switch value.
                    _pending[i] = reservation;
                    ShowDetail(reservation);
                    break;
                }
            }
        }

        private async void ButtonQueueApprove_Click(object sender, EventArgs e)
        {
            if (_busy || !TryGetSelected(out ReservationsDatabase.FacilityReservation reservation))
            {
                return;
            }

            _busy = true;
            // Disables every queue button including Close while the approval is awaited.
            SetQueueEnabled(false);
            try
            {
                bool approved = await FacilityApprovalActions.ApproveAsync(reservation);
                if (approved)
                {
                    Reload();
                }
            }
            finally
            {
                _busy = false;
                // The form may have been closed and disposed during the await, so controls are
                // touched only when it still exists.
                if (!IsDisposed)
                {
                    SetQueueEnabled(true);
                }
            }

            // Runs only when the awaited call completes without throwing, whether or not it
            // approved.
            PrineZoMain.Instance.RefreshApprovalQueueCount();
        }

        private void SetQueueEnabled(bool enabled)
        {
            ButtonQueueApprove.Enabled = enabled;
            ButtonQueueReject.Enabled = enabled;
            ButtonQueueOpen.Enabled = enabled;
            ButtonQueueRefresh.Enabled = enabled;
            ButtonApprovalClose.Enabled = enabled;
        }

        private async void ButtonQueueReject_Click(object sender, EventArgs e)
        {
            // Only _busy guards the await here; the buttons stay enabled.
            if (_busy || !TryGetSelected(out ReservationsDatabase.FacilityReservation reservation))
            {
                return;
            }

            _busy = true;
            try
            {
                bool rejected = await FacilityApprovalActions.RejectAsync(reservation);
                if (rejected)
                {
                    Reload();
                }
            }
            finally
            {
                _busy = false;
            }

            PrineZoMain.Instance.RefreshApprovalQueueCount();
        }

        private void ButtonQueueOpen_Click(object sender, EventArgs e)
        {
            if (!TryGetSelected(out ReservationsDatabase.FacilityReservation reservation))
            {
                return;
            }
            using (FormFacilityReservation form = new FormFacilityReservation(reservation.ReservationId))
            {
                PrineZoMain.Instance.ConditionallyOpenVirtualKeyboard(form);
                // Shown modally; the list reloads after the editor closes so edits show in the
                // queue.
                OwnedDialog.ShowDialogInFront(this, form);
                Reload();
            }
        }

        private void ButtonQueueRefresh_Click(object sender, EventArgs e)
        {
            Reload();
        }

        private void ButtonApprovalHelp_Click(object sender, EventArgs e)
        {
            FormFacilitiesHelp.Show(this, "Approval Queue", "These requests are not on the calendar yet.\r\n\r\nApprove adds the reservation to the facilities Google Calendar and emails the requester.\r\n\r\nShow on public calendar is the switch beside the request. You can change it before you approve. The public calendar is updated only when the switch is on. If that calendar cannot be updated, the approval still stands.\r\n\r\nReject asks for a reason and emails that reason to the requester. Nothing is added to the calendar.\r\n\r\nOpen lets you change the request before you approve it.\r\n\r\nIf the facilities calendar id is not set, the approval is still saved and you can approve again after the calendar id is entered on Manage Facilities.", "Approval queue");
        }

        private void ButtonApprovalClose_Click(object sender, EventArgs e)
        {
            // ButtonApprovalClose is also the form's CancelButton, so Escape takes this path too.
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the header, the card holding grid, empty-state label, scrolling detail panel and
        /// switch, and the bottom button bar; wires the handlers. CheckBoxQueuePublic is created as
        /// a RockToggle. The form is a fixed, top-most dialog scaled by DPI.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle columnHeaderStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardQueue = new RockCardPanel();
            DataGridViewPending = new DataGridView();
            LabelApprovalEmpty = new Label();
            PanelApprovalDetail = new Panel();
            LabelApprovalDetail = new Label();
            CheckBoxQueuePublic = new RockToggle();
            RockBottomBar = new RockBottomBar();
            ButtonApprovalHelp = new RockPillButton();
            ButtonQueueApprove = new RockPillButton();
            ButtonQueueReject = new RockPillButton();
            ButtonQueueOpen = new RockPillButton();
            ButtonQueueRefresh = new RockPillButton();
            ButtonApprovalClose = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardQueue.SuspendLayout();
            PanelApprovalDetail.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)DataGridViewPending).BeginInit();
            RockBottomBar.SuspendLayout();
            SuspendLayout();

            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(1080, 64);
            RockHeaderBar.TabIndex = 0;

            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.FacilityApproval_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;

            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(810, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.FacilityApproval_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardQueue);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new Size(1080, 504);
            PanelBody.TabIndex = 1;

            CardQueue.BackColor = RockTheme.Card;
            CardQueue.Controls.Add(LabelApprovalEmpty);
            CardQueue.Controls.Add(DataGridViewPending);
            CardQueue.Controls.Add(PanelApprovalDetail);
            CardQueue.Controls.Add(CheckBoxQueuePublic);
            CardQueue.Dock = DockStyle.Fill;
            CardQueue.Location = new Point(12, 12);
            CardQueue.Name = "CardQueue";
            CardQueue.Size = new Size(1056, 480);
            CardQueue.TabIndex = 0;

            DataGridViewPending.BackgroundColor = RockTheme.Page;
            DataGridViewPending.BorderStyle = BorderStyle.FixedSingle;
            columnHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeaderStyle.BackColor = Color.FromArgb(226, 232, 240);
            columnHeaderStyle.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            columnHeaderStyle.ForeColor = RockTheme.Label;
            columnHeaderStyle.SelectionBackColor = Color.FromArgb(226, 232, 240);
            columnHeaderStyle.SelectionForeColor = RockTheme.Label;
            columnHeaderStyle.WrapMode = DataGridViewTriState.False;
            DataGridViewPending.ColumnHeadersDefaultCellStyle = columnHeaderStyle;
            DataGridViewPending.ColumnHeadersHeight = 40;
            DataGridViewPending.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            cellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            cellStyle.BackColor = Color.White;
            cellStyle.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            cellStyle.ForeColor = RockTheme.Label;
            cellStyle.SelectionBackColor = RockTheme.Header;
            cellStyle.SelectionForeColor = Color.White;
            cellStyle.WrapMode = DataGridViewTriState.False;
            DataGridViewPending.DefaultCellStyle = cellStyle;
            DataGridViewPending.EnableHeadersVisualStyles = false;
            DataGridViewPending.GridColor = RockTheme.CardBorder;
            DataGridViewPending.Location = new Point(16, 16);
            DataGridViewPending.Name = "DataGridViewPending";
            DataGridViewPending.RowHeadersWidth = 48;
            DataGridViewPending.RowTemplate.Height = 36;
            DataGridViewPending.Size = new Size(1024, 248);
            DataGridViewPending.TabIndex = 0;
            DataGridViewPending.SelectionChanged += DataGridViewPending_SelectionChanged;

            LabelApprovalEmpty.BackColor = Color.White;
            LabelApprovalEmpty.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelApprovalEmpty.ForeColor = RockTheme.Label;
            LabelApprovalEmpty.Location = new Point(28, 80);
            LabelApprovalEmpty.Name = "LabelApprovalEmpty";
            LabelApprovalEmpty.Size = new Size(700, 40);
            LabelApprovalEmpty.Text = Strings.FacilityApproval_LabelApprovalEmpty_Text;

            PanelApprovalDetail.AutoScroll = true;
            PanelApprovalDetail.BackColor = RockTheme.Card;
            PanelApprovalDetail.Controls.Add(LabelApprovalDetail);
            PanelApprovalDetail.Location = new Point(16, 276);
            PanelApprovalDetail.Name = "PanelApprovalDetail";
            PanelApprovalDetail.Size = new Size(600, 188);
            PanelApprovalDetail.TabIndex = 7;

            LabelApprovalDetail.AutoSize = true;
            LabelApprovalDetail.BackColor = RockTheme.Card;
            LabelApprovalDetail.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelApprovalDetail.ForeColor = RockTheme.Label;
            LabelApprovalDetail.Location = new Point(0, 0);
            LabelApprovalDetail.MaximumSize = new Size(560, 0);
            LabelApprovalDetail.Name = "LabelApprovalDetail";
            LabelApprovalDetail.Text = "";

            CheckBoxQueuePublic.AutoSize = false;
            CheckBoxQueuePublic.Enabled = false;
            CheckBoxQueuePublic.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckBoxQueuePublic.ForeColor = RockTheme.Label;
            CheckBoxQueuePublic.Location = new Point(630, 276);
            CheckBoxQueuePublic.Name = "CheckBoxQueuePublic";
            CheckBoxQueuePublic.Size = new Size(400, 56);
            CheckBoxQueuePublic.Text = Strings.FacilityApproval_CheckBoxQueuePublic_Text;
            CheckBoxQueuePublic.CheckedChanged += CheckBoxQueuePublic_CheckedChanged;

            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonApprovalHelp);
            RockBottomBar.Controls.Add(ButtonQueueApprove);
            RockBottomBar.Controls.Add(ButtonQueueReject);
            RockBottomBar.Controls.Add(ButtonQueueOpen);
            RockBottomBar.Controls.Add(ButtonQueueRefresh);
            RockBottomBar.Controls.Add(ButtonApprovalClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 568);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(1080, 72);
            RockBottomBar.TabIndex = 2;

            ButtonApprovalHelp.AccessibleName = Strings.FacilityApproval_ButtonApprovalHelp_AccessibleName;
            ButtonApprovalHelp.BackColor = RockTheme.Header;
            ButtonApprovalHelp.CenterText = true;
            ButtonApprovalHelp.FlatStyle = FlatStyle.Flat;
            ButtonApprovalHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonApprovalHelp.ForeColor = RockTheme.Danger;
            ButtonApprovalHelp.IsDanger = true;
            ButtonApprovalHelp.Location = new Point(780, 12);
            ButtonApprovalHelp.Name = "ButtonApprovalHelp";
            ButtonApprovalHelp.Size = new Size(120, 48);
            ButtonApprovalHelp.TabIndex = 6;
            ButtonApprovalHelp.TabStop = false;
            ButtonApprovalHelp.Text = Strings.FacilityApproval_ButtonApprovalHelp_Text;
            ButtonApprovalHelp.UseVisualStyleBackColor = false;
            ButtonApprovalHelp.Click += ButtonApprovalHelp_Click;

            ButtonQueueApprove.BackColor = RockTheme.Header;
            ButtonQueueApprove.CenterText = true;
            ButtonQueueApprove.FlatStyle = FlatStyle.Flat;
            ButtonQueueApprove.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonQueueApprove.ForeColor = Color.White;
            ButtonQueueApprove.IsPrimary = true;
            ButtonQueueApprove.Location = new Point(476, 12);
            ButtonQueueApprove.Name = "ButtonQueueApprove";
            ButtonQueueApprove.Size = new Size(160, 48);
            ButtonQueueApprove.TabIndex = 1;
            ButtonQueueApprove.Text = Strings.FacilityApproval_ButtonQueueApprove_Text;
            ButtonQueueApprove.UseVisualStyleBackColor = false;
            ButtonQueueApprove.Click += ButtonQueueApprove_Click;

            ButtonQueueReject.BackColor = RockTheme.Header;
            ButtonQueueReject.CenterText = true;
            ButtonQueueReject.FlatStyle = FlatStyle.Flat;
            ButtonQueueReject.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonQueueReject.ForeColor = RockTheme.Danger;
            ButtonQueueReject.IsDanger = true;
            ButtonQueueReject.Location = new Point(12, 12);
            ButtonQueueReject.Name = "ButtonQueueReject";
            ButtonQueueReject.Size = new Size(160, 48);
            ButtonQueueReject.TabIndex = 2;
            ButtonQueueReject.Text = Strings.FacilityApproval_ButtonQueueReject_Text;
            ButtonQueueReject.UseVisualStyleBackColor = false;
            ButtonQueueReject.Click += ButtonQueueReject_Click;

            ButtonQueueOpen.BackColor = RockTheme.Header;
            ButtonQueueOpen.CenterText = true;
            ButtonQueueOpen.FlatStyle = FlatStyle.Flat;
            ButtonQueueOpen.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonQueueOpen.ForeColor = RockTheme.Header;
            ButtonQueueOpen.IsLight = true;
            ButtonQueueOpen.Location = new Point(180, 12);
            ButtonQueueOpen.Name = "ButtonQueueOpen";
            ButtonQueueOpen.Size = new Size(120, 48);
            ButtonQueueOpen.TabIndex = 3;
            ButtonQueueOpen.Text = Strings.FacilityApproval_ButtonQueueOpen_Text;
            ButtonQueueOpen.UseVisualStyleBackColor = false;
            ButtonQueueOpen.Click += ButtonQueueOpen_Click;

            ButtonQueueRefresh.BackColor = RockTheme.Header;
            ButtonQueueRefresh.CenterText = true;
            ButtonQueueRefresh.FlatStyle = FlatStyle.Flat;
            ButtonQueueRefresh.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonQueueRefresh.ForeColor = RockTheme.Header;
            ButtonQueueRefresh.IsLight = true;
            ButtonQueueRefresh.Location = new Point(308, 12);
            ButtonQueueRefresh.Name = "ButtonQueueRefresh";
            ButtonQueueRefresh.Size = new Size(160, 48);
            ButtonQueueRefresh.TabIndex = 4;
            ButtonQueueRefresh.Text = Strings.FacilityApproval_ButtonQueueRefresh_Text;
            ButtonQueueRefresh.UseVisualStyleBackColor = false;
            ButtonQueueRefresh.Click += ButtonQueueRefresh_Click;

            ButtonApprovalClose.BackColor = RockTheme.Header;
            ButtonApprovalClose.CenterText = true;
            ButtonApprovalClose.DialogResult = DialogResult.Cancel;
            ButtonApprovalClose.FlatStyle = FlatStyle.Flat;
            ButtonApprovalClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonApprovalClose.ForeColor = RockTheme.Header;
            ButtonApprovalClose.IsLight = true;
            ButtonApprovalClose.Location = new Point(908, 12);
            ButtonApprovalClose.Name = "ButtonApprovalClose";
            ButtonApprovalClose.Size = new Size(160, 48);
            ButtonApprovalClose.TabIndex = 5;
            ButtonApprovalClose.Text = Strings.FacilityApproval_ButtonApprovalClose_Text;
            ButtonApprovalClose.UseVisualStyleBackColor = false;
            ButtonApprovalClose.Click += ButtonApprovalClose_Click;

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonApprovalClose;
            ClientSize = new Size(1080, 640);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = DataGridViewPending;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormFacilityApproval";
            StartPosition = FormStartPosition.CenterScreen;
            Text = Strings.FacilityApproval_Form_Text;
            TopMost = true;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            PanelApprovalDetail.ResumeLayout(false);
            PanelApprovalDetail.PerformLayout();
            CardQueue.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)DataGridViewPending).EndInit();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
