/*
 * Maps teams to notification groups by display name. DisplayName adds the localized prefix, and
 * TryTeamName strips any of several known prefixes to recover the team name. GroupNames caches
 * active team display names through ReferenceDataCache. AsGroup builds an unsaved
 * NotificationGroup from a team roster. The remaining helpers normalize availability answers,
 * build answer links, and store dates as comma-separated yyyy-MM-dd text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PrineZo;

public static class TeamNotifyGroups
{
    public const string EnglishPrefix = "Team: ";

    public static string DisplayName(string? teamName)
    {
        return Strings.TeamNotify_GroupPrefix_Text + (teamName ?? string.Empty).Trim();
    }

    public static bool TryTeamName(string? groupName, out string teamName)
    {
        teamName = string.Empty;
        if (string.IsNullOrWhiteSpace(groupName))
            return false;
        // The current-language prefix is tried first, then English and the fixed list, so a group
        // named under another language still resolves. An empty localized prefix is skipped, since
        // it would match every name.
        foreach (string prefix in new[] { Strings.TeamNotify_GroupPrefix_Text, EnglishPrefix, "Equipo: ", "Equipe: ", "팀: " })
        {
            if (prefix.Length == 0)
                continue;
            if (!groupName.StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase))
                continue;
            teamName = groupName[prefix.Length..].Trim();
            // The first matching prefix decides: a name that is nothing but a prefix returns false
            // without trying the others.
            return teamName.Length > 0;
        }
        return false;
    }

    public static string NormalizeAnswer(string? value)
    {
        string text = (value ?? string.Empty).Trim();
        // Only yes, no and maybe are accepted, in any case, and anything else returns empty.
        if (text.Equals("yes", StringComparison.OrdinalIgnoreCase))
            return "yes";
        if (text.Equals("no", StringComparison.OrdinalIgnoreCase))
            return "no";
        if (text.Equals("maybe", StringComparison.OrdinalIgnoreCase))
            return "maybe";
        return string.Empty;
    }

    public static string AnswerLink(string? site, string? token)
    {
        string base_ = (site ?? string.Empty).Trim().TrimEnd('/');
        string hex = (token ?? string.Empty).Trim().ToLowerInvariant();
        // Trailing slashes are removed from the site so the link has one slash. The trimmed token
        // must be exactly 64 characters, or no link is built.
        if (base_.Length == 0 || hex.Length != 64)
            return string.Empty;
        return base_ + "/?lorlevel_avail=" + hex;
    }

    public static string FormatStoredDates(IReadOnlyList<DateTime>? dates)
    {
        List<DateTime> values = new();
        if (dates is not null)
            foreach (DateTime value in dates)
            {
                // Time parts are dropped and duplicate days removed, then the days are sorted so
                // the cap keeps the earliest; 30 distinct days store only the first 24.
                DateTime day = value.Date;
                if (!values.Contains(day))
                    values.Add(day);
            }
        values.Sort();
        if (values.Count > 24)
            values.RemoveRange(24, values.Count - 24);
        List<string> parts = new(values.Count);
        foreach (DateTime value in values)
            parts.Add(value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        return string.Join(",", parts);
    }

    public static List<DateTime> ParseStoredDates(string? stored)
    {
        List<DateTime> values = new();
        // Blank and malformed entries are skipped silently, and no dedupe or sort happens here.
        foreach (string part in (stored ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            if (DateTime.TryParseExact(part, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime value))
                values.Add(value.Date);
        }
        return values;
    }

    public static string DateLabel(IReadOnlyList<DateTime>? dates)
    {
        if (dates is null || dates.Count == 0)
            return string.Empty;
        List<string> labels = new(dates.Count);
        foreach (DateTime value in dates)
            labels.Add(value.ToString("D", CultureInfo.CurrentCulture));
        return string.Join(", ", labels);
    }

    /// <summary>
    /// Stored groups come first with FromRoster false, then team names with true. Blank names are
    /// skipped and duplicates are kept.
    /// </summary>
    public static List<SendChoice> SendChoices(IEnumerable<string>? storedGroups, IEnumerable<string>? teamNames)
    {
        List<SendChoice> choices = new();
        if (storedGroups is not null)
            foreach (string name in storedGroups)
            {
                if (!string.IsNullOrWhiteSpace(name))
                    choices.Add(new SendChoice(name, false));
            }
        if (teamNames is null)
            return choices;
        foreach (string teamName in teamNames)
        {
            if (!string.IsNullOrWhiteSpace(teamName))
                choices.Add(new SendChoice(teamName, true));
        }
        return choices;
    }

    public static List<string> GroupNames()
    {
        // The list is shared under the "team-names" key for TeamNameTtl.
        return ReferenceDataCache.GetOrLoad("team-names", ReferenceDataCache.TeamNameTtl, LoadTeamNames);
    }

    private static CacheLoad<List<string>> LoadTeamNames()
    {
        List<string> names = new();
        List<TeamsDatabase.TeamRecord> teams;
        try
        {
            teams = TeamsDatabase.Instance.ListTeams();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read team names for Notifications.", ex);
            // A failed read returns the empty list through Skip, and only a successful read goes
            // through Keep.
            return CacheLoad<List<string>>.Skip(names);
        }
        if (teams is null)
            return CacheLoad<List<string>>.Skip(names);
        foreach (TeamsDatabase.TeamRecord team in teams)
        {
            // Inactive teams and blank names are left out.
            if (team.Active && team.Name.Trim().Length != 0)
                names.Add(DisplayName(team.Name));
        }
        return CacheLoad<List<string>>.Keep(names);
    }

    public static NotificationsDatabase.NotificationGroup? AsGroup(string? groupName)
    {
        if (!TryTeamName(groupName, out string teamName))
            return null;
        TeamsDatabase.TeamRecord? team = TeamsDatabase.Instance.FindActiveByName(teamName);
        if (team is null)
            return null;
        List<int> people = new();
        foreach (TeamsDatabase.PersonChoice member in TeamsDatabase.Instance.Roster(team.TeamId))
        {
            // Non-positive person ids are skipped.
            if (member.PersonId > 0)
                people.Add(member.PersonId);
        }
        // The same array instance serves the email, SMS and voice lists. Id is 0 and there are no
        // leaders.
        int[] ids = people.ToArray();
        return new NotificationsDatabase.NotificationGroup
        {
            Id = 0,
            GroupName = DisplayName(team.Name),
            Description = team.Name,
            IsActive = true,
            PersonIdsRegisteredForEmails = ids,
            PersonIdsRegisteredForSmsNotifications = ids,
            PersonIdsRegisteredForVoiceCalls = ids,
            LeaderPersonIds = Array.Empty<int>()
        };
    }

    public sealed class SendChoice
    {
        public string Name { get; }
        public bool FromRoster { get; }

        public SendChoice(string name, bool fromRoster)
        {
            Name = name ?? string.Empty;
            FromRoster = fromRoster;
        }

        public override string ToString() => Name;
    }
}
