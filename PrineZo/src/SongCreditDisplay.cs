using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// Which parts of the usage notice reach a slide, and whether it is drawn on every card.
    /// </summary>
    /// <remarks>
    /// Kept apart from SongCreditStyle, which is how the notice looks.
    /// </remarks>
    public sealed class SongCreditDisplay
    {
        /// <summary>Each part is shown unless its flag is false.</summary>
        public static SongCreditDisplay FromFlags(bool? songNumber, bool? detail, bool? everyCard)
        {
            // Null counts as shown; only an explicit false hides a part.
            return new SongCreditDisplay
            {
                IncludeSongNumber = songNumber != false,
                IncludeDetail = detail != false,
                EveryCard = everyCard != false,
            };
        }

        /// <summary>The library's three pickers: 1 hides a part, anything else shows it.</summary>
        public static SongCreditDisplay FromChoices(int numbersIndex, int detailIndex, int whereIndex)
        {
            // Only index 1 hides, so unknown indexes such as -1 from an empty picker show the
            // part.
            return new SongCreditDisplay
            {
                IncludeSongNumber = numbersIndex != 1,
                IncludeDetail = detailIndex != 1,
                EveryCard = whereIndex != 1,
            };
        }

        /// <summary>The library's <see cref="FromChoices"/> indexes, so a song can start where it was last saved.</summary>
        public int NumbersIndex => IncludeSongNumber ? 0 : 1;

        public int DetailIndex => IncludeDetail ? 0 : 1;

        public int WhereIndex => EveryCard ? 0 : 1;

        public bool Same(SongCreditDisplay other) =>
            other != null
            && IncludeSongNumber == other.IncludeSongNumber
            && IncludeDetail == other.IncludeDetail
            && EveryCard == other.EveryCard;

        /// <summary>The song number; false omits it from the notice.</summary>
        public bool IncludeSongNumber { get; init; } = true;

        /// <summary>False omits title, author and copyright.</summary>
        public bool IncludeDetail { get; init; } = true;

        /// <summary>False draws the notice only where a card asks for it and holds it back elsewhere.</summary>
        public bool EveryCard { get; init; } = true;

        /// <summary>
        /// The default shows every part on every card.
        /// </summary>
        public static SongCreditDisplay Today { get; } = new SongCreditDisplay();
    }

    /// <summary>What a slide draws, and what is held back for somewhere else in the run.</summary>
    public readonly struct SongCreditChoice
    {
        /// <summary>
        /// The explicit constructor lets the property initialisers run, so Drawn and Slot start
        /// empty rather than null.
        /// </summary>
        public SongCreditChoice()
        {
        }

        public string Drawn { get; init; } = string.Empty;

        public string Slot { get; init; } = string.Empty;

        public bool HoldKey { get; init; }
    }

    /// <summary>
    /// What the usage notice says, on whatever it lands on.
    /// </summary>
    /// <remarks>
    /// This never draws: it is the one place the stored data and the words meet, and the
    /// renderer is given text. It is left out on cards that carry no lyric.
    /// </remarks>
    public static class SongCredits
    {
        /// <summary>
        /// The notice's lines: title and writers, copyright, then song number and licence, each
        /// left out when blank or not chosen.
        /// </summary>
        public static string Format(string title, string writers, string copyright, string songNumber, string license, SongCreditDisplay? display = null)
        {
            SongCreditDisplay choose = display ?? SongCreditDisplay.Today;
            if (!choose.IncludeDetail)
            {
                title = string.Empty;
                writers = string.Empty;
                copyright = string.Empty;
            }

            if (!choose.IncludeSongNumber)
                songNumber = string.Empty;

            var lines = new List<string>();

            // Quoted is done first so that a title that is blank after stripping quotes does not
            // make an empty line.
            string quoted = Quoted(title);
            string authorLine = (writers ?? string.Empty).Trim();
            // Title and writers share one line joined by " · ", e.g. "Song" · A. Writer.
            if (quoted.Length > 0 && authorLine.Length > 0)
                lines.Add(quoted + " · " + authorLine);
            else if (quoted.Length > 0)
                lines.Add(quoted);
            else if (authorLine.Length > 0)
                lines.Add(authorLine);

            string holder = (copyright ?? string.Empty).Trim();
            if (holder.Length > 0)
                lines.Add(holder);

            var tail = new List<string>();
            string number = (songNumber ?? string.Empty).Trim();
            string licence = (license ?? string.Empty).Trim();
            if (number.Length > 0)
                tail.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("Credit_Song"), number));
            if (licence.Length > 0)
                tail.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("Credit_License"), licence));
            if (tail.Count > 0)
                lines.Add(string.Join(" · ", tail));

            // Lines are joined with "\n" only, and every blank part is left out, so no empty lines
            // appear.
            return string.Join("\n", lines);
        }

        /// <summary>
        /// What one slide draws, given how the notice is set and whether it is shown here.
        /// </summary>
        public static string For(WorshipPreviewModel model, string section, string? body = null, SongCreditStyle? credits = null, bool lyricFree = false, SongCreditDisplay? display = null, bool showHere = true)
        {
            return Choose(model, section, body, credits, lyricFree, display, showHere).Drawn;
        }

        /// <summary>
        /// <see cref="For"/> with the notice held back instead of discarded when it is not drawn
        /// on this card.
        /// </summary>
        public static SongCreditChoice Choose(WorshipPreviewModel? model, string section, string? body, SongCreditStyle? credits, bool lyricFree, SongCreditDisplay? display, bool showHere)
        {
            // Only lyrics mode gets a notice; any other mode, or a null model, gets an empty
            // choice.
            if (model == null || !string.Equals(model.Mode, "lyrics", StringComparison.OrdinalIgnoreCase))
                return new SongCreditChoice();
            if (Hides(section, body) || lyricFree)
                return new SongCreditChoice();

            var choose = display ?? SongCreditDisplay.Today;
            var draw = credits ?? WorshipSlideDefaults.LoadCredit();
            string full = Format(model.Title, model.Author, model.Copyright, model.Ccli, draw.License, choose);
            // When the notice is not drawn on every card and not shown here, it is held in Slot so
            // another card can draw it.
            if (choose.EveryCard || showHere)
                return new SongCreditChoice { Drawn = full };
            return new SongCreditChoice
            {
                Drawn = string.Empty,
                Slot = full,
                HoldKey = full.Length > 0,
            };
        }

        /// <summary>
        /// True when the card carries sung words and is neither lyric-free nor hidden.
        /// </summary>
        public static bool IsSungCard(string section, string? body, bool lyricFree)
        {
            if (lyricFree || Hides(section, body))
                return false;
            // "\r\n" is turned into "\n" so a body that holds only line breaks counts as empty
            // once trimmed.
            string text = (body ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).Trim();
            return text.Length > 0;
        }

        /// <summary>
        /// The index of the first sung card, or -1 when there is none.
        /// </summary>
        public static int FirstSungIndex(System.Collections.Generic.IReadOnlyList<WorshipSlidePage>? pages)
        {
            if (pages == null)
                return -1;
            for (int i = 0; i < pages.Count; i++)
            {
                var page = pages[i];
                if (IsSungCard(page.Section, page.Body, page.LyricFree))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// A hymnal page, known by its section or its first line; the notice is never drawn on one.
        /// </summary>
        public static bool Hides(string section, string? body)
        {
            if (string.Equals((section ?? string.Empty).Trim(), "Hymnal", StringComparison.OrdinalIgnoreCase))
                return true;

            // Only a first line that is exactly "Hymnal" followed by a line break hides the card;
            // "Hymnal" alone with no line break does not.
            string text = (body ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).TrimStart();
            return text.StartsWith("Hymnal\n", StringComparison.OrdinalIgnoreCase);
        }

        private static string Quoted(string title)
        {
            // Quotes the user already typed are stripped before one pair is added, so a quoted
            // title is not quoted twice.
            string trimmed = (title ?? string.Empty).Trim().Trim('"');
            return trimmed.Length == 0 ? string.Empty : "\"" + trimmed + "\"";
        }
    }
}
