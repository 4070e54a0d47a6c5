/*
 * Shows the main-menu help in a fixed, always-on-top dialog. The constructor builds the controls
 * and fills the read-only text box with the help text found under the "Main screen" key. It then
 * adds figures and appends one of two notes, depending on whether AI help is enabled; the same
 * check shows or hides the Ask panel. The bottom buttons read that text aloud, open the manual
 * section or the license pages, or close the window, and the link above the text opens the plugin
 * install dialog. Escape and the Close button both run the handler that stops speech before
 * closing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PrineZo.UI;

namespace PrineZo.HelpForms
{
    /// <summary>
    /// Menu help: what the window titles mean and what each menu control does.
    /// </summary>
    public class FormMainHelp : Form
    {
        /// <summary>
        /// Built-in English help text. The constructor passes it to UserManualLanguage.TextFor with
        /// the "Main screen" key. The figures and the manual section use that same key, so any
        /// change to the key must be made in all three places.
        /// </summary>
        public const string HelpText = "LorleVel™ is ministry management software for a Windows PC or tablet, often used as a lobby kiosk.\r\n"
            + "\r\n"
            + "The window title is LorleVel™: Ministry Management Software. Touch or click a large button to open that area: Visitor, People, Children, Sunday School, Church Directory, Offering, Expenses, Facilities, Calendar, Notifications, Prayer Requests, Announcements, Sermon Notes, Live Stream, Contact Us, and Visit Church Website.\r\n"
            + "\r\n"
            + "Until someone signs in, Church Directory, People, and children's check-in stay off. A guest cannot check in a child. Children's check-in opens for a signed-in staff member whose role includes Child Check-In. A guest can still enter visitor information and print a visitor label, use Contact Us, press Visit Church Website, and view Announcements, Sermon notes, and the calendar. Press Login and enter the Username and Password, then Log In. When the sign-in works, Logged Out changes to that user name, and Login changes to Logout. Logout signs out and asks the next person to sign in. Change Password asks for Current Password, New Password, and New Password (confirm), then Save. You must already be signed in. Exit leaves LorleVel™.\r\n"
            + "\r\n"
            + "Expenses turns on for anyone who is signed in. App Settings turns on only for an administrator. Manage Users turns on for people whose role includes User Management. Other buttons turn on when that person's role includes the matching area. If a button is pressed without permission, LorleVel™ says Access Denied.\r\n"
            + "\r\n"
            + "Each screen has its own help. Close leaves help. Annunciate Help reads the text aloud.\r\n"
            + "\r\n"
            + "Virtual Keyboard on a screen is for typing when there is no keyboard. The microphone icon on that keyboard speaks into the field that has focus. Tab, or Next and Back on a form, moves between fields. You can also touch the field you want.\r\n"
            + "\r\n"
            + "Kiosk Mode, Voice Interface, and Label Printer are inside App Settings. Kiosk Mode brings up the Windows touch keyboard. Voice Interface turns voice assist on or off and picks a speaker voice. Label Printer selects the printer and can print a test label.\r\n"
            + "\r\n"
            + "App Settings also stores ministry information, file paths, and streaming setup. Save Settings stores them on this computer. Load Saved reads what is already stored. Load From File and Save To File copy the settings to a file you choose. New Church, on that same screen, saves another church (name, time zone, campuses, an administrator, and that church's MySQL server, database, user, and password). The built-in church stays in use unless an administrator turns on Open this church on this PC after restart. Use Built-in Church makes that original church active again. Save Church does not create a database. Create Empty Database creates that church's database and adds the administrator. It does not change the built-in database. Edit Church changes a saved church's website, mail, campuses, and logo path without making that church active. Database shows the MySQL server, database name, and user. The password box is dotted. On the built-in church, Save opens the saved server again if a database on this PC had been chosen for Melronor. The built-in mailbox password is not copied to another church.\r\n"
            + "\r\n"
            + "Visit Church Website opens the home page saved under App Settings, Ministry Information, Website. When that box is blank, it opens the website stored on the active church. In Kiosk Mode the page opens inside LorleVel™. Close returns to the menu. "
            + "Clicking the church logo, or the cross and open Bible beside it, opens About This Ministry. A logo file saved under Ministry Information replaces the church logo. The cross and open Bible stay. When that file is blank, the logo path on the active church is used. Clicking the LorleVel™ button opens About This Application. Under the name, that button reads MINISTRY MANAGEMENT SOFTWARE.\r\n"
            + "\r\n"
            + "Licenses, on this help window, opens the LorleVel™ License Terms. Privacy Policy is on that same window. Third-party licenses are on that window too. The License Terms are shown first. Those words are stored in the program, so they are there when the computer is offline.\r\n"
            + "\r\n"
            + "Install the Website Plugin, at the top of this help, shows where lorlevel.zip is and the WordPress steps.";

        /// <summary>
        /// Owns the tooltip, so Dispose releases it. The other controls are released through the
        /// form's Controls tree.
        /// </summary>
        IContainer components;
        PrineZo.UI.RockHeaderBar RockHeaderBar;
        Label LabelBrand;
        Label LabelPageTitle;
        Panel PanelBody;
        PrineZo.UI.RockCardPanel CardOverview;
        RichTextBox RichTextBoxMainHelp;
        /// <summary>
        /// Starts hidden from the designer settings and is shown only when the constructor finds AI
        /// help enabled. It is docked to the bottom of the card, so while it is hidden the text box
        /// takes its height.
        /// </summary>
        Panel PanelAskLorleVel;
        PrineZo.UI.RockPillButton ButtonAskLorleVel;
        LinkLabel LinkInstallWebsitePlugin;
        PrineZo.UI.RockBottomBar RockBottomBar;
        PrineZo.UI.RockPillButton ButtonMainHelpAnnunciate;
        PrineZo.UI.RockPillButton ButtonMainHelpUserManual;
        PrineZo.UI.RockPillButton ButtonMainHelpLicenses;
        ToolTip ToolTipMainHelp;
        PrineZo.UI.RockPillButton ButtonMainHelpClose;

        public FormMainHelp()
        {
            // Must run first, because every later step reads or writes controls that it creates.
            InitializeComponent();
            // Runs after InitializeComponent has set the link text, so the link area can be
            // measured from it.
            ApplyCaptureLanguage();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Setting Text replaces all content, so this must come before the figures and the AI
            // note, which are appended; reversing the order would wipe them.
            RichTextBoxMainHelp.Text = UserManualLanguage.TextFor("Main screen", HelpText);
            HelpManualFigures.Append(RichTextBoxMainHelp, "Main screen");
            // This one check drives both the panel's visibility and which note is appended, so the
            // text always agrees with whether the Ask button is shown.
            bool ask = AiServices.HelpEnabled();
            PanelAskLorleVel.Visible = ask;
            if (ask)
            {
                RichTextBoxMainHelp.AppendText("\r\n\r\nAsk LorleVel™ answers a question from the user manual. The church's own AI key is used. No member list is sent. xAI bills the church directly at xAI's rates. LorleVel™ does not add a charge.");
            }
            else
            {
                RichTextBoxMainHelp.AppendText("\r\n\r\nAsk LorleVel™ is off. An administrator can turn on Use AI for Help under App Settings, AI Services, after a key is saved.");
            }
            // Runs last, once all controls exist and the text is final.
            HelpManualMail.Place(this);
        }

        public void ApplyCaptureLanguage()
        {
            // Makes the whole label text clickable. LinkArea is counted in characters, so if the
            // text is changed later this must run again to keep the link covering all of it.
            LinkInstallWebsitePlugin.LinkArea = new LinkArea(0, LinkInstallWebsitePlugin.Text.Length);
        }

        void LinkInstallWebsitePlugin_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog as soon as OwnedDialog.Show returns, so that
            // call must be finished with the form by then.
            using (FormInstallWebsitePlugin form = new FormInstallWebsitePlugin())
            {
                OwnedDialog.Show(this, form);
            }
        }

        void ButtonAskLorleVel_Click(object sender, EventArgs e)
        {
            FormAskLorleVel.Show(this);
        }

        void ButtonMainHelpClose_Click(object sender, EventArgs e)
        {
            // Stops any reading started by the Annunciate button before the window goes. Escape
            // reaches here too, because this button is the form's CancelButton.
            FormVoiceSupport.Instance.StopSpeaking();
            Close();
        }

        void ButtonMainHelpAnnunciate_Click(object sender, EventArgs e)
        {
            // Passes the text box's current text, so the appended AI note and anything added with
            // the figures are read as well, along with the button itself.
            HelpAnnunciator.Toggle(ButtonMainHelpAnnunciate, RichTextBoxMainHelp.Text, null);
        }

        void ButtonUserManual_Click(object sender, EventArgs e)
        {
            // Opens the manual at the same "Main screen" section used for the text and the
            // figures.
            UserManualPdf.OpenSection("Main screen");
        }

        protected override void Dispose(bool disposing)
        {
            // components is null only if InitializeComponent never ran, and the check keeps
            // Dispose from failing in that case.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while docking is set up and resumed at the end, so it is computed
        /// once. Docking is applied from the last-added control backward. As a result, the header
        /// and bottom bar, added after the body, take their edges first and the Fill body gets the
        /// rest. Inside the card, the link and the Ask panel likewise claim the top and bottom
        /// before the text box fills the gap. The Licenses button is wired straight to
        /// UserManualPdf.OpenLicenses, and the sizes are given at 96 DPI and scale with the screen.
        /// </summary>
        void InitializeComponent()
        {
            components = new Container();
            ToolTipMainHelp = new ToolTip(components);
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            CardOverview = new PrineZo.UI.RockCardPanel();
            RichTextBoxMainHelp = new RichTextBox();
            PanelAskLorleVel = new Panel();
            ButtonAskLorleVel = new PrineZo.UI.RockPillButton();
            LinkInstallWebsitePlugin = new LinkLabel();
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            ButtonMainHelpAnnunciate = new PrineZo.UI.RockPillButton();
            ButtonMainHelpUserManual = new PrineZo.UI.RockPillButton();
            ButtonMainHelpLicenses = new PrineZo.UI.RockPillButton();
            ButtonMainHelpClose = new PrineZo.UI.RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            CardOverview.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();

            RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(920, 64);
            RockHeaderBar.TabIndex = 0;

            LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new Size(220, 32);
            LabelBrand.TabIndex = 0;
            LabelBrand.Text = Strings.MainHelp_LabelBrand_Text;
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;

            LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(400, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(500, 40);
            LabelPageTitle.TabIndex = 1;
            LabelPageTitle.Text = Strings.MainHelp_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

            PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            PanelBody.Controls.Add(CardOverview);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Padding = new Padding(12, 8, 12, 8);
            PanelBody.Size = new Size(920, 424);
            PanelBody.TabIndex = 1;

            CardOverview.BackColor = PrineZo.UI.RockTheme.Card;
            CardOverview.Controls.Add(RichTextBoxMainHelp);
            CardOverview.Controls.Add(PanelAskLorleVel);
            CardOverview.Controls.Add(LinkInstallWebsitePlugin);
            CardOverview.Dock = DockStyle.Fill;
            CardOverview.Location = new Point(12, 8);
            CardOverview.Name = "CardOverview";
            CardOverview.Padding = new Padding(16, 52, 16, 16);
            CardOverview.Size = new Size(896, 408);
            CardOverview.TabIndex = 0;
            CardOverview.Title = Strings.MainHelp_CardOverview_Title;

            RichTextBoxMainHelp.BackColor = Color.White;
            RichTextBoxMainHelp.BorderStyle = BorderStyle.None;
            RichTextBoxMainHelp.Dock = DockStyle.Fill;
            RichTextBoxMainHelp.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            RichTextBoxMainHelp.ForeColor = PrineZo.UI.RockTheme.Label;
            RichTextBoxMainHelp.Location = new Point(16, 52);
            RichTextBoxMainHelp.Name = "RichTextBoxMainHelp";
            RichTextBoxMainHelp.ReadOnly = true;
            RichTextBoxMainHelp.Size = new Size(864, 340);
            RichTextBoxMainHelp.TabIndex = 0;
            RichTextBoxMainHelp.TabStop = false;
            RichTextBoxMainHelp.Text = "";

            PanelAskLorleVel.BackColor = PrineZo.UI.RockTheme.Card;
            PanelAskLorleVel.Controls.Add(ButtonAskLorleVel);
            PanelAskLorleVel.Dock = DockStyle.Bottom;
            PanelAskLorleVel.Location = new Point(16, 332);
            PanelAskLorleVel.Name = "PanelAskLorleVel";
            PanelAskLorleVel.Size = new Size(864, 64);
            PanelAskLorleVel.TabIndex = 1;
            PanelAskLorleVel.Visible = false;

            ButtonAskLorleVel.BackColor = PrineZo.UI.RockTheme.Card;
            ButtonAskLorleVel.CenterText = true;
            ButtonAskLorleVel.FlatStyle = FlatStyle.Flat;
            ButtonAskLorleVel.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonAskLorleVel.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonAskLorleVel.IsLight = true;
            ButtonAskLorleVel.Location = new Point(0, 8);
            ButtonAskLorleVel.Name = "ButtonAskLorleVel";
            ButtonAskLorleVel.Size = new Size(280, 48);
            ButtonAskLorleVel.TabIndex = 0;
            ButtonAskLorleVel.Text = Strings.MainHelp_ButtonAskLorleVel_Text;
            ButtonAskLorleVel.UseVisualStyleBackColor = false;
            ButtonAskLorleVel.Click += new System.EventHandler(ButtonAskLorleVel_Click);

            LinkInstallWebsitePlugin.AutoSize = false;
            LinkInstallWebsitePlugin.Dock = DockStyle.Top;
            LinkInstallWebsitePlugin.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LinkInstallWebsitePlugin.LinkBehavior = LinkBehavior.HoverUnderline;
            LinkInstallWebsitePlugin.LinkColor = PrineZo.UI.RockTheme.Header;
            LinkInstallWebsitePlugin.ActiveLinkColor = PrineZo.UI.RockTheme.Header;
            LinkInstallWebsitePlugin.Location = new Point(16, 52);
            LinkInstallWebsitePlugin.Name = "LinkInstallWebsitePlugin";
            LinkInstallWebsitePlugin.Size = new Size(864, 36);
            LinkInstallWebsitePlugin.TabIndex = 2;
            LinkInstallWebsitePlugin.Text = Strings.Get("MainHelp_LinkInstallWebsitePlugin_Text");
            LinkInstallWebsitePlugin.TextAlign = ContentAlignment.MiddleLeft;
            LinkInstallWebsitePlugin.Click += new System.EventHandler(LinkInstallWebsitePlugin_Click);

            RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonMainHelpAnnunciate);
            RockBottomBar.Controls.Add(ButtonMainHelpUserManual);
            RockBottomBar.Controls.Add(ButtonMainHelpLicenses);
            RockBottomBar.Controls.Add(ButtonMainHelpClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            RockBottomBar.Location = new Point(0, 488);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(920, 72);
            RockBottomBar.TabIndex = 2;

            ButtonMainHelpAnnunciate.BackColor = PrineZo.UI.RockTheme.Header;
            ButtonMainHelpAnnunciate.CenterText = true;
            ButtonMainHelpAnnunciate.FlatStyle = FlatStyle.Flat;
            ButtonMainHelpAnnunciate.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMainHelpAnnunciate.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonMainHelpAnnunciate.IsLight = true;
            ButtonMainHelpAnnunciate.Location = new Point(12, 12);
            ButtonMainHelpAnnunciate.Name = "ButtonMainHelpAnnunciate";
            ButtonMainHelpAnnunciate.Size = new Size(200, 48);
            ButtonMainHelpAnnunciate.TabIndex = 0;
            ButtonMainHelpAnnunciate.Text = Strings.MainHelp_ButtonMainHelpAnnunciate_Text;
            ButtonMainHelpAnnunciate.UseVisualStyleBackColor = false;
            ButtonMainHelpAnnunciate.Click += new System.EventHandler(ButtonMainHelpAnnunciate_Click);

            ButtonMainHelpUserManual.BackColor = PrineZo.UI.RockTheme.Header;
            ButtonMainHelpUserManual.CenterText = true;
            ButtonMainHelpUserManual.FlatStyle = FlatStyle.Flat;
            ButtonMainHelpUserManual.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMainHelpUserManual.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonMainHelpUserManual.IsLight = true;
            ButtonMainHelpUserManual.Location = new Point(224, 12);
            ButtonMainHelpUserManual.Name = "ButtonMainHelpUserManual";
            ButtonMainHelpUserManual.Size = new Size(160, 48);
            ButtonMainHelpUserManual.TabIndex = 1;
            ButtonMainHelpUserManual.Text = Strings.MainHelp_ButtonMainHelpUserManual_Text;
            ButtonMainHelpUserManual.UseVisualStyleBackColor = false;
            ButtonMainHelpUserManual.Click += new System.EventHandler(ButtonUserManual_Click);

            ButtonMainHelpLicenses.BackColor = PrineZo.UI.RockTheme.Header;
            ButtonMainHelpLicenses.CenterText = true;
            ButtonMainHelpLicenses.FlatStyle = FlatStyle.Flat;
            ButtonMainHelpLicenses.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMainHelpLicenses.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonMainHelpLicenses.IsLight = true;
            ButtonMainHelpLicenses.Location = new Point(396, 12);
            ButtonMainHelpLicenses.Name = "ButtonMainHelpLicenses";
            ButtonMainHelpLicenses.Size = new Size(160, 48);
            ButtonMainHelpLicenses.TabIndex = 2;
            ButtonMainHelpLicenses.Text = Strings.MainHelp_ButtonMainHelpLicenses_Text;
            ButtonMainHelpLicenses.UseVisualStyleBackColor = false;
            ButtonMainHelpLicenses.Click += UserManualPdf.OpenLicenses;

            ButtonMainHelpClose.BackColor = PrineZo.UI.RockTheme.Header;
            ButtonMainHelpClose.CenterText = true;
            ButtonMainHelpClose.DialogResult = DialogResult.Cancel;
            ButtonMainHelpClose.FlatStyle = FlatStyle.Flat;
            ButtonMainHelpClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMainHelpClose.ForeColor = Color.White;
            ButtonMainHelpClose.IsPrimary = true;
            ButtonMainHelpClose.Location = new Point(748, 12);
            ButtonMainHelpClose.Name = "ButtonMainHelpClose";
            ButtonMainHelpClose.Size = new Size(160, 48);
            ButtonMainHelpClose.TabIndex = 4;
            ButtonMainHelpClose.Text = Strings.MainHelp_ButtonMainHelpClose_Text;
            ButtonMainHelpClose.UseVisualStyleBackColor = false;
            ButtonMainHelpClose.Click += new System.EventHandler(ButtonMainHelpClose_Click);

            AcceptButton = ButtonMainHelpClose;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = PrineZo.UI.RockTheme.Page;
            CancelButton = ButtonMainHelpClose;
            ClientSize = new Size(920, 560);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormMainHelp";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = Strings.MainHelp_Form_Text;
            TopMost = true;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            CardOverview.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
