/*
 * Lets staff pick a household from a searchable list or type a new one, then saves it and closes
 * with OK. The constructor loads every household and its member count into _families and _counts.
 * FillList filters them by the search box into ListBoxHouseholds, and picking an entry calls
 * ShowHousehold, which copies it into the boxes and records its id in _loadedFamilyId.
 * SaveHousehold reads that id to choose between updating and adding, and Finish hands the saved id
 * and the start-a-person choice back to the caller. Merge, remove and delete-empty change the
 * store, then reload the list and reset the shown household.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PrineZo.HelpForms;

namespace PrineZo.Forms
{
    /// <summary>
    /// Choose a household: find one on file or type a new one, and save it. After OK,
    /// <see cref="_selectedFamilyId"/> is the household that was saved, and
    /// <see cref="StartPersonEntry"/> says People should start a new person in it.
    /// </summary>
    public partial class FormFamily : Form
    {
        /// <summary>
        /// Id of the household that was updated or added; only a successful SaveHousehold sets it,
        /// so the caller should read it after the dialog returns OK.
        /// </summary>
        public int _selectedFamilyId;
        /// <summary>
        /// Id of the household on screen; 0 or less means the boxes hold a new household, which
        /// SaveHousehold adds rather than updates.
        /// </summary>
        private int _loadedFamilyId;
        /// <summary>
        /// Person id given to SetPendingPerson, kept alongside the label that names that person.
        /// </summary>
        private int _pendingPersonId;
        /// <summary>
        /// All households sorted by name; FillList and the merge box draw from it, and
        /// SelectHousehold looks ids up in it.
        /// </summary>
        private List<FamilyDatabase.Family> _families = new List<FamilyDatabase.Family>();
        /// <summary>
        /// True while FillList rebuilds the list, so the selection events raised by clearing and
        /// adding items do not replace the household on screen.
        /// </summary>
        private bool _filling;
        /// <summary>
        /// Member count per household id; a household missing from it is shown with 0 people.
        /// </summary>
        private Dictionary<int, int> _counts = new Dictionary<int, int>();
        private readonly CountryStateSelector _countryState = new CountryStateSelector();

        /// <summary>True when the staff asked to add a new person to the chosen household.</summary>
        public bool StartPersonEntry { get; private set; }

        public FormFamily()
        {
            InitializeComponent();
            // Order matters: the country and state boxes are set up before ShowHousehold selects a
            // region in them, and households are loaded before ShowHousehold builds the merge box
            // from _families. The form then opens on a blank new household.
            _countryState.Initialize(ComboBoxCountry, ComboBoxState);
            ReloadHouseholds();
            ShowHousehold(new FamilyDatabase.Family());
        }

        /// <summary>Reads the households and how many people each holds, then lists them.</summary>
        private void ReloadHouseholds()
        {
            // When reading fails, the error is logged and _families keeps what it held before (the
            // empty list on first load), so the form still opens.
            try
            {
                // Sorted by name ignoring case in the current culture; a null name sorts as an
                // empty one, ahead of the rest.
                _families = FamilyDatabase.Instance.GetAllFamilies()
                    .OrderBy(family => family.FamilyName ?? string.Empty, StringComparer.CurrentCultureIgnoreCase)
                    .ToList();
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Households could not be listed", exception);
            }
            _counts = FamilyDatabase.Instance.GetMemberCounts(_families.Select(family => family.FamilyId));
            FillList();
        }

        /// <summary>Loads a household on file; false when no household has that id.</summary>
        public bool SelectHousehold(int familyId)
        {
            // Looked up first, so an unknown id leaves the search text and the shown household
            // untouched.
            int index = _families.FindIndex(family => family.FamilyId == familyId);
            if (index < 0) return false;
            // Clearing the search makes FillList list every household in _families order, so the
            // list index equals the household's index in _families.
            TextBoxSearch.Text = string.Empty;
            FillList();
            // Set after FillList has reset _filling, so ListBoxHouseholds_SelectedIndexChanged
            // runs for this selection.
            ListBoxHouseholds.SelectedIndex = _families.FindIndex(family => family.FamilyId == familyId);
            ShowHousehold(_families[index]);
            return true;
        }

        /// <summary>Puts a name in the household name box when it is still empty.</summary>
        public void FillEmptyFamilyName(string familyName)
        {
            // Only a blank box is filled, so a name already typed or loaded is kept; a null name
            // leaves the box empty.
            if (TextBoxFamilyName.Text.Trim().Length == 0) TextBoxFamilyName.Text = (familyName ?? string.Empty).Trim();
        }

        /// <summary>Names the person the household is being chosen for.</summary>
        public void SetPendingPerson(int personId, string name)
        {
            _pendingPersonId = personId;
            LabelPending.Text = string.IsNullOrWhiteSpace(name) ? string.Empty : "Household for " + name.Trim();
        }

        private void FillList()
        {
            // Matches any part of the name, ignoring case. For example, "son" lists both "Jackson"
            // and "Sonnet". An empty search lists every household.
            string search = TextBoxSearch.Text.Trim();
            _filling = true;
            // BeginUpdate and EndUpdate hold off repainting until every item is added.
            ListBoxHouseholds.BeginUpdate();
            ListBoxHouseholds.Items.Clear();
            foreach (FamilyDatabase.Family family in _families)
            {
                if (search.Length > 0 && (family.FamilyName ?? string.Empty).IndexOf(search, StringComparison.CurrentCultureIgnoreCase) < 0)
                    continue;
                ListBoxHouseholds.Items.Add(new HouseholdItem(family, _counts.TryGetValue(family.FamilyId, out int members) ? members : 0));
            }
            ListBoxHouseholds.EndUpdate();
            _filling = false;
        }

        private void ShowHousehold(FamilyDatabase.Family family)
        {
            // Every box is overwritten, so anything typed and not saved is lost when another
            // household is shown.
            _loadedFamilyId = family.FamilyId;
            TextBoxFamilyName.Text = family.FamilyName ?? string.Empty;
            TextBoxAddress.Text = family.Address ?? string.Empty;
            TextBoxApartment.Text = family.ApartmentNumber ?? string.Empty;
            TextBoxCity.Text = family.City ?? string.Empty;
            _countryState.SelectHouseholdRegion(family.Country, family.State);
            TextBoxZip.Text = family.Zip ?? string.Empty;
            TextBoxHomePhone.Text = family.HomePhone ?? string.Empty;
            ListBoxPeople.Items.Clear();
            // Only a stored household (id above 0) is read for people; a new one shows "Members:
            // 0".
            if (family.FamilyId > 0)
            {
                foreach (PeopleDatabase.Person person in PeopleDatabase.Instance.GetPeopleByFamilyId(family.FamilyId))
                    ListBoxPeople.Items.Add((person.FirstName + " " + person.LastName).Trim());
            }
            // Couples and Merge need a stored household. Remove also needs it to have no people,
            // the same test ButtonFamilyRemove_Click repeats.
            ButtonCouples.Enabled = family.FamilyId > 0;
            LabelPeople.Text = "Members: " + ListBoxPeople.Items.Count;
            ComboBoxMergeTarget.Items.Clear();
            // Merge targets are the households HouseholdAdmin.CanMerge accepts for this one, the
            // same test ButtonMerge_Click repeats before merging.
            foreach (FamilyDatabase.Family other in _families.Where(other => HouseholdAdmin.CanMerge(family.FamilyId, other.FamilyId)))
                ComboBoxMergeTarget.Items.Add(new HouseholdItem(other, _counts.TryGetValue(other.FamilyId, out int members) ? members : 0));
            ButtonMerge.Enabled = family.FamilyId > 0;
            ButtonFamilyRemove.Enabled = family.FamilyId > 0 && ListBoxPeople.Items.Count == 0;
        }

        private void TextBoxSearch_TextChanged(object sender, EventArgs e)
        {
            FillList();
        }

        private void ListBoxHouseholds_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores events raised during FillList and a cleared selection, where SelectedItem is
            // not a HouseholdItem.
            if (_filling || ListBoxHouseholds.SelectedItem is not HouseholdItem item) return;
            ShowHousehold(item.Family);
        }

        private void ButtonNewHousehold_Click(object sender, EventArgs e)
        {
            // ClearSelected raises the selection event with no item, which is ignored; the boxes
            // are then blanked for a new household.
            ListBoxHouseholds.ClearSelected();
            ShowHousehold(new FamilyDatabase.Family());
        }

        private void ButtonSaveHousehold_Click(object sender, EventArgs e)
        {
            // Closes only when the save worked; otherwise SaveHousehold has already shown the
            // reason and the form stays open.
            if (SaveHousehold()) Finish(startPerson: false);
        }

        private void ButtonAddPerson_Click(object sender, EventArgs e)
        {
            if (SaveHousehold()) Finish(startPerson: true);
        }

        private void Finish(bool startPerson)
        {
            // Set before closing so the caller can read it once the dialog returns OK.
            StartPersonEntry = startPerson;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Saves the household on screen: the loaded one is updated, otherwise a new one is added.
        /// </summary>
        private bool SaveHousehold()
        {
            // A name is required; every other box may be left blank.
            string name = TextBoxFamilyName.Text.Trim();
            if (name.Length == 0)
            {
                OwnedDialog.ShowMessage(this, "Type a household name.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            string phone = TextBoxHomePhone.Text.Trim();
            if (phone.Length > 0)
            {
                // A typed phone is replaced by the formatted version, and one the validator
                // rejects stops the save with its message. A blank phone is stored blank.
                if (!PersonValidator.TryFormatPhone(phone, out string formatted, out string problem))
                {
                    OwnedDialog.ShowMessage(this, problem, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                phone = formatted;
            }

            // A loaded household is read again from the store and the boxes are copied onto it, so
            // fields this form does not set keep the values read back.
            FamilyDatabase.Family family = _loadedFamilyId > 0
                ? FamilyDatabase.Instance.GetFamilyById(_loadedFamilyId)
                : new FamilyDatabase.Family();
            family.FamilyName = name;
            family.Address = TextBoxAddress.Text.Trim();
            family.ApartmentNumber = TextBoxApartment.Text.Trim();
            family.City = TextBoxCity.Text.Trim();
            family.Zip = TextBoxZip.Text.Trim();
            // State and country are stored as People stores them; with no country shown the household keeps its own.
            if (ComboBoxCountry.SelectedItem != null)
            {
                family.State = CountryStateSelector.NormalizeStoredRegion(ComboBoxState.SelectedItem?.ToString());
                family.Country = ComboBoxCountry.SelectedItem.ToString();
            }
            family.HomePhone = phone;

            // Updating needs both a loaded id and a record carrying an id above 0; otherwise the
            // household is added as a new one.
            if (_loadedFamilyId > 0 && family.FamilyId > 0)
            {
                if (!FamilyDatabase.Instance.UpdateFamily(family))
                {
                    OwnedDialog.ShowMessage(this, "The household could not be saved.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                _selectedFamilyId = family.FamilyId;
                return true;
            }

            // Two households may share a name; only picking one from the list updates it.
            int familyId = FamilyDatabase.Instance.AddFamily(family, out _, allowDuplicateName: true);
            // A result of 0 or less is a failure: the message shows and _selectedFamilyId is left
            // as it was.
            if (familyId <= 0)
            {
                OwnedDialog.ShowMessage(this, "The household could not be saved.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            _selectedFamilyId = familyId;
            return true;
        }

        /// <summary>Moves everyone into the household picked under Merge into, then deletes this one.</summary>
        private void ButtonMerge_Click(object sender, EventArgs e)
        {
            // Needs a target picked in the box that CanMerge accepts for the loaded household;
            // without one, staff are asked to pick one.
            if (ComboBoxMergeTarget.SelectedItem is not HouseholdItem target || !HouseholdAdmin.CanMerge(_loadedFamilyId, target.Family.FamilyId))
            {
                OwnedDialog.ShowMessage(this, "Pick the household to merge into.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            string name = TextBoxFamilyName.Text.Trim();
            // The question names both households; any answer but Yes cancels.
            if (OwnedDialog.ShowMessage(this, "Move everyone in " + name + " into " + target.Family.FamilyName + " and delete " + name + "?", Text,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            // On failure nothing is reloaded and this household stays on screen.
            if (!FamilyDatabase.Instance.MergeFamily(_loadedFamilyId, target.Family.FamilyId))
            {
                OwnedDialog.ShowMessage(this, "The households could not be merged. Nothing was changed.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The list and counts are reread, then the target is loaded so its combined members
            // show.
            ReloadHouseholds();
            SelectHousehold(target.Family.FamilyId);
        }

        /// <summary>Remove Entry: deletes this household once it has no people.</summary>
        private void ButtonFamilyRemove_Click(object sender, EventArgs e)
        {
            // Repeats the button's rule: only a stored household with an empty member list is
            // removed.
            if (_loadedFamilyId <= 0 || ListBoxPeople.Items.Count > 0) return;
            if (OwnedDialog.ShowMessage(this, "Delete the household " + TextBoxFamilyName.Text.Trim() + "? It has no people.", Text,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            // A failed delete returns without a message and leaves the household on screen.
            if (!FamilyDatabase.Instance.DeleteFamily(_loadedFamilyId)) return;
            ReloadHouseholds();
            ShowHousehold(new FamilyDatabase.Family());
        }

        private void ButtonDeleteEmpty_Click(object sender, EventArgs e)
        {
            // Ids the store reports as having no people; when there are none, staff see a message
            // and no question.
            List<int> empty = FamilyDatabase.Instance.ListEmptyFamilyIds();
            if (empty.Count == 0)
            {
                OwnedDialog.ShowMessage(this, "Every household has people in it; there is nothing to delete.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (OwnedDialog.ShowMessage(this, "Households with no people: " + empty.Count + ". Delete them all?", Text,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            // Counted again after the question, so a household that gained a person meanwhile stays.
            Dictionary<int, int> counts = FamilyDatabase.Instance.GetMemberCounts(empty);
            // The fresh counts go through HouseholdAdmin.EmptyFamilyIds, and an id missing from
            // them counts as 0 members. Count calls DeleteFamily on each id it yields and counts
            // only those that return true, so the figure shown is the number actually deleted.
            int deleted = HouseholdAdmin.EmptyFamilyIds(empty.Select(id => new HouseholdAdmin.Headcount { FamilyId = id, Members = counts.TryGetValue(id, out int members) ? members : 0 }))
                .Count(id => FamilyDatabase.Instance.DeleteFamily(id));
            // The list and a blank household are shown before the report, since the household on
            // screen may be among those deleted.
            ReloadHouseholds();
            ShowHousehold(new FamilyDatabase.Family());
            OwnedDialog.ShowMessage(this, "Empty households deleted: " + deleted + ".", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void ButtonCouples_Click(object sender, EventArgs e)
        {
            // Couples are read only for a stored household.
            if (_loadedFamilyId <= 0) return;
            using (FormHouseholdCouples form = new FormHouseholdCouples(_loadedFamilyId, TextBoxFamilyName.Text.Trim()))
                OwnedDialog.ShowDialogInFront(this, form);
        }

        private void ButtonLastNames_Click(object sender, EventArgs e)
        {
            using (FormHouseholdLastNameReport form = new FormHouseholdLastNameReport())
                OwnedDialog.ShowDialogInFront(this, form);
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            using (FormFamilyHelp form = new FormFamilyHelp())
                OwnedDialog.ShowDialogInFront(this, form);
        }

        private sealed class HouseholdItem
        {
            public HouseholdItem(FamilyDatabase.Family family, int members)
            {
                Family = family;
                Members = members;
            }

            public FamilyDatabase.Family Family { get; }
            public int Members { get; }

            /// <summary>
            /// The text used in both the list and the merge box: the name, then " — " with city and
            /// state when either is set, then the count. For example, name "Lee", city "Dayton",
            /// state "OH" and 1 member gives "Lee — Dayton, OH (1 person)". With no place and 3
            /// members it gives "Lee (3 people)".
            /// </summary>
            public override string ToString()
            {
                string place = string.Join(", ", new[] { Family.City, Family.State }.Where(part => !string.IsNullOrWhiteSpace(part)));
                string people = " (" + Members + (Members == 1 ? " person)" : " people)");
                return (place.Length == 0 ? Family.FamilyName ?? string.Empty : (Family.FamilyName ?? string.Empty) + " — " + place) + people;
            }
        }
    }
}
