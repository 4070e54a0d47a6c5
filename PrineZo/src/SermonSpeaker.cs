namespace PrineZo;

/// <summary>
/// Decides who a sermon presentation names.
/// A speaker typed on the source email wins; otherwise the church's Senior Pastor.
/// </summary>
public static class SermonSpeaker
{
    public static string Choose(string? emailSpeaker, string? seniorPastor)
    {
        // A blank or whitespace-only email speaker counts as none, so the senior pastor is used;
        // if both are blank the result is empty.
        var speaker = (emailSpeaker ?? string.Empty).Trim();
        return speaker.Length > 0 ? speaker : (seniorPastor ?? string.Empty).Trim();
    }
}
