/*
 * Shows help for the People screen, or for the Person screen when given PersonHelpText, in a
 * fixed-size dialog with a read-only text box. The constructor picks a manual section from the
 * text passed in, builds the shown text with UserManualLanguage.TextFor, and appends figures. That
 * same section string then drives the User Manual button. The bottom-bar buttons read the text
 * aloud, open the manual, open the Ask form, or stop speech and close. InitializeComponent must
 * run before the constructor touches any control.
 */
using System.ComponentModel;
using PrineZo.UI;

namespace PrineZo.HelpForms
{
    /// <summary>Help for the People / Household screen.</summary>
    public class FormPeopleHelp : Form
    {
        /// <summary>
        /// Default body, used by the parameterless constructor and as the fallback when the passed
        /// text is null or whitespace.
        /// </summary>
        public const string HelpText =
            "People\r\n\r\n" +
            "Type in First and Last on this screen. Two letters in either box open a Matches list under the name. Click a match to load that person, or keep typing to add someone new. The list does not cover phone, email, or address.\r\n\r\n" +
            "First, Last, Preferred, Phone, and Email belong to the person. Last name is the surname. It is not the household name. Phone and email may be left blank. If you type them, they must be valid. Phone is formatted as you type.\r\n\r\n" +
            "Household, under the name, searches households by surname. The city or street tells families apart. New household uses this person's last name, phone, and address. Choose household still opens the full household window. A household is required before Save. Street, apartment, city, state, zip, and country belong to that household and are saved with it. Two people can share a household and still have different last names.\r\n\r\n" +
            "Everyone, on the right, lists every person. New / Clear starts a blank person. Add person to this household is on the bottom bar when a household is chosen. It starts a new person and keeps the household, last name, address, and phone. Household names is on the household screen. It lists last names that look like household labels. It does not choose the household. The line beside Choose household reads Household: none chosen until a household is saved. Church Member marks the person as a member. Website password and Confirm set the same password as LorleVel sign-in. Leave both boxes blank to keep the password already saved. Remove website password stops the website from accepting it and leaves an app sign-in in place. The website signs in only a person who already exists, has that password, and has Church Member checked. It does not create a person, and that person sees only their own household. Remove Person deletes the person on this screen after you confirm. Follow-up tasks, under comments, lists open and past tasks for the person on this screen, including a task about that household. Add task starts one. My tasks, on the bottom bar, opens the tasks assigned to you. Milestones, on the right, opens weddings, funerals, and baptisms. It needs the Milestones permission. Include in bulletin and Show on the public website calendar start off. Manage Users opens the same user list as the main-menu button. It is available only when your role includes User Management. Import from CSV is only for an administrator. The first step asks what you are importing. Save the workbook from Excel as CSV UTF-8. Save each sheet as its own file. Check the mapping, preview, then import. A match starts as Skip until you choose for that row. Import never deletes anyone.\r\n\r\n" +
            "Save writes the new household and the person together, then the church-member flag and the website password. Save stays off until first name, last name, and a household are set. Empty required boxes are highlighted on this screen. After a save, Done closes People. Add person to this household stays available while a household is chosen.\r\n\r\n" +
            "Prefix, middle name, suffix, gender, and date of birth stay on this screen. Gender is required: choose Male or Female before saving. One Save writes those fields with the person.\r\n\r\n" +
            "Visitor uses this same name, contact, household, and address layout. Child check-in uses the same first and last name boxes and a Children list. Children do not store an address.";

        /// <summary>
        /// Passing text equal to this constant selects the "Save the person" manual section. C#
        /// string == compares contents, so an equal copy also matches.
        /// </summary>
        public const string PersonHelpText =
            "Person\r\n\r\n" +
            "First and Last are required. Prefix, middle name, suffix, preferred name, phone, and email are optional. Phone is formatted as you type. A phone or email that is not valid is rejected.\r\n\r\n" +
            "Last name is the surname. Choose household before saving. If Last is still empty, it is filled from the household name. A last name already typed is not replaced.\r\n\r\n" +
            "Two letters in First or Last show people who already match. Click a match to load that person, then Save Changes / Continue to update them. If you save a new name that is already on file, the list stays open and a second person is not written.\r\n\r\n" +
            "Save Changes / Continue writes the person and closes this screen. You get a saved message, or a message that says what is missing.\r\n\r\n" +
            "Gender and birthday are saved on the person. Remove Entry deletes the person after you confirm. Clear Form blanks this screen. Close leaves without saving.";

        /// <summary>
        /// Set once in the constructor and shared by TextFor, the figures and the User Manual
        /// button, so all three refer to the same section.
        /// </summary>
        private readonly string _manualSection;

        public FormPeopleHelp()
            : this("People Help", HelpText)
        {
        }

        public FormPeopleHelp(string title, string helpText)
        {
            // Must come first: the lines below set LabelPageTitle and RichTextBoxHelp, which stay
            // null until this call creates them.
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // A blank title falls back to "People Help". The result overrides both the caption and
            // the header label that InitializeComponent took from Strings.
            var safeTitle = string.IsNullOrWhiteSpace(title) ? "People Help" : title;
            Text = safeTitle;
            LabelPageTitle.Text = safeTitle;
            // The section is chosen before the blank-text fallback. PersonHelpText gives "Save the
            // person". Any other text, including null, custom or blank text, gives "People and
            // households".
            _manualSection = helpText == PersonHelpText ? "Save the person" : "People and households";
            var safeText = string.IsNullOrWhiteSpace(helpText) ? HelpText : helpText;
            // The box shows whatever TextFor returns for the section, given safeText. This
            // replaces the empty text set in InitializeComponent.
            RichTextBoxHelp.Text = UserManualLanguage.TextFor(_manualSection, safeText);
            // Runs after the text is set, so it works on the final body.
            HelpManualFigures.Append(RichTextBoxHelp, _manualSection);
            // Receives the Ask button, which InitializeComponent leaves hidden, along with the
            // help box.
            HelpAsk.Apply(ButtonAskLorleVel, RichTextBoxHelp);
        }

        private void ButtonAnnunciate_Click(object? sender, EventArgs e)
        {
            // Passes the box's current text, which includes the TextFor result and any appended
            // figures.
            HelpAnnunciator.Toggle(ButtonAnnunciateHelp, RichTextBoxHelp.Text);
        }

        /// <summary>
        /// ButtonCloseHelp is both AcceptButton and CancelButton, so Enter and Esc also reach this
        /// handler.
        /// </summary>
        private void ButtonClose_Click(object? sender, EventArgs e)
        {
            // FormVoiceSupport is reached through a shared Instance rather than owned by this
            // form, so speech is stopped before closing.
            FormVoiceSupport.Instance.StopSpeaking();
            Close();
        }

        private void ButtonUserManual_Click(object? sender, EventArgs e)
        {
            // Opens the same section used to build the displayed text.
            UserManualPdf.OpenSection(_manualSection);
        }

        private void ButtonAskLorleVel_Click(object? sender, EventArgs e)
        {
            FormAskLorleVel.Show(this);
        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned in this class, so this branch does nothing here. The
            // controls added to Controls are released by base.Dispose.
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the header, the body panel and card around the read-only box, and the bottom bar
        /// with four buttons. Layout is suspended while controls are added and resumed at the end.
        /// Close gets initial focus.
        /// </summary>
        private void InitializeComponent()
        {
            RockHeaderBar = new RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardHelp = new RockCardPanel();
            RichTextBoxHelp = new RichTextBox();
            RockBottomBar = new RockBottomBar();
            ButtonAnnunciateHelp = new RockPillButton();
            ButtonUserManual = new RockPillButton();
            ButtonAskLorleVel = new RockPillButton();
            ButtonCloseHelp = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardHelp.SuspendLayout();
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
            RockHeaderBar.Size = new Size(920, 64);
            RockHeaderBar.TabIndex = 0;
            // 
            // LabelBrand
            // 
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.PeopleHelp_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // LabelPageTitle
            // 
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(240, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(660, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.PeopleHelp_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(CardHelp);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12, 8, 12, 8);
            PanelBody.Size = new Size(920, 424);
            PanelBody.TabIndex = 1;
            // 
            // CardHelp
            // 
            CardHelp.BackColor = RockTheme.Card;
            CardHelp.Controls.Add(RichTextBoxHelp);
            CardHelp.Dock = DockStyle.Fill;
            CardHelp.Location = new Point(12, 8);
            CardHelp.Name = "CardHelp";
            CardHelp.Padding = new Padding(16);
            CardHelp.Size = new Size(896, 408);
            CardHelp.TabIndex = 0;
            // 
            // RichTextBoxHelp
            // 
            RichTextBoxHelp.BackColor = Color.White;
            RichTextBoxHelp.BorderStyle = BorderStyle.None;
            RichTextBoxHelp.Dock = DockStyle.Fill;
            RichTextBoxHelp.Font = new Font("Segoe UI", 14F);
            RichTextBoxHelp.ForeColor = RockTheme.Label;
            RichTextBoxHelp.Location = new Point(16, 16);
            RichTextBoxHelp.Name = "RichTextBoxHelp";
            RichTextBoxHelp.ReadOnly = true;
            RichTextBoxHelp.Size = new Size(864, 376);
            RichTextBoxHelp.TabIndex = 0;
            RichTextBoxHelp.TabStop = false;
            RichTextBoxHelp.Text = "";
            // 
            // RockBottomBar
            // 
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonAnnunciateHelp);
            RockBottomBar.Controls.Add(ButtonUserManual);
            RockBottomBar.Controls.Add(ButtonAskLorleVel);
            RockBottomBar.Controls.Add(ButtonCloseHelp);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 488);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(920, 72);
            RockBottomBar.TabIndex = 2;
            // 
            // ButtonAnnunciateHelp
            // 
            ButtonAnnunciateHelp.BackColor = RockTheme.Header;
            ButtonAnnunciateHelp.CenterText = true;
            ButtonAnnunciateHelp.FlatStyle = FlatStyle.Flat;
            ButtonAnnunciateHelp.Font = new Font("Segoe UI Semibold", 15F);
            ButtonAnnunciateHelp.ForeColor = RockTheme.Header;
            ButtonAnnunciateHelp.IsLight = true;
            ButtonAnnunciateHelp.Location = new Point(16, 12);
            ButtonAnnunciateHelp.Name = "ButtonAnnunciateHelp";
            ButtonAnnunciateHelp.Size = new Size(220, 48);
            ButtonAnnunciateHelp.TabIndex = 0;
            ButtonAnnunciateHelp.Text = Strings.PeopleHelp_ButtonAnnunciateHelp_Text;
            ButtonAnnunciateHelp.UseVisualStyleBackColor = false;
            ButtonAnnunciateHelp.Click += ButtonAnnunciate_Click;
            // 
            // ButtonUserManual
            // 
            ButtonUserManual.BackColor = RockTheme.Header;
            ButtonUserManual.CenterText = true;
            ButtonUserManual.FlatStyle = FlatStyle.Flat;
            ButtonUserManual.Font = new Font("Segoe UI Semibold", 15F);
            ButtonUserManual.ForeColor = RockTheme.Header;
            ButtonUserManual.IsLight = true;
            ButtonUserManual.Location = new Point(252, 12);
            ButtonUserManual.Name = "ButtonUserManual";
            ButtonUserManual.Size = new Size(200, 48);
            ButtonUserManual.TabIndex = 1;
            ButtonUserManual.Text = Strings.PeopleHelp_ButtonUserManual_Text;
            ButtonUserManual.UseVisualStyleBackColor = false;
            ButtonUserManual.Click += ButtonUserManual_Click;
            // 
            // ButtonAskLorleVel
            // 
            ButtonAskLorleVel.BackColor = RockTheme.Header;
            ButtonAskLorleVel.CenterText = true;
            ButtonAskLorleVel.FlatStyle = FlatStyle.Flat;
            ButtonAskLorleVel.Font = new Font("Segoe UI Semibold", 15F);
            ButtonAskLorleVel.ForeColor = RockTheme.Header;
            ButtonAskLorleVel.IsLight = true;
            ButtonAskLorleVel.Location = new Point(468, 12);
            ButtonAskLorleVel.Name = "ButtonAskLorleVel";
            ButtonAskLorleVel.Size = new Size(220, 48);
            ButtonAskLorleVel.TabIndex = 3;
            ButtonAskLorleVel.Text = Strings.PeopleHelp_ButtonAskLorleVel_Text;
            ButtonAskLorleVel.UseVisualStyleBackColor = false;
            ButtonAskLorleVel.Visible = false;
            ButtonAskLorleVel.Click += ButtonAskLorleVel_Click;
            // 
            // ButtonCloseHelp
            // 
            ButtonCloseHelp.BackColor = RockTheme.Header;
            ButtonCloseHelp.CenterText = true;
            ButtonCloseHelp.DialogResult = DialogResult.Cancel;
            ButtonCloseHelp.FlatStyle = FlatStyle.Flat;
            ButtonCloseHelp.Font = new Font("Segoe UI Semibold", 15F);
            ButtonCloseHelp.ForeColor = Color.White;
            ButtonCloseHelp.IsPrimary = true;
            ButtonCloseHelp.Location = new Point(744, 12);
            ButtonCloseHelp.Name = "ButtonCloseHelp";
            ButtonCloseHelp.Size = new Size(160, 48);
            ButtonCloseHelp.TabIndex = 2;
            ButtonCloseHelp.Text = Strings.PeopleHelp_ButtonCloseHelp_Text;
            ButtonCloseHelp.UseVisualStyleBackColor = false;
            ButtonCloseHelp.Click += ButtonClose_Click;
            // 
            // FormPeopleHelp
            // 
            AcceptButton = ButtonCloseHelp;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonCloseHelp;
            ClientSize = new Size(920, 560);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            ActiveControl = ButtonCloseHelp;
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormPeopleHelp";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.PeopleHelp_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardHelp.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }

        private IContainer? components = null;

        /// <summary>
        /// Each control field is assigned in InitializeComponent. null! only silences nullable
        /// warnings until then.
        /// </summary>
        private RockHeaderBar RockHeaderBar = null!;
        private Label LabelBrand = null!;
        private Label LabelPageTitle = null!;
        private Panel PanelBody = null!;
        private RockCardPanel CardHelp = null!;
        private RichTextBox RichTextBoxHelp = null!;
        private RockBottomBar RockBottomBar = null!;
        private RockPillButton ButtonAnnunciateHelp = null!;
        private RockPillButton ButtonUserManual = null!;
        private RockPillButton ButtonAskLorleVel = null!;
        private RockPillButton ButtonCloseHelp = null!;
    }
}
