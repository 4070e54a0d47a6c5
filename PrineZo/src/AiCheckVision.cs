/*
 * Sends check crops, envelope images and slide images to the provider that
 * AiProviderCatalog.Active returns, with a fixed prompt for each job, and turns the text reply
 * into a gift amount, fund splits, slide words or a rotation angle. Check crops first pass through
 * RedactedAsync, which reads word boxes for all crops at once and sends only the copies returned
 * by GrokVisionImageRedaction.RedactCopy. Slide and orientation images are sent as given. AskAsync
 * is the one place that looks up the saved key and model, and it returns null when no key is
 * saved. A reply the GrokVision parsers reject becomes null or an empty list.
 */
using System.Text.RegularExpressions;

namespace PrineZo;

/// <summary>
/// Reads check, envelope and slide images through the active AI provider.
/// </summary>
public static class AiCheckVision
{
    /// <summary>
    /// This is 8 MiB, or 8,388,608 bytes. A slide over this size returns null, and a check crop
    /// over it is skipped both before and after redaction.
    /// </summary>
    private const int MaxBytes = 8 * 1024 * 1024;

    public const string SlidePrompt =
        "This image is one church announcement slide. Read the title, the date, and the time exactly as printed. " +
        "Put each on its own line. If a word is unclear, leave it out. Do not guess a name, a date, or a time. " +
        "If the slide has no readable words, reply unknown.";

    /// <summary>
    /// This is true for every active provider whose Id is not "xai", compared without regard to
    /// case.
    /// </summary>
    public static bool UsesAdapter() =>
        !string.Equals(AiProviderCatalog.Active().Id, "xai", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Reads the gift amount from the check crops. Returns null when it cannot be read.
    /// </summary>
    public static async Task<decimal?> ReadAmountAsync(IReadOnlyList<byte[]> jpegCrops, IReadOnlyList<GrokCheckSpan> spans)
    {
        // At most three redacted crops are sent. If every crop is empty, too large or lost in
        // redaction, no request is made.
        var images = await RedactedAsync(jpegCrops, spans, 3);
        if (images.Count == 0) return null;

        string reply = await AskAsync(
            "These images are tight crops of a check courtesy amount box and the written dollars line. Read the gift amount. " +
            "Reply with that amount as a number only, with two decimal places, such as 100.00. " +
            "Do not include a dollar sign, words, or the check number. If the amount is not readable, reply unknown.",
            images);
        // A null reply, or any reply TryParseAmountReply rejects, gives null.
        return GrokVisionAmountOcr.TryParseAmountReply(reply, out decimal amount) ? amount : null;
    }

    public static async Task<IReadOnlyList<OfferingOcrFundLine>> ReadSplitsAsync(
        byte[] memoJpeg,
        decimal giftAmount,
        string memoHint,
        IReadOnlyList<string> fundNames,
        byte[] widerJpeg,
        byte[] rightJpeg,
        GrokCheckSpan memoSpan,
        GrokCheckSpan widerSpan,
        GrokCheckSpan rightSpan)
    {
        // The crops are added in the order memo, right, wider, so that order sets their order in
        // the request and decides which ones the limit of three keeps.
        var crops = new List<byte[]>();
        var spans = new List<GrokCheckSpan>();
        AddCrop(crops, spans, memoJpeg, memoSpan);
        AddCrop(crops, spans, rightJpeg, rightSpan);
        AddCrop(crops, spans, widerJpeg, widerSpan);

        var images = await RedactedAsync(crops, spans, 3);
        if (images.Count == 0) return Array.Empty<OfferingOcrFundLine>();

        // The two flags come from the raw bytes the caller passed, not from the redacted list.
        string prompt = GrokVisionFundSplitOcr.BuildPrompt(
            giftAmount,
            memoHint,
            fundNames,
            widerJpeg is { Length: > 0 },
            rightJpeg is { Length: > 0 });

        string reply = await AskAsync(prompt, images);
        if (!GrokVisionFundSplitOcr.TryParseSplitReply(reply, out var splits)) return Array.Empty<OfferingOcrFundLine>();

        // The out value from ResolveSplits is discarded here. Only the resolved lines are
        // returned.
        return GrokVisionFundSplitOcr.ResolveSplits(splits, giftAmount, fundNames, out _);
    }

    public static async Task<string> ReadSlideWordsAsync(byte[] jpeg)
    {
        if (jpeg == null || jpeg.Length == 0 || jpeg.Length > MaxBytes) return null;
        string reply = await AskAsync(SlidePrompt, new[] { jpeg });
        return UsableSlideRead(reply);
    }

    /// <summary>
    /// A short reply that only says the slide could not be read is not slide words, so it
    /// comes back as null.
    /// </summary>
    public static string UsableSlideRead(string reply)
    {
        if (string.IsNullOrWhiteSpace(reply)) return null;
        string text = reply.Trim();
        // A reply of "Unknown." is short and matches, so it gives null. A reply of 80 or more
        // characters that contains "cannot" is kept, and "unknowns" does not match because of the
        // word boundaries.
        if (text.Length < 80 &&
            Regex.IsMatch(text, @"\b(unknown|unreadable|cannot|can't|not sure|unable)\b", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
            return null;
        return text;
    }

    public static async Task<double?> ReadOrientationAsync(byte[] previewJpeg, bool checkRegion)
    {
        if (previewJpeg == null || previewJpeg.Length == 0) return null;

        // When checkRegion is true, the prompt describes a personal check and how 0, 90, 180 and
        // 270 map to where the MICR line lies. Otherwise the prompt asks for envelope writing to
        // be turned upright.
        string prompt = checkRegion
            ? "This image is one personal check. It may be sideways or upside down. " +
              "Black bars may cover the MICR line and the payer address. Ignore those bars. They are not a reason to rotate. " +
              "Reply with one clockwise rotation in degrees, from 0 through 359, that puts the courtesy amount in the upper right and makes the words Pay to the order of read left to right. " +
              "That rotation also puts the MICR line along the bottom. " +
              "0 means the courtesy amount is already in the upper right and the words already read left to right. " +
              "90 means the long edges run up and down and the MICR line is on the right. " +
              "180 means the check is upside down, still landscape, with the MICR line along the top. Answer 180 for that check, not 90. " +
              "270 means the long edges run up and down and the MICR line is on the left. " +
              "If the long edges are diagonal, neither level nor straight up and down, answer the exact clockwise degrees that make those long edges level. " +
              "Do not leave the check tilted, and do not snap that diagonal to the nearest of 0, 90, 180, or 270. " +
              "If the check is already upright, answer 0. Do not answer 90 or 270 for a check that already reads left to right. " +
              "Use JSON only, such as {\"clockwiseDegrees\": 0}. Do not repeat an account number, a routing number, or a street address."
            : "This image is one block of envelope writing. It may be rotated. " +
              "Reply with one clockwise rotation in degrees, from 0 through 359, that makes the writing upright and level, reading left to right. " +
              "0 means already upright. Use JSON only, such as {\"clockwiseDegrees\": 90}. Do not repeat a street address.";

        string reply = await AskAsync(prompt, new[] { previewJpeg });
        return GrokVisionOrientation.TryParseClockwiseDegrees(reply, out double degrees) ? degrees : null;
    }

    /// <summary>
    /// An empty crop is dropped together with its span, so crops[i] and spans[i] always refer to
    /// the same image.
    /// </summary>
    private static void AddCrop(List<byte[]> crops, List<GrokCheckSpan> spans, byte[] jpeg, GrokCheckSpan span)
    {
        if (jpeg == null || jpeg.Length == 0) return;
        crops.Add(jpeg);
        spans.Add(span);
    }

    private static async Task<List<byte[]>> RedactedAsync(IReadOnlyList<byte[]> jpegCrops, IReadOnlyList<GrokCheckSpan> spans, int limit)
    {
        var images = new List<byte[]>();
        if (jpegCrops == null) return images;
        var words = await GrokVisionImageRedaction.ReadWordBoxesAsync(jpegCrops, spans, MaxBytes);
        // The limit counts images added, not crops examined, so a skipped crop lets a later one
        // take its place.
        for (int i = 0; i < jpegCrops.Count && images.Count < limit; i++)
        {
            var jpeg = jpegCrops[i];
            if (jpeg == null || jpeg.Length == 0 || jpeg.Length > MaxBytes) continue;
            // When the word list or the span list is shorter than the crops, that crop gets null
            // boxes or a default span instead of an index error.
            var boxes = words != null && i < words.Count ? words[i] : null;
            var span = spans != null && i < spans.Count ? spans[i] : default;
            var safe = GrokVisionImageRedaction.RedactCopy(jpeg, span, boxes);
            if (safe.Length > 0 && safe.Length <= MaxBytes) images.Add(safe);
        }
        return images;
    }

    private static async Task<string> AskAsync(string prompt, IReadOnlyList<byte[]> images)
    {
        var provider = AiProviderCatalog.Active();
        string key = XaiApiKeyStore.ReadProviderKey(provider.Id);
        // With no saved key for the active provider, nothing is sent and the caller receives null.
        if (key.Length == 0) return null;

        string model = XaiApiKeyStore.ReadProviderModel(provider.Id);
        return await provider.ReadImagesAsync(key, model, prompt, images);
    }
}
