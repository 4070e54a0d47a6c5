/*
 * Makes sure a VBS registration draft has a parent person and household, either by reusing a
 * person already found or by creating a new family. Apply looks people up by the parent's email
 * and split name, and VbsRules.Match decides what to do with the hits. When several people could
 * match, the user is asked to pick one; otherwise a family, the parent and the draft's children
 * are created. The results are written back into the draft, and an empty return string means
 * success.
 */
using System;
using System.Windows.Forms;

namespace PrineZo
{
    static class VbsHousehold
    {
        // Returns an error, or an empty string once the parent and household are known.
        public static string Apply( Form owner, VbsRegistrationDraft draft )
        {
            // A draft that already has both ids is left alone, so calling Apply again looks nobody
            // up and creates nobody twice.
            if ( draft.ParentPersonId > 0 && draft.HouseholdId > 0 )
                return string.Empty;

            ( string first, string last ) = VbsRules.SplitName( draft.ParentName );
            var hits = PrineZoDatabase.Instance.FindVbsPeople( draft.ParentEmail, first, last );
            VbsMatch match = VbsRules.Match( draft.ParentName, draft.ParentEmail, hits );

            // Cancelling the choice dialog returns an error and leaves the draft's ids unchanged.
            if ( match.Action == VbsMatch.Choose )
            {
                VbsPersonHit picked = VbsPersonChoice.Pick( owner, match.Choices );
                if ( picked == null )
                    return Strings.Get( "VbsReg_ChoosePerson" );
                draft.ParentPersonId = picked.PersonId;
                draft.HouseholdId = picked.HouseholdId;
                draft.NewFamily = false;
                return string.Empty;
            }
            if ( match.Action == VbsMatch.UseExisting )
            {
                draft.ParentPersonId = match.PersonId;
                draft.HouseholdId = match.HouseholdId;
                draft.NewFamily = false;
                return string.Empty;
            }

            // Creation is refused when the name rules reject the parent's name. Their message is
            // returned, or a general one when they give none.
            if ( !PersonNameRules.AllowSave( first, last, "VBS registration parent" ) )
                return PersonNameRules.Message( first, last ) ?? Strings.Get( "VbsReg_NotCreated" );

            // The family is named after the parent's last name, for example "Lee Family".
            int familyId = FamilyDatabase.Instance.AddFamily(
                new FamilyDatabase.Family { FamilyName = last + " Family" }, out _, false );
            if ( familyId <= 0 )
                return Strings.Get( "VbsReg_NotCreated" );

            int personId = PeopleDatabase.Instance.AddPerson( new PeopleDatabase.Person
            {
                FamilyId = familyId, FirstName = first, LastName = last,
                Email = draft.ParentEmail ?? string.Empty, CellPhone = draft.ParentPhone ?? string.Empty,
                PreferredName = string.Empty, Gender = string.Empty, MaritalStatus = string.Empty,
                Comments = "VBS visitor family"
            }, out _ );
            if ( personId <= 0 )
                return Strings.Get( "VbsReg_NotCreated" );

            draft.HouseholdId = familyId;
            draft.ParentPersonId = personId;
            draft.NewFamily = true;
            // Children are added only on this new-family path. A reused household keeps its people
            // as they are.
            RememberChildren( draft, familyId );
            return string.Empty;
        }

        static void RememberChildren( VbsRegistrationDraft draft, int familyId )
        {
            foreach ( VbsChildDraft child in draft.Children )
            {
                // A child already linked to a person, or with no first name, is skipped.
                if ( child.PersonId > 0 || string.IsNullOrWhiteSpace( child.FirstName ) )
                    continue;
                // A child with no last name takes the parent's last name.
                string last = string.IsNullOrWhiteSpace( child.LastName )
                    ? VbsRules.SplitName( draft.ParentName ).Last
                    : child.LastName.Trim();
                // A child whose name fails the rules is skipped quietly, and the other children
                // are still added.
                if ( !PersonNameRules.AllowSave( child.FirstName, last, "VBS registration child" ) )
                    continue;
                int id = PeopleDatabase.Instance.AddPerson( new PeopleDatabase.Person
                {
                    FamilyId = familyId, FirstName = child.FirstName.Trim(), LastName = last,
                    BirthDate = child.BirthDate, Email = string.Empty, CellPhone = string.Empty,
                    PreferredName = string.Empty, Gender = string.Empty, MaritalStatus = string.Empty,
                    FamilyRole = "Child", Comments = "VBS visitor family"
                }, out _ );
                // The new id and the resolved last name are stored only on success, so a child
                // that could not be added stays unlinked.
                if ( id > 0 )
                {
                    child.PersonId = id;
                    child.LastName = last;
                }
            }
        }
    }
}
