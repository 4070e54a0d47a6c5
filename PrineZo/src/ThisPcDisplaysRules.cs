/*
 * Checks the editor's monitor roles and the display schedule before saving, returning errors that
 * block CanSave and warnings that do not. Validate counts Staff, Kiosk and Calendar rows, skipping
 * NotUsed and unrecognised roles. It collects those rows' identities for SharesModelWithoutSerial.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PrineZo;

/// <summary>One monitor row as the editor holds it.</summary>
public sealed class PcDisplayChoice
{
    public string Role { get; init; } = "NotUsed";
    public bool KioskTouchConfirmed { get; init; }
    public EdidIdentity? Identity { get; init; }
}

public sealed class PcDisplayValidation
{
    public IReadOnlyList<string> Errors { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> Warnings { get; init; } = Array.Empty<string>();
    public bool CanSave => Errors.Count == 0;
}

public static class ThisPcDisplaysRules
{
    public static PcDisplayValidation Validate(IReadOnlyList<PcDisplayChoice> choices, PcDisplaySchedule schedule)
    {
        var staff = 0;
        var kiosk = 0;
        var calendar = 0;
        // Starts true, so no Kiosk means no touch warning. With exactly one Kiosk, it ends up
        // holding that row's confirmation.
        var touchConfirmed = true;
        var identities = new List<EdidIdentity?>();
        foreach (var choice in choices)
        {
            if (string.Equals(choice.Role, "NotUsed", StringComparison.OrdinalIgnoreCase))
                continue;
            if (ThisPcDisplaysConfig.IsRole(choice.Role, PcDisplayRole.Staff))
            {
                staff++;
                identities.Add(choice.Identity);
            }
            else if (ThisPcDisplaysConfig.IsRole(choice.Role, PcDisplayRole.Kiosk))
            {
                kiosk++;
                touchConfirmed = choice.KioskTouchConfirmed;
                identities.Add(choice.Identity);
            }
            else if (ThisPcDisplaysConfig.IsRole(choice.Role, PcDisplayRole.Calendar))
            {
                calendar++;
                identities.Add(choice.Identity);
            }
        }
        var errors = new List<string>();
        if (staff < 1) errors.Add("Assign at least one monitor to Staff desktop.");
        if (kiosk > 1) errors.Add("Only one monitor can be the Kiosk on this PC.");
        if (calendar > 1) errors.Add("Only one monitor can be the Wall calendar on this PC.");
        // A PC with only Staff screens is rejected. Several errors can be reported at once.
        if (kiosk == 0 && calendar == 0)
            errors.Add("Assign a Kiosk or Wall calendar, or this PC doesn't need a display setup.");
        if (schedule != null && schedule.Enabled)
        {
            // Each blank role must be Kiosk or Calendar, with exactly one such monitor assigned.
            // The first entry that fails adds one error and stops the loop. Example: BlankRoles
            // [Calendar] with no Calendar row is an error.
            foreach (var blank in schedule.BlankRoles)
            {
                // Staff never blanks, and a role with nothing behind it has nothing to blank.
                var blankableKiosk = ThisPcDisplaysConfig.IsRole(blank, PcDisplayRole.Kiosk) && kiosk == 1;
                var blankableCalendar = ThisPcDisplaysConfig.IsRole(blank, PcDisplayRole.Calendar) && calendar == 1;
                if (ThisPcDisplaysConfig.IsRole(blank, PcDisplayRole.Staff) || (!blankableKiosk && !blankableCalendar))
                {
                    errors.Add("Display schedule can blank only a Kiosk or Wall calendar that is assigned on this PC.");
                    break;
                }
            }
        }
        var warnings = new List<string>();
        if (kiosk == 1 && !touchConfirmed)
            warnings.Add("Touch check: the Kiosk monitor isn't receiving touch. " +
                         "Open Tablet PC Settings to fix it.");
        if (SharesModelWithoutSerial(identities))
            warnings.Add("These monitors have no serial number. LorleVel™ tells them apart by the connector. " +
                         "Swapping cables may swap the roles. Identify monitors checks the numbers.");
        return new PcDisplayValidation { Errors = errors, Warnings = warnings };
    }

    /// <summary>
    /// True when two assigned rows, each pair checked once, both have an empty serial, the first
    /// has a model, and SamePanel reports a match.
    /// </summary>
    private static bool SharesModelWithoutSerial(IReadOnlyList<EdidIdentity?> identities)
    {
        for (var i = 0; i < identities.Count; i++)
        {
            var left = identities[i];
            if (left.Value.Serial.Length > 0 || left.Value.Model.Length == 0) continue;
            for (var j = i + 1; j < identities.Count; j++)
            {
                var right = identities[j];
                if (right.Value.Serial.Length == 0 && left.Value.SamePanel(right.Value)) return true;
            }
        }
        return false;
    }
}
