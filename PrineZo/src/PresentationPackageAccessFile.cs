/*
 * Keeps the church's presentation package account and decides which key, church and service
 * address to use. TryGet merges the paired hosted-database settings with the account file that
 * signup writes, and leaves the key choice to PresentationPackageAccessRules. RunAsync registers a
 * church with the package service and logs a shortened reply with the key text cut off. It then
 * saves the returned church id and key through PresentationPackageAccountFile.
 */
using System.Runtime.Versioning;
using System.Text;

namespace PrineZo;

public sealed class PresentationPackageAccount
{
    public string ChurchId { get; set; } = string.Empty;
    public string ApiKey { get; set; } = string.Empty;
    public string ServiceBaseUrl { get; set; } = string.Empty;
}

[SupportedOSPlatform("windows")]
public static class PresentationPackageAccountFile
{
    public const string FileName = "presentation-packages.bin";
    private static readonly byte[] Entropy =
        Encoding.UTF8.GetBytes("LorleVel.Presentation.Packages.v1");

    public static string Path() => System.IO.Path.Combine(
        PrineZoDataFolder.MachineDirectory, FileName);
    public static PresentationPackageAccount? Read() =>
        ProtectedSecretFile.Read<PresentationPackageAccount>(Path(), Entropy);
    public static bool TrySave(PresentationPackageAccount account) =>
        ProtectedSecretFile.TryWrite(FileName, account, Entropy);
}

public static class PresentationPackageAccess
{
    public static bool TryGet(out PresentationPackageAccount account)
    {
        // account is always a fresh object, even when the method returns false.
        account = new PresentationPackageAccount();
        string pairedKey = string.Empty;
        string pairedChurch = string.Empty;
        string pairedUrl = string.Empty;
        // Each source is read in its own try block, so a failed read leaves that source's values
        // empty without stopping the other.
        try
        {
            var db = HostedDatabaseSettings.Read();
            if (db is not null)
            {
                pairedKey = db.ApiKey ?? string.Empty;
                pairedChurch = db.ChurchId ?? string.Empty;
                pairedUrl = db.ServiceBaseUrl ?? string.Empty;
            }
        }
        catch (Exception) { pairedKey = string.Empty; }

        string registeredKey = string.Empty;
        string registeredChurch = string.Empty;
        string registeredUrl = string.Empty;
        try
        {
            var registered = PresentationPackageAccountFile.Read();
            if (registered is not null)
            {
                registeredKey = registered.ApiKey ?? string.Empty;
                registeredChurch = registered.ChurchId ?? string.Empty;
                registeredUrl = registered.ServiceBaseUrl ?? string.Empty;
            }
        }
        catch (Exception) { registeredKey = string.Empty; }

        if (!LorleVel.HostedDb.PresentationPackageAccessRules.HasPackageApiKey(
            pairedKey, registeredKey))
            return false;

        // Church id and address come from the paired settings when the paired key is non-blank,
        // and otherwise from the registered file. A blank address falls back to the default root,
        // and trailing slashes are removed.
        bool paired = !string.IsNullOrWhiteSpace(pairedKey);
        account.ApiKey = LorleVel.HostedDb.PresentationPackageAccessRules.ChooseApiKey(
            pairedKey, registeredKey);
        account.ChurchId = paired ? pairedChurch : registeredChurch;
        string url = paired ? pairedUrl : registeredUrl;
        account.ServiceBaseUrl = string.IsNullOrWhiteSpace(url)
            ? "https://packages.example" : url.TrimEnd('/');
        return true;
    }
}

public static class PresentationPackagesSignup
{
    public static async Task<(bool Saved, string Message, string ChurchId)> RunAsync(
        string churchName, string email, string? baseUrl, CancellationToken cancellationToken)
    {
        string root = string.IsNullOrWhiteSpace(baseUrl)
            ? "https://packages.example" : baseUrl!.TrimEnd('/');
        // The trailing slash on BaseAddress makes the relative path append to root. Without it, a
        // root ending in a path segment would lose that segment when resolved.
        using var http = new HttpClient { BaseAddress = new Uri(root + "/"), Timeout = TimeSpan.FromSeconds(20) };
        SimpleFileLogger.LogInfo("Presentation packages signup contacting " + root);
        using var response = await http.PostAsync("v1/packages/signup",
            new StringContent(System.Text.Json.JsonSerializer.Serialize(new
            {
                churchName = (churchName ?? string.Empty).Trim(),
                email = (email ?? string.Empty).Trim()
            }), Encoding.UTF8, "application/json"), cancellationToken).ConfigureAwait(false);
        // The body is read before the status check so that failures are logged with it too.
        var body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        SimpleFileLogger.LogInfo("Presentation packages signup " + root + " status " +
            ((int)response.StatusCode).ToString(System.Globalization.CultureInfo.InvariantCulture) +
            " " + Trim(Redact(body)));
        // On failure, the third element carries the HTTP status code instead of a church id.
        if (!response.IsSuccessStatusCode)
            return (false, "PresPc_RegisterHttp", ((int)response.StatusCode)
                .ToString(System.Globalization.CultureInfo.InvariantCulture));
        // Parse throws JsonException for a body that isn't JSON, and nothing here catches it.
        using var reply = System.Text.Json.JsonDocument.Parse(body);
        // Both properties must exist. One that holds neither a string nor null makes GetString
        // throw.
        if (!reply.RootElement.TryGetProperty("churchId", out var churchId) ||
            !reply.RootElement.TryGetProperty("apiKey", out var apiKey))
            return (false, "PresPc_RegisterBadReply", string.Empty);
        string cid = churchId.GetString() ?? string.Empty;
        string key = apiKey.GetString() ?? string.Empty;
        if (cid.Length == 0 || key.Length == 0)
            return (false, "PresPc_RegisterBadReply", string.Empty);
        // On a failed save, the third element is the account file path.
        if (!PresentationPackageAccountFile.TrySave(new PresentationPackageAccount
        {
            ChurchId = cid,
            ApiKey = key,
            ServiceBaseUrl = root
        })) return (false, "PresPc_SaveFailed", PresentationPackageAccountFile.Path());
        return (true, "PresPc_SignupReady", cid);
    }

    private static string Trim(string body) =>
        body.Length > 500 ? body[..500] : body;

    /// <summary>
    /// Everything from the first "apiKey", in any case, onward is dropped:
    /// {"churchId":"c1","apiKey":"k"} logs as {"churchId":"c1"," followed by apiKey redacted. Trim
    /// then keeps at most 500 characters.
    /// </summary>
    private static string Redact(string body)
    {
        int field = body.IndexOf("apiKey", StringComparison.OrdinalIgnoreCase);
        return field >= 0 ? body[..field] + "apiKey redacted" : body;
    }
}
