using System.Security.Cryptography;

namespace PrineZo.Camera;

/// <summary>
/// Reads the YuNet face finder model LorleVel ships with.
///
/// The model lives next to the app as a base64 text file. Reading it
/// here turns it back into plain ONNX bytes, and every byte is checked
/// against the SHA-256 the model must match before the network sees
/// one, so a damaged or swapped file stops here instead of running
/// inside the ONNX Runtime.
/// </summary>
public static class YuNetModel
{
    /// <summary>
    /// Where the model sits, relative to the app's folder.
    /// </summary>
    public static readonly string RelativePath =
        System.IO.Path.Combine("FaceModels", FileName);

    /// <summary>The model's name on disk, stored as base64 text.</summary>
    public const string FileName = "face_detection_yunet_2023mar.onnx.b64";

    /// <summary>The SHA-256 the model must match, in lowercase hex.</summary>
    public const string Sha256 = "8f2383e4dd3cfbb4553ea8718107fc0423210dc964f9f4280604804ed2552fa4";

    /// <summary>
    /// The size the model reads a frame at. Every answer refers to
    /// points on this square.
    /// </summary>
    public const int InputSize = 640;

    /// <summary>
    /// Load the bytes the network runs, from the copy that ships with
    /// the exe. Throws when the file is missing or does not match its
    /// checksum.
    /// </summary>
    public static byte[] Load(string? folder = null)
    {
        // With no folder given, the app's own folder is used; a folder is passed mainly to read a
        // copy somewhere else.
        string path = System.IO.Path.Combine(folder ?? AppContext.BaseDirectory, RelativePath);
        if (!File.Exists(path))
            throw new InvalidDataException(
                "The face model file " + path + " is missing. Reinstall LorleVel to put it back.");

        // Missing file and bad content both surface as InvalidDataException, which the factory
        // catches to fall back.
        return Decode(File.ReadAllText(path));
    }

    /// <summary>
    /// Turn the file's base64 text into the model bytes and prove
    /// they are the model LorleVel shipped. Any line breaks in the
    /// file are ignored; the checksum covers the bytes inside.
    /// </summary>
    public static byte[] Decode(string base64)
    {
        byte[] bytes;
        try
        {
            // Whitespace is stripped first because Convert.FromBase64String rejects text with
            // stray spaces or line breaks in some positions.
            bytes = Convert.FromBase64String(new string(base64.Where(c => !char.IsWhiteSpace(c)).ToArray()));
        }
        catch (FormatException ex)
        {
            throw new InvalidDataException("The face model text is not base64.", ex);
        }

        // Hex is lowercased to match the constant, and compared ordinally so culture cannot change
        // the result.
        string hash = Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
        if (!string.Equals(hash, Sha256, StringComparison.Ordinal))
            throw new InvalidDataException(
                "The face model does not match its SHA-256 (" + hash + "). It was not loaded.");

        return bytes;
    }
}
