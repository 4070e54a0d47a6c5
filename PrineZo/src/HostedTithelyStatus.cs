/*
 * Result shapes that SendAsync decodes from the status, key-save, connection-test and sync
 * replies; string properties start empty, so a field absent from the JSON reads as an empty
 * string, and an absent count reads as zero.
 */
namespace PrineZo;

public sealed class HostedTithelyStatus
{
    public bool KeysSaved { get; set; }
}

public sealed class HostedTithelySave
{
    public bool Saved { get; set; }
    public string Error { get; set; } = string.Empty;
}

public sealed class HostedTithelyTest
{
    public bool Ok { get; set; }
    public string Message { get; set; } = string.Empty;
}

public sealed class HostedTithelySync
{
    public bool Ok { get; set; }
    public int Imported { get; set; }
    public int Skipped { get; set; }
    public int Unmatched { get; set; }
    public int Reversed { get; set; }
    public int UnknownFunds { get; set; }
    public int ConsecutiveFailures { get; set; }
    public string Message { get; set; } = string.Empty;
}
