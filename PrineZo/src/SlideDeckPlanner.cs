/*
 * Plans one announcement deck for a target Sunday from slide descriptors, calendar events, sermon
 * facts and a prior manifest, and turns the plan back into a manifest. Build orders the
 * descriptors, drops expired ones, fills each kept slide's field values through Fill and ValueOf,
 * and then sorts leftover calendar events into match decisions for the user to review. Prompts for
 * missing input pile up in the plan as fields are filled, and Ready is set last from them.
 * ToManifest reads a built plan, and the manifest it returns can be passed back as Prior to keep
 * slide order across decks.
 */
using System.Globalization;

namespace PrineZo;

public sealed class SlideCalendarEvent
{
    public string Title { get; init; } = string.Empty;
    public DateTime When { get; init; }
    public bool AllDay { get; init; }
    public string Location { get; init; } = string.Empty;
}

public sealed class SlideSermonFacts
{
    public string Title { get; init; } = string.Empty;
    public DateTime? Date { get; init; }
    public string Verses { get; init; } = string.Empty;
    public string Speaker { get; init; } = string.Empty;
}

/// <summary>
/// Group lookup that knows no groups, so group-sourced fields come out empty and no suggestions are
/// offered.
/// </summary>
public sealed class EmptySlideGroups : ISlideGroupLookup
{
    public bool Exists(string name) { return false; }
    public IReadOnlyList<string> Suggestions(string name) { return Array.Empty<string>(); }
    public IReadOnlyList<string> Entries(string group, string item, DateTime on) { return Array.Empty<string>(); }
}

public sealed class SlidePromptField
{
    public string BaseName { get; init; } = string.Empty;
    public string SlideName { get; init; } = string.Empty;
    public string Field { get; init; } = string.Empty;
    public string Label { get; init; } = string.Empty;
    /// <summary>
    /// Starts as the field's default or empty, and Build's readiness check reads it after trimming.
    /// </summary>
    public string Value { get; set; } = string.Empty;
    public bool Required { get; init; }
}

public sealed class SlideMatchDecision
{
    public string EventTitle { get; init; } = string.Empty;
    public string SlideName { get; init; } = string.Empty;
    public string BaseName { get; init; } = string.Empty;
    public double Score { get; init; }
    public bool IsNew { get; init; }
}

public sealed class SlideDeckSlide
{
    public string BaseName { get; init; } = string.Empty;
    public string Title { get; init; } = string.Empty;
    public string Purpose { get; init; } = "announcements";
    /// <summary>
    /// Fill sets this to the non-empty, non-image field values joined with newlines, in field
    /// order.
    /// </summary>
    public string Body { get; set; } = string.Empty;
    public bool Included { get; set; } = true;
    public bool Dropped { get; init; }
    /// <summary>
    /// True only when the slide is expired but was re-added by name for this deck.
    /// </summary>
    public bool ReaddedThisDeckOnly { get; init; }
    /// <summary>
    /// Position among kept slides, so dropped slides take no number.
    /// </summary>
    public int Order { get; set; }
    public List<string> Warnings { get; } = new();
    /// <summary>
    /// Keys are field names for top-level fields and block name, 1-based row index, dot, field name
    /// for block rows.
    /// </summary>
    public Dictionary<string, string> Values { get; } = new();
    public Dictionary<string, string> Overrides { get; } = new();
    public List<SlideImageSlot> Slots { get; } = new();
    public string Background { get; init; } = string.Empty;
}

public sealed class SlideDeckPlan
{
    public DateTime TargetSunday { get; init; }
    public int CalendarWeeks { get; init; } = SlideDeckPlanner.DefaultWeeks;
    public List<SlideDeckSlide> Slides { get; } = new();
    public List<SlideDeckSlide> Dropped { get; } = new();
    public List<SlideMatchDecision> Decisions { get; } = new();
    public List<SlidePromptField> Prompts { get; } = new();
    public bool Ready { get; set; } = true;
}

public sealed class SlideDeckManifest
{
    public string Format { get; set; } = "deck/1";
    public string TargetSunday { get; set; } = string.Empty;
    public string Purpose { get; set; } = "announcements";
    public int CalendarWeeks { get; set; } = SlideDeckPlanner.DefaultWeeks;
    public List<SlideDeckManifestSlide> Slides { get; set; } = new();
}

public sealed class SlideDeckManifestSlide
{
    public string BaseName { get; set; } = string.Empty;
    public string DescriptorFormat { get; set; } = "slide/1";
    public string DescriptorHash { get; set; } = string.Empty;
    public bool Included { get; set; } = true;
    /// <summary>
    /// Order skips rows flagged here when ranking, and Build drops an expired slide flagged here
    /// unless it is re-added again.
    /// </summary>
    public bool ReaddedThisDeckOnly { get; set; }
    public Dictionary<string, string> Values { get; set; } = new();
    public Dictionary<string, string> Overrides { get; set; } = new();
}

public sealed class SlideDeckRequest
{
    public DateTime TargetSunday { get; init; }
    public int CalendarWeeks { get; init; } = SlideDeckPlanner.DefaultWeeks;
    public string Purpose { get; init; } = "announcements";
    public IReadOnlyList<SlideDescriptor> Descriptors { get; init; } = Array.Empty<SlideDescriptor>();
    public SlideDeckManifest? Prior { get; init; }
    public IReadOnlyList<SlideCalendarEvent> Events { get; init; } = Array.Empty<SlideCalendarEvent>();
    public SlideSermonFacts? Sermon { get; init; }
    public int? Headcount { get; init; }
    /// <summary>
    /// Typed answers keyed as base name, colon, field name; one answer covers every block row of
    /// that field.
    /// </summary>
    public IReadOnlyDictionary<string, string> Answers { get; init; } = new Dictionary<string, string>();
    public ISlideGroupLookup Groups { get; init; } = new EmptySlideGroups();
    public string SeniorPastor { get; init; } = string.Empty;
    /// <summary>
    /// Base names compared ordinally; a listed expired slide is kept for this deck only.
    /// </summary>
    public IReadOnlyList<string> Readd { get; init; } = Array.Empty<string>();
    /// <summary>
    /// Maps event title to a slide base name; a non-empty entry claims the event so no decision is
    /// made for it.
    /// </summary>
    public IReadOnlyDictionary<string, string> Confirmed { get; init; } = new Dictionary<string, string>();
    public IReadOnlyList<string> Rejected { get; init; } = Array.Empty<string>();
    public IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> Overrides { get; init; } =
        new Dictionary<string, IReadOnlyDictionary<string, string>>();
}

public static class SlideDeckPlanner
{
    public const int DefaultWeeks = 4;

    /// <summary>
    /// Last day of a window of whole weeks starting at the target; out-of-range counts fall back to
    /// four, so four weeks give target plus 27 days, 28 days in all.
    /// </summary>
    public static DateTime RangeEnd(DateTime target, int weeks)
    {
        int count = weeks is < 1 or > 52 ? DefaultWeeks : weeks;
        return target.Date.AddDays(count * 7 - 1);
    }

    public static SlideDeckPlan Build(SlideDeckRequest request)
    {
        // Same clamp as RangeEnd, so the plan records the week count actually used.
        int weeks = request.CalendarWeeks is < 1 or > 52 ? DefaultWeeks : request.CalendarWeeks;
        DateTime target = request.TargetSunday.Date;
        DateTime end = RangeEnd(target, weeks);
        var plan = new SlideDeckPlan { TargetSunday = target, CalendarWeeks = weeks };
        var ordered = Order(request);
        // Only events whose date is inside the inclusive window can fill calendar fields or become
        // decisions.
        var events = request.Events.Where(item => item.When.Date >= target && item.When.Date <= end).ToList();
        // Event titles claimed by a slide, compared without case, so Fill and the leftover-event
        // pass below share one set.
        var usedEvents = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (SlideDescriptor slide in ordered)
        {
            bool readd = request.Readd.Any(name => string.Equals(name, slide.BaseName, StringComparison.Ordinal));
            // Expiry searches all request events, not only those in the window, so an expiring
            // event before the target still counts.
            DateTime? expiry = Expiry(slide, target, request.Events.ToList());
            bool expired = expiry.HasValue && expiry.Value.Date < target
                && !string.Equals(slide.Expires, "never", StringComparison.Ordinal);
            // Fixed and recurring slides survive expiry here; other expired slides go to Dropped
            // unless named in Readd.
            if (expired && slide.Attributes.Kind != "fixed" && slide.Attributes.Kind != "recurring" && !readd)
            {
                plan.Dropped.Add(new SlideDeckSlide
                {
                    BaseName = slide.BaseName,
                    Title = slide.Name,
                    Purpose = slide.Purpose,
                    Dropped = true,
                    Included = false
                });
                continue;
            }
            // A slide kept last time only by re-adding, including a fixed or recurring one, is
            // dropped once it is still expired and not re-added again.
            if (WasReaddedLastTime(request.Prior, slide.BaseName) && expired && !readd)
            {
                plan.Dropped.Add(new SlideDeckSlide
                {
                    BaseName = slide.BaseName,
                    Title = slide.Name,
                    Purpose = slide.Purpose,
                    Dropped = true,
                    Included = false
                });
                continue;
            }

            var row = new SlideDeckSlide
            {
                BaseName = slide.BaseName,
                Title = slide.Name,
                Purpose = string.IsNullOrEmpty(slide.Purpose) ? request.Purpose : slide.Purpose,
                ReaddedThisDeckOnly = readd && expired,
                Background = BackgroundOf(slide, target),
                Order = plan.Slides.Count
            };
            Fill(slide, row, plan, request, target, events, usedEvents);
            plan.Slides.Add(row);
        }
        // Events no slide claimed become decisions: rejected ones are marked new with no slide,
        // confirmed ones are just claimed, close name matches suggest a slide with its score, and
        // events with no match are marked new; other match kinds add nothing.
        foreach (SlideCalendarEvent item in events)
        {
            if (usedEvents.Contains(item.Title))
            {
                continue;
            }
            if (request.Rejected.Any(title => string.Equals(title, item.Title, StringComparison.OrdinalIgnoreCase)))
            {
                plan.Decisions.Add(new SlideMatchDecision { EventTitle = item.Title, IsNew = true });
                continue;
            }
            if (request.Confirmed.TryGetValue(item.Title, out string? slideBase) && !string.IsNullOrEmpty(slideBase))
            {
                usedEvents.Add(item.Title);
                continue;
            }
            SlideNameHit chooser = SlideNameMatch.Match(item.Title, ordered);
            if (chooser.Kind == SlideMatchKind.Close && chooser.Slide != null)
            {
                plan.Decisions.Add(new SlideMatchDecision
                {
                    EventTitle = item.Title,
                    SlideName = chooser.Slide.Name,
                    BaseName = chooser.Slide.BaseName,
                    Score = chooser.Score
                });
            }
            else if (chooser.Kind == SlideMatchKind.None)
            {
                plan.Decisions.Add(new SlideMatchDecision { EventTitle = item.Title, IsNew = true, Score = chooser.Score });
            }
        }
        // The deck is ready when each required prompt has a value that is not blank after
        // trimming; with no prompts it is ready.
        plan.Ready = plan.Prompts.All(prompt => !prompt.Required || prompt.Value.Trim().Length > 0);
        return plan;
    }

    public static SlideDeckManifest ToManifest(SlideDeckPlan plan, IReadOnlyDictionary<string, string>? hashes = null)
    {
        var manifest = new SlideDeckManifest
        {
            TargetSunday = plan.TargetSunday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            Purpose = plan.Slides.FirstOrDefault()?.Purpose ?? "announcements",
            CalendarWeeks = plan.CalendarWeeks
        };
        foreach (SlideDeckSlide row in plan.Slides)
        {
            manifest.Slides.Add(new SlideDeckManifestSlide
            {
                BaseName = row.BaseName,
                DescriptorHash = hashes != null && hashes.TryGetValue(row.BaseName, out string? hash) ? hash : string.Empty,
                Included = row.Included,
                ReaddedThisDeckOnly = row.ReaddedThisDeckOnly,
                Values = new Dictionary<string, string>(row.Values),
                Overrides = new Dictionary<string, string>(row.Overrides)
            });
        }
        return manifest;
    }

    /// <summary>
    /// Gives the slide sequence used for filling and for matching leftover events.
    /// </summary>
    private static List<SlideDescriptor> Order(SlideDeckRequest request)
    {
        var items = request.Descriptors.Where(slide => slide != null).ToList();
        if (request.Prior == null)
        {
            // With no prior deck, start slides come first, end slides last, others between, each
            // group sorted by name ordinally.
            return items.OrderBy(slide => slide.Attributes.Position == "start" ? 0 : slide.Attributes.Position == "end" ? 2 : 1)
                .ThenBy(slide => slide.Name, StringComparer.Ordinal)
                .ToList();
        }

        var rank = new Dictionary<string, int>(StringComparer.Ordinal);
        int next = 0;
        // Ranks follow the prior manifest's order; rows kept only for that deck get no rank, so
        // they sort as new slides.
        foreach (SlideDeckManifestSlide prior in request.Prior.Slides)
        {
            if (prior.ReaddedThisDeckOnly)
            {
                continue;
            }
            rank[prior.BaseName] = next++;
        }
        // Slides not ranked sort after all ranked ones, with end slides after other new ones;
        // OrderBy is stable, so ties keep descriptor order.
        return items.OrderBy(slide => rank.TryGetValue(slide.BaseName, out int value) ? value : 1000 + (slide.Attributes.Position == "end" ? 1 : 0)).ToList();
    }

    private static bool WasReaddedLastTime(SlideDeckManifest? prior, string baseName)
    {
        if (prior == null)
        {
            return false;
        }
        foreach (SlideDeckManifestSlide row in prior.Slides)
        {
            if (string.Equals(row.BaseName, baseName, StringComparison.Ordinal) && row.ReaddedThisDeckOnly)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Picks the first background that applies: video, then the image for the target's month, then
    /// a file, then a tag, else empty; the prefix says which kind it is.
    /// </summary>
    private static string BackgroundOf(SlideDescriptor slide, DateTime target)
    {
        if (slide.Video != null && slide.Video.File.Length > 0)
        {
            return "video:" + slide.Video.File;
        }
        // Invariant culture gives the English month name, lowercased, such as "march", as the
        // image key.
        string month = target.ToString("MMMM", CultureInfo.InvariantCulture).ToLowerInvariant();
        if (slide.Attributes.MonthImages.TryGetValue(month, out string? monthFile))
        {
            return "month:" + monthFile;
        }
        if (slide.Attributes.BackgroundFile.Length > 0)
        {
            return "file:" + slide.Attributes.BackgroundFile;
        }
        return slide.Attributes.BackgroundTag.Length > 0 ? "tag:" + slide.Attributes.BackgroundTag : string.Empty;
    }

    private static void Fill(SlideDescriptor slide, SlideDeckSlide row, SlideDeckPlan plan, SlideDeckRequest request,
        DateTime target, List<SlideCalendarEvent> events, HashSet<string> usedEvents)
    {
        // Descriptor slots are copied as they are; only slots found on fields are checked for
        // duplicate names.
        foreach (SlideImageSlot slot in slide.ImageSlots)
        {
            row.Slots.Add(slot);
        }
        var lines = new List<string>();
        foreach (SlideField field in slide.Fields)
        {
            RememberSlot(row, field);
            string value = ValueOf(slide, field, null, request, target, events, usedEvents, row, plan);
            row.Values[field.Name] = value;
            Note(field, value, lines, row);
        }
        foreach (SlideBlock block in slide.Blocks)
        {
            // Block rows repeat once per Sunday date; a count from FitScale under 1 only adds a
            // warning, it does not cut rows.
            int count = BlockCount(block, target);
            List<DateTime> dates = BlockDates(target, count, block.Month);
            // Rows are 72 high below a top of 180 on a 1080-high slide; 14 rows with no gap need
            // 1008 against 900 usable, so the warning reports 89 percent.
            double scale = FitScale(count, 72, block.Layout.Gap, 180);
            if (scale < 1)
            {
                row.Warnings.Add(SlideTexts.Shrink(count, (int)Math.Round(scale * 100)));
            }
            for (int iterationIndex = 0; iterationIndex < dates.Count; iterationIndex++)
            {
                DateTime day = dates[iterationIndex];
                foreach (SlideField field in block.Fields)
                {
                    RememberSlot(row, field);
                    string value = ValueOf(slide, field, day, request, target, events, usedEvents, row, plan);
                    // For block "week" and field "names", the second row's key is "week2.names".
                    row.Values[block.Name + (iterationIndex + 1).ToString() + "." + field.Name] = value;
                    Note(field, value, lines, row);
                    WarnCount(field, value, day, row);
                }
            }
        }
        row.Body = string.Join("\n", lines);
    }

    private static void RememberSlot(SlideDeckSlide row, SlideField field)
    {
        // Adds the field's image slot unless a slot with that name is already on the row.
        if (field.ImageSlot != null && row.Slots.All(slot => slot.Name != field.ImageSlot.Name))
        {
            row.Slots.Add(field.ImageSlot);
        }
    }

    private static void Note(SlideField field, string value, List<string> lines, SlideDeckSlide row)
    {
        // Image values feed Values but not the text body.
        if (field.Type != "image" && value.Length > 0)
        {
            lines.Add(value);
        }
        if (field.MaxChars.HasValue && value.Length > field.MaxChars.Value)
        {
            row.Warnings.Add(SlideTexts.TooLong(field.Name, value.Length));
        }
    }

    private static void WarnCount(SlideField field, string value, DateTime day, SlideDeckSlide row)
    {
        if (field.Min == null && field.Max == null)
        {
            return;
        }
        // Counts non-blank lines; with Min 2 and no Max, "A\n\nB" counts 2 and passes because the
        // upper limit then equals the count.
        int count = value.Length == 0 ? 0 : value.Split('\n').Count(part => part.Trim().Length > 0);
        int low = field.Min ?? 0;
        int high = field.Max ?? count;
        if (count < low || count > high)
        {
            row.Warnings.Add(SlideTexts.GroupCount(field.Group, day.ToString("MMM d", CultureInfo.CurrentCulture), count, low, high));
        }
    }

    /// <summary>
    /// A typed answer wins first, then a remembered edit for calendar fields, then the value from
    /// the field's source.
    /// </summary>
    private static string ValueOf(SlideDescriptor slide, SlideField field, DateTime? blockDate,
        SlideDeckRequest request, DateTime target, List<SlideCalendarEvent> events,
        HashSet<string> usedEvents, SlideDeckSlide row, SlideDeckPlan plan)
    {
        string key = slide.BaseName + ":" + field.Name;
        // Blank answers are ignored so the field falls back to its source.
        if (request.Answers.TryGetValue(key, out string? typed) && typed.Trim().Length > 0)
        {
            return typed.Trim();
        }
        if (field.Source == "calendar" && request.Overrides.TryGetValue(slide.BaseName, out IReadOnlyDictionary<string, string>? remembered)
            && remembered.TryGetValue(field.Name, out string? edited))
        {
            // The edit is recorded on the row so ToManifest carries it into the next manifest.
            row.Overrides[field.Name] = edited;
            return edited;
        }
        switch (field.Source)
        {
            case "manual":
                // Manual fields always get a prompt, prefilled with the default, even when the
                // default is usable.
                Ask(plan, slide, field, field.Default, field.Prompt, field.Required);
                return field.Default;
            case "headcount":
                if (request.Headcount.HasValue)
                {
                    return request.Headcount.Value.ToString(CultureInfo.InvariantCulture);
                }
                // Missing attendance raises a required prompt, so the deck is not ready until it
                // is given.
                Ask(plan, slide, field, string.Empty, "Previous Sunday attendance", true);
                return string.Empty;
            case "sermon":
                return SermonValue(field, request, target, row);
            case "date-rule":
                // Block fields pass their row's Sunday so the block-sunday rule can use it.
                return FormatDate(RuleDate(field.Rule, target, blockDate), field.Format);
            case "group":
                // Block rows look up entries for their own Sunday, top-level fields for the
                // target.
                return GroupValue(field, blockDate ?? target, request, slide);
            case "calendar":
                return CalendarValue(field, slide, events, usedEvents);
            default:
                return field.Default;
        }
    }

    /// <summary>
    /// Adds at most one prompt per slide and field, so block rows repeating a field do not add
    /// duplicates.
    /// </summary>
    private static void Ask(SlideDeckPlan plan, SlideDescriptor slide, SlideField field, string current, string label, bool required)
    {
        if (plan.Prompts.Any(prompt => prompt.BaseName == slide.BaseName && prompt.Field == field.Name))
        {
            return;
        }
        plan.Prompts.Add(new SlidePromptField
        {
            BaseName = slide.BaseName,
            SlideName = slide.Name,
            Field = field.Name,
            Label = string.IsNullOrWhiteSpace(label) ? field.Name : label,
            Required = required,
            Value = current
        });
    }

    private static string SermonValue(SlideField field, SlideDeckRequest request, DateTime target, SlideDeckSlide row)
    {
        // Missing sermon facts act as an empty record, so fields come out empty and the speaker
        // falls back to the senior pastor.
        SlideSermonFacts facts = request.Sermon ?? new SlideSermonFacts();
        // A sermon dated for another day adds one warning per slide, however many sermon fields
        // the slide has.
        if (facts.Date != null && facts.Date.Value.Date != target)
        {
            string note = SlideTexts.SermonDate(facts.Date.Value.ToString("MMM d", CultureInfo.CurrentCulture),
                target.ToString("MMM d", CultureInfo.CurrentCulture));
            if (!row.Warnings.Contains(note))
            {
                row.Warnings.Add(note);
            }
        }
        return field.Item switch
        {
            "date" => facts.Date == null ? string.Empty : FormatDate(facts.Date.Value, field.Format),
            "verses" => facts.Verses,
            "speaker" => facts.Speaker.Trim().Length > 0 ? facts.Speaker.Trim() : request.SeniorPastor,
            _ => facts.Title
        };
    }

    private static string GroupValue(SlideField field, DateTime on, SlideDeckRequest request, SlideDescriptor slide)
    {
        IReadOnlyList<string> entries = request.Groups.Entries(field.Group, field.Item, on);
        // Sorting is case-insensitive and only applies when the slide asks for it; entries are
        // joined one per line.
        IEnumerable<string> names = slide.Sort ? entries.OrderBy(name => name, StringComparer.OrdinalIgnoreCase) : entries;
        return string.Join("\n", names);
    }

    private static string CalendarValue(SlideField field, SlideDescriptor slide, List<SlideCalendarEvent> events, HashSet<string> usedEvents)
    {
        // Takes the first in-window event whose title matches the slide exactly or equals the
        // field's event name without case.
        SlideCalendarEvent? item = events.FirstOrDefault(item => SlideNameMatch.IsExact(item.Title, slide)
            || string.Equals(item.Title, field.Event, StringComparison.OrdinalIgnoreCase));
        if (item == null)
        {
            return string.Empty;
        }
        // Claiming the title here keeps the event out of the leftover decisions in Build.
        usedEvents.Add(item.Title);
        return field.Part switch
        {
            "time" => item.AllDay ? string.Empty : item.When.ToString(field.Format.Length > 0 ? field.Format : "h:mm tt", CultureInfo.CurrentCulture),
            "title" => item.Title,
            "location" => item.Location,
            _ => FormatDate(item.When, field.Format)
        };
    }

    /// <summary>
    /// Finds the date of the field named by Expires; "never", an empty name, an unknown field or
    /// another source give no expiry, so the slide is not expired.
    /// </summary>
    private static DateTime? Expiry(SlideDescriptor slide, DateTime target, List<SlideCalendarEvent> events)
    {
        if (string.Equals(slide.Expires, "never", StringComparison.Ordinal) || slide.Expires.Length == 0)
        {
            return null;
        }
        SlideField? field = slide.AllFields().FirstOrDefault(item => item.Name == slide.Expires);
        if (field == null)
        {
            return null;
        }
        if (field.Source == "date-rule")
        {
            // No block date is passed, so a block-sunday rule yields the target itself.
            return RuleDate(field.Rule, target, null);
        }
        if (field.Source == "calendar")
        {
            // Matches only on the field's event name, with no slide-name match as CalendarValue
            // uses.
            SlideCalendarEvent? item = events.FirstOrDefault(item => string.Equals(item.Title, field.Event, StringComparison.OrdinalIgnoreCase));
            return item?.When;
        }
        return null;
    }

    /// <summary>
    /// A positive integer count is used as given; "sundays-in-month" counts Sundays in the target's
    /// month or the next; anything else gives four.
    /// </summary>
    private static int BlockCount(SlideBlock block, DateTime target)
    {
        if (int.TryParse(block.Count, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number) && number > 0)
        {
            return number;
        }
        if (block.Count == "sundays-in-month")
        {
            DateTime month = block.Month == "next" ? target.AddMonths(1) : target;
            return Sundays(new DateTime(month.Year, month.Month, 1)).Count;
        }
        return DefaultWeeks;
    }

    /// <summary>
    /// Starts at the first Sunday of the chosen month and adds weekly Sundays past the month's end
    /// when more rows are asked for, so a five-row block in a month with four Sundays ends on the
    /// following month's first Sunday.
    /// </summary>
    private static List<DateTime> BlockDates(DateTime target, int count, string month)
    {
        DateTime root = month == "next" ? target.AddMonths(1) : target;
        List<DateTime> sundays = Sundays(new DateTime(root.Year, root.Month, 1));
        while (sundays.Count < count)
        {
            sundays.Add(sundays[sundays.Count - 1].AddDays(7));
        }
        return sundays.Take(count).ToList();
    }

    /// <summary>
    /// Lists every Sunday in the given month, four or five, from the first Sunday on or after the
    /// first day.
    /// </summary>
    private static List<DateTime> Sundays(DateTime firstOfMonth)
    {
        var list = new List<DateTime>();
        DateTime day = firstOfMonth;
        while (day.DayOfWeek != DayOfWeek.Sunday)
        {
            day = day.AddDays(1);
        }
        while (day.Month == firstOfMonth.Month)
        {
            list.Add(day);
            day = day.AddDays(7);
        }
        return list;
    }

    /// <summary>
    /// Returns 1 when the rows fit in the height left below top, otherwise the shrink ratio, never
    /// below 0.7; zero or negative counts fit.
    /// </summary>
    public static double FitScale(int count, int rowHeight, int gap, int top)
    {
        if (count <= 0)
        {
            return 1;
        }
        // At least 1, so a top at or past the slide height cannot cause division by zero.
        int usable = Math.Max(1, 1080 - Math.Max(0, top));
        int height = count * Math.Max(1, rowHeight) + Math.Max(0, count - 1) * Math.Max(0, gap);
        return height <= usable ? 1 : Math.Max(0.7, (double)usable / height);
    }

    /// <summary>
    /// Named rules give block Sunday, previous Sunday, first of next or current month, or the
    /// month's first Sunday; unknown rules give the target.
    /// </summary>
    private static DateTime RuleDate(string rule, DateTime target, DateTime? blockDate)
    {
        if (rule == "block-sunday" && blockDate != null)
        {
            return blockDate.Value;
        }
        if (rule == "previous-sunday")
        {
            return target.AddDays(-7);
        }
        if (rule == "next-month")
        {
            DateTime first = new(target.Year, target.Month, 1);
            return first.AddMonths(1);
        }
        if (rule == "current-month")
        {
            return new DateTime(target.Year, target.Month, 1);
        }
        if (rule == "first-sunday-of-month")
        {
            return Sundays(new DateTime(target.Year, target.Month, 1))[0];
        }
        // Handles rules like "Wednesday before target": the day name parses without case and the
        // search starts the day before, so a Sunday rule on a Sunday target returns the Sunday a
        // week earlier.
        if (rule.EndsWith(" before target", StringComparison.Ordinal)
            && Enum.TryParse(rule.Split(' ')[0], true, out DayOfWeek day))
        {
            DateTime probe = target.AddDays(-1);
            while (probe.DayOfWeek != day)
            {
                probe = probe.AddDays(-1);
            }
            return probe;
        }
        return target;
    }

    private static string FormatDate(DateTime when, string format)
    {
        // An empty format gives a full date such as "March 3, 2024" in an English culture.
        string pattern = format.Length == 0 ? "MMMM d, yyyy" : format;
        try
        {
            return when.ToString(pattern, CultureInfo.CurrentCulture);
        }
        catch (FormatException)
        {
            return when.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture);
        }
    }
}
