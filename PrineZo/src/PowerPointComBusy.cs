using System.Runtime.InteropServices;

namespace PrineZo;

/// <summary>Recognising PowerPoint's busy refusal, which needs no Office on this PC.</summary>
public static partial class PowerPointCom
{
    /// <summary>RPC_E_CALL_REJECTED 0x80010001.</summary>
    public const int RpcECallRejected = unchecked((int)0x80010001);

    /// <summary>RPC_E_SERVERCALL_RETRYLATER 0x8001010A.</summary>
    public const int RpcEServerCallRetryLater = unchecked((int)0x8001010A);

    /// <summary>True only for the cross-process busy refusal.</summary>
    public static bool IsBusy(Exception exception)
    {
        // A null exception is not busy.
        if (exception is null)
        {
            return false;
        }

        // AggregateException carries no HResult of its own, so its inner exceptions are checked individually.
        if (exception is AggregateException aggregate)
        {
            // Flatten lifts inner exceptions out of nested aggregates, so a busy refusal at any
            // depth is found.
            foreach (var inner in aggregate.Flatten().InnerExceptions)
            {
                if (IsBusy(inner))
                {
                    return true;
                }
            }

            return MentionsBusy(aggregate.Message);
        }

        for (Exception? current = exception; current is not null; current = current.InnerException)
        {
            if (IsBusyHresult(current.HResult))
            {
                return true;
            }

            // A COMException can carry its code in ErrorCode, so that is checked as well as
            // HResult.
            if (current is COMException com && IsBusyHresult(com.ErrorCode))
            {
                return true;
            }

            // Some wrappers keep only the text, so the message is checked at every level of the
            // chain.
            if (MentionsBusy(current.Message))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when the exception is a busy refusal or the text reports one, such as
    /// "Call was rejected by callee". Such text carries no COM code, so it has to be
    /// recognised from the message.
    /// </summary>
    public static bool IsExpectedBusy(string? message, Exception? exception)
    {
        return IsBusy(exception) || MentionsBusy(message);
    }

    private static bool IsBusyHresult(int hresult)
    {
        return hresult == RpcECallRejected || hresult == RpcEServerCallRetryLater;
    }

    private static bool MentionsBusy(string? text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }

        return text.Contains("RPC_E_CALL_REJECTED", StringComparison.OrdinalIgnoreCase)
            || text.Contains("RPC_E_SERVERCALL_RETRYLATER", StringComparison.OrdinalIgnoreCase)
            || text.Contains("80010001", StringComparison.OrdinalIgnoreCase)
            || text.Contains("8001010A", StringComparison.OrdinalIgnoreCase)
            || text.Contains("Call was rejected by callee", StringComparison.OrdinalIgnoreCase)
            || text.Contains("PowerPoint is busy", StringComparison.OrdinalIgnoreCase);
    }
}
