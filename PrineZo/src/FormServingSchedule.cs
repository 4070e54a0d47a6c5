/*
 * Lets staff add serving roles, add dated slots for a role (optionally tied to an event), assign
 * people to slots and send reminders for upcoming assignments. Lists arrive either through Bind
 * with data loaded elsewhere or through the Load methods, which query the database singletons and
 * hand the results to the matching Fill method. Refilling roles or slots first reads the selected
 * id and then restores it through SelectId, so a refresh keeps the user's place. Filling slots and
 * changing the slot selection both redraw the assignment list. Assigning reads the person from the
 * person picker, not from the hidden people box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormServingSchedule : Form
    {
        /// <summary>
        /// Stands in for the hidden ComboBoxPeople; its PersonId is the only person source
        /// ButtonAssign_Click reads.
        /// </summary>
        private readonly CustomControls.PersonNameContactControl _personPicker =
            new CustomControls.PersonNameContactControl();

        public FormServingSchedule()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // New slots default to today's date until the user picks another.
            DateTimePickerServeDate.Value = DateTime.Today;

            // A person picker takes the place of the hidden people box.
            ComboBoxPeople.Visible = false;
            _personPicker.Name = "PersonPicker";
            _personPicker.ActivePeopleOnly = true;
            _personPicker.PlaceNamesOnly(ComboBoxPeople.Parent, 100, 216, 520);

            // Moves the list from 296 to 320 and the declined label from 468 to 488, away from
            // their designer positions.
            ListAssignments.Top = 320;
            LabelDeclined.Top = 488;
        }

        // Fill the ComboBoxes from lists loaded elsewhere.
        public void Bind(
            System.Collections.Generic.IReadOnlyList<ServingDatabase.ServingRole> roles,
            System.Collections.Generic.IReadOnlyList<EventsDatabase.EventRsvpListItem> events,
            System.Collections.Generic.IReadOnlyList<PeopleDatabase.Person> people,
            System.Collections.Generic.IReadOnlyList<ServingDatabase.ServingSlot> slots)
        {
            // FillSlots runs last; it also queries the assignments of whichever slot ends up
            // selected.
            FillRoles(roles);
            FillEvents(events);
            FillPeople(people);
            FillSlots(slots);
        }

        private void LoadRoles()
        {
            FillRoles(ServingDatabase.Instance.ListRoles());
        }

        private void FillRoles(System.Collections.Generic.IReadOnlyList<ServingDatabase.ServingRole> roles)
        {
            // Read before Clear, because clearing the items drops the selection. Example: if role
            // 7 was selected and is still in the new list, it is selected again; if not, the first
            // role is.
            int selectedId = SelectedRoleId();
            ComboBoxRoles.Items.Clear();
            foreach (var item in roles)
            {
                ComboBoxRoles.Items.Add(item);
            }

            SelectId(ComboBoxRoles, selectedId, delegate(object item)
            {
                return item is ServingDatabase.ServingRole r ? r.RoleId : 0;
            });
        }

        private void LoadEvents()
        {
            FillEvents(EventsDatabase.Instance.ListUpcomingEventsForRsvp());
        }

        private void FillEvents(System.Collections.Generic.IReadOnlyList<EventsDatabase.EventRsvpListItem> events)
        {
            ComboBoxEvent.Items.Clear();
            // Index 0 is a "No event" entry with id 0, which ButtonAddSlot_Click turns into a null
            // event. The event choice is not preserved and always resets to this entry.
            ComboBoxEvent.Items.Add(new EventChoice(0, "No event"));
            foreach (var item in events)
            {
                ComboBoxEvent.Items.Add(new EventChoice(item.EventId, item.EventName ?? "Event"));
            }

            ComboBoxEvent.SelectedIndex = 0;
        }

        private void LoadPeople()
        {
            FillPeople(PeopleDatabase.Instance.GetAllPeople(false));
        }

        private void FillPeople(System.Collections.Generic.IReadOnlyList<PeopleDatabase.Person> people)
        {
            // A null list gives an empty array. A preferred name replaces the first name:
            // PreferredName "Sam", FirstName "Samuel", LastName "Lee" gives "Sam Lee"; with a
            // blank preferred name, "Ana" and a null last name give "Ana" after Trim.
            var choices = new object[people == null ? 0 : people.Count];
            for (int i = 0; i < choices.Length; i++)
            {
                PeopleDatabase.Person p = people[i];
                string name = string.IsNullOrWhiteSpace(p.PreferredName)
                    ? (p.FirstName + " " + p.LastName).Trim()
                    : (p.PreferredName + " " + p.LastName).Trim();
                choices[i] = new PersonChoice(p.PersonId, name);
            }

            ComboItems.Replace(ComboBoxPeople, choices);
        }

        private void LoadSlots()
        {
            FillSlots(ServingDatabase.Instance.ListUpcomingSlots());
        }

        private void FillSlots(System.Collections.Generic.IReadOnlyList<ServingDatabase.ServingSlot> slots)
        {
            // Captured before Clear so the slot being worked on stays selected after a reload.
            int selectedId = SelectedSlotId();
            ComboBoxSlots.Items.Clear();
            foreach (var item in slots)
            {
                ComboBoxSlots.Items.Add(item);
            }

            SelectId(ComboBoxSlots, selectedId, delegate(object item)
            {
                return item is ServingDatabase.ServingSlot s ? s.SlotId : 0;
            });

            // Called directly so the list matches the selected slot even when the selection index
            // does not change or the list is empty.
            ShowAssignments();
        }

        private void ShowAssignments()
        {
            ListAssignments.Items.Clear();
            int declined = 0;

            // With no slot selected the list stays empty, the count stays 0 and the placeholder
            // line is shown.
            if (ComboBoxSlots.SelectedItem is ServingDatabase.ServingSlot slot)
            {
                var items = ServingDatabase.Instance.ListAssignments(slot.SlotId);
                foreach (var item in items)
                {
                    ListAssignments.Items.Add(item);
                    // Only a Response equal to "Declined", ignoring case, is counted.
                    if (string.Equals(item.Response, "Declined", StringComparison.OrdinalIgnoreCase))
                    {
                        declined++;
                    }
                }
            }

            // Exactly 1 gives the singular text with a prompt to reassign; 0 gives "0 people
            // declined." and 3 gives "3 people declined."
            LabelDeclined.Text = declined == 1
                ? "1 person declined. Assign someone else."
                : declined + " people declined.";

            if (ListAssignments.Items.Count == 0)
            {
                // A plain string, not an assignment, so the list is never blank.
                ListAssignments.Items.Add("Nobody is assigned to this slot.");
            }
        }

        private void ButtonAddRole_Click(object sender, EventArgs e)
        {
            // An id of 0 or below means the role was not stored; the message assumes a blank name
            // was the cause.
            int id = ServingDatabase.Instance.AddRole(TextBoxRoleName.Text);
            if (id <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("Role Not Saved", "Type a role name that is not blank.", "OK", false, "", "", false, "", false);
                return;
            }

            TextBoxRoleName.Text = "";
            // FillRoles restores the previous selection, so the new role is not selected
            // automatically unless nothing was selected before.
            LoadRoles();
        }

        private void ButtonAddSlot_Click(object sender, EventArgs e)
        {
            int roleId = SelectedRoleId();
            if (roleId <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("No Role", "Add or choose a role first.", "OK", false, "", "", false, "", false);
                return;
            }

            // An id of 0 from the "No event" entry, or no selection at all, is sent as null.
            int eventId = (ComboBoxEvent.SelectedItem as EventChoice)?.Id ?? 0;
            int newId = ServingDatabase.Instance.AddSlot(
                roleId,
                DateTimePickerServeDate.Value.Date,
                TextBoxStart.Text,
                TextBoxEnd.Text,
                eventId > 0 ? eventId : (int?)null);

            if (newId <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("Slot Not Saved", "That serving slot could not be saved.", "OK", false, "", "", false, "", false);
                return;
            }

            // The reload keeps the previously selected slot, so the new slot is selected only if
            // none was.
            LoadSlots();
        }

        private void ButtonAssign_Click(object sender, EventArgs e)
        {
            int slotId = SelectedSlotId();
            int personId = _personPicker.PersonId;
            // Both ids must be positive; SelectedSlotId and an unset picker give 0.
            if (slotId <= 0 || personId <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("Choose Both", "Choose a slot, then type a first or last name and choose the person.", "OK", false, "", "", false, "", false);
                return;
            }

            if (!ServingDatabase.Instance.AssignPerson(slotId, personId))
            {
                PrineZoMain.Instance.PromptForResponse("Not Assigned", "That person could not be assigned.", "OK", false, "", "", false, "", false);
                return;
            }

            // Cleared only after a successful save, so a failed assignment keeps the chosen
            // person.
            _personPicker.ClearPerson();
            ShowAssignments();
        }

        private async void ButtonReminders_Click(object sender, EventArgs e)
        {
            string answer = PrineZoMain.Instance.PromptForResponse(
                "Send reminders",
                "Send reminders only to people who already opted in to email or text on a notification group?",
                "Yes",
                false,
                "",
                "No",
                false,
                "",
                false);
            // Only an answer of "Yes" goes on; any other answer cancels before anything is sent.
            if (!string.Equals(answer, "Yes", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            int sent = 0;
            int skipped = 0;
            int textOffline = 0;
            int emailQueued = 0;
            foreach (ServingDatabase.ServingReminder row in ServingDatabase.Instance.RemindersForUpcoming())
            {
                bool did = false;

                // Text is tried first. Only Sent marks the row done; NoInternet is counted
                // separately and leaves the row not done; other results change nothing.
                if (row.SmsOptIn && !string.IsNullOrWhiteSpace(row.CellPhone))
                {
                    PrineZoMain.TextDelivery result =
                        PrineZoMain.Instance.TrySendText(row.CellPhone, row.Message);
                    if (result == PrineZoMain.TextDelivery.Sent)
                    {
                        did = true;
                    }
                    else if (result == PrineZoMain.TextDelivery.NoInternet)
                    {
                        textOffline++;
                    }
                }

                if (row.EmailOptIn && !string.IsNullOrWhiteSpace(row.Email))
                {
                    var detail = new List<string>();
                    bool emailed = await BrevoEmail.Instance.SendChurchNotificationAsync(
                        "You are scheduled to serve",
                        new List<string> { row.Email.Trim() },
                        row.Message,
                        false,
                        false,
                        failureDetail: detail);
                    // A queued email counts as done and is tallied so the summary can say it was
                    // queued rather than sent.
                    if (BrevoEmail.WasQueued(detail))
                    {
                        // Queued, not sent. Do not say it went out.
                        emailQueued++;
                        did = true;
                    }
                    else
                    {
                        // Keeps a successful text even when the email fails.
                        did = emailed || did;
                    }
                }

                // Each row is counted once, in sent or in skipped. Example: text NoInternet and no
                // email address gives skipped 1 and textOffline 1; text Sent and email failed
                // gives sent 1.
                if (did)
                {
                    sent++;
                }
                else
                {
                    skipped++;
                }
            }

            string message =
                "Reminders sent for " + sent + " assignments. " +
                skipped + " were skipped because there was no opt-in, no address, or the send failed.";
            if (textOffline > 0)
            {
                // Passes 0 as the first format argument and the offline text count as the second.
                message += " " + string.Format(Strings.Notifications_SmsNoInternet, 0, textOffline);
            }
            if (emailQueued > 0)
            {
                message += " " + Strings.Offline_EmailQueued;
            }

            // The offline title is used when any email was queued or any text could not go out.
            PrineZoMain.Instance.PromptForResponse(
                (emailQueued > 0 || textOffline > 0) ? Strings.Offline_EmailTitle : "Reminders",
                message,
                "OK",
                false,
                "",
                "",
                false,
                "",
                false);
        }

        private void ComboBoxSlots_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowAssignments();
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 0 means no role is selected; callers treat any value of 0 or below as none.
        /// </summary>
        private int SelectedRoleId()
        {
            return ComboBoxRoles.SelectedItem is ServingDatabase.ServingRole r ? r.RoleId : 0;
        }

        private int SelectedSlotId()
        {
            return ComboBoxSlots.SelectedItem is ServingDatabase.ServingSlot s ? s.SlotId : 0;
        }

        /// <summary>
        /// Selects the first item whose id read by readId equals id. An id of 0 never matches, and
        /// items of an unexpected type read as 0, so both fall back to the first item; an empty box
        /// is left with no selection.
        /// </summary>
        private static void SelectId(ComboBox box, int id, Func<object, int> readId)
        {
            // Keep what the person was working on when the lists refresh.
            for (int i = 0; i < box.Items.Count; i++)
            {
                if (readId(box.Items[i]) == id && id > 0)
                {
                    box.SelectedIndex = i;
                    return;
                }
            }

            if (box.Items.Count > 0)
            {
                box.SelectedIndex = 0;
            }
        }
        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            FormGeneralHelp.Show(this, "Serving schedule", 
"Serving schedule is where staff set volunteer roles, the times those roles are needed, and who is assigned.\r\n" +
"\r\n" +
"Add role stores a role name. Add serving slot stores a date and time for the selected role. Assign person puts someone in the selected slot.\r\n" +
"\r\n" +
"The declined list shows people who said they cannot serve.\r\n" +
"\r\n" +
"Send reminders goes only to people who already opted in to email or text on a notification group.\r\n" +
"\r\n" +
"Close returns to the calendar.", "Monthly calendar");
        }

        /// <summary>
        /// A combo item holding an event id; ToString supplies the text the ComboBox shows.
        /// </summary>
        private sealed class EventChoice
        {
            public EventChoice(int id, string name)
            {
                Id = id;
                Name = name;
            }

            public int Id { get; }

            public string Name { get; }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// A combo item holding a person id and the display name built in FillPeople; ToString
        /// supplies the shown text.
        /// </summary>
        private sealed class PersonChoice
        {
            public PersonChoice(int id, string name)
            {
                Id = id;
                Name = name;
            }

            public int Id { get; }

            public string Name { get; }

            public override string ToString()
            {
                return Name;
            }
        }
    }
}
