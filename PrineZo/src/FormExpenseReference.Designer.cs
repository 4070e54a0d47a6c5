namespace PrineZo
{
    partial class FormExpenseReference
    {
        private System.ComponentModel.IContainer components = null;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private PrineZo.UI.RockCardPanel CardReference;
        private System.Windows.Forms.Label LabelPrompt;
        private System.Windows.Forms.TextBox TextReference;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonCancel;
        private PrineZo.UI.RockPillButton ButtonSave;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.CardReference = new PrineZo.UI.RockCardPanel();
            this.LabelPrompt = new System.Windows.Forms.Label();
            this.TextReference = new System.Windows.Forms.TextBox();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonCancel = new PrineZo.UI.RockPillButton();
            this.ButtonSave = new PrineZo.UI.RockPillButton();

            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.CardReference.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();

            // RockHeaderBar
            this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(680, 64);
            this.RockHeaderBar.TabIndex = 0;

            this.LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(220, 32);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = Strings.ExpenseReference_LabelBrand_Text;
            this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(240, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(420, 40);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = Strings.ExpenseReference_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            // PanelBody
            this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Controls.Add(this.CardReference);
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Padding = new System.Windows.Forms.Padding(12);
            this.PanelBody.Size = new System.Drawing.Size(680, 184);
            this.PanelBody.TabIndex = 1;

            // CardReference
            this.CardReference.BackColor = PrineZo.UI.RockTheme.Card;
            this.CardReference.Controls.Add(this.LabelPrompt);
            this.CardReference.Controls.Add(this.TextReference);
            this.CardReference.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CardReference.Location = new System.Drawing.Point(12, 12);
            this.CardReference.Name = "CardReference";
            this.CardReference.Size = new System.Drawing.Size(656, 160);
            this.CardReference.TabIndex = 0;

            this.LabelPrompt.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelPrompt.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelPrompt.Location = new System.Drawing.Point(16, 16);
            this.LabelPrompt.Name = "LabelPrompt";
            this.LabelPrompt.Size = new System.Drawing.Size(624, 64);
            this.LabelPrompt.TabIndex = 0;
            this.LabelPrompt.Text = Strings.ExpenseReference_LabelPrompt_Text;

            this.TextReference.BackColor = System.Drawing.Color.White;
            this.TextReference.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TextReference.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextReference.Location = new System.Drawing.Point(16, 92);
            this.TextReference.Name = "TextReference";
            this.TextReference.Size = new System.Drawing.Size(624, 43);
            this.TextReference.TabIndex = 0;

            // RockBottomBar
            this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonCancel);
            this.RockBottomBar.Controls.Add(this.ButtonSave);
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 248);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(680, 72);
            this.RockBottomBar.TabIndex = 2;

            this.ButtonCancel.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonCancel.CenterText = true;
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonCancel.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonCancel.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonCancel.IsLight = true;
            this.ButtonCancel.Location = new System.Drawing.Point(512, 12);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(160, 48);
            this.ButtonCancel.TabIndex = 2;
            this.ButtonCancel.Text = Strings.ExpenseReference_ButtonCancel_Text;
            this.ButtonCancel.UseVisualStyleBackColor = false;

            this.ButtonSave.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonSave.CenterText = true;
            this.ButtonSave.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonSave.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonSave.ForeColor = System.Drawing.Color.White;
            this.ButtonSave.IsPrimary = true;
            this.ButtonSave.Location = new System.Drawing.Point(340, 12);
            this.ButtonSave.Name = "ButtonSave";
            this.ButtonSave.Size = new System.Drawing.Size(160, 48);
            this.ButtonSave.TabIndex = 1;
            this.ButtonSave.Text = Strings.ExpenseReference_ButtonSave_Text;
            this.ButtonSave.UseVisualStyleBackColor = false;

            // FormExpenseReference
            this.AcceptButton = this.ButtonSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = PrineZo.UI.RockTheme.Page;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(680, 320);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.ActiveControl = this.TextReference;
            this.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormExpenseReference";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = Strings.ExpenseReference_Form_Text;
            this.TopMost = true;

            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.CardReference.ResumeLayout(false);
            this.CardReference.PerformLayout();
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
