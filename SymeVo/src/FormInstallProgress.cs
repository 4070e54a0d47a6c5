/*
 * Shows a fixed, top-most dialog while LocalDatabaseSetup.Run works on a thread-pool thread.
 * Progress updates and the final result are marshalled back to the UI thread with BeginInvoke.
 * When setup finishes, ExitCode is set and the form closes, which ends the caller's message loop.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo;

namespace SymeVo;

/// <summary>Small window shown while the local database is set up.</summary>
internal class FormInstallProgress : Form
{
    private System.ComponentModel.IContainer components = null!;
    private Panel PanelHeader = null!;
    private Label LabelTitle = null!;
    private Label LabelPageTitle = null!;
    private Panel PanelBody = null!;
    private Label LabelStatus = null!;
    private ProgressBar ProgressInstall = null!;

    /// <summary>Exit code for the host process (4 when setup fails).</summary>
    public int ExitCode { get; private set; } = 4;

    public FormInstallProgress() => InitializeComponent();

    private void FormInstallProgress_Shown(object? sender, System.EventArgs e)
    {
        // Setup runs off the UI thread so the dialog keeps painting; nothing awaits the task, so
        // its result reaches the form only through RunInstall.
        Task.Run(RunInstall);
    }

    private void RunInstall()
    {
        int code;
        try
        {
            code = LocalDatabaseSetup.Run(Report);
        }
        catch (Exception)
        {
            // An exception gives the same code 4 as ExitCode's starting value, so the host sees
            // failure either way.
            code = 4;
        }

        // A disposed form has no window handle for BeginInvoke, so the code is stored directly
        // instead.
        if (IsDisposed)
        {
            ExitCode = code;
            return;
        }

        BeginInvoke(new System.Action(() =>
        {
            ExitCode = code;
            Close();
        }));
    }

    private void Report(int percent, string message)
    {
        if (IsDisposed)
        {
            return;
        }

        BeginInvoke(new System.Action(() =>
        {
            // ProgressBar.Value throws outside Minimum..Maximum (0 to 100 here), so a value such
            // as 150 is skipped while the message still updates.
            if (percent >= ProgressInstall.Minimum && percent <= ProgressInstall.Maximum)
            {
                ProgressInstall.Value = percent;
            }

            LabelStatus.Text = message;
        }));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
        PanelHeader = new Panel();
        LabelTitle = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        LabelStatus = new Label();
        ProgressInstall = new ProgressBar();
        PanelHeader.SuspendLayout();
        PanelBody.SuspendLayout();
        SuspendLayout();

        PanelHeader.BackColor = System.Drawing.Color.FromArgb(15, 37, 71);
        PanelHeader.Controls.Add(LabelTitle);
        PanelHeader.Controls.Add(LabelPageTitle);
        PanelHeader.Dock = DockStyle.Top;
        PanelHeader.Name = "PanelHeader";
        PanelHeader.Size = new System.Drawing.Size(560, 64);

        LabelTitle.BackColor = System.Drawing.Color.FromArgb(15, 37, 71);
        LabelTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        LabelTitle.ForeColor = System.Drawing.Color.White;
        LabelTitle.Location = new System.Drawing.Point(20, 16);
        LabelTitle.Name = "LabelTitle";
        LabelTitle.Size = new System.Drawing.Size(220, 32);
        LabelTitle.TabIndex = 0;
        LabelTitle.Text = "LorleVel™";
        LabelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

        LabelPageTitle.BackColor = System.Drawing.Color.FromArgb(15, 37, 71);
        LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = System.Drawing.Color.White;
        LabelPageTitle.Location = new System.Drawing.Point(240, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new System.Drawing.Size(300, 36);
        LabelPageTitle.Text = "Database";
        LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

        LabelStatus.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        LabelStatus.ForeColor = System.Drawing.Color.FromArgb(15, 23, 42);
        LabelStatus.Location = new System.Drawing.Point(24, 16);
        LabelStatus.Name = "LabelStatus";
        LabelStatus.Size = new System.Drawing.Size(512, 88);
        LabelStatus.TabIndex = 1;
        LabelStatus.Text = "Preparing the database on this PC.";

        ProgressInstall.Location = new System.Drawing.Point(24, 116);
        ProgressInstall.MarqueeAnimationSpeed = 30;
        ProgressInstall.Name = "ProgressInstall";
        ProgressInstall.Size = new System.Drawing.Size(512, 28);
        ProgressInstall.Style = ProgressBarStyle.Continuous;
        ProgressInstall.TabIndex = 2;

        PanelBody.BackColor = System.Drawing.Color.FromArgb(233, 239, 248);
        PanelBody.Controls.Add(LabelStatus);
        PanelBody.Controls.Add(ProgressInstall);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new System.Drawing.Size(560, 176);

        AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = System.Drawing.Color.FromArgb(233, 239, 248);
        ClientSize = new System.Drawing.Size(560, 240);
        ControlBox = false;
        Controls.Add(PanelBody);
        Controls.Add(PanelHeader);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormInstallProgress";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Database";
        TopMost = true;
        Shown += FormInstallProgress_Shown;

        PanelHeader.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        ResumeLayout(false);
    }

    #endregion
}
