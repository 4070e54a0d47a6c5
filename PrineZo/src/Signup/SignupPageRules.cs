using System.Globalization;
using System.Text;

namespace PrineZo.Signup;

/// <summary>
/// One person-facing sign-up page, as the admin draws it.
/// </summary>
public sealed class SignupPageDraft
{
	public int Id { get; set; }
	public string Title { get; set; } = string.Empty;
	public string Description { get; set; } = string.Empty;
	public string ImagePath { get; set; } = string.Empty;
	public string ListKind { get; set; } = SignupPageRules.ListNewsletter;
	public int GroupId { get; set; }
	public bool NameRequired { get; set; }
	public bool DoubleOptIn { get; set; }
	public string ThankYou { get; set; } = string.Empty;
	public string Slug { get; set; } = string.Empty;
}

/// <summary>
/// One submission, as the website wrote it.
/// </summary>
public sealed class SignupSubmission
{
	public int PageId { get; set; }
	public string ListKind { get; set; } = SignupPageRules.ListNewsletter;
	public int GroupId { get; set; }
	public string Name { get; set; } = string.Empty;
	public string Email { get; set; } = string.Empty;
}

/// <summary>
/// What applying one submission to Rock means, decided without touching it.
/// </summary>
public sealed class SignupApplyPlan
{
	/// <summary>create | update | ambiguous | invalid.</summary>
	public string Action { get; set; } = "invalid";
	public bool SetNewsletter { get; set; }
	public int GroupId { get; set; }
	public string First { get; set; } = string.Empty;
	public string Last { get; set; } = string.Empty;
}

/// <summary>
/// The rules for sign-up pages, held apart from the website and from Rock so
/// they can be tested without either.
/// </summary>
public static class SignupPageRules
{
	public const string ListNewsletter = "newsletter";
	public const string ListGroup = "group";

	public const string MailSubject = "[LorleVel Sign-up]";

	/// <summary>Five submissions per person (email or IP) per hour.</summary>
	public const int RateLimit = 5;
	/// <summary>
	/// The window is in seconds. 3600 is one hour, matching RateLimit's description.
	/// </summary>
	public const int RateWindowSeconds = 3600;

	/// <returns>A message naming what is missing, or null when complete.</returns>
	public static string Validate(SignupPageDraft page)
	{
		if (page == null || string.IsNullOrWhiteSpace(page.Title))
			return "Signup_NeedTitle";
		// The kind is compared ignoring case. Any kind other than group needs no group.
		if (string.Equals(page.ListKind, ListGroup, StringComparison.OrdinalIgnoreCase) && page.GroupId <= 0)
			return "Signup_NeedGroup";
		return null;
	}

	/// <summary>
	/// The page's URL name: its title in lower case, dashes between words,
	/// and the page's number on the end so two pages may share a title.
	/// </summary>
	public static string Slug(string title, int id)
	{
		var sb = new StringBuilder();
		var dash = false;
		var text = (title ?? string.Empty).Trim().ToLowerInvariant();
		for (var i = 0; i < text.Length; i++)
		{
			var c = text[i];
			// Only ASCII letters and digits are kept. Any other character, accented letters
			// included, acts as a word break.
			if ((c >= 'a' && c <= 'z') || (c >= '0' && c <= '9'))
			{
				sb.Append(c);
				dash = false;
			}
			else if (!dash && sb.Length > 0)
			{
				sb.Append('-');
				dash = true;
			}
		}
		var word = sb.ToString().Trim('-');
		if (word.Length == 0) word = "signup";

		// "Easter Brunch!" with id 12 gives "easter-brunch-12". A page not yet numbered (id 0)
		// gets no suffix.
		return id > 0 ? word + "-" + id.ToString(CultureInfo.InvariantCulture) : word;
	}

	/// <summary>
	/// The web page a person is sent to: the church's own site plus the page's
	/// URL name. Empty when the church's site is not an absolute http(s) address.
	/// </summary>
	public static string PublicUrl(string churchSite, string slug)
	{
		if (!Uri.TryCreate((churchSite ?? string.Empty).Trim(), UriKind.Absolute, out var uri)
			|| (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
			return string.Empty;

		var path = (slug ?? string.Empty).Trim().Trim('/');
		if (path.Length == 0) return string.Empty;

		return uri.GetLeftPart(UriPartial.Authority).TrimEnd('/') + "/signup/" + path + "/";
	}

	/// <summary>
	/// The honeypot - a field no person sees but a bot fills in. A
	/// submission carrying it is a bot, and is simply
	/// dropped before anything else is considered.
	/// </summary>
	public static bool HoneypotTripped(string honeypot)
	{
		return !string.IsNullOrWhiteSpace(honeypot);
	}

	/// <summary>
	/// Whether this person - by email or by IP - has already used the page
	/// too often within the window.
	/// </summary>
	public static bool TooMany(IEnumerable<DateTime> hits, DateTime now)
	{
		if (hits == null) return false;

		var recent = 0;
		foreach (var hit in hits)
		{
			var age = (now - hit).TotalSeconds;
			// Hits stamped after now are not counted. A hit exactly 3600 s old still counts. With
			// five hits in the window, the next one is refused.
			if (age >= 0 && age <= RateWindowSeconds) recent++;
		}
		return recent >= RateLimit;
	}

	/// <summary>
	/// One line per fact: plain, nothing to parse beyond the line start.
	/// </summary>
	public static string MailBody(SignupSubmission submission)
	{
		if (submission == null) return string.Empty;

		// The line keys must stay the same as the ones ParseMail looks for. Lines end in "\n", and
		// ParseMail also accepts "\r\n".
		return "Page: " + submission.PageId.ToString(CultureInfo.InvariantCulture) + "\n"
			+ "List: " + (submission.ListKind ?? string.Empty).Trim() + "\n"
			+ "Group: " + submission.GroupId.ToString(CultureInfo.InvariantCulture) + "\n"
			+ "Name: " + (submission.Name ?? string.Empty).Trim() + "\n"
			+ "Email: " + (submission.Email ?? string.Empty).Trim() + "\n";
	}

	/// <summary>
	/// The submission out of a signup mail's body. Null when no email could be
	/// read.
	/// </summary>
	public static SignupSubmission ParseMail(string body)
	{
		var submission = new SignupSubmission();
		var hasEmail = false;
		foreach (var raw in (body ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
		{
			// Lines with no key before a colon are skipped. Values may hold colons, since only the
			// first colon splits.
			var colon = raw.IndexOf(':');
			if (colon <= 0) continue;
			var key = raw.Substring(0, colon).Trim();
			var value = raw.Substring(colon + 1).Trim();
			if (key.Equals("Page", StringComparison.OrdinalIgnoreCase) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var page)) submission.PageId = page;
			else if (key.Equals("List", StringComparison.OrdinalIgnoreCase)) submission.ListKind = value;
			else if (key.Equals("Group", StringComparison.OrdinalIgnoreCase) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var group)) submission.GroupId = group;
			else if (key.Equals("Name", StringComparison.OrdinalIgnoreCase)) submission.Name = value;
			else if (key.Equals("Email", StringComparison.OrdinalIgnoreCase))
			{
				submission.Email = value;
				// A later Email line overrides an earlier one, both the value and whether it
				// counts.
				hasEmail = value.Contains('@');
			}
		}
		return hasEmail ? submission : null;
	}

	/// <summary>
	/// What to do with a submission given how many matching Rock people
	/// already have its email. Zero matches creates; exactly one is updated;
	/// more than one is a flag, never a guess.
	/// </summary>
	public static SignupApplyPlan Plan(SignupSubmission submission, int matchCount)
	{
		var plan = new SignupApplyPlan();
		// The default plan is "invalid" with nothing set to apply.
		if (submission == null || string.IsNullOrWhiteSpace(submission.Email) || !submission.Email.Contains('@'))
			return plan;

		// Any kind but group, including an empty one, counts as newsletter. This matches Validate.
		var newsletter = !string.Equals(submission.ListKind, ListGroup, StringComparison.OrdinalIgnoreCase);
		if (!newsletter && submission.GroupId <= 0) return plan;
		// Ambiguous returns before anything is set, so nothing is applied to any of the matches.
		if (matchCount > 1)
		{
			plan.Action = "ambiguous";
			return plan;
		}

		plan.SetNewsletter = newsletter;
		plan.GroupId = newsletter ? 0 : submission.GroupId;
		// An update carries no names. Only a create fills First and Last.
		if (matchCount == 1)
		{
			plan.Action = "update";
			return plan;
		}
		plan.Action = "create";
		SplitName(submission.Name, submission.Email, out var first, out var last);
		plan.First = first;
		plan.Last = last;
		return plan;
	}

	/// <summary>
	/// A name as a person wrote it, divided into first and the rest. One word
	/// is both; with no name at all the local part of the email is used.
	/// </summary>
	public static void SplitName(string name, string email, out string first, out string last)
	{
		// Runs of whitespace collapse to single spaces. "  Mary  Ann Lee " becomes first "Mary"
		// and last "Ann Lee".
		var text = string.Join(' ', (name ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
		if (text.Length == 0)
		{
			// An empty email's local part is empty, so the first name becomes "Friend".
			var local = (email ?? string.Empty).Split('@')[0];
			first = local.Length == 0 ? "Friend" : local;
			last = "Visitor";
			return;
		}
		var cut = text.IndexOf(' ');
		if (cut < 0)
		{
			// A single word fills both parts. "Cher" gives first "Cher" and last "Cher".
			first = text;
			last = text;
			return;
		}
		first = text.Substring(0, cut);
		last = text.Substring(cut + 1).Trim();
		if (last.Length == 0) last = first;
	}
}

/// <summary>What one publish attempt did, so the screen and a log say it the same way.</summary>
public sealed class SignupPublishResult
{
	public bool Ok { get; init; }
	public string Message { get; init; } = string.Empty;
}
