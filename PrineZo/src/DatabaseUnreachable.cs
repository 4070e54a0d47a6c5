/*
 * Tracks whether the MySQL database is currently unreachable and decides how the app reacts. It
 * classifies exceptions as a hard outage, a stale idle connection or neither, spaces out
 * background retries with a growing backoff, and limits when a warning or reconnect dialog
 * appears. NoteUnreachable opens an outage and resets the backoff and skip count. NoteReachable
 * closes it and logs how long it lasted and how many background opens were skipped. Code inside
 * BackgroundScope calls SkipBackgroundTry before opening a connection, and ShowFriendly never
 * shows a dialog on that path. All shared outage state sits in static fields guarded by Gate,
 * except the background flag, which is held per async flow.
 */
using System;
using System.Globalization;
using System.Threading;
using MySqlConnector;
using System.Windows.Forms;

namespace PrineZo
{
    public static class DatabaseUnreachable
    {
        /// <summary>
        /// Minimum gap between two friendly messages; ShowFriendly measures it from
        /// _lastMessageUtc.
        /// </summary>
        public static readonly TimeSpan MessageQuietPeriod = TimeSpan.FromSeconds(30);

        public static readonly TimeSpan IdleBeforeValidation = TimeSpan.FromSeconds(30);
        public static readonly TimeSpan AutoRetryFor = TimeSpan.FromMinutes(3);
        /// <summary>
        /// Wait before the first background retry once an outage starts. NextBackoff also uses it
        /// as its floor.
        /// </summary>
        public static readonly TimeSpan FirstBackoff = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Cap on the background backoff produced by NextBackoff.
        /// </summary>
        public static readonly TimeSpan MaxBackoff = TimeSpan.FromMinutes(15);

        /// <summary>
        /// Delay DialogRetryDelay returns from the sixth failed attempt on.
        /// </summary>
        public static readonly TimeSpan MaxDialogDelay = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Guards every mutable static field below except Background.
        /// </summary>
        private static readonly object Gate = new object();
        private static bool _down;
        /// <summary>
        /// Set once a message has been shown during the current outage, so ShowFriendly shows at
        /// most one per outage until NoteReachable or a successful reconnect clears it.
        /// </summary>
        private static bool _shownThisOutage;
        private static DateTime _lastMessageUtc = DateTime.MinValue;
        private static DateTime _downSinceUtc = DateTime.MinValue;
        private static DateTime _nextBackgroundTryUtc = DateTime.MinValue;
        private static TimeSpan _backgroundBackoff = FirstBackoff;
        /// <summary>
        /// AsyncLocal follows the async flow, so a scope set before an await still applies in its
        /// continuation but not on unrelated threads.
        /// </summary>
        private static readonly AsyncLocal<bool> Background = new AsyncLocal<bool>();

        /// <summary>
        /// Only ScreenName uses this, to name the form in front when writing log details.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        public static bool IsDown
        {
            get { lock (Gate) { return _down; } }
        }

        public static bool InBackground
        {
            get { return Background.Value; }
        }

        /// <summary>
        /// Marks the current async flow as background until the returned object is disposed. The
        /// previous value is restored rather than cleared, so nested scopes must be disposed
        /// innermost first.
        /// </summary>
        public static IDisposable BackgroundScope()
        {
            bool previous = Background.Value;
            Background.Value = true;
            return new Restore(previous);
        }

        private sealed class Restore : IDisposable
        {
            private readonly bool _previous;
            public Restore(bool previous) { _previous = previous; }
            public void Dispose() { Background.Value = _previous; }
        }

        /// <summary>
        /// Doubles from 3 s for each failed attempt, so 1 gives 3 s and 4 gives 24 s, and 6 or more
        /// gives 60 s. Zero or negative counts are treated as 1.
        /// </summary>
        public static TimeSpan DialogRetryDelay(int failedAttempts)
        {
            int attempt = failedAttempts < 1 ? 1 : failedAttempts;
            int seconds;
            switch (attempt)
            {
                case 1: seconds = 3; break;
                case 2: seconds = 6; break;
                case 3: seconds = 12; break;
                case 4: seconds = 24; break;
                case 5: seconds = 48; break;
                default: seconds = (int)MaxDialogDelay.TotalSeconds; break;
            }
            return TimeSpan.FromSeconds(seconds);
        }

        /// <summary>
        /// Anything under FirstBackoff becomes one minute; otherwise the value doubles and is
        /// capped. Starting at 1 min, the sequence is 2, 4, 8, then 15 (not 16), then 15 again.
        /// </summary>
        public static TimeSpan NextBackoff(TimeSpan current)
        {
            TimeSpan next = current < FirstBackoff
                ? FirstBackoff
                : TimeSpan.FromTicks(current.Ticks * 2);
            return next > MaxBackoff ? MaxBackoff : next;
        }

        /// <summary>
        /// Only the first call of an outage resets the state and writes the warning. Later calls
        /// while already down change nothing. The log write happens outside the lock.
        /// </summary>
        public static void NoteUnreachable()
        {
            bool started = false;
            lock (Gate)
            {
                if (!_down)
                {
                    _down = true;
                    _shownThisOutage = false;
                    _downSinceUtc = DateTime.UtcNow;
                    _backgroundBackoff = FirstBackoff;
                    _nextBackgroundTryUtc = DateTime.UtcNow + FirstBackoff;
                    _skipped = 0;
                    started = true;
                }
            }
            if (started)
                SimpleFileLogger.WriteWarning(
                    "The church database is unreachable. Background steps pause their database work and try again in "
                    + FirstBackoff.TotalMinutes.ToString(CultureInfo.InvariantCulture)
                    + " minute(s), backing off to "
                    + MaxBackoff.TotalMinutes.ToString(CultureInfo.InvariantCulture) + ".",
                    null);
        }

        /// <summary>
        /// Does nothing when no outage is open. While a reconnect dialog is open (_dialogDepth
        /// above zero), the shown flag and quiet timer are left as they are. That way, ending the
        /// outage does not let a second message appear over the open dialog.
        /// </summary>
        public static void NoteReachable()
        {
            int skipped;
            TimeSpan outage;
            lock (Gate)
            {
                if (!_down) return;
                _down = false;
                if (_dialogDepth == 0) { _shownThisOutage = false; _lastMessageUtc = DateTime.MinValue; }
                skipped = _skipped;
                outage = DateTime.UtcNow - _downSinceUtc;
            }
            SimpleFileLogger.LogInfo(
                "The church database is reachable again after "
                + ((int)outage.TotalSeconds).ToString(CultureInfo.InvariantCulture)
                + " s. Background steps resume; " + skipped.ToString(CultureInfo.InvariantCulture)
                + " background database open(s) were skipped.");
        }

        /// <summary>
        /// Returns true only for background code during an outage when the next scheduled try has
        /// not yet come, and counts each such skip. When the time arrives, one caller is let
        /// through and the next slot moves out by the doubled backoff. The first pass, one minute
        /// into the outage, schedules the next try 2 min later, then 4, 8 and 15.
        /// </summary>
        public static bool SkipBackgroundTry()
        {
            if (!InBackground) return false;
            lock (Gate)
            {
                if (!_down) return false;
                DateTime now = DateTime.UtcNow;
                if (now < _nextBackgroundTryUtc)
                {
                    _skipped++;
                    return true;
                }
                _backgroundBackoff = NextBackoff(_backgroundBackoff);
                _nextBackgroundTryUtc = now + _backgroundBackoff;
                return false;
            }
        }

        /// <summary>
        /// An exception counts as unreachable when it is a stale session, or when any exception
        /// within eight InnerException levels is a MySqlException with UnableToConnectToHost or a
        /// connect-timeout or no-host message. Reaching an AggregateException ends the walk: it
        /// counts only if it has inner exceptions and every flattened one counts.
        /// </summary>
        public static bool Is(Exception ex)
        {
            if (IsStaleSession(ex))
                return true;

            for (int depth = 0; ex != null && depth < 8; ex = ex.InnerException, depth++)
            {
                AggregateException aggregate = ex as AggregateException;
                if (aggregate != null)
                {
                    AggregateException flat = aggregate.Flatten();
                    return flat.InnerExceptions.Count > 0 && System.Linq.Enumerable.All(flat.InnerExceptions, inner => Is(inner));
                }
                MySqlException mysql = ex as MySqlException;
                if (mysql != null && (mysql.ErrorCode == MySqlErrorCode.UnableToConnectToHost || IsUnreachableMessage(mysql.Message)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A hard outage always wins, so a chain holding a TimeoutException is never retried
        /// silently. Otherwise, stale sessions and a top-level socket or IO exception qualify.
        /// </summary>
        public static bool ShouldReconnectSilently(Exception ex)
        {
            if (ex == null || IsHardOutage(ex)) return false;
            if (IsStaleSession(ex)) return true;
            return ex is System.Net.Sockets.SocketException || ex is System.IO.IOException;
        }

        /// <summary>
        /// A session is stale on an end-of-stream exception, a MySqlException with a stale number
        /// or message, or a MySqlException whose direct inner exception is a socket or IO error. It
        /// checks up to eight levels and uses the same all-of rule for AggregateException.
        /// </summary>
        public static bool IsStaleSession(Exception ex)
        {
            for (int depth = 0; ex != null && depth < 8; ex = ex.InnerException, depth++)
            {
                AggregateException aggregate = ex as AggregateException;
                if (aggregate != null)
                {
                    AggregateException flat = aggregate.Flatten();
                    return flat.InnerExceptions.Count > 0 && System.Linq.Enumerable.All(flat.InnerExceptions, IsStaleSession);
                }
                if (ex is MySqlEndOfStreamException) return true;
                MySqlException mysql = ex as MySqlException;
                if (mysql != null)
                {
                    if (IsStaleMysql(mysql)) return true;
                    Exception inner = mysql.InnerException;
                    if (inner is System.Net.Sockets.SocketException || inner is System.IO.IOException) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A hard outage is a TimeoutException or unreachable message anywhere in the chain, or
        /// UnableToConnectToHost that is not also stale. The stale check keeps a dropped idle
        /// connection reported with that code from counting as an outage.
        /// </summary>
        public static bool IsHardOutage(Exception ex)
        {
            for (int depth = 0; ex != null && depth < 8; ex = ex.InnerException, depth++)
            {
                AggregateException aggregate = ex as AggregateException;
                if (aggregate != null)
                {
                    AggregateException flat = aggregate.Flatten();
                    return flat.InnerExceptions.Count > 0 && System.Linq.Enumerable.All(flat.InnerExceptions, IsHardOutage);
                }
                if (ex is TimeoutException || IsUnreachableMessage(ex.Message)) return true;
                MySqlException mysql = ex as MySqlException;
                if (mysql != null && mysql.ErrorCode == MySqlErrorCode.UnableToConnectToHost && !IsStaleMysql(mysql)) return true;
            }
            return false;
        }

        /// <summary>
        /// Matches on the server error Number, not ErrorCode, and falls back to the message text.
        /// </summary>
        private static bool IsStaleMysql(MySqlException mysql)
        {
            int code = mysql.Number;
            if (code == 1053 || code == 2006 || code == 2013 || code == 2055) return true;
            return IsStaleMessage(mysql.Message);
        }

        /// <summary>
        /// Case-insensitive substring checks; a null or blank message is never stale.
        /// </summary>
        private static bool IsStaleMessage(string message)
        {
            if (string.IsNullOrWhiteSpace(message)) return false;
            return message.Contains("server has gone away", StringComparison.OrdinalIgnoreCase)
                || message.Contains("Lost connection to MySQL server", StringComparison.OrdinalIgnoreCase)
                || message.Contains("Failed to read the result set", StringComparison.OrdinalIgnoreCase)
                || message.Contains("Reading from the stream has failed", StringComparison.OrdinalIgnoreCase)
                || message.Contains("incomplete response was received", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsUnreachableMessage(string message)
        {
            if (string.IsNullOrWhiteSpace(message))
                return false;

            return message.Contains("Connect Timeout expired", StringComparison.OrdinalIgnoreCase)
                || message.Contains("Unable to connect to any of the specified MySQL hosts", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds a one-line diagnostic for log text. With no connection string it uses the current
        /// tenant's. Any lookup or parse failure leaves fields at "unknown" instead of throwing. A
        /// parsed but empty server shows as "blank" so it can be told apart from a failed parse.
        /// </summary>
        public static string Details(string connectionString)
        {
            string server = "unknown";
            string port = "unknown";
            string timeout = "unknown";
            try
            {
                string cs = connectionString ?? string.Empty;
                if (string.IsNullOrWhiteSpace(cs))
                {
                    ChurchTenantService tenants = ChurchTenantService.Instance;
                    cs = tenants.ConnectionStringFor(tenants.Current) ?? string.Empty;
                }
                if (!string.IsNullOrWhiteSpace(cs))
                {
                    MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(cs);
                    server = string.IsNullOrWhiteSpace(builder.Server) ? "blank" : builder.Server;
                    port = builder.Port.ToString(CultureInfo.InvariantCulture);
                    timeout = builder.ConnectionTimeout.ToString(CultureInfo.InvariantCulture) + " s";
                }
            }
            catch (Exception) { }
            return "Server " + server + ", port " + port + ", connect timeout " + timeout
                + ", screen " + ScreenName() + ", PC " + Environment.MachineName + ".";
        }

        /// <summary>
        /// Opens the outage (no change if already down) before writing the warning.
        /// </summary>
        public static void LogWarning(string context, Exception ex, string connectionString = null)
        {
            NoteUnreachable();
            SimpleFileLogger.WriteWarning(
                "The church database could not be reached (" + context + "). This is "
                + "expected when the internet is down or an idle connection was closed, and is not "
                + "emailed. " + Details(connectionString),
                ex);
        }


        /// <summary>
        /// Unlike LogWarning, does not call NoteUnreachable, so a dropped idle connection does not
        /// start an outage or the background backoff.
        /// </summary>
        public static void LogSilentRetry(string context, Exception ex, string connectionString)
        {
            SimpleFileLogger.WriteWarning(
                "The church database connection was dropped while it was idle (" + context + "). A new "
                + "connection will be opened before anyone is asked to retry. This is expected and "
                + "is not emailed. " + Details(connectionString),
                ex);
        }

        /// <summary>
        /// Logs the success first. NoteReachable then adds its own summary line, but only if an
        /// outage was open.
        /// </summary>
        public static void LogRecovered(string context, string connectionString, int attempt)
        {
            SimpleFileLogger.LogInfo(
                "The church database answered on retry " + attempt.ToString(CultureInfo.InvariantCulture) + " (" + context + "). "
                + Details(connectionString));
            NoteReachable();
        }

        public static void LogProbeFailed(string context, Exception ex, string connectionString, int attempt, TimeSpan nextDelay)
        {
            NoteUnreachable();
            SimpleFileLogger.WriteWarning(
                "Church database retry " + attempt.ToString(CultureInfo.InvariantCulture) + " failed (" + context + "). Next try in "
                + ((int)nextDelay.TotalSeconds).ToString(CultureInfo.InvariantCulture) + " s. This is expected and is not emailed. "
                + Details(connectionString),
                ex);
        }

        public static void LogProbeScheduled(string context, string connectionString, int attempt, TimeSpan delay)
        {
            SimpleFileLogger.LogInfo(
                "Church database retry " + attempt.ToString(CultureInfo.InvariantCulture) + " starts in "
                + ((int)delay.TotalSeconds).ToString(CultureInfo.InvariantCulture) + " s (" + context + "). "
                + Details(connectionString));
        }

        /// <summary>
        /// Returns true only when the reconnect dialog ends with Retry; every other path returns
        /// false. Background callers never get a dialog. The message slot is claimed under the lock
        /// before anything is shown, so concurrent callers within the quiet period or the same
        /// outage return false without showing.
        /// </summary>
        public static bool ShowFriendly(bool offerRetry, string connectionString = null)
        {
            if (InBackground) return false;

            lock (Gate)
            {
                if (DateTime.UtcNow - _lastMessageUtc < MessageQuietPeriod
                    || (_down && _shownThisOutage))
                    return false;

                _lastMessageUtc = DateTime.UtcNow;
                _shownThisOutage = true;
            }

            try
            {
                // Splash windows are closed before the dialog is shown.
                SignInSplash.CloseAndWait(2000);
                StartupSplash.Close();
                // The reconnect form is used only when a retry is offered and the caller is on an
                // STA thread with a running message loop. Otherwise a plain OK warning is shown.
                if (offerRetry && OnUiThread())
                    return ShowReconnect(connectionString);
                OwnedDialog.ShowMessage(
                    Strings.Get("Database_Unreachable_Text"),
                    Strings.Get("Database_Unreachable_Caption"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.WriteWarning("The church database message could not be shown.", ex);
            }
            return false;
        }

        /// <summary>
        /// Background opens skipped in the current outage; NoteUnreachable resets it, and
        /// NoteReachable reports it.
        /// </summary>
        private static int _skipped;
        /// <summary>
        /// Count of reconnect dialogs currently open; NoteReachable reads it to decide whether to
        /// reset the message state.
        /// </summary>
        private static int _dialogDepth;

        /// <summary>
        /// Depth rises before the form opens and falls in a finally block, floored at zero, even if
        /// the form throws. On Retry the quiet timer and shown flag are cleared, so a later failure
        /// can show a message straight away.
        /// </summary>
        private static bool ShowReconnect(string connectionString)
        {
            bool recovered = false;
            lock (Gate) _dialogDepth++;
            try
            {
                using (var form = new FormDatabaseReconnect(connectionString))
                    recovered = OwnedDialog.Show((Form)null, form) == DialogResult.Retry;
            }
            finally
            {
                lock (Gate) _dialogDepth = Math.Max(0, _dialogDepth - 1);
            }

            if (recovered)
            {
                lock (Gate)
                {
                    _lastMessageUtc = DateTime.MinValue;
                    _shownThisOutage = false;
                }
                return true;
            }
            return false;
        }

        private static bool OnUiThread()
        {
            return Application.MessageLoop
                && System.Threading.Thread.CurrentThread.GetApartmentState() == System.Threading.ApartmentState.STA;
        }

        /// <summary>
        /// Returns the foreground form's Name, or its type name when Name is blank. A window that
        /// is not a Form of this process, or any failure, gives "none in front".
        /// </summary>
        private static string ScreenName()
        {
            try
            {
                Control foreground = Control.FromHandle(GetForegroundWindow());
                Form form = foreground as Form;
                if (form != null)
                    return string.IsNullOrWhiteSpace(form.Name) ? form.GetType().Name : form.Name;
            }
            catch (Exception) { }
            return "none in front";
        }
    }
}
