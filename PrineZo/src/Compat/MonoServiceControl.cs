using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace PrineZo;

/// <summary>Mono's ServiceController throws NotImplementedException outside Windows; there the
/// service scripts in /etc/init.d stand for the installed services (GetServices, Status, Start).</summary>
internal static class MonoServiceControl
{
    public static bool IsMono => Type.GetType("Mono.Runtime") != null;

    public static string[] Names() => Directory.Exists("/etc/init.d")
        ? Directory.GetFiles("/etc/init.d").Select(Path.GetFileName).ToArray()
        : Array.Empty<string>();

    /// <summary>Running, or started now by its script.</summary>
    public static bool EnsureRunning(string name) => Script(name, "status") == 0 || (Script(name, "start") == 0 && Script(name, "status") == 0);

    private static int Script(string name, string verb)
    {
        var path = Path.Combine("/etc/init.d", Path.GetFileName(name));
        if (!File.Exists(path))
        {
            return 1;
        }

        using (var process = Process.Start(new ProcessStartInfo(path, verb) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true }))
        {
            process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return process.ExitCode;
        }
    }
}
