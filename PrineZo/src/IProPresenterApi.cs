/*
 * Async-disposable API client that reads the version name and current slide, listens with a wake
 * callback, and sends raw GET and JSON POST calls on relative paths.
 */
namespace PrineZo;

public interface IProPresenterApi : IAsyncDisposable
{
    Task<string> GetVersionNameAsync(CancellationToken cancellationToken);
    Task<ProPresenterSlideSnapshot> ReadSlideAsync(CancellationToken cancellationToken);
    Task ListenAsync(Func<CancellationToken, Task> onWake, CancellationToken cancellationToken);
    Task<string> GetAsync(string relativePath, CancellationToken cancellationToken);
    Task<int> PostJsonAsync(string relativePath, string json, CancellationToken cancellationToken);
}
