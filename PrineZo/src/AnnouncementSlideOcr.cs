/*
 * Reads the visible text of one image file through Windows OCR. ReadFileAsync screens the path and
 * turns any exception into an empty string, so callers get text or "" and never null. ReadAsync
 * copies the file bytes into an in-memory WinRT stream, decodes them to a BGRA8 premultiplied
 * SoftwareBitmap, and hands that bitmap to an engine built for the user's profile languages. It
 * also returns "" when no such engine exists or recognition yields no text.
 */
using System;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Media.Ocr;
using Windows.Storage.Streams;

namespace PrineZo
{
    /// <summary>
    /// Reads the visible text from one rendered slide PNG. The renderer persists the
    /// finished image before this is called, so Office is no longer needed.
    /// </summary>
    public static class AnnouncementSlideOcr
    {
        public static async Task<string> ReadFileAsync(string? path)
        {
            // A blank path or a missing file returns "" before any WinRT object is created.
            if (string.IsNullOrWhiteSpace(path) || !System.IO.File.Exists(path)) { return string.Empty; }

            try { return await ReadAsync(path).ConfigureAwait(false); }
            catch (Exception) { return string.Empty; }
        }

        [SupportedOSPlatform("windows10.0.10240.0")]
        private static async Task<string> ReadAsync(string path)
        {
            // This yields null when none of the user's profile languages supports OCR, and the
            // method then reports no text.
            OcrEngine? engine = OcrEngine.TryCreateFromUserProfileLanguages();
            if (engine is null) { return string.Empty; }

            byte[] data = System.IO.File.ReadAllBytes(path);
            using InMemoryRandomAccessStream stream = new InMemoryRandomAccessStream();
            using (DataWriter writer = new DataWriter(stream.GetOutputStreamAt(0)))
            {
                writer.WriteBytes(data);
                await writer.StoreAsync().AsTask().ConfigureAwait(false);
                await writer.FlushAsync().AsTask().ConfigureAwait(false);
                // Detaching keeps the writer's disposal from closing the stream that the decoder
                // still has to read.
                writer.DetachStream();
            }

            // Writing left the position at the end, so the stream is rewound before decoding.
            stream.Seek(0);
            BitmapDecoder decoder = await BitmapDecoder.CreateAsync(stream).AsTask().ConfigureAwait(false);
            SoftwareBitmap bitmap = await decoder
                .GetSoftwareBitmapAsync(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied)
                .AsTask()
                .ConfigureAwait(false);

            try
            {
                OcrResult result = await engine.RecognizeAsync(bitmap).AsTask().ConfigureAwait(false);
                return result.Text ?? string.Empty;
            }
            finally
            {
                bitmap.Dispose();
            }
        }
    }
}
