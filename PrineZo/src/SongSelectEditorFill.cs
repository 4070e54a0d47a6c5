namespace PrineZo
{
    /// <summary>
    /// What a SongSelect search hands back to the song editor: the song's title, author and CCLI
    /// number, the accepted lyrics, the page read they came from, and the chords when they fit.
    /// </summary>
    public sealed class SongSelectEditorFill
    {
        public string Title { get; set; } = string.Empty;
        public string Author { get; set; } = string.Empty;
        public string Ccli { get; set; } = string.Empty;
        public string Lyrics { get; set; } = string.Empty;
        public SongSelectLyricRead Read { get; set; }
        public string ChordPro { get; set; } = string.Empty;
    }
}
