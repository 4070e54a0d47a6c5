using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;

namespace PrineZo.Camera;

/// <summary>
/// Finds faces with YuNet running in the ONNX Runtime.
///
/// The model is a small neural network trained to draw a box and find
/// five points on every face it sees in a picture. It runs on the CPU,
/// with no extra install.
///
/// This class draws the camera frame on the model's square, decodes
/// the three steps, and lifts each box back onto the picture the
/// camera sent.
/// </summary>
public sealed class YuNetFaceDetector : IFaceDetector, IDisposable
{
    /// <summary>The least confidence a square can have: the geometric mean of cls and obj.</summary>
    public const double MinScore = 0.6;

    private readonly InferenceSession _session;
    private readonly string _inputName;

    public YuNetFaceDetector() : this(YuNetModel.Load())
    {
    }

    /// <param name="model">The ONNX model bytes.</param>
    public YuNetFaceDetector(byte[] model)
    {
        // The options are only needed while the session is built, so they are disposed straight
        // after.
        using var options = new SessionOptions
        {
            GraphOptimizationLevel = GraphOptimizationLevel.ORT_ENABLE_ALL,
            // Half the cores, between one and four.
            IntraOpNumThreads = Math.Clamp(Environment.ProcessorCount / 2, 1, 4),
            // Warnings and above only.
            LogSeverityLevel = OrtLoggingLevel.ORT_LOGGING_LEVEL_WARNING
        };
        _session = new InferenceSession(model, options);
        // The model has one input; its name is read from the model rather than written here.
        _inputName = _session.InputMetadata.Keys.First();
    }

    public string Name => "YuNet";

    public Task<IReadOnlyList<FaceBox>> DetectAsync(
        FramePixels frame, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(frame);
        // Inference runs off the calling thread; a token cancelled before it starts skips the run.
        return Task.Run<IReadOnlyList<FaceBox>>(() => Detect(frame, cancellationToken), cancellationToken);
    }

    /// <summary>
    /// Every square the network is at least <see cref="MinScore"/> sure
    /// of, decoded and clamped onto the picture.
    /// </summary>
    private List<FaceBox> Detect(FramePixels frame,
        CancellationToken cancellationToken)
    {
        int size = YuNetModel.InputSize;
        var input = YuNetDecoder.ToInput(frame, size, out double scale);
        // Checked after the resize and before the costlier network run.
        cancellationToken.ThrowIfCancellationRequested();

        var tensor = new DenseTensor<float>(input, [1, 3, size, size]);
        using var results = _session.Run(new[] { NamedOnnxValue.CreateFromTensor(_inputName, tensor) });
        // Arrays are copied out here because the results are disposed when this method ends.
        var outputs = results.ToDictionary(r => r.Name, r => r.AsTensor<float>().ToArray(),
            StringComparer.Ordinal);

        var faces = new List<FaceBox>();
        foreach (int stride in YuNetDecoder.Strides)
        {
            // All four outputs must exist for every stride, or the whole answer is rejected.
            if (!outputs.TryGetValue("cls_" + stride, out var cls) ||
                !outputs.TryGetValue("obj_" + stride, out var obj) ||
                !outputs.TryGetValue("bbox_" + stride, out var bbox) ||
                !outputs.TryGetValue("kps_" + stride, out var kps))
                throw new InvalidDataException(
                    "The face model answer is missing the step " + stride + " values.");

            faces.AddRange(YuNetDecoder.DecodeStride(stride, size, cls, obj, bbox, kps,
                scale, frame.Width, frame.Height, MinScore));
        }

        // Boxes from all three strides are merged before overlaps are removed, so one face seen at
        // two strides counts once.
        return YuNetDecoder.Finish(faces);
    }

    public void Dispose() => _session.Dispose();
}
