/*
 * Adds or edits one calendar entry through a form, keeping the entry's staffing and comments in
 * private lists until it is saved. PrepareNew or LoadItem fills the boxes and lists and then calls
 * LoadChoices, which fills the facility, room, team and role lists. The _loading flag stops the
 * combo box handlers from reacting while the form sets their values itself. Comments on a stored
 * entry are written at once; those for a new entry wait until the save succeeds. Saving goes
 * ReadForm, validation, status, then SaveItem with the base row version, with a comparison dialog
 * when the stored row changed meanwhile.
 */
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.UI;
using System.Globalization;

namespace PrineZo.Forms
{
    /// <summary>
    /// Add or edit one entry on the monthly calendar.
    ///
    /// The entry is only stored here. It does not create an Event or a Reservation.
    /// </summary>
    public class FormYearPlanItem : Form
    {
        /// <summary>
        /// One shared store used for every read and write in the form: loading, saving, adding and
        /// resolving comments.
        /// </summary>
        private readonly YearPlanDatabase _plans = YearPlanDatabase.Instance;

        /// <summary>The entry being edited, or null when the form is adding a new one.</summary>
        private YearPlanItemModel _original;

        /// <summary>The plan the entry belongs to. Set by <see cref="PrepareNew"/> or loaded with the entry.</summary>
        private int _planId;
        /// <summary>
        /// The plan's year, copied into PlanYear by ReadForm; PrepareNew also uses it to choose the
        /// starting date.
        /// </summary>
        private int _year;

        /// <summary>True while the form is filling its own boxes, so their events do nothing yet.</summary>
        private bool _loading;

        /// <summary>Staff needs held in memory until the entry is saved.</summary>
        private readonly List<YearPlanStaffNeed> _staffing = new List<YearPlanStaffNeed>();

        /// <summary>Comments held in memory. New ones are linked once the entry has its id.</summary>
        private readonly List<YearPlanCommentModel> _comments = new List<YearPlanCommentModel>();

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Controls built by InitializeComponent: the entry fields and lists sit in PanelBody,
        /// while Save, Help and Close sit in the bottom bar.
        /// </summary>
        private Label LabelTitle;
        private TextBox TextBoxTitle;
        private Label LabelMinistry;
        private TextBox TextBoxMinistry;
        private Label LabelDate;
        private DateTimePicker DateTimePickerDate;
        private Label LabelStart;
        private DateTimePicker DateTimePickerStart;
        private Label LabelEnd;
        private DateTimePicker DateTimePickerEnd;
        private Label LabelCost;
        private NumericUpDown NumericUpDownCost;
        private Label LabelFacility;
        private ComboBox ComboBoxFacility;
        private Label LabelRoom;
        private ComboBox ComboBoxRoom;
        private RockToggle ToggleReserveRoom;
        private Label LabelNotes;
        private TextBox TextBoxNotes;
        private Label LabelChanged;
        private Label LabelStaffing;
        private ListBox ListBoxStaffing;
        private Label LabelTeam;
        private ComboBox ComboBoxTeam;
        private Label LabelRole;
        private ComboBox ComboBoxRole;
        private Label LabelCount;
        private NumericUpDown NumericUpDownCount;
        private RockPillButton ButtonAddStaffing;
        private RockPillButton ButtonRemoveStaffing;
        private Label LabelComments;
        private ListBox ListBoxComments;
        private Label LabelComment;
        private TextBox TextBoxComment;
        private RockPillButton ButtonAddComment;
        private RockPillButton ButtonResolveComment;
        private RockPillButton ButtonSave;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonClose;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockBottomBar RockBottomBar;

        public FormYearPlanItem()
        {
            // Must run first, because every line below reaches controls that only
            // InitializeComponent creates.
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // A viewer can open an entry to read it, but cannot change it.
            bool editable = UserContext.CanUpdate("YearPlan");
            // Only the buttons and the toggle are disabled; the text boxes, pickers and lists stay
            // usable, so a viewer can type but cannot store anything, and ButtonSave_Click checks
            // the permission again.
            ButtonSave.Enabled = editable;
            ButtonAddStaffing.Enabled = editable;
            ButtonRemoveStaffing.Enabled = editable;
            ButtonAddComment.Enabled = editable;
            ButtonResolveComment.Enabled = editable;
            ToggleReserveRoom.Enabled = editable;
        }

        /// <summary>
        /// An empty entry for a plan. The form opens on this when the person chose Add from a day.
        /// </summary>
        public void PrepareNew(int planId, int year)
        {
            // A null original makes ReadForm produce ItemId 0, makes Save send base version 0, and
            // makes new comments wait in memory.
            _original = null;
            _planId = planId;
            _year = year;

            // Raised while the boxes are reset; LoadChoices raises and lowers it again on its own.
            _loading = true;

            TextBoxTitle.Clear();
            TextBoxMinistry.Clear();
            TextBoxNotes.Clear();
            TextBoxComment.Clear();
            // Count goes back to 1 because that is the control's Minimum; a lower value would be
            // out of range.
            NumericUpDownCost.Value = 0;
            NumericUpDownCount.Value = 1;
            ToggleReserveRoom.Checked = false;

            // A morning in January of the plan's year, on today's day of the month where it exists.
            DateTime start = new DateTime(year, 1, Math.Min(DateTime.DaysInMonth(year, 1), Math.Max(1, DateTime.Today.Day)), 9, 0, 0);
            // For the current year the default is today at 9:00 instead. Otherwise today's day of
            // the month is used in January, so today on the 20th gives day 20 of January, 9:00.
            if (year == DateTime.Today.Year)
            {
                start = DateTime.Today.Date.AddHours(9);
            }
            // The default entry lasts one hour, 9:00 to 10:00.
            SetTimes(start, start.AddHours(1));

            _staffing.Clear();
            _comments.Clear();
            ShowStaffing();
            ShowComments();

            LabelChanged.Text = Strings.Get("YearPlanItem_NotChanged");

            // Lowered before LoadChoices, which sets the flag itself; with no facility, room or
            // team it selects the "no facility", "whole facility" and "no team" rows and leaves
            // the role list empty.
            _loading = false;

            LoadChoices(null, null, 0);
        }

        /// <summary>Show an entry that is already on the plan.</summary>
        public void LoadItem(int itemId)
        {
            YearPlanItemModel item = _plans.GetItem(itemId);
            // A missing entry falls back to a blank one for plan 0 and next year, then tells the
            // person it was not found.
            if (item == null)
            {
                PrepareNew(0, DateTime.Today.Year + 1);
                Tell(Strings.Get("YearPlan_NotFound"));
                return;
            }

            // The loaded entry is kept as the base for the row version, the status change and the
            // published ids that ReadForm carries forward.
            _original = item;
            _planId = item.PlanId;
            _year = item.PlanYear;

            _loading = true;

            TextBoxTitle.Text = item.Title;
            TextBoxMinistry.Text = item.Ministry;
            TextBoxNotes.Text = item.Notes;
            TextBoxComment.Clear();
            // NumericUpDown throws when Value falls outside Minimum and Maximum, so the stored
            // cost is clamped to 0 through 1,000,000: a stored -5 shows 0 and 2,000,000 shows
            // 1,000,000.
            NumericUpDownCost.Value = Math.Min(NumericUpDownCost.Maximum, Math.Max(0, item.PlannedCost));
            ToggleReserveRoom.Checked = item.ReserveRoom;
            SetTimes(item.StartsAt, item.EndsAt);

            _staffing.Clear();
            // The private lists are new containers, so adding or removing rows does not change the
            // item's own lists; the elements themselves are the same objects.
            _staffing.AddRange(item.Staffing);
            _comments.Clear();
            _comments.AddRange(item.Comments);
            ShowStaffing();
            ShowComments();

            // Fills the change line with three arguments: the changer's name, the change time in
            // the short general format or an empty string when there is none, and the status text.
            LabelChanged.Text = string.Format(
                CultureInfo.CurrentCulture,
                Strings.Get("YearPlanItem_ChangedBy"),
                item.ChangedByName,
                item.ChangedAt.HasValue
                    ? item.ChangedAt.Value.ToString("g", CultureInfo.CurrentCulture)
                    : string.Empty,
                YearPlanMessages.Status(item.Status));

            _loading = false;

            // The entry stores no team, so the team list starts on the "no team" row; the stored
            // facility and room are selected again.
            LoadChoices(item.FacilityId, item.RoomId, 0);
        }

        /// <summary>Facility and team choices read from their modules. A failure leaves a list empty.</summary>
        private void LoadChoices(int? facilityId, int? roomId, int teamId)
        {
            // Clearing a list and setting SelectedIndex both raise SelectedIndexChanged. Without
            // the flag the facility handler would refill rooms with no room and lose the stored
            // one.
            _loading = true;

            ComboBoxFacility.Items.Clear();
            // The Id 0 row at index 0 stands for "no facility" and is what selection falls back
            // to.
            ComboBoxFacility.Items.Add(new FacilityChoice { Id = 0, Caption = Strings.Get("YearPlanItem_NoFacility") });
            try
            {
                foreach (FacilitiesDatabase.Facility facility in new FacilitiesDatabase().GetAllFacilities())
                {
                    ComboBoxFacility.Items.Add(new FacilityChoice { Id = facility.FacilityId, Caption = facility.FacilityName ?? string.Empty });
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not list facilities for the year plan.", ex);
            }

            // A null id is compared as 0, so it matches the "no facility" row; an id not in the
            // list also leaves index 0 selected.
            int facilitySelected = 0;
            for (int i = 0; i < ComboBoxFacility.Items.Count; i++)
            {
                if (ComboBoxFacility.Items[i] is FacilityChoice choice && choice.Id == (facilityId ?? 0))
                {
                    facilitySelected = i;
                    break;
                }
            }
            ComboBoxFacility.SelectedIndex = facilitySelected;

            // Rooms are filled from the requested facility id and room, not from the selection
            // event, which the flag blocks.
            FillRooms(facilityId, roomId);

            ComboBoxTeam.Items.Clear();
            ComboBoxTeam.Items.Add(new TeamChoice { Id = 0, Caption = Strings.Get("YearPlanItem_NoTeam") });
            try
            {
                List<TeamsDatabase.TeamRecord> teams = TeamsDatabase.Instance.ListTeams();
                // A null team list is treated like an empty one, leaving only the "no team" row.
                if (teams != null)
                {
                    foreach (TeamsDatabase.TeamRecord team in teams)
                    {
                        ComboBoxTeam.Items.Add(new TeamChoice { Id = team.TeamId, Caption = team.Name ?? string.Empty });
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not list teams for the year plan.", ex);
            }

            // Team 0 matches the "no team" row; an unknown team id also stays on index 0.
            int teamSelected = 0;
            for (int i = 0; i < ComboBoxTeam.Items.Count; i++)
            {
                if (ComboBoxTeam.Items[i] is TeamChoice choice && choice.Id == teamId)
                {
                    teamSelected = i;
                    break;
                }
            }
            ComboBoxTeam.SelectedIndex = teamSelected;

            // Role suggestions follow the selected team id; 0 leaves the list empty.
            FillRoles(teamId);

            _loading = false;
        }

        /// <summary>
        /// Rooms read from the facilities module for the chosen facility. A failure leaves the
        /// list empty, which still lets the entry be saved without a room.
        /// </summary>
        private void FillRooms(int? facilityId, int? roomId)
        {
            // The first row has a null RoomId and stands for booking the whole facility.
            ComboBoxRoom.Items.Clear();
            ComboBoxRoom.Items.Add(new RoomChoice { RoomId = null, Caption = Strings.Get("YearPlanItem_WholeFacility") });

            // Rooms are read only for a positive facility id; null or 0 leaves just the
            // whole-facility row.
            if (facilityId.HasValue && facilityId.Value > 0)
            {
                try
                {
                    foreach (FacilitiesDatabase.FacilityRoom room in new FacilitiesDatabase().GetRoomsInFacility(facilityId.Value))
                    {
                        ComboBoxRoom.Items.Add(new RoomChoice { RoomId = room.RoomId, Caption = room.RoomName ?? string.Empty });
                    }
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not list rooms for the year plan.", ex);
                }
            }

            int selected = 0;
            for (int i = 0; i < ComboBoxRoom.Items.Count; i++)
            {
                // Nullable comparison: a null roomId matches the whole-facility row, and a room
                // that is no longer listed leaves that row selected.
                if (ComboBoxRoom.Items[i] is RoomChoice choice && choice.RoomId == roomId)
                {
                    selected = i;
                    break;
                }
            }
            if (ComboBoxRoom.Items.Count > 0)
            {
                ComboBoxRoom.SelectedIndex = selected;
            }
        }

        /// <summary>The posts held by a team. A failure or an unknown team leaves the list empty.</summary>
        private void FillRoles(int teamId)
        {
            // Emptying the suggestions does not stop typing, because the role box is a DropDown
            // and accepts free text.
            ComboBoxRole.Items.Clear();
            if (teamId <= 0)
            {
                return;
            }

            try
            {
                foreach (string post in TeamsDatabase.Instance.PostsFor(teamId))
                {
                    ComboBoxRole.Items.Add(post);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not list team posts for the year plan.", ex);
            }
        }

        /// <summary>
        /// The "no facility" row gives null, so the saved entry has no facility rather than
        /// facility 0.
        /// </summary>
        private int? SelectedFacilityId()
        {
            if (ComboBoxFacility.SelectedItem is FacilityChoice choice && choice.Id > 0)
            {
                return choice.Id;
            }
            return null;
        }

        /// <summary>
        /// Gives 0 both for the "no team" row and when nothing is selected.
        /// </summary>
        private int SelectedTeamId()
        {
            if (ComboBoxTeam.SelectedItem is TeamChoice choice)
            {
                return choice.Id;
            }
            return 0;
        }

        /// <summary>
        /// Rebuilt from _staffing in the same order, so a list index is also a _staffing index;
        /// ButtonRemoveStaffing_Click relies on that.
        /// </summary>
        private void ShowStaffing()
        {
            ListBoxStaffing.Items.Clear();
            foreach (YearPlanStaffNeed need in _staffing)
            {
                // The team is optional. A need may name only the role, so the list never shows
                // a blank cell or a row with a leading space.
                string team = string.IsNullOrWhiteSpace(need.TeamName)
                    ? Strings.Get("YearPlanItem_NoTeam")
                    : need.TeamName;
                // Each row is count, role and team, joined by two spaces. Count 3, role Usher and
                // no team show as "3  Usher  " followed by the no-team caption.
                ListBoxStaffing.Items.Add(
                    need.Count.ToString(CultureInfo.CurrentCulture) + "  " + need.RoleName + "  " + team);
            }
        }

        /// <summary>
        /// Rebuilt from _comments in order, so ButtonResolveComment_Click can use the list index
        /// directly. A resolved comment gets the resolved caption added at the end.
        /// </summary>
        private void ShowComments()
        {
            ListBoxComments.Items.Clear();
            foreach (YearPlanCommentModel comment in _comments)
            {
                string resolved = comment.Resolved ? "  " + Strings.Get("YearPlanItem_Resolved") : string.Empty;
                ListBoxComments.Items.Add(
                    comment.AuthorName + "  " + comment.CreatedAt.ToString("g", CultureInfo.CurrentCulture) + "  " + comment.Body + resolved);
            }
        }

        /// <summary>
        /// The date picker gets midnight of the start day. The time pickers get full values, but
        /// only their hour and minute are read back, so the end value's date does not matter.
        /// </summary>
        private void SetTimes(DateTime start, DateTime end)
        {
            DateTimePickerDate.Value = start.Date;
            DateTimePickerStart.Value = start;
            DateTimePickerEnd.Value = end;
        }

        /// <summary>Date from the date control, time from a time control.</summary>
        private static DateTime Combine(DateTime day, DateTime time)
        {
            return new DateTime(day.Year, day.Month, day.Day, time.Hour, time.Minute, 0);
        }

        /// <summary>
        /// The person using the plan, for audit columns. With nobody signed in the name is
        /// "Unknown"; that never blocks a save, because the columns are advisory.
        /// </summary>
        private static (int UserId, string Username, int PersonId) Actor()
        {
            CurrentUser user = UserContext.Current;
            if (user == null)
            {
                return (0, "Unknown", 0);
            }
            // The name is trimmed, and a blank name is written as "Unknown" like a missing user.
            string username = string.IsNullOrWhiteSpace(user.Username) ? "Unknown" : user.Username.Trim();
            return (user.UserId, username, user.PersonId);
        }

        /// <summary>
        /// A new facility resets the room to the whole-facility row, because rooms belong to one
        /// facility.
        /// </summary>
        private void ComboBoxFacility_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_loading)
            {
                return;
            }
            FillRooms(SelectedFacilityId(), null);
        }

        private void ComboBoxTeam_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_loading)
            {
                return;
            }
            // The typed role is saved before the refill and put back afterwards, because clearing
            // the items can clear the text; a role typed before changing team survives.
            string typed = ComboBoxRole.Text;
            FillRoles(SelectedTeamId());
            ComboBoxRole.Text = typed;
        }

        private void ButtonAddStaffing_Click(object sender, EventArgs e)
        {
            // A role is required. The team is optional and the count comes from a control limited
            // to 1 through 500.
            string role = ComboBoxRole.Text.Trim();
            if (role.Length == 0)
            {
                Tell(Strings.Get("YearPlan_NeedStaff"));
                return;
            }

            // No selection gives TeamId 0. The "no team" row stores an empty name so ShowStaffing
            // shows the no-team caption instead of its text.
            TeamChoice team = ComboBoxTeam.SelectedItem as TeamChoice;
            // Adding the same team and role twice gives two separate rows; nothing is merged.
            _staffing.Add(new YearPlanStaffNeed
            {
                TeamId = team?.Id ?? 0,
                TeamName = team != null && team.Id > 0 ? team.Caption : string.Empty,
                RoleName = role,
                Count = (int)NumericUpDownCount.Value
            });
            // The list is redrawn from _staffing after every change, which keeps the list index
            // equal to the _staffing index.
            ShowStaffing();
        }

        private void ButtonRemoveStaffing_Click(object sender, EventArgs e)
        {
            int selected = ListBoxStaffing.SelectedIndex;
            // A click with no selected row does nothing.
            if (selected < 0 || selected >= _staffing.Count)
            {
                return;
            }
            _staffing.RemoveAt(selected);
            ShowStaffing();
        }

        private void ButtonAddComment_Click(object sender, EventArgs e)
        {
            string body = TextBoxComment.Text.Trim();
            // A blank comment is ignored without a message.
            if (body.Length == 0)
            {
                return;
            }

            (int userId, string author, _) = Actor();

            // An entry already on the plan stores its comments right away, so they cannot be
            // lost when the form closes. A new entry keeps them until it is saved.
            if (_original != null && _original.ItemId > 0)
            {
                // On failure the typed text stays in the box, so it can be tried again.
                if (!_plans.AddComment(_original.ItemId, body, userId, author))
                {
                    Tell(Strings.Get("YearPlan_NotSaved"));
                    return;
                }

                // Reload from the stored row so the comment's id and author are the real ones.
                _comments.Clear();
                // The whole list is replaced from the reloaded entry. If the entry cannot be read
                // back the list is left empty.
                YearPlanItemModel reloaded = _plans.GetItem(_original.ItemId);
                if (reloaded != null)
                {
                    _comments.AddRange(reloaded.Comments);
                }
            }
            else
            {
                // A held comment has no CommentId set; Save and ButtonResolveComment_Click use
                // that to treat it as not yet stored.
                _comments.Add(new YearPlanCommentModel
                {
                    AuthorUserId = userId,
                    AuthorName = author,
                    Body = body,
                    CreatedAt = DateTime.Now
                });
            }

            TextBoxComment.Clear();
            ShowComments();
        }

        private void ButtonResolveComment_Click(object sender, EventArgs e)
        {
            int selected = ListBoxComments.SelectedIndex;
            // A click with no selected comment does nothing.
            if (selected < 0 || selected >= _comments.Count)
            {
                return;
            }

            YearPlanCommentModel comment = _comments[selected];
            // The shared rules decide whether this comment may be resolved; if not, the click does
            // nothing.
            if (!YearPlanRules.CommentCanBeResolved(comment))
            {
                return;
            }

            // Stored comments are resolved in the store first, and the in-memory flag is only set
            // once that succeeds. Held comments are flagged in memory only.
            if (comment.CommentId > 0 && !_plans.ResolveComment(comment.CommentId))
            {
                Tell(Strings.Get("YearPlan_NotSaved"));
                return;
            }

            comment.Resolved = true;
            ShowComments();
        }

        /// <summary>
        /// Save the entry. A version conflict shows the other user's copy besides what was typed,
        /// so nobody's change is lost without being seen.
        /// </summary>
        private void ButtonSave_Click(object sender, EventArgs e)
        {
            // Checked again here, so a save is refused even if the button was reached while
            // enabled.
            if (!UserContext.CanUpdate("YearPlan"))
            {
                Tell(Strings.Get("YearPlan_NeedEdit"));
                return;
            }

            YearPlanItemModel proposed = ReadForm();
            // A null result means the entry is valid; any other value is a code that
            // YearPlanMessages turns into text.
            string problem = YearPlanRules.ValidateItem(proposed);
            if (problem != null)
            {
                Tell(YearPlanMessages.For(problem));
                return;
            }

            // The status depends on the stored entry before the change and on the proposed one; a
            // new entry has a null original.
            proposed.Status = YearPlanRules.StatusAfterSave(_original, proposed);

            (int userId, string username, _) = Actor();
            // A new entry sends base version 0. An existing one sends the version it was loaded
            // with, which lets the store notice a change made since then.
            int baseVersion = _original?.RowVersion ?? 0;

            YearPlanActionResult result = _plans.SaveItem(proposed, baseVersion, userId, username);

            if (result.Conflict && result.Stored != null)
            {
                // Another person changed this entry while the form was open. Show what is stored
                // beside what was just typed and let the person decide which one is right.
                using (FormYearPlanConflict conflict = new FormYearPlanConflict())
                {
                    conflict.ShowVersions(YearPlanRules.Describe(proposed), YearPlanRules.Describe(result.Stored));
                    // No means keep the stored copy, and OK means keep what was typed. Any other
                    // result leaves the form open with the typed values.
                    DialogResult choice = OwnedDialog.Show(this, conflict);

                    if (choice == DialogResult.No)
                    {
                        // Theirs wins: show the stored copy.
                        LoadItem(result.Stored.ItemId);
                        return;
                    }

                    if (choice != DialogResult.OK)
                    {
                        return;
                    }

                    // Mine wins.
                    YearPlanItemModel resolved = YearPlanRules.ResolveConflict("KeepMine", proposed, result.Stored);
                    if (resolved == null)
                    {
                        return;
                    }

                    // The status is worked out again against the stored copy, and the retry uses
                    // its RowVersion as the base. A second conflict on this retry is not offered
                    // again; only the check below handles it.
                    resolved.Status = YearPlanRules.StatusAfterSave(result.Stored, resolved);
                    result = _plans.SaveItem(resolved, result.Stored.RowVersion, userId, username);
                }
            }

            // On failure the form stays open with the typed values and shows the result code as
            // text.
            if (!result.Ok || result.Stored == null)
            {
                Tell(YearPlanMessages.For(result.Code));
                return;
            }

            // New comments were held in memory until the entry existed. Save them against the
            // stored entry so none of them is lost when the form closes.
            foreach (YearPlanCommentModel comment in _comments)
            {
                // Only comments without an id are written, so those already stored with a loaded
                // entry are not added twice.
                if (comment.CommentId <= 0)
                {
                    _plans.AddComment(result.Stored.ItemId, comment.Body, comment.AuthorUserId, comment.AuthorName);
                }
            }

            // OK tells the caller the entry was saved.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            // Opens the shared help form with localized topic and body text, the section name
            // "Monthly calendar" and the last two arguments null.
            FormGeneralHelp.Show(
                this,
                Strings.Get("YearPlanItem_HelpTopic"),
                Strings.Get("YearPlanItem_HelpBody"),
                "Monthly calendar",
                null,
                null);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            // Closing does not save; held staffing changes and held comments are dropped with the
            // form.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>The typed boxes as one entry, ready for validation and saving.</summary>
        private YearPlanItemModel ReadForm()
        {
            DateTime starts = Combine(DateTimePickerDate.Value, DateTimePickerStart.Value);
            DateTime ends = Combine(DateTimePickerDate.Value, DateTimePickerEnd.Value);
            // An end at or before the start moves to the next day: 22:00 to 01:00 ends at 01:00
            // the following day, and an equal start and end gives 24 hours.
            if (ends <= starts)
            {
                ends = ends.AddDays(1);
            }

            // The whole-facility row gives a null RoomId, but its caption is still stored as
            // RoomName.
            RoomChoice room = ComboBoxRoom.SelectedItem as RoomChoice;

            // ItemId 0 marks a new entry. The published event and reservation ids are carried over
            // from the loaded entry so a save keeps those links, and Staffing is a copy of the
            // in-memory list.
            return new YearPlanItemModel
            {
                ItemId = _original?.ItemId ?? 0,
                PlanId = _planId,
                PlanYear = _year,
                Title = TextBoxTitle.Text.Trim(),
                Ministry = TextBoxMinistry.Text.Trim(),
                StartsAt = starts,
                EndsAt = ends,
                PlannedCost = NumericUpDownCost.Value,
                FacilityId = SelectedFacilityId(),
                RoomId = room?.RoomId,
                RoomName = room == null ? string.Empty : room.Caption,
                ReserveRoom = ToggleReserveRoom.Checked,
                Notes = TextBoxNotes.Text.Trim(),
                PublishedEventId = _original?.PublishedEventId,
                PublishedReservationId = _original?.PublishedReservationId,
                Staffing = _staffing.ToList()
                // Status and the audit columns are decided in Save, where the user is known and
                // the conflict rules are checked.
            };
        }

        /// <summary>
        /// ComboBox shows each item through ToString, so Caption is what the person sees and Id is
        /// what the form uses.
        /// </summary>
        private sealed class FacilityChoice
        {
            public int Id { get; init; }
            public string Caption { get; init; } = string.Empty;
            public override string ToString() => Caption;
        }

        /// <summary>
        /// A null RoomId means the whole facility.
        /// </summary>
        private sealed class RoomChoice
        {
            public int? RoomId { get; init; }
            public string Caption { get; init; } = string.Empty;
            public override string ToString() => Caption;
        }

        private sealed class TeamChoice
        {
            public int Id { get; init; }
            public string Caption { get; init; } = string.Empty;
            public override string ToString() => Caption;
        }

        private void Tell(string message)
        {
            // Messages carry the form's title as their caption and only an OK button.
            OwnedDialog.ShowMessage(this, message, Strings.Get("YearPlanItem_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        /// <summary>
        /// Disposes the designer container when it exists and then the form's controls through the
        /// base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed layout and wires the event handlers. The role box is a DropDown, so any
        /// role can be typed, while facility, room and team are pick-only lists. Cost takes two
        /// decimals from 0 to 1,000,000, and count goes from 1 to 500 starting at 1. Close is the
        /// CancelButton, so Escape closes without saving, and the form stays on top.
        /// </summary>
        private void InitializeComponent()
        {
            ButtonAddStaffing = new RockPillButton();
            ButtonRemoveStaffing = new RockPillButton();
            ButtonAddComment = new RockPillButton();
            ButtonResolveComment = new RockPillButton();
            ButtonSave = new RockPillButton();
            ButtonHelp = new RockPillButton();
            ButtonClose = new RockPillButton();
            RockBottomBar = new RockBottomBar();
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            LabelTitle = new Label();
            TextBoxTitle = new TextBox();
            LabelMinistry = new Label();
            TextBoxMinistry = new TextBox();
            LabelDate = new Label();
            DateTimePickerDate = new DateTimePicker();
            LabelStart = new Label();
            DateTimePickerStart = new DateTimePicker();
            LabelEnd = new Label();
            DateTimePickerEnd = new DateTimePicker();
            LabelCost = new Label();
            NumericUpDownCost = new NumericUpDown();
            LabelFacility = new Label();
            ComboBoxFacility = new ComboBox();
            LabelRoom = new Label();
            ComboBoxRoom = new ComboBox();
            ToggleReserveRoom = new RockToggle();
            LabelNotes = new Label();
            TextBoxNotes = new TextBox();
            LabelChanged = new Label();
            LabelStaffing = new Label();
            ListBoxStaffing = new ListBox();
            LabelTeam = new Label();
            ComboBoxTeam = new ComboBox();
            LabelRole = new Label();
            ComboBoxRole = new ComboBox();
            LabelCount = new Label();
            NumericUpDownCount = new NumericUpDown();
            LabelComments = new Label();
            ListBoxComments = new ListBox();
            LabelComment = new Label();
            TextBoxComment = new TextBox();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)NumericUpDownCost).BeginInit();
            ((System.ComponentModel.ISupportInitialize)NumericUpDownCount).BeginInit();
            SuspendLayout();
            //
            // LabelTitle
            //
            LabelTitle.Font = new Font("Segoe UI", 14F);
            LabelTitle.Location = new Point(16, 8);
            LabelTitle.Name = "LabelTitle";
            LabelTitle.Size = new Size(600, 28);
            LabelTitle.Text = Strings.Get("YearPlanItem_LabelTitle_Text");
            //
            // TextBoxTitle
            //
            TextBoxTitle.Font = new Font("Segoe UI", 14F);
            TextBoxTitle.Location = new Point(16, 36);
            TextBoxTitle.Name = "TextBoxTitle";
            TextBoxTitle.Size = new Size(600, 32);
            //
            // LabelMinistry
            //
            LabelMinistry.Font = new Font("Segoe UI", 14F);
            LabelMinistry.Location = new Point(16, 76);
            LabelMinistry.Name = "LabelMinistry";
            LabelMinistry.Size = new Size(600, 28);
            LabelMinistry.Text = Strings.Get("YearPlanItem_LabelMinistry_Text");
            //
            // TextBoxMinistry
            //
            TextBoxMinistry.Font = new Font("Segoe UI", 14F);
            TextBoxMinistry.Location = new Point(16, 104);
            TextBoxMinistry.Name = "TextBoxMinistry";
            TextBoxMinistry.Size = new Size(600, 32);
            //
            // LabelDate
            //
            LabelDate.Font = new Font("Segoe UI", 14F);
            LabelDate.Location = new Point(16, 144);
            LabelDate.Name = "LabelDate";
            LabelDate.Size = new Size(180, 28);
            LabelDate.Text = Strings.Get("YearPlanItem_LabelDate_Text");
            //
            // DateTimePickerDate
            //
            DateTimePickerDate.Font = new Font("Segoe UI", 14F);
            DateTimePickerDate.Format = DateTimePickerFormat.Short;
            DateTimePickerDate.Location = new Point(16, 172);
            DateTimePickerDate.Name = "DateTimePickerDate";
            DateTimePickerDate.Size = new Size(180, 32);
            //
            // LabelStart
            //
            LabelStart.Font = new Font("Segoe UI", 14F);
            LabelStart.Location = new Point(210, 144);
            LabelStart.Name = "LabelStart";
            LabelStart.Size = new Size(160, 28);
            LabelStart.Text = Strings.Get("YearPlanItem_LabelStart_Text");
            //
            // DateTimePickerStart
            //
            DateTimePickerStart.Font = new Font("Segoe UI", 14F);
            DateTimePickerStart.Format = DateTimePickerFormat.Time;
            DateTimePickerStart.Location = new Point(210, 172);
            DateTimePickerStart.Name = "DateTimePickerStart";
            DateTimePickerStart.ShowUpDown = true;
            DateTimePickerStart.Size = new Size(160, 32);
            //
            // LabelEnd
            //
            LabelEnd.Font = new Font("Segoe UI", 14F);
            LabelEnd.Location = new Point(384, 144);
            LabelEnd.Name = "LabelEnd";
            LabelEnd.Size = new Size(230, 28);
            LabelEnd.Text = Strings.Get("YearPlanItem_LabelEnd_Text");
            //
            // DateTimePickerEnd
            //
            DateTimePickerEnd.Font = new Font("Segoe UI", 14F);
            DateTimePickerEnd.Format = DateTimePickerFormat.Time;
            DateTimePickerEnd.Location = new Point(384, 172);
            DateTimePickerEnd.Name = "DateTimePickerEnd";
            DateTimePickerEnd.ShowUpDown = true;
            DateTimePickerEnd.Size = new Size(230, 32);
            //
            // LabelCost
            //
            LabelCost.Font = new Font("Segoe UI", 14F);
            LabelCost.Location = new Point(16, 212);
            LabelCost.Name = "LabelCost";
            LabelCost.Size = new Size(180, 28);
            LabelCost.Text = Strings.Get("YearPlanItem_LabelCost_Text");
            //
            // NumericUpDownCost
            //
            NumericUpDownCost.DecimalPlaces = 2;
            NumericUpDownCost.Font = new Font("Segoe UI", 14F);
            NumericUpDownCost.Location = new Point(16, 240);
            NumericUpDownCost.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            NumericUpDownCost.Name = "NumericUpDownCost";
            NumericUpDownCost.Size = new Size(180, 32);
            NumericUpDownCost.ThousandsSeparator = true;
            //
            // LabelFacility
            //
            LabelFacility.Font = new Font("Segoe UI", 14F);
            LabelFacility.Location = new Point(220, 212);
            LabelFacility.Name = "LabelFacility";
            LabelFacility.Size = new Size(396, 28);
            LabelFacility.Text = Strings.Get("YearPlanItem_LabelFacility_Text");
            //
            // ComboBoxFacility
            //
            ComboBoxFacility.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxFacility.Font = new Font("Segoe UI", 14F);
            ComboBoxFacility.Location = new Point(220, 240);
            ComboBoxFacility.Name = "ComboBoxFacility";
            ComboBoxFacility.Size = new Size(396, 32);
            ComboBoxFacility.SelectedIndexChanged += ComboBoxFacility_SelectedIndexChanged;
            //
            // LabelRoom
            //
            LabelRoom.Font = new Font("Segoe UI", 14F);
            LabelRoom.Location = new Point(16, 280);
            LabelRoom.Name = "LabelRoom";
            LabelRoom.Size = new Size(600, 28);
            LabelRoom.Text = Strings.Get("YearPlanItem_LabelRoom_Text");
            //
            // ComboBoxRoom
            //
            ComboBoxRoom.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxRoom.Font = new Font("Segoe UI", 14F);
            ComboBoxRoom.Location = new Point(16, 308);
            ComboBoxRoom.Name = "ComboBoxRoom";
            ComboBoxRoom.Size = new Size(600, 32);
            //
            // ToggleReserveRoom
            //
            ToggleReserveRoom.Font = new Font("Segoe UI Semibold", 16F);
            ToggleReserveRoom.Location = new Point(16, 352);
            ToggleReserveRoom.Name = "ToggleReserveRoom";
            ToggleReserveRoom.Size = new Size(600, 56);
            ToggleReserveRoom.Text = Strings.Get("YearPlanItem_ToggleReserveRoom_Text");
            //
            // LabelNotes
            //
            LabelNotes.Font = new Font("Segoe UI", 14F);
            LabelNotes.Location = new Point(16, 416);
            LabelNotes.Name = "LabelNotes";
            LabelNotes.Size = new Size(600, 28);
            LabelNotes.Text = Strings.Get("YearPlanItem_LabelNotes_Text");
            //
            // TextBoxNotes
            //
            TextBoxNotes.Font = new Font("Segoe UI", 14F);
            TextBoxNotes.Location = new Point(16, 444);
            TextBoxNotes.Multiline = true;
            TextBoxNotes.Name = "TextBoxNotes";
            TextBoxNotes.ScrollBars = ScrollBars.Vertical;
            TextBoxNotes.Size = new Size(600, 120);
            //
            // LabelChanged
            //
            LabelChanged.Font = new Font("Segoe UI", 12F);
            LabelChanged.Location = new Point(16, 572);
            LabelChanged.Name = "LabelChanged";
            LabelChanged.Size = new Size(600, 48);
            LabelChanged.Text = Strings.Get("YearPlanItem_LabelChanged_Text");
            //
            // LabelStaffing
            //
            LabelStaffing.Font = new Font("Segoe UI", 14F);
            LabelStaffing.Location = new Point(640, 8);
            LabelStaffing.Name = "LabelStaffing";
            LabelStaffing.Size = new Size(600, 28);
            LabelStaffing.Text = Strings.Get("YearPlanItem_LabelStaffing_Text");
            //
            // ListBoxStaffing
            //
            ListBoxStaffing.Font = new Font("Segoe UI", 12F);
            ListBoxStaffing.IntegralHeight = false;
            ListBoxStaffing.Location = new Point(640, 36);
            ListBoxStaffing.Name = "ListBoxStaffing";
            ListBoxStaffing.Size = new Size(600, 120);
            //
            // LabelTeam
            //
            LabelTeam.Font = new Font("Segoe UI", 14F);
            LabelTeam.Location = new Point(640, 164);
            LabelTeam.Name = "LabelTeam";
            LabelTeam.Size = new Size(280, 28);
            LabelTeam.Text = Strings.Get("YearPlanItem_LabelTeam_Text");
            //
            // ComboBoxTeam
            //
            ComboBoxTeam.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxTeam.Font = new Font("Segoe UI", 14F);
            ComboBoxTeam.Location = new Point(640, 192);
            ComboBoxTeam.Name = "ComboBoxTeam";
            ComboBoxTeam.Size = new Size(280, 32);
            ComboBoxTeam.SelectedIndexChanged += ComboBoxTeam_SelectedIndexChanged;
            //
            // LabelRole
            //
            LabelRole.Font = new Font("Segoe UI", 14F);
            LabelRole.Location = new Point(936, 164);
            LabelRole.Name = "LabelRole";
            LabelRole.Size = new Size(304, 28);
            LabelRole.Text = Strings.Get("YearPlanItem_LabelRole_Text");
            //
            // ComboBoxRole
            //
            ComboBoxRole.DropDownStyle = ComboBoxStyle.DropDown;
            ComboBoxRole.Font = new Font("Segoe UI", 14F);
            ComboBoxRole.Location = new Point(936, 192);
            ComboBoxRole.Name = "ComboBoxRole";
            ComboBoxRole.Size = new Size(304, 32);
            //
            // LabelCount
            //
            LabelCount.Font = new Font("Segoe UI", 14F);
            LabelCount.Location = new Point(640, 232);
            LabelCount.Name = "LabelCount";
            LabelCount.Size = new Size(200, 28);
            LabelCount.Text = Strings.Get("YearPlanItem_LabelCount_Text");
            //
            // NumericUpDownCount
            //
            NumericUpDownCount.Font = new Font("Segoe UI", 14F);
            NumericUpDownCount.Location = new Point(640, 260);
            NumericUpDownCount.Maximum = new decimal(new int[] { 500, 0, 0, 0 });
            NumericUpDownCount.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            NumericUpDownCount.Name = "NumericUpDownCount";
            NumericUpDownCount.Size = new Size(120, 32);
            NumericUpDownCount.Value = new decimal(new int[] { 1, 0, 0, 0 });
            //
            // ButtonAddStaffing
            //
            ButtonAddStaffing.CenterText = true;
            ButtonAddStaffing.Font = new Font("Segoe UI Semibold", 12F);
            ButtonAddStaffing.IsLight = true;
            ButtonAddStaffing.Location = new Point(776, 252);
            ButtonAddStaffing.Name = "ButtonAddStaffing";
            ButtonAddStaffing.Size = new Size(220, 48);
            ButtonAddStaffing.Text = Strings.Get("YearPlanItem_ButtonAddStaffing_Text");
            ButtonAddStaffing.Click += ButtonAddStaffing_Click;
            //
            // ButtonRemoveStaffing
            //
            ButtonRemoveStaffing.CenterText = true;
            ButtonRemoveStaffing.Font = new Font("Segoe UI Semibold", 12F);
            ButtonRemoveStaffing.IsLight = true;
            ButtonRemoveStaffing.Location = new Point(1008, 252);
            ButtonRemoveStaffing.Name = "ButtonRemoveStaffing";
            ButtonRemoveStaffing.Size = new Size(232, 48);
            ButtonRemoveStaffing.Text = Strings.Get("YearPlanItem_ButtonRemoveStaffing_Text");
            ButtonRemoveStaffing.Click += ButtonRemoveStaffing_Click;
            //
            // LabelComments
            //
            LabelComments.Font = new Font("Segoe UI", 14F);
            LabelComments.Location = new Point(640, 312);
            LabelComments.Name = "LabelComments";
            LabelComments.Size = new Size(600, 28);
            LabelComments.Text = Strings.Get("YearPlanItem_LabelComments_Text");
            //
            // ListBoxComments
            //
            ListBoxComments.Font = new Font("Segoe UI", 12F);
            ListBoxComments.IntegralHeight = false;
            ListBoxComments.Location = new Point(640, 340);
            ListBoxComments.Name = "ListBoxComments";
            ListBoxComments.Size = new Size(600, 150);
            //
            // LabelComment
            //
            LabelComment.Font = new Font("Segoe UI", 14F);
            LabelComment.Location = new Point(640, 498);
            LabelComment.Name = "LabelComment";
            LabelComment.Size = new Size(600, 28);
            LabelComment.Text = Strings.Get("YearPlanItem_LabelComment_Text");
            //
            // TextBoxComment
            //
            TextBoxComment.Font = new Font("Segoe UI", 14F);
            TextBoxComment.Location = new Point(640, 526);
            TextBoxComment.Multiline = true;
            TextBoxComment.Name = "TextBoxComment";
            TextBoxComment.Size = new Size(600, 56);
            //
            // ButtonAddComment
            //
            ButtonAddComment.CenterText = true;
            ButtonAddComment.Font = new Font("Segoe UI Semibold", 12F);
            ButtonAddComment.IsLight = true;
            ButtonAddComment.Location = new Point(640, 592);
            ButtonAddComment.Name = "ButtonAddComment";
            ButtonAddComment.Size = new Size(180, 48);
            ButtonAddComment.Text = Strings.Get("YearPlanItem_ButtonAddComment_Text");
            ButtonAddComment.Click += ButtonAddComment_Click;
            //
            // ButtonResolveComment
            //
            ButtonResolveComment.CenterText = true;
            ButtonResolveComment.Font = new Font("Segoe UI Semibold", 12F);
            ButtonResolveComment.IsLight = true;
            ButtonResolveComment.Location = new Point(832, 592);
            ButtonResolveComment.Name = "ButtonResolveComment";
            ButtonResolveComment.Size = new Size(250, 48);
            ButtonResolveComment.Text = Strings.Get("YearPlanItem_ButtonResolveComment_Text");
            ButtonResolveComment.Click += ButtonResolveComment_Click;
            //
            // ButtonSave
            //
            ButtonSave.CenterText = true;
            ButtonSave.Font = new Font("Segoe UI Semibold", 15F);
            ButtonSave.IsPrimary = true;
            ButtonSave.Location = new Point(16, 12);
            ButtonSave.Name = "ButtonSave";
            ButtonSave.Size = new Size(200, 48);
            ButtonSave.Text = Strings.Get("YearPlanItem_ButtonSave_Text");
            ButtonSave.Click += ButtonSave_Click;
            //
            // ButtonHelp
            //
            ButtonHelp.CenterText = true;
            ButtonHelp.FlatStyle = FlatStyle.Flat;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F);
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(976, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.Text = Strings.Get("YearPlanItem_ButtonHelp_Text");
            ButtonHelp.Click += ButtonHelp_Click;
            //
            // ButtonClose
            //
            ButtonClose.CenterText = true;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F);
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(1108, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.Text = Strings.Get("YearPlanItem_ButtonClose_Text");
            ButtonClose.Click += ButtonClose_Click;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonSave);
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 788);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(1280, 72);
            //
            // LabelBrand
            //
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.Text = Strings.Get("YearPlanItem_LabelBrand_Text");
            //
            // LabelPageTitle
            //
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(1010, 36);
            LabelPageTitle.Text = Strings.Get("YearPlanItem_LabelPageTitle_Text");
            LabelPageTitle.TextAlign = ContentAlignment.MiddleLeft;
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(1280, 64);
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(LabelTitle);
            PanelBody.Controls.Add(TextBoxTitle);
            PanelBody.Controls.Add(LabelMinistry);
            PanelBody.Controls.Add(TextBoxMinistry);
            PanelBody.Controls.Add(LabelDate);
            PanelBody.Controls.Add(DateTimePickerDate);
            PanelBody.Controls.Add(LabelStart);
            PanelBody.Controls.Add(DateTimePickerStart);
            PanelBody.Controls.Add(LabelEnd);
            PanelBody.Controls.Add(DateTimePickerEnd);
            PanelBody.Controls.Add(LabelCost);
            PanelBody.Controls.Add(NumericUpDownCost);
            PanelBody.Controls.Add(LabelFacility);
            PanelBody.Controls.Add(ComboBoxFacility);
            PanelBody.Controls.Add(LabelRoom);
            PanelBody.Controls.Add(ComboBoxRoom);
            PanelBody.Controls.Add(ToggleReserveRoom);
            PanelBody.Controls.Add(LabelNotes);
            PanelBody.Controls.Add(TextBoxNotes);
            PanelBody.Controls.Add(LabelChanged);
            PanelBody.Controls.Add(LabelStaffing);
            PanelBody.Controls.Add(ListBoxStaffing);
            PanelBody.Controls.Add(LabelTeam);
            PanelBody.Controls.Add(ComboBoxTeam);
            PanelBody.Controls.Add(LabelRole);
            PanelBody.Controls.Add(ComboBoxRole);
            PanelBody.Controls.Add(LabelCount);
            PanelBody.Controls.Add(NumericUpDownCount);
            PanelBody.Controls.Add(ButtonAddStaffing);
            PanelBody.Controls.Add(ButtonRemoveStaffing);
            PanelBody.Controls.Add(LabelComments);
            PanelBody.Controls.Add(ListBoxComments);
            PanelBody.Controls.Add(LabelComment);
            PanelBody.Controls.Add(TextBoxComment);
            PanelBody.Controls.Add(ButtonAddComment);
            PanelBody.Controls.Add(ButtonResolveComment);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(1280, 724);
            //
            // FormYearPlanItem
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(1280, 860);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormYearPlanItem";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.Get("YearPlanItem_Form_Text");
            TopMost = true;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            PanelBody.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)NumericUpDownCost).EndInit();
            ((System.ComponentModel.ISupportInitialize)NumericUpDownCount).EndInit();
            ResumeLayout(false);
        }
    }
}
