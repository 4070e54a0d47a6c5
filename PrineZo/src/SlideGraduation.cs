/*
 * Builds a graduation montage deck from a list of graduates. Graduates are first ordered, and the
 * build is refused unless each one has a name and at least one existing picture. For each graduate
 * it then makes a title-card slide, followed by one slide for each picture copied into the deck's
 * media folder. Songs are copied beside the slides, music is rendered when there are songs, and
 * the deck is saved through SlideOneOffStore. Everything is written under slides/{folder}/{slug},
 * and that folder is deleted again when the deck ends up empty or the music render fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PrineZo;

/*
 * The recognition deck is made new for each class from that class's own photographs and the list
 * its teacher filled in. Each graduate gets a title slide carrying their school and plans, followed
 * by one slide for each of their pictures. With songs added, it is saved as a montage.
 */
public static class SlideGraduation
{
    /// <summary>
    /// MediaKind value that marks a graduate's name-and-plans slide, set apart from the picture
    /// slides that follow it.
    /// </summary>
    public const string TitleCard = "title";

    /// <summary>
    /// The order a teacher gave, or alphabetical. Each graduate keeps their own pictures in the
    /// order they were chosen; only which person comes first changes.
    /// </summary>
    public static IReadOnlyList<GraduateEntry> InPlayOrder(IReadOnlyList<GraduateEntry> graduates, bool alphabetical)
    {
        var result = new List<GraduateEntry>();
        // A null list gives an empty result, which TryBuild then reports as "empty".
        if (graduates == null) { return result; }
        if (!alphabetical) { result.AddRange(graduates); return result; }
        // Each person is paired with their input position, so names that compare equal ignoring
        // case keep the teacher's order: "ann" at 2 and "Ann" at 0 come out Ann, then ann. A null
        // entry sorts as an empty name, so it comes first.
        return graduates
            .Select((person, index) => (person, index))
            .OrderBy(item => item.person?.Name ?? string.Empty, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(item => item.index)
            .Select(item => item.person)
            .ToList();
    }

    /// <summary>The school and the plan, as two lines.</summary>
    public static string TitleBody(string school, string plans)
    {
        // Nulls and surrounding spaces are dropped first, so ("Oak School ", null) gives "Oak
        // School", and ("Oak School", "College") gives "Oak School\nCollege".
        string s = (school ?? string.Empty).Trim();
        string p = (plans ?? string.Empty).Trim();
        if (s.Length == 0) { return p; }
        if (p.Length == 0) { return s; }
        return s + "\n" + p;
    }

    /// <summary>
    /// Returns false with code "invalid-name", "empty", "exists" or "music". On success the code is
    /// empty and the deck has been saved.
    /// </summary>
    public static bool TryBuild(
        string displayName,
        string mediaRoot,
        IReadOnlyList<GraduateEntry> graduates,
        bool alphabetical,
        IReadOnlyList<string> audioPaths,
        string musicMode,
        int fadeSeconds,
        int defaultSeconds,
        string saveFolder,
        out OneOffDeck deck,
        out string code)
    {
        deck = new OneOffDeck();
        string label = (displayName ?? string.Empty).Trim();
        string slug = SlideOneOffStore.SlugFromName(label);
        // The slug must pass the base-name rules: 3 to 40 characters, all lowercase letters,
        // digits or hyphens, with no hyphen at either end.
        if (!SlideFileName.IsBaseName(slug)) { code = "invalid-name"; return false; }
        IReadOnlyList<GraduateEntry> play = InPlayOrder(graduates, alphabetical);
        // A single graduate without a name or a usable picture stops the whole build before
        // anything is written.
        if (!Ready(play)) { code = "empty"; return false; }
        // An unrecognised or null save folder falls back to "graduation".
        string folder = SlideLibraryLayout.IsDeckFolder(saveFolder) ? saveFolder : "graduation";
        string deckFolder = Path.Combine(SlideLibraryLayout.SlidesRoot(mediaRoot), folder, slug);
        // An existing deck folder is never overwritten.
        if (Directory.Exists(deckFolder)) { code = "exists"; return false; }
        // Values outside 1..3600 become SlideMontage.DefaultSeconds, which is 5.
        int seconds = defaultSeconds >= 1 && defaultSeconds <= 3600
            ? defaultSeconds
            : SlideMontage.DefaultSeconds;

        var slides = new List<OneOffSlide>();
        string media = Path.Combine(deckFolder, "media");
        foreach (GraduateEntry person in play)
        {
            // The id is taken from the current slide count before the add. A first graduate with
            // two photos therefore gets slide-1 (title), slide-2 and slide-3, and the next
            // graduate's title is slide-4.
            slides.Add(new OneOffSlide
            {
                Id = NextId(slides),
                Title = person.Name.Trim(),
                Body = TitleBody(person.School, person.Plans),
                MediaKind = TitleCard,
                Seconds = seconds,
                Placement = "background",
            });
            foreach (string photograph in person.Photos)
            {
                // This is the same test Ready uses. A skipped file uses no id, so the ids stay
                // consecutive.
                if (!SlideMontage.IsPicture(photograph) || !File.Exists(photograph)) { continue; }
                string id = NextId(slides);
                string extension = Path.GetExtension(photograph);
                if (string.IsNullOrEmpty(extension)) { extension = ".img"; }
                // The media folder is created only once a picture is actually copied.
                Directory.CreateDirectory(media);
                // The copy is named after its slide id with a lowercased extension, such as
                // slide-2.jpg, and any earlier file of that name is overwritten.
                string target = Path.Combine(media, id + extension.ToLowerInvariant());
                File.Copy(photograph, target, true);
                slides.Add(new OneOffSlide
                {
                    Id = id,
                    Title = person.Name.Trim(),
                    ImageLocation = target,
                    ImageSource = "file",
                    MediaKind = SlideMontage.Picture,
                    Seconds = seconds,
                    Placement = "background",
                });
            }
        }
        if (slides.Count == 0)
        {
            if (Directory.Exists(deckFolder)) { Directory.Delete(deckFolder, true); }
            code = "empty";
            return false;
        }

        // A fade outside 0..30 seconds becomes 2.
        int fade = fadeSeconds >= 0 && fadeSeconds <= 30 ? fadeSeconds : 2;
        List<string> songs = CopySongs(audioPaths, deckFolder);
        deck = new OneOffDeck
        {
            Name = label,
            Slug = slug,
            Kind = SlideMontage.Kind,
            DeckType = "graduation",
            Folder = folder,
            DefaultSeconds = seconds,
            Sort = alphabetical ? SlideMontage.SortName : SlideMontage.SortDate,
            MusicMode = string.Equals(musicMode, "sequence", StringComparison.Ordinal)
                ? "sequence"
                : "loop",
            FadeSeconds = fade,
            AudioSources = songs,
            Slides = slides,
        };
        // A render failure removes the whole deck folder, including the media already copied, so
        // no half-built deck is left behind.
        if (songs.Count > 0 && !SlideOneOffStore.RenderMontageMusic(deck, deckFolder))
        {
            Directory.Delete(deckFolder, true);
            code = "music";
            return false;
        }
        SlideOneOffStore.Save(deck, mediaRoot);
        code = string.Empty;
        return true;
    }

    /// <summary>
    /// A graduate passes only with a non-blank name and at least one path that has a picture
    /// extension and exists on disk.
    /// </summary>
    private static bool Ready(IReadOnlyList<GraduateEntry> play)
    {
        if (play.Count == 0) { return false; }
        foreach (GraduateEntry person in play)
        {
            if (person == null || string.IsNullOrWhiteSpace(person.Name)) { return false; }
            int pictures = 0;
            if (person.Photos != null)
            {
                foreach (string photograph in person.Photos)
                {
                    if (SlideMontage.IsPicture(photograph) && File.Exists(photograph)) { pictures++; }
                }
            }
            if (pictures < 1) { return false; }
        }
        return true;
    }

    private static List<string> CopySongs(IReadOnlyList<string> audioPaths, string folder)
    {
        var songs = new List<string>();
        if (audioPaths == null) { return songs; }
        foreach (string song in audioPaths)
        {
            if (!SlideMontage.IsAudio(song) || !File.Exists(song)) { continue; }
            string directory = Path.Combine(folder, "songs");
            Directory.CreateDirectory(directory);
            string extension = Path.GetExtension(song);
            if (string.IsNullOrEmpty(extension)) { extension = ".audio"; }
            // Numbering follows the accepted songs, not the input positions. If the first entry is
            // skipped, the second entry becomes song-1.
            string target = Path.Combine(directory, "song-" + (songs.Count + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) + extension.ToLowerInvariant());
            File.Copy(song, target, true);
            songs.Add(target);
        }
        return songs;
    }

    private static string NextId(IReadOnlyList<OneOffSlide> slides)
    {
        return "slide-" + (slides.Count + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
