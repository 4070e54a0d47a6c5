/*
 * Builds a read-only preview of a Tithely CSV import by sorting each parsed row into importable,
 * duplicate or invalid. Build indexes the people list by Tithely donor id, by email and by person
 * id. It seeds case-insensitive sets with transaction ids and fingerprints that were already
 * imported, then passes each row to Classify in file order. Classify rejects bad rows, catches
 * repeats, and asks MatchPerson for a person in a fixed order of donor id, then email, then name.
 * The fund names of importable rows are collected once each, in the order they first appear.
 */
namespace PrineZo;

using System;
using System.Collections.Generic;
using System.Linq;
using static PrineZo.PeopleDatabase;

/// <summary>
/// Deterministic Tithely import preview class. It does not
/// create the UI, prompts, ToDos or database records.
/// </summary>
public static class TithelyImportSession
{
    public static TithelyPreview Build(
        TithelyCsvFile? file,
        IReadOnlyList<Person> people,
        IReadOnlyCollection<string> existingTransactionIds,
        IReadOnlyCollection<string> existingFingerprints)
    {
        if (file is null) return TithelyPreview.Failed("Choose a CSV file.");
        if (!string.IsNullOrEmpty(file.Error)) return TithelyPreview.Failed(file.Error);
        people ??= Array.Empty<Person>();

        var emails = IndexEmails(people);
        var donors = IndexDonors(people);
        var peopleById = new Dictionary<int, Person>();
        // Only positive ids are indexed, and a later person with the same id replaces an earlier
        // one.
        foreach (var person in people) if (person.PersonId > 0) peopleById[person.PersonId] = person;
        // Classify adds each new id to these sets, so a repeat inside the same file is caught just
        // like a gift from an earlier import.
        var seenIds = new HashSet<string>(
            existingTransactionIds ?? Array.Empty<string>(), StringComparer.OrdinalIgnoreCase);
        var seenFingerprints = new HashSet<string>(
            existingFingerprints ?? Array.Empty<string>(), StringComparer.OrdinalIgnoreCase);
        // Shared across all rows so each distinct trimmed name is resolved at most once per Build,
        // null results included.
        var nameCache = new Dictionary<string, OfferingPeopleMatch.OfferingPersonLink>(
            StringComparer.OrdinalIgnoreCase);
        var rows = new List<TithelyPreviewRow>();
        var funds = new List<string>();
        var fundSeen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        foreach (var source in file.Rows)
        {
            var row = Classify(source, donors, emails, peopleById, seenIds,
                               seenFingerprints, nameCache);
            rows.Add(row);
            // Funds are compared ignoring case, so "General" and "general" give one entry that
            // keeps the first spelling seen.
            if (row.Import && fundSeen.Add(row.SourceFund)) funds.Add(row.SourceFund);
        }
        return new TithelyPreview { Error = string.Empty, Rows = rows, FundSources = funds };
    }

    private static TithelyPreviewRow Classify(
        TithelyCsvRow source,
        Dictionary<string, int> donors,
        Dictionary<string, List<Person>> emails,
        Dictionary<int, Person> peopleById,
        HashSet<string> seenIds,
        HashSet<string> seenFingerprints,
        Dictionary<string, OfferingPeopleMatch.OfferingPersonLink> nameCache)
    {
        // Status is checked before date and amount, and invalid rows return before touching the
        // seen sets, so they never block a later valid row.
        if (!source.StatusAccepted)
            return Invalid(source, "Skip — " + (string.IsNullOrWhiteSpace(source.Status)
                ? "status" : source.Status.Trim()));
        if (source.GiftDate is null) return Invalid(source, "Skip — date");
        if (source.Amount is null) return Invalid(source, "Skip — amount");

        var fingerprint = TithelyCsv.Fingerprint(
            source.GiftDate.Value, source.Amount.Value, source.Email,
            source.DonorName, source.FundName);
        // A row with a transaction id is deduplicated by that id alone. For example, two rows with
        // different ids but the same date, amount, email, name and fund both import. Only rows
        // without an id fall back to the fingerprint.
        if (source.TransactionId.Length > 0)
        {
            if (!seenIds.Add(source.TransactionId)) return Duplicate(source, fingerprint);
        }
        else if (!seenFingerprints.Add(fingerprint))
        {
            return Duplicate(source, fingerprint);
        }

        var personId = MatchPerson(source, donors, emails, nameCache);
        var name = source.DonorName.Trim();
        // The display name falls back in turn to the CSV donor name, then the matched person's
        // display name, then the email, and finally a fixed label.
        if (name.Length == 0 && personId is not null &&
            peopleById.TryGetValue(personId.Value, out var existing))
        {
            name = OfferingPeopleMatch.DisplayName(existing);
        }
        if (name.Length == 0) name = source.Email.Trim();
        if (name.Length == 0) name = "Online gift";

        var unmatched = personId is null;
        return new TithelyPreviewRow
        {
            LineNumber = source.LineNumber,
            GiftDate = source.GiftDate,
            DonorName = name,
            Email = source.Email.Trim(),
            Amount = source.Amount.Value,
            SourceFund = source.FundName.Trim(),
            TransactionId = source.TransactionId,
            Fingerprint = source.TransactionId.Length == 0 ? fingerprint : string.Empty,
            PersonId = personId,
            StatusText = unmatched ? "Unmatched" : "Matched person " + personId.Value,
            Import = true,
            Unmatched = unmatched,
        };
    }

    private static int? MatchPerson(
        TithelyCsvRow source,
        Dictionary<string, int> donors,
        Dictionary<string, List<Person>> emails,
        Dictionary<string, OfferingPeopleMatch.OfferingPersonLink> nameCache)
    {
        // When the donor id is in the index but marked ambiguous (0), this returns null without
        // trying email or name. Likewise, an email shared by several people stops matching at that
        // step. Only an absent key falls through to the next step.
        var donorId = source.DonorId.Trim();
        if (donorId.Length > 0 && donors.TryGetValue(donorId, out var donorPerson))
            return donorPerson > 0 ? donorPerson : null;

        var email = source.Email.Trim();
        if (email.Length > 0 && emails.TryGetValue(email, out var people))
            return people.Count == 1 ? people[0].PersonId : null;

        var name = source.DonorName.Trim();
        if (name.Length == 0) return null;
        if (!nameCache.TryGetValue(name, out var link))
        {
            // The result is stored even when its PersonId is null, so an unmatched name is not
            // resolved again for later rows.
            link = OfferingPeopleMatch.Resolve(name, null);
            nameCache[name] = link;
        }
        return link.PersonId;
    }

    /// <summary>
    /// Indexes a person's email and Tithely email and ignores case
    /// so either address matches.
    /// </summary>
    private static Dictionary<string, List<Person>> IndexEmails(IReadOnlyList<Person> people)
    {
        var emails = new Dictionary<string, List<Person>>(StringComparer.OrdinalIgnoreCase);
        foreach (var person in people) if (person.PersonId > 0)
        {
            AddEmail(emails, person, person.Email);
            AddEmail(emails, person, person.TithelyDonorEmail);
        }
        return emails;
    }

    private static void AddEmail(Dictionary<string, List<Person>> emails,
        Person person, string? address)
    {
        if (string.IsNullOrWhiteSpace(address)) return;
        var key = address.Trim();
        if (!emails.TryGetValue(key, out var list))
        {
            list = new List<Person>();
            emails[key] = list;
        }
        // A person whose Email and TithelyDonorEmail are the same once trimmed and compared
        // without case is listed once under that key.
        if (list.All(existing => existing.PersonId != person.PersonId)) list.Add(person);
    }

    private static Dictionary<string, int> IndexDonors(IReadOnlyList<Person> people)
    {
        var donors = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        foreach (var person in people)
        {
            if (person.PersonId <= 0 || string.IsNullOrWhiteSpace(person.TithelyDonorId)) continue;
            var id = person.TithelyDonorId.Trim();
            // A donor id held by two different people is stored as 0 so that it matches no one.
            // For example, persons 5 and 9 sharing "D1" give 5, then 0. A third entry for person 5
            // keeps 0, because 0 differs from 5.
            if (donors.TryGetValue(id, out var previous) && previous != person.PersonId)
                donors[id] = 0;
            else
                donors[id] = person.PersonId;
        }
        return donors;
    }

    /// <summary>
    /// Keeps the raw, untrimmed CSV values, and the amount is 0 when it is missing.
    /// </summary>
    private static TithelyPreviewRow Invalid(TithelyCsvRow source, string statusText) =>
        new() { LineNumber = source.LineNumber, GiftDate = source.GiftDate,
                DonorName = source.DonorName, Email = source.Email,
                Amount = source.Amount ?? 0m, SourceFund = source.FundName,
                TransactionId = source.TransactionId, StatusText = statusText, Invalid = true };

    /// <summary>
    /// The fingerprint is kept only for rows without a transaction id, which mirrors the key that
    /// was used to detect the duplicate.
    /// </summary>
    private static TithelyPreviewRow Duplicate(TithelyCsvRow source, string fingerprint) =>
        new() { LineNumber = source.LineNumber, GiftDate = source.GiftDate,
                DonorName = source.DonorName, Email = source.Email,
                Amount = source.Amount ?? 0m, SourceFund = source.FundName,
                TransactionId = source.TransactionId,
                Fingerprint = source.TransactionId.Length == 0 ? fingerprint : string.Empty,
                StatusText = "Skip duplicate", Duplicate = true };
}

public sealed class TithelyPreview
{
    public string Error { get; init; } = string.Empty;
    public IReadOnlyList<TithelyPreviewRow> Rows { get; init; } = Array.Empty<TithelyPreviewRow>();
    public IReadOnlyList<string> FundSources { get; init; } = Array.Empty<string>();
    /// <summary>
    /// A null error message is replaced with a default, and Rows and FundSources stay empty.
    /// </summary>
    public static TithelyPreview Failed(string error) =>
        new() { Error = error ?? "The file could not be read." };
}

/// <summary>
/// Each factory in TithelyImportSession sets exactly one of Import, Duplicate or Invalid on a row.
/// </summary>
public sealed class TithelyPreviewRow
{
    public int LineNumber { get; init; }
    public DateTime? GiftDate { get; init; }
    public string DonorName { get; init; } = string.Empty;
    public string Email { get; init; } = string.Empty;
    public decimal Amount { get; init; }
    public string SourceFund { get; init; } = string.Empty;
    public int? PersonId { get; init; }
    public bool Import { get; init; }
    public bool Unmatched { get; init; }
    public bool Duplicate { get; init; }
    public bool Invalid { get; init; }
    public string TransactionId { get; init; } = string.Empty;
    public string Fingerprint { get; init; } = string.Empty;
    public string StatusText { get; init; } = string.Empty;
}
