using System;

namespace PrineZo
{
    /// <summary>
    /// Where LorleVel reaches FreeShow across the local network.
    ///
    /// The address is kept in the user settings beside the ProPresenter one
    /// and normalized the same way; it defaults to this computer on port 5505.
    /// </summary>
    public static class FreeShowConnectionSettings
    {
        public const string DefaultHost = "127.0.0.1";
        public const int DefaultPort = 5505;

        public static string Host()
        {
            // Host normalizing is shared with ProPresenter. A failure while reading settings falls
            // back to this computer.
            try { return ProPresenterConnectionSettings.NormalizeHost(Properties.Settings.Default.FreeShowHost); }
            catch (Exception) { return DefaultHost; }
        }

        public static int Port()
        {
            try { return ProPresenterConnectionSettings.NormalizePort(Properties.Settings.Default.FreeShowPort, DefaultPort); }
            catch (Exception) { return DefaultPort; }
        }

        public static void Save(string host, int port)
        {
            // Values are normalized before they are stored, so what is read back matches what
            // Host() and Port() return.
            Properties.Settings.Default.FreeShowHost = ProPresenterConnectionSettings.NormalizeHost(host);
            Properties.Settings.Default.FreeShowPort = ProPresenterConnectionSettings.NormalizePort(port, DefaultPort);
            Properties.Settings.Default.Save();
        }
    }
}
