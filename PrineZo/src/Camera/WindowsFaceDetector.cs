/*
 * Shrinks a BGR frame so its longer side is at most 1280 pixels, turns it into 8-bit grey on a
 * worker thread, and runs the WinRT face detector on that. A one-slot semaphore lets only one call
 * use the shared detector at a time. Boxes come back as fractions of the image, largest area
 * first, each with a fixed score of 0.9.
 */
using Windows.Graphics.Imaging;
using Windows.Media.FaceAnalysis;
using Windows.Storage.Streams;

namespace PrineZo.Camera;

/// <summary>Finds faces in a frame through WinRT's face detector. Only exists on Windows 10 and up.</summary>
[System.Runtime.Versioning.SupportedOSPlatform("windows10.0.10240.0")]
public sealed class WindowsFaceDetector : IFaceDetector, IDisposable
{
    public const int LongestSide = 1280;

    private readonly FaceDetector _detector;
    private readonly SemaphoreSlim _gate = new(1, 1);

    private WindowsFaceDetector(FaceDetector detector) => _detector = detector;

    public string Name => "Windows";

    /// <summary>Null where the system has no face detector.</summary>
    public static async Task<WindowsFaceDetector?> CreateAsync()
    {
        if (!FaceDetector.IsSupported)
        {
            return null;
        }

        return new WindowsFaceDetector(await FaceDetector.CreateAsync());
    }

    public async Task<IReadOnlyList<FaceBox>> DetectAsync(FramePixels frame, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(frame);
        // A 1920x1080 frame gives a scale of 2/3, so the detector sees 1280x720; smaller frames
        // keep a scale of 1.
        var scale = Math.Min(1.0, (double)LongestSide / Math.Max(frame.Width, frame.Height));
        var w = Math.Max(1, (int)(frame.Width * scale));
        var h = Math.Max(1, (int)(frame.Height * scale));

        // Grey is all the detector needs, and 8 bits a pixel is a quarter of feeding Bgra8.
        var gray = await Task.Run(() => ToGray(frame, w, h), cancellationToken).ConfigureAwait(false);
        // The gate is taken only after the grey conversion, so concurrent calls can convert in
        // parallel and only the detector call is queued.
        await _gate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            using var data = new DataWriter();
            data.WriteBytes(gray);
            using var bitmap = SoftwareBitmap.CreateCopyFromBuffer(data.DetachBuffer(), BitmapPixelFormat.Gray8, w, h);
            var found = await _detector.DetectFacesAsync(bitmap);
            var faces = new List<FaceBox>();
            foreach (var face in found)
            {
                var box = face.FaceBox;
                // Dividing by the scaled w and h gives fractions, which map back onto the
                // full-size frame unchanged.
                faces.Add(new FaceBox(box.X / (double)w, box.Y / (double)h, box.Width / (double)w, box.Height / (double)h, 0.9));
            }

            return faces.OrderByDescending(f => f.Area).ToList();
        }
        finally
        {
            _gate.Release();
        }
    }

    private static byte[] ToGray(FramePixels frame, int w, int h)
    {
        var gray = new byte[w * h];
        var sx = (double)frame.Width / w;
        var sy = (double)frame.Height / h;
        for (var y = 0; y < h; y++)
        {
            // Nearest-neighbour sampling; Math.Min keeps the source row and column inside the
            // frame.
            var row = Math.Min(frame.Height - 1, (int)(y * sy)) * frame.Width;
            for (var x = 0; x < w; x++)
            {
                var o = (row + Math.Min(frame.Width - 1, (int)(x * sx))) * 3;
                // The weights 29, 150 and 77 add up to 256, so the shift by 8 gives a weighted
                // average in 0..255.
                gray[y * w + x] = (byte)((frame.Bgr[o] * 29 + frame.Bgr[o + 1] * 150 + frame.Bgr[o + 2] * 77) >> 8);
            }
        }

        return gray;
    }

    public void Dispose() => _gate.Dispose();
}
