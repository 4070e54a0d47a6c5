/*
 * Strips database passwords from church profile JSON and hands them back separately, keyed by
 * church id. WithoutPasswords parses the text and walks the tenant array under either spelling of
 * its key. It collects each password, blanks the field and writes the JSON back out indented.
 * ReadInt and ReadText turn unreadable values into 0 or empty instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
namespace PrineZo
{
    /// <summary>
    /// Keeps Database passwords out of ChurchProfiles.json.
    /// </summary>
    public static class ChurchProfileFile
    {
        /// <summary>
        /// Returns the profile JSON with blank <c>DatabasePassword</c> values and
        /// each church's password in <paramref name="passwords"/> (by church id).
        /// </summary>
        public static string WithoutPasswords(string json, out Dictionary<int, string> passwords)
        {
            passwords = new Dictionary<int, string>();
            // Null input gives an empty string. Whitespace-only input comes back as it was, with
            // no passwords.
            if (string.IsNullOrWhiteSpace(json))
                return json ?? string.Empty;
            try
            {
                JsonNode? root = JsonNode.Parse(json);
                // Both the PascalCase and camelCase keys are accepted. With no tenant array, the
                // text is returned unchanged.
                JsonArray? tenants = root?["Tenants"] as JsonArray
                    ?? root?["tenants"] as JsonArray;
                if (tenants == null)
                    return json;
                foreach (JsonNode? node in tenants)
                {
                    if (node is not JsonObject tenant)
                        continue;
                    int id = ReadInt(tenant["Id"] ?? tenant["id"]);
                    string secret = ReadText(tenant["DatabasePassword"] ?? tenant["databasePassword"]);
                    // Only a positive id with a non-empty password is recorded. A later tenant
                    // with the same id replaces the earlier one.
                    if (secret.Length > 0 && id > 0)
                        passwords[id] = secret;
                    // Both spellings are blanked when present; a field that is absent is not
                    // added.
                    if (tenant.ContainsKey("DatabasePassword"))
                        tenant["DatabasePassword"] = string.Empty;
                    if (tenant.ContainsKey("databasePassword"))
                        tenant["databasePassword"] = string.Empty;
                }
                return root?.ToJsonString(new JsonSerializerOptions { WriteIndented = true }) ?? json;
            }
            catch (Exception)
            {
                // On malformed JSON the caller gets the original text and an empty dictionary,
                // never half a result.
                passwords.Clear();
                return json;
            }
        }
        private static int ReadInt(JsonNode? node)
        {
            try
            {
                // GetValue<int> throws for strings, decimals or numbers too large for int, so
                // those read as 0.
                return node != null ? node.GetValue<int>() : 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        private static string ReadText(JsonNode? node)
        {
            try
            {
                return node != null ? (node.GetValue<string>() ?? string.Empty) : string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
