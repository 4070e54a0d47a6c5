namespace PrineZo;

public static class WorshipItemEdit
{
    public const string Song = "song";
    public const string Deck = "deck";
    public const string File = "file";
    public const string Settings = "settings";

    /// <summary>
    /// Picks how an item is edited: songs first, then a PowerPoint deck, then file kinds,
    /// and settings for everything else.
    /// </summary>
    public static string Choose(string kind, bool deckPowerPoint)
    {
        // Song is checked before the deck flag, so a song always opens in the song editor even if
        // flagged as a PowerPoint deck.
        string normalized = WorshipItemKinds.Normalize(kind);
        if (normalized == Song)
        {
            return Song;
        }
        // The deck flag outranks kind, so any item flagged as a PowerPoint deck opens as a deck
        // whatever kind it names.
        if (deckPowerPoint)
        {
            return Deck;
        }
        if (normalized == "powerpoint" || normalized == "pdf" || normalized == "image" ||
            normalized == "video" || normalized == "audio")
        {
            return File;
        }
        return Settings;
    }

    public static bool OpensInPowerPoint(string kind)
    {
        return WorshipItemKinds.Normalize(kind) == "powerpoint";
    }
}
