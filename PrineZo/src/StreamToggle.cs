namespace PrineZo;

/// <summary>
/// Enabled means the button takes clicks; ShowsLive picks the on-air look; UsesStopTip picks the
/// tooltip that warns a click will stop the stream.
/// </summary>
public readonly record struct StreamToggleView(
    bool Enabled,
    bool ShowsLive,
    bool UsesStopTip);

/// <summary>
/// Decides what one button on the control bar does while OBS is connecting,
/// live, or stopping.
///
/// The button sits left of the Broadcast Monitor window: the button's right
/// edge plus the gap meets the window's left edge.
///
/// It labels the button for what will happen on the next click, or for what
/// is in progress while OBS is connecting or stopping.
/// </summary>
public static class StreamToggle
{
    /// <summary>Left of the control bar. Sits just left of the monitor window.</summary>
    public const int ToggleLeft = 632;

    /// <summary>Wide enough for READY NOW and the others. Reads from across
    /// a sanctuary, so the size is a feature, not decoration.</summary>
    public const int ButtonWidth = 200;

    /// <summary>Gap between the button and the Broadcast Monitor window.</summary>
    public const int Gap = 12;

    /// <summary>The control bar's button row.</summary>
    public const int RowY = 168;

    /// <summary>
    /// Where the left edge of the Broadcast Monitor window stands. The button
    /// ends here, so nothing can overlap the window.
    /// </summary>
    public static int MonitorLeft => 844;

    /// <summary>
    /// Reads the phase OBS is in. `stateText` is LorleVel's own label -- it
    /// says RECONNECTING while the link is being retried. A surprise OBS exit
    /// looks like RECONNECTING for a while, and an operator has to be able
    /// to stop a broadcast that is only in the middle of being lost.
    /// </summary>
    public static StreamTogglePhase FromOutput(
        OBSWebsocketDotNet.Types.OutputState state,
        string? stateText,
        bool isActive)
    {
        // The label check runs before the output state, so a retried link overrides whatever state
        // OBS last sent.
        if (IsReconnecting(stateText))
        {
            // A stream that is still running while the link is retried must stay stoppable;
            // otherwise the retry is treated as a start in progress.
            return isActive
                ? StreamTogglePhase.Stop
                : StreamTogglePhase.Starting;
        }

        // Each OBS output state maps to the next action the button offers, not to the state's own
        // name.
        switch (state)
        {
            case OBSWebsocketDotNet.Types.OutputState.OBS_WEBSOCKET_OUTPUT_STARTING:
                return StreamTogglePhase.Starting;
            case OBSWebsocketDotNet.Types.OutputState.OBS_WEBSOCKET_OUTPUT_STARTED:
            // A reconnecting or reconnected output is still on the air, so it offers Stop rather
            // than a fresh start.
            case OBSWebsocketDotNet.Types.OutputState.OBS_WEBSOCKET_OUTPUT_RECONNECTING:
            case OBSWebsocketDotNet.Types.OutputState.OBS_WEBSOCKET_OUTPUT_RECONNECTED:
                return StreamTogglePhase.Stop;
            case OBSWebsocketDotNet.Types.OutputState.OBS_WEBSOCKET_OUTPUT_STOPPING:
                return StreamTogglePhase.Stopping;
            case OBSWebsocketDotNet.Types.OutputState.OBS_WEBSOCKET_OUTPUT_STOPPED:
                return StreamTogglePhase.Start;
            default:
                // Any state not listed falls back to the running flag, so an unknown state never
                // locks the button.
                return isActive
                    ? StreamTogglePhase.Stop
                    : StreamTogglePhase.Start;
        }
    }

    /// <summary>
    /// Falls back to the running flag when LorleVel has not yet had a fresh
    /// reading from OBS. A link that is being retried reads as Starting.
    /// </summary>
    public static StreamTogglePhase FromStatus(bool isActive, bool isReconnecting)
    {
        // Active is checked first: a running stream offers Stop even while the link is being
        // retried.
        if (isActive) return StreamTogglePhase.Stop;
        if (isReconnecting) return StreamTogglePhase.Starting;
        return StreamTogglePhase.Start;
    }

    /// <summary>
    /// Enabled is true only for Start and Stop, so both in-between phases refuse clicks until OBS
    /// settles.
    /// </summary>
    public static StreamToggleView Describe(StreamTogglePhase phase)
    {
        switch (phase)
        {
            case StreamTogglePhase.Starting:
                // The press already happened. It goes green again when the
                // stream is on the air or fails.
                return new StreamToggleView(false, true, false);
            case StreamTogglePhase.Stop:
                return new StreamToggleView(true, true, true);
            case StreamTogglePhase.Stopping:
                // Stopping keeps the live look and the stop tip, because the church is on the air
                // until the stop is confirmed.
                return new StreamToggleView(false, true, true);
            default:
                // Start, and any value outside the enum, shows an idle, clickable button.
                return new StreamToggleView(true, false, false);
        }
    }

    /// <summary>
    /// READY NOW starts a stream, and a running stream offers a way to stop.
    /// While OBS is already working on the stream, clicking enough times must
    /// not make the church's broadcast flutter on and off. Stopping asks the
    /// operator, because a stop drops the church off the air.
    /// </summary>
    public static StreamToggleCommand Command(StreamTogglePhase phase)
    {
        // Only the two settled phases act; Starting and Stopping return Ignore, so repeated clicks
        // cannot start and stop the stream in turn.
        switch (phase)
        {
            case StreamTogglePhase.Start:
                return StreamToggleCommand.Start;
            case StreamTogglePhase.Stop:
                return StreamToggleCommand.ConfirmStop;
            default:
                return StreamToggleCommand.Ignore;
        }
    }

    /// <summary>What the button says, as plain text so it is testable.</summary>
    public static string Caption(
        StreamTogglePhase phase,
        string start,
        string starting,
        string stop,
        string stopping)
    {
        // Any phase not listed, including Start, gets the start caption.
        switch (phase)
        {
            case StreamTogglePhase.Starting: return starting;
            case StreamTogglePhase.Stop: return stop;
            case StreamTogglePhase.Stopping: return stopping;
            default: return start;
        }
    }

    /// <summary>
    /// The start request returned, but OBS rejected or could not issue it.
    /// The button has to leave Starting or it waits for a success event that
    /// will never come.
    /// </summary>
    public static StreamTogglePhase AfterStartFailed() => StreamTogglePhase.Start;

    /// <summary>
    /// Prefers the real reason OBS reported, because "failed" with no words
    /// left the operator watching the button spring back with nothing to act
    /// on -- and no way to know whether the broadcast had gone out at all.
    /// </summary>
    public static string FailureReason(System.Exception? error, string? fallback)
    {
        // A message that is only whitespace counts as missing, so the fallback is used instead of
        // a blank reason.
        var reason = error?.Message?.Trim() ?? "";
        if (reason.Length > 0) return reason;
        return fallback ?? "";
    }

    /// <summary>
    /// An attempt to stop OBS ended without a confirmed stop event. Assume the
    /// stop still needs to be retried rather than certifying that OBS is cold.
    /// </summary>
    public static StreamTogglePhase AfterStopFailed() => StreamTogglePhase.Stop;

    /// <summary>
    /// Clicking READY NOW asks OBS to start. A destination that was rejected,
    /// or an endpoint that is already in use, leaves OBS Stopped rather than
    /// Starting, so a start that was being awaited and reads as Start was
    /// rejected.
    /// </summary>
    public static bool StartWasRejected(
        bool awaitingStart,
        StreamTogglePhase reported)
        => awaitingStart && reported == StreamTogglePhase.Start;

    /// <summary>
    /// A null label is never a reconnect. The match ignores case and finds the word anywhere, so
    /// "Reconnecting..." matches too.
    /// </summary>
    private static bool IsReconnecting(string? stateText)
        => stateText is not null
           && stateText.Contains("RECONNECTING", System.StringComparison.OrdinalIgnoreCase);
}
