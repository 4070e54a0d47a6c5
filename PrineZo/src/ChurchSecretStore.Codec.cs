/*
 * Prepares church passwords for the encrypted store as a JSON list of church-id and value rows,
 * without touching any files. PasswordToStore and ChoosePassword decide what is saved and which
 * password wins. Serialize, Deserialize and ReadValue convert the rows and treat blank or
 * malformed text as an empty list.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
namespace PrineZo
{
    public sealed class ChurchSecretRow
    {
        public int ChurchId { get; set; }
        public string Value { get; set; } = string.Empty;
    }

    /// <summary>
    /// Church passwords before they go into the encrypted file. Pure logic so it can be tested.
    /// </summary>
    public static class ChurchSecretCodec
    {
        public static string PasswordToStore(string typed)
        {
            // A null or whitespace-only entry becomes empty. Anything else is kept exactly as
            // typed, spaces included.
            string password = typed ?? string.Empty;
            if (!string.IsNullOrWhiteSpace(password))
                return password;
            return string.Empty;
        }

        /// <summary>
        /// The owner church's password wins when present; the active church's password is used only
        /// when it is a different church. Example: owner 3 blank and active 5 "x" gives "x"; owner
        /// 3 and active 3 with a blank owner password gives empty.
        /// </summary>
        public static string ChoosePassword(int ownerChurchId, int activeChurchId, string ownerPassword, string activePassword)
        {
            string read = ownerPassword ?? string.Empty;
            if (read.Length > 0)
                return read;
            if (ownerChurchId != activeChurchId)
                return activePassword ?? string.Empty;
            return string.Empty;
        }

        public static string Serialize(IReadOnlyList<ChurchSecretRow> rows) =>
            JsonSerializer.Serialize(rows ?? Array.Empty<ChurchSecretRow>(), JsonOptions);

        public static List<ChurchSecretRow> Deserialize(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return new List<ChurchSecretRow>();
            try
            {
                // Property names match in any case, and a JSON null yields an empty list.
                return JsonSerializer.Deserialize<List<ChurchSecretRow>>(json, JsonOptions)
                    ?? new List<ChurchSecretRow>();
            }
            catch (JsonException)
            {
                return new List<ChurchSecretRow>();
            }
        }

        public static string ReadValue(string json, int churchId)
        {
            // The first row with the id wins, and malformed JSON reads as empty.
            foreach (ChurchSecretRow row in Deserialize(json))
            {
                if (row.ChurchId != churchId) continue;
                return row.Value ?? string.Empty;
            }
            return string.Empty;
        }

        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            PropertyNameCaseInsensitive = true
        };
    }
}
