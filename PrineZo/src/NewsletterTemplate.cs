namespace PrineZo;

/// <summary>
/// A recognized block kind.
/// </summary>
public static class NewsletterSectionKind
{
    public const string Text = "text";
    public const string Events = "events";
    public const string Prayers = "prayers";
    public const string Spotlight = "spotlight";

    /// <summary>
    /// Comparison is ordinal and case-sensitive, so "Text" is not known and gets stored as plain
    /// text.
    /// </summary>
    public static bool IsKnown(string kind) => kind is Text or Events or Prayers or Spotlight;
}

/// <summary>
/// One editable block of a template, with an optional picture file name.
/// </summary>
public sealed class NewsletterSection
{
    public string Id { get; set; } = string.Empty;
    public string Kind { get; set; } = NewsletterSectionKind.Text;
    public string Heading { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    /// <summary>
    /// Holds only a file name; the store strips any directory part on save and load.
    /// </summary>
    public string ImageFile { get; set; } = string.Empty;
}

public static class NewsletterTemplateKey
{
    public const string Monthly = "monthly";
    public const string Weekly = "weekly";
    public const string Special = "special";

    /// <summary>
    /// The order here is the order callers see the templates in.
    /// </summary>
    public static readonly string[] All = { Monthly, Weekly, Special };
}

public sealed class NewsletterTemplate
{
    public string Key { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public string Subject { get; set; } = string.Empty;
    public List<NewsletterSection> Sections { get; set; } = new();
    public bool IsCustom { get; set; }
    /// <summary>
    /// Zero until saved; each save of the same key adds one.
    /// </summary>
    public int Version { get; set; }
}

/// <summary>
/// Merge fields supplied by the composer. An empty value falls back to generic text.
/// </summary>
public sealed class NewsletterMergeFields
{
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public string ChurchName { get; set; } = string.Empty;
    public string ServiceTimes { get; set; } = string.Empty;
    public string WebsiteUrl { get; set; } = string.Empty;
    public string StaffName { get; set; } = string.Empty;
}

/// <summary>
/// One event line shown in a newsletter.
/// </summary>
public readonly record struct NewsletterEventLine(string Title, string When, string Where);

public sealed class NewsletterRecipient
{
    public int PersonId { get; init; }
    public string Email { get; init; } = string.Empty;
    public string FirstName { get; init; } = string.Empty;
    public string LastName { get; init; } = string.Empty;
}
