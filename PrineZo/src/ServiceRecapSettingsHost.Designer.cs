namespace PrineZo
{
    partial class ServiceRecapSettingsHost
    {
        private System.Windows.Forms.Label LabelRecapSettingsTitle;
        private PrineZo.UI.RockToggle ToggleRecap_AutoDraft;
        private PrineZo.UI.RockToggle ToggleRecap_AutoPublish;
        private PrineZo.UI.RockToggle ToggleRecap_Captions;
        private PrineZo.UI.RockToggle ToggleRecap_Prefill;
        private PrineZo.UI.RockToggle ToggleRecap_English;
        private System.Windows.Forms.Label LabelRecap_What;
        private System.Windows.Forms.ComboBox ComboRecap_What;
        private System.Windows.Forms.Label LabelRecap_Source;
        private System.Windows.Forms.ComboBox ComboRecap_Source;
        private System.Windows.Forms.Label LabelRecap_Language;
        private System.Windows.Forms.ComboBox ComboRecap_Language;
        private System.Windows.Forms.Label LabelRecap_Backup;
        private System.Windows.Forms.ComboBox ComboRecap_Backup;
        private System.Windows.Forms.Label LabelRecap_Key;
        private System.Windows.Forms.TextBox TextBoxRecapBackupKey;
        private System.Windows.Forms.Label LabelRecapCaptionNote;

        private void InitializeComponent()
        {
            LabelRecapSettingsTitle = new System.Windows.Forms.Label();
            ToggleRecap_AutoDraft = new PrineZo.UI.RockToggle();
            ToggleRecap_AutoPublish = new PrineZo.UI.RockToggle();
            ToggleRecap_Captions = new PrineZo.UI.RockToggle();
            ToggleRecap_Prefill = new PrineZo.UI.RockToggle();
            ToggleRecap_English = new PrineZo.UI.RockToggle();
            LabelRecap_What = new System.Windows.Forms.Label();
            ComboRecap_What = new System.Windows.Forms.ComboBox();
            LabelRecap_Source = new System.Windows.Forms.Label();
            ComboRecap_Source = new System.Windows.Forms.ComboBox();
            LabelRecap_Language = new System.Windows.Forms.Label();
            ComboRecap_Language = new System.Windows.Forms.ComboBox();
            LabelRecap_Backup = new System.Windows.Forms.Label();
            ComboRecap_Backup = new System.Windows.Forms.ComboBox();
            LabelRecap_Key = new System.Windows.Forms.Label();
            TextBoxRecapBackupKey = new System.Windows.Forms.TextBox();
            LabelRecapCaptionNote = new System.Windows.Forms.Label();
            SuspendLayout();

            LabelRecapSettingsTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F, System.Drawing.FontStyle.Bold);
            LabelRecapSettingsTitle.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelRecapSettingsTitle.Location = new System.Drawing.Point(16, 12);
            LabelRecapSettingsTitle.Name = "LabelRecapSettingsTitle";
            LabelRecapSettingsTitle.Size = new System.Drawing.Size(960, 36);
            LabelRecapSettingsTitle.Text = "Service Recap";

            ToggleRecap_AutoDraft.AutoSize = false;
            ToggleRecap_AutoDraft.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            ToggleRecap_AutoDraft.Location = new System.Drawing.Point(16, 56);
            ToggleRecap_AutoDraft.Name = "ToggleRecap_AutoDraft";
            ToggleRecap_AutoDraft.Size = new System.Drawing.Size(860, 44);
            ToggleRecap_AutoDraft.Text = "Auto draft";

            ToggleRecap_AutoPublish.AutoSize = false;
            ToggleRecap_AutoPublish.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            ToggleRecap_AutoPublish.Location = new System.Drawing.Point(16, 108);
            ToggleRecap_AutoPublish.Name = "ToggleRecap_AutoPublish";
            ToggleRecap_AutoPublish.Size = new System.Drawing.Size(860, 44);
            ToggleRecap_AutoPublish.Text = "Auto publish";

            ToggleRecap_Captions.AutoSize = false;
            ToggleRecap_Captions.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            ToggleRecap_Captions.Location = new System.Drawing.Point(16, 160);
            ToggleRecap_Captions.Name = "ToggleRecap_Captions";
            ToggleRecap_Captions.Size = new System.Drawing.Size(860, 44);
            ToggleRecap_Captions.Text = "Captions";

            ToggleRecap_Prefill.AutoSize = false;
            ToggleRecap_Prefill.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            ToggleRecap_Prefill.Location = new System.Drawing.Point(16, 212);
            ToggleRecap_Prefill.Name = "ToggleRecap_Prefill";
            ToggleRecap_Prefill.Size = new System.Drawing.Size(860, 44);
            ToggleRecap_Prefill.Text = "Prefill";

            ToggleRecap_English.AutoSize = false;
            ToggleRecap_English.Font = new System.Drawing.Font("Segoe UI Semibold", 14F);
            ToggleRecap_English.Location = new System.Drawing.Point(16, 264);
            ToggleRecap_English.Name = "ToggleRecap_English";
            ToggleRecap_English.Size = new System.Drawing.Size(860, 44);
            ToggleRecap_English.Text = "English";

            LabelRecap_What.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelRecap_What.Location = new System.Drawing.Point(16, 324);
            LabelRecap_What.Name = "LabelRecap_What";
            LabelRecap_What.Size = new System.Drawing.Size(280, 28);
            LabelRecap_What.Text = "What";

            ComboRecap_What.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ComboRecap_What.Location = new System.Drawing.Point(300, 320);
            ComboRecap_What.Name = "ComboRecap_What";
            ComboRecap_What.Size = new System.Drawing.Size(420, 28);

            LabelRecap_Source.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelRecap_Source.Location = new System.Drawing.Point(16, 364);
            LabelRecap_Source.Name = "LabelRecap_Source";
            LabelRecap_Source.Size = new System.Drawing.Size(280, 28);
            LabelRecap_Source.Text = "Source";

            ComboRecap_Source.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ComboRecap_Source.Location = new System.Drawing.Point(300, 360);
            ComboRecap_Source.Name = "ComboRecap_Source";
            ComboRecap_Source.Size = new System.Drawing.Size(420, 28);

            LabelRecap_Language.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelRecap_Language.Location = new System.Drawing.Point(16, 404);
            LabelRecap_Language.Name = "LabelRecap_Language";
            LabelRecap_Language.Size = new System.Drawing.Size(280, 28);
            LabelRecap_Language.Text = "Language";

            ComboRecap_Language.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ComboRecap_Language.Location = new System.Drawing.Point(300, 400);
            ComboRecap_Language.Name = "ComboRecap_Language";
            ComboRecap_Language.Size = new System.Drawing.Size(420, 28);

            LabelRecap_Backup.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelRecap_Backup.Location = new System.Drawing.Point(16, 444);
            LabelRecap_Backup.Name = "LabelRecap_Backup";
            LabelRecap_Backup.Size = new System.Drawing.Size(280, 28);
            LabelRecap_Backup.Text = "Backup";

            ComboRecap_Backup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            ComboRecap_Backup.Location = new System.Drawing.Point(300, 440);
            ComboRecap_Backup.Name = "ComboRecap_Backup";
            ComboRecap_Backup.Size = new System.Drawing.Size(420, 28);

            LabelRecap_Key.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelRecap_Key.Location = new System.Drawing.Point(16, 484);
            LabelRecap_Key.Name = "LabelRecap_Key";
            LabelRecap_Key.Size = new System.Drawing.Size(280, 28);
            LabelRecap_Key.Text = "Key";

            TextBoxRecapBackupKey.Location = new System.Drawing.Point(300, 480);
            TextBoxRecapBackupKey.Name = "TextBoxRecapBackupKey";
            TextBoxRecapBackupKey.Size = new System.Drawing.Size(420, 28);
            TextBoxRecapBackupKey.UseSystemPasswordChar = true;

            LabelRecapCaptionNote.ForeColor = System.Drawing.Color.FromArgb(26, 26, 26);
            LabelRecapCaptionNote.Location = new System.Drawing.Point(16, 520);
            LabelRecapCaptionNote.Name = "LabelRecapCaptionNote";
            LabelRecapCaptionNote.Size = new System.Drawing.Size(960, 48);

            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            AutoScroll = true;
            BackColor = PrineZo.UI.RockTheme.Card;
            Controls.Add(LabelRecapSettingsTitle);
            Controls.Add(ToggleRecap_AutoDraft);
            Controls.Add(ToggleRecap_AutoPublish);
            Controls.Add(ToggleRecap_Captions);
            Controls.Add(ToggleRecap_Prefill);
            Controls.Add(ToggleRecap_English);
            Controls.Add(LabelRecap_What);
            Controls.Add(ComboRecap_What);
            Controls.Add(LabelRecap_Source);
            Controls.Add(ComboRecap_Source);
            Controls.Add(LabelRecap_Language);
            Controls.Add(ComboRecap_Language);
            Controls.Add(LabelRecap_Backup);
            Controls.Add(ComboRecap_Backup);
            Controls.Add(LabelRecap_Key);
            Controls.Add(TextBoxRecapBackupKey);
            Controls.Add(LabelRecapCaptionNote);
            Name = "PanelServiceRecap";
            Size = new System.Drawing.Size(1008, 560);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
