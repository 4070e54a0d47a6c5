/*
 * Runs a Replace plan against MySQL in three parts. HasRows counts whether the type holds any
 * rows. WriteBackup reads every step's rows and saves them to a CSV file. Delete removes the same
 * scope inside a transaction the caller supplies. All three take their statements from
 * ImportReplaceScope.Build, and Bind adds the range parameters to any statement that uses them.
 * Delete calls Refusal first and throws when it refuses, so its request must carry the backup path
 * and both confirmations.
 */
using System.Data.Common;
using System.Globalization;
using MySqlConnector;

namespace PrineZo;

public sealed class ImportReplaceBackupResult
{
   /// <summary>
   /// Path is set only when Ok is true, and Error only when it is false.
   /// </summary>
   public bool Ok { get; init; }
   public string Path { get; init; } = string.Empty;
   public string Error { get; init; } = string.Empty;
}

/// <summary>Database edges only: read the in scope rows for a backup file, then remove them before a matching import.</summary>
public static class ImportReplaceWriter
{
   /// <summary>False for Sermons, which has no Replace.</summary>
   public static bool HasRows(ImportKind kind)
   {
      if (kind == ImportKind.Sermons) return false;
      string authorization;
      try { authorization = PrineZoDatabase.ConnectionAuthorization; }
      catch (Exception ex)
      {
         SimpleFileLogger.LogError("Import could not check for existing rows", ex);
         // A failure to read the connection setting, a blank setting or a failed count all report
         // true, so an unknown state counts as having rows.
         return true;
      }
      if (string.IsNullOrWhiteSpace(authorization)) return true;
      // CountSql depends only on Kind, so this request needs no dates.
      var plan = ImportReplaceScope.Build(new ImportReplaceRequest { Kind = kind, Mode = ImportReplaceMode.Replace });
      try
      {
         using var connection = TestRun.OpenConnection(authorization);
         connection.Open();
         foreach (var sql in plan.CountSql)
         {
            // Stops at the first table with any row.
            if (Scalar(connection, sql) > 0) return true;
         }
         return false;
      }
      catch (Exception ex)
      {
         SimpleFileLogger.LogError("Import could not check for existing rows", ex);
         return true;
      }
   }

   /// <summary>
   /// Validates the range, reads every step's rows on one connection, then writes them to a new
   /// file. Any failure returns an Error and no Path.
   /// </summary>
   public static ImportReplaceBackupResult WriteBackup(ImportReplaceRequest request)
   {
      var validation = ImportReplaceScope.Validate(request);
      if (validation != null) return new ImportReplaceBackupResult { Error = validation };
      var authorization = PrineZoDatabase.ConnectionAuthorization;
      if (string.IsNullOrWhiteSpace(authorization))
         return new ImportReplaceBackupResult { Error = "LorleVel™ is not connected to a church database. Nothing was replaced." };
      var plan = ImportReplaceScope.Build(request);
      var sections = new List<ImportReplaceSection>();
      try
      {
         using var connection = TestRun.OpenConnection(authorization);
         connection.Open();
         foreach (var step in plan.Steps)
         {
            // Read the same rows the delete will use. Backup failure blocks Replace; a change after this read does not copy again.
            sections.Add(ReadSection(connection, request, step));
         }
      }
      catch (Exception ex)
      {
         SimpleFileLogger.LogError("Import replace backup did not finish", ex);
         return new ImportReplaceBackupResult { Error = "The backup did not finish. Nothing was replaced." };
      }
      try
      {
         var folder = Path.Combine(PrineZoDataFolder.UserDirectory, "ImportBackups");
         Directory.CreateDirectory(folder);
         // Local time to the second, giving names like giving-yyyyMMdd-HHmmss.csv.
         var stamp = DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture);
         var file = request.Kind.ToString().ToLowerInvariant() + "-" + stamp + ".csv";
         var path = Path.Combine(folder, file);
         var text = ImportReplaceText.Format(ImportCatalog.Find(request.Kind).Title, plan.Warning, sections);
         // The byte order mark is written by hand with a no-BOM encoding, so the file starts with
         // exactly one.
         File.WriteAllText(path, "\uFEFF" + text, new System.Text.UTF8Encoding(false));
         // A missing or empty file counts as a failure even when no exception was thrown.
         if (!File.Exists(path) || new FileInfo(path).Length == 0)
            return new ImportReplaceBackupResult { Error = "The backup file was not written. Nothing was replaced." };
         return new ImportReplaceBackupResult { Ok = true, Path = path };
      }
      catch (Exception ex)
      {
         SimpleFileLogger.LogError("Import replace backup file was not written", ex);
         return new ImportReplaceBackupResult { Error = "The backup file was not written. Nothing was replaced." };
      }
   }

   /// <summary>Deletes every in scope row. Child rows go before parents so foreign keys do not fail.</summary>
   public static string Delete(MySqlConnection connection, MySqlTransaction transaction, ImportReplaceRequest request)
   {
      var refusal = ImportReplaceScope.Refusal(request);
      if (refusal != null) throw new InvalidOperationException(refusal);
      var plan = ImportReplaceScope.Build(request);
      var removed = new List<(string Table, int Count)>();
      foreach (var step in plan.Steps)
      {
         // Runs inside the caller's transaction. Commit or rollback stays with the caller.
         using var command = new MySqlCommand(step.DeleteSql, connection, transaction);
         Bind(command, step.DeleteSql, request);
         int count;
         try { count = command.ExecuteNonQuery(); }
         catch (MySqlException ex) when (ex.Number == 1146) { count = 0; }
         removed.Add((step.Table, count));
      }
      return ImportReplaceScope.LogLine(request, removed);
   }

   private static ImportReplaceSection ReadSection(MySqlConnection connection, ImportReplaceRequest request, ImportReplaceStep step)
   {
      var columns = new List<string>();
      var rows = new List<IReadOnlyList<string>>();
      try
      {
         using var command = new MySqlCommand(step.SelectSql, connection);
         Bind(command, step.SelectSql, request);
         using var reader = command.ExecuteReader();
         for (var i = 0; i < reader.FieldCount; i++) columns.Add(reader.GetName(i));
         while (reader.Read())
         {
            var cells = new string[reader.FieldCount];
            for (var i = 0; i < reader.FieldCount; i++)
               cells[i] = reader.IsDBNull(i) ? string.Empty : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture) ?? string.Empty;
            rows.Add(cells);
         }
      }
      catch (MySqlException ex) when (ex.Number == 1146)
      {
         // A missing table gives a section with one note column and no rows, so the backup still
         // lists every step.
         columns.Add("(table not on file)");
      }
      return new ImportReplaceSection { Table = step.Table, Columns = columns, Rows = rows };
   }

   private static int Scalar(MySqlConnection connection, string sql)
   {
      try
      {
         using var command = new MySqlCommand(sql, connection);
         var value = command.ExecuteScalar();
         // No value at all counts as zero rows.
         if (value == null || value == DBNull.Value) return 0;
         return Convert.ToInt32(value, CultureInfo.InvariantCulture);
      }
      catch (MySqlException ex) when (ex.Number == 1146) { return 0; }
   }

   private static void Bind(MySqlCommand command, string sql, ImportReplaceRequest request)
   {
      // Statements without the range clause, such as the children or serving deletes, get no
      // parameters.
      if (!sql.Contains("@useRange", StringComparison.Ordinal)) return;
      var range = ImportReplaceScope.SupportsRange(request.Kind)
         && request.RangeStart.HasValue && request.RangeEnd.HasValue;
      command.Parameters.AddWithValue("@useRange", range ? 1 : 0);
      // When @useRange is 0, the WHERE clause is true before any date is compared, so these
      // fallback dates never decide which rows match.
      command.Parameters.AddWithValue("@start", request.RangeStart?.Date ?? new DateTime(1900, 1, 1));
      command.Parameters.AddWithValue("@end", request.RangeEnd?.Date ?? new DateTime(1900, 1, 1));
   }
}
