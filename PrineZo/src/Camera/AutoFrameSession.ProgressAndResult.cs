
namespace PrineZo.Camera;

/// <summary>The camera clock of the real world.</summary>
public sealed class SystemCameraClock : ICameraClock
{
    /// <summary>
    /// Starts when the clock is made, so Elapsed counts from its construction.
    /// </summary>
    private readonly System.Diagnostics.Stopwatch _watch = System.Diagnostics.Stopwatch.StartNew();
    public TimeSpan Elapsed => _watch.Elapsed;
    /// <summary>
    /// Cancellation ends the wait with an OperationCanceledException from Task.Delay.
    /// </summary>
    public Task DelayAsync(TimeSpan wait, CancellationToken cancellationToken) => Task.Delay(wait, cancellationToken);
}

/// <summary>One thing the camera session reports while it works, for the page that says what is happening.</summary>
public sealed class AutoFrameProgress
{
    /// <summary>What is happening.</summary>
    public AutoFrameStage Stage { get; init; }

    /// <summary>The picture the camera just sent back.</summary>
    public byte[]? PreviewJpeg { get; init; }

    /// <summary>The faces found in that picture.</summary>
    public IReadOnlyList<FaceBox> Faces { get; init; } = Array.Empty<FaceBox>();

    /// <summary>The faces being framed.</summary>
    public IReadOnlyList<FaceBox> Members { get; init; } = Array.Empty<FaceBox>();

    /// <summary>The face or group being worked on.</summary>
    public FaceBox? Subject { get; init; }

    /// <summary>One person or a group.</summary>
    public FramingMode Mode { get; init; }

    /// <summary>How many faces the picture showed in all.</summary>
    public int PeopleSeen { get; init; }
}

/// <summary>What a framing session ended with.</summary>
public sealed class AutoFrameResult
{
    /// <summary>
    /// How the session ended; the photo fields may be null when no photo was taken.
    /// </summary>
    public AutoFrameOutcome Outcome { get; init; }

    /// <summary>The cropped photo, as bytes.</summary>
    public byte[]? PhotoJpeg { get; init; }

    /// <summary>The same photo as pixels, for the caller that works in pixels.</summary>
    public FramePixels? PhotoPixels { get; init; }

    /// <summary>Where the photo was cut from the picture.</summary>
    public PartRect Crop { get; init; }

    /// <summary>Turns and zooms the camera had to make.</summary>
    public int Steps { get; init; }

    /// <summary>How long it took.</summary>
    public TimeSpan Elapsed { get; init; }

    /// <summary>One person or a group.</summary>
    public FramingMode Mode { get; init; }

    /// <summary>The faces in the picture the photo was cut from.</summary>
    public IReadOnlyList<FaceBox> Faces { get; init; } = Array.Empty<FaceBox>();

    /// <summary>Why, in one short line for the page that says what happened.</summary>
    public string Detail { get; init; } = "";

    /// <summary>The shots taken once the frame was set.</summary>
    public IReadOnlyList<BurstShot> Burst { get; init; } = Array.Empty<BurstShot>();

    /// <summary>Whether the camera had to look around to find the person.</summary>
    public bool Searched { get; init; }

    /// <summary>Which shot of the burst was the one kept (0 = the first).</summary>
    public int KeptShot { get; init; }
}

/// <summary>What the session may spend, and how it frames.</summary>
public sealed class AutoFrameOptions
{
    /// <summary>Wait after a camera command, before the next picture.</summary>
    public TimeSpan Settle { get; init; } = TimeSpan.FromMilliseconds(800);

    /// <summary>How long to wait for a zoom to finish.</summary>
    public TimeSpan ZoomWait { get; init; } = TimeSpan.FromSeconds(4);

    /// <summary>Pause between two pictures when checking the camera has stopped.</summary>
    public TimeSpan StillInterval { get; init; } = TimeSpan.FromMilliseconds(150);

    /// <summary>How long to wait for the picture to be still before taking it.</summary>
    public TimeSpan StillTimeout { get; init; } = TimeSpan.FromSeconds(8);

    /// <summary>Time for the whole framing.</summary>
    public TimeSpan OverallLimit { get; init; } = TimeSpan.FromSeconds(35);

    /// <summary>The settings of the pan, tilt and zoom steps.</summary>
    public AutoFramerOptions Framer { get; init; } = new();

    /// <summary>Why the photo is taken, which decides how big the face is in it.</summary>
    public CameraPhotoContext Context { get; init; } = CameraPhotoContext.Child();

    /// <summary>How many shots to take once the frame is set.</summary>
    public int BurstFrames { get; init; } = 3;

    /// <summary>Pause between two shots of the burst.</summary>
    public TimeSpan BurstGap { get; init; } = TimeSpan.FromMilliseconds(100);

    // -------------------------------------------------------------------
    // Choosing the mode

    /// <summary>
    /// One person or a group, when someone asked for it by name; otherwise the
    /// session decides.
    /// </summary>
    public FramingMode? ChosenMode { get; init; }

    // -------------------------------------------------------------------
    // Photos

    /// <summary>What to frame for when the photo is of one person.</summary>
    public FramingGoal Goal { get; init; } = FramingGoal.SinglePerson;

    /// <summary>What to frame for when the faces are several.</summary>
    public FramingGoal GroupGoal { get; init; } = FramingGoal.Group;

    // -------------------------------------------------------------------
    // Searching

    /// <summary>Whether to look around when no face is in the picture.</summary>
    public bool SearchWhenNoFace { get; init; } = true;

    /// <summary>How long to keep looking around for a face.</summary>
    public TimeSpan SearchLimit { get; init; } = TimeSpan.FromSeconds(30);

    /// <summary>Length of a pan while looking around.</summary>
    public int SearchPanMs { get; init; } = 900;

    /// <summary>Length of a tilt while looking around.</summary>
    public int SearchTiltMs { get; init; } = 500;
}
