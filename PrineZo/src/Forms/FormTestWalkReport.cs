using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms;

/// <summary>
/// Shows the test mode walk report, so the operator can read the result in
/// the system without opening a file. The written <c>report.md</c> stays
/// untouched.
/// </summary>
public sealed class FormTestWalkReport : Form
{
    public FormTestWalkReport(string report)
    {
        Text = Strings.Get("TestWalk_ReportTitle");
        Name = "FormTestWalkReport";
        StartPosition = FormStartPosition.CenterScreen;
        // Resizable so a long report can be read at any screen size.
        FormBorderStyle = FormBorderStyle.Sizable;
        MinimizeBox = true;
        MaximizeBox = true;
        BackColor = Color.White;
        ForeColor = Color.Black;
        Font = new Font("Segoe UI", 12f);
        ClientSize = new Size(960, 640);
        MinimumSize = new Size(720, 480);

        Label title = new Label
        {
            Name = "LabelTestWalkReport",
            Dock = DockStyle.Top,
            Height = 48,
            Text = Strings.Get("TestWalk_ReportTitle"),
            Font = new Font("Segoe UI Semibold", 20f),
            ForeColor = Color.Black,
            BackColor = Color.White,
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(16, 0, 16, 0)
        };

        // One button, on the right of the bottom bar.
        RockPillButton closeButton = new RockPillButton
        {
            Name = "ButtonTestWalkReportClose",
            Text = Strings.Get("TestWalk_ReportClose"),
            Anchor = AnchorStyles.Top | AnchorStyles.Right,
            Location = new Point(760, 12),
            Size = new Size(160, 48),
            CenterText = true,
            IsPrimary = true,
            Font = new Font("Segoe UI Semibold", 15f),
            BackColor = RockTheme.Header,
            ForeColor = Color.White
        };
        LorleVelToolTips.Set(closeButton, "TestWalk_ReportClose_ToolTip");
        closeButton.Click += (_, _) => Close();

        Panel bottomBar = new Panel
        {
            Name = "PanelTestWalkReportBar",
            Dock = DockStyle.Bottom,
            // Made as wide as the form before the button joins it, so the button's right anchor
            // keeps it 40 pixels from the right edge rather than past it.
            Size = new Size(ClientSize.Width, 72),
            BackColor = Color.White
        };
        bottomBar.Controls.Add(closeButton);

        // A null report shows as an empty box. The vertical scroll bar appears only above 1800
        // characters, so a report of 1801 characters gets one and one of 1800 does not.
        TextBox textBox = new TextBox
        {
            Name = "TextTestWalkReport",
            Dock = DockStyle.Fill,
            Multiline = true,
            ReadOnly = true,
            BorderStyle = BorderStyle.None,
            Font = new Font("Segoe UI", 14f),
            BackColor = Color.White,
            ForeColor = Color.Black,
            Text = report ?? string.Empty,
            ScrollBars = (report ?? string.Empty).Length > 1800
                ? ScrollBars.Vertical
                : ScrollBars.None,
            WordWrap = true
        };
        LorleVelToolTips.Set(textBox, "TestWalk_ReportText_ToolTip");

        // Docking is laid out from the last control added. The title takes the top first, then the
        // bar takes the bottom, and the text box fills what is left. Adding the text box last
        // would let it cover the bar.
        Controls.Add(textBox);
        Controls.Add(bottomBar);
        Controls.Add(title);

        // Escape and Enter both close, since the form has only this one button.
        CancelButton = closeButton;
        AcceptButton = closeButton;

        LorleVelToolTips.Attach(this);
    }

    /// <summary>
    /// Opens the report the way the live system does, for the screen check.
    /// </summary>
    public static FormTestWalkReport OpenForScreenCheck()
    {
        // Sample rows for the screen check; nothing is read from disk here.
        return new FormTestWalkReport(
            "Screen walk passed." + Environment.NewLine + Environment.NewLine +
            "worship-planner    pass    1200 ms" + Environment.NewLine +
            "presenter-service  pass     900 ms" + Environment.NewLine);
    }

    /// <summary>
    /// Reads the <c>report.md</c> the walk wrote into
    /// <paramref name="outputDirectory"/> and shows it in the system. A read
    /// failure logs a warning and shows the "report missing" text instead.
    /// </summary>
    public static void ShowFinished(string outputDirectory)
    {
        // A null directory gives the relative path "report.md", which resolves against the current
        // working directory.
        string reportPath = Path.Combine(outputDirectory ?? string.Empty, "report.md");
        string report;
        try
        {
            // A missing file is not an error: it shows the missing-report text without logging a
            // warning.
            report = File.Exists(reportPath)
                ? File.ReadAllText(reportPath)
                : Strings.Get("TestWalk_ReportMissing");
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The test walk report could not be read. " + ex.Message);
            report = Strings.Get("TestWalk_ReportMissing");
        }

        // Show the dialog in front of the other windows.
        try
        {
            // The using block disposes the form after the modal dialog returns.
            using (FormTestWalkReport form = new FormTestWalkReport(report))
            {
                OwnedDialog.ShowDialogInFront(null, form);
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The test walk report could not be shown. " + ex.Message);
        }
    }
}
