namespace PrineZo;

/// <summary>
/// Missing is 0, so a default kind reads as Missing.
/// </summary>
public enum GrokLaunchKind
{
    Missing,
    Application,
    Url
}
