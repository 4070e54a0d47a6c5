namespace PrineZo
{
    /// <summary>One frame to read from a video file: the file, the moment, and the width wanted.</summary>
    public sealed class VideoFrameRequest
    {
        public string Path { get; init; } = "";

        /// <summary>Where in the video; zero or less reads the first frame.</summary>
        public TimeSpan At { get; init; }

        /// <summary>Width of the thumbnail in pixels.</summary>
        public int Width { get; init; }
    }

    /// <summary>How a decoded frame buffer may be copied: whether it fits, its row stride, and the bytes it should hold.</summary>
    public readonly record struct ThumbnailCopyPlan(bool Allowed, int Stride, int ExpectedBytes);

    /// <summary>The Media Foundation source reader switches one read attempt asks for.</summary>
    public readonly record struct ThumbnailReaderFlags(
        bool Advanced,
        bool Basic,
        bool HardwareTransforms,
        bool LowLatency,
        bool DisableConverters);
}
