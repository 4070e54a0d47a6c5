using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineZo.Properties;
using PrineZo.UI;

namespace PrineZo.Forms
{
    partial class FormChurchDirectory
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        private void InitializeComponent()
        {
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.ButtonChurchDirectoryHelp = new PrineZo.UI.RockPillButton();
            this.ButtonChurchDirectoryClose = new PrineZo.UI.RockPillButton();
            this.PictureBoxImage = new System.Windows.Forms.PictureBox();
            this.ButtonChangePicture = new PrineZo.UI.RockPillButton();
            this.ButtonChurchDirectorySave = new PrineZo.UI.RockPillButton();
            this.LabelSearch = new System.Windows.Forms.Label();
            this.TextBoxSearch = new System.Windows.Forms.TextBox();
            this.CheckBoxListedOnly = new PrineZo.UI.RockToggle();
            this.ComboBoxDirectoryScope = new System.Windows.Forms.ComboBox();
            this.TreeViewDirectory = new PrineZo.UI.RockToggleTree();
            this.LabelDirectoryStatus = new System.Windows.Forms.Label();
            this.GroupBoxFamilyDetails = new PrineZo.UI.RockCardPanel();
            this.PictureBoxDirectoryPdf = new System.Windows.Forms.PictureBox();
            this.ButtonPdfPrevious = new PrineZo.UI.RockPillButton();
            this.LabelPdfPage = new System.Windows.Forms.Label();
            this.ButtonPdfNext = new PrineZo.UI.RockPillButton();
            this.GroupBoxPrivacy = new PrineZo.UI.RockCardPanel();
            this.LabelEditingFamily = new System.Windows.Forms.Label();
            this.CheckBoxIncludePicture = new PrineZo.UI.RockToggle();
            this.CheckBoxIncludeEmail = new PrineZo.UI.RockToggle();
            this.CheckBoxIncludePhone = new PrineZo.UI.RockToggle();
            this.CheckBoxIncludeAddress = new PrineZo.UI.RockToggle();
            this.CheckBoxIncludeName = new PrineZo.UI.RockToggle();
            this.CheckBoxIncludeFamily = new PrineZo.UI.RockToggle();
            this.ButtonExportDirectory = new PrineZo.UI.RockPillButton();
            this.ButtonEmailDirectory = new PrineZo.UI.RockPillButton();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxImage)).BeginInit();
            this.GroupBoxFamilyDetails.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxDirectoryPdf)).BeginInit();
            this.GroupBoxPrivacy.SuspendLayout();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            //
            // ButtonChurchDirectoryHelp
            //
            this.ButtonChurchDirectoryHelp.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonChurchDirectoryHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonChurchDirectoryHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.ButtonChurchDirectoryHelp.ForeColor = System.Drawing.Color.White;
            this.ButtonChurchDirectoryHelp.Location = new System.Drawing.Point(892, 12);
            this.ButtonChurchDirectoryHelp.Name = "ButtonChurchDirectoryHelp";
            this.ButtonChurchDirectoryHelp.CenterText = true;
            this.ButtonChurchDirectoryHelp.IsPrimary = false;
            this.ButtonChurchDirectoryHelp.IsLight = false;
            this.ButtonChurchDirectoryHelp.IsDanger = true;
            this.ButtonChurchDirectoryHelp.ForeColor = PrineZo.UI.RockTheme.Danger;
            this.ButtonChurchDirectoryHelp.AccessibleName = PrineZo.Strings.ChurchDirectory_ButtonChurchDirectoryHelp_AccessibleName;
            this.ButtonChurchDirectoryHelp.TabStop = false;
            this.ButtonChurchDirectoryHelp.Text = PrineZo.Strings.ChurchDirectory_ButtonChurchDirectoryHelp_Text;
            this.ButtonChurchDirectoryHelp.Size = new System.Drawing.Size(120, 48);
            this.ButtonChurchDirectoryHelp.TabIndex = 138;
            this.ButtonChurchDirectoryHelp.UseVisualStyleBackColor = false;
            this.ButtonChurchDirectoryHelp.Click += new System.EventHandler(this.ButtonChurchDirectoryHelp_Click);
            //
            // ButtonChurchDirectoryClose
            //
            this.ButtonChurchDirectoryClose.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonChurchDirectoryClose.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ButtonChurchDirectoryClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.ButtonChurchDirectoryClose.ForeColor = System.Drawing.Color.White;
            this.ButtonChurchDirectoryClose.Location = new System.Drawing.Point(1024, 12);
            this.ButtonChurchDirectoryClose.Name = "ButtonChurchDirectoryClose";
            this.ButtonChurchDirectoryClose.CenterText = true;
            this.ButtonChurchDirectoryClose.IsLight = true;
            this.ButtonChurchDirectoryClose.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonChurchDirectoryClose.Size = new System.Drawing.Size(200, 48);
            this.ButtonChurchDirectoryClose.TabIndex = 137;
            this.ButtonChurchDirectoryClose.Text = PrineZo.Strings.ChurchDirectory_ButtonChurchDirectoryClose_Text;
            this.ButtonChurchDirectoryClose.UseVisualStyleBackColor = false;
            this.ButtonChurchDirectoryClose.Click += new System.EventHandler(this.ButtonChurchDirectoryClose_Click);
            //
            // PictureBoxImage
            //
            this.PictureBoxImage.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.PictureBoxImage.Image = global::PrineZo.Properties.Resources.woman_icon;
            this.PictureBoxImage.Location = new System.Drawing.Point(12, 12);
            this.PictureBoxImage.MaximumSize = new System.Drawing.Size(300, 200);
            this.PictureBoxImage.MinimumSize = new System.Drawing.Size(300, 200);
            this.PictureBoxImage.Name = "PictureBoxImage";
            this.PictureBoxImage.Size = new System.Drawing.Size(300, 200);
            this.PictureBoxImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.PictureBoxImage.TabIndex = 139;
            this.PictureBoxImage.TabStop = false;
            //
            // ButtonChangePicture
            //
            this.ButtonChangePicture.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonChangePicture.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ButtonChangePicture.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.ButtonChangePicture.ForeColor = System.Drawing.Color.White;
            this.ButtonChangePicture.Location = new System.Drawing.Point(22, 218);
            this.ButtonChangePicture.Name = "ButtonChangePicture";
            this.ButtonChangePicture.CenterText = true;
            this.ButtonChangePicture.IsLight = true;
            this.ButtonChangePicture.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonChangePicture.Size = new System.Drawing.Size(280, 48);
            this.ButtonChangePicture.TabIndex = 256;
            this.ButtonChangePicture.Text = PrineZo.Strings.ChurchDirectory_ButtonChangePicture_Text;
            this.ButtonChangePicture.UseVisualStyleBackColor = false;
            this.ButtonChangePicture.Click += new System.EventHandler(this.ButtonTakePicture_Click);
            //
            // ButtonChurchDirectorySave
            //
            this.ButtonChurchDirectorySave.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonChurchDirectorySave.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ButtonChurchDirectorySave.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.ButtonChurchDirectorySave.ForeColor = System.Drawing.Color.White;
            this.ButtonChurchDirectorySave.Location = new System.Drawing.Point(680, 12);
            this.ButtonChurchDirectorySave.Name = "ButtonChurchDirectorySave";
            this.ButtonChurchDirectorySave.CenterText = true;
            this.ButtonChurchDirectorySave.IsPrimary = true;
            this.ButtonChurchDirectorySave.ForeColor = System.Drawing.Color.White;
            this.ButtonChurchDirectorySave.Size = new System.Drawing.Size(200, 48);
            this.ButtonChurchDirectorySave.TabIndex = 257;
            this.ButtonChurchDirectorySave.Text = PrineZo.Strings.ChurchDirectory_ButtonChurchDirectorySave_Text;
            this.ButtonChurchDirectorySave.UseVisualStyleBackColor = false;
            this.ButtonChurchDirectorySave.Click += new System.EventHandler(this.ButtonChurchDirectorySave_Click);
            //
            // LabelSearch
            //
            this.LabelSearch.AutoSize = true;
            this.LabelSearch.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold);
            this.LabelSearch.ForeColor = System.Drawing.SystemColors.ControlText;
            this.LabelSearch.Location = new System.Drawing.Point(330, 9);
            this.LabelSearch.Name = "LabelSearch";
            this.LabelSearch.Size = new System.Drawing.Size(71, 25);
            this.LabelSearch.TabIndex = 0;
            this.LabelSearch.Text = PrineZo.Strings.ChurchDirectory_LabelSearch_Text;
            //
            // TextBoxSearch
            //
            this.TextBoxSearch.Font = new System.Drawing.Font("Segoe UI", 14F);
            this.TextBoxSearch.Location = new System.Drawing.Point(330, 37);
            this.TextBoxSearch.Name = "TextBoxSearch";
            this.TextBoxSearch.PlaceholderText = "Family, name, phone, or email";
            this.TextBoxSearch.Size = new System.Drawing.Size(500, 32);
            this.TextBoxSearch.TabIndex = 1;
            this.TextBoxSearch.TextChanged += new System.EventHandler(this.TextBoxSearch_TextChanged);
            //
            // CheckBoxListedOnly
            //
            this.CheckBoxListedOnly.AutoSize = false;
            this.CheckBoxListedOnly.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.CheckBoxListedOnly.ForeColor = System.Drawing.SystemColors.ControlText;
            this.CheckBoxListedOnly.Location = new System.Drawing.Point(330, 80);
            this.CheckBoxListedOnly.Name = "CheckBoxListedOnly";
            this.CheckBoxListedOnly.Size = new System.Drawing.Size(520, 56);
            this.CheckBoxListedOnly.TabIndex = 2;
            this.CheckBoxListedOnly.Text = PrineZo.Strings.ChurchDirectory_CheckBoxListedOnly_Text;
            this.CheckBoxListedOnly.UseVisualStyleBackColor = true;
            this.CheckBoxListedOnly.CheckedChanged += new System.EventHandler(this.CheckBoxListedOnly_CheckedChanged);
            //
            // ComboBoxDirectoryScope
            //
            this.ComboBoxDirectoryScope.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxDirectoryScope.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.ComboBoxDirectoryScope.FormattingEnabled = true;
            this.ComboBoxDirectoryScope.Items.AddRange(new object[] { "All listed families", "Matching search", "Checked families" });
            this.ComboBoxDirectoryScope.Location = new System.Drawing.Point(860, 37);
            this.ComboBoxDirectoryScope.Name = "ComboBoxDirectoryScope";
            this.ComboBoxDirectoryScope.Size = new System.Drawing.Size(350, 32);
            this.ComboBoxDirectoryScope.TabIndex = 5;
            this.ComboBoxDirectoryScope.SelectedIndexChanged += new System.EventHandler(this.ComboBoxDirectoryScope_SelectedIndexChanged);
            //
            // TreeViewDirectory
            //
            this.TreeViewDirectory.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.TreeViewDirectory.HideSelection = false;
            this.TreeViewDirectory.ItemHeight = 40;
            this.TreeViewDirectory.Location = new System.Drawing.Point(12, 285);
            this.TreeViewDirectory.Name = "TreeViewDirectory";
            this.TreeViewDirectory.Size = new System.Drawing.Size(460, 318);
            this.TreeViewDirectory.TabIndex = 3;
            this.TreeViewDirectory.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewDirectory_AfterCheck);
            this.TreeViewDirectory.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewDirectory_AfterSelect);
            //
            // LabelDirectoryStatus
            //
            this.LabelDirectoryStatus.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.LabelDirectoryStatus.ForeColor = System.Drawing.SystemColors.ControlText;
            this.LabelDirectoryStatus.Location = new System.Drawing.Point(12, 612);
            this.LabelDirectoryStatus.Name = "LabelDirectoryStatus";
            this.LabelDirectoryStatus.Size = new System.Drawing.Size(460, 68);
            this.LabelDirectoryStatus.TabIndex = 4;
            this.LabelDirectoryStatus.Text = PrineZo.Strings.ChurchDirectory_LabelDirectoryStatus_Text;
            //
            // GroupBoxFamilyDetails
            //
            this.GroupBoxFamilyDetails.Controls.Add(this.PictureBoxDirectoryPdf);
            this.GroupBoxFamilyDetails.Controls.Add(this.ButtonPdfPrevious);
            this.GroupBoxFamilyDetails.Controls.Add(this.LabelPdfPage);
            this.GroupBoxFamilyDetails.Controls.Add(this.ButtonPdfNext);
            this.GroupBoxFamilyDetails.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
            this.GroupBoxFamilyDetails.ForeColor = System.Drawing.SystemColors.ControlText;
            this.GroupBoxFamilyDetails.Location = new System.Drawing.Point(484, 148);
            this.GroupBoxFamilyDetails.Name = "GroupBoxFamilyDetails";
            this.GroupBoxFamilyDetails.Size = new System.Drawing.Size(368, 522);
            this.GroupBoxFamilyDetails.TabIndex = 7;
            this.GroupBoxFamilyDetails.TabStop = false;
            this.GroupBoxFamilyDetails.Title = PrineZo.Strings.ChurchDirectory_GroupBoxFamilyDetails_Title;
            this.GroupBoxFamilyDetails.CompactTitle = true;
            //
            // PictureBoxDirectoryPdf
            //
            this.PictureBoxDirectoryPdf.BackColor = System.Drawing.Color.Gainsboro;
            this.PictureBoxDirectoryPdf.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PictureBoxDirectoryPdf.Location = new System.Drawing.Point(9, 26);
            this.PictureBoxDirectoryPdf.Name = "PictureBoxDirectoryPdf";
            this.PictureBoxDirectoryPdf.Size = new System.Drawing.Size(352, 430);
            this.PictureBoxDirectoryPdf.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.PictureBoxDirectoryPdf.TabIndex = 0;
            this.PictureBoxDirectoryPdf.TabStop = false;
            this.PictureBoxDirectoryPdf.DoubleClick += new System.EventHandler(this.PictureBoxDirectoryPdf_DoubleClick);
            //
            // ButtonPdfPrevious
            //
            this.ButtonPdfPrevious.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.ButtonPdfPrevious.Location = new System.Drawing.Point(6, 466);
            this.ButtonPdfPrevious.Name = "ButtonPdfPrevious";
            this.ButtonPdfPrevious.CenterText = true;
            this.ButtonPdfPrevious.IsLight = true;
            this.ButtonPdfPrevious.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonPdfPrevious.Size = new System.Drawing.Size(100, 36);
            this.ButtonPdfPrevious.TabIndex = 1;
            this.ButtonPdfPrevious.Text = PrineZo.Strings.ChurchDirectory_ButtonPdfPrevious_Text;
            this.ButtonPdfPrevious.UseVisualStyleBackColor = true;
            this.ButtonPdfPrevious.Click += new System.EventHandler(this.ButtonPdfPrevious_Click);
            //
            // LabelPdfPage
            //
            this.LabelPdfPage.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.LabelPdfPage.Location = new System.Drawing.Point(108, 466);
            this.LabelPdfPage.Name = "LabelPdfPage";
            this.LabelPdfPage.Size = new System.Drawing.Size(148, 36);
            this.LabelPdfPage.TabIndex = 2;
            this.LabelPdfPage.Text = PrineZo.Strings.ChurchDirectory_LabelPdfPage_Text;
            this.LabelPdfPage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // ButtonPdfNext
            //
            this.ButtonPdfNext.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.ButtonPdfNext.Location = new System.Drawing.Point(260, 466);
            this.ButtonPdfNext.Name = "ButtonPdfNext";
            this.ButtonPdfNext.CenterText = true;
            this.ButtonPdfNext.IsLight = true;
            this.ButtonPdfNext.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonPdfNext.Size = new System.Drawing.Size(100, 36);
            this.ButtonPdfNext.TabIndex = 3;
            this.ButtonPdfNext.Text = PrineZo.Strings.ChurchDirectory_ButtonPdfNext_Text;
            this.ButtonPdfNext.UseVisualStyleBackColor = true;
            this.ButtonPdfNext.Click += new System.EventHandler(this.ButtonPdfNext_Click);
            //
            // GroupBoxPrivacy
            //
            this.GroupBoxPrivacy.Controls.Add(this.LabelEditingFamily);
            this.GroupBoxPrivacy.Controls.Add(this.CheckBoxIncludePicture);
            this.GroupBoxPrivacy.Controls.Add(this.CheckBoxIncludeEmail);
            this.GroupBoxPrivacy.Controls.Add(this.CheckBoxIncludePhone);
            this.GroupBoxPrivacy.Controls.Add(this.CheckBoxIncludeAddress);
            this.GroupBoxPrivacy.Controls.Add(this.CheckBoxIncludeName);
            this.GroupBoxPrivacy.Controls.Add(this.CheckBoxIncludeFamily);
            this.GroupBoxPrivacy.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
            this.GroupBoxPrivacy.ForeColor = System.Drawing.SystemColors.ControlText;
            this.GroupBoxPrivacy.Location = new System.Drawing.Point(916, 292);
            this.GroupBoxPrivacy.Name = "GroupBoxPrivacy";
            this.GroupBoxPrivacy.Size = new System.Drawing.Size(360, 388);
            this.GroupBoxPrivacy.TabIndex = 8;
            this.GroupBoxPrivacy.TabStop = false;
            this.GroupBoxPrivacy.Title = PrineZo.Strings.ChurchDirectory_GroupBoxPrivacy_Title;
            this.GroupBoxPrivacy.CompactTitle = true;
            //
            // LabelEditingFamily
            //
            this.LabelEditingFamily.Font = new System.Drawing.Font("Segoe UI", 11F);
            this.LabelEditingFamily.ForeColor = System.Drawing.SystemColors.ControlText;
            this.LabelEditingFamily.Location = new System.Drawing.Point(12, 28);
            this.LabelEditingFamily.Name = "LabelEditingFamily";
            this.LabelEditingFamily.AutoEllipsis = false;
            this.LabelEditingFamily.Size = new System.Drawing.Size(336, 48);
            this.LabelEditingFamily.TabIndex = 6;
            this.LabelEditingFamily.Text = PrineZo.Strings.ChurchDirectory_LabelEditingFamily_Text;
            //
            // CheckBoxIncludePicture
            //
            this.CheckBoxIncludePicture.BackColor = System.Drawing.Color.WhiteSmoke;
            this.CheckBoxIncludePicture.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.CheckBoxIncludePicture.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.CheckBoxIncludePicture.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.CheckBoxIncludePicture.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.CheckBoxIncludePicture.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.CheckBoxIncludePicture.ForeColor = PrineZo.UI.RockTheme.Label;
            this.CheckBoxIncludePicture.Location = new System.Drawing.Point(12, 330);
            this.CheckBoxIncludePicture.Name = "CheckBoxIncludePicture";
            this.CheckBoxIncludePicture.Size = new System.Drawing.Size(330, 46);
            this.CheckBoxIncludePicture.TabIndex = 5;
            this.CheckBoxIncludePicture.Text = PrineZo.Strings.ChurchDirectory_CheckBoxIncludePicture_Text;
            this.CheckBoxIncludePicture.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.CheckBoxIncludePicture.UseVisualStyleBackColor = false;
            this.CheckBoxIncludePicture.CheckedChanged += new System.EventHandler(this.DirectoryChoice_CheckedChanged);
            //
            // CheckBoxIncludeEmail
            //
            this.CheckBoxIncludeEmail.BackColor = System.Drawing.Color.WhiteSmoke;
            this.CheckBoxIncludeEmail.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.CheckBoxIncludeEmail.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.CheckBoxIncludeEmail.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.CheckBoxIncludeEmail.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.CheckBoxIncludeEmail.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.CheckBoxIncludeEmail.ForeColor = PrineZo.UI.RockTheme.Label;
            this.CheckBoxIncludeEmail.Location = new System.Drawing.Point(12, 280);
            this.CheckBoxIncludeEmail.Name = "CheckBoxIncludeEmail";
            this.CheckBoxIncludeEmail.Size = new System.Drawing.Size(330, 46);
            this.CheckBoxIncludeEmail.TabIndex = 4;
            this.CheckBoxIncludeEmail.Text = PrineZo.Strings.ChurchDirectory_CheckBoxIncludeEmail_Text;
            this.CheckBoxIncludeEmail.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.CheckBoxIncludeEmail.UseVisualStyleBackColor = false;
            this.CheckBoxIncludeEmail.CheckedChanged += new System.EventHandler(this.DirectoryChoice_CheckedChanged);
            //
            // CheckBoxIncludePhone
            //
            this.CheckBoxIncludePhone.BackColor = System.Drawing.Color.WhiteSmoke;
            this.CheckBoxIncludePhone.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.CheckBoxIncludePhone.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.CheckBoxIncludePhone.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.CheckBoxIncludePhone.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.CheckBoxIncludePhone.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.CheckBoxIncludePhone.ForeColor = PrineZo.UI.RockTheme.Label;
            this.CheckBoxIncludePhone.Location = new System.Drawing.Point(12, 230);
            this.CheckBoxIncludePhone.Name = "CheckBoxIncludePhone";
            this.CheckBoxIncludePhone.Size = new System.Drawing.Size(330, 46);
            this.CheckBoxIncludePhone.TabIndex = 3;
            this.CheckBoxIncludePhone.Text = PrineZo.Strings.ChurchDirectory_CheckBoxIncludePhone_Text;
            this.CheckBoxIncludePhone.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.CheckBoxIncludePhone.UseVisualStyleBackColor = false;
            this.CheckBoxIncludePhone.CheckedChanged += new System.EventHandler(this.DirectoryChoice_CheckedChanged);
            //
            // CheckBoxIncludeAddress
            //
            this.CheckBoxIncludeAddress.BackColor = System.Drawing.Color.WhiteSmoke;
            this.CheckBoxIncludeAddress.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.CheckBoxIncludeAddress.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.CheckBoxIncludeAddress.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.CheckBoxIncludeAddress.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.CheckBoxIncludeAddress.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.CheckBoxIncludeAddress.ForeColor = PrineZo.UI.RockTheme.Label;
            this.CheckBoxIncludeAddress.Location = new System.Drawing.Point(12, 180);
            this.CheckBoxIncludeAddress.Name = "CheckBoxIncludeAddress";
            this.CheckBoxIncludeAddress.Size = new System.Drawing.Size(330, 46);
            this.CheckBoxIncludeAddress.TabIndex = 2;
            this.CheckBoxIncludeAddress.Text = PrineZo.Strings.ChurchDirectory_CheckBoxIncludeAddress_Text;
            this.CheckBoxIncludeAddress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.CheckBoxIncludeAddress.UseVisualStyleBackColor = false;
            this.CheckBoxIncludeAddress.CheckedChanged += new System.EventHandler(this.DirectoryChoice_CheckedChanged);
            //
            // CheckBoxIncludeName
            //
            this.CheckBoxIncludeName.BackColor = System.Drawing.Color.WhiteSmoke;
            this.CheckBoxIncludeName.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.CheckBoxIncludeName.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.CheckBoxIncludeName.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.CheckBoxIncludeName.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.CheckBoxIncludeName.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.CheckBoxIncludeName.ForeColor = PrineZo.UI.RockTheme.Label;
            this.CheckBoxIncludeName.Location = new System.Drawing.Point(12, 130);
            this.CheckBoxIncludeName.Name = "CheckBoxIncludeName";
            this.CheckBoxIncludeName.Size = new System.Drawing.Size(330, 46);
            this.CheckBoxIncludeName.TabIndex = 1;
            this.CheckBoxIncludeName.Text = PrineZo.Strings.ChurchDirectory_CheckBoxIncludeName_Text;
            this.CheckBoxIncludeName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.CheckBoxIncludeName.UseVisualStyleBackColor = false;
            this.CheckBoxIncludeName.CheckedChanged += new System.EventHandler(this.DirectoryChoice_CheckedChanged);
            //
            // CheckBoxIncludeFamily
            //
            this.CheckBoxIncludeFamily.BackColor = System.Drawing.Color.WhiteSmoke;
            this.CheckBoxIncludeFamily.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.CheckBoxIncludeFamily.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.CheckBoxIncludeFamily.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            this.CheckBoxIncludeFamily.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.CheckBoxIncludeFamily.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.CheckBoxIncludeFamily.ForeColor = PrineZo.UI.RockTheme.Label;
            this.CheckBoxIncludeFamily.Location = new System.Drawing.Point(12, 80);
            this.CheckBoxIncludeFamily.Name = "CheckBoxIncludeFamily";
            this.CheckBoxIncludeFamily.Size = new System.Drawing.Size(330, 46);
            this.CheckBoxIncludeFamily.TabIndex = 0;
            this.CheckBoxIncludeFamily.Text = PrineZo.Strings.ChurchDirectory_CheckBoxIncludeFamily_Text;
            this.CheckBoxIncludeFamily.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.CheckBoxIncludeFamily.UseVisualStyleBackColor = false;
            this.CheckBoxIncludeFamily.CheckedChanged += new System.EventHandler(this.DirectoryChoice_CheckedChanged);
            //
            // ButtonExportDirectory
            //
            this.ButtonExportDirectory.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonExportDirectory.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ButtonExportDirectory.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.ButtonExportDirectory.ForeColor = System.Drawing.Color.White;
            this.ButtonExportDirectory.Location = new System.Drawing.Point(256, 12);
            this.ButtonExportDirectory.Name = "ButtonExportDirectory";
            this.ButtonExportDirectory.CenterText = true;
            this.ButtonExportDirectory.IsLight = true;
            this.ButtonExportDirectory.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonExportDirectory.Size = new System.Drawing.Size(200, 48);
            this.ButtonExportDirectory.TabIndex = 10;
            this.ButtonExportDirectory.Text = PrineZo.Strings.ChurchDirectory_ButtonExportDirectory_Text;
            this.ButtonExportDirectory.UseVisualStyleBackColor = false;
            this.ButtonExportDirectory.Click += new System.EventHandler(this.ButtonExportDirectory_Click);
            //
            // ButtonEmailDirectory
            //
            this.ButtonEmailDirectory.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ButtonEmailDirectory.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.ButtonEmailDirectory.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.ButtonEmailDirectory.ForeColor = System.Drawing.Color.White;
            this.ButtonEmailDirectory.Location = new System.Drawing.Point(468, 12);
            this.ButtonEmailDirectory.Name = "ButtonEmailDirectory";
            this.ButtonEmailDirectory.CenterText = true;
            this.ButtonEmailDirectory.IsLight = true;
            this.ButtonEmailDirectory.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonEmailDirectory.Size = new System.Drawing.Size(200, 48);
            this.ButtonEmailDirectory.TabIndex = 11;
            this.ButtonEmailDirectory.Text = PrineZo.Strings.ChurchDirectory_ButtonEmailDirectory_Text;
            this.ButtonEmailDirectory.UseVisualStyleBackColor = false;
            this.ButtonEmailDirectory.Click += new System.EventHandler(this.ButtonEmailDirectory_Click);
            //
            // RockHeaderBar
            //
            this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(1240, 64);
            this.RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            this.LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(220, 32);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = PrineZo.Strings.ChurchDirectory_LabelBrand_Text;
            this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(250, 14);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(970, 36);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = PrineZo.Strings.ChurchDirectory_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Size = new System.Drawing.Size(1240, 684);
            this.PanelBody.TabIndex = 1;
            //
            // RockBottomBar
            //
            this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 748);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Controls.Add(this.ButtonChurchDirectoryClose);
            this.RockBottomBar.Controls.Add(this.ButtonChurchDirectorySave);
            this.RockBottomBar.Controls.Add(this.ButtonEmailDirectory);
            this.RockBottomBar.Controls.Add(this.ButtonExportDirectory);
            this.RockBottomBar.Controls.Add(this.ButtonChurchDirectoryHelp);
            this.RockBottomBar.Size = new System.Drawing.Size(1240, 72);
            this.RockBottomBar.TabIndex = 2;
            //
            // FormChurchDirectory
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = PrineZo.UI.RockTheme.Page;
            this.ClientSize = new System.Drawing.Size(1280, 820);
            this.PanelBody.Controls.Add(this.GroupBoxPrivacy);
            this.PanelBody.Controls.Add(this.GroupBoxFamilyDetails);
            this.PanelBody.Controls.Add(this.ComboBoxDirectoryScope);
            this.PanelBody.Controls.Add(this.LabelDirectoryStatus);
            this.PanelBody.Controls.Add(this.TreeViewDirectory);
            this.PanelBody.Controls.Add(this.CheckBoxListedOnly);
            this.PanelBody.Controls.Add(this.TextBoxSearch);
            this.PanelBody.Controls.Add(this.LabelSearch);
            this.PanelBody.Controls.Add(this.ButtonChangePicture);
            this.PanelBody.Controls.Add(this.PictureBoxImage);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.ActiveControl = this.TextBoxSearch;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.TopMost = true;
            this.Name = "FormChurchDirectory";
            this.Text = PrineZo.Strings.ChurchDirectory_Form_Text;
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxImage)).EndInit();
            this.GroupBoxFamilyDetails.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxDirectoryPdf)).EndInit();
            this.GroupBoxPrivacy.ResumeLayout(false);
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.PanelBody.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Phone list pages ("on" button, placement combo, phone-disabled popup)

        private static bool PhoneListIncluded
        {
            get { return _phoneListIncluded; }
        }

        private static bool PhoneListAfterCover
        {
            get { return _phoneListAfterCover; }
        }

        // The database's choice, with this machine's saved settings used when the database
        // cannot be asked. Failures leave what the machine had, so a computer offline never
        // stops printing a directory.
        private static void LoadPhoneListSettings()
        {
            _phoneListIncluded = PrineZo.Properties.Settings.Default.DirectoryPhoneListInclude;
            _phoneListAfterCover = PrineZo.Properties.Settings.Default.DirectoryPhoneListAfterCover;

            try
            {
                ChurchDirectorySettings stored = PeopleDatabase.Instance.ReadChurchDirectorySettings();
                if (stored is null)
                {
                    return;
                }

                if (!stored.Stored)
                {
                    // First database session with this setting: one save keeps what this
                    // computer already chose.
                    ChurchDirectorySettings standard = new ChurchDirectorySettings
                    {
                        IncludePhoneList = _phoneListIncluded,
                        PhoneListAfterCover = _phoneListAfterCover
                    };
                    if (PeopleDatabase.Instance.SaveChurchDirectorySettings(standard, true))
                    {
                        stored = PeopleDatabase.Instance.ReadChurchDirectorySettings() ?? standard;
                        if (!stored.Stored)
                        {
                            stored = standard;
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                _phoneListIncluded = stored.IncludePhoneList;
                _phoneListAfterCover = stored.PhoneListAfterCover;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "Church directory settings were not loaded. This computer's choices are used.", ex);
            }
        }

        private static void SavePhoneListSettings()
        {
            PrineZo.Properties.Settings.Default.DirectoryPhoneListInclude = _phoneListIncluded;
            PrineZo.Properties.Settings.Default.DirectoryPhoneListAfterCover = _phoneListAfterCover;
            PrineZo.Properties.Settings.Default.Save();

            try
            {
                PeopleDatabase.Instance.SaveChurchDirectorySettings(new ChurchDirectorySettings
                {
                    IncludePhoneList = _phoneListIncluded,
                    PhoneListAfterCover = _phoneListAfterCover
                }, false);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Church directory settings were not saved to the database.", ex);
            }
        }

        private void InitializePhoneListControls()
        {
            CheckBoxPhoneList = new RockToggle
            {
                Name = "CheckBoxPhoneList",
                Text = Strings.Get("ChurchDirectory_CheckBoxPhoneList_Text"),
                Location = new Point(860, 74),
                Size = new Size(360, 34),
                Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold),
                TabIndex = 3
            };

            ComboBoxPhoneListPlacement = new ComboBox
            {
                Name = "ComboBoxPhoneListPlacement",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Location = new Point(860, 112),
                Size = new Size(350, 30),
                Font = new Font("Segoe UI", 11F),
                TabIndex = 4
            };
            ComboBoxPhoneListPlacement.Items.AddRange(new object[]
            {
                Strings.Get("ChurchDirectory_PhoneListAfterCover_Text"),
                Strings.Get("ChurchDirectory_PhoneListBeforeEnding_Text")
            });

            PanelBody.Controls.Add(CheckBoxPhoneList);
            PanelBody.Controls.Add(ComboBoxPhoneListPlacement);
            CheckBoxPhoneList.BringToFront();
            ComboBoxPhoneListPlacement.BringToFront();

            LorleVelToolTips.Set(CheckBoxPhoneList, "ChurchDirectory_CheckBoxPhoneList_ToolTip");
            LorleVelToolTips.Set(ComboBoxPhoneListPlacement, "ChurchDirectory_ComboBoxPhoneListPlacement_ToolTip");

            LoadPhoneListSettings();
            _loadingPhoneListSettings = true;
            CheckBoxPhoneList.Checked = PhoneListIncluded;
            ComboBoxPhoneListPlacement.SelectedIndex = PhoneListAfterCover ? 0 : 1;
            ComboBoxPhoneListPlacement.Enabled = CheckBoxPhoneList.Checked;
            _loadingPhoneListSettings = false;

            CheckBoxPhoneList.CheckedChanged += CheckBoxPhoneList_CheckedChanged;
            ComboBoxPhoneListPlacement.SelectedIndexChanged += ComboBoxPhoneListPlacement_SelectedIndexChanged;
            PanelBody.MouseMove += PanelBody_PhoneListMouseMove;
            PanelBody.MouseLeave += (s, e) => HidePhoneListDisabledTip();
        }

        private void CheckBoxPhoneList_CheckedChanged(object sender, EventArgs e)
        {
            ComboBoxPhoneListPlacement.Enabled = CheckBoxPhoneList.Checked;
            if (_loadingPhoneListSettings)
            {
                return;
            }

            _phoneListIncluded = CheckBoxPhoneList.Checked;
            SavePhoneListSettings();
            RefreshDirectoryPreview();
        }

        private void ComboBoxPhoneListPlacement_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_loadingPhoneListSettings)
            {
                return;
            }

            _phoneListAfterCover = ComboBoxPhoneListPlacement.SelectedIndex == 0;
            SavePhoneListSettings();
            RefreshDirectoryPreview();
        }

        private void PanelBody_PhoneListMouseMove(object sender, MouseEventArgs e)
        {
            // The placement choice only means something when the list is on; say so
            // instead of leaving a dead control.
            bool overDisabled = !ComboBoxPhoneListPlacement.Enabled &&
                                ComboBoxPhoneListPlacement.Bounds.Contains(e.Location);
            if (overDisabled && !_phoneListDisabledTipShown)
            {
                _phoneListDisabledTip.Show(
                    Strings.Get("ChurchDirectory_PhoneListPlacementDisabled_ToolTip"),
                    PanelBody,
                    ComboBoxPhoneListPlacement.Left,
                    ComboBoxPhoneListPlacement.Bottom + 4);
                _phoneListDisabledTipShown = true;
            }
            else if (!overDisabled)
            {
                HidePhoneListDisabledTip();
            }
        }

        private void HidePhoneListDisabledTip()
        {
            if (_phoneListDisabledTipShown)
            {
                _phoneListDisabledTip.Hide(PanelBody);
                _phoneListDisabledTipShown = false;
            }
        }

        // Built from the households the printed directory carries; empty when the phone
        // list is turned off.
        private static List<PhoneListEntry> PhoneListEntriesFor(IEnumerable<DirectoryEntry> listed)
        {
            if (!PhoneListIncluded)
            {
                return new List<PhoneListEntry>();
            }

            return ChurchDirectoryPhoneList.Sort(
                listed.SelectMany(entry => entry.People.Select(person =>
                    ChurchDirectoryPhoneList.EntryFor(entry.Family, person))));
        }
        #endregion

        private Panel PanelBody;
        private RockPillButton ButtonChurchDirectoryHelp;
        private RockPillButton ButtonChurchDirectoryClose;
        private PictureBox PictureBoxImage;
        private RockPillButton ButtonChangePicture;
        private RockPillButton ButtonChurchDirectorySave;
        private Label LabelSearch;
        private TextBox TextBoxSearch;
        private RockToggle CheckBoxListedOnly;
        private ComboBox ComboBoxDirectoryScope;
        private RockToggleTree TreeViewDirectory;
        private Label LabelDirectoryStatus;
        private RockCardPanel GroupBoxFamilyDetails;
        private PictureBox PictureBoxDirectoryPdf;
        private RockPillButton ButtonPdfPrevious;
        private RockPillButton ButtonPdfNext;
        private Label LabelPdfPage;
        private RockCardPanel GroupBoxPrivacy;
        private Label LabelEditingFamily;
        private RockToggle CheckBoxIncludePicture;
        private RockToggle CheckBoxIncludeEmail;
        private RockToggle CheckBoxIncludePhone;
        private RockToggle CheckBoxIncludeAddress;
        private RockToggle CheckBoxIncludeName;
        private RockToggle CheckBoxIncludeFamily;
        private RockPillButton ButtonExportDirectory;
        private RockPillButton ButtonEmailDirectory;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private RockBottomBar RockBottomBar;
        private RockToggle CheckBoxPhoneList;
        private ComboBox ComboBoxPhoneListPlacement;
        private Boolean _phoneListDisabledTipShown;
        private Int32 _previewPhoneListPages;
        private Boolean _previewPhoneListAfterCover;
        private Boolean _loadingPhoneListSettings;
        private readonly ToolTip _phoneListDisabledTip = new ToolTip();
    }
}
