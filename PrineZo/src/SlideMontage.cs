using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PrineZo;

/// <summary>
/// A timed, music-backed run of visual media, saved as a reusable show.
///
/// It is a <see cref="OneOffDeck"/> of the montage kind. It copies the media it is given into its
/// own folder, and every slide states how long it stays up.
/// </summary>
public static class SlideMontage
{
    public const string Kind = "montage";
    public const int DefaultSeconds = 5;
    public const string SortName = "name";
    public const string SortDate = "date";
    public const string Picture = "picture";
    public const string Video = "video";

    public static bool IsPicture(string? path) => HasExtension(path, ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff", ".webp");
    public static bool IsVideo(string? path) => HasExtension(path, ".mp4", ".mov", ".m4v", ".wmv", ".avi");
    public static bool IsAudio(string? path) => HasExtension(path, ".mp3", ".wav", ".m4a", ".aac", ".wma");

    /// <summary>
    /// The rectangle a picture is drawn into, scaled to fit inside the slide without distorting
    /// it and centred on it.
    /// </summary>
    public static void Fit(int pixelWidth, int pixelHeight, long slideWidth, long slideHeight, out long x, out long y, out long cx, out long cy)
    {
        if (pixelWidth < 1 || pixelHeight < 1 || slideWidth < 1 || slideHeight < 1)
        {
            x = 0; y = 0; cx = Math.Max(1, slideWidth); cy = Math.Max(1, slideHeight);
            return;
        }
        // Cross-multiplied in long to compare aspect ratios without division; wider or equal
        // pictures fill the width.
        if ((long)pixelWidth * slideHeight >= (long)pixelHeight * slideWidth)
        {
            cx = slideWidth;
            // For example a 4000x3000 picture on a 1600x900 slide: width is not the limit, so cy =
            // 900 and cx = 900*4000/3000 = 1200, at x = 200.
            cy = slideWidth * pixelHeight / pixelWidth;
        }
        else
        {
            cy = slideHeight;
            cx = slideHeight * pixelWidth / pixelHeight;
        }
        // Rounding down a very thin picture can give zero, which is raised to one.
        if (cx < 1) { cx = 1; }
        if (cy < 1) { cy = 1; }
        x = (slideWidth - cx) / 2;
        y = (slideHeight - cy) / 2;
    }

    /// <summary>How long one slide holds, in milliseconds, for auto-advance.</summary>
    public static int AdvanceMilliseconds(OneOffSlide? slide, OneOffDeck? deck)
    {
        // The slide's own time wins, then the deck's, then the 5 second default.
        int seconds = slide is { Seconds: > 0 } ? slide.Seconds
            : deck is { DefaultSeconds: > 0 } ? deck.DefaultSeconds
            : DefaultSeconds;
        if (seconds < 1) { seconds = DefaultSeconds; }
        return seconds * 1000;
    }

    public static int VideoSeconds(string? path)
    {
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) { return 0; }
        try { return VideoSeconds(File.ReadAllBytes(path)); }
        catch (IOException) { return 0; }
    }

    /// <summary>
    /// The length of the video's movie, read from its own header, rounded up to whole seconds
    /// and bounded to an hour.
    ///
    /// The movie header's timescale and duration are read directly, in MP4, MOV and M4V, a
    /// version-0 and a version-1 header alike. AVI and WMV do not keep their length in that way,
    /// so they read as unknown (0).
    /// </summary>
    public static int VideoSeconds(byte[] data)
    {
        if (data == null || data.Length < 32) { return 0; }
        int at = IndexOf(data, "mvhd"u8);
        // The version byte sits 4 bytes past the tag, and the version-0 fields run to offset 24.
        if (at < 0 || at + 24 >= data.Length) { return 0; }
        byte version = data[at + 4];
        long timescale;
        long duration;
        if (version == 1)
        {
            if (at + 36 >= data.Length) { return 0; }
            // Version 1 has 64-bit creation and modification times, which move timescale to offset
            // 24 and make the duration 64 bits.
            timescale = ReadU32(data, at + 24);
            duration = ReadU64(data, at + 28);
        }
        else
        {
            timescale = ReadU32(data, at + 16);
            duration = ReadU32(data, at + 20);
        }
        if (timescale < 1 || duration < 1) { return 0; }
        // Rounds up: 90500 units at timescale 1000 gives 91 seconds.
        long seconds = (duration + timescale - 1) / timescale;
        // Anything over an hour holds for 3600 seconds; a very short video holds for at least 1.
        return seconds > 3600 ? 3600 : (int)Math.Max(1, seconds);
    }

    public static bool TryImageSize(string? path, out int width, out int height)
    {
        width = 0; height = 0;
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) { return false; }
        try { return TryImageSize(File.ReadAllBytes(path), out width, out height); }
        catch (IOException) { return false; }
    }

    /// <summary>
    /// The size of a PNG or JPEG picture, read out of its own header. Needs no image decoder.
    /// </summary>
    public static bool TryImageSize(byte[] data, out int width, out int height)
    {
        width = 0; height = 0;
        if (data == null || data.Length < 24) { return false; }
        if (data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
        {
            // PNG keeps the size in its header chunk, sixteen bytes in.
            width = ReadI32(data, 16);
            height = ReadI32(data, 20);
            return width > 0 && height > 0;
        }
        if (data[0] != 0xFF || data[1] != 0xD8) { return false; }
        int i = 2;
        // JPEG segments are walked one marker to the next until a baseline, extended or
        // progressive frame header gives the size.
        while (i + 8 < data.Length)
        {
            if (data[i] != 0xFF) { i++; continue; }
            byte kind = data[i + 1];
            if (kind == 0xC0 || kind == 0xC1 || kind == 0xC2)
            {
                // In the frame header, height comes before width, each as two big-endian bytes.
                height = (data[i + 5] << 8) | data[i + 6];
                width = (data[i + 7] << 8) | data[i + 8];
                return width > 0 && height > 0;
            }
            // These markers carry no length field, so only the two marker bytes are skipped.
            if (kind == 0xD8 || kind == 0xD9 || kind == 0x01 || (kind >= 0xD0 && kind <= 0xD7)) { i += 2; continue; }
            if (i + 3 >= data.Length) { break; }
            int length = (data[i + 2] << 8) | data[i + 3];
            // A length under 2 cannot be real and would stop the walk from moving forward.
            if (length < 2) { break; }
            i += 2 + length;
        }
        return false;
    }

    /// <summary>
    /// The size of a video, read out of its first track header.
    /// </summary>
    public static bool TryVideoSize(string? path, out int width, out int height)
    {
        width = 0; height = 0;
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) { return false; }
        try
        {
            byte[] data = File.ReadAllBytes(path);
            int at = IndexOf(data, "tkhd"u8);
            if (at < 0) { return false; }
            byte version = data[at + 4];
            // The version sets how long its own timestamps are, and the size sits at the end of
            // the box either way.
            int from = version == 1 ? at + 92 : at + 80;
            if (from + 8 > data.Length) { return false; }
            // Track sizes are 16.16 fixed-point, so the top 16 bits are the whole pixels.
            width = (int)(ReadU32(data, from) >> 16);
            height = (int)(ReadU32(data, from + 4) >> 16);
            // Sizes of 20000 or more are read as a failed parse.
            return width > 0 && height > 0 && width < 20000 && height < 20000;
        }
        catch (IOException) { return false; }
    }

    /// <summary>
    /// Gathers pictures and video into one self-contained montage deck. Files are copied into the
    /// deck folder, so moving or deleting the originals later changes nothing already built.
    /// The sort the operator chose is stored with the deck.
    /// </summary>
    public static bool TryBuild(
        string displayName,
        string? mediaRoot,
        IReadOnlyList<string> mediaPaths,
        IReadOnlyList<string>? audioPaths,
        string musicMode,
        int fadeSeconds,
        string sort,
        int defaultSeconds,
        string? saveFolder,
        out OneOffDeck deck,
        out string code)
    {
        deck = new OneOffDeck();
        string label = (displayName ?? string.Empty).Trim();
        string slug = SlideOneOffStore.SlugFromName(label);
        if (!SlideFileName.IsBaseName(slug)) { code = "invalid-name"; return false; }
        // A montage is saved in the library folder the operator chose, or under montage.
        string folder = SlideLibraryLayout.IsDeckFolder(saveFolder) ? saveFolder! : Kind;
        string deckFolder = Path.Combine(SlideLibraryLayout.SlidesRoot(mediaRoot), folder, slug);
        if (Directory.Exists(deckFolder)) { code = "exists"; return false; }
        int seconds = defaultSeconds >= 1 && defaultSeconds <= 3600 ? defaultSeconds : DefaultSeconds;

        var slides = new List<OneOffSlide>();
        string media = Path.Combine(deckFolder, "media");
        if (mediaPaths != null)
        {
            foreach (string path in mediaPaths)
            {
                if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) { continue; }
                // Video is checked first; a file neither video nor picture is skipped.
                string kind = IsVideo(path) ? Video : IsPicture(path) ? Picture : string.Empty;
                if (kind.Length == 0) { continue; }
                string id = "slide-" + (slides.Count + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
                string extension = Path.GetExtension(path);
                // A missing extension becomes .mp4 for video and .img otherwise.
                if (string.IsNullOrEmpty(extension)) { extension = kind == Video ? ".mp4" : ".img"; }
                Directory.CreateDirectory(media);
                string target = Path.Combine(media, id + extension.ToLowerInvariant());
                File.Copy(path, target, true);
                // A video is given its own length, because it is the one thing here that cannot
                // say when it has finished on its own. A picture holds for the shared time
                // the operator chose.
                int held = kind == Video ? VideoSeconds(target) : seconds;
                // A video whose length cannot be read holds for the shared time.
                if (held < 1) { held = seconds; }
                slides.Add(new OneOffSlide
                {
                    Id = id,
                    Title = System.IO.Path.GetFileNameWithoutExtension(path),
                    ImageLocation = target,
                    ImageSource = "file",
                    MediaKind = kind,
                    Seconds = held,
                    Placement = "background",
                });
            }
        }

        // No usable files means no deck, and any partly made folder is removed.
        if (slides.Count == 0)
        {
            if (Directory.Exists(deckFolder)) { Directory.Delete(deckFolder, true); }
            code = "empty";
            return false;
        }

        int fade = fadeSeconds >= 0 && fadeSeconds <= 30
            ? fadeSeconds : 2;
        var songs = new List<string>();
        if (audioPaths != null)
        {
            foreach (string path in audioPaths)
            {
                if (!IsAudio(path) || !File.Exists(path)) { continue; }
                string directory = Path.Combine(deckFolder, "songs");
                Directory.CreateDirectory(directory);
                string extension = Path.GetExtension(path);
                if (string.IsNullOrEmpty(extension)) { extension = ".audio"; }
                string target = Path.Combine(directory, "song-" + (songs.Count + 1).ToString(System.Globalization.CultureInfo.InvariantCulture) + extension.ToLowerInvariant());
                File.Copy(path, target, true);
                songs.Add(target);
            }
        }
        deck = new OneOffDeck
        {
            Name = label,
            Slug = slug,
            Kind = Kind,
            DeckType = Kind,
            Folder = folder,
            DefaultSeconds = seconds,
            Sort = string.Equals(sort, SortDate, StringComparison.Ordinal) ? SortDate : SortName,
            MusicMode = string.Equals(musicMode, "sequence", StringComparison.Ordinal) ? "sequence" : "loop",
            FadeSeconds = fade,
            AudioSources = songs,
            Slides = slides,
        };
        // A failed music render removes the whole deck folder.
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
    /// The last music render problem, if any.
    /// </summary>
    public static string LastMusicProblem { get; set; } = string.Empty;

    /// <summary>
    /// The same build with at most one song, looped, with the default fade, saved under montage.
    /// </summary>
    public static bool TryBuild(
        string displayName,
        string? mediaRoot,
        IReadOnlyList<string> mediaPaths,
        string? audioPath,
        string sort,
        int defaultSeconds,
        out OneOffDeck deck,
        out string code)
    {
        string[]? audio = string.IsNullOrWhiteSpace(audioPath) ? null : new[] { audioPath! };
        // Passes loop, a 2 second fade and a null save folder, which falls back to montage.
        return TryBuild(displayName, mediaRoot, mediaPaths, audio, "loop", 2, sort, defaultSeconds, null, out deck, out code);
    }

    /// <summary>The same files in display order, with missing paths left to the builder to reject.</summary>
    public static IReadOnlyList<string> Order(IEnumerable<string> paths, string sort)
    {
        var ordered = new List<string>();
        if (paths != null)
        {
            foreach (string path in paths)
            {
                if (!string.IsNullOrWhiteSpace(path)) { ordered.Add(path); }
            }
        }
        if (string.Equals(sort, SortDate, StringComparison.Ordinal))
        {
            // Missing files sort first in date order; equal times are ordered by file name,
            // ignoring case.
            return ordered
                .OrderBy(path => File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue)
                .ThenBy(path => Path.GetFileName(path), StringComparer.OrdinalIgnoreCase)
                .ToList();
        }
        return ordered.OrderBy(path => Path.GetFileName(path), StringComparer.OrdinalIgnoreCase).ToList();
    }

    private static bool HasExtension(string? path, params string[] extensions)
    {
        string extension = Path.GetExtension(path ?? string.Empty);
        foreach (string candidate in extensions)
        {
            if (string.Equals(extension, candidate, StringComparison.OrdinalIgnoreCase)) { return true; }
        }
        return false;
    }

    private static int IndexOf(byte[] data, ReadOnlySpan<byte> token)
    {
        // The loop stops one byte short of the end, so a token in the very last bytes is not
        // found.
        for (int i = 0; i + token.Length < data.Length; i++)
        {
            bool match = true;
            for (int j = 0; j < token.Length; j++)
            {
                if (data[i + j] != token[j]) { match = false; break; }
            }
            if (match) { return i; }
        }
        return -1;
    }

    /// <summary>
    /// Big-endian, read into a long so the top bit cannot make the value negative.
    /// </summary>
    private static long ReadU32(byte[] data, int offset) =>
        ((long)data[offset] << 24) | ((long)data[offset + 1] << 16) | ((long)data[offset + 2] << 8) | data[offset + 3];

    private static long ReadU64(byte[] data, int offset) => (ReadU32(data, offset) << 32) | ReadU32(data, offset + 4);

    private static int ReadI32(byte[] data, int offset) =>
        (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
}
