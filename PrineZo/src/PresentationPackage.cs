/*
 * Moves encrypted service packages between PCs and a server, and installs them on the receiving
 * PC. The sender zips a folder with its manifest, seals it with the church key, and uploads it in
 * three steps: start, chunks, complete. The receiver lists packages and downloads one, getting the
 * blob plus the wrapped key and fingerprint from response headers. These go to TryApply, which
 * checks, decrypts, unzips into a private staging folder and commits it into the service folder.
 */
using LorleVel.HostedDb;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>
    /// The designated PC's half of the package protocol: checks, opens and unpacks a downloaded
    /// package, then swaps it into the service folder.
    /// </summary>
    public static class PresentationPackageApply
    {
        /// <summary>
        /// Each step returns false on its first failure with error set, and later steps are
        /// skipped. The fingerprint is checked before decryption, so a blob that does not match is
        /// never opened.
        /// </summary>
        public static bool TryApply(string root, byte[] blob, byte[] wrappedKey, byte[] churchKey,
                                    string expectedSha, out ServicePackageManifest manifest, out string error)
        {
            manifest = null;
            error = string.Empty;

            // An empty or whitespace expectedSha skips the check; hex case and whitespace around
            // the expected value do not matter.
            if (!string.IsNullOrWhiteSpace(expectedSha)
                && !string.Equals(ServicePackageCrypto.Sha256Hex(blob), expectedSha.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                error = "The package fingerprint does not match.";
                return false;
            }

            byte[] zip = null;
            if (!ServicePackageCrypto.TryOpen(blob, wrappedKey, churchKey, out zip, out error))
                return false;

            // A null root becomes empty, so Path.Combine yields a staging path relative to the
            // current directory.
            var parent = root ?? string.Empty;
            // The "N" format gives 32 hex digits without hyphens, so each attempt unpacks into its
            // own folder.
            var staging = Path.Combine(parent, "staging-" + Guid.NewGuid().ToString("N"));
            try
            {
                if (!ServicePackageArchive.TryUnzip(zip, staging, out manifest, out error))
                    return false;
                // error goes by ref, so the commit can set it when it fails.
                if (!ServiceFolderSwap.TryCommit(root, staging, ref error))
                    return false;
                return true;
            }
            finally
            {
                // Cleanup runs on success and failure; the Exists check covers a staging folder
                // that was never created or is already gone.
                if (Directory.Exists(staging))
                {
                    // A failed delete must never mask the real outcome.
                    try { Directory.Delete(staging, true); }
                    catch (IOException) { }
                }
            }
        }
    }

    /// <summary>
    /// The package protocol's HTTP client side. Packages are sent in 8 MiB chunks.
    /// </summary>
    public static class PresentationPackageClient
    {
        /// <summary>
        /// 8 × 1024 × 1024 = 8,388,608 bytes; a 20 MiB blob goes as chunks of 8, 8 and 4 MiB.
        /// </summary>
        public const int ChunkBytes = 8 * 1024 * 1024;

        private sealed class PackageListBody
        {
            public List<ServicePackageSummary> Packages { get; set; }
        }

        /// <summary>
        /// Case-insensitive, so a JSON "packages" field fills Packages.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// Returns the package id and an empty error on success; otherwise an empty id and a
        /// message, often the server's response body.
        /// </summary>
        public static async Task<(string PackageId, string Error)> UploadAsync(string baseUrl, string apiKey,
            byte[] churchKey, string folder, ServicePackageManifest manifest, CancellationToken cancellationToken)
        {
            // While a test run is active, nothing is zipped or sent.
            if (TestRun.IsActive)
            {
                var testText = Strings.Get("TestRun_UploadBlocked");
                SimpleFileLogger.LogInfo(testText);
                return (string.Empty, testText);
            }

            byte[] zip = null;
            string zipError = null;
            if (!ServicePackageArchive.TryZipFolder(folder, manifest, out zip, out zipError))
                return (string.Empty, zipError);

            var sealed_ = ServicePackageCrypto.Seal(zip, churchKey);

            // One client serves all three steps, so the base address and bearer apply to each
            // request.
            using var http = Client(baseUrl, apiKey);

            // 1. Tell the server what is coming.
            var startBody = new
            {
                serviceDate = manifest.ServiceDate,
                serviceName = manifest.ServiceName,
                serviceStartLocal = manifest.ServiceStartLocal,
                builtBy = manifest.BuiltBy,
                sha256 = sealed_.Sha256,
                plaintextBytes = sealed_.Blob.Length,
                wrappedKey = Convert.ToBase64String(sealed_.WrappedKey),
                appVersion = manifest.AppVersion,
                proMethod = manifest.ProMethod
            };
            using var startResponse = await http.PostAsync("v1/packages/uploads",
                new StringContent(JsonSerializer.Serialize(startBody), Encoding.UTF8, "application/json"),
                cancellationToken).ConfigureAwait(false);
            if (!startResponse.IsSuccessStatusCode)
                return (string.Empty, await startResponse.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false));

            var startJson = await startResponse.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            using var doc = JsonDocument.Parse(startJson);
            // A reply without uploadId throws; a JSON null becomes an empty id.
            var uploadId = doc.RootElement.GetProperty("uploadId").GetString() ?? string.Empty;

            // 2. Chunks.
            var offset = 0L;
            while (offset < sealed_.Blob.Length)
            {
                // For a 20,000,000-byte blob the offsets are 0, 8,388,608 and 16,777,216, and the
                // last length is 20,000,000 − 16,777,216 = 3,222,784.
                var length = (int)Math.Min(ChunkBytes, sealed_.Blob.Length - offset);
                // The slice is copied because ByteArrayContent takes a whole array.
                var chunk = sealed_.Blob.AsSpan((int)offset, length).ToArray();

                using var content = new ByteArrayContent(chunk);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                // The offset is formatted with the invariant culture, so the query holds plain
                // digits whatever the PC's locale.
                using var response = await http.PutAsync(
                    "v1/packages/uploads/" + Uri.EscapeDataString(uploadId) + "?offset=" + offset.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    content, cancellationToken).ConfigureAwait(false);

                if (!response.IsSuccessStatusCode)
                    return (string.Empty, await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false));
                // The offset advances only after the server accepts a chunk; a failed chunk ends
                // the upload without the complete call.
                offset += length;
            }

            // 3. Complete.
            using var done = await http.PostAsync(
                "v1/packages/uploads/" + Uri.EscapeDataString(uploadId) + "/complete",
                new StringContent("{}", Encoding.UTF8, "application/json"), cancellationToken).ConfigureAwait(false);

            // The body is read before the status check because both branches return it.
            var text = await done.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            if (!done.IsSuccessStatusCode)
                return (string.Empty, text);
            using var result = JsonDocument.Parse(text);
            return (result.RootElement.GetProperty("packageId").GetString() ?? string.Empty, string.Empty);
        }

        /// <summary>
        /// Any non-success status gives an empty list, the same as a server with no packages.
        /// </summary>
        public static async Task<IReadOnlyList<ServicePackageSummary>> ListAsync(string baseUrl, string deviceToken, CancellationToken cancellationToken = default)
        {
            using var http = Client(baseUrl, deviceToken);
            using var response = await http.GetAsync("v1/packages", cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return Array.Empty<ServicePackageSummary>();
            var text = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            var body = JsonSerializer.Deserialize<PackageListBody>(text, JsonOptions);
            return body?.Packages ?? new List<ServicePackageSummary>();
        }

        public static async Task<(byte[] Blob, byte[] WrappedKey, string Sha256, string Error)> DownloadAsync(
            string baseUrl, string deviceToken, string packageId, CancellationToken cancellationToken = default)
        {
            using var http = Client(baseUrl, deviceToken);
            // A null id becomes empty and requests the bare list path.
            using var response = await http.GetAsync("v1/packages/" + Uri.EscapeDataString(packageId ?? string.Empty), cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return (Array.Empty<byte>(), Array.Empty<byte>(), string.Empty, "The package was not downloaded.");
            var blob = await response.Content.ReadAsByteArrayAsync(cancellationToken).ConfigureAwait(false);
            // Missing headers give empty strings rather than errors here.
            var keyHeader = response.Headers.TryGetValues("X-Package-Wrapped-Key", out var keyValues) ? keyValues.FirstOrDefault() ?? string.Empty : string.Empty;
            var sha = response.Headers.TryGetValues("X-Package-Sha256", out var shaValues) ? shaValues.FirstOrDefault() ?? string.Empty : string.Empty;
            byte[] wrappedKey;
            // Text that is not valid base64 ends the download with an error and empty arrays.
            try { wrappedKey = Convert.FromBase64String(keyHeader); }
            catch (FormatException) { return (Array.Empty<byte>(), Array.Empty<byte>(), string.Empty, "The package key was missing."); }
            return (blob, wrappedKey, sha, string.Empty);
        }

        /// <summary>
        /// Each call builds its own HttpClient; callers dispose it with using.
        /// </summary>
        private static HttpClient Client(string baseUrl, string bearer)
        {
            // The 30-minute timeout covers a whole request, including a large download.
            var http = new HttpClient { Timeout = TimeSpan.FromMinutes(30) };
            var normalized = (baseUrl ?? string.Empty).TrimEnd('/') + "/";
            // A null or blank baseUrl normalizes to "/", length 1, so no base address is set.
            if (normalized.Length > 1)
                http.BaseAddress = new Uri(normalized);
            // A blank token sends no Authorization header.
            if (!string.IsNullOrWhiteSpace(bearer))
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearer.Trim());
            return http;
        }
    }
}
