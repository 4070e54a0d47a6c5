/*
 * An async-disposable session lists scenes and the current one and can read or try to set it; the
 * factory opens a session from a URL and password.
 */
namespace PrineZo;

public interface IObsSceneSession : IAsyncDisposable
{
    IReadOnlyList<string> Scenes { get; }

    string CurrentScene { get; }

    Task<string> GetCurrentSceneAsync(CancellationToken cancellationToken);
    Task<bool> TrySetSceneAsync(string sceneName, CancellationToken cancellationToken);
}

public interface IObsSceneSessionFactory
{
    Task<ObsSceneOpenResult> OpenAsync(string url, string password, CancellationToken cancellationToken);
}
