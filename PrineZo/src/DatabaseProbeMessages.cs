/*
 * Maps a failed database connection attempt to one of a fixed set of user-facing messages.
 * ForMySqlNumber checks a driver error number and falls back to scanning the exception chain,
 * while ForException uses only the chain. Both scan the chain through Walk, which visits the
 * exception and its inner exceptions breadth first. In both, a missing-assembly error anywhere in
 * that chain is checked before any other case, so it wins over every other result.
 */
using System.Globalization;
using System.Net.Sockets;
using System.Reflection;

namespace PrineZo;

/// <summary>
/// Turns a database failure into one plain message.
/// </summary>
public static class DatabaseProbeMessages
{
    public const string Testing = "Testing…";
    public const string Worked = "The connection worked.";
    public const string EnterFields = "Enter the server, database, user, and password, then press Test Connection.";
    public const string MissingProgramFile =
        "LorleVel™ is missing a program file. Close LorleVel™ and rebuild or reinstall.";
    public const string WrongSignIn =
        "LorleVel™ could not sign in. Check the user and password.";
    public const string CannotReach =
        "LorleVel™ could not reach that server. Check the server and port.";
    public const string DatabaseNotFound =
        "LorleVel™ could not find that database. Check the database name.";
    public const string Other =
        "LorleVel™ could not open that database. Check the server, port, user, and password.";

    public const int TimeoutSeconds = 15;

    /// <summary>
    /// Checks run in a fixed order and the first match wins. The order is a missing-assembly error
    /// in the chain, then the sign-in numbers, the database-name number, the listed reach numbers,
    /// and last a socket, timeout or cancellation anywhere in the chain. For example, error 9999
    /// with an inner SocketException gives CannotReach, while 9999 with no such inner exception
    /// gives the fallback text naming 9999.
    /// </summary>
    public static string ForMySqlNumber(int errorNumber, Exception? exception)
    {
        if (exception != null && IsMissingProgramFile(exception))
        {
            return MissingProgramFile;
        }

        if (errorNumber == 1045 || errorNumber == 1044)
        {
            return WrongSignIn;
        }

        if (errorNumber == 1049)
        {
            return DatabaseNotFound;
        }

        if (errorNumber == 2002 || errorNumber == 2003 || errorNumber == 2006 || errorNumber == 2013
            || errorNumber == 1042 || errorNumber == 1130 || errorNumber == 1129
            || errorNumber == 1053)
        {
            return CannotReach;
        }

        if (exception != null && IsReachFailure(exception))
        {
            return CannotReach;
        }

        // The invariant culture keeps the number's text the same whatever the user's regional
        // settings are.
        return "LorleVel™ could not open that database. MySQL reported error "
            + errorNumber.ToString(CultureInfo.InvariantCulture) + ".";
    }

    /// <summary>
    /// A null exception gives the general Other message instead of throwing.
    /// </summary>
    public static string ForException(Exception? exception)
    {
        if (exception == null)
        {
            return Other;
        }

        if (IsMissingProgramFile(exception))
        {
            return MissingProgramFile;
        }

        return IsReachFailure(exception) ? CannotReach : Other;
    }

    private static bool IsMissingProgramFile(Exception exception)
    {
        return Walk(exception).Any(item =>
            item is FileNotFoundException or FileLoadException or BadImageFormatException
            or DllNotFoundException or TypeLoadException or ReflectionTypeLoadException);
    }

    private static bool IsReachFailure(Exception exception)
    {
        return Walk(exception).Any(item =>
            item is SocketException or TimeoutException or OperationCanceledException);
    }

    /// <summary>
    /// Walks the chain breadth first through a queue. An AggregateException adds all of its
    /// InnerExceptions, and any other exception adds its single InnerException. The guard stops
    /// after 12 items, so a very long or looping chain still ends. Because items are yielded
    /// lazily, the Any calls above stop at the first match.
    /// </summary>
    private static IEnumerable<Exception> Walk(Exception exception)
    {
        var pending = new Queue<Exception>();
        pending.Enqueue(exception);
        var guard = 0;
        while (pending.Count > 0 && guard++ < 12)
        {
            var current = pending.Dequeue();
            yield return current;
            if (current is AggregateException aggregate)
            {
                foreach (var inner in aggregate.InnerExceptions)
                {
                    pending.Enqueue(inner);
                }
            }
            else if (current.InnerException != null)
            {
                pending.Enqueue(current.InnerException);
            }
        }
    }
}
