/*
 * Two plain data classes with public setters and no logic. One gathers what is known about a
 * week's announcement deck: attendance counts, nursery email, sermon and deacon details, and the
 * events and slides already seen. The other describes one slide planned for the deck. String
 * properties start empty and list properties start as empty arrays, so a reader meets null only
 * where a caller assigns it or the property is nullable.
 */
using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>What is known about one week's announcement deck.</summary>
public sealed class AnnouncementWeekInput
{
    public DateTime Sunday { get; set; }
    /// <summary>
    /// These three counts are nullable, so an unset count stays distinct from a count of zero.
    /// </summary>
    public int? InPerson { get; set; }
    public int? UniqueViewers { get; set; }
    public int? SundaySchool { get; set; }
    public string? NurseryEmail { get; set; }
    public string MonthImagePath { get; set; } = string.Empty;
    public string SermonTitle { get; set; } = string.Empty;
    public string Scripture { get; set; } = string.Empty;
    public string Speaker { get; set; } = string.Empty;
    public string SermonDate { get; set; } = string.Empty;
    public string DeaconFirst { get; set; } = string.Empty;
    public string DeaconLast { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to true, unlike the other flags in these classes, which start false.
    /// </summary>
    public bool CalendarAvailable { get; set; } = true;
    public bool CountsBelongToThisSunday { get; set; }
    public IReadOnlyList<UpcomingEventSlide> Events { get; set; } = Array.Empty<UpcomingEventSlide>();
    public string NurseryPrefill { get; set; } = string.Empty;
    public IReadOnlyList<AnnouncementSeenSlide> Slides { get; set; } = Array.Empty<AnnouncementSeenSlide>();
}

/// <summary>One announcement slide as planned for the deck.</summary>
public sealed class AnnouncementPlannedSlide
{
    public AnnouncementSlideKind Kind { get; set; }
    public int SourceNumber { get; set; }
    public bool Prompt { get; set; }
    public float TitleFont { get; set; }
    public float DetailFont { get; set; }
    public bool ComposeImage { get; set; }
    /// <summary>
    /// When stays at DateTime.MinValue unless a caller sets it.
    /// </summary>
    public DateTime When { get; set; }
    public bool ImagePromptEdited { get; set; }
    public bool UpdateInPlace { get; set; }
    public bool Hidden { get; set; }
    public string Title { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    public string Field1 { get; set; } = string.Empty;
    public string Field2 { get; set; } = string.Empty;
    public string Field3 { get; set; } = string.Empty;
    public string Field4 { get; set; } = string.Empty;
    public string Prefill { get; set; } = string.Empty;
    public string PromptKey { get; set; } = string.Empty;
    public string ImagePath { get; set; } = string.Empty;
    public string Directions { get; set; } = string.Empty;
    public string ImagePrompt { get; set; } = string.Empty;
    public string EventId { get; set; } = string.Empty;
}
