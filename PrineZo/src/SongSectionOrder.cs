using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// A song's verse / chorus / bridge order, given to the projector slides only.
/// The stored lyrics stay untouched; the order is the song item's own
/// overlay list, so two plans can arrange one song differently. Pure.
/// </summary>
public static class SongSectionOrder
{
	/// <summary>The song item overlay key. Absent or empty = the lyrics as stored, in full.</summary>
	public const string Key = "songOrder";

	/// <summary>
	/// Real sections in lyric order, each by its heading — what the editor's
	/// arrange list shows.
	/// </summary>
	public static IReadOnlyList<string> Headers(string lyrics)
	{
		List<string> headers = new List<string>();
		foreach (Block block in Blocks(lyrics))
		{
			if (block.Header.Length > 0) { headers.Add(block.Header); }
		}
		return headers;
	}

	/// <summary>
	/// Move the section at <paramref name="index"/> by <paramref name="delta"/>
	/// places. Out of range, or moving off either end, returns the list unchanged.
	/// </summary>
	public static IReadOnlyList<string> Move(IReadOnlyList<string> headers, int index, int delta)
	{
		List<string> result = new List<string>();
		if (headers != null) { result.AddRange(headers); }

		int target = index + delta;
		// A delta of zero, or any move off either end, still returns a fresh copy.
		if (index < 0 || index >= result.Count || target < 0 || target >= result.Count)
		{
			return result;
		}

		string moved = result[index];
		result.RemoveAt(index);
		result.Insert(target, moved);
		return result;
	}

	/// <summary>
	/// The sections in the chosen order. An empty or unresolvable order returns
	/// the lyrics unchanged — a stale saved list degrades to the default,
	/// never a missing song.
	/// </summary>
	public static string Apply(string lyrics, string orderText)
	{
		IReadOnlyList<string> wanted = ReadList(orderText);
		if (wanted.Count == 0) { return lyrics ?? string.Empty; }

		List<Block> blocks = Blocks(lyrics);
		if (blocks.Count == 0) { return lyrics ?? string.Empty; }

		// Headerless lines are a section of their own; they can never match a
		// name, so they stay first.
		bool[] used = new bool[blocks.Count];
		StringBuilder written = new StringBuilder();
		foreach (Block block in blocks)
		{
			if (block.Header.Length == 0)
			{
				Write(written, block);
				// The lookup works by reference because Block is a class.
				used[blocks.IndexOf(block)] = true;
			}
		}

		foreach (string name in wanted)
		{
			for (int index = 0; index < blocks.Count; index++)
			{
				// A used block is never written twice. Naming one chorus twice in the order shows
				// it once, while two chorus blocks fill two entries in turn.
				if (used[index]) { continue; }
				if (!string.Equals(blocks[index].Header, name, StringComparison.OrdinalIgnoreCase)) { continue; }

				Write(written, blocks[index]);
				used[index] = true;
				break;
			}
		}

		// Lyrics the chosen order does not name keep their place at the end, so
		// editing the order can never make a section vanish from the screen.
		for (int index = 0; index < blocks.Count; index++)
		{
			if (!used[index]) { Write(written, blocks[index]); }
		}

		// Trim drops the newline left after the last block and any blank edges.
		return written.ToString().Trim();
	}

	/// <summary>Trimmed, non-empty lines, in the order saved. Pure.</summary>
	public static IReadOnlyList<string> ReadList(string orderText)
	{
		List<string> result = new List<string>();
		// CRLF is folded to LF before splitting. A lone CR is not treated as a break.
		foreach (string raw in (orderText ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).Split('\n'))
		{
			string trimmed = raw.Trim();
			if (trimmed.Length > 0) { result.Add(trimmed); }
		}
		return result;
	}

	/// <summary>
	/// The item's stored overlay out with the order set, or removed when the
	/// list goes empty — an empty list means "default", never "order nothing".
	/// Pure.
	/// </summary>
	public static string Write(string itemJson, IReadOnlyList<string> headers)
	{
		Dictionary<string, string> overlay;
		try
		{
			// Other overlay keys pass through untouched. JSON that is malformed or holds
			// non-string values throws JsonException and is replaced by an empty overlay, which
			// drops those keys.
			overlay = string.IsNullOrWhiteSpace(itemJson)
				? new Dictionary<string, string>(StringComparer.Ordinal)
				: JsonSerializer.Deserialize<Dictionary<string, string>>(itemJson) ?? new Dictionary<string, string>(StringComparer.Ordinal);
		}
		catch (JsonException)
		{
			overlay = new Dictionary<string, string>(StringComparer.Ordinal);
		}

		if (headers == null || headers.Count == 0) { overlay.Remove(Key); }
		else { overlay[Key] = string.Join('\n', headers); }

		// An overlay with no keys is stored as an empty string rather than "{}".
		return overlay.Count == 0 ? string.Empty : JsonSerializer.Serialize(overlay);
	}

	/// <summary>
	/// The lyrics split at their section headers, each block keeping both the
	/// display name and the raw header line so order can rebuild it exactly.
	/// Leading headerless lines form one block with empty parts.
	/// </summary>
	private static List<Block> Blocks(string lyrics)
	{
		List<Block> blocks = new List<Block>();
		Block current = null;
		foreach (string raw in (lyrics ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).Split('\n'))
		{
			string line = raw.Trim();
			// A stored card line is tested before a plain section heading, so it wins when both
			// could match.
			if (SongLyricCards.TryStored(line, out string rtf))
			{
				current = new Block(rtf, SongLyricCards.StoredHeading(rtf));
				blocks.Add(current);
				continue;
			}

			if (WorshipSlideText.TrySection(raw, out string header))
			{
				current = new Block(header, header);
				blocks.Add(current);
				continue;
			}

			if (current == null)
			{
				current = new Block(string.Empty, string.Empty);
				blocks.Add(current);
			}
			// The line is kept untrimmed, so indentation survives reordering. The trimmed form is
			// used only for detection.
			current.Lines.Add(raw);
		}

		return blocks;
	}

	private static void Write(StringBuilder written, Block block)
	{
		// Blocks are separated by one extra newline, which leaves a blank line between sections.
		if (written.Length > 0) { written.Append('\n'); }
		string header = block.Raw.Length > 0 ? block.Raw : block.Header;
		if (header.Length > 0)
		{
			written.Append(header);
			written.Append('\n');
		}
		foreach (string line in block.Lines)
		{
			written.Append(line);
			written.Append('\n');
		}
	}

	private sealed class Block
	{
		public Block(string header, string raw)
		{
			Header = header;
			Raw = raw ?? string.Empty;
		}

		public string Header { get; }
		public string Raw { get; }
		public List<string> Lines { get; } = new List<string>();
	}
}
