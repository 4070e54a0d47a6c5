/*
 * Keeps a church forms mailbox under watch over IMAP. A background loop connects, opens the inbox,
 * handles tagged notification mail, then IDLEs until the message count changes, disconnects and
 * starts over. Start launches the loop and StopAsync cancels and awaits it through one shared
 * token source. Each notification not seen before raises NewEmailReceived, other form mail is
 * routed by subject kind to intake queues, and every connect attempt reports its state through
 * ConnectionChanged. A single failure counter is shared by all paths and lengthens the wait before
 * the next attempt.
 */
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MimeKit;
using PrineZo;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EmailListener
{
    public class EmailIdleListener : IDisposable
    {
        /// <summary>
        /// Passed as the useSsl argument of ConnectAsync, so TLS is used from the start of the
        /// connection.
        /// </summary>
        private const bool UseSsl = true;
        /// <summary>
        /// Created by each Start; its token reaches every await in the loop, and StopAsync cancels
        /// and then disposes it.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// StopAsync awaits this so the loop's finally block, which disconnects, has run before the
        /// token source is disposed.
        /// </summary>
        private Task _idleTask;
        private bool _isRunning;

        /// <summary>
        /// Re-evaluated on every access, and the loop reads it once per pass, so each reconnect
        /// picks up whatever mailbox the call returns at that moment.
        /// </summary>
        private static FormsMailboxLogin Mailbox => FormsMailboxLogin.ForActiveChurch();

        private const bool ProcessAllUnread = false;

        /// <summary>
        /// Consecutive failed attempts: raised by the not-ready path and both catch blocks, reset
        /// to 0 after a successful login, and passed to FormsMailboxRetry.DelayMs to size the wait.
        /// </summary>
        private int _connectFailures;

        public event EventHandler<EmailReceivedEventArgs> NewEmailReceived;
        public event EventHandler<MailboxConnectionEventArgs> ConnectionChanged;

        public bool IsRunning => _isRunning;

        /// <summary>
        /// Begins monitoring. Safe to call if already running.
        /// </summary>
        public void Start()
        {
            if (_isRunning)
                return;

            _cts = new CancellationTokenSource();
            // The token is captured now, so the loop keeps this run's token even after StopAsync
            // sets _cts to null.
            _idleTask = Task.Run(() => IdleLoopAsync(_cts.Token));
            _isRunning = true;
        }

        /// <summary>
        /// Stops monitoring and closes the IMAP connection.
        /// </summary>
        public async System.Threading.Tasks.Task StopAsync()
        {
            if (!_isRunning)
                return;

            // Cancelling ends any pending Task.Delay, IdleAsync or IMAP call with
            // OperationCanceledException, which the loop turns into a break.
            _cts?.Cancel();
            if (_idleTask != null)
            {
                // A cancel raised inside a catch block's retry delay escapes the loop rather than
                // being caught by it, and lands here as the expected case.
                try { await _idleTask.ConfigureAwait(false); }
                catch (OperationCanceledException) { /* Expected on cancel. */ }
                catch (Exception)
                {
                    PrineZoMain.Instance.PromptForResponse("Email Listener", "The email listener could not be stopped cleanly.", "Continue");
                }
            }

            _isRunning = false;
            _cts?.Dispose();
            _cts = null;
        }

        /// <summary>
        /// Each pass builds a fresh client; connection state never survives a pass, because the
        /// finally block disconnects and disposes the client every time.
        /// </summary>
        private async System.Threading.Tasks.Task IdleLoopAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                ImapClient client = null;
                CancellationTokenSource doneCts = null;

                try
                {
                    client = new ImapClient();

                    FormsMailboxLogin mailbox = Mailbox;
                    // Do not open a connection until this church has its own mailbox.
                    if (!mailbox.IsReady)
                    {
                        // A mailbox that is not ready counts as a failure, so repeated checks back
                        // off like failed connections do.
                        _connectFailures++;
                        bool isOffline = !InternetReachability.LooksOnline();
                        ReportConnection(false, isOffline);
                        Console.WriteLine("Forms mailbox is not ready. Notification mail was not read.");
                        await Task.Delay(FormsMailboxRetry.DelayMs(_connectFailures), token);
                        // Continue still runs the finally block, which disposes the client that
                        // never connected.
                        continue;
                    }

                    await client.ConnectAsync(mailbox.Host, mailbox.Port, UseSsl, token);
                    await client.AuthenticateAsync(mailbox.Address, mailbox.Password, token);

                    // Reset only after authentication succeeds, so a connect that fails at login
                    // keeps the back-off growing.
                    _connectFailures = 0;
                    ReportConnection(true, false);

                    IMailFolder inbox = client.Inbox;
                    await inbox.OpenAsync(FolderAccess.ReadWrite, token);

                    // Idle until the message count changes.
                    doneCts = new CancellationTokenSource();

                    // This handler captures the local doneCts and ends IDLE on the first count
                    // change; the check avoids cancelling twice when several changes arrive before
                    // IDLE returns. It is attached before the initial pass, so mail that arrives
                    // during that pass ends the IDLE at once rather than being missed.
                    inbox.CountChanged += (s, e) =>
                    {
                        if (doneCts != null && !doneCts.IsCancellationRequested)
                            doneCts.Cancel();
                    };
                    // Flag changes are only logged; they do not end the IDLE.
                    inbox.MessageFlagsChanged += (s, e) =>
                    {
                        Console.WriteLine($"Flags changed for index {e.Index}");
                    };

                    // Initial pass for notifications that arrived before idling.
                    await ProcessAllUnreadAsync(inbox, token, onlyProcessLatest: true);

                    // Ending through the first token stops IDLE normally and falls through to the
                    // second pass; ending through the second throws and stops the loop.
                    await client.IdleAsync(doneCts.Token, token);

                    // Inspect notifications now that IDLE returned.
                    await ProcessAllUnreadAsync(inbox, token, onlyProcessLatest: false);

                    // Continue leads through finally, so every count change causes a disconnect,
                    // an 800 ms pause and a full reconnect.
                    await Task.Delay(800, token);
                    continue;
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (ImapProtocolException ex)
                {
                    _connectFailures++;
                    bool isOffline = InternetReachability.IsNetworkFailure(ex)
                                     || !InternetReachability.LooksOnline();
                    ReportConnection(false, isOffline);
                    var retryDelay = FormsMailboxRetry.DelayMs(_connectFailures);
                    Console.WriteLine($"IMAP error: {ex.Message}. Reconnecting in {retryDelay} ms...");
                    // If StopAsync cancels during this wait, the exception leaves the loop, since
                    // a catch block does not catch its own exceptions.
                    await Task.Delay(retryDelay, token);
                }
                catch (Exception ex)
                {
                    _connectFailures++;
                    bool isOffline = InternetReachability.IsNetworkFailure(ex)
                                     || !InternetReachability.LooksOnline();
                    ReportConnection(false, isOffline);
                    var retryDelay = FormsMailboxRetry.DelayMs(_connectFailures);
                    Console.WriteLine($"Unexpected error: {ex.Message}. Reconnecting in {retryDelay} ms...");
                    await Task.Delay(retryDelay, token);
                }
                finally
                {
                    doneCts?.Dispose();
                    // The done source is disposed first; the CountChanged handler is still
                    // attached but the client it belongs to is dropped below.
                    if (client is { IsConnected: true })
                    {
                        // quit: true logs out before closing; any failure here, including
                        // cancellation, is ignored so the client is still disposed.
                        try { await client.DisconnectAsync(quit: true, token); }
                        catch { /* Ignore */ }
                    }
                    client?.Dispose();
                }
            }
        }

        /// <summary>
        /// Searches the inbox for notification messages and handles each one not yet handled,
        /// then queues the other website forms.
        /// </summary>
        /// <param name="inbox">The opened IMAP inbox.</param>
        /// <param name="token">Cancellation token.</param>
        /// <param name="onlyProcessLatest">If true, only the newest notification is processed.</param>
        private async System.Threading.Tasks.Task ProcessAllUnreadAsync(
            IMailFolder inbox,
            CancellationToken token,
            bool onlyProcessLatest = true)
        {
            // The search is by subject over the whole inbox, read or not; repeats are filtered by
            // the ledger, not by IMAP flags.
            var uids = await inbox.SearchAsync(SearchQuery.SubjectContains("[LorleVel Notification]"), token);
            int churchId = ChurchTenantService.Instance.ActiveTenantId;
            // Even with no notifications, the other form mail is still queued.
            if (uids.Count == 0) { await QueueOtherFormsAsync(inbox, token); return; }

            // The loop walks from the last UID back. With onlyProcessLatest, only that last one is
            // fetched: for 5 UIDs, only i = 4 is handled.
            for (int i = uids.Count - 1; i >= 0; i--)
            {
                if (token.IsCancellationRequested) return;
                if (onlyProcessLatest && i != uids.Count - 1) continue;

                var uid = uids[i];
                try
                {
                    var message = await inbox.GetMessageAsync(uid, token);
                    if (WebsiteFormIntake.IsQueuedCopy(message)) continue;
                    // The ledger key is built from Message-Id, date and subject, and scoped per
                    // church and per category.
                    string key = FormsMessageLedger.Identity(message.MessageId, message.Date, message.Subject);
                    if (FormsMessageLedger.WasHandled(churchId, "notification", key)) continue;
                    OnNewEmailReceived(message);
                    // This is recorded only after the event returns, so if a subscriber throws,
                    // the message is not remembered and is tried again on the next pass.
                    FormsMessageLedger.Remember(churchId, "notification", key);
                }
                catch (Exception)
                {
                    // One bad notification must not stop the rest of the queue.
                    PrineZoMain.Instance.PromptForResponse("Email Listener", "A notification email could not be processed.", "Continue");
                }
            }
            await QueueOtherFormsAsync(inbox, token);
        }

        private static async Task QueueOtherFormsAsync(IMailFolder inbox, CancellationToken token)
        {
            // A message whose subject holds more than one of these terms is fetched and run
            // through the chain once per matching term.
            string[] searches = { "Prayer Request", "Sermon", "Announcement", "Visitor", "Unsubscribe", "Visitation", "Information", "Facility", "Website", "Contact", "Sign-up", "Benevolence", "VBS" };
            foreach (string search in searches)
            {
                if (token.IsCancellationRequested) break;
                IList<UniqueId> uids;
                // A failed search is logged and skipped so the remaining terms are still searched.
                try { uids = await inbox.SearchAsync(SearchQuery.SubjectContains(search), token); }
                catch (Exception ex) { SimpleFileLogger.LogError("A website form could not be searched.", ex); continue; }
                foreach (var uid in uids)
                {
                    if (token.IsCancellationRequested) break;
                    try
                    {
                        var message = await inbox.GetMessageAsync(uid, token);
                        if (WebsiteFormIntake.IsQueuedCopy(message)) continue;
                        // An unsubscribe request is consumed here and never reaches a form queue.
                        if (VisitorWelcomeMailbox.TryUnsubscribe(message)) continue;
                        // The import result is ignored, so the message goes on to be classified
                        // either way.
                        VisitorWelcomeMailbox.TryImport(message);
                        string kind = WebsiteFormCatalog.KindFromSubject(message.Subject);
                        if (kind == "Notification") continue;
                        // Kinds are compared by exact string, so exactly one branch runs; an
                        // unknown kind goes to QueueOther. Sermon mail gets the text body, else
                        // the HTML body, else an empty string.
                        if (kind == "Sign-up") WebsiteFormIntake.QueueSignup(message);
                        else if (kind == "Prayer") WebsiteFormIntake.QueuePrayerEmail(message);
                        else if (kind == "Sermon") WebsiteFormIntake.SermonMayBeUsed(message, message.TextBody ?? message.HtmlBody ?? string.Empty);
                        else if (kind == "Benevolence") WebsiteFormIntake.QueueBenevolence(message);
                        else if (kind == "VBS volunteer") WebsiteFormIntake.QueueVbsVolunteer(message);
                        else if (kind == "VBS") WebsiteFormIntake.QueueVbs(message);
                        else if (kind == "Group join") WebsiteFormIntake.QueueGroupJoin(message);
                        else if (kind == "Family info") WebsiteFormIntake.QueueFamilyInfo(message);
                        else if (kind == "Volunteer swap") WebsiteFormIntake.QueueVolunteerSwap(message);
                        else if (kind == "Volunteer") WebsiteFormIntake.QueueVolunteer(message);
                        else WebsiteFormIntake.QueueOther(message);
                    }
                    catch (Exception ex) { SimpleFileLogger.LogError("A website form could not be queued.", ex); }
                }
            }
        }

        /// <summary>
        /// Subscribers run on the loop's thread-pool thread, and their exceptions reach the catch
        /// in ProcessAllUnreadAsync.
        /// </summary>
        protected virtual void OnNewEmailReceived(MimeMessage message)
        {
            var args = new EmailReceivedEventArgs(message);
            NewEmailReceived?.Invoke(this, args);
        }

        // The Forms page shows the church mailbox state.
        private void ReportConnection(bool connected, bool offline)
        {
            // A subscriber's exception is caught so a status display error cannot break the
            // connect loop or its back-off.
            try { ConnectionChanged?.Invoke(this, new MailboxConnectionEventArgs(connected, offline)); }
            catch (Exception ex) { Console.WriteLine("Forms mailbox status was not shown. " + ex.Message); }
        }

        public void Dispose()
        {
            // Blocks until the loop has stopped and the connection is closed.
            StopAsync().GetAwaiter().GetResult();
            GC.SuppressFinalize(this);
        }

        ~EmailIdleListener()
        {
            // Runs the same stop path if the object was never disposed.
            Dispose();
        }
    }

    /// <summary>
    /// Every caller that passes connected as true passes offline as false, so Offline only matters
    /// on a failure.
    /// </summary>
    public sealed class MailboxConnectionEventArgs : EventArgs
    {
        public MailboxConnectionEventArgs(bool connected, bool offline)
        {
            Connected = connected;
            Offline = offline;
        }

        public bool Connected { get; }
        public bool Offline { get; }
    }

    public class EmailReceivedEventArgs : EventArgs
    {
        public MimeMessage Message { get; }

        public EmailReceivedEventArgs(MimeMessage message)
        {
            // A null message is rejected here, so the properties below can read Message without a
            // check.
            Message = message ?? throw new ArgumentNullException(nameof(message));
        }

        public string From => Message.From.ToString();
        /// <summary>
        /// Subject and body fall back to placeholder text, so a message with no subject or body
        /// still gives readable values.
        /// </summary>
        public string Subject => Message.Subject ?? "(no subject)";
        public DateTimeOffset Date => Message.Date;
        public string Body => Message.TextBody ?? Message.HtmlBody ?? "(no body)";
    }
}
