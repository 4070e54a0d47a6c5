/*
 * Runs the notification group screen. One shared window lists stored groups by name, fills the
 * edit fields from the selected group, and saves, deletes, links or turns a group into a team
 * through NotificationsDatabase and TeamsDatabase. The group list's selection drives most of the
 * screen: its SelectedIndexChanged handler rereads the stored record, rebuilds the linked-team
 * list and recomputes whether Make Team is enabled, and most actions end by rebuilding that list.
 * The linked-team combo shares state with its handler through _linkedTeamId, the last link
 * applied, and _loadingLink, which marks selection changes made by code. Read-only mode, set by
 * SetTeamsViewOnly on each opening, disables the link combo and Make Team and makes Save and
 * Delete refuse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo.Forms
{
    /// <summary>
    /// A modal form kept as one shared instance, so its fields and selections carry over between
    /// showings; access-dependent state is refreshed by SetTeamsViewOnly and the Shown handler
    /// rather than by a new form.
    /// </summary>
    public class FormNotificationGroups : Form
    {
        /// <summary>
        /// Backing field for Instance; replaced only when null or disposed, and read by
        /// HasLiveInstance without creating a form.
        /// </summary>
        private static FormNotificationGroups? _instance;
        /// <summary>
        /// True while the screen is in read-only Teams mode; Save and Delete refuse, and the Make
        /// Team button and link combo are disabled, while it holds.
        /// </summary>
        private bool _teamsViewOnly;
        /// <summary>
        /// Set while code changes ComboBoxLinkedTeam's selection, so the link handler returns at
        /// once instead of prompting or writing a link.
        /// </summary>
        private bool _loadingLink;
        /// <summary>
        /// Team id of the link last loaded or applied for the selected group, 0 for none; the link
        /// handler compares each new choice with it and RevertLinkSelection returns the combo to
        /// it.
        /// </summary>
        private int _linkedTeamId;
        /// <summary>
        /// Sample prayer window made by the screenshot handler, held so the next run can retire it
        /// before making another.
        /// </summary>
        private FormClassGroupPrayer? _screenshotPrayer;
        /// <summary>
        /// Records the read-only changes applied to this form so Restore can undo them.
        /// </summary>
        private readonly TeamsEditAccess.ViewOnlyChange _teamsView = new TeamsEditAccess.ViewOnlyChange();

        // Summary behind the (?) button on this screen: group naming, the
        // member-Area switches, the website posts, the linked team, and the
        // buttons that blank, move between windows, and put text on screen.
        private const string NotificationGroupsHelpText =
            "Notification Groups\r\n\r\n" +
            "Group Name and Description are what you see under Group Selection on Notifications. Active means the group can be used. Creation Date is filled when the group is saved. All Groups is the list.\r\n\r\n" +
            "Type a name and description, then Save Group. Choose a group in the list to update it.\r\n\r\n" +
            "Delete Group removes the selected group. If people are subscribed, LorleVel™ also tells you it will remove those subscriptions.\r\n\r\n" +
            "Meets and Where are shown on the private group page when you type them. Leave either one blank when it is not stored.\r\n\r\n" +
            "Show in member browse lists this group in the Member Area. It starts off. Open for new members starts on. Turn it off and the group is closed. Spots is how many people the group holds. Leave Spots blank for no limit. When no spots are left, the group is closed. Ask to join waits in Approval Queue. Approve adds the person and emails them. Reject declines the request and emails them.\r\n\r\n" +
            "Manage Associations opens Manage Group Subscriptions for the selected group. Check Email, SMS, and Voice for each person. Leader marks a member who can post on the website. Save on that screen stores the list.\r\n\r\n" +
            "Website posts lists updates leaders posted. Remove post takes one update off the website.\r\n\r\n" +
            "Linked team is None or a team. None keeps this group's own member list. A team means this group uses that roster. The own list stays saved and is not edited. Changing the roster changes who this group reaches. Changing this group does not change the team.\r\n\r\n" +
            "Choose None to stand alone again. Keep the current members as this group's own list starts checked. Clear it to use the list from before the link.\r\n\r\n" +
            "Make a team from this group creates a new team and copies the people once. Keep the original group is checked. Link this group to the new team is checked. Clear the link and the group keeps its own list. Clear Keep the original group to remove the group after the team is created.\r\n\r\n" +
            "Clear Form blanks this screen. Close returns to Notifications. Virtual Keyboard types into the field that has focus.\r\n\r\n" +
            "Prayer Requests opens the prayer requests for the selected group. A request stays off the list until a leader, staff, or an administrator presses Approve. Print the handout leaves private requests off until that switch is turned off.\r\n\r\n" +
            "Canvass streets opens Neighborhood canvass. A street can be given to this group, and a leader can split those streets among teams.";

        /// <summary>
        /// One shared screen is kept and is recreated after it has been disposed.
        /// </summary>
        public static FormNotificationGroups Instance
        {
            get
            {
                // A disposed form cannot be shown again, so it is replaced by a fresh one, whose
                // constructor loads the group list again.
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new FormNotificationGroups();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Reports whether a usable form exists without creating one, unlike Instance.
        /// </summary>
        public static bool HasLiveInstance => _instance != null && !_instance.IsDisposed;

        /// <summary>
        /// Returns Cancel without opening when Notifications access is refused. Without a live busy
        /// button or a Form owner, the screen is shown directly without the opening feedback.
        /// </summary>
        public static DialogResult ShowForCurrentUser(IWin32Window owner, Button? busyButton = null, bool viewOnly = false)
        {
            // Access is checked before Instance is touched, so a refused user never causes the
            // form to be built.
            if (!UserContext.RequireAccess("Notifications"))
            {
                return DialogResult.Cancel;
            }

            // Read-only mode is applied to the shared form on every call, so a view-only opening
            // never inherits edit mode from an earlier showing, or the reverse.
            Instance.SetTeamsViewOnly(viewOnly);
            bool openNow = !HasLiveInstance;

            if (busyButton == null || busyButton.IsDisposed || owner is not Form parent)
            {
                return OwnedDialog.ShowDialogInFront(owner, Instance);
            }

            DialogResult result = DialogResult.Cancel;
            // The factory hands back the shared form and the callback shows it modally; result
            // stays Cancel unless the callback runs and records the dialog's answer.
            OpeningFeedback.Run(parent, busyButton, () => Instance, form =>
            {
                result = OwnedDialog.ShowDialogInFront(owner, form);
            }, openNow, true);
            return result;
        }

        public FormNotificationGroups()
        {
            InitializeComponent();
            // The three buttons below are built in code and placed at y 68 of the bottom bar,
            // beneath the designer's buttons at y 12.
            var buttonSignupPages = new RockPillButton
            {
                Name = "ButtonSignupPages",
                Text = Strings.Get("Signup_ButtonOpen"),
                Location = new System.Drawing.Point(16, 68),
                Size = new System.Drawing.Size(420, 48),
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0)
            };
            LorleVelToolTips.Set(buttonSignupPages, "NotificationGroups_ButtonSignupPages_ToolTip");
            // Signup pages open through OwnedDialog.Show rather than ShowDialogInFront, with a new
            // FormSignupPages on each click.
            buttonSignupPages.Click += (_, _) => OwnedDialog.Show(this, new FormSignupPages());
            RockBottomBar.Controls.Add(buttonSignupPages);

            // Prayer Requests: each group can have its own prayer section on the
            // website. A leader pulls up one group's current requests here.
            var buttonGroupPrayerList = new RockPillButton
            {
                Name = "ButtonGroupPrayerList",
                Text = Strings.Get("ClassPrayer_Button"),
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0),
                Location = new System.Drawing.Point(450, 68),
                Size = new System.Drawing.Size(280, 48)
            };
            LorleVelToolTips.Set(buttonGroupPrayerList, "NotificationGroups_ButtonGroupPrayerList_ToolTip");
            // OpenGroupPrayerList checks the selection and stored id on each click, so this button
            // has no enabled state to keep in step with the list.
            buttonGroupPrayerList.Click += (_, _) => OpenGroupPrayerList();
            RockBottomBar.Controls.Add(buttonGroupPrayerList);

            var buttonCanvassStreets = new RockPillButton
            {
                Name = "ButtonCanvassStreets",
                Text = Strings.Get("Canvass_ButtonGroups"),
                Location = new System.Drawing.Point(744, 68),
                Size = new System.Drawing.Size(270, 48),
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point)
            };
            // Only the owner is passed; the selected group is not handed to the canvass screen.
            buttonCanvassStreets.Click += (_, _) => FormCanvass.ShowForChurch(this);
            LorleVelToolTips.Set(buttonCanvassStreets, "Canvass_ButtonGroups_ToolTip");
            RockBottomBar.Controls.Add(buttonCanvassStreets);

            // The three extra actions make the bar two rows deep.
            RockBottomBar.Height = 128;

            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // The button state is worked out again when the screen is shown, because access can
            // change between openings of the shared instance.
            Shown += (_, _) => ApplyMakeTeamButton();
            // Clearing blanks the fields, but the reload that follows the table creation selects
            // the first group again, so a new screen opens on the first group name rather than an
            // empty form.
            ClearFormNotificationGroups();
            NotificationsDatabase.Instance.CreateNotificationTables();
            LoadNotificationGroupsIntoComboBox();
            SetCheckBoxGroupActiveBackgroundImage();
        }

        /// <summary>
        /// Restore runs first so that repeated calls do not stack the read-only changes, and
        /// switching back to edit mode undoes them.
        /// </summary>
        public void SetTeamsViewOnly(bool viewOnly)
        {
            // Without this Restore, a second Apply would record already read-only controls as the
            // state to go back to.
            _teamsView.Restore();
            _teamsViewOnly = viewOnly;
            TeamsEditAccess.ShowHeaderNote(RockHeaderBar, viewOnly);
            if (viewOnly)
            {
                _teamsView.Apply(this);
            }

            // Only Make Team is recomputed here; the link combo's Enabled is set from
            // _teamsViewOnly the next time FillLinkedTeams runs.
            ApplyMakeTeamButton();
        }

        /// <summary>
        /// The list is reloaded first because the reload selects the first group and fills the
        /// fields. Setting the index to -1 afterwards, and then blanking the fields, leaves an
        /// empty form.
        /// </summary>
        private void ClearFormNotificationGroups()
        {
            // The designer starts this toggle checked; clearing turns it off, so a new group is
            // saved inactive unless the user turns it on.
            CheckBoxGroupActive.Checked = false;
            LoadNotificationGroupsIntoComboBox();
            // The -1 selection fires SelectedIndexChanged, which resets the linked team to None.
            ComboBoxAllGroups.SelectedIndex = -1;
            TextBoxGroupDescription.Text = string.Empty;
            TextBoxGroupCreationDate.Text = string.Empty;
            TextBoxMeetingWhen.Text = string.Empty;
            TextBoxMeetingWhere.Text = string.Empty;
            ToggleShowInBrowse.Checked = false;
            // These defaults match a new group: hidden from browse and open for joining.
            ToggleOpenForJoin.Checked = true;
            TextBoxSpots.Text = string.Empty;
            TextBoxGroupName.Text = string.Empty;
        }

        private void LoadNotificationGroupsIntoComboBox()
        {
            // Items are cleared first so a repeated load does not list names twice.
            ComboBoxAllGroups.Items.Clear();
            // Names come back as plain strings; every later lookup finds the stored record again
            // by this name text.
            List<string> groups = NotificationsDatabase.Instance.ReturnAllGroups();
            foreach (var group in groups)
            {
                ComboBoxAllGroups.Items.Add(group);
            }
            // Turning Sorted on after the items are added sorts them, so index 0 is the first name
            // alphabetically.
            ComboBoxAllGroups.Sorted = true;
            if (ComboBoxAllGroups.Items.Count > 0)
            {
                // Setting index 0 raises SelectedIndexChanged, which fills the fields once; with
                // groups present the direct call below fills them a second time.
                ComboBoxAllGroups.SelectedIndex = 0;
            }
            // Called directly as well because an empty list never fires SelectedIndexChanged, and
            // the link combo and Make Team button still need to be reset.
            PopulateControlsWithSelectedGroup();
        }

        private void PopulateControlsWithSelectedGroup()
        {
            // With no selection or a failed lookup the edit fields are left as they are; only the
            // link combo is reset to None.
            if (ComboBoxAllGroups.SelectedItem != null)
            {
                string selectedGroup = ComboBoxAllGroups.SelectedItem.ToString()!;
                // Goes through GetSelectedGroupFromDatabase, so a lookup error shows a message and
                // falls to the else branch.
                NotificationsDatabase.NotificationGroup? group = GetSelectedGroupFromDatabase(selectedGroup);
                if (group != null)
                {
                    TextBoxGroupName.Text = group.Value.GroupName;
                    TextBoxGroupDescription.Text = group.Value.Description ?? string.Empty;
                    // CreatedAt is shown as, for example, 2024-03-05 14:07:09. When there is no
                    // date the box is blank.
                    TextBoxGroupCreationDate.Text = group.Value.CreatedAt?.ToString("yyyy-MM-dd HH:mm:ss") ?? string.Empty;
                    TextBoxMeetingWhen.Text = group.Value.MeetingWhen ?? string.Empty;
                    TextBoxMeetingWhere.Text = group.Value.MeetingWhere ?? string.Empty;
                    // Setting Checked raises CheckedChanged only when the value changes; the
                    // explicit image call below covers the unchanged case.
                    CheckBoxGroupActive.Checked = group.Value.IsActive;
                    ToggleShowInBrowse.Checked = group.Value.ShowInBrowse;
                    ToggleOpenForJoin.Checked = group.Value.OpenForJoin;
                    // A capacity of 0 or less shows as a blank box, which is how no limit is
                    // entered.
                    TextBoxSpots.Text = group.Value.Capacity > 0
                        ? group.Value.Capacity.ToString(System.Globalization.CultureInfo.InvariantCulture)
                        : string.Empty;
                    SetCheckBoxGroupActiveBackgroundImage();
                    // The stored link id is handed on, and FillLinkedTeams decides whether it can
                    // still be shown and sets _linkedTeamId.
                    FillLinkedTeams(group.Value.LinkedTeamId);
                }
                else
                {
                    FillLinkedTeams(0);
                }
            }
            else
            {
                FillLinkedTeams(0);
            }

            // Runs on every path so the button follows the current selection, including no
            // selection.
            ApplyMakeTeamButton();
        }

        private void SaveNotificationGroup()
        {
            // Read-only mode refuses before any field is read or checked.
            if (_teamsViewOnly)
            {
                TeamsEditAccess.Block(this);
                return;
            }

            // Name, description and meeting fields are all trimmed before storing, so a name of
            // only spaces fails the empty check below.
            string groupName = TextBoxGroupName.Text.Trim();
            string description = TextBoxGroupDescription.Text.Trim();
            bool isActive = CheckBoxGroupActive.Checked;

            // Spots is checked before the name, so when both are invalid the user sees the Spots
            // message first.
            if (!GroupJoinRules.TrySpots(TextBoxSpots.Text, out int capacity))
            {
                TextBoxSpots.Focus();
                PrineZoMain.Instance.PromptForResponse("Validation Error", Strings.NotificationGroups_SpotsInvalid, "OK", false, "", "", false, "", false);
                return;
            }

            // Validate the group name
            if (string.IsNullOrEmpty(groupName))
            {
                TextBoxGroupName.Focus();
                PrineZoMain.Instance.PromptForResponse("Validation Error", "Group name cannot be empty. Please enter a valid group name.", "OK", false, "", "", false, "", false);
                return;
            }

            // Create the notification group
            var group = new NotificationsDatabase.NotificationGroup
            {
                GroupName = groupName,
                Description = description,
                IsActive = isActive,
                MeetingWhen = TextBoxMeetingWhen.Text.Trim(),
                MeetingWhere = TextBoxMeetingWhere.Text.Trim(),
                ShowInBrowse = ToggleShowInBrowse.Checked,
                OpenForJoin = ToggleOpenForJoin.Checked,
                Capacity = capacity,
            };

            // Save the notification group
            NotificationsDatabase.Instance.SaveNotificationGroup(group);
            // The list is rebuilt after the save so a new group appears; the rebuild selects the
            // first name, so the saved group is selected again and its fields are shown.
            ComboBoxAllGroups.Items.Clear();
            LoadNotificationGroupsIntoComboBox();
            // FindStringExact matches the trimmed name. Example: saving Youth in a list Adults,
            // Choir, Youth selects index 2, and that selection refills the fields from the stored
            // row; if the name is not found the first group stays selected.
            int saved = ComboBoxAllGroups.FindStringExact(groupName);
            if (saved >= 0) ComboBoxAllGroups.SelectedIndex = saved;
        }

        /// <summary>
        /// Returns null on a lookup error as well as when the group is not found, and shows the
        /// error message to the user.
        /// </summary>
        private NotificationsDatabase.NotificationGroup? GetSelectedGroupFromDatabase(string groupName)
        {
            try
            {
                return NotificationsDatabase.Instance.GetStoredNotificationGroup(groupName);
            }
            catch (Exception ex)
            {
                OwnedDialog.ShowMessage(this, "An error occurred while fetching the group details: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Make Team needs Announcements access, Teams edit rights, a view that is not read-only,
        /// and a selected group. The handler checks these again because the state can change while
        /// the screen is open.
        /// </summary>
        private void ApplyMakeTeamButton()
        {
            // Example: an editor with Announcements access and a group selected gets an enabled
            // button; the same user in a view-only opening, or with an empty list, gets a disabled
            // one.
            ButtonMakeTeam.Enabled = UserContext.CanAccess("Announcements")
                && TeamsEditAccess.CanEdit()
                && !_teamsViewOnly
                && ComboBoxAllGroups.SelectedItem != null;
        }

        private void FillLinkedTeams(int linkedTeamId)
        {
            // Raised while the list is rebuilt so that clearing, adding and reselecting items does
            // not run the link handler and prompt the user.
            _loadingLink = true;
            // None always goes first, at index 0, which is what the SelectedIndex of 0 below
            // picks.
            ComboBoxLinkedTeam.Items.Clear();
            ComboBoxLinkedTeam.Items.Add(new TeamLinkItem(0, Strings.NotificationGroups_LinkedNone_Text));
            // A null result leaves only the None entry.
            List<TeamsDatabase.TeamRecord>? teams = TeamsDatabase.Instance.ListTeams();
            if (teams != null)
            {
                foreach (TeamsDatabase.TeamRecord team in teams)
                {
                    // TeamId 0 is reserved for the None entry, so non-positive ids are dropped. An
                    // inactive team is kept only when it is the one already linked, so a group
                    // linked to a retired team still shows that link.
                    if (team.TeamId <= 0 || !team.Active && team.TeamId != linkedTeamId)
                    {
                        continue;
                    }

                    // Names are trimmed and blank ones skipped, so every listed team has text to
                    // show.
                    string name = (team.Name ?? string.Empty).Trim();
                    if (name.Length == 0)
                    {
                        continue;
                    }

                    ComboBoxLinkedTeam.Items.Add(new TeamLinkItem(team.TeamId, name));
                }
            }

            // _linkedTeamId is set only when the stored id is found in the rebuilt list. A linked
            // team that was skipped or no longer listed shows as None and is tracked as 0.
            _linkedTeamId = 0;
            ComboBoxLinkedTeam.SelectedIndex = 0;
            if (linkedTeamId > 0)
            {
                // Example: teams 4 active Youth, 7 inactive Choir and 9 active with a blank name,
                // with linkedTeamId 7, give None, Youth, Choir with Choir selected and
                // _linkedTeamId 7; with linkedTeamId 9 the blank team is skipped, so None stays
                // selected and _linkedTeamId stays 0.
                for (int i = 0; i < ComboBoxLinkedTeam.Items.Count; i++)
                {
                    if (ComboBoxLinkedTeam.Items[i] is TeamLinkItem item && item.TeamId == linkedTeamId)
                    {
                        ComboBoxLinkedTeam.SelectedIndex = i;
                        _linkedTeamId = linkedTeamId;
                        break;
                    }
                }
            }

            // The combo is enabled only with a group selected, edit rights and edit mode, so user
            // choices reach the handler only when all three hold.
            ComboBoxLinkedTeam.Enabled = ComboBoxAllGroups.SelectedItem != null
                && TeamsEditAccess.CanEdit()
                && !_teamsViewOnly;
            // Cleared only after every selection change above, so none of them reaches the
            // handler.
            _loadingLink = false;
            ApplyLinkHint();
        }

        private void ApplyLinkHint()
        {
            // The hint follows _linkedTeamId, the applied link, not merely the item the combo
            // shows.
            LabelLinkedHint.Text = _linkedTeamId > 0
                ? Strings.NotificationGroups_LinkedHint_Text
                : Strings.NotificationGroups_StandAloneHint_Text;
        }

        private int SelectedLinkId()
        {
            // Returns 0 both for the None item and when nothing is selected.
            return ComboBoxLinkedTeam.SelectedItem is TeamLinkItem item ? item.TeamId : 0;
        }

        /// <summary>
        /// Puts the combo back on the last applied link, or on None when that id is not in the
        /// list. The guard keeps the change from being taken as a new choice.
        /// </summary>
        private void RevertLinkSelection()
        {
            _loadingLink = true;
            ComboBoxLinkedTeam.SelectedIndex = 0;
            for (int i = 0; i < ComboBoxLinkedTeam.Items.Count; i++)
            {
                if (ComboBoxLinkedTeam.Items[i] is TeamLinkItem item && item.TeamId == _linkedTeamId)
                {
                    ComboBoxLinkedTeam.SelectedIndex = i;
                    break;
                }
            }

            _loadingLink = false;
        }

        private void ComboBoxLinkedTeam_SelectedIndexChanged(object? sender, EventArgs e)
        {
            // Ignores selection changes made by code through FillLinkedTeams or
            // RevertLinkSelection.
            if (_loadingLink)
            {
                return;
            }

            // Edit rights are checked on each change, not only when the combo was enabled, and a
            // refusal puts the previous link back.
            if (!TeamsEditAccess.CanEdit())
            {
                TeamsEditAccess.Block(this);
                RevertLinkSelection();
                return;
            }

            int selected = SelectedLinkId();
            // Reselecting the current link is a no-op, and so is the change that a revert itself
            // causes.
            if (selected == _linkedTeamId)
            {
                return;
            }

            // A link needs a selected group. Without one the choice is undone.
            if (ComboBoxAllGroups.SelectedItem == null)
            {
                RevertLinkSelection();
                return;
            }

            // The group is read again from the store because the link is written against its
            // stored id, not the shown fields.
            string selectedGroup = ComboBoxAllGroups.SelectedItem.ToString() ?? string.Empty;
            NotificationsDatabase.NotificationGroup? stored = GetSelectedGroupFromDatabase(selectedGroup);
            // Guards against acting on a group that differs from what is typed. If the name box
            // was edited since the last save, the ordinal compare fails and the link waits for a
            // save.
            if (stored == null || stored.Value.Id <= 0 || !string.Equals(TextBoxGroupName.Text.Trim(), stored.Value.GroupName, StringComparison.Ordinal))
            {
                OwnedDialog.ShowMessage(this, Strings.NotificationGroups_Link_NeedSave, Strings.NotificationGroups_Link_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                RevertLinkSelection();
                return;
            }

            // A positive id links that team; 0, the None entry, takes the unlink path.
            if (selected > 0)
            {
                // The prompt names the team by the combo item's text, the trimmed team name.
                string teamName = ComboBoxLinkedTeam.SelectedItem?.ToString() ?? string.Empty;
                string answer = PrineZoMain.Instance.PromptForResponse(
                    Strings.NotificationGroups_Link_Title,
                    string.Format(Strings.NotificationGroups_Link_Confirm, teamName),
                    Strings.Common_Yes,
                    false,
                    string.Empty,
                    Strings.Common_Cancel,
                    false,
                    string.Empty,
                    true);
                // Anything other than the Yes answer, including Cancel, restores the previous
                // link.
                if (answer != Strings.Common_Yes)
                {
                    RevertLinkSelection();
                    return;
                }

                // The link is a switch on this group, not a merge. Nothing in
                // the team is written, and the group keeps its own saved list.
                if (!NotificationsDatabase.Instance.LinkGroup(stored.Value.Id, selected))
                {
                    OwnedDialog.ShowMessage(this, Strings.NotificationGroups_Link_Failed, Strings.NotificationGroups_Link_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    RevertLinkSelection();
                    return;
                }
                // _linkedTeamId moves only after the store reports success, so every failure above
                // reverts to the old link.
                _linkedTeamId = selected;
                ApplyLinkHint();
            }
            else
            {
                // Falls back to the field label when the linked team is no longer among the listed
                // teams.
                string teamName = Strings.NotificationGroups_LinkedTeam_Text;
                // Teams are read again only to find the linked team's name for the unlink dialog.
                List<TeamsDatabase.TeamRecord>? teams = TeamsDatabase.Instance.ListTeams();
                if (teams != null)
                {
                    foreach (TeamsDatabase.TeamRecord team in teams)
                    {
                        if (team.TeamId == _linkedTeamId)
                        {
                            teamName = (team.Name ?? string.Empty).Trim();
                            break;
                        }
                    }
                }

                // The roster is read before the unlink so it can be handed to UnlinkGroup, which
                // uses it when the user keeps the current members.
                int[] roster = TeamsDatabase.Instance.RosterIds(_linkedTeamId);
                // The dialog is disposed when the handler returns, after KeepMembers has been
                // read.
                using var dialog = new FormUnlinkGroup(teamName);
                if (OwnedDialog.ShowDialogInFront(this, dialog) != DialogResult.OK)
                {
                    RevertLinkSelection();
                    return;
                }

                // KeepMembers decides whether the team roster becomes the group's own list or the
                // list saved before the link is used.
                if (!NotificationsDatabase.Instance.UnlinkGroup(stored.Value.Id, dialog.KeepMembers, roster))
                {
                    OwnedDialog.ShowMessage(this, Strings.NotificationGroups_Link_Failed, Strings.NotificationGroups_Unlink_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    RevertLinkSelection();
                    return;
                }
                // After a successful unlink the tracked link is 0, matching the None item now
                // shown.
                _linkedTeamId = 0;
                ApplyLinkHint();
            }
        }

        private void ButtonMakeTeam_Click(object? sender, EventArgs e)
        {
            // The handler stops when TeamsEditAccess.Block reports true.
            if (TeamsEditAccess.Block(this))
            {
                return;
            }

            // Announcements access is checked again at click time because ApplyMakeTeamButton last
            // ran when the screen was shown or the selection changed.
            if (!UserContext.RequireAccess("Announcements"))
            {
                return;
            }

            if (ComboBoxAllGroups.SelectedItem == null)
            {
                OwnedDialog.ShowMessage(this, Strings.NotificationGroups_MakeTeam_NeedSave, Strings.NotificationGroups_MakeTeam_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string selectedGroup = ComboBoxAllGroups.SelectedItem.ToString() ?? string.Empty;
            NotificationsDatabase.NotificationGroup? stored = GetSelectedGroupFromDatabase(selectedGroup);
            // Same guard as linking: the group must be stored, have a positive id and carry the
            // name now typed; otherwise the user is asked to save first.
            if (stored == null || stored.Value.Id <= 0 || !string.Equals(TextBoxGroupName.Text.Trim(), stored.Value.GroupName, StringComparison.Ordinal))
            {
                OwnedDialog.ShowMessage(this, Strings.NotificationGroups_MakeTeam_NeedSave, Strings.NotificationGroups_MakeTeam_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The dialog supplies KeepGroup and LinkGroup, which are read only after it returns
            // OK.
            using var dialog = new FormMakeTeamFromGroup(stored.Value.GroupName);
            if (OwnedDialog.ShowDialogInFront(this, dialog) != DialogResult.OK)
            {
                return;
            }

            // Members are gathered before the team is created; MemberIds handles the linked and
            // the merged cases.
            int[] memberIds = MemberIds(stored.Value);
            int teamId = TeamsDatabase.Instance.AddFromGroup(stored.Value.GroupName, memberIds);
            // AddFromGroup reports a taken name with a negative id, a failure with 0, and a new
            // team with a positive id.
            if (teamId < 0)
            {
                OwnedDialog.ShowMessage(this, Strings.NotificationGroups_MakeTeam_NameUsed, Strings.NotificationGroups_MakeTeam_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (teamId == 0)
            {
                OwnedDialog.ShowMessage(this, Strings.NotificationGroups_MakeTeam_Failed, Strings.NotificationGroups_MakeTeam_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The group is deleted and then read back, and the message follows what is actually
            // stored rather than assuming the delete worked.
            if (!dialog.KeepGroup)
            {
                NotificationsDatabase.Instance.DeleteGroup(stored.Value.GroupName);
                bool removed = NotificationsDatabase.Instance.GetStoredNotificationGroup(stored.Value.GroupName) == null;
                ComboBoxAllGroups.Items.Clear();
                // The reload selects the first remaining group, so the removed one no longer shows
                // in the fields.
                LoadNotificationGroupsIntoComboBox();
                OwnedDialog.ShowMessage(this, removed ? Strings.NotificationGroups_MakeTeam_Removed : Strings.NotificationGroups_MakeTeam_Kept, Strings.NotificationGroups_MakeTeam_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Reached only when the original group is kept.
            if (dialog.LinkGroup)
            {
                // When the link fails, the combo is rebuilt on the group's previous link and the
                // user is told the group was kept as it was.
                bool linked = NotificationsDatabase.Instance.LinkGroup(stored.Value.Id, teamId);
                // Rebuilding the combo also resets _linkedTeamId and the hint to whichever link is
                // now stored.
                FillLinkedTeams(linked ? teamId : stored.Value.LinkedTeamId);
                OwnedDialog.ShowMessage(this, linked ? Strings.NotificationGroups_MakeTeam_Linked : Strings.NotificationGroups_MakeTeam_Kept, Strings.NotificationGroups_MakeTeam_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Kept and not linked: the group stays as it was, and the new team holds a one-time
            // copy of its members.
            OwnedDialog.ShowMessage(this, Strings.NotificationGroups_MakeTeam_Kept, Strings.NotificationGroups_MakeTeam_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Builds the member list for a new team. A linked team that still exists supplies its
        /// roster as is. Otherwise the ids are merged in the order emails, SMS, voice, leaders,
        /// keeping the first appearance of each. Example: emails [3,5], SMS [5,0,7], voice null,
        /// leaders [3,9] gives [3,5,7,9].
        /// </summary>
        private static int[] MemberIds(NotificationsDatabase.NotificationGroup group)
        {
            // The roster is returned as it is, without the positive-id filter and de-duplication
            // that the merged lists get.
            if (group.LinkedTeamId > 0 && TeamsDatabase.Instance.TeamExists(group.LinkedTeamId))
            {
                return TeamsDatabase.Instance.RosterIds(group.LinkedTeamId);
            }

            var ids = new List<int>();
            // One set is shared across all four sources, so an id seen in any earlier list is not
            // added again.
            var seen = new HashSet<int>();
            AddMembers(ids, seen, group.PersonIdsRegisteredForEmails);
            AddMembers(ids, seen, group.PersonIdsRegisteredForSmsNotifications);
            AddMembers(ids, seen, group.PersonIdsRegisteredForVoiceCalls);
            AddMembers(ids, seen, group.LeaderPersonIds);
            return ids.ToArray();
        }

        /// <summary>
        /// Skips a null source and ids of zero or less, and adds an id only the first time the
        /// shared set sees it.
        /// </summary>
        private static void AddMembers(List<int> ids, HashSet<int> seen, int[]? source)
        {
            if (source == null)
            {
                return;
            }

            foreach (int id in source)
            {
                // HashSet.Add returns false for an id already present, so duplicates are dropped
                // and first-seen order is kept in one step.
                if (id > 0 && seen.Add(id))
                {
                    ids.Add(id);
                }
            }
        }

        private void DeleteNotificationGroup()
        {
            // Read-only mode refuses before anything is looked up or asked.
            if (_teamsViewOnly)
            {
                TeamsEditAccess.Block(this);
                return;
            }

            if (ComboBoxAllGroups.SelectedItem == null)
            {
                OwnedDialog.ShowMessage(this, "Please select a group to delete.", "Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string selectedGroup = ComboBoxAllGroups.SelectedItem.ToString();
            // The group is read again only to count subscriptions for the warning; a group that is
            // not found gives a count of 0 and a plain confirmation.
            var group = NotificationsDatabase.Instance.GetStoredNotificationGroup(selectedGroup);
            int subscribed = 0;
            if (group != null)
            {
                var stored = group.Value;
                // A person subscribed on several channels is counted once per channel. Example: 4
                // email, 1 voice and 2 SMS entries make 7.
                subscribed = stored.PersonIdsRegisteredForEmails.Length
                    + stored.PersonIdsRegisteredForVoiceCalls.Length
                    + stored.PersonIdsRegisteredForSmsNotifications.Length;
            }

            // The subscription note is added to the confirmation only when there is at least one
            // subscription.
            string note = subscribed > 0
                ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("Delete_NoteGroupSubscriptions"), subscribed)
                : string.Empty;
            // DeleteConfirmText.Ask builds the question from the name and the note, which is empty
            // when nobody is subscribed.
            string response = PrineZoMain.Instance.PromptForResponse(
                "Delete Notification Group",
                DeleteConfirmText.Ask(selectedGroup, note),
                "Delete",
                false, "", "", false, "", false
            );
            // Only the exact Delete answer removes the group. Any other response leaves it in
            // place.
            if (response == "Delete")
            {
                // Deletion is by name, the same text the list shows.
                NotificationsDatabase.Instance.DeleteGroup(selectedGroup);
                ComboBoxAllGroups.Items.Clear();
                // The rebuilt list selects the first remaining group, or resets the link combo to
                // None when none remain.
                LoadNotificationGroupsIntoComboBox();
            }
        }

        private void SetCheckBoxGroupActiveBackgroundImage()
        {
            // Clears any background image; called on each toggle change and after the fields are
            // filled.
            CheckBoxGroupActive.BackgroundImage = null;
        }


        private void ButtonClearForm_Click(object sender, EventArgs e)
        {
            ClearFormNotificationGroups();
        }

        private void ComboBoxAllGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Also runs for the -1 selection made by Clear Form and for the selections made by
            // each list reload.
            PopulateControlsWithSelectedGroup();
        }

        private void TextBoxGroupName_TextChanged(object sender, EventArgs e)
        {

        }

        private void ButtonDeleteGroup_Click(object sender, EventArgs e)
        {
            DeleteNotificationGroup();
        }

        private void CheckBoxGroupActive_CheckedChanged(object sender, EventArgs e)
        {
            SetCheckBoxGroupActiveBackgroundImage();
        }

        private void ButtonVirtualKeyboard_Click(object sender, EventArgs e)
        {
            KioskOnScreenKeyboard.ShowAppKeyboard(this);
        }

        private void ButtonTabBack_Click(object sender, EventArgs e)
        {

        }

        private void ButtonTabNext_Click(object sender, EventArgs e)
        {

        }

        private void ButtonHelp_Click(object? sender, EventArgs e)
        {
            // Shows NotificationGroupsHelpText under the title Notification Groups Help with the
            // Groups topic.
            FormGeneralHelp.Show(this, "Notification Groups Help", NotificationGroupsHelpText, "Groups", null, null);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            // The designer also gives this button DialogResult Cancel and makes it the
            // CancelButton, so Esc ends the dialog the same way.
            Close();
        }

        private void OpenGroupPrayerList()
        {
            if (ComboBoxAllGroups.SelectedItem == null)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("ClassPrayer_NeedGroup"), Strings.Get("ClassPrayer_FormGroup"), MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }

            string selectedGroup = ComboBoxAllGroups.SelectedItem.ToString() ?? string.Empty;
            NotificationsDatabase.NotificationGroup? group = GetSelectedGroupFromDatabase(selectedGroup);
            // Prayer lists are tied to a stored group id, so an unsaved group gets the same prompt
            // as no selection.
            if (group == null || group.Value.Id <= 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("ClassPrayer_NeedGroup"), Strings.Get("ClassPrayer_FormGroup"), MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }

            // The prayer screen receives the stored id and name, not the list text.
            FormClassGroupPrayer.ShowForGroup(this, group.Value.Id, group.Value.GroupName);
        }

        private void ShowGroupPrayerForScreenshot_Click(object? sender, EventArgs e)
        {
            // The previous sample window is retired before a new one is made, so only one is held
            // at a time.
            CapturePassLanguage.Retire(_screenshotPrayer);
            // The sample window is built with no group from this screen.
            _screenshotPrayer = FormClassGroupPrayer.SampleGroup();
            CapturePassLanguage.Note(_screenshotPrayer);
            _screenshotPrayer.StartPosition = FormStartPosition.CenterParent;
            // Shown modally and centered on this form; the handler returns only after it closes.
            OwnedDialog.ShowDialogInFront(this, _screenshotPrayer);
        }

        private void ButtonSaveGroup_Click(object sender, EventArgs e)
        {
            SaveNotificationGroup();
        }

        private void ButtonManageAssociations_Click(object sender, EventArgs e)
        {
            // With nothing selected, the first group is used when there is one. With an empty list
            // the user is told and nothing opens.
            if (ComboBoxAllGroups.SelectedItem == null)
            {
                if (ComboBoxAllGroups.Items.Count > 0)
                {
                    // Selecting index 0 also fills the edit fields through SelectedIndexChanged
                    // before the subscriptions screen opens.
                    ComboBoxAllGroups.SelectedIndex = 0;
                }
                else
                {
                    PrineZoMain.Instance.PromptForResponse("No Groups Available", "There are no notification groups.", "OK", false, "", "", false, "", false);
                    return;
                }
            }

            // By here SelectedItem is set, either by the user or by the index 0 chosen above.
            string selectedGroup = ComboBoxAllGroups.SelectedItem.ToString();

            // The subscriptions screen is also a shared instance, so it is pointed at this group
            // on every click.
            var subscriptions = FormGroupSubscriptions.Instance;
            // The group is set on the shared subscriptions screen before it opens so it shows that
            // group.
            subscriptions.SetSelectedGroup(selectedGroup);
            // The factory returns the shared form already set to the group, and the callback shows
            // it modally.
            OpeningFeedback.Run(this, ButtonManageAssociations, () => subscriptions, form =>
            {
                OwnedDialog.ShowDialogInFront(this, form);
            }, true, true);
        }

        private void ButtonWebsitePosts_Click(object? sender, EventArgs e)
        {
            if (ComboBoxAllGroups.SelectedItem == null)
            {
                PrineZoMain.Instance.PromptForResponse("No Group Selected", "Choose a group before opening its website posts.", "OK", false, "", "", false, "", false);
                return;
            }

            string selectedGroup = ComboBoxAllGroups.SelectedItem.ToString() ?? "";
            var group = NotificationsDatabase.Instance.GetStoredNotificationGroup(selectedGroup);
            // An Id of zero or less means the group is not stored, and posts are tied to a stored
            // group id.
            if (group == null || group.Value.Id <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("Group Not Saved", "Save the group before opening its website posts.", "OK", false, "", "", false, "", false);
                return;
            }

            // Uses the list text when the stored name is blank.
            string groupName = string.IsNullOrWhiteSpace(group.Value.GroupName) ? selectedGroup : group.Value.GroupName;
            // The posts window is disposed when the handler returns, so each click opens a new
            // one.
            using var posts = new FormGroupPosts(group.Value.Id, groupName);
            OwnedDialog.ShowDialogInFront(this, posts);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Disposes the designer container when present, then lets Form dispose the controls it
            // owns.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The fill panel is added to Controls before the bottom and header bars,
        /// so the docked bars claim their edges and the panel takes the space between.
        /// ComboBoxLinkedTeam and ButtonMakeTeam start disabled and are enabled in code;
        /// CheckBoxGroupActive starts checked until Clear Form turns it off. Save is the
        /// AcceptButton and Close the CancelButton, so Enter saves and Esc closes. label10 is
        /// hidden at 1 by 1 pixel.
        /// </summary>
        private void InitializeComponent()
        {
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardGroups = new RockCardPanel();
            label1 = new Label();
            ComboBoxAllGroups = new TouchComboBox();
            label17 = new Label();
            TextBoxGroupName = new TextBox();
            label10 = new Label();
            CheckBoxGroupActive = new RockToggle();
            label4 = new Label();
            TextBoxGroupDescription = new TextBox();
            label3 = new Label();
            TextBoxGroupCreationDate = new TextBox();
            LabelMeets = new Label();
            TextBoxMeetingWhen = new TextBox();
            LabelWhere = new Label();
            TextBoxMeetingWhere = new TextBox();
            ToggleShowInBrowse = new RockToggle();
            ToggleOpenForJoin = new RockToggle();
            LabelSpots = new Label();
            TextBoxSpots = new TextBox();
            ButtonClearForm = new RockPillButton();
            ButtonVirtualKeyboard = new RockPillButton();
            ButtonTabBack = new RockPillButton();
            ButtonTabNext = new RockPillButton();
            ButtonWebsitePosts = new RockPillButton();
            ButtonManageAssociations = new RockPillButton();
            LabelLinkedTeam = new Label();
            ComboBoxLinkedTeam = new TouchComboBox();
            LabelLinkedHint = new Label();
            RockBottomBar = new RockBottomBar();
            ButtonHelp = new RockPillButton();
            ButtonMakeTeam = new RockPillButton();
            ButtonDeleteGroup = new RockPillButton();
            ButtonSaveGroup = new RockPillButton();
            ButtonClose = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardGroups.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            // 
            // RockHeaderBar
            // 
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new System.Drawing.Size(1040, 64);
            RockHeaderBar.TabIndex = 0;
            // 
            // LabelBrand
            // 
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new System.Drawing.Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new System.Drawing.Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.NotificationGroups_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new System.Drawing.Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new System.Drawing.Size(890, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.NotificationGroups_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardGroups);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new System.Drawing.Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new System.Drawing.Size(1040, 504);
            PanelBody.TabIndex = 1;
            // 
            // CardGroups
            // 
            CardGroups.BackColor = RockTheme.Card;
            CardGroups.Controls.Add(label1);
            CardGroups.Controls.Add(ComboBoxAllGroups);
            CardGroups.Controls.Add(label17);
            CardGroups.Controls.Add(TextBoxGroupName);
            CardGroups.Controls.Add(label10);
            CardGroups.Controls.Add(CheckBoxGroupActive);
            CardGroups.Controls.Add(label4);
            CardGroups.Controls.Add(TextBoxGroupDescription);
            CardGroups.Controls.Add(label3);
            CardGroups.Controls.Add(TextBoxGroupCreationDate);
            CardGroups.Controls.Add(LabelMeets);
            CardGroups.Controls.Add(TextBoxMeetingWhen);
            CardGroups.Controls.Add(LabelWhere);
            CardGroups.Controls.Add(TextBoxMeetingWhere);
            CardGroups.Controls.Add(ToggleShowInBrowse);
            CardGroups.Controls.Add(ToggleOpenForJoin);
            CardGroups.Controls.Add(LabelSpots);
            CardGroups.Controls.Add(TextBoxSpots);
            CardGroups.Controls.Add(ButtonClearForm);
            CardGroups.Controls.Add(ButtonVirtualKeyboard);
            CardGroups.Controls.Add(ButtonTabBack);
            CardGroups.Controls.Add(ButtonTabNext);
            CardGroups.Controls.Add(ButtonWebsitePosts);
            CardGroups.Controls.Add(ButtonManageAssociations);
            CardGroups.Controls.Add(LabelLinkedTeam);
            CardGroups.Controls.Add(ComboBoxLinkedTeam);
            CardGroups.Controls.Add(LabelLinkedHint);
            CardGroups.Dock = DockStyle.Fill;
            CardGroups.Location = new System.Drawing.Point(12, 12);
            CardGroups.Name = "CardGroups";
            CardGroups.Size = new System.Drawing.Size(1016, 480);
            CardGroups.TabIndex = 0;
            // 
            // label1
            // 
            label1.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label1.ForeColor = RockTheme.Label;
            label1.Location = new System.Drawing.Point(16, 16);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(140, 43);
            label1.TabIndex = 0;
            label1.Text = Strings.NotificationGroups_label1_Text;
            label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // ComboBoxAllGroups
            // 
            ComboBoxAllGroups.BackColor = Color.White;
            ComboBoxAllGroups.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxAllGroups.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboBoxAllGroups.ForeColor = RockTheme.Label;
            ComboBoxAllGroups.FormattingEnabled = true;
            ComboBoxAllGroups.ItemHeight = 32;
            ComboBoxAllGroups.Location = new System.Drawing.Point(168, 16);
            ComboBoxAllGroups.Name = "ComboBoxAllGroups";
            ComboBoxAllGroups.Size = new System.Drawing.Size(832, 40);
            ComboBoxAllGroups.TabIndex = 1;
            ComboBoxAllGroups.TabStop = false;
            ComboBoxAllGroups.SelectedIndexChanged += ComboBoxAllGroups_SelectedIndexChanged;
            // 
            // label17
            // 
            label17.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label17.ForeColor = RockTheme.Label;
            label17.Location = new System.Drawing.Point(16, 72);
            label17.Name = "label17";
            label17.Size = new System.Drawing.Size(140, 43);
            label17.TabIndex = 2;
            label17.Text = Strings.NotificationGroups_label17_Text;
            label17.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TextBoxGroupName
            // 
            TextBoxGroupName.BackColor = Color.White;
            TextBoxGroupName.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxGroupName.ForeColor = RockTheme.Label;
            TextBoxGroupName.Location = new System.Drawing.Point(168, 72);
            TextBoxGroupName.Name = "TextBoxGroupName";
            TextBoxGroupName.Size = new System.Drawing.Size(470, 43);
            TextBoxGroupName.TabIndex = 0;
            TextBoxGroupName.Tag = "visitors phone number";
            TextBoxGroupName.TextChanged += TextBoxGroupName_TextChanged;
            // 
            // label10
            // 
            label10.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label10.ForeColor = RockTheme.Label;
            label10.Location = new System.Drawing.Point(0, 0);
            label10.Name = "label10";
            label10.Size = new System.Drawing.Size(1, 1);
            label10.Visible = false;
            label10.TabIndex = 4;
            label10.Text = Strings.NotificationGroups_label10_Text;
            label10.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // CheckBoxGroupActive
            // 
            CheckBoxGroupActive.AutoSize = false;
            CheckBoxGroupActive.Checked = true;
            CheckBoxGroupActive.CheckState = CheckState.Checked;
            CheckBoxGroupActive.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckBoxGroupActive.ForeColor = RockTheme.Label;
            CheckBoxGroupActive.Location = new System.Drawing.Point(656, 68);
            CheckBoxGroupActive.Name = "CheckBoxGroupActive";
            CheckBoxGroupActive.Size = new System.Drawing.Size(280, 48);
            CheckBoxGroupActive.Text = Strings.NotificationGroups_CheckBoxGroupActive_Text;
            CheckBoxGroupActive.TabIndex = 5;
            CheckBoxGroupActive.TabStop = false;
            CheckBoxGroupActive.CheckedChanged += CheckBoxGroupActive_CheckedChanged;
            // 
            // label4
            // 
            label4.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label4.ForeColor = RockTheme.Label;
            label4.Location = new System.Drawing.Point(16, 128);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(140, 43);
            label4.TabIndex = 6;
            label4.Text = Strings.NotificationGroups_label4_Text;
            label4.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TextBoxGroupDescription
            // 
            TextBoxGroupDescription.BackColor = Color.White;
            TextBoxGroupDescription.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxGroupDescription.ForeColor = RockTheme.Label;
            TextBoxGroupDescription.Location = new System.Drawing.Point(168, 128);
            TextBoxGroupDescription.Multiline = true;
            TextBoxGroupDescription.Name = "TextBoxGroupDescription";
            TextBoxGroupDescription.ScrollBars = ScrollBars.Vertical;
            TextBoxGroupDescription.Size = new System.Drawing.Size(470, 48);
            TextBoxGroupDescription.TabIndex = 2;
            TextBoxGroupDescription.Tag = "visitors phone number";
            // 
            // label3
            // 
            label3.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label3.ForeColor = RockTheme.Label;
            label3.Location = new System.Drawing.Point(656, 128);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(340, 36);
            label3.TabIndex = 8;
            label3.Text = Strings.NotificationGroups_label3_Text;
            // 
            // TextBoxGroupCreationDate
            // 
            TextBoxGroupCreationDate.BackColor = Color.White;
            TextBoxGroupCreationDate.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxGroupCreationDate.ForeColor = RockTheme.Label;
            TextBoxGroupCreationDate.Location = new System.Drawing.Point(656, 168);
            TextBoxGroupCreationDate.Name = "TextBoxGroupCreationDate";
            TextBoxGroupCreationDate.ReadOnly = true;
            TextBoxGroupCreationDate.Size = new System.Drawing.Size(344, 43);
            TextBoxGroupCreationDate.TabIndex = 9;
            TextBoxGroupCreationDate.TabStop = false;
            TextBoxGroupCreationDate.Tag = "visitors phone number";
            // 
            // LabelMeets
            // 
            LabelMeets.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelMeets.ForeColor = RockTheme.Label;
            LabelMeets.Location = new System.Drawing.Point(16, 240);
            LabelMeets.Name = "LabelMeets";
            LabelMeets.Size = new System.Drawing.Size(140, 43);
            LabelMeets.TabIndex = 10;
            LabelMeets.Text = Strings.NotificationGroups_LabelMeets_Text;
            LabelMeets.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TextBoxMeetingWhen
            // 
            TextBoxMeetingWhen.BackColor = Color.White;
            TextBoxMeetingWhen.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMeetingWhen.ForeColor = RockTheme.Label;
            TextBoxMeetingWhen.Location = new System.Drawing.Point(168, 240);
            TextBoxMeetingWhen.Name = "TextBoxMeetingWhen";
            TextBoxMeetingWhen.Size = new System.Drawing.Size(300, 43);
            TextBoxMeetingWhen.TabIndex = 3;
            // 
            // LabelWhere
            // 
            LabelWhere.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelWhere.ForeColor = RockTheme.Label;
            LabelWhere.Location = new System.Drawing.Point(656, 240);
            LabelWhere.Name = "LabelWhere";
            LabelWhere.Size = new System.Drawing.Size(90, 43);
            LabelWhere.TabIndex = 12;
            LabelWhere.Text = Strings.NotificationGroups_LabelWhere_Text;
            LabelWhere.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TextBoxMeetingWhere
            // 
            TextBoxMeetingWhere.BackColor = Color.White;
            TextBoxMeetingWhere.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxMeetingWhere.ForeColor = RockTheme.Label;
            TextBoxMeetingWhere.Location = new System.Drawing.Point(752, 240);
            TextBoxMeetingWhere.Name = "TextBoxMeetingWhere";
            TextBoxMeetingWhere.Size = new System.Drawing.Size(248, 43);
            TextBoxMeetingWhere.TabIndex = 4;
            // 
            // ToggleShowInBrowse
            // 
            ToggleShowInBrowse.AutoSize = false;
            ToggleShowInBrowse.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ToggleShowInBrowse.ForeColor = RockTheme.Label;
            ToggleShowInBrowse.Location = new System.Drawing.Point(16, 184);
            ToggleShowInBrowse.Name = "ToggleShowInBrowse";
            ToggleShowInBrowse.Size = new System.Drawing.Size(320, 48);
            ToggleShowInBrowse.TabIndex = 16;
            ToggleShowInBrowse.Text = Strings.NotificationGroups_ToggleShowInBrowse_Text;
            // 
            // ToggleOpenForJoin
            // 
            ToggleOpenForJoin.AutoSize = false;
            ToggleOpenForJoin.Checked = true;
            ToggleOpenForJoin.CheckState = CheckState.Checked;
            ToggleOpenForJoin.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ToggleOpenForJoin.ForeColor = RockTheme.Label;
            ToggleOpenForJoin.Location = new System.Drawing.Point(348, 184);
            ToggleOpenForJoin.Name = "ToggleOpenForJoin";
            ToggleOpenForJoin.Size = new System.Drawing.Size(300, 48);
            ToggleOpenForJoin.TabIndex = 17;
            ToggleOpenForJoin.Text = Strings.NotificationGroups_ToggleOpenForJoin_Text;
            // 
            // LabelSpots
            // 
            LabelSpots.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelSpots.ForeColor = RockTheme.Label;
            LabelSpots.Location = new System.Drawing.Point(480, 240);
            LabelSpots.Name = "LabelSpots";
            LabelSpots.Size = new System.Drawing.Size(70, 43);
            LabelSpots.TabIndex = 18;
            LabelSpots.Text = Strings.NotificationGroups_LabelSpots_Text;
            LabelSpots.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // TextBoxSpots
            // 
            TextBoxSpots.BackColor = Color.White;
            TextBoxSpots.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxSpots.ForeColor = RockTheme.Label;
            TextBoxSpots.Location = new System.Drawing.Point(552, 240);
            TextBoxSpots.Name = "TextBoxSpots";
            TextBoxSpots.Size = new System.Drawing.Size(90, 43);
            TextBoxSpots.TabIndex = 5;
            // 
            // ButtonClearForm
            // 
            ButtonClearForm.BackColor = RockTheme.Card;
            ButtonClearForm.CenterText = true;
            ButtonClearForm.FlatStyle = FlatStyle.Flat;
            ButtonClearForm.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClearForm.ForeColor = RockTheme.Header;
            ButtonClearForm.IsLight = true;
            ButtonClearForm.Location = new System.Drawing.Point(16, 304);
            ButtonClearForm.Name = "ButtonClearForm";
            ButtonClearForm.Size = new System.Drawing.Size(160, 48);
            ButtonClearForm.TabIndex = 6;
            ButtonClearForm.Text = Strings.NotificationGroups_ButtonClearForm_Text;
            ButtonClearForm.UseVisualStyleBackColor = false;
            ButtonClearForm.Click += ButtonClearForm_Click;
            // 
            // ButtonVirtualKeyboard
            // 
            ButtonVirtualKeyboard.BackColor = RockTheme.Card;
            ButtonVirtualKeyboard.CenterText = true;
            ButtonVirtualKeyboard.FlatStyle = FlatStyle.Flat;
            ButtonVirtualKeyboard.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonVirtualKeyboard.ForeColor = RockTheme.Header;
            ButtonVirtualKeyboard.IsLight = true;
            ButtonVirtualKeyboard.Location = new System.Drawing.Point(188, 304);
            ButtonVirtualKeyboard.Name = "ButtonVirtualKeyboard";
            ButtonVirtualKeyboard.Size = new System.Drawing.Size(200, 48);
            ButtonVirtualKeyboard.TabIndex = 7;
            ButtonVirtualKeyboard.TabStop = false;
            ButtonVirtualKeyboard.Text = Strings.NotificationGroups_ButtonVirtualKeyboard_Text;
            ButtonVirtualKeyboard.UseVisualStyleBackColor = false;
            ButtonVirtualKeyboard.Click += ButtonVirtualKeyboard_Click;
            // 
            // ButtonTabBack
            // 
            ButtonTabBack.BackColor = RockTheme.Card;
            ButtonTabBack.CenterText = true;
            ButtonTabBack.FlatStyle = FlatStyle.Flat;
            ButtonTabBack.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonTabBack.ForeColor = RockTheme.Header;
            ButtonTabBack.IsLight = true;
            ButtonTabBack.Location = new System.Drawing.Point(400, 304);
            ButtonTabBack.Name = "ButtonTabBack";
            ButtonTabBack.Size = new System.Drawing.Size(120, 48);
            ButtonTabBack.TabIndex = 8;
            ButtonTabBack.TabStop = false;
            ButtonTabBack.Text = Strings.NotificationGroups_ButtonTabBack_Text;
            ButtonTabBack.UseVisualStyleBackColor = false;
            ButtonTabBack.Click += ButtonTabBack_Click;
            // 
            // ButtonTabNext
            // 
            ButtonTabNext.BackColor = RockTheme.Card;
            ButtonTabNext.CenterText = true;
            ButtonTabNext.FlatStyle = FlatStyle.Flat;
            ButtonTabNext.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonTabNext.ForeColor = RockTheme.Header;
            ButtonTabNext.IsLight = true;
            ButtonTabNext.Location = new System.Drawing.Point(532, 304);
            ButtonTabNext.Name = "ButtonTabNext";
            ButtonTabNext.Size = new System.Drawing.Size(120, 48);
            ButtonTabNext.TabIndex = 9;
            ButtonTabNext.TabStop = false;
            ButtonTabNext.Text = Strings.NotificationGroups_ButtonTabNext_Text;
            ButtonTabNext.UseVisualStyleBackColor = false;
            ButtonTabNext.Click += ButtonTabNext_Click;
            // 
            // ButtonWebsitePosts
            // 
            ButtonWebsitePosts.BackColor = RockTheme.Card;
            ButtonWebsitePosts.CenterText = true;
            ButtonWebsitePosts.FlatStyle = FlatStyle.Flat;
            ButtonWebsitePosts.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonWebsitePosts.ForeColor = RockTheme.Header;
            ButtonWebsitePosts.IsLight = true;
            ButtonWebsitePosts.Location = new System.Drawing.Point(664, 304);
            ButtonWebsitePosts.Name = "ButtonWebsitePosts";
            ButtonWebsitePosts.Size = new System.Drawing.Size(160, 48);
            ButtonWebsitePosts.TabIndex = 10;
            ButtonWebsitePosts.Text = Strings.NotificationGroups_ButtonWebsitePosts_Text;
            ButtonWebsitePosts.UseVisualStyleBackColor = false;
            ButtonWebsitePosts.Click += ButtonWebsitePosts_Click;
            // 
            // ButtonManageAssociations
            // 
            ButtonManageAssociations.BackColor = RockTheme.Card;
            ButtonManageAssociations.CenterText = true;
            ButtonManageAssociations.FlatStyle = FlatStyle.Flat;
            ButtonManageAssociations.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonManageAssociations.ForeColor = RockTheme.Header;
            ButtonManageAssociations.IsLight = true;
            ButtonManageAssociations.Location = new System.Drawing.Point(836, 304);
            ButtonManageAssociations.Name = "ButtonManageAssociations";
            ButtonManageAssociations.Size = new System.Drawing.Size(280, 48);
            ButtonManageAssociations.TabIndex = 11;
            ButtonManageAssociations.Text = Strings.NotificationGroups_ButtonManageAssociations_Text;
            ButtonManageAssociations.UseVisualStyleBackColor = false;
            ButtonManageAssociations.Click += ButtonManageAssociations_Click;
            // 
            // LabelLinkedTeam
            // 
            LabelLinkedTeam.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelLinkedTeam.ForeColor = RockTheme.Label;
            LabelLinkedTeam.Location = new System.Drawing.Point(16, 368);
            LabelLinkedTeam.Name = "LabelLinkedTeam";
            LabelLinkedTeam.Size = new System.Drawing.Size(220, 43);
            LabelLinkedTeam.Text = Strings.NotificationGroups_LinkedTeam_Text;
            LabelLinkedTeam.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // ComboBoxLinkedTeam
            // 
            ComboBoxLinkedTeam.BackColor = Color.White;
            ComboBoxLinkedTeam.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxLinkedTeam.Enabled = false;
            ComboBoxLinkedTeam.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboBoxLinkedTeam.ForeColor = RockTheme.Label;
            ComboBoxLinkedTeam.FormattingEnabled = true;
            ComboBoxLinkedTeam.ItemHeight = 32;
            ComboBoxLinkedTeam.Location = new System.Drawing.Point(248, 368);
            ComboBoxLinkedTeam.Name = "ComboBoxLinkedTeam";
            ComboBoxLinkedTeam.Size = new System.Drawing.Size(752, 40);
            ComboBoxLinkedTeam.TabIndex = 12;
            ComboBoxLinkedTeam.SelectedIndexChanged += ComboBoxLinkedTeam_SelectedIndexChanged;
            // 
            // LabelLinkedHint
            // 
            LabelLinkedHint.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelLinkedHint.ForeColor = RockTheme.Label;
            LabelLinkedHint.Location = new System.Drawing.Point(16, 420);
            LabelLinkedHint.Name = "LabelLinkedHint";
            LabelLinkedHint.Size = new System.Drawing.Size(984, 48);
            LabelLinkedHint.Text = Strings.NotificationGroups_StandAloneHint_Text;
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonMakeTeam);
            RockBottomBar.Controls.Add(ButtonDeleteGroup);
            RockBottomBar.Controls.Add(ButtonSaveGroup);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new System.Drawing.Point(0, 568);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new System.Drawing.Size(1040, 72);
            RockBottomBar.TabIndex = 2;
            // 
            // ButtonHelp
            // 
            ButtonHelp.AccessibleName = Strings.NotificationGroups_ButtonHelp_AccessibleName;
            ButtonHelp.BackColor = RockTheme.Header;
            ButtonHelp.CenterText = true;
            ButtonHelp.FlatStyle = FlatStyle.Flat;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonHelp.ForeColor = RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new System.Drawing.Point(736, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new System.Drawing.Size(120, 48);
            ButtonHelp.TabIndex = 14;
            ButtonHelp.TabStop = false;
            ButtonHelp.Text = Strings.NotificationGroups_ButtonHelp_Text;
            ButtonHelp.UseVisualStyleBackColor = false;
            ButtonHelp.Click += ButtonHelp_Click;
            // 
            // ButtonMakeTeam
            // 
            ButtonMakeTeam.CenterText = true;
            ButtonMakeTeam.Enabled = false;
            ButtonMakeTeam.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMakeTeam.Location = new System.Drawing.Point(12, 12);
            ButtonMakeTeam.Name = "ButtonMakeTeam";
            ButtonMakeTeam.Size = new System.Drawing.Size(280, 48);
            ButtonMakeTeam.TabIndex = 16;
            ButtonMakeTeam.Text = Strings.NotificationGroups_MakeTeam_Text;
            ButtonMakeTeam.Click += ButtonMakeTeam_Click;
            // 
            // ButtonDeleteGroup
            // 
            ButtonDeleteGroup.BackColor = RockTheme.Header;
            ButtonDeleteGroup.CenterText = true;
            ButtonDeleteGroup.FlatStyle = FlatStyle.Flat;
            ButtonDeleteGroup.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonDeleteGroup.ForeColor = RockTheme.Danger;
            ButtonDeleteGroup.IsDanger = true;
            ButtonDeleteGroup.Location = new System.Drawing.Point(300, 12);
            ButtonDeleteGroup.Name = "ButtonDeleteGroup";
            ButtonDeleteGroup.Size = new System.Drawing.Size(200, 48);
            ButtonDeleteGroup.TabIndex = 13;
            ButtonDeleteGroup.TabStop = false;
            ButtonDeleteGroup.Text = Strings.NotificationGroups_ButtonDeleteGroup_Text;
            ButtonDeleteGroup.UseVisualStyleBackColor = false;
            ButtonDeleteGroup.Click += ButtonDeleteGroup_Click;
            // 
            // ButtonSaveGroup
            // 
            ButtonSaveGroup.BackColor = RockTheme.Header;
            ButtonSaveGroup.CenterText = true;
            ButtonSaveGroup.FlatStyle = FlatStyle.Flat;
            ButtonSaveGroup.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonSaveGroup.ForeColor = Color.White;
            ButtonSaveGroup.IsPrimary = true;
            ButtonSaveGroup.Location = new System.Drawing.Point(508, 12);
            ButtonSaveGroup.Name = "ButtonSaveGroup";
            ButtonSaveGroup.Size = new System.Drawing.Size(160, 48);
            ButtonSaveGroup.TabIndex = 12;
            ButtonSaveGroup.Text = Strings.NotificationGroups_ButtonSaveGroup_Text;
            ButtonSaveGroup.UseVisualStyleBackColor = false;
            ButtonSaveGroup.Click += ButtonSaveGroup_Click;
            // 
            // ButtonClose
            // 
            ButtonClose.BackColor = RockTheme.Header;
            ButtonClose.CenterText = true;
            ButtonClose.DialogResult = DialogResult.Cancel;
            ButtonClose.FlatStyle = FlatStyle.Flat;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.ForeColor = RockTheme.Header;
            ButtonClose.IsLight = true;
            ButtonClose.Location = new System.Drawing.Point(868, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new System.Drawing.Size(160, 48);
            ButtonClose.TabIndex = 15;
            ButtonClose.Text = Strings.NotificationGroups_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += ButtonClose_Click;
            // 
            // FormNotificationGroups
            // 
            AcceptButton = ButtonSaveGroup;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new System.Drawing.Size(1160, 640);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = TextBoxGroupName;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormNotificationGroups";
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.NotificationGroups_Form_Text;
            TopMost = true;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardGroups.ResumeLayout(false);
            CardGroups.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }

        private System.ComponentModel.IContainer? components;
        private RockHeaderBar RockHeaderBar = null!;
        private Label LabelBrand = null!;
        private Label LabelPageTitle = null!;
        private Panel PanelBody = null!;
        private RockCardPanel CardGroups = null!;
        private Label label1 = null!;
        /// <summary>
        /// Holds group names as strings, sorted from the first load on; the selected text is the
        /// key for every lookup by name.
        /// </summary>
        private TouchComboBox ComboBoxAllGroups = null!;
        private Label label17 = null!;
        /// <summary>
        /// Its trimmed text must equal the stored name before linking or making a team.
        /// </summary>
        private TextBox TextBoxGroupName = null!;
        private Label label10 = null!;
        /// <summary>
        /// Declared as CheckBox and built as a RockToggle; its Checked value becomes the group's
        /// active flag on save.
        /// </summary>
        public CheckBox CheckBoxGroupActive = null!;
        private Label label3 = null!;
        /// <summary>
        /// Read-only; filled from CreatedAt and never read on save.
        /// </summary>
        private TextBox TextBoxGroupCreationDate = null!;
        private Label label4 = null!;
        private TextBox TextBoxGroupDescription = null!;
        private Label LabelMeets = null!;
        private TextBox TextBoxMeetingWhen = null!;
        private Label LabelWhere = null!;
        private TextBox TextBoxMeetingWhere = null!;
        private RockToggle ToggleShowInBrowse = null!;
        private RockToggle ToggleOpenForJoin = null!;
        private Label LabelSpots = null!;
        /// <summary>
        /// Parsed by GroupJoinRules.TrySpots on save, before the name is checked.
        /// </summary>
        private TextBox TextBoxSpots = null!;
        private RockPillButton ButtonClearForm = null!;
        private RockPillButton ButtonVirtualKeyboard = null!;
        private RockPillButton ButtonTabBack = null!;
        private RockPillButton ButtonTabNext = null!;
        private RockPillButton ButtonWebsitePosts = null!;
        private RockPillButton ButtonManageAssociations = null!;
        private Label LabelLinkedTeam = null!;
        /// <summary>
        /// Holds TeamLinkItem entries, with None first.
        /// </summary>
        private TouchComboBox ComboBoxLinkedTeam = null!;
        /// <summary>
        /// Its text is set by ApplyLinkHint from _linkedTeamId.
        /// </summary>
        private Label LabelLinkedHint = null!;
        /// <summary>
        /// Made taller than its designer height once the constructor adds the second row of
        /// buttons.
        /// </summary>
        private RockBottomBar RockBottomBar = null!;
        private RockPillButton ButtonHelp = null!;
        /// <summary>
        /// Its enabled state comes from ApplyMakeTeamButton.
        /// </summary>
        private RockPillButton ButtonMakeTeam = null!;
        private RockPillButton ButtonDeleteGroup = null!;
        private RockPillButton ButtonSaveGroup = null!;
        private RockPillButton ButtonClose = null!;

        /// <summary>
        /// Item in the linked-team combo. ToString supplies the shown text, and TeamId 0 stands for
        /// None.
        /// </summary>
        private sealed class TeamLinkItem
        {
            /// <summary>
            /// 0 for the None entry, otherwise a positive team id taken from TeamsDatabase.
            /// </summary>
            public int TeamId { get; }

            /// <summary>
            /// The trimmed, non-empty team name, or the None text for the first entry.
            /// </summary>
            public string Name { get; }

            public TeamLinkItem(int teamId, string name)
            {
                TeamId = teamId;
                Name = name;
            }

            /// <summary>
            /// The combo shows this text, and the link prompt reads it back as the team name.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }
    }
}
