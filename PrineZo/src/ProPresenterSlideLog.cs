/*
 * Turns ProPresenter slide snapshots into log drafts, carries stored log rows, and exports rows as
 * CSV text or as a Letter-size PDF table. Draft compares each snapshot's key with the key the
 * caller passes in, so a draft is produced only when the key changes, and the caller must supply
 * the previous key on every call. Both exports write the same five columns in the same order,
 * format times and dates in the current culture, and use empty headings when no headers object is
 * given.
 */
using System.Globalization;
using System.Text;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace PrineZo;

/// <summary>One displayed slide for a service day.</summary>
public sealed class ProPresenterSlideLogDraft
{
    /// <summary>
    /// Null strings become empty, and serviceDate keeps only its date part, so the time of day is
    /// dropped.
    /// </summary>
    public ProPresenterSlideLogDraft(DateTime shownAt,DateTime serviceDate,string presentation,int? slideIndex,
        string slideLabel,string key)
    {
        ShownAt=shownAt;
        ServiceDate=serviceDate.Date;
        Presentation=presentation??string.Empty;
        SlideIndex=slideIndex;
        SlideLabel=slideLabel??string.Empty;
        Key=key??string.Empty;
    }
    public DateTime ShownAt {get;}
    public DateTime ServiceDate {get;}
    public string Presentation {get;}
    public int? SlideIndex {get;}
    public string SlideLabel {get;}
    public string Key {get;}
}

/// <summary>A stored slide log entry.</summary>
public sealed class ProPresenterSlideLogRow
{
    public int Id {get;init;}
    public DateTime ShownAt {get;init;}
    public DateTime ServiceDate {get;init;}
    public string Presentation {get;init;}=string.Empty;
    public int? SlideIndex {get;init;}
    public string SlideLabel {get;init;}=string.Empty;
}

/// <summary>Column headings for slide log exports.</summary>
public sealed class ProPresenterSlideLogHeaders
{
    public string Time {get;init;}=string.Empty;
    public string Presentation {get;init;}=string.Empty;
    public string Slide {get;init;}=string.Empty;
    public string Label {get;init;}=string.Empty;
    public string ServiceDate {get;init;}=string.Empty;
}

/// <summary>Slide change detection and text bounds.</summary>
public static class ProPresenterSlideLog
{
    /// <summary>
    /// Presentation names and labels longer than 240 characters are cut to their first 240
    /// characters by Clip.
    /// </summary>
    public const int MaxText=240;

    public static bool ShouldWatch(bool proPresenterSelected,bool enabled)=> proPresenterSelected && enabled;

    /// <summary>
    /// Returns null for a missing or cleared slide, or when the key equals previousKey under a
    /// case-sensitive ordinal comparison; a null previousKey means the first slide is always
    /// logged. The service date is the date part of shownAt.
    /// </summary>
    public static ProPresenterSlideLogDraft Draft(ProPresenterSlideSnapshot slide,DateTime shownAt,string previousKey)
    {
        if(slide==null||slide.Cleared)return null;
        string key=slide.Key??string.Empty;
        if(previousKey!=null&&string.Equals(key,previousKey,StringComparison.Ordinal))return null;
        string label=(slide.Label??string.Empty).Trim();
        // A blank label falls back to the group name; when both are blank, the label is empty.
        if(label.Length==0)label=(slide.GroupName??string.Empty).Trim();
        return new ProPresenterSlideLogDraft(shownAt,shownAt.Date,Clip((slide.PresentationName??string.Empty).Trim()),
            slide.SlideIndex,Clip(label),key);
    }

    /// <summary>
    /// A null index gives an empty string, so both exports show a blank slide cell.
    /// </summary>
    public static string IndexText(int? slideIndex)=> slideIndex?.ToString(CultureInfo.CurrentCulture)??string.Empty;

    private static string Clip(string text)=> text.Length<=MaxText?text:text.Substring(0,MaxText);
}

public static class ProPresenterSlideLogExport
{
    /// <summary>
    /// The heading line is written even when rows is null, so null or empty input yields only the
    /// headings. Every line ends with CRLF.
    /// </summary>
    public static string Csv(IReadOnlyList<ProPresenterSlideLogRow> rows,ProPresenterSlideLogHeaders headers)
    {
        headers??=new ProPresenterSlideLogHeaders();
        StringBuilder csv=new();
        csv.Append(Cell(headers.Time)); csv.Append(',');
        csv.Append(Cell(headers.Presentation)); csv.Append(',');
        csv.Append(Cell(headers.Slide)); csv.Append(',');
        csv.Append(Cell(headers.Label)); csv.Append(',');
        csv.Append(Cell(headers.ServiceDate)); csv.Append("\r\n");
        if(rows==null)return csv.ToString();
        foreach(ProPresenterSlideLogRow row in rows)
        {
            // "g" is the culture's short date plus short time; if that text contains a comma, Cell
            // quotes it.
            csv.Append(Cell(row.ShownAt.ToString("g",CultureInfo.CurrentCulture))); csv.Append(',');
            csv.Append(Cell(row.Presentation)); csv.Append(',');
            csv.Append(Cell(ProPresenterSlideLog.IndexText(row.SlideIndex))); csv.Append(',');
            csv.Append(Cell(row.SlideLabel)); csv.Append(',');
            csv.Append(Cell(row.ServiceDate.ToString("d",CultureInfo.CurrentCulture))); csv.Append("\r\n");
        }
        return csv.ToString();
    }

    public static void WritePdf(string path,DateTime serviceDate,IReadOnlyList<ProPresenterSlideLogRow> rows,
        ProPresenterSlideLogHeaders headers,string title,string emptySentence)
    {
        // The license is set on every export before the document is built.
        QuestPDF.Settings.License=LicenseType.Community;
        headers??=new ProPresenterSlideLogHeaders();
        // Null rows are treated as empty, so the table shows emptySentence instead.
        IReadOnlyList<ProPresenterSlideLogRow> printed=rows??Array.Empty<ProPresenterSlideLogRow>();
        string day=serviceDate.ToString("D",CultureInfo.CurrentCulture);
        Document.Create(container=>container.Page(page=>
        {
            page.Size(PageSizes.Letter); page.Margin(48); page.DefaultTextStyle(style=>style.FontSize(11).FontFamily(OutputFonts.DocumentFamily));
            page.Header().Column(column=>
            {
                column.Item().Text(string.IsNullOrWhiteSpace(title)?"Slide log":title).FontSize(22).SemiBold();
                column.Item().PaddingTop(4).Text(day);
            });
            page.Content().PaddingTop(16).Table(table=>
            {
                // After the fixed 56-point slide-number column, the other four columns share the
                // remaining width in the ratio 2:3:3:2.
                table.ColumnsDefinition(columns=>{columns.RelativeColumn(2);columns.RelativeColumn(3);columns.ConstantColumn(56);columns.RelativeColumn(3);columns.RelativeColumn(2);});
                table.Header(header=>
                {
                    header.Cell().PaddingBottom(6).Text(headers.Time).SemiBold();
                    header.Cell().PaddingBottom(6).Text(headers.Presentation).SemiBold();
                    header.Cell().PaddingBottom(6).Text(headers.Slide).SemiBold();
                    header.Cell().PaddingBottom(6).Text(headers.Label).SemiBold();
                    header.Cell().PaddingBottom(6).Text(headers.ServiceDate).SemiBold();
                });
                // The empty-state sentence spans all five columns as a single row.
                if(printed.Count==0)
                    table.Cell().ColumnSpan(5).PaddingTop(8).Text(emptySentence??string.Empty);
                foreach(ProPresenterSlideLogRow row in printed)
                {
                    table.Cell().PaddingBottom(4).Text(row.ShownAt.ToString("g",CultureInfo.CurrentCulture));
                    table.Cell().PaddingBottom(4).Text(row.Presentation);
                    table.Cell().PaddingBottom(4).Text(ProPresenterSlideLog.IndexText(row.SlideIndex));
                    table.Cell().PaddingBottom(4).Text(row.SlideLabel);
                    table.Cell().PaddingBottom(4).Text(row.ServiceDate.ToString("d",CultureInfo.CurrentCulture));
                }
            });
        })).GeneratePdf(path);
    }

    /// <summary>
    /// Text containing a quote, comma, CR or LF is wrapped in quotes, with inner quotes doubled.
    /// For example, Say "hi", all becomes "Say ""hi"", all"; any other text passes through
    /// unchanged.
    /// </summary>
    private static string Cell(string value)
    {
        string text=value??string.Empty;
        return text.IndexOfAny(new[]{'"',',','\r','\n'})<0?text:"\""+text.Replace("\"","\"\"",StringComparison.Ordinal)+"\"";
    }
}

/// <summary>Settings that decide whether and where the slide log watches.</summary>
public sealed class ProPresenterSlideLogRuntime
{
    public bool ProPresenterSelected {get;init;}
    public bool Enabled {get;init;}
    public string Host {get;init;}="127.0.0.1";
    public int Port {get;init;}=ProPresenterConnectionSettings.DefaultPort;
    public string Signature=>Host+":"+Port.ToString(CultureInfo.InvariantCulture);
}
