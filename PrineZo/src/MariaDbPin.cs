/*
 * Holds the pinned MariaDB installer and database settings read from mariadb-pin.json; Load
 * deserializes the file with case-insensitive property names and throws InvalidDataException for a
 * null result or for any pin that IsComplete rejects.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace PrineZo
{
    public sealed class MariaDbPin
    {
        public const string FileName = "mariadb-pin.json";

        /// <summary>
        /// Properties left out of the JSON keep these defaults, so only Version, MsiUrl and Sha256
        /// must be present for IsComplete to pass; VcRedistUrl is never checked.
        /// </summary>
        public string Version { get; set; } = string.Empty;
        public string MsiUrl { get; set; } = string.Empty;
        public string Sha256 { get; set; } = string.Empty;
        public string VcRedistUrl { get; set; } = string.Empty;
        public string ServiceName { get; set; } = "MariaDB";
        public int Port { get; set; } = 3306;
        public string DatabaseName { get; set; } = "prinezo";
        public string UserName { get; set; } = "prinezo";

        public static MariaDbPin Load(string path)
        {
            var json = File.ReadAllText(path);
            var pin = System.Text.Json.JsonSerializer.Deserialize<MariaDbPin>(json,
                new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            if (pin is null || !pin.IsComplete())
                throw new InvalidDataException("The MariaDB download pin is missing a version, URL, or SHA-256.");
            return pin;
        }

        public static string PathBeside(string baseDirectory) =>
            Path.Combine(baseDirectory, FileName);

        /// <summary>
        /// Sha256 must be 64 characters after trimming, the length of a hex SHA-256 digest, but its
        /// characters are not checked here.
        /// </summary>
        public bool IsComplete() =>
            Version.Trim().Length > 0
            && MsiUrl.StartsWith("https://archive.mariadb.org/", StringComparison.OrdinalIgnoreCase)
            && MsiUrl.EndsWith(".msi", StringComparison.OrdinalIgnoreCase)
            && Sha256.Trim().Length == 64
            && ServiceName.Trim().Length > 0
            && Port > 0
            && DatabaseName.Trim().Length > 0
            && UserName.Trim().Length > 0;
    }
}
