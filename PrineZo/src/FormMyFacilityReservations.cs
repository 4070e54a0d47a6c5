/*
 * Lists the signed-in person's facility reservations and lets them open, create, refresh or delete
 * them. Reload fetches rows for FacilityReservationWorkflow.CurrentPersonId from
 * ReservationsDatabase into _reservations and writes one list box line per row, so a list box
 * index is also an index into _reservations. Each action reads SelectedIndex and uses the
 * reservation at that index. Opening a reservation shows FormFacilityReservation as a modal dialog
 * and reloads once it closes. Delete is enabled only while the selected reservation is Rejected or
 * Cancelled, and the click handler checks that rule and ownership again before touching the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    public class FormMyFacilityReservations : Form
    {
        private System.ComponentModel.IContainer components;
        private UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private UI.RockCardPanel CardMine;
        private ListBox ListBoxReservations;
        private System.Windows.Forms.Label LabelEmpty;
        private UI.RockBottomBar RockBottomBar;
        private UI.RockPillButton ButtonMyReservationsHelp;
        private UI.RockPillButton ButtonNewRequest;
        private UI.RockPillButton ButtonOpenReservation;
        private UI.RockPillButton ButtonRefreshReservations;
        private UI.RockPillButton ButtonDeleteReservation;
        private UI.RockPillButton ButtonMyReservationsClose;

        /// <summary>
        /// Kept in step with ListBoxReservations.Items: entry i is the reservation shown on line i.
        /// Reload replaces the whole list.
        /// </summary>
        private List<ReservationsDatabase.FacilityReservation> _reservations = new List<ReservationsDatabase.FacilityReservation>();

        public FormMyFacilityReservations()
        {
            InitializeComponent();
            UI.LorleVelToolTips.Attach(this);
            UI.RockMnemonic.Apply(this);
            // Reload runs after InitializeComponent because it fills controls that
            // InitializeComponent creates.
            Reload();
        }

        private void Reload()
        {
            int personId = FacilityReservationWorkflow.CurrentPersonId;
            ReservationsDatabase db = new ReservationsDatabase();
            // A person id of zero or less gets an empty list and no database query.
            _reservations = personId > 0
                ? db.GetReservationsForPerson(personId)
                : new List<ReservationsDatabase.FacilityReservation>();

            // After clearing, no item is selected, so the UpdateDeleteButton call at the end
            // disables Delete until the user picks a row.
            ListBoxReservations.Items.Clear();
            foreach (ReservationsDatabase.FacilityReservation reservation in _reservations)
            {
                ListBoxReservations.Items.Add(FacilityReservationWorkflow.ListLine(reservation));
            }

            // The empty label and the list box are shown in turn: with 0 rows only the label is
            // visible, with 1 or more only the list.
            LabelEmpty.Visible = _reservations.Count == 0;
            ListBoxReservations.Visible = _reservations.Count > 0;
            UpdateDeleteButton();
        }

        /// <summary>
        /// Status must equal "Rejected" or "Cancelled" exactly, with ordinal comparison, so a
        /// different casing or any other status cannot be deleted here.
        /// </summary>
        private static bool CanDelete(ReservationsDatabase.FacilityReservation reservation)
        {
            return string.Equals(reservation.Status, "Rejected", StringComparison.Ordinal) ||
                string.Equals(reservation.Status, "Cancelled", StringComparison.Ordinal);
        }

        private void UpdateDeleteButton()
        {
            int index = ListBoxReservations.SelectedIndex;
            // The bounds check keeps a selection from indexing past _reservations. For example,
            // index 2 with 2 reservations gives false, and Delete stays disabled.
            bool canDelete = index >= 0 && index < _reservations.Count && CanDelete(_reservations[index]);
            ButtonDeleteReservation.Enabled = canDelete;
            UI.LorleVelToolTips.Set(
                ButtonDeleteReservation,
                canDelete ? "MyFacilityReservations_ButtonDeleteReservation_ToolTip" : "MyFacilityReservations_ButtonDeleteReservation_OffToolTip",
                true);
        }

        private void OpenReservation(int reservationId)
        {
            // The using block disposes the dialog. Reload runs after ShowDialogInFront returns, so
            // changes made in the dialog appear in the list.
            using (FormFacilityReservation form = new FormFacilityReservation(reservationId))
            {
                PrineZoMain.Instance.ConditionallyOpenVirtualKeyboard(form);
                OwnedDialog.ShowDialogInFront(this, form);
                Reload();
            }
        }

        private void ButtonNewRequest_Click(object sender, EventArgs e)
        {
            // Passes 0 where ButtonOpenReservation passes the selected row's ReservationId.
            OpenReservation(0);
        }

        private void ButtonOpenReservation_Click(object sender, EventArgs e)
        {
            int index = ListBoxReservations.SelectedIndex;
            if (index < 0)
            {
                PrineZoMain.Instance.PromptForResponse("My Reservations", "Select a reservation first.", "Continue");
                return;
            }

            // The index is read from _reservations, so the list lines must stay in the same order
            // as _reservations.
            OpenReservation(_reservations[index].ReservationId);
        }

        private void ListBoxReservations_DoubleClick(object sender, EventArgs e)
        {
            int index = ListBoxReservations.SelectedIndex;
            if (index >= 0)
            {
                OpenReservation(_reservations[index].ReservationId);
            }
        }

        private void ListBoxReservations_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateDeleteButton();
        }

        private void ButtonDeleteReservation_Click(object sender, EventArgs e)
        {
            int index = ListBoxReservations.SelectedIndex;
            // Checks the selection and status again in case the button's enabled state no longer
            // matches them. On failure it only refreshes the button.
            if (index < 0 || index >= _reservations.Count || !CanDelete(_reservations[index]))
            {
                UpdateDeleteButton();
                return;
            }

            ReservationsDatabase.FacilityReservation reservation = _reservations[index];
            DialogResult confirmation = OwnedDialog.ShowMessage(
                this,
                Strings.Get("MyFacilityReservations_DeleteConfirm"),
                Text,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);
            if (confirmation != DialogResult.Yes)
            {
                return;
            }

            int personId = FacilityReservationWorkflow.CurrentPersonId;
            // Only the signed-in requester may delete. A mismatch is logged and reported without a
            // database call.
            if (personId <= 0 || reservation.RequestedByPersonId != personId)
            {
                SimpleFileLogger.LogWarning(
                    "Reservation " + reservation.ReservationId + " was not deleted because it is not the signed-in person's request.");
                OwnedDialog.ShowMessage(
                    this,
                    Strings.Get("MyFacilityReservations_DeleteFailed"),
                    Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            bool deleted = false;
            // An exception is logged and leaves deleted false, so the user sees the same failure
            // message as when the call returns false.
            try
            {
                ReservationsDatabase db = new ReservationsDatabase();
                deleted = db.DeleteOwnRejectedOrCancelled(reservation.ReservationId, personId);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Reservation " + reservation.ReservationId + " could not be deleted.", ex);
            }

            if (!deleted)
            {
                SimpleFileLogger.LogWarning("Reservation " + reservation.ReservationId + " was not deleted.");
                OwnedDialog.ShowMessage(
                    this,
                    Strings.Get("MyFacilityReservations_DeleteFailed"),
                    Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }

            // Reload runs after both success and failure, so the list matches the database and the
            // stale selection is cleared.
            Reload();
        }

        private void ButtonRefreshReservations_Click(object sender, EventArgs e)
        {
            Reload();
        }

        private void ButtonMyReservationsHelp_Click(object sender, EventArgs e)
        {
            HelpForms.FormFacilitiesHelp.Show(
                this,
                "My Reservations",
                "This list shows reservations you requested.\r\n\r\n" +
                "Open one to change it or cancel it. Pending and rejected requests can be edited and submitted again.\r\n\r\n" +
                "If an approved reservation's time or rooms change, it goes back to pending and is removed from the facilities calendar and the public church calendar until it is approved again.",
                "My reservations and the schedule");
        }

        private void ButtonMyReservationsClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a header bar, a body card in which the empty label and the list box share space,
        /// and a bottom bar of buttons. Delete starts disabled until UpdateDeleteButton enables it.
        /// Close is the CancelButton, so Escape closes the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.RockHeaderBar = new UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.CardMine = new UI.RockCardPanel();
            this.ListBoxReservations = new System.Windows.Forms.ListBox();
            this.LabelEmpty = new System.Windows.Forms.Label();
            this.RockBottomBar = new UI.RockBottomBar();
            this.ButtonMyReservationsHelp = new UI.RockPillButton();
            this.ButtonNewRequest = new UI.RockPillButton();
            this.ButtonOpenReservation = new UI.RockPillButton();
            this.ButtonRefreshReservations = new UI.RockPillButton();
            this.ButtonDeleteReservation = new UI.RockPillButton();
            this.ButtonMyReservationsClose = new UI.RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.CardMine.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            //
            // RockHeaderBar
            //
            this.RockHeaderBar.BackColor = UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = UI.RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(1080, 64);
            this.RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            this.LabelBrand.BackColor = UI.RockTheme.Header;
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelBrand.ForeColor = UI.RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(220, 32);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = Strings.MyFacilityReservations_LabelBrand_Text;
            this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            this.LabelPageTitle.BackColor = UI.RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelPageTitle.ForeColor = UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(250, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(810, 40);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = Strings.MyFacilityReservations_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            this.PanelBody.BackColor = UI.RockTheme.Page;
            this.PanelBody.Controls.Add(this.CardMine);
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Padding = new System.Windows.Forms.Padding(12);
            this.PanelBody.Size = new System.Drawing.Size(1080, 504);
            this.PanelBody.TabIndex = 1;
            //
            // CardMine
            //
            this.CardMine.BackColor = UI.RockTheme.Card;
            this.CardMine.Controls.Add(this.LabelEmpty);
            this.CardMine.Controls.Add(this.ListBoxReservations);
            this.CardMine.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CardMine.Location = new System.Drawing.Point(12, 12);
            this.CardMine.Name = "CardMine";
            this.CardMine.Size = new System.Drawing.Size(1056, 480);
            this.CardMine.TabIndex = 0;
            //
            // ListBoxReservations
            //
            this.ListBoxReservations.BackColor = System.Drawing.Color.White;
            this.ListBoxReservations.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ListBoxReservations.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ListBoxReservations.ForeColor = UI.RockTheme.Label;
            this.ListBoxReservations.IntegralHeight = false;
            this.ListBoxReservations.Location = new System.Drawing.Point(16, 16);
            this.ListBoxReservations.Name = "ListBoxReservations";
            this.ListBoxReservations.Size = new System.Drawing.Size(1024, 448);
            this.ListBoxReservations.TabIndex = 0;
            this.ListBoxReservations.DoubleClick += new System.EventHandler(this.ListBoxReservations_DoubleClick);
            this.ListBoxReservations.SelectedIndexChanged += new System.EventHandler(this.ListBoxReservations_SelectedIndexChanged);
            //
            // LabelEmpty
            //
            this.LabelEmpty.BackColor = System.Drawing.Color.White;
            this.LabelEmpty.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelEmpty.ForeColor = UI.RockTheme.Label;
            this.LabelEmpty.Location = new System.Drawing.Point(28, 64);
            this.LabelEmpty.Name = "LabelEmpty";
            this.LabelEmpty.Size = new System.Drawing.Size(700, 40);
            this.LabelEmpty.Text = Strings.MyFacilityReservations_LabelEmpty_Text;
            //
            // RockBottomBar
            //
            this.RockBottomBar.BackColor = UI.RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonMyReservationsHelp);
            this.RockBottomBar.Controls.Add(this.ButtonNewRequest);
            this.RockBottomBar.Controls.Add(this.ButtonOpenReservation);
            this.RockBottomBar.Controls.Add(this.ButtonRefreshReservations);
            this.RockBottomBar.Controls.Add(this.ButtonDeleteReservation);
            this.RockBottomBar.Controls.Add(this.ButtonMyReservationsClose);
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.ForeColor = UI.RockTheme.HeaderText;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 568);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(1080, 72);
            this.RockBottomBar.TabIndex = 2;
            //
            // ButtonMyReservationsHelp
            //
            this.ButtonMyReservationsHelp.AccessibleName = Strings.MyFacilityReservations_ButtonMyReservationsHelp_AccessibleName;
            this.ButtonMyReservationsHelp.BackColor = UI.RockTheme.Header;
            this.ButtonMyReservationsHelp.CenterText = true;
            this.ButtonMyReservationsHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonMyReservationsHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonMyReservationsHelp.ForeColor = UI.RockTheme.Danger;
            this.ButtonMyReservationsHelp.IsDanger = true;
            this.ButtonMyReservationsHelp.Location = new System.Drawing.Point(780, 12);
            this.ButtonMyReservationsHelp.Name = "ButtonMyReservationsHelp";
            this.ButtonMyReservationsHelp.Size = new System.Drawing.Size(120, 48);
            this.ButtonMyReservationsHelp.TabIndex = 5;
            this.ButtonMyReservationsHelp.TabStop = false;
            this.ButtonMyReservationsHelp.Text = Strings.MyFacilityReservations_ButtonMyReservationsHelp_Text;
            this.ButtonMyReservationsHelp.UseVisualStyleBackColor = false;
            this.ButtonMyReservationsHelp.Click += new System.EventHandler(this.ButtonMyReservationsHelp_Click);
            //
            // ButtonNewRequest
            //
            this.ButtonNewRequest.BackColor = UI.RockTheme.Header;
            this.ButtonNewRequest.CenterText = true;
            this.ButtonNewRequest.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonNewRequest.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonNewRequest.ForeColor = System.Drawing.Color.White;
            this.ButtonNewRequest.IsPrimary = true;
            this.ButtonNewRequest.Location = new System.Drawing.Point(294, 12);
            this.ButtonNewRequest.Name = "ButtonNewRequest";
            this.ButtonNewRequest.Size = new System.Drawing.Size(200, 48);
            this.ButtonNewRequest.TabIndex = 1;
            this.ButtonNewRequest.Text = Strings.MyFacilityReservations_ButtonNewRequest_Text;
            this.ButtonNewRequest.UseVisualStyleBackColor = false;
            this.ButtonNewRequest.Click += new System.EventHandler(this.ButtonNewRequest_Click);
            //
            // ButtonDeleteReservation
            //
            this.ButtonDeleteReservation.BackColor = UI.RockTheme.Header;
            this.ButtonDeleteReservation.CenterText = true;
            this.ButtonDeleteReservation.Enabled = false;
            this.ButtonDeleteReservation.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonDeleteReservation.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonDeleteReservation.ForeColor = UI.RockTheme.Header;
            this.ButtonDeleteReservation.IsLight = true;
            this.ButtonDeleteReservation.Location = new System.Drawing.Point(506, 12);
            this.ButtonDeleteReservation.Name = "ButtonDeleteReservation";
            this.ButtonDeleteReservation.Size = new System.Drawing.Size(160, 48);
            this.ButtonDeleteReservation.TabIndex = 6;
            this.ButtonDeleteReservation.Text = Strings.Get("MyFacilityReservations_ButtonDeleteReservation_Text");
            this.ButtonDeleteReservation.UseVisualStyleBackColor = false;
            this.ButtonDeleteReservation.Click += new System.EventHandler(this.ButtonDeleteReservation_Click);
            //
            // ButtonOpenReservation
            //
            this.ButtonOpenReservation.BackColor = UI.RockTheme.Header;
            this.ButtonOpenReservation.CenterText = true;
            this.ButtonOpenReservation.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonOpenReservation.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonOpenReservation.ForeColor = UI.RockTheme.Header;
            this.ButtonOpenReservation.IsLight = true;
            this.ButtonOpenReservation.Location = new System.Drawing.Point(12, 12);
            this.ButtonOpenReservation.Name = "ButtonOpenReservation";
            this.ButtonOpenReservation.Size = new System.Drawing.Size(110, 48);
            this.ButtonOpenReservation.TabIndex = 2;
            this.ButtonOpenReservation.Text = Strings.MyFacilityReservations_ButtonOpenReservation_Text;
            this.ButtonOpenReservation.UseVisualStyleBackColor = false;
            this.ButtonOpenReservation.Click += new System.EventHandler(this.ButtonOpenReservation_Click);
            //
            // ButtonRefreshReservations
            //
            this.ButtonRefreshReservations.BackColor = UI.RockTheme.Header;
            this.ButtonRefreshReservations.CenterText = true;
            this.ButtonRefreshReservations.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonRefreshReservations.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonRefreshReservations.ForeColor = UI.RockTheme.Header;
            this.ButtonRefreshReservations.IsLight = true;
            this.ButtonRefreshReservations.Location = new System.Drawing.Point(134, 12);
            this.ButtonRefreshReservations.Name = "ButtonRefreshReservations";
            this.ButtonRefreshReservations.Size = new System.Drawing.Size(148, 48);
            this.ButtonRefreshReservations.TabIndex = 3;
            this.ButtonRefreshReservations.Text = Strings.MyFacilityReservations_ButtonRefreshReservations_Text;
            this.ButtonRefreshReservations.UseVisualStyleBackColor = false;
            this.ButtonRefreshReservations.Click += new System.EventHandler(this.ButtonRefreshReservations_Click);
            //
            // ButtonMyReservationsClose
            //
            this.ButtonMyReservationsClose.BackColor = UI.RockTheme.Header;
            this.ButtonMyReservationsClose.CenterText = true;
            this.ButtonMyReservationsClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonMyReservationsClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonMyReservationsClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonMyReservationsClose.ForeColor = UI.RockTheme.Header;
            this.ButtonMyReservationsClose.IsLight = true;
            this.ButtonMyReservationsClose.Location = new System.Drawing.Point(908, 12);
            this.ButtonMyReservationsClose.Name = "ButtonMyReservationsClose";
            this.ButtonMyReservationsClose.Size = new System.Drawing.Size(160, 48);
            this.ButtonMyReservationsClose.TabIndex = 4;
            this.ButtonMyReservationsClose.Text = Strings.MyFacilityReservations_ButtonMyReservationsClose_Text;
            this.ButtonMyReservationsClose.UseVisualStyleBackColor = false;
            this.ButtonMyReservationsClose.Click += new System.EventHandler(this.ButtonMyReservationsClose_Click);
            //
            // FormMyFacilityReservations
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = UI.RockTheme.Page;
            this.CancelButton = this.ButtonMyReservationsClose;
            this.ClientSize = new System.Drawing.Size(1080, 640);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.ActiveControl = this.ListBoxReservations;
            this.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMyFacilityReservations";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = Strings.MyFacilityReservations_Form_Text;
            this.TopMost = true;
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.CardMine.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
