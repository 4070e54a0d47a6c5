/*
 * Exercises the People, household, Church Directory, Visitor, membership-import and canvass rules
 * in two ways. Pure static helpers are called directly with small inputs and checked case by case.
 * The screens are built as real WinForms forms and driven through private fields and methods
 * reached by reflection. Most tests that touch storage create a scratch database with
 * FreshDatabase, run inside a PrineZoDatabase.UseConnection scope, apply the startup schema before
 * writing, and drop the database in a finally block even when an assertion fails. Background work
 * and modal prompts are handled by pumping Application.DoEvents until a flag or value changes, or
 * by a WinForms timer that answers any open FormPromptResponse.
 */
using System.Reflection;
using System.Windows.Forms;
using Xunit;

using static PrineZo.Tests.LocalScratchDatabase;

namespace PrineZo.Tests;

// People, households, Church Directory, Visitor, membership import and canvass: the rules each
// screen rests on, through the project's own classes.
public class PeopleTests
{
    // --- People: households and the same-person check -------------------------------------------

    private static readonly FamilyPersonRow[] Household =
    {
        new FamilyPersonRow { PersonId = 7, FamilyId = 2, First = "Jennifer", Last = "Smith", Preferred = "Jen" },
        new FamilyPersonRow { PersonId = 3, FamilyId = 9, First = "Jennifer", Last = "Smith" },
        new FamilyPersonRow { PersonId = 4, FamilyId = 2, First = "Mikel", Last = "Smith" },
    };

    /// <summary>
    /// Of the two same-named rows, person 7 is in household 2 and person 3 is in household 9. The
    /// expected order, 7 then 3, fits both the household-first rule and the order of the Household
    /// array, so this test alone does not separate the two. The Mikel row never appears because its
    /// first name differs.
    /// </summary>
    [Fact]
    public void Adding_a_person_finds_the_same_name_with_this_household_first()
    {
        // The query is lower case and the last name is upper case with spaces around it, while the
        // stored rows are mixed case with none. A hit therefore needs the comparison to ignore
        // case and trim surrounding spaces.
        List<FamilyPersonHit> hits = FamilyPersonMatch.Find("jennifer", " SMITH ", 2, Household);
        Assert.Equal(new[] { 7, 3 }, hits.Select(hit => hit.Person.PersonId));
        // InHousehold is true only for the hit whose FamilyId equals the household passed in, 2
        // here.
        Assert.True(hits[0].InHousehold);
        Assert.False(hits[1].InHousehold);
    }

    [Fact]
    public void Same_person_check_takes_a_preferred_name_but_never_a_near_name()
    {
        // "Jen" matches person 7 only through its Preferred field. Person 3 has no preferred name
        // and its First is "Jennifer", so exactly one hit shows the preferred name is compared as
        // a whole word alongside First.
        Assert.Single(FamilyPersonMatch.Find("Jen", "Smith", 2, Household));
        // Mike is not Mikel, and a missing last name never matches.
        Assert.Empty(FamilyPersonMatch.Find("Mike", "Smith", 2, Household));
        // Both rows share the first name, yet an empty last name gives no hits, so a blank last
        // name is never treated as a wildcard.
        Assert.Empty(FamilyPersonMatch.Find("Jennifer", "", 2, Household));
        // Choosing "use existing" keeps the person the staff picked, when it was one of the hits.
        FamilyAddPlan plan = FamilyPersonMatch.Plan("AddAdult", FamilyPersonMatch.Find("Jennifer", "Smith", 2, Household),
            FamilyAddDecision.UseExisting, 3);
        // Id 3 is the second of the two hits. The plan keeps that picked id rather than defaulting
        // to the first hit, 7, and WillInsert is false, so no new person row is planned.
        Assert.Equal(3, plan.ExistingPersonId);
        Assert.False(plan.WillInsert);
    }

    [Fact]
    public void Phone_numbers_are_formatted_and_bad_ones_refused()
    {
        // Dots are accepted as separators. The ten digits 5551234567 come out in the
        // area-code-in-parentheses form; the out value discarded here is the refusal message slot.
        Assert.True(PersonValidator.TryFormatPhone("555.123.4567", out string local, out _));
        Assert.Equal("(555) 123-4567", local);
        // Eleven digits that start with 1 are taken as the country code, which adds a "+1 " prefix
        // in front of the same ten-digit layout.
        Assert.True(PersonValidator.TryFormatPhone("1 555 123 4567", out string withOne, out _));
        Assert.Equal("+1 (555) 123-4567", withOne);
        // Five digits fit neither the ten-digit nor the eleven-digit form, so formatting is
        // refused and the call returns false.
        Assert.False(PersonValidator.TryFormatPhone("12345", out _, out _));
        // An empty first value does not let a malformed second value through; the pair is refused
        // as a whole.
        Assert.False(PersonValidator.TryValidateContact(string.Empty, "not an address", out _));
    }

    // --- Church Directory ----------------------------------------------------------------------

    [Fact]
    public void Directory_preview_places_the_phone_list_after_the_cover_or_before_the_back()
    {
        // 3 households and a 2-page phone list: cover, 3 households, 2 list pages, ending.
        Assert.Equal(7, ChurchDirectoryBook.PreviewPageCount(3, 2));
        // Pages are counted from 0, with the cover at page 0. With the list after the cover, page
        // 1 is the first list page. With the list at the back and 3 households, pages 1 to 3 are
        // households, 4 and 5 are the list, and 6 is the ending, which gives the count of 7.
        Assert.Equal(DirectoryPreviewPart.PhoneList, ChurchDirectoryBook.PreviewPartOf(1, 3, 2, true));
        Assert.Equal(DirectoryPreviewPart.Household, ChurchDirectoryBook.PreviewPartOf(1, 3, 2, false));
        // Page 5 is the second of the two list pages when the list comes after the households: 1
        // cover + 3 households = page 4 for the first list page, then 5.
        Assert.Equal(DirectoryPreviewPart.PhoneList, ChurchDirectoryBook.PreviewPartOf(5, 3, 2, false));
        Assert.Equal(DirectoryPreviewPart.Ending, ChurchDirectoryBook.PreviewPartOf(6, 3, 2, false));
        // Household index 0 with a 2-page list placed after the cover lands on page 3: cover at 0,
        // list at 1 and 2, then the first household.
        Assert.Equal(3, ChurchDirectoryBook.PreviewPageOfHousehold(0, 2, true));
    }

    /// <summary>
    /// Reading the four calls together: a true flag with a non-empty family picture wins; otherwise
    /// the portrait is used only when the member count is 1. An empty family array counts as no
    /// picture, and two or more members get nothing.
    /// </summary>
    [Fact]
    public void Directory_household_picture_falls_back_only_for_a_household_of_one()
    {
        byte[] family = { 1 };
        byte[] portrait = { 2 };
        // Assert.Same checks reference identity, so the family array is handed back as is, not
        // copied.
        Assert.Same(family, ChurchDirectorySheet.HouseholdPicture(true, family, 4, portrait));
        Assert.Same(portrait, ChurchDirectorySheet.HouseholdPicture(false, family, 1, portrait));
        // Same inputs as the call above except two members instead of one, which removes the
        // portrait fallback and yields null.
        Assert.Null(ChurchDirectorySheet.HouseholdPicture(false, family, 2, portrait));
        // The flag is true but the family array is empty. With two members the portrait is not
        // used either, so the result is null.
        Assert.Null(ChurchDirectorySheet.HouseholdPicture(true, new byte[0], 2, portrait));
    }

    [Fact]
    public void Directory_Address_box_shows_the_person_tip_for_a_person_and_the_family_tip_again_for_a_family()
    {
        // The form is constructed but never shown. Its controls exist after construction, which is
        // enough to read tooltips and call ShowPanelMode.
        using var directory = new PrineZo.Forms.FormChurchDirectory();
        // ShowPanelMode is private, so it is reached by reflection. The bool picks person mode
        // when true and family mode when false.
        void ShowPanelMode(bool person) => typeof(PrineZo.Forms.FormChurchDirectory).GetMethod("ShowPanelMode", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(directory, new object[] { person });
        // Controls.Find with true searches nested containers. Single makes the test fail if the
        // check box is missing or the name is used twice.
        Control address = directory.Controls.Find("CheckBoxIncludeAddress", true).Single();
        // The private static LorleVelToolTips.For returns the ToolTip component attached to a
        // control, and GetToolTip reads the text it currently holds for the address check box.
        string Tip() => ((ToolTip)typeof(PrineZo.UI.LorleVelToolTips).GetMethod("For", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { address })!).GetToolTip(address);

        ShowPanelMode(false);
        Assert.Equal(Strings.Get("ChurchDirectory_CheckBoxIncludeAddress_ToolTip"), Tip());
        ShowPanelMode(true);
        Assert.Equal(Strings.Get("ChurchDirectory_PersonAddress_ToolTip"), Tip());
        // Switching back from person mode must restore the family text, not leave the person text
        // on the box. This third check catches a tip that is set only once.
        ShowPanelMode(false);
        Assert.Equal(Strings.Get("ChurchDirectory_CheckBoxIncludeAddress_ToolTip"), Tip());
    }

    [Fact]
    public void Selecting_a_family_whose_picture_read_fails_finishes_with_no_picture_on_file()
    {
        using var directory = new PrineZo.Forms.FormChurchDirectory();
        // DirectoryEntry is a private nested type. An instance is built empty and only its Family
        // field is filled, which is all ShowPortrait needs to start the household picture read.
        Type entryType = typeof(PrineZo.Forms.FormChurchDirectory).GetNestedType("DirectoryEntry", BindingFlags.NonPublic)!;
        object entry = Activator.CreateInstance(entryType)!;
        entryType.GetField("Family")!.SetValue(entry, new FamilyDatabase.Family { FamilyId = 7, FamilyName = "Quill" });
        PropertyInfo picture = entryType.GetProperty("HouseholdPicture")!;
        Exception? crash = null;
        // Any exception raised on the UI thread while messages are pumped goes to
        // Application.ThreadException. Capturing it here turns a crash into a test failure, and
        // the finally below unhooks it so later tests are not affected.
        System.Threading.ThreadExceptionEventHandler caught = (_, e) => crash = e.Exception;
        Application.ThreadException += caught;
        try
        {
            // A connection string the driver refuses makes the household picture read throw.
            using (PrineZoDatabase.UseConnection("Server=127.0.0.1;Not An Option=1"))
            {
                // ShowPortrait gets the entry and a null second argument. The picture read it
                // starts runs under the refusing connection, so it fails instead of returning
                // bytes.
                typeof(PrineZo.Forms.FormChurchDirectory).GetMethod("ShowPortrait", BindingFlags.NonPublic | BindingFlags.Instance)!
                    .Invoke(directory, new object?[] { entry, null });
                // The loop pumps UI messages for at most 10 seconds. It stops as soon as
                // HouseholdPicture is no longer null or a thread exception is caught, so it treats
                // null as "read not finished yet".
                for (DateTime until = DateTime.Now.AddSeconds(10); picture.GetValue(entry) == null && crash == null && DateTime.Now < until;)
                    Application.DoEvents();
            }
        }
        finally { Application.ThreadException -= caught; }
        // No exception may reach the UI thread: the failed read must be handled inside the form.
        Assert.Null(crash);
        // A failed read finishes with an empty array, not null. That both ends the wait above and
        // records "no picture on file" for the entry.
        Assert.Equal(Array.Empty<byte>(), (byte[]?)picture.GetValue(entry));
    }

    // --- Visitor ---------------------------------------------------------------------------------

    [Fact]
    public void A_visitor_card_is_opened_merged_reopened_or_left_alone()
    {
        // The first argument false always opens a new card here, whatever the other two are. With
        // it true and the third argument false, an "open" status is skipped. With both true, a
        // snoozed card is merged, and a closed status or a null status is reopened, so a missing
        // status is handled like a closed one.
        Assert.Equal(VisitorFollowUpPolicy.Opened, VisitorFollowUpPolicy.Decide(false, null, false));
        Assert.Equal(VisitorFollowUpPolicy.Skipped, VisitorFollowUpPolicy.Decide(true, "open", false));
        Assert.Equal(VisitorFollowUpPolicy.Merged, VisitorFollowUpPolicy.Decide(true, "Snoozed", true));
        Assert.Equal(VisitorFollowUpPolicy.Reopened, VisitorFollowUpPolicy.Decide(true, "closed", true));
        Assert.Equal(VisitorFollowUpPolicy.Reopened, VisitorFollowUpPolicy.Decide(true, null, true));
    }

    [Fact]
    public void A_welcome_form_mail_with_a_blank_email_keeps_the_next_line_out_of_it()
    {
        // The Email line has nothing after the colon. The parser must stop at that line break
        // rather than take the following Phone line as the address. The second argument supplies a
        // received date for the capture.
        VisitorWelcomeCapture capture = VisitorWelcomeFormText.Parse(
            "First name: Mara\nLast name: Quince\nEmail:\nPhone: 555-0142\nOK to email: no\n", new DateTime(2026, 5, 3))!;
        // Email comes back as an empty string, not null and not the phone line's text.
        Assert.Equal(string.Empty, capture.Email);
        // The phone value is kept exactly as written in the mail, dash included.
        Assert.Equal("555-0142", capture.Phone);
    }

    // --- Membership import -------------------------------------------------------------------

    [Fact]
    public void Import_reads_names_dates_and_phones_the_way_spreadsheets_write_them()
    {
        // In the comma form "Last, First Middle", the part before the comma is the last name. The
        // rest is split into first name and middle initial, and the result is returned as (first,
        // middle, last).
        Assert.Equal(("John", "A.", "Smith"), MembershipText.SplitFullName("Smith, John A."));
        // Without a comma, the last word is the last name. Extra inner spaces and spaces at either
        // end are dropped before splitting.
        Assert.Equal(("John", "A.", "Smith"), MembershipText.SplitFullName("  John  A. Smith "));
        // A single word becomes the first name. Middle and last are empty strings, not null.
        Assert.Equal(("Cher", "", ""), MembershipText.SplitFullName("Cher"));
        // Semicolons and the word "and" both separate children, but a plain space does not, so a
        // two-word child name stays whole.
        Assert.Equal(new[] { "Ann", "Ben", "Cara Lee" }, MembershipText.SplitChildren("Ann; Ben and Cara Lee"));

        // MatchKey lowercases and drops the period, apostrophe and space: "St. Mark's" becomes
        // "stmarks", so spelling variants of a name compare equal.
        Assert.Equal("stmarks", MembershipText.MatchKey("St. Mark's"));
        // An accented letter and its plain form give the same key, so accents are folded away
        // before comparing.
        Assert.Equal(MembershipText.MatchKey("José"), MembershipText.MatchKey("jose"));
        // HeaderKey trims, lowercases and drops the hyphen, so a header written " E-Mail " maps to
        // the same key as "email".
        Assert.Equal("email", MembershipText.HeaderKey(" E-Mail "));

        // The slash form is read month first: 3/17/1980 is the 17th day of the third month, since
        // no month 17 exists.
        Assert.True(ImportDates.TryParse("3/17/1980", out DateTime slash));
        Assert.Equal(new DateTime(1980, 3, 17), slash);
        // A year-month-day value with a 24-hour time keeps the hour and minute, with seconds at
        // zero.
        Assert.True(ImportDates.TryParse("2024-05-01 14:30", out DateTime withTime));
        Assert.Equal(new DateTime(2024, 5, 1, 14, 30, 0), withTime);
        // This goes through MembershipText.TryParseDate, not ImportDates. An unbroken run of eight
        // digits is refused rather than split into year, month and day.
        Assert.False(MembershipText.TryParseDate("12345678", out _));

        // The +1 country code, spaces, parentheses, dots and dashes are all ignored, so the two
        // spellings of the same ten digits are equal.
        Assert.True(MembershipText.SamePhone("+1 (555) 123-4567", "555.123.4567"));
        // A seven-digit number is not counted as matching a ten-digit one whose last digits
        // differ; here the final digits are 7 and 8.
        Assert.False(MembershipText.SamePhone("123-4567", "555-123-4568"));
        // Two blank phones are never a match, so rows with no phone are not merged on that basis.
        Assert.False(MembershipText.SamePhone("", ""));
    }

    [Fact]
    public void A_birthday_without_a_year_is_kept_with_the_unknown_year_mark()
    {
        // A month name and day with no year still parse, into a date whose year is the placeholder
        // that CalendarDay.YearKnown reports as unknown.
        Assert.True(MembershipText.TryParsePartialDate("June 12", out DateTime noYear));
        Assert.False(CalendarDay.YearKnown(noYear));
        // The month and day survive: June 12 comes back as month 6, day 12.
        Assert.Equal((6, 12), (noYear.Month, noYear.Day));
        // When the year is given, TryParsePartialDate returns the full date unchanged, with its
        // real year.
        Assert.True(MembershipText.TryParsePartialDate("6/12/1990", out DateTime full));
        Assert.Equal(new DateTime(1990, 6, 12), full);
        // Free text with no month or day is refused, and the method returns false.
        Assert.False(MembershipText.TryParsePartialDate("sometime", out _));
    }

    // --- Canvass -------------------------------------------------------------------------------

    [Fact]
    public void Canvass_wizard_opens_at_the_step_the_area_has_reached()
    {
        // The wizard step is 1-based. With both flags false the area starts at step 1, and the
        // second flag alone jumps to step 3.
        Assert.Equal(1, CanvassSteps.ForArea(false, false, 0, 0, 0));
        Assert.Equal(3, CanvassSteps.ForArea(false, true, 0, 0, 0));
        // Both flags true gives step 4. From there the three counts decide between step 5 and the
        // last step.
        Assert.Equal(4, CanvassSteps.ForArea(true, true, 0, 0, 0));
        // With the counts 4, 3 and 40 the area stops at step 5. Raising the second count to 4,
        // equal to the first, moves it to the final step, CanvassSteps.Count.
        Assert.Equal(5, CanvassSteps.ForArea(true, true, 4, 3, 40));
        Assert.Equal(CanvassSteps.Count, CanvassSteps.ForArea(true, true, 4, 4, 40));
        // At step 2, a false first flag blocks Next even when the other flags are true.
        Assert.False(CanvassSteps.AllowNext(2, false, true, true));
        // On the last step Next is never allowed, whatever the flags are.
        Assert.False(CanvassSteps.AllowNext(CanvassSteps.Count, true, true, true));
    }

    // A walk sheet of two stops on Oak St, the second with a note kept from an earlier visit.
    private static FormCanvassEntry WalkSheet() => new FormCanvassEntry(true, new[]
    {
        new CanvassStopRow { StopId = 1, Street = "Oak St", Address = "12" },
        new CanvassStopRow { StopId = 2, Street = "Oak St", Address = "14", Note = "Dog in the yard" },
    });

    // Saves the selected door the way Save This Door does, and waits for the save to finish.
    private static void SaveDoor(FormCanvassEntry entry)
    {
        // SaveCurrent is the private method behind Save This Door. The save runs while the private
        // _busy flag is true, and the loop keeps the UI thread processing messages for up to 20
        // seconds until the flag clears.
        typeof(FormCanvassEntry).GetMethod("SaveCurrent", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(entry, null);
        FieldInfo busy = typeof(FormCanvassEntry).GetField("_busy", BindingFlags.NonPublic | BindingFlags.Instance)!;
        for (DateTime until = DateTime.Now.AddSeconds(20); (bool)busy.GetValue(entry)! && DateTime.Now < until;)
            Application.DoEvents();
    }

    /// <summary>
    /// Reads a private instance field by name and casts it to the expected type. A wrong name fails
    /// on the null-forgiving access, and a wrong type fails on the cast.
    /// </summary>
    private static T CanvassPart<T>(FormCanvassEntry entry, string name) => (T)typeof(FormCanvassEntry).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(entry)!;

    [Fact]
    public void Saving_a_door_moves_to_the_next_stop_showing_that_stops_own_note()
    {
        using FormCanvassEntry entry = WalkSheet();
        // The walk sheet starts on the first stop, which has no note, so this saves that first
        // door.
        SaveDoor(entry);
        // After the save the selection moves to index 1, the second stop on the sheet.
        Assert.Equal(1, CanvassPart<ListBox>(entry, "_list").SelectedIndex);
        // The note box shows the note stored with the newly selected stop, not the empty note from
        // the door just saved.
        Assert.Equal("Dog in the yard", CanvassPart<TextBox>(entry, "_note").Text);
    }

    [Fact]
    public void Saving_a_door_with_a_chosen_person_leaves_no_one_chosen_for_the_next_door()
    {
        using FormCanvassEntry entry = WalkSheet();
        // _people is the person picker on the entry form. ShowPerson fills it with person 41 as if
        // the canvasser had chosen that person at the door.
        var picker = CanvassPart<PrineZo.CustomControls.PersonNameContactControl>(entry, "_people");
        picker.ShowPerson(new PeopleDatabase.Person { PersonId = 41, FirstName = "Ann", LastName = "Lee" });
        SaveDoor(entry);
        Assert.Equal(1, CanvassPart<ListBox>(entry, "_list").SelectedIndex);
        // After the save the picker is back to PersonId 0 with empty first and last names, so the
        // next door starts with no one chosen.
        Assert.Equal((0, "", ""), (picker.PersonId, picker.FirstName, picker.LastName));
    }
    // --- On this machine's MariaDB: the saves the People and Import screens make ------------------

    [Fact]
    public void People_save_adds_a_person_with_a_new_household_reopens_it_and_refuses_the_same_name_twice()
    {
        // FreshDatabase returns a connection string for a new scratch database with the given
        // name. DropDatabase in the finally removes it even when an assertion throws.
        string connection = FreshDatabase("prinezo_test_people");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                // The schema is applied first, because the scratch database starts empty and every
                // save below needs its tables.
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                // The household is built the way FormPeople builds it from its boxes.
                FamilyDatabase.Family household = AddPersonEntry.NewHousehold("Abernathy", "", "12 Oak St", "", "Macon", "GA", "31201", "United States - US");
                var ruth = new PeopleDatabase.Person { FirstName = "Ruth", LastName = "Abernathy", Gender = "Female", Email = "ruth@example.org" };
                HouseholdPersonSaveResult saved = HouseholdPersonSave.TrySave(ruth, household, createHousehold: true);
                // Passing saved.Problem as the message shows the save's own reason text if it
                // fails.
                Assert.True(saved.Saved, saved.Problem);

                PeopleDatabase.Person reopened = PeopleDatabase.Instance.GetPersonById(saved.PersonId, false);
                // The person read back from the database has the household id the save reported,
                // which ties the new person to the new household row.
                Assert.Equal(("Ruth", "ruth@example.org", saved.FamilyId), (reopened.FirstName, reopened.Email, reopened.FamilyId));
                FamilyDatabase.Family family = FamilyDatabase.Instance.GetFamilyById(saved.FamilyId);
                // The city, state and zip typed for the household are the values stored on the
                // family row.
                Assert.Equal(("Abernathy", "Macon", "GA", "31201"), (family.FamilyName, family.City, family.State, family.Zip));

                // A second person joins the same household; the same name again is stopped as a duplicate.
                var tom = new PeopleDatabase.Person { FirstName = "Tom", LastName = "Abernathy", FamilyId = saved.FamilyId };
                // The household object now carries the id made by the first save, so later saves
                // with createHousehold false join that row instead of making another.
                household.FamilyId = saved.FamilyId;
                HouseholdPersonSaveResult second = HouseholdPersonSave.TrySave(tom, household, createHousehold: false);
                Assert.True(second.Saved, second.Problem);
                // The second person joins the existing household, which now has 2 members.
                Assert.Equal(2, PeopleDatabase.Instance.GetPeopleByFamilyId(saved.FamilyId).Count);
                HouseholdPersonSaveResult again = HouseholdPersonSave.TrySave(new PeopleDatabase.Person { FirstName = "Ruth", LastName = "Abernathy" }, household, createHousehold: false);
                Assert.False(again.Saved);
                // A second person with the same first and last name in the household is refused
                // and flagged Duplicate rather than saved.
                Assert.True(again.Duplicate);
                // A blank first name is refused before anything is written.
                Assert.False(HouseholdPersonSave.TrySave(new PeopleDatabase.Person { FirstName = " ", LastName = "Abernathy" }, household, false).Saved);
                // A whitespace-only first name is refused before any write: the household still
                // has 2 members.
                Assert.Equal(2, PeopleDatabase.Instance.GetPeopleByFamilyId(saved.FamilyId).Count);
            }
        }
        finally { DropDatabase(connection); }
    }

    [Fact]
    public void Membership_import_plans_a_file_commits_it_and_skips_only_a_person_matched_beyond_the_name()
    {
        string connection = FreshDatabase("prinezo_test_membership");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                // A header row and three data rows. The first two share an address and city, and
                // the last has no first name.
                byte[] csv = System.Text.Encoding.UTF8.GetBytes(
                    "First,Last,Email,Address,City\n" +
                    "Ann,Marsh,ann@example.org,4 Elm St,Perry\n" +
                    "Ben,Marsh,,4 Elm St,Perry\n" +
                    ",Nobody,,,\n");
                // The CSV bytes are read into a file object with its header and rows.
                MembershipCsvFile file = MembershipCsvReader.Read(csv);
                // Fields are mapped by column position, one entry per header column, in the same
                // order as the header.
                var mapping = new[] { MembershipField.FirstName, MembershipField.LastName, MembershipField.Email, MembershipField.Address, MembershipField.City };
                // No existing people are passed, so nothing can match. Only the nameless row is
                // skipped, and that skip is reported in Problems.
                MembershipImportPlan plan = MembershipImportPlan.Build(file, mapping, Array.Empty<MembershipExistingPerson>(), false, Array.Empty<string>());
                Assert.Equal(2, plan.PeopleToAdd);
                Assert.Equal(1, plan.PeopleToSkip);
                Assert.NotEmpty(plan.Problems);

                MembershipImportResult result = MembershipImportWriter.Commit(plan);
                Assert.True(result.Ok, result.Error);
                // The two rows sharing an address become one household with both people in it.
                Assert.Equal((1, 2), (result.HouseholdsAdded, result.PeopleAdded));
                PeopleDatabase.Person ann = PeopleDatabase.Instance.GetPeopleByName("Ann", "Marsh", "").Single();
                // The household city comes from the file's City column for that row.
                Assert.Equal("Perry", FamilyDatabase.Instance.GetFamilyById(ann.FamilyId).City);

                // The same file again: Ann matches by name and email and starts at Skip; Ben matches by
                // name only, so he is added again with a warning.
                var existing = PeopleDatabase.Instance.GetAllPeople(false).Select(person => new MembershipExistingPerson
                {
                    PersonId = person.PersonId, FamilyId = person.FamilyId, FirstName = person.FirstName ?? "",
                    LastName = person.LastName ?? "", Email = person.Email ?? "", MiddleName = "", PreferredName = "", CellPhone = ""
                }).ToList();
                // Now matched against the people just added: the first row matches on name and
                // email and is skipped. The second matches on name only and is added again with a
                // warning. The nameless row is still skipped, which makes 1 to add and 2 to skip.
                MembershipImportPlan second = MembershipImportPlan.Build(file, mapping, existing, false, Array.Empty<string>());
                Assert.Equal((1, 2), (second.PeopleToAdd, second.PeopleToSkip));
                Assert.NotEmpty(second.People.Single(person => person.FirstName == "Ben").Warnings);
            }
        }
        finally { DropDatabase(connection); }
    }

    [Fact]
    public void Visitor_desk_registers_a_first_visit_counts_the_return_and_refuses_a_blank_first_name()
    {
        string connection = FreshDatabase("prinezo_test_visitor");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                // FormVisitor.Instance is a shared form. Initialize resets its boxes before each
                // registration so values from the previous one do not carry over.
                FormVisitor form = FormVisitor.Instance;
                T Part<T>(string name) => (T)typeof(FormVisitor).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(form)!;
                void Register(string first, string last)
                {
                    form.Initialize();
                    // Household index 0 is selected so the household requirement is met and only
                    // the name rules are tested.
                    Part<ComboBox>("ComboBoxHousehold").SelectedIndex = 0;
                    Part<TextBox>("TextBoxFirstName").Text = first;
                    Part<TextBox>("TextBoxLastName").Text = last;
                    // The private click handler is called directly with the form as sender, the
                    // same work the Register button runs.
                    typeof(FormVisitor).GetMethod("ButtonRegisterVisitor_Click", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(form, new object[] { form, EventArgs.Empty });
                }

                // A whitespace-only first name is refused, and no person with that last name is
                // written.
                Register(" ", "Vance");
                Assert.Empty(PeopleDatabase.Instance.GetPeopleByName("", "Vance", ""));
                Register("Nora", "Vance");
                // The first registration records one visit for the new visitor.
                Assert.Equal(1, PrineZoDatabase.Instance.FindVisitorByName("Nora", "Vance")!.Value.NumberOfVisits);
                // The same visitor again, typed another way, is a return visit, not a second person.
                Register(" nora", "VANCE ");
                Assert.Equal(2, PrineZoDatabase.Instance.FindVisitorByName("Nora", "Vance")!.Value.NumberOfVisits);
                Assert.Single(PeopleDatabase.Instance.GetPeopleByName("Nora", "Vance", ""));
                // The shared instance is disposed so later tests work with a fresh form.
                form.Dispose();
            }
        }
        finally { DropDatabase(connection); }
    }
    [Fact]
    public void Visitor_desk_with_Contact_visitor_ticked_puts_the_visitor_on_the_follow_up_list()
    {
        string connection = FreshDatabase("prinezo_test_visitor_followup");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                FormVisitor form = FormVisitor.Instance;
                T Part<T>(string name) => (T)typeof(FormVisitor).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(form)!;
                void Register(string first, string email, bool contact)
                {
                    form.Initialize();
                    Part<ComboBox>("ComboBoxHousehold").SelectedIndex = 0;
                    Part<TextBox>("TextBoxFirstName").Text = first;
                    Part<TextBox>("TextBoxLastName").Text = "Quince";
                    Part<TextBox>("TextBoxEmail").Text = email;
                    Part<CheckBox>("CheckBoxContactVisitor").Checked = contact;
                    typeof(FormVisitor).GetMethod("ButtonRegisterVisitor_Click", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(form, new object[] { form, EventArgs.Empty });
                }
                // Looks up a registered visitor's person id. The null-forgiving Value throws if
                // the visitor was not saved.
                int Id(string first) => PrineZoDatabase.Instance.FindVisitorByName(first, "Quince")!.Value.PersonId;

                Register("Mara", "mara.quince@example.org", true);
                // Contact visitor is unticked here, so this visitor gets no follow-up card.
                Register("Pip", "", false);
                VisitorFollowUpItem card = Assert.Single(PrineZoDatabase.Instance.ListVisitorFollowUps(false));
                // The only open card belongs to the visitor who ticked Contact visitor, and its
                // source is the kiosk source.
                Assert.Equal((Id("Mara"), VisitorFollowUpPolicy.KioskSource), (card.PersonId, card.Source));
                // Pip comes back and asks to be contacted this time.
                Register("Pip", "", true);
                // The return visit with the box ticked adds a card for the second visitor. Ids are
                // sorted so the check does not depend on list order.
                Assert.Equal(new[] { Id("Mara"), Id("Pip") }, PrineZoDatabase.Instance.ListVisitorFollowUps(false).Select(row => row.PersonId).OrderBy(id => id));
                form.Dispose();
            }
        }
        finally { DropDatabase(connection); }
    }

    [Fact]
    public void A_neighborhood_visit_follow_up_marked_done_is_kept_in_its_history()
    {
        string connection = FreshDatabase("prinezo_test_canvass_followup_done");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                // A follow-up opened from a canvass stop carries no person.
                int followUp = PrineZoDatabase.Instance.OpenCanvassFollowUp(12, "Mara", "12 Oak St", "555-0142", DateTime.Now);
                Assert.True(followUp > 0);
                // Marking done returns true and records who did it, a note, a time and the way it
                // was done.
                Assert.True(PrineZoDatabase.Instance.MarkVisitorFollowUpDone(followUp, "Dana", "Left a card", DateTime.Now, "visit"));
                // The history for the follow-up contains a "done" entry, so marking it done is
                // logged rather than only changing its state.
                Assert.Contains(PrineZoDatabase.Instance.ListVisitorFollowUpHistory(followUp), row => row.Kind == "done");
            }
        }
        finally { DropDatabase(connection); }
    }

    [Fact]
    public void Visitor_desk_stores_the_how_heard_key_and_the_new_household_address_and_lists_the_visitor()
    {
        string connection = FreshDatabase("prinezo_test_visitor_desk");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                FormVisitor form = FormVisitor.Instance;
                T Part<T>(string name) => (T)typeof(FormVisitor).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(form)!;
                // Save calls the private Register click handler directly, as a button press would.
                void Save() => typeof(FormVisitor).GetMethod("ButtonRegisterVisitor_Click", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(form, new object[] { form, EventArgs.Empty });
                form.Initialize();
                Part<TextBox>("TextBoxFirstName").Text = "Lena";
                Part<TextBox>("TextBoxLastName").Text = "Orchard";
                // No household chosen yet: nothing is written.
                Save();
                // With no household selected, the status label shows the need-household message
                // and the save stops there.
                Assert.Equal(Strings.Get("Person_VisitorDetails_NeedHousehold"), Part<Label>("LabelStatus").Text);
                Assert.Empty(PeopleDatabase.Instance.GetPeopleByName("Lena", "Orchard", ""));

                Part<ComboBox>("ComboBoxHousehold").SelectedIndex = 0;
                Part<TextBox>("TextBoxStreet").Text = "5 Elm St";
                // The how-heard combo is set by the position of HeardDriveBy in
                // VisitorEntry.HeardKeys, which relies on the combo's items being in HeardKeys
                // order.
                Part<ComboBox>("ComboBoxHowHeard").SelectedIndex = Array.IndexOf(VisitorEntry.HeardKeys, VisitorEntry.HeardDriveBy);
                Save();
                PrineZoDatabase.Visitor visitor = PrineZoDatabase.Instance.FindVisitorByName("Lena", "Orchard")!.Value;
                // The stored value is the key, not the text shown in the combo.
                Assert.Equal(VisitorEntry.HeardDriveBy, visitor.HowHeard);
                // The street typed on the visitor form becomes the address of the visitor's
                // household.
                Assert.Equal("5 Elm St", FamilyDatabase.Instance.GetFamilyById(PeopleDatabase.Instance.GetPersonById(visitor.PersonId, false).FamilyId).Address);
                // After saving, the visitor list holds exactly one item, and its text starts with
                // the first and last name.
                Assert.StartsWith("Lena Orchard", Assert.Single(Part<ListBox>("ListBoxVisitors").Items).ToString());
                form.Dispose();
            }
        }
        finally { DropDatabase(connection); }
    }

    [Fact]
    public void First_visit_keeps_a_time_already_recorded_that_day_and_an_old_caption_is_not_a_how_heard_key()
    {
        var recorded = new DateTime(2026, 3, 1, 10, 30, 0);
        // The visit day and the recorded time fall on the same day, so the time already recorded
        // is kept rather than the later one.
        Assert.Equal(recorded, VisitorEntry.FirstVisit(new DateTime(2026, 3, 1, 18, 0, 0), recorded));
        // On a different day, the result is that day's date at midnight; the earlier recorded time
        // is dropped.
        Assert.Equal(new DateTime(2026, 3, 8), VisitorEntry.FirstVisit(new DateTime(2026, 3, 8, 9, 0, 0), recorded));
        // For the earliest date used here, with a recorded time on that same day, the midnight
        // value is returned and the recorded time is not kept.
        Assert.Equal(new DateTime(1900, 1, 1), VisitorEntry.FirstVisit(new DateTime(1900, 1, 1), new DateTime(1900, 1, 1, 8, 0, 0)));
        // A null how-heard value counts as known, so a visitor with no answer is accepted.
        Assert.True(VisitorEntry.IsKnownHeard(null));
        // Caption-like text that is not one of the keys is rejected.
        Assert.False(VisitorEntry.IsKnownHeard("Heard friend"));
    }

    [Fact]
    public void Household_window_counts_people_merges_into_another_household_and_deletes_only_empty_ones()
    {
        string connection = FreshDatabase("prinezo_test_households");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                // Makes a household and, when a first name is given, one member. An empty first
                // name leaves the household with no people.
                int Household(string name, string first)
                {
                    int id = FamilyDatabase.Instance.AddFamily(new FamilyDatabase.Family { FamilyName = name }, out _);
                    if (first.Length > 0)
                        PeopleDatabase.Instance.AddPerson(new PeopleDatabase.Person { FamilyId = id, FirstName = first, LastName = name, Gender = "", Email = "", CellPhone = "", Comments = "" }, out List<PeopleDatabase.Person> _, forceNew: true);
                    return id;
                }
                // Two households get one member each and the third gets none.
                int ames = Household("Ames", "Ada"), birch = Household("Birch", "Bo"), cole = Household("Cole", "");

                using (var window = new PrineZo.Forms.FormFamily())
                {
                    var list = (ListBox)typeof(PrineZo.Forms.FormFamily).GetField("ListBoxHouseholds", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(window)!;
                    // Each list item shows the name with its member count, using "person" for 1
                    // and "people" for 0.
                    Assert.Equal(new[] { "Ames (1 person)", "Birch (1 person)", "Cole (0 people)" }, list.Items.Cast<object>().Select(item => item.ToString()));
                }
                // Merging the second household into the first moves its member across. The first
                // then counts 2, and the second no longer appears in the list of all families
                // below.
                Assert.True(FamilyDatabase.Instance.MergeFamily(birch, ames));
                Assert.Equal(2, FamilyDatabase.Instance.GetMemberCounts(new[] { ames })[ames]);
                List<int> empty = FamilyDatabase.Instance.ListEmptyFamilyIds();
                Dictionary<int, int> counts = FamilyDatabase.Instance.GetMemberCounts(empty);
                // GetMemberCounts may leave out an id, so a missing entry is read as 0 members.
                // Only the household with no people is reported as empty.
                Assert.Equal(new[] { cole }, HouseholdAdmin.EmptyFamilyIds(empty.Select(id => new HouseholdAdmin.Headcount { FamilyId = id, Members = counts.TryGetValue(id, out int n) ? n : 0 })));
                // The empty household is deleted, leaving only the household that absorbed the
                // merge.
                Assert.True(FamilyDatabase.Instance.DeleteFamily(cole));
                Assert.Equal(new[] { "Ames" }, FamilyDatabase.Instance.GetAllFamilies().Select(family => family.FamilyName));
            }
        }
        finally { DropDatabase(connection); }
    }

    [Fact]
    public void A_household_is_never_merged_into_itself_and_a_headcount_with_people_is_not_empty()
    {
        // A household cannot merge into itself, and a source id of 0 is refused.
        Assert.False(HouseholdAdmin.CanMerge(5, 5));
        Assert.False(HouseholdAdmin.CanMerge(0, 7));
        // The same-id merge is refused by FamilyDatabase itself, here with no scratch database
        // scope open.
        Assert.False(FamilyDatabase.Instance.MergeFamily(5, 5));
        // Only id 3 is empty: id 4 has members, and id 0 is dropped even though it has none.
        Assert.Equal(new[] { 3 }, HouseholdAdmin.EmptyFamilyIds(new[]
        {
            new HouseholdAdmin.Headcount { FamilyId = 3, Members = 0 },
            new HouseholdAdmin.Headcount { FamilyId = 4, Members = 2 },
            new HouseholdAdmin.Headcount { FamilyId = 0, Members = 0 },
        }));
        // A null list gives an empty result rather than throwing.
        Assert.Empty(HouseholdAdmin.EmptyFamilyIds(null));
    }

    [Fact]
    public void Saving_a_person_keeps_the_household_home_phone_and_the_state_the_household_window_gave_it()
    {
        string connection = FreshDatabase("prinezo_test_people_household");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                // Made as the household window made it before it kept a country: a state and a home phone, no country.
                int familyId = FamilyDatabase.Instance.AddFamily(new FamilyDatabase.Family
                {
                    FamilyName = "Quillfeather", Address = "88 Prairie Ln", City = "Springfield", State = "IL", Zip = "62704", HomePhone = "(217) 555-0134",
                }, out _);
                // The person is added with forceNew set, and the returned id is used to load the
                // person on the form.
                int wren = PeopleDatabase.Instance.AddPerson(new PeopleDatabase.Person
                {
                    FamilyId = familyId, FirstName = "Wren", LastName = "Quillfeather", Gender = "Female", CellPhone = "(217) 555-0177", Email = "", Comments = "",
                }, out List<PeopleDatabase.Person> _, forceNew: true);

                using var people = new PrineZo.Forms.FormPeople();
                // The form is shown before LoadPerson runs, so it is fully set up when the person
                // is loaded.
                people.Show();
                typeof(PrineZo.Forms.FormPeople).GetMethod("LoadPerson", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(people, new object[] { wren });
                // Wren's new cell is typed into the phone box and saved.
                ((TextBox)typeof(PrineZo.Forms.FormPeople).GetField("TextBoxPersonPhone", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(people)!).Text = "(217) 555-0178";
                // The private save handler is called with a null argument, which is the way this
                // test drives a save.
                typeof(PrineZo.Forms.FormPeople).GetMethod("SaveSelectedPersonChangesToDatabase", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(people, new object[] { null! });

                // The new cell number typed into the phone box is what was stored for the person.
                Assert.Equal("(217) 555-0178", PeopleDatabase.Instance.GetPersonById(wren, false).CellPhone);
                FamilyDatabase.Family family = FamilyDatabase.Instance.GetFamilyById(familyId);
                // Saving the person leaves the household home phone as it was.
                Assert.Equal("(217) 555-0134", family.HomePhone);
                // The state still ends in the code, which allows it to be stored as either the
                // bare code or the name-and-code form.
                Assert.EndsWith("IL", family.State);
            }
        }
        finally { DropDatabase(connection); }
    }
    [Fact]
    public void A_visitation_form_from_the_mailbox_becomes_a_visit_request_waiting_for_the_staff_member_who_approves_it()
    {
        string connection = FreshDatabase("prinezo_test_visitation");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                int familyId = FamilyDatabase.Instance.AddFamily(new FamilyDatabase.Family { FamilyName = "Penwick" }, out _);
                int Person(string first, string email) => PeopleDatabase.Instance.AddPerson(new PeopleDatabase.Person
                {
                    FamilyId = familyId, FirstName = first, LastName = "Penwick", Email = email, Gender = "", CellPhone = "", Comments = "",
                }, out List<PeopleDatabase.Person> _, forceNew: true);
                int guest = Person("Orla", "orla.penwick@example.org");
                int pastor = Person("Abel", "abel@church.example");
                // The current user is set to the person added as the pastor, so the approval is
                // made by, and waits for, that person.
                Security.UserContext.Set(new Security.CurrentUser(1, pastor, "pastor", null, "Administrator", true, new List<ViewModels.UserManagerViewModel.ModulePermissionItem>()));
                // The request and the "recorded" notice the approval raises are answered as a user would, by closing them.
                using var answer = new System.Windows.Forms.Timer { Interval = 200 };
                // The timer closes every prompt it finds every 200 ms, so the modal prompts raised
                // during approval do not block the test. ToArray copies the open-forms list
                // because closing a form changes that collection.
                answer.Tick += (_, _) =>
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                        if (open is FormPromptResponse) open.Close();
                };
                answer.Start();
                try
                {
                    bool Approve(string from)
                    {
                        // Each mail gets a MessageId built from the sender, so the two submissions
                        // are distinct queued forms.
                        var mail = new MimeKit.MimeMessage { Subject = "[LorleVel Visitation] Hospital visit", MessageId = from + "@church.example" };
                        mail.From.Add(new MimeKit.MailboxAddress("Guest", from));
                        mail.Body = new MimeKit.TextPart("plain") { Text = "I am at St John's, room 4." };
                        // QueueOther puts the mail into the pending website forms, and the
                        // matching form is then found by submitter email.
                        WebsiteFormIntake.QueueOther(mail);
                        int formId = PrineZoDatabase.Instance.GetPendingWebsiteForms().Single(form => form.SubmitterEmail.Contains(from)).Id;
                        // FinishVisitation is private and static. Its bool result says whether the
                        // visit request was made.
                        return (bool)typeof(FormWebsiteApproval).GetMethod("FinishVisitation", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { formId })!;
                    }

                    // Someone People does not know is refused, and nothing is made.
                    Assert.False(Approve("stranger@example.org"));
                    // A sender with no matching person is refused, and no pending visitation
                    // request exists afterwards.
                    Assert.Empty(new VisitationRequestsDatabase().GetPendingVisitationRequests());

                    Assert.True(Approve("orla.penwick@example.org"));
                    VisitationRequestsDatabase.VisitationRequest request = Assert.Single(new VisitationRequestsDatabase().GetPendingVisitationRequests());
                    // The known guest is both requester and person to be visited. The visit is
                    // assigned to the current user's person.
                    Assert.Equal((guest, guest, (int?)pastor), (request.RequestorPersonId, request.VisitedPersonId, request.VisitedByPersonId));
                    // It waits in the pastor's Approval Queue, which opens Visitation.
                    Assert.Contains(PrineZoDatabase.Instance.ListOverdueWorkItems(DateTime.Now), item => item.QueueKey == "visitation" && item.AssignedPersonId == pastor);
                }
                finally
                {
                    // The timer is stopped and the user context cleared even if an assertion
                    // fails, so neither leaks into other tests.
                    answer.Stop();
                    Security.UserContext.Clear();
                }
            }
        }
        finally { DropDatabase(connection); }
    }
    [Fact]
    public void Sunday_School_class_screen_opens_Teacher_and_Class_Room_and_shows_a_closed_one_again()
    {
        string connection = FreshDatabase("prinezo_test_class_screen");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                // The teachers table is made once per process (one church database); this scratch one needs it again.
                typeof(PrineZoDatabase).GetField("_teacherPersonLinkReady", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(PrineZoDatabase.Instance, false);
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                FormSundaySchoolClass classes = FormSundaySchoolClass.Instance;
                classes.Show();
                // Finds a button by name anywhere inside a form and clicks it with PerformClick.
                void Press(Control on, string name) => ((Button)on.Controls.Find(name, true).Single()).PerformClick();

                Press(classes, "ButtonTeachers");
                // The Teachers window is owned by the class screen, and exactly one exists after
                // the first click.
                FormTeacher teachers = Assert.Single(classes.OwnedForms.OfType<FormTeacher>());
                Assert.True(teachers.Visible);
                // Teacher's Close only hides it, so the class screen shows that same window again.
                Press(teachers, "ButtonTeacherClose");
                // Close hides the Teacher window instead of disposing it.
                Assert.False(teachers.Visible);
                Press(classes, "ButtonTeachers");
                // The second click shows that same instance again; Assert.Same checks that no
                // second window was made.
                Assert.Same(teachers, Assert.Single(classes.OwnedForms.OfType<FormTeacher>()));
                Assert.True(teachers.Visible);
                Press(classes, "ButtonRooms");
                // Rooms opens exactly one owned class room window, and it is visible.
                Assert.True(Assert.Single(classes.OwnedForms.OfType<FormClassRoom>()).Visible);
                // The shared class screen is disposed so later tests start from a fresh one.
                classes.Dispose();
            }
        }
        finally { DropDatabase(connection); }
    }

    // --- People: a chosen household, the missing-name refusal, the overdue-alert choice, the address label ---

    [Fact]
    public void Choosing_a_household_turns_Save_on_for_a_named_person_and_a_missing_first_name_says_what_to_type()
    {
        string connection = FreshDatabase("prinezo_test_people_choose_household");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                // An administrator context with person id 0 is set for the form, and cleared in
                // the finally below.
                Security.UserContext.Set(new Security.CurrentUser(1, 0, "office.admin", null, "Administrator", true, new List<ViewModels.UserManagerViewModel.ModulePermissionItem>()));
                int familyId = FamilyDatabase.Instance.AddFamily(new FamilyDatabase.Family { FamilyName = "Helperpeople", City = "Springfield" }, out _);
                using var people = new PrineZo.Forms.FormPeople();
                people.Show();
                T Field<T>(string name) => (T)typeof(PrineZo.Forms.FormPeople).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(people)!;
                people.TextBoxPersonFirstName.Text = "Zed";
                people.TextBoxPersonLastName.Text = "Helperpeople";
                // First and last names alone do not enable Save while no household is chosen.
                Assert.False(Field<Button>("ButtonPeopleSave").Enabled);
                // Choosing the household through the private ApplyChosenHousehold handler turns
                // Save on.
                typeof(PrineZo.Forms.FormPeople).GetMethod("ApplyChosenHousehold", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(people, new object[] { familyId });
                Assert.True(Field<Button>("ButtonPeopleSave").Enabled);
                // A whitespace-only first name produces a message that says what is missing and
                // what to type.
                Assert.Equal("The first name is empty. Type the person's first name.", PersonNameRules.Message(" ", "Helperpeople"));
            }
        }
        finally
        {
            Security.UserContext.Clear();
            DropDatabase(connection);
        }
    }

    [Fact]
    public void A_persons_overdue_alert_choice_is_saved_and_an_unknown_channel_reads_back_as_email()
    {
        string connection = FreshDatabase("prinezo_test_people_overdue_choice");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                int familyId = FamilyDatabase.Instance.AddFamily(new FamilyDatabase.Family { FamilyName = "Helperpeople" }, out _);
                int amy = PeopleDatabase.Instance.AddPerson(new PeopleDatabase.Person { FamilyId = familyId, FirstName = "Amy", LastName = "Helperpeople" }, out _, forceNew: true);
                // A valid channel and cadence are saved and then read back unchanged.
                Assert.True(PrineZoDatabase.Instance.SaveOverdueAlertPreference(amy, new OverdueAlertPreference { Channel = "text", Cadence = "each" }));
                OverdueAlertPreference saved = PrineZoDatabase.Instance.ReadOverdueAlertPreference(amy);
                Assert.Equal(("text", "each"), (saved.Channel, saved.Cadence));
                Assert.True(PrineZoDatabase.Instance.SaveOverdueAlertPreference(amy, new OverdueAlertPreference { Channel = "fax", Cadence = "weekly" }));
                saved = PrineZoDatabase.Instance.ReadOverdueAlertPreference(amy);
                // The unknown channel is read back as email, and the cadence comes back as daily.
                Assert.Equal(("email", "daily"), (saved.Channel, saved.Cadence));
                // Person id 0 with a null preference is refused, and the save returns false.
                Assert.False(PrineZoDatabase.Instance.SaveOverdueAlertPreference(0, null));
            }
        }
        finally { DropDatabase(connection); }
    }

    [Fact]
    public void A_household_address_names_the_apartment_with_the_Apt_label()
    {
        var family = new FamilyDatabase.Family { FamilyId = 1, Address = "12 Helper Lane", ApartmentNumber = "4", City = "Springfield", State = "IL", Zip = "62701" };
        // The apartment is written as "Apt 4" after the street. The parts are joined with commas,
        // and the state and zip are separated by one space.
        Assert.Equal("12 Helper Lane, Apt 4, Springfield, IL 62701", PersonDetailsHandoff.FormatAddress(family));
    }

    [Fact]
    public void A_state_chosen_in_the_household_window_is_the_state_People_shows_for_that_household()
    {
        string connection = FreshDatabase("prinezo_test_household_state");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                using var window = new PrineZo.Forms.FormFamily();
                T Part<T>(string name) => (T)typeof(PrineZo.Forms.FormFamily).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(window)!;
                Part<TextBox>("TextBoxFamilyName").Text = "Hgstate Test";
                Part<ComboBox>("ComboBoxCountry").SelectedItem = "United States - US";
                Part<ComboBox>("ComboBoxState").SelectedItem = "Illinois - IL";
                // The private SaveHousehold returns true when the household is written. It sets
                // _selectedFamilyId, which is read below.
                Assert.True((bool)typeof(PrineZo.Forms.FormFamily).GetMethod("SaveHousehold", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(window, null)!);

                using var people = new PrineZo.Forms.FormPeople();
                people.Show();
                // Starting a new person in the saved household fills the person's address boxes
                // from that household.
                people.BeginNewPersonInHousehold(window._selectedFamilyId);
                var state = (ComboBox)typeof(PrineZo.Forms.FormPeople).GetField("ComboBoxPersonStateRegion", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(people)!;
                // The state list shows the same "name - code" item that was chosen in the
                // household window.
                Assert.Equal("Illinois - IL", state.SelectedItem);
            }
        }
        finally { DropDatabase(connection); }
    }

    [Fact]
    public void The_directory_preview_page_line_and_part_name_each_fit_between_Previous_and_Next()
    {
        // For English, page 12 of 30 with one household per page gives two lines separated by a
        // newline.
        string label = ChurchDirectoryBook.PreviewPageLabel("en", 12, 30, DirectoryPreviewPart.Household);
        Assert.Equal("Page 12 of 30\n1 household / page", label);
        // The page label between the two buttons is 148 px wide, in 9 pt.
        using var font = new System.Drawing.Font("Segoe UI", 9F);
        foreach (string line in label.Split('\n'))
            Assert.True(TextRenderer.MeasureText(line, font).Width <= 148, line);
    }

    [Fact]
    public void The_visitor_State_box_shows_a_whole_state_and_the_address_boxes_do_not_overlap()
    {
        string connection = FreshDatabase("prinezo_test_visitor_state_box");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                using FormVisitor visitor = FormVisitor.Instance;
                var state = (TextBox)typeof(FormVisitor).GetField("TextBoxState", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(visitor)!;
                // A household's state is stored as the name and code People lists, such as "Illinois - IL".
                Assert.True(TextRenderer.MeasureText("Illinois - IL", state.Font).Width < state.ClientSize.Width);
                // All controls sharing the State box's parent are compared pairwise. Any overlap
                // fails the test and names the pair.
                List<Control> row = state.Parent!.Controls.Cast<Control>().ToList();
                foreach (Control one in row)
                    foreach (Control other in row.Where(other => other != one))
                        Assert.False(one.Bounds.IntersectsWith(other.Bounds), one.Text + " / " + other.Name);
            }
        }
        finally { DropDatabase(connection); }
    }

    [Fact]
    public void Canvass_lookup_of_a_us_street_and_city_asks_the_census_first()
    {
        // Plan returns the lookup steps in order. For a street and city with default country US,
        // the first step asks the census.
        CanvassLookupStep first = CanvassAddress.Plan("12 Oak St, Springfield", "US").First();
        Assert.True(first.Census);
        // Adding a full state name still starts with the census.
        Assert.True(CanvassAddress.Plan("12 Oak St, Springfield, Illinois", "US").First().Census);
        // An address that ends in another country and postcode does not start with the census,
        // even when the default country is US.
        Assert.False(CanvassAddress.Plan("1 High St, London, SW1A 2AA, United Kingdom", "US").First().Census);
    }

    [Fact]
    public void Typing_in_the_household_box_without_choosing_one_keeps_the_person_in_their_household_on_save()
    {
        string connection = FreshDatabase("prinezo_test_people_household_typed");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                int familyId = FamilyDatabase.Instance.AddFamily(new FamilyDatabase.Family
                {
                    FamilyName = "Ashgrove", Address = "5 Mill Rd", City = "Springfield", State = "IL", Zip = "62704",
                }, out _);
                int tamsin = PeopleDatabase.Instance.AddPerson(new PeopleDatabase.Person
                {
                    FamilyId = familyId, FirstName = "Tamsin", LastName = "Ashgrove", Gender = "Female", CellPhone = "", Email = "", Comments = "",
                }, out List<PeopleDatabase.Person> _, forceNew: true);

                using var people = new PrineZo.Forms.FormPeople();
                people.Show();
                var flags = BindingFlags.NonPublic | BindingFlags.Instance;
                typeof(PrineZo.Forms.FormPeople).GetMethod("LoadPerson", flags)!.Invoke(people, new object[] { tamsin });
                // A few letters typed into the household box, then no household chosen from the list.
                var pick = (ComboBox)typeof(PrineZo.Forms.FormPeople).GetField("_householdPick", flags)!.GetValue(people)!;
                pick.Text = "Qx";
                // Setting Text in code does not raise TextUpdate, so the handler is called
                // directly to act as typing.
                typeof(PrineZo.Forms.FormPeople).GetMethod("HouseholdPick_TextUpdate", flags)!.Invoke(people, new object[] { pick, EventArgs.Empty });
                typeof(PrineZo.Forms.FormPeople).GetMethod("SaveSelectedPersonChangesToDatabase", flags)!.Invoke(people, new object[] { null! });

                // The typed letters choose no household, so the save keeps the person's original
                // household id.
                Assert.Equal(familyId, PeopleDatabase.Instance.GetPersonById(tamsin, false).FamilyId);
            }
        }
        finally { DropDatabase(connection); }
    }

    [Fact]
    public void A_website_request_for_the_household_on_the_card_leaves_the_edits_the_user_keeps()
    {
        string connection = FreshDatabase("prinezo_test_people_request_keep_edits");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                int familyId = FamilyDatabase.Instance.AddFamily(new FamilyDatabase.Family { FamilyName = "Marlowe" }, out _);
                using var people = new PrineZo.Forms.FormPeople();
                people.Show();
                people.BeginNewPersonInHousehold(familyId);
                people.TextBoxPersonFirstName.Text = "Edith";
                // The request opens for the same household; asked whether to start another person,
                // the user answers Cancel to keep the unsaved entry.
                using var answer = new System.Windows.Forms.Timer { Interval = 200 };
                // Setting DialogResult on a modal form ends its ShowDialog with that result. Abort
                // is set on every open prompt every 200 ms.
                answer.Tick += (_, _) =>
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                        if (open is FormPromptResponse) open.DialogResult = DialogResult.Abort;
                };
                answer.Start();
                bool began = (bool)typeof(PrineZo.Forms.FormPeople).GetMethod("BeginNewPersonFromRequest", BindingFlags.NonPublic | BindingFlags.Instance)!
                    .Invoke(people, new object[] { "Wren", "Marlowe", "wren@example.org", "", familyId })!;
                // The timer is stopped as soon as the request returns, so it does not answer
                // prompts raised later.
                answer.Stop();
                // The answered prompt makes BeginNewPersonFromRequest return false, and no new
                // person is begun.
                Assert.False(began);
                // The first name typed before the request is still in the box, so the unsaved
                // entry was not cleared.
                Assert.Equal("Edith", people.TextBoxPersonFirstName.Text);
            }
        }
        finally { DropDatabase(connection); }
    }
}
