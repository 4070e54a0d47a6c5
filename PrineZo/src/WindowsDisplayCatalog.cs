/*
 * Builds a LiveDisplay per WallDisplays.Connected() entry, in that order, as the list
 * EdidMatcher.Match takes. Each display's EDID bytes are read from the local-machine registry path
 * derived from its id and parsed with EdidMatcher.ParseBlock. Without EDID the identity carries
 * only the port as connector. The friendly name falls back from the Windows name to manufacturer
 * plus model, then to "Monitor".
 */
using System.Drawing;
using Microsoft.Win32;

namespace PrineZo;

/// <summary>Builds the live display list — WallDisplays plus EDID from the registry.</summary>
internal static class WindowsDisplayCatalog
{
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern int GetSystemMetrics(int index);

    public static List<LiveDisplay> Read()
    {
        var result = new List<LiveDisplay>();
        // Computed once for all displays; off Windows it is false, so every Touch is false.
        bool touchKnown = OperatingSystem.IsWindows() && (GetSystemMetrics(94) & 3) != 0;
        foreach (WallDisplay wall in WallDisplays.Connected())
        {
            string port = wall.Port ?? "";
            byte[]? edid = TryReadEdid(wall.Id);
            EdidIdentity identity = edid != null ? EdidMatcher.ParseBlock(edid, port) : EdidIdentity.Create("", "", "", port);
            // With no EDID model, the Windows friendly name stands in as the model.
            if (identity.Model.Length == 0 && !string.IsNullOrWhiteSpace(wall.FriendlyName))
                identity = EdidIdentity.Create(identity.Manufacturer, wall.FriendlyName, identity.Serial, port);
            string friendly = string.IsNullOrWhiteSpace(wall.FriendlyName)
                ? (identity.Model.Length > 0 ? identity.Manufacturer + " " + identity.Model : "Monitor")
                : wall.FriendlyName.Trim();
            // A primary display counts as touch only if its name contains "touch" in any case;
            // every non-primary display counts when touchKnown is true.
            bool touch = touchKnown && (friendly.Contains("touch", StringComparison.OrdinalIgnoreCase) || !wall.Primary);
            result.Add(new LiveDisplay
            {
                Number = wall.Number,
                FriendlyName = friendly,
                Resolution = wall.Resolution,
                Touch = touch,
                Primary = wall.Primary,
                Bounds = wall.Screen?.Bounds ?? Rectangle.Empty,
                Identity = identity
            });
        }
        return result;
    }

    // Read the 128 byte EDID block Windows already stored for a monitor.
    private static byte[]? TryReadEdid(string id)
    {
        if (!OperatingSystem.IsWindows() || string.IsNullOrWhiteSpace(id))
            return null;
        // The EDID lives under DISPLAY\<device>\<instance>\Device Parameters.
        int at = id.IndexOf("DISPLAY#", StringComparison.OrdinalIgnoreCase);
        if (at < 0) return null;
        // For "x#DISPLAY#DEV#INST#tail", device is "DEV" and instance "INST"; with no second '#',
        // the whole remainder is the instance.
        string rest = id.Substring(at + "DISPLAY#".Length);
        int first = rest.IndexOf('#');
        // A '#' right after "DISPLAY#" means an empty device name, which is rejected.
        if (first <= 0) return null;
        string device = rest.Substring(0, first);
        string instance = rest.Substring(first + 1);
        int second = instance.IndexOf('#');
        if (second > 0) instance = instance.Substring(0, second);
        string key = @"SYSTEM\CurrentControlSet\Enum\DISPLAY\" + device + @"\" + instance + @"\Device Parameters";
        try
        {
            using RegistryKey? parameters = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key);
            // A missing key or non-byte value gives null, and the catch turns any registry failure
            // into null.
            return parameters?.GetValue("EDID") as byte[];
        }
        catch (Exception) { return null; }
    }
}
