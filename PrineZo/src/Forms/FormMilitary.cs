/*
 * Edits the church's military list in a form built entirely in code. The constructor lays out a
 * member list beside one edit area, using AddLabel, AddField and AddButton for placement, then
 * opens on a blank entry and loads the list. The list box and _members are filled together, so a
 * list index picks the matching record, which ShowMember copies into the controls and keeps in
 * _editing. Save copies the controls back onto _editing, stores it and reloads the list with that
 * row selected; Remove deletes the stored record behind _editing. Edit rights are applied once
 * everything is built, and Save and Remove check them again.
 */
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms;

/// <summary>
/// The church's military list: people serving (or who served) with their branch, rank, status and
/// dates, optionally linked to a person in the directory, and whether they show on the military
/// slide. Choose a row to edit it; Add starts a new one; Save and Remove act on the form.
/// </summary>
public sealed class FormMilitary : Form
{
    private readonly Panel PanelBody = new Panel();
    private readonly ListBox ListBoxMembers = new ListBox();
    private readonly TextBox TextBoxName = new TextBox();
    private readonly TextBox TextBoxRelationship = new TextBox();
    private readonly Label LabelPersonLinked = new Label();
    private readonly ComboBox ComboBoxBranch = new ComboBox();
    private readonly TextBox TextBoxRank = new TextBox();
    private readonly ComboBox ComboBoxStatus = new ComboBox();
    private readonly DateTimePicker DateTimePickerStart = new DateTimePicker();
    private readonly DateTimePicker DateTimePickerEnd = new DateTimePicker();
    private readonly NumericUpDown NumericUpDownSort = new NumericUpDown();
    private readonly CheckBox CheckBoxShowOnSlide = new CheckBox();
    private readonly TextBox TextBoxNotes = new TextBox();

    /// <summary>
    /// Records in the same order as ListBoxMembers' items, so a selected index maps straight to its
    /// record.
    /// </summary>
    private readonly List<MilitaryMembersDatabase.MilitaryMember> _members = new();
    /// <summary>
    /// The record the form is editing: the object from _members for a picked row, or a new one
    /// after Add. Save writes the controls onto this same object.
    /// </summary>
    private MilitaryMembersDatabase.MilitaryMember _editing = new();

    public FormMilitary()
    {
        Name = "FormMilitary";
        Text = Strings.Military_Form_Text;
        ClientSize = new Size(1060, 660);
        Font = new Font("Segoe UI", 12F);
        BackColor = RockTheme.Page;
        LorleVelToolTips.Attach(this);

        PanelBody.Name = "PanelBody";
        PanelBody.Dock = DockStyle.Fill;
        Controls.Add(PanelBody);

        AddLabel("LabelInstructions", "Military_LabelInstructions_Text", 20, 10, 1000, 44);
        AddLabel("LabelList", "Military_LabelList_Text", 20, 60, 360, 28);
        ListBoxMembers.Name = "ListBoxMembers";
        ListBoxMembers.SetBounds(20, 90, 360, 440);
        ListBoxMembers.SelectedIndexChanged += (_, _) => ShowSelected();
        PanelBody.Controls.Add(ListBoxMembers);

        // Edit column: labels start at x and inputs 160 to their right; field is the width of the
        // wide text inputs.
        int x = 400, field = 560;
        AddField("LabelName", "Military_LabelName_Text", TextBoxName, "TextBoxName", x, 60, field);
        AddField("LabelRelationship", "Military_LabelRelationship_Text", TextBoxRelationship, "TextBoxRelationship", x, 100, field);
        AddLabel("LabelPersonLink", "Military_LabelPersonLink_Text", x, 144, 150, 28);
        LabelPersonLinked.Name = "LabelPersonLinked";
        LabelPersonLinked.SetBounds(x + 160, 144, 200, 28);
        PanelBody.Controls.Add(LabelPersonLinked);
        AddButton("ButtonChoosePerson", "Military_ButtonChoosePerson_Text", x + 370, 138, 180, ButtonChoosePerson_Click);
        // Clear Link only drops the link on the record being edited; it reaches the store on the
        // next Save.
        AddButton("ButtonClearLink", "Military_ButtonClearLink_Text", x + 560, 138, 100, (_, _) => { _editing.PersonId = null; ShowLink(); });
        ComboBoxBranch.DropDownStyle = ComboBoxStyle.DropDownList;
        // Branch and status choices come from the database's fixed arrays, which ShowMember
        // matches by position.
        ComboBoxBranch.Items.AddRange(MilitaryMembersDatabase.Branches);
        AddField("LabelBranch", "Military_LabelBranch_Text", ComboBoxBranch, "ComboBoxBranch", x, 184, 240);
        AddField("LabelRank", "Military_LabelRank_Text", TextBoxRank, "TextBoxRank", x, 224, 240);
        ComboBoxStatus.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboBoxStatus.Items.AddRange(MilitaryMembersDatabase.Statuses);
        AddField("LabelStatus", "Military_LabelStatus_Text", ComboBoxStatus, "ComboBoxStatus", x, 264, 240);
        // The check box on each date picker marks whether a date is set at all; SetDate and Save
        // read it that way.
        DateTimePickerStart.ShowCheckBox = true;
        DateTimePickerStart.Format = DateTimePickerFormat.Short;
        AddField("LabelStart", "Military_LabelStart_Text", DateTimePickerStart, "DateTimePickerStart", x, 304, 240);
        DateTimePickerEnd.ShowCheckBox = true;
        DateTimePickerEnd.Format = DateTimePickerFormat.Short;
        AddField("LabelEnd", "Military_LabelEnd_Text", DateTimePickerEnd, "DateTimePickerEnd", x, 344, 240);
        // Sort order runs from the control's default minimum of 0 up to 9999, and ShowMember
        // clamps stored values to that range.
        NumericUpDownSort.Maximum = 9999;
        AddField("LabelSort", "Military_LabelSort_Text", NumericUpDownSort, "NumericUpDownSort", x, 384, 100);
        CheckBoxShowOnSlide.Name = "CheckBoxShowOnSlide";
        CheckBoxShowOnSlide.Text = Strings.Get("Military_CheckBoxShowOnSlide_Text");
        CheckBoxShowOnSlide.SetBounds(x + 160, 422, 400, 30);
        PanelBody.Controls.Add(CheckBoxShowOnSlide);
        TextBoxNotes.Multiline = true;
        AddField("LabelNotes", "Military_LabelNotes_Text", TextBoxNotes, "TextBoxNotes", x, 460, field);
        TextBoxNotes.Height = 70;

        AddButton("ButtonAdd", "Military_ButtonAdd_Text", 20, 580, 150, (_, _) => StartNew());
        AddButton("ButtonRemove", "Military_ButtonRemove_Text", 180, 580, 150, ButtonRemove_Click);
        AddButton("ButtonSave", "Military_ButtonSave_Text", 560, 580, 150, ButtonSave_Click);
        AddButton("ButtonHelp", "Military_ButtonHelp_Text", 720, 580, 150, (_, _) =>
            TeamHelp.ShowBuiltIn(this, "military", Strings.Military_Form_Text, Strings.Get("Military_LabelInstructions_Text")));
        AddButton("ButtonCloseMilitary", "Military_ButtonCloseMilitary_Text", 880, 580, 160, (_, _) => Close());

        // A blank entry is shown first; the list is then loaded with 0 as the id to select.
        StartNew();
        ReloadList(0);
        // Applied last, so every control already exists when the view-only rule runs.
        TeamsEditAccess.ApplyViewOnly(this);
    }

    private void AddLabel(string name, string key, int x, int y, int width, int height)
    {
        PanelBody.Controls.Add(new Label { Name = name, Text = Strings.Get(key), Location = new Point(x, y), Size = new Size(width, height) });
    }

    private void AddField(string labelName, string key, Control input, string inputName, int x, int y, int width)
    {
        // The label sits 4 pixels lower than its input, and every input is 32 high.
        AddLabel(labelName, key, x, y + 4, 150, 28);
        input.Name = inputName;
        input.SetBounds(x + 160, y, width, 32);
        PanelBody.Controls.Add(input);
    }

    private void AddButton(string name, string key, int x, int y, int width, EventHandler click)
    {
        Button button = new Button { Name = name, Text = Strings.Get(key), Location = new Point(x, y), Size = new Size(width, 44) };
        button.Click += click;
        PanelBody.Controls.Add(button);
    }

    private void ReloadList(int selectId)
    {
        // Both are cleared together to stay index-aligned; when ListMembers returns null they stay
        // empty.
        _members.Clear();
        ListBoxMembers.Items.Clear();
        List<MilitaryMembersDatabase.MilitaryMember>? members = MilitaryMembersDatabase.Instance.ListMembers();
        if (members == null)
        {
            return;
        }
        foreach (var member in members)
        {
            _members.Add(member);
            // Row text is the name, with " — " and the branch added when a branch is set.
            string branch = string.IsNullOrWhiteSpace(member.Branch) ? string.Empty : " — " + member.Branch;
            int index = ListBoxMembers.Items.Add(member.DisplayName + branch);
            // Selecting the row raises SelectedIndexChanged, which loads that record into the form
            // through ShowSelected.
            if (member.Id == selectId)
            {
                ListBoxMembers.SelectedIndex = index;
            }
        }
    }

    private void StartNew()
    {
        // ClearSelected raises the selection event with index -1, which ShowSelected ignores, so
        // the blank record shown next stays.
        ListBoxMembers.ClearSelected();
        ShowMember(new MilitaryMembersDatabase.MilitaryMember());
    }

    private void ShowSelected()
    {
        int index = ListBoxMembers.SelectedIndex;
        // Index -1, from a cleared selection, leaves the form as it is.
        if (index >= 0 && index < _members.Count)
        {
            ShowMember(_members[index]);
        }
    }

    private void ShowMember(MilitaryMembersDatabase.MilitaryMember member)
    {
        _editing = member;
        TextBoxName.Text = member.DisplayName;
        TextBoxRelationship.Text = member.RelationshipNote;
        // A branch or status missing from the fixed array gives -1, which leaves the box empty;
        // Save then stores an empty string.
        ComboBoxBranch.SelectedIndex = Array.IndexOf(MilitaryMembersDatabase.Branches, member.Branch);
        TextBoxRank.Text = member.Rank;
        ComboBoxStatus.SelectedIndex = Array.IndexOf(MilitaryMembersDatabase.Statuses, member.Status);
        SetDate(DateTimePickerStart, member.StartDate);
        SetDate(DateTimePickerEnd, member.EndDate);
        // Stored sort orders outside 0 to 9999 are clamped for display, so 12000 shows as 9999 and
        // -3 as 0. Save then stores the clamped value.
        NumericUpDownSort.Value = Math.Max(NumericUpDownSort.Minimum, Math.Min(NumericUpDownSort.Maximum, member.SortOrder));
        CheckBoxShowOnSlide.Checked = member.ShowOnSlide;
        TextBoxNotes.Text = member.Notes;
        ShowLink();
    }

    private static void SetDate(DateTimePicker picker, DateTime? value)
    {
        // With no date, the picker shows today but unchecked, and Save stores null as long as it
        // stays unchecked.
        picker.Value = value ?? DateTime.Today;
        picker.Checked = value.HasValue;
    }

    private void ShowLink()
    {
        // Shows the linked person as "#" and the id; no link, or an id of 0 or less, shows
        // nothing.
        LabelPersonLinked.Text = _editing.PersonId.HasValue && _editing.PersonId.Value > 0
            ? "#" + _editing.PersonId.Value
            : string.Empty;
    }

    private void ButtonChoosePerson_Click(object? sender, EventArgs e)
    {
        using var picker = new FormPersonPicker();
        // Cancelling, or closing with no person chosen, leaves the link unchanged.
        if (OwnedDialog.ShowDialogInFront(this, picker) != DialogResult.OK || !picker.SelectedPerson.HasValue)
        {
            return;
        }
        var person = picker.SelectedPerson.Value;
        _editing.PersonId = person.PersonId;
        // The person's name fills the name box only when it is blank, so a typed name is kept.
        if (TextBoxName.Text.Trim().Length == 0)
        {
            TextBoxName.Text = ((person.FirstName ?? string.Empty) + " " + (person.LastName ?? string.Empty)).Trim();
        }
        // Right after choosing, the label shows the person's name; ShowLink shows "#" and the id
        // once the record is shown again.
        LabelPersonLinked.Text = ((person.FirstName ?? string.Empty) + " " + (person.LastName ?? string.Empty)).Trim();
    }

    private void ButtonSave_Click(object? sender, EventArgs e)
    {
        // Without edit rights, nothing is copied onto the record or saved.
        if (TeamsEditAccess.Block(this)) return;
        _editing.DisplayName = TextBoxName.Text.Trim();
        _editing.RelationshipNote = TextBoxRelationship.Text.Trim();
        _editing.Branch = ComboBoxBranch.SelectedItem as string ?? string.Empty;
        _editing.Rank = TextBoxRank.Text.Trim();
        _editing.Status = ComboBoxStatus.SelectedItem as string ?? string.Empty;
        // Only checked dates are stored, with the time part dropped; an unchecked date stores
        // null.
        _editing.StartDate = DateTimePickerStart.Checked ? DateTimePickerStart.Value.Date : null;
        _editing.EndDate = DateTimePickerEnd.Checked ? DateTimePickerEnd.Value.Date : null;
        _editing.SortOrder = (int)NumericUpDownSort.Value;
        _editing.ShowOnSlide = CheckBoxShowOnSlide.Checked;
        _editing.Notes = TextBoxNotes.Text.Trim();
        // Save shows its own message for input it refuses and returns -1.
        int id = MilitaryMembersDatabase.Instance.Save(_editing);
        // On success the list is reloaded with the saved record selected, which loads it into the
        // form again. On -1 the typed values stay on screen.
        if (id > 0)
        {
            ReloadList(id);
        }
    }

    private void ButtonRemove_Click(object? sender, EventArgs e)
    {
        if (TeamsEditAccess.Block(this)) return;
        // An entry not yet saved has nothing to delete.
        if (_editing.Id <= 0)
        {
            return;
        }
        // After a delete the form goes blank and the list is reread; a failed delete changes
        // nothing on screen.
        if (MilitaryMembersDatabase.Instance.Delete(_editing.Id))
        {
            StartNew();
            ReloadList(0);
        }
    }
}
