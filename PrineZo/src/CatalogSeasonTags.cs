/*
 * Turns the season words that background catalog assets carry into built-in church season keys,
 * and tags owned media items that match an asset with those keys. Resolve splits and normalizes
 * raw season strings into known keys and unknown words. Plan pairs each resolved key with each
 * positive-id item that matches an asset. Backfill and Apply hand those pairs to the season
 * database. Two static values are shared under one lock: the unknown words already warned about,
 * and the signature of the last finished backfill, which lets an identical plan be skipped.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace PrineZo;

public static class CatalogSeasonTags
{
	/// <summary>
	/// Guards both Logged and _applied, because the Backfill continuation writes _applied from a
	/// thread-pool task.
	/// </summary>
	private static readonly object Gate = new();
	/// <summary>
	/// Unknown season words already warned about, compared case-insensitively; nothing here ever
	/// clears it, so each word is logged at most once per process.
	/// </summary>
	private static readonly HashSet<string> Logged = new(StringComparer.OrdinalIgnoreCase);
	/// <summary>
	/// Signature of the last backfill that saved its pairs, or that had nothing to save. Signature
	/// always contains "#", so the first run never matches this initial empty value.
	/// </summary>
	private static string _applied = string.Empty;

	/// <summary>
	/// Both result lists are deduplicated case-insensitively and keep first-seen order. For
	/// example, a value "X; Y, x" yields the pieces X, Y and x, and the second x is dropped
	/// whichever list it falls into.
	/// </summary>
	public static CatalogSeasonMatch Resolve(IEnumerable<string> raw)
	{
		var keys = new List<string>();
		var unknown = new List<string>();
		var seenKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		var seenUnknown = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		// A null input yields an empty match instead of throwing.
		if (raw == null) return new CatalogSeasonMatch(keys, unknown);
		foreach (string value in raw)
		{
			foreach (string piece in Pieces(value))
			{
				string key = Match(piece);
				if (key == null)
				{
					// `All` and `Anytime` are real catalog words. They stay out of
					// the unknown log.
					if (!Ignored(piece) && seenUnknown.Add(piece)) unknown.Add(piece);
					continue;
				}
				// A piece that resolves to the built-in anytime key is neither tagged nor counted
				// as unknown.
				if ("anytime".Equals(key, StringComparison.OrdinalIgnoreCase)) continue;
				if (seenKeys.Add(key)) keys.Add(key);
			}
		}
		return new CatalogSeasonMatch(keys, unknown);
	}

	/// <summary>True only when the catalog row names this asset.</summary>
	public static bool Matches(MediaItem item, OnlineBackgroundAsset asset)
	{
		// Non-positive ids never match here, and neither do assets without a file name; online
		// rows carry negative ids.
		if (item == null || asset == null || item.Id <= 0 || asset.FileName.Length == 0) return false;
		if (OnlineBackgroundNames.MatchesLocal(item, asset)) return true;
		if (Same(item.FileName, asset.FileName) || Same(item.FileName, asset.PreviousFileName)) return true;
		// Compares only the file-name part of the stored path.
		if (Same(Path.GetFileName(item.StorageLocation ?? string.Empty), asset.FileName)
			|| Same(Path.GetFileName(item.StorageLocation ?? string.Empty), asset.PreviousFileName)) return true;
		// Compares the last segment of the URL path; AbsolutePath excludes any query string.
		if (UrlFile(item.SourceUrl, asset.FileName) || UrlFile(item.SourceUrl, asset.PreviousFileName)) return true;
		// Catalog-id tokens are tried last, only after every name comparison has failed.
		return CatalogId(item, asset);
	}

	/// <summary>
	/// Returns the raw season strings of the first asset that matches, not resolved keys, so asset
	/// order decides when several assets match.
	/// </summary>
	public static IReadOnlyList<string> SeasonsFor(MediaItem item, IEnumerable<OnlineBackgroundAsset> assets)
	{
		if (item == null || assets == null) return Array.Empty<string>();
		foreach (OnlineBackgroundAsset asset in assets)
		{
			if (asset == null) continue;
			// An online row is identified by its negative synthetic id. It
			// matches only its own asset, never an owned item.
			bool isRow = item.Id < 0 ? item.Id == asset.SyntheticId : Matches(item, asset) || OnlineBackgroundNames.MatchesLocal(item, asset);
			// When an item has id 0, Matches rejects it, so only MatchesLocal can select its
			// asset.
			if (isRow) return asset.Seasons ?? Array.Empty<string>();
		}
		return Array.Empty<string>();
	}

	/// <summary>
	/// Unknown words are gathered once across all assets. Each item-key pair is emitted once, even
	/// when several assets match the same item with the same key.
	/// </summary>
	public static IReadOnlyList<CatalogSeasonPair> Plan(IEnumerable<OnlineBackgroundAsset> assets, IEnumerable<MediaItem> items, out IReadOnlyList<string> unknown)
	{
		var pairs = new List<CatalogSeasonPair>();
		var newUnknown = new List<string>();
		var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		var seenPair = new HashSet<string>(StringComparer.Ordinal);
		var all = new List<MediaItem>();
		// The items are copied into a list once because they are walked again for every asset.
		if (items != null) foreach (MediaItem item in items) if (item != null && item.Id > 0) all.Add(item);
		if (assets != null)
		{
			foreach (OnlineBackgroundAsset asset in assets)
			{
				if (asset == null || asset.Seasons == null || asset.Seasons.Count == 0) continue;
				CatalogSeasonMatch match = Resolve(asset.Seasons);
				// Unknown words are kept even when the asset resolves no keys or matches no item.
				foreach (string raw in match.Unknown)
				{
					if (!seen.Add(raw)) continue;
					newUnknown.Add(raw);
				}
				if (match.Keys.Count == 0) continue;
				foreach (MediaItem item in all)
				{
					if (!Matches(item, asset)) continue;
					foreach (string key in match.Keys)
					{
						if (!seenPair.Add(item.Id + "\n" + key)) continue;
						pairs.Add(new CatalogSeasonPair(item.Id, key));
					}
				}
			}
		}
		unknown = newUnknown;
		return pairs;
	}

	/// <summary>
	/// Tags one known item directly, without the signature check, and returns without waiting for
	/// the save to finish.
	/// </summary>
	public static void Apply(int itemId, OnlineBackgroundAsset asset)
	{
		if (itemId <= 0 || asset == null) return;
		CatalogSeasonMatch match = Resolve(asset.Seasons);
		LogUnknown(match.Unknown);
		if (match.Keys.Count == 0) return;
		var pairs = new List<CatalogSeasonPair>(match.Keys.Count);
		foreach (string key in match.Keys) pairs.Add(new CatalogSeasonPair(itemId, key));
		MediaSeasonDatabase.Instance.AddCatalogTagsAsync(pairs);
	}

	public static void Backfill(IEnumerable<OnlineBackgroundAsset> assets, IEnumerable<MediaItem> items)
	{
		// `items` is null when the handler could not read the owned rows.
		// The signature must not be answered for work this run never did, or
		// the late rows would never be tagged.
		IReadOnlyList<CatalogSeasonPair> pairs = Plan(assets, items, out IReadOnlyList<string> unknown);
		// The signature sorts the pairs, so the same plan built in another order gives the same
		// string.
		string signature = Signature(pairs, unknown);
		// The lock covers only this read; an unchanged plan skips both logging and saving.
		lock (Gate) if (string.Equals(signature, _applied, StringComparison.Ordinal)) return;
		LogUnknown(unknown);
		if (pairs.Count == 0)
		{
			// An empty plan is remembered as done only when the owned rows were actually read.
			if (items != null) lock (Gate) _applied = signature;
			return;
		}
		// The continuation runs on the default scheduler and records the signature only after a
		// save reports Saved.
		MediaSeasonDatabase.Instance.AddCatalogTagsAsync(pairs).ContinueWith(task =>
		{
			// A failed save is retried on the next refresh rather than being
			// remembered as done.
			if (!task.IsCompletedSuccessfully || task.Result != MediaSeasonSaveResult.Saved) return;
			lock (Gate) _applied = signature;
		}, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
	}

	/// <summary>
	/// Pairs are sorted by id and then by key, and unknown words keep plan order. For example,
	/// pairs (7, b) and (3, a) with unknown word x give "3=a|7=b|#|x".
	/// </summary>
	private static string Signature(IReadOnlyList<CatalogSeasonPair> pairs, IReadOnlyList<string> unknown)
	{
		var list = new List<string>(pairs.Count + unknown.Count + 1);
		var ordered = new List<CatalogSeasonPair>(pairs);
		ordered.Sort(ComparePairs);
		foreach (CatalogSeasonPair pair in ordered) list.Add(pair.ItemId + "=" + pair.Key);
		// The "#" marker keeps pair entries apart from the unknown words that follow them.
		list.Add("#");
		foreach (string raw in unknown) list.Add(raw);
		return string.Join("|", list);
	}

	private static int ComparePairs(CatalogSeasonPair left, CatalogSeasonPair right)
	{
		int order = left.ItemId.CompareTo(right.ItemId);
		return order != 0 ? order : string.Compare(left.Key, right.Key, StringComparison.Ordinal);
	}

	private static void LogUnknown(IReadOnlyList<string> unknown)
	{
		// The Add happens under the lock, but the log write happens outside it.
		foreach (string raw in unknown)
		{
			bool first;
			lock (Gate) first = Logged.Add(raw);
			if (first) SimpleFileLogger.LogWarning("The background catalog named a season LorleVel does not know: " + raw + ".");
		}
	}

	/// <summary>
	/// Splits on commas and semicolons, trims each part and drops blanks; " a ; ,b " yields "a" and
	/// "b", and null yields nothing.
	/// </summary>
	private static IEnumerable<string> Pieces(string value)
	{
		string trimmed = (value ?? string.Empty).Trim();
		if (trimmed.Length == 0) yield break;
		string[] parts = trimmed.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
		foreach (string part in parts)
		{
			string piece = part.Trim();
			if (piece.Length > 0) yield return piece;
		}
	}

	/// <summary>
	/// Each built-in key is tested, in BuiltInKeys order, against the text (case-insensitively) and
	/// against its slug. Its English name is then tested the same two ways, and the first key that
	/// hits wins. The slug test is ordinal against lowercase text, so it can only hit lowercase
	/// keys.
	/// </summary>
	private static string Match(string text)
	{
		string slug = Slug(text);
		foreach (string key in ChurchSeasonRules.BuiltInKeys)
		{
			if (key.Equals(text, StringComparison.OrdinalIgnoreCase) || key.Equals(slug, StringComparison.Ordinal)) return key;
			string english = ChurchSeasonRules.EnglishName(key);
			if (english.Length > 0 && (english.Equals(text, StringComparison.OrdinalIgnoreCase) || Slug(english).Equals(slug, StringComparison.Ordinal))) return key;
		}
		return null;
	}

	private static bool Ignored(string text)
	{
		string slug = Slug(text);
		return slug == "all" || slug == "anytime" || slug == "any-time";
	}

	/// <summary>
	/// Lowercases the text, drops straight and curly apostrophes, collapses each run of other
	/// non-alphanumerics into one hyphen, and trims hyphens at the ends. For example, "Lord's Day!"
	/// becomes "lords-day".
	/// </summary>
	private static string Slug(string text)
	{
		var output = new System.Text.StringBuilder(text.Length);
		string value = text.Trim().ToLowerInvariant();
		for (int i = 0; i < value.Length; i++)
		{
			char c = value[i];
			if (c == '\'' || c == '\u2019') continue;
			if (char.IsLetterOrDigit(c)) output.Append(c);
			else if (output.Length > 0 && output[output.Length - 1] != '-') output.Append('-');
		}
		return output.ToString().Trim('-');
	}

	private static bool Same(string left, string right)
	{
		// Null or empty on either side never matches, so two blank names are not the same file.
		return !string.IsNullOrEmpty(left) && !string.IsNullOrEmpty(right) && string.Equals(left, right, StringComparison.OrdinalIgnoreCase);
	}

	private static bool UrlFile(string url, string fileName)
	{
		if (string.IsNullOrEmpty(fileName)) return false;
		// Relative or unparseable URLs never match.
		if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) return false;
		return Same(Path.GetFileName(uri.AbsolutePath), fileName);
	}

	private static bool CatalogId(MediaItem item, OnlineBackgroundAsset asset)
	{
		// Ids are only trusted for items that are backgrounds, either by kind or by storage path;
		// the Pixabay id is tried before the other catalog ids.
		bool background = string.Equals(item.Kind, "Background", StringComparison.OrdinalIgnoreCase) || OnlineBackgroundFiles.IsBackgroundsPath(item.StorageLocation);
		if (!background) return false;
		if (HasId(item, asset.PixabayId)) return true;
		if (asset.CatalogIds == null) return false;
		foreach (string id in asset.CatalogIds) if (HasId(item, id)) return true;
		return false;
	}

	private static bool HasId(MediaItem item, string id)
	{
		string token = (id ?? string.Empty).Trim();
		// Ids shorter than four characters are ignored, so short numbers cannot match by chance.
		if (token.Length < 4) return false;
		return HasToken(item.FileName, token)
			|| HasToken(item.SourceUrl, token)
			|| HasToken(item.Notes, token)
			|| HasToken(item.StorageLocation, token)
			|| (item.Rights != null && HasToken(item.Rights.Credit, token));
	}

	private static bool HasToken(string text, string token)
	{
		if (string.IsNullOrEmpty(text) || token.Length == 0) return false;
		// A hit counts only when no digit touches either end. For token 1234, "img_12345.jpg"
		// fails because a 5 follows, and the next search begins past that hit; "bg-1234.jpg"
		// matches. The search jumps a full token length after each rejected hit.
		for (int at = 0; (at = text.IndexOf(token, at, StringComparison.OrdinalIgnoreCase)) >= 0; at = at + token.Length)
		{
			bool before = at == 0 || !char.IsDigit(text[at - 1]);
			int end = at + token.Length;
			bool after = end >= text.Length || !char.IsDigit(text[end]);
			if (before && after) return true;
		}
		return false;
	}
}
