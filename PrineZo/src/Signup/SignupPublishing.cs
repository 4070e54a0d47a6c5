using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using PrineZo.Polls;
using QRCoder;

namespace PrineZo.Signup;

/// <summary>QR codes for a signup page's address, to print.</summary>
public static class SignupQr
{
    public static string Svg(string url)
    {
        using var generator = new QRCodeGenerator();
        using QRCodeData data = generator.CreateQrCode(url ?? string.Empty, QRCodeGenerator.ECCLevel.Q);
        using var svg = new SvgQRCode(data);
        return svg.GetGraphic(10);
    }

    public static byte[] Png(string url)
    {
        using var generator = new QRCodeGenerator();
        using QRCodeData data = generator.CreateQrCode(url ?? string.Empty, QRCodeGenerator.ECCLevel.Q);
        using var png = new PngByteQRCode(data);
        return png.GetGraphic(10);
    }
}

/// <summary>Puts a signup page on the church website, or takes it down.</summary>
public static class SignupPublisher
{
    public static async Task<SignupPublishResult> SendAsync(SignupPageDraft page, bool delete)
    {
        string root = EmailPollSync.SiteRoot(ChurchTenantService.Instance.AnnouncementsApiUrl);
        string key = ChurchSecretStore.ReadActive("announcements-api-key");
        if (page == null || page.Id <= 0) return new SignupPublishResult { Ok = false, Message = "The signup page is not saved." };
        if (root.Length == 0 || string.IsNullOrWhiteSpace(key)) return new SignupPublishResult { Ok = false, Message = "The church website is not set up." };

        string json = Newtonsoft.Json.JsonConvert.SerializeObject(new
        {
            id = page.Id,
            slug = page.Slug,
            title = page.Title,
            description = page.Description,
            list = page.ListKind,
            groupId = page.GroupId,
            nameRequired = page.NameRequired,
            doubleOptIn = page.DoubleOptIn,
            thankYou = page.ThankYou,
            deleted = delete
        });
        try
        {
            using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
            using var request = new HttpRequestMessage(HttpMethod.Post, root + "/wp-json/lorlevel/v1/signup-pages");
            request.Headers.TryAddWithoutValidation("X-API-Key", key.Trim());
            request.Headers.TryAddWithoutValidation("User-Agent", "LorleVel-Signups");
            request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(true);
            return response.IsSuccessStatusCode
                ? new SignupPublishResult { Ok = true, Message = "The website has the signup page." }
                : new SignupPublishResult { Ok = false, Message = "The website answered " + (int)response.StatusCode + "." };
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            SimpleFileLogger.LogWarning("A signup page was not sent to the website.", ex);
            return new SignupPublishResult { Ok = false, Message = "The website could not be reached." };
        }
    }
}
