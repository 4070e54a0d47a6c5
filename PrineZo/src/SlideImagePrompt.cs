namespace PrineZo
{
    /// <summary>
    /// Unset prompts get a 16:9 aspect and the background placement.
    /// </summary>
    public sealed class SlideImagePrompt
    {
        public string Text { get; init; } = string.Empty;
        public string Aspect { get; init; } = "16:9";
        public string Placement { get; init; } = SlideImagePlacements.Background;
    }
}
