using System;

namespace LorleVel.HostedDb;

/// <summary>Records what the portal does, in a place its people can read back.</summary>
public interface ILicenseLog
{
    /// <summary>One informational line: a sale, a webhook step, the heartbeat.</summary>
    void Info(string message);

    /// <summary>Something expected, recorded so support can see it, and not a failure.</summary>
    void Expected(string message);

    /// <summary>An unexpected failure, with the exception that caused it when there is one.</summary>
    void Unexpected(string message, Exception? exception = null);
}
