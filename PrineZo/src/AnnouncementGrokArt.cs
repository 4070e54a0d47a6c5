/*
 * Builds the text brief for an AI-painted announcement picture and asks the image service to write
 * the picture to a file. SuggestedPrompt starts from one fixed style sentence, adds a subject line
 * chosen by slide kind, then adds the slide's title, plus its body for events. GenerateAsync
 * refuses a blank prompt or a disabled image service and creates the target folder. It turns every
 * outcome, including an exception, into an AnnouncementArtResult that holds either the image or an
 * error message.
 */
using System.IO;
using System.Text;

namespace PrineZo;

/// <summary>
/// The picture brief for an announcement slide the AI image service paints, and the call that
/// paints it. The slide's words are laid over the picture afterwards, so the brief asks for no
/// lettering.
/// </summary>
public static class AnnouncementGrokArt
{
    /// <summary>
    /// Every brief starts with this sentence, so its ban on lettering and its 16:9 framing apply to
    /// all pictures.
    /// </summary>
    private const string Style =
        "A warm, welcoming photographic scene for a church announcement slide, 16:9, soft natural light, " +
        "uncluttered space in the upper third for a caption. No words, letters, numbers, logos or watermarks.";

    /// <summary>The default brief for a slide, from its kind and its own words.</summary>
    public static string SuggestedPrompt(AnnouncementPlannedSlide planned)
    {
        // An empty brief is later refused by GenerateAsync as having no prompt.
        if (planned == null) return string.Empty;
        var brief = new StringBuilder(Style);
        // Kinds without a case here, Event among them, get no subject sentence and rely on the
        // title and body alone.
        string subject = planned.Kind switch
        {
            AnnouncementSlideKind.Sermon => "Subject: an open Bible on a wooden pulpit in a sanctuary.",
            AnnouncementSlideKind.Deacon => "Subject: a friendly church greeter welcoming people at the doors.",
            AnnouncementSlideKind.DeaconsMeeting => "Subject: a small group meeting around a table in a church fellowship room.",
            AnnouncementSlideKind.PrayerEncounter => "Subject: people praying together quietly in a sanctuary.",
            AnnouncementSlideKind.Nursery => "Subject: a bright, tidy church nursery with soft toys.",
            AnnouncementSlideKind.Attendance => "Subject: a full sanctuary seen from the back during worship.",
            AnnouncementSlideKind.Welcome => "Subject: the front of a church building on a sunny Sunday morning.",
            _ => string.Empty,
        };
        if (subject.Length > 0) brief.Append(' ').Append(subject);
        // For example, an Event titled "Picnic" with the body "Saturday noon" adds " The picture
        // suits: Picnic - Saturday noon."
        string about = Join(planned.Title, planned.Kind == AnnouncementSlideKind.Event ? planned.Body : string.Empty);
        if (about.Length > 0) brief.Append(" The picture suits: ").Append(about).Append('.');
        return brief.ToString();
    }

    /// <summary>Paints the picture into <paramref name="path"/>; the error says why when no picture came back.</summary>
    public static async Task<AnnouncementArtResult> GenerateAsync(string prompt, string path)
    {
        if (string.IsNullOrWhiteSpace(prompt))
        {
            return new AnnouncementArtResult { Error = Strings.Get("EditAnnouncements_PictureNoPrompt") };
        }
        if (!AiServices.ImagesEnabled())
        {
            return new AnnouncementArtResult { Error = Strings.Get("EditAnnouncements_PictureNoService") };
        }
        try
        {
            string folder = Path.GetDirectoryName(path);
            // GetDirectoryName gives null or empty for a bare file name, and then no folder is
            // created.
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            // ConfigureAwait(true) resumes on the captured context after the service returns.
            Image image = await AiServices.GenerateImageAsync(prompt.Trim(), path, "16:9", "standard").ConfigureAwait(true);
            // A call that returns no image is reported with the same message as a disabled
            // service.
            return image == null
                ? new AnnouncementArtResult { Error = Strings.Get("EditAnnouncements_PictureNoService") }
                : new AnnouncementArtResult { Image = image };
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The announcement picture could not be made.", ex);
            // The exception's own message becomes the error, so callers never see the exception.
            return new AnnouncementArtResult { Error = ex.Message };
        }
    }

    private static string Join(string first, string second)
    {
        // Line breaks become spaces so the brief stays on one line. For example, "Fall\nFestival"
        // becomes "Fall Festival".
        string a = (first ?? string.Empty).Replace('\n', ' ').Replace('\r', ' ').Trim();
        string b = (second ?? string.Empty).Replace('\n', ' ').Replace('\r', ' ').Trim();
        if (a.Length == 0) return b;
        // When both parts are present they are joined with " - ". When only one is present, that
        // one is returned alone.
        return b.Length == 0 ? a : a + " - " + b;
    }
}
