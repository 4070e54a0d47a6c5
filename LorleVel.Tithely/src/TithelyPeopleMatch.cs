/*
 * Finds the one person a charge belongs to and builds the duplicate keys the planner uses.
 * Matching tries the stored donor id, then email, then name, and stops at the first stage with any
 * hit. If that stage finds two different people, it yields null instead of trying the next stage.
 * Name matching accepts exact first/last pairs in either order, then looser forms that ignore
 * initials, trailing generation suffixes and comma or period punctuation. The fingerprint and the
 * normalized transaction id give stable text keys.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace LorleVel.Tithely
{
    /// <summary>
    /// Read-first people-matching. Order: stored donor id → exact email →
    /// name → unmatched.
    /// </summary>
    public static class TithelyPeopleMatch
    {
        public static int? Match(string donorId, string email, string name, IReadOnlyList<TithelyPersonRef>? people)
        {
            people ??= Array.Empty<TithelyPersonRef>();

            // Stored source donor id first.
            if (TryUnique(people, person => SameId(person.TithelyDonorId, donorId), out int? matched))
                return matched;

            // The email is trimmed here because SameText trims only the stored side.
            string mail = (email ?? string.Empty).Trim();
            if (mail.Length > 0 && TryUnique(people,
                person => SameText(person.Email, mail) || SameText(person.TithelyDonorEmail, mail),
                out matched))
                return matched;

            return MatchExactName(name, people);
        }

        /// <summary>Heuristic duplicate key for charges without a transaction id:
        /// SHA-256 over date, amount, email, name and fund.</summary>
        public static string Fingerprint(DateTime date, decimal amount, string email, string name, string fund)
        {
            // Amount 27 formats as "27.00", and the date's time of day is dropped. Email, name and
            // fund are whitespace-collapsed and upper-cased but keep their punctuation, so
            // differences in spacing or case give the same key.
            string raw = string.Join("|",
                date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture),
                amount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture),
                NormalizeKey(email),
                NormalizeKey(name),
                NormalizeKey(fund));
            byte[] digest = SHA256.HashData(Encoding.UTF8.GetBytes(raw));
            // The key is 64 upper-case hex characters from the 32-byte digest.
            return Convert.ToHexString(digest);
        }

        /// <summary>
        /// Duplicate key from the transaction id: trimmed as is, and anything
        /// longer than 80 characters is hashed so the key is stable and
        /// storage-safe.
        /// </summary>
        public static string NormalizeTransactionId(string transactionId)
        {
            // Null or whitespace gives an empty key, which the planner treats as "no transaction
            // id".
            if (string.IsNullOrWhiteSpace(transactionId)) return string.Empty;
            string trimmed = transactionId.Trim();
            if (trimmed.Length <= 80) return trimmed;
            byte[] digest = SHA256.HashData(Encoding.UTF8.GetBytes(trimmed));
            // A hashed key is "sha256:" plus 64 hex characters, 71 in total, so every result fits
            // within 80 characters or is that fixed length.
            return "sha256:" + Convert.ToHexString(digest);
        }

        // ------------------------------------------------------------------

        private static int? MatchExactName(string name, IReadOnlyList<TithelyPersonRef>? people)
        {
            string normalized = NormalizeName(name);
            if (normalized.Length == 0) return null;
            return Unique(people, person => PersonFits(person, normalized));
        }

        private static bool TryUnique(IReadOnlyList<TithelyPersonRef>? people,
            Func<TithelyPersonRef, bool> test, out int? personId)
        {
            // found holds the single id matched so far. The loop exits once a second, different id
            // fits, so repeated rows for the same person count once rather than as ambiguity.
            int count = 0;
            int found = 0;
            foreach (TithelyPersonRef person in people ?? Array.Empty<TithelyPersonRef>())
            {
                if (person.PersonId <= 0 || !test(person)) continue;
                if (person.PersonId == found) continue;
                count++;
                found = person.PersonId;
                if (count > 1) { personId = null; return true; }
            }
            if (count == 1) { personId = found; return true; }
            personId = null;
            // False means no one fit, which is the only case in which Match tries the next stage.
            return false;
        }

        private static int? Unique(IReadOnlyList<TithelyPersonRef>? people,
            Func<TithelyPersonRef, bool> test)
        {
            int count = 0;
            int found = 0;
            foreach (TithelyPersonRef person in people ?? Array.Empty<TithelyPersonRef>())
            {
                if (person.PersonId <= 0 || !test(person)) continue;
                if (person.PersonId == found) continue;
                count++;
                found = person.PersonId;
                if (count > 1) return null;
            }
            // Uses the same counting rule as TryUnique, but both no match and ambiguity come back
            // as null.
            return count == 1 ? found : (int?)null;
        }

        // Exact first+last or preferred+last (either order); otherwise the
        // first (or last) scanned word must be the given name and the last
        // name must sit at the end (or start), ignoring lone initials.
        private static bool PersonFits(TithelyPersonRef person, string normalized)
        {
            foreach (string form in NameForms(person))
            {
                if (form == normalized) return true;
            }

            // For example, "ADA M LOVELACE JR" gives the tokens ADA and LOVELACE. The end check
            // fails on the full string, then succeeds on WithoutSuffix's "ADA M LOVELACE".
            string[] scanned = SignificantTokens(normalized);
            // NameForms always yields two-word forms, so a scanned name with one significant word
            // never fits anyone.
            if (scanned.Length < 2) return false;
            // FirstWord drops single letters, so a first name that is only an initial becomes
            // empty and can never equal a scanned word.
            string first = FirstWord(person.FirstName);
            string preferred = FirstWord(person.PreferredName);
            string last = NormalizeName(person.LastName);
            if (last.Length == 0) return false;

            bool orderFirstFirst = GivenEquals(scanned[0], first, preferred)
                && (LastAtEnd(normalized, last) || LastAtEnd(WithoutSuffix(normalized), last));   // First Last
            bool orderLastFirst = GivenEquals(scanned[scanned.Length - 1], first, preferred) && LastAtStart(normalized, last); // Last First
            return orderFirstFirst || orderLastFirst;
        }

        private static IEnumerable<string> NameForms(TithelyPersonRef person)
        {
            string first = NormalizeName(person.FirstName);
            string preferred = NormalizeName(person.PreferredName);
            string last = NormalizeName(person.LastName);
            if (first.Length > 0 && last.Length > 0)
            {
                yield return $"{first} {last}";
                yield return $"{last} {first}";
            }
            // Preferred forms are added only when they differ from the first-name forms.
            if (preferred.Length > 0 && last.Length > 0 && preferred != first)
            {
                yield return $"{preferred} {last}";
                yield return $"{last} {preferred}";
            }
        }

        // Scanned tokens minus lone initials and trailing generation suffixes.
        private static string[] SignificantTokens(string normalized)
        {
            string[] all = normalized.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var keep = new List<string>();
            foreach (string token in all)
            {
                // A lone letter counts as an initial and is dropped from the tokens.
                if (token.Length == 1 && char.IsLetter(token[0])) continue; // middle initial
                keep.Add(token);
            }
            // Suffixes are removed only while more than two tokens remain, so "JOHN JR" keeps
            // both. The upper-case check relies on NormalizeName's output.
            while (keep.Count > 2 && IsGenerationSuffix(keep[keep.Count - 1]))
                keep.RemoveAt(keep.Count - 1);
            return keep.ToArray();
        }

        private static string FirstWord(string name)
        {
            string[] tokens = SignificantTokens(NormalizeName(name));
            return tokens.Length == 0 ? string.Empty : tokens[0];
        }

        private static bool GivenEquals(string scannedGiven, string first, string preferred)
        {
            if (scannedGiven.Length == 0) return false;
            if (scannedGiven == first) return true;
            return preferred.Length > 0 && scannedGiven == preferred;
        }

        // Last name contiguous at the end (First [M. ]Last), at the start
        // (Last First), or normalized-exact (so short surnames like "Li"
        // still match "Li" — but never match inside a larger word).
        private static bool LastAtEnd(string normalized, string last)
        {
            // A multi-word surname such as "VAN BUREN" still matches as one contiguous block.
            return normalized == last || normalized.EndsWith(" " + last, StringComparison.Ordinal);
        }

        private static bool LastAtStart(string normalized, string last)
        {
            return normalized == last || normalized.StartsWith(last + " ", StringComparison.Ordinal);
        }

        // Drops trailing generation suffixes from a normalized name, keeping at least two tokens.
        private static string WithoutSuffix(string normalized)
        {
            string[] tokens = normalized.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int end = tokens.Length;
            while (end > 2 && IsGenerationSuffix(tokens[end - 1])) end--;
            // For example, "ADA LOVELACE III" becomes "ADA LOVELACE", while "JOHN SR" is left
            // whole.
            return string.Join(' ', tokens, 0, end);
        }

        private static bool IsGenerationSuffix(string token)
        {
            return token is "JR" or "SR" or "II" or "III" or "IV" or "V";
        }

        // Comparison form: strip "Last, First Middle"-style punctuation,
        // collapse whitespace, upper-case.
        private static string NormalizeName(string? name)
        {
            if (string.IsNullOrWhiteSpace(name)) return string.Empty;
            string[] cleaned = name
                .Replace(",", " ")
                .Replace(".", " ")
                .Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // For example, "Lovelace, Ada M." becomes "LOVELACE ADA M", so the comma form lines up
            // with the last-first name forms.
            return string.Join(' ', cleaned).ToUpperInvariant();
        }

        private static string NormalizeKey(string? value)
        {
            if (string.IsNullOrWhiteSpace(value)) return string.Empty;
            // Unlike NormalizeName, this keeps commas and periods.
            return string.Join(' ', value.Trim().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                .ToUpperInvariant();
        }

        private static bool SameId(string stored, string incoming)
        {
            string a = (stored ?? string.Empty).Trim();
            string b = (incoming ?? string.Empty).Trim();
            // Both ids must be non-empty, so people without a stored donor id never match a charge
            // that has none.
            return a.Length > 0 && b.Length > 0 && a.Equals(b, StringComparison.OrdinalIgnoreCase);
        }

        private static bool SameText(string stored, string incoming)
        {
            // The incoming text is not trimmed here. Match passes an email it has already trimmed.
            return (stored ?? string.Empty).Trim().Equals(incoming, StringComparison.OrdinalIgnoreCase);
        }
    }
}
