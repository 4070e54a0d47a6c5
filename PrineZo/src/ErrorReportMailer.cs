using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using PrineZo.Security;

namespace PrineZo
{
    // Queues one email per unexpected error: a short subject that names the exception and
    // its message, plus a support-ready body with church, machine, version, screen, and
    // the full exception text.
    // Redaction scrubs any configured secret before queueing, and only the queued payload is
    // ever sent, so a password or key typed into the app cannot leave the installation on an
    // error report and cannot be written into the on-disk queue either.
    public static class ErrorReportMailer
    {
        public const string SupportAddress = "support@lorlevel.example";
        public const string SupportCopyAddress = "lorlevel-errors@reports.example";

        public static void Send(string message, Exception ex, bool waitForSend, string throttleKey = null)
        {
            // Test runs never send mail and never touch the dedupe store or queue.
            if (TestRun.IsActive)
            {
                SimpleFileLogger.LogInfo(Strings.Get("TestRun_EmailBlocked"));
                return;
            }

            // Checked first so a failure in reporting cannot set off another report about itself.
            if (IsOwnFailure(message)) return;

            // The voice program just is not installed — one screen explains it. Not a fault
            // support should hear about.
            if (VoiceProgramLocation.IsHandledMiss(message)) return;

            // PowerPoint being busy is expected and not reported.
            if (PowerPointCom.IsExpectedBusy(message, ex)) return;

            // Reporting can be switched off in the settings.
            if (!ReportingIsOn()) return;

            // The cheap settings and message checks above run before the exception chain is
            // classified.
            if (!ErrorReportClassifier.IsReportable(message, ex)) return;

            var fingerprint = ErrorReport.Fingerprint(message, ex);

            // A caller may supply its own throttle key; otherwise one is derived from the failure.
            var throttle = string.IsNullOrWhiteSpace(throttleKey)
                ? ErrorReport.ThrottleKey(message, ex)
                : throttleKey.Trim();

            var startedUtc = DateTime.UtcNow;
            // The 24-hour store suppresses after delivery and the queue suppresses while still
            // pending, so a repeat is dropped in either state.
            if (ErrorReportDedupe.AlreadySent(throttle, startedUtc)) return;
            if (ErrorReportQueue.Contains(throttle)) return;

            // One dispatch per identical failure per window, so a render that fails on every
            // tick cannot queue hundreds of reports.
            if (!ErrorReport.TryEnter(fingerprint, startedUtc)) return;

            // Both routing settings are read on every failure rather than cached, so changing
            // either one takes effect with the next error report.
            try
            {
                var route = CurrentRoute();
                // An empty route is logged with a message starting "Error report email", which
                // IsOwnFailure then keeps from being reported.
                if (route.To.Count == 0)
                {
                    SimpleFileLogger.WriteError("Error report email was not sent. Send error reports to is blank, and Send error reports to LorleVel support is off.", null);
                    return;
                }

                // Redact before building + queueing so the on-disk queue and the eventual
                // message body both carry the redacted copy.
                var safeMessage = ErrorReport.Redact(BuildSubject(message, ex), ConfiguredSecrets());
                // Secrets are collected again for each call, so a secret saved between the two
                // calls is redacted in the body as well.
                var safeBody = ErrorReport.Redact(BuildBody(message, ex), ConfiguredSecrets());

                if (string.IsNullOrWhiteSpace(safeMessage)) safeMessage = Strings.Gen_Email_ErrorSubject;
                // The cut comes after redaction, so a secret cannot be split at the boundary and
                // escape redaction.
                if (safeMessage.Length > 180) safeMessage = safeMessage.Substring(0, 180);

                // Nothing is recorded in the dedupe store here; that happens only when
                // RememberDelivered runs.
                var queued = ErrorReportQueue.TryEnqueue(new QueuedErrorReport
                {
                    Throttle = throttle,
                    StartedUtcTicks = startedUtc.Ticks,
                    Subject = safeMessage,
                    Body = safeBody,
                    To = new List<string>(route.To),
                    Copy = route.Copy == null ? new List<string>() : new List<string>(route.Copy),
                });

                // Note: don't leak the exception type or contents to the file log here either.
                if (!queued) SimpleFileLogger.WriteError("Error report email was not stored to send later.", null);
            }
            catch (Exception sendEx)
            {
                // The inner exception is logged when there is one, since it usually holds the
                // cause.
                WriteSendFailure(sendEx.InnerException ?? sendEx);
            }
            finally
            {
                ErrorReport.Complete();
            }
        }

        // Records a delivered report so repeats are suppressed.
        internal static void RememberDelivered(string throttle, DateTime started)
        {
            // Keyed by the throttle key and the time the failure started, not the time it was
            // delivered, so the 24-hour window counts from the original failure.
            ErrorReportDedupe.Remember(throttle, started);
        }

        // Logs the failure with every configured secret redacted — exception text can carry a
        // configured credential, and SimpleFileLogger writes to disk.
        static void WriteSendFailure(Exception ex)
        {
            if (ex == null)
            {
                SimpleFileLogger.WriteError("Error report email failed.", null);
                return;
            }

            try
            {
                // Only the type name and the message are logged, never the stack trace, and both
                // are redacted.
                var detail = ErrorReport.Redact(ex.GetType().FullName + ": " + ex.Message, ConfiguredSecrets());
                SimpleFileLogger.WriteError("Error report email failed. " + detail, null);
            }
            catch
            {
                // If redaction itself throws, a fixed line is logged so nothing unredacted reaches
                // the log.
                SimpleFileLogger.WriteError("Error report email failed.", null);
            }
        }

        // A failure in this pipeline was already written to the log above. Mailing it again as
        // PrineZo error report would send a second report for a problem that was never a PrineZo
        // fault, so it is not reported from here.
        static bool IsOwnFailure(string message)
        {
            // Ordinal and case-sensitive; every log line this pipeline writes starts with this
            // prefix.
            return message != null && message.StartsWith("Error report email", StringComparison.Ordinal);
        }

        // Falls back to on when the setting cannot be read.
        static bool ReportingIsOn()
        {
            try
            {
                return ErrorReport.ReportingIsOn(Properties.Settings.Default.EmailErrorReports);
            }
            catch
            {
                return true;
            }
        }

        static ErrorReportRoute CurrentRoute()
        {
            try
            {
                var includeSupport = ErrorReport.ReportingIsOn(Properties.Settings.Default.SendErrorReportsToSupport);
                var customAddress = Properties.Settings.Default.SendErrorReportsTo ?? string.Empty;

                return ErrorReport.Route(includeSupport, customAddress);
            }
            catch
            {
                // Settings unavailable. Keep the original support path rather than losing the
                // report entirely.
                return ErrorReport.Route(true, null);
            }
        }

        static string BuildSubject(string message, Exception ex)
        {
            var type = ex?.GetType().Name;
            if (string.IsNullOrWhiteSpace(type)) type = "Error";

            var detail = ex?.Message;
            // Only a null message is replaced here; an empty or whitespace message falls through
            // to the next line.
            if (detail == null)
                detail = string.Empty;

            // The logged message stands in when the exception has no useful text.
            if (string.IsNullOrWhiteSpace(detail)) detail = message ?? string.Empty;

            // A subject is one line; an exception message can carry newlines.
            detail = detail.Replace('\r', ' ').Replace('\n', ' ').Trim();
            detail = ErrorReport.Redact(detail, ConfiguredSecrets()) ?? string.Empty;
            // The detail is limited to 80 characters to keep the subject short; the full subject
            // is cut again at 180 after redaction.
            if (detail.Length > 80) detail = detail.Substring(0, 80);

            return string.Format(Strings.Gen_Email_ErrorSubjectDetail, type, detail);
        }

        static string BuildBody(string message, Exception ex)
        {
            var sb = new StringBuilder();
            sb.AppendLine(Strings.Gen_Email_ErrorReport);
            sb.AppendLine();
            sb.AppendLine(string.Format(Strings.Gen_Email_ErrorChurch, ChurchName()));
            sb.AppendLine(string.Format(Strings.Gen_Email_ErrorMachine, SafeMachineName()));
            sb.AppendLine(string.Format(Strings.Gen_Email_ErrorUser, SignedInUserName()));
            sb.AppendLine(string.Format(Strings.Gen_Email_ErrorVersion, AppVersion()));
            sb.AppendLine(string.Format(Strings.Gen_Email_ErrorScreen, OpenScreen()));
            // Local time for the reader; the time stored in the queue entry is UTC.
            sb.AppendLine(string.Format(Strings.Gen_Email_ErrorWhen, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
            sb.AppendLine();
            sb.AppendLine(Strings.Gen_Email_ErrorLogged);
            sb.AppendLine(string.IsNullOrWhiteSpace(message) ? Strings.Gen_Pdf_None : message);
            sb.AppendLine();
            sb.AppendLine(Strings.Gen_Email_ErrorException);
            AppendException(sb, ex);
            return sb.ToString();
        }

        // Walks the whole inner-exception chain.
        static void AppendException(StringBuilder sb, Exception ex)
        {
            if (ex == null)
            {
                sb.AppendLine(Strings.Gen_Email_ErrorNoException);
                return;
            }
            AppendExceptionLevel(sb, ex, 0);
        }

        static void AppendExceptionLevel(StringBuilder sb, Exception ex, int level)
        {
            // Nine levels at most, 0 to 8, so a cyclic chain cannot recurse forever; anything
            // deeper is left out of the body.
            if (ex == null || level > 8) return; // guard against cyclic inner-exception graphs

            sb.AppendLine(level == 0
                ? ex.GetType().FullName
                : string.Format(Strings.Gen_Email_ErrorInner, level, ex.GetType().FullName));
            sb.AppendLine(ex.Message);
            if (!string.IsNullOrEmpty(ex.StackTrace)) sb.AppendLine(ex.StackTrace);

            if (ex is AggregateException agg)
            {
                // Each branch of an aggregate is shown at the next level, so all the failures
                // appear, not just the first one.
                foreach (var inner in agg.InnerExceptions)
                    AppendExceptionLevel(sb, inner, level + 1);
                return;
            }
            AppendExceptionLevel(sb, ex.InnerException, level + 1);
        }

        static string ChurchName()
        {
            try
            {
                // The tenant name is preferred and the saved ministry name is the fallback; a
                // failure in either source only moves on to the next.
                var processName = ChurchTenantService.Instance.DisplayName;
                if (!string.IsNullOrWhiteSpace(processName)) return processName.Trim();
            }
            catch { }

            try
            {
                var name = Properties.Settings.Default.MinistryName;
                if (!string.IsNullOrWhiteSpace(name)) return name.Trim();
            }
            catch { }

            return "(unknown)";
        }

        static string SafeMachineName()
        {
            try
            {
                var name = Environment.MachineName;
                return string.IsNullOrWhiteSpace(name) ? "(unknown)" : name;
            }
            catch
            {
                return "(unknown)";
            }
        }

        // The name someone signed in as — not where they were working. This is what distinguishes
        // two desks in one building against each other.
        public static string SignedInUserName()
        {
            try
            {
                var username = UserContext.Current?.Username;
                if (!string.IsNullOrWhiteSpace(username)) return username.Trim();
            }
            catch { }

            return "(not signed in)";
        }

        static string AppVersion()
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();

                var assemblyText = assembly.GetName().Version?.ToString() ?? string.Empty;
                var fileText = string.Empty;
                try
                {
                    if (!string.IsNullOrEmpty(assembly.Location))
                    {
                        fileText = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion ?? string.Empty;
                    }
                }
                catch
                {
                    fileText = string.Empty;
                }

                if (fileText.Length > 0 && !string.Equals(fileText, assemblyText, StringComparison.Ordinal))
                {
                    return (assemblyText.Length > 0 ? assemblyText : "(unknown)") + " file " + fileText;
                }

                return assemblyText.Length > 0 ? assemblyText : "(unknown)";
            }
            catch
            {
                return "(unknown)";
            }
        }

        public static string OpenScreen()
        {
            try
            {
                Form foreground = Form.ActiveForm;
                // The active form is used only when this thread owns it; otherwise the last open
                // form this thread owns is taken.
                if (foreground == null || !StartupSplash.OwnedByThisThread(foreground))
                {
                    foreground = null;
                    foreach (Form form in Application.OpenForms)
                    {
                        if (StartupSplash.OwnedByThisThread(form)) foreground = form;
                    }
                }

                if (foreground == null) return "(none)";

                var text = foreground.Text ?? string.Empty;
                return text.Length == 0
                    ? foreground.GetType().Name
                    : foreground.GetType().Name + " " + text;
            }
            catch
            {
                return "(unavailable)";
            }
        }

        public static IReadOnlyList<string> SecretsForRedaction()
        {
            // A snapshot taken at the moment of the call; later saves are not in the returned
            // list.
            return ConfiguredSecrets().ToList();
        }

        // Every secret this install can hold, collected fresh at the moment of the failure so a freshly
        // saved password is already in the list.
        static IEnumerable<string> ConfiguredSecrets()
        {
            // Nulls from stores that hold no value go into the list too; each group sits in its
            // own try, so one unreadable store does not stop the rest from being collected.
            var secrets = new List<string>();

            // Public static secret fields and properties of the bundled integration defaults.
            CollectTypeSecrets(typeof(MelronorIntegrationDefaults), secrets);

            try
            {
                var settings = Properties.Settings.Default;
                foreach (System.Configuration.SettingsProperty property in settings.Properties)
                {
                    // Only settings whose names look secret by IsSecretName are collected, so a
                    // secret setting with another name is not redacted.
                    if (!IsSecretName(property.Name)) continue;
                    try
                    {
                        if (settings[property.Name] is string value) secrets.Add(value);
                    }
                    catch { }
                }
            }
            catch { }

            try
            {
                foreach (var stored in AppSettingsSecretStore.ReadAllValues()) secrets.Add(stored);
            }
            catch { }

            try
            {
                secrets.Add(XaiApiKeyStore.ReadKey());

                // Other providers keep their key in the same store, so a failure that somehow
                // carried one of them must not leave it unredacted.
                secrets.Add(XaiApiKeyStore.ReadProviderKey("anthropic"));
                secrets.Add(XaiApiKeyStore.ReadProviderKey("openai"));
                secrets.Add(XaiApiKeyStore.ReadProviderKey("gemini"));
            }
            catch { }

            try
            {
                secrets.Add(ChurchWordPressCredentialStore.ReadActive().AppPassword);
            }
            catch { }

            try
            {
                secrets.Add(ChurchSecretStore.ReadActive("forms-mailbox-password"));
                secrets.Add(ChurchSecretStore.ReadActive("notification-pin"));
                secrets.Add(ChurchSecretStore.ReadActive("announcements-api-key"));
                secrets.Add(ChurchSecretStore.ReadActive("backup-password"));
                secrets.Add(ChurchSecretStore.ReadActive("restic-repo-password"));
                secrets.Add(ChurchSecretStore.ReadActive("restic-b2-application-key"));
                secrets.Add(ChurchSecretStore.ReadActive("tithely-public-key"));
                secrets.Add(ChurchSecretStore.ReadActive("tithely-private-key"));
            }
            catch { }

            return secrets;
        }

        static void CollectTypeSecrets(Type type, List<string> secrets)
        {
            try
            {
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.FieldType != typeof(string) || !IsSecretName(field.Name)) continue;
                    if (field.GetValue(null) is string value) secrets.Add(value);
                }

                foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Static))
                {
                    // Indexers are skipped because they cannot be read without arguments.
                    if (property.PropertyType != typeof(string) || property.GetIndexParameters().Length != 0) continue;
                    if (!IsSecretName(property.Name)) continue;
                    try
                    {
                        if (property.GetValue(null) is string value) secrets.Add(value);
                    }
                    catch { }
                }
            }
            catch { }
        }

        internal static bool IsSecretName(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            var lower = name.ToLowerInvariant();
            // Excluded first because "keyboard" contains no "key" suffix but would otherwise be
            // caught by later checks; a name like "KeyboardKey" is therefore never a secret.
            if (lower.Contains("keyboard")) return false;
            return lower.Contains("password")
                || lower.Contains("secret")
                || lower.Contains("token")
                || lower.Contains("apikey")
                || lower.Contains("api_key")
                || lower.Contains("streamkey")
                || lower.Contains("stream_key")
                || lower.Contains("pwd")
                || lower.EndsWith("sid", StringComparison.Ordinal)
                || lower.EndsWith("key", StringComparison.Ordinal);
        }
    }
}
