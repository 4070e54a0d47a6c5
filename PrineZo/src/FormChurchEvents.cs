/*
 * Provides a dialog that lists saved church events and edits one at a time: picking a row copies
 * it into the editor, and Save validates the fields, checks room conflicts, writes the event, then
 * links it to a room reservation. The group list stays empty until Bind fills it together with the
 * event list. The _filling flag is raised whenever code changes controls, so the change handlers
 * and campus buttons ignore events they would otherwise react to. An on-campus/off-campus switch
 * decides whether the building and room pickers or the address boxes are live. _heldFacilityId and
 * _heldRoomId remember the building and room while the switch is off campus, so switching back
 * restores them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Adds, edits and removes church events.
    /// </summary>
    public class FormChurchEvents : Form
    {
        /// <summary>
        /// Raised while code fills or resets controls. ListEvents_SelectedIndexChanged,
        /// ComboBoxFacility_SelectedIndexChanged and the campus buttons return early while it is
        /// set, so programmatic selections do not load rows or rebuild room lists.
        /// </summary>
        private bool _filling;

        /// <summary>True while the event is held off campus.</summary>
        private bool _offCampus;
        /// <summary>
        /// The building and room to restore when the switch goes back on campus. They are set from
        /// a loaded row or captured by the Off-campus button, and ClearEditor resets them to 0 and
        /// null.
        /// </summary>
        private int _heldFacilityId;
        private int? _heldRoomId;

        private System.ComponentModel.IContainer components = null;
        private Label LabelExplanation;
        private ListBox ListEvents;
        private Label LabelTitle;
        private TextBox TextBoxTitle;
        private Label LabelDate;
        private DateTimePicker DateTimePickerDate;
        private Label LabelStart;
        private DateTimePicker DateTimePickerStart;
        private Label LabelEnd;
        private DateTimePicker DateTimePickerEnd;
        private Label LabelLocation;
        private TextBox TextBoxLocation;
        private RockPillButton ButtonOnCampus;
        private RockPillButton ButtonOffCampus;
        private Label LabelFacility;
        private ComboBox ComboBoxFacility;
        private Label LabelRoom;
        private ComboBox ComboBoxRoom;
        private Label LabelPlace;
        private TextBox TextBoxPlace;
        private Label LabelStreet;
        private TextBox TextBoxStreet;
        private Label LabelCity;
        private TextBox TextBoxCity;
        private Label LabelState;
        private TextBox TextBoxState;
        private Label LabelZip;
        private TextBox TextBoxZip;
        private Label LabelGroup;
        private ComboBox ComboBoxGroup;
        private CheckBox CheckBoxRsvp;
        private RockPillButton ButtonNew;
        private RockPillButton ButtonSave;
        private RockPillButton ButtonDelete;
        private RockPillButton ButtonClose;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private RockPillButton ButtonHelp;

        public FormChurchEvents()
        {
            InitializeComponent();
            AddVbsButton();
            // The facility list must exist before ShowCampus, which selects a building row and
            // fills its rooms. ShowCampus(false, 0, null) then starts the form on campus with the
            // Choose-a-building row.
            FillFacilities();
            ShowCampus(false, 0, null);

            // Runs after every control exists, including the optional VBS button added above.
            LorleVelToolTips.Attach(this);

            RockMnemonic.Apply(this);
        }

        /// <summary>Adds the button that opens the VBS &amp; Camps editor, for those allowed to see it.</summary>
        private void AddVbsButton()
        {
            // Users who may not see the VBS editor get no button at all, not a disabled one.
            if (!VbsAccess.CanSee())
            {
                return;
            }

            // Placed at x=780, just right of the events list, which runs from x=16 to x=764, and
            // level with the list's top.
            var buttonVbsAndCamps = new RockPillButton
            {
                Name = "ButtonVbsAndCamps",
                Text = Strings.Get("Vbs_OpenFromEvents"),
                Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0),
                Location = new System.Drawing.Point(780, 96),
                Size = new System.Drawing.Size(220, 48),
                CenterText = true,
                IsLight = true
            };
            LorleVelToolTips.Set(buttonVbsAndCamps, "ChurchEvents_ButtonVbsAndCamps_ToolTip", false);
            // The lambda ignores the click arguments and passes this form to FormVbs.Open.
            buttonVbsAndCamps.Click += (_, __) => FormVbs.Open(this);
            PanelBody.Controls.Add(buttonVbsAndCamps);
        }

        /// <summary>Fills the group list and the saved church events.</summary>
        public void Bind(
            IReadOnlyList<(int Id, string Name)> groups,
            IReadOnlyList<EventsDatabase.ChurchEventEditorRow> events)
        {
            // Guards the group fill, in line with every other programmatic fill on this form.
            _filling = true;

            ComboBoxGroup.Items.Clear();
            // Row 0 carries id 0. Save turns id 0 into a null notification, so choosing this row
            // stores no group.
            ComboBoxGroup.Items.Add(new GroupChoice(0, "Whole church"));
            foreach (var (id, name) in groups)
            {
                // Ids of 0 or below are skipped so that no group can share an id with the Whole
                // church row.
                if (id <= 0)
                {
                    continue;
                }
                // A null or empty name is shown as "Group" so that the row is never blank.
                ComboBoxGroup.Items.Add(new GroupChoice(id, string.IsNullOrEmpty(name) ? "Group" : name));
            }
            ComboBoxGroup.SelectedIndex = 0;

            _filling = false;

            // Start the editor on a new event and show the saved ones beside it.
            ClearEditor();
            // With selectId 0, no row is selected unless an event really has id 0, so the editor
            // stays on the new event.
            ShowEvents(events, 0);
        }

        /// <summary>
        /// Re-reads the events from the database and reselects selectId. Save and Delete call it so
        /// the list matches what is stored.
        /// </summary>
        private void LoadEvents(int selectId)
        {
            ShowEvents(EventsDatabase.Instance.ListChurchEventsForEditor(), selectId);
        }

        private void ShowEvents(IReadOnlyList<EventsDatabase.ChurchEventEditorRow> events, int selectId)
        {
            // Clearing and adding items can raise SelectedIndexChanged. The flag stops the handler
            // from copying rows into the editor halfway through the fill.
            _filling = true;

            ListEvents.Items.Clear();
            // -1 means no row matched, and the list is left with no selection. If several rows
            // share selectId, the last one wins.
            int selectIndex = -1;
            foreach (var eventItem in events)
            {
                int index = ListEvents.Items.Add(eventItem);
                if (eventItem.EventId == selectId)
                {
                    selectIndex = index;
                }
            }

            // The flag is lowered before the selection is set, so the handler does run and loads
            // the chosen row. For example, after saving event 42, LoadEvents(42) selects row 42
            // and refills the editor from what was stored.
            _filling = false;

            if (selectIndex >= 0)
            {
                ListEvents.SelectedIndex = selectIndex;
            }
        }

        private void ListEvents_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A null SelectedItem means the selection was cleared, as the New button does, and
            // that case must not touch the editor.
            if (_filling || !(ListEvents.SelectedItem is EventsDatabase.ChurchEventEditorRow selected))
            {
                return;
            }

            // Raised while the fields are copied, so the facility handler does not rebuild rooms
            // partway through.
            _filling = true;
            TextBoxTitle.Text = selected.EventName ?? "";
            TextBoxLocation.Text = selected.Location ?? "";
            // A row with no start opens at today 18:00. A row with no end ends one hour after its
            // start, for example 18:00 to 19:00.
            DateTime start = selected.StartDateTime ?? DateTime.Today.AddHours(18);
            DateTime end = selected.EndDateTime ?? start.AddHours(1);
            // The date picker keeps only the date. The time pickers receive full values, but Save
            // reads only their TimeOfDay.
            DateTimePickerDate.Value = start.Date;
            DateTimePickerStart.Value = start;
            DateTimePickerEnd.Value = end;
            CheckBoxRsvp.Checked = selected.RsvpEnabled;
            SelectGroup(selected.NotificationId);
            TextBoxPlace.Text = selected.PlaceName ?? "";
            TextBoxStreet.Text = selected.Street ?? "";
            TextBoxCity.Text = selected.City ?? "";
            TextBoxState.Text = selected.State ?? "";
            TextBoxZip.Text = selected.Zip ?? "";
            // Held before ShowCampus, so an off-campus row that still carries a building gets it
            // back when the user switches on campus.
            _heldFacilityId = selected.FacilityId ?? 0;
            _heldRoomId = selected.RoomId;
            _filling = false;

            // The switch decides which half of the place editor is live.
            if (selected.OffCampus)
            {
                // Off campus, the facility picker is reset to its prompt, but _heldFacilityId
                // still holds the stored building.
                ShowCampus(true, null, null);
            }
            else
            {
                // SelectFacility adds a "missing" row if the stored building or room is no longer
                // listed.
                ShowCampus(false, selected.FacilityId ?? 0, selected.RoomId);
            }
        }

        private void ButtonNew_Click(object sender, EventArgs e)
        {
            // No saved row is selected, so Save adds a new event.
            ListEvents.ClearSelected();
            ClearEditor();
        }

        private void ButtonOnCampus_Click(object sender, EventArgs e)
        {
            // Clicking the side that is already lit does nothing, so the current building choice
            // is kept.
            if (_filling || !_offCampus)
            {
                return;
            }
            ShowCampus(false, _heldFacilityId, _heldRoomId);
        }

        private void ButtonOffCampus_Click(object sender, EventArgs e)
        {
            // Does nothing when already off campus. Otherwise the held values would be overwritten
            // by the reset prompt row.
            if (_filling || _offCampus)
            {
                return;
            }
            // Captured before ShowCampus resets the facility picker to its prompt, because after
            // that the building would be lost.
            _heldFacilityId = SelectedFacilityId();
            _heldRoomId = SelectedRoomId();
            ShowCampus(true, null, null);
        }

        private void ComboBoxFacility_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_filling)
            {
                return;
            }
            // Each building change lists that building's rooms with Whole facility selected. The
            // prompt row (id 0) lists only Whole facility.
            FillRooms(SelectedFacilityId(), null);

            // Rooms belong to one building, so they stay settable once
            // there is a building to choose them from.
            ComboBoxRoom.Enabled = !_offCampus && SelectedFacilityId() > 0;
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            // The title is trimmed first, so a title made only of spaces counts as empty. The
            // trimmed title must have 1 to 150 characters.
            string name = TextBoxTitle.Text.Trim();
            if (name.Length == 0)
            {
                PrineZoMain.Instance.PromptForResponse(
                    Strings.Get("ChurchEvents_Title_Header"), Strings.Get("ChurchEvents_EnterTitle"), "OK", false, "", "", false, "", false);
                return;
            }
            if (name.Length > 150)
            {
                PrineZoMain.Instance.PromptForResponse(
                    Strings.Get("ChurchEvents_Title_Header"), Strings.Get("ChurchEvents_TitleTooLong"), "OK", false, "", "", false, "", false);
                return;
            }

            // The free-text location may be empty but must not exceed 255 characters after
            // trimming.
            string place = TextBoxLocation.Text.Trim();
            if (place.Length > 255)
            {
                PrineZoMain.Instance.PromptForResponse(
                    Strings.Get("ChurchEvents_Title_Header"), Strings.Get("ChurchEvents_LocationTooLong"), "OK", false, "", "", false, "", false);
                return;
            }

            // Checked in full even when on campus, because the address boxes keep whatever text
            // they hold.
            if (AddressTooLong())
            {
                PrineZoMain.Instance.PromptForResponse(
                    Strings.Get("ChurchEvents_Form_Text"), Strings.Get("ChurchEvents_AddressLong"), "OK", false, "", "", false, "", false);
                return;
            }

            // Both times are placed on the single chosen date, so an event cannot cross midnight.
            // Start 23:00 with end 00:30 gives an end 22.5 hours before the start, which is
            // rejected. Equal times are rejected as well.
            DateTime start = DateTimePickerDate.Value.Date + DateTimePickerStart.Value.TimeOfDay;
            DateTime end = DateTimePickerDate.Value.Date + DateTimePickerEnd.Value.TimeOfDay;
            if (end <= start)
            {
                PrineZoMain.Instance.PromptForResponse(
                    Strings.Get("ChurchEvents_Times_Header"), Strings.Get("ChurchEvents_EndAfterStart"), "OK", false, "", "", false, "", false);
                return;
            }

            // With no group row selected or Whole church chosen, the event is saved with a null
            // notification.
            GroupChoice group = ComboBoxGroup.SelectedItem as GroupChoice;
            int notificationId = group?.Id ?? 0;
            int? notification = notificationId > 0 ? notificationId : (int?)null;

            // 0 while nothing is selected, which makes the save add a new event. Otherwise the
            // selected event is updated.
            int eventId = SelectedEventId();

            // An off-campus place keeps no facility or room.
            int roomFacilityId = _offCampus ? 0 : SelectedFacilityId();
            // A room is sent only on campus with a real building chosen. The Whole facility row
            // yields null, which means the whole building.
            int? roomId = _offCampus || roomFacilityId <= 0 ? (int?)null : SelectedRoomId();

            // Checked before anything is written, and only for the event being edited.
            int heldReservationId
                = ListEvents.SelectedItem is EventsDatabase.ChurchEventEditorRow held
                        && held.ReservationId != null
                    ? held.ReservationId.Value
                    : 0;
            // The edited event's own reservation is excluded so that it does not conflict with
            // itself. A new event passes 0. Returning here leaves nothing written.
            if (!RoomIsFree(roomFacilityId, roomId, start, end, heldReservationId))
            {
                return; // The room is taken, or the user chose not to hold it.
            }

            // The address texts are passed as typed, without trimming, whether or not the event is
            // off campus.
            var place2 = new EventsDatabase.ChurchEventPlace
            {
                OffCampus = _offCampus,
                FacilityId = roomFacilityId > 0 ? roomFacilityId : null,
                RoomId = roomId,
                PlaceName = TextBoxPlace.Text,
                Street = TextBoxStreet.Text,
                City = TextBoxCity.Text,
                State = TextBoxState.Text,
                Zip = TextBoxZip.Text
            };
            // Returns the saved event's id. -2 means a duplicate, and any other value of 0 or
            // below means a failed save. In both of those cases the reservation is not touched.
            int saved = EventsDatabase.Instance.SaveChurchEventDetails(
                eventId, name, start, end, place, notification, CheckBoxRsvp.Checked, place2);
            if (saved == -2)
            {
                PrineZoMain.Instance.PromptForResponse(
                    Strings.Get("ChurchEvents_Duplicate_Header"), Strings.Get("ChurchEvents_DuplicateStored"), "OK", false, "", "", false, "", false);
                return;
            }
            if (saved <= 0)
            {
                PrineZoMain.Instance.PromptForResponse(
                    Strings.Get("ChurchEvents_NotSaved_Header"), Strings.Get("ChurchEvents_SaveFailed"), "OK", false, "", "", false, "", false);
                return;
            }

            // The room conflicts were checked above, before anything was
            // written; this call links the event to its reservation.
            ChurchEventReservationLink.Result link = ChurchEventReservationLink.Link(
                _offCampus,
                roomFacilityId > 0 ? roomFacilityId : null,
                roomId,
                SelectedFacilityName(),
                SelectedRoomName(),
                heldReservationId > 0 ? heldReservationId : null,
                name,
                start,
                end);

            // The id that Link returns is stored on the event whether or not Link reports the room
            // as stored.
            EventsDatabase.Instance.SetChurchEventReservation(saved, link.ReservationId);

            // When Stored is false, the event itself was still saved, and only the room
            // reservation is reported as missing.
            if (link.Stored)
            {
                PrineZoMain.Instance.PromptForResponse(
                    Strings.Get("ChurchEvents_Saved_Header"), Strings.Get("ChurchEvents_SaveOk"), "OK", false, "", "", false, "", false);
            }
            else
            {
                PrineZoMain.Instance.PromptForResponse(
                    Strings.Get("ChurchEvents_Form_Text"), Strings.Get("ChurchEvents_RoomNotReserved"), "OK", false, "", "", false, "", false);
            }

            // Leave the new event selected so a later save updates it
            // instead of adding a second copy.
            LoadEvents(saved);
        }

        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            // 0 means no saved event is selected, so there is nothing to delete.
            int eventId = SelectedEventId();
            if (eventId <= 0)
            {
                PrineZoMain.Instance.PromptForResponse(
                    "No Event", "Choose an event to delete.", "OK", false, "", "", false, "", false);
                return;
            }

            // The name shown in the confirmation. It is empty if the selected item is not an event
            // row.
            string name = (ListEvents.SelectedItem as EventsDatabase.ChurchEventEditorRow?)?.EventName ?? string.Empty;
            string response = PrineZoMain.Instance.PromptForResponse(
                "Delete Event",
                DeleteConfirmText.Ask(name, Strings.Get("Delete_NoteEventRsvps")),
                "Yes", false, "", "No", false, "", false);
            // Any answer other than Yes, including closing the prompt, cancels the delete.
            if (response != "Yes")
            {
                return;
            }

            // A failed delete leaves the list and editor exactly as they were.
            if (!EventsDatabase.Instance.DeleteChurchEvent(eventId))
            {
                return;
            }

            // Clears the editor first. Reloading with id 0 then leaves no row selected, which
            // matches the cleared editor.
            ClearEditor();
            LoadEvents(0);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ClearEditor()
        {
            // Raised while the fields are reset, so no handler reacts to the intermediate values.
            _filling = true;

            TextBoxTitle.Text = "";
            TextBoxLocation.Text = "";
            TextBoxPlace.Text = "";
            TextBoxStreet.Text = "";
            TextBoxCity.Text = "";
            TextBoxState.Text = "";
            TextBoxZip.Text = "";
            // A new event defaults to today from 18:00 to 19:00 with RSVP switched on.
            DateTimePickerDate.Value = DateTime.Today;
            DateTimePickerStart.Value = DateTime.Today.AddHours(18);
            DateTimePickerEnd.Value = DateTime.Today.AddHours(19);
            CheckBoxRsvp.Checked = true;
            _heldFacilityId = 0;
            _heldRoomId = null;

            // Before Bind runs the group list is empty, and setting index 0 on it would throw.
            if (ComboBoxGroup.Items.Count > 0)
            {
                ComboBoxGroup.SelectedIndex = 0;
            }

            _filling = false;
            // Called after the flag is lowered. ShowCampus and SelectFacility manage the flag
            // themselves and reset the pickers to on campus with no building.
            ShowCampus(false, 0, null);
        }

        /// <summary>Chooses the group row whose id matches; falls back to whole church.</summary>
        private void SelectGroup(int? notificationId)
        {
            // A null id is compared as 0, so it matches the Whole church row.
            for (int index = 0; index < ComboBoxGroup.Items.Count; index++)
            {
                if (ComboBoxGroup.Items[index] is GroupChoice choice
                    && choice.Id == notificationId.GetValueOrDefault())
                {
                    ComboBoxGroup.SelectedIndex = index;
                    return;
                }
            }

            // An id that matches no listed group falls back to Whole church.
            ComboBoxGroup.SelectedIndex = 0;
        }

        /// <summary>The selected event's id, or 0 while a new event is being entered.</summary>
        private int SelectedEventId()
        {
            return ListEvents.SelectedItem is EventsDatabase.ChurchEventEditorRow selected
                ? selected.EventId
                : 0;
        }

        /// <summary>Fills the building list; index 0 is "Choose a building".</summary>
        private void FillFacilities()
        {
            // Raised so that setting the facility index below does not run the facility handler.
            _filling = true;

            ComboBoxFacility.Items.Clear();
            // Row 0 is the prompt with id 0. SelectedFacilityId reports 0 for it, which means no
            // building.
            ComboBoxFacility.Items.Add(new FacilityChoice(0, Strings.Get("ChurchEvents_ChooseFacility_Text")));

            try
            {
                // Facilities with an id of 0 or below, or with a blank name, are skipped, so id 0
                // stays unique to the prompt.
                foreach (FacilitiesDatabase.Facility facility in new FacilitiesDatabase().GetAllFacilities())
                {
                    if (facility.FacilityId <= 0 || string.IsNullOrWhiteSpace(facility.FacilityName))
                    {
                        continue;
                    }
                    ComboBoxFacility.Items.Add(new FacilityChoice(facility.FacilityId, facility.FacilityName.Trim()));
                }
            }
            catch (Exception ex)
            {
                // If reading fails, the list keeps only the prompt row and the form still opens,
                // with no building to pick.
                SimpleFileLogger.LogError("Could not read facilities for church events.", ex);
            }

            if (ComboBoxFacility.Items.Count > 0)
            {
                ComboBoxFacility.SelectedIndex = 0;
            }

            // With no building, the room list holds only the Whole facility row.
            FillRooms(0, null);
            _filling = false;
        }

        /// <summary>
        /// Lists the rooms of one building; index 0 is "Whole facility".
        /// </summary>
        private void FillRooms(int facilityId, int? selectRoomId)
        {
            // FillRooms is called while the form is still being filled,
            // and must not fire the room changed handler itself.
            bool wasFilling = _filling;
            // The caller's flag value is restored at the end rather than simply cleared. This way
            // a caller that is still filling, such as SelectFacility, stays guarded until it
            // lowers the flag itself.
            _filling = true;

            ComboBoxRoom.Items.Clear();
            // Row 0 carries a null room id, which Save sends as the whole building.
            ComboBoxRoom.Items.Add(new RoomChoice(null, Strings.Get("Milestones_WholeFacility_Text")));

            // Facility 0 or below lists no rooms beyond Whole facility.
            if (facilityId > 0)
            {
                try
                {
                    foreach (FacilitiesDatabase.FacilityRoom room in new FacilitiesDatabase().GetRoomsInFacility(facilityId))
                    {
                        if (room.RoomId <= 0 || string.IsNullOrWhiteSpace(room.RoomName))
                        {
                            continue;
                        }
                        ComboBoxRoom.Items.Add(new RoomChoice(room.RoomId, room.RoomName.Trim()));
                    }
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not read rooms for a church event.", ex);
                }
            }

            // A stored room that is no longer listed is kept in the list
            // with a note, so opening and saving the form never loses it.
            int select = 0;
            // Only positive room ids are searched. Null or 0 keeps Whole facility selected.
            if (selectRoomId != null && selectRoomId.Value > 0)
            {
                for (int index = 0; index < ComboBoxRoom.Items.Count; index++)
                {
                    if (ComboBoxRoom.Items[index] is RoomChoice choice && choice.RoomId == selectRoomId)
                    {
                        select = index;
                        break;
                    }
                }

                // Row 0 has a null id and cannot match a positive id, so 0 here means the room was
                // not found. For example, stored room 7 with no listed room 7 gets an added row
                // carrying id 7, which Save sends back unchanged.
                if (select == 0)
                {
                    ComboBoxRoom.Items.Add(new RoomChoice(selectRoomId, Strings.Get("ChurchEvents_MissingRoom_Text")));
                    select = ComboBoxRoom.Items.Count - 1;
                }
            }

            // The list always holds at least the Whole facility row at this point.
            if (ComboBoxRoom.Items.Count > 0)
            {
                ComboBoxRoom.SelectedIndex = select;
            }

            _filling = wasFilling;
        }

        /// <summary>
        /// Face colour of the lit side of the campus switch. CampusIdle is used for the other side.
        /// </summary>
        private static readonly System.Drawing.Color CampusSelected = System.Drawing.Color.FromArgb(29, 78, 216);
        private static readonly System.Drawing.Color CampusIdle = System.Drawing.Color.FromArgb(15, 37, 71);

        /// <summary>
        /// Shows the off-campus address fields or the building and room
        /// pickers, whichever the switch selects.
        /// </summary>
        private void ShowCampus(bool offCampus, int? restoreFacility, int? restoreRoom)
        {
            // Set first, because PaintCampus and later saves read _offCampus.
            _offCampus = offCampus;
            PaintCampus();

            ComboBoxFacility.Enabled = !offCampus;

            // The address fields are live only off campus.
            TextBoxPlace.Enabled = offCampus;
            TextBoxStreet.Enabled = offCampus;
            TextBoxCity.Enabled = offCampus;
            TextBoxState.Enabled = offCampus;
            TextBoxZip.Enabled = offCampus;

            if (offCampus)
            {
                // Raised while the facility is reset to its prompt, so the facility handler does
                // not run. The room picker is left disabled with only Whole facility listed.
                _filling = true;
                if (ComboBoxFacility.Items.Count > 0)
                {
                    ComboBoxFacility.SelectedIndex = 0; // "Choose a building" for the next pick
                }
                FillRooms(0, null);
                ComboBoxRoom.Enabled = false;
                _filling = false;
            }
            else
            {
                // Put the building choice back, so switching to off campus
                // and then back does not lose the building behind it.
                SelectFacility(restoreFacility ?? 0, restoreRoom);
                // Rooms become choosable only when SelectFacility restored a real building.
                ComboBoxRoom.Enabled = SelectedFacilityId() > 0;
            }
        }

        /// <summary>Paints the two-way campus control: the selected side lights up.</summary>
        private void PaintCampus()
        {
            // Exactly one side gets the selected colour, chosen from _offCampus.
            ButtonOnCampus.SetChromeFace(_offCampus ? CampusIdle : CampusSelected);
            ButtonOffCampus.SetChromeFace(_offCampus ? CampusSelected : CampusIdle);
            ButtonOnCampus.ForeColor = System.Drawing.Color.White;
            ButtonOffCampus.ForeColor = System.Drawing.Color.White;
        }

        /// <summary>Selects a building and fills its rooms to match.</summary>
        private void SelectFacility(int facilityId, int? roomId)
        {
            // Raised so that setting SelectedIndex does not let the facility handler fill rooms
            // with no room selected. FillRooms is called below with the wanted room instead.
            _filling = true;

            int select = 0;
            // Facility 0 matches the prompt row at index 0.
            for (int index = 0; index < ComboBoxFacility.Items.Count; index++)
            {
                if (ComboBoxFacility.Items[index] is FacilityChoice choice && choice.FacilityId == facilityId)
                {
                    select = index;
                    break;
                }
            }

            // A saved building that is no longer listed is kept in the list
            // with a note, so opening and saving the form never loses it.
            if (facilityId > 0 && select == 0)
            {
                // The added row keeps the stored id, so SelectedFacilityId still returns it and
                // saving keeps the building.
                ComboBoxFacility.Items.Add(new FacilityChoice(facilityId, Strings.Get("ChurchEvents_MissingFacility_Text")));
                select = ComboBoxFacility.Items.Count - 1;
            }

            if (ComboBoxFacility.Items.Count > 0)
            {
                ComboBoxFacility.SelectedIndex = select;
            }

            // Filled for the requested id, even one that is not listed, so a stored room comes
            // back too, if need be as a "missing room" row.
            FillRooms(facilityId, roomId);
            _filling = false;
        }

        /// <summary>
        /// True when the chosen place may be held for this time. Without a
        /// building there is nothing to check. A pending hold asks whether to
        /// go on and saves only on Yes; an approved hold stops the save.
        /// </summary>
        private bool RoomIsFree(int facilityId, int? roomId, DateTime start, DateTime end, int excludeReservationId)
        {
            // Off campus, facilityId arrives as 0 and is passed as null.
            if (!MilestoneCalendarPlan.NeedsRoomCheck(false, facilityId > 0 ? facilityId : (int?)null))
            {
                // No building chosen: nothing to check.
                return true;
            }

            // A single space. A null room id stands for the whole building.
            var spaces = new List<ReservationsDatabase.FacilityReservationSpace>
            {
                new ReservationsDatabase.FacilityReservationSpace { FacilityId = facilityId, RoomId = roomId }
            };
            // excludeReservationId leaves the event's own hold out of the results. 0 excludes
            // nothing for a new event.
            List<ReservationsDatabase.ReservationConflict> conflicts
                = new ReservationsDatabase().FindConflicts(start, end, spaces, excludeReservationId);

            // The statuses of all conflicts are reduced to one decision.
            MilestoneCalendarPlan.ConflictDecision decision
                = MilestoneCalendarPlan.Decide(conflicts.Select(conflict => conflict.Status));

            // Formatted once and used by whichever prompt follows.
            string conflictText = FacilityReservationWorkflow.FormatConflicts(conflicts);

            if (decision == MilestoneCalendarPlan.ConflictDecision.BlockedByApproved)
            {
                PrineZoMain.Instance.PromptForResponse(
                    Strings.Get("ChurchEvents_Form_Text"),
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.Get("ChurchEvents_RoomBlocked"),
                        conflictText),
                    "OK", false, "", "", false, "", false);
                return false;
            }

            // Pending holds ask the user. Only Yes lets the save go on.
            if (decision == MilestoneCalendarPlan.ConflictDecision.AskAboutPending)
            {
                string answer = PrineZoMain.Instance.PromptForResponse(
                    Strings.Get("ChurchEvents_Form_Text"),
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.Get("ChurchEvents_RoomPending"),
                        conflictText),
                    "Yes", false, "", "No", false, "", false);
                return answer == "Yes";
            }

            // Any other decision, including having no conflicts, allows the save.
            return true;
        }

        /// <summary>True when an address block is longer than its column allows.</summary>
        private bool AddressTooLong()
        {
            // Same limits as the boxes' MaxLength (120, 120, 80, 40, 20). MaxLength limits typing
            // only, so this check also catches longer stored text that was loaded into the boxes.
            return TextBoxPlace.Text.Trim().Length > 120
                || TextBoxStreet.Text.Trim().Length > 120
                || TextBoxCity.Text.Trim().Length > 80
                || TextBoxState.Text.Trim().Length > 40
                || TextBoxZip.Text.Trim().Length > 20;
        }

        /// <summary>
        /// 0 for the prompt row or when nothing is selected.
        /// </summary>
        private int SelectedFacilityId()
        {
            return ComboBoxFacility.SelectedItem is FacilityChoice choice ? choice.FacilityId : 0;
        }

        /// <summary>
        /// null for the Whole facility row or when nothing is selected.
        /// </summary>
        private int? SelectedRoomId()
        {
            return ComboBoxRoom.SelectedItem is RoomChoice choice ? choice.RoomId : null;
        }

        /// <summary>
        /// Empty for the prompt row. A "missing building" row returns its note as the name.
        /// </summary>
        private string SelectedFacilityName()
        {
            return SelectedFacilityId() > 0
                && ComboBoxFacility.SelectedItem is FacilityChoice chosen
                    ? chosen.Caption
                    : string.Empty;
        }

        /// <summary>
        /// Empty for Whole facility. A "missing room" row returns its note as the name.
        /// </summary>
        private string SelectedRoomName()
        {
            return SelectedRoomId() is int roomId && roomId > 0
                && ComboBoxRoom.SelectedItem is RoomChoice chosen
                    ? chosen.Caption
                    : string.Empty;
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            PrineZo.HelpForms.FormGeneralHelp.Show(
                this, Strings.Get("ChurchEvents_Form_Text"),
                Strings.Get("ChurchEvents_HelpBody"),
                "Monthly calendar", null, null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and lays them out. The RSVP control is created as a RockToggle
        /// behind a CheckBox field, and AcceptButton makes Enter run Save.
        /// </summary>
        private void InitializeComponent()
        {
            ButtonHelp = new RockPillButton();
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            LabelExplanation = new Label();
            ListEvents = new ListBox();
            LabelTitle = new Label();
            TextBoxTitle = new TextBox();
            LabelDate = new Label();
            DateTimePickerDate = new DateTimePicker();
            LabelStart = new Label();
            DateTimePickerStart = new DateTimePicker();
            LabelEnd = new Label();
            DateTimePickerEnd = new DateTimePicker();
            LabelLocation = new Label();
            TextBoxLocation = new TextBox();
            ButtonOnCampus = new RockPillButton();
            ButtonOffCampus = new RockPillButton();
            LabelFacility = new Label();
            ComboBoxFacility = new ComboBox();
            LabelRoom = new Label();
            ComboBoxRoom = new ComboBox();
            LabelPlace = new Label();
            TextBoxPlace = new TextBox();
            LabelStreet = new Label();
            TextBoxStreet = new TextBox();
            LabelCity = new Label();
            TextBoxCity = new TextBox();
            LabelState = new Label();
            TextBoxState = new TextBox();
            LabelZip = new Label();
            TextBoxZip = new TextBox();
            LabelGroup = new Label();
            ComboBoxGroup = new ComboBox();
            CheckBoxRsvp = new RockToggle();
            ButtonNew = new RockPillButton();
            ButtonSave = new RockPillButton();
            ButtonDelete = new RockPillButton();
            ButtonClose = new RockPillButton();
            SuspendLayout();
            //
            // LabelExplanation
            //
            LabelExplanation.Font = new Font("Segoe UI", 12F);
            LabelExplanation.Location = new Point(16, 12);
            LabelExplanation.Name = "LabelExplanation";
            LabelExplanation.Size = new Size(748, 76);
            LabelExplanation.Text = Strings.ChurchEvents_LabelExplanation_Text;
            //
            // ListEvents
            //
            ListEvents.Font = new Font("Segoe UI", 12F);
            ListEvents.Location = new Point(16, 96);
            ListEvents.Name = "ListEvents";
            ListEvents.Size = new Size(748, 160);
            ListEvents.SelectedIndexChanged += ListEvents_SelectedIndexChanged;
            //
            // LabelTitle
            //
            LabelTitle.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelTitle.Location = new Point(16, 272);
            LabelTitle.Name = "LabelTitle";
            LabelTitle.Size = new Size(90, 28);
            LabelTitle.Text = Strings.ChurchEvents_LabelTitle_Text;
            //
            // TextBoxTitle
            //
            TextBoxTitle.Font = new Font("Segoe UI", 12F);
            TextBoxTitle.Location = new Point(112, 268);
            TextBoxTitle.Name = "TextBoxTitle";
            TextBoxTitle.Size = new Size(652, 29);
            //
            // LabelDate
            //
            LabelDate.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelDate.Location = new Point(16, 316);
            LabelDate.Name = "LabelDate";
            LabelDate.Size = new Size(90, 28);
            LabelDate.Text = Strings.ChurchEvents_LabelDate_Text;
            //
            // DateTimePickerDate
            //
            DateTimePickerDate.Font = new Font("Segoe UI", 12F);
            DateTimePickerDate.Format = DateTimePickerFormat.Short;
            DateTimePickerDate.Location = new Point(112, 312);
            DateTimePickerDate.Name = "DateTimePickerDate";
            DateTimePickerDate.Size = new Size(160, 29);
            //
            // LabelStart
            //
            LabelStart.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelStart.Location = new Point(288, 316);
            LabelStart.Name = "LabelStart";
            LabelStart.Size = new Size(60, 28);
            LabelStart.Text = Strings.ChurchEvents_LabelStart_Text;
            //
            // DateTimePickerStart
            //
            DateTimePickerStart.Font = new Font("Segoe UI", 12F);
            DateTimePickerStart.Format = DateTimePickerFormat.Time;
            DateTimePickerStart.Location = new Point(352, 312);
            DateTimePickerStart.Name = "DateTimePickerStart";
            DateTimePickerStart.ShowUpDown = true;
            DateTimePickerStart.Size = new Size(140, 29);
            //
            // LabelEnd
            //
            LabelEnd.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelEnd.Location = new Point(508, 316);
            LabelEnd.Name = "LabelEnd";
            LabelEnd.Size = new Size(50, 28);
            LabelEnd.Text = Strings.ChurchEvents_LabelEnd_Text;
            //
            // DateTimePickerEnd
            //
            DateTimePickerEnd.Font = new Font("Segoe UI", 12F);
            DateTimePickerEnd.Format = DateTimePickerFormat.Time;
            DateTimePickerEnd.Location = new Point(564, 312);
            DateTimePickerEnd.Name = "DateTimePickerEnd";
            DateTimePickerEnd.ShowUpDown = true;
            DateTimePickerEnd.Size = new Size(200, 29);
            //
            // LabelLocation
            //
            LabelLocation.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelLocation.Location = new Point(16, 360);
            LabelLocation.Name = "LabelLocation";
            LabelLocation.Size = new Size(90, 28);
            LabelLocation.Text = Strings.ChurchEvents_LabelLocation_Text;
            //
            // TextBoxLocation
            //
            TextBoxLocation.Font = new Font("Segoe UI", 12F);
            TextBoxLocation.Location = new Point(112, 356);
            TextBoxLocation.Name = "TextBoxLocation";
            TextBoxLocation.Size = new Size(652, 29);
            //
            // ButtonOnCampus
            //
            ButtonOnCampus.CenterText = true;
            ButtonOnCampus.FlatStyle = FlatStyle.Popup;
            ButtonOnCampus.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonOnCampus.ForeColor = Color.White;
            ButtonOnCampus.Location = new Point(112, 396);
            ButtonOnCampus.Name = "ButtonOnCampus";
            ButtonOnCampus.Size = new Size(190, 48);
            ButtonOnCampus.Text = Strings.Get("ChurchEvents_OnCampus_Text");
            ButtonOnCampus.UseVisualStyleBackColor = false;
            ButtonOnCampus.Click += ButtonOnCampus_Click;
            //
            // ButtonOffCampus
            //
            ButtonOffCampus.CenterText = true;
            ButtonOffCampus.FlatStyle = FlatStyle.Popup;
            ButtonOffCampus.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonOffCampus.ForeColor = Color.White;
            ButtonOffCampus.Location = new Point(314, 396);
            ButtonOffCampus.Name = "ButtonOffCampus";
            ButtonOffCampus.Size = new Size(210, 48);
            ButtonOffCampus.Text = Strings.Get("ChurchEvents_OffCampus_Text");
            ButtonOffCampus.UseVisualStyleBackColor = false;
            ButtonOffCampus.Click += ButtonOffCampus_Click;
            //
            // LabelFacility
            //
            LabelFacility.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelFacility.Location = new Point(16, 456);
            LabelFacility.Name = "LabelFacility";
            LabelFacility.Size = new Size(90, 28);
            LabelFacility.Text = Strings.Get("ChurchEvents_LabelFacility_Text");
            //
            // ComboBoxFacility
            //
            ComboBoxFacility.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxFacility.Font = new Font("Segoe UI", 12F);
            ComboBoxFacility.Location = new Point(112, 452);
            ComboBoxFacility.Name = "ComboBoxFacility";
            ComboBoxFacility.Size = new Size(300, 29);
            ComboBoxFacility.SelectedIndexChanged += ComboBoxFacility_SelectedIndexChanged;
            //
            // LabelRoom
            //
            LabelRoom.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelRoom.Location = new Point(424, 456);
            LabelRoom.Name = "LabelRoom";
            LabelRoom.Size = new Size(70, 28);
            LabelRoom.Text = Strings.Get("ChurchEvents_LabelRoom_Text");
            //
            // ComboBoxRoom
            //
            ComboBoxRoom.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxRoom.Font = new Font("Segoe UI", 12F);
            ComboBoxRoom.Location = new Point(498, 452);
            ComboBoxRoom.Name = "ComboBoxRoom";
            ComboBoxRoom.Size = new Size(266, 29);
            //
            // LabelPlace
            //
            LabelPlace.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPlace.Location = new Point(16, 500);
            LabelPlace.Name = "LabelPlace";
            LabelPlace.Size = new Size(90, 28);
            LabelPlace.Text = Strings.Get("ChurchEvents_LabelPlace_Text");
            //
            // TextBoxPlace
            //
            TextBoxPlace.Font = new Font("Segoe UI", 12F);
            TextBoxPlace.Location = new Point(112, 496);
            TextBoxPlace.MaxLength = 120;
            TextBoxPlace.Name = "TextBoxPlace";
            TextBoxPlace.Size = new Size(300, 29);
            //
            // LabelStreet
            //
            LabelStreet.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelStreet.Location = new Point(424, 500);
            LabelStreet.Name = "LabelStreet";
            LabelStreet.Size = new Size(80, 28);
            LabelStreet.Text = Strings.Get("ChurchEvents_LabelStreet_Text");
            //
            // TextBoxStreet
            //
            TextBoxStreet.Font = new Font("Segoe UI", 12F);
            TextBoxStreet.Location = new Point(508, 496);
            TextBoxStreet.MaxLength = 120;
            TextBoxStreet.Name = "TextBoxStreet";
            TextBoxStreet.Size = new Size(256, 29);
            //
            // LabelCity
            //
            LabelCity.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelCity.Location = new Point(16, 544);
            LabelCity.Name = "LabelCity";
            LabelCity.Size = new Size(70, 28);
            LabelCity.Text = Strings.Get("ChurchEvents_LabelCity_Text");
            //
            // TextBoxCity
            //
            TextBoxCity.Font = new Font("Segoe UI", 12F);
            TextBoxCity.Location = new Point(90, 540);
            TextBoxCity.MaxLength = 80;
            TextBoxCity.Name = "TextBoxCity";
            TextBoxCity.Size = new Size(160, 29);
            //
            // LabelState
            //
            LabelState.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelState.Location = new Point(266, 544);
            LabelState.Name = "LabelState";
            LabelState.Size = new Size(60, 28);
            LabelState.Text = Strings.Get("ChurchEvents_LabelState_Text");
            //
            // TextBoxState
            //
            TextBoxState.Font = new Font("Segoe UI", 12F);
            TextBoxState.Location = new Point(330, 540);
            TextBoxState.MaxLength = 40;
            TextBoxState.Name = "TextBoxState";
            TextBoxState.Size = new Size(70, 29);
            //
            // LabelZip
            //
            LabelZip.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelZip.Location = new Point(410, 544);
            LabelZip.Name = "LabelZip";
            LabelZip.Size = new Size(150, 28);
            LabelZip.Text = Strings.Get("ChurchEvents_LabelZip_Text");
            //
            // TextBoxZip
            //
            TextBoxZip.Font = new Font("Segoe UI", 12F);
            TextBoxZip.Location = new Point(564, 540);
            TextBoxZip.MaxLength = 20;
            TextBoxZip.Name = "TextBoxZip";
            TextBoxZip.Size = new Size(200, 29);
            //
            // LabelGroup
            //
            LabelGroup.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelGroup.Location = new Point(16, 588);
            LabelGroup.Name = "LabelGroup";
            LabelGroup.Size = new Size(90, 28);
            LabelGroup.Text = Strings.ChurchEvents_LabelGroup_Text;
            //
            // ComboBoxGroup
            //
            ComboBoxGroup.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxGroup.Font = new Font("Segoe UI", 12F);
            ComboBoxGroup.Location = new Point(112, 584);
            ComboBoxGroup.Name = "ComboBoxGroup";
            ComboBoxGroup.Size = new Size(400, 29);
            //
            // CheckBoxRsvp
            //
            CheckBoxRsvp.BackColor = Color.WhiteSmoke;
            CheckBoxRsvp.Checked = true;
            CheckBoxRsvp.CheckState = CheckState.Checked;
            CheckBoxRsvp.FlatStyle = FlatStyle.Popup;
            CheckBoxRsvp.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            CheckBoxRsvp.ForeColor = RockTheme.Label;
            CheckBoxRsvp.Location = new Point(528, 572);
            CheckBoxRsvp.Name = "CheckBoxRsvp";
            CheckBoxRsvp.Size = new Size(220, 56);
            CheckBoxRsvp.Text = Strings.ChurchEvents_CheckBoxRsvp_Text;
            CheckBoxRsvp.TextAlign = ContentAlignment.MiddleCenter;
            CheckBoxRsvp.UseVisualStyleBackColor = false;
            //
            // ButtonNew
            //
            ButtonNew.BackColor = Color.WhiteSmoke;
            ButtonNew.FlatStyle = FlatStyle.Popup;
            ButtonNew.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonNew.ForeColor = Color.White;
            ButtonNew.Location = new Point(12, 12);
            ButtonNew.Name = "ButtonNew";
            ButtonNew.CenterText = true;
            ButtonNew.IsLight = true;
            ButtonNew.ForeColor = RockTheme.Header;
            ButtonNew.Size = new Size(200, 48);
            ButtonNew.Text = Strings.ChurchEvents_ButtonNew_Text;
            ButtonNew.UseVisualStyleBackColor = false;
            ButtonNew.Click += ButtonNew_Click;
            //
            // ButtonSave
            //
            ButtonSave.BackColor = Color.WhiteSmoke;
            ButtonSave.FlatStyle = FlatStyle.Popup;
            ButtonSave.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonSave.ForeColor = Color.White;
            ButtonSave.Location = new Point(428, 12);
            ButtonSave.Name = "ButtonSave";
            ButtonSave.CenterText = true;
            ButtonSave.IsPrimary = true;
            ButtonSave.ForeColor = Color.White;
            ButtonSave.Size = new Size(200, 48);
            ButtonSave.Text = Strings.ChurchEvents_ButtonSave_Text;
            ButtonSave.UseVisualStyleBackColor = false;
            ButtonSave.Click += ButtonSave_Click;
            //
            // ButtonDelete
            //
            ButtonDelete.BackColor = Color.NavajoWhite;
            ButtonDelete.FlatStyle = FlatStyle.Popup;
            ButtonDelete.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonDelete.ForeColor = Color.Yellow;
            ButtonDelete.Location = new Point(220, 12);
            ButtonDelete.Name = "ButtonDelete";
            ButtonDelete.CenterText = true;
            ButtonDelete.IsDanger = true;
            ButtonDelete.ForeColor = RockTheme.Danger;
            ButtonDelete.Size = new Size(200, 48);
            ButtonDelete.Text = Strings.ChurchEvents_ButtonDelete_Text;
            ButtonDelete.UseVisualStyleBackColor = false;
            ButtonDelete.Click += ButtonDelete_Click;
            //
            // ButtonClose
            //
            ButtonClose.BackColor = Color.WhiteSmoke;
            ButtonClose.FlatStyle = FlatStyle.Popup;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.ForeColor = Color.White;
            ButtonClose.Location = new Point(788, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.CenterText = true;
            ButtonClose.IsLight = true;
            ButtonClose.ForeColor = RockTheme.Header;
            ButtonClose.Size = new Size(220, 48);
            ButtonClose.Text = Strings.ChurchEvents_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += ButtonClose_Click;
            AcceptButton = ButtonSave;
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            RockBottomBar.SuspendLayout();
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
            RockHeaderBar.Size = new Size(1020, 64);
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
            LabelBrand.Text = Strings.ChurchEvents_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(750, 36);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.ChurchEvents_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(1020, 648);
            PanelBody.TabIndex = 1;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 712);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Controls.Add(ButtonDelete);
            RockBottomBar.Controls.Add(ButtonSave);
            RockBottomBar.Controls.Add(ButtonNew);
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Size = new Size(1020, 72);
            RockBottomBar.TabIndex = 2;
            //
            // ButtonHelp
            //
            ButtonHelp.BackColor = RockTheme.Header;
            ButtonHelp.CenterText = true;
            ButtonHelp.FlatStyle = FlatStyle.Flat;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonHelp.ForeColor = RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(652, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.TabStop = false;
            ButtonHelp.Text = Strings.ChurchEvents_ButtonHelp_Text;
            ButtonHelp.UseVisualStyleBackColor = false;
            ButtonHelp.Click += ButtonHelp_Click;
            //
            // FormChurchEvents
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            ClientSize = new Size(1020, 784);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            PanelBody.Controls.Add(LabelExplanation);
            PanelBody.Controls.Add(ListEvents);
            PanelBody.Controls.Add(LabelTitle);
            PanelBody.Controls.Add(TextBoxTitle);
            PanelBody.Controls.Add(LabelDate);
            PanelBody.Controls.Add(DateTimePickerDate);
            PanelBody.Controls.Add(LabelStart);
            PanelBody.Controls.Add(DateTimePickerStart);
            PanelBody.Controls.Add(LabelEnd);
            PanelBody.Controls.Add(DateTimePickerEnd);
            PanelBody.Controls.Add(LabelLocation);
            PanelBody.Controls.Add(TextBoxLocation);
            PanelBody.Controls.Add(ButtonOnCampus);
            PanelBody.Controls.Add(ButtonOffCampus);
            PanelBody.Controls.Add(LabelFacility);
            PanelBody.Controls.Add(ComboBoxFacility);
            PanelBody.Controls.Add(LabelRoom);
            PanelBody.Controls.Add(ComboBoxRoom);
            PanelBody.Controls.Add(LabelPlace);
            PanelBody.Controls.Add(TextBoxPlace);
            PanelBody.Controls.Add(LabelStreet);
            PanelBody.Controls.Add(TextBoxStreet);
            PanelBody.Controls.Add(LabelCity);
            PanelBody.Controls.Add(TextBoxCity);
            PanelBody.Controls.Add(LabelState);
            PanelBody.Controls.Add(TextBoxState);
            PanelBody.Controls.Add(LabelZip);
            PanelBody.Controls.Add(TextBoxZip);
            PanelBody.Controls.Add(LabelGroup);
            PanelBody.Controls.Add(ComboBoxGroup);
            PanelBody.Controls.Add(CheckBoxRsvp);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = TextBoxTitle;
            Name = "FormChurchEvents";
            Text = Strings.ChurchEvents_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            PanelBody.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>A selectable group row for the notification setting.</summary>
        private sealed class GroupChoice
        {
            public GroupChoice(int id, string name)
            {
                Id = id;
                Name = name;
            }

            public int Id { get; }
            public string Name { get; }
            /// <summary>
            /// The combo box shows each item through ToString, so the name is what the user sees.
            /// </summary>
            public override string ToString() => Name;
        }

        /// <summary>A selectable building row; facility id 0 is the Choose-a-building prompt.</summary>
        private sealed class FacilityChoice
        {
            public FacilityChoice(int facilityId, string caption)
            {
                FacilityId = facilityId;
                Caption = caption;
            }

            public int FacilityId { get; }
            public string Caption { get; }
            /// <summary>
            /// The caption is both the text shown and the building name that SelectedFacilityName
            /// returns to the reservation link.
            /// </summary>
            public override string ToString() => Caption;
        }

        /// <summary>A selectable room row; a null room id is the Whole-facility reservation.</summary>
        private sealed class RoomChoice
        {
            public RoomChoice(int? roomId, string caption)
            {
                RoomId = roomId;
                Caption = caption;
            }

            /// <summary>
            /// null marks Whole facility. FillRooms compares it with the stored room using nullable
            /// equality.
            /// </summary>
            public int? RoomId { get; }
            public string Caption { get; }
            public override string ToString() => Caption;
        }
    }
}
