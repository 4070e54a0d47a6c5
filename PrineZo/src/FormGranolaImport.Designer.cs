using PrineZo.UI;

namespace PrineZo
{
    partial class FormGranolaImport
    {
        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components = null;
        private ToolTip ToolTipGranola;

        /// <summary>
        /// The note the volunteer chose, or null when the list came back empty or the visit
        /// ended without a choice.
        /// </summary>
        public GranolaFiledNote? Chosen { get; private set; }

        /// <summary>True when a transcript was asked for and the chosen note came back without one.</summary>
        public bool TranscriptMissing { get; private set; }

        /// <summary>Which token, and which folder. Taken at <see cref="Prepare"/>; the list is asked for by <see cref="FormGranolaImport_Shown"/>.</summary>
        private string _apiKey = string.Empty;
        private string _folder = string.Empty;

        /// <summary>Set by <see cref="Prepare"/>, true by default.</summary>
        private bool _includeTranscript = true;

        /// <summary>True while a call to Granola is running.</summary>
        private bool _busy;

        /// <summary>True once <see cref="Prepare"/> has run.</summary>
        private bool _prepared;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private RockHeaderBar RockHeaderBar;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private Label LabelIntro;
        private Label LabelProgress;
        private ListBox ListNotes;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonUse;
        private RockPillButton ButtonCancel;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ToolTipGranola = new System.Windows.Forms.ToolTip(this.components);
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.LabelIntro = new System.Windows.Forms.Label();
            this.LabelProgress = new System.Windows.Forms.Label();
            this.ListNotes = new System.Windows.Forms.ListBox();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonUse = new PrineZo.UI.RockPillButton();
            this.ButtonCancel = new PrineZo.UI.RockPillButton();

            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();

            // ***** Header band *****
            this.RockHeaderBar.BackColor = RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(800, 64);
            this.RockHeaderBar.TabIndex = 0;

            // ***** LabelPageTitle *****
            this.LabelPageTitle.BackColor = RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20F);
            this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(16, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(768, 40);
            this.LabelPageTitle.TabIndex = 0;
            this.LabelPageTitle.Text = Strings.ClerkGranola_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            // ***** Page body — one list as one topic *****
            this.PanelBody.AutoScroll = false;
            this.PanelBody.BackColor = RockTheme.Page;
            this.PanelBody.Controls.Add(this.LabelIntro);
            this.PanelBody.Controls.Add(this.LabelProgress);
            this.PanelBody.Controls.Add(this.ListNotes);
            this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelBody.Location = new System.Drawing.Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Size = new System.Drawing.Size(800, 424);
            this.PanelBody.TabIndex = 1;

            // ***** LabelIntro *****
            this.LabelIntro.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelIntro.ForeColor = RockTheme.Label;
            this.LabelIntro.Location = new System.Drawing.Point(16, 12);
            this.LabelIntro.Name = "LabelIntro";
            this.LabelIntro.Size = new System.Drawing.Size(768, 64);
            this.LabelIntro.TabIndex = 0;
            this.LabelIntro.Text = Strings.ClerkGranola_Intro_Import;

            // ***** LabelProgress *****
            this.LabelProgress.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.LabelProgress.ForeColor = RockTheme.Label;
            this.LabelProgress.Location = new System.Drawing.Point(16, 84);
            this.LabelProgress.Name = "LabelProgress";
            this.LabelProgress.Size = new System.Drawing.Size(768, 48);
            this.LabelProgress.TabIndex = 1;

            // ***** ListNotes *****
            this.ListNotes.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.ListNotes.ForeColor = RockTheme.Label;
            this.ListNotes.HorizontalScrollbar = true;
            this.ListNotes.IntegralHeight = false;
            this.ListNotes.Location = new System.Drawing.Point(16, 140);
            this.ListNotes.Name = "ListNotes";
            this.ListNotes.Size = new System.Drawing.Size(768, 268);
            this.ListNotes.TabIndex = 2;
            this.ToolTipGranola.SetToolTip(this.ListNotes, Strings.ClerkGranola_List_ToolTip);

            // ***** RockBottomBar *****
            this.RockBottomBar.BackColor = RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonUse);
            this.RockBottomBar.Controls.Add(this.ButtonCancel);
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 488);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(800, 72);
            this.RockBottomBar.TabIndex = 2;

            // ***** ButtonUse *****
            this.ButtonUse.CenterText = true;
            this.ButtonUse.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonUse.ForeColor = System.Drawing.Color.White;
            this.ButtonUse.IsPrimary = true;
            this.ButtonUse.Location = new System.Drawing.Point(16, 12);
            this.ButtonUse.Name = "ButtonUse";
            this.ButtonUse.Size = new System.Drawing.Size(240, 48);
            this.ButtonUse.TabIndex = 0;
            this.ButtonUse.Text = Strings.ClerkGranola_ButtonUse_Text;
            this.ToolTipGranola.SetToolTip(this.ButtonUse, Strings.ClerkGranola_ButtonUse_ToolTip);
            this.ButtonUse.Click += new System.EventHandler(this.ButtonUse_Click);

            // ***** ButtonCancel *****
            this.ButtonCancel.CenterText = true;
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonCancel.ForeColor = System.Drawing.Color.White;
            this.ButtonCancel.IsPrimary = true;
            this.ButtonCancel.Location = new System.Drawing.Point(544, 12);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(240, 48);
            this.ButtonCancel.TabIndex = 1;
            this.ButtonCancel.Text = Strings.ClerkGranola_ButtonCancel_Text;
            this.ToolTipGranola.SetToolTip(this.ButtonCancel, Strings.ClerkGranola_ButtonCancel_ToolTip);

            // ***** FormGranolaImport *****
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.BackColor = RockTheme.Page;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(800, 560);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormGranolaImport";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = Strings.ClerkGranola_Form_Text;

            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
