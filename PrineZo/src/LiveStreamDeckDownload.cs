/*
 * Downloads recent deck and video attachments from an IMAP inbox into local folders and reports
 * the result as an outcome value instead of throwing. DownloadAsync connects over TLS, opens the
 * inbox read-only, searches the last fourteen days by subject, fetches only summaries, filters
 * them and orders them newest first, then downloads each message whole. Video attachments go to
 * the worship video inbox folder; deck attachments go to the folder FolderFor reads from user
 * settings for the area found from subject and file name. SaveFile writes only when
 * LiveStreamDeckMail.ShouldReplace allows it and stamps the file with the send time. Files locked
 * on this PC are detected by IsLocalFileInUse, skipped, and listed in the Completed outcome's
 * detail.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit.Security;
using MimeKit;

namespace PrineZo;

/// <summary>Outcome of a mailbox download, so the caller never guesses why files are missing.</summary>
/// <param name="Kind">What happened.</param>
/// <param name="Detail">Readable detail for the log; empty on success.</param>
/// <remarks>Files left open locally are not a problem, so they are not an outcome. They are reported in the detail of a completed download.</remarks>
public readonly record struct LiveStreamDeckDownloadOutcome(LiveStreamDeckDownloadKind Kind, string Detail);

/// <summary>
/// Where a save came from.
/// </summary>
/// <param name="Area">The area the file belongs to.</param>
/// <param name="FileName">File name without the folder.</param>
/// <param name="Sent">When the email was sent.</param>
public readonly record struct LiveStreamDeckSave(LiveStreamDeckArea Area, string FileName, DateTimeOffset Sent);

public static class LiveStreamDeckDownload
{
    public static async Task<LiveStreamDeckDownloadOutcome> DownloadAsync(
        string host,
        int port,
        string emailAddress,
        string password,
        TimeSpan timeout,
        Action<string> progress,
        CancellationToken cancellationToken,
        LiveStreamMailboxRole role = LiveStreamMailboxRole.Forms)
    {
        using CancellationTokenSource timeoutCts = new(timeout);
        using CancellationTokenSource linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCts.Token);
        var token = linked.Token;

        using var client = new ImapClient();
        client.Timeout = (int)timeout.TotalMilliseconds;

        try
        {
            progress?.Invoke("Connecting to email...");
            // SslOnConnect starts TLS at connect time, so the port must be one that expects TLS
            // immediately, such as 993.
            await client.ConnectAsync(host, port, SecureSocketOptions.SslOnConnect, token);

            progress?.Invoke("Authenticating...");
            await client.AuthenticateAsync(emailAddress, password, token);

            progress?.Invoke("Accessing inbox...");
            var inbox = client.Inbox;
            // The church mailbox is only ever read, never changed.
            if (role == LiveStreamMailboxRole.Church)
            {
                progress?.Invoke("Opening the church mailbox read-only...");
                await inbox.OpenAsync(ChurchMailboxAccess.Examine, token);
            }
            else
            {
                await inbox.OpenAsync(FolderAccess.ReadOnly, token);
            }

            progress?.Invoke("Downloading recent emails...");

            DateTime now = DateTime.UtcNow;
            DateTime since = now.AddDays(-14);

            // A message must be sent within the window and mention PowerPoint, PDF or Sermon
            // Notes; the church role adds a second required group, which a subject containing
            // "Sermon Notes" also satisfies through "Sermon".
            var subjectTerms = SearchQuery.SubjectContains("PowerPoint")
                .Or(SearchQuery.SubjectContains("PDF"))
                .Or(SearchQuery.SubjectContains("Sermon Notes"));
            SearchQuery baseQuery = SearchQuery.SentSince(since)
                .And(subjectTerms);

            if (role == LiveStreamMailboxRole.Church)
            {
                var churchTerms = SearchQuery.SubjectContains("Sermon")
                    .Or(SearchQuery.SubjectContains("Prayer"))
                    .Or(SearchQuery.SubjectContains("Announcement"));
                baseQuery = baseQuery.And(churchTerms);
            }

            var uids = await inbox.SearchAsync(baseQuery, token);

            progress?.Invoke("Sorting emails by date...");
            // With no matches the fetch is skipped; only envelope, UID and internal date are
            // fetched here, and message bodies are downloaded one at a time later.
            var messages = uids.Count == 0
                ? new List<IMessageSummary>()
                : (await inbox.FetchAsync(uids, MessageSummaryItems.Envelope | MessageSummaryItems.UniqueId | MessageSummaryItems.InternalDate, token)).ToList();

            var orderedMessages = messages
                .Select(m => (
                    m.UniqueId,
                    Received: m.Envelope?.Date ?? m.InternalDate ?? DateTimeOffset.MinValue,
                    Subject: m.Envelope?.Subject ?? string.Empty))
                .Where(m => role == LiveStreamMailboxRole.Church
                    ? ChurchMailboxAccess.IsLorleVelMail(m.Subject)
                    : LiveStreamDeckMail.SubjectIsDeckMail(m.Subject)
                        && LiveStreamDeckMail.AreaFromSubject(m.Subject) != LiveStreamDeckArea.None)
                .OrderByDescending(m => m.Received)
                .ToList();

            // Which files were not saved because this PC has them open.
            var leftOpen = new List<string>();

            foreach (var (uid, received, listedSubject) in orderedMessages)
            {
                var message = role == LiveStreamMailboxRole.Church
                    ? await PeekChurchMessageAsync(inbox, uid, token)
                    : await inbox.GetMessageAsync(uid, token);

                string subject = message.Subject ?? listedSubject;
                progress?.Invoke($"Processing email: {subject}");

                DateTimeOffset msgDate = message.Date;
                // A message date before 2000 is treated as missing and the listed date is used; if
                // that is also before 2000, the current time is used.
                DateTimeOffset sent = msgDate.Year >= 2000 ? message.Date : received;
                if (sent.Year < 2000) sent = DateTimeOffset.UtcNow;

                foreach (var attachment in message.Attachments)
                {
                    // An attachment without a deck extension is saved only when it is a video file.
                    if (attachment is not MimePart filePart)
                        continue;

                    var fileExtension = LiveStreamDeckMail.DeckExtension(filePart.FileName);

                    if (fileExtension is null)
                    {
                        if (WorshipVideoRules.IsVideoFile(filePart.FileName))
                        {
                            // GetFileName drops any folder part of the attachment name, and an
                            // attachment with no usable name is not saved.
                            string videoName = Path.GetFileName(filePart.FileName ?? string.Empty);
                            if (videoName.Length > 0)
                            {
                                string videoPath = Path.Combine(WorshipVideoFiles.InboxFolder(), videoName);
                                try
                                {
                                    // The save runs on the thread pool; the token only keeps it
                                    // from starting, not from finishing once begun.
                                    await Task.Run(() => SaveFile(videoPath, filePart, sent), token);
                                }
                                catch (Exception ex) when (IsLocalFileInUse(ex))
                                {
                                    leftOpen.Add(videoPath);
                                    SimpleFileLogger.LogWarning("The video file is open on this PC, so it was left as it is: " + videoPath + " " + ex.Message);
                                }
                            }
                        }

                        continue;
                    }

                    string fileName = Path.GetFileName(filePart.FileName ?? string.Empty);
                    if (string.IsNullOrEmpty(fileName))
                        continue;

                    var area = LiveStreamDeckMail.AreaForAttachment(subject, fileName);
                    string? folder = FolderFor(area);
                    string? statusKey = LiveStreamDeckMail.StatusKey(area);

                    // Attachments whose area has no configured folder or no status key are skipped
                    // without a message.
                    if (folder is null || statusKey is null)
                        continue;

                    progress?.Invoke(Strings.Get(statusKey));
                    string filePath = Path.Combine(folder, fileName);
                    try
                    {
                        await Task.Run(() => SaveFile(filePath, filePart, sent), token);
                    }
                    catch (Exception ex) when (IsLocalFileInUse(ex))
                    {
                        leftOpen.Add(filePath);
                        SimpleFileLogger.LogWarning("The deck file is open on this PC, so it was left as it is: " + filePath + " " + ex.Message);
                    }
                }
            }

            // Disconnect is reached only on success; on every failure path the using declaration
            // disposes the client instead.
            await client.DisconnectAsync(true, token);
            // Completed is returned even when some files were left open; the detail is empty
            // unless something was.
            return new LiveStreamDeckDownloadOutcome(
                LiveStreamDeckDownloadKind.Completed,
                LocalFilesInUseText(leftOpen));
        }
        catch (AuthenticationException ex)
        {
            SimpleFileLogger.LogWarning($"Live Stream mailbox {emailAddress} refused the sign-in. {ex.Message}");
            return new LiveStreamDeckDownloadOutcome(LiveStreamDeckDownloadKind.SignInFailed, ex.Message);
        }
        catch (Exception ex) when (ex is OperationCanceledException || ex is TimeoutException)
        {
            // Cancellation that the caller did not ask for came from the timeout source or the
            // client's own timeout, so it is reported as Failed with the standard timeout message
            // rather than as Canceled.
            if (cancellationToken.IsCancellationRequested)
                return new LiveStreamDeckDownloadOutcome(LiveStreamDeckDownloadKind.Canceled, string.Empty);

            string timeoutMessage = new TimeoutException().Message;
            SimpleFileLogger.WriteWarning("Live Stream mailbox download timed out.", ex);
            return new LiveStreamDeckDownloadOutcome(LiveStreamDeckDownloadKind.Failed, timeoutMessage);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.WriteWarning("Live Stream mailbox download failed.", ex);
            return new LiveStreamDeckDownloadOutcome(LiveStreamDeckDownloadKind.Failed, ex.Message);
        }
    }

    private static async Task<MimeMessage> PeekChurchMessageAsync(IMailFolder inbox, UniqueId uid, CancellationToken token)
        => await inbox.GetMessageAsync(uid, token);

    /// <summary>
    /// Returns null when the settings cannot be read, are null, or the area has no matching or
    /// non-blank path; DownloadAsync skips such attachments.
    /// </summary>
    public static string? FolderFor(LiveStreamDeckArea area)
    {
        FormApplicationSettings.SettingsData settings;
        try
        {
            settings = FormApplicationSettings.Instance.UserSettings;
        }
        catch (Exception)
        {
            return null;
        }

        if (settings is null)
        {
            return null;
        }

        var folder = area switch
        {
            LiveStreamDeckArea.Announcements => settings.PathToAnnouncementsPowerPoints,
            LiveStreamDeckArea.PrayerRequests => settings.PathToPrayerRequestsPowerPoints,
            LiveStreamDeckArea.Sermon => settings.PathToSermonPowerPoints,
            LiveStreamDeckArea.SermonNotes => settings.PathToSermonNotes,
            _ => null
        };

        // Without a folder there is nowhere to put the decks, so nothing is refreshed.
        return string.IsNullOrWhiteSpace(folder) ? null : folder;
    }

    private static void SaveFile(string filePath, MimePart part, DateTimeOffset emailSent)
    {
        bool exists = File.Exists(filePath);
        // A missing file is given MinValue as its time so ShouldReplace can compare it with the
        // email's send time.
        DateTimeOffset localModified = exists
            ? new DateTimeOffset(File.GetLastWriteTimeUtc(filePath), TimeSpan.Zero)
            : DateTimeOffset.MinValue;

        if (!LiveStreamDeckMail.ShouldReplace(emailSent, localModified, exists))
            return;

        string? directory = Path.GetDirectoryName(filePath);
        if (!string.IsNullOrEmpty(directory))
            Directory.CreateDirectory(directory);

        // File.Create truncates an existing file, and DecodeTo undoes the transfer encoding so the
        // raw file bytes are written.
        using (var stream = File.Create(filePath))
            part.Content.DecodeTo(stream);

        // Stamp the file with the sender's time, so the next email can be compared fairly.
        File.SetLastWriteTimeUtc(filePath, emailSent.UtcDateTime);
    }

    // -------------------------------------------------------------
    // A file that is open in PowerPoint cannot be replaced,
    // and that is not a reason to stop the rest of the download.
    // -------------------------------------------------------------

    /// <summary>True when the failure is the file being held open by another program.</summary>
    /// <remarks>Ordinary errors, and cancellation, are deliberately not this.</remarks>
    public static bool IsLocalFileInUse(Exception ex)
    {
        // The whole inner-exception chain is checked, so a wrapped sharing violation is still
        // found. The low 16 bits of an HResult hold the Win32 code, e.g. 0x80070020 gives 32.
        for (var current = ex; current is not null; current = current.InnerException)
        {
            // Win32 sharing violation, lock violation, and user-mapped file codes.
            int win32 = current.HResult & 0xFFFF;
            if (win32 == 32 || win32 == 33 || win32 == 1224)
                return true;
        }

        return false;
    }

    public static string LocalFilesInUseText(IReadOnlyList<string> paths)
    {
        // No locked paths gives an empty detail; otherwise the paths, joined with "; ", fill the
        // first placeholder of the localized Worship_FileInUse text.
        if (paths is null || paths.Count == 0)
            return string.Empty;

        return string.Format(
            CultureInfo.CurrentCulture,
            Strings.Get("Worship_FileInUse"),
            string.Join("; ", paths));
    }
}
