using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo;

/// <summary>What the update task last did with an update request (status.json under the program's UpdateStaging folder).</summary>
public sealed class UpdateTaskStatus
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    /// <summary>For example "installed", "skipped" or "failed".</summary>
    [JsonPropertyName("state")]
    public string State { get; set; } = string.Empty;

    [JsonPropertyName("version")]
    public string Version { get; set; } = string.Empty;

    [JsonPropertyName("detail")]
    public string Detail { get; set; } = string.Empty;

    [JsonPropertyName("utc")]
    public DateTime Utc { get; set; }

    public string ToJson()
    {
        return JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true });
    }
}
