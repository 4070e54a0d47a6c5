/*
 * Plans how imported birthday and anniversary rows map onto existing people: each row becomes
 * Done, Sure, Review or New, with a default choice. Build indexes people by normalized last name
 * and keeps only links that were skipped or still point at an existing person. It then plans
 * anniversaries before birthdays, each in source id order. A shared pendingDates map records names
 * that will create new people, so a later row with the same name points at that pending key
 * instead of making a duplicate. Anniversaries record null dates, which DateFits treats as
 * matching any birthday.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PrineZo;

/// <summary>
/// All state lives in the dictionaries that Build creates for one call.
/// </summary>
public static class PeopleImportPlanner
{
    public static PeopleImportPlan Build(PeopleImportSource? source)
    {
        var plan = new PeopleImportPlan();
        // A null source gives an empty plan.
        if (source is null) return plan;

        var people = new Dictionary<int, PeopleImportPerson>();
        var byLast = new Dictionary<string, List<PeopleImportPerson>>(StringComparer.Ordinal);
        foreach (var person in source.People)
        {
            if (person is null || person.PersonId <= 0) continue;
            people[person.PersonId] = person;
            var last = Normalize(person.LastName);
            // People with no usable last name can never be matched by name.
            if (last.Length == 0) continue;
            if (!byLast.TryGetValue(last, out var inFamily)) { inFamily = new(); byLast[last] = inFamily; }
            inFamily.Add(person);
        }

        var links = new Dictionary<string, PeopleImportLink>(StringComparer.Ordinal);
        foreach (var link in source.Links)
        {
            if (link is null) continue;
            // A link counts only if it was skipped, or if its person is still in the people list;
            // a link to a missing person is ignored and the row is planned again.
            var alreadyApplied = link.Outcome == "skipped" || (link.PersonId > 0 && people.ContainsKey(link.PersonId));
            if (alreadyApplied) links[LinkKey(link.SourceTable, link.SourceId, link.Role)] = link;
        }

        var pendingDates = new Dictionary<string, DateTime?>(StringComparer.Ordinal);
        // Anniversaries go first so their new names are already in pendingDates when birthdays are
        // planned.
        foreach (var anniversary in source.Anniversaries.OrderBy(row => row.Id))
        {
            var row = PlanAnniversary(anniversary, byLast, links, source.FamilyAnniversaries, pendingDates);
            // A null row means a required name was missing; only the count is kept.
            if (row is null) plan.RowsWithoutName++;
            else plan.Rows.Add(row);
        }
        foreach (var birthday in source.Birthdays.OrderBy(row => row.Id))
        {
            var row = PlanBirthday(birthday, byLast, links, pendingDates);
            if (row is null) plan.RowsWithoutName++;
            else plan.Rows.Add(row);
        }
        return plan;
    }

    /// <summary>
    /// Sure rows default to Link, New rows to CreateNew, and Review or Done rows to Later.
    /// </summary>
    public static PeopleImportChoice DefaultChoice(PeopleImportKind kind) => kind switch
    {
        PeopleImportKind.Sure => PeopleImportChoice.Link,
        PeopleImportKind.New => PeopleImportChoice.CreateNew,
        _ => PeopleImportChoice.Later
    };

    /// <summary>
    /// Done rows allow no choices; Link is offered only when some slot has a person or a pending
    /// key.
    /// </summary>
    public static IReadOnlyList<PeopleImportChoice> AllowedChoices(PeopleImportRow? row)
    {
        if (row is null || row.Kind == PeopleImportKind.Done) return Array.Empty<PeopleImportChoice>();
        var choices = new List<PeopleImportChoice>();
        if (row.CanLink) choices.Add(PeopleImportChoice.Link);
        choices.Add(PeopleImportChoice.CreateNew);
        choices.Add(PeopleImportChoice.Skip);
        choices.Add(PeopleImportChoice.Later);
        return choices;
    }

    /// <summary>
    /// Example: "  José  De.La " becomes "jose dela": accents and dots are dropped, spaces
    /// collapsed, letters lowercased.
    /// </summary>
    public static string Normalize(string? value)
    {
        if (string.IsNullOrWhiteSpace(value)) return string.Empty;
        var decomposed = value.Trim().Normalize(NormalizationForm.FormD);
        var builder = new StringBuilder(decomposed.Length);
        bool pendingSpace = false;
        foreach (var ch in decomposed)
        {
            if (char.GetUnicodeCategory(ch) == UnicodeCategory.NonSpacingMark) continue;
            if (ch == '.') continue;
            if (char.IsWhiteSpace(ch))
            {
                // A space is added only before the next kept character, so leading and trailing
                // spaces never appear.
                pendingSpace = builder.Length > 0;
                continue;
            }
            if (pendingSpace) { builder.Append(' '); pendingSpace = false; }
            builder.Append(char.ToLowerInvariant(ch));
        }
        return builder.ToString();
    }

    /// <summary>
    /// Example: ("José", "Smith") gives "jose|smith".
    /// </summary>
    public static string PendingKeyFor(string? first, string? last) => Normalize(first) + "|" + Normalize(last);

    private static string LinkKey(string table, int id, string? role) => table + "|" + id.ToString(CultureInfo.InvariantCulture) + "|" + role;

    private static PeopleImportRow? PlanBirthday(
        BirthdaySourceRow source,
        Dictionary<string, List<PeopleImportPerson>> byLast,
        Dictionary<string, PeopleImportLink> links,
        Dictionary<string, DateTime?> pendingDates)
    {
        var first = Clean(source.FirstName);
        var last = Clean(source.LastName);
        // A birthday needs both a first and a last name.
        if (first.Length == 0 || last.Length == 0) return null;

        var row = new PeopleImportRow { SourceTable = "birthdays", SourceId = source.Id, Date = source.BirthDate?.Date };
        var slot = new PeopleImportSlot { Role = "person", FirstName = first, LastName = last };
        row.Slots.Add(slot);

        // A link already in effect marks the row Done, with the linked person filled in.
        if (links.TryGetValue(LinkKey(row.SourceTable, row.SourceId, slot.Role), out var existing))
        {
            slot.AlreadyDone = true;
            slot.PersonId = existing.PersonId;
            row.Kind = PeopleImportKind.Done;
            row.Choice = PeopleImportChoice.Later;
            return row;
        }

        Match(first, last, byLast, out var exact, out var nick);
        if (exact.Count > 0)
        {
            // Candidates are listed in this order: exact birth date, then people with a missing
            // date, then the rest.
            var sameDate = exact.Where(person => SameDay(person.BirthDate, row.Date)).ToList();
            var fits = exact.Where(person => DateFits(person.BirthDate, row.Date)).ToList();
            slot.Candidates.AddRange(sameDate);
            slot.Candidates.AddRange(fits.Where(person => !sameDate.Contains(person)));
            slot.Candidates.AddRange(exact.Where(person => !fits.Contains(person)));
            // One exact match whose date fits is Sure; one with a different date needs review;
            // several pick the best-ranked candidate but still need review.
            if (exact.Count == 1 && fits.Count == 1) Settle(row, slot, exact[0], PeopleImportKind.Sure, PeopleImportReason.None);
            else if (exact.Count == 1) Settle(row, slot, exact[0], PeopleImportKind.Review, PeopleImportReason.BirthDateDiffers);
            else Settle(row, slot, slot.Candidates[0], PeopleImportKind.Review, PeopleImportReason.SeveralPeople);
            return row;
        }
        if (nick.Count > 0)
        {
            // OrderBy is stable, so nickname matches keep their order, with same-day birthdays
            // moved to the front.
            slot.Candidates.AddRange(nick.OrderBy(person => SameDay(person.BirthDate, row.Date) ? 0 : 1));
            Settle(row, slot, slot.Candidates[0], PeopleImportKind.Review, PeopleImportReason.Nickname);
            return row;
        }

        // With no person found, a name already waiting to be created earlier in this import is
        // reused instead of creating a second person.
        var pendingKey = PendingKeyFor(first, last);
        if (pendingDates.TryGetValue(pendingKey, out var pendingDate))
        {
            slot.PendingKey = pendingKey;
            var fits = DateFits(pendingDate, row.Date);
            // A matching or missing date makes it Sure; two different dates need review.
            row.Kind = fits ? PeopleImportKind.Sure : PeopleImportKind.Review;
            row.Reason = fits ? PeopleImportReason.None : PeopleImportReason.RepeatedName;
            row.Choice = DefaultChoice(row.Kind);
            return row;
        }

        // This row will create the person, so its name and date are recorded for later rows.
        pendingDates[pendingKey] = row.Date;
        row.Kind = PeopleImportKind.New;
        row.Choice = PeopleImportChoice.CreateNew;
        return row;
    }

    private static PeopleImportRow? PlanAnniversary(
        AnniversarySourceRow source,
        Dictionary<string, List<PeopleImportPerson>> byLast,
        Dictionary<string, PeopleImportLink> links,
        Dictionary<int, DateTime?> familyAnniversaries,
        Dictionary<string, DateTime?> pendingDates)
    {
        var last = Clean(source.LastName);
        var husband = Clean(source.HusbandFirstName);
        var wife = Clean(source.WifeFirstName);
        // An anniversary needs a last name and at least one spouse's first name.
        if (last.Length == 0 || (husband.Length == 0 && wife.Length == 0)) return null;

        var row = new PeopleImportRow { SourceTable = "anniversaries", SourceId = source.Id, Date = source.AnniversaryDate?.Date };
        if (husband.Length > 0) row.Slots.Add(new PeopleImportSlot { Role = "husband", FirstName = husband, LastName = last });
        if (wife.Length > 0) row.Slots.Add(new PeopleImportSlot { Role = "wife", FirstName = wife, LastName = last });

        foreach (var slot in row.Slots)
        {
            if (links.TryGetValue(LinkKey(row.SourceTable, row.SourceId, slot.Role), out var existing))
            {
                slot.AlreadyDone = true;
                slot.PersonId = existing.PersonId;
            }
        }
        // Done only when every slot is already linked.
        if (row.Slots.All(slot => slot.AlreadyDone))
        {
            row.Kind = PeopleImportKind.Done;
            row.Choice = PeopleImportChoice.Later;
            return row;
        }

        var nameOnly = false;
        bool severalPeople = false;
        // Each unlinked slot takes its first exact or nickname match as its tentative person.
        foreach (var slot in row.Slots.Where(slot => !slot.AlreadyDone))
        {
            Match(slot.FirstName, slot.LastName, byLast, out var exact, out var nick);
            if (exact.Count > 0)
            {
                slot.Candidates.AddRange(exact);
                slot.PersonId = exact[0].PersonId;
                severalPeople |= exact.Count > 1;
            }
            else if (nick.Count > 0)
            {
                slot.Candidates.AddRange(nick);
                slot.PersonId = nick[0].PersonId;
                nameOnly = true;
            }
        }

        // When both spouses have candidates, the first husband candidate sharing a positive
        // FamilyId with a wife candidate replaces both tentative picks.
        if (row.Slots.Count == 2
            && row.Slots[0].Candidates.Count > 0
            && row.Slots[1].Candidates.Count > 0)
        {
            foreach (var husbandCandidate in row.Slots[0].Candidates)
            {
                var match = row.Slots[1].Candidates.FirstOrDefault(person =>
                    person.FamilyId == husbandCandidate.FamilyId && person.FamilyId > 0);
                if (match is null) continue;
                row.Slots[0].PersonId = husbandCandidate.PersonId;
                row.Slots[1].PersonId = match.PersonId;
                break;
            }
        }

        var toFile = row.Slots.Where(slot => !slot.AlreadyDone).ToList();
        var settled = toFile.Where(slot => slot.PersonId > 0).ToList();
        // The row's family is set only when all matched slots lead to one household.
        var households = new HashSet<int>(settled.Select(FamilyOf).Where(id => id > 0));
        row.FamilyId = households.Count == 1 ? households.First() : 0;

        // No slot matched, but some name is already pending: review as a repeated name, keeping
        // pending keys only where they exist.
        if (settled.Count == 0 && toFile.Any(slot => pendingDates.ContainsKey(PendingKeyFor(slot.FirstName, slot.LastName))))
        {
            foreach (var slot in toFile)
            {
                var key = PendingKeyFor(slot.FirstName, slot.LastName);
                if (pendingDates.ContainsKey(key)) slot.PendingKey = key;
            }
            row.Kind = PeopleImportKind.Review;
            row.Reason = PeopleImportReason.RepeatedName;
            row.Choice = DefaultChoice(row.Kind);
            return row;
        }
        if (settled.Count == 0)
        {
            // Records every name in the row with a null date, so a later birthday with that name
            // counts as fitting.
            foreach (var slot in toFile) pendingDates[PendingKeyFor(slot.FirstName, slot.LastName)] = null;
            row.Kind = PeopleImportKind.New;
            row.Choice = PeopleImportChoice.CreateNew;
            return row;
        }

        // The first matching reason wins, in order: nickname, several people, different
        // households, one spouse found, anniversary date differs.
        PeopleImportReason reason = PeopleImportReason.None;
        if (nameOnly) reason = PeopleImportReason.Nickname;
        else if (severalPeople) reason = PeopleImportReason.SeveralPeople;
        else if (households.Count > 1) reason = PeopleImportReason.DifferentHouseholds;
        else if (toFile.Any(slot => slot.PersonId <= 0)) reason = PeopleImportReason.OneSpouseFound;
        else if (row.FamilyId > 0
            && row.Date.HasValue
            && familyAnniversaries.TryGetValue(row.FamilyId, out var onFile)
            && onFile.HasValue
            && onFile.Value.Date != row.Date.Value.Date)
        {
            reason = PeopleImportReason.AnniversaryDiffers;
        }

        row.Kind = reason == PeopleImportReason.None ? PeopleImportKind.Sure : PeopleImportKind.Review;
        row.Reason = reason;
        row.Choice = DefaultChoice(row.Kind);
        return row;
    }

    /// <summary>
    /// Zero when the slot's person is not among its candidates.
    /// </summary>
    private static int FamilyOf(PeopleImportSlot slot)
    {
        var person = slot.Candidates.FirstOrDefault(candidate => candidate.PersonId == slot.PersonId);
        return person?.FamilyId ?? 0;
    }

    /// <summary>
    /// Presets the slot's person and copies that person's family onto the row.
    /// </summary>
    private static void Settle(PeopleImportRow row, PeopleImportSlot slot, PeopleImportPerson person, PeopleImportKind kind, PeopleImportReason reason)
    {
        slot.PersonId = person.PersonId;
        row.FamilyId = person.FamilyId;
        row.Kind = kind;
        row.Reason = reason;
        row.Choice = DefaultChoice(kind);
    }

    /// <summary>
    /// Exact means the first name or the preferred name equals the wanted name; nickname matches
    /// are checked only when neither does.
    /// </summary>
    private static void Match(string first, string last, Dictionary<string, List<PeopleImportPerson>> byLast, out List<PeopleImportPerson> exact, out List<PeopleImportPerson> nick)
    {
        exact = new List<PeopleImportPerson>();
        nick = new List<PeopleImportPerson>();
        var wanted = Normalize(first);
        // An unknown last name or an empty first name leaves both lists empty.
        if (!byLast.TryGetValue(Normalize(last), out var inFamily) || wanted.Length == 0) return;
        foreach (var person in inFamily)
        {
            var onFile = Normalize(person.FirstName);
            var preferred = Normalize(person.PreferredName);
            if (onFile == wanted || (preferred.Length > 0 && preferred == wanted)) exact.Add(person);
            else if (PeopleNicknames.Same(wanted, onFile) || (preferred.Length > 0 && PeopleNicknames.Same(wanted, preferred))) nick.Add(person);
        }
    }

    /// <summary>
    /// Splits on any whitespace and rejoins with single spaces: "  Mary   Ann " becomes "Mary Ann".
    /// </summary>
    private static string Clean(string? value) => string.Join(" ", (value ?? string.Empty).Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries));

    private static bool SameDay(DateTime? a, DateTime? b) => a.HasValue && b.HasValue && a.Value.Date == b.Value.Date;

    /// <summary>
    /// A missing date on either side counts as fitting; only two known, different days fail.
    /// </summary>
    private static bool DateFits(DateTime? onFile, DateTime? source) => !onFile.HasValue || !source.HasValue || onFile.Value.Date == source.Value.Date;
}
