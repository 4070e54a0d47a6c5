/*
 * Checks the start-up, sign-in and account rules, mostly by calling static helpers with plain
 * inputs and comparing the results case by case. A few tests drive real Windows Forms windows and
 * close or answer them with timers. The tests that need data run against one scratch database on
 * this machine's MariaDB server. xUnit builds the StartCoreChurch fixture once for the class, and
 * it creates the schema and the first administrator before any test runs, recording what it saw
 * along the way. Each database test wraps its calls in `_church.Use()`, so the program's shared
 * database calls reach that scratch database only for the length of the block.
 */
using System.Collections.Generic;
using System.IO;
using PrineZo.Security;
using Xunit;

namespace PrineZo.Tests;

// The rules the start rests on: which database the program opens before sign-in, where a lost
// setup's sign-in is taken from, the after-hours update window, the trial clock of the licence
// gate, and the path check of the shared data folder.
public class StartCoreTests : IClassFixture<StartCoreChurch>
{
    /// <summary>
    /// The one fixture xUnit builds for the whole class; every test instance receives the same
    /// object, so anything a test adds to its database stays there for the tests that run after it.
    /// </summary>
    private readonly StartCoreChurch _church;

    public StartCoreTests(StartCoreChurch church) { _church = church; }

    [Fact]
    public void Saved_connection_skips_the_chooser_only_when_it_opens_and_the_choice_is_finished()
    {
        // From these cases, the third argument is whether the saved connection opens and the
        // second is whether an own-server choice still has its sealed file; with "LocalPending"
        // and "HostedPending" the chooser is shown even when both flags are true.
        Assert.True(LocalDatabaseChoice.SkipsDatabaseChooser("Local", false, true));
        Assert.True(LocalDatabaseChoice.SkipsDatabaseChooser("", false, true));
        Assert.True(LocalDatabaseChoice.SkipsDatabaseChooser("hosted", false, true));
        Assert.False(LocalDatabaseChoice.SkipsDatabaseChooser("Local", false, false));
        Assert.False(LocalDatabaseChoice.SkipsDatabaseChooser("LocalPending", false, true));
        Assert.False(LocalDatabaseChoice.SkipsDatabaseChooser("HostedPending", true, true));
        // An own-server choice whose sealed file has gone asks again even when the database opens.
        Assert.False(LocalDatabaseChoice.SkipsDatabaseChooser("OwnServer", false, true));
        Assert.True(LocalDatabaseChoice.SkipsDatabaseChooser("OwnServer", true, true));
    }

    [Fact]
    public void Placement_picks_the_hosted_or_own_server_connection_and_otherwise_leaves_the_profile_in_charge()
    {
        // The choice text is trimmed before it is matched (" OwnServer " picks the own-server
        // connection), and a null result means the connection profile decides which database
        // opens.
        Assert.Equal("hosted", LocalDatabaseChoice.ChoosePlacementConnection("Hosted", "hosted", "mine"));
        Assert.Equal("mine", LocalDatabaseChoice.ChoosePlacementConnection(" OwnServer ", "hosted", "mine"));
        Assert.Null(LocalDatabaseChoice.ChoosePlacementConnection("Local", "hosted", "mine"));
        Assert.Null(LocalDatabaseChoice.ChoosePlacementConnection("", "hosted", "mine"));
        // A hosted signup not yet provisioned has no connection of its own.
        Assert.Null(LocalDatabaseChoice.ChoosePlacementConnection("HostedPending", "", "mine"));

        // This PC's database stands in only for the built-in church that moved here.
        Assert.True(LocalDatabaseChoice.HidesBuiltInConnection(true, 1, 1, true, false));
        // Across these cases the built-in connection is hidden only when the first flag is set,
        // the two ids are equal, and at least one of the last two flags is set; either flag on its
        // own is enough.
        Assert.True(LocalDatabaseChoice.HidesBuiltInConnection(true, 1, 1, false, true));
        Assert.False(LocalDatabaseChoice.HidesBuiltInConnection(true, 1, 1, false, false));
        Assert.False(LocalDatabaseChoice.HidesBuiltInConnection(false, 1, 1, true, true));
        Assert.False(LocalDatabaseChoice.HidesBuiltInConnection(true, 2, 1, true, true));
    }

    [Fact]
    public void Saved_sign_in_goes_to_the_church_listed_for_its_server_before_the_profiles()
    {
        // Church 1 is the built-in one with a blank server, church 2 writes its server with the
        // default port, and church 3 has a server and database but no user or password.
        var churches = new[]
        {
            new ExistingDatabaseConfiguration.ChurchLoginFields { Id = 1, Server = "", Database = "", User = "melronor", Password = "p1" },
            new ExistingDatabaseConfiguration.ChurchLoginFields { Id = 2, Server = "db.church.example:3306", Database = "grace", User = "grace", Password = "p2" },
            new ExistingDatabaseConfiguration.ChurchLoginFields { Id = 3, Server = "db.church.example", Database = "hope", User = "", Password = "" },
        };

        // The first argument is the active church id: the second call passes 2, and its
        // settings-only candidate carries church id 2.
        var found = ExistingDatabaseConfiguration.Candidates(1, 1, "127.0.0.1", "melronor", churches,
            "db.church.example", "grace", "admin", "secret");

        // The settings' sign-in names church 2's server (the default port is the same server).
        Assert.Equal("ChurchProfile", found[0].Source);
        Assert.Equal(2, found[0].ChurchId);
        Assert.Equal("admin", found[0].User);
        // Then the active (built-in) church with the built-in defaults, then church 2's own sign-in.
        Assert.Equal(1, found[1].ChurchId);
        Assert.Equal("127.0.0.1", found[1].Server);
        Assert.Equal(2, found[2].ChurchId);
        Assert.Equal("grace", found[2].User);
        // Church 3 has no sign-in, so it is not tried.
        Assert.Equal(3, found.Count);

        // The settings name a server that no church lists, so the first candidate is taken
        // straight from the user settings instead of from a church profile.
        var unlisted = ExistingDatabaseConfiguration.Candidates(2, 1, "", "", churches,
            "other.example:3307", "grace", "admin", "secret");
        Assert.Equal("UserSettings", unlisted[0].Source);
        Assert.Equal(2, unlisted[0].ChurchId);
    }

    [Theory]
    [InlineData("db.example:3307", "db.example", 3307)]
    [InlineData(" db.example ", "db.example", 3306)]
    [InlineData("db.example:99999", "db.example", 3306)]
    [InlineData("[::1]:3310", "::1", 3310)]
    [InlineData("::1", "::1", 3306)]
    public void Server_text_splits_into_host_and_port(string server, string host, int port)
    {
        // Surrounding spaces are trimmed, and a port above 65535 falls back to 3306. A bracketed
        // IPv6 host keeps its own port, while a bare "::1" is taken whole as the host rather than
        // split at a colon.
        ExistingDatabaseConfiguration.SplitHostAndPort(server, out string actualHost, out int actualPort);
        Assert.Equal(host, actualHost);
        Assert.Equal(port, actualPort);
    }

    [Fact]
    public void This_pc_button_opens_a_saved_sign_in_asks_for_a_missing_one_or_installs()
    {
        // The first flag is whether a saved sign-in exists for this PC's database. Cancel leaves
        // everything as it was even when both flags are set.
        Assert.Equal(ExistingLocalDatabaseUse.ThisPcStep.Install, ExistingLocalDatabaseUse.AfterThisPcClick(false, false, "Use this database"));
        Assert.Equal(ExistingLocalDatabaseUse.ThisPcStep.OpenSavedLogin, ExistingLocalDatabaseUse.AfterThisPcClick(true, false, "Use this database"));
        Assert.Equal(ExistingLocalDatabaseUse.ThisPcStep.ReportMissingLogin, ExistingLocalDatabaseUse.AfterThisPcClick(false, true, "Use this database"));
        Assert.Equal(ExistingLocalDatabaseUse.ThisPcStep.LeaveUnchanged, ExistingLocalDatabaseUse.AfterThisPcClick(true, true, "Cancel"));
    }

    [Fact]
    public void After_hours_window_runs_over_midnight_and_an_equal_start_and_end_is_empty()
    {
        // ParseOr returns the fallback when the text does not parse, so "bad" becomes 01:30. The
        // window runs from 23:00 across midnight to 01:30, and the end itself lies outside it. A
        // start equal to its end holds no time at all, and the list of choices has 48 entries.
        TimeSpan start = UpdateWindow.ParseOr("23:00", "02:00");
        TimeSpan end = UpdateWindow.ParseOr("bad", "01:30");
        Assert.Equal(TimeSpan.FromHours(1.5), end);
        Assert.True(UpdateWindow.Contains(start, end, TimeSpan.FromHours(23.5)));
        Assert.True(UpdateWindow.Contains(start, end, TimeSpan.FromHours(1)));
        Assert.False(UpdateWindow.Contains(start, end, TimeSpan.FromHours(1.5)));
        Assert.False(UpdateWindow.Contains(start, end, TimeSpan.FromHours(12)));
        Assert.False(UpdateWindow.Contains(start, start, start));
        Assert.Equal("01:30", UpdateWindow.Format(end));
        Assert.Equal(48, UpdateWindow.Choices().Count());
    }

    [Fact]
    public void Trial_days_do_not_come_back_by_setting_the_clock_back_or_deleting_a_copy()
    {
        // Each mark holds the trial start and the latest time the trial was seen. Observe takes
        // the earliest start and the latest "seen" across all copies, so dropping one copy changes
        // neither.
        var start = new DateTime(2026, 1, 1);
        var marks = new[]
        {
            new TrialMark(start, new DateTime(2026, 1, 20)),
            new TrialMark(new DateTime(2026, 1, 10), new DateTime(2026, 1, 12)),
        };

        // The clock is set back to day 5, but the days used are counted from day 1 to the latest
        // mark on day 20. That gives 19 days, so TrialDays minus 19 remain. A clock far past the
        // trial leaves 0, and with no marks at all the full trial is left.
        int left = TrialClock.Observe(new DateTime(2026, 1, 5), marks, out DateTime trialStart, out DateTime seen);

        Assert.Equal(start, trialStart);
        Assert.Equal(new DateTime(2026, 1, 20), seen);
        Assert.Equal(TrialClock.TrialDays - 19, left);
        Assert.Equal(0, TrialClock.Observe(new DateTime(2026, 6, 1), marks, out _, out _));
        Assert.Equal(TrialClock.TrialDays, TrialClock.Observe(new DateTime(2026, 6, 1), Array.Empty<TrialMark>(), out _, out _));
    }

    [Fact]
    public void Shared_folder_check_refuses_a_linked_folder_and_a_path_outside_the_root()
    {
        // The second folder's path starts with the whole root path as text. A test by string
        // prefix alone would accept it, and the check is expected to refuse it.
        string root = Path.Combine(Path.GetTempPath(), "startcore-" + Guid.NewGuid().ToString("N"));
        string elsewhere = root + "-elsewhere";
        Directory.CreateDirectory(Path.Combine(root, "plain"));
        Directory.CreateDirectory(elsewhere);
        try
        {
            // The "Logs" folder does not exist yet; a missing last part under a plain folder is
            // still accepted.
            Assert.True(PrivilegedPathGuard.IsPlainBelow(root, Path.Combine(root, "plain", "Logs"), out _));
            Assert.False(PrivilegedPathGuard.IsPlainBelow(root, elsewhere, out string outside));
            Assert.Contains("not inside", outside);

            // A symbolic link inside the root points at the outside folder. The check is expected
            // to refuse a path through it and to name the link in its message.
            var link = new System.Diagnostics.ProcessStartInfo("ln", "-s \"" + elsewhere + "\" \"" + Path.Combine(root, "linked") + "\"") { UseShellExecute = false };
            using (var process = System.Diagnostics.Process.Start(link)) { process.WaitForExit(); }
            Assert.False(PrivilegedPathGuard.IsPlainBelow(root, Path.Combine(root, "linked", "Logs"), out string offender));
            Assert.Contains("linked", offender);
        }
        finally
        {
            // The link is removed by itself first, so the recursive delete of the root does not
            // have to deal with it.
            using (var unlink = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("rm", "-f \"" + Path.Combine(root, "linked") + "\"") { UseShellExecute = false })) { unlink.WaitForExit(); }
            Directory.Delete(root, true);
            Directory.Delete(elsewhere, true);
        }
    }

    [Fact]
    public void Idle_sign_out_kiosk_wins_over_office_and_the_warning_ends_before_the_limit()
    {
        // Kiosk mode wins even with the office flags set. Of the role times 60 and 180 the
        // longest, 180, is used, and the 90-second warning fits under it, so it is kept.
        var kiosk = PrineZo.Security.IdleSignOutPolicy.Decide(true, true, true, true, new[] { 60, 180 }, 15, 90, 60);
        Assert.Equal(PrineZo.Security.IdleKind.Kiosk, kiosk.Kind);
        Assert.Equal(180, kiosk.TimeoutSeconds);
        Assert.Equal(90, kiosk.WarningSeconds);

        // A warning as long as the limit is cut to a tenth of it.
        var shortKiosk = PrineZo.Security.IdleSignOutPolicy.Decide(true, false, true, false, new[] { 60 }, 0, 90, 0);
        // The limit is 60 seconds and the asked-for warning is 90, which is not shorter than the
        // limit, so the warning becomes 60 / 10 = 6 seconds.
        Assert.Equal(6, shortKiosk.WarningSeconds);

        var office = PrineZo.Security.IdleSignOutPolicy.Decide(false, true, true, true, Array.Empty<int>(), 15, 0, 60);
        Assert.Equal(PrineZo.Security.IdleKind.Office, office.Kind);
        // The office limit arrives in minutes and comes back in seconds: 15 minutes gives 900.
        Assert.Equal(900, office.TimeoutSeconds);

        // In these two cases the fourth flag is false in the first and the third flag is false in
        // the second, and each gives no idle sign-out.
        Assert.Equal(PrineZo.Security.IdleKind.None, PrineZo.Security.IdleSignOutPolicy.Decide(false, true, true, false, Array.Empty<int>(), 15, 0, 60).Kind);
        Assert.Equal(PrineZo.Security.IdleKind.None, PrineZo.Security.IdleSignOutPolicy.Decide(true, false, false, true, new[] { 60 }, 0, 30, 0).Kind);
    }

    [Fact]
    public void Freeze_clock_stays_held_through_a_sleep_and_takes_an_answer_that_came_before_the_ping_was_noted()
    {
        // Hold then NoteResume: after a sleep the held clock must not ping, even five minutes
        // later.
        var start = new DateTime(2026, 12, 13, 9, 0, 0, DateTimeKind.Utc);
        var held = new UiFreezeClock();
        held.Hold();
        held.NoteResume(start);
        Assert.False(held.ShouldPing(start.AddMinutes(5)));

        var quick = new UiFreezeClock();
        // The answer for ping 1 is noted before the ping itself; it still counts, so 20 seconds
        // later there is no freeze notice.
        quick.NoteAck(start, 1);
        quick.NotePingSent(start, 1);
        Assert.Equal(UiFreezeNotice.None, quick.Evaluate(start.AddSeconds(20)).Notice);
    }
    [Fact]
    public void About_window_puts_each_part_of_the_version_line_on_its_own_line()
    {
        // The version line is split before each label, "Built:" and "File version:", and a null
        // line gives an empty string rather than an exception.
        string lines = AboutDialogText.VersionLines("Version: 1.2.3.4 Built: 12/13/2026 File version: 1.2.3.4");
        Assert.Equal(new[] { "Version: 1.2.3.4", "Built: 12/13/2026", "File version: 1.2.3.4" },
            lines.Split(new[] { System.Environment.NewLine }, System.StringSplitOptions.None));
        Assert.Equal(string.Empty, AboutDialogText.VersionLines(null!));
    }

    [Fact]
    public void Approval_queue_snooze_keys_match_across_casing_and_own_sources_are_not_direct_work()
    {
        // Key trims and lower-cases the source, then joins it to the id with a colon, so any
        // casing gives the same snooze key.
        Assert.Equal("prayer_request:12", ApprovalQueueRoster.Key(" Prayer_Request ", 12));
        Assert.Equal(ApprovalQueueRoster.Key("visitation", 3), ApprovalQueueRoster.Key("VISITATION", 3));
        Assert.False(ApprovalQueueRoster.IsDirectWork("approval_queue"));
        Assert.False(ApprovalQueueRoster.IsDirectWork("facility_request"));
        Assert.False(ApprovalQueueRoster.IsDirectWork(""));
        Assert.True(ApprovalQueueRoster.IsDirectWork("visitor_followup"));
        Assert.True(ApprovalQueueRoster.IsDirectWork("follow_up_tasks"));
    }

    [Fact]
    public void Grok_account_is_set_only_by_a_developer_and_launch_settings_name_a_program_or_address()
    {
        // Across these cases editing is allowed when the first flag is set and either the two ids
        // match or the last flag is set. A zero second id refuses even with the last flag, and a
        // false first flag refuses even for matching ids.
        Assert.True(GrokLaunchRules.CanEditAccount(true, 5, 5, false));
        Assert.True(GrokLaunchRules.CanEditAccount(true, 5, 9, true));
        Assert.False(GrokLaunchRules.CanEditAccount(true, 5, 9, false));
        Assert.False(GrokLaunchRules.CanEditAccount(false, 5, 5, false));
        Assert.False(GrokLaunchRules.CanEditAccount(true, 5, 0, true));

        // Trimmed input is stored, and an all-blank entry is accepted as empty, which clears the
        // account. Text with an inner space is refused.
        Assert.True(GrokLaunchRules.TryNormalizeAccount("  someone@example.org ", out string stored));
        Assert.Equal("someone@example.org", stored);
        Assert.True(GrokLaunchRules.TryNormalizeAccount("   ", out stored));
        Assert.Equal(string.Empty, stored);
        Assert.False(GrokLaunchRules.TryNormalizeAccount("two words", out _));

        // A web address is classed as Url, and a bare word that names no program found is Missing.
        // An empty setting is allowed, but a non-web scheme such as ftp is not.
        Assert.Equal(GrokLaunchKind.Url, GrokLaunchRules.KindOf("https://grok.com"));
        Assert.Equal(GrokLaunchKind.Missing, GrokLaunchRules.KindOf("grok"));
        Assert.True(GrokLaunchRules.IsAllowedSetting(""));
        Assert.False(GrokLaunchRules.IsAllowedSetting("ftp://grok.com"));
    }

    [Fact]
    public void Demo_capture_never_answers_its_own_consent_prompt()
    {
        // The title is trimmed before it is compared with the demo capture title; empty or other
        // titles are not consent prompts.
        Assert.True(CaptureConsentPrompt.IsConsentTitle(" " + Strings.Capture_DemoTitle + " "));
        Assert.False(CaptureConsentPrompt.IsConsentTitle(""));
        Assert.False(CaptureConsentPrompt.IsConsentTitle("Save changes?"));
    }

    [Fact]
    public void Start_on_an_empty_database_makes_every_table_in_one_pass_then_the_first_admin_signs_in()
    {
        // Reads what the fixture recorded while the database was being made: no schema step
        // failed, this PC had no users before, and after it users exist. If no admin id was found,
        // the text of the window that appeared instead is shown.
        Assert.DoesNotContain("Schema step failed", _church.SchemaLog);
        Assert.Equal(FirstAdminState.ThisPc, _church.StateBefore);
        Assert.True(_church.AdminUserId > 0, _church.AdminProblem);
        Assert.Equal(FirstAdminState.HasUsers, _church.StateAfter);
        // The first sign-in after it is offered the guided setup, once.
        Assert.True(_church.GuidedSetupOffered);
        // Login runs through the shared AuthService, so it must sit inside Use() to reach the
        // scratch database.
        using (_church.Use())
        {
            // A wrong password gives null rather than an error, and the right one signs in as an
            // administrator.
            Assert.True(ChurchDatabaseBootstrap.CountTables() > 50);
            Assert.Null(AuthService.Instance.Login("first.admin", "Wrong-Pass-2026!"));
            CurrentUser? signedIn = AuthService.Instance.Login("first.admin", "Right-Pass-2026!");
            Assert.NotNull(signedIn);
            Assert.True(signedIn!.IsAdmin);
        }
    }

    [Fact]
    public async Task Manage_users_adds_an_account_for_a_person_with_a_role_and_it_signs_in_with_that_role()
    {
        using (_church.Use())
        {
            // Each call gives the person a new family of their own, so repeated test names do not
            // merge with directory entries already there.
            int personId = _church.AddPerson("Ada", "Brooks");
            var manager = new PrineZo.ViewModels.UserManagerViewModel();
            manager.ClearForm();
            manager.Username = "clerk.ada";
            manager.NewPassword = "Clerk-Pass-2026!";
            // The role is picked by its display name from the manager's own role list.
            manager.SelectedRoleValue = manager.Roles.First(role => role.Name == "Church Clerk").RoleValue;

            // A new account needs its person.
            Assert.False(await manager.SaveUserAsync());
            // The same save with the person's id succeeds. On failure, the manager's error text
            // becomes the assertion message.
            Assert.True(await manager.SaveUserAsync(personId), manager.ErrorMessage);
            Assert.Contains(manager.Users, user => user.Username == "clerk.ada");

            // A second account of the same name, in other letters' case, is refused.
            manager.ClearForm();
            manager.Username = "CLERK.ADA";
            manager.NewPassword = "Other-Pass-2026!";
            // The name differs only in letter case, so the duplicate check ignores case.
            Assert.False(await manager.SaveUserAsync(personId));
            Assert.Equal("Username already exists.", manager.ErrorMessage);

            CurrentUser? clerk = AuthService.Instance.Login("clerk.ada", "Clerk-Pass-2026!");
            Assert.NotNull(clerk);
            Assert.Equal("Church Clerk", clerk!.RoleName);
            Assert.False(clerk.IsAdmin);
        }
    }

    [Fact]
    public void Change_password_lets_only_the_new_one_sign_in_and_only_a_developer_grants_the_developer_screen()
    {
        using (_church.Use())
        {
            var users = new UsersDatabase();
            // CreateUser returns the new user id. UpdateUserPassword takes that id as text.
            int userId = users.CreateUser(_church.AddPerson("Paul", "Reyes"), "paul.reyes", "Old-Pass-2026!", showSuccessMessage: false);
            Assert.True(userId > 0);
            Assert.True(users.UpdateUserPassword(userId.ToString(), "Newer-Pass-2026!"));
            Assert.Null(AuthService.Instance.Login("paul.reyes", "Old-Pass-2026!"));
            CurrentUser? paul = AuthService.Instance.Login("paul.reyes", "Newer-Pass-2026!");
            Assert.NotNull(paul);

            Assert.False(DeveloperRoleRules.CanSeeDeveloperScreen(paul!.IsDeveloper));
            // The first argument says whether the acting user is a developer. A non-developer is
            // refused with ActorIsNotDeveloper, and a developer may grant the role.
            Assert.False(users.TrySetDeveloper(false, userId, true, out var refused));
            Assert.Equal(DeveloperRoleRules.ChangeResult.ActorIsNotDeveloper, refused);
            Assert.True(users.TrySetDeveloper(true, userId, true, out _));
            // The user signs in again so the developer flag is read fresh from the database.
            Assert.True(DeveloperRoleRules.CanSeeDeveloperScreen(AuthService.Instance.Login("paul.reyes", "Newer-Pass-2026!")!.IsDeveloper));
            // The last developer keeps the role.
            Assert.False(users.TrySetDeveloper(true, userId, false, out var last));
            // Taking the role from the only developer in this database is refused with
            // LastDeveloper.
            Assert.Equal(DeveloperRoleRules.ChangeResult.LastDeveloper, last);
        }
    }
    [Fact]
    public void Display_role_comes_from_its_flag_and_the_old_role_form_names_only_presentation()
    {
        // The flag name and the role value are matched without regard to case, and the first item
        // ("PrineZo.exe") is skipped.
        Assert.True(PcDisplayLaunch.TryGetRole(new[] { "PrineZo.exe", "--DISPLAY-ROLE", "kiosk" }, out PcDisplayRole role));
        Assert.Equal(PcDisplayRole.Kiosk, role);
        // An unknown value ("Nope") is passed over and a later flag with a good value is used.
        Assert.True(PcDisplayLaunch.TryGetRole(new[] { "--display-role", "Nope", "--display-role", "Calendar" }, out role));
        Assert.Equal(PcDisplayRole.Calendar, role);
        // The old "--role=" form is accepted for Presentation only: "--role=Kiosk" fails. A flag
        // with no value fails too and leaves the role at Staff.
        Assert.True(PcDisplayLaunch.TryGetRole(new[] { "--role=Presentation" }, out role));
        Assert.Equal(PcDisplayRole.Presentation, role);
        Assert.False(PcDisplayLaunch.TryGetRole(new[] { "--role=Kiosk" }, out role));
        Assert.False(PcDisplayLaunch.TryGetRole(new[] { "--display-role" }, out role));
        Assert.Equal(PcDisplayRole.Staff, role);
        // The watchdog switch is also matched without regard to case.
        Assert.True(PcDisplayLaunch.IsWatchdog(new[] { "--Display-Watchdog" }));
    }

    [Fact]
    public void Update_switches_do_nothing_outside_the_system_update_task_and_other_starts_pass_through()
    {
        // True means the update switch was recognised and dealt with here, so normal start stops.
        // Any other switch returns false and start goes on.
        Assert.True(UpdateApplyMode.RunIfRequested(new[] { "PrineZo.exe", "--APPLY-UPDATE" }));
        Assert.True(UpdateApplyMode.RunIfRequested(new[] { "PrineZo.exe", "--reopen-after-update" }));
        Assert.False(UpdateApplyMode.RunIfRequested(new[] { "PrineZo.exe", "--test-run" }));
    }

    [Fact]
    public void Walk_report_keeps_its_close_button_on_the_bar()
    {
        // After Show, the close button's right edge must lie within its parent's client width, so
        // it is not cut off the bar.
        using var form = new Forms.FormTestWalkReport("Screen walk passed.");
        form.Show();
        var close = form.Controls.Find("ButtonTestWalkReportClose", true)[0];
        Assert.InRange(close.Right, 1, close.Parent.ClientSize.Width);
    }

    [Fact]
    public void Screen_check_saves_a_window_under_a_bare_file_name_in_the_current_folder()
    {
        // A bare file name is resolved against the process's current folder. The test changes that
        // folder and puts it back in finally, because it is shared by the whole process.
        string folder = Path.Combine(Path.GetTempPath(), "screen-check-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string before = Environment.CurrentDirectory;
        using var form = new System.Windows.Forms.Form { ClientSize = new System.Drawing.Size(120, 80) };
        form.Show();
        try
        {
            Environment.CurrentDirectory = folder;
            ScreenCheckCapture.Save(form, "people.png");
            Assert.True(File.Exists(Path.Combine(folder, "people.png")));
        }
        finally
        {
            Environment.CurrentDirectory = before;
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void Access_rules_hide_a_button_a_user_may_not_use_and_leave_one_its_own_screen_hid()
    {
        // Both users are built directly, with empty module permission lists; only the role name
        // and the admin flag differ.
        var admin = new CurrentUser(1, 1, "walk.admin", null, "Administrator", true, new List<ViewModels.UserManagerViewModel.ModulePermissionItem>());
        var staff = new CurrentUser(2, 2, "walk.staff", null, "Staff", false, new List<ViewModels.UserManagerViewModel.ModulePermissionItem>());
        string screen = ScreenAccessMap.ScreenKeyForModule("Visitors")!;
        using var form = new System.Windows.Forms.Form();
        var mailbox = new System.Windows.Forms.Button { Name = "_buttonFormsEmail" };
        var save = new System.Windows.Forms.Button { Name = "ButtonSave" };
        form.Controls.Add(mailbox);
        form.Controls.Add(save);
        form.Show();
        try
        {
            // FormContact hides a mailbox button that has no address.
            mailbox.Visible = false;
            UserContext.Set(admin);
            // As admin, the save button stays visible and the button the form hid stays hidden:
            // Conceal does not show a control it did not hide.
            ScreenAccessUi.Conceal(form, screen);
            Assert.False(mailbox.Visible);
            Assert.True(save.Visible);

            UserContext.Set(staff);
            ScreenAccessUi.Conceal(form, screen);
            // Staff may not use this screen's save button, so Conceal hides it.
            Assert.False(save.Visible);

            UserContext.Set(admin);
            ScreenAccessUi.Conceal(form, screen);
            // Back as admin, the save button Conceal hid is shown again, while the mailbox button
            // stays as the form left it.
            Assert.True(save.Visible);
        }
        finally
        {
            // The signed-in user is process-wide, so it is cleared for the tests that follow.
            UserContext.Clear();
        }
    }

    [Fact]
    public void Test_walk_never_presses_a_button_with_a_danger_word_and_test_run_opens_only_the_local_sample()
    {
        // A danger word in the control name ("Save", "Print") refuses the click even when the
        // visible text is harmless. Empty names and unknown words are refused as well.
        Assert.False(TestWalk.IsSafeClick("ButtonSaveSearch", "Search"));
        Assert.False(TestWalk.IsSafeClick("ButtonPrintList", "Refresh"));
        Assert.False(TestWalk.IsSafeClick("", ""));
        Assert.False(TestWalk.IsSafeClick("ButtonFrobnicate", "Frobnicate"));
        // A safe word counts only as a whole word: "Back" inside Fallback or Background opens a picker.
        Assert.False(TestWalk.IsSafeClick("ButtonFallbackBrowse", "Browse..."));
        Assert.False(TestWalk.IsSafeClick("ButtonBrowseBackground", "Background"));
        Assert.True(TestWalk.IsSafeClick("ButtonBack", "< Back"));

        // Only a loopback server naming the sample database passes, with the database name matched
        // in any case. Another host, another database, or text that is not a connection string all
        // give false instead of an error.
        Assert.True(TestRun.NamesSampleDatabase("Server=127.0.0.1;Database=LORLEVEL_TEST_RUN;User ID=root"));
        Assert.False(TestRun.NamesSampleDatabase("Server=db.church.example;Database=lorlevel_test_run;User ID=root"));
        Assert.False(TestRun.NamesSampleDatabase("Server=127.0.0.1;Database=prinezo;User ID=root"));
        Assert.False(TestRun.NamesSampleDatabase("not a connection string ;;=="));
    }
    [Fact]
    public void Account_password_blank_keeps_a_stored_one_and_is_refused_where_none_is_stored_or_too_short()
    {
        // The first flag marks an existing account and the second a stored password. A blank entry
        // with a stored password is accepted, and null is returned to store, so the old password
        // stays.
        Assert.Null(UserPasswordRules.Rejection(true, true, "  ", 8));
        Assert.Null(UserPasswordRules.PasswordToStore(true, true, "  "));
        // Each missing-password case has its own message: one for an existing account without a
        // stored password, one for a new account.
        Assert.Equal(Strings.UserManager_PasswordRequiredExisting, UserPasswordRules.Rejection(true, false, "", 8));
        Assert.Equal(Strings.UserManager_PasswordRequiredNew, UserPasswordRules.Rejection(false, false, null!, 8));
        Assert.NotNull(UserPasswordRules.Rejection(true, true, "short", 8));
        // An unset minimum never lets a one-letter password through.
        Assert.NotNull(UserPasswordRules.Rejection(false, false, "x", 0));
        // For a new account a long enough password is stored as typed.
        Assert.Equal("Long-Enough-2026!", UserPasswordRules.PasswordToStore(false, false, "Long-Enough-2026!"));
    }

    [Fact]
    public void Retry_on_the_reconnect_prompt_while_the_database_is_still_down_is_not_taken_as_reconnected()
    {
        // Nothing answers on port 9 of this machine, so the church database stays down.
        using var prompt = new FormDatabaseReconnect("Server=127.0.0.1;Port=9;User ID=prinezo;Password=none;Database=lorlevel_down;Connection Timeout=2");
        // Closes the prompt 3 seconds after Retry was pressed, in case Retry leaves it open.
        var close = new System.Windows.Forms.Timer { Interval = 3000 };
        close.Tick += (_, _) => { close.Stop(); prompt.Close(); };
        // Shown fires once the modal loop runs. The accept button, which is Retry here, is pressed
        // against the closed port, then the close timer starts.
        prompt.Shown += (_, _) =>
        {
            ((System.Windows.Forms.IButtonControl)prompt.AcceptButton).PerformClick();
            close.Start();
        };
        // ShowDialog blocks in its own message loop, and the timer ticks inside it. A modal form
        // closed by Close() ends with Cancel, so Cancel here means Retry did not report a
        // reconnection.
        System.Windows.Forms.DialogResult result = prompt.ShowDialog();
        close.Dispose();
        Assert.Equal(System.Windows.Forms.DialogResult.Cancel, result);
    }
}

// A church database of its own on this machine's MariaDB, made empty and started the way the
// program starts one: one schema pass, then the first administrator. The schema steps keep
// per-process flags, so every test of the class shares this one database; it is dropped after.
public sealed class StartCoreChurch : IDisposable
{
    /// <summary>
    /// Connection string to the scratch database, with the server sign-in read from this machine's
    /// local database secret.
    /// </summary>
    public string Connection { get; }
    /// <summary>
    /// The text of today's log file written during the schema pass, or empty if no log file was
    /// made.
    /// </summary>
    public string SchemaLog { get; } = string.Empty;
    public int AdminUserId { get; }
    /// <summary>
    /// Text of the controls of the last non-create window seen while the administrator was being
    /// made. It is shown only as the message of a failed id check.
    /// </summary>
    public string AdminProblem { get; private set; } = string.Empty;
    /// <summary>
    /// True when the first sign-in offer was there exactly once: the first consume returned true
    /// and the second false.
    /// </summary>
    public bool GuidedSetupOffered { get; }
    public FirstAdminState StateBefore { get; }
    public FirstAdminState StateAfter { get; }

    public StartCoreChurch()
    {
        // The secret file must exist: the null-forgiving read means a machine without it fails
        // here.
        var local = LocalDatabaseSecrets.Read(LocalDatabaseSettings.SecretPath)!;
        // The root sign-in is used when a root password is stored, otherwise the ordinary one.
        // Either must be able to drop and create databases.
        string root = string.IsNullOrEmpty(local.RootPassword) ? local.ToConnectionString() : local.ToRootConnectionString();
        // The database name is blanked so the connection opens on the server alone, since the
        // database is about to be dropped.
        using (var server = new MySqlConnector.MySqlConnection(new MySqlConnector.MySqlConnectionStringBuilder(root) { Database = string.Empty }.ConnectionString))
        {
            server.Open();
            // Drops any database left behind by an earlier run that stopped before Dispose.
            new MySqlConnector.MySqlCommand("DROP DATABASE IF EXISTS prinezo_test_start_core", server).ExecuteNonQuery();
            new MySqlConnector.MySqlCommand("CREATE DATABASE prinezo_test_start_core CHARACTER SET utf8mb4", server).ExecuteNonQuery();
        }
        Connection = new MySqlConnector.MySqlConnectionStringBuilder(root) { Database = "prinezo_test_start_core" }.ConnectionString;

        // Every program database call inside this block goes to the scratch database, including
        // those made from the windows opened below.
        using (PrineZoDatabase.UseConnection(Connection))
        {
            // A table that links to one made later in the pass fails with errno 150.
            string logs = Path.Combine(Path.GetTempPath(), "prinezo-start-core-log");
            // The log folder is emptied so the log read back holds only this pass.
            if (Directory.Exists(logs)) Directory.Delete(logs, true);
            SimpleFileLogger.UseFolder(logs);
            // The logger goes back to its normal folder in finally, even when the schema pass
            // throws.
            try { ChurchDatabaseBootstrap.ApplyStartupSchema(); }
            finally { SimpleFileLogger.UseFolder(string.Empty); }
            // Only the file name of today's log is taken from the logger; it is looked up in the
            // scratch log folder.
            string log = Path.Combine(logs, Path.GetFileName(SimpleFileLogger.TodayLogPath));
            SchemaLog = File.Exists(log) ? File.ReadAllText(log) : string.Empty;

            // The first administrator shares a name with someone already in the directory.
            int familyId = FamilyDatabase.Instance.AddFamily(new FamilyDatabase.Family { FamilyName = "Marlowe" }, out _);
            PeopleDatabase.Instance.AddPerson(new PeopleDatabase.Person { FamilyId = familyId, FirstName = "Helen", LastName = "Marlowe" }, out _);
            var roles = new RolesDatabase();
            string pc = FirstAdministrator.ThisPcId();
            // The state is read for this PC's id before the first administrator exists; the test
            // expects ThisPc.
            StateBefore = roles.ReadFirstAdminState(pc, out _, out _);
            // Made as the start makes it: the window FirstAdministrator opens, typed into and sent,
            // and its closing message answered.
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            // The timer ticks on the UI thread every 300 ms while EnsureBeforeSignIn blocks in a
            // modal window, so the typing happens inside that window's message loop.
            var typist = new System.Windows.Forms.Timer { Interval = 300 };
            bool sent = false;
            typist.Tick += (_, _) =>
            {
                // The last open form is the window on top: the create window, or a message box
                // raised over it.
                Form top = Application.OpenForms.Cast<Form>().Last();
                var type = typeof(PrineZo.Forms.FormCreateAdminAccount);
                if (top is not PrineZo.Forms.FormCreateAdminAccount create)
                {
                    // Any other window, such as a refusal or the closing message, has its text
                    // kept and its accept button pressed, so the modal chain can move on.
                    AdminProblem = string.Join(" ", top.Controls.Cast<Control>().Select(c => c.Text));
                    ((IButtonControl)top.AcceptButton).PerformClick();
                    return;
                }
                // A refused account is not typed again: the window is left, so the fixture ends.
                if (sent) { ((Button)type.GetField("ButtonExit", flags)!.GetValue(create)!).PerformClick(); return; }
                // Values and boxes pair by position. The boxes are private fields of the create
                // window, so they are reached by reflection with the non-public instance flags.
                string[] typed = { "first.admin", "Helen Marlowe", "helen@example.org", "Right-Pass-2026!", "Right-Pass-2026!" };
                string[] boxes = { "TextBoxUserName", "TextBoxFullName", "TextBoxEmail", "TextBoxPassword", "TextBoxConfirm" };
                for (int i = 0; i < boxes.Length; i++) ((TextBox)type.GetField(boxes[i], flags)!.GetValue(create)!).Text = typed[i];
                // Set before the click, so the next tick on the create window presses Exit instead
                // of typing again.
                sent = true;
                // Clicked after this tick returns: the click's own message must let the timer run again.
                create.BeginInvoke(new Action(((Button)type.GetField("ButtonCreate", flags)!.GetValue(create)!).PerformClick));
            };
            typist.Start();
            // Returns only after the windows it opens have all closed.
            FirstAdministrator.EnsureBeforeSignIn(null);
            typist.Dispose();
            using (var db = new MySqlConnector.MySqlConnection(Connection))
            {
                db.Open();
                // The id is read with its own connection, straight from the users table. A missing
                // row gives 0 through the null check.
                var id = new MySqlConnector.MySqlCommand("SELECT user_id FROM users WHERE username = @name", db);
                id.Parameters.AddWithValue("@name", "first.admin");
                AdminUserId = Convert.ToInt32(id.ExecuteScalar() ?? 0);
            }
            // Consumed twice: true and then false proves the offer is made once and cleared by
            // reading it.
            GuidedSetupOffered = PrineZo.Forms.FormLogin.ConsumeGuidedSetupOffer() && !PrineZo.Forms.FormLogin.ConsumeGuidedSetupOffer();
            StateAfter = roles.ReadFirstAdminState(pc, out _, out _);
        }
    }

    /// <summary>Points the program's database calls at this church until disposed.</summary>
    public IDisposable Use() => PrineZoDatabase.UseConnection(Connection);

    /// <summary>A new person in this church's directory.</summary>
    public int AddPerson(string first, string last)
    {
        // Each person gets a new family named after them, and forceNew adds a new person even when
        // the name is already in the directory.
        int familyId = FamilyDatabase.Instance.AddFamily(new FamilyDatabase.Family { FamilyName = last }, out _);
        return PeopleDatabase.Instance.AddPerson(new PeopleDatabase.Person { FamilyId = familyId, FirstName = first, LastName = last }, out _, forceNew: true);
    }

    /// <summary>
    /// xUnit calls this after the class's last test; the server is reached without a database so
    /// the scratch one can be dropped.
    /// </summary>
    public void Dispose()
    {
        var builder = new MySqlConnector.MySqlConnectionStringBuilder(Connection) { Database = string.Empty };
        using var server = new MySqlConnector.MySqlConnection(builder.ConnectionString);
        server.Open();
        new MySqlConnector.MySqlCommand("DROP DATABASE IF EXISTS prinezo_test_start_core", server).ExecuteNonQuery();
    }
}
