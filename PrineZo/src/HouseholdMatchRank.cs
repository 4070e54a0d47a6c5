namespace PrineZo
{
    // Putting a person into a household is one of the most common edits, and it
    // used to mean loading every household in the church into a list and reading
    // it for the right surname. This ranks the candidates instead, so a church
    // with thirty thousand households is not thirty thousand rows deep.
    public static class HouseholdMatchRank
    {
        // One candidate and how well it matches the person's surname (and any
        // household name already typed into the editor).
        public readonly struct Ranked
        {
            public Ranked(FamilyDatabase.Family family, int score)
            {
                Family = family;
                Score = score;
            }

            public FamilyDatabase.Family Family { get; }
            public int Score { get; }
        }

        // Orders the households against the surname the person landed under,
        // exact match first, then prefix, then substring, then edit distance.
        // Families without a valid id are dropped rather than ranked.
        public static System.Collections.Generic.List<Ranked> Rank(
            System.Collections.Generic.IEnumerable<FamilyDatabase.Family> families,
            string lastName,
            string typed)
        {
            if (families == null)
            {
                return new System.Collections.Generic.List<Ranked>();
            }

            // The score is the sum of both queries, so a name matching the surname and the typed
            // text can reach 200. Ties are ordered by trimmed name, then city, case-insensitively,
            // and then by id so the order is always stable.
            return families
                .Where(f => f.FamilyId > 0)
                .Select(f => new Ranked(f, Score(f.FamilyName, lastName) + Score(f.FamilyName, typed)))
                .OrderByDescending(r => r.Score)
                .ThenBy(r => (r.Family.FamilyName ?? string.Empty).Trim(), StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(r => (r.Family.City ?? string.Empty).Trim(), StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(r => r.Family.FamilyId)
                .ToList();
        }

        // Scores a household name against one query. Higher is a better match,
        // zero is not a match at all. Exact carries far more weight than a
        // substring so that "Smith" reads above "Smithson" and so on below.
        public static int Score(string householdName, string query)
        {
            // Case and surrounding spaces are ignored, so " SMITH" equals "smith".
            string candidate = (householdName ?? string.Empty).Trim().ToLowerInvariant();
            string needle = (query ?? string.Empty).Trim().ToLowerInvariant();
            // An empty side scores 0, so a blank typed field adds nothing to Rank's sum.
            if (candidate.Length == 0 || needle.Length == 0)
            {
                return 0;
            }

            // Scores fall into fixed bands: 100 exact, 80 to 89 prefix, 70, 55, 40 to 45, 30, then
            // 0. The order of these checks is what keeps the bands from overlapping.
            if (candidate == needle)
            {
                return 100;
            }

            // Example: "smithson" against "smith" gives 80 + 50/8 = 86. A prefix score stays below
            // 90 because the query is strictly shorter than the name here.
            if (candidate.StartsWith(needle, StringComparison.Ordinal))
            {
                // A shorter name that begins with the query is a closer hit than
                // a longer one, so weight by how much of the name the query fills.
                return 80 + (needle.Length * 10 / candidate.Length);
            }

            if (needle.StartsWith(candidate, StringComparison.Ordinal))
            {
                // The household name is a leading part of what was typed, which
                // is common when the editor has already split off a surname.
                return 70;
            }

            if (candidate.Contains(needle, StringComparison.Ordinal))
            {
                return 55;
            }

            // Edit distance catches a transposed letter or one dropped in quick
            // entry.
            int distance = Distance(candidate, needle);
            // The tolerance is a quarter of the shorter length, at least 1. Example: "smtih"
            // against "smith" has distance 2 and tolerance 1, so it does not score here; "smiht"
            // against "smith" has distance 2 as well.
            int tolerance = Math.Max(1, Math.Min(candidate.Length, needle.Length) / 4);
            if (distance <= tolerance)
            {
                // A distance of 1 gives 40 and a distance of 0 cannot occur here, so this band is
                // at most 40.
                return 45 - (distance * 5);
            }

            // A short prefix window covers the case where the surname typed is a
            // few characters off and the household name carries a suffix of its
            // own, which containment alone would miss.
            if (needle.Length >= 3 && candidate.Length > needle.Length)
            {
                // Compares only the name's first needle.Length characters. Example: "jonsen"
                // against "jon" has window distance 0, but containment already caught that;
                // "jhnsen" against "jon" has window distance 1 and gets 30.
                int window = Distance(candidate.Substring(0, needle.Length), needle);
                if (window <= 1)
                {
                    return 30;
                }
            }

            return 0;
        }

        // Levenshtein over single rows so memory stays linear in the shorter length.
        private static int Distance(string a, string b)
        {
            // Rows are sized by b, so memory is linear in b's length, not necessarily the shorter
            // string.
            int[] previous = new int[b.Length + 1];
            int[] current = new int[b.Length + 1];
            for (int j = 0; j <= b.Length; j++)
            {
                previous[j] = j;
            }

            for (int i = 1; i <= a.Length; i++)
            {
                current[0] = i;
                for (int j = 1; j <= b.Length; j++)
                {
                    int cost = a[i - 1] == b[j - 1] ? 0 : 1;
                    current[j] = Math.Min(
                        Math.Min(current[j - 1] + 1, previous[j] + 1),
                        previous[j - 1] + cost);
                }

                (previous, current) = (current, previous);
            }

            // After the final swap, previous holds the last row computed.
            return previous[b.Length];
        }
    }
}
