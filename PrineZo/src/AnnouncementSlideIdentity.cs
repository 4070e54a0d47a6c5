/*
 * Classifies announcement slides into an AnnouncementSlideKind by weighing a stamp token, taken
 * from a tag or from lines of the notes, against heading text read from the slide's title and
 * body. Stamps are built and parsed by MarkerFor, Token, TryToken and EventIdFrom. Text runs
 * through HeadingScope, which picks at most three leading heading lines, then through
 * ExactDesignedHeading for exact phrases and FromWords for looser checks. Identify joins both
 * sides, and ResolveTag lets a clear heading overrule some stamps. The other public helpers decide
 * when OCR or an AI read is needed, score and name slides, and test picture geometry.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PrineZo
{
    /// <summary>Stamps churches add in PowerPoint's Notes when Freedom's guessing gets a slide wrong.</summary>
    public static class AnnouncementSlideIdentity
    {
        /// <summary>
        /// Every stamp starts with this prefix and a colon. Each parser below strips it
        /// case-insensitively, so a token works with or without it.
        /// </summary>
        public const string TagName = "LorleVelSlide";
        public const string TitleTagName = "LorleVelTitle";

        /// <summary>
        /// Builds the full stamp, for example Deacon gives "LorleVelSlide:deacon". For a kind that
        /// Token does not list, the stamp ends in a bare colon, and TryToken reads it back as
        /// Unknown and returns false.
        /// </summary>
        public static string MarkerFor(AnnouncementSlideKind kind)
        {
            return TagName + ":" + Token(kind);
        }

        /// <summary>
        /// Each token returned here parses back to the same kind through TryToken. Kinds not
        /// listed, Unknown included, give an empty string.
        /// </summary>
        public static string Token(AnnouncementSlideKind kind)
        {
            switch (kind)
            {
                case AnnouncementSlideKind.Welcome: return "welcome";
                case AnnouncementSlideKind.Fixed: return "fixed";
                case AnnouncementSlideKind.Sermon: return "sermon";
                case AnnouncementSlideKind.Deacon: return "deacon";
                case AnnouncementSlideKind.Attendance: return "attendance";
                case AnnouncementSlideKind.DeaconsMeeting: return "deacons-meeting";
                case AnnouncementSlideKind.PrayerEncounter: return "prayer-encounter";
                case AnnouncementSlideKind.Event: return "event";
                case AnnouncementSlideKind.Nursery: return "nursery";
                case AnnouncementSlideKind.BedInstall: return "bed-install";
                case AnnouncementSlideKind.Weekly: return "weekly";
                default: return string.Empty;
            }
        }

        /// <summary>Kinds that should normally only appear once. Used to let a clearly better guess
        /// overrule one mistakable tag, e.g. a welcome slide tagged "deacon" on Rock. Event, Fixed,
        /// and Weekly are genuinely repeatable, and Unknown is decided by the tag alone.</summary>
        public static bool OnePerDeck(AnnouncementSlideKind kind)
        {
            // BedInstall also falls to false here, along with Event, Fixed, Weekly and Unknown.
            // ResolveTag, NeedsPictureRead and WouldReplaceWrongKind use this to decide when a
            // heading may win over a stamp.
            switch (kind)
            {
                case AnnouncementSlideKind.Welcome:
                case AnnouncementSlideKind.Sermon:
                case AnnouncementSlideKind.Deacon:
                case AnnouncementSlideKind.Attendance:
                case AnnouncementSlideKind.DeaconsMeeting:
                case AnnouncementSlideKind.PrayerEncounter:
                case AnnouncementSlideKind.Nursery:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Trims the token, drops the optional prefix and matches case-insensitively. Only an
        /// Unknown result returns false, and kind is Unknown in that case. A null token is treated
        /// as empty and gives false.
        /// </summary>
        public static bool TryToken(string token, out AnnouncementSlideKind kind)
        {
            string t = (token ?? string.Empty).Trim();
            if (t.StartsWith(TagName + ":", StringComparison.OrdinalIgnoreCase))
                t = t.Substring((TagName + ":").Length).Trim();
            // An event stamp may carry an id after "event:", which no case label could match. So
            // it is caught before the switch: "event:abc" and plain "event" both give Event.
            if (t.StartsWith("event:", StringComparison.OrdinalIgnoreCase))
            {
                kind = AnnouncementSlideKind.Event;
                return true;
            }

            // Example: "  LorleVelSlide: Prayer " becomes "Prayer", then "prayer", and parses to
            // PrayerEncounter with a true result.
            switch (t.ToLowerInvariant())
            {
                case "welcome": kind = AnnouncementSlideKind.Welcome; break;
                case "fixed": kind = AnnouncementSlideKind.Fixed; break;
                case "sermon": kind = AnnouncementSlideKind.Sermon; break;
                case "deacon": kind = AnnouncementSlideKind.Deacon; break;
                case "attendance": kind = AnnouncementSlideKind.Attendance; break;
                case "deacons-meeting": kind = AnnouncementSlideKind.DeaconsMeeting; break;
                case "prayer-encounter":
                case "prayer": kind = AnnouncementSlideKind.PrayerEncounter; break;
                case "event": kind = AnnouncementSlideKind.Event; break;
                case "nursery": kind = AnnouncementSlideKind.Nursery; break;
                case "bed-install": kind = AnnouncementSlideKind.BedInstall; break;
                case "weekly":
                case "voices":
                case "security":
                case "church-contact":
                case "military":
                case "trustees":
                case "staff":
                case "news":
                    // Older tags for right-card items are weekly content now.
                    kind = AnnouncementSlideKind.Weekly;
                    break;
                default: kind = AnnouncementSlideKind.Unknown; break;
            }
            return kind != AnnouncementSlideKind.Unknown;
        }

        /// <summary>The planned event id from an <c>event:</c> stamp, or empty for untracked stamps.</summary>
        public static string EventIdFrom(string token)
        {
            // Example: "LorleVelSlide:event: 42 " strips down to "event: 42" and returns "42".
            // Plain "event" has no "event:" prefix and returns empty, as does "event:" with
            // nothing after it.
            string t = (token ?? string.Empty).Trim();
            if (t.StartsWith(TagName + ":", StringComparison.OrdinalIgnoreCase))
                t = t.Substring((TagName + ":").Length).Trim();
            if (!t.StartsWith("event:", StringComparison.OrdinalIgnoreCase)) return string.Empty;
            return t.Substring("event:".Length).Trim();
        }

        /// <summary>True for the generic weekly stamp Tithely Stream writes so reorder finds it by itself.</summary>
        public static bool IsAutomaticWeeklyStamp(string token)
        {
            // Only the exact token "weekly" counts as the automatic stamp. Aliases such as "news"
            // still parse to Weekly in TryToken but return false here, so ResolveTag treats them
            // as deliberate tags.
            string t = (token ?? string.Empty).Trim();
            if (t.StartsWith(TagName + ":", StringComparison.OrdinalIgnoreCase))
                t = t.Substring((TagName + ":").Length).Trim();
            return t.Equals("weekly", StringComparison.OrdinalIgnoreCase);
        }

        public static bool NeedsPictureRead(string tag, string text)
        {
            // No separate title is supplied, so the first line of the text stands in as the title.
            AnnouncementSlideKind words = FromWords(FirstLine(text), text);

            // Any kind read from the words, Weekly included, means the text is already enough and
            // no picture read is needed.
            if (words == AnnouncementSlideKind.Weekly)
                return false;
            if (words != AnnouncementSlideKind.Unknown)
                return false;

            AnnouncementSlideKind tagged;
            // By this point the words are Unknown. A deliberate tag that is not Event or Weekly
            // needs a picture read only when it is a kind a heading may overrule.
            if (TryToken(tag, out tagged) && !IsAutomaticWeeklyStamp(tag)
                && tagged != AnnouncementSlideKind.Event
                && tagged != AnnouncementSlideKind.Unknown
                && tagged != AnnouncementSlideKind.Weekly)
            {
                if (words == tagged)
                    return false;
                // These are the same tags that ResolveTag lets a one-per-deck heading replace. A
                // BedInstall tag returns false here.
                return OnePerDeck(tagged) || tagged == AnnouncementSlideKind.Fixed;
            }

            // With no usable tag, an automatic weekly stamp, or an event or weekly tag, the unread
            // picture is the only source left.
            return true;
        }

        /// <summary>True when a designed/custom title clearly follows the supplied event facts.</summary>
        public static bool ContainsSermonFacts(string title, string text, string sermonTitle, string scripture, string speaker = null)
        {
            // LooseWords lowercases the text and turns every run of non-letters and non-digits
            // into one space. So "Romans 8:28" and "Romans 8 : 28" both become "romans 8 28" and
            // can match each other.
            string combined = (title ?? string.Empty) + " " + (text ?? string.Empty);
            string words = LooseWords(combined);
            string sermon = LooseWords(sermonTitle);
            // A fact must be at least six characters after loosening before it is searched for.
            // This keeps short values from matching by chance; for example, a five-character
            // speaker string such as "al li" is skipped.
            if (sermon.Length >= 6 && words.Contains(sermon, StringComparison.Ordinal)) return true;
            string scriptureWords = LooseWords(scripture);
            if (scriptureWords.Length >= 6 && words.Contains(scriptureWords, StringComparison.Ordinal)) return true;
            string speakerWords = LooseWords(speaker);
            if (speakerWords.Length >= 6 && words.Contains(speakerWords, StringComparison.Ordinal)) return true;
            // If none of the facts appears, a heading that reads exactly as Sermon still counts.
            if (ExactDesignedHeading(title, text) == AnnouncementSlideKind.Sermon) return true;
            // The last fallback is any chapter:verse reference anywhere in the title or the text.
            return HasScriptureReference(combined);
        }

        /// <summary>
        /// Needs a whole book name, then whitespace, then chapter:verse with one to three digits on
        /// each side. "John 3:16" matches, but "John 3" and "John 3-16" do not. The leading \b
        /// keeps "bookmark 1:2" from matching "mark". A numbered book such as "1 Corinthians 13:4"
        /// matches at "corinthians 13:4".
        /// </summary>
        public static bool HasScriptureReference(string text)
        {
            return Regex.IsMatch(
                text ?? string.Empty,
                @"\b(genesis|exodus|leviticus|numbers|deuteronomy|joshua|judges|ruth|samuel|kings|chronicles|ezra|nehemiah|esther|job|psalm|psalms|proverbs|ecclesiastes|isaiah|jeremiah|lamentations|ezekiel|daniel|hosea|joel|amos|obadiah|jonah|micah|nahum|habakkuk|zephaniah|haggai|zechariah|malachi|matthew|mark|luke|john|acts|romans|corinthians|galatians|ephesians|philippians|colossians|thessalonians|timothy|titus|philemon|hebrews|james|peter|jude|revelation)\s+\d{1,3}\s*:\s*\d{1,3}",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }

        /// <summary>Exact standalone headings Freedom may classify without OCR or AI.</summary>
        public static AnnouncementSlideKind ExactDesignedHeading(string title, string text)
        {
            // Tries three things in order. First, each scope line on its own, where the first
            // match wins. Second, the lines joined with spaces, so "Deacon" then "of the Month"
            // reads as "deacon of the month" and gives Deacon. Third, any multi-line scope
            // starting "welcome to". A single-line "Welcome to Grace" is not exact here; FromWords
            // catches that case with its prefix check.
            string block = HeadingScope(title, text);
            AnnouncementSlideKind exact = ExactOnLines(block.Split('\n'));
            if (exact != AnnouncementSlideKind.Unknown) return exact;
            if (block.Contains('\n'))
            {
                AnnouncementSlideKind one = ExactHeadingLine(block.Replace('\n', ' '));
                if (one != AnnouncementSlideKind.Unknown) return one;
            }
            if (block.Contains('\n')
                && TitleKey(block.Replace('\n', ' ')).StartsWith("welcome to", StringComparison.Ordinal))
                return AnnouncementSlideKind.Welcome;
            return AnnouncementSlideKind.Unknown;
        }

        /// <summary>
        /// Last resort for a photo: a heading a church may split across lines in designer text (the deacon
        /// slides, a welcome heading). Only a multi-word heading is honored here so a lone
        /// "Attendance" or "Sermon" that appears mid-paragraph can't reorganize a deck.
        /// </summary>
        private static AnnouncementSlideKind DistinctiveHeadingAnywhere(string title, string text)
        {
            // Collects every non-empty line and puts the title first unless it already appears. It
            // then matches each line, and each run of two or three adjacent heading pieces,
            // exactly. Only distinctive kinds are recorded, and if two different ones turn up the
            // result is Unknown. Example: "Deacon" then "of the Month" join into Deacon.
            List<string> lines = AllHeadingLines(text);
            string titled = (title ?? string.Empty).Trim();
            if (titled.Length > 0 && !lines.Exists(line => line.Equals(titled, StringComparison.OrdinalIgnoreCase)))
                lines.Insert(0, titled);

            AnnouncementSlideKind found = AnnouncementSlideKind.Unknown;
            foreach (string line in lines)
                if (!TryNoteDistinctive(ref found, ExactHeadingLine(line), line)) return AnnouncementSlideKind.Unknown;
            for (int i = 0; i < lines.Count; i++)
            {
                // Pairs and triples overlap, so one word-art heading can be noted more than once.
                // That is harmless because the same kind is allowed to repeat.
                if (i + 1 < lines.Count && IsHeadingPiece(lines[i]) && IsHeadingPiece(lines[i + 1]))
                {
                    string joined = lines[i] + " " + lines[i + 1];
                    if (!TryNoteDistinctive(ref found, ExactHeadingLine(joined), joined)) return AnnouncementSlideKind.Unknown;
                }

                if (i + 2 < lines.Count && IsHeadingPiece(lines[i]) && IsHeadingPiece(lines[i + 1]) && IsHeadingPiece(lines[i + 2]))
                {
                    string joined = lines[i] + " " + lines[i + 1] + " " + lines[i + 2];
                    if (!TryNoteDistinctive(ref found, ExactHeadingLine(joined), joined)) return AnnouncementSlideKind.Unknown;
                }
            }
            return found;
        }

        /// <summary>
        /// Returns false only on a conflict. Non-distinctive kinds, Unknown included, are ignored
        /// and return true. The first distinctive kind is stored in found, and later hits of the
        /// same kind are accepted.
        /// </summary>
        private static bool TryNoteDistinctive(ref AnnouncementSlideKind found, AnnouncementSlideKind kind, string line)
        {
            if (!IsDistinctiveMultiWord(kind, line)) return true;
            if (found != AnnouncementSlideKind.Unknown && found != kind) return false;
            found = kind;
            return true;
        }

        /// <summary>
        /// Deacon and Nursery always count. Attendance counts only for the full "last week
        /// attendance", so a lone "Attendance" line, which ExactHeadingLine also maps to
        /// Attendance, is ignored.
        /// </summary>
        private static bool IsDistinctiveMultiWord(AnnouncementSlideKind kind, string line)
        {
            if (kind == AnnouncementSlideKind.Deacon || kind == AnnouncementSlideKind.Nursery) return true;
            return kind == AnnouncementSlideKind.Attendance
                && TitleKey(line) == "last week attendance";
        }

        private static bool AnywhereHeadingAllowed(string tag)
        {
            // A blank tag returns true, and the automatic weekly stamp returns false. A blank tag
            // never passes IsAutomaticWeeklyStamp, so the shared return gives true for it.
            if (string.IsNullOrWhiteSpace(tag) || IsAutomaticWeeklyStamp(tag)) return !IsAutomaticWeeklyStamp(tag);
            AnnouncementSlideKind kind;
            // An unparseable tag does not block the search, but deliberate Fixed, Event or Weekly
            // tags such as "news" do.
            if (!TryToken(tag, out kind)) return true;
            return !(kind == AnnouncementSlideKind.Fixed
                || kind == AnnouncementSlideKind.Event
                || kind == AnnouncementSlideKind.Weekly);
        }

        /// <summary>
        /// Lines are tried in the order HeadingScope produced them, so the first line that matches
        /// sets the kind.
        /// </summary>
        private static AnnouncementSlideKind ExactOnLines(IReadOnlyList<string> lines)
        {
            foreach (string line in lines)
            {
                AnnouncementSlideKind exact = ExactHeadingLine(line.Trim());
                if (exact != AnnouncementSlideKind.Unknown) return exact;
            }
            return AnnouncementSlideKind.Unknown;
        }

        /// <summary>
        /// Compares whole lines after TitleKey trims, removes trailing "!", "." and spaces, and
        /// lowercases. "Welcome!" gives Welcome, but "Welcome everyone" gives Unknown. Inner
        /// punctuation is kept, so apostrophe forms such as "deacon's meeting" need their own
        /// entries.
        /// </summary>
        private static AnnouncementSlideKind ExactHeadingLine(string line)
        {
            string key = TitleKey(line);
            if (key.Length == 0) return AnnouncementSlideKind.Unknown;
            if (key == "deacon of the month"
                || key == "meet our deacon of the month"
                || key == "diácono del mes"
                || key == "diacono del mes"
                || key == "diácono do mês"
                || key == "diacono do mes")
                return AnnouncementSlideKind.Deacon;

            // This is the only substring test here, and it is limited to lines of four words or
            // fewer. That stops a long sentence that mentions the term from being classed as
            // Deacon.
            if (key.Contains("집사", StringComparison.Ordinal)
                && key.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length <= 4)
                return AnnouncementSlideKind.Deacon;

            // Genuine deacons meeting announcements only; "meeting with deacons at 8am" must not match.
            if (key == "deacons meeting" || key == "deacon's meeting" || key == "deacons' meeting"
                || key == "deacon meeting" || key == "deacon board meeting" || key == "deacons board meeting"
                || key == "deacon monthly meeting" || key == "meeting of the deacons"
                || key == "deacons monthly meeting" || key == "meeting of deacons")
                return AnnouncementSlideKind.DeaconsMeeting;

            if (key == "prayer encounter")
                return AnnouncementSlideKind.PrayerEncounter;

            if (key == "nursery schedule" || key == "last week attendance" || key == "attendance"
                || key == "bienvenido" || key == "sermon" || key == "sermón" || key == "sermão"
                || key == "설교" || key == "환영" || key == "welcome" || key == "bienvenidos"
                || key == "bem-vindo" || key == "bem vindo")
            {
                // The grouped check above only gates entry; these inner tests sort the match into
                // Nursery, Attendance or Sermon, and everything else left is a welcome form.
                if (key == "nursery schedule") return AnnouncementSlideKind.Nursery;
                if (key == "last week attendance" || key == "attendance") return AnnouncementSlideKind.Attendance;
                if (key == "sermon" || key == "sermón" || key == "sermão" || key == "설교") return AnnouncementSlideKind.Sermon;
                return AnnouncementSlideKind.Welcome;
            }

            if (key == "bed install" || key == "bed installs")
                return AnnouncementSlideKind.BedInstall;

            return AnnouncementSlideKind.Unknown;
        }

        /// <summary>
        /// Unlike LeadingHeadingLines, this keeps every trimmed non-empty line, including counts,
        /// dates and emails, with no cap.
        /// </summary>
        private static List<string> AllHeadingLines(string block)
        {
            var result = new List<string>();
            string[] lines = (block ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length != 0) result.Add(line);
            }
            return result;
        }

        /// <summary>
        /// What a church typed as the slide's real title. Full-slide designs put the title in their own
        /// text; a slide with no title is judged from its main frame alone.
        /// </summary>
        private static string HeadingScope(string title, string text)
        {
            // Builds the heading scope from the body's leading heading lines. It then decides
            // whether the title leads them, and whether one, two or three lines form the heading.
            // The lines are returned joined by '\n', or as empty when none are left.
            var lines = LeadingHeadingLines(text);
            string titled = (title ?? string.Empty).Trim();

            // The title is put in front only when it is real text: not a bare count, not a date or
            // email line, and not repeated lower in the body.
            if (titled.Length > 0 && !IsBareCount(titled) && !IsSkippedHeadingLine(titled) && !IsLaterHeadingLine(titled, text))
            {
                if (lines.Count == 0 || !lines[0].Equals(titled, StringComparison.OrdinalIgnoreCase))
                {
                    lines.Insert(0, titled);
                    // Adding the title can make four lines, so the last one is dropped to keep the
                    // three-line cap.
                    if (lines.Count > 3) lines.RemoveAt(lines.Count - 1);
                }
            }

            if (lines.Count == 0) return string.Empty;
            // Example: "Deacon", "of the" and "Month" are each heading pieces and join to "deacon
            // of the month", so all three lines are kept.
            if (lines.Count >= 3 && IsHeadingPiece(lines[1]) && IsHeadingPiece(lines[2]))
            {
                string joined = lines[0] + " " + lines[1] + " " + lines[2];
                if (JoinedHeading(joined) != AnnouncementSlideKind.Unknown)
                    return lines[0] + "\n" + lines[1] + "\n" + lines[2];
            }

            if (lines.Count >= 2)
            {
                // A lead-in such as "Meet our" always takes the next line. For example, "Meet our"
                // followed by "Deacon of the Month" returns both lines, even though the four-word
                // second line is not a heading piece.
                if (UseSecondHeadingLine(lines[0]) || IsHeadingPiece(lines[1]))
                {
                    string joined = lines[0] + " " + lines[1];
                    if (UseSecondHeadingLine(lines[0]) || JoinedHeading(joined) != AnnouncementSlideKind.Unknown)
                        return lines[0] + "\n" + lines[1];
                }
            }

            // Otherwise only the first line is judged, so later body lines cannot change the kind.
            return lines[0];
        }

        /// <summary>True when the designer typed the same words lower on the slide as a separate body element.</summary>
        private static bool IsLaterHeadingLine(string title, string text)
        {
            // The first real line is skipped because a title equal to it is already handled by
            // HeadingScope's duplicate check. A match only on a later line means the title text is
            // body copy, and the title is then not put in front.
            bool first = true;
            foreach (string raw in (text ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || IsBareCount(line) || IsSkippedHeadingLine(line)) continue;
                if (first) { first = false; continue; }
                if (line.Equals(title, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        /// <summary>Up to three leading visible lines, skipping counts and lines that cannot be headings.</summary>
        private static List<string> LeadingHeadingLines(string block)
        {
            // Uses the same skip rules as BestTitle and IsLaterHeadingLine, so all three agree on
            // which line counts as first.
            var result = new List<string>();
            foreach (string raw in (block ?? string.Empty).Replace("\r\n", "\n").Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || IsBareCount(line) || IsSkippedHeadingLine(line)) continue;
                result.Add(line);
                if (result.Count >= 3) break;
            }
            return result;
        }

        /// <summary>
        /// Addresses, emails, times/dates, and stray punctuation are not headings. Word art joins those
        /// characters to letters, so the inline-email rule used on plain
        /// text cannot see them; strip the recognizable non-title tokens and see what is left.
        /// </summary>
        private static bool IsSkippedHeadingLine(string line)
        {
            // Any "@" marks an email line. After that, weekday and month names and abbreviations,
            // am/pm, times, numbers with ordinal suffixes, and @:./,- are removed. The line is
            // skipped if nothing is left. "Sunday, March 3rd 10:30 am" is skipped, while "Easter
            // Sunday" leaves "Easter" and is kept. The \b bounds stop "Mayor" from being stripped.
            if (line.Contains('@', StringComparison.Ordinal)) return true;
            string pure = Regex.Replace(line,
                @"\b(sundays?|mondays?|tuesdays?|wednesdays?|thursdays?|fridays?|saturdays?|"
                + @"january|february|march|april|may|june|july|august|september|october|november|december|"
                + @"jan|feb|mar|apr|jun|jul|aug|sept|sep|oct|nov|dec|am|pm)\b",
                " ", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            pure = Regex.Replace(pure, @"\d{1,2}:\d{2}", " ", RegexOptions.CultureInvariant);
            pure = Regex.Replace(pure, @"\d+(st|nd|rd|th)?", " ", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            pure = Regex.Replace(pure, @"[@:./,-]", " ");
            pure = Regex.Replace(pure, @"\s+", " ").Trim();
            return pure.Length == 0;
        }

        /// <summary>True for a small standalone word-art piece such as "Deacon" or "of the Month", not a full sentence.</summary>
        private static bool IsHeadingPiece(string line)
        {
            // A piece has one or two words, no "!", "?", "." or ",", and none of the listed
            // sentence words. "of the" passes; "Join us today" fails on word count, and "Come in"
            // fails on the word list.
            if (line.IndexOfAny(new[] { '!', '?', '.', ',' }) >= 0) return false;
            string[] pieces = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (pieces.Length == 0 || pieces.Length > 2) return false;
            return !Regex.IsMatch(line, @"\b(was|were|helpers|today|join|great|please|come|family|online)\b",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }

        private static AnnouncementSlideKind JoinedHeading(string joined)
        {
            // The joined pieces must equal a whole known heading; a partial join gives Unknown.
            return ExactHeadingLine(joined);
        }

        /// <summary>True when a full visible first line is such a stand-alone heading that a following line is a subtitle.</summary>
        private static bool UseSecondHeadingLine(string first)
        {
            // TitleKey lets a lead-in with trailing punctuation, such as "Meet our!", still match.
            if (IsBareCount(first)) return true;
            string key = TitleKey(first);
            switch (key)
            {
                case "meet our":
                case "deacon's":
                case "deacons'":
                case "last week":
                case "last week's":
                case "deacons":
                case "join us":
                case "deacon":
                case "welcome to":
                    return true;
                default:
                    return false;
            }
        }

        public static bool WouldReplaceWrongKind(string title, string text, string tag, AnnouncementSlideKind kind)
        {
            // Identifies the slide with no notes. The result is true when that identified kind is
            // one-per-deck and differs from kind. Example: tag "deacon", text "Welcome" and kind
            // Welcome identify as Welcome, because the heading overrules the tag, so the result is
            // false.
            AnnouncementSlideKind found = Identify(tag, string.Empty, title, text);
            if (OnePerDeck(found) && found != kind) return true;
            AnnouncementSlideKind tagged;
            // Also true when the tag itself names a different one-per-deck kind and the identified
            // kind does not rescue the match.
            return TryToken(tag, out tagged) && OnePerDeck(tagged) && tagged != kind && found != kind;
        }

        private static AnnouncementSlideKind HeadingLine(string line)
        {
            // This looser per-line variant uses substrings for the deacon and nursery phrases,
            // UpcomingEventPlanner for deacons meetings, and prefixes for "prayer encounter " and
            // "welcome to ".
            string lower = line.ToLowerInvariant();

            if (lower.Contains("deacon of the month", StringComparison.Ordinal)
                || lower.Contains("diácono del mes", StringComparison.Ordinal)
                || lower.Contains("diacono del mes", StringComparison.Ordinal)
                || lower.Contains("diácono do mês", StringComparison.Ordinal)
                || lower.Contains("diacono do mes", StringComparison.Ordinal)
                || lower.Contains("집사", StringComparison.Ordinal))
                return AnnouncementSlideKind.Deacon;

            if (UpcomingEventPlanner.IsDeaconsMeeting(line))
                return AnnouncementSlideKind.DeaconsMeeting;

            string key = TitleKey(line);
            if (key == "prayer encounter" || key.StartsWith("prayer encounter ", StringComparison.Ordinal))
                return AnnouncementSlideKind.PrayerEncounter;

            if (lower.Contains("nursery schedule", StringComparison.Ordinal)
                || lower.Contains("horario de la guarder", StringComparison.Ordinal)
                || lower.Contains("escala do berç", StringComparison.Ordinal)
                || lower.Contains("escala do berc", StringComparison.Ordinal)
                || lower.Contains("유아실", StringComparison.Ordinal))
                return AnnouncementSlideKind.Nursery;

            if (key == "sermon" || key == "sermón" || key == "sermão" || key == "설교")
                return AnnouncementSlideKind.Sermon;

            if (key == "attendance" || key == "asistencia" || key == "presença"
                || key == "presenca" || key == "출석"
                || lower.Contains("last week attendance", StringComparison.Ordinal))
                return AnnouncementSlideKind.Attendance;

            if (key == "welcome" || key == "bienvenidos" || key == "bienvenido"
                || key == "bem-vindo" || key == "bem vindo" || key == "환영"
                || key.StartsWith("welcome to ", StringComparison.Ordinal)
                || key.StartsWith("bienven", StringComparison.Ordinal))
                return AnnouncementSlideKind.Welcome;

            if (lower.Contains("bed install", StringComparison.Ordinal))
                return AnnouncementSlideKind.BedInstall;

            return AnnouncementSlideKind.Unknown;
        }

        /// <summary>True when the picture is the whole art of a live slide rather than a logo or header strip.</summary>
        public static bool IsFullSlideArt(float shapeLeft, float shapeTop, float shapeWidth, float shapeHeight,
            float slideWidth, float slideHeight)
        {
            // Any non-positive size returns false, which also covers a slide or shape of zero
            // size.
            if (slideWidth <= 0f || slideHeight <= 0f || shapeWidth <= 0f || shapeHeight <= 0f) return false;
            // Example: on a 960x540 slide, a 700x400 picture at (20,10) passes, since 700 ≥ 672,
            // 400 ≥ 378, 20 ≤ 144 and 10 ≤ 81. A full-width 100-high header strip fails the height
            // test.
            bool largeEnough = shapeWidth >= slideWidth * 0.70f && shapeHeight >= slideHeight * 0.70f;
            bool nearOrigin = shapeLeft <= slideWidth * 0.15f && shapeTop <= slideHeight * 0.15f;
            return largeEnough && nearOrigin;
        }

        private static string LooseWords(string text)
        {
            // Non-letter, non-digit runs, punctuation and line breaks included, become one space
            // after lowercasing. This lets facts be found inside text however they were
            // punctuated.
            return Regex.Replace((text ?? string.Empty).ToLowerInvariant(), @"[^\p{L}\p{N}]+", " ").Trim();
        }

        /// <summary>Church frames first, art picture appended once. Keeps the recommended kind and the preview aligned.</summary>
        public static string CombineWords(string frames, string picture)
        {
            // Example: frames "Sermon" and picture "Romans 8:28" give "Sermon\nRomans 8:28". When
            // either side is blank, the other is returned trimmed, with no stray newline.
            string front = (frames ?? string.Empty).Trim();
            string art = (picture ?? string.Empty).Trim();
            if (art.Length == 0) return front;
            if (front.Length == 0) return art;
            return front + "\n" + art;
        }

        /// <summary>First visible line that is really a title, skipping a lead stat or email block.</summary>
        public static string BestTitle(string text)
        {
            // Example: "1,234\nSunday 10am\nFall Picnic" returns "Fall Picnic". If every line is a
            // count, date or email, the raw first line is returned instead.
            string first = FirstLine(text);
            if (string.IsNullOrWhiteSpace(text)) return first;

            foreach (string raw in text.Replace("\r\n", "\n").Split('\n'))
            {
                string trimmed = raw.Trim();
                if (trimmed.Length == 0 || IsBareCount(trimmed) || IsSkippedHeadingLine(trimmed)) continue;
                return trimmed;
            }
            return first;
        }

        private static string FirstScopeLine(string scope, string title)
        {
            // When the scope is empty, the raw title is used instead, which can still be a count
            // or a date line.
            string first = FirstLine(scope);
            return first.Length > 0 ? first : (title ?? string.Empty);
        }

        /// <summary>
        /// Scores how clearly a slide's own text shows its kind. An inferred kind other than
        /// Unknown or Weekly adds 4 when it matches slide.Kind and 2 when it does not. Text over 24
        /// characters adds 1, and any digit adds 1.
        /// </summary>
        public static int DesignScore(AnnouncementSeenSlide slide)
        {
            if (slide == null) return 0;
            string all = ((slide.Title ?? string.Empty) + "\n" + (slide.Text ?? string.Empty)).Trim();
            if (all.Length == 0) return 0;
            AnnouncementSlideKind infer = FromWords(slide.Title, slide.Text);
            int score = 0;
            if (infer != AnnouncementSlideKind.Unknown && infer != AnnouncementSlideKind.Weekly)
            {
                if (infer == slide.Kind) score += 4;
                else score += 2;
            }
            if (all.Length > 24) score += 1;
            if (Regex.IsMatch(all, @"\d")) score += 1;
            string key = TitleKey(slide.Title);
            // A short text with a bare stock title is capped at 1. Example: title "Attendance"
            // with no text trims to 10 characters, infers Attendance for 4 points, and is cut to
            // 1. Exactly 24 characters gets neither the length point nor the cap.
            if (all.Length < 24 && (key == "attendance" || key == "deacons meeting"
                || key == "prayer encounter" || key == "deacon of the month" || key == "sermon")) score = Math.Min(score, 1);
            return score;
        }

        public static AnnouncementSlideKind Identify(string tag, string notes, string title, string text)
        {
            // All three text readings are computed up front. The anywhere reading is produced only
            // when the tag allows it.
            AnnouncementSlideKind words = FromWords(title, text);
            AnnouncementSlideKind exact = ExactDesignedHeading(title, text);
            AnnouncementSlideKind anywhere = AnywhereHeadingAllowed(tag)
                ? DistinctiveHeadingAnywhere(title, text) : AnnouncementSlideKind.Unknown;
            AnnouncementSlideKind tagged;

            // A parsed tag wins over notes completely; the notes are then never read.
            if (TryToken(tag, out tagged))
                return ResolveTag(tag, tagged, words, exact, anywhere, ExactDeaconsHeading(title, text));

            bool weeklyStamped = false;
            if (!string.IsNullOrWhiteSpace(notes))
            {
                foreach (string chunk in notes.Replace("\r\n", "\n").Split('\n'))
                {
                    if (TryToken(chunk, out tagged))
                    {
                        // The automatic weekly stamp only marks the slide while the words are
                        // still Unknown, and the scan then keeps looking for a deliberate stamp.
                        // When the words are known, it goes to ResolveTag's automatic branch
                        // instead.
                        if (IsAutomaticWeeklyStamp(chunk) && words == AnnouncementSlideKind.Unknown) weeklyStamped = true;
                        else return ResolveTag(chunk, tagged, words, exact, AnnouncementSlideKind.Unknown, ExactDeaconsHeading(title, text));
                    }
                }
            }
            if (weeklyStamped) return AnnouncementSlideKind.Weekly;
            // With no stamp and no kind from the words, a distinctive heading anywhere on the
            // slide is the last try.
            if (words == AnnouncementSlideKind.Unknown) return DistinctiveHeadingAnywhere(title, text);
            return words;
        }

        private static bool ExactDeaconsHeading(string title, string text)
        {
            // The whole heading scope, joined with spaces, must equal one of these phrases. This
            // is stricter than UpcomingEventPlanner's reading, so "meeting with deacons at 8am"
            // does not pass.
            string key = TitleKey(HeadingScope(title, text).Replace('\n', ' '));
            return key == "deacons meeting" || key == "deacon's meeting" || key == "deacons' meeting"
                || key == "deacon meeting" || key == "deacon board meeting" || key == "deacons board meeting"
                || key == "deacon monthly meeting" || key == "meeting of the deacons"
                || key == "deacons monthly meeting" || key == "meeting of deacons";
        }

        private static AnnouncementSlideKind ResolveTag(string token, AnnouncementSlideKind tagged, AnnouncementSlideKind words,
            AnnouncementSlideKind heading, AnnouncementSlideKind anywhere, bool exactDeaconsHeading)
        {
            // Deliberate tags are handled first. The automatic weekly stamp falls to the text-led
            // branch below.
            if (!IsAutomaticWeeklyStamp(token))
            {
                if (tagged == AnnouncementSlideKind.Fixed || tagged == AnnouncementSlideKind.Event || tagged == AnnouncementSlideKind.Weekly)
                {
                    // A repeatable tag gives way to any exact heading of another kind. For
                    // example, a Fixed-tagged slide headed "Sermon" becomes Sermon.
                    if (heading != AnnouncementSlideKind.Unknown && heading != tagged)
                        return heading;
                    // An event tag with no id on a slide whose words read as Weekly is treated as
                    // Weekly.
                    if (tagged == AnnouncementSlideKind.Event && words == AnnouncementSlideKind.Weekly
                        && EventIdFrom(token).Length == 0) return AnnouncementSlideKind.Weekly;
                    return tagged;
                }

                // Rock's tags are written from block text and can be wrong (a welcome slide
                // tagged deacon). When the artwork clearly reads as a one-per-deck kind the designer drew,
                // trust that instead of a tag that can only ever produce one slide.
                AnnouncementSlideKind better = heading != AnnouncementSlideKind.Unknown ? heading : anywhere;
                bool canOverruleTag = OnePerDeck(tagged) || tagged == AnnouncementSlideKind.Fixed;
                // Example: tag "deacon" with an exact Welcome heading returns Welcome. A
                // BedInstall tag is not one-per-deck, so it is kept whatever the heading says.
                if (canOverruleTag && OnePerDeck(better) && better != tagged)
                    return better;
                return tagged;
            }

            // On an automatically stamped slide, a deacons-meeting heading is trusted only if the
            // whole scope is an exact deacons-meeting phrase.
            if (heading == AnnouncementSlideKind.DeaconsMeeting && !exactDeaconsHeading)
                return AnnouncementSlideKind.Weekly;
            if (heading != AnnouncementSlideKind.Unknown) return heading;
            // Welcome, Sermon and Attendance read only from looser words, without an exact
            // heading, stay Weekly, so that weak cues cannot claim a one-per-deck slot.
            if (words == AnnouncementSlideKind.Welcome
                || words == AnnouncementSlideKind.Sermon
                || words == AnnouncementSlideKind.Attendance) return AnnouncementSlideKind.Weekly;
            if (words == AnnouncementSlideKind.DeaconsMeeting && !exactDeaconsHeading) return AnnouncementSlideKind.Weekly;
            if (words != AnnouncementSlideKind.Unknown) return words;
            return AnnouncementSlideKind.Weekly;
        }

        public static AnnouncementSlideKind FromWords(string title, string text)
        {
            // Every check reads the heading scope, not the full text, so body lines below the
            // heading cannot change the kind.
            string scope = HeadingScope(title, text);
            string words = scope.ToLowerInvariant();

            // Bed install and nursery phrases are substring matches, checked before the exact
            // heading, so they win even inside a longer line.
            if (words.Contains("bed install", StringComparison.Ordinal)) return AnnouncementSlideKind.BedInstall;

            if (words.Contains("nursery schedule", StringComparison.Ordinal)
                || words.Contains("horario de la guarder", StringComparison.Ordinal)
                || words.Contains("escala do berç", StringComparison.Ordinal)
                || words.Contains("escala do berc", StringComparison.Ordinal)
                || words.Contains("유아실", StringComparison.Ordinal))
                return AnnouncementSlideKind.Nursery;

            AnnouncementSlideKind exact = ExactDesignedHeading(title, text);
            if (exact != AnnouncementSlideKind.Unknown) return exact;

            // The planner's deacons-meeting and prayer-encounter tests run on the original-case
            // scope, after the exact heading check.
            if (UpcomingEventPlanner.IsDeaconsMeeting(scope)) return AnnouncementSlideKind.DeaconsMeeting;
            if (UpcomingEventPlanner.IsPrayerEncounter(scope)) return AnnouncementSlideKind.PrayerEncounter;

            if (words.Contains("deacon of the month", StringComparison.Ordinal)
                || words.Contains("diácono del mes", StringComparison.Ordinal)
                || words.Contains("diacono del mes", StringComparison.Ordinal)
                || words.Contains("diácono do mês", StringComparison.Ordinal)
                || words.Contains("diacono do mes", StringComparison.Ordinal)
                || words.Contains("집사", StringComparison.Ordinal))
                return AnnouncementSlideKind.Deacon;

            // Sermon, Attendance and Welcome are judged from the scope's first line, so a
            // second-line "Sermon" under another heading does not count.
            string titleKey = TitleKey(FirstScopeLine(scope, title));
            if (titleKey == "sermon" || titleKey == "sermón" || titleKey == "sermão" || titleKey == "설교")
                return AnnouncementSlideKind.Sermon;

            // Stat phrases such as "in person:" or "online viewers" are searched in the scope of
            // up to three lines, not in the whole text.
            if (titleKey == "attendance" || titleKey == "asistencia" || titleKey == "presença"
                || titleKey == "presenca" || titleKey == "출석"
                || words.Contains("attendance:", StringComparison.Ordinal)
                || words.Contains("last week attendance", StringComparison.Ordinal)
                || words.Contains("in person:", StringComparison.Ordinal)
                || words.Contains("in-person:", StringComparison.Ordinal)
                || words.Contains("online viewers", StringComparison.Ordinal)
                || words.Contains("unique viewers", StringComparison.Ordinal))
                return AnnouncementSlideKind.Attendance;

            // Example: a single line "Welcome to Our Church" is not an exact heading, but its key
            // starts with "welcome to ", so it gives Welcome.
            if (titleKey == "welcome" || titleKey == "bienvenidos" || titleKey == "bienvenido"
                || titleKey == "bem-vindo" || titleKey == "bem vindo" || titleKey == "환영"
                || titleKey.StartsWith("welcome to ", StringComparison.Ordinal)
                || titleKey.StartsWith("bienven", StringComparison.Ordinal)
                || titleKey.StartsWith("bem-vindo", StringComparison.Ordinal)
                || titleKey.StartsWith("bem vindo", StringComparison.Ordinal))
                return AnnouncementSlideKind.Welcome;

            // Standing cards are the last match; anything else stays Unknown.
            if (IsWeeklyTitle(titleKey) || WeeklyPicture(titleKey, words, text)) return AnnouncementSlideKind.Weekly;

            return AnnouncementSlideKind.Unknown;
        }

        public static string ListName(AnnouncementSeenSlide slide)
        {
            if (slide == null) return string.Empty;

            // Attendance slides always list as "Attendance", whether they were stamped or only
            // read that way.
            if (slide.Kind == AnnouncementSlideKind.Attendance
                || FromWords(slide.Title, slide.Text) == AnnouncementSlideKind.Attendance)
                return "Attendance";

            // A title that is only a count, such as "1,250", is passed over in favour of the best
            // title line from the text. The enum name is the last fallback.
            if (!string.IsNullOrWhiteSpace(slide.Title) && !IsBareCount(slide.Title))
                return slide.Title.Trim();

            string first = BestTitle(slide.Text);
            if (!string.IsNullOrWhiteSpace(first)) return first;

            return slide.Kind.ToString();
        }

        public static bool RecurringWording(string text)
        {
            // These are substring tests, so "Wednesdays" or "every weekend" also match.
            string lower = (text ?? string.Empty).ToLowerInvariant();
            return lower.Contains("wednesday", StringComparison.Ordinal)
                || lower.Contains("every week", StringComparison.Ordinal)
                || lower.Contains("each week", StringComparison.Ordinal);
        }

        public static bool NeedsAiRead(string frames, string ocr)
        {
            // Reads frames and OCR together, with the best title line standing in as the title.
            string all = CombineWords(frames, ocr);
            string key = BestTitle(all);
            AnnouncementSlideKind words = FromWords(key, all);
            // A specific kind from the text means no AI read is needed.
            if (words != AnnouncementSlideKind.Unknown && words != AnnouncementSlideKind.Weekly) return false;
            // Without OCR text, only an Unknown reading asks for an AI read; Weekly does not.
            if (string.IsNullOrWhiteSpace(ocr)) return words == AnnouncementSlideKind.Unknown;
            // Garbled OCR asks for an AI read even when the text reads as Weekly.
            if (LooksMessy(ocr)) return true;
            return words == AnnouncementSlideKind.Unknown;
        }

        public static bool LooksMessy(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return false;
            // A "*" or "|" anywhere counts as garbled.
            if (text.Contains('*') || text.Contains('|')) return true;

            // Splits on non-letters and checks only runs of five or more letters. A run is flagged
            // if it has none of the ASCII letters a, e, i, o, u, y, if it has four or more of the
            // listed consonants in a row, or if it contains "egun" or "theb". Example: "Bxqtrm"
            // has no vowel and is flagged.
            foreach (string piece in Regex.Split(text, @"[^\p{L}]+"))
            {
                if (piece.Length < 5) continue;
                if (!Regex.IsMatch(piece, @"[aeiouy]", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)) return true;
                if (Regex.IsMatch(piece, @"[bcdfghjklmnpqrstvwxz]{4,}", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)) return true;
                if (Regex.IsMatch(piece, @"egun|theb", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)) return true;
            }
            return false;
        }

        /// <summary>Standing cards and recurring singing school count as weekly; dated slides do not.</summary>
        private static bool WeeklyPicture(string titleKey, string words, string text)
        {
            // Any date found in the text or title key, measured against DateTime.Today, rules out
            // a standing weekly card.
            if (AnnouncementEventDate.Find(text, DateTime.Today) != null
                || AnnouncementEventDate.Find(titleKey, DateTime.Today) != null) return false;
            // Standing phrases are tested on the title key and on the whole lowercased scope, each
            // with whitespace collapsed.
            if (ExactStanding(titleKey) || ExactStanding(CompactWords(words))) return true;
            // Apart from standing cards, only scope text that mentions singing school, with no
            // date found, can be weekly here.
            if (!words.Contains("singing school", StringComparison.Ordinal)) return false;
            if (!RecurringWording(text)) return AnnouncementEventDate.Find(text, DateTime.Today) == null;
            return true;
        }

        private static bool ExactStanding(string value)
        {
            // Compares for equality after collapsing whitespace. The callers pass lowercased text,
            // so the lowercase literals match.
            string exact = CompactWords(value);
            return exact == "voices of melronor" || exact == "security team" || exact == "give online"
                || exact == "online giving" || exact == "our staff" || exact == "stay connected";
        }

        private static string CompactWords(string value)
        {
            return Regex.Replace(value ?? string.Empty, @"\s+", " ").Trim();
        }

        private static bool IsBareCount(string text)
        {
            // Only digits, commas and periods are allowed. "1,250" and "3.5" are true; "12 people"
            // and an empty or null string are false. char.IsDigit also accepts other Unicode
            // decimal digits.
            string trimmed = (text ?? string.Empty).Trim();
            if (trimmed.Length == 0) return false;
            foreach (char c in trimmed)
            {
                if (!char.IsDigit(c) && c != ',' && c != '.') return false;
            }
            return true;
        }

        private static bool IsWeeklyTitle(string titleKey)
        {
            // Compares for equality with the lowercased title key. A longer title such as
            // "security team" does not match here, but ExactStanding catches it.
            switch (titleKey)
            {
                case "voices of melronor":
                case "security":
                case "military":
                case "trustees":
                case "trustee":
                case "staff":
                case "stay in touch":
                case "church contact":
                case "news":
                case "church news":
                    return true;
                default:
                    return false;
            }
        }

        private static string FirstLine(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return string.Empty;
            // CRLF is normalized before the cut, so no trailing "\r" is left. Text that is null or
            // only whitespace gives empty.
            int cut = text.Replace("\r\n", "\n").IndexOf('\n');
            return (cut < 0 ? text : text.Substring(0, cut)).Trim();
        }

        private static string TitleKey(string title)
        {
            // Removes repeated trailing "!", "." and spaces, so "Welcome!!!" gives "welcome".
            // Question marks and leading punctuation are kept. Lowercasing is culture-invariant.
            return (title ?? string.Empty).Trim().TrimEnd('!', '.', ' ').ToLowerInvariant();
        }

        /// <summary>Best-effort split of a pastor name into first + last for the Rock tag.</summary>
        public static (string First, string Last) SplitName(string name)
        {
            string trimmed = (name ?? string.Empty).Trim();
            // Splits at the last space. "A B C" gives ("A B", "C"), and a single word gives (word,
            // "").
            int space = trimmed.LastIndexOf(' ');
            if (space <= 0) return (trimmed, string.Empty);
            return (trimmed.Substring(0, space).Trim(), trimmed.Substring(space + 1).Trim());
        }
    }
}
