/*
 * Turns the handwritten memo on a check's For line into two or more fund rows whose amounts add up
 * to the gift. TryReadLocalMemo works offline: it matches amount and fund pairs in memo text that
 * has already been read, using two regular expressions. TryReadConfiguredAsync checks the
 * configuration, then sends the crops either to AiCheckVision's adapter or to ReadSplitsAsync.
 * ReadSplitsAsync gets word boxes for each crop, builds one request from redacted crops plus a
 * prompt, posts it, extracts the assistant text and parses it as a JSON array. Both paths end in
 * ResolveSplits, which maps names, rejects duplicates, and accepts a sum only when it reconciles
 * with the gift. The class holds no mutable state, but crops must stay in memo, right, wider order
 * wherever images and word lists are paired.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>
    /// Reads an offering memo fund split, such as "25 Building and 25 General", from
    /// the handwriting on the For line of a check. Tries the memo text first, then asks
    /// Grok Vision with the memo crop, the right side of the line and a taller crop
    /// when given. Never changes the gift total.
    /// </summary>
    public static class GrokVisionFundSplitOcr
    {
        /// <summary>
        /// ResolveSplits reports one of these through its out parameter, and the log lines print
        /// it. Applied means the rows summed to the gift within a cent. Adjusted-halves means two
        /// equal reads were reset to exact halves. Left-for-edit means the amounts did not
        /// reconcile. Duplicate means one fund was read twice. None means fewer than two usable
        /// rows.
        /// </summary>
        public const string OutcomeApplied = "applied";
        public const string OutcomeAdjustedHalves = "adjusted-halves";
        public const string OutcomeLeftForEdit = "left-for-edit";
        public const string OutcomeDuplicate = "duplicate";
        public const string OutcomeNone = "none";
        /// <summary>
        /// Goes into the request body's model field and is repeated in every log line, so each log
        /// entry names the model that answered.
        /// </summary>
        public const string Model = "grok-4.3";
        public const string ResponsesUrl = "https://api.x.ai/v1/responses";
        /// <summary>
        /// Set as HttpClient.Timeout on each call. A timeout surfaces as an exception, which
        /// ReadSplitsAsync catches, logs and turns into an empty result.
        /// </summary>
        public static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(25);
        /// <summary>
        /// How far a read amount may sit from half the gift and still count as an even half.
        /// </summary>
        private const decimal HalfWindow = 1.00m;
        /// <summary>8 MB cap on each memo image.</summary>
        private const int MaxCropBytes = 8 * 1024 * 1024;

        /// <summary>
        /// Matches an optional dollar sign, one to four digits with optional two-digit cents,
        /// optional dash or slash separators, then a word of 3 to 24 letters. The lookbehind stops
        /// a match starting inside a longer number. With "12345 General" no start at the 2 is
        /// allowed, and a start at the 1 stops at "1234" next to a digit, so nothing matches. "25
        /// Building and 25 General" gives (25, Building) and (25, General).
        /// </summary>
        private static readonly Regex AmountThenFundRegex = new Regex(
            "(?<![0-9])\\$?\\s*(?<amount>\\d{1,4}(?:\\.\\d{2})?)\\s*[-–—/]*\\s*(?<fund>[A-Za-z][A-Za-z]{2,23})\\b",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// The mirror form: a word of 3 to 24 letters, separators, an optional dollar sign, then
        /// the amount. The lookahead keeps a longer digit run from being cut short. Filler words
        /// also fill the fund group, as "and 25" in "25 Building and 25 General" does. Such pairs
        /// are dropped when MatchFundName finds no fund for them.
        /// </summary>
        private static readonly Regex FundThenAmountRegex = new Regex(
            "\\b(?<fund>[A-Za-z][A-Za-z]{2,23})\\b\\s*[-–—/]*\\s*\\$?\\s*(?<amount>\\d{1,4}(?:\\.\\d{2})?)(?!\\d)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>True for the crop roles that belong to the memo line.</summary>
        public static bool IsMemoCrop(string role)
        {
            // Ordinal, case-sensitive comparison, so null or any other spelling gives false. These
            // are the same three role strings ReadSplitsAsync hands to SpanForRole.
            return role == "memo" || role == "memo-wide" || role == "memo-right";
        }

        /// <summary>
        /// Recombines fund splits OFFLINE, no Grok and no Tesseract, from the uncropped
        /// memo text OCR has already read for the whole memo band. The fund keywords and
        /// their dollar amounts already sit side by side in that text, so no model call
        /// is needed. Handles "25 Building and 25 General" and "Building $25 General $25".
        /// </summary>
        public static List<OfferingOcrFundLine> TryReadLocalMemo(
            string memoText,
            IReadOnlyList<string> fundNames,
            decimal giftAmount)
        {
            // An empty list is the "nothing read" answer here; callers test Count, and this path
            // never returns null.
            List<OfferingOcrFundLine> lines = new List<OfferingOcrFundLine>();
            if (string.IsNullOrWhiteSpace(memoText)
                || fundNames == null
                || fundNames.Count == 0
                || giftAmount <= 0m)
            {
                return lines;
            }
            string flat = memoText.Replace('\r', ' ').Replace('\n', ' ');
            // "25 Building and 25 General": amount first.
            List<OfferingOcrFundLine> amountFirst =
                ResolveLocalPairs(flat, AmountThenFundRegex, fundNames, giftAmount);
            // ResolveLocalPairs returns either an empty list or at least two rows, so this test
            // passes exactly when the amount-first scan produced a reconciled split.
            if (amountFirst.Count >= 2)
            {
                return amountFirst;
            }
            // "Building $25 and General $25": fund first, printed form too.
            List<OfferingOcrFundLine> fundFirst =
                ResolveLocalPairs(flat, FundThenAmountRegex, fundNames, giftAmount);
            if (fundFirst.Count >= 2)
            {
                return fundFirst;
            }
            return lines;
        }
        /// <summary>
        /// Live count-up entry: calls Grok when configured, through the vision adapter
        /// when one is in use.
        /// </summary>
        public static async Task<IReadOnlyList<OfferingOcrFundLine>> TryReadConfiguredAsync(
            byte[] memoJpeg,
            string memoHint,
            IReadOnlyList<string> fundNames,
            decimal giftAmount,
            byte[] widerJpeg = null,
            byte[] rightJpeg = null,
            GrokCheckSpan memoSpan = default,
            GrokCheckSpan widerSpan = default,
            GrokCheckSpan rightSpan = default)
        {
            // A missing memo crop or a non-positive gift ends the call with no log line and
            // nothing sent.
            if (memoJpeg == null || memoJpeg.Length == 0 || giftAmount <= 0m)
            {
                return Array.Empty<OfferingOcrFundLine>();
            }
            // With no fund list there is nothing to match names against, so no call is made.
            if (fundNames == null || fundNames.Count == 0)
            {
                return Array.Empty<OfferingOcrFundLine>();
            }
            // When vision is disabled, one info line per call says whether the key is missing or
            // the feature is off. That lets the log tell the two states apart before returning
            // empty.
            if (!GrokVisionAmountOcr.IsEnabled())
            {
                if (string.IsNullOrWhiteSpace(PrineZoMain.GROK_API_KEY))
                {
                    // Operator help: this is the ONE line in the log that says whether
                    // Grok is wired up. Nothing below runs without it.
                    SimpleFileLogger.LogInfo("Offering memo Grok Vision is not configured.");
                }
                else
                {
                    SimpleFileLogger.LogInfo("Offering memo Grok Vision is turned off.");
                }
                return Array.Empty<OfferingOcrFundLine>();
            }
            // The adapter path bypasses ReadSplitsAsync entirely, including its key check and its
            // logging. It receives the same crops and spans in the same roles.
            if (AiCheckVision.UsesAdapter())
            {
                return await AiCheckVision.ReadSplitsAsync(
                    memoJpeg,
                    giftAmount,
                    memoHint,
                    fundNames,
                    widerJpeg,
                    rightJpeg,
                    memoSpan,
                    widerSpan,
                    rightSpan);
            }
            // Passing a null handler makes ReadSplitsAsync build its own HttpClient against the
            // live endpoint, using the configured key.
            return await ReadSplitsAsync(
                    memoJpeg,
                    giftAmount,
                    memoHint,
                    fundNames,
                    PrineZoMain.GROK_API_KEY,
                    handler: null,
                    widerJpeg: widerJpeg,
                    rightJpeg: rightJpeg,
                    memoSpan: memoSpan,
                    widerSpan: widerSpan,
                    rightSpan: rightSpan);
        }

        /// <summary>
        /// Sends one request carrying the redacted memo crop, plus the right-side and taller crops
        /// when given, and returns the resolved rows. Every failure returns an empty list instead
        /// of throwing: no key, an oversize or unredactable memo crop, an HTTP error, an unparsable
        /// reply, or any exception during the call. Each failure except a missing key is logged. A
        /// supplied handler is used as the transport and is left undisposed.
        /// </summary>
        public static async Task<IReadOnlyList<OfferingOcrFundLine>> ReadSplitsAsync(
            byte[] memoJpeg,
            decimal giftAmount,
            string memoHint,
            IReadOnlyList<string> fundNames,
            string apiKey,
            HttpMessageHandler handler,
            byte[] widerJpeg = null,
            byte[] rightJpeg = null,
            GrokCheckSpan memoSpan = default,
            GrokCheckSpan widerSpan = default,
            GrokCheckSpan rightSpan = default)
        {
            // No key means no call and no log line here; TryReadConfiguredAsync has already logged
            // the configuration state on its path.
            if (string.IsNullOrWhiteSpace(apiKey))
            {
                return Array.Empty<OfferingOcrFundLine>();
            }
            // When a caller gives no known place for a crop, fall back to the default
            // place for its role.
            GrokCheckSpan primaryPlace = memoSpan.Known
                ? memoSpan
                : GrokVisionImageRedaction.SpanForRole("memo");
            // Spans that are not Known fall back to the default span for their role. That keeps
            // each uploaded crop and its word list tied to a place on the check.
            GrokCheckSpan widerPlace = widerSpan.Known
                ? widerSpan
                : GrokVisionImageRedaction.SpanForRole("memo-wide");
            GrokCheckSpan rightPlace = rightSpan.Known
                ? rightSpan
                : GrokVisionImageRedaction.SpanForRole("memo-right");
            // Fills two parallel lists in the fixed order memo, right, wider, skipping empty
            // crops. TakeUploadWords walks the same order to hand each word list back to its crop,
            // so the two methods must change together.
            CollectUploadImages(
                memoJpeg,
                rightJpeg,
                widerJpeg,
                primaryPlace,
                rightPlace,
                widerPlace,
                out List<byte[]> visionImages,
                out List<GrokCheckSpan> visionPlaces);
            // Expected to return one word list per uploaded image, in upload order. The byte cap
            // is passed along so oversize images are handled there too.
            IReadOnlyList<IReadOnlyList<GrokOcrWord>> wordBoxes =
                await GrokVisionImageRedaction
                    .ReadWordBoxesAsync(visionImages, visionPlaces, MaxCropBytes);
            // Example: with only the memo and taller crops, the boxes have two entries. The memo
            // takes index 0, the taller crop takes index 1 and the right words stay null.
            TakeUploadWords(
                wordBoxes,
                memoJpeg,
                rightJpeg,
                widerJpeg,
                out IReadOnlyList<GrokOcrWord> memoWords,
                out IReadOnlyList<GrokOcrWord> rightWords,
                out IReadOnlyList<GrokOcrWord> widerWords);
            // Returns an empty string when the memo crop is missing, over the cap, or fails
            // redaction. Optional crops that fail redaction are left out without stopping the
            // request.
            string requestJson = BuildRequestJson(
                memoJpeg,
                giftAmount,
                memoHint,
                fundNames,
                widerJpeg,
                rightJpeg,
                primaryPlace,
                widerPlace,
                rightPlace,
                memoWords,
                widerWords,
                rightWords);
            if (string.IsNullOrEmpty(requestJson))
            {
                // Operator help: explain the silent skip so a no-call run is not mistaken
                // for a broken Grok.
                SimpleFileLogger.LogInfo(
                    "Offering memo Grok Vision skipped: memo crop is empty or too large.");
                return Array.Empty<OfferingOcrFundLine>();
            }
            // Describes the crops the caller supplied, which can differ from the images attached
            // if an optional crop failed redaction inside BuildRequestJson.
            SimpleFileLogger.LogInfo(
                DescribeCallStart(widerJpeg, rightJpeg));
            // Any exception from here on becomes one logged error and an empty result: timeouts,
            // network errors and content reads. An injected handler is wrapped with disposeHandler
            // false, so disposing this client leaves it usable.
            try
            {
                // Tests inject a local handler. Production always uses the service
                // HTTPS endpoint with the Bearer key.
                using (HttpClient client = handler == null
                    ? new HttpClient()
                    : new HttpClient(handler, disposeHandler: false))
                {
                    client.Timeout = RequestTimeout;
                    // The same key is passed to SanitiseForLog at every log site below so it can
                    // be scrubbed from any logged reply or error text.
                    client.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Bearer", apiKey);
                    client.DefaultRequestHeaders.Accept.Add(
                        new MediaTypeWithQualityHeaderValue("application/json"));
                    using (StringContent content = new StringContent(
                        requestJson,
                        Encoding.UTF8,
                        "application/json"))
                    using (HttpResponseMessage response =
                        await client.PostAsync(ResponsesUrl, content))
                    {
                        // The body is read before the status check so the failure line can include
                        // an 80-character sanitised slice of the error response.
                        string body = await response.Content.ReadAsStringAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            SimpleFileLogger.LogError(
                                "Offering memo Grok Vision model "
                                + Model
                                + " failure HTTP "
                                + ((int)response.StatusCode).ToString()
                                + " reply: "
                                + GrokVisionAmountOcr.SanitiseForLog(body, apiKey, 80),
                                null);
                            return Array.Empty<OfferingOcrFundLine>();
                        }
                        // ExtractReplyText returns an empty string for a non-JSON body or an
                        // unexpected envelope shape. That empty text then takes the blank-reply
                        // path below.
                        string reply = ExtractReplyText(body);
                        // Always log the full raw assistant text before parse so a silent
                        // "[]" or unusual array shape is visible (not just a char cap).
                        string replyTrim = (reply ?? string.Empty).Trim();
                        // Blank and "[]" replies are logged in full at once because they take
                        // different routes later. "[]" parses as success with zero rows, and a
                        // blank reply fails to parse. Without this, neither route would show the
                        // whole text.
                        bool emptyArray = replyTrim.Length == 0 || replyTrim == "[]";
                        if (emptyArray)
                        {
                            LogFullReplyBeforeParse(reply, body, apiKey);
                        }
                        if (!TryParseSplitReply(reply, out List<GrokFundSplit> raw))
                        {
                            // Skips a second full dump when the blank or "[]" text was already
                            // logged above.
                            if (!emptyArray)
                            {
                                LogFullReplyBeforeParse(reply, body, apiKey);
                            }
                            SimpleFileLogger.LogInfo(
                                "Offering memo Grok Vision model "
                                + Model
                                + " failure reply: "
                                + GrokVisionAmountOcr.SanitiseForLog(reply, apiKey, 4000));
                            return Array.Empty<OfferingOcrFundLine>();
                        }
                        // Model answered but the array parsed to zero rows and we
                        // did not log above (non-empty string path). Keep full text
                        // here so a second branch cannot hide it.
                        if (raw.Count == 0 && !emptyArray)
                        {
                            LogFullReplyBeforeParse(reply, body, apiKey);
                        }
                        // Maps each fund name, rejects duplicates, and checks the sum against the
                        // gift. The outcome string names the branch that decided.
                        List<OfferingOcrFundLine> resolved =
                            ResolveSplits(raw, giftAmount, fundNames, out string outcome);
                        // An empty result logs up to 4000 characters of the reply so the cause can
                        // be read. A successful one keeps an 80-character preview because the
                        // applied rows are logged next.
                        string safe = resolved.Count == 0
                            ? GrokVisionAmountOcr.SanitiseForLog(reply, apiKey, 4000)
                            : GrokVisionAmountOcr.SanitiseForLog(reply, apiKey, 80);
                        SimpleFileLogger.LogInfo(
                            "Offering memo Grok Vision model "
                            + Model
                            + " "
                            + outcome
                            + " reply: "
                            + safe);
                        if (resolved.Count > 0)
                        {
                            // Operator help: name the rows we will paste, not only
                            // the raw model text, so logs match the grid.
                            SimpleFileLogger.LogInfo(
                                "Offering memo Grok Vision applied rows: "
                                + DescribeAppliedRows(resolved));
                        }
                        return resolved;
                    }
                }
            }
            catch (Exception error)
            {
                // Only the exception type name and up to 80 sanitised characters of its message
                // reach the log.
                string detail = error.GetType().Name
                    + ": "
                    + GrokVisionAmountOcr.SanitiseForLog(error.Message, apiKey, 80);
                SimpleFileLogger.LogError(
                    "Offering memo Grok Vision model " + Model + " failure " + detail,
                    null);
                return Array.Empty<OfferingOcrFundLine>();
            }
        }

        /// <summary>
        /// One short line per resolved split after local matching and money check,
        /// for logs only. Comma-separated; "(none)" when nothing applied.
        /// </summary>
        private static string DescribeAppliedRows(IReadOnlyList<OfferingOcrFundLine> lines)
        {
            // Null lines are skipped. If every entry is null the builder stays empty and the
            // result is still "(none)".
            if (lines == null || lines.Count == 0)
            {
                return "(none)";
            }
            StringBuilder text = new StringBuilder();
            foreach (OfferingOcrFundLine line in lines)
            {
                if (line == null)
                {
                    continue;
                }
                if (text.Length > 0)
                {
                    text.Append(", ");
                }
                text.Append(line.FundName ?? string.Empty);
                text.Append(' ');
                // Invariant two-decimal format, so a split logs as "Building 25.00, General 25.00"
                // whatever the machine culture.
                text.Append(line.Amount.ToString("0.00", CultureInfo.InvariantCulture));
            }
            return text.Length == 0 ? "(none)" : text.ToString();
        }

        /// <summary>One short line before each Grok call so the log matches what we will send.</summary>
        private static string DescribeCallStart(byte[] widerJpeg, byte[] rightJpeg)
        {
            // Only non-empty optional crops add a phrase. A memo-only call logs just the model
            // name and "call start".
            StringBuilder text = new StringBuilder();
            text.Append("Offering memo Grok Vision model ");
            text.Append(Model);
            text.Append(" call start");
            if (rightJpeg != null && rightJpeg.Length != 0)
            {
                text.Append(" with right side of For line");
            }
            if (widerJpeg != null && widerJpeg.Length != 0)
            {
                text.Append(" with taller For line");
            }
            text.Append('.');
            return text.ToString();
        }

        /// <summary>
        /// Logs the whole assistant text (up to 4000 chars) before parse when the
        /// reply is blank, "[]", or non-empty JSON that did not parse to rows. The
        /// 80-char live preview is not enough to see what Grok actually sent.
        /// </summary>
        private static void LogFullReplyBeforeParse(string reply, string body, string apiKey)
        {
            // For a blank or "[]" reply, the raw HTTP body is logged instead when it is longer, so
            // the surrounding response envelope is visible. Either text is sanitised and capped at
            // 4000 characters.
            string text = reply ?? string.Empty;
            if (string.IsNullOrWhiteSpace(text) || text.Trim() == "[]")
            {
                if (!string.IsNullOrWhiteSpace(body) && body.Length > text.Length)
                {
                    text = body;
                }
            }
            SimpleFileLogger.LogInfo(
                "Offering memo Grok Vision model "
                + Model
                + " full reply before parse: "
                + GrokVisionAmountOcr.SanitiseForLog(text, apiKey, 4000));
        }

        /// <summary>
        /// Scans the memo text for amount and fund pairs that name a known fund, and
        /// keeps them only when at least two pairs resolve against the gift.
        /// </summary>
        private static List<OfferingOcrFundLine> ResolveLocalPairs(
            string text,
            Regex pattern,
            IReadOnlyList<string> fundNames,
            decimal giftAmount)
        {
            // A pair is dropped when its amount does not parse, is not positive, or its word maps
            // to no listed fund. So unlike the model path, unknown fund words never reach
            // ResolveSplits here. Example: "25 Building and 25 General" with funds Building and
            // General and a gift of 50 gives two splits summing to 50, which are applied.
            List<GrokFundSplit> splits = new List<GrokFundSplit>();
            if (pattern == null || string.IsNullOrEmpty(text))
            {
                return new List<OfferingOcrFundLine>();
            }
            foreach (Match match in pattern.Matches(text))
            {
                if (!OfferingOcr.TryParseAmount(match.Groups["amount"].Value, out decimal amount)
                    || amount <= 0m)
                {
                    continue;
                }
                string fund = MatchFundName(match.Groups["fund"].Value, fundNames);
                if (fund.Length > 0)
                {
                    splits.Add(new GrokFundSplit { Fund = fund, Amount = amount });
                }
            }
            // Fewer than two known-fund pairs cannot form a split, so ResolveSplits is not even
            // tried.
            if (splits.Count < 2)
            {
                return new List<OfferingOcrFundLine>();
            }
            // The outcome is discarded here. ResolveSplits returns either no rows or at least two,
            // and only that count decides.
            List<OfferingOcrFundLine> resolved =
                ResolveSplits(splits, giftAmount, fundNames, out string outcome);
            if (resolved.Count < 2)
            {
                return new List<OfferingOcrFundLine>();
            }
            return resolved;
        }

        /// <summary>
        /// Builds the parallel image and place lists for the word-box reader, in memo, right, wider
        /// order, skipping any null or empty crop.
        /// </summary>
        private static void CollectUploadImages(
            byte[] memoJpeg,
            byte[] rightJpeg,
            byte[] widerJpeg,
            GrokCheckSpan primaryPlace,
            GrokCheckSpan rightPlace,
            GrokCheckSpan widerPlace,
            out List<byte[]> images,
            out List<GrokCheckSpan> places)
        {
            images = new List<byte[]>();
            places = new List<GrokCheckSpan>();
            if (memoJpeg != null && memoJpeg.Length != 0)
            {
                images.Add(memoJpeg);
                places.Add(primaryPlace);
            }
            if (rightJpeg != null && rightJpeg.Length != 0)
            {
                images.Add(rightJpeg);
                places.Add(rightPlace);
            }
            if (widerJpeg != null && widerJpeg.Length != 0)
            {
                images.Add(widerJpeg);
                places.Add(widerPlace);
            }
        }

        /// <summary>
        /// Reads word lists back in the same memo, right, wider order. The index advances only for
        /// crops that were present, so absent crops do not shift the later ones.
        /// </summary>
        private static void TakeUploadWords(
            IReadOnlyList<IReadOnlyList<GrokOcrWord>> boxes,
            byte[] memoJpeg,
            byte[] rightJpeg,
            byte[] widerJpeg,
            out IReadOnlyList<GrokOcrWord> memoWords,
            out IReadOnlyList<GrokOcrWord> rightWords,
            out IReadOnlyList<GrokOcrWord> widerWords)
        {
            memoWords = null;
            rightWords = null;
            widerWords = null;
            int index = 0;
            if (memoJpeg != null && memoJpeg.Length != 0)
            {
                memoWords = WordBoxAt(boxes, index++);
            }
            if (rightJpeg != null && rightJpeg.Length != 0)
            {
                rightWords = WordBoxAt(boxes, index++);
            }
            if (widerJpeg != null && widerJpeg.Length != 0)
            {
                widerWords = WordBoxAt(boxes, index);
            }
        }

        /// <summary>
        /// Out of range or null boxes give null instead of throwing. A short result list then
        /// leaves the later crops with no word boxes rather than failing the call.
        /// </summary>
        private static IReadOnlyList<GrokOcrWord> WordBoxAt(
            IReadOnlyList<IReadOnlyList<GrokOcrWord>> boxes,
            int index)
        {
            if (boxes == null || index < 0 || index >= boxes.Count)
            {
                return null;
            }
            return boxes[index];
        }

        /// <summary>
        /// Returns null for a missing crop, an input over the 8 MB cap, or a redacted result that
        /// is empty or over the cap. Null tells BuildRequestJson to leave that crop out. The role
        /// fallback matters when BuildRequestJson is called directly with default spans.
        /// </summary>
        private static byte[] RedactedMemo(
            byte[] jpeg,
            GrokCheckSpan span,
            string role,
            IReadOnlyList<GrokOcrWord> words)
        {
            if (jpeg == null || jpeg.Length == 0 || jpeg.Length > MaxCropBytes)
            {
                return null;
            }
            GrokCheckSpan place = span.Known
                ? span
                : GrokVisionImageRedaction.SpanForRole(role);
            byte[] sanitized = GrokVisionImageRedaction.RedactCopy(jpeg, place, words);
            if (sanitized.Length == 0 || sanitized.Length > MaxCropBytes)
            {
                return null;
            }
            return sanitized;
        }

        /// <summary>
        /// Each image becomes a base64 JPEG data URL part with high detail. The order of these
        /// calls is the order the model receives the images.
        /// </summary>
        private static void AddMemoImage(JsonArray parts, byte[] jpeg)
        {
            if (parts == null || jpeg == null || jpeg.Length == 0)
            {
                return;
            }
            parts.Add(new JsonObject
            {
                ["type"] = "input_image",
                ["image_url"] =
                    "data:image/jpeg;base64," + Convert.ToBase64String(jpeg),
                ["detail"] = "high"
            });
        }

        /// <summary>
        /// Only the sentences for crops actually attached are added, so the prompt never mentions
        /// an absent image. The gift is written in invariant two-decimal form, so 50 becomes
        /// "50.00". The hint is flattened, capped at 300 characters and scrubbed of the configured
        /// key. The fund list holds at most 30 names of up to 40 characters each.
        /// </summary>
        public static string BuildPrompt(
            decimal giftAmount,
            string memoHint,
            IReadOnlyList<string> fundNames,
            bool includeTallerCrop = false,
            bool includeRightCrop = false)
        {
            StringBuilder text = new StringBuilder();
            text.Append(
                "This image is the handwriting after the printed word For, on the band just below "
                + "that word and the bank phone numbers, and above the account numbers. The gift amount is ");
            text.Append(giftAmount.ToString("0.00", CultureInfo.InvariantCulture));
            text.Append(". Ignore bank phone numbers and ignore the account numbers along the bottom. ");
            if (includeRightCrop)
            {
                text.Append(
                    "Another image is the right side of that same line, so the pen strokes are larger. ");
            }
            if (includeTallerCrop)
            {
                text.Append(
                    "A taller image of the same For line is included. Use it when another image cuts off the handwriting. ");
            }
            // CleanPromptText turns line breaks into spaces and double quotes into single quotes,
            // trims, then cuts to 300 characters, so the hint stays one line.
            string hint = CleanPromptText(memoHint, 300);
            // Replaces any occurrence of the configured key in the hint with [redacted] before the
            // hint goes into the request text.
            hint = StripKey(hint);
            if (hint.Length > 0)
            {
                text.Append("A previous machine read of this line was: ");
                text.Append(hint);
                text.Append(". Use that only as a hint. ");
            }
            string fundList = FundListForPrompt(fundNames);
            if (fundList.Length > 0)
            {
                text.Append("When the writing is close to one of these church funds, use that name: ");
                text.Append(fundList);
                text.Append(". A messy spelling still counts. Do not invent a fund that is not written. ");
            }
            // The format asked for here, an array of objects with fund and amount, is the shape
            // TryParseSplitReply reads. Amounts as strings are also accepted on the parse side.
            text.Append(
                "Read every handwritten fund and amount pair, even when the writing is messy, faint, or partly cut off. ");
            text.Append(
                "A dash, a slash, or the word and may separate a pair, as in $50 - Building and $50 - General. ");
            // The example array in the prompt is also the format the parser expects: lower-case
            // fund and amount keys, with a numeric amount.
            text.Append(
                "Reply with JSON only, an array of objects with fund and amount, such as ");
            text.Append(
                "[{\"fund\":\"Building\",\"amount\":50.00},{\"fund\":\"General\",\"amount\":50.00}]. ");
            text.Append("Amounts are numbers. Return every pair you can read. ");
            text.Append(
                "Reply [] only when the handwriting names no fund and shows no dollar amount. ");
            text.Append(
                "Do not reply [] only because the writing is messy.");
            return text.ToString();
        }

        /// <summary>
        /// Returns an empty string when no request should be sent, and the complete JSON body
        /// otherwise. That body is a single user message holding the image parts followed by one
        /// text part, with store set to false.
        /// </summary>
        public static string BuildRequestJson(
            byte[] memoJpeg,
            decimal giftAmount,
            string memoHint,
            IReadOnlyList<string> fundNames,
            byte[] widerJpeg = null,
            byte[] rightJpeg = null,
            GrokCheckSpan memoSpan = default,
            GrokCheckSpan widerSpan = default,
            GrokCheckSpan rightSpan = default,
            IReadOnlyList<GrokOcrWord> memoWords = null,
            IReadOnlyList<GrokOcrWord> widerWords = null,
            IReadOnlyList<GrokOcrWord> rightWords = null)
        {
            // Checked before redaction so an oversize memo crop is refused without being
            // processed.
            if (memoJpeg == null || memoJpeg.Length == 0 || memoJpeg.Length > MaxCropBytes)
            {
                return string.Empty;
            }
            byte[] sanitizedMemo = RedactedMemo(memoJpeg, memoSpan, "memo", memoWords);
            if (sanitizedMemo == null)
            {
                return string.Empty;
            }
            // Optional crops that fail redaction are dropped quietly. The two flags follow the
            // redacted results, so the prompt and the attached images always agree.
            byte[] sanitizedRight = RedactedMemo(rightJpeg, rightSpan, "memo-right", rightWords);
            byte[] sanitizedWider = RedactedMemo(widerJpeg, widerSpan, "memo-wide", widerWords);
            bool includeRightCrop = sanitizedRight != null;
            bool includeTallerCrop = sanitizedWider != null;
            JsonArray parts = new JsonArray();
            AddMemoImage(parts, sanitizedMemo);
            if (includeRightCrop)
            {
                AddMemoImage(parts, sanitizedRight);
            }
            if (includeTallerCrop)
            {
                AddMemoImage(parts, sanitizedWider);
            }
            parts.Add(new JsonObject
            {
                ["type"] = "input_text",
                ["text"] = BuildPrompt(
                    giftAmount,
                    memoHint,
                    fundNames,
                    includeTallerCrop,
                    includeRightCrop)
            });
            // The reasoning effort value is the string "none", taken from the OutcomeNone
            // constant, so changing that outcome text would also change the request.
            JsonObject request = new JsonObject
            {
                ["model"] = Model,
                ["store"] = false,
                ["reasoning"] = new JsonObject
                {
                    ["effort"] = OutcomeNone
                },
                ["input"] = new JsonArray
                {
                    new JsonObject
                    {
                        ["role"] = "user",
                        ["content"] = parts
                    }
                }
            };
            return request.ToJsonString();
        }

        /// <summary>
        /// Returns true for any parsable array, even one with zero usable rows. Returns false for a
        /// blank reply, text with no brackets or braces, invalid JSON, or an object with no splits,
        /// funds or allocations array. Example: a reply wrapped in a json code fence holding
        /// [{"fund":"Building","amount":50}] yields one split, Building 50.
        /// </summary>
        public static bool TryParseSplitReply(string reply, out List<GrokFundSplit> splits)
        {
            splits = new List<GrokFundSplit>();
            string cleaned = StripFence(reply);
            if (cleaned.Length == 0)
            {
                return false;
            }
            string json = SliceJson(cleaned);
            if (json.Length == 0)
            {
                return false;
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    JsonElement root = document.RootElement;
                    JsonElement array;
                    if (!TryGetSplitArray(root, out array))
                    {
                        return false;
                    }
                    foreach (JsonElement item in array.EnumerateArray())
                    {
                        // Non-object entries such as bare strings or numbers are skipped. So are
                        // objects missing a readable fund or amount; none of these fail the whole
                        // parse.
                        if (item.ValueKind != JsonValueKind.Object)
                        {
                            continue;
                        }
                        string fund;
                        decimal amount;
                        if (TryReadFund(item, out fund) && TryReadAmount(item, out amount))
                        {
                            splits.Add(new GrokFundSplit { Fund = fund, Amount = amount });
                        }
                    }
                    return true;
                }
            }
            catch (JsonException)
            {
                // Leaves the out list empty on failure, so callers never act on partial rows.
                splits.Clear();
                return false;
            }
        }

        /// <summary>
        /// Maps spoken or handwritten fund text to the exact name in the fund list. Any other
        /// name gives back empty, never a name we invent. A long clear answer such as
        /// Building beats one odd close spelling, but a short answer still
        /// needs a near spelling.
        /// </summary>
        public static string MatchFundName(string spoken, IReadOnlyList<string> fundNames)
        {
            // Tries four steps in order. First an exact trimmed match ignoring case. Then
            // letters-only equality, when exactly one fund shares those letters. Then containment
            // or prefix matching. Then a bounded edit distance. Example: "General Fund" against
            // Building and General fails the first two steps, then "generalfund" contains
            // "general", so General is returned.
            if (string.IsNullOrWhiteSpace(spoken) || fundNames == null)
            {
                return string.Empty;
            }
            List<string> names = new List<string>();
            foreach (string name in fundNames)
            {
                if (!string.IsNullOrWhiteSpace(name))
                {
                    names.Add(name.Trim());
                }
            }
            if (names.Count == 0)
            {
                return string.Empty;
            }
            string answer = spoken.Trim();
            foreach (string name in names)
            {
                if (string.Equals(name, answer, StringComparison.OrdinalIgnoreCase))
                {
                    return name;
                }
            }
            string letters = LettersOnly(answer);
            if (letters.Length == 0)
            {
                return string.Empty;
            }
            string exactLetters = string.Empty;
            int exactLettersCount = 0;
            foreach (string name in names)
            {
                // Compares letters only, so "St. Mary's" matches "st marys". If two funds reduce
                // to the same letters, the count exceeds one and matching falls through to the
                // looser steps.
                if (!string.Equals(LettersOnly(name), letters, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                exactLetters = name;
                exactLettersCount++;
            }
            if (exactLettersCount == 1)
            {
                return exactLetters;
            }
            string containing = ClosestContainingFund(letters, names);
            if (containing.Length > 0)
            {
                return containing;
            }
            // "Buildng" reaches this step: no containment either way, but it is one edit from
            // "building", so Building is returned.
            return ClosestSpelling(letters, names);
        }

        /// <summary>
        /// Checks and fixes the pairs the same way count-up would before applying them.
        /// Pairs that do not add up give left-for-edit, never a guess.
        /// </summary>
        public static List<OfferingOcrFundLine> ResolveSplits(
            IReadOnlyList<GrokFundSplit> splits,
            decimal giftAmount,
            IReadOnlyList<string> fundNames,
            out string outcome)
        {
            // The outcome is reset at entry so every return path reports a value, even on null
            // input.
            outcome = OutcomeNone;
            List<OfferingOcrFundLine> lines = new List<OfferingOcrFundLine>();
            // The gift is rounded to cents away from zero, so 50.005 becomes 50.01 before any
            // comparison.
            decimal gift = RoundMoney(giftAmount);
            if (gift <= 0m || splits == null)
            {
                return lines;
            }
            foreach (GrokFundSplit split in splits)
            {
                // Null rows, non-positive amounts and blank fund names are dropped and do not
                // count toward the two-row minimum.
                if (split == null || split.Amount <= 0m || string.IsNullOrWhiteSpace(split.Fund))
                {
                    continue;
                }
                string matched = MatchFundName(split.Fund, fundNames);
                // A fund that matches no listed name is kept under its own trimmed text rather
                // than dropped. This differs from the local path, which filters such names
                // earlier.
                string fundName = matched.Length > 0 ? matched : split.Fund.Trim();
                foreach (OfferingOcrFundLine line in lines)
                {
                    // A repeated fund, compared ignoring case after mapping, discards the whole
                    // read as duplicate. "Building 25" twice is never summed or merged.
                    if (string.Equals(line.FundName, fundName, StringComparison.OrdinalIgnoreCase))
                    {
                        outcome = OutcomeDuplicate;
                        lines.Clear();
                        return lines;
                    }
                }
                lines.Add(new OfferingOcrFundLine { FundName = fundName, Amount = RoundMoney(split.Amount) });
            }
            // A single row, even one equal to the gift, is not treated as a split.
            if (lines.Count < 2)
            {
                lines.Clear();
                outcome = OutcomeNone;
                return lines;
            }
            decimal sum = SumLines(lines);
            // A gap of one cent or less is rounding. Example: a gift of 100.00 read as 33.33 three
            // times sums to 99.99. The 0.01 gap moves the last row to 33.34, and the result is
            // applied.
            decimal gap = RoundMoney(gift - sum);
            if (Math.Abs(gap) <= 0.01m)
            {
                // NudgeLastLine refuses only when the change would leave the last row at zero or
                // below, for example a last row of 0.01 with a gap of -0.01.
                if (gap != 0m && !NudgeLastLine(lines, gap))
                {
                    lines.Clear();
                    outcome = OutcomeLeftForEdit;
                    return lines;
                }
                outcome = OutcomeApplied;
                return lines;
            }
            // Two equal reads that are each the whole gift, or each within HalfWindow of half, are
            // reset to exact halves. Gift 101.00 read as 50 and 50 becomes 50.50 and 50.50. Gift
            // 50 read as 50 and 50 becomes 25 and 25.
            if (lines.Count == 2 && AreClearEqualHalves(lines[0].Amount, lines[1].Amount, gift))
            {
                // Odd cents go to the first row: for a gift of 25.01, half rounds 12.505 up to
                // 12.51 and the rest is 12.50.
                decimal half = RoundMoney(gift / 2m);
                decimal rest = RoundMoney(gift - half);
                if (half > 0m && rest > 0m)
                {
                    lines[0] = new OfferingOcrFundLine { FundName = lines[0].FundName, Amount = half };
                    lines[1] = new OfferingOcrFundLine { FundName = lines[1].FundName, Amount = rest };
                    outcome = OutcomeAdjustedHalves;
                    return lines;
                }
            }
            // Any other mismatch, such as 60 and 30 against a gift of 100, returns no rows rather
            // than guessing.
            lines.Clear();
            outcome = OutcomeLeftForEdit;
            return lines;
        }

        /// <summary>
        /// True when the two pairs read as the same amount and that amount is either
        /// the whole gift or close to half of it.
        /// </summary>
        private static bool AreClearEqualHalves(decimal first, decimal second, decimal gift)
        {
            // The two reads must agree within a cent before either the whole-gift test or the
            // half-gift test applies.
            if (Math.Abs(first - second) > 0.01m)
            {
                return false;
            }
            if (Math.Abs(first - gift) <= 0.01m)
            {
                return true;
            }
            decimal half = RoundMoney(gift / 2m);
            // The window is one dollar either side of the rounded half. For a gift of 101 that
            // means reads from 49.50 to 51.50 qualify.
            return Math.Abs(first - half) <= HalfWindow;
        }

        /// <summary>
        /// Moves only the last row by the gap and replaces it with a new line object. Returns false
        /// when the new amount would not be positive, and ResolveSplits then leaves the read for
        /// edit.
        /// </summary>
        private static bool NudgeLastLine(List<OfferingOcrFundLine> lines, decimal gap)
        {
            if (lines == null || lines.Count == 0)
            {
                return false;
            }
            int last = lines.Count - 1;
            decimal amount = RoundMoney(lines[last].Amount + gap);
            if (amount <= 0m)
            {
                return false;
            }
            lines[last] = new OfferingOcrFundLine { FundName = lines[last].FundName, Amount = amount };
            return true;
        }

        /// <summary>
        /// The sum is rounded to cents, so the gap computed from it is a clean two-decimal value.
        /// </summary>
        private static decimal SumLines(List<OfferingOcrFundLine> lines)
        {
            decimal total = 0m;
            if (lines == null)
            {
                return total;
            }
            foreach (OfferingOcrFundLine line in lines)
            {
                total += line.Amount;
            }
            return RoundMoney(total);
        }

        /// <summary>
        /// Midpoints round away from zero, so 12.505 gives 12.51. decimal.Round's default banker's
        /// rounding would give 12.50.
        /// </summary>
        private static decimal RoundMoney(decimal amount)
        {
            return decimal.Round(amount, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Needs at least four letters on both sides. A fund qualifies when the read contains all
        /// of its letters, or when its letters start with the read, as "buil" does for building.
        /// The smallest length gap wins, and a tie returns empty. Example: "missionsbuilding"
        /// against funds "missions" and "building" ties at a gap of 8, so neither is chosen.
        /// </summary>
        private static string ClosestContainingFund(string spokenLetters, List<string> names)
        {
            if (spokenLetters == null || spokenLetters.Length < 4 || names == null)
            {
                return string.Empty;
            }
            string best = string.Empty;
            int bestGap = int.MaxValue;
            int count = 0;
            foreach (string name in names)
            {
                string fundLetters = LettersOnly(name);
                if (fundLetters.Length < 4)
                {
                    continue;
                }
                // Both strings come from LettersOnly and are already lower-case, so ordinal
                // comparison is enough here.
                bool contains = spokenLetters.Contains(fundLetters, StringComparison.Ordinal);
                bool startsWith = fundLetters.StartsWith(spokenLetters, StringComparison.Ordinal);
                if (!contains && !startsWith)
                {
                    continue;
                }
                int gap = Math.Abs(fundLetters.Length - spokenLetters.Length);
                if (gap < bestGap)
                {
                    bestGap = gap;
                    best = name;
                    count = 1;
                }
                else if (gap == bestGap)
                {
                    count++;
                }
            }
            if (count != 1)
            {
                return string.Empty;
            }
            return best;
        }

        /// <summary>
        /// Tracks the best and second-best distances. A later name that ties the best lowers the
        /// second-best to the same value, so the strict test below rejects that ambiguity.
        /// </summary>
        private static string ClosestSpelling(string spokenLetters, List<string> names)
        {
            if (string.IsNullOrEmpty(spokenLetters) || names == null)
            {
                return string.Empty;
            }
            string best = string.Empty;
            int bestDistance = int.MaxValue;
            int secondDistance = int.MaxValue;
            foreach (string name in names)
            {
                string fundLetters = LettersOnly(name);
                if (fundLetters.Length == 0)
                {
                    continue;
                }
                int distance = Levenshtein(spokenLetters, fundLetters);
                if (distance < bestDistance)
                {
                    secondDistance = bestDistance;
                    bestDistance = distance;
                    best = name;
                }
                else if (distance < secondDistance)
                {
                    secondDistance = distance;
                }
            }
            // Reads of four letters or fewer may differ by one edit, longer ones by two. "gnrl" is
            // three edits from "general" and gets no match, while "buildng" is one edit from
            // "building" and matches.
            int allowed = spokenLetters.Length <= 4 ? 1 : 2;
            if (bestDistance <= allowed && bestDistance < secondDistance)
            {
                return best;
            }
            return string.Empty;
        }

        /// <summary>
        /// Edit distance by the two-row method, counting inserts, deletes and substitutions at cost
        /// one each. It takes time proportional to the product of the lengths and keeps only two
        /// rows in memory.
        /// </summary>
        private static int Levenshtein(string left, string right)
        {
            if (left == null)
            {
                left = string.Empty;
            }
            if (right == null)
            {
                right = string.Empty;
            }
            int leftLength = left.Length;
            int rightLength = right.Length;
            if (leftLength == 0)
            {
                return rightLength;
            }
            if (rightLength == 0)
            {
                return leftLength;
            }
            int[] previous = new int[rightLength + 1];
            int[] current = new int[rightLength + 1];
            for (int index = 0; index <= rightLength; index++)
            {
                previous[index] = index;
            }
            for (int leftIndex = 1; leftIndex <= leftLength; leftIndex++)
            {
                current[0] = leftIndex;
                for (int rightIndex = 1; rightIndex <= rightLength; rightIndex++)
                {
                    int cost = left[leftIndex - 1] == right[rightIndex - 1] ? 0 : 1;
                    int insert = previous[rightIndex] + 1;
                    int delete = current[rightIndex - 1] + 1;
                    int substitute = previous[rightIndex - 1] + cost;
                    int best = insert < delete ? insert : delete;
                    if (substitute < best)
                    {
                        best = substitute;
                    }
                    current[rightIndex] = best;
                }
                // After the swap, previous holds the row just filled, which is why the answer is
                // read from previous rather than current.
                int[] swap = previous;
                previous = current;
                current = swap;
            }
            return previous[rightLength];
        }

        /// <summary>
        /// Keeps every char.IsLetter character, including non-ASCII letters, lower-cased with
        /// invariant rules. Digits, spaces and punctuation are dropped, so "St. Mary's" becomes
        /// "stmarys".
        /// </summary>
        private static string LettersOnly(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            StringBuilder builder = new StringBuilder(text.Length);
            foreach (char ch in text)
            {
                if (char.IsLetter(ch))
                {
                    builder.Append(char.ToLowerInvariant(ch));
                }
            }
            return builder.ToString();
        }

        private static string FundListForPrompt(IReadOnlyList<string> fundNames)
        {
            if (fundNames == null)
            {
                return string.Empty;
            }
            List<string> parts = new List<string>();
            foreach (string name in fundNames)
            {
                // The cap counts only names kept after cleaning, so blank entries do not use up
                // any of the 30 places.
                if (parts.Count >= 30)
                {
                    break;
                }
                string clean = CleanPromptText(name, 40);
                if (clean.Length > 0)
                {
                    parts.Add(clean);
                }
            }
            return string.Join(", ", parts);
        }

        /// <summary>
        /// Line breaks become spaces and double quotes become single quotes before trimming. The
        /// length cap then applies to the trimmed text.
        /// </summary>
        private static string CleanPromptText(string text, int maxLength)
        {
            if (string.IsNullOrWhiteSpace(text) || maxLength <= 0)
            {
                return string.Empty;
            }
            string sanitized = text.Replace('\r', ' ').Replace('\n', ' ').Replace('"', '\'').Trim();
            if (sanitized.Length > maxLength)
            {
                sanitized = sanitized.Substring(0, maxLength);
            }
            return sanitized;
        }

        /// <summary>
        /// Scrubs the globally configured key, read from PrineZoMain, not the key a caller passed
        /// to ReadSplitsAsync.
        /// </summary>
        private static string StripKey(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            string apiKey = PrineZoMain.GROK_API_KEY;
            if (string.IsNullOrEmpty(apiKey))
            {
                return text;
            }
            return text.Replace(apiKey, "[redacted]", StringComparison.Ordinal);
        }

        /// <summary>
        /// A fenced reply such as a json fence line, the array, then a closing fence loses its
        /// first line and the trailing fence. Unfenced text comes back trimmed.
        /// </summary>
        private static string StripFence(string reply)
        {
            if (string.IsNullOrWhiteSpace(reply))
            {
                return string.Empty;
            }
            string text = reply.Trim();
            if (!text.StartsWith("```", StringComparison.Ordinal))
            {
                return text;
            }
            int newline = text.IndexOf('\n');
            // With no newline, as in a one-line fenced "[]", every surrounding backtick is trimmed
            // and "[]" remains.
            text = newline >= 0 ? text.Substring(newline + 1) : text.Trim('`');
            if (text.EndsWith("```", StringComparison.Ordinal))
            {
                text = text.Substring(0, text.Length - 3);
            }
            return text.Trim();
        }

        /// <summary>
        /// Takes the span from the first "[" to the last "]", so prose before and after an array is
        /// ignored. The brace span is used only when there is no bracket pair. An object such as
        /// {"splits":[...]} is therefore sliced to its inner array.
        /// </summary>
        private static string SliceJson(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            int arrayStart = text.IndexOf('[');
            int arrayEnd = text.LastIndexOf(']');
            if (arrayStart >= 0 && arrayEnd > arrayStart)
            {
                return text.Substring(arrayStart, arrayEnd - arrayStart + 1);
            }
            int objectStart = text.IndexOf('{');
            int objectEnd = text.LastIndexOf('}');
            if (objectStart >= 0 && objectEnd > objectStart)
            {
                return text.Substring(objectStart, objectEnd - objectStart + 1);
            }
            return string.Empty;
        }

        /// <summary>
        /// A root array is used directly. An object root is searched for splits, funds, then
        /// allocations, ignoring case, and the first one holding an array wins.
        /// </summary>
        private static bool TryGetSplitArray(JsonElement root, out JsonElement array)
        {
            array = default(JsonElement);
            if (root.ValueKind == JsonValueKind.Array)
            {
                array = root;
                return true;
            }
            if (root.ValueKind != JsonValueKind.Object)
            {
                return false;
            }
            string[] keys = new string[] { "splits", "funds", "allocations" };
            foreach (string key in keys)
            {
                JsonElement element;
                if (TryGetProperty(root, key, out element) && element.ValueKind == JsonValueKind.Array)
                {
                    array = element;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// "fund" is tried before "name". The value must be a non-blank string and is trimmed and
        /// cut to 80 characters.
        /// </summary>
        private static bool TryReadFund(JsonElement item, out string fund)
        {
            fund = string.Empty;
            string[] names = new string[] { "fund", "name" };
            foreach (string name in names)
            {
                JsonElement value;
                if (TryGetProperty(item, name, out value) && value.ValueKind == JsonValueKind.String)
                {
                    string text = value.GetString();
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        fund = text.Trim();
                        if (fund.Length > 80)
                        {
                            fund = fund.Substring(0, 80);
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Numbers and strings both go through OfferingOcr.TryParseAmount, so model amounts obey
        /// the same rules as OCR text. A number is first written in invariant culture, so 50.00
        /// becomes "50.00". A number too large for decimal, or any other JSON kind, gives false.
        /// </summary>
        private static bool TryReadAmount(JsonElement item, out decimal amount)
        {
            amount = 0m;
            JsonElement value;
            if (!TryGetProperty(item, "amount", out value))
            {
                return false;
            }
            if (value.ValueKind == JsonValueKind.Number)
            {
                if (value.TryGetDecimal(out decimal number))
                {
                    return OfferingOcr.TryParseAmount(
                        number.ToString(CultureInfo.InvariantCulture),
                        out amount);
                }
            }
            if (value.ValueKind == JsonValueKind.String)
            {
                return OfferingOcr.TryParseAmount(value.GetString() ?? string.Empty, out amount);
            }
            return false;
        }

        /// <summary>
        /// JsonElement.TryGetProperty matches case-sensitively, so this scans the properties by
        /// hand to accept "Fund" or "AMOUNT". The first match in document order wins.
        /// </summary>
        private static bool TryGetProperty(JsonElement item, string name, out JsonElement property)
        {
            property = default(JsonElement);
            if (item.ValueKind != JsonValueKind.Object || string.IsNullOrEmpty(name))
            {
                return false;
            }
            foreach (JsonProperty child in item.EnumerateObject())
            {
                if (string.Equals(child.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    property = child.Value;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Prefers a non-blank top-level output_text string. Otherwise it walks the output array,
        /// where each item's content is either a string or an array of parts. Pieces are joined
        /// with single spaces. Invalid JSON or a non-object root gives an empty string.
        /// </summary>
        private static string ExtractReplyText(string body)
        {
            if (string.IsNullOrWhiteSpace(body))
            {
                return string.Empty;
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(body))
                {
                    JsonElement root = document.RootElement;
                    if (root.ValueKind != JsonValueKind.Object)
                    {
                        return string.Empty;
                    }
                    JsonElement outputText;
                    if (root.TryGetProperty("output_text", out outputText)
                        && outputText.ValueKind == JsonValueKind.String)
                    {
                        string flat = outputText.GetString();
                        if (!string.IsNullOrWhiteSpace(flat))
                        {
                            return flat.Trim();
                        }
                    }
                    JsonElement output;
                    if (!root.TryGetProperty("output", out output) || output.ValueKind != JsonValueKind.Array)
                    {
                        return string.Empty;
                    }
                    StringBuilder builder = new StringBuilder();
                    foreach (JsonElement item in output.EnumerateArray())
                    {
                        JsonElement content;
                        if (item.ValueKind != JsonValueKind.Object
                            || !item.TryGetProperty("content", out content))
                        {
                            continue;
                        }
                        if (content.ValueKind == JsonValueKind.String)
                        {
                            AppendReply(builder, content.GetString());
                            continue;
                        }
                        if (content.ValueKind != JsonValueKind.Array)
                        {
                            continue;
                        }
                        foreach (JsonElement part in content.EnumerateArray())
                        {
                            JsonElement textElement;
                            if (part.ValueKind != JsonValueKind.Object
                                || !part.TryGetProperty("text", out textElement)
                                || textElement.ValueKind != JsonValueKind.String)
                            {
                                continue;
                            }
                            string type;
                            JsonElement typeElement;
                            if (!part.TryGetProperty("type", out typeElement)
                                || typeElement.ValueKind != JsonValueKind.String)
                            {
                                type = string.Empty;
                            }
                            else
                            {
                                type = typeElement.GetString() ?? string.Empty;
                            }
                            // Parts with no type are kept. Parts typed as anything other than
                            // output_text are skipped.
                            if (type.Length > 0 && !string.Equals(type, "output_text", StringComparison.Ordinal))
                            {
                                continue;
                            }
                            AppendReply(builder, textElement.GetString());
                        }
                    }
                    return builder.ToString().Trim();
                }
            }
            catch (JsonException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Skips blank pieces and trims the rest, putting exactly one space between pieces.
        /// </summary>
        private static void AppendReply(StringBuilder builder, string text)
        {
            if (builder == null || string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            if (builder.Length > 0)
            {
                builder.Append(' ');
            }
            builder.Append(text.Trim());
        }
    }
}
