using System.Diagnostics;
using System.Reflection;

namespace PrineZo;

// net48 has no Environment.ProcessPath; the Polyfill package's answers the runtime's own executable,
// which under Mono is the mono binary, so the program would restart itself (display roles, kiosk
// guard, updates) as a bare mono. Under Mono the path is this program's .exe, which Mono's
// Process.Start runs through mono. Declared in the program's namespace, so its callers take it
// before the package's.
internal static class EnvironmentProcessPathCompat
{
    static readonly string Path = Type.GetType("Mono.Runtime") != null
        ? Assembly.GetEntryAssembly()?.Location
        : Process.GetCurrentProcess().MainModule?.FileName;

    extension(Environment)
    {
        public static string ProcessPath => Path;
    }
}
