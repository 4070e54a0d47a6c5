// A plain stand-in of the Windows Runtime (WinRT) APIs this program calls: async operations, memory
// streams and buffers, bitmaps, OCR (Windows.Media.Ocr), face finding (Windows.Media.FaceAnalysis) and
// PDF pages (Windows.Data.Pdf). WinRT is part of a Windows host that does not run here: OCR is handed on
// to Debian's Tesseract through the TesseractOCR stand-in in stubs/TesseractOCR (no engine when it is not
// installed), face finding is not supported, and PDF pages are handed on to the PdfiumViewer
// replacement in stubs/PdfiumViewer. Only the members this program calls are here.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Foundation
{
    /// <summary>
    /// These interfaces have no members in this stub, while the WinRT ones expose status,
    /// cancellation and completion members; here the result is reached only through AsTask or
    /// await.
    /// </summary>
    public interface IAsyncInfo
    {
    }

    public interface IAsyncAction : IAsyncInfo
    {
    }

    public interface IAsyncOperation<TResult> : IAsyncInfo
    {
    }

    public interface IAsyncOperationWithProgress<TResult, TProgress> : IAsyncInfo
    {
    }

    /// <summary>A WinRT async call backed by a Task.</summary>
    internal sealed class AsyncAction : IAsyncAction
    {
        public AsyncAction(Task task)
        {
            Task = task;
        }

        public Task Task { get; }
    }

    internal sealed class AsyncOperation<TResult> : IAsyncOperation<TResult>
    {
        public AsyncOperation(Task<TResult> task)
        {
            Task = task;
        }

        public Task<TResult> Task { get; }
    }

    internal sealed class AsyncOperationWithProgress<TResult, TProgress> : IAsyncOperationWithProgress<TResult, TProgress>
    {
        public AsyncOperationWithProgress(Task<TResult> task)
        {
            Task = task;
        }

        public Task<TResult> Task { get; }
    }

    internal static class Async
    {
        public static IAsyncOperation<T> From<T>(Func<T> work) => new AsyncOperation<T>(System.Threading.Tasks.Task.Run(work));

        public static IAsyncOperation<T> Done<T>(T value) => new AsyncOperation<T>(System.Threading.Tasks.Task.FromResult(value));

        public static IAsyncOperation<T> Failed<T>(Exception error)
        {
            var source = new TaskCompletionSource<T>();
            source.SetException(error);
            return new AsyncOperation<T>(source.Task);
        }
    }

    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }

        public double Height { get; set; }
    }
}

namespace System
{
    /// <summary>Task and await support for the WinRT async calls.</summary>
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task AsTask(this IAsyncAction source) => ((AsyncAction)source).Task;

        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source) => ((AsyncOperation<TResult>)source).Task;

        public static Task<TResult> AsTask<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source) =>
            ((AsyncOperationWithProgress<TResult, TProgress>)source).Task;

        public static TaskAwaiter GetAwaiter(this IAsyncAction source) => source.AsTask().GetAwaiter();

        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source) => source.AsTask().GetAwaiter();

        public static TaskAwaiter<TResult> GetAwaiter<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source) =>
            source.AsTask().GetAwaiter();
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        public static IBuffer AsBuffer(this byte[] source) => new global::Windows.Storage.Streams.Buffer(source ?? Array.Empty<byte>());
    }
}

namespace System.IO
{
    /// <summary>
    /// AsStreamForRead gives a copy of the bytes from the current position, so later writes to the
    /// source do not show in it; the real extension gives a stream over the source itself.
    /// </summary>
    public static class WindowsRuntimeStreamExtensions
    {
        /// <summary>The stream's bytes from its current position.</summary>
        public static Stream AsStreamForRead(this IRandomAccessStream source) => ((InMemoryRandomAccessStream)source).ReadRest();
    }
}

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Length { get; }
    }

    internal sealed class Buffer : IBuffer
    {
        public Buffer(byte[] bytes)
        {
            Bytes = bytes;
        }

        public byte[] Bytes { get; }

        public uint Length => (uint)Bytes.Length;
    }

    public interface IOutputStream : IDisposable
    {
    }

    public interface IRandomAccessStream : IOutputStream
    {
        ulong Size { get; }
        void Seek(ulong position);
        IOutputStream GetOutputStreamAt(ulong position);
        IAsyncOperationWithProgress<uint, uint> WriteAsync(IBuffer buffer);
    }

    /// <summary>A random access stream held in memory.</summary>
    public sealed class InMemoryRandomAccessStream : IRandomAccessStream
    {
        private readonly MemoryStream _memory = new MemoryStream();

        public ulong Size => (ulong)_memory.Length;

        public void Seek(ulong position) => _memory.Position = (long)position;

        public IOutputStream GetOutputStreamAt(ulong position)
        {
            _memory.Position = (long)position;
            return this;
        }

        internal void Write(byte[] bytes)
        {
            lock (_memory) _memory.Write(bytes, 0, bytes.Length);
        }

        public IAsyncOperationWithProgress<uint, uint> WriteAsync(IBuffer buffer)
        {
            byte[] bytes = ((Buffer)buffer).Bytes;
            Write(bytes);
            return new AsyncOperationWithProgress<uint, uint>(Task.FromResult((uint)bytes.Length));
        }

        internal byte[] ToArray()
        {
            lock (_memory) return _memory.ToArray();
        }

        internal Stream ReadRest()
        {
            lock (_memory)
            {
                var rest = new MemoryStream();
                _memory.CopyTo(rest);
                rest.Position = 0;
                return rest;
            }
        }

        public void Dispose() => _memory.Dispose();
    }

    public sealed class DataWriter : IDisposable
    {
        private readonly IOutputStream _stream;
        private readonly MemoryStream _pending = new MemoryStream();

        public DataWriter()
        {
        }

        public DataWriter(IOutputStream outputStream)
        {
            _stream = outputStream;
        }

        public void WriteBytes(byte[] value) => _pending.Write(value, 0, value.Length);

        /// <summary>
        /// Bytes reach the target only when it is an InMemoryRandomAccessStream; for any other
        /// output stream they are dropped, while the real writer stores into any output stream.
        /// </summary>
        public IAsyncOperation<uint> StoreAsync()
        {
            byte[] bytes = _pending.ToArray();
            _pending.SetLength(0);
            (_stream as InMemoryRandomAccessStream)?.Write(bytes);
            return Async.Done((uint)bytes.Length);
        }

        public IAsyncOperation<bool> FlushAsync() => Async.Done(true);

        public IOutputStream DetachStream() => _stream;

        public IBuffer DetachBuffer()
        {
            var buffer = new Buffer(_pending.ToArray());
            _pending.SetLength(0);
            return buffer;
        }

        public void Dispose() => _pending.Dispose();
    }
}

namespace Windows.UI
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }
}

namespace Windows.Graphics.Imaging
{
    public enum BitmapPixelFormat
    {
        Unknown = 0,
        Rgba8 = 30,
        Gray8 = 62,
        Bgra8 = 87
    }

    public enum BitmapAlphaMode
    {
        Premultiplied = 0,
        Straight = 1,
        Ignore = 2
    }

    public struct BitmapBounds
    {
        public uint X;
        public uint Y;
        public uint Width;
        public uint Height;
    }

    public static class BitmapEncoder
    {
        public static Guid PngEncoderId { get; } = new Guid("27949969-876a-41d7-9447-568f6a35a4dc");
    }

    /// <summary>Pixels held in memory: a decoded picture keeps its pixels for the OCR engine.</summary>
    public sealed class SoftwareBitmap : IDisposable
    {
        private SoftwareBitmap(BitmapPixelFormat format, int width, int height, System.Drawing.Bitmap picture = null)
        {
            BitmapPixelFormat = format;
            PixelWidth = width;
            PixelHeight = height;
            Picture = picture;
        }

        internal System.Drawing.Bitmap Picture { get; }

        public BitmapPixelFormat BitmapPixelFormat { get; }
        public int PixelWidth { get; }
        public int PixelHeight { get; }

        /// <summary>
        /// The buffer is ignored, so the bitmap has a format and size but no pixels (Picture stays
        /// null); the real call copies the buffer's pixels.
        /// </summary>
        public static SoftwareBitmap CreateCopyFromBuffer(IBuffer source, BitmapPixelFormat format, int width, int height) =>
            new SoftwareBitmap(format, width, height);

        internal static SoftwareBitmap Create(BitmapPixelFormat format, System.Drawing.Image image) => new SoftwareBitmap(format, image.Width, image.Height, new System.Drawing.Bitmap(image));

        public void Dispose() => Picture?.Dispose();
    }

    public sealed class BitmapDecoder
    {
        private readonly byte[] _bytes;

        private BitmapDecoder(byte[] bytes)
        {
            _bytes = bytes;
        }

        public static IAsyncOperation<BitmapDecoder> CreateAsync(IRandomAccessStream stream) =>
            Async.From(() => new BitmapDecoder(((InMemoryRandomAccessStream)stream).ToArray()));

        /// <summary>
        /// The alpha mode is ignored and the pixels are not converted, because the format is only
        /// recorded; the real call converts to the requested format and alpha mode.
        /// </summary>
        public IAsyncOperation<SoftwareBitmap> GetSoftwareBitmapAsync(BitmapPixelFormat pixelFormat, BitmapAlphaMode alphaMode) =>
            Async.From(() =>
            {
                using (var image = System.Drawing.Image.FromStream(new MemoryStream(_bytes)))
                    return SoftwareBitmap.Create(pixelFormat, image);
            });
    }
}

namespace Windows.Media.Ocr
{
    using Windows.Graphics.Imaging;

    public sealed class OcrResult
    {
        public string Text { get; internal set; } = string.Empty;
    }

    /// <summary>Reads a picture's text through the TesseractOCR stand-in (Debian's Tesseract).</summary>
    public sealed class OcrEngine
    {
        private readonly TesseractOCR.Engine _engine;

        private OcrEngine(TesseractOCR.Engine engine)
        {
            _engine = engine;
        }

        /// <summary>Null when Tesseract is not installed on this machine.</summary>
        public static OcrEngine TryCreateFromUserProfileLanguages()
        {
            // Always English, whatever the user profile's languages are, while the real method
            // follows those languages and gives null only when none of them can be recognised.
            try { return new OcrEngine(new TesseractOCR.Engine(null, TesseractOCR.Enums.Language.English)); }
            catch (DllNotFoundException) { return null; }
        }

        public IAsyncOperation<OcrResult> RecognizeAsync(SoftwareBitmap bitmap) => Async.From(() =>
        {
            using (var png = new MemoryStream())
            {
                bitmap.Picture.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                using (var image = TesseractOCR.Pix.Image.LoadFromMemory(png.ToArray()))
                using (var page = _engine.Process(image))
                    return new OcrResult { Text = page.Text.Trim() };
            }
        });
    }
}

namespace Windows.Media.FaceAnalysis
{
    using System.Collections.Generic;
    using Windows.Graphics.Imaging;

    public sealed class DetectedFace
    {
        public BitmapBounds FaceBox { get; internal set; }
    }

    public sealed class FaceDetector
    {
        private FaceDetector()
        {
        }

        /// <summary>False: face finding is not available on this machine.</summary>
        public static bool IsSupported => false;

        /// <summary>
        /// IsSupported is always false and creation always faults with NotSupportedException, while
        /// the real detector can be created wherever face analysis is available.
        /// </summary>
        public static IAsyncOperation<FaceDetector> CreateAsync() =>
            Async.Failed<FaceDetector>(new NotSupportedException("Face detection is not available on this machine."));

        public IAsyncOperation<IList<DetectedFace>> DetectFacesAsync(SoftwareBitmap image) =>
            Async.Done<IList<DetectedFace>>(new List<DetectedFace>());
    }
}

namespace Windows.Data.Pdf
{
    using System.Drawing.Imaging;

    public sealed class PdfPageRenderOptions
    {
        public uint DestinationWidth { get; set; }
        public uint DestinationHeight { get; set; }
        public Guid BitmapEncoderId { get; set; }
        public Windows.UI.Color BackgroundColor { get; set; }
    }

    /// <summary>A PDF read through the PdfiumViewer replacement.</summary>
    public sealed class PdfDocument
    {
        private readonly PdfiumViewer.PdfDocument _document;

        private PdfDocument(PdfiumViewer.PdfDocument document)
        {
            _document = document;
        }

        public uint PageCount => (uint)_document.PageCount;

        /// <summary>
        /// Always false, while the real property tells whether the file was protected by a
        /// password.
        /// </summary>
        public bool IsPasswordProtected => false;

        public static IAsyncOperation<PdfDocument> LoadFromStreamAsync(IRandomAccessStream inputStream) =>
            Async.From(() => new PdfDocument(PdfiumViewer.PdfDocument.Load(new MemoryStream(((InMemoryRandomAccessStream)inputStream).ToArray()))));

        public PdfPage GetPage(uint pageIndex)
        {
            if (pageIndex >= PageCount) throw new ArgumentOutOfRangeException(nameof(pageIndex));
            return new PdfPage(_document, (int)pageIndex);
        }
    }

    public sealed class PdfPage : IDisposable
    {
        private readonly PdfiumViewer.PdfDocument _document;
        private readonly int _index;

        internal PdfPage(PdfiumViewer.PdfDocument document, int index)
        {
            _document = document;
            _index = index;
        }

        public uint Index => (uint)_index;

        /// <summary>The page size in device-independent pixels (96 a inch).</summary>
        public Windows.Foundation.Size Size => new Windows.Foundation.Size(_document.PageSizes[_index].Width * 96.0 / 72.0, _document.PageSizes[_index].Height * 96.0 / 72.0);

        /// <summary>
        /// Does no work here, while the real call prepares the page ahead of rendering.
        /// </summary>
        public IAsyncAction PreparePageAsync() => new AsyncAction(Task.CompletedTask);

        /// <summary>Draws the page as a PNG into the stream.</summary>
        public IAsyncAction RenderToStreamAsync(IRandomAccessStream outputStream, PdfPageRenderOptions options)
        {
            // BitmapEncoderId and BackgroundColor are not used, so the output is always PNG; the
            // real call honours both options.
            return new AsyncAction(Task.Run(() =>
            {
                Windows.Foundation.Size size = Size;
                int width = options != null && options.DestinationWidth > 0 ? (int)options.DestinationWidth : (int)Math.Round(size.Width);
                int height = options != null && options.DestinationHeight > 0 ? (int)options.DestinationHeight : (int)Math.Round(size.Height);
                float dpiX = (float)(width * 72.0 / _document.PageSizes[_index].Width);
                float dpiY = (float)(height * 72.0 / _document.PageSizes[_index].Height);
                using (var image = _document.Render(_index, width, height, dpiX, dpiY, PdfiumViewer.PdfRenderFlags.Annotations))
                using (var png = new MemoryStream())
                {
                    image.Save(png, ImageFormat.Png);
                    ((InMemoryRandomAccessStream)outputStream).Write(png.ToArray());
                }
            }));
        }

        public void Dispose()
        {
        }
    }
}
