/*
 * Lists the Tithe.ly gifts that the offering database puts in review, one grid row per gift, and
 * lets the user either attach a person chosen in the shared picker or move the gift to a fund
 * chosen in the combo box. The constructor hides the designer's search box and list, places the
 * picker, then builds the grid columns, fills the funds and loads the gifts, in that order because
 * Reload adds cell values by column position. Each action handler reads the hidden gift id of the
 * selected row and calls the database. It then reloads the whole grid and puts its own result
 * message back in the status label unless the reload failed.
 */
using PrineZo.CustomControls;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace PrineZo
{
    // The review queue for Tithe.ly gifts that still need a person or a fund.
    // The volunteer picks the right person or fund for the selected gift.
    public class FormTithelyUnmatched : Form
    {
        private System.ComponentModel.IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardReview;
        private DataGridView GridReview;
        private Label LabelSearch;
        private TextBox TextBoxSearch;
        private ListBox ListPeople;
        private Label LabelFund;
        private ComboBox ComboFund;
        private RockPillButton ButtonAssign;
        private RockPillButton ButtonMoveFund;
        private Label LabelStatus;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonClose;

        // One control for finding and picking a person.
        private readonly PersonNameContactControl _personPicker = new PersonNameContactControl();

        // --- Setup ----------------------------------------------------------

        public FormTithelyUnmatched()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);

            // The old person-search box and result list are superseded by the
            // shared picker below.
            TextBoxSearch.Visible = false;
            ListPeople.Visible = false;

            _personPicker.Name = "PersonPicker";
            _personPicker.PlaceNamesOnly(PanelBody, 16, 456, 640);
            // This replaces the designer's focus on TextBoxSearch, which is hidden above.
            ActiveControl = _personPicker.FirstNameBox;

            BuildGrid();
            LoadFunds();
            Reload();
        }

        private void BuildGrid()
        {
            // Columns are defined by hand below. Single full-row selection means SelectedRows[0]
            // is always the one gift that the action handlers act on.
            GridReview.AutoGenerateColumns = false;
            GridReview.AllowUserToAddRows = false;
            GridReview.AllowUserToDeleteRows = false;
            GridReview.MultiSelect = false;
            GridReview.ReadOnly = true;
            GridReview.RowHeadersVisible = false;
            GridReview.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            GridReview.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            GridReview.Font = new Font("Segoe UI", 12F);
            GridReview.RowTemplate.Height = 36;

            GridReview.Columns.Clear();
            // Rows.Add in Reload passes values in column order, so GiftId must stay first and the
            // column order here must match the order of values there.
            GridReview.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name = "GiftId",
                Visible = false
            });
            GridReview.Columns.Add(Column("GiftDate", Strings.TithelyUnmatched_ColumnDate));
            GridReview.Columns.Add(Column("GiverName", Strings.TithelyUnmatched_ColumnName));
            GridReview.Columns.Add(Column("FundName", Strings.TithelyUnmatched_ColumnFund));
            var amount = Column("Amount", Strings.TithelyUnmatched_ColumnAmount);
            // Amount is added as a number rather than text so that this currency format applies in
            // the current culture, for example 25 shows as $25.00 under en-US.
            amount.DefaultCellStyle.Format = "C2";
            GridReview.Columns.Add(amount);
            GridReview.Columns.Add(Column("Need", Strings.TithelyUnmatched_ColumnNeed));
        }

        private static DataGridViewTextBoxColumn Column(string name, string header)
        {
            return new DataGridViewTextBoxColumn
            {
                Name = name,
                HeaderText = header,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
        }

        /// <summary>
        /// The first fund is preselected so that Move Fund has a choice at once. If reading fails,
        /// the combo stays empty and Move Fund reports that a fund is needed.
        /// </summary>
        private void LoadFunds()
        {
            ComboFund.Items.Clear();
            try
            {
                foreach (OfferingDatabase.OfferingFund fund in OfferingDatabase.Instance.GetFunds(true))
                    ComboFund.Items.Add(fund);

                if (ComboFund.Items.Count > 0)
                    ComboFund.SelectedIndex = 0;
            }
            catch (Exception exc)
            {
                SimpleFileLogger.LogError("Tithe.ly fund list could not be read", exc);
                LabelStatus.Text = Strings.Tithely_SyncFailed;
            }
        }

        private void Reload()
        {
            // Rows are cleared before the read, so a failed read leaves an empty grid rather than
            // stale gifts.
            GridReview.Rows.Clear();
            try
            {
                List<OfferingDatabase.OfferingGift> gifts = OfferingDatabase.Instance.GetTithelyReviewGifts();
                foreach (OfferingDatabase.OfferingGift gift in gifts)
                {
                    // A gift that already has a person can only need a fund. A gift with neither a
                    // person nor a known fund is shown as needing a person.
                    string need = gift.PersonId.HasValue
                        ? Strings.TithelyUnmatched_NeedsFund
                        : Strings.TithelyUnmatched_NeedsPerson;

                    string fund = gift.FundName;
                    // The note is appended to the displayed name only; the gift's own FundName is
                    // unchanged.
                    if (gift.UnknownFund)
                        fund += Strings.Tithely_UnknownFundNote;

                    GridReview.Rows.Add(
                        gift.GiftId,
                        gift.OfferingDate.ToString("d", CultureInfo.CurrentCulture),
                        gift.GiverName,
                        fund,
                        gift.Amount,
                        need);
                }
                // An empty queue shows its own message, and a successful load clears any earlier
                // error. Because Reload runs after every action, the action handlers put their
                // result message back afterwards.
                LabelStatus.Text = gifts.Count == 0 ? Strings.Tithely_NoUnmatched : string.Empty;
            }
            catch (Exception exc)
            {
                SimpleFileLogger.LogError("Unmatched Tithe.ly gifts could not be read", exc);
                LabelStatus.Text = Strings.Tithely_SyncFailed;
            }
        }

        private void TextBoxSearch_TextChanged(object sender, EventArgs e)
        {
        }

        private void ButtonAssign_Click(object sender, EventArgs e)
        {
            // The pattern both checks that a person is chosen with a positive id and binds it; a
            // null ChosenPerson fails the match.
            if (GridReview.SelectedRows.Count == 0 || _personPicker.ChosenPerson is not { PersonId: > 0 } person)
            {
                LabelStatus.Text = Strings.Tithely_AssignNeed;
                return;
            }

            // The id comes from the hidden first column, so it survives even though it is never
            // shown.
            int giftId = Convert.ToInt32(GridReview.SelectedRows[0].Cells["GiftId"].Value, CultureInfo.InvariantCulture);
            string error = OfferingDatabase.Instance.AssignTithelyGift(giftId, person.PersonId);
            // An empty error string means success; any other text is shown to the user as the
            // result.
            string result = error.Length == 0 ? Strings.Tithely_AssignOk : error;
            // The picker is cleared only on success, so after a failure the same person stays
            // chosen for another try.
            if (error.Length == 0)
                _personPicker.ClearPerson();

            Reload();
            // If the reload failed, its failure message is kept instead of the assignment result.
            if (LabelStatus.Text != Strings.Tithely_SyncFailed)
                LabelStatus.Text = result;
        }

        private void ButtonMoveFund_Click(object sender, EventArgs e)
        {
            // The fund combo keeps its selection after the move, so the next gift can go to the
            // same fund with one click.
            if (GridReview.SelectedRows.Count == 0 || ComboFund.SelectedItem is not OfferingDatabase.OfferingFund fund)
            {
                LabelStatus.Text = Strings.TithelyUnmatched_NeedFund;
                return;
            }

            int giftId = Convert.ToInt32(GridReview.SelectedRows[0].Cells["GiftId"].Value, CultureInfo.InvariantCulture);
            string error = OfferingDatabase.Instance.MoveTithelyGiftFund(giftId, fund.FundId);
            string result = error.Length == 0 ? Strings.Tithely_FundOk : error;

            Reload();
            // As with assigning, a failed reload keeps its failure message instead of this result.
            if (LabelStatus.Text != Strings.Tithely_SyncFailed)
                LabelStatus.Text = result;
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            HelpForms.FormOfferingHelp.Show(this, "Offering");
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        // Designer-built layout (WinForms designer convention).
        private void InitializeComponent()
        {
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardReview = new RockCardPanel();
            GridReview = new DataGridView();
            LabelSearch = new Label();
            TextBoxSearch = new TextBox();
            ListPeople = new ListBox();
            LabelFund = new Label();
            ComboFund = new ComboBox();
            ButtonAssign = new RockPillButton();
            ButtonMoveFund = new RockPillButton();
            LabelStatus = new Label();
            RockBottomBar = new RockBottomBar();
            ButtonHelp = new RockPillButton();
            ButtonClose = new RockPillButton();
            ((System.ComponentModel.ISupportInitialize)GridReview).BeginInit();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardReview.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(1140, 64);
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.Text = Strings.TithelyUnmatched_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 14);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(870, 36);
            LabelPageTitle.Text = Strings.TithelyUnmatched_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardReview);
            PanelBody.Controls.Add(LabelSearch);
            PanelBody.Controls.Add(TextBoxSearch);
            PanelBody.Controls.Add(ListPeople);
            PanelBody.Controls.Add(LabelFund);
            PanelBody.Controls.Add(ComboFund);
            PanelBody.Controls.Add(ButtonAssign);
            PanelBody.Controls.Add(ButtonMoveFund);
            PanelBody.Controls.Add(LabelStatus);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Name = "PanelBody";
            CardReview.BackColor = RockTheme.Card;
            CardReview.Controls.Add(GridReview);
            CardReview.Location = new Point(16, 8);
            CardReview.Name = "CardReview";
            CardReview.Size = new Size(1108, 420);
            CardReview.Title = Strings.TithelyUnmatched_CardReview_Title;
            GridReview.BackgroundColor = RockTheme.Page;
            GridReview.ColumnHeadersHeight = 44;
            GridReview.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            GridReview.EnableHeadersVisualStyles = false;
            GridReview.Location = new Point(16, 56);
            GridReview.Name = "GridReview";
            GridReview.Size = new Size(1076, 348);
            LabelSearch.Font = new Font("Segoe UI", 12F);
            LabelSearch.ForeColor = RockTheme.Label;
            LabelSearch.Location = new Point(16, 440);
            LabelSearch.Name = "LabelSearch";
            LabelSearch.Size = new Size(420, 24);
            LabelSearch.Text = Strings.TithelyUnmatched_LabelSearch_Text;
            TextBoxSearch.Font = new Font("Segoe UI", 12F);
            TextBoxSearch.Location = new Point(16, 468);
            TextBoxSearch.Name = "TextBoxSearch";
            TextBoxSearch.Size = new Size(420, 29);
            TextBoxSearch.TextChanged += TextBoxSearch_TextChanged;
            ListPeople.Font = new Font("Segoe UI", 12F);
            ListPeople.Location = new Point(452, 440);
            ListPeople.Name = "ListPeople";
            ListPeople.Size = new Size(672, 140);
            LabelFund.Font = new Font("Segoe UI", 12F);
            LabelFund.ForeColor = RockTheme.Label;
            LabelFund.Location = new Point(16, 620);
            LabelFund.Name = "LabelFund";
            LabelFund.Size = new Size(140, 28);
            LabelFund.Text = Strings.TithelyUnmatched_LabelFund_Text;
            ComboFund.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboFund.Font = new Font("Segoe UI", 12F);
            ComboFund.Location = new Point(160, 616);
            ComboFund.Name = "ComboFund";
            ComboFund.Size = new Size(276, 29);
            ButtonAssign.CenterText = true;
            ButtonAssign.FlatStyle = FlatStyle.Flat;
            ButtonAssign.Font = new Font("Segoe UI Semibold", 14F);
            ButtonAssign.ForeColor = Color.White;
            ButtonAssign.IsPrimary = true;
            ButtonAssign.Location = new Point(16, 660);
            ButtonAssign.Name = "ButtonAssign";
            ButtonAssign.Size = new Size(520, 48);
            ButtonAssign.Text = Strings.TithelyUnmatched_ButtonAssign_Text;
            ButtonAssign.UseVisualStyleBackColor = false;
            ButtonAssign.Click += ButtonAssign_Click;
            ButtonMoveFund.CenterText = true;
            ButtonMoveFund.FlatStyle = FlatStyle.Flat;
            ButtonMoveFund.Font = new Font("Segoe UI Semibold", 14F);
            ButtonMoveFund.ForeColor = RockTheme.Header;
            ButtonMoveFund.IsLight = true;
            ButtonMoveFund.Location = new Point(552, 660);
            ButtonMoveFund.Name = "ButtonMoveFund";
            ButtonMoveFund.Size = new Size(520, 48);
            ButtonMoveFund.Text = Strings.TithelyUnmatched_ButtonMoveFund_Text;
            ButtonMoveFund.UseVisualStyleBackColor = false;
            ButtonMoveFund.Click += ButtonMoveFund_Click;
            LabelStatus.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            LabelStatus.ForeColor = RockTheme.Label;
            LabelStatus.Location = new Point(16, 716);
            LabelStatus.Name = "LabelStatus";
            LabelStatus.Size = new Size(1108, 36);
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(1140, 72);
            ButtonHelp.CenterText = true;
            ButtonHelp.FlatStyle = FlatStyle.Flat;
            ButtonHelp.Font = new Font("Segoe UI Semibold", 15F);
            ButtonHelp.ForeColor = RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new Point(828, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new Size(120, 48);
            ButtonHelp.Text = Strings.TithelyUnmatched_ButtonHelp_Text;
            ButtonHelp.UseVisualStyleBackColor = false;
            ButtonHelp.Click += ButtonHelp_Click;
            ButtonClose.CenterText = true;
            ButtonClose.FlatStyle = FlatStyle.Flat;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F);
            ButtonClose.ForeColor = RockTheme.Header;
            ButtonClose.IsLight = true;
            ButtonClose.Location = new Point(960, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(160, 48);
            ButtonClose.Text = Strings.TithelyUnmatched_ButtonClose_Text;
            ButtonClose.UseVisualStyleBackColor = false;
            ButtonClose.Click += ButtonClose_Click;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            ClientSize = new Size(1140, 900);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormTithelyUnmatched";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.TithelyUnmatched_Form_Text;
            ActiveControl = TextBoxSearch;
            ((System.ComponentModel.ISupportInitialize)GridReview).EndInit();
            RockHeaderBar.ResumeLayout(false);
            CardReview.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            PanelBody.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
