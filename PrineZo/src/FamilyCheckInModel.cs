/*
 * Combines a disk-backed queue that stores each error report as its own JSON file and emails them
 * later on a timer with helpers for family check-in. The helpers issue rotating six-digit codes,
 * pack and parse QR payloads, match a search against a family and sign short-lived kiosk tokens.
 * Enqueuing writes a file and starts the timer. Each tick then sends files in name order while the
 * network looks reachable, deleting each one once it is delivered or refused. Kiosk tokens are
 * tied to 30-second time buckets and checked with the same full-length comparison used for codes.
 */
using System.Text;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;

namespace PrineZo;

public static class ErrorReportQueue
{
	/// <summary>
	/// Guards only the folder override and timer creation. A single flush at a time is enforced by
	/// _flushing instead.
	/// </summary>
	private static readonly object Gate = new();
	private static readonly JsonSerializerOptions Json = new() { WriteIndented = false };
	private static string? _folder;
	private static System.Threading.Timer? _timer;
	/// <summary>
	/// Holds 1 while a flush runs and 0 otherwise, and is set and cleared only with Interlocked.
	/// </summary>
	private static int _flushing;

	/// <summary>
	/// When set, replaces the email send in Deliver, and its result decides whether a report counts
	/// as accepted.
	/// </summary>
	public static Func<QueuedErrorReport, Task<bool>>? DeliverOverride { get; set; }
	public static bool AutomaticFlush { get; set; } = true;

	public static void UseFolder(string? folder)
	{
		lock (Gate)
		{
			// A blank or whitespace folder clears the override, so Folder falls back to the
			// default path.
			_folder = string.IsNullOrWhiteSpace(folder) ? null : folder;
		}
	}

	public static string Folder
	{
		get
		{
			lock (Gate)
			{
				if (!string.IsNullOrWhiteSpace(_folder)) return _folder!;
			}
			return Path.Combine(PrineZoDataFolder.UserDirectory, "error-report-queue");
		}
	}

	/// <summary>
	/// Reads and parses every queued file on each call. A null throttle is compared as the empty
	/// string.
	/// </summary>
	public static bool Contains(string? throttle)
	{
		var text = throttle ?? string.Empty;
		foreach (var item in ReadAll())
		{
			if (string.Equals(item.Throttle, text, StringComparison.Ordinal)) return true;
		}
		return false;
	}

	public static bool TryEnqueue(QueuedErrorReport report)
	{
		// Reports with no recipients are refused here and are also skipped when read back.
		if (report == null || report.To == null || report.To.Count == 0) return false;
		try
		{
			Directory.CreateDirectory(Folder);
			// Each report gets a fresh GUID file name. Because the names are random, file order is
			// not arrival order.
			var path = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".json");
			File.WriteAllText(path, JsonSerializer.Serialize(report, Json));
			if (AutomaticFlush) Start();
			return true;
		}
		catch (Exception ex)
		{
			SimpleFileLogger.WriteError("An error report could not be stored to send later. " + ex.Message);
			return false;
		}
	}

	public static void Start()
	{
		lock (Gate)
		{
			// Runs only once: an existing timer, or automatic flushing being off, leaves things
			// unchanged.
			if (_timer != null || !AutomaticFlush) return;
			// The first tick comes after 20 seconds, then every 45 seconds, each starting a flush
			// without awaiting it.
			_timer = new System.Threading.Timer(_ => { _ = FlushAsync(); }, null, TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(45));
		}
	}

	public static async Task FlushAsync()
	{
		// Only one flush runs at a time. A tick that arrives during a flush returns at once
		// instead of waiting.
		if (Interlocked.CompareExchange(ref _flushing, 1, 0) != 0) return;
		try
		{
			if (!InternetReachability.LooksOnline()) return;
			foreach (var item in ListFiles())
			{
				var path = item.Path;
				var report = item.Report;
				// Rechecked before each send, so a flush stops as soon as the network is judged
				// down and leaves the remaining files for a later tick.
				if (!InternetReachability.LooksOnline()) return;
				bool accepted;
				try
				{
					accepted = await Deliver(report).ConfigureAwait(false);
				}
				catch (Exception ex)
				{
					// A network failure keeps the file and ends the flush. Any other exception is
					// logged and the report is dropped.
					if (InternetReachability.IsNetworkFailure(ex))
					{
						InternetReachability.Remember(false);
						return;
					}
					SimpleFileLogger.WriteError("A stored error report was not sent. " + ex.Message);
					TryDelete(path);
					continue;
				}
				if (!accepted)
				{
					// A refusal while offline keeps the file for a retry. A refusal while online
					// is treated as final and the file is removed.
					if (!InternetReachability.LooksOnline()) return;
					SimpleFileLogger.WriteError("A stored error report was not accepted.");
					TryDelete(path);
					continue;
				}
				// Reports with StartedUtcTicks of zero or less are recorded as started now.
				var started = report.StartedUtcTicks > 0
					? new DateTime(report.StartedUtcTicks, DateTimeKind.Utc)
					: DateTime.UtcNow;
				ErrorReportMailer.RememberDelivered(report.Throttle, started);
				TryDelete(path);
			}
		}
		finally
		{
			Interlocked.Exchange(ref _flushing, 0);
		}
	}

	private static async Task<bool> Deliver(QueuedErrorReport report)
	{
		if (DeliverOverride != null) return await DeliverOverride(report).ConfigureAwait(false);
		var result = await BrevoEmail.Instance.SendAsync(report.Subject, report.To, report.Body, copyTo: report.Copy).ConfigureAwait(false);
		if (result.NetworkFailure) InternetReachability.Remember(false);
		return result.Accepted;
	}

	private static List<QueuedErrorReport> ReadAll()
	{
		var list = new List<QueuedErrorReport>();
		foreach (var item in ListFiles()) list.Add(item.Report);
		return list;
	}

	private static List<(string Path, QueuedErrorReport Report)> ListFiles()
	{
		var list = new List<(string, QueuedErrorReport)>();
		if (!Directory.Exists(Folder)) return list;
		// Files are taken in ordinal name order. A file that cannot be read or parsed is deleted,
		// while one that parses but has no recipients is skipped and left on disk.
		foreach (var file in Directory.GetFiles(Folder, "*.json").OrderBy(static file => file, StringComparer.Ordinal))
		{
			try
			{
				var report = JsonSerializer.Deserialize<QueuedErrorReport>(File.ReadAllText(file), Json);
				if (report != null && report.To != null && report.To.Count > 0) list.Add((file, report));
			}
			catch (Exception) { TryDelete(file); }
		}
		return list;
	}

	private static void TryDelete(string path)
	{
		// Delete failures are ignored, so a file that cannot be deleted is read again on the next
		// pass.
		try { if (File.Exists(path)) File.Delete(path); } catch (Exception) {  }
	}
}

public static class FamilyCheckIn
{
	public const bool IdentifiesFromPhoto = false;
	public const int RotateSeconds = 30;

	public static string Reissue(string? previous)
	{
		string code;
		var prior = previous ?? string.Empty;
		// Draws a number from 0 to 999999 and pads it to six digits, so 4821 becomes 004821. It
		// redraws only when the result equals the previous code, and a null previous code never
		// matches.
		do { code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6", System.Globalization.CultureInfo.InvariantCulture); }
		while (code == prior);
		return code;
	}

	public static string Payload(int familyId, string code)
	{
		// Family 42 with code 004821 gives SW1|42|004821, the format TryRead parses.
		return "SW1|" + familyId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "|" + (code ?? string.Empty).Trim();
	}

	public static bool TryRead(string? text, out int familyId, out string code)
	{
		familyId = 0;
		code = string.Empty;
		var parts = (text ?? string.Empty).Trim().Split('|');
		// Requires exactly three |-separated parts, the first being SW1, and a positive family id.
		// On failure both outputs are left reset.
		if (parts.Length != 3 || parts[0] != "SW1") return false;
		if (!int.TryParse(parts[1], System.Globalization.NumberStyles.Integer,
			System.Globalization.CultureInfo.InvariantCulture, out familyId) || familyId <= 0)
		{
			familyId = 0;
			return false;
		}
		code = parts[2].Trim();
		return code.Length > 0;
	}

	public static bool SameCode(string? stored, string? presented)
	{
		var a = (stored ?? string.Empty).Trim();
		var b = (presented ?? string.Empty).Trim();
		if (a.Length == 0 || a.Length != b.Length) return false;
		int diff = 0;
		// ORs together the XOR of every character pair instead of returning at the first
		// difference, so the loop always runs the full length. An empty stored code never matches.
		for (int i = 0; i < a.Length; i++) diff |= a[i] ^ b[i];
		return diff == 0;
	}

	public static string PhoneLast4(string? phone)
	{
		var sb = new System.Text.StringBuilder();
		var text = phone ?? string.Empty;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (char.IsDigit(c)) sb.Append(c);
		}
		if (sb.Length < 4) return string.Empty;
		// Keeps the last four of all digits found, so (555) 123-4567 gives 4567. Fewer than four
		// digits give an empty string.
		return sb.ToString(sb.Length - 4, 4);
	}

	public static bool LastNameMatch(string? typed, string? stored)
	{
		var a = (typed ?? string.Empty).Trim();
		var b = (stored ?? string.Empty).Trim();
		return a.Length > 0 && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
	}

	public static bool Matches(string? query, string? lastName, string? phone, int familyId, string? currentCode)
	{
		var q = (query ?? string.Empty).Trim();
		if (q.Length == 0) return false;

		// A query that parses as a payload is decided here alone. A wrong family or code returns
		// false without trying the phone or name tests.
		if (TryRead(q, out var scannedFamily, out var code))
			return scannedFamily == familyId && SameCode(currentCode, code);

		var last4 = PhoneLast4(q);
		// Only a query with exactly four digits is treated as a phone tail. 4567 can match, but
		// 123-4567 has seven digits and falls through to the last-name test.
		if (last4.Length == 4 && q.Count(char.IsDigit) == 4 && SameCode(PhoneLast4(phone), last4))
			return true;

		return LastNameMatch(q, lastName);
	}

	public static string KioskToken(string? secret, DateTime utc)
	{
		long bucket = Bucket(utc);
		// A token has the form bucket.signature. For example, 95 seconds after the Unix epoch
		// falls in bucket 3, giving "3." followed by 16 hex characters.
		return bucket.ToString(System.Globalization.CultureInfo.InvariantCulture) + "." + Sign(secret, bucket);
	}

	public static bool KioskTokenIsCurrent(string? token, string? secret, DateTime utc)
	{
		var pieces = (token ?? string.Empty).Split('.');
		if (pieces.Length != 2 || !long.TryParse(pieces[0],
			System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var bucket))
			return false;
		long now = Bucket(utc);
		// Accepts only the current and the previous bucket, so a token stays valid for about 30 to
		// 60 seconds, depending on when in its bucket it was made. Future buckets are refused.
		if (bucket != now && bucket != now - 1) return false;
		return SameCode(Sign(secret, bucket), pieces[1]);
	}

	public static string KioskUrl(string? site, string? token)
	{
		// Trailing slashes are removed so the query string joins cleanly. An empty site uses the
		// fixed placeholder base.
		var baseUrl = (site ?? string.Empty).Trim().TrimEnd('/');
		if (baseUrl.Length == 0) baseUrl = "https://church.example";
		return baseUrl + "/?lorlevel_checkin=" + Uri.EscapeDataString(token!);
	}

	private static long Bucket(DateTime utc)
	{
		// SpecifyKind relabels the value as UTC without converting it, so a local time passed in
		// is bucketed as if it were UTC.
		var time = DateTime.SpecifyKind(utc, DateTimeKind.Utc);
		return new DateTimeOffset(time).ToUnixTimeSeconds() / RotateSeconds;
	}

	private static string Sign(string? secret, long bucket)
	{
		var text = (secret ?? string.Empty) + "|" + bucket.ToString(System.Globalization.CultureInfo.InvariantCulture);
		var hash = SHA256.HashData(Encoding.UTF8.GetBytes(text));
		// Returns the first 16 uppercase hex characters of SHA-256 over secret|bucket. SameCode
		// compares case-sensitively, so a lowercase signature fails.
		return Convert.ToHexString(hash).Substring(0, 16);
	}
}
