namespace PrineZo;

/// <summary>
/// One version of the picture the person is making: the raw bytes the model returned, the
/// file those bytes were written to, and the prompt that made them.
/// </summary>
public sealed class AiImageVersion
{
    public byte[] Bytes { get; init; } = Array.Empty<byte>();
    public string Path { get; init; } = "";
    public string Prompt { get; init; } = "";
}

/// <summary>
/// Every version of the current picture, with the chosen one marked. The model's bytes are
/// kept here and written back over the version's file before it is handed on, so the file
/// always holds the chosen version.
/// </summary>
public sealed class AiImageSession
{
    private const string Ext = "png";

    private readonly List<AiImageVersion> _versions = new();

    public AiImageSession(string folder)
    {
        // With no folder given, versions are written under the system temp folder.
        Folder = String.IsNullOrWhiteSpace(folder)
            ? Path.Combine(Path.GetTempPath(), "PrineZo", "ai-images")
            : folder;
    }

    public string Folder { get; }
    public IReadOnlyList<AiImageVersion> Versions => _versions;
    public int SelectedIndex { get; private set; } = -1;

    /// <summary>The chosen version, or null when there is none.</summary>
    public AiImageVersion Selected =>
        SelectedIndex < 0 || SelectedIndex >= _versions.Count ? null : _versions[SelectedIndex];

    /// <summary>An index outside the versions changes nothing.</summary>
    public void Select(int index)
    {
        if (index >= 0 && index < _versions.Count)
            SelectedIndex = index;
    }

    /// <summary>
    /// Saves a fresh model result under its own file name (never overwriting an earlier
    /// version) and selects it.
    /// </summary>
    public AiImageVersion Add(byte[] bytes, string prompt)
    {
        if (bytes == null || bytes.Length == 0) return null;
        Directory.CreateDirectory(Folder);

        // The bytes are copied so a later change to the caller's array cannot alter this saved
        // version.
        byte[] copy = new byte[bytes.Length];
        Buffer.BlockCopy(bytes, 0, copy, 0, bytes.Length);

        // A fresh GUID name means no version's file is ever overwritten by a later one.
        string path = Path.Combine(Folder, "ai-" + Guid.NewGuid().ToString("N") + "." + Ext);
        File.WriteAllBytes(path, copy);

        var version = new AiImageVersion { Bytes = copy, Path = path, Prompt = prompt ?? "" };
        _versions.Add(version);
        // A new version is always selected, even if another version was chosen before.
        SelectedIndex = _versions.Count - 1;
        return version;
    }

    /// <summary>
    /// The path to upload. Restores the chosen model bytes over its file first; with no
    /// chosen version the given path is returned.
    /// </summary>
    public string ThumbnailForUpload(string stalePath)
    {
        var chosen = Selected;
        if (chosen == null || chosen.Bytes.Length == 0) return stalePath ?? "";
        Directory.CreateDirectory(Folder);
        // The file is rewritten from memory, so anything that changed it on disk since is undone
        // before upload.
        File.WriteAllBytes(chosen.Path, chosen.Bytes);
        return chosen.Path;
    }
}
