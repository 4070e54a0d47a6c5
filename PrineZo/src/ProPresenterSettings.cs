/*
 * Wraps the ProPresenter options stored in Properties.Settings behind getters that replace missing
 * or out-of-range values with defaults, and setters that write and persist at once. The nursery
 * flow uses Plan, HasPickupCode and ApplyTemplate to decide whether to show a pickup message and
 * what it says. ProPresenterTarget.FromSettings reads Host, Port, MessageId and TokenName to build
 * its client. Save applies the same fallbacks as the getters for port, token name, template and
 * approval mode. The service-order setter also logs a real change and pokes its service.
 */
using System;

namespace PrineZo;

/// <summary>
/// Reads and validates the Nursery ProPresenter <see cref="Properties.Settings"/> before a live send.
/// </summary>
public static class ProPresenterSettings
{
    public const int DefaultPort = 1025;
    public const string DefaultTokenName = "Code";
    public const string DefaultTemplate = "Parent of {code}, please come to the nursery";
    public const string DefaultApprovalMode = "AskFirst";

    public static bool NurseryPickupEnabled =>
        Properties.Settings.Default.ProPresenterNurseryEnabled;

    public static bool ObsSceneSwitchingEnabled =>
        Properties.Settings.Default.ProPresenterObsSceneSwitchingEnabled;

    public static string Host
    {
        get
        {
            // The normalizer's success flag is ignored; whatever host it writes to its out
            // parameter is returned.
            ProPresenterClient.TryNormalizeHost(
                Properties.Settings.Default.ProPresenterHost,
                out string host);
            return host;
        }
    }

    public static int Port
    {
        get
        {
            int port = Properties.Settings.Default.ProPresenterPort;
            // Zero, negatives and values above 65535 fall back to 1025, so a stored 70000 reads as
            // 1025.
            return port is >= 1 and <= 65535 ? port : DefaultPort;
        }
    }

    public static string MessageId =>
        (Properties.Settings.Default.ProPresenterMessageId ?? string.Empty).Trim();

    public static string TokenName
    {
        get
        {
            string name = (Properties.Settings.Default.ProPresenterTokenName ?? string.Empty).Trim();
            return name.Length > 0 ? name : DefaultTokenName;
        }
    }

    public static string Template
    {
        get
        {
            string template = Properties.Settings.Default.ProPresenterMessageTemplate ?? string.Empty;
            // A non-blank template is kept untrimmed, so leading or trailing spaces stay in the
            // shown message.
            return string.IsNullOrWhiteSpace(template) ? DefaultTemplate : template;
        }
    }

    public static string ApprovalMode
    {
        get
        {
            string mode = (Properties.Settings.Default.ProPresenterNurseryApproval ?? string.Empty).Trim();
            // Reduces the stored mode to one of two values, so any stray value reads as AskFirst.
            return IsAskFirst(mode) ? DefaultApprovalMode : "Immediate";
        }
    }

    /// <summary>
    /// True for every mode except "Immediate", compared after trimming and with case, so null,
    /// blank and "immediate" all count as ask-first.
    /// </summary>
    public static bool IsAskFirst(string mode)
    {
        return !string.Equals((mode ?? string.Empty).Trim(), "Immediate", StringComparison.Ordinal);
    }

    /// <summary>
    /// Checks run in order: disabled wins over everything, then a missing code, then the mode. For
    /// example, enabled with code "0" and Immediate gives NeedCode.
    /// </summary>
    public static NurseryScreenPlan Plan(bool enabled, string approvalMode, string pickupCode)
    {
        if (!enabled) return NurseryScreenPlan.Skip;
        if (!HasPickupCode(pickupCode)) return NurseryScreenPlan.NeedCode;
        if (!IsAskFirst(approvalMode)) return NurseryScreenPlan.ShowNow;
        return NurseryScreenPlan.Queue;
    }

    public static bool HasPickupCode(string pickupCode)
    {
        string code = (pickupCode ?? string.Empty).Trim();
        // "0" counts as no code, " 0 " too after trimming, while "00" is accepted.
        return code.Length > 0 && !string.Equals(code, "0", StringComparison.Ordinal);
    }

    public static string ApplyTemplate(string template, string pickupCode)
    {
        if (!HasPickupCode(pickupCode)) return string.Empty;
        string source = string.IsNullOrWhiteSpace(template) ? DefaultTemplate : template;
        // Every {code} is replaced with the trimmed code, so "Parent of {code}" with " 42 " gives
        // "Parent of 42".
        return source.Replace("{code}", pickupCode.Trim(), StringComparison.Ordinal);
    }

    public static string ActorName()
    {
        string name = Security.UserContext.Current?.Username ?? string.Empty;
        // Falls back to "Staff" when there is no current user or the name is blank.
        return string.IsNullOrWhiteSpace(name) ? "Staff" : name.Trim();
    }

    /// <summary>Save the Connections panel without restarting.</summary>
    /// <param name="approvalMode"><see cref="IsAskFirst"/> or immediate.</param>
    public static void Save(
        bool nurseryEnabled,
        bool obsSceneSwitchingEnabled,
        string host,
        int port,
        string messageId,
        string tokenName,
        string template,
        string approvalMode)
    {
        // As in the Host getter, the success flag is ignored and the out value is stored as the
        // host.
        ProPresenterClient.TryNormalizeHost(host, out string normalizedHost);
        // Each value is written with its fallback applied, then everything is persisted by the
        // single Save call at the end.
        Properties.Settings.Default.ProPresenterNurseryEnabled = nurseryEnabled;
        Properties.Settings.Default.ProPresenterObsSceneSwitchingEnabled = obsSceneSwitchingEnabled;
        Properties.Settings.Default.ProPresenterHost = normalizedHost;
        Properties.Settings.Default.ProPresenterPort =
            port is >= 1 and <= 65535 ? port : DefaultPort;
        Properties.Settings.Default.ProPresenterMessageId = (messageId ?? string.Empty).Trim();
        Properties.Settings.Default.ProPresenterTokenName = string.IsNullOrWhiteSpace(tokenName)
            ? DefaultTokenName
            : tokenName.Trim();
        Properties.Settings.Default.ProPresenterMessageTemplate = string.IsNullOrWhiteSpace(template)
            ? DefaultTemplate
            : template;
        // Stored as exactly "AskFirst" or "Immediate", matching what ApprovalMode returns.
        Properties.Settings.Default.ProPresenterNurseryApproval = IsAskFirst(approvalMode)
            ? DefaultApprovalMode
            : "Immediate";
        Properties.Settings.Default.Save();
    }

    public static bool HeadcountEnabled
    {
        get
        {
            // A failed settings read is treated as off instead of reaching the caller; the
            // service-order, urgent-alert and slide-log flags use the same guard.
            try
            {
                return Properties.Settings.Default.ProPresenterHeadcountEnabled;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static void SaveHeadcount(bool enabled)
    {
        Properties.Settings.Default.ProPresenterHeadcountEnabled = enabled;
        Properties.Settings.Default.Save();
    }

    public static bool ServiceOrderEnabled
    {
        get
        {
            try
            {
                return Properties.Settings.Default.ProPresenterServiceOrderEnabled;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static void SaveServiceOrder(bool enabled)
    {
        // The old value is read before writing, so the log line and the service poke happen only
        // on a real change; saving the same value again only persists.
        bool was = ServiceOrderEnabled;
        Properties.Settings.Default.ProPresenterServiceOrderEnabled = enabled;
        Properties.Settings.Default.Save();
        if (was == enabled) return;
        SimpleFileLogger.LogInfo(ServiceOrderAdvanceRules.SwitchLine(enabled, ActorName()));
        ServiceOrderAdvanceService.Instance.Poke();
    }

    public static bool UrgentAlertsEnabled
    {
        get
        {
            try
            {
                return Properties.Settings.Default.ProPresenterUrgentAlertsEnabled;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static bool SlideLogEnabled
    {
        get
        {
            try
            {
                return Properties.Settings.Default.ProPresenterSlideLogEnabled;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static void SaveSlideLog(bool enabled)
    {
        Properties.Settings.Default.ProPresenterSlideLogEnabled = enabled;
        Properties.Settings.Default.Save();
    }

    public static void SaveUrgentAlerts(bool enabled)
    {
        Properties.Settings.Default.ProPresenterUrgentAlertsEnabled = enabled;
        Properties.Settings.Default.Save();
    }
}

/// <summary>
/// One configured ProPresenter message target, built from the operator's
/// settings and used through <see cref="IPresentationTarget"/>.
/// </summary>
public sealed class ProPresenterTarget : IPresentationTarget, IDisposable
{
    /// <summary>
    /// The client is created by this target and disposed with it.
    /// </summary>
    private readonly ProPresenterClient _client;
    private readonly string _messageId;
    private readonly string _tokenName;

    public ProPresenterTarget(
        string host,
        int port,
        string messageId,
        string tokenName,
        System.Net.Http.HttpMessageHandler? handler = null)
    {
        _client = new ProPresenterClient(host, port, handler);
        // The message id is kept as given, with null becoming empty. The token name gets the same
        // blank-to-"Code" fallback as the TokenName getter.
        _messageId = messageId ?? string.Empty;
        _tokenName = string.IsNullOrWhiteSpace(tokenName)
            ? ProPresenterSettings.DefaultTokenName
            : tokenName.Trim();
    }

    /// <summary>
    /// Reads the validated getters, so out-of-range ports and blank token names are already
    /// replaced by defaults.
    /// </summary>
    public static ProPresenterTarget FromSettings()
    {
        return new ProPresenterTarget(
            ProPresenterSettings.Host,
            ProPresenterSettings.Port,
            ProPresenterSettings.MessageId,
            ProPresenterSettings.TokenName);
    }

    /// <summary>
    /// Each call passes the stored message id to the client; ShowMessageAsync also passes the token
    /// name.
    /// </summary>
    public System.Threading.Tasks.Task ShowMessageAsync(
        string messageText,
        System.Threading.CancellationToken cancellationToken = default)
    {
        return _client.ShowMessageAsync(_messageId, _tokenName, messageText, cancellationToken);
    }

    public System.Threading.Tasks.Task ClearMessageAsync(
        System.Threading.CancellationToken cancellationToken = default)
    {
        return _client.ClearMessageAsync(_messageId, cancellationToken);
    }

    public System.Threading.Tasks.Task<string> TestConnectionAsync(
        System.Threading.CancellationToken cancellationToken = default)
    {
        return _client.TestConnectionAsync(cancellationToken);
    }

    public void Dispose() => _client.Dispose();
}
