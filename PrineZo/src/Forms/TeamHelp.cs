namespace PrineZo.Forms;

using PrineZo.CustomControls;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

/// <summary>
/// Help entries for teams. The stored description is shown first; any
/// further fragment is appended after it.
/// </summary>
public static class TeamHelp
{
	/// <summary>
	/// Joins the pieces a help window shows. Blank pieces are skipped so
	/// callers can pass optional fragments without branching.
	/// </summary>
	public static string Compose(string? description, string? lead, string? manual)
	{
		List<string> parts = [];

		// The stored description always comes first. The parts are kept in order and joined by
		// blank lines.
		string printed = TeamCatalog.NormalizeDescription(description);
		if (printed.Length > 0)
		{
			parts.Add(printed);
		}

		string sentence = lead?.Trim() ?? string.Empty;
		if (sentence.Length > 0)
		{
			parts.Add(sentence);
		}

		string guidance = manual?.Trim() ?? string.Empty;
		if (guidance.Length > 0)
		{
			parts.Add(guidance);
		}

		return string.Join("\r\n\r\n", parts);
	}

	/// <summary>
	/// Help for one of the built-in teams. Uses the stored team when there
	/// is one, otherwise the given title and the default description.
	/// </summary>
	public static void ShowBuiltIn(Form owner, string builtInKey, string fallbackTitle, string fallbackBody)
	{
		TeamsDatabase.TeamRecord? team = FindBuiltIn(builtInKey);
		// An empty stored name also falls back to the given title.
		string title = team == null || team.Name.Length == 0 ? fallbackTitle : team.Name;
		string description = team?.Description ?? string.Empty;
		// An empty stored description is replaced by the catalogue default for the key.
		if (description.Length == 0)
		{
			description = TeamCatalog.DefaultDescription(builtInKey);
		}

		Show(owner, title, description, builtInKey, fallbackBody);
	}

	/// <summary>
	/// Help for a team row. Nothing is shown when there is no row.
	/// </summary>
	public static void Show(Form owner, TeamsDatabase.TeamRecord? team)
	{
		if (team == null)
		{
			return;
		}

		Show(owner, team.Name, team.Description, team.BuiltInKey, Strings.TeamSchedule_Instructions_Text);
	}

	private static void Show(Form owner, string title, string? description, string? builtInKey, string fallbackBody)
	{
		// A team counts as custom when it has no built-in key, and only custom teams get the
		// "named" lead sentence.
		bool custom = string.IsNullOrEmpty(builtInKey);
		string section = SectionFor(builtInKey);
		string manual = custom
			? string.Format(CultureInfo.CurrentCulture, Strings.TeamSchedule_Named, title)
			: string.Empty;
		// The manual argument is always empty here.
		string body = Compose(
			description,
			lead: custom ? manual : string.Empty,
			manual: string.Empty);

		HelpForms.FormGeneralHelp.Show(
			owner,
			title.Length == 0 ? Strings.TeamSetup_Form_Text : title,
			fallbackBody,
			section,
			beforeManual: body.Length == 0 ? null : body);
	}

	private static string SectionFor(string? builtInKey)
	{
		// A null key, or a key not listed here, maps to the general team schedule section.
		return (builtInKey ?? string.Empty) switch
		{
			"nursery" => "Nursery",
			"security" => "Security",
			"deacons" => "Deacons",
			"trustees" => "Trustees",
			"staff" => "Staff",
			"military" => "Military",
			_ => "Team schedule",
		};
	}

	private static TeamsDatabase.TeamRecord? FindBuiltIn(string builtInKey)
	{
		// Without a key there is nothing to match, and the database is never queried.
		if (string.IsNullOrEmpty(builtInKey))
		{
			return null;
		}

		// The cached directory is checked first, and the database is read only when no cached team
		// matches.
		TeamSetupSnapshot? cached = TeamDirectoryCache.Current;
		if (cached != null)
		{
			foreach (TeamBundle bundle in cached.Teams)
			{
				if (string.Equals(bundle.Team.BuiltInKey, builtInKey, StringComparison.Ordinal))
				{
					return bundle.Team;
				}
			}
		}

		List<TeamsDatabase.TeamRecord> teams = TeamsDatabase.Instance.ListTeams();
		// Keys are compared ordinally, so case must match exactly.
		return teams?.Find(team => string.Equals(team.BuiltInKey, builtInKey, StringComparison.Ordinal));
	}
}
