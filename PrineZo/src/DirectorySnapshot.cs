/*
 * Builds a read-only view of the directory from families, active people with their directory
 * choices applied, and the set of person ids to hide. Load first makes sure the privacy columns
 * and the people table exist, then reads families, people, choices and canvass data in that order.
 * It returns null only when families cannot be read. The constructor replaces null arguments with
 * empty collections, so consumers never see a null list or set.
 */
namespace PrineZo
{
    public sealed class DirectorySnapshot
    {
        public DirectorySnapshot(System.Collections.Generic.IReadOnlyList<FamilyDatabase.Family> families,
            System.Collections.Generic.IReadOnlyList<PeopleDatabase.Person> people,
            System.Collections.Generic.IReadOnlySet<int> hiddenUnconfirmed = null)
        {
            HiddenUnconfirmed = hiddenUnconfirmed ?? new HashSet<int>();
            Families = families ?? new System.Collections.Generic.List<FamilyDatabase.Family>();
            People = people ?? new System.Collections.Generic.List<PeopleDatabase.Person>();
        }

        public System.Collections.Generic.IReadOnlyList<FamilyDatabase.Family> Families { get; }
        public System.Collections.Generic.IReadOnlyList<PeopleDatabase.Person> People { get; }
        public System.Collections.Generic.IReadOnlySet<int> HiddenUnconfirmed { get; }

        public static DirectorySnapshot Load()
        {
            FamilyDatabase.Instance.EnsureDirectoryPrivacyColumns();
            PeopleDatabase.Instance.CreatePeopleTable();
            var families = FamilyDatabase.Instance.TryGetAllFamilies();
            if (families == null)
            {
                return null;
            }
            var people = PeopleDatabase.Instance.GetAllPeople(false)
                ?? new System.Collections.Generic.List<PeopleDatabase.Person>();
            // Inactive people are dropped before choices are applied, so any choice stored for
            // them is never used.
            people.RemoveAll(person => !PersonStatus.IsActive(person));
            var choices = PeopleDatabase.Instance.ReadAllDirectoryChoices();
            for (int index = 0; index < people.Count; index++)
            {
                if (choices.TryGetValue(people[index].PersonId, out PersonDirectoryChoice choice))
                {
                    people[index] = PersonDirectoryRules.Apply(people[index], choice);
                }
            }
            // Hidden ids are the unconfirmed canvass ids minus every active church member id. For
            // example, unconfirmed {4, 8} with active {8} leaves {4}. A null active list subtracts
            // nothing.
            System.Collections.Generic.HashSet<int> hidden = CanvassDatabase.Instance.ListUnconfirmedPersonIds()
                ?? new System.Collections.Generic.HashSet<int>();
            System.Collections.Generic.IReadOnlySet<int> active =
                PrineZo.Database.ChurchMembers.Instance.ListActivePersonIds();
            if (active != null)
            {
                hidden.ExceptWith(active);
            }
            return new DirectorySnapshot(families, people, new HashSet<int>(hidden));
        }
    }
}
