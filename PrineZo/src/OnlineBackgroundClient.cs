/*
 * Keeps a local cache of a background catalog and its files in one folder. LoadAsync fetches the
 * manifest JSON, parses it, rewrites manifest.json with the raw text and returns a snapshot. On
 * any failure other than the caller's own cancellation, it falls back to the cached manifest.
 * DownloadAsync writes each asset to a .part file, resuming with an HTTP range request, checks it
 * by SHA-256 or by non-zero size, then moves it to the final name. Thumbnails are fetched once and
 * kept in a thumbs subfolder, and each call builds its own HttpClient through CreateClient.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;

namespace PrineZo;

/// <summary>
/// Current online worship background catalog. Manifest refresh, resumable download, and metadata
/// thumbnails stay together because they describe one cache contract.
/// </summary>
public static class OnlineBackgroundClient
{
    private const string ManifestName = "manifest.json";

    /// <summary>
    /// Uses OnlineBackgroundFiles.Folder() and the fixed catalog address with a default handler.
    /// </summary>
    public static Task<OnlineBackgroundSnapshot> LoadAsync(CancellationToken cancellationToken = default)
    {
        return LoadAsync(OnlineBackgroundFiles.Folder(),
            "https://backgrounds.example/wp-json/catalog/v1/backgrounds", null, cancellationToken);
    }

    /// <summary>
    /// Reads the cached manifest before any network call so every fallback path has it. Offline is
    /// true for a non-200 status or a thrown error when a cache exists. A manifest that fails to
    /// parse returns the cache with Offline false.
    /// </summary>
    public static async Task<OnlineBackgroundSnapshot> LoadAsync(
        string folder, string manifestUrl, HttpMessageHandler handler, CancellationToken cancellationToken)
    {
        Directory.CreateDirectory(folder);
        string manifestPath = Path.Combine(folder, ManifestName);
        OnlineBackgroundManifest cached = ReadCache(manifestPath);
        try
        {
            using HttpClient client = CreateClient(handler, TimeSpan.FromSeconds(20));
            using HttpRequestMessage request = new(HttpMethod.Get, manifestUrl);
            using HttpResponseMessage response = await client
                .SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken)
                .ConfigureAwait(false);
            // Any status other than 200 keeps the cached catalog and flags it offline when one
            // exists.
            if (response.StatusCode != HttpStatusCode.OK)
                return Snapshot(cached, cached != null);

            string text = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            // TryParse returns null for text it cannot use. That text is then never written, so
            // the older manifest stays on disk.
            OnlineBackgroundManifest parsed = OnlineBackgroundManifestParser.TryParse(text);
            if (parsed == null)
                return Snapshot(cached, false);
            // This branch only logs. SameEdition needs a positive version and a non-empty
            // generated stamp, so a cache lacking either counts as changed and logs on every
            // refresh.
            if (!SameEdition(cached, parsed))
                SimpleFileLogger.LogInfo("Background catalog refreshed. Version " +
                    (cached?.Version ?? 0).ToString(System.Globalization.CultureInfo.InvariantCulture) +
                    " generated " + (cached?.Generated ?? string.Empty) + " is now version " +
                    parsed.Version.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                    " generated " + parsed.Generated + ". Files " +
                    parsed.Assets.Count.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".");
            // The raw response text is stored, not a reserialized copy, so ReadCache reparses
            // exactly what was received. A failed write lands in the catch below and returns the
            // older cache as offline.
            await File.WriteAllTextAsync(manifestPath, text, cancellationToken).ConfigureAwait(false);
            return Snapshot(parsed, false);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // Only the caller's own cancellation escapes. An HttpClient timeout also raises an
            // OperationCanceledException, but it fails this filter and falls through to the cached
            // result below.
            throw;
        }
        catch (Exception)
        {
            return Snapshot(cached, true);
        }
    }

    public static Task<OnlineBackgroundDownloadResult> DownloadAsync(OnlineBackgroundAsset asset,
        string folder, IProgress<OnlineBackgroundProgress> progress = null, CancellationToken cancellationToken = default)
    {
        return DownloadAsync(asset, folder, null, progress, cancellationToken);
    }

    /// <summary>
    /// Returns Succeeded with the final path, or a Problem. Name covers a null asset, an unusable
    /// file name or a blank URL. Canceled covers caller cancellation while the part is written.
    /// Hash means a checksum was given and did not match. Network covers the rest.
    /// </summary>
    public static async Task<OnlineBackgroundDownloadResult> DownloadAsync(OnlineBackgroundAsset asset,
        string folder, HttpMessageHandler handler, IProgress<OnlineBackgroundProgress> progress,
        CancellationToken cancellationToken)
    {
        // An empty result from SafeFileName rejects the asset before any folder is created.
        string name = OnlineBackgroundFiles.SafeFileName(asset?.FileName);
        if (asset == null || name.Length == 0 || string.IsNullOrWhiteSpace(asset.Url))
            return Failed(OnlineBackgroundDownloadProblem.Name);

        Directory.CreateDirectory(folder);
        string finalPath = Path.Combine(folder, name);
        string partPath = finalPath + ".part";
        // A file already at the final path that passes the check is reused with no network call,
        // and progress jumps straight to the full size.
        if (await AcceptDownloadAsync(finalPath, asset.Sha256, cancellationToken).ConfigureAwait(false))
        {
            progress?.Report(new OnlineBackgroundProgress(asset.Bytes, asset.Bytes));
            return new OnlineBackgroundDownloadResult { Succeeded = true, Path = finalPath };
        }

        // A final file that failed the check is removed. A leftover .part file is kept so the
        // transfer can resume.
        if (File.Exists(finalPath))
            TryDelete(finalPath);
        try
        {
            // WritePartAsync returns false for an HTTP status it cannot use.
            if (!await WritePartAsync(asset, partPath, handler, progress, cancellationToken).ConfigureAwait(false))
                return Failed(OnlineBackgroundDownloadProblem.Network);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            return Failed(OnlineBackgroundDownloadProblem.Canceled);
        }
        catch (Exception)
        {
            return Failed(OnlineBackgroundDownloadProblem.Network);
        }

        // Without a checksum, any non-empty file is accepted, so the failure is reported as
        // Network rather than Hash.
        if (!await AcceptDownloadAsync(partPath, asset.Sha256, cancellationToken).ConfigureAwait(false))
        {
            // A part that fails verification is deleted, so the next attempt starts from byte zero
            // instead of resuming bad data.
            TryDelete(partPath);
            return Failed(string.IsNullOrWhiteSpace(asset.Sha256)
                ? OnlineBackgroundDownloadProblem.Network
                : OnlineBackgroundDownloadProblem.Hash);
        }
        try
        {
            // File.Move without the overwrite flag throws when the target exists, so the old file
            // is deleted first.
            if (File.Exists(finalPath))
                File.Delete(finalPath);
            File.Move(partPath, finalPath);
        }
        catch (Exception)
        {
            // The verified .part file stays in place. When Bytes is known, a retry then passes the
            // equal-size check in WritePartAsync and goes straight to verification.
            return Failed(OnlineBackgroundDownloadProblem.Network);
        }
        return new OnlineBackgroundDownloadResult { Succeeded = true, Path = finalPath };
    }

    /// <summary>
    /// Null covers a missing, empty or unreadable thumb alike, so callers treat all three as a
    /// cache miss.
    /// </summary>
    public static byte[] ReadCachedThumb(string folder, string fileName)
    {
        string path = ThumbPath(folder, fileName);
        if (path.Length == 0 || !File.Exists(path))
            return null;
        try
        {
            byte[] bytes = File.ReadAllBytes(path);
            return bytes.Length == 0 ? null : bytes;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Checks the cache first, then reads at most 2 MiB from the network within 15 seconds. A
    /// failed save is ignored and the downloaded bytes are still returned, so the thumb shows now
    /// and is fetched again next time.
    /// </summary>
    public static async Task<byte[]> FetchThumbAsync(string folder, string fileName, string thumbUrl,
        HttpMessageHandler handler, CancellationToken cancellationToken)
    {
        byte[] cached = ReadCachedThumb(folder, fileName);
        if (cached != null)
            return cached;
        byte[] bytes = await ReadBytesAsync(thumbUrl, handler, TimeSpan.FromSeconds(15), 2 * 1024 * 1024,
            cancellationToken).ConfigureAwait(false);
        if (bytes == null || bytes.Length == 0)
            return null;
        string path = ThumbPath(folder, fileName);
        // An unusable name or a blank folder gives no cache path, so the bytes are returned
        // without being saved.
        if (path.Length == 0)
            return bytes;
        try
        {
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            await File.WriteAllBytesAsync(path, bytes, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception)
        {
        }
        return bytes;
    }

    /// <summary>
    /// Public entry with a default handler and a 20 MiB cap.
    /// </summary>
    public static Task<byte[]> ReadBytesAsync(string url, TimeSpan timeout, CancellationToken cancellationToken)
    {
        return ReadBytesAsync(url, null, timeout, 20 * 1024 * 1024, cancellationToken);
    }

    /// <summary>
    /// Returns null for a URL that is not http or https, a non-200 status, an empty body, or any
    /// exception, cancellation included.
    /// </summary>
    private static async Task<byte[]> ReadBytesAsync(string url, HttpMessageHandler handler, TimeSpan timeout,
        int maxBytes, CancellationToken cancellationToken)
    {
        if (!IsHttp(url))
            return null;
        try
        {
            using HttpClient client = CreateClient(handler, timeout);
            using HttpResponseMessage response = await client
                .GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken)
                .ConfigureAwait(false);
            if (response.StatusCode != HttpStatusCode.OK)
                return null;
            using Stream input = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
            using MemoryStream stream = new();
            byte[] buffer = new byte[81920];
            while (stream.Length < maxBytes)
            {
                int read = await input.ReadAsync(buffer.AsMemory(0, buffer.Length), cancellationToken)
                    .ConfigureAwait(false);
                if (read == 0)
                    break;
                // room is the number of bytes left under the cap. The int cast holds because each
                // write takes at most room bytes, so Length never passes maxBytes.
                int room = (int)(maxBytes - stream.Length);
                stream.Write(buffer, 0, Math.Min(read, room));
                if (read > room)
                    break;
            }
            return stream.Length == 0 ? null : stream.ToArray();
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns true when the part is ready to be verified and false for an unusable status. A known
    /// size (Bytes above 0) lets it drop an oversized part and skip the request for a part of
    /// exactly the right size. With Bytes at 0, both checks are skipped.
    /// </summary>
    private static async Task<bool> WritePartAsync(OnlineBackgroundAsset asset, string partPath,
        HttpMessageHandler handler, IProgress<OnlineBackgroundProgress> progress, CancellationToken cancellationToken)
    {
        long existing = 0;
        if (File.Exists(partPath))
            existing = new FileInfo(partPath).Length;
        if (existing > 0 && asset.Bytes > 0 && existing > asset.Bytes)
        {
            TryDelete(partPath);
            existing = 0;
        }
        if (existing > 0 && asset.Bytes > 0 && existing == asset.Bytes)
        {
            progress?.Report(new OnlineBackgroundProgress(existing, asset.Bytes));
            return true;
        }

        using HttpClient client = CreateClient(handler, TimeSpan.FromMinutes(30));
        using HttpRequestMessage request = new(HttpMethod.Get, asset.Url);
        // Example: a 3,000,000-byte part sends a range request from byte 3000000 onward. A 206
        // reply is appended, and progress starts at 3,000,000.
        if (existing > 0)
            request.Headers.Range = new RangeHeaderValue(existing, null);
        using HttpResponseMessage response = await client
            .SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
        // A 416 reply means nothing lies past the requested start. An existing part is then
        // treated as complete and left to the hash check.
        if (response.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
        {
            progress?.Report(new OnlineBackgroundProgress(existing, asset.Bytes));
            return existing > 0;
        }
        // Appending needs both a 206 reply and a range request. A 200 reply carries the whole
        // file, so existing resets to zero and FileMode.Create truncates the part.
        bool append = response.StatusCode == HttpStatusCode.PartialContent && existing > 0;
        if (response.StatusCode != HttpStatusCode.OK && !append)
            return false;
        if (!append && existing > 0)
            existing = 0;
        using Stream input = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        using FileStream output = new(partPath, append ? FileMode.Append : FileMode.Create,
            FileAccess.Write, FileShare.None, 81920, true);
        byte[] buffer = new byte[81920];
        long done = existing;
        // Progress is reported once before the first chunk and after every chunk, with asset.Bytes
        // passed through as the total.
        progress?.Report(new OnlineBackgroundProgress(done, asset.Bytes));
        while (true)
        {
            int read = await input.ReadAsync(buffer.AsMemory(0, buffer.Length), cancellationToken)
                .ConfigureAwait(false);
            if (read == 0)
                break;
            await output.WriteAsync(buffer.AsMemory(0, read), cancellationToken).ConfigureAwait(false);
            done += read;
            progress?.Report(new OnlineBackgroundProgress(done, asset.Bytes));
        }
        return true;
    }

    /// <summary>
    /// Without a checksum, existence and non-zero length are the whole test. With one, the file's
    /// SHA-256 decides.
    /// </summary>
    private static async Task<bool> AcceptDownloadAsync(string path, string expected,
        CancellationToken cancellationToken)
    {
        if (!File.Exists(path))
            return false;
        if (string.IsNullOrWhiteSpace(expected))
        {
            try
            {
                return new FileInfo(path).Length > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
        return await HashMatchesAsync(path, expected, cancellationToken).ConfigureAwait(false);
    }

    private static async Task<bool> HashMatchesAsync(string path, string expected,
        CancellationToken cancellationToken)
    {
        if (!File.Exists(path) || string.IsNullOrWhiteSpace(expected))
            return false;
        using FileStream stream = new(path, FileMode.Open, FileAccess.Read, FileShare.Read, 81920, true);
        // Hashes the whole file as a stream. The lowercase hex string goes to
        // OnlineBackgroundHasher.Matches, which decides how it compares with expected.
        byte[] hash = await SHA256.HashDataAsync(stream, cancellationToken).ConfigureAwait(false);
        string actual = Convert.ToHexString(hash).ToLowerInvariant();
        return OnlineBackgroundHasher.Matches(actual, expected);
    }

    private static bool SameEdition(OnlineBackgroundManifest cached, OnlineBackgroundManifest parsed)
    {
        return cached != null && cached.Version == parsed.Version && cached.Version > 0 &&
               cached.Generated.Length > 0 &&
               string.Equals(cached.Generated, parsed.Generated, StringComparison.Ordinal);
    }

    private static OnlineBackgroundSnapshot Snapshot(OnlineBackgroundManifest cached, bool offline)
    {
        // Offline is forced false without a cache, so a first run with no network gives an empty
        // catalog that is not flagged offline.
        return new OnlineBackgroundSnapshot
        {
            Version = cached?.Version ?? 0,
            Generated = cached?.Generated ?? string.Empty,
            Assets = cached?.Assets ?? Array.Empty<OnlineBackgroundAsset>(),
            Offline = offline && cached != null
        };
    }

    /// <summary>
    /// A manifest that cannot be read or parsed is treated as no cache.
    /// </summary>
    private static OnlineBackgroundManifest ReadCache(string path)
    {
        if (!File.Exists(path))
            return null;
        try
        {
            return OnlineBackgroundManifestParser.TryParse(File.ReadAllText(path));
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static string ThumbPath(string folder, string fileName)
    {
        string name = OnlineBackgroundFiles.SafeFileName(fileName);
        if (name.Length == 0 || string.IsNullOrWhiteSpace(folder))
            return string.Empty;
        // Example: folder cache and name a.mp4 give cache/thumbs/a.mp4.jpg.
        return Path.Combine(folder, "thumbs", name + ".jpg");
    }

    private static bool IsHttp(string url)
    {
        return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) &&
               (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp);
    }

    private static HttpClient CreateClient(HttpMessageHandler handler, TimeSpan timeout)
    {
        // The client disposes the handler only when it created it, so a handler passed in stays
        // usable for the caller. The default handler checks certificate revocation.
        HttpMessageHandler actual = handler ?? new HttpClientHandler { CheckCertificateRevocationList = true };
        HttpClient client = new(actual, disposeHandler: handler == null) { Timeout = timeout };
        client.DefaultRequestHeaders.UserAgent.ParseAdd("LorleVel");
        return client;
    }

    private static OnlineBackgroundDownloadResult Failed(OnlineBackgroundDownloadProblem problem)
    {
        return new OnlineBackgroundDownloadResult { Succeeded = false, Problem = problem };
    }

    /// <summary>
    /// Errors are ignored, and callers carry on whether or not the delete worked.
    /// </summary>
    private static void TryDelete(string path)
    {
        try
        {
            if (File.Exists(path))
                File.Delete(path);
        }
        catch (Exception)
        {
        }
    }
}
