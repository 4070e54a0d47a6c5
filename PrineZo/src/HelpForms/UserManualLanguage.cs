/*
 * Maps a UI culture to one of four manual languages and decides which PDF, section title, text and
 * pictures to show, falling back to English when a translation, file or picture is missing. It
 * reads the English Markdown chapters under a discovered manual root and splits them at headings.
 * Where heading levels agree position by position, it pairs each English heading with the heading
 * of the same-named file in the language folder. The result is cached per root and language, and
 * TextFor, PicturesFor, AskSections, IsTranslated and Choose all read that cache through
 * FindSection or Index. The first query for a root/language pair reads every chapter file; later
 * queries reuse what was built.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace PrineZo.HelpForms
{
    public static class UserManualLanguage
    {
        public const string EnglishCode = "en";
        public const string SpanishCode = "es";
        public const string KoreanCode = "ko";
        public const string PortugueseCode = "pt-BR";

        public const string EnglishFileName = "LorleVel-User-Manual.pdf";

        /// <summary>
        /// Captures the visible text of a Markdown link so Plain can keep only that text, e.g. "see
        /// [Setup](setup.md)" becomes "see Setup".
        /// </summary>
        private static readonly Regex Link = new Regex(@"\[([^\]]*)\]\([^)]*\)", RegexOptions.Compiled);
        /// <summary>
        /// Captures the target of an image reference, e.g. "![x](../images/a.png)" yields
        /// "../images/a.png".
        /// </summary>
        private static readonly Regex ImageLink = new Regex(@"!\[[^\]]*\]\(([^)]+)\)", RegexOptions.Compiled);
        /// <summary>
        /// Messages already traced; WarnPicture locks on this set and adds to it before writing.
        /// </summary>
        private static readonly HashSet<string> PictureWarnings = new HashSet<string>(StringComparer.Ordinal);
        /// <summary>
        /// Chapter-folder Markdown files that are not manual chapters; matched case-insensitively
        /// by file name.
        /// </summary>
        private static readonly string[] SkipFiles = { "README.md", "MANUAL-STYLE.md" };

        /// <summary>
        /// Guards Indexes so each root/language index is built once, while other callers wait for
        /// the build.
        /// </summary>
        private static readonly object Gate = new object();
        /// <summary>
        /// Keyed by "root|code", case-insensitive. Nothing in this class removes entries, so
        /// Markdown edits made after the first read are not picked up by this process.
        /// </summary>
        private static readonly Dictionary<string, ManualIndex> Indexes = new Dictionary<string, ManualIndex>(StringComparer.OrdinalIgnoreCase);
        private static string _manualRoot;
        /// <summary>
        /// Kept apart from _manualRoot so a null discovery result is cached too and the folder
        /// search is not repeated.
        /// </summary>
        private static bool _manualRootReady;


        public static string CurrentCode => CodeFor(CultureInfo.CurrentUICulture);

        /// <summary>
        /// Portuguese is tested first on either the name prefix or the ISO code, so "pt-PT" also
        /// maps to pt-BR. "es-MX" maps to "es" through its ISO code, and "fr-FR" or the invariant
        /// culture (empty Name) map to English.
        /// </summary>
        public static string CodeFor(CultureInfo culture)
        {
            if (culture == null || string.IsNullOrEmpty(culture.Name)) return EnglishCode;
            string name = culture.Name ?? string.Empty;
            string iso = culture.TwoLetterISOLanguageName ?? string.Empty;
            if (name.StartsWith("pt", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(iso, "pt", StringComparison.OrdinalIgnoreCase)) return PortugueseCode;
            if (string.Equals(iso, SpanishCode, StringComparison.OrdinalIgnoreCase) ||
                name.StartsWith(SpanishCode, StringComparison.OrdinalIgnoreCase)) return SpanishCode;
            if (string.Equals(iso, KoreanCode, StringComparison.OrdinalIgnoreCase) ||
                name.StartsWith(KoreanCode, StringComparison.OrdinalIgnoreCase)) return KoreanCode;
            return EnglishCode;
        }

        /// <summary>
        /// Any code other than the three translated ones, including null, gets the English file
        /// name; comparisons ignore case.
        /// </summary>
        public static string PdfFileName(string languageCode)
        {
            if (string.Equals(languageCode, SpanishCode, StringComparison.OrdinalIgnoreCase)) return "LorleVel-User-Manual-es.pdf";
            if (string.Equals(languageCode, KoreanCode, StringComparison.OrdinalIgnoreCase)) return "LorleVel-User-Manual-ko.pdf";
            if (string.Equals(languageCode, PortugueseCode, StringComparison.OrdinalIgnoreCase)) return "LorleVel-User-Manual-pt-BR.pdf";
            return EnglishFileName;
        }

        /// <summary>
        /// Runs discovery on the first call only; the cached result may be null when no manual
        /// folder was found.
        /// </summary>
        public static string ManualRoot()
        {
            if (!_manualRootReady)
            {
                _manualRoot = DiscoverManualRoot();
                _manualRootReady = true;
            }
            return _manualRoot;
        }

        public static string ResourcesBesideApp => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static string FindPdf(string resourcesDirectory, string manualRoot, string languageCode)
        {
            string language = string.IsNullOrWhiteSpace(languageCode) ? EnglishCode : languageCode;
            string fileName = PdfFileName(language);

            if (!string.IsNullOrWhiteSpace(resourcesDirectory))
            {
                string beside = Path.Combine(resourcesDirectory, fileName);
                if (File.Exists(beside)) return beside;
            }

            if (string.Equals(language, EnglishCode, StringComparison.OrdinalIgnoreCase))
            {
                string repo = RepoResources(manualRoot);
                if (repo != null)
                {
                    string inRepo = Path.Combine(repo, fileName);
                    if (File.Exists(inRepo)) return inRepo;
                }
                return null;
            }

            if (!string.IsNullOrWhiteSpace(manualRoot))
            {
                string source = Path.Combine(manualRoot, language, fileName);
                if (File.Exists(source)) return source;
            }
            return null;
        }

        public static ManualOpen Choose(string englishSection)
        {
            return Choose(englishSection, CultureInfo.CurrentUICulture, ResourcesBesideApp, ManualRoot());
        }

        /// <summary>
        /// Without a section, English cultures get the English PDF; other cultures get their
        /// localized PDF, or the English one with the fallback flag set. With a section, the
        /// localized PDF and translated heading title are used only when that section is translated
        /// and the PDF exists. Otherwise the English PDF opens at the English title, flagged as a
        /// fallback for non-English cultures. Example: a Korean culture asking for an untranslated
        /// "Printing" gets the English path, "Printing" and true.
        /// </summary>
        public static ManualOpen Choose(
            string englishSection,
            CultureInfo culture,
            string resourcesDirectory,
            string manualRoot)
        {
            string language = CodeFor(culture);

            // Never null: when no English PDF is found, it still names the expected file under
            // resourcesDirectory (a bare file name if that is null), so callers must check
            // existence.
            string englishPath = FindPdf(resourcesDirectory, manualRoot, EnglishCode)
                                 ?? Path.Combine(resourcesDirectory ?? string.Empty, EnglishFileName);

            if (string.IsNullOrWhiteSpace(englishSection))
            {
                if (string.Equals(language, EnglishCode, StringComparison.OrdinalIgnoreCase))
                    return new ManualOpen(englishPath, null, false);

                string localizedPath = FindPdf(resourcesDirectory, manualRoot, language);
                if (localizedPath == null)
                    return new ManualOpen(englishPath, null, true);
                return new ManualOpen(localizedPath, null, false);
            }

            // Trimmed to match the trimmed titles from TryHeading; the lookup itself is ordinal
            // and case-sensitive.
            string section = englishSection.Trim();

            if (!string.Equals(language, EnglishCode, StringComparison.OrdinalIgnoreCase) &&
                !string.IsNullOrWhiteSpace(manualRoot))
            {
                ManualSectionText? sec = FindSection(manualRoot, language, section);
                if (sec.HasValue && sec.Value.Translated)
                {
                    string localizedPath = FindPdf(resourcesDirectory, manualRoot, language);
                    if (localizedPath != null)
                        return new ManualOpen(localizedPath, sec.Value.Title, false);
                }
            }

            return new ManualOpen(englishPath, section,
                !string.Equals(language, EnglishCode, StringComparison.OrdinalIgnoreCase));
        }

        public static string TextFor(string englishSection, string fallback)
        {
            return TextFor(englishSection, fallback, CultureInfo.CurrentUICulture, ManualRoot());
        }

        /// <summary>
        /// Returns the section's plain text in the culture's language, which is English for
        /// untranslated sections. The fallback, or "" for a null fallback, is returned when the
        /// title or root is blank, the section is unknown, or its text is empty.
        /// </summary>
        public static string TextFor(string englishSection, string fallback,
            CultureInfo culture, string manualRoot)
        {
            string readable = fallback ?? string.Empty;
            if (string.IsNullOrWhiteSpace(englishSection) || string.IsNullOrWhiteSpace(manualRoot))
                return readable;
            ManualSectionText? s = FindSection(manualRoot, CodeFor(culture), englishSection.Trim());
            if (s.HasValue && s.Value.Body.Length > 0)
                return s.Value.Body;
            return readable;
        }

        public static IReadOnlyList<ManualPicture> PicturesFor(string englishSection)
        {
            return PicturesFor(englishSection, CultureInfo.CurrentUICulture, ManualRoot());
        }

        /// <summary>
        /// Image targets come from the body chosen for the section text, so a translated section
        /// lists the localized file's pictures. Targets that resolve to no file are dropped without
        /// error.
        /// </summary>
        public static IReadOnlyList<ManualPicture> PicturesFor(string englishSection,
            CultureInfo culture, string manualRoot)
        {
            if (string.IsNullOrWhiteSpace(englishSection) || string.IsNullOrWhiteSpace(manualRoot))
                return Array.Empty<ManualPicture>();
            ManualSectionText? s = FindSection(manualRoot, CodeFor(culture), englishSection.Trim());
            if (!s.HasValue || s.Value.Images == null || s.Value.Images.Count == 0)
                return Array.Empty<ManualPicture>();

            string language = CodeFor(culture);
            var pictures = new List<ManualPicture>(s.Value.Images.Count);
            foreach (string target in s.Value.Images)
            {
                ManualPicture? picture = ResolvePicture(manualRoot, language, target);
                if (picture.HasValue) pictures.Add(picture.Value);
            }
            return pictures;
        }

        /// <summary>
        /// Targets must sit under an images/ prefix, and languages other than es, ko and pt-BR are
        /// treated as English. The second ManualPicture argument is true where a non-English
        /// request gets an English image. Example: "ko" with "../images/annotated/print.png" tries
        /// screenshots/ko/print.png, traces a warning, then tries images/annotated/print.png,
        /// images/print.png and screenshots/en/print.png, and returns null if none exists.
        /// </summary>
        public static ManualPicture? ResolvePicture(string manualRoot, string languageCode, string markdownTarget)
        {
            if (string.IsNullOrWhiteSpace(manualRoot) || string.IsNullOrWhiteSpace(markdownTarget)) return null;
            string relative = RelativeUnderImages(markdownTarget);
            if (relative == null) return null;

            string language = string.IsNullOrWhiteSpace(languageCode) ? EnglishCode : languageCode.Trim();
            if (!string.Equals(language, SpanishCode, StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(language, KoreanCode, StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(language, PortugueseCode, StringComparison.OrdinalIgnoreCase))
                language = EnglishCode;

            // Workflow pictures are language-neutral and come only from images/workflows, with no
            // fallback.
            if (relative.StartsWith("workflows/", StringComparison.OrdinalIgnoreCase))
            {
                string workflow = Path.Combine(manualRoot, "images",
                    relative.Replace('/', Path.DirectorySeparatorChar));
                if (!File.Exists(workflow)) return null;
                return new ManualPicture(workflow, false);
            }

            // Captures are stored without the "annotated/" prefix, so it is removed before looking
            // in screenshots/.
            string captureRelative = relative.StartsWith("annotated/", StringComparison.OrdinalIgnoreCase)
                ? relative.Substring("annotated/".Length)
                : relative;

            // 1. Localized capture from screenshots/<language>/
            string localized = Path.Combine(manualRoot, "screenshots", language,
                captureRelative.Replace('/', Path.DirectorySeparatorChar));
            if (File.Exists(localized)) return new ManualPicture(localized, false);

            // 2. English capture
            bool foreign = !string.Equals(language, EnglishCode, StringComparison.OrdinalIgnoreCase);
            // Traced once per language and picture, before any English file has been found.
            if (foreign)
                WarnPicture(language + ": no capture for " + captureRelative + "; using the English picture");
            if (string.Equals(language, EnglishCode, StringComparison.OrdinalIgnoreCase))
            {
                string captured = Path.Combine(manualRoot, "screenshots", EnglishCode,
                    captureRelative.Replace('/', Path.DirectorySeparatorChar));
                if (File.Exists(captured)) return new ManualPicture(captured, false);
            }

            // 3. English annotated image
            if (relative.StartsWith("annotated/", StringComparison.OrdinalIgnoreCase))
            {
                string annotated = Path.Combine(manualRoot, "images",
                    relative.Replace('/', Path.DirectorySeparatorChar));
                if (File.Exists(annotated)) return new ManualPicture(annotated, foreign);
            }

            // 4. A bare English picture under images/
            string fallback = Path.Combine(manualRoot, "images",
                captureRelative.Replace('/', Path.DirectorySeparatorChar));
            if (File.Exists(fallback)) return new ManualPicture(fallback, foreign);

            if (foreign)
            {
                string source = Path.Combine(manualRoot, "screenshots", EnglishCode,
                    captureRelative.Replace('/', Path.DirectorySeparatorChar));
                if (File.Exists(source)) return new ManualPicture(source, true);
            }

            return null;
        }

        /// <summary>
        /// Lists every section in chapter-file and heading order, including repeated titles, with
        /// English text where a section is untranslated; a blank root gives an empty list.
        /// </summary>
        public static IReadOnlyList<ManualSectionText> AskSections(string manualRoot, CultureInfo culture)
        {
            if (string.IsNullOrWhiteSpace(manualRoot)) return Array.Empty<ManualSectionText>();
            return Index(manualRoot, CodeFor(culture)).InOrder;
        }

        /// <summary>
        /// A null language is treated as English, where a section counts as translated only when
        /// its body has text.
        /// </summary>
        public static bool IsTranslated(string manualRoot, string languageCode, string englishTitle)
        {
            if (string.IsNullOrWhiteSpace(manualRoot) || string.IsNullOrWhiteSpace(englishTitle)) return false;
            ManualSectionText? s = FindSection(manualRoot, languageCode ?? EnglishCode, englishTitle.Trim());
            return s.HasValue && s.Value.Translated;
        }

        /// <summary>
        /// Returns only the first section carrying that exact English title; later duplicates are
        /// reachable only through InOrder.
        /// </summary>
        private static ManualSectionText? FindSection(string manualRoot, string languageCode, string englishTitle)
        {
            ManualIndex index = Index(manualRoot, languageCode);
            ManualSectionText s;
            return index.First.TryGetValue(englishTitle, out s) ? s : (ManualSectionText?)null;
        }

        /// <summary>
        /// The key ignores case, so "KO" and "ko" share one index. Building inside the lock means
        /// concurrent first requests for a key block instead of reading the files twice.
        /// </summary>
        private static ManualIndex Index(string manualRoot, string languageCode)
        {
            string key = manualRoot + "|" + languageCode;
            lock (Gate)
            {
                ManualIndex cached;
                if (Indexes.TryGetValue(key, out cached)) return cached;
                ManualIndex built = Build(manualRoot, languageCode);
                Indexes[key] = built;
                return built;
            }
        }

        /// <summary>
        /// A missing root yields an empty index, which Index also caches. English headings drive
        /// the result: each becomes one section whatever the language file holds.
        /// </summary>
        private static ManualIndex Build(string manualRoot, string languageCode)
        {
            var index = new ManualIndex();
            if (!Directory.Exists(manualRoot)) return index;

            bool english = string.Equals(languageCode, EnglishCode, StringComparison.OrdinalIgnoreCase);

            foreach (string file in ChapterFiles(manualRoot))
            {
                // CRLF becomes LF so heading offsets and Slice's substrings line up and lines
                // split on '\n'.
                string english_text = Normalize(File.ReadAllText(file));
                List<RawHeading> englishHeads = Headings(english_text);

                string localized = null;
                List<RawHeading> localizedHeads = null;
                if (!english)
                {
                    // The translation is the file with the same name inside the language
                    // subfolder.
                    string other = Path.Combine(manualRoot, languageCode, Path.GetFileName(file));
                    if (File.Exists(other))
                    {
                        localized = Normalize(File.ReadAllText(other));
                        localizedHeads = Headings(localized);
                    }
                }

                // Counts leading headings whose levels match position by position, and pairing
                // stops at the first mismatch. Example: English levels [1,2,2,3] and Korean
                // [1,2,3] give n = 2, so only the first two sections can be translated. Titles are
                // paired by position, not by text.
                int n = 0;
                if (localizedHeads != null)
                    while (n < englishHeads.Count && n < localizedHeads.Count &&
                           englishHeads[n].Level == localizedHeads[n].Level) n++;

                for (int i = 0; i < englishHeads.Count; i++)
                {
                    RawHeading head = englishHeads[i];
                    string body = Slice(english_text, englishHeads, i);
                    string plain = Plain(body);

                    string spokenTitle = head.Title;
                    string spokenText = plain;
                    string spokenBody = body;
                    // English sections count as translated only when they have text; other
                    // languages start untranslated until a non-empty localized slice is found.
                    bool translated = english && plain.Length > 0;

                    // Sections the language file lacks or leaves empty
                    // stay in English.
                    if (!english && localized != null && localizedHeads != null && i < n)
                    {
                        string body_l = Slice(localized, localizedHeads, i);
                        string plain_l = Plain(body_l);
                        if (plain_l.Length > 0)
                        {
                            spokenTitle = localizedHeads[i].Title;
                            spokenText = plain_l;
                            spokenBody = body_l;
                            translated = true;
                        }
                    }

                    var section = new ManualSectionText(
                        head.Title,
                        spokenTitle,
                        spokenText,
                        translated,
                        string.Equals(head.Title, "Technical Support", StringComparison.Ordinal),
                        ImageTargets(spokenBody));

                    index.InOrder.Add(section);
                    // TryAdd keeps the first section with a given title across all chapters; later
                    // ones stay in InOrder only.
                    index.First.TryAdd(head.Title, section);
                }
            }
            return index;
        }

        /// <summary>
        /// GetFiles here is not recursive, so language subfolders are not read as chapters. Sorting
        /// by file name, ignoring case, sets the chapter order.
        /// </summary>
        private static IEnumerable<string> ChapterFiles(string manualRoot)
        {
            return Directory.GetFiles(manualRoot, "*.md")
                .Where(path => !SkipFiles.Contains(Path.GetFileName(path), StringComparer.OrdinalIgnoreCase))
                .OrderBy(path => Path.GetFileName(path), StringComparer.OrdinalIgnoreCase);
        }

        private static string Normalize(string text)
        {
            return (text ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal);
        }

        /// <summary>
        /// Walks the text one line at a time. HeadingStart is the offset of the '#' line and
        /// ContentStart is the offset just past its newline, or text.Length when the heading is the
        /// last line.
        /// </summary>
        private static List<RawHeading> Headings(string text)
        {
            var found = new List<RawHeading>();
            int lineStart = 0;
            while (lineStart < text.Length)
            {
                int next = text.IndexOf('\n', lineStart);
                if (next < 0) next = text.Length;
                string line = text.Substring(lineStart, next - lineStart);

                if (TryHeading(line, out int level, out string title))
                {
                    int contentStart = next < text.Length ? next + 1 : text.Length;
                    found.Add(new RawHeading(level, title, lineStart, contentStart));
                }
                lineStart = next < text.Length ? next + 1 : text.Length;
            }
            return found;
        }

        /// <summary>
        /// Accepts only 1 to 3 leading '#' characters followed by a space, with no indentation, so
        /// "#x" and "#### x" are rejected. Closing hashes are stripped: "## Setup ##" gives level 2
        /// and "Setup". An empty title is rejected.
        /// </summary>
        private static bool TryHeading(string line, out int level, out string title)
        {
            level = 0;
            title = string.Empty;
            int hashes = 0;
            while (hashes < line.Length && line[hashes] == '#') hashes++;
            if (hashes < 1 || hashes > 3) return false;
            if (hashes >= line.Length || line[hashes] != ' ') return false;
            level = hashes;
            title = line.Substring(hashes + 1).Trim().TrimEnd('#').Trim();
            return title.Length > 0;
        }

        /// <summary>
        /// A body runs to the next heading of the same or a higher level, so a parent includes its
        /// subsections. Example: with "# A", "## B", "# C", A's slice covers the "## B" heading and
        /// its text up to "# C", and B's slice ends at "# C".
        /// </summary>
        private static string Slice(string text, List<RawHeading> headings, int index)
        {
            int start = headings[index].ContentStart;
            int end = text.Length;
            int level = headings[index].Level;
            for (int i = index + 1; i < headings.Count; i++)
            {
                if (headings[i].Level <= level)
                {
                    end = headings[i].HeadingStart;
                    break;
                }
            }
            if (start < 0 || start > text.Length || end < start) return string.Empty;
            return text.Substring(start, end - start);
        }

        private static List<string> ImageTargets(string markdown)
        {
            var targets = new List<string>();
            foreach (Match hit in ImageLink.Matches(markdown ?? string.Empty))
            {
                string target = hit.Groups[1].Value.Trim();
                if (target.Length > 0) targets.Add(target);
            }
            return targets;
        }

        /// <summary>
        /// Normalizes slashes and drops any query or fragment before matching the prefix. Example:
        /// "..\images\annotated\x.png#z" gives "annotated/x.png"; targets under no images prefix
        /// give null.
        /// </summary>
        private static string RelativeUnderImages(string target)
        {
            string value = target.Trim().Replace('\\', '/');
            int cut = value.IndexOfAny(new char[] { '?', '#' });
            if (cut >= 0) value = value.Substring(0, cut);
            string[] prefixes = { "../images/", "images/", "./images/" };
            foreach (string prefix in prefixes)
                if (value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    return value.Substring(prefix.Length);
            return null;
        }

        private static void WarnPicture(string message)
        {
            lock (PictureWarnings)
            {
                // One notice per picture per process, so the log names the
                // screenshot to capture without filling with repeats.
                if (!PictureWarnings.Add(message)) return;
            }
            // Written outside the lock; only the first caller with a given message reaches this
            // line.
            Trace.WriteLine("warning: " + message);
        }

        /// <summary>
        /// Drops image lines, reduces headings to their titles and links to their text, and strips
        /// "**" and "__". Runs of blank lines collapse to one, output lines are joined with CRLF,
        /// and leading and trailing blanks are trimmed. Example: "# T\n\n\n**Hi** [a](b)" becomes
        /// "T\r\n\r\nHi a".
        /// </summary>
        private static string Plain(string markdown)
        {
            var sb = new StringBuilder();
            bool blankPending = false;
            foreach (string raw in markdown.Split('\n'))
            {
                string line = raw.TrimEnd();
                if (line.Trim().StartsWith("![", StringComparison.Ordinal)) continue;

                if (TryHeading(line, out _, out string heading)) line = heading;

                line = Link.Replace(line, "$1");
                line = line.Replace("**", string.Empty, StringComparison.Ordinal).Replace("__", string.Empty, StringComparison.Ordinal);

                if (line.Trim().Length == 0)
                {
                    if (sb.Length > 0 && !blankPending)
                    {
                        sb.Append("\r\n");
                        blankPending = true;
                    }
                    continue;
                }
                if (sb.Length > 0) sb.Append("\r\n");
                sb.Append(line.TrimEnd());
                blankPending = false;
            }
            return sb.ToString().Trim();
        }

        /// <summary>
        /// A folder counts as the manual root only if it holds 00-technical-support.md. Folders are
        /// checked in order: Docs/user-manual beside the app, then under the project directory
        /// recorded in assembly metadata, then under the app folder and each of its ancestors.
        /// Returns null if none qualifies.
        /// </summary>
        private static string DiscoverManualRoot()
        {
            string beside = Path.Combine(AppContext.BaseDirectory, "Docs", "user-manual");
            if (File.Exists(Path.Combine(beside, "00-technical-support.md"))) return beside;

            string projectDirectory = ProjectDirectory();
            if (!string.IsNullOrWhiteSpace(projectDirectory))
            {
                string inProject = Path.Combine(projectDirectory, "Docs", "user-manual");
                if (File.Exists(Path.Combine(inProject, "00-technical-support.md"))) return inProject;
            }

            for (DirectoryInfo folder = new DirectoryInfo(AppContext.BaseDirectory); folder != null; folder = folder.Parent)
            {
                string above = Path.Combine(folder.FullName, "Docs", "user-manual");
                if (File.Exists(Path.Combine(above, "00-technical-support.md"))) return above;
            }
            return null;
        }

        /// <summary>
        /// Goes two directory levels up from manualRoot, e.g. from ".../Docs/user-manual" to the
        /// folder holding Docs, and returns its Resources subfolder only if that exists.
        /// </summary>
        private static string RepoResources(string manualRoot)
        {
            if (string.IsNullOrWhiteSpace(manualRoot)) return null;
            DirectoryInfo user_manual = Directory.GetParent(manualRoot);
            DirectoryInfo docs = user_manual?.Parent;
            if (docs == null) return null;
            string resources = Path.Combine(docs.FullName, "Resources");
            return Directory.Exists(resources) ? resources : null;
        }

        /// <summary>
        /// Reads the AssemblyMetadata entry keyed "ProjectDirectory", or null when the assembly has
        /// none.
        /// </summary>
        private static string ProjectDirectory()
        {
            AssemblyMetadataAttribute metadata = typeof(UserManualLanguage).Assembly
                .GetCustomAttributes(typeof(AssemblyMetadataAttribute), false)
                .OfType<AssemblyMetadataAttribute>()
                .FirstOrDefault(item => item.Key == "ProjectDirectory");
            return metadata?.Value;
        }

        private sealed class ManualIndex
        {
            /// <summary>
            /// Every section in build order, duplicates included.
            /// </summary>
            public List<ManualSectionText> InOrder { get; } = new List<ManualSectionText>();

            /// <summary>
            /// English title to the first section with it; ordinal, so the title's case must match.
            /// </summary>
            public Dictionary<string, ManualSectionText> First { get; } =
                new Dictionary<string, ManualSectionText>(StringComparer.Ordinal);
        }

        private readonly struct RawHeading
        {
            public RawHeading(int level, string title, int headingStart, int contentStart)
            {
                Level = level;
                Title = title;
                HeadingStart = headingStart;
                ContentStart = contentStart;
            }

            public int Level { get; }

            public string Title { get; }

            /// <summary>
            /// Offset where the heading line begins; Slice uses it as the end of the previous
            /// section.
            /// </summary>
            public int HeadingStart { get; }

            /// <summary>
            /// Offset just past the heading line's newline, where the section body starts.
            /// </summary>
            public int ContentStart { get; }
        }
    }
}
