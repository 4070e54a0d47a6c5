namespace PrineZo;

/// <summary>What the item viewer's View button does for a preview.</summary>
internal static class WorshipViewerAction
{
    /// <summary>
    /// 0 hides the button (nothing to show: no preview, a missing file, a deck not built yet),
    /// 2 makes it an "open" link (a web page opens in its own window), 1 shows it as "view" on the
    /// stage preview.
    /// </summary>
    public static int Choice(WorshipPreviewModel model)
    {
        string mode = model?.Mode ?? string.Empty;
        if (mode.Length == 0 || mode == "missing" || mode == "notgenerated") return 0;
        if (mode == "web") return 2;
        return 1;
    }
}
