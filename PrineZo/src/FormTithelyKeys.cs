/*
 * Lets staff enter a Tithe.ly organization id and key pair, test them, and save them with the
 * Live, Sample and office switches. On open, LoadSettings asks TithelySyncService whether the
 * church is hosted, shows either the office toggle or the nightly note, and fills the organization
 * box and switches from the database's sync state. Test and Save both pass the current box values
 * to TithelySyncService and show the text it returns in the status line. Only a successful Save
 * clears the two key boxes, and LoadSettings fills only the organization box, so the key boxes
 * open empty.
 */
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// The one place the church's Tithe.ly API keys and the Live/Sample switch are entered.
/// The private key box is masked, and both key boxes are cleared after a save.
///
/// WHICH PC RUNS THE NIGHTLY TRANSFER: on a hosted church the office toggle is hidden and a note
/// explains the nightly transfer instead. Elsewhere the toggle marks this PC as the one that runs
/// it; when another PC is marked, the status line names that PC.
/// </summary>
public class FormTithelyKeys : Form
{
    /// <summary>
    /// Set by LoadSettings; while true the office toggle is hidden and loads unchecked.
    /// </summary>
    private bool _hosted;

    private System.ComponentModel.IContainer components;
    private RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private RockCardPanel CardKeys;
    private Label LabelHint;
    private Label LabelOrganization;
    private TextBox TextBoxOrganization;
    private Label LabelPublicKey;
    private TextBox TextBoxPublicKey;
    private Label LabelPrivateKey;
    private TextBox TextBoxPrivateKey;
    private RockToggle CheckBoxLive;
    private RockToggle CheckBoxSample;
    private RockToggle CheckBoxOffice;
    private Label LabelHostedNightly;
    private Label LabelStatus;
    private RockPillButton ButtonTest;
    private RockPillButton ButtonSave;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonHelp;
    private RockPillButton ButtonClose;

    /// <summary>Loads the saved keys and the Live/Sample switch.</summary>
    public FormTithelyKeys()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        // Runs after InitializeComponent because it writes to controls that method creates.
        LoadSettings();
    }

    /// <summary>Loads the saved keys, switches, and which PC runs the transfer for this church</summary>
    private void LoadSettings()
    {
        // Read before the try block, so the toggle and note visibility are set even when reading
        // the sync state fails.
        _hosted = TithelySyncService.ChurchIsHosted();
        CheckBoxOffice.Visible = !_hosted;
        LabelHostedNightly.Visible = _hosted;
        LabelHostedNightly.Text = _hosted ? Strings.Tithely_HostedNightly : Strings.Tithely_OfficeNightly;

        try
        {
            OfferingDatabase.TithelySyncState state = OfferingDatabase.Instance.GetTithelySyncState();
            TextBoxOrganization.Text = state.OrganizationId;
            CheckBoxLive.Checked = state.UseLive;
            CheckBoxSample.Checked = state.PracticeSample;
            // Checked only when not hosted and the stored machine name matches this PC's name,
            // ignoring case; for example, a stored "OFFICE-PC" matches a PC named "office-pc".
            CheckBoxOffice.Checked = !_hosted && state.DesignatedMachine.Length > 0 &&
                                     string.Equals(state.DesignatedMachine, Environment.MachineName,
                                         StringComparison.OrdinalIgnoreCase);
            // An empty stored name means no PC is marked, so the status line stays blank. A name
            // that matches nothing here means another PC runs the transfer.
            if (!_hosted && state.DesignatedMachine.Length > 0 && !CheckBoxOffice.Checked)
            {
                LabelStatus.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.TithelyKeys_OtherPc, state.DesignatedMachine);
            }
        }
        catch (Exception exception)
        {
            // After a read failure the boxes and switches keep their designer defaults.
            SimpleFileLogger.LogError("Tithe.ly settings could not be read", exception);
            LabelStatus.Text = Strings.Tithely_KeysNotSaved;
        }
    }

    /// <summary>Tests the connection with the values in the boxes — nothing saved yet</summary>
    private async void ButtonTest_Click(object sender, EventArgs e)
    {
        // Disabled during the await so a second click cannot start an overlapping test; finally
        // turns it back on even after an exception.
        ButtonTest.Enabled = false;
        try
        {
            // Uses the typed, unsaved values, so a failed test leaves the stored settings
            // untouched.
            LabelStatus.Text = await TithelySyncService.TestAsync(TextBoxOrganization.Text,
                TextBoxPublicKey.Text, TextBoxPrivateKey.Text, CheckBoxLive.Checked, CheckBoxSample.Checked,
                CancellationToken.None);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Tithe.ly connection test failed", exception);
            LabelStatus.Text = Strings.Tithely_TestUnreachable;
        }
        finally
        {
            ButtonTest.Enabled = true;
        }
    }

    /// <summary>Saves the keys, the Live/Sample switch and the office choice, then clears the key boxes</summary>
    private async void ButtonSave_Click(object sender, EventArgs e)
    {
        ButtonSave.Enabled = false;
        try
        {
            // If SaveKeysAsync throws, the clears below are skipped and the typed keys stay in
            // place for another try.
            LabelStatus.Text = await TithelySyncService.SaveKeysAsync(TextBoxOrganization.Text,
                TextBoxPublicKey.Text, TextBoxPrivateKey.Text, CheckBoxLive.Checked, CheckBoxSample.Checked,
                CheckBoxOffice.Checked, CancellationToken.None);
            TextBoxPublicKey.Clear();
            TextBoxPrivateKey.Clear();
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Tithe.ly API keys were not saved", exception);
            LabelStatus.Text = Strings.Tithely_KeysNotSaved;
        }
        finally
        {
            ButtonSave.Enabled = true;
        }
    }

    /// <summary>Shows the Offering help page</summary>
    private void ButtonHelp_Click(object sender, EventArgs e)
    {
        HelpForms.FormOfferingHelp.Show(this, "Offering");
    }

    /// <summary>Closes this form</summary>
    private void ButtonClose_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Releases the designer container only on an explicit dispose, then lets the base form clean
    /// up.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the header, card and bottom bar, masks the private key box and wires the four button
    /// clicks. Layout stays suspended until every control is added.
    /// </summary>
    private void InitializeComponent()
    {
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        CardKeys = new RockCardPanel();
        LabelHint = new Label();
        LabelOrganization = new Label();
        TextBoxOrganization = new TextBox();
        LabelPublicKey = new Label();
        TextBoxPublicKey = new TextBox();
        LabelPrivateKey = new Label();
        TextBoxPrivateKey = new TextBox();
        CheckBoxLive = new RockToggle();
        CheckBoxSample = new RockToggle();
        CheckBoxOffice = new RockToggle();
        LabelHostedNightly = new Label();
        LabelStatus = new Label();
        ButtonTest = new RockPillButton();
        ButtonSave = new RockPillButton();
        RockBottomBar = new RockBottomBar();
        ButtonHelp = new RockPillButton();
        ButtonClose = new RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        CardKeys.SuspendLayout();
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
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new System.Drawing.Size(980, 64);
        //
        // LabelBrand
        //
        LabelBrand.BackColor = RockTheme.Header;
        LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16f);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new System.Drawing.Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new System.Drawing.Size(220, 32);
        LabelBrand.Text = Strings.TithelyKeys_LabelBrand_Text;
        LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        //
        // LabelPageTitle
        //
        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18f);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new System.Drawing.Point(250, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new System.Drawing.Size(710, 36);
        LabelPageTitle.Text = Strings.TithelyKeys_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        //
        // PanelBody
        //
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(CardKeys);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Name = "PanelBody";
        //
        // CardKeys
        //
        CardKeys.BackColor = RockTheme.Card;
        CardKeys.Controls.Add(LabelHint);
        CardKeys.Controls.Add(LabelOrganization);
        CardKeys.Controls.Add(TextBoxOrganization);
        CardKeys.Controls.Add(LabelPublicKey);
        CardKeys.Controls.Add(TextBoxPublicKey);
        CardKeys.Controls.Add(LabelPrivateKey);
        CardKeys.Controls.Add(TextBoxPrivateKey);
        CardKeys.Controls.Add(CheckBoxLive);
        CardKeys.Controls.Add(CheckBoxSample);
        CardKeys.Controls.Add(CheckBoxOffice);
        CardKeys.Controls.Add(LabelHostedNightly);
        CardKeys.Controls.Add(LabelStatus);
        CardKeys.Controls.Add(ButtonTest);
        CardKeys.Controls.Add(ButtonSave);
        CardKeys.Location = new System.Drawing.Point(16, 12);
        CardKeys.Name = "CardKeys";
        CardKeys.Size = new System.Drawing.Size(948, 640);
        CardKeys.Title = Strings.TithelyKeys_CardKeys_Title;
        //
        // LabelHint
        //
        LabelHint.Font = new System.Drawing.Font("Segoe UI", 12f);
        LabelHint.ForeColor = RockTheme.Label;
        LabelHint.Location = new System.Drawing.Point(16, 56);
        LabelHint.Name = "LabelHint";
        LabelHint.Size = new System.Drawing.Size(916, 88);
        LabelHint.Text = Strings.TithelyKeys_LabelHint_Text;
        //
        // LabelOrganization
        //
        LabelOrganization.Font = new System.Drawing.Font("Segoe UI", 12f);
        LabelOrganization.ForeColor = RockTheme.Label;
        LabelOrganization.Location = new System.Drawing.Point(16, 152);
        LabelOrganization.Name = "LabelOrganization";
        LabelOrganization.Size = new System.Drawing.Size(440, 24);
        LabelOrganization.Text = Strings.TithelyKeys_LabelOrganization_Text;
        //
        // TextBoxOrganization
        //
        TextBoxOrganization.Font = new System.Drawing.Font("Segoe UI", 12f);
        TextBoxOrganization.Location = new System.Drawing.Point(16, 180);
        TextBoxOrganization.Name = "TextBoxOrganization";
        TextBoxOrganization.Size = new System.Drawing.Size(440, 29);
        //
        // LabelPublicKey
        //
        LabelPublicKey.Font = new System.Drawing.Font("Segoe UI", 12f);
        LabelPublicKey.ForeColor = RockTheme.Label;
        LabelPublicKey.Location = new System.Drawing.Point(480, 152);
        LabelPublicKey.Name = "LabelPublicKey";
        LabelPublicKey.Size = new System.Drawing.Size(440, 24);
        LabelPublicKey.Text = Strings.TithelyKeys_LabelPublicKey_Text;
        //
        // TextBoxPublicKey
        //
        TextBoxPublicKey.Font = new System.Drawing.Font("Segoe UI", 12f);
        TextBoxPublicKey.Location = new System.Drawing.Point(480, 180);
        TextBoxPublicKey.Name = "TextBoxPublicKey";
        TextBoxPublicKey.Size = new System.Drawing.Size(440, 29);
        //
        // LabelPrivateKey
        //
        LabelPrivateKey.Font = new System.Drawing.Font("Segoe UI", 12f);
        LabelPrivateKey.ForeColor = RockTheme.Label;
        LabelPrivateKey.Location = new System.Drawing.Point(16, 220);
        LabelPrivateKey.Name = "LabelPrivateKey";
        LabelPrivateKey.Size = new System.Drawing.Size(900, 24);
        LabelPrivateKey.Text = Strings.TithelyKeys_LabelPrivateKey_Text;
        //
        // TextBoxPrivateKey
        //
        TextBoxPrivateKey.Font = new System.Drawing.Font("Segoe UI", 12f);
        TextBoxPrivateKey.Location = new System.Drawing.Point(16, 248);
        TextBoxPrivateKey.Name = "TextBoxPrivateKey";
        TextBoxPrivateKey.Size = new System.Drawing.Size(904, 29);
        TextBoxPrivateKey.UseSystemPasswordChar = true;
        //
        // CheckBoxLive
        //
        CheckBoxLive.Font = new System.Drawing.Font("Segoe UI Semibold", 14f);
        CheckBoxLive.Location = new System.Drawing.Point(16, 296);
        CheckBoxLive.Name = "CheckBoxLive";
        CheckBoxLive.Size = new System.Drawing.Size(900, 48);
        CheckBoxLive.Text = Strings.TithelyKeys_CheckBoxLive_Text;
        //
        // CheckBoxSample
        //
        CheckBoxSample.Font = new System.Drawing.Font("Segoe UI Semibold", 14f);
        CheckBoxSample.Location = new System.Drawing.Point(16, 348);
        CheckBoxSample.Name = "CheckBoxSample";
        CheckBoxSample.Size = new System.Drawing.Size(900, 48);
        CheckBoxSample.Text = Strings.TithelyKeys_CheckBoxSample_Text;
        //
        // CheckBoxOffice
        //
        CheckBoxOffice.Font = new System.Drawing.Font("Segoe UI Semibold", 14f);
        CheckBoxOffice.Location = new System.Drawing.Point(16, 400);
        CheckBoxOffice.Name = "CheckBoxOffice";
        CheckBoxOffice.Size = new System.Drawing.Size(900, 48);
        CheckBoxOffice.Text = Strings.TithelyKeys_CheckBoxOffice_Text;
        //
        // LabelHostedNightly
        //
        LabelHostedNightly.Font = new System.Drawing.Font("Segoe UI", 12f);
        LabelHostedNightly.ForeColor = RockTheme.Label;
        LabelHostedNightly.Location = new System.Drawing.Point(16, 456);
        LabelHostedNightly.Name = "LabelHostedNightly";
        LabelHostedNightly.Size = new System.Drawing.Size(900, 40);
        LabelHostedNightly.Text = Strings.Tithely_HostedNightly;
        //
        // LabelStatus
        //
        LabelStatus.Font = new System.Drawing.Font("Segoe UI", 12f, System.Drawing.FontStyle.Bold);
        LabelStatus.ForeColor = RockTheme.Label;
        LabelStatus.Location = new System.Drawing.Point(16, 500);
        LabelStatus.Name = "LabelStatus";
        LabelStatus.Size = new System.Drawing.Size(900, 56);
        //
        // ButtonTest
        //
        ButtonTest.CenterText = true;
        ButtonTest.FlatStyle = FlatStyle.Flat;
        ButtonTest.Font = new System.Drawing.Font("Segoe UI Semibold", 15f);
        ButtonTest.ForeColor = RockTheme.Header;
        ButtonTest.IsLight = true;
        ButtonTest.Location = new System.Drawing.Point(16, 568);
        ButtonTest.Name = "ButtonTest";
        ButtonTest.Size = new System.Drawing.Size(300, 48);
        ButtonTest.Text = Strings.TithelyKeys_ButtonTest_Text;
        ButtonTest.UseVisualStyleBackColor = false;
        ButtonTest.Click += ButtonTest_Click;
        //
        // ButtonSave
        //
        ButtonSave.CenterText = true;
        ButtonSave.FlatStyle = FlatStyle.Flat;
        ButtonSave.Font = new System.Drawing.Font("Segoe UI Semibold", 15f);
        ButtonSave.ForeColor = System.Drawing.Color.White;
        ButtonSave.IsPrimary = true;
        ButtonSave.Location = new System.Drawing.Point(332, 568);
        ButtonSave.Name = "ButtonSave";
        ButtonSave.Size = new System.Drawing.Size(320, 48);
        ButtonSave.Text = Strings.TithelyKeys_ButtonSave_Text;
        ButtonSave.UseVisualStyleBackColor = false;
        ButtonSave.Click += ButtonSave_Click;
        //
        // RockBottomBar
        //
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonHelp);
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new System.Drawing.Size(980, 72);
        //
        // ButtonHelp
        //
        ButtonHelp.CenterText = true;
        ButtonHelp.FlatStyle = FlatStyle.Flat;
        ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15f);
        ButtonHelp.ForeColor = RockTheme.Danger;
        ButtonHelp.IsDanger = true;
        ButtonHelp.Location = new System.Drawing.Point(668, 12);
        ButtonHelp.Name = "ButtonHelp";
        ButtonHelp.Size = new System.Drawing.Size(120, 48);
        ButtonHelp.Text = Strings.TithelyKeys_ButtonHelp_Text;
        ButtonHelp.UseVisualStyleBackColor = false;
        ButtonHelp.Click += ButtonHelp_Click;
        //
        // ButtonClose
        //
        ButtonClose.CenterText = true;
        ButtonClose.FlatStyle = FlatStyle.Flat;
        ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15f);
        ButtonClose.ForeColor = RockTheme.Header;
        ButtonClose.IsLight = true;
        ButtonClose.Location = new System.Drawing.Point(800, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new System.Drawing.Size(160, 48);
        ButtonClose.Text = Strings.TithelyKeys_ButtonClose_Text;
        ButtonClose.UseVisualStyleBackColor = false;
        ButtonClose.Click += ButtonClose_Click;
        //
        // FormTithelyKeys
        //
        AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        ClientSize = new System.Drawing.Size(980, 820);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormTithelyKeys";
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.TithelyKeys_Form_Text;
        ActiveControl = TextBoxOrganization;
        RockHeaderBar.ResumeLayout(false);
        CardKeys.ResumeLayout(false);
        CardKeys.PerformLayout();
        PanelBody.ResumeLayout(false);
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
