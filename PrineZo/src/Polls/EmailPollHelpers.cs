using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace PrineZo.Polls;

/// <summary>Who a poll reaches by e-mail out of its candidates.</summary>
public sealed class EmailPollAudienceResult
{
    /// <summary>Those who opted in to e-mail and have a usable address.</summary>
    public IReadOnlyList<EmailPollPerson> Recipients { get; init; } = Array.Empty<EmailPollPerson>();
    /// <summary>A newsletter audience while no newsletter service is connected.</summary>
    public bool NewsletterUnavailable { get; init; }
    /// <summary>Candidates left out because they did not opt in to e-mail.</summary>
    public int SkippedNoOptIn { get; init; }
    /// <summary>Candidates who opted in but have no usable address.</summary>
    public int SkippedNoEmail { get; init; }
}

/// <summary>Picks a poll's e-mail recipients.</summary>
public static class EmailPollAudience
{
    /// <summary>Something before and after one '@', with a dot in the part after it.</summary>
    public static bool IsEmail(string? email)
    {
        string text = (email ?? string.Empty).Trim();
        int at = text.IndexOf('@');
        return at > 0 && at == text.LastIndexOf('@') && text.IndexOf('.', at) > at + 1 && !text.EndsWith(".", StringComparison.Ordinal) && !text.Any(char.IsWhiteSpace);
    }

    /// <summary>Each person once (the first listing wins); people without an id are left out.</summary>
    public static IEnumerable<EmailPollPerson> Everyone(IEnumerable<EmailPollPerson>? people)
    {
        var seen = new HashSet<int>();
        foreach (EmailPollPerson person in people ?? Array.Empty<EmailPollPerson>())
        {
            if (person == null || person.PersonId <= 0 || !seen.Add(person.PersonId)) continue;
            yield return person;
        }
    }

    public static EmailPollAudienceResult Select(EmailPollAudienceKind kind, bool newsletterConnected, IReadOnlyList<EmailPollPerson> candidates)
    {
        if (kind == EmailPollAudienceKind.Newsletter && !newsletterConnected)
        {
            return new EmailPollAudienceResult { NewsletterUnavailable = true };
        }
        List<EmailPollPerson> everyone = Everyone(candidates).ToList();
        return new EmailPollAudienceResult
        {
            Recipients = everyone.Where(person => person.EmailOptIn && IsEmail(person.Email)).ToList(),
            SkippedNoOptIn = everyone.Count(person => !person.EmailOptIn),
            SkippedNoEmail = everyone.Count(person => person.EmailOptIn && !IsEmail(person.Email))
        };
    }
}

/// <summary>Which polls screen a user gets.</summary>
public static class EmailPollAccess
{
    /// <summary>
    /// Staff see every poll. A group leader sees his own groups' polls when leaders may send
    /// and he leads at least one group. Anyone else gets no screen.
    /// </summary>
    public static EmailPollScreenMode Choose(bool canStaff, bool leadersCanSend, bool canLeader, int leaderGroupCount)
    {
        if (canStaff) return EmailPollScreenMode.Staff;
        if (leadersCanSend && canLeader && leaderGroupCount > 0) return EmailPollScreenMode.Leader;
        return EmailPollScreenMode.None;
    }
}

/// <summary>The ballot e-mail: subject, one signed link per choice, and its HTML.</summary>
public static class EmailPollMail
{
    public static string Subject(string? church, string? question)
    {
        string name = (church ?? string.Empty).Trim();
        string text = (question ?? string.Empty).Trim();
        return name.Length == 0 ? text : name + ": " + text;
    }

    /// <summary>One link per choice, in the poll's order, each signed for this person. Empty when no link can be signed.</summary>
    public static IReadOnlyList<EmailPollLink> Links(string? announcementsApiUrl, string? announcementsKey, EmailPollDefinition poll, int personId)
    {
        string token = EmailPollToken.Sign(poll.PollId, personId, announcementsKey);
        if (token.Length == 0) return Array.Empty<EmailPollLink>();
        var links = new List<EmailPollLink>();
        foreach (EmailPollOption option in poll.Options.OrderBy(option => option.SortOrder))
        {
            string url = EmailPollSync.VoteLink(announcementsApiUrl, token, option.Key);
            if (url.Length == 0) return Array.Empty<EmailPollLink>();
            links.Add(new EmailPollLink { Label = option.Label, Url = url });
        }
        return links;
    }

    /// <summary>The question and a button per choice; empty when there are no links.</summary>
    public static string Html(string? question, IReadOnlyList<EmailPollLink>? links)
    {
        if (links == null || links.Count == 0) return string.Empty;
        var html = new StringBuilder();
        html.Append("<html><body><p style=\"font-size:18px\"><b>")
            .Append(WebUtility.HtmlEncode((question ?? string.Empty).Trim()))
            .Append("</b></p><p>");
        foreach (EmailPollLink link in links)
        {
            html.Append("<a href=\"").Append(WebUtility.HtmlEncode(link.Url)).Append("\" style=\"display:inline-block;margin:4px;padding:10px 18px;border-radius:6px;background:#1f4e79;color:#ffffff;text-decoration:none\">")
                .Append(WebUtility.HtmlEncode(link.Label ?? string.Empty)).Append("</a> ");
        }
        html.Append("</p></body></html>");
        return html.ToString();
    }
}
