using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// One class on the count screen for a day: whether the signed-in person teaches it, the count
/// already saved (HasSavedCount tells a saved zero apart from none), and the check-in roll that
/// can suggest a count.
/// </summary>
public sealed class ClassCountFormRow
{
    public int ClassId { get; set; }
    public string ClassName { get; set; } = "";
    public bool Teaches { get; set; }
    public bool HasSavedCount { get; set; }
    public int SavedCount { get; set; }
    public int SavedVisitors { get; set; }
    public string SavedNote { get; set; } = "";
    public bool RollSaved { get; set; }
    public int RollPresent { get; set; }
}

/// <summary>
/// The teacher reminder settings: on/off, the weekday (0 = Sunday) and minutes after midnight it
/// goes out, the last day a reminder was claimed, and whether counts show beside the headcount.
/// </summary>
public sealed class ClassCountSettings
{
    public bool RemindTeachers { get; set; }
    public int RemindDay { get; set; }
    public int RemindMinutes { get; set; } = 660;
    public bool ShowBesideHeadcount { get; set; }
    public DateTime? LastRemindedOn { get; set; }
}

/// <summary>One teacher to remind, with the classes still missing a count.</summary>
public sealed class ClassCountReminderTarget
{
    public string Name { get; set; } = "";
    public string Email { get; set; } = "";
    public List<string> Classes { get; } = new();
}
