namespace LorleVel.HostedDb;

/// <summary>
/// Which API key opens the presentation packages: the key of the paired hosted database comes
/// first, then the key saved when the church registered for packages alone.
/// </summary>
public static class PresentationPackageAccessRules
{
    public static bool HasPackageApiKey(string? pairedKey, string? registeredKey)
        => !string.IsNullOrWhiteSpace(pairedKey) || !string.IsNullOrWhiteSpace(registeredKey);

    public static string ChooseApiKey(string? pairedKey, string? registeredKey)
        => !string.IsNullOrWhiteSpace(pairedKey) ? pairedKey!.Trim() : (registeredKey ?? string.Empty).Trim();
}
