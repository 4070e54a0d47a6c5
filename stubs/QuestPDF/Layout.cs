// Part of the small working replacement of QuestPDF: the layout engine. Elements are measured top-down;
// a page's content is split between pages (columns between items, tables between rows, text between
// lines); anything else that does not fit moves whole to the next page.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using QuestPDF.Drawing;
using QuestPDF.Infrastructure;
using Color = QuestPDF.Infrastructure.Color;

namespace QuestPDF.Layout
{
    internal sealed class Ctx
    {
        public TextStyle Style = TextStyle.Default;
        public int PageNumber;
        public int TotalPages;
        public ICanvas Canvas;
    }

    internal struct Parts
    {
        public Parts(Element first, Element rest)
        {
            First = first;
            Rest = rest;
        }

        public Element First;
        public Element Rest;
    }

    internal abstract class Element
    {
        public const float Tolerance = 0.01f;

        /// <summary>Natural width, at most maxWidth.</summary>
        public abstract float Width(Ctx c, float maxWidth);

        public abstract float Height(Ctx c, float width);

        public abstract void Draw(Ctx c, float x, float y, float w, float h);

        /// <summary>True when the element takes any spare height it is given in a column.</summary>
        public virtual bool Extends => false;

        /// <summary>What fits in the height, and what is left for the next page. An element on an
        /// empty page (fresh) is always placed.</summary>
        public virtual Parts Split(Ctx c, float width, float height, bool fresh)
        {
            // An element that is too tall even on an empty page is still placed here and overflows
            // its space, whereas QuestPDF stops with a layout exception for content that can never
            // fit on a page.
            if (fresh || Height(c, width) <= height + Tolerance) return new Parts(this, null);
            return new Parts(null, this);
        }
    }

    /// <summary>A place for one element: what IContainer stands for.</summary>
    internal class Slot : Element, ITableCellContainer
    {
        public Element Child;
        public Wrapper Owner;
        public int ColumnSpan = 1;

        public override float Width(Ctx c, float maxWidth) => Child?.Width(c, maxWidth) ?? 0f;

        public override float Height(Ctx c, float width) => Child?.Height(c, width) ?? 0f;

        public override void Draw(Ctx c, float x, float y, float w, float h) => Child?.Draw(c, x, y, w, h);

        public override bool Extends => Child?.Extends ?? false;

        public override Parts Split(Ctx c, float width, float height, bool fresh)
        {
            if (Child == null) return new Parts(this, null);
            return Child.Split(c, width, height, fresh);
        }

        public T Put<T>(T element) where T : Element
        {
            Child = element;
            return element;
        }
    }

    /// <summary>An element around one inner place.</summary>
    internal abstract class Wrapper : Element
    {
        public Slot Inner;

        protected Wrapper()
        {
            Inner = new Slot { Owner = this };
        }

        public Wrapper With(Element part)
        {
            var copy = (Wrapper)MemberwiseClone();
            copy.Inner = new Slot { Owner = copy, Child = part };
            return copy;
        }

        public override float Width(Ctx c, float maxWidth) => Inner.Width(c, maxWidth);

        public override float Height(Ctx c, float width) => Inner.Height(c, width);

        public override void Draw(Ctx c, float x, float y, float w, float h) => Inner.Draw(c, x, y, w, h);

        public override bool Extends => Inner.Extends;

        public override Parts Split(Ctx c, float width, float height, bool fresh) => Wrap(Inner.Split(c, width, height, fresh));

        /// <summary>This wrapper around each part of its content.</summary>
        protected Parts Wrap(Parts parts)
        {
            if (parts.Rest == null && parts.First == Inner.Child) return new Parts(this, null);
            return new Parts(parts.First == null ? null : With(parts.First), parts.Rest == null ? null : With(parts.Rest));
        }

        /// <summary>Placed whole or not at all.</summary>
        protected Parts SplitWhole(Ctx c, float width, float height, bool fresh)
        {
            if (fresh || Height(c, width) <= height + Tolerance) return new Parts(this, null);
            return new Parts(null, this);
        }
    }

    internal sealed class PaddingElement : Wrapper
    {
        public float Left, Top, Right, Bottom;

        public override float Width(Ctx c, float maxWidth) => Inner.Width(c, Math.Max(0, maxWidth - Left - Right)) + Left + Right;

        public override float Height(Ctx c, float width) => Inner.Height(c, Math.Max(0, width - Left - Right)) + Top + Bottom;

        public override void Draw(Ctx c, float x, float y, float w, float h) =>
            Inner.Draw(c, x + Left, y + Top, Math.Max(0, w - Left - Right), Math.Max(0, h - Top - Bottom));

        public override Parts Split(Ctx c, float width, float height, bool fresh) =>
            Wrap(Inner.Split(c, Math.Max(0, width - Left - Right), Math.Max(0, height - Top - Bottom), fresh));
    }

    /// <summary>Width, Height, MinHeight, MaxHeight and the like.</summary>
    internal sealed class SizeElement : Wrapper
    {
        public float? FixedWidth, FixedHeight, MinWidth, MaxWidth, MinHeight, MaxHeight;

        private float InnerWidth(float width)
        {
            float w = FixedWidth ?? width;
            if (MaxWidth.HasValue) w = Math.Min(w, MaxWidth.Value);
            return w;
        }

        public override float Width(Ctx c, float maxWidth)
        {
            if (FixedWidth.HasValue) return FixedWidth.Value;
            float w = Inner.Width(c, InnerWidth(maxWidth));
            if (MinWidth.HasValue) w = Math.Max(w, Math.Min(MinWidth.Value, maxWidth));
            return w;
        }

        public override float Height(Ctx c, float width)
        {
            if (FixedHeight.HasValue) return FixedHeight.Value;
            float h = Inner.Height(c, InnerWidth(width));
            if (MaxHeight.HasValue) h = Math.Min(h, MaxHeight.Value);
            if (MinHeight.HasValue) h = Math.Max(h, MinHeight.Value);
            return h;
        }

        public override void Draw(Ctx c, float x, float y, float w, float h)
        {
            float ih = FixedHeight ?? h;
            if (MaxHeight.HasValue) ih = Math.Min(ih, MaxHeight.Value);
            Inner.Draw(c, x, y, InnerWidth(w), ih);
        }

        public override Parts Split(Ctx c, float width, float height, bool fresh)
        {
            if (FixedHeight.HasValue || MaxHeight.HasValue) return SplitWhole(c, width, height, fresh);
            return base.Split(c, width, height, fresh);
        }
    }

    internal sealed class AlignElement : Wrapper
    {
        public int? Horizontal; // 0 left, 1 centre, 2 right
        public int? Vertical;   // 0 top, 1 middle, 2 bottom

        public override void Draw(Ctx c, float x, float y, float w, float h)
        {
            float cw = Horizontal.HasValue ? Math.Min(w, Inner.Width(c, w)) : w;
            float ch = Vertical.HasValue ? Math.Min(h, Inner.Height(c, cw)) : h;
            float dx = Horizontal == 1 ? (w - cw) / 2f : Horizontal == 2 ? w - cw : 0f;
            float dy = Vertical == 1 ? (h - ch) / 2f : Vertical == 2 ? h - ch : 0f;
            Inner.Draw(c, x + dx, y + dy, cw, ch);
        }

        public override float Height(Ctx c, float width) =>
            Inner.Height(c, Horizontal.HasValue ? Math.Min(width, Inner.Width(c, width)) : width);
    }

    internal sealed class BackgroundElement : Wrapper
    {
        public Color Color;
        public float Radius;

        public override void Draw(Ctx c, float x, float y, float w, float h)
        {
            c.Canvas.Fill(x, y, w, h, Color, Radius);
            Inner.Draw(c, x, y, w, h);
        }
    }

    internal sealed class BorderElement : Wrapper
    {
        public float Thickness;
        public Color Color = new Color(0xFF000000);

        public override void Draw(Ctx c, float x, float y, float w, float h)
        {
            Inner.Draw(c, x, y, w, h);
            c.Canvas.Stroke(x, y, w, h, Color, Thickness);
        }
    }

    internal sealed class ExtendElement : Wrapper
    {
        public bool Vertical, Horizontal;

        public override bool Extends => Vertical || Inner.Extends;

        public override float Width(Ctx c, float maxWidth) => Horizontal ? maxWidth : Inner.Width(c, maxWidth);
    }

    /// <summary>ShowEntire: never split.</summary>
    internal sealed class WholeElement : Wrapper
    {
        public override Parts Split(Ctx c, float width, float height, bool fresh) => SplitWhole(c, width, height, fresh);
    }

    internal sealed class EnsureSpaceElement : Wrapper
    {
        public float MinHeight;

        public override Parts Split(Ctx c, float width, float height, bool fresh)
        {
            if (!fresh && height < MinHeight && Height(c, width) > height + Tolerance) return new Parts(null, this);
            return base.Split(c, width, height, fresh);
        }
    }

    internal sealed class ScaleToFitElement : Wrapper
    {
        /// <summary>
        /// The scale depends on width alone, measured against a very wide natural width, and Split
        /// keeps the content whole; QuestPDF's ScaleToFit instead shrinks the content until it fits
        /// both the available width and the available height.
        /// </summary>
        private float Factor(Ctx c, float width)
        {
            float natural = Inner.Width(c, 100000f);
            return natural > width && natural > 0 ? width / natural : 1f;
        }

        public override float Height(Ctx c, float width)
        {
            float f = Factor(c, width);
            return f < 1f ? Inner.Height(c, width / f) * f : Inner.Height(c, width);
        }

        public override void Draw(Ctx c, float x, float y, float w, float h)
        {
            float f = Factor(c, w);
            if (f >= 1f)
            {
                Inner.Draw(c, x, y, w, h);
                return;
            }
            c.Canvas.Save();
            c.Canvas.Translate(x, y);
            c.Canvas.Scale(f, f);
            Inner.Draw(c, 0, 0, w / f, h / f);
            c.Canvas.Restore();
        }

        public override Parts Split(Ctx c, float width, float height, bool fresh) => SplitWhole(c, width, height, fresh);
    }

    internal sealed class PageBreakElement : Element
    {
        public override float Width(Ctx c, float maxWidth) => 0f;

        public override float Height(Ctx c, float width) => 0f;

        public override void Draw(Ctx c, float x, float y, float w, float h)
        {
        }
    }

    internal sealed class ColumnElement : Element
    {
        public List<Slot> Items = new List<Slot>();
        public float Spacing;

        private IEnumerable<Slot> Visible => Items.Where(i => !(i.Child is PageBreakElement));

        public override float Width(Ctx c, float maxWidth) => Visible.Select(i => i.Width(c, maxWidth)).DefaultIfEmpty(0f).Max();

        public override float Height(Ctx c, float width)
        {
            var items = Visible.ToList();
            return items.Sum(i => i.Height(c, width)) + Spacing * Math.Max(0, items.Count - 1);
        }

        public override bool Extends => Items.Any(i => i.Extends);

        public override void Draw(Ctx c, float x, float y, float w, float h)
        {
            var items = Visible.ToList();
            var heights = items.Select(i => i.Height(c, w)).ToList();
            float used = heights.Sum() + Spacing * Math.Max(0, items.Count - 1);
            int extending = items.Count(i => i.Extends);
            float extra = extending > 0 && h > used ? (h - used) / extending : 0f;
            float top = y;
            for (int i = 0; i < items.Count; i++)
            {
                float ih = heights[i] + (items[i].Extends ? extra : 0f);
                items[i].Draw(c, x, top, w, ih);
                top += ih + Spacing;
            }
        }

        private ColumnElement Copy(List<Slot> items) => new ColumnElement { Items = items, Spacing = Spacing };

        public override Parts Split(Ctx c, float width, float height, bool fresh)
        {
            var taken = new List<Slot>();
            float top = 0f;
            for (int i = 0; i < Items.Count; i++)
            {
                Slot item = Items[i];
                if (item.Child is PageBreakElement)
                {
                    if (taken.Count == 0) continue; // a break at the top of a page has nothing to end
                    var after = Items.Skip(i + 1).ToList();
                    return new Parts(Copy(taken), after.Count == 0 ? null : Copy(after));
                }
                float gap = taken.Count > 0 ? Spacing : 0f;
                float need = item.Height(c, width);
                if (top + gap + need <= height + Tolerance)
                {
                    taken.Add(item);
                    top += gap + need;
                    continue;
                }
                Parts parts = item.Split(c, width, Math.Max(0f, height - top - gap), fresh && taken.Count == 0);
                if (parts.First != null) taken.Add(new Slot { Child = parts.First });
                var rest = new List<Slot>();
                if (parts.Rest != null) rest.Add(new Slot { Child = parts.Rest });
                rest.AddRange(Items.Skip(i + 1));
                if (taken.Count == 0) return new Parts(null, this);
                return new Parts(Copy(taken), rest.Count == 0 ? null : Copy(rest));
            }
            return new Parts(taken.Count == Items.Count ? this : Copy(taken), null);
        }
    }

    /// <summary>
    /// With no Split override, a row here moves whole to the next page, or overflows on a fresh
    /// one, while QuestPDF lets the items of a row continue onto the next page.
    /// </summary>
    internal sealed class RowElement : Element
    {
        public sealed class Item
        {
            public Slot Slot = new Slot();
            public float? Constant;
            public float Relative;
            public bool Auto;
        }

        public List<Item> Items = new List<Item>();
        public float Spacing;

        private float[] Widths(Ctx c, float width)
        {
            var widths = new float[Items.Count];
            float fixedSum = Spacing * Math.Max(0, Items.Count - 1);
            float weights = 0f;
            for (int i = 0; i < Items.Count; i++)
            {
                Item item = Items[i];
                if (item.Constant.HasValue) widths[i] = item.Constant.Value;
                else if (item.Auto) widths[i] = item.Slot.Width(c, Math.Max(0, width - fixedSum));
                else
                {
                    weights += item.Relative;
                    continue;
                }
                fixedSum += widths[i];
            }
            float left = Math.Max(0f, width - fixedSum);
            for (int i = 0; i < Items.Count; i++)
                if (!Items[i].Constant.HasValue && !Items[i].Auto)
                    widths[i] = weights > 0 ? left * Items[i].Relative / weights : 0f;
            return widths;
        }

        public override float Width(Ctx c, float maxWidth)
        {
            if (Items.Any(i => !i.Constant.HasValue && !i.Auto)) return maxWidth;
            return Math.Min(maxWidth, Widths(c, maxWidth).Sum() + Spacing * Math.Max(0, Items.Count - 1));
        }

        public override float Height(Ctx c, float width)
        {
            float[] widths = Widths(c, width);
            float h = 0f;
            for (int i = 0; i < Items.Count; i++) h = Math.Max(h, Items[i].Slot.Height(c, widths[i]));
            return h;
        }

        public override bool Extends => Items.Any(i => i.Slot.Extends);

        public override void Draw(Ctx c, float x, float y, float w, float h)
        {
            float[] widths = Widths(c, w);
            float left = x;
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].Slot.Draw(c, left, y, widths[i], h);
                left += widths[i] + Spacing;
            }
        }
    }

    internal sealed class TableElement : Element
    {
        public sealed class ColumnDef
        {
            public float? Constant;
            public float Relative;
        }

        public sealed class Row
        {
            public List<(Slot Cell, int Column, int Span)> Cells = new List<(Slot, int, int)>();
        }

        public List<ColumnDef> Columns = new List<ColumnDef>();
        public List<Slot> HeaderCells = new List<Slot>();
        public List<Slot> BodyCells = new List<Slot>();
        private List<Row> _headerRows;
        private List<Row> _bodyRows;

        /// <summary>
        /// Cells are laid out left to right in the order they were added, and a new row starts when
        /// a cell's span would pass the last column; this stub has no row spans or explicit row and
        /// column positions, which QuestPDF tables support.
        /// </summary>
        private List<Row> Arrange(List<Slot> cells)
        {
            var rows = new List<Row>();
            int count = Math.Max(1, Columns.Count);
            Row row = null;
            int column = count;
            foreach (Slot cell in cells)
            {
                int span = Math.Max(1, Math.Min(cell.ColumnSpan, count));
                if (row == null || column + span > count)
                {
                    row = new Row();
                    rows.Add(row);
                    column = 0;
                }
                row.Cells.Add((cell, column, span));
                column += span;
            }
            return rows;
        }

        private List<Row> HeaderRows => _headerRows ?? (_headerRows = Arrange(HeaderCells));

        private List<Row> BodyRows => _bodyRows ?? (_bodyRows = Arrange(BodyCells));

        private float[] ColumnWidths(float width)
        {
            float fixedSum = Columns.Where(d => d.Constant.HasValue).Sum(d => d.Constant.Value);
            float weights = Columns.Where(d => !d.Constant.HasValue).Sum(d => d.Relative);
            float left = Math.Max(0f, width - fixedSum);
            return Columns.Select(d => d.Constant ?? (weights > 0 ? left * d.Relative / weights : 0f)).ToArray();
        }

        private float RowHeight(Ctx c, Row row, float[] widths)
        {
            float h = 0f;
            foreach (var cell in row.Cells)
                h = Math.Max(h, cell.Cell.Height(c, CellWidth(widths, cell.Column, cell.Span)));
            return h;
        }

        private static float CellWidth(float[] widths, int column, int span)
        {
            float w = 0f;
            for (int i = column; i < column + span && i < widths.Length; i++) w += widths[i];
            return w;
        }

        private static float CellLeft(float[] widths, int column)
        {
            float w = 0f;
            for (int i = 0; i < column && i < widths.Length; i++) w += widths[i];
            return w;
        }

        public override float Width(Ctx c, float maxWidth) => maxWidth;

        public override float Height(Ctx c, float width)
        {
            float[] widths = ColumnWidths(width);
            return HeaderRows.Concat(BodyRows).Sum(r => RowHeight(c, r, widths));
        }

        public override void Draw(Ctx c, float x, float y, float w, float h)
        {
            float[] widths = ColumnWidths(w);
            float top = y;
            foreach (Row row in HeaderRows.Concat(BodyRows))
            {
                float rh = RowHeight(c, row, widths);
                foreach (var cell in row.Cells)
                    cell.Cell.Draw(c, x + CellLeft(widths, cell.Column), top, CellWidth(widths, cell.Column, cell.Span), rh);
                top += rh;
            }
        }

        private TableElement Copy(List<Row> body) => new TableElement { Columns = Columns, _headerRows = HeaderRows, _bodyRows = body };

        public override Parts Split(Ctx c, float width, float height, bool fresh)
        {
            float[] widths = ColumnWidths(width);
            float top = HeaderRows.Sum(r => RowHeight(c, r, widths));
            int fit = 0;
            foreach (Row row in BodyRows)
            {
                float rh = RowHeight(c, row, widths);
                if (top + rh > height + Tolerance) break;
                top += rh;
                fit++;
            }
            if (fit == BodyRows.Count && top <= height + Tolerance) return new Parts(this, null);
            if (fit == 0 && !fresh) return new Parts(null, this);
            if (fit == 0) fit = Math.Min(1, BodyRows.Count);
            var rest = BodyRows.Skip(fit).ToList();
            return new Parts(Copy(BodyRows.Take(fit).ToList()), rest.Count == 0 ? null : Copy(rest));
        }
    }

    internal sealed class TextElement : Element
    {
        public enum Kind
        {
            Plain,
            PageNumber,
            TotalPages
        }

        public sealed class Run
        {
            public string Text = string.Empty;
            public Kind Kind;
            public TextStyle Style = new TextStyle();
        }

        private sealed class Piece
        {
            public string Text;
            public FontSpec Font;
            public float Width;
        }

        private sealed class Line
        {
            public List<Piece> Pieces = new List<Piece>();
            public float Width;
            public float Height;
        }

        public List<Run> Runs = new List<Run>();
        public TextStyle DefaultStyle = new TextStyle();
        public int Align; // 0 left, 1 centre, 2 right
        public int? MaxLines;
        public string Ellipsis = "…";
        public int FirstLine;
        public int? LineCount;

        private string RunText(Ctx c, Run run)
        {
            switch (run.Kind)
            {
                case Kind.PageNumber: return (c.PageNumber > 0 ? c.PageNumber : 88).ToString(CultureInfo.InvariantCulture);
                case Kind.TotalPages: return (c.TotalPages > 0 ? c.TotalPages : 88).ToString(CultureInfo.InvariantCulture);
                default: return run.Text ?? string.Empty;
            }
        }

        // The last layout, reused while the width, page numbers and inherited style stay the same.
        private float _cachedWidth = -1f;
        private int _cachedPage = -1, _cachedTotal = -1;
        private TextStyle _cachedStyle;
        private List<Line> _cachedLines;

        private List<Line> Lines(Ctx c, float width)
        {
            if (_cachedLines != null && _cachedWidth == width && _cachedPage == c.PageNumber && _cachedTotal == c.TotalPages && ReferenceEquals(_cachedStyle, c.Style))
                return _cachedLines;
            _cachedLines = Layout(c, width);
            _cachedWidth = width;
            _cachedPage = c.PageNumber;
            _cachedTotal = c.TotalPages;
            _cachedStyle = c.Style;
            return _cachedLines;
        }

        private List<Line> Layout(Ctx c, float width)
        {
            var lines = new List<Line>();
            var line = new Line();
            lines.Add(line);
            TextStyle baseStyle = DefaultStyle.Over(c.Style);
            float fallbackHeight = new FontSpec(baseStyle).LineHeight;
            foreach (Run run in Runs)
            {
                var font = new FontSpec(run.Style.Over(baseStyle));
                string text = RunText(c, run).Replace("\r\n", "\n").Replace('\r', '\n');
                string[] paragraphs = text.Split('\n');
                for (int p = 0; p < paragraphs.Length; p++)
                {
                    if (p > 0)
                    {
                        if (line.Height <= 0) line.Height = font.LineHeight;
                        line = new Line();
                        lines.Add(line);
                    }
                    line.Height = Math.Max(line.Height, font.LineHeight);
                    foreach (string word in Words(paragraphs[p]))
                    {
                        float w = font.Measure(word);
                        bool blank = word.Trim().Length == 0;
                        if (line.Width + w > width + Tolerance && line.Pieces.Count > 0 && !blank)
                        {
                            TrimEnd(line);
                            line = new Line { Height = font.LineHeight };
                            lines.Add(line);
                        }
                        if (blank && line.Pieces.Count == 0 && lines.Count > 1) continue;
                        if (w > width && !blank)
                        {
                            // A word longer than the line is broken between letters.
                            var part = new StringBuilder();
                            foreach (char ch in word)
                            {
                                string next = part.ToString() + ch;
                                if (line.Width + font.Measure(next) > width && (part.Length > 0 || line.Pieces.Count > 0))
                                {
                                    if (part.Length > 0) Add(line, part.ToString(), font);
                                    line = new Line { Height = font.LineHeight };
                                    lines.Add(line);
                                    part.Clear();
                                }
                                part.Append(ch);
                            }
                            if (part.Length > 0) Add(line, part.ToString(), font);
                            continue;
                        }
                        Add(line, word, font);
                    }
                }
            }
            foreach (Line l in lines)
            {
                TrimEnd(l);
                if (l.Height <= 0) l.Height = fallbackHeight;
            }
            if (MaxLines.HasValue && lines.Count > MaxLines.Value)
            {
                lines = lines.Take(Math.Max(1, MaxLines.Value)).ToList();
                Line last = lines[lines.Count - 1];
                FontSpec font = last.Pieces.Count > 0 ? last.Pieces[last.Pieces.Count - 1].Font : new FontSpec(baseStyle);
                float ew = font.Measure(Ellipsis);
                while (last.Pieces.Count > 0 && last.Width + ew > width)
                {
                    Piece tail = last.Pieces[last.Pieces.Count - 1];
                    last.Pieces.RemoveAt(last.Pieces.Count - 1);
                    last.Width -= tail.Width;
                    if (tail.Text.Length > 1)
                    {
                        Add(last, tail.Text.Substring(0, tail.Text.Length - 1), tail.Font);
                        if (last.Width + ew <= width) break;
                    }
                }
                Add(last, Ellipsis, font);
            }
            return lines;
        }

        private static IEnumerable<string> Words(string text)
        {
            int start = 0;
            for (int i = 1; i <= text.Length; i++)
            {
                if (i == text.Length || (text[i] != ' ' && text[i - 1] == ' ') || (text[i] == ' ' && text[i - 1] != ' '))
                {
                    yield return text.Substring(start, i - start);
                    start = i;
                }
            }
        }

        private static void Add(Line line, string text, FontSpec font)
        {
            float w = font.Measure(text);
            line.Pieces.Add(new Piece { Text = text, Font = font, Width = w });
            line.Width += w;
        }

        private static void TrimEnd(Line line)
        {
            while (line.Pieces.Count > 0 && line.Pieces[line.Pieces.Count - 1].Text.Trim().Length == 0)
            {
                line.Width -= line.Pieces[line.Pieces.Count - 1].Width;
                line.Pieces.RemoveAt(line.Pieces.Count - 1);
            }
        }

        private List<Line> Shown(Ctx c, float width)
        {
            List<Line> all = Lines(c, width);
            IEnumerable<Line> shown = all.Skip(FirstLine);
            if (LineCount.HasValue) shown = shown.Take(LineCount.Value);
            return shown.ToList();
        }

        public override float Width(Ctx c, float maxWidth) =>
            Math.Min(maxWidth, Shown(c, maxWidth).Select(l => l.Width).DefaultIfEmpty(0f).Max() + 0.5f);

        public override float Height(Ctx c, float width) => Shown(c, width).Sum(l => l.Height);

        public override void Draw(Ctx c, float x, float y, float w, float h)
        {
            float top = y;
            foreach (Line line in Shown(c, w))
            {
                float left = Align == 1 ? x + (w - line.Width) / 2f : Align == 2 ? x + w - line.Width : x;
                float ascentShift = 0f;
                foreach (Piece piece in line.Pieces)
                {
                    // Pieces of one line share the line's bottom.
                    ascentShift = line.Height - piece.Font.LineHeight;
                    c.Canvas.Text(piece.Text, piece.Font, left, top + Math.Max(0f, ascentShift));
                    left += piece.Width;
                }
                top += line.Height;
            }
        }

        public override Parts Split(Ctx c, float width, float height, bool fresh)
        {
            List<Line> lines = Shown(c, width);
            float top = 0f;
            int fit = 0;
            foreach (Line line in lines)
            {
                if (top + line.Height > height + Tolerance) break;
                top += line.Height;
                fit++;
            }
            if (fit == lines.Count) return new Parts(this, null);
            if (fit == 0 && !fresh) return new Parts(null, this);
            if (fit == 0) fit = 1;
            var first = (TextElement)MemberwiseClone();
            first.LineCount = fit;
            var rest = (TextElement)MemberwiseClone();
            rest.FirstLine = FirstLine + fit;
            rest.LineCount = LineCount.HasValue ? LineCount - fit : null;
            return new Parts(first, rest);
        }
    }

    internal sealed class ImageElement : Element
    {
        public Picture Picture;
        public int Scaling; // 0 fit width, 1 fit area, 2 fit height, 3 unproportionally

        public override float Width(Ctx c, float maxWidth) => maxWidth;

        public override float Height(Ctx c, float width) => width * Picture.Aspect;

        public override void Draw(Ctx c, float x, float y, float w, float h)
        {
            if (!Picture.IsValid) return;
            if (Scaling == 3)
            {
                c.Canvas.Image(Picture, x, y, w, h);
                return;
            }
            float iw = w, ih = w * Picture.Aspect;
            if (Scaling == 2 || (Scaling == 1 && ih > h))
            {
                ih = h;
                iw = h / Picture.Aspect;
            }
            c.Canvas.Save();
            c.Canvas.Clip(x, y, w, h);
            c.Canvas.Image(Picture, x + Math.Max(0f, (w - iw) / 2f), y + (Scaling == 0 ? 0f : Math.Max(0f, (h - ih) / 2f)), iw, ih);
            c.Canvas.Restore();
        }
    }

    internal sealed class LineElement : Element
    {
        public bool Vertical;
        public float Thickness;
        public Color Color = new Color(0xFF000000);

        public override float Width(Ctx c, float maxWidth) => Vertical ? Thickness : maxWidth;

        public override float Height(Ctx c, float width) => Vertical ? 0f : Thickness;

        public override bool Extends => Vertical;

        public override void Draw(Ctx c, float x, float y, float w, float h)
        {
            if (Vertical) c.Canvas.Line(x + Thickness / 2f, y, x + Thickness / 2f, y + h, Color, Thickness);
            else c.Canvas.Line(x, y + Thickness / 2f, x + w, y + Thickness / 2f, Color, Thickness);
        }
    }

    /// <summary>A simple SVG picture: circles, ellipses, rectangles and lines, scaled to the width.</summary>
    internal sealed class SvgElement : Element
    {
        private readonly XElement _root;
        private readonly float _width, _height;

        public SvgElement(string svg)
        {
            try
            {
                _root = XElement.Parse(svg ?? "<svg/>");
            }
            catch (System.Xml.XmlException)
            {
                _root = new XElement("svg");
            }
            string[] box = ((string)_root.Attribute("viewBox") ?? string.Empty).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            _width = box.Length == 4 ? Number(box[2]) : Number((string)_root.Attribute("width"));
            _height = box.Length == 4 ? Number(box[3]) : Number((string)_root.Attribute("height"));
        }

        private static float Number(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return 0f;
            string digits = new string(text.Trim().TakeWhile(ch => char.IsDigit(ch) || ch == '.' || ch == '-').ToArray());
            return float.TryParse(digits, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : 0f;
        }

        private static Color? Paint(XElement e, string name)
        {
            string value = (string)e.Attribute(name);
            if (value == null) return name == "fill" ? new Color(0xFF000000) : (Color?)null;
            if (value == "none" || value.Length == 0) return null;
            try
            {
                return Color.FromHex(value);
            }
            catch (ArgumentException)
            {
                return new Color(0xFF000000);
            }
        }

        public override float Width(Ctx c, float maxWidth) => maxWidth;

        public override float Height(Ctx c, float width) => _width > 0 ? width * _height / _width : 0f;

        public override bool Extends => true;

        public override void Draw(Ctx c, float x, float y, float w, float h)
        {
            if (_width <= 0 || _height <= 0) return;
            float s = Math.Min(w / _width, h / _height);
            foreach (XElement e in _root.Descendants())
            {
                float A(string n) => Number((string)e.Attribute(n));
                Color? fill = Paint(e, "fill");
                Color? stroke = Paint(e, "stroke");
                float thick = e.Attribute("stroke-width") != null ? A("stroke-width") * s : s;
                // Only circle, ellipse, rect and line elements are drawn, and transforms on
                // enclosing groups are not applied; paths, polygons, text and other SVG features
                // are skipped, while QuestPDF renders full SVG documents.
                switch (e.Name.LocalName)
                {
                    case "circle":
                        c.Canvas.Ellipse(x + (A("cx") - A("r")) * s, y + (A("cy") - A("r")) * s, A("r") * 2 * s, A("r") * 2 * s, fill, stroke, thick);
                        break;
                    case "ellipse":
                        c.Canvas.Ellipse(x + (A("cx") - A("rx")) * s, y + (A("cy") - A("ry")) * s, A("rx") * 2 * s, A("ry") * 2 * s, fill, stroke, thick);
                        break;
                    case "rect":
                        if (fill.HasValue) c.Canvas.Fill(x + A("x") * s, y + A("y") * s, A("width") * s, A("height") * s, fill.Value, 0f);
                        if (stroke.HasValue) c.Canvas.Stroke(x + A("x") * s, y + A("y") * s, A("width") * s, A("height") * s, stroke.Value, thick);
                        break;
                    case "line":
                        if (stroke.HasValue) c.Canvas.Line(x + A("x1") * s, y + A("y1") * s, x + A("x2") * s, y + A("y2") * s, stroke.Value, thick);
                        break;
                }
            }
        }
    }
}
