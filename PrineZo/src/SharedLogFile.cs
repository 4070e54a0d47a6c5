using System.Collections.Generic;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// Serialises writes to the one shared daily log across processes.
///
/// <para><see cref="SimpleFileLogger.LogFilePath"/> is derived from the date alone, so
/// every process that shares a data folder writes the same file for the rest of the
/// day. A process-local lock cannot stop two processes from interleaving
/// [File.AppendAllText] calls and tearing a line in half.</para>
///
/// <para>This is a named mutex, so it spans every process in the session. The
/// in-process lock is left in place and still orders writes between threads within a
/// process; the two layers cover different boundaries.</para>
///
/// <para>The write itself is unchanged, because each caller formats its own line.</para>
/// </summary>
public static class SharedLogFile
{
    /// <summary>
    /// Local\ keeps the mutex within the session, so an account in another session
    /// cannot take the name and block logging.
    /// </summary>
    public const string MutexName = "Local\\LorleVel.PrineZo.DailyLog";

    /// <summary>
    /// Bounds the wait for another process; after it expires the line is dropped.
    /// </summary>
    public static readonly TimeSpan WaitLimit = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Identity is read once per process and reused for every write.
    /// </summary>
    private static readonly Lazy<bool> Elevated = new(IsElevated);

    // Lines waiting for the pool thread, written in order.
    private static readonly Queue<(string Path, string Text)> Pending = new();
    /// <summary>
    /// 1 while a drain is scheduled or running; read and written only under the Pending lock.
    /// </summary>
    private static int _draining;

    /// <summary>True only for an administrator or SYSTEM token.</summary>
    private static bool IsElevated()
    {
        if (OperatingSystem.IsWindows() == false)
        {
            return false;
        }

        try
        {
            using var identity = WindowsIdentity.GetCurrent();
            return identity.IsSystem
                || new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
        }
        catch (Exception)
        {
            // Identity cannot be read, so the stricter path is taken.
            return true;
        }
    }

    /// <summary>
    /// Appends a line, waiting at most <see cref="WaitLimit"/> for the other process.
    ///
    /// <para>A peer holding the mutex would stall a thread that pumps messages. So when
    /// [SynchronizationContext.Current] is a [WindowsFormsSynchronizationContext] the
    /// line is queued and the call returns at once, and the queue is written on a
    /// thread-pool thread. From a worker thread the write is immediate.</para>
    /// </summary>
    public static void Append(string path, string text)
    {
        // Empty input writes nothing and takes no mutex.
        if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(text))
        {
            return;
        }

        if (SynchronizationContext.Current is WindowsFormsSynchronizationContext
            // Order, not just expense. Once any line is pending, every later line must join
            // the queue, or it reaches the file first and the reader sees lines out of
            // sequence.
            || QueueIsBusy())
        {
            Enqueue(path, text);
            return;
        }

        AppendNow(path, text);
    }

    private static bool QueueIsBusy()
    {
        lock (Pending)
        {
            // A drain still running counts as busy even when the queue is momentarily empty,
            // because its current line may not be written yet.
            return _draining != 0 || Pending.Count > 0;
        }
    }

    /// <summary>Writes the line at once, bypassing the queue.</summary>
    public static void AppendImmediate(string path, string text)
    {
        // The queue is skipped, so this line may reach the file ahead of lines still pending.
        if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(text))
        {
            return;
        }

        AppendNow(path, text);
    }

    private static void AppendNow(string path, string text)
    {
        var acquired = false;
        Mutex? mutex = null;
        try
        {
            var directory = Path.GetDirectoryName(path);
            if (string.IsNullOrEmpty(directory) == false)
            {
                // The directory is created before the mutex is taken, so this file-system work
                // happens outside the lock.
                Directory.CreateDirectory(directory);
            }

            // Each write opens its own handle to the named mutex, and the finally disposes it;
            // false means it is not owned on creation.
            mutex = new Mutex(false, MutexName);
            try
            {
                // WaitOne false means the timeout passed; the line is dropped and nothing is
                // released.
                acquired = mutex.WaitOne(WaitLimit);
            }
            catch (AbandonedMutexException)
            {
                // The previous owner died inside its critical section. Ownership is real, so write.
                acquired = true;
            }

            if (acquired == false)
            {
                return;
            }

            // Elevated only, by design. Under an administrator or SYSTEM token a path
            // that PrivilegedPathGuard does not accept drops the line rather than
            // following it, because this writer has no caller to report to.
            if (Elevated.Value && PrivilegedPathGuard.IsSingleLinkFile(path, out _) == false)
            {
                // The mutex is still held here, and the finally releases it.
                return;
            }

            File.AppendAllText(path, text);
        }
        catch (Exception)
        {
            // Logging must never take the caller down, and a failed write here has
            // nowhere better to go: the file it would be reported to may be the one
            // that could not be written.
        }
        finally
        {
            // Only an acquired mutex is released, because ReleaseMutex on an unowned mutex throws.
            if (acquired && mutex != null)
            {
                try
                {
                    mutex.ReleaseMutex();
                }
                catch (ApplicationException)
                {
                    // Released already, which is the state this block wants anyway.
                }
            }
            mutex?.Dispose();
        }
    }

    private static void Enqueue(string path, string text)
    {
        bool start;
        lock (Pending)
        {
            Pending.Enqueue((path, text));
            // Only the caller that finds no drain running schedules one, so at most one drain runs
            // at a time.
            start = _draining == 0;
            _draining = 1;
        }

        if (start)
        {
            // Written on a pool thread, so the UI thread never waits on the mutex.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                // Lines are taken one at a time under the lock and written outside it, so Enqueue
                // never waits for a file write.
                Drain();
            });
        }
    }

    private static void Drain()
    {
        while (true)
        {
            (string Path, string Text) next;
            lock (Pending)
            {
                if (Pending.Count == 0)
                {
                    // Cleared under the same lock Enqueue makes its decision under, so a
                    // line arriving now either starts the next drain or lands in a queue
                    // already being emptied. Never both, and never neither.
                    _draining = 0;
                    return;
                }

                next = Pending.Dequeue();
            }

            // The wait for the mutex stays bounded, and a line that cannot be written
            // is given up rather than retried forever.
            AppendNow(next.Path, next.Text);
        }
    }
}
