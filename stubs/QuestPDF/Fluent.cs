// Part of the small working replacement of QuestPDF: the fluent calls (QuestPDF.Fluent) that this
// program's reports make, building the element tree of Layout.cs, and the document generation
// (pages laid out and drawn through PDFsharp, or drawn on bitmaps for page pictures).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using QuestPDF.Drawing;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Color = QuestPDF.Infrastructure.Color;
using QuestPDF.Layout;

namespace QuestPDF.Fluent
{
    public sealed class PageDescriptor
    {
        internal float PageWidth = PageSizes.A4.Width;
        internal float PageHeight = PageSizes.A4.Height;
        internal float MarginLeftValue, MarginTopValue, MarginRightValue, MarginBottomValue;
        internal Color PageColorValue = Colors.White;
        internal TextStyle Style = TextStyle.Default;
        internal readonly Slot HeaderSlot = new Slot();
        internal readonly Slot ContentSlot = new Slot();
        internal readonly Slot FooterSlot = new Slot();
        internal readonly Slot BackgroundSlot = new Slot();
        internal readonly Slot ForegroundSlot = new Slot();

        public void Size(PageSize pageSize)
        {
            PageWidth = pageSize.Width;
            PageHeight = pageSize.Height;
        }

        public void Size(float width, float height, Unit unit = Unit.Point)
        {
            PageWidth = width.ToPoints(unit);
            PageHeight = height.ToPoints(unit);
        }

        public void Margin(float value, Unit unit = Unit.Point)
        {
            MarginHorizontal(value, unit);
            MarginVertical(value, unit);
        }

        public void MarginHorizontal(float value, Unit unit = Unit.Point)
        {
            MarginLeft(value, unit);
            MarginRight(value, unit);
        }

        public void MarginVertical(float value, Unit unit = Unit.Point)
        {
            MarginTop(value, unit);
            MarginBottom(value, unit);
        }

        public void MarginLeft(float value, Unit unit = Unit.Point) => MarginLeftValue = value.ToPoints(unit);

        public void MarginRight(float value, Unit unit = Unit.Point) => MarginRightValue = value.ToPoints(unit);

        public void MarginTop(float value, Unit unit = Unit.Point) => MarginTopValue = value.ToPoints(unit);

        public void MarginBottom(float value, Unit unit = Unit.Point) => MarginBottomValue = value.ToPoints(unit);

        public void PageColor(Color color) => PageColorValue = color;

        public void DefaultTextStyle(TextStyle style) => Style = style ?? TextStyle.Default;

        public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => Style = handler(TextStyle.Default) ?? TextStyle.Default;

        public IContainer Header() => HeaderSlot;

        public IContainer Content() => ContentSlot;

        public IContainer Footer() => FooterSlot;

        public IContainer Background() => BackgroundSlot;

        public IContainer Foreground() => ForegroundSlot;
    }

    public sealed class ColumnDescriptor
    {
        internal readonly ColumnElement Element = new ColumnElement();

        public IContainer Item()
        {
            var slot = new Slot();
            Element.Items.Add(slot);
            return slot;
        }

        public void Spacing(float value, Unit unit = Unit.Point) => Element.Spacing = value.ToPoints(unit);
    }

    public sealed class RowDescriptor
    {
        internal readonly RowElement Element = new RowElement();

        private IContainer Add(RowElement.Item item)
        {
            Element.Items.Add(item);
            return item.Slot;
        }

        public IContainer RelativeItem(float size = 1) => Add(new RowElement.Item { Relative = size });

        public IContainer ConstantItem(float size, Unit unit = Unit.Point) => Add(new RowElement.Item { Constant = size.ToPoints(unit) });

        public IContainer AutoItem() => Add(new RowElement.Item { Auto = true });

        public void Spacing(float value, Unit unit = Unit.Point) => Element.Spacing = value.ToPoints(unit);
    }

    public sealed class TableColumnsDefinitionDescriptor
    {
        internal readonly List<TableElement.ColumnDef> Columns = new List<TableElement.ColumnDef>();

        public void ConstantColumn(float width, Unit unit = Unit.Point) => Columns.Add(new TableElement.ColumnDef { Constant = width.ToPoints(unit) });

        public void RelativeColumn(float width = 1) => Columns.Add(new TableElement.ColumnDef { Relative = width });
    }

    public sealed class TableCellDescriptor
    {
        internal readonly List<Slot> Cells;

        internal TableCellDescriptor(List<Slot> cells)
        {
            Cells = cells;
        }

        public ITableCellContainer Cell()
        {
            var slot = new Slot();
            Cells.Add(slot);
            return slot;
        }
    }

    public sealed class TableDescriptor
    {
        internal readonly TableElement Element = new TableElement();

        public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler)
        {
            var columns = new TableColumnsDefinitionDescriptor();
            handler(columns);
            Element.Columns = columns.Columns;
        }

        public void Header(Action<TableCellDescriptor> handler) => handler(new TableCellDescriptor(Element.HeaderCells));

        public ITableCellContainer Cell() => new TableCellDescriptor(Element.BodyCells).Cell();
    }

    /// <summary>Style calls on one piece of text.</summary>
    public class TextSpanDescriptor
    {
        internal readonly TextElement.Run Run;

        internal TextSpanDescriptor(TextElement.Run run)
        {
            Run = run;
        }
    }

    public sealed class TextPageNumberDescriptor : TextSpanDescriptor
    {
        internal TextPageNumberDescriptor(TextElement.Run run) : base(run)
        {
        }
    }

    /// <summary>A text block of one span: style calls plus alignment and line clamping.</summary>
    public sealed class TextBlockDescriptor : TextSpanDescriptor
    {
        internal readonly TextElement Element;

        internal TextBlockDescriptor(TextElement element, TextElement.Run run) : base(run)
        {
            Element = element;
        }

        public TextBlockDescriptor AlignLeft()
        {
            Element.Align = 0;
            return this;
        }

        public TextBlockDescriptor AlignCenter()
        {
            Element.Align = 1;
            return this;
        }

        public TextBlockDescriptor AlignRight()
        {
            Element.Align = 2;
            return this;
        }

        public TextBlockDescriptor ClampLines(int maxLines, string ellipsis = "…")
        {
            Element.MaxLines = maxLines;
            Element.Ellipsis = ellipsis ?? string.Empty;
            return this;
        }
    }

    public static class TextSpanDescriptorExtensions
    {
        private static T Set<T>(T descriptor, Action<TextStyle> change) where T : TextSpanDescriptor
        {
            descriptor.Run.Style = descriptor.Run.Style.With(change);
            return descriptor;
        }

        public static T FontSize<T>(this T descriptor, float value) where T : TextSpanDescriptor => Set(descriptor, s => s.Size = value);

        public static T FontFamily<T>(this T descriptor, params string[] values) where T : TextSpanDescriptor => Set(descriptor, s => s.Families = values);

        public static T FontColor<T>(this T descriptor, Color value) where T : TextSpanDescriptor => Set(descriptor, s => s.Color = value);

        public static T Bold<T>(this T descriptor) where T : TextSpanDescriptor => Set(descriptor, s => s.IsBold = true);

        /// <summary>
        /// In this stub SemiBold sets the same bold flag as Bold, so semibold text is drawn fully
        /// bold, whereas QuestPDF gives it its own, lighter SemiBold weight.
        /// </summary>
        public static T SemiBold<T>(this T descriptor) where T : TextSpanDescriptor => Set(descriptor, s => s.IsBold = true);

        public static T NormalWeight<T>(this T descriptor) where T : TextSpanDescriptor => Set(descriptor, s => s.IsBold = false);

        public static T Italic<T>(this T descriptor, bool value = true) where T : TextSpanDescriptor => Set(descriptor, s => s.IsItalic = value);

        public static T LineHeight<T>(this T descriptor, float? value) where T : TextSpanDescriptor => Set(descriptor, s => s.Height = value);
    }

    /// <summary>A text block made of spans and page numbers.</summary>
    public sealed class TextDescriptor
    {
        internal readonly TextElement Element = new TextElement();

        private TextElement.Run Add(string text, TextElement.Kind kind)
        {
            var run = new TextElement.Run { Text = text ?? string.Empty, Kind = kind };
            Element.Runs.Add(run);
            return run;
        }

        public TextSpanDescriptor Span(string text) => new TextSpanDescriptor(Add(text, TextElement.Kind.Plain));

        public TextSpanDescriptor Line(string text) => new TextSpanDescriptor(Add((text ?? string.Empty) + "\n", TextElement.Kind.Plain));

        public TextSpanDescriptor EmptyLine() => Line(string.Empty);

        public TextPageNumberDescriptor CurrentPageNumber() => new TextPageNumberDescriptor(Add(string.Empty, TextElement.Kind.PageNumber));

        public TextPageNumberDescriptor TotalPages() => new TextPageNumberDescriptor(Add(string.Empty, TextElement.Kind.TotalPages));

        public void DefaultTextStyle(TextStyle style) => Element.DefaultStyle = style ?? new TextStyle();

        public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => Element.DefaultStyle = handler(new TextStyle()) ?? new TextStyle();

        public void AlignLeft() => Element.Align = 0;

        public void AlignCenter() => Element.Align = 1;

        public void AlignRight() => Element.Align = 2;

        public void ClampLines(int maxLines, string ellipsis = "…")
        {
            Element.MaxLines = maxLines;
            Element.Ellipsis = ellipsis ?? string.Empty;
        }
    }

    public sealed class ImageDescriptor
    {
        internal readonly ImageElement Element;

        internal ImageDescriptor(ImageElement element)
        {
            Element = element;
        }

        public ImageDescriptor FitWidth()
        {
            Element.Scaling = 0;
            return this;
        }

        public ImageDescriptor FitArea()
        {
            Element.Scaling = 1;
            return this;
        }

        public ImageDescriptor FitHeight()
        {
            Element.Scaling = 2;
            return this;
        }

        public ImageDescriptor FitUnproportionally()
        {
            Element.Scaling = 3;
            return this;
        }

        /// <summary>Kept for the callers; pictures are embedded as they are.</summary>
        public ImageDescriptor WithRasterDpi(int dpi) => this;
    }

    public sealed class LineDescriptor
    {
        internal readonly LineElement Element;

        internal LineDescriptor(LineElement element)
        {
            Element = element;
        }

        public LineDescriptor LineColor(Color color)
        {
            Element.Color = color;
            return this;
        }
    }

    public static class ContainerExtensions
    {
        private static Slot S(IContainer container) => (Slot)container;

        private static IContainer Wrap(IContainer container, Wrapper wrapper) => S(container).Put(wrapper).Inner;

        // Padding
        public static IContainer Padding(this IContainer container, float value, Unit unit = Unit.Point)
        {
            float v = value.ToPoints(unit);
            return Wrap(container, new PaddingElement { Left = v, Top = v, Right = v, Bottom = v });
        }

        public static IContainer PaddingHorizontal(this IContainer container, float value, Unit unit = Unit.Point)
        {
            float v = value.ToPoints(unit);
            return Wrap(container, new PaddingElement { Left = v, Right = v });
        }

        public static IContainer PaddingVertical(this IContainer container, float value, Unit unit = Unit.Point)
        {
            float v = value.ToPoints(unit);
            return Wrap(container, new PaddingElement { Top = v, Bottom = v });
        }

        public static IContainer PaddingTop(this IContainer container, float value, Unit unit = Unit.Point) =>
            Wrap(container, new PaddingElement { Top = value.ToPoints(unit) });

        public static IContainer PaddingBottom(this IContainer container, float value, Unit unit = Unit.Point) =>
            Wrap(container, new PaddingElement { Bottom = value.ToPoints(unit) });

        public static IContainer PaddingLeft(this IContainer container, float value, Unit unit = Unit.Point) =>
            Wrap(container, new PaddingElement { Left = value.ToPoints(unit) });

        public static IContainer PaddingRight(this IContainer container, float value, Unit unit = Unit.Point) =>
            Wrap(container, new PaddingElement { Right = value.ToPoints(unit) });

        // Size
        public static IContainer Width(this IContainer container, float value, Unit unit = Unit.Point) =>
            Wrap(container, new SizeElement { FixedWidth = value.ToPoints(unit) });

        public static IContainer Height(this IContainer container, float value, Unit unit = Unit.Point) =>
            Wrap(container, new SizeElement { FixedHeight = value.ToPoints(unit) });

        public static IContainer MinWidth(this IContainer container, float value, Unit unit = Unit.Point) =>
            Wrap(container, new SizeElement { MinWidth = value.ToPoints(unit) });

        public static IContainer MaxWidth(this IContainer container, float value, Unit unit = Unit.Point) =>
            Wrap(container, new SizeElement { MaxWidth = value.ToPoints(unit) });

        public static IContainer MinHeight(this IContainer container, float value, Unit unit = Unit.Point) =>
            Wrap(container, new SizeElement { MinHeight = value.ToPoints(unit) });

        public static IContainer MaxHeight(this IContainer container, float value, Unit unit = Unit.Point) =>
            Wrap(container, new SizeElement { MaxHeight = value.ToPoints(unit) });

        // Alignment
        public static IContainer AlignLeft(this IContainer container) => Wrap(container, new AlignElement { Horizontal = 0 });

        public static IContainer AlignCenter(this IContainer container) => Wrap(container, new AlignElement { Horizontal = 1 });

        public static IContainer AlignRight(this IContainer container) => Wrap(container, new AlignElement { Horizontal = 2 });

        public static IContainer AlignTop(this IContainer container) => Wrap(container, new AlignElement { Vertical = 0 });

        public static IContainer AlignMiddle(this IContainer container) => Wrap(container, new AlignElement { Vertical = 1 });

        public static IContainer AlignBottom(this IContainer container) => Wrap(container, new AlignElement { Vertical = 2 });

        // Decoration
        public static IContainer Background(this IContainer container, Color color) => Wrap(container, new BackgroundElement { Color = color });

        /// <summary>Rounds the corners of the background this container is in.</summary>
        public static IContainer CornerRadius(this IContainer container, float value, Unit unit = Unit.Point)
        {
            for (Wrapper owner = S(container).Owner; owner != null; owner = null)
                if (owner is BackgroundElement background) background.Radius = value.ToPoints(unit);
            return container;
        }

        public static IContainer Border(this IContainer container, float value, Unit unit = Unit.Point) =>
            Wrap(container, new BorderElement { Thickness = value.ToPoints(unit) });

        /// <summary>Sets the colour of the border this container is in.</summary>
        public static IContainer BorderColor(this IContainer container, Color color)
        {
            if (S(container).Owner is BorderElement border) border.Color = color;
            return container;
        }

        // Space and paging
        public static IContainer Extend(this IContainer container) => Wrap(container, new ExtendElement { Vertical = true, Horizontal = true });

        public static IContainer ExtendVertical(this IContainer container) => Wrap(container, new ExtendElement { Vertical = true });

        public static IContainer ExtendHorizontal(this IContainer container) => Wrap(container, new ExtendElement { Horizontal = true });

        public static IContainer ShowEntire(this IContainer container) => Wrap(container, new WholeElement());

        public static IContainer EnsureSpace(this IContainer container, float minHeight = 150) =>
            Wrap(container, new EnsureSpaceElement { MinHeight = minHeight });

        public static IContainer ScaleToFit(this IContainer container) => Wrap(container, new ScaleToFitElement());

        public static void PageBreak(this IContainer container) => S(container).Put(new PageBreakElement());

        public static ITableCellContainer ColumnSpan(this ITableCellContainer container, int columns)
        {
            S(container).ColumnSpan = Math.Max(1, columns);
            return container;
        }

        // Content
        public static void Element(this IContainer container, Action<IContainer> handler) => handler(container);

        public static void Column(this IContainer container, Action<ColumnDescriptor> handler)
        {
            var column = new ColumnDescriptor();
            handler(column);
            S(container).Put(column.Element);
        }

        public static void Row(this IContainer container, Action<RowDescriptor> handler)
        {
            var row = new RowDescriptor();
            handler(row);
            S(container).Put(row.Element);
        }

        public static void Table(this IContainer container, Action<TableDescriptor> handler)
        {
            var table = new TableDescriptor();
            handler(table);
            S(container).Put(table.Element);
        }

        public static TextBlockDescriptor Text(this IContainer container, string text)
        {
            var element = new TextElement();
            var run = new TextElement.Run { Text = text ?? string.Empty };
            element.Runs.Add(run);
            S(container).Put(element);
            return new TextBlockDescriptor(element, run);
        }

        public static void Text(this IContainer container, Action<TextDescriptor> content)
        {
            var text = new TextDescriptor();
            content(text);
            S(container).Put(text.Element);
        }

        public static ImageDescriptor Image(this IContainer container, byte[] imageData) =>
            new ImageDescriptor(S(container).Put(new ImageElement { Picture = new Picture(imageData) }));

        public static ImageDescriptor Image(this IContainer container, string filePath) =>
            container.Image(File.ReadAllBytes(filePath));

        public static ImageDescriptor Image(this IContainer container, Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return container.Image(copy.ToArray());
            }
        }

        public static void Svg(this IContainer container, string svg) => S(container).Put(new SvgElement(svg));

        public static LineDescriptor LineHorizontal(this IContainer container, float thickness, Unit unit = Unit.Point) =>
            new LineDescriptor(S(container).Put(new LineElement { Thickness = thickness.ToPoints(unit) }));

        public static LineDescriptor LineVertical(this IContainer container, float thickness, Unit unit = Unit.Point) =>
            new LineDescriptor(S(container).Put(new LineElement { Thickness = thickness.ToPoints(unit), Vertical = true }));
    }

    /// <summary>A document: its pages are laid out when it is generated.</summary>
    public sealed class Document : IDocument, IDocumentContainer
    {
        private readonly List<Action<PageDescriptor>> _pages = new List<Action<PageDescriptor>>();
        /// <summary>
        /// WithSettings stores these settings, but nothing in this stub reads them. ImageRasterDpi,
        /// ImageCompressionQuality and CompressDocument therefore change no output here, whereas
        /// QuestPDF applies them when it writes the document.
        /// </summary>
        internal DocumentSettings Settings = new DocumentSettings();

        private Document()
        {
        }

        public static Document Create(Action<IDocumentContainer> handler)
        {
            var document = new Document();
            handler(document);
            return document;
        }

        void IDocumentContainer.Page(Action<PageDescriptor> handler) => _pages.Add(handler);

        public Document WithSettings(DocumentSettings settings)
        {
            Settings = settings ?? new DocumentSettings();
            return this;
        }

        private sealed class Sheet
        {
            public PageDescriptor Page;
            public Element Content;
            public float HeaderHeight, FooterHeight, ContentHeight;
        }

        private List<Sheet> Layout()
        {
            if (QuestPDF.Settings.License == null)
                throw new InvalidOperationException("QuestPDF.Settings.License must be set before a document is generated.");
            var sheets = new List<Sheet>();
            foreach (Action<PageDescriptor> compose in _pages)
            {
                var page = new PageDescriptor();
                compose(page);
                var c = new Ctx { Style = page.Style };
                float width = Math.Max(0f, page.PageWidth - page.MarginLeftValue - page.MarginRightValue);
                float header = page.HeaderSlot.Height(c, width);
                float footer = page.FooterSlot.Height(c, width);
                float height = Math.Max(1f, page.PageHeight - page.MarginTopValue - page.MarginBottomValue - header - footer);
                Element rest = page.ContentSlot;
                while (rest != null && sheets.Count < 100000)
                {
                    Parts parts = rest.Split(c, width, height, true);
                    sheets.Add(new Sheet { Page = page, Content = parts.First ?? rest, HeaderHeight = header, FooterHeight = footer, ContentHeight = height });
                    rest = parts.First == null ? null : parts.Rest;
                }
            }
            return sheets;
        }

        private static void DrawSheet(Sheet sheet, ICanvas canvas, int number, int total)
        {
            PageDescriptor page = sheet.Page;
            var c = new Ctx { Style = page.Style, Canvas = canvas, PageNumber = number, TotalPages = total };
            float width = Math.Max(0f, page.PageWidth - page.MarginLeftValue - page.MarginRightValue);
            canvas.Fill(0, 0, page.PageWidth, page.PageHeight, page.PageColorValue, 0f);
            page.BackgroundSlot.Draw(c, 0, 0, page.PageWidth, page.PageHeight);
            page.HeaderSlot.Draw(c, page.MarginLeftValue, page.MarginTopValue, width, sheet.HeaderHeight);
            canvas.Save();
            canvas.Clip(page.MarginLeftValue, page.MarginTopValue + sheet.HeaderHeight, width, sheet.ContentHeight);
            sheet.Content.Draw(c, page.MarginLeftValue, page.MarginTopValue + sheet.HeaderHeight, width, sheet.ContentHeight);
            canvas.Restore();
            page.FooterSlot.Draw(c, page.MarginLeftValue, page.PageHeight - page.MarginBottomValue - sheet.FooterHeight, width, sheet.FooterHeight);
            page.ForegroundSlot.Draw(c, 0, 0, page.PageWidth, page.PageHeight);
        }

        internal void WritePdf(Stream stream)
        {
            FontCatalog.Install();
            List<Sheet> sheets = Layout();
            using (var pdf = new PdfDocument())
            {
                // This stub always writes the PDF uncompressed, whatever Settings.CompressDocument
                // holds. QuestPDF compresses the document when that setting is true, which is its
                // default.
                pdf.Options.CompressContentStreams = false;
                pdf.Options.NoCompression = true;
                for (int i = 0; i < sheets.Count; i++)
                {
                    PdfPage pdfPage = pdf.AddPage();
                    pdfPage.Width = XUnit.FromPoint(sheets[i].Page.PageWidth);
                    pdfPage.Height = XUnit.FromPoint(sheets[i].Page.PageHeight);
                    using (XGraphics g = XGraphics.FromPdfPage(pdfPage))
                        DrawSheet(sheets[i], new PdfCanvas(g), i + 1, sheets.Count);
                }
                pdf.Save(stream, false);
            }
        }

        internal IEnumerable<byte[]> WriteImages(ImageGenerationSettings settings)
        {
            FontCatalog.Install();
            List<Sheet> sheets = Layout();
            float scale = Math.Max(1, (settings ?? new ImageGenerationSettings()).RasterDpi) / 72f;
            var images = new List<byte[]>();
            for (int i = 0; i < sheets.Count; i++)
            {
                PageDescriptor page = sheets[i].Page;
                int w = Math.Max(1, (int)Math.Ceiling(page.PageWidth * scale));
                int h = Math.Max(1, (int)Math.Ceiling(page.PageHeight * scale));
                using (var bitmap = new System.Drawing.Bitmap(w, h))
                {
                    using (var g = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                        g.PageUnit = System.Drawing.GraphicsUnit.Pixel;
                        g.ScaleTransform(scale, scale);
                        DrawSheet(sheets[i], new GdiCanvas(g), i + 1, sheets.Count);
                    }
                    using (var png = new MemoryStream())
                    {
                        bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                        images.Add(png.ToArray());
                    }
                }
            }
            return images;
        }
    }

    public static class GenerateExtensions
    {
        /// <summary>
        /// Only objects made by Document.Create can be generated in this stub, and any other
        /// IDocument gives an ArgumentException. QuestPDF generates any class that implements
        /// IDocument through that class's own Compose method.
        /// </summary>
        private static Document D(IDocument document) =>
            document as Document ?? throw new ArgumentException("Only documents made by Document.Create can be generated.", nameof(document));

        public static byte[] GeneratePdf(this IDocument document)
        {
            using (var stream = new MemoryStream())
            {
                D(document).WritePdf(stream);
                return stream.ToArray();
            }
        }

        public static void GeneratePdf(this IDocument document, string filePath)
        {
            byte[] bytes = document.GeneratePdf();
            File.WriteAllBytes(filePath, bytes);
        }

        public static void GeneratePdf(this IDocument document, Stream stream) => D(document).WritePdf(stream);

        public static IEnumerable<byte[]> GenerateImages(this IDocument document, ImageGenerationSettings settings) => D(document).WriteImages(settings);

        public static IEnumerable<byte[]> GenerateImages(this IDocument document) => D(document).WriteImages(new ImageGenerationSettings());
    }
}
