/*
 * Shows canvass counts per area, team and class in a resizable list, loaded either from built-in
 * sample facts or from database facts summarized off the UI thread. The load runs from the form's
 * Load event and stores the summary rows in _data. The print and CSV buttons export whatever _data
 * holds, so before a load finishes, or after a failed one, they get the previous rows or an empty
 * list. Status and failure messages go to a label docked under the list.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>Canvass summary values computed directly from the local canvass database.</summary>
public sealed class FormCanvassSummary : Form
{
    /// <summary>
    /// Chooses between the fixed Sample facts and the database in LoadRowsAsync; set once in the
    /// constructor.
    /// </summary>
    private readonly bool _sample;
    private readonly ListView _rows = new ListView();
    private readonly Label _status = new Label();
    /// <summary>
    /// Starts as an empty list so that printing or saving before the load completes passes an empty
    /// list rather than null.
    /// </summary>
    private List<CanvassSummaryRow> _data = new List<CanvassSummaryRow>();

    /// <summary>Initializes a new instance of the FormCanvassSummary class.</summary>
    public FormCanvassSummary(bool sample)
    {
        _sample = sample;
        Text = Strings.Get("Canvass_SummaryTitle");
        Name = "FormCanvassSummary";
        AutoScaleMode = AutoScaleMode.Dpi;
        Font = new Font("Segoe UI", 11F);
        BackColor = RockTheme.Page;
        FormBorderStyle = FormBorderStyle.Sizable;
        StartPosition = FormStartPosition.CenterScreen;
        ClientSize = new Size(1100, 640);
        // SizeFromClientSize adds the border and caption, so the 860x480 limit applies to the
        // client area like ClientSize above.
        MinimumSize = SizeFromClientSize(new Size(860, 480));

        var header = new RockHeaderBar { Dock = DockStyle.Top, Height = 48 };
        header.Controls.Add(new Label
        {
            Text = Strings.Get("Canvass_SummaryTitle"),
            Dock = DockStyle.Fill,
            ForeColor = RockTheme.HeaderText,
            BackColor = RockTheme.Header,
            Font = new Font("Segoe UI Semibold", 16F),
            TextAlign = ContentAlignment.MiddleLeft,
            Padding = new Padding(16, 0, 16, 0),
        });

        var bottom = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
        RockPillButton print = Pill("ButtonPrintCanvassSummary", Strings.Get("Canvass_PrintSummary"),
            "Canvass_PrintSummary_ToolTip", (_, _) => PrintSummary());
        RockPillButton csv = Pill("ButtonSaveCanvassCsv", Strings.Get("Canvass_SaveCsv"),
            "Canvass_SaveCsv_ToolTip", (_, _) => SaveCsv());
        RockPillButton help = Pill("ButtonCanvassSummaryHelp", Strings.Get("Canvass_Help"),
            "Canvass_Help_ToolTip", (_, _) =>
                FormGeneralHelp.Show(this, Strings.Get("Canvass_SummaryTitle"),
                    Strings.Get("Canvass_SummaryHelp"), "Classes", null, null));
        help.IsDanger = true;
        help.ForeColor = RockTheme.Danger;
        RockPillButton close = Pill("ButtonCanvassSummaryClose", Strings.Get("Canvass_Close"),
            "Canvass_Close_ToolTip", (_, _) => Close());
        bottom.Controls.Add(print);
        bottom.Controls.Add(csv);
        bottom.Controls.Add(help);
        bottom.Controls.Add(close);
        // Lays out the buttons whenever the bar resizes. For example, with a bar width of 1000,
        // right is 1000-16-140 = 844, so close sits at x 844 and help at 844-12-140 = 692. Print
        // stays at x 16 and csv at 248, which is 16+220+12.
        bottom.Resize += (_, _) =>
        {
            int right = bottom.ClientSize.Width - 16 - 140;
            help.Bounds = new Rectangle(right - 12 - 140, 12, 140, 48);
            close.Bounds = new Rectangle(right, 12, 140, 48);
            print.Bounds = new Rectangle(16, 12, 220, 48);
            csv.Bounds = new Rectangle(248, 12, 160, 48);
        };

        _rows.Name = "ListCanvassSummary";
        _rows.Dock = DockStyle.Fill;
        _rows.View = View.Details;
        _rows.FullRowSelect = true;
        _rows.GridLines = true;
        _rows.HeaderStyle = ColumnHeaderStyle.Nonclickable;
        _rows.Columns.Add(Strings.Get("Canvass_ColArea"), 180);
        _rows.Columns.Add(Strings.Get("Canvass_ColTeam"), 180);
        _rows.Columns.Add(Strings.Get("Canvass_ColClass"), 200);
        _rows.Columns.Add(Strings.Get("Canvass_ColVisited"), 100);
        _rows.Columns.Add(Strings.Get("Canvass_ColProspects"), 110);
        _rows.Columns.Add(Strings.Get("Canvass_ColVisitRequests"), 130);
        _rows.Columns.Add(Strings.Get("Canvass_ColPrayers"), 140);
        LorleVelToolTips.Set(_rows, "CanvassSummary_ListCanvassSummary_ToolTip", false);

        _status.Name = "LabelCanvassSummaryStatus";
        _status.Dock = DockStyle.Bottom;
        _status.Height = 36;
        _status.Padding = new Padding(16, 6, 16, 6);
        _status.Text = Strings.Get("Canvass_SummaryHelp");

        // WinForms docks the last added control at the outer edge first. So the header takes the
        // top, the bottom bar the bottom, and the status label sits just above the bottom bar,
        // while the Fill list gets the remaining space.
        Controls.Add(_rows);
        Controls.Add(_status);
        Controls.Add(bottom);
        Controls.Add(header);
        LorleVelToolTips.Attach(this);
        // The Load handler is async, so the summary is built after the form starts showing and
        // rows fill in when the task completes.
        Load += async (_, _) => await LoadRowsAsync();
    }

    /// <summary>Opens the canvass summary report as a modal dialog.</summary>
    public static void Open(Form owner, bool sample)
    {
        // The dialog is disposed once the modal call returns.
        using (var dialog = new FormCanvassSummary(sample))
        {
            OwnedDialog.ShowDialogInFront(owner, dialog);
        }
    }

    private async System.Threading.Tasks.Task LoadRowsAsync()
    {
        try
        {
            // The database read and Build run on a thread-pool thread. The await resumes on the UI
            // thread, so the list and label below are touched only there. Sample data is built
            // inline without a task.
            List<CanvassSummaryRow> rows = _sample
                ? Sample()
                : await System.Threading.Tasks.Task.Run(() =>
                    CanvassSummaryMath.Build(CanvassDatabase.Instance.ListSummaryFacts()));
            // The form may have been closed while the task ran, so its controls are not touched
            // afterward.
            if (IsDisposed)
            {
                return;
            }
            // _data is replaced only on success; an exception leaves the previous rows for
            // printing and CSV.
            _data = rows;
            _rows.Items.Clear();
            foreach (CanvassSummaryRow row in rows)
            {
                var item = new ListViewItem(row.Area);
                item.SubItems.Add(row.Team);
                item.SubItems.Add(row.ClassOrGroup);
                // Counts use the current culture, so digit grouping follows the user's settings.
                item.SubItems.Add(row.Visited.ToString(System.Globalization.CultureInfo.CurrentCulture));
                item.SubItems.Add(row.Prospects.ToString(System.Globalization.CultureInfo.CurrentCulture));
                item.SubItems.Add(row.VisitRequests.ToString(System.Globalization.CultureInfo.CurrentCulture));
                item.SubItems.Add(row.PrayerRequests.ToString(System.Globalization.CultureInfo.CurrentCulture));
                _rows.Items.Add(item);
            }
            // Only an empty result changes the status. Otherwise the label keeps the help text set
            // in the constructor.
            if (rows.Count == 0)
            {
                _status.Text = Strings.Get("Canvass_NoRows");
            }
        }
        catch (Exception ex)
        {
            // Exceptions thrown inside Task.Run are rethrown at the await and end up here too.
            SimpleFileLogger.LogWarning("The canvass summary could not be loaded.", ex);
            if (!IsDisposed)
            {
                _status.Text = Strings.Get("Canvass_LoadFailed");
            }
        }
    }

    private void PrintSummary()
    {
        // An empty byte array is treated as a failed build: the status shows the failure text and
        // nothing is offered.
        byte[] pdf = CanvassSummaryPdf.Build(ChurchTenantService.Instance.ChurchNameOrDefault, _data);
        if (pdf.Length == 0)
        {
            _status.Text = Strings.Get("Canvass_LoadFailed");
            return;
        }
        SundaySchoolPrint.Offer(this, pdf, Strings.Get("Canvass_SummaryTitle"), "canvass-summary.pdf");
    }

    private void SaveCsv()
    {
        // The file name is only a default; the user can choose another path in the dialog.
        using (var dialog = new SaveFileDialog { Filter = "CSV (*.csv)|*.csv", FileName = "canvass-summary.csv", Title = Strings.Get("Canvass_CsvTitle") })
        {
            if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
            {
                return;
            }
            try
            {
                // WriteAllText replaces any existing file at the chosen path. I/O errors are
                // logged and reported in the status label.
                System.IO.File.WriteAllText(dialog.FileName, CanvassSummaryMath.ToCsv(_data));
                _status.Text = Strings.Get("Canvass_Saved");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The canvass summary CSV could not be saved.", ex);
                _status.Text = Strings.Get("Canvass_LoadFailed");
            }
        }
    }

    /// <summary>
    /// Feeds four fixed facts through the same Build as real data, so the sample screen follows the
    /// same counting rules. Three facts share one class and the fourth, with an empty result,
    /// belongs to a second class.
    /// </summary>
    private static List<CanvassSummaryRow> Sample()
    {
        return CanvassSummaryMath.Build(new[]
        {
            new CanvassSummaryFact { Area = Strings.Get("Canvass_SampleArea"), Team = Strings.Get("Canvass_SampleTeam"), ClassOrGroup = Strings.Get("Canvass_SampleClass"), Result = "talked", PersonId = 1, IsProspect = true },
            new CanvassSummaryFact { Area = Strings.Get("Canvass_SampleArea"), Team = Strings.Get("Canvass_SampleTeam"), ClassOrGroup = Strings.Get("Canvass_SampleClass"), Result = "wants_visit", PersonId = 2, IsProspect = true },
            new CanvassSummaryFact { Area = Strings.Get("Canvass_SampleArea"), Team = Strings.Get("Canvass_SampleTeam"), ClassOrGroup = Strings.Get("Canvass_SampleClass"), Result = "prayer_request" },
            new CanvassSummaryFact { Area = Strings.Get("Canvass_SampleArea"), Team = Strings.Get("Canvass_SampleTeam"), ClassOrGroup = Strings.Get("Canvass_SampleChildren"), Result = string.Empty },
        });
    }

    /// <summary>
    /// Gives every bottom button the same light pill style and tooltip wiring. Position and size
    /// come later from the bottom bar's Resize handler.
    /// </summary>
    private static RockPillButton Pill(string name, string text, string tip, EventHandler click)
    {
        var button = new RockPillButton
        {
            Name = name,
            Text = text,
            CenterText = true,
            IsLight = true,
            Font = new Font("Segoe UI Semibold", 14F),
            MinimumSize = new Size(48, 48),
        };
        // The caller's handler is attached directly, so each button runs exactly the lambda passed
        // in the constructor.
        button.Click += click;
        LorleVelToolTips.Set(button, tip, false);
        return button;
    }
}
