using System;
using System.Collections.Generic;
using MySqlConnector;
using LorleVel.HostedDb;

namespace PrineZo;

/// <summary>One schema per database: the server model is created once, not per connection.</summary>
public static class MemberFieldSchemaCache
{
    /// <summary>
    /// A plain Dictionary; every read and write of it is taken under Gate.
    /// </summary>
    private static readonly Dictionary<string, MemoryMemberSchema> Cache
        = new(StringComparer.OrdinalIgnoreCase);

    private static readonly object Gate = new();

    public static IMemberSchema Get(MySqlConnection connection)
    {
        // Keyed by the database name rather than the connection: pooling gives a new
        // MySqlConnection object on almost every call. The schema is a property of the
        // database, not of the connection.
        var key = connection.Database ?? string.Empty;
        // A null database name maps to the empty-string key, shared by all such connections.
        lock (Gate)
        {
            if (Cache.TryGetValue(key, out var cached)) return cached;
        }

        // The previous value is saved and restored in finally, so a caller that already suppressed
        // rewriting keeps that after the call.
        var saved = MemberFieldSession.SuppressRewrite.Value;
        MemberFieldSession.SuppressRewrite.Value = true;   // the schema query must not be rewritten
        try
        {
            var columns = new List<MemberColumnInfo>();
            using var command = new MySqlCommand(
                "SELECT TABLE_NAME, COLUMN_NAME, DATA_TYPE FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE()",
                connection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                columns.Add(new MemberColumnInfo
                {
                    Table = reader.GetString(0),
                    Name = reader.GetString(1),
                    DataType = reader.GetString(2),
                });
            }
            // Cached only after the whole read succeeds; an exception leaves nothing cached, so
            // the next call retries.
            var schema = new MemoryMemberSchema(columns);
            lock (Gate) Cache[key] = schema;
            return schema;
        }
        finally { MemberFieldSession.SuppressRewrite.Value = saved; }
    }

    /// <summary>Call after anything that changes the schema (an upgrade).</summary>
    public static void Forget(string? database)
    {
        lock (Gate) Cache.Remove(database ?? string.Empty);
    }
}
