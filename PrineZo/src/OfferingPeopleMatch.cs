namespace PrineZo;

using Person = PrineZo.PeopleDatabase.Person;

/// <summary>
/// Matching of names on offerings to People records.
/// </summary>
public static class OfferingPeopleMatch
{
    const int MaxCloseCandidates = 40;

    /// <summary>
    /// Links a name to exactly one Person when, and only when, a name-shaped search
    /// produces one unambiguous candidate.
    ///
    /// <paramref name="pickedPersonId"/> is a person already chosen from the Find Person
    /// window. Even then the name must fit the picked person.
    /// </summary>
    public static OfferingPersonLink Resolve(string name, int? pickedPersonId)
    {
        string normalized = Normalize(name);
        if (normalized.Length == 0)
            return new OfferingPersonLink { PersonId = null, MatchCount = 0, StatusText = string.Empty };

        // The pattern is false for null, zero and negative ids, so only a positive pick is looked
        // up.
        if (pickedPersonId is > 0)
        {
            Person picked = PeopleDatabase.Instance.GetPersonById(pickedPersonId.Value, true);
            // A picked person that does not fit the typed name is ignored, and the search below
            // still runs, so the pick cannot force a link.
            if (picked.PersonId > 0 && PersonFits(picked, normalized))
                return new OfferingPersonLink { PersonId = picked.PersonId, MatchCount = 1, StatusText = "Linked to People." };
        }

        // Candidates are gathered by each name word, then re-checked exactly.
        var candidates = new Dictionary<int, Person>();
        foreach (string word in normalized.Split(' ', StringSplitOptions.RemoveEmptyEntries).Distinct())
        {
            // Single-character words are skipped as search terms because they would match too many
            // people; initials still take part in the exact fit check.
            if (word.Length < 2)
                continue;
            foreach (Person person in PeopleDatabase.Instance.SearchPeople(word))
                if (person.PersonId > 0)
                    candidates[person.PersonId] = person;
        }

        // The search only gathers candidates; a person is linked only when PersonFits holds for
        // the whole normalized name.
        List<Person> fits = candidates.Values.Where(person => PersonFits(person, normalized)).ToList();
        // Exactly one fit links; two or more is ambiguous and no person is chosen.
        if (fits.Count == 1)
            return new OfferingPersonLink { PersonId = fits[0].PersonId, MatchCount = 1, StatusText = "Linked to People." };

        return fits.Count > 1
            ? new OfferingPersonLink
            {
                PersonId = null,
                MatchCount = fits.Count,
                StatusText = "More than one person matches. Use Find Person, or save the typed name.",
            }
            : new OfferingPersonLink
            {
                PersonId = null,
                MatchCount = 0,
                StatusText = "No People match. The typed name will be saved.",
            };
    }

    public static string DisplayName(Person person)
    {
        string first = string.IsNullOrWhiteSpace(person.PreferredName) ? person.FirstName : person.PreferredName;
        return (first + " " + person.LastName).Trim();
    }

    /// <summary>
    /// People close to the scanned names: each name's first and last words are searched
    /// as name prefixes, in both orders, and only people whose names fit are kept.
    /// The result is sorted by last name and holds at most 40 people.
    /// </summary>
    public static List<Person> FindClosePeople(IReadOnlyList<string> scannedNames)
    {
        var results = new Dictionary<int, Person>();
        var queried = new HashSet<string>(StringComparer.Ordinal); // exact pairs already searched
        if (scannedNames is null)
            return [];

        foreach (string name in scannedNames)
        {
            string normalized = Normalize(name);
            foreach (string key in NameKeys(normalized))
            {
                string[] tokens = SignificantTokens(key);
                if (tokens.Length < 2)
                    continue;

                string first = tokens[0];
                string last = tokens[tokens.Length - 1];
                // The pair key joins the two words with a newline, which Normalize never leaves
                // inside a word, so "AB"+"C" and "A"+"BC" stay distinct.
                if (queried.Add(first + "\n" + last))
                    AddClose(results, first, last, key);

                // The family name may be printed first, so the words are also tried swapped.
                if (!string.Equals(first, last, StringComparison.Ordinal) && queried.Add(last + "\n" + first))
                    AddClose(results, last, first, key);
            }
        }

        var close = new List<Person>(results.Values);
        close.Sort(ComparePeople);
        // Trimming happens after sorting, so the kept 40 are the first by last name, not the best
        // scoring.
        if (close.Count > MaxCloseCandidates)
            close.RemoveRange(MaxCloseCandidates, close.Count - MaxCloseCandidates);
        return close;
    }

    public static Person ClosestPerson(IReadOnlyList<Person> people, IReadOnlyList<string> scannedNames)
    {
        // default is returned for a null list or when nothing qualifies; callers should check
        // PersonId.
        Person best = default;
        int bestScore = int.MinValue;
        if (people is null)
            return best;

        foreach (Person person in people)
        {
            if (person.PersonId <= 0)
                continue;
            int score = Closeness(person, scannedNames);
            // Strictly greater keeps the earliest person on a tie; if every id is zero or less,
            // default is returned.
            if (score > bestScore)
            {
                bestScore = score;
                best = person;
            }
        }

        return best;
    }

    // The best closeness of a person to any of the scanned names.
    static int Closeness(Person person, IReadOnlyList<string> scannedNames)
    {
        // Starts at zero, so a person fitting no scanned name scores 0, below any fitting score of
        // at least 75.
        int best = 0;
        if (scannedNames is null)
            return best;

        foreach (string name in scannedNames)
        {
            int score = ClosenessToName(person, name);
            if (score > best)
                best = score;
        }

        return best;
    }

    static int ClosenessToName(Person person, string scanned)
    {
        string normalized = Normalize(scanned);
        if (!PersonFits(person, normalized))
            return 0;

        string[] tokens = SignificantTokens(normalized);
        if (tokens.Length < 2)
            return 0;

        string first = FirstWord(person.FirstName);
        string preferred = FirstWord(person.PreferredName);
        string last = Normalize(person.LastName);
        string middle = FirstWord(person.MiddleName);

        string scannedKey = string.Join(' ', tokens);
        // Base 100; with all bonuses the score reaches 225 (100+50+40+35), and the lowest fitting
        // score is 75 (100-25).
        int score = 100;

        // Given name first, family name last scores higher than the reversed order.
        bool conventionalOrder = scannedKey == (first + " " + last).Trim();
        if (!conventionalOrder && preferred.Length > 0)
            conventionalOrder = scannedKey == (preferred + " " + last).Trim();
        if (conventionalOrder)
            score += 50;

        // Matches the display form, in which a preferred name replaces the first name.
        string displayKey = Normalize(DisplayName(person));
        if (displayKey == scannedKey)
            score += 40;

        // A scanned middle initial that agrees with the person's middle name scores
        // highest; one with no middle name on file scores a little less; one that
        // disagrees costs points. Without an initial, a person with no middle name on
        // file gets a small bonus.
        string initial = MiddleInitial(normalized);
        if (initial.Length == 1)
        {
            // An initial compares against only the first letter of the first significant middle
            // word; middle names made only of initials are dropped by FirstWord and count as no
            // middle name.
            if (middle.Length > 0 && middle.StartsWith(initial, StringComparison.Ordinal))
                score += 35;
            else if (middle.Length == 0)
                score += 30;
            else
                score -= 25;
        }
        else if (middle.Length == 0)
        {
            score += 10;
        }

        return score;
    }

    /// <summary>
    /// The first single-letter word between the first and the last word, or empty.
    /// </summary>
    static string MiddleInitial(string normalized)
    {
        if (string.IsNullOrWhiteSpace(normalized))
            return string.Empty;

        string[] tokens = normalized.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // At least three words are needed so that the initial lies strictly between the first and
        // last word.
        if (tokens.Length < 3)
            return string.Empty;

        for (int i = 1; i < tokens.Length - 1; i++)
            if (tokens[i].Length == 1 && char.IsLetter(tokens[i][0]))
                return tokens[i];

        return string.Empty;
    }

    // Whether a normalized name fits the person: one of the person's full name forms,
    // or the given (or preferred) name at one end and the last name at the other.
    static bool PersonFits(Person person, string normalized)
    {
        foreach (string form in NameForms(person))
            if (form == normalized)
                return true;

        string[] scannedTokens = SignificantTokens(normalized);
        if (scannedTokens.Length < 2)
            return false;

        string first = FirstWord(person.FirstName);
        string preferred = FirstWord(person.PreferredName);
        string last = Normalize(person.LastName);
        if (last.Length == 0)
            return false;

        // Given name first and family name last, or the reverse.
        bool lastFirst = GivenEquals(scannedTokens[0], first, preferred)
            && (LastAtEnd(normalized, last) || LastAtEnd(WithoutSuffix(normalized), last));
        bool lastKept = GivenEquals(scannedTokens[scannedTokens.Length - 1], first, preferred) && LastAtStart(normalized, last);
        return lastFirst || lastKept;
    }

    // Searches by first and last name prefix and keeps the people whose names fit.
    static void AddClose(Dictionary<int, Person> results, string firstPrefix, string lastPrefix, string normalized)
    {
        // Prefixes shorter than two characters are not searched, matching the limit in Resolve.
        if (string.IsNullOrEmpty(firstPrefix) || firstPrefix.Length < 2)
            return;
        if (string.IsNullOrEmpty(lastPrefix) || lastPrefix.Length < 2)
            return;
        foreach (Person person in PeopleDatabase.Instance.SearchPeopleByNamePrefix(firstPrefix, lastPrefix, ""))
            if (person.PersonId > 0 && !results.ContainsKey(person.PersonId) && PersonFits(person, normalized))
                results[person.PersonId] = person;
    }

    // Name keys worth searching for one scan: all significant words, then for each
    // later repeat of the last word, the word after the previous repeat joined with it.
    static IEnumerable<string> NameKeys(string normalized)
    {
        string[] tokens = SignificantTokens(normalized);
        if (tokens.Length < 2)
            yield break;

        yield return string.Join(' ', tokens);

        string family = tokens[tokens.Length - 1];
        int surnameStart = 0;
        for (int i = 0; i < tokens.Length; i++)
        {
            // Each later repeat of the family word closes a surname run; the word at surnameStart
            // pairs with the family word. For A B A B the keys are "A B A B", then "A B" at the
            // first repeat.
            if (!string.Equals(tokens[i], family, StringComparison.Ordinal) || i == surnameStart)
                continue;

            yield return tokens[surnameStart] + " " + family;

            surnameStart = i + 1;
        }
    }

    // Words that can anchor a lookup: single letters (initials) are dropped, and
    // trailing generation suffixes are dropped while more than two words remain.
    static string[] SignificantTokens(string normalized)
    {
        if (string.IsNullOrWhiteSpace(normalized))
            return [];

        string[] tokens = normalized.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var significant = new List<string>();
        foreach (string token in tokens)
            if (token.Length != 1 || !char.IsLetter(token[0]))
                significant.Add(token);

        // Suffixes are stripped only while more than two words remain, so "JOHN JR" keeps both
        // words and a name of two words is never cut down to one.
        while (significant.Count > 2 && IsGenerationSuffix(significant[significant.Count - 1]))
            significant.RemoveAt(significant.Count - 1);

        return significant.ToArray();
    }

    // Drops trailing generation suffixes from a normalized name, keeping at least two words.
    static string WithoutSuffix(string normalized)
    {
        string[] tokens = normalized.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int end = tokens.Length;
        while (end > 2 && IsGenerationSuffix(tokens[end - 1]))
            end--;
        return string.Join(' ', tokens, 0, end);
    }

    static bool IsGenerationSuffix(string token)
    {
        return token == "JR" || token == "SR" || token == "II" || token == "III" || token == "IV" || token == "V";
    }

    static string FirstWord(string name)
    {
        string[] words = SignificantTokens(Normalize(name));
        return words.Length == 0 ? string.Empty : words[0];
    }

    static bool GivenEquals(string scannedGiven, string first, string preferred)
    {
        if (string.IsNullOrEmpty(scannedGiven))
            return false;
        if (scannedGiven == first)
            return true;
        return preferred.Length > 0 && scannedGiven == preferred;
    }

    static bool LastAtEnd(string normalized, string last)
    {
        if (string.IsNullOrEmpty(last) || string.IsNullOrEmpty(normalized))
            return false;
        return normalized == last || normalized.EndsWith(" " + last, StringComparison.Ordinal);
    }

    static bool LastAtStart(string normalized, string last)
    {
        if (string.IsNullOrEmpty(last) || string.IsNullOrEmpty(normalized))
            return false;
        return normalized == last || normalized.StartsWith(last + " ", StringComparison.Ordinal);
    }

    static int ComparePeople(Person left, Person right)
    {
        int comparison = string.Compare(Normalize(left.LastName), Normalize(right.LastName), StringComparison.Ordinal);
        // Ties on last name fall back to the display name, ignoring case.
        return comparison != 0 ? comparison : string.Compare(DisplayName(left), DisplayName(right), StringComparison.OrdinalIgnoreCase);
    }

    // The full forms a Person might appear under: given-first and family-first, with
    // the preferred name standing in for the first name when one is on file.
    // Non-empty, upper-case, single-spaced.
    static IEnumerable<string> NameForms(Person person)
    {
        string first = Normalize(person.FirstName);
        string preferred = Normalize(person.PreferredName);
        string last = Normalize(person.LastName);
        // Forms are only produced when both parts are present, so an empty form never matches an
        // empty name.
        if (first.Length > 0 && last.Length > 0)
        {
            yield return first + " " + last;
            yield return last + " " + first;
        }

        // A preferred name equal to the first name would repeat the same forms.
        if (preferred.Length > 0 && last.Length > 0 && preferred != first)
        {
            yield return preferred + " " + last;
            yield return last + " " + preferred;
        }
    }

    public readonly struct OfferingPersonLink
    {
        /// <summary>
        /// The explicit constructor makes default-constructed links carry an empty status text
        /// instead of null.
        /// </summary>
        public OfferingPersonLink()
        {
            PersonId = null;
            MatchCount = 0;
            StatusText = string.Empty;
        }

        public int? PersonId { get; init; }

        public int MatchCount { get; init; }

        public string StatusText { get; init; }
    }

    static string Normalize(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
            return string.Empty;
        // Commas and periods separate words like spaces; runs of whitespace collapse
        // to a single space.
        string spaced = name.Replace(",", " ").Replace(".", " ");
        string[] words = spaced.Split([' ', '\t', '\r', '\n'], StringSplitOptions.RemoveEmptyEntries);
        // Upper-casing with the invariant culture keeps comparisons the same on every machine
        // locale.
        return string.Join(' ', words).ToUpperInvariant();
    }
}
