using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo;

/// <summary>One scene rule: when the live slide matches Text in the Kind field, OBS shows Scene.</summary>
public sealed class ObsSceneRule
{
    public ObsSceneMatchKind Kind { get; init; }
    public string Text { get; init; } = "";
    public string Scene { get; init; } = "";
}

/// <summary>The OBS scene rules set on ProPresenter Setup, and the last switch they made.</summary>
public sealed class ObsScenePlan
{
    private static readonly JsonSerializerOptions Json = new()
    {
        PropertyNameCaseInsensitive = true,
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    public bool AutoSwitch { get; set; }

    /// <summary>Scene when a slide matches no rule; empty leaves OBS as it is.</summary>
    public string DefaultScene { get; set; } = "";

    /// <summary>Scene when ProPresenter's slide is cleared; empty leaves OBS as it is.</summary>
    public string ClearedScene { get; set; } = "";

    public List<ObsSceneRule> Rules { get; set; } = new();

    public ObsSceneSwitchRecord? LastSwitch { get; set; }

    public string ToJson() => JsonSerializer.Serialize(this, Json);

    /// <summary>A plan from its JSON; blank or unreadable text gives an empty plan.</summary>
    public static ObsScenePlan FromJson(string json)
    {
        try
        {
            var plan = string.IsNullOrWhiteSpace(json) ? null : JsonSerializer.Deserialize<ObsScenePlan>(json, Json);
            plan ??= new ObsScenePlan();
            plan.DefaultScene ??= "";
            plan.ClearedScene ??= "";
            plan.Rules = (plan.Rules ?? new List<ObsSceneRule>()).Where(rule => rule != null).ToList();
            return plan;
        }
        catch (JsonException)
        {
            return new ObsScenePlan();
        }
    }
}

/// <summary>A scene change the watcher made.</summary>
public sealed class ObsSceneSwitchRecord
{
    public DateTimeOffset At { get; init; }
    public ObsSceneMatchKind Kind { get; init; }
    public string Text { get; init; } = "";
    public string Scene { get; init; } = "";
    public ObsSceneSwitchReason Reason { get; init; }
}

/// <summary>What the rules want OBS to show for one slide. <see cref="Hold"/> wants no change.</summary>
public sealed class ObsSceneDecision
{
    public static readonly ObsSceneDecision Hold = new();

    public ObsSceneMatchKind Kind { get; init; }
    public string Text { get; init; } = "";
    public string Scene { get; init; } = "";
    public ObsSceneSwitchReason Reason { get; init; }

    public bool IsHold => Reason == ObsSceneSwitchReason.None || string.IsNullOrEmpty(Scene);
}

/// <summary>Matches the live ProPresenter slide against the scene rules.</summary>
public static class ObsSceneMatcher
{
    /// <summary>
    /// The first rule that matches, in the order they were set: names, groups and labels match
    /// whole (case ignored), slide text matches any part. A cleared slide takes the cleared scene;
    /// a slide no rule matches takes the default scene. Without such a scene nothing changes.
    /// </summary>
    public static ObsSceneDecision Match(ProPresenterSlideSnapshot slide, ObsScenePlan plan)
    {
        if (slide == null || plan == null)
        {
            return ObsSceneDecision.Hold;
        }

        if (slide.Cleared)
        {
            return string.IsNullOrWhiteSpace(plan.ClearedScene)
                ? ObsSceneDecision.Hold
                : new ObsSceneDecision { Scene = plan.ClearedScene.Trim(), Reason = ObsSceneSwitchReason.Cleared };
        }

        foreach (var rule in plan.Rules ?? new List<ObsSceneRule>())
        {
            if (rule == null || string.IsNullOrWhiteSpace(rule.Text) || string.IsNullOrWhiteSpace(rule.Scene))
            {
                continue;
            }

            if (Matches(rule, slide))
            {
                return new ObsSceneDecision { Kind = rule.Kind, Text = rule.Text.Trim(), Scene = rule.Scene.Trim(), Reason = ObsSceneSwitchReason.Rule };
            }
        }

        return string.IsNullOrWhiteSpace(plan.DefaultScene)
            ? ObsSceneDecision.Hold
            : new ObsSceneDecision { Scene = plan.DefaultScene.Trim(), Reason = ObsSceneSwitchReason.Default };
    }

    /// <summary>Holds unless ProPresenter is the source in use and the read of the slide was certain.</summary>
    public static ObsSceneDecision Gate(ObsSceneDecision decision, bool proPresenterSelected, bool unsure)
    {
        if (decision == null || !proPresenterSelected || unsure)
        {
            return ObsSceneDecision.Hold;
        }

        return decision;
    }

    private static bool Matches(ObsSceneRule rule, ProPresenterSlideSnapshot slide)
    {
        var text = rule.Text.Trim();
        switch (rule.Kind)
        {
            case ObsSceneMatchKind.PresentationName:
                return Same(slide.PresentationName, text);
            case ObsSceneMatchKind.PlaylistName:
                return Same(slide.PlaylistName, text);
            case ObsSceneMatchKind.SlideGroupOrLabel:
                return Same(slide.GroupName, text) || Same(slide.Label, text);
            default:
                return (slide.SlideText ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }

    private static bool Same(string value, string text) =>
        string.Equals((value ?? "").Trim(), text, StringComparison.OrdinalIgnoreCase);
}

/// <summary>
/// Keeps the watcher from resending: the newest decision waits until it is due, a scene already
/// shown is not sent again, and a scene that failed is not retried for the same slide.
/// </summary>
public sealed class ObsSceneCoalescer
{
    private readonly object _gate = new();
    private ObsSceneDecision? _pending;
    private string _pendingKey = "";
    private DateTime _pendingAt;
    private string _sent = "";
    private string _failedScene = "";
    private string _failedKey = "";

    /// <summary>Starts from the scene OBS shows now.</summary>
    public void Seed(string currentScene)
    {
        lock (_gate)
        {
            _sent = currentScene ?? "";
            _pending = null;
            _failedScene = "";
            _failedKey = "";
        }
    }

    /// <summary>Notes the newest decision for a slide; a hold drops what was pending.</summary>
    public void Note(DateTime utcNow, ObsSceneDecision decision, string slideKey)
    {
        lock (_gate)
        {
            if (decision == null || decision.IsHold)
            {
                _pending = null;
                return;
            }

            _pending = decision;
            _pendingKey = slideKey ?? "";
            _pendingAt = utcNow;
        }
    }

    /// <summary>The decision to send now, or null when nothing new is due.</summary>
    public ObsSceneDecision? Ready(DateTime utcNow, TimeSpan quiet)
    {
        lock (_gate)
        {
            if (_pending == null || utcNow - _pendingAt < quiet)
            {
                return null;
            }

            if (string.Equals(_pending.Scene, _sent, StringComparison.Ordinal))
            {
                _pending = null;
                return null;
            }

            if (string.Equals(_pending.Scene, _failedScene, StringComparison.Ordinal)
                && string.Equals(_pendingKey, _failedKey, StringComparison.Ordinal))
            {
                return null;
            }

            return _pending;
        }
    }

    public void MarkSent(string scene)
    {
        lock (_gate)
        {
            _sent = scene ?? "";
            _pending = null;
            _failedScene = "";
            _failedKey = "";
        }
    }

    public void MarkFailed(string scene, string slideKey)
    {
        lock (_gate)
        {
            _failedScene = scene ?? "";
            _failedKey = slideKey ?? "";
            _pending = null;
        }
    }

    public void ClearPending()
    {
        lock (_gate)
        {
            _pending = null;
        }
    }
}

/// <summary>The settings one watcher cycle runs against.</summary>
public sealed class ObsSceneRuntime
{
    public string ProPresenterHost { get; init; } = "";
    public int ProPresenterPort { get; init; }
    public string ObsUrl { get; init; } = "";
    public string ObsPassword { get; init; } = "";
    public ObsScenePlan? Plan { get; init; }
    public bool ProPresenterSelected { get; init; }

    /// <summary>The connection part of the settings; a change means the watcher reconnects.</summary>
    public string Signature => (ProPresenterHost ?? "") + "|" + ProPresenterPort.ToString(CultureInfo.InvariantCulture)
        + "|" + (ObsUrl ?? "") + "|" + (ObsPassword ?? "");
}

/// <summary>What the watcher last knew about its two connections.</summary>
public sealed class ObsSceneLinkStatus
{
    public bool AutoSwitch { get; init; }
    public bool Paused { get; init; }
    public ObsSceneLink ProPresenter { get; init; }
    public ObsSceneLink Obs { get; init; }
    public bool WrongPassword { get; init; }
    public int SceneCount { get; init; }
    public string VersionName { get; init; } = "";
    public ObsSceneSwitchRecord? LastSwitch { get; init; }

    /// <summary>True once a connection was tried with auto-switching on.</summary>
    public bool Attempted { get; init; }
}

/// <summary>An OBS log-in: the session, or why there is none.</summary>
public sealed class ObsSceneOpenResult
{
    public IObsSceneSession? Session { get; init; }
    public bool WrongPassword { get; init; }
}

public static class ObsSceneLog
{
    public static string Switched(ObsSceneDecision decision)
    {
        switch (decision.Reason)
        {
            case ObsSceneSwitchReason.Cleared:
                return "OBS scene changed to \"" + decision.Scene + "\" because the ProPresenter slide was cleared.";
            case ObsSceneSwitchReason.Default:
                return "OBS scene changed to \"" + decision.Scene + "\" (default scene; no rule matched).";
            default:
                return "OBS scene changed to \"" + decision.Scene + "\" because " + decision.Kind + " matched \"" + decision.Text + "\".";
        }
    }
}

public static class ObsSceneSwitchText
{
    /// <summary>The last switch in one line: format gets {0} the time, {1} the scene, {2} the rule text; none when there was no switch.</summary>
    public static string Line(ObsSceneSwitchRecord? record, string format, string none)
    {
        if (record == null || string.IsNullOrWhiteSpace(record.Scene))
        {
            return none ?? "";
        }

        var at = record.At.ToLocalTime().ToString("t", CultureInfo.CurrentCulture);
        try
        {
            return string.Format(CultureInfo.CurrentCulture, format ?? "{0} {1}", at, record.Scene, record.Text ?? "");
        }
        catch (FormatException)
        {
            return at + " " + record.Scene;
        }
    }
}

/// <summary>The scene plan in a local file, so the watcher still has its rules when the database is away.</summary>
public static class ObsScenePlanStore
{
    public static string DefaultPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "LorleVel",
        "obs-scene-plan.json");

    public static ObsScenePlan Load(string? path = null)
    {
        var file = string.IsNullOrWhiteSpace(path) ? DefaultPath : path!;
        try
        {
            if (!File.Exists(file))
            {
                // Before the plan file, only the on/off setting was kept.
                return new ObsScenePlan { AutoSwitch = Properties.Settings.Default.ProPresenterObsSceneSwitchingEnabled };
            }

            return ObsScenePlan.FromJson(File.ReadAllText(file));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning("The OBS scene rules could not be read. " + ex.Message);
            return new ObsScenePlan();
        }
    }

    public static bool Save(ObsScenePlan plan, string? path = null)
    {
        var file = string.IsNullOrWhiteSpace(path) ? DefaultPath : path!;
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file)!);
            File.WriteAllText(file, (plan ?? new ObsScenePlan()).ToJson());
            return true;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            SimpleFileLogger.LogWarning("The OBS scene rules could not be saved. " + ex.Message);
            return false;
        }
    }

    /// <summary>Keeps the last switch with the plan, so the setup page shows it after a restart.</summary>
    public static void SaveLastSwitch(ObsSceneSwitchRecord record, string? path = null)
    {
        var plan = Load(path);
        plan.LastSwitch = record;
        Save(plan, path);
    }
}
