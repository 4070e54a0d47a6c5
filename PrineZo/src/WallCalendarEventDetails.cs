using System.Net;
using System.Text.RegularExpressions;

namespace PrineZo;

/// <summary>One web address offered in an event's details: label first, then where it points.</summary>
public sealed class WallCalendarLink
{
	public string Text { get; init; } = "";
	public string Url { get; init; } = "";
}

/// <summary>
/// All of the Google event beneath a day cell's headline, laid out for the details window. Pure
/// string work, so it is testable off the UI thread: finding the web addresses an event carries,
/// in both the rich description Google returns as HTML and the plain-text fallback.
/// </summary>
public static class WallCalendarEventDetails
{
	public static bool IsHttp(string url)
	{
		if (string.IsNullOrWhiteSpace(url))
		{
			return false;
		}
		return url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
			|| url.StartsWith("http://", StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Turn Google's HTML description into the plain text the window shows: line breaks and paragraph ends
	/// survive as line breaks, tags go, and entities (&amp;amp;, &amp;nbsp;, &amp;#39;) are decoded.
	/// </summary>
	public static string ToPlainText(string? html)
	{
		if (string.IsNullOrWhiteSpace(html))
		{
			return "";
		}
		string text = Regex.Replace(html, "<\\s*br\\s*/?>", "\n", RegexOptions.IgnoreCase);
		text = Regex.Replace(text, "<\\s*/p\\s*>", "\n", RegexOptions.IgnoreCase);
		// Tags are removed before decoding, so an encoded "&lt;b&gt;" comes out as literal text
		// and not as a tag.
		text = Regex.Replace(text, "<[^>]+>", "");
		return WebUtility.HtmlDecode(text).Trim();
	}

	/// <summary>
	/// The web addresses in the HTML description, plus anything in the plain text the HTML did not already
	/// show, then the event's dedicated link fields — de-duplicated in that order, each labelled by what it
	/// says around the address. Anything that is not http or https is dropped.
	/// </summary>
	public static IReadOnlyList<WallCalendarLink> Collect(string? html, IEnumerable<WallCalendarLink>? extras)
	{
		var links = new List<WallCalendarLink>();

		if (!string.IsNullOrWhiteSpace(html))
		{
			foreach (Match match in Anchor.Matches(html))
			{
				string url = WebUtility.HtmlDecode(match.Groups["url"].Value).Trim();
				string label = ToPlainText(match.Groups["text"].Value);
				Add(links, label.Length == 0 ? url : label, url);
			}

			// The plain-text pass runs after the anchors, so an address that also appears as a
			// link keeps the anchor's label; Add drops the later duplicate.
			string plain = ToPlainText(html);
			foreach (Match match in BareUrl.Matches(plain))
			{
				string url = match.Value.TrimEnd('.', ',', ';', ')');
				Add(links, url, url);
			}
		}

		if (extras is not null)
		{
			foreach (WallCalendarLink extra in extras)
			{
				Add(links, extra.Text, extra.Url);
			}
		}

		return links;
	}

	private static void Add(List<WallCalendarLink> links, string text, string url)
	{
		if (!IsHttp(url))
		{
			return;
		}
		foreach (WallCalendarLink existing in links)
		{
			// URLs are compared ignoring case across the whole string, so addresses that differ
			// only in path case count as one. The first one seen wins.
			if (string.Equals(existing.Url, url, StringComparison.OrdinalIgnoreCase))
			{
				return;
			}
		}
		links.Add(new WallCalendarLink { Text = string.IsNullOrWhiteSpace(text) ? url : text.Trim(), Url = url });
	}

	private static readonly Regex Anchor = new(
		"<a\\b[^>]*?href\\s*=\\s*(?:\"(?<url>[^\"]*)\"|'(?<url>[^']*)'|(?<url>[^\\s>]+))[^>]*>(?<text>.*?)</a>",
		RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

	// A bare address in running text.
	private static readonly Regex BareUrl = new(
		"https?://[^\\s<>\"']+",
		RegexOptions.Compiled | RegexOptions.IgnoreCase);
}
