using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>The feedback the volunteer gets when a typed name looks like someone who is already here, and what
/// the volunteer decides to do about it.</summary>
/// <remarks>
/// Three choices, no more. <b>Use the existing person</b> ends the add with the person already on record.
/// <b>Add as a new person</b> lets two different people share the same name. <b>Cancel</b> goes back and lets
/// the name be corrected.
/// </remarks>
public class FormFamilyPersonMatch : Form
{
	private System.ComponentModel.IContainer components;
	private ToolTip ToolTipMatch;
	private RockHeaderBar RockHeaderBar;
	private Label LabelPageTitle;
	private Panel PanelBody;
	private Label LabelPrompt;
	private ListBox ListMatches;
	private Label LabelCheckIn;
	private RockBottomBar RockBottomBar;
	private RockPillButton ButtonUse;
	private RockPillButton ButtonAdd;
	private RockPillButton ButtonCancel;

	public int SelectedPersonId { get; private set; }
	public FamilyAddDecision Choice { get; private set; } = FamilyAddDecision.Cancel;

	public FormFamilyPersonMatch()
	{
		InitializeComponent();
		LorleVelToolTips.Attach(this);
		RockMnemonic.Apply(this);

		// Both go-forward buttons get a fixed green face, whatever the theme.
		var green = Color.FromArgb(22, 163, 74);
		ButtonUse.SetChromeFace(green);
		ButtonUse.ForeColor = Color.White;
		ButtonAdd.SetChromeFace(green);
		ButtonAdd.ForeColor = Color.White;

		ListMatches.SelectedIndexChanged += (_, _) => RefreshUse();
	}

	/// <summary>Put the question in front of the volunteer.</summary>
	/// <param name="requestedName">What was typed, for the prompt's first sentence.</param>
	/// <param name="hits">The people the household matcher returned, best first. Must not be empty.</param>
	/// <param name="kind">The row's event; only a child check-in shows the notes below.</param>
	/// <param name="allergies">Anything the row is about to store. Only a <paramref name="kind"/> that signs a
	/// child in shows it.</param>
	/// <param name="medical">Taken from the row being added.</param>
	public void SetMatch(string requestedName, IReadOnlyList<FamilyPersonHit> hits, string kind, string allergies, string medical)
	{
		// Throws when hits is empty. Ask returns before this point for null or empty, but a direct
		// caller must check first.
		FamilyPersonHit first = hits[0];
		string name = FamilyPersonMatch.DisplayName(first.Person);

		// The prompt names the best match; any further matches are counted below it.
		string prompt = first.InHousehold ? Strings.Get("FamilyPersonMatch_PromptHousehold") : Strings.Get("FamilyPersonMatch_PromptDirectory");
		string header = string.Format(System.Globalization.CultureInfo.CurrentCulture, prompt, requestedName, name);
		header += "\r\n\r\n" + Strings.Get("FamilyPersonMatch_PromptChoose");
		if (hits.Count > 1)
			header += "\r\n\r\n" + string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("FamilyPersonMatch_PromptOthers"), (hits.Count - 1).ToString(System.Globalization.CultureInfo.CurrentCulture));
		LabelPrompt.Text = header;

		ListMatches.Items.Clear();
		foreach (FamilyPersonHit hit in hits)
			ListMatches.Items.Add(new MatchRow(hit));
		// A single hit is pre-selected so Use is enabled at once; with two or more, the volunteer
		// must pick a row before Use can be pressed.
		if (hits.Count == 1)
			ListMatches.SelectedIndex = 0;

		// Only the "AddChild" kind fills this label; any other kind leaves it empty, so it stays
		// blank for every other event.
		LabelCheckIn.Text = CheckInNotice(kind, allergies, medical);
		// Runs after the list is filled so the Use button matches the selection. Clearing the
		// items can fire SelectedIndexChanged before any rows exist.
		RefreshUse();
	}

	/// <summary>Show the screen and return what the volunteer chose. <see cref="DialogResult.OK"/> covers both
	/// real answers; <see cref="Choice"/> says which. With no hits the add simply goes ahead.</summary>
	public static FamilyAddDecision Ask(Form owner, string requestedName, IReadOnlyList<FamilyPersonHit> hits, string kind,
		string allergies, string medical, out int personId)
	{
		// The out value is set before the early return, so the no-hits path always gives an id of
		// 0.
		personId = 0;
		if (hits == null || hits.Count == 0)
			return FamilyAddDecision.AddAnyway;

		using var dialog = new FormFamilyPersonMatch();
		dialog.SetMatch(requestedName, hits, kind, allergies, medical);

		// An owner that is missing or already disposed cannot host the dialog, so it is shown
		// unowned in front.
		if (owner == null || owner.IsDisposed)
			OwnedDialog.ShowDialogInFront(null, dialog);
		else
			OwnedDialog.Show(owner, dialog);

		// Read after the dialog closes. Closing the window any other way leaves Choice at its
		// default of Cancel and the id at 0.
		personId = dialog.SelectedPersonId;
		return dialog.Choice;
	}

	/// <summary>For the ScreenCheck probe: fill the screen with a realistic second-guess so the layout can be
	/// looked at without walking someone through a live add.</summary>
	public static FormFamilyPersonMatch OpenForScreenCheck()
	{
		var form = new FormFamilyPersonMatch();
		form.SetMatch("Ada Nguyen",
			new List<FamilyPersonHit>
			{
				new() { InHousehold = true, Person = new FamilyPersonRow { PersonId = 12, FamilyId = 4, First = "Ada", Last = "Nguyen", Preferred = "Addy" } },
				new() { InHousehold = false, Person = new FamilyPersonRow { PersonId = 40, FamilyId = 9, First = "Ada", Last = "Nguyen", Preferred = "" } },
			},
			"AddChild", "peanuts", "inhaler");
		return form;
	}

	private void RefreshUse()
	{
		MatchRow? row = ListMatches.SelectedItem as MatchRow;
		// The id is re-read on every selection change, so it always follows the highlighted row
		// and not an earlier one.
		SelectedPersonId = row?.PersonId ?? 0;
		// Zero means no row is selected, so Use stays disabled.
		ButtonUse.Enabled = SelectedPersonId > 0;
	}

	/// <summary>A kind that checks a child in names the allergies and medical notes being stored. Any other kind
	/// gets an empty notice.</summary>
	private static string CheckInNotice(string kind, string allergies, string medical)
	{
		if (!string.Equals(kind, "AddChild", StringComparison.Ordinal)) return string.Empty;

		var lines = new List<string>();
		if (!string.IsNullOrWhiteSpace(allergies))
			lines.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("FamilyPersonMatch_AllergiesLine"), allergies.Trim()));
		if (!string.IsNullOrWhiteSpace(medical))
			lines.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("FamilyPersonMatch_MedicalLine"), medical.Trim()));
		// The general notice is always added last, even when both the allergies and the medical
		// notes are blank.
		lines.Add(Strings.Get("FamilyPersonMatch_CheckInNotice"));
		return string.Join("\r\n", lines);
	}

	private void ButtonUse_Click(object sender, EventArgs e)
	{
		// Enter maps to this button through AcceptButton. With no row selected, nothing happens
		// and the dialog stays open.
		if (ListMatches.SelectedItem is not MatchRow row) return;
		SelectedPersonId = row.PersonId;
		Choice = FamilyAddDecision.UseExisting;
		DialogResult = DialogResult.OK;
		Close();
	}

	private void ButtonAdd_Click(object sender, EventArgs e)
	{
		// The id stays 0 here. Adding anyway never carries an id back, even if a row is selected.
		Choice = FamilyAddDecision.AddAnyway;
		DialogResult = DialogResult.OK;
		Close();
	}

	private void ButtonCancel_Click(object sender, EventArgs e)
	{
		Choice = FamilyAddDecision.Cancel;
		// Sets the same result that CancelButton gives for Escape, so both paths report Cancel.
		DialogResult = DialogResult.Cancel;
		Close();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
			components.Dispose();
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();
		ToolTipMatch = new ToolTip(components);
		RockHeaderBar = new RockHeaderBar();
		LabelPageTitle = new Label();
		PanelBody = new Panel();
		LabelPrompt = new Label();
		ListMatches = new ListBox();
		LabelCheckIn = new Label();
		RockBottomBar = new RockBottomBar();
		ButtonUse = new RockPillButton();
		ButtonAdd = new RockPillButton();
		ButtonCancel = new RockPillButton();
		RockHeaderBar.SuspendLayout();
		PanelBody.SuspendLayout();
		RockBottomBar.SuspendLayout();
		SuspendLayout();
		//
		// RockHeaderBar
		//
		RockHeaderBar.BackColor = RockTheme.Header;
		RockHeaderBar.Controls.Add(LabelPageTitle);
		RockHeaderBar.Dock = DockStyle.Top;
		RockHeaderBar.ForeColor = RockTheme.HeaderText;
		RockHeaderBar.Location = new Point(0, 0);
		RockHeaderBar.Name = "RockHeaderBar";
		RockHeaderBar.Size = new Size(1100, 64);
		RockHeaderBar.TabIndex = 0;
		//
		// LabelPageTitle
		//
		LabelPageTitle.BackColor = RockTheme.Header;
		LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
		LabelPageTitle.ForeColor = RockTheme.HeaderText;
		LabelPageTitle.Location = new Point(16, 12);
		LabelPageTitle.Name = "LabelPageTitle";
		LabelPageTitle.Size = new Size(1068, 40);
		LabelPageTitle.TabIndex = 0;
		LabelPageTitle.Text = Strings.FamilyPersonMatch_LabelPageTitle_Text;
		LabelPageTitle.TextAlign = ContentAlignment.MiddleLeft;
		//
		// PanelBody
		//
		PanelBody.AutoScroll = false;
		PanelBody.BackColor = RockTheme.Page;
		PanelBody.Controls.Add(LabelCheckIn);
		PanelBody.Controls.Add(ListMatches);
		PanelBody.Controls.Add(LabelPrompt);
		PanelBody.Dock = DockStyle.Fill;
		PanelBody.Location = new Point(0, 64);
		PanelBody.Name = "PanelBody";
		PanelBody.Size = new Size(1100, 564);
		PanelBody.TabIndex = 1;
		//
		// LabelPrompt
		//
		LabelPrompt.AutoSize = false;
		LabelPrompt.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
		LabelPrompt.ForeColor = RockTheme.Label;
		LabelPrompt.Location = new Point(16, 12);
		LabelPrompt.Name = "LabelPrompt";
		LabelPrompt.Size = new Size(1068, 200);
		LabelPrompt.TabIndex = 0;
		LabelPrompt.Text = Strings.FamilyPersonMatch_PromptChoose;
		//
		// ListMatches
		//
		ListMatches.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
		ListMatches.ForeColor = RockTheme.Label;
		ListMatches.IntegralHeight = false;
		ListMatches.Location = new Point(16, 220);
		ListMatches.Name = "ListMatches";
		ListMatches.Size = new Size(1068, 100);
		ListMatches.TabIndex = 1;
		ToolTipMatch.SetToolTip(ListMatches, Strings.FamilyPersonMatch_ListMatches_ToolTip);
		//
		// LabelCheckIn
		//
		LabelCheckIn.AutoSize = false;
		LabelCheckIn.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
		LabelCheckIn.ForeColor = RockTheme.Label;
		LabelCheckIn.Location = new Point(16, 328);
		LabelCheckIn.Name = "LabelCheckIn";
		LabelCheckIn.Size = new Size(1068, 220);
		LabelCheckIn.TabIndex = 2;
		LabelCheckIn.Text = "";
		//
		// RockBottomBar
		//
		RockBottomBar.BackColor = RockTheme.Header;
		RockBottomBar.Controls.Add(ButtonUse);
		RockBottomBar.Controls.Add(ButtonAdd);
		RockBottomBar.Controls.Add(ButtonCancel);
		RockBottomBar.Dock = DockStyle.Bottom;
		RockBottomBar.Location = new Point(0, 628);
		RockBottomBar.Name = "RockBottomBar";
		RockBottomBar.Size = new Size(1100, 72);
		RockBottomBar.TabIndex = 2;
		//
		// ButtonUse
		//
		ButtonUse.BackColor = Color.FromArgb(22, 163, 74);
		ButtonUse.CenterText = true;
		ButtonUse.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
		ButtonUse.ForeColor = Color.White;
		ButtonUse.Location = new Point(16, 12);
		ButtonUse.Name = "ButtonUse";
		ButtonUse.Size = new Size(360, 48);
		ButtonUse.TabIndex = 1;
		ButtonUse.Text = Strings.FamilyPersonMatch_ButtonUse_Text;
		ToolTipMatch.SetToolTip(ButtonUse, Strings.FamilyPersonMatch_ButtonUse_ToolTip);
		ButtonUse.Click += ButtonUse_Click;
		//
		// ButtonAdd
		//
		ButtonAdd.BackColor = Color.FromArgb(22, 163, 74);
		ButtonAdd.CenterText = true;
		ButtonAdd.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
		ButtonAdd.ForeColor = Color.White;
		ButtonAdd.Location = new Point(388, 12);
		ButtonAdd.Name = "ButtonAdd";
		ButtonAdd.Size = new Size(420, 48);
		ButtonAdd.TabIndex = 2;
		ButtonAdd.Text = Strings.FamilyPersonMatch_ButtonAdd_Text;
		ToolTipMatch.SetToolTip(ButtonAdd, Strings.FamilyPersonMatch_ButtonAdd_ToolTip);
		ButtonAdd.Click += ButtonAdd_Click;
		//
		// ButtonCancel
		//
		ButtonCancel.CenterText = true;
		ButtonCancel.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
		ButtonCancel.ForeColor = Color.White;
		ButtonCancel.IsPrimary = true;
		ButtonCancel.Location = new Point(820, 12);
		ButtonCancel.Name = "ButtonCancel";
		ButtonCancel.Size = new Size(260, 48);
		ButtonCancel.TabIndex = 3;
		ButtonCancel.Text = Strings.FamilyPersonMatch_ButtonCancel_Text;
		ToolTipMatch.SetToolTip(ButtonCancel, Strings.FamilyPersonMatch_ButtonCancel_ToolTip);
		ButtonCancel.Click += ButtonCancel_Click;
		//
		// FormFamilyPersonMatch
		//
		AcceptButton = ButtonUse;
		AutoScaleDimensions = new SizeF(96F, 96F);
		AutoScaleMode = AutoScaleMode.Dpi;
		AutoScroll = false;
		BackColor = RockTheme.Page;
		CancelButton = ButtonCancel;
		ClientSize = new Size(1100, 700);
		Controls.Add(PanelBody);
		Controls.Add(RockBottomBar);
		Controls.Add(RockHeaderBar);
		Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "FormFamilyPersonMatch";
		StartPosition = FormStartPosition.CenterParent;
		Text = Strings.FamilyPersonMatch_Form_Text;
		RockHeaderBar.ResumeLayout(false);
		PanelBody.ResumeLayout(false);
		RockBottomBar.ResumeLayout(false);
		ResumeLayout(false);
	}

	/// <summary>One row in the match list. The text and the id travel together so the choice cannot end up out of
	/// step with the row the volunteer actually picked.</summary>
	private sealed class MatchRow
	{
		private readonly string _text;

		public MatchRow(FamilyPersonHit hit)
		{
			PersonId = hit.Person.PersonId;
			_text = FamilyPersonMatch.DisplayName(hit.Person);
			// The row says when the person is already in this household.
			if (hit.InHousehold) _text += " — " + Strings.Get("FamilyPersonMatch_InHousehold");
		}

		public int PersonId { get; }

		public override string ToString() => _text;
	}
}
