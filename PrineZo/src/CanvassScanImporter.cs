/*
 * Gathers what a review of scanned walk sheets needs and hands it to CanvassScanMatch.Build. That
 * is a catalogue of sheet pages keyed by code, the scanned pages, and one reading per page. Errors
 * while loading saved sheets or opening files are logged and leave an empty or partial input
 * instead of an exception.
 */
namespace PrineZo
{
    public static class CanvassScanImporter
    {
        public static CanvassReviewBatch ReadFiles(System.Collections.Generic.IReadOnlyList<string> files, System.Collections.Generic.IReadOnlyList<CanvassWalkLine> currentStops)
        {
            // Codes are compared ignoring case, so a code read back in lower case still finds its
            // page.
            System.Collections.Generic.Dictionary<string, CanvassSheetPage> catalog = new System.Collections.Generic.Dictionary<string, CanvassSheetPage>(System.StringComparer.OrdinalIgnoreCase);
            foreach (CanvassSheetPage page in CanvassSheetPlan.Pages(currentStops))
            {
                // The single blank page that Pages returns for a walk with no stops has no lines
                // and is left out.
                if (page.Code.Length > 0 && page.Lines.Count > 0)
                {
                    catalog[page.Code] = page;
                }
            }

            // Sheets saved when they were printed take the place of those worked out from the current stops. If they
            // cannot be read, the current stops alone are used.
            try
            {
                foreach (System.Collections.Generic.KeyValuePair<string, CanvassSheetPage> entry in CanvassDatabase.Instance.LoadSheets())
                {
                    catalog[entry.Key] = entry.Value;
                }
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogWarning("Saved walk sheet codes could not be read.", ex);
            }

            System.Collections.Generic.List<CanvassScanPage> pages;
            try
            {
                pages = CanvassScanFiles.Open(files);
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogWarning("Scanned walk sheets could not be opened.", ex);
                pages = new System.Collections.Generic.List<CanvassScanPage>();
            }

            System.Collections.Generic.List<CanvassSheetReading> readings = new System.Collections.Generic.List<CanvassSheetReading>();
            // Exactly one reading is added per page, in the same order, because Build pairs pages
            // and readings by index.
            foreach (CanvassScanPage page in pages)
            {
                CanvassSheetReading reading = CanvassScanAi.Read(page.Jpeg);
                if (reading.Code.Length == 0)
                {
                    // When the image yielded no code, the first code pattern found in the page's
                    // extracted text is used.
                    reading.Code = CanvassSheetPlan.Normalize(page.Text);
                }

                readings.Add(reading);
            }

            return CanvassScanMatch.Build(pages, readings, catalog);
        }
    }
}
