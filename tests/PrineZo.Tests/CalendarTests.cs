/*
 * Checks PrineZo's calendar, year plan, facilities, wall calendar and church clerk code through
 * xUnit facts. Pure rules are called directly. Screens are built without being shown, and their
 * private handlers and fields are reached through reflection. Database facts each make a scratch
 * MariaDB database with FreshDatabase, point the program at it with UseConnection, and drop it in
 * a finally block. Static state that facts change, such as Security.UserContext,
 * PcDisplayHost.IsCalendarRole and the app base directory, is put back in finally blocks so that
 * later facts in the same process start clean.
 */
using Xunit;
using static PrineZo.Tests.LocalScratchDatabase;

namespace PrineZo.Tests;

// Calendar, year plan, facilities and church clerk: the rules the screens rest on, through the
// project's own classes (YearPlanRules, ClerkAgendaRules).
public class CalendarTests
{
    // --- Year plan: copy into next year ------------------------------------------------------------

    [Fact]
    public void Year_plan_copy_keeps_the_weekday_and_length_and_comes_back_as_a_draft()
    {
        // The source runs on Sunday 14 March 2027 from 8:00 to 10:30 and has one staffing need, so
        // the copy's date, length, room and staffing list can all be checked.
        var source = new YearPlanCopySource
        {
            Title = "Easter breakfast",
            Ministry = "Men",
            StartsAt = new DateTime(2027, 3, 14, 8, 0, 0),   // a Sunday
            EndsAt = new DateTime(2027, 3, 14, 10, 30, 0),
            PlannedCost = 120m,
            FacilityId = 2,
            RoomId = 7,
            ReserveRoom = true,
            Staffing = { new YearPlanStaffNeed { TeamId = 3, TeamName = "Kitchen", RoleName = "Cook", Count = 2 } }
        };

        // Assert.Single both proves that one source gives exactly one copy and hands that copy
        // back; 2026 is the target year.
        YearPlanItemModel copy = Assert.Single(YearPlanRules.CopyIntoYear(new[] { source }, 2026));

        // The same date in 2026 is a Saturday; the closest Sunday is the 15th.
        Assert.Equal(new DateTime(2026, 3, 15, 8, 0, 0), copy.StartsAt);
        // The copy keeps the 2.5-hour length: 8:00 plus 2:30 gives 10:30 on the shifted Sunday.
        Assert.Equal(new DateTime(2026, 3, 15, 10, 30, 0), copy.EndsAt);
        // The copy comes back as Draft, so a plan carried into a new year has to be approved
        // again.
        Assert.Equal("Draft", copy.Status);
        // The room reservation travels with the copy; RoomId 7 is the field checked.
        Assert.Equal(7, copy.RoomId);
        // Staffing is copied, not shared: editing the copy leaves the source alone.
        copy.Staffing[0].Count = 9;
        // If CopyIntoYear shared the staffing objects, the 9 written on the copy would show up
        // here instead of 2.
        Assert.Equal(2, source.Staffing[0].Count);
    }

    [Fact]
    public void Year_plan_shift_never_leaves_the_target_year_and_a_reversed_range_has_no_length()
    {
        // Thursday 31 December 2026 into 2027: 31 December 2027 is a Friday, and the next
        // Thursday falls in 2028, so the earlier Thursday is taken.
        Assert.Equal(new DateTime(2027, 12, 30), YearPlanRules.ShiftToMatchingWeekday(new DateTime(2026, 12, 31), 2027));

        (DateTime start, DateTime end) = YearPlanRules.ShiftRange(new DateTime(2027, 3, 14, 10, 0, 0), new DateTime(2027, 3, 14, 9, 0, 0), 2026);
        // ShiftRange is given an end an hour before its start, and it returns an end equal to the
        // start: a zero-length range, not a negative one.
        Assert.Equal(start, end);
        // A null list of sources yields an empty result instead of throwing.
        Assert.Empty(YearPlanRules.CopyIntoYear(null, 2026));
    }

    // --- Year plan: approval, saving, conflicts ---------------------------------------------------

    [Fact]
    public void Year_plan_edit_of_an_approved_item_goes_back_for_approval()
    {
        // Both items carry ItemId 5, so the second reads as a later edit of the first that moves
        // the picnic from 1 June to 8 June.
        var approved = new YearPlanItemModel { ItemId = 5, Title = "Picnic", Status = "Approved", StartsAt = new DateTime(2026, 6, 1, 12, 0, 0), EndsAt = new DateTime(2026, 6, 1, 15, 0, 0) };
        var moved = new YearPlanItemModel { ItemId = 5, Title = "Picnic", Status = "Approved", StartsAt = new DateTime(2026, 6, 8, 12, 0, 0), EndsAt = new DateTime(2026, 6, 8, 15, 0, 0) };

        // StatusAfterSave takes the stored item first and the edited one second; an Approved item
        // that was moved drops back to Proposed.
        Assert.Equal("Proposed", YearPlanRules.StatusAfterSave(approved, moved));
        // A blank stored item with no id stands for a new entry, which starts as Draft even though
        // the edit says Approved.
        Assert.Equal("Draft", YearPlanRules.StatusAfterSave(new YearPlanItemModel(), moved));

        var draft = new YearPlanItemModel { ItemId = 6, Status = "Draft" };
        // An edit to a Draft leaves it Draft.
        Assert.Equal("Draft", YearPlanRules.StatusAfterSave(draft, moved));

        // An item that was sent back may be submitted again, while a Draft may not be approved
        // directly.
        Assert.True(YearPlanRules.CanSubmit("SentBack"));
        Assert.False(YearPlanRules.CanApprove("Draft"));
        // An approved item with the flag set and facility 2 publishes to facilities; the same item
        // with a null facility does not.
        Assert.True(YearPlanRules.PublishesToFacilities("Approved", true, 2));
        Assert.False(YearPlanRules.PublishesToFacilities("Approved", true, null));
    }

    [Fact]
    public void Year_plan_item_published_as_an_event_cannot_be_removed()
    {
        // Only the plain Draft can be removed: a published event id blocks removal, and so does
        // the Approved status.
        Assert.True(YearPlanRules.CanRemove(new YearPlanItemModel { Status = "Draft" }));
        Assert.False(YearPlanRules.CanRemove(new YearPlanItemModel { Status = "Draft", PublishedEventId = 44 }));
        Assert.False(YearPlanRules.CanRemove(new YearPlanItemModel { Status = "Approved" }));
    }

    [Fact]
    public void Year_plan_validation_reports_the_first_rule_that_fails()
    {
        var start = new DateTime(2026, 9, 1, 18, 0, 0);
        // A one-space title counts as missing, and NeedTitle is reported although the end also
        // equals the start, so the title is checked before the end.
        Assert.Equal("NeedTitle", YearPlanRules.ValidateItem(new YearPlanItemModel { Title = " ", StartsAt = start, EndsAt = start }));
        // An end equal to the start fails, because an item needs a positive length.
        Assert.Equal("NeedEnd", YearPlanRules.ValidateItem(new YearPlanItemModel { Title = "Supper", StartsAt = start, EndsAt = start }));
        // A negative planned cost fails only once the title and end have passed.
        Assert.Equal("NeedCost", YearPlanRules.ValidateItem(new YearPlanItemModel { Title = "Supper", StartsAt = start, EndsAt = start.AddHours(2), PlannedCost = -1m }));
        // A staffing line that asks for zero people fails as NeedStaff.
        Assert.Equal("NeedStaff", YearPlanRules.ValidateItem(new YearPlanItemModel
        {
            Title = "Supper", StartsAt = start, EndsAt = start.AddHours(2),
            Staffing = { new YearPlanStaffNeed { RoleName = "Server", Count = 0 } }
        }));
        // With a title, a two-hour length, no cost and no staffing, ValidateItem returns null,
        // which means no rule failed.
        Assert.Null(YearPlanRules.ValidateItem(new YearPlanItemModel { Title = "Supper", StartsAt = start, EndsAt = start.AddHours(2) }));
    }

    [Fact]
    public void Year_plan_conflict_keep_mine_takes_the_stored_version_so_the_next_save_passes()
    {
        // Mine is an unsaved copy read at version 3; theirs is the stored row, id 9 in plan 2, now
        // at version 4.
        var mine = new YearPlanItemModel { ItemId = 0, Title = "Mine", RowVersion = 3 };
        var theirs = new YearPlanItemModel { ItemId = 9, PlanId = 2, Title = "Theirs", RowVersion = 4 };

        // IsConflict takes the version the edit was read at and the version now stored; 3 against
        // 4 clashes, while a stored version of 0 counts as no clash.
        Assert.True(YearPlanRules.IsConflict(3, 4));
        Assert.False(YearPlanRules.IsConflict(3, 0));

        // Keeping mine keeps my title but takes the stored id and version, so the next save is
        // judged against version 4.
        YearPlanItemModel kept = YearPlanRules.ResolveConflict(YearPlanRules.KeepMine, mine, theirs)!;
        Assert.Equal("Mine", kept.Title);
        Assert.Equal(4, kept.RowVersion);
        Assert.Equal(9, kept.ItemId);
        // After resolving, the kept version equals the stored one, so the same check no longer
        // reports a conflict.
        Assert.False(YearPlanRules.IsConflict(kept.RowVersion, theirs.RowVersion));
        // The choice must match KeepMine exactly; a lowercase spelling returns null instead of
        // being guessed at.
        Assert.Null(YearPlanRules.ResolveConflict("keepmine", mine, theirs));
    }

    [Fact]
    public void Year_plan_money_groups_ministries_ignoring_case_and_spaces()
    {
        // Ministry names are trimmed and matched without regard to case, so "Youth" and " youth "
        // add up to one line and Music makes a second.
        IReadOnlyList<YearPlanMoneyLine> totals = YearPlanRules.PlannedTotals(new[]
        {
            new YearPlanItemModel { Ministry = "Youth", PlannedCost = 100m },
            new YearPlanItemModel { Ministry = " youth ", PlannedCost = 50m },
            new YearPlanItemModel { Ministry = "Music", PlannedCost = 20m }
        });
        Assert.Equal(2, totals.Count);
        // The merged line is named "Youth" and holds 100 + 50 = 150.
        Assert.Equal(150m, totals.Single(t => t.Name == "Youth").Amount);

        // Compare pairs planned totals with spent totals by ministry; a ministry that spent money
        // but planned none still gets a row, with Planned 0 and Spent 75.
        IReadOnlyList<YearPlanMinistryComparison> compared = YearPlanRules.Compare(totals, new[] { new YearPlanMoneyLine { Name = "Missions", Amount = 75m } });
        Assert.Equal(75m, compared.Single(c => c.Ministry == "Missions").Spent);
        Assert.Equal(0m, compared.Single(c => c.Ministry == "Missions").Planned);
    }

    // --- Facilities: room conflicts ---------------------------------------------------------------

    [Fact]
    public void Room_bookings_clash_only_in_the_same_facility_at_overlapping_times()
    {
        // Three times one hour apart on 3 May 2026 make both back-to-back and overlapping ranges
        // possible.
        var nine = new DateTime(2026, 5, 3, 9, 0, 0);
        var ten = nine.AddHours(1);
        var eleven = nine.AddHours(2);

        // Back to back in the same room is no clash.
        Assert.False(YearPlanRules.RoomsOverlap(1, 4, nine, ten, 1, 4, ten, eleven));
        // The arguments run facility, room, start and end for each booking; nine to eleven against
        // ten to eleven in room 4 share an hour, so they clash.
        Assert.True(YearPlanRules.RoomsOverlap(1, 4, nine, eleven, 1, 4, ten, eleven));
        // Different rooms of one facility do not clash; the whole facility clashes with any room.
        Assert.False(YearPlanRules.RoomsOverlap(1, 4, nine, eleven, 1, 5, nine, eleven));
        // A null room books the whole facility, so it clashes with room 5 of that facility.
        Assert.True(YearPlanRules.RoomsOverlap(1, null, nine, eleven, 1, 5, nine, eleven));
        // The same room number in a different facility is no clash, because the facility must
        // match as well.
        Assert.False(YearPlanRules.RoomsOverlap(1, 4, nine, eleven, 2, 4, nine, eleven));
    }

    [Fact]
    public void An_approved_booking_blocks_the_room_and_a_pending_one_only_asks()
    {
        // The pending hit's status is written in lowercase and is still treated as pending.
        var pending = new YearPlanRoomHit { Status = "pending", Source = "Facilities" };
        var approved = new YearPlanRoomHit { Status = "Approved", Source = "Plan" };

        // DecideRoom takes whether a room is reserved, the facility and the hits found; a pending
        // hit on its own asks the user.
        Assert.Equal(YearPlanRoomDecision.AskAboutPending, YearPlanRules.DecideRoom(true, 1, new[] { pending }));
        // An approved hit blocks the room even when a pending one is present too.
        Assert.Equal(YearPlanRoomDecision.BlockedByApproved, YearPlanRules.DecideRoom(true, 1, new[] { pending, approved }));
        // When no room is reserved, even an approved hit is ignored and the decision is Clear.
        Assert.Equal(YearPlanRoomDecision.Clear, YearPlanRules.DecideRoom(false, 1, new[] { approved }));
    }

    // --- Church clerk: meetings, quorum, votes, calendar ------------------------------------------

    [Fact]
    public void Clerk_quorum_is_confirmed_only_from_an_approved_roll()
    {
        // QuorumState takes whether the roll is approved, the number present and the number
        // needed; 12 present of 12 needed meets quorum.
        Assert.Equal(ClerkAgendaRules.QuorumMet, ClerkAgendaRules.QuorumState(true, 12, 12));
        // One short, 11 of 12, does not meet it.
        Assert.Equal(ClerkAgendaRules.QuorumNotMet, ClerkAgendaRules.QuorumState(true, 11, 12));
        // A roll that is not approved stays unconfirmed, even with 40 present.
        Assert.Equal(ClerkAgendaRules.QuorumUnconfirmed, ClerkAgendaRules.QuorumState(false, 40, 12));
        // When 0 are needed, the state stays unconfirmed instead of being met.
        Assert.Equal(ClerkAgendaRules.QuorumUnconfirmed, ClerkAgendaRules.QuorumState(true, 40, 0));
    }

    [Fact]
    public void Clerk_vote_counts_may_not_exceed_the_voting_members_present()
    {
        // The arguments are two vote counts, a null third count and the voting members present; 10
        // + 3 = 13 is more than 12.
        Assert.True(ClerkAgendaRules.CountsExceed(10, 3, null, 12));
        // 9 + 3 = 12 equals the members present, which is allowed.
        Assert.False(ClerkAgendaRules.CountsExceed(9, 3, null, 12));
        // All counts null with nobody present does not count as exceeding.
        Assert.False(ClerkAgendaRules.CountsExceed(null, null, null, 0));
    }

    [Fact]
    public void Clerk_notice_and_financial_month_are_counted_from_the_meeting_day()
    {
        var meeting = new DateTime(2026, 3, 15, 19, 0, 0);
        // Fourteen days before 15 March is 1 March, returned as a date without the meeting's time.
        Assert.Equal(new DateTime(2026, 3, 1), ClerkAgendaRules.NoticeDeadline(meeting, 14));
        // A negative notice count cannot put the deadline after the meeting; the meeting day
        // itself comes back.
        Assert.Equal(meeting.Date, ClerkAgendaRules.NoticeDeadline(meeting, -3));
        // A March meeting reports on the month before it, given as its first day, 1 February.
        Assert.Equal(new DateTime(2026, 2, 1), ClerkAgendaRules.FinancialMonth(meeting));
    }

    [Fact]
    public void Clerk_suggests_calendar_events_as_meetings_by_the_longest_matching_kind()
    {
        var today = new DateTime(2026, 4, 1);
        // Both kinds' entries match "Quarterly Business Meeting", but the business entry "business
        // meeting" is longer than the deacons' entry "meeting".
        var business = new ClerkAgendaRules.CalendarKind { TypeId = 1, Code = "business", Entries = new[] { "business meeting" } };
        var deacons = new ClerkAgendaRules.CalendarKind { TypeId = 2, Code = "deacons", Entries = new[] { "meeting" } };
        // Each event tests one filter: "used" is already linked, "far" falls exactly at the
        // horizon, and "past" was yesterday.
        var events = new[]
        {
            new ClerkAgendaRules.CalendarHit { EventId = "b", When = today.AddDays(10), Title = "Quarterly Business Meeting" },
            new ClerkAgendaRules.CalendarHit { EventId = "a", When = today.AddDays(3), Title = "Deacons meeting" },
            new ClerkAgendaRules.CalendarHit { EventId = "used", When = today.AddDays(4), Title = "Business meeting" },
            new ClerkAgendaRules.CalendarHit { EventId = "far", When = today.AddDays(ClerkAgendaRules.CalendarHorizonDays), Title = "Business meeting" },
            new ClerkAgendaRules.CalendarHit { EventId = "past", When = today.AddDays(-1), Title = "Business meeting" }
        };

        // The deacons kind is listed first, so if "b" goes to business, the longest match has
        // beaten list order; "used" is passed in as already taken.
        List<ClerkAgendaRules.CalendarSuggestion> suggestions = ClerkAgendaRules.SuggestMeetings(events, new[] { deacons, business }, new[] { "used" }, today);

        // Only a (day 3) and b (day 10) remain, in date order; the event at exactly
        // CalendarHorizonDays days is dropped along with the past and used ones.
        Assert.Equal(new[] { "a", "b" }, suggestions.Select(s => s.Event.EventId));
        // The second suggestion, b, is filed under the business kind.
        Assert.Equal("business", suggestions[1].Kind.Code);
    }

    // --- Wall calendar: the calendar display role --------------------------------------------------

    [Fact]
    public void Calendar_role_opens_the_wall_calendar_once_and_keeps_it_open_without_a_display_setup()
    {
        // This PC has no display setup, as when the role is started by hand.
        Assert.False(File.Exists(ThisPcDisplaysStore.DefaultPath()));
        // The property handle is kept so the finally block can set the static IsCalendarRole back
        // to false, which keeps later facts in this process out of the calendar role.
        var role = typeof(PcDisplayHost).GetProperty(nameof(PcDisplayHost.IsCalendarRole))!;
        // The same arguments a role launch passes: --display-role Calendar.
        PcDisplayHost.RememberArguments(new[] { "--display-role", "Calendar" });
        try
        {
            // Making the context with true is expected to open the wall calendar at once, with no
            // display setup on disk.
            using var context = new PcDisplayRoleContext(true);
            Assert.True(WallCalendarHost.IsOpen);
            // Refresh is private, so reflection fetches it and calls it the way the context's own
            // check would.
            var refresh = typeof(PcDisplayRoleContext).GetMethod("Refresh", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!;
            // The next check leaves it open; once closed, it is not opened again.
            refresh.Invoke(context, null);
            // A further check leaves the open calendar alone instead of opening a second one.
            Assert.True(WallCalendarHost.IsOpen);
            // Once the calendar has been closed, a later Refresh must not reopen it.
            WallCalendarHost.Close();
            refresh.Invoke(context, null);
            Assert.False(WallCalendarHost.IsOpen);
        }
        finally
        {
            // Closing it again here means a failed assertion cannot leave the form open for other
            // facts.
            WallCalendarHost.Close();
            role.SetValue(null, false);
        }
    }

    [Fact]
    public void Clerk_sign_in_header_whose_check_starts_with_C_is_read_back()
    {
        // Layout 19, meeting 199, page 1 front sums to check C0: "SW|L19M199P1SF|CC0".
        string code = ClerkRollRules.SideCode(19, 199, 1, true);
        // The code itself is the failure message, so a mismatch shows what was produced; 199 is
        // the meeting the code must belong to.
        Assert.True(ClerkRollRules.TryMatch(code, 199, out int layoutId, out int page, out bool front, out _), code);
        Assert.Equal((19, 1, true), (layoutId, page, front));
    }
}

// The facility map placer edits copies of the pins; a click on the picture moves the active pin.
public class CalendarMapPlacerTests
{
    [Fact]
    public void Map_placer_moves_the_active_pin_and_leaves_the_callers_pins_alone()
    {
        // The 200 by 100 picture matches the canvas size set below, so a click maps to fractions
        // without any scaling.
        using var picture = new Bitmap(200, 100);
        // These are the caller's pins: Sanctuary is already placed at 0.1, 0.1, and Fellowship
        // Hall has no coordinates yet.
        var mine = new List<FacilityMapPin>
        {
            new FacilityMapPin { Id = 1, Label = "Sanctuary", X = 0.1, Y = 0.1 },
            new FacilityMapPin { Id = 2, Label = "Fellowship Hall" }
        };
        // The placer is opened with pin 2, Fellowship Hall, which the click is expected to move.
        using var placer = new FormFacilityMapPlacer("Fellowship Hall", "Click where it is.", picture, mine, 2);
        var canvas = (FacilityMapCanvas)placer.Controls.Find("CanvasMapPlacer", true).Single();
        // Undocking the canvas and giving it a fixed 200 by 100 size provide known dimensions for
        // the coordinate arithmetic.
        canvas.Dock = DockStyle.None;
        canvas.Size = new Size(200, 100);

        // OnMouseClick is protected on Control, so reflection raises the click without the form
        // being shown.
        var click = typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!;
        // This is a left click at (150, 25) in canvas pixels.
        click.Invoke(canvas, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 150, 25, 0) });

        FacilityMapPin placed = placer.Pins.Single(p => p.Id == 2);
        // 150 / 200 = 0.75 across and 25 / 100 = 0.25 down, compared to three decimal places.
        Assert.Equal(0.75, placed.X!.Value, 3);
        Assert.Equal(0.25, placed.Y!.Value, 3);
        // The other pin keeps its place at 0.1.
        Assert.Equal(0.1, placer.Pins.Single(p => p.Id == 1).X);
        // The list passed in is unchanged and its Fellowship Hall entry is still unplaced, so the
        // placer worked on copies.
        Assert.False(mine[1].IsPlaced);
    }
}

// The wall calendar's week names the day under each column; a crowded day's "+N" lists the day.
public class CalendarWallTests
{
    [Fact]
    public void Wall_calendar_week_names_the_day_under_each_column_and_a_crowded_days_plus_lists_the_day()
    {
        // A fixed window size makes the cell layout, and with it the number of lines a day can
        // show, the same on every run.
        using var calendar = new FormWallCalendar { Size = new Size(1400, 900) };
        var day = new DateTime(2027, 1, 14);
        // Five events on 14 January 2027, one an hour from 9:00 to 13:00, crowd that day.
        var events = Enumerable.Range(0, 5).Select(i => new EventsDatabase.WholeChurchEvent { EventName = "Event " + i, StartDateTime = day.AddHours(9 + i) }).ToList();
        var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        // Open gives the form a finished load marked Read for the range that
        // WallCalendarRange.View returns, then calls the private ShowView, so no database is
        // needed.
        void Open(bool week, DateTime anchor)
        {
            var (from, to) = WallCalendarRange.View(week, anchor);
            calendar.UseReady(new FormWallCalendar.EventLoad { WeekView = week, Anchor = anchor, From = from, To = to, Events = events, Read = true });
            typeof(FormWallCalendar).GetMethod("ShowView", flags)!.Invoke(calendar, new object[] { week, anchor });
        }

        // A week starts on its anchor, a Friday here.
        Open(true, new DateTime(2027, 1, 1));
        // TableDayNames is looked up once, and the same control is read again after the month view
        // is drawn.
        Control names = calendar.Controls.Find("TableDayNames", false).Single();
        // In the week view, column 0 is Friday, the anchor's weekday, and column 2 is Sunday.
        Assert.Equal(Strings.WallCalendar_LabelFri_Text, names.Controls[0].Text);
        Assert.Equal(Strings.WallCalendar_LabelSun_Text, names.Controls[2].Text);

        // The month shows four lines, the last "+2"; a tap on it lists all five.
        Open(false, new DateTime(2027, 1, 1));
        // In the month view the first column is Sunday, whatever the anchor.
        Assert.Equal(Strings.WallCalendar_LabelSun_Text, names.Controls[0].Text);
        // Each day cell carries its date in Tag, and the cell for the 14th is picked by it.
        Control cell = calendar.Controls.Find("TableDays", false).Single().Controls.Cast<Control>().Single(c => (DateTime)c.Tag == day);
        // One text line's height in the cell's font, measured on "Ag" so that ascender and
        // descender both count.
        int line = TextRenderer.MeasureText("Ag", cell.Font).Height;
        // The click lands half a line into the band that starts four line heights below the top
        // padding, where the "+2" line is taken to be.
        typeof(FormWallCalendar).GetMethod("CellClicked", flags)!.Invoke(calendar, new object[] { cell, day, new Point(10, cell.Padding.Top + line * 4 + line / 2) });
        // The day list form is read from the private _day field, and the using disposes it at the
        // end.
        using var list = (Form)typeof(FormWallCalendar).GetField("_day", flags)!.GetValue(calendar)!;
        // The list holds all five events, not only the ones the cell had room for.
        Assert.Equal(5, ((ListView)list.Controls.Find("ListViewEvents", false).Single()).Items.Count);
    }
}

// The calendar jobs that store rows, run on a database of their own on this machine's MariaDB.
[Collection("Church database")]
public class CalendarDatabaseTests
{
    [Fact]
    public void Church_events_are_saved_listed_and_shown_on_the_wall_calendar_and_the_same_name_and_start_is_refused()
    {
        // FreshDatabase returns a connection string for a newly made database with this name; the
        // finally block drops it even when an assertion fails.
        string connection = FreshDatabase("prinezo_test_calendar_events");
        try
        {
            // UseConnection points the program's database classes at the scratch database until
            // the scope is disposed.
            using (PrineZoDatabase.UseConnection(connection))
            {
                // The events table links to the facility and people tables that start-up makes first.
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                // Both events start at 18:00 on 10 January 2027.
                var start = new DateTime(2027, 1, 10, 18, 0, 0);
                // A new event is saved with id 0, and the call returns its new id.
                int potluck = EventsDatabase.Instance.SaveChurchEventDetails(0, "Winter Potluck", start, start.AddHours(2), "Fellowship Hall", null, true);
                int choir = EventsDatabase.Instance.SaveChurchEventDetails(0, "Choir Practice", start, start.AddHours(1), "", null, false);
                // Ids rise in the order the events were saved.
                Assert.True(potluck > 0 && choir > potluck);
                // An event with the potluck's name and start is refused with -2, even though its
                // end differs.
                Assert.Equal(-2, EventsDatabase.Instance.SaveChurchEventDetails(0, "Winter Potluck", start, start.AddHours(1), "", null, false));
                // Renaming an event onto itself is no clash.
                Assert.Equal(potluck, EventsDatabase.Instance.SaveChurchEventDetails(potluck, "Winter Potluck", start, start.AddHours(3), "Fellowship Hall", null, true));

                var stored = EventsDatabase.Instance.GetAllEvents();
                // The names are sorted here because only the set of events is checked, not the
                // order of the listing.
                Assert.Equal(new[] { "Choir Practice", "Winter Potluck" }, stored.Select(e => e.EventName).OrderBy(n => n));
                Assert.Equal(start, stored.Single(e => e.EventName == "Winter Potluck").StartDateTime);

                // The wall calendar shows them in the month around them, not in a later week.
                FormWallCalendar.EventLoad month = FormWallCalendar.ReadEvents(false, new DateTime(2027, 1, 1));
                // Reading the month around 1 January 2027 completes and returns both events that
                // start at 18:00 on the 10th.
                Assert.True(month.Read);
                Assert.Equal(2, month.Events.Count(e => e.StartDateTime == start));
                // The week from 11 January starts the day after both events, so it holds none.
                Assert.Empty(FormWallCalendar.ReadEvents(true, new DateTime(2027, 1, 11)).Events);
            }
        }
        finally
        {
            // The scratch database is dropped whatever happened above.
            DropDatabase(connection);
        }
    }

    [Fact]
    public void Year_plan_item_is_saved_as_a_draft_listed_with_its_cost_and_a_stale_save_is_a_conflict()
    {
        string connection = FreshDatabase("prinezo_test_calendar_year_plan");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                // The item asks for Approved, but a first save is expected to store it as Draft.
                var item = new YearPlanItemModel
                {
                    PlanYear = 2027, Title = "Spring Retreat", Ministry = "Youth", Status = "Approved",
                    StartsAt = new DateTime(2027, 4, 9, 17, 0, 0), EndsAt = new DateTime(2027, 4, 11, 12, 0, 0), PlannedCost = 1250.50m,
                };
                // SaveItem takes the item, the version it was read at (0 for a new item), a user
                // id and a user name; saved.Code is the failure message.
                YearPlanActionResult saved = YearPlanDatabase.Instance.SaveItem(item, 0, 1, "admin");
                Assert.True(saved.Ok, saved.Code);
                Assert.Equal("Draft", saved.Stored.Status);
                // A second item with no ministry and no cost also saves.
                Assert.True(YearPlanDatabase.Instance.SaveItem(new YearPlanItemModel { PlanYear = 2027, Title = "VBS", StartsAt = new DateTime(2027, 7, 12, 9, 0, 0), EndsAt = new DateTime(2027, 7, 12, 12, 0, 0) }, 0, 1, "admin").Ok);

                List<YearPlanItemModel> listed = YearPlanDatabase.Instance.ListItems(2027);
                Assert.Equal(new[] { "Spring Retreat", "VBS" }, listed.Select(i => i.Title).OrderBy(t => t));
                YearPlanItemModel retreat = listed.Single(i => i.Title == "Spring Retreat");
                // The decimal cost comes back exactly as 1250.50.
                Assert.Equal(1250.50m, retreat.PlannedCost);

                retreat.Notes = "Cabins booked";
                // This save passes the RowVersion just listed, so it succeeds.
                Assert.True(YearPlanDatabase.Instance.SaveItem(retreat, retreat.RowVersion, 1, "admin").Ok);
                retreat.Notes = "Someone else's older copy";
                // A version below the one that was read models an older copy; the result flags a
                // conflict and carries the stored row so both versions can be shown.
                YearPlanActionResult stale = YearPlanDatabase.Instance.SaveItem(retreat, retreat.RowVersion - 1, 2, "pastor");
                Assert.True(stale.Conflict);
                // The stored notes are the ones from the successful save, not the stale text.
                Assert.Equal("Cabins booked", stale.Stored.Notes);

                // A nameless item never reaches the database.
                Assert.Equal("NeedTitle", YearPlanDatabase.Instance.SaveItem(new YearPlanItemModel { PlanYear = 2027, StartsAt = item.StartsAt, EndsAt = item.EndsAt }, 0, 1, "admin").Code);
            }
        }
        finally
        {
            // The scratch database is dropped whatever happened above.
            DropDatabase(connection);
        }
    }

    [Fact]
    public void Clerk_meeting_is_saved_for_a_signed_in_admin_and_listed_but_not_without_a_kind()
    {
        string connection = FreshDatabase("prinezo_test_calendar_clerk");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                // ApplyStartupSchema builds the start-up tables first; the meeting kind read below
                // is expected to exist after it.
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                // The church's administrator, signed in as the sign-in screen leaves them.
                Security.UserContext.Set(new Security.CurrentUser(1, 0, "clerk.admin", null, "Administrator", true, new List<ViewModels.UserManagerViewModel.ModulePermissionItem>()));
                // The user context is static, so the inner finally clears it whatever the outcome.
                try
                {
                    var clerk = ClerkDocumentsDatabase.Instance;
                    // A meeting without a kind is refused, and the out key names the message
                    // resource that explains why.
                    Assert.False(clerk.SaveMeeting(new ClerkMeetingEdit { MeetingDate = new DateTime(2027, 2, 7) }, out string key, out _));
                    Assert.Equal("ClerkMeet_NeedKind", key);

                    // This is the first meeting kind that start-up provides.
                    ClerkDocumentTypeRow kind = clerk.ListTypes().First(t => t.IsMeetingKind);
                    var edit = new ClerkMeetingEdit { KindTypeId = kind.TypeId, MeetingDate = new DateTime(2027, 2, 7), StartTime = new TimeSpan(18, 30, 0), Place = "Fellowship Hall", Title = "February business meeting" };
                    // The key is the failure message; first receives the new meeting id.
                    Assert.True(clerk.SaveMeeting(edit, out key, out int first), key);
                    // Start time and title are optional: the March meeting has neither.
                    Assert.True(clerk.SaveMeeting(new ClerkMeetingEdit { KindTypeId = kind.TypeId, MeetingDate = new DateTime(2027, 3, 7), Place = "Chapel" }, out key, out int second), key);

                    // A null filter lists every meeting.
                    List<ClerkMeetingRow> meetings = clerk.ListMeetings(null);
                    Assert.Equal(new[] { first, second }, meetings.Select(m => m.MeetingId).OrderBy(id => id));
                    ClerkMeetingRow february = meetings.Single(m => m.MeetingId == first);
                    Assert.Equal("Fellowship Hall", february.Place);
                    // The start time comes back unchanged as 18:30.
                    Assert.Equal(new TimeSpan(18, 30, 0), february.StartTime);
                }
                finally
                {
                    // Clearing the static user keeps later facts from running as this
                    // administrator.
                    Security.UserContext.Clear();
                }
            }
        }
        finally
        {
            DropDatabase(connection);
        }
    }

    [Fact]
    public void Confirming_a_stored_motion_on_the_close_tab_files_it_on_the_agenda_item_picked_there()
    {
        string connection = FreshDatabase("prinezo_test_calendar_close_confirm");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                Security.UserContext.Set(new Security.CurrentUser(1, 0, "clerk.admin", null, "Administrator", true, new List<ViewModels.UserManagerViewModel.ModulePermissionItem>()));
                try
                {
                    var clerk = ClerkDocumentsDatabase.Instance;
                    ClerkDocumentTypeRow kind = clerk.ListTypes().First(t => t.IsMeetingKind);
                    // The meeting is stored first, so the agenda and motion have something to
                    // attach to.
                    Assert.True(clerk.SaveMeeting(new ClerkMeetingEdit { KindTypeId = kind.TypeId, MeetingDate = new DateTime(2027, 2, 7), Place = "Chapel" }, out string key, out int meeting), key);
                    // Two manual agenda items give the combo a second place to file the motion.
                    Assert.True(clerk.AddManualAgendaItem(meeting, "Roof repair"));
                    Assert.True(clerk.AddManualAgendaItem(meeting, "Parking lot"));
                    List<ClerkAgendaItemRow> agenda = clerk.ListMeetingAgenda(meeting);
                    int roof = agenda.Single(i => i.Title == "Roof repair").ItemId;
                    int parking = agenda.Single(i => i.Title == "Parking lot").ItemId;
                    // The motion is stored unconfirmed under Roof repair, and its id comes back
                    // through motion.
                    Assert.True(clerk.SaveMotion(new ClerkMotionEdit { MeetingId = meeting, AgendaItemId = roof, OriginalText = "Move to fix the roof", Confirmed = false }, out int motion));

                    // The clerk picks the stored suggestion, moves it to the parking lot in the combo and confirms.
                    using var form = new FormClerkDocuments();
                    var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                    // The form's meeting is set through its private field, and ReloadClose fills
                    // the close tab from that meeting.
                    typeof(FormClerkDocuments).GetField("_editingMeetingId", flags)!.SetValue(form, meeting);
                    typeof(FormClerkDocuments).GetMethod("ReloadClose", flags)!.Invoke(form, null);
                    var suggestions = (ListBox)form.Controls.Find("ListCloseSuggestions", true).Single();
                    // The stored suggestion is found in the list by its text.
                    suggestions.SelectedIndex = suggestions.Items.Cast<object>().ToList().FindIndex(o => o.ToString()!.Contains("Move to fix the roof"));
                    var items = (ComboBox)form.Controls.Find("ComboCloseItem", true).Single();
                    // The combo is moved to Parking lot before confirming.
                    items.SelectedIndex = items.Items.Cast<object>().ToList().FindIndex(o => o.ToString()!.Contains("Parking lot"));
                    // The private click handler is called directly, with the form as sender.
                    typeof(FormClerkDocuments).GetMethod("ButtonCloseConfirm_Click", flags)!.Invoke(form, new object[] { form, EventArgs.Empty });

                    ClerkMotionRow confirmed = clerk.ListMeetingMotions(meeting).Single(m => m.MotionId == motion);
                    Assert.True(confirmed.Confirmed);
                    // Confirming files the motion under the item picked in the combo, Parking lot,
                    // not the Roof repair it was stored under.
                    Assert.Equal(parking, confirmed.AgendaItemId);
                }
                finally
                {
                    Security.UserContext.Clear();
                }
            }
        }
        finally
        {
            DropDatabase(connection);
        }
    }

    [Fact]
    public void Birthday_backfill_links_names_across_the_people_and_birthdays_collations_of_a_unicode_church_database()
    {
        string connection = FreshDatabase("prinezo_test_calendar_person_link");
        try
        {
            // The program's local setup makes the church database utf8mb4_unicode_ci, while the
            // people table names only its character set and so gets that set's own collation.
            Run(connection, "ALTER DATABASE `prinezo_test_calendar_person_link` COLLATE utf8mb4_unicode_ci");
            // The collation is changed before any table exists, so tables made afterwards can pick
            // up the new database default.
            using (PrineZoDatabase.UseConnection(connection))
            {
                // Families come first, since the people rows carry FamilyId 1.
                FamilyDatabase.Instance.CreateFamiliesTableWithoutHeadFk();
                PeopleDatabase.Instance.CreatePeopleTable();
                Run(connection, "INSERT INTO families (FamilyName) VALUES ('Abernathy')");
                Run(connection, "INSERT INTO people (FamilyId, FirstName, LastName) VALUES (1, 'Ruth', 'Abernathy'), (1, 'Tom', 'Abernathy')");
                // The birthdays table as PrineZoDatabase.CreateBirthdaysTable makes it, with rows
                // already in it before the first link job runs. Every row finds its person, so no
                // "unlinked" prompt waits for a click.
                Run(connection, "CREATE TABLE birthdays (id INT AUTO_INCREMENT PRIMARY KEY, first_name VARCHAR(255), last_name VARCHAR(255), birth_date DATETIME, include_in_calendar BOOLEAN)");
                // The birthday names differ from the people rows in spacing and case: " ruth" and
                // "ABERNATHY".
                Run(connection, "INSERT INTO birthdays (first_name, last_name) VALUES (' ruth', 'ABERNATHY'), ('Tom', 'Abernathy')");
                // The two tables' collations must differ, or this fact would not cover comparing
                // names across them.
                Assert.NotEqual(Scalar(connection, "SELECT TABLE_COLLATION FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'people'"),
                    Scalar(connection, "SELECT TABLE_COLLATION FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'birthdays'"));

                // A fresh instance, so no earlier test's "already linked" flag stands in the way.
                new PrineZoDatabase().EnsureBirthdayPersonLink();

                // schema_once holds exactly one row for the birthdays_person_id job once the link
                // has run.
                Assert.Equal("1", Scalar(connection, "SELECT COUNT(*) FROM schema_once WHERE job_name = 'birthdays_person_id'"));
                // The rows get person ids 1 and 2 in id order, so the match ignored the leading
                // space and the case.
                Assert.Equal("1,2", Scalar(connection, "SELECT GROUP_CONCAT(person_id ORDER BY id) FROM birthdays"));
            }
        }
        finally
        {
            DropDatabase(connection);
        }
    }

    [Fact]
    public void Approving_a_room_request_without_the_public_calendar_is_recorded_even_in_an_older_history_table()
    {
        string connection = FreshDatabase("prinezo_test_calendar_reservation");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                // Start-up tables give the reservation tables the families, people, users and
                // facilities they refer to.
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                var reservations = new ReservationsDatabase();
                // The reservation tables are made once in their current form.
                reservations.CreateReservationTables();
                // A history table made before approval recorded a skipped calendar step.
                Run(connection, "ALTER TABLE facility_reservation_audit MODIFY action ENUM('Created','Updated','Approved','Rejected','Cancelled','CalendarSynced','CalendarSyncFailed') NOT NULL");
                // Making the tables again over the narrowed audit column is expected to put
                // CalendarSkipped back in its list.
                reservations.CreateReservationTables();
                // COLUMN_TYPE holds the full ENUM definition, so a plain substring test finds the
                // value.
                Assert.Contains("'CalendarSkipped'", Scalar(connection, "SELECT COLUMN_TYPE FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'facility_reservation_audit' AND COLUMN_NAME = 'action'"));

                // A family, a person, a user and a facility give the request a requester, a
                // signed-in user and a space.
                Run(connection, "INSERT INTO families (FamilyName) VALUES ('Office')");
                Run(connection, "INSERT INTO people (FamilyId, FirstName, LastName) VALUES (1, 'Office', 'Admin')");
                Run(connection, "INSERT INTO users (person_id, username, password_salted_hash) VALUES (1, 'office.admin', 'x')");
                Run(connection, "INSERT INTO facilities (facility_name) VALUES ('Annex')");
                Security.UserContext.Set(new Security.CurrentUser(1, 1, "office.admin", null, "Administrator", true, new List<ViewModels.UserManagerViewModel.ModulePermissionItem>()));
                try
                {
                    // FacilityId 1 is the Annex inserted above.
                    var request = new ReservationsDatabase.FacilityReservation
                    {
                        Title = "Youth Lock-in", StartDateTime = new DateTime(2027, 3, 5, 18, 0, 0), EndDateTime = new DateTime(2027, 3, 5, 22, 0, 0),
                        RequestedByPersonId = 1, ContactName = "Office Admin",
                        Spaces = new List<ReservationsDatabase.FacilityReservationSpace> { new ReservationsDatabase.FacilityReservationSpace { FacilityId = 1 } },
                    };
                    // The task is waited on synchronously with GetAwaiter().GetResult(); the
                    // message is shown if the result is not Saved.
                    var saved = FacilityReservationWorkflow.SaveAsync(request, new ReservationsDatabase.FacilityReservation(), true, false).GetAwaiter().GetResult();
                    Assert.True(saved.Result == FacilityReservationWorkflow.SaveResult.Saved, saved.Message);
                    // The request ends up in the Approved list.
                    Assert.Equal("Youth Lock-in", reservations.GetByStatus("Approved").Single().Title);
                    // The audit holds Created and then CalendarSkipped, in audit id order.
                    Assert.Equal("Created,CalendarSkipped", Scalar(connection, "SELECT GROUP_CONCAT(action ORDER BY audit_id) FROM facility_reservation_audit"));
                }
                finally
                {
                    Security.UserContext.Clear();
                }
            }
        }
        finally
        {
            DropDatabase(connection);
        }
    }

    [Fact]
    public void Serving_schedule_keeps_one_role_per_name_lists_the_slot_and_its_server_and_refuses_a_blank_role()
    {
        string connection = FreshDatabase("prinezo_test_calendar_serving");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                Run(connection, "INSERT INTO families (FamilyName) VALUES ('Abernathy')");
                Run(connection, "INSERT INTO people (FamilyId, FirstName, LastName) VALUES (1, 'Ruth', 'Abernathy')");
                var serving = ServingDatabase.Instance;
                // A blank role name is refused with 0.
                Assert.Equal(0, serving.AddRole("   "));
                int usher = serving.AddRole("Usher");
                Assert.True(usher > 0);
                // " Usher " is trimmed and matched, so the existing id comes back instead of a
                // duplicate role.
                Assert.Equal(usher, serving.AddRole(" Usher "));
                // A new name gets a later id.
                Assert.True(serving.AddRole("Greeter") > usher);

                // A date a week ahead keeps the slot among the upcoming ones on whatever day the
                // fact runs.
                DateTime sunday = DateTime.Today.AddDays(7);
                // After the date come the time text, a blank entry and null.
                int slot = serving.AddSlot(usher, sunday, "9:00 AM", " ", null);
                Assert.True(slot > 0);
                // Person 1 is Ruth.
                Assert.True(serving.AssignPerson(slot, 1));
                // The slot's text is the date as yyyy-MM-dd, the time, two spaces and the role
                // name.
                Assert.Equal(sunday.ToString("yyyy-MM-dd") + " 9:00 AM  Usher", serving.ListUpcomingSlots().Single(s => s.SlotId == slot).ToString());
                // A new assignment reads as Pending.
                Assert.Equal("Ruth Abernathy: Pending", serving.ListAssignments(slot).Single().ToString());
            }
        }
        finally
        {
            DropDatabase(connection);
        }
    }

    [Fact]
    public void Floor_plan_is_renamed_and_repictured_and_deleting_it_unpins_its_rooms_while_the_floor_count_is_kept_in_range()
    {
        string connection = FreshDatabase("prinezo_test_calendar_floor_plans");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                var facilities = new FacilitiesDatabase();
                facilities.CreateFacilityRoomsTable();
                Run(connection, "INSERT INTO facilities (facility_name) VALUES ('Annex')");
                Run(connection, "INSERT INTO facilities_rooms (facility_id, room_name) VALUES (1, 'Nursery')");
                // Both ids are 1 because each table got exactly one row.
                int hall = 1, room = 1;
                // Any bytes will do for the picture; the rename below corrects "Uper".
                int plan = facilities.AddFloorPlan(hall, "Uper", new byte[] { 1 });
                // The room is pinned at the middle of the plan.
                Assert.True(facilities.SaveRoomPin(room, plan, 0.5, 0.5));

                Assert.True(facilities.RenameFloorPlan(plan, "Upper"));
                Assert.True(facilities.ReplaceFloorPlanPicture(plan, new byte[] { 2, 3 }));
                FacilitiesDatabase.FloorPlan stored = facilities.GetFloorPlans(hall).Single();
                Assert.Equal("Upper", stored.FloorName);
                // The picture bytes are replaced as a whole.
                Assert.Equal(new byte[] { 2, 3 }, stored.Picture);

                // Deleting the plan leaves the facility with no plans.
                Assert.True(facilities.DeleteFloorPlan(plan));
                Assert.Empty(facilities.GetFloorPlans(hall));
                // After the delete, the room either drops out of the pins or has no X, so it no
                // longer sits on the deleted plan.
                Assert.False(facilities.GetRoomPins(hall).TryGetValue(room, out var pin) && pin.X.HasValue);

                // Floors run 1 to 20; the basement is kept beside them.
                Assert.True(facilities.SaveFacilityFloorSettings(hall, 25, true));
                // The 25 floors asked for come back as 20, the top of the range, while the
                // basement flag is kept.
                Assert.True(facilities.GetFacilityFloorSettings(hall, out int floors, out bool basement));
                Assert.Equal((20, true), (floors, basement));
            }
        }
        finally
        {
            DropDatabase(connection);
        }
    }

    /// <summary>
    /// Opens a connection of its own for every statement, outside the program's UseConnection
    /// scope, and runs SQL that returns no rows.
    /// </summary>
    private static void Run(string connection, string sql)
    {
        using var open = new MySqlConnector.MySqlConnection(connection);
        open.Open();
        new MySqlConnector.MySqlCommand(sql, open).ExecuteNonQuery();
    }

    /// <summary>
    /// Returns the first column of the first row as text; no row or a NULL value becomes an empty
    /// string.
    /// </summary>
    private static string Scalar(string connection, string sql)
    {
        using var open = new MySqlConnector.MySqlConnection(connection);
        open.Open();
        return Convert.ToString(new MySqlConnector.MySqlCommand(sql, open).ExecuteScalar()) ?? string.Empty;
    }

    [Fact]
    public void Every_year_plan_check_and_result_has_words_of_its_own_for_the_screen()
    {
        // Each item fails one rule: blank title; end equal to start; negative cost, where the 2027
        // end is after the default start in year 1; and a staffing line with no role name.
        var failing = new[]
        {
            new YearPlanItemModel { Title = " " },
            new YearPlanItemModel { Title = "A", StartsAt = new DateTime(2027, 1, 1, 10, 0, 0), EndsAt = new DateTime(2027, 1, 1, 10, 0, 0) },
            new YearPlanItemModel { Title = "A", EndsAt = new DateTime(2027, 1, 1), PlannedCost = -1m },
            new YearPlanItemModel { Title = "A", EndsAt = new DateTime(2027, 1, 1), Staffing = new List<YearPlanStaffNeed> { new YearPlanStaffNeed { RoleName = "", Count = 1 } } },
        };
        // ValidateItem is passed as a method group and applied to each item in order.
        var codes = failing.Select(YearPlanRules.ValidateItem).ToList();
        Assert.Equal(new[] { "NeedTitle", "NeedEnd", "NeedCost", "NeedStaff" }, codes);
        // Each rule code, and the result codes Saved, Conflict, RoomBlocked and RemoveBlocked,
        // must map to text other than the code itself.
        foreach (string code in codes.Concat(new[] { "Saved", "Conflict", "RoomBlocked", "RemoveBlocked" }))
            Assert.NotEqual(code, YearPlanMessages.For(code));
    }

    [Fact]
    public void Clerk_sign_in_sheet_printed_and_scanned_gives_its_layout_code_back()
    {
        using System.Drawing.Bitmap scan = PrintedSignInSheet(out _);
        // CodePng cuts the layout code area out of the scan, and ReadBesideTests runs OCR on it.
        string visible = ReadBesideTests(ClerkRollImage.CodePng(scan, out _));
        // The text read must match meeting 41; the text itself is the failure message.
        Assert.True(ClerkRollRules.TryMatch(visible, 41, out int layoutId, out int page, out bool front, out _), visible);
        // Layout 9 as stamped, page 1, front side.
        Assert.Equal((9, 1, true), (layoutId, page, front));
    }

    [Fact]
    public void Clerk_sign_in_sheet_reads_a_written_in_visitor_as_the_name_alone()
    {
        using System.Drawing.Bitmap scan = PrintedSignInSheet(out List<SignInSide> sides);
        // The first write-in slot is where the visitor writes.
        SignInSlot visitor = sides[0].Slots.First(slot => slot.WriteIn);
        // CodePng also returns the sheet's alignment, which maps slot boxes onto the scan.
        ClerkRollImage.CodePng(scan, out SheetAlign align);
        SlotBox box = ClerkRollRules.MappedBox(align, visitor.Column, visitor.Row);
        using (var pen = System.Drawing.Graphics.FromImage(scan))
        using (var hand = new System.Drawing.Font("DejaVu Sans", 16f, System.Drawing.GraphicsUnit.Pixel))
        {
            // The box is filled black with a 5-pixel margin, like a hand-made mark.
            pen.FillRectangle(System.Drawing.Brushes.Black, box.X + 5, box.Y + 5, box.Width - 10, box.Height - 10);
            // The name is drawn 10 pixels to the right of the box in 16-pixel type.
            pen.DrawString("Marguerite Scanvisitor", hand, System.Drawing.Brushes.Black, box.X + box.Width + 10, box.Y + 3);
        }
        // Marks is indexed column * 31 + row, and the filled box must read as present.
        Assert.Equal(ClerkRollRules.MarkPresent, ClerkRollImage.Read(scan, sides[0], sides[0].Mark).Marks[visitor.Column * 31 + visitor.Row]);
        // LinePng cuts out the line beside the slot, and OCR must return the name alone.
        Assert.Equal("Marguerite Scanvisitor", ReadBesideTests(ClerkRollImage.LinePng(scan, align, visitor.Column, visitor.Row)));
    }

    // A sign-in sheet for one voting member, built and rendered at 120 dpi as the program scans it.
    private static System.Drawing.Bitmap PrintedSignInSheet(out List<SignInSide> sides)
    {
        // A single voting member is enough to produce one side with a write-in slot.
        var people = new[] { new SignInPerson { PersonId = 1, First = "Ada", Last = "Ocrline", Voting = true } };
        // Place lays the people and the default write-in lines out on sides for meeting 41.
        sides = ClerkRollRules.Place(people, 41, ClerkRollRules.DefaultWriteInLines);
        // Stamp writes layout 9 and meeting 41 onto the sides.
        ClerkRollRules.Stamp(sides, 9, 41);
        byte[] pdf = ClerkSignInPdf.Build("Grace Church", "Business meeting", "March 1, 2026", "Hall", sides, System.Globalization.CultureInfo.InvariantCulture);
        // Pdfium loads the PDF straight from memory.
        using var document = PdfiumViewer.PdfDocument.Load(new MemoryStream(pdf));
        // Page 0 is rendered at 120 dpi in both directions and copied into a Bitmap the caller
        // owns, while the document itself is disposed.
        return new System.Drawing.Bitmap(document.Render(0, 120f, 120f, PdfiumViewer.PdfRenderFlags.None));
    }

    // Under the console runner the program's folder is the runner's: tessdata/ is beside the tests.
    private static string ReadBesideTests(byte[] png)
    {
        // The old base directory is kept so it can be restored.
        object before = AppDomain.CurrentDomain.GetData("APP_CONTEXT_BASE_DIRECTORY");
        // The directory is set to the test assembly's folder, with a trailing slash.
        AppDomain.CurrentDomain.SetData("APP_CONTEXT_BASE_DIRECTORY", Path.GetDirectoryName(typeof(ClerkRollOcr).Assembly.Location) + "/");
        // The finally restores it even if OCR throws, so later facts see the runner's own folder
        // again.
        try { return ClerkRollOcr.Read(png); }
        finally { AppDomain.CurrentDomain.SetData("APP_CONTEXT_BASE_DIRECTORY", before); }
    }

    [Fact]
    public void Whole_church_event_without_an_end_is_listed_on_its_own_day_only()
    {
        string connection = FreshDatabase("prinezo_test_calendar_open_ended_event");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                EventsDatabase.Instance.CreateChurchEventsTable();
                // The event has a start and no end.
                Run(connection, "INSERT INTO church_events (event_name, start_datetime, end_datetime) VALUES ('Potluck', '2026-01-04 12:00:00', NULL)");
                // A range of just 4 January finds it.
                Assert.Equal("Potluck", EventsDatabase.Instance.ListWholeChurchEvents(new DateTime(2026, 1, 4), new DateTime(2026, 1, 4)).Single().EventName);
                // A March range does not, so an event without an end is not stretched over later
                // days.
                Assert.Empty(EventsDatabase.Instance.ListWholeChurchEvents(new DateTime(2026, 3, 1), new DateTime(2026, 3, 31)));
            }
        }
        finally
        {
            DropDatabase(connection);
        }
    }

    [Fact]
    public void Conference_minutes_keep_an_audio_recording_larger_than_64_KB()
    {
        string connection = FreshDatabase("prinezo_test_calendar_minutes_audio");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                new ConferenceMinutesDatabase().CreateConferenceMinutesTable();
                // 100000 bytes is more than the 65,535 bytes a plain BLOB holds, so keeping it
                // whole needs a larger column type.
                Run(connection, "INSERT INTO conference_minutes (meeting_date, audio_file) VALUES ('2026-03-01', REPEAT('a', 100000))");
                // LENGTH counts bytes, and 100000 shows nothing was cut.
                Assert.Equal("100000", Scalar(connection, "SELECT LENGTH(audio_file) FROM conference_minutes"));
            }
        }
        finally
        {
            DropDatabase(connection);
        }
    }

    [Fact]
    public void Facility_photo_larger_than_64_KB_fits_in_a_table_made_with_plain_blob()
    {
        string connection = FreshDatabase("prinezo_test_calendar_facility_photo");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                var facilities = new FacilitiesDatabase();
                facilities.CreateFacilityRoomsTable();
                // Tables made before the pictures were widened.
                Run(connection, "ALTER TABLE facilities MODIFY facility_photo BLOB");
                // The room photo column is narrowed the same way.
                Run(connection, "ALTER TABLE facilities_rooms MODIFY room_photo BLOB");
                // Making both tables again is expected to widen the narrowed columns.
                facilities.CreateFacilitiesTable();
                facilities.CreateFacilityRoomsTable();
                Run(connection, "INSERT INTO facilities (facility_name, facility_photo) VALUES ('Annex', REPEAT('a', 100000))");
                Run(connection, "INSERT INTO facilities_rooms (facility_id, room_name, room_photo) VALUES (1, 'Nursery', REPEAT('b', 100000))");
                // Both pictures keep all 100000 bytes.
                Assert.Equal("100000", Scalar(connection, "SELECT LENGTH(facility_photo) FROM facilities"));
                Assert.Equal("100000", Scalar(connection, "SELECT LENGTH(room_photo) FROM facilities_rooms"));
            }
        }
        finally
        {
            DropDatabase(connection);
        }
    }

    [Fact]
    public void Saving_the_agenda_settings_keeps_the_template_stored_for_the_first_meeting_kind()
    {
        string connection = FreshDatabase("prinezo_test_calendar_kind_template");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                Security.UserContext.Set(new Security.CurrentUser(1, 0, "clerk.admin", null, "Administrator", true, new List<ViewModels.UserManagerViewModel.ModulePermissionItem>()));
                try
                {
                    var clerk = ClerkDocumentsDatabase.Instance;
                    List<ClerkAgendaTemplateRow> templates = clerk.ListAgendaTemplates();
                    // A second template is needed: the existing second one if there is one,
                    // otherwise a copy of the first named "Short agenda".
                    int other = templates.Count > 1 ? templates[1].TemplateId : clerk.CopyAgendaTemplate(templates[0].TemplateId, "Short agenda");
                    // The first active meeting kind is the one the settings screen is expected to
                    // show.
                    ClerkDocumentTypeRow kind = clerk.ListTypes().First(t => t.IsMeetingKind && t.IsActive);
                    // The kind is tied to the other template before the settings are opened.
                    Assert.True(clerk.SetKindTemplate(kind.TypeId, other));

                    // Settings opened, only the notice days changed, then saved.
                    using var settings = new ClerkDocumentsSettingsControl();
                    // Reload fills the settings from the database.
                    settings.Reload();
                    ((NumericUpDown)settings.Controls.Find("NumericNoticeDays", true).Single()).Value = 9;
                    // Saving with only the notice days changed must not reset the kind's template.
                    typeof(ClerkDocumentsSettingsControl).GetMethod("ButtonSaveAgenda_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(settings, new object[] { settings, EventArgs.Empty });
                    // The kind still points at the template set above.
                    Assert.Equal(other, clerk.ReadKindTemplate(kind.TypeId));
                }
                finally
                {
                    Security.UserContext.Clear();
                }
            }
        }
        finally
        {
            DropDatabase(connection);
        }
    }
}

// Screens of the clerk and the website plug-in, drawn as Mono draws them.
public class CalendarClerkScreenTests
{
    [Fact]
    public void Every_clerk_month_calendar_draws_its_day_numbers()
    {
        using var clerk = new FormClerkDocuments();
        using var settings = new ClerkDocumentsSettingsControl();
        // Every control on both screens, nested ones included, is searched for MonthCalendar, and
        // six are expected.
        var calendars = new Control[] { clerk, settings }.SelectMany(All).OfType<MonthCalendar>().ToList();
        Assert.Equal(6, calendars.Count);
        foreach (MonthCalendar calendar in calendars)
        {
            calendar.Parent!.Controls.Remove(calendar);   // Mono draws only a control that is not hidden in an unshown form
            // The bitmap matches the calendar's own size.
            using var shot = new Bitmap(calendar.Width, calendar.Height);
            calendar.DrawToBitmap(shot, new Rectangle(Point.Empty, calendar.Size));
            // The day rows lie between the month bar and the today line: dark digits must be there.
            bool digits = Enumerable.Range(0, shot.Width).Any(x => Enumerable.Range(shot.Height / 3, shot.Height / 3).Any(y => shot.GetPixel(x, y).GetBrightness() < 0.3f));
            // The middle third of the height must hold at least one pixel darker than brightness
            // 0.3.
            Assert.True(digits, calendar.Name + " drew no day numbers");
        }
    }

    [Fact]
    public void The_plugin_steps_wrap_a_long_paragraph_inside_the_column()
    {
        using var form = new FormInstallWebsitePlugin();
        Control what = form.Controls.Find("LabelWhatBody", true).Single();
        Control why = form.Controls.Find("LabelWhyBody", true).Single();
        // The paragraph stays inside its parent's width.
        Assert.True(what.Right <= what.Parent!.Width);
        // It must be taller than the short label, which shows that it wrapped onto more lines.
        Assert.True(what.Height > why.Height, "the long paragraph kept one line: " + what.Height);
    }

    /// <summary>
    /// Depth first: each child comes before its own children, found recursively.
    /// </summary>
    private static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
}
