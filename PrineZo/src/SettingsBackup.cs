/*
 * Moves the application's settings between Settings.Default and backup JSON in two forms: a
 * password-sealed document written to a file and read back with a notice for the person, and plain
 * UTF-8 bytes captured and applied with no password. Writing copies the stored settings by
 * reflection into a fresh SettingsData. On Windows it then lays the protected-store secrets and
 * the separate key and sign-in stores over them, and hands the result to SettingsFile to
 * serialize. Restoring runs the other way: SettingsFile parses into a fresh SettingsData,
 * non-secret fields go back to Settings.Default, secrets go to the Windows stores, and Save runs
 * after those store writes. Failures are logged and returned as false rather than thrown.
 */
using Newtonsoft.Json.Linq;
using PrineZo.Properties;
using System;
using System.IO;
using System.Reflection;

namespace PrineZo
{
    public static class SettingsBackup
    {
        public const string AppSettingsFileName = "lorlevel-app-settings.json";

        // Writes the church's own settings out, protected by the given
        // password. Any failure is logged and reported as false.
        public static bool TryWriteProtected(string path, string password)
        {
            // A blank path or an empty password is refused before anything is read; an empty
            // password would also make SettingsExportCipher.Seal throw. A whitespace-only password
            // is not refused here.
            if (string.IsNullOrWhiteSpace(path) || string.IsNullOrEmpty(password)) return false;

            try
            {
                // The fields are filled from Settings.Default by matching name, so only values
                // that have a stored setting of a compatible type arrive.
                var data = new FormApplicationSettings.SettingsData();
                CopyProperties(data);

                // On Windows, secrets from the protected store are laid over the copied values,
                // and the xAI key and WordPress sign-in then fill only fields still blank. On
                // other platforms only what Settings.Default held is written.
                if (OperatingSystem.IsWindows())
                {
                    AppSettingsSecretStore.Overlay(data);
                    TryReadProtectedLogins(data);
                }

                // Provider keys are copied first and only when non-empty; the two collectors then
                // run in order on the same dictionary.
                var extraSecrets = ExtraProviderKeys();
                // Ordinal comparison makes key names case-sensitive, so "OpenAiApiKey" and
                // "openaiapikey" would be two separate entries.
                var carry = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.Ordinal);

                foreach (var pair in extraSecrets)
                    if (!string.IsNullOrEmpty(pair.Value)) carry[pair.Key] = pair.Value;

                SettingsPortableSecrets.CollectInto(carry);

                // This PC's own stored values travel in the protected
                // section too.
                SettingsPcCarry.CollectInto(carry);

                // A bare file name has no folder part, so nothing is created and the file is
                // written relative to the current directory. CreateDirectory does nothing when the
                // folder already exists.
                var folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);

                // SerializeProtected keeps only the carried entries that
                // SettingsSecretCatalog.IsSecret accepts. WriteAllText replaces any existing file
                // as a whole.
                File.WriteAllText(path, SettingsFile.SerializeProtected(data, password,
                    extraSecrets: carry));

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a write failure or an argument check inside Seal, ends
                // here and the file may be missing or unchanged.
                SimpleFileLogger.LogWarning("Database copy: App settings were not saved.", ex);
                return false;
            }
        }

        // Reads the church's own settings back in. A backup the password
        // does not open changes nothing, and says so in plain words. A
        // backup with no password still restores.
        public static bool TryApplyProtected(string json, string? password, out string notice)
        {
            // Set first so every return path, including the early ones, hands back a string.
            notice = string.Empty;

            // Open does not throw on bad text; unparsable JSON comes back as Invalid and is caught
            // by the CanApply check below.
            var opened = SettingsFile.Open(json, password);

            // A sealed file with no password gives NeedsPassword and a wrong one gives Rejected;
            // both stop here before anything is written, so the current settings stay as they
            // were.
            if (opened.Kind == SettingsFileKind.NeedsPassword || opened.Kind == SettingsFileKind.Rejected)
            {
                notice = Strings.Get("ChurchRestore_AppPassword");
                SimpleFileLogger.LogWarning("Database copy: the Backup/Restore password did not open App settings. Nothing was changed.");

                return false;
            }

            // After the check above, only Invalid reaches this branch, that is, text that did not
            // parse as JSON.
            if (!opened.CanApply)
            {
                notice = Strings.Get("ChurchRestore_AppMissing");
                SimpleFileLogger.LogWarning("Database copy: App settings in the backup could not be read.");

                return false;
            }

            try
            {
                var data = new FormApplicationSettings.SettingsData();
                // With replaceEmptySecrets, an empty secret in the file is set as an empty string.
                // CopyToProperties then skips every secret field, so secrets reach only the stores
                // below.
                SettingsFile.ApplyDocument(data, opened.Json, replaceEmptySecrets: true);
                CopyToProperties(data);

                // A key Windows will not protect on this PC is reported,
                // not a reason to refuse the rest.
                var protectedHere = true;
                // protectedHere stays true off Windows, so there only the portable and carry
                // results decide the notice. Failures inside TryWriteFromOpened are logged but
                // never change the outcome.
                if (OperatingSystem.IsWindows())
                {
                    protectedHere = AppSettingsSecretStore.TryStore(data);
                    TryWriteFromOpened(data, opened);
                }

                var portableStored = SettingsPortableSecrets.TryRestore(opened.Secrets);

                // Values the file carried for this PC are put back, and
                // what could not be is collected in the report.
                var carry = new SettingsCarryReport();
                SettingsPcCarry.Apply(opened.Secrets, carry);

                // Saved even when some secrets could not be stored, so the non-secret settings
                // persist in every case that gets this far.
                PrineZo.Properties.Settings.Default.Save();

                // The full-success notice needs all three results; any gap still returns true,
                // because the settings themselves were applied.
                if (protectedHere && portableStored && carry.IsComplete)
                {
                    notice = Strings.Get("ChurchRestore_AppRestored");
                    return true;
                }

                // When nothing failed but the result is still incomplete (a secret store refused,
                // or items were missing), the general ask-again text is shown. Describe is used
                // only when at least one item failed.
                notice = carry.Failed.Count == 0
                    ? Strings.Get("ChurchRestore_AppAskAgain")
                    : carry.Describe();

                SimpleFileLogger.LogWarning("Database copy: some App settings could not be stored again on this PC. They need to be typed in App Settings.");

                return true;
            }
            catch (Exception ex)
            {
                // Reached after a throw in any step above, so some stores may already have been
                // written while Save has not run.
                notice = Strings.Get("ChurchRestore_AppAskAgain");
                SimpleFileLogger.LogWarning("Database copy: App settings were not put back.", ex);
                return false;
            }
        }

        /// <summary>
        /// Gathers the same values as TryWriteProtected but serializes them unsealed, with secrets
        /// in plain text, and returns them as UTF-8 bytes. The portable and per-PC carry values are
        /// not included. On failure it returns an empty array, which TryApply treats as nothing to
        /// restore.
        /// </summary>
        public static byte[] Capture()
        {
            try
            {
                var data = new FormApplicationSettings.SettingsData();
                CopyProperties(data);

                if (OperatingSystem.IsWindows())
                {
                    AppSettingsSecretStore.Overlay(data);
                    TryReadProtectedLogins(data);
                }

                var json = SettingsFile.SerializeForBackup(data, ExtraProviderKeys());
                return System.Text.Encoding.UTF8.GetBytes(json);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Database copy: App settings could not be captured for the backup.", ex);
                return Array.Empty<byte>();
            }
        }

        public static bool TryApply(byte[] utf8)
        {
            // Null or empty input means nothing was captured and counts as success, matching the
            // empty array Capture returns on failure.
            if (utf8 == null || utf8.Length == 0) return true;

            try
            {
                var json = System.Text.Encoding.UTF8.GetString(utf8);

                var data = new FormApplicationSettings.SettingsData();
                // ApplyDocument parses with JObject.Parse and throws on text that is not JSON; the
                // catch below turns that into false.
                SettingsFile.ApplyDocument(data, json, replaceEmptySecrets: true);
                CopyToProperties(data);

                if (OperatingSystem.IsWindows())
                {
                    // Unlike TryApplyProtected, a refused store aborts the restore: it returns
                    // before the key and sign-in stores are written and before Save.
                    if (!AppSettingsSecretStore.TryStore(data))
                    {
                        SimpleFileLogger.LogError("Settings from a backup could not be stored on this PC.");
                        return false;
                    }

                    TryWriteProtectedLogins(data, json);
                }

                PrineZo.Properties.Settings.Default.Save();
                return true;
            }
            catch (Exception)
            {
                // The exception itself is not passed to the log, only the fixed message.
                SimpleFileLogger.LogError("Settings from a backup could not be stored on this PC.");
                return false;
            }
        }

        /// <summary>
        /// Walks the public instance fields of SettingsData and reads the setting with the same
        /// name. A value is copied only when non-null and of the field's type; a bool setting
        /// offered to a string field is skipped and the field keeps its default. The indexer throws
        /// for a name with no setting, and the empty catch skips that field alone.
        /// </summary>
        static void CopyProperties(FormApplicationSettings.SettingsData data)
        {
            foreach (var field in typeof(FormApplicationSettings.SettingsData).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                try
                {
                    var val = PrineZo.Properties.Settings.Default[field.Name];
                    if (val != null && field.FieldType.IsInstanceOfType(val))
                        field.SetValue(data, val);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// A null field value is not written, so the stored setting keeps its value. Each field has
        /// its own try, so one setting that rejects a value does not stop the fields after it.
        /// </summary>
        static void CopyToProperties(FormApplicationSettings.SettingsData data)
        {
            foreach (var field in typeof(FormApplicationSettings.SettingsData).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                // A secret field is not copied: the plaintext settings file
                // must never see it.
                if (SettingsSecretCatalog.IsFieldSecret(field.Name))
                    continue;

                try
                {
                    var val = field.GetValue(data);
                    if (val != null)
                        PrineZo.Properties.Settings.Default[field.Name] = val;
                }
                catch (Exception)
                {
                }
            }
        }

        // The xAI key and the WordPress sign-in are read in too, where the
        // settings hold none.
        static void TryReadProtectedLogins(FormApplicationSettings.SettingsData data)
        {
            // The two stores are read in separate try blocks, so a failure reading the xAI key
            // still lets the WordPress sign-in be read. Username and app password are filled
            // independently: a blank username is filled even when a password is present.
            try
            {
                if (string.IsNullOrWhiteSpace(data.XaiApiKey))
                    data.XaiApiKey = XaiApiKeyStore.PeekKey();
            }
            catch (Exception) { }

            try
            {
                var login = ChurchWordPressCredentialStore.ReadActive();
                if (string.IsNullOrWhiteSpace(data.WordPressUsername))
                    data.WordPressUsername = login.Username;

                if (string.IsNullOrWhiteSpace(data.WordPressAppPassword))
                    data.WordPressAppPassword = login.AppPassword;
            }
            catch (Exception) { }
        }

        // A key received this way is stored back into the same protected
        // store every other write path uses.
        static void TryWriteFromOpened(FormApplicationSettings.SettingsData data, SettingsFileOpen opened)
        {
            try
            {
                // ImportKeys receives the whole secret dictionary from the opened file, decrypted
                // or found in plain text; it decides which keys it takes.
                XaiApiKeyStore.ImportKeys(opened.Secrets);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Database copy: an AI key from App settings could not be stored again on this PC.", ex);
            }

            try
            {
                // Saved when either part is present, so a username alone is still written. Both
                // blank leaves the current sign-in untouched.
                if (!string.IsNullOrWhiteSpace(data.WordPressAppPassword)
                    || !string.IsNullOrWhiteSpace(data.WordPressUsername))
                {
                    ChurchWordPressCredentialStore.TrySaveActive(data.WordPressUsername, data.WordPressAppPassword);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Database copy: the website sign-in from App settings could not be stored again on this PC.", ex);
            }

            try
            {
                // The database sign-in is read from the opened JSON, where PutSecrets has already
                // written the decrypted values. It is switched only when it names a connection
                // with a usable password, and any result other than Applied is logged.
                var login = DatabaseConnectionChoice.FromJson(opened.Json);

                if (login.HasConnection && DatabaseConnectionChoice.PasswordIsUsable(login.Password)
                    && DatabaseConnectionChoice.TrySwitch(login) != DatabaseConnectionApplyResult.Applied)
                {
                    SimpleFileLogger.LogWarning("Database copy: the database sign-in from App settings could not be stored again on this PC.");
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Database copy: the database sign-in from App settings could not be stored again on this PC.", ex);
            }
        }

        // The same stores are written from a plain backup, failing
        // silently.
        static void TryWriteProtectedLogins(FormApplicationSettings.SettingsData data, string json)
        {
            try
            {
                // Opening with a null password reads secrets that sit in plain text. If the text
                // carries a sealed section instead, Open returns NeedsPassword with an empty
                // dictionary, so no keys are imported.
                XaiApiKeyStore.ImportKeys(SettingsFile.Open(json, null).Secrets);
            }
            catch (Exception) { }

            try
            {
                if (!string.IsNullOrWhiteSpace(data.WordPressAppPassword)
                    || !string.IsNullOrWhiteSpace(data.WordPressUsername))
                {
                    ChurchWordPressCredentialStore.TrySaveActive(data.WordPressUsername, data.WordPressAppPassword);
                }
            }
            catch (Exception) { }

            try
            {
                var login = DatabaseConnectionChoice.FromJson(json);

                // The result of TrySwitch is not checked here.
                if (login.HasConnection && DatabaseConnectionChoice.PasswordIsUsable(login.Password))
                    DatabaseConnectionChoice.TrySwitch(login);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// All three reads share one try, so if the second throws, the first key is kept and the
        /// third is never read. The dictionary keys are the names later checked by
        /// SettingsSecretCatalog.IsSecret.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, string> ExtraProviderKeys()
        {
            var extra = new System.Collections.Generic.Dictionary<string, string>(StringComparer.Ordinal);

            try
            {
                extra["AnthropicApiKey"] = XaiApiKeyStore.ReadProviderKey("anthropic");
                extra["OpenAiApiKey"] = XaiApiKeyStore.ReadProviderKey("openai");
                extra["GeminiApiKey"] = XaiApiKeyStore.ReadProviderKey("gemini");
            }
            catch (Exception) { }

            return extra;
        }
    }
}
