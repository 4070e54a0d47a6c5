using System;
using System.Collections.Generic;

namespace PrineZo
{
    // Values this PC keeps for itself (outside the settings data) that an exported settings file
    // carries in its protected section: the OBS WebSocket password.
    public static class SettingsPcCarry
    {
        public static void CollectInto(IDictionary<string, string> secrets)
        {
            if (secrets == null) return;
            try
            {
                string password = ObsWebSocketSettings.Password();
                if (!string.IsNullOrEmpty(password)) ObsWebSocketSettings.RememberPassword(secrets, password);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Settings file: the OBS password could not be read for export.", ex);
            }
        }

        // Puts back what the file carried; an item that could not be stored goes into the report.
        public static void Apply(IReadOnlyDictionary<string, string> secrets, SettingsCarryReport report)
        {
            string password = ObsWebSocketSettings.ReadRememberedPassword(secrets);
            if (password.Length == 0) return;
            try
            {
                ObsWebSocketSettings.SavePassword(password);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Settings file: the carried OBS password could not be stored.", ex);
                report?.AddFailed(Strings.Get("SettingsFile_Item_ObsPassword"));
            }
        }
    }
}
