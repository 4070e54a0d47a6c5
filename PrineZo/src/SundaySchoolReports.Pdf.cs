/*
 * Turns Sunday School report models into US Letter PDFs, returned as byte arrays, using QuestPDF.
 * Each public builder follows the same path. It returns an empty array for null input and calls
 * FormBulletin.ConfigureQuestPDF. It then formats any dates into strings and composes one page
 * definition (header, content, footer) inside Document.Create, which GeneratePdf lays out and
 * serializes. The private helpers at the bottom set the page size, margins and font, and style
 * every table cell, so all sheets share one look. An empty collection prints a localized message
 * instead of a table.
 */
using System;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using PrineZo.Forms;

namespace PrineZo
{
    /// <summary>
    /// Renders the Sunday School report models into PDF bytes with QuestPDF.
    /// </summary>
    public static class SundaySchoolReports
    {
        /// <summary>Builds the class roster PDF (class info, teachers, members).</summary>
        public static byte[] BuildRosterPdf(SundaySchoolRosterDocument roster)
        {
            // A null model gives a zero-length array instead of an exception, so a caller can spot
            // the failure by checking Length == 0 before saving or sending the result.
            if (roster == null)
            {
                return Array.Empty<byte>();
            }

            // Called once per document, before Document.Create, so that whatever QuestPDF setup it
            // does is in place before GeneratePdf lays out the page.
            FormBulletin.ConfigureQuestPDF();
            // Uses the local clock and the current culture's month names: the full month name, the
            // day without a leading zero and a four-digit year.
            string printed = DateTime.Now.ToString("MMMM d, yyyy");

            // The lambdas passed here run while GeneratePdf lays out the document, so they read
            // the roster at generation time rather than at this line.
            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    // All five builders share this helper, so one change to page size, margins or
                    // default font affects every sheet.
                    ConfigureSheet(page);

                    // QuestPDF draws the page header again on every page, so the class name and
                    // print date appear on each page of a long roster.
                    page.Header().Column(column =>
                    {
                        column.Item().Text(text => text.Span(Strings.Gen_Pdf_SsRoster).SemiBold().FontSize(20));
                        // The class name is always printed, even when empty. The next three
                        // optional lines go through AddLine, which drops blank values so no empty
                        // gap is left.
                        column.Item().PaddingTop(4).Text(roster.ClassName).FontSize(16);
                        AddLine(column, roster.Location);
                        AddLine(column, roster.Description);
                        AddLine(column, roster.AgeRange);
                        // Gen_Pdf_Printed is a composite format string, and the formatted print
                        // date fills its {0} slot.
                        column.Item().PaddingTop(2).Text(string.Format(Strings.Gen_Pdf_Printed, printed)).FontSize(10)
                            .FontColor(Colors.Grey.Darken1);
                    });

                    page.Content().PaddingTop(16).Column(column =>
                    {
                        column.Item().Text(text => text.Span(Strings.Gen_Pdf_Teachers).SemiBold().FontSize(14));
                        // Teachers and Members are read without null checks, so the model must
                        // supply non-null collections. An empty list prints a placeholder line
                        // instead of a blank section.
                        if (roster.Teachers.Count == 0)
                        {
                            column.Item().PaddingTop(4).Text(Strings.Gen_Pdf_NoTeachers);
                        }
                        else
                        {
                            foreach (SundaySchoolReportLine teacher in roster.Teachers)
                            {
                                // A null, empty or whitespace-only Detail falls back to the
                                // generic teacher label, so the line never ends with a dangling
                                // dash.
                                string detail = string.IsNullOrWhiteSpace(teacher.Detail) ? Strings.Gen_Pdf_Teacher : teacher.Detail;
                                column.Item().PaddingTop(2).Text(teacher.Name + " — " + detail);
                            }
                        }

                        column.Item().PaddingTop(14).Text(text => text.Span(Strings.Gen_Pdf_Members).SemiBold().FontSize(14));
                        if (roster.Members.Count == 0)
                        {
                            column.Item().PaddingTop(4).Text(Strings.Gen_Pdf_NoMembers);
                        }
                        else
                        {
                            // The same flag controls the column definitions, the header cells and
                            // every body row. They must agree because QuestPDF places table cells
                            // left to right by count. An extra or missing cell would shift every
                            // later value into the wrong column.
                            bool showAge = roster.ShowAge;
                            column.Item().PaddingTop(6).Table(table =>
                            {
                                table.ColumnsDefinition(columns =>
                                {
                                    // Relative columns split whatever width is left after the
                                    // fixed columns. With the age column shown, the 50-point age
                                    // column is taken first, and name, phone and email share the
                                    // rest in a 3:2:3 ratio.
                                    columns.RelativeColumn(3);
                                    if (showAge)
                                    {
                                        columns.ConstantColumn(50);
                                    }

                                    columns.RelativeColumn(2);
                                    columns.RelativeColumn(3);
                                });
                                // A table header is repeated by QuestPDF at the top of each page
                                // when the member table runs past one page.
                                table.Header(header =>
                                {
                                    HeaderCell(header.Cell(), Strings.Gen_Pdf_Name);
                                    if (showAge)
                                    {
                                        HeaderCell(header.Cell(), Strings.Gen_Pdf_Age);
                                    }

                                    HeaderCell(header.Cell(), Strings.Gen_Pdf_Phone);
                                    HeaderCell(header.Cell(), Strings.Gen_Pdf_Email);
                                });
                                foreach (SundaySchoolReportLine member in roster.Members)
                                {
                                    BodyCell(table.Cell(), member.Name);
                                    if (showAge)
                                    {
                                        // For members, the Detail field fills the age column, so
                                        // it should carry the age text when ShowAge is set.
                                        BodyCell(table.Cell(), member.Detail);
                                    }

                                    BodyCell(table.Cell(), member.Phone);
                                    BodyCell(table.Cell(), member.Email);
                                }
                            });
                        }
                    });

                    // The footer shows a label followed by the current page number only. No total
                    // page count is printed.
                    page.Footer().AlignRight().Text(text =>
                    {
                        text.Span(Strings.Gen_Pdf_Page);
                        text.CurrentPageNumber();
                    });
                });
            }).GeneratePdf();
        }

        /// <summary>Builds a single-Sunday roll sheet — blank or pre-filled.</summary>
        public static byte[] BuildRollPdf(SundaySchoolRollDocument roll)
        {
            if (roll == null)
            {
                return Array.Empty<byte>();
            }

            FormBulletin.ConfigureQuestPDF();
            // The session date uses the same long month-name pattern as the roster's print date,
            // in the current culture.
            string sunday = roll.SessionDate.ToString("MMMM d, yyyy");
            // Blank controls both this subtitle and whether the Present and Absent cells below
            // receive any marks.
            string kind = roll.Blank ? Strings.Gen_Pdf_BlankRoll : Strings.Gen_Pdf_FilledRoll;

            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    ConfigureSheet(page);

                    page.Header().Column(column =>
                    {
                        column.Item().Text(text => text.Span(Strings.Gen_Pdf_SsRoll).SemiBold().FontSize(20));
                        column.Item().PaddingTop(4).Text(roll.ClassName).FontSize(16);
                        column.Item().Text(sunday + " — " + kind).FontSize(12);
                        AddLine(column, roll.Location);

                        // With no teachers, this block is left out entirely, unlike the roster,
                        // which prints a "no teachers" line.
                        if (roll.Teachers.Count > 0)
                        {
                            column.Item().PaddingTop(4).Text(text => text.Span(Strings.Gen_Pdf_Teachers).SemiBold().FontSize(12));
                            foreach (SundaySchoolReportLine teacher in roll.Teachers)
                            {
                                string detail = string.IsNullOrWhiteSpace(teacher.Detail) ? Strings.Gen_Pdf_Teacher : teacher.Detail;
                                column.Item().Text(teacher.Name + " — " + detail).FontSize(11);
                            }
                        }
                    });

                    // Element is used here, not Column, because the content area holds only one
                    // child: either the message or the table. The early return stops the lambda
                    // after placing the text, so a table is never added to the same container.
                    page.Content().PaddingTop(16).Element(content =>
                    {
                        if (roll.Rows.Count == 0)
                        {
                            content.Text(Strings.Gen_Pdf_NoMembers);
                            return;
                        }

                        content.Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                // The name column takes all the width left after the two fixed
                                // 80-point mark columns.
                                columns.RelativeColumn(4);
                                columns.ConstantColumn(80);
                                columns.ConstantColumn(80);
                            });
                            table.Header(header =>
                            {
                                HeaderCell(header.Cell(), Strings.Gen_Pdf_Name);
                                HeaderCell(header.Cell(), Strings.Gen_Pdf_Present);
                                HeaderCell(header.Cell(), Strings.Gen_Pdf_Absent);
                            });
                            foreach (SundaySchoolReportLine row in roll.Rows)
                            {
                                BodyCell(table.Cell(), row.Name);
                                // For a filled sheet, exactly one of the two mark cells gets an X.
                                // If row.Present is true, the X lands under Present; if false, it
                                // lands under Absent. On a blank sheet both cells stay empty, to
                                // be marked by hand.
                                MarkCell(table.Cell(), roll.Blank ? string.Empty : (row.Present ? "X" : string.Empty));
                                MarkCell(table.Cell(), roll.Blank ? string.Empty : (row.Present ? string.Empty : "X"));
                            }
                        });
                    });

                    page.Footer().AlignRight().Text(text =>
                    {
                        text.Span(Strings.Gen_Pdf_Page);
                        text.CurrentPageNumber();
                    });
                });
            }).GeneratePdf();
        }

        /// <summary>Builds the attendance report over an inclusive Sunday range.</summary>
        public static byte[] BuildRangePdf(SundaySchoolRangeDocument report)
        {
            if (report == null)
            {
                return Array.Empty<byte>();
            }

            FormBulletin.ConfigureQuestPDF();
            // Both ends are formatted with the long month-name pattern and joined with an en dash
            // to form a single subtitle line.
            string range = report.Start.ToString("MMMM d, yyyy") + " – " + report.End.ToString("MMMM d, yyyy");

            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    ConfigureSheet(page);

                    page.Header().Column(column =>
                    {
                        column.Item().Text(text => text.Span(Strings.Gen_Pdf_SsAttendance).SemiBold().FontSize(20));
                        column.Item().PaddingTop(4).Text(report.ClassName).FontSize(16);
                        column.Item().Text(range).FontSize(12);
                    });

                    page.Content().PaddingTop(16).Column(column =>
                    {
                        column.Item().Text(text => text.Span(Strings.Gen_Pdf_People).SemiBold().FontSize(14));
                        // People and Sessions are handled independently, so one section can show
                        // its "none" message while the other still renders a table.
                        if (report.People.Count == 0)
                        {
                            column.Item().PaddingTop(4).Text(Strings.Gen_Pdf_NoAttendance);
                        }
                        else
                        {
                            column.Item().PaddingTop(6).Table(table =>
                            {
                                table.ColumnsDefinition(columns =>
                                {
                                    // The name column shares the leftover width, while the three
                                    // numeric columns are each fixed at 70 points.
                                    columns.RelativeColumn(4);
                                    columns.ConstantColumn(70);
                                    columns.ConstantColumn(70);
                                    columns.ConstantColumn(70);
                                });
                                table.Header(header =>
                                {
                                    HeaderCell(header.Cell(), Strings.Gen_Pdf_Name);
                                    HeaderCell(header.Cell(), Strings.Gen_Pdf_Present);
                                    HeaderCell(header.Cell(), Strings.Gen_Pdf_Sessions);
                                    HeaderCell(header.Cell(), Strings.Gen_Pdf_Percent);
                                });
                                foreach (SundaySchoolRangePerson person in report.People)
                                {
                                    BodyCell(table.Cell(), person.Name);
                                    // The counts are rendered with their default ToString, so no
                                    // thousands separators or padding are added.
                                    BodyCell(table.Cell(), person.PresentCount.ToString());
                                    BodyCell(table.Cell(), person.SessionCount.ToString());
                                    // Percent is computed by the model and printed through its
                                    // default string conversion with a literal percent sign
                                    // appended. For example, a value of 75 prints as "75%".
                                    BodyCell(table.Cell(), person.Percent + "%");
                                }
                            });
                        }

                        // The Gen_Pdf_Sessions label serves both as this section heading and as a
                        // column header in the people table above.
                        column.Item().PaddingTop(16).Text(text => text.Span(Strings.Gen_Pdf_Sessions).SemiBold().FontSize(14));
                        if (report.Sessions.Count == 0)
                        {
                            column.Item().PaddingTop(4).Text(Strings.Gen_Pdf_NoSessions);
                        }
                        else
                        {
                            column.Item().PaddingTop(6).Table(table =>
                            {
                                table.ColumnsDefinition(columns =>
                                {
                                    // A fixed 110-point date column holds the yyyy-MM-dd text
                                    // without wrapping.
                                    columns.ConstantColumn(110);
                                    columns.RelativeColumn(3);
                                    columns.ConstantColumn(70);
                                    columns.ConstantColumn(70);
                                });
                                table.Header(header =>
                                {
                                    HeaderCell(header.Cell(), Strings.Gen_Pdf_Date);
                                    HeaderCell(header.Cell(), Strings.Gen_Pdf_Class);
                                    HeaderCell(header.Cell(), Strings.Gen_Pdf_Present);
                                    HeaderCell(header.Cell(), Strings.Gen_Pdf_HeadCount);
                                });
                                foreach (SundaySchoolRangeSession session in report.Sessions)
                                {
                                    // Session dates use the ISO yyyy-MM-dd pattern rather than the
                                    // long header format. This keeps the column narrow and sorts
                                    // correctly as text.
                                    BodyCell(table.Cell(), session.SessionDate.ToString("yyyy-MM-dd"));
                                    BodyCell(table.Cell(), session.ClassName);
                                    BodyCell(table.Cell(), session.PresentCount.ToString());
                                    BodyCell(table.Cell(), session.HeadCount.ToString());
                                }
                            });
                        }
                    });

                    page.Footer().AlignRight().Text(text =>
                    {
                        text.Span(Strings.Gen_Pdf_Page);
                        text.CurrentPageNumber();
                    });
                });
            }).GeneratePdf();
        }

        /// <summary>Builds the absentee sheet: named people who keep missing.</summary>
        public static byte[] BuildAbsenteePdf(SundaySchoolAbsenteeDocument report)
        {
            if (report == null)
            {
                return Array.Empty<byte>();
            }

            FormBulletin.ConfigureQuestPDF();
            // Gen_Pdf_AbsenceRule receives AbsentAtLeast as {0} and OfLastSundays as {1}, stating
            // the threshold that decided who appears on the sheet.
            string rule = string.Format(Strings.Gen_Pdf_AbsenceRule, report.AbsentAtLeast, report.OfLastSundays);

            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    ConfigureSheet(page);

                    page.Header().Column(column =>
                    {
                        column.Item().Text(text => text.Span(Strings.Gen_Pdf_SsAbsentees).SemiBold().FontSize(20));
                        column.Item().PaddingTop(4).Text(report.ClassName).FontSize(16);
                        column.Item().Text(rule).FontSize(12);
                    });

                    page.Content().PaddingTop(16).Element(content =>
                    {
                        // An empty result prints the "no absentees" message in place of the table,
                        // using the same early-return pattern as the roll sheet.
                        if (report.Rows.Count == 0)
                        {
                            content.Text(Strings.Gen_Pdf_NoAbsentees);
                            return;
                        }

                        content.Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                columns.RelativeColumn(3);
                                columns.RelativeColumn(2);
                                // The absent column is fixed at 70 points to fit a short "x of y"
                                // style count. The other columns share the remaining width in a
                                // 3:2:2:3 ratio.
                                columns.ConstantColumn(70);
                                columns.RelativeColumn(2);
                                columns.RelativeColumn(3);
                            });
                            table.Header(header =>
                            {
                                HeaderCell(header.Cell(), Strings.Gen_Pdf_Name);
                                HeaderCell(header.Cell(), Strings.Gen_Pdf_Class);
                                HeaderCell(header.Cell(), Strings.Gen_Pdf_Absent);
                                HeaderCell(header.Cell(), Strings.Gen_Pdf_Phone);
                                HeaderCell(header.Cell(), Strings.Gen_Pdf_Email);
                            });
                            foreach (SundaySchoolAbsentee row in report.Rows)
                            {
                                BodyCell(table.Cell(), row.Name);
                                BodyCell(table.Cell(), row.ClassName);
                                // Gen_Pdf_OfCount receives each person's AbsentCount as {0} and
                                // SundayCount as {1}, so both numbers share a single cell.
                                BodyCell(table.Cell(), string.Format(Strings.Gen_Pdf_OfCount, row.AbsentCount, row.SundayCount));
                                BodyCell(table.Cell(), row.Phone);
                                BodyCell(table.Cell(), row.Email);
                            }
                        });
                    });

                    page.Footer().AlignRight().Text(text =>
                    {
                        text.Span(Strings.Gen_Pdf_Page);
                        text.CurrentPageNumber();
                    });
                });
            }).GeneratePdf();
        }

        /// <summary>Builds the not-yet-enrolled list.</summary>
        public static byte[] BuildNotEnrolledPdf(SundaySchoolNotEnrolledDocument report)
        {
            if (report == null)
            {
                return Array.Empty<byte>();
            }

            FormBulletin.ConfigureQuestPDF();

            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    ConfigureSheet(page);

                    page.Header().Column(column =>
                    {
                        column.Item().Text(text => text.Span(Strings.Gen_Pdf_SsNotEnrolled).SemiBold().FontSize(20));
                        column.Item().PaddingTop(4).Text(report.ClassName).FontSize(16);
                    });

                    page.Content().PaddingTop(16).Element(content =>
                    {
                        // An empty list means nobody is left to enroll, so a message replaces the
                        // table.
                        if (report.Rows.Count == 0)
                        {
                            content.Text(Strings.Gen_Pdf_EveryoneEnrolled);
                            return;
                        }

                        content.Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                columns.RelativeColumn(3);
                                columns.RelativeColumn(2);
                                // The age column matches the roster's 50-point age column. AgeText
                                // is printed as given, so its format comes entirely from the
                                // model.
                                columns.ConstantColumn(50);
                                columns.RelativeColumn(2);
                                columns.RelativeColumn(3);
                            });
                            table.Header(header =>
                            {
                                HeaderCell(header.Cell(), Strings.Gen_Pdf_Name);
                                HeaderCell(header.Cell(), Strings.Gen_Pdf_Family);
                                HeaderCell(header.Cell(), Strings.Gen_Pdf_Age);
                                HeaderCell(header.Cell(), Strings.Gen_Pdf_Phone);
                                HeaderCell(header.Cell(), Strings.Gen_Pdf_Email);
                            });
                            foreach (SundaySchoolNotEnrolled row in report.Rows)
                            {
                                BodyCell(table.Cell(), row.Name);
                                BodyCell(table.Cell(), row.FamilyName);
                                BodyCell(table.Cell(), row.AgeText);
                                BodyCell(table.Cell(), row.Phone);
                                BodyCell(table.Cell(), row.Email);
                            }
                        });
                    });

                    page.Footer().AlignRight().Text(text =>
                    {
                        text.Span(Strings.Gen_Pdf_Page);
                        text.CurrentPageNumber();
                    });
                });
            }).GeneratePdf();
        }

        /// <summary>
        /// Sets Letter size, a 0.6-inch margin on every side, and a 12-point default in
        /// OutputFonts.DocumentFamily. The explicit FontSize calls in the builders override that
        /// size only for the text they style.
        /// </summary>
        private static void ConfigureSheet(PageDescriptor page)
        {
            page.Size(PageSizes.Letter);
            page.Margin(0.6f, Unit.Inch);
            page.DefaultTextStyle(style => style.FontSize(12).FontFamily(OutputFonts.DocumentFamily));
        }

        /// <summary>
        /// Adds a plain line to the column only when the text is not null, empty or whitespace.
        /// </summary>
        private static void AddLine(ColumnDescriptor column, string line)
        {
            if (!string.IsNullOrWhiteSpace(line))
            {
                column.Item().Text(line);
            }
        }

        /// <summary>
        /// In QuestPDF's fluent chain each call wraps the ones after it. Because Background comes
        /// before Padding, the grey fill covers the padded area as well as the text.
        /// </summary>
        private static void HeaderCell(IContainer cell, string text)
        {
            cell.Background(Colors.Grey.Lighten2).Border(0.5f).BorderColor(Colors.Grey.Medium)
                .Padding(4).Text(text).SemiBold();
        }

        /// <summary>
        /// Null text becomes an empty string. The 22-point minimum height keeps rows a steady size
        /// even when every value is empty.
        /// </summary>
        private static void BodyCell(IContainer cell, string text)
        {
            cell.Border(0.5f).BorderColor(Colors.Grey.Lighten1).Padding(4).MinHeight(22).Text(text ?? string.Empty);
        }

        /// <summary>
        /// Compared with body cells, the border is heavier (1 point instead of 0.5) and the minimum
        /// height taller (28 points). The mark is centered, giving a clear box to tick by hand on
        /// blank roll sheets.
        /// </summary>
        private static void MarkCell(IContainer cell, string mark)
        {
            cell.Border(1).BorderColor(Colors.Grey.Medium).Padding(4).MinHeight(28).AlignCenter().Text(mark ?? string.Empty);
        }
    }
}
