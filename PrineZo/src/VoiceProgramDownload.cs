/*
 * Installs the voice program into the per-user download folder by fetching a pinned zip and voice
 * files, checking each against its embedded SHA-256, and only then moving the finished folder into
 * place. InstallAsync builds everything in a sibling ".incoming" staging folder and downloads the
 * zip into its own temp folder, so a run that fails partway does not touch an existing install.
 * DownloadCheckedAsync writes each download to a ".partial" file and calls RequireHash before
 * renaming it. ExtractProgram uses EntryPath to map zip entries below the staging folder. Failures
 * come back as a Probe with no executable and a log message rather than as an exception.
 */
#nullable enable
using System.IO.Compression;
using System.Net.Http;

namespace PrineZo;

/// <summary>Downloads and installs the optional voice program.</summary>
public static class VoiceProgramDownload
{
    /// <summary>
    /// One client is shared by every download; CreateClient gives it a ten-minute timeout per
    /// request and sets its user agent.
    /// </summary>
    private static readonly HttpClient Http = CreateClient();

    /// <summary>
    /// On success this returns the Probe of the new destination folder. On any failure,
    /// cancellation included, it returns a Probe with a null executable, the executable name as the
    /// missing file, and the exception text appended to its log message.
    /// </summary>
    public static async Task<VoiceProgramLocation.Probe> InstallAsync(CancellationToken cancellationToken = default)
    {
        string destination = VoiceProgramLocation.UserDownloadFolder();
        string incoming = destination + ".incoming";
        // A fresh GUID in "N" format (32 hex digits, no dashes) gives each call its own temp
        // folder for the zip.
        string tempRoot = Path.Combine(Path.GetTempPath(), "lorlevel-piper-" + Guid.NewGuid().ToString("N"));
        try
        {
            // The pin is loaded inside the try, so a missing or invalid embedded pin is reported
            // through the failure Probe instead of escaping to the caller.
            VoiceProgramPin pin = VoiceProgramPin.LoadEmbedded();
            Directory.CreateDirectory(tempRoot);
            // A staging folder left behind by an earlier interrupted run is cleared, so extraction
            // starts from an empty folder.
            if (Directory.Exists(incoming))
            {
                Directory.Delete(incoming, true);
            }
            string zipPath = Path.Combine(tempRoot, "piper.zip");
            await DownloadCheckedAsync(pin.PiperZipUrl, zipPath, pin.PiperZipSha256, cancellationToken).ConfigureAwait(false);
            // ExtractProgram throws if the executable is not in the zip, which stops the install
            // before any voice file is fetched.
            ExtractProgram(zipPath, incoming);
            // Voice files go under voices/<VoiceKey> inside the staging folder, so they move
            // together with it in the final rename.
            string voiceDir = Path.Combine(incoming, "voices", pin.VoiceKey);
            Directory.CreateDirectory(voiceDir);
            // Trailing slashes are trimmed so that base and name are joined by exactly one slash,
            // as base + "/" + name + "?download=true".
            string voiceBase = pin.VoiceBaseUrl.TrimEnd('/');
            foreach (VoiceProgramPinFile voiceFile in pin.VoiceFiles)
            {
                string target = Path.Combine(voiceDir, voiceFile.Name);
                await DownloadCheckedAsync(voiceBase + "/" + voiceFile.Name + "?download=true", target, voiceFile.Sha256, cancellationToken).ConfigureAwait(false);
            }
            // The staged folder must pass the same completeness check that ProbeFolders uses
            // before it may replace the current install.
            string? missing = VoiceProgramLocation.FirstMissingEntry(incoming);
            if (missing != null)
            {
                throw new InvalidDataException("Voice support is incomplete. Missing file " + missing + ".");
            }
            // The old install is deleted only after the new one is complete, because
            // Directory.Move fails when the destination already exists.
            if (Directory.Exists(destination))
            {
                Directory.Delete(destination, true);
            }
            Directory.Move(incoming, destination);
            // Probing only the new folder confirms the executable and hands its path back to the
            // caller.
            return VoiceProgramLocation.ProbeFolders(new[] { destination });
        }
        catch (Exception ex)
        {
            // Errors during cleanup are swallowed so that the returned message still describes the
            // original failure.
            try
            {
                if (Directory.Exists(incoming))
                {
                    Directory.Delete(incoming, true);
                }
            }
            catch (Exception)
            {
            }
            return new VoiceProgramLocation.Probe(null, VoiceProgramLocation.FileName, "Voice support: the voice program download did not finish. " + ex.Message);
        }
        finally
        {
            // The temp folder holding the zip is removed after both success and failure.
            try
            {
                if (Directory.Exists(tempRoot))
                {
                    Directory.Delete(tempRoot, true);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// The file's hash is compared with the expected value through UpdateHash.Matches. On a
    /// mismatch the file is deleted, with delete errors ignored, and an InvalidDataException naming
    /// both hashes is thrown.
    /// </summary>
    public static void RequireHash(string path, string expectedSha256)
    {
        string actual = UpdateHash.FileSha256(path);
        if (UpdateHash.Matches(expectedSha256, actual))
        {
            return;
        }
        try
        {
            File.Delete(path);
        }
        catch (Exception)
        {
        }
        throw new InvalidDataException("Downloaded file SHA-256 is " + actual + ", not " + expectedSha256 + ". The file was not used.");
    }

    /// <summary>
    /// Every entry is extracted beneath destination, overwriting existing files, and any entry that
    /// EntryPath rejects aborts the whole extraction. At the end, the executable must both have
    /// appeared as a top-level entry and exist on disk.
    /// </summary>
    public static void ExtractProgram(string zipPath, string destination)
    {
        Directory.CreateDirectory(destination);
        using ZipArchive archive = ZipFile.OpenRead(zipPath);
        bool sawProgram = false;
        foreach (ZipArchiveEntry entry in archive.Entries)
        {
            string? relative = EntryPath(entry.FullName);
            if (relative == null)
            {
                throw new InvalidDataException("The voice program zip contains an unsafe path.");
            }
            // An empty relative path stands for the archive's top program folder itself, or for an
            // entry with no name, and is skipped.
            if (relative.Length == 0)
            {
                continue;
            }
            // Only a top-level entry, after the leading folder is stripped, counts as the program;
            // a nested copy such as sub/<FileName> does not set the flag.
            if (relative.Equals(VoiceProgramLocation.FileName, StringComparison.OrdinalIgnoreCase))
            {
                sawProgram = true;
            }
            string output = Path.Combine(destination, relative.Replace('/', Path.DirectorySeparatorChar));
            // An entry name that ends in a separator is a directory, so it is created and no file
            // is written.
            if (entry.FullName.EndsWith("/", StringComparison.Ordinal) || entry.FullName.EndsWith("\\", StringComparison.Ordinal))
            {
                Directory.CreateDirectory(output);
                continue;
            }
            // Parent folders are created first because a zip can list files before their directory
            // entries, or without any directory entries at all.
            string? parent = Path.GetDirectoryName(output);
            if (!string.IsNullOrEmpty(parent))
            {
                Directory.CreateDirectory(parent);
            }
            entry.ExtractToFile(output, true);
        }
        if (!sawProgram || !File.Exists(Path.Combine(destination, VoiceProgramLocation.FileName)))
        {
            throw new InvalidDataException(VoiceProgramLocation.FileName + " was not found in the voice program zip.");
        }
    }

    /// <summary>
    /// Normalises an entry name into a forward-slash path relative to the program folder. For
    /// example, FolderName + "/espeak-ng-data/x" becomes "espeak-ng-data/x", while FolderName or
    /// FolderName + "/" alone becomes empty. It returns null when any segment is ".", ".." or
    /// rooted.
    /// </summary>
    private static string? EntryPath(string fullName)
    {
        if (string.IsNullOrEmpty(fullName))
        {
            return string.Empty;
        }
        // Backslashes become forward slashes and leading slashes are dropped, so "\dir\x" and
        // "/dir/x" are handled like "dir/x".
        string path = fullName.Replace('\\', '/').TrimStart('/');
        const string Folder = VoiceProgramLocation.FolderName + "/";
        if (path.StartsWith(Folder, StringComparison.OrdinalIgnoreCase))
        {
            path = path.Substring(Folder.Length);
        }
        else if (path.Equals(VoiceProgramLocation.FolderName, StringComparison.OrdinalIgnoreCase))
        {
            return string.Empty;
        }
        // Each segment is tested on its own, so "a/../b" is rejected. On Windows a segment such as
        // "C:" also counts as rooted.
        if (path.Split('/').Any(part => part == ".." || part == "." || Path.IsPathRooted(part)))
        {
            return null;
        }
        return path;
    }

    /// <summary>
    /// Creates the target's folder, streams the body to path + ".partial", and renames that file to
    /// path only after RequireHash passes, so path only receives a file whose hash matched.
    /// </summary>
    private static async Task DownloadCheckedAsync(string url, string path, string expectedSha256, CancellationToken cancellationToken)
    {
        string? parent = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(parent))
        {
            Directory.CreateDirectory(parent);
        }
        string partial = path + ".partial";
        if (File.Exists(partial))
        {
            File.Delete(partial);
        }
        using HttpResponseMessage response = await Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
        // ResponseHeadersRead lets the body be streamed instead of buffered in memory. A
        // non-success status throws here, before any file is created.
        response.EnsureSuccessStatusCode();
        // The streams are disposed at the end of this inner block, so the partial file is closed
        // before it is hashed and moved.
        using (Stream input = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false))
        using (FileStream output = File.Create(partial))
        {
            await input.CopyToAsync(output, cancellationToken).ConfigureAwait(false);
        }
        RequireHash(partial, expectedSha256);
        // File.Move without overwrite fails on an existing target, so an earlier copy is deleted
        // first.
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        File.Move(partial, path);
    }

    private static HttpClient CreateClient()
    {
        HttpClient client = new HttpClient();
        client.Timeout = TimeSpan.FromMinutes(10);
        client.DefaultRequestHeaders.UserAgent.ParseAdd("LorleVel");
        return client;
    }
}
