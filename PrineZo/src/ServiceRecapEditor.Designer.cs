namespace PrineZo
{
    public sealed partial class ServiceRecapEditor
    {
        private System.Windows.Forms.Label LabelRecapLocked;

        private System.Windows.Forms.Panel PanelRecapActions;

        private System.Windows.Forms.Label LabelRecapBadge;

        private System.Windows.Forms.Label LabelRecapPastService;

        private System.Windows.Forms.ComboBox ComboRecapPastService;

        private PrineZo.UI.RockPillButton ButtonRecap_Make;

        private System.Windows.Forms.Label LabelRecapMakeStatus;

        private PrineZo.UI.RockPillButton ButtonRecap_MarkStart;

        private PrineZo.UI.RockPillButton ButtonRecap_MarkStop;

        private PrineZo.UI.RockPillButton ButtonRecap_Approve;

        private PrineZo.UI.RockPillButton ButtonRecap_Update;

        private PrineZo.UI.RockPillButton ButtonRecap_Discard;

        private System.Windows.Forms.TableLayoutPanel TableRecapColumns;

        private System.Windows.Forms.TextBox TextBoxRecap_Transcript;

        private System.Windows.Forms.TextBox TextBoxRecap_Editor;

        private void InitializeComponent()
        {
            LabelRecapLocked = new System.Windows.Forms.Label();
            PanelRecapActions = new System.Windows.Forms.Panel();
            LabelRecapBadge = new System.Windows.Forms.Label();
            LabelRecapPastService = new System.Windows.Forms.Label();
            ComboRecapPastService = new System.Windows.Forms.ComboBox();
            ButtonRecap_Make = new PrineZo.UI.RockPillButton();
            LabelRecapMakeStatus = new System.Windows.Forms.Label();
            ButtonRecap_MarkStart = new PrineZo.UI.RockPillButton();
            ButtonRecap_MarkStop = new PrineZo.UI.RockPillButton();
            ButtonRecap_Approve = new PrineZo.UI.RockPillButton();
            ButtonRecap_Update = new PrineZo.UI.RockPillButton();
            ButtonRecap_Discard = new PrineZo.UI.RockPillButton();
            TableRecapColumns = new System.Windows.Forms.TableLayoutPanel();
            TextBoxRecap_Transcript = new System.Windows.Forms.TextBox();
            TextBoxRecap_Editor = new System.Windows.Forms.TextBox();
            PanelRecapActions.SuspendLayout();
            TableRecapColumns.SuspendLayout();
            SuspendLayout();
            //
            // LabelRecapLocked
            //
            LabelRecapLocked.Dock = System.Windows.Forms.DockStyle.Fill;
            LabelRecapLocked.Font = new System.Drawing.Font("Segoe UI", 16F);
            LabelRecapLocked.ForeColor = System.Drawing.Color.FromArgb(26, 26, 26);
            LabelRecapLocked.Name = "LabelRecapLocked";
            LabelRecapLocked.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            LabelRecapLocked.Visible = false;
            //
            // PanelRecapActions
            //
            PanelRecapActions.Controls.Add(LabelRecapBadge);
            PanelRecapActions.Controls.Add(LabelRecapPastService);
            PanelRecapActions.Controls.Add(ComboRecapPastService);
            PanelRecapActions.Controls.Add(ButtonRecap_Make);
            PanelRecapActions.Controls.Add(LabelRecapMakeStatus);
            PanelRecapActions.Controls.Add(ButtonRecap_MarkStart);
            PanelRecapActions.Controls.Add(ButtonRecap_MarkStop);
            PanelRecapActions.Controls.Add(ButtonRecap_Approve);
            PanelRecapActions.Controls.Add(ButtonRecap_Update);
            PanelRecapActions.Controls.Add(ButtonRecap_Discard);
            PanelRecapActions.Dock = System.Windows.Forms.DockStyle.Top;
            PanelRecapActions.Name = "PanelRecapActions";
            PanelRecapActions.Size = new System.Drawing.Size(1200, 248);
            //
            // LabelRecapBadge
            //
            LabelRecapBadge.Font = new System.Drawing.Font("Segoe UI Semibold", 14F, System.Drawing.FontStyle.Bold);
            LabelRecapBadge.ForeColor = System.Drawing.Color.FromArgb(26, 26, 26);
            LabelRecapBadge.Location = new System.Drawing.Point(16, 8);
            LabelRecapBadge.Name = "LabelRecapBadge";
            LabelRecapBadge.Size = new System.Drawing.Size(280, 32);
            //
            // LabelRecapPastService
            //
            LabelRecapPastService.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelRecapPastService.ForeColor = System.Drawing.Color.FromArgb(26, 26, 26);
            LabelRecapPastService.Location = new System.Drawing.Point(16, 48);
            LabelRecapPastService.Name = "LabelRecapPastService";
            LabelRecapPastService.Size = new System.Drawing.Size(190, 28);
            //
            // ComboRecapPastService
            //
            ComboRecapPastService.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ComboRecapPastService.DropDownWidth = 760;
            ComboRecapPastService.Font = new System.Drawing.Font("Segoe UI", 12F);
            ComboRecapPastService.Location = new System.Drawing.Point(214, 44);
            ComboRecapPastService.Name = "ComboRecapPastService";
            ComboRecapPastService.Size = new System.Drawing.Size(760, 32);
            //
            // ButtonRecap_Make
            //
            ButtonRecap_Make.CenterText = true;
            ButtonRecap_Make.Font = new System.Drawing.Font("Segoe UI Semibold", 11F, System.Drawing.FontStyle.Bold);
            ButtonRecap_Make.Location = new System.Drawing.Point(16, 92);
            ButtonRecap_Make.Name = "ButtonRecap_Make";
            ButtonRecap_Make.Size = new System.Drawing.Size(176, 48);
            //
            // LabelRecapMakeStatus
            //
            LabelRecapMakeStatus.Font = new System.Drawing.Font("Segoe UI", 12F);
            LabelRecapMakeStatus.ForeColor = System.Drawing.Color.FromArgb(26, 26, 26);
            LabelRecapMakeStatus.Location = new System.Drawing.Point(214, 88);
            LabelRecapMakeStatus.Name = "LabelRecapMakeStatus";
            LabelRecapMakeStatus.Size = new System.Drawing.Size(760, 68);
            //
            // ButtonRecap_MarkStart
            //
            ButtonRecap_MarkStart.CenterText = true;
            ButtonRecap_MarkStart.Font = new System.Drawing.Font("Segoe UI Semibold", 11F, System.Drawing.FontStyle.Bold);
            ButtonRecap_MarkStart.Location = new System.Drawing.Point(16, 168);
            ButtonRecap_MarkStart.Name = "ButtonRecap_MarkStart";
            ButtonRecap_MarkStart.Size = new System.Drawing.Size(176, 48);
            //
            // ButtonRecap_MarkStop
            //
            ButtonRecap_MarkStop.CenterText = true;
            ButtonRecap_MarkStop.Font = new System.Drawing.Font("Segoe UI Semibold", 11F, System.Drawing.FontStyle.Bold);
            ButtonRecap_MarkStop.Location = new System.Drawing.Point(200, 168);
            ButtonRecap_MarkStop.Name = "ButtonRecap_MarkStop";
            ButtonRecap_MarkStop.Size = new System.Drawing.Size(176, 48);
            //
            // ButtonRecap_Approve
            //
            ButtonRecap_Approve.CenterText = true;
            ButtonRecap_Approve.Font = new System.Drawing.Font("Segoe UI Semibold", 11F, System.Drawing.FontStyle.Bold);
            ButtonRecap_Approve.Location = new System.Drawing.Point(384, 168);
            ButtonRecap_Approve.Name = "ButtonRecap_Approve";
            ButtonRecap_Approve.Size = new System.Drawing.Size(176, 48);
            //
            // ButtonRecap_Update
            //
            ButtonRecap_Update.CenterText = true;
            ButtonRecap_Update.Font = new System.Drawing.Font("Segoe UI Semibold", 11F, System.Drawing.FontStyle.Bold);
            ButtonRecap_Update.Location = new System.Drawing.Point(568, 168);
            ButtonRecap_Update.Name = "ButtonRecap_Update";
            ButtonRecap_Update.Size = new System.Drawing.Size(176, 48);
            //
            // ButtonRecap_Discard
            //
            ButtonRecap_Discard.CenterText = true;
            ButtonRecap_Discard.Font = new System.Drawing.Font("Segoe UI Semibold", 11F, System.Drawing.FontStyle.Bold);
            ButtonRecap_Discard.Location = new System.Drawing.Point(752, 168);
            ButtonRecap_Discard.Name = "ButtonRecap_Discard";
            ButtonRecap_Discard.Size = new System.Drawing.Size(176, 48);
            //
            // TableRecapColumns
            //
            TableRecapColumns.ColumnCount = 2;
            TableRecapColumns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            TableRecapColumns.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            TableRecapColumns.Controls.Add(TextBoxRecap_Transcript, 0, 0);
            TableRecapColumns.Controls.Add(TextBoxRecap_Editor, 1, 0);
            TableRecapColumns.Dock = System.Windows.Forms.DockStyle.Fill;
            TableRecapColumns.Name = "TableRecapColumns";
            TableRecapColumns.RowCount = 1;
            TableRecapColumns.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            //
            // TextBoxRecap_Transcript
            //
            TextBoxRecap_Transcript.Dock = System.Windows.Forms.DockStyle.Fill;
            TextBoxRecap_Transcript.Font = new System.Drawing.Font("Segoe UI", 12F);
            TextBoxRecap_Transcript.Multiline = true;
            TextBoxRecap_Transcript.Name = "TextBoxRecap_Transcript";
            TextBoxRecap_Transcript.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            //
            // TextBoxRecap_Editor
            //
            TextBoxRecap_Editor.Dock = System.Windows.Forms.DockStyle.Fill;
            TextBoxRecap_Editor.Font = new System.Drawing.Font("Segoe UI", 12F);
            TextBoxRecap_Editor.Multiline = true;
            TextBoxRecap_Editor.Name = "TextBoxRecap_Editor";
            TextBoxRecap_Editor.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            //
            // ServiceRecapEditor root
            //
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor = PrineZo.UI.RockTheme.Page;
            Controls.Add(TableRecapColumns);
            Controls.Add(PanelRecapActions);
            Controls.Add(LabelRecapLocked);
            Name = "ServiceRecapEditor";
            Size = new System.Drawing.Size(1200, 700);
            PanelRecapActions.ResumeLayout(false);
            TableRecapColumns.ResumeLayout(false);
            TableRecapColumns.PerformLayout();
            ResumeLayout(false);
        }
    }
}
