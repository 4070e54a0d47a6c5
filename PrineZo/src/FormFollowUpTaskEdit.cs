/*
 * Shows a modal dialog for creating or editing a follow-up task about a person or a household.
 * Three static entry points build it: a new task from a seed, a stored task by id, or a sample
 * filled with fixed demo values. The constructor only lays out the controls. Fill runs when the
 * form is shown and loads either the stored task or the seed (plus the sample values). SaveTask
 * gathers the controls into a FollowUpTaskDraft, works out the household id and label through
 * HouseholdId and FamilyName, and passes it to FollowUpTaskApp.Save; sample mode never saves, and
 * its pickers have lookups suppressed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.CustomControls;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo
{
    public class FormFollowUpTaskEdit : Form
    {
        /// <summary>
        /// When true, the pickers skip lookups, Fill adds demo values, stored tasks are never read
        /// and SaveTask refuses to save.
        /// </summary>
        private readonly bool _sample;
        /// <summary>
        /// Zero means a new task; Fill reads a stored task only when this is positive and the form
        /// is not a sample.
        /// </summary>
        private readonly int _taskId;
        /// <summary>
        /// Null when editing an existing task; otherwise supplies the subject's names, person id,
        /// household flag and fallback household id.
        /// </summary>
        private readonly FollowUpTaskSeed _seed;

        private readonly PersonNameContactControl _subject = new PersonNameContactControl { Name = "PickerTaskSubject" };
        private readonly PersonNameContactControl _assignee = new PersonNameContactControl { Name = "PickerTaskAssignee" };
        private readonly RockToggle _household = new RockToggle();
        private readonly ComboBox _type = new ComboBox();
        private readonly DateTimePicker _due = new DateTimePicker();
        private readonly TextBox _note = new TextBox();

        /// <summary>
        /// Opens a blank task prefilled from the seed; task id 0 marks it as new.
        /// </summary>
        public static void ShowNew(Form owner, FollowUpTaskSeed seed)
        {
            using (FormFollowUpTaskEdit form = new FormFollowUpTaskEdit(seed, 0, false))
            {
                OwnedDialog.ShowDialogInFront(owner, form);
            }
        }

        /// <summary>
        /// No seed is passed, so every field comes from the stored record during Fill.
        /// </summary>
        public static void ShowExisting(Form owner, int taskId)
        {
            using (FormFollowUpTaskEdit form = new FormFollowUpTaskEdit(null, taskId, false))
            {
                OwnedDialog.ShowDialogInFront(owner, form);
            }
        }

        public static void ShowSample(Form owner)
        {
            // Fixed demo seed; because sample is true, this person is never looked up and nothing
            // is saved.
            FollowUpTaskSeed seed = new FollowUpTaskSeed { PersonId = 1, HouseholdId = 8, FirstName = "Alex", LastName = "Rivera" };
            using (FormFollowUpTaskEdit form = new FormFollowUpTaskEdit(seed, 0, true))
            {
                OwnedDialog.ShowDialogInFront(owner, form);
            }
        }

        private FormFollowUpTaskEdit(FollowUpTaskSeed seed, int taskId, bool sample)
        {
            // These tooltip keys are registered before any other setup, on fields that already
            // exist at construction.
            LorleVelToolTips.Set(_type, "FollowUpTaskEdit_ComboTaskType_ToolTip", false);
            LorleVelToolTips.Set(_due, "FollowUpTaskEdit_PickerTaskDue_ToolTip", false);
            LorleVelToolTips.Set(_note, "FollowUpTaskEdit_TextTaskNote_ToolTip", false);

            _seed = seed;
            _taskId = taskId;
            _sample = sample;

            Text = Strings.Get("FollowUpTasks_EditTitle");
            Name = "FormFollowUpTaskEdit";
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(980, 760);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 11F);

            RockHeaderBar header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64 };
            header.Controls.Add(new Label
            {
                Text = Strings.Get("FollowUpTasks_EditTitle"),
                ForeColor = RockTheme.HeaderText,
                Font = new Font("Segoe UI Semibold", 18F),
                AutoSize = false,
                Bounds = new Rectangle(20, 14, 900, 36),
                TextAlign = ContentAlignment.MiddleLeft
            });

            RockBottomBar bottom = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
            // Buttons are laid out right to left from the 980-wide client area: close at
            // 980-16-160=804, help at 804-12-120=672, save at 672-12-200=460, each with a 12-pixel
            // gap.
            int closeLeft = ClientSize.Width - 16 - 160;
            int helpLeft = closeLeft - 12 - 120;
            int saveLeft = helpLeft - 12 - 200;
            RockPillButton btnSave = MakeButton("ButtonSaveFollowUpTask", Strings.Get("FollowUpTasks_Save"), "FollowUpTasks_Save_ToolTip", delegate { SaveTask(); });
            btnSave.Bounds = new Rectangle(saveLeft, 12, 200, 48);
            RockPillButton btnHelp = MakeButton("ButtonHelpFollowUpTaskEdit", Strings.Get("FollowUpTasks_Help"), "FollowUpTasks_Help_ToolTip", delegate { ShowHelp(); });
            btnHelp.IsDanger = true;
            btnHelp.ForeColor = RockTheme.Danger;
            btnHelp.Bounds = new Rectangle(helpLeft, 12, 120, 48);
            RockPillButton btnClose = MakeButton("ButtonCloseFollowUpTaskEdit", Strings.Get("FollowUpTasks_Close"), "FollowUpTasks_EditClose_ToolTip", delegate { Close(); });
            btnClose.Bounds = new Rectangle(closeLeft, 12, 160, 48);
            bottom.Controls.Add(btnSave);
            bottom.Controls.Add(btnHelp);
            bottom.Controls.Add(btnClose);

            Panel body = new Panel { Dock = DockStyle.Fill, BackColor = RockTheme.Page, AutoScroll = true };

            body.Controls.Add(FieldLabel("LabelTaskAbout", Strings.Get("FollowUpTasks_About"), 16, 8));
            _subject.PlaceNamesOnly(body, 16, 36, 900);
            // Sample names are fictional, so database lookup is suppressed on the subject picker.
            if (_sample)
            {
                _subject.SuppressLookup = true;
            }

            _household.Name = "ToggleTaskHousehold";
            _household.Text = Strings.Get("FollowUpTasks_Household");
            _household.Font = new Font("Segoe UI Semibold", 14F);
            _household.Bounds = new Rectangle(16, 124, 700, 52);
            LorleVelToolTips.Set(_household, "FollowUpTasks_Household_ToolTip", false);
            body.Controls.Add(_household);

            body.Controls.Add(FieldLabel("LabelTaskType", Strings.Get("FollowUpTasks_ColType"), 16, 188));
            _type.Name = "ComboTaskType";
            _type.DropDownStyle = ComboBoxStyle.DropDownList;
            _type.Font = new Font("Segoe UI", 14F);
            _type.Bounds = new Rectangle(16, 216, 420, 36);
            foreach (string key in FollowUpTaskType.All)
            {
                _type.Items.Add(new TypeChoice(key, FollowUpTaskRules.TypeLabel(key)));
            }
            // Selecting index 0 needs FollowUpTaskType.All to yield at least one key; this first
            // type stays the default when a stored or sample type matches nothing.
            _type.SelectedIndex = 0;
            body.Controls.Add(_type);

            body.Controls.Add(FieldLabel("LabelTaskDue", Strings.Get("FollowUpTasks_Due"), 460, 188));
            _due.Name = "PickerTaskDue";
            _due.Format = DateTimePickerFormat.Short;
            _due.Font = new Font("Segoe UI", 14F);
            _due.Bounds = new Rectangle(460, 216, 220, 36);
            // Default due date for new tasks; Fill overwrites it only for a stored task with a
            // real date or for the sample.
            _due.Value = DateTime.Today;
            body.Controls.Add(_due);

            body.Controls.Add(FieldLabel("LabelTaskNote", Strings.Get("FollowUpTasks_Note"), 16, 268));
            _note.Name = "TextTaskNote";
            _note.Multiline = true;
            _note.Font = new Font("Segoe UI", 12F);
            _note.Bounds = new Rectangle(16, 296, 900, 72);
            body.Controls.Add(_note);

            body.Controls.Add(FieldLabel("LabelTaskAssignee", Strings.Get("FollowUpTasks_AssignTo"), 16, 384));
            _assignee.PlaceNamesOnly(body, 16, 412, 900);
            if (_sample)
            {
                _assignee.SuppressLookup = true;
            }

            // The Fill panel is added before the docked bars because WinForms docks controls added
            // later first, so the body takes only the space left between header and bottom bar.
            Controls.Add(body);
            Controls.Add(bottom);
            Controls.Add(header);

            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // Loading waits until Shown so a not-found message appears over the visible dialog,
            // which then closes.
            Shown += delegate { Fill(); };
        }

        private void Fill()
        {
            // The stored-task branch returns early, so the seed and sample values below apply only
            // to new tasks.
            if (_taskId > 0 && !_sample)
            {
                FollowUpTaskRecord task = PrineZoDatabase.Instance.ReadFollowUpTask(_taskId);
                if (task == null)
                {
                    OwnedDialog.ShowMessage(this, Strings.Get("FollowUpTasks_NotFound"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
                    Close();
                    return;
                }

                ShowPerson(_subject, task.SubjectPersonId, task.SubjectLabel);
                ShowPerson(_assignee, task.AssigneePersonId, task.AssigneeName);
                // Household mode is restored from the stored subject kind, matched without regard
                // to case.
                _household.Checked = string.Equals(task.SubjectKind, "household", StringComparison.OrdinalIgnoreCase);
                SelectType(task.TaskType);
                // DateTime.MinValue means no due date was stored, so the picker keeps today's
                // date.
                if (task.DueOn != DateTime.MinValue)
                {
                    _due.Value = task.DueOn.Date;
                }
                _note.Text = task.Note;

                return;
            }

            if (_seed != null)
            {
                _subject.FirstName = _seed.FirstName;
                _subject.LastName = _seed.LastName;
                // Keeps the seed's id on the picker so the saved task points at that person even
                // without a lookup.
                _subject.KeepPersonId(_seed.PersonId);
                _household.Checked = _seed.AboutHousehold;
            }

            if (_sample)
            {
                _assignee.FirstName = "Pastor";
                _assignee.LastName = "Lee";
                _assignee.KeepPersonId(42);
                _note.Text = "Call after a hospital stay";
                _due.Value = DateTime.Today.AddDays(2);
                SelectType("call");
            }
        }

        private void SaveTask()
        {
            if (_sample)
            {
                // Sample mode stops here, so no draft is built and the dialog stays open.
                OwnedDialog.ShowMessage(this, Strings.Get("FollowUpTasks_SampleOnly"), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }

            // Null name parts become empty strings; a first name alone, e.g. "Alex", gives "Alex "
            // before Trim.
            string personLabel = (_subject.FirstName ?? string.Empty) + " " + (_subject.LastName ?? string.Empty);
            int householdId = _household.Checked ? HouseholdId() : 0;
            string subjectLabel = personLabel.Trim();
            // In household mode the label is the family name when one can be read; otherwise it is
            // the localized household-of pattern filled with the person's name, e.g. "Alex
            // Rivera".
            if (_household.Checked)
            {
                // A household id of 0 skips the family lookup and goes straight to the pattern.
                string name = householdId > 0 ? FamilyName(householdId) : string.Empty;
                subjectLabel = string.IsNullOrWhiteSpace(name)
                    ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("FollowUpTasks_HouseholdOf"), personLabel.Trim())
                    : name;
            }

            string assigneeName = ((_assignee.FirstName ?? string.Empty) + " " + (_assignee.LastName ?? string.Empty)).Trim();

            FollowUpTaskDraft draft = new FollowUpTaskDraft
            {
                TaskId = _taskId,
                SubjectKind = _household.Checked ? "household" : "person",
                SubjectPersonId = _subject.PersonId,
                SubjectHouseholdId = householdId,
                SubjectLabel = subjectLabel,
                AssigneePersonId = _assignee.PersonId,
                AssigneeName = assigneeName,
                TaskType = SelectedType(),
                DueOn = _due.Value.Date,
                Note = _note.Text
            };

            // Passes the current time along with the draft; on failure the error is explained and
            // the dialog stays open for correction.
            FollowUpTaskResult result = FollowUpTaskApp.Save(draft, DateTime.Now);
            if (!result.Ok)
            {
                OwnedDialog.ShowMessage(this, FollowUpTaskApp.Explain(result.Error), Text, MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }

            // A successful save is the only path that sets DialogResult.OK before closing.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Tries household sources in order: the family of the person chosen in the picker, then
        /// the stored person's family (not in sample mode), then the seed's household when the seed
        /// is still about the same person; 0 means none found.
        /// </summary>
        private int HouseholdId()
        {
            if (_subject.ChosenPerson.HasValue && _subject.ChosenPerson.Value.FamilyId > 0)
            {
                return _subject.ChosenPerson.Value.FamilyId;
            }

            // With no person id there is nothing to look up, and the seed fallback is skipped as
            // well.
            if (_subject.PersonId <= 0)
            {
                return 0;
            }

            if (!_sample)
            {
                int family = PeopleDatabase.Instance.GetPersonById(_subject.PersonId, false).FamilyId;
                if (family > 0)
                {
                    return family;
                }
            }

            if (_seed != null && _seed.PersonId == _subject.PersonId)
            {
                return _seed.HouseholdId;
            }

            return 0;
        }

        /// <summary>
        /// Returns the trimmed family name, or an empty string when reading fails; the error is
        /// logged, and SaveTask then uses the household-of label.
        /// </summary>
        private static string FamilyName(int familyId)
        {
            try
            {
                FamilyDatabase.Family family = FamilyDatabase.Instance.GetFamilyById(familyId);
                return (family.FamilyName ?? string.Empty).Trim();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The household name for a follow-up task could not be read.", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Fills a picker from the current person record when one with a positive id comes back;
        /// otherwise falls back to the name text stored on the task.
        /// </summary>
        private void ShowPerson(PersonNameContactControl picker, int personId, string label)
        {
            PeopleDatabase.Person person = personId > 0
                ? PeopleDatabase.Instance.GetPersonById(personId, false)
                : new PeopleDatabase.Person();

            if (person.PersonId > 0)
            {
                picker.FirstName = person.FirstName;
                picker.LastName = person.LastName;
                picker.KeepPersonId(person.PersonId);
                return;
            }

            // Splits into at most two parts, so the label "Mary Ann Smith" gives first name "Mary"
            // and last name "Ann Smith"; a one-word label leaves the last name empty.
            string[] bits = (label ?? string.Empty).Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            picker.FirstName = bits.Length > 0 ? bits[0] : string.Empty;
            picker.LastName = bits.Length > 1 ? bits[1] : string.Empty;
            // Keeps the stored id even when no person record was found, so saving again does not
            // drop the link.
            picker.KeepPersonId(personId);
        }

        /// <summary>
        /// Falls back to "call" when nothing usable is selected.
        /// </summary>
        private string SelectedType()
        {
            TypeChoice choice = _type.SelectedItem as TypeChoice;
            return choice == null ? "call" : choice.Key;
        }

        /// <summary>
        /// Matches the key without regard to case; with no match the current selection is left
        /// unchanged.
        /// </summary>
        private void SelectType(string taskType)
        {
            for (int i = 0; i < _type.Items.Count; i++)
            {
                TypeChoice choice = _type.Items[i] as TypeChoice;
                if (choice != null && string.Equals(choice.Key, taskType, StringComparison.OrdinalIgnoreCase))
                {
                    _type.SelectedIndex = i;
                    return;
                }
            }
        }

        private void ShowHelp()
        {
            FormGeneralHelp.Show(this, Strings.Get("FollowUpTasks_Help"), Strings.Get("FollowUpTasks_HelpBody"), "People and households", null, null);
        }

        /// <summary>
        /// All field labels share a fixed 420×28 size; only the position varies.
        /// </summary>
        private static Label FieldLabel(string name, string text, int x, int y)
        {
            return new Label { Name = name, Text = text, AutoSize = false, Bounds = new Rectangle(x, y, 420, 28), ForeColor = RockTheme.Label };
        }

        /// <summary>
        /// Applies the shared light pill style, tooltip and click handler; the caller sets the
        /// Bounds.
        /// </summary>
        private static RockPillButton MakeButton(string name, string text, string toolTipKey, EventHandler click)
        {
            RockPillButton button = new RockPillButton
            {
                Name = name,
                Text = text,
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 12F)
            };
            LorleVelToolTips.Set(button, toolTipKey, false);
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Pairs a task-type key with its display label; ToString returns the label so the combo
        /// box shows it, while SelectedType reads the key.
        /// </summary>
        private sealed class TypeChoice
        {
            public TypeChoice(string key, string label) { Key = key; Label = label; }
            public string Key { get; }
            public string Label { get; }
            public override string ToString() { return Label; }
        }
    }
}
