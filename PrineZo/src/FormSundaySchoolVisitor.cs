/*
 * Builds a fixed-layout form in code with two ways to put someone on the roll. One is a directory
 * search whose results fill a list; the other is a first name, last name and phone entry that
 * creates a guest. Both paths end in Record. Record writes one visitor row for the class id and
 * date fixed at construction, then shows the name or a not-saved message in the status label.
 * Typing in the search or name boxes reruns Search, so the list also offers existing people while
 * a new visitor's name is being typed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Marks a visitor present on one class's roll for one Sunday: search the directory and add the
    /// person found, or type a new visitor's name and phone to create them in the Guests family.
    /// Each add writes one visitor row on that Sunday's roll; it does not enroll anyone.
    /// </summary>
    public sealed class FormSundaySchoolVisitor : Form
    {
        private readonly TextBox TextBoxSearch = new TextBox();
        private readonly Button ButtonSearch = new Button();
        private readonly ListBox ListBoxPeople = new ListBox();
        private readonly Button ButtonAddSelected = new Button();
        private readonly TextBox TextBoxFirstName = new TextBox();
        private readonly TextBox TextBoxLastName = new TextBox();
        private readonly TextBox TextBoxPhone = new TextBox();
        private readonly Button ButtonCreateVisitor = new Button();
        private readonly Button ButtonVisitorHelp = new Button();
        private readonly Button ButtonVisitorClose = new Button();
        private readonly Label LabelStatus = new Label();
        /// <summary>
        /// Holds the search results in the same order as the ListBoxPeople items, so list index i
        /// is _found[i]. Search clears and refills both together to keep that pairing.
        /// </summary>
        private readonly List<PeopleDatabase.Person> _found = new List<PeopleDatabase.Person>();
        private readonly int _classId;
        private readonly DateTime _sessionDate;

        /// <summary>
        /// Passes class id 0 and today's date, so any visitor added through this constructor is
        /// written against class 0.
        /// </summary>
        public FormSundaySchoolVisitor()
            : this(0, DateTime.Today)
        {
        }

        public FormSundaySchoolVisitor(int classId, DateTime sessionDate)
        {
            _classId = classId;
            // Dropping the time of day means every row from this form carries one date: a 9:30
            // value on a Sunday is stored as midnight of that Sunday.
            _sessionDate = sessionDate.Date;
            Name = "FormSundaySchoolVisitor";
            Text = Strings.Get("SundaySchoolVisitor_Form_Text");
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(900, 600);
            Font = new Font("Segoe UI", 12F);

            AddLabel("LabelPageTitle", "SundaySchoolVisitor_LabelPageTitle_Text", 20, 12, 860);
            AddLabel("LabelSearch", "SundaySchoolVisitor_LabelSearch_Text", 20, 56, 420);
            Place(TextBoxSearch, "TextBoxSearch", 20, 88, 300);
            PlaceButton(ButtonSearch, "ButtonSearch", "SundaySchoolVisitor_ButtonSearch_Text", 330, 84, 130, (_, _) => Search(TextBoxSearch.Text));
            ListBoxPeople.Name = "ListBoxPeople";
            ListBoxPeople.SetBounds(20, 130, 440, 330);
            Controls.Add(ListBoxPeople);
            PlaceButton(ButtonAddSelected, "ButtonAddSelected", "SundaySchoolVisitor_ButtonAddSelected_Text", 20, 470, 220, (_, _) => AddSelected());

            AddLabel("LabelNewVisitor", "SundaySchoolVisitor_LabelNewVisitor_Text", 490, 56, 390);
            AddLabel("LabelFirstName", "SundaySchoolVisitor_LabelFirstName_Text", 490, 92, 130);
            Place(TextBoxFirstName, "TextBoxFirstName", 630, 88, 250);
            AddLabel("LabelLastName", "SundaySchoolVisitor_LabelLastName_Text", 490, 132, 130);
            Place(TextBoxLastName, "TextBoxLastName", 630, 128, 250);
            AddLabel("LabelPhone", "SundaySchoolVisitor_LabelPhone_Text", 490, 172, 130);
            Place(TextBoxPhone, "TextBoxPhone", 630, 168, 250);
            PlaceButton(ButtonCreateVisitor, "ButtonCreateVisitor", "SundaySchoolVisitor_ButtonCreateVisitor_Text", 630, 214, 250, (_, _) => CreateVisitor());

            LabelStatus.Name = "LabelStatus";
            LabelStatus.SetBounds(20, 520, 600, 60);
            Controls.Add(LabelStatus);
            PlaceButton(ButtonVisitorHelp, "ButtonVisitorHelp", "SundaySchoolVisitor_ButtonVisitorHelp_Text", 630, 530, 120, (_, _) =>
            {
                using var help = new PrineZo.HelpForms.FormSundaySchoolHelp(PrineZo.HelpForms.FormSundaySchoolHelp.VisitorHelpText);
                OwnedDialog.Show(this, help);
            });
            ButtonVisitorHelp.AccessibleName = Strings.Get("SundaySchoolVisitor_ButtonVisitorHelp_AccessibleName");
            PlaceButton(ButtonVisitorClose, "ButtonVisitorClose", "SundaySchoolVisitor_ButtonVisitorClose_Text", 760, 530, 120, (_, _) => Close());
            // Enter runs a search on the Search box text even while the focus is in a name or
            // phone box.
            AcceptButton = ButtonSearch;
            // Two letters in Search, or in the first or last name box, fill the result list.
            foreach (TextBox box in new[] { TextBoxSearch, TextBoxFirstName, TextBoxLastName })
            {
                box.TextChanged += (_, _) =>
                {
                    // Below two trimmed characters nothing runs and the previous results stay
                    // listed: deleting "Jo" back to "J" keeps the "Jo" matches.
                    if (box.Text.Trim().Length >= 2) Search(box.Text);
                };
            }
        }

        private void AddLabel(string name, string key, int x, int y, int width)
        {
            Controls.Add(new Label { Name = name, Text = Strings.Get(key), Location = new Point(x, y), Size = new Size(width, 28) });
        }

        private void Place(TextBox box, string name, int x, int y, int width)
        {
            box.Name = name;
            box.SetBounds(x, y, width, 32);
            Controls.Add(box);
        }

        private void PlaceButton(Button button, string name, string key, int x, int y, int width, EventHandler click)
        {
            button.Name = name;
            button.Text = Strings.Get(key);
            button.SetBounds(x, y, width, 44);
            button.Click += click;
            Controls.Add(button);
        }

        /// <summary>
        /// Clears both the results and the list before the empty check, so a blank term leaves an
        /// empty list. Null name parts count as empty and the joined name is trimmed, so a person
        /// with no last name shows as "Ann", not "Ann ".
        /// </summary>
        private void Search(string text)
        {
            _found.Clear();
            ListBoxPeople.Items.Clear();
            string term = text.Trim();
            if (term.Length == 0)
            {
                return;
            }
            foreach (PeopleDatabase.Person person in PeopleDatabase.Instance.SearchPeople(term))
            {
                _found.Add(person);
                ListBoxPeople.Items.Add(((person.FirstName ?? string.Empty) + " " + (person.LastName ?? string.Empty)).Trim());
            }
        }

        private void AddSelected()
        {
            int index = ListBoxPeople.SelectedIndex;
            // SelectedIndex is -1 with nothing selected; the check against _found also guards a
            // list out of step with the results.
            if (index < 0 || index >= _found.Count)
            {
                return;
            }
            PeopleDatabase.Person person = _found[index];
            // Uses the same name format as the list entry, so the status label matches what was
            // selected.
            Record(person.PersonId, ((person.FirstName ?? string.Empty) + " " + (person.LastName ?? string.Empty)).Trim());
        }

        private void CreateVisitor()
        {
            string first = TextBoxFirstName.Text.Trim();
            string last = TextBoxLastName.Text.Trim();
            // Only the first name is required; last name and phone may be blank.
            if (first.Length == 0)
            {
                TextBoxFirstName.Focus();
                return;
            }
            // The new person is stored in the Guests family.
            int personId = PrineZoDatabase.Instance.CreateSundaySchoolGuest(first, last, TextBoxPhone.Text.Trim());
            // An id of zero or less is treated as a failed save, and the boxes keep their text so
            // the entry can be retried.
            if (personId <= 0)
            {
                LabelStatus.Text = Strings.Get("Visitor_NotSaved");
                return;
            }
            // Clearing raises TextChanged, but empty text is under the two-character threshold, so
            // no search runs and the current results stay.
            TextBoxFirstName.Clear();
            TextBoxLastName.Clear();
            TextBoxPhone.Clear();
            Record(personId, (first + " " + last).Trim());
        }

        private void Record(int personId, string name)
        {
            // Guards callers that pass an id which failed to save, so no roll row is written for
            // it.
            if (personId <= 0)
            {
                return;
            }
            bool saved = PrineZoDatabase.Instance.AddSundaySchoolVisitor(_classId, _sessionDate, personId);
            // On success the status label shows the visitor's name as confirmation; otherwise it
            // shows the localized not-saved text.
            LabelStatus.Text = saved ? name : Strings.Get("Visitor_NotSaved");
        }
    }
}
