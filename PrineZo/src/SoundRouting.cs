using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace PrineZo;

/// <summary>
/// Where a screen's sound is directed. <c>""</c> is the Windows default device,
/// and a saved ID that names no connected card says so instead of going silent.
/// </summary>
public readonly record struct SoundRoute(string DeviceId, bool Missing)
{
    public bool UsesDefault => DeviceId.Length == 0;
}

/// <summary>An active playback endpoint, identified by its stable Windows ID.</summary>
public sealed record SoundDevice(string Id, string Name);

/// <summary>
/// Picks the Windows playback device each screen's sound is sent to.
/// </summary>
/// <remarks>
/// A workstation's speakers, a tablet's audio card, and a wall display's HDMI
/// output are not the same card, so each screen stores its own device ID rather
/// than sharing one "the sound card" setting. The three screens are resolved from
/// what the process is: a background (kiosk) start, an open calendar window, or
/// the staff app. Always the live playback endpoints, never the recording ones.
/// </remarks>
public static class SoundRouting
{
    /// <summary>Every active playback device, sorted by name.</summary>
    public static IReadOnlyList<SoundDevice> ListDevices()
    {
        var devices = new List<SoundDevice>();
        try
        {
            using var enumerator = new MMDeviceEnumerator();
            foreach (var endpoint in enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active))
            {
                using (endpoint)
                {
                    devices.Add(new SoundDevice(endpoint.ID, endpoint.FriendlyName));
                }
            }
        }
        catch (COMException cause)
        {
            SimpleFileLogger.LogWarning("Sound: Windows could not list the playback devices.", cause);
        }
        catch (InvalidOperationException cause)
        {
            SimpleFileLogger.LogWarning("Sound: Windows could not list the playback devices.", cause);
        }
        catch (DllNotFoundException cause)
        {
            SimpleFileLogger.LogWarning("Sound: Windows could not list the playback devices.", cause);
        }

        // Sorting happens even after a failed listing, so a failure yields an empty list rather
        // than an exception.
        devices.Sort((first, second) =>
            string.Compare(first.Name, second.Name, StringComparison.CurrentCultureIgnoreCase));
        return devices;
    }

    /// <summary>The screen this process is, per <see cref="SoundRoutePlan.ScreenFor"/>.</summary>
    public static SoundScreen CurrentScreen()
    {
        var kioskMode = false;
        try
        {
            // A broken config file is logged and treated as not in kiosk mode, so sound still
            // plays.
            kioskMode = Properties.Settings.Default.KioskMode;
        }
        catch (System.Configuration.ConfigurationException cause)
        {
            SimpleFileLogger.LogWarning("Sound: the kiosk mode setting could not be read.", cause);
        }

        return SoundRoutePlan.ScreenFor(
            PcDisplayHost.IsKioskRole,
            PcDisplayHost.IsCalendarRole,
            kioskMode,
            IsCalendarWindow(Form.ActiveForm));
    }

    /// <summary>The saved device ID for a screen, <c>""</c> for the Windows default.</summary>
    public static string SavedDeviceId(SoundScreen screen)
    {
        try
        {
            // A setting of another type also reads as the Windows default, because "as string"
            // gives null.
            return Properties.Settings.Default[SoundRoutePlan.SettingName(screen)] as string ?? string.Empty;
        }
        catch (System.Configuration.SettingsPropertyNotFoundException cause)
        {
            SimpleFileLogger.LogWarning("Sound: the Play sound on setting is missing.", cause);
            return string.Empty;
        }
    }

    /// <summary>True when the screen in use has been routed to a specific device.</summary>
    public static bool IsRouted()
    {
        // Whitespace-only IDs count as not routed, matching SoundRoutePlan.Resolve.
        return SavedDeviceId(CurrentScreen()).Trim().Length > 0;
    }

    /// <summary>
    /// The output a player plays through: the Windows default when nothing is
    /// routed, the chosen device when there is one. A choice that names no
    /// connected card plays on the default rather than going quiet.
    /// </summary>
    public static IWavePlayer CreatePlayer(SoundScreen? screen = null, string? deviceId = null)
    {
        var resolved = screen ?? CurrentScreen();
        // An explicit deviceId wins over the saved one, so a settings screen can test a device
        // before saving it.
        var wanted = deviceId ?? SavedDeviceId(resolved);
        if (wanted.Trim().Length == 0)
        {
            // WaveOutEvent with no device number plays on the Windows default output.
            return new WaveOutEvent();
        }

        try
        {
            using var enumerator = new MMDeviceEnumerator();
            var active = new List<string>();
            foreach (var endpoint in enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active))
            {
                using (endpoint)
                {
                    // Only IDs are kept because each endpoint is disposed here; the chosen device
                    // is fetched again by ID below.
                    active.Add(endpoint.ID);
                }
            }

            var route = SoundRoutePlan.Resolve(wanted, active);
            if (route.Missing)
            {
                // A missing device is logged once per screen and ID, yet falls back on every call.
                WarnMissing(resolved, wanted);
                return new WaveOutEvent();
            }

            var device = enumerator.GetDevice(route.DeviceId);
            // Shared mode lets other apps keep using the card; true asks for event sync, and 200
            // is the latency in milliseconds.
            return new WasapiOut(device, AudioClientShareMode.Shared, true, 200);
        }
        catch (COMException cause)
        {
            SimpleFileLogger.LogWarning(
                $"Sound: the {resolved} playback device could not be opened. The Windows default device is used.", cause);
            return new WaveOutEvent();
        }
        catch (ArgumentException cause)
        {
            SimpleFileLogger.LogWarning(
                $"Sound: the {resolved} playback device could not be opened. The Windows default device is used.", cause);
            return new WaveOutEvent();
        }
    }

    /// <summary>
    /// The set grows once per distinct screen and ID pair and is never cleared, so a device
    /// unplugged again later is not logged again.
    /// </summary>
    private static readonly HashSet<string> WarnedMissing = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Logs a saved device that Windows no longer has, once per screen and ID,
    /// because this runs on every sound and would otherwise fill the log.
    /// </summary>
    private static void WarnMissing(SoundScreen screen, string id)
    {
        lock (WarnedMissing)
        {
            // The key joins screen and ID so the same device missing on two screens is logged for
            // each.
            if (!WarnedMissing.Add($"{screen}|{id}"))
            {
                return;
            }
        }

        // Logging happens outside the lock so a slow log write does not block other sounds.
        SimpleFileLogger.LogWarning(
            $"Sound: the playback device chosen for {screen} ({id}) is not connected. The Windows default device is used.", null);
    }

    private static bool IsCalendarWindow(Form? form)
    {
        for (var current = form; current != null; current = current.Owner)
        {
            // The match is on the type name prefix, so subclasses named FormWallCalendar-something
            // also count.
            if (current.GetType().Name.StartsWith("FormWallCalendar", StringComparison.Ordinal))
            {
                return true;
            }
        }

        return false;
    }
}
