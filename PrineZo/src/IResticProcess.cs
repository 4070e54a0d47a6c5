/*
 * Runs one invocation asynchronously and returns its process result.
 */
namespace PrineZo;

public interface IResticProcess
{
    Task<ResticProcessResult> RunAsync(ResticInvocation invocation, CancellationToken cancellationToken);
}
