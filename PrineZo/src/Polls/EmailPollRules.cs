using System.Globalization;

namespace PrineZo.Polls;

/// <summary>
/// Rules for email polls kept free of I/O: option building, status, reminders, vote recording and
/// tallies, so each can be checked with a plain clock value.
/// </summary>
public static class EmailPollRules
{
    public const string StatusDraft     = "Draft";
    public const string StatusOpen      = "Open";
    public const string StatusClosed    = "Closed";
    public const string StatusScheduled = "Scheduled";

    /// <summary>
    /// Shown with the poll because votes are stored per person id and are not anonymous.
    /// </summary>
    public const string Disclosure =
        "Staff will see who voted for what. This poll is not anonymous.";

    public const int MaxQuestionLength = 500;
    public const int MaxOptionLength = 80;
    public const int MaxOptions = 8;
    /// <summary>
    /// Used by ChunkForBrevo to size each chunk.
    /// </summary>
    public const int BrevoRecipientsPerCall = 300;

    /// <summary>
    /// Yes and No are always present. Maybe is optional.
    /// The lead writes the words, so sentence case is enough — no strict title case.
    /// Keys are fixed automatically.
    /// </summary>
    public static IReadOnlyList<EmailPollOption> YesNoOptions(
        bool includeMaybe, string? yes, string? no, string? maybe)
    {
        // Yes and No always come first with sort orders 1 and 2, so Maybe, when added, is always
        // third.
        var options = new List<EmailPollOption>
        {
            new() { Key = "yes", Label = CleanLabel(yes, "Yes"), SortOrder = 1 },
            new() { Key = "no",  Label = CleanLabel(no,  "No"),  SortOrder = 2 },
        };

        if (includeMaybe)
            options.Add(new EmailPollOption
            {
                Key = "maybe",
                Label = CleanLabel(maybe, "Maybe"),
                SortOrder = 3,
            });

        return options;
    }

    /// <summary>
    /// A question with its own choices (2–<see cref="MaxOptions"/>), in the order the lead gave
    /// them. Returns empty when there are fewer than two or more than <see cref="MaxOptions"/>
    /// usable choices, or when a choice is too long or repeated. Keys are positional.
    /// </summary>
    public static IReadOnlyList<EmailPollOption> ChoiceOptions(IReadOnlyList<string>? labels)
    {
        var options = new List<EmailPollOption>();
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (labels is null) return options;

        foreach (string raw in labels)
        {
            // A null entry is treated as blank and skipped rather than refused, so blanks do not
            // count toward the two-to-eight limit.
            string label = (raw ?? string.Empty).Trim();
            if (label.Length == 0) continue;
            // One over-long or repeated label, compared case-insensitively, rejects the whole list
            // rather than dropping that entry.
            if (label.Length > MaxOptionLength || !seen.Add(label))
                return Array.Empty<EmailPollOption>();
            // Keys come from the count before the add, so the first choice is "c0" with sort order
            // 1, and blanks skipped earlier leave no gap.
            options.Add(new EmailPollOption
            {
                Key = "c" + options.Count.ToString(CultureInfo.InvariantCulture),
                Label = label,
                SortOrder = options.Count + 1,
            });
        }

        // One choice is not a poll, and with nine a recipient cannot scan the email they were sent.
        return options.Count is < 2 or > MaxOptions ? Array.Empty<EmailPollOption>() : options;
    }

    /// <summary>
    /// The trimmed question, or empty when it is blank or longer than <see cref="MaxQuestionLength"/>.
    /// </summary>
    public static string CleanQuestion(string? question)
    {
        string text = (question ?? string.Empty).Trim();
        // Empty means refused; callers cannot tell a blank question from one over 500 characters.
        return text.Length == 0 || text.Length > MaxQuestionLength ? string.Empty : text;
    }

    /// <summary>
    /// The close instant itself counts as closed; a poll with no close time never closes.
    /// </summary>
    public static bool IsClosed(DateTime? closesAtUtc, DateTime nowUtc)
        => closesAtUtc.HasValue && nowUtc >= closesAtUtc.Value;

    /// <summary>
    /// What the schedule says a returned row is. Only a returned <b>Open</b> row has a lifecycle —
    /// anything else shows as a draft.
    /// </summary>
    public static string DisplayStatus(string? storedStatus, DateTime? closesAtUtc, DateTime nowUtc)
        => Lifecycle(storedStatus, opensAtUtc: null, closesAtUtc, nowUtc);

    public static string Lifecycle(
        string? storedStatus, DateTime? opensAtUtc, DateTime? closesAtUtc, DateTime nowUtc)
    {
        // Any stored value other than exactly "Open", including null or "Closed" itself, shows as
        // Draft.
        if (!string.Equals(storedStatus, StatusOpen, StringComparison.Ordinal))
            return StatusDraft;

        // Scheduled is checked before closed, so a poll whose open time is still ahead shows
        // Scheduled even if its close time has passed.
        if (opensAtUtc.HasValue && nowUtc < opensAtUtc.Value) return StatusScheduled;
        if (!IsClosed(closesAtUtc, nowUtc)) return StatusOpen;
        return StatusClosed;
    }

    /// <summary>
    /// Closing before, or when, it opens is refused.
    /// </summary>
    public static bool DatesInOrder(DateTime? opensAtUtc, DateTime? closesAtUtc)
        => !opensAtUtc.HasValue || !closesAtUtc.HasValue || closesAtUtc.Value > opensAtUtc.Value;

    /// <summary>
    /// Once anyone has voted the choices must not change, since stored votes hold option keys.
    /// </summary>
    public static bool ChoicesLocked(int voteCount) => voteCount > 0;

    /// <summary>
    /// A reminder is due once, in the last day before close, and only while it is still open.
    /// </summary>
    public static bool ReminderIsDue(bool remind, bool alreadySent, DateTime? closesAtUtc, DateTime nowUtc)
    {
        if (!remind || alreadySent) return false;
        if (!closesAtUtc.HasValue || nowUtc >= closesAtUtc.Value) return false;
        // For example, closing at 18:00 makes the reminder due from 18:00 the day before until
        // just before 18:00.
        return nowUtc >= closesAtUtc.Value.AddHours(-24);
    }

    /// <summary>
    /// A percentage of the <b>people who answered</b>. With
    /// <see cref="EmailPollDefinition.AllowMultiple"/> the choices may total more than 100,
    /// because one person can tick two boxes.
    /// </summary>
    public static int Percent(int count, int answeredPeople)
    {
        // Guards divide-by-zero; with AllowMultiple the result can still exceed 100 for one option
        // only if count exceeds people.
        if (answeredPeople <= 0 || count <= 0) return 0;
        // Half rounds up: 1 of 8 is 12.5, giving 13.
        return (int)Math.Round(100.0 * count / answeredPeople, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// A multiple-choice answer is one stored value joined with '|'.
    /// Option keys never contain that character.
    /// </summary>
    public static IReadOnlyList<string> SplitKeys(string? stored)
    {
        // Lower-cased to match keys built in lower case, such as "yes" or "c0".
        string text = (stored ?? string.Empty).Trim().ToLowerInvariant();
        if (text.Length == 0) return Array.Empty<string>();
        if (text.IndexOf('|') < 0) return new[] { text };

        var keys = new List<string>();
        foreach (string part in text.Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            if (part.Length > 0) keys.Add(part);
        }
        return keys;
    }

    /// <summary>
    /// Records one vote, or takes it back when <paramref name="optionKey"/> is empty. Unknown
    /// options are refused rather than coerced to the first, so a bad link cannot move a vote.
    /// </summary>
    public static EmailPollVoteOutcome Record(
        EmailPollDefinition poll,
        IDictionary<int, EmailPollVote> votes,
        int personId,
        string optionKey,
        DateTime nowUtc)
    {
        // Checks run person, then not-yet-open, then closed, so a closed poll still reports
        // BadPerson first for an id of zero.
        if (personId <= 0) return EmailPollVoteOutcome.BadPerson;
        if (poll.OpensAtUtc.HasValue && nowUtc < poll.OpensAtUtc.Value) return EmailPollVoteOutcome.NotOpen;
        if (IsClosed(poll.ClosesAtUtc, nowUtc)) return EmailPollVoteOutcome.Closed;

        string key = (optionKey ?? string.Empty).Trim().ToLowerInvariant();
        if (key.Length == 0)
        {
            // Taking back a vote that was never there still reports Recorded.
            votes.Remove(personId);
            return EmailPollVoteOutcome.Recorded;
        }

        bool known = false;
        foreach (EmailPollOption option in poll.Options)
        {
            // Keys are compared ordinally after lower-casing, so an option defined with upper-case
            // letters could never match.
            if (string.Equals(option.Key, key, StringComparison.Ordinal)) { known = true; break; }
        }
        if (!known) return EmailPollVoteOutcome.BadOption;

        // Overwrites any earlier answer, so each person holds at most one vote.
        votes[personId] = new EmailPollVote { PersonId = personId, OptionKey = key, AnsweredAtUtc = nowUtc };
        return EmailPollVoteOutcome.Recorded;
    }

    /// <summary>
    /// Replaces someone's answer with the options they tick now. An empty set takes the vote back
    /// entirely.
    /// </summary>
    public static EmailPollVoteOutcome ReplaceSelection(
        EmailPollDefinition poll,
        IDictionary<int, EmailPollVote> votes,
        int personId,
        IReadOnlyList<string>? optionKeys,
        DateTime nowUtc)
    {
        if (!poll.AllowMultiple)
        {
            // Single choice keeps "" = removed.
            string only = string.Empty;
            if (optionKeys is not null)
                foreach (string key in optionKeys)
                    if (!string.IsNullOrWhiteSpace(key)) { if (only.Length > 0) return EmailPollVoteOutcome.BadOption; only = key; }
            return Record(poll, votes, personId, only, nowUtc);
        }

        // Repeats Record's checks because the multiple path stores the vote itself.
        if (personId <= 0) return EmailPollVoteOutcome.BadPerson;
        if (poll.OpensAtUtc.HasValue && nowUtc < poll.OpensAtUtc.Value) return EmailPollVoteOutcome.NotOpen;
        if (IsClosed(poll.ClosesAtUtc, nowUtc)) return EmailPollVoteOutcome.Closed;

        var wanted = new HashSet<string>(StringComparer.Ordinal);
        if (optionKeys is not null)
            foreach (string key in optionKeys)
            {
                string trimmed = (key ?? string.Empty).Trim().ToLowerInvariant();
                // Duplicates collapse in the set, so ticking the same box twice counts once.
                if (trimmed.Length > 0) wanted.Add(trimmed);
            }

        var accepted = new List<string>();
        foreach (EmailPollOption option in poll.Options)
        {
            // Keep the poll's own order, so one person cannot rewrite their answer by reordering.
            if (!wanted.Contains(option.Key)) continue;
            accepted.Add(option.Key);
            wanted.Remove(option.Key);
        }
        // Any key left over matched no option, and the whole selection is refused rather than
        // partly stored.
        if (wanted.Count > 0) return EmailPollVoteOutcome.BadOption;

        if (accepted.Count == 0)
        {
            votes.Remove(personId);
            return EmailPollVoteOutcome.Recorded;
        }

        votes[personId] = new EmailPollVote
        {
            PersonId = personId,
            OptionKey = string.Join("|", accepted),
            AnsweredAtUtc = nowUtc,
        };
        return EmailPollVoteOutcome.Recorded;
    }

    /// <summary>
    /// One label and count for each option, in poll order. A multiple-choice answer counts against
    /// every option the person ticked, so those counts may add to more than the people who
    /// answered — <see cref="Percent"/> is then worked out against the people, not this total.
    /// </summary>
    public static IReadOnlyList<(string Label, int Count)> Counts(
        EmailPollDefinition poll, IReadOnlyList<EmailPollVote> votes)
    {
        var result = new List<(string, int)>();
        foreach (EmailPollOption option in poll.Options)
        {
            int count = 0;
            foreach (EmailPollVote vote in votes)
                foreach (string key in SplitKeys(vote.OptionKey))
                    if (string.Equals(key, option.Key, StringComparison.Ordinal)) { count++; break; }
            result.Add((option.Label, count));
        }
        return result;
    }

    public static IReadOnlyList<EmailPollPerson> NonResponders(
        IReadOnlyList<EmailPollPerson> recipients, IReadOnlyList<EmailPollVote> votes)
    {
        // A vote from someone outside the recipient list is ignored; only recipients can appear in
        // the result.
        var voted = new HashSet<int>();
        foreach (EmailPollVote vote in votes) voted.Add(vote.PersonId);

        var result = new List<EmailPollPerson>();
        foreach (EmailPollPerson person in recipients)
            if (!voted.Contains(person.PersonId)) result.Add(person);
        return result;
    }

    /// <summary>
    /// Brevo accepts at most 300 recipients per call, so a large list is split into chunks of
    /// that size.
    /// </summary>
    public static IReadOnlyList<IReadOnlyList<T>> ChunkForBrevo<T>(IReadOnlyList<T>? items)
    {
        var chunks = new List<IReadOnlyList<T>>();
        if (items is null || items.Count == 0) return chunks;

        // For example, 650 people give chunks of 300, 300 and 50.
        for (int start = 0; start < items.Count; start += BrevoRecipientsPerCall)
        {
            int size = Math.Min(BrevoRecipientsPerCall, items.Count - start);
            var chunk = new List<T>(size);
            for (int i = 0; i < size; i++) chunk.Add(items[start + i]);
            chunks.Add(chunk);
        }
        return chunks;
    }

    /// <summary>
    /// One call per single-person list, so each email carries that person's own signed link —
    /// a website vote has to name the person, and a shared link would record it against nobody.
    /// </summary>
    public static IReadOnlyList<IReadOnlyList<EmailPollPerson>> OneRecipientPerCall(
        IReadOnlyList<EmailPollPerson>? people)
    {
        var calls = new List<IReadOnlyList<EmailPollPerson>>();
        if (people is null) return calls;
        // Each list holds exactly one person; a null list yields no calls.
        foreach (EmailPollPerson person in people) calls.Add(new[] { person });
        return calls;
    }

    private static string CleanLabel(string? value, string fallback)
    {
        string text = (value ?? string.Empty).Trim();
        // An over-long label silently falls back to the default word instead of refusing.
        return text.Length == 0 || text.Length > MaxOptionLength ? fallback : text;
    }
}
