using System.Globalization;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// A mail that could not be handed to mail service.
///
/// Every part the sender needed is kept here, with the attachments, so the message can
/// be sent again later without the producer typing anything a second time.
/// </summary>
public sealed class QueuedMail
{
    public string Subject { get; set; } = string.Empty;
    public List<string> Recipients { get; set; } = new List<string>();
    public string Body { get; set; } = string.Empty;
    public bool IsHtml { get; set; }
    public string? TextBody { get; set; }
    public string? ReplyToEmail { get; set; }
    public string? ReplyToName { get; set; }
    public List<string> CopyTo { get; set; } = new List<string>();
    public List<string> Tags { get; set; } = new List<string>();
    public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();
    public List<BrevoAttachment> Attachments { get; set; } = new List<BrevoAttachment>();
}

/// <summary>
/// Holds mail that could not be sent and sends it again when the internet returns.
///
/// Mail should reach the church's people even when the producer's connection drops
/// in the middle of the service, so nothing is lost: each message waits in its own
/// folder until it has gone, then the folder is removed.
/// </summary>
public static class MailOutbox
{
    /// <summary>
    /// Gate guards the folder override and the timer. _flushing is a separate Interlocked flag, so
    /// a flush never holds the lock.
    /// </summary>
    private static readonly object Gate = new();
    private static readonly JsonSerializerOptions Json = new() { WriteIndented = false };
    private static string? _folder;
    private static System.Threading.Timer? _timer;
    private static int _flushing;

    /// <summary>
    /// Where a test sends a message instead of the real sender, so tests can run on a
    /// machine with no internet. Null in the product: the real sender is used.
    /// </summary>
    public static Func<QueuedMail, Task<BrevoSendResult>>? DeliverOverride { get; set; }

    /// <summary>
    /// False when something else sends waiting mail, so two places are not trying to
    /// pull the same message. Tests hold this off and call FlushAsync themselves.
    /// </summary>
    public static bool AutomaticFlush { get; set; } = true;

    public static void UseFolder(string? folder)
    {
        // A blank folder clears the override, which brings back the default per-user folder.
        lock (Gate) _folder = string.IsNullOrWhiteSpace(folder) ? null : folder;
    }

    public static string Folder
    {
        get
        {
            lock (Gate)
            {
                if (!string.IsNullOrWhiteSpace(_folder)) return _folder!;
            }
            // This is built outside the lock; it depends only on the user directory.
            return Path.Combine(PrineZoDataFolder.UserDirectory, "mail-outbox");
        }
    }

    public static int PendingCount()
    {
        try
        {
            // Each waiting message is one folder, so the count is the number of subfolders. Any
            // error counts as empty.
            return Directory.Exists(Folder) ? Directory.GetDirectories(Folder).Length : 0;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    /// Keeps a message for sending again later. Returns false when it could not be kept,
    /// in which case the caller reports the failure exactly as before.
    /// </summary>
    public static bool TryEnqueue(QueuedMail mail)
    {
        // A message with no recipients is refused and never written, because Read would discard it
        // anyway.
        if (mail is null || mail.Recipients is null || mail.Recipients.Count == 0)
            return false;
        try
        {
            // The GUID without dashes gives each message its own folder and keeps two calls from
            // colliding.
            string id = Guid.NewGuid().ToString("N");
            string dir = Path.Combine(Folder, id);
            Directory.CreateDirectory(dir);

            List<StoredFile> files = new();
            int n = 0;
            foreach (BrevoAttachment attachment in mail.Attachments ?? new List<BrevoAttachment>())
            {
                // Empty attachments are left out, so a message may be resent with fewer
                // attachments than it was given.
                if (attachment.Bytes is null || attachment.Bytes.Length == 0) continue;
                // The index prefix keeps two attachments with the same name from overwriting each
                // other, for example "file-0-a.pdf" and "file-1-a.pdf".
                string fileName = "file-" + n.ToString(CultureInfo.InvariantCulture) + "-" + SafeName(attachment.Name);
                File.WriteAllBytes(Path.Combine(dir, fileName), attachment.Bytes);
                files.Add(new StoredFile { Name = attachment.Name, File = fileName });
                n++;
            }

            StoredMail stored = new()
            {
                Subject = mail.Subject ?? string.Empty,
                Recipients = mail.Recipients,
                Body = mail.Body ?? string.Empty,
                IsHtml = mail.IsHtml,
                TextBody = mail.TextBody,
                ReplyToEmail = mail.ReplyToEmail ?? string.Empty,
                ReplyToName = mail.ReplyToName ?? string.Empty,
                CopyTo = mail.CopyTo ?? new List<string>(),
                Tags = mail.Tags ?? new List<string>(),
                Headers = mail.Headers ?? new Dictionary<string, string>(),
                Files = files
            };
            // message.json is written last, so a folder without it is a partial write; Read
            // returns null for it and the flush deletes it.
            File.WriteAllText(Path.Combine(dir, "message.json"), JsonSerializer.Serialize(stored, Json));

            // Once a message is waiting, keep looking for a better moment to send it. The
            // internet check is the cheap part, so doing it again later costs nothing.
            if (AutomaticFlush)
                Start();
            return true;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogInfo("The outbox could not store a message. " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Keeps trying the waiting mail while the application is running. This is only a
    /// background order of effort: nothing here ever shows a message to anyone.
    /// </summary>
    public static void Start()
    {
        lock (Gate)
        {
            // Only one timer is ever made; later calls do nothing.
            if (_timer != null || !AutomaticFlush) return;
            // The first try comes after 20 seconds, then every 30 seconds. The returned task is
            // discarded, so errors inside the flush surface nowhere.
            _timer = new System.Threading.Timer(_ => _ = FlushAsync(), null,
                TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(30));
        }
    }

    /// <summary>
    /// Sends what is waiting, oldest first, and stops at once when the internet is not
    /// there. A message the mail service refuses is removed: holding it forever would be
    /// worse than reporting it did not reach anyone, which the screen already says.
    /// </summary>
    public static async Task FlushAsync()
    {
        // Only one flush at a time: the timer, the start up check, and the moment a
        // message is added could otherwise race each other and send the same message twice.
        if (Interlocked.CompareExchange(ref _flushing, 1, 0) != 0)
            return;
        try
        {
            // Without a folder or an internet connection the flush returns at once; nothing is
            // read or deleted.
            if (!Directory.Exists(Folder)) return;
            if (!InternetReachability.LooksOnline()) return;

            // Folder names are GUIDs, so this ordinal order is stable but is not the order the
            // messages were added.
            foreach (string dir in Directory.GetDirectories(Folder).OrderBy(path => path, StringComparer.Ordinal))
            {
                // Check again for every message, so losing the internet part way through
                // leaves the rest waiting instead of trying them all one by one.
                if (!InternetReachability.LooksOnline()) break;

                QueuedMail? mail = Read(dir);
                if (mail is null)
                {
                    // An unreadable message is deleted so it does not block the queue forever.
                    TryDelete(dir);
                    continue;
                }

                BrevoSendResult result;
                try
                {
                    result = await Deliver(mail).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogInfo("A waiting message was not sent. " + ex.Message);
                    // A network exception keeps this message and the rest and marks the connection
                    // as offline. Any other exception drops this message.
                    if (InternetReachability.IsNetworkFailure(ex))
                    {
                        InternetReachability.Remember(false);
                        break;
                    }
                    TryDelete(dir);
                    continue;
                }

                if (result.Accepted)
                {
                    // A success is recorded as "online", so other checks can use it.
                    InternetReachability.Remember(true);
                    TryDelete(dir);
                }
                else if (ShouldKeep(result))
                {
                    // Mail service could not be reached this time. Try again later.
                    InternetReachability.Remember(false);
                    break;
                }
                else
                {
                    // mail service answered and said no. Waiting longer will not change that.
                    SimpleFileLogger.LogInfo("A waiting message was not accepted. " + (result.Detail ?? string.Empty));
                    TryDelete(dir);
                }
            }
        }
        finally
        {
            Interlocked.Exchange(ref _flushing, 0);
        }
    }

    /// <summary>
    /// Whether a result means mail service could not be reached right now, so the message
    /// should wait rather than be dropped. mail service answering and refusing the message
    /// is not among these: sending it again a minute later will not change the answer.
    /// </summary>
    public static bool ShouldKeep(BrevoSendResult? result)
    {
        // A null result or an accepted result is never kept.
        if (result is null || result.Accepted) return false;
        if (result.Queued || result.NetworkFailure) return true;
        // No API key yet. A later try may have one.
        string detail = result.Detail ?? string.Empty;
        // This text match is ordinal and case-sensitive, so a change to the sender's wording would
        // make such messages be dropped.
        return detail.Contains("No Brevo API key", StringComparison.Ordinal);
    }

    private static async Task<BrevoSendResult> Deliver(QueuedMail mail)
    {
        // The override is read once, so a test clearing it mid-send cannot lead to a null call.
        Func<QueuedMail, Task<BrevoSendResult>>? test = DeliverOverride;
        if (test != null)
            return await test(mail).ConfigureAwait(false);

        return await BrevoEmail.Instance.SendAsync(
            mail.Subject, mail.Recipients, mail.Body, mail.IsHtml, mail.Attachments,
            mail.ReplyToEmail, mail.ReplyToName, mail.CopyTo, mail.Tags, mail.Headers,
            false, mail.TextBody).ConfigureAwait(false);
    }

    /// <summary>Reads one waiting message back into the same form as it was given.</summary>
    private static QueuedMail? Read(string dir)
    {
        try
        {
            string path = Path.Combine(dir, "message.json");
            if (!File.Exists(path)) return null;
            StoredMail? stored = JsonSerializer.Deserialize<StoredMail>(File.ReadAllText(path), Json);
            // A file without recipients is treated as unreadable, which makes the flush delete the
            // folder.
            if (stored is null || stored.Recipients is null || stored.Recipients.Count == 0) return null;

            List<BrevoAttachment> attachments = new();
            foreach (StoredFile file in stored.Files ?? new List<StoredFile>())
            {
                string full = Path.Combine(dir, file.File ?? string.Empty);
                // A missing attachment file is skipped silently; the message is still sent without
                // it.
                if (!File.Exists(full)) continue;
                attachments.Add(new BrevoAttachment(file.Name, File.ReadAllBytes(full)));
            }

            return new QueuedMail
            {
                Subject = stored.Subject ?? string.Empty,
                Recipients = stored.Recipients,
                Body = stored.Body ?? string.Empty,
                IsHtml = stored.IsHtml,
                TextBody = stored.TextBody,
                ReplyToEmail = stored.ReplyToEmail,
                ReplyToName = stored.ReplyToName,
                CopyTo = stored.CopyTo ?? new List<string>(),
                Tags = stored.Tags ?? new List<string>(),
                Headers = stored.Headers ?? new Dictionary<string, string>(),
                Attachments = attachments
            };
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogInfo("A waiting message could not be read. " + ex.Message);
            return null;
        }
    }

    private static string SafeName(string? name)
    {
        // GetFileName removes any directory part, so a name such as "..\x" cannot write outside
        // the message folder.
        string n = string.IsNullOrWhiteSpace(name) ? "attachment" : Path.GetFileName(name)!;
        foreach (char ch in Path.GetInvalidFileNameChars())
            n = n.Replace(ch, '-');
        // A name reduced to nothing falls back to "attachment", so the stored file name never ends
        // in a bare dash.
        return n.Length == 0 ? "attachment" : n;
    }

    private sealed class StoredMail
    {
        public string? Subject { get; set; }
        public List<string>? Recipients { get; set; }
        public string? Body { get; set; }
        public bool IsHtml { get; set; }
        public string? TextBody { get; set; }
        public string? ReplyToEmail { get; set; }
        public string? ReplyToName { get; set; }
        public List<string>? CopyTo { get; set; }
        public List<string>? Tags { get; set; }
        public Dictionary<string, string>? Headers { get; set; }
        public List<StoredFile>? Files { get; set; }
    }

    private sealed class StoredFile
    {
        public string? Name { get; set; }
        public string? File { get; set; }
    }

    private static void TryDelete(string dir)
    {
        try
        {
            // A folder that is already gone is not an error; the flush may find a message that was
            // removed meanwhile.
            if (Directory.Exists(dir))
                Directory.Delete(dir, recursive: true);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogInfo("A waiting message could not be removed. " + ex.Message);
        }
    }
}
