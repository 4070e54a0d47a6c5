using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace PrineZo;

/// <summary>
/// For a bounded probe that times out, is cancelled or closes its socket: after
/// ConnectAsync(connect) has been left running, and the socket is then closed, the
/// pending connect task faults — on the thread pool, with nobody listening — each
/// time the probe runs, until the process exits. Keeps such a probe from leaving a
/// log of second-chance "Connecting failed" exceptions behind.
/// </summary>
public static class AbandonedConnect
{
    /// <summary>True when <paramref name="ex"/> (and the inner exceptions and flattened aggregate members beneath it) are nothing but the abandoned-connect messengers: a dead socket or a cancellation.</summary>
    public static bool IsOnly(Exception? ex)
    {
        // A null exception is not an abandoned connect, so callers do not treat "no error" as one
        // to ignore.
        if (ex is null)
            return false;

        return ChainIsAbandoned(ex);
    }

    /// <summary>Stop waiting on <paramref name="connect"/> after closing the probe's socket, so it does not fault alone and unread.</summary>
    public static void Leave(TcpClient client, Task connect, string message)
    {
        // The connect task is observed before the socket is closed, so the fault that closing
        // causes already has a reader.
        ObservedTasks.Observe(connect, message);

        try
        {
            client.Dispose();
        }
        catch (Exception ex)
        {
            // A failure while closing is logged as a warning and not thrown, so leaving a probe
            // never fails the caller.
            SimpleFileLogger.WriteWarning("A network probe could not close its socket.", ex);
        }
    }

    private static bool ChainIsAbandoned(Exception? ex)
    {
        // The end of a chain of messengers.
        if (ex is null)
            return true;

        // Flatten before unwrapping: one aggregate may bury several outer exceptions
        // whose only children are the messengers we want to ignore.
        if (ex is AggregateException aggregate)
        {
            var flat = aggregate.Flatten();
            // An aggregate with no members is not counted as abandoned.
            if (flat.InnerExceptions.Count == 0)
                return false;

            foreach (var inner in flat.InnerExceptions)
            {
                // Every child must itself be an abandoned-connect messenger or a tree of them —
                // a wrapper whose children include something unrelated is not ours to ignore.
                if (!IsAbandonedType(inner) || !ChainIsAbandoned(inner.InnerException))
                    return false;
            }

            return true;
        }

        // A handled branch may still carry InnerException (ObjectDisposedException → SocketException).
        if (IsAbandonedType(ex))
            return ChainIsAbandoned(ex.InnerException);

        return false;
    }

    private static bool IsAbandonedType(Exception ex)
    {
        // IOException is included because a socket closed during a connect can surface as one.
        return ex is SocketException or OperationCanceledException or ObjectDisposedException or System.IO.IOException;
    }
}
