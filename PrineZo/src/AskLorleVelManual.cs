/*
 * Turns the Markdown user manual into titled sections and picks which of them go out with a
 * question. Split cuts one document at its heading lines, and LoadFolder runs Split over each .md
 * file in name order. LoadForUi instead copies the section list that HelpForms.UserManualLanguage
 * gives for the current UI culture. SelectExcerpts scores each section by the words it shares with
 * the question, puts the support and always-include sections first, and joins the best ones up to
 * a character budget. TitleList and SelectExcerpts both read the same section list, and all
 * scoring goes through the shared Words tokenizer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace PrineZo;

/// <summary>One heading and its plain text inside the user manual (no Markdown headings left in <see cref="Body" />).</summary>
public sealed class AskLorleVelSection
{
	public string Title { get; init; } = string.Empty;

	public string Body { get; init; } = string.Empty;

	/// <summary>Sections every Ask lookup includes.</summary>
	public bool AlwaysInclude { get; init; }
}

public static class AskLorleVelManual
{
	public static string FolderBesideApp
		=> Path.Combine(AppContext.BaseDirectory, "Docs", "user-manual");

	/// <summary>Manual sections Ask reads, in the current UI language.</summary>
	public static IReadOnlyList<AskLorleVelSection> LoadForUi()
	{
		string root = HelpForms.UserManualLanguage.ManualRoot();
		IReadOnlyList<HelpForms.ManualSectionText> manual = HelpForms.UserManualLanguage.AskSections(
			root,
			CultureInfo.CurrentUICulture);
		// The copy keeps the order and the AlwaysInclude flag of each item, so SelectExcerpts can
		// use that order to break ties.
		List<AskLorleVelSection> result = new List<AskLorleVelSection>(manual.Count);
		foreach (HelpForms.ManualSectionText item in manual)
		{
			result.Add(new AskLorleVelSection
			{
				Title = item.Title,
				Body = item.Body,
				AlwaysInclude = item.AlwaysInclude,
			});
		}

		return result;
	}

	/// <summary>
	/// Splits one Markdown document into sections. Each <c>##</c> (or <c>#</c> / <c>###</c>) heading starts a
	/// new section. Image lines are dropped.
	/// </summary>
	public static IReadOnlyList<AskLorleVelSection> Split(string markdown, string documentTitle)
	{
		List<AskLorleVelSection> sections = new List<AskLorleVelSection>();
		if (string.IsNullOrWhiteSpace(markdown))
		{
			return sections;
		}

		// Text that comes before the first heading is filed under the document title, or under
		// "User manual" when that title is blank.
		string currentTitle = string.IsNullOrWhiteSpace(documentTitle) ? "User manual" : documentTitle.Trim();
		StringBuilder body = new StringBuilder();
		// Lines are split on LF after CRLF is turned into LF, so Windows and Unix files give the
		// same lines.
		string[] lines = markdown.Replace("\r\n", "\n").Split('\n');
		foreach (string raw in lines)
		{
			string line = raw.TrimEnd();
			// A heading closes the section before it. IsHeading needs a space after one to three
			// hashes, so "####" lines and "#tag" lines stay in the body.
			if (IsHeading(line))
			{
				AddSection(sections, currentTitle, body);
				currentTitle = HeadingText(line);
				body.Clear();
				continue;
			}

			// Only lines that begin with "![" are dropped; an indented image line is kept as body
			// text, because the line is trimmed only at its end.
			if (line.StartsWith("![", StringComparison.Ordinal))
			{
				continue;
			}

			body.AppendLine(line);
		}

		// This flush stores the last section, which no later heading would close.
		AddSection(sections, currentTitle, body);
		return sections;
	}

	/// <summary>Reads every manual file in a folder.</summary>
	public static IReadOnlyList<AskLorleVelSection> LoadFolder(string folder)
	{
		List<AskLorleVelSection> sections = new List<AskLorleVelSection>();
		if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
		{
			return sections;
		}

		// Files are sorted by path, ignoring case, so the section order is the same on every run,
		// for example "00-technical-support.md" before "10-reports.md".
		foreach (string path in Directory.GetFiles(folder, "*.md").OrderBy(path => path, StringComparer.OrdinalIgnoreCase))
		{
			string fileName = Path.GetFileName(path);
			if (SkipFiles.Contains(fileName, StringComparer.OrdinalIgnoreCase))
			{
				continue;
			}

			string text = File.ReadAllText(path);
			sections.AddRange(Split(text, Path.GetFileNameWithoutExtension(fileName)));
		}

		return sections;
	}

	/// <summary>Where Ask finds the manual: <c>Docs/user-manual</c> beside the program, else the build path inside the project.</summary>
	public static string ResolveFolder()
	{
		string beside = FolderBesideApp;
		// That support file marks a usable manual folder. When neither folder has it, the folder
		// beside the program is still returned.
		if (File.Exists(Path.Combine(beside, "00-technical-support.md")))
		{
			return beside;
		}

		string? project = ProjectDirectory();
		if (!string.IsNullOrWhiteSpace(project))
		{
			string inRepo = Path.Combine(project, "Docs", "user-manual");
			if (File.Exists(Path.Combine(inRepo, "00-technical-support.md")))
			{
				return inRepo;
			}
		}

		return beside;
	}

	/// <summary>
	/// Picks the sections most likely to answer <paramref name="question"/> and joins them up to
	/// <paramref name="maxCharacters"/>. Title matches count more than body matches. The support
	/// section always rides along so the model can build the "not covered" sentence.
	/// </summary>
	public static string SelectExcerpts(IReadOnlyList<AskLorleVelSection> sections, string question, int maxCharacters)
	{
		// A budget under 200 characters, or no sections, gives an empty excerpt.
		if (sections == null || sections.Count == 0 || maxCharacters < 200)
		{
			return string.Empty;
		}

		HashSet<string> words = Words(question);
		List<(int score, int order, AskLorleVelSection section)> ranked = new List<(int, int, AskLorleVelSection)>();
		for (int index = 0; index < sections.Count; index++)
		{
			AskLorleVelSection section = sections[index];
			int score = ScoreSection(section, words);
			// The 1000 bonus puts these sections at the top of the list whatever they score.
			// Support titles are matched in several languages, and the Korean title is matched
			// with ordinal comparison.
			if (section.AlwaysInclude
				|| section.Title.Contains("Technical Support", StringComparison.OrdinalIgnoreCase)
				|| section.Title.Contains("Soporte técnico", StringComparison.OrdinalIgnoreCase)
				|| section.Title.Contains("Suporte técnico", StringComparison.OrdinalIgnoreCase)
				|| section.Title.Contains("기술 지원", StringComparison.Ordinal))
			{
				score += 1000;
			}

			ranked.Add((score, index, section));
		}

		// Sections sort by score, highest first, then by their original index. List.Sort is not
		// stable, so the index is what keeps ties in manual order.
		ranked.Sort((left, right) =>
		{
			int bySpecific = right.score.CompareTo(left.score);
			if (bySpecific != 0)
			{
				return bySpecific;
			}

			return left.order.CompareTo(right.order);
		});

		StringBuilder output = new StringBuilder();
		foreach ((int score, _, AskLorleVelSection section) in ranked)
		{
			// Once a section with no matching words comes up after at least one part has been
			// added, the loop stops. The first part in the ranking is always added.
			if (score <= 0 && output.Length > 0)
			{
				break;
			}

			string part = "Section: " + section.Title.Trim() + "\r\n" + section.Body.Trim();
			// The 4 covers the "\r\n\r\n" separator. The first part is never held back, so with a
			// budget of 12000 a 15000-character first part goes out whole, and the check below
			// then ends the loop.
			if (output.Length > 0 && output.Length + part.Length + 4 > maxCharacters)
			{
				break;
			}

			if (output.Length > 0)
			{
				output.Append("\r\n\r\n");
			}

			output.Append(part);
			if (output.Length >= maxCharacters)
			{
				break;
			}
		}

		return output.ToString().Trim();
	}

	/// <summary>Titles only (for the model to pick a citation), one per line, in file order.</summary>
	public static string TitleList(IReadOnlyList<AskLorleVelSection> sections)
	{
		if (sections == null || sections.Count == 0)
		{
			return string.Empty;
		}

		// Titles are deduplicated ignoring case. The first spelling met is the one kept.
		HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		StringBuilder list = new StringBuilder();
		foreach (AskLorleVelSection section in sections)
		{
			string title = section.Title.Trim();
			if (title.Length == 0 || !seen.Add(title))
			{
				continue;
			}

			if (list.Length > 0)
			{
				list.Append('\n');
			}

			list.Append(title);
		}

		return list.ToString();
	}

	private static void AddSection(List<AskLorleVelSection> sections, string title, StringBuilder body)
	{
		string text = body.ToString().Trim();
		// A section is skipped only when both its title and its body are empty. A heading with no
		// text under it still becomes a section with an empty body.
		if (string.IsNullOrWhiteSpace(title) && text.Length == 0)
		{
			return;
		}

		sections.Add(new AskLorleVelSection
		{
			Title = string.IsNullOrWhiteSpace(title) ? "User manual" : title.Trim(),
			Body = text,
		});
	}

	private static bool IsHeading(string line)
	{
		return line.StartsWith("# ", StringComparison.Ordinal)
			|| line.StartsWith("## ", StringComparison.Ordinal)
			|| line.StartsWith("### ", StringComparison.Ordinal);
	}

	private static string HeadingText(string line)
	{
		int hashes = 0;
		while (hashes < line.Length && line[hashes] == '#')
		{
			hashes++;
		}

		// For example, "### Reports ###" becomes "Reports".
		return line.Substring(hashes).Trim().TrimEnd('#').Trim();
	}

	private static int ScoreSection(AskLorleVelSection section, HashSet<string> words)
	{
		if (words.Count == 0)
		{
			return 0;
		}

		int score = 0;
		foreach (string word in Words(section.Title))
		{
			if (words.Contains(word))
			{
				score += 3;
			}
		}

		foreach (string word in Words(section.Body))
		{
			if (words.Contains(word))
			{
				score++;
			}
		}

		return score;
	}

	private static HashSet<string> Words(string text)
	{
		HashSet<string> words = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		if (string.IsNullOrWhiteSpace(text))
		{
			return words;
		}

		StringBuilder token = new StringBuilder();
		foreach (char ch in text)
		{
			// Accented letters and Hangul count as letters. A hyphen or an apostrophe splits a
			// token, so "re-run" gives "re", which is dropped, and "run".
			if (char.IsLetterOrDigit(ch))
			{
				token.Append(char.ToLowerInvariant(ch));
				continue;
			}

			AddWord(words, token);
		}

		AddWord(words, token);
		return words;
	}

	private static void AddWord(HashSet<string> words, StringBuilder token)
	{
		// Tokens under three characters are dropped before the stop-word check.
		if (token.Length < 3)
		{
			token.Clear();
			return;
		}

		string word = token.ToString();
		token.Clear();
		if (Array.IndexOf(StopWords, word) >= 0)
		{
			return;
		}

		words.Add(word);
	}

	private static readonly string[] SkipFiles = { "README.md", "MANUAL-STYLE.md" };

	private static readonly string[] StopWords =
	{
		"a", "an", "the", "and", "or", "to", "of", "in", "on", "for", "is", "it", "how", "do", "i", "my", "me",
		"we", "what", "where", "when", "can", "with",
	};

	private static string? ProjectDirectory()
	{
		// The folder comes from the assembly's "ProjectDirectory" metadata. The result is null
		// when that entry is absent.
		AssemblyMetadataAttribute? attribute = typeof(AskLorleVelManual).Assembly.GetCustomAttributes(typeof(AssemblyMetadataAttribute), inherit: false)
			.OfType<AssemblyMetadataAttribute>()
			.FirstOrDefault(item => item.Key == "ProjectDirectory");
		return attribute?.Value;
	}
}
