/*
 * Holds one child's VBS registration details while they are entered, with ids for the child
 * record, group and linked person.
 */
using System;

namespace PrineZo
{
    public sealed class VbsChildDraft
    {
        public int ChildId { get; set; }
        public int GroupId { get; set; }
        public int PersonId { get; set; }
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        /// <summary>
        /// Trimming the joined string leaves no stray space when one of the names is missing.
        /// </summary>
        public string FullName => ( FirstName + " " + LastName ).Trim();
        public DateTime? BirthDate { get; set; }
        public string Grade { get; set; } = string.Empty;
        public string Allergies { get; set; } = string.Empty;
        public string MedicalNotes { get; set; } = string.Empty;
        public string ShirtSize { get; set; } = string.Empty;
        public bool PhotoPermission { get; set; }
        /// <summary>
        /// A new child starts with the placement Registered.
        /// </summary>
        public string Placement { get; set; } = "Registered";
    }
}
