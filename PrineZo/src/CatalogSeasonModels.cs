using System.Collections.Generic;

namespace PrineZo;

/// <summary>A catalog item and one built-in season key to tag it with.</summary>
public sealed class CatalogSeasonPair
{
	public CatalogSeasonPair(int itemId, string key)
	{
		ItemId = itemId;
		Key = key;
	}

	public int ItemId { get; }
	public string Key { get; }
}

/// <summary>Catalog season words sorted into built-in season keys and words that match none.</summary>
public sealed class CatalogSeasonMatch
{
	public CatalogSeasonMatch(IReadOnlyList<string> keys, IReadOnlyList<string> unknown)
	{
		Keys = keys;
		Unknown = unknown;
	}

	public IReadOnlyList<string> Keys { get; }
	public IReadOnlyList<string> Unknown { get; }
}
