using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// The automated layout check: <c>--screen-check [--changed &lt;file&gt;...] [--out &lt;dir&gt;]</c>.
/// The changed files pick the screens (<see cref="ScreenCheckPlan"/>); each screen opens with
/// its demo data at 100 % and 125 % of the simulated monitor, is audited
/// (<see cref="ScreenCheckAudit"/>) and saved as a PNG, and report.json sums it up. No church
/// database is opened. Exit code 0 when every shot passed, 1 otherwise.
/// </summary>
public static class ScreenCheckRunner
{
    public const string Flag = "--screen-check";
    public const string ChangedFlag = "--changed";
    public const string OutFlag = "--out";

    /// <summary>
    /// Each screen is shot once per percent, giving two shots per screen.
    /// </summary>
    private static readonly int[] DpiPercents = { 100, 125 };

    public static bool HasSwitch(IReadOnlyList<string> args)
    {
        return args != null && args.Any(arg => string.Equals(arg, Flag, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>Runs the check and ends the process when the switch is given; otherwise false.</summary>
    public static bool RunIfRequested(string[] args)
    {
        if (!HasSwitch(args))
        {
            return false;
        }

        // Defaults to 1 so that an exception in Run fails the check.
        int exitCode = 1;
        try
        {
            exitCode = Run(args);
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex);
        }
        finally
        {
            // The session flag is cleared even when the run throws.
            ScreenCheckSession.IsActive = false;
        }
        // Flushes the summary line before Environment.Exit ends the process.
        Console.Out.Flush();
        Environment.Exit(exitCode);
        return true;
    }

    public static int Run(string[] args)
    {
        string output = Value(args, OutFlag);
        if (output.Length == 0)
        {
            output = Path.Combine(Directory.GetCurrentDirectory(), "screen-check-out");
        }
        Directory.CreateDirectory(output);

        ScreenCheckRequest request = ScreenCheckPlan.FromChangedFiles(Values(args, ChangedFlag));
        var report = new ScreenCheckReportModel
        {
            UsedListedSet = request.UsedListedSet,
            UnmappedForms = request.UnmappedForms.ToList(),
        };
        var clock = Stopwatch.StartNew();

        // Must run before any screen's form is created.
        ApplicationConfiguration.Initialize();
        ScreenCheckSession.IsActive = true;
        foreach (string id in request.ScreenIds)
        {
            ScreenCheckScreen screen = ScreenCheckCatalog.Find(id);
            if (screen == null)
            {
                // Unknown ids add no shots; with no shots at all, All() is true and the run
                // passes.
                continue;
            }
            foreach (int dpi in DpiPercents)
            {
                report.Shots.Add(Shoot(screen, dpi, output));
            }
        }

        // Whole seconds, with the fraction dropped.
        report.ElapsedSeconds = (int)clock.Elapsed.TotalSeconds;
        report.Passed = report.Shots.All(shot => shot.Passed);
        File.WriteAllText(Path.Combine(output, "report.json"),
            JsonSerializer.Serialize(report, new JsonSerializerOptions { WriteIndented = true }));
        Console.WriteLine((report.Passed ? "PASS" : "FAIL") + " "
            + report.Shots.Count(shot => shot.Passed).ToString(CultureInfo.InvariantCulture) + "/"
            + report.Shots.Count.ToString(CultureInfo.InvariantCulture) + " shots");
        return report.Passed ? 0 : 1;
    }

    private static ScreenCheckShot Shoot(ScreenCheckScreen screen, int dpi, string output)
    {
        var shot = new ScreenCheckShot { Id = screen.Id, Title = screen.Title ?? string.Empty, Dpi = dpi };
        // Set before Open so the form is built at this scale.
        ScreenCheckSession.DpiPercent = dpi;
        Form form = null;
        try
        {
            form = screen.Open();
            form.StartPosition = FormStartPosition.Manual;
            form.Location = Point.Empty;
            form.Show();
            // Lets layout and painting run before the size is read, the form is audited and the
            // capture is taken.
            Application.DoEvents();

            shot.Width = form.Width;
            shot.Height = form.Height;
            Size kioskLimit = screen.LogicalMonitor ? ScreenCheckMonitor.LogicalKiosk(dpi) : ScreenCheckMonitor.PhysicalKiosk;
            foreach (ScreenCheckFinding finding in ScreenCheckAudit.Check(form, screen.Kiosk, kioskLimit))
            {
                shot.Findings.Add(finding.Kind + " " + finding.Control + ": " + finding.Detail);
            }

            string file = screen.Id + "-" + dpi.ToString(CultureInfo.InvariantCulture) + ".png";
            ScreenCheckCapture.Save(form, Path.Combine(output, file));
            shot.Png = file;
            // A shot passes only with no findings; any exception, including one from the capture,
            // goes to the catch as a failure.
            shot.Passed = shot.Findings.Count == 0;
        }
        catch (Exception ex)
        {
            shot.Error = ex.GetType().Name + ": " + ex.Message;
            shot.Passed = false;
        }
        finally
        {
            if (form != null && !form.IsDisposed)
            {
                form.Close();
                form.Dispose();
            }
            // Resets the session so the next shot starts at 100 % with the queue flags off.
            ScreenCheckSession.DpiPercent = 100;
            ScreenCheckSession.QueueHasRow = false;
            ScreenCheckSession.QueueFamilyInfo = false;
        }
        return shot;
    }

    private static string Value(string[] args, string flag)
    {
        // Stops one short, so a flag given last with no value yields empty.
        for (int index = 0; index < args.Length - 1; index++)
        {
            if (string.Equals(args[index], flag, StringComparison.OrdinalIgnoreCase))
            {
                return args[index + 1];
            }
        }
        return string.Empty;
    }

    // Every argument after the flag up to the next one starting with "--".
    private static List<string> Values(string[] args, string flag)
    {
        var values = new List<string>();
        for (int index = 0; index < args.Length; index++)
        {
            // The flag may appear more than once; values from each occurrence are combined.
            if (!string.Equals(args[index], flag, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            for (int next = index + 1; next < args.Length && !args[next].StartsWith("--", StringComparison.Ordinal); next++)
            {
                values.Add(args[next]);
            }
        }
        return values;
    }
}
