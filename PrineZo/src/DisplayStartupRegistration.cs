/*
 * Adds or removes a per-user Run registry value holding the quoted path of the running executable,
 * so Windows starts it at sign-in; off Windows it does nothing, and failures are logged, not
 * thrown.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace PrineZo
{
    // The per-user Run entry is the mechanism behind the "start when I sign in" option.
    // A per-user key needs no elevation.
    public static class DisplayStartupRegistration
    {
        private const string RunKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";
        private const string ValueName = "LorleVel";

        public static void Apply(bool enabled)
        {
            if (!OperatingSystem.IsWindows()) return;
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey, true))
                {
                    if (key == null) return;
                    if (enabled)
                    {
                        string exe = Environment.ProcessPath ?? Application.ExecutablePath;
                        // The quotes keep a path containing spaces read as one program path.
                        key.SetValue(ValueName, "\"" + exe + "\"");
                    }
                    else
                    {
                        // Passing false makes a missing value no error, so turning the option off
                        // twice is harmless.
                        key.DeleteValue(ValueName, false);
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The Windows sign-in startup entry could not be saved.", ex);
            }
        }
    }
}
