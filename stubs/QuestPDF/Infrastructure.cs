// A small working replacement of the QuestPDF package (not served by any registry): the types of
// QuestPDF.Infrastructure, QuestPDF.Helpers and QuestPDF.Settings that this program's reports use.
// Pages are laid out top-down by Layout.cs and drawn through PDFsharp (Drawing.cs).
using System;
using System.Globalization;

namespace QuestPDF
{
    /// <summary>Process-wide settings; a document is only generated once a licence type is set.</summary>
    public static class Settings
    {
        public static QuestPDF.Infrastructure.LicenseType? License { get; set; }
    }
}

namespace QuestPDF.Infrastructure
{
    public enum LicenseType
    {
        Community,
        Professional,
        Enterprise
    }

    public enum Unit
    {
        Point,
        Meter,
        Centimetre,
        Millimetre,
        Feet,
        Inch,
        Mil
    }

    internal static class Units
    {
        public static float ToPoints(this float value, Unit unit)
        {
            switch (unit)
            {
                case Unit.Meter: return value * 2834.6457f;
                case Unit.Centimetre: return value * 28.346457f;
                case Unit.Millimetre: return value * 2.8346457f;
                case Unit.Feet: return value * 864f;
                case Unit.Inch: return value * 72f;
                case Unit.Mil: return value * 0.072f;
                default: return value;
            }
        }
    }

    /// <summary>An ARGB colour; written as "#RRGGBB" or "#AARRGGBB" text.</summary>
    public readonly struct Color
    {
        public Color(uint hex)
        {
            Hex = hex;
        }

        public uint Hex { get; }

        public byte Alpha => (byte)(Hex >> 24);

        public byte Red => (byte)(Hex >> 16);

        public byte Green => (byte)(Hex >> 8);

        public byte Blue => (byte)Hex;

        public static Color FromHex(string hex)
        {
            string text = (hex ?? string.Empty).Trim().TrimStart('#');
            if (text.Length == 3 || text.Length == 4)
            {
                var doubled = new System.Text.StringBuilder();
                foreach (char c in text) doubled.Append(c).Append(c);
                text = doubled.ToString();
            }
            if (text.Length == 6) text = "FF" + text;
            if (text.Length != 8 || !uint.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
                throw new ArgumentException("The colour \"" + hex + "\" is not #RRGGBB or #AARRGGBB.", nameof(hex));
            return new Color(value);
        }

        public static Color FromRGB(byte red, byte green, byte blue) => new Color(0xFF000000u | ((uint)red << 16) | ((uint)green << 8) | blue);

        public static implicit operator Color(string hex) => FromHex(hex);

        public static implicit operator string(Color color) => color.ToString();

        public override string ToString() => Alpha == 0xFF
            ? "#" + (Hex & 0xFFFFFF).ToString("X6", CultureInfo.InvariantCulture)
            : "#" + Hex.ToString("X8", CultureInfo.InvariantCulture);
    }

    /// <summary>Text settings; unset values come from the enclosing default style.</summary>
    public sealed class TextStyle
    {
        internal float? Size;
        internal string[] Families;
        internal Color? Color;
        internal bool? IsBold;
        internal bool? IsItalic;
        internal float? Height;

        public static TextStyle Default { get; } = new TextStyle();

        internal TextStyle With(Action<TextStyle> change)
        {
            var copy = (TextStyle)MemberwiseClone();
            change(copy);
            return copy;
        }

        /// <summary>This style over a parent: the values set here win.</summary>
        internal TextStyle Over(TextStyle parent)
        {
            if (parent == null) return this;
            return new TextStyle
            {
                Size = Size ?? parent.Size,
                Families = Families ?? parent.Families,
                Color = Color ?? parent.Color,
                IsBold = IsBold ?? parent.IsBold,
                IsItalic = IsItalic ?? parent.IsItalic,
                Height = Height ?? parent.Height
            };
        }

        public TextStyle FontSize(float value) => With(s => s.Size = value);

        public TextStyle FontFamily(params string[] values) => With(s => s.Families = values);

        public TextStyle FontColor(Color value) => With(s => s.Color = value);

        public TextStyle Bold() => With(s => s.IsBold = true);

        /// <summary>
        /// As in the fluent span calls, SemiBold here sets the plain bold flag, so it looks the
        /// same as Bold. In QuestPDF, SemiBold is a weight of its own, between normal and bold.
        /// </summary>
        public TextStyle SemiBold() => With(s => s.IsBold = true);

        public TextStyle NormalWeight() => With(s => s.IsBold = false);

        public TextStyle Italic(bool value = true) => With(s => s.IsItalic = value);

        public TextStyle LineHeight(float? value) => With(s => s.Height = value);
    }

    /// <summary>Settings for a whole document.</summary>
    public sealed class DocumentSettings
    {
        public int ImageRasterDpi { get; set; } = 288;

        public int ImageCompressionQuality { get; set; } = 90;

        public bool CompressDocument { get; set; } = true;
    }

    /// <summary>Settings for drawing a document's pages as pictures.</summary>
    public sealed class ImageGenerationSettings
    {
        public int RasterDpi { get; set; } = 288;
    }

    /// <summary>A place that takes one element.</summary>
    public interface IContainer
    {
    }

    /// <summary>A table cell's place.</summary>
    public interface ITableCellContainer : IContainer
    {
    }

    /// <summary>A document under construction, to which pages are added.</summary>
    public interface IDocumentContainer
    {
        void Page(Action<QuestPDF.Fluent.PageDescriptor> handler);
    }

    /// <summary>A document that can be generated.</summary>
    public interface IDocument
    {
    }
}

namespace QuestPDF.Helpers
{
    using QuestPDF.Infrastructure;

    public sealed class PageSize
    {
        public PageSize(float width, float height, Unit unit = Unit.Point)
        {
            Width = width.ToPoints(unit);
            Height = height.ToPoints(unit);
        }

        public float Width { get; }

        public float Height { get; }

        public PageSize Landscape() => new PageSize(Math.Max(Width, Height), Math.Min(Width, Height));

        public PageSize Portrait() => new PageSize(Math.Min(Width, Height), Math.Max(Width, Height));
    }

    public static class PageSizes
    {
        public static PageSize Letter => new PageSize(8.5f, 11f, Unit.Inch);

        public static PageSize Legal => new PageSize(8.5f, 14f, Unit.Inch);

        public static PageSize A4 => new PageSize(210f, 297f, Unit.Millimetre);
    }

    public static class Colors
    {
        public static readonly Color White = new Color(0xFFFFFFFF);
        public static readonly Color Black = new Color(0xFF000000);
        public static readonly Color Transparent = new Color(0x00000000);

        public static class Grey
        {
            public static readonly Color Lighten3 = new Color(0xFFEEEEEE);
            public static readonly Color Lighten2 = new Color(0xFFE0E0E0);
            public static readonly Color Lighten1 = new Color(0xFFBDBDBD);
            public static readonly Color Medium = new Color(0xFF9E9E9E);
            public static readonly Color Darken1 = new Color(0xFF757575);
            public static readonly Color Darken2 = new Color(0xFF616161);
        }
    }
}
