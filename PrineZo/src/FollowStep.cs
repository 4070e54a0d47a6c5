namespace PrineZo;

// What an operator's hand does to a song that is following the music, decided
// in one place.
public readonly struct FollowStepResult
{
    // The step is held back rather than following being turned off.
    public bool Hold { get; init; }

    // The song's own following is switched off.
    public bool TurnSongOff { get; init; }

    // The song listener is stopped.
    public bool StopListening { get; init; }
}

public static class FollowStep
{
    // pauseOnOverride is the user's choice on their own computer: on, an
    // operator's hand holds a song that is already following rather than
    // turning following off with it. Nothing happens while the computer is
    // advancing on its own, off air, off a song, or when following is off.
    public static FollowStepResult OnOperatorStep(bool advancingFollow, bool onAir, bool song, bool followOn, bool pauseOnOverride)
    {
        // Any of these four ends the decision with nothing held, nothing switched off and the
        // listener left running.
        if (advancingFollow || !onAir || !song || !followOn)
        {
            return default;
        }
        if (pauseOnOverride)
        {
            // Holding still stops the listener, so no chunk already heard can move the slide past
            // the operator's choice.
            return new FollowStepResult { Hold = true, TurnSongOff = false, StopListening = true };
        }
        // Without pause the operator's hand both turns the song off and stops listening.
        return new FollowStepResult { Hold = false, TurnSongOff = true, StopListening = true };
    }
}

// Where following was at the moment a recognition began, so its result can be
// told apart from later places: the order generation, the item, the slide and
// the song's key.
public readonly struct FollowCapture
{
    /// <summary>
    /// Every field must match at completion time; a difference in any one means the answer belongs
    /// elsewhere.
    /// </summary>
    public int Generation { get; init; }
    public int Item { get; init; }
    public int Slide { get; init; }
    public string SongKey { get; init; }
}

// Whether a chunk emitted in one order generation still belongs to the current one.
public static class FollowEmittedChunk
{
    /// <summary>
    /// Only an exact match belongs; an earlier or later generation is never accepted.
    /// </summary>
    public static bool BelongsTo(int emittedGeneration, int currentGeneration) => emittedGeneration == currentGeneration;
}

// A recognition in flight, remembered by the place it began at, so it can be
// checked against where following is now.
public readonly struct FollowCompletion
{
    public bool Active { get; init; }
    public int Generation { get; init; }
    public int Item { get; init; }
    public int Slide { get; init; }
    public string SongKey { get; init; }

    /// <summary>
    /// Active is false on the default, so Holds is false for every place.
    /// </summary>
    public static FollowCompletion None => default;

    public static FollowCompletion Recognize(FollowCapture place)
    {
        return new FollowCompletion
        {
            Active = true,
            Generation = place.Generation,
            Item = place.Item,
            Slide = place.Slide,
            SongKey = place.SongKey ?? string.Empty
        };
    }

    public bool Holds(int generation, int item, int slide, string songKey)
    {
        // Checked before the key so an inactive completion is refused without comparing strings.
        if (!Active || Generation != generation || Item != item || Slide != slide)
        {
            return false;
        }
        return string.Equals(SongKey ?? string.Empty, songKey ?? string.Empty, StringComparison.Ordinal);
    }
}
