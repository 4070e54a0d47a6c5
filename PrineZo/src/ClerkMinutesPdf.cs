/*
 * Turns a plain-text minutes summary written in a light Markdown style into a Letter-size PDF.
 * Blocks splits the summary into headings, paragraphs, bullets and numbered items: TryStructure
 * classifies each line, Flush closes pending paragraph text, and Clean strips emphasis and link
 * syntax. Build then lays out a church header, the title, author and date tags, the attendance and
 * attendee lines and those blocks, drawing each block with DrawBlock. Its footer holds page
 * numbers and an optional image from FooterCode. FileName separately derives a download name from
 * the title and extension, falling back to "minutes" or "transcript".
 */
using System.Text;
using System.Text.RegularExpressions;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Color=QuestPDF.Infrastructure.Color;
namespace PrineZo
{
    public static class ClerkMinutesPdf
    {
        /// <summary>
        /// Sizes are in points; PageNumberSize also serves as the tag's corner radius and
        /// horizontal padding in Tag.
        /// </summary>
        private const float ChurchSize=13f;
        private const float TitleSize=22f;
        private const float PillSize=11f;
        private const float HeadingSize=14f;
        private const float BodySize=12f;
        private const float PageNumberSize=10f;
        /// <summary>
        /// Fixed width of the author tag; the date tag gets a fixed 120 points.
        /// </summary>
        private const float PillWidth=240f;
        /// <summary>
        /// A blank extension becomes ".pdf" and a missing dot is added, so "txt" becomes ".txt";
        /// the sanitized title then gets that suffix before the restricted-name pass.
        /// </summary>
        public static string FileName(string? title,string? extension)
        {
            var suffix=string.IsNullOrWhiteSpace(extension)?".pdf":extension.Trim();
            if(!suffix.StartsWith('.'))
                suffix="."+suffix;
            var name=Sanitize(title);
            // A title that sanitizes to nothing takes a default name chosen by suffix, and only
            // ".txt" in any case yields "transcript".
            if(name.Length==0)
                name=suffix.Equals(".txt",StringComparison.OrdinalIgnoreCase)?"transcript":"minutes";
            var safeName=RestrictedDocumentRules.SafeFileName(name+suffix);
            // If the restricted-name pass empties the name or loses the suffix, the default name
            // plus the suffix replaces it.
            if(safeName.Length==0||!safeName.EndsWith(suffix,StringComparison.OrdinalIgnoreCase))
                safeName=(suffix.Equals(".txt",StringComparison.OrdinalIgnoreCase)?"transcript":"minutes")+suffix;
            return safeName;
        }
        /// <summary>
        /// Blank lines end a paragraph, and a structured line also ends any open paragraph and
        /// becomes its own block. Other lines are trimmed and joined with "\n" into the open
        /// paragraph. Null or whitespace input gives an empty list.
        /// </summary>
        public static IReadOnlyList<MinutesBlock> Blocks(string? summary)
        {
            var result=new List<MinutesBlock>();
            if(string.IsNullOrWhiteSpace(summary))
                return result;
            var paragraph=new StringBuilder();
            // CRLF is replaced before lone CR, so a CRLF pair becomes one break and does not leave
            // an empty line that would split a paragraph.
            var lines=(summary??string.Empty).Replace("\r\n","\n",StringComparison.Ordinal).Replace('\r','\n').Split('\n');
            foreach(var raw in lines)
            {
                if(string.IsNullOrWhiteSpace(raw))
                {
                    Flush(result,paragraph);
                    continue;
                }
                if(TryStructure(raw,out var kind,out var text,out var level,out var marker))
                {
                    Flush(result,paragraph);
                    // A heading such as "# " cleans to empty text yet still counts as structure;
                    // it is dropped here but still closes the paragraph.
                    if(text.Length>0)
                        result.Add(new MinutesBlock(kind,text,level,marker));
                    continue;
                }
                if(paragraph.Length>0)
                    paragraph.Append('\n');
                paragraph.Append(raw.Trim());
            }
            // Emits a paragraph left open when the summary ends without a blank line.
            Flush(result,paragraph);
            return result;
        }
        /// <summary>
        /// Every text input is trimmed and null becomes empty, and each empty part is left off the
        /// page. A failure to draw the footer image only removes the image.
        /// </summary>
        public static byte[] Build(string? church,string? title,string? date,string? attendees,string? summary,string? footerUrl=null,string? author=null,string? attendance=null)
        {
            QuestPDF.Settings.License=LicenseType.Community;
            var blocks=Blocks(summary);
            var footer=FooterCode(footerUrl);
            var churchName=(church??string.Empty).Trim();
            var heading=(title??string.Empty).Trim();
            var when=(date??string.Empty).Trim();
            var people=(attendees??string.Empty).Trim();
            var attendanceLine=(attendance??string.Empty).Trim();
            var who=(author??string.Empty).Trim();
            // When the author matches the attendee text ignoring case, the attendee line is
            // cleared so the name appears only in the author tag.
            if(who.Length>0&&string.Equals(who,people,StringComparison.OrdinalIgnoreCase))
                people=string.Empty;
            var ink=Color.FromHex("#1C1917");
            var paper=Color.FromHex("#FFFBF7");
            var pill=Color.FromHex("#E7E5E4");
            return Document.Create(container=>container.Page(page=>
            {
                page.Size(PageSizes.Letter);
                page.Margin(56,Unit.Point);
                page.PageColor(paper);
                page.DefaultTextStyle(style=>style.FontFamily("Segoe UI").FontSize(BodySize).FontColor(ink).LineHeight(1.35f));
                if(churchName.Length>0)
                    page.Header().PaddingBottom(8).Text(churchName).FontSize(ChurchSize).SemiBold().FontColor(ink);
                // Footer row: "current / total" page numbers on the left and, if FooterCode
                // returned bytes, a 64-point square image on the right.
                page.Footer().PaddingTop(8).Row(row=>
                {
                    row.RelativeItem().AlignMiddle().AlignLeft().Text(text=>
                    {
                        text.DefaultTextStyle(style=>style.FontSize(PageNumberSize).FontColor(ink));
                        text.CurrentPageNumber();
                        text.Span(" / ");
                        text.TotalPages();
                    });
                    if(footer.Length>0)
                        row.ConstantItem(64,Unit.Point).Height(64,Unit.Point).AlignRight().Image(footer).FitArea();
                });
                page.Content().Column(column=>
                {
                    column.Spacing(8,Unit.Point);
                    if(heading.Length>0)
                        column.Item().Text(heading).FontSize(TitleSize).SemiBold().FontColor(ink);
                    // Author and date tags share one row; the 8-point spacer exists only when both
                    // are present.
                    if(who.Length>0||when.Length>0)
                        column.Item().Row(row=>
                        {
                            if(who.Length>0)
                                row.ConstantItem(PillWidth,Unit.Point).Element(box=>Tag(box,who,pill,ink));
                            if(who.Length>0&&when.Length>0)
                                row.ConstantItem(8,Unit.Point);
                            if(when.Length>0)
                                row.ConstantItem(120,Unit.Point).Element(box=>Tag(box,when,pill,ink));
                        });
                    if(attendanceLine.Length>0)
                        column.Item().Text(attendanceLine).FontSize(BodySize).FontColor(ink);
                    if(people.Length>0)
                        column.Item().Text(people).FontSize(BodySize).FontColor(ink);
                    for(var index=0;index<blocks.Count;index++)
                    {
                        // A heading is grouped with the next block when that block is at most 240
                        // characters and has no line break. For example, a heading followed by a
                        // 100-character bullet goes into one ShowEntire group, so the heading
                        // cannot end a page alone. Longer or multi-line followers are drawn
                        // separately.
                        var keepTogether=blocks[index].Kind==MinutesBlockKind.Heading&&index+1<blocks.Count&&blocks[index+1].Text.Length<=240&&!blocks[index+1].Text.Contains('\n',StringComparison.Ordinal);
                        if(!keepTogether)
                        {
                            DrawBlock(column,blocks[index],ink);
                            continue;
                        }
                        var current=blocks[index];
                        // The pre-increment consumes the paired block, so the loop's own increment
                        // moves past both.
                        var next=blocks[++index];
                        column.Item().ShowEntire().Column(group =>
                        {
                            DrawBlock(group,current,ink);
                            DrawBlock(group,next,ink);
                        });
                    }
                });
            })).GeneratePdf();
        }
        private static void Tag(IContainer box,string label,Color fill,Color ink)
        {
            box.Background(fill).CornerRadius(PageNumberSize).PaddingHorizontal(PageNumberSize).PaddingVertical(3,Unit.Point).Text(label).FontSize(PillSize).FontColor(ink);
        }
        /// <summary>
        /// "[text](target)" becomes "text"; neither part may span a line.
        /// </summary>
        private static readonly Regex LinkPattern=new(@"\[([^\]\n]+)\]\([^)\n]*\)",RegexOptions.Compiled);
        /// <summary>
        /// The lookarounds reject stars next to other stars; "**" pairs are already removed in
        /// Clean before this runs.
        /// </summary>
        private static readonly Regex ItalicStarPattern=new(@"(?<!\*)\*([^*\n]+)\*(?!\*)",RegexOptions.Compiled);
        /// <summary>
        /// Underscore italics count only when the opening underscore follows line start or
        /// whitespace and the closing one precedes line end, whitespace or one of . , ; : ), so
        /// underscores inside words stay.
        /// </summary>
        private static readonly Regex ItalicUnderPattern=new(@"(?<=^|\s)_([^_\n]+)_(?=$|[\s.,;:)])",RegexOptions.Compiled);
        /// <summary>
        /// A heading reserves 56 points with EnsureSpace, so it moves to the next page when less
        /// room remains. A paragraph becomes one text element with a line per "\n". List items
        /// become a row of marker column and text, indented 22 points per depth.
        /// </summary>
        private static void DrawBlock(ColumnDescriptor column,MinutesBlock block,Color ink)
        {
            if(block.Kind==MinutesBlockKind.Heading)
            {
                column.Item().EnsureSpace(56f).PaddingTop(HeadingSize).Text(block.Text).FontSize(HeadingSize).Bold().FontColor(ink);
                return;
            }
            if(block.Kind==MinutesBlockKind.Paragraph)
            {
                column.Item().Text(text=>
                {
                    foreach(var line in block.Text.Split('\n'))
                        text.Line(line).FontSize(BodySize).FontColor(ink);
                });
                return;
            }
            // Sub and deep bullets take their depth from the kind; Bullet and Numbered use Level,
            // so an indented numbered item keeps its indent.
            var depth=block.Kind==MinutesBlockKind.DeepBullet?2:block.Kind==MinutesBlockKind.SubBullet?1:block.Level;
            // Numbered items show their own marker such as "3." in a 28-point column; bullets use
            // a filled dot at depth 0 and a hollow circle deeper, in 18 points.
            var glyph=block.Marker.Length>0?block.Marker:depth==0?"•":"○";
            column.Item().PaddingLeft(depth*22).Row(row=>
            {
                row.ConstantItem(block.Marker.Length>0?28:18,Unit.Point).AlignTop().Text(glyph).FontSize(BodySize).FontColor(ink);
                row.RelativeItem().Text(block.Text).FontSize(BodySize).FontColor(ink);
            });
        }
        /// <summary>
        /// Does nothing on an empty builder; otherwise adds the cleaned text as a paragraph and
        /// empties the builder for the next one.
        /// </summary>
        private static void Flush(List<MinutesBlock> blocks,StringBuilder paragraph)
        {
            if(paragraph.Length==0)
                return;
            blocks.Add(new MinutesBlock(MinutesBlockKind.Paragraph,Clean(paragraph.ToString()),0,string.Empty));
            paragraph.Clear();
        }
        /// <summary>
        /// Returns true for 1 to 6 '#' plus a space, for "- ", "* " or "• " bullets, and for
        /// numbered items like "12. " or "3) ". Any other line returns false and is treated as
        /// paragraph text. Level comes from indentation, capped at 2.
        /// </summary>
        private static bool TryStructure(string raw,out MinutesBlockKind kind,out string text,out int level,out string marker)
        {
            kind=MinutesBlockKind.Paragraph;
            text=string.Empty;
            level=IndentLevel(raw);
            if(level>2)
                level=2;
            marker=string.Empty;
            var value=raw.TrimStart(' ','\t');
            if(value.StartsWith('#'))
            {
                var hashes=0;
                while(hashes<value.Length&&value[hashes]=='#')
                    hashes++;
                // "#Title" without a space and a run of seven hashes fall through to the list
                // checks and end up as paragraph text.
                if(hashes>=1&&hashes<=6&&hashes<value.Length&&value[hashes]==' ')
                {
                    kind=MinutesBlockKind.Heading;
                    text=Clean(value[(hashes+1)..]);
                    return true;
                }
            }
            var body=string.Empty;
            if(value.StartsWith("- ",StringComparison.Ordinal)||value.StartsWith("* ",StringComparison.Ordinal)||value.StartsWith("• ",StringComparison.Ordinal))
            {
                body=value[2..];
            }else
            {
                var digits=0;
                while(digits<value.Length&&char.IsDigit(value[digits]))
                    digits++;
                // Needs at least one digit, then '.' or ')', then a space; "3." with nothing after
                // is not a numbered item.
                if(digits>0&&digits+1<value.Length&&(value[digits]=='.'||value[digits]==')')&&value[digits+1]==' ')
                {
                    marker=value[..(digits+1)];
                    body=value[(digits+2)..];
                }
            }
            // Lines matching neither list pattern, and markers with no text after them, are not
            // structure.
            if(body.Length==0&&!value.StartsWith("- ",StringComparison.Ordinal)&&!value.StartsWith("* ",StringComparison.Ordinal)&&!value.StartsWith("• ",StringComparison.Ordinal))
                return false;
            if(body.Length==0)
                return false;
            body=body.Trim();
            // Task boxes "[ ] " and "[x] " or "[X] " are stripped, so the item renders as a plain
            // bullet.
            if(body.StartsWith("[ ] ",StringComparison.Ordinal)||body.StartsWith("[x] ",StringComparison.OrdinalIgnoreCase))
                body=body[4..].Trim();
            // A marker makes the item Numbered at any indent; otherwise indentation picks the
            // bullet kind, e.g. four spaces before "- x" gives level 2, a DeepBullet.
            kind=marker.Length>0?MinutesBlockKind.Numbered:level>=2?MinutesBlockKind.DeepBullet:level==1?MinutesBlockKind.SubBullet:MinutesBlockKind.Bullet;
            text=Clean(body);
            // A body made only of emphasis marks cleans to empty, so the line falls back to
            // paragraph text.
            return text.Length>0;
        }
        /// <summary>
        /// Each leading tab is one level and every two leading spaces one level, rounding down;
        /// e.g. a tab then three spaces gives 1 + 3/2 = 2.
        /// </summary>
        private static int IndentLevel(string raw)
        {
            var spaces=0;
            var tabs=0;
            foreach(var character in raw)
            {
                if(character==' ')
                    spaces++;else if(character=='\t')
                    tabs++;else
                    break;
            }
            return tabs+spaces/2;
        }
        private static string Clean(string value)
        {
            // Double markers are removed everywhere first, so the italic patterns only ever meet
            // single stars and underscores.
            var result=value.Replace("**",string.Empty,StringComparison.Ordinal).Replace("__",string.Empty,StringComparison.Ordinal);
            result=LinkPattern.Replace(result,"$1");
            result=ItalicStarPattern.Replace(result,"$1");
            result=ItalicUnderPattern.Replace(result,"$1");
            return result.Trim();
        }
        /// <summary>
        /// An empty array means no footer image, and Build skips it. Any exception from the image
        /// call is logged and swallowed, so the minutes still build.
        /// </summary>
        private static byte[] FooterCode(string? url)
        {
            if(string.IsNullOrWhiteSpace(url))
                return[];
            try
            {
                return ClerkDocumentQr.Png(url);
            }catch(Exception exception)
            {
                SimpleFileLogger.LogError("A minutes footer code could not be drawn.",exception);
                return[];
            }
        }
        /// <summary>
        /// Slashes, backslashes and characters the platform forbids in file names become spaces, so
        /// "Minutes / March" becomes "Minutes March" once spaces collapse.
        /// </summary>
        private static string Sanitize(string? title)
        {
            var invalid=Path.GetInvalidFileNameChars();
            var builder=new StringBuilder();
            foreach(var character in title??string.Empty)
            {
                if(character=='/'||character=='\\'||Array.IndexOf(invalid,character)>=0)
                    builder.Append(' ');else
                    builder.Append(character);
            }
            var result=builder.ToString().Trim();
            // Repeats because one pass only halves a run; four spaces become two, then one.
            while(result.Contains("  ",StringComparison.Ordinal))
                result=result.Replace("  ",  " ",StringComparison.Ordinal);
            return result.Trim();
        }
    }
}
