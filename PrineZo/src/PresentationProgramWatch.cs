/*
 * Reports whether the named presentation program has a running process; only the two checked names
 * are recognised.
 */
using System.Diagnostics;

namespace PrineZo;

public static class PresentationProgramWatch
{
    public static bool IsOpen(string? software)
    {
        string name = string.Equals(software?.Trim(), "ProPresenter", StringComparison.OrdinalIgnoreCase)
            ? "ProPresenter" : "EasyWorship";
        if (!string.Equals(software?.Trim(), "ProPresenter", StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(software?.Trim(), "EasyWorship", StringComparison.OrdinalIgnoreCase))
            return false;
        // If listing processes throws, the program is treated as open.
        try { return Process.GetProcessesByName(name).Length > 0; }
        catch (Exception) { return true; }
    }
}
