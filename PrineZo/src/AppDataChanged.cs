namespace PrineZo;

/// <summary>
/// Tells open screens that shared data of one area was saved, so they can refresh. Handlers may
/// be called on any thread; each screen moves to its own UI thread itself.
/// </summary>
public static class AppDataChanged
{
    public static event Action<AppDataArea>? Changed;

    public static void Raise(AppDataArea area)
    {
        Changed?.Invoke(area);
    }
}
