/*
 * Keeps the church's list of People for Church Prayer Requests, stored through PrineZoDatabase
 * under the arguments "church" and 0, which Reload, AddChosen and RemoveChosen all pass. The
 * operator types a name, and Search looks it up in PeopleDatabase and fills the results combo box
 * with PrayerRequestsPerson entries. Add writes the chosen result to PrineZoDatabase, and Remove
 * deletes the entry selected in the list box. Each successful change calls Reload, so the list box
 * shows what the database now holds rather than a local edit.
 */
using PrineZo.UI;

namespace PrineZo;

/// <summary>Manages the People on file for Church Prayer Requests.</summary>
public sealed class FormChurchPrayerPeople : Form
{
	//This form is what an operator uses to add or remove the People on file for
	//Church Prayer Requests.
	private readonly TextBox _search;
	private readonly ComboBox _results;
	private readonly ListBox _people;

	public FormChurchPrayerPeople()
	{
		Text = Strings.Get("ChurchPrayerPeople_Form");
		Name = "FormChurchPrayerPeople";
		ClientSize = new System.Drawing.Size(640, 520);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		StartPosition = FormStartPosition.CenterParent;
		BackColor = RockTheme.Page;
		Font = new System.Drawing.Font("Segoe UI", 12f);

		Label help = new()
		{
			Name = "LabelChurchPrayerPeopleHelp",
			Text = Strings.Get("ChurchPrayerPeople_Help"),
			Location = new System.Drawing.Point(16, 12),
			Size = new System.Drawing.Size(608, 72)
		};

		_search = new TextBox
		{
			Name = "TextChurchPrayerPeopleSearch",
			Location = new System.Drawing.Point(16, 92),
			Size = new System.Drawing.Size(420, 30)
		};

		Button searchButton = new()
		{
			Name = "ButtonChurchPrayerPeopleSearch",
			Text = Strings.Get("ChurchPrayerPeople_Search"),
			Location = new System.Drawing.Point(448, 90),
			Size = new System.Drawing.Size(176, 36)
		};

		_results = new ComboBox
		{
			Name = "ComboChurchPrayerPeopleResults",
			DropDownStyle = ComboBoxStyle.DropDownList,
			Location = new System.Drawing.Point(16, 136),
			Size = new System.Drawing.Size(420, 30)
		};

		Button addButton = new()
		{
			Name = "ButtonChurchPrayerPeopleAdd",
			Text = Strings.Get("ChurchPrayerPeople_Add"),
			Location = new System.Drawing.Point(448, 134),
			Size = new System.Drawing.Size(176, 36)
		};

		_people = new ListBox
		{
			Name = "ListChurchPrayerPeople",
			Location = new System.Drawing.Point(16, 184),
			Size = new System.Drawing.Size(420, 280)
		};

		Button removeButton = new()
		{
			Name = "ButtonChurchPrayerPeopleRemove",
			Text = Strings.Get("ChurchPrayerPeople_Remove"),
			Location = new System.Drawing.Point(448, 184),
			Size = new System.Drawing.Size(176, 36)
		};

		Button closeButton = new()
		{
			Name = "ButtonChurchPrayerPeopleClose",
			Text = Strings.Get("ChurchPrayerPeople_Close"),
			Location = new System.Drawing.Point(448, 472),
			Size = new System.Drawing.Size(176, 36),
			DialogResult = DialogResult.OK
		};

		//Describe the labelless search box, results list, and both buttons.
		LorleVelToolTips.Set(_search, "ChurchPrayerPeople_Search_ToolTip", false);
		LorleVelToolTips.Set(searchButton, "ChurchPrayerPeople_SearchButton_ToolTip", false);
		LorleVelToolTips.Set(_results, "ChurchPrayerPeople_Results_ToolTip", false);
		LorleVelToolTips.Set(addButton, "ChurchPrayerPeople_Add_ToolTip", false);
		LorleVelToolTips.Set(_people, "ChurchPrayerPeople_List_ToolTip", false);
		LorleVelToolTips.Set(removeButton, "ChurchPrayerPeople_Remove_ToolTip", false);
		LorleVelToolTips.Set(closeButton, "ChurchPrayerPeople_Close_ToolTip", false);

		searchButton.Click += (_, _) => Search();
		// Enter in the search box runs a search, and SuppressKeyPress keeps the key press from
		// going on to the text box.
		_search.KeyDown += (_, e) =>
		{
			if (e.KeyCode != Keys.Enter)
				return;
			e.SuppressKeyPress = true;
			Search();
		};
		addButton.Click += (_, _) => AddChosen();
		removeButton.Click += (_, _) => RemoveChosen();
		// Enter on the form runs a search instead of closing it. Escape clicks closeButton, which
		// closes with DialogResult.OK just as a click does.
		AcceptButton = searchButton;
		CancelButton = closeButton;

		Controls.AddRange(new Control[] { help, _search, searchButton, _results, addButton, _people, removeButton, closeButton });
		// The list is first read when the form is shown, not while the constructor builds the
		// controls.
		Shown += (_, _) => Reload();
	}

	/// <summary>Loads the current People list from the database.</summary>
	private void Reload()
	{
		// Clearing first keeps the repeated calls made after each add or remove from stacking
		// duplicate entries.
		_people.Items.Clear();
		foreach (PrayerRequestsPerson person in PrineZoDatabase.Instance.ListPrayerRequestsPeople("church", 0))
			_people.Items.Add(person);
	}

	/// <summary>Searches People by name and fills the results combo box.</summary>
	private void Search()
	{
		string query = _search.Text.Trim();
		// A query that is too short stops here, before the clear below, so the previous results
		// stay in the combo box.
		if (!CustomControls.NameLookupRules.LongEnough(query))
		{
			OwnedDialog.ShowMessage(this, Strings.Get("PrayerRequests_PeopleSearchShort"), Text);
			return;
		}
		_results.Items.Clear();
		try
		{
			foreach (PeopleDatabase.Person found in PeopleDatabase.Instance.SearchPeople(query))
			{
				// A preferred name is used whenever it has any non-whitespace text. Otherwise the
				// first name is used, and null names or email become empty strings.
				string firstName = string.IsNullOrWhiteSpace(found.PreferredName)
					? found.FirstName : found.PreferredName;
				_results.Items.Add(new PrayerRequestsPerson
				{
					PersonId = found.PersonId,
					FirstName = firstName ?? string.Empty,
					LastName = found.LastName ?? string.Empty,
					Email = found.Email ?? string.Empty
				});
			}
		}
		catch (Exception exception)
		{
			// A failed search is only logged. Rows added before the failure stay, and if there are
			// none the no-match message below is shown.
			SimpleFileLogger.LogWarning("Church Prayer Requests could not search People.", exception);
		}
		if (_results.Items.Count > 0)
		{
			_results.SelectedIndex = 0;
			CustomControls.NameLookupRules.ShowAtLeastThree(_results);
			// The list drops open only for two or more matches, so a single match is just
			// preselected and ready for Add.
			_results.DroppedDown = _results.Items.Count > 1;
			return;
		}
		OwnedDialog.ShowMessage(this, Strings.Get("ChurchPrayerPeople_NoMatch"), Text);
	}

	/// <summary>Adds the chosen person to the church's People on file.</summary>
	private void AddChosen()
	{
		// Nothing is written without a selected result whose PersonId is above zero.
		if (_results.SelectedItem is not PrayerRequestsPerson person || person.PersonId <= 0)
		{
			OwnedDialog.ShowMessage(this, Strings.Get("ChurchPrayerPeople_PickFirst"), Text);
			return;
		}
		// On failure the list is left as it was. On success it is read again from the database.
		if (!PrineZoDatabase.Instance.AddPrayerRequestsPerson("church", 0, person.PersonId))
		{
			OwnedDialog.ShowMessage(this, Strings.Get("ChurchPrayerPeople_SaveFailed"), Text);
			return;
		}
		Reload();
	}

	/// <summary>Removes the selected person from the church's People on file.</summary>
	private void RemoveChosen()
	{
		if (_people.SelectedItem is not PrayerRequestsPerson person)
		{
			OwnedDialog.ShowMessage(this, Strings.Get("ChurchPrayerPeople_PickToRemove"), Text);
			return;
		}
		// The same "church" and 0 arguments that Reload listed with are used here, so the row
		// removed is the one shown.
		if (!PrineZoDatabase.Instance.RemovePrayerRequestsPerson("church", 0, person.PersonId))
		{
			OwnedDialog.ShowMessage(this, Strings.Get("ChurchPrayerPeople_SaveFailed"), Text);
			return;
		}
		Reload();
	}
}
