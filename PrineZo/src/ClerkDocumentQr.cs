/*
 * Turns a document id into a member link by adding a lorlevel_clerk query parameter to a church
 * site address. It renders that link as a QR PNG and can place it on a one-page Letter PDF.
 * TryMemberUrl falls back to the preferred website when no WordPress address is set.
 * TryMemberSiteUrl uses only the WordPress address and needs the ChurchWebsite feature.
 * TryShowAfterSave chains TryMemberSiteUrl with Png.
 */
using System.Globalization;
using QRCoder;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace PrineZo
{
    public static class ClerkDocumentQr
    {
        public const string QueryName = "lorlevel_clerk";

        /// <summary>
        /// An empty string is the only failure signal. For a site whose query is "a=1" and id 42,
        /// the query becomes "a=1&amp;lorlevel_clerk=42"; with no query it is just
        /// "lorlevel_clerk=42".
        /// </summary>
        public static string MemberUrl(string site, int documentId)
        {
            if (documentId <= 0 || string.IsNullOrWhiteSpace(site)) return string.Empty;
            if (!Uri.TryCreate(site.Trim(), UriKind.Absolute, out Uri root)) return string.Empty;
            if (root.Scheme != Uri.UriSchemeHttp && root.Scheme != Uri.UriSchemeHttps) return string.Empty;
            UriBuilder builder = new(root);
            // UriBuilder.Query carries a leading '?' when it is not empty. It is stripped here so
            // the rebuilt query does not end up with two.
            string query = builder.Query.StartsWith('?') ? builder.Query[1..] : builder.Query;
            // The invariant culture keeps the id as plain digits whatever the machine's culture.
            string piece = QueryName + "=" + documentId.ToString(CultureInfo.InvariantCulture);
            builder.Query = query.Length == 0 ? piece : query + "&" + piece;
            return builder.Uri.AbsoluteUri;
        }

        public static bool TryMemberUrl(int documentId, out string url)
        {
            string site = ChurchTenantService.Instance.WordPressSiteUrl;
            if (string.IsNullOrWhiteSpace(site)) site = ChurchTenantService.Instance.PreferredWebsiteUrl;
            url = MemberUrl(site, documentId);
            return url.Length > 0;
        }

        /// <summary>
        /// Only the church's WordPress site receives the code.
        /// </summary>
        public static bool TryMemberSiteUrl(int documentId, out string url)
        {
            url = string.Empty;
            // Unlike TryMemberUrl, there is no fallback to the preferred website here.
            if (!ChurchFeatureSetup.IsOn("ChurchWebsite")) return false;
            url = MemberUrl(ChurchTenantService.Instance.WordPressSiteUrl, documentId);
            return url.Length > 0;
        }

        /// <summary>An empty PNG means there is no code to show.</summary>
        public static bool TryShowAfterSave(int documentId, out string url, out byte[] png)
        {
            url = string.Empty;
            png = Array.Empty<byte>();
            if (!TryMemberSiteUrl(documentId, out url)) return false;
            try
            {
                png = Png(url);
            }
            catch (Exception ex)
            {
                // On a drawing failure, url stays set but png is emptied and false is returned.
                SimpleFileLogger.LogError("A clerk code could not be drawn.", ex);
                png = Array.Empty<byte>();
                return false;
            }
            return png.Length > 0;
        }

        public static byte[] Png(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return Array.Empty<byte>();
            using QRCodeGenerator generator = new();
            using QRCodeData data = generator.CreateQrCode(url.Trim(), QRCodeGenerator.ECCLevel.Q);
            using PngByteQRCode code = new(data);
            // Error level Q lets a scanner recover about a quarter of damaged modules. The
            // argument 12 is the pixel size of each module.
            return code.GetGraphic(12);
        }

        public static byte[] PrintPdf(string url, string caption)
        {
            byte[] png = Png(url);
            // An empty link gives an empty PDF, with no page produced.
            if (png.Length == 0) return Array.Empty<byte>();
            // The license must be set before GeneratePdf runs.
            QuestPDF.Settings.License = LicenseType.Community;
            string line = caption ?? string.Empty;
            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.Letter);
                    page.Margin(48);
                    page.DefaultTextStyle(style => style.FontSize(14).FontFamily("Segoe UI"));
                    page.Content().AlignCenter().AlignMiddle().Column(column =>
                    {
                        column.Item().AlignCenter().Width(220).Height(220).Image(png).FitArea();
                        // A null or empty caption leaves the page with only the code.
                        if (line.Length > 0)
                            column.Item().AlignCenter().PaddingTop(16).Text(line).FontSize(14);
                    });
                });
            }).GeneratePdf();
        }
    }
}
