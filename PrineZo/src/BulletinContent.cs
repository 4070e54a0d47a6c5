/*
 * Plain data holders for one bulletin: page and type settings, a switch and heading for each
 * section, and the lines that fill each section. Every string property starts empty and every list
 * starts as a new empty list, so a fresh object needs no null checks until a caller assigns null.
 */
using System;
using System.Collections.Generic;

namespace PrineZo;

public sealed class BulletinTemplateItem
{
    public string Title { get; set; } = string.Empty;
    public string FixedText { get; set; } = string.Empty;
}

public sealed class BulletinManualLine
{
    public string Section { get; set; } = string.Empty;
    public string Text { get; set; } = string.Empty;
}

public sealed class BulletinContent
{
    public string ChurchName { get; set; } = string.Empty;
    public string PastorLine { get; set; } = string.Empty;
    public string DateLine { get; set; } = string.Empty;
    public string Website { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string CoverPath { get; set; } = string.Empty;
    /// <summary>
    /// Paper and Format start as lowercase names, and BodyPoints starts at 11 points.
    /// </summary>
    public string Paper { get; set; } = "letter";
    public string Format { get; set; } = "single";
    public float BodyPoints { get; set; } = 11f;
    /// <summary>
    /// 300 matches the default imageDpi parameter of BulletinCover.Request.
    /// </summary>
    public int ImageDpi { get; set; } = 300;
    public string FontFamily { get; set; } = "Arial";

    /// <summary>
    /// All five sections start switched on, while their headings start empty.
    /// </summary>
    public bool IncludeOrder { get; set; } = true;
    public bool IncludeScripture { get; set; } = true;
    public bool IncludeSermon { get; set; } = true;
    public bool IncludePrayers { get; set; } = true;
    public bool IncludeAnnouncements { get; set; } = true;
    public string HeadingOrder { get; set; } = string.Empty;
    public string HeadingScripture { get; set; } = string.Empty;
    public string HeadingSermon { get; set; } = string.Empty;
    public string HeadingPrayers { get; set; } = string.Empty;
    public string HeadingAnnouncements { get; set; } = string.Empty;
    public string SermonTitle { get; set; } = string.Empty;
    public string ScriptureText { get; set; } = string.Empty;
    public List<string> OrderLines { get; set; } = new();
    /// <summary>
    /// Each template item pairs a title with text that is kept as given.
    /// </summary>
    public List<BulletinTemplateItem> TemplateItems { get; set; } = new();
    public List<string> PrayerLines { get; set; } = new();
    public List<string> AnnouncementLines { get; set; } = new();
    public List<BulletinManualLine> ManualLines { get; set; } = new();
}

public sealed class BulletinSection
{
    public string Heading { get; init; } = string.Empty;
    /// <summary>
    /// Lines starts as a shared empty array, and being init-only it cannot be repointed after
    /// construction.
    /// </summary>
    public IReadOnlyList<string> Lines { get; init; } = Array.Empty<string>();
}

public sealed class BulletinPrintedLine
{
    /// <summary>
    /// All properties are init-only, so a printed line is fixed once it is built.
    /// </summary>
    public bool Added { get; init; }
    public string SectionId { get; init; } = string.Empty;
    public string Heading { get; init; } = string.Empty;
    public string Text { get; init; } = string.Empty;
}
