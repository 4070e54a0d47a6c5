/*
 * A modal window shows one schedule editor for each team, each in its own tab, and builds each
 * editor the first time its tab is shown. The first Shown event starts BeginLoad, which reads the
 * team setup on a thread-pool task and hands the result back to the UI thread. ApplyTeams then
 * rebuilds every tab and disposes all editors. EnsureEditor creates each editor on demand and keys
 * it by EditorKey, and ShowSelectedEditor hides every editor except the one for the selected tab.
 * Shared state is _rebuilding (mutes the tab-change handler), _keepBuiltIn (the selection to keep
 * across rebuilds) and _loads (which discards stale async results). The screenshot helpers load
 * synchronously through EnsureTeamsLoaded and add a fallback tab when a built-in team is missing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.Data;
using PrineZo.UI;

namespace PrineZo.Forms
{
    /// <summary>
    /// Holds one schedule editor per team — built-in and custom.
    /// </summary>
    public class FormTeamsSchedules : Form
    {
        /// <summary>
        /// False until ApplyTeams has filled the tabs once. The Shown handler uses it to choose
        /// between starting the async load and only creating the selected editor, and
        /// EnsureTeamsLoaded returns early once it is set.
        /// </summary>
        private bool _teamsReady;

        /// <summary>
        /// Either grant is enough: "Announcements" access in the user context, or the screen-access
        /// runtime allowing the module.
        /// </summary>
        public static bool CanOpen()
        {
            return PrineZo.Security.UserContext.CanAccess("Announcements")
                || PrineZo.Security.ScreenAccessRuntime.MayOpenModule("Announcements");
        }

        // One teams screen: every Teams & Schedules button opens this, not a
        // separate window.
        public static DialogResult ShowForCurrentUser(IWin32Window owner,
            Button busyButton = null)
        {
            // The access check runs before the form is built, so a refused user gets Cancel and no
            // window is created.
            if (!PrineZo.Security.UserContext.RequireAccess("Announcements"))
                return DialogResult.Cancel;

            // OpeningFeedback needs a live button and a Form owner. Without both, the form is
            // shown directly and the using block disposes it when the modal call returns.
            if (busyButton == null || busyButton.IsDisposed || !(owner is Form))
            {
                using (FormTeamsSchedules frm = new FormTeamsSchedules())
                    return OwnedDialog.ShowDialogInFront(owner, frm);
            }

            // Result stays Cancel unless OpeningFeedback invokes the show callback, which both
            // shows the form built by the factory and disposes it.
            DialogResult result = DialogResult.Cancel;
            OpeningFeedback.Run((Form)owner, busyButton,
                () => new FormTeamsSchedules(),
                form =>
                {
                    using (form)
                        result = OwnedDialog.ShowDialogInFront(owner, form);
                },
                showFeedback: true);
            return result;
        }

        /// <summary>
        /// Set while the tab pages are cleared, re-added or reselected in code, so the
        /// SelectedIndexChanged handler ignores those changes and does not overwrite _keepBuiltIn
        /// or build editors for half-built tabs.
        /// </summary>
        private bool _rebuilding;

        /// <summary>
        /// Holds the editors created so far, one Form per EditorKey, matched with ordinal
        /// comparison. ApplyTeams empties it through DisposeEditors, and EnsureEditor drops any
        /// entry it finds already disposed.
        /// </summary>
        private readonly Dictionary<string, Form> _editors
            = new Dictionary<string, Form>(StringComparer.Ordinal);
        /// <summary>
        /// Generation gate: BeginLoad's UI callback applies its snapshot only while IsCurrent
        /// accepts the generation that its own Start returned.
        /// </summary>
        private readonly TeamLoadGate _loads = new TeamLoadGate();

        // Which built-in team to show again once the list exists.
        private string _keepBuiltIn;

        public FormTeamsSchedules()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it adds to RockHeaderBar and moves
            // LabelPageTitle, both of which are created there.
            PlaceUnfilledButton();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // The note is visible only when TeamsEditAccess.CanEdit is false. SendToBack places it
            // behind TabsTeams in PanelBody's z-order.
            Label note = TeamsEditAccess.PageNote();
            PanelBody.Controls.Add(note);
            note.SendToBack();
            note.Visible = !TeamsEditAccess.CanEdit();
            // The designer creates ButtonGroups disabled. It is enabled here only with
            // "Notifications" access.
            ButtonGroups.Enabled = PrineZo.Security.UserContext.CanAccess("Notifications");
            ButtonBackgroundChecks.Text = Strings.Get("BackgroundChecks_Button");

            // Handler for user tab changes: it records the new tab's built-in key for later
            // rebuilds, creates that tab's editor on first visit and hides the others.
            TabsTeams.SelectedIndexChanged += delegate
            {
                if (_rebuilding)
                    return;
                RememberSelection();
                EnsureEditor(TabsTeams.SelectedIndex);
                ShowSelectedEditor();
            };

            // Replaces the designer's six tabs with a single placeholder tab. The placeholder has
            // no TeamRecord tag, so CurrentTeam returns null for it and EnsureEditor skips it.
            ShowLoading();
            // If SelectBuiltIn already loaded the teams synchronously before the form was shown,
            // no async load starts and only the selected editor is ensured.
            Shown += delegate
            {
                if (!_teamsReady)
                    BeginLoad(0);
                else
                    EnsureEditor(TabsTeams.SelectedIndex);
            };
        }

        /// <summary>
        /// Shows a tab's editor on a mandated screenshot and labels it.
        /// </summary>
        public void PrepareCaptureShot(string fileName)
        {
            // A null name becomes empty and matches no case, so only RestoreCaptureTitle runs.
            string file = fileName ?? "";

            // Names are compared ignoring case, so "Nursery.PNG" also selects the nursery tab.
            if (file.Equals("deacons.png", StringComparison.OrdinalIgnoreCase))
                SelectBuiltIn("deacons");
            else if (file.Equals("security.png", StringComparison.OrdinalIgnoreCase))
                SelectBuiltIn("security");
            else if (file.Equals("military.png", StringComparison.OrdinalIgnoreCase))
                SelectBuiltIn("military");
            else if (file.Equals("staff.png", StringComparison.OrdinalIgnoreCase))
                SelectBuiltIn("staff");
            else if (file.Equals("trustees.png", StringComparison.OrdinalIgnoreCase))
                SelectBuiltIn("trustees");
            else if (file.Equals("nursery.png", StringComparison.OrdinalIgnoreCase))
            {
                SelectBuiltIn("nursery");
                // The nursery capture scrolls the hosted editor until the control named
                // ListBoxSundays sits at the top of its body.
                ScrollHostedEditor("ListBoxSundays");
            }
            else if (file.Equals("teams-schedules.png", StringComparison.OrdinalIgnoreCase))
            {
                // Uses the same nursery tab, but passes null to scroll the editor body back to its
                // origin.
                SelectBuiltIn("nursery");
                ScrollHostedEditor(null);
            }
            RestoreCaptureTitle();
        }

        /// <summary>
        /// Restores the selected team's descriptive title.
        /// </summary>
        public void RestoreCaptureTitle()
        {
            // An out-of-range index or a blank caption leaves Text unchanged. Example: a caption
            // of "  Nursery " trims to "Nursery" and gives Teams_Form_Text + " — Nursery".
            if (TabsTeams.SelectedIndex < 0 || TabsTeams.SelectedIndex >= TabsTeams.TabCount)
                return;
            string caption = (TabsTeams.TabPages[TabsTeams.SelectedIndex].Text ?? "").Trim();
            if (caption.Length == 0)
                return;
            Text = Strings.Teams_Form_Text + " — " + caption;
        }

        /// <summary>
        /// Brings the hosted team editor's control surface into view for the
        /// capture: the roster or schedule (<paramref name="controlName"/>),
        /// or — when empty — the top of the editor body.
        /// </summary>
        private void ScrollHostedEditor(string controlName)
        {
            if (TabsTeams.SelectedIndex < 0 || TabsTeams.SelectedIndex >= TabsTeams.TabCount)
                return;
            TabPage page = TabsTeams.TabPages[TabsTeams.SelectedIndex];

            // If the page holds several live Forms, the last one in Controls order becomes the
            // host.
            Form host = null;
            foreach (Control c in page.Controls)
                if (c is Form f && !f.IsDisposed)
                    host = f;
            if (host == null)
                return;

            // Looks for the editor's own direct child panel named "PanelBody", not this form's
            // PanelBody.
            Panel body = null;
            foreach (Control c in host.Controls)
                if (c is Panel p && p.Name == "PanelBody")
                    body = p;
            if (body == null)
                return;

            // AutoScroll is switched on first so both scroll helpers act on a scrollable panel.
            body.AutoScroll = true;
            if (string.IsNullOrEmpty(controlName))
            {
                ScreenshotCaptureLayout.ScrollToOrigin(body);
                return;
            }

            // Find also searches nested controls, and the first match is used. With no match the
            // scroll position is left as it was.
            Control[] found = host.Controls.Find(controlName, true);
            Control target = found.Length > 0 ? found[0] : null;
            if (target == null)
                return;

            ScreenshotCaptureLayout.ScrollContentToTop(body, target);
        }

        /// <summary>
        /// These public handlers each select one built-in team by key through SelectBuiltIn, which
        /// loads the teams first if needed.
        /// </summary>
        public void SelectNurseryForScreenshot_Click(object sender, EventArgs e)
        {
            SelectBuiltIn("nursery");
        }

        public void SelectSecurityForScreenshot_Click(object sender, EventArgs e)
        {
            SelectBuiltIn("security");
        }

        public void SelectDeaconsForScreenshot_Click(object sender, EventArgs e)
        {
            SelectBuiltIn("deacons");
        }

        public void SelectTrusteesForScreenshot_Click(object sender, EventArgs e)
        {
            SelectBuiltIn("trustees");
        }

        public void SelectStaffForScreenshot_Click(object sender, EventArgs e)
        {
            SelectBuiltIn("staff");
        }

        public void SelectMilitaryForScreenshot_Click(object sender, EventArgs e)
        {
            SelectBuiltIn("military");
        }

        /// <summary>
        /// Selects a team by its built-in key, even when the database has no
        /// list yet — documentation captures must work on a bare schema.
        /// </summary>
        private void SelectBuiltIn(string builtInKey)
        {
            // Set before loading so that IndexFor selects this team during the rebuild, and so
            // that a later BeginLoad callback (which zeroes keep) still selects it.
            _keepBuiltIn = builtInKey;
            EnsureTeamsLoaded();

            // If the loaded list lacks the key, a tab is appended from FallbackTeams. The result
            // is -1 only when the key is not in TeamSlideChoices.Keys either.
            int index = IndexOfBuiltIn(builtInKey);
            if (index < 0)
                index = InsertFallback(builtInKey);
            if (index < 0)
                return;

            SelectTeam(index);
            ShowSelectedEditor();
            // Refresh forces an immediate repaint, but only once a window handle exists.
            if (IsHandleCreated)
                Refresh();
        }

        /// <summary>
        /// Setting SelectedIndex to a new value raises the change handler. The explicit
        /// EnsureEditor covers the case where the index did not change and no event fires.
        /// </summary>
        private void SelectTeam(int index)
        {
            if (index < 0 || index >= TabsTeams.TabCount)
                return;

            TabsTeams.SelectedIndex = index;
            EnsureEditor(index);

            TabPage page = TabsTeams.TabPages[index];
            // Only the first control on the page is fitted. ScrollHostedEditor, by contrast, scans
            // all of them.
            if (page.Controls.Count > 0 && page.Controls[0] is Form host)
                TeamEditorHost.Fit(host, page);
            Text = Strings.Teams_Form_Text + " — " + page.Text;
        }

        // ---------------------------------------------------------- loading

        private void EnsureTeamsLoaded()
        {
            // This is the synchronous, UI-thread version of BeginLoad, used by the screenshot
            // path. After the first ApplyTeams it does nothing.
            if (_teamsReady)
                return;

            // Start is called as in BeginLoad, so the gate that BeginLoad callbacks check through
            // IsCurrent also counts this load. The returned generation is not needed here.
            _loads.Start();
            TeamSetupSnapshot snapshot = TeamsDatabase.Instance.LoadSetupSnapshot();
            if (snapshot != null)
                TeamDirectoryCache.Replace(snapshot);
            // A null snapshot falls back to the cached directory. If that is also null, ApplyTeams
            // builds the fallback built-in teams. Passing 0 leaves the choice to _keepBuiltIn or
            // the first tab.
            ApplyTeams(snapshot ?? TeamDirectoryCache.Current, 0);
        }

        private void BeginLoad(int preferTeamId)
        {
            // The database read runs on the thread pool. Only the tab rebuild is marshalled back
            // to the UI thread through BeginInvoke.
            int generation = _loads.Start();

            Task.Run(() =>
            {
                TeamSetupSnapshot snapshot = TeamsDatabase.Instance.LoadSetupSnapshot();
                // Skips marshalling if the form was disposed during the read. The catch absorbs
                // BeginInvoke's InvalidOperationException when the handle is gone anyway.
                if (IsDisposed)
                    return;

                try
                {
                    BeginInvoke((MethodInvoker)(() =>
                    {
                        // Checked again on the UI thread, because the form may have closed or a
                        // newer Start may have replaced this generation while the call was queued.
                        if (IsDisposed || !_loads.IsCurrent(generation))
                            return;
                        if (snapshot != null)
                            TeamDirectoryCache.Replace(snapshot);
                        // Example: preferTeamId 0, current tab id 7 and no remembered key give
                        // keep = 7. A remembered built-in key zeroes keep because IndexFor matches
                        // that key first.
                        int keep = preferTeamId > 0 ? preferTeamId : CurrentTeamId();
                        if (!string.IsNullOrEmpty(_keepBuiltIn))
                            keep = 0;
                        ApplyTeams(snapshot ?? TeamDirectoryCache.Current, keep);
                    }));
                }
                catch (InvalidOperationException) { }
            });
        }

        private void ApplyTeams(TeamSetupSnapshot snapshot, int preferTeamId)
        {
            // Only active teams, in sort order. A missing snapshot or an empty list falls back to
            // the built-in teams, so a bare database still shows tabs.
            IReadOnlyList<TeamsDatabase.TeamRecord> teams = snapshot != null
                ? snapshot.ActiveInSortOrder()
                : FallbackTeams();
            if (teams.Count == 0)
                teams = FallbackTeams();

            // Editors are disposed before their pages are cleared. Every editor is rebuilt lazily
            // for the new tabs, so unsaved editor state does not survive.
            DisposeEditors();
            _rebuilding = true;

            TabsTeams.TabPages.Clear();
            // More than six teams wrap the tabs onto several rows. For example, seven teams turn
            // Multiline on.
            TabsTeams.Multiline = teams.Count > 6;
            foreach (TeamsDatabase.TeamRecord team in teams)
            {
                TabPage page = new TabPage(TeamCatalog.TabCaption(team.Name, team.TabName));
                // The tag carries the TeamRecord, which CurrentTeam, EnsureEditor, IndexOfBuiltIn
                // and ShowSelectedEditor read back.
                page.Tag = team;
                page.BackColor = RockTheme.Card;
                page.UseVisualStyleBackColor = false;
                LorleVelToolTips.Set(page, "TeamsSchedules_Page_ToolTip", false); TabsTeams.TabPages.Add(page);
            }

            // IndexFor returns 0 when nothing matches, so the first tab is selected.
            int selected = IndexFor(teams, preferTeamId);
            if (TabsTeams.TabCount > 0)
            {
                TabsTeams.SelectedIndex = selected;
                Text = Strings.Teams_Form_Text + " — " + TabsTeams.TabPages[selected].Text;
            }

            // Both flags are set before the editor is created, so later user tab changes go
            // through the handler normally.
            _rebuilding = false;
            _teamsReady = true;
            EnsureEditor(TabsTeams.SelectedIndex);
            ShowSelectedEditor();
        }

        /// <summary>
        /// Priority order is the remembered built-in key (ordinal, case-sensitive), then the team
        /// id, then 0. Example: _keepBuiltIn "security" with tabs [nursery, security] returns 1
        /// whatever preferTeamId is.
        /// </summary>
        private int IndexFor(IReadOnlyList<TeamsDatabase.TeamRecord> teams, int preferTeamId)
        {
            if (!string.IsNullOrEmpty(_keepBuiltIn))
            {
                for (int i = 0; i < teams.Count; i++)
                    if (string.Equals(teams[i].BuiltInKey, _keepBuiltIn, StringComparison.Ordinal))
                        return i;
            }
            if (preferTeamId > 0)
            {
                for (int i = 0; i < teams.Count; i++)
                    if (teams[i].TeamId == preferTeamId)
                        return i;
            }
            return 0;
        }

        private void RememberSelection()
        {
            TeamsDatabase.TeamRecord team = CurrentTeam();
            if (team == null)
                return;
            // Custom teams have an empty key and clear the memory, so later rebuilds reselect them
            // by team id.
            _keepBuiltIn = team.BuiltInKey.Length > 0 ? team.BuiltInKey : null;
        }

        private void ShowLoading()
        {
            // Muted so that clearing the tabs and adding the placeholder do not run the selection
            // handler.
            _rebuilding = true;
            TabsTeams.TabPages.Clear();
            TabPage page = new TabPage(Strings.TeamSetup_Loading_Text);
            LorleVelToolTips.Set(page, "TeamsSchedules_LoadingPage_ToolTip", false);
            TabsTeams.TabPages.Add(page);
            _rebuilding = false;
        }

        // ------------------------------------------------------------ editors

        /// <summary>
        /// Creates the tab's editor the first time it is shown.
        /// </summary>
        private void EnsureEditor(int index)
        {
            if (index < 0 || index >= TabsTeams.TabCount)
                return;

            TabPage page = TabsTeams.TabPages[index];
            TeamsDatabase.TeamRecord team = page.Tag as TeamsDatabase.TeamRecord;
            // The loading placeholder and the designer tabs carry no TeamRecord, so they get no
            // editor.
            if (team == null)
                return;

            string key = EditorKey(team);
            if (_editors.TryGetValue(key, out Form existing))
            {
                // A disposed editor is forgotten and a new one is created below. A live one is
                // only re-hosted if needed.
                if (existing.IsDisposed)
                    _editors.Remove(key);
                else
                {
                    // Re-parent when the team-setup dialog rebuilt the tabs
                    // under this form — a surviving editor would otherwise
                    // stay parented under the old, disposed TabPage.
                    if (!ReferenceEquals(existing.Parent, page))
                    {
                        existing.Parent?.Controls.Remove(existing);
                        TeamEditorHost.Place(existing, page);
                    }
                    return;
                }
            }

            // A new editor is placed on its page before it is stored under the key, so later
            // visits reuse it.
            Form editor = CreateEditor(team);
            TeamEditorHost.Place(editor, page);
            _editors[key] = editor;
        }

        /// <summary>
        /// Shows only the visible tab's editor.
        /// </summary>
        private void ShowSelectedEditor()
        {
            // Tabs with no editor yet are skipped. Every other editor is hidden, and the selected
            // one is shown, raised and fitted to its page.
            int visible = TabsTeams.SelectedIndex;
            for (int i = 0; i < TabsTeams.TabCount; i++)
            {
                TabPage page = TabsTeams.TabPages[i];
                if (page.Tag is TeamsDatabase.TeamRecord team
                    && _editors.TryGetValue(EditorKey(team), out Form editor)
                    && !editor.IsDisposed)
                {
                    bool show = i == visible;
                    editor.Visible = show;
                    if (show)
                    {
                        editor.BringToFront();
                        TeamEditorHost.Fit(editor, TabsTeams.TabPages[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the id first, then the built-in key, then the name. Examples: id 12 gives "id:12",
        /// and an unsaved nursery gives "key:nursery". The prefixes keep a team named "12" apart
        /// from id 12.
        /// </summary>
        private static string EditorKey(TeamsDatabase.TeamRecord team)
        {
            if (team.TeamId > 0)
                return "id:" + team.TeamId.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (team.BuiltInKey.Length > 0)
                return "key:" + team.BuiltInKey;
            return "name:" + team.Name;
        }

        private Form CreateEditor(TeamsDatabase.TeamRecord team)
        {
            // Positions come from the cached directory by id. A null cache or no match gives an
            // empty list, and only the generic editor uses it.
            IReadOnlyList<string> customPositions = TeamDirectoryCache.Current?.Find(team.TeamId)?.Positions
                ?? Array.Empty<string>();
            Form editor;
            // The six built-in keys get their dedicated editors. Any other key, including an empty
            // one, gets FormTeamSchedule.
            switch (team.BuiltInKey)
            {
                case "nursery":
                    editor = new FormNursery();
                    break;
                case "security":
                    editor = new FormSecurity();
                    break;
                case "deacons":
                    editor = new FormDeacon();
                    break;
                case "trustees":
                    editor = new FormTrustee();
                    break;
                case "staff":
                    editor = new FormStaff();
                    break;
                case "military":
                    editor = new FormMilitary();
                    break;
                default:
                    editor = new FormTeamSchedule(team.TeamId, team.Name, customPositions);
                    break;
            }

            // View-only when the user may not edit — before the first paint.
            TeamsEditAccess.ApplyViewOnly(editor);
            return editor;
        }

        // --------------------------------------------------------- layout/buttons

        private void PlaceUnfilledButton()
        {
            // Built in code and added to the header bar. It occupies x 516–736, just right of
            // Background checks at 248–508.
            RockPillButton unfilled = new RockPillButton();
            unfilled.Name = "ButtonUnfilled";
            unfilled.Text = Strings.Get("Unfilled_Button");
            unfilled.Font = new Font("Segoe UI Semibold", 15F);
            unfilled.CenterText = true;
            unfilled.IsLight = true;
            unfilled.Location = new Point(516, 8);
            unfilled.Size = new Size(220, 48);
            unfilled.TabIndex = 3;
            unfilled.Click += delegate
            {
                using (FormUnfilledReport frm = new FormUnfilledReport())
                    OwnedDialog.ShowDialogInFront(this, frm);
            };
            RockHeaderBar.Controls.Add(unfilled);

            // The title moves from x 520 (width 708) to x 748 (width 480) to clear the added
            // button.
            LabelPageTitle.Location = new Point(748, 14);
            LabelPageTitle.Size = new Size(480, 36);
            LorleVelToolTips.Set(unfilled, "Unfilled_Button_ToolTip", false);
        }

        private void ButtonTeamSetup_Click(object sender, EventArgs e)
        {
            // The id is captured before the dialog so the rebuild can reselect the same team. The
            // cache present after the dialog is applied at once; otherwise the teams reload
            // asynchronously.
            int currentId = CurrentTeamId();
            using (FormTeamSetup frm = new FormTeamSetup())
            {
                OwnedDialog.ShowDialogInFront(this, frm);
                TeamSetupSnapshot cached = TeamDirectoryCache.Current;
                if (cached != null)
                    ApplyTeams(cached, currentId);
                else
                    BeginLoad(currentId);
            }
        }

        private void ButtonMessage_Click(object sender, EventArgs e)
        {
            OpenTeam(id => new FormTeamMessage(id));
        }

        private void ButtonAvailability_Click(object sender, EventArgs e)
        {
            OpenTeam(id => new FormTeamAvailability(id));
        }

        private void ButtonGroups_Click(object sender, EventArgs e)
        {
            // The groups dialog opens read-only when the user may not edit teams.
            FormNotificationGroups.ShowForCurrentUser(this, ButtonGroups, !TeamsEditAccess.CanEdit());
        }

        private void OpenTeam(Func<int, Form> create)
        {
            TeamsDatabase.TeamRecord team = CurrentTeam();
            int teamId = team?.TeamId ?? 0;
            // A built-in tab without an id, such as a fallback tab, resolves its id through the
            // database by key.
            if (teamId <= 0 && team != null && team.BuiltInKey.Length > 0)
                teamId = TeamsDatabase.Instance.TeamIdForBuiltIn(team.BuiltInKey);

            // Without a positive id an error is shown and nothing opens. Otherwise the created
            // dialog is disposed after it closes.
            if (teamId <= 0)
            {
                OwnedDialog.ShowMessage(this, Strings.TeamSetup_Database_Text,
                    Strings.Teams_Form_Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            using (Form frm = create(teamId))
                OwnedDialog.ShowDialogInFront(this, frm);
        }

        private void ButtonBackgroundChecks_Click(object sender, EventArgs e)
        {
            FormBackgroundChecks.Open(this, 0);
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            HelpForms.FormGeneralHelp.Show(this, Strings.Teams_HelpTopic, Strings.Teams_HelpBody, "Teams & Schedules");
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        // ---------------------------------------------------------------- basics

        private TeamsDatabase.TeamRecord CurrentTeam()
        {
            // Returns null for an out-of-range index or an untagged tab such as the loading
            // placeholder.
            if (TabsTeams.SelectedIndex < 0 || TabsTeams.SelectedIndex >= TabsTeams.TabCount)
                return null;
            return TabsTeams.TabPages[TabsTeams.SelectedIndex].Tag as TeamsDatabase.TeamRecord;
        }

        private int CurrentTeamId()
        {
            return CurrentTeam()?.TeamId ?? 0;
        }

        private int IndexOfBuiltIn(string builtInKey)
        {
            for (int i = 0; i < TabsTeams.TabCount; i++)
            {
                if (TabsTeams.TabPages[i].Tag is TeamsDatabase.TeamRecord record
                    && string.Equals(record.BuiltInKey, builtInKey, StringComparison.Ordinal))
                {
                    return i;
                }
            }

            // -1 tells SelectBuiltIn to try InsertFallback.
            return -1;
        }

        /// <summary>
        /// Adds a tab for a built-in team missing from the database — used
        /// for documentation captures.
        /// </summary>
        private int InsertFallback(string builtInKey)
        {
            // If several fallback records share the key, the last one wins.
            TeamsDatabase.TeamRecord record = null;
            foreach (var item in FallbackTeams())
            {
                if (string.Equals(item.BuiltInKey, builtInKey, StringComparison.Ordinal))
                    record = item;
            }
            if (record == null)
                return -1;

            TabPage page = new TabPage(TeamCatalog.TabCaption(record.Name, record.TabName));
            page.Tag = record;
            page.BackColor = RockTheme.Card;
            page.UseVisualStyleBackColor = false;
                LorleVelToolTips.Set(page, "TeamsSchedules_Page_ToolTip", false); TabsTeams.TabPages.Add(page);
            // The tab is appended, so its index is the last one.
            return TabsTeams.TabCount - 1;
        }

        /// <summary>
        /// One active record per TeamSlideChoices key, with localized names for the six known keys
        /// and the key itself otherwise. TeamId is left unset, so EditorKey uses the "key:" form.
        /// </summary>
        private static List<TeamsDatabase.TeamRecord> FallbackTeams()
        {
            var list = new List<TeamsDatabase.TeamRecord>();
            foreach (string key in TeamSlideChoices.Keys)
            {
                list.Add(new TeamsDatabase.TeamRecord
                {
                    Name = key == "nursery" ? Strings.Nursery_Form_Text
                        : key == "security" ? Strings.Security_Form_Text
                        : key == "deacons" ? Strings.Deacon_Form_Text
                        : key == "trustees" ? Strings.Trustee_Form_Text
                        : key == "staff" ? Strings.Staff_Form_Text
                        : key == "military" ? Strings.Military_Form_Text
                        : key,
                    BuiltInKey = key,
                    Active = true,
                    SortOrder = list.Count * 10 + 10,
                    Description = TeamCatalog.DefaultDescription(key)
                });
            }

            return list;
        }

        private void DisposeEditors()
        {
            // The loop disposes every editor and then clears the map, so an editor is never
            // disposed twice.
            foreach (Form editor in _editors.Values)
                editor.Dispose();
            _editors.Clear();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Editors are disposed when the form closes, before the base close handling runs.
            DisposeEditors();
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer container when disposing, then lets the base form dispose its
            // child controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonHelp = new PrineZo.UI.RockPillButton();
            this.ButtonTeamSetup = new PrineZo.UI.RockPillButton();
            this.ButtonMessage = new PrineZo.UI.RockPillButton();
            this.ButtonAvailability = new PrineZo.UI.RockPillButton();
            this.ButtonGroups = new PrineZo.UI.RockPillButton();
            this.ButtonClose = new PrineZo.UI.RockPillButton();
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.TabsTeams = new PrineZo.UI.RockTabControl();
            this.TabNursery = new System.Windows.Forms.TabPage();
            this.TabSecurity = new System.Windows.Forms.TabPage();
            this.TabDeacons = new System.Windows.Forms.TabPage();
            this.TabTrustees = new System.Windows.Forms.TabPage();
            this.TabStaff = new System.Windows.Forms.TabPage();
            this.TabMilitary = new System.Windows.Forms.TabPage();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.TabsTeams.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            //
            // RockHeaderBar
            //
            this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonBackgroundChecks = new PrineZo.UI.RockPillButton();
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.ButtonBackgroundChecks);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(1248, 64);
            this.RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            this.LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
            this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(220, 32);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = PrineZo.Strings.Teams_LabelBrand_Text;
            this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F);
            this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(520, 14);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(708, 36);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = PrineZo.Strings.Teams_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // ButtonBackgroundChecks
            //
            this.ButtonBackgroundChecks.CenterText = true;
            this.ButtonBackgroundChecks.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonBackgroundChecks.IsLight = true;
            this.ButtonBackgroundChecks.Location = new System.Drawing.Point(248, 8);
            this.ButtonBackgroundChecks.Name = "ButtonBackgroundChecks";
            this.ButtonBackgroundChecks.Size = new System.Drawing.Size(260, 48);
            this.ButtonBackgroundChecks.TabIndex = 2;
            this.ButtonBackgroundChecks.Text = "Background checks";
            this.ButtonBackgroundChecks.Click += new System.EventHandler(this.ButtonBackgroundChecks_Click);
            //
            // PanelBody
            //
            this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Controls.Add(this.TabsTeams);
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Padding = new System.Windows.Forms.Padding(12, 8, 12, 8);
            this.PanelBody.Size = new System.Drawing.Size(1248, 484);
            this.PanelBody.TabIndex = 1;
            //
            // TabsTeams
            //
            this.TabsTeams.Controls.Add(this.TabNursery);
            this.TabsTeams.Controls.Add(this.TabSecurity);
            this.TabsTeams.Controls.Add(this.TabDeacons);
            this.TabsTeams.Controls.Add(this.TabTrustees);
            this.TabsTeams.Controls.Add(this.TabStaff);
            this.TabsTeams.Controls.Add(this.TabMilitary);
            this.TabsTeams.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TabsTeams.Font = new Font("Segoe UI Semibold", 14F);
            this.TabsTeams.ItemSize = new System.Drawing.Size(190, 48);
            this.TabsTeams.Location = new System.Drawing.Point(12, 8);
            this.TabsTeams.Name = "TabsTeams";
            this.TabsTeams.SelectedIndex = 0;
            this.TabsTeams.Size = new System.Drawing.Size(1224, 468);
            this.TabsTeams.TabIndex = 0;
            //
            // TabNursery
            //
            this.TabNursery.BackColor = PrineZo.UI.RockTheme.Card;
            this.TabNursery.Location = new System.Drawing.Point(4, 52);
            this.TabNursery.Name = "TabNursery";
            this.TabNursery.Padding = new System.Windows.Forms.Padding(3);
            this.TabNursery.Size = new System.Drawing.Size(1216, 412);
            this.TabNursery.TabIndex = 0;
            this.TabNursery.Text = PrineZo.Strings.Nursery_Form_Text;
            //
            // TabSecurity
            //
            this.TabSecurity.BackColor = PrineZo.UI.RockTheme.Card;
            this.TabSecurity.Location = new System.Drawing.Point(4, 52);
            this.TabSecurity.Name = "TabSecurity";
            this.TabSecurity.Padding = new System.Windows.Forms.Padding(3);
            this.TabSecurity.Size = new System.Drawing.Size(1216, 412);
            this.TabSecurity.TabIndex = 1;
            this.TabSecurity.Text = PrineZo.Strings.Security_Form_Text;
            //
            // TabDeacons
            //
            this.TabDeacons.BackColor = PrineZo.UI.RockTheme.Card;
            this.TabDeacons.Location = new System.Drawing.Point(4, 52);
            this.TabDeacons.Name = "TabDeacons";
            this.TabDeacons.Padding = new System.Windows.Forms.Padding(3);
            this.TabDeacons.Size = new System.Drawing.Size(1216, 412);
            this.TabDeacons.TabIndex = 2;
            this.TabDeacons.Text = PrineZo.Strings.Deacon_Form_Text;
            //
            // TabTrustees
            //
            this.TabTrustees.BackColor = PrineZo.UI.RockTheme.Card;
            this.TabTrustees.Location = new System.Drawing.Point(4, 52);
            this.TabTrustees.Name = "TabTrustees";
            this.TabTrustees.Padding = new System.Windows.Forms.Padding(3);
            this.TabTrustees.Size = new System.Drawing.Size(1216, 412);
            this.TabTrustees.TabIndex = 3;
            this.TabTrustees.Text = PrineZo.Strings.Trustee_Form_Text;
            //
            // TabStaff
            //
            this.TabStaff.BackColor = PrineZo.UI.RockTheme.Card;
            this.TabStaff.Location = new System.Drawing.Point(4, 52);
            this.TabStaff.Name = "TabStaff";
            this.TabStaff.Padding = new System.Windows.Forms.Padding(3);
            this.TabStaff.Size = new System.Drawing.Size(1216, 412);
            this.TabStaff.TabIndex = 4;
            this.TabStaff.Text = PrineZo.Strings.Staff_Form_Text;
            //
            // TabMilitary
            //
            this.TabMilitary.BackColor = PrineZo.UI.RockTheme.Card;
            this.TabMilitary.Location = new System.Drawing.Point(4, 52);
            this.TabMilitary.Name = "TabMilitary";
            this.TabMilitary.Padding = new System.Windows.Forms.Padding(3);
            this.TabMilitary.Size = new System.Drawing.Size(1216, 412);
            this.TabMilitary.TabIndex = 5;
            this.TabMilitary.Text = PrineZo.Strings.Military_Form_Text;
            //
            // ButtonHelp
            //
            this.ButtonHelp.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonHelp.CenterText = true;
            this.ButtonHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonHelp.ForeColor = PrineZo.UI.RockTheme.Danger;
            this.ButtonHelp.IsDanger = true;
            this.ButtonHelp.Location = new System.Drawing.Point(940, 12);
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new System.Drawing.Size(120, 48);
            this.ButtonHelp.TabStop = false;
            this.ButtonHelp.Text = PrineZo.Strings.Teams_ButtonHelp_Text;
            this.ButtonHelp.UseVisualStyleBackColor = false;
            this.ButtonHelp.Click += new System.EventHandler(this.ButtonHelp_Click);
            //
            // ButtonTeamSetup
            //
            this.ButtonTeamSetup.CenterText = true;
            this.ButtonTeamSetup.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonTeamSetup.Location = new System.Drawing.Point(16, 12);
            this.ButtonTeamSetup.Name = "ButtonTeamSetup";
            this.ButtonTeamSetup.Size = new System.Drawing.Size(220, 48);
            this.ButtonTeamSetup.TabIndex = 1;
            this.ButtonTeamSetup.Text = PrineZo.Strings.TeamSetup_Button_Text;
            this.ButtonTeamSetup.Click += new System.EventHandler(this.ButtonTeamSetup_Click);
            //
            // ButtonMessage
            //
            this.ButtonMessage.CenterText = true;
            this.ButtonMessage.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonMessage.Location = new System.Drawing.Point(252, 12);
            this.ButtonMessage.Name = "ButtonMessage";
            this.ButtonMessage.Size = new System.Drawing.Size(280, 48);
            this.ButtonMessage.TabIndex = 2;
            this.ButtonMessage.Text = PrineZo.Strings.TeamMessage_Button_Text;
            this.ButtonMessage.Click += new System.EventHandler(this.ButtonMessage_Click);
            //
            // ButtonAvailability
            //
            this.ButtonAvailability.CenterText = true;
            this.ButtonAvailability.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonAvailability.Location = new System.Drawing.Point(548, 12);
            this.ButtonAvailability.Name = "ButtonAvailability";
            this.ButtonAvailability.Size = new System.Drawing.Size(240, 48);
            this.ButtonAvailability.TabIndex = 3;
            this.ButtonAvailability.Text = PrineZo.Strings.TeamAvail_Button_Text;
            this.ButtonAvailability.Click += new System.EventHandler(this.ButtonAvailability_Click);
            //
            // ButtonGroups
            //
            this.ButtonGroups.CenterText = true;
            this.ButtonGroups.Enabled = false;
            this.ButtonGroups.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonGroups.IsLight = true;
            this.ButtonGroups.Location = new System.Drawing.Point(800, 12);
            this.ButtonGroups.Name = "ButtonGroups";
            this.ButtonGroups.Size = new System.Drawing.Size(120, 48);
            this.ButtonGroups.TabIndex = 4;
            this.ButtonGroups.Text = PrineZo.Strings.Teams_Groups_Button_Text;
            this.ButtonGroups.Click += new System.EventHandler(this.ButtonGroups_Click);
            //
            // ButtonClose
            //
            this.ButtonClose.CenterText = true;
            this.ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonClose.IsLight = true;
            this.ButtonClose.Location = new System.Drawing.Point(1072, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new System.Drawing.Size(160, 48);
            this.ButtonClose.Text = PrineZo.Strings.Teams_ButtonClose_Text;
            this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            //
            // RockBottomBar
            //
            this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonHelp);
            this.RockBottomBar.Controls.Add(this.ButtonTeamSetup);
            this.RockBottomBar.Controls.Add(this.ButtonMessage);
            this.RockBottomBar.Controls.Add(this.ButtonAvailability);
            this.RockBottomBar.Controls.Add(this.ButtonGroups);
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 548);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(1248, 72);
            this.RockBottomBar.TabIndex = 2;
            //
            // FormTeamsSchedules
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = PrineZo.UI.RockTheme.Page;
            this.CancelButton = this.ButtonClose;
            this.ClientSize = new System.Drawing.Size(1248, 620);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormTeamsSchedules";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = PrineZo.Strings.Teams_Form_Text;
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.TabsTeams.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private IContainer components;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockTabControl TabsTeams;
        /// <summary>
        /// The designer tab pages TabNursery to TabMilitary are removed by ShowLoading in the
        /// constructor, and the tabs actually shown come from ApplyTeams.
        /// </summary>
        private TabPage TabNursery;
        private TabPage TabSecurity;
        private TabPage TabDeacons;
        private TabPage TabTrustees;
        private TabPage TabStaff;
        private TabPage TabMilitary;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonTeamSetup;
        private RockPillButton ButtonMessage;
        private RockPillButton ButtonAvailability;
        private RockPillButton ButtonGroups;
        private RockPillButton ButtonClose;
        private RockPillButton ButtonBackgroundChecks;
        private RockHeaderBar RockHeaderBar;

    }
}
