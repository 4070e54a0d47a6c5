/*
 * Shows the saved bulletin dates passed in by the caller as a read-only grid and lets the user
 * pick one. The choice comes back through SelectedDate and Action, with DialogResult.OK. The
 * archive flag picks the title, intro and help text, and decides whether Print and Email are
 * shown. Each grid row keeps its DateTime in Tag, and Choose maps the current row back to the list
 * and closes the dialog. Closing or pressing Escape ends with DialogResult.Cancel, which leaves
 * Action at its default and SelectedDate at today.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo.Forms
{
    /// Saved Bulletins window. It lists every saved bulletin date in a grid, so the user can open one,
    /// or, in archive mode, print or email it.
    public class FormBulletinSaved : Form
    {
        private readonly bool _archive;
        /// <summary>
        /// Private copy of the caller's dates. A null list leaves it empty, and an empty list
        /// disables the action buttons.
        /// </summary>
        private readonly List<DateTime> _dates = new List<DateTime>();

        private IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private Label LabelIntro;
        private DataGridView GridDates;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonOpen;
        private RockPillButton ButtonPrint;
        private RockPillButton ButtonEmail;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonClose;

        /// The date the user chose, once they chose one; today otherwise.
        public DateTime SelectedDate { get; private set; } = DateTime.Today;

        /// Which button the user pressed.
        public BulletinSavedAction Action { get; private set; }

        public FormBulletinSaved(bool archive, IReadOnlyList<DateTime> dates)
        {
            _archive = archive;
            if (dates != null) _dates.AddRange(dates);

            this.InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Makes Escape press Close, so it runs the same Cancel path as clicking the button.
            this.CancelButton = this.ButtonClose;

            string title = Strings.Get(archive ? "BulletinSaved_ArchiveTitle" : "BulletinSaved_DraftTitle");
            this.Text = title;
            this.LabelPageTitle.Text = title;
            this.LabelIntro.Text = Strings.Get(archive ? "BulletinSaved_ArchiveIntro" : "BulletinSaved_DraftIntro");

            // Print and Email are offered only in archive mode.
            this.ButtonPrint.Visible = archive;
            this.ButtonEmail.Visible = archive;
            // Email is enabled only for users who may update bulletins. ButtonEmail_Click checks
            // this again when the button is clicked.
            this.ButtonEmail.Enabled = UserContext.CanUpdate("Bulletin");

            this.GridDates.Columns.Add("Date", Strings.Get("Bulletin_ColumnDate"));
            foreach (DateTime date in this._dates)
            {
                // Rows.Add returns the new row's index, which is used to store the raw date in Tag
                // so the formatted text never has to be parsed back. The text uses the current
                // culture's day and month names.
                this.GridDates.Rows[this.GridDates.Rows.Add(date.ToString("dddd, MMMM d, yyyy", System.Globalization.CultureInfo.CurrentCulture))].Tag = date;
            }
            // With no dates, all three action buttons are disabled, overriding the permission
            // check above, so only Help and Close can be used.
            if (this.GridDates.Rows.Count == 0)
            {
                this.ButtonOpen.Enabled = false;
                this.ButtonPrint.Enabled = false;
                this.ButtonEmail.Enabled = false;
            }
        }

        #region Handlers

        private void ButtonOpen_Click(object sender, EventArgs e) => this.Choose(BulletinSavedAction.Open);

        private void ButtonPrint_Click(object sender, EventArgs e) => this.Choose(BulletinSavedAction.Print);

        private void ButtonEmail_Click(object sender, EventArgs e)
        {
            if (!UserContext.CanUpdate("Bulletin")) return;
            this.Choose(BulletinSavedAction.Email);
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            FormGeneralHelp.Show(this, this.Text, Strings.Get(_archive ? "BulletinSaved_ArchiveHelp" : "BulletinSaved_DraftHelp"),
                "Announcements", null, null);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #endregion

        private void Choose(BulletinSavedAction action)
        {
            // Duplicate dates do no harm, because IndexOf returns the first match and it holds the
            // same value.
            int index = this.GridDates.CurrentRow?.Tag is DateTime rowDate ? this._dates.IndexOf(rowDate) : -1;
            // The grid shows one row per entry of _dates and users cannot add or delete rows; each
            // row carries its own date in Tag, so sorting does not change which date it maps to; the
            // range check covers having no current row.
            if (index < 0 || index >= this._dates.Count)
            {
                // If there is no current row, or the row's Tag is not in _dates, a prompt is shown
                // and the dialog stays open.
                OwnedDialog.ShowMessage(this, Strings.Get("Bulletin_PickDate"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Both properties are set before DialogResult, so the caller can read them once
            // ShowDialog returns OK.
            this.SelectedDate = this._dates[index];
            this.Action = action;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #region Form generated and property code

        /// <summary>Clean up any resources being used.</summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// PanelBody is added to Controls before the two docked bars so that its Fill docking takes
        /// the space they leave.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            LabelIntro = new Label();
            GridDates = new DataGridView();
            RockBottomBar = new RockBottomBar();
            ButtonOpen = new RockPillButton();
            ButtonPrint = new RockPillButton();
            ButtonEmail = new RockPillButton();
            ButtonHelp = new RockPillButton();
            ButtonClose = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)GridDates).BeginInit();
            RockBottomBar.SuspendLayout();
            base.SuspendLayout();
            // RockHeaderBar
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(900, 64);
            // LabelBrand
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.Text = "LorleVel™";
            // LabelPageTitle
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(260, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(620, 36);
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            // PanelBody
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(LabelIntro);
            PanelBody.Controls.Add(GridDates);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(900, 472);
            // LabelIntro
            LabelIntro.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelIntro.ForeColor = RockTheme.Label;
            LabelIntro.Location = new Point(16, 8);
            LabelIntro.Name = "LabelIntro";
            LabelIntro.Size = new Size(868, 48);
            // GridDates
            GridDates.AllowUserToAddRows = false;
            GridDates.AllowUserToDeleteRows = false;
            GridDates.BackgroundColor = RockTheme.Page;
            GridDates.BorderStyle = BorderStyle.None;
            GridDates.Location = new Point(16, 64);
            GridDates.Name = "GridDates";
            GridDates.ReadOnly = true;
            GridDates.RowHeadersVisible = false;
            GridDates.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            GridDates.Size = new Size(868, 390);
            // ButtonOpen
            ButtonOpen.CenterText = true;
            ButtonOpen.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonOpen.IsPrimary = true;
            ButtonOpen.Location = new Point(16, 12);
            ButtonOpen.Name = "ButtonOpen";
            ButtonOpen.Size = new Size(140, 48);
            ButtonOpen.Text = Strings.Get("Bulletin_ButtonOpen_Text");
            ButtonOpen.Click += ButtonOpen_Click;
            // ButtonPrint
            ButtonPrint.CenterText = true;
            ButtonPrint.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonPrint.ForeColor = RockTheme.Header;
            ButtonPrint.IsLight = true;
            ButtonPrint.Location = new Point(168, 12);
            ButtonPrint.Name = "ButtonPrint";
            ButtonPrint.Size = new Size(120, 48);
            ButtonPrint.Text = Strings.Bulletin_ButtonPrint_Text;
            ButtonPrint.Click += ButtonPrint_Click;
            // ButtonEmail
            ButtonEmail.CenterText = true;
            ButtonEmail.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonEmail.ForeColor = RockTheme.Header;
            ButtonEmail.IsLight = true;
            ButtonEmail.Location = new Point(300, 12);
            ButtonEmail.Name = "ButtonEmail";
            ButtonEmail.Size = new Size(160, 48);
            ButtonEmail.Text = Strings.Get("Bulletin_ButtonEmail_Text");
            ButtonEmail.Click += ButtonEmail_Click;
            // ButtonHelp
            ButtonHelp.CenterText = true;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonHelp.ForeColor = RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(616, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.Text = Strings.Bulletin_ButtonHelp_Text;
            ButtonHelp.Click += ButtonHelp_Click;
            // ButtonClose
            ButtonClose.CenterText = true;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.ForeColor = RockTheme.Header;
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(744, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(140, 48);
            ButtonClose.Text = Strings.Bulletin_ButtonClose_Text;
            ButtonClose.Click += ButtonClose_Click;
            // RockBottomBar
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonOpen);
            RockBottomBar.Controls.Add(ButtonPrint);
            RockBottomBar.Controls.Add(ButtonEmail);
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Location = new Point(0, 536);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(900, 72);
            // FormBulletinSaved
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            ClientSize = new Size(900, 608);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormBulletinSaved";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            RockHeaderBar.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)GridDates).EndInit();
            base.ResumeLayout(false);
        }
        #endregion

    }
}
