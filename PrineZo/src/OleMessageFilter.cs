using System.Runtime.InteropServices;

namespace PrineZo;

/// <summary>
/// IOleMessageFilter for an STA thread. It answers RPC_E_CALL_REJECTED /
/// RPC_E_SERVERCALL_RETRYLATER by retrying instead of throwing.
///
/// <para>When a call is rejected, the filter tells COM to retry after a backoff. The
/// wait is bounded by the deadline the caller pushed or, without one, by
/// <see cref="PowerPointCom.RetryBudget"/> counted from the first rejection.
/// https://learn.microsoft.com/en-us/windows/win32/api/objidl/nn-objidl-ioleMessageFilter</para>
///
/// <para>Register exactly once, on a thread you own, for the lifetime of that
/// thread. CoRegisterMessageFilter's docs: "Calling CoRegisterMessageFilter again
/// with a pointer to a different IOleMessageFilter object replaces the previously
/// registered filter" and "Calling the function with a NULL pointer revokes any
/// existing registration."</para>
/// </summary>
[ComVisible(true)]
public sealed class OleMessageFilter : IOleMessageFilter
{
    /// <summary>SERVERCALL_REJECTED: the callee will not accept the call now.</summary>
    public const int ServerCallRejected = 1;

    /// <summary>SERVERCALL_RETRYLATER: busy, and the caller may retry.</summary>
    public const int ServerCallRetryLater = 2;

    /// <summary>Any other value in RETRYAS: stop retrying.</summary>
    public const int Cancel = -1;

    /// <summary>
    /// Per-thread registration depth. Only the outermost scope installs and revokes
    /// the filter.
    /// </summary>
    [ThreadStatic]
    private static int _depth;

    /// <summary>
    /// Stacked deadlines. A child bound can only narrow the enclosing one.
    /// </summary>
    [ThreadStatic]
    private static int _deadlineDepth;

    /// <summary>Count of busy rejections since the last reset.</summary>
    [ThreadStatic]
    private static int _attempt;

    /// <summary>
    /// Deadline pushed by the caller for the current unit of work; default means none, and the
    /// filter then falls back to the budget counted from the first rejection.
    /// </summary>
    [ThreadStatic]
    private static DateTime _retryUntilUtc;

    /// <summary>When the current busy streak began (the local budget starts here).</summary>
    [ThreadStatic]
    private static DateTime _firstRejectUtc;

    /// <summary>When the last rejection came; a call made after it is a new call.</summary>
    [ThreadStatic]
    private static DateTime _lastRejectUtc;

    /// <summary>
    /// Installs the filter on this thread if it is an STA. Returns a scope that is safe
    /// to dispose exactly once. When the thread is not an STA, or the filter could not
    /// be installed, it returns an empty scope, so disposing it revokes nothing.
    /// </summary>
    public static IDisposable Register()
    {
        // Only a single-threaded apartment has a message filter, so any other thread gets a scope
        // that revokes nothing.
        if (IsStaThread() == false)
        {
            return EmptyScope.Instance;
        }

        // Nested calls on the same thread only raise the depth; a second install would replace the
        // filter already in place.
        if (_depth == 0 && TryInstall() == false)
        {
            return EmptyScope.Instance;
        }

        // The depth rises only after a successful install, so every counted scope has a real
        // registration behind it.
        _depth++;
        return new RegistrationScope();
    }

    /// <summary>
    /// Bounds the retries for the call the current thread is about to make. Nesting
    /// keeps the earliest deadline, so an inner wait can never outlive an outer bound.
    /// </summary>
    public static void PushDeadline(DateTime retryUntilUtc)
    {
        // A nested bound widens nothing: the earliest deadline wins.
        if (_deadlineDepth == 0 || retryUntilUtc < _retryUntilUtc)
        {
            _retryUntilUtc = retryUntilUtc;
        }
        // Each new bound restarts the backoff, so the first wait inside it is 200ms again.
        _attempt = 0;
        _deadlineDepth++;
    }

    /// <summary>Closes the innermost bound.</summary>
    public static void PopDeadline()
    {
        // An unbalanced pop clears the bound instead of driving the depth negative.
        if (_deadlineDepth <= 0)
        {
            _retryUntilUtc = default;
            _attempt = 0;
            return;
        }
        _deadlineDepth--;
        // The deadline survives while any outer bound is still open; only the outermost pop clears
        // it.
        if (_deadlineDepth == 0)
        {
            _retryUntilUtc = default;
            _attempt = 0;
        }
    }

    /// <summary>
    /// What to do about a refused call, given its RETRYAS value. A negative result
    /// means "stop" (it is handed back to the caller verbatim), a non-negative one is
    /// the number of milliseconds to wait before retrying, never past the deadline.
    /// </summary>
    public static int DecideRetry(int rejectType, DateTime retryUntilUtc, DateTime nowUtc, int attempt = 0)
    {
        // Only the two busy kinds are retried; any other RETRYAS value is cancelled at once.
        if (rejectType != ServerCallRejected && rejectType != ServerCallRetryLater)
        {
            return Cancel;
        }
        if (retryUntilUtc != default && nowUtc >= retryUntilUtc)
        {
            return Cancel;
        }
        // Example: attempt 2 gives 800ms, but with 300ms left before the deadline the result is
        // 300.
        var delay = PowerPointCom.Backoff(attempt).TotalMilliseconds;
        if (retryUntilUtc == default)
        {
            return (int)delay;
        }

        // Less than a whole millisecond left truncates to zero, which counts as expired and
        // cancels instead of asking COM to retry immediately.
        var remaining = (int)Math.Max(0, (retryUntilUtc - nowUtc).TotalMilliseconds);
        return remaining == 0 ? Cancel : (delay < remaining ? (int)delay : remaining);
    }

    int IOleMessageFilter.HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo)
    {
        // SERVERCALL_ISHANDLED: we are willing to take the call.
        return 0;
    }

    int IOleMessageFilter.RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType)
    {
        // Without a pushed deadline, the budget starts at the first rejection of this streak and
        // is kept in _firstRejectUtc for later rejections of the same call.
        var retryUntilUtc = _retryUntilUtc;
        if (retryUntilUtc == default)
        {
            // dwTickCount counts from when the call was made, so a call made after the last
            // rejection is a new call with a budget of its own. The 100ms allow for the clocks'
            // coarse steps; the backoff before a retry is 200ms or more.
            var nowUtc = DateTime.UtcNow;
            if (_firstRejectUtc == default || nowUtc.AddMilliseconds(-dwTickCount) > _lastRejectUtc.AddMilliseconds(100))
            {
                _firstRejectUtc = nowUtc;
                _attempt = 0;
            }
            _lastRejectUtc = nowUtc;
            retryUntilUtc = _firstRejectUtc + PowerPointCom.RetryBudget;
        }

        var decision = DecideRetry(dwRejectType, retryUntilUtc, DateTime.UtcNow, _attempt);
        // Giving up resets the streak, so the next refused call starts a fresh budget and backoff.
        if (decision < 0)
        {
            _attempt = 0;
            _firstRejectUtc = default;
            return decision;
        }

        _attempt++;
        return decision;
    }

    int IOleMessageFilter.MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType)
    {
        // PENDINGMSG_WAITDEFPROCESS: keep waiting and let default processing handle the message.
        return 2;
    }

    /// <summary>
    /// Every scope decrements the depth, but only the last one clears the per-thread retry state
    /// and unregisters.
    /// </summary>
    private static void Revoke()
    {
        if (_depth <= 0)
        {
            return;
        }

        _depth--;
        if (_depth > 0)
        {
            return;
        }

        _retryUntilUtc = default;
        _deadlineDepth = 0;
        _attempt = 0;
        _firstRejectUtc = default;

        try
        {
            // Passing a null pointer revokes the registration; the filter it returns carries a
            // reference that must be released.
            CoRegisterMessageFilter(IntPtr.Zero, out var old);
            if (old != IntPtr.Zero)
            {
                Marshal.Release(old);
            }
        }
        catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException or COMException)
        {
            // Nothing registered, nothing to revoke.
        }
    }

    /// <summary>
    /// Installs a new instance as the apartment's filter. Native failure is not fatal:
    /// without a filter a refused call fails as a busy error instead of crashing the host.
    /// </summary>
    private static bool TryInstall()
    {
        var pointer = IntPtr.Zero;
        try
        {
            // GetComInterfaceForObject adds a reference that this method owns; registration takes
            // its own, so the finally releases this one whether or not it succeeds.
            pointer = Marshal.GetComInterfaceForObject(new OleMessageFilter(), typeof(IOleMessageFilter));
            var result = CoRegisterMessageFilter(pointer, out var old);
            if (old != IntPtr.Zero)
            {
                Marshal.Release(old);
            }
            // A nonzero HRESULT means the filter is not installed, and Register then leaves the
            // depth unchanged.
            return result == 0;
        }
        catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException or COMException or InvalidCastException or PlatformNotSupportedException)
        {
            return false;
        }
        finally
        {
            if (pointer != IntPtr.Zero)
            {
                Marshal.Release(pointer);
            }
        }
    }

    /// <summary>A failed read of the apartment state is treated as not an STA.</summary>
    private static bool IsStaThread()
    {
        try
        {
            // GetApartmentState is read on the current thread, so this checks the thread that is
            // registering.
            return Thread.CurrentThread.GetApartmentState() == ApartmentState.STA;
        }
        catch (ThreadStateException)
        {
            return false;
        }
    }

    [DllImport("ole32.dll")]
    private static extern int CoRegisterMessageFilter(IntPtr newFilter, out IntPtr oldFilter);

    private sealed class RegistrationScope : IDisposable
    {
        private bool _disposed;

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            Revoke();
        }
    }

    private sealed class EmptyScope : IDisposable
    {
        /// <summary>No state to release, so one shared instance serves every empty scope.</summary>
        public static readonly EmptyScope Instance = new();

        public void Dispose()
        {
        }
    }
}
