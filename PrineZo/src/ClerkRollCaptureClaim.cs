using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace PrineZo;

/// <summary>A roll-scan session, as its signed token carries it.</summary>
public sealed class ClerkRollCaptureClaim
{
	/// <summary>
	/// Every field here is copied from a token that passed the signature check.
	/// </summary>
	public int MeetingId { get; init; }
	public string PcId { get; init; } = string.Empty;
	public int UserId { get; init; }
	public long ExpiresUnix { get; init; }
}

/// <summary>One uploaded page the website is holding for the desk.</summary>
public sealed class ClerkRollCapturePage
{
	public int Id { get; init; }
	public byte[] Jpeg { get; init; } = Array.Empty<byte>();
}

/// <summary>What the session start answered, in the shape the caller works from.</summary>
public sealed class ClerkRollCaptureIssue
{
	public bool Ok { get; set; }
	public string Status { get; set; } = string.Empty;
	public string Token { get; set; } = string.Empty;
	public string Url { get; set; } = string.Empty;
	public int ExpiresIn { get; set; }
}

/// <summary>What the desk's poll was answered with.</summary>
public sealed class ClerkRollCapturePoll
{
	public bool Ok { get; set; }
	public string Status { get; set; } = string.Empty;
	public List<ClerkRollCapturePage> Pages { get; set; } = new();
}

/// <summary>
/// The roll-scan token, signed and read back.
///
/// FORMAT:
///
///     v1.{meetingId}.{pcId}.{userId}.{expiresUnix}.{nonce}.{mac}
///
/// The message signed is "v1" and the five fields, joined by newlines in that order.
/// The MAC is HMAC-SHA256 as lower-case hex, and it is compared in constant time over
/// its lower-cased form.
///
/// The PC id keeps only letters, digits and hyphens; a token whose id or nonce would
/// change on cleaning is rejected rather than truncated.
///
/// A token is rejected from its expiry second on; the visible code is open while the
/// expiry is still ahead.
/// </summary>
public static class ClerkRollCaptureToken
{
	/// <summary>The token's and the session's own lifetime, in seconds.</summary>
	public const int TtlSeconds = 900;

	/// <summary>The test fixture key.</summary>
	public const string KnownKey = "test-key";

	/// <summary>A known token for the fixture key.</summary>
	public const string KnownToken =
		"v1.12.Front-Desk.7.1700000000.abc.07ecb14b960448a3a03397f92bae2ce8b2b2884c2928faa508ed3620e768aa58";

	/// <summary>
	/// The PC id with everything the token refuses removed.
	///
	/// Letters, digits and hyphens survive, in order, 80 at most. Everything else is dropped,
	/// which is how CR, LF and dots stop being able to split or reshape the message.
	/// </summary>
	public static string CleanPc(string value)
	{
		StringBuilder kept = new StringBuilder();
		string source = value ?? string.Empty;
		for (int i = 0; i < source.Length; i++)
		{
			char c = source[i];
			if (char.IsLetterOrDigit(c) || c == '-') kept.Append(c);
		}
		// Nothing survives, so the result is empty; Sign and TryRead both refuse an empty id.
		if (kept.Length == 0) return string.Empty;
		// Example: 100 letters keep the first 80. The cap applies after cleaning, so dropped
		// characters do not count toward it.
		return kept.Length > 80 ? kept.ToString(0, 80) : kept.ToString();
	}

	/// <summary>
	/// Signs a roll-scan token.
	///
	/// Nothing in here reads a wall clock: the caller passes the expiry and the nonce, so a
	/// fixture test can pin both.
	/// </summary>
	public static string Sign(string key, int meetingId, string pcId, int userId, long expiresUnix, string nonce)
	{
		string cleaned = CleanPc(pcId);
		string safe = CleanNonce(nonce);
		// Any missing or non-positive field gives an empty string, never a partly signed token.
		if (string.IsNullOrEmpty(key) || meetingId <= 0 || cleaned.Length == 0 || userId <= 0
			|| expiresUnix <= 0 || safe.Length == 0) return string.Empty;

		// The message is built from the cleaned id and nonce, the same text that goes into the
		// token.
		string message = Message(meetingId, cleaned, userId, expiresUnix, safe);
		string mac = Mac(key, message);
		return "v1." + meetingId.ToString(CultureInfo.InvariantCulture) + "."
			+ cleaned + "." + userId.ToString(CultureInfo.InvariantCulture) + "."
			+ expiresUnix.ToString(CultureInfo.InvariantCulture) + "." + safe + "." + mac;
	}

	/// <summary>A fresh token, with a new nonce, expiring <see cref="TtlSeconds"/> from now.</summary>
	public static string Issue(string key, int meetingId, string pcId, int userId, long nowUnix)
	{
		return Sign(key, meetingId, pcId, userId, nowUnix + TtlSeconds, Nonce());
	}

	/// <summary>
	/// Reads a token back into the claim that was signed.
	///
	/// Malformed, wrongly signed, or expired collapses to the same single false. Nothing
	/// names which one it was, because naming it would tell a caller which guess was close.
	/// </summary>
	public static bool TryRead(string token, string key, long nowUnix, out ClerkRollCaptureClaim claim)
	{
		claim = new ClerkRollCaptureClaim();
		if (string.IsNullOrEmpty(key) || string.IsNullOrWhiteSpace(token)) return false;

		string[] parts = token.Trim().Split('.');
		// Splitting on dots needs exactly seven parts. Cleaning leaves no dots in the id or nonce,
		// so the parts always line up.
		if (parts.Length != 7 || parts[0] != "v1") return false;

		// NumberStyles.None refuses signs, spaces and separators, so "+12" and " 12" fail and the
		// number reads back only in the form that was signed.
		if (!int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out int meetingId) || meetingId <= 0) return false;
		string pcId = CleanPc(parts[2]);
		// The id must already be clean. Otherwise the token's text and the signed message would
		// differ.
		if (pcId.Length == 0 || pcId != parts[2]) return false;
		if (!int.TryParse(parts[3], NumberStyles.None, CultureInfo.InvariantCulture, out int userId) || userId <= 0) return false;
		if (!long.TryParse(parts[4], NumberStyles.None, CultureInfo.InvariantCulture, out long expiresUnix) || expiresUnix <= 0) return false;
		string nonce = CleanNonce(parts[5]);
		// The nonce is compared after cleaning too, so an upper-case or padded nonce is refused
		// rather than lower-cased into a match.
		if (nonce.Length == 0 || nonce != parts[5]) return false;

		string expected = Mac(key, Message(meetingId, pcId, userId, expiresUnix, nonce));
		// Lower-casing accepts a MAC written in upper-case hex.
		byte[] offered = Encoding.ASCII.GetBytes(parts[6].ToLowerInvariant());
		byte[] wanted = Encoding.ASCII.GetBytes(expected);
		// The length is checked first, so only MACs of equal length reach the constant-time
		// comparison.
		bool equal = offered.Length == wanted.Length && CryptographicOperations.FixedTimeEquals(offered, wanted);
		if (!equal) return false;

		// At or after the moment it expired is no good: the boundary second is already over.
		if (nowUnix >= expiresUnix) return false;

		claim = new ClerkRollCaptureClaim { MeetingId = meetingId, PcId = pcId, UserId = userId, ExpiresUnix = expiresUnix };
		return true;
	}

	/// <summary>
	/// The web page the phone opens. The token is in the fragment, never the query.
	///
	/// A query string would travel to the server in the request line and so land in access
	/// logs; a fragment never leaves the browser. A trailing slash on the site is collapsed
	/// so it cannot double.
	/// </summary>
	public static string PageUrl(string site, string token)
	{
		string host = (site ?? string.Empty).Trim().TrimEnd('/');
		if (host.Length == 0 || string.IsNullOrWhiteSpace(token)) return string.Empty;
		// The token is escaped so that its characters cannot change how the page reads the
		// fragment.
		return host + "/roll-scan/#" + Uri.EscapeDataString(token.Trim());
	}

	/// <summary>The desk's poll URL, carrying the cleaned PC id.</summary>
	public static string PollUrl(string sessionUrl, string pcId)
	{
		string url = (sessionUrl ?? string.Empty).Trim();
		if (url.Length == 0) return string.Empty;
		// The id is cleaned the same way the token was, so the poll names the PC exactly as its
		// token does.
		return url + "?pcId=" + Uri.EscapeDataString(CleanPc(pcId));
	}

	/// <summary>
	/// Whether the visible code is still open.
	///
	/// Open while the expiry is still ahead: the mirror of the read-back rejection above,
	/// where the boundary second is already over.
	/// </summary>
	public static bool CodeOpen(long expiresUnix, long nowUnix)
	{
		return expiresUnix > nowUnix;
	}

	/// <summary>
	/// The session endpoint, derived from the announcements API URL by swapping its
	/// "/announcements" ending for "/roll-capture/session".
	/// </summary>
	public static string SessionUrl(string announcementsApiUrl)
	{
		string value = (announcementsApiUrl ?? string.Empty).Trim().TrimEnd('/');
		if (value.EndsWith("/announcements", StringComparison.OrdinalIgnoreCase))
			value = value[..^"/announcements".Length];
		return value.Length == 0 ? string.Empty : value + "/roll-capture/session";
	}

	/// <summary>Whether all three preconditions for offering a roll scan hold.</summary>
	public static bool CanScan(bool meetingOpen, bool websiteReady, bool online)
	{
		return meetingOpen && websiteReady && online;
	}

	/// <summary>The key of the line the panel shows, by the status the caller is given.</summary>
	public static string StatusLine(string status, int pages)
	{
		if (string.Equals(status, "expired", StringComparison.OrdinalIgnoreCase)) return "expired";
		if (string.Equals(status, "offline", StringComparison.OrdinalIgnoreCase)) return "offline";
		if (string.Equals(status, "rejected", StringComparison.OrdinalIgnoreCase)) return "rejected";
		// An unknown or empty status falls through to the page count.
		return pages > 0 ? "pages" : "waiting";
	}

	private static string Message(int meetingId, string pcId, int userId, long expiresUnix, string nonce)
	{
		return "v1\n" + meetingId.ToString(CultureInfo.InvariantCulture) + "\n"
			+ pcId + "\n" + userId.ToString(CultureInfo.InvariantCulture) + "\n"
			+ expiresUnix.ToString(CultureInfo.InvariantCulture) + "\n" + nonce;
	}

	private static string Mac(string key, string message)
	{
		// The key and the message are both taken as UTF-8 bytes. The signing side must match this
		// exactly.
		byte[] digest = HMACSHA256.HashData(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(message));
		return Convert.ToHexString(digest).ToLowerInvariant();
	}

	/// <summary>Reads a nonce: hex digits only, lower-cased, 64 characters at most.</summary>
	private static string CleanNonce(string value)
	{
		StringBuilder kept = new StringBuilder();
		string source = (value ?? string.Empty).Trim().ToLowerInvariant();
		for (int i = 0; i < source.Length; i++)
		{
			char c = source[i];
			if ((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f')) kept.Append(c);
		}
		// Example: 70 hex digits keep the first 64. Every non-hex character is dropped before the
		// count.
		return kept.Length > 64 ? kept.ToString(0, 64) : kept.ToString();
	}

	/// <summary>16 random bytes as lower-case hex, 32 characters.</summary>
	private static string Nonce()
	{
		return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
	}
}

/// <summary>
/// The holding area for pages a phone left behind.
///
/// Each take names the PC id and reads only the pages uploaded under that token, so one
/// desk cannot collect a page meant for another workstation. Everything still not collected
/// when its session ends expires with it and is deleted.
/// </summary>
public sealed class ClerkRollCaptureInbox
{
	private readonly string _key;
	private readonly List<ClerkRollCapturePage> _pages = new();
	private readonly Dictionary<int, long> _expires = new();
	private readonly Dictionary<int, string> _tokens = new();
	private int _next = 1;

	public ClerkRollCaptureInbox(string key) { _key = key ?? string.Empty; }

	/// <summary>How many pages are held, collected or not.</summary>
	public int Count => _pages.Count;

	/// <summary>Takes one uploaded page, provided its token reads back as unexpired.</summary>
	public bool Add(string token, byte[] jpeg, long nowUnix)
	{
		if (jpeg == null || jpeg.Length == 0) return false;
		if (!ClerkRollCaptureToken.TryRead(token, _key, nowUnix, out ClerkRollCaptureClaim claim)) return false;

		// Ids start at 1 and only grow, so an id is never reused while this inbox lives.
		int id = _next++;
		_pages.Add(new ClerkRollCapturePage { Id = id, Jpeg = jpeg });
		// The expiry comes from the signed claim, so DropExpired removes a page in the same second
		// TryRead starts refusing its token.
		_expires[id] = claim.ExpiresUnix;
		// Stored trimmed, to match the trimmed token that Take and Release compare against.
		_tokens[id] = token.Trim();
		return true;
	}

	/// <summary>
	/// The pages held under this token, in arrival order, provided the token is valid and
	/// was issued to the PC asking.
	///
	/// The token authenticates the signature, not who is holding it, so a copied URL alone
	/// must not let another computer read another worker's uploads.
	/// </summary>
	public IReadOnlyList<ClerkRollCapturePage> Take(string token, string pcId, long nowUnix)
	{
		// Expired pages go first, so an expired session never returns pages.
		DropExpired(nowUnix);
		if (!ClerkRollCaptureToken.TryRead(token, _key, nowUnix, out ClerkRollCaptureClaim claim))
			return Array.Empty<ClerkRollCapturePage>();
		if (!string.Equals(claim.PcId, ClerkRollCaptureToken.CleanPc(pcId), StringComparison.Ordinal))
			return Array.Empty<ClerkRollCapturePage>();

		string name = token.Trim();
		List<ClerkRollCapturePage> kept = new();
		foreach (ClerkRollCapturePage page in _pages)
			if (string.Equals(_tokens[page.Id], name, StringComparison.Ordinal)) kept.Add(page);
		return kept;
	}

	/// <summary>Drops pages once the desk has actually spent them, so they are not collected twice.</summary>
	public void Release(string token, IReadOnlyList<int> ids)
	{
		if (string.IsNullOrWhiteSpace(token) || ids == null || ids.Count == 0) return;
		string wanted = token.Trim();
		// Only ids that were uploaded under this token are removed; ids from other tokens stay.
		_pages.RemoveAll(page => ids.Contains(page.Id)
			&& string.Equals(_tokens[page.Id], wanted, StringComparison.Ordinal));
		foreach (int id in ids)
			if (!_pages.Exists(page => page.Id == id)) { _expires.Remove(id); _tokens.Remove(id); }
	}

	/// <summary>Drops every page whose session has expired.</summary>
	public void DropExpired(long nowUnix)
	{
		List<int> gone = new();
		foreach (KeyValuePair<int, long> entry in _expires)
			if (entry.Value <= nowUnix) gone.Add(entry.Key);
		if (gone.Count == 0) return;
		_pages.RemoveAll(page => gone.Contains(page.Id));
		foreach (int id in gone) { _expires.Remove(id); _tokens.Remove(id); }
	}
}

/// <summary>
/// Reads the website's JSON answers.
///
/// Every reader here returns null or an empty result instead of throwing on an empty or
/// malformed body, so the caller falls back to the status line it was already showing.
/// </summary>
public static class ClerkRollCaptureJson
{
	/// <summary>
	/// Case-insensitive, so "ok" and "Ok" in the body both fill the same property.
	/// </summary>
	private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

	/// <summary>Reads the website's session answer; null when the body is empty or malformed.</summary>
	public static ClerkRollCaptureIssue ReadIssue(string json)
	{
		if (string.IsNullOrWhiteSpace(json)) return null;
		try
		{
			IssueBody body = JsonSerializer.Deserialize<IssueBody>(json, Json);
			if (body == null) return null;
			return new ClerkRollCaptureIssue
			{
				Ok = body.Ok,
				Status = body.Status ?? string.Empty,
				Token = body.Token ?? string.Empty,
				Url = body.Url ?? string.Empty,
				ExpiresIn = body.ExpiresIn
			};
		}
		catch (JsonException)
		{
			return null;
		}
	}

	/// <summary>Reads the desk's poll answer; pages that do not decode are skipped, the rest kept.</summary>
	public static ClerkRollCapturePoll ReadPoll(string json)
	{
		if (string.IsNullOrWhiteSpace(json)) return null;
		try
		{
			PollBody body = JsonSerializer.Deserialize<PollBody>(json, Json);
			if (body == null) return null;

			ClerkRollCapturePoll poll = new ClerkRollCapturePoll { Ok = body.Ok, Status = body.Status ?? string.Empty };
			if (body.Pages != null)
			{
				foreach (PageBody page in body.Pages)
				{
					byte[] bytes = Decode(page.Jpeg);
					// Pages with an id of 0 or below, or with no bytes, are skipped.
					if (page.Id > 0 && bytes.Length > 0) poll.Pages.Add(new ClerkRollCapturePage { Id = page.Id, Jpeg = bytes });
				}
			}
			return poll;
		}
		catch (JsonException)
		{
			return null;
		}
	}

	/// <summary>
	/// A page whose base64 will not decode gives no bytes and is skipped, rather than
	/// taking the whole poll with it.
	/// </summary>
	private static byte[] Decode(string jpeg)
	{
		if (string.IsNullOrWhiteSpace(jpeg)) return Array.Empty<byte>();
		try { return Convert.FromBase64String(jpeg); }
		catch (FormatException) { return Array.Empty<byte>(); }
	}

	/// <summary>The website's session answer as it arrives.</summary>
	private sealed class IssueBody
	{
		public bool Ok { get; set; }
		public string Status { get; set; }
		public string Token { get; set; }
		public string Url { get; set; }
		public int ExpiresIn { get; set; }
	}

	/// <summary>The desk's poll answer as it arrives, before the pages are read out of it.</summary>
	private sealed class PollBody
	{
		public bool Ok { get; set; }
		public string Status { get; set; }
		public List<PageBody> Pages { get; set; }
	}

	/// <summary>One uploaded page as the website serialises it; kept a string until it is tested.</summary>
	private sealed class PageBody
	{
		public int Id { get; set; }
		/// <summary>Base64 JPEG. A string, not a byte array, so one bad page can be skipped rather than failing the whole poll.</summary>
		public string Jpeg { get; set; }
	}
}
