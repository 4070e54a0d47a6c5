/*
 * Shows a fixed-size dialog with read-only help for the monthly calendar screen, opening with
 * Close focused. HelpText rebuilds the text on every read from the active church's calendar build
 * folder and PDF search pattern, then appends the church-independent part from ContinueHelp. The
 * constructor builds the controls first, then fills the text box through ShowActiveChurchHelp,
 * which can be called again later to refresh it. Outside demo mode the text goes through
 * UserManualLanguage and gets manual figures appended. The bottom-bar buttons read the text aloud,
 * open the manual section, ask for help, or close the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.HelpForms
{
    /// <summary>
    /// Help for the printed monthly calendar:
    /// what it builds, what it looks like, and how to print or email it.
    /// </summary>
    public class FormCalendarHelp : Form
    {
        private System.ComponentModel.IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockCardPanel CardHelp;
        private RichTextBox RichTextBoxCalendarHelp;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonCalendarHelpAnnunciate;
        private RockPillButton ButtonCalendarHelpUserManual;
        /// <summary>
        /// Starts hidden; the constructor hands it, together with the help text box, to
        /// HelpAsk.Apply.
        /// </summary>
        private RockPillButton ButtonAskLorleVel;
        private RockPillButton ButtonCalendarHelpClose;

        /// <summary>
        /// Body text for this church. The calendar build folder and PDF pattern
        /// come from ChurchTenantService so another parish sees its own setup.
        /// </summary>
        public static string HelpText
        {
            // Nothing is cached, so each read picks up the tenant's current settings; a changed
            // folder appears the next time ShowActiveChurchHelp runs.
            get
            {
                ChurchTenantService tenant = ChurchTenantService.Instance;
                string buildFolder = tenant.CalendarFolder;
                // The pattern is spliced into the prose as typed, so wildcards such as * show up
                // literally in the help.
                string pdfPattern = tenant.CalendarPdfSearchPattern;
                // Folder and pattern are each replaced on their own only when they contain
                // "Melronor"; any other tenant's values pass through unchanged even in demo mode.
                if (DemoCaptureMinistry.IsApplied)
                {
                    // Demo should show a neutral ministry presentation, including for
                    // a local LorleVel tenant whose folder and PDF names are ours.
                    if (buildFolder.Contains("Melronor", StringComparison.OrdinalIgnoreCase))
                        buildFolder = @"C:\Users\Public\Documents\LorleVel\GraceCommunityChurch\Calendars\";
                    // Example: in demo mode, a pattern containing the marker becomes the neutral
                    // calendar PDF pattern, while a folder without it keeps its real path.
                    if (pdfPattern.Contains("Melronor", StringComparison.OrdinalIgnoreCase))
                        pdfPattern = "Grace Calendar for *.pdf";
                }

                // Lines break with \r\n, and a doubled \r\n leaves a blank line between sections;
                // the first section runs straight into ContinueHelp.
                return
                    "Monthly Calendar\r\n" +
                    "\r\n" +
                    "This screen builds, shows, prints, and emails the printed monthly calendar. " +
                    "It is filled from the church Google calendar. Birthdays and anniversaries " +
                    "can be added.\r\n" +
                    "\r\n" +
                    "When the screen opens, it looks for the newest file named like " + pdfPattern +
                    " in " + buildFolder + " and shows the first page. If that folder is empty, " +
                    "the preview stays blank. That folder belongs to the active church. It is separate from " +
                    "Monthly Calendar Documents in App Settings. Church events come from the public " +
                    "Google calendar saved under Facilities.\r\n" +
                    "\r\n" +
                    ContinueHelp();
            }
        }

        /// <summary>
        /// Holds the steps that read the same for every church, so no tenant value or demo
        /// substitution touches it.
        /// </summary>
        private static string ContinueHelp()
        {
            return
                 "Create a month. Create New shows Create New Calendar. Under " +
                 "Include the Following, check Church " +
                 "Events, Worship Services, Birthdays, and Anniversaries.\r\n" +
                 "Create Monthly Calendar asks for the month. The prompt is titled " +
                 "Calendar Month and the box is labeled Date:. Type the month as " +
                 "MM/YYYY. After the 7th, the suggested date is next month. Before " +
                 "that, it is this month. Continue builds the calendar. A progress " +
                 "bar runs while it works. The new calendar is shown when it finishes.\r\n" +
                 "\r\n" +
                 "Look, print, and email. View Calendar opens the calendar you just " +
                 "made or the latest one on file. Print Calendar asks first. Yes " +
                 "opens the Windows printer list, with the usual printer already " +
                 "selected, and prints to the printer you choose. Preview shows the " +
                 "calendar and does not print until you press Print. No, or Cancel on " +
                 "the printer list, does nothing. Email Calendar uses Destination " +
                 "Email. It starts as the ministry email. Church Email fills that box " +
                 "with the church address. My email fills the signed-in person's " +
                 "email. If that person has no email on file, My email stays off. My " +
                 "email changes only that recipient. LorleVel sends through Brevo " +
                 "from the same verified sender as error reports. Staff should be " +
                 "the ones who press Church Email. One message is shown, and only " +
                 "after Brevo accepts the calendar and returns a message id. Send " +
                 "test email sends a short message with no attachment. The message " +
                 "id is shown and written to today's LorleVel log.\r\n" +
                 "\r\n" +
                 "Birthdays and anniversaries. Birthdays & Anniversaries opens " +
                 "Birthday or Anniversary.\r\n" +
                 "Choose Birthday or Anniversary. Enter Last Name, First Name, and " +
                 "for an anniversary Wife's First Name. After about two letters in " +
                 "First Name or Last Name, a Matches list shows close names from the " +
                 "people directory. The cursor stays in the name you are typing. " +
                 "Arrow keys and Enter choose a row, and a tap does too. Choosing a " +
                 "person fills the first and last name and, when Search would find " +
                 "one, loads that birthday or anniversary. Choose Month (JAN through " +
                 "DEC) and Day. Search looks up a person already on file. Put On " +
                 "Calendar includes that date. Save stores it. Delete removes the " +
                 "one you selected. These dates can be included the next time you " +
                 "create a monthly calendar.\r\n" +
                 "\r\n" +
                 "Next, Back, or a touch moves between fields. The virtual keyboard can type into the field that has focus. " +
                 "The microphone icon on that keyboard can speak into the field.";
        }

        public FormCalendarHelp()
        {
            // Must run first: every call below works on controls that only exist once this has
            // built them.
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Filled before HelpAsk.Apply so that call receives a text box that already holds the
            // help.
            ShowActiveChurchHelp();
            HelpAsk.Apply(ButtonAskLorleVel, RichTextBoxCalendarHelp);
        }

        /// <summary>
        /// The Help screen reads church settings when it is constructed. Show the
        /// same help again whenever the church owner changes Settings.
        /// </summary>
        public void ShowActiveChurchHelp()
        {
            // Demo mode shows HelpText as built; otherwise it is passed to
            // UserManualLanguage.TextFor along with the section key.
            RichTextBoxCalendarHelp.Text = DemoCaptureMinistry.IsApplied
                ? HelpText
                : UserManualLanguage.TextFor("Monthly calendar", HelpText);
            // Runs after the Text assignment, which replaces the box's whole content, so a repeat
            // call starts fresh instead of appending figures twice.
            if (!DemoCaptureMinistry.IsApplied)
                HelpManualFigures.Append(RichTextBoxCalendarHelp, "Monthly calendar");
        }

        private void ButtonCalendarHelpAnnunciate_Click(object sender, EventArgs e)
        {
            // Reads whatever the box holds now, so speech follows the last ShowActiveChurchHelp
            // result.
            HelpAnnunciator.Toggle(ButtonCalendarHelpAnnunciate, RichTextBoxCalendarHelp.Text, null);
        }

        private void ButtonCalendarHelpClose_Click(object sender, EventArgs e)
        {
            // Stops any speech started by the read-aloud button before the dialog goes away. Enter
            // and Esc both route here through AcceptButton and CancelButton.
            FormVoiceSupport.Instance.StopSpeaking();
            Close();
        }

        private void ButtonUserManual_Click(object sender, EventArgs e)
        {
            // Uses the same section key as ShowActiveChurchHelp; keep the two strings matching.
            UserManualPdf.OpenSection("Monthly calendar");
        }

        private void ButtonAskLorleVel_Click(object sender, EventArgs e)
        {
            // Passes this form as the owner of the ask window.
            FormAskLorleVel.Show(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Heights add up: header 64 plus body 424 plus bottom bar 72 gives the 560 client height.
        /// PanelBody is added before the bars so that docking, which runs in reverse add order,
        /// fills it last with the space the bars leave. ActiveControl is the Close button because
        /// the help text box has TabStop turned off.
        /// </summary>
        private void InitializeComponent()
        {
            this.RockHeaderBar = new RockHeaderBar();
            this.LabelBrand = new Label();
            this.LabelPageTitle = new Label();
            this.PanelBody = new Panel();
            this.CardHelp = new RockCardPanel();
            this.RichTextBoxCalendarHelp = new RichTextBox();
            this.RockBottomBar = new RockBottomBar();
            this.ButtonCalendarHelpAnnunciate = new RockPillButton();
            this.ButtonCalendarHelpUserManual = new RockPillButton();
            this.ButtonAskLorleVel = new RockPillButton();
            this.ButtonCalendarHelpClose = new RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.CardHelp.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            //
            // RockHeaderBar
            //
            this.RockHeaderBar.BackColor = RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = DockStyle.Top;
            this.RockHeaderBar.ForeColor = RockTheme.HeaderText;
            this.RockHeaderBar.Location = new Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new Size(920, 64);
            this.RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            this.LabelBrand.BackColor = RockTheme.Header;
            this.LabelBrand.Font = new Font("Segoe UI Semibold", 16f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelBrand.ForeColor = RockTheme.HeaderText;
            this.LabelBrand.Location = new Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new Size(220, 32);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = Strings.CalendarHelp_LabelBrand_Text;
            this.LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            this.LabelPageTitle.BackColor = RockTheme.Header;
            this.LabelPageTitle.Font = new Font("Segoe UI Semibold", 20f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
            this.LabelPageTitle.Location = new Point(240, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new Size(660, 40);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = Strings.CalendarHelp_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            this.PanelBody.BackColor = RockTheme.Page;
            this.PanelBody.Controls.Add(this.CardHelp);
            this.PanelBody.Dock = DockStyle.Fill;
            this.PanelBody.Location = new Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Padding = new Padding(12, 8, 12, 8);
            this.PanelBody.Size = new Size(920, 424);
            this.PanelBody.TabIndex = 1;
            //
            // CardHelp
            //
            this.CardHelp.BackColor = RockTheme.Card;
            this.CardHelp.Controls.Add(this.RichTextBoxCalendarHelp);
            this.CardHelp.Dock = DockStyle.Fill;
            this.CardHelp.Location = new Point(12, 8);
            this.CardHelp.Name = "CardHelp";
            this.CardHelp.Padding = new Padding(16, 16, 16, 16);
            this.CardHelp.Size = new Size(896, 408);
            this.CardHelp.TabIndex = 0;
            //
            // RichTextBoxCalendarHelp
            //
            this.RichTextBoxCalendarHelp.BackColor = Color.White;
            this.RichTextBoxCalendarHelp.BorderStyle = BorderStyle.None;
            this.RichTextBoxCalendarHelp.Dock = DockStyle.Fill;
            this.RichTextBoxCalendarHelp.Font = new Font("Segoe UI", 14f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.RichTextBoxCalendarHelp.ForeColor = RockTheme.Label;
            this.RichTextBoxCalendarHelp.Location = new Point(16, 16);
            this.RichTextBoxCalendarHelp.Name = "RichTextBoxCalendarHelp";
            this.RichTextBoxCalendarHelp.ReadOnly = true;
            this.RichTextBoxCalendarHelp.Size = new Size(864, 376);
            this.RichTextBoxCalendarHelp.TabIndex = 0;
            this.RichTextBoxCalendarHelp.TabStop = false;
            this.RichTextBoxCalendarHelp.Text = "";
            //
            // RockBottomBar
            //
            this.RockBottomBar.BackColor = RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonCalendarHelpAnnunciate);
            this.RockBottomBar.Controls.Add(this.ButtonCalendarHelpUserManual);
            this.RockBottomBar.Controls.Add(this.ButtonAskLorleVel);
            this.RockBottomBar.Controls.Add(this.ButtonCalendarHelpClose);
            this.RockBottomBar.Dock = DockStyle.Bottom;
            this.RockBottomBar.ForeColor = RockTheme.HeaderText;
            this.RockBottomBar.Location = new Point(0, 488);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new Size(920, 72);
            this.RockBottomBar.TabIndex = 2;
            //
            // ButtonCalendarHelpAnnunciate
            //
            this.ButtonCalendarHelpAnnunciate.BackColor = RockTheme.Header;
            this.ButtonCalendarHelpAnnunciate.CenterText = true;
            this.ButtonCalendarHelpAnnunciate.FlatStyle = FlatStyle.Flat;
            this.ButtonCalendarHelpAnnunciate.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonCalendarHelpAnnunciate.ForeColor = RockTheme.Header;
            this.ButtonCalendarHelpAnnunciate.IsLight = true;
            this.ButtonCalendarHelpAnnunciate.Location = new Point(16, 12);
            this.ButtonCalendarHelpAnnunciate.Name = "ButtonCalendarHelpAnnunciate";
            this.ButtonCalendarHelpAnnunciate.Size = new Size(220, 48);
            this.ButtonCalendarHelpAnnunciate.TabIndex = 0;
            this.ButtonCalendarHelpAnnunciate.Text = Strings.CalendarHelp_ButtonCalendarHelpAnnunciate_Text;
            this.ButtonCalendarHelpAnnunciate.UseVisualStyleBackColor = false;
            this.ButtonCalendarHelpAnnunciate.Click += new EventHandler(this.ButtonCalendarHelpAnnunciate_Click);
            //
            // ButtonCalendarHelpUserManual
            //
            this.ButtonCalendarHelpUserManual.BackColor = RockTheme.Header;
            this.ButtonCalendarHelpUserManual.CenterText = true;
            this.ButtonCalendarHelpUserManual.FlatStyle = FlatStyle.Flat;
            this.ButtonCalendarHelpUserManual.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonCalendarHelpUserManual.ForeColor = RockTheme.Header;
            this.ButtonCalendarHelpUserManual.IsLight = true;
            this.ButtonCalendarHelpUserManual.Location = new Point(252, 12);
            this.ButtonCalendarHelpUserManual.Name = "ButtonCalendarHelpUserManual";
            this.ButtonCalendarHelpUserManual.Size = new Size(200, 48);
            this.ButtonCalendarHelpUserManual.TabIndex = 1;
            this.ButtonCalendarHelpUserManual.Text = Strings.CalendarHelp_ButtonCalendarHelpUserManual_Text;
            this.ButtonCalendarHelpUserManual.UseVisualStyleBackColor = false;
            this.ButtonCalendarHelpUserManual.Click += new EventHandler(this.ButtonUserManual_Click);
            //
            // ButtonAskLorleVel
            //
            this.ButtonAskLorleVel.BackColor = RockTheme.Header;
            this.ButtonAskLorleVel.CenterText = true;
            this.ButtonAskLorleVel.FlatStyle = FlatStyle.Flat;
            this.ButtonAskLorleVel.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonAskLorleVel.ForeColor = RockTheme.Header;
            this.ButtonAskLorleVel.IsLight = true;
            this.ButtonAskLorleVel.Location = new Point(468, 12);
            this.ButtonAskLorleVel.Name = "ButtonAskLorleVel";
            this.ButtonAskLorleVel.Size = new Size(220, 48);
            this.ButtonAskLorleVel.TabIndex = 3;
            this.ButtonAskLorleVel.Text = Strings.CalendarHelp_ButtonAskLorleVel_Text;
            this.ButtonAskLorleVel.UseVisualStyleBackColor = false;
            this.ButtonAskLorleVel.Visible = false;
            this.ButtonAskLorleVel.Click += new EventHandler(this.ButtonAskLorleVel_Click);
            //
            // ButtonCalendarHelpClose
            //
            this.ButtonCalendarHelpClose.BackColor = RockTheme.Header;
            this.ButtonCalendarHelpClose.CenterText = true;
            this.ButtonCalendarHelpClose.DialogResult = DialogResult.Cancel;
            this.ButtonCalendarHelpClose.FlatStyle = FlatStyle.Flat;
            this.ButtonCalendarHelpClose.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonCalendarHelpClose.ForeColor = Color.White;
            this.ButtonCalendarHelpClose.IsPrimary = true;
            this.ButtonCalendarHelpClose.Location = new Point(744, 12);
            this.ButtonCalendarHelpClose.Name = "ButtonCalendarHelpClose";
            this.ButtonCalendarHelpClose.Size = new Size(160, 48);
            this.ButtonCalendarHelpClose.TabIndex = 2;
            this.ButtonCalendarHelpClose.Text = Strings.CalendarHelp_ButtonCalendarHelpClose_Text;
            this.ButtonCalendarHelpClose.UseVisualStyleBackColor = false;
            this.ButtonCalendarHelpClose.Click += new EventHandler(this.ButtonCalendarHelpClose_Click);
            //
            // FormCalendarHelp
            //
            this.AcceptButton = this.ButtonCalendarHelpClose;
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = RockTheme.Page;
            this.CancelButton = this.ButtonCalendarHelpClose;
            this.ClientSize = new Size(920, 560);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.ActiveControl = this.ButtonCalendarHelpClose;
            this.Font = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormCalendarHelp";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Strings.CalendarHelp_Form_Text;
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.CardHelp.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
