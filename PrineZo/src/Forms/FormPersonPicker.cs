/*
 * Shows a modal dialog that lets the user pick one person from the people database and returns
 * that person through SelectedPerson with DialogResult OK. At run time the constructor hides the
 * designed search box and grid and puts a name-and-contact lookup control in the card. Choosing a
 * person in that control, or pressing Select, goes through AcceptChosen. Callers may call
 * PrefillName and HidePeopleAlreadyInGroup before showing the dialog, and the prefill lookup runs
 * in OnShown. A grid path (LoadPeople, TrySelectCurrentRow) reads the same hidden-ID set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo.Forms
{
    public class FormPersonPicker : Form
    {
        /// <summary>
        /// Stays null when the form is built in the designer, because the constructor returns
        /// before creating it, so the methods below null-check it.
        /// </summary>
        private CustomControls.PersonNameContactControl _names;
        /// <summary>
        /// Set by PrefillName and cleared by OnShown, so the prefilled lookup runs at most once per
        /// prefill.
        /// </summary>
        private bool _prefillPending;

        private IContainer components;
        private UI.RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private UI.RockCardPanel CardPeople;
        private Label labelSearch;
        private TextBox txtSearch;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridView dataGridViewPeople;
        private UI.RockBottomBar RockBottomBar;
        private UI.RockPillButton ButtonSelectPersonCancel;
        private UI.RockPillButton ButtonSelect;

        /// <summary>
        /// Assigned only when a selection is accepted, so it stays null if the user cancels.
        /// </summary>
        public PeopleDatabase.Person? SelectedPerson { get; private set; }

        // Person IDs to hide from the picker's result list (e.g. those already in
        // the group being added to). Lets callers exclude members without the
        // picker knowing anything about groups.
        private readonly HashSet<int> _hiddenPersonIds = new();

        public FormPersonPicker()
        {
            InitializeComponent();
            UI.LorleVelToolTips.Attach(this);
            UI.RockMnemonic.Apply(this);
            // In the designer the form keeps its designed layout and skips the runtime lookup
            // control.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) return;

            // These controls stay in the card but hidden, and the lookup control takes their place
            // at the same top-left position.
            labelSearch.Visible = false;
            txtSearch.Visible = false;
            dataGridViewPeople.Visible = false;

            _names = new CustomControls.PersonNameContactControl
            {
                Name = "PersonPicker",
                ShowPreferred = false,
                Location = new Point(16, 16),
                Size = new Size(820, 150)
            };
            CardPeople.Controls.Add(_names);
            _names.StartPeopleLookup(null, true);
            // Choosing a person accepts at once, and AcceptChosen closes the form itself.
            _names.PersonChosen += (_, _) => AcceptChosen();
            // Replaces the designer's initial focus on the hidden search box.
            ActiveControl = _names.FirstNameBox;
        }

        // Pre-fills the first/last name boxes and, once the window is shown,
        // begins typeahead for that text, so lookups can open the picker
        // directly with a name already entered.
        public void PrefillName(string first, string last)
        {
            if (_names == null) return;
            _names.FirstName = first ?? string.Empty;
            _names.LastName = last ?? string.Empty;
            // The refresh waits for OnShown, when the window is visible.
            _prefillPending = true;
            ActiveControl = _names.FirstNameBox;
        }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            if (!_prefillPending || _names == null)
                return;
            // Cleared before refreshing so a later Shown event does not repeat the lookup.
            _prefillPending = false;
            _names.RefreshPeopleLookup();
        }

        // Registers person IDs that should be hidden from the result list (e.g.
        // people already in the target group). Takes effect on the next refresh.
        public void HidePeopleAlreadyInGroup(IEnumerable<int> personIds)
        {
            // Each call replaces the earlier set, and null input clears it. Non-positive IDs are
            // dropped, so [3, 0, -1, 3] yields {3}.
            _hiddenPersonIds.Clear();
            if (personIds != null)
                foreach (int id in personIds)
                    if (id > 0) _hiddenPersonIds.Add(id);
            // The control receives this same set instance.
            _names?.HidePeopleAlreadyInGroup(_hiddenPersonIds);
        }

        private void LoadPeople(string searchTerm = "")
        {
            // Each search term rebuilds the grid from scratch.
            dataGridViewPeople.Rows.Clear();

            var peopleDb = PeopleDatabase.Instance;
            var people = peopleDb.SearchPeople(searchTerm);

            foreach (var person in people)
            {
                if (_hiddenPersonIds.Contains(person.PersonId))
                    continue;
                // The values must follow the designer column order (ID, First, Last, Email,
                // Phone), because TrySelectCurrentRow reads the ID from cell 0.
                dataGridViewPeople.Rows.Add(
                    person.PersonId,
                    person.FirstName ?? string.Empty,
                    person.LastName ?? string.Empty,
                    person.Email    ?? string.Empty,
                    person.CellPhone ?? string.Empty
                );
            }
        }

        private void TxtSearch_TextChanged(object sender, System.EventArgs e)
        {
            LoadPeople(txtSearch.Text);
        }

        private void ButtonSelect_Click(object sender, System.EventArgs e)
        {
            // On failure the message has already been shown and the dialog stays open.
            if (AcceptChosen()) Close();
        }

        // Accepts the person selected in the name boxes. Returns false (with an
        // explanation) if nothing usable is selected.
        private bool AcceptChosen()
        {
            var chosen = _names?.ChosenPerson;
            // A chosen entry with ID zero or less counts as no selection.
            if (chosen == null || chosen.Value.PersonId <= 0)
            {
                OwnedDialog.ShowMessage(this,
                    "Type the first or last name and choose the person.",
                    "Selection Required", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            SelectedPerson = chosen.Value;
            // Setting DialogResult on a modal form also ends its modal loop.
            DialogResult = DialogResult.OK;
            Close();
            return true;
        }

        private void ButtonSelectPersonCancel_Click(object sender, System.EventArgs e)
        {
            // The same button is the form's CancelButton, so Esc also lands here.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void DataGridViewPeople_DoubleClick(object sender, System.EventArgs e)
        {
            if (TrySelectCurrentRow())
            {
                Close();
            }
        }

        private bool TrySelectCurrentRow()
        {
            if (dataGridViewPeople.SelectedRows.Count == 0)
            {
                OwnedDialog.ShowMessage(this, "Type the first or last name and choose the person.", "Selection Required",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return false;
            }
            var row = dataGridViewPeople.SelectedRows[0];
            // An empty ID cell is rejected without a message.
            if (row.Cells[0].Value == null) return false;
            int personId = Convert.ToInt32(row.Cells[0].Value);
            var peopleDb = PeopleDatabase.Instance;
            // The full record is re-read by ID rather than built from the row's display cells.
            var people = peopleDb.GetPeopleByIds(new List<int> { personId });

            SelectedPerson = people.FirstOrDefault();

            if (SelectedPerson?.PersonId <= 0)
            {
                OwnedDialog.ShowMessage(this, "Person not found.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // The caller closes the form after a true result.
            DialogResult = DialogResult.OK;
            return true;
        }
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Builds the layout: header bar, body card with search row and grid, and bottom bar.
        /// Select is the AcceptButton (Enter) and Cancel is the CancelButton (Esc). The dialog is
        /// fixed-size, centred on its parent and TopMost.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardPeople = new PrineZo.UI.RockCardPanel();
            labelSearch = new Label();
            txtSearch = new TextBox();
            dataGridViewTextBoxColumn5 = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn4 = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn3 = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            dataGridViewPeople = new DataGridView();
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            ButtonSelectPersonCancel = new PrineZo.UI.RockPillButton();
            ButtonSelect = new PrineZo.UI.RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardPeople.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridViewPeople).BeginInit();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            RockHeaderBar.BackColor = UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = UI.RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(900, 64);
            RockHeaderBar.TabIndex = 0;
            LabelBrand.BackColor = UI.RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = UI.RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.PersonPicker_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            LabelPageTitle.BackColor = UI.RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(630, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.PersonPicker_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            PanelBody.BackColor = UI.RockTheme.Page;
            PanelBody.Controls.Add(CardPeople);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12);
            PanelBody.Size = new Size(900, 424);
            PanelBody.TabIndex = 1;
            CardPeople.BackColor = UI.RockTheme.Card;
            CardPeople.Controls.Add(labelSearch);
            CardPeople.Controls.Add(txtSearch);
            CardPeople.Controls.Add(dataGridViewPeople);
            CardPeople.Dock = DockStyle.Fill;
            CardPeople.Location = new Point(12, 12);
            CardPeople.Name = "CardPeople";
            CardPeople.Size = new Size(876, 400);
            CardPeople.TabIndex = 0;
            labelSearch.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            labelSearch.ForeColor = UI.RockTheme.Label;
            labelSearch.Location = new Point(16, 16);
            labelSearch.Name = "labelSearch";
            labelSearch.Size = new Size(120, 43);
            labelSearch.TabIndex = 0;
            labelSearch.Text = Strings.PersonPicker_labelSearch_Text;
            labelSearch.TextAlign = ContentAlignment.MiddleLeft;
            txtSearch.BackColor = Color.White;
            txtSearch.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            txtSearch.ForeColor = UI.RockTheme.Label;
            txtSearch.Location = new Point(144, 16);
            txtSearch.Name = "txtSearch";
            txtSearch.Size = new Size(716, 43);
            txtSearch.TabIndex = 0;
            txtSearch.TextChanged += TxtSearch_TextChanged;
            dataGridViewTextBoxColumn5.HeaderText = "Phone";
            dataGridViewTextBoxColumn5.Name = "dataGridViewTextBoxColumn5";
            dataGridViewTextBoxColumn5.ReadOnly = true;
            dataGridViewTextBoxColumn5.Width = 150;
            dataGridViewTextBoxColumn4.HeaderText = "Email";
            dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            dataGridViewTextBoxColumn4.ReadOnly = true;
            dataGridViewTextBoxColumn4.Width = 240;
            dataGridViewTextBoxColumn3.HeaderText = "Last Name";
            dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            dataGridViewTextBoxColumn3.ReadOnly = true;
            dataGridViewTextBoxColumn3.Width = 170;
            dataGridViewTextBoxColumn2.HeaderText = "First Name";
            dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            dataGridViewTextBoxColumn2.ReadOnly = true;
            dataGridViewTextBoxColumn2.Width = 170;
            dataGridViewTextBoxColumn1.HeaderText = "ID";
            dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            dataGridViewTextBoxColumn1.ReadOnly = true;
            dataGridViewTextBoxColumn1.Width = 70;
            dataGridViewPeople.AllowUserToAddRows = false;
            dataGridViewPeople.AllowUserToDeleteRows = false;
            dataGridViewPeople.BackgroundColor = UI.RockTheme.Page;
            dataGridViewPeople.BorderStyle = BorderStyle.FixedSingle;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = Color.FromArgb(226, 232, 240);
            dataGridViewCellStyle1.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            dataGridViewCellStyle1.ForeColor = UI.RockTheme.Label;
            dataGridViewCellStyle1.SelectionBackColor = Color.FromArgb(226, 232, 240);
            dataGridViewCellStyle1.SelectionForeColor = UI.RockTheme.Label;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
            dataGridViewPeople.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            dataGridViewPeople.ColumnHeadersHeight = 40;
            dataGridViewPeople.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewPeople.Columns.AddRange(new DataGridViewColumn[] { dataGridViewTextBoxColumn1, dataGridViewTextBoxColumn2, dataGridViewTextBoxColumn3, dataGridViewTextBoxColumn4, dataGridViewTextBoxColumn5 });
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = Color.White;
            dataGridViewCellStyle2.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            dataGridViewCellStyle2.ForeColor = UI.RockTheme.Label;
            dataGridViewCellStyle2.SelectionBackColor = UI.RockTheme.Header;
            dataGridViewCellStyle2.SelectionForeColor = Color.White;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            dataGridViewPeople.DefaultCellStyle = dataGridViewCellStyle2;
            dataGridViewPeople.EnableHeadersVisualStyles = false;
            dataGridViewPeople.GridColor = UI.RockTheme.CardBorder;
            dataGridViewPeople.Location = new Point(16, 72);
            dataGridViewPeople.MultiSelect = false;
            dataGridViewPeople.Name = "dataGridViewPeople";
            dataGridViewPeople.ReadOnly = true;
            dataGridViewPeople.RowHeadersWidth = 48;
            dataGridViewPeople.RowTemplate.Height = 36;
            dataGridViewPeople.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridViewPeople.Size = new Size(844, 312);
            dataGridViewPeople.TabIndex = 1;
            dataGridViewPeople.DoubleClick += DataGridViewPeople_DoubleClick;
            RockBottomBar.BackColor = UI.RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonSelectPersonCancel);
            RockBottomBar.Controls.Add(ButtonSelect);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = UI.RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 488);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(900, 72);
            RockBottomBar.TabIndex = 2;
            ButtonSelectPersonCancel.BackColor = UI.RockTheme.Header;
            ButtonSelectPersonCancel.CenterText = true;
            ButtonSelectPersonCancel.DialogResult = DialogResult.Cancel;
            ButtonSelectPersonCancel.FlatStyle = FlatStyle.Flat;
            ButtonSelectPersonCancel.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonSelectPersonCancel.ForeColor = UI.RockTheme.Header;
            ButtonSelectPersonCancel.IsLight = true;
            ButtonSelectPersonCancel.Location = new Point(732, 12);
            ButtonSelectPersonCancel.Name = "ButtonSelectPersonCancel";
            ButtonSelectPersonCancel.Size = new Size(160, 48);
            ButtonSelectPersonCancel.TabIndex = 3;
            ButtonSelectPersonCancel.Text = Strings.PersonPicker_ButtonSelectPersonCancel_Text;
            ButtonSelectPersonCancel.UseVisualStyleBackColor = false;
            ButtonSelectPersonCancel.Click += ButtonSelectPersonCancel_Click;
            ButtonSelect.BackColor = UI.RockTheme.Header;
            ButtonSelect.CenterText = true;
            ButtonSelect.FlatStyle = FlatStyle.Flat;
            ButtonSelect.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonSelect.ForeColor = Color.White;
            ButtonSelect.IsPrimary = true;
            ButtonSelect.Location = new Point(560, 12);
            ButtonSelect.Name = "ButtonSelect";
            ButtonSelect.Size = new Size(160, 48);
            ButtonSelect.TabIndex = 2;
            ButtonSelect.Text = Strings.PersonPicker_ButtonSelect_Text;
            ButtonSelect.UseVisualStyleBackColor = false;
            ButtonSelect.Click += ButtonSelect_Click;
            AcceptButton = ButtonSelect;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = UI.RockTheme.Page;
            CancelButton = ButtonSelectPersonCancel;
            ClientSize = new Size(900, 560);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = txtSearch;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormPersonPicker";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.PersonPicker_Form_Text;
            TopMost = true;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardPeople.ResumeLayout(false);
            CardPeople.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridViewPeople).EndInit();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
