/*
 * Turns the slides found in an existing announcement deck, plus this week's inputs (sermon
 * details, deacon, attendance counts, calendar events, nursery email), into an ordered list of
 * planned slides. Each planned slide points back at the source slide number it reuses, or at 0 for
 * a new one. Build sorts the seen slides by number and relabels some of their kinds. It then fills
 * fixed slots in order, claiming source slides through a shared set of used numbers so that no
 * slide is planned twice. RemovedSourceNumbers and BlankDuplicates rerun Build and compare its
 * source numbers with the deck to report slides, highest number first; GeneratedDuplicates works
 * directly against the calendar events.
 */
namespace PrineZo;

public static class AnnouncementWeekPlan
{
    /// <summary>
    /// Builds the plan in a fixed order: Welcome, an optional Fixed slide, Sermon, Deacon,
    /// Attendance, the calendar section, Nursery, BedInstall slides, then leftover weekly-style
    /// slides. Welcome, Sermon, Deacon, Attendance and Nursery are always present, with
    /// SourceNumber 0 when no slide of that kind exists. The order of the Take calls matters,
    /// because each one claims the first unused slide of its kind and later steps only see what is
    /// still unused.
    /// </summary>
    public static IReadOnlyList<AnnouncementPlannedSlide> Build(AnnouncementWeekInput input)
    {
        // A null input is planned as an empty week, so the fixed slots still come back with their
        // prompts.
        input ??= new AnnouncementWeekInput();
        // seen holds the caller's slide objects, but every relabel below replaces a list entry
        // with a new copy, so the input slides keep their own kinds.
        List<AnnouncementSeenSlide> seen = new();
        foreach (AnnouncementSeenSlide slide in input.Slides)
        {
            if (slide != null)
                seen.Add(slide);
        }
        // Sorting by number makes "first" in Take and MarkSecondSlide mean first in deck order,
        // and makes TakeBest break score ties toward the lower number.
        seen.Sort(delegate(AnnouncementSeenSlide left, AnnouncementSeenSlide right)
        { return left.Number.CompareTo(right.Number); });
        // Relabeling has to finish before any slot is filled, since Take and TakeBest select
        // purely by kind.
        MarkSecondSlide(seen);
        ReconcileMarkedSlides(seen, input);
        KeepSlidesNamedOnlyByABodyLine(seen);

        // used holds the source numbers already claimed; Take, TakeBest and the calendar helpers
        // add to it, and the final loops skip anything in it.
        HashSet<int> used = new();
        List<AnnouncementPlannedSlide> result = new()
        {
            Welcome(input, Take(seen, used, AnnouncementSlideKind.Welcome))
        };
        // Only the first Fixed slide gets this slot; any others are picked up by the weekly loop
        // at the end.
        AnnouncementSeenSlide fixedSlide = Take(seen, used, AnnouncementSlideKind.Fixed);
        if (fixedSlide != null)
            result.Add(Fixed(fixedSlide));
        result.Add(Sermon(input, Take(seen, used, AnnouncementSlideKind.Sermon)));
        result.Add(Deacon(input, TakeBest(seen, used, AnnouncementSlideKind.Deacon)));
        result.Add(Attendance(input, TakeBest(seen, used, AnnouncementSlideKind.Attendance)));
        result.AddRange(Center(input, seen, used));
        result.Add(Nursery(input, Take(seen, used, AnnouncementSlideKind.Nursery)));
        // BedInstall slides are kept in number order ahead of other leftovers; used.Add also stops
        // the weekly loop below from adding them a second time.
        foreach (AnnouncementSeenSlide slide in seen)
        {
            if (slide.Kind == AnnouncementSlideKind.BedInstall && used.Add(slide.Number))
                result.Add(Keep(slide, AnnouncementSlideKind.BedInstall));
        }

        // Whatever is still unused and is Unknown, Fixed, BedInstall or Weekly is kept. Unknown
        // slides are planned as Weekly but flagged with the unrecognized prompt; unused slides of
        // other kinds, such as a second Deacon slide, do not appear in the plan.
        foreach (AnnouncementSeenSlide slide in seen)
        {
            if (!used.Contains(slide.Number) && KeepWeekly(slide))
            {
                used.Add(slide.Number);
                AnnouncementPlannedSlide kept = Keep(slide, slide.Kind == AnnouncementSlideKind.Unknown ? AnnouncementSlideKind.Weekly : slide.Kind);
                if (slide.Kind == AnnouncementSlideKind.Unknown)
                {
                    kept.Prompt = true;
                    kept.PromptKey = "EditAnnouncements_UnrecognizedPrompt";
                }
                result.Add(kept);
            }
        }
        return result;
    }

    /// <summary>
    /// Lists deck slides that no planned slide reuses and that should be deleted. Every unreused
    /// DeaconsMeeting, PrayerEncounter or Event slide is listed. An unreused Deacon or Attendance
    /// slide is listed only when a reused slide of the same kind has a higher DesignScore.
    /// </summary>
    public static IReadOnlyList<int> RemovedSourceNumbers(AnnouncementWeekInput input)
    {
        input ??= new AnnouncementWeekInput();
        // Only the second-slide relabel is applied to this copy; ReconcileMarkedSlides and the
        // body-line check are not, so the switch below sees the kinds as they stand after that
        // single step.
        List<AnnouncementSeenSlide> seen = new();
        foreach (AnnouncementSeenSlide slide in input.Slides)
        {
            if (slide != null)
                seen.Add(new AnnouncementSeenSlide { Number = slide.Number, Kind = slide.Kind, Title = slide.Title, Text = slide.Text, Marker = slide.Marker, EventId = slide.EventId });
        }
        seen.Sort(delegate(AnnouncementSeenSlide left, AnnouncementSeenSlide right)
        { return left.Number.CompareTo(right.Number); });
        MarkSecondSlide(seen);

        IReadOnlyList<AnnouncementPlannedSlide> plan = Build(input);
        HashSet<int> kept = new();
        foreach (AnnouncementPlannedSlide slide in plan)
        {
            // SourceNumber 0 marks a newly planned slide and is not counted as keeping any deck
            // slide.
            if (slide.SourceNumber > 0)
                kept.Add(slide.SourceNumber);
        }
        List<int> removed = new();
        foreach (AnnouncementSeenSlide slide in seen)
        {
            if (kept.Contains(slide.Number))
                continue;
            switch (slide.Kind)
            {
                case AnnouncementSlideKind.DeaconsMeeting:
                case AnnouncementSlideKind.PrayerEncounter:
                case AnnouncementSlideKind.Event:
                    removed.Add(slide.Number);
                    break;
                case AnnouncementSlideKind.Deacon:
                case AnnouncementSlideKind.Attendance:
                {
                    // Example: slides 5 and 9 are both Attendance and the plan reuses 9. Slide 5
                    // is listed only if its DesignScore is below slide 9's, so a tie keeps both.
                    AnnouncementSeenSlide sibling = KeptSibling(seen, plan, slide);
                    if (sibling != null && AnnouncementSlideIdentity.DesignScore(slide) < AnnouncementSlideIdentity.DesignScore(sibling))
                        removed.Add(slide.Number);
                    break;
                }
            }
        }
        // Descending order lets a caller delete slides one at a time without shifting the numbers
        // of those still to be deleted.
        removed.Sort();
        removed.Reverse();
        return removed;
    }

    /// <summary>
    /// Uses the same comparison as RemovedSourceNumbers, but applies only the
    /// lower-scoring-duplicate rule, which here also covers DeaconsMeeting and PrayerEncounter.
    /// Unreused Event slides are never listed, and results come highest number first.
    /// </summary>
    public static IReadOnlyList<int> BlankDuplicates(AnnouncementWeekInput input)
    {
        input ??= new AnnouncementWeekInput();
        List<AnnouncementSeenSlide> seen = new();
        foreach (AnnouncementSeenSlide slide in input.Slides)
        {
            if (slide != null)
                seen.Add(new AnnouncementSeenSlide { Number = slide.Number, Kind = slide.Kind, Title = slide.Title, Text = slide.Text, Marker = slide.Marker, EventId = slide.EventId });
        }
        seen.Sort(delegate(AnnouncementSeenSlide left, AnnouncementSeenSlide right)
        { return left.Number.CompareTo(right.Number); });
        MarkSecondSlide(seen);

        IReadOnlyList<AnnouncementPlannedSlide> plan = Build(input);
        HashSet<int> kept = new();
        foreach (AnnouncementPlannedSlide slide in plan)
        {
            if (slide.SourceNumber > 0)
                kept.Add(slide.SourceNumber);
        }
        List<int> removed = new();
        foreach (AnnouncementSeenSlide slide in seen)
        {
            if (kept.Contains(slide.Number))
                continue;
            switch (slide.Kind)
            {
                case AnnouncementSlideKind.Deacon:
                case AnnouncementSlideKind.Attendance:
                case AnnouncementSlideKind.DeaconsMeeting:
                case AnnouncementSlideKind.PrayerEncounter:
                {
                    AnnouncementSeenSlide sibling = KeptSibling(seen, plan, slide);
                    if (sibling != null && AnnouncementSlideIdentity.DesignScore(slide) < AnnouncementSlideIdentity.DesignScore(sibling))
                        removed.Add(slide.Number);
                    break;
                }
            }
        }
        removed.Sort();
        removed.Reverse();
        return removed;
    }

    /// <summary>
    /// Reports slides generated by LorleVel that repeat a calendar event already shown by another
    /// slide. Weekly services, deacons meetings and prayer encounters are not checked.
    /// </summary>
    public static IReadOnlyList<int> GeneratedDuplicates(AnnouncementWeekInput input)
    {
        // Unlike the other reports, this works on the raw slides without sorting or relabeling,
        // and checks each calendar event separately.
        input ??= new AnnouncementWeekInput();
        List<AnnouncementSeenSlide> seen = new();
        foreach (AnnouncementSeenSlide slide in input.Slides)
        {
            if (slide != null)
                seen.Add(slide);
        }
        List<int> removed = new();
        foreach (UpcomingEventSlide upcoming in input.Events)
        {
            if (upcoming == null
                || UpcomingEventPlanner.IsWeeklyService(upcoming.Title)
                || UpcomingEventPlanner.IsDeaconsMeeting(upcoming.Title)
                || UpcomingEventPlanner.IsPrayerEncounter(upcoming.Title))
                continue;
            // covered and generated are reset for each event, so a slide only counts against the
            // event it matches.
            bool covered = false;
            List<AnnouncementSeenSlide> generated = new();
            foreach (AnnouncementSeenSlide slide in seen)
            {
                // Title and body are joined with a newline before the recurring check, the same
                // text shape that CoveredByWeekly uses.
                string text = (slide.Title ?? string.Empty) + "\n" + (slide.Text ?? string.Empty);
                bool weekly = slide.Kind == AnnouncementSlideKind.Weekly
                    || AnnouncementSlideIdentity.IsAutomaticWeeklyStamp(slide.Marker);
                bool matchesRecurring = weekly && AnnouncementEventMatch.CoversRecurring(text, upcoming.Title, input.Sunday);
                AnnouncementEventDecision decision = AnnouncementEventMatch.Decide(slide, new[] { upcoming }, input.Sunday);
                // An event counts as covered only by a weekly slide that covers it as recurring,
                // or by a clear match on a slide that LorleVel did not generate. Generated slides
                // never cover each other.
                if (matchesRecurring || (decision.Clear && !slide.GeneratedByLorleVel))
                    covered = true;
                if (decision.Clear && slide.GeneratedByLorleVel)
                    generated.Add(slide);
            }
            // Example: for one event, slide 4 is a user slide with a clear match, and slides 7 and
            // 9 are generated slides with clear matches; 7 and 9 are reported. Without slide 4 or
            // a covering weekly slide, neither is reported, even though they repeat each other.
            if (!covered)
                continue;
            foreach (AnnouncementSeenSlide slide in generated)
                removed.Add(slide.Number);
        }
        // A slide can be collected for several events, so numbers are de-duplicated here. Numbers
        // of zero or below are dropped, and the result is highest first like the other removal
        // lists.
        List<int> result = new();
        foreach (int number in removed)
        {
            if (number > 0 && !result.Contains(number))
                result.Add(number);
        }
        result.Sort();
        result.Reverse();
        return result;
    }

    /// <summary>
    /// Human-readable numbered lines for the duplicate-removal prompt — one line per slide number, sorted ascending.
    /// </summary>
    public static string GeneratedDuplicateList(AnnouncementWeekInput input, IReadOnlyList<int> numbers)
    {
        // Returns an empty string for null input or an empty list. Titles are looked up in
        // input.Slides in input order, and the first matching number wins; a missing slide or a
        // blank title shows as "Slide". Example: numbers 9 and 7, with slide 7 titled " Picnic "
        // and slide 9 untitled, give "7. Picnic" then "9. Slide". A number repeated in the list
        // gives a repeated line.
        if (input == null || numbers == null || numbers.Count == 0)
            return string.Empty;
        List<int> ordered = new(numbers);
        ordered.Sort();
        List<string> lines = new();
        foreach (int number in ordered)
        {
            string title = string.Empty;
            foreach (AnnouncementSeenSlide slide in input.Slides)
            {
                if (slide != null && slide.Number == number)
                {
                    title = (slide.Title ?? string.Empty).Trim();
                    break;
                }
            }
            if (title.Length == 0)
                title = "Slide";
            lines.Add(number.ToString(System.Globalization.CultureInfo.InvariantCulture) + ". " + title);
        }
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// True when any planned slide of the given kind still asks for input; a null list counts as
    /// having no prompts.
    /// </summary>
    public static bool Prompts(IReadOnlyList<AnnouncementPlannedSlide> slides, AnnouncementSlideKind kind)
    {
        if (slides == null)
            return false;
        foreach (AnnouncementPlannedSlide slide in slides)
        {
            if (slide.Kind == kind && slide.Prompt)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Corrects kinds that clash with a slide's own heading, then may give the Sermon role to the
    /// first non-Welcome slide. The sermon index is taken before any relabel, so it reflects the
    /// kinds as they came in.
    /// </summary>
    private static void ReconcileMarkedSlides(List<AnnouncementSeenSlide> seen, AnnouncementWeekInput input)
    {
        int sermon = SermonSlotIndex(seen);
        bool reserved = false;
        for (int index = 0; index < seen.Count; index++)
        {
            AnnouncementSeenSlide slide = seen[index];
            AnnouncementSlideKind designed = AnnouncementSlideIdentity.ExactDesignedHeading(slide.Title, slide.Text);
            AnnouncementSlideKind kind = slide.Kind;
            // Only slides already holding a one-per-deck kind or Fixed are corrected, and only
            // toward another one-per-deck kind. A free-form slide whose heading matches is
            // therefore not pulled into a fixed slot here.
            bool structural = AnnouncementSlideIdentity.OnePerDeck(kind) || kind == AnnouncementSlideKind.Fixed;
            if (structural && AnnouncementSlideIdentity.OnePerDeck(designed) && designed != kind)
                kind = designed;
            // reserved records that the slide whose marker says Sermon is now treated as a Deacon
            // slide, which leaves the deck without its marked Sermon slide.
            if (AnnouncementSlideIdentity.TryToken(slide.Marker, out AnnouncementSlideKind structuralKind)
                && structuralKind == AnnouncementSlideKind.Sermon
                && kind == AnnouncementSlideKind.Deacon)
                reserved = true;
            if (kind != slide.Kind)
                seen[index] = CopyKind(slide, kind);
        }
        // The Sermon role is reassigned only when the marked Sermon slide became a Deacon slide, a
        // non-Welcome slide exists, and no slide is Sermon after the pass above.
        if (!reserved || sermon < 0 || HasKind(seen, AnnouncementSlideKind.Sermon))
            return;
        AnnouncementSeenSlide candidate = seen[sermon];
        // The candidate is taken over only when it is Fixed or carries a Fixed marker. Example:
        // slide 1 is Welcome, slide 2 is Fixed by MarkSecondSlide, and slide 3 is marked Sermon
        // but ends up Deacon. With no Sermon left, slide 2 becomes Sermon.
        bool unowned = candidate.Kind == AnnouncementSlideKind.Fixed
            || (AnnouncementSlideIdentity.TryToken(candidate.Marker, out AnnouncementSlideKind marked)
                && marked == AnnouncementSlideKind.Fixed);
        if (unowned)
            seen[sermon] = CopyKind(candidate, AnnouncementSlideKind.Sermon);
    }

    /// <summary>
    /// Demotes slides whose kind is not backed by a heading or marker to Unknown when that kind
    /// should go to another slide. DeaconsMeeting and PrayerEncounter slides of this sort are
    /// always demoted. For Deacon, Attendance and Nursery, the lowest-numbered such slide is kept
    /// when no slide of that kind is named by heading or marker. Demoted slides can then be matched
    /// as events, retired, or kept with the unrecognized prompt.
    /// </summary>
    private static void KeepSlidesNamedOnlyByABodyLine(List<AnnouncementSeenSlide> seen)
    {
        // Entries are rewritten in place as the loop runs, so a slide demoted earlier no longer
        // counts as a rival for later ones.
        for (int index = 0; index < seen.Count; index++)
        {
            AnnouncementSeenSlide slide = seen[index];
            if (!NamedOnlyByABodyLine(slide))
                continue;
            if (slide.Kind == AnnouncementSlideKind.DeaconsMeeting || slide.Kind == AnnouncementSlideKind.PrayerEncounter
                || AnotherSlideHasThisKind(seen, slide))
                seen[index] = CopyKind(slide, AnnouncementSlideKind.Unknown);
        }
    }

    /// <summary>
    /// Example: Attendance slides 5 and 8 are both named only by body text. For slide 5 the only
    /// rival is 8, which is also weakly named and later, so 5 stays. For slide 8 the rival 5 is
    /// earlier, so 8 is demoted. A rival named by heading or marker wins regardless of number.
    /// </summary>
    private static bool AnotherSlideHasThisKind(List<AnnouncementSeenSlide> seen, AnnouncementSeenSlide slide)
    {
        foreach (AnnouncementSeenSlide candidate in seen)
        {
            if (candidate.Number == slide.Number || candidate.Kind != slide.Kind)
                continue;
            if (!NamedOnlyByABodyLine(candidate) || candidate.Number < slide.Number)
                return true;
        }
        return false;
    }

    private static bool NamedOnlyByABodyLine(AnnouncementSeenSlide slide)
    {
        // Only these five kinds can be demoted; any other kind returns false at once.
        switch (slide.Kind)
        {
            case AnnouncementSlideKind.Deacon:
            case AnnouncementSlideKind.Attendance:
            case AnnouncementSlideKind.DeaconsMeeting:
            case AnnouncementSlideKind.PrayerEncounter:
            case AnnouncementSlideKind.Nursery:
                break;
            default:
                return false;
        }
        // Either an exact designed heading or a marker token of the same kind is enough to treat
        // the slide as properly named.
        if (AnnouncementSlideIdentity.ExactDesignedHeading(slide.Title, slide.Text) == slide.Kind)
            return false;
        if (AnnouncementSlideIdentity.TryToken(slide.Marker, out AnnouncementSlideKind kind) && kind == slide.Kind)
            return false;
        return true;
    }

    private static bool HasKind(List<AnnouncementSeenSlide> seen, AnnouncementSlideKind kind)
    {
        foreach (AnnouncementSeenSlide slide in seen)
        {
            if (slide.Kind == kind)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns -1 when the list is empty or holds only Welcome slides, and the caller then leaves
    /// the Sermon role alone.
    /// </summary>
    private static int SermonSlotIndex(List<AnnouncementSeenSlide> seen)
    {
        // Mirrors the planner: Sermon takes the deck's first slot unless that slot is the Welcome slide.
        for (int index = 0; index < seen.Count; index++)
        {
            if (seen[index].Kind != AnnouncementSlideKind.Welcome)
                return index;
        }
        return -1;
    }

    /// <summary>
    /// Builds a new slide rather than changing the old one, so a slide object shared with the
    /// caller's input is never relabeled.
    /// </summary>
    private static AnnouncementSeenSlide CopyKind(AnnouncementSeenSlide slide, AnnouncementSlideKind kind)
        => new()
        {
            Number = slide.Number,
            SlideId = slide.SlideId,
            Kind = kind,
            Title = slide.Title,
            Text = slide.Text,
            Marker = slide.Marker,
            EventId = slide.EventId,
            GeneratedByLorleVel = slide.GeneratedByLorleVel,
            Boxes = slide.Boxes
        };

    /// <summary>
    /// Gives Fixed to the second slide in number order when nothing else recognized it; lists of
    /// fewer than two slides are left alone. ReconcileMarkedSlides depends on this, because it lets
    /// the Sermon take over a Fixed slot.
    /// </summary>
    private static void MarkSecondSlide(List<AnnouncementSeenSlide> seen)
    {
        if (seen.Count < 2 || seen[1].Kind != AnnouncementSlideKind.Unknown)
            return;
        seen[1] = new AnnouncementSeenSlide
        {
            Number = seen[1].Number,
            SlideId = seen[1].SlideId,
            Kind = AnnouncementSlideKind.Fixed,
            Title = seen[1].Title,
            Text = seen[1].Text,
            Marker = seen[1].Marker,
            EventId = seen[1].EventId,
            GeneratedByLorleVel = seen[1].GeneratedByLorleVel,
            Boxes = seen[1].Boxes
        };
    }

    /// <summary>
    /// Returns the deck slide behind the first planned slide of the same kind that reuses a
    /// different source slide, or null when there is none.
    /// </summary>
    private static AnnouncementSeenSlide KeptSibling(List<AnnouncementSeenSlide> seen, IReadOnlyList<AnnouncementPlannedSlide> plan, AnnouncementSeenSlide slide)
    {
        foreach (AnnouncementPlannedSlide planned in plan)
        {
            if (planned.Kind != slide.Kind || planned.SourceNumber <= 0 || planned.SourceNumber == slide.Number)
                continue;
            foreach (AnnouncementSeenSlide candidate in seen)
            {
                if (candidate.Number == planned.SourceNumber)
                    return candidate;
            }
        }
        return null;
    }

    /// <summary>
    /// Picks the unused slide of the kind with the highest DesignScore and claims it. Because the
    /// comparison is strict, a tie keeps the earlier slide: with scores 2, 3 and 3 on slides 4, 6
    /// and 8, slide 6 is chosen.
    /// </summary>
    private static AnnouncementSeenSlide TakeBest(List<AnnouncementSeenSlide> seen, HashSet<int> used, AnnouncementSlideKind kind)
    {
        AnnouncementSeenSlide best = null;
        int bestScore = -1;
        foreach (AnnouncementSeenSlide slide in seen)
        {
            if (used.Contains(slide.Number) || slide.Kind != kind)
                continue;
            int score = AnnouncementSlideIdentity.DesignScore(slide);
            if (best == null || score > bestScore)
            {
                best = slide;
                bestScore = score;
            }
        }
        if (best != null)
            used.Add(best.Number);
        return best;
    }

    /// <summary>
    /// Claims the first unused slide of the kind in number order. used.Add returns false for
    /// numbers already claimed, so the test and the claim happen together.
    /// </summary>
    private static AnnouncementSeenSlide Take(List<AnnouncementSeenSlide> seen, HashSet<int> used, AnnouncementSlideKind kind)
    {
        foreach (AnnouncementSeenSlide slide in seen)
        {
            if (slide.Kind == kind && used.Add(slide.Number))
                return slide;
        }
        return null;
    }

    /// <summary>
    /// Reuses the old slide's title when it has one; the body is the Sunday's month name and year
    /// in the current culture. The slide prompts only when no month image path is set.
    /// </summary>
    private static AnnouncementPlannedSlide Welcome(AnnouncementWeekInput input, AnnouncementSeenSlide source)
    {
        bool hasImage = !string.IsNullOrWhiteSpace(input.MonthImagePath);
        string date = input.Sunday.ToString("MMMM yyyy", System.Globalization.CultureInfo.CurrentCulture);
        return new AnnouncementPlannedSlide
        {
            Kind = AnnouncementSlideKind.Welcome,
            SourceNumber = source?.Number ?? 0,
            Title = string.IsNullOrWhiteSpace(source?.Title) ? "Welcome" : source.Title,
            Body = date,
            Field1 = date,
            Prompt = !hasImage,
            PromptKey = hasImage ? string.Empty : "EditAnnouncements_WelcomePrompt",
            TitleFont = 32,
            DetailFont = 32,
            ImagePath = hasImage ? input.MonthImagePath : string.Empty
        };
    }

    /// <summary>
    /// Copies the source title and body as they are.
    /// </summary>
    private static AnnouncementPlannedSlide Fixed(AnnouncementSeenSlide source)
        => new()
        {
            Kind = AnnouncementSlideKind.Fixed,
            SourceNumber = source?.Number ?? 0,
            Title = source?.Title ?? string.Empty,
            Body = source?.Text ?? string.Empty,
            TitleFont = 32,
            DetailFont = 28
        };

    /// <summary>
    /// The slide counts as complete only when the title, scripture, speaker and formatted date are
    /// all non-blank. Only then is an image composed and the prompt dropped.
    /// </summary>
    private static AnnouncementPlannedSlide Sermon(AnnouncementWeekInput input, AnnouncementSeenSlide source)
    {
        string date = AnnouncementSlidePhrases.MonthDayYear(input.SermonDate);
        bool complete = Has(input.SermonTitle) && Has(input.Scripture) && Has(input.Speaker) && Has(date);
        return new AnnouncementPlannedSlide
        {
            Kind = AnnouncementSlideKind.Sermon,
            SourceNumber = source?.Number ?? 0,
            Title = "Sermon",
            Field1 = input.SermonTitle,
            Field2 = input.Scripture,
            Field3 = input.Speaker,
            Field4 = date,
            Prompt = !complete,
            PromptKey = complete ? string.Empty : "EditAnnouncements_SermonPrompt",
            TitleFont = 40,
            DetailFont = 28,
            ComposeImage = complete
        };
    }

    /// <summary>
    /// Choose receives the old slide's body, the entered names and the Sunday, and returns the
    /// names to show and whether to prompt. The joined name is trimmed, so a missing first or last
    /// name leaves no stray space. The slide is updated in place only when one already exists.
    /// </summary>
    private static AnnouncementPlannedSlide Deacon(AnnouncementWeekInput input, AnnouncementSeenSlide source)
    {
        AnnouncementDeaconChoiceResult choice = AnnouncementDeaconChoice.Choose(source?.Text, input.DeaconFirst, input.DeaconLast, input.Sunday);
        string name = (choice.First + " " + choice.Last).Trim();
        return new AnnouncementPlannedSlide
        {
            Kind = AnnouncementSlideKind.Deacon,
            SourceNumber = source?.Number ?? 0,
            Title = "Deacon of the Month",
            Field1 = choice.First,
            Field2 = choice.Last,
            Body = name,
            Field3 = input.Sunday.ToString("MMMM yyyy", System.Globalization.CultureInfo.CurrentCulture),
            Prompt = choice.Prompt,
            PromptKey = choice.Prompt ? "EditAnnouncements_DeaconPrompt" : string.Empty,
            TitleFont = 36,
            DetailFont = 44,
            ComposeImage = false,
            UpdateInPlace = source != null
        };
    }

    /// <summary>
    /// Counts come from the slide's text boxes when it has any, otherwise from its body text. If
    /// the boxes give neither count, the body text is tried as well.
    /// </summary>
    private static AnnouncementPlannedSlide Attendance(AnnouncementWeekInput input, AnnouncementSeenSlide source)
    {
        (int? bodyInPerson, int? bodyViewers) = source != null && source.Boxes.Count > 0
            ? AnnouncementAttendance.CountsFromBoxes(source.Boxes)
            : AnnouncementAttendance.CountsFromText(source?.Text);
        int? inPerson = bodyInPerson;
        int? viewers = bodyViewers;
        if (source != null && source.Boxes.Count > 0 && inPerson == null && viewers == null)
            (inPerson, viewers) = AnnouncementAttendance.CountsFromText(source.Text);
        // Entered counts always win over counts read from the slide.
        int? shownInPerson = input.InPerson ?? inPerson;
        int? shownViewers = input.UniqueViewers ?? viewers;
        // A count read from the slide makes the slide complete only when CountsBelongToThisSunday
        // is set. Example: InPerson is entered as 120, no viewer count is entered, the slide shows
        // 45 viewers, and CountsBelongToThisSunday is false. The fields show 120 and 45, but the
        // slide still prompts.
        bool hasInPerson = input.InPerson != null || (input.CountsBelongToThisSunday && inPerson != null);
        bool hasViewers = input.UniqueViewers != null || (input.CountsBelongToThisSunday && viewers != null);
        bool complete = hasInPerson && hasViewers;
        return new AnnouncementPlannedSlide
        {
            Kind = AnnouncementSlideKind.Attendance,
            SourceNumber = source?.Number ?? 0,
            Title = "Attendance",
            Field1 = shownInPerson?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty,
            Field2 = shownViewers?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty,
            Prompt = !complete,
            PromptKey = complete ? string.Empty : "EditAnnouncements_AttendancePrompt",
            TitleFont = 54,
            DetailFont = 54,
            ComposeImage = false,
            UpdateInPlace = true
        };
    }

    /// <summary>
    /// Plans everything between Attendance and Nursery. Without a readable calendar, existing
    /// meeting and event slides are kept with prompts instead.
    /// </summary>
    private static List<AnnouncementPlannedSlide> Center(AnnouncementWeekInput input, List<AnnouncementSeenSlide> seen, HashSet<int> used)
    {
        if (!input.CalendarAvailable)
            return KeepWhenCalendarUnread(input, seen, used);
        List<AnnouncementPlannedSlide> result = new();
        List<UpcomingEventSlide> events = new();
        UpcomingEventSlide deacons = null;
        UpcomingEventSlide prayer = null;
        foreach (UpcomingEventSlide upcoming in input.Events)
        {
            // For each meeting type only the earliest event on or after this Sunday is used, or the
            // earliest one when none is upcoming. Other occurrences are not planned as separate slides.
            if (upcoming == null || UpcomingEventPlanner.IsWeeklyService(upcoming.Title))
                continue;
            if (UpcomingEventPlanner.IsDeaconsMeeting(upcoming.Title))
            {
                if (deacons == null || PreferMeeting(upcoming, deacons, input.Sunday))
                    deacons = upcoming;
            }
            else if (UpcomingEventPlanner.IsPrayerEncounter(upcoming.Title))
            {
                if (prayer == null || PreferMeeting(upcoming, prayer, input.Sunday))
                    prayer = upcoming;
            }
            else
            {
                events.Add(upcoming);
            }
        }
        // The order matters. Meetings claim their designed slides first. KeepPassedSlides then
        // retires slides dated before Sunday before any event can claim them. AddUnclearSlides
        // runs last, so it only sees slides that no event matched.
        AddDesignedMeeting(result, seen, used, deacons, input.Sunday, AnnouncementSlideKind.DeaconsMeeting, "Deacons Meeting");
        AddDesignedMeeting(result, seen, used, prayer, input.Sunday, AnnouncementSlideKind.PrayerEncounter, "Prayer Encounter");
        KeepPassedSlides(result, seen, used, input.Sunday);
        // Events are handled by time, and by title ignoring case when times are equal, so planned
        // event slides appear in calendar order.
        events.Sort(delegate(UpcomingEventSlide left, UpcomingEventSlide right)
        {
            int result = left.When.CompareTo(right.When);
            return result == 0 ? string.Compare(left.Title, right.Title, StringComparison.OrdinalIgnoreCase) : result;
        });
        foreach (UpcomingEventSlide upcoming in events)
        {
            // A past event gets no new slide; at most one clearly matching old slide is offered
            // for removal.
            if (upcoming.When.Date < input.Sunday.Date)
            {
                AnnouncementSeenSlide past = TakeClearEvent(seen, used, upcoming, input.Sunday);
                if (past != null)
                    result.Add(AskRemove(past, input.Sunday));
                continue;
            }
            // Every unused slide that clearly matches an upcoming event is claimed, and each one
            // becomes its own planned slide.
            List<AnnouncementSeenSlide> matching = TakeAllClear(seen, used, upcoming, input.Sunday);
            // An event with no matching slide is skipped when a weekly slide already covers it as
            // recurring; otherwise it gets a new slide with no source.
            if (matching.Count == 0 && CoveredByWeekly(seen, used, upcoming, input.Sunday))
                continue;
            (float titleFont, float detailFont, int titleLength) = AnnouncementFixedType.EventCaption(upcoming.Title, 704);
            if (matching.Count == 0)
            {
                result.Add(PlannedEvent(upcoming, null, titleFont, detailFont));
                continue;
            }
            foreach (AnnouncementSeenSlide source in matching)
                result.Add(PlannedEvent(upcoming, source, titleFont, detailFont));
        }
        AddUnclearSlides(result, seen, used, events, input.Sunday);
        return result;
    }

    /// <summary>
    /// Example: with events a week before Sunday, two weeks after and one week after, the one a
    /// week after wins. An upcoming event beats a past one, and between two on the same side of
    /// Sunday the earlier one wins.
    /// </summary>
    private static bool PreferMeeting(UpcomingEventSlide candidate, UpcomingEventSlide current, DateTime sunday)
    {
        bool candidateUpcoming = candidate.When.Date >= sunday.Date;
        bool currentUpcoming = current.When.Date >= sunday.Date;
        if (candidateUpcoming != currentUpcoming)
            return candidateUpcoming;
        return candidate.When < current.When;
    }

    /// <summary>
    /// Used when the calendar could not be read. Each unused DeaconsMeeting, PrayerEncounter or
    /// Event slide is offered for removal when its own text dates it before Sunday; otherwise it is
    /// kept with a prompt asking for details. A missing deacons or prayer slide is then added as a
    /// prompt near the top of the list.
    /// </summary>
    private static List<AnnouncementPlannedSlide> KeepWhenCalendarUnread(AnnouncementWeekInput input, List<AnnouncementSeenSlide> seen, HashSet<int> used)
    {
        List<AnnouncementPlannedSlide> result = new();
        bool deacons = false;
        bool prayer = false;
        foreach (AnnouncementSeenSlide slide in seen)
        {
            switch (slide.Kind)
            {
                case AnnouncementSlideKind.DeaconsMeeting:
                case AnnouncementSlideKind.PrayerEncounter:
                case AnnouncementSlideKind.Event:
                    break;
                default:
                    continue;
            }
            if (used.Contains(slide.Number))
                continue;
            string text = ((slide.Title ?? string.Empty) + " " + (slide.Text ?? string.Empty)).Trim();
            // OccurredBefore returns a nullable result, and only a definite true retires the
            // slide, so text with no readable date is kept. Retired meeting slides do not set the
            // deacons or prayer flags, so a prompt for that meeting is still added below.
            if (AnnouncementEventDate.OccurredBefore(text, input.Sunday) == true)
            {
                used.Add(slide.Number);
                result.Add(AskRemove(slide, input.Sunday));
                continue;
            }
            used.Add(slide.Number);
            if (slide.Kind == AnnouncementSlideKind.DeaconsMeeting)
                deacons = true;
            if (slide.Kind == AnnouncementSlideKind.PrayerEncounter)
                prayer = true;
            string promptKey = slide.Kind == AnnouncementSlideKind.DeaconsMeeting ? "EditAnnouncements_DeaconsPrompt"
                : slide.Kind == AnnouncementSlideKind.PrayerEncounter ? "EditAnnouncements_PrayerPrompt"
                : "EditAnnouncements_EventPrompt";
            // A blank title falls back to the meeting name; Event slides keep an empty title.
            string fallbackTitle = slide.Title ?? string.Empty;
            if (fallbackTitle.Length == 0 && slide.Kind == AnnouncementSlideKind.DeaconsMeeting)
                fallbackTitle = "Deacons Meeting";
            else if (fallbackTitle.Length == 0 && slide.Kind == AnnouncementSlideKind.PrayerEncounter)
                fallbackTitle = "Prayer Encounter";
            result.Add(new AnnouncementPlannedSlide
            {
                Kind = slide.Kind,
                SourceNumber = slide.Number,
                Title = fallbackTitle,
                Body = slide.Text ?? string.Empty,
                Prompt = true,
                PromptKey = promptKey,
                TitleFont = 44,
                DetailFont = 28
            });
        }
        if (!deacons)
            result.Insert(0, MeetingPrompt(AnnouncementSlideKind.DeaconsMeeting, "Deacons Meeting", "EditAnnouncements_DeaconsPrompt", seen, used));
        // The prayer prompt goes right after the deacons entry: at index 1 when the deacons prompt
        // was just inserted at 0, otherwise after the first DeaconsMeeting entry. Example: if the
        // result holds an Event slide and then a kept DeaconsMeeting slide, after is 2 and the
        // prayer prompt lands at the end. Math.Min keeps the index within range.
        if (!prayer)
        {
            int after = 0;
            if (!deacons)
                after = 1;
            else
            {
                for (int index = 0; index < result.Count; index++)
                {
                    if (result[index].Kind == AnnouncementSlideKind.DeaconsMeeting)
                    {
                        after = index + 1;
                        break;
                    }
                }
            }
            result.Insert(Math.Min(after, result.Count), MeetingPrompt(AnnouncementSlideKind.PrayerEncounter, "Prayer Encounter", "EditAnnouncements_PrayerPrompt", seen, used));
        }
        return result;
    }

    /// <summary>
    /// Reuses an unused slide of the kind as the source when one exists, otherwise plans a new
    /// slide with SourceNumber 0; either way the slide prompts.
    /// </summary>
    private static AnnouncementPlannedSlide MeetingPrompt(AnnouncementSlideKind kind, string title, string promptKey, List<AnnouncementSeenSlide> seen, HashSet<int> used)
    {
        AnnouncementSeenSlide slide = Take(seen, used, kind);
        return new AnnouncementPlannedSlide
        {
            Kind = kind,
            SourceNumber = slide?.Number ?? 0,
            Title = title,
            Prompt = true,
            PromptKey = promptKey,
            TitleFont = 44,
            DetailFont = 28
        };
    }

    /// <summary>
    /// The slide is complete when a nursery email is given, which becomes the body; otherwise the
    /// body is empty and NurseryPrefill is offered instead.
    /// </summary>
    private static AnnouncementPlannedSlide Nursery(AnnouncementWeekInput input, AnnouncementSeenSlide source)
    {
        bool complete = !string.IsNullOrWhiteSpace(input.NurseryEmail);
        return new AnnouncementPlannedSlide
        {
            Kind = AnnouncementSlideKind.Nursery,
            SourceNumber = source?.Number ?? 0,
            Title = "Nursery Schedule",
            Body = complete ? input.NurseryEmail : string.Empty,
            Prefill = complete ? string.Empty : input.NurseryPrefill,
            Prompt = !complete,
            PromptKey = complete ? string.Empty : "EditAnnouncements_NurseryPrompt",
            TitleFont = 44,
            DetailFont = 28
        };
    }

    /// <summary>
    /// Font sizes come from fitting the caption to the title. The fitted title size is used only
    /// for Event slides, other kinds use 44, and the fitted detail size is used for every kind.
    /// </summary>
    private static AnnouncementPlannedSlide Keep(AnnouncementSeenSlide source, AnnouncementSlideKind kind)
    {
        (float titleFont, float detailFont, int titleLength) = AnnouncementFixedType.EventCaption(source.Title, 700);
        return new AnnouncementPlannedSlide
        {
            Kind = kind,
            SourceNumber = source.Number,
            Title = source.Title,
            Body = source.Text,
            TitleFont = kind == AnnouncementSlideKind.Event ? titleFont : 44,
            DetailFont = detailFont
        };
    }

    /// <summary>
    /// Lists the kinds that survive as leftovers at the end of Build.
    /// </summary>
    private static bool KeepWeekly(AnnouncementSeenSlide slide)
    {
        switch (slide.Kind)
        {
            case AnnouncementSlideKind.Unknown:
            case AnnouncementSlideKind.Fixed:
            case AnnouncementSlideKind.BedInstall:
            case AnnouncementSlideKind.Weekly:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Plans the deacons or prayer meeting slot from the chosen calendar event and the best
    /// designed slide of that kind. A designed slide with a DesignScore above 1 is updated in
    /// place; otherwise a new slide is planned.
    /// </summary>
    private static void AddDesignedMeeting(List<AnnouncementPlannedSlide> result, List<AnnouncementSeenSlide> seen, HashSet<int> used, UpcomingEventSlide calendar, DateTime sunday, AnnouncementSlideKind kind, string title)
    {
        bool upcoming = calendar != null && calendar.When.Date >= sunday.Date;
        // TakeBest claims the designed slide even when nothing ends up using it, so later steps
        // leave it alone and no planned slide points at it.
        AnnouncementSeenSlide designed = TakeBest(seen, used, kind);
        bool designedHasBoxes = designed != null && AnnouncementSlideIdentity.DesignScore(designed) > 1;
        // When no event falls on or after Sunday, a boxed design is kept but marked Hidden;
        // without one, nothing is added.
        if (!upcoming)
        {
            if (designedHasBoxes)
                result.Add(new AnnouncementPlannedSlide
                {
                    Kind = kind,
                    SourceNumber = designed.Number,
                    Title = title,
                    Body = designed.Text,
                    Prompt = false,
                    TitleFont = 44,
                    DetailFont = 28,
                    ComposeImage = false,
                    UpdateInPlace = true,
                    Hidden = true
                });
            return;
        }
        string promptKey = kind == AnnouncementSlideKind.PrayerEncounter ? "EditAnnouncements_PrayerPrompt" : "EditAnnouncements_DeaconsPrompt";
        // A new slide always prompts and shows the caption only when the event has a clock time. A
        // designed slide always gets the caption and prompts only when the time is missing.
        bool finishedTime = AnnouncementSlidePhrases.HasClock(calendar.When, calendar.Body);
        string caption = kind == AnnouncementSlideKind.PrayerEncounter
            ? AnnouncementSlidePhrases.PrayerEncounter(calendar.When, calendar.Body)
            : AnnouncementSlidePhrases.DeaconsMeeting(calendar.When, calendar.Body);
        if (!designedHasBoxes)
        {
            result.Add(new AnnouncementPlannedSlide
            {
                Kind = kind,
                SourceNumber = 0,
                Title = title,
                Field1 = finishedTime ? caption : string.Empty,
                Prompt = true,
                PromptKey = promptKey,
                When = calendar.When,
                TitleFont = 44,
                DetailFont = 28,
                ComposeImage = false,
                UpdateInPlace = false
            });
            return;
        }
        result.Add(new AnnouncementPlannedSlide
        {
            Kind = kind,
            SourceNumber = designed.Number,
            Title = title,
            Field1 = caption,
            Body = caption,
            When = calendar.When,
            Prompt = !finishedTime,
            PromptKey = finishedTime ? string.Empty : promptKey,
            TitleFont = 44,
            DetailFont = 28,
            ComposeImage = false,
            UpdateInPlace = true,
            Hidden = false
        });
    }

    /// <summary>
    /// Claims every retireable slide whose own text dates it before Sunday and offers it for
    /// removal, whatever the calendar says.
    /// </summary>
    private static void KeepPassedSlides(List<AnnouncementPlannedSlide> result, List<AnnouncementSeenSlide> seen, HashSet<int> used, DateTime sunday)
    {
        foreach (AnnouncementSeenSlide slide in seen)
        {
            if (used.Contains(slide.Number) || !CanRetire(slide))
                continue;
            string text = ((slide.Title ?? string.Empty) + " " + (slide.Text ?? string.Empty)).Trim();
            if (AnnouncementEventDate.OccurredBefore(text, sunday) != true)
                continue;
            used.Add(slide.Number);
            result.Add(AskRemove(slide, sunday));
        }
    }

    /// <summary>
    /// Flags leftover retireable slides that hint at an event the calendar does not clearly
    /// confirm. A slide is skipped when the match is clear, when no title or date was found and it
    /// is not already an Event, or when no date was found and its wording reads as recurring.
    /// Skipped Unknown slides reach Build's final loop and are kept with the unrecognized prompt.
    /// </summary>
    private static void AddUnclearSlides(List<AnnouncementPlannedSlide> result, List<AnnouncementSeenSlide> seen, HashSet<int> used, IReadOnlyList<UpcomingEventSlide> events, DateTime sunday)
    {
        foreach (AnnouncementSeenSlide slide in seen)
        {
            if (used.Contains(slide.Number) || !CanRetire(slide))
                continue;
            switch (slide.Kind)
            {
                case AnnouncementSlideKind.DeaconsMeeting:
                case AnnouncementSlideKind.PrayerEncounter:
                    continue;
            }
            AnnouncementEventDecision decision = AnnouncementEventMatch.Decide(slide, events, sunday);
            bool noEvidence = decision.FoundTitle.Length == 0 && decision.FoundDate.Length == 0;
            bool unclear = decision.FoundDate.Length == 0 && AnnouncementSlideIdentity.RecurringWording((slide.Title ?? string.Empty) + " " + (slide.Text ?? string.Empty));
            if (decision.Clear || (noEvidence && slide.Kind != AnnouncementSlideKind.Event) || unclear)
                continue;
            used.Add(slide.Number);
            // The found title is preferred; failing that, the slide's own title is used, or
            // "Event" when that is blank.
            result.Add(new AnnouncementPlannedSlide
            {
                Kind = AnnouncementSlideKind.Event,
                SourceNumber = slide.Number,
                Title = decision.FoundTitle.Length > 0 ? decision.FoundTitle : (string.IsNullOrWhiteSpace(slide.Title) ? "Event" : slide.Title),
                Field1 = decision.FoundDate,
                Field2 = decision.FoundTime,
                Body = slide.Text,
                Prompt = true,
                PromptKey = "EditAnnouncements_UnclearEvent",
                TitleFont = 44,
                DetailFont = 28,
                ComposeImage = false,
                UpdateInPlace = true
            });
        }
    }

    /// <summary>
    /// A matched slide is updated in place, while a new one has its image composed. The date is
    /// shown as month/day/year in the invariant culture, and the time comes from TimeOf on the
    /// event body, or on the event time text when the body is empty.
    /// </summary>
    private static AnnouncementPlannedSlide PlannedEvent(UpcomingEventSlide slide, AnnouncementSeenSlide source, float titleFont, float detailFont)
    {
        bool matched = source != null;
        return new AnnouncementPlannedSlide
        {
            Kind = AnnouncementSlideKind.Event,
            SourceNumber = source?.Number ?? 0,
            Title = slide.Title,
            Body = slide.Body,
            Field1 = slide.When.ToString("M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture),
            Field2 = TimeOf(slide.Body.Length > 0 ? slide.Body : slide.When.ToString("h:mm tt", System.Globalization.CultureInfo.InvariantCulture)),
            When = slide.When,
            EventId = AnnouncementEventMatch.IdFor(slide),
            Prompt = false,
            TitleFont = titleFont,
            DetailFont = detailFont,
            ComposeImage = !matched,
            UpdateInPlace = matched
        };
    }

    /// <summary>
    /// Reports whether any unused weekly slide, found by kind or by automatic weekly stamp, covers
    /// the event as recurring. It claims nothing, so one weekly slide can cover several events.
    /// </summary>
    private static bool CoveredByWeekly(List<AnnouncementSeenSlide> seen, HashSet<int> used, UpcomingEventSlide calendar, DateTime sunday)
    {
        foreach (AnnouncementSeenSlide slide in seen)
        {
            if (used.Contains(slide.Number))
                continue;
            bool recurring = slide.Kind == AnnouncementSlideKind.Weekly || AnnouncementSlideIdentity.IsAutomaticWeeklyStamp(slide.Marker);
            if (!recurring)
                continue;
            string text = ((slide.Title ?? string.Empty) + "\n" + (slide.Text ?? string.Empty)).Trim();
            if (AnnouncementEventMatch.CoversRecurring(text, calendar.Title, sunday))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Matches are collected first and claimed after the loop, so several slides for the same event
    /// all come back.
    /// </summary>
    private static List<AnnouncementSeenSlide> TakeAllClear(List<AnnouncementSeenSlide> seen, HashSet<int> used, UpcomingEventSlide calendar, DateTime sunday)
    {
        List<AnnouncementSeenSlide> result = new();
        foreach (AnnouncementSeenSlide slide in seen)
        {
            if (used.Contains(slide.Number) || !CanMatchAsEvent(slide))
                continue;
            AnnouncementEventDecision decision = AnnouncementEventMatch.Decide(slide, new[] { calendar }, sunday);
            if (decision.Clear)
                result.Add(slide);
        }
        foreach (AnnouncementSeenSlide slide in result)
            used.Add(slide.Number);
        return result;
    }

    /// <summary>
    /// Returns only the first clear match in number order, so further slides for the same past
    /// event stay unclaimed for later steps. The decision is made on a copy holding only the
    /// number, kind, title, text, marker and event id.
    /// </summary>
    private static AnnouncementSeenSlide TakeClearEvent(List<AnnouncementSeenSlide> seen, HashSet<int> used, UpcomingEventSlide calendar, DateTime sunday)
    {
        AnnouncementSeenSlide result = null;
        foreach (AnnouncementSeenSlide slide in seen)
        {
            if (used.Contains(slide.Number) || !CanMatchAsEvent(slide))
                continue;
            AnnouncementSeenSlide copy = new() { Number = slide.Number, Kind = slide.Kind, Title = slide.Title, Text = slide.Text, Marker = slide.Marker, EventId = slide.EventId.Length > 0 ? slide.EventId : string.Empty };
            AnnouncementEventDecision decision = AnnouncementEventMatch.Decide(copy, new[] { calendar }, sunday);
            if (!decision.Clear)
                continue;
            result = slide;
            break;
        }
        if (result != null)
            used.Add(result.Number);
        return result;
    }

    /// <summary>
    /// The date found in the slide's title and body fills Field1. When none is found, Field1 is
    /// empty and When is DateTime.MinValue. Unknown slides are planned as Event.
    /// </summary>
    private static AnnouncementPlannedSlide AskRemove(AnnouncementSeenSlide slide, DateTime sunday)
    {
        DateTime? date = AnnouncementEventDate.Find((slide.Title ?? string.Empty) + " " + (slide.Text ?? string.Empty), sunday);
        return new AnnouncementPlannedSlide
        {
            Kind = slide.Kind == AnnouncementSlideKind.Unknown ? AnnouncementSlideKind.Event : slide.Kind,
            SourceNumber = slide.Number,
            Title = string.IsNullOrWhiteSpace(slide.Title) ? "Event" : slide.Title,
            Body = slide.Text,
            Field1 = date.HasValue ? date.Value.ToString("M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture) : string.Empty,
            When = date ?? DateTime.MinValue,
            Prompt = true,
            PromptKey = "EditAnnouncements_RemovePast",
            TitleFont = 44,
            DetailFont = 28,
            ComposeImage = false,
            UpdateInPlace = true
        };
    }

    /// <summary>
    /// Weekly slides carrying an automatic weekly stamp may match a calendar event, even though
    /// they can never be retired.
    /// </summary>
    private static bool CanMatchAsEvent(AnnouncementSeenSlide slide)
    {
        if (CanRetire(slide))
            return true;
        return slide.Kind == AnnouncementSlideKind.Weekly && AnnouncementSlideIdentity.IsAutomaticWeeklyStamp(slide.Marker);
    }

    /// <summary>
    /// Only Unknown and Event slides can be retired, and not when a non-automatic marker names them
    /// Weekly.
    /// </summary>
    private static bool CanRetire(AnnouncementSeenSlide slide)
    {
        if (slide.Kind == AnnouncementSlideKind.Weekly)
            return false;
        if (!string.IsNullOrWhiteSpace(slide.Marker) && !AnnouncementSlideIdentity.IsAutomaticWeeklyStamp(slide.Marker)
            && AnnouncementSlideIdentity.TryToken(slide.Marker, out AnnouncementSlideKind markedKind) && markedKind == AnnouncementSlideKind.Weekly)
            return false;
        return slide.Kind == AnnouncementSlideKind.Unknown || slide.Kind == AnnouncementSlideKind.Event;
    }

    /// <summary>
    /// Takes the first unused slide whose normalized title matches or, for kinds other than Event,
    /// whose kind matches. Event slides are matched by title only.
    /// </summary>
    private static AnnouncementSeenSlide TakeMatching(List<AnnouncementSeenSlide> seen, HashSet<int> used, AnnouncementSlideKind kind, string title)
    {
        AnnouncementSeenSlide result = null;
        foreach (AnnouncementSeenSlide slide in seen)
        {
            if (used.Contains(slide.Number) || (!SameTitle(slide.Title, title) && slide.Kind != kind))
                continue;
            if (!SameTitle(slide.Title, title) && (slide.Kind != kind || kind == AnnouncementSlideKind.Event))
                continue;
            result = slide;
            break;
        }
        if (result != null)
            used.Add(result.Number);
        return result;
    }

    /// <summary>
    /// Classifies a calendar title as DeaconsMeeting, PrayerEncounter or, for anything else, Event.
    /// </summary>
    private static AnnouncementSlideKind KindOf(string title)
    {
        if (UpcomingEventPlanner.IsDeaconsMeeting(title))
            return AnnouncementSlideKind.DeaconsMeeting;
        if (UpcomingEventPlanner.IsPrayerEncounter(title))
            return AnnouncementSlideKind.PrayerEncounter;
        return AnnouncementSlideKind.Event;
    }

    /// <summary>
    /// Example: "Fellowship Hall, 6:30 PM" gives "6:30 PM". "Hall, Room B" gives an empty string,
    /// because the part after the last comma has no colon. A first line without ", " also gives an
    /// empty string.
    /// </summary>
    private static string TimeOf(string body)
    {
        string line = FirstLine(body);
        int split = line.LastIndexOf(", ", StringComparison.Ordinal);
        if (split < 0)
            return string.Empty;
        string value = line.Substring(split + 2).Trim();
        return value.Contains(':', StringComparison.Ordinal) ? value : string.Empty;
    }

    /// <summary>
    /// Returns the text up to the first newline, trimmed, which also drops a trailing carriage
    /// return; blank text gives an empty string.
    /// </summary>
    private static string FirstLine(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return string.Empty;
        int cut = text.IndexOf('\n');
        return (cut < 0 ? text : text.Substring(0, cut)).Trim();
    }

    /// <summary>
    /// Titles compare equal after NormalizeTitle, ignoring case.
    /// </summary>
    private static bool SameTitle(string left, string right)
        => string.Equals(UpcomingEventPlanner.NormalizeTitle(left), UpcomingEventPlanner.NormalizeTitle(right), StringComparison.OrdinalIgnoreCase);

    private static bool Has(string value)
        => !string.IsNullOrWhiteSpace(value);
}
