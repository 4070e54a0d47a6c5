/*
 * Hooks the MySqlConnector driver through Harmony so that text commands on protected connections
 * have their SQL and parameters rewritten with member-field keys before they are sent, and values
 * read back are decrypted. Install patches the driver once. A prefix on the driver's execute
 * entries stores the keys and any LIKE filters for the command in MemberFieldSession, and the
 * reader hooks read them from there. Writes are refused until keys exist and the recovery key has
 * been saved. The SuppressRewrite, SuppressDecrypt and InFilter flags stop the hooks' own nested
 * queries and reads from being rewritten, decrypted twice or filtered again.
 */
using HarmonyLib;
using MySqlConnector;
using LorleVel.HostedDb;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace PrineZo
{
    public static class MemberFieldHarmony
    {
        /// <summary>
        /// Prepare refuses writes while this is false, so member data is not written when the
        /// patches did not all apply.
        /// </summary>
        public static bool Installed { get; private set; }

        public static void Install()
        {
            // A successful install is not repeated; after a failure Installed stays false, so a
            // later call tries Apply again.
            if (Installed) return;
            try
            {
                MemberFieldHarmonyInstall.Apply();
                Installed = true;
            }
            catch (Exception ex)
            {
                Installed = false;
                // The error is logged, not rethrown, so the program carries on; the inner
                // exception keeps the driver-level cause.
                SimpleFileLogger.LogError(
                    "Member field encryption could not be installed.",
                    new MemberFieldException("Member field encryption could not be installed.", ex));
            }
        }

        /// <summary>
        /// Harmony prefix on each execute entry. On every path that returns normally it sets both
        /// Keys and Filters for this command, so the reader hooks never see values left by an
        /// earlier one.
        /// </summary>
        private static void Prepare(MySqlCommand __instance)
        {
            // Nested calls made while rewriting or decrypting set SuppressRewrite so they run
            // unchanged. Stored procedures and other non-text commands are left alone. Neither
            // keeps the keys and filters of an earlier command.
            if (MemberFieldSession.SuppressRewrite.Value || __instance.Connection == null ||
                __instance.CommandType != CommandType.Text)
            {
                MemberFieldSession.Keys.Value = null;
                MemberFieldSession.Filters.Value = null;
                return;
            }

            if (!MemberFieldProtection.ShouldProtect(__instance.Connection))
            {
                MemberFieldSession.Keys.Value = null;
                MemberFieldSession.Filters.Value = null;
                return;
            }

            var database = __instance.Connection.Database ?? string.Empty;
            var keys = MemberFieldKeyStore.TryRead(database);
            var kind = MemberFieldSql.Kind(__instance.CommandText);
            // Only these four kinds get the checks below. A SELECT with no key on this PC still
            // runs, and its sealed values come back unchanged because the decrypt hooks need keys.
            var writes = kind == "INSERT" || kind == "REPLACE" || kind == "UPDATE" || kind == "DELETE";
            if (writes)
            {
                // The checks run in this order, and the first one that fails throws before any SQL
                // is sent.
                if (!Installed)
                    throw new MemberFieldException("Member field encryption is not active on this PC.");
                if (keys == null)
                    throw new MemberFieldException("The member data key is not on this PC.");
                if (!MemberFieldKeyStore.RecoveryExported(database, keys))
                    throw new MemberFieldException("Save the recovery key before member data is written.");
            }

            // With no keys, or for passthrough text, the SQL goes out as written; the keys are
            // still stored so the results can be decrypted.
            if (keys == null || MemberFieldSql.IsPassthrough(__instance.CommandText))
            {
                MemberFieldSession.Keys.Value = keys;
                MemberFieldSession.Filters.Value = null;
                return;
            }

            // Set after the schema read, whose own suppressed query clears the session state.
            var schema = MemberFieldSchemaCache.Get(__instance.Connection);
            MemberFieldSession.Keys.Value = keys;
            // Rewrite receives the current parameter values keyed by name, case-insensitively.
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (MySqlParameter parameter in __instance.Parameters)
                values[parameter.ParameterName] = parameter.Value;
            var rewrite = MemberFieldSql.Rewrite(__instance.CommandText, values, schema, keys);
            __instance.CommandText = rewrite.Sql;
            // Existing parameters are matched without their leading @. A rewrite entry named @p1
            // therefore updates a parameter named p1 or @p1 in place instead of adding a
            // duplicate. Unmatched names are added, and a null value is sent as DBNull.
            var existing = new Dictionary<string, MySqlParameter>(StringComparer.OrdinalIgnoreCase);
            foreach (MySqlParameter parameter in __instance.Parameters)
                existing[parameter.ParameterName.TrimStart('@')] = parameter;
            foreach (var pair in rewrite.Parameters)
            {
                var name = pair.Key.TrimStart('@');
                if (existing.TryGetValue(name, out var parameter))
                    parameter.Value = pair.Value ?? DBNull.Value;
                else
                    __instance.Parameters.AddWithValue(pair.Key, pair.Value ?? DBNull.Value);
            }
            // The Read and ReadAsync hooks apply these to the rows the server returns; null or
            // empty means no filtering.
            MemberFieldSession.Filters.Value = rewrite.LikeFilters;
        }

        /// <summary>
        /// Postfix on GetString: a sealed string becomes its plaintext when keys are present, and
        /// plain strings pass through. SuppressDecrypt lets the hooks fetch the raw envelope.
        /// </summary>
        private static void DecryptString(ref string __result)
        {
            if (MemberFieldSession.SuppressDecrypt.Value) return;
            var keys = MemberFieldSession.Keys.Value;
            if (keys != null && MemberFieldCipher.IsEnvelope(__result))
                __result = MemberFieldCipher.Decrypt(__result, keys);
        }

        /// <summary>
        /// Postfix on GetValue. Besides text, it opens binary envelopes held in byte arrays. It is
        /// also the path for a sealed decimal wherever GetDecimal stays unhooked. Other types pass
        /// through unchanged.
        /// </summary>
        private static void DecryptValue(ref object __result)
        {
            if (MemberFieldSession.SuppressDecrypt.Value) return;
            var keys = MemberFieldSession.Keys.Value;
            if (keys == null) return;
            if (__result is string text && MemberFieldCipher.IsEnvelope(text))
                __result = MemberFieldCipher.Decrypt(text, keys);
            else if (__result is byte[] bytes && MemberFieldCipher.IsBinaryEnvelope(bytes))
                __result = MemberFieldCipher.DecryptBytes(bytes, keys);
        }

        /// <summary>
        /// Postfix on Read. When the driver returns a row that fails the filters, it reads on until
        /// a row matches or the rows run out, so callers see only matching rows. InFilter makes the
        /// nested Read calls skip filtering, and the finally clears it even if RowMatches or Read
        /// throws.
        /// </summary>
        private static void FilterRead(MySqlDataReader __instance, ref bool __result)
        {
            var filters = MemberFieldSession.Filters.Value;
            if (MemberFieldSession.InFilter.Value || filters == null || filters.Count == 0) return;
            MemberFieldSession.InFilter.Value = true;
            try
            {
                while (__result && !RowMatches(__instance, filters))
                    __result = __instance.Read();
            }
            finally
            {
                MemberFieldSession.InFilter.Value = false;
            }
        }

        /// <summary>
        /// A postfix cannot await, so it swaps the returned task for one that finishes the
        /// filtering. The InFilter check also makes the ReadAsync calls inside FilterAsync return
        /// their plain task.
        /// </summary>
        private static void FilterReadAsync(MySqlDataReader __instance, ref Task<bool> __result)
        {
            var filters = MemberFieldSession.Filters.Value;
            if (MemberFieldSession.InFilter.Value || filters == null || filters.Count == 0) return;
            var first = __result;
            __result = FilterAsync(__instance, first, filters);
        }

        private static async Task<bool> FilterAsync(
            MySqlDataReader reader,
            Task<bool> first,
            IReadOnlyList<MemberFieldLikeFilter> filters)
        {
            // The caller's own read completes first; only then is InFilter raised for the extra
            // reads.
            var result = await first.ConfigureAwait(false);
            MemberFieldSession.InFilter.Value = true;
            try
            {
                while (result && !RowMatches(reader, filters))
                    result = await reader.ReadAsync().ConfigureAwait(false);
            }
            finally
            {
                MemberFieldSession.InFilter.Value = false;
            }
            return result;
        }

        /// <summary>
        /// Every filter must match. A filter whose column is absent from the result set is skipped,
        /// and NULL compares as an empty string. Values come through GetString, so the decrypt hook
        /// turns sealed values into plaintext before Like compares them. For example, with filters
        /// on name and city where city is not selected, only name is checked.
        /// </summary>
        private static bool RowMatches(MySqlDataReader reader, IReadOnlyList<MemberFieldLikeFilter> filters)
        {
            foreach (var filter in filters)
            {
                var ordinal = -1;
                // Columns are matched by name, case-insensitively, and the first match wins; the
                // lookup is repeated for each row.
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    if (reader.GetName(i).Equals(filter.Column, StringComparison.OrdinalIgnoreCase))
                    {
                        ordinal = i;
                        break;
                    }
                }
                if (ordinal < 0) continue;
                var value = reader.IsDBNull(ordinal) ? string.Empty : reader.GetString(ordinal);
                if (!MemberFieldSql.Like(value, filter.Pattern)) return false;
            }
            return true;
        }

        /// <summary>
        /// Prefix on GetInt16, like the other numeric prefixes. Returning false skips the driver's
        /// getter and returns the parsed plaintext. Returning true lets the getter run on values
        /// that are not sealed or do not parse.
        /// </summary>
        private static bool DecryptInt16(MySqlDataReader __instance, int ordinal, ref short __result)
        {
            return ReplaceNumber(__instance, ordinal, text => short.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : (short?)null, ref __result);
        }

        private static bool DecryptInt32(MySqlDataReader __instance, int ordinal, ref int __result)
        {
            return ReplaceNumber(__instance, ordinal, text => int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : (int?)null, ref __result);
        }

        private static bool DecryptInt64(MySqlDataReader __instance, int ordinal, ref long __result)
        {
            return ReplaceNumber(__instance, ordinal, text => long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : (long?)null, ref __result);
        }

        private static bool DecryptDecimal(MySqlDataReader __instance, int ordinal, ref decimal __result)
        {
            // NumberStyles.Number accepts thousands separators and Float does not, so a plaintext
            // of "1,234.5" parses here as a decimal but fails for GetDouble.
            return ReplaceNumber(__instance, ordinal, text => decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : (decimal?)null, ref __result);
        }

        private static bool DecryptDouble(MySqlDataReader __instance, int ordinal, ref double __result)
        {
            return ReplaceNumber(__instance, ordinal, text => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : (double?)null, ref __result);
        }

        private static bool DecryptFloat(MySqlDataReader __instance, int ordinal, ref float __result)
        {
            return ReplaceNumber(__instance, ordinal, text => float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : (float?)null, ref __result);
        }

        /// <summary>
        /// Accepts 1 and 0, and true and false in any case. Any other plaintext, such as "yes",
        /// falls back to the driver's getter.
        /// </summary>
        private static bool DecryptBoolean(MySqlDataReader __instance, int ordinal, ref bool __result)
        {
            if (!TryEnvelopePlain(__instance, ordinal, out var text)) return true;
            if (text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                __result = true;
                return false;
            }
            if (text == "0" || text.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                __result = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Example: GetInt32 on a sealed value whose plaintext is "42" yields 42 and skips the
        /// driver. A plaintext of "4.2" fails to parse, so the driver's own getter runs on the
        /// stored value.
        /// </summary>
        private static bool ReplaceNumber<T>(
            MySqlDataReader reader,
            int ordinal,
            Func<string, T?> parse,
            ref T __result) where T : struct
        {
            if (!TryEnvelopePlain(reader, ordinal, out var text)) return true;
            var parsed = parse(text);
            if (!parsed.HasValue) return true;
            __result = parsed.Value;
            return false;
        }

        /// <summary>
        /// Reads the raw column with decryption suppressed, so the GetString hook leaves the
        /// envelope intact, then decrypts it here. Returns true only when the value is sealed and
        /// keys are present. Any exception, such as GetString failing on the column, yields false.
        /// The previous flag value is restored, so nested calls keep theirs.
        /// </summary>
        private static bool TryEnvelopePlain(MySqlDataReader reader, int ordinal, out string plain)
        {
            plain = string.Empty;
            var previous = MemberFieldSession.SuppressDecrypt.Value;
            MemberFieldSession.SuppressDecrypt.Value = true;
            try
            {
                var raw = reader.GetString(ordinal);
                if (!MemberFieldCipher.IsEnvelope(raw)) return false;
                var keys = MemberFieldSession.Keys.Value;
                plain = keys == null ? raw : MemberFieldCipher.Decrypt(raw, keys);
                return keys != null;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                MemberFieldSession.SuppressDecrypt.Value = previous;
            }
        }
    }

    public static class MemberFieldHarmonyInstall
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Apply()
        {
            var harmony = new Harmony("org.lorlevel.member-fields");
            // IOBehavior is internal to the driver, so it is looked up by name for the execute
            // signatures below.
            var behavior = typeof(MySqlConnector.MySqlCommand).Assembly.GetType(
                "MySqlConnector.Protocol.Serialization.IOBehavior");
            // Non-public driver methods, found by exact signature. If the driver changes one, it
            // is not found and install fails.
            // Prepare runs before the command's SQL is sent, on the entry each execute (sync or
            // async) calls before the driver's own async method starts: session values set there
            // stay in the caller's flow, where its reader's getters run.
            var executes = new[]
            {
                typeof(MySqlCommand).GetMethod("ExecuteReaderAsync", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null,
                    new[] { typeof(CommandBehavior), behavior, typeof(System.Threading.CancellationToken) }, null),
                typeof(MySqlCommand).GetMethod("ExecuteNonQueryAsync", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null,
                    new[] { behavior, typeof(System.Threading.CancellationToken) }, null),
                typeof(MySqlCommand).GetMethod("ExecuteScalarAsync", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null,
                    new[] { behavior, typeof(System.Threading.CancellationToken) }, null),
            };
            // All three execute entries must be found. Otherwise install fails before any of them
            // is patched.
            if (Array.IndexOf(executes, null) >= 0)
                throw new MemberFieldException("Member field encryption could not attach to the database driver.");
            foreach (var execute in executes)
                harmony.Patch(execute, prefix: Method("Prepare"));
            // From here on, Patch skips any reader method it cannot find, so these hooks are not
            // required for install to succeed.
            Patch(harmony, typeof(MySqlDataReader), "GetString", postfix: "DecryptString");
            Patch(harmony, typeof(MySqlDataReader), "GetValue", postfix: "DecryptValue");
            Patch(harmony, typeof(MySqlDataReader), "Read", Type.EmptyTypes, postfix: "FilterRead");
            Patch(harmony, typeof(MySqlDataReader), "ReadAsync", new[] { typeof(System.Threading.CancellationToken) },
                postfix: "FilterReadAsync");
            // Passed as a prefix: the numeric and boolean hooks replace the getter's result
            // instead of adjusting it afterwards.
            Patch(harmony, typeof(MySqlDataReader), "GetInt16", "DecryptInt16");
            Patch(harmony, typeof(MySqlDataReader), "GetInt32", "DecryptInt32");
            Patch(harmony, typeof(MySqlDataReader), "GetInt64", "DecryptInt64");
            // Under Mono, Harmony mishandles the hidden return buffer of a decimal (a 16-byte
            // struct): the hooked getter throws and corrupts memory. There it stays unhooked, and a
            // sealed decimal is read through GetValue.
            if (Type.GetType("Mono.Runtime") == null)
                Patch(harmony, typeof(MySqlDataReader), "GetDecimal", "DecryptDecimal");
            Patch(harmony, typeof(MySqlDataReader), "GetDouble", "DecryptDouble");
            Patch(harmony, typeof(MySqlDataReader), "GetFloat", "DecryptFloat");
            Patch(harmony, typeof(MySqlDataReader), "GetBoolean", "DecryptBoolean");
        }

        /// <summary>
        /// This form patches the overload that takes a single int ordinal.
        /// </summary>
        private static void Patch(Harmony harmony, Type type, string name, string prefix = null, string postfix = null)
        {
            Patch(harmony, type, name, new[] { typeof(int) }, prefix, postfix);
        }

        private static void Patch(
            Harmony harmony,
            Type type,
            string name,
            Type[] types,
            string prefix = null,
            string postfix = null)
        {
            var method = types == null
                ? type.GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)
                : type.GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, types, null);
            // A missing method is skipped silently, unlike the execute entries, which fail the
            // install.
            if (method == null) return;
            harmony.Patch(
                method,
                prefix == null ? null : Method(prefix),
                postfix == null ? null : Method(postfix));
        }

        /// <summary>
        /// Hook methods are private statics on MemberFieldHarmony, found by name; each name there
        /// has a single overload.
        /// </summary>
        private static HarmonyMethod Method(string name)
        {
            return new HarmonyMethod(typeof(MemberFieldHarmony).GetMethod(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic));
        }
    }
}
