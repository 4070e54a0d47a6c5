using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace PrineZo;

/// <summary>One person's directory-visible fields — names and contact only.</summary>
public sealed class DirectoryVisiblePerson
{
    /// <summary>
    /// Person key; Canonical sorts people by it, so the hash does not depend on the order rows
    /// arrive in.
    /// </summary>
    public int Id { get; set; }

    /// <summary>Display name: the full name, or the preferred name followed by the full name in parentheses.</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Collapsed text, or empty when the household or person has email switched off.
    /// </summary>
    public string Email { get; set; } = string.Empty;

    /// <summary>Digits only — formatting is stripped so a reformat never reads as a change.</summary>
    public string Phone { get; set; } = string.Empty;

    /// <summary>SHA-256 of the portrait bytes when pictures are shown; empty otherwise.</summary>
    public string Thumb { get; set; } = string.Empty;
}

/// <summary>
/// The mirror's copy of one household's printed page: the household line, the lines that
/// go under it, and every person.
/// </summary>
public sealed class DirectoryVisiblePage
{
    /// <summary>
    /// Household key; Diff ignores pages whose id is zero or negative.
    /// </summary>
    public int FamilyId { get; set; }

    /// <summary>False when the whole household is switched off; the page still hashes, so a household that opts in later reads as a change.</summary>
    public bool Listed { get; set; }

    /// <summary>
    /// Collapsed household name, "Household" when upstream had none; a withdrawal notice uses the
    /// name stored in the last snapshot.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>The address as printed: "street, apartment", "city, state zip", country.</summary>
    public List<string> Address { get; set; } = new List<string>();

    /// <summary>
    /// Home phone as digits only, or empty when phone is switched off for the household.
    /// </summary>
    public string Home { get; set; } = string.Empty;
    /// <summary>
    /// Only people who are listable, not hidden, and show at least a name, email or phone.
    /// </summary>
    public List<DirectoryVisiblePerson> People { get; set; } = new List<DirectoryVisiblePerson>();

    /// <summary>SHA-256 of the household picture when pictures are shown; empty otherwise.</summary>
    public string Picture { get; set; } = string.Empty;
}

/// <summary>One family_change row as read on the sync machine.</summary>
public sealed class DirectoryHistoryRow
{
    /// <summary>
    /// Rows whose id is zero or negative are skipped by Diff.
    /// </summary>
    public int FamilyId { get; set; }
    /// <summary>
    /// Any "yyyy-MM-dd..." form; Stamp normalises it before comparison, and an unreadable value
    /// drops the row.
    /// </summary>
    public string ChangedAt { get; set; } = string.Empty;
    /// <summary>
    /// JSON written by Snapshot; read back through ReadSnapshot, so a malformed value counts as an
    /// unlisted snapshot.
    /// </summary>
    public string Snapshot { get; set; } = string.Empty;
}

/// <summary>What has to change: each visible page to rewrite, and the name of each household that is no longer visible.</summary>
public sealed class DirectoryDeltaResult
{
    /// <summary>
    /// Sorted by household name, ignoring case.
    /// </summary>
    public List<DirectoryVisiblePage> Changed { get; } = new List<DirectoryVisiblePage>();

    /// <summary>Names of households that were listed and are no longer visible.</summary>
    public List<string> Notices { get; } = new List<string>();
}

/// <summary>One person of a household as read upstream, with the person's own directory switches.</summary>
public sealed class DirectoryPersonInput
{
    /// <summary>
    /// Matched against the hidden set only when positive.
    /// </summary>
    public int Id { get; set; }
    public byte[]? Portrait { get; set; }
    public string First { get; set; } = string.Empty;
    public string Preferred { get; set; } = string.Empty;
    public string Last { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Cell { get; set; } = string.Empty;
    public bool ShowEmail { get; set; } = true;
    public bool ShowPhone { get; set; } = true;
    public bool ShowPicture { get; set; } = true;
    public bool ShowAddress { get; set; } = true;
}

/// <summary>
/// Pure rules for the directory mirror — no database and no file.
/// </summary>
public static class DirectoryDelta
{
    /// <summary>Byte ceiling for one portrait or household image; larger images hash as empty.</summary>
    public const int PictureBytes = 12000000;

    /// <summary>
    /// One household's directory-visible page, built from the upstream values. <paramref name="hidden"/>
    /// holds the person keys an operator removed: a hidden person is left out of the page.
    /// </summary>
    public static DirectoryVisiblePage FromHousehold(
        int familyId, bool included,
        string? familyName, bool includeName, bool includeAddress, bool includePhone, bool includeEmail, bool includePicture,
        string? address, string? apartment, string? city, string? state, string? zip, string? country,
        string? homePhone,
        IEnumerable<DirectoryPersonInput> people,
        byte[]? picture,
        ISet<int>? hidden = null)
    {
        // An unnamed household still gets a stable name, so its page and any withdrawal notice
        // carry a name.
        string name = Collapse(familyName);
        if (name.Length == 0)
        {
            name = "Household";
        }

        // A switched-off household keeps only its id, flag and name, so its hash changes only when
        // it is switched on or renamed.
        if (!included)
        {
            return new DirectoryVisiblePage { FamilyId = familyId, Listed = false, Name = name };
        }
        var listed = new List<DirectoryPersonInput>();
        foreach (var person in people ?? Array.Empty<DirectoryPersonInput>())
        {
            // Ids of zero or less can never be hidden, because the hidden set only holds
            // operator-removed positive keys.
            if (person.Id > 0 && hidden != null && hidden.Contains(person.Id))
            {
                continue;
            }
            if (Listable(person.First, person.Preferred, person.Last))
            {
                listed.Add(person);
            }
        }

        // One member with ShowAddress off hides the address for the whole household, since the
        // address is shared.
        bool showAddress = includeAddress;
        foreach (var person in listed)
        {
            if (!person.ShowAddress)
            {
                showAddress = false;
            }
        }

        var shown = new List<DirectoryVisiblePerson>();
        foreach (var person in listed)
        {
            string personName = includeName ? DisplayName(person.First, person.Preferred, person.Last) : string.Empty;
            string email = includeEmail && person.ShowEmail ? Collapse(person.Email) : string.Empty;
            string cell = includePhone && person.ShowPhone ? Digits(person.Cell) : string.Empty;
            string thumb = includePicture && person.ShowPicture ? ImageSha(person.Portrait) : string.Empty;
            // A person with nothing shown is dropped even if a picture hash exists, so a portrait
            // alone never puts a person on the page.
            if (personName.Length == 0 && email.Length == 0 && cell.Length == 0)
            {
                continue;
            }
            shown.Add(new DirectoryVisiblePerson
            {
                Id = person.Id,
                Name = personName,
                Email = email,
                Phone = cell,
                Thumb = thumb,
            });
        }

        return new DirectoryVisiblePage
        {
            FamilyId = familyId,
            Listed = true,
            Name = name,
            Address = showAddress ? AddressLines(address, apartment, city, state, zip, country) : new List<string>(),
            Home = includePhone ? Digits(homePhone) : string.Empty,
            People = shown,
            Picture = includePicture ? ImageSha(picture) : string.Empty,
        };
    }

    /// <summary>
    /// The exact text that gets hashed, one "key=value" per line in a FIXED order. Change the order
    /// or the form and every household reads as changed on the next run.
    ///
    /// People are sorted by id regardless of how the upstream query happened to arrive. A
    /// switched-off household hashes its listed flag and name alone.
    /// </summary>
    public static string Canonical(DirectoryVisiblePage page)
    {
        var lines = new List<string>
        {
            "listed=" + (page.Listed ? "1" : "0"),
            "name=" + Collapse(page.Name),
        };
        // Early return keeps switched-off pages to two lines; e.g. "listed=0\nname=Household".
        if (!page.Listed)
        {
            return string.Join("\n", lines);
        }

        foreach (string line in page.Address)
        {
            string collapsed = Collapse(line);
            if (collapsed.Length > 0)
            {
                lines.Add("address=" + collapsed);
            }
        }
        // Written even when empty, so blanking the home phone changes the hash.
        lines.Add("home=" + Digits(page.Home));

        var people = new List<DirectoryVisiblePerson>(page.People);
        // Sorting a copy leaves page.People in its original order for the caller.
        people.Sort((left, right) => left.Id.CompareTo(right.Id));
        foreach (var person in people)
        {
            lines.Add("person=" + person.Id.ToString(CultureInfo.InvariantCulture) + "|"
                + Collapse(person.Name) + "|" + Collapse(person.Email) + "|" + Digits(person.Phone));
        }

        // Always written, even empty, so removing a household picture changes the hash.
        lines.Add("picture=" + Hex(page.Picture));
        var thumbs = new List<DirectoryVisiblePerson>();
        foreach (var person in people)
        {
            if (Hex(person.Thumb).Length > 0)
            {
                thumbs.Add(person);
            }
        }
        // Already in id order from the sort above; sorting again keeps thumbs ordered if the loop
        // source changes.
        thumbs.Sort((left, right) => left.Id.CompareTo(right.Id));
        foreach (var person in thumbs)
        {
            lines.Add("thumb=" + person.Id.ToString(CultureInfo.InvariantCulture) + ":" + Hex(person.Thumb));
        }

        return string.Join("\n", lines);
    }

    /// <summary>
    /// Lowercase hex SHA-256 of the UTF-8 canonical text, 64 characters; Snapshot stores it and
    /// Diff compares it ordinally.
    /// </summary>
    public static string Hash(DirectoryVisiblePage page)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(Canonical(page));
        return Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
    }

    /// <summary>The JSON document stored for a page in family_change: event, listed flag, name and hash.</summary>
    public static string Snapshot(string eventName, DirectoryVisiblePage page)
    {
        // Listed is written as 1 or 0; ReadSnapshot also accepts true/false.
        return JsonSerializer.Serialize(new Dictionary<string, object>
        {
            ["event"] = eventName,
            ["listed"] = page.Listed ? 1 : 0,
            ["name"] = Collapse(page.Name),
            ["hash"] = Hash(page),
        });
    }

    /// <summary>Tolerant of JSON booleans instead of the numeral; unparseable JSON simply carries no information.</summary>
    public static (string Event, bool Listed, string Name, string Hash) ReadSnapshot(string? json)
    {
        try
        {
            // Null or blank input parses as "{}", giving an unlisted snapshot with empty fields
            // rather than an exception.
            using var doc = JsonDocument.Parse(string.IsNullOrWhiteSpace(json) ? "{}" : json!);
            var root = doc.RootElement;
            // A numeric "listed" counts when nonzero; otherwise only a JSON true counts, and a
            // missing flag reads as not listed.
            bool listed = root.TryGetProperty("listed", out var value)
                && value.ValueKind == JsonValueKind.Number ? value.GetInt32() != 0
                : root.TryGetProperty("listed", out value) && value.ValueKind == JsonValueKind.True;
            string name = root.TryGetProperty("name", out value) ? Collapse(value.GetString()) : string.Empty;
            string hash = root.TryGetProperty("hash", out value) ? Hex(value.GetString()) : string.Empty;
            string eventName = root.TryGetProperty("event", out value) ? (value.GetString() ?? string.Empty) : string.Empty;
            return (eventName, listed, name, hash);
        }
        catch (JsonException)
        {
            // Bad JSON counts as not listed, so the household's current page is reported as
            // changed rather than its withdrawal being announced.
            return (string.Empty, false, string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// What differs: every page that is visible now and has no listed snapshot or a different hash
    /// in its latest snapshot up to the cutoff, and the name of every household whose latest snapshot
    /// was listed but which is no longer visible.
    /// </summary>
    public static DirectoryDeltaResult Diff(IEnumerable<DirectoryHistoryRow> rows, IEnumerable<DirectoryVisiblePage> current, string cutoff)
    {
        // The cutoff is normalised like each row; an unreadable cutoff becomes empty, which every
        // stamped row exceeds, so no history counts.
        cutoff = Stamp(cutoff);
        var latest = new Dictionary<int, (string At, bool Listed, string Name, string Hash)>();
        foreach (var row in rows)
        {
            string at = Stamp(row.ChangedAt);
            // Rows after the cutoff are ignored, so a dated run compares against history as it
            // stood at the end of that day.
            if (at.Length == 0 || string.CompareOrdinal(at, cutoff) > 0 || row.FamilyId <= 0)
            {
                continue;
            }
            var snapshot = ReadSnapshot(row.Snapshot);
            // Ties on time go to the later row read (>=), so among equal timestamps the last one
            // in input order wins.
            if (!latest.TryGetValue(row.FamilyId, out var best) || string.CompareOrdinal(at, best.At) >= 0)
            {
                latest[row.FamilyId] = (at, snapshot.Listed, snapshot.Name, snapshot.Hash);
            }
        }

        var now = new Dictionary<int, DirectoryVisiblePage>();
        foreach (var page in current)
        {
            if (page.FamilyId > 0)
            {
                // A duplicate family id keeps the last page given.
                now[page.FamilyId] = page;
            }
        }

        // A sorted union, so each household seen in history or now is visited exactly once.
        var ids = new SortedSet<int>(latest.Keys);
        ids.UnionWith(now.Keys);
        var result = new DirectoryDeltaResult();
        foreach (int id in ids)
        {
            latest.TryGetValue(id, out var last);
            now.TryGetValue(id, out var page);

            bool withdrawn = latest.ContainsKey(id) && last.Listed;
            bool visibleNow = page != null && page.Listed;
            // A withdrawal notice needs a stored name; a listed snapshot with a blank name
            // produces none.
            if (withdrawn && !visibleNow && Collapse(last.Name).Length > 0)
            {
                result.Notices.Add(Collapse(last.Name));
            }
            // New, re-listed, or re-hashed pages all count as changed; an unchanged hash with a
            // listed snapshot is skipped.
            if (visibleNow && page != null && (!latest.ContainsKey(id) || !last.Listed
                || !string.Equals(last.Hash, Hash(page), StringComparison.Ordinal)))
            {
                result.Changed.Add(page);
            }
        }

        result.Changed.Sort((left, right) => string.Compare(left.Name, right.Name, StringComparison.OrdinalIgnoreCase));
        result.Notices.Sort((left, right) => string.Compare(left, right, StringComparison.OrdinalIgnoreCase));
        return result;
    }

    /// <summary>
    /// The latest change time that counts. A full run, or one without a date, uses the install time
    /// (or the epoch when that is unknown); otherwise the end of the given day, but never earlier than
    /// the install time.
    /// </summary>
    public static string Cutoff(bool all, string? isoDate, string? installedAt)
    {
        // The install time is the floor: history at or before it counts as already known.
        string baseline = Stamp(installedAt);
        if (baseline.Length == 0)
        {
            baseline = "1970-01-01 00:00:00";
        }
        if (all || string.IsNullOrWhiteSpace(isoDate))
        {
            return baseline;
        }

        // End of the given day. It is text, so compare only ISO dates; e.g. "2024-03-05" gives
        // "2024-03-05 23:59:59".
        var when = isoDate!.Trim() + " 23:59:59";
        // Ordinal comparison works because both sides are "yyyy-MM-dd HH:mm:ss" text.
        return string.CompareOrdinal(when, baseline) >= 0 ? when : baseline;
    }

    /// <summary>The full name; the preferred name followed by the full name in parentheses when it differs from both the first and the full name; the preferred name alone when there is no full name.</summary>
    public static string DisplayName(string first, string? preferred, string last)
    {
        string legal = Collapse(first);
        string surname = Collapse(last);
        string preferredName = Collapse(preferred);
        string full = Collapse(legal + " " + surname);
        // The preferred name is added only when it differs ignoring case, so "Bob" for first name
        // "bob" is not repeated. E.g. first "Robert", preferred "Bob", last "Lee" gives "Bob
        // (Robert Lee)".
        if (preferredName.Length > 0 && !preferredName.Equals(legal, StringComparison.OrdinalIgnoreCase)
            && !preferredName.Equals(full, StringComparison.OrdinalIgnoreCase))
        {
            return full.Length > 0 ? preferredName + " (" + full + ")" : preferredName;
        }
        return full.Length > 0 ? full : preferredName;
    }

    /// <summary>True when the person has a first or preferred name and a last name.</summary>
    public static bool Listable(string first, string? preferred, string last)
    {
        return (Collapse(first).Length > 0 || Collapse(preferred).Length > 0) && Collapse(last).Length > 0;
    }

    public static string Digits(string? phone)
    {
        if (string.IsNullOrEmpty(phone))
        {
            return string.Empty;
        }
        var digits = new StringBuilder(phone.Length);
        foreach (char value in phone)
        {
            if (value >= '0' && value <= '9')
            {
                digits.Append(value);
            }
        }
        return digits.ToString();
    }

    public static string ImageSha(byte[]? bytes)
    {
        // Fewer than 16 bytes, too large, or unknown headers hash as empty, so an unusable image
        // counts the same as having no picture.
        if (bytes == null || bytes.Length < 16 || bytes.Length > PictureBytes || !IsImage(bytes))
        {
            return string.Empty;
        }
        return Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
    }

    /// <summary>"street, apartment", then "city, state zip", then country — blank lines dropped so a reformat of empty fields never reads as a change.</summary>
    public static List<string> AddressLines(string? address, string? apartment, string? city, string? state, string? zip, string? country)
    {
        string street = Collapse(address);
        string aptValue = Collapse(apartment);
        if (aptValue.Length > 0)
        {
            // With no street the apartment stands alone, e.g. only "4B".
            street = street.Length == 0 ? aptValue : street + ", " + aptValue;
        }

        string cityValue = Collapse(city);
        string stateValue = Collapse(state);
        string zipValue = Collapse(zip);
        string locality = cityValue;
        if (stateValue.Length > 0)
        {
            locality = locality.Length == 0 ? stateValue : locality + ", " + stateValue;
        }
        if (zipValue.Length > 0)
        {
            // The zip follows with a space, not a comma; e.g. "Salem", "OR", "97301" gives "Salem,
            // OR 97301".
            locality = locality.Length == 0 ? zipValue : locality + " " + zipValue;
        }

        string countryLine = Collapse(country);
        var lines = new List<string>();
        foreach (string candidate in new[] { street, locality, countryLine })
        {
            if (candidate.Length > 0)
            {
                lines.Add(candidate);
            }
        }
        return lines;
    }

    /// <summary>JPEG, PNG, GIF, or WebP, judged by the leading bytes alone.</summary>
    private static bool IsImage(byte[] bytes)
    {
        if (bytes.Length >= 3 && bytes[0] == 0xFF && bytes[1] == 0xD8 && bytes[2] == 0xFF)
        {
            return true;
        }
        if (bytes.Length >= 8 && bytes[0] == 0x89 && bytes[1] == 0x50 && bytes[2] == 0x4E && bytes[3] == 0x47)
        {
            return true;
        }
        if (bytes.Length >= 6 && bytes[0] == 0x47 && bytes[1] == 0x49 && bytes[2] == 0x46)
        {
            return true;
        }
        return bytes.Length >= 12
            && bytes[0] == 0x52 && bytes[1] == 0x49 && bytes[2] == 0x46 && bytes[3] == 0x46
            && bytes[8] == 0x57 && bytes[9] == 0x45 && bytes[10] == 0x42 && bytes[11] == 0x50;
    }

    /// <summary>Trims and collapses internal whitespace runs, so a reformatted string never reads as a change.</summary>
    private static string Collapse(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return string.Empty;
        }
        // A null separator array splits on any whitespace, so tabs and newlines collapse too.
        var words = text.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
        return string.Join(" ", words);
    }

    /// <summary>
    /// Keeps only 0-9 and a-f after lowercasing, so stored hashes compare alike whatever their case
    /// or separators.
    /// </summary>
    private static string Hex(string? value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }
        var hexadecimal = new StringBuilder(value.Length);
        foreach (char letter in value.ToLowerInvariant())
        {
            bool isDigit = letter >= '0' && letter <= '9';
            bool isHex = letter >= 'a' && letter <= 'f';
            if (isDigit || isHex)
            {
                hexadecimal.Append(letter);
            }
        }
        return hexadecimal.ToString();
    }

    /// <summary>Normalises a date or timestamp to "yyyy-MM-dd HH:mm:ss" text, so differently written times compare alike; empty when unreadable.</summary>
    private static string Stamp(string? value)
    {
        string text = (value ?? string.Empty).Trim();
        // Position 10 may be a space or 'T', and anything after the seconds, such as a fraction or
        // zone, is dropped without conversion.
        if (text.Length >= 19 && text[4] == '-' && text[7] == '-' && (text[10] == ' ' || text[10] == 'T'))
        {
            return text.Substring(0, 10) + " " + text.Substring(11, 8);
        }
        // A date alone means the start of that day.
        if (text.Length >= 10 && text[4] == '-' && text[7] == '-')
        {
            return text.Substring(0, 10) + " 00:00:00";
        }
        return string.Empty;
    }
}
