using System.Net;
using System.Text;

namespace PrineZo;

/// <summary>
/// Everything one email is built from, gathered before rendering.
/// The composer fills this in; the renderer only reads it, so building
/// an email is a single call with no hidden lookups.
/// </summary>
public sealed class NewsletterRenderInput
{
	/// <summary>The template being sent.</summary>
	public NewsletterTemplate Template { get; init; } = new();
	/// <summary>Field values already worked out for this recipient.</summary>
	public NewsletterMergeFields Fields { get; init; } = new();
	/// <summary>The recipient's language, used when filling in the fields.</summary>
	public string LanguageCode { get; init; } = "en";
	/// <summary>Upcoming church-calendar events for the newsletter's events sections.</summary>
	public IReadOnlyList<NewsletterEventLine> Events { get; init; } = Array.Empty<NewsletterEventLine>();
	/// <summary>Prayer summaries the editor approved for the newsletter's prayer sections.</summary>
	public IReadOnlyList<string> PrayerSummaries { get; init; } = Array.Empty<string>();
	/// <summary>Image bytes the sender chose, keyed by section id.</summary>
	public IReadOnlyDictionary<string, byte[]> Images { get; init; } = new Dictionary<string, byte[]>();
	/// <summary>Mailing address, if the church has one.</summary>
	public string PostalAddress { get; init; } = string.Empty;
	/// <summary>What an events section says when there are no upcoming events.</summary>
	public string EmptyEvents { get; init; } = string.Empty;
	/// <summary>What a prayers section says when there are no approved requests.</summary>
	public string EmptyPrayers { get; init; } = string.Empty;
	/// <summary>Small gray line at the bottom of every newsletter.</summary>
	public string FooterNote { get; init; } = string.Empty;
	/// <summary>
	/// Ready-made HTML poll inserted after the newsletter sections (already escaped for email).
	/// Empty when the letter has no poll or the poll has gone.
	/// </summary>
	public string PollHtml { get; init; } = string.Empty;
}

/// <summary>
/// Turns a newsletter template and the people on it into one HTML email.
/// Pure and synchronous: the caller supplies names, dates, events, prayers,
/// and image bytes so this stays easy to test.
/// </summary>
public static class NewsletterHtml
{
	/// <summary>The newsletter's subject line with the fields filled in.</summary>
	public static string Subject(NewsletterRenderInput input)
	{
		ArgumentNullException.ThrowIfNull(input);
		return NewsletterMerge.Apply(input.Template.Subject, input.Fields, input.LanguageCode);
	}

	public static string Render(NewsletterRenderInput input)
	{
		ArgumentNullException.ThrowIfNull(input);
		var html = new StringBuilder();
		html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\">");
		html.Append("<meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\">");
		html.Append("<title>");
		// The subject is merged first and then HTML-encoded, so a church name containing "&" or
		// "<" cannot break the markup.
		html.Append(Encode(Subject(input)));
		html.Append("</title></head>");
		// "#e9eff8" is intentional: it is the outer gutter behind the 600px newsletter, not theme text or fill.
		html.Append("<body style=\"margin:0;padding:0;background-color:#e9eff8;\">");
		html.Append("<table role=\"presentation\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" style=\"background-color:#e9eff8;\">");
		html.Append("<tr><td align=\"center\" style=\"padding:16px 8px;\">");
		// Outlook ignores max-width, so the mso conditional comments wrap the content in a fixed
		// 600px table that only Outlook reads.
		html.Append("<!--[if mso]><table role=\"presentation\" width=\"600\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\"><tr><td><![endif]-->");
		// Other clients use width:100% with max-width:600px, so the layout narrows on phones and
		// is capped on desktops.
		html.Append("<table role=\"presentation\" width=\"600\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" style=\"width:100%;max-width:600px;background-color:#ffffff;\">");
		AppendHeader(html, input);
		// A template with null Sections still renders a header and footer.
		foreach (var section in input.Template.Sections ?? new List<NewsletterSection>())
			AppendSection(html, input, section);
		AppendPoll(html, input.PollHtml);
		AppendFooter(html, input);
		html.Append("</table>");
		html.Append("<!--[if mso]></td></tr></table><![endif]-->");
		html.Append("</td></tr></table></body></html>");
		return html.ToString();
	}

	// Dark slate (#0f2547) reads as letterhead.
	private static void AppendHeader(StringBuilder html, NewsletterRenderInput input)
	{
		var church = NewsletterMerge.Apply("{ChurchName}", input.Fields, input.LanguageCode);
		html.Append("<tr><td style=\"background-color:#0f2547;padding:20px 24px;font-family:Segoe UI,Arial,sans-serif;font-size:22px;line-height:28px;color:#ffffff;\">");
		html.Append(Encode(church));
		html.Append("</td></tr>");
	}

	private static void AppendSection(StringBuilder html, NewsletterRenderInput input, NewsletterSection section)
	{
		if (section == null) return;
		var heading = NewsletterMerge.Apply(section.Heading, input.Fields, input.LanguageCode);
		var body = NewsletterMerge.Apply(section.Body, input.Fields, input.LanguageCode);

		html.Append("<tr><td style=\"padding:20px 24px 8px 24px;font-family:Segoe UI,Arial,sans-serif;font-size:20px;line-height:26px;color:#0f172a;font-weight:600;\">");
		html.Append(Encode(heading));
		html.Append("</td></tr>");

		if (body.Length > 0)
		{
			html.Append("<tr><td style=\"padding:0 24px 8px 24px;font-family:Segoe UI,Arial,sans-serif;font-size:16px;line-height:24px;color:#0f172a;word-wrap:break-word;\">");
			html.Append(EncodeLines(body));
			html.Append("</td></tr>");
		}

		AppendImage(html, input, section);

		// Kinds are compared exactly and case-sensitively. "text" and "spotlight" sections get no
		// list, and a misspelled kind quietly shows no events or prayers.
		if (section.Kind == "events")
		{
			AppendLines(html, EventLines(input), input.EmptyEvents);
		}
		else if (section.Kind == "prayers")
		{
			AppendLines(html, input.PrayerSummaries, input.EmptyPrayers);
		}
	}

	// A missing picture is skipped so it cannot sink the whole send.
	// width="552" (600 minus 24px padding each side) stops Gmail and Outlook shrink-wrapping the image;
	// max-width:552px+height:auto keeps phones from cropping it.
	private static void AppendImage(StringBuilder html, NewsletterRenderInput input, NewsletterSection section)
	{
		if (input.Images == null || string.IsNullOrWhiteSpace(section.Id)) return;
		if (!input.Images.TryGetValue(section.Id, out var bytes) || bytes == null || bytes.Length == 0) return;
		var heading = NewsletterMerge.Apply(section.Heading, input.Fields, input.LanguageCode);
		html.Append("<tr><td style=\"padding:8px 24px 8px 24px;\">");
		// The data URI always says JPEG because NewsletterImages stores every picture re-encoded
		// as JPEG.
		html.Append("<img src=\"data:image/jpeg;base64,");
		html.Append(Convert.ToBase64String(bytes));
		html.Append("\" width=\"552\" alt=\"");
		// The heading doubles as the alt text, so screen readers and blocked-image views still
		// show what the picture is.
		html.Append(Encode(heading));
		html.Append("\" style=\"display:block;width:100%;max-width:552px;height:auto;border:0;\">");
		html.Append("</td></tr>");
	}

	// One bullet per line, so recipients can read them at a glance.
	private static IReadOnlyList<string> EventLines(NewsletterRenderInput input)
	{
		var lines = new List<string>();
		if (input.Events == null) return lines;
		foreach (var row in input.Events)
		{
			var title = (row.Title ?? string.Empty).Trim();
			// An event with no title is dropped, even if it has a time and place.
			if (title.Length == 0) continue;
			var when = (row.When ?? string.Empty).Trim();
			var where = (row.Where ?? string.Empty).Trim();
			var line = new StringBuilder(title);
			// The time goes in front of the title, for example "Sunday, March 9, 2025, 10:00 AM —
			// Picnic (Park)".
			if (when.Length > 0) line.Insert(0, when + " — ");
			if (where.Length > 0)
			{
				line.Append(" (");
				line.Append(where);
				line.Append(')');
			}
			lines.Add(line.ToString());
		}
		return lines;
	}

	private static void AppendLines(StringBuilder html, IReadOnlyList<string>? lines, string empty)
	{
		var filled = new List<string>();
		if (lines != null)
			foreach (var line in lines)
			{
				var text = (line ?? string.Empty).Trim();
				if (text.Length > 0) filled.Add(text);
			}

		html.Append("<tr><td style=\"padding:0 24px 8px 24px;font-family:Segoe UI,Arial,sans-serif;font-size:16px;line-height:24px;color:#0f172a;word-wrap:break-word;\">");
		// When every line is blank, the empty message is shown, and an empty message still leaves
		// an empty row.
		if (filled.Count == 0)
		{
			html.Append(Encode(empty ?? string.Empty));
		}
		else
		{
			// "&#8226; " is a bullet dot (U+2022): plain text cues instead of list CSS that mail clients strip.
			for (var i = 0; i < filled.Count; i++)
			{
				if (i > 0) html.Append("<br>");
				html.Append("&#8226; ");
				html.Append(Encode(filled[i]));
			}
		}
		html.Append("</td></tr>");
	}

	// An empty poll output is skipped so a newsletter with no poll stays identical to earlier letters.
	private static void AppendPoll(StringBuilder html, string? pollHtml)
	{
		var fragment = (pollHtml ?? string.Empty).Trim();
		if (fragment.Length == 0) return;
		html.Append("<tr><td style=\"padding:8px 24px 8px 24px;\">");
		// The poll fragment is added without encoding; the input states that it is already
		// escaped, so encoding it here would show its tags as text.
		html.Append(fragment);
		html.Append("</td></tr>");
	}

	private static void AppendFooter(StringBuilder html, NewsletterRenderInput input)
	{
		var church = NewsletterMerge.Apply("{ChurchName}", input.Fields, input.LanguageCode);
		html.Append("<tr><td style=\"padding:20px 24px 24px 24px;font-family:Segoe UI,Arial,sans-serif;font-size:13px;line-height:20px;color:#475569;\">");
		html.Append(Encode(church));
		var address = (input.PostalAddress ?? string.Empty).Trim();
		if (address.Length > 0)
		{
			html.Append("<br>");
			// A multi-line address keeps its line breaks in the footer.
			html.Append(EncodeLines(address));
		}
		var footerNote = (input.FooterNote ?? string.Empty).Trim();
		if (footerNote.Length > 0)
		{
			html.Append("<br>");
			html.Append(Encode(footerNote));
		}
		html.Append("</td></tr>");
	}

	// A literal newline in the plain-text text becomes a line break.
	private static string EncodeLines(string text)
	{
		// CRLF is changed to LF first, so text from a Windows text box gives one break per line
		// rather than a stray carriage return.
		var parts = (text ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).Split('\n');
		var html = new StringBuilder();
		for (var i = 0; i < parts.Length; i++)
		{
			if (i > 0) html.Append("<br>");
			html.Append(Encode(parts[i]));
		}
		return html.ToString();
	}

	/// <summary>
	/// WebUtility.HtmlEncode escapes &lt;, &gt;, &amp;, and quotes, which also makes the alt
	/// attribute safe.
	/// </summary>
	private static string Encode(string text) => WebUtility.HtmlEncode(text ?? string.Empty);
}
