// A plain stand-in of the TesseractOCR package (not served by any registry). The Tesseract native
// engine is not available here, so making an engine fails and no text is read. Only the members this
// program calls are here.
using System;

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
        private Image()
        {
        }

        public static Image LoadFromMemory(byte[] bytes) => new Image();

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
        private Page()
        {
        }

        public string Text => string.Empty;

        public void Dispose()
        {
        }
    }

    public sealed class Engine : IDisposable
    {
        public Engine(string dataPath, Language language, EngineMode engineMode = EngineMode.Default)
        {
            throw new DllNotFoundException("The Tesseract engine is not available on this machine.");
        }

        public Page Process(Pix.Image image, PageSegMode? pageSegMode = null) => throw new InvalidOperationException("The Tesseract engine is not available on this machine.");

        public void Dispose()
        {
        }
    }
}
