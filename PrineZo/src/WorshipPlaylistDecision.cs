using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PrineZo
{
    /// <summary>
    /// One entry in the operator playlist the worship hand-off will build.
    /// </summary>
    public sealed class PlaylistSlot
    {
        /// <summary>The library entry's name.</summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>"song", "announcements", "prayer", "speaker" or "video".</summary>
        public string Kind { get; set; } = string.Empty;

        /// <summary>
        /// The deck file for a deck slot and the media path for a video slot;
        /// empty for a song slot ordered from the library.
        /// </summary>
        public string SourcePath { get; set; } = string.Empty;

        /// <summary>
        /// True when <see cref="SourcePath"/> is a PowerPoint deck rather than
        /// a PDF.
        /// </summary>
        public bool IsDeck { get; set; }
    }

    /// <summary>
    /// The playlist a service becomes, and what it could not.
    /// </summary>
    public sealed class PlaylistAssembly
    {
        /// <summary>
        /// What the playlist holds, in order. Empty means the plan holds
        /// nothing the hand-off can use; <see cref="Missing"/> still says why.
        /// </summary>
        public List<PlaylistSlot> Included { get; } = new List<PlaylistSlot>();

        /// <summary>
        /// One plain line per thing left out, ready for the hand-off message:
        /// countdowns, scripture readings, songs the library does not hold,
        /// missing announcements / prayer / speaker decks and missing videos.
        /// </summary>
        public List<string> Missing { get; } = new List<string>();
    }

    /// <summary>
    /// Which route a worship hand-off takes, and the pure parts of assembling
    /// the playlist.
    /// </summary>
    public static class WorshipPlaylistDecision
    {
        /// <summary>
        /// The library names the announcements, prayer and speaker decks are
        /// placed under.
        /// </summary>
        public const string AnnouncementsName = "LorleVel Announcements";
        /// <summary>
        /// The deck names also serve as dedup keys in Add, so changing them changes which slots
        /// collide.
        /// </summary>
        public const string PrayerName = "LorleVel Prayer list";
        public const string SermonName = "LorleVel Sermon";

        // ProPresenter's top-level playlist folder.
        public const string PlaylistFolderName = "LorleVel";

        /// <summary>
        /// Which route the current presentation and connection state resolves to.
        /// </summary>
        public static PlaylistRoute Choose(bool presentationIsProPresenter, bool versionTested, bool proFileWrote)
        {
            // The order matters: any other presentation app always takes the EasyWorship route,
            // whatever the version or write state.
            if (!presentationIsProPresenter) return PlaylistRoute.EasyWorship;
            if (!versionTested || !proFileWrote) return PlaylistRoute.DragIn;
            return PlaylistRoute.ProFile;
        }

        /// <summary>
        /// What a service plan's playlist holds, and what it could not.
        ///
        /// Songs, the announcements / prayer / speaker decks and videos are
        /// part of the playlist. Countdowns and scripture readings are not.
        /// </summary>
        public static PlaylistAssembly Assemble(
            WorshipPlan plan,
            IEnumerable<string> libraryNames,
            string announcementsPath,
            string prayerPath,
            string sermonPath,
            DateTime? serviceDate = null,
            string announcementsFolder = null,
            string prayerFolder = null,
            string sermonFolder = null,
            IEnumerable<WorshipSong> songs = null,
            bool matchSongLibrary = true)
        {
            var assembly = new PlaylistAssembly();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // A null library becomes empty, so every song is then reported missing unless matching
            // is off.
            var library = (libraryNames != null ? libraryNames.ToList() : null) ?? new List<string>();
            bool announcementsPlaced = false;
            bool prayerPlaced = false;
            bool sermonPlaced = false;
            // The missing-deck lines are built once, before the loop, because each kind reports at
            // most one line.
            string announcementsGone = WorshipMissingDeck.Line("announcements", serviceDate, announcementsFolder);
            string prayerGone = WorshipMissingDeck.Line("prayer", serviceDate, prayerFolder);
            string sermonGone = WorshipMissingDeck.Line("speaker", serviceDate, sermonFolder);

            // Rows are placed by SortOrder, not list order. A null plan or null Items yields an
            // empty assembly.
            foreach (WorshipPlanItem item in (plan?.Items ?? new List<WorshipPlanItem>()).OrderBy(row => row.SortOrder))
            {
                string kind = WorshipItemKinds.Normalize(item.Kind);
                if (kind == "countdown")
                {
                    assembly.Missing.Add(string.Format(
                        CultureInfo.CurrentCulture, Strings.Get("Worship_SkippedCountdown"), SkipLabel(item, kind)));
                    continue;
                }
                else if (kind == "scripture")
                {
                    assembly.Missing.Add(string.Format(
                        CultureInfo.CurrentCulture, Strings.Get("Worship_SkippedScripture"), SkipLabel(item, kind)));
                    continue;
                }

                else if (kind == "song")
                {
                    PlaceSong(assembly, seen, item, library, songs, matchSongLibrary);
                    continue;
                }

                // Any kind not handled here is dropped silently, with no Missing line.
                if (kind == "announcements")
                    PlaceDeck(assembly, seen, AnnouncementsName, kind, announcementsPath, announcementsGone, ref announcementsPlaced);
                else if (kind == "prayer")
                    PlaceDeck(assembly, seen, PrayerName, kind, prayerPath, prayerGone, ref prayerPlaced);
                else if (kind == "speaker")
                    PlaceDeck(assembly, seen, SermonName, kind, sermonPath, sermonGone, ref sermonPlaced);
                else if (kind == "video")
                    PlaceVideo(assembly, seen, item);
            }

            return assembly;
        }

        /// <summary>
        /// The playlist a serviced plan's songs are assembled into and selected
        /// in: the date with the service name when there is one.
        /// </summary>
        public static string PlaylistName(DateTime serviceDate, string serviceName)
        {
            string name = (serviceName ?? string.Empty).Trim();
            string date = serviceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            // Example: 2024-03-10 and "Evening" gives "2024-03-10 Evening". A blank name leaves
            // just the date.
            return name.Length == 0 ? date : date + " " + name;
        }

        /// <summary>Label for a skipped row: its title, a scripture row's reference, or the kind's wording.</summary>
        private static string SkipLabel(WorshipPlanItem item, string kind)
        {
            string title = (item.Title ?? string.Empty).Trim();
            if (title.Length > 0) return title;

            if (kind == "scripture")
            {
                string reference = (item.Scripture ?? string.Empty).Trim();
                if (reference.Length > 0) return reference;
            }

            return Strings.Get(kind == "countdown"
                ? "Worship_KindCountdown" : "Worship_KindScriptureReading");
        }

        /// <summary>
        /// A song slide, by its library title.
        ///
        /// A song the library does not hold is listed as missing rather than
        /// failing the whole assembly.
        /// </summary>
        private static void PlaceSong(
            PlaylistAssembly assembly,
            HashSet<string> seen,
            WorshipPlanItem item,
            IReadOnlyList<string> library,
            IEnumerable<WorshipSong> songs,
            bool matchSongLibrary)
        {
            // With library matching off, the row goes in under its own
            // description.
            if (!matchSongLibrary)
            {
                // With matching off, the slot name is the description, which can be "own -
                // linked". No library check is done.
                Add(assembly, seen, WorshipSongText.Describe(item, songs), "song", string.Empty, false);
                return;
            }

            string match = WorshipSongMatch.Match(WorshipSongText.MatchTitle(item, songs), library);
            if (match == null)
            {
                // One plain line naming the song the library lacks.
                string which = WorshipSongText.Describe(item, songs);
                assembly.Missing.Add(string.Format(
                    CultureInfo.CurrentCulture, Strings.Get("Worship_MissingSong"), which));
                return;
            }

            // The library entry's own name, so the two cannot drift.
            Add(assembly, seen, match, "song", string.Empty, false);
        }

        /// <summary>
        /// A deck slide: its deck when one is present; the first row of a
        /// kind wins (one deck per kind per playlist).
        /// </summary>
        private static void PlaceDeck(
            PlaylistAssembly assembly, HashSet<string> seen,
            string name, string kind, string path, string missingLabel, ref bool placed)
        {
            // After the first row of a kind, later rows of that kind add nothing, whether the
            // first was placed or reported missing.
            if (placed) return;
            string resolved = (path ?? string.Empty).Trim();
            // A PDF that exists or a PowerPoint deck is placed. Anything else
            // is missing from the playlist.
            bool pdf = resolved.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase);
            bool deck = WorshipPowerPoint.IsDeck(resolved);
            // A path that is not a .pdf is placed only when IsDeck accepts it. Its existence is
            // not checked here, unlike a PDF's.
            if (resolved.Length == 0 || (pdf && !File.Exists(resolved)) || (!pdf && !deck))
            {
                assembly.Missing.Add(missingLabel);
                placed = true;                                 // one named line per missing deck
                return;
            }
            Add(assembly, seen, name, kind, resolved, deck);
            placed = true;
        }

        /// <summary>
        /// A plan video, by title and position: the slide label carries the
        /// row's sort order.
        /// </summary>
        private static void PlaceVideo(PlaylistAssembly assembly, HashSet<string> seen, WorshipPlanItem item)
        {
            WorshipVideo video = item.Video;
            string title = (item.Title ?? string.Empty).Trim();
            if (title.Length == 0) title = "Video";
            // Putting the sort order in the label keeps two videos with the same title from
            // colliding in the dedup below.
            string label = title + " (" + item.SortOrder.ToString(CultureInfo.InvariantCulture) + ")";

            // A file that is no longer on disk leaves the slot without a path
            // and is listed as missing, with its fallback when there is one.
            string path = video != null && File.Exists(video.Reference) ? video.Reference : string.Empty;
            // A missing video still gets a slot, with an empty path, and is also listed in
            // Missing.
            if (path.Length == 0)
            {
                string fallback = video?.Fallback ?? string.Empty;
                assembly.Missing.Add(fallback.Length == 0 ? title : title + " — " + fallback);
            }
            Add(assembly, seen, label, "video", path, false);
        }

        private static void Add(
            PlaylistAssembly assembly, HashSet<string> seen, string name, string kind, string path,
            bool deck)
        {
            name = SongLyricCards.ForPlaylist(name);
            // Dedup runs on the name after ForPlaylist, ignoring case. A later duplicate is
            // dropped silently, with no Missing line.
            if (!seen.Add(name)) return;
            assembly.Included.Add(new PlaylistSlot { Name = name, Kind = kind, SourcePath = path ?? string.Empty, IsDeck = deck });
        }
    }
}
