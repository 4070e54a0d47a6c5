/*
 * Turns license details into localized email messages and sends them through Brevo's transactional
 * email API. Compose builds a customer message: it picks the subject and body by a normalized
 * language code and attaches the license XML as UTF-8 bytes. Alert builds a plain English notice
 * with no attachment. ToBrevoJson shapes either message into the request body, and
 * BrevoLicenseMailer posts it with the configured key. Refusals and network failures come back as
 * a LicenseMailSendResult rather than as exceptions, and any response text has the key removed and
 * is shortened before it appears in Detail.
 */
using System.Net;
using System.Text;
using System.Text.Json;

namespace LorleVel.HostedDb;

/// <summary>One outbound license email.</summary>
public sealed class LicenseMailMessage
{
    /// <summary>
    /// These defaults match what Compose and Alert set, so an initializer that names only the
    /// recipient still has a sender.
    /// </summary>
    public string FromEmail { get; init; } = LicenseMail.FromEmail;
    public string FromName { get; init; } = "LorleVel™";
    public string ToEmail { get; init; } = string.Empty;
    public string Subject { get; init; } = string.Empty;
    public string Text { get; init; } = string.Empty;
    public string Html { get; init; } = string.Empty;
    public string AttachmentName { get; init; } = string.Empty;
    /// <summary>
    /// Empty by default; ToBrevoJson leaves the attachment out when this or AttachmentName is
    /// empty.
    /// </summary>
    public byte[] Attachment { get; init; } = [];
    public string Language { get; init; } = "en";
}

/// <summary>Honest transport result. A refused email is never reported as sent.</summary>
public sealed record LicenseMailSendResult(bool Sent, string Detail, bool Expected);

/// <summary>Builds, serializes, and safely reports license email delivery.</summary>
public static class LicenseMail
{
    /// <summary>
    /// Html finds these links as literal text after HTML-encoding, so they turn into anchors only
    /// while they contain no characters that HtmlEncode changes.
    /// </summary>
    public const string FromEmail = "noreply@vendor.example";
    public const string PrivacyPolicyUrl = "https://vendor.example/privacy";
    public const string LicenseTermsUrl = "https://vendor.example/license-terms";
    /// <summary>
    /// Appended to every license body, whatever the language.
    /// </summary>
    public const string BetaNote =
        "LorleVel™ is in beta. It hasn't been fully tested yet, so some things may not work as expected. We're pushing updates regularly as bugs get fixed. Beta access and features may change or pause with little notice. Please send feedback or problems to support@vendor.example.";

    /// <summary>
    /// Matches only the first two letters, so the result is one of the four codes that Subject and
    /// Body handle: "es-MX" gives "es", "pt_PT" gives "pt-BR", and null, blank or "fr" give "en".
    /// </summary>
    public static string NormalizeLanguage(string? value)
    {
        string text = (value ?? string.Empty).Trim().Replace('_', '-');
        if (text.StartsWith("pt", StringComparison.OrdinalIgnoreCase)) return "pt-BR";
        if (text.StartsWith("es", StringComparison.OrdinalIgnoreCase)) return "es";
        if (text.StartsWith("ko", StringComparison.OrdinalIgnoreCase)) return "ko";
        return "en";
    }

    /// <summary>
    /// The Copy kind changes only the subject and adds one body line. The address is trimmed but
    /// not checked here; SendAsync rejects a blank one. A null licenseXml yields an empty
    /// attachment, which ToBrevoJson then omits.
    /// </summary>
    public static LicenseMailMessage Compose(
        string church,
        string email,
        string supportNumber,
        string supportThrough,
        string licenseXml,
        string? language,
        LicenseMailKind kind)
    {
        string code = NormalizeLanguage(language);
        bool copy = kind == LicenseMailKind.Copy;
        string subject = Subject(code, copy);
        string text = Body(code, church, supportNumber, supportThrough, copy);
        return new LicenseMailMessage
        {
            FromEmail = FromEmail,
            FromName = "LorleVel™",
            ToEmail = email.Trim(),
            Subject = subject,
            Text = text,
            Html = Html(text),
            AttachmentName = "LorleVel.lic",
            Attachment = Encoding.UTF8.GetBytes(licenseXml ?? string.Empty),
            Language = code
        };
    }

    /// <summary>
    /// A blank order id is shown as "(none)". Lines are joined with Environment.NewLine, which Html
    /// turns into &lt;br&gt; on either line-ending style.
    /// </summary>
    public static LicenseMailMessage Alert(string alertEmail, string orderId, string step, string detail)
    {
        string order = string.IsNullOrWhiteSpace(orderId) ? "(none)" : orderId.Trim();
        string text =
            "A LorleVel™ license step failed." + Environment.NewLine +
            "Order: " + order + Environment.NewLine +
            "Step: " + step + Environment.NewLine +
            detail;
        return new LicenseMailMessage
        {
            FromEmail = FromEmail,
            FromName = "LorleVel™",
            ToEmail = alertEmail.Trim(),
            Subject = "LorleVel™ license needs attention",
            Text = text,
            Html = Html(text),
            Language = "en"
        };
    }

    /// <summary>
    /// Dictionary keys become the JSON property names of the request; plain text and HTML are both
    /// sent. Example: a three-byte attachment "abc" goes out as content "YWJj".
    /// </summary>
    public static string ToBrevoJson(LicenseMailMessage message)
    {
        var body = new Dictionary<string, object>
        {
            ["sender"] = new Dictionary<string, string>
            {
                ["name"] = message.FromName,
                ["email"] = message.FromEmail
            },
            ["to"] = new[]
            {
                new Dictionary<string, string> { ["email"] = message.ToEmail }
            },
            ["subject"] = message.Subject,
            ["textContent"] = message.Text,
            ["htmlContent"] = message.Html
        };
        // Both a name and some bytes are needed; Alert messages set neither, so their JSON has no
        // attachment key at all.
        if (message.Attachment.Length > 0 && message.AttachmentName.Length > 0)
        {
            body["attachment"] = new[]
            {
                new Dictionary<string, string>
                {
                    ["name"] = message.AttachmentName,
                    ["content"] = Convert.ToBase64String(message.Attachment)
                }
            };
        }
        return JsonSerializer.Serialize(body);
    }

    /// <summary>
    /// Compose always passes the output of NormalizeLanguage, so only these four codes arrive;
    /// anything else falls back to English.
    /// </summary>
    private static string Subject(string language, bool copy)
    {
        return language switch
        {
            "es" => copy ? "Una copia de su licencia de LorleVel™" : "Su licencia de LorleVel™",
            "pt-BR" => copy ? "Uma cópia da sua licença do LorleVel™" : "Sua licença do LorleVel™",
            "ko" => copy ? "LorleVel™ 라이선스 사본" : "LorleVel™ 라이선스",
            _ => copy ? "A copy of your LorleVel™ license" : "Your LorleVel™ license"
        };
    }

    private static string Body(
        string language,
        string church,
        string supportNumber,
        string supportThrough,
        bool copy)
    {
        // A blank church name appears as the English phrase "your church" in every language.
        string name = string.IsNullOrWhiteSpace(church) ? "your church" : church.Trim();
        string number = supportNumber.Trim();
        string through = supportThrough.Trim();
        // Each branch hands its paragraphs to Join. For a non-copy message the copy line is empty
        // and Join drops it, so no extra gap appears.
        return language switch
        {
            "es" => Join(
                "La licencia de LorleVel™ para " + name + " va adjunta.",
                "Número de soporte: " + number,
                "Soporte hasta: " + through + ". El archivo de licencia no caduca.",
                "Guarde el archivo adjunto. Abra LorleVel™. Pulse Escribir licencia (Ayuda o Configuración de la aplicación). Pulse Examinar, elija el archivo y pulse Activar. O pegue el texto de la licencia. Esta licencia funciona en las computadoras de la iglesia que usan esta copia. Guarde el número de soporte.",
                copy ? "Este mensaje es una copia de la licencia que ya está registrada." : string.Empty,
                BetaNote,
                "Política de privacidad: " + PrivacyPolicyUrl,
                "Términos de la licencia: " + LicenseTermsUrl),
            "pt-BR" => Join(
                "A licença do LorleVel™ para " + name + " está anexa.",
                "Número do suporte: " + number,
                "Suporte até: " + through + ". O arquivo de licença não expira.",
                "Salve o anexo. Abra o LorleVel™. Pressione Inserir licença (Ajuda ou Configurações do aplicativo). Pressione Procurar, escolha o arquivo e pressione Ativar. Ou cole o texto da licença. Esta licença funciona nos computadores da igreja que usam esta cópia. Guarde o número do suporte.",
                copy ? "Esta mensagem é uma cópia da licença que já está no registro." : string.Empty,
                BetaNote,
                "Política de privacidade: " + PrivacyPolicyUrl,
                "Termos da licença: " + LicenseTermsUrl),
            "ko" => Join(
                name + "의 LorleVel™ 라이선스를 첨부했습니다.",
                "지원 번호: " + number,
                "지원 기간: " + through + "까지. 라이선스 파일은 만료되지 않습니다.",
                "첨부 파일을 저장하십시오. LorleVel™를 여십시오. 라이선스 입력(도움말 또는 앱 설정)을 누르십시오. 찾아보기를 누르고 파일을 선택한 다음 활성화를 누르십시오. 또는 라이선스 텍스트를 붙여 넣으십시오. 이 라이선스는 이 사본을 사용하는 교회 컴퓨터에서 작동합니다. 지원 번호를 보관하십시오.",
                copy ? "이 메일은 이미 등록된 라이선스의 사본입니다." : string.Empty,
                BetaNote,
                "개인정보 처리방침: " + PrivacyPolicyUrl,
                "라이선스 약관: " + LicenseTermsUrl),
            _ => Join(
                "Your LorleVel™ license for " + name + " is attached.",
                "Support number: " + number,
                "Support through: " + through + ". The license file does not expire.",
                "Save the attachment. Open LorleVel™. Press Enter License (Help or App Settings). Press Browse, choose the file, and press Activate. Or paste the text of the license into the box. This license works on the church computers using this copy. Keep the support number. Support asks for it when you call.",
                copy ? "This message is a copy of the license already on file." : string.Empty,
                BetaNote,
                "Privacy Policy: " + PrivacyPolicyUrl,
                "License Terms: " + LicenseTermsUrl)
        };
    }

    /// <summary>
    /// Keeps only non-empty lines and puts one blank line between them, with nothing before the
    /// first line or after the last. Example: "a", "", "b" gives "a", two line breaks, then "b".
    /// </summary>
    private static string Join(params string[] lines)
    {
        var builder = new StringBuilder();
        foreach (string line in lines)
        {
            if (line.Length == 0) continue;
            if (builder.Length > 0)
            {
                builder.AppendLine();
                builder.AppendLine();
            }
            builder.Append(line);
        }
        return builder.ToString();
    }

    /// <summary>
    /// Encodes first, so caller text such as church names or alert detail is shown literally rather
    /// than read as markup. Then it wraps the two known links in anchors and puts every line break
    /// inside a single paragraph. Example: "a &amp; b\n\nc" becomes "&lt;p&gt;a &amp;amp;
    /// b&lt;br&gt;&lt;br&gt;c&lt;/p&gt;".
    /// </summary>
    private static string Html(string text)
    {
        string escaped = WebUtility.HtmlEncode(text);
        escaped = escaped.Replace(
            PrivacyPolicyUrl,
            "<a href=\"" + PrivacyPolicyUrl + "\">" + PrivacyPolicyUrl + "</a>",
            StringComparison.Ordinal);
        escaped = escaped.Replace(
            LicenseTermsUrl,
            "<a href=\"" + LicenseTermsUrl + "\">" + LicenseTermsUrl + "</a>",
            StringComparison.Ordinal);
        // CRLF is replaced before LF so that a Windows line break becomes one <br> and leaves no
        // stray carriage return.
        return "<p>" + escaped.Replace("\r\n", "<br>", StringComparison.Ordinal)
            .Replace("\n", "<br>", StringComparison.Ordinal) + "</p>";
    }
}

/// <summary>Brevo sender. The response body is redacted before it leaves this class.</summary>
public sealed class BrevoLicenseMailer : ILicenseMailer
{
    public const string Url = "https://api.brevo.com/v3/smtp/email";
    /// <summary>
    /// Trimmed key. An empty key means unconfigured: SendAsync reports that as a failure, and
    /// Redact has nothing to hide.
    /// </summary>
    private readonly string _apiKey;
    private readonly HttpClient _http;

    public BrevoLicenseMailer(string apiKey, HttpClient? http = null)
    {
        _apiKey = apiKey?.Trim() ?? string.Empty;
        // A client passed in keeps its own timeout; only the fallback client gets 30 seconds. This
        // class disposes neither.
        _http = http ?? new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
    }

    /// <summary>
    /// The checks run in order: a null message, blank address or blank subject returns Expected
    /// true; a missing key returns Expected false. Only after both pass is a request built and
    /// sent.
    /// </summary>
    public async Task<LicenseMailSendResult> SendAsync(LicenseMailMessage message, CancellationToken cancellationToken)
    {
        if (message is null || string.IsNullOrWhiteSpace(message.ToEmail) || string.IsNullOrWhiteSpace(message.Subject))
        {
            return new LicenseMailSendResult(false, "The license email is missing an address or a subject.", Expected: true);
        }
        if (_apiKey.Length == 0)
        {
            return new LicenseMailSendResult(false, "Brevo is not configured for license email.", Expected: false);
        }
        try
        {
            string payload = LicenseMail.ToBrevoJson(message);
            using var request = new HttpRequestMessage(HttpMethod.Post, Url);
            // The key travels in the api-key header, and the header is added as given without
            // validation.
            request.Headers.TryAddWithoutValidation("api-key", _apiKey);
            request.Headers.TryAddWithoutValidation("accept", "application/json");
            request.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await _http.SendAsync(request, cancellationToken).ConfigureAwait(false);
            // The body is read and redacted before any branch uses it, so the key cannot reach the
            // Detail text.
            string body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            string redacted = Redact(body);
            if (response.IsSuccessStatusCode)
            {
                return new LicenseMailSendResult(true, "Brevo accepted the license email.", Expected: true);
            }
            // A 400 whose redacted body mentions "email" is flagged Expected, as a recipient
            // problem. Any other refusal, for example a 401 with any body, is flagged unexpected.
            bool recipient = response.StatusCode == HttpStatusCode.BadRequest &&
                redacted.Contains("email", StringComparison.OrdinalIgnoreCase);
            return new LicenseMailSendResult(
                false,
                "Brevo refused the license email. HTTP " + (int)response.StatusCode + ". " + Truncate(redacted),
                recipient);
        }
        catch (Exception failure) when (failure is HttpRequestException or TaskCanceledException)
        {
            // TaskCanceledException covers both the client timeout and a cancelled token, and both
            // are reported as unreachable. Any other exception type escapes this method.
            return new LicenseMailSendResult(false, "Brevo could not be reached. " + failure.Message, Expected: false);
        }
    }

    /// <summary>
    /// Replaces every ordinal occurrence of the key, and a null body becomes empty. The empty-key
    /// guard matters because string.Replace throws when asked to search for an empty string.
    /// </summary>
    private string Redact(string? body)
    {
        if (_apiKey.Length == 0) return body ?? string.Empty;
        return (body ?? string.Empty).Replace(_apiKey, "[redacted]", StringComparison.Ordinal);
    }

    /// <summary>
    /// Turns line breaks into spaces so Detail stays on one line, then keeps at most 500
    /// characters; a 620-character body comes back as its first 500.
    /// </summary>
    private static string Truncate(string value)
    {
        string text = value.Replace('\r', ' ').Replace('\n', ' ').Trim();
        return text.Length <= 500 ? text : text[..500];
    }
}
