namespace PrineZo;

/// <summary>
/// What the AI switches in Settings say and when they may be turned on.
/// A switch is allowed only when it is wanted, the provider supports it and a key is saved.
/// </summary>
public static class AiFeatureSwitch
{
    public const string NeedKeyNote = "Paste a key in the API key box on the App Settings AI Services tab before changing these. Press Save Settings there to keep this.";
    public const string NoImagesNote = "Use AI to create images stays off because this provider cannot create images. Press Save Settings there to keep this.";
    public const string SaveNote = "Press Save Settings on App Settings to keep this.";

    public const string XaiBilling =
        "xAI bills the church directly at xAI's rates. LorleVel™ does not add a charge.";

    /// <summary>What Help says when the switch that lets it answer is off.</summary>
    public const string HelpOffHint =
        "Ask LorleVel™ is off. An administrator can turn on Use AI for Help under App Settings, AI Services, after a key is saved.";

    /// <summary>The label of the image switch, naming the image model when there is one.</summary>
    public static string ImageLabel(string imageModelName)
    {
        string name = (imageModelName ?? string.Empty).Trim();
        return name.Length == 0
            ? "Use AI to create images"
            : "Use AI to create images (" + name + ")";
    }

    /// <summary>
    /// keyPresent defaults to true, so callers that leave it out check only wanted and supported.
    /// </summary>
    public static bool ShownOn(bool wanted, bool supported, bool keyPresent = true) =>
        wanted && supported && keyPresent;

    public static bool Allowed(bool wanted, bool supported, bool keyPresent) =>
        ShownOn(wanted, supported, keyPresent);

    /// <summary>
    /// Unlike Allowed, this ignores whether the switch is wanted; it only decides whether the
    /// control may be changed.
    /// </summary>
    public static bool CanChange(bool keyPresent, bool supported) =>
        keyPresent && supported;
}
