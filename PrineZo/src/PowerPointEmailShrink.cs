using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace PrineZo;

/// <summary>
/// Makes a copy of a PowerPoint file for sending by email, with its pictures scaled down to the
/// largest size the slides show them at and saved again as JPEG, or as PNG where they have
/// transparency. The copy is written into a temporary folder of its own, so the original file is
/// never changed.
/// </summary>
public static partial class PowerPointEmailShrink
{
    /// <summary>
    /// Longest side in pixels any picture is kept at, whatever size it is shown at.
    /// </summary>
    public const int MaxPixels = 1920;
    public const long JpegQuality = 85L;

    /// <summary>Pixels kept for each inch of the size a picture is shown at on a slide.</summary>
    public const double PixelsPerInch = 144d;

    public const string FailedLead = "The PowerPoint pictures could not be shrunk for the email copy.";
    private const double EmuPerInch = 914400d;

    public readonly record struct ShrinkResult(string CopyPath, long BeforeBytes, long AfterBytes, int PicturesShrunk);

    /// <summary>
    /// Writes the shrunken copy into a new temporary folder of its own. False means the copy could
    /// not be made; the reason is then given in <paramref name="log"/> and the folder is removed.
    /// </summary>
    public static bool TryShrinkCopy(string originalPath, out ShrinkResult result, out string log)
    {
        result = default;
        log = string.Empty;
        // A new GUID-named folder per call keeps copies from clashing, and its prefix is what
        // DeleteCopy checks before it removes anything.
        string directory = Path.Combine(Path.GetTempPath(), "LorleVelEmail-" + Guid.NewGuid().ToString("N"));
        try
        {
            long before = new FileInfo(originalPath).Length;
            Directory.CreateDirectory(directory);
            string copyPath = Path.Combine(directory, Path.GetFileName(originalPath));
            // Overwrite is off; the folder is new, so a clash would mean something is wrong and
            // throws into the catch.
            File.Copy(originalPath, copyPath, false);
            // A read-only original would give a read-only copy, which the archive could not then
            // open for update.
            File.SetAttributes(copyPath, FileAttributes.Normal);
            int shrunk;
            // The archive must be disposed before the size is read below, because only then are
            // the changes written to the file.
            using (var archive = ZipFile.Open(copyPath, ZipArchiveMode.Update))
            {
                shrunk = ShrinkPictures(archive);
            }
            result = new ShrinkResult(copyPath, before, new FileInfo(copyPath).Length, shrunk);
            return true;
        }
        catch (Exception ex)
        {
            // DeleteCopy takes a file path and removes its folder, so any file name inside the
            // folder will do here.
            DeleteCopy(Path.Combine(directory, "x"));
            // The full exception text follows the one-line summary so the log keeps the stack
            // trace.
            log = FailedLead + " File: " + originalPath + " Exception: " + ex.GetType().FullName + " " + ex.Message + Environment.NewLine + ex;
            return false;
        }
    }

    /// <summary>
    /// Removes a copy that <see cref="TryShrinkCopy"/> made, together with its folder, and only
    /// when that folder is one this class created.
    /// </summary>
    public static void DeleteCopy(string? copyPath)
    {
        try
        {
            // A null path gives an empty directory, which the check below skips.
            string? directory = Path.GetDirectoryName(copyPath ?? string.Empty);
            // Only folders named with this class's prefix are removed, so a wrong path never
            // deletes an unrelated folder.
            if (!string.IsNullOrEmpty(directory)
                && Path.GetFileName(directory).StartsWith("LorleVelEmail-", StringComparison.Ordinal)
                && Directory.Exists(directory))
                Directory.Delete(directory, true);
        }
        catch (Exception) { }
    }

    /// <summary>
    /// The width and height in whole pixels, rounded up and at least one, that a shape of this
    /// size in EMUs takes up at <see cref="PixelsPerInch"/>.
    /// </summary>
    public static (int Width, int Height) DisplayedPixels(long cx, long cy) =>
        (Math.Max(1, (int)Math.Ceiling(Math.Max(1L, cx) / EmuPerInch * PixelsPerInch)),
         Math.Max(1, (int)Math.Ceiling(Math.Max(1L, cy) / EmuPerInch * PixelsPerInch)));

    /// <summary>
    /// The size a picture is kept at: scaled so it still covers the size it is shown at, never made
    /// bigger than it was, nor more than <see cref="MaxPixels"/> on its longer side.
    /// </summary>
    public static (int Width, int Height) TargetSize(int width, int height, (int Width, int Height)? displayed)
    {
        // A picture with no usable size is left as it is, clamped to at least one pixel.
        if (width <= 0 || height <= 0)
            return (Math.Max(1, width), Math.Max(1, height));
        double factor = 1d;
        if (displayed is { } shown)
            factor = Math.Max(shown.Width / (double)width, shown.Height / (double)height);
        // The cap goes on the longer side: 4000x3000 gives 1920/4000 = 0.48 at most.
        factor = Math.Min(factor, MaxPixels / (double)Math.Max(width, height));
        // The factor is never above one, so a picture is never enlarged.
        factor = Math.Min(1d, factor);
        return (Math.Max(1, (int)Math.Round(width * factor)), Math.Max(1, (int)Math.Round(height * factor)));
    }

    /// <summary>
    /// The picture saved again at the size it is kept at, or null when it already has that size and
    /// is a JPEG or has transparency. A picture with transparency is saved as PNG, any other as JPEG.
    /// </summary>
    private static byte[]? Shrink(byte[] data, (int Width, int Height)? displayed, out bool keepPng)
    {
        using var stream = new MemoryStream(data);
        // The last argument asks for the image data to be checked, so a broken picture throws here
        // rather than later on the draw.
        using (var original = Image.FromStream(stream, false, true))
        {
            // Either the pixel format or the flags may mark transparency, so both are checked.
            keepPng = Image.IsAlphaPixelFormat(original.PixelFormat) || (original.Flags & (int)ImageFlags.HasAlpha) != 0;
            var (width, height) = TargetSize(original.Width, original.Height, displayed);
            // A picture already at its kept size is left alone only when re-encoding would not
            // help; a same-size PNG without transparency still goes on to become JPEG.
            if (width == original.Width && height == original.Height
                && (original.RawFormat.Equals(ImageFormat.Jpeg) || keepPng))
                return null;

            using var shrunk = new Bitmap(width, height,
                keepPng ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb);
            // A fixed resolution stops the source DPI from changing the drawn size.
            shrunk.SetResolution(96f, 96f);
            using (var graphics = Graphics.FromImage(shrunk))
            {
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                // JPEG has no transparency, so a white background stands in behind any clear
                // pixels.
                graphics.Clear(keepPng ? Color.Transparent : Color.White);
                using var attributes = new ImageAttributes();
                // Mirrored wrapping keeps the high-quality filter from pulling in dark edge pixels
                // at the borders.
                attributes.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                graphics.DrawImage(original, new Rectangle(0, 0, width, height),
                    0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);
            }

            using var target = new MemoryStream();
            if (keepPng)
                shrunk.Save(target, ImageFormat.Png);
            else
            {
                ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
                using var parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, JpegQuality);
                shrunk.Save(target, codec, parameters);
            }
            return target.ToArray();
        }
    }

    /// <summary>
    /// Saves every picture under ppt/media/ again at the size it is kept at and returns how many
    /// were replaced. A picture whose format changes gets a new name, and the references follow it.
    /// </summary>
    private static int ShrinkPictures(ZipArchive zip)
    {
        Dictionary<string, (int Width, int Height)> displayed = DisplayedSizes(zip);
        var renames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        int shrunk = 0;
        foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.FullName.StartsWith("ppt/media/", StringComparison.OrdinalIgnoreCase)).ToList())
        {
            string extension = Path.GetExtension(entry.FullName).ToLowerInvariant();
            if (extension is not (".png" or ".jpg" or ".jpeg" or ".bmp" or ".gif" or ".tif" or ".tiff"))
                continue;
            byte[] data;
            using (Stream stream = entry.Open())
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                data = copy.ToArray();
            }
            (int Width, int Height)? shown = displayed.TryGetValue(entry.FullName, out var size) ? size : null;
            byte[]? smaller;
            bool keepPng;
            // A picture that cannot be read is left as it is.
            try { smaller = Shrink(data, shown, out keepPng); }
            catch (ArgumentException) { continue; }
            if (smaller == null || smaller.Length >= data.Length)
                continue;
            string name = entry.FullName;
            bool sameKind = keepPng ? extension == ".png" : extension is ".jpg" or ".jpeg";
            entry.Delete();
            string target = sameKind ? name : UniqueName(zip, Path.ChangeExtension(name, keepPng ? ".png" : ".jpeg"));
            if (!sameKind)
                renames[name] = target;
            using (Stream output = zip.CreateEntry(target, CompressionLevel.Optimal).Open())
                output.Write(smaller, 0, smaller.Length);
            shrunk++;
        }
        if (renames.Count > 0)
            RewriteReferences(zip, renames);
        return shrunk;
    }

    /// <summary>
    /// Adds -1, -2 and so on before the extension until the name is free in the archive.
    /// </summary>
    private static string UniqueName(ZipArchive zip, string wanted)
    {
        string name = wanted;
        int number = 1;
        while (zip.GetEntry(name) != null)
        {
            name = Path.ChangeExtension(wanted, null) + "-" + number.ToString(CultureInfo.InvariantCulture) + Path.GetExtension(wanted);
            number++;
        }
        return name;
    }

    /// <summary>The largest size in pixels each media picture is shown at anywhere in the file, by its path in the archive.</summary>
    private static Dictionary<string, (int Width, int Height)> DisplayedSizes(ZipArchive zip)
    {
        // Paths compare without case because relationship targets and entry names may differ only
        // in case.
        var result = new Dictionary<string, (int Width, int Height)>(StringComparer.OrdinalIgnoreCase);
        var (slideWidth, slideHeight) = SlideSize(zip);
        // The list is taken first because the entries are read inside the loop.
        foreach (ZipArchiveEntry entry in zip.Entries.ToList())
        {
            string name = entry.FullName;
            // Only XML parts under ppt/ can place pictures; relationship parts are read through
            // Relationships instead.
            if (!name.StartsWith("ppt/", StringComparison.OrdinalIgnoreCase)
                || !name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)
                || name.Contains("/_rels/", StringComparison.Ordinal))
                continue;
            Dictionary<string, string> relations = Relationships(zip, name);
            if (relations.Count == 0)
                continue;
            XDocument part;
            using (Stream stream = entry.Open())
                part = XDocument.Load(stream);
            foreach (XElement blip in part.Descendants().Where(e => e.Name.LocalName == "blip"))
            {
                XAttribute? embed = blip.Attributes().FirstOrDefault(a => a.Name.LocalName == "embed");
                if (embed == null || !relations.TryGetValue(embed.Value, out string? picture))
                    continue;
                // Without a readable positive size for the picture, the whole slide size is
                // assumed.
                var (width, height) = (slideWidth, slideHeight);
                // The nearest enclosing picture, shape, background or frame holds the size the
                // picture is drawn at.
                XElement? container = blip.Ancestors().FirstOrDefault(a =>
                    a.Name.LocalName is "pic" or "sp" or "bg" or "graphicFrame");
                XElement? ext = container?.Descendants().FirstOrDefault(e =>
                    e.Name.LocalName == "ext" && e.Attribute("cx") != null && e.Attribute("cy") != null);
                if (ext != null
                    && long.TryParse(ext.Attribute("cx")!.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long cx)
                    && long.TryParse(ext.Attribute("cy")!.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long cy)
                    && cx > 0 && cy > 0)
                {
                    width = cx;
                    height = cy;
                }
                (int Width, int Height) shown = DisplayedPixels(width, height);
                // A picture used more than once keeps the larger width and larger height seen, so
                // it stays sharp everywhere it appears.
                if (result.TryGetValue(picture, out (int Width, int Height) earlier))
                    shown = (Math.Max(shown.Width, earlier.Width), Math.Max(shown.Height, earlier.Height));
                result[picture] = shown;
            }
        }
        return result;
    }

    private static (long Width, long Height) SlideSize(ZipArchive zip)
    {
        ZipArchiveEntry? entry = zip.GetEntry("ppt/presentation.xml");
        if (entry != null)
        {
            using Stream stream = entry.Open();
            XElement? size = XDocument.Load(stream).Descendants().FirstOrDefault(e => e.Name.LocalName == "sldSz");
            if (size != null
                && long.TryParse((string?)size.Attribute("cx"), NumberStyles.Integer, CultureInfo.InvariantCulture, out long cx)
                && long.TryParse((string?)size.Attribute("cy"), NumberStyles.Integer, CultureInfo.InvariantCulture, out long cy))
                return (cx, cy);
        }
        // The fallback is the 13.333 by 7.5 inch widescreen slide, at 914400 EMU per inch.
        return (12192000L, 6858000L);
    }

    /// <summary>The media that each relationship's Id in a part points at, resolved into the archive's own paths.</summary>
    private static Dictionary<string, string> Relationships(ZipArchive zip, string partName)
    {
        var result = new Dictionary<string, string>(StringComparer.Ordinal);
        int slash = partName.LastIndexOf('/');
        string folder = partName[..(slash + 1)];
        // For ppt/slides/slide1.xml this gives ppt/slides/_rels/slide1.xml.rels.
        string wanted = folder + "_rels/" + partName[folder.Length..] + ".rels";
        ZipArchiveEntry? entry = zip.GetEntry(wanted);
        if (entry == null)
            return result;
        XDocument rels;
        using (Stream stream = entry.Open())
            rels = XDocument.Load(stream);
        foreach (XElement relation in rels.Descendants().Where(e => e.Name.LocalName == "Relationship"))
        {
            string id = (string?)relation.Attribute("Id") ?? string.Empty;
            string target = (string?)relation.Attribute("Target") ?? string.Empty;
            if (id.Length == 0 || target.Length == 0
                || string.Equals((string?)relation.Attribute("TargetMode"), "External", StringComparison.OrdinalIgnoreCase))
                continue;
            string resolved = Resolve(folder, target);
            if (resolved.StartsWith("ppt/media/", StringComparison.OrdinalIgnoreCase))
                result[id] = resolved;
        }
        return result;
    }

    private static string Resolve(string folder, string target)
    {
        // A leading slash means the target is relative to the archive root, not to the part's
        // folder.
        if (target.StartsWith("/", StringComparison.Ordinal))
            return target.TrimStart('/');
        // With folder ppt/slides/, the target ../media/image1.png resolves to
        // ppt/media/image1.png.
        var parts = new List<string>(folder.TrimEnd('/').Split('/', StringSplitOptions.RemoveEmptyEntries));
        foreach (string step in target.Split('/'))
        {
            if (step == "..")
            {
                if (parts.Count > 0)
                    parts.RemoveAt(parts.Count - 1);
                continue;
            }
            if (step == "." || step.Length == 0)
                continue;
            parts.Add(step);
        }
        return string.Join("/", parts);
    }

    /// <summary>
    /// Points every relationship at the renamed pictures, drops the content type overrides of the
    /// old names and makes sure the jpeg extension has a default content type.
    /// </summary>
    private static void RewriteReferences(ZipArchive zip, Dictionary<string, string> renames)
    {
        foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.FullName.EndsWith(".rels", StringComparison.OrdinalIgnoreCase)).ToList())
        {
            string text;
            using (var reader = new StreamReader(entry.Open(), Encoding.UTF8))
                text = reader.ReadToEnd();
            string updated = text;
            foreach (KeyValuePair<string, string> pair in renames)
            {
                // The closing quote anchors the match to the end of the attribute value, so
                // image1.png does not also match image10.png.
                string before = "media/" + Path.GetFileName(pair.Key) + "\"";
                string after = "media/" + Path.GetFileName(pair.Value) + "\"";
                updated = updated.Replace(before, after, StringComparison.Ordinal);
            }
            if (!string.Equals(updated, text, StringComparison.Ordinal))
                Replace(zip, entry, updated);
        }

        ZipArchiveEntry? content = zip.GetEntry("[Content_Types].xml");
        if (content == null)
            return;
        XDocument types;
        using (Stream stream = content.Open())
            types = XDocument.Load(stream);
        XNamespace ns = types.Root!.Name.Namespace;
        foreach (KeyValuePair<string, string> pair in renames)
        {
            types.Root.Elements(ns + "Override")
                .Where(o => string.Equals((string?)o.Attribute("PartName"), "/" + pair.Key, StringComparison.OrdinalIgnoreCase))
                .ToList().ForEach(o => o.Remove());
        }
        // A default is added only when missing, so a second jpeg default is never written.
        bool jpeg = types.Root.Elements(ns + "Default").Any(d => string.Equals((string?)d.Attribute("Extension"), "jpeg", StringComparison.OrdinalIgnoreCase));
        if (!jpeg)
        {
            types.Root.AddFirst(new XElement(ns + "Default",
                new XAttribute("Extension", "jpeg"), new XAttribute("ContentType", "image/jpeg")));
        }
        // The declaration is added back by hand because ToString leaves it out.
        Replace(zip, content, types.Declaration?.ToString() + types.ToString(SaveOptions.DisableFormatting));
    }

    private static void Replace(ZipArchive zip, ZipArchiveEntry entry, string text)
    {
        string name = entry.FullName;
        // The entry is deleted and made again under the same name, which writes the new text in
        // its place.
        entry.Delete();
        ZipArchiveEntry fresh = zip.CreateEntry(name, CompressionLevel.Optimal);
        // The UTF-8 is written without a byte order mark.
        using var writer = new StreamWriter(fresh.Open(), new UTF8Encoding(false));
        writer.Write(text);
    }
}
