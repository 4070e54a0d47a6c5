namespace PrineZo;

/// <summary>
/// One freeze notice together with how long the window has been unresponsive.
/// </summary>
public readonly record struct UiFreezeTick(UiFreezeNotice Notice, TimeSpan Unresponsive);
