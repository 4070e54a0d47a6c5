/*
 * Sends one JSON POST to a provider, letting the caller add its own headers through the authorize
 * callback, and wraps the outcome in AiHttpBody instead of throwing. A non-success status is
 * logged by its number only and becomes a message named for the provider. A timeout or a network
 * failure becomes that provider's offline message, and any other exception becomes a generic
 * message.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace PrineZo;

/// <summary>Posts JSON to an AI provider.</summary>
internal static class AiProviderHttp
{
	/// <summary>Shared by every provider so transport failures read the same way.</summary>
	public static async Task<AiHttpBody> PostJsonAsync(
		string url, string json, TimeSpan timeout, Action<HttpRequestMessage> authorize, string providerName)
	{
		try
		{
			// A new client is created for each call, with the caller's timeout, and it is disposed
			// when the call returns.
			using var client = new HttpClient { Timeout = timeout };
			using var request = new HttpRequestMessage(HttpMethod.Post, url);
			request.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
			// The authorize callback may be null, in which case the request goes out with no extra
			// headers.
			authorize?.Invoke(request);
			request.Content = new StringContent(json, Encoding.UTF8, "application/json");

			using var response = await client.SendAsync(request);
			string body = await response.Content.ReadAsStringAsync();
			if (!response.IsSuccessStatusCode)
			{
				SimpleFileLogger.LogError("Ask LorleVel HTTP " + ((int)response.StatusCode));
				return AiHttpBody.Failed(AskLorleVelClient.MessageForProvider((int)response.StatusCode, providerName));
			}
			return AiHttpBody.Succeeded(body);
		}
		catch (TaskCanceledException) { return AiHttpBody.Failed(AskLorleVelClient.OfflineFor(providerName)); }
		catch (HttpRequestException) { return AiHttpBody.Failed(AskLorleVelClient.OfflineFor(providerName)); }
		catch (Exception) { return AiHttpBody.Failed("Ask LorleVel™ could not get an answer. Try again in a moment."); }
	}
}

/// <summary>
/// Succeeded and Failed never leave Body or Error null. A default value, however, has Ok false and
/// both strings null.
/// </summary>
internal readonly struct AiHttpBody
{
	public bool Ok { get; init; }
	public string Body { get; init; }
	public string Error { get; init; }

	public static AiHttpBody Succeeded(string body) => new()
	{
		Ok = true, Body = body ?? string.Empty, Error = string.Empty
	};

	public static AiHttpBody Failed(string error) => new()
	{
		Ok = false, Body = string.Empty, Error = error ?? string.Empty
	};
}
