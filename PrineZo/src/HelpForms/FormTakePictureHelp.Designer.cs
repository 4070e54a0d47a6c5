namespace PrineZo.HelpForms;

partial class FormTakePictureHelp {
	private System.ComponentModel.IContainer components = null;
	private PrineZo.UI.RockHeaderBar RockHeaderBar;
	private System.Windows.Forms.Label LabelBrand;
	private System.Windows.Forms.Label LabelPageTitle;
	private System.Windows.Forms.Panel PanelBody;
	private PrineZo.UI.RockCardPanel CardHelp;
	private System.Windows.Forms.RichTextBox RichTextBoxHelp;
	private PrineZo.UI.RockBottomBar RockBottomBar;
	private PrineZo.UI.RockPillButton ButtonAnnunciateHelp;
	private PrineZo.UI.RockPillButton ButtonUserManual;
	private PrineZo.UI.RockPillButton ButtonAskLorleVel;
	private PrineZo.UI.RockPillButton ButtonCloseHelp;

	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent() {
		RockHeaderBar           = new PrineZo.UI.RockHeaderBar();
		LabelBrand              = new System.Windows.Forms.Label();
		LabelPageTitle          = new System.Windows.Forms.Label();
		PanelBody               = new System.Windows.Forms.Panel();
		CardHelp                = new PrineZo.UI.RockCardPanel();
		RichTextBoxHelp         = new System.Windows.Forms.RichTextBox();
		RockBottomBar           = new PrineZo.UI.RockBottomBar();
		ButtonAnnunciateHelp    = new PrineZo.UI.RockPillButton();
		ButtonUserManual        = new PrineZo.UI.RockPillButton();
		ButtonAskLorleVel       = new PrineZo.UI.RockPillButton();
		ButtonCloseHelp         = new PrineZo.UI.RockPillButton();
		RockHeaderBar.SuspendLayout();
		PanelBody.SuspendLayout();
		CardHelp.SuspendLayout();
		RockBottomBar.SuspendLayout();
		SuspendLayout();

		// RockHeaderBar
		RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
		RockHeaderBar.Controls.Add(LabelBrand);
		RockHeaderBar.Controls.Add(LabelPageTitle);
		RockHeaderBar.Dock      = System.Windows.Forms.DockStyle.Top;
		RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
		RockHeaderBar.Location  = new System.Drawing.Point(0, 0);
		RockHeaderBar.Name      = "RockHeaderBar";
		RockHeaderBar.Size      = new System.Drawing.Size(920, 64);
		RockHeaderBar.TabIndex  = 0;

		// LabelBrand
		LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
		LabelBrand.Font      = new System.Drawing.Font("Segoe UI Semibold", 16F);
		LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
		LabelBrand.Location  = new System.Drawing.Point(20, 16);
		LabelBrand.Name      = "LabelBrand";
		LabelBrand.Size      = new System.Drawing.Size(220, 32);
		LabelBrand.TabIndex  = 0;
		LabelBrand.Text      = Strings.TakePictureHelp_LabelBrand_Text;
		LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

		// LabelPageTitle
		LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
		LabelPageTitle.Font      = new System.Drawing.Font("Segoe UI Semibold", 20F);
		LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
		LabelPageTitle.Location  = new System.Drawing.Point(240, 12);
		LabelPageTitle.Name      = "LabelPageTitle";
		LabelPageTitle.Size      = new System.Drawing.Size(660, 40);
		LabelPageTitle.TabIndex  = 1;
		LabelPageTitle.Text      = Strings.TakePictureHelp_LabelPageTitle_Text;
		LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

		// PanelBody
		PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
		PanelBody.Controls.Add(CardHelp);
		PanelBody.Dock      = System.Windows.Forms.DockStyle.Fill;
		PanelBody.Location  = new System.Drawing.Point(0, 64);
		PanelBody.Name      = "PanelBody";
		PanelBody.Padding   = new System.Windows.Forms.Padding(12, 8, 12, 8);
		PanelBody.Size      = new System.Drawing.Size(920, 424);
		PanelBody.TabIndex  = 1;

		// CardHelp
		CardHelp.BackColor = PrineZo.UI.RockTheme.Card;
		CardHelp.Controls.Add(RichTextBoxHelp);
		CardHelp.Dock     = System.Windows.Forms.DockStyle.Fill;
		CardHelp.Location = new System.Drawing.Point(12, 8);
		CardHelp.Name     = "CardHelp";
		CardHelp.Padding  = new System.Windows.Forms.Padding(16);
		CardHelp.Size     = new System.Drawing.Size(896, 408);
		CardHelp.TabIndex = 0;

		// RichTextBoxHelp
		RichTextBoxHelp.BackColor   = System.Drawing.Color.White;
		RichTextBoxHelp.BorderStyle = System.Windows.Forms.BorderStyle.None;
		RichTextBoxHelp.Dock        = System.Windows.Forms.DockStyle.Fill;
		RichTextBoxHelp.Font        = new System.Drawing.Font("Segoe UI", 14F);
		RichTextBoxHelp.ForeColor   = PrineZo.UI.RockTheme.Label;
		RichTextBoxHelp.Location    = new System.Drawing.Point(16, 16);
		RichTextBoxHelp.Name        = "RichTextBoxHelp";
		RichTextBoxHelp.ReadOnly    = true;
		RichTextBoxHelp.Size        = new System.Drawing.Size(864, 376);
		RichTextBoxHelp.TabIndex    = 0;
		RichTextBoxHelp.TabStop     = false;
		RichTextBoxHelp.Text        = "";

		// RockBottomBar
		RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
		RockBottomBar.Controls.Add(ButtonAnnunciateHelp);
		RockBottomBar.Controls.Add(ButtonUserManual);
		RockBottomBar.Controls.Add(ButtonAskLorleVel);
		RockBottomBar.Controls.Add(ButtonCloseHelp);
		RockBottomBar.Dock      = System.Windows.Forms.DockStyle.Bottom;
		RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
		RockBottomBar.Location  = new System.Drawing.Point(0, 488);
		RockBottomBar.Name      = "RockBottomBar";
		RockBottomBar.Size      = new System.Drawing.Size(920, 72);
		RockBottomBar.TabIndex  = 2;

		// ButtonAnnunciateHelp
		ButtonAnnunciateHelp.BackColor = PrineZo.UI.RockTheme.Header;
		ButtonAnnunciateHelp.CenterText = true;
		ButtonAnnunciateHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		ButtonAnnunciateHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
		ButtonAnnunciateHelp.ForeColor = PrineZo.UI.RockTheme.Header;
		ButtonAnnunciateHelp.IsLight = true;
		ButtonAnnunciateHelp.Location = new System.Drawing.Point(16, 12);
		ButtonAnnunciateHelp.Name = "ButtonAnnunciateHelp";
		ButtonAnnunciateHelp.Size = new System.Drawing.Size(220, 48);
		ButtonAnnunciateHelp.TabIndex = 0;
		ButtonAnnunciateHelp.Text = Strings.TakePictureHelp_ButtonAnnunciateHelp_Text;
		ButtonAnnunciateHelp.UseVisualStyleBackColor = false;
		ButtonAnnunciateHelp.Click += ButtonAnnunciate_Click;

		// ButtonUserManual
		ButtonUserManual.BackColor = PrineZo.UI.RockTheme.Header;
		ButtonUserManual.CenterText = true;
		ButtonUserManual.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		ButtonUserManual.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
		ButtonUserManual.ForeColor = PrineZo.UI.RockTheme.Header;
		ButtonUserManual.IsLight = true;
		ButtonUserManual.Location = new System.Drawing.Point(252, 12);
		ButtonUserManual.Name = "ButtonUserManual";
		ButtonUserManual.Size = new System.Drawing.Size(200, 48);
		ButtonUserManual.TabIndex = 1;
		ButtonUserManual.Text = Strings.TakePictureHelp_ButtonUserManual_Text;
		ButtonUserManual.UseVisualStyleBackColor = false;
		ButtonUserManual.Click += ButtonUserManual_Click;

		// ButtonAskLorleVel
		ButtonAskLorleVel.BackColor = PrineZo.UI.RockTheme.Header;
		ButtonAskLorleVel.CenterText = true;
		ButtonAskLorleVel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		ButtonAskLorleVel.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
		ButtonAskLorleVel.ForeColor = PrineZo.UI.RockTheme.Header;
		ButtonAskLorleVel.IsLight = true;
		ButtonAskLorleVel.Location = new System.Drawing.Point(468, 12);
		ButtonAskLorleVel.Name = "ButtonAskLorleVel";
		ButtonAskLorleVel.Size = new System.Drawing.Size(220, 48);
		ButtonAskLorleVel.TabIndex = 3;
		ButtonAskLorleVel.Text = Strings.TakePictureHelp_ButtonAskLorleVel_Text;
		ButtonAskLorleVel.UseVisualStyleBackColor = false;
		ButtonAskLorleVel.Visible = false;
		ButtonAskLorleVel.Click += ButtonAskLorleVel_Click;

		// ButtonCloseHelp
		ButtonCloseHelp.BackColor = PrineZo.UI.RockTheme.Header;
		ButtonCloseHelp.CenterText = true;
		ButtonCloseHelp.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		ButtonCloseHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		ButtonCloseHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
		ButtonCloseHelp.ForeColor = System.Drawing.Color.White;
		ButtonCloseHelp.IsPrimary = true;
		ButtonCloseHelp.Location = new System.Drawing.Point(744, 12);
		ButtonCloseHelp.Name = "ButtonCloseHelp";
		ButtonCloseHelp.Size = new System.Drawing.Size(160, 48);
		ButtonCloseHelp.TabIndex = 2;
		ButtonCloseHelp.Text = Strings.TakePictureHelp_ButtonCloseHelp_Text;
		ButtonCloseHelp.UseVisualStyleBackColor = false;
		ButtonCloseHelp.Click += ButtonClose_Click;

		// FormTakePictureHelp
		AcceptButton        = ButtonCloseHelp;
		AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		AutoScaleMode       = System.Windows.Forms.AutoScaleMode.Dpi;
		BackColor           = PrineZo.UI.RockTheme.Page;
		CancelButton        = ButtonCloseHelp;
		ClientSize          = new System.Drawing.Size(920, 560);
		Controls.Add(PanelBody);
		Controls.Add(RockBottomBar);
		Controls.Add(RockHeaderBar);
		ActiveControl       = ButtonCloseHelp;
		Font                = new System.Drawing.Font("Segoe UI", 12F);
		FormBorderStyle     = System.Windows.Forms.FormBorderStyle.FixedDialog;
		ShowIcon            = false;
		MaximizeBox         = false;
		MinimizeBox         = false;
		Name                = "FormTakePictureHelp";
		ShowInTaskbar       = false;
		StartPosition       = System.Windows.Forms.FormStartPosition.CenterParent;
		Text                = Strings.TakePictureHelp_Form_Text;
		TopMost             = true;

		RockHeaderBar.ResumeLayout(false);
		PanelBody.ResumeLayout(false);
		CardHelp.ResumeLayout(false);
		RockBottomBar.ResumeLayout(false);
		ResumeLayout(false);
	}
}
