/*
 * Decides whether an announcement slide announces one of the upcoming events, and holds fixed
 * point sizes and a line-wrap estimate for announcement slides. Decide first compares a stored
 * slide event ID against IdFor of each event. Failing that, it matches by name (Names,
 * TitleClose), calendar date and time (SameEvent, TimesAgree), and clears an event only when
 * exactly one matches. CoversRecurring checks separately whether slide text contains an event's
 * title, for slides with recurring wording or no date. Name comparisons go through
 * UpcomingEventPlanner.NormalizeTitle and lowercase both sides first.
 */
using System;
using System.Globalization;

namespace PrineZo
{
    public static class AnnouncementEventMatch
    {
        /// <summary>
        /// Builds the identifier that Decide compares stored event IDs against: the event's own
        /// trimmed EventId if set, otherwise a key, a "|" and When as twelve digits of year, month,
        /// day, hour and minute, so a 2:30 PM event ends in "1430".
        /// </summary>
        public static string IdFor(UpcomingEventSlide slide)
        {
            if (slide == null) return string.Empty;
            if (!string.IsNullOrWhiteSpace(slide.EventId)) return slide.EventId.Trim();
            // A blank Key falls back to a key derived from the title, so two slides with the same
            // title and start time give the same identifier.
            string key = string.IsNullOrWhiteSpace(slide.Key) ? UpcomingEventPlanner.KeyFor(slide.Title) : slide.Key.Trim();
            return key + "|" + slide.When.ToString("yyyyMMddHHmm", CultureInfo.InvariantCulture);
        }

        public static AnnouncementEventDecision Decide(AnnouncementSeenSlide slide,
            System.Collections.Generic.IReadOnlyList<UpcomingEventSlide> events, DateTime sunday)
        {
            // Title and body are joined with a newline so that the date and clock searches see
            // both.
            string slideText = ((slide?.Title ?? string.Empty) + "\n" + (slide?.Text ?? string.Empty)).Trim();
            // A slide with no title is named by its first text line.
            string title = string.IsNullOrWhiteSpace(slide?.Title) ? FirstLine(slide?.Text) : slide.Title.Trim();
            DateTime? date = AnnouncementEventDate.Find(slideText, sunday);
            DateTime? clock = AnnouncementSlidePhrases.ClockFrom(slideText);
            // The found values stay empty strings when nothing was recognised; invariant culture
            // keeps the AM/PM marker of "h:mm tt" stable.
            string foundDate = date.HasValue ? date.Value.ToString("M/d/yyyy", CultureInfo.InvariantCulture) : string.Empty;
            string foundTime = clock.HasValue ? clock.Value.ToString("h:mm tt", CultureInfo.InvariantCulture) : string.Empty;

            // The stored event ID is tried first and settles the matter.
            if (!string.IsNullOrWhiteSpace(slide?.EventId) && events != null)
            {
                foreach (UpcomingEventSlide pick in events)
                {
                    if (pick != null && string.Equals(IdFor(pick), slide.EventId, StringComparison.OrdinalIgnoreCase))
                        return new AnnouncementEventDecision { Clear = true, Event = pick, FoundTitle = title, FoundDate = foundDate, FoundTime = foundTime };
                }
            }

            // With neither a title nor a date there is nothing to match by name and date, so a
            // bare decision is returned with no found values set.
            if (title.Length == 0 && !date.HasValue)
                return new AnnouncementEventDecision();

            System.Collections.Generic.List<UpcomingEventSlide> matches = new System.Collections.Generic.List<UpcomingEventSlide>();
            if (events != null)
            {
                foreach (UpcomingEventSlide candidate in events)
                {
                    // Events whose title UpcomingEventPlanner.IsWeeklyService accepts are never
                    // candidates, so a slide can't clear them by name and date.
                    if (candidate == null || UpcomingEventPlanner.IsWeeklyService(candidate.Title)) continue;
                    if (SameEvent(slideText, date, clock, candidate)) matches.Add(candidate);
                }
            }

            // A single named match with a date on the slide removes the event.
            if (matches.Count == 1 && date.HasValue
                && Names(slideText, matches[0].Title))
            {
                // Two or more matching events are treated as ambiguous and fall through to a
                // decision that clears nothing.
                return new AnnouncementEventDecision { Clear = true, Event = matches[0], FoundTitle = title, FoundDate = foundDate, FoundTime = foundTime };
            }

            // The found title, date and time are still reported when no event is cleared.
            return new AnnouncementEventDecision { Clear = false, FoundTitle = title, FoundDate = foundDate, FoundTime = foundTime };
        }

        /// <summary>
        /// Returns true when the slide text, after normalisation, contains the event's normalised
        /// title. A slide that gives a specific date without recurring wording is taken to be about
        /// one occurrence, so it returns false.
        /// </summary>
        public static bool CoversRecurring(string slideText, string eventTitle, DateTime sunday)
        {
            string text = slideText ?? string.Empty;
            if (text.Trim().Length == 0 || string.IsNullOrWhiteSpace(eventTitle)) return false;
            bool recurring = AnnouncementSlideIdentity.RecurringWording(text);
            if (!recurring)
            {
                if (AnnouncementEventDate.Find(text, sunday).HasValue) return false;
            }

            string key = UpcomingEventPlanner.NormalizeTitle(eventTitle).ToLowerInvariant();
            // Normalised titles under 8 characters never count, so a short title such as "choir"
            // returns false here even when it appears in the slide.
            if (key.Length < 8) return false;
            string normalized = UpcomingEventPlanner.NormalizeTitle(text).ToLowerInvariant();
            return normalized.Contains(key, StringComparison.Ordinal);
        }

        /// <summary>
        /// The time of day is ignored when comparing dates; only the calendar date of When must
        /// equal the slide's date.
        /// </summary>
        private static bool SameEvent(string title, DateTime? date, DateTime? clock, UpcomingEventSlide candidate)
        {
            if (!Names(title, candidate.Title)) return false;

            // The slide must name the event AND give the date it meets.
            if (!date.HasValue || date.Value.Date != candidate.When.Date) return false;

            return TimesAgree(clock, candidate);
        }

        /// <summary>
        /// Gathers the event's known times: When's time of day unless it is midnight, which counts
        /// as no time, plus every clock found in Body. With a 6:00 PM start and 8:00 PM in the
        /// body, a slide saying 7:15 is in range, and 5:40 passes as 20 minutes from the earliest
        /// time. A slide saying 8:20 fails, being outside the range and 140 minutes after 6:00.
        /// </summary>
        private static bool TimesAgree(DateTime? slideClock, UpcomingEventSlide candidate)
        {
            // An event with no scheduled time can meet on the date. A slide with no
            // clock at all is then fine too.
            System.Collections.Generic.List<TimeSpan> times = new System.Collections.Generic.List<TimeSpan>();
            if (candidate.When.TimeOfDay != TimeSpan.Zero) times.Add(candidate.When.TimeOfDay);
            foreach (DateTime each in AnnouncementSlidePhrases.AllClocks(candidate.Body)) times.Add(each.TimeOfDay);
            if (!slideClock.HasValue || times.Count == 0) return true;

            TimeSpan earliest = times[0];
            TimeSpan latest = times[0];
            foreach (TimeSpan each in times)
            {
                if (each < earliest) earliest = each;
                if (each > latest) latest = each;
            }
            TimeSpan t = slideClock.Value.TimeOfDay;
            if (t >= earliest && t <= latest) return true;

            // Allow half an hour around the earliest time.
            return Math.Abs((t - earliest).TotalMinutes) <= 30;
        }

        /// <summary>
        /// Tries three tests in turn: close titles, a one-word name of at least 3 characters
        /// appearing as a whole word, or the name's initials of at least 3 letters appearing as a
        /// whole word. For example, "vacation bible school" gives "vbs".
        /// </summary>
        private static bool Names(string title, string name)
        {
            if (TitleClose(title, name)) return true;

            string titleNorm = UpcomingEventPlanner.NormalizeTitle(title).ToLowerInvariant();
            string nameNorm = UpcomingEventPlanner.NormalizeTitle(name).ToLowerInvariant();
            if (titleNorm.Length == 0 || nameNorm.Length == 0) return false;

            // A one-word name standing alone in the slide names that event.
            if (!nameNorm.Contains(' ') && nameNorm.Length >= 3
                && WholeWord(titleNorm, nameNorm))
            {
                return true;
            }

            string initials = Initials(nameNorm);
            return initials.Length >= 3 && WholeWord(titleNorm, initials);
        }

        /// <summary>
        /// The word is escaped so its characters match literally, and the \b anchors stop it
        /// matching inside a longer word.
        /// </summary>
        private static bool WholeWord(string text, string word)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(text,
                "\\b" + System.Text.RegularExpressions.Regex.Escape(word) + "\\b",
                System.Text.RegularExpressions.RegexOptions.CultureInvariant);
        }

        private static string Initials(string title)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            // Splits on spaces only; the small joining words below contribute no letter.
            foreach (string part in title.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                switch (part)
                {
                    case "of":
                    case "at":
                    case "to":
                    case "the":
                    case "and":
                    case "for":
                    case "a":
                        continue;
                }
                if (part.Length > 0) result.Append(part[0]);
            }
            return result.ToString();
        }

        /// <summary>
        /// Titles are close when they are equal, when one contains the other and the contained one
        /// is at least 8 characters, or when word overlap is enough. For word overlap, at least 2
        /// words longer than 2 characters must be shared, and no fewer than the shorter title has.
        /// "youth retreat" and "retreat for youth" share 2 of the shorter's 2 words, so they match.
        /// "spring youth retreat" and "youth retreat weekend" share only 2 of 3, so they do not.
        /// </summary>
        private static bool TitleClose(string left, string right)
        {
            string a = UpcomingEventPlanner.NormalizeTitle(left).ToLowerInvariant();
            string b = UpcomingEventPlanner.NormalizeTitle(right).ToLowerInvariant();
            if (a.Length == 0 || b.Length == 0) return false;
            if (a == b || (a.Length >= 8 && b.Contains(a, StringComparison.Ordinal)) || (b.Length >= 8 && a.Contains(b, StringComparison.Ordinal))) return true;
            string[] leftWords = Words(a);
            string[] rightWords = Words(b);
            if (leftWords.Length == 0 || rightWords.Length == 0) return false;
            int shared = 0;
            foreach (string word in leftWords)
                if (System.Linq.Enumerable.Contains(rightWords, word, StringComparer.Ordinal)) shared++;
            int smaller = Math.Min(leftWords.Length, rightWords.Length);
            return shared >= smaller && shared >= 2;
        }

        private static string[] Words(string title)
        {
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
            // Words of two characters or fewer are dropped, so "of" or "to" never count as shared.
            foreach (string word in title.Split(' ', StringSplitOptions.RemoveEmptyEntries)) if (word.Length > 2) result.Add(word);
            return result.ToArray();
        }

        private static string FirstLine(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return string.Empty;
            int n = text.IndexOf('\n');
            // Trim also removes a trailing carriage return left before the newline.
            return (n < 0 ? text : text.Substring(0, n)).Trim();
        }

    }

    /// <summary>
    /// The fixed point sizes of announcement slides.
    /// </summary>
    public static class AnnouncementFixedType
    {
        /// <summary>An upcoming-event slide — the title, and what is below it.</summary>
        public const float EventTitlePoints = 44f;
        public const float EventDetailPoints = 28f;

        /// <summary>The added box on a nursery-conference slide.</summary>
        public const int NurseryAddedBoxLines = 7;
        public const float NurseryAddedBoxSlackPoints = 40f;
        public const float NurseryAddedBoxFloorPoints = 180f;
        public const float NurseryAddedBoxPoints = 20f;

        /// <summary>The added box's fixed boundary in slide points.</summary>
        public const float NurseryAddedBoxLeftPoints = 48f;
        public const float NurseryAddedBoxTopFraction = 0.42f;
        public const float NurseryAddedBoxMinimumWidthPoints = 240f;
        public const float NurseryAddedBoxSideInsetPoints = 96f;
        public const float NurseryAddedBoxHeightFraction = 0.46f;

        /// <summary>"WELCOME TO &lt;MONTH&gt;".</summary>
        public const float WelcomeMonthPoints = 32f;

        /// <summary>Pastor / guest speaker.</summary>
        public const float SermonTitlePoints = 40f;
        public const float SermonBodyPoints = 28f;

        /// <summary>Deacon of the month.</summary>
        public const float DeaconTitlePoints = 36f;
        public const float DeaconNamePoints = 44f;
        public const float DeaconMonthPoints = 28f;

        /// <summary>Attendance number.</summary>
        public const float AttendanceNumberPoints = 54f;

        /// <summary>
        /// How many lines a caption takes at its font, estimated from an average
        /// character width of about half the point size.
        /// </summary>
        public static int WrapLines(string text, float width, float fontPoints)
        {
            // Empty or blank text still takes one line.
            if (string.IsNullOrWhiteSpace(text)) return 1;
            // A non-positive font size falls back to the event title size.
            float points = fontPoints > 0f ? fontPoints : EventTitlePoints;
            float charWidth = Math.Max(1f, points * 0.52f);
            // At 44 points and 600 points wide, a character is 22.88 points, so 26 fit per line; a
            // 30-character line then takes (30 + 25) / 26 = 2 lines. No line holds fewer than 8
            // characters.
            int perLine = Math.Max(8, (int)(width / charWidth));
            int lines = 0;
            // Windows line endings are folded first so that no stray carriage return counts as a
            // character.
            foreach (string line in text.Replace("\r\n", "\n").Split('\n', StringSplitOptions.None))
            {
                // A blank line still takes one line.
                int length = Math.Max(1, line.Trim().Length);
                lines += (length + perLine - 1) / perLine;
            }
            return Math.Max(1, lines);
        }

        /// <summary>
        /// An upcoming-event caption's title and detail sizes, and how many lines
        /// the title wraps to.
        /// </summary>
        public static (float Title, float Details, int TitleLines) EventCaption(string title, float width)
            => (AnnouncementFixedType.EventTitlePoints, AnnouncementFixedType.EventDetailPoints,
                WrapLines(title, width, AnnouncementFixedType.EventTitlePoints));
    }

    /// <summary>
    /// Carries a produced image or an error message; Error starts as an empty string rather than
    /// null.
    /// </summary>
    public sealed class AnnouncementArtResult
    {
        public System.Drawing.Image Image { get; init; }
        public string Error { get; init; } = string.Empty;
    }
}
