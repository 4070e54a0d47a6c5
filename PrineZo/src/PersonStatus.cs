using System.Collections.Generic;
using PrineZo.Security;

namespace PrineZo;

/// <summary>
/// Active Person profiles list Deceased and DeathDate. Deceased is a normal
/// boolean on the Person row: list and report it, but keep deceased people out
/// of automatic birthday and anniversary calendars.
/// </summary>
public static class PersonStatus
{
  public const string DeceasedColumn = "Deceased";
  public const string DeathDateColumn = "DeathDate";
  /// <summary>
  /// These are the column names used for person status; the bidx_ column name is kept with the
  /// others.
  /// </summary>
  public const string DeceasedBlindColumn = "bidx_Deceased";

  /// <summary>True when the entity Person row is not marked deceased.</summary>
  public static bool IsActive(PeopleDatabase.Person person) => !person.Deceased;

  public static bool IsActive(bool deceased) => !deceased;

  /// <summary>
  /// Ids of zero or less, such as an unlinked spouse, and a null set both count as active, so
  /// incomplete rows stay on the calendar.
  /// </summary>
  public static bool IsActive(int personId, IReadOnlySet<int> deceasedIds) =>
    personId <= 0 || deceasedIds == null || !deceasedIds.Contains(personId);

  public static bool ShowAnniversary(
    int husbandPersonId,
    int wifePersonId,
    IReadOnlySet<int> deceasedIds) =>
    IsActive(husbandPersonId, deceasedIds) && IsActive(wifePersonId, deceasedIds);

  /// <summary>Who may change Deceased / DeathDate on a person.</summary>
  public static bool MayEdit(CurrentUser? user = null)
  {
    user ??= UserContext.Current;
    if (user == null)
      return false;
    // A user passes if either the idle sign-out policy or the second sign-in policy treats them as
    // staff; with no user, editing is refused.
    return IdleSignOutPolicy.IsStaffRole(user.RoleName, user.IsAdmin)
      || SecondSignInPolicy.IsStaffLike(user.RoleName, user.IsAdmin);
  }

  /// <summary>
  /// Remove deceased people from automatic birthday and anniversary calendars.
  /// Keeps months that still have another celebration.
  /// </summary>
  public static Dictionary<int, List<PrineZoDatabase.Birthday>> BirthdaysForCalendar(
    Dictionary<int, List<PrineZoDatabase.Birthday>> byDay)
  {
    if (byDay == null || byDay.Count == 0)
      return byDay ?? new Dictionary<int, List<PrineZoDatabase.Birthday>>();

    // Each call reloads the deceased set. If it is empty, the map comes back untouched.
    IReadOnlySet<int> deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();
    if (deceased.Count == 0)
      return byDay;

    List<int> emptyDays = new();
    foreach (KeyValuePair<int, List<PrineZoDatabase.Birthday>> pair in byDay)
    {
      // The lists in the map are changed in place, so callers holding the same lists see the
      // filtered result.
      pair.Value.RemoveAll(row => !IsActive(row.PersonId, deceased));
      if (pair.Value.Count == 0)
        emptyDays.Add(pair.Key);
    }

    // Days are removed after the loop, because removing keys while enumerating the dictionary
    // would throw.
    foreach (int day in emptyDays)
      byDay.Remove(day);
    return byDay;
  }

  public static List<PrineZoDatabase.Birthday> BirthdaysForCalendar(
    List<PrineZoDatabase.Birthday> rows)
  {
    if (rows == null || rows.Count == 0)
      return rows ?? new List<PrineZoDatabase.Birthday>();
    IReadOnlySet<int> deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();
    // This list version does not skip the filter when the deceased set is empty; RemoveAll then
    // removes nothing.
    rows.RemoveAll(row => !IsActive(row.PersonId, deceased));
    return rows;
  }

  /// <summary>
  /// Hide the full anniversary line when either spouse is deceased.
  /// Keeps months that still have another anniversary.
  /// </summary>
  public static Dictionary<int, List<PrineZoDatabase.Anniversary>> AnniversariesForCalendar(
    Dictionary<int, List<PrineZoDatabase.Anniversary>> byDay)
  {
    if (byDay == null || byDay.Count == 0)
      return byDay ?? new Dictionary<int, List<PrineZoDatabase.Anniversary>>();

    IReadOnlySet<int> deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();
    if (deceased.Count == 0)
      return byDay;

    List<int> emptyDays = new();
    foreach (KeyValuePair<int, List<PrineZoDatabase.Anniversary>> pair in byDay)
    {
      // One deceased spouse hides the whole couple's line, not just that person's name.
      pair.Value.RemoveAll(
        row => !ShowAnniversary(row.HusbandPersonId, row.WifePersonId, deceased));
      if (pair.Value.Count == 0)
        emptyDays.Add(pair.Key);
    }

    foreach (int day in emptyDays)
      byDay.Remove(day);
    return byDay;
  }

  public static List<PrineZoDatabase.Anniversary> AnniversariesForCalendar(
    List<PrineZoDatabase.Anniversary> rows)
  {
    if (rows == null || rows.Count == 0)
      return rows ?? new List<PrineZoDatabase.Anniversary>();
    IReadOnlySet<int> deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();
    rows.RemoveAll(
      row => !ShowAnniversary(row.HusbandPersonId, row.WifePersonId, deceased));
    return rows;
  }
}
