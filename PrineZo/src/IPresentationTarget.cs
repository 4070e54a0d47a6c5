/*
 * A disposable target that shows or clears a message and tests its connection, returning a string;
 * every call takes an optional cancellation token.
 */
namespace PrineZo;

public interface IPresentationTarget : IDisposable
{
    Task ShowMessageAsync(string messageText, CancellationToken cancellationToken = default);
    Task ClearMessageAsync(CancellationToken cancellationToken = default);
    Task<string> TestConnectionAsync(CancellationToken cancellationToken = default);
}
