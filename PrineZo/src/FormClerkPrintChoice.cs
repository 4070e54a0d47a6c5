/*
 * A modal prompt that records whether a print should include attachments. Main and All each set
 * IncludeAttachments and then DialogResult OK. Cancel sets only DialogResult Cancel. Enter maps to
 * Main through AcceptButton, and Escape maps to Cancel through CancelButton.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>Main / All / Cancel prompt for printing a packet that has attachments.</summary>
public class FormClerkPrintChoice : Form
{
    private IContainer components;
    private ToolTip ToolTipPrintChoice;
    private RockHeaderBar RockHeaderBar;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private Label LabelPrompt;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonMain;
    private RockPillButton ButtonAll;
    private RockPillButton ButtonCancel;

    public FormClerkPrintChoice()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
    }

    /// <summary>True when the user chose to include the attachments.</summary>
    public bool IncludeAttachments { get; private set; }

    public static FormClerkPrintChoice OpenForScreenCheck() => new();

    private void ButtonMain_Click(object sender, EventArgs e)
    {
        IncludeAttachments = false;
        // Assigning DialogResult on a modally shown form closes it, so no Close call is needed.
        DialogResult = DialogResult.OK;
    }

    private void ButtonAll_Click(object sender, EventArgs e)
    {
        IncludeAttachments = true;
        DialogResult = DialogResult.OK;
    }

    private void ButtonCancel_Click(object sender, EventArgs e)
    {
        // IncludeAttachments is left at its last value here, so callers must check DialogResult
        // before reading it.
        DialogResult = DialogResult.Cancel;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new Container();
        ToolTipPrintChoice = new ToolTip(components);
        RockHeaderBar = new RockHeaderBar();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        LabelPrompt = new Label();
        RockBottomBar = new RockBottomBar();
        ButtonMain = new RockPillButton();
        ButtonAll = new RockPillButton();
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
        RockHeaderBar.Size = new Size(1040, 64);
        RockHeaderBar.TabIndex = 0;
        //
        // LabelPageTitle
        //
        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 20f, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(16, 12);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(1008, 40);
        LabelPageTitle.TabIndex = 0;
        LabelPageTitle.Text = Strings.ClerkPrintChoice_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleLeft;
        //
        // PanelBody
        //
        PanelBody.AutoScroll = false;
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(LabelPrompt);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(1040, 140);
        PanelBody.TabIndex = 1;
        //
        // LabelPrompt
        //
        LabelPrompt.Font = new Font("Segoe UI", 14f, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPrompt.ForeColor = RockTheme.Label;
        LabelPrompt.Location = new Point(16, 16);
        LabelPrompt.Name = "LabelPrompt";
        LabelPrompt.Size = new Size(1008, 108);
        LabelPrompt.TabIndex = 0;
        LabelPrompt.Text = Strings.ClerkPrintChoice_LabelPrompt_Text;
        //
        // RockBottomBar
        //
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonMain);
        RockBottomBar.Controls.Add(ButtonAll);
        RockBottomBar.Controls.Add(ButtonCancel);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.Location = new Point(0, 204);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(1040, 72);
        RockBottomBar.TabIndex = 2;
        //
        // ButtonMain
        //
        ButtonMain.CenterText = true;
        ButtonMain.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonMain.ForeColor = Color.White;
        ButtonMain.IsPrimary = true;
        ButtonMain.Location = new Point(16, 12);
        ButtonMain.Name = "ButtonMain";
        ButtonMain.Size = new Size(400, 48);
        ButtonMain.TabIndex = 1;
        ButtonMain.Text = Strings.ClerkPrintChoice_ButtonMain_Text;
        ToolTipPrintChoice.SetToolTip(ButtonMain, Strings.ClerkPrintChoice_ButtonMain_ToolTip);
        ButtonMain.Click += ButtonMain_Click;
        //
        // ButtonAll
        //
        ButtonAll.CenterText = true;
        ButtonAll.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonAll.ForeColor = Color.White;
        ButtonAll.IsPrimary = true;
        ButtonAll.Location = new Point(428, 12);
        ButtonAll.Name = "ButtonAll";
        ButtonAll.Size = new Size(400, 48);
        ButtonAll.TabIndex = 2;
        ButtonAll.Text = Strings.ClerkPrintChoice_ButtonAll_Text;
        ToolTipPrintChoice.SetToolTip(ButtonAll, Strings.ClerkPrintChoice_ButtonAll_ToolTip);
        ButtonAll.Click += ButtonAll_Click;
        //
        // ButtonCancel
        //
        ButtonCancel.CenterText = true;
        ButtonCancel.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonCancel.ForeColor = Color.White;
        ButtonCancel.IsPrimary = true;
        ButtonCancel.Location = new Point(844, 12);
        ButtonCancel.Name = "ButtonCancel";
        ButtonCancel.Size = new Size(180, 48);
        ButtonCancel.TabIndex = 3;
        ButtonCancel.Text = Strings.ClerkPrintChoice_ButtonCancel_Text;
        ToolTipPrintChoice.SetToolTip(ButtonCancel, Strings.ClerkPrintChoice_ButtonCancel_ToolTip);
        ButtonCancel.Click += ButtonCancel_Click;
        //
        // FormClerkPrintChoice
        //
        AcceptButton = ButtonMain;
        AutoScaleDimensions = new SizeF(96f, 96f);
        AutoScaleMode = AutoScaleMode.Dpi;
        AutoScroll = false;
        BackColor = RockTheme.Page;
        CancelButton = ButtonCancel;
        ClientSize = new Size(1040, 276);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        Font = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormClerkPrintChoice";
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.ClerkPrintChoice_Form_Text;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
