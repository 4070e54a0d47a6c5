using System.Globalization;
using System.IO;

namespace PrineZo;

/// <summary>
/// A screenshot pass works in the demo church. The church that was active before it is written
/// to a marker file while the pass runs; when LorleVel stopped before the pass could switch back,
/// the next start puts that church back before anything opens a database.
/// </summary>
public static class CaptureChurchSwitch
{
    public static string MarkerPath => Path.Combine(PrineZoDataFolder.MachineDirectory, "capture-church-switch.txt");

    public static void RestoreIfInterrupted()
    {
        string path = MarkerPath;
        try
        {
            if (!File.Exists(path))
            {
                return;
            }

            string text = File.ReadAllText(path).Trim();
            if (int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out int tenantId)
                && tenantId > 0
                && tenantId != ChurchTenantService.Instance.ActiveTenantId)
            {
                if (ChurchTenantService.Instance.TryActivateChurch(tenantId))
                {
                    SimpleFileLogger.LogInfo("An interrupted screenshot pass left the demo church active. Church profile "
                        + tenantId.ToString(CultureInfo.InvariantCulture) + " was put back.");
                }
                else
                {
                    SimpleFileLogger.LogWarning("An interrupted screenshot pass left the demo church active, and church profile "
                        + tenantId.ToString(CultureInfo.InvariantCulture) + " could not be put back.", null);
                    return;
                }
            }

            File.Delete(path);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The church active before an interrupted screenshot pass could not be checked.", ex);
        }
    }
}
