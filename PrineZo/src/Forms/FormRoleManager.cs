/*
 * Lists roles in a grid and lets the user create, edit and delete them. Each role has a name, a
 * description, an administrator flag, a set of keyed permission boxes and a four-level access
 * setting per screen. The constructor builds the designer controls and adds the extra permission
 * toggles in code. It then moves boxes into collapsible per-screen sections inside a new scrolling
 * panel that takes the place of the original box panel. Every permission box carries its module
 * key in Tag, and Save writes those boxes as a key-to-bool map and the per-screen levels from
 * _levels through RolesDatabase. Defaults for visitor follow-up, follow-up tasks and the second
 * sign-in box follow the role name and administrator flag until that family is marked touched, and
 * _applyingFollowUp keeps changes made by code from counting as user edits.
 */
using PrineZo.HelpForms;
using PrineZo.UI;
using PrineZo.ViewModels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UserManagerViewModel = PrineZo.ViewModels.UserManagerViewModel;
using System.Windows.Forms;

namespace PrineZo.Forms
{
  /// <summary>
  /// Fixed-size, top-most dialog. The role grid fills the body until an edit starts, and then the
  /// edit panel shows below it. Cancel only hides the edit panel; the next New or Edit overwrites
  /// whatever was left in it.
  /// </summary>
  public class FormRoleManager : Form
  {
    // [SideEffects:DB] // Purpose: Fast role CRUD with is-admin toggle and module checkboxes.
    private readonly RolesDatabase _rolesDb = new RolesDatabase();
    /// <summary>
    /// The role being edited, or null while a new role is being built. Save uses it to choose
    /// update over create, and both guest checks read its stored name rather than the text box.
    /// </summary>
    private RolesDatabase.Role? _editingRole;
    /// <summary>
    /// Set while code changes boxes, so FollowUpBoxChanged, RoleIdentityChanged and
    /// LevelToggleChanged ignore the change events that causes. Each setter clears it again in a
    /// finally block.
    /// </summary>
    private bool _applyingFollowUp;
    /// <summary>
    /// Set once the user clicks one of the five visitor follow-up toggles, or when a stored role is
    /// loaded; while it is set, ApplyFollowUpDefaults leaves those toggles alone.
    /// </summary>
    private bool _followUpTouched;
    /// <summary>
    /// Same rule for the second sign-in box and ApplySecondStepDefault.
    /// </summary>
    private bool _secondStepTouched;
    /// <summary>
    /// Same rule for the follow-up tasks toggle and ApplyTaskPermissionDefault.
    /// </summary>
    private bool _taskPermTouched;
    /// <summary>
    /// Toggles built in code by InstallFollowUpPermissions. RockToggle is assignable to CheckBox,
    /// so they are passed and enumerated as check boxes, and each Tag becomes the saved module key.
    /// </summary>
    private readonly RockToggle _followUpView = new RockToggle();
    private readonly RockToggle _followUpAct = new RockToggle();
    private readonly RockToggle _followUpCare = new RockToggle();
    private readonly RockToggle _followUpGreeters = new RockToggle();
    private readonly RockToggle _followUpAdmins = new RockToggle();
    /// <summary>
    /// The only extra box that is a plain CheckBox; its width is raised to 700 after it is added,
    /// so it spans both columns.
    /// </summary>
    private readonly CheckBox _secondSignIn = new CheckBox();
    private readonly RockToggle _bulletinPermission = new RockToggle();
    private readonly RockToggle _worshipPermission = new RockToggle();
    private readonly RockToggle _benevolenceView = new RockToggle();
    private readonly RockToggle _benevolenceApprove = new RockToggle();
    private readonly RockToggle _budgetView = new RockToggle();
    private readonly RockToggle _budgetEdit = new RockToggle();
    private readonly RockToggle _budgetComment = new RockToggle();
    private readonly RockToggle _budgetApprove = new RockToggle();
    private readonly RockToggle _budgetAdopt = new RockToggle();
    private readonly RockToggle _vbsView = new RockToggle();
    private readonly RockToggle _vbsManage = new RockToggle();
    private readonly RockToggle _pollsPermission = new RockToggle();
    private readonly RockToggle _followUpTasks = new RockToggle();
    private readonly RockToggle _teamsEdit = new RockToggle();
    private readonly RockToggle _backgroundChecks = new RockToggle();
    private readonly RockToggle _facilityView = new RockToggle();
    /// <summary>
    /// Working copy of each screen's access level, keyed case-insensitively by screen key.
    /// BindScreenLevels loads it and the level toggles change it. It reaches the database only
    /// through CurrentScreenLevels on Save, and a missing key reads as None.
    /// </summary>
    private readonly Dictionary<string, Security.ScreenAccessLevel> _levels =
        new Dictionary<string, Security.ScreenAccessLevel>(
            StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Sections in the order of ScreenAccessMap.Screens; RelayoutSections stacks them in this
    /// order.
    /// </summary>
    private readonly List<ScreenSection> _sections = new List<ScreenSection>();
    /// <summary>
    /// Scrolling panel that replaces PanelCheckboxesModules on screen. It stays null until
    /// InstallScreenSections runs, which AllPermissionBoxes and RelayoutSections check.
    /// </summary>
    private Panel? _screenPanel;
    /// <summary>
    /// Set by ShowLevel while it syncs the toggles, so LevelToggleChanged does not treat those
    /// changes as clicks and run again.
    /// </summary>
    private bool _applyingLevels;
    /// <summary>
    /// Maps each level toggle to its screen key and the level it stands for, so one handler serves
    /// every toggle.
    /// </summary>
    private readonly Dictionary<RockToggle, (string Key, Security.ScreenAccessLevel Level)>
        _levelToggles = new Dictionary<RockToggle, (string, Security.ScreenAccessLevel)>();

    /// <summary>
    /// Help body shown by ButtonModuleHelp_Click, with the localized screen-access help added after
    /// a blank line.
    /// </summary>
    private const string RoleManagerHelpText = "Manage Roles\r\n\r\nNew Role starts a role. Edit Selected loads the one you picked. Delete Selected removes it.\r\n\r\nRole is the name. Description is a note. Is Admin gives that role every area, including App Settings.\r\n\r\nThe checkboxes are the areas on the main menu. Checking one lets that role open the matching button. Media Library stores photos, diagrams, maps, and videos. A video is a file path or a web address, not a copy of the file. Staff can add from a file, a phone, a web search, a folder, or an approved website form. Every item needs at least one tag. A phone upload and a form attachment wait in the inbox until they are tagged. Offering and Finance also control the save and review actions inside those screens. The Expenses button itself is on for every signed-in person. Finance is what lets someone see every request, approve or send one back, manage accounts, and export.\r\nUser Settings is stored with the role. It does not by itself turn on App Settings.\r\n\r\nSave Role stores the role. Cancel Edit drops the change you have not saved.\r\n\r\nBulletin lets that role change a bulletin, save a draft, and email the PDF. Preview and print stay available without it.\r\nWorship planner lets that role open the worship planner from Media Library. It is not a main-menu button.\r\nGive volunteers the smallest set that matches their job. Offering update and Finance change money records. Facility Approve publishes room bookings. User Management and Is Admin can create other sign-ins.\r\n\r\nVisitor follow-up has its own boxes: view, act, care notes, greeters, and administrators. A new administrator role starts with all five on, so administrators can mark, snooze, and assign like staff. A staff or pastor role starts with view, act, care notes, and greeters on, including kiosk visitor entries. A greeter role starts with view and greeters on, and care notes off, so they can act on a visitor call and cannot see the note. Other roles start with those boxes off. A box you save stays as you left it.\r\n\r\nFollow-up tasks lets that role create a task about a person or a household, see every task, reassign one, and print or save a CSV. It starts on for an administrator, and for a staff, pastor, secretary, or office role. Other roles start off. A person can still open My tasks and finish a task assigned to them without that box. A box you save stays as you left it.\r\n\r\nWorship attendance lets that role open the worship roll from Sunday School and from Headcount. It starts off except for an administrator.\r\n\r\nBenevolence lets that role see requests and the aid log, and change Website form: Members only. Approve benevolence lets that role approve a request, change the amount, decline it with a note, or ask for more information.\r\n\r\nView the budget, Edit budget amounts, Comment on budget lines, Approve the budget, and Adopt and lock the budget start on for a role that already has Finance, and for an administrator. A new role starts with them off. The church can turn view, comment, and edit on for another role. There is no Budget button on the main menu.\r\n\r\nVBS and camps lets that role open events, registrations, check-in, volunteers, and reports from Calendar, Church events and from Child Check-in. Manage VBS and camps lets that role create an event, copy last year's event, edit the schedule, approve a registration, and change a fee.\r\n\r\nEdit teams and schedules lets that role change team tabs, team setup, descriptions, positions, website visibility, notification groups opened from Teams & Schedules, and the announcements slide switches. Without it, Teams & Schedules stays view-only. A role that can update Announcements starts with it on. An administrator always has it. Message this team still uses the Notifications permission.\r\n\r\nSee facilities schedule lets that role see room bookings in the Staff Area on the church website. It cannot approve or change them. Approve facility requests also lets a role see that schedule.\r\n\r\nRequire a second sign-in step starts checked for an administrator, staff, or pastor role when at least two people have User Management. Other roles start unchecked. A church can check or uncheck any role. Save Role refuses to turn the requirement on until a second person has User Management.";

    /// <summary>
    /// Disposed in Dispose when it has been set.
    /// </summary>
    private System.ComponentModel.IContainer? components = null;
    private DataGridView dgvRoles;
    private Panel pnlEdit;
    private TextBox txtRoleName;
    private Label label4;
    private CheckBox chkIsAdmin;
    private RockPillButton btnSaveRole;
    private RockPillButton btnCancelEdit;
    private Panel PanelCheckboxesModules;
    private CheckBox CheckBoxModuleAnnouncements;
    private CheckBox CheckBoxModuleCalendar;
    private CheckBox CheckBoxModuleChildCheckIn;
    private CheckBox CheckBoxModuleFacilities;
    private CheckBox CheckBoxModuleFacilityApprove;
    private CheckBox CheckBoxModuleFacilityManage;
    private CheckBox CheckBoxModuleFinance;
    private CheckBox CheckBoxModuleLiveStream;
    private CheckBox CheckBoxModuleMembers;
    private CheckBox CheckBoxModuleWorshipAttendance;
    private CheckBox CheckBoxModuleMilestones;
    private CheckBox CheckBoxModuleYearPlan;
    private CheckBox CheckBoxModuleYearPlanApprove;
    private CheckBox CheckBoxModuleNotifications;
    private CheckBox CheckBoxModuleGroupPolls;
    private CheckBox CheckBoxModuleOffering;
    private CheckBox CheckBoxModulePrayerRequests;
    private CheckBox CheckBoxModuleSermonNotes;
    private CheckBox CheckBoxModuleSundaySchool;
    private CheckBox CheckBoxModuleUserManagement;
    private CheckBox CheckBoxModuleUserSettings;
    private CheckBox CheckBoxModuleVisitors;
    private CheckBox CheckBoxModuleMediaLibrary;
    private Label label1;
    private TextBox txtDescription;
    private RockPillButton btnDeleteRole;
    private RockPillButton btnEditRole;
    private RockPillButton btnNewRole;
    private RockPillButton ButtonModuleHelp;
    private PrineZo.UI.RockBottomBar RockBottomBar;
    private RockPillButton ButtonClose;
    private PrineZo.UI.RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;

    // [SideEffects:None] // Purpose: Run the flow without changing outside data.
    public FormRoleManager()
    {
      // Tooltip text is attached before InitializeComponent, and LorleVelToolTips.Attach runs
      // after all controls exist.
      LorleVelToolTips.Set(_followUpView,
          "RoleManager_FollowUpView_ToolTip");
      LorleVelToolTips.Set(_followUpAct,
          "RoleManager_FollowUpAct_ToolTip");
      LorleVelToolTips.Set(_followUpCare,
          "RoleManager_FollowUpCare_ToolTip");
      LorleVelToolTips.Set(_followUpGreeters,
          "RoleManager_FollowUpGreeters_ToolTip");
      LorleVelToolTips.Set(_followUpAdmins,
          "RoleManager_FollowUpAdmins_ToolTip");
      LorleVelToolTips.Set(_secondSignIn,
          "RoleManager_SecondSignIn_ToolTip");
      LorleVelToolTips.Set(_bulletinPermission,
          "RoleManager_BulletinPermission_ToolTip");
      LorleVelToolTips.Set(_worshipPermission,
          "RoleManager_WorshipPermission_ToolTip");
      LorleVelToolTips.Set(_benevolenceView,
          "RoleManager_BenevolenceView_ToolTip");
      LorleVelToolTips.Set(_benevolenceApprove,
          "RoleManager_BenevolenceApprove_ToolTip");
      LorleVelToolTips.Set(_budgetView,
          "RoleManager_BudgetView_ToolTip");
      LorleVelToolTips.Set(_budgetEdit,
          "RoleManager_BudgetEdit_ToolTip");
      LorleVelToolTips.Set(_budgetComment,
          "RoleManager_BudgetComment_ToolTip");
      LorleVelToolTips.Set(_budgetApprove,
          "RoleManager_BudgetApprove_ToolTip");
      LorleVelToolTips.Set(_budgetAdopt,
          "RoleManager_BudgetAdopt_ToolTip");
      LorleVelToolTips.Set(_vbsView,
          "RoleManager_VbsView_ToolTip");
      LorleVelToolTips.Set(_vbsManage,
          "RoleManager_VbsManage_ToolTip");
      LorleVelToolTips.Set(_pollsPermission,
          "RoleManager_PollsPermission_ToolTip");
      LorleVelToolTips.Set(_followUpTasks,
          "RoleManager_FollowUpTasks_ToolTip");
      LorleVelToolTips.Set(_teamsEdit,
          "RoleManager_TeamsEdit_ToolTip");
      LorleVelToolTips.Set(_backgroundChecks,
          "RoleManager_BackgroundChecks_ToolTip");
      LorleVelToolTips.Set(_facilityView,
          "RoleManager_FacilityView_ToolTip");
      // The controls must exist before the code-built toggles are placed.
      // InstallFollowUpPermissions must run before InstallScreenSections, because the sections
      // find boxes by tag and move them.
      InitializeComponent();
      InstallFollowUpPermissions();
      InstallScreenSections();
      LorleVelToolTips.Attach(this);
      RockMnemonic.Apply(this);
      // The header names and widths depend on columns that binding can rebuild, so they are
      // reapplied after every binding.
      dgvRoles.DataBindingComplete += (_, _) => NameRoleColumns();
      LoadRoles();

      // The selection handler is subscribed further down, so it is called by hand here to set Edit
      // and Delete for the first row. With no roles, both buttons keep their designer state.
      if (dgvRoles.Rows.Count > 0)
      {
        dgvRoles.Rows[0].Selected = true;
        DgvRoles_SelectionChanged(this, EventArgs.Empty);
      }
      // Start with the grid filling the body and the edit panel hidden.
      LayoutRoles(false);

      btnNewRole.Click += BtnNewRole_Click;
      btnEditRole.Click += BtnEditRole_Click;
      btnDeleteRole.Click += BtnDeleteRole_Click;
      btnSaveRole.Click += BtnSaveRole_Click;
      // Cancel only hides the panel; the boxes, the levels and _editingRole keep their values
      // until the next New or Edit.
      btnCancelEdit.Click += (s, e) => LayoutRoles(false);
      dgvRoles.SelectionChanged += DgvRoles_SelectionChanged;
    }

    // [SideEffects:None] // Purpose: Open the list or edit area full height.
    private void LayoutRoles(bool editing)
    {
      // While editing, the grid is sized to end at 180: with its top at 8, its height is max(160,
      // 172) = 172. Otherwise it fills the body less 12, so a body 872 high gives 872 - 12 - 8 =
      // 852. The 160 floor applies when the body is short.
      pnlEdit.Visible = editing;
      int editHeight = editing ? 180 : (PanelBody.ClientSize.Height - 12);
      dgvRoles.Height = Math.Max(160, editHeight - dgvRoles.Top);
    }

    // [SideEffects:None] // Purpose: Open module help for this form.
    // [SideEffectsNote:Mutation] // Coverage: opens the help form from the Help button.
    private void ButtonModuleHelp_Click(object sender, EventArgs e)
    {
      // The text is built on each click, so the localized part follows the current Strings.
      FormGeneralHelp.Show(this, "Manage Roles Help",
          RoleManagerHelpText + "\r\n\r\n" + Strings.Get("ScreenAccess_Help"), "Roles");
    }

    // [SideEffects:None] // Purpose: Close this form.
    // [SideEffectsNote:Mutation] // Coverage: closes the form window when the Close button is clicked.
    private void ButtonClose_Click(object sender, EventArgs e) { this.Close(); }

    // [SideEffects:DB] // Purpose: Open a role's access levels so the guide can capture them.
    private void ShowAccessLevelsForScreenshot_Click(object sender, EventArgs e)
    {
      // Selecting the row alone does not give the grid a current row, which BtnEditRole_Click
      // needs, so the first cell is made current as well.
      if (dgvRoles.Rows.Count == 0) return;
      if (dgvRoles.CurrentRow == null)
      {
        dgvRoles.Rows[0].Selected = true;
        if (dgvRoles.Columns.Count > 0) dgvRoles.CurrentCell = dgvRoles.Rows[0].Cells[0];
      }
      // Loads the role into the edit panel, then opens the first section and restacks so its
      // levels are on screen.
      BtnEditRole_Click(this, EventArgs.Empty);
      if (_sections.Count > 0) _sections[0].Open = true;
      RelayoutSections();
    }

    // [SideEffects:DB] // Purpose: Load all roles into the data grid.
    private void LoadRoles()
    {
      List<RolesDatabase.Role> allRoles = _rolesDb.GetAllRoles();
      // Clearing the source first makes the grid drop its old rows and columns before the new list
      // is bound.
      dgvRoles.DataSource = null;
      // Each role is projected to an anonymous type whose property names become the column names
      // that NameRoleColumns, the selection handler and Delete look up. The guest role's stored
      // name is shown as the localized guest label.
      dgvRoles.DataSource = allRoles
          .Select(r => new
          {
            r.RoleId,
            Name = Security.ScreenAccessMap.IsGuestName(r.Name)
                ? Strings.Get("ScreenAccess_GuestName") : r.Name,
            r.Description,
            r.IsAdmin,
            r.IsSystem
          })
          .ToList();
      NameRoleColumns();
    }

    // Mono makes the grid's columns again when the window is first shown, so this also runs on
    // every DataBindingComplete.
    private void NameRoleColumns()
    {
      // Returns when no columns exist yet, as while the data source is null during a reload.
      if (!dgvRoles.Columns.Contains("RoleId")) return;
      dgvRoles.Columns["RoleId"].HeaderText = "ID";
      dgvRoles.Columns["IsAdmin"].HeaderText = "Admin";
      dgvRoles.Columns["IsSystem"].HeaderText = "System";
      dgvRoles.Columns["RoleId"].Width = 72;
      dgvRoles.Columns["Name"].Width = 240;
      dgvRoles.Columns["IsAdmin"].Width = 100;
      dgvRoles.Columns["IsSystem"].Width = 100;
      dgvRoles.Columns["Description"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
    }

    // [SideEffects:None] // Purpose: Begin creating a new role.
    // [SideEffectsNote:Mutation] // Coverage: switches to edit mode with defaults and focus on the role name.
    private void BtnNewRole_Click(object sender, EventArgs e)
    {
      // Null marks a new role for Save and for the guest checks.
      _editingRole = null;
      // Held so that clearing the name and admin box does not run RoleIdentityChanged in the
      // middle of the reset. The defaults are applied once below, after the touched flags are
      // cleared.
      _applyingFollowUp = true;
      txtRoleName.Text = "";
      txtDescription.Text = "";
      chkIsAdmin.Checked = false;
      _applyingFollowUp = false;
      // Clears every box, level toggles included; _levels does not change until BindScreenLevels
      // runs.
      ResetModuleCheckboxes();
      // The touched flags are cleared before the defaults so each default applies. Typing a name
      // later reapplies them until the user changes a box in that family.
      _followUpTouched = false;
      _secondStepTouched = false;
      _taskPermTouched = false;
      ApplyFollowUpDefaults();
      ApplySecondStepDefault();
      ApplyTaskPermissionDefault();
      SetGuestChrome(false);
      // Id 0 reads no stored levels, so the levels are migrated from the box defaults set just
      // above; this call must come after them.
      BindScreenLevels(0);
      LayoutRoles(true);
      txtRoleName.Focus();
    }

    // [SideEffects:DB] // Purpose: Load the selected role for editing.
    private void BtnEditRole_Click(object sender, EventArgs e)
    {
      if (dgvRoles.CurrentRow == null) return;
      // The RoleId cell holds the id projected in LoadRoles.
      int roleId = Convert.ToInt32(dgvRoles.CurrentRow.Cells["RoleId"].Value);
      RolesDatabase.Role? role = _rolesDb.GetRoleById(roleId);
      // A role deleted since the grid was loaded leaves the panel closed and unchanged.
      if (!role.HasValue) return;

      _editingRole = role;
      // Setting the name and admin box raises RoleIdentityChanged, which may apply defaults and
      // levels. The box load and BindScreenLevels that follow set the final state.
      txtRoleName.Text = role.Value.Name;
      txtDescription.Text = role.Value.Description;
      chkIsAdmin.Checked = role.Value.IsAdmin;
      // Boxes are loaded before the levels because BindScreenLevels migrates from the box states
      // when the role has no stored levels.
      LoadPermissionsIntoCheckboxes(roleId);
      // Guest detection uses the stored name; SetGuestChrome then shows the localized label and
      // locks the name and admin box.
      SetGuestChrome(Security.ScreenAccessMap.IsGuestName(role.Value.Name));
      BindScreenLevels(roleId);
      LayoutRoles(true);
    }

    // [SideEffects:DB] // Purpose: Sync module checkboxes from a role record.
    private void LoadPermissionsIntoCheckboxes(int roleId)
    {
      List<UserManagerViewModel.ModulePermissionItem> loaded =
          _rolesDb.GetModulePermissionsForRole(roleId);
      // Defaults are computed from the name and admin state already in the form, so callers must
      // set those first.
      VisitorFollowUpGrants followUpDefaults = VisitorFollowUpGrants.Defaults(
          chkIsAdmin.Checked,
          txtRoleName.Text);
      _applyingFollowUp = true;
      try
      {
        foreach (CheckBox box in AllPermissionBoxes())
        {
          // Boxes without a string Tag are not permissions and keep their state.
          if (!(box.Tag is string key))
          {
            continue;
          }
          // Matched by exact, case-sensitive key; if two rows share a key, the first wins.
          UserManagerViewModel.ModulePermissionItem? found =
              loaded.FirstOrDefault(p => p.ModuleKey == key);
          // A follow-up key with no stored row takes the default for this name and admin setting
          // instead of off.
          if (found == null && VisitorFollowUpGrants.IsKey(key))
          {
            box.Checked = followUpDefaults.Allows(key);
          }
          else if (found == null && FollowUpTaskAccess.IsKey(key))
          {
            // The follow-up tasks key with no stored row likewise takes its default instead of
            // off.
            box.Checked = FollowUpTaskAccess.DefaultOn(
                chkIsAdmin.Checked, txtRoleName.Text);
          }
          else
          {
            // Every other box, and any key with a stored row, follows CanUpdate, and a missing row
            // means off. Level toggles fall here and are cleared, which LevelToggleChanged ignores
            // while the flag is held.
            box.Checked = found?.CanUpdate == true;
          }
        }
      }
      finally
      {
        _applyingFollowUp = false;
      }
      // Marked touched so a later name or admin edit keeps the loaded values instead of reapplying
      // defaults.
      _followUpTouched = true;
      _secondStepTouched = true;
      _taskPermTouched = true;
    }

    // [SideEffects:None] // Purpose: Clear all module toggles before a new role.
    private void ResetModuleCheckboxes()
    {
      // The flag keeps these changes from marking families touched or rewriting _levels.
      _applyingFollowUp = true;
      try
      {
        foreach (CheckBox box in AllPermissionBoxes())
        {
          box.Checked = false;
        }
      }
      finally
      {
        _applyingFollowUp = false;
      }
    }

    // # Screen-by-screen access (V2.1.1)
    //
    // This form's toggle list grew past what a single screen can show at once,
    // so the boxes are grouped into the same sections as the menu: one section
    // per screen, each with its four-level setting and then the boxes for the
    // things inside it. Opening this form on a existing role works the same as
    // before -- every box is loaded from the role.

    // [SideEffects:None] // Purpose: Build the follow-up and other extra permission boxes in code and place them in the module panel, tagged so Save reads them like the designer boxes.
    private void InstallFollowUpPermissions()
    {
      ((System.Windows.Forms.ScrollableControl)PanelCheckboxesModules).AutoScroll = true;
      ((System.Windows.Forms.ScrollableControl)PanelCheckboxesModules)
          .AutoScrollMinSize = new Size(0, 1680);

      // Positions matter only for boxes that no screen section claims, since InstallScreenSections
      // later moves claimed boxes and hides this panel. The 1680 scroll height covers the lowest
      // row, which starts at 1544 and is 56 high.
      AddFollowUpBox(_followUpView, "VisitorFollowUpView",
          "RoleManager_VisitorFollowUpView_Text", 8, 584);
      AddFollowUpBox(_followUpAct, "VisitorFollowUpAct",
          "RoleManager_VisitorFollowUpAct_Text", 360, 584);
      AddFollowUpBox(_followUpCare, "VisitorFollowUpCareNotes",
          "RoleManager_VisitorFollowUpCareNotes_Text", 8, 648);
      AddFollowUpBox(_followUpGreeters, "VisitorFollowUpGreeters",
          "RoleManager_VisitorFollowUpGreeters_Text", 360, 648);
      AddFollowUpBox(_followUpAdmins, "VisitorFollowUpAdmins",
          "RoleManager_VisitorFollowUpAdmins_Text", 8, 712);
      AddFollowUpBox(_bulletinPermission, "Bulletin",
          "Bulletin_Permission_Text", 360, 1032);
      AddFollowUpBox(_secondSignIn, "SecondSignIn",
          "RoleManager_SecondSignIn_Text", 8, 840);
      // Widened to 700 so it spans both columns; nothing else sits on its row.
      _secondSignIn.Size = new Size(700, 56);
      AddFollowUpBox(_benevolenceView, "Benevolence",
          "Benevolence_PermissionView", 8, 904);
      AddFollowUpBox(_benevolenceApprove, "BenevolenceApprove",
          "Benevolence_PermissionApprove", 360, 904);
      AddFollowUpBox(_worshipPermission, "WorshipPlanner",
          "Worship_Permission", 8, 1032);
      // Budget toggles go through AddBudgetBox, which sets them up the same way and attaches the
      // same change handler.
      AddBudgetBox(_budgetView, "BudgetView", "Budget_PermissionView", 8, 1096);
      AddBudgetBox(_budgetEdit, "BudgetEdit", "Budget_PermissionEdit", 360, 1096);
      AddBudgetBox(_budgetComment, "BudgetComment", "Budget_PermissionComment", 8, 1160);
      AddBudgetBox(_budgetApprove, "BudgetApprove", "Budget_PermissionApprove", 360, 1160);
      AddBudgetBox(_budgetAdopt, "BudgetAdopt", "Budget_PermissionAdopt", 8, 1224);
      AddFollowUpBox(_vbsView, "Vbs", "Vbs_PermissionView", 8, 1288);
      AddFollowUpBox(_vbsManage, "VbsManage", "Vbs_PermissionManage", 360, 1288);
      AddFollowUpBox(_pollsPermission, "Polls", "Polls_Permission", 360, 1224);
      AddFollowUpBox(_followUpTasks, "FollowUpTasks",
          "FollowUpTasks_Permission", 8, 1352);
      AddFollowUpBox(_teamsEdit, "TeamsEdit", "Teams_EditPermission",
          8, 1416);
      _teamsEdit.Size = new Size(680, 56);
      AddFollowUpBox(_backgroundChecks, "BackgroundChecks",
          "BackgroundChecks_Permission", 8, 1480);
      _backgroundChecks.Size = new Size(700, 56);
      AddFollowUpBox(_facilityView, "FacilityView", "RoleManager_FacilityView_Text",
          8, 1544);
      _facilityView.Size = new Size(700, 56);

      // Name and admin edits drive RoleIdentityChanged. It is wired after the boxes exist because
      // that handler sets them.
      txtRoleName.TextChanged += RoleIdentityChanged;
      chkIsAdmin.CheckedChanged += RoleIdentityChanged;
    }

    // Purpose: Add one toggle for the church budget. Its ToolTip comes from the generated family built above, so the text is not set here.
    // Coverage: run: RoleManager::AddBudgetBox(_budgetView, key, textKey, 8, 1096)
    private void AddBudgetBox(PrineZo.UI.RockToggle box, string key, string textKey, int x, int y)
    {
      // Name is CheckBox plus the key and Tag is the bare key, which Save and
      // LoadPermissionsIntoCheckboxes use as the stored module key; for example, BudgetView gives
      // the name CheckBoxBudgetView.
      box.AutoSize = false;
      box.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
      box.Location = new Point(x, y);
      box.Name = "CheckBox" + key;
      box.Size = new Size(340, 56);
      box.Tag = key;
      box.Text = Strings.Get(textKey);
      box.CheckedChanged += FollowUpBoxChanged;
      PanelCheckboxesModules.Controls.Add(box);
    }

    // [SideEffects:None] // Purpose: Build one CheckBox with its size, font, and the handler that marks the role as changed.
    private void AddFollowUpBox(CheckBox box, string key, string textKey, int x, int y)
    {
      // A fixed 340 by 56, so two fit side by side at x 8 and 360 in the 730-wide panel.
      box.AutoSize = false;
      box.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular,
          GraphicsUnit.Pixel, ((byte)(0)));
      box.Location = new Point(x, y);
      box.Name = "CheckBox" + key;
      box.Size = new Size(340, 56);
      // The bare key in Tag is what Save writes and what a screen's extras list uses to claim the
      // box.
      box.Tag = key;
      box.Text = Strings.Get(textKey);
      box.CheckedChanged += FollowUpBoxChanged;
      PanelCheckboxesModules.Controls.Add(box);
    }

    // [SideEffects:None] // Purpose: Leave a follow-up family alone once the role's own settings are loaded, where the administrator defaults would overwrite them.
    private void FollowUpBoxChanged(object? sender, EventArgs e)
    {
      // Changes made by code are ignored so that defaults do not count as user choices.
      if (_applyingFollowUp)
      {
        return;
      }

      // A click on the second sign-in box stops only its own default from being reapplied.
      if (ReferenceEquals(sender, _secondSignIn))
      {
        _secondStepTouched = true;
        return;
      }

      // A click on the follow-up tasks toggle marks only that toggle touched.
      if (ReferenceEquals(sender, _followUpTasks))
      {
        _taskPermTouched = true;
        return;
      }

      // These toggles have no defaults, so a click on them marks nothing.
      if (ReferenceEquals(sender, _bulletinPermission)
          || ReferenceEquals(sender, _worshipPermission)
          || ReferenceEquals(sender, _benevolenceView)
          || ReferenceEquals(sender, _benevolenceApprove)
          || ReferenceEquals(sender, _budgetView)
          || ReferenceEquals(sender, _budgetEdit)
          || ReferenceEquals(sender, _budgetComment)
          || ReferenceEquals(sender, _budgetApprove)
          || ReferenceEquals(sender, _budgetAdopt)
          || ReferenceEquals(sender, _vbsView)
          || ReferenceEquals(sender, _vbsManage)
          || ReferenceEquals(sender, _pollsPermission)
          || ReferenceEquals(sender, _teamsEdit)
          || ReferenceEquals(sender, _backgroundChecks)
          || ReferenceEquals(sender, _facilityView))
      {
        return;
      }

      // Only the five visitor follow-up toggles get here, and a click on any one marks the whole
      // family touched.
      _followUpTouched = true;
    }

    // [SideEffects:None] // Purpose: Reapply the follow-up defaults when the identity changes before anything else on the role has been touched.
    private void RoleIdentityChanged(object? sender, EventArgs e)
    {
      // Ignored while code sets the name or admin box, as during a reset.
      if (_applyingFollowUp)
      {
        return;
      }

      // Each default returns early once its family is touched, so only untouched boxes move. For a
      // new role, each keystroke in the name reapplies all three until one is clicked.
      ApplyFollowUpDefaults();
      ApplySecondStepDefault();
      ApplyTaskPermissionDefault();
      // Ticking admin forces every screen to Send straight away. Unticking reloads the role's
      // levels and lets the level toggles be changed again.
      if (chkIsAdmin.Checked)
      {
        ForceAdministratorLevels();
      }
      else if (ReferenceEquals(sender, chkIsAdmin))
      {
        // A name edit while not administrator leaves the levels alone. A new role reloads with id
        // 0, so its levels are migrated again from the current boxes.
        BindScreenLevels(_editingRole.HasValue ? _editingRole.Value.RoleId : 0);
      }
    }

    // Purpose: Apply the task permission default once the role has a known name and administrator setting.
    // Coverage: run: RoleManager::ApplyTaskPermissionDefault()
    private void ApplyTaskPermissionDefault()
    {
      // Leaves the box alone after a user click or a role load.
      if (_taskPermTouched)
      {
        return;
      }
      // Written under the flag so the change does not mark the box touched.
      _applyingFollowUp = true;
      try
      {
        _followUpTasks.Checked = FollowUpTaskAccess.DefaultOn(
            chkIsAdmin.Checked, txtRoleName.Text);
      }
      finally
      {
        _applyingFollowUp = false;
      }
    }

    // [SideEffects:DB] // Purpose: Apply the second-sign-in default once the role has a known name and administrator setting.
    // Coverage: run: RoleManager::ApplySecondStepDefault()
    private void ApplySecondStepDefault()
    {
      // Leaves the box alone after a user click or a role load.
      if (_secondStepTouched)
      {
        return;
      }
      // The count of people with User Management is read from the database on every call that
      // passes the touched check.
      var database = new SecondSignInDatabase();
      int peopleWithManagement = database.CountUserManagementPeople();
      _applyingFollowUp = true;
      try
      {
        // Written under the flag so the change does not mark the box touched.
        _secondSignIn.Checked = Security.SecondSignInPolicy.DefaultRequired(
            txtRoleName.Text, chkIsAdmin.Checked, peopleWithManagement);
      }
      finally
      {
        _applyingFollowUp = false;
      }
    }

    // [SideEffects:None] // Purpose: Apply church defaults once the role has a known name and administrator setting.
    // [SideEffectsNote:Mutation] // Coverage: refreshes the defaults on the identity-changed path and the guest path because the default depends on role name and administrator on that path.
    private void ApplyFollowUpDefaults()
    {
      // Leaves all five toggles alone once any one of them is touched or a role is loaded.
      if (_followUpTouched)
      {
        return;
      }
      // Each of the five toggles takes one flag from the same defaults, so the family is set
      // together.
      VisitorFollowUpGrants defaults = VisitorFollowUpGrants.Defaults(
          chkIsAdmin.Checked,
          txtRoleName.Text);
      _applyingFollowUp = true;
      try
      {
        _followUpView.Checked = defaults.CanViewList;
        _followUpAct.Checked = defaults.CanActOnAll;
        _followUpCare.Checked = defaults.CanEditCareNotes;
        _followUpGreeters.Checked = defaults.CanActOnKiosk;
        _followUpAdmins.Checked = defaults.CanActAsAdministrator;
      }
      finally
      {
        _applyingFollowUp = false;
      }
    }

    // [SideEffects:DB] // Purpose: Validate the role and save it with its permissions and screen levels.
    private void BtnSaveRole_Click(object sender, EventArgs e)
    {
      // The name is trimmed first, so a name of only spaces counts as empty.
      string name = txtRoleName.Text.Trim();
      if (string.IsNullOrEmpty(name))
      {
        OwnedDialog.ShowMessage(this, "Role name is required.", "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      // Guest status comes from the role as loaded, not from the typed name, since the guest's
      // name box is read-only.
      bool isGuestRolePre = _editingRole.HasValue
          && Security.ScreenAccessMap.IsGuestName(_editingRole.Value.Name);
      // A role that is not the guest may not take the guest name.
      if (!isGuestRolePre && Security.ScreenAccessMap.IsGuestName(name))
      {
        OwnedDialog.ShowMessage(this, Strings.Get("ScreenAccess_GuestDuplicate"),
            "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      bool isGuestRole = isGuestRolePre;
      if (isGuestRole)
      {
        // The guest role is always saved under this fixed name, not under the localized label
        // shown in the box, and its levels are clipped first.
        name = "Guest (not signed in)";
        ApplyGuestCap();
      }

      // Checked before anything is written; a refusal leaves the form in edit mode with nothing
      // saved.
      if (_secondSignIn.Checked
          && !Security.SecondSignInPolicy.CanTurnRequirementOn(
              new SecondSignInDatabase().CountUserManagementPeople()))
      {
        OwnedDialog.ShowMessage(this, Strings.RoleManager_SecondSignIn_Blocked,
            "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      // For an administrator, the levels are reset to Send everywhere before saving.
      if (chkIsAdmin.Checked)
      {
        ForceAdministratorLevels();
      }
      // Pushes the levels onto the boxes so the saved boxes agree with the saved levels.
      ApplyScreenLevelsToBoxes();

      // Ordinal keys: if two boxes share a key, the later box's state is kept.
      var readBoxes = new Dictionary<string, bool>();
      foreach (CheckBox cb in AllPermissionBoxes())
      {
        // The four level rows carry a `level:` tag and are read into the screen
        // access map instead; the boxes below are the real permissions.
        if (cb.Tag is string key && !key.StartsWith("level:", StringComparison.Ordinal))
        {
          readBoxes[key] = cb.Checked;
        }
      }

      bool success;
      if (_editingRole == null)
      {
        // CreateRole returns the new id; 0 or less counts as failure and nothing more is written.
        int newRoleId = _rolesDb.CreateRole(name, txtDescription.Text.Trim(), chkIsAdmin.Checked);
        success = newRoleId > 0;
        if (success)
        {
          // The && stops after a failed permission write, so screen access is not saved in that
          // case.
          success = _rolesDb.UpdateRolePermissions(newRoleId, readBoxes)
              && _rolesDb.SaveScreenAccess(newRoleId, CurrentScreenLevels());
        }
      }
      else
      {
        // The guest role is never stored as administrator, whatever the admin box shows.
        success = _rolesDb.UpdateRole(
            _editingRole.Value.RoleId,
            name,
            txtDescription.Text.Trim(),
            !isGuestRole && chkIsAdmin.Checked);
        if (success)
        {
          success = _rolesDb.UpdateRolePermissions(_editingRole.Value.RoleId, readBoxes)
              && _rolesDb.SaveScreenAccess(_editingRole.Value.RoleId, CurrentScreenLevels());
        }
      }

      if (success)
      {
        // Runs after every successful save, guest role or not.
        Security.ScreenAccessRuntime.ForgetGuest();
        OwnedDialog.ShowMessage(this, "Role saved successfully.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
        // The grid is reloaded and the edit panel hidden only on success; on failure the edits
        // stay on screen.
        LoadRoles();
        LayoutRoles(false);
      }
      else
      {
        OwnedDialog.ShowMessage(this, "Failed to save role.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    // [SideEffects:DB] // Purpose: Delete the selected role.
    private void BtnDeleteRole_Click(object sender, EventArgs e)
    {
      if (dgvRoles.CurrentRow == null) return;

      int roleId = Convert.ToInt32(dgvRoles.CurrentRow.Cells["RoleId"].Value);
      // This is the grid's display text, which for the guest role is the localized label from
      // LoadRoles.
      string roleName = dgvRoles.CurrentRow.Cells["Name"].Value?.ToString() ?? "this role";
      bool isSystem = Convert.ToBoolean(dgvRoles.CurrentRow.Cells["IsSystem"].Value);
      // A role that CanDeleteRole refuses gets the guest-delete message, whatever the reason,
      // before any prompt.
      if (!Security.ScreenAccessMap.CanDeleteRole(isSystem, roleName))
      {
        OwnedDialog.ShowMessage(this, Strings.Get("ScreenAccess_GuestDelete"),
            "Protected Role", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      DialogResult confirm = OwnedDialog.ShowMessage(this,
          DeleteConfirmText.Ask(roleName, Strings.Get("Delete_NoteCannotUndo")),
          "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

      // Any answer but Yes, including closing the dialog, cancels.
      if (confirm != DialogResult.Yes) return;

      // A failed delete shows no message and leaves the grid as it was.
      if (_rolesDb.DeleteRole(roleId))
      {
        OwnedDialog.ShowMessage(this, "Role deleted.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
        LoadRoles();
      }
    }

    // [SideEffects:None] // Purpose: Enable Edit and Delete only for roles that may be changed.
    private void DgvRoles_SelectionChanged(object? sender, EventArgs e)
    {
      // With no current row, both buttons keep their last state.
      if (dgvRoles.CurrentRow != null)
      {
        bool isSystem = Convert.ToBoolean(dgvRoles.CurrentRow.Cells["IsSystem"].Value);
        string name = dgvRoles.CurrentRow.Cells["Name"].Value?.ToString() ?? string.Empty;
        // Edit and Delete are judged separately, so a role can be editable but not deletable.
        btnEditRole.Enabled = Security.ScreenAccessMap.CanEditRole(isSystem, name);
        btnDeleteRole.Enabled = Security.ScreenAccessMap.CanDeleteRole(isSystem, name);
      }
    }

    /// <summary>
    /// Disposes the components container when disposing, then lets Form dispose the child controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Designer layout

    /// <summary>
    /// Builds the fixed layout: a header bar, a body holding the grid and the hidden edit panel,
    /// and a bottom bar with the action buttons. The designer module fields receive RockToggle
    /// instances, and layout stays suspended until every control is set.
    /// </summary>
    private void InitializeComponent()
    {
      RockHeaderBar = new PrineZo.UI.RockHeaderBar();
      LabelBrand = new Label();
      LabelPageTitle = new Label();
      PanelBody = new Panel();
      dgvRoles = new DataGridView();
      pnlEdit = new Panel();
      label1 = new Label();
      txtDescription = new TextBox();
      btnSaveRole = new RockPillButton();
      label4 = new Label();
      btnCancelEdit = new RockPillButton();
      txtRoleName = new TextBox();
      PanelCheckboxesModules = new Panel();
      CheckBoxModuleAnnouncements = new RockToggle();
      CheckBoxModuleCalendar = new RockToggle();
      CheckBoxModuleChildCheckIn = new RockToggle();
      CheckBoxModuleFacilities = new RockToggle();
      CheckBoxModuleFacilityApprove = new RockToggle();
      CheckBoxModuleFacilityManage = new RockToggle();
      CheckBoxModuleFinance = new RockToggle();
      CheckBoxModuleLiveStream = new RockToggle();
      CheckBoxModuleMembers = new RockToggle();
      CheckBoxModuleWorshipAttendance = new RockToggle();
      CheckBoxModuleMilestones = new RockToggle();
      CheckBoxModuleYearPlan = new RockToggle();
      CheckBoxModuleYearPlanApprove = new RockToggle();
      CheckBoxModuleNotifications = new RockToggle();
      CheckBoxModuleGroupPolls = new RockToggle();
      CheckBoxModuleOffering = new RockToggle();
      CheckBoxModulePrayerRequests = new RockToggle();
      CheckBoxModuleSermonNotes = new RockToggle();
      CheckBoxModuleSundaySchool = new RockToggle();
      CheckBoxModuleUserManagement = new RockToggle();
      CheckBoxModuleUserSettings = new RockToggle();
      CheckBoxModuleVisitors = new RockToggle();
      CheckBoxModuleMediaLibrary = new RockToggle();
      chkIsAdmin = new RockToggle();
      btnDeleteRole = new RockPillButton();
      btnEditRole = new RockPillButton();
      btnNewRole = new RockPillButton();
      ButtonModuleHelp = new RockPillButton();
      RockBottomBar = new PrineZo.UI.RockBottomBar();
      ButtonClose = new RockPillButton();
      ((System.ComponentModel.ISupportInitialize)dgvRoles).BeginInit();
      pnlEdit.SuspendLayout();
      PanelCheckboxesModules.SuspendLayout();
      RockHeaderBar.SuspendLayout();
      PanelBody.SuspendLayout();
      RockBottomBar.SuspendLayout();
      SuspendLayout();

      // dgvRoles
      dgvRoles.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      dgvRoles.Location = new Point(12, 8);
      dgvRoles.Name = "dgvRoles";
      dgvRoles.BackgroundColor = RockTheme.Page;
      dgvRoles.Font = new Font("Segoe UI", 15.75F);
      dgvRoles.DefaultCellStyle.Font = new Font("Segoe UI", 15.75F);
      dgvRoles.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 12F);
      dgvRoles.RowTemplate.Height = 40;
      dgvRoles.Size = new Size(1216, 160);
      dgvRoles.TabIndex = 0;

      // pnlEdit
      pnlEdit.Controls.Add(label1);
      pnlEdit.Controls.Add(txtDescription);
      pnlEdit.Controls.Add(btnSaveRole);
      pnlEdit.Controls.Add(label4);
      pnlEdit.Controls.Add(btnCancelEdit);
      pnlEdit.Controls.Add(txtRoleName);
      pnlEdit.Controls.Add(PanelCheckboxesModules);
      pnlEdit.Controls.Add(chkIsAdmin);
      pnlEdit.Location = new Point(12, 248);
      pnlEdit.Name = "pnlEdit";
      pnlEdit.Size = new Size(1216, 620);
      pnlEdit.TabIndex = 1;
      pnlEdit.Visible = false;

      // label1
      label1.Font = new Font("Segoe UI", 16F);
      label1.Location = new Point(12, 75);
      label1.Name = "label1";
      label1.Size = new Size(128, 29);
      label1.TabIndex = 211;
      label1.Text = Strings.RoleManager_label1_Text;

      // txtDescription
      txtDescription.Font = new Font("Segoe UI", 16F);
      txtDescription.Location = new Point(12, 107);
      txtDescription.Multiline = true;
      txtDescription.Name = "txtDescription";
      txtDescription.Size = new Size(440, 100);
      txtDescription.TabIndex = 210;

      // btnSaveRole
      btnSaveRole.BackColor = Color.WhiteSmoke;
      btnSaveRole.FlatStyle = FlatStyle.Popup;
      btnSaveRole.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
      btnSaveRole.Location = new Point(224, 548);
      btnSaveRole.Name = "btnSaveRole";
      btnSaveRole.CenterText = true;
      btnSaveRole.IsPrimary = true;
      btnSaveRole.ForeColor = Color.White;
      btnSaveRole.Size = new Size(220, 48);
      btnSaveRole.TabIndex = 207;
      btnSaveRole.Text = Strings.RoleManager_btnSaveRole_Text;
      btnSaveRole.UseVisualStyleBackColor = false;

      // label4
      label4.Font = new Font("Segoe UI", 16F);
      label4.Location = new Point(12, 4);
      label4.Name = "label4";
      label4.Size = new Size(96, 29);
      label4.TabIndex = 209;
      label4.Text = Strings.RoleManager_label4_Text;

      // btnCancelEdit
      btnCancelEdit.BackColor = Color.WhiteSmoke;
      btnCancelEdit.FlatStyle = FlatStyle.Popup;
      btnCancelEdit.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
      btnCancelEdit.Location = new Point(12, 548);
      btnCancelEdit.Name = "btnCancelEdit";
      btnCancelEdit.CenterText = true;
      btnCancelEdit.IsLight = true;
      btnCancelEdit.ForeColor = RockTheme.Header;
      btnCancelEdit.Size = new Size(200, 48);
      btnCancelEdit.TabIndex = 206;
      btnCancelEdit.Text = Strings.RoleManager_btnCancelEdit_Text;
      btnCancelEdit.UseVisualStyleBackColor = false;

      // txtRoleName
      txtRoleName.Font = new Font("Segoe UI", 16F);
      txtRoleName.Location = new Point(12, 36);
      txtRoleName.Name = "txtRoleName";
      txtRoleName.Size = new Size(440, 36);
      txtRoleName.TabIndex = 0;

      // PanelCheckboxesModules
      PanelCheckboxesModules.AutoScroll = true;
      PanelCheckboxesModules.BorderStyle = BorderStyle.FixedSingle;
      PanelCheckboxesModules.Controls.AddRange(new Control[]
      {
        CheckBoxModuleAnnouncements,
        CheckBoxModuleCalendar,
        CheckBoxModuleChildCheckIn,
        CheckBoxModuleFacilities,
        CheckBoxModuleFacilityApprove,
        CheckBoxModuleFacilityManage,
        CheckBoxModuleFinance,
        CheckBoxModuleLiveStream,
        CheckBoxModuleMembers,
        CheckBoxModuleWorshipAttendance,
        CheckBoxModuleMilestones,
        CheckBoxModuleYearPlan,
        CheckBoxModuleYearPlanApprove,
        CheckBoxModuleNotifications,
        CheckBoxModuleGroupPolls,
        CheckBoxModuleOffering,
        CheckBoxModulePrayerRequests,
        CheckBoxModuleSermonNotes,
        CheckBoxModuleSundaySchool,
        CheckBoxModuleUserManagement,
        CheckBoxModuleUserSettings,
        CheckBoxModuleVisitors,
        CheckBoxModuleMediaLibrary
      });
      PanelCheckboxesModules.Font = new Font("Segoe UI", 14F);
      PanelCheckboxesModules.Location = new Point(468, 8);
      PanelCheckboxesModules.Name = "PanelCheckboxesModules";
      PanelCheckboxesModules.Size = new Size(730, 600);
      PanelCheckboxesModules.TabIndex = 205;

      // Module boxes
      SetUpModuleBox(CheckBoxModuleAnnouncements, "Announcements",
          Strings.RoleManager_CheckBoxModuleAnnouncements_Text, 8, 8, 0);
      SetUpModuleBox(CheckBoxModuleCalendar, "Calendar",
          Strings.RoleManager_CheckBoxModuleCalendar_Text, 8, 72, 1);
      SetUpModuleBox(CheckBoxModuleChildCheckIn, "ChildCheckIn",
          Strings.RoleManager_CheckBoxModuleChildCheckIn_Text, 8, 136, 2);
      SetUpModuleBox(CheckBoxModuleFacilities, "Facilities",
          Strings.RoleManager_CheckBoxModuleFacilities_Text, 8, 200, 3);
      SetUpModuleBox(CheckBoxModuleFacilityApprove, "FacilityApprove",
          Strings.RoleManager_CheckBoxModuleFacilityApprove_Text, 8, 264, 4);
      SetUpModuleBox(CheckBoxModuleFacilityManage, "FacilityManage",
          Strings.RoleManager_CheckBoxModuleFacilityManage_Text, 8, 328, 5);
      SetUpModuleBox(CheckBoxModuleFinance, "Finance",
          Strings.RoleManager_CheckBoxModuleFinance_Text, 8, 392, 6);
      SetUpModuleBox(CheckBoxModuleLiveStream, "LiveStream",
          Strings.RoleManager_CheckBoxModuleLiveStream_Text, 8, 456, 7);
      SetUpModuleBox(CheckBoxModuleMembers, "Members",
          Strings.RoleManager_CheckBoxModuleMembers_Text, 8, 520, 8);
      SetUpModuleBox(CheckBoxModuleWorshipAttendance, "WorshipAttendance",
          Strings.Get("RoleManager_CheckBoxModuleWorshipAttendance_Text"), 8, 776, 19);
      SetUpModuleBox(CheckBoxModuleMilestones, "Milestones",
          Strings.Get("RoleManager_CheckBoxModuleMilestones_Text"), 360, 776, 20);
      SetUpModuleBox(CheckBoxModuleYearPlan, "YearPlan",
          Strings.Get("RoleManager_CheckBoxModuleYearPlan_Text"), 8, 968, 21);
      SetUpModuleBox(CheckBoxModuleYearPlanApprove, "YearPlanApprove",
          Strings.Get("RoleManager_CheckBoxModuleYearPlanApprove_Text"), 360, 968, 22);
      SetUpModuleBox(CheckBoxModuleNotifications, "Notifications",
          Strings.RoleManager_CheckBoxModuleNotifications_Text, 360, 8, 9);
      SetUpModuleBox(CheckBoxModuleGroupPolls, "GroupPolls",
          Strings.RoleManager_CheckBoxModuleGroupPolls_Text, 360, 712, 18);
      SetUpModuleBox(CheckBoxModuleOffering, "Offering",
          Strings.RoleManager_CheckBoxModuleOffering_Text, 360, 72, 10);
      SetUpModuleBox(CheckBoxModulePrayerRequests, "PrayerRequests",
          Strings.RoleManager_CheckBoxModulePrayerRequests_Text, 360, 136, 11);
      SetUpModuleBox(CheckBoxModuleSermonNotes, "SermonNotes",
          Strings.RoleManager_CheckBoxModuleSermonNotes_Text, 360, 200, 12);
      SetUpModuleBox(CheckBoxModuleSundaySchool, "SundaySchool",
          Strings.RoleManager_CheckBoxModuleSundaySchool_Text, 360, 264, 13);
      SetUpModuleBox(CheckBoxModuleUserManagement, "UserManagement",
          Strings.RoleManager_CheckBoxModuleUserManagement_Text, 360, 328, 14);
      SetUpModuleBox(CheckBoxModuleUserSettings, "UserSettings",
          Strings.RoleManager_CheckBoxModuleUserSettings_Text, 360, 392, 15);
      SetUpModuleBox(CheckBoxModuleVisitors, "Visitors",
          Strings.RoleManager_CheckBoxModuleVisitors_Text, 360, 456, 16);
      SetUpModuleBox(CheckBoxModuleMediaLibrary, "MediaLibrary",
          Strings.RoleManager_CheckBoxModuleMediaLibrary_Text, 360, 520, 17);

      // chkIsAdmin
      chkIsAdmin.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
      chkIsAdmin.Location = new Point(12, 224);
      chkIsAdmin.Name = "chkIsAdmin";
      chkIsAdmin.Size = new Size(320, 56);
      chkIsAdmin.TabIndex = 204;
      chkIsAdmin.Text = Strings.RoleManager_chkIsAdmin_Text;

      // btnDeleteRole
      btnDeleteRole.BackColor = Color.NavajoWhite;
      btnDeleteRole.FlatAppearance.MouseDownBackColor = Color.Black;
      btnDeleteRole.FlatStyle = FlatStyle.Popup;
      btnDeleteRole.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
      btnDeleteRole.Location = new Point(720, 12);
      btnDeleteRole.Name = "btnDeleteRole";
      btnDeleteRole.CenterText = true;
      btnDeleteRole.IsPrimary = false;
      btnDeleteRole.IsLight = false;
      btnDeleteRole.IsDanger = true;
      btnDeleteRole.ForeColor = RockTheme.Danger;
      btnDeleteRole.Size = new Size(200, 48);
      btnDeleteRole.TabIndex = 214;
      btnDeleteRole.Text = Strings.RoleManager_btnDeleteRole_Text;
      btnDeleteRole.UseVisualStyleBackColor = false;

      // btnEditRole
      btnEditRole.BackColor = Color.WhiteSmoke;
      btnEditRole.FlatStyle = FlatStyle.Popup;
      btnEditRole.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
      btnEditRole.Location = new Point(508, 12);
      btnEditRole.Name = "btnEditRole";
      btnEditRole.CenterText = true;
      btnEditRole.IsLight = true;
      btnEditRole.ForeColor = RockTheme.Header;
      btnEditRole.Size = new Size(200, 48);
      btnEditRole.TabIndex = 213;
      btnEditRole.Text = Strings.RoleManager_btnEditRole_Text;
      btnEditRole.UseVisualStyleBackColor = false;

      // btnNewRole
      btnNewRole.BackColor = Color.WhiteSmoke;
      btnNewRole.FlatStyle = FlatStyle.Popup;
      btnNewRole.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
      btnNewRole.Location = new Point(296, 12);
      btnNewRole.Name = "btnNewRole";
      btnNewRole.CenterText = true;
      btnNewRole.IsLight = true;
      btnNewRole.ForeColor = RockTheme.Header;
      btnNewRole.Size = new Size(200, 48);
      btnNewRole.TabIndex = 212;
      btnNewRole.Text = Strings.RoleManager_btnNewRole_Text;
      btnNewRole.UseVisualStyleBackColor = false;

      // ButtonModuleHelp
      ButtonModuleHelp.BackColor = Color.WhiteSmoke;
      ButtonModuleHelp.FlatAppearance.BorderSize = 0;
      ButtonModuleHelp.FlatStyle = FlatStyle.Flat;
      ButtonModuleHelp.Location = new Point(932, 12);
      ButtonModuleHelp.Name = "ButtonModuleHelp";
      ButtonModuleHelp.CenterText = true;
      ButtonModuleHelp.IsPrimary = false;
      ButtonModuleHelp.IsLight = false;
      ButtonModuleHelp.IsDanger = true;
      ButtonModuleHelp.ForeColor = RockTheme.Danger;
      ButtonModuleHelp.AccessibleName = Strings.RoleManager_ButtonModuleHelp_AccessibleName;
      ButtonModuleHelp.Text = Strings.RoleManager_ButtonModuleHelp_Text;
      ButtonModuleHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
      ButtonModuleHelp.Size = new Size(120, 48);
      ButtonModuleHelp.TabIndex = 215;
      ButtonModuleHelp.TabStop = false;
      ButtonModuleHelp.UseVisualStyleBackColor = false;
      ButtonModuleHelp.Click += ButtonModuleHelp_Click;

      // RockHeaderBar
      RockHeaderBar.BackColor = RockTheme.Header;
      RockHeaderBar.Controls.Add(LabelBrand);
      RockHeaderBar.Controls.Add(LabelPageTitle);
      RockHeaderBar.Dock = DockStyle.Top;
      RockHeaderBar.ForeColor = RockTheme.HeaderText;
      RockHeaderBar.Location = new Point(0, 0);
      RockHeaderBar.Name = "RockHeaderBar";
      RockHeaderBar.Size = new Size(1240, 64);
      RockHeaderBar.TabIndex = 0;

      // LabelBrand
      LabelBrand.BackColor = RockTheme.Header;
      LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
      LabelBrand.ForeColor = RockTheme.HeaderText;
      LabelBrand.Location = new Point(20, 16);
      LabelBrand.Name = "LabelBrand";
      LabelBrand.Size = new Size(220, 32);
      LabelBrand.TabIndex = 0;
      LabelBrand.Text = Strings.RoleManager_LabelBrand_Text;
      LabelBrand.TextAlign = ContentAlignment.MiddleLeft;

      // LabelPageTitle
      LabelPageTitle.BackColor = RockTheme.Header;
      LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
      LabelPageTitle.ForeColor = RockTheme.HeaderText;
      LabelPageTitle.Location = new Point(250, 14);
      LabelPageTitle.Name = "LabelPageTitle";
      LabelPageTitle.Size = new Size(970, 36);
      LabelPageTitle.TabIndex = 1;
      LabelPageTitle.Text = Strings.RoleManager_LabelPageTitle_Text;
      LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

      // PanelBody
      PanelBody.BackColor = RockTheme.Page;
      PanelBody.Dock = DockStyle.Fill;
      PanelBody.Location = new Point(0, 64);
      PanelBody.Name = "PanelBody";
      PanelBody.Size = new Size(1240, 872);
      PanelBody.TabIndex = 1;

      // FormRoleManager
      AutoScaleDimensions = new SizeF(96F, 96F);
      AutoScaleMode = AutoScaleMode.Dpi;
      BackColor = RockTheme.Page;
      ClientSize = new Size(1240, 1008);
      PanelBody.Controls.Add(pnlEdit);
      PanelBody.Controls.Add(dgvRoles);

      // RockBottomBar
      RockBottomBar.BackColor = RockTheme.Header;
      RockBottomBar.Dock = DockStyle.Bottom;
      RockBottomBar.ForeColor = RockTheme.HeaderText;
      RockBottomBar.Location = new Point(0, 936);
      RockBottomBar.Name = "RockBottomBar";
      RockBottomBar.Controls.Add(ButtonClose);
      RockBottomBar.Controls.Add(btnDeleteRole);
      RockBottomBar.Controls.Add(btnEditRole);
      RockBottomBar.Controls.Add(btnNewRole);
      RockBottomBar.Controls.Add(ButtonModuleHelp);
      RockBottomBar.Size = new Size(1240, 72);
      RockBottomBar.TabIndex = 2;

      // ButtonClose
      ButtonClose.BackColor = RockTheme.Header;
      ButtonClose.CenterText = true;
      ButtonClose.DialogResult = DialogResult.Cancel;
      ButtonClose.FlatStyle = FlatStyle.Flat;
      ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
      ButtonClose.ForeColor = RockTheme.Header;
      ButtonClose.IsLight = true;
      ButtonClose.Location = new Point(1064, 12);
      ButtonClose.Name = "ButtonClose";
      ButtonClose.Size = new Size(160, 48);
      ButtonClose.TabIndex = 216;
      ButtonClose.Text = Strings.RoleManager_ButtonClose_Text;
      ButtonClose.UseVisualStyleBackColor = false;
      ButtonClose.Click += ButtonClose_Click;

      Controls.Add(PanelBody);
      Controls.Add(RockBottomBar);
      Controls.Add(RockHeaderBar);
      CancelButton = ButtonClose;
      ActiveControl = btnNewRole;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      ShowIcon = false;
      MaximizeBox = false;
      MinimizeBox = false;
      StartPosition = FormStartPosition.CenterParent;
      TopMost = true;
      Name = "FormRoleManager";
      Text = Strings.RoleManager_Form_Text;
      ((System.ComponentModel.ISupportInitialize)dgvRoles).EndInit();
      PanelCheckboxesModules.ResumeLayout(false);
      PanelCheckboxesModules.PerformLayout();
      pnlEdit.ResumeLayout(false);
      pnlEdit.PerformLayout();
      RockHeaderBar.ResumeLayout(false);
      PanelBody.ResumeLayout(false);
      RockBottomBar.ResumeLayout(false);
      ResumeLayout(false);
    }

    // Purpose: Give one designer module box its font, place, name, tag and caption.
    private static void SetUpModuleBox(CheckBox box, string tag, string text, int x, int y, int tabIndex)
    {
      // Sized and styled like the code-built toggles, so both sit in the same two-column grid.
      box.AutoSize = false;
      box.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
      box.Location = new Point(x, y);
      // The name adds a CheckBoxModule prefix; for example, Finance gives CheckBoxModuleFinance.
      box.Name = "CheckBoxModule" + tag;
      box.TabIndex = tabIndex;
      // The bare key in Tag is what Save writes and what FindModuleBox matches.
      box.Tag = tag;
      box.Text = text;
      box.Size = new Size(340, 56);
    }

    #endregion

    #region ## Screen construction

    // Purpose: Stack a button and a panel under each one and record how to show them.
    // Coverage: run: The guide's role setup flow
    private void InstallScreenSections()
    {
      // PanelCheckboxesModules keeps its boxes, but they move under each screen
      // instead of all sitting in one long list.
      PanelCheckboxesModules.Visible = false;

      // Takes the hidden panel's place and size, so the rest of the edit layout is unchanged.
      _screenPanel = new Panel
      {
        Name = "PanelScreenAccess",
        Location = PanelCheckboxesModules.Location,
        Size = PanelCheckboxesModules.Size,
        AutoScroll = true,
        BorderStyle = BorderStyle.FixedSingle,
        BackColor = RockTheme.Page
      };
      pnlEdit.Controls.Add(_screenPanel);
      // Brought to the front within pnlEdit so it draws above the hidden panel.
      _screenPanel.BringToFront();

      // A note at the top; RelayoutSections starts the sections at 64, just below its 8 + 48.
      var labelImplied = new Label
      {
        Name = "LabelScreenAccessImplies",
        AutoSize = false,
        Location = new Point(8, 8),
        Size = new Size(_screenPanel.Width - 32, 48),
        Font = new Font("Segoe UI", 12F),
        Text = Strings.Get("ScreenAccess_Implies")
      };
      _screenPanel.Controls.Add(labelImplied);

      // One section per screen, in map order; each claims its boxes out of the module panel as it
      // is built.
      foreach (Security.AppScreen screen in Security.ScreenAccessMap.Screens)
      {
        AddSection(screen);
      }

      // Only the first section starts open; with no screens, nothing opens.
      if (_sections.Count > 0)
      {
        _sections[0].Open = true;
      }
      RelayoutSections();
    }

    // Purpose: A titlebar for one screen and, underneath it, the panel its four-level setting and boxes are put in. Clicking the bar opens or shuts the panel, so only the screen being set up is on the screen at once -- the same idea as the accordions used elsewhere.
    private void AddSection(Security.AppScreen screen)
    {
      // The ! holds because InstallScreenSections sets the panel before any section is added.
      var header = new RockPillButton
      {
        Name = "ButtonScreen_" + screen.Key,
        Size = new Size(_screenPanel!.Width - 32, 48),
        Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular,
            GraphicsUnit.Pixel),
        CenterText = true,
        IsLight = true,
        ForeColor = RockTheme.Header,
        Text = Strings.Get(screen.TitleKey)
      };
      LorleVelToolTips.Set(header,
          "ScreenSection_ButtonScreen__ToolTip");
      var body = new Panel
      {
        Name = "PanelScreen_" + screen.Key,
        Width = _screenPanel.Width - 32,
        BackColor = RockTheme.Page
      };
      var section = new ScreenSection { Key = screen.Key, Header = header, Body = body };
      // The closure captures this section, so each header toggles only its own body.
      header.Click += (_, _) =>
      {
        section.Open = !section.Open;
        RelayoutSections();
      };
      _screenPanel.Controls.Add(header);
      _screenPanel.Controls.Add(body);
      _sections.Add(section);

      // Four level toggles in two columns at rows 8 and 68; the extra boxes start below them at
      // 132.
      AddLevelToggle(section, body, Security.ScreenAccessLevel.View,
          "ScreenAccess_LevelView", 8, 8);
      AddLevelToggle(section, body, Security.ScreenAccessLevel.EmailPrint,
          "ScreenAccess_LevelEmail", 360, 8);
      AddLevelToggle(section, body, Security.ScreenAccessLevel.CreateEdit,
          "ScreenAccess_LevelEdit", 8, 68);
      AddLevelToggle(section, body, Security.ScreenAccessLevel.Send,
          "ScreenAccess_LevelSend", 360, 68);

      int boxY = 132;
      foreach (string key in screen.Extras)
      {
        // A key with no matching box, or whose box an earlier screen already moved, is skipped.
        CheckBox? box = FindModuleBox(key);
        if (box == null)
        {
          continue;
        }
        // Reparenting removes the box from the module panel; its Tag, handler and checked state go
        // with it.
        box.Parent = body;
        box.Location = new Point(8, boxY);
        // Full width now that the elevated settings no longer sit beside it.
        box.Width = Math.Max(box.Width, 680);
        // Each extra takes 60 pixels: with two extras the boxes sit at 132 and 192, and boxY ends
        // at 252.
        boxY += 60;
      }

      if (screen.Key == "MediaLibrary")
      {
        var labelRestricted = new Label
        {
          Name = "LabelRestrictedDocuments",
          AutoSize = false,
          Location = new Point(8, boxY),
          Size = new Size(body.Width - 16, 72),
          Font = new Font("Segoe UI", 12F),
          Text = Strings.Get("ScreenAccess_RestrictedNote")
        };
        body.Controls.Add(labelRestricted);
        boxY += 80;
      }

      // In that example the body is 260 high; the Media Library note adds 80 more.
      body.Height = boxY + 8;
    }

    // Purpose: One four-level toggle inside a screen's panel; changing it updates that screen's setting rather than being a separate permission.
    private void AddLevelToggle(
        ScreenSection section,
        Panel body,
        Security.ScreenAccessLevel level,
        string textKey,
        int x,
        int y)
    {
      // Named by screen key and level, for example ScreenLevel_Members_View.
      var box = new RockToggle
      {
        Name = "ScreenLevel_" + section.Key + "_" + level,
        // Marked so the code that reads permission boxes by tag skips it.
        Tag = "level:" + section.Key,
        Location = new Point(x, y),
        Size = new Size(340, 56),
        Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular,
            GraphicsUnit.Pixel),
        Text = Strings.Get(textKey)
      };
      LorleVelToolTips.Set(box,
          "ScreenSection_ScreenLevel__ToolTip");
      box.CheckedChanged += LevelToggleChanged;
      // The map lets LevelToggleChanged recover the screen and level from the sender.
      _levelToggles[box] = (section.Key, level);
      body.Controls.Add(box);
    }

    // Purpose: A four-level toggle was clicked -- update that screen's level to match.
    private void LevelToggleChanged(object? sender, EventArgs e)
    {
      // Changes from ShowLevel or from bulk box setters are ignored, which keeps the handler from
      // running again from inside itself.
      if (_applyingLevels || _applyingFollowUp || !(sender is RockToggle box))
      {
        return;
      }
      // A sender that is not in the map is not a level toggle.
      if (!_levelToggles.TryGetValue(box, out (string Key, Security.ScreenAccessLevel Level) pair))
      {
        return;
      }
      // AfterToggle turns the clicked level and its new checked state into the screen's new level.
      // ShowLevel then redraws all four toggles and the title from it, so they always match
      // _levels.
      _levels[pair.Key] = Security.ScreenAccessMap.AfterToggle(pair.Level, box.Checked);
      ShowLevel(pair.Key);
    }

    // Purpose: Stack the open sections one under another: a closed section is only its button.
    private void RelayoutSections()
    {
      // Does nothing before the sections exist.
      if (_screenPanel == null)
      {
        return;
      }
      // The first header sits at 64. With that section open and its body 260 high, the body goes
      // at 116 and the next header at 384. A closed section takes 52: a 48 button and a 4 gap.
      int top = 64;
      // 32 less than the client width, the same margin used when the sections were built.
      int width = _screenPanel.ClientSize.Width - 32;
      foreach (ScreenSection section in _sections)
      {
        section.Header.Location = new Point(8, top);
        section.Header.Width = width;
        top += 52;
        section.Body.Visible = section.Open;
        if (section.Open)
        {
          section.Body.Location = new Point(8, top);
          section.Body.Width = width;
          top += section.Body.Height + 8;
        }
      }
      // The scroll extent follows the stack height, so the panel scrolls exactly as far as the
      // last section.
      _screenPanel.AutoScrollMinSize = new Size(0, top + 8);
    }

    // Purpose: Find an existing module checkbox by its Tag so it can be moved into a screen section.
    private CheckBox? FindModuleBox(string key)
    {
      // Searches only the module panel, so a box already moved into a section is not found again;
      // tags are compared case-insensitively.
      foreach (CheckBox box in PanelCheckboxesModules.Controls.OfType<CheckBox>())
      {
        if (box.Tag is string tag
            && string.Equals(tag, key, StringComparison.OrdinalIgnoreCase))
        {
          return box;
        }
      }
      return null;
    }

    #endregion

    #region ## Screen access levels

    // Purpose: Every permission box on the form, whichever screen section it sits in.
    private IEnumerable<CheckBox> AllPermissionBoxes()
    {
      // Yields the boxes still in the module panel first, then the boxes one level down inside
      // each child of the screen panel, which are the section bodies. Level toggles are included,
      // and callers skip them by their level: tag.
      foreach (CheckBox box in PanelCheckboxesModules.Controls.OfType<CheckBox>())
      {
        yield return box;
      }
      // Before the sections exist, only the module panel's boxes are yielded.
      if (_screenPanel == null)
      {
        yield break;
      }
      foreach (System.Windows.Forms.Control item in _screenPanel.Controls)
      {
        foreach (CheckBox box in item.Controls.OfType<CheckBox>())
        {
          yield return box;
        }
      }
    }

    // Purpose: Lock the role name and the administrator setting while the guest role is open.
    private void SetGuestChrome(bool guest)
    {
      // Unlocking only restores editing; the name and admin box keep their values.
      txtRoleName.ReadOnly = guest;
      chkIsAdmin.Enabled = !guest;
      if (!guest)
      {
        return;
      }
      // These assignments raise RoleIdentityChanged, since the flag is not held here.
      chkIsAdmin.Checked = false;
      txtRoleName.Text = Strings.Get("ScreenAccess_GuestName");
    }

    // Purpose: Load a role's four-level settings, migrating an older role first so the old role shows the same access it had.
    private void BindScreenLevels(int roleId)
    {
      // An administrator always gets Send on every screen, and stored levels are not read.
      if (chkIsAdmin.Checked)
      {
        ForceAdministratorLevels();
        return;
      }

      Dictionary<string, bool> flags = ReadFlags();

      // Id 0 stands for a role that is not saved yet and reads nothing.
      Dictionary<string, Security.ScreenAccessLevel> read =
          roleId > 0
              ? _rolesDb.GetScreenAccess(roleId)
              : new Dictionary<string, Security.ScreenAccessLevel>();
      // With no stored levels, the levels are derived from the current box states, so the boxes
      // must be loaded before this call.
      Dictionary<string, Security.ScreenAccessLevel> shown =
          read.Count > 0
              ? read
              : Security.ScreenAccessMap.Migrate(flags, isAdmin: false);

      // The guest role is clipped to its ceiling on load as well as on save.
      if (_editingRole.HasValue
          && Security.ScreenAccessMap.IsGuestName(_editingRole.Value.Name))
      {
        shown = Security.ScreenAccessMap.CapGuest(shown);
      }

      // Copied into _levels rather than replacing it, so the case-insensitive comparer is kept.
      _levels.Clear();
      foreach (KeyValuePair<string, Security.ScreenAccessLevel> pair in shown)
      {
        _levels[pair.Key] = pair.Value;
      }
      ShowAllLevels();
    }

    // Purpose: An administrator role keeps the long-standing everything-on behaviour even though the screens are now chosen one at a time.
    private void ForceAdministratorLevels()
    {
      // Old levels are cleared and every screen set to Send, then pushed onto the toggles, titles
      // and permission boxes.
      _levels.Clear();
      foreach (KeyValuePair<string, Security.ScreenAccessLevel> pair in
          Security.ScreenAccessMap.All(Security.ScreenAccessLevel.Send))
      {
        _levels[pair.Key] = pair.Value;
      }
      ShowAllLevels();
      // The boxes are set here so they already match what Save will write.
      ApplyScreenLevelsToBoxes();
    }

    // Purpose: Put every screen's level onto the form -- both the level toggles and the section titles, which have to match the saved settings the first time the form is opened.
    private void ShowAllLevels()
    {
      foreach (Security.AppScreen screen in Security.ScreenAccessMap.Screens)
      {
        // Every known screen is redrawn, including screens with no entry, which show as None.
        ShowLevel(screen.Key);
      }
      RelayoutSections();
    }

    // Purpose: Set one screen's four toggles and its own title from its current level -- used both when the form is opened and after a toggle changes.
    private void ShowLevel(string key)
    {
      // A screen with no entry shows as None.
      if (!_levels.TryGetValue(key, out Security.ScreenAccessLevel level))
      {
        level = Security.ScreenAccessLevel.None;
      }
      _applyingLevels = true;
      try
      {
        foreach (KeyValuePair<RockToggle, (string Key, Security.ScreenAccessLevel Level)> pair
            in _levelToggles)
        {
          if (string.Equals(pair.Value.Key, key, StringComparison.OrdinalIgnoreCase))
          {
            // A toggle is on when the screen's level allows that toggle's level, and all four are
            // locked while administrator is ticked.
            pair.Key.Checked = Security.ScreenAccessMap.Allows(level, pair.Value.Level);
            pair.Key.Enabled = !chkIsAdmin.Checked;
          }
        }
      }
      finally
      {
        _applyingLevels = false;
      }

      ScreenSection? section = _sections.FirstOrDefault(item =>
          string.Equals(item.Key, key, StringComparison.OrdinalIgnoreCase));
      if (section == null)
      {
        return;
      }
      Security.AppScreen? screen = Security.ScreenAccessMap.Find(key);
      // Falls back to the raw key when the map does not know the screen.
      string title = screen == null ? key : Strings.Get(screen.TitleKey);
      // The title reads as the screen title, a dash and the level caption, such as the View
      // caption for a screen set to View.
      section.Header.Text = title + " — " + LevelCaption(level);
    }

    // Purpose: The plain words for a level, for the screen title.
    private static string LevelCaption(Security.ScreenAccessLevel level)
    {
      // Any level not listed, None included, gets the None caption.
      switch (level)
      {
        case Security.ScreenAccessLevel.View:
          return Strings.Get("ScreenAccess_LevelView");
        case Security.ScreenAccessLevel.EmailPrint:
          return Strings.Get("ScreenAccess_LevelEmail");
        case Security.ScreenAccessLevel.CreateEdit:
          return Strings.Get("ScreenAccess_LevelEdit");
        case Security.ScreenAccessLevel.Send:
          return Strings.Get("ScreenAccess_LevelSend");
        default:
          return Strings.Get("ScreenAccess_LevelNone");
      }
    }

    // Purpose: Tick or clear every box a screen's current level allows, without writing the database -- used when an administrator is ticked so the boxes match what will be saved, and by Save.
    private void ApplyScreenLevelsToBoxes()
    {
      // Merge combines the current box flags with the levels. Only keys it returns are written,
      // and every other box keeps its state.
      Dictionary<string, bool> merged = Security.ScreenAccessMap.Merge(ReadFlags(), CurrentScreenLevels());
      // Held so these writes do not mark families touched or reach the level handler.
      _applyingFollowUp = true;
      try
      {
        foreach (CheckBox box in AllPermissionBoxes())
        {
          if (box.Tag is string key && !key.StartsWith("level:", StringComparison.Ordinal)
              && merged.TryGetValue(key, out bool on))
          {
            box.Checked = on;
          }
        }
      }
      finally
      {
        _applyingFollowUp = false;
      }
    }

    // Purpose: Gather each screen's level setting from the form.
    private Dictionary<string, Security.ScreenAccessLevel> CurrentScreenLevels()
    {
      // Administrator overrides whatever _levels holds.
      if (chkIsAdmin.Checked)
      {
        return Security.ScreenAccessMap.All(Security.ScreenAccessLevel.Send);
      }

      var gathered = new Dictionary<string, Security.ScreenAccessLevel>(StringComparer.OrdinalIgnoreCase);
      // Every known screen gets an entry, so a screen never set is saved as None rather than left
      // out.
      foreach (Security.AppScreen screen in Security.ScreenAccessMap.Screens)
      {
        gathered[screen.Key] = _levels.TryGetValue(screen.Key, out Security.ScreenAccessLevel level)
            ? level
            : Security.ScreenAccessLevel.None;
      }
      // The guest role is clipped here too, so the saved levels never exceed the guest ceiling.
      if (_editingRole.HasValue
          && Security.ScreenAccessMap.IsGuestName(_editingRole.Value.Name))
      {
        return Security.ScreenAccessMap.CapGuest(gathered);
      }
      return gathered;
    }

    // Purpose: Clip the guest role to the allowed ceiling and refresh the form.
    private void ApplyGuestCap()
    {
      // The capped result is copied back into _levels to keep its comparer, and then the form is
      // redrawn.
      Dictionary<string, Security.ScreenAccessLevel> capped = Security.ScreenAccessMap.CapGuest(_levels);
      _levels.Clear();
      foreach (KeyValuePair<string, Security.ScreenAccessLevel> pair in capped)
      {
        _levels[pair.Key] = pair.Value;
      }
      ShowAllLevels();
    }

    /// <summary>
    /// Snapshot of every permission box by key, level toggles excluded, compared
    /// case-insensitively; if two boxes share a key, the later one wins. It feeds level migration
    /// and Merge.
    /// </summary>
    private Dictionary<string, bool> ReadFlags()
    {
      var flags = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
      foreach (CheckBox box in AllPermissionBoxes())
      {
        if (box.Tag is string key && !key.StartsWith("level:", StringComparison.Ordinal))
        {
          flags[key] = box.Checked;
        }
      }
      return flags;
    }

    // Purpose: One screen's section on the role form -- a button to open it and the panel behind it.
    private sealed class ScreenSection
    {
      public string Key = string.Empty;
      /// <summary>
      /// Header and Body are set by AddSection when the section is created.
      /// </summary>
      public RockPillButton Header = null!;
      public Panel Body = null!;
      /// <summary>
      /// Decides whether RelayoutSections shows and stacks the body.
      /// </summary>
      public bool Open;
    }

    #endregion

  }
}
