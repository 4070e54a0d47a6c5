/*
 * Shows the account backups view in a fixed dialog above a bar with schedule and close buttons; a
 * schedule saved with OK reloads the view.
 */
#nullable disable
using PrineZo.UI;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    public class FormAccountBackups : Form
    {
        private System.ComponentModel.IContainer components;
        private AccountBackupsView ViewBackups;
        private RockBottomBar BottomBar;
        private RockPillButton ButtonSchedule;
        private RockPillButton ButtonClose;

        public FormAccountBackups()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
        }

        /// <summary>
        /// Close is called directly so the button also ends the window when it is shown modeless.
        /// Its DialogResult alone closes only a modal dialog.
        /// </summary>
        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        // The church backup's schedule, folders and keep counts in one window; the view shows
        // what it saved.
        private void ButtonSchedule_Click(object sender, EventArgs e)
        {
            using var form = new FormBackupSchedule();
            // Any result other than OK leaves the view as it was, and the using disposes the
            // schedule form once the call returns.
            if (OwnedDialog.Show(this, form) == DialogResult.OK) ViewBackups.Reload();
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
        /// Laid out at 96 DPI and scaled from there: the view fills the top 640 of the 1040 by 720
        /// client area, the bar the last 80, and the buttons end at 856 and 1028, 12 pixels apart
        /// and from the edge.
        /// </summary>
        private void InitializeComponent()
        {
            ViewBackups = new AccountBackupsView();
            BottomBar = new RockBottomBar();
            ButtonSchedule = new RockPillButton();
            ButtonClose = new RockPillButton();
            BottomBar.SuspendLayout();
            SuspendLayout();
            //
            // ViewBackups
            //
            ViewBackups.Location = new Point(0, 0);
            ViewBackups.Name = "ViewBackups";
            ViewBackups.Size = new Size(1040, 640);
            //
            // BottomBar
            //
            BottomBar.BackColor = Color.FromArgb(15, 37, 71);
            BottomBar.Controls.Add(ButtonSchedule);
            BottomBar.Controls.Add(ButtonClose);
            BottomBar.Location = new Point(0, 640);
            BottomBar.Name = "BottomBar";
            BottomBar.Size = new Size(1040, 80);
            //
            // ButtonSchedule
            //
            ButtonSchedule.AutoSize = false;
            ButtonSchedule.CenterText = true;
            ButtonSchedule.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonSchedule.IsLight = true;
            ButtonSchedule.Location = new Point(616, 16);
            ButtonSchedule.Name = "ButtonSchedule";
            ButtonSchedule.Size = new Size(240, 48);
            ButtonSchedule.Text = Strings.BackupSchedule_Form_Text;
            ButtonSchedule.Click += new EventHandler(ButtonSchedule_Click);
            //
            // ButtonClose
            //
            ButtonClose.AutoSize = false;
            ButtonClose.CenterText = true;
            ButtonClose.DialogResult = DialogResult.Cancel;
            ButtonClose.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(868, 16);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.Text = Strings.HostedBackups_ButtonClose_Text;
            ButtonClose.Click += new EventHandler(ButtonClose_Click);
            //
            // FormAccountBackups
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(1040, 720);
            Controls.Add(ViewBackups);
            Controls.Add(BottomBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormAccountBackups";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.AccountBackups_Tab;
            BottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
