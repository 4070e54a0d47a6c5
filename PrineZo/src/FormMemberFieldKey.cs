/*
 * Runs a fixed dialog for one database's member field key: creating it, saving and loading a
 * recovery text file, an opt-in setting, and passing stored rows to
 * MemberFieldProtection.EncryptStoredRows. The constructor works out the database name and whether
 * it counts as hosted, and every handler reads those two fields. Each handler calls
 * MemberFieldKeyStore or the database layer and reports the outcome in LabelStatus. _loading keeps
 * the checkbox event from saving while the constructor sets the box's first value.
 */
using System.ComponentModel;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

public class FormMemberFieldKey : Form
{
    private readonly string _database;
    private readonly bool _hosted;
    /// <summary>
    /// True only while the constructor sets CheckOptIn.Checked, so CheckOptIn_CheckedChanged does
    /// not write that first value back through SetOptIn.
    /// </summary>
    private bool _loading;
    private IContainer components;
    private RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Label LabelBody;
    private RockPillButton ButtonCreate;
    private RockPillButton ButtonSave;
    private RockPillButton ButtonLoad;
    private CheckBox CheckOptIn;
    private RockPillButton ButtonEncrypt;
    private RockPillButton ButtonClose;
    private Label LabelStatus;

    public FormMemberFieldKey()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        _database = MemberFieldKeyStore.KeyDatabase();
        // Hosted when the active connection string is hosted, or when the database name starts
        // with "sw_" in any letter case; for example, "SW_main" counts as hosted even on a
        // non-hosted connection.
        _hosted = MemberFieldKeyStore.IsHostedConnection(ChurchTenantService.Instance.ActiveConnectionString) ||
                  (_database.StartsWith("sw_", StringComparison.OrdinalIgnoreCase) &&
                   !_database.StartsWith("swr_", StringComparison.OrdinalIgnoreCase));
        _loading = true;
        // For a hosted database the box is shown ticked whatever opt-in is stored, and it is
        // disabled so the user cannot change it.
        CheckOptIn.Checked = _hosted || MemberFieldKeyStore.OptedIn(_database);
        CheckOptIn.Enabled = !_hosted;
        _loading = false;
        LabelStatus.Text = _hosted ? Strings.Get("MemberFieldKey_HostedAlways") : Strings.Get("MemberFieldKey_SelfHostedChoice");
    }

    private void ButtonCreate_Click(object? sender, EventArgs e)
    {
        // A non-null result from TryCreate means success; null is reported as a missing database.
        if (MemberFieldKeyStore.TryCreate(_database) != null)
            LabelStatus.Text = Strings.Get("MemberFieldKey_Created");
        else
            LabelStatus.Text = Strings.Get("MemberFieldKey_NeedDatabase");
    }

    private void ButtonSave_Click(object? sender, EventArgs e)
    {
        var keys = MemberFieldKeyStore.TryRead(_database);
        // Without a readable key there is nothing to write, so the file dialog is never shown.
        if (keys == null)
        {
            LabelStatus.Text = Strings.Get("MemberFieldKey_NeedKey");
            return;
        }
        using var dialog = new SaveFileDialog
        {
            Filter = "Text file|*.txt",
            FileName = "lorlevel-member-recovery.txt",
            Title = Strings.Get("MemberFieldKey_ButtonSave_Text")
        };
        // If the user cancels, the status text stays as it was.
        if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
            return;
        LabelStatus.Text = MemberFieldKeyStore.TrySaveRecovery(_database, dialog.FileName, keys)
            ? Strings.Get("MemberFieldKey_Saved")
            : Strings.Get("MemberFieldKey_SaveFailed");
    }

    private void ButtonLoad_Click(object? sender, EventArgs e)
    {
        using var dialog = new OpenFileDialog
        {
            Filter = "Text file|*.txt",
            Title = Strings.Get("MemberFieldKey_ButtonLoad_Text")
        };
        if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
            return;
        LabelStatus.Text = MemberFieldKeyStore.TryLoadRecovery(_database, dialog.FileName)
            ? Strings.Get("MemberFieldKey_Loaded")
            : Strings.Get("MemberFieldKey_LoadFailed");
    }

    private void CheckOptIn_CheckedChanged(object? sender, EventArgs e)
    {
        // Skips the event raised during construction, and skips hosted databases, whose box is
        // locked on.
        if (_loading || _hosted)
            return;
        MemberFieldKeyStore.SetOptIn(_database, CheckOptIn.Checked);
        LabelStatus.Text = Strings.Get("MemberFieldKey_OptInSaved");
    }

    private void ButtonEncrypt_Click(object? sender, EventArgs e)
    {
        // A null active connection becomes an empty string before the hosted check.
        var cs = ChurchTenantService.Instance.ActiveConnectionString ?? "";
        if (!MemberFieldKeyStore.IsHostedConnection(cs))
        {
            // If the saved hosted settings name this same database (ignoring case), their
            // connection string replaces the active one.
            var hosted = HostedDatabaseSettings.Read();
            if (hosted != null && hosted.Database.Equals(_database, StringComparison.OrdinalIgnoreCase))
                cs = hosted.ToConnectionString();
        }
        using var con = PrineZoDatabase.OpenDedicatedConnection(cs);
        // A null connection means none could be opened, which is reported the same way as in
        // ButtonCreate_Click.
        if (con == null)
        {
            LabelStatus.Text = Strings.Get("MemberFieldKey_NeedDatabase");
            return;
        }
        try
        {
            var count = MemberFieldProtection.EncryptStoredRows(con);
            // The number of rows returned is formatted into the localized message using the
            // current culture.
            LabelStatus.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("MemberFieldKey_Encrypted"), count);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Member field encryption could not rewrite stored rows.", ex);
            // A MemberFieldException shows its own message; any other exception shows a generic
            // failure text, and both are logged.
            LabelStatus.Text = ex is LorleVel.HostedDb.MemberFieldException
                ? ex.Message
                : Strings.Get("MemberFieldKey_EncryptFailed");
        }
    }
    /// <summary>
    /// Closing sets DialogResult to Cancel, which is what the caller of ShowDialog receives.
    /// </summary>
    private void ButtonClose_Click(object? sender, EventArgs e) { DialogResult = DialogResult.Cancel; Close(); }

    protected override void Dispose(bool disposing) { if (disposing && components != null) components.Dispose(); base.Dispose(disposing); }

    /// <summary>
    /// The header bar holds the brand and title labels, and every Click and CheckedChanged handler
    /// is wired here.
    /// </summary>
    private void InitializeComponent()
    {
        RockHeaderBar = new PrineZo.UI.RockHeaderBar();
        LabelBrand = new System.Windows.Forms.Label();
        LabelPageTitle = new System.Windows.Forms.Label();
        LabelBody = new System.Windows.Forms.Label();
        ButtonCreate = new PrineZo.UI.RockPillButton();
        ButtonSave = new PrineZo.UI.RockPillButton();
        ButtonLoad = new PrineZo.UI.RockPillButton();
        CheckOptIn = new System.Windows.Forms.CheckBox();
        ButtonEncrypt = new PrineZo.UI.RockPillButton();
        ButtonClose = new PrineZo.UI.RockPillButton();
        LabelStatus = new System.Windows.Forms.Label();
        RockHeaderBar.SuspendLayout();
        SuspendLayout();
        RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
        RockHeaderBar.Location = new System.Drawing.Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new System.Drawing.Size(760, 64);
        LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
        LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        LabelBrand.Location = new System.Drawing.Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new System.Drawing.Size(180, 32);
        LabelBrand.Text = PrineZo.Strings.ChooseDatabase_LabelHeader_Text;
        LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
        LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        LabelPageTitle.Location = new System.Drawing.Point(220, 12);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new System.Drawing.Size(520, 40);
        LabelPageTitle.Text = PrineZo.Strings.Get("MemberFieldKey_Form_Text");
        LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        LabelBody.Font = new System.Drawing.Font("Segoe UI", 11F);
        LabelBody.Location = new System.Drawing.Point(24, 80);
        LabelBody.Name = "LabelBody";
        LabelBody.Size = new System.Drawing.Size(712, 220);
        LabelBody.Text = PrineZo.Strings.Get("MemberFieldKey_LabelBody_Text");
        ButtonCreate.Font = new System.Drawing.Font("Segoe UI Semibold", 11F);
        ButtonCreate.Location = new System.Drawing.Point(24, 312);
        ButtonCreate.Name = "ButtonCreate";
        ButtonCreate.Size = new System.Drawing.Size(340, 40);
        ButtonCreate.Text = PrineZo.Strings.Get("MemberFieldKey_ButtonCreate_Text");
        ButtonCreate.Click += new System.EventHandler(ButtonCreate_Click);
        ButtonSave.Font = new System.Drawing.Font("Segoe UI Semibold", 11F);
        ButtonSave.Location = new System.Drawing.Point(380, 312);
        ButtonSave.Name = "ButtonSave";
        ButtonSave.Size = new System.Drawing.Size(340, 40);
        ButtonSave.Text = PrineZo.Strings.Get("MemberFieldKey_ButtonSave_Text");
        ButtonSave.Click += new System.EventHandler(ButtonSave_Click);
        ButtonLoad.Font = new System.Drawing.Font("Segoe UI Semibold", 11F);
        ButtonLoad.Location = new System.Drawing.Point(24, 360);
        ButtonLoad.Name = "ButtonLoad";
        ButtonLoad.Size = new System.Drawing.Size(340, 40);
        ButtonLoad.Text = PrineZo.Strings.Get("MemberFieldKey_ButtonLoad_Text");
        ButtonLoad.Click += new System.EventHandler(ButtonLoad_Click);
        CheckOptIn.Font = new System.Drawing.Font("Segoe UI", 11F);
        CheckOptIn.Location = new System.Drawing.Point(380, 368);
        CheckOptIn.Name = "CheckOptIn";
        CheckOptIn.Size = new System.Drawing.Size(340, 28);
        CheckOptIn.Text = PrineZo.Strings.Get("MemberFieldKey_CheckOptIn_Text");
        CheckOptIn.CheckedChanged += new System.EventHandler(CheckOptIn_CheckedChanged);
        ButtonEncrypt.Font = new System.Drawing.Font("Segoe UI Semibold", 11F);
        ButtonEncrypt.Location = new System.Drawing.Point(24, 416);
        ButtonEncrypt.Name = "ButtonEncrypt";
        ButtonEncrypt.Size = new System.Drawing.Size(460, 40);
        ButtonEncrypt.Text = PrineZo.Strings.Get("MemberFieldKey_ButtonEncrypt_Text");
        ButtonEncrypt.Click += new System.EventHandler(ButtonEncrypt_Click);
        ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 11F);
        ButtonClose.Location = new System.Drawing.Point(500, 416);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new System.Drawing.Size(220, 40);
        ButtonClose.Text = PrineZo.Strings.Get("MemberFieldKey_ButtonClose_Text");
        ButtonClose.Click += new System.EventHandler(ButtonClose_Click);
        LabelStatus.Font = new System.Drawing.Font("Segoe UI", 11F);
        LabelStatus.Location = new System.Drawing.Point(24, 468);
        LabelStatus.Name = "LabelStatus";
        LabelStatus.Size = new System.Drawing.Size(712, 64);
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(760, 544);
        Controls.Add(RockHeaderBar);
        Controls.Add(LabelBody);
        Controls.Add(ButtonCreate);
        Controls.Add(ButtonSave);
        Controls.Add(ButtonLoad);
        Controls.Add(CheckOptIn);
        Controls.Add(ButtonEncrypt);
        Controls.Add(ButtonClose);
        Controls.Add(LabelStatus);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormMemberFieldKey";
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = PrineZo.Strings.Get("MemberFieldKey_Form_Text");
        RockHeaderBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
