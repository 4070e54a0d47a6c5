/*
 * Maintains teacher records: PrineZoDatabase fills ComboBoxTeachers, and the selected teacher is
 * loaded into the name, phone and email boxes, where it can be added, updated or deleted. A
 * people-lookup control watches the name boxes; picking a directory person copies that person's
 * details in and links the teacher to them. Two id fields carry the current record and linked
 * person between the combo, the match pick and the buttons, while a flag mutes the lookup whenever
 * code writes into the boxes. Each successful save, edit or delete reloads the list through
 * FillTeacherList, which reselects by id.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using PrineZo.UI;
using PrineZo.CustomControls;

namespace PrineZo
{
    public partial class FormTeacher : Form
    {
        /// <summary>
        /// True while code is writing into the combo or the text boxes; the lookup delegate returns
        /// an empty list while it is set, so filled-in text does not pop up people matches.
        /// </summary>
        bool _applyingTeacherName;
        /// <summary>
        /// Id of the teacher record shown in the boxes; 0 means the boxes hold a new teacher, so
        /// Save adds a record and Edit and Delete refuse to run.
        /// </summary>
        int _loadedTeacherId;
        /// <summary>
        /// Directory PersonId tied to the teacher, passed to AddTeacher and UpdateTeacher; 0 when
        /// no person is linked.
        /// </summary>
        int _linkedPersonId;

        public FormTeacher()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Must run BEFORE FillTeacherList, which populates ComboBoxTeachers.
            SetupTeacherNameMatches();
            // With selectId 0, the first teacher is selected if any exist, which fires
            // SelectedIndexChanged and loads that teacher into the boxes.
            FillTeacherList(0);
        }

        #region Gui Buttons

        /// <summary>
        /// Rebuilds the combo from the database and selects the teacher whose Id equals selectId.
        /// </summary>
        private void FillTeacherList(int selectId)
        {
            var teachers = PrineZoDatabase.Instance.ReturnAllTeachers();
            // First pass counts teachers per name key so the second pass knows which names occur
            // more than once.
            var nameCounts = new Dictionary<string, int>(StringComparer.Ordinal);
            foreach (var t in teachers)
            {
                // Example: two teachers both named with the same first and last name give that key
                // a count of 2, so each gets a tie-breaker; a name held by one teacher keeps a
                // count of 1.
                var key = PersonIdentity.NameKey(t.FirstName, t.LastName);
                nameCounts.TryGetValue(key, out var n);
                nameCounts[key] = n + 1;
            }

            // Clearing and refilling the items changes the selection, so the flag keeps those
            // changes from starting a people search.
            _applyingTeacherName = true;
            try
            {
                ComboBoxTeachers.Items.Clear();
                var selectIndex = -1;
                foreach (var teacher in teachers)
                {
                    var t = teacher;
                    // Only names shared by more than one teacher get a tie-breaker built from
                    // phone and email; every other teacher gets an empty string.
                    t.ListTieBreaker = nameCounts[PersonIdentity.NameKey(t.FirstName, t.LastName)] > 1
                        ? PersonIdentity.TieBreaker("", t.Phone, t.Email, "")
                        : "";
                    ComboBoxTeachers.Items.Add(t);
                    if (selectId > 0 && t.Id == selectId)
                        selectIndex = ComboBoxTeachers.Items.Count - 1;
                }

                // Example: selectId 7 found in row 3 selects row 3; selectId 0 selects row 0 when
                // the list is not empty; selectId 7 missing from the list leaves nothing selected,
                // and the boxes keep their text because the change handler returns early.
                if (selectIndex >= 0)
                    ComboBoxTeachers.SelectedIndex = selectIndex;
                else if (selectId <= 0 && ComboBoxTeachers.Items.Count > 0)
                    ComboBoxTeachers.SelectedIndex = 0;
                else
                    ComboBoxTeachers.SelectedIndex = -1;
            }
            finally
            {
                _applyingTeacherName = false;
            }
        }

        /// <summary>
        /// Hook the inline People matches list under the staff name boxes so
        /// typing a known name pops the matching people and picking one pulls
        /// the name + contact info in.
        /// </summary>
        void SetupTeacherNameMatches()
        {
            // The third slot is passed null; the phone and email boxes are filled in when a match
            // is chosen.
            _contact.AttachTo(
                TextBoxTeacherFirstName,
                TextBoxTeacherLastName,
                null,
                TextBoxTeacherPhone,
                TextBoxTeacherEmail);

            // The match list height comes from the space between the name card and the top of the
            // contact card, so the list fits under the name boxes.
            _contact.DockMatchesUnder(
                GroupBoxTeacherName,
                caption: "Matches",
                height: PersonEntryChrome.MatchListHeightAbove(GroupBoxTeacherName, GroupBoxTeacherContact.Top));
            _contact.MatchSelected += TeacherMatchSelected;

            // _applyingTeacherName blocks matching while we reload from
            // the combo.
            _contact.StartPeopleLookup(
                (first, last) => _applyingTeacherName
                    ? new List<PeopleDatabase.Person>()
                    : PeopleDatabase.Instance.SearchPeopleByNamePrefix(first, last, ""));
        }

        /// <summary>
        /// Handles a pick from the match list: it copies the person's stored details into the boxes
        /// and ties the form to that person.
        /// </summary>
        void TeacherMatchSelected(object sender, EventArgs e)
        {
            // Only a Person match with a positive id is acted on; anything else leaves the boxes
            // untouched.
            if (!(_contact.SelectedMatch is PeopleDatabase.Person p) || p.PersonId <= 0)
                return;

            // The full record is fetched again by id, and a result with a non-positive id ends the
            // handler before any box changes.
            var full = PeopleDatabase.Instance.GetPersonById(p.PersonId, true);
            if (full.PersonId <= 0)
                return;

            // Writing the names would otherwise start another search and reopen the match list.
            _applyingTeacherName = true;
            try
            {
                TextBoxTeacherFirstName.Text = full.FirstName ?? "";
                TextBoxTeacherLastName.Text = full.LastName ?? "";
                EntryCapitalization.RememberCurrentText(TextBoxTeacherFirstName, TextBoxTeacherLastName);
                TextBoxTeacherPhone.Text = full.CellPhone ?? "";
                TextBoxTeacherEmail.Text = full.Email ?? "";
                _linkedPersonId = full.PersonId;
                // A directory pick starts a new teacher: the loaded id is cleared, so Save adds a
                // record linked to this person. The loop below sets the id back if a listed
                // teacher already carries this PersonId, and selects that row.
                _loadedTeacherId = 0;
                for (var i = 0; i < ComboBoxTeachers.Items.Count; i++)
                {
                    if (ComboBoxTeachers.Items[i] is FormChildCheckIn.Teacher t &&
                        t.PersonId == full.PersonId)
                    {
                        _loadedTeacherId = t.Id;
                        // Selecting the row fires SelectedIndexChanged, which replaces the
                        // directory phone and email just copied in with the values stored on that
                        // teacher.
                        ComboBoxTeachers.SelectedIndex = i;
                        break;
                    }
                }
            }
            finally
            {
                _applyingTeacherName = false;
            }

            _contact.HideMatches();
        }

        /// <summary>
        /// Resets the form to new-teacher mode; with the selection at -1 the change handler loads
        /// nothing, so the cleared boxes stay empty.
        /// </summary>
        private void ButtonTeacherAdd_Click(object sender, EventArgs e)
        {
            _loadedTeacherId = 0;
            _linkedPersonId = 0;
            ComboBoxTeachers.SelectedIndex = -1;
            ComboBoxTeachers.Text = "";
            TextBoxTeacherFirstName.Text = "";
            TextBoxTeacherLastName.Text = "";
            TextBoxTeacherPhone.Text = "";
            TextBoxTeacherEmail.Text = "";
            TextBoxTeacherFirstName.Focus();
        }

        /// <summary>
        /// Updates only a teacher already loaded, never adds one; all four boxes must be non-empty.
        /// </summary>
        private void ButtonTeacherEdit_Click(object sender, EventArgs e)
        {
            //error check the required parameters were filled in

            if (string.IsNullOrEmpty(TextBoxTeacherFirstName.Text))
            {
                PrineZoMain.Instance.PromptForResponse("Missing First Name", "Please enter a first name.", "Continue");
                TextBoxTeacherFirstName.Focus();
                return;
            }
            if (string.IsNullOrEmpty(TextBoxTeacherLastName.Text))
            {
                PrineZoMain.Instance.PromptForResponse("Missing Last Name", "Please enter a last name.", "Continue");
                TextBoxTeacherLastName.Focus();
                return;
            }
            if (string.IsNullOrEmpty(TextBoxTeacherPhone.Text))
            {
                PrineZoMain.Instance.PromptForResponse("Missing Phone Number", "Please enter a phone number.", "Continue");
                TextBoxTeacherPhone.Focus();
                return;
            }
            if (string.IsNullOrEmpty(TextBoxTeacherEmail.Text))
            {
                PrineZoMain.Instance.PromptForResponse("Missing Email", "Please enter an email address.", "Continue");
                TextBoxTeacherEmail.Focus();
                return;
            }

            if (_loadedTeacherId <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("Teacher", Strings.Get("Teacher_NeedLoaded"), "Continue");
                return;
            }

            PrineZoDatabase.Instance.UpdateTeacher(_loadedTeacherId,
                TextBoxTeacherFirstName.Text,
                TextBoxTeacherLastName.Text,
                TextBoxTeacherPhone.Text,
                TextBoxTeacherEmail.Text,
                _linkedPersonId);
            // Reloads the list and reselects the edited teacher so its row text matches the saved
            // values.
            FillTeacherList(_loadedTeacherId);
        }

        /// <summary>
        /// Unlike Save and Edit, only the two name boxes are required here.
        /// </summary>
        private void ButtonTeacherDelete_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(TextBoxTeacherFirstName.Text))
            {
                PrineZoMain.Instance.PromptForResponse("Missing First Name", "Please enter a first name.", "Continue");
                TextBoxTeacherFirstName.Focus();
                return;
            }
            if (string.IsNullOrEmpty(TextBoxTeacherLastName.Text))
            {
                PrineZoMain.Instance.PromptForResponse("Missing Last Name", "Please enter a last name.", "Continue");
                TextBoxTeacherLastName.Focus();
                return;
            }

            if (_loadedTeacherId <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("Teacher", Strings.Get("Teacher_NeedLoaded"), "Continue");
                return;
            }

            var name = TextBoxTeacherFirstName.Text + " " + TextBoxTeacherLastName.Text;
            var response = PrineZoMain.Instance.PromptForResponse(
                "Remove Teacher",
                DeleteConfirmText.Ask(name),
                "Yes",
                button2Text: "No");

            // Only the exact "Yes" answer deletes; "No" or any other response leaves the record.
            if (response != "Yes")
                return;

            PrineZoDatabase.Instance.DeleteTeacher(_loadedTeacherId);
            // Both ids are reset before the reload, which selects the first remaining teacher and
            // loads it.
            _loadedTeacherId = 0;
            _linkedPersonId = 0;
            FillTeacherList(0);
        }

        private void ButtonTeacherSave_Click(object sender, EventArgs e)
        {
            //error check the required parameters were filled in

            if (string.IsNullOrEmpty(TextBoxTeacherFirstName.Text))
            {
                PrineZoMain.Instance.PromptForResponse("Missing First Name", "Please enter a first name.", "Continue");
                TextBoxTeacherFirstName.Focus();
                return;
            }
            if (string.IsNullOrEmpty(TextBoxTeacherLastName.Text))
            {
                PrineZoMain.Instance.PromptForResponse("Missing Last Name", "Please enter a last name.", "Continue");
                TextBoxTeacherLastName.Focus();
                return;
            }
            if (string.IsNullOrEmpty(TextBoxTeacherPhone.Text))
            {
                PrineZoMain.Instance.PromptForResponse("Missing Phone Number", "Please enter a phone number.", "Continue");
                TextBoxTeacherPhone.Focus();
                return;
            }
            if (string.IsNullOrEmpty(TextBoxTeacherEmail.Text))
            {
                PrineZoMain.Instance.PromptForResponse("Missing Email", "Please enter an email address.", "Continue");
                TextBoxTeacherEmail.Focus();
                return;
            }

            // A loaded id updates that record; otherwise AddTeacher inserts one and its returned
            // id is used to reselect the new row.
            var id = _loadedTeacherId;
            if (id > 0)
            {
                PrineZoDatabase.Instance.UpdateTeacher(id,
                    TextBoxTeacherFirstName.Text,
                    TextBoxTeacherLastName.Text,
                    TextBoxTeacherPhone.Text,
                    TextBoxTeacherEmail.Text,
                    _linkedPersonId);
            }
            else
            {
                id = PrineZoDatabase.Instance.AddTeacher(TextBoxTeacherFirstName.Text,
                    TextBoxTeacherLastName.Text,
                    TextBoxTeacherPhone.Text,
                    TextBoxTeacherEmail.Text,
                    _linkedPersonId);
            }

            FillTeacherList(id);
        }

        private void ButtonTeacherClose_Click(object sender, EventArgs e)
        {
            // The form is hidden rather than closed, so the instance and its field values remain
            // for the next time it is shown.
            Hide();
        }

        private void ButtonShowVirtualKeyboard_Click(object sender, EventArgs e)
        {
            KioskOnScreenKeyboard.ShowAppKeyboard(this);
        }

        private void ComboBoxTeachers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A cleared selection, or an item that is not a Teacher with a positive id, leaves the
            // fields and boxes as they are.
            if (!(ComboBoxTeachers.SelectedItem is FormChildCheckIn.Teacher t) || t.Id <= 0)
                return;

            // Both ids are taken from the list entry so a later Edit or Save writes to this record
            // with its existing person link.
            _loadedTeacherId = t.Id;
            _linkedPersonId = t.PersonId;
            _applyingTeacherName = true;
            try
            {
                TextBoxTeacherFirstName.Text = t.FirstName;
                TextBoxTeacherLastName.Text = t.LastName;
                EntryCapitalization.RememberCurrentText(TextBoxTeacherFirstName, TextBoxTeacherLastName);
                TextBoxTeacherPhone.Text = t.Phone;
                TextBoxTeacherEmail.Text = t.Email;
            }
            finally
            {
                _applyingTeacherName = false;
            }

            // Any match list left open from typing is closed once a stored teacher is shown.
            _contact.HideMatches();
        }

        #endregion
    }
}
