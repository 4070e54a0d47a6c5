using PrineZo.UI;

namespace PrineZo
{
	partial class FormFacilityReservation
	{
		private System.ComponentModel.IContainer components = null;
		private PrineZo.UI.RockHeaderBar RockHeaderBar;
		private System.Windows.Forms.Label LabelBrand;
		private System.Windows.Forms.Label LabelPageTitle;
		private System.Windows.Forms.Panel PanelBody;
		private System.Windows.Forms.Label LabelTitle;
		private System.Windows.Forms.TextBox TextBoxTitle;
		private System.Windows.Forms.Label LabelPurpose;
		private System.Windows.Forms.TextBox TextBoxPurpose;
		private System.Windows.Forms.Label LabelNotes;
		private System.Windows.Forms.TextBox TextBoxNotes;
		private System.Windows.Forms.Label LabelAttendance;
		private System.Windows.Forms.TextBox TextBoxAttendance;
		private System.Windows.Forms.Label LabelContactName;
		private System.Windows.Forms.TextBox TextBoxContactName;
		private System.Windows.Forms.Label LabelContactEmail;
		private System.Windows.Forms.TextBox TextBoxContactEmail;
		private System.Windows.Forms.Label LabelContactPhone;
		private System.Windows.Forms.TextBox TextBoxContactPhone;
		private System.Windows.Forms.Label LabelStatus;
		private System.Windows.Forms.Label LabelStart;
		private System.Windows.Forms.DateTimePicker DateTimePickerStartDate;
		private System.Windows.Forms.DateTimePicker DateTimePickerStartTime;
		private System.Windows.Forms.Label LabelEnd;
		private System.Windows.Forms.DateTimePicker DateTimePickerEndDate;
		private System.Windows.Forms.DateTimePicker DateTimePickerEndTime;
		private PrineZo.UI.RockPillButton ButtonOneHour;
		private PrineZo.UI.RockPillButton ButtonTwoHours;
		private PrineZo.UI.RockPillButton ButtonThreeHours;
		private System.Windows.Forms.Label LabelSpaces;
		private PrineZo.CustomControls.LargeCheckListBox CheckedListBoxSpaces;
		private System.Windows.Forms.CheckBox CheckBoxShowOnPublic;
		private PrineZo.UI.RockPillButton ButtonSave;
		private PrineZo.UI.RockPillButton ButtonApprove;
		private PrineZo.UI.RockPillButton ButtonCancelReservation;
		private PrineZo.UI.RockPillButton ButtonReservationHelp;
		private PrineZo.UI.RockPillButton ButtonReservationClose;
		private PrineZo.UI.RockBottomBar RockBottomBar;

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.RockBottomBar = new PrineZo.UI.RockBottomBar();
			this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
			this.LabelBrand = new System.Windows.Forms.Label();
			this.LabelPageTitle = new System.Windows.Forms.Label();
			this.PanelBody = new System.Windows.Forms.Panel();
			this.LabelTitle = new System.Windows.Forms.Label();
			this.TextBoxTitle = new System.Windows.Forms.TextBox();
			this.LabelPurpose = new System.Windows.Forms.Label();
			this.TextBoxPurpose = new System.Windows.Forms.TextBox();
			this.LabelNotes = new System.Windows.Forms.Label();
			this.TextBoxNotes = new System.Windows.Forms.TextBox();
			this.LabelAttendance = new System.Windows.Forms.Label();
			this.TextBoxAttendance = new System.Windows.Forms.TextBox();
			this.LabelContactName = new System.Windows.Forms.Label();
			this.TextBoxContactName = new System.Windows.Forms.TextBox();
			this.LabelContactEmail = new System.Windows.Forms.Label();
			this.TextBoxContactEmail = new System.Windows.Forms.TextBox();
			this.LabelContactPhone = new System.Windows.Forms.Label();
			this.TextBoxContactPhone = new System.Windows.Forms.TextBox();
			this.LabelStatus = new System.Windows.Forms.Label();
			this.LabelStart = new System.Windows.Forms.Label();
			this.DateTimePickerStartDate = new System.Windows.Forms.DateTimePicker();
			this.DateTimePickerStartTime = new System.Windows.Forms.DateTimePicker();
			this.LabelEnd = new System.Windows.Forms.Label();
			this.DateTimePickerEndDate = new System.Windows.Forms.DateTimePicker();
			this.DateTimePickerEndTime = new System.Windows.Forms.DateTimePicker();
			this.ButtonOneHour = new PrineZo.UI.RockPillButton();
			this.ButtonTwoHours = new PrineZo.UI.RockPillButton();
			this.ButtonThreeHours = new PrineZo.UI.RockPillButton();
			this.LabelSpaces = new System.Windows.Forms.Label();
			this.CheckedListBoxSpaces = new PrineZo.CustomControls.LargeCheckListBox();
			this.CheckBoxShowOnPublic = new PrineZo.UI.RockToggle();
			this.ButtonSave = new PrineZo.UI.RockPillButton();
			this.ButtonApprove = new PrineZo.UI.RockPillButton();
			this.ButtonCancelReservation = new PrineZo.UI.RockPillButton();
			this.ButtonReservationHelp = new PrineZo.UI.RockPillButton();
			this.ButtonReservationClose = new PrineZo.UI.RockPillButton();
			this.RockHeaderBar.SuspendLayout();
			this.PanelBody.SuspendLayout();
			this.RockBottomBar.SuspendLayout();
			this.SuspendLayout();
			System.Drawing.Font labelFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
			System.Drawing.Font textFont = new System.Drawing.Font("Segoe UI", 14F);
			// Two columns: the text on the left, the schedule and rooms on the right.
			PlaceLabel(this.LabelTitle, "Title", 16, 16, labelFont);
			PlaceBox(this.TextBoxTitle, 16, 44, 500, textFont);
			PlaceLabel(this.LabelPurpose, "Purpose", 16, 88, labelFont);
			PlaceBox(this.TextBoxPurpose, 16, 116, 500, textFont);
			this.TextBoxPurpose.Multiline = true;
			this.TextBoxPurpose.Height = 70;
			PlaceLabel(this.LabelNotes, "Notes", 16, 196, labelFont);
			PlaceBox(this.TextBoxNotes, 16, 224, 500, textFont);
			this.TextBoxNotes.Multiline = true;
			this.TextBoxNotes.Height = 70;
			PlaceLabel(this.LabelAttendance, "Attendance", 16, 306, labelFont);
			PlaceBox(this.TextBoxAttendance, 140, 302, 100, textFont);
			PlaceLabel(this.LabelContactName, "Contact", 16, 350, labelFont);
			PlaceBox(this.TextBoxContactName, 140, 346, 376, textFont);
			PlaceLabel(this.LabelContactEmail, "Email", 16, 394, labelFont);
			PlaceBox(this.TextBoxContactEmail, 140, 390, 376, textFont);
			PlaceLabel(this.LabelContactPhone, "Phone", 16, 438, labelFont);
			PlaceBox(this.TextBoxContactPhone, 140, 434, 376, textFont);
			this.LabelStatus.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold);
			this.LabelStatus.Location = new System.Drawing.Point(16, 490);
			this.LabelStatus.Size = new System.Drawing.Size(500, 70);
			this.LabelStatus.Text = Strings.FacilityReservation_LabelStatus_Text;
			PlaceLabel(this.LabelStart, "Start", 540, 16, labelFont);
			this.DateTimePickerStartDate.Font = textFont;
			this.DateTimePickerStartDate.Location = new System.Drawing.Point(540, 44);
			this.DateTimePickerStartDate.Size = new System.Drawing.Size(180, 36);
			this.DateTimePickerStartTime.Font = textFont;
			this.DateTimePickerStartTime.Location = new System.Drawing.Point(732, 44);
			this.DateTimePickerStartTime.Size = new System.Drawing.Size(140, 36);
			PlaceLabel(this.LabelEnd, "End", 540, 88, labelFont);
			this.DateTimePickerEndDate.Font = textFont;
			this.DateTimePickerEndDate.Location = new System.Drawing.Point(540, 116);
			this.DateTimePickerEndDate.Size = new System.Drawing.Size(180, 36);
			this.DateTimePickerEndTime.Font = textFont;
			this.DateTimePickerEndTime.Location = new System.Drawing.Point(732, 116);
			this.DateTimePickerEndTime.Size = new System.Drawing.Size(140, 36);
			StyleButton(this.ButtonOneHour, "1 hour", false, false, 540, 168, 120, 48);
			this.ButtonOneHour.Click += new System.EventHandler(this.ButtonOneHour_Click);
			StyleButton(this.ButtonTwoHours, "2 hours", false, false, 672, 168, 120, 48);
			this.ButtonTwoHours.Click += new System.EventHandler(this.ButtonTwoHours_Click);
			StyleButton(this.ButtonThreeHours, "3 hours", false, false, 804, 168, 120, 48);
			this.ButtonThreeHours.Click += new System.EventHandler(this.ButtonThreeHours_Click);
			PlaceLabel(this.LabelSpaces, "Facilities and rooms", 540, 230, labelFont);
			this.CheckedListBoxSpaces.Font = textFont;
			this.CheckedListBoxSpaces.IntegralHeight = false;
			this.CheckedListBoxSpaces.ItemHeight = 44;
			this.CheckedListBoxSpaces.Location = new System.Drawing.Point(540, 258);
			this.CheckedListBoxSpaces.Size = new System.Drawing.Size(430, 230);
			this.CheckBoxShowOnPublic.AutoSize = false;
			this.CheckBoxShowOnPublic.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.CheckBoxShowOnPublic.Location = new System.Drawing.Point(540, 500);
			this.CheckBoxShowOnPublic.Size = new System.Drawing.Size(430, 56);
			this.CheckBoxShowOnPublic.Text = Strings.FacilityReservation_CheckBoxShowOnPublic_Text;
			StyleButton(this.ButtonSave, "Save", true, false, 338, 12, 160, 48);
			this.ButtonSave.Click += new System.EventHandler(this.ButtonSave_Click);
			StyleButton(this.ButtonApprove, "Approve", false, false, 510, 12, 160, 48);
			this.ButtonApprove.Click += new System.EventHandler(this.ButtonApprove_Click);
			StyleButton(this.ButtonCancelReservation, "Cancel Reservation", false, true, 106, 12, 220, 48);
			this.ButtonCancelReservation.Click += new System.EventHandler(this.ButtonCancelReservation_Click);
			this.ButtonReservationHelp.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ButtonReservationHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ButtonReservationHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ButtonReservationHelp.Location = new System.Drawing.Point(682, 12);
			this.ButtonReservationHelp.Name = "ButtonReservationHelp";
			this.ButtonReservationHelp.CenterText = true;
			this.ButtonReservationHelp.IsPrimary = false;
			this.ButtonReservationHelp.IsLight = false;
			this.ButtonReservationHelp.IsDanger = true;
			this.ButtonReservationHelp.ForeColor = RockTheme.Danger;
			this.ButtonReservationHelp.AccessibleName = Strings.FacilityReservation_ButtonReservationHelp_AccessibleName;
			this.ButtonReservationHelp.TabStop = false;
			this.ButtonReservationHelp.Text = Strings.FacilityReservation_ButtonReservationHelp_Text;
			this.ButtonReservationHelp.Size = new System.Drawing.Size(120, 48);
			this.ButtonReservationHelp.UseVisualStyleBackColor = false;
			this.ButtonReservationHelp.Click += new System.EventHandler(this.ButtonReservationHelp_Click);
			StyleButton(this.ButtonReservationClose, "Close", false, false, 814, 12, 160, 48);
			this.ButtonReservationClose.Click += new System.EventHandler(this.ButtonReservationClose_Click);
			// RockHeaderBar
			this.RockHeaderBar.BackColor = RockTheme.Header;
			this.RockHeaderBar.Controls.Add(this.LabelBrand);
			this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
			this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.RockHeaderBar.ForeColor = RockTheme.HeaderText;
			this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
			this.RockHeaderBar.Name = "RockHeaderBar";
			this.RockHeaderBar.Size = new System.Drawing.Size(990, 64);
			this.RockHeaderBar.TabIndex = 0;
			// LabelBrand
			this.LabelBrand.BackColor = RockTheme.Header;
			this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.LabelBrand.ForeColor = RockTheme.HeaderText;
			this.LabelBrand.Location = new System.Drawing.Point(20, 16);
			this.LabelBrand.Name = "LabelBrand";
			this.LabelBrand.Size = new System.Drawing.Size(220, 32);
			this.LabelBrand.TabIndex = 0;
			this.LabelBrand.Text = Strings.FacilityReservation_LabelBrand_Text;
			this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// LabelPageTitle
			this.LabelPageTitle.BackColor = RockTheme.Header;
			this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
			this.LabelPageTitle.Location = new System.Drawing.Point(250, 14);
			this.LabelPageTitle.Name = "LabelPageTitle";
			this.LabelPageTitle.Size = new System.Drawing.Size(720, 36);
			this.LabelPageTitle.TabIndex = 1;
			this.LabelPageTitle.Text = Strings.FacilityReservation_LabelPageTitle_Text;
			this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// PanelBody
			this.PanelBody.BackColor = RockTheme.Page;
			this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PanelBody.Location = new System.Drawing.Point(0, 64);
			this.PanelBody.Name = "PanelBody";
			this.PanelBody.Size = new System.Drawing.Size(990, 598);
			this.PanelBody.TabIndex = 1;
			this.PanelBody.AutoScroll = true;
			// RockBottomBar
			this.RockBottomBar.BackColor = RockTheme.Header;
			this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.RockBottomBar.ForeColor = RockTheme.HeaderText;
			this.RockBottomBar.Location = new System.Drawing.Point(0, 662);
			this.RockBottomBar.Name = "RockBottomBar";
			this.RockBottomBar.Controls.Add(this.ButtonReservationClose);
			this.RockBottomBar.Controls.Add(this.ButtonCancelReservation);
			this.RockBottomBar.Controls.Add(this.ButtonApprove);
			this.RockBottomBar.Controls.Add(this.ButtonSave);
			this.RockBottomBar.Controls.Add(this.ButtonReservationHelp);
			this.RockBottomBar.Size = new System.Drawing.Size(990, 72);
			this.RockBottomBar.TabIndex = 2;
			// Form
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = RockTheme.Page;
			this.ClientSize = new System.Drawing.Size(990, 734);
			this.PanelBody.Controls.Add(this.LabelTitle);
			this.PanelBody.Controls.Add(this.TextBoxTitle);
			this.PanelBody.Controls.Add(this.LabelPurpose);
			this.PanelBody.Controls.Add(this.TextBoxPurpose);
			this.PanelBody.Controls.Add(this.LabelNotes);
			this.PanelBody.Controls.Add(this.TextBoxNotes);
			this.PanelBody.Controls.Add(this.LabelAttendance);
			this.PanelBody.Controls.Add(this.TextBoxAttendance);
			this.PanelBody.Controls.Add(this.LabelContactName);
			this.PanelBody.Controls.Add(this.TextBoxContactName);
			this.PanelBody.Controls.Add(this.LabelContactEmail);
			this.PanelBody.Controls.Add(this.TextBoxContactEmail);
			this.PanelBody.Controls.Add(this.LabelContactPhone);
			this.PanelBody.Controls.Add(this.TextBoxContactPhone);
			this.PanelBody.Controls.Add(this.LabelStatus);
			this.PanelBody.Controls.Add(this.LabelStart);
			this.PanelBody.Controls.Add(this.DateTimePickerStartDate);
			this.PanelBody.Controls.Add(this.DateTimePickerStartTime);
			this.PanelBody.Controls.Add(this.LabelEnd);
			this.PanelBody.Controls.Add(this.DateTimePickerEndDate);
			this.PanelBody.Controls.Add(this.DateTimePickerEndTime);
			this.PanelBody.Controls.Add(this.ButtonOneHour);
			this.PanelBody.Controls.Add(this.ButtonTwoHours);
			this.PanelBody.Controls.Add(this.ButtonThreeHours);
			this.PanelBody.Controls.Add(this.LabelSpaces);
			this.PanelBody.Controls.Add(this.CheckedListBoxSpaces);
			this.PanelBody.Controls.Add(this.CheckBoxShowOnPublic);
			this.Controls.Add(this.PanelBody);
			this.Controls.Add(this.RockBottomBar);
			this.Controls.Add(this.RockHeaderBar);
			this.ActiveControl = this.TextBoxTitle;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ShowIcon = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.Name = "FormFacilityReservation";
			this.Text = Strings.FacilityReservation_Form_Text;
			this.RockHeaderBar.ResumeLayout(false);
			this.PanelBody.ResumeLayout(false);
			this.RockBottomBar.ResumeLayout(false);
			this.PanelBody.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private static void PlaceLabel(System.Windows.Forms.Label label, string text, int x, int y, System.Drawing.Font font)
		{
			label.Font = font;
			label.Location = new System.Drawing.Point(x, y);
			label.AutoSize = true;
			label.Text = text;
		}

		private static void PlaceBox(System.Windows.Forms.TextBox box, int x, int y, int width, System.Drawing.Font font)
		{
			box.Font = font;
			box.Location = new System.Drawing.Point(x, y);
			box.Size = new System.Drawing.Size(width, 36);
		}

		private static void StyleButton(PrineZo.UI.RockPillButton button, string text, bool primary, bool danger, int x, int y, int width, int height)
		{
			button.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			button.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			button.Location = new System.Drawing.Point(x, y);
			button.Size = new System.Drawing.Size(width, 48);
			button.Text = text;
			button.CenterText = true;
			button.IsPrimary = primary;
			button.IsDanger = danger;
			button.IsLight = !primary && !danger;
			button.ForeColor = primary ? System.Drawing.Color.White : RockTheme.Header;
			button.UseVisualStyleBackColor = false;
		}
	}
}
