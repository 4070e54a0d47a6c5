/*
 * DateOnly wraps a DateTime cut to midnight, and all its comparisons, equality and hashing go
 * through that DateTime. TimeOnly wraps a TimeSpan, and ToDateTime adds it to the day.
 */
namespace System;

/// <summary>net48 lacks DateOnly: a calendar day, with the members the code uses.</summary>
public readonly struct DateOnly : IComparable<DateOnly>, IEquatable<DateOnly>
{
    private readonly DateTime _day;

    /// <summary>
    /// Dropping the time makes 14:30 and 09:00 on the same day equal.
    /// </summary>
    private DateOnly(DateTime day) => _day = day.Date;

    public static DateOnly FromDateTime(DateTime dateTime) => new(dateTime);

    /// <summary>
    /// The day's kind is set to Unspecified before the time is added; TimeOnly.MinValue gives
    /// midnight.
    /// </summary>
    public DateTime ToDateTime(TimeOnly time) => DateTime.SpecifyKind(_day, DateTimeKind.Unspecified).Add(time.ToTimeSpan());

    public DateOnly AddDays(int value) => new(_day.AddDays(value));

    public int CompareTo(DateOnly other) => _day.CompareTo(other._day);

    public bool Equals(DateOnly other) => _day == other._day;

    public override bool Equals(object obj) => obj is DateOnly other && Equals(other);

    public override int GetHashCode() => _day.GetHashCode();

    /// <summary>
    /// Formats the day with the current culture's short date pattern.
    /// </summary>
    public override string ToString() => _day.ToString("d");

    public static bool operator ==(DateOnly left, DateOnly right) => left._day == right._day;
    public static bool operator !=(DateOnly left, DateOnly right) => left._day != right._day;
    public static bool operator <(DateOnly left, DateOnly right) => left._day < right._day;
    public static bool operator >(DateOnly left, DateOnly right) => left._day > right._day;
    public static bool operator <=(DateOnly left, DateOnly right) => left._day <= right._day;
    public static bool operator >=(DateOnly left, DateOnly right) => left._day >= right._day;
}

/// <summary>net48 lacks TimeOnly: a time of day, with the members the code uses.</summary>
public readonly struct TimeOnly
{
    private readonly TimeSpan _time;

    private TimeOnly(TimeSpan time) => _time = time;

    /// <summary>
    /// The private constructor leaves MinValue (midnight) as the only value that can be built.
    /// </summary>
    public static TimeOnly MinValue => new(TimeSpan.Zero);

    public TimeSpan ToTimeSpan() => _time;
}
