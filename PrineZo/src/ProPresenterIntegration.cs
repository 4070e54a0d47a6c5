using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// Rows on the Connections and Integrations page (ministry staff).
/// Add a new <see cref="List"/> row and use <see cref="ProPresenterSettings"/> for choices.
/// </summary>
public readonly record struct ProPresenterIntegrationInfo(string Id, bool Enabled);

public static class ProPresenterIntegration
{
    public const string NurseryPickup = "NurseryPickup";
    public const string ObsScenes = "ObsScenes";

    /// <summary>Legacy ids from builds before the scene-plan UI.</summary>
    public const string ObsSceneSwitching = "ObsSceneSwitching";

    public static IReadOnlyList<ProPresenterIntegrationInfo> List()
    {
        // The OBS row reads the stored plan's AutoSwitch, not the
        // ProPresenterObsSceneSwitchingEnabled setting.
        return new[]
        {
            new ProPresenterIntegrationInfo(NurseryPickup, ProPresenterSettings.NurseryPickupEnabled),
            new ProPresenterIntegrationInfo(ObsScenes, IsEnabled(ObsScenes)),
        };
    }

    public static bool IsEnabled(string integrationId)
    {
        return IsEnabled(integrationId, ObsScenePlanStore.Load());
    }

    /// <summary>Use the same plan object the editor is holding so hydrate cannot fight the checkbox.</summary>
    public static bool IsEnabled(string integrationId, ObsScenePlan? plan)
    {
        if (string.Equals(integrationId, NurseryPickup, System.StringComparison.Ordinal))
        {
            return ProPresenterSettings.NurseryPickupEnabled;
        }
        if (!string.Equals(integrationId, ObsScenes, System.StringComparison.Ordinal)
            && !string.Equals(integrationId, ObsSceneSwitching, System.StringComparison.Ordinal))
        {
            return false;
        }
        // Both the current and the legacy OBS id are answered from the plan; a null plan counts as
        // off.
        return plan is { AutoSwitch: true };
    }

    public static void SetEnabled(string integrationId, bool enabled)
    {
        if (string.Equals(integrationId, NurseryPickup, System.StringComparison.Ordinal))
        {
            Properties.Settings.Default.ProPresenterNurseryEnabled = enabled;
            Properties.Settings.Default.Save();
            return;
        }
        if (!string.Equals(integrationId, ObsScenes, System.StringComparison.Ordinal)
            && !string.Equals(integrationId, ObsSceneSwitching, System.StringComparison.Ordinal))
        {
            return;
        }

        // The plan and the legacy setting are both written so either reader sees the same state,
        // then the watch service is poked to act on it.
        var plan = ObsScenePlanStore.Load();
        plan.AutoSwitch = enabled;
        ObsScenePlanStore.Save(plan);
        Properties.Settings.Default.ProPresenterObsSceneSwitchingEnabled = enabled;
        Properties.Settings.Default.Save();
        ObsSceneWatchService.Instance.Poke();
    }

    /// <summary>Copy a plan with auto-switch on or off (scene rows kept).</summary>
    public static ObsScenePlan WithEnabled(
        string integrationId,
        bool enabled,
        ObsScenePlan? plan)
    {
        // Round-trips through JSON so the caller's plan is never mutated; a null plan starts from
        // an empty object. Ids other than the OBS ones return the copy unchanged.
        var updated = ObsScenePlan.FromJson(plan == null ? "{}" : plan.ToJson());
        if (string.Equals(integrationId, ObsScenes, System.StringComparison.Ordinal)
            || string.Equals(integrationId, ObsSceneSwitching, System.StringComparison.Ordinal))
        {
            updated.AutoSwitch = enabled;
        }
        return updated;
    }
}
