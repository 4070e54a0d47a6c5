/*
 * Lays out the pages of a ring-binder directory book with QuestPDF: the cover, the closing page, a
 * grid of member cards and pages that list names under a title. Each page composer first calls
 * ApplyBinderLayout, which sets Letter size, a wider punched left margin, the hole-guide
 * background and an optional centred footer. It then sets a default text style whose font chain
 * comes from Fonts and fills the page content. ComposeMembers instead fills a container supplied
 * by the caller, two cards per row, with every size scaled by ChurchDirectoryBook.MemberScale for
 * the member count. AddNoticePages cuts a name list into slices of forty and adds one
 * ComposeNotice page per slice.
 */
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using QuestPDF.Helpers;
using Color = QuestPDF.Infrastructure.Color;

namespace PrineZo;

// QuestPDF page layout for the Church Directory Book.
public static class ChurchDirectoryBookPages
{
    // Fallback families for Korean glyphs the chosen font does not cover.
    private static readonly string[] KoreanFallback = ["Malgun Gothic", "NanumGothic"];

    /// <summary>
    /// Builds a new array each call with the chosen family first, then the Korean fallbacks in
    /// their listed order; for "Arial" the result is Arial, Malgun Gothic, NanumGothic.
    /// </summary>
    private static string[] Fonts(string fontFamily)
    {
        var families = new List<string> { fontFamily };
        families.AddRange(KoreanFallback);
        return families.ToArray();
    }

    // Three-hole-punch binder margins, guide circles and the printed footer.
    public static void ApplyBinderLayout(PageDescriptor page, string printedOn, string fontFamily)
    {
        page.Size(PageSizes.Letter);
        // The left margin is 72 pt, twice the 36 pt used on the other sides, so text stays clear
        // of the punched holes on the left edge.
        page.MarginLeft(72, Unit.Point);
        page.MarginRight(36, Unit.Point);
        page.MarginVertical(36, Unit.Point);
        page.Background().Svg(ChurchDirectoryBook.HoleGuidesSvg());

        // A blank printedOn draws no footer; ComposeCover passes an empty string to use this.
        if (string.IsNullOrWhiteSpace(printedOn))
            return;

        // The padding repeats the left and right margins so the footer centres over the same width
        // as the body, sitting 14 pt up from the bottom.
        page.Foreground()
            .PaddingLeft(72, Unit.Point)
            .PaddingRight(36, Unit.Point)
            .AlignBottom()
            .PaddingBottom(14, Unit.Point)
            .AlignCenter()
            .Text(printedOn)
            .FontFamily(Fonts(fontFamily)).FontSize(7.5f).FontColor(Color.FromHex("#5B6472"));
    }

    public static void ComposeCover(PageDescriptor page, ChurchDirectoryBookInfo info, string fontFamily)
    {
        // The cover carries no printed footer.
        ApplyBinderLayout(page, string.Empty, fontFamily);
        var accent = Color.FromHex("#0F2747");
        var soft = Color.FromHex("#5B6472");
        string language = info.Language;

        // Every cover text uses the font chain and accent colour unless a call overrides them.
        page.DefaultTextStyle(style => style.FontFamily(Fonts(fontFamily)).FontColor(accent));

        page.Content().Column(column =>
        {
            column.Item().Height(10).Background(accent);
            column.Item().PaddingTop(3).LineHorizontal(0.75f).LineColor(accent);

            column.Item().Height(92);
            // The 150 pt box is kept even without a logo, so the title lands at the same height
            // either way.
            column.Item().Height(150).AlignCenter().AlignMiddle().Element(box =>
            {
                if (info.Logo != null && info.Logo.Length > 0)
                {
                    box.Width(220).Height(150).AlignCenter().AlignMiddle().Image(info.Logo).FitArea();
                }
            });

            column.Item().PaddingTop(42).AlignCenter().Text(ChurchDirectoryBook.Title(language)).Bold().FontSize(40).FontColor(accent);
            column.Item().PaddingTop(14).AlignCenter().Width(96).LineHorizontal(1.25f).LineColor(accent);

            // A null name is treated as empty, and a blank name drops the line.
            string church = (info.Name ?? string.Empty).Trim();
            if (church.Length > 0)
                column.Item().PaddingTop(18).AlignCenter().Text(church).SemiBold().FontSize(20).FontColor(accent);

            column.Item().PaddingTop(14).AlignCenter().Column(details =>
            {
                foreach (string address in info.AddressLines)
                    details.Item().AlignCenter().Text(address).FontSize(11).FontColor(soft);

                var contact = ChurchDirectoryBook.ContactLines(info);
                // The 6 pt spacer appears only when there are both address lines and contact lines
                // to separate.
                if (contact.Count > 0 && info.AddressLines.Count > 0)
                    details.Item().Height(6);

                foreach (string line in contact)
                    details.Item().AlignCenter().Text(line).FontSize(11).FontColor(soft);
            });

            // ExtendVertical takes the remaining height and AlignBottom pins this block to the
            // foot of the page.
            column.Item().ExtendVertical().AlignBottom().Column(bottom =>
            {
                if (!string.IsNullOrWhiteSpace(info.ChangesSince))
                {
                    bottom.Item().AlignCenter().PaddingBottom(6).Text(info.ChangesSince).FontSize(11).FontColor(accent);
                }

                bottom.Item().AlignCenter().Width(200).LineHorizontal(0.5f).LineColor(Color.FromHex("#C9CED6"));
                // The cover shows its printed-on text here, because its binder footer is switched
                // off.
                bottom.Item().PaddingTop(8).AlignCenter().Text(ChurchDirectoryBook.PrintedOn(language, info.PrintedOn)).FontSize(9).FontColor(soft);
                bottom.Item().PaddingTop(2).AlignCenter().Text(ChurchDirectoryBook.MembersOnly(language)).FontSize(9).Italic().FontColor(soft);
                bottom.Item().PaddingTop(16).LineHorizontal(0.75f).LineColor(accent);
                bottom.Item().PaddingTop(3).Height(4).Background(accent);
            });
        });
    }

    public static void ComposeEnding(PageDescriptor page, ChurchDirectoryBookInfo info, string fontFamily)
    {
        string language = info.Language;
        // Unlike the cover, the closing page also gets the printed-on text as its binder footer.
        ApplyBinderLayout(page, ChurchDirectoryBook.PrintedOn(language, info.PrintedOn), fontFamily);
        var accent = Color.FromHex("#0F2747");
        var soft = Color.FromHex("#5B6472");
        var faint = Color.FromHex("#C9CED6");

        page.DefaultTextStyle(style => style.FontFamily(Fonts(fontFamily)).FontColor(soft));

        // Content sits at the bottom, 14 pt above the footer area.
        page.Content().PaddingBottom(14).AlignBottom().Column(column =>
        {
            if (info.Logo != null && info.Logo.Length > 0)
            {
                column.Item().AlignCenter().Width(54).Height(40).AlignCenter().AlignMiddle().Image(info.Logo).FitArea();
                column.Item().Height(6);
            }

            string church = (info.Name ?? string.Empty).Trim();
            if (church.Length > 0)
                column.Item().AlignCenter().Text(church).SemiBold().FontSize(10).FontColor(accent);

            column.Item().AlignCenter().Text(ChurchDirectoryBook.Title(language)).FontSize(8).FontColor(accent);

            // AddressLines is copied so the contact lines can be appended without changing info;
            // all of them join into one line separated by middle dots.
            var locationLines = new List<string>(info.AddressLines);
            locationLines.AddRange(ChurchDirectoryBook.ContactLines(info));
            if (locationLines.Count > 0)
            {
                column.Item().PaddingTop(4).AlignCenter().Text(string.Join("  ·  ", locationLines)).FontSize(7.5f);
            }

            column.Item().PaddingTop(16).AlignCenter().Width(160).LineHorizontal(0.5f).LineColor(faint);

            column.Item().PaddingTop(10).AlignCenter().Text(ChurchDirectoryBook.GeneratedBy(language)).FontSize(7.5f);
            if (info.LorleVelLogo != null && info.LorleVelLogo.Length > 0)
            {
                column.Item().PaddingTop(4).AlignCenter().Width(90).Height(28).AlignCenter().AlignMiddle().Image(info.LorleVelLogo).FitArea();
            }
            // The web address text is printed even when the product logo is missing.
            column.Item().PaddingTop(2).AlignCenter().Text("lorlevel.org").FontSize(7.5f).FontColor(accent);
        });
    }

    public static void ComposeMembers(IContainer container, IReadOnlyList<DirectoryMemberCard> members)
    {
        // Every card dimension scales with the count; a scale of 0.5 gives a 25.2 pt thumbnail, a
        // 4 pt gap and about 3.8 pt below each row.
        float scale = ChurchDirectoryBook.MemberScale(members.Count);
        float thumb = 50.4f * scale;
        float gap = 8f * scale;
        float under = 7.5999985f * scale;

        container.Column(column =>
        {
            // Cards are taken in pairs; with an odd count the last right cell is left empty but
            // still takes its share, so the left card keeps its width.
            for (int index = 0; index < members.Count; index += 2)
            {
                var left = members[index];
                var right = index + 1 < members.Count ? members[index + 1] : null;
                column.Item().PaddingBottom(under).Row(row =>
                {
                    row.RelativeItem().Element(cell => MemberCell(cell, left, scale, thumb, gap));
                    // The 18 pt gutter between the two columns is not scaled.
                    row.ConstantItem(18);
                    row.RelativeItem().Element(cell =>
                    {
                        if (right != null)
                        {
                            MemberCell(cell, right, scale, thumb, gap);
                        }
                    });
                });
            }
        });
    }

    // Text scaled to fit wherever the row sizes it; the photo thumbnail is
    // pinned at the (scaled) photo size by a constant item.
    private static void MemberCell(IContainer cell, DirectoryMemberCard member, float scale, float thumb, float gap)
    {
        // MinHeight keeps a row at least as tall as the thumbnail when the card has little text.
        cell.MinHeight(thumb).Row(row =>
        {
            row.RelativeItem().PaddingRight(gap).Column(info =>
            {
                if (!string.IsNullOrWhiteSpace(member.Name))
                    info.Item().ScaleToFit().Text(member.Name.Trim())
                        .Bold().FontSize(18 * scale).LineHeight(1.15f);
                if (!string.IsNullOrWhiteSpace(member.Phone))
                    info.Item().ScaleToFit().Text(member.Phone.Trim())
                        .FontSize(10 * scale).LineHeight(1.15f);
                if (!string.IsNullOrWhiteSpace(member.Email))
                    info.Item().ScaleToFit().Text(member.Email.Trim())
                        .FontSize(10 * scale).LineHeight(1.15f);
            });

            // The photo fills a fixed square of side thumb; FitUnproportionally stretches it to
            // that square regardless of its aspect ratio.
            row.ConstantItem(thumb).Height(thumb).Element(box =>
            {
                if (member.Thumbnail != null && member.Thumbnail.Length > 0)
                {
                    box.Image(member.Thumbnail).FitUnproportionally();
                }
            });
        });
    }

    public static void AddNoticePages(IDocumentContainer container, IReadOnlyList<string> names, string language, string printedOn, string fontFamily)
    {
        // A null or empty list adds no pages at all.
        if (names is null || names.Count == 0)
            return;

        // Forty names per page.
        int total = (names.Count + 40 - 1) / 40;
        for (int pageIndex = 0; pageIndex < total; pageIndex++)
        {
            var slice = new List<string>();
            for (int i = pageIndex * 40; i < names.Count && i < (pageIndex + 1) * 40; i++)
            {
                // Blank entries are skipped but still use up one of the forty places, so a page
                // can show fewer than forty names.
                if (!string.IsNullOrWhiteSpace(names[i]))
                    slice.Add(names[i].Trim());
            }
            // A new slice list is created for each page, so every page lambda keeps its own names.
            container.Page(page => ComposeNotice(page, slice, language, printedOn, fontFamily));
        }
    }

    public static void ComposeNotice(PageDescriptor page, IReadOnlyList<string> names, string language, string printedOn, string fontFamily)
    {
        // printedOn is used here as given for the footer, with no language formatting.
        ApplyBinderLayout(page, printedOn, fontFamily);
        var ink = Color.FromHex("#1A1A1A");

        page.DefaultTextStyle(style => style.FontFamily(Fonts(fontFamily)).FontColor(ink).FontSize(11f));

        page.Content().Column(column =>
        {
            column.Item().Text(ChurchDirectoryBook.RemovedTitle(language)).Bold().FontSize(16);
            foreach (string name in names)
                column.Item().PaddingTop(4).Text(name);
        });
    }
}
