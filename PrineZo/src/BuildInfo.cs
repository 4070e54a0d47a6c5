using System.Globalization;
using System.Reflection;

namespace PrineZo;

/// <summary>
/// Build identification for the sign-in dialog: the numbered release and when that release
/// was put together. A version that cannot be read yields an empty label.
/// </summary>
public static class BuildInfo
{
    /// <summary>
    /// The build's UTC timestamp, written into the assembly when the release is put together.
    /// Without one, the compiled file's write time is the fallback.
    /// </summary>
    public static DateTime GetBuildDate()
    {
        var assembly = Assembly.GetExecutingAssembly();
        var stamped = assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .FirstOrDefault(a => a.Key == "BuildDateUtc");
        // The stamp is read with the invariant culture and round-trip kind, so a UTC stamp keeps
        // its offset until it is converted to local time.
        if (stamped != null &&
            DateTime.TryParse(stamped.Value, CultureInfo.InvariantCulture,
                DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.RoundtripKind, out var when))
            return when.ToLocalTime();

        // Used only when no BuildDateUtc stamp exists or it does not parse; this is the file's
        // local write time.
        return File.GetLastWriteTime(assembly.Location);
    }

    /// <summary>
    /// The numbered release for the sign-in banner, from FeedbackReport.AppVersion(), with the
    /// assembly version as the fallback when that is empty or "unknown".
    /// </summary>
    public static string ShortLabel()
    {
        string version = string.Empty;
        // A failure is logged and leaves the version empty, so the assembly version is used
        // instead.
        try { version = FeedbackReport.AppVersion(); }
        catch (Exception ex) { SimpleFileLogger.LogError("The sign-in version could not be read.", ex); }

        // "unknown" is treated as no version, in any letter case.
        if (string.IsNullOrWhiteSpace(version) || string.Equals(version, "unknown", StringComparison.OrdinalIgnoreCase))
        {
            try { version = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty; }
            catch (Exception ex) { SimpleFileLogger.LogError("The assembly version could not be read.", ex); version = string.Empty; }
        }

        return Abbreviate(version);
    }

    /// <summary>
    /// "v" plus the version, with a leading v dropped first and a zero third column left out
    /// (MAJOR.MINOR.0.BUILD becomes MAJOR.MINOR.BUILD). Any other shape passes through untouched.
    /// </summary>
    public static string Abbreviate(string? version)
    {
        if (string.IsNullOrWhiteSpace(version)) return string.Empty;
        string trimmed = version.Trim();
        if (string.Equals(trimmed, "unknown", StringComparison.OrdinalIgnoreCase)) return string.Empty;
        // Only one leading v is removed, so "v1.2" and "V1.2" both become "v1.2".
        if (trimmed.StartsWith('v') || trimmed.StartsWith('V')) trimmed = trimmed[1..];

        string[] parts = trimmed.Split('.');
        if (parts.Length == 4 && parts[2] == "0")
            trimmed = parts[0] + "." + parts[1] + "." + parts[3];

        // A version with nothing left to show is still nothing to show.
        if (trimmed.Length == 0) return string.Empty;

        return "v" + trimmed;
    }
}
