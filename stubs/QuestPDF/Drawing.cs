// Part of the small working replacement of QuestPDF: fonts (a PDFsharp font resolver over the TrueType
// files under /usr/share/fonts), text measuring, pictures, and two drawing surfaces: a PDFsharp page
// and a System.Drawing bitmap (for GenerateImages).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using QuestPDF.Infrastructure;
using Color = QuestPDF.Infrastructure.Color;

namespace QuestPDF.Drawing
{
    /// <summary>Finds TrueType files for the family names a document asks for.</summary>
    internal sealed class FontCatalog : IFontResolver
    {
        private static readonly object Gate = new object();
        private static Dictionary<string, string> _files;
        private static bool _installed;

        // family, regular, bold, italic, bold italic (file names without ".ttf")
        private static readonly string[][] Families =
        {
            new[] { "DejaVu Sans", "DejaVuSans", "DejaVuSans-Bold", "DejaVuSans-Oblique", "DejaVuSans-BoldOblique" },
            new[] { "DejaVu Serif", "DejaVuSerif", "DejaVuSerif-Bold", "DejaVuSerif-Italic", "DejaVuSerif-BoldItalic" },
            new[] { "DejaVu Sans Mono", "DejaVuSansMono", "DejaVuSansMono-Bold", "DejaVuSansMono-Oblique", "DejaVuSansMono-BoldOblique" },
            new[] { "Liberation Sans", "LiberationSans-Regular", "LiberationSans-Bold", "LiberationSans-Italic", "LiberationSans-BoldItalic" },
            new[] { "Liberation Serif", "LiberationSerif-Regular", "LiberationSerif-Bold", "LiberationSerif-Italic", "LiberationSerif-BoldItalic" },
            new[] { "Liberation Mono", "LiberationMono-Regular", "LiberationMono-Bold", "LiberationMono-Italic", "LiberationMono-BoldItalic" }
        };

        /// <summary>Sets this catalog as PDFsharp's font resolver, once per process.</summary>
        public static void Install()
        {
            lock (Gate)
            {
                if (_installed) return;
                if (GlobalFontSettings.FontResolver == null)
                    GlobalFontSettings.FontResolver = new FontCatalog();
                _installed = true;
            }
        }

        private static Dictionary<string, string> Files
        {
            get
            {
                lock (Gate)
                {
                    if (_files != null) return _files;
                    var files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (string root in new[] { "/usr/share/fonts", "/usr/local/share/fonts", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Fonts") })
                    {
                        if (string.IsNullOrEmpty(root) || !Directory.Exists(root)) continue;
                        try
                        {
                            foreach (string file in Directory.EnumerateFiles(root, "*.ttf", SearchOption.AllDirectories))
                            {
                                string name = Path.GetFileNameWithoutExtension(file);
                                if (!files.ContainsKey(name)) files[name] = file;
                            }
                        }
                        catch (IOException) { }
                        catch (UnauthorizedAccessException) { }
                    }
                    _files = files;
                    return files;
                }
            }
        }

        /// <summary>The installed family used for a requested name: sans, serif or mono by the name.</summary>
        public static string FamilyFor(string requested)
        {
            string name = (requested ?? string.Empty).ToLowerInvariant();
            int kind = 0;
            if (name.Contains("mono") || name.Contains("courier") || name.Contains("consolas"))
                kind = 2;
            else if ((name.Contains("serif") && !name.Contains("sans")) || name.Contains("times") || name.Contains("georgia")
                     || name.Contains("cambria") || name.Contains("garamond") || name.Contains("palatino") || name.Contains("book"))
                kind = 1;
            // The named family is not used as such: the name only picks sans (kind 0), serif (1)
            // or mono (2), and the rows whose index i gives i % 3 == kind are tried in order. For
            // example, "Times New Roman" gives "DejaVu Serif" when DejaVuSerif.ttf was found, else
            // "Liberation Serif". Failing both, any installed row is used, and then the ordinally
            // first font file name.
            foreach (string[] family in Families.Where((f, i) => i % 3 == kind))
                if (Files.ContainsKey(family[1])) return family[0];
            foreach (string[] family in Families)
                if (Files.ContainsKey(family[1])) return family[0];
            if (Files.Count > 0) return Files.Keys.OrderBy(k => k, StringComparer.Ordinal).First();
            throw new InvalidOperationException("No TrueType font was found under /usr/share/fonts (install fonts-dejavu-core).");
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            string family = FamilyFor(familyName);
            string[] entry = Families.FirstOrDefault(f => f[0] == family);
            if (entry == null) return new FontResolverInfo(family, bold, italic);
            int index = bold && italic ? 4 : bold ? 2 : italic ? 3 : 1;
            if (Files.ContainsKey(entry[index])) return new FontResolverInfo(entry[index]);
            string nearer = bold && Files.ContainsKey(entry[2]) ? entry[2] : entry[1];
            return new FontResolverInfo(nearer, bold && nearer == entry[1], italic);
        }

        public byte[] GetFont(string faceName)
        {
            return Files.TryGetValue(faceName, out string file) ? File.ReadAllBytes(file) : null;
        }
    }

    /// <summary>A resolved text look: one family, size, weight, slant and colour.</summary>
    internal sealed class FontSpec
    {
        private static readonly Dictionary<string, XFont> Fonts = new Dictionary<string, XFont>();
        private static XGraphics _measure;

        public FontSpec(TextStyle style)
        {
            // Only the first family of the style is used, and later ones are ignored. An unset
            // family asks for "Lato", which has no keyword and so becomes DejaVu Sans or
            // Liberation Sans when either is installed.
            Family = FontCatalog.FamilyFor(style.Families != null && style.Families.Length > 0 ? style.Families[0] : "Lato");
            Size = style.Size ?? 12f;
            Bold = style.IsBold ?? false;
            Italic = style.IsItalic ?? false;
            Color = style.Color ?? new Color(0xFF000000);
            LineFactor = style.Height ?? 1f;
        }

        public string Family { get; }
        public float Size { get; }
        public bool Bold { get; }
        public bool Italic { get; }
        public Color Color { get; }
        public float LineFactor { get; }

        public XFont XFont
        {
            get
            {
                FontCatalog.Install();
                string key = Family + "|" + Size + "|" + Bold + "|" + Italic;
                lock (Fonts)
                {
                    if (!Fonts.TryGetValue(key, out XFont font))
                    {
                        var style = Bold && Italic ? XFontStyleEx.BoldItalic : Bold ? XFontStyleEx.Bold : Italic ? XFontStyleEx.Italic : XFontStyleEx.Regular;
                        font = new XFont(Family, Size, style);
                        Fonts[key] = font;
                    }
                    return font;
                }
            }
        }

        /// <summary>Height of one line of this text.</summary>
        public float LineHeight => (float)XFont.GetHeight() * LineFactor;

        public float Measure(string text)
        {
            if (string.IsNullOrEmpty(text)) return 0f;
            lock (Fonts)
            {
                if (_measure == null)
                    _measure = XGraphics.CreateMeasureContext(new XSize(100000, 100000), XGraphicsUnit.Point, XPageDirection.Downwards);
                return (float)_measure.MeasureString(text, XFont).Width;
            }
        }
    }

    /// <summary>A picture's bytes and pixel size.</summary>
    internal sealed class Picture
    {
        private XImage _xImage;
        private System.Drawing.Image _gdiImage;

        public Picture(byte[] bytes)
        {
            Bytes = bytes ?? Array.Empty<byte>();
            try
            {
                using (var image = System.Drawing.Image.FromStream(new MemoryStream(Bytes)))
                {
                    PixelWidth = image.Width;
                    PixelHeight = image.Height;
                }
            }
            catch (Exception)
            {
                // Empty or undecodable bytes leave a 0 × 0 picture that IsValid rejects, so both
                // canvases skip it without any error. QuestPDF instead reports an error for image
                // data it cannot decode.
                PixelWidth = PixelHeight = 0;
            }
        }

        public byte[] Bytes { get; }
        public int PixelWidth { get; }
        public int PixelHeight { get; }
        public bool IsValid => PixelWidth > 0 && PixelHeight > 0;

        /// <summary>Height over width.</summary>
        public float Aspect => IsValid ? (float)PixelHeight / PixelWidth : 1f;

        public XImage XImage
        {
            get
            {
                if (_xImage != null) return _xImage;
                try
                {
                    _xImage = XImage.FromStream(new MemoryStream(Bytes));
                }
                catch (Exception)
                {
                    // Formats PDFsharp does not read are passed through System.Drawing as PNG.
                    using (var image = System.Drawing.Image.FromStream(new MemoryStream(Bytes)))
                    using (var bitmap = new System.Drawing.Bitmap(image))
                    {
                        var png = new MemoryStream();
                        bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                        png.Position = 0;
                        _xImage = XImage.FromStream(png);
                    }
                }
                return _xImage;
            }
        }

        public System.Drawing.Image GdiImage => _gdiImage ?? (_gdiImage = System.Drawing.Image.FromStream(new MemoryStream(Bytes)));
    }

    /// <summary>What the layout draws on; coordinates are points from the page's top left.</summary>
    internal interface ICanvas
    {
        void Fill(float x, float y, float w, float h, Color color, float radius);
        void Stroke(float x, float y, float w, float h, Color color, float thickness);
        void Line(float x1, float y1, float x2, float y2, Color color, float thickness);
        void Ellipse(float x, float y, float w, float h, Color? fill, Color? stroke, float thickness);
        void Text(string text, FontSpec font, float x, float y);
        void Image(Picture picture, float x, float y, float w, float h);
        void Save();
        void Restore();
        void Clip(float x, float y, float w, float h);
        void Translate(float x, float y);
        void Scale(float sx, float sy);
    }

    internal sealed class PdfCanvas : ICanvas
    {
        private readonly XGraphics _g;
        private readonly Stack<XGraphicsState> _states = new Stack<XGraphicsState>();

        public PdfCanvas(XGraphics g)
        {
            _g = g;
        }

        private static XColor X(Color c) => XColor.FromArgb(c.Alpha, c.Red, c.Green, c.Blue);

        public void Fill(float x, float y, float w, float h, Color color, float radius)
        {
            if (color.Alpha == 0) return;
            var brush = new XSolidBrush(X(color));
            if (radius > 0) _g.DrawRoundedRectangle(brush, x, y, w, h, radius * 2, radius * 2);
            else _g.DrawRectangle(brush, x, y, w, h);
        }

        public void Stroke(float x, float y, float w, float h, Color color, float thickness)
        {
            if (thickness > 0) _g.DrawRectangle(new XPen(X(color), thickness), x, y, w, h);
        }

        public void Line(float x1, float y1, float x2, float y2, Color color, float thickness)
        {
            if (thickness > 0) _g.DrawLine(new XPen(X(color), thickness), x1, y1, x2, y2);
        }

        public void Ellipse(float x, float y, float w, float h, Color? fill, Color? stroke, float thickness)
        {
            XPen pen = stroke.HasValue && thickness > 0 ? new XPen(X(stroke.Value), thickness) : null;
            XBrush brush = fill.HasValue ? new XSolidBrush(X(fill.Value)) : null;
            if (pen != null && brush != null) _g.DrawEllipse(pen, brush, x, y, w, h);
            else if (pen != null) _g.DrawEllipse(pen, x, y, w, h);
            else if (brush != null) _g.DrawEllipse(brush, x, y, w, h);
        }

        public void Text(string text, FontSpec font, float x, float y)
        {
            if (string.IsNullOrEmpty(text)) return;
            _g.DrawString(text, font.XFont, new XSolidBrush(X(font.Color)), x, y, XStringFormats.TopLeft);
        }

        public void Image(Picture picture, float x, float y, float w, float h)
        {
            if (picture.IsValid && w > 0 && h > 0) _g.DrawImage(picture.XImage, x, y, w, h);
        }

        public void Save() => _states.Push(_g.Save());

        public void Restore() => _g.Restore(_states.Pop());

        public void Clip(float x, float y, float w, float h) => _g.IntersectClip(new XRect(x, y, Math.Max(0, w), Math.Max(0, h)));

        public void Translate(float x, float y) => _g.TranslateTransform(x, y);

        public void Scale(float sx, float sy) => _g.ScaleTransform(sx, sy);
    }

    internal sealed class GdiCanvas : ICanvas
    {
        private readonly System.Drawing.Graphics _g;
        private readonly Stack<System.Drawing.Drawing2D.GraphicsState> _states = new Stack<System.Drawing.Drawing2D.GraphicsState>();

        public GdiCanvas(System.Drawing.Graphics g)
        {
            _g = g;
        }

        private static System.Drawing.Color G(Color c) => System.Drawing.Color.FromArgb(c.Alpha, c.Red, c.Green, c.Blue);

        public void Fill(float x, float y, float w, float h, Color color, float radius)
        {
            if (color.Alpha == 0) return;
            using (var brush = new System.Drawing.SolidBrush(G(color)))
            {
                if (radius <= 0)
                {
                    _g.FillRectangle(brush, x, y, w, h);
                    return;
                }
                float r = Math.Min(radius, Math.Min(w, h) / 2f);
                using (var path = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    if (r <= 0)
                    {
                        _g.FillRectangle(brush, x, y, w, h);
                        return;
                    }
                    path.AddArc(x, y, r * 2, r * 2, 180, 90);
                    path.AddArc(x + w - r * 2, y, r * 2, r * 2, 270, 90);
                    path.AddArc(x + w - r * 2, y + h - r * 2, r * 2, r * 2, 0, 90);
                    path.AddArc(x, y + h - r * 2, r * 2, r * 2, 90, 90);
                    path.CloseFigure();
                    _g.FillPath(brush, path);
                }
            }
        }

        public void Stroke(float x, float y, float w, float h, Color color, float thickness)
        {
            if (thickness <= 0) return;
            using (var pen = new System.Drawing.Pen(G(color), thickness))
                _g.DrawRectangle(pen, x, y, w, h);
        }

        public void Line(float x1, float y1, float x2, float y2, Color color, float thickness)
        {
            if (thickness <= 0) return;
            using (var pen = new System.Drawing.Pen(G(color), thickness))
                _g.DrawLine(pen, x1, y1, x2, y2);
        }

        public void Ellipse(float x, float y, float w, float h, Color? fill, Color? stroke, float thickness)
        {
            if (fill.HasValue)
                using (var brush = new System.Drawing.SolidBrush(G(fill.Value)))
                    _g.FillEllipse(brush, x, y, w, h);
            if (stroke.HasValue && thickness > 0)
                using (var pen = new System.Drawing.Pen(G(stroke.Value), thickness))
                    _g.DrawEllipse(pen, x, y, w, h);
        }

        public void Text(string text, FontSpec font, float x, float y)
        {
            if (string.IsNullOrEmpty(text)) return;
            var style = (font.Bold ? System.Drawing.FontStyle.Bold : 0) | (font.Italic ? System.Drawing.FontStyle.Italic : 0);
            using (var gdiFont = new System.Drawing.Font(font.Family, font.Size, style, System.Drawing.GraphicsUnit.Pixel))
            using (var brush = new System.Drawing.SolidBrush(G(font.Color)))
                _g.DrawString(text, gdiFont, brush, x, y, System.Drawing.StringFormat.GenericTypographic);
        }

        public void Image(Picture picture, float x, float y, float w, float h)
        {
            if (picture.IsValid && w > 0 && h > 0) _g.DrawImage(picture.GdiImage, x, y, w, h);
        }

        public void Save() => _states.Push(_g.Save());

        public void Restore() => _g.Restore(_states.Pop());

        public void Clip(float x, float y, float w, float h) => _g.IntersectClip(new System.Drawing.RectangleF(x, y, Math.Max(0, w), Math.Max(0, h)));

        public void Translate(float x, float y) => _g.TranslateTransform(x, y);

        public void Scale(float sx, float sy) => _g.ScaleTransform(sx, sy);
    }
}
