using System;

namespace PrineZo;

/// <summary>
/// The duplicate purge's confirmation, kept apart from the click that starts it.
///
/// A permanent, wide purge is only run once the worker types the removal word.
/// Only the exact word counts; any other text is not consent.
/// </summary>
public static class ClerkPurgeConfirm
{
	/// <summary>The word the worker types to confirm the purge.</summary>
	public const string Word = "DELETE";

	/// <summary>True only for the removal word itself (case and surrounding spaces ignored).</summary>
	public static bool AcceptsWord(string typed)
	{
		// "delete" and " DELETE " are accepted; "DEL" and "DELETE!" are not. Null is read as empty
		// and refused.
		return string.Equals((typed ?? string.Empty).Trim(), Word, StringComparison.OrdinalIgnoreCase);
	}
}
