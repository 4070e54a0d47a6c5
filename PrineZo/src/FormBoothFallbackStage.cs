/*
 * Keeps at most one live fallback stage window. ShowDown brings the tracked window forward or
 * creates it, HideDown closes it, and the FormClosed handler clears the shared reference so the
 * next ShowDown starts fresh. Sample copies for screenshots are built separately and never
 * tracked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// The booth fallback stage: a large full-window message shown when the service feed cannot
/// be served. Only one stage is open at a time
/// </summary>
public class FormBoothFallbackStage : Form
{
    /// <summary>
    /// The live stage shared by ShowDown and HideDown; null or disposed means none is showing.
    /// </summary>
    private static FormBoothFallbackStage? _open;

    private System.ComponentModel.IContainer? components = null;
    private RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private Label LabelMessage;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonHelp;
    private RockPillButton ButtonClose;

    public FormBoothFallbackStage(bool sample)
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        // Sample stages get no handler, since they are never stored in _open.
        if (!sample)
            FormClosed += (_, _) =>
            {
                if (ReferenceEquals(_open, this)) _open = null;
            };
    }

    /// <summary>
    /// Bring the stage forward when one is already open, so showing it again does not stack
    /// duplicate windows on top of each other
    /// </summary>
    public static void ShowDown(Form? owner)
    {
        if (_open is not null && !_open.IsDisposed)
        {
            OwnedDialog.ShowOwnedInFront(owner, _open);
            return;
        }

        _open = new FormBoothFallbackStage(false);
        OwnedDialog.ShowOwnedInFront(owner, _open);
    }

    /// <summary>
    /// Withdraw the stage without leaving a window the operator must find and dismiss.
    /// No-op when it isn't open
    /// </summary>
    public static void HideDown()
    {
        if (_open is null || _open.IsDisposed) return;
        // Closing fires the FormClosed handler, which resets _open to null.
        _open.Close();
    }

    public static void ShowSample(Form? owner)
    {
        FormBoothFallbackStage stage = new(true);
        ScreenshotSampleWindow.Show(stage, owner);
    }

    private void ButtonHelp_Click(object sender, EventArgs e)
    {
        OwnedDialog.ShowMessage(this, Strings.Get("BoothFallback_HelpBody"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
    }

    private void ButtonClose_Click(object sender, EventArgs e)
    {
        Close();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Docking works as in the alarm window: the header and bottom bar dock first, leaving a fill
    /// panel 384 pixels high, and the message label spans 48 to 328 within it.
    /// </summary>
    private void InitializeComponent()
    {
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        LabelMessage = new Label();
        RockBottomBar = new RockBottomBar();
        ButtonHelp = new RockPillButton();
        ButtonClose = new RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        RockBottomBar.SuspendLayout();
        SuspendLayout();
        //
        // RockHeaderBar
        //
        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(1100, 64);
        //
        // LabelBrand
        //
        LabelBrand.Font = new Font("Segoe UI Semibold", 16f);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(280, 32);
        LabelBrand.Text = Strings.Get("ProPresenterSetup_LabelBrand_Text");
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
        //
        // LabelPageTitle
        //
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 16f);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(300, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(780, 36);
        LabelPageTitle.Text = Strings.Get("BoothFallback_Form_Text");
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
        //
        // PanelBody
        //
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(LabelMessage);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Name = "PanelBody";
        //
        // LabelMessage
        //
        LabelMessage.Font = new Font("Segoe UI Semibold", 36f);
        LabelMessage.ForeColor = RockTheme.Label;
        LabelMessage.Location = new Point(24, 48);
        LabelMessage.Name = "LabelMessage";
        LabelMessage.Size = new Size(1052, 280);
        LabelMessage.Text = Strings.Get("BoothFallback_Message");
        LabelMessage.TextAlign = ContentAlignment.MiddleCenter;
        //
        // RockBottomBar
        //
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonHelp);
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(1100, 72);
        //
        // ButtonHelp
        //
        ButtonHelp.CenterText = true;
        ButtonHelp.Font = new Font("Segoe UI Semibold", 15f);
        ButtonHelp.ForeColor = RockTheme.Header;
        ButtonHelp.IsLight = true;
        ButtonHelp.Location = new Point(744, 12);
        ButtonHelp.Name = "ButtonHelp";
        ButtonHelp.Size = new Size(160, 48);
        ButtonHelp.Text = Strings.Main_ButtonHelp_Text;
        ButtonHelp.Click += ButtonHelp_Click;
        //
        // ButtonClose
        //
        ButtonClose.CenterText = true;
        ButtonClose.Font = new Font("Segoe UI Semibold", 15f);
        ButtonClose.ForeColor = RockTheme.Header;
        ButtonClose.IsLight = true;
        ButtonClose.Location = new Point(916, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new Size(160, 48);
        ButtonClose.Text = Strings.ProPresenterSetup_ButtonClose_Text;
        ButtonClose.Click += ButtonClose_Click;
        //
        // FormBoothFallbackStage
        //
        AutoScaleDimensions = new SizeF(96f, 96f);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        ClientSize = new Size(1100, 520);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormBoothFallbackStage";
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.Get("BoothFallback_Form_Text");
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
