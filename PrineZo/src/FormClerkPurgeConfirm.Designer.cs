using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

public partial class FormClerkPurgeConfirm
{
    private System.ComponentModel.IContainer components;
    private ToolTip ToolTipPurge;
    private RockHeaderBar RockHeaderBar;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private Label LabelPrompt;
    private Label LabelWord;
    private TextBox TextConfirm;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonDelete;
    private RockPillButton ButtonCancel;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        ToolTipPurge = new ToolTip(components);
        RockHeaderBar = new RockHeaderBar();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        LabelPrompt = new Label();
        LabelWord = new Label();
        TextConfirm = new TextBox();
        RockBottomBar = new RockBottomBar();
        ButtonDelete = new RockPillButton();
        ButtonCancel = new RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        RockBottomBar.SuspendLayout();
        SuspendLayout();
        //
        // RockHeaderBar
        //
        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.ForeColor = RockTheme.HeaderText;
        RockHeaderBar.Location = new Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(760, 64);
        RockHeaderBar.TabIndex = 0;
        //
        // LabelPageTitle
        //
        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(16, 12);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(728, 40);
        LabelPageTitle.TabIndex = 0;
        LabelPageTitle.Text = Strings.ClerkPurge_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleLeft;
        //
        // PanelBody
        //
        PanelBody.AutoScroll = false;
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(LabelPrompt);
        PanelBody.Controls.Add(LabelWord);
        PanelBody.Controls.Add(TextConfirm);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(760, 196);
        PanelBody.TabIndex = 1;
        //
        // LabelPrompt
        //
        LabelPrompt.AutoEllipsis = true;
        LabelPrompt.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPrompt.ForeColor = RockTheme.Label;
        LabelPrompt.Location = new Point(16, 16);
        LabelPrompt.Name = "LabelPrompt";
        LabelPrompt.Size = new Size(728, 96);
        LabelPrompt.TabIndex = 0;
        LabelPrompt.Text = Strings.ClerkPurge_LabelPrompt;
        //
        // LabelWord
        //
        LabelWord.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelWord.ForeColor = RockTheme.Label;
        LabelWord.Location = new Point(16, 120);
        LabelWord.Name = "LabelWord";
        LabelWord.Size = new Size(728, 24);
        LabelWord.TabIndex = 1;
        LabelWord.Text = Strings.ClerkPurge_LabelWord_Text;
        //
        // TextConfirm
        //
        TextConfirm.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextConfirm.ForeColor = RockTheme.Label;
        TextConfirm.Location = new Point(16, 148);
        TextConfirm.Name = "TextConfirm";
        TextConfirm.Size = new Size(360, 32);
        TextConfirm.TabIndex = 2;
        ToolTipPurge.SetToolTip(TextConfirm, Strings.ClerkPurge_TextConfirm_ToolTip);
        TextConfirm.TextChanged += TextConfirm_TextChanged;
        //
        // RockBottomBar
        //
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonDelete);
        RockBottomBar.Controls.Add(ButtonCancel);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.Location = new Point(0, 260);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(760, 72);
        RockBottomBar.TabIndex = 2;
        //
        // ButtonDelete
        //
        ButtonDelete.CenterText = true;
        ButtonDelete.Enabled = false;
        ButtonDelete.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonDelete.ForeColor = Color.White;
        ButtonDelete.IsDanger = true;
        ButtonDelete.Location = new Point(16, 12);
        ButtonDelete.Name = "ButtonDelete";
        ButtonDelete.Size = new Size(220, 48);
        ButtonDelete.TabIndex = 3;
        ButtonDelete.Text = Strings.ClerkPurge_ButtonDelete_Text;
        ToolTipPurge.SetToolTip(ButtonDelete, Strings.ClerkPurge_ButtonDelete_ToolTip);
        ButtonDelete.Click += ButtonDelete_Click;
        //
        // ButtonCancel
        //
        ButtonCancel.CenterText = true;
        ButtonCancel.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonCancel.ForeColor = RockTheme.Label;
        ButtonCancel.IsPrimary = false;
        ButtonCancel.Location = new Point(524, 12);
        ButtonCancel.Name = "ButtonCancel";
        ButtonCancel.Size = new Size(220, 48);
        ButtonCancel.TabIndex = 0;
        ButtonCancel.Text = Strings.ClerkPurge_ButtonCancel_Text;
        ToolTipPurge.SetToolTip(ButtonCancel, Strings.ClerkPurge_ButtonCancel_ToolTip);
        ButtonCancel.Click += ButtonCancel_Click;
        //
        // FormClerkPurgeConfirm
        //
        AcceptButton = ButtonCancel;
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        AutoScroll = false;
        BackColor = RockTheme.Page;
        CancelButton = ButtonCancel;
        ClientSize = new Size(760, 332);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormClerkPurgeConfirm";
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.ClerkPurge_Form_Text;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        PanelBody.PerformLayout();
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
