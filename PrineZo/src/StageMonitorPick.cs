/*
 * Chooses the connected display that shows the stage window. Choose reads the connected displays
 * and keeps those with a screen and a non-blank id. Index then picks a position among those rows:
 * first the configured id, then the first non-primary display, then the first display.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo;

public readonly record struct StageMonitorRow(string Id, bool Primary);

public static class StageMonitorPick
{
    /// <summary>
    /// Only the configured id is trimmed; the comparison ignores case. Example: rows A (primary), B
    /// and C with configured "c" give 2; configured "x" gives 1; one primary row alone gives 0; an
    /// empty list gives -1.
    /// </summary>
    public static int Index(string configuredId, IReadOnlyList<StageMonitorRow> screens)
    {
        if (screens == null || screens.Count == 0)
        {
            return -1;
        }

        string wanted = (configuredId ?? string.Empty).Trim();
        if (wanted.Length > 0)
        {
            for (int i = 0; i < screens.Count; i++)
            {
                if (string.Equals(screens[i].Id, wanted, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
        }

        for (int i = 0; i < screens.Count; i++)
        {
            if (!screens[i].Primary)
            {
                return i;
            }
        }

        return 0;
    }

    public static Screen? Choose(string configuredId = "")
    {
        List<WallDisplay> displays;
        try
        {
            displays = WallDisplays.Connected();
        }
        catch (Exception ex)
        {
            // A failure to list the displays is logged and gives null instead of an exception.
            SimpleFileLogger.LogWarning("The stage monitor list could not be read. " + ex.Message, null);
            return null;
        }

        List<StageMonitorRow> rows = new List<StageMonitorRow>(displays.Count);
        List<Screen> screens = new List<Screen>(displays.Count);
        // rows and screens are filled in step, so an index found in rows addresses the same
        // display in screens.
        foreach (WallDisplay display in displays)
        {
            if (display.Screen != null && !string.IsNullOrWhiteSpace(display.Id))
            {
                rows.Add(new StageMonitorRow(display.Id, display.Primary));
                screens.Add(display.Screen);
            }
        }

        int index = Index(configuredId, rows);
        if (index < 0 || index >= screens.Count)
        {
            return null;
        }

        return screens[index];
    }
}
