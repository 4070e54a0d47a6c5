using System;

namespace PrineZo;

/// <summary>
/// One timer as reported by GET /v1/timers: its position, uuid and name.
/// </summary>
public sealed class ProPresenterTimerRef
{
    public int Index { get; init; }
    public string Uuid { get; init; } = "";
    public string Name { get; init; } = "";

    /// <summary>The uuid the timer control endpoints accept; the name when there is no uuid.</summary>
    public string Identifier => (Uuid ?? "").Trim() is { Length: > 0 } uuid ? uuid : (Name ?? "").Trim();
}

/// <summary>
/// What the church clock should be reading right now, with a signature that
/// identifies the state in the log.
/// </summary>
public sealed class ServiceTimerCommand
{
    /// <summary>True while the timers should run.</summary>
    public bool Engage { get; init; }
    public bool Countdown { get; init; }
    public int CountdownSeconds { get; init; }
    public bool Elapsed { get; init; }
    public int ElapsedSeconds { get; init; }
    public string Signature { get; init; } = "";
}

/// <summary>
/// One HTTP step toward driving a timer.
/// </summary>
public sealed class ProPresenterTimerCall
{
    public string Method { get; init; } = "GET";
    public string Path { get; init; } = "";
    public string Body { get; init; } = "";

    /// <summary>Start the timer once this call has succeeded.</summary>
    public bool StartAfter { get; init; }

    /// <summary>Press reset before start.</summary>
    public bool ResetBeforeStart { get; init; }

    /// <summary>Explicit timer id for this call; empty falls back to the first timer in the response.</summary>
    public string OperateId { get; init; } = "";
}
