namespace PrineZo;

/// <summary>
/// One ChordPro section: a Verse, Chorus, or any other named run of lines.
/// </summary>
public sealed class ChordProSection
{
	public string Name { get; init; } = string.Empty;
	public IReadOnlyList<ChordProLine> Lines { get; init; } = Array.Empty<ChordProLine>();
	/// <summary>
	/// True for a section whose lines carry no lyric words, such as an instrumental.
	/// </summary>
	public bool LyricFree { get; init; }
}

/// <summary>
/// One lyric line with its chords above it.
/// </summary>
public sealed class ChordProLine
{
	public string Lyric { get; init; } = string.Empty;
	/// <summary>The chord row shown above the lyric.</summary>
	public string Chords { get; init; } = string.Empty;
}

/// <summary>
/// A parsed ChordPro song.
/// </summary>
public sealed class ChordProSong
{
	public string Title { get; init; } = string.Empty;
	public string Artist { get; init; } = string.Empty;
	public string Key { get; init; } = string.Empty;
	public string Time { get; init; } = string.Empty;
	public string Tempo { get; init; } = string.Empty;
	public string Ccli { get; init; } = string.Empty;
	public string CcliLicense { get; init; } = string.Empty;
	/// <summary>
	/// The song's rights line; empty when the file carries none.
	/// </summary>
	public string Copyright { get; init; } = string.Empty;
	public IReadOnlyList<ChordProSection> Sections { get; init; } = Array.Empty<ChordProSection>();
	/// <summary>
	/// The song's words only, with the chords stripped.
	/// </summary>
	public string LyricText { get; init; } = string.Empty;
	/// <summary>
	/// The song as a chart, one line each.
	/// </summary>
	public string ChartText { get; init; } = string.Empty;
}
