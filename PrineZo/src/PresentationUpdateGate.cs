using System;
using System.Globalization;
using LorleVel.HostedDb;

namespace PrineZo;

/// <summary>
/// Whether the agent may download and stage a LorleVel update on this
/// presentation machine right now.
/// </summary>
public static class PresentationUpdateGate
{
    /// <summary>True when staging and applying may proceed now.</summary>
    /// <param name="nowLocal">Current local time on this machine.</param>
    public static bool Allow(DateTime nowLocal)
    {
        var pcState = PresentationPcFile.LoadState(null);
        // A missing or unparsable service start counts as not being in service. Only the
        // open-program check can then block.
        var service = DateTime.TryParse(pcState.ServiceStartLocal, CultureInfo.InvariantCulture,
            DateTimeStyles.RoundtripKind, out var start);
        var inService = service && PresentationServiceSelection.InServiceWindow(start, nowLocal);

        var settings = PresentationPcFile.LoadSettings(null);
        var programOpen = PresentationProgramWatch.IsOpen(settings.Software);

        // Updates are allowed only when no service window is active and the presentation program
        // is not running.
        return !inService && !programOpen;
    }
}
