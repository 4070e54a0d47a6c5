namespace PrineZo;

/// <summary>Live progress for a database copy while a copy is running.</summary>
public readonly struct BackupProgress
{
    /// <summary>Which stage is running now, for example "Copying files".</summary>
    public string Phase { get; init; }
    /// <summary>How many stages have finished.</summary>
    public int Completed { get; init; }
    /// <summary>How many stages there are in total.</summary>
    public int Total { get; init; }
    /// <summary>The stage's last message.</summary>
    public string Detail { get; init; }
}
