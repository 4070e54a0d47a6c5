/*
 * Tests that pin down the rules behind the children, Sunday School, VBS, scheduling, prayer and
 * benevolence screens. Pure rule tests call the static rule classes with literal inputs and check
 * the results. Database tests run against a scratch database that ScratchDatabase or
 * LocalScratchDatabase creates, and they leave it through a using scope. PrineZoDatabase.Instance
 * is shared by every test and keeps private "table ready" flags, so several tests reset those
 * flags by reflection before and after their own database. Form tests reach private fields and
 * handlers through reflection, and WinForms timers close the modal notices that would otherwise
 * block the test thread.
 */
using Xunit;

namespace PrineZo.Tests;

// Children check-in, Sunday School classes, VBS, teams and schedules, prayer requests and
// benevolence: the rules each screen rests on, through the project's own classes.
public class ChildrenTests
{
    // --- Children check-in: phone check-in slips and pickup release -------------------------------

    [Fact]
    public void Phone_check_in_reads_the_slips_the_website_wrote_back()
    {
        // The array holds an object, a bare string and a second object; the count of 2 shows that
        // the non-object element is skipped rather than failing the whole read.
        List<PhoneCheckInSlip> slips = PhoneCheckInRules.ReadSlips(
            "[{\"kind\":\"sunday\",\"childId\":12,\"name\":\" Ada Brooks \",\"pickup\":\"Dana\",\"code\":4711,\"allergies\":\"peanuts\"}," +
            "\"not a slip\",{\"name\":\"Eli\",\"code\":\"88\"}]");
        Assert.Equal(2, slips.Count);
        Assert.Equal(12, slips[0].ChildId);
        // The name's surrounding spaces are trimmed when the slip is read.
        Assert.Equal("Ada Brooks", slips[0].Name);
        // A numeric code is read as its text, so it can become the matching number.
        Assert.Equal("4711", slips[0].Code);
        // A slip without a kind is a Sunday slip, and a child id it does not carry stays 0.
        Assert.Equal("sunday", slips[1].Kind);
        Assert.Equal(0, slips[1].ChildId);
        // Anything unreadable prints nothing.
        Assert.Empty(PhoneCheckInRules.ReadSlips("{\"name\":\"Ada\"}"));
        Assert.Empty(PhoneCheckInRules.ReadSlips("[{\"name\":"));
    }

    [Fact]
    public void Phone_check_in_code_keeps_the_token_out_of_the_server_log_and_stores_only_its_hash()
    {
        // The token goes after the '#', in the fragment, which browsers do not send in the HTTP
        // request, so the server never sees it in a request line.
        string token = PhoneCheckInRules.NewToken();
        Assert.Equal("https://grace.example.org/phone-check-in/#" + token,
            PhoneCheckInRules.PageUrl("https://grace.example.org/", token));
        // A blank site address gives an empty string instead of a half-built address.
        Assert.Equal(string.Empty, PhoneCheckInRules.PageUrl(" ", token));
        // The stored value is a fixed 64-character hash, and two fresh tokens hash differently, so
        // NewToken does not repeat across these calls.
        Assert.Equal(64, PhoneCheckInRules.TokenHash(token).Length);
        Assert.NotEqual(PhoneCheckInRules.TokenHash(token), PhoneCheckInRules.TokenHash(PhoneCheckInRules.NewToken()));
        // With the first flag true and the second false, the check-in code is not shown.
        Assert.False(PhoneCheckInRules.ShouldShow(true, false));
    }

    [Fact]
    public void A_child_is_released_on_the_matching_number_or_an_authorized_name_only()
    {
        string[] authorized = { "Dana  Brooks", "Sam Lee" };
        // The tag " 0042 " is trimmed and read as a number, so its leading zeros drop and it
        // equals the child's matching number 42.
        Assert.True(VbsRules.MayCheckOut(" 0042 ", 42, string.Empty, authorized));
        Assert.True(VbsRules.MayCheckOut("", 42, "dana brooks", authorized));
        // A wrong number and a near-miss name each fail on their own, so neither half can carry
        // the other.
        Assert.False(VbsRules.MayCheckOut("41", 42, "Dan Brooks", authorized));
        // A child with no matching number is never released on a tag.
        Assert.False(VbsRules.MayCheckOut("0", 0, string.Empty, authorized));
    }

    // --- Sunday School classes: which class fits a person -----------------------------------------

    private static readonly ClassAgeOption[] Classes =
    {
        new ClassAgeOption(1, "Young Adults", 18, 29, true, "Room 4", "Ada Okonkwo", null, null, "Sundays 9:30"),
        new ClassAgeOption(2, "Adult Bible Study", 18, 99, true, "Room 12", "Dana Whitfield", null, null, "Sundays 9:30"),
        new ClassAgeOption(3, "Grades 3-5", 6, 12, true, "Room 2", "Sam Lee", "3", "5", "Sundays 9:30"),
        new ClassAgeOption(4, "Closed Class", 18, 29, false, "Room 9", "", null, null, ""),
    };

    [Fact]
    public void A_child_record_with_both_names_and_no_household_asks_for_the_household()
    {
        // The record screen is built with all-zero arguments and its private controls are read by
        // reflection, so the test drives Save the way the screen itself does.
        using var record = new FormChildRecord(0, 0, 0);
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        var names = (PrineZo.CustomControls.PersonNameContactControl)typeof(FormChildRecord).GetField("_childNames", flags)!.GetValue(record)!;
        var note = (System.Windows.Forms.Label)typeof(FormChildRecord).GetField("_note", flags)!.GetValue(record)!;
        var save = typeof(FormChildRecord).GetMethod("SaveRecord", flags)!;
        names.SuppressLookup = true;
        names.FirstName = "Zed";

        // Only a first name is filled, so the save stops at the missing-last-name message and the
        // household check is never reached.
        save.Invoke(record, null);
        Assert.Equal(Strings.Get("PersonName_MissingLast"), note.Text);
        names.LastName = "Leftovers";
        // With both names present, the next rule in line refuses the save for lack of a household,
        // which shows the name check runs first.
        save.Invoke(record, null);
        Assert.Equal(Strings.CheckIn_NeedFamily, note.Text);
    }

    [Fact]
    public void Class_suggestion_ranks_the_narrowest_fitting_class_first_and_skips_closed_ones()
    {
        // Born 2000-06-01 and checked on 2026-01-04, the June birthday has not come yet, so the
        // age is 25 and not 26.
        var person = new ClassAgePerson(5, "Eli", new DateTime(2000, 6, 1), null, null);
        ClassAgeResult result = ClassAgeRules.Suggest(person, Classes, new DateTime(2026, 1, 4));
        Assert.Equal(25, result.Age);
        // Classes 1 (ages 18-29) and 2 (ages 18-99) fit; class 1's 11-year span is narrower than
        // class 2's 81, so it ranks first. Class 4 has the same range as class 1 but its open flag
        // is false, and class 3 (ages 6-12) does not fit.
        Assert.Equal(new[] { 1, 2 }, result.Matches.Select(match => match.Option.Id));
        Assert.Equal(1, ClassAgeRules.FirstMatchId(result));
        // A class the person already attends is left out, and the rest keep their order.
        ClassAgeResult enrolled = ClassAgeRules.Suggest(person, Classes, new DateTime(2026, 1, 4), new HashSet<int> { 1 });
        Assert.Equal(new[] { 2 }, enrolled.Matches.Select(match => match.Option.Id));
    }

    [Fact]
    public void A_grade_class_matches_by_grade_only_and_nobody_fitting_falls_back_to_adult_classes()
    {
        // Ten years old but in grade 6: the grade decides, so the grades 3-5 class does not fit.
        var sixth = new ClassAgePerson(6, "Mia", new DateTime(2015, 9, 1), null, null, "6", true);
        // At age 10 the person fits class 3's ages 6-12, but grade 6 lies outside grades 3-5. The
        // grade overrides the age, so class 3 is excluded and no class fits.
        ClassAgeResult result = ClassAgeRules.Suggest(sixth, Classes, new DateTime(2026, 1, 4));
        Assert.DoesNotContain(result.Matches, match => match.Option.Id == 3);
        // With no fitting class, the result switches to the adult fallback list.
        Assert.True(result.AdultFallback);
        // The fallback is a list to choose from, never an automatic choice.
        Assert.Null(ClassAgeRules.FirstMatchId(result));
        // This person has no birth date, only grade 4, and still gets class 3 as the automatic
        // first match.
        var fourth = new ClassAgePerson(7, "Noah", null, null, null, "4", true);
        Assert.Equal(3, ClassAgeRules.FirstMatchId(ClassAgeRules.Suggest(fourth, Classes, new DateTime(2026, 1, 4))));
    }

    // --- VBS: placement, fees and schedule conflicts ------------------------------------------------

    [Fact]
    public void Vbs_places_siblings_against_capacity_and_charges_registered_children_only()
    {
        // Fees are 2500 cents per child with a family cap of 6000. Group 1 holds 10 with 9 already
        // enrolled, so one seat is left; group 2 has capacity 0.
        var ev = new VbsEventDraft
        {
            FeeEnabled = true, FeeCents = 2500, FamilyMaxCents = 6000,
            Groups = { new VbsGroupDraft { GroupId = 1, Capacity = 10 }, new VbsGroupDraft { GroupId = 2, Capacity = 0 } }
        };
        var draft = new VbsRegistrationDraft
        {
            Children =
            {
                new VbsChildDraft { GroupId = 1 }, new VbsChildDraft { GroupId = 1 },
                new VbsChildDraft { GroupId = 2 }, new VbsChildDraft { GroupId = 2 }, new VbsChildDraft { GroupId = 2 },
            }
        };
        // The caller's current enrollment count per group id; group 2 has no entry.
        var enrolled = new Dictionary<int, int> { [1] = 9 };
        VbsRules.Place(draft, ev, enrolled);
        // In group 1 the first child takes the last seat and the second goes to the waitlist. All
        // three children in group 2 register, so a capacity of 0 is treated as no limit.
        Assert.Equal(new[] { "Registered", "Waitlist", "Registered", "Registered", "Registered" },
            draft.Children.Select(child => child.Placement));
        // Four registered children at 25.00 would be 100.00; the family maximum caps it at 60.00.
        Assert.Equal(6000, draft.FeeCents);
        // The caller's counts are left as they were.
        Assert.Equal(9, enrolled[1]);
        // A waived payment owes nothing whatever the fee. Otherwise the amount owed is the fee
        // minus the amount paid: 6000 - 5000 = 1000.
        Assert.Equal(0, VbsRules.OwedCents(6000, 0, "waived"));
        Assert.Equal(1000, VbsRules.OwedCents(6000, 5000, "cash"));
    }

    [Fact]
    public void Vbs_schedule_flags_a_double_booked_room_or_teacher_but_not_back_to_back_blocks()
    {
        DateTime day = new DateTime(2026, 6, 15);
        // Builds a one-day block running from one whole hour to another; the block id is what
        // HasConflict uses to recognise a block being moved.
        VbsBlockDraft Block(int id, int from, int to, string room, string teacher) => new VbsBlockDraft
        {
            BlockId = id, BlockDate = day, Start = TimeSpan.FromHours(from), End = TimeSpan.FromHours(to), RoomName = room, TeacherName = teacher
        };
        var blocks = new List<VbsBlockDraft> { Block(1, 9, 10, "Room 4", "Ada"), Block(2, 10, 11, "Room 4", "Ada") };
        // A 9-10 block and a 10-11 block share a room and a teacher, but one ends exactly when the
        // next starts, so touching ends are not an overlap.
        Assert.Empty(VbsRules.Conflicts(blocks));
        // Block 3's room " room 4 " matches "Room 4" once trimmed and compared without case. Its
        // blank teacher does not count as a clash, so exactly one room conflict is reported.
        IReadOnlyList<VbsConflict> clash = VbsRules.Conflicts(new[] { Block(1, 9, 10, "Room 4", "Ada"), Block(3, 9, 11, " room 4 ", "") });
        Assert.Equal("room", Assert.Single(clash).Code);
        // Moving a block within its own old slot is no conflict with itself.
        Assert.False(VbsRules.HasConflict(blocks, Block(1, 9, 9, "Room 4", "Ada")));
        // The new block overlaps block 2 at 10-11, and its teacher "ada" matches "Ada" without
        // case, so a different room does not prevent the conflict.
        Assert.True(VbsRules.HasConflict(blocks, Block(5, 10, 12, "Hall", "ada")));
    }

    [Fact]
    public void Vbs_schedule_with_a_clash_already_in_it_still_takes_a_block_that_double_books_nothing()
    {
        DateTime day = new DateTime(2026, 6, 15);
        VbsBlockDraft Block(int id, int from, string room, string teacher) => new VbsBlockDraft
        {
            BlockId = id, BlockDate = day, Start = TimeSpan.FromHours(from), End = TimeSpan.FromHours(from + 1), RoomName = room, TeacherName = teacher
        };
        // Blocks 1 and 2 already clash over the same room at 9-10.
        var blocks = new List<VbsBlockDraft> { Block(1, 9, "Room 4", "Ada"), Block(2, 9, "Room 4", "Ben") };
        // HasConflict checks only the candidate block against the existing ones, so a clash
        // already in the list does not reject a 13:00 block in another room.
        Assert.False(VbsRules.HasConflict(blocks, Block(3, 13, "Hall", "Cy")));
    }

    [Fact]
    public void A_vbs_fee_typed_with_a_dot_reads_as_dollars_and_cents_under_a_comma_locale()
    {
        // CurrentCulture is per thread and later tests may run on this thread, so the old culture
        // is kept and restored in the finally block.
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // Under German formatting the comma is the decimal separator, so a culture-bound parse
        // would not read "12.50" as twelve and a half.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            // The second array element receives TryCents' out value, because reflection writes out
            // arguments back into the argument array.
            object[] args = { "12.50", 0 };
            Assert.True((bool)typeof(FormVbs).Assembly.GetType("PrineZo.VbsFormChrome")!.GetMethod("TryCents")!.Invoke(null, args)!);
            Assert.Equal(1250, args[1]);
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void A_vbs_message_takes_a_typed_i_and_closes_on_its_ok_button()
    {
        // Under Mono its own message box threw on the letter i, which ended every open VBS dialog.
        string shown = null;
        Exception failed = null;
        // Tell shows a modal box and does not return until that box closes, so this timer, started
        // first, does its work from inside the box's message loop.
        var timer = new System.Windows.Forms.Timer { Interval = 300 };
        timer.Tick += (_, _) =>
        {
            timer.Stop();
            // The most recently opened form is taken to be the message box Tell has just shown.
            Form box = Application.OpenForms.Cast<Form>().Last();
            shown = string.Join(" ", box.Controls.OfType<Control>().Select(control => control.Text));
            // Builds a window message carrying the character 'i' and passes it through the box's
            // own pre-processing; any exception is recorded instead of escaping.
            var key = Message.Create(box.Handle, 0x0102, (IntPtr)'i', IntPtr.Zero);
            try { box.PreProcessMessage(ref key); } catch (Exception ex) { failed = ex; }
            ((IButtonControl)box.AcceptButton).PerformClick();
        };
        timer.Start();
        typeof(FormVbs).Assembly.GetType("PrineZo.VbsFormChrome")!.GetMethod("Tell")!
            .Invoke(null, new object[] { null, "Choose a shirt size." });
        // The timer clicked the box's accept button, which let Tell return; an exception from the
        // typed letter would have been stored in failed.
        Assert.Null(failed);
        Assert.Contains("Choose a shirt size.", shown);
    }

    // --- Teams and schedules: blockout dates ---------------------------------------------------------

    [Fact]
    public void Blockouts_turn_away_the_people_whose_dates_cover_the_day()
    {
        // Person 7's span is entered end-before-start. Person 9's span runs backwards by hours
        // within a single day.
        var spans = new[]
        {
            new BlockoutSpan { PersonId = 7, Start = new DateTime(2026, 3, 10), End = new DateTime(2026, 3, 8) },
            new BlockoutSpan { PersonId = 9, Start = new DateTime(2026, 3, 15, 18, 0, 0), End = new DateTime(2026, 3, 15) },
        };
        // A span entered backwards still covers the days between its ends.
        Assert.True(BlockoutRules.PersonBlocked(7, new DateTime(2026, 3, 9, 11, 0, 0), spans));
        // On March 8, id 7 appears twice but is returned once. Ids 0 and 3 have no spans, and
        // person 9's span covers only March 15.
        Assert.Equal(new[] { 7 }, BlockoutRules.BlockedIds(new[] { 7, 7, 0, 9, 3 }, new DateTime(2026, 3, 8), spans));
        // Person 9 is blocked on March 15 at 9:00 even though the span's later end is 18:00, so
        // coverage is judged by whole days. The pair carries the date with its time dropped, and
        // the duplicate id 9 yields a single pair.
        var pairs = BlockoutRules.SkippedPairs(new[] { 9, 7, 9 }, new[] { new DateTime(2026, 3, 8), new DateTime(2026, 3, 15, 9, 0, 0) }, spans);
        Assert.Equal(new[] { (7, new DateTime(2026, 3, 8)), (9, new DateTime(2026, 3, 15)) }, pairs);
        // A range starting in 1900 with no end is refused.
        Assert.False(BlockoutRules.TryRange(new DateTime(1900, 1, 1), null, out _, out _));
    }

    // --- Prayer requests: screening -------------------------------------------------------------------

    [Fact]
    public void Prayer_screening_flags_links_keyboard_mash_and_repeats()
    {
        // The title differs from the earlier one only in case and a doubled space, so it counts as
        // a repeat. The body's bare domain name, with no scheme, is enough to count as a link.
        // Link is listed before Duplicate.
        IReadOnlyList<string> flags = PrayerJunkFlags.Evaluate("Pray for  my Mom", "see grace-church.org today",
            new[] { "pray for my mom" });
        Assert.Equal(new[] { PrayerJunkFlags.Link, PrayerJunkFlags.Duplicate }, flags);
        // A null list of earlier requests is accepted, and the keyboard run alone raises only the
        // gibberish flag.
        Assert.Equal(new[] { PrayerJunkFlags.Gibberish }, PrayerJunkFlags.Evaluate("asdfgh jkl", string.Empty, null));
        // Short replies and blank repeats are left alone.
        Assert.Empty(PrayerJunkFlags.Evaluate("Thanks", string.Empty, new[] { "Thanks " + "!" }));
        // Blank text is never a duplicate, even of another blank.
        Assert.False(PrayerJunkFlags.IsDuplicate("  ", new[] { "" }));
    }

    // --- Benevolence: where a request stands --------------------------------------------------------

    [Fact]
    public void Benevolence_counts_approved_help_as_given_and_marks_it_paid_once_a_method_is_recorded()
    {
        // FromStored takes the stored status and the stored pay method. An approved request with
        // no method is Approved, and " check " is trimmed and recognised as payment, so it becomes
        // Paid.
        Assert.Equal(BenevolenceLife.Approved, BenevolenceLife.FromStored("Approved", ""));
        Assert.Equal(BenevolenceLife.Paid, BenevolenceLife.FromStored("Approved", " check "));
        Assert.True(BenevolenceLife.IsGiven(BenevolenceLife.FromStored("Approved", "")));
        // An unknown pay method is no payment; stored spellings are exact.
        Assert.Equal(BenevolenceLife.Approved, BenevolenceLife.FromStored("Approved", "cash"));
        // A lower-case status is not recognised, so it falls back to Requested; a Declined status
        // is not counted as given even when a payment method is stored.
        Assert.Equal(BenevolenceLife.Requested, BenevolenceLife.FromStored("approved", "check"));
        Assert.False(BenevolenceLife.IsGiven(BenevolenceLife.FromStored("Declined", "check")));
        // Only waiting requests can be decided.
        Assert.True(BenevolenceStatus.StillWaiting("SentBack"));
        Assert.False(BenevolenceStatus.StillWaiting("Approved"));
        // Kinds are trimmed and compared without case, and a kind outside the known list is
        // rejected.
        Assert.True(BenevolenceKind.IsKnown(" Rent "));
        Assert.False(BenevolenceKind.IsKnown("car"));
    }

    // --- The jobs against MariaDB: each screen's own database calls, on a scratch database ---------

    // The machine's MariaDB is reached as root over its socket; each run starts a fresh database.
    // The program remembers the tables it made per database name, so a test whose tables another
    // test made before takes a name of its own.
    private static IDisposable ScratchDatabase(string name = "prinezo_children_tests")
    {
        // A connection string with no database in it, so the drop and create below can run before
        // the database exists.
        const string server = "Server=/run/mysqld/mysqld.sock;ConnectionProtocol=Unix;User ID=root;SslMode=None;";
        using (var root = new MySqlConnector.MySqlConnection(server))
        {
            root.Open();
            using var command = new MySqlConnector.MySqlCommand(
                "DROP DATABASE IF EXISTS " + name + "; CREATE DATABASE " + name + ";", root);
            // One batch drops any database left by an earlier run and creates it empty, so each
            // test starts with no rows.
            command.ExecuteNonQuery();
        }
        // The returned scope points the shared instance at the new database until the test
        // disposes it through its using declaration.
        return PrineZoDatabase.UseConnection(server + "Database=" + name + ";");
    }

    [Fact]
    public void A_checked_in_child_keeps_a_matching_number_no_other_child_may_take_until_checked_out()
    {
        using var scope = ScratchDatabase();
        var db = PrineZoDatabase.Instance;
        var child = new PrineZoDatabase.Child { ChildFirstName = "Ada", ChildLastName = "Brooks", Allergies = "peanuts", CreationDate = DateTime.Now };
        // AddChild returns the new row's id, which is stored on the object so the check-in and the
        // reloads below address the same row.
        child.ID = db.AddChild(child);
        Assert.True(child.ID > 0);

        child.MatchingNumber = 482449;
        db.CheckInChild(child);
        PrineZoDatabase.Child saved = db.ReturnChildById(child.ID, false);
        Assert.True(saved.CheckedIn);
        Assert.Equal(482449, saved.MatchingNumber);
        Assert.Equal("peanuts", saved.Allergies);
        // The number counts as in use when another child id asks for it, but not when the child
        // holding it asks, so re-saving the same child is not blocked by its own number.
        Assert.True(db.MatchingNumberIsInUse(482449, child.ID + 1));
        Assert.False(db.MatchingNumberIsInUse(482449, child.ID));

        // Check-out resets the stored number to 0, which frees 482449 for the next child.
        db.CheckOutChild(saved);
        saved = db.ReturnChildById(child.ID, false);
        Assert.True(saved.CheckedOut);
        Assert.Equal(0, saved.MatchingNumber);
        Assert.False(db.MatchingNumberIsInUse(482449, child.ID + 1));
    }

    [Fact]
    public void Checking_a_child_out_closes_the_check_in_history_row_its_check_in_opened()
    {
        using var scope = ScratchDatabase("prinezo_children_checkout_tests");
        // People rows need a family id, so the families and people tables are created first, the
        // families one without its head-of-family key.
        FamilyDatabase.Instance.CreateFamiliesTableWithoutHeadFk();
        PeopleDatabase.Instance.CreatePeopleTable();
        int familyId = FamilyDatabase.Instance.AddFamily(new FamilyDatabase.Family { FamilyName = "Brooks" }, out _);
        int personId = PeopleDatabase.Instance.AddPerson(new PeopleDatabase.Person { FamilyId = familyId, FirstName = "Ada", LastName = "Brooks" }, out _, forceNew: true);
        var history = new ChildCheckInsDatabase();
        // The program's own history table, whose by-person columns link to people.
        history.CreateChildCheckInsTable();
        // The row a check-in writes (CheckInChild remembers each check-in this way).
        PrineZoDatabase.Instance.RememberChildCheckIn(new PrineZoDatabase.Child { ID = 1, PersonId = personId, MatchingNumber = 482450 });
        // The remembered check-in appears as the single open history row, linked to the person and
        // not to the child id 1.
        Assert.Equal(personId, Assert.Single(history.GetCurrentlyCheckedInChildren()).CheckIn.ChildPersonId);

        // The check-out screens' own step, with nobody signed in: stored as no person, not refused.
        typeof(FormChildCheckIn).GetMethod("RecordCheckOutHistory", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!
            .Invoke(null, new object[] { personId });
        Assert.Empty(history.GetCurrentlyCheckedInChildren());
    }

    [Fact]
    public void A_picture_pick_lists_every_season_and_a_worship_pick_opens_on_its_plan_dates_season()
    {
        // A picture added without a season tag shows under no single season.
        Assert.False(ChurchSeasonRules.Shows("advent", 7, new Dictionary<int, string[]>(), null));
        Assert.True(ChurchSeasonRules.Shows("all", 7, new Dictionary<int, string[]>(), null));

        // The library loads the church's seasons as it opens; loaded first, they come from the cache.
        using var scope = ScratchDatabase();
        MediaSeasonDatabase.Instance.LoadAsync().Wait();
        using var library = new FormMediaLibrary(true);
        var enter = typeof(FormMediaLibrary).GetMethod("EnterPick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!;
        string Season() => (string)typeof(FormMediaLibrary).GetField("_seasonKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(library)!;
        // A worship pick whose plan date is 2026-12-13 opens the library on the "advent" season
        // key.
        enter.Invoke(library, new object[] { new MediaLibraryPick { Worship = true, PlanDate = new DateTime(2026, 12, 13) } });
        Assert.Equal("advent", Season());
        // The pickup photo's pick (Take photo, Image from File) has no plan date and is no worship pick.
        enter.Invoke(library, new object[] { new MediaLibraryPick() });
        Assert.Equal("all", Season());
    }

    [Fact]
    public void Sunday_school_class_counts_add_up_per_day_and_a_teacher_may_count_only_a_class_they_teach()
    {
        using var scope = ScratchDatabase();
        int beginners = PrineZoDatabase.Instance.AddSundaySchoolClass(new SundaySchoolClassesDatabase.SundaySchoolClass { ClassName = "Beginners" });
        int adults = PrineZoDatabase.Instance.AddSundaySchoolClass(new SundaySchoolClassesDatabase.SundaySchoolClass { ClassName = "Young Adults" });
        // Class ids come back positive and increasing in the order the classes were added.
        Assert.True(beginners > 0 && adults > beginners);
        Assert.Equal("Beginners", new SundaySchoolClassesDatabase().GetClassById(beginners).ClassName);

        var counts = SundaySchoolClassCountDatabase.Instance;
        DateTime sunday = new DateTime(2026, 12, 13);
        // The arguments are class, day, count, visitors, note, the saving person's id and name,
        // and a final flag; this call saves 12 with 2 visitors.
        Assert.True(counts.Save(beginners, sunday, 12, 2, "", 1, "admin", true));
        Assert.True(counts.Save(adults, sunday, 20, 0, "", 1, "admin", true));
        // Visitors stay beside the count and are not added into the day's total.
        Assert.Equal(32, counts.DayTotal(sunday));
        // Saving the same class and day again replaces its count.
        Assert.True(counts.Save(adults, sunday, 18, 0, "", 1, "admin", true));
        // Re-saving the adult class with 18 replaces its 20, giving 12 + 18 = 30 rather than 50.
        Assert.Equal(30, counts.DayTotal(sunday));
        // A person who teaches neither class is refused, and a negative count never saves.
        Assert.False(counts.Save(adults, sunday, 5, 0, "", 77, "Sam Lee", false));
        Assert.False(counts.Save(adults, sunday, -1, 0, "", 1, "admin", true));
        Assert.Equal(30, counts.DayTotal(sunday));
        // A day with no saved counts gives null rather than 0, so a caller can tell "not counted"
        // apart from "nobody came".
        Assert.Null(counts.DayTotal(sunday.AddDays(7)));
    }

    [Fact]
    public void A_new_prayer_request_is_saved_active_and_listed_again()
    {
        using var scope = ScratchDatabase();
        var request = new PrineZoDatabase.PrayerRequest
        {
            FirstName = "Sam", LastName = "Lee", Email = "sam@example.org", Phone = "555-0142",
            SummarizedPrayerRequest = "Healing for Sam", FullPrayerRequest = "Please pray for Sam after surgery.",
            DateSubmitted = DateTime.Now, DateUpdated = DateTime.Now, Active = true,
        };
        // The new request's id is returned; in a fresh database it is the only request, so the
        // full list holds exactly one row.
        int id = PrineZoDatabase.Instance.CreateNewPrayerRequest(request);
        Assert.True(id > 0);
        PrineZoDatabase.PrayerRequest listed = Assert.Single(PrineZoDatabase.Instance.GetAllPrayerRequests());
        Assert.Equal(id, listed.Id);
        Assert.Equal("Healing for Sam", listed.SummarizedPrayerRequest);
        Assert.True(listed.Active);
        // Answered was never set, and it is read back as false.
        Assert.False(listed.Answered);
    }

    // --- Sunday School: the class screen and the attendance roll ----------------------------------

    [Fact]
    public void A_sunday_school_roll_with_a_visitor_saved_from_the_attendance_window_is_what_the_reports_read()
    {
        using var scope = SundaySchoolScratch("prinezo_children_ss_roll_tests");
        var db = PrineZoDatabase.Instance;
        int classId = db.AddSundaySchoolClass(new SundaySchoolClassesDatabase.SundaySchoolClass { ClassName = "Juniors" });
        // Both guests are created with a blank third argument and are enrolled as members of the
        // class.
        int ann = db.CreateSundaySchoolGuest("Ann", "Zedroll", ""), ben = db.CreateSundaySchoolGuest("Ben", "Zedroll", "");
        Assert.True(db.EnrollSundaySchoolPerson(classId, ann) && db.EnrollSundaySchoolPerson(classId, ben));
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        // The visitor is created for the Sunday before today, which is the Sunday the roll is
        // taken to show, so the saved attendance and the reports below read the same day.
        DateTime sunday = WorshipServiceHeadcountRules.PreviousSunday(DateTime.Today);
        using var roll = new FormSundaySchoolAttendance(classId);
        List<PrineZo.CustomControls.SundaySchoolAttendanceRollRow> Rows() =>
            roll.Controls.Find("PanelRoll", false).Single().Controls.Cast<PrineZo.CustomControls.SundaySchoolAttendanceRollRow>().ToList();
        // A Sunday not saved yet starts everyone Absent; Ann is marked Present.
        Assert.Equal(new[] { false, false }, Rows().Select(row => row.Present));
        // Invokes the row's private Present click handler with no sender, as a click would,
        // marking the first member present without saving.
        typeof(PrineZo.CustomControls.SundaySchoolAttendanceRollRow).GetMethod("ButtonPresent_Click", flags)!.Invoke(Rows()[0], new object?[] { null, EventArgs.Empty });

        // A new visitor from the visitor window joins this Sunday's class roll, present; Ann's mark not saved yet stays.
        using (var visitor = new FormSundaySchoolVisitor(classId, sunday))
        {
            ((TextBox)visitor.Controls.Find("TextBoxFirstName", false).Single()).Text = "Vic";
            ((TextBox)visitor.Controls.Find("TextBoxLastName", false).Single()).Text = "Zedroll";
            // CreateVisitor adds the visitor to the class roll for that Sunday as present.
            typeof(FormSundaySchoolVisitor).GetMethod("CreateVisitor", flags)!.Invoke(visitor, null);
        }
        // Reloading with true keeps the first member's unsaved mark while the new visitor row is
        // added.
        typeof(FormSundaySchoolAttendance).GetMethod("LoadRoll", flags)!.Invoke(roll, new object[] { true });
        Assert.Equal(new[] { true, false, true }, Rows().Select(row => row.Present));
        Assert.True(Rows()[2].IsVisitor);

        // Save's "saved" notice is answered as a user would, by closing it.
        using var answer = AnswerNotices();
        // Save writes the roll and shows a notice, which the timer above closes.
        typeof(FormSundaySchoolAttendance).GetMethod("Save", flags)!.Invoke(roll, null);
        var people = new List<SundaySchoolRangePerson>();
        var sessions = new List<SundaySchoolRangeSession>();
        db.LoadSundaySchoolRangeReport(classId, sunday, sunday, people, sessions);
        // The range report for that single Sunday has one session with 2 present: the first member
        // and the visitor.
        Assert.Equal(2, Assert.Single(sessions).PresentCount);
        // The absentee list for the class returns only the second member, who was never marked
        // present.
        Assert.Equal(ben, Assert.Single(db.ListSundaySchoolAbsentees(classId, 1, 4)).PersonId);

        // Ending Ann's enrollment takes her off the next roll and keeps the Sunday she was present.
        Assert.True(db.EndSundaySchoolEnrollment(classId, ann));
        Assert.Equal(ben, Assert.Single(db.ListActiveSundaySchoolMembers(classId)).PersonId);
        // The ended member no longer appears among the active members, but her one present Sunday
        // still counts.
        Assert.Equal(1, db.CountPresentSundaySchoolAttendance(ann, classId));
    }

    // The roster tables are made once per database object, so a scratch database needs them made
    // again, and the next database after it too.
    private static IDisposable SundaySchoolScratch(string name)
    {
        // Clearing the private flag makes the next database call create the roster tables in the
        // new database instead of assuming they exist.
        var ready = typeof(PrineZoDatabase).GetField("_sundaySchoolRosterReady", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!;
        ready.SetValue(PrineZoDatabase.Instance, false);
        IDisposable scope = ScratchDatabase(name);
        // The class screen reads households and people, which start-up makes.
        ChurchDatabaseBootstrap.ApplyStartupSchema();
        var leave = new System.ComponentModel.Component();
        // On dispose, the database scope is closed first and then the flag is cleared again, so
        // the next test's database also gets its roster tables.
        leave.Disposed += (_, _) => { scope.Dispose(); ready.SetValue(PrineZoDatabase.Instance, false); };
        return leave;
    }

    // Closes each notice (FormPromptResponse) shortly after it opens.
    private static System.Windows.Forms.Timer AnswerNotices()
    {
        // The timer runs on the UI thread, so it also ticks inside the modal loop that a notice
        // starts.
        var answer = new System.Windows.Forms.Timer { Interval = 200 };
        answer.Tick += (_, _) =>
        {
            // OpenForms is copied to an array first, because closing a form removes it from the
            // collection during the loop.
            foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                if (open is FormPromptResponse) open.Close();
        };
        answer.Start();
        // The caller's using disposes the timer, which stops it.
        return answer;
    }

    [Fact]
    public void The_sunday_school_class_screen_stores_the_linked_room_ages_and_Active_and_a_teacher_as_Assistant()
    {
        using var scope = SundaySchoolScratch("prinezo_children_ss_class_tests");
        using var answer = AnswerNotices();
        var facilities = new FacilitiesDatabase();
        // Creates a facility and one room in it; the room id is what the class is later expected
        // to store.
        int roomId = facilities.AddRoomToFacility(facilities.AddFacility(new FacilitiesDatabase.Facility { FacilityName = "Education Wing" }),
            new FacilitiesDatabase.FacilityRoom { RoomName = "Juniors Room", RoomNumber = "107" });
        int classId = PrineZoDatabase.Instance.AddSundaySchoolClass(new SundaySchoolClassesDatabase.SundaySchoolClass { ClassName = "Juniors" });
        int tess = PrineZoDatabase.Instance.CreateSundaySchoolGuest("Tess", "Zedclass", "");
        // The class screen is a shared Instance, not a using variable, so the test disposes it
        // explicitly at the end.
        FormSundaySchoolClass screen = FormSundaySchoolClass.Instance;
        screen.Show();
        screen.ShowTeachersForClass(classId);
        // Searches the screen's controls recursively by name and expects exactly one match.
        T Find<T>(string name) where T : Control => (T)screen.Controls.Find(name, true).Single();

        // Picking the linked room fills Building and Room; a blank oldest age is not used.
        ComboBox rooms = Find<ComboBox>("ComboBoxLinkedRoom");
        // Item 1 is taken to be the room added above.
        rooms.SelectedIndex = 1;
        // SelectionChangeCommitted is raised only by user selection, not by setting SelectedIndex
        // in code, so the event is raised directly to run the room-filling handler.
        typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(rooms, new object[] { EventArgs.Empty });
        Find<TextBox>("TextBoxAgeMin").Text = "6";
        Find<CheckBox>("CheckBoxClassActive").Checked = false;
        Find<Button>("ButtonUpdate").PerformClick();
        var saved = new SundaySchoolClassesDatabase().GetAllSundaySchoolClasses().Single();
        // The saved class carries the room id, the facility name as its building, the room number,
        // a minimum age of 6, no maximum for the blank box, and inactive.
        Assert.Equal((roomId, "Education Wing", "107", 6, (int?)null, false), (saved.FacilityRoomId!.Value, saved.BuildingName, saved.RoomNumber, saved.AgeMin!.Value, saved.AgeMax, saved.IsActive));

        // A teacher is searched in People and added in the role chosen.
        Find<TextBox>("TextBoxTeacherSearch").Text = "Tess";
        // Searching People for the name puts the guest created above among the teacher candidates.
        Find<Button>("ButtonTeacherSearch").PerformClick();
        Find<ComboBox>("ComboBoxTeacherRole").SelectedItem = "Assistant";
        Find<Button>("ButtonTeacherAdd").PerformClick();
        SundaySchoolTeacherPick teacher = Assert.Single(PrineZoDatabase.Instance.ListSundaySchoolTeachers(classId));
        // The teacher is stored with the guest's person id and the role chosen in the combo box.
        Assert.Equal((tess, "Assistant"), (teacher.PersonId, teacher.Role));
        screen.Dispose();
    }

    [Fact]
    public void The_teacher_window_keeps_its_labels_clear_of_the_Listen_buttons_the_card_titles_and_the_teacher_list()
    {
        using var scope = ScratchDatabase("prinezo_children_teacher_layout");
        // The teachers table is made once per run, so this scratch database needs it made again.
        typeof(PrineZoDatabase).GetField("_teacherPersonLinkReady", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.SetValue(PrineZoDatabase.Instance, false);
        using var teacher = new FormTeacher();
        teacher.Show();
        Control Find(string name) => teacher.Controls.Find(name, true).Single();
        // Each card's child controls must sit below the title area and must not overlap one
        // another.
        foreach (string card in new[] { "GroupBoxTeacherName", "GroupBoxTeacherContact" })
        {
            List<Control> parts = Find(card).Controls.Cast<Control>().ToList();
            // The card draws its title in the top 32 px.
            Assert.All(parts, part => Assert.True(part.Top >= 32, part.Name));
            foreach (Control one in parts)
                foreach (Control other in parts.Where(other => other != one))
                    Assert.False(one.Bounds.IntersectsWith(other.Bounds), one.Name + " / " + other.Name);
        }
        // The label, the teacher list and the Add button sit left to right, and each ends before
        // the next begins.
        Assert.True(Find("label1").Right <= Find("ComboBoxTeachers").Left && Find("ComboBoxTeachers").Right <= Find("ButtonTeacherAdd").Left);
        // The Prayer Requests label that was copied in is not on this window.
        Assert.Empty(teacher.Controls.Find("LabelPrayerRequestSelect", true));
    }

    [Fact]
    public void A_room_reservation_shows_its_start_and_end_times_whole_beside_the_arrows()
    {
        using var scope = ScratchDatabase("prinezo_children_reservation_times");
        // Opens the reservation window with argument 0 to measure its time pickers.
        using var reservation = new FormFacilityReservation(0);
        foreach (string name in new[] { "DateTimePickerStartTime", "DateTimePickerEndTime" })
        {
            var picker = (DateTimePicker)typeof(FormFacilityReservation).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(reservation)!;
            // The text is formatted with the picker's custom format when it uses one, otherwise
            // with the long time pattern "T".
            string shown = picker.Value.ToString(picker.Format == DateTimePickerFormat.Custom ? picker.CustomFormat : "T");
            // The text width plus two scroll-bar widths, which leaves room for the arrows, must
            // fit inside the picker.
            Assert.True(TextRenderer.MeasureText(shown, picker.Font).Width + 2 * SystemInformation.VerticalScrollBarWidth <= picker.Width, shown);
        }
    }

    [Fact]
    public void The_song_editor_Duplicate_section_and_Delete_section_buttons_show_their_whole_names()
    {
        // The editor panel is built by its type name from the application assembly.
        using var panel = (UserControl)Activator.CreateInstance(typeof(FormVbs).Assembly.GetType("PrineZo.SongLyricEditorPanel")!)!;
        foreach (string name in new[] { "ButtonSectionDuplicate", "ButtonSectionDelete" })
        {
            var button = (Button)panel.Controls.Find(name, true).Single();
            // The pill keeps 6 px of its face clear on each side of the words.
            int words = TextRenderer.MeasureText(button.Text, button.Font, new System.Drawing.Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPadding | TextFormatFlags.SingleLine).Width;
            Assert.True(words <= button.Width - 12, button.Text);
        }
    }

    [Fact]
    public void Picking_the_listed_teachers_own_person_from_the_matches_and_saving_keeps_one_teacher()
    {
        using var scope = ScratchDatabase("prinezo_children_teacher_repick");
        typeof(PrineZoDatabase).GetField("_teacherPersonLinkReady", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.SetValue(PrineZoDatabase.Instance, false);
        ChurchDatabaseBootstrap.ApplyStartupSchema();
        // Adding and saving a teacher each show a notice.
        using var answer = AnswerNotices();
        // The person is created as a guest with a phone number, and the teacher row added below is
        // linked to that person's id.
        int ann = PrineZoDatabase.Instance.CreateSundaySchoolGuest("Ann", "Teachwell", "555-0100");
        Assert.True(PrineZoDatabase.Instance.AddTeacher("Ann", "Teachwell", "555-0100", "ann@example.org", ann) > 0);
        using var teacher = new FormTeacher();
        teacher.Show();
        // Ann is listed and selected; the user picks Ann from the name matches, fills the phone
        // and email her person record lacks, and saves.
        object contact = typeof(FormTeacher).GetField("_contact", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(teacher)!;
        // The contact control's private match list is filled by hand with the teacher's own
        // person, as a name search would fill it.
        var matches = (ListBox)contact.GetType().GetField("_matches", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(contact)!;
        matches.Items.Add(PeopleDatabase.Instance.GetPersonById(ann, true));
        matches.SelectedIndex = 0;
        ((TextBox)teacher.Controls.Find("TextBoxTeacherPhone", true).Single()).Text = "555-0100";
        ((TextBox)teacher.Controls.Find("TextBoxTeacherEmail", true).Single()).Text = "ann@example.org";
        ((Button)teacher.Controls.Find("ButtonTeacherSave", true).Single()).PerformClick();
        // Saving after re-picking the same person updates the listed teacher, so there is still
        // only one teacher, linked to that person.
        Assert.Equal(ann, Assert.Single(PrineZoDatabase.Instance.ReturnAllTeachers()).PersonId);
    }

    [Fact]
    public void Assigning_a_day_to_a_later_volunteer_keeps_that_volunteer_chosen()
    {
        using var scope = ScratchDatabase("prinezo_children_vbs_volunteers");
        var db = PrineZoDatabase.Instance;
        // The event is saved with a name only, and its new id scopes the volunteers and
        // assignments below.
        int eventId = db.SaveVbsEvent(new VbsEventDraft { Name = "Summer VBS" });
        foreach (string name in new[] { "Ann Abbot", "Zed Young" })
            Assert.True(db.InsertVbsVolunteer(new VbsVolunteerDraft { EventId = eventId, Name = name, RoleCode = VbsRole.Teacher }) > 0);
        // Signs in an administrator on the shared user context; the finally block clears it so
        // later tests run signed out.
        Security.UserContext.Set(new Security.CurrentUser(1, 0, "office.admin", null, "Administrator", true, new List<ViewModels.UserManagerViewModel.ModulePermissionItem>()));
        try
        {
            using var form = new FormVbsVolunteers(eventId);
            form.Show();
            // Shown loads the volunteers.
            Application.DoEvents();
            var people = (ListBox)form.Controls.Find("ListVolunteers", true).Single();
            // Index 1 is the second volunteer added, so the test checks that the assignment
            // follows the selection rather than the first entry.
            people.SelectedIndex = 1;
            ((Button)form.Controls.Find("ButtonAssignDay", true).Single()).PerformClick();
            Assert.Equal("Zed Young", Assert.Single(db.ListVbsAssignments(eventId)).VolunteerName);
            // The list keeps the second volunteer selected after the assignment.
            Assert.Equal(1, people.SelectedIndex);
        }
        finally
        {
            Security.UserContext.Clear();
        }
    }

    [Fact]
    public void A_vbs_child_checked_in_again_gets_back_the_code_already_on_their_tag()
    {
        using var scope = ScratchDatabase("prinezo_children_vbs_checkin");
        var db = PrineZoDatabase.Instance;
        // The first check-in returns the code passed to it.
        Assert.Equal(4711, db.CheckInVbsChild(1, 7, 0, 4711));
        // Checked in a second time before any check-out, the child keeps the first code.
        Assert.Equal(4711, db.CheckInVbsChild(1, 7, 0, 5822));
    }

    /// <summary>
    /// The test's own scratch database and flag resets let it add a child and save a pickup without
    /// touching other tests' tables.
    /// </summary>
    [Fact]
    public void A_new_pickup_saved_for_a_child_is_on_that_childs_pickup_list()
    {
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        // The children and pickup tables are made once per database object, so this scratch
        // database needs them made again, and the next database after it too.
        void TablesNotReady()
        {
            foreach (string ready in new[] { "_childrenTableReady", "_authorizedPickupTableReady" })
                typeof(PrineZoDatabase).GetField(ready, flags)!.SetValue(PrineZoDatabase.Instance, false);
        }
        TablesNotReady();
        using var scope = ScratchDatabase("prinezo_children_new_pickup");
        using var leave = new System.ComponentModel.Component();
        // using declarations are disposed in reverse order, so this runs before the database scope
        // closes and the flags are clear for the next test.
        leave.Disposed += (_, _) => TablesNotReady();
        ChurchDatabaseBootstrap.ApplyStartupSchema();
        var db = PrineZoDatabase.Instance;
        int childId = db.AddChild(new PrineZoDatabase.Child { ChildFirstName = "Ada", ChildLastName = "Brooks", CreationDate = DateTime.Now });
        Assert.True(childId > 0);
        using var pickups = new PrineZo.Forms.FormAuthorizedPickups("Ada", "Brooks", "4711", childId);
        pickups.Show();
        T Field<T>(string name) => (T)typeof(PrineZo.Forms.FormAuthorizedPickups).GetField(name, flags)!.GetValue(pickups)!;
        Field<TextBox>("TextBoxAuthorizedPickupFirstName").Text = "Dana";
        Field<TextBox>("TextBoxAuthorizedPickupLastName").Text = "Brooks";
        Field<TextBox>("TextBoxAuthorizedPickupPhone").Text = "(555) 555-0142";
        Field<TextBox>("TextBoxAuthorizedPickupEmail").Text = "dana.brooks@example.org";
        // Gives the pickup a photo before saving.
        Field<PictureBox>("PictureBoxAuthorizedPickup").Image = new System.Drawing.Bitmap(16, 16);

        // The "added" notice is answered as a user would, by closing it.
        using var answer = AnswerNotices();
        // Calls the Save button's private click handler directly, with no sender.
        typeof(PrineZo.Forms.FormAuthorizedPickups).GetMethod("ButtonSaveUpdateAuthorizedPickup_Click", flags)!.Invoke(pickups, new object?[] { null, EventArgs.Empty });
        Assert.True(pickups.SelectedAuthorizedPickupId > 0);
        // The child's stored pickup list is the new id alone, with no separator around it.
        Assert.Equal(pickups.SelectedAuthorizedPickupId.ToString(), db.ReturnChildById(childId, false).AuthorizedPickupIds);
        pickups.Close();
    }

    [Fact]
    public void Benevolence_history_shows_the_request_notes_that_the_submitted_step_also_carries()
    {
        var submitted = new BenevolenceHistoryEvent { EventType = BenevolenceEvent.Submitted, OccurredAt = new System.DateTime(2026, 10, 5), ActorName = "Dana", Amount = 120m, Note = "Rent is due Friday." };
        // The submitted event's note is the same text as the request notes, and the formatted
        // history still contains that text.
        string history = BenevolenceRules.FormatHistory(new[] { submitted }, "Rent is due Friday.");
        Assert.Contains("Rent is due Friday.", history);
    }

    [Fact]
    public void A_child_picked_by_name_keeps_the_allergies_and_medical_notes_stored_for_them_when_saved()
    {
        // A separate fresh database with its own connection string; the finally block drops it
        // whether or not the asserts pass.
        string connection = LocalScratchDatabase.FreshDatabase("prinezo_test_child_record_pick");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                // The children table is made once a process; this fresh database needs it made again.
                typeof(PrineZoDatabase).GetField("_childrenTableReady", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.SetValue(PrineZoDatabase.Instance, false);
                int familyId = FamilyDatabase.Instance.AddFamily(new FamilyDatabase.Family { FamilyName = "Pickedchild" }, out _);
                int ada = PeopleDatabase.Instance.AddPerson(new PeopleDatabase.Person { FamilyId = familyId, FirstName = "Ada", LastName = "Pickedchild", FamilyRole = "Child", BirthDate = new DateTime(2018, 3, 7) }, out _, forceNew: true);
                // Stores allergies, medical notes, grade and room for the person before the record
                // screen opens.
                Assert.True(PrineZoDatabase.Instance.SaveChildDetail(new ChildDetail { PersonId = ada, Allergies = "peanuts", Medical = "inhaler", GradeOrClass = "2", Room = "Room 2" }));

                using var record = new FormChildRecord(0, 0, 0);
                var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                var names = (PrineZo.CustomControls.PersonNameContactControl)typeof(FormChildRecord).GetField("_childNames", flags)!.GetValue(record)!;
                // Staff pick Ada from the name matches, as a click in the match list does.
                typeof(PrineZo.CustomControls.PersonNameContactControl).GetMethod("ApplyChosenPerson", flags)!.Invoke(names, new object[] { PeopleDatabase.Instance.GetPersonById(ada, true) });
                typeof(FormChildRecord).GetMethod("ApplyChosenChild", flags)!.Invoke(record, null);
                typeof(FormChildRecord).GetMethod("SaveRecord", flags)!.Invoke(record, null);
                // The save closes the screen with OK, so it went through rather than stopping at a
                // message.
                Assert.Equal(DialogResult.OK, record.DialogResult);

                ChildDetail stored = PrineZoDatabase.Instance.LoadChildDetail(ada);
                // The saved details still hold the allergy and medical text stored before the
                // pick.
                Assert.Equal("peanuts", stored.Allergies);
                Assert.Equal("inhaler", stored.Medical);
            }
        }
        finally
        {
            LocalScratchDatabase.DropDatabase(connection);
        }
    }

    [Fact]
    public void Check_in_keeps_words_that_hold_the_letters_tab_in_allergies_and_medical_notes()
    {
        using var checkIn = new FormChildCheckIn();
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        TextBox Box(string name) => (TextBox)typeof(FormChildCheckIn).GetField(name, flags)!.GetValue(checkIn)!;
        TextBox allergies = Box("TextBoxChildAllergies");
        allergies.Text = "Vegetable oil";
        Assert.Equal("Vegetable oil", allergies.Text);
        // Typed one letter at a time, the note passes through "Tab" on its way.
        TextBox medical = Box("TextBoxChildMedical");
        // Appending one letter at a time sets Text once per letter, so "T", "Ta" and "Tab" each
        // pass through the box's text handling before the rest arrives.
        foreach (char letter in "Tablets at noon")
            medical.Text += letter;
        Assert.Equal("Tablets at noon", medical.Text);
    }

    [Fact]
    public void A_pickup_email_filled_in_whole_keeps_the_letters_tab_and_a_spoken_tab_still_moves_on()
    {
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        void TablesNotReady()
        {
            foreach (string ready in new[] { "_childrenTableReady", "_authorizedPickupTableReady" })
                typeof(PrineZoDatabase).GetField(ready, flags)!.SetValue(PrineZoDatabase.Instance, false);
        }
        TablesNotReady();
        using var scope = ScratchDatabase("prinezo_children_pickup_tab");
        using var leave = new System.ComponentModel.Component();
        leave.Disposed += (_, _) => TablesNotReady();
        ChurchDatabaseBootstrap.ApplyStartupSchema();
        using var answer = AnswerNotices();
        // Opens the pickup screen without a child id; only its text boxes are exercised.
        using var pickups = new PrineZo.Forms.FormAuthorizedPickups("Ada", "Brooks", "4711");
        pickups.Show();
        TextBox Box(string name) => (TextBox)typeof(PrineZo.Forms.FormAuthorizedPickups).GetField(name, flags)!.GetValue(pickups)!;
        // An email arrives whole when a saved pickup is picked from the list.
        Box("TextBoxAuthorizedPickupEmail").Text = "tab.smith@example.org";
        Assert.Equal("tab.smith@example.org", Box("TextBoxAuthorizedPickupEmail").Text);
        Box("TextBoxAuthorizedPickupFirstName").Text = "Dana tab";
        // A trailing separate word "tab" is removed from the first-name box, which leaves "Dana".
        Assert.Equal("Dana", Box("TextBoxAuthorizedPickupFirstName").Text);
        pickups.Close();
    }

    [Fact]
    public void A_check_in_with_nobody_as_checked_in_by_is_saved_as_no_person()
    {
        using var scope = ScratchDatabase("prinezo_children_checkin_by_nobody");
        FamilyDatabase.Instance.CreateFamiliesTableWithoutHeadFk();
        PeopleDatabase.Instance.CreatePeopleTable();
        int familyId = FamilyDatabase.Instance.AddFamily(new FamilyDatabase.Family { FamilyName = "Brooks" }, out _);
        int personId = PeopleDatabase.Instance.AddPerson(new PeopleDatabase.Person { FamilyId = familyId, FirstName = "Ada", LastName = "Brooks" }, out _, forceNew: true);
        // The "checked in" notice, or the error box a refused insert shows, is closed as a user would.
        using var answer = new System.Windows.Forms.Timer { Interval = 200 };
        // Closes every modal form, whether it is the success notice or an error box, so the insert
        // can return in either case.
        answer.Tick += (_, _) =>
        {
            foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                if (open.Modal) open.Close();
        };
        answer.Start();
        var history = new ChildCheckInsDatabase();
        // No checked-in-by person is set on the new row.
        int id = history.RecordChildCheckIn(new ChildCheckInsDatabase.ChildCheckIn { ChildPersonId = personId, CheckedIn = true, DateCheckedIn = DateTime.Now });
        Assert.True(id > 0);
        // The open row reads back with 0 as its checked-in-by person id.
        Assert.Equal(0, Assert.Single(history.GetCurrentlyCheckedInChildren()).CheckIn.CheckedInByPersonId);
    }

    [Fact]
    public void A_nursery_schedule_subject_names_May_only_as_a_word_of_its_own()
    {
        DateTime may = new DateTime(2026, 5, 3);
        Assert.True(NurseryEmailSchedule.MatchesMonth("Nursery Schedule - May 2026", may));
        // A period straight after the month still counts as the month standing as a word.
        Assert.True(NurseryEmailSchedule.MatchesMonth("Nursery Schedule for May. 2026", may));
        // April's schedule, whose room name holds the letters "may", is not May's.
        Assert.False(NurseryEmailSchedule.MatchesMonth("Nursery Schedule - April 2026, Mayfield Room", may));
        Assert.False(NurseryEmailSchedule.MatchesMonth("Nursery Schedule - April 2026 (dismay)", may));
        Assert.False(NurseryEmailSchedule.MatchesMonth("Nursery Schedule - June 2026, times may change", may));
    }

    [Fact]
    public void Deleting_a_child_on_check_in_removes_only_that_child_not_another_of_the_same_name()
    {
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        void TablesNotReady()
        {
            foreach (string ready in new[] { "_childrenTableReady", "_authorizedPickupTableReady" })
                typeof(PrineZoDatabase).GetField(ready, flags)!.SetValue(PrineZoDatabase.Instance, false);
        }
        // Clears the children and pickup table flags so the start-up schema and the adds below
        // create them in this scratch database.
        TablesNotReady();
        using var scope = ScratchDatabase("prinezo_children_delete_one");
        using var leave = new System.ComponentModel.Component();
        leave.Disposed += (_, _) => TablesNotReady();
        ChurchDatabaseBootstrap.ApplyStartupSchema();
        var db = PrineZoDatabase.Instance;
        int first = db.AddChild(new PrineZoDatabase.Child { ChildFirstName = "Ada", ChildLastName = "Brooks", CreationDate = DateTime.Now });
        int second = db.AddChild(new PrineZoDatabase.Child { ChildFirstName = "Ada", ChildLastName = "Brooks", CreationDate = DateTime.Now });
        // Two children share the same first and last name, so only the id can tell them apart.
        Assert.True(first > 0 && second > first);

        using var checkIn = new FormChildCheckIn();
        ((PrineZo.CustomControls.PersonNameContactControl)typeof(FormChildCheckIn).GetField("_childNames", flags)!.GetValue(checkIn)!).SuppressLookup = true;
        ((TextBox)typeof(FormChildCheckIn).GetField("TextBoxChildFirstName", flags)!.GetValue(checkIn)!).Text = "Ada";
        ((TextBox)typeof(FormChildCheckIn).GetField("TextBoxChildLastName", flags)!.GetValue(checkIn)!).Text = "Brooks";
        // Sets the private editing id to the first child, so the delete has an id to act on and
        // not just the matching names.
        typeof(FormChildCheckIn).GetField("_editingChildId", flags)!.SetValue(checkIn, first);
        // The "Remove Child" question is closed, which answers its first button, Yes.
        using var answer = AnswerNotices();
        typeof(FormChildCheckIn).GetMethod("DeleteChild", flags)!.Invoke(checkIn, null);
        // A child that is not found comes back with a non-positive id rather than null; the second
        // child with the same name is still there.
        Assert.True(db.ReturnChildById(first, false).ID <= 0);
        Assert.Equal(second, db.ReturnChildById(second, false).ID);
    }
}
