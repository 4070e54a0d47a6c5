/*
 * Builds Windows Task Scheduler XML that starts the app in its presentation role, and registers it
 * through schtasks. LogonXml and WakeXml each supply only a trigger fragment. Envelope wraps that
 * fragment with the principal, settings and action. TryInstall then writes the XML to a temporary
 * file and creates or replaces the named task. The logon task starts the app at sign-in. The wake
 * task runs weekly on the chosen days at the pull time and may wake the machine.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using LorleVel.HostedDb;

namespace PrineZo;

public static class PresentationStartupTask
{
    /// <summary>
    /// These names go to TryInstall, where /F replaces any task already registered under the same
    /// name.
    /// </summary>
    public const string LogonTaskName = "LorleVel Presentation";
    public const string WakeTaskName = "LorleVel Presentation Wake";

    public static string LogonXml(string exePath)
    {
        // Wake is false here, so the logon task never wakes a sleeping machine.
        return Envelope(exePath, "--role=Presentation",
            "<LogonTrigger>\r\n  <Enabled>true</Enabled>\r\n</LogonTrigger>",
            wake: false);
    }

    public static string WakeXml(string exePath, TimeSpan pullTime, System.Collections.Generic.IReadOnlyCollection<DayOfWeek> days)
    {
        var daysXml = new StringBuilder();
        // A null or empty day set falls back to the default days, so DaysOfWeek is never left
        // empty.
        var selected = days is { Count: > 0 } ? days : PresentationPullRules.DefaultDays;
        foreach (var day in selected)
        {
            // Each DayOfWeek name, such as Sunday, is written as an empty element named after the
            // day.
            daysXml.Append('<').Append(day.ToString()).Append(" />");
        }

        // A pull time of 6:30 gives today's date followed by T06:30:00. The hh pattern writes only
        // the hours part of the span.
        var start = DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)
                    + "T"
                    + pullTime.ToString(@"hh\:mm\:ss", System.Globalization.CultureInfo.InvariantCulture);

        var trigger =
            "<CalendarTrigger>"
            + "<StartBoundary>" + start + "</StartBoundary>"
            + "<Enabled>true</Enabled>"
            + "<ScheduleByWeek>"
            + "<DaysOfWeek>" + daysXml + "</DaysOfWeek>"
            + "<WeeksInterval>1</WeeksInterval>"
            + "</ScheduleByWeek>"
            + "</CalendarTrigger>";

        return Envelope(exePath, "--role=Presentation", trigger, wake: true);
    }

    public static bool TryInstall(string taskName, string xml, out string error)
    {
        error = string.Empty;
        // One temp directory per install so concurrent launches of different tasks never share a file.
        var folder = Path.Combine(Path.GetTempPath(), "lorlevel-task-" + Guid.NewGuid().ToString("N"));
        try
        {
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, "task.xml");
            // Written as UTF-16 to match the encoding that Envelope declares in the XML header.
            File.WriteAllText(path, xml, Encoding.Unicode);
            var psi = new ProcessStartInfo
            {
                FileName = "schtasks.exe",
                Arguments = "/Create /F /TN \"" + taskName + "\" /XML \"" + path + "\"",
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardError = true,
            };
            using var process = Process.Start(psi)!;
            // Standard error is read to the end before waiting, so schtasks cannot stall on a full
            // pipe.
            var err = process.StandardError.ReadToEnd();
            // If schtasks is still running after 15 seconds, reading ExitCode throws, and the
            // catch returns that message.
            process.WaitForExit(15000);
            if (process.ExitCode != 0)
            {
                error = err.Trim();
                return false;
            }
            return true;
        }
        catch (Exception ex)
        {
            error = ex.Message;
            return false;
        }
        finally
        {
            // An IOException during cleanup is ignored, so it never replaces the install result.
            try
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, recursive: true);
                }
            }
            catch (IOException)
            {
                // Leave the empty folder for OS temp cleanup.
            }
        }
    }

    private static string Envelope(string exePath, string arguments, string triggerXml, bool wake)
    {
        // The executable path is XML-escaped so characters like & or < keep the document valid.
        // The arguments go in as given.
        var cmd = SecurityElement.Escape(exePath ?? string.Empty) ?? string.Empty;
        var on = wake ? "true" : "false";
        // InteractiveToken with LeastPrivilege runs in the signed-in user's session without
        // elevation. IgnoreNew skips a trigger while an instance is already running.
        return
            "<?xml version=\"1.0\" encoding=\"UTF-16\"?>"
            + "<Task version=\"1.2\" xmlns=\"http://schemas.microsoft.com/windows/2004/02/mit/task\">"
            + "<Triggers>" + triggerXml + "</Triggers>"
            + "<Principals><Principal><LogonType>InteractiveToken</LogonType><RunLevel>LeastPrivilege</RunLevel></Principal></Principals>"
            + "<Settings><MultipleInstancesPolicy>IgnoreNew</MultipleInstancesPolicy><WakeToRun>" + on + "</WakeToRun><Enabled>true</Enabled></Settings>"
            + "<Actions><Exec><Command>" + cmd + "</Command><Arguments>" + arguments + "</Arguments></Exec></Actions>"
            + "</Task>";
    }
}
