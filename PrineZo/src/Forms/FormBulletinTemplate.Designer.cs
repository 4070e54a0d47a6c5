namespace PrineZo.Forms
{
    partial class FormBulletinTemplate
    {
        private global::System.ComponentModel.IContainer components = null;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private global::System.Windows.Forms.Label LabelBrand;
        private global::System.Windows.Forms.Label LabelPageTitle;
        private global::System.Windows.Forms.Panel PanelBody;
        private global::System.Windows.Forms.Label LabelIntro;
        private global::System.Windows.Forms.DataGridView GridItems;
        private global::System.Windows.Forms.Label LabelItem;
        private global::System.Windows.Forms.TextBox TextItem;
        private global::System.Windows.Forms.Label LabelFixed;
        private global::System.Windows.Forms.TextBox TextFixed;
        private PrineZo.UI.RockPillButton ButtonAdd;
        private PrineZo.UI.RockPillButton ButtonRemove;
        private PrineZo.UI.RockPillButton ButtonUp;
        private PrineZo.UI.RockPillButton ButtonDown;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonSave;
        private PrineZo.UI.RockPillButton ButtonHelp;
        private PrineZo.UI.RockPillButton ButtonClose;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new global::System.Windows.Forms.Label();
            this.LabelPageTitle = new global::System.Windows.Forms.Label();
            this.PanelBody = new global::System.Windows.Forms.Panel();
            this.LabelIntro = new global::System.Windows.Forms.Label();
            this.GridItems = new global::System.Windows.Forms.DataGridView();
            this.LabelItem = new global::System.Windows.Forms.Label();
            this.TextItem = new global::System.Windows.Forms.TextBox();
            this.LabelFixed = new global::System.Windows.Forms.Label();
            this.TextFixed = new global::System.Windows.Forms.TextBox();
            this.ButtonAdd = new PrineZo.UI.RockPillButton();
            this.ButtonRemove = new PrineZo.UI.RockPillButton();
            this.ButtonUp = new PrineZo.UI.RockPillButton();
            this.ButtonDown = new PrineZo.UI.RockPillButton();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonSave = new PrineZo.UI.RockPillButton();
            this.ButtonHelp = new PrineZo.UI.RockPillButton();
            this.ButtonClose = new PrineZo.UI.RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridItems)).BeginInit();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // RockHeaderBar
            // 
            this.RockHeaderBar.BackColor = global::PrineZo.UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = global::System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.Location = new global::System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new global::System.Drawing.Size(1000, 64);
            // 
            // LabelBrand
            // 
            this.LabelBrand.Font = new global::System.Drawing.Font("Segoe UI Semibold", 16F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelBrand.ForeColor = global::PrineZo.UI.RockTheme.HeaderText;
            this.LabelBrand.Location = new global::System.Drawing.Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new global::System.Drawing.Size(220, 32);
            this.LabelBrand.Text = global::PrineZo.Strings.Bulletin_LabelBrand_Text;
            this.LabelBrand.TextAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            this.LabelPageTitle.Font = new global::System.Drawing.Font("Segoe UI Semibold", 18F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelPageTitle.ForeColor = global::PrineZo.UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new global::System.Drawing.Point(360, 14);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new global::System.Drawing.Size(620, 36);
            this.LabelPageTitle.Text = global::PrineZo.Strings.Get("BulletinTemplate_LabelPageTitle_Text");
            this.LabelPageTitle.TextAlign = global::System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            this.PanelBody.BackColor = global::PrineZo.UI.RockTheme.Page;
            this.PanelBody.Controls.Add(this.LabelIntro);
            this.PanelBody.Controls.Add(this.GridItems);
            this.PanelBody.Controls.Add(this.LabelItem);
            this.PanelBody.Controls.Add(this.TextItem);
            this.PanelBody.Controls.Add(this.LabelFixed);
            this.PanelBody.Controls.Add(this.TextFixed);
            this.PanelBody.Controls.Add(this.ButtonAdd);
            this.PanelBody.Controls.Add(this.ButtonRemove);
            this.PanelBody.Controls.Add(this.ButtonUp);
            this.PanelBody.Controls.Add(this.ButtonDown);
            this.PanelBody.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new global::System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Size = new global::System.Drawing.Size(1000, 472);
            // 
            // LabelIntro
            // 
            this.LabelIntro.Font = new global::System.Drawing.Font("Segoe UI", 12F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelIntro.ForeColor = global::PrineZo.UI.RockTheme.Label;
            this.LabelIntro.Location = new global::System.Drawing.Point(16, 8);
            this.LabelIntro.Name = "LabelIntro";
            this.LabelIntro.Size = new global::System.Drawing.Size(968, 28);
            this.LabelIntro.Text = global::PrineZo.Strings.Get("BulletinTemplate_LabelIntro_Text");
            //
            // GridItems
            //
            this.GridItems.AllowUserToAddRows = false;
            this.GridItems.AllowUserToDeleteRows = false;
            this.GridItems.BackgroundColor = global::PrineZo.UI.RockTheme.Page;
            this.GridItems.BorderStyle = global::System.Windows.Forms.BorderStyle.None;
            this.GridItems.Location = new global::System.Drawing.Point(16, 44);
            this.GridItems.Name = "GridItems";
            this.GridItems.ReadOnly = true;
            this.GridItems.RowHeadersVisible = false;
            this.GridItems.SelectionMode = global::System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.GridItems.Size = new global::System.Drawing.Size(968, 250);
            // 
            // LabelItem
            // 
            this.LabelItem.Font = new global::System.Drawing.Font("Segoe UI", 12F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelItem.ForeColor = global::PrineZo.UI.RockTheme.Label;
            this.LabelItem.Location = new global::System.Drawing.Point(16, 306);
            this.LabelItem.Name = "LabelItem";
            this.LabelItem.Size = new global::System.Drawing.Size(140, 32);
            this.LabelItem.Text = global::PrineZo.Strings.Get("BulletinTemplate_LabelItem_Text");
            this.LabelItem.TextAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // TextItem
            // 
            this.TextItem.Font = new global::System.Drawing.Font("Segoe UI", 12F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TextItem.Location = new global::System.Drawing.Point(170, 308);
            this.TextItem.Name = "TextItem";
            this.TextItem.Size = new global::System.Drawing.Size(814, 29);
            // 
            // LabelFixed
            // 
            this.LabelFixed.Font = new global::System.Drawing.Font("Segoe UI", 12F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelFixed.ForeColor = global::PrineZo.UI.RockTheme.Label;
            this.LabelFixed.Location = new global::System.Drawing.Point(16, 348);
            this.LabelFixed.Name = "LabelFixed";
            this.LabelFixed.Size = new global::System.Drawing.Size(140, 32);
            this.LabelFixed.Text = global::PrineZo.Strings.Get("BulletinTemplate_LabelFixed_Text");
            this.LabelFixed.TextAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // TextFixed
            // 
            this.TextFixed.Font = new global::System.Drawing.Font("Segoe UI", 12F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TextFixed.Location = new global::System.Drawing.Point(170, 350);
            this.TextFixed.Name = "TextFixed";
            this.TextFixed.Size = new global::System.Drawing.Size(814, 29);
            // 
            // ButtonAdd
            // 
            this.ButtonAdd.CenterText = true;
            this.ButtonAdd.Font = new global::System.Drawing.Font("Segoe UI Semibold", 13F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonAdd.Location = new global::System.Drawing.Point(16, 400);
            this.ButtonAdd.Name = "ButtonAdd";
            this.ButtonAdd.Size = new global::System.Drawing.Size(220, 48);
            this.ButtonAdd.Text = global::PrineZo.Strings.Get("BulletinTemplate_ButtonAdd_Text");
            this.ButtonAdd.Click += new global::System.EventHandler(this.ButtonAdd_Click);
            // 
            // ButtonRemove
            // 
            this.ButtonRemove.CenterText = true;
            this.ButtonRemove.Font = new global::System.Drawing.Font("Segoe UI Semibold", 13F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonRemove.Location = new global::System.Drawing.Point(248, 400);
            this.ButtonRemove.Name = "ButtonRemove";
            this.ButtonRemove.Size = new global::System.Drawing.Size(220, 48);
            this.ButtonRemove.Text = global::PrineZo.Strings.Get("BulletinTemplate_ButtonRemove_Text");
            this.ButtonRemove.Click += new global::System.EventHandler(this.ButtonRemove_Click);
            // 
            // ButtonUp
            // 
            this.ButtonUp.CenterText = true;
            this.ButtonUp.Font = new global::System.Drawing.Font("Segoe UI Semibold", 13F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonUp.Location = new global::System.Drawing.Point(480, 400);
            this.ButtonUp.Name = "ButtonUp";
            this.ButtonUp.Size = new global::System.Drawing.Size(220, 48);
            this.ButtonUp.Text = global::PrineZo.Strings.Get("BulletinTemplate_ButtonUp_Text");
            this.ButtonUp.Click += new global::System.EventHandler(this.ButtonUp_Click);
            // 
            // ButtonDown
            // 
            this.ButtonDown.CenterText = true;
            this.ButtonDown.Font = new global::System.Drawing.Font("Segoe UI Semibold", 13F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonDown.Location = new global::System.Drawing.Point(712, 400);
            this.ButtonDown.Name = "ButtonDown";
            this.ButtonDown.Size = new global::System.Drawing.Size(272, 48);
            this.ButtonDown.Text = global::PrineZo.Strings.Get("BulletinTemplate_ButtonDown_Text");
            this.ButtonDown.Click += new global::System.EventHandler(this.ButtonDown_Click);
            //
            // RockBottomBar
            //
            this.RockBottomBar.BackColor = global::PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonSave);
            this.RockBottomBar.Controls.Add(this.ButtonHelp);
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Dock = global::System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.Location = new global::System.Drawing.Point(0, 536);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new global::System.Drawing.Size(1000, 72);
            // 
            // ButtonSave
            // 
            this.ButtonSave.CenterText = true;
            this.ButtonSave.Font = new global::System.Drawing.Font("Segoe UI Semibold", 15F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonSave.IsPrimary = true;
            this.ButtonSave.Location = new global::System.Drawing.Point(16, 12);
            this.ButtonSave.Name = "ButtonSave";
            this.ButtonSave.Size = new global::System.Drawing.Size(280, 48);
            this.ButtonSave.Text = global::PrineZo.Strings.Get("BulletinTemplate_ButtonSave_Text");
            this.ButtonSave.Click += new global::System.EventHandler(this.ButtonSave_Click);
            // 
            // ButtonHelp
            //
            this.ButtonHelp.CenterText = true;
            this.ButtonHelp.Font = new global::System.Drawing.Font("Segoe UI Semibold", 15F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonHelp.ForeColor = global::PrineZo.UI.RockTheme.Danger;
            this.ButtonHelp.IsDanger = true;
            this.ButtonHelp.Location = new global::System.Drawing.Point(716, 12);
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new global::System.Drawing.Size(120, 48);
            this.ButtonHelp.Text = global::PrineZo.Strings.Bulletin_ButtonHelp_Text;
            this.ButtonHelp.Click += new global::System.EventHandler(this.ButtonHelp_Click);
            // 
            // ButtonClose
            // 
            this.ButtonClose.CenterText = true;
            this.ButtonClose.Font = new global::System.Drawing.Font("Segoe UI Semibold", 15F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonClose.ForeColor = global::PrineZo.UI.RockTheme.Header;
            this.ButtonClose.IsLight = true;
            this.ButtonClose.Location = new global::System.Drawing.Point(844, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new global::System.Drawing.Size(140, 48);
            this.ButtonClose.Text = global::PrineZo.Strings.Bulletin_ButtonClose_Text;
            this.ButtonClose.Click += new global::System.EventHandler(this.ButtonClose_Click);
            // 
            // FormBulletinTemplate
            // 
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = global::PrineZo.UI.RockTheme.Page;
            this.ClientSize = new global::System.Drawing.Size(1000, 608);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormBulletinTemplate";
            this.ShowIcon = false;
            this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = global::PrineZo.Strings.Get("BulletinTemplate_Form_Text");
            this.RockHeaderBar.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.PanelBody.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridItems)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
