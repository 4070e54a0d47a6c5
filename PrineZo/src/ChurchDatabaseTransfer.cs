using System;
using System.IO;
using System.Threading;

namespace PrineZo
{
    /// <summary>
    /// Copies the church's data from one database to another: the source is written to a plain SQL file and
    /// that file is run into the target. The target keeps anything the copy does not name.
    /// </summary>
    public static class ChurchDatabaseTransfer
    {
        /// <summary>Copies everything; null when it is all there, otherwise what to tell the operator.</summary>
        public static string? Copy(string sourceConnectionString, string targetConnectionString)
        {
            string sqlPath = Path.Combine(Path.GetTempPath(), "prinezo-transfer-" + Guid.NewGuid().ToString("N") + ".sql");
            try
            {
                BackupWorkResult dump = DatabaseBackupService
                    .WriteDumpFileAsync(sourceConnectionString, sqlPath, null, CancellationToken.None).GetAwaiter().GetResult();
                if (dump.Kind != BackupWorkKind.Saved)
                {
                    return dump.Detail.Length == 0 ? Strings.Backup_Failed : Strings.Backup_Failed + " " + dump.Detail;
                }

                BackupWorkResult applied = DatabaseBackupService
                    .ApplyDumpFileAsync(targetConnectionString, sqlPath, false, null, null, CancellationToken.None).GetAwaiter().GetResult();
                return applied.Kind == BackupWorkKind.Restored ? null : DatabaseBackupText.RestoreSentence(applied);
            }
            finally
            {
                // The plain copy of the church's data never stays in the temp folder.
                try { if (File.Exists(sqlPath)) File.Delete(sqlPath); }
                catch (Exception) { /* nothing else to do */ }
            }
        }
    }
}
