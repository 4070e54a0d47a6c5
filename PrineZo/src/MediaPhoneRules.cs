using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace PrineZo
{
    // Rules for the phone-photo page the program serves on the local network: its port, which
    // address of this PC phones can reach, and how that is shown.
    public static class MediaPhoneRules
    {
        public const int DefaultPort = 48231;

        // A saved port outside the usable range (1024-65535) falls back to the default.
        public static int FirstPort(int port) => port >= 1024 && port <= 65535 ? port : DefaultPort;

        // The ports the firewall rule opens, as shown to the person.
        public static string FirewallPorts(int port) => FirstPort(port).ToString(CultureInfo.InvariantCulture);

        // The IPv4 address of the first working Wi-Fi or Ethernet adapter; null when there is none.
        public static IPAddress ChooseLanAddress()
        {
            try
            {
                var candidates = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up
                        && (n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                            || n.NetworkInterfaceType == NetworkInterfaceType.Ethernet))
                    .OrderBy(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? 0 : 1);
                foreach (var adapter in candidates)
                {
                    var address = adapter.GetIPProperties().UnicastAddresses
                        .Select(u => u.Address)
                        .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork
                            && !IPAddress.IsLoopback(a) && !a.ToString().StartsWith("169.254.", StringComparison.Ordinal));
                    if (address != null) return address;
                }
            }
            catch (NetworkInformationException)
            {
            }
            return null;
        }

        // The network part of the address, e.g. "192.168.1.x", so the person can match the
        // phone's Wi-Fi to it.
        public static string NetworkHint(IPAddress address)
        {
            if (address == null) return string.Empty;
            var parts = address.ToString().Split('.');
            return parts.Length == 4 ? string.Join(".", parts.Take(3)) + ".x" : address.ToString();
        }
    }

    // Adds the Windows Firewall rule that lets phones on the network reach the phone page.
    public static class PhonePageFirewall
    {
        public const string RuleName = "LorleVel phone photos";

        public static bool EnsureRule(int port, bool elevate)
        {
            try
            {
                string p = MediaPhoneRules.FirstPort(port).ToString(CultureInfo.InvariantCulture);
                var start = new ProcessStartInfo("netsh",
                    "advfirewall firewall add rule name=\"" + RuleName + "\" dir=in action=allow protocol=TCP profile=private localport=" + p)
                {
                    UseShellExecute = elevate,
                    Verb = elevate ? "runas" : string.Empty,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                };
                using var process = Process.Start(start);
                if (process == null) return false;
                process.WaitForExit(30000);
                return process.HasExited && process.ExitCode == 0;
            }
            catch (Exception ex) when (ex is System.ComponentModel.Win32Exception || ex is InvalidOperationException || ex is PlatformNotSupportedException)
            {
                return false;
            }
        }
    }
}
