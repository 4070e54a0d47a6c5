using System.Globalization;

namespace PrineZo.Camera;

/// <summary>Where and how large the subject should sit in the picture, as fractions of the frame.</summary>
public sealed class FramingGoal
{
    public FramingMode Mode { get; init; }
    /// <summary>
    /// Group framing keeps this 0.8 fill; the preset changes only centring height and tolerances.
    /// </summary>
    public double GroupFill { get; init; } = 0.8;
    public double CenterX { get; init; } = 0.5;
    /// <summary>
    /// Slightly above middle for one person; the Group preset centres at 0.5.
    /// </summary>
    public double CenterY { get; init; } = 0.42;
    public double SubjectHeight { get; init; } = 0.22;
    /// <summary>
    /// Distances from the goal within this fraction of the frame count as framed.
    /// </summary>
    public double CenterTolerance { get; init; } = 0.07;
    public double SizeTolerance { get; init; } = 0.3;
    public double EdgeMargin { get; init; } = 0.03;

    /// <summary>
    /// Defaults as declared, including the default Mode.
    /// </summary>
    public static readonly FramingGoal SinglePerson = new();

    public static readonly FramingGoal Group = new()
    {
        Mode = FramingMode.Group,
        CenterY = 0.5,
        CenterTolerance = 0.08,
        SizeTolerance = 0.2,
        EdgeMargin = 0.05,
    };
}

/// <summary>A single pan or tilt command: the direction, and how long the motor is left on.</summary>
public readonly record struct MotorPulse(CameraMove Move, int Milliseconds);

/// <summary>
/// One framing decision: what it asks the motors to do, how long, and <em>why</em>.
///
/// <see cref="Reason"/> is the point of this type: logging the decision shows whether the camera
/// lost the person, found nobody, or was waiting to be sure.
/// </summary>
public sealed class FramingStep
{
    /// <summary>The action the caller should make on the motors.</summary>
    public FramingAction Action { get; init; }

    /// <summary>For <see cref="FramingAction.Zoom"/>: positive to zoom in.</summary>
    public double ZoomFraction { get; init; }

    /// <summary>The motor pulses this step asks for.</summary>
    public IReadOnlyList<MotorPulse> Pulses { get; init; } = Array.Empty<MotorPulse>();

    public override string ToString()
    {
        string pulses = string.Join(", ", Pulses.Select(p => $"{p.Move} {p.Milliseconds} ms"));
        // Example: "Pan [Left 200 ms] (subject left of centre)". The zoom amount is shown only for
        // Zoom steps.
        return $"{Action}{(pulses.Length > 0 ? $" [{pulses}]" : "")}"
             + $"{(Action == FramingAction.Zoom ? $" to {ZoomFraction.ToString("0.00", CultureInfo.InvariantCulture)}" : "")}"
             + $" ({Reason})";
    }

    /// <summary>The one face this step moves toward, or null for search and hold.</summary>
    public FaceBox? Subject { get; init; }

    /// <summary>In one sentence, so a log line shows the camera's reasoning at a glance.</summary>
    public string Reason { get; init; } = "";
}

public sealed class AutoFramerOptions
{
    /// <summary>
    /// Pulse durations are meant to fall between these two limits, in milliseconds.
    /// </summary>
    public int MinPulseMs { get; init; } = 100;
    public int MaxPulseMs { get; init; } = 400;

    public double StartDegreesPerMs { get; init; } = 0.012;
    public int MoveSpeed { get; init; } = 8;
    public double Gain { get; init; } = 0.7;
    public int FullZoomMs { get; init; } = 3000;

    public TimeSpan MaxTime { get; init; } = TimeSpan.FromSeconds(20);

    /// <summary>
    /// Limits on how long framing may go on, and how many times the subject may be lost.
    /// </summary>
    public int MaxSteps { get; init; } = 14;
    public int LostLimit { get; init; } = 3;
}
