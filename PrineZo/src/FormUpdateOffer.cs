/*
 * Shows update notes in a read-only text box and returns the user's choice as the form's
 * DialogResult. The update button closes the form with OK, and the later button or Escape closes
 * it with Cancel. The form stays on top and is centred on screen.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Tells user that an update is available, allowing them to start it or postpone it for later.
    /// </summary>
    public class FormUpdateOffer : Form
    {
        private IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardNotes;
        private TextBox TextBoxNotes;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonLater;
        private RockPillButton ButtonUpdate;

        public FormUpdateOffer()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this); RockMnemonic.Apply(this);
        }

        /// <summary>
        /// Until this is called, the text box shows the default update message set in
        /// InitializeComponent.
        /// </summary>
        public void SetNotes(string notes)
        {
            // A null argument becomes an empty string, so the default message is cleared rather
            // than kept.
            TextBoxNotes.Text = notes ?? "";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardNotes = new RockCardPanel();
            TextBoxNotes = new TextBox();
            RockBottomBar = new RockBottomBar();
            ButtonLater = new RockPillButton();
            ButtonUpdate = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardNotes.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(860, 64);
            RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.UpdateOffer_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(590, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.UpdateOffer_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardNotes);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(16);
            PanelBody.Size = new Size(860, 384);
            PanelBody.TabIndex = 1;
            //
            // CardNotes
            //
            CardNotes.BackColor = RockTheme.Card;
            CardNotes.Controls.Add(TextBoxNotes);
            CardNotes.Dock = DockStyle.Fill;
            CardNotes.Location = new Point(16, 16);
            CardNotes.Name = "CardNotes";
            CardNotes.Padding = new Padding(16, 20, 16, 16);
            CardNotes.Size = new Size(828, 352);
            CardNotes.TabIndex = 0;
            //
            // TextBoxNotes
            //
            TextBoxNotes.BackColor = Color.White;
            TextBoxNotes.BorderStyle = BorderStyle.None;
            TextBoxNotes.Dock = DockStyle.Fill;
            TextBoxNotes.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            TextBoxNotes.ForeColor = RockTheme.Label;
            TextBoxNotes.Location = new Point(16, 20);
            TextBoxNotes.Multiline = true;
            TextBoxNotes.Name = "TextBoxNotes";
            TextBoxNotes.ReadOnly = true;
            TextBoxNotes.ScrollBars = ScrollBars.Vertical;
            TextBoxNotes.Size = new Size(796, 316);
            TextBoxNotes.TabIndex = 0;
            TextBoxNotes.Text = Strings.Update_Available_Text;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonLater);
            RockBottomBar.Controls.Add(ButtonUpdate);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 448);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(860, 72);
            RockBottomBar.TabIndex = 2;
            //
            // ButtonLater
            //
            ButtonLater.BackColor = RockTheme.Header;
            ButtonLater.CenterText = true;
            ButtonLater.DialogResult = DialogResult.Cancel;
            ButtonLater.FlatStyle = FlatStyle.Flat;
            ButtonLater.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonLater.ForeColor = RockTheme.Header;
            ButtonLater.IsLight = true;
            ButtonLater.Location = new Point(500, 12);
            ButtonLater.Name = "ButtonLater";
            ButtonLater.Size = new Size(160, 48);
            ButtonLater.TabIndex = 0;
            ButtonLater.Text = Strings.Update_ButtonLater_Text;
            ButtonLater.UseVisualStyleBackColor = false;
            //
            // ButtonUpdate
            //
            ButtonUpdate.BackColor = RockTheme.Header;
            ButtonUpdate.CenterText = true;
            ButtonUpdate.DialogResult = DialogResult.OK;
            ButtonUpdate.FlatStyle = FlatStyle.Flat;
            ButtonUpdate.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonUpdate.ForeColor = Color.White;
            ButtonUpdate.IsPrimary = true;
            ButtonUpdate.Location = new Point(676, 12);
            ButtonUpdate.Name = "ButtonUpdate";
            ButtonUpdate.Size = new Size(160, 48);
            ButtonUpdate.TabIndex = 1;
            ButtonUpdate.Text = Strings.Update_ButtonUpdate_Text;
            ButtonUpdate.UseVisualStyleBackColor = false;
            //
            // FormUpdateOffer
            //
            AcceptButton = ButtonUpdate;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonLater;
            ClientSize = new Size(860, 520);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = ButtonUpdate;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormUpdateOffer";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = Strings.Update_Form_Text;
            TopMost = true;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardNotes.ResumeLayout(false);
            CardNotes.PerformLayout();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
