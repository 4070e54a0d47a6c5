using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms
{
    partial class FormCredentialWalkthrough
    {
        System.ComponentModel.IContainer components;

        RockStyleHeader RockStyleHeader;
        Panel PanelBody;
        RockCardPanel PanelCard;
        Label LabelTitle;
        Label LabelFeature;
        Label LabelService;
        Label LabelGroup;
        Label LabelField;
        TextBox TextBoxSteps;
        LinkLabel LinkLabelServicePage;
        Label LabelPasteHint;
        RockBottomBar RockBottomBar;
        RockPillButton ButtonModuleHelp;
        RockPillButton ButtonNext;
        RockPillButton ButtonCloseWalkthrough;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            RockStyleHeader = new RockStyleHeader();
            PanelBody = new Panel();
            PanelCard = new RockCardPanel();
            LabelTitle = new Label();
            LabelFeature = new Label();
            LabelService = new Label();
            LabelGroup = new Label();
            LabelField = new Label();
            TextBoxSteps = new TextBox();
            LinkLabelServicePage = new LinkLabel();
            LabelPasteHint = new Label();
            RockBottomBar = new RockBottomBar();
            ButtonModuleHelp = new RockPillButton();
            ButtonCloseWalkthrough = new RockPillButton();
            ButtonNext = new RockPillButton();
            PanelBody.SuspendLayout();
            PanelCard.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // RockStyleHeader
            //
            RockStyleHeader.BackColor = RockTheme.Header;
            RockStyleHeader.Dock = DockStyle.Top;
            RockStyleHeader.ForeColor = RockTheme.HeaderText;
            RockStyleHeader.Location = new Point(0, 0);
            RockStyleHeader.Margin = new Padding(0);
            RockStyleHeader.Name = "RockStyleHeader";
            RockStyleHeader.PageTitle = "Account steps";
            RockStyleHeader.Size = new Size(860, 64);
            RockStyleHeader.TabIndex = 0;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(PanelCard);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new Size(860, 444);
            PanelBody.TabIndex = 1;
            //
            // PanelCard
            //
            PanelCard.BackColor = RockTheme.Card;
            PanelCard.Controls.Add(LabelTitle);
            PanelCard.Controls.Add(LabelFeature);
            PanelCard.Controls.Add(LabelService);
            PanelCard.Controls.Add(LabelGroup);
            PanelCard.Controls.Add(LabelField);
            PanelCard.Controls.Add(TextBoxSteps);
            PanelCard.Controls.Add(LinkLabelServicePage);
            PanelCard.Controls.Add(LabelPasteHint);
            PanelCard.Dock = DockStyle.Fill;
            PanelCard.Location = new Point(12, 12);
            PanelCard.Name = "PanelCard";
            PanelCard.Size = new Size(836, 420);
            PanelCard.TabIndex = 0;
            //
            // LabelTitle
            //
            LabelTitle.AutoSize = true;
            LabelTitle.BackColor = RockTheme.Card;
            LabelTitle.Font = new Font("Segoe UI", 16F, FontStyle.Bold, GraphicsUnit.Point, 0);
            LabelTitle.ForeColor = RockTheme.Label;
            LabelTitle.Location = new Point(16, 8);
            LabelTitle.Name = "LabelTitle";
            LabelTitle.Size = new Size(90, 30);
            LabelTitle.TabIndex = 0;
            LabelTitle.Text = Strings.CredentialWalkthrough_LabelTitle_Text;
            LabelTitle.Visible = false;
            //
            // LabelFeature
            //
            LabelFeature.AutoSize = true;
            LabelFeature.BackColor = RockTheme.Card;
            LabelFeature.Font = new Font("Segoe UI", 16F, FontStyle.Bold, GraphicsUnit.Point, 0);
            LabelFeature.ForeColor = RockTheme.Label;
            LabelFeature.Location = new Point(16, 40);
            LabelFeature.Name = "LabelFeature";
            LabelFeature.Size = new Size(86, 30);
            LabelFeature.TabIndex = 1;
            LabelFeature.Text = Strings.CredentialWalkthrough_LabelFeature_Text;
            //
            // LabelService
            //
            LabelService.AutoSize = true;
            LabelService.BackColor = RockTheme.Card;
            LabelService.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelService.ForeColor = RockTheme.Label;
            LabelService.Location = new Point(16, 74);
            LabelService.Name = "LabelService";
            LabelService.Size = new Size(70, 25);
            LabelService.TabIndex = 2;
            LabelService.Text = Strings.CredentialWalkthrough_LabelService_Text;
            //
            // LabelGroup
            //
            LabelGroup.AutoSize = true;
            LabelGroup.BackColor = RockTheme.Card;
            LabelGroup.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelGroup.ForeColor = RockTheme.Label;
            LabelGroup.Location = new Point(16, 102);
            LabelGroup.Name = "LabelGroup";
            LabelGroup.Size = new Size(59, 25);
            LabelGroup.TabIndex = 3;
            LabelGroup.Text = Strings.CredentialWalkthrough_LabelGroup_Text;
            //
            // LabelField
            //
            LabelField.AutoSize = true;
            LabelField.BackColor = RockTheme.Card;
            LabelField.Font = new Font("Segoe UI", 14F, FontStyle.Bold, GraphicsUnit.Point, 0);
            LabelField.ForeColor = RockTheme.Label;
            LabelField.Location = new Point(16, 130);
            LabelField.Name = "LabelField";
            LabelField.Size = new Size(40, 25);
            LabelField.TabIndex = 4;
            LabelField.Text = Strings.CredentialWalkthrough_LabelField_Text;
            //
            // TextBoxSteps
            //
            TextBoxSteps.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            TextBoxSteps.BackColor = Color.White;
            TextBoxSteps.BorderStyle = BorderStyle.FixedSingle;
            TextBoxSteps.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxSteps.ForeColor = RockTheme.Label;
            TextBoxSteps.Location = new Point(16, 162);
            TextBoxSteps.Multiline = true;
            TextBoxSteps.Name = "TextBoxSteps";
            TextBoxSteps.ReadOnly = true;
            TextBoxSteps.ScrollBars = ScrollBars.Vertical;
            TextBoxSteps.Size = new Size(804, 148);
            TextBoxSteps.TabIndex = 5;
            TextBoxSteps.Text = Strings.CredentialWalkthrough_TextBoxSteps_Text;
            //
            // LinkLabelServicePage
            //
            LinkLabelServicePage.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            LinkLabelServicePage.AutoSize = true;
            LinkLabelServicePage.BackColor = RockTheme.Card;
            LinkLabelServicePage.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LinkLabelServicePage.Location = new Point(16, 318);
            LinkLabelServicePage.Name = "LinkLabelServicePage";
            LinkLabelServicePage.Size = new Size(188, 25);
            LinkLabelServicePage.TabIndex = 9;
            LinkLabelServicePage.TabStop = true;
            LinkLabelServicePage.Text = Strings.CredentialWalkthrough_LinkLabelServicePage_Text;
            LinkLabelServicePage.Visible = false;
            LinkLabelServicePage.LinkClicked += LinkLabelServicePage_LinkClicked;
            //
            // LabelPasteHint
            //
            LabelPasteHint.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            LabelPasteHint.BackColor = RockTheme.Card;
            LabelPasteHint.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPasteHint.ForeColor = RockTheme.Label;
            LabelPasteHint.Location = new Point(16, 348);
            LabelPasteHint.Name = "LabelPasteHint";
            LabelPasteHint.Size = new Size(804, 60);
            LabelPasteHint.TabIndex = 6;
            LabelPasteHint.Text = Strings.CredentialWalkthrough_LabelPasteHint_Text;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonModuleHelp);
            RockBottomBar.Controls.Add(ButtonCloseWalkthrough);
            RockBottomBar.Controls.Add(ButtonNext);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 508);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(860, 72);
            RockBottomBar.TabIndex = 2;
            //
            // ButtonModuleHelp
            //
            ButtonModuleHelp.AccessibleName = Strings.CredentialWalkthrough_ButtonModuleHelp_AccessibleName;
            ButtonModuleHelp.BackColor = RockTheme.Header;
            ButtonModuleHelp.CenterText = true;
            ButtonModuleHelp.FlatStyle = FlatStyle.Flat;
            ButtonModuleHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonModuleHelp.ForeColor = RockTheme.Danger;
            ButtonModuleHelp.IsDanger = true;
            ButtonModuleHelp.Location = new Point(554, 12);
            ButtonModuleHelp.Name = "ButtonModuleHelp";
            ButtonModuleHelp.Size = new Size(120, 48);
            ButtonModuleHelp.TabIndex = 10;
            ButtonModuleHelp.TabStop = false;
            ButtonModuleHelp.Text = Strings.CredentialWalkthrough_ButtonModuleHelp_Text;
            ButtonModuleHelp.UseVisualStyleBackColor = false;
            ButtonModuleHelp.Click += ButtonModuleHelp_Click;
            //
            // ButtonCloseWalkthrough
            //
            ButtonCloseWalkthrough.BackColor = RockTheme.Header;
            ButtonCloseWalkthrough.CenterText = true;
            ButtonCloseWalkthrough.FlatStyle = FlatStyle.Flat;
            ButtonCloseWalkthrough.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonCloseWalkthrough.ForeColor = RockTheme.Header;
            ButtonCloseWalkthrough.IsLight = true;
            ButtonCloseWalkthrough.Location = new Point(688, 12);
            ButtonCloseWalkthrough.Name = "ButtonCloseWalkthrough";
            ButtonCloseWalkthrough.Size = new Size(160, 48);
            ButtonCloseWalkthrough.TabIndex = 8;
            ButtonCloseWalkthrough.Text = Strings.CredentialWalkthrough_ButtonCloseWalkthrough_Text;
            ButtonCloseWalkthrough.UseVisualStyleBackColor = false;
            ButtonCloseWalkthrough.Click += ButtonCloseWalkthrough_Click;
            //
            // ButtonNext
            //
            ButtonNext.BackColor = RockTheme.Header;
            ButtonNext.CenterText = true;
            ButtonNext.FlatStyle = FlatStyle.Flat;
            ButtonNext.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonNext.ForeColor = Color.White;
            ButtonNext.IsPrimary = true;
            ButtonNext.Location = new Point(12, 12);
            ButtonNext.Name = "ButtonNext";
            ButtonNext.Size = new Size(160, 48);
            ButtonNext.TabIndex = 7;
            ButtonNext.Text = Strings.CredentialWalkthrough_ButtonNext_Text;
            ButtonNext.UseVisualStyleBackColor = false;
            ButtonNext.Click += ButtonNext_Click;
            //
            // FormCredentialWalkthrough
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScroll = true;
            BackColor = RockTheme.Page;
            ClientSize = new Size(860, 580);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockStyleHeader);
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MinimizeBox = false;
            Location = new Point(1100, 40);
            MaximizeBox = false;
            MinimumSize = new Size(720, 480);
            Name = "FormCredentialWalkthrough";
            StartPosition = FormStartPosition.Manual;
            Text = Strings.CredentialWalkthrough_Form_Text;
            TopMost = true;
            FormClosed += FormCredentialWalkthrough_FormClosed;
            PanelBody.ResumeLayout(false);
            PanelCard.ResumeLayout(false);
            PanelCard.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
