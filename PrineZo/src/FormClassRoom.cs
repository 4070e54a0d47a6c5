/*
 * Manages the list of rooms kept in PrineZoDatabase: a combo box lists every room, and picking one
 * copies its name and location into two text boxes for editing. Add, Save and Delete check those
 * text boxes and then write through the database singleton. After each successful write,
 * ReloadRooms rebuilds the combo box from the database and selects the affected room, which
 * refills the text boxes through the selection handler. Messages to the user go through
 * PrineZoMain.Instance.PromptForResponse.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormClassRoom : Form
    {
        public FormClassRoom()
        {
            InitializeComponent();
            UI.LorleVelToolTips.Attach(this);
            UI.RockMnemonic.Apply(this);
            // The handler is attached before the first ReloadRooms call so that selecting the
            // first room on load fills the text boxes.
            ComboBoxSundaySchoolClasses.SelectedIndexChanged += ComboBoxRooms_SelectedIndexChanged;
            ReloadRooms(0);
        }

        /// <summary>
        /// A positive selectRoomId selects that room if it is still listed. Zero selects the first
        /// room when the list is not empty. An empty list, or a positive ID that is not found,
        /// leaves nothing selected and blanks both text boxes.
        /// </summary>
        private void ReloadRooms(int selectRoomId)
        {
            ComboBoxSundaySchoolClasses.Items.Clear();
            List<FormChildCheckIn.Room> rooms = PrineZoDatabase.Instance.ReturnAllRooms();
            foreach (FormChildCheckIn.Room room in rooms)
            {
                ComboBoxSundaySchoolClasses.Items.Add(room);
            }

            if (selectRoomId > 0)
            {
                for (int i = 0; i < ComboBoxSundaySchoolClasses.Items.Count; i++)
                {
                    if (ComboBoxSundaySchoolClasses.Items[i] is FormChildCheckIn.Room room &&
                        room.ID == selectRoomId)
                    {
                        ComboBoxSundaySchoolClasses.SelectedIndex = i;
                        // Returning here skips the fallback below, so a room that was found is
                        // never replaced by the first item.
                        return;
                    }
                }
            }

            if (selectRoomId == 0 && ComboBoxSundaySchoolClasses.Items.Count > 0)
            {
                ComboBoxSundaySchoolClasses.SelectedIndex = 0;
            }
            else
            {
                ComboBoxSundaySchoolClasses.SelectedIndex = -1;
                TextBoxSundaySchoolClassName.Clear();
                TextBoxSundaySchoolClassLocation.Clear();
            }
        }

        private void ComboBoxRooms_SelectedIndexChanged(object? sender, EventArgs e)
        {
            // When the selection is cleared (index -1), the text boxes keep their contents.
            // Callers that want them empty must clear them explicitly.
            if (ComboBoxSundaySchoolClasses.SelectedItem is not FormChildCheckIn.Room room)
            {
                return;
            }

            TextBoxSundaySchoolClassName.Text = room.RoomName ?? string.Empty;
            TextBoxSundaySchoolClassLocation.Text = room.RoomLocation ?? string.Empty;
        }

        /// <summary>
        /// Both values are trimmed, and the name is checked before the location. If either is
        /// empty, the user is told, focus moves to the offending box and the method returns false.
        /// </summary>
        private bool TryReadRoomFields(out string roomName, out string roomLocation)
        {
            roomName = TextBoxSundaySchoolClassName.Text.Trim();
            roomLocation = TextBoxSundaySchoolClassLocation.Text.Trim();

            if (string.IsNullOrEmpty(roomName))
            {
                PrineZoMain.Instance.PromptForResponse("Missing Room Name", "Please enter a room name.", "Continue", false, "", "", false, "", false);
                TextBoxSundaySchoolClassName.Focus();
                return false;
            }

            if (string.IsNullOrEmpty(roomLocation))
            {
                PrineZoMain.Instance.PromptForResponse("Missing Room Number", "Please enter a room number.", "Continue", false, "", "", false, "", false);
                TextBoxSundaySchoolClassLocation.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Comparison is trimmed and case-insensitive, and skips the room being edited. For
        /// example, saving "nursery" for room 3 whose stored name is "Nursery" returns false, so a
        /// case-only rename of its own name is allowed.
        /// </summary>
        private bool IsRoomNameUsedByAnother(string roomName, int exceptRoomId)
        {
            List<FormChildCheckIn.Room> rooms = PrineZoDatabase.Instance.ReturnAllRooms();
            foreach (FormChildCheckIn.Room room in rooms)
            {
                if (room.ID == exceptRoomId)
                    continue;

                if (string.Equals(room.RoomName?.Trim(), roomName.Trim(), StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        private void ButtonRoomAdd_Click(object? sender, EventArgs e)
        {
            if (!TryReadRoomFields(out string roomName, out string roomLocation))
                return;

            // New rooms are checked with the database's own duplicate test rather than
            // IsRoomNameUsedByAnother.
            if (PrineZoDatabase.Instance.DoesRoomAlreadyExist(roomName))
            {
                PrineZoMain.Instance.PromptForResponse("Room Already Exists", "This room already exists in the database.", "Continue", false, "", "", false, "", false);
                TextBoxSundaySchoolClassName.Focus();
                return;
            }

            int newId = PrineZoDatabase.Instance.AddRoom(roomName, roomLocation);
            // A non-positive ID is treated as a failed insert: the list is not reloaded and the
            // typed values stay in place.
            if (newId > 0)
            {
                ReloadRooms(newId);
            }
        }

        private void ButtonRoomClear_Click(object? sender, EventArgs e)
        {
            ComboBoxSundaySchoolClasses.SelectedIndex = -1;
            TextBoxSundaySchoolClassName.Clear();
            TextBoxSundaySchoolClassLocation.Clear();
        }

        private void ButtonRoomDelete_Click(object? sender, EventArgs e)
        {
            // Rooms with an ID of zero or less are treated as not selected and cannot be deleted.
            if (ComboBoxSundaySchoolClasses.SelectedItem is not FormChildCheckIn.Room room || room.ID <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("No Room Selected", "Select a room to delete.", "Continue", false, "", "", false, "", false);
                return;
            }

            string yesLabel = Strings.Get("Common_Yes");
            string response = PrineZoMain.Instance.PromptForResponse(
                "Delete Room",
                DeleteConfirmText.Ask(room.RoomName, null),
                yesLabel,
                false,
                string.Empty,
                Strings.Get("Common_No"),
                false,
                string.Empty,
                false);

            // Only an exact ordinal match with the localized Yes label confirms. Any other
            // response cancels the delete.
            if (!string.Equals(response, yesLabel, StringComparison.Ordinal))
                return;

            PrineZoDatabase.Instance.DeleteRoom(room.ID, room.RoomName ?? string.Empty);
            // After deleting, the first remaining room is selected, or the form is blanked if no
            // rooms are left.
            ReloadRooms(0);
        }

        private void ButtonRoomSave_Click(object? sender, EventArgs e)
        {
            if (ComboBoxSundaySchoolClasses.SelectedItem is not FormChildCheckIn.Room room || room.ID <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("No Room Selected", "Select a room to update, or use Add New to create one.", "Continue", false, "", "", false, "", false);
                return;
            }

            if (!TryReadRoomFields(out string roomName, out string roomLocation))
                return;

            // Passing room.ID keeps the room's own current name from counting as a duplicate.
            if (IsRoomNameUsedByAnother(roomName, room.ID))
            {
                PrineZoMain.Instance.PromptForResponse("Room Already Exists", "Another room already uses that name.", "Continue", false, "", "", false, "", false);
                TextBoxSundaySchoolClassName.Focus();
                return;
            }

            PrineZoDatabase.Instance.UpdateRoom(room.ID, roomName, roomLocation);
            // Reloading with the same ID reselects the edited room, so its updated values reappear
            // in the text boxes.
            ReloadRooms(room.ID);
        }

        private void ButtonRoomClose_Click(object? sender, EventArgs e)
        {
            // Hiding rather than closing keeps the form object and its current field contents
            // alive.
            Hide();
        }

        private void ButtonShowVirtualKeyboard_Click(object? sender, EventArgs e)
        {
            PrineZo.KioskOnScreenKeyboard.ShowAppKeyboard(this);
        }
    }
}
