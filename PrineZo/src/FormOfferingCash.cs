/*
 * A modal dialog that records one cash gift for a fixed offering date, either loose or tied to a
 * named giver. The constructor swaps the designer's name row for a person picker and then builds
 * the fund allocation editor, and every change to the amount refreshes that editor's balance. The
 * giver link is resolved when the names lose focus and again on confirm, and the latest matched id
 * is kept in _pickedPersonId. Confirm checks the amount, then the name (named cash only), then the
 * fund split, then saves; the dialog returns OK only when SaveGift gives a positive id.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
	/// <summary>
	/// Records one offering gift that arrived as cash, either loose or under a giver's name.
	/// Finance supplies the amount, the fund allocation, and for named cash the giver name;
	/// there is no envelope number and no check number.
	/// </summary>
	public class FormOfferingCash : Form
	{
		private readonly DateTime _offeringDate;
		private readonly bool _looseCash;
		/// <summary>
		/// Last resolved person id, or null when nothing matched; it is ignored on save for loose
		/// cash.
		/// </summary>
		private int? _pickedPersonId;
		/// <summary>
		/// Created by LoadFunds at the end of the constructor, so the handlers reach it with ?. and
		/// do nothing while it is still null.
		/// </summary>
		private OfferingAllocationEditor _allocations;
		private System.ComponentModel.IContainer components;
		private FlowLayoutPanel FlowLayoutPanelCash;
		private Panel PanelCashName;
		private Panel PanelCashAmount;
		private Panel PanelCashActions;
		private Panel PanelCashButtons;
		private Label LabelCashTitle;
		private Label LabelCashName;
		private TextBox TextBoxGiverName;
		private UI.RockPillButton ButtonFindPerson;
		private Label LabelCashAmount;
		private TextBox TextBoxAmount;
		private Label LabelCashFund;
		private Panel PanelAllocations;
		private UI.RockPillButton ButtonAddFund;
		private Label LabelAllocationBalance;
		private Label LabelPersonLink;
		private UI.RockPillButton ButtonConfirmCash;
		private UI.RockPillButton ButtonCancelCash;
		private UI.RockHeaderBar RockHeaderBar;
		private Label LabelBrand;
		private Label LabelPageTitle;
		private Panel PanelBody;
		private UI.RockBottomBar RockBottomBar;
		private UI.RockPillButton ButtonHelp;
		/// <summary>
		/// Its DisplayName is both matched against People and saved as the giver name.
		/// </summary>
		private readonly CustomControls.PersonNameContactControl _giver = new CustomControls.PersonNameContactControl();

		public FormOfferingCash(DateTime offeringDate, bool looseCash)
		{
			// Only the date part is kept, so a gift made at any time of day files under that
			// offering date.
			_offeringDate = offeringDate.Date;
			_looseCash = looseCash;
			InitializeComponent();
			UI.LorleVelToolTips.Attach(this);
			PrineZo.UI.RockMnemonic.Apply(this);
			string title = looseCash ? "Loose Cash" : "Cash";
			this.Text = title;
			LabelCashTitle.Text = title;
			LabelPageTitle.Text = title;
			// The person picker takes the place of the designer's giver name row.
			TextBoxGiverName.Visible = false;
			ButtonFindPerson.Visible = false;
			// Height grows from 72 to 130 so the picker, placed at y 32, fits below the label.
			PanelCashName.Height = 130;
			_giver.Name = "PersonPicker";
			_giver.PlaceNamesOnly(PanelCashName, 0, 32, 620);
			// Leaving the name boxes re-resolves the link, so a typed name can match a person
			// without an explicit pick.
			_giver.NamesLeave += (_, _) => RefreshCashLink();
			_giver.PersonChosen += (_, _) =>
			{
				// A zero or negative id from the picker clears the link instead of keeping it.
				_pickedPersonId = _giver.PersonId > 0 ? _giver.PersonId : (int?)null;
				LabelPersonLink.Text = "Linked to People.";
			};
			if (looseCash)
			{
				// Loose cash has no name row, so focus starts on the amount.
				ActiveControl = TextBoxAmount;
			}
			else
			{
				ActiveControl = _giver.FirstNameBox;
			}
			// Hidden controls drop out of the top-down flow panel, so for loose cash the amount
			// moves up under the title.
			PanelCashName.Visible = !looseCash;
			LabelPersonLink.Visible = !looseCash;
			// Reflows the panel after the height and visibility changes, before the allocation
			// rows are added.
			PerformLayout();
			LoadFunds();
		}

		private void LoadFunds()
		{
			// Funds load after the layout is done, and the balance starts from whatever amount
			// text is already there.
			_allocations = new OfferingAllocationEditor(PanelAllocations, LabelAllocationBalance, OfferingDatabase.Instance.GetFunds(true));
			_allocations.Refresh(TextBoxAmount.Text);
		}

		private void TextBoxAmount_TextChanged(object sender, EventArgs e)
		{
			// Each keystroke recomputes the balance; TryParseAmount is only applied on confirm.
			_allocations?.Refresh(TextBoxAmount.Text);
		}

		private void ButtonAddFund_Click(object sender, EventArgs e)
		{
			_allocations?.AddRow();
		}

		private void ButtonFindPerson_Click(object sender, EventArgs e)
		{
			_giver.FirstNameBox.Focus();
		}

		private void TextBoxGiverName_Leave(object sender, EventArgs e)
		{
			// Loose cash is never linked; pickedPersonId stays null.
			RefreshCashLink();
		}

		private void RefreshCashLink()
		{
			// Loose cash is never linked to a person.
			if (_looseCash)
			{
				return;
			}
			// An id typed or chosen in the picker wins over the earlier match; otherwise the last
			// resolved id is passed back so a name edit can keep or drop it.
			var link = OfferingPeopleMatch.Resolve(_giver.DisplayName, _giver.PersonId > 0 ? _giver.PersonId : _pickedPersonId);
			// The stored id follows the latest match, so it can become null after a name change.
			_pickedPersonId = link.PersonId;
			if (link.PersonId is int id && id > 0)
			{
				// Only a positive match is handed back to the picker.
				_giver.KeepPersonId(id);
			}
			LabelPersonLink.Text = link.StatusText;
		}

		private void ButtonConfirmCash_Click(object sender, EventArgs e)
		{
			// The amount is checked first, because the fund split is validated against it.
			if (!OfferingOcr.TryParseAmount(TextBoxAmount.Text, out decimal amount))
			{
				OwnedDialog.ShowMessage(this, "Enter the amount.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				TextBoxAmount.Focus();
				return;
			}
			if (!_looseCash && string.IsNullOrWhiteSpace(_giver.DisplayName))
			{
				OwnedDialog.ShowMessage(this, "Enter the name on the envelope.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				_giver.FirstNameBox.Focus();
				return;
			}
			// An editor that is still null counts as an allocation failure; a blank error falls
			// back to a generic prompt.
			string allocationError = string.Empty;
			// allocationError starts empty because the null check can skip TryRead and leave the
			// out argument unset; TryRead gets the parsed amount, so the split is checked against
			// it.
			if (_allocations == null || !_allocations.TryRead(amount, out var lines, out allocationError))
			{
				OwnedDialog.ShowMessage(this, string.IsNullOrWhiteSpace(allocationError) ? "Enter the funds for this gift." : allocationError, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			// Loose cash is saved with no person and no giver name.
			int? personId = null;
			string giverName = null;
			if (!_looseCash)
			{
				// Matching runs again on save so the saved person reflects the final name, not the
				// last focus change.
				var link = OfferingPeopleMatch.Resolve(_giver.DisplayName, _giver.PersonId > 0 ? _giver.PersonId : _pickedPersonId);
				LabelPersonLink.Text = link.StatusText;
				personId = link.PersonId;
				giverName = _giver.DisplayName;
			}
			// Cash gifts carry no envelope or check number, so both are passed as null.
			int giftId = OfferingDatabase.Instance.SaveGift(_offeringDate, _looseCash ? "LooseCash" : "NamedCash",
				personId, giverName, lines, null, null, CurrentUserId(), out string saveError);
			// Any id of zero or below means the save failed; the dialog stays open so nothing is
			// lost.
			if (giftId <= 0)
			{
				// A warning icon is used here, unlike the input prompts above.
				OwnedDialog.ShowMessage(this, string.IsNullOrWhiteSpace(saveError) ? "The gift could not be saved." : saveError, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Setting the result closes the modal dialog only after a successful save.
			DialogResult = DialogResult.OK;
		}

		private static int? CurrentUserId()
		{
			var user = Security.UserContext.Current;
			// A missing user or an id of zero or below saves the gift with no user.
			return user != null && user.UserId > 0 ? user.UserId : (int?)null;
		}

		private void ButtonHelp_Click(object sender, EventArgs e)
		{
			HelpForms.FormOfferingHelp.Show(this, "Offering");
		}

		protected override void Dispose(bool disposing)
		{
			// Only designer components are released here; child controls are disposed by
			// base.Dispose.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout: a top-down flow panel inside the body holds the title, name row,
		/// amount, fund label, allocation panel, action row and link label, with header and bottom
		/// bars docked around it. Enter triggers confirm and Escape triggers cancel, which closes
		/// the dialog with Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			ButtonHelp = new UI.RockPillButton();
			RockBottomBar = new UI.RockBottomBar();
			FlowLayoutPanelCash = new FlowLayoutPanel();
			LabelCashTitle = new Label();
			PanelCashName = new Panel();
			LabelCashName = new Label();
			TextBoxGiverName = new TextBox();
			ButtonFindPerson = new UI.RockPillButton();
			PanelCashAmount = new Panel();
			LabelCashAmount = new Label();
			TextBoxAmount = new TextBox();
			LabelCashFund = new Label();
			PanelAllocations = new Panel();
			PanelCashActions = new Panel();
			ButtonAddFund = new UI.RockPillButton();
			LabelAllocationBalance = new Label();
			LabelPersonLink = new Label();
			PanelCashButtons = new Panel();
			ButtonConfirmCash = new UI.RockPillButton();
			ButtonCancelCash = new UI.RockPillButton();
			FlowLayoutPanelCash.SuspendLayout();
			PanelCashName.SuspendLayout();
			PanelCashAmount.SuspendLayout();
			PanelCashActions.SuspendLayout();
			PanelCashButtons.SuspendLayout();
			SuspendLayout();
			//
			// FlowLayoutPanelCash
			//
			FlowLayoutPanelCash.AutoSize = true;
			FlowLayoutPanelCash.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			FlowLayoutPanelCash.Controls.Add(LabelCashTitle);
			FlowLayoutPanelCash.Controls.Add(PanelCashName);
			FlowLayoutPanelCash.Controls.Add(PanelCashAmount);
			FlowLayoutPanelCash.Controls.Add(LabelCashFund);
			FlowLayoutPanelCash.Controls.Add(PanelAllocations);
			FlowLayoutPanelCash.Controls.Add(PanelCashActions);
			FlowLayoutPanelCash.Controls.Add(LabelPersonLink);
			FlowLayoutPanelCash.FlowDirection = FlowDirection.TopDown;
			FlowLayoutPanelCash.Location = new Point(16, 8);
			FlowLayoutPanelCash.Margin = new Padding(0);
			FlowLayoutPanelCash.MinimumSize = new Size(680, 0);
			FlowLayoutPanelCash.Name = "FlowLayoutPanelCash";
			FlowLayoutPanelCash.Padding = new Padding(24, 16, 24, 18);
			FlowLayoutPanelCash.WrapContents = false;
			//
			// LabelCashTitle
			//
			LabelCashTitle.Font = new Font("Segoe UI", 22f, FontStyle.Bold);
			LabelCashTitle.Margin = new Padding(0, 0, 0, 12);
			LabelCashTitle.Name = "LabelCashTitle";
			LabelCashTitle.Size = new Size(632, 40);
			LabelCashTitle.Text = Strings.OfferingCash_LabelCashTitle_Text;
			//
			// PanelCashName
			//
			PanelCashName.Controls.Add(LabelCashName);
			PanelCashName.Controls.Add(TextBoxGiverName);
			PanelCashName.Controls.Add(ButtonFindPerson);
			PanelCashName.Margin = new Padding(0, 0, 0, 16);
			PanelCashName.Name = "PanelCashName";
			PanelCashName.Size = new Size(632, 72);
			//
			// LabelCashName
			//
			LabelCashName.Font = new Font("Segoe UI", 14f);
			LabelCashName.Location = new Point(0, 0);
			LabelCashName.Name = "LabelCashName";
			LabelCashName.Size = new Size(200, 28);
			LabelCashName.Text = Strings.OfferingCash_LabelCashName_Text;
			//
			// TextBoxGiverName
			//
			TextBoxGiverName.Font = new Font("Segoe UI", 16f);
			TextBoxGiverName.Location = new Point(0, 32);
			TextBoxGiverName.MaxLength = 200;
			TextBoxGiverName.Name = "TextBoxGiverName";
			TextBoxGiverName.Size = new Size(420, 36);
			TextBoxGiverName.Leave += TextBoxGiverName_Leave;
			//
			// ButtonFindPerson
			//
			ButtonFindPerson.BackColor = Color.WhiteSmoke;
			ButtonFindPerson.FlatStyle = FlatStyle.Popup;
			ButtonFindPerson.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonFindPerson.ForeColor = Color.White;
			ButtonFindPerson.Location = new Point(432, 28);
			ButtonFindPerson.Name = "ButtonFindPerson";
			ButtonFindPerson.CenterText = true;
			ButtonFindPerson.IsLight = true;
			ButtonFindPerson.ForeColor = UI.RockTheme.Header;
			ButtonFindPerson.Size = new Size(160, 48);
			ButtonFindPerson.Text = Strings.OfferingCash_ButtonFindPerson_Text;
			ButtonFindPerson.UseVisualStyleBackColor = false;
			ButtonFindPerson.Click += ButtonFindPerson_Click;
			//
			// PanelCashAmount
			//
			PanelCashAmount.Controls.Add(LabelCashAmount);
			PanelCashAmount.Controls.Add(TextBoxAmount);
			PanelCashAmount.Margin = new Padding(0, 0, 0, 16);
			PanelCashAmount.Name = "PanelCashAmount";
			PanelCashAmount.Size = new Size(632, 68);
			//
			// LabelCashAmount
			//
			LabelCashAmount.Font = new Font("Segoe UI", 14f);
			LabelCashAmount.Location = new Point(0, 0);
			LabelCashAmount.Name = "LabelCashAmount";
			LabelCashAmount.Size = new Size(200, 28);
			LabelCashAmount.Text = Strings.OfferingCash_LabelCashAmount_Text;
			//
			// TextBoxAmount
			//
			TextBoxAmount.Font = new Font("Segoe UI", 16f);
			TextBoxAmount.Location = new Point(0, 32);
			TextBoxAmount.Name = "TextBoxAmount";
			TextBoxAmount.Size = new Size(200, 36);
			TextBoxAmount.TextChanged += TextBoxAmount_TextChanged;
			//
			// LabelCashFund
			//
			LabelCashFund.Font = new Font("Segoe UI", 14f);
			LabelCashFund.Margin = new Padding(0, 0, 0, 4);
			LabelCashFund.Name = "LabelCashFund";
			LabelCashFund.Size = new Size(632, 28);
			LabelCashFund.Text = Strings.OfferingCash_LabelCashFund_Text;
			//
			// PanelAllocations
			//
			PanelAllocations.AutoScroll = true;
			PanelAllocations.BackColor = Color.White;
			PanelAllocations.BorderStyle = BorderStyle.FixedSingle;
			PanelAllocations.Margin = new Padding(0, 0, 0, 4);
			PanelAllocations.Name = "PanelAllocations";
			PanelAllocations.Size = new Size(632, 180);
			//
			// PanelCashActions
			//
			PanelCashActions.Controls.Add(ButtonAddFund);
			PanelCashActions.Controls.Add(LabelAllocationBalance);
			PanelCashActions.Margin = new Padding(0, 0, 0, 12);
			PanelCashActions.Name = "PanelCashActions";
			PanelCashActions.Size = new Size(632, 40);
			//
			// ButtonAddFund
			//
			ButtonAddFund.BackColor = Color.WhiteSmoke;
			ButtonAddFund.FlatStyle = FlatStyle.Popup;
			ButtonAddFund.Font = new Font("Segoe UI Semibold", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonAddFund.ForeColor = Color.White;
			ButtonAddFund.Location = new Point(0, 0);
			ButtonAddFund.Name = "ButtonAddFund";
			ButtonAddFund.CenterText = true;
			ButtonAddFund.IsLight = true;
			ButtonAddFund.ForeColor = UI.RockTheme.Header;
			ButtonAddFund.Size = new Size(160, 36);
			ButtonAddFund.Text = Strings.OfferingCash_ButtonAddFund_Text;
			ButtonAddFund.UseVisualStyleBackColor = false;
			ButtonAddFund.Click += ButtonAddFund_Click;
			//
			// LabelAllocationBalance
			//
			LabelAllocationBalance.Font = new Font("Segoe UI", 12f);
			LabelAllocationBalance.Location = new Point(176, 4);
			LabelAllocationBalance.Name = "LabelAllocationBalance";
			LabelAllocationBalance.Size = new Size(440, 36);
			//
			// LabelPersonLink
			//
			LabelPersonLink.Font = new Font("Segoe UI", 12f);
			LabelPersonLink.Margin = new Padding(0, 0, 0, 8);
			LabelPersonLink.Name = "LabelPersonLink";
			LabelPersonLink.Size = new Size(632, 48);
			//
			// PanelCashButtons
			//
			PanelCashButtons.Margin = new Padding(0);
			PanelCashButtons.Name = "PanelCashButtons";
			PanelCashButtons.Size = new Size(632, 58);
			//
			// ButtonConfirmCash
			//
			ButtonConfirmCash.BackColor = Color.WhiteSmoke;
			ButtonConfirmCash.FlatStyle = FlatStyle.Popup;
			ButtonConfirmCash.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonConfirmCash.ForeColor = Color.White;
			ButtonConfirmCash.Location = new Point(160, 12);
			ButtonConfirmCash.Name = "ButtonConfirmCash";
			ButtonConfirmCash.CenterText = true;
			ButtonConfirmCash.IsPrimary = true;
			ButtonConfirmCash.ForeColor = Color.White;
			ButtonConfirmCash.Size = new Size(200, 48);
			ButtonConfirmCash.Text = Strings.OfferingCash_ButtonConfirmCash_Text;
			ButtonConfirmCash.UseVisualStyleBackColor = false;
			ButtonConfirmCash.Click += ButtonConfirmCash_Click;
			//
			// ButtonCancelCash
			//
			ButtonCancelCash.BackColor = Color.WhiteSmoke;
			ButtonCancelCash.DialogResult = DialogResult.Cancel;
			ButtonCancelCash.FlatStyle = FlatStyle.Popup;
			ButtonCancelCash.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonCancelCash.ForeColor = Color.White;
			ButtonCancelCash.Location = new Point(504, 12);
			ButtonCancelCash.Name = "ButtonCancelCash";
			ButtonCancelCash.CenterText = true;
			ButtonCancelCash.IsLight = true;
			ButtonCancelCash.ForeColor = UI.RockTheme.Header;
			ButtonCancelCash.Size = new Size(200, 48);
			ButtonCancelCash.Text = Strings.OfferingCash_ButtonCancelCash_Text;
			ButtonCancelCash.UseVisualStyleBackColor = false;
			RockHeaderBar = new UI.RockHeaderBar();
			LabelBrand = new Label();
			LabelPageTitle = new Label();
			PanelBody = new Panel();
			RockHeaderBar.SuspendLayout();
			PanelBody.SuspendLayout();
			RockBottomBar.SuspendLayout();
			//
			// RockHeaderBar
			//
			RockHeaderBar.BackColor = UI.RockTheme.Header;
			RockHeaderBar.Controls.Add(LabelBrand);
			RockHeaderBar.Controls.Add(LabelPageTitle);
			RockHeaderBar.Dock = DockStyle.Top;
			RockHeaderBar.ForeColor = UI.RockTheme.HeaderText;
			RockHeaderBar.Location = new Point(0, 0);
			RockHeaderBar.Name = "RockHeaderBar";
			RockHeaderBar.Size = new Size(720, 64);
			RockHeaderBar.TabIndex = 0;
			//
			// LabelBrand
			//
			LabelBrand.BackColor = UI.RockTheme.Header;
			LabelBrand.Font = new Font("Segoe UI Semibold", 16f, FontStyle.Regular, GraphicsUnit.Point, 0);
			LabelBrand.ForeColor = UI.RockTheme.HeaderText;
			LabelBrand.Location = new Point(20, 16);
			LabelBrand.Name = "LabelBrand";
			LabelBrand.Size = new Size(220, 32);
			LabelBrand.TabIndex = 0;
			LabelBrand.Text = Strings.OfferingCash_LabelBrand_Text;
			LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
			//
			// LabelPageTitle
			//
			LabelPageTitle.BackColor = UI.RockTheme.Header;
			LabelPageTitle.Font = new Font("Segoe UI Semibold", 18f, FontStyle.Regular, GraphicsUnit.Point, 0);
			LabelPageTitle.ForeColor = UI.RockTheme.HeaderText;
			LabelPageTitle.Location = new Point(250, 14);
			LabelPageTitle.Name = "LabelPageTitle";
			LabelPageTitle.Size = new Size(450, 36);
			LabelPageTitle.TabIndex = 1;
			LabelPageTitle.Text = Strings.OfferingCash_LabelPageTitle_Text;
			LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
			//
			// PanelBody
			//
			PanelBody.BackColor = UI.RockTheme.Page;
			PanelBody.Dock = DockStyle.Fill;
			PanelBody.Location = new Point(0, 64);
			PanelBody.Name = "PanelBody";
			PanelBody.Size = new Size(720, 584);
			PanelBody.TabIndex = 1;
			//
			// RockBottomBar
			//
			RockBottomBar.BackColor = UI.RockTheme.Header;
			RockBottomBar.Dock = DockStyle.Bottom;
			RockBottomBar.ForeColor = UI.RockTheme.HeaderText;
			RockBottomBar.Location = new Point(0, 648);
			RockBottomBar.Name = "RockBottomBar";
			RockBottomBar.Controls.Add(ButtonCancelCash);
			RockBottomBar.Controls.Add(ButtonConfirmCash);
			RockBottomBar.Controls.Add(ButtonHelp);
			RockBottomBar.Size = new Size(720, 72);
			RockBottomBar.TabIndex = 2;
			//
			// ButtonHelp
			//
			ButtonHelp.BackColor = UI.RockTheme.Header;
			ButtonHelp.CenterText = true;
			ButtonHelp.FlatStyle = FlatStyle.Flat;
			ButtonHelp.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonHelp.ForeColor = UI.RockTheme.Danger;
			ButtonHelp.IsDanger = true;
			ButtonHelp.Location = new Point(372, 12);
			ButtonHelp.Name = "ButtonHelp";
			ButtonHelp.Size = new Size(120, 48);
			ButtonHelp.TabStop = false;
			ButtonHelp.Text = Strings.OfferingCash_ButtonHelp_Text;
			ButtonHelp.UseVisualStyleBackColor = false;
			ButtonHelp.Click += ButtonHelp_Click;
			//
			// FormOfferingCash
			//
			AutoScaleDimensions = new SizeF(96f, 96f);
			AutoScaleMode = AutoScaleMode.Dpi;
			BackColor = UI.RockTheme.Page;
			ClientSize = new Size(720, 720);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ShowIcon = false;
			MaximizeBox = false;
			MinimizeBox = false;
			AcceptButton = ButtonConfirmCash;
			CancelButton = ButtonCancelCash;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			TopMost = true;
			PanelBody.Controls.Add(FlowLayoutPanelCash);
			Controls.Add(PanelBody);
			Controls.Add(RockBottomBar);
			Controls.Add(RockHeaderBar);
			ActiveControl = TextBoxGiverName;
			Name = "FormOfferingCash";
			Text = Strings.OfferingCash_Form_Text;
			FlowLayoutPanelCash.ResumeLayout(false);
			PanelCashName.ResumeLayout(false);
			PanelCashName.PerformLayout();
			PanelCashAmount.ResumeLayout(false);
			PanelCashAmount.PerformLayout();
			PanelCashActions.ResumeLayout(false);
			PanelCashButtons.ResumeLayout(false);
			RockHeaderBar.ResumeLayout(false);
			PanelBody.ResumeLayout(false);
			RockBottomBar.ResumeLayout(false);
			PanelBody.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
