/*
 * Runs the People screen: it wires the input controls on load, reads the people directory in the
 * background and shows it in a filtered "everyone" combo, keeps the member, prospect and
 * unconfirmed toggles mutually exclusive, handles field enter and leave, and closes the screen.
 * Load builds _tabOrder and hooks the handlers. Each time the form becomes visible,
 * ReloadDirectoryAsync runs unless UsePrepared has already bound a directory. BindDirectory copies
 * the result into fields and calls FillEveryoneList, which keeps _shown index-aligned with the
 * combo items. The guard flags _refreshingEveryone and _syncCategory, the load generation counter
 * and _lastFocusedControl are shared across these methods.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Windows.Forms;
using static PrineZo.FamilyDatabase;
using static PrineZo.PeopleDatabase;
using PrineZo.CustomControls;
using PrineZo.Database;
using PrineZo.UI;

namespace PrineZo.Forms;

public partial class FormPeople : Form
{
    private void MainForm_Load(object sender, EventArgs e)
    {
        // Clearing first means the list holds exactly these controls if Load ever runs again.
        _tabOrder.Clear();
        _tabOrder.AddRange(new Control[]
        {
            TextBoxPersonFirstName, TextBoxPersonLastName, TextBoxPersonPreferredName, TextBoxPersonPhone,
            TextBoxPersonEmail, TextBoxPersonStreetAddress, TextBoxPersonAptNum, TextBoxPersonCity,
            ComboBoxPersonStateRegion, TextBoxPersonZipCode, ComboBoxPersonCountry, TextBoxPersonComments,
            TextBoxWebsitePassword, TextBoxWebsitePasswordConfirm, CheckBoxRemoveWebsitePassword,
            CheckBoxChurchMember, ButtonPeopleSave, ButtonPeopleClose
        });
        // TabStop is turned off so Windows' own tab navigation never runs; Tab is caught in
        // PreviewKeyDown and routed through MoveToNext and MoveToPrevious instead. Removing the
        // handler before adding it keeps one subscription per control.
        foreach (Control control in _tabOrder)
        {
            if (control == null) continue;
            control.PreviewKeyDown -= InputControl_PreviewKeyDown;
            control.PreviewKeyDown += InputControl_PreviewKeyDown;
            control.TabStop = false;
        }
        ButtonTabNext.Click -= ButtonTabNext_Click;
        ButtonTabNext.Click += ButtonTabNext_Click;
        ButtonTabBack.Click -= ButtonTabBack_Click;
        ButtonTabBack.Click += ButtonTabBack_Click;
        _countryStateSelector.Initialize(ComboBoxPersonCountry, ComboBoxPersonStateRegion);
        // The comments box and both password boxes share the same TextChanged handler.
        TextBoxPersonComments.TextChanged += TextBoxPersonComments_TextChanged;
        TextBoxWebsitePassword.TextChanged += TextBoxPersonComments_TextChanged;
        TextBoxWebsitePasswordConfirm.TextChanged += TextBoxPersonComments_TextChanged;
        TextBoxPersonFirstName.TextChanged += PersonName_TextChanged;
        TextBoxPersonLastName.TextChanged += PersonName_TextChanged;
        TextBoxPersonLastName.Enter -= TextBox_Enter;
        TextBoxPersonLastName.Enter += TextBox_Enter;
        TextBoxPersonLastName.Leave -= TextBox_Leave;
        TextBoxPersonLastName.Leave += TextBox_Leave;
        ButtonVirtualKeyboard.Click -= ButtonVirtualKeyboard_Click;
        ButtonVirtualKeyboard.Click += ButtonVirtualKeyboard_Click;
        GroupBoxPersonContact.Visible = true;
        GroupBoxPhysicalAddress.Visible = true;
        ComboBoxPersonCountry.Enabled = true;
        ComboBoxPersonStateRegion.Enabled = true;
        InstallAddPersonWindow();
        InstallSpousePicker();
        OptionalDatePicker.Attach(_birthDate);
        _contact.ShowMatchesOver(_householdPick);
        InstallPersonPick();
        ClearForm();
        Utilities.Instance.PreventCompactModeAutoHide();
        ApplyActionButtons();
        InstallClassAgeBoard();
        // The ready flag is raised just before the two layout calls, so any check of it inside
        // them sees the screen as built.
        _peopleLayoutReady = true;
        FitPeopleToWorkingArea();
        ApplyPeopleScreenLayout();
        // Starts with focus on the first entry in the tab order, the first-name box.
        _lastFocusedControl = Utilities.Instance.SafeFocus(this, _tabOrder[0], _lastFocusedControl);
    }

    private async void FormPeople_VisibleChanged(object sender, EventArgs e)
    {
        // Only a showing counts, and not one that happens while the form is closing.
        if (!base.Visible || IsFormClosing) return;
        if (ScreenCheckSession.IsActive)
        {
            // During a screen check session, sample data fills the form and the directory is not
            // read.
            FillScreenCheckSample();
            ApplyActionButtons();
            return;
        }
        if (_skipNextVisibleRefresh)
        {
            // The skip flag set by UsePrepared is consumed by one showing only; the next showing
            // reloads as usual.
            _skipNextVisibleRefresh = false;
        }
        else
        {
            // ConfigureAwait(true) resumes on the UI thread, so the button and launcher updates
            // after it can touch controls.
            await ReloadDirectoryAsync().ConfigureAwait(true);
        }
        // The form may have been disposed while the load was awaited.
        if (IsDisposed) return;
        ApplyActionButtons();
        RefreshWelcomeLaunchers();
    }

    /// <summary>
    /// Binds a directory the caller already loaded and marks the next VisibleChanged to skip its
    /// own reload, so the list is not read twice.
    /// </summary>
    public void UsePrepared(PeopleDirectory directory)
    {
        _skipNextVisibleRefresh = true;
        BindDirectory(directory);
    }

    private async Task ReloadDirectoryAsync()
    {
        // Each call takes a new generation number. Say call A gets 5 and call B starts with 6
        // before A finishes: A then sees 5 != 6, drops its result and leaves the loading label up
        // until B binds its own result and hides it.
        int generation = ++_peopleLoadGeneration;
        SetPeopleLoading(true);
        try
        {
            // The database read runs on the thread pool so the UI stays responsive while it works.
            PeopleDirectory directory = await Task.Run(() => PeopleDirectory.Load()).ConfigureAwait(true);
            if (IsDisposed || generation != _peopleLoadGeneration) return;
            BindDirectory(directory);
        }
        catch (Exception ex)
        {
            // On failure the error is logged and the previously bound list stays as it was.
            SimpleFileLogger.LogError("Could not read the people list.", ex);
        }
        finally
        {
            if (!IsDisposed && generation == _peopleLoadGeneration) SetPeopleLoading(false);
        }
    }

    /// <summary>
    /// Shows or hides the screen's loading label outside the panel so it is never hidden with it.
    /// </summary>
    private void SetPeopleLoading(bool loading)
    {
        // The label is created lazily, and again if an earlier one was disposed.
        if (_peopleLoadingLabel == null || _peopleLoadingLabel.IsDisposed)
        {
            _peopleLoadingLabel = ScreenLoad.CreateStatusLabel("LabelPeopleLoading");
        }
        ScreenLoad.Show(this, PanelBody, _peopleLoadingLabel, loading, Strings.People_Loading);
    }

    /// <summary>
    /// Each part is replaced only when the directory supplies it, so a null part keeps the earlier
    /// value; missing categories fall back to an empty PeopleCategoryIds. Families and id sets are
    /// copied into new collections.
    /// </summary>
    private void BindDirectory(PeopleDirectory directory)
    {
        if (directory.Families != null) _familiesById = directory.Families.ToDictionary(pair => pair.Key, pair => pair.Value);
        if (directory.ActiveMemberIds != null) _activeMemberIds = new HashSet<int>(directory.ActiveMemberIds);
        if (directory.WebsiteSignInIds != null) _websiteSignInIds = new HashSet<int>(directory.WebsiteSignInIds);
        _categoryIds = directory.Categories ?? new PeopleCategoryIds();
        // The family lookup reads _familiesById when it is called and returns an empty string for
        // an id that isn't there.
        _everyone = PersonIdentity.WithPersonTies(
            new List<Person>(directory.People), delegate(int familyId)
            {
                Family family;
                return _familiesById != null && _familiesById.TryGetValue(familyId, out family)
                    ? family.FamilyName
                    : string.Empty;
            });
        // Refills the list while keeping the person currently being edited selected.
        FillEveryoneList(_currentPersonId);
    }

    #region "Everyone List"

    private void UpdateEveryoneList()
    {
        // Fire and forget; ReloadDirectoryAsync catches and logs its own failures.
        _ = ReloadDirectoryAsync();
    }

    private void OnSharedPeople(AppDataArea area)
    {
        if (area != AppDataArea.People || !Visible || IsDisposed) return;
        // When raised off the UI thread, the call is re-queued onto it, and the checks above run
        // again there.
        if (InvokeRequired) { BeginInvoke(new Action(() => OnSharedPeople(area))); return; }

        // A shared refresh reads the list again from the database and keeps the current person
        // selected. It is skipped while this person has unsaved edits, since reloading the person
        // would drop them; the save reloads the list.
        if (_isDirty) return;
        _ = ReloadDirectoryAsync();
    }

    /// <summary>
    /// Rebuilds the everyone list and its parallel person list together, then selects the
    /// person whose id is <paramref name="keepId"/> (or clears the selection when it is 0 or not
    /// in the list). Because there is only this one parallel list, every caller shares exactly
    /// the same index mapping, and the list is id-bound rather than label-bound so duplicate or
    /// blank names can't select the wrong person.
    /// </summary>
    private void FillEveryoneList(int keepId)
    {
        // While the items are replaced, the flag tells handlers that check it, such as the filter
        // combo's, to ignore the events this raises; finally clears it even if the fill throws.
        _refreshingEveryone = true;
        try
        {
            _shown = _everyone.Where(PassesPeopleFilter).ToList();
            object[] labels = new object[_shown.Count];
            for (int i = 0; i < _shown.Count; i++)
            {
                labels[i] = DeceasedListLabel(_shown[i]);
            }
            ComboItems.Replace(ComboBoxEveryone, labels);
        }
        finally
        {
            _refreshingEveryone = false;
        }
        // A keepId of 0 or less never matches. If the person is still at the selected index,
        // setting SelectedIndex raises no change, so LoadPerson is called directly. For example,
        // with person 42 at index 3 before and after, index 3 stays selected and LoadPerson(42)
        // reloads the fields.
        int keep = keepId > 0 ? _shown.FindIndex(p => p.PersonId == keepId) : -1;
        if (keep >= 0)
        {
            if (ComboBoxEveryone.SelectedIndex == keep) LoadPerson(_shown[keep].PersonId);
            else ComboBoxEveryone.SelectedIndex = keep;
            return;
        }
        // Not found: clear any selection, then refresh the buttons; the found path returns before
        // this.
        if (ComboBoxEveryone.SelectedIndex != -1) ComboBoxEveryone.SelectedIndex = -1;
        ApplyActionButtons();
    }

    private void InstallPeopleFilter()
    {
        // The item order comes from PeopleFilterKeys, and PassesPeopleFilter switches on the
        // index, so the key order must match cases 1 to 5, with 0 meaning everyone.
        _peopleFilter = new ComboBox
        {
            Name = "ComboBoxPeopleFilter",
            DropDownStyle = ComboBoxStyle.DropDownList,
            Font = new Font("Segoe UI", 12f),
            FlatStyle = FlatStyle.Flat,
            AccessibleName = Strings.Get("People_Filter_Caption")
        };
        foreach (string key in PeopleFilterKeys)
        {
            _peopleFilter.Items.Add(Strings.Get(key));
        }
        _peopleFilter.SelectedIndex = 0;
        // Left out of TextBoxMic and given a tooltip with the same call pattern as the toggles.
        TextBoxMic.Skip(_peopleFilter);
        LorleVelToolTips.Set(_peopleFilter, "People_ComboBoxPeopleFilter_ToolTip", false);
        _peopleFilter.SelectedIndexChanged += (_, _) =>
        {
            // Ignores index changes raised while the list is being rebuilt.
            if (_refreshingEveryone) return;
            FillEveryoneList(_currentPersonId);
        };
        _peopleFilterCaption = new Label
        {
            Name = "LabelPeopleFilter",
            Text = Strings.Get("People_Filter_Caption"),
            AutoSize = false,
            UseMnemonic = false,
            TextAlign = ContentAlignment.MiddleLeft,
            Font = new Font("Segoe UI", 12f)
        };
        // The caption and combo go into label1's parent, or PanelBody when label1 has none, and
        // are brought to the front above the other controls there.
        Control host = label1.Parent ?? PanelBody;
        host.Controls.Add(_peopleFilterCaption);
        host.Controls.Add(_peopleFilter);
        _peopleFilterCaption.BringToFront();
        _peopleFilter.BringToFront();
    }

    private bool PassesPeopleFilter(Person person)
    {
        // Deceased people are hidden before any filter unless the show-deceased box exists and is
        // checked.
        if (person.Deceased && (_showDeceased == null || !_showDeceased.Checked)) return false;
        // With no filter combo installed, the index defaults to 0, which shows everyone.
        int filter = _peopleFilter?.SelectedIndex ?? 0;
        int personId = person.PersonId;
        bool isMember = _activeMemberIds != null && _activeMemberIds.Contains(personId);
        switch (filter)
        {
            case 1:
                return isMember;
            case 2:
                return _categoryIds.Visitors.Contains(personId);
            // Active members are left out of Prospects and Unconfirmed even if listed there.
            // Person 7 who is active and in Prospects is hidden under filter 3 but shown under
            // filter 1.
            case 3:
                return !isMember && _categoryIds.Prospects.Contains(personId);
            case 4:
                return !isMember && _categoryIds.Unconfirmed.Contains(personId);
            case 5:
                return _categoryIds.Tagged.Contains(personId);
            default:
                return true;
        }
    }

    #endregion

    #region "Prospect"

    /// <summary>
    /// Installs the Prospect toggle under Church Member. Mutually exclusive with Church Member
    /// in both directions (a church member is already active, so prospecting them is a
    /// contradiction).
    /// </summary>
    private void InstallProspectToggle()
    {
        // Placed 8 pixels below the Church Member box, in the same parent.
        _prospect = new RockToggle
        {
            Name = "ToggleProspect",
            Text = Strings.Get("Canvass_Prospect"),
            Font = new Font("Segoe UI Semibold", 16f, FontStyle.Regular, GraphicsUnit.Point, 0),
            Size = new Size(280, 56),
            Location = new Point(CheckBoxChurchMember.Left, CheckBoxChurchMember.Bottom + 8)
        };
        LorleVelToolTips.Set(_prospect, "Canvass_Prospect_ToolTip", false);
        CheckBoxChurchMember.Parent?.Controls.Add(_prospect);
        // Only checking a box clears the other; unchecking leaves it alone. _syncCategory makes
        // the other box's handler return early so the change does not bounce back.
        _prospect.CheckedChanged += (_, _) =>
        {
            if (_syncCategory || _prospect == null || !_prospect.Checked) return;
            _syncCategory = true;
            CheckBoxChurchMember.Checked = false;
            _syncCategory = false;
        };
        CheckBoxChurchMember.CheckedChanged += (_, _) =>
        {
            if (_syncCategory || _prospect == null || !CheckBoxChurchMember.Checked) return;
            _syncCategory = true;
            _prospect.Checked = false;
            _syncCategory = false;
        };
    }

    #region "Unconfirmed"

    /// <summary>
    /// Installs the Unconfirmed toggle under Prospect. Mutually exclusive with Church Member
    /// and Prospect both ways, mirroring Prospect.
    /// </summary>
    private void InstallUnconfirmedToggle()
    {
        // The offset of 72 is Prospect's 8-pixel gap plus its 56-pixel height plus another 8, so
        // this toggle sits just below Prospect.
        _unconfirmed = new RockToggle
        {
            Name = "ToggleUnconfirmed",
            Text = Strings.Get("People_Unconfirmed"),
            Font = new Font("Segoe UI Semibold", 16f, FontStyle.Regular, GraphicsUnit.Point, 0),
            Size = new Size(280, 56),
            Location = new Point(CheckBoxChurchMember.Left, CheckBoxChurchMember.Bottom + 72)
        };
        LorleVelToolTips.Set(_unconfirmed, "People_Unconfirmed_ToolTip", false);
        CheckBoxChurchMember.Parent?.Controls.Add(_unconfirmed);
        _unconfirmed.CheckedChanged += (_, _) =>
        {
            if (_syncCategory || _unconfirmed == null || !_unconfirmed.Checked) return;
            _syncCategory = true;
            CheckBoxChurchMember.Checked = false;
            if (_prospect != null) _prospect.Checked = false;
            _syncCategory = false;
        };
        // One handler serves both Church Member and Prospect. It acts only when the sender is a
        // CheckBox that has just become checked.
        EventHandler clearUnconfirmed = (sender, _) =>
        {
            if (_syncCategory || _unconfirmed == null) return;
            CheckBox box = sender as CheckBox;
            if (box == null || !box.Checked) return;
            _syncCategory = true;
            _unconfirmed.Checked = false;
            _syncCategory = false;
        };
        CheckBoxChurchMember.CheckedChanged += clearUnconfirmed;
        // Prospect is hooked only if it already exists, so InstallProspectToggle has to run before
        // this method.
        if (_prospect != null) _prospect.CheckedChanged += clearUnconfirmed;
    }

    #endregion

    /// <summary>
    /// Sets the three boxes from stored data with _syncCategory held for the whole update, so
    /// setting them does not trigger the mutual-clearing handlers.
    /// </summary>
    private void UpdateIsChurchMemberCheckbox(int personId)
    {
        _syncCategory = true;
        if (personId > 0)
        {
            // Uses the cached member ids when the directory supplied them; otherwise asks
            // ChurchMembers, where a missing member counts as not active.
            var isActive = _activeMemberIds != null
                ? _activeMemberIds.Contains(personId)
                : ChurchMembers.Instance.GetMemberByPersonId(personId)?.IsActive == true;
            CheckBoxChurchMember.Checked = isActive;
            LabelIsChurchMember.Visible = false;
            LoadMemberSince(personId);
            // Prospect is shown only for non-members, and Unconfirmed only when neither of the
            // others is set, matching the exclusivity the toggles enforce.
            if (_prospect != null) _prospect.Checked = !isActive && CanvassDatabase.Instance.IsProspect(personId);
            if (_unconfirmed != null) _unconfirmed.Checked = !isActive
                && (_prospect == null || !_prospect.Checked) && CanvassDatabase.Instance.IsUnconfirmed(personId);
        }
        else
        {
            // A person id of 0 or less, meaning no saved person, clears every category.
            CheckBoxChurchMember.Checked = false;
            LabelIsChurchMember.Visible = false;
            ClearMemberSince();
            if (_prospect != null) _prospect.Checked = false;
            if (_unconfirmed != null) _unconfirmed.Checked = false;
        }
        _syncCategory = false;
    }

    #endregion

    private void TextBox_Leave(object sender, EventArgs e)
    {
        if (sender == null || IsFormClosing) return;
        TextBox textBox = sender as TextBox;
        if (textBox == null) return;
        // Capitalization is applied before comparing with the text saved on Enter, so a change
        // made only by capitalization still counts as a change.
        EntryCapitalization.ApplyNow(textBox);
        bool valueChanged = TextBoxValueOnEntry != textBox.Text;
        TextBoxValueOnEntry = "";

        // Copy First → Preferred while Preferred is still blank.
        if (textBox == TextBoxPersonFirstName && !string.IsNullOrEmpty(TextBoxPersonFirstName.Text)
            && string.IsNullOrEmpty(TextBoxPersonPreferredName.Text))
        {
            // Preferred name is filled from first name only while it is blank, so a preferred name
            // already entered is never overwritten.
            TextBoxPersonPreferredName.Text = TextBoxPersonFirstName.Text;
            NoteAutoFilled(TextBoxPersonPreferredName);
        }
        else if (textBox == TextBoxPersonLastName)
        {
            PromptHouseholdAfterLastName(textBox.Text, valueChanged);
        }
        else if (textBox == TextBoxPersonPhone)
        {
            FormatPhoneNumberTextBox();
        }
        else if (textBox == TextBoxPersonEmail)
        {
            ValidateEmail();
        }
        // Restores the normal background that TextBox_Enter turned yellow.
        textBox.BackColor = SystemColors.Window;
    }

    private void ValidateEmail()
    {
        // A blank email is allowed.
        if (string.IsNullOrEmpty(TextBoxPersonEmail.Text)) return;
        try
        {
            var mailAddress = new MailAddress(TextBoxPersonEmail.Text);
            // MailAddress throws on malformed input. It also accepts forms with a display name,
            // whose Address then differs from the typed text, so this comparison lets only a bare
            // address pass. Both failures show the same prompt and return focus to the field.
            if (mailAddress.Address != TextBoxPersonEmail.Text)
            {
                PrineZoMain.Instance.PromptForResponse("Invalid Email", "Please enter a valid email address.", "OK");
                TextBoxPersonEmail.Focus();
            }
        }
        catch
        {
            PrineZoMain.Instance.PromptForResponse("Invalid Email", "Please enter a valid email address.", "OK");
            TextBoxPersonEmail.Focus();
        }
    }

    #region "phone number formatting"
    // Formats a textable number once it is finished, then shows or hides the hint under the field.

    private void FormatPhoneNumberTextBox()
    {
        var check = PhoneNumbers.Examine(TextBoxPersonPhone.Text);
        // Only a number judged textable is reformatted; any other entry is left as typed.
        if (check.Textable) TextBoxPersonPhone.Text = check.Display;
        ShowPhoneHint();
    }

    private void ShowPhoneHint()
    {
        // For a saved person the hint compares against the phone as loaded; for a new person it
        // compares against an empty string.
        var show = PhoneNumbers.HintVisible(TextBoxPersonPhone.Text,
            _currentPersonId > 0 ? _loadedPhone : string.Empty, _loadedTextable);
        PhoneHintLabel.Apply(_phoneHint, show);
    }

    #endregion

    private void TextBox_Enter(object sender, EventArgs e)
    {
        if (sender == null || IsFormClosing) return;
        TextBox textBox = sender as TextBox;
        if (textBox == null) return;
        // The Tag holds the field's spoken name. Only tagged boxes get a voice prompt, a focus
        // update and select-all.
        string name = textBox.Tag as string ?? string.Empty;
        if (!string.IsNullOrEmpty(name))
        {
            string person = (TextBoxPersonFirstName.Text + " " + TextBoxPersonLastName.Text).Trim();
            // The possessive is added only to a name longer than one character that does not end
            // in "s", so a name ending in s is spoken unchanged. With both names blank the trimmed
            // string is empty and the field-only prompts are used.
            if (person.Length > 1 && !person.EndsWith("s")) person += "'s";
            _lastFocusedControl = Utilities.Instance.SafeFocus(this, textBox, _lastFocusedControl);
            if (person.Length > 1)
            {
                // The Update prompt is used when the field already has text, and the Enter prompt
                // when it is empty.
                if (!string.IsNullOrEmpty(textBox.Text))
                    FormVoiceSupport.Instance.SayFieldPrompt(string.Format(Strings.Gen_Voice_UpdateNamed, person, name));
                else
                    FormVoiceSupport.Instance.SayFieldPrompt(string.Format(Strings.Gen_Voice_EnterNamed, person, name));
            }
            else if (!string.IsNullOrEmpty(textBox.Text))
            {
                FormVoiceSupport.Instance.SayFieldPrompt(string.Format(Strings.Gen_Voice_UpdateField, name));
            }
            else FormVoiceSupport.Instance.SayFieldPrompt(string.Format(Strings.Gen_Voice_EnterField, name));
            textBox.SelectAll();
        }
        textBox.BackColor = Color.Yellow;
        // The entry value is kept for TextBox_Leave to detect a change.
        TextBoxValueOnEntry = textBox.Text;
        _lastFocusedEditableControl = textBox;
    }

    private void ButtonVirtualKeyboard_Click(object sender, EventArgs e)
    {
        try
        {
            KioskOnScreenKeyboard.ShowAppKeyboard(this);
        }
        catch (Exception ex)
        {
            // A keyboard that fails to open is only logged, and the form stays usable.
            SimpleFileLogger.LogError("Could not open the touch keyboard.", ex);
        }
    }

    #region "Tab order / keyboard navigation"

    private void InputControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
        if (e.KeyCode != Keys.Tab) return;
        // IsInputKey lets Tab reach the control as ordinary input so it can be routed through the
        // custom order; Shift+Tab goes back.
        e.IsInputKey = true;
        if (e.Shift) MoveToPrevious();
        else MoveToNext();
    }

    public void Initialize()
    {
        // The closing flag is reset before ClearForm, because CloseForm hides the form rather than
        // disposing it and it may be shown again.
        IsFormClosing = false;
        ClearForm();
    }

    private void ButtonTabNext_Click(object sender, EventArgs e)
    {
        MoveToNext();
    }

    private void ButtonTabBack_Click(object sender, EventArgs e)
    {
        MoveToPrevious();
    }

    private void MoveToNext()
    {
        // With no known focused control, the first control in the order is used.
        Control current = Utilities.Instance.FindLastFocusedInputControl(this, _tabOrder, _lastFocusedControl) ?? _tabOrder[0];
        int index = _tabOrder.IndexOf(current);
        if (index == -1) index = 0;
        // Moving on from any control other than the first requires both names. With focus on the
        // last name (index 1) and the first name blank, the prompt shows and focus returns to the
        // first name.
        if (index > 0)
        {
            if (string.IsNullOrWhiteSpace(TextBoxPersonFirstName.Text) || string.IsNullOrWhiteSpace(TextBoxPersonLastName.Text))
            {
                PrineZoMain.Instance.PromptForResponse("Name Required", "Please enter both first and last name before proceeding.", "OK");
                _lastFocusedControl = Utilities.Instance.SafeFocus(this, TextBoxPersonFirstName, _lastFocusedControl);
                return;
            }
            // Once both names exist, the contact and address groups and the remove button are
            // shown.
            GroupBoxPersonContact.Visible = true;
            GroupBoxPhysicalAddress.Visible = true;
            ButtonPersonRemove.Visible = true;
        }
        int next = FindFocusableIndex(index, 1);
        if (next < 0) return;
        _lastFocusedControl = Utilities.Instance.SafeFocus(this, _tabOrder[next], _lastFocusedControl);
    }

    /// <summary>
    /// Walks the order from startIndex in the given direction with wraparound and returns the first
    /// control that can take focus, or -1. Steps run from 1 to count, so every other control is
    /// tried and the start control comes last. With the 18 controls from Load, start 0 and
    /// direction -1, C# gives (0 - 1) % 18 = -1, which becomes 17, ButtonPeopleClose.
    /// </summary>
    private int FindFocusableIndex(int startIndex, int direction)
    {
        int count = _tabOrder.Count;
        if (count == 0) return -1;
        for (int step = 1; step <= count; step++)
        {
            int index = (startIndex + direction * step) % count;
            if (index < 0) index += count;
            Control control = _tabOrder[index];
            if (control != null && control.CanFocus) return index;
        }
        return -1;
    }

    private void MoveToPrevious()
    {
        // Going back needs no name check. An unknown current control counts as index 0, so going
        // back from it wraps to the last control that can take focus.
        Control current = Utilities.Instance.FindLastFocusedInputControl(this, _tabOrder, _lastFocusedControl);
        int index = _tabOrder.IndexOf(current);
        if (index == -1) index = 0;
        int previous = FindFocusableIndex(index, -1);
        if (previous < 0) return;
        _lastFocusedControl = Utilities.Instance.SafeFocus(this, _tabOrder[previous], _lastFocusedControl);
    }

    #endregion

    public void ConditionallyOpenVirtualKeyboard(Form form)
    {
        // Passes only whether a form was given.
        KioskOnScreenKeyboard.ShouldLaunchOnScreenOpen(form != null);
    }

    private void CloseForm()
    {
        // Queued from OnFormClosing; Mono still runs it after the form is disposed, Windows does not.
        if (IsDisposed) return;
        // IsFormClosing makes the enter and leave handlers return early while closing. Every
        // return path below resets it.
        IsFormClosing = true;

        // Only prompt when there is unsaved work.
        if (_isDirty)
        {
            string response = PrineZoMain.Instance.PromptForResponse("Unsaved Changes", "Save changes before closing?", "Yes", false, "", "No", false, "Cancel");
            if (response == "Yes")
            {
                // Captured before saving, while _currentPersonId still shows whether the person
                // was new.
                bool created = _currentPersonId <= 0;
                string reason;
                if (!SaveSelectedPersonChangesToDatabase(out reason))
                {
                    // A failed save shows its reason and leaves the form open with the edits kept.
                    PrineZoMain.Instance.PromptForResponse("Save Person", reason, "OK");
                    IsFormClosing = false;
                    return;
                }
                _isDirty = false;
                NotifyRequestSaved(created, _currentPersonId);
            }
            else if (response == "Cancel")
            {
                IsFormClosing = false;
                return;
            }
        }

        // Both No and a successful Yes reach here. The form is cleared and hidden rather than
        // closed, so it can be shown again.
        NotifyRequestAbandoned();
        ClearForm();
        Utilities.HideTouchKeyboard();
        Hide();
        IsFormClosing = false;
    }
}
