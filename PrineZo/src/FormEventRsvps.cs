/*
 * Lists upcoming church events in one combo box and, for the chosen event, shows its yes, no and
 * head counts and the responding households. A second combo box sets which group can see the
 * event. Bind fills both lists from the caller's data, adding the groups first. Choosing an event
 * raises SelectedIndexChanged, and ShowSelected then moves the group box to the event's stored
 * group. Saving writes the group through EventsDatabase.Instance, then LoadEvents re-reads the
 * events and keeps the same event selected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PrineZo.UI;
using Strings = PrineZo.Strings;

namespace PrineZo
{
    /// <summary>
    /// Shows RSVP totals and responding households for upcoming church events, and sets which group can see each event.
    /// </summary>
	public partial class FormEventRsvps : System.Windows.Forms.Form
	{

        // Entry in the visibility list: the whole church or one group.
        private sealed class GroupChoice
        {
            public GroupChoice(int id, string name)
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
		public FormEventRsvps()
		{
			// The tooltip and mnemonic helpers run after InitializeComponent, once the designer's
			// controls exist.
			InitializeComponent();
			LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
		}

        public void Bind(IReadOnlyList<(int Id, string Name)> groups, IReadOnlyList<EventsDatabase.EventRsvpListItem> events)
        {
            // Groups are filled before events because selecting an event below runs ShowSelected,
            // which looks up groups through SelectGroup.
            ComboBoxGroup.Items.Clear();
            ComboBoxGroup.Items.Add(new GroupChoice(0, "Whole church"));
            foreach ((int id, string name) in groups)
            {
                // Ids of 0 or less are skipped so none can match the whole-church entry, which
                // uses 0.
                if (id <= 0)
                    continue;
                // An empty group name is shown as "Group".
                ComboBoxGroup.Items.Add(new GroupChoice(id, name.Length > 0 ? name : "Group"));
            }
            if (ComboBoxGroup.Items.Count > 0)
                ComboBoxGroup.SelectedIndex = 0;

            ComboBoxEvents.Items.Clear();
            foreach (EventsDatabase.EventRsvpListItem item in events)
            {
                ComboBoxEvents.Items.Add(item);
            }
            // With no events, nothing gets selected, so ShowSelected never runs and the message is
            // set here.
            if (ComboBoxEvents.Items.Count == 0)
            {
                LabelCounts.Text = "No upcoming events are stored. Press Events on the Monthly Calendar to add one.";
                ListRsvps.Items.Clear();
                return;
            }
            ComboBoxEvents.SelectedIndex = 0;
        }

        // Reload events while preserving the current selection.
        private void LoadEvents()
        {
            // The id is read before Clear, which drops the selection; it is 0 if nothing was
            // chosen.
            int selectedId = SelectedEventId();
            ComboBoxEvents.Items.Clear();
            foreach (EventsDatabase.EventRsvpListItem item in EventsDatabase.Instance.ListUpcomingEventsForRsvp())
            {
                ComboBoxEvents.Items.Add(item);
            }
            if (ComboBoxEvents.Items.Count == 0)
            {
                LabelCounts.Text = "No upcoming events are stored. Press Events on the Monthly Calendar to add one.";
                ListRsvps.Items.Clear();
                return;
            }
            int index = 0;
            // Finds the previously chosen event by EventId in the re-read list. For example, if
            // event 42 is now at position 3, index becomes 3. If that event is no longer listed,
            // the first event is chosen.
            for (int position = 0; position < ComboBoxEvents.Items.Count; position++)
            {
                if (ComboBoxEvents.Items[position] is EventsDatabase.EventRsvpListItem item
                    && item.EventId == selectedId)
                {
                    index = position;
                    break;
                }
            }
            // After Clear the index was reset, so setting it raises SelectedIndexChanged and
            // refreshes the counts from the re-read item.
            ComboBoxEvents.SelectedIndex = index;
        }

        private void ComboBoxEvents_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowSelected();
        }

        // Display the currently picked event summary.
        private void ShowSelected()
        {
            // Clearing first means old rows never stay on screen, even when no event is chosen.
            ListRsvps.Items.Clear();
            if (ComboBoxEvents.SelectedItem is not EventsDatabase.EventRsvpListItem selected)
            {
                LabelCounts.Text = "Choose an event.";
                return;
            }
            LabelCounts.Text =
                $"Yes {selected.YesCount}    No {selected.NoCount}    People coming {selected.HeadCount}";
            // Syncs the visibility box with the event's stored group before its rows are listed.
            SelectGroup(selected.NotificationId);
            foreach (EventsDatabase.EventRsvpRow row in EventsDatabase.Instance.ListEventRsvps(selected.EventId))
            {
                ListRsvps.Items.Add(row);
            }
            if (ListRsvps.Items.Count == 0)
            {
                // The list can hold EventRsvpRow items or this plain placeholder string.
                ListRsvps.Items.Add("No households have responded.");
            }
        }

        private void SelectGroup(int? notificationId)
        {
            // A null id maps to 0, the whole-church entry. An id missing from the list also falls
            // back to index 0.
            for (int position = 0; position < ComboBoxGroup.Items.Count; position++)
            {
                if (ComboBoxGroup.Items[position] is GroupChoice choice
                    && choice.Id == (notificationId ?? 0))
                {
                    ComboBoxGroup.SelectedIndex = position;
                    return;
                }
            }
            ComboBoxGroup.SelectedIndex = 0;
        }

        // Save only the selected visibility rule for the event.
        private void ButtonSaveGroup_Click(object sender, EventArgs e)
        {
            int eventId = SelectedEventId();
            if (eventId <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("No Event", "Choose an event first.", "OK", false, "", "", false, "", false);
                return;
            }
            // Whole church is saved as null and a group as its id. For example, group 7 is saved
            // as 7, while choice 0 is saved as null.
            int notificationId = ComboBoxGroup.SelectedItem is GroupChoice choice ? choice.Id : 0;
            int? saveId = notificationId > 0 ? notificationId : null;
            if (!EventsDatabase.Instance.SetEventNotificationGroup(eventId, saveId))
            {
                PrineZoMain.Instance.PromptForResponse("Not Saved", "The event visibility could not be saved.", "OK", false, "", "", false, "", false);
                return;
            }
            PrineZoMain.Instance.PromptForResponse("Saved", "Who can see this event was saved.", "OK", false, "", "", false, "", false);
            // Reloading makes the listed item carry the newly saved group for later selections.
            LoadEvents();
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private int SelectedEventId()
        {
            // Returns 0 when nothing is chosen, which ButtonSaveGroup_Click rejects with its
            // eventId <= 0 check.
            return ComboBoxEvents.SelectedItem is EventsDatabase.EventRsvpListItem item ? item.EventId : 0;
        }

		private void ButtonHelp_Click(object sender, EventArgs e)
		{
            PrineZo.HelpForms.FormGeneralHelp.Show(this, "Event RSVPs",
                "Event RSVPs shows how many households have responded to an upcoming church event, and who they are." + Environment.NewLine + Environment.NewLine
                + "Choose an event. Save visibility chooses whether the whole church or one group can see that event." + Environment.NewLine + Environment.NewLine
                + "Close returns to the calendar.",
				"Monthly calendar", null, null);
		}

	}
}
