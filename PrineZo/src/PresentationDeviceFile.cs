/*
 * Reads, saves and retires the device secret file in the machine data folder, handing
 * ProtectedSecretFile the same Entropy bytes in both directions.
 */
using System.Runtime.Versioning;
using System.Text;

namespace PrineZo;

[SupportedOSPlatform("windows")]
public static class PresentationDeviceFile
{
    public const string FileName = "presentation-device.bin";
    private static readonly byte[] Entropy =
        Encoding.UTF8.GetBytes("LorleVel.Presentation.Device.v1");

    public static PresentationDeviceSecret? Read()
    {
        var path = Path.Combine(PrineZoDataFolder.MachineDirectory, FileName);
        // Read resolves the full path under MachineDirectory, while TrySave passes only FileName.
        return ProtectedSecretFile.Read<PresentationDeviceSecret>(path, Entropy);
    }

    public static bool TrySave(PresentationDeviceSecret secret) =>
        ProtectedSecretFile.TryWrite(FileName, secret, Entropy);

    public static void Delete()
    {
        PrineZoDataFolder.TrySupersede(FileName);
    }
}
