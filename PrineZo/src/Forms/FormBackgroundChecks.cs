/*
 * Shows a list of people's background-check and training records and, for users who may manage
 * them, an editor and reminder settings beside it. The constructor builds every control, and the
 * Shown event calls Reload, which reads the settings and all records once. ApplyFilters then
 * narrows that list into _shown, which drives the list box, the counts, the printout and the CSV
 * file. Picking a row or a person fills the editor through ShowRecord. SaveCurrent writes the
 * settings and the edited record, then reloads and reselects. The _filling flag is raised during
 * every programmatic fill so that change events do not refilter or reload partway through.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using PrineZo.CustomControls;
using PrineZo.HelpForms;
using PrineZo.UI;


namespace PrineZo.Forms
{
    /// <summary>
    /// Editing is decided once at construction by _detail, and the layout follows it. Without it
    /// there is no editor, no warn controls, no Save button and no expiry filter, and the list
    /// spans the full width.
    /// </summary>
    public class FormBackgroundChecks : Form
    {
        /// <summary>
        /// The person to select once data has loaded. A value of 0 or below means no one, because
        /// SelectPerson ignores such ids.
        /// </summary>
        private readonly int _focusPersonId;
        /// <summary>
        /// True when BackgroundCheckAccess.CanManage allowed editing when the form was built. It is
        /// never re-checked while the form is open.
        /// </summary>
        private readonly bool _detail;
        /// <summary>
        /// Raised while code, not the user, sets controls. Handlers that would call ApplyFilters,
        /// LoadSelected or LoadChosenPerson check it and do nothing while it is set.
        /// </summary>
        private bool _filling;
        /// <summary>
        /// Makes Reload run only once, even if Shown were raised again.
        /// </summary>
        private bool _loaded;

        private readonly ListBox _people = new ListBox();
        private readonly ComboBox _statusFilter = new ComboBox();
        private readonly ComboBox _expiryFilter = new ComboBox();
        private readonly Label _counts = new Label();

        private readonly PersonNameContactControl _person = new PersonNameContactControl();
        private readonly ComboBox _status = new ComboBox();
        private readonly RockToggle _completedOn = new RockToggle();
        private readonly DateTimePicker _completed = new DateTimePicker();
        private readonly RockToggle _expiresOn = new RockToggle();
        private readonly DateTimePicker _expires = new DateTimePicker();
        private readonly RockToggle _trainingOn = new RockToggle();
        private readonly ComboBox _trainingStatus = new ComboBox();
        private readonly RockToggle _trainingCompletedOn = new RockToggle();
        private readonly DateTimePicker _trainingCompleted = new DateTimePicker();
        private readonly RockToggle _trainingExpiresOn = new RockToggle();
        private readonly DateTimePicker _trainingExpires = new DateTimePicker();
        private readonly TextBox _notes = new TextBox();
        private readonly Label _attention = new Label();
        private readonly RockToggle _warn = new RockToggle();
        private readonly NumericUpDown _warnDays = new NumericUpDown();

        /// <summary>
        /// Every record read from the database. It is refilled after a successful save and searched
        /// by person id when someone is not in the filtered list.
        /// </summary>
        private readonly List<BackgroundCheckRecord> _all = new List<BackgroundCheckRecord>();
        /// <summary>
        /// The filtered subset. Its indexes match the list box items one for one because both are
        /// built in the same loop in ApplyFilters.
        /// </summary>
        private List<BackgroundCheckRecord> _shown = new List<BackgroundCheckRecord>();
        /// <summary>
        /// The stored reminder settings. Without _detail they are used as is, and with it they are
        /// replaced after each successful save.
        /// </summary>
        private BackgroundCheckSettings _settings = BackgroundCheckSettings.CreateDefault();


        public FormBackgroundChecks(int personId)
        {
            LorleVelToolTips.Set(_people, "BackgroundChecks_ListChecks_ToolTip", false);
            LorleVelToolTips.Set(_statusFilter, "BackgroundChecks_ComboStatusFilter_ToolTip", false);
            LorleVelToolTips.Set(_expiryFilter, "BackgroundChecks_ComboExpiryFilter_ToolTip", false);
            LorleVelToolTips.Set(_status, "BackgroundChecks_Status_ToolTip", false);
            LorleVelToolTips.Set(_completedOn, "BackgroundChecks_CompletedOn_ToolTip", false);
            LorleVelToolTips.Set(_completed, "BackgroundChecks_Completed_ToolTip", false);
            LorleVelToolTips.Set(_expiresOn, "BackgroundChecks_ExpiresOn_ToolTip", false);
            LorleVelToolTips.Set(_expires, "BackgroundChecks_Expires_ToolTip", false);
            LorleVelToolTips.Set(_trainingOn, "BackgroundChecks_ToggleTraining_ToolTip", false);
            LorleVelToolTips.Set(_trainingStatus, "BackgroundChecks_TrainingStatus_ToolTip", false);
            LorleVelToolTips.Set(_trainingCompletedOn, "BackgroundChecks_TrainingCompletedOn_ToolTip", false);
            LorleVelToolTips.Set(_trainingCompleted, "BackgroundChecks_TrainingCompleted_ToolTip", false);
            LorleVelToolTips.Set(_trainingExpiresOn, "BackgroundChecks_TrainingExpiresOn_ToolTip", false);
            LorleVelToolTips.Set(_trainingExpires, "BackgroundChecks_TrainingExpires_ToolTip", false);
            LorleVelToolTips.Set(_notes, "BackgroundChecks_TextNotes_ToolTip", false);
            LorleVelToolTips.Set(_warn, "BackgroundChecks_ToggleWarn_ToolTip", false);
            LorleVelToolTips.Set(_warnDays, "BackgroundChecks_NumericWarnDays_ToolTip", false);

            _focusPersonId = personId;
            // From here on, _detail switches whole parts of the form on or off.
            _detail = BackgroundCheckAccess.CanManage();

            Text = Strings.Get("BackgroundChecks_Form_Text");
            ClientSize = new Size(1248, 780);
            StartPosition = FormStartPosition.CenterScreen;
            Font = new Font("Segoe UI", 12F);
            BackColor = RockTheme.Page;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;

            RockHeaderBar header = new RockHeaderBar
            {
                Dock = DockStyle.Top,
                Height = 64,
                BackColor = RockTheme.Header
            };
            header.Controls.Add(new Label
            {
                Name = "LabelBrand",
                Text = Strings.Get("BackgroundChecks_Brand"),
                Font = new Font("Segoe UI Semibold", 16F),
                ForeColor = RockTheme.HeaderText,
                Location = new Point(20, 16),
                Size = new Size(220, 32)
            });
            header.Controls.Add(new Label
            {
                Name = "LabelPageTitle",
                Text = Strings.Get("BackgroundChecks_Form_Text"),
                Font = new Font("Segoe UI Semibold", 16F),
                ForeColor = RockTheme.HeaderText,
                TextAlign = ContentAlignment.MiddleRight,
                Location = new Point(460, 14),
                Size = new Size(760, 36)
            });

            Panel body = new Panel
            {
                Name = "PanelBody",
                Dock = DockStyle.Fill,
                BackColor = RockTheme.Page
            };

            RockBottomBar bottom = new RockBottomBar
            {
                Name = "RockBottomBar",
                Dock = DockStyle.Bottom,
                Height = 72,
                BackColor = RockTheme.Header
            };
            RockPillButton helpButton = new RockPillButton
            {
                Name = "ButtonHelp",
                Text = Strings.Get("BackgroundChecks_ButtonHelp"),
                CenterText = true,
                IsDanger = true,
                Font = new Font("Segoe UI Semibold", 14F),
                Location = new Point(944, 12),
                Size = new Size(120, 48)
            };
            LorleVelToolTips.Set(helpButton, "BackgroundChecks_ButtonHelp_ToolTip", false);
            helpButton.Click += (_, _) =>
            {
                FormGeneralHelp.Show(
                    this,
                    Strings.Get("BackgroundChecks_Form_Text"),
                    Strings.Get("BackgroundChecks_Help"),
                    "Background checks",
                    null,
                    null);
            };
            RockPillButton closeButton = new RockPillButton
            {
                Name = "ButtonClose",
                Text = Strings.Get("BackgroundChecks_ButtonClose"),
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 14F),
                Location = new Point(1076, 12),
                Size = new Size(156, 48)
            };
            LorleVelToolTips.Set(closeButton, "BackgroundChecks_ButtonClose_ToolTip", false);
            closeButton.Click += (_, _) => { Close(); };
            // Makes the Esc key act as the Close button.
            CancelButton = closeButton;
            RockPillButton printButton = new RockPillButton
            {
                Name = "ButtonPrint",
                Text = Strings.Get("BackgroundChecks_ButtonPrint"),
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 14F),
                Location = new Point(16, 12),
                Size = new Size(160, 48)
            };
            LorleVelToolTips.Set(printButton, "BackgroundChecks_ButtonPrint_ToolTip", false);
            printButton.Click += (_, _) => { PrintList(); };
            RockPillButton csvButton = new RockPillButton
            {
                Name = "ButtonCsv",
                Text = Strings.Get("BackgroundChecks_ButtonCsv"),
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 14F),
                Location = new Point(188, 12),
                Size = new Size(180, 48)
            };
            LorleVelToolTips.Set(csvButton, "BackgroundChecks_ButtonCsv_ToolTip", false);
            csvButton.Click += (_, _) => { SaveCsv(); };
            bottom.Controls.Add(printButton);
            bottom.Controls.Add(csvButton);
            bottom.Controls.Add(helpButton);
            bottom.Controls.Add(closeButton);

            // These controls exist only for users who may manage checks, so CurrentSettings reads
            // them only under the same condition.
            if (_detail)
            {
                _warn.Name = "ToggleWarn";
                _warn.Text = Strings.Get("BackgroundChecks_Warn");
                _warn.Font = new Font("Segoe UI Semibold", 12F);
                _warn.Location = new Point(384, 12);
                _warn.Size = new Size(330, 48);
                // Ticking or clearing the box enables or disables the day count and refilters at
                // once, so reminders take effect on the list before anything is saved.
                _warn.CheckedChanged += (_, _) =>
                {
                    _warnDays.Enabled = _warn.Checked;
                    if (!_filling) ApplyFilters();
                };
                bottom.Controls.Add(_warn);
                _warnDays.Name = "NumericWarnDays";
                _warnDays.Font = new Font("Segoe UI", 14F);
                _warnDays.Location = new Point(722, 18);
                _warnDays.Size = new Size(80, 36);
                // The count is kept to 1–365 days, starting at 30 until Reload applies the stored
                // value.
                _warnDays.Minimum = 1;
                _warnDays.Maximum = 365;
                _warnDays.Value = 30;
                _warnDays.ValueChanged += (_, _) => { if (!_filling) ApplyFilters(); };
                bottom.Controls.Add(_warnDays);
                RockPillButton saveButton = new RockPillButton
                {
                    Name = "ButtonSave",
                    Text = Strings.Get("BackgroundChecks_ButtonSave"),
                    CenterText = true,
                    IsPrimary = true,
                    Font = new Font("Segoe UI Semibold", 14F),
                    Location = new Point(812, 12),
                    Size = new Size(120, 48)
                };
                LorleVelToolTips.Set(saveButton, "BackgroundChecks_ButtonSave_ToolTip", false);
                saveButton.Click += (_, _) => { SaveCurrent(); };
                bottom.Controls.Add(saveButton);
            }

            // --- left: who needs checking -------------------------------

            _statusFilter.Name = "ComboStatusFilter";
            _statusFilter.DropDownStyle = ComboBoxStyle.DropDownList;
            _statusFilter.Font = new Font("Segoe UI", 14F);
            _statusFilter.Location = new Point(16, 12);
            _statusFilter.Size = new Size(280, 36);

            _expiryFilter.Name = "ComboExpiryFilter";
            _expiryFilter.DropDownStyle = ComboBoxStyle.DropDownList;
            _expiryFilter.Font = new Font("Segoe UI", 14F);
            _expiryFilter.Location = new Point(308, 12);
            _expiryFilter.Size = new Size(280, 36);
            // The expiry filter is filled in either case but shown only with _detail, and
            // ApplyFilters passes "all" for it otherwise.
            _expiryFilter.Visible = _detail;

            _counts.Name = "LabelCounts";
            _counts.Font = new Font("Segoe UI", 14F);
            _counts.Location = new Point(16, 56);
            _counts.Size = new Size(560, 32);

            _people.Name = "ListChecks";
            _people.Font = new Font("Segoe UI", 14F);
            _people.Location = new Point(16, 96);
            _people.Size = new Size(_detail ? 560 : 1200, 520);
            // Each selection change, whether from a click or from code, loads that row into the
            // editor through LoadSelected.
            _people.SelectedIndexChanged += (_, _) => { LoadSelected(); };

            body.Controls.Add(_statusFilter);
            body.Controls.Add(_expiryFilter);
            body.Controls.Add(_counts);
            body.Controls.Add(_people);

            if (_detail)
            {
                BuildEditor(body);
            }

            // The Fill panel is added first so the later header and bottom bar claim their docked
            // edges and the body fills what remains.
            Controls.Add(body);
            Controls.Add(bottom);
            Controls.Add(header);
            RockMnemonic.Apply(this);
            LorleVelToolTips.Attach(this);

            // Loading waits until the form is visible rather than running in the constructor.
            Shown += (_, _) => { Reload(); };
        }


        /// <summary>
        /// Entry point for showing the form modally. People without CanSee permission get a message
        /// and no form. A personId of 0 opens the list with no one focused.
        /// </summary>
        public static void Open(IWin32Window owner, int personId = 0)
        {
            if (!BackgroundCheckAccess.CanSee())
            {
                OwnedDialog.ShowMessage(
                    owner,
                    Strings.Get("BackgroundChecks_NeedPermission"),
                    Strings.Get("BackgroundChecks_Form_Text"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            // The using block disposes the form and its controls once the modal dialog closes.
            using (FormBackgroundChecks form = new FormBackgroundChecks(personId))
            {
                OwnedDialog.ShowDialogInFront(owner, form);
            }
        }


        /// <summary>
        /// Builds the right-hand editor: person picker, check status and dates, the optional
        /// training section, and notes. It runs only when _detail is true, so every editor field
        /// stays unplaced and unused otherwise.
        /// </summary>
        private void BuildEditor(Panel body)
        {
            _person.Name = "PersonPicker";
            _person.ShowPreferred = false;
            _person.Font = new Font("Segoe UI", 14F);
            _person.Location = new Point(600, 8);
            _person.Size = new Size(620, 150);
            _person.StartPeopleLookup(null, true);
            // Choosing someone in the picker loads their record, or clears the fields for a person
            // with no record yet.
            _person.PersonChosen += (_, _) => { LoadChosenPerson(); };
            body.Controls.Add(_person);

            body.Controls.Add(Caption("LabelStatus", Strings.Get("BackgroundChecks_LabelStatus"), 600, 168));
            FillStatus(_status, "ComboStatus", 820, 164);
            body.Controls.Add(_status);

            _attention.Name = "LabelAttention";
            _attention.Font = new Font("Segoe UI", 14F);
            _attention.Location = new Point(600, 210);
            _attention.Size = new Size(620, 32);
            body.Controls.Add(_attention);

            PlaceDateToggle(_completedOn, "ToggleCompleted", Strings.Get("BackgroundChecks_Completed"), 600, 250, _completed, "DateCompleted");
            PlaceDateToggle(_expiresOn, "ToggleExpires", Strings.Get("BackgroundChecks_Expires"), 600, 310, _expires, "DateExpires");
            body.Controls.Add(_completedOn);
            body.Controls.Add(_completed);
            body.Controls.Add(_expiresOn);
            body.Controls.Add(_expires);

            _trainingOn.Name = "ToggleTraining";
            _trainingOn.Text = Strings.Get("BackgroundChecks_TrackTraining");
            _trainingOn.Font = new Font("Segoe UI Semibold", 14F);
            _trainingOn.Location = new Point(600, 370);
            _trainingOn.Size = new Size(420, 48);
            _trainingOn.CheckedChanged += (_, _) => { ShowTrainingFields(); };
            body.Controls.Add(_trainingOn);
            body.Controls.Add(Caption("LabelTrainingStatus", Strings.Get("BackgroundChecks_TrainingStatus"), 600, 428));
            FillStatus(_trainingStatus, "ComboTrainingStatus", 820, 424);
            body.Controls.Add(_trainingStatus);
            PlaceDateToggle(_trainingCompletedOn, "ToggleTrainingCompleted", Strings.Get("BackgroundChecks_Completed"), 600, 468, _trainingCompleted, "DateTrainingCompleted");
            PlaceDateToggle(_trainingExpiresOn, "ToggleTrainingExpires", Strings.Get("BackgroundChecks_Expires"), 600, 528, _trainingExpires, "DateTrainingExpires");
            body.Controls.Add(_trainingCompletedOn);
            body.Controls.Add(_trainingCompleted);
            body.Controls.Add(_trainingExpiresOn);
            body.Controls.Add(_trainingExpires);

            _notes.Name = "TextNotes";
            _notes.Font = new Font("Segoe UI", 12F);
            _notes.Location = new Point(600, 590);
            _notes.Size = new Size(620, 48);
            // Notes are capped at 800 characters by the text box, and SaveCurrent trims them
            // before storing.
            _notes.MaxLength = 800;
            body.Controls.Add(Caption("LabelNotes", Strings.Get("BackgroundChecks_Notes"), 600, 556, 160));
            body.Controls.Add(_notes);

            // Sets the initial enabled state of the training fields to match the unticked training
            // toggle.
            ShowTrainingFields();
        }


        // --- data ---------------------------------------------------------


        private void Reload()
        {
            // Reading data a second time would also subscribe FilterChanged twice, so the guard
            // protects both.
            if (_loaded) return;
            _loaded = true;

            _settings = BackgroundCheckDatabase.Instance.ReadSettings();
            _all.Clear();
            _all.AddRange(BackgroundCheckDatabase.Instance.List());

            // Filling the combos sets SelectedIndex, and applying stored warn values fires their
            // change handlers. The flag keeps all of these from filtering a half-built state.
            _filling = true;
            try
            {
                FillFilters();
                if (_detail)
                {
                    _warn.Checked = _settings.WarnBefore;
                    // The stored day count goes through ClampDays before reaching the control,
                    // because NumericUpDown.Value throws when set outside its Minimum and Maximum.
                    _warnDays.Value = BackgroundCheckRules.ClampDays(_settings.WarnDays);
                    _warnDays.Enabled = _warn.Checked;
                }
            }
            finally
            {
                _filling = false;
            }
            // The filter handlers are attached only after the combos are filled, so the initial
            // selection does not trigger filtering. The one explicit ApplyFilters call below then
            // does the first fill.
            _statusFilter.SelectedIndexChanged += FilterChanged;
            _expiryFilter.SelectedIndexChanged += FilterChanged;
            ApplyFilters();
            // Selection happens after the list is built, because SelectPerson searches _shown.
            SelectPerson(_focusPersonId);
        }


        private void FilterChanged(object sender, EventArgs e)
        {
            if (!_filling) ApplyFilters();
        }


        /// <summary>
        /// Rebuilds _shown and the list box from _all using today's date and the reminder settings
        /// as they stand on the form. It updates the counts and then restores a selection. When the
        /// filter leaves no rows, it returns early and the editor keeps whatever it last showed.
        /// </summary>
        private void ApplyFilters()
        {
            BackgroundCheckSettings settings = CurrentSettings();
            string status = SelectedCode(_statusFilter);
            // Without _detail the expiry combo is hidden, so "all" is used whatever it holds.
            string expiry = _detail ? SelectedCode(_expiryFilter) : "all";
            _shown = BackgroundCheckRules.Filter(_all, status, expiry, DateTime.Today, settings);

            // The index is saved before Items.Clear drops the selection, so the same position can
            // be reselected in the new list.
            int before = _people.SelectedIndex;
            _people.Items.Clear();
            foreach (BackgroundCheckRecord row in _shown)
            {
                _people.Items.Add(BackgroundCheckRules.ListLine(row, _detail, DateTime.Today, settings));
            }

            (int due, int expiring) = BackgroundCheckRules.Counts(_shown, DateTime.Today, settings);
            _counts.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("BackgroundChecks_Counts"), due, expiring);

            if (_people.Items.Count == 0) return;
            // Keeps the old position when it still exists, otherwise falls back to the first row.
            // For example, index 5 in a new list of 3 rows becomes 0, while index 1 stays 1.
            int keep = (before >= 0 && before < _people.Items.Count) ? before : 0;
            // Assigning a new index fires SelectedIndexChanged and loads the row. When the index
            // is already the one wanted, no event fires, so LoadSelected is called directly to
            // keep the editor in step with the new _shown.
            if (_people.SelectedIndex != keep)
            {
                _people.SelectedIndex = keep;
            }
            else
            {
                LoadSelected();
            }
        }


        /// <summary>
        /// Shows the selected row in the editor. It does nothing without the editor, while _filling
        /// is set, or when the index falls outside _shown, as it does at -1 right after the list is
        /// cleared.
        /// </summary>
        private void LoadSelected()
        {
            if (!_detail || _filling) return;
            if (_people.SelectedIndex < 0 || _people.SelectedIndex >= _shown.Count) return;
            ShowRecord(_shown[_people.SelectedIndex]);
        }


        /// <summary>
        /// Called when a person is chosen in the picker. A person with a record in _all, even one
        /// hidden by the filters, gets that record. Anyone else gets blank fields with both
        /// statuses set to not_started, ready for a first save.
        /// </summary>
        private void LoadChosenPerson()
        {
            if (!_detail || _filling) return;
            int personId = _person.PersonId;
            if (personId <= 0) return;
            BackgroundCheckRecord record = _all.Find(row => row.PersonId == personId);
            if (record != null)
            {
                ShowRecord(record);
                return;
            }
            _filling = true;
            try
            {
                // Someone who has no record yet starts as not started.
                SelectCode(_status, "not_started");
                _completedOn.Checked = false;
                _expiresOn.Checked = false;
                _trainingOn.Checked = false;
                SelectCode(_trainingStatus, "not_started");
                _trainingCompletedOn.Checked = false;
                _trainingExpiresOn.Checked = false;
                _notes.Text = string.Empty;
                // With no record, the attention line is built from null, so the summary reflects
                // someone who has not been checked.
                _attention.Text = BackgroundCheckRules.PersonSummary(null, true, DateTime.Today, CurrentSettings());
                // Re-evaluates the training field states after the toggles were set directly while
                // _filling suppressed other reactions.
                ShowTrainingFields();
            }
            finally
            {
                _filling = false;
            }
        }


        /// <summary>
        /// Copies one record into every editor field under _filling, so the field changes it makes
        /// do not refilter the list or reload another record.
        /// </summary>
        private void ShowRecord(BackgroundCheckRecord row)
        {
            _filling = true;
            try
            {
                PeopleDatabase.Person person = PeopleDatabase.Instance.GetPersonById(row.PersonId, false);
                // A person missing from the people database still shows under the record's stored
                // name, and their id is kept so a later save still updates the same person.
                if (person.PersonId > 0)
                {
                    _person.ShowPerson(person);
                }
                else
                {
                    _person.SetTypedName(row.Name);
                    _person.KeepPersonId(row.PersonId);
                }
                // Stored status codes pass through Normalize before matching. SelectCode falls
                // back to the first item when no code matches.
                SelectCode(_status, BackgroundCheckRules.Normalize(row.CheckStatus));
                ShowDate(_completedOn, _completed, row.CheckCompleted);
                ShowDate(_expiresOn, _expires, row.CheckExpires);
                _trainingOn.Checked = row.TrainingTracked;
                SelectCode(_trainingStatus, BackgroundCheckRules.Normalize(row.TrainingStatus));
                ShowDate(_trainingCompletedOn, _trainingCompleted, row.TrainingCompleted);
                ShowDate(_trainingExpiresOn, _trainingExpires, row.TrainingExpires);
                _notes.Text = row.Notes ?? string.Empty;
                _attention.Text = BackgroundCheckRules.PersonSummary(row, true, DateTime.Today, CurrentSettings());
                // Called last because ShowDate enables the training date pickers by date alone.
                // This call disables them again when training is not tracked.
                ShowTrainingFields();
            }
            finally
            {
                _filling = false;
            }
        }


        // --- save / print -------------------------------------------------


        private void SaveCurrent()
        {
            if (!_detail) return;

            // The reminder settings are part of the saving, so no second
            // Save click is needed to make them stick.
            BackgroundCheckSettings settings = CurrentSettings();
            // When the settings fail to save, the record is not attempted and _settings keeps its
            // old value.
            if (!BackgroundCheckDatabase.Instance.SaveSettings(settings))
            {
                Tell(Strings.Get("BackgroundChecks_NotSaved"));
                return;
            }
            _settings = settings;

            // With no person chosen, only the settings are saved, and the list is refiltered to
            // reflect them.
            if (_person.PersonId <= 0)
            {
                ApplyFilters();
                return;
            }

            BackgroundCheckRecord record = new BackgroundCheckRecord
            {
                PersonId = _person.PersonId,
                Name = _person.DisplayName,
                CheckStatus = SelectedCode(_status),
                CheckCompleted = ChosenDate(_completedOn, _completed),
                CheckExpires = ChosenDate(_expiresOn, _expires),
                TrainingTracked = _trainingOn.Checked,
                TrainingStatus = SelectedCode(_trainingStatus),
                TrainingCompleted = ChosenDate(_trainingCompletedOn, _trainingCompleted),
                TrainingExpires = ChosenDate(_trainingExpiresOn, _trainingExpires),
                Notes = _notes.Text.Trim()
            };
            // Validate returns an empty string for a valid record. The two date codes get their
            // own message, and any other code, like a failed database save, gets the general
            // not-saved message.
            string check = BackgroundCheckRules.Validate(record);
            if (check == "dates" || check == "training_dates")
            {
                Tell(Strings.Get("BackgroundChecks_BadDates"));
                return;
            }
            if (check.Length > 0 || !BackgroundCheckDatabase.Instance.Save(record))
            {
                Tell(Strings.Get("BackgroundChecks_NotSaved"));
                return;
            }

            // After saving, the full list is reread so new or changed records appear. Reselecting
            // by id rather than by row position follows the person even if the filters move or
            // hide them.
            int personId = record.PersonId;
            _all.Clear();
            _all.AddRange(BackgroundCheckDatabase.Instance.List());
            ApplyFilters();
            SelectPerson(personId);
            Tell(Strings.Get("BackgroundChecks_Saved"));
        }


        /// <summary>
        /// Prints the text that Report builds from the filtered rows, one line per row of print.
        /// Cancelling the print dialog prints nothing, and any exception from printing is shown as
        /// a message.
        /// </summary>
        private void PrintList()
        {
            string report = BackgroundCheckRules.Report(_shown, _detail, DateTime.Today, CurrentSettings());
            try
            {
                using (PrintDocument document = new PrintDocument())
                {
                    document.DocumentName = Strings.Get("BackgroundChecks_PrintTitle");
                    // The line counter lives outside the PrintPage handler, so each page carries
                    // on where the previous one stopped.
                    int line = 0;
                    // Windows line endings are folded to \n first, so splitting leaves no stray \r
                    // characters on the printed lines.
                    string[] lines = report.Replace("\r\n", "\n").Split('\n');
                    document.PrintPage += (_, args) =>
                    {
                        float y = args.MarginBounds.Top;
                        using (Font font = new Font("Segoe UI", 11F))
                        {
                            // Lines are drawn while the next one still fits above the bottom
                            // margin, with each line taking the font height plus 4 pixels. For
                            // example, with a top margin of 100, a bottom of 1000 and a font
                            // height of 20, lines are drawn at y = 100, 124 and so on up to 964,
                            // giving 37 lines on the page.
                            while (line < lines.Length && y + font.Height < args.MarginBounds.Bottom)
                            {
                                args.Graphics?.DrawString(lines[line], font, Brushes.Black, args.MarginBounds.Left, y);
                                y += font.Height + 4;
                                line++;
                            }
                            // Asking for another page makes the handler run again with the counter
                            // still advanced.
                            args.HasMorePages = line < lines.Length;
                        }
                    };
                    using (PrintDialog dialog = new PrintDialog { Document = document, UseEXDialog = true })
                    {
                        if (OwnedDialog.ShowFileDialog(this, dialog) == DialogResult.OK)
                        {
                            TestRun.TryPrint(document);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Tell(exception.Message);
            }
        }


        /// <summary>
        /// Writes the filtered rows as CSV to a file the user picks. Cancelling the dialog writes
        /// nothing, and a failed write is reported in a message.
        /// </summary>
        private void SaveCsv()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = Strings.Get("BackgroundChecks_CsvFilter");
                dialog.FileName = "background-checks.csv";
                dialog.Title = Strings.Get("BackgroundChecks_ButtonCsv");
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK) return;
                try
                {
                    string csv = BackgroundCheckRules.Csv(_shown, _detail, DateTime.Today, CurrentSettings());
                    // Passing true to UTF8Encoding writes a byte order mark at the start of the
                    // file.
                    File.WriteAllText(dialog.FileName, csv, new UTF8Encoding(true));
                }
                catch (Exception exception)
                {
                    Tell(exception.Message);
                }
            }
        }


        /// <summary>The reminder settings as they stand on the form.</summary>
        private BackgroundCheckSettings CurrentSettings()
        {
            // Without the editor, the warn controls are never placed or set, so the stored
            // settings are used. With the editor, the controls' current values are used even
            // before they are saved, and the day count is clamped again.
            if (!_detail) return _settings;
            return new BackgroundCheckSettings
            {
                WarnBefore = _warn.Checked,
                WarnDays = BackgroundCheckRules.ClampDays((int)_warnDays.Value)
            };
        }


        /// <summary>
        /// Selects a person in the list. A person who is not listed is still
        /// shown in the editor, from their record or, with no record yet, from
        /// the people list.
        /// </summary>
        private void SelectPerson(int personId)
        {
            if (personId <= 0) return;
            for (int i = 0; i < _shown.Count; i++)
            {
                if (_shown[i].PersonId != personId) continue;
                _people.SelectedIndex = i;
                return;
            }
            if (!_detail) return;
            BackgroundCheckRecord record = _all.Find(item => item.PersonId == personId);
            if (record != null)
            {
                ShowRecord(record);
                return;
            }
            PeopleDatabase.Person known = PeopleDatabase.Instance.GetPersonById(personId, false);
            if (known.PersonId > 0) _person.ShowPerson(known);
        }


        /// <summary>
        /// The training status and tick boxes follow the training toggle. Each training date picker
        /// is enabled only when training is tracked and its own box is ticked.
        /// </summary>
        private void ShowTrainingFields()
        {
            bool tracked = _trainingOn.Checked;
            _trainingStatus.Enabled = tracked;
            _trainingCompletedOn.Enabled = tracked;
            _trainingExpiresOn.Enabled = tracked;
            _trainingCompleted.Enabled = tracked && _trainingCompletedOn.Checked;
            _trainingExpires.Enabled = tracked && _trainingExpiresOn.Checked;
        }


        // --- filters and lookups ------------------------------------------


        private void FillFilters()
        {
            _statusFilter.Items.Clear();
            AddFilter(_statusFilter, "all", Strings.Get("BackgroundChecks_FilterAll"));
            if (_detail)
            {
                foreach (string code in BackgroundCheckStatus.Stored)
                {
                    AddFilter(_statusFilter, code, BackgroundCheckRules.Label(code));
                }
                // Expiring is not one of the stored status codes. It is added as an extra filter
                // choice after them.
                AddFilter(_statusFilter, "expiring", BackgroundCheckRules.Label("expiring"));
            }
            else
            {
                AddFilter(_statusFilter, "cleared", Strings.Get("BackgroundChecks_StatusCleared"));
                AddFilter(_statusFilter, "needs", Strings.Get("BackgroundChecks_NeedsCheck"));
            }
            _statusFilter.SelectedIndex = 0;

            _expiryFilter.Items.Clear();
            AddFilter(_expiryFilter, "all", Strings.Get("BackgroundChecks_ExpiryAll"));
            AddFilter(_expiryFilter, "expired", Strings.Get("BackgroundChecks_ExpiryExpired"));
            AddFilter(_expiryFilter, "expiring", Strings.Get("BackgroundChecks_ExpiryExpiring"));
            AddFilter(_expiryFilter, "dated", Strings.Get("BackgroundChecks_ExpiryDated"));
            AddFilter(_expiryFilter, "undated", Strings.Get("BackgroundChecks_ExpiryUndated"));
            _expiryFilter.SelectedIndex = 0;
        }


        private static void AddFilter(ComboBox box, string code, string label)
        {
            box.Items.Add(new FilterItem(code, label));
        }


        /// <summary>
        /// Sets up a status combo, fills it with the stored status codes under their display
        /// labels, and starts it on the first one. The check status and training status combos
        /// share it.
        /// </summary>
        private static void FillStatus(ComboBox box, string name, int x, int y)
        {
            box.Name = name;
            box.DropDownStyle = ComboBoxStyle.DropDownList;
            box.Font = new Font("Segoe UI", 14F);
            box.Location = new Point(x, y);
            box.Size = new Size(280, 36);
            foreach (string code in BackgroundCheckStatus.Stored)
            {
                box.Items.Add(new FilterItem(code, BackgroundCheckRules.Label(code)));
            }
            if (box.Items.Count > 0) box.SelectedIndex = 0;
        }


        /// <summary>
        /// Selects the item with the given code. An unknown code selects the first item instead, so
        /// the combo never stays blank while it has items.
        /// </summary>
        private static void SelectCode(ComboBox box, string code)
        {
            for (int i = 0; i < box.Items.Count; i++)
            {
                if (box.Items[i] is FilterItem item && item.Code == code)
                {
                    box.SelectedIndex = i;
                    return;
                }
            }
            if (box.Items.Count > 0) box.SelectedIndex = 0;
        }


        /// <summary>
        /// Returns "all" whenever no FilterItem is selected, matching the code used for the "no
        /// filter" choices.
        /// </summary>
        private static string SelectedCode(ComboBox box)
        {
            return box.SelectedItem is FilterItem item ? item.Code : "all";
        }


        /// <summary>
        /// Lays out a tick box with its date beside it: the date only counts
        /// when the box is ticked, which is how a check with no date is recorded.
        /// </summary>
        private void PlaceDateToggle(RockToggle toggle, string toggleName, string text,
            int x, int y, DateTimePicker picker, string pickerName)
        {
            toggle.Name = toggleName;
            toggle.Text = text;
            toggle.Font = new Font("Segoe UI Semibold", 14F);
            toggle.Location = new Point(x, y);
            toggle.Size = new Size(280, 48);

            picker.Name = pickerName;
            picker.Font = new Font("Segoe UI", 14F);
            picker.Format = DateTimePickerFormat.Short;
            picker.Location = new Point(x + 300, y + 6);
            picker.Size = new Size(200, 36);
            picker.Enabled = false;

            // The picker is enabled only when its toggle is both ticked and itself enabled, so a
            // date inside an untracked training section stays disabled even when its box is
            // ticked.
            toggle.CheckedChanged += (_, _) => { picker.Enabled = toggle.Checked && toggle.Enabled; };
        }


        /// <summary>
        /// Sets the picker's Enabled state here as well as through the toggle handler, because that
        /// handler does not run when Checked is already at the value being set. A null date leaves
        /// the picker's old value in place but unticked.
        /// </summary>
        private static void ShowDate(RockToggle toggle, DateTimePicker picker, DateTime? day)
        {
            toggle.Checked = day.HasValue;
            picker.Enabled = day.HasValue;
            if (day.HasValue) picker.Value = day.Value.Date;
        }


        private static DateTime? ChosenDate(RockToggle toggle, DateTimePicker picker)
        {
            // Only the date part is kept. For example, a picker holding 3:15 PM on a day returns
            // midnight of that same day.
            return toggle.Checked ? picker.Value.Date : (DateTime?)null;
        }


        private static Label Caption(string name, string text, int x, int y, int width = 200)
        {
            return new Label
            {
                Name = name,
                Text = text,
                Font = new Font("Segoe UI", 14F),
                Location = new Point(x, y),
                Size = new Size(width, 32)
            };
        }


        /// <summary>
        /// Shows an information message owned by this form, using the form title as its caption.
        /// </summary>
        private void Tell(string message)
        {
            OwnedDialog.ShowMessage(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }


        /// <summary>
        /// Holds a code together with its display label for the combo boxes. The combo shows Label
        /// through ToString, while filters and saved records use Code.
        /// </summary>
        private sealed class FilterItem
        {
            public FilterItem(string code, string label)
            {
                Code = code;
                Label = label;
            }

            public string Code { get; }

            public string Label { get; }

            public override string ToString()
            {
                return Label;
            }
        }
    }
}
