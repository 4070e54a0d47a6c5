/*
 * Plain init-only outcome of handling a license event: flags plus a detail text and a step name.
 */
namespace LorleVel.HostedDb;

public sealed class AppLicenseResult
{
    public bool Accepted { get; init; }

    public bool NotOurEvent { get; init; }

    public bool Alerted { get; init; }

    public string Detail { get; init; } = string.Empty;

    public string Step { get; init; } = string.Empty;
}
