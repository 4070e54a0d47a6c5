using System;
using System.Collections.Generic;

namespace PrineZo
{
    // The active church's stored secrets (ChurchSecretStore kinds) ride in the protected section of
    // an exported settings file, each under "ChurchSecret." + kind, and are put back on import.
    public static class SettingsPortableSecrets
    {
        public const string Prefix = "ChurchSecret.";

        public static bool IsName(string name) =>
            name != null && name.StartsWith(Prefix, StringComparison.Ordinal) && name.Length > Prefix.Length;

        // Adds every set secret of the active church; a store that cannot be read adds nothing.
        public static void CollectInto(IDictionary<string, string> secrets)
        {
            if (secrets == null) return;
            foreach (var kind in ChurchSecretStore.ExportKinds)
            {
                try
                {
                    var value = ChurchSecretStore.ReadActive(kind);
                    if (!string.IsNullOrEmpty(value)) secrets[Prefix + kind] = value;
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning("Settings file: the stored " + kind + " could not be read for export.", ex);
                }
            }
        }

        // Stores each carried secret for the active church; false when any of them failed.
        public static bool TryRestore(IReadOnlyDictionary<string, string> secrets)
        {
            if (secrets == null) return true;
            bool all = true;
            foreach (var pair in secrets)
            {
                if (!IsName(pair.Key) || string.IsNullOrEmpty(pair.Value)) continue;
                try
                {
                    if (!ChurchSecretStore.TrySaveActive(pair.Key.Substring(Prefix.Length), pair.Value)) all = false;
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning("Settings file: a carried secret could not be stored.", ex);
                    all = false;
                }
            }
            return all;
        }
    }
}
