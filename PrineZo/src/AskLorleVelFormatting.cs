using System;
using System.Collections.Generic;
using System.Text;

namespace PrineZo;

/// <summary>Plain text splitting for Ask LorleVel™ replies (bold pieces and scroll rows). No WinForms.</summary>
public static class AskLorleVelFormatting
{
	/// <summary>One run of text and whether it should be drawn bold.</summary>
	public readonly struct Run
	{
		public Run(string text, bool bold)
		{
			Text = text ?? string.Empty;
			Bold = bold;
		}

		public string Text { get; }

		public bool Bold { get; }
	}

	/// <summary>
	/// Splits model Markdown into runs. Recognizes <c>**bold**</c>; drops stray asterisks; keeps
	/// the rest exactly as written. If a <c>**</c> never closes, it is dropped and the words stay normal.
	/// </summary>
	public static IReadOnlyList<Run> Runs(string? markdown)
	{
		string text = markdown ?? string.Empty;
		List<Run> runs = new List<Run>();
		StringBuilder plain = new StringBuilder();
		int i = 0;
		while (i < text.Length)
		{
			// Bold starts only when a closing ** exists later. An unclosed ** falls through, and
			// both stars are dropped one at a time as stray.
			if (i + 1 < text.Length && text[i] == '*' && text[i + 1] == '*')
			{
				int end = text.IndexOf("**", i + 2, StringComparison.Ordinal);
				if (end >= 0)
				{
					Add(runs, plain, false);
					// Plain text gathered so far is flushed first, so runs stay in reading order.
					// An empty "****" pair adds no run.
					Add(runs, text.Substring(i + 2, end - (i + 2)), true);
					i = end + 2;
					continue;
				}
			}

			// A single star is never shown. "a*b" becomes "ab".
			if (text[i] == '*')
			{
				i++;
				continue;
			}

			plain.Append(text[i]);
			i++;
		}

		Add(runs, plain, false);
		return runs;
	}

	/// <summary>Words with the same markup rules as <see cref="Runs"/>, for blue heading detection only.</summary>
	public static string Plain(string? markdown)
	{
		StringBuilder builder = new StringBuilder();
		foreach (Run run in Runs(markdown))
		{
			builder.Append(run.Text);
		}

		return builder.ToString();
	}

	/// <summary>How many wrapped rows the new answer should push to the top of the window (zero or more).</summary>
	public static int LinesToShowAnswerStart(int answerLine, int firstVisibleLine)
	{
		if (answerLine < 0)
		{
			answerLine = 0;
		}

		if (firstVisibleLine < 0)
		{
			firstVisibleLine = 0;
		}

		// The result is negative when the answer line is above the first visible row; negative
		// inputs are clamped to zero first.
		return answerLine - firstVisibleLine;
	}

	private static void Add(List<Run> runs, StringBuilder plain, bool bold)
	{
		if (plain.Length == 0)
		{
			return;
		}

		runs.Add(new Run(plain.ToString(), bold));
		plain.Clear();
	}

	private static void Add(List<Run> runs, string text, bool bold)
	{
		if (text.Length == 0)
		{
			return;
		}

		runs.Add(new Run(text, bold));
	}
}
