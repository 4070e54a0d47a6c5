/*
 * Turns bulletin content into printable output in two forms. Lines flattens the enabled sections
 * into headed text lines, Sections regroups those lines by section, and MeasureInput packs the
 * sections with the cover details for BulletinLayout.Measure. PdfBytes draws each sheet face that
 * the measurement returns as one page split into equal columns, with one panel per column.
 * WriteDocx ignores panels and writes the same sections as one flowing Word document. Each public
 * method accepts null content and then works as if it were empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Drawing.Wordprocessing;
using QuestPDF.Fluent;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PictureProperties = DocumentFormat.OpenXml.Drawing.Pictures.ShapeProperties;
using QuestPdf = QuestPDF.Fluent;
using QuestPdfInfrastructure = QuestPDF.Infrastructure;

using WordBody = DocumentFormat.OpenXml.Wordprocessing.Body;
using WordDocument = DocumentFormat.OpenXml.Wordprocessing.Document;
using WordDrawing = DocumentFormat.OpenXml.Wordprocessing.Drawing;
using WordParagraph = DocumentFormat.OpenXml.Wordprocessing.Paragraph;
using WordRun = DocumentFormat.OpenXml.Wordprocessing.Run;
using WordText = DocumentFormat.OpenXml.Wordprocessing.Text;
using RunProperties = DocumentFormat.OpenXml.Wordprocessing.RunProperties;
using ParagraphProperties = DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties;
using FontSize = DocumentFormat.OpenXml.Wordprocessing.FontSize;
using Bold = DocumentFormat.OpenXml.Wordprocessing.Bold;
using SpacingBetweenLines = DocumentFormat.OpenXml.Wordprocessing.SpacingBetweenLines;
using Justification = DocumentFormat.OpenXml.Wordprocessing.Justification;
using JustificationValues = DocumentFormat.OpenXml.Wordprocessing.JustificationValues;

namespace PrineZo
{
    /// <summary>
    /// Composes the announcement bulletin: the printed lines, the sheet
    /// measurement, and the PDF/DOCX file output.
    ///
    /// Layout maths (panel counts, page orders, imposition) lives in
    /// <see cref="BulletinLayout"/>; this class only adapts lines to that
    /// model and draws the result.
    /// </summary>
    public static class BulletinDocument
    {
        /// <summary>
        /// Every line that will print, in order, with the section it belongs
        /// to.
        /// </summary>
        public static IReadOnlyList<BulletinPrintedLine> Lines(BulletinContent content)
        {
            List<BulletinPrintedLine> result = new List<BulletinPrintedLine>();

            // Null content yields an empty list, which Sections turns into no sections at all.
            if (content == null) return result;

            // Sections are appended in a fixed order (order, scripture, sermon, prayers,
            // announcements), each only when its Include flag is set, so the printed order never
            // depends on the order of the manual lines.
            if (content.IncludeOrder)
            {
                List<string> orderLines = new List<string>();

                // Template items take precedence: when any exist, OrderLines is ignored. An item
                // with both a title and fixed text contributes two lines, title first, and blank
                // parts are skipped.
                if (content.TemplateItems != null && content.TemplateItems.Count > 0)
                {
                    foreach (BulletinTemplateItem templateItem in content.TemplateItems)
                    {
                        if (!string.IsNullOrWhiteSpace(templateItem?.Title))
                        {
                            orderLines.Add(templateItem.Title.Trim());
                        }

                        if (!string.IsNullOrWhiteSpace(templateItem?.FixedText))
                        {
                            orderLines.Add(templateItem.FixedText.Trim());
                        }
                    }
                }
                else if (content.OrderLines != null)
                {
                    // These are copied as given; AddLines trims them later and drops the blank
                    // ones.
                    orderLines.AddRange(content.OrderLines);
                }

                AddLines(result, "order", content.HeadingOrder, orderLines, content.ManualLines);
            }

            if (content.IncludeScripture)
            {
                List<string> scriptureLines = new List<string>();

                if (!string.IsNullOrWhiteSpace(content.ScriptureText))
                {
                    // The whole scripture text becomes a single line, however long it is.
                    scriptureLines.Add(content.ScriptureText.Trim());
                }

                // Every section receives the full manual list; AddLines keeps only the entries
                // whose section id equals this literal.
                AddLines(result, "scripture", content.HeadingScripture, scriptureLines, content.ManualLines);
            }

            if (content.IncludeSermon)
            {
                List<string> sermonLines = new List<string>();

                if (!string.IsNullOrWhiteSpace(content.SermonTitle))
                {
                    sermonLines.Add(content.SermonTitle.Trim());
                }

                AddLines(result, "sermon", content.HeadingSermon, sermonLines, content.ManualLines);
            }

            if (content.IncludePrayers)
            {
                // Prayer and announcement lists go straight to AddLines, which tolerates a null
                // list.
                AddLines(result, "prayers", content.HeadingPrayers, content.PrayerLines, content.ManualLines);
            }

            if (content.IncludeAnnouncements)
            {
                AddLines(result, "announcements", content.HeadingAnnouncements, content.AnnouncementLines, content.ManualLines);
            }

            return result;
        }

        /// <summary>
        /// The printed lines regrouped into the content sections, for drawing
        /// and the Word document.
        /// </summary>
        public static IReadOnlyList<BulletinSection> Sections(BulletinContent content)
        {
            // Starts a new section whenever the section id differs from the previous line's.
            // Because Lines emits each section's lines together, this yields one section per id,
            // named by the heading carried on its lines. The empty starting id never equals one of
            // the literal ids, so the first line always opens a section.
            List<BulletinSection> sections = new List<BulletinSection>();
            string currentHeading = string.Empty;
            string currentId = string.Empty;
            List<string> current = new List<string>();

            foreach (BulletinPrintedLine line in Lines(content))
            {
                if (!string.Equals(currentId, line.SectionId, StringComparison.Ordinal))
                {
                    // The count check stops the first id change, where nothing has been collected
                    // yet, from adding an empty section.
                    if (current.Count > 0)
                    {
                        sections.Add(new BulletinSection { Heading = currentHeading, Lines = current });
                        current = new List<string>();
                    }

                    currentId = line.SectionId;
                    currentHeading = line.Heading;
                }

                current.Add(line.Text);
            }

            // Flushes the last section, which no later id change would close.
            if (current.Count > 0)
            {
                sections.Add(new BulletinSection { Heading = currentHeading, Lines = current });
            }

            return sections;
        }

        /// <summary>
        /// Adapts the content to the headless measurement model.
        /// </summary>
        public static BulletinMeasureInput MeasureInput(BulletinContent content)
        {
            if (content == null) content = new BulletinContent();

            // Email and website are joined by two spaces and then trimmed, so a missing half
            // leaves no stray spaces. A null email with website "site" gives "  site", which trims
            // to "site"; with both missing the line is empty.
            string contact = (content.Email + "  " + content.Website).Trim();
            // The cover counts only when the file exists at this moment, so a stale path is laid
            // out as if there were no cover.
            bool hasCover = !string.IsNullOrWhiteSpace(content.CoverPath) && File.Exists(content.CoverPath);
            // Any body size below 9 points, including 0 from unset content, is replaced by 11. For
            // example, 8 becomes 11 and 10 stays 10.
            float bodyFloor = content.BodyPoints < 9f ? 11f : content.BodyPoints;

            return new BulletinMeasureInput
            {
                Paper = content.Paper,
                Format = content.Format,
                BodyPoints = bodyFloor,
                ChurchName = content.ChurchName ?? string.Empty,
                DateLine = content.DateLine ?? string.Empty,
                PastorLine = content.PastorLine ?? string.Empty,
                ContactLine = contact,
                HasCover = hasCover,
                Sections = Sections(content)
            };
        }

        public static void WritePdf(BulletinContent content, string outputPath)
        {
            // The whole PDF is built in memory before writing, so a failed render leaves any
            // existing file at the path untouched.
            File.WriteAllBytes(outputPath, PdfBytes(content));
        }

        public static byte[] PdfBytes(BulletinContent content)
        {
            // QuestPDF needs a license type before it generates a document, and this sets it on
            // every call.
            QuestPDF.Settings.License = QuestPDF.Infrastructure.LicenseType.Community;

            if (content == null) content = new BulletinContent();

            // The measurement supplies the body size, the panels and the panels on each sheet
            // face. Page supplies the sheet size in points, its column count and one margin used
            // on all sides.
            BulletinMeasureInput input = MeasureInput(content);
            BulletinFlowResult flow = BulletinLayout.Measure(input);
            (float width, float height, int columns, float margin) = BulletinLayout.Page(input.Paper, input.Format);
            // The margin is taken off both top and bottom. A 792-point sheet with a 36-point
            // margin leaves 720 points for the cover image calculation.
            float printableHeight = height - (margin * 2f);
            float imageHeight = BulletinLayout.CoverImageHeight(input.HasCover, printableHeight);
            string font = string.IsNullOrWhiteSpace(content.FontFamily) ? "Arial" : content.FontFamily;
            // Text is drawn at the size the measurement returns, not at content.BodyPoints, so the
            // drawing matches what was measured.
            float body = flow.BodyPoints;
            // The normalized dpi serves both the cover image and the document-wide raster setting
            // below.
            int dpi = BulletinImageDpi.Normalize(content.ImageDpi);

            byte[] pdf = QuestPdf.Document.Create(container =>
            {
                // One physical page per sheet side, never one page per panel.
                foreach (BulletinSheetFace face in flow.Faces)
                {
                    container.Page(page =>
                    {
                        page.Size(width, height, QuestPdfInfrastructure.Unit.Point);
                        page.Margin(margin, QuestPdfInfrastructure.Unit.Point);
                        page.DefaultTextStyle(style => style.FontSize(body).FontFamily(font));

                        page.Content().Row(row =>
                        {
                            for (int column = 0; column < columns; column++)
                            {
                                // A face may list fewer panels than the page has columns. A
                                // missing slot, or an index outside the panel list, gives a null
                                // panel, and DrawColumn leaves that column blank. With 3 columns
                                // and a face listing panels 4 and 5, the third column gets -1 and
                                // draws empty.
                                int panelIndex = column < face.PanelIndexes.Count ? face.PanelIndexes[column] : -1;
                                BulletinPanel panel = panelIndex >= 0 && panelIndex < flow.Panels.Count ? flow.Panels[panelIndex] : null;

                                // RelativeItem gives each column an equal share of the width
                                // inside the margins.
                                row.RelativeItem().Element(box => DrawColumn(box, panel, content, input, imageHeight, body, dpi));
                            }
                        });
                    });
                }
            }).WithSettings(new QuestPdfInfrastructure.DocumentSettings
            {
                // Rasterise images at the bulletin's print resolution.
                ImageRasterDpi = dpi
            }).GeneratePdf();

            return pdf;
        }

        public static void WriteDocx(BulletinContent content, string outputPath)
        {
            if (content == null) content = new BulletinContent();

            // Removes an earlier export so the package is created at a path with no existing file.
            if (File.Exists(outputPath)) File.Delete(outputPath);

            using (WordprocessingDocument document = WordprocessingDocument.Create(outputPath, WordprocessingDocumentType.Document))
            {
                MainDocumentPart mainPart = document.AddMainDocumentPart();
                WordBody body = new WordBody();
                mainPart.Document = new WordDocument(body);

                // Word font sizes are in half-points, so "56" prints at 28 points, "24" at 12,
                // "22" at 11 and "20" at 10. The church name is written even when blank, unlike
                // the date and pastor lines.
                body.Append(Paragraph(content.ChurchName, true, "56", true));

                if (!string.IsNullOrWhiteSpace(content.DateLine))
                {
                    body.Append(Paragraph(content.DateLine, false, "24", true));
                }

                if (!string.IsNullOrWhiteSpace(content.PastorLine))
                {
                    body.Append(Paragraph(content.PastorLine, false, "22", true));
                }

                // The cover goes after the title lines and before the sections, at a fixed size
                // rather than a measured one.
                TryAppendCover(mainPart, body, content.CoverPath);

                foreach (BulletinSection section in Sections(content))
                {
                    // Section headings are bold 16-point and left aligned. Each line below gets
                    // the same bullet prefix as in the PDF.
                    body.Append(Paragraph(section.Heading, true, "32", false));

                    foreach (string line in section.Lines)
                    {
                        body.Append(Paragraph(PrintedListText.WithBullet(line), false, "22", false));
                    }
                }

                // Joined the same way as MeasureInput's contact line, but written only when at
                // least one part has text.
                if (!string.IsNullOrWhiteSpace(content.Email) || !string.IsNullOrWhiteSpace(content.Website))
                {
                    body.Append(Paragraph((content.Email + "  " + content.Website).Trim(), false, "20", false));
                }

                mainPart.Document.Save();
            }
        }

        private static void AddLines(List<BulletinPrintedLine> target, string sectionId, string heading,
            IEnumerable<string> appLines, IEnumerable<BulletinManualLine> manual)
        {
            // Lines are collected locally so that a section with both sources empty contributes
            // nothing, and a heading never reaches the output without a line under it. Application
            // lines come first, then matching manual lines in their given order, and the Added
            // flag tells the two apart.
            List<BulletinPrintedLine> local = new List<BulletinPrintedLine>();

            if (appLines != null)
            {
                foreach (string text in appLines)
                {
                    // Blank entries are dropped and the rest are trimmed, so "  Hymn  " prints as
                    // "Hymn".
                    if (string.IsNullOrWhiteSpace(text)) continue;

                    local.Add(new BulletinPrintedLine
                    {
                        SectionId = sectionId,
                        Heading = heading ?? string.Empty,
                        Text = text.Trim(),
                        Added = false
                    });
                }
            }

            if (manual != null)
            {
                foreach (BulletinManualLine manualLine in manual)
                {
                    if (manualLine == null) continue;
                    // The comparison is ordinal, so a manual line tagged "Prayers" does not match
                    // "prayers" and is dropped.
                    if (!string.Equals(manualLine.Section, sectionId, StringComparison.Ordinal)) continue;
                    if (string.IsNullOrWhiteSpace(manualLine.Text)) continue;

                    local.Add(new BulletinPrintedLine
                    {
                        SectionId = sectionId,
                        Heading = heading ?? string.Empty,
                        Text = manualLine.Text.Trim(),
                        Added = true
                    });
                }
            }

            if (local.Count > 0) target.AddRange(local);
        }

        private static void DrawColumn(QuestPdfInfrastructure.IContainer box, BulletinPanel panel, BulletinContent content,
            BulletinMeasureInput input, float imageHeight, float body, int dpi)
        {
            // Each column gets 4 points of inner padding, so neighbouring panels stay apart even
            // though the row items have no gap between them.
            box.Padding(4f, QuestPdfInfrastructure.Unit.Point).Column(column =>
            {
                if (panel == null)
                {
                    // An empty panel still gets one empty text item, so the column has content to
                    // lay out.
                    column.Item().Text(string.Empty);
                    return;
                }

                if (panel.IsCover)
                {
                    // The image is drawn only when the cover file existed at measuring time and
                    // the layout granted it height. FitArea scales it to fit that box while
                    // keeping its proportions.
                    if (input.HasCover && imageHeight > 0f)
                    {
                        column.Item().Height(imageHeight, QuestPdfInfrastructure.Unit.Point).Image(content.CoverPath)
                            .WithRasterDpi(dpi)
                            .FitArea();
                    }

                    if (!string.IsNullOrWhiteSpace(input.ChurchName))
                    {
                        // With an 11-point body, the name and the block headings print at 14
                        // points and the contact line at 10.
                        column.Item().Text(input.ChurchName).FontSize(body + 3f).Bold().AlignCenter();
                    }

                    if (!string.IsNullOrWhiteSpace(input.DateLine))
                    {
                        column.Item().Text(input.DateLine).FontSize(body).AlignCenter();
                    }

                    if (!string.IsNullOrWhiteSpace(input.PastorLine))
                    {
                        column.Item().Text(input.PastorLine).FontSize(body).AlignCenter();
                    }

                    if (!string.IsNullOrWhiteSpace(input.ContactLine))
                    {
                        column.Item().Text(input.ContactLine).FontSize(body - 1f).AlignCenter();
                    }
                }

                // A cover panel's blocks are drawn below its cover lines, so a cover panel can
                // also carry section text.
                foreach (BulletinBlock block in panel.Blocks)
                {
                    if (!string.IsNullOrWhiteSpace(block.Heading))
                    {
                        column.Item().PaddingTop(4f, QuestPdfInfrastructure.Unit.Point)
                            .Text(block.Heading).FontSize(body + 3f).Bold();
                    }

                    foreach (string line in block.Lines)
                    {
                        column.Item().Text(PrintedListText.WithBullet(line)).FontSize(body);
                    }
                }
            });
        }

        private static void TryAppendCover(MainDocumentPart main, WordBody body, string path)
        {
            // A blank path or a missing file leaves the document without a cover and raises
            // nothing.
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return;

            try
            {
                // Append runs only after ImageParagraph returns, so a failure while building
                // leaves no partial paragraph in the body.
                body.Append(ImageParagraph(main, path));
            }
            catch (Exception)
            {
                // The bulletin still exports when the cover image cannot be embedded.
            }
        }

        private static WordParagraph ImageParagraph(MainDocumentPart main, string path)
        {
            // Only a .png extension, in any letter case, is stored as PNG; every other extension
            // is stored under the JPEG part type.
            bool isPng = path.EndsWith(".png", StringComparison.OrdinalIgnoreCase);
            ImagePart imagePart = main.AddImagePart(isPng ? ImagePartType.Png : ImagePartType.Jpeg);

            using (FileStream stream = File.OpenRead(path))
            {
                imagePart.FeedData(stream);
            }

            // The relationship id links the Blip below to the stored image bytes.
            string relationshipId = main.GetIdOfPart(imagePart);
            // The box is always 6 by 3 inches whatever the image's own shape, and Stretch with
            // FillRectangle fills it, so the picture is fitted to a 2:1 frame.
            long width = 5486400L; // 6 inches
            long height = 2743200L; // 3 inches in EMU.

            WordDrawing drawing = new WordDrawing(
                new Inline(
                    new DW.Extent { Cx = width, Cy = height },
                    new DW.EffectExtent { LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L },
                    new DW.DocProperties { Id = 1U, Name = "Cover" },
                    new DW.NonVisualGraphicFrameDrawingProperties(new GraphicFrameLocks { NoChangeAspect = true }),
                    new Graphic(
                        new GraphicData(
                            new DocumentFormat.OpenXml.Drawing.Pictures.Picture(
                                new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureProperties(
                                    new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties
                                    {
                                        Id = 0U,
                                        Name = "Cover.jpg"
                                    },
                                    new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureDrawingProperties()),
                                new DocumentFormat.OpenXml.Drawing.Pictures.BlipFill(
                                    new Blip { Embed = relationshipId, CompressionState = BlipCompressionValues.Print },
                                    new Stretch(new FillRectangle())),
                                new PictureProperties(
                                    new Transform2D(
                                        new Offset { X = 0L, Y = 0L },
                                        new Extents { Cx = width, Cy = height }),
                                    new PresetGeometry(new AdjustValueList()) { Preset = ShapeTypeValues.Rectangle }))
                        )
                        { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" })
                )
                {
                    // Zero distances leave no extra gap around the inline image.
                    DistanceFromTop = 0U,
                    DistanceFromBottom = 0U,
                    DistanceFromLeft = 0U,
                    DistanceFromRight = 0U
                });

            return new WordParagraph(new WordRun(drawing));
        }

        private static WordParagraph Paragraph(string text, bool bold, string size, bool center)
        {
            RunProperties runProperties = new RunProperties(new FontSize { Val = size });

            // Bold is inserted first because the run-properties schema lists the bold element
            // before the size element; appending it after FontSize would put them out of schema
            // order.
            if (bold) runProperties.InsertAt(new Bold(), 0);

            // Spacing is in twentieths of a point, so "120" puts 6 points of space above every
            // paragraph.
            ParagraphProperties properties = new ParagraphProperties(new SpacingBetweenLines { Before = "120" });

            if (center) properties.Append(new Justification { Val = JustificationValues.Center });

            return new WordParagraph(
                properties,
                new WordRun(runProperties, new WordText(text ?? string.Empty) { Space = SpaceProcessingModeValues.Preserve }));
        }
    }
}
