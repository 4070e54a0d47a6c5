using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>A VBS or camp event as edited and saved (vbs_events), with its groups.</summary>
    public sealed class VbsEventDraft
    {
        public int EventId { get; set; }
        /// <summary>"vbs" or "camp".</summary>
        public string Kind { get; set; } = "vbs";
        public string Name { get; set; } = string.Empty;
        public DateTime StartDate { get; set; } = DateTime.Today;
        public DateTime EndDate { get; set; } = DateTime.Today;
        public TimeSpan DailyStart { get; set; }
        public TimeSpan DailyEnd { get; set; }
        public string Location { get; set; } = string.Empty;
        public bool FeeEnabled { get; set; }
        public int FeeCents { get; set; }
        public int FamilyMaxCents { get; set; }
        public int CopiedFromId { get; set; }
        public int ChurchEventId { get; set; }
        public List<VbsGroupDraft> Groups { get; set; } = new List<VbsGroupDraft>();
    }

    /// <summary>One age or grade group of an event (vbs_groups).</summary>
    public sealed class VbsGroupDraft
    {
        public int GroupId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string GradeOrAge { get; set; } = string.Empty;
        public int Capacity { get; set; }
    }

    /// <summary>A family's registration: the parent, the emergency contact, the children and who may pick them up.</summary>
    public sealed class VbsRegistrationDraft
    {
        public int RegistrationId { get; set; }
        public int EventId { get; set; }
        public string Status { get; set; } = string.Empty;
        public string Source { get; set; } = string.Empty;
        public int HouseholdId { get; set; }
        public int ParentPersonId { get; set; }
        public string ParentName { get; set; } = string.Empty;
        public string ParentEmail { get; set; } = string.Empty;
        public string ParentPhone { get; set; } = string.Empty;
        public string EmergencyName { get; set; } = string.Empty;
        public string EmergencyPhone { get; set; } = string.Empty;
        public bool NewFamily { get; set; }
        public int FeeCents { get; set; }
        public int PaidCents { get; set; }
        public string PayMethod { get; set; } = string.Empty;
        public string PayToken { get; set; } = string.Empty;
        public string MailIdentity { get; set; } = string.Empty;
        public List<VbsChildDraft> Children { get; set; } = new List<VbsChildDraft>();
        public List<string> Pickups { get; set; } = new List<string>();
    }

    /// <summary>A scheduled block: one group in one room with one teacher, on a day from Start to End.</summary>
    public sealed class VbsBlockDraft
    {
        public int BlockId { get; set; }
        public int EventId { get; set; }
        public int GroupId { get; set; }
        public string GroupName { get; set; } = string.Empty;
        public DateTime BlockDate { get; set; }
        public TimeSpan Start { get; set; }
        public TimeSpan End { get; set; }
        public string RoomName { get; set; } = string.Empty;
        public int FacilityId { get; set; }
        public string TeacherName { get; set; } = string.Empty;
        public int TeacherPersonId { get; set; }
    }

    public sealed class VbsVolunteerDraft
    {
        public int VolunteerId { get; set; }
        public int EventId { get; set; }
        public int PersonId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public string RoleCode { get; set; } = string.Empty;
        /// <summary>The day a website sign-up offered to serve, when it named one.</summary>
        public DateTime? ServeDate { get; set; }
    }

    /// <summary>A volunteer serving on one day; Reminded once the reminder has gone.</summary>
    public sealed class VbsAssignmentDraft
    {
        public int AssignmentId { get; set; }
        public int EventId { get; set; }
        public int VolunteerId { get; set; }
        public string VolunteerName { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public DateTime ServeDate { get; set; }
        public string RoleCode { get; set; } = string.Empty;
        public bool Reminded { get; set; }
    }

    /// <summary>A person found in the church's records for a registration's parent.</summary>
    public sealed class VbsPersonHit
    {
        public int PersonId { get; set; }
        public int HouseholdId { get; set; }
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string FullName => (FirstName + " " + LastName).Trim();
    }

    /// <summary>A room or teacher booked twice on one day: Code is "room" or "teacher".</summary>
    public sealed class VbsConflict
    {
        public string Code { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public DateTime Day { get; set; }
    }
}
