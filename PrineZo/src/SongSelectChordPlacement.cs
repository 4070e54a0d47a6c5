/*
 * Two immutable value records: lyrics with chart, found flag and match count; and text with a
 * failure flag.
 */
namespace PrineZo;

public readonly record struct SongSelectChordPlacement(string Lyrics, string Chart, bool Found, int Matched);
public readonly record struct SongSelectChordAsk(string Text, bool Failed);
