using System;

namespace PrineZo;

/// <summary>One attendance landmark for a person.</summary>
public sealed class AttendanceVisit
{
	public int PersonId { get; init; }

	public DateTime When { get; init; }

	public string Source { get; init; } = string.Empty;

	public string Place { get; init; } = string.Empty;
}

/// <summary>Administrator choices for the missed-weeks report.</summary>
public sealed class MissedWeeksSettings
{
	/// <summary>At least this many calendar weeks since the last attendance landmark.</summary>
	public int MissedWeeks { get; init; } = 3;

	/// <summary>
	/// The fewest attendance landmarks, within RegularWindow weeks, for a person to count as
	/// regular.
	/// </summary>
	public int RegularAtLeast { get; init; } = 4;

	/// <summary>Regular-group lookback in weeks.</summary>
	public int RegularWindow { get; init; } = 8;

	/// <summary>
	/// Each Include flag turns one attendance source on or off for the report. All start on.
	/// </summary>
	public bool IncludeChildCheckIn { get; init; } = true;

	public bool IncludeAdultKiosk { get; init; } = true;

	public bool IncludeSundaySchool { get; init; } = true;

	public bool IncludeWorship { get; init; } = true;

	public bool IncludeGroups { get; init; } = true;
}

/// <summary>One row in the admin grid.</summary>
public sealed class MissedWeeksRow
{
	public int PersonId { get; init; }

	public DateTime LastAttended { get; init; }

	public int WeeksMissed { get; init; }

	public string Place { get; init; } = string.Empty;

	public string Source { get; init; } = string.Empty;
}

/// <summary>
/// Per-person skip or pause when the person is still in the candidate set.
/// </summary>
public sealed class MissedWeeksHold
{
	public int PersonId { get; init; }

	/// <summary>
	/// Dismissed skips the person. Until, when set, pauses the person up to that date instead.
	/// </summary>
	public bool Dismissed { get; init; }

	public DateTime? Until { get; init; }
}
