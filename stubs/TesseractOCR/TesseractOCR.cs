// A stand-in of the TesseractOCR package (not served by any registry) that hands on to Debian's
// Tesseract: each picture is read by the `tesseract` command (packages tesseract-ocr, tesseract-ocr-eng)
// with the caller's data folder and page-segmentation mode. Making an engine fails when the command is
// not installed. Only the members this program calls are here.
using System;
using System.IO;
using System.Linq;

namespace TesseractOCR.Enums
{
    public enum Language
    {
        English
    }

    public enum EngineMode
    {
        TesseractOnly = 0,
        LstmOnly = 1,
        TesseractAndLstm = 2,
        Default = 3
    }

    public enum PageSegMode
    {
        Auto = 3,
        SingleBlock = 6,
        SingleLine = 7,
        SingleWord = 8
    }
}

namespace TesseractOCR.Pix
{
    public sealed class Image : IDisposable
    {
        private Image(byte[] bytes)
        {
            Bytes = bytes;
        }

        internal byte[] Bytes { get; }

        public static Image LoadFromMemory(byte[] bytes) => new Image(bytes);

        public void Dispose()
        {
        }
    }
}

namespace TesseractOCR
{
    using TesseractOCR.Enums;

    public sealed class Page : IDisposable
    {
        internal Page(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public void Dispose()
        {
        }
    }

    public sealed class Engine : IDisposable
    {
        private readonly string _program;
        private readonly string _dataPath;

        public Engine(string dataPath, Language language, EngineMode engineMode = EngineMode.Default)
        {
            _program = (Environment.GetEnvironmentVariable("PATH") ?? "/usr/bin").Split(':').Select(folder => Path.Combine(folder, "tesseract")).FirstOrDefault(File.Exists)
                ?? throw new DllNotFoundException("Tesseract is not installed (Debian packages tesseract-ocr, tesseract-ocr-eng).");
            _dataPath = dataPath;
        }

        /// <summary>The picture's text as the tesseract command prints it.</summary>
        public Page Process(Pix.Image image, PageSegMode? pageSegMode = null)
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, image.Bytes);
                string arguments = "\"" + file + "\" stdout -l eng" + (pageSegMode.HasValue ? " --psm " + (int)pageSegMode.Value : string.Empty)
                    + (string.IsNullOrEmpty(_dataPath) ? string.Empty : " --tessdata-dir \"" + _dataPath + "\"");
                var start = new System.Diagnostics.ProcessStartInfo(_program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                using (var run = System.Diagnostics.Process.Start(start))
                {
                    var errors = run.StandardError.ReadToEndAsync();
                    string text = run.StandardOutput.ReadToEnd();
                    run.WaitForExit();
                    if (run.ExitCode != 0) throw new InvalidOperationException("Tesseract could not read the picture: " + errors.Result.Trim());
                    return new Page(text);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        public void Dispose()
        {
        }
    }
}
