using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace LorleVel.Tithely
{
    /// <summary>
    /// The read-only enforcement layer: a handler wrapped
    /// by <see cref="Guard"/> lets only GET charges-list and GET
    /// charges/{id} through. A POST/PATCH/DELETE — or any non-charges
    /// path — cannot be sent: the handler throws before a socket opens.
    /// </summary>
    public static class TithelyReadOnly
    {
        /// <summary>
        /// Wraps an inner handler so disallowed requests can never reach the
        /// wire. Blocks on HttpMethod and on request path so a future
        /// caller bug cannot reach a write endpoint either.
        /// </summary>
        public static HttpMessageHandler Guard(HttpMessageHandler inner)
        {
            return new ReadOnlyHandler(inner);
        }

        /// <summary>Throws unless the request is GET charges-list or
        /// GET charges/{id}. Called by <see cref="ReadOnlyHandler"/> for
        /// every request; exposed so tests can prove the gate.</summary>
        public static void EnsureListOrRetrieve(HttpMethod method, Uri? uri)
        {
            if (uri == null)
                throw new InvalidOperationException("Tithe.ly calls are limited to charges-list and charges/{id}.");

            // For absolute URIs the host and query are left out. A relative URI is used as written
            // and cleaned up in Normalize.
            string path = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString;
            EnsureListOrRetrieve(method, path);
        }

        public static void EnsureListOrRetrieve(HttpMethod method, string path)
        {
            // The method is checked before the path, so a write to an allowed path still fails
            // with the read-only message.
            if (!IsGet(method))
                throw new InvalidOperationException("Tithe.ly is read-only. POST and DELETE are not used.");

            if (!IsListOrRetrieve(path))
                throw new InvalidOperationException("Tithe.ly calls are limited to charges-list and charges/{id}.");
        }

        /// <summary>Path is charges-list or charges/{id} (query-agnostic).</summary>
        public static bool IsListOrRetrieve(string path)
        {
            string normalized = Normalize(path);
            if (normalized.Equals("charges-list", StringComparison.OrdinalIgnoreCase))
                return true;
            // Only one segment after "charges/" is allowed, because a '/' inside the candidate
            // fails IsSafeChargeId.
            return TryChargeId(normalized, out _);
        }

        /// <summary>A bounded charge identifier, never the reserved
        /// charges-list segment.</summary>
        public static bool TryChargeId(string path, out string chargeId)
        {
            chargeId = string.Empty;
            string normalized = Normalize(path);
            if (!normalized.StartsWith("charges/", StringComparison.OrdinalIgnoreCase))
                return false;

            string candidate = normalized.Substring("charges/".Length);
            if (!IsSafeChargeId(candidate))
                return false;

            chargeId = candidate;
            return true;
        }

        /// <summary>Bounded charge identifier: 1-80 characters of [A-Za-z0-9_-]
        /// and not the reserved list segment.</summary>
        public static bool IsSafeChargeId(string chargeId)
        {
            if (string.IsNullOrWhiteSpace(chargeId)) return false;
            string trimmed = chargeId.Trim();
            // Length is measured after trimming. The check allows 1 to 80 characters, the same
            // limit NormalizeTransactionId uses before hashing.
            if (trimmed.Length < 1 || trimmed.Length > 80) return false;
            foreach (char c in trimmed)
            {
                if (!char.IsAsciiLetterOrDigit(c) && c != '_' && c != '-')
                    return false;
            }
            return true;
        }

        // ------------------------------------------------------------------

        private static bool IsGet(HttpMethod method)
        {
            return method != null && method.Method.Equals("GET", StringComparison.OrdinalIgnoreCase);
        }

        // Normalizes a path for comparison: query and fragment removed,
        // anything up to the api/v1/ prefix stripped, slashes trimmed.
        private static string Normalize(string? path)
        {
            if (string.IsNullOrWhiteSpace(path)) return string.Empty;
            string p = path.Trim();
            // The query and fragment are cut before the prefix search, so "api/v1/" inside a query
            // string cannot shift the path.
            int q = p.IndexOf('?', StringComparison.Ordinal);
            if (q >= 0) p = p.Substring(0, q);
            int h = p.IndexOf('#', StringComparison.Ordinal);
            if (h >= 0) p = p.Substring(0, h);
            p = p.Trim().TrimStart('/');
            // Strip the documented base-URL prefix so a relative request and a
            // full URI both normalize to "charges/{id}" or "charges-list".
            const string basePrefix = "api/v1/";
            // Everything up to the first "api/v1/" is removed, wherever it appears in the path.
            int b = p.IndexOf(basePrefix, StringComparison.OrdinalIgnoreCase);
            if (b >= 0) p = p.Substring(b + basePrefix.Length);
            return p.Trim('/');
        }

        private sealed class ReadOnlyHandler : DelegatingHandler
        {
            public ReadOnlyHandler(HttpMessageHandler inner) : base(inner) { }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Method check here, before any socket opens.
                TithelyReadOnly.EnsureListOrRetrieve(request.Method, request.RequestUri);
                // This is reached only when the guard has not thrown. Refused requests raise
                // InvalidOperationException and never reach the inner handler.
                return base.SendAsync(request, cancellationToken);
            }
        }
    }

    /// <summary>
    /// Documentation-shaped sample data: a trimmed charges-list response
    /// body, no network.
    /// </summary>
    public static class TithelySample
    {
        /// <summary>GET charges-list shape covering a General Fund gift, a
        /// named fund, an unknown fund and a refund.</summary>
        public const string Json = @"{
  ""status"": ""success"",
  ""type"": ""List"",
  ""data"": [
    {
      ""charge_id"": ""ch_sample_general"",
      ""charge_status"": ""charged"",
      ""amount"": ""2700"",
      ""net_amount"": ""2591"",
      ""fees"": 109,
      ""currency"": ""USD"",
      ""giving_type"": ""General Fund"",
      ""charge_date"": ""1789862400"",
      ""payment_method"": ""pm_sample"",
      ""organization"": ""org_sample"",
      ""donor_account"": ""user_ada"",
      ""donor"": { ""email"": ""ada@example.com"", ""first_name"": ""Ada"", ""last_name"": ""Lovelace"" }
    },
    {
      ""charge_id"": ""ch_sample_building"",
      ""charge_status"": ""charged"",
      ""amount"": ""5000"",
      ""currency"": ""USD"",
      ""giving_type"": ""Building"",
      ""charge_date"": ""1789948800"",
      ""donor_account"": ""user_grace"",
      ""email"": ""grace@example.com"",
      ""donor_name"": ""Grace Hopper""
    },
    {
      ""charge_id"": ""ch_sample_unknown"",
      ""charge_status"": ""charged"",
      ""amount"": ""1000"",
      ""currency"": ""USD"",
      ""giving_type"": ""Youth Camp"",
      ""charge_date"": ""1790035200"",
      ""donor_account"": ""user_new"",
      ""email"": ""newgiver@example.com"",
      ""donor_name"": ""New Giver""
    },
    {
      ""charge_id"": ""ch_sample_refund"",
      ""charge_status"": ""refunded"",
      ""amount"": ""2500"",
      ""currency"": ""USD"",
      ""giving_type"": ""Offering"",
      ""charge_date"": ""1789776000"",
      ""donor_account"": ""user_ada""
    }
  ]
}";

        /// <summary>Single-charge response for a charge id the sample list
        /// holds; empty when there is none.</summary>
        public static string ChargeJson(string chargeId)
        {
            // A blank id returns empty before the sample is parsed.
            if (string.IsNullOrWhiteSpace(chargeId)) return string.Empty;
            using JsonDocument document = JsonDocument.Parse(Json);
            if (!document.RootElement.TryGetProperty("data", out JsonElement data)
                || data.ValueKind != JsonValueKind.Array)
                return string.Empty;
            foreach (JsonElement row in data.EnumerateArray())
            {
                if (!row.TryGetProperty("charge_id", out JsonElement id)) continue;
                // The id is compared trimmed and case-sensitive.
                if (!string.Equals(id.GetString(), chargeId.Trim(), StringComparison.Ordinal)) continue;
                // The row is wrapped in the same status/data envelope that a retrieve response
                // uses.
                return "{\"status\":\"success\",\"data\":" + row.GetRawText() + "}";
            }
            return string.Empty;
        }
    }
}
