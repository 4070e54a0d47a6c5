using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Moves the church's data from the database this PC uses now (this PC's own or the church's
    /// own server) into its hosted database, then makes hosting this PC's placement.
    ///
    /// The copy is a plain SQL dump written to the temp folder and put into the hosted database
    /// (directly, or through the Service's upload when the direct login lacks the grants). The
    /// dump is deleted on every path. The placement changes only after the data is in.
    /// </summary>
    public static class HostedDatabaseMove
    {
        private const string PlacementFile = "database-placement.txt";

        public enum Outcome
        {
            /// <summary>The data was copied and hosting is now in use.</summary>
            Switched,
            /// <summary>Hosting was already in use; nothing was copied.</summary>
            Already,
            /// <summary>The person answered no; nothing was copied.</summary>
            Declined,
            /// <summary>The copy was stopped part way; the placement is unchanged.</summary>
            Cancelled,
            /// <summary>Something stopped the move; the placement is unchanged.</summary>
            Failed,
        }

        public sealed class Result
        {
            public Result(Outcome kind, string message)
            {
                Kind = kind;
                Message = message ?? string.Empty;
            }

            public Outcome Kind { get; }

            /// <summary>A sentence for the status line or a message box; never null.</summary>
            public string Message { get; }
        }

        /// <summary>
        /// Puts back a placement read earlier with <see cref="LocalDatabaseChoice.ReadTrimmedText"/>.
        /// A blank one means there was no placement then, so the file is removed again.
        /// </summary>
        public static void RestorePlacement(string? placement)
        {
            string now = LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath) ?? string.Empty;
            string wanted = (placement ?? string.Empty).Trim();
            if (string.Equals(now, wanted, StringComparison.Ordinal))
                return;

            if (wanted.Length == 0)
            {
                PrineZoDataFolder.TryDeleteNewest(PlacementFile);
                LocalDatabaseSettings.Refresh();
                return;
            }
            LocalDatabaseSettings.WritePlacement(wanted);
        }

        /// <summary>Asks, copies and switches; progress gets one sentence per step.</summary>
        public static async Task<Result> RunAsync(IWin32Window owner, IProgress<string>? progress,
            CancellationToken cancellationToken = default)
        {
            progress?.Report(Strings.Get("HostedMove_Checking"));

            string placement = LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath) ?? string.Empty;
            if (LocalDatabaseChoice.IsHostedInUse(placement))
                return new Result(Outcome.Already, Strings.Get("HostedMove_Already"));

            HostedDatabaseSecret? hosted = HostedDatabaseSettings.Read();
            string hostedConnection = hosted?.ToConnectionString() ?? string.Empty;
            if (hosted == null || string.IsNullOrWhiteSpace(hosted.ApiKey) || string.IsNullOrWhiteSpace(hostedConnection))
                return new Result(Outcome.Failed, Strings.Get("HostedMove_NeedSignIn"));

            // The hosted database must belong to the church being served; a sign-up saved for
            // another church is not filled with this one's data.
            int activeTenant = ChurchTenantService.Instance.ActiveTenantId;
            if (hosted.TenantId > 0 && activeTenant > 0 && hosted.TenantId != activeTenant)
                return new Result(Outcome.Failed, Strings.Get("HostedMove_Mismatch"));

            string? source = SourceConnection(placement);
            if (string.IsNullOrWhiteSpace(source))
                return new Result(Outcome.Failed, Strings.Get("HostedMove_NeedSource"));

            if (OwnedDialog.ShowMessage(owner, Strings.Get("HostedMove_Confirm"), Strings.HostedKeep_Form_Text,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return new Result(Outcome.Declined, Strings.Get("HostedMove_Stayed"));

            string sqlPath = Path.Combine(Path.GetTempPath(), "prinezo-move-" + Guid.NewGuid().ToString("N") + ".sql");
            try
            {
                progress?.Report(Strings.Get("HostedMove_Copying"));
                BackupWorkResult dump = await DatabaseBackupService
                    .WriteDumpFileAsync(source!, sqlPath, null, cancellationToken).ConfigureAwait(true);
                Result? stop = Stopped(dump.Kind, dump.Detail);
                if (stop != null)
                    return stop;

                BackupWorkResult applied = await DatabaseBackupService
                    .ApplyDumpFileAsync(hostedConnection, sqlPath, true, hosted.ApiKey, null, cancellationToken)
                    .ConfigureAwait(true);
                if (applied.Kind == BackupWorkKind.NeedsPrivilege)
                    return new Result(Outcome.Failed, Strings.Get("HostedMove_Refused"));
                stop = Stopped(applied.Kind, applied.Detail);
                if (stop != null)
                    return stop;

                // A Service restore may have built a new database and saved its name; the secret
                // is read again so the switch points at it.
                HostedDatabaseSecret current = HostedDatabaseSettings.Read() ?? hosted;
                if (!HostedDatabaseSettings.TrySaveChoice(current))
                    return new Result(Outcome.Failed, Strings.Get("HostedMove_CouldNotSave"));

                PrineZoDatabase.ReleaseSharedConnection();
                SimpleFileLogger.LogInfo("Hosted move: the church's data was copied and hosting is now in use.");
                return new Result(Outcome.Switched, Strings.Get("HostedMove_Switched"));
            }
            catch (OperationCanceledException)
            {
                return new Result(Outcome.Cancelled, Strings.Get("HostedMove_Stayed"));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Hosted move: the move stopped.", ex);
                return new Result(Outcome.Failed, Strings.Get("HostedMove_Failed"));
            }
            finally
            {
                // The dump is the church's data in plain text.
                try { if (File.Exists(sqlPath)) File.Delete(sqlPath); }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }

        /// <summary>The connection the data is copied from: the church's own server or this PC's database.</summary>
        private static string? SourceConnection(string placement)
        {
            if (LocalDatabaseChoice.IsOwnServerChoice(placement))
                return OwnServerSettings.TryReadConnectionString();
            return LocalDatabaseSettings.TryReadConnectionString();
        }

        /// <summary>Null when the step went through; otherwise the result to stop with.</summary>
        private static Result? Stopped(BackupWorkKind kind, string? detail)
        {
            switch (kind)
            {
                case BackupWorkKind.Saved:
                case BackupWorkKind.Restored:
                case BackupWorkKind.RestoredHosted:
                    return null;
                case BackupWorkKind.Cancelled:
                    return new Result(Outcome.Cancelled, Strings.Get("HostedMove_Stayed"));
                default:
                    string message = Strings.Get("HostedMove_Failed");
                    if (!string.IsNullOrWhiteSpace(detail))
                        message += " " + detail!.Trim();
                    return new Result(Outcome.Failed, message);
            }
        }
    }
}
