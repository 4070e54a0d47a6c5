/*
 * Edits teams in a dialog: the team list on the left, and on the right the selected team's fields,
 * posts, volunteer settings, weekly schedule and members. Data is loaded from TeamsDatabase on a
 * worker thread and goes into TeamDirectoryCache; ShowTeam then copies one cached bundle into the
 * editors and records them with Capture as the baseline. IsDirty compares a fresh Capture with
 * that baseline. Every path that leaves the shown team (selection, add, refresh, close, roster
 * dialogs) first goes through LeaveCurrent, which saves, discards or stays. SaveShown writes the
 * editors back to the record and the database, then reloads; any code that changes ListTeams must
 * raise _loading so the selection handler ignores it.
 */
using System.ComponentModel;
using System.Globalization;
using System.Text;
using PrineZo.UI;

namespace PrineZo.Forms;

public partial class FormTeamSetup : Form
{
    /// <summary>
    /// People offered in the person, member and leader pickers; filled only by a load that lands
    /// while this list is still empty.
    /// </summary>
    private readonly List<TeamsDatabase.PersonChoice> _people = new();
    /// <summary>
    /// Hands out a generation number for each load, so ApplyLoad can drop any result that is no
    /// longer the latest.
    /// </summary>
    private readonly TeamLoadGate _loads = new();
    /// <summary>
    /// Records from the last applied load; SaveShown edits these objects in place before writing
    /// them.
    /// </summary>
    private List<TeamsDatabase.TeamRecord> _teams = new();
    /// <summary>
    /// Editor state captured when the shown team was drawn or last saved; while null, nothing
    /// counts as unsaved.
    /// </summary>
    private TeamSetupDraft? _baseline;
    /// <summary>
    /// Id of the team the editors hold, or 0 when none.
    /// </summary>
    private int _shownId;
    /// <summary>
    /// Raised while code changes ListTeams or the editors, so ListTeams_SelectedIndexChanged
    /// ignores those changes.
    /// </summary>
    private bool _loading;
    /// <summary>
    /// Set by the first applied load; until then selection changes are ignored and LeaveCurrent
    /// lets everything through.
    /// </summary>
    private bool _ready;
    /// <summary>
    /// Set once closing has passed LeaveCurrent, so OnFormClosing does not ask a second time.
    /// </summary>
    private bool _allowClose;

    // Volunteer signups. Built in code and parented to PanelBody, so it
    // scrolls with the rest of the form.
    private readonly Panel _volunteerPanel = new();
    /// <summary>
    /// Read by Capture and SaveShown and written by ShowTeam, the same way as the designer
    /// controls.
    /// </summary>
    private readonly RockToggle _toggleOpenSignup = new();
    private readonly NumericUpDown _numericReminder = new();
    private readonly RockToggle _toggleSkipSwap = new();
    private readonly RockToggle _toggleUnfilled = new();
    private readonly ComboBox _comboLeader = new();

    public FormTeamSetup()
    {
        InitializeComponent();
        // InstallTabName moves every body control at x 392 or further right and at y 80 or lower
        // down by 100. It must therefore run before BuildVolunteerPanel and before PanelSchedule
        // is placed, or those would be moved too.
        InstallTabName();
        // The designer's y of 736 would become 836 after the shift. The volunteer panel takes 836
        // to 1140, so the schedule starts at 1156, below it.
        PanelSchedule.Location = new Point(392, 1156);
        BuildVolunteerPanel();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        // Tall enough for the schedule panel, whose 500 pixels end at 1656, plus a margin.
        PanelBody.AutoScrollMinSize = new Size(1080, 1780);
        // Item order is the visibility code: 0 hidden, 1 members, 2 public. ShowTeam and SaveShown
        // use the same mapping.
        ComboVisibility.Items.Add(Strings.TeamSetup_VisibilityHidden_Text);
        ComboVisibility.Items.Add(Strings.TeamSetup_VisibilityMembers_Text);
        ComboVisibility.Items.Add(Strings.TeamSetup_VisibilityPublic_Text);
        ComboVisibility.SelectedIndex = 0;
        ListSchedule.Columns.Add(Strings.TeamSetup_Date_Text, 150);
        ListSchedule.Columns.Add(Strings.TeamSetup_Person_Text, 280);
        ListSchedule.Columns.Add(Strings.TeamSetup_Post_Text, 200);
        ListMembers.Columns.Add(Strings.TeamSetup_Person_Text, 360);
        ListMembers.Columns.Add(Strings.TeamSetup_Post_Text, 260);
        LabelStatus.Text = Strings.TeamSetup_Loading_Text;
        TeamsEditAccess.ApplyViewOnly(this);
        TeamsEditAccess.ShowHeaderNote(RockHeaderBar, !TeamsEditAccess.CanEdit());
        // The first load starts once the window is on screen; 0 means show the first team.
        Shown += (_, _) => BeginLoad(0);
    }

    // The load runs off the UI thread and a generation gate discards stale
    // results.
    private void BeginLoad(int selectId)
    {
        // Reserve before the slow query so a second refresh cannot show old data.
        var generation = _loads.Start();
        // After the first applied load, reloads keep the current status text instead of showing
        // the loading message again.
        if (!_ready)
        {
            LabelStatus.Text = Strings.TeamSetup_Loading_Text;
        }
        Task.Run(() =>
        {
            // Both queries run on the pool thread; a null snapshot is reported by ApplyLoad as a
            // database error.
            var snapshot = TeamsDatabase.Instance.LoadSetupSnapshot();
            var people = TeamsDatabase.Instance.People();
            if (IsDisposed)
            {
                return;
            }
            try
            {
                // BeginInvoke queues ApplyLoad on the UI thread, because controls may only be
                // touched there.
                BeginInvoke(() => ApplyLoad(generation, snapshot, people, selectId));
            }
            catch (InvalidOperationException)
            {
                // The form closed while its load was still running.
            }
        });
    }

    /// <summary>
    /// Runs on the UI thread. A selectId above 0 names the team to show; 0 keeps the shown team, or
    /// the first team if none is shown.
    /// </summary>
    private void ApplyLoad(int generation, TeamSetupSnapshot? snapshot,
        List<TeamsDatabase.PersonChoice> people, int selectId)
    {
        // A newer BeginLoad has started, so this result is stale. For example, if refresh is
        // pressed twice, the first generation's result is dropped.
        if (IsDisposed || !_loads.IsCurrent(generation))
        {
            return;
        }
        if (snapshot is null)
        {
            LabelStatus.Text = Strings.TeamSetup_Database_Text;
            return;
        }
        // The shared cache always takes the latest load.
        TeamDirectoryCache.Replace(snapshot);
        // The person pickers are filled only while _people is empty, so later loads leave the
        // person lists as they are.
        if (_people.Count == 0)
        {
            _people.AddRange(people);
            FillPeople(ComboPerson);
            FillPeople(ComboMember);
            FillLeader();
        }
        // An unsaved edit survives a re-load; otherwise the shown record is
        // redrawn and its baseline replaced.
        var wasDirty = IsDirty();
        // After Add, selectId is the new id; after a save it is 0, so the choice falls back to
        // _shownId.
        var resumeId = selectId > 0 ? selectId : _shownId;
        // Only the records are kept here; ShowTeam reads positions, weeks and members from the
        // cache.
        _teams = snapshot.Teams.Select(bundle => bundle.Team).ToList();
        // FillList restores the old selection by position; SelectId below corrects it by id.
        FillList();
        _ready = true;
        // With no teams there is nothing to show: the editors keep their contents, but a null
        // baseline means nothing counts as dirty.
        if (ListTeams.Items.Count == 0)
        {
            _shownId = 0;
            _baseline = null;
            LabelStatus.Text = string.Empty;
            return;
        }
        if (resumeId <= 0)
        {
            resumeId = _teams[0].TeamId;
        }
        _loading = true;
        // Guarded so the selection handler does not run LeaveCurrent or ShowTeam a second time.
        SelectId(resumeId);
        _loading = false;
        if (wasDirty && _shownId > 0)
        {
            // The editors and the baseline stay as the operator left them.
            _shownId = resumeId;
            return;
        }
        _shownId = resumeId;
        // ShowTeam also replaces _baseline, so the redrawn record starts clean.
        ShowTeam(resumeId);
    }

    /// <summary>
    /// Rebuilds ListTeams from _teams and restores the previous selected index, which can point at
    /// another team if the order changed.
    /// </summary>
    private void FillList()
    {
        var index = ListTeams.SelectedIndex;
        _loading = true;
        ListTeams.Items.Clear();
        foreach (var team in _teams)
        {
            ListTeams.Items.Add(new TeamListItem(team));
        }
        if (index >= 0 && index < ListTeams.Items.Count)
        {
            ListTeams.SelectedIndex = index;
        }
        _loading = false;
    }

    private void ShowTeam(int teamId)
    {
        // The cached bundle is preferred; without one, the plain record from _teams is shown with
        // no posts, schedule or members.
        var bundle = TeamDirectoryCache.Current?.Find(teamId);
        var team = bundle?.Team ?? _teams.Find(item => item.TeamId == teamId);
        if (team is null)
        {
            return;
        }
        _loading = true;
        TextName.Text = team.Name;
        _textTabName.Text = team.TabName;
        // The multiline text box needs CRLF line breaks.
        TextDescription.Text = team.Description.Replace("\n", "\r\n", StringComparison.Ordinal);
        ToggleActive.Checked = team.Active;
        // NumericUpDown throws when Value is outside its Minimum to Maximum range, so the stored
        // order is clamped to the designer's 0 to 9999.
        NumericSort.Value = Math.Clamp(team.SortOrder, 0, 9999);
        ToggleInclude.Checked = team.IncludeOnSlide;
        // Any value other than public or members, including an empty one, shows as hidden.
        ComboVisibility.SelectedIndex = team.WebsiteVisibility switch
        {
            "public" => 2,
            "members" => 1,
            _ => 0
        };
        LabelSlug.Text = $"{Strings.TeamSetup_Slug_Text} {team.Slug}";
        _toggleOpenSignup.Checked = team.OpenForSignup;
        // The reminder box accepts only 1 to 30, and the same clamp is applied on save.
        _numericReminder.Value = VolunteerRules.ClampDays(team.ReminderDays);
        _toggleSkipSwap.Checked = team.SkipSwapApproval;
        _toggleUnfilled.Checked = team.AlertLeader;
        // A leader id that is not in the picker falls back to the none entry.
        SelectLeader(team.LeaderPersonId);
        ListPosts.Items.Clear();
        var positions = bundle?.Positions ?? Array.Empty<string>();
        foreach (var post in positions)
        {
            ListPosts.Items.Add(post);
        }
        // The post pickers are rebuilt from the new posts and keep the previous choice if its text
        // still exists.
        FillPostChoices();
        // A nonempty BuiltInKey marks a built-in team: it cannot be removed, and this form shows
        // no schedule or members for it.
        var builtIn = team.BuiltInKey.Length > 0;
        ButtonRemove.Enabled = !builtIn;
        LabelBuiltIn.Visible = builtIn;
        PanelSchedule.Visible = !builtIn;
        ListSchedule.Items.Clear();
        ListMembers.Items.Clear();
        if (!builtIn && bundle is not null)
        {
            foreach (var week in bundle.Weeks)
            {
                AddWeek(week.ServiceDate, week.PersonId, week.Name, week.Post);
            }
            foreach (var member in bundle.Members)
            {
                AddMember(member.PersonId, member.Name, member.Post);
            }
        }
        LabelStatus.Text = string.Empty;
        _loading = false;
        _shownId = teamId;
        // The baseline is taken after every editor is set and _loading is cleared, so IsDirty is
        // false right after a team is drawn.
        _baseline = Capture();
    }

    private void ListTeams_SelectedIndexChanged(object? sender, EventArgs e)
    {
        if (_loading || !_ready)
        {
            return;
        }
        var id = SelectedId();
        // Reselecting the shown team, or a click that selects nothing, changes nothing.
        if (id == _shownId || id <= 0)
        {
            return;
        }
        if (!LeaveCurrent())
        {
            // The selection is put back on the shown team so the list and the editors agree.
            _loading = true;
            SelectId(_shownId);
            _loading = false;
            return;
        }
        _shownId = id;
        ShowTeam(id);
    }

    private void ButtonAdd_Click(object? sender, EventArgs e)
    {
        // Guarded like save and remove.
        if (TeamsEditAccess.Block(this))
        {
            return;
        }
        // LeaveCurrent may save first; if the operator cancels, no team is created.
        if (!_ready || !LeaveCurrent())
        {
            return;
        }
        // AddCustom gives the new id, or 0 or less on failure.
        var id = TeamsDatabase.Instance.AddCustom(Strings.TeamSetup_NewName_Text);
        if (id <= 0)
        {
            LabelStatus.Text = Strings.TeamSetup_Database_Text;
            return;
        }
        // Seed the cache with the new record so it is known before the reload
        // lands.
        var created = new TeamsDatabase.TeamRecord
        {
            TeamId = id,
            Name = Strings.TeamSetup_NewName_Text,
            Active = true,
            WebsiteVisibility = "hidden"
        };
        TeamDirectoryCache.Upsert(new TeamBundle
        {
            Team = created,
            Positions = Array.Empty<string>(),
            Weeks = Array.Empty<TeamsDatabase.WeekServer>(),
            Members = Array.Empty<TeamsDatabase.TeamMember>()
        });
        // With no baseline, IsDirty is false, so ApplyLoad draws the new team instead of keeping
        // the old editors.
        _baseline = null;
        _shownId = id;
        BeginLoad(id);
    }

    private void ButtonRemove_Click(object? sender, EventArgs e)
    {
        if (TeamsEditAccess.Block(this))
        {
            return;
        }
        // Built-in teams cannot be removed; ShowTeam also disables the button for them.
        var team = Current();
        if (team is null || team.BuiltInKey.Length > 0)
        {
            return;
        }
        if (OwnedDialog.ShowMessage(this, DeleteConfirmText.Format(Strings.TeamSetup_RemoveConfirm_Text, team.Name), Strings.TeamSetup_Form_Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
        {
            return;
        }
        // Cleared before the delete so the team being removed is never seen as dirty; on failure
        // only _shownId is put back.
        var removedId = team.TeamId;
        _shownId = 0;
        _baseline = null;
        if (!TeamsDatabase.Instance.RemoveCustom(removedId))
        {
            LabelStatus.Text = Strings.TeamSetup_Database_Text;
            _shownId = removedId;
            return;
        }
        TeamDirectoryCache.Remove(removedId);
        // With _shownId at 0, the reload shows the first team.
        BeginLoad(0);
    }

    private void ButtonSave_Click(object? sender, EventArgs e)
    {
        // Save is an explicit action, so failed validation reports rather than
        // making the button appear dead.
        if (SaveShown(true))
        {
            LabelStatus.Text = Strings.TeamSetup_Saved_Text;
        }
    }

    private void ButtonRefresh_Click(object? sender, EventArgs e)
    {
        if (!_ready)
        {
            // Nothing is shown yet, so the load simply starts again.
            BeginLoad(0);
            return;
        }
        // Discard returns true but leaves the edit in the editors; setting the baseline below is
        // what lets the reload replace it.
        if (!LeaveCurrent())
        {
            return;
        }
        // Take the current fields as the baseline so the reload redraws the
        // shown record.
        _baseline = Capture();
        BeginLoad(_shownId);
    }

    private void ButtonClose_Click(object? sender, EventArgs e)
    {
        if (!LeaveCurrent())
        {
            // ButtonClose is the CancelButton, so Esc lands here too; DialogResult is reset to
            // None so a modal showing of the form stays open.
            DialogResult = DialogResult.None;
            return;
        }
        // Marks the leave check as done, so OnFormClosing lets this close through.
        _allowClose = true;
        Close();
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // Esc and the title-bar close now reach the same save-or-return choice.
        if (!_allowClose && !LeaveCurrent())
        {
            e.Cancel = true;
            DialogResult = DialogResult.None;
        }
        else
        {
            // Once closing is allowed, later closing events pass without another prompt.
            _allowClose = true;
        }
        base.OnFormClosing(e);
    }

    private void ButtonMessage_Click(object? sender, EventArgs e)
    {
        OpenRoster(id => new FormTeamMessage(id));
    }

    private void ButtonAvailability_Click(object? sender, EventArgs e)
    {
        OpenRoster(id => new FormTeamAvailability(id));
    }

    /// <summary>
    /// Opens a roster dialog for the shown team, then reloads that team.
    /// </summary>
    private void OpenRoster(Func<int, Form> create)
    {
        // The roster dialogs work on saved data, so an unsaved edit is saved
        // first rather than silently dropped.
        if (IsDirty() && !SaveShown(true))
        {
            return;
        }
        if (_shownId <= 0)
        {
            return;
        }
        var gone = _shownId;
        using (var dialog = create(gone))
        {
            OwnedDialog.ShowDialogInFront(this, dialog);
            // Reloads after the dialog so its changes show here. SaveShown may already have
            // started a reload; the gate keeps only the later one.
            BeginLoad(gone);
        }
    }

    private void ButtonHelp_Click(object? sender, EventArgs e)
    {
        HelpForms.FormGeneralHelp.Show(this, Strings.TeamSetup_HelpTopic,
            Strings.TeamSetup_HelpBody, "Teams & Schedules");
    }

    private void ButtonPostAdd_Click(object? sender, EventArgs e)
    {
        var post = TextPost.Text.Trim();
        // Ignores empty text, text over 80 characters, and text that
        // RecurringSlideRegistry.IsContactDetail flags.
        if (post.Length is 0 or > 80 || RecurringSlideRegistry.IsContactDetail(post))
        {
            return;
        }
        // Posts are unique ignoring case, so Lead and lead count as the same post.
        foreach (var item in ListPosts.Items)
        {
            if (string.Equals(item.ToString(), post, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
        }
        ListPosts.Items.Add(post);
        TextPost.Clear();
        FillPostChoices();
    }

    private void ButtonPostRemove_Click(object? sender, EventArgs e)
    {
        var index = ListPosts.SelectedIndex;
        if (index < 0)
        {
            return;
        }
        // Schedule and member rows keep the post text they already hold.
        ListPosts.Items.RemoveAt(index);
        FillPostChoices();
    }

    private void ButtonAddAssignment_Click(object? sender, EventArgs e)
    {
        if (ComboPerson.SelectedItem is not TeamsDatabase.PersonChoice person)
        {
            LabelStatus.Text = Strings.TeamSetup_PersonRequired_Text;
            return;
        }
        // Only the date part is kept, so the duplicate check compares whole days.
        var date = DateService.Value.Date;
        // A person is scheduled at most once per date.
        foreach (ListViewItem item in ListSchedule.Items)
        {
            if (item.Tag is WeekTag week && week.PersonId == person.PersonId && week.Date == date)
            {
                return;
            }
        }
        // The None choice gives an empty post.
        AddWeek(date, person.PersonId, person.Name, SelectedPost(ComboAssignPost));
    }

    private void ButtonRemoveAssignment_Click(object? sender, EventArgs e)
    {
        if (ListSchedule.SelectedItems.Count == 0)
        {
            return;
        }
        ListSchedule.Items.Remove(ListSchedule.SelectedItems[0]);
    }

    private void ButtonAddMember_Click(object? sender, EventArgs e)
    {
        if (ComboMember.SelectedItem is not TeamsDatabase.PersonChoice pick)
        {
            LabelStatus.Text = Strings.TeamSetup_PersonRequired_Text;
            return;
        }
        var post = SelectedPost(ComboMemberPost);
        // One row per person: adding a listed person again only changes that row's post.
        foreach (ListViewItem item in ListMembers.Items)
        {
            if (item.Tag is MemberTag tag && tag.PersonId == pick.PersonId)
            {
                tag.Post = post;
                item.SubItems[1].Text = post;
                return;
            }
        }
        AddMember(pick.PersonId, pick.Name, post);
    }

    private void ButtonRemoveMember_Click(object? sender, EventArgs e)
    {
        if (ListMembers.SelectedItems.Count == 0)
        {
            return;
        }
        ListMembers.Items.Remove(ListMembers.SelectedItems[0]);
    }

    // Returning false keeps all unsaved state intact.
    private bool LeaveCurrent()
    {
        // If nothing is loaded, no team is shown, or there is no unsaved change, there is nothing
        // to ask.
        if (!_ready || _shownId <= 0 || !IsDirty())
        {
            return true;
        }
        // Three explicit text buttons: save, discard or cancel.
        var answer = FormPromptResponse.Show(
            Strings.TeamSetup_Form_Text,
            Strings.TeamSetup_Unsaved_Text,
            Strings.TeamSetup_Save_Text,
            false,
            string.Empty,
            Strings.TeamSetup_Discard_Text,
            true,
            Strings.Common_Cancel,
            false,
            this,
            true,
            false);
        // The prompt returns the clicked button's text. Anything other than Save or Discard,
        // including closing the prompt, counts as Cancel.
        var choice = answer == Strings.TeamSetup_Save_Text
            ? TeamSetupLeaveChoice.Save
            : answer == Strings.TeamSetup_Discard_Text
                ? TeamSetupLeaveChoice.Discard
                : TeamSetupLeaveChoice.Cancel;
        // CanSave runs only when Save was chosen, because it writes its reason into LabelStatus.
        var canSave = choice != TeamSetupLeaveChoice.Save || CanSave();
        if (TeamSetupLeave.ShouldSave(true, choice, canSave))
        {
            // A failed save keeps the edit on screen instead of losing it.
            return SaveShown(true);
        }
        // Discard returns true without touching the editors; callers then redraw or reload them.
        return !TeamSetupLeave.ShouldStay(true, choice, canSave);
    }

    /// <summary>
    /// Compares whole drafts, so any difference counts, including whitespace or a different row
    /// order.
    /// </summary>
    private bool IsDirty() => _baseline is not null && !_baseline.SameAs(Capture());

    private bool CanSave()
    {
        if (TextName.Text.Trim().Length == 0)
        {
            LabelStatus.Text = Strings.TeamSetup_NameRequired_Text;
            return false;
        }
        // The description is checked after NormalizeDescription, which is also the form that gets
        // saved.
        if (TeamCatalog.NormalizeDescription(TextDescription.Text).Length == 0)
        {
            LabelStatus.Text = Strings.TeamSetup_DescriptionRequired_Text;
            return false;
        }
        return true;
    }

    // Returning false leaves every operator edit intact.
    private bool SaveShown(bool requireNameMessage)
    {
        var team = _teams.Find(item => item.TeamId == _shownId);
        if (team is null)
        {
            // With no shown record there is nothing to save, so callers may go on.
            return true;
        }
        // Edit access is checked on this path too.
        if (TeamsEditAccess.Block(this))
        {
            return false;
        }
        if (!CanSave())
        {
            return false;
        }
        // The record object held in _teams is updated here, before the database call.
        team.Name = TextName.Text.Trim();
        team.TabName = TeamCatalog.NormalizeTabName(_textTabName.Text);
        team.Description = TeamCatalog.NormalizeDescription(TextDescription.Text);
        team.Active = ToggleActive.Checked;
        team.SortOrder = (int)NumericSort.Value;
        team.IncludeOnSlide = ToggleInclude.Checked;
        // Reverses the mapping used in ShowTeam.
        team.WebsiteVisibility = ComboVisibility.SelectedIndex switch
        {
            1 => "members",
            2 => "public",
            _ => "hidden"
        };
        team.OpenForSignup = _toggleOpenSignup.Checked;
        team.ReminderDays = VolunteerRules.ClampDays((int)_numericReminder.Value);
        team.SkipSwapApproval = _toggleSkipSwap.Checked;
        team.AlertLeader = _toggleUnfilled.Checked;
        team.LeaderPersonId = SelectedLeaderId();
        var positions = new List<string>();
        foreach (var item in ListPosts.Items)
        {
            positions.Add(item.ToString() ?? string.Empty);
        }
        var weeks = new List<TeamsDatabase.WeekServer>();
        foreach (ListViewItem item in ListSchedule.Items)
        {
            if (item.Tag is WeekTag week)
            {
                weeks.Add(new TeamsDatabase.WeekServer
                {
                    ServiceDate = week.Date,
                    PersonId = week.PersonId,
                    Post = week.Post,
                    Name = item.SubItems.Count > 1 ? item.SubItems[1].Text : string.Empty
                });
            }
        }
        var members = new List<TeamsDatabase.TeamMember>();
        foreach (ListViewItem item in ListMembers.Items)
        {
            if (item.Tag is MemberTag pick)
            {
                // The member name comes from the row's first column.
                members.Add(new TeamsDatabase.TeamMember { PersonId = pick.PersonId, Post = pick.Post, Name = item.Text });
            }
        }
        if (!TeamsDatabase.Instance.Save(team, positions, weeks, members))
        {
            LabelStatus.Text = Strings.TeamSetup_Database_Text;
            return false;
        }
        // Built-in teams also keep their slide choice in step.
        if (team.BuiltInKey.Length > 0)
        {
            TeamSlideChoices.Save(team.BuiltInKey, team.IncludeOnSlide);
        }
        TeamDirectoryCache.Upsert(new TeamBundle
        {
            Team = team,
            Positions = positions,
            Weeks = weeks,
            Members = members
        });
        ReplaceListName(team);
        // The new baseline is the saved state, so IsDirty is false even before the reload lands.
        _baseline = Capture();
        // Reload so the saved rows are shown back. No id is passed, so the reload keeps whichever
        // team is shown when it lands.
        BeginLoad(0);
        return true;
    }

    /// <summary>
    /// Replaces the ListBox entry so it redraws with the new name; the selection is restored under
    /// _loading.
    /// </summary>
    private void ReplaceListName(TeamsDatabase.TeamRecord team)
    {
        var selected = ListTeams.SelectedIndex;
        _loading = true;
        for (var index = 0; index < ListTeams.Items.Count; index++)
        {
            if (ListTeams.Items[index] is TeamListItem item && item.Team.TeamId == team.TeamId)
            {
                ListTeams.Items[index] = new TeamListItem(team);
                break;
            }
        }
        if (selected >= 0 && selected < ListTeams.Items.Count)
        {
            ListTeams.SelectedIndex = selected;
        }
        _loading = false;
    }

    /// <summary>
    /// Records editor values as typed, not normalized. Posts, schedule and members become strings
    /// so TeamSetupDraft can compare them.
    /// </summary>
    private TeamSetupDraft Capture()
    {
        var posts = new List<string>();
        foreach (var item in ListPosts.Items)
        {
            posts.Add(item.ToString() ?? string.Empty);
        }
        return new TeamSetupDraft(
            TextName.Text,
            TextDescription.Text,
            ToggleActive.Checked,
            (int)NumericSort.Value,
            ToggleInclude.Checked,
            ComboVisibility.SelectedIndex,
            Join(posts),
            JoinWeeks(),
            JoinMembers(),
            _toggleOpenSignup.Checked,
            (int)_numericReminder.Value,
            _toggleSkipSwap.Checked,
            SelectedLeaderId(),
            _toggleUnfilled.Checked,
            _textTabName.Text);
    }

    /// <summary>
    /// Each row is the date as yyyy-MM-dd, the person id and the post, separated by | and ended by
    /// a newline; person 7 in post Lead ends with "|7|Lead\n". Displayed names are left out.
    /// </summary>
    private string JoinWeeks()
    {
        var joined = new StringBuilder();
        foreach (ListViewItem item in ListSchedule.Items)
        {
            if (item.Tag is WeekTag week)
            {
                joined.Append(week.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                joined.Append('|');
                joined.Append(week.PersonId.ToString(CultureInfo.InvariantCulture));
                joined.Append('|');
                joined.Append(week.Post);
                joined.Append('\n');
            }
        }
        return joined.ToString();
    }

    /// <summary>
    /// Same row scheme without a date; person 12 with no post gives "12|\n".
    /// </summary>
    private string JoinMembers()
    {
        var joined = new StringBuilder();
        foreach (ListViewItem item in ListMembers.Items)
        {
            if (item.Tag is MemberTag member)
            {
                joined.Append(member.PersonId.ToString(CultureInfo.InvariantCulture));
                joined.Append('|');
                joined.Append(member.Post);
                joined.Append('\n');
            }
        }
        return joined.ToString();
    }

    private static string Join(IEnumerable<string> lines) => string.Join('\n', lines);

    private void AddWeek(DateTime date, int personId, string name, string post)
    {
        // The display uses the current culture; the tag keeps the date without its time, which the
        // duplicate check and JoinWeeks use.
        var item = new ListViewItem(date.ToString("d", CultureInfo.CurrentCulture));
        item.SubItems.Add(name);
        item.SubItems.Add(post);
        item.Tag = new WeekTag { Date = date.Date, PersonId = personId, Post = post };
        ListSchedule.Items.Add(item);
    }

    private void AddMember(int personId, string name, string post)
    {
        var item = new ListViewItem(name);
        item.SubItems.Add(post);
        item.Tag = new MemberTag { PersonId = personId, Post = post };
        ListMembers.Items.Add(item);
    }

    // Tab name editor, inserted above the description.
    private readonly TextBox _textTabName = new();

    /// <summary>
    /// TextDescription moves from y 108 to 208 and LabelBuiltIn from 672 to 772. LabelName and
    /// TextName, above y 80, and the controls at x 16 stay put. The freed band from 80 to 180 takes
    /// the tab name label, box and hint.
    /// </summary>
    private void InstallTabName()
    {
        foreach (Control control in PanelBody.Controls)
        {
            if (control.Left >= 392 && control.Top >= 80)
            {
                control.Top += 100;
            }
        }
        var labelTabName = new Label
        {
            Name = "LabelTabName",
            Text = Strings.Get("TeamSetup_TabName_Text"),
            Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0),
            Location = new Point(392, 80),
            Size = new Size(680, 28)
        };
        _textTabName.Name = "TextTabName";
        _textTabName.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
        _textTabName.Location = new Point(392, 108);
        _textTabName.MaxLength = 40;
        _textTabName.Size = new Size(680, 32);
        _textTabName.TabIndex = 5;
        var labelTabNameHint = new Label
        {
            Name = "LabelTabNameHint",
            Text = Strings.Get("TeamSetup_TabNameHint_Text"),
            Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0),
            ForeColor = RockTheme.LabelDisabled,
            Location = new Point(392, 144),
            Size = new Size(680, 36)
        };
        PanelBody.Controls.Add(labelTabName);
        PanelBody.Controls.Add(_textTabName);
        PanelBody.Controls.Add(labelTabNameHint);
        LorleVelToolTips.Set(_textTabName, "TeamSetup_TextTabName_ToolTip");
    }

    /// <summary>The Volunteer Signups group, built here rather than through the
    /// designer for the reasons noted on <see cref="_volunteerPanel"/>.</summary>
    private void BuildVolunteerPanel()
    {
        _volunteerPanel.Name = "PanelVolunteer";
        // Starts at 836, just below LabelBuiltIn, which ends at 828 after the shift.
        _volunteerPanel.Location = new Point(392, 836);
        _volunteerPanel.Size = new Size(680, 304);

        var heading = new Label
        {
            Name = "LabelVolunteer",
            Text = Strings.TeamSetup_Volunteer_Text,
            Font = new Font("Segoe UI Semibold", 14F),
            Location = new Point(0, 0),
            Size = new Size(680, 28)
        };

        _toggleOpenSignup.Name = "ToggleOpenSignup";
        _toggleOpenSignup.Text = Strings.TeamSetup_ToggleOpenSignup_Text;
        _toggleOpenSignup.Font = new Font("Segoe UI Semibold", 14F);
        _toggleOpenSignup.Location = new Point(0, 36);
        _toggleOpenSignup.Size = new Size(680, 48);

        var reminderLabel = new Label
        {
            Name = "LabelReminder",
            Text = Strings.TeamSetup_LabelReminder_Text,
            Font = new Font("Segoe UI Semibold", 14F),
            Location = new Point(0, 96),
            Size = new Size(460, 32)
        };
        _numericReminder.Name = "NumericReminder";
        _numericReminder.Font = new Font("Segoe UI", 14F);
        _numericReminder.Location = new Point(470, 92);
        _numericReminder.Size = new Size(120, 32);
        // Minimum and Maximum are set before Value, and the default of 2 lies within 1 to 30.
        _numericReminder.Minimum = 1;
        _numericReminder.Maximum = 30;
        _numericReminder.Value = 2;

        _toggleSkipSwap.Name = "ToggleSkipSwap";
        _toggleSkipSwap.Text = Strings.TeamSetup_ToggleSkipSwap_Text;
        _toggleSkipSwap.Font = new Font("Segoe UI Semibold", 14F);
        _toggleSkipSwap.Location = new Point(0, 140);
        _toggleSkipSwap.Size = new Size(680, 48);

        _toggleUnfilled.Name = "ToggleUnfilled";
        _toggleUnfilled.Text = Strings.TeamSetup_ToggleUnfilled_Text;
        _toggleUnfilled.Font = new Font("Segoe UI Semibold", 14F);
        _toggleUnfilled.Location = new Point(0, 196);
        _toggleUnfilled.Size = new Size(680, 48);

        var leaderLabel = new Label
        {
            Name = "LabelLeader",
            Text = Strings.TeamSetup_LabelLeader_Text,
            Font = new Font("Segoe UI Semibold", 14F),
            Location = new Point(0, 256),
            Size = new Size(200, 28)
        };
        _comboLeader.Name = "ComboLeader";
        _comboLeader.DropDownStyle = ComboBoxStyle.DropDownList;
        _comboLeader.Font = new Font("Segoe UI", 14F);
        _comboLeader.Location = new Point(210, 252);
        _comboLeader.Size = new Size(470, 33);

        _volunteerPanel.Controls.Add(heading);
        _volunteerPanel.Controls.Add(_toggleOpenSignup);
        _volunteerPanel.Controls.Add(reminderLabel);
        _volunteerPanel.Controls.Add(_numericReminder);
        _volunteerPanel.Controls.Add(_toggleSkipSwap);
        _volunteerPanel.Controls.Add(_toggleUnfilled);
        _volunteerPanel.Controls.Add(leaderLabel);
        _volunteerPanel.Controls.Add(_comboLeader);
        PanelBody.Controls.Add(_volunteerPanel);

        LorleVelToolTips.Set(_toggleOpenSignup, "TeamSetup_ToggleOpenSignup_ToolTip");
        LorleVelToolTips.Set(_numericReminder, "TeamSetup_NumericReminder_ToolTip");
        LorleVelToolTips.Set(_toggleSkipSwap, "TeamSetup_ToggleSkipSwap_ToolTip");
        LorleVelToolTips.Set(_toggleUnfilled, "TeamSetup_ToggleUnfilled_ToolTip");
        LorleVelToolTips.Set(_comboLeader, "TeamSetup_ComboLeader_ToolTip");
    }

    /// <summary>
    /// The entry with PersonId 0 stands for no leader, and SelectedLeaderId returns 0 for it as
    /// well.
    /// </summary>
    private void FillLeader()
    {
        var previous = SelectedLeaderId();
        _comboLeader.Items.Clear();
        _comboLeader.Items.Add(new TeamsDatabase.PersonChoice
        {
            PersonId = 0,
            Name = Strings.TeamSetup_LeaderNone_Text
        });
        foreach (var person in _people)
        {
            _comboLeader.Items.Add(person);
        }
        // Restores the previous pick; if that person is gone, the none entry is chosen.
        SelectLeader(previous);
    }

    private void SelectLeader(int personId)
    {
        for (var index = 0; index < _comboLeader.Items.Count; index++)
        {
            if (_comboLeader.Items[index] is TeamsDatabase.PersonChoice pick
                && pick.PersonId == personId)
            {
                _comboLeader.SelectedIndex = index;
                return;
            }
        }
        if (_comboLeader.Items.Count > 0)
        {
            _comboLeader.SelectedIndex = 0;
        }
    }

    private int SelectedLeaderId() =>
        _comboLeader.SelectedItem is TeamsDatabase.PersonChoice pick ? pick.PersonId : 0;

    private void FillPeople(ComboBox combo)
    {
        // Replace rather than add, so the list never holds duplicates.
        ComboItems.Replace(combo, _people);
        if (combo.Items.Count > 0)
        {
            // Picks the first person so the add buttons have a default.
            combo.SelectedIndex = 0;
        }
    }

    private void FillPostChoices()
    {
        FillPosts(ComboAssignPost);
        FillPosts(ComboMemberPost);
    }

    /// <summary>
    /// Index 0 is the None entry, and the posts follow in ListPosts order. The previous choice is
    /// restored by exact text, otherwise None is selected.
    /// </summary>
    private void FillPosts(ComboBox combo)
    {
        var previous = combo.SelectedItem as string ?? string.Empty;
        combo.Items.Clear();
        combo.Items.Add(Strings.TeamSetup_None_Text);
        foreach (var item in ListPosts.Items)
        {
            combo.Items.Add(item.ToString() ?? string.Empty);
        }
        var index = 0;
        for (var i = 0; i < combo.Items.Count; i++)
        {
            if (string.Equals(combo.Items[i]?.ToString(), previous, StringComparison.Ordinal))
            {
                index = i;
                break;
            }
        }
        combo.SelectedIndex = index;
    }

    /// <summary>
    /// Index 0 (None) or no selection gives an empty post.
    /// </summary>
    private string SelectedPost(ComboBox combo) =>
        combo.SelectedIndex <= 0 ? string.Empty : combo.SelectedItem?.ToString() ?? string.Empty;

    /// <summary>
    /// Gives 0 when nothing, or an item that is not a team, is selected.
    /// </summary>
    private int SelectedId() => ListTeams.SelectedItem is TeamListItem item ? item.Team.TeamId : 0;

    /// <summary>
    /// Leaves the selection unchanged if the id is not listed; callers wrap it in _loading.
    /// </summary>
    private void SelectId(int teamId)
    {
        for (var index = 0; index < ListTeams.Items.Count; index++)
        {
            if (ListTeams.Items[index] is TeamListItem item && item.Team.TeamId == teamId)
            {
                ListTeams.SelectedIndex = index;
                return;
            }
        }
    }

    private TeamsDatabase.TeamRecord? Current() => _teams.Find(item => item.TeamId == _shownId);

    /// <summary>
    /// ListBox displays ToString, so each entry shows the team name.
    /// </summary>
    private sealed class TeamListItem
    {
        public TeamListItem(TeamsDatabase.TeamRecord team)
        {
            Team = team;
        }

        public TeamsDatabase.TeamRecord Team { get; }

        public override string ToString() => Team.Name;
    }

    /// <summary>
    /// Held in each schedule row's Tag; JoinWeeks and SaveShown read the values from here rather
    /// than from the displayed text.
    /// </summary>
    private sealed class WeekTag
    {
        public DateTime Date { get; init; }
        public int PersonId { get; init; }
        public string Post { get; set; } = string.Empty;
    }

    /// <summary>
    /// Held in each member row's Tag; ButtonAddMember_Click changes Post when an existing member is
    /// given a new post.
    /// </summary>
    private sealed class MemberTag
    {
        public int PersonId { get; init; }
        public string Post { get; set; } = string.Empty;
    }
}
