using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>
    /// A cheap "does this machine reach the internet" probe. The reading is cached for a short
    /// while, and the socket connect is bounded by a short limit. When the limit passes, the call
    /// returns (not reached) and the connect attempt is left detached to resolve, fail, and
    /// release its socket on its own.
    /// </summary>
    public static class InternetReachability
    {
        private static readonly object Gate = new object();
        private static readonly TimeSpan CacheFor = TimeSpan.FromSeconds(15);
        private static readonly TimeSpan ProbeLimit = TimeSpan.FromSeconds(2);

        /// <summary>
        /// MinValue makes the first call, and the first call after Forget or UseProbe, always
        /// probe.
        /// </summary>
        private static DateTime _checkedUtc = DateTime.MinValue;
        private static Func<bool> _probe;
        private static bool _online;

        /// <summary>
        /// Replace the TCP probe with another check (or with null to restore the real one) and
        /// drop any cached reading.
        /// </summary>
        public static void UseProbe(Func<bool> probe)
        {
            lock (Gate)
            {
                _probe = probe;
                _checkedUtc = DateTime.MinValue;
            }
        }

        public static bool LooksOnline()
        {
            lock (Gate)
            {
                // A replacement probe bypasses the cache and runs on every call, while the lock is
                // held.
                if (_probe != null)
                {
                    return _probe();
                }

                // Within 15 seconds of the last reading, the cached value is returned with no
                // network traffic.
                if (DateTime.UtcNow - _checkedUtc < CacheFor)
                {
                    return _online;
                }
            }

            // Probing is the slow part (a DNS lookup plus a socket connect), so it runs outside
            // the lock; the worst a race does is probe twice.
            var online = Probe();
            // Remember is skipped if a replacement probe was installed during the probe, so that
            // probe stays authoritative.
            Remember(online);
            return online;
        }

        /// <summary>
        /// Record a reading learned elsewhere, so the next check need not open a second socket.
        /// Never overrides a <see cref="UseProbe"/>: a replacement probe stays authoritative.
        /// </summary>
        public static void Remember(bool online)
        {
            lock (Gate)
            {
                if (_probe != null)
                {
                    return;
                }

                _online = online;
                _checkedUtc = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Drop the cached reading so the next LooksOnline makes a fresh probe.
        /// </summary>
        public static void Forget()
        {
            lock (Gate)
            {
                _checkedUtc = DateTime.MinValue;
            }
        }

        /// <summary>
        /// True when an exception means the request could not reach the server at all — the link
        /// is gone — as opposed to the server answering with a failure.
        /// </summary>
        public static bool IsNetworkFailure(Exception ex)
        {
            if (ex == null)
            {
                return false;
            }

            // HttpClient and Task.Wait surface connection trouble wrapped in aggregates.
            if (ex is AggregateException aggregate)
            {
                foreach (var inner in aggregate.InnerExceptions)
                {
                    if (IsNetworkFailure(inner))
                    {
                        return true;
                    }
                }
            }

            // The walk goes down the InnerException chain so a network cause buried under wrapper
            // exceptions is still found.
            for (var current = ex; current != null; current = current.InnerException)
            {
                if (current is HttpRequestException ||
                    current is System.Net.Sockets.SocketException ||
                    current is System.IO.IOException ||
                    current is System.Net.WebException ||
                    current is TimeoutException ||
                    current is TaskCanceledException)
                {
                    return true;
                }

                // Matching on type names catches platform exception types that are not referenced
                // directly here.
                var typeName = current.GetType().Name;
                if (typeName.Contains("Socket", StringComparison.Ordinal) ||
                    typeName.Contains("Timeout", StringComparison.Ordinal) ||
                    typeName.Contains("HttpRequest", StringComparison.Ordinal) ||
                    typeName.Contains("WebException", StringComparison.Ordinal) ||
                    typeName.Contains("Connection", StringComparison.Ordinal))
                {
                    return true;
                }

                // Messages cover the wrapping layers.
                var message = current.Message ?? string.Empty;
                if (message.Contains("No such host", StringComparison.OrdinalIgnoreCase) ||
                    message.Contains("Name or service not known", StringComparison.OrdinalIgnoreCase) ||
                    message.Contains("could not be resolved", StringComparison.OrdinalIgnoreCase) ||
                    message.Contains("No connection could be made", StringComparison.OrdinalIgnoreCase) ||
                    message.Contains("actively refused", StringComparison.OrdinalIgnoreCase) ||
                    message.Contains("network is unreachable", StringComparison.OrdinalIgnoreCase) ||
                    message.Contains("timed out", StringComparison.OrdinalIgnoreCase) ||
                    message.Contains("Unable to connect", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool Probe()
        {
            TcpClient client = null;
            Task connect = null;
            try
            {
                // With no network interface up, the probe returns at once without a DNS lookup or
                // a socket.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    return false;
                }

                client = new TcpClient();
                using var timer = new CancellationTokenSource(ProbeLimit);
                connect = client.ConnectAsync("reachability.example", 443, timer.Token).AsTask();
                // The probe waits up to the 2-second limit, then cancels and allows 250 ms more
                // for the cancellation to land, so the worst case is about 2.25 seconds.
                if (!Finished(connect, ProbeLimit))
                {
                    timer.Cancel();
                    if (!Finished(connect, TimeSpan.FromMilliseconds(250)))
                    {
                        // The fields are cleared so the finally block does not dispose a socket
                        // whose connect still owns it.
                        AbandonedConnect.Leave(client, connect, "Internet check stopped before the connection finished.");
                        client = null;
                        connect = null;
                        return false;
                    }
                }
                // A faulted or cancelled connect counts as offline even when Finished reported it
                // as finished.
                return connect.Status == TaskStatus.RanToCompletion && client.Connected;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Any connect still pending on an exception path is also detached instead of being
                // disposed mid-flight.
                if (client != null && connect != null && !connect.IsCompleted)
                {
                    AbandonedConnect.Leave(client, connect, "Internet check stopped before the connection finished.");
                }
                else if (client != null)
                {
                    DisposeClient(client);
                }
            }
        }

        /// <summary>
        /// Wait for the connect up to the limit; a connect that faulted counts as finished.
        /// </summary>
        private static bool Finished(Task connect, TimeSpan limit)
        {
            try
            {
                // Wait throws AggregateException when the task faulted or was cancelled; that
                // still counts as completed.
                return connect.Wait(limit);
            }
            catch (AggregateException)
            {
                return true;
            }
        }

        /// <summary>Dispose swallowing what a ruined connect leaves behind.</summary>
        private static void DisposeClient(TcpClient client)
        {
            try
            {
                client.Dispose();
            }
            catch (Exception)
            {
                // A socket that already failed can throw here; the instance is abandoned either way.
            }
        }
    }
}
