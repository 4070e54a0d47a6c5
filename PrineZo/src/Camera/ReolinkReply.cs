using System.Text.Json.Nodes;

namespace PrineZo.Camera;

/// <summary>One answer from a Reolink camera's JSON API.</summary>
public sealed class ReolinkReply
{
    public string Command { get; init; } = "";

    /// <summary>0 when the camera did what was asked.</summary>
    public int Code { get; init; }

    /// <summary>The error's rspCode; 0 when there was none.</summary>
    public int ResponseCode { get; init; }

    public string Detail { get; init; } = "";

    public JsonNode? Value { get; init; }

    public JsonNode? Range { get; init; }

    public bool Ok => Code == 0 && ResponseCode == 0;
}
