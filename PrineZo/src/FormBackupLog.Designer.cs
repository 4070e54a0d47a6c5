using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrineZo.UI;



namespace PrineZo
{
    public class FormBackupLog : Form
    {
        private bool _sample;

        // Selection changes bounce back from the filter boxes while they are filled.
        private bool _filling;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private RockHeaderBar HeaderBar;

        /// <summary>Header text.</summary>
        private System.Windows.Forms.Label LabelHeader;

        /// <summary>White card that holds the filters and the list.</summary>
        private RockCardPanel CardLog;

        /// <summary>Label for the result filter box.</summary>
        private System.Windows.Forms.Label LabelResult;

        /// <summary>Result filter (all, backed up, failed, skipped, cancelled).</summary>
        private System.Windows.Forms.ComboBox ComboResult;

        /// <summary>Label for the location filter box.</summary>
        private System.Windows.Forms.Label LabelLocation;

        /// <summary>Location filter (all, or one recorded destination).</summary>
        private System.Windows.Forms.ComboBox ComboLocation;

        /// <summary>The recorded events. A sample for looks, the saved log when the window opens.</summary>
        private System.Windows.Forms.ListView ListViewEvents;

        /// <summary>Bottom bar holding the close button.</summary>
        private RockBottomBar BottomBar;

        // The export button sits before close in code so that Tab moves export to close the way it does in the other forms,
        // however the bottom bar lays the close button out on the right.
        private RockPillButton ButtonExport;

        private RockPillButton ButtonClose;

        /// <summary>The entries currently loaded, so the filters can narrow them without reading the file again.</summary>
        private readonly List<BackupLogEntry> _rows = new();

        /// <summary>Creates the window and names the columns.</summary>
        public FormBackupLog()
        {
            InitializeComponent();

            PrineZo.UI.LorleVelToolTips.Attach(this);

            ListViewEvents.Columns.Add(Strings.Backup_ColumnDate, 160);
            ListViewEvents.Columns.Add(Strings.Backup_ColumnType, 130);
            ListViewEvents.Columns.Add(Strings.Backup_LogLocation, 200);
            ListViewEvents.Columns.Add(Strings.Backup_LogSize, 90);
            ListViewEvents.Columns.Add(Strings.Backup_LogResult, 110);
            ListViewEvents.Columns.Add(Strings.Backup_LogDetail, 280);
        }

        /// <summary>The filters and one row of each result, for the picture. The rows are written out rather than read from the log so the picture is the same on every computer.</summary>
        public static void ShowSample(Form owner)
        {
            FormBackupLog form = new()
            {
                _sample = true,
            };

            form.ComboResult.Items.Add(Strings.Backup_LogAll);
            form.ComboResult.Items.Add(Strings.Backup_LogOk);
            form.ComboResult.Items.Add(Strings.Backup_LogFailed);
            form.ComboResult.Items.Add(Strings.Backup_LogSkipped);
            form.ComboResult.SelectedIndex = 0;

            form.ComboLocation.Items.Add(Strings.Backup_LogAll);
            form.ComboLocation.Items.Add(@"D:\LorleVel Backups");
            form.ComboLocation.Items.Add(@"E:\USB Backups");
            form.ComboLocation.SelectedIndex = 0;

            form.ListViewEvents.Items.Add(new ListViewItem([
                "2026-10-11 2:00 AM", Strings.Backup_LogKindBackup, @"D:\LorleVel Backups", "2.4 MB", Strings.Backup_LogOk, "",
            ]));

            form.ListViewEvents.Items.Add(new ListViewItem([
                "2026-10-11 2:00 AM", Strings.Backup_LogKindCopy, @"E:\USB Backups", "2.4 MB", Strings.Backup_LogSkipped, Strings.Backup_LogMissing,
            ]));

            form.ListViewEvents.Items.Add(new ListViewItem([
                "2026-10-11 2:01 AM", Strings.Backup_LogKindPrune, @"D:\LorleVel Backups", "1.1 MB", Strings.Backup_LogOk, "grace-2025-10-11-0200.swbak",
            ]));

            ScreenshotSampleWindow.Show(form, owner);
        }

        private void FormBackupLog_Shown(object sender, System.EventArgs e)
        {
            if (_sample)
            {
                return;
            }

            _rows.Clear();
            _rows.AddRange(BackupLog.Load());
            FillFilters();
            ShowRows();
        }

        private void ComboResult_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (_sample || _filling)
            {
                return;
            }

            ShowRows();
        }

        private void ComboLocation_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (_sample || _filling)
            {
                return;
            }

            ShowRows();
        }

        /// <summary>Copies what is on the screen (the filters are included) into a csv the user picks.</summary>
        private void ButtonExport_Click(object sender, System.EventArgs e)
        {
            if (_sample)
            {
                return;
            }

            using SaveFileDialog save = new()
            {
                Filter = Strings.Backup_LogCsvFilter,
                FileName = "backup-log.csv",
                AddExtension = true,
                DefaultExt = "csv",
            };

            if (OwnedDialog.ShowFileDialog(this, save) != DialogResult.OK)
            {
                return;
            }

            try
            {
                // Written as UTF-8 without a byte-order mark.
                File.WriteAllText(save.FileName, BackupLog.ToCsv(BackupLog.Filter(_rows, ResultCode(), LocationCode())), new System.Text.UTF8Encoding(false));
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.WriteError("The backup log could not be exported. " + BackupPrivacy.PublicError(ex), null);
                OwnedDialog.ShowMessage(this, Strings.Backup_LogExportFailed, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void ButtonClose_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>Builds both filter lists from what has been recorded, and keeps the shown choice when it is still there.</summary>
        private void FillFilters()
        {
            _filling = true;

            string result = ResultCode();
            string location = LocationCode();

            ComboResult.Items.Clear();
            ComboResult.Items.Add(new FilterChoice(string.Empty, Strings.Backup_LogAll));
            ComboResult.Items.Add(new FilterChoice("ok", Strings.Backup_LogOk));
            ComboResult.Items.Add(new FilterChoice("failed", Strings.Backup_LogFailed));
            ComboResult.Items.Add(new FilterChoice("skipped", Strings.Backup_LogSkipped));
            ComboResult.Items.Add(new FilterChoice("cancelled", Strings.Backup_LogCancelled));
            SelectChoice(ComboResult, result);

            ComboLocation.Items.Clear();
            ComboLocation.Items.Add(new FilterChoice(string.Empty, Strings.Backup_LogAll));
            foreach (string place in _rows.Select(row => row.Location).Where(place => place.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(place => place, StringComparer.OrdinalIgnoreCase))
            {
                ComboLocation.Items.Add(new FilterChoice(place, place));
            }

            SelectChoice(ComboLocation, location);

            _filling = false;
        }

        /// <summary>Selects the choice with this code, or the first one when it is not in the list any more.</summary>
        private static void SelectChoice(ComboBox combo, string code)
        {
            for (int index = 0; index < combo.Items.Count; index++)
            {
                if (combo.Items[index] is FilterChoice choice && string.Equals(choice.Code, code, StringComparison.OrdinalIgnoreCase))
                {
                    combo.SelectedIndex = index;
                    return;
                }
            }

            combo.SelectedIndex = combo.Items.Count > 0 ? 0 : -1;
        }

        /// <summary>Fills the list with the events the two filters keep.</summary>
        private void ShowRows()
        {
            ListViewEvents.BeginUpdate();
            ListViewEvents.Items.Clear();

            IReadOnlyList<BackupLogEntry> rows = BackupLog.Filter(_rows, ResultCode(), LocationCode());

            if (rows.Count == 0)
            {
                ListViewEvents.Items.Add(new ListViewItem([Strings.Backup_LogEmpty, "", "", "", "", ""]));
            }
            else
            {
                foreach (BackupLogEntry row in rows)
                {
                    ListViewEvents.Items.Add(new ListViewItem([
                        BackupLog.WhenText(row),
                        BackupLog.KindText(row.Kind),
                        row.Location,
                        BackupLog.SizeText(row.Bytes),
                        BackupLog.ResultText(row.Result),
                        BackupLog.DetailText(row.Detail),
                    ]));
                }
            }

            ListViewEvents.EndUpdate();
        }

        /// <summary>The result filter's code (<see cref="BackupLogEntry.Result"/> or string.Empty for all).</summary>
        private string ResultCode()
        {
            return ComboResult.SelectedItem is FilterChoice choice ? choice.Code : string.Empty;
        }

        /// <summary>The location filter's code (a location, or string.Empty for all).</summary>
        private string LocationCode()
        {
            return ComboLocation.SelectedItem is FilterChoice choice ? choice.Code : string.Empty;
        }

        /// <summary>A filter box entry: the code a filter reads and the text it shows.</summary>
        private sealed class FilterChoice(string code, string label)
        {
            /// <summary>What the filter compares with (an empty string for all).</summary>
            public string Code { get; } = code ?? string.Empty;

            /// <summary>What the box shows.</summary>
            public string Label { get; } = label ?? string.Empty;

            public override string ToString()
            {
                return Label;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            HeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelHeader = new System.Windows.Forms.Label();
            CardLog = new PrineZo.UI.RockCardPanel();
            LabelResult = new System.Windows.Forms.Label();
            ComboResult = new System.Windows.Forms.ComboBox();
            LabelLocation = new System.Windows.Forms.Label();
            ComboLocation = new System.Windows.Forms.ComboBox();
            ListViewEvents = new System.Windows.Forms.ListView();
            BottomBar = new PrineZo.UI.RockBottomBar();
            ButtonExport = new PrineZo.UI.RockPillButton();
            ButtonClose = new PrineZo.UI.RockPillButton();
            HeaderBar.SuspendLayout();
            CardLog.SuspendLayout();
            BottomBar.SuspendLayout();
            SuspendLayout();
            //
            // HeaderBar
            //
            HeaderBar.BackColor = System.Drawing.Color.FromArgb(15, 37, 71);
            HeaderBar.Controls.Add(LabelHeader);
            HeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            HeaderBar.ForeColor = System.Drawing.Color.White;
            HeaderBar.Location = new System.Drawing.Point(0, 0);
            HeaderBar.Name = "HeaderBar";
            HeaderBar.Size = new System.Drawing.Size(960, 72);
            //
            // LabelHeader
            //
            LabelHeader.Font = new System.Drawing.Font("Segoe UI Semibold", 20f, System.Drawing.FontStyle.Bold);
            LabelHeader.ForeColor = System.Drawing.Color.White;
            LabelHeader.Location = new System.Drawing.Point(24, 16);
            LabelHeader.Name = "LabelHeader";
            LabelHeader.Size = new System.Drawing.Size(912, 40);
            LabelHeader.Text = Strings.Backup_LogHeader;
            //
            // CardLog
            //
            CardLog.BackColor = System.Drawing.Color.FromArgb(243, 247, 254);
            CardLog.Controls.Add(LabelResult);
            CardLog.Controls.Add(ComboResult);
            CardLog.Controls.Add(LabelLocation);
            CardLog.Controls.Add(ComboLocation);
            CardLog.Controls.Add(ListViewEvents);
            CardLog.Location = new System.Drawing.Point(16, 84);
            CardLog.Name = "CardLog";
            CardLog.Size = new System.Drawing.Size(1008, 468);
            CardLog.Title = Strings.Backup_LogCard;
            //
            // LabelResult
            //
            LabelResult.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelResult.Location = new System.Drawing.Point(16, 48);
            LabelResult.Name = "LabelResult";
            LabelResult.Size = new System.Drawing.Size(140, 28);
            LabelResult.Text = Strings.Backup_LogResult;
            //
            // ComboResult
            //
            ComboResult.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ComboResult.Font = new System.Drawing.Font("Segoe UI", 12f);
            ComboResult.Location = new System.Drawing.Point(168, 44);
            ComboResult.Name = "ComboResult";
            ComboResult.Size = new System.Drawing.Size(280, 32);
            ComboResult.SelectedIndexChanged += ComboResult_SelectedIndexChanged;
            //
            // LabelLocation
            //
            LabelLocation.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelLocation.Location = new System.Drawing.Point(464, 48);
            LabelLocation.Name = "LabelLocation";
            LabelLocation.Size = new System.Drawing.Size(120, 28);
            LabelLocation.Text = Strings.Backup_LogLocation;
            //
            // ComboLocation
            //
            ComboLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ComboLocation.Font = new System.Drawing.Font("Segoe UI", 12f);
            ComboLocation.Location = new System.Drawing.Point(592, 44);
            ComboLocation.Name = "ComboLocation";
            ComboLocation.Size = new System.Drawing.Size(320, 32);
            ComboLocation.SelectedIndexChanged += ComboLocation_SelectedIndexChanged;
            //
            // ListViewEvents
            //
            ListViewEvents.Font = new System.Drawing.Font("Segoe UI", 11f);
            ListViewEvents.FullRowSelect = true;
            ListViewEvents.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            ListViewEvents.Location = new System.Drawing.Point(16, 96);
            ListViewEvents.Name = "ListViewEvents";
            ListViewEvents.Size = new System.Drawing.Size(976, 352);
            ListViewEvents.View = System.Windows.Forms.View.Details;
            //
            // BottomBar
            //
            BottomBar.BackColor = System.Drawing.Color.FromArgb(15, 37, 71);
            BottomBar.Controls.Add(ButtonExport);
            BottomBar.Controls.Add(ButtonClose);
            BottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            BottomBar.Location = new System.Drawing.Point(0, 568);
            BottomBar.Name = "BottomBar";
            BottomBar.Size = new System.Drawing.Size(1040, 72);
            //
            // ButtonExport
            //
            ButtonExport.AutoSize = false;
            ButtonExport.CenterText = true;
            ButtonExport.Font = new System.Drawing.Font("Segoe UI Semibold", 14f);
            ButtonExport.IsPrimary = true;
            ButtonExport.Location = new System.Drawing.Point(596, 12);
            ButtonExport.Name = "ButtonExport";
            ButtonExport.Size = new System.Drawing.Size(180, 48);
            ButtonExport.Text = Strings.Backup_LogExport;
            ButtonExport.Click += ButtonExport_Click;
            //
            // ButtonClose
            //
            ButtonClose.AutoSize = false;
            ButtonClose.CenterText = true;
            ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 14f);
            ButtonClose.IsLight = true;
            ButtonClose.Location = new System.Drawing.Point(868, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new System.Drawing.Size(160, 48);
            ButtonClose.Text = Strings.BackupSchedule_ButtonClose_Text;
            ButtonClose.Click += ButtonClose_Click;
            //
            // FormBackupLog
            //
            AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor = System.Drawing.Color.FromArgb(233, 239, 248);
            CancelButton = ButtonClose;
            ClientSize = new System.Drawing.Size(1040, 640);
            Controls.Add(CardLog);
            Controls.Add(HeaderBar);
            Controls.Add(BottomBar);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormBackupLog";
            ShowIcon = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = Strings.Backup_LogForm;
            Shown += FormBackupLog_Shown;
            HeaderBar.ResumeLayout(false);
            CardLog.ResumeLayout(false);
            CardLog.PerformLayout();
            BottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }


        #endregion
    }
}
