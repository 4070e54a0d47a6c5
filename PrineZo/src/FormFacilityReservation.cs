/*
 * Lets a person fill in one facility reservation (text, contact, start and end, and spaces) and
 * hands it to FacilityReservationWorkflow to save, approve or cancel. The constructor fills the
 * space list, then loads a stored reservation or prepares a new one, and only after that hooks the
 * picker handlers. Each of start and end is split over a date picker and a time picker. Combine
 * joins them back, _duration remembers the length, and _adjustingRange lets the handlers tell
 * code-driven picker writes from the user's own. _loaded holds the reservation on screen; its
 * status, with _readOnly and the approver right, decides what ApplyButtonState shows, and _busy
 * shuts out a second save or cancel while one is awaited.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo
{
	/// <summary>
	/// Requesting one facility reservation and, for staff, approving or rejecting it.
	/// </summary>
	public partial class FormFacilityReservation : Form
	{
		private readonly ReservationsDatabase _database = new ReservationsDatabase();
		/// <summary>
		/// The reservation on screen. While its ReservationId is zero or below, ApplyButtonState
		/// treats it as a new request.
		/// </summary>
		private ReservationsDatabase.FacilityReservation _loaded = new ReservationsDatabase.FacilityReservation();
		/// <summary>
		/// Set only by LoadReservation, so a new request is never view only.
		/// </summary>
		private bool _readOnly;
		/// <summary>
		/// True from the moment a save or cancel starts until its awaited work and prompts finish.
		/// </summary>
		private bool _busy;
		/// <summary>
		/// True while code writes the pickers, so the ValueChanged handlers skip those writes
		/// instead of moving the end or changing _duration.
		/// </summary>
		private bool _adjustingRange;
		/// <summary>
		/// The length the requester last chose. Moving the start keeps the same length,
		/// the way a calendar event moves when it is dragged.
		/// </summary>
		private TimeSpan _duration = TimeSpan.FromHours(2);

		/// <summary>
		/// An id above zero opens that reservation; zero or below starts a new request.
		/// </summary>
		public FormFacilityReservation(int reservationId)
		{
			InitializeComponent();
			LorleVelToolTips.Attach(this);
			RockMnemonic.Apply(this);

			DateTimePickerStartDate.Format = DateTimePickerFormat.Short;
			DateTimePickerEndDate.Format = DateTimePickerFormat.Short;
			DateTimePickerStartTime.Format = DateTimePickerFormat.Custom;
			DateTimePickerEndTime.Format = DateTimePickerFormat.Custom;
			DateTimePickerStartTime.CustomFormat = "h:mm tt";
			DateTimePickerEndTime.CustomFormat = "h:mm tt";
			DateTimePickerStartTime.ShowUpDown = true;
			DateTimePickerEndTime.ShowUpDown = true;

			// The space list must be filled first, because LoadReservation ticks the booked spaces
			// by walking its items.
			LoadSpaces();
			if(reservationId > 0)
			{
				LoadReservation(reservationId);
			}
			else
			{
				PrepareNewRequest();
			}

			// Hooked last, so filling the pickers while loading never triggers the start-moves-end
			// logic.
			DateTimePickerStartDate.ValueChanged += StartPicker_ValueChanged;
			DateTimePickerStartTime.ValueChanged += StartPicker_ValueChanged;
			DateTimePickerEndDate.ValueChanged += EndPicker_ValueChanged;
			DateTimePickerEndTime.ValueChanged += EndPicker_ValueChanged;
		}

		/// <summary>
		/// Every reservable facility and room.
		/// </summary>
		private void LoadSpaces()
		{
			// Cleared first so the list never holds a space twice.
			CheckedListBoxSpaces.Items.Clear();
			foreach(ReservationsDatabase.ReservableSpace space in _database.GetReservableSpaces())
			{
				CheckedListBoxSpaces.Items.Add(space);
			}
		}

		private void PrepareNewRequest()
		{
			// The start is the next hour after an hour from now: at 3:40 PM it becomes 4:40 PM,
			// truncated to 4:00 PM, with the end at 6:00 PM and _duration two hours.
			DateTime start = DateTime.Now.AddHours(1);
			start = new DateTime(start.Year, start.Month, start.Day, start.Hour, 0, 0);
			SetRange(start, start.AddHours(2));

			// With no current person (zero or below) the contact boxes stay empty, and the request
			// still records that id.
			int personId = FacilityReservationWorkflow.CurrentPersonId;
			if(personId > 0)
			{
				PeopleDatabase.Person requester = PeopleDatabase.Instance.GetPersonById(personId, true);
				// The contact is filled only when the lookup returns a person with an id above
				// zero.
				if(requester.PersonId > 0)
				{
					TextBoxContactName.Text = (requester.FirstName + " " + requester.LastName).Trim();
					TextBoxContactEmail.Text = requester.Email;
					TextBoxContactPhone.Text = requester.CellPhone;
				}
			}

			_loaded.RequestedByPersonId = personId;
			_loaded.RequestedByUserId = FacilityReservationWorkflow.CurrentUserId;
			// The status text is set before ApplyButtonState because that method appends to it.
			_loaded.Status = "Pending";
			LabelStatus.Text = "Status: New request";
			ApplyButtonState();
		}

		private void LoadReservation(int reservationId)
		{
			_loaded = _database.GetReservation(reservationId);
			// On a miss, _loaded keeps the returned record with no id and is turned into a new
			// request, so the form stays usable.
			if(_loaded.ReservationId <= 0)
			{
				PrineZoMain.Instance.PromptForResponse("Reservation", "That reservation was not found.", "Continue");
				PrepareNewRequest();
				return;
			}

			TextBoxTitle.Text = _loaded.Title;
			TextBoxPurpose.Text = _loaded.Purpose;
			TextBoxNotes.Text = _loaded.Notes;
			// A missing attendance shows as an empty box, which TryBuild reads back as null.
			TextBoxAttendance.Text = _loaded.ExpectedAttendance == null ? "" : _loaded.ExpectedAttendance.Value.ToString();
			TextBoxContactName.Text = _loaded.ContactName;
			TextBoxContactEmail.Text = _loaded.ContactEmail;
			TextBoxContactPhone.Text = _loaded.ContactPhone;
			CheckBoxShowOnPublic.Checked = _loaded.ShowOnPublicCalendar;

			SetRange(_loaded.StartDateTime, _loaded.EndDateTime);
			LabelStatus.Text = "Status: " + _loaded.Status;

			// Each listed space is ticked only when a booked space matches both its FacilityId and
			// RoomId; the rest are unticked, and all stay unticked when Spaces is null.
			for(int index = 0; index < CheckedListBoxSpaces.Items.Count; index++)
			{
				object item = CheckedListBoxSpaces.Items[index];
				ReservationsDatabase.ReservableSpace space = item as ReservationsDatabase.ReservableSpace;
				if(space == null) { continue; }
				bool selected = _loaded.Spaces != null && _loaded.Spaces.Any(
					delegate(ReservationsDatabase.FacilityReservationSpace booked) { return booked.FacilityId == space.FacilityId && booked.RoomId == space.RoomId; });
				CheckedListBoxSpaces.SetItemChecked(index, selected);
			}

			// View only when the reservation is cancelled, or when the viewer is neither its
			// requester nor an approver.
			bool isMine = (_loaded.RequestedByPersonId == FacilityReservationWorkflow.CurrentPersonId);
			_readOnly = (_loaded.Status == "Cancelled") || (!isMine && !FacilityReservationWorkflow.CanApprove);
			ApplyButtonState();
		}

		private void ApplyButtonState()
		{
			// The EndsWith check below keeps this note from being added twice, since
			// ApplyButtonState runs again after every save or cancel.
			const string approvalNote = ". Changing the time or rooms will require approval again.";
			bool isNew = (_loaded.ReservationId <= 0);
			bool canCancel = !isNew && (_loaded.Status == "Pending" || _loaded.Status == "Approved") && !_readOnly;
			// A reservation that is to be listed on the public calendar but has no public entry yet
			// keeps Approve available, even when it is already approved.
			bool needsPublicListing = _loaded.ShowOnPublicCalendar && string.IsNullOrWhiteSpace(_loaded.PublicGoogleEventId);
			// Approve stays visible for an approved reservation only while its calendar entry id
			// is blank or a public listing is still owed. Approved with an entry id and no public
			// listing wanted hides it.
			bool canApprove = FacilityReservationWorkflow.CanApprove && !_readOnly
				&& _loaded.Status != "Cancelled" && ((_loaded.Status != "Approved") || string.IsNullOrWhiteSpace(_loaded.GoogleEventId) || needsPublicListing);

			// Button visibility and field editability follow _readOnly; the Close button is left
			// to SetWorkEnabled and the save and cancel handlers.
			ButtonSave.Visible = !_readOnly;
			ButtonSave.Enabled = !_readOnly;
			ButtonApprove.Visible = canApprove;
			ButtonCancelReservation.Visible = canCancel;
			ButtonOneHour.Enabled = !_readOnly;
			ButtonTwoHours.Enabled = !_readOnly;
			ButtonThreeHours.Enabled = !_readOnly;

			TextBoxTitle.ReadOnly = _readOnly;
			TextBoxPurpose.ReadOnly = _readOnly;
			TextBoxNotes.ReadOnly = _readOnly;
			TextBoxAttendance.ReadOnly = _readOnly;
			TextBoxContactName.ReadOnly = _readOnly;
			TextBoxContactEmail.ReadOnly = _readOnly;
			TextBoxContactPhone.ReadOnly = _readOnly;
			DateTimePickerStartDate.Enabled = !_readOnly;
			DateTimePickerStartTime.Enabled = !_readOnly;
			DateTimePickerEndDate.Enabled = !_readOnly;
			DateTimePickerEndTime.Enabled = !_readOnly;
			CheckedListBoxSpaces.Enabled = !_readOnly;
			// An approved reservation's listing only chooses staff, the same way Approve does.
			CheckBoxShowOnPublic.Enabled = !_readOnly && ((_loaded.Status != "Approved") || FacilityReservationWorkflow.CanApprove);

			if(_readOnly)
			{
				LabelStatus.Text += " (view only)";
			}
			else if(!isNew && _loaded.Status == "Approved" && !LabelStatus.Text.EndsWith(approvalNote))
			{
				LabelStatus.Text += approvalNote;
			}
		}

		/// <summary>
		/// Puts the range into the date and time pickers without moving the end along.
		/// </summary>
		private void SetRange(DateTime start, DateTime end)
		{
			// The time pickers carry today's date plus the time of day, because Combine reads only
			// their TimeOfDay.
			_adjustingRange = true;
			try
			{
				DateTimePickerStartDate.Value = start.Date;
				DateTimePickerStartTime.Value = DateTime.Today.Add(start.TimeOfDay);
				DateTimePickerEndDate.Value = end.Date;
				DateTimePickerEndTime.Value = DateTime.Today.Add(end.TimeOfDay);
				// An end at or before the start keeps the previous _duration, two hours by
				// default, rather than a zero or negative length.
				if(end > start)
				{
					_duration = end - start;
				}
			}
			finally
			{
				_adjustingRange = false;
			}
		}

		private static DateTime Combine(DateTimePicker datePicker, DateTimePicker timePicker)
		{
			// The date comes from the first picker and the clock time from the second: a chosen
			// day with 7:30 PM in the time picker gives 7:30 PM on that day.
			return datePicker.Value.Date + timePicker.Value.TimeOfDay;
		}

		/// <summary>
		/// Keeps the start time and sets the end that many hours later - the common case for
		/// a church event.
		/// </summary>
		private void SetDuration(int hours)
		{
			_adjustingRange = true;
			try
			{
				// Crossing midnight moves the end date too: a 2 hour booking from 11:00 PM ends at
				// 1:00 AM on the next day.
				DateTime end = Combine(DateTimePickerStartDate, DateTimePickerStartTime).AddHours(hours);
				DateTimePickerEndDate.Value = end.Date;
				DateTimePickerEndTime.Value = DateTime.Today.Add(end.TimeOfDay);
				_duration = TimeSpan.FromHours(hours);
			}
			finally
			{
				_adjustingRange = false;
			}
		}

		/// <summary>
		/// Moving the start takes the end along with it, keeping the same length - so the
		/// booking does not quietly collapse to zero length.
		/// </summary>
		private void StartPicker_ValueChanged(object sender, EventArgs e)
		{
			// The flag is raised so the end writes below are not handled as a user edit of the
			// end. Example: a 4:00 to 6:00 range moved to start at 5:00 becomes 5:00 to 7:00.
			if(_adjustingRange) { return; }
			_adjustingRange = true;
			try
			{
				DateTime start = Combine(DateTimePickerStartDate, DateTimePickerStartTime);
				DateTime end = start + _duration;
				DateTimePickerEndDate.Value = end.Date;
				DateTimePickerEndTime.Value = DateTime.Today.Add(end.TimeOfDay);
			}
			finally
			{
				_adjustingRange = false;
			}
		}

		private void EndPicker_ValueChanged(object sender, EventArgs e)
		{
			// An end at or before the start is left as entered, with _duration unchanged; TryBuild
			// rejects it at save time. Moving a 4:00 start's end to 5:30 makes _duration 90
			// minutes.
			if(_adjustingRange) { return; }
			DateTime start = Combine(DateTimePickerStartDate, DateTimePickerStartTime);
			DateTime end = Combine(DateTimePickerEndDate, DateTimePickerEndTime);
			if(end <= start) { return; }
			_duration = end - start;
		}

		private void ButtonOneHour_Click(object sender, EventArgs e)
		{
			SetDuration(1);
		}

		private void ButtonTwoHours_Click(object sender, EventArgs e)
		{
			SetDuration(2);
		}

		private void ButtonThreeHours_Click(object sender, EventArgs e)
		{
			SetDuration(3);
		}

		/// <summary>
		/// Gathers the requester's entries. Returns false and names the problem when
		/// something needed is missing or unreadable.
		/// </summary>
		private bool TryBuild(out ReservationsDatabase.FacilityReservation reservation, out string error)
		{
			// Starts from _loaded so the id, status and requester carry over. Checks run in order
			// (title, range, spaces, requester, attendance) and the first failure returns with its
			// message.
			reservation = _loaded;
			error = null;

			string title = TextBoxTitle.Text.Trim();
			if(string.IsNullOrWhiteSpace(title)) { error = "Enter a title."; return false; }

			DateTime start = Combine(DateTimePickerStartDate, DateTimePickerStartTime);
			DateTime end = Combine(DateTimePickerEndDate, DateTimePickerEndTime);
			if(end <= start) { error = "The end time must be after the start time."; return false; }

			List<ReservationsDatabase.FacilityReservationSpace> spaces = new List<ReservationsDatabase.FacilityReservationSpace>();
			foreach(object item in CheckedListBoxSpaces.CheckedItems)
			{
				ReservationsDatabase.ReservableSpace space = item as ReservationsDatabase.ReservableSpace;
				if(space == null) { continue; }
				spaces.Add(new ReservationsDatabase.FacilityReservationSpace
				{
					FacilityId = space.FacilityId,
					RoomId = space.RoomId,
					FacilityName = space.FacilityName,
					RoomName = space.RoomName
				});
			}
			if(spaces.Count == 0)
			{
				error = "Choose at least one facility or room.";
				return false;
			}

			// A reservation with no requester takes the current person; if that is still zero or
			// below, nobody is signed in.
			if(reservation.RequestedByPersonId <= 0)
			{
				reservation.RequestedByPersonId = FacilityReservationWorkflow.CurrentPersonId;
			}
			if(reservation.RequestedByPersonId <= 0)
			{
				error = "Sign in before requesting a reservation.";
				return false;
			}

			reservation.Title = title;
			reservation.Purpose = TextBoxPurpose.Text.Trim();
			reservation.Notes = TextBoxNotes.Text.Trim();
			reservation.ContactName = TextBoxContactName.Text.Trim();
			reservation.ContactEmail = TextBoxContactEmail.Text.Trim();
			reservation.ContactPhone = TextBoxContactPhone.Text.Trim();
			reservation.StartDateTime = start;
			reservation.EndDateTime = end;
			reservation.Spaces = spaces;
			reservation.ShowOnPublicCalendar = CheckBoxShowOnPublic.Checked;
			// Filled only when empty, so editing keeps the user id the reservation was first
			// requested under.
			if(reservation.RequestedByUserId == null) { reservation.RequestedByUserId = FacilityReservationWorkflow.CurrentUserId; }
			string attendance = TextBoxAttendance.Text.Trim();
			if(string.IsNullOrWhiteSpace(attendance))
			{
				reservation.ExpectedAttendance = null;
			}
			else
			{
				int count;
				// "12" and "0" are accepted; "-3" or "ten" fail with the message.
				if(int.TryParse(attendance, out count) && (count >= 0))
				{
					reservation.ExpectedAttendance = count;
				}
				else
				{
					error = "Attendance must be a number.";
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Asks before going ahead when the group is bigger than any one of the spaces
		/// chosen that has a known capacity.
		/// </summary>
		private bool ConfirmCapacity(ReservationsDatabase.FacilityReservation reservation)
		{
			// A blank or zero attendance skips the check.
			if((reservation.ExpectedAttendance == null) || (reservation.ExpectedAttendance <= 0)) { return true; }
			int smallest = int.MaxValue;
			foreach(object item in CheckedListBoxSpaces.CheckedItems)
			{
				ReservationsDatabase.ReservableSpace space = item as ReservationsDatabase.ReservableSpace;
				if(space == null) { continue; }
				// Spaces with a capacity of zero or below count as unknown. Attendance 80 with
				// ticked capacities 120, 60 and 0 gives a smallest of 60 and a prompt; if every
				// capacity is unknown, smallest stays int.MaxValue and no prompt appears.
				if((space.Capacity > 0) && (space.Capacity < smallest)) { smallest = space.Capacity; }
			}
			if((smallest == int.MaxValue) || (reservation.ExpectedAttendance <= smallest)) { return true; }

			string answer = PrineZoMain.Instance.PromptForResponse(
				"Capacity",
				"Attendance is higher than the smallest selected space (" + smallest + "). Continue?",
				"Yes",
				false,
				"",
				"No");
			return answer == "Yes";
		}

		private async void ButtonSave_Click(object sender, EventArgs e)
		{
			// Save passes false; Approve below passes true to approve as part of the same save.
			await SaveAsync(false);
		}

		private async void ButtonApprove_Click(object sender, EventArgs e)
		{
			await SaveAsync(true);
		}

		private async Task SaveAsync(bool approveNow)
		{
			// Repeated clicks while a save is awaited, or any click in view only mode, do nothing.
			if(_busy || _readOnly) { return; }

			ReservationsDatabase.FacilityReservation reservation;
			string error;
			if(!TryBuild(out reservation, out error))
			{
				PrineZoMain.Instance.PromptForResponse("Reservation", error, "Continue");
				return;
			}
			// Checked before _busy is set, so declining returns with the buttons untouched.
			if(!ConfirmCapacity(reservation)) { return; }

			_busy = true;
			// Only the buttons are disabled; the text boxes and pickers stay editable while the
			// save runs.
			SetWorkEnabled(false);
			try
			{
				FacilityReservationWorkflow.SaveResult result;
				string message;
				(result, message) = await FacilityReservationWorkflow.SaveAsync(reservation, _loaded, approveNow, false);

				// The workflow reports an earlier pending request; on Yes the same save is
				// repeated with the last argument true, and on No it returns and finally restores
				// the buttons.
				if(result == FacilityReservationWorkflow.SaveResult.NeedsPendingConfirmation)
				{
					string answer = PrineZoMain.Instance.PromptForResponse("Already requested", message, "Yes", false, "", "No", false, "", true);
					if(answer != "Yes") { return; }
					(result, message) = await FacilityReservationWorkflow.SaveAsync(reservation, _loaded, approveNow, true);
				}

				PrineZoMain.Instance.PromptForResponse("Reservation", message, "Continue", false, "", "", false, "", message.Length > 180);
				// Any other result leaves the form open so the entries can be corrected.
				if(result == FacilityReservationWorkflow.SaveResult.Saved) { Close(); }
			}
			finally
			{
				_busy = false;
				// Close may already have disposed the form by the time this runs, so the controls
				// are touched only when it is still alive.
				if(!IsDisposed)
				{
					// Set here because ApplyButtonState never touches the Close button.
					ButtonReservationClose.Enabled = true;
					ApplyButtonState();
				}
			}
		}

		private async void ButtonCancelReservation_Click(object sender, EventArgs e)
		{
			// Nothing happens for an unsaved request, which has no stored id.
			if(_busy || (_loaded.ReservationId <= 0)) { return; }
			string answer = PrineZoMain.Instance.PromptForResponse(
				"Cancel Reservation",
				"Cancel \"" + _loaded.Title + "\"? An approved reservation is removed from the facilities calendar and from the public church calendar when it was listed there.",
				"Yes",
				false,
				"",
				"No");
			if(answer != "Yes") { return; }

			_busy = true;
			SetWorkEnabled(false);
			try
			{
				bool cancelled;
				string message;
				(cancelled, message) = await FacilityReservationWorkflow.CancelAsync(_loaded);
				// The workflow's message is shown only when it is not blank.
				if(!string.IsNullOrWhiteSpace(message))
				{
					PrineZoMain.Instance.PromptForResponse("Reservation", message, "Continue");
				}
				if(cancelled) { Close(); }
			}
			finally
			{
				_busy = false;
				if(!IsDisposed)
				{
					ButtonReservationClose.Enabled = true;
					ApplyButtonState();
				}
			}
		}

		private void SetWorkEnabled(bool enabled)
		{
			// Enabling again still honours _readOnly and hides nothing: Approve and Cancel come
			// back only when already visible.
			ButtonSave.Enabled = enabled && !_readOnly;
			ButtonApprove.Enabled = enabled && ButtonApprove.Visible;
			ButtonCancelReservation.Enabled = enabled && ButtonCancelReservation.Visible;
			ButtonOneHour.Enabled = enabled && !_readOnly;
			ButtonTwoHours.Enabled = enabled && !_readOnly;
			ButtonThreeHours.Enabled = enabled && !_readOnly;
			ButtonReservationClose.Enabled = enabled;
		}

		private void ButtonReservationHelp_Click(object sender, EventArgs e)
		{
			FormFacilitiesHelp.Show(this, "Reservation Help", "Enter what the event is, when it starts and ends, and which spaces you need.\r\n\r\nYou can check more than one facility or room. A whole facility, such as Fellowship Hall, blocks every room inside it.\r\n\r\nSave sends the request to staff. It is not on the calendar until it is approved.\r\n\r\nShow on public calendar also puts the event on the church's public Google Calendar after it is approved. Leave it unchecked when the event should stay on the facilities calendar only.\r\n\r\nIf you change the time or the rooms on a reservation that was already approved, it goes back to pending and is removed from both calendars until it is approved again.\r\n\r\nStaff with Facility Approve can use Approve to put it on the facilities calendar immediately. They can also change the public calendar checkbox.", "Request a reservation");
		}

		private void ButtonReservationClose_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
