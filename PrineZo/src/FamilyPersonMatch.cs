using System;
using System.Collections.Generic;
using System.Text;

namespace PrineZo
{
    /// <summary>
    /// One match by name, tagged with whether that person is already on this family's account. A
    /// match may be somebody else's family's child, and the dialog has to say so rather than imply
    /// it belongs here.
    /// </summary>
    public sealed class FamilyPersonHit
    {
        public bool InHousehold { get; init; }
        public FamilyPersonRow Person { get; init; } = new FamilyPersonRow();
    }

    /// <summary>
    /// What an approved add actually does. <see cref="Insert"/> is the plain default: a new person,
    /// with nothing extra recorded.
    /// </summary>
    public sealed class FamilyAddPlan
    {
        /// <summary>left unset when the plan inserts</summary>
        public FamilyAddDecision Decision { get; init; }

        /// <summary>0 for a plain insert</summary>
        public int ExistingPersonId { get; init; }

        public static FamilyAddPlan Insert()
        {
            return new FamilyAddPlan();
        }

        /// <summary>
        /// An unset Decision is the default enum value, which is read as a plain insert.
        /// </summary>
        public bool WillInsert => Decision == default || Decision == FamilyAddDecision.AddAnyway;
    }

    /// <summary>
    /// The pure duplicate rule behind the approve dialog: same first and last name, whole names
    /// only. No UI or database here, so approval wiring cannot drift from the tests.
    /// <para>
    /// Mike is not Mikel, a married coordinator is not her unmarried teen, a step-child is
    /// genuinely a different person. Nickname-to-given-name search is not made here.
    /// </para>
    /// </summary>
    public static class FamilyPersonMatch
    {
        public static bool AddsPerson(string? kind)
        {
            return kind == "AddAdult" || kind == "AddChild";
        }

        /// <summary>
        /// The kinds that touch a child's record, and so get a different e-mail wording.
        /// </summary>
        public static bool ChangesChildRecord(string? kind)
        {
            return kind == "AddChild" || kind == "Notes" || kind == "AddPickup"
                || kind == "RemovePickup" || kind == "PickupPhoto";
        }

        public static string Key(string? value)
        {
            string trimmed = (value ?? string.Empty).Trim();
            if (trimmed.Length == 0)
            {
                return string.Empty;
            }

            var builder = new StringBuilder(trimmed.Length);
            bool gap = false;
            foreach (char c in trimmed)
            {
                if (char.IsWhiteSpace(c))
                {
                    // Leading whitespace sets no gap, and runs of inner whitespace collapse to one
                    // space: '  Mary   Ann ' gives 'mary ann'.
                    gap = builder.Length > 0;
                    continue;
                }

                if (gap)
                {
                    builder.Append(' ');
                    gap = false;
                }

                builder.Append(char.ToLowerInvariant(c));
            }
            return builder.ToString();
        }

        /// <summary>
        /// <see cref="SameName(string?, string?, string?, FamilyPersonRow?)"/> with no preferred
        /// given name — kept for callers that predate it.
        /// </summary>
        public static bool SameName(string? requestFirst, string? requestLast, FamilyPersonRow? person)
        {
            return SameName(requestFirst, null, requestLast, person);
        }

        /// <summary>
        /// Whole names only. The person matches when its last name is the request's last name and
        /// EITHER its first name OR its preferred name is one of the given names the parent gave.
        /// </summary>
        /// <remarks>
        /// Testing both against both closes the mix-up a preferred name opens: 'Jen Smith' typed
        /// when only 'Jennifer' is the first name is still found when 'Jen' is her preferred name.
        ///
        /// Mike is still not Mikel, and a married coordinator is not her unmarried teen: those are
        /// different given names on both sides, not a different rule.
        /// </remarks>
        public static bool SameName(string? requestFirst, string? requestPreferred, string? requestLast,
            FamilyPersonRow? person)
        {
            string last = Key(requestLast);
            // No request last name means no match at all, even when the given names agree.
            if (last.Length == 0 || person == null || Key(person.Last) != last)
            {
                return false;
            }

            string given = Key(person.First);
            string preferred = Key(person.Preferred);
            return GivenName(requestFirst, given, preferred)
                || GivenName(requestPreferred, given, preferred);
        }

        private static bool GivenName(string? requestGiven, string personFirst, string personPreferred)
        {
            string request = Key(requestGiven);
            if (request.Length == 0)
            {
                return false;
            }

            if (personFirst == request)
            {
                return true;
            }

            // An empty preferred name never matches, so a blank preferred on both sides cannot
            // make a hit.
            return personPreferred.Length > 0 && personPreferred == request;
        }

        /// <summary>
        /// Compare-only: reads the people given and writes nothing. Same-household matches come
        /// before everyone else.
        /// </summary>
        public static List<FamilyPersonHit> Find(string? first, string? last, int householdId,
            IEnumerable<FamilyPersonRow>? people)
        {
            return Find(first, null, last, householdId, people);
        }

        /// <inheritdoc cref="Find(string?, string?, int, IEnumerable{FamilyPersonRow}?)"/>
        public static List<FamilyPersonHit> Find(string? first, string? preferred, string? last,
            int householdId, IEnumerable<FamilyPersonRow>? people)
        {
            var hits = new List<FamilyPersonHit>();
            if (people == null)
            {
                return hits;
            }

            foreach (FamilyPersonRow person in people)
            {
                // Rows with no real id are skipped so a plan never points at person 0.
                if (person == null || person.PersonId <= 0)
                {
                    continue;
                }

                if (!SameName(first, preferred, last, person))
                {
                    continue;
                }

                hits.Add(new FamilyPersonHit
                {
                    Person = person,
                    InHousehold = householdId > 0 && person.FamilyId == householdId,
                });
            }

            hits.Sort(CompareHits);
            return hits;
        }

        /// <summary>
        /// Whether an approval with this outcome inserts a new person.
        /// </summary>
        public static bool WillInsert(string? kind, bool hasMatch, FamilyAddDecision choice)
        {
            if (!AddsPerson(kind))
            {
                return false;
            }

            if (!hasMatch)
            {
                // With no match, anything but Cancel inserts.
                return choice != FamilyAddDecision.Cancel;
            }

            // With a match, only AddAnyway inserts; UseExisting and Cancel do not.
            return choice == FamilyAddDecision.AddAnyway;
        }

        /// <summary>
        /// The approved outcome as a row: insert, reuse the match, or do nothing.
        /// <para>
        /// A dialog UseExisting against several same-name matches would silently take the first, so
        /// passing the person the parent actually picked wins over "the first match" — but only when
        /// it is genuinely one of the rows shown; anything else falls back to the first.
        /// </para>
        /// </summary>
        public static FamilyAddPlan Plan(string? kind, IReadOnlyList<FamilyPersonHit>? hits,
            FamilyAddDecision choice)
        {
            return Plan(kind, hits, choice, 0);
        }

        /// <inheritdoc cref="Plan(string?, IReadOnlyList{FamilyPersonHit}?, FamilyAddDecision)"/>
        public static FamilyAddPlan Plan(string? kind, IReadOnlyList<FamilyPersonHit>? hits,
            FamilyAddDecision choice, int selectedPersonId)
        {
            // A kind that adds no person inserts nobody whatever the plan, so only a cancel is
            // kept there.
            if (!AddsPerson(kind) || hits == null || hits.Count == 0)
            {
                return choice == FamilyAddDecision.Cancel
                    ? new FamilyAddPlan { Decision = FamilyAddDecision.Cancel }
                    : FamilyAddPlan.Insert();
            }

            // An unknown selected id, or none, keeps the first hit, which Find sorted
            // household-first.
            int personId = hits[0].Person.PersonId;
            if (selectedPersonId > 0)
            {
                foreach (FamilyPersonHit hit in hits)
                {
                    if (hit.Person.PersonId == selectedPersonId)
                    {
                        personId = selectedPersonId;
                        break;
                    }
                }
            }

            return choice switch
            {
                FamilyAddDecision.AddAnyway => new FamilyAddPlan { Decision = FamilyAddDecision.AddAnyway, ExistingPersonId = personId },
                FamilyAddDecision.UseExisting => new FamilyAddPlan { Decision = FamilyAddDecision.UseExisting, ExistingPersonId = personId },
                _ => new FamilyAddPlan { Decision = FamilyAddDecision.Cancel, ExistingPersonId = personId },
            };
        }

        public static string DisplayName(FamilyPersonRow? person)
        {
            if (person == null)
            {
                return string.Empty;
            }

            string name = (person.First + " " + person.Last).Trim();
            string preferred = (person.Preferred ?? string.Empty).Trim();
            // The preferred name is shown in brackets only when it differs from the first name,
            // e.g. 'Jennifer Smith (Jen)'.
            if (preferred.Length > 0 && Key(preferred) != Key(person.First))
            {
                return name.Length > 0 ? name + " (" + preferred + ")" : preferred;
            }

            return name.Length > 0 ? name : preferred;
        }

        private static int CompareHits(FamilyPersonHit left, FamilyPersonHit right)
        {
            // The arguments are reversed so true sorts before false; ties go to the lower
            // PersonId, giving a stable order.
            int household = right.InHousehold.CompareTo(left.InHousehold);
            return household != 0 ? household : left.Person.PersonId.CompareTo(right.Person.PersonId);
        }
    }
}
