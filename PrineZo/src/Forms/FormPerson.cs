/*
 * Fills fixed fields from one person record, checks names and contact details on Save, then hands
 * the person and a household to HouseholdPersonSave. When that save reports a duplicate name, the
 * person chooses to reuse the first match, add a new person anyway, or go back to editing. Only a
 * successful save or a reused match closes the dialog with OK; every warning leaves it open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrineZo.Forms
{
    /// <summary>
    /// Adds a person to People, or edits one, from another screen (check-in, pickups, unmatched
    /// children); <c>isAdultRecord</c> is false for a child's record. The person is saved with their household in one step; a new person with no
    /// household gets a household of their last name. After OK, <see cref="PersonId"/> and
    /// <see cref="_person"/> hold what was saved.
    /// </summary>
    public partial class FormPerson : Form
    {
        /// <summary>
        /// Public so callers can read the result after OK. It is replaced by the re-read in the
        /// constructor, by a chosen duplicate, or by the saved values.
        /// </summary>
        public PeopleDatabase.Person _person;
        /// <summary>
        /// Decides the default family role on save and whether Blockout dates can be shown.
        /// </summary>
        private readonly bool _isAdultRecord;

        public int PersonId => _person.PersonId;

        public FormPerson(PeopleDatabase.Person person, bool isAdultRecord)
        {
            InitializeComponent();
            _person = person;
            _isAdultRecord = isAdultRecord;
            // An existing person is read again so the fields show what is on file.
            if (person.PersonId > 0)
            {
                PeopleDatabase.Person stored = PeopleDatabase.Instance.GetPersonById(person.PersonId, false);
                // A lookup that finds nobody (id not above zero) leaves the passed-in values in
                // place.
                if (stored.PersonId > 0) _person = stored;
            }
            ShowPerson();
        }

        private void ShowPerson()
        {
            LabelHeading.Text = _person.PersonId > 0 ? "Edit person" : "Add a person";
            Text = LabelHeading.Text;
            TextBoxFirstName.Text = _person.FirstName ?? string.Empty;
            TextBoxMiddleName.Text = _person.MiddleName ?? string.Empty;
            TextBoxLastName.Text = _person.LastName ?? string.Empty;
            TextBoxPreferredName.Text = _person.PreferredName ?? string.Empty;
            TextBoxEmail.Text = _person.Email ?? string.Empty;
            TextBoxCellPhone.Text = _person.CellPhone ?? string.Empty;
            // A blank gender selects the empty first item of the list.
            ComboBoxGender.SelectedItem = string.IsNullOrWhiteSpace(_person.Gender) ? string.Empty : _person.Gender;
            DateTimePickerBirthDate.Checked = _person.BirthDate.HasValue;
            // The value is set only when it is not below MinDate, because the picker throws for
            // earlier dates. An older date still shows as checked, but with the picker's own
            // value.
            if (_person.BirthDate.HasValue && _person.BirthDate.Value >= DateTimePickerBirthDate.MinDate)
                DateTimePickerBirthDate.Value = _person.BirthDate.Value;

            string household = string.Empty;
            // Only a stored household id is looked up; a family name that comes back null counts
            // as no household.
            if (_person.FamilyId > 0)
                household = FamilyDatabase.Instance.GetFamilyById(_person.FamilyId).FamilyName ?? string.Empty;
            LabelHousehold.Text = household.Length > 0
                ? "Household: " + household
                : "A new household is made with this last name.";
            // Blockout dates (when someone cannot serve) belong to a saved adult.
            ButtonBlockouts.Visible = _isAdultRecord && _person.PersonId > 0;
        }

        private void ButtonBlockouts_Click(object sender, EventArgs e)
        {
            if (_person.PersonId > 0) FormPersonBlockouts.Open(this, _person.PersonId);
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            string first = TextBoxFirstName.Text.Trim();
            string last = TextBoxLastName.Text.Trim();
            if (!PersonNameRules.IsComplete(first, last))
            {
                OwnedDialog.ShowMessage(this, PersonNameRules.Message(first, last), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            string email = TextBoxEmail.Text.Trim();
            string phone = TextBoxCellPhone.Text.Trim();
            if (!PersonValidator.TryValidateContact(phone, email, out string contactProblem))
            {
                OwnedDialog.ShowMessage(this, contactProblem, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // A phone that cannot be formatted is kept as typed, since validation above has
            // already accepted it.
            if (phone.Length > 0 && PersonValidator.TryFormatPhone(phone, out string formatted, out _)) phone = formatted;

            PeopleDatabase.Person person = _person;
            person.FirstName = first;
            person.MiddleName = TextBoxMiddleName.Text.Trim();
            person.LastName = last;
            // An empty preferred name defaults to the first name.
            person.PreferredName = TextBoxPreferredName.Text.Trim().Length > 0 ? TextBoxPreferredName.Text.Trim() : first;
            person.Email = email;
            person.CellPhone = phone;
            person.Gender = Convert.ToString(ComboBoxGender.SelectedItem) ?? string.Empty;
            // An unchecked picker stores no birth date; a checked one keeps only the date part.
            person.BirthDate = DateTimePickerBirthDate.Checked ? DateTimePickerBirthDate.Value.Date : (DateTime?)null;
            // A new adult heads a new household; a child record is filed as a child.
            if (string.IsNullOrWhiteSpace(person.FamilyRole))
                person.FamilyRole = !_isAdultRecord ? "Child" : person.FamilyId <= 0 ? "Head" : "Other";

            // A stored family id that finds no family is treated as no family. For example, id 12
            // returns a family with FamilyId 0, so createHousehold becomes true and a household
            // named after the last name is made.
            bool createHousehold = person.FamilyId <= 0;
            FamilyDatabase.Family household = createHousehold
                ? new FamilyDatabase.Family { FamilyName = last }
                : FamilyDatabase.Instance.GetFamilyById(person.FamilyId);
            if (!createHousehold && household.FamilyId <= 0)
            {
                createHousehold = true;
                household = new FamilyDatabase.Family { FamilyName = last };
            }

            HouseholdPersonSaveResult result = HouseholdPersonSave.TrySave(person, household, createHousehold);
            if (result.Duplicate)
            {
                // Someone of this name is on file already: that person can be used, or a new
                // person added beside them.
                List<PeopleDatabase.Person> matches = PeopleDatabase.Instance.GetPeopleByName(first, last, "");
                DialogResult answer = OwnedDialog.ShowMessage(this,
                    first + " " + last + " is already in People. Use the person already on file?\r\n\r\n" +
                    "Yes uses that person. No adds a new person with the same name.",
                    Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                // Cancel leaves the dialog open for more edits.
                if (answer == DialogResult.Cancel) return;
                // Yes with no matches found falls through and adds a new person, just like No.
                if (answer == DialogResult.Yes && matches.Count > 0)
                {
                    _person = PeopleDatabase.Instance.GetPersonById(matches[0].PersonId, false);
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }
                // forceNew asks the save to add the person despite the name match; its result goes
                // through the same checks below.
                result = HouseholdPersonSave.TrySave(person, household, createHousehold, forceNew: true);
            }

            if (!result.Saved)
            {
                // A blank problem text falls back to a general message, and the dialog stays open.
                OwnedDialog.ShowMessage(this, string.IsNullOrWhiteSpace(result.Problem) ? "The person could not be saved." : result.Problem,
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Copying the returned ids back tells the caller which person was saved and which
            // household holds them, including one made here.
            person.PersonId = result.PersonId;
            person.FamilyId = result.FamilyId;
            _person = person;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
