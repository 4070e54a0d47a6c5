/*
 * Runs Tesseract over one PNG read as a single line of English text, returning the trimmed text,
 * or an empty string when there is no image, no eng.traineddata in the tessdata folder beside the
 * app, or the read fails.
 */
using TesseractOCR;
using TesseractOCR.Enums;

namespace PrineZo
{
    public static class ClerkRollOcr
    {
        public static string Read(byte[] png)
        {
            if (png == null || png.Length == 0)
            {
                return string.Empty;
            }

            string tess = Path.Combine(System.AppContext.BaseDirectory, "tessdata");
            string pack = Path.Combine(tess, "eng.traineddata");
            if (File.Exists(pack) == false)
            {
                return string.Empty;
            }

            Engine engine = null;
            try
            {
                // TESSDATA_PREFIX is set process-wide to the same folder first; a fresh engine is
                // built per call and disposed in finally even on failure.
                System.Environment.SetEnvironmentVariable("TESSDATA_PREFIX", tess);
                engine = new Engine(tess, Language.English, EngineMode.Default);
                using var image = TesseractOCR.Pix.Image.LoadFromMemory(png);
                using var page = engine.Process(image, PageSegMode.SingleLine);
                return (page.Text ?? string.Empty).Trim();
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogError("A sign-in line could not be read. The clerk can type the name.", ex);
                return string.Empty;
            }
            finally
            {
                engine?.Dispose();
            }
        }
    }
}
