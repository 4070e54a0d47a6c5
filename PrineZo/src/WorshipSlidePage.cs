/*
 * Init-only data for one slide page: a lyric-free flag plus section, body and chord text, empty by
 * default.
 */
using System.Text.Json.Serialization;

namespace PrineZo;

public sealed class WorshipSlidePage
{
    public bool LyricFree { get; init; }
    public string Section { get; init; } = string.Empty;
    public string Body { get; init; } = string.Empty;
    public string StageChords { get; init; } = string.Empty;
}
