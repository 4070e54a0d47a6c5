/*
 * Decides whether a failure is reported by running it through a chain of early-exit filters.
 * Helper classes first reject expected messages. Then, when an exception is present, it is checked
 * for handled data misses and connectivity problems. When no exception is supplied, the same kinds
 * of checks run on the message text alone. For an AggregateException, both the connectivity and
 * the data-miss checks look at every child, and all of them must match, so one unexpected child
 * keeps the failure reportable. InlineStatus stands apart and only maps a program name to its "not
 * answering" status text.
 */
using System;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using MailKit.Security;
using MySqlConnector;
using LorleVel.HostedDb;

namespace PrineZo
{
    // Decides, from the message + exception, whether this is an unexpected
    // application error worth dispatching to support. Failures that already have
    // their own pop-up (e.g. "is not answering", no database, no network) are
    // excluded.
    public static class ErrorReportClassifier
    {
        public static bool IsReportable(string message, Exception ex)
        {
            // These message filters run before ex is examined, so they apply whether or not an
            // exception was supplied.
            if (SermonEmailSelection.IsExpectedMiss(message)) return false;
            if (BrevoMailSize.IsExpected(message)) return false;
            if (AnnouncementViewLog.IsExpected(message)) return false;
            if (SettingsFileProblems.IsExpected(message)) return false;
            if (MemberFieldCipher.IsExpected(message, ex)) return false;

            // When an exception is present, this block always returns, so the message-only checks
            // below run only when ex is null.
            if (ex != null)
            {
                if (TwilioTextSend.IsExpectedFailure(ex)) return false;

                // No network or no server is not a PrineZo fault. The screen
                // already tells the user what to do, so mailing support just
                // adds the same failure a second time.
                if (IsHandledDataMiss(ex)) return false;

                // Anything not recognised as connectivity is reportable; for example, a
                // NullReferenceException whose message matches none of the wording returns true.
                return !IsExpectedConnectivity(ex);
            }

            // With no exception, the decision rests on text alone, so a logged line such as
            // "ProPresenter did not answer" is not reported.
            if (MessageIsHandledDataMiss(message)) return false;

            return !MessageIsExpectedConnectivity(message);
        }

        // True when the problem is expected and user-facing: the network is
        // unreachable or a remote presentation program is not accepting
        // connections. One screen already explains it. Covers the exception
        // chain and common plain-text wording.
        public static bool IsExpectedConnectivity(Exception ex)
        {
            if (ex == null) return false;

            if (DatabaseUnreachable.Is(ex)) return true;

            if (ex is AggregateException agg)
            {
                // An empty aggregate carries no evidence of an expected failure, so it counts as
                // unexpected.
                if (agg.InnerExceptions.Count == 0) return false;
                foreach (var inner in agg.InnerExceptions)
                {
                    // One child outside the expected set makes the whole aggregate unexpected.
                    if (!IsExpectedConnectivity(inner)) return false;
                }
                return true;
            }

            // The name and text checks run before the type checks, so any exception type whose
            // message says "Unable to connect to the remote server" counts as connectivity.
            if (IsNamedConnectivity(ex) || IsNoAnswerMessage(ex.Message)) return true;

            // Only refused and timed-out socket errors count; for example,
            // SocketError.HostUnreachable returns false and stays reportable.
            if (ex is SocketException socket) return IsRefusedOrTimedOut(socket);
            if (ex is HttpRequestException) return ChainHasRefusedOrTimeout(ex);
            if (ex is System.Net.WebException web) return IsWebConnectOrTimeout(web);
            // A cancellation counts only when its message mentions a timeout; a cancel whose text
            // has neither "timed out" nor "timeout" is reportable.
            if (ex is TaskCanceledException || ex is OperationCanceledException)
            {
                return IsTimeoutMessage(ex.Message);
            }

            return false;
        }

        // One line for the status bar or footer: "<program> did not answer."
        public static string InlineStatus(string program)
        {
            // The comparisons ignore case; any other name, including null, gets the ProPresenter
            // text.
            if (string.Equals(program, "OBS", StringComparison.OrdinalIgnoreCase))
            {
                return Strings.Obs_NotAnswering;
            }
            if (string.Equals(program, "FreeShow", StringComparison.OrdinalIgnoreCase))
            {
                return Strings.FreeShow_NotAnswering;
            }
            if (string.Equals(program, "OpenLP", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(program, "OpenLp", StringComparison.OrdinalIgnoreCase))
            {
                return Strings.OpenLp_NotAnswering;
            }
            return Strings.ProPresenter_NotAnswering;
        }

        private static bool IsNamedConnectivity(Exception ex)
        {
            // Matches on the simple type name with ordinal comparison, so a differently named
            // subclass does not match.
            var name = ex.GetType().Name;
            return string.Equals(name, "ProPresenterRequestException", StringComparison.Ordinal)
                || string.Equals(name, "WebsocketException", StringComparison.Ordinal);
        }

        private static bool IsRefusedOrTimedOut(SocketException socket)
        {
            var error = socket.SocketErrorCode;
            return error == SocketError.ConnectionRefused
                || error == SocketError.TimedOut;
        }

        private static bool ChainHasRefusedOrTimeout(Exception ex)
        {
            // Walks the inner chain, so a refused socket or a TimeoutException wrapped inside an
            // HttpRequestException is still found.
            for (var current = ex; current != null; current = current.InnerException)
            {
                if (current is SocketException socket && IsRefusedOrTimedOut(socket))
                {
                    return true;
                }
                if (current is TimeoutException) return true;
            }
            // The text fallback reads only the outermost message.
            return IsRefusedOrTimeoutMessage(ex.Message);
        }

        private static bool IsWebConnectOrTimeout(System.Net.WebException web)
        {
            var status = web.Status;
            return status == System.Net.WebExceptionStatus.ConnectFailure
                || status == System.Net.WebExceptionStatus.ReceiveFailure
                || status == System.Net.WebExceptionStatus.SendFailure
                || status == System.Net.WebExceptionStatus.Timeout
                || status == System.Net.WebExceptionStatus.ConnectionClosed
                || status == System.Net.WebExceptionStatus.NameResolutionFailure
                || status == System.Net.WebExceptionStatus.ProxyNameResolutionFailure;
        }

        private static bool IsNoAnswerMessage(string message)
        {
            if (string.IsNullOrEmpty(message)) return false;
            // This wording counts on its own; the phrases below count only when a presentation
            // program is also named.
            if (message.Contains("Unable to connect to the remote server", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (!MentionsPresentationProgram(message)) return false;
            return message.Contains("did not answer", StringComparison.OrdinalIgnoreCase)
                || message.Contains("isn't answering", StringComparison.OrdinalIgnoreCase)
                || message.Contains("is not answering", StringComparison.OrdinalIgnoreCase)
                || message.Contains("not reachable", StringComparison.OrdinalIgnoreCase)
                || message.Contains("Could not connect", StringComparison.OrdinalIgnoreCase);
        }

        private static bool MentionsPresentationProgram(string message)
        {
            // "OBS" is matched case-sensitively, so lowercase text such as "obsolete" does not
            // count as naming it.
            return message.Contains("ProPresenter", StringComparison.OrdinalIgnoreCase)
                || message.Contains("OBS", StringComparison.Ordinal)
                || message.Contains("FreeShow", StringComparison.OrdinalIgnoreCase)
                || message.Contains("OpenLP", StringComparison.OrdinalIgnoreCase)
                || message.Contains("OpenLp", StringComparison.Ordinal);
        }

        private static bool IsTimeoutMessage(string message)
        {
            if (string.IsNullOrEmpty(message)) return false;
            // "timed out" needs its own check because it does not contain "timeout"; the
            // ignore-case match also catches "Timeout" and "TimeoutException".
            return message.Contains("timed out", StringComparison.OrdinalIgnoreCase)
                || message.Contains("timeout", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsRefusedOrTimeoutMessage(string message)
        {
            if (string.IsNullOrEmpty(message)) return false;
            return message.Contains("actively refused", StringComparison.OrdinalIgnoreCase)
                || message.Contains("connection refused", StringComparison.OrdinalIgnoreCase)
                || IsTimeoutMessage(message);
        }

        // True only when every reason is no database, no server, or an unknown column
        // on an existing table — one screen already explains what the user can do.
        private static bool IsHandledDataMiss(Exception ex)
        {
            if (ex == null) return false;

            if (ex is AggregateException agg)
            {
                if (agg.InnerExceptions.Count == 0) return false;
                foreach (var inner in agg.InnerExceptions)
                {
                    if (!IsHandledDataMiss(inner)) return false;
                }
                return true;
            }

            // An InvalidOperationException counts here only when AbsoluteRequestUrl recognises it
            // as an invalid request URI.
            if (ex is InvalidOperationException && AbsoluteRequestUrl.IsInvalidRequestUri(ex))
            {
                return true;
            }

            // The text check runs at every level of the chain, because the recursion below
            // re-enters with each inner exception.
            if (MessageIsHandledDataMiss(ex.Message)) return true;

            // Unknown column; most other MySQL errors stay reportable.
            if (ex is MySqlException mysql && mysql.Number == 1054)
            {
                return true;
            }

            // A column missing from the result set.
            if (ex is IndexOutOfRangeException && MysqlResultRead.IsMissingResultColumn(ex))
            {
                return true;
            }

            // Recurses down InnerException; reaching null returns false, so a chain with no match
            // stays reportable.
            return IsHandledDataMiss(ex.InnerException);
        }

        private static bool MessageIsHandledDataMiss(string message)
        {
            if (string.IsNullOrEmpty(message)) return false;

            // All phrases match ignoring case, except the church-address sentence, which must
            // match exactly.
            return message.Contains(
                "The request URI must be an absolute URI", StringComparison.OrdinalIgnoreCase)
                || message.Contains("BaseAddress must be set", StringComparison.OrdinalIgnoreCase)
                || message.Contains("Failed to read the result set", StringComparison.OrdinalIgnoreCase)
                || message.Contains("does not exist in the result set", StringComparison.OrdinalIgnoreCase)
                || message.Contains(
                    "The church website address is not set. Enter a full address that starts with https:// on Edit Church. Nothing was sent.",
                    StringComparison.Ordinal);
        }

        private static bool MessageIsExpectedConnectivity(string message)
        {
            // Blank or whitespace-only text is never treated as connectivity, so it stays
            // reportable.
            if (string.IsNullOrWhiteSpace(message)) return false;
            // Refusal wording counts here even without a program name, but a bare timeout phrase
            // does not.
            return IsNoAnswerMessage(message) || DatabaseUnreachable.IsUnreachableMessage(message)
                || message.Contains("actively refused", StringComparison.OrdinalIgnoreCase)
                || message.Contains("connection refused", StringComparison.OrdinalIgnoreCase);
        }
    }
}
