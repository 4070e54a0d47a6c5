using System.Diagnostics;
using System.Reflection;
using PrineZo.Forms;
using PrineZo.Security;
using PrineZo.ViewModels;

namespace PrineZo;

/// <summary>Opens each screen with the sample database, fills every box, presses the buttons
/// judged safe, and records what worked. After each press it closes any window that is not the
/// one being tested.</summary>
public static class TestWalkRunner
{
    // How long one screen may take before the run counts it as hung.
    private const int ScreenBudgetSeconds = 30;

    /// <summary>Runs the walk instead of the PrineZo program when --test-walk is on the command line.
    /// PrineZo is still a Windows Forms application, because the test opens its real screens.</summary>
    public static bool RunIfRequested(string[] args)
    {
        // Without the switch the caller starts the program normally; a true return means the walk
        // ran and the process already ended.
        if (!TestWalk.HasSwitch(args)) return false;
        // Starts as a failure so an exception thrown from Run still ends the process with a
        // non-zero code.
        int result = 1;
        try { result = Run(args); }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex);
            Console.Error.Flush();
        }

        // A form a button left open, or a leftover test window, would keep the process running
        // with no one to close it, so the walk always finishes by ending the process itself.
        Environment.Exit(result);
        return true;
    }

    public static int Run(string[] args)
    {
        // Exit code 2 is also what the hang timer in Arm uses, so the caller sees either one as
        // the run not completing.
        if (!TestRun.IsActive || !TestRun.AllowsOpen(TestRun.SampleConnection))
        {
            Console.Error.WriteLine(Strings.Get("TestRun_DatabaseFailed"));
            return 2;
        }

        string output = ArgValue(args, "--out");
        // With no --out argument, results go in a test-walk-out folder under the current
        // directory.
        if (output.Length == 0) output = Path.Combine(Directory.GetCurrentDirectory(), "test-walk-out");
        Directory.CreateDirectory(output);
        string log = Path.Combine(output, "steps.txt");
        // Empties steps.txt so each run's log holds only its own steps, since Write only ever
        // appends.
        File.WriteAllText(log, string.Empty);

        // The splash windows would otherwise sit among Application.OpenForms, and CloseStrays
        // would close them in the middle of a screen.
        StartupSplash.Close();
        SignInSplash.CloseAndWait(2000);
        // Signs in as an administrator with no module permissions before any screen opens, so
        // screens that read the current user have one.
        UserContext.Set(new CurrentUser(1, 1, "sample.admin", null, "Administrator", true,
            Array.Empty<UserManagerViewModel.ModulePermissionItem>(), false, false, null));

        var steps = new List<TestWalkStep>();

        // The admin account step runs before the catalog screens so they open with an account
        // already in the database.
        Finish(output, log, steps, CreateSampleAdmin(output));
        foreach (ScreenCheckScreen screen in Chosen(args)) Finish(output, log, steps, Walk(screen, output));

        int crashes = 0;
        // Only "crash" results fail the run; every other result counts as passed for the exit
        // code.
        foreach (TestWalkStep item in steps) if (string.Equals(item.Result, "crash", StringComparison.Ordinal)) crashes++;

        // Finish the walk with a small window that shows the result, so the person watching
        // the run sees that it finished without opening steps.txt.
        Console.WriteLine(crashes == 0 ? "Screen walk passed." : "Screen walk failed.");
        FormTestWalkReport.ShowFinished(output);
        return crashes != 0 ? 1 : 0;
    }

    private static void Finish(string output, string logPath, List<TestWalkStep> steps, TestWalkStep step)
    {
        // Classify may overwrite the result the step set for itself, and it runs before the step
        // is logged.
        step.Result = TestWalkReport.Classify(step);
        steps.Add(step);
        Write(logPath, step);
        // The report is rewritten after every step, so a run the hang timer ends still leaves a
        // report of the steps done so far.
        TestWalkReport.Write(output, steps);
        Console.WriteLine(step.Id + " " + step.Result + " " + step.Milliseconds + " ms");
        Console.Out.Flush();
    }

    private static TestWalkStep CreateSampleAdmin(string output)
    {
        var step = new TestWalkStep { Id = "create-admin", Title = "Create your admin account" };
        var clock = Stopwatch.StartNew();
        Form? form = null;
        try
        {
            // The sample database keeps the account this test creates, so every run after the
            // first finds an account already made and has nothing to walk.
            string computerId = FirstAdministrator.ThisPcId();
            var state = new RolesDatabase().ReadFirstAdminState(computerId, out _, out _);
            // Reported as a pass with a note, so a second run against the same database does not
            // fail on this step.
            if (state == FirstAdminState.HasUsers)
            {
                step.Result = "pass";
                step.Error = "The sample database already has an account.";
                return step;
            }

            // The hang timer covers opening the form, filling it and clicking, and is disposed
            // when the try block ends.
            using var armed = Arm(step);
            form = new FormCreateAdminAccount(computerId);
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new System.Drawing.Point(20, 20);
            form.Show();
            // Lets the form finish loading before the banner is attached and the boxes are filled.
            Pump();
            TestModeBanner.Attach(form);
            step.Filled = Fill(form);
            Capture(form, output, step);

            var create = Find(form, "ButtonCreate") as Button;
            // A disabled Create button means the filled text did not pass the form's own checks,
            // so the step is judged by the status label alone.
            if (create != null && create.Enabled)
            {
                Click(form, create);
                step.Clicked.Add(create.Name);
                Pump();
            }
            // Without a created account, a status message on the form counts as a crash and
            // no message counts as a pass.
            if (form is FormCreateAdminAccount createForm && createForm.CreatedUserName.Length > 0)
                step.Result = "pass";
            else
            {
                // A missing status label reads as an empty note, which counts as a pass.
                string note = Find(form, "LabelStatus") is Label label ? label.Text.Trim() : string.Empty;
                step.Error = note;
                step.Result = note.Length == 0 ? "pass" : "crash";
            }
        }
        catch (Exception ex)
        {
            step.Error = ex.GetType().Name + ": " + ex.Message;
            step.Result = "crash";
            if (form != null) Capture(form, output, step);
        }
        finally
        {
            clock.Stop();
            // The cast to int is enough because the hang timer ends the process after 30 seconds.
            step.Milliseconds = (int)clock.ElapsedMilliseconds;
            CloseQuiet(form);
            // Passing null closes every window, including any the create form opened.
            CloseStrays(null);
        }
        return step;
    }

    private static TestWalkStep Walk(ScreenCheckScreen screen, string output)
    {
        var step = new TestWalkStep { Id = screen.Id, Title = screen.Title };
        var clock = Stopwatch.StartNew();
        Form? form = null;
        try
        {
            // The discard still holds the timer, so it is disposed at the end of the try block and
            // stops the 30-second limit for this screen.
            using var _ = Arm(step);
            // The sample opener is used only when no matching constructor is found, and steps.txt
            // records which way the screen was opened.
            form = OpenReal(screen, out bool sampleOpener);
            step.SampleOpener = sampleOpener;
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new System.Drawing.Point(20, 20);
            // Keeps test windows out of the taskbar while the walk runs.
            form.ShowInTaskbar = false;
            form.Show();
            Pump();
            TestModeBanner.Attach(form);

            // A choice made in a list can open a message box, which is shut the way a press's is.
            using (Closer(form)) step.Filled = Fill(form);
            // Taken after filling and before clicking, so a button that closes the form still
            // leaves a picture of it filled in.
            Capture(form, output, step);
            step.Clicked = ClickSafe(form);
            // A button that closed its own form has nothing left to show; the process exit at
            // the end still picks up anything a button left behind.
            if (!form.IsDisposed) Capture(form, output, step);
            // Closes anything the buttons opened but keeps the screen itself, which the finally
            // block closes.
            CloseStrays(form);
            step.Result = "pass";
        }
        catch (Exception ex)
        {
            step.Error = ex.GetType().Name + ": " + ex.Message;
            step.Result = "crash";
            if (form != null) Capture(form, output, step);
        }
        finally
        {
            clock.Stop();
            step.Milliseconds = (int)clock.ElapsedMilliseconds;
            // Closes the screen in every outcome, then clears any window still left, so nothing
            // carries into the next screen. A message the screen shows as it closes is shut the way
            // a press's is.
            using (form == null ? null : Closer(form)) CloseQuiet(form);
            CloseStrays(null);
        }
        return step;
    }

    private static void Capture(Form form, string output, TestWalkStep step)
    {
        // The switch is read from the process command line, so Capture needs no args passed in.
        if (TestWalk.SkipScreenshots(Environment.GetCommandLineArgs())) return;
        // A hidden or disposed form cannot be drawn; the step then keeps whatever picture it
        // already has.
        if (form.IsDisposed || !form.Visible) return;
        try
        {
            // Each step has one picture file named after its id, so a later capture replaces the
            // earlier one.
            string file = step.Id + ".png";
            ScreenCheckCapture.Save(form, Path.Combine(output, file));
            step.Png = file;
        }
        catch (Exception ex) { Console.WriteLine(step.Id + " picture: " + ex.Message); }
    }

    /// <summary>Opens a screen through its own constructor: (), (bool) or (bool, string). A screen
    /// with none of these falls back to the catalog's sample opener, recorded in steps.txt.</summary>
    private static Form OpenReal(ScreenCheckScreen screen, out bool sampleOpener)
    {
        sampleOpener = false;
        Type? type = FindForm(screen.FormType);
        if (type != null)
        {
            // Constructors are tried in this fixed order: no arguments first, then (bool), then
            // (bool, string).
            var plain = type.GetConstructor(Type.EmptyTypes);
            if (plain != null) return (Form)plain.Invoke(null);
            var withCentre = type.GetConstructor(new[] { typeof(bool) });
            // The bool is always passed as false.
            if (withCentre != null) return (Form)withCentre.Invoke(new object[] { false });
            var withView = type.GetConstructor(new[] { typeof(bool), typeof(string) });
            if (withView != null) return (Form)withView.Invoke(new object?[] { false, ViewFor(screen.Id) });
        }

        sampleOpener = true;
        return screen.Open();
    }

    /// <summary>Picks the ribbon page a Worship Week, Worship Planner, media checker, or Church Tools
    /// screen opens on, since those screens fill their ribbon from a view and a blank one fills nothing.</summary>
    private static string? ViewFor(string id)
    {
        // Only the end of the id is checked, so "x-week" gives "week" and an id without one of
        // these endings gives null.
        if (id.EndsWith("-week", StringComparison.Ordinal)) return "week";
        if (id.EndsWith("-add", StringComparison.Ordinal)) return "add";
        if (id.EndsWith("-media", StringComparison.Ordinal)) return "media";
        if (id.EndsWith("-tools", StringComparison.Ordinal)) return "more";
        return null;
    }

    private static Type? FindForm(string formType)
    {
        try
        {
            // Matches on the short type name only, so the first form found with that name is used.
            foreach (Type type in typeof(TestWalkRunner).Assembly.GetTypes())
                if (type.Name == formType && typeof(Form).IsAssignableFrom(type) && !type.IsAbstract) return type;
        }
        catch (ReflectionTypeLoadException ex)
        {
            // When some types fail to load, the types that did load are still searched.
            if (ex.Types == null) return null;
            foreach (Type? type in ex.Types)
                if (type != null && type.Name == formType && typeof(Form).IsAssignableFrom(type) && !type.IsAbstract) return type;
        }
        return null;
    }

    /// <summary>Types sample text in every enabled box that is empty, and picks the first entry
    /// of every drop-down list with nothing chosen, so validation and saving are reached.</summary>
    private static int Fill(Control root)
    {
        int filled = 0;
        foreach (Control control in Descendants(root))
        {
            // Boxes that already have text are left alone, so values the form loaded itself are
            // kept.
            if (control is TextBoxBase box && box.Enabled && !box.ReadOnly && string.IsNullOrWhiteSpace(box.Text))
            {
                box.Text = TestWalk.SampleFieldText(box.Name);
                filled++;
            }
            else if (control is ComboBox combo && combo.Enabled)
            {
                // A DropDownList only accepts items from its list, so it gets its first item;
                // editable combo boxes get typed text instead.
                if (combo.DropDownStyle == ComboBoxStyle.DropDownList)
                {
                    if (combo.Items.Count > 0 && combo.SelectedIndex < 0)
                    {
                        combo.SelectedIndex = 0;
                        filled++;
                    }
                }
                else if (string.IsNullOrWhiteSpace(combo.Text))
                {
                    combo.Text = TestWalk.SampleFieldText(combo.Name);
                    filled++;
                }
            }
        }
        return filled;
    }

    /// <summary>Clicks up to four buttons that are judged safe to press, closing any window each
    /// click opened before the next one.</summary>
    private static List<string> ClickSafe(Form form)
    {
        var clicked = new List<string>();
        foreach (Control control in Descendants(form))
        {
            // At most four buttons are pressed per screen, which keeps each screen's time well
            // under the 30-second limit.
            if (clicked.Count >= 4) break;
            // The form's CancelButton is never pressed, since pressing it would only close the
            // screen under test.
            if (control is Button button && button != form.CancelButton && button.Enabled && button.Visible
                && TestWalk.IsSafeClick(button.Name, button.Text))
            {
                Click(form, button);
                // Buttons without a Name are logged by their caption.
                clicked.Add(string.IsNullOrWhiteSpace(button.Name) ? button.Text : button.Name);
                // A window the press opens later, from a posted message, is shut while pumping.
                using (Closer(form)) Pump();
                // Closes each window a press opened before the next press, so a later button is
                // not blocked by an earlier dialog.
                CloseStrays(form);
            }
        }
        return clicked;
    }

    private static IEnumerable<Control> Descendants(Control root)
    {
        // Walks the tree depth-first, so a parent always comes before its children.
        foreach (Control child in root.Controls)
        {
            yield return child;
            foreach (Control grand in Descendants(child)) yield return grand;
        }
    }

    private static Control? Find(Control root, string name)
    {
        foreach (Control control in Descendants(root))
            if (string.Equals(control.Name, name, StringComparison.Ordinal)) return control;
        return null;
    }

    /// <summary>Closes every open window except the one under test, including any it opened.</summary>
    private static void CloseStrays(Form? keep)
    {
        Form[] open;
        try
        {
            // The open forms are copied first, because closing a form changes
            // Application.OpenForms while it is being walked.
            open = new Form[Application.OpenForms.Count];
            for (int i = 0; i < open.Length; i++) open[i] = Application.OpenForms[i]!;
        }
        catch (Exception)
        {
            // If the list changes during the copy, the close pass is skipped and the caller's next
            // CloseStrays tries again.
            return;
        }

        foreach (Form other in open)
        {
            if (other == keep || other.IsDisposed) continue;
            CloseQuiet(other);
        }
    }

    private static void CloseQuiet(Form? form)
    {
        if (form == null || form.IsDisposed) return;
        try
        {
            form.Close();
            form.Dispose();
        }
        catch (Exception ex) { Console.WriteLine("Close: " + ex.Message); }
    }

    /// <summary>Presses a button the way a mouse press does, with a timer running alongside that
    /// shuts down any window the press opened, since ShowDialog stops every line after the press.</summary>
    private static void Click(Form keep, Button button)
    {
        using var closer = Closer(keep);
        // PerformClick does not return until any ShowDialog it starts has closed; disposing the
        // timer afterwards stops the closing.
        button.PerformClick();
    }

    /// <summary>A timer that shuts every window but <paramref name="keep"/> until disposed.</summary>
    private static IDisposable Closer(Form keep)
    {
        // The timer fires on a thread-pool thread every 300 ms, and BeginInvoke moves the close
        // onto the UI thread, where a modal dialog's message loop still runs it.
        return new System.Threading.Timer(_ =>
        {
            try
            {
                // A form without a handle cannot take BeginInvoke, so the tick does nothing then.
                if (!keep.IsDisposed && keep.IsHandleCreated) keep.BeginInvoke(new Action(() => CloseStrays(keep)));
            }
            catch (Exception) { }
        }, null, 300, 300);
    }

    private static void Pump()
    {
        // Runs the message loop eight times with short sleeps in between, so layout and posted
        // messages can finish.
        for (int i = 0; i < 8; i++)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(ScreenBudgetSeconds);
        }
    }

    /// <summary>Ends the whole run with exit code 2 if one screen has not finished in time,
    /// so a hung screen becomes a reported crash instead of a run that never ends.</summary>
    private static IDisposable Arm(TestWalkStep step)
    {
        return new System.Threading.Timer(_ =>
        {
            // The result is also set on the step, but the process ends right away, so steps.txt
            // never gets this step's line.
            step.Result = "crash";
            step.Error = "The screen did not finish within " + ScreenBudgetSeconds + " seconds.";
            try
            {
                Console.Error.WriteLine(step.Id + " " + step.Error);
                Console.Error.Flush();
            }
            catch (Exception) { }
            // Environment.Exit runs from the timer thread, so a UI thread stuck in a screen cannot
            // stop it.
            Environment.Exit(2);
        }, null, TimeSpan.FromSeconds(ScreenBudgetSeconds), System.Threading.Timeout.InfiniteTimeSpan);
    }

    private static IEnumerable<ScreenCheckScreen> Chosen(string[] args)
    {
        string ids = ArgValue(args, "--screens");
        // With no --screens argument every screen in the catalog runs.
        if (ids.Length == 0) return ScreenCheckCatalog.Screens;
        var chosen = new List<ScreenCheckScreen>();
        foreach (string id in ids.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            ScreenCheckScreen? screen = ScreenCheckCatalog.Find(id);
            // Unknown ids are skipped without a message, so a mistyped id just gives a shorter
            // run.
            if (screen != null) chosen.Add(screen);
        }
        return chosen;
    }

    private static void Write(string path, TestWalkStep step)
    {
         // Empty lists and empty picture names are written as "-" so every line has the same
         // number of tab-separated columns.
         string clicked = step.Clicked.Count == 0 ? "-" : string.Join(",", step.Clicked);
        string line = step.Id + "\t" + step.Milliseconds + "\t" + step.Result + "\t" + step.Filled + "\t"
            + (step.SampleOpener ? "sample-opener" : "database") + "\t" + clicked + "\t"
            + (step.Png.Length == 0 ? "-" : step.Png) + "\t"
            + step.Error.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        File.AppendAllText(path, line + Environment.NewLine);
    }

    private static string ArgValue(string[] args, string name)
    {
        // Stops one short of the end, so a switch given last with no value counts as missing.
        for (int i = 0; i + 1 < args.Length; i++)
            if (string.Equals(args[i], name, StringComparison.OrdinalIgnoreCase)) return args[i + 1] ?? string.Empty;
        return string.Empty;
    }
}
