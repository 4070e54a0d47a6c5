/*
 * Lists every stored person in a grid with Email, SMS, Voice and Leader check columns for the
 * group chosen in the combo box, and writes the checked person ids back in one transactional call.
 * LoadGroups fills the combo at construction, and selecting a group runs LoadSubscriptions, which
 * rebuilds the rows from the stored group. Edits raise _subscriptionsChanged, which the
 * group-change and Close handlers check before offering SaveGroupSubscriptions. _loadedGroupName
 * records which group the rows belong to, so a prompted save goes to that group. A group linked to
 * an existing team shows its roster read-only and cannot be saved here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo.Forms
{
    /// <summary>
    /// Window for editing per-group email, SMS, voice, and leader settings for stored people.
    /// </summary>
    public class FormGroupSubscriptions : Form
    {
        /// <summary>
        /// The one shared window; a closed one is replaced. It is not kept hidden, because Manage
        /// Associations shows it modally, and under Mono a window shown before is disabled by
        /// ShowDialog.
        /// </summary>
        public static FormGroupSubscriptions Instance => _instance == null || _instance.IsDisposed ? _instance = new FormGroupSubscriptions() : _instance;

        /// <summary>
        /// Column header wording for Capture language changes inside Settings.
        /// </summary>
        internal void ApplyCaptureLanguage()
        {
            // Runs from the constructor after InitializeComponent, so these localized headers
            // replace the literal ones set there; the ID column keeps its literal header.
            colName.HeaderText = Strings.Get("GroupSubscriptions_ColumnName");
            colEmail.HeaderText = Strings.Get("GroupSubscriptions_ColumnEmail");
            colSms.HeaderText = Strings.Get("GroupSubscriptions_ColumnSms");
            colVoice.HeaderText = Strings.Get("GroupSubscriptions_ColumnVoice");
            colLeader.HeaderText = Strings.Get("GroupSubscriptions_ColumnLeader");
        }

        /// <summary>
        /// Placed on PanelBody in the constructor; ButtonAddNewPerson_Click gives it the ids
        /// already on the grid and then reads its ChosenPerson.
        /// </summary>
        private readonly CustomControls.PersonNameContactControl _personPicker =
            new CustomControls.PersonNameContactControl();

        /// <summary>
        /// Set only by SetSelectedGroup and used once by OnShown, which clears it whether or not
        /// the name was found.
        /// </summary>
        private string _initialGroupToSelect;
        /// <summary>
        /// Set by committed cell edits and by adding a row. Cleared by a successful save, by every
        /// reload, by OnShown, and whenever a linked group makes the grid read-only. Close and
        /// group changes prompt only while it is true.
        /// </summary>
        private bool _subscriptionsChanged;
        /// <summary>
        /// Captured at the start of LoadSubscriptions, so it still names the group on screen after
        /// the combo has moved; unsaved edits are offered for saving under this name.
        /// </summary>
        private string _loadedGroupName;
        /// <summary>
        /// True only while ComboBoxGroups_SelectedIndexChanged puts the old selection back, so the
        /// re-entrant event returns at once instead of prompting again or reloading.
        /// </summary>
        private bool _revertingGroup;

        /// <summary>
        /// Each "\r\n\r\n" pair leaves a blank line between paragraphs in the help window.
        /// </summary>
        private const string SubscriptionsHelpText =
            "Subscriptions" + "\r\n\r\n"
            + "The window title is Manage Group Subscriptions. Groups is the list of notification groups. Choose the group whose people you are editing." + "\r\n\r\n"
            + "Each row is a person already saved on People. Subscriber Name is the name. Email, SMS, and Voice say how that person should receive messages for this group. Leader lets that person post updates on the private group page. A leader is a member of the group even when Email, SMS, and Voice are off." + "\r\n\r\n"
            + "Add New Person is on this window. Save stores the list. Close returns to the screen that opened this window. When a check was changed, Close asks whether to save. A person can be in more than one group.";

        /// <summary>
        /// Backing field for Instance; a disposed form here is replaced on the next access.
        /// </summary>
        private static FormGroupSubscriptions _instance;
        
        /// <summary>
        /// Initializes FormGroupSubscriptions UI and event handlers.
        /// </summary>
        public FormGroupSubscriptions()
        {
            // InitializeComponent wires SelectedIndexChanged, so when LoadGroups below selects
            // index 0, that handler already runs LoadSubscriptions during construction.
            InitializeComponent();
            // Must follow InitializeComponent, because the columns it renames are created there.
            ApplyCaptureLanguage();

            // Set the DataGridView height to 200px
            DataGridViewSubscriptions.Height = 200;

            _personPicker.PlaceNamesOnly(PanelBody, 16, 312, 700);

            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // Attach help button handler
            ButtonGroupSubscriptionsHelp.Click += ButtonGroupSubscriptionsHelp_Click;

            // Groups are filled in the constructor, once for each window made, so groups added
            // while this window stays open or hidden do not appear here.
            LoadGroups();
        }

        private void ButtonGroupSubscriptionsHelp_Click(object sender, EventArgs e)
        {
            // Passes this form as owner, so the help window belongs to this form.
            FormGeneralHelp.Show(this, "Subscriptions Help", SubscriptionsHelpText, "Manage Group Subscriptions", null, null);
        }

        

        /// <summary>
        /// Sets the initial selected group in ComboBoxGroups.
        /// </summary>
        /// <param name="groupName">The name of the group to select initially.</param>
        public void SetSelectedGroup(string groupName)
        {
            // Only stores the name; it takes effect in OnShown, so it must be called before the
            // form is shown. A name not in the list is silently dropped.
            _initialGroupToSelect = groupName;
        }

        /// <summary>
        /// Initializes form state when shown.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _subscriptionsChanged = false;

            // Set initial group if provided
            if (!string.IsNullOrEmpty(_initialGroupToSelect) && ComboBoxGroups.Items.Count > 0)
            {
                // IndexOf returns -1 when no item equals the stored name; the selection then stays
                // as LoadGroups left it.
                int index = ComboBoxGroups.Items.IndexOf(_initialGroupToSelect);
                if (index >= 0) // Explicitly check for -1 (not found); 0 is a valid index
                {
                    ComboBoxGroups.SelectedIndex = index;
                    // Note: SelectedIndexChanged will call LoadSubscriptions()
                }
                // Cleared even when the name was not found, so a later showing without a new
                // SetSelectedGroup keeps the current selection.
                _initialGroupToSelect = null; // Clear after applying
            }

            // Load subscriptions for the selected group (or first group if none selected)
            LoadSubscriptions();
            // Reset after the reload so that building the rows never counts as an edit.
            _subscriptionsChanged = false;
        }

        // Populate the ComboBox with group names
        private void LoadGroups()
        {
            // Clearing first keeps groups from being listed twice if this runs again on the same
            // form.
            ComboBoxGroups.Items.Clear();
            var groups = NotificationsDatabase.Instance.ReturnAllGroups();
            foreach (var group in groups)
            {
                ComboBoxGroups.Items.Add(group);
            }
            // Turning Sorted on after the adds sorts the whole list, so index 0 below is the first
            // group in sort order.
            ComboBoxGroups.Sorted = true;
            // Changing the selection from -1 to 0 raises SelectedIndexChanged and so loads the
            // rows. With no groups, nothing is selected and the grid lists everyone unchecked,
            // with editing on.
            if (ComboBoxGroups.Items.Count > 0)
                ComboBoxGroups.SelectedIndex = 0;
        }

        
        // Loads the subscription list and checkbox states for the current group.
        private void LoadSubscriptions()
        {
            // Null when nothing is selected; ComboBoxGroups_SelectedIndexChanged then skips its
            // unsaved-changes prompt.
            _loadedGroupName = ComboBoxGroups.SelectedItem?.ToString();
            DataGridViewSubscriptions.Rows.Clear();

            PeopleDatabase.Instance.CreatePeopleTable();
            var allPeople = PeopleDatabase.Instance.GetAllPeople();

            // Empty defaults make a missing group or no selection show every person with all boxes
            // unchecked.
            var currentGroupEmails = Array.Empty<int>();
            var currentGroupSms = Array.Empty<int>();
            var currentGroupVoice = Array.Empty<int>();
            var currentGroupLeaders = Array.Empty<int>();

            if (ComboBoxGroups.SelectedItem != null)
            {
                var groupName = ComboBoxGroups.SelectedItem.ToString();
                var st = NotificationsDatabase.Instance.GetStoredNotificationGroup(groupName);
                // A lookup with no value, or with an id of zero or less, counts as not stored.
                // Editing stays enabled, but the save will refuse this group.
                if (st.HasValue && st.Value.Id > 0)
                {
                    var g = st.Value;
                    // A link counts only while the team still exists; a link to a removed team
                    // falls back to the group's own stored lists.
                    bool linked = g.LinkedTeamId > 0 && TeamsDatabase.Instance.TeamExists(g.LinkedTeamId);
                    if (linked)
                    {
                        // The same roster array fills all three channels, so every roster member
                        // shows Email, SMS and Voice checked.
                        int[] rosterIds = TeamsDatabase.Instance.RosterIds(g.LinkedTeamId);
                        currentGroupEmails = rosterIds;
                        currentGroupSms = rosterIds;
                        currentGroupVoice = rosterIds;
                        var onRoster = new HashSet<int>(rosterIds);
                        // Leaders are kept only if they are on the roster. Example: roster {4, 9}
                        // and stored leaders {9, 12} give leaders {9}, so person 12 shows
                        // unchecked.
                        currentGroupLeaders = (g.LeaderPersonIds ?? Array.Empty<int>()).Where(id => onRoster.Contains(id)).ToArray();
                    }
                    else
                    {
                        currentGroupEmails = g.PersonIdsRegisteredForEmails;
                        currentGroupSms = g.PersonIdsRegisteredForSmsNotifications;
                        currentGroupVoice = g.PersonIdsRegisteredForVoiceCalls;
                        currentGroupLeaders = g.LeaderPersonIds ?? Array.Empty<int>();
                    }
                    // A linked group makes the grid read-only, and the flag is cleared through
                    // ApplySubscriptionEditing.
                    ApplySubscriptionEditing(linked);
                }
                else
                    ApplySubscriptionEditing(false);
            }
            else
            {
                ApplySubscriptionEditing(false);
            }

            // Each stored person gets a row whether or not they are in the group; the checks alone
            // show membership.
            foreach (var person in allPeople)
            {
                bool inEmail = Array.Exists(currentGroupEmails, id => id == person.PersonId);
                bool inSms = Array.Exists(currentGroupSms, id => id == person.PersonId);
                bool inVoice = Array.Exists(currentGroupVoice, id => id == person.PersonId);
                bool inLeader = Array.Exists(currentGroupLeaders, id => id == person.PersonId);

                // Get display name
                string displayName = string.IsNullOrWhiteSpace(person.PreferredName)
                    ? (person.FirstName + " " + person.LastName).Trim()
                    : (person.PreferredName + " " + person.LastName).Trim();

                // The values must follow the column order colId, colName, colEmail, colSms,
                // colVoice, colLeader.
                DataGridViewSubscriptions.Rows.Add(person.PersonId, displayName, inEmail, inSms, inVoice, inLeader);
            }
        }

        /// <summary>
        /// Returns true only when the transactional save succeeds. Callers use false to keep the
        /// window open or to restore the previous group. The group is looked up again by name at
        /// save time.
        /// </summary>
        private bool SaveGroupSubscriptions(string groupName)
        {
            if (string.IsNullOrWhiteSpace(groupName)) return false;
            var saveGroup = NotificationsDatabase.Instance.GetStoredNotificationGroup(groupName);
            if (!saveGroup.HasValue || saveGroup.Value.Id <= 0) return false;
            // Checked again here, since the group may have been linked to a team after the rows
            // were loaded.
            if (saveGroup.Value.LinkedTeamId > 0 && TeamsDatabase.Instance.TeamExists(saveGroup.Value.LinkedTeamId))
            {
                OwnedDialog.ShowMessage(this, Strings.NotificationGroups_LinkedReadOnly, Strings.NotificationGroups_Link_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            var storedGroup = saveGroup.Value;

            int groupId = storedGroup.Id;
            var emailIds = new List<int>();
            var smsIds = new List<int>();
            var voiceIds = new List<int>();
            var leaderIds = new List<int>();
            // A row with all four boxes unchecked adds its person to none of the lists.
            foreach (DataGridViewRow row in DataGridViewSubscriptions.Rows)
            {
                // Skips the placeholder new row and any row without an id.
                if (row.IsNewRow) continue;
                var cellId = row.Cells["colId"].Value;
                if (cellId == null || cellId == DBNull.Value) continue;
                int personId = Convert.ToInt32(cellId);
                bool email = GetBoolFromCell(row.Cells["colEmail"]);
                bool sms = GetBoolFromCell(row.Cells["colSms"]);
                bool voice = GetBoolFromCell(row.Cells["colVoice"]);
                bool leader = GetBoolFromCell(row.Cells["colLeader"]);
                if (email) emailIds.Add(personId);
                if (sms) smsIds.Add(personId);
                if (voice) voiceIds.Add(personId);
                if (leader) leaderIds.Add(personId);
            }

            // All four lists go to the store in one call.
            bool success = NotificationsDatabase.Instance.SaveGroupSubscriptionsInTransaction(groupId, emailIds, smsIds, voiceIds, leaderIds);
            if (success)
            {
                // Cleared only on success, so after a failed save Close and group changes still
                // prompt.
                _subscriptionsChanged = false;
                // The returned answer is ignored; the prompt serves only as a message.
                PrineZoMain.Instance.PromptForResponse("Subscriptions Updated", $"Subscriptions updated for group {groupName}", "OK", false);
                return true;
            }
            else
            {
                PrineZoMain.Instance.PromptForResponse("Error Saving Subscriptions", $"An error occurred while saving subscriptions for group {groupName}.", "OK", false);
                return false;
            }
        }

        // Converts a DataGridView cell value to a boolean; handles bool, string, numeric, and DBNull safely.
        private static bool GetBoolFromCell(DataGridViewCell cell)
        {
            // Null cells and DBNull count as unchecked. Other values go through Convert.ToBoolean:
            // a nonzero number gives true, and "True" or "False" in any letter case are accepted.
            var value = cell?.Value;
            if (value == null || value == DBNull.Value)
                return false;
            if (value is bool b)
                return b;
            return Convert.ToBoolean(value);
        }

        private void ComboBoxGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_revertingGroup) return;
            // Prompts only when there are unsaved edits, a group was loaded, and the selection
            // actually moved to a different group.
            if (_subscriptionsChanged && _loadedGroupName != null && _loadedGroupName != ComboBoxGroups.SelectedItem?.ToString())
            {
                string response = PrineZoMain.Instance.PromptForResponse("Unsaved Changes", $"There are unsaved changes for group {_loadedGroupName}. Do you want to save them?", "Yes", false, "", "No", false, "Cancel", false);
                // Cancel, or Yes followed by a failed save, puts the old group back and keeps the
                // edits. No falls through and reloads the new group, discarding the edits.
                if (response == "Cancel" || (response == "Yes" && !SaveGroupSubscriptions(_loadedGroupName)))
                {
                    _revertingGroup = true;
                    // Assigning SelectedItem raises this handler again; the guard above makes that
                    // call return at once.
                    ComboBoxGroups.SelectedItem = _loadedGroupName;
                    _revertingGroup = false;
                    return;
                }
            }
            LoadSubscriptions();
            _subscriptionsChanged = false;
        }

        // Save button: persists the current group's subscription settings from the grid.
        private void ButtonGroupSubscriptionsSave_Click(object sender, EventArgs e)
        {
            // With nothing selected there is no group to save to, so the save is not attempted.
            if (ComboBoxGroups.SelectedItem == null)
            {
                PrineZoMain.Instance.PromptForResponse("No Group Selected", $"Please select a group before saving subscriptions.", "OK", false);
                return;
            }

            string groupName = ComboBoxGroups.SelectedItem.ToString();
            // The result is not used; SaveGroupSubscriptions shows its own success, error or
            // read-only message.
            SaveGroupSubscriptions(groupName);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            if (_subscriptionsChanged)
            {
                string response = PrineZoMain.Instance.PromptForResponse("Unsaved Changes", "There are unsaved changes. Do you want to save before closing?", "Yes", false, "", "No", false, "Cancel", false);
                // On Yes the form closes only after a successful save; No skips saving and closes;
                // Cancel keeps the window open.
                if (response == "Yes")
                {
                    // Save the changes before closing
                    if (ComboBoxGroups.SelectedItem != null)
                    {
                        var groupName = ComboBoxGroups.SelectedItem.ToString();
                        if (!SaveGroupSubscriptions(groupName))
                        {
                            return; // Save failed, don't close
                        }
                    }
                    else
                    {
                        PrineZoMain.Instance.PromptForResponse("No Group Selected", $"Please select a group before saving subscriptions.", "OK", false);
                        return;
                    }
                }
                else if(response == "Cancel")
                {
                    return; // Do not close the window
                }
            }

            Close();
        }

        // Set the flag to indicate unsaved changes when a cell value changes in the DataGridView.
        private void DataGridViewSubscriptions_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Ignores changes while a linked group is shown, so read-only rows never mark the form
            // as changed.
            if (DataGridViewSubscriptions.ReadOnly)
                return;
            _subscriptionsChanged = true;
        }

        private void ApplySubscriptionEditing(bool linked)
        {
            // Linked groups turn off editing, adding and saving together, and also clear the
            // changed flag below so no save prompt appears for them.
            DataGridViewSubscriptions.ReadOnly = linked;
            ButtonAddNewPerson.Enabled = !linked;
            ButtonGroupSubscriptionsSave.Enabled = !linked;
            if (linked)
                _subscriptionsChanged = false;
        }

        private void ButtonAddNewPerson_Click(object sender, EventArgs e)
        {
            // Mirrors the disabled button, in case the click is raised while a linked group is
            // shown.
            if (DataGridViewSubscriptions.ReadOnly)
            {
                OwnedDialog.ShowMessage(this, Strings.NotificationGroups_LinkedReadOnly, Strings.NotificationGroups_Link_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (ComboBoxGroups.SelectedItem == null)
            {
                OwnedDialog.ShowMessage(this, "Select a group before adding a person.", "Manage Group Subscriptions", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Collects every person id now on the grid. These are passed to the picker, and the
            // chosen person is checked against them.
            var alreadyInGroup = new HashSet<int>();
            foreach (DataGridViewRow row in DataGridViewSubscriptions.Rows)
            {
                if (row.IsNewRow) continue;
                var cellId = row.Cells["colId"].Value;
                if (cellId != null && cellId != DBNull.Value)
                    alreadyInGroup.Add(Convert.ToInt32(cellId));
            }

            bool anyNotInGroup = false;
            // Since LoadSubscriptions gives each stored person a row, only people with a positive
            // id who were stored after the grid was last filled pass this test.
            foreach (var p in PeopleDatabase.Instance.GetAllPeople())
            {
                if (p.PersonId > 0 && !alreadyInGroup.Contains(p.PersonId))
                {
                    anyNotInGroup = true;
                    break;
                }
            }
            if (!anyNotInGroup)
            {
                OwnedDialog.ShowMessage(this, "Everyone is already in this group.", "Manage Group Subscriptions", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            _personPicker.HidePeopleAlreadyInGroup(alreadyInGroup);
            // No choice, or an id of zero or less, stops here with a request to choose.
            if (_personPicker.ChosenPerson is not { } person || person.PersonId <= 0)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("PersonPicker_NeedChoice"), "Manage Group Subscriptions", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (person.PersonId <= 0 || alreadyInGroup.Contains(person.PersonId))
            {
                OwnedDialog.ShowMessage(this, "That person is already in this group.", "Manage Group Subscriptions", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string displayName = string.IsNullOrWhiteSpace(person.PreferredName)
                ? (person.FirstName + " " + person.LastName).Trim()
                : (person.PreferredName + " " + person.LastName).Trim();

            // The new row starts with every box unchecked, yet it still sets the changed flag, so
            // Close will prompt.
            int newIndex = DataGridViewSubscriptions.Rows.Add(person.PersonId, displayName, false, false, false, false);
            _subscriptionsChanged = true;
            // The index is checked before the new row is selected and scrolled into view.
            if (newIndex >= 0 && newIndex < DataGridViewSubscriptions.Rows.Count)
            {
                DataGridViewSubscriptions.ClearSelection();
                DataGridViewSubscriptions.Rows[newIndex].Selected = true;
                DataGridViewSubscriptions.FirstDisplayedScrollingRowIndex = newIndex;
            }

            // Clears the picker so the next add starts empty.
            _personPicker.ClearPerson();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in InitializeComponent, so this null check skips it and
            // only base.Dispose runs.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes UI controls for FormGroupSubscriptions.
        /// </summary>
        private void InitializeComponent()
        {
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardSubscriptions = new RockCardPanel();
            LabelGroups = new Label();
            ComboBoxGroups = new ComboBox();
            label1 = new Label();
            DataGridViewSubscriptions = new DataGridView();
            colId = new DataGridViewTextBoxColumn();
            colName = new DataGridViewTextBoxColumn();
            colEmail = new DataGridViewCheckBoxColumn();
            colSms = new DataGridViewCheckBoxColumn();
            colVoice = new DataGridViewCheckBoxColumn();
            colLeader = new DataGridViewCheckBoxColumn();
            RockBottomBar = new RockBottomBar();
            ButtonGroupSubscriptionsHelp = new RockPillButton();
            ButtonAddNewPerson = new RockPillButton();
            ButtonGroupSubscriptionsSave = new RockPillButton();
            ButtonClose = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardSubscriptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)DataGridViewSubscriptions).BeginInit();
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
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(960, 64);
            RockHeaderBar.TabIndex = 0;
            // 
            // LabelBrand
            // 
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.GroupSubscriptions_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(690, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.GroupSubscriptions_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardSubscriptions);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new Size(960, 424);
            PanelBody.TabIndex = 1;
            // 
            // CardSubscriptions
            // 
            CardSubscriptions.BackColor = RockTheme.Card;
            CardSubscriptions.Controls.Add(LabelGroups);
            CardSubscriptions.Controls.Add(ComboBoxGroups);
            CardSubscriptions.Controls.Add(label1);
            CardSubscriptions.Controls.Add(DataGridViewSubscriptions);
            CardSubscriptions.Dock = DockStyle.Fill;
            CardSubscriptions.Location = new Point(12, 12);
            CardSubscriptions.Name = "CardSubscriptions";
            CardSubscriptions.Size = new Size(936, 400);
            CardSubscriptions.TabIndex = 0;
            // 
            // LabelGroups
            // 
            LabelGroups.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelGroups.ForeColor = RockTheme.Label;
            LabelGroups.Location = new Point(16, 16);
            LabelGroups.Name = "LabelGroups";
            LabelGroups.Size = new Size(110, 40);
            LabelGroups.TabIndex = 0;
            LabelGroups.Text = Strings.GroupSubscriptions_LabelGroups_Text;
            LabelGroups.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // ComboBoxGroups
            // 
            ComboBoxGroups.BackColor = Color.White;
            ComboBoxGroups.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ComboBoxGroups.ForeColor = RockTheme.Label;
            ComboBoxGroups.FormattingEnabled = true;
            ComboBoxGroups.Location = new Point(132, 16);
            ComboBoxGroups.Name = "ComboBoxGroups";
            ComboBoxGroups.Size = new Size(788, 38);
            ComboBoxGroups.TabIndex = 0;
            ComboBoxGroups.SelectedIndexChanged += ComboBoxGroups_SelectedIndexChanged;
            // 
            // label1
            // 
            label1.Font = new Font("Segoe UI", 16F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label1.ForeColor = RockTheme.Label;
            label1.Location = new Point(16, 64);
            label1.Name = "label1";
            label1.Size = new Size(200, 32);
            label1.TabIndex = 2;
            label1.Text = Strings.GroupSubscriptions_label1_Text;
            // 
            // DataGridViewSubscriptions
            // 
            DataGridViewSubscriptions.BackgroundColor = RockTheme.Page;
            DataGridViewSubscriptions.BorderStyle = BorderStyle.FixedSingle;
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = Color.FromArgb(226, 232, 240);
            dataGridViewCellStyle1.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            dataGridViewCellStyle1.ForeColor = RockTheme.Label;
            dataGridViewCellStyle1.SelectionBackColor = Color.FromArgb(226, 232, 240);
            dataGridViewCellStyle1.SelectionForeColor = RockTheme.Label;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
            DataGridViewSubscriptions.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            DataGridViewSubscriptions.ColumnHeadersHeight = 40;
            DataGridViewSubscriptions.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            DataGridViewSubscriptions.Columns.AddRange(new DataGridViewColumn[] { colId, colName, colEmail, colSms, colVoice, colLeader });
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = Color.White;
            dataGridViewCellStyle2.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            dataGridViewCellStyle2.ForeColor = RockTheme.Label;
            dataGridViewCellStyle2.SelectionBackColor = RockTheme.Header;
            dataGridViewCellStyle2.SelectionForeColor = Color.White;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            DataGridViewSubscriptions.DefaultCellStyle = dataGridViewCellStyle2;
            DataGridViewSubscriptions.EnableHeadersVisualStyles = false;
            DataGridViewSubscriptions.GridColor = RockTheme.CardBorder;
            DataGridViewSubscriptions.Location = new Point(16, 104);
            DataGridViewSubscriptions.Name = "DataGridViewSubscriptions";
            DataGridViewSubscriptions.RowHeadersWidth = 48;
            DataGridViewSubscriptions.RowTemplate.Height = 36;
            DataGridViewSubscriptions.Size = new Size(904, 280);
            DataGridViewSubscriptions.TabIndex = 1;
            DataGridViewSubscriptions.CellValueChanged += DataGridViewSubscriptions_CellValueChanged;
            // 
            // colId
            // 
            colId.HeaderText = "ID";
            colId.Name = "colId";
            colId.Width = 70;
            // 
            // colName
            // 
            colName.HeaderText = "Subscriber Name";
            colName.Name = "colName";
            colName.Width = 340;
            // 
            // colEmail
            // 
            colEmail.HeaderText = "Email";
            colEmail.Name = "colEmail";
            colEmail.Width = 110;
            // 
            // colSms
            // 
            colSms.HeaderText = "SMS";
            colSms.Name = "colSms";
            colSms.Width = 100;
            // 
            // colVoice
            // 
            colVoice.HeaderText = "Voice";
            colVoice.Name = "colVoice";
            colVoice.Width = 100;
            // 
            // colLeader
            // 
            colLeader.HeaderText = "Leader";
            colLeader.Name = "colLeader";
            colLeader.Width = 110;
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonGroupSubscriptionsHelp);
            RockBottomBar.Controls.Add(ButtonAddNewPerson);
            RockBottomBar.Controls.Add(ButtonGroupSubscriptionsSave);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 488);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(960, 72);
            RockBottomBar.TabIndex = 2;
            // 
            // ButtonGroupSubscriptionsHelp
            // 
            ButtonGroupSubscriptionsHelp.AccessibleName = Strings.GroupSubscriptions_ButtonGroupSubscriptionsHelp_AccessibleName;
            ButtonGroupSubscriptionsHelp.BackColor = RockTheme.Header;
            ButtonGroupSubscriptionsHelp.CenterText = true;
            ButtonGroupSubscriptionsHelp.FlatStyle = FlatStyle.Flat;
            ButtonGroupSubscriptionsHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonGroupSubscriptionsHelp.ForeColor = RockTheme.Danger;
            ButtonGroupSubscriptionsHelp.IsDanger = true;
            ButtonGroupSubscriptionsHelp.Location = new Point(620, 12);
            ButtonGroupSubscriptionsHelp.Name = "ButtonGroupSubscriptionsHelp";
            ButtonGroupSubscriptionsHelp.Size = new Size(120, 48);
            ButtonGroupSubscriptionsHelp.TabIndex = 5;
            ButtonGroupSubscriptionsHelp.TabStop = false;
            ButtonGroupSubscriptionsHelp.Text = Strings.GroupSubscriptions_ButtonGroupSubscriptionsHelp_Text;
            ButtonGroupSubscriptionsHelp.UseVisualStyleBackColor = false;
            // 
            // ButtonAddNewPerson
            // 
            ButtonAddNewPerson.BackColor = RockTheme.Header;
            ButtonAddNewPerson.CenterText = true;
            ButtonAddNewPerson.FlatStyle = FlatStyle.Flat;
            ButtonAddNewPerson.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonAddNewPerson.ForeColor = RockTheme.Header;
            ButtonAddNewPerson.IsLight = true;
            ButtonAddNewPerson.Location = new Point(12, 12);
            ButtonAddNewPerson.Name = "ButtonAddNewPerson";
            ButtonAddNewPerson.Size = new Size(220, 48);
            ButtonAddNewPerson.TabIndex = 2;
            ButtonAddNewPerson.Text = Strings.GroupSubscriptions_ButtonAddNewPerson_Text;
            ButtonAddNewPerson.UseVisualStyleBackColor = false;
            ButtonAddNewPerson.Click += ButtonAddNewPerson_Click;
            // 
            // ButtonGroupSubscriptionsSave
            // 
            ButtonGroupSubscriptionsSave.BackColor = RockTheme.Header;
            ButtonGroupSubscriptionsSave.CenterText = true;
            ButtonGroupSubscriptionsSave.FlatStyle = FlatStyle.Flat;
            ButtonGroupSubscriptionsSave.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonGroupSubscriptionsSave.ForeColor = Color.White;
            ButtonGroupSubscriptionsSave.IsPrimary = true;
            ButtonGroupSubscriptionsSave.Location = new Point(240, 12);
            ButtonGroupSubscriptionsSave.Name = "ButtonGroupSubscriptionsSave";
            ButtonGroupSubscriptionsSave.Size = new Size(160, 48);
            ButtonGroupSubscriptionsSave.TabIndex = 3;
            ButtonGroupSubscriptionsSave.Text = Strings.GroupSubscriptions_ButtonGroupSubscriptionsSave_Text;
            ButtonGroupSubscriptionsSave.UseVisualStyleBackColor = false;
            ButtonGroupSubscriptionsSave.Click += ButtonGroupSubscriptionsSave_Click;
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
            ButtonClose.Location = new Point(748, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(200, 48);
            ButtonClose.TabIndex = 4;
            ButtonClose.Text = Strings.GroupSubscriptions_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += ButtonClose_Click;
            // 
            // FormGroupSubscriptions
            // 
            AcceptButton = ButtonGroupSubscriptionsSave;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(960, 560);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = ComboBoxGroups;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormGroupSubscriptions";
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.GroupSubscriptions_Form_Text;
            TopMost = true;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardSubscriptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)DataGridViewSubscriptions).EndInit();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The container for component items.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardSubscriptions;
        private Label LabelGroups;
        /// <summary>
        /// Its SelectedIndexChanged handler drives both the reload and the unsaved-changes prompt;
        /// any code that sets the selection raises it too.
        /// </summary>
        private ComboBox ComboBoxGroups;
        private Label label1;
        private DataGridView DataGridViewSubscriptions;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonAddNewPerson;
        private RockPillButton ButtonClose;
        private Button ButtonSaveStreamHelp;
        private RockPillButton ButtonGroupSubscriptionsHelp;
        private RockPillButton ButtonGroupSubscriptionsSave;
        /// <summary>
        /// The Name values of these columns ("colId", "colEmail" and the rest) are the keys
        /// SaveGroupSubscriptions and ButtonAddNewPerson_Click use in row.Cells[...]. Renaming a
        /// column breaks those lookups.
        /// </summary>
        private DataGridViewTextBoxColumn colId;
        private DataGridViewTextBoxColumn colName;
        private DataGridViewCheckBoxColumn colEmail;
        private DataGridViewCheckBoxColumn colSms;
        private DataGridViewCheckBoxColumn colVoice;
        private DataGridViewCheckBoxColumn colLeader;
    }
}
