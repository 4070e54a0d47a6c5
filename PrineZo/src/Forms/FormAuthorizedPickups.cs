/*
 * Runs a dialog where staff pick, enter, photograph and save the people allowed to collect one
 * child, then store that child's pickup ID list. The constructor attaches the name-and-contact
 * helper and its People search, and the two Load handlers then build a custom Next/Back focus ring
 * and fill both pickup lists from PrineZoDatabase. Choosing a People match, a list entry or a
 * linked person fills the boxes. Save routes to UpdateAuthorizedPickup or AddNewAuthorizedPerson,
 * both of which write the pickup, its photo and the child's comma-joined ID list. Shared state
 * such as _pickupPersonId, SelectedAuthorizedPickupId and the _applyingPickupName guard ties these
 * paths together, and callers read DialogResult and the Selected properties after Close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.CustomControls;

namespace PrineZo.Forms
{
	public class FormAuthorizedPickups : Form
	{
		/// <summary>
		/// List entry that pairs a pickup ID with its display text; the ComboBox shows ToString, so
		/// Label is what the user sees while Id is what every lookup and save uses.
		/// </summary>
		private sealed class PickupListItem
		{
			public int Id { get; init; }
			public string Label { get; init; } = string.Empty;
			public override string ToString() => Label ?? string.Empty;
		}

		/// <summary>
		/// Read by the text box Enter, Leave and TextChanged handlers and by the People lookup;
		/// while true they all do nothing, or return an empty match list.
		/// </summary>
		public bool IsFormClosing = false;
		/// <summary>
		/// Each SafeFocus call stores its result here, and the Next/Back steps pass it to
		/// FindLastFocusedInputControl to work out where the step starts.
		/// </summary>
		private Control? _lastFocusedControl = null;
		private Control? _lastFocusedEditableControl = null;
		/// <summary>
		/// ID of the People record this pickup is linked to, or 0 when unlinked. It is set by a
		/// match pick, the link dialog or a loaded pickup, and is sent as PersonId on save and used
		/// as the portrait key.
		/// </summary>
		private int _pickupPersonId = 0;
		/// <summary>
		/// Set while code writes the name boxes so the People lookup returns no matches instead of
		/// searching on text the user did not type.
		/// </summary>
		private bool _applyingPickupName = false;
		private int _childId;
		private Image? _authorizedPickupImage;
		/// <summary>
		/// True only after a successful Save; ButtonClose_Click needs this and a non-empty
		/// SelectedAuthorizedPickupName to return DialogResult.OK.
		/// </summary>
		public bool WasAuthorizedPickupSelected { get; private set; } = false;
		public string SelectedAuthorizedPickupName { get; private set; }
		/// <summary>
		/// Set by a user pick in the child's list, by a save, or reset to 0 by Clear Form; a
		/// positive value makes Save update that record instead of adding one.
		/// </summary>
		public int SelectedAuthorizedPickupId { get; private set; }
		/// <summary>
		/// Ring of controls walked by Next/Back, filled on Load; index 0 is the first-name box and
		/// index 7 is the Close button, and other code focuses by those indexes.
		/// </summary>
		private readonly List<Control> _tabOrder = new List<Control>();
		private string _childFirstName = string.Empty;
		private string _childLastName = string.Empty;
		/// <summary>
		/// Trimmed names captured when the user moves past the name boxes or after a save; voice
		/// prompts and the retake question read these, so they can lag behind the boxes.
		/// </summary>
		private string _authorizedPickupFirstName = string.Empty;
		private string _authorizedPickupLastName = string.Empty;
		private string _matchingNumber = string.Empty;
		/// <summary>
		/// Text a box held on Enter, compared on Leave to decide whether the shared changed flag is
		/// raised.
		/// </summary>
		private string _textBoxValueOnEntry = string.Empty;

		private IContainer components;
		private Label label2;
		private PrineZo.UI.RockPillButton ButtonAuthorizedPickupsHelp;
		private PrineZo.UI.RockPillButton ButtonAuthorizedPickupsClose;
		private Label label1;
		private TextBox TextBoxMatchingNumber;
		private ComboBox ComboBoxAuthorizedPickups;
		private PrineZo.UI.RockPillButton ButtonTakePictureAuthorizedPickup;
		private ComboBox ComboBoxAllAuthorizedPickups;
		private PrineZo.UI.RockPillButton ButtonCopyAuthorizedPickup;
		private Label label13;
		private PictureBox PictureBoxAuthorizedPickup;
		private TextBox TextBoxAuthorizedPickupEmail;
		private TextBox TextBoxAuthorizedPickupFirstName;
		private TextBox TextBoxAuthorizedPickupPhone;
		private TextBox TextBoxAuthorizedPickupLastName;
		private Label label11;
		private PrineZo.UI.RockPillButton ButtonAuthorizedPickupDelete;
		private PrineZo.UI.RockPillButton ButtonSaveUpdateAuthorizedPickup;
		private PrineZo.UI.RockPillButton ButtonTabNext;
		private PrineZo.UI.RockPillButton ButtonTabBack;
		private Label label6;
		private PrineZo.UI.RockPillButton ButtonVirtualKeyboard;
		private PrineZo.UI.RockPillButton ButtonAuthorizedPickupsClearForm;
		private PrineZo.UI.RockCardPanel GroupBoxAuthorizedPickupName;
		public TextBox TextBoxAuthorizedPickupPreferredName;
		private Label label5;
		private Label label18;
		private Label label19;
		private PrineZo.UI.RockCardPanel GroupBoxAuthorizedPickupContact;
		private PrineZo.UI.RockCardPanel GroupBoxAuthorizedPickupControls;
		private ComboBox ComboBoxAuthorizedPickupRelationship;
		private Label label3;
		private Label LabelChildMatchingNumber;
		private TextBox TextBoxChildMatchingNumber;
		private TextBox TextBoxChildLastName;
		private TextBox TextBoxChildFirstName;
		private PrineZo.UI.RockCardPanel GroupBoxAuthorizedPickupRelationship;
		private PrineZo.UI.RockPillButton _buttonLinkPerson;
		private Label _labelLinkedPerson;
		private PrineZo.CustomControls.PersonNameContactControl _contact;
		private PrineZo.UI.RockHeaderBar RockHeaderBar;
		private Label LabelBrand;
		private Label LabelPageTitle;
		private Panel PanelBody;
		private PrineZo.UI.RockBottomBar RockBottomBar;

		/// <summary>
		/// InitializeComponent must run first because AttachTo and SetupPickupNameMatches use the
		/// created controls. The child values are only stored here and copied into the boxes on
		/// Load; a childId of 0 means CurrentChild returns no record, so the child's list is
		/// neither loaded nor saved.
		/// </summary>
		public FormAuthorizedPickups(string childFirstName, string childLastName, string matchingNumber, int childId = 0)
		{
			InitializeComponent(); PrineZo.UI.LorleVelToolTips.Attach(this); PrineZo.UI.RockMnemonic.Apply(this);
			_contact.AttachTo(TextBoxAuthorizedPickupFirstName, TextBoxAuthorizedPickupLastName,
				TextBoxAuthorizedPickupPreferredName, TextBoxAuthorizedPickupPhone, TextBoxAuthorizedPickupEmail);
			SetupPickupNameMatches();
			// Both handlers run on Load in subscription order: MainForm_Load clears the form
			// first, then FormAuthorizedPickups_Shown fills the child boxes and lists, so swapping
			// them would wipe the loaded data.
			this.Load += new EventHandler(MainForm_Load);
			this.Load += new EventHandler(FormAuthorizedPickups_Shown);
			_childFirstName = childFirstName;
			_childLastName = childLastName;
			_matchingNumber = matchingNumber;
			_childId = childId;
		}

		/// <summary>
		/// Builds the Next/Back ring and hands Tab handling to InputControl_PreviewKeyDown. The
		/// ring must be filled before the Clear Form call below, because that call focuses
		/// _tabOrder[0].
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			_tabOrder.Clear();
			// Tab order: name, then phone → email → take picture, then relationship, pickup list and close.
			_tabOrder.AddRange(new Control[]
			{
				TextBoxAuthorizedPickupFirstName,
				TextBoxAuthorizedPickupLastName,
				TextBoxAuthorizedPickupPhone,
				TextBoxAuthorizedPickupEmail,
				ButtonTakePictureAuthorizedPickup,
				ComboBoxAuthorizedPickupRelationship,
				ComboBoxAuthorizedPickups,
				ButtonAuthorizedPickupsClose
			});

			foreach (Control tabControl in _tabOrder)
			{
				// Removing before adding keeps one subscription per control if Load runs again, so
				// a Tab press never moves focus two steps.
				tabControl.PreviewKeyDown -= new PreviewKeyDownEventHandler(InputControl_PreviewKeyDown);
				tabControl.PreviewKeyDown += new PreviewKeyDownEventHandler(InputControl_PreviewKeyDown);
				// With TabStop off, the default Tab navigation skips these controls, and focus
				// moves only through the ring.
				tabControl.TabStop = false;
			}

			ButtonTabNext.Click -= new EventHandler(ButtonTabNext_Click);
			ButtonTabNext.Click += new EventHandler(ButtonTabNext_Click);
			ButtonTabBack.Click -= new EventHandler(ButtonTabBack_Click);
			ButtonTabBack.Click += new EventHandler(ButtonTabBack_Click);
			this.HelpButtonClicked += new CancelEventHandler(ButtonAuthorizedPickupsHelp_Click);
			// Resets every field, selection and SelectedAuthorizedPickupId, then focuses the
			// first-name box.
			ButtonAuthorizedPickupsClearForm_Click(this, EventArgs.Empty);
			Utilities.Instance.SubscribeToAllTextControls(this);
			Utilities.Instance.PreventCompactModeAutoHide();
			ButtonAuthorizedPickupsClose.Visible = true;
			TextBoxAuthorizedPickupFirstName.Clear();
			TextBoxAuthorizedPickupLastName.Clear();
		}

		/// <summary>
		/// Order matters here. The names are cleared before LoadChildPickupPulldown, whose
		/// SelectedIndex = 0 raises SelectedIndexChanged and loads the child's first pickup into
		/// the boxes. When the child has pickups, that first one is what the user sees.
		/// </summary>
		private void FormAuthorizedPickups_Shown(object? sender, EventArgs e)
		{
			InitializeComboBoxAllAuthorizedPickups();
			TextBoxAuthorizedPickupFirstName.Clear();
			TextBoxAuthorizedPickupLastName.Clear();
			TextBoxAuthorizedPickupPreferredName.Clear();
			TextBoxChildFirstName.Text = _childFirstName;
			TextBoxChildLastName.Text = _childLastName;
			TextBoxMatchingNumber.Text = _matchingNumber;
			TextBoxChildMatchingNumber.Text = _matchingNumber;
			LoadChildPickupPulldown();
			// One-shot timer: the Tick stops it before focusing, so the first-name box gets focus
			// once, 1000 ms after Load.
			var focusTimer = new System.Windows.Forms.Timer { Interval = 1000 };
			focusTimer.Tick += (s, args) =>
			{
				focusTimer.Stop();
				_lastFocusedControl = Utilities.Instance.SafeFocus(this, TextBoxAuthorizedPickupFirstName, _lastFocusedControl);
			};
			focusTimer.Start();
		}

		private void InputControl_PreviewKeyDown(object? sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Tab)
			{
				// Marking Tab as an input key keeps the default dialog navigation from acting on
				// it, so only the ring moves focus; Shift+Tab steps backward.
				e.IsInputKey = true;

				if (e.Shift)
					MoveToPrevious();
				else
					MoveToNext();
			}
		}

		/// <summary>
		/// Highlights the relationship list and speaks a prompt naming the pickup and the child;
		/// the pickup name comes from the captured fields, so it is blank until the user has moved
		/// past the name boxes or saved.
		/// </summary>
		private void GroupBoxAuthorizedPickupRelationship_Enter(object sender, EventArgs e)
		{
			(ComboBoxAuthorizedPickupRelationship).BackColor = Color.Yellow;
			var pickup = $"{_authorizedPickupFirstName} {_authorizedPickupLastName}";
			var child = $"{_childFirstName} {_childLastName}";
			FormVoiceSupport.Instance.Say(string.Format(Strings.Gen_Voice_SelectRelationship, pickup, child));
		}

		private void GroupBoxAuthorizedPickupRelationship_Leave(object sender, EventArgs e)
			=> (ComboBoxAuthorizedPickupRelationship).BackColor = SystemColors.Window;

		/// <summary>
		/// Adds the pickup picked in the all-pickups list to this child's list and writes the
		/// child's list to the database; nothing happens without a selection, for an ID of 0, or
		/// when the child already has that pickup.
		/// </summary>
		private void ButtonCopyAuthorizedPickup_Click(object sender, EventArgs e)
		{
			if (ComboBoxAllAuthorizedPickups.SelectedItem == null)
				return;

			int pickupId = PickupIdFromComboItem(ComboBoxAllAuthorizedPickups.SelectedItem);
			if (pickupId > 0)
			{
				// Already attached to this child — nothing to add.
				if (ComboContainsPickup(ComboBoxAuthorizedPickups, pickupId))
					return;

				ComboBoxAuthorizedPickups.Items.Add(new PickupListItem { Id = pickupId, Label = ComboBoxAllAuthorizedPickups.SelectedItem.ToString() ?? string.Empty });
				ComboBoxAllAuthorizedPickups.Sorted = true;
				// Selecting index 0 raises SelectedIndexChanged, which loads the first entry of
				// the child's list into the boxes, not necessarily the pickup just added.
				ComboBoxAuthorizedPickups.SelectedIndex = 0;
				// Write the child's pickup list to the database right away.
				PersistChildPickupList();
			}
		}

		/// <summary>
		/// Removes the chosen pickup from this child's list only, after the prompt returns exactly
		/// "Yes"; the pickup record itself stays, and the shortened list is saved at once.
		/// </summary>
		private void ButtonPickupRemove_Click(object sender, EventArgs e)
		{
			if (ComboBoxAuthorizedPickups.SelectedItem != null)
			{
				string response = PrineZoMain.Instance.PromptForResponse("Remove Authorized Pickup", "Remove " + ComboBoxAuthorizedPickups.SelectedItem.ToString() + " to pickup child.", "Yes", false, "", "No", false);
				if (response != "Yes")
					return;

				ComboBoxAuthorizedPickups.Items.Remove(ComboBoxAuthorizedPickups.SelectedItem);
				PersistChildPickupList();
			}
		}

		/// <summary>
		/// Returns OK only after a successful Save has set both the name and the flag; any other
		/// close clears the flag and returns Cancel.
		/// </summary>
		private void ButtonClose_Click(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(SelectedAuthorizedPickupName) && WasAuthorizedPickupSelected)
				DialogResult = DialogResult.OK;
			else
			{
				WasAuthorizedPickupSelected = false;
				DialogResult = DialogResult.Cancel;
			}

			Close();
		}

		/// <summary>
		/// Steps focus forward through the ring, wrapping: with 8 controls, index 7 (Close) gives
		/// (7 + 1) % 8 = 0. An unknown or null current control counts as index 0. Leaving any
		/// control past the first-name box requires both names; otherwise the user is prompted and
		/// sent back to the first name.
		/// </summary>
		private void MoveToNext()
		{
			var current = Utilities.Instance.FindLastFocusedInputControl(this, _tabOrder, _lastFocusedControl) ?? _tabOrder[0];
			int currentIndex = _tabOrder.IndexOf(current);

			if (currentIndex == -1)
				currentIndex = 0;
			int nextIndex = (currentIndex + 1) % _tabOrder.Count;
			if (currentIndex > 0)
			{
				if (string.IsNullOrWhiteSpace(TextBoxAuthorizedPickupFirstName.Text) ||
					string.IsNullOrWhiteSpace(TextBoxAuthorizedPickupLastName.Text))
				{
					PrineZoMain.Instance.PromptForResponse("Name Required",
						"Please enter both first and last name before proceeding.",
						"OK", false);
					_lastFocusedControl = Utilities.Instance.SafeFocus(this, TextBoxAuthorizedPickupFirstName, _lastFocusedControl);
					return;
				}

				// Captures the names, reveals the contact and controls cards, and, for a linked
				// People record, selects the matching stored pickup in the all-pickups list;
				// without a link the all-pickups selection is cleared and the typed phone and
				// email are used instead.
				_authorizedPickupFirstName = TextBoxAuthorizedPickupFirstName.Text.Trim();
				_authorizedPickupLastName = TextBoxAuthorizedPickupLastName.Text.Trim();
				GroupBoxAuthorizedPickupContact.Visible = true;
				GroupBoxAuthorizedPickupControls.Visible = true;

				PrineZoDatabase.AuthorizedPickup pickup = _pickupPersonId > 0
					? PrineZoDatabase.Instance.ReturnAuthorizedPickupByPersonId(_pickupPersonId)
					: default;
				if (pickup.ID > 0)
					SelectPickupListItem(ComboBoxAllAuthorizedPickups, pickup.ID);
				else
				{
					ComboBoxAllAuthorizedPickups.SelectedIndex = -1;
					pickup.Email = TextBoxAuthorizedPickupEmail.Text;
					pickup.Phone = TextBoxAuthorizedPickupPhone.Text;
				}

				// Opens the camera on its own only when no photo exists anywhere yet and both
				// phone and email are filled, so a pickup with missing contact details is not
				// photographed this way.
				if (pickup.Photo == null &&
					!string.IsNullOrEmpty(pickup.Email) &&
					!string.IsNullOrEmpty(pickup.Phone) &&
					PictureBoxAuthorizedPickup.Image == null)
				{
					TakePicureOfAuthorizedPickup();
				}

				ShowPickupSave();
			}

			_lastFocusedControl = Utilities.Instance.SafeFocus(this, _tabOrder[nextIndex], _lastFocusedControl);
		}

		/// <summary>
		/// Steps focus backward with wraparound and no name check: from index 0, (0 − 1 + 8) % 8 =
		/// 7 lands on Close. A null current control gives IndexOf −1, which is treated as 0.
		/// </summary>
		private void MoveToPrevious()
		{
			var current = Utilities.Instance.FindLastFocusedInputControl(this, _tabOrder, _lastFocusedControl);
			int currentIndex = _tabOrder.IndexOf(current!);
			if (currentIndex == -1)
				currentIndex = 0;
			int previousIndex = (currentIndex - 1 + _tabOrder.Count) % _tabOrder.Count;
			_lastFocusedControl = Utilities.Instance.SafeFocus(this, _tabOrder[previousIndex], _lastFocusedControl);
		}

		/// <summary>
		/// Docks the People match list under the name card, sized to the space above the contact
		/// card, and starts a prefix search on first and last name. The search is suppressed while
		/// names are written by code or the form is closing.
		/// </summary>
		private void SetupPickupNameMatches()
		{
			_contact.DockMatchesUnder(GroupBoxAuthorizedPickupName, gap: 0,
				height: PrineZo.CustomControls.PersonEntryChrome.MatchListHeightAbove(
					GroupBoxAuthorizedPickupName, GroupBoxAuthorizedPickupContact.Top));
			_contact.MatchSelected += PickupMatchSelected;
			_contact.StartPeopleLookup((first, last) => _applyingPickupName || IsFormClosing
				? new List<PeopleDatabase.Person>()
				: PeopleDatabase.Instance.SearchPeopleByNamePrefix(first, last));
			// SelectedIndexChanged also fires on code-driven selection and reloads the boxes each
			// time. SelectionChangeCommitted fires only on a user pick, so
			// SelectedAuthorizedPickupId follows user choices alone.
			ComboBoxAuthorizedPickups.SelectedIndexChanged += (_, _) => UpdateAuthorizedPickupFields();
			ComboBoxAuthorizedPickups.SelectionChangeCommitted += (_, _) => SelectedAuthorizedPickupId = PickupIdFromComboItem(ComboBoxAuthorizedPickups.SelectedItem);
		}

		/// <summary>
		/// Fills the boxes from a chosen People match with a positive PersonId, re-reading the
		/// person by ID. A stored pickup for that person then overrides phone and email only when
		/// its values are non-blank, and supplies the photo and relationship. The guard stays on
		/// during the writes so the new name text does not start another search.
		/// </summary>
		private void PickupMatchSelected(object? sender, EventArgs e)
		{
			if (_contact.SelectedMatch is not PeopleDatabase.Person { PersonId: > 0 } match)
				return;

			var person = PeopleDatabase.Instance.GetPersonById(match.PersonId, true);
			if (person.PersonId <= 0)
				return;

			_applyingPickupName = true;
			try
			{
				TextBoxAuthorizedPickupFirstName.Text = person.FirstName ?? string.Empty;
				TextBoxAuthorizedPickupLastName.Text = person.LastName ?? string.Empty;
				EntryCapitalization.RememberCurrentText(TextBoxAuthorizedPickupFirstName, TextBoxAuthorizedPickupLastName);
				TextBoxAuthorizedPickupPhone.Text = person.CellPhone ?? string.Empty;
				TextBoxAuthorizedPickupEmail.Text = person.Email ?? string.Empty;
				_pickupPersonId = person.PersonId;
				_labelLinkedPerson.Text = $"Linked to People #{person.PersonId}";

				var existingPickup = PrineZoDatabase.Instance.ReturnAuthorizedPickupByPersonId(person.PersonId);
				if (existingPickup.ID > 0)
				{
					if (!string.IsNullOrWhiteSpace(existingPickup.Phone))
						TextBoxAuthorizedPickupPhone.Text = existingPickup.Phone;
					if (!string.IsNullOrWhiteSpace(existingPickup.Email))
						TextBoxAuthorizedPickupEmail.Text = existingPickup.Email;
					if (existingPickup.PersonId > 0)
					{
						_pickupPersonId = existingPickup.PersonId;
						_labelLinkedPerson.Text = $"Linked to People #{existingPickup.PersonId}";
					}

					ShowPickupPhoto(existingPickup.Photo, _pickupPersonId);
					SelectRelationship(existingPickup.Relationship);
				}
				else
				{
					ShowPickupPhoto(null, person.PersonId);
				}
			}
			finally
			{
				_applyingPickupName = false;
			}

			_contact.HideMatches();
		}

		/// <summary>Shows the pickup's photo, or the person's stored portrait when there is none.</summary>
		private void ShowPickupPhoto(Image? photo, int personId)
		{
			// A null photo falls back to the person's stored portrait; if that is also empty, a
			// placeholder picked from the person's details is shown.
			PictureBoxAuthorizedPickup.Image = photo ?? PrineZoDatabase.Instance.PersonPortraitImage(personId);
			PictureBoxAuthorizedPickup.SizeMode = PictureBoxSizeMode.Zoom;
			PictureBoxAuthorizedPickup.Visible = true;
			_authorizedPickupImage = PictureBoxAuthorizedPickup.Image;
			PersonPlaceholder.ShowWhenEmpty(PictureBoxAuthorizedPickup, PickupPlaceholder(personId));
		}

		/// <summary>
		/// Placeholder picture for a pickup, chosen from the gender and birthday of the person behind it.
		/// </summary>
		internal static Image? PickupPlaceholder(int personId)
		{
			// A personId of 0 or less gets the gender-unknown placeholder without a database read;
			// a failed read is logged and falls back to the same, so showing a picture does not
			// throw from here.
			if (personId <= 0)
				return PersonPlaceholder.For(gender: null);

			try
			{
				var person = PeopleDatabase.Instance.GetPersonById(personId);
				return PersonPlaceholder.For(person.Gender, person.BirthDate);
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogWarning("Authorized pickup: gender and birthday for the no-photo picture could not be read.", ex);
				return PersonPlaceholder.For(gender: null);
			}
		}

		/// <summary>
		/// Selects the first list entry equal to the stored text, ignoring case, so "mother"
		/// selects "Mother". Blank or unknown text leaves the current selection as it was.
		/// </summary>
		private void SelectRelationship(string? relationship)
		{
			if (string.IsNullOrWhiteSpace(relationship))
				return;

			for (int i = 0; i < ComboBoxAuthorizedPickupRelationship.Items.Count; i++)
			{
				if (string.Equals(ComboBoxAuthorizedPickupRelationship.Items[i]?.ToString(), relationship, StringComparison.OrdinalIgnoreCase))
				{
					ComboBoxAuthorizedPickupRelationship.SelectedIndex = i;
					return;
				}
			}

		}

		/// <summary>
		/// Rebuilds this child's list from the child's stored pickup IDs. With no child record it
		/// returns before clearing, so existing entries stay. Blank IDs leave the list empty.
		/// Otherwise the first entry is selected, which loads its fields.
		/// </summary>
		private void LoadChildPickupPulldown()
		{
			var child = CurrentChild();
			if (child.ID <= 0)
				return;

			ComboBoxAuthorizedPickups.Items.Clear();
			if (string.IsNullOrWhiteSpace(child.AuthorizedPickupIds))
				return;

			foreach (var item in PickupLabels(PrineZoDatabase.Instance.ReturnAuthorizedPickupsFromIDs(child.AuthorizedPickupIds)))
				ComboBoxAuthorizedPickups.Items.Add(item);

			if (ComboBoxAuthorizedPickups.Items.Count > 0)
				ComboBoxAuthorizedPickups.SelectedIndex = 0;
		}

		/// <summary>
		/// Reads the child again on every call and writes the IDs currently in the child's list.
		/// </summary>
		private void PersistChildPickupList()
		{
			var child = CurrentChild();
			UpdateChildsAuthorizedPickupList(child);
		}

		/// <summary>
		/// Saves the shown image twice: onto the pickup record found by first and last name, and as
		/// the portrait of the linked People ID. It does nothing when the picture box is empty.
		/// </summary>
		private void SavePickupPhoto(string firstName, string lastName)
		{
			if (PictureBoxAuthorizedPickup.Image == null)
				return;

			PrineZoDatabase.Instance.UpdateAuthorizedPickupPhoto(firstName, lastName, PictureBoxAuthorizedPickup.Image);
			PrineZoDatabase.Instance.SavePersonPortrait(_pickupPersonId, PictureBoxAuthorizedPickup.Image);
			_authorizedPickupImageChanged = false;
		}

		/// <summary>
		/// Leaves the list unselected so SelectedItem is null and Save does not treat an entry as
		/// picked.
		/// </summary>
		private void InitializeComboBoxAllAuthorizedPickups()
		{
			ComboBoxAllAuthorizedPickups.Items.Clear();
			var pickups = PrineZoDatabase.Instance.ReturnAllAuthorizedPickups();
			if (pickups.Count < 1)
				return;

			foreach (var item in PickupLabels(pickups))
				ComboBoxAllAuthorizedPickups.Items.Add(item);

			ComboBoxAllAuthorizedPickups.SelectedIndex = -1;
		}

		/// <summary>
		/// Highlights the entered box and speaks a prompt built from its Tag. Boxes without a Tag
		/// get the highlight but no prompt. The name becomes possessive: first "A", last "B" gives
		/// "A B", then "A Bs". With both boxes empty the text is a single space (length 1), so the
		/// unnamed prompt is used.
		/// </summary>
		private void TextBox_Enter(object? sender, EventArgs e)
		{
			if (sender == null || IsFormClosing)
				return;

			var textBox = sender as TextBox;
			if (textBox == null)
				return;

			var textBoxFieldName = (sender as TextBox)?.Tag?.ToString() ?? "";

			if (!string.IsNullOrEmpty(textBoxFieldName))
			{
				string name = string.Concat(TextBoxAuthorizedPickupFirstName.Text, " ", TextBoxAuthorizedPickupLastName.Text);
				if (name.Length > 1 && !name.EndsWith("s")) name = name.TrimEnd() + "s";

				_lastFocusedControl = Utilities.Instance.SafeFocus(this, textBox, _lastFocusedControl);
				if (name.Length > 1)
				{
					// Strips "childs" before "child" from the Tag so the spoken field name does
					// not repeat the word.
					textBoxFieldName = textBoxFieldName.Replace("childs", "", StringComparison.OrdinalIgnoreCase);
					textBoxFieldName = textBoxFieldName.Replace("child", "", StringComparison.OrdinalIgnoreCase);
					if (!string.IsNullOrEmpty(textBox.Text))
						FormVoiceSupport.Instance.SayFieldPrompt(string.Format(Strings.Gen_Voice_UpdateNamed, name, textBoxFieldName), true);
					else
						FormVoiceSupport.Instance.SayFieldPrompt(string.Format(Strings.Gen_Voice_EnterNamed, name, textBoxFieldName), true);
				}
				else
				{
					if (!string.IsNullOrEmpty(textBox.Text))
						FormVoiceSupport.Instance.SayFieldPrompt(string.Format(Strings.Gen_Voice_UpdateField, textBoxFieldName), true);
					else
						FormVoiceSupport.Instance.SayFieldPrompt(string.Format(Strings.Gen_Voice_EnterField, textBoxFieldName), true);
				}

				textBox.SelectAll();
			}

			textBox.BackColor = Color.Yellow;
			_textBoxValueOnEntry = textBox.Text;
			_lastFocusedEditableControl = textBox;
		}

		// Each box's text length after its last change, so text that arrives whole (spoken or
		// loaded) can be told from letters typed one at a time.
		private readonly Dictionary<TextBox, int> _textLengths = new Dictionary<TextBox, int>();

		/// <summary>
		/// Runs for code-written text too, so loading a pickup into the name boxes also reveals the
		/// Save button.
		/// </summary>
		private void TextBox_TextChanged(object? sender, EventArgs e)
		{
			if (sender == null || IsFormClosing)
				return;

			// The word "tab" dictated into a box, in any case, is removed and acts like the Next
			// button (the same rule as Child Check-in's).
			if (sender is TextBox box && FormChildCheckIn.RemoveSpokenTab(box, _textLengths))
				MoveToNext();

			// Adding / editing another person only gets real once a name is in both boxes. Show
			// Save/Update then, not only on the way back out of the boxes.
			if (ReferenceEquals(sender, TextBoxAuthorizedPickupFirstName) || ReferenceEquals(sender, TextBoxAuthorizedPickupLastName))
				ShowPickupSave();
		}

		/// <summary>
		/// Needs non-blank first and last names. It then reveals the contact card, the controls
		/// card and the Save button; it never hides them again.
		/// </summary>
		private void ShowPickupSave()
		{
			if (string.IsNullOrWhiteSpace(TextBoxAuthorizedPickupFirstName.Text) ||
				string.IsNullOrWhiteSpace(TextBoxAuthorizedPickupLastName.Text))
				return;

			GroupBoxAuthorizedPickupContact.Visible = true;
			GroupBoxAuthorizedPickupControls.Visible = true;
			ButtonSaveUpdateAuthorizedPickup.Visible = true;
		}

		/// <summary>
		/// Capitalization is applied before the comparison, so a case-only correction still raises
		/// the shared changed flag. Leaving the first name fills an empty preferred name from it.
		/// Leaving the last name selects the linked person's stored pickup, or fills an empty
		/// preferred name when there is no link.
		/// </summary>
		private void TextBox_Leave(object? sender, EventArgs e)
		{
			if (sender == null || IsFormClosing)
				return;

			var textBox = sender as TextBox;
			  if (textBox == null)
				  return;

			  EntryCapitalization.ApplyNow(textBox);
			if (_textBoxValueOnEntry != textBox.Text)
				Utilities.Instance.ControlValueChanged = true;
			_textBoxValueOnEntry = string.Empty;

			if (ReferenceEquals(textBox, TextBoxAuthorizedPickupFirstName) && !string.IsNullOrEmpty(TextBoxAuthorizedPickupFirstName.Text))
			{
				if (string.IsNullOrEmpty(TextBoxAuthorizedPickupPreferredName.Text))
					TextBoxAuthorizedPickupPreferredName.Text = TextBoxAuthorizedPickupFirstName.Text;
			}
			else if (ReferenceEquals(textBox, TextBoxAuthorizedPickupLastName))
			{
				if (_pickupPersonId > 0)
				{
					var existingPickup = PrineZoDatabase.Instance.ReturnAuthorizedPickupByPersonId(_pickupPersonId);
					if (existingPickup.ID > 0)
						SelectPickupListItem(ComboBoxAllAuthorizedPickups, existingPickup.ID);
				}
				else if (string.IsNullOrEmpty(TextBoxAuthorizedPickupPreferredName.Text))
					TextBoxAuthorizedPickupPreferredName.Text = TextBoxAuthorizedPickupFirstName.Text;

				ShowPickupSave();
			}

			ShowPickupSave();
			textBox.BackColor = SystemColors.Window;
		}

		/// <summary>
		/// Creates a new pickup after checking, in order, first name, last name, the contact
		/// helper's validation and a photo; each failure shows a prompt and returns false. The new
		/// record's ChildIDs holds only this child, or is empty without one. A returned ID of 0 or
		/// less counts as failure.
		/// </summary>
		private bool AddNewAuthorizedPerson()
		{
			if (string.IsNullOrEmpty(TextBoxAuthorizedPickupFirstName.Text))
			{
				PrineZoMain.Instance.PromptForResponse("Missing Parent First Name", "Please enter the parent's first name.", "Continue", false);
				TextBoxAuthorizedPickupFirstName.Focus();
				return false;
			}

			if (string.IsNullOrEmpty(TextBoxAuthorizedPickupLastName.Text))
			{
				PrineZoMain.Instance.PromptForResponse("Missing Parent Last Name", "Please enter the parent's last name.", "Continue", false);
				TextBoxAuthorizedPickupLastName.Focus();
				return false;
			}

			if (!_contact.TryValidate(out var contactError))
			{
				PrineZoMain.Instance.PromptForResponse("Authorized Pickup", contactError, "Continue", false);
				return false;
			}

			if (PictureBoxAuthorizedPickup.Image == null)
			{
				var name = $"{TextBoxAuthorizedPickupFirstName.Text} {TextBoxAuthorizedPickupLastName.Text}".Trim();
				PrineZoMain.Instance.PromptForResponse("Authorized Pickup",
					string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("ChildRecord_NeedPickupPhoto"), name),
					"Continue", false);
				return false;
			}

			var pickup = new PrineZoDatabase.AuthorizedPickup
			{
				FirstName = TextBoxAuthorizedPickupFirstName.Text,
				LastName = TextBoxAuthorizedPickupLastName.Text,
				Phone = TextBoxAuthorizedPickupPhone.Text,
				Email = TextBoxAuthorizedPickupEmail.Text,
				Photo = PictureBoxAuthorizedPickup.Image,
				PersonId = _pickupPersonId,
				ChildIDs = _childId > 0 ? _childId.ToString() : string.Empty
			};

			SelectedAuthorizedPickupId = PrineZoDatabase.Instance.AddAuthorizedPickup(pickup);
			if (SelectedAuthorizedPickupId <= 0)
				return false;

			if (PictureBoxAuthorizedPickup.Image != null)
				SavePickupPhoto(pickup.FirstName, pickup.LastName);

			// The ID is added to the child's list and saved before the lists reload from the
			// database; in the other order, the reload would drop the new entry.
			if (!ComboContainsPickup(ComboBoxAuthorizedPickups, SelectedAuthorizedPickupId))
				ComboBoxAuthorizedPickups.Items.Add(new PickupListItem { Id = SelectedAuthorizedPickupId, Label = (pickup.FirstName + " " + pickup.LastName).Trim() });
			PersistChildPickupList();
			UpdateAuthorizedPickupComboBox();
			SelectPickupListItem(ComboBoxAuthorizedPickups, SelectedAuthorizedPickupId);
			UpdateAuthorizedPickupFields();
			UpdateAllAuthorizedPickupsComboBox();
			SelectPickupListItem(ComboBoxAllAuthorizedPickups, SelectedAuthorizedPickupId);
			return true;
		}

		/// <summary>
		/// Reloads every stored pickup with tie-broken labels and leaves nothing selected.
		/// </summary>
		private void UpdateAllAuthorizedPickupsComboBox()
		{
			ComboBoxAllAuthorizedPickups.Items.Clear();
			var pickups = PrineZoDatabase.Instance.ReturnAllAuthorizedPickups();
			if (pickups.Count < 1)
				return;

			foreach (var item in PickupLabels(pickups))
				ComboBoxAllAuthorizedPickups.Items.Add(item);
			ComboBoxAllAuthorizedPickups.SelectedIndex = -1;
		}

		/// <summary>
		/// Loads the pickup picked in the child's list into every field, re-read from the database;
		/// a missing ID or record leaves the boxes unchanged. The names are written under the guard
		/// so no People search starts, and the link label shows whether a People record is
		/// attached.
		/// </summary>
		private void UpdateAuthorizedPickupFields()
		{
			int pickupId = PickupIdFromComboItem(ComboBoxAuthorizedPickups.SelectedItem);
			if (pickupId <= 0)
				return;

			var pickups = PrineZoDatabase.Instance.ReturnAuthorizedPickupsFromIDs(pickupId.ToString(), true);
			if (pickups.Count == 0)
				return;

			var pickup = pickups[0];
			_applyingPickupName = true;
			try
			{
				TextBoxAuthorizedPickupFirstName.Text = pickup.FirstName;
				TextBoxAuthorizedPickupLastName.Text = pickup.LastName;
				EntryCapitalization.RememberCurrentText(
					TextBoxAuthorizedPickupFirstName,
					TextBoxAuthorizedPickupLastName);
			}
			finally
			{
				_applyingPickupName = false;
			}

			_contact.HideMatches();
			TextBoxAuthorizedPickupPhone.Text = pickup.Phone;
			TextBoxAuthorizedPickupEmail.Text = pickup.Email;
			ShowPickupPhoto(pickup.Photo, pickup.PersonId);
			SelectRelationship(pickup.Relationship);
			_pickupPersonId = pickup.PersonId;
			_labelLinkedPerson.Text = pickup.PersonId > 0
				? $"Linked to People #{pickup.PersonId}"
				: "Not linked to People";
		}

		/// <summary>
		/// Collects the child's list IDs in list order, dropping zeros and repeats, so entries 12,
		/// 7, 12 are saved as "12,7"; an empty list saves an empty string. It does nothing without
		/// a child record.
		/// </summary>
		private void UpdateChildsAuthorizedPickupList(PrineZoDatabase.Child child)
		{
			if (child.ID <= 0)
				return;

			var pickupIds = new List<int>();
			foreach (var item in ComboBoxAuthorizedPickups.Items)
			{
				int pickupId = PickupIdFromComboItem(item);
				if (pickupId > 0 && !pickupIds.Contains(pickupId))
					pickupIds.Add(pickupId);
			}

			PrineZoDatabase.Instance.UpdateChildAuthorizedPickupIds(child.ID, string.Join(",", pickupIds));
		}

		/// <summary>
		/// Accepts both raw pickup records and list entries; anything else, including null, yields
		/// 0, which callers treat as no pickup.
		/// </summary>
		private static int PickupIdFromComboItem(object? item)
		{
			if (item is PrineZoDatabase.AuthorizedPickup pickup)
				return pickup.ID;

			if (item is PickupListItem pickupListItem)
				return pickupListItem.Id;

			return 0;
		}

		/// <summary>
		/// Opens the person dialog on the linked record, or seeded with the typed names when
		/// unlinked. Only an OK with a positive ID links the pickup. Non-blank dialog values then
		/// overwrite the boxes, while blank ones leave them.
		/// </summary>
		private void ButtonLinkPickupToPerson_Click(object? sender, EventArgs e)
		{
			var person = new PeopleDatabase.Person();
			if (_pickupPersonId > 0)
				person.PersonId = _pickupPersonId;
			else
			{
				person.FirstName = TextBoxAuthorizedPickupFirstName.Text;
				person.LastName = TextBoxAuthorizedPickupLastName.Text;
			}

			using var formPerson = new FormPerson(person, false);
			if (OwnedDialog.Show(this, formPerson) != DialogResult.OK || formPerson.PersonId <= 0)
				return;

			_pickupPersonId = formPerson.PersonId;
			_labelLinkedPerson.Text = $"Linked to People #{formPerson.PersonId}";
			if (!string.IsNullOrWhiteSpace(formPerson._person.FirstName))
			{
				TextBoxAuthorizedPickupFirstName.Text = formPerson._person.FirstName;
				EntryCapitalization.RememberCurrentText(TextBoxAuthorizedPickupFirstName);
			}
			if (!string.IsNullOrWhiteSpace(formPerson._person.LastName))
			{
				TextBoxAuthorizedPickupLastName.Text = formPerson._person.LastName;
				EntryCapitalization.RememberCurrentText(TextBoxAuthorizedPickupLastName);
			}
			if (!string.IsNullOrWhiteSpace(formPerson._person.CellPhone))
				TextBoxAuthorizedPickupPhone.Text = formPerson._person.CellPhone;
			if (!string.IsNullOrWhiteSpace(formPerson._person.Email))
				TextBoxAuthorizedPickupEmail.Text = formPerson._person.Email;
		}

		/// <summary>
		/// The child's list is reloaded first, and its first entry selected, then the all-pickups
		/// list is rebuilt unselected.
		/// </summary>
		private void UpdateAuthorizedPickupComboBox()
		{
			LoadChildPickupPulldown();
			UpdateAllAuthorizedPickupsComboBox();
		}

		/// <summary>
		/// Deletes the selected pickup record itself, after an exact "Yes", then reloads the lists
		/// and clears the boxes. The reload selects the child's first remaining entry, and the
		/// closing UpdateAuthorizedPickupFields shows it again, so only an emptied list leaves the
		/// form blank.
		/// </summary>
		private void DeleteAuthorizedPickup()
		{
			int pickupId = PickupIdFromComboItem(ComboBoxAuthorizedPickups.SelectedItem);
			if (pickupId <= 0)
				return;

			var response = PrineZoMain.Instance.PromptForResponse("Remove Authorized Pickup", DeleteConfirmText.Ask(ComboBoxAuthorizedPickups.SelectedItem.ToString()!, Strings.Get("Delete_NoteCannotUndo")), "Yes", false, "", "No", false);
			if (response != "Yes")
				return;

			PrineZoDatabase.Instance.DeleteAuthorizedPickupById(pickupId);
			UpdateAuthorizedPickupComboBox();
			TextBoxAuthorizedPickupFirstName.Clear();
			TextBoxAuthorizedPickupLastName.Clear();
			TextBoxAuthorizedPickupPhone.Clear();
			TextBoxAuthorizedPickupEmail.Clear();
			PictureBoxAuthorizedPickup.Image = null;
			PersonPlaceholder.ShowWhenEmpty(PictureBoxAuthorizedPickup, null);
			PictureBoxAuthorizedPickup.Visible = false;
			ButtonAuthorizedPickupDelete.Visible = false;
			UpdateAuthorizedPickupFields();
		}

		/// <summary>
		/// Runs the same checks as AddNewAuthorizedPerson, then finds the record to update by
		/// SelectedAuthorizedPickupId, then the all-pickups selection, then the child's list
		/// selection. When none of these exists in the database it adds a new pickup instead.
		/// </summary>
		private bool UpdateAuthorizedPickup()
		{
			if (string.IsNullOrEmpty(TextBoxAuthorizedPickupFirstName.Text))
			{
				PrineZoMain.Instance.PromptForResponse("Missing First Name", "Please enter the first name.", "Continue", false);
				_lastFocusedControl = Utilities.Instance.SafeFocus(this, TextBoxAuthorizedPickupFirstName, _lastFocusedControl);
				return false;
			}

			if (string.IsNullOrEmpty(TextBoxAuthorizedPickupLastName.Text))
			{
				PrineZoMain.Instance.PromptForResponse("Missing Last Name", "Please enter " + TextBoxAuthorizedPickupFirstName.Text + "s last name.", "Continue", false);
				_lastFocusedControl = Utilities.Instance.SafeFocus(this, TextBoxAuthorizedPickupLastName, _lastFocusedControl);
				return false;
			}

			if (!_contact.TryValidate(out var contactError))
			{
				PrineZoMain.Instance.PromptForResponse("Authorized Pickup", contactError, "Continue", false);
				return false;
			}

			if (PictureBoxAuthorizedPickup.Image == null)
			{
				var name = $"{TextBoxAuthorizedPickupFirstName.Text} {TextBoxAuthorizedPickupLastName.Text}".Trim();
				PrineZoMain.Instance.PromptForResponse("Authorized Pickup",
					string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("ChildRecord_NeedPickupPhoto"), name),
					"Continue", false);
				return false;
			}

			var pickup = new PrineZoDatabase.AuthorizedPickup
			{
				FirstName = TextBoxAuthorizedPickupFirstName.Text,
				LastName = TextBoxAuthorizedPickupLastName.Text,
				Phone = TextBoxAuthorizedPickupPhone.Text,
				Email = TextBoxAuthorizedPickupEmail.Text,
				PersonId = _pickupPersonId,
				Photo = PictureBoxAuthorizedPickup.Image,
				Relationship = ComboBoxAuthorizedPickupRelationship.SelectedItem?.ToString() ?? string.Empty
			};

			int existingId = SelectedAuthorizedPickupId > 0
				? SelectedAuthorizedPickupId
				: PickupIdFromComboItem(ComboBoxAllAuthorizedPickups.SelectedItem);
			if (existingId <= 0)
				existingId = PickupIdFromComboItem(ComboBoxAuthorizedPickups.SelectedItem);

			var existing = existingId > 0
				? PrineZoDatabase.Instance.ReturnAuthorizedPickupsFromIDs(existingId.ToString(), true)
				: new List<PrineZoDatabase.AuthorizedPickup>();
			if (existing.Count == 0)
				return AddNewAuthorizedPerson();

			var source = existing[0];
			pickup.ID = source.ID;
			pickup.ChildIDs = source.ChildIDs;
			SelectedAuthorizedPickupId = source.ID;

			var child = CurrentChild();

			// Merges this child into the stored child IDs: "3,9,x" with child 5 parses 3 and 9,
			// skips x, and saves "3,9,5". A child already listed is not added twice.
			var childIds = new List<int>();
			if (!string.IsNullOrEmpty(pickup.ChildIDs))
			{
				var ids = pickup.ChildIDs.Split(',');
				foreach (var id in ids)
				{
					if (int.TryParse(id, out int cid))
						childIds.Add(cid);
				}
			}

			if (child.ID > 0 && !childIds.Contains(child.ID))
				childIds.Add(child.ID);
			pickup.ChildIDs = string.Join(",", childIds);

			PrineZoDatabase.Instance.UpdateAuthorizedPickup(pickup);
			SavePickupPhoto(pickup.FirstName, pickup.LastName);
			// Adds the pickup to the child's list unless it is already selected or present, then
			// saves and reloads both lists from the database.
			if (PickupIdFromComboItem(ComboBoxAuthorizedPickups.SelectedItem) != pickup.ID &&
				!ComboContainsPickup(ComboBoxAuthorizedPickups, pickup.ID))
			{
				ComboBoxAuthorizedPickups.Items.Add(new PickupListItem { Id = pickup.ID, Label = (pickup.FirstName + " " + pickup.LastName).Trim() });
			}

			PersistChildPickupList();
			UpdateAuthorizedPickupComboBox();
			return true;
		}

		/// <summary>
		/// No child ID gives the default record, whose ID fails every ID &gt; 0 check, so
		/// child-list loading and saving are skipped.
		/// </summary>
		private PrineZoDatabase.Child CurrentChild()
		{
			if (_childId <= 0)
				return default;

			return PrineZoDatabase.Instance.ReturnChildById(_childId);
		}

		/// <summary>
		/// Builds list entries, skipping IDs of 0 or less. Names are counted by their name key, and
		/// only pickups whose key appears more than once get a tie-breaker from phone or email. Two
		/// pickups with the same first and last name therefore show different labels, while a
		/// unique name is shown alone.
		/// </summary>
		private static List<PickupListItem> PickupLabels(IEnumerable<PrineZoDatabase.AuthorizedPickup> pickups)
		{
			// Pickups who share a name get a tie-breaker from their phone or email;
			// everyone else is shown by name alone.
			var all = new List<PrineZoDatabase.AuthorizedPickup>();
			foreach (var pickup in pickups)
				if (pickup.ID > 0)
					all.Add(pickup);

			var nameCounts = new Dictionary<string, int>(StringComparer.Ordinal);
			foreach (var pickup in all)
			{
				var nameKey = PersonIdentity.NameKey(pickup.FirstName, pickup.LastName);
				nameCounts.TryGetValue(nameKey, out int count);
				nameCounts[nameKey] = count + 1;
			}

			var items = new List<PickupListItem>();
			foreach (var pickup in all)
			{
				var nameKey = PersonIdentity.NameKey(pickup.FirstName, pickup.LastName);
				bool duplicate = nameCounts[nameKey] > 1;
				string tie = duplicate ? PersonIdentity.TieBreaker(string.Empty, pickup.Phone, pickup.Email, string.Empty) : string.Empty;
				items.Add(new PickupListItem
				{
					Id = pickup.ID,
					Label = PersonIdentity.WithTie((pickup.FirstName + " " + pickup.LastName).Trim(), tie, duplicate)
				});
			}
			return items;
		}

		/// <summary>
		/// Selects the first entry with the ID; an unknown ID or an ID of 0 or less leaves the
		/// selection unchanged. On the child's list the new selection also reloads the fields.
		/// </summary>
		private static void SelectPickupListItem(ComboBox combo, int pickupId)
		{
			if (combo == null || pickupId <= 0)
				return;

			for (int i = 0; i < combo.Items.Count; i++)
			{
				if (PickupIdFromComboItem(combo.Items[i]) == pickupId)
				{
					combo.SelectedIndex = i;
					return;
				}
			}
		}

		/// <summary>
		/// Linear scan by pickup ID; an ID of 0 or less is never found.
		/// </summary>
		private static bool ComboContainsPickup(ComboBox combo, int pickupId)
		{
			if (combo == null || pickupId <= 0)
				return false;

			foreach (var item in combo.Items)
			{
				if (PickupIdFromComboItem(item) == pickupId)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Shows help as a dialog owned by this form and disposes it afterwards.
		/// </summary>
		private void ButtonAuthorizedPickupsHelp_Click(object? sender, EventArgs e)
		{
			using var formHelp = new PrineZo.HelpForms.FormAuthorizedPickupsHelp();
			OwnedDialog.Show(this, formHelp);
		}

		private void ButtonRegisterAuthorizedPickup_Click(object? sender, EventArgs e) => AddNewAuthorizedPerson();
		private void ButtonVirtualKeyboard_Click(object? sender, EventArgs e) => Utilities.Instance.ShowTouchKeyboard();

		/// <summary>
		/// Resets the name, contact, photo, list selections, relationship and
		/// SelectedAuthorizedPickupId, then the shared changed flag, and focuses the first ring
		/// control. Clearing the child's list selection makes its field loader return early.
		/// </summary>
		private void ButtonAuthorizedPickupsClearForm_Click(object? sender, EventArgs e)
		{
			TextBoxAuthorizedPickupFirstName.Clear();
			TextBoxAuthorizedPickupLastName.Clear();
			TextBoxAuthorizedPickupPreferredName.Clear();
			TextBoxAuthorizedPickupPhone.Clear();
			TextBoxAuthorizedPickupEmail.Clear();
			PictureBoxAuthorizedPickup.Image = null;
			PersonPlaceholder.ShowWhenEmpty(PictureBoxAuthorizedPickup, null);
			ButtonAuthorizedPickupDelete.Visible = false;
			ComboBoxAuthorizedPickups.Text = "";
			ComboBoxAuthorizedPickups.SelectedIndex = -1;
			ComboBoxAllAuthorizedPickups.SelectedIndex = -1;
			SelectedAuthorizedPickupId = 0;
			ComboBoxAuthorizedPickupRelationship.Text = "";
			ComboBoxAuthorizedPickupRelationship.SelectedIndex = -1;
			Utilities.Instance.ResetControlValueChangedFlag();
			_lastFocusedControl = Utilities.Instance.SafeFocus(this, _tabOrder[0], _lastFocusedControl);
		}

		private void ButtonTabBack_Click(object? sender, EventArgs e) => MoveToPrevious();
		private void ButtonTabNext_Click(object? sender, EventArgs e) => MoveToNext();
		private void ButtonAuthorizedPickupDelete_Click(object sender, EventArgs e) => DeleteAuthorizedPickup();
		/// <summary>
		/// Set true after a new capture and false after SavePickupPhoto or a cleared capture.
		/// </summary>
		private bool _authorizedPickupImageChanged = false;

		/// <summary>
		/// An existing photo needs an exact "Yes" to retake; otherwise a spoken prompt starts the
		/// capture. A null result with the capture marked cleared empties the picture. A null
		/// result otherwise keeps the old one. A new image is shown stretched and focus moves to
		/// _tabOrder[7], the Close button.
		/// </summary>
		private void TakePicureOfAuthorizedPickup()
		{
			if (PictureBoxAuthorizedPickup.Image != null)
			{
				var resetResponse = PrineZoMain.Instance.PromptForResponse("Retake Picture", $"Retake picture of {_authorizedPickupFirstName} {_authorizedPickupLastName}?", "Yes", false, "", "No", false);
				if (resetResponse != "Yes") return;
			}
			else
			{
				FormVoiceSupport.Instance.Say(string.Format(Strings.Gen_Voice_TakePictureNamed, _authorizedPickupFirstName, _authorizedPickupLastName), true);
			}

			var image = FormTakePicture.Instance.ShowForCapture(this, PrineZo.Camera.CameraPhotoContext.Pickup());
			if (image == null && FormTakePicture.Instance.LastCaptureCleared)
			{
				_authorizedPickupImage = null;
				PictureBoxAuthorizedPickup.Image = null;
				_authorizedPickupImageChanged = false;
			}

			if (image != null)
			{
				_authorizedPickupImage = image;
				PictureBoxAuthorizedPickup.Image = _authorizedPickupImage;
				PictureBoxAuthorizedPickup.SizeMode = PictureBoxSizeMode.StretchImage;
				PictureBoxAuthorizedPickup.Visible = true;
				_authorizedPickupImageChanged = true;
				_lastFocusedControl = Utilities.Instance.SafeFocus(this, _tabOrder[7], _lastFocusedControl);
			}
		}

		private void ButtonTakePictureAuthorizedPickup_Click(object sender, EventArgs e) => TakePicureOfAuthorizedPickup();

		/// <summary>
		/// Requires names and valid contact details, then updates when a pickup ID is known and
		/// adds otherwise. On success it keeps the person on screen, selects it in both lists,
		/// shows Delete, resets the changed flag and sets the results that let Close return OK.
		/// </summary>
		private void ButtonSaveUpdateAuthorizedPickup_Click(object? sender, EventArgs e)
		{
			if (string.IsNullOrWhiteSpace(TextBoxAuthorizedPickupFirstName.Text) ||
				string.IsNullOrWhiteSpace(TextBoxAuthorizedPickupLastName.Text))
			{
				PrineZoMain.Instance.PromptForResponse("Authorized Pickup", "Enter a first and last name.", "OK", false);
				return;
			}

			if (!_contact.TryValidate(out var contactError))
			{
				PrineZoMain.Instance.PromptForResponse("Authorized Pickup", contactError, "OK", false);
				return;
			}

			int existingId = SelectedAuthorizedPickupId > 0
				? SelectedAuthorizedPickupId
				: PickupIdFromComboItem(ComboBoxAllAuthorizedPickups.SelectedItem);
			bool saved = existingId > 0 ? UpdateAuthorizedPickup() : AddNewAuthorizedPerson();
			if (!saved)
				return;

			// Keep the edited person as the current form/selection (no form clear).
			_authorizedPickupFirstName = TextBoxAuthorizedPickupFirstName.Text.Trim();
			_authorizedPickupLastName = TextBoxAuthorizedPickupLastName.Text.Trim();
			SelectPickupListItem(ComboBoxAllAuthorizedPickups, SelectedAuthorizedPickupId);
			SelectPickupListItem(ComboBoxAuthorizedPickups, SelectedAuthorizedPickupId);
			ButtonAuthorizedPickupDelete.Visible = true;
			Utilities.Instance.ResetControlValueChangedFlag();
			UpdateAuthorizedPickupFields();
			SelectedAuthorizedPickupName = _authorizedPickupFirstName + " " + _authorizedPickupLastName;
			WasAuthorizedPickupSelected = true;
		}

        /// <summary>
        /// Wired to Load by InitializeComponent; it does nothing, and the work is done by the two
        /// Load handlers the constructor adds.
        /// </summary>
        private void FormAuthorizedPickups_Load(object? sender, EventArgs e)
        {
        }

		/// <summary>
		/// Shows Save and speaks a prompt only when a relationship and a child-list entry are
		/// chosen, the child fields, both names, phone and email are non-blank, and a photo exists;
		/// otherwise nothing changes.
		/// </summary>
		private void ComboBoxAuthorizedPickupRelationship_SelectedIndexChanged(object? sender, EventArgs e)
		{
			if (ComboBoxAuthorizedPickupRelationship.SelectedItem != null &&
				ComboBoxAuthorizedPickups.SelectedItem != null &&
				TextBoxChildFirstName.Text.Trim() != string.Empty &&
				TextBoxChildLastName.Text.Trim() != string.Empty &&
				TextBoxChildMatchingNumber.Text.Trim() != string.Empty &&
				TextBoxAuthorizedPickupFirstName.Text.Trim() != string.Empty &&
				TextBoxAuthorizedPickupLastName.Text.Trim() != string.Empty &&
				TextBoxAuthorizedPickupPhone.Text.Trim() != string.Empty &&
				TextBoxAuthorizedPickupEmail.Text.Trim() != string.Empty &&
				PictureBoxAuthorizedPickup.Image != null)
			{
				ButtonSaveUpdateAuthorizedPickup.Visible = true;
				FormVoiceSupport.Instance.Say(Strings.Gen_Voice_SaveOrUpdate);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout. The text box Tags are the field names TextBox_Enter speaks, and the
		/// relationship items are the values SelectRelationship matches against. The contact and
		/// controls cards start hidden until MoveToNext or ShowPickupSave reveals them. The
		/// zero-size, hidden _contact control is the helper the constructor attaches to the name
		/// and contact boxes.
		/// </summary>
		private void InitializeComponent()
		{
			RockBottomBar = new PrineZo.UI.RockBottomBar();
			label2 = new Label();
			_buttonLinkPerson = new PrineZo.UI.RockPillButton();
			_labelLinkedPerson = new Label();
			_contact = new PrineZo.CustomControls.PersonNameContactControl();
			ButtonAuthorizedPickupsHelp = new PrineZo.UI.RockPillButton();
			ButtonAuthorizedPickupsClose = new PrineZo.UI.RockPillButton();
			label1 = new Label();
			TextBoxMatchingNumber = new TextBox();
			ComboBoxAuthorizedPickups = new ComboBox();
			ButtonTakePictureAuthorizedPickup = new PrineZo.UI.RockPillButton();
			ComboBoxAllAuthorizedPickups = new ComboBox();
			ButtonCopyAuthorizedPickup = new PrineZo.UI.RockPillButton();
			label13 = new Label();
			PictureBoxAuthorizedPickup = new PictureBox();
			TextBoxAuthorizedPickupEmail = new TextBox();
			TextBoxAuthorizedPickupPhone = new TextBox();
			label11 = new Label();
			ButtonAuthorizedPickupDelete = new PrineZo.UI.RockPillButton();
			ButtonSaveUpdateAuthorizedPickup = new PrineZo.UI.RockPillButton();
			ButtonTabNext = new PrineZo.UI.RockPillButton();
			ButtonTabBack = new PrineZo.UI.RockPillButton();
			label6 = new Label();
			ButtonVirtualKeyboard = new PrineZo.UI.RockPillButton();
			ButtonAuthorizedPickupsClearForm = new PrineZo.UI.RockPillButton();
			GroupBoxAuthorizedPickupName = new PrineZo.UI.RockCardPanel();
			TextBoxAuthorizedPickupFirstName = new TextBox();
			TextBoxAuthorizedPickupPreferredName = new TextBox();
			label5 = new Label();
			TextBoxAuthorizedPickupLastName = new TextBox();
			label18 = new Label();
			label19 = new Label();
			GroupBoxAuthorizedPickupContact = new PrineZo.UI.RockCardPanel();
			GroupBoxAuthorizedPickupControls = new PrineZo.UI.RockCardPanel();
			GroupBoxAuthorizedPickupRelationship = new PrineZo.UI.RockCardPanel();
			TextBoxChildLastName = new TextBox();
			TextBoxChildFirstName = new TextBox();
			label3 = new Label();
			ComboBoxAuthorizedPickupRelationship = new ComboBox();
			LabelChildMatchingNumber = new Label();
			TextBoxChildMatchingNumber = new TextBox();
			((ISupportInitialize)PictureBoxAuthorizedPickup).BeginInit();
			GroupBoxAuthorizedPickupName.SuspendLayout();
			GroupBoxAuthorizedPickupContact.SuspendLayout();
			GroupBoxAuthorizedPickupControls.SuspendLayout();
			GroupBoxAuthorizedPickupRelationship.SuspendLayout();
			SuspendLayout();
			//
			// label2
			//
			label2.AutoSize = true;
			label2.Font = new Font("Segoe UI", 15.75f);
			label2.Location = new Point(317, 32);
			label2.Name = "label2";
			label2.Size = new Size(32, 30);
			label2.TabIndex = 237;
			label2.Text = Strings.AuthorizedPickups_label2_Text;
			//
			// ButtonAuthorizedPickupsHelp
			//
			ButtonAuthorizedPickupsHelp.BackColor = Color.WhiteSmoke;
			ButtonAuthorizedPickupsHelp.FlatAppearance.BorderSize = 0;
			ButtonAuthorizedPickupsHelp.FlatStyle = FlatStyle.Flat;
			ButtonAuthorizedPickupsHelp.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonAuthorizedPickupsHelp.ForeColor = Color.White;
			ButtonAuthorizedPickupsHelp.Location = new Point(1114, 12);
			ButtonAuthorizedPickupsHelp.Name = "ButtonAuthorizedPickupsHelp";
			ButtonAuthorizedPickupsHelp.CenterText = true;
			ButtonAuthorizedPickupsHelp.IsDanger = true;
			ButtonAuthorizedPickupsHelp.ForeColor = PrineZo.UI.RockTheme.Danger;
			ButtonAuthorizedPickupsHelp.AccessibleName = Strings.AuthorizedPickups_ButtonAuthorizedPickupsHelp_AccessibleName;
			ButtonAuthorizedPickupsHelp.TabStop = false;
			ButtonAuthorizedPickupsHelp.Text = Strings.AuthorizedPickups_ButtonAuthorizedPickupsHelp_Text;
			ButtonAuthorizedPickupsHelp.Size = new Size(120, 48);
			ButtonAuthorizedPickupsHelp.TabIndex = 238;
			ButtonAuthorizedPickupsHelp.UseVisualStyleBackColor = false;
			ButtonAuthorizedPickupsHelp.Click += new EventHandler(ButtonAuthorizedPickupsHelp_Click);
			//
			// ButtonAuthorizedPickupsClose
			//
			ButtonAuthorizedPickupsClose.BackColor = Color.WhiteSmoke;
			ButtonAuthorizedPickupsClose.FlatStyle = FlatStyle.Popup;
			ButtonAuthorizedPickupsClose.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonAuthorizedPickupsClose.ForeColor = Color.DimGray;
			ButtonAuthorizedPickupsClose.Location = new Point(1246, 12);
			ButtonAuthorizedPickupsClose.Name = "ButtonAuthorizedPickupsClose";
			ButtonAuthorizedPickupsClose.CenterText = true;
			ButtonAuthorizedPickupsClose.IsLight = true;
			ButtonAuthorizedPickupsClose.ForeColor = PrineZo.UI.RockTheme.Header;
			ButtonAuthorizedPickupsClose.Size = new Size(160, 48);
			ButtonAuthorizedPickupsClose.TabIndex = 237;
			ButtonAuthorizedPickupsClose.Text = Strings.AuthorizedPickups_ButtonAuthorizedPickupsClose_Text;
			ButtonAuthorizedPickupsClose.UseVisualStyleBackColor = false;
			ButtonAuthorizedPickupsClose.Click += new EventHandler(ButtonClose_Click);
			//
			// label1
			//
			label1.AutoSize = true;
			label1.Font = new Font("Segoe UI", 15.75f);
			label1.Location = new Point(33, 104);
			label1.Name = "label1";
			label1.Size = new Size(166, 25);
			label1.TabIndex = 245;
			label1.Text = Strings.AuthorizedPickups_label1_Text;
			//
			// TextBoxMatchingNumber
			//
			TextBoxMatchingNumber.Enabled = false;
			TextBoxMatchingNumber.Font = new Font("Segoe UI", 18f, FontStyle.Bold);
			TextBoxMatchingNumber.Location = new Point(33, 132);
			TextBoxMatchingNumber.Name = "TextBoxMatchingNumber";
			TextBoxMatchingNumber.Size = new Size(166, 39);
			TextBoxMatchingNumber.TabIndex = 244;
			TextBoxMatchingNumber.TextAlign = HorizontalAlignment.Center;
			//
			// ComboBoxAuthorizedPickups
			//
			ComboBoxAuthorizedPickups.Font = new Font("Segoe UI", 20f);
			ComboBoxAuthorizedPickups.FormattingEnabled = true;
			ComboBoxAuthorizedPickups.Location = new Point(428, 106);
			ComboBoxAuthorizedPickups.Name = "ComboBoxAuthorizedPickups";
			ComboBoxAuthorizedPickups.Size = new Size(318, 45);
			ComboBoxAuthorizedPickups.TabIndex = 237;
			//
			// ButtonTakePictureAuthorizedPickup
			//
			ButtonTakePictureAuthorizedPickup.BackColor = Color.DimGray;
			ButtonTakePictureAuthorizedPickup.FlatStyle = FlatStyle.Popup;
			ButtonTakePictureAuthorizedPickup.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonTakePictureAuthorizedPickup.ForeColor = Color.DimGray;
			ButtonTakePictureAuthorizedPickup.Location = new Point(10, 365);
			ButtonTakePictureAuthorizedPickup.Name = "ButtonTakePictureAuthorizedPickup";
			ButtonTakePictureAuthorizedPickup.CenterText = true;
			ButtonTakePictureAuthorizedPickup.IsLight = true;
			ButtonTakePictureAuthorizedPickup.ForeColor = PrineZo.UI.RockTheme.Header;
			ButtonTakePictureAuthorizedPickup.Size = new Size(280, 48);
			ButtonTakePictureAuthorizedPickup.TabIndex = 7;
			ButtonTakePictureAuthorizedPickup.Text = Strings.AuthorizedPickups_ButtonTakePictureAuthorizedPickup_Text;
			ButtonTakePictureAuthorizedPickup.UseVisualStyleBackColor = false;
			ButtonTakePictureAuthorizedPickup.Click += new EventHandler(ButtonTakePictureAuthorizedPickup_Click);
			//
			// ComboBoxAllAuthorizedPickups
			//
			ComboBoxAllAuthorizedPickups.Font = new Font("Segoe UI", 20f);
			ComboBoxAllAuthorizedPickups.FormattingEnabled = true;
			ComboBoxAllAuthorizedPickups.Location = new Point(836, 106);
			ComboBoxAllAuthorizedPickups.Name = "ComboBoxAllAuthorizedPickups";
			ComboBoxAllAuthorizedPickups.Size = new Size(327, 45);
			ComboBoxAllAuthorizedPickups.TabIndex = 241;
			//
			// ButtonCopyAuthorizedPickup
			//
			ButtonCopyAuthorizedPickup.BackColor = Color.WhiteSmoke;
			ButtonCopyAuthorizedPickup.FlatAppearance.BorderSize = 0;
			ButtonCopyAuthorizedPickup.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonCopyAuthorizedPickup.ForeColor = Color.White;
			ButtonCopyAuthorizedPickup.Location = new Point(752, 92);
			ButtonCopyAuthorizedPickup.Name = "ButtonCopyAuthorizedPickup";
			ButtonCopyAuthorizedPickup.CenterText = true;
			ButtonCopyAuthorizedPickup.IsLight = true;
			ButtonCopyAuthorizedPickup.ForeColor = PrineZo.UI.RockTheme.Header;
			ButtonCopyAuthorizedPickup.Text = Strings.AuthorizedPickups_ButtonCopyAuthorizedPickup_Text;
			ButtonCopyAuthorizedPickup.Size = new Size(120, 48);
			ButtonCopyAuthorizedPickup.TabIndex = 242;
			ButtonCopyAuthorizedPickup.UseVisualStyleBackColor = false;
			ButtonCopyAuthorizedPickup.Click += new EventHandler(ButtonCopyAuthorizedPickup_Click);
			//
			// label13
			//
			label13.AutoSize = true;
			label13.Font = new Font("Segoe UI", 15.75f);
			label13.Location = new Point(310, 51);
			label13.Name = "label13";
			label13.Size = new Size(63, 30);
			label13.TabIndex = 6;
			label13.Text = Strings.AuthorizedPickups_label13_Text;
			//
			// PictureBoxAuthorizedPickup
			//
			PictureBoxAuthorizedPickup.BorderStyle = BorderStyle.Fixed3D;
			PictureBoxAuthorizedPickup.Location = new Point(11, 185);
			PictureBoxAuthorizedPickup.Name = "PictureBoxAuthorizedPickup";
			PictureBoxAuthorizedPickup.Size = new Size(223, 174);
			PictureBoxAuthorizedPickup.SizeMode = PictureBoxSizeMode.Zoom;
			PictureBoxAuthorizedPickup.TabIndex = 140;
			PictureBoxAuthorizedPickup.TabStop = false;
			//
			// TextBoxAuthorizedPickupEmail
			//
			TextBoxAuthorizedPickupEmail.Font = new Font("Segoe UI", 20f);
			TextBoxAuthorizedPickupEmail.Location = new Point(379, 42);
			TextBoxAuthorizedPickupEmail.Name = "TextBoxAuthorizedPickupEmail";
			TextBoxAuthorizedPickupEmail.Size = new Size(325, 43);
			TextBoxAuthorizedPickupEmail.TabIndex = 3;
			TextBoxAuthorizedPickupEmail.Tag = "email";
			TextBoxAuthorizedPickupEmail.TextChanged += new EventHandler(TextBox_TextChanged);
			TextBoxAuthorizedPickupEmail.Enter += new EventHandler(TextBox_Enter);
			TextBoxAuthorizedPickupEmail.Leave += new EventHandler(TextBox_Leave);
			//
			// TextBoxAuthorizedPickupPhone
			//
			TextBoxAuthorizedPickupPhone.Font = new Font("Segoe UI", 20f);
			TextBoxAuthorizedPickupPhone.Location = new Point(92, 42);
			TextBoxAuthorizedPickupPhone.Name = "TextBoxAuthorizedPickupPhone";
			TextBoxAuthorizedPickupPhone.Size = new Size(205, 43);
			TextBoxAuthorizedPickupPhone.TabIndex = 2;
			TextBoxAuthorizedPickupPhone.Tag = "phone number";
			TextBoxAuthorizedPickupPhone.TextChanged += new EventHandler(TextBox_TextChanged);
			TextBoxAuthorizedPickupPhone.Enter += new EventHandler(TextBox_Enter);
			TextBoxAuthorizedPickupPhone.Leave += new EventHandler(TextBox_Leave);
			//
			// label11
			//
			label11.AutoSize = true;
			label11.Font = new Font("Segoe UI", 15.75f);
			label11.Location = new Point(13, 51);
			label11.Name = "label11";
			label11.Size = new Size(72, 30);
			label11.TabIndex = 0;
			label11.Text = Strings.AuthorizedPickups_label11_Text;
			//
			// ButtonAuthorizedPickupDelete
			//
			ButtonAuthorizedPickupDelete.BackColor = Color.NavajoWhite;
			ButtonAuthorizedPickupDelete.FlatAppearance.MouseDownBackColor = Color.Black;
			ButtonAuthorizedPickupDelete.FlatStyle = FlatStyle.Popup;
			ButtonAuthorizedPickupDelete.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonAuthorizedPickupDelete.ForeColor = Color.Yellow;
			ButtonAuthorizedPickupDelete.Location = new Point(718, 37);
			ButtonAuthorizedPickupDelete.Name = "ButtonAuthorizedPickupDelete";
			ButtonAuthorizedPickupDelete.CenterText = true;
			ButtonAuthorizedPickupDelete.IsDanger = true;
			ButtonAuthorizedPickupDelete.ForeColor = PrineZo.UI.RockTheme.Danger;
			ButtonAuthorizedPickupDelete.Size = new Size(200, 48);
			ButtonAuthorizedPickupDelete.TabIndex = 247;
			ButtonAuthorizedPickupDelete.TabStop = false;
			ButtonAuthorizedPickupDelete.Text = Strings.AuthorizedPickups_ButtonAuthorizedPickupDelete_Text;
			ButtonAuthorizedPickupDelete.UseVisualStyleBackColor = false;
			ButtonAuthorizedPickupDelete.Visible = false;
			ButtonAuthorizedPickupDelete.Click += new EventHandler(ButtonAuthorizedPickupDelete_Click);
			//
			// ButtonSaveUpdateAuthorizedPickup
			//
			ButtonSaveUpdateAuthorizedPickup.BackColor = Color.WhiteSmoke;
			ButtonSaveUpdateAuthorizedPickup.FlatStyle = FlatStyle.Popup;
			ButtonSaveUpdateAuthorizedPickup.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonSaveUpdateAuthorizedPickup.ForeColor = Color.White;
			// Under the Relationship card, left of the pickup lists, so "Save / Update Authorized Pickup" does not cover Relationship.
			ButtonSaveUpdateAuthorizedPickup.Location = new Point(12, 106);
			ButtonSaveUpdateAuthorizedPickup.Name = "ButtonSaveUpdateAuthorizedPickup";
			ButtonSaveUpdateAuthorizedPickup.CenterText = true;
			ButtonSaveUpdateAuthorizedPickup.IsPrimary = true;
			ButtonSaveUpdateAuthorizedPickup.ForeColor = Color.White;
			ButtonSaveUpdateAuthorizedPickup.Size = new Size(340, 48);
			ButtonSaveUpdateAuthorizedPickup.TabIndex = 153;
			ButtonSaveUpdateAuthorizedPickup.Text = Strings.AuthorizedPickups_ButtonSaveUpdateAuthorizedPickup_Text;
			ButtonSaveUpdateAuthorizedPickup.UseVisualStyleBackColor = false;
			ButtonSaveUpdateAuthorizedPickup.Visible = false;
			ButtonSaveUpdateAuthorizedPickup.Click += new EventHandler(ButtonSaveUpdateAuthorizedPickup_Click);
			//
			// ButtonTabNext
			//
			ButtonTabNext.BackColor = Color.WhiteSmoke;
			ButtonTabNext.FlatStyle = FlatStyle.Popup;
			ButtonTabNext.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonTabNext.ForeColor = Color.Black;
			ButtonTabNext.Location = new Point(1280, 117);
			ButtonTabNext.Name = "ButtonTabNext";
			ButtonTabNext.CenterText = true;
			ButtonTabNext.IsLight = true;
			ButtonTabNext.ForeColor = PrineZo.UI.RockTheme.Header;
			ButtonTabNext.Text = Strings.AuthorizedPickups_ButtonTabNext_Text;
			ButtonTabNext.Size = new Size(120, 48);
			ButtonTabNext.TabIndex = 253;
			ButtonTabNext.TabStop = false;
			ButtonTabNext.UseVisualStyleBackColor = false;
			ButtonTabNext.Click += new EventHandler(ButtonTabNext_Click);
			//
			// ButtonTabBack
			//
			ButtonTabBack.BackColor = Color.WhiteSmoke;
			ButtonTabBack.FlatStyle = FlatStyle.Popup;
			ButtonTabBack.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonTabBack.ForeColor = Color.Black;
			ButtonTabBack.Location = new Point(1148, 117);
			ButtonTabBack.Name = "ButtonTabBack";
			ButtonTabBack.CenterText = true;
			ButtonTabBack.IsLight = true;
			ButtonTabBack.ForeColor = PrineZo.UI.RockTheme.Header;
			ButtonTabBack.Text = Strings.AuthorizedPickups_ButtonTabBack_Text;
			ButtonTabBack.Size = new Size(120, 48);
			ButtonTabBack.TabIndex = 252;
			ButtonTabBack.TabStop = false;
			ButtonTabBack.UseVisualStyleBackColor = false;
			ButtonTabBack.Click += new EventHandler(ButtonTabBack_Click);
			//
			// label6
			//
			label6.AutoSize = true;
			label6.Font = new Font("Segoe UI", 20f, FontStyle.Bold);
			label6.Location = new Point(12, 4);
			label6.Name = "label6";
			label6.Size = new Size(265, 37);
			label6.TabIndex = 250;
			label6.Text = Strings.AuthorizedPickups_label6_Text;
			label6.Visible = false;
			//
			// ButtonVirtualKeyboard
			//
			ButtonVirtualKeyboard.BackColor = Color.WhiteSmoke;
			ButtonVirtualKeyboard.FlatStyle = FlatStyle.Popup;
			ButtonVirtualKeyboard.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonVirtualKeyboard.ForeColor = Color.White;
			ButtonVirtualKeyboard.Location = new Point(1130, 46);
			ButtonVirtualKeyboard.Name = "ButtonVirtualKeyboard";
			ButtonVirtualKeyboard.CenterText = true;
			ButtonVirtualKeyboard.IsLight = true;
			ButtonVirtualKeyboard.ForeColor = PrineZo.UI.RockTheme.Header;
			ButtonVirtualKeyboard.Size = new Size(280, 48);
			ButtonVirtualKeyboard.TabIndex = 251;
			ButtonVirtualKeyboard.TabStop = false;
			ButtonVirtualKeyboard.Text = Strings.AuthorizedPickups_ButtonVirtualKeyboard_Text;
			ButtonVirtualKeyboard.UseVisualStyleBackColor = false;
			ButtonVirtualKeyboard.Click += new EventHandler(ButtonVirtualKeyboard_Click);
			//
			// ButtonAuthorizedPickupsClearForm
			//
			ButtonAuthorizedPickupsClearForm.BackColor = Color.WhiteSmoke;
			ButtonAuthorizedPickupsClearForm.FlatStyle = FlatStyle.Popup;
			ButtonAuthorizedPickupsClearForm.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonAuthorizedPickupsClearForm.ForeColor = Color.White;
			ButtonAuthorizedPickupsClearForm.Location = new Point(12, 44);
			ButtonAuthorizedPickupsClearForm.Name = "ButtonAuthorizedPickupsClearForm";
			ButtonAuthorizedPickupsClearForm.CenterText = true;
			ButtonAuthorizedPickupsClearForm.IsLight = true;
			ButtonAuthorizedPickupsClearForm.ForeColor = PrineZo.UI.RockTheme.Header;
			ButtonAuthorizedPickupsClearForm.Size = new Size(200, 48);
			ButtonAuthorizedPickupsClearForm.TabIndex = 249;
			ButtonAuthorizedPickupsClearForm.Text = Strings.AuthorizedPickups_ButtonAuthorizedPickupsClearForm_Text;
			ButtonAuthorizedPickupsClearForm.UseVisualStyleBackColor = false;
			ButtonAuthorizedPickupsClearForm.Click += new EventHandler(ButtonAuthorizedPickupsClearForm_Click);
			//
			// GroupBoxAuthorizedPickupName
			//
			GroupBoxAuthorizedPickupName.Controls.Add(TextBoxAuthorizedPickupFirstName);
			GroupBoxAuthorizedPickupName.Controls.Add(TextBoxAuthorizedPickupPreferredName);
			GroupBoxAuthorizedPickupName.Controls.Add(label5);
			GroupBoxAuthorizedPickupName.Controls.Add(TextBoxAuthorizedPickupLastName);
			GroupBoxAuthorizedPickupName.Controls.Add(label18);
			GroupBoxAuthorizedPickupName.Controls.Add(label19);
			GroupBoxAuthorizedPickupName.Font = new Font("Segoe UI", 20f);
			GroupBoxAuthorizedPickupName.Location = new Point(241, 26);
			GroupBoxAuthorizedPickupName.Name = "GroupBoxAuthorizedPickupName";
			GroupBoxAuthorizedPickupName.Size = new Size(924, 116);
			GroupBoxAuthorizedPickupName.TabIndex = 248;
			GroupBoxAuthorizedPickupName.TabStop = false;
			GroupBoxAuthorizedPickupName.Title = Strings.AuthorizedPickups_GroupBoxAuthorizedPickupName_Title;
			GroupBoxAuthorizedPickupName.CompactTitle = true;
			//
			// TextBoxAuthorizedPickupFirstName
			//
			TextBoxAuthorizedPickupFirstName.Font = new Font("Segoe UI", 20f);
			TextBoxAuthorizedPickupFirstName.Location = new Point(6, 62);
			TextBoxAuthorizedPickupFirstName.Name = "TextBoxAuthorizedPickupFirstName";
			TextBoxAuthorizedPickupFirstName.Size = new Size(283, 40);
			TextBoxAuthorizedPickupFirstName.TabIndex = 0;
			TextBoxAuthorizedPickupFirstName.Tag = "authorized pickups first name";
			TextBoxAuthorizedPickupFirstName.TextChanged += new EventHandler(TextBox_TextChanged);
			TextBoxAuthorizedPickupFirstName.Enter += new EventHandler(TextBox_Enter);
			TextBoxAuthorizedPickupFirstName.Leave += new EventHandler(TextBox_Leave);
			//
			// TextBoxAuthorizedPickupPreferredName
			//
			TextBoxAuthorizedPickupPreferredName.Font = new Font("Segoe UI", 20f);
			TextBoxAuthorizedPickupPreferredName.Location = new Point(640, 62);
			TextBoxAuthorizedPickupPreferredName.Name = "TextBoxAuthorizedPickupPreferredName";
			TextBoxAuthorizedPickupPreferredName.Size = new Size(266, 40);
			TextBoxAuthorizedPickupPreferredName.TabIndex = 2;
			TextBoxAuthorizedPickupPreferredName.Tag = "preferred or nickname";
			TextBoxAuthorizedPickupPreferredName.Visible = true;
			TextBoxAuthorizedPickupPreferredName.TextChanged += new EventHandler(TextBox_TextChanged);
			TextBoxAuthorizedPickupPreferredName.Enter += new EventHandler(TextBox_Enter);
			TextBoxAuthorizedPickupPreferredName.Leave += new EventHandler(TextBox_Leave);
			//
			// label5
			//
			label5.AutoSize = true;
			label5.Font = new Font("Segoe UI", 15.75f);
			label5.Location = new Point(640, 32);
			label5.Name = "label5";
			label5.Size = new Size(222, 30);
			label5.TabIndex = 21;
			label5.Text = Strings.AuthorizedPickups_label5_Text;
			//
			// TextBoxAuthorizedPickupLastName
			//
			TextBoxAuthorizedPickupLastName.Font = new Font("Segoe UI", 20f);
			TextBoxAuthorizedPickupLastName.Location = new Point(295, 62);
			TextBoxAuthorizedPickupLastName.Name = "TextBoxAuthorizedPickupLastName";
			TextBoxAuthorizedPickupLastName.Size = new Size(330, 40);
			TextBoxAuthorizedPickupLastName.TabIndex = 1;
			TextBoxAuthorizedPickupLastName.Tag = " last name";
			TextBoxAuthorizedPickupLastName.TextChanged += new EventHandler(TextBox_TextChanged);
			TextBoxAuthorizedPickupLastName.Enter += new EventHandler(TextBox_Enter);
			TextBoxAuthorizedPickupLastName.Leave += new EventHandler(TextBox_Leave);
			//
			// label18
			//
			label18.AutoSize = true;
			label18.Font = new Font("Segoe UI", 15.75f);
			label18.Location = new Point(6, 32);
			label18.Name = "label18";
			label18.Size = new Size(60, 30);
			label18.TabIndex = 17;
			label18.Text = Strings.AuthorizedPickups_label18_Text;
			//
			// label19
			//
			label19.AutoSize = true;
			label19.Font = new Font("Segoe UI", 15.75f);
			label19.Location = new Point(295, 32);
			label19.Name = "label19";
			label19.Size = new Size(59, 30);
			label19.TabIndex = 19;
			label19.Text = Strings.AuthorizedPickups_label19_Text;
			//
			// GroupBoxAuthorizedPickupContact
			//
			GroupBoxAuthorizedPickupContact.Controls.Add(TextBoxAuthorizedPickupEmail);
			GroupBoxAuthorizedPickupContact.Controls.Add(label13);
			GroupBoxAuthorizedPickupContact.Controls.Add(TextBoxAuthorizedPickupPhone);
			GroupBoxAuthorizedPickupContact.Controls.Add(label11);
			GroupBoxAuthorizedPickupContact.Controls.Add(ButtonAuthorizedPickupDelete);
			GroupBoxAuthorizedPickupContact.Font = new Font("Segoe UI", 20f);
			GroupBoxAuthorizedPickupContact.Location = new Point(241, 143);
			GroupBoxAuthorizedPickupContact.Name = "GroupBoxAuthorizedPickupContact";
			GroupBoxAuthorizedPickupContact.Size = new Size(924, 111);
			GroupBoxAuthorizedPickupContact.TabIndex = 254;
			GroupBoxAuthorizedPickupContact.TabStop = false;
			GroupBoxAuthorizedPickupContact.Title = Strings.AuthorizedPickups_GroupBoxAuthorizedPickupContact_Title;
			GroupBoxAuthorizedPickupContact.CompactTitle = true;
			GroupBoxAuthorizedPickupContact.Visible = false;
			//
			// GroupBoxAuthorizedPickupControls
			//
			GroupBoxAuthorizedPickupControls.Controls.Add(GroupBoxAuthorizedPickupRelationship);
			GroupBoxAuthorizedPickupControls.Controls.Add(ButtonSaveUpdateAuthorizedPickup);
			GroupBoxAuthorizedPickupControls.Controls.Add(ButtonCopyAuthorizedPickup);
			GroupBoxAuthorizedPickupControls.Controls.Add(ComboBoxAllAuthorizedPickups);
			GroupBoxAuthorizedPickupControls.Controls.Add(ComboBoxAuthorizedPickups);
			GroupBoxAuthorizedPickupControls.Font = new Font("Segoe UI", 20f);
			GroupBoxAuthorizedPickupControls.Location = new Point(241, 260);
			GroupBoxAuthorizedPickupControls.Name = "GroupBoxAuthorizedPickupControls";
			GroupBoxAuthorizedPickupControls.Size = new Size(1169, 172);
			GroupBoxAuthorizedPickupControls.TabIndex = 255;
			GroupBoxAuthorizedPickupControls.TabStop = false;
			GroupBoxAuthorizedPickupControls.Title = Strings.AuthorizedPickups_GroupBoxAuthorizedPickupControls_Title;
			GroupBoxAuthorizedPickupControls.CompactTitle = true;
			GroupBoxAuthorizedPickupControls.Visible = false;
			//
			// GroupBoxAuthorizedPickupRelationship
			//
			GroupBoxAuthorizedPickupRelationship.Controls.Add(TextBoxChildLastName);
			GroupBoxAuthorizedPickupRelationship.Controls.Add(TextBoxChildFirstName);
			GroupBoxAuthorizedPickupRelationship.Controls.Add(label3);
			GroupBoxAuthorizedPickupRelationship.Controls.Add(ComboBoxAuthorizedPickupRelationship);
			GroupBoxAuthorizedPickupRelationship.Controls.Add(label2);
			GroupBoxAuthorizedPickupRelationship.Location = new Point(355, 20);
			GroupBoxAuthorizedPickupRelationship.Name = "GroupBoxAuthorizedPickupRelationship";
			GroupBoxAuthorizedPickupRelationship.Size = new Size(807, 72);
			GroupBoxAuthorizedPickupRelationship.TabIndex = 252;
			GroupBoxAuthorizedPickupRelationship.TabStop = false;
			GroupBoxAuthorizedPickupRelationship.Enter += new EventHandler(GroupBoxAuthorizedPickupRelationship_Enter);
			GroupBoxAuthorizedPickupRelationship.Leave += new EventHandler(GroupBoxAuthorizedPickupRelationship_Leave);
			//
			// TextBoxChildLastName
			//
			TextBoxChildLastName.Enabled = false;
			TextBoxChildLastName.Font = new Font("Segoe UI", 20f);
			TextBoxChildLastName.Location = new Point(567, 23);
			TextBoxChildLastName.Name = "TextBoxChildLastName";
			TextBoxChildLastName.Size = new Size(234, 43);
			TextBoxChildLastName.TabIndex = 251;
			TextBoxChildLastName.Tag = "childs last name";
			//
			// TextBoxChildFirstName
			//
			TextBoxChildFirstName.Enabled = false;
			TextBoxChildFirstName.Font = new Font("Segoe UI", 20f);
			TextBoxChildFirstName.Location = new Point(352, 24);
			TextBoxChildFirstName.Name = "TextBoxChildFirstName";
			TextBoxChildFirstName.Size = new Size(209, 43);
			TextBoxChildFirstName.TabIndex = 250;
			TextBoxChildFirstName.Tag = "childs first name";
			//
			// label3
			//
			label3.AutoSize = true;
			label3.Font = new Font("Segoe UI", 15.75f);
			label3.Location = new Point(6, 36);
			label3.Name = "label3";
			label3.Size = new Size(115, 25);
			label3.TabIndex = 248;
			label3.Text = Strings.AuthorizedPickups_label3_Text;
			//
			// ComboBoxAuthorizedPickupRelationship
			//
			ComboBoxAuthorizedPickupRelationship.Font = new Font("Segoe UI", 20f);
			ComboBoxAuthorizedPickupRelationship.FormattingEnabled = true;
			ComboBoxAuthorizedPickupRelationship.Items.AddRange(new object[] { "Mother", "Father", "Sister", "Brother", "Grandmother", "Grandfather", "Family Friend", "Other" });
			ComboBoxAuthorizedPickupRelationship.Location = new Point(127, 27);
			ComboBoxAuthorizedPickupRelationship.Name = "ComboBoxAuthorizedPickupRelationship";
			ComboBoxAuthorizedPickupRelationship.Size = new Size(185, 45);
			ComboBoxAuthorizedPickupRelationship.TabIndex = 249;
			ComboBoxAuthorizedPickupRelationship.Tag = "relationship to child";
			ComboBoxAuthorizedPickupRelationship.SelectedIndexChanged += new EventHandler(ComboBoxAuthorizedPickupRelationship_SelectedIndexChanged);
			//
			// LabelChildMatchingNumber
			//
			LabelChildMatchingNumber.AutoSize = true;
			LabelChildMatchingNumber.Font = new Font("Segoe UI", 15.75f);
			LabelChildMatchingNumber.Visible = false;
			LabelChildMatchingNumber.Location = new Point(1203, 203);
			LabelChildMatchingNumber.Name = "LabelChildMatchingNumber";
			LabelChildMatchingNumber.Size = new Size(166, 25);
			LabelChildMatchingNumber.TabIndex = 257;
			LabelChildMatchingNumber.Text = Strings.AuthorizedPickups_LabelChildMatchingNumber_Text;
			//
			// TextBoxChildMatchingNumber
			//
			TextBoxChildMatchingNumber.Enabled = false;
			TextBoxChildMatchingNumber.Font = new Font("Segoe UI", 18f, FontStyle.Bold);
			TextBoxChildMatchingNumber.Location = new Point(1203, 228);
			TextBoxChildMatchingNumber.Name = "TextBoxChildMatchingNumber";
			TextBoxChildMatchingNumber.Size = new Size(166, 39);
			TextBoxChildMatchingNumber.TabIndex = 256;
			TextBoxChildMatchingNumber.TextAlign = HorizontalAlignment.Center;
			TextBoxChildMatchingNumber.Visible = false;
			//
			// _buttonLinkPerson
			//
			_buttonLinkPerson.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
			_buttonLinkPerson.Location = new Point(12, 424);
			_buttonLinkPerson.Name = "_buttonLinkPerson";
			_buttonLinkPerson.CenterText = true;
			_buttonLinkPerson.IsLight = true;
			_buttonLinkPerson.ForeColor = PrineZo.UI.RockTheme.Header;
			_buttonLinkPerson.Size = new Size(200, 48);
			_buttonLinkPerson.Text = Strings.AuthorizedPickups__buttonLinkPerson_Text;
			_buttonLinkPerson.UseVisualStyleBackColor = true;
			_buttonLinkPerson.Click += new EventHandler(ButtonLinkPickupToPerson_Click);
			//
			// _labelLinkedPerson
			//
			_labelLinkedPerson.Font = new Font("Segoe UI", 16f);
			_labelLinkedPerson.Location = new Point(224, 432);
			_labelLinkedPerson.Name = "_labelLinkedPerson";
			_labelLinkedPerson.Size = new Size(520, 32);
			_labelLinkedPerson.Text = Strings.AuthorizedPickups__labelLinkedPerson_Text;
			//
			// _contact
			//
			_contact.Location = new Point(0, 0);
			_contact.Name = "_contact";
			_contact.ShowPreferred = false;
			_contact.Size = new Size(0, 0);
			_contact.TabStop = false;
			_contact.Visible = false;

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
			RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
			RockHeaderBar.Controls.Add(LabelBrand);
			RockHeaderBar.Controls.Add(LabelPageTitle);
			RockHeaderBar.Dock = DockStyle.Top;
			RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
			RockHeaderBar.Location = new Point(0, 0);
			RockHeaderBar.Name = "RockHeaderBar";
			RockHeaderBar.Size = new Size(1422, 64);
			RockHeaderBar.TabIndex = 0;
			//
			// LabelBrand
			//
			LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
			LabelBrand.Font = new Font("Segoe UI Semibold", 16f, FontStyle.Regular, GraphicsUnit.Point, 0);
			LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
			LabelBrand.Location = new Point(20, 16);
			LabelBrand.Name = "LabelBrand";
			LabelBrand.Size = new Size(220, 32);
			LabelBrand.TabIndex = 0;
			LabelBrand.Text = Strings.AuthorizedPickups_LabelBrand_Text;
			LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
			//
			// LabelPageTitle
			//
			LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
			LabelPageTitle.Font = new Font("Segoe UI Semibold", 20f, FontStyle.Regular, GraphicsUnit.Point, 0);
			LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
			LabelPageTitle.Location = new Point(250, 12);
			LabelPageTitle.Name = "LabelPageTitle";
			LabelPageTitle.Size = new Size(1152, 40);
			LabelPageTitle.TabIndex = 1;
			LabelPageTitle.Text = Strings.AuthorizedPickups_LabelPageTitle_Text;
			LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
			//
			// PanelBody
			//
			PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
			PanelBody.Dock = DockStyle.Fill;
			PanelBody.Location = new Point(0, 64);
			PanelBody.Name = "PanelBody";
			PanelBody.Size = new Size(1422, 517);
			PanelBody.TabIndex = 1;
			//
			// RockBottomBar
			//
			RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
			RockBottomBar.Dock = DockStyle.Bottom;
			RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
			RockBottomBar.Location = new Point(0, 581);
			RockBottomBar.Name = "RockBottomBar";
			RockBottomBar.Controls.Add(ButtonAuthorizedPickupsClose);
			RockBottomBar.Controls.Add(ButtonAuthorizedPickupsHelp);
			RockBottomBar.Size = new Size(1422, 72);
			RockBottomBar.TabIndex = 2;
			//
			// FormAuthorizedPickups
			//
			AutoScaleDimensions = new SizeF(96f, 96f);
			AutoScaleMode = AutoScaleMode.Dpi;
			BackColor = PrineZo.UI.RockTheme.Page;
			ClientSize = new Size(1422, 653);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ShowIcon = false;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			PanelBody.Controls.Add(_buttonLinkPerson);
			PanelBody.Controls.Add(_labelLinkedPerson);
			PanelBody.Controls.Add(_contact);
			PanelBody.Controls.Add(LabelChildMatchingNumber);
			PanelBody.Controls.Add(TextBoxChildMatchingNumber);
			PanelBody.Controls.Add(GroupBoxAuthorizedPickupControls);
			PanelBody.Controls.Add(GroupBoxAuthorizedPickupContact);
			PanelBody.Controls.Add(ButtonTabNext);
			PanelBody.Controls.Add(ButtonTabBack);
			PanelBody.Controls.Add(label6);
			PanelBody.Controls.Add(TextBoxMatchingNumber);
			PanelBody.Controls.Add(label1);
			PanelBody.Controls.Add(ButtonVirtualKeyboard);
			PanelBody.Controls.Add(ButtonAuthorizedPickupsClearForm);
			PanelBody.Controls.Add(GroupBoxAuthorizedPickupName);
			PanelBody.Controls.Add(PictureBoxAuthorizedPickup);
			PanelBody.Controls.Add(ButtonTakePictureAuthorizedPickup);
			Controls.Add(PanelBody);
			Controls.Add(RockBottomBar);
			Controls.Add(RockHeaderBar);
			ActiveControl = TextBoxAuthorizedPickupFirstName;
			Name = "FormAuthorizedPickups";
			Text = Strings.AuthorizedPickups_Form_Text;
			Load += new EventHandler(FormAuthorizedPickups_Load);
			((ISupportInitialize)PictureBoxAuthorizedPickup).EndInit();
			GroupBoxAuthorizedPickupName.ResumeLayout(false);
			GroupBoxAuthorizedPickupName.PerformLayout();
			GroupBoxAuthorizedPickupContact.ResumeLayout(false);
			GroupBoxAuthorizedPickupContact.PerformLayout();
			GroupBoxAuthorizedPickupControls.ResumeLayout(false);
			GroupBoxAuthorizedPickupRelationship.ResumeLayout(false);
			GroupBoxAuthorizedPickupRelationship.PerformLayout();
			RockHeaderBar.ResumeLayout(false);
			PanelBody.ResumeLayout(false);
			RockBottomBar.ResumeLayout(false);
			PanelBody.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
