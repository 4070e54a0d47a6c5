/*
 * Edits the church's Stripe giving settings and manages its recurring Stripe gifts in one
 * scrolling dialog. On Load the stored settings fill the controls. Two values with no visible box,
 * the accountant password hash and the Connect grant, are held in fields. Connect runs a browser
 * sign-in that is polled until it ends, and it fills only the form. Save validates the input,
 * merges it into a freshly read settings record and writes that record. The recurring grid shows a
 * projection of _recurring in the same order, so the selected row index picks the gift for Cancel;
 * Email summary works from saved settings only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>The church's own Stripe account, and the recurring giving that runs on it.</summary>
    public class FormStripeGiving : Form
    {
        /// <summary>
        /// Source rows for the recurring grid, refilled by ReloadRecurring. Position i here is grid
        /// row i, which ButtonCancelRecurring_Click relies on to find a subscription id.
        /// </summary>
        private readonly List<StripeRecurringGift> _recurring = new List<StripeRecurringGift>();
        /// <summary>
        /// Created in the constructor, filled by LoadStripeGiving through LoadFromChurch.
        /// </summary>
        private readonly FirstGiftThanksSettingsControl _firstGiftSettings;
        /// <summary>
        /// Grant from the stored settings or from a finished Connect flow. Save writes it back, and
        /// Cancel prefers it when it is non-empty.
        /// </summary>
        private string _connectGrant = string.Empty;
        /// <summary>
        /// Stored accountant password hash, never shown in the password box. It is replaced only
        /// after a save that carried a new password.
        /// </summary>
        private string _passwordHash = string.Empty;

        private IContainer components;
        private Label LabelFee;
        private Label LabelMerchant;
        private Label LabelGross;
        private RockToggle CheckBoxEnabled;
        private Label LabelAccount;
        private TextBox TextBoxAccount;
        private RockPillButton ButtonConnect;
        private Label LabelStatus;
        private RockToggle CheckBoxAch;
        private Label LabelAchFee;
        private RockToggle CheckBoxAccountantPage;
        private Label LabelAccountantUser;
        private TextBox TextBoxAccountantUser;
        private Label LabelAccountantPassword;
        private TextBox TextBoxAccountantPassword;
        private Label LabelAccountantNote;
        private RockPillButton ButtonOpenExport;
        private Label LabelRecurring;
        private DataGridView GridRecurring;
        private RockPillButton ButtonCancelRecurring;
        private RockPillButton ButtonSave;
        private RockPillButton ButtonClose;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonHelp;
        private Label LabelAccountant;
        private TextBox TextBoxAccountantEmail;
        private Label LabelServiceDay;
        private ComboBox ComboBoxServiceDay;
        private Label LabelExportDay;
        private ComboBox ComboBoxExportDay;
        private Label LabelFormat;
        private ComboBox ComboBoxFormat;
        private Label LabelSchedule;
        private RockPillButton ButtonEmailSummary;

        /// <summary>
        /// Builds the controls and adds the first-gift settings block. It hooks Load in code, so
        /// the stored values are read only when the form is about to be shown.
        /// </summary>
        public FormStripeGiving()
        {
            this.InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Added after InitializeComponent so it sits in the scrolling body below the recurring
            // grid and its cancel button.
            this._firstGiftSettings = new FirstGiftThanksSettingsControl
            {
                Name = "FirstGiftThanksOnStripe",
                Location = new Point(16, 1250)
            };
            this.PanelBody.Controls.Add(this._firstGiftSettings);
            this.Load += new EventHandler(this.FormStripeGiving_Load);
        }

        /// <summary>
        /// Opens the window owned by the given form, or hands it to the screenshot window while a
        /// capture session is open.
        /// </summary>
        public static void ShowFor(Form owner)
        {
            // During a screenshot session the form is handed to ScreenshotSampleWindow instead of
            // being shown modally. Errors are only logged so the capture run keeps going.
            if (FormManualScreenshotCapture.IsSessionOpen)
            {
                try { ScreenshotSampleWindow.Show(new FormStripeGiving(), owner); }
                catch (Exception exception) { SimpleFileLogger.LogError("Stripe giving did not open for the picture.", exception); }
                return;
            }
            // The using block disposes the form once OwnedDialog.Show returns.
            using (FormStripeGiving form = new FormStripeGiving())
            {
                OwnedDialog.Show(owner, form);
            }
        }

        private void FormStripeGiving_Load(object? sender, EventArgs e)
        {
            // Load failures are logged, not shown. The form then opens with whatever fields were
            // filled before the exception.
            try { this.LoadStripeGiving(); }
            catch (Exception exception) { SimpleFileLogger.LogError("Stripe giving could not load.", exception); }
        }

        /// <summary>
        /// Reads the settings once and pushes each value into its control. It then refreshes the
        /// status text, the recurring grid and the first-gift block from their own sources.
        /// </summary>
        private void LoadStripeGiving()
        {
            StripeGivingSettings settings = OfferingDatabase.Instance.GetStripeGivingSettings();
            // The toggle shows the church's wish, not just the active state. Enabled needs a valid
            // account id, so a church that asked for Stripe giving before connecting still sees it
            // on.
            this.CheckBoxEnabled.Checked = settings.Enabled || settings.WantsStripeGiving;
            this.TextBoxAccount.Text = settings.ConnectedAccountId;
            this.CheckBoxAch.Checked = settings.AchEnabled;
            this.CheckBoxAccountantPage.Checked = settings.AccountantPageEnabled;
            this.TextBoxAccountantUser.Text = settings.AccountantUsername;
            this.TextBoxAccountantEmail.Text = settings.AccountantEmail;
            // DayNames starts at Sunday, as DayOfWeek does, so the enum value is the list index.
            // For example, Wednesday is 3.
            this.ComboBoxServiceDay.SelectedIndex = (int)settings.ServiceDay;
            this.ComboBoxExportDay.SelectedIndex = (int)settings.ExportDay;
            // "pdf" in any letter case selects index 1 (PDF). Any other value, empty included,
            // selects 0 (CSV). Changing the index fires ComboBoxFormat_SelectedIndexChanged, which
            // sets the email button text.
            this.ComboBoxFormat.SelectedIndex = string.Equals(settings.ExportFormat, "pdf", StringComparison.OrdinalIgnoreCase) ? 1 : 0;
            this._passwordHash = settings.AccountantPasswordHash;
            this._connectGrant = settings.ConnectGrant;
            this.ShowStatus(settings);
            this.ReloadRecurring();
            this._firstGiftSettings.LoadFromChurch();
        }

        /// <summary>
        /// Rebuilds the status and schedule labels from a settings record. It is called after load,
        /// after save, and after an email send.
        /// </summary>
        private void ShowStatus(StripeGivingSettings settings)
        {
            // Only a well-formed acct_ id is shown as the connected account. Anything else reads
            // as "not connected".
            string account = StripeConnect.IsAccountId(settings.ConnectedAccountId) ? settings.ConnectedAccountId : "not connected";
            this.LabelStatus.Text = "Connected account: " + account + "  " + Strings.StripeGiving_TestModeStatus;
            // The last-sent date is written in the current culture's short date pattern. With no
            // date, only the schedule text shows.
            this.LabelSchedule.Text = Strings.StripeGiving_LabelSchedule_Text + (settings.LastExportDate.HasValue
                ? " Last sent " + settings.LastExportDate.Value.ToString("d", System.Globalization.CultureInfo.CurrentCulture) + "." : string.Empty);
        }

        /// <summary>
        /// Reloads gifts from the database and rebinds the grid.
        /// </summary>
        private void ReloadRecurring()
        {
            this._recurring.Clear();
            this._recurring.AddRange(OfferingDatabase.Instance.ListStripeRecurring());
            // Every rebind regenerates the columns from the anonymous type, so the header texts
            // below are set again on each reload. Amount and Status keep their property names as
            // headers.
            this.GridRecurring.Columns.Clear();
            this.GridRecurring.AutoGenerateColumns = true;
            // ToList is needed because DataGridView binds only to a list source, not to a bare
            // enumerable.
            this.GridRecurring.DataSource = this._recurring.Select(delegate(StripeRecurringGift row)
            {
                return new
                {
                    row.GiverName,
                    row.FundName,
                    row.Amount,
                    row.IntervalUnit,
                    row.Status
                };
            }).ToList();
            // The columns take the anonymous type's property names; these give them words.
            this.GridRecurring.Columns["GiverName"].HeaderText = Strings.Get("StripeGiving_ColumnGiver");
            this.GridRecurring.Columns["FundName"].HeaderText = Strings.Get("StripeGiving_ColumnFund");
            this.GridRecurring.Columns["IntervalUnit"].HeaderText = Strings.Get("StripeGiving_ColumnEvery");
        }

        /// <summary>
        /// Validates the input in a fixed order and stops at the first failure with a message. It
        /// then writes everything in one save.
        /// </summary>
        private void ButtonSave_Click(object? sender, EventArgs e)
        {
            // Trimmed once and reused for the check and the stored id, so a pasted " acct_x " is
            // saved without spaces.
            string account = this.TextBoxAccount.Text.Trim();
            // An empty account id is allowed while the toggle is on. The church is then recorded
            // as wanting Stripe giving, with Enabled left false.
            if (this.CheckBoxEnabled.Checked && account.Length > 0 && !StripeConnect.IsAccountId(account))
            {
                OwnedDialog.ShowMessage(this, "The Stripe account id must start with acct_.", "Stripe giving");
                return;
            }
            // A username of only spaces trims to empty and is rejected. The trimmed value is what
            // gets stored.
            if (this.CheckBoxAccountantPage.Checked && this.TextBoxAccountantUser.Text.Trim().Length == 0)
            {
                OwnedDialog.ShowMessage(this, "Enter a username for the accountant download page.", "Stripe giving");
                return;
            }
            string password = this.TextBoxAccountantPassword.Text;
            string hash = this._passwordHash;
            // An empty password box means "keep the current password". The hash already loaded
            // stands in, so the page can stay enabled without retyping.
            if (password.Length > 0)
            {
                hash = AccountantPassword.Hash(password);
            }
            // This check follows the hashing step so that either a new password or an existing
            // hash satisfies it.
            if (this.CheckBoxAccountantPage.Checked && hash.Length == 0)
            {
                OwnedDialog.ShowMessage(this, "Enter a password for the accountant download page.", "Stripe giving");
                return;
            }
            string email = this.TextBoxAccountantEmail.Text.Trim();
            // An empty address passes and is saved empty, which clears the stored address.
            if (email.Length > 0 && !GivingAccountantExport.LooksLikeEmail(email))
            {
                OwnedDialog.ShowMessage(this, "Enter the accountant's email address, like name@example.com, then press Save.", "Stripe giving");
                return;
            }
            // The stored settings are read first so what this window does not show (the last
            // summary date) is kept.
            StripeGivingSettings settings = OfferingDatabase.Instance.GetStripeGivingSettings();
            // Worked cases: toggle on with "acct_x" gives Enabled true. Toggle on with an empty
            // box gives false but WantsStripeGiving true. Toggle off gives false for both,
            // whatever the box holds.
            settings.Enabled = this.CheckBoxEnabled.Checked && StripeConnect.IsAccountId(account);
            settings.WantsStripeGiving = this.CheckBoxEnabled.Checked;
            settings.PromptAnswered = true;
            settings.ConnectedAccountId = account;
            settings.AchEnabled = this.CheckBoxAch.Checked;
            settings.AccountantPageEnabled = this.CheckBoxAccountantPage.Checked;
            settings.AccountantUsername = this.TextBoxAccountantUser.Text.Trim();
            settings.AccountantPasswordHash = password.Length > 0 ? hash : string.Empty;
            settings.ConnectGrant = this._connectGrant;
            settings.AccountantEmail = email;
            // With no selection, SelectedIndex is -1. Math.Max turns it into 0, which is Sunday.
            // Index 5 is Friday.
            settings.ServiceDay = (DayOfWeek)Math.Max(0, this.ComboBoxServiceDay.SelectedIndex);
            settings.ExportDay = (DayOfWeek)Math.Max(0, this.ComboBoxExportDay.SelectedIndex);
            // Index 1 is PDF; index 0 or no selection saves "csv".
            settings.ExportFormat = this.ComboBoxFormat.SelectedIndex == 1 ? "pdf" : "csv";
            string error;
            // On failure the store's message is shown as-is, and the cached hash and password box
            // are left untouched.
            if (!OfferingDatabase.Instance.SaveStripeGivingSettings(settings, out error))
            {
                OwnedDialog.ShowMessage(this, error, "Stripe giving");
                return;
            }
            // The box is cleared and the cached hash replaced only after a successful save. A
            // failed save leaves the typed password in place for another try.
            if (password.Length > 0)
            {
                this._passwordHash = hash;
                this.TextBoxAccountantPassword.Text = string.Empty;
            }
            // Refreshes from the record just saved, not from a new read.
            this.ShowStatus(settings);
            OwnedDialog.ShowMessage(this, "Stripe giving settings are saved.", "Stripe giving");
        }

        /// <summary>
        /// Runs the Stripe Connect sign-in. StartAsync supplies a browser URL and a poll token, and
        /// PollAsync reports progress against that token.
        /// </summary>
        private async void ButtonConnect_Click(object? sender, EventArgs e)
        {
            // Disabled while the connect flow runs so a second click cannot start a parallel poll
            // loop. The finally block turns it back on on every exit path.
            this.ButtonConnect.Enabled = false;
            try
            {
                (bool started, string url, string pollToken, string message) = await StripeConnectClient.StartAsync(CancellationToken.None);
                if (!started)
                {
                    OwnedDialog.ShowMessage(this, message, "Stripe giving");
                    return;
                }
                // UseShellExecute is needed to open a URL in the default browser. Without it, .NET
                // treats the URL as an executable name.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
                // Polls every 1.5 s for at most 3 minutes, about 120 polls. It stops early on
                // failure or once Stripe reports the flow finished.
                DateTime deadline = DateTime.UtcNow.AddMinutes(3);
                while (DateTime.UtcNow < deadline)
                {
                    // The delay comes before each poll, so the first check happens 1.5 s after the
                    // browser opens. The awaits resume on the UI thread, so controls are set
                    // directly.
                    await Task.Delay(1500);
                    (bool finished, bool failed, string account, string grant, string detail) = await StripeConnectClient.PollAsync(pollToken, CancellationToken.None);
                    if (failed)
                    {
                        OwnedDialog.ShowMessage(this, detail, "Stripe giving");
                        return;
                    }
                    if (finished)
                    {
                        // A finished flow still has to return a well-formed acct_ id before
                        // anything is put into the form.
                        if (!StripeConnect.IsAccountId(account))
                        {
                            OwnedDialog.ShowMessage(this, "Stripe did not return a connected account id.", "Stripe giving");
                            return;
                        }
                        // The returned account and grant only go into the form. Nothing is stored
                        // until Save is pressed, as the message says.
                        this.TextBoxAccount.Text = account;
                        this._connectGrant = grant;
                        OwnedDialog.ShowMessage(this, "This church's Stripe account is connected. Press Save Stripe giving settings.", "Stripe giving");
                        return;
                    }
                }
                // Reached only when the deadline passes without a finished or failed poll.
                OwnedDialog.ShowMessage(this, "Stripe did not finish. You can paste the acct_ id if the account is already connected.", "Stripe giving");
            }
            finally
            {
                this.ButtonConnect.Enabled = true;
            }
        }

        /// <summary>
        /// Opens the accountant export window modally and disposes it when it closes.
        /// </summary>
        private void ButtonOpenExport_Click(object? sender, EventArgs e)
        {
            using (FormGivingAccountantExport form = new FormGivingAccountantExport())
            {
                OwnedDialog.Show(this, form);
            }
        }

        // Sends the last week's summary now, in the saved format, to the saved accountant address.
        private async void ButtonEmailSummary_Click(object? sender, EventArgs e)
        {
            // Works from saved settings, so an address typed but not saved does not count, as the
            // message tells the user.
            StripeGivingSettings settings = OfferingDatabase.Instance.GetStripeGivingSettings();
            if (!GivingAccountantExport.LooksLikeEmail(settings.AccountantEmail))
            {
                OwnedDialog.ShowMessage(this, "Enter the accountant's email address, like name@example.com, then press Save.", "Stripe giving");
                return;
            }
            // Disabled for the duration of the send so a second click cannot start another send.
            // It is re-enabled in finally.
            this.ButtonEmailSummary.Enabled = false;
            try
            {
                MinistryOutboundMail.SendOutcome outcome = await GivingAccountantExport.SendAsync(settings, DateTime.Today);
                OwnedDialog.ShowMessage(this, outcome.UserText, MinistryOutboundMail.OutcomeTitle(outcome, "Email accepted", "Email not sent"));
                // Settings are read again so the schedule label shows whatever last-sent date the
                // store now holds.
                this.ShowStatus(OfferingDatabase.Instance.GetStripeGivingSettings());
            }
            finally
            {
                this.ButtonEmailSummary.Enabled = true;
            }
        }

        /// <summary>
        /// Keeps the email button label in step with the format list. Index 1 is PDF, anything else
        /// CSV. It also runs when LoadStripeGiving sets the index.
        /// </summary>
        private void ComboBoxFormat_SelectedIndexChanged(object? sender, EventArgs e)
        {
            this.ButtonEmailSummary.Text = this.ComboBoxFormat.SelectedIndex == 1 ? Strings.StripeGiving_Export_EmailPdf_Text : Strings.StripeGiving_Export_EmailCsv_Text;
        }

        /// <summary>
        /// Cancels the selected gift's Stripe subscription through StripeConnectClient and then
        /// records the cancel locally.
        /// </summary>
        private async void ButtonCancelRecurring_Click(object? sender, EventArgs e)
        {
            if (this.GridRecurring.CurrentRow == null || this.GridRecurring.CurrentRow.Index < 0 ||
                this.GridRecurring.CurrentRow.Index >= this._recurring.Count)
            {
                OwnedDialog.ShowMessage(this, "Select a recurring gift first.", "Stripe giving");
                return;
            }
            // The grid is bound to a projection of _recurring built in the same order, so the
            // current row index also indexes _recurring. The range check above keeps a stale or
            // empty selection from throwing.
            StripeRecurringGift row = this._recurring[this.GridRecurring.CurrentRow.Index];
            StripeGivingSettings settings = OfferingDatabase.Instance.GetStripeGivingSettings();
            // A grant just received from Connect but not yet saved is used ahead of the stored
            // one. That lets a cancel work before Save is pressed.
            string grant = this._connectGrant.Length > 0 ? this._connectGrant : settings.ConnectGrant;
            // The account id is read from saved settings, not from the text box. An id typed or
            // returned by Connect but not yet saved does not count here.
            if (!StripeConnect.IsAccountId(settings.ConnectedAccountId) || grant.Length == 0)
            {
                OwnedDialog.ShowMessage(this, "Connect this church's Stripe account from LorleVel first. This computer does not keep the platform secret.", "Stripe giving");
                return;
            }
            (bool ok, string detail) = await StripeConnectClient.CancelAsync(settings.ConnectedAccountId, grant, row.SubscriptionId, CancellationToken.None);
            if (!ok)
            {
                OwnedDialog.ShowMessage(this, detail, "Stripe giving");
                return;
            }
            // The local row is only marked canceled after Stripe confirms the cancel. If the call
            // fails, the database and the grid stay unchanged.
            OfferingDatabase.Instance.MarkStripeRecurringCanceled(row.SubscriptionId);
            // Rebuilding both list and grid keeps their row indexes aligned for the next cancel.
            this.ReloadRecurring();
        }

        private void ButtonHelp_Click(object? sender, EventArgs e)
        {
            FormOfferingHelp.Show(this, "Offering");
        }

        private void ButtonClose_Click(object? sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Releases the designer container, then lets Form release the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out every control at fixed pixel positions, scaled by DPI from a 96 dpi
        /// base. The client is 886 px tall; minus the 64 px header and the 72 px bottom bar, the
        /// body shows 750 px of content that runs to about 1250 px, so PanelBody scrolls. PanelBody
        /// is added before the two bars so the docked bars take their edges and the Fill panel gets
        /// the rest. The day lists use DayNames order, and the format list puts CSV at 0 and PDF at
        /// 1, matching the indexes that the Load, Save and button-text code use.
        /// </summary>
        private void InitializeComponent()
        {
            this.ButtonHelp = new RockPillButton();
            this.LabelAccountant = new Label();
            this.TextBoxAccountantEmail = new TextBox();
            this.LabelServiceDay = new Label();
            this.ComboBoxServiceDay = new ComboBox();
            this.LabelExportDay = new Label();
            this.ComboBoxExportDay = new ComboBox();
            this.LabelFormat = new Label();
            this.ComboBoxFormat = new ComboBox();
            this.LabelSchedule = new Label();
            this.ButtonEmailSummary = new RockPillButton();
            this.RockBottomBar = new RockBottomBar();
            this.ButtonSave = new RockPillButton();
            this.ButtonClose = new RockPillButton();
            this.LabelFee = new Label();
            this.LabelMerchant = new Label();
            this.LabelGross = new Label();
            this.CheckBoxEnabled = new RockToggle();
            this.LabelAccount = new Label();
            this.TextBoxAccount = new TextBox();
            this.ButtonConnect = new RockPillButton();
            this.LabelStatus = new Label();
            this.CheckBoxAch = new RockToggle();
            this.LabelAchFee = new Label();
            this.CheckBoxAccountantPage = new RockToggle();
            this.LabelAccountantUser = new Label();
            this.TextBoxAccountantUser = new TextBox();
            this.LabelAccountantPassword = new Label();
            this.TextBoxAccountantPassword = new TextBox();
            this.LabelAccountantNote = new Label();
            this.ButtonOpenExport = new RockPillButton();
            this.LabelRecurring = new Label();
            this.GridRecurring = new DataGridView();
            this.ButtonCancelRecurring = new RockPillButton();
            ((ISupportInitialize)this.GridRecurring).BeginInit();
            this.SuspendLayout();
            // 
            // LabelFee
            // 
            this.LabelFee.Font = new Font("Segoe UI", 12F);
            this.LabelFee.Location = new Point(24, 12);
            this.LabelFee.Name = "LabelFee";
            this.LabelFee.Size = new Size(1090, 64);
            this.LabelFee.Text = Strings.StripeGiving_FeeDisclosure;
            // 
            // LabelMerchant
            // 
            this.LabelMerchant.Font = new Font("Segoe UI", 12F);
            this.LabelMerchant.Location = new Point(24, 80);
            this.LabelMerchant.Name = "LabelMerchant";
            this.LabelMerchant.Size = new Size(1090, 40);
            this.LabelMerchant.Text = Strings.StripeGiving_MerchantOfRecord;
            // 
            // LabelGross
            // 
            this.LabelGross.Font = new Font("Segoe UI", 12F);
            this.LabelGross.Location = new Point(24, 124);
            this.LabelGross.Name = "LabelGross";
            this.LabelGross.Size = new Size(1090, 36);
            this.LabelGross.Text = Strings.StripeGiving_GrossRecorded;
            // 
            // CheckBoxEnabled
            // 
            this.CheckBoxEnabled.Font = new Font("Segoe UI Semibold", 12F);
            this.CheckBoxEnabled.Location = new Point(24, 168);
            this.CheckBoxEnabled.Name = "CheckBoxEnabled";
            this.CheckBoxEnabled.Size = new Size(520, 36);
            this.CheckBoxEnabled.Text = Strings.StripeGiving_CheckBoxEnabled_Text;
            // 
            // LabelAccount
            // 
            this.LabelAccount.Font = new Font("Segoe UI", 12F);
            this.LabelAccount.Location = new Point(24, 212);
            this.LabelAccount.Name = "LabelAccount";
            this.LabelAccount.Size = new Size(400, 28);
            this.LabelAccount.Text = Strings.StripeGiving_LabelAccount_Text;
            // 
            // TextBoxAccount
            // 
            this.TextBoxAccount.Font = new Font("Segoe UI", 12F);
            this.TextBoxAccount.Location = new Point(24, 244);
            this.TextBoxAccount.Name = "TextBoxAccount";
            this.TextBoxAccount.Size = new Size(420, 34);
            // 
            // ButtonConnect
            // 
            this.ButtonConnect.BackColor = Color.WhiteSmoke;
            this.ButtonConnect.FlatStyle = FlatStyle.Popup;
            this.ButtonConnect.Font = new Font("Segoe UI Semibold", 12F);
            this.ButtonConnect.Location = new Point(460, 236);
            this.ButtonConnect.Name = "ButtonConnect";
            this.ButtonConnect.CenterText = true;
            this.ButtonConnect.IsPrimary = true;
            this.ButtonConnect.Size = new Size(420, 48);
            this.ButtonConnect.Text = Strings.StripeGiving_ButtonConnect_Text;
            this.ButtonConnect.UseVisualStyleBackColor = false;
            this.ButtonConnect.Click += new EventHandler(this.ButtonConnect_Click);
            // 
            // LabelStatus
            // 
            this.LabelStatus.Font = new Font("Segoe UI", 11F);
            this.LabelStatus.Location = new Point(24, 292);
            this.LabelStatus.Name = "LabelStatus";
            this.LabelStatus.Size = new Size(1090, 56);
            this.LabelStatus.Text = "";
            // 
            // CheckBoxAch
            // 
            this.CheckBoxAch.Font = new Font("Segoe UI Semibold", 12F);
            this.CheckBoxAch.Location = new Point(24, 356);
            this.CheckBoxAch.Name = "CheckBoxAch";
            this.CheckBoxAch.Size = new Size(520, 36);
            this.CheckBoxAch.Text = Strings.StripeGiving_CheckBoxAch_Text;
            // 
            // LabelAchFee
            // 
            this.LabelAchFee.Font = new Font("Segoe UI", 11F);
            this.LabelAchFee.Location = new Point(24, 396);
            this.LabelAchFee.Name = "LabelAchFee";
            this.LabelAchFee.Size = new Size(1090, 56);
            this.LabelAchFee.Text = Strings.StripeGiving_AchFee;
            // 
            // CheckBoxAccountantPage
            // 
            this.CheckBoxAccountantPage.Font = new Font("Segoe UI Semibold", 12F);
            this.CheckBoxAccountantPage.Location = new Point(24, 460);
            this.CheckBoxAccountantPage.Name = "CheckBoxAccountantPage";
            this.CheckBoxAccountantPage.Size = new Size(760, 36);
            this.CheckBoxAccountantPage.Text = Strings.StripeGiving_CheckBoxAccountantPage_Text;
            // 
            // LabelAccountantUser
            // 
            this.LabelAccountantUser.Font = new Font("Segoe UI", 12F);
            this.LabelAccountantUser.Location = new Point(24, 504);
            this.LabelAccountantUser.Name = "LabelAccountantUser";
            this.LabelAccountantUser.Size = new Size(220, 32);
            this.LabelAccountantUser.Text = Strings.StripeGiving_LabelAccountantUser_Text;
            // 
            // TextBoxAccountantUser
            // 
            this.TextBoxAccountantUser.Font = new Font("Segoe UI", 12F);
            this.TextBoxAccountantUser.Location = new Point(260, 500);
            this.TextBoxAccountantUser.Name = "TextBoxAccountantUser";
            this.TextBoxAccountantUser.Size = new Size(360, 34);
            // 
            // LabelAccountantPassword
            // 
            this.LabelAccountantPassword.Font = new Font("Segoe UI", 12F);
            this.LabelAccountantPassword.Location = new Point(24, 548);
            this.LabelAccountantPassword.Name = "LabelAccountantPassword";
            this.LabelAccountantPassword.Size = new Size(220, 32);
            this.LabelAccountantPassword.Text = Strings.StripeGiving_LabelAccountantPassword_Text;
            // 
            // TextBoxAccountantPassword
            // 
            this.TextBoxAccountantPassword.Font = new Font("Segoe UI", 12F);
            this.TextBoxAccountantPassword.Location = new Point(260, 544);
            this.TextBoxAccountantPassword.Name = "TextBoxAccountantPassword";
            this.TextBoxAccountantPassword.Size = new Size(360, 34);
            this.TextBoxAccountantPassword.UseSystemPasswordChar = true;
            // 
            // LabelAccountantNote
            // 
            this.LabelAccountantNote.Font = new Font("Segoe UI", 11F);
            this.LabelAccountantNote.Location = new Point(24, 588);
            this.LabelAccountantNote.Name = "LabelAccountantNote";
            this.LabelAccountantNote.Size = new Size(1090, 64);
            this.LabelAccountantNote.Text = Strings.StripeGiving_LabelAccountantPage_Text;
            // 
            // ButtonOpenExport
            // 
            this.ButtonOpenExport.BackColor = Color.WhiteSmoke;
            this.ButtonOpenExport.FlatStyle = FlatStyle.Popup;
            this.ButtonOpenExport.Font = new Font("Segoe UI Semibold", 12F);
            this.ButtonOpenExport.Location = new Point(24, 660);
            this.ButtonOpenExport.Name = "ButtonOpenExport";
            this.ButtonOpenExport.CenterText = true;
            this.ButtonOpenExport.IsLight = true;
            this.ButtonOpenExport.ForeColor = RockTheme.Header;
            this.ButtonOpenExport.Size = new Size(760, 48);
            this.ButtonOpenExport.Text = Strings.StripeGiving_ButtonOpenExport_Text;
            this.ButtonOpenExport.UseVisualStyleBackColor = false;
            this.ButtonOpenExport.Click += new EventHandler(this.ButtonOpenExport_Click);
            // 
            // LabelRecurring
            // 
            this.LabelRecurring.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            this.LabelRecurring.Location = new Point(24, 720);
            this.LabelRecurring.Name = "LabelRecurring";
            this.LabelRecurring.Size = new Size(400, 28);
            this.LabelRecurring.Text = Strings.StripeGiving_LabelRecurringTitle_Text;
            // 
            // GridRecurring
            // 
            this.GridRecurring.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.GridRecurring.ColumnHeadersHeight = 36;
            this.GridRecurring.Location = new Point(24, 752);
            this.GridRecurring.Name = "GridRecurring";
            this.GridRecurring.ReadOnly = true;
            this.GridRecurring.RowHeadersVisible = false;
            this.GridRecurring.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.GridRecurring.Size = new Size(1090, 150);
            // 
            // ButtonCancelRecurring
            // 
            this.ButtonCancelRecurring.BackColor = Color.WhiteSmoke;
            this.ButtonCancelRecurring.FlatStyle = FlatStyle.Popup;
            this.ButtonCancelRecurring.Font = new Font("Segoe UI Semibold", 12F);
            this.ButtonCancelRecurring.Location = new Point(24, 912);
            this.ButtonCancelRecurring.Name = "ButtonCancelRecurring";
            this.ButtonCancelRecurring.CenterText = true;
            this.ButtonCancelRecurring.IsDanger = true;
            this.ButtonCancelRecurring.ForeColor = RockTheme.Danger;
            this.ButtonCancelRecurring.Size = new Size(520, 48);
            this.ButtonCancelRecurring.Text = Strings.StripeGiving_ButtonCancelRecurring_Text;
            this.ButtonCancelRecurring.UseVisualStyleBackColor = false;
            this.ButtonCancelRecurring.Click += new EventHandler(this.ButtonCancelRecurring_Click);
            // 
            // ButtonSave
            // 
            this.ButtonSave.BackColor = Color.WhiteSmoke;
            this.ButtonSave.FlatStyle = FlatStyle.Popup;
            this.ButtonSave.Font = new Font("Segoe UI Semibold", 15F);
            this.ButtonSave.Location = new Point(12, 12);
            this.ButtonSave.Name = "ButtonSave";
            this.ButtonSave.CenterText = true;
            this.ButtonSave.IsPrimary = true;
            this.ButtonSave.Size = new Size(280, 48);
            this.ButtonSave.Text = Strings.StripeGiving_ButtonSave_Text;
            this.ButtonSave.UseVisualStyleBackColor = false;
            this.ButtonSave.Click += new EventHandler(this.ButtonSave_Click);
            // 
            // ButtonClose
            // 
            this.ButtonClose.BackColor = Color.WhiteSmoke;
            this.ButtonClose.FlatStyle = FlatStyle.Popup;
            this.ButtonClose.Font = new Font("Segoe UI Semibold", 15F);
            this.ButtonClose.Location = new Point(990, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.CenterText = true;
            this.ButtonClose.IsLight = true;
            this.ButtonClose.ForeColor = RockTheme.Header;
            this.ButtonClose.Size = new Size(130, 48);
            this.ButtonClose.Text = Strings.StripeGiving_ButtonClose_Text;
            this.ButtonClose.UseVisualStyleBackColor = false;
            this.ButtonClose.Click += new EventHandler(this.ButtonClose_Click);
            this.RockHeaderBar = new RockHeaderBar();
            this.LabelBrand = new Label();
            this.LabelPageTitle = new Label();
            this.PanelBody = new Panel();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            // 
            // RockHeaderBar
            // 
            this.RockHeaderBar.BackColor = RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = DockStyle.Top;
            this.RockHeaderBar.ForeColor = RockTheme.HeaderText;
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new Size(1140, 64);
            // 
            // LabelBrand
            // 
            this.LabelBrand.BackColor = RockTheme.Header;
            this.LabelBrand.Font = new Font("Segoe UI Semibold", 16F);
            this.LabelBrand.ForeColor = RockTheme.HeaderText;
            this.LabelBrand.Location = new Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new Size(220, 32);
            this.LabelBrand.Text = Strings.StripeGiving_LabelBrand_Text;
            // 
            // LabelPageTitle
            // 
            this.LabelPageTitle.BackColor = RockTheme.Header;
            this.LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F);
            this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
            this.LabelPageTitle.Location = new Point(250, 14);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new Size(870, 36);
            this.LabelPageTitle.Text = Strings.StripeGiving_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            // 
            // PanelBody
            // 
            this.PanelBody.AutoScroll = true;
            this.PanelBody.BackColor = RockTheme.Page;
            this.PanelBody.Dock = DockStyle.Fill;
            this.PanelBody.Name = "PanelBody";
            // 
            // RockBottomBar
            // 
            this.RockBottomBar.BackColor = RockTheme.Header;
            this.RockBottomBar.Dock = DockStyle.Bottom;
            this.RockBottomBar.ForeColor = RockTheme.HeaderText;
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Controls.Add(this.ButtonSave);
            this.RockBottomBar.Controls.Add(this.ButtonHelp);
            this.RockBottomBar.Size = new Size(1140, 72);
            // 
            // ButtonHelp
            // 
            this.ButtonHelp.BackColor = RockTheme.Header;
            this.ButtonHelp.CenterText = true;
            this.ButtonHelp.FlatStyle = FlatStyle.Flat;
            this.ButtonHelp.Font = new Font("Segoe UI Semibold", 15F);
            this.ButtonHelp.ForeColor = RockTheme.Danger;
            this.ButtonHelp.IsDanger = true;
            this.ButtonHelp.Location = new Point(858, 12);
            this.ButtonHelp.Name = "ButtonHelp";
            this.ButtonHelp.Size = new Size(120, 48);
            this.ButtonHelp.Text = Strings.StripeGiving_ButtonHelp_Text;
            this.ButtonHelp.UseVisualStyleBackColor = false;
            this.ButtonHelp.Click += new EventHandler(this.ButtonHelp_Click);
            // 
            // LabelAccountant
            // 
            this.LabelAccountant.Font = new Font("Segoe UI", 12F);
            this.LabelAccountant.Location = new Point(24, 976);
            this.LabelAccountant.Name = "LabelAccountant";
            this.LabelAccountant.Size = new Size(220, 32);
            this.LabelAccountant.Text = Strings.StripeGiving_LabelAccountant_Text;
            // 
            // TextBoxAccountantEmail
            // 
            this.TextBoxAccountantEmail.Font = new Font("Segoe UI", 12F);
            this.TextBoxAccountantEmail.Location = new Point(260, 972);
            this.TextBoxAccountantEmail.Name = "TextBoxAccountantEmail";
            this.TextBoxAccountantEmail.Size = new Size(520, 34);
            // 
            // LabelServiceDay
            // 
            this.LabelServiceDay.Font = new Font("Segoe UI", 12F);
            this.LabelServiceDay.Location = new Point(24, 1020);
            this.LabelServiceDay.Name = "LabelServiceDay";
            this.LabelServiceDay.Size = new Size(220, 32);
            this.LabelServiceDay.Text = Strings.StripeGiving_LabelServiceDay_Text;
            // 
            // ComboBoxServiceDay
            // 
            this.ComboBoxServiceDay.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ComboBoxServiceDay.Font = new Font("Segoe UI", 12F);
            this.ComboBoxServiceDay.Items.AddRange(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.DayNames);
            this.ComboBoxServiceDay.Location = new Point(260, 1016);
            this.ComboBoxServiceDay.Name = "ComboBoxServiceDay";
            this.ComboBoxServiceDay.Size = new Size(260, 34);
            // 
            // LabelExportDay
            // 
            this.LabelExportDay.Font = new Font("Segoe UI", 12F);
            this.LabelExportDay.Location = new Point(24, 1064);
            this.LabelExportDay.Name = "LabelExportDay";
            this.LabelExportDay.Size = new Size(220, 32);
            this.LabelExportDay.Text = Strings.StripeGiving_LabelExportDay_Text;
            // 
            // ComboBoxExportDay
            // 
            this.ComboBoxExportDay.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ComboBoxExportDay.Font = new Font("Segoe UI", 12F);
            this.ComboBoxExportDay.Items.AddRange(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.DayNames);
            this.ComboBoxExportDay.Location = new Point(260, 1060);
            this.ComboBoxExportDay.Name = "ComboBoxExportDay";
            this.ComboBoxExportDay.Size = new Size(260, 34);
            // 
            // LabelFormat
            // 
            this.LabelFormat.Font = new Font("Segoe UI", 12F);
            this.LabelFormat.Location = new Point(24, 1108);
            this.LabelFormat.Name = "LabelFormat";
            this.LabelFormat.Size = new Size(220, 32);
            this.LabelFormat.Text = Strings.StripeGiving_LabelFormat_Text;
            // 
            // ComboBoxFormat
            // 
            this.ComboBoxFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ComboBoxFormat.Font = new Font("Segoe UI", 12F);
            this.ComboBoxFormat.Items.AddRange(new object[] { "CSV", "PDF" });
            this.ComboBoxFormat.Location = new Point(260, 1104);
            this.ComboBoxFormat.Name = "ComboBoxFormat";
            this.ComboBoxFormat.Size = new Size(260, 34);
            this.ComboBoxFormat.SelectedIndexChanged += new EventHandler(this.ComboBoxFormat_SelectedIndexChanged);
            // 
            // LabelSchedule
            // 
            this.LabelSchedule.Font = new Font("Segoe UI", 11F);
            this.LabelSchedule.Location = new Point(24, 1148);
            this.LabelSchedule.Name = "LabelSchedule";
            this.LabelSchedule.Size = new Size(1090, 36);
            this.LabelSchedule.Text = Strings.StripeGiving_LabelSchedule_Text;
            // 
            // ButtonEmailSummary
            // 
            this.ButtonEmailSummary.BackColor = Color.WhiteSmoke;
            this.ButtonEmailSummary.FlatStyle = FlatStyle.Popup;
            this.ButtonEmailSummary.Font = new Font("Segoe UI Semibold", 12F);
            this.ButtonEmailSummary.Location = new Point(24, 1188);
            this.ButtonEmailSummary.Name = "ButtonEmailSummary";
            this.ButtonEmailSummary.CenterText = true;
            this.ButtonEmailSummary.IsLight = true;
            this.ButtonEmailSummary.ForeColor = RockTheme.Header;
            this.ButtonEmailSummary.Size = new Size(520, 48);
            this.ButtonEmailSummary.Text = Strings.StripeGiving_Export_EmailCsv_Text;
            this.ButtonEmailSummary.UseVisualStyleBackColor = false;
            this.ButtonEmailSummary.Click += new EventHandler(this.ButtonEmailSummary_Click);
            // 
            // FormStripeGiving
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = RockTheme.Page;
            this.ClientSize = new Size(1140, 886);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.PanelBody.Controls.Add(this.LabelFee);
            this.PanelBody.Controls.Add(this.LabelMerchant);
            this.PanelBody.Controls.Add(this.LabelGross);
            this.PanelBody.Controls.Add(this.CheckBoxEnabled);
            this.PanelBody.Controls.Add(this.LabelAccount);
            this.PanelBody.Controls.Add(this.TextBoxAccount);
            this.PanelBody.Controls.Add(this.ButtonConnect);
            this.PanelBody.Controls.Add(this.LabelStatus);
            this.PanelBody.Controls.Add(this.CheckBoxAch);
            this.PanelBody.Controls.Add(this.LabelAchFee);
            this.PanelBody.Controls.Add(this.CheckBoxAccountantPage);
            this.PanelBody.Controls.Add(this.LabelAccountantUser);
            this.PanelBody.Controls.Add(this.TextBoxAccountantUser);
            this.PanelBody.Controls.Add(this.LabelAccountantPassword);
            this.PanelBody.Controls.Add(this.TextBoxAccountantPassword);
            this.PanelBody.Controls.Add(this.LabelAccountantNote);
            this.PanelBody.Controls.Add(this.ButtonOpenExport);
            this.PanelBody.Controls.Add(this.LabelRecurring);
            this.PanelBody.Controls.Add(this.GridRecurring);
            this.PanelBody.Controls.Add(this.ButtonCancelRecurring);
            this.PanelBody.Controls.AddRange(new Control[] { this.LabelAccountant, this.TextBoxAccountantEmail, this.LabelServiceDay, this.ComboBoxServiceDay,
                this.LabelExportDay, this.ComboBoxExportDay, this.LabelFormat, this.ComboBoxFormat, this.LabelSchedule, this.ButtonEmailSummary });
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.ActiveControl = this.CheckBoxEnabled;
            this.Name = "FormStripeGiving";
            this.Text = Strings.StripeGiving_Form_Text;
            ((ISupportInitialize)this.GridRecurring).EndInit();
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.PanelBody.PerformLayout();
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
