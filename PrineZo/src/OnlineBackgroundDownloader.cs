/*
 * Holds download progress as byte counts, and the outcome of a download as a success flag, a saved
 * path and a problem value.
 */
namespace PrineZo;

using System.IO;

public readonly struct OnlineBackgroundProgress {
    public OnlineBackgroundProgress(long bytesTransferred, long bytesExpected) {
        BytesTransferred = bytesTransferred;
        BytesExpected = bytesExpected;
    }

    public long BytesTransferred { get; }
    public long BytesExpected { get; }
    /// <summary>
    /// Computed on each read; it is 0 when the expected size is zero or unknown.
    /// </summary>
    public int Percent => OnlineBackgroundHasher.Percent(BytesTransferred, BytesExpected);
}

public sealed class OnlineBackgroundDownloadResult {
    public bool Succeeded { get; init; }
    public string Path { get; init; } = "";
    public OnlineBackgroundDownloadProblem Problem { get; init; }
}
