/*
 * Edits church facilities, their rooms, floor plans and map pins, plus the two calendar IDs, with
 * all data going through one FacilitiesDatabase and the application settings. Three in-memory
 * lists mirror the facility list box, the room list box and the floor-plan combo by index.
 * Choosing a facility fills its fields and reloads its rooms and plans. Each save or delete writes
 * to the database and then reloads the affected list, reselecting by id. A new facility or room is
 * started by clearing the selection, so the next save adds instead of updating. Pins are placed in
 * a separate placer dialog, and only the pin of the chosen facility or room is written back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Manage Facilities: the buildings and their rooms, where they sit on the campus map and the
    /// floor plans, and the Google calendar IDs that approved reservations and public events go to.
    /// </summary>
    public partial class FormFacilityEditor : Form
    {
        private readonly FacilitiesDatabase _database = new FacilitiesDatabase();
        /// <summary>
        /// Held in the same order as ListBoxFacilities, so a list box index reads straight into
        /// this list; _rooms and _floorPlans do the same for ListBoxRooms and ComboFloorPlan.
        /// </summary>
        private List<FacilitiesDatabase.Facility> _facilities = new List<FacilitiesDatabase.Facility>();
        private List<FacilitiesDatabase.FacilityRoom> _rooms = new List<FacilitiesDatabase.FacilityRoom>();
        private List<FacilitiesDatabase.FloorPlan> _floorPlans = new List<FacilitiesDatabase.FloorPlan>();
        /// <summary>
        /// True only while LoadFloorPlans refills the combo; ButtonPlaceRoom_Click returns at once
        /// while it is set.
        /// </summary>
        private bool _filling;

        public FormFacilityEditor()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Calendar IDs come from application settings, not the facilities database, and are
            // written back only by ButtonSaveCalendarIds_Click.
            TextBoxCalendarId.Text = FormApplicationSettings.Instance.GetFacilitiesCalendarId();
            TextBoxPublicCalendarId.Text = FormApplicationSettings.Instance.GetPublicCalendarId();
            // With 0, the fallback in LoadFacilities selects the first facility by name, or shows
            // blank fields when there are none.
            LoadFacilities(0);
        }

        /// <summary>
        /// Opens on the facility that holds the room and selects the room. A room id of 0 or less,
        /// or one that is not found, leaves the first facility selected.
        /// </summary>
        public void SelectFacilityRoom(int roomId)
        {
            if (roomId <= 0)
                return;
            // The lookup result is treated as absent when its id is 0 or less.
            FacilitiesDatabase.FacilityRoom room = _database.GetRoomById(roomId);
            if (room.RoomId <= 0)
                return;
            int facilityIndex = _facilities.FindIndex(f => f.FacilityId == room.FacilityId);
            if (facilityIndex < 0)
                return;
            // Setting the index runs ListBoxFacilities_SelectedIndexChanged, which reloads _rooms
            // for this facility before the room search below.
            ListBoxFacilities.SelectedIndex = facilityIndex;
            int roomIndex = _rooms.FindIndex(r => r.RoomId == roomId);
            if (roomIndex >= 0)
                ListBoxRooms.SelectedIndex = roomIndex;
        }

        /// <summary>Example calendar IDs in place of the church's own, for manual screenshots.</summary>
        public void ShowCaptureCalendarIds()
        {
            // Only the text boxes change; nothing is stored unless ButtonSaveCalendarIds_Click
            // runs afterwards.
            TextBoxCalendarId.Text = "facilities@example.org";
            TextBoxPublicCalendarId.Text = "calendar@example.org";
        }

        private FacilitiesDatabase.Facility? SelectedFacility()
        {
            int index = ListBoxFacilities.SelectedIndex;
            // Returns null for -1, which is the value after ClearSelected, and for any index
            // beyond the backing list.
            return index >= 0 && index < _facilities.Count ? _facilities[index] : null;
        }

        private FacilitiesDatabase.FacilityRoom? SelectedRoom()
        {
            int index = ListBoxRooms.SelectedIndex;
            return index >= 0 && index < _rooms.Count ? _rooms[index] : null;
        }

        private void LoadFacilities(int selectFacilityId)
        {
            // Sorting ignores case under the current culture, so "annex" comes before "Chapel";
            // the list box is filled in the same order so indexes line up.
            _facilities = _database.GetAllFacilities().OrderBy(f => f.FacilityName, StringComparer.CurrentCultureIgnoreCase).ToList();
            ListBoxFacilities.Items.Clear();
            foreach (FacilitiesDatabase.Facility facility in _facilities)
                ListBoxFacilities.Items.Add(facility.FacilityName ?? string.Empty);
            // The wanted facility is found by id, since a rename can move it in the sorted order;
            // if it is gone, the first facility is used instead.
            int index = _facilities.FindIndex(f => f.FacilityId == selectFacilityId);
            if (index < 0 && _facilities.Count > 0)
                index = 0;
            if (index >= 0)
                ListBoxFacilities.SelectedIndex = index;
            else
                ShowFacility(new FacilitiesDatabase.Facility());
        }

        private void ListBoxFacilities_SelectedIndexChanged(object sender, EventArgs e)
        {
            FacilitiesDatabase.Facility? facility = SelectedFacility();
            // An empty selection, such as after ClearSelected, leaves the fields as they are.
            if (facility.HasValue)
                ShowFacility(facility.Value);
        }

        private void ShowFacility(FacilitiesDatabase.Facility facility)
        {
            TextBoxFacilityName.Text = facility.FacilityName ?? string.Empty;
            TextBoxFacilityDescription.Text = facility.Description ?? string.Empty;
            TextBoxFacilityLocation.Text = facility.Location ?? string.Empty;
            NumericFacilityCapacity.Value = Clamp(NumericFacilityCapacity, facility.Capacity);
            NumericSetupBuffer.Value = Clamp(NumericSetupBuffer, facility.SetupBufferMinutes);
            NumericTeardownBuffer.Value = Clamp(NumericTeardownBuffer, facility.TeardownBufferMinutes);
            CheckBoxFacilityReservable.Checked = facility.IsReservable;
            CheckBoxFacilityActive.Checked = facility.IsActive;
            // Floor count and basement are stored apart from the facility record and are read by
            // its id.
            _database.GetFacilityFloorSettings(facility.FacilityId, out int floorCount, out bool hasBasement);
            NumericFloorCount.Value = Clamp(NumericFloorCount, floorCount);
            CheckBoxBasement.Checked = hasBasement;
            // The room list and the plan list are reloaded for each facility that is shown.
            LoadRooms(facility.FacilityId, 0);
            LoadFloorPlans(facility.FacilityId);
        }

        /// <summary>
        /// Keeps a stored value within the box's range, because NumericUpDown.Value throws outside
        /// Minimum to Maximum; with a range of 0 to 100, 250 shows as 100 and -5 shows as 0.
        /// </summary>
        private static decimal Clamp(NumericUpDown box, int value) => Math.Min(box.Maximum, Math.Max(box.Minimum, value));

        private void LoadRooms(int facilityId, int selectRoomId)
        {
            // An id of 0 or less stands for an unsaved facility and gets an empty list without a
            // database call.
            _rooms = facilityId > 0 ? _database.GetRoomsInFacility(facilityId) : new List<FacilitiesDatabase.FacilityRoom>();
            ListBoxRooms.Items.Clear();
            foreach (FacilitiesDatabase.FacilityRoom room in _rooms)
                ListBoxRooms.Items.Add(string.IsNullOrWhiteSpace(room.RoomNumber) ? room.RoomName ?? string.Empty : room.RoomName + " (" + room.RoomNumber + ")");
            int index = _rooms.FindIndex(r => r.RoomId == selectRoomId);
            if (index < 0 && _rooms.Count > 0)
                index = 0;
            if (index >= 0)
                ListBoxRooms.SelectedIndex = index;
            else
                ShowRoom(new FacilitiesDatabase.FacilityRoom());
        }

        private void ListBoxRooms_SelectedIndexChanged(object sender, EventArgs e)
        {
            FacilitiesDatabase.FacilityRoom? room = SelectedRoom();
            if (room.HasValue)
                ShowRoom(room.Value);
        }

        private void ShowRoom(FacilitiesDatabase.FacilityRoom room)
        {
            TextBoxRoomName.Text = room.RoomName ?? string.Empty;
            TextBoxRoomNumber.Text = room.RoomNumber ?? string.Empty;
            NumericRoomCapacity.Value = Clamp(NumericRoomCapacity, room.Capacity);
            CheckBoxRoomReservable.Checked = room.IsReservable;
            CheckBoxRoomActive.Checked = room.IsActive;
        }

        private void LoadFloorPlans(int facilityId)
        {
            _filling = true;
            _floorPlans = facilityId > 0 ? _database.GetFloorPlans(facilityId) : new List<FacilitiesDatabase.FloorPlan>();
            ComboFloorPlan.Items.Clear();
            foreach (FacilitiesDatabase.FloorPlan plan in _floorPlans)
                ComboFloorPlan.Items.Add(plan.FloorName);
            // An empty list leaves no plan selected, and the floor-plan handlers check for that.
            if (_floorPlans.Count > 0)
                ComboFloorPlan.SelectedIndex = 0;
            _filling = false;
        }

        private void ButtonNewFacility_Click(object sender, EventArgs e)
        {
            // Clearing the selection is what marks a new facility: ButtonSaveFacility_Click then
            // finds no selected facility and adds instead of updating.
            ListBoxFacilities.ClearSelected();
            ShowFacility(new FacilitiesDatabase.Facility());
            TextBoxFacilityName.Focus();
        }

        private void ButtonSaveFacility_Click(object sender, EventArgs e)
        {
            string name = TextBoxFacilityName.Text.Trim();
            if (name.Length == 0)
            {
                TextBoxFacilityName.Focus();
                return;
            }
            // Facility is a value type, so this edits a copy; the list entry stays unchanged until
            // LoadFacilities reloads from the database.
            FacilitiesDatabase.Facility facility = SelectedFacility() ?? new FacilitiesDatabase.Facility();
            facility.FacilityName = name;
            facility.Description = TextBoxFacilityDescription.Text.Trim();
            facility.Location = TextBoxFacilityLocation.Text.Trim();
            facility.Capacity = (int)NumericFacilityCapacity.Value;
            facility.SetupBufferMinutes = (int)NumericSetupBuffer.Value;
            facility.TeardownBufferMinutes = (int)NumericTeardownBuffer.Value;
            facility.IsReservable = CheckBoxFacilityReservable.Checked;
            facility.IsActive = CheckBoxFacilityActive.Checked;
            int facilityId = facility.FacilityId;
            // An id above 0 means a stored facility to update; otherwise AddFacility returns the
            // new id, and a result of 0 or less counts as failure.
            if (facilityId > 0)
            {
                if (!_database.UpdateFacility(facility))
                    return;
            }
            else
            {
                facilityId = _database.AddFacility(facility);
                if (facilityId <= 0)
                    return;
            }
            // Floor settings are written only after the facility save succeeds, using the id from
            // either path, so a new facility gets them too.
            _database.SaveFacilityFloorSettings(facilityId, (int)NumericFloorCount.Value, CheckBoxBasement.Checked);
            // Reloading by id reselects the saved facility even if its new name moved it in the
            // sorted list.
            LoadFacilities(facilityId);
        }

        private void ButtonDeleteFacility_Click(object sender, EventArgs e)
        {
            FacilitiesDatabase.Facility? facility = SelectedFacility();
            if (!facility.HasValue)
                return;
            string display = facility.Value.FacilityName ?? string.Empty;
            if (OwnedDialog.ShowMessage(DeleteConfirmText.Ask(display, null), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            if (_database.DeleteFacility(facility.Value.FacilityId))
                LoadFacilities(0);
        }

        private void ButtonNewRoom_Click(object sender, EventArgs e)
        {
            // As with facilities, having no selected room makes ButtonSaveRoom_Click add a new
            // one.
            ListBoxRooms.ClearSelected();
            ShowRoom(new FacilitiesDatabase.FacilityRoom());
            TextBoxRoomName.Focus();
        }

        private void ButtonSaveRoom_Click(object sender, EventArgs e)
        {
            FacilitiesDatabase.Facility? facility = SelectedFacility();
            string name = TextBoxRoomName.Text.Trim();
            // A room needs a stored facility and a name; whichever is missing, focus goes to the
            // room name box.
            if (!facility.HasValue || facility.Value.FacilityId <= 0 || name.Length == 0)
            {
                TextBoxRoomName.Focus();
                return;
            }
            FacilitiesDatabase.FacilityRoom room = SelectedRoom() ?? new FacilitiesDatabase.FacilityRoom();
            // The facility id is set from the facility now shown, for both new and existing rooms.
            room.FacilityId = facility.Value.FacilityId;
            room.RoomName = name;
            room.RoomNumber = TextBoxRoomNumber.Text.Trim();
            room.Capacity = (int)NumericRoomCapacity.Value;
            room.IsReservable = CheckBoxRoomReservable.Checked;
            room.IsActive = CheckBoxRoomActive.Checked;
            int roomId = room.RoomId;
            if (roomId > 0)
            {
                if (!_database.UpdateRoom(room))
                    return;
            }
            else
            {
                // AddRoomToFacility returns the new room id, and a result of 0 or less counts as
                // failure.
                roomId = _database.AddRoomToFacility(facility.Value.FacilityId, room);
                if (roomId <= 0)
                    return;
            }
            // Reloads the facility's rooms and reselects the saved one by id.
            LoadRooms(facility.Value.FacilityId, roomId);
        }

        private void ButtonDeleteRoom_Click(object sender, EventArgs e)
        {
            FacilitiesDatabase.FacilityRoom? room = SelectedRoom();
            if (!room.HasValue)
                return;
            if (OwnedDialog.ShowMessage(DeleteConfirmText.Ask(room.Value.RoomName ?? string.Empty, null), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            if (_database.DeleteRoom(room.Value.RoomId))
                LoadRooms(room.Value.FacilityId, 0);
        }

        /// <summary>Reads a picture file the clerk chooses, or null when cancelled or unreadable.</summary>
        private byte[]? ChoosePicture()
        {
            using OpenFileDialog dialog = new OpenFileDialog { Filter = "Pictures|*.png;*.jpg;*.jpeg;*.bmp;*.gif" };
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return null;
            // The picture is decoded only as a check and is disposed at the end of the block; the
            // raw file bytes are what gets stored.
            byte[] bytes = File.ReadAllBytes(dialog.FileName);
            using (System.Drawing.Image? check = FacilityMapPictures.FromBytes(bytes))
            {
                if (check == null)
                    return null;
            }
            return bytes;
        }

        private void ButtonCampusMapPicture_Click(object sender, EventArgs e)
        {
            byte[]? picture = ChoosePicture();
            // Cancelling, or picking a file that does not decode, stores nothing.
            if (picture != null)
                _database.SaveCampusMapPicture(picture);
        }

        private void ButtonPlaceOnCampusMap_Click(object sender, EventArgs e)
        {
            FacilitiesDatabase.Facility? facility = SelectedFacility();
            // Only a stored facility can be pinned, and nothing happens until a campus map picture
            // has been saved.
            if (!facility.HasValue || facility.Value.FacilityId <= 0)
                return;
            using System.Drawing.Image? picture = FacilityMapPictures.FromBytes(_database.GetCampusMapPicture());
            if (picture == null)
                return;
            Dictionary<int, FacilitiesDatabase.CampusPin> saved = _database.GetCampusPins();
            // Every facility in the list is sent so the placer can show them together; a facility
            // with no saved pin gets null X and Y.
            List<FacilityMapPin> pins = _facilities.Select(f => new FacilityMapPin
            {
                Id = f.FacilityId,
                Label = f.FacilityName ?? string.Empty,
                X = saved.TryGetValue(f.FacilityId, out var pin) ? pin.X : null,
                Y = saved.TryGetValue(f.FacilityId, out var pinY) ? pinY.Y : null
            }).ToList();
            using FormFacilityMapPlacer placer = new FormFacilityMapPlacer(facility.Value.FacilityName ?? string.Empty, LabelPlaceHint.Text, picture, pins, facility.Value.FacilityId);
            if (OwnedDialog.ShowDialogInFront(this, placer) != DialogResult.OK)
                return;
            // Only the pin with the chosen facility's id is saved back; other pins moved in the
            // placer are not stored.
            FacilityMapPin? placed = placer.Pins.FirstOrDefault(p => p.Id == facility.Value.FacilityId);
            if (placed != null && placed.IsPlaced)
                _database.SaveCampusPin(placed.Id, placed.X!.Value, placed.Y!.Value);
        }

        private void ButtonAddFloorPlan_Click(object sender, EventArgs e)
        {
            FacilitiesDatabase.Facility? facility = SelectedFacility();
            string floorName = TextBoxFloorName.Text.Trim();
            if (!facility.HasValue || facility.Value.FacilityId <= 0 || floorName.Length == 0)
            {
                TextBoxFloorName.Focus();
                return;
            }
            byte[]? picture = ChoosePicture();
            if (picture == null)
                return;
            // AddFloorPlan returns the new plan id, and a result of 0 or less counts as failure.
            if (_database.AddFloorPlan(facility.Value.FacilityId, floorName, picture) > 0)
            {
                TextBoxFloorName.Clear();
                LoadFloorPlans(facility.Value.FacilityId);
                // The new plan is found by name; if two plans share that name, the first one is
                // selected.
                ComboFloorPlan.SelectedIndex = _floorPlans.FindIndex(p => p.FloorName == floorName);
            }
        }

        private FacilitiesDatabase.FloorPlan? SelectedFloorPlan()
        {
            int index = ComboFloorPlan.SelectedIndex;
            return index >= 0 && index < _floorPlans.Count ? _floorPlans[index] : null;
        }

        /// <summary>Gives the chosen plan the name typed beside Add plan.</summary>
        private void ButtonRenameFloorPlan_Click(object sender, EventArgs e)
        {
            FacilitiesDatabase.FloorPlan? plan = SelectedFloorPlan();
            string floorName = TextBoxFloorName.Text.Trim();
            if (plan == null || floorName.Length == 0)
            {
                TextBoxFloorName.Focus();
                return;
            }
            if (_database.RenameFloorPlan(plan.FloorPlanId, floorName))
            {
                TextBoxFloorName.Clear();
                LoadFloorPlans(plan.FacilityId);
                // Reselecting by id keeps the renamed plan chosen after the reload, which
                // otherwise selects the first plan.
                ComboFloorPlan.SelectedIndex = _floorPlans.FindIndex(p => p.FloorPlanId == plan.FloorPlanId);
            }
        }

        private void ButtonReplaceFloorPlan_Click(object sender, EventArgs e)
        {
            FacilitiesDatabase.FloorPlan? plan = SelectedFloorPlan();
            // No picture is asked for without a selected plan, so a non-null picture means plan is
            // set.
            byte[]? picture = plan == null ? null : ChoosePicture();
            if (picture != null && _database.ReplaceFloorPlanPicture(plan!.FloorPlanId, picture))
            {
                LoadFloorPlans(plan.FacilityId);
                ComboFloorPlan.SelectedIndex = _floorPlans.FindIndex(p => p.FloorPlanId == plan.FloorPlanId);
            }
        }

        private void ButtonDeleteFloorPlan_Click(object sender, EventArgs e)
        {
            FacilitiesDatabase.FloorPlan? plan = SelectedFloorPlan();
            if (plan == null)
                return;
            if (OwnedDialog.ShowMessage(DeleteConfirmText.Ask(plan.FloorName ?? string.Empty, null), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // After a delete, the reload selects the first remaining plan, if any.
            if (_database.DeleteFloorPlan(plan.FloorPlanId))
                LoadFloorPlans(plan.FacilityId);
        }

        private void ButtonPlaceRoom_Click(object sender, EventArgs e)
        {
            FacilitiesDatabase.FacilityRoom? room = SelectedRoom();
            int planIndex = ComboFloorPlan.SelectedIndex;
            // Needs a stored room and a valid plan index, and does nothing while the plan combo is
            // being refilled.
            if (_filling || !room.HasValue || room.Value.RoomId <= 0 || planIndex < 0 || planIndex >= _floorPlans.Count)
                return;
            FacilitiesDatabase.FloorPlan plan = _floorPlans[planIndex];
            using System.Drawing.Image? picture = FacilityMapPictures.FromBytes(plan.Picture);
            if (picture == null)
                return;
            // Only the rooms already on this plan show, with the chosen room added to be placed.
            Dictionary<int, FacilitiesDatabase.RoomPin> saved = _database.GetRoomPins(plan.FacilityId);
            List<FacilityMapPin> pins = new List<FacilityMapPin>();
            foreach (FacilitiesDatabase.FacilityRoom each in _rooms)
            {
                // A room counts as on this plan only when its saved pin names this plan's id; a
                // pin on another plan is ignored here.
                bool onPlan = saved.TryGetValue(each.RoomId, out FacilitiesDatabase.RoomPin? pin) && pin != null && pin.FloorPlanId == plan.FloorPlanId;
                if (!onPlan && each.RoomId != room.Value.RoomId)
                    continue;
                // The chosen room is added even without a pin on this plan, with null X and Y so
                // it starts unplaced.
                pins.Add(new FacilityMapPin { Id = each.RoomId, Label = each.RoomName ?? string.Empty, X = onPlan ? pin!.X : null, Y = onPlan ? pin!.Y : null });
            }
            using FormFacilityMapPlacer placer = new FormFacilityMapPlacer(room.Value.RoomName ?? string.Empty, LabelPlaceHint.Text, picture, pins, room.Value.RoomId);
            if (OwnedDialog.ShowDialogInFront(this, placer) != DialogResult.OK)
                return;
            FacilityMapPin? placed = placer.Pins.FirstOrDefault(p => p.Id == room.Value.RoomId);
            // Only the chosen room's pin is saved, under this plan's id.
            if (placed != null && placed.IsPlaced)
                _database.SaveRoomPin(placed.Id, plan.FloorPlanId, placed.X, placed.Y);
        }

        private void ButtonSaveCalendarIds_Click(object sender, EventArgs e)
        {
            // Both IDs are saved exactly as typed, without trimming.
            FormApplicationSettings.Instance.SaveFacilitiesCalendarId(TextBoxCalendarId.Text);
            FormApplicationSettings.Instance.SavePublicCalendarId(TextBoxPublicCalendarId.Text);
        }

        private async void ButtonAuthorizeGoogle_Click(object sender, EventArgs e)
        {
            // The button stays disabled during the await so a second click cannot start another
            // sign-in, and finally re-enables it even if the call throws.
            ButtonAuthorizeGoogle.Enabled = false;
            try
            {
                var (ok, error) = await PrineZoMain.Instance.AuthorizeGoogleCalendarAsync(this);
                // A failure that comes with a blank message shows nothing.
                if (!ok && !string.IsNullOrWhiteSpace(error))
                    OwnedDialog.ShowMessage(error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                ButtonAuthorizeGoogle.Enabled = true;
            }
        }

        private async void ButtonSignOutGoogle_Click(object sender, EventArgs e)
        {
            // Uses the same guard as authorizing: the button is disabled during the call and
            // re-enabled in finally.
            ButtonSignOutGoogle.Enabled = false;
            try
            {
                var (ok, error) = await PrineZoMain.Instance.SignOutGoogleCalendarAsync();
                if (!ok && !string.IsNullOrWhiteSpace(error))
                    OwnedDialog.ShowMessage(error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                ButtonSignOutGoogle.Enabled = true;
            }
        }

        private void ButtonFacilityEditorHelp_Click(object sender, EventArgs e)
        {
            FormFacilitiesHelp.Show(this, Text, string.Empty, "Facilities");
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
