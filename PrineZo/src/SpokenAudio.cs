namespace PrineZo;

/// <summary>
/// The audio a provider spoke, or why it could not: <see cref="Bytes"/> when it spoke,
/// <see cref="Error"/> when it did not, <see cref="Cancelled"/> when the speaking was stopped.
/// </summary>
public sealed class SpokenAudio
{
    private SpokenAudio(byte[]? bytes, string? error, bool cancelled)
    {
        Bytes = bytes;
        Error = error;
        Cancelled = cancelled;
    }

    public byte[]? Bytes { get; }

    public string? Error { get; }

    public bool Cancelled { get; }

    public static SpokenAudio Ready(byte[] bytes) => new(bytes, null, false);

    public static SpokenAudio Failed(string error) => new(null, error, false);

    public static SpokenAudio Stopped() => new(null, null, true);
}
