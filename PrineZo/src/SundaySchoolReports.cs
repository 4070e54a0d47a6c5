/*
 * Declares plain value types that carry Sunday School report rows and picker items: attendance
 * rollups per person, per session and per class, absentee and not-enrolled rows, and person,
 * family, room, teacher and member picks. Apart from Percent, their only logic is in constructors
 * and ToString overrides that build display labels. The person, teacher and member picks pass name
 * formatting to SundaySchoolNames.PersonLabel and PersonIdentity.WithTie.
 */
namespace PrineZo;

/// <summary>Attendance rollup for one kid over a date range.</summary>
public struct SundaySchoolRangePerson
{
    public int PersonId { get; set; }
    public string Name { get; set; }
    public int PresentCount { get; set; }
    public int SessionCount { get; set; }
    /// <summary>
    /// Multiplying by 100.0 makes the division floating point, so 2 present of 3 sessions gives
    /// 66.67, which rounds to 67. Math.Round rounds halves to even by default, so 1 of 8 gives
    /// 12.5, which rounds to 12. A SessionCount of zero or below returns 0 and never divides.
    /// </summary>
    public readonly int Percent => SessionCount <= 0 ? 0 : (int)System.Math.Round(100.0 * PresentCount / SessionCount);
}

/// <summary>One completed session with totals (for the range grid).</summary>
public struct SundaySchoolRangeSession
{
    public System.DateTime SessionDate { get; set; }
    public string ClassName { get; set; }
    public int PresentCount { get; set; }
    public int HeadCount { get; set; }
}

/// <summary>Who keeps missing, with contact fields.</summary>
public struct SundaySchoolAbsentee
{
    public int PersonId { get; set; }
    public string Name { get; set; }
    public string ClassName { get; set; }
    /// <summary>
    /// AbsentCount counts misses out of SundayCount Sundays in the range, e.g. 3 of 4.
    /// </summary>
    public int AbsentCount { get; set; }
    public int SundayCount { get; set; }
    public string Phone { get; set; }
    public string Email { get; set; }
}

/// <summary>Church person not currently in any linked class.</summary>
public struct SundaySchoolNotEnrolled
{
    public int PersonId { get; set; }
    public string Name { get; set; }
    public string FamilyName { get; set; }
    public string AgeText { get; set; }
    public System.DateTime? BirthDate { get; set; }
    public string Phone { get; set; }
    public string Email { get; set; }
    public override readonly string ToString() => Name ?? string.Empty;
}

/// <summary>Person row for add-member / family pickers.</summary>
public struct SundaySchoolPersonPick
{
    public int PersonId { get; set; }
    public int FamilyId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string PreferredName { get; set; }
    public System.DateTime? BirthDate { get; set; }
    public string CellPhone { get; set; }
    public string TieBreaker { get; set; }

    /// <summary>
    /// Blank strings rather than nulls give ToString real text to work with;
    /// default(SundaySchoolPersonPick) skips this constructor and leaves the strings null.
    /// </summary>
    public SundaySchoolPersonPick()
    {
        PersonId = 0;
        FamilyId = 0;
        BirthDate = null;
        FirstName = string.Empty;
        LastName = string.Empty;
        PreferredName = string.Empty;
        CellPhone = string.Empty;
        TieBreaker = string.Empty;
    }

    /// <summary>
    /// The label is built from first, last and preferred name, then handed to WithTie with the tie
    /// text and a flag that is true only when TieBreaker holds non-whitespace text.
    /// </summary>
    public override readonly string ToString() =>
        PersonIdentity.WithTie(
            SundaySchoolNames.PersonLabel(FirstName, LastName, PreferredName),
            TieBreaker, !string.IsNullOrWhiteSpace(TieBreaker));
}

/// <summary>Family row for the family picker.</summary>
public struct SundaySchoolFamilyPick
{
    public int FamilyId { get; set; }
    public string FamilyName { get; set; }

    public SundaySchoolFamilyPick()
    {
        FamilyId = 0;
        FamilyName = string.Empty;
    }

    /// <summary>
    /// Returns "" for a null FamilyName, as in a default(SundaySchoolFamilyPick) that skipped the
    /// constructor.
    /// </summary>
    public override readonly string ToString() => FamilyName ?? string.Empty;
}

/// <summary>Room row for the class-room picker.</summary>
public struct SundaySchoolRoomPick
{
    public int RoomId { get; set; }
    public string FacilityName { get; set; }
    public string RoomName { get; set; }
    public string RoomNumber { get; set; }

    public SundaySchoolRoomPick()
    {
        RoomId = 0;
        FacilityName = string.Empty;
        RoomName = string.Empty;
        RoomNumber = string.Empty;
    }

    public override readonly string ToString()
    {
        // Any RoomId of zero or below, including the constructor's 0, shows as the no-room entry
        // instead of a blank facility and room name.
        if (RoomId <= 0) return "(No linked room)";
        string tail = string.IsNullOrWhiteSpace(RoomNumber) ? string.Empty : " " + RoomNumber.Trim();
        // Each part is trimmed and a blank room number is dropped together with its space, e.g.
        // FacilityName " Main ", RoomName "Nursery", RoomNumber " 101 " gives "Main — Nursery
        // 101", and an empty RoomNumber gives "Main — Nursery".
        return (FacilityName ?? string.Empty).Trim() + " — " + (RoomName ?? string.Empty).Trim() + tail;
    }
}

/// <summary>A teacher row — a (person, role) for the class picker.</summary>
public struct SundaySchoolTeacherPick
{
    public int PersonId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string CellPhone { get; set; }
    public string Role { get; set; }
    public string TieBreaker { get; set; }

    public SundaySchoolTeacherPick()
    {
        PersonId = 0;
        FirstName = string.Empty;
        LastName = string.Empty;
        CellPhone = string.Empty;
        Role = string.Empty;
        TieBreaker = string.Empty;
    }

    /// <summary>
    /// No preferred name is passed for teachers. The role is appended in parentheses, and a blank
    /// Role shows as "(Teacher)", so the same person listed with two roles gives two distinct
    /// labels.
    /// </summary>
    public override readonly string ToString() =>
        PersonIdentity.WithTie(
            SundaySchoolNames.PersonLabel(FirstName, LastName, string.Empty),
            TieBreaker, !string.IsNullOrWhiteSpace(TieBreaker)) + " (" + (string.IsNullOrWhiteSpace(Role) ? "Teacher" : Role.Trim()) + ")";
}

/// <summary>Church person offered as a manually-added class member.</summary>
public struct SundaySchoolMemberPick
{
    public int PersonId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string PreferredName { get; set; }
    public System.DateTime? BirthDate { get; set; }
    public string CellPhone { get; set; }
    public string Email { get; set; }
    public string TieBreaker { get; set; }

    public SundaySchoolMemberPick()
    {
        PersonId = 0;
        BirthDate = null;
        FirstName = string.Empty;
        LastName = string.Empty;
        PreferredName = string.Empty;
        CellPhone = string.Empty;
        Email = string.Empty;
        TieBreaker = string.Empty;
    }

    /// <summary>
    /// Builds the label the same way as SundaySchoolPersonPick, so preferred names and tie text
    /// show the same in both pickers.
    /// </summary>
    public override readonly string ToString() =>
        PersonIdentity.WithTie(
            SundaySchoolNames.PersonLabel(FirstName, LastName, PreferredName),
            TieBreaker, !string.IsNullOrWhiteSpace(TieBreaker));
}

/// <summary>One kid's attendance in one class for a range rollup.</summary>
public struct SundaySchoolAttendancePick
{
    public int PersonId { get; set; }
    /// <summary>
    /// Present and IsVisitor are separate flags, so a visitor row can be either present or absent.
    /// </summary>
    public bool Present { get; set; }
    public bool IsVisitor { get; set; }
}

/// <summary>Per-class present total inside a multi-class session.</summary>
public struct SundaySchoolClassAttendance
{
    public int ClassId { get; set; }
    /// <summary>
    /// PresentCount is the present total for ClassId alone within the shared session, not the whole
    /// session's total.
    /// </summary>
    public int PresentCount { get; set; }
}
