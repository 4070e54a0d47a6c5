namespace PrineZo;

/// <summary>
/// The stable identity this PC uses for notification leadership. The Windows machine GUID
/// is preferred; when it is unavailable, an id saved under local application data keeps
/// one choice instead of changing whenever PrineZo is launched from another path.
/// </summary>
public static class NotificationMachineIdentity
{
    public const string FallbackFileName = "notification-pc-id.txt";
    private static string? _processFallback;

    /// <summary>
    /// Both sources are read on every access, so the fallback file is created even when the Windows
    /// GUID exists.
    /// </summary>
    public static string MachineId => ReadMachineId(ReadWindowsMachineGuid(), ReadOrCreateFallbackId());

    public static string MachineName => NotificationPrimaryRules.NormalizeMachineName(Environment.MachineName);

    /// <summary>
    /// Prefers the valid Windows identity and uses the fallback only when the first value is absent.
    /// </summary>
    public static string ReadMachineId(string? windowsMachineGuid, string? fallbackId)
    {
        string preferred = NotificationPrimaryRules.NormalizeMachineId(windowsMachineGuid);
        // Normalization yielding empty means invalid, so a malformed Windows value falls through
        // to the fallback.
        if (preferred.Length > 0) return preferred;
        return NotificationPrimaryRules.NormalizeMachineId(fallbackId);
    }

    private static string ReadWindowsMachineGuid()
    {
        // Off Windows the registry is skipped and the file fallback is used.
        if (!OperatingSystem.IsWindows()) return string.Empty;
        try
        {
            using Microsoft.Win32.RegistryKey? key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
            return key?.GetValue("MachineGuid") as string ?? string.Empty;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read the Windows machine id for the notification PC.", ex);
            return string.Empty;
        }
    }

    private static string ReadOrCreateFallbackId()
    {
        try
        {
            string path = FallbackPath();
            if (File.Exists(path))
            {
                string existing = NotificationPrimaryRules.NormalizeMachineId(File.ReadAllText(path));
                // A blank or invalid stored id is replaced by a new one rather than returned.
                if (existing.Length > 0) return existing;
            }

            string created = Guid.NewGuid().ToString("D");
            // Creates the PrineZo folder under local application data before the first write.
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, created);
            return created;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not save the fallback id for the notification PC.", ex);
            // If the file cannot be used, one in-memory id serves this process so repeated reads
            // agree until restart.
            _processFallback ??= Guid.NewGuid().ToString("D");
            return _processFallback;
        }
    }

    private static string FallbackPath()
    {
        // LocalApplicationData, unlike the executable folder, identifies this machine
        // rather than one particular copy of PrineZo.
        string roaming = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        return Path.Combine(roaming, "PrineZo", FallbackFileName);
    }
}
