namespace PrineZo
{
    /// <summary>
    /// The transcript text a recap is written from, and whether the whole transcript was used
    /// because the sermon was asked for alone but had no usable marks.
    /// </summary>
    public readonly record struct ServiceRecapSlice(string Text, bool UsedWholeBecauseUnmarked);

    /// <summary>
    /// The transcript a recap is written from, chosen by whether the sermon alone is wanted and
    /// whether its marks are usable.
    /// </summary>
    public static class ServiceRecapSummary
    {
        public static ServiceRecapSlice Choose(string transcript, bool sermonOnly, int startSeconds, int stopSeconds)
        {
            if (!sermonOnly)
                return new ServiceRecapSlice(ServiceRecapText.SliceTranscript(transcript, false, 0, 0), false);

            // Marks count only when the start is zero or later and the stop falls after it; 0 to 0
            // or a stop before the start falls through to the whole transcript.
            if (startSeconds >= 0 && stopSeconds > startSeconds)
                return new ServiceRecapSlice(ServiceRecapText.SliceTranscript(transcript, true, startSeconds, stopSeconds), false);

            return new ServiceRecapSlice(ServiceRecapText.SliceTranscript(transcript, false, 0, 0), true);
        }
    }
}
