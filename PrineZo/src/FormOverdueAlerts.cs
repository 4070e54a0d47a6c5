/*
 * Loads the overdue-alert settings and the list of people when the form is first shown, copies the
 * steps into a working list, and builds one row panel per step inside the scrolling steps panel.
 * Each row's controls write edits straight back into that list through handlers that hold the
 * row's index; a filling flag mutes these handlers while rows are being built. The add, move and
 * remove buttons act on the selected index, renumber sort orders and rebuild every row, so row
 * indexes keep matching list positions. Saving checks each "person" step for a chosen person,
 * writes the list, then reloads what was stored. Sample mode fills in fixed people and default
 * steps and blocks saving.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PrineZo.CustomControls;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Editor for the overdue-task alert steps: who is told when a task is left
    /// unfinished, and how many days each step waits after the one before it.
    /// </summary>
    public class FormOverdueAlerts : Form
    {
        /// <summary>
        /// Vertical pitch of one step row: rows sit at index * ROW_HEIGHT and are 4 pixels shorter,
        /// leaving a gap, so the third step (index 2) starts at 224.
        /// </summary>
        private const int ROW_HEIGHT = 112;

        /// <summary>
        /// Set only by ShowSample; it skips database loading in Shown, blocks saving and skips the
        /// People lookup in BuildRow.
        /// </summary>
        private bool _sample;
        /// <summary>
        /// True while RebuildRows sets control values, so the SelectedIndex and Value assignments
        /// in BuildRow do not write back into the list or move the selection.
        /// </summary>
        private bool _filling;
        /// <summary>
        /// Working copy of the steps in display order; list position equals row index, and this
        /// same list is handed to the save call.
        /// </summary>
        private readonly List<OverdueAlertLevel> _levels = new List<OverdueAlertLevel>();
        /// <summary>
        /// People whose ids BuildRow resolves to names for each step's picker; must be filled
        /// before ShowSettings runs.
        /// </summary>
        private readonly List<OverdueAlertPersonChoice> _people = new List<OverdueAlertPersonChoice>();
        private readonly List<Panel> _rows = new List<Panel>();
        /// <summary>
        /// Index of the step the buttons act on, or -1 when there is none.
        /// </summary>
        private int _selected = -1;

        public FormOverdueAlerts()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent so the tooltips and mnemonics find the controls
            // already created.
            PrineZo.UI.LorleVelToolTips.Attach(this);
            PrineZo.UI.RockMnemonic.Apply(this);
        }

        /// <summary>
        /// Shows the editor with sample people and the default steps; saving is
        /// not possible in this mode.
        /// </summary>
        public static void ShowSample(Form owner)
        {
            FormOverdueAlerts form = new FormOverdueAlerts();
            form._sample = true;
            form._people.Add(new OverdueAlertPersonChoice(1, "Helen Marlowe"));
            form._people.Add(new OverdueAlertPersonChoice(2, "Alex Rivera"));
            OverdueAlertSettings settings = OverdueAlertSettings.CreateDefault();
            // CreateDefault must return at least two steps, or these indexers throw.
            settings.Levels[0].LevelId = 1;
            settings.Levels[1].LevelId = 2;

            form.ShowSettings(settings);
            form.LabelStatus.Text = Strings.Get("OverdueAlerts_SampleNote");
            ScreenshotSampleWindow.Show(form, owner);
        }

        /// <summary>
        /// Sample mode returns early so its fixed people and steps are not replaced. People are
        /// loaded before ShowSettings because BuildRow looks up names in them.
        /// </summary>
        private void FormOverdueAlerts_Shown(object sender, EventArgs e)
        {
            if (this._sample)
            {
                return;
            }

            this._people.Clear();
            this._people.AddRange(PrineZoDatabase.Instance.ListOverdueAlertPeople());
            this.ShowSettings(PrineZoDatabase.Instance.ReadOverdueAlertSettings());
        }

        /// <summary>
        /// A null argument falls back to the defaults. Each step is copied into a new object with
        /// its role normalized and its days clamped, so edits never touch the settings object
        /// passed in.
        /// </summary>
        private void ShowSettings(OverdueAlertSettings settings)
        {
            OverdueAlertSettings value = settings ?? OverdueAlertSettings.CreateDefault();
            this.CheckBoxEnabled.Checked = value.Enabled;
            this._levels.Clear();
            foreach (OverdueAlertLevel level in value.Levels)
            {
                this._levels.Add(new OverdueAlertLevel
                {
                    LevelId = level.LevelId,
                    SortOrder = level.SortOrder,
                    Who = OverdueAlertRules.NormalizeWho(level.Who),
                    DaysAfterPrevious = OverdueAlertRules.ClampDays(level.DaysAfterPrevious),
                    PersonId = level.PersonId
                });
            }

            // Keeps the selection inside the new list, e.g. a selection of 3 with 2 steps loaded
            // becomes 1; with no steps it becomes -1.
            if (this._selected >= this._levels.Count)
            {
                this._selected = this._levels.Count - 1;
            }
            this.RebuildRows();
        }

        private void RebuildRows()
        {
            // Old rows are removed and disposed before new ones are built, so no stale handlers or
            // controls remain in the panel.
            this.PanelSteps.SuspendLayout();
            foreach (Panel row in this._rows)
            {
                this.PanelSteps.Controls.Remove(row);
                row.Dispose();
            }
            this._rows.Clear();

            this._filling = true;
            try
            {
                for (int index = 0; index < this._levels.Count; index++)
                {
                    Panel row = this.BuildRow(index);
                    // AutoScrollPosition is zero or negative once the panel is scrolled, so adding
                    // it places each row by its content position; scrolled down 50, row 1 goes to
                    // 112 - 50 = 62.
                    row.Location = new Point(this.PanelSteps.AutoScrollPosition.X, index * ROW_HEIGHT + this.PanelSteps.AutoScrollPosition.Y);
                    // Rows are never narrower than 900 pixels, whatever the panel width.
                    row.Width = Math.Max(900, this.PanelSteps.ClientSize.Width - 8);
                    this.PanelSteps.Controls.Add(row);
                    this._rows.Add(row);
                }
            }
            finally
            {
                // Cleared in finally so a failure while building a row cannot leave every edit
                // handler muted.
                this._filling = false;
            }

            this.PanelSteps.ResumeLayout();
            // Painting runs after all rows exist, and the selected row is then scrolled into view.
            this.PaintSelection();
            if (this._selected >= 0 && this._selected < this._rows.Count)
            {
                this.PanelSteps.ScrollControlIntoView(this._rows[this._selected]);
            }
        }

        /// <summary>
        /// Builds one step row: step number, role list, days box, and a person picker shown only
        /// for the "person" role.
        /// </summary>
        private Panel BuildRow(int index)
        {
            OverdueAlertLevel level = this._levels[index];
            Panel row = new Panel { Height = ROW_HEIGHT - 4, BackColor = RockTheme.Card, Tag = index };

            Label stepLabel = new Label
            {
                AutoSize = false,
                Font = new Font("Segoe UI Semibold", 12F),
                ForeColor = RockTheme.Label,
                Location = new Point(8, 12),
                Size = new Size(88, 28),
                Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("OverdueAlerts_Step"), index + 1)
            };

            ComboBox who = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 12F),
                Location = new Point(104, 8),
                Size = new Size(280, 36)
            };
            LorleVelToolTips.Set(who, "OverdueAlerts_Who_ToolTip", false);
            who.Items.Add(Strings.Get("OverdueAlerts_WhoAssigned"));
            who.Items.Add(Strings.Get("OverdueAlerts_WhoPastor"));
            who.Items.Add(Strings.Get("OverdueAlerts_WhoPerson"));
            // Items must stay in the order WhoIndex and WhoValue expect: assigned, pastor, person.
            who.SelectedIndex = WhoIndex(level.Who);

            NumericUpDown days = new NumericUpDown
            {
                Font = new Font("Segoe UI", 12F),
                Location = new Point(396, 8),
                Maximum = 365M,
                Minimum = 0M,
                Size = new Size(88, 36),
                Value = OverdueAlertRules.ClampDays(level.DaysAfterPrevious)
            };
            LorleVelToolTips.Set(days, "OverdueAlerts_Days_ToolTip", false);

            Label daysLabel = new Label
            {
                AutoSize = false,
                Font = new Font("Segoe UI", 12F),
                ForeColor = RockTheme.Label,
                Location = new Point(492, 12),
                Size = new Size(64, 28),
                Text = Strings.Get("OverdueAlerts_LabelDays_Text")
            };

            PersonNameContactControl personPicker = new PersonNameContactControl
            {
                Name = "PersonPicker" + index.ToString(CultureInfo.InvariantCulture),
                Visible = level.Who == "person"
            };
            personPicker.PlaceNamesOnly(row, 560, 8, 400);
            // The step row is too short for the Matches list, so the steps card holds the list,
            // and each time it fills it is placed over this step's role and days.
            personPicker.DockMatchesUnder(this.PanelSteps, Strings.PersonNameContactControl__matchCaption_Text, this.PanelSteps.Left + 104, 448);
            personPicker.ShowMatchesOver(who);
            OverdueAlertPersonChoice chosen = null;
            foreach (OverdueAlertPersonChoice candidate in this._people)
            {
                // A PersonId of 0 or less means no person, so it must not match a choice that
                // happens to carry that id.
                if (candidate.PersonId == level.PersonId && level.PersonId > 0)
                {
                    chosen = candidate;
                    break;
                }
            }
            if (chosen != null)
            {
                personPicker.SetTypedName(chosen.Name);
                personPicker.KeepPersonId(chosen.PersonId);
            }
            else if (level.PersonId > 0 && !this._sample)
            {
                // The picker finds anyone in People, not only the users listed above, so a chosen
                // person who is not a user is read back from People.
                PeopleDatabase.Person person = PeopleDatabase.Instance.GetPersonById(level.PersonId, false);
                // The person is shown only when the returned record carries the requested id.
                if (person.PersonId == level.PersonId)
                {
                    personPicker.ShowPerson(person);
                }
            }

            // The handlers below use this index; the count check in each guards against a row
            // whose step has since gone from the list.
            int captured = index;
            who.SelectedIndexChanged += (s, e) =>
            {
                if (!this._filling && captured < this._levels.Count)
                {
                    // A role change updates the step and shows or hides the picker straight away,
                    // with no rebuild.
                    this._levels[captured].Who = WhoValue(who.SelectedIndex);
                    personPicker.Visible = this._levels[captured].Who == "person";
                    this.SelectRow(captured);
                }
            };
            days.ValueChanged += (s, e) =>
            {
                if (!this._filling && captured < this._levels.Count)
                {
                    this._levels[captured].DaysAfterPrevious = OverdueAlertRules.ClampDays((int)days.Value);
                    this.SelectRow(captured);
                }
            };
            personPicker.PersonChosen += (s, e) =>
            {
                if (!this._filling && captured < this._levels.Count)
                {
                    this._levels[captured].PersonId = personPicker.PersonId;
                    this.SelectRow(captured);
                }
            };
            personPicker.NamesChanged += (s, e) =>
            {
                if (!this._filling && captured < this._levels.Count)
                {
                    // Typing after a choice leaves a different person than the saved one,
                    // so the stored person is dropped until somebody is chosen again.
                    if (personPicker.PersonId <= 0)
                    {
                        this._levels[captured].PersonId = 0;
                    }
                }
            };

            // Selecting a row chooses which step the buttons act on.
            EventHandler select = (s, e) => this.SelectRow(captured);
            // The row and its two labels select the step on click; the role list, days box and
            // picker select it through their change handlers.
            row.Click += select;
            stepLabel.Click += select;
            daysLabel.Click += select;

            row.Controls.Add(stepLabel);
            row.Controls.Add(who);
            row.Controls.Add(days);
            row.Controls.Add(daysLabel);
            row.Controls.Add(personPicker);
            return row;
        }

        private void SelectRow(int index)
        {
            this._selected = index;
            this.PaintSelection();
        }

        /// <summary>
        /// Colors only the selected row; an index of -1 leaves every row plain.
        /// </summary>
        private void PaintSelection()
        {
            for (int index = 0; index < this._rows.Count; index++)
            {
                this._rows[index].BackColor = index == this._selected ? RockTheme.LightPill : RockTheme.Card;
            }
        }

        private void ButtonAddStep_Click(object sender, EventArgs e)
        {
            // New steps go at the end with the assigned role and 2 days and become the selection,
            // which RebuildRows scrolls into view. No LevelId is set here.
            this._levels.Add(new OverdueAlertLevel { SortOrder = this._levels.Count + 1, Who = "assigned", DaysAfterPrevious = 2 });
            this._selected = this._levels.Count - 1;
            this.LabelStatus.Text = string.Empty;
            this.RebuildRows();
        }

        private void ButtonMoveEarlier_Click(object sender, EventArgs e)
        {
            if (!this.HasSelection() || this._selected == 0)
            {
                return;
            }

            // Swaps the step with the one before it and moves the selection along, e.g. selection
            // 2 is removed, the selection becomes 1, and the step is inserted at 1.
            OverdueAlertLevel level = this._levels[this._selected];
            this._levels.RemoveAt(this._selected);
            this._selected -= 1;
            this._levels.Insert(this._selected, level);
            this.Renumber();
            this.RebuildRows();
        }

        private void ButtonMoveLater_Click(object sender, EventArgs e)
        {
            if (!this.HasSelection() || this._selected >= this._levels.Count - 1)
            {
                return;
            }

            // Removing first shortens the list, so inserting at the next index lands after the old
            // neighbour: [A,B,C] with A selected becomes [B,C], then [B,A,C].
            OverdueAlertLevel level = this._levels[this._selected];
            this._levels.RemoveAt(this._selected);
            this._selected += 1;
            this._levels.Insert(this._selected, level);
            this.Renumber();
            this.RebuildRows();
        }

        private void ButtonRemoveStep_Click(object sender, EventArgs e)
        {
            if (!this.HasSelection())
            {
                return;
            }

            // Removing the last step moves the selection to the new last step; removing the only
            // step leaves -1.
            this._levels.RemoveAt(this._selected);
            if (this._selected >= this._levels.Count)
            {
                this._selected = this._levels.Count - 1;
            }
            this.Renumber();
            this.RebuildRows();
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            if (this._sample)
            {
                this.LabelStatus.Text = Strings.Get("OverdueAlerts_SampleNote");
                return;
            }

            // Checking stops at the first "person" step with no one chosen, and nothing is
            // written.
            foreach (OverdueAlertLevel level in this._levels)
            {
                if (level.Who == "person" && level.PersonId <= 0)
                {
                    this.LabelStatus.Text = Strings.Get("OverdueAlerts_NeedPerson");
                    return;
                }
            }

            // Sort orders are rewritten 1..n from list order right before saving, and the working
            // list itself becomes Levels.
            this.Renumber();
            OverdueAlertSettings settings = new OverdueAlertSettings
            {
                Enabled = this.CheckBoxEnabled.Checked,
                Levels = this._levels
            };
            // On failure the edits stay on screen so the user can try again.
            if (!PrineZoDatabase.Instance.SaveOverdueAlertSettings(settings))
            {
                this.LabelStatus.Text = Strings.Get("OverdueAlerts_SaveFailed");
                return;
            }

            // Reloading shows what the database holds after the save, including any ids it
            // assigned.
            this.ShowSettings(PrineZoDatabase.Instance.ReadOverdueAlertSettings());
            this.LabelStatus.Text = Strings.Get("OverdueAlerts_Saved");
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            FormGeneralHelp.Show(this, Strings.Get("OverdueAlerts_Form_Text"), Strings.Get("OverdueAlerts_Help"), "App Settings", null, null);
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Besides answering, it puts the select-a-step prompt in the status label when nothing
        /// valid is selected.
        /// </summary>
        private bool HasSelection()
        {
            if (this._selected >= 0 && this._selected < this._levels.Count)
            {
                return true;
            }

            this.LabelStatus.Text = Strings.Get("OverdueAlerts_SelectStep");
            return false;
        }

        /// <summary>
        /// Sort orders are 1-based, matching list positions: index 0 gets 1.
        /// </summary>
        private void Renumber()
        {
            for (int index = 0; index < this._levels.Count; index++)
            {
                this._levels[index].SortOrder = index + 1;
            }
        }

        /// <summary>
        /// Any value other than "pastor" or "person", including null, maps to the first item,
        /// "assigned".
        /// </summary>
        private static int WhoIndex(string who)
        {
            if (who == "pastor")
            {
                return 1;
            }
            return who == "person" ? 2 : 0;
        }

        /// <summary>
        /// Inverse of WhoIndex; any index other than 1 or 2, including -1 for no selection, gives
        /// "assigned".
        /// </summary>
        private static string WhoValue(int index)
        {
            if (index == 1)
            {
                return "pastor";
            }
            return index == 2 ? "person" : "assigned";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardEnabled;
        private RockToggle CheckBoxEnabled;
        private RockCardPanel CardSteps;
        private Label LabelSteps;
        private Panel PanelSteps;
        private RockPillButton ButtonAddStep;
        private RockPillButton ButtonMoveEarlier;
        private RockPillButton ButtonMoveLater;
        private RockPillButton ButtonRemoveStep;
        private Label LabelStatus;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonSave;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonClose;

        /// <summary>
        /// Lays out the header, the enabled card, the steps card with its buttons and status line,
        /// and the bottom bar. Shown is wired here to load data; Save is the accept button and
        /// Close the cancel button.
        /// </summary>
        private void InitializeComponent()
        {
            this.RockHeaderBar = new RockHeaderBar();
            this.LabelBrand = new Label();
            this.LabelPageTitle = new Label();
            this.PanelBody = new Panel();
            this.CardEnabled = new RockCardPanel();
            this.CheckBoxEnabled = new RockToggle();
            this.CardSteps = new RockCardPanel();
            this.LabelSteps = new Label();
            this.PanelSteps = new Panel();
            this.ButtonAddStep = new RockPillButton();
            this.ButtonMoveEarlier = new RockPillButton();
            this.ButtonMoveLater = new RockPillButton();
            this.ButtonRemoveStep = new RockPillButton();
            this.LabelStatus = new Label();
            this.RockBottomBar = new RockBottomBar();
            this.ButtonSave = new RockPillButton();
            this.ButtonHelp = new RockPillButton();
            this.ButtonClose = new RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.CardEnabled.SuspendLayout();
            this.CardSteps.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // RockHeaderBar
            // 
            this.RockHeaderBar.BackColor = RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = DockStyle.Top;
            this.RockHeaderBar.ForeColor = RockTheme.HeaderText;
            this.RockHeaderBar.Location = new Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new Size(1040, 64);
            this.RockHeaderBar.TabIndex = 0;
            // 
            // LabelBrand
            // 
            this.LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelBrand.ForeColor = RockTheme.HeaderText;
            this.LabelBrand.Location = new Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new Size(220, 32);
            this.LabelBrand.Text = Strings.OverdueAlerts_LabelBrand_Text;
            // 
            // LabelPageTitle
            // 
            this.LabelPageTitle.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
            this.LabelPageTitle.Location = new Point(250, 14);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new Size(770, 36);
            this.LabelPageTitle.Text = Strings.OverdueAlerts_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            this.PanelBody.BackColor = RockTheme.Page;
            this.PanelBody.Controls.Add(this.CardEnabled);
            this.PanelBody.Controls.Add(this.CardSteps);
            this.PanelBody.Dock = DockStyle.Fill;
            this.PanelBody.Location = new Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Size = new Size(1040, 584);
            this.PanelBody.TabIndex = 1;
            // 
            // CardEnabled
            // 
            this.CardEnabled.BackColor = RockTheme.Card;
            this.CardEnabled.Controls.Add(this.CheckBoxEnabled);
            this.CardEnabled.Location = new Point(16, 16);
            this.CardEnabled.Name = "CardEnabled";
            this.CardEnabled.Size = new Size(1008, 112);
            this.CardEnabled.TabIndex = 0;
            this.CardEnabled.Title = Strings.OverdueAlerts_CardEnabled_Title;
            // 
            // CheckBoxEnabled
            // 
            this.CheckBoxEnabled.BackColor = RockTheme.Card;
            this.CheckBoxEnabled.Checked = true;
            this.CheckBoxEnabled.CheckState = CheckState.Checked;
            this.CheckBoxEnabled.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.CheckBoxEnabled.ForeColor = RockTheme.Label;
            this.CheckBoxEnabled.Location = new Point(24, 52);
            this.CheckBoxEnabled.Name = "CheckBoxEnabled";
            this.CheckBoxEnabled.Size = new Size(960, 48);
            this.CheckBoxEnabled.Text = Strings.OverdueAlerts_CheckBoxEnabled_Text;
            // 
            // CardSteps
            // 
            this.CardSteps.BackColor = RockTheme.Card;
            this.CardSteps.Controls.Add(this.LabelSteps);
            this.CardSteps.Controls.Add(this.PanelSteps);
            this.CardSteps.Controls.Add(this.ButtonAddStep);
            this.CardSteps.Controls.Add(this.ButtonMoveEarlier);
            this.CardSteps.Controls.Add(this.ButtonMoveLater);
            this.CardSteps.Controls.Add(this.ButtonRemoveStep);
            this.CardSteps.Controls.Add(this.LabelStatus);
            this.CardSteps.Location = new Point(16, 144);
            this.CardSteps.Name = "CardSteps";
            this.CardSteps.Size = new Size(1008, 424);
            this.CardSteps.TabIndex = 1;
            this.CardSteps.Title = Strings.OverdueAlerts_CardSteps_Title;
            // 
            // LabelSteps
            // 
            this.LabelSteps.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelSteps.ForeColor = RockTheme.Label;
            this.LabelSteps.Location = new Point(24, 52);
            this.LabelSteps.Name = "LabelSteps";
            this.LabelSteps.Size = new Size(960, 56);
            this.LabelSteps.Text = Strings.OverdueAlerts_LabelSteps_Text;
            // 
            // PanelSteps
            // 
            this.PanelSteps.AutoScroll = true;
            this.PanelSteps.BackColor = RockTheme.Card;
            this.PanelSteps.Location = new Point(24, 116);
            this.PanelSteps.Name = "PanelSteps";
            this.PanelSteps.Size = new Size(960, 200);
            this.PanelSteps.TabIndex = 1;
            // 
            // ButtonAddStep
            // 
            this.ButtonAddStep.CenterText = true;
            this.ButtonAddStep.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonAddStep.Location = new Point(24, 328);
            this.ButtonAddStep.Name = "ButtonAddStep";
            this.ButtonAddStep.Size = new Size(180, 48);
            this.ButtonAddStep.Text = Strings.OverdueAlerts_ButtonAddStep_Text;
            this.ButtonAddStep.Click += new EventHandler(this.ButtonAddStep_Click);
            // 
            // ButtonMoveEarlier
            // 
            this.ButtonMoveEarlier.CenterText = true;
            this.ButtonMoveEarlier.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonMoveEarlier.Location = new Point(216, 328);
            this.ButtonMoveEarlier.Name = "ButtonMoveEarlier";
            this.ButtonMoveEarlier.Size = new Size(270, 48);
            this.ButtonMoveEarlier.Text = Strings.OverdueAlerts_ButtonMoveEarlier_Text;
            this.ButtonMoveEarlier.Click += new EventHandler(this.ButtonMoveEarlier_Click);
            // 
            // ButtonMoveLater
            // 
            this.ButtonMoveLater.CenterText = true;
            this.ButtonMoveLater.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonMoveLater.Location = new Point(498, 328);
            this.ButtonMoveLater.Name = "ButtonMoveLater";
            this.ButtonMoveLater.Size = new Size(250, 48);
            this.ButtonMoveLater.Text = Strings.OverdueAlerts_ButtonMoveLater_Text;
            this.ButtonMoveLater.Click += new EventHandler(this.ButtonMoveLater_Click);
            // 
            // ButtonRemoveStep
            // 
            this.ButtonRemoveStep.CenterText = true;
            this.ButtonRemoveStep.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonRemoveStep.Location = new Point(760, 328);
            this.ButtonRemoveStep.Name = "ButtonRemoveStep";
            this.ButtonRemoveStep.Size = new Size(220, 48);
            this.ButtonRemoveStep.Text = Strings.OverdueAlerts_ButtonRemoveStep_Text;
            this.ButtonRemoveStep.Click += new EventHandler(this.ButtonRemoveStep_Click);
            // 
            // LabelStatus
            // 
            this.LabelStatus.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelStatus.ForeColor = RockTheme.Label;
            this.LabelStatus.Location = new Point(24, 384);
            this.LabelStatus.Name = "LabelStatus";
            this.LabelStatus.Size = new Size(960, 28);
            // 
            // ButtonSave
            // 
            this.ButtonSave.CenterText = true;
            this.ButtonSave.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonSave.IsPrimary = true;
            this.ButtonSave.Location = new Point(16, 12);
            this.ButtonSave.Name = "ButtonSave";
            this.ButtonSave.Size = new Size(280, 48);
            this.ButtonSave.Text = Strings.OverdueAlerts_ButtonSave_Text;
            this.ButtonSave.Click += new EventHandler(this.ButtonSave_Click);
            // 
            // ButtonHelp
            // 
            this.ButtonHelp.CenterText = true;
            this.ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonHelp.IsDanger = true;
            this.ButtonHelp.Location = new Point(736, 12);
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new Size(120, 48);
            this.ButtonHelp.Text = Strings.OverdueAlerts_ButtonHelp_Text;
            this.ButtonHelp.Click += new EventHandler(this.ButtonHelp_Click);
            // 
            // ButtonClose
            // 
            this.ButtonClose.CenterText = true;
            this.ButtonClose.DialogResult = DialogResult.Cancel;
            this.ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonClose.IsLight = true;
            this.ButtonClose.Location = new Point(868, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new Size(160, 48);
            this.ButtonClose.Text = Strings.OverdueAlerts_ButtonClose_Text;
            this.ButtonClose.Click += new EventHandler(this.ButtonClose_Click);
            // 
            // RockBottomBar
            // 
            this.RockBottomBar.BackColor = RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonSave);
            this.RockBottomBar.Controls.Add(this.ButtonHelp);
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Dock = DockStyle.Bottom;
            this.RockBottomBar.ForeColor = RockTheme.HeaderText;
            this.RockBottomBar.Location = new Point(0, 648);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new Size(1040, 72);
            this.RockBottomBar.TabIndex = 2;
            // 
            // FormOverdueAlerts
            // 
            this.AcceptButton = this.ButtonSave;
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = RockTheme.Page;
            this.CancelButton = this.ButtonClose;
            this.ClientSize = new Size(1040, 720);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormOverdueAlerts";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Strings.OverdueAlerts_Form_Text;
            this.Shown += new EventHandler(this.FormOverdueAlerts_Shown);
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.CardEnabled.ResumeLayout(false);
            this.CardSteps.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
