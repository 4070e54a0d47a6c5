/*
 * Resolves the platform's Stripe keys: Load reads the first existing JSON file from a candidate
 * list, lets each non-blank environment variable override that file field by field, and then runs
 * BlockReasonFor to decide whether connecting is allowed. The result is an immutable config whose
 * BlockReason, when non-empty, names the problem and makes CanConnect false. A file that exists
 * but cannot be read stops loading at once with a blocked config, rather than falling through to
 * the environment.
 */
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// LorleVel's own Stripe keys.
///
/// The process environment wins, because a secret the church's computer never
/// holds is the point of the change. A file under ProgramData, or beside the
/// program, is the fallback.
///
/// Live keys are refused unless live mode is explicitly allowed.
/// </summary>
public sealed class StripePlatformConfig
{
    public const string SecretEnvironment = "LORLEVEL_STRIPE_SECRET_KEY";
    public const string PublishableEnvironment = "LORLEVEL_STRIPE_PUBLISHABLE_KEY";
    public const string ClientEnvironment = "LORLEVEL_STRIPE_CONNECT_CLIENT_ID";
    public const string WebhookEnvironment = "LORLEVEL_STRIPE_WEBHOOK_SECRET";
    /// <summary>
    /// Required only when live Stripe keys are configured. Otherwise the
    /// live credential is refused.
    /// </summary>
    public const string AllowLiveEnvironment = "LORLEVEL_STRIPE_ALLOW_LIVE";
    public const string FileName = "stripe.platform.json";

    /// <summary>
    /// Mirrors the JSON file; names bind case-insensitively, so secretKey in the file fills
    /// SecretKey.
    /// </summary>
    private sealed class StripePlatformFile
    {
        public string SecretKey { get; set; } = string.Empty;
        public string PublishableKey { get; set; } = string.Empty;
        public string ConnectClientId { get; set; } = string.Empty;
        public string WebhookSecret { get; set; } = string.Empty;
        public bool AllowLiveMode { get; set; }
    }

    public string SecretKey { get; init; } = string.Empty;
    public string PublishableKey { get; init; } = string.Empty;
    public string ConnectClientId { get; init; } = string.Empty;
    public string WebhookSecret { get; init; } = string.Empty;
    public bool AllowLiveMode { get; init; }
    public string Source { get; init; } = string.Empty;
    public string BlockReason { get; init; } = string.Empty;
    /// <summary>
    /// Besides an empty block reason, a secret and a client id are both needed; the publishable key
    /// and webhook secret are not.
    /// </summary>
    public bool CanConnect => BlockReason.Length == 0
        && SecretKey.Length > 0 && ConnectClientId.Length > 0;

    public static StripePlatformConfig Load()
        => Load(Environment.GetEnvironmentVariable, CandidateFiles());

    public static StripePlatformConfig Load(
        Func<string, string?> environment,
        IEnumerable<string> files)
    {
        var file = new StripePlatformFile();
        var source = "environment";
        // Files are tried in order and the first one that exists wins, even if it is empty or
        // lacks keys; later files are not read.
        foreach (var path in files)
        {
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) continue;
            try
            {
                // A file containing JSON null deserializes to null and is treated as an empty
                // file.
                file = JsonSerializer.Deserialize<StripePlatformFile>(
                    File.ReadAllText(path),
                    new JsonSerializerOptions { PropertyNameCaseInsensitive = true })
                    ?? new StripePlatformFile();
                source = path;
                break;
            }
            catch (Exception error)
            {
                // The message names only the exception type and the path, never the file's
                // contents.
                return Blocked("The Stripe config file could not be read ("
                    + error.GetType().Name + "). Fix " + path + ".");
            }
        }

        var secret = First(environment(SecretEnvironment), file.SecretKey);
        var publishable = First(environment(PublishableEnvironment), file.PublishableKey);
        var client = First(environment(ClientEnvironment), file.ConnectClientId);
        var webhook = First(environment(WebhookEnvironment), file.WebhookSecret);
        // Live mode is allowed if either the environment or the file says so; the environment
        // cannot switch off a file's true.
        var allowLive = IsYes(environment(AllowLiveEnvironment)) || file.AllowLiveMode;
        var reason = BlockReasonFor(secret, publishable, client, allowLive, source);
        return new StripePlatformConfig
        {
            SecretKey = secret,
            PublishableKey = publishable,
            ConnectClientId = client,
            WebhookSecret = webhook,
            AllowLiveMode = allowLive,
            Source = source,
            BlockReason = reason
        };
    }

    public static IReadOnlyList<string> CandidateFiles()
    {
        // The shared application data folder comes before the program folder, so a machine-wide
        // file takes precedence.
        var common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        return new[]
        {
            Path.Combine(common, "LorleVel", FileName),
            Path.Combine(AppContext.BaseDirectory, FileName)
        };
    }

    /// <summary>
    /// Deliberately names what is missing.
    /// </summary>
    public static string BlockReasonFor(
        string secret,
        string publishable,
        string clientId,
        bool allowLive,
        string source)
    {
        secret = (secret ?? string.Empty).Trim();
        publishable = (publishable ?? string.Empty).Trim();
        clientId = (clientId ?? string.Empty).Trim();
        // The live-key checks run before the missing-key check, so a live secret with live mode
        // off reports that even when the client id is missing.
        if (secret.StartsWith("sk_live_", StringComparison.Ordinal) && !allowLive)
        {
            return "A live Stripe secret is configured, and live mode is off. "
                + "LorleVel™ stays in test mode until the platform EIN is verified. "
                + "Remove the live secret or set allowLiveMode only when Stripe has "
                + "approved live charges.";
        }
        if (publishable.StartsWith("pk_live_", StringComparison.Ordinal) && !allowLive)
        {
            return "A live Stripe publishable key is configured, and live mode is off. "
                + "Use the test publishable key until live mode is approved.";
        }
        // Source is the file path or "environment", so the message points at where the keys were
        // expected.
        if (secret.Length == 0 || clientId.Length == 0)
        {
            return "Stripe test keys are not configured. Set "
                + SecretEnvironment + " and " + ClientEnvironment
                + ", or put secretKey and connectClientId in " + source
                + ". Do not put the keys in the program.";
        }
        // Any other prefix is refused: only a test secret, or a live one with live mode allowed,
        // gets past here.
        if (!secret.StartsWith("sk_test_", StringComparison.Ordinal)
            && !(secret.StartsWith("sk_live_", StringComparison.Ordinal) && allowLive))
        {
            return "The Stripe secret must be a test secret (sk_test_) while live mode is off.";
        }
        if (!clientId.StartsWith("ca_", StringComparison.Ordinal))
        {
            return "The Stripe Connect client id must start with ca_.";
        }
        // The webhook secret is not checked, so a missing one does not block.
        return string.Empty;
    }

    /// <summary>
    /// A blocked config has empty keys, so CanConnect is false even apart from the reason.
    /// </summary>
    private static StripePlatformConfig Blocked(string reason)
        => new() { BlockReason = reason, Source = FileName };

    private static string First(string? environment, string? file)
    {
        // A whitespace-only variable counts as unset and falls back to the file value, which is
        // also trimmed.
        var fromEnvironment = (environment ?? string.Empty).Trim();
        if (fromEnvironment.Length > 0) return fromEnvironment;
        return (file ?? string.Empty).Trim();
    }

    private static bool IsYes(string? value)
    {
        // Only true, yes (in any case) or 1 count; on, y or 2 read as off.
        value = (value ?? string.Empty).Trim();
        return value.Equals("true", StringComparison.OrdinalIgnoreCase)
            || value.Equals("yes", StringComparison.OrdinalIgnoreCase)
            || value == "1";
    }
}
