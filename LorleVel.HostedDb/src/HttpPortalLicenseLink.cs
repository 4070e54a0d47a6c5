/*
 * Posts a link between a license and its support number to a portal over HTTPS, or does nothing
 * when no portal is set up. SendAsync takes the Id and Signature from the license XML and computes
 * an HMAC-SHA256 proof from them. It posts that proof with the id, support number and email as
 * bearer-authorized JSON. It logs failures instead of throwing them. Three signers also live here:
 * one signs with key material held in memory, one always throws, and one decrypts a key file on
 * each call.
 */
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace LorleVel.HostedDb;

public sealed class NoPortalLicenseLink : IPortalLicenseLink
{
    public Task SendAsync(LicenseCustomerRecord record, CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }
}

public sealed class HttpPortalLicenseLink : IPortalLicenseLink
{
    public const string ProofVectorLicenseId = "11111111-1111-1111-1111-111111111111";
    public const string ProofVectorSignature = "c2lnbmF0dXJl";
    public const string ProofVector = "7b4039cfc17af21a927765a70daa4541c35063a5be40028b71b1615f04a48251";

    /// <summary>
    /// Each pattern takes only the first match, ignores case, and trims the surrounding whitespace
    /// through a lazy capture. A captured value can't contain '&lt;'.
    /// </summary>
    private static readonly Regex IdPattern = new("<Id>\\s*([^<]+?)\\s*</Id>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    private static readonly Regex SignaturePattern = new("<Signature>\\s*([^<]+?)\\s*</Signature>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    private readonly string _baseUrl;
    private readonly string _token;
    private readonly Action<string> _log;
    private readonly HttpClient _http;

    public HttpPortalLicenseLink(string baseUrl, string token, Action<string> log, HttpClient? http = null)
    {
        // The trailing '/' is trimmed so that adding "/v1/license-links" gives a single slash.
        _baseUrl = (baseUrl ?? string.Empty).Trim().TrimEnd('/');
        _token = (token ?? string.Empty).Trim();
        _log = log ?? new Action<string>(_ => { });
        // A supplied HttpClient keeps its own timeout. The default one allows 20 seconds.
        _http = http ?? new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
    }

    /// <summary>
    /// A blank base URL or token gives the no-op link, so callers never need a null check.
    /// </summary>
    public static IPortalLicenseLink Create(string baseUrl, string token, Action<string> log, HttpClient? http = null)
    {
        if (string.IsNullOrWhiteSpace(baseUrl) || string.IsNullOrWhiteSpace(token))
        {
            return new NoPortalLicenseLink();
        }
        return new HttpPortalLicenseLink(baseUrl, token, log, http);
    }

    /// <summary>
    /// The license id is trimmed and lowercased to serve as the HMAC key, so the case of the GUID
    /// doesn't change the proof. All whitespace is stripped from the signature, so a line-wrapped
    /// signature hashes the same. The result is 64 lowercase hex characters, or empty if either
    /// input is blank.
    /// </summary>
    public static string Proof(string licenseId, string signature)
    {
        string id = (licenseId ?? string.Empty).Trim().ToLowerInvariant();
        string data = Regex.Replace(signature ?? string.Empty, "\\s+", string.Empty);
        if (id.Length == 0 || data.Length == 0)
        {
            return string.Empty;
        }
        byte[] hash = HMACSHA256.HashData(Encoding.UTF8.GetBytes(id), Encoding.UTF8.GetBytes(data));
        return Convert.ToHexString(hash).ToLowerInvariant();
    }

    public static string ProofFromLicenseXml(string licenseXml)
    {
        string xml = licenseXml ?? string.Empty;
        Match id = IdPattern.Match(xml);
        Match signature = SignaturePattern.Match(xml);
        if (!id.Success || !signature.Success)
        {
            return string.Empty;
        }
        return Proof(id.Groups[1].Value, signature.Groups[1].Value);
    }

    public async Task SendAsync(LicenseCustomerRecord record, CancellationToken cancellationToken)
    {
        if (record == null || string.IsNullOrWhiteSpace(record.LicenseFile))
        {
            return;
        }
        if (_baseUrl.Length == 0 || _token.Length == 0)
        {
            _log("Portal license link is not configured.");
            return;
        }
        // The bearer token is only ever sent to an https base URL.
        if (!_baseUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            _log("Portal license link refused a URL that is not https.");
            return;
        }
        string proof = ProofFromLicenseXml(record.LicenseFile);
        // The proof, license id and support number must all be present before anything is sent.
        // The email may be empty.
        if (proof.Length == 0 || string.IsNullOrWhiteSpace(record.LicenseId) || string.IsNullOrWhiteSpace(record.SupportNumber))
        {
            _log("Portal license link was not sent. The license id, support number, or signature is missing. License " + (record.LicenseId ?? string.Empty) + ".");
            return;
        }
        var body = new
        {
            licenseId = record.LicenseId.Trim().ToLowerInvariant(),
            supportNumber = record.SupportNumber.Trim(),
            proof,
            email = record.Email ?? string.Empty,
        };
        try
        {
            using HttpRequestMessage request = new(HttpMethod.Post, _baseUrl + "/v1/license-links");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
            request.Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await _http.SendAsync(request, cancellationToken).ConfigureAwait(false);
            // The response body is read only so that it can be logged with a refused status.
            string text = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                _log("Portal license link was refused. HTTP " + ((int)response.StatusCode).ToString(System.Globalization.CultureInfo.InvariantCulture) + ". " + text);
            }
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            // Other failures are logged and swallowed. Cancellation still reaches the caller, and
            // so does an HttpClient timeout, because it surfaces as TaskCanceledException, which
            // is an OperationCanceledException.
            _log("Portal license link failed. " + exception);
        }
    }
}

public sealed class MemoryAppLicenseSigner : IAppLicenseSigner
{
    private readonly Licensing.LicenseKeyMaterial _material;

    public MemoryAppLicenseSigner(Licensing.LicenseKeyMaterial material)
    {
        _material = material;
    }

    public string PublicKey => _material.PublicKey;

    public Licensing.IssuedLicense Sign(Licensing.LicenseRequest request)
    {
        return Licensing.LicenseDocument.Sign(request, _material);
    }
}

public sealed class UnavailableAppLicenseSigner : IAppLicenseSigner
{
    private readonly string _message;

    public UnavailableAppLicenseSigner(string message)
    {
        // A blank message is replaced by a default, so the thrown error always has text.
        _message = string.IsNullOrWhiteSpace(message) ? "The license signing key is not on this server." : message;
    }

    public Licensing.IssuedLicense Sign(Licensing.LicenseRequest request)
    {
        throw new InvalidOperationException(_message);
    }
}

public sealed class FileAppLicenseSigner : IAppLicenseSigner
{
    private readonly string _path;
    private readonly byte[] _key;

    public FileAppLicenseSigner(string path, byte[] key)
    {
        _path = path;
        _key = key;
    }

    /// <summary>
    /// The file is checked and decrypted on every call, so a key file added later is used without
    /// creating a new signer.
    /// </summary>
    public Licensing.IssuedLicense Sign(Licensing.LicenseRequest request)
    {
        if (!File.Exists(_path))
        {
            throw new InvalidOperationException("The license signing key is not on this server.");
        }
        Licensing.LicenseKeyMaterial material = Licensing.LicenseKeyStore.ReadEncrypted(_path, _key);
        return Licensing.LicenseDocument.Sign(request, material);
    }
}
