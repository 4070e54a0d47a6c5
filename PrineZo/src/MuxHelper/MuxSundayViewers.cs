using System.Text.Json;
using PrineZo;
using PrineZo.Properties;

namespace MuxHelper
{

#region Sunday-morning audience count

/// <summary>The audience from Mux Data for every Sunday service window.</summary>
public sealed class MuxSundayViewers
{
    /// <summary>
    /// Empty rather than null, so callers can loop over a failed result without a check.
    /// </summary>
    public IReadOnlyList<ServiceViewerGroup> Services { get; init; } = Array.Empty<ServiceViewerGroup>();
    /// <summary>
    /// Null when no total could be worked out, as in a result built by Failed.
    /// </summary>
    public int? SundayTotal { get; init; }
    public string Reason { get; init; } = string.Empty;
    public string Detail { get; init; } = string.Empty;

    /// <summary>
    /// A null detail is stored as an empty string, keeping Detail non-null.
    /// </summary>
    public static MuxSundayViewers Failed(string reason, string detail)
        => new() { Reason = reason, Detail = detail ?? string.Empty };
}
#endregion

#region Mux asset reply models
public class AssetResponse
{
    [System.Text.Json.Serialization.JsonPropertyName("id")]              public string? Id { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("created_at")]      public string? CreatedAt { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("status")]          public string? Status { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("playback_ids")]    public List<PlaybackId>? PlaybackIds { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("live_stream_id")]  public string? LiveStreamId { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("meta")]            public AssetMeta? Meta { get; set; }

    [System.Text.Json.Serialization.JsonIgnore]
    public string Title => Meta?.Title ?? string.Empty;
}
public class AssetMeta
{
    [System.Text.Json.Serialization.JsonPropertyName("title")] public string? Title { get; set; }
}
public class PlaybackId
{
    [System.Text.Json.Serialization.JsonPropertyName("policy")] public string? Policy { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("id")]     public string? Id { get; set; }
}
public class OverallMetricResponse
{
    [System.Text.Json.Serialization.JsonPropertyName("data")] public OverallMetricData? Data { get; set; }
}
public class OverallMetricData
{
    [System.Text.Json.Serialization.JsonPropertyName("value")]
    [System.Text.Json.Serialization.JsonConverter(typeof(MuxMetricCountConverter))]
    public int Value { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("total_views")]
    [System.Text.Json.Serialization.JsonConverter(typeof(MuxMetricCountConverter))]
    public int TotalViews { get; set; }
}

internal sealed class MuxMetricCountConverter : System.Text.Json.Serialization.JsonConverter<int>
{
    /// <summary>
    /// HandleNull makes the serializer pass a JSON null to Read instead of failing on a
    /// non-nullable int, so a null count reads as 0.
    /// </summary>
    public override bool HandleNull => true;

    public override int Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Every token shape comes out as a count of zero or more and never throws, so one odd
        // value cannot fail the whole reply.
        switch (reader.TokenType)
        {
            case JsonTokenType.Null:
                return 0;
            case JsonTokenType.Number:
                // Order matters: int first, then long for values past int range, then double for
                // fractions or exponents; 12.6 reads as 13.
                if (reader.TryGetInt32(out int n)) return NonNegative(n);
                if (reader.TryGetInt64(out long l)) return Clamp(l);
                if (reader.TryGetDouble(out double d)) return RoundViewerCount(d);
                // A number that none of the three reads is taken as no audience.
                return 0;
            case JsonTokenType.String:
                // Counts sent as text, such as "1200" or "12.5", follow the same rules as numbers.
                return CountFromText(reader.GetString());
            case JsonTokenType.StartObject:
            case JsonTokenType.StartArray:
                // Skip moves the reader past the whole object or array, so the reader is left at
                // the end of this value and the next property still reads correctly.
                reader.Skip();
                return 0;
            default:
                return 0;
        }
    }

    public override void Write(Utf8JsonWriter writer, int value, JsonSerializerOptions options)
        => writer.WriteNumberValue(value);

    private static int CountFromText(string? text)
    {
        if (string.IsNullOrWhiteSpace(text)) return 0;
        text = text.Trim();
        // Invariant culture keeps "1,200" or "1.5" from being read by the chosen screen language,
        // since Apply changes CurrentCulture.
        if (long.TryParse(text, System.Globalization.NumberStyles.Integer,
                System.Globalization.CultureInfo.InvariantCulture, out long whole))
            return Clamp(whole);
        // Only reached when the text is not a whole number; "1e3" reads as 1000 and "abc" as 0.
        if (double.TryParse(text, System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out double fractional))
            return RoundViewerCount(fractional);
        return 0;
    }

    private static int RoundViewerCount(double number)
    {
        // NaN, infinities, zero and negatives all give 0, so no audience count is ever negative.
        if (double.IsNaN(number) || double.IsInfinity(number) || number <= 0) return 0;
        // AwayFromZero rounds 2.5 to 3 where the default banker's rounding would give 2.
        double rounded = Math.Round(number, MidpointRounding.AwayFromZero);
        // Compared as a double before the cast, because casting a value past int range to int is
        // not a reliable clamp.
        if (rounded >= int.MaxValue) return int.MaxValue;
        return (int)rounded;
    }

    /// <summary>
    /// Negative values become 0 and values past int range become int.MaxValue, so 5000000000 reads
    /// as 2147483647.
    /// </summary>
    private static int Clamp(long number)
    {
        if (number <= 0) return 0;
        if (number >= int.MaxValue) return int.MaxValue;
        return (int)number;
    }

    private static int NonNegative(int number) => number < 0 ? 0 : number;
}
#endregion

}

namespace PrineZo
{
    /// <summary>
    /// Which language the program's own screens are written in: English, Spanish, Korean or
    /// Portuguese. English is the fall-through for any unexpected code.
    /// </summary>
    public static class AppLanguage
    {
        public const string EnglishCode = "en";
        public const string SpanishCode = "es";
        public const string KoreanCode = "ko";
        public const string EnglishEndonym = "English";
        public const string SpanishEndonym = "Español";
        /// <summary>BCP code for Portuguese strings.</summary>
        public const string PortugueseCode = "pt";
        public const string PortugueseEndonym = "Português";

        /// <summary>Korean endonym.</summary>
        public const string KoreanEndonym = "한국어";

        /// <summary>
        /// The short name of the one-line file that holds this machine's language, both in the
        /// data folder and beside the program where the installer writes it.
        /// </summary>
        public const string MachineFileName = "ui-language.txt";

        /// <summary>
        /// True when this machine is currently showing Spanish screens. Read off the UI culture
        /// that <see cref="Apply"/> sets.
        /// </summary>
        public static bool UsingSpanish => string.Equals(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, SpanishCode, StringComparison.OrdinalIgnoreCase);

        /// <summary>True when on-screen strings and speech use Brazilian Portuguese.</summary>
        public static bool UsingPortuguese => string.Equals(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, PortugueseCode, StringComparison.OrdinalIgnoreCase);

        /// <summary>True when on-screen strings and speech use Korean.</summary>
        public static bool UsingKorean => string.Equals(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, KoreanCode, StringComparison.OrdinalIgnoreCase);

        /// <summary>Language code for narration / speech recognition.</summary>
        public static string SpeechLanguageCode
        {
            get
            {
                // The two-letter name reduces regional cultures, so es-US and es-ES both give
                // "es".
                string two = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                if (string.Equals(two, KoreanCode, StringComparison.OrdinalIgnoreCase)) return KoreanCode;
                if (string.Equals(two, SpanishCode, StringComparison.OrdinalIgnoreCase)) return SpanishCode;
                if (string.Equals(two, PortugueseCode, StringComparison.OrdinalIgnoreCase)) return PortugueseCode;
                return EnglishCode;
            }
        }

        /// <summary>The installer's copy of the machine's language, beside the program.</summary>
        public static string InstallerFilePath => Path.Combine(AppContext.BaseDirectory, MachineFileName);

        /// <summary>Any code, culture name or endonym reduced to one of the offered codes; English otherwise.</summary>
        public static string Normalize(string? code)
        {
            // Null, empty and blank all give English.
            if (string.IsNullOrWhiteSpace(code)) return EnglishCode;
            string trimmed = code.Trim();
            // Portuguese is checked first and takes any "pt-" region, while Spanish and Korean
            // accept only the listed region names.
            if (IsPortugueseToken(trimmed)) return PortugueseCode;
            if (string.Equals(trimmed, SpanishCode, StringComparison.OrdinalIgnoreCase)
                || string.Equals(trimmed, "es-ES", StringComparison.OrdinalIgnoreCase)
                || string.Equals(trimmed, "es-US", StringComparison.OrdinalIgnoreCase)
                || string.Equals(trimmed, SpanishEndonym, StringComparison.OrdinalIgnoreCase))
                return SpanishCode;
            if (string.Equals(trimmed, KoreanCode, StringComparison.OrdinalIgnoreCase)
                || string.Equals(trimmed, "ko-KR", StringComparison.OrdinalIgnoreCase)
                || string.Equals(trimmed, KoreanEndonym, StringComparison.OrdinalIgnoreCase))
                return KoreanCode;
            return EnglishCode;
        }

        /// <summary>
        /// "Portugues" without the accent is accepted alongside the endonym, so text typed without
        /// the accent still matches.
        /// </summary>
        private static bool IsPortugueseToken(string trimmed)
            => string.Equals(trimmed, PortugueseCode, StringComparison.OrdinalIgnoreCase)
               || trimmed.StartsWith("pt-", StringComparison.OrdinalIgnoreCase)
               || string.Equals(trimmed, PortugueseEndonym, StringComparison.OrdinalIgnoreCase)
               || string.Equals(trimmed, "Portugues", StringComparison.OrdinalIgnoreCase);

        public static bool IsSpanish(string? code) => Normalize(code) == SpanishCode;

        public static bool IsKorean(string? code) => Normalize(code) == KoreanCode;

        public static bool IsPortuguese(string? code) => Normalize(code) == PortugueseCode;

        /// <summary>Position of a language in <see cref="Choices"/>; English's when unknown.</summary>
        public static int IndexOf(string? code)
        {
            string normalized = Normalize(code);
            for (int i = 0; i < Choices.Count; i++)
            {
                // Normalize only returns codes that are in Choices, so this loop always finds a
                // match and the fallback of 0, English, is only a guard.
                if (Choices[i].Code == normalized) return i;
            }
            return 0;
        }

        /// <summary>The code at a position in <see cref="Choices"/>; English when out of range.</summary>
        public static string CodeAt(int index)
        {
            // Guards against a picker index of -1 when nothing is selected.
            if (index < 0 || index >= Choices.Count) return EnglishCode;
            return Choices[index].Code;
        }

        /// <summary>The culture that goes with a language code.</summary>
        public static System.Globalization.CultureInfo CultureFor(string? code)
        {
            if (IsPortuguese(code)) return Portuguese;
            if (IsKorean(code)) return Korean;
            // Anything that is not Portuguese, Korean or Spanish falls through to English.
            if (!IsSpanish(code)) return English;
            return Spanish;
        }

        // The languages, in the order they are offered. One source of truth so the picker,
        // the normaliser, and the culture lookup can never disagree about what exists.
        public readonly record struct LanguageChoice(string Code, string Endonym);

        /// <summary>
        /// The order here is the order in the picker, and IndexOf and CodeAt depend on it; moving
        /// an entry changes which index maps to which code.
        /// </summary>
        public static IReadOnlyList<LanguageChoice> Choices { get; } =
        [
            new(EnglishCode, EnglishEndonym),
            new(SpanishCode, SpanishEndonym),
            new(PortugueseCode, PortugueseEndonym),
            new(KoreanCode, KoreanEndonym),
        ];

        /// <summary>
        /// The fixed English (en-US) culture, used wherever a date is written or read that will
        /// cross a machine, a file, or the network.
        /// </summary>
        public static readonly System.Globalization.CultureInfo English =
            System.Globalization.CultureInfo.GetCultureInfo("en-US");

        /// <summary>
        /// Spanish month and day names with US date, time and number patterns, so a date written
        /// by one machine is read by every machine.
        /// </summary>
        public static readonly System.Globalization.CultureInfo Spanish = CreateSpoken("es-US", "es-ES");

        /// <summary>
        /// Portuguese (pt-BR) month and day names with US date, time and number patterns.
        /// </summary>
        public static readonly System.Globalization.CultureInfo Portuguese = CreateSpoken("pt-BR", "pt-BR");

        /// <summary>
        /// Korean (ko-KR) month and day names with US date, time and number patterns.
        /// </summary>
        public static readonly System.Globalization.CultureInfo Korean = CreateSpoken("ko-KR", "ko-KR");

        private static System.Globalization.CultureInfo CreateSpoken(
            string cultureName,
            string monthSourceName)
        {
            // GetCultureInfo returns a read-only cached culture, so it is cloned before its
            // formats are replaced.
            var spoken = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.GetCultureInfo(cultureName)
                .Clone();
            // en-US supplies every pattern, separator and the number format, so dates and numbers
            // written in any language read back the same way.
            var invariant = System.Globalization.CultureInfo.GetCultureInfo("en-US");
            var months = System.Globalization.CultureInfo.GetCultureInfo(monthSourceName).DateTimeFormat;

            spoken.NumberFormat = (System.Globalization.NumberFormatInfo)invariant.NumberFormat.Clone();
            // The format is cloned before editing, so the cached culture's own format is never
            // changed.
            var format = (System.Globalization.DateTimeFormatInfo)spoken.DateTimeFormat.Clone();
            format.ShortDatePattern = invariant.DateTimeFormat.ShortDatePattern;
            format.LongDatePattern = invariant.DateTimeFormat.LongDatePattern;
            format.MonthDayPattern = invariant.DateTimeFormat.MonthDayPattern;
            format.YearMonthPattern = invariant.DateTimeFormat.YearMonthPattern;
            format.ShortTimePattern = invariant.DateTimeFormat.ShortTimePattern;
            format.LongTimePattern = invariant.DateTimeFormat.LongTimePattern;
            format.FullDateTimePattern = invariant.DateTimeFormat.FullDateTimePattern;
            format.DateSeparator = invariant.DateTimeFormat.DateSeparator;
            format.TimeSeparator = invariant.DateTimeFormat.TimeSeparator;
            format.AMDesignator = invariant.DateTimeFormat.AMDesignator;
            format.PMDesignator = invariant.DateTimeFormat.PMDesignator;
            format.FirstDayOfWeek = invariant.DateTimeFormat.FirstDayOfWeek;
            // Name arrays are cloned so the new culture shares no arrays with the cached source
            // culture.
            format.MonthNames = (string[])months.MonthNames.Clone();
            format.AbbreviatedMonthNames = (string[])months.AbbreviatedMonthNames.Clone();
            format.MonthGenitiveNames = (string[])months.MonthGenitiveNames.Clone();
            format.AbbreviatedMonthGenitiveNames = (string[])months.AbbreviatedMonthGenitiveNames.Clone();
            format.DayNames = (string[])months.DayNames.Clone();
            format.AbbreviatedDayNames = (string[])months.AbbreviatedDayNames.Clone();
            format.ShortestDayNames = (string[])months.ShortestDayNames.Clone();

            spoken.DateTimeFormat = format;
            // The result is read-only, so code that receives it cannot change the shared static
            // culture.
            return System.Globalization.CultureInfo.ReadOnly(spoken);
        }

        /// <summary>
        /// Apply <paramref name="code"/> to the current thread (and to any thread that starts
        /// later) and reload the cached string table. Call first thing at startup, before any
        /// form is created.
        /// </summary>
        public static void Apply(string? code)
        {
            var culture = CultureFor(code);
            // Both the default and the current thread are set, so threads started later pick up
            // the same culture.
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;
            System.Globalization.CultureInfo.CurrentUICulture = culture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
            System.Globalization.CultureInfo.CurrentCulture = culture;
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            // Without this, strings already loaded would stay in the previous language.
            Strings.ReleaseCachedResources();
            ManualScreenshotEntry.ResetTitleMap();
        }

        /// <summary>
        /// The user's setting if there is one, else the machine's, else English.
        /// </summary>
        public static string EffectiveCode(string? userSetting, string? machineSetting)
        {
            // A blank user setting does not hide the machine's setting.
            if (!string.IsNullOrWhiteSpace(userSetting)) return Normalize(userSetting);
            if (!string.IsNullOrWhiteSpace(machineSetting)) return Normalize(machineSetting);
            return EnglishCode;
        }

        /// <summary>Whether the saved user settings hold a language.</summary>
        public static bool HasUserChoice => !string.IsNullOrWhiteSpace(Properties.Settings.Default.UiLanguage);

        /// <summary>
        /// Whether the language choice is saved with the account rather than the machine: it is
        /// when the account's own settings file exists.
        /// </summary>
        public static bool StorePerUser(bool userSettingsFileExists)
        {
            return userSettingsFileExists;
        }

        /// <summary>This machine's word for the language; null if none.</summary>
        public static string? ReadMachine()
        {
            try
            {
                // There are two copies of the machine's answer; whichever was written last is used.
                string? path = NewestLanguageFile(
                    PrineZoDataFolder.NewestExisting(MachineFileName),
                    InstallerFilePath);
                // File.Exists returns false for a null path, so having neither copy returns null
                // here.
                if (!File.Exists(path)) return null;
                string word = File.ReadAllText(path).Trim();
                // Blank file contents count as no setting, so EffectiveCode moves on to the next
                // source.
                return string.IsNullOrWhiteSpace(word) ? null : Normalize(word);
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// The copy of the machine's answer that was written most recently. When both exist and
        /// the installer's copy is not strictly newer, the data-folder copy wins.
        /// </summary>
        public static string? NewestLanguageFile(string? dataFolderCopy, string? installerCopy)
        {
            // File.Exists returns false for a null or empty path, so this needs no separate check,
            // unlike the installer line.
            bool data = File.Exists(dataFolderCopy);
            bool installer = !string.IsNullOrEmpty(installerCopy) && File.Exists(installerCopy);

            if (data && installer)
                return File.GetLastWriteTimeUtc(installerCopy!) > File.GetLastWriteTimeUtc(dataFolderCopy!)
                    ? installerCopy : dataFolderCopy;

            // When neither exists, the data-folder path is returned anyway, and the caller's own
            // existence check handles it.
            return installer ? installerCopy : dataFolderCopy;
        }

        /// <summary>Startup: read the saved / machine settings and apply.</summary>
        public static void ApplySaved()
        {
            // Normalize here gives EffectiveCode a known code, not raw setting text.
            string? userChoice = HasUserChoice ? Normalize(Properties.Settings.Default.UiLanguage) : null;
            Apply(EffectiveCode(userChoice, ReadMachine()));
        }

        /// <summary>
        /// Ask which language to run in (English, Spanish, Portuguese &amp; Korean) the first
        /// time this account signs in, then save the choice.
        /// Idle on a normal launch without showing anything.
        /// </summary>
        public static void EnsureSetupChoice(System.Windows.Forms.IWin32Window owner)
        {
            if (HasUserChoice) return;   // already chosen - never ask; the word is applied by ApplySaved
            // Without an account settings file the choice is kept for the machine, so a word this
            // dialog saved in the data folder also counts as already chosen; the installer's copy
            // beside the program does not.
            if (!StorePerUser(UserSettingsFileExists()) && File.Exists(PrineZoDataFolder.NewestExisting(MachineFileName))) return;

            // The dialog opens with the machine's language, or English, already selected.
            using var dlg = new FormSetupLanguage(EffectiveCode(null, ReadMachine()));
            OwnedDialog.ShowDialogInFront(owner, dlg);
            SaveChoice(dlg.SelectedCode);
        }

        /// <summary>Persist the user's pick (per-user, or for this machine) + apply immediately.</summary>
        public static void SaveChoice(string code)
        {
            string normalized = Normalize(code);
            // The choice is stored only per account or only per machine, never both.
            if (StorePerUser(UserSettingsFileExists()))
            {
                // When the gate refuses a write, the language is still applied for this session
                // but nothing is saved, and the person is not updated.
                if (!UserSettingsWriteGate.AllowsWrite)
                {
                    Apply(normalized);
                    return;
                }
                Properties.Settings.Default.UiLanguage = normalized;
                Properties.Settings.Default.Save();
            }
            else
            {
                PrineZoDataFolder.TryWriteText(MachineFileName, normalized);
            }

            // Applied after saving, so the screens only switch once the choice has been stored.
            Apply(normalized);

            // Also store the choice on the signed-in person.
            try { PrineZoDatabase.Instance.RememberSignedInAlertLanguage(normalized); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The chosen language was applied, and it was not stored on the signed-in person.", ex);
            }
        }

        /// <summary>Whether this account already has a user-level settings file.</summary>
        public static bool UserSettingsFileExists()
        {
            try
            {
                var cfg = System.Configuration.ConfigurationManager.OpenExeConfiguration(
                    System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal);
                // A blank path is checked first because File.Exists on it would be false anyway;
                // any configuration error counts as no file.
                return !string.IsNullOrWhiteSpace(cfg.FilePath) && File.Exists(cfg.FilePath);
            }
            catch (Exception) { return false; }
        }

        // ---- Language-aware date/time text ---------------------------------
        // Dates and times for people to read follow the chosen language.

        /// <summary>A date for a person to read, in their language.</summary>
        public static string FormatShortDate(DateTime value)
            => value.ToString("d", System.Globalization.CultureInfo.CurrentCulture);

        /// <summary>A time of day for a person to read, in their language.</summary>
        public static string FormatShortTime(DateTime value)
            => value.ToString("t", System.Globalization.CultureInfo.CurrentCulture);

        /// <summary>Something a person typed as a date.</summary>
        public static bool TryParseUserDate(string? text, out DateTime value)
        {
            string trimmed = (text ?? string.Empty).Trim();
            if (trimmed.Length == 0) { value = default; return false; }

            // Month first whatever the language.
            if (TryParseMonthFirst(trimmed, out value)) return true;

            return System.DateTime.TryParse(trimmed, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.AllowWhiteSpaces, out value);
        }

        /// <summary>Read a slashed date month first whatever the language - calendars, spreadsheets and US Excel all write these.</summary>
        public static bool TryParseMonthFirst(string? text, out DateTime value)
        {
            string trimmed = (text ?? string.Empty).Trim();
            // Exact patterns also accept a month and year alone, such as "3/2024", which becomes
            // the first of that month.
            string[] patterns = ["MM/dd/yyyy", "M/d/yyyy", "MM/yyyy", "M/yyyy"];
            if (System.DateTime.TryParseExact(trimmed, patterns,
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out value))
                return true;
            // The en-US fallback accepts spelled-out English dates, such as "March 7, 2024".
            return System.DateTime.TryParse(trimmed, English,
                System.Globalization.DateTimeStyles.AllowWhiteSpaces, out value);
        }
    }
}
