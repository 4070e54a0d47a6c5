using LorleVel.Licensing;
namespace LorleVel.HostedDb;

///<summary>Tells a failure that needs a person's attention from one that
/// shows the service itself is working.</summary>
public static class LicenseFailures
{
    public static bool IsExpected(string message, Exception? exception)
    {
        // Cancellation always counts as expected, whatever the message.
        if (exception is OperationCanceledException) { return true; }
        string text = message ?? string.Empty;
        // Matching is by message text, so changing the wording of a log message changes how it is
        // classed.
        return text.Contains("signature", StringComparison.OrdinalIgnoreCase)
            || text.Contains("not paid", StringComparison.OrdinalIgnoreCase)
            || text.Contains("already issued", StringComparison.OrdinalIgnoreCase)
            || text.Contains("No license register row", StringComparison.Ordinal)
            || text.Contains("was already mailed", StringComparison.OrdinalIgnoreCase);
    }
}
