/*
 * Runs one booth alarm window that the rest of the program switches between a "feed down" state
 * and a "feed recovered" state, plus separate sample copies for screenshots. ShowDown creates or
 * reuses the single tracked window and paints the down text. ShowRecovered only repaints that same
 * window, so it has an effect only after ShowDown. The backup button builds an ordered, lazily
 * read list of candidate decks, passes it to BoothBackupDeck to choose and open one, and writes
 * any failure into the body text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// The booth alarm shown when the service feed goes down. It tells the person in the booth what
/// happened and offers a button that opens a backup presentation. When the feed recovers, the
/// same window is repainted with the recovered message and the button is hidden
/// </summary>
public class FormBoothCrashAlert : Form
{
    /// <summary>
    /// The one live alarm shared by the static Show methods; the FormClosed handler clears it so
    /// the next ShowDown builds a fresh window.
    /// </summary>
    private static FormBoothCrashAlert? _open;
    /// <summary>
    /// Set for screenshot copies so the backup button opens nothing.
    /// </summary>
    private readonly bool _sample;

    private System.ComponentModel.IContainer? components = null;
    private RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private Label LabelBody;
    private RockPillButton ButtonOpenBackup;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonHelp;
    private RockPillButton ButtonClose;

    public FormBoothCrashAlert(bool sample)
    {
        _sample = sample;
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        LorleVelToolTips.Set(ButtonOpenBackup, "BoothAlert_OpenBackup_ToolTip", false);
        // The reference check stops a closing sample window, which is never stored in _open, from
        // clearing the live alarm.
        FormClosed += (_, _) =>
        {
            if (ReferenceEquals(_open, this)) _open = null;
        };
    }

    public static void ShowDown(Form? owner)
    {
        if (_open is null || _open.IsDisposed)
            _open = new FormBoothCrashAlert(false);

        // Repainted on every call because an earlier PaintRecovered may have hidden the backup
        // button and swapped the texts.
        _open.PaintDown();
        OwnedDialog.ShowOwnedInFront(owner, _open);
        // Checked again because the window may have been disposed by the time the show call
        // returns.
        if (!_open.IsDisposed)
            _open.TopMost = true;
    }

    public static void ShowRecovered()
    {
        if (_open is null || _open.IsDisposed) return;         // it was never shown

        _open.PaintRecovered();
        // Reuses the existing window instead of opening a new one, so the recovered message
        // replaces the down message in place.
        _open.Activate();
    }

    public static void ShowSample(Form? owner)
    {
        // This instance is never assigned to _open, so it cannot take over the live alarm.
        FormBoothCrashAlert alert = new(true);
        alert.PaintDown();
        ScreenshotSampleWindow.Show(alert, owner);
    }

    private void PaintDown()
    {
        Text = Strings.Get("BoothAlert_Form_Text");
        LabelPageTitle.Text = Strings.Get("BoothAlert_Form_Text");
        LabelBody.Text = Strings.Get("BoothAlert_Body");
        ButtonOpenBackup.Visible = true;
    }

    private void PaintRecovered()
    {
        Text = Strings.Get("BoothAlert_RecoveredTitle");
        LabelPageTitle.Text = Strings.Get("BoothAlert_RecoveredTitle");
        LabelBody.Text = Strings.Get("BoothAlert_Recovered");
        ButtonOpenBackup.Visible = false;
    }

    private void ButtonOpenBackup_Click(object sender, EventArgs e)
    {
        if (_sample) return;

        // Candidates are produced lazily and in order: closing deck, then the announcements,
        // prayer requests and sermon folders.
        string chosen = BoothBackupDeck.Choose(BackupCandidates());
        // On failure the body label shows the reported reason, or the generic no-backup message
        // when that reason is blank; the window stays open.
        if (!BoothBackupDeck.TryOpen(chosen, out string failure))
            LabelBody.Text = string.IsNullOrWhiteSpace(failure) ? Strings.Get("BoothAlert_NoBackup") : failure;
    }

    /// <summary>
    /// This Sunday's closing-slide deck first, then the newest file in each of the three
    /// service PowerPoint folders
    /// </summary>
    private static IEnumerable<string> BackupCandidates()
    {
        yield return ClosingSlideFiles.PptxPath(ClosingSlideWeek.NextSunday(DateTime.Today), null);

        // An empty string stands for an unset or unreadable folder, and NewestPowerPoint turns it
        // into no candidate.
        string announcements = string.Empty;
        string prayer = string.Empty;
        string sermon = string.Empty;
        try
        {
            if (FormApplicationSettings.Instance is not null)
            {
                announcements = FormApplicationSettings.Instance.UserSettings.PathToAnnouncementsPowerPoints ?? string.Empty;
                prayer = FormApplicationSettings.Instance.UserSettings.PathToPrayerRequestsPowerPoints ?? string.Empty;
                sermon = FormApplicationSettings.Instance.UserSettings.PathToSermonPowerPoints ?? string.Empty;
            }
        }
        catch (Exception ex)
        {
            // An unreadable settings store must not block the fallback: the closing-deck
            // candidate above still stands, and the failure is logged
            SimpleFileLogger.LogError("Service PowerPoint folders could not be read for the booth backup.", ex);
        }

        // A folder without any .pptx yields nothing, so the sequence may hold only the closing
        // deck.
        foreach (string folder in new[] { announcements, prayer, sermon })
        {
            string file = NewestPowerPoint(folder);
            if (file.Length > 0) yield return file;
        }
    }

    private static string NewestPowerPoint(string folder)
    {
        if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
            return string.Empty;

        try
        {
            string? newest = null;
            DateTime newestWrite = DateTime.MinValue;
            foreach (string file in Directory.GetFiles(folder, "*.pptx"))
            {
                DateTime write = File.GetLastWriteTime(file);
                // The strict comparison keeps the first file seen on a tie: if two decks were both
                // last written at 09:00, whichever GetFiles lists first wins.
                if (newest is null || write > newestWrite)
                {
                    newest = file;
                    newestWrite = write;
                }
            }
            return newest ?? string.Empty;
        }
        catch (Exception ex)
        {
            // A permissions or share hiccup on one folder must not take the alert down; it is logged
            SimpleFileLogger.LogError("A service PowerPoint folder could not be listed.", ex);
            return string.Empty;
        }
    }

    private void ButtonHelp_Click(object sender, EventArgs e)
    {
        OwnedDialog.ShowMessage(this, Strings.Get("BoothAlert_HelpBody"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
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
    /// Controls are added panel, bottom bar, header, and WinForms docks them in reverse order, so
    /// the header and bottom bar take their 64 and 72 pixels first. The fill panel gets the
    /// remaining 520 − 64 − 72 = 384 pixels, enough for the body label (24 to 204) and the button
    /// (220 to 268).
    /// </summary>
    private void InitializeComponent()
    {
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        LabelBody = new Label();
        ButtonOpenBackup = new RockPillButton();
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
        LabelPageTitle.Text = Strings.Get("BoothAlert_Form_Text");
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
        //
        // PanelBody
        //
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(LabelBody);
        PanelBody.Controls.Add(ButtonOpenBackup);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Name = "PanelBody";
        //
        // LabelBody
        //
        LabelBody.Font = new Font("Segoe UI", 14f);
        LabelBody.ForeColor = RockTheme.Label;
        LabelBody.Location = new Point(24, 24);
        LabelBody.Name = "LabelBody";
        LabelBody.Size = new Size(1052, 180);
        LabelBody.Text = Strings.Get("BoothAlert_Body");
        //
        // ButtonOpenBackup
        //
        ButtonOpenBackup.CenterText = true;
        ButtonOpenBackup.Font = new Font("Segoe UI Semibold", 15f);
        ButtonOpenBackup.ForeColor = Color.White;
        ButtonOpenBackup.IsPrimary = true;
        ButtonOpenBackup.Location = new Point(24, 220);
        ButtonOpenBackup.Name = "ButtonOpenBackup";
        ButtonOpenBackup.Size = new Size(720, 48);
        ButtonOpenBackup.Text = Strings.Get("BoothAlert_OpenBackup");
        ButtonOpenBackup.Click += ButtonOpenBackup_Click;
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
        // FormBoothCrashAlert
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
        Name = "FormBoothCrashAlert";
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.Get("BoothAlert_Form_Text");
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
