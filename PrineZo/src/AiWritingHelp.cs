using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text;
using System.Text.RegularExpressions;

namespace PrineZo;

public sealed class AiWritingRequest
{
    public AiWritingMode Mode { get; init; }
    public string Instruction { get; init; } = string.Empty;
    public string CurrentText { get; init; } = string.Empty;
    public string ChurchName { get; init; } = string.Empty;
    public string ServiceTimes { get; init; } = string.Empty;
    public string ToneNotes { get; init; } = string.Empty;
    public string LanguageName { get; init; } = "English";
    public bool LimitSms { get; init; }
    public int ChurchId { get; init; }
}

public sealed class AiWritingOutcome
{
    public bool Ok { get; init; }
    public string Text { get; init; } = string.Empty;
    public string Notice { get; init; } = string.Empty;
    public AiWritingStop Stop { get; init; }

    public static AiWritingOutcome Ready(string text, string notice) =>
        new() { Ok = true, Text = text ?? string.Empty, Notice = notice ?? string.Empty };

    public static AiWritingOutcome Stopped(AiWritingStop stop, string notice) =>
        new() { Ok = false, Stop = stop, Notice = notice ?? string.Empty };
}

/// <summary>
/// The AI writing window's thinking. The window is a shell; this class does the work so a
/// rule about prayer requests or person details can be tested without opening anything.
///
/// The model writes nothing on its own. Text lands in a box the staff reads and edits.
/// A block or an over-long SMS keeps what the wording already had.
/// </summary>
public static class AiWritingHelp
{
    // The GSM-7 character set an SMS counts by.
    public const int SmsLimit = 160;
    /// <summary>
    /// Each of these characters costs one unit. Line feed and carriage return are in the set, so
    /// line breaks are allowed in an SMS.
    /// </summary>
    private const string GsmBasic =
        "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?¡" +
        "ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";
    /// <summary>
    /// Each of these costs two units.
    /// </summary>
    private const string GsmExtension = "^{}\\[~]|€";

    public static bool ButtonsVisible()
    {
        // If the setting cannot be read the buttons show, and CompleteAsync, which reads the same
        // setting, goes ahead as if the feature were on.
        try { return XaiApiKeyStore.ReadUseWriting(); }
        catch (Exception) { return true; }
    }

    public static string LanguageName()
    {
        if (AppLanguage.UsingSpanish) return "Spanish";
        if (AppLanguage.UsingPortuguese) return "Portuguese";
        if (AppLanguage.UsingKorean) return "Korean";
        return "English";
    }

    /// <summary>
    /// An unknown or empty preset returns only the typed text. With both empty the result is empty,
    /// which CompleteAsync refuses as a missing instruction.
    /// </summary>
    public static string PresetInstruction(string presetId, string custom)
    {
        var typed = (custom ?? string.Empty).Trim();
        var chosen = (presetId ?? string.Empty).Trim();
        string phrase = chosen switch
        {
            "shorter" => "Make this shorter. Keep the meaning and every merge tag.",
            "friendlier" => "Make this friendlier. Keep every merge tag.",
            "clearer" => "Make this clearer. Use plain words. Keep every merge tag.",
            "grammar" => "Fix grammar and spelling. Do not change the meaning. " +
                         "Keep every merge tag.",
            "formal" => "Make this more formal. Keep every merge tag.",
            _ => string.Empty
        };

        if (phrase.Length == 0)
            return typed;
        if (typed.Length == 0)
            return phrase;
        return phrase + "\n" + typed;
    }

    /// <summary>
    /// One brace pair with no nested brace or line break inside. "{First Name}" is one tag; in
    /// "{a{b}}" only "{b}" matches.
    /// </summary>
    private static readonly Regex MergeTag =
        new(@"\{[^{}\r\n]+\}", RegexOptions.Compiled);

    public static IReadOnlyList<string> MergeTags(string text)
    {
        var found = new List<string>();
        if (string.IsNullOrEmpty(text))
            return found;
        foreach (Match match in MergeTag.Matches(text))
            found.Add(match.Value);
        return found;
    }

    /// <summary>Every tag the source used must be in the answer at least as many times.</summary>
    public static bool TagsSurvived(string before, string after)
    {
        // Tags are compared by exact ordinal text, so "{Name}" and "{name}" differ. Extra tags in
        // the answer do not fail the check.
        var needed = CountTags(before);
        var wrote = CountTags(after);
        foreach (var pair in needed)
        {
            if (!wrote.TryGetValue(pair.Key, out int count) || count < pair.Value)
                return false;
        }
        return true;
    }

    /// <summary>How many message units the text costs, by the character set an SMS uses.</summary>
    public static int GsmSeptets(string text)
    {
        if (string.IsNullOrEmpty(text))
            return 0;

        int count = 0;
        // Example: "Hi {X}" costs 1+1+1+2+1+2 = 8 units.
        foreach (char c in text)
        {
            if (GsmBasic.IndexOf(c) >= 0)
                count++;
            else if (GsmExtension.IndexOf(c) >= 0)
                count += 2;
            else
                return -1;
        }
        return count;
    }

    // Phrases that mark a prayer-request section. A draft never takes one in — the staff
    // member who wants prayer details adds that part by hand.
    private static readonly string[] PrayerPhrases =
    {
        "prayer request", "prayer requests", "pedido de oración", "petición de oración",
        "pedido de oração", "기도 제목", "기도제목"
    };

    // "Name: ...", "Cell: ...", and the same in another language.
    private static readonly Regex LabeledDetail =
        new(@"^\s*(name|first\s*name|last\s*name|full\s*name|email|e-mail|phone|cell|mobile|" +
            @"nombre|correo|tel[eé]fono|telefone|이메일|전화|이름)\s*:\s*(.+)$",
            RegexOptions.Compiled | RegexOptions.Multiline | RegexOptions.IgnoreCase);

    private static readonly Regex EmailAddress =
        new(@"(?<![A-Za-z0-9._%+\-])[A-Za-z0-9._%+\-]+@[A-Za-z0-9.\-]+\.[A-Za-z]{2,}",
            RegexOptions.Compiled);

    // North American numbers, with or without country code and separators. Merge tags use
    // braces, never long digit runs, so they are safe to match as numbers.
    private static readonly Regex PhoneNumber =
        new(@"(\+\d{1,3}[\s.\-]?)?(\(\d{3}\)|\d{3})[\s.\-]?\d{3}[\s.\-]?\d{4}\b",
            RegexOptions.Compiled);

    /// <summary>
    /// Remove contact details from text bound for the model, so a slip cannot slide a name
    /// or number into a church-wide announcement. Reports whether anything was removed and
    /// whether the text is refused outright.
    /// </summary>
    public static void Guard(string text, out string cleaned, out bool stripped, out bool blocked)
    {
        string current = text ?? string.Empty;

        // Refusal is decided on the raw text before anything is stripped. A refused text returns
        // an empty cleaned value and stripped false.
        blocked = ContainsPrayer(current) || ContainsLabeledPerson(current);
        if (blocked)
        {
            cleaned = string.Empty;
            stripped = false;
            return;
        }

        string result = EmailAddress.Replace(current, string.Empty);
        result = PhoneNumber.Replace(result, string.Empty);

        // Compared before trimming, so removing plain surrounding spaces never counts as
        // stripping.
        stripped = result.Length != current.Length;
        cleaned = result.Trim();
    }

    private static bool ContainsPrayer(string text)
    {
        foreach (string phrase in PrayerPhrases)
        {
            // Plain substring match anywhere in the text, in any case; "prayer requests" is
            // already caught by "prayer request".
            if (text.Contains(phrase, StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }

    private static bool ContainsLabeledPerson(string text)
    {
        foreach (Match match in LabeledDetail.Matches(text))
        {
            string value = match.Groups[2].Value.Trim();
            // A label with nothing after it does not block.
            if (value.Length == 0)
                continue;
            // A merge tag is how the serving plan fills in a name later. Not a person.
            string withoutTags = MergeTag.Replace(value, string.Empty);
            // A value made only of merge tags passes: "Name: {FirstName}" is allowed, while "Name:
            // {FirstName} J" blocks.
            if (withoutTags.Trim().Length > 0)
                return true;
        }
        return false;
    }

    private static Dictionary<string, int> CountTags(string text)
    {
        var counts = new Dictionary<string, int>(StringComparer.Ordinal);
        foreach (string tag in MergeTags(text))
        {
            counts.TryGetValue(tag, out int n);
            counts[tag] = n + 1;
        }
        return counts;
    }

    public static string SystemPrompt(AiWritingRequest request)
    {
        var language = string.IsNullOrWhiteSpace(request?.LanguageName)
            ? "English" : request.LanguageName.Trim();

        var prompt = new StringBuilder();
        prompt.Append("You help church staff write a message they will edit before anyone ");
        prompt.Append("receives it. Write in ").Append(language).Append(". ");
        prompt.Append("Do not add a greeting that names a real person. ");
        prompt.Append("Keep every merge tag exactly as written, including the braces. ");
        prompt.Append("Do not translate, rename, or remove a tag. ");
        prompt.Append("Do not add email addresses, phone numbers, or prayer requests. ");
        prompt.Append("Return only the message text.");

        if (request?.LimitSms == true)
        {
            prompt.Append(" This is a text message. Use only GSM-7 characters. ");
            prompt.Append("Stay within 160 GSM-7 character units. ");
            prompt.Append("The characters ^ { } \\ [ ~ ] | and € each count as two. ");
            prompt.Append("Merge tags use braces, so count those braces as two each.");
        }
        return prompt.ToString();
    }

    public static string UserPrompt(AiWritingRequest request)
    {
        var item = request ?? new AiWritingRequest();
        var prompt = new StringBuilder();
        prompt.Append("Church name: ").Append(Blank(item.ChurchName));
        prompt.Append("\nService times: ").Append(Blank(item.ServiceTimes));
        prompt.Append("\nTone and style notes: ").Append(Blank(item.ToneNotes));
        prompt.Append("\n\nCurrent text:\n").Append(Blank(item.CurrentText));
        prompt.Append("\n\nInstruction:\n").Append(Blank(item.Instruction));
        return prompt.ToString();
    }

    /// <summary>
    /// Check the work and, off the main thread, ask the model. The model call is passed in,
    /// so every rule here can be checked without a network or a window.
    /// </summary>
    public static async Task<AiWritingOutcome> CompleteAsync(
        AiWritingRequest request,
        Func<string, string, Task<AskLorleVelResult>> ask,
        bool? writingEnabled = null,
        bool? keySaved = null)
    {
        // A missing request or model call is reported as a missing instruction, not as a failure.
        if (request == null || ask == null)
            return AiWritingOutcome.Stopped(AiWritingStop.NeedInstruction, Strings.AiWriting_NeedInstruction_Text);

        bool on = writingEnabled ?? ButtonsVisible();
        if (!on)
            return AiWritingOutcome.Stopped(AiWritingStop.Off, Strings.AiWriting_Off_Text);

        var provider = AiProviderCatalog.Active();
        // Unless the caller says otherwise, the active provider's stored key must be non-empty.
        bool key = keySaved ?? XaiApiKeyStore.ReadProviderKey(provider.Id).Length > 0;
        if (!key)
            return AiWritingOutcome.Stopped(AiWritingStop.NeedKey, NeedKeySentence(provider));

        if (!provider.Supports(AiCapability.TextChat))
            return AiWritingOutcome.Stopped(AiWritingStop.Failed, Strings.AiWriting_Failed_Text);

        // Check the whole request first, so a prayer request is refused even if the
        // instruction itself was clean.
        string combined = request.Instruction + "\n" + request.CurrentText + "\n" +
                          request.ChurchName + "\n" + request.ServiceTimes + "\n" + request.ToneNotes;
        Guard(combined, out _, out bool stripped, out bool blocked);
        if (blocked)
            return AiWritingOutcome.Stopped(AiWritingStop.Blocked, Strings.AiWriting_Blocked_Text);

        // Each field is cleaned on its own; only these cleaned values reach the prompts.
        Guard(request.Instruction, out string instruction, out bool a, out _);
        Guard(request.CurrentText, out string currentText, out bool b, out _);
        Guard(request.ChurchName, out string churchName, out _, out _);
        Guard(request.ServiceTimes, out string times, out _, out _);
        Guard(request.ToneNotes, out string tone, out _, out _);
        stripped = stripped || a || b;

        // An instruction made only of contact details is empty after cleaning and is refused here.
        if (instruction.Length == 0)
            return AiWritingOutcome.Stopped(AiWritingStop.NeedInstruction, Strings.AiWriting_NeedInstruction_Text);

        var cleaned = new AiWritingRequest
        {
            Mode = request.Mode,
            Instruction = instruction,
            CurrentText = currentText,
            ChurchName = churchName,
            ServiceTimes = times,
            ToneNotes = tone,
            LanguageName = request.LanguageName,
            LimitSms = request.LimitSms,
            ChurchId = request.ChurchId
        };

        var system = SystemPrompt(cleaned);
        var user = UserPrompt(cleaned);
        var result = await ask(system, user);
        if (!result.Ok)
        {
            var notice = string.IsNullOrWhiteSpace(result.Error)
                ? Strings.AiWriting_Failed_Text : result.Error;
            return AiWritingOutcome.Stopped(AiWritingStop.Failed, notice);
        }

        string text = Unwrap(result.Text);

        // The tags the current text already carries. The instruction is checked too, so a
        // tag carried over in "make it friendlier, keep {X}" still has to come back out.
        string sourceForTags = cleaned.CurrentText;
        foreach (string tag in MergeTags(cleaned.Instruction))
        {
            if (!CountTags(sourceForTags).ContainsKey(tag))
                sourceForTags += "\n" + tag;
        }
        if (!TagsSurvived(sourceForTags, text))
        {
            // One retry that says exactly which tags to keep.
            var again = user + "\n\nThe previous answer changed or dropped a merge tag. " +
                        "Return the message again. These tags must appear exactly, the same " +
                        "number of times: " + string.Join(", ", MergeTags(sourceForTags)) +
                        "\nPrevious answer:\n" + text;
            // Exactly one retry, with the same system prompt and the first answer appended. A
            // failed call or a second miss stops with Tags rather than Failed.
            var retry = await ask(system, again);
            if (!retry.Ok)
                return AiWritingOutcome.Stopped(AiWritingStop.Tags, Strings.AiWriting_Tags_Text);
            text = Unwrap(retry.Text);
            if (!TagsSurvived(sourceForTags, text))
                return AiWritingOutcome.Stopped(AiWritingStop.Tags, Strings.AiWriting_Tags_Text);
        }

        // Checked only after the tags pass, and each kept tag's braces cost two units.
        if (cleaned.LimitSms)
        {
            int length = GsmSeptets(text);
            if (length < 0)
                return AiWritingOutcome.Stopped(AiWritingStop.SmsChars, Strings.AiWriting_SmsChars_Text);
            if (length > SmsLimit)
                return AiWritingOutcome.Stopped(AiWritingStop.SmsLong, Strings.AiWriting_SmsLong_Text);
        }

        string strippedNotice = stripped ? Strings.AiWriting_Stripped_Text : string.Empty;
        // An empty answer passes the SMS check with a count of 0, so it is caught here.
        if (text.Length == 0)
            return AiWritingOutcome.Stopped(AiWritingStop.Failed, Strings.AiWriting_Failed_Text);

        return AiWritingOutcome.Ready(text, strippedNotice);
    }

    /// <summary>The one entry point the window uses.</summary>
    public static async Task<AiWritingOutcome> RunAsync(AiWritingRequest request)
    {
        // Usage is recorded only on success. A null request counts under church 0 as an
        // improvement.
        var outcome = await CompleteAsync(request, AskProviderAsync);
        if (outcome.Ok)
            AiWritingUsage.Record(request?.ChurchId ?? 0, request?.Mode == AiWritingMode.Draft);
        return outcome;
    }

    /// <summary>
    /// Put the answer in place of the selection, or of the whole text when asked to or when
    /// nothing is selected. Returns the new text and where the caret goes.
    /// </summary>
    public static (string Text, int Caret) ReplaceText(string original, bool whole, int start,
        int length, string replacement)
    {
        var current = original ?? string.Empty;
        var answer = replacement ?? string.Empty;
        if (whole || current.Length == 0)
            return (answer, answer.Length);

        // Start and length are clamped to the text. Example: "Hello world", start 6, length 50
        // gives count 5 and replaces "world".
        int from = Math.Clamp(start, 0, current.Length);
        int count = Math.Clamp(length, 0, current.Length - from);
        // An empty selection replaces the whole text rather than inserting at the caret.
        if (count == 0)
            return (answer, answer.Length);

        var result = current.Remove(from, count).Insert(from, answer);
        return (result, from + answer.Length);
    }

    /// <summary>
    /// Put the answer on its own line after the selection, or at the end when nothing is
    /// selected. Returns the new text and where the caret goes.
    /// </summary>
    public static (string Text, int Caret) InsertBelow(string original, int start, int length,
        string addition)
    {
        var current = original ?? string.Empty;
        var answer = addition ?? string.Empty;
        // With nothing selected the start is ignored and the answer goes at the end.
        int from = length > 0 ? Math.Clamp(start, 0, current.Length) : current.Length;
        int count = length > 0 ? Math.Clamp(length, 0, current.Length - from) : 0;
        int split = from + count;

        string head = current.Substring(0, split);
        string tail = current.Substring(split);
        // A break is added only before the answer, never after it, so a tail continues on the
        // answer's last line. Example: "Hi" plus "Yo" gives "Hi\nYo" with the caret at 5.
        if (head.Length > 0 && !head.EndsWith("\n", StringComparison.Ordinal))
            head += "\n";

        return (head + answer + tail, head.Length + answer.Length);
    }

    private static async Task<AskLorleVelResult> AskProviderAsync(string system, string user)
    {
        var provider = AiProviderCatalog.Active();
        string apiKey = XaiApiKeyStore.ReadProviderKey(provider.Id);
        string model = XaiApiKeyStore.ReadProviderModel(provider.Id);
        return await provider.AnswerAsync(apiKey, model, system, null, user);
    }

    private static string NeedKeySentence(IAiProvider provider)
    {
        // The provider charges the church for what AI Writing asks for.
        string bills = string.Equals(provider.Id, "xai", StringComparison.OrdinalIgnoreCase)
            ? "xAI bills the church directly at xAI's rates. LorleVel™ does not add a charge."
            : string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.AiWriting_ProviderBills_Text, provider.DisplayName);
        return Strings.AiWriting_NeedKey_Text + " " + bills;
    }

    private static string Blank(string value)
    {
        var trimmed = (value ?? string.Empty).Trim();
        // Blank fields are spelled out so the model sees the label was left empty.
        return trimmed.Length == 0 ? "(not set)" : trimmed;
    }

    /// <summary>A model sometimes wraps its answer in a code fence.</summary>
    public static string Unwrap(string text)
    {
        var value = (text ?? string.Empty).Trim();
        if (!value.StartsWith("```", StringComparison.Ordinal))
            return value;
        int firstBreak = value.IndexOf('\n');
        int lastFence = value.LastIndexOf("```", StringComparison.Ordinal);
        // Without a line break after the opening fence or a closing fence after it, the text comes
        // back fences and all. Example: "```text\nHi\n```" gives "Hi".
        if (firstBreak < 0 || lastFence <= firstBreak)
            return value;
        return value.Substring(firstBreak + 1, lastFence - firstBreak - 1).Trim();
    }
}
