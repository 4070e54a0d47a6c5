using System.Net.Http;

namespace PrineZo;

/// <summary>The planner's ProPresenter calls, passed to the real connection.</summary>
public sealed class WorshipProPresenterClient : IWorshipProPresenter
{
    public WorshipProPresenterClient(ProPresenterClient client) => _client = client;

    readonly ProPresenterClient _client;

    public Task<string> GetAsync(string path, CancellationToken cancellationToken) => _client.GetAsync(path, cancellationToken);

    /// <summary>
    /// POST and PUT both return only the response body; ExchangeAsync exists for callers that need
    /// the status too.
    /// </summary>
    public Task<string> PostAsync(string path, string json, CancellationToken cancellationToken) => _client.SendForBodyAsync(HttpMethod.Post, path, json, cancellationToken);

    public Task<string> PutAsync(string path, string json, CancellationToken cancellationToken) => _client.SendForBodyAsync(HttpMethod.Put, path, json, cancellationToken);

    /// <summary>The full HTTP exchange, for callers that need more than the body.</summary>
    public Task<ProPresenterHttpExchange> ExchangeAsync(HttpMethod method, string path, string? json, CancellationToken cancellationToken)
        => _client.ExchangeAsync(method, path, json, cancellationToken);
}
