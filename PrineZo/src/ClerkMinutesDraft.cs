/*
 * Builds a Word document in memory. It writes the church name, title and time, then attendance
 * when it has text, then one paragraph per DraftLine. Every paragraph is a single Segoe UI run
 * whose size is given in half-points. Headings are bold and larger.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace PrineZo
{
    /// <summary>Creates a word-processor draft.</summary>
    public static class ClerkMinutesDraft
    {
        public static byte[] Build(string church,
                                   string title,
                                   string when,
                                   string attendance,
                                   IReadOnlyList<DraftLine> lines)
        {
            using MemoryStream stream = new();
            // The document must be disposed before ToArray, so the package is written into the
            // stream. This is why the using block closes before the return.
            using (WordprocessingDocument document = WordprocessingDocument.Create(
                       stream,
                       WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = document.AddMainDocumentPart();
                Body body = new();
                main.Document = new Document(body);

                // Sizes are half-points: "44" is 22 pt, "36" is 18 pt, "24" is 12 pt and "28" is
                // 14 pt.
                body.Append(Paragraph(church ?? string.Empty, true, "44"));
                body.Append(Paragraph(title ?? string.Empty, true, "36"));
                body.Append(Paragraph(when ?? string.Empty, false, "24"));
                if (!string.IsNullOrWhiteSpace(attendance))
                    body.Append(Paragraph(attendance, false, "24"));

                foreach (DraftLine line in lines)
                    body.Append(Paragraph(line.Text ?? string.Empty,
                                          line.Heading,
                                          line.Heading ? "28" : "24"));
                main.Document.Save();
            }
            return stream.ToArray();
        }

        private static Paragraph Paragraph(string text, bool bold, string halfPoints)
        {
            Run run = new();
            RunProperties properties = new(
                new RunFonts { Ascii = "Segoe UI", HighAnsi = "Segoe UI" },
                new FontSize { Val = halfPoints },
                new FontSizeComplexScript { Val = halfPoints });
            // Index 1 puts Bold after RunFonts and before FontSize, matching the element order the
            // WordprocessingML schema requires inside run properties.
            if (bold) properties.InsertAt(new Bold(), 1);
            run.Append(properties);
            // Preserve keeps leading, trailing and repeated spaces that Word would otherwise
            // collapse.
            run.Append(new Text(text) { Space = SpaceProcessingModeValues.Preserve });
            return new Paragraph(run);
        }
    }

    public sealed class DraftLine
    {
        public bool Heading { get; init; }
        public string Text { get; init; } = string.Empty;
    }
}
