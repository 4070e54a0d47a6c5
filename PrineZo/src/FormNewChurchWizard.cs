/*
 * Collects a new church's profile and its database connection in a fixed-size, two-tab dialog and
 * passes them to NewChurchWizardViewModel, which does the saving and database creation. Save and
 * Create Empty Database each copy every field into the view model first, then ask the user to
 * confirm any warning it returns. The three database-source buttons end, at most, by filling the
 * server, port, name, user and password boxes. One reuses or installs a database on this PC
 * through an elevated helper, one moves focus for typing, and one runs hosted sign-up. The _busy
 * flag and SetBusy stop those longer actions from overlapping.
 */
using System.Globalization;

namespace PrineZo
{
    public sealed class FormNewChurchWizard : Form
    {
        /// <summary>
        /// Shown unchanged by ButtonModuleHelp_Click; each "\r\n\r\n" pair ends a paragraph.
        /// </summary>
        private const string HelpText =
            "New Church\r\n\r\n" +
            "Save a church profile on this computer. Enter the church name, short name, " +
            "time zone, campuses, and an administrator.\r\n\r\n" +
            "On Database, choose This PC, Church's own server, or Hosted by LorleVel™. This PC " +
            "uses the database already on this computer, or installs one, and fills the MySQL " +
            "boxes. Church's own server is where you type the server, port, database name, " +
            "user, and password, then press Test Connection. Hosted by LorleVel™ starts sign-up " +
            "(church name, email, and a 45-day trial) and fills the boxes. It does not switch the " +
            "church already in use. If a database server is already on this PC, LorleVel™ uses it " +
            "and does not install another copy. Save Church stores the profile. It does not " +
            "create a database. Create Empty Database creates that church's database and tables. " +
            "It does not change the built-in church.\r\n\r\n" +
            "When Open this church on this PC after restart is off, this computer keeps opening " +
            "the church it already uses. When it is on, LorleVel™ opens this church's database " +
            "after you restart. Create the empty database first. On the original church's office " +
            "computer, leave it off. Close People and open it again.";

        /// <summary>
        /// True while the local-install or hosted sign-up handler is running. All three source
        /// buttons return at once while it is set, and both long handlers clear it in finally, so
        /// an exception cannot leave the dialog locked.
        /// </summary>
        private bool _busy;

        /// <summary>
        /// InitializeComponent never assigns this container, so the null check in Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private PrineZo.UI.RockTabControl TabsChurch;
        private TabPage TabPageChurch;
        private PrineZo.UI.RockCardPanel CardChurch;
        private Label LabelTitle;
        private Label LabelChurchName;
        private TextBox TextBoxChurchName;
        private Label LabelShortName;
        private TextBox TextBoxShortName;
        private Label LabelTimeZone;
        private ComboBox ComboBoxTimeZone;
        private Label LabelCampuses;
        private TextBox TextBoxCampuses;
        private Label LabelAdminUser;
        private TextBox TextBoxAdminUser;
        private Label LabelAdminPassword;
        private TextBox TextBoxAdminPassword;
        private Label LabelConfirmPassword;
        private TextBox TextBoxConfirmPassword;
        private Panel PanelActive;
        private PrineZo.UI.RockToggle CheckBoxMakeActive;
        private TabPage TabPageDatabase;
        private PrineZo.UI.RockCardPanel CardDatabase;
        private Label LabelDatabase;
        private PrineZo.UI.RockPillButton ButtonInstallLocalDatabase;
        private PrineZo.UI.RockPillButton ButtonChurchServer;
        private PrineZo.UI.RockPillButton ButtonHostedDatabase;
        private Label LabelDatabaseServer;
        private TextBox TextBoxDatabaseServer;
        private Label LabelDatabasePort;
        private TextBox TextBoxDatabasePort;
        private Label LabelDatabaseName;
        private TextBox TextBoxDatabaseName;
        private Label LabelDatabaseUser;
        private TextBox TextBoxDatabaseUser;
        private Label LabelDatabasePassword;
        private TextBox TextBoxDatabasePassword;
        private PrineZo.UI.RockPillButton ButtonTestConnection;
        private Label LabelStatus;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonModuleHelp;
        private PrineZo.UI.RockPillButton ButtonCreateDatabase;
        private PrineZo.UI.RockPillButton ButtonSave;
        private PrineZo.UI.RockPillButton ButtonClose;

        /// <summary>
        /// Holds whatever CopyToViewModel last copied from the boxes; Save, the make-active warning
        /// and database creation all read from here, and it also supplies the time-zone list.
        /// </summary>
        private readonly PrineZo.ViewModels.NewChurchWizardViewModel _viewModel = new();

        /// <summary>
        /// Builds the intro line at the top of the Church tab from the current church's name,
        /// falling back to a generic phrase when that name is null, empty or whitespace.
        /// </summary>
        private static string ActiveChurchStaysIntro()
        {
            var active = ChurchTenantService.Instance.ChurchNameOrDefault;
            if (string.IsNullOrWhiteSpace(active))
            {
                active = "The church already in use";
            }

            // The resource string is a composite format with one placeholder, filled using the
            // user's culture.
            return string.Format(
                CultureInfo.CurrentCulture,
                Strings.NewChurchWizard_ActiveStays,
                active);
        }

        /// <summary>
        /// Wiring runs after InitializeComponent so the helpers see the finished control tree; the
        /// time zones are loaded before SelectDefaultTimeZone needs them, and the designer's title
        /// text is then replaced by the formatted intro.
        /// </summary>
        public FormNewChurchWizard()
        {
            InitializeComponent();
            PrineZo.UI.LorleVelToolTips.Attach(this);
            PrineZo.UI.RockMnemonic.Apply(this);
            FieldHelpButtons.Attach(this);

            // The items are TimeZoneInfo objects, not strings, so the list shows each zone's
            // display text while CopyToViewModel can read the Id back from the selected object.
            foreach (TimeZoneInfo zone in _viewModel.TimeZones)
            {
                ComboBoxTimeZone.Items.Add(zone);
            }

            SelectDefaultTimeZone();
            LabelTitle.Text = ActiveChurchStaysIntro();
            // Starts keyboard focus in the church name box, not in the first control in tab order.
            ActiveControl = TextBoxChurchName;
        }

        private void ShowDatabaseTabForScreenshot_Click(object? sender, EventArgs e)
        {
            TabsChurch.SelectedTab = TabPageDatabase;
        }

        /// <summary>
        /// Save path: copy fields, confirm any make-active warning, save, then show the result both
        /// in the status line and in a message box.
        /// </summary>
        private void Save_Click(object? sender, EventArgs e)
        {
            CopyToViewModel();

            // An empty warning skips the prompt; any answer but Yes, including closing the box,
            // cancels the save with nothing changed.
            string warning = _viewModel.MakeActiveWarning();
            if (warning.Length > 0 && OwnedDialog.ShowMessage(
                this,
                warning,
                "New Church",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            ChurchProfileSaveResult result = _viewModel.Save();
            LabelStatus.Text = result.Message;
            // A failed save uses the warning icon; its message text comes entirely from the view
            // model.
            OwnedDialog.ShowMessage(
                this,
                result.Message,
                "New Church",
                MessageBoxButtons.OK,
                result.Succeeded ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Same copy-and-warn start as Save, then two more gates before anything is created: the
        /// server and database pair must not be the built-in church's, and the user must accept the
        /// view model's confirmation text.
        /// </summary>
        private void CreateDatabase_Click(object? sender, EventArgs e)
        {
            CopyToViewModel();

            string warning = _viewModel.MakeActiveWarning();
            if (warning.Length > 0 && OwnedDialog.ShowMessage(
                this,
                warning,
                "New Church",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            // Checked before the confirmation prompt, so a built-in pair is refused without asking
            // the user anything.
            if (ChurchTenantService.IsBuiltInDatabase(
                _viewModel.DatabaseServer,
                _viewModel.DatabaseName))
            {
                LabelStatus.Text = "That server and database belong to the built-in church. Choose a different database name.";
                OwnedDialog.ShowMessage(
                    this,
                    LabelStatus.Text,
                    "Create Empty Database",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);

                return;
            }

            // Only an explicit Yes goes on to create the database; No or closing the box returns
            // silently.
            DialogResult answer = OwnedDialog.ShowMessage(
                this,
                _viewModel.EmptyDatabaseConfirmation(),
                "Create Empty Database",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning);
            if (answer != DialogResult.Yes)
            {
                return;
            }

            EmptyDatabaseResult result = _viewModel.CreateEmptyDatabase();
            LabelStatus.Text = result.Message;
            OwnedDialog.ShowMessage(
                this,
                result.Message,
                "Create Empty Database",
                MessageBoxButtons.OK,
                result.Succeeded ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Async handler for the local database. Each await hands control back to the message loop,
        /// so the _busy check is what stops a second click from starting a parallel run. Order:
        /// reuse a saved local secret that opens, otherwise offer an existing server, otherwise
        /// launch the elevated helper, then apply or report its result.
        /// </summary>
        private async void InstallLocalDatabase_Click(object? sender, EventArgs e)
        {
            if (_busy)
            {
                return;
            }

            _busy = true;
            SetBusy(true);

            try
            {
                LabelStatus.Text = "Checking for a database already on this PC.";
                // Settings are refreshed before SecretPath is read here, and again before the
                // second read after the helper.
                LocalDatabaseSettings.Refresh();

                // The secret read and the open test run on pool threads, so the dialog keeps
                // painting while a slow server times out.
                LocalDatabaseSecret? saved = await Task.Run(
                    () => LocalDatabaseSecrets.Read(LocalDatabaseSettings.SecretPath));
                bool reuse = false;
                if (saved != null)
                {
                    reuse = await Task.Run(() => LocalDatabaseStartup.CanOpen(saved.ToConnectionString()));
                }

                // When a saved database opens, this path always returns: Yes fills the boxes, No
                // leaves them untouched. Either way no helper is launched, and finally clears the
                // busy state.
                if (reuse && saved != null)
                {
                    // Buttons are re-enabled before the question, but _busy stays true until
                    // finally runs.
                    SetBusy(false);
                    DialogResult answer = OwnedDialog.ShowMessage(
                        this,
                        "A database is already on this PC. Use it for this church without installing again?",
                        "New Church",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);
                    if (answer == DialogResult.Yes)
                    {
                        ApplyLocalSecret(saved);
                        LabelStatus.Text = "The MySQL fields are filled from the database on this PC. You can still type a different server.";
                    }

                    return;
                }

                bool hasLocalService = await Task.Run(LocalDatabaseStartup.HasLocalDatabaseService);
                if (hasLocalService)
                {
                    SetBusy(false);
                    DialogResult serviceAnswer = OwnedDialog.ShowMessage(
                        this,
                        "A database server is already on this PC. LorleVel™ will use it and will not install another copy. Windows will ask for permission once. Continue?",
                        "New Church",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);
                    // Declining stops here with a hint to type the details by hand; nothing is
                    // installed.
                    if (serviceAnswer != DialogResult.Yes)
                    {
                        LabelStatus.Text = "Type the MySQL server, database, user, and password this church already has.";
                        return;
                    }

                    // Buttons are disabled again because the helper launch that follows can take
                    // minutes.
                    SetBusy(true);
                }

                LabelStatus.Text = hasLocalService
                    ? "Windows will ask for permission once. LorleVel™ will use the database server already on this PC."
                    : "Windows will ask for permission once. LorleVel™ will download and install the database. This can take a few minutes.";

                // Starts from exit code 4 and its message, so an exception from the launch ends in
                // the same warning as a helper that returned 4.
                int exitCode = 4;
                string resultText = LocalDatabaseChoice.MessageForExitCode(exitCode);
                try
                {
                    LocalDatabaseStartup.HelperLaunchResult result =
                        await Task.Run(LocalDatabaseStartup.LaunchElevatedHelper);
                    exitCode = result.ExitCode;
                    resultText = result.StatusText;
                }
                catch (Exception)
                {
                    exitCode = 4;
                    resultText = LocalDatabaseChoice.MessageForExitCode(exitCode);
                }

                LocalDatabaseSettings.Refresh();

                // Exit code 0 alone is not enough: if the secret is missing or yields an empty
                // connection string, control falls through to the warning with the helper's own
                // text.
                if (exitCode == 0)
                {
                    LocalDatabaseSecret? secret = LocalDatabaseSecrets.Read(LocalDatabaseSettings.SecretPath);
                    if (secret != null && secret.ToConnectionString().Length > 0)
                    {
                        ApplyLocalSecret(secret);
                        LabelStatus.Text = "The database on this PC is ready. The MySQL fields are filled in. You can still type a different server.";
                        OwnedDialog.ShowMessage(
                            this,
                            LabelStatus.Text,
                            "New Church",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                        return;
                    }
                }

                // For exit code 5 with an empty server box, the loopback address and the default
                // port 3306 are filled in and focus moves to the user box; the warning below is
                // still shown.
                if (exitCode == 5 &&
                    TextBoxDatabaseServer.Text.Trim().Length == 0)
                {
                    TextBoxDatabaseServer.Text = "127.0.0.1";
                    if (TextBoxDatabasePort.Text.Trim().Length == 0)
                    {
                        TextBoxDatabasePort.Text = "3306";
                    }

                    ActiveControl = TextBoxDatabaseUser;
                }

                LabelStatus.Text = resultText;
                OwnedDialog.ShowMessage(
                    this,
                    LabelStatus.Text,
                    "New Church",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            finally
            {
                _busy = false;
                SetBusy(false);
            }
        }

        private void ApplyLocalSecret(LocalDatabaseSecret secret)
        {
            string server = string.IsNullOrWhiteSpace(secret.Server) ? "127.0.0.1" : secret.Server.Trim();
            int port = secret.Port <= 0 ? 3306 : secret.Port;
            if (port != 3306)
            {
                server += ":" + port.ToString(CultureInfo.InvariantCulture);
            }

            TextBoxDatabaseServer.Text = server;
            TextBoxDatabaseName.Text = secret.Database ?? string.Empty;
            TextBoxDatabaseUser.Text = secret.User ?? string.Empty;
            TextBoxDatabasePassword.Text = secret.Password ?? string.Empty;
        }

        /// <summary>
        /// Only shows a hint and focuses the server box; the fields are left as they are.
        /// </summary>
        private void ButtonChurchServer_Click(object? sender, EventArgs e)
        {
            if (_busy)
            {
                return;
            }

            LabelStatus.Text = Strings.NewChurchWizard_OwnServerHint;
            ActiveControl = TextBoxDatabaseServer;
        }

        /// <summary>
        /// Hosted sign-up path. The placement file's text is saved first and put back on the cancel
        /// path and after a completed sign-up, and KeepCurrentDatabase asks the sign-up form not to
        /// switch the church in use.
        /// </summary>
        private void ButtonHostedDatabase_Click(object? sender, EventArgs e)
        {
            if (_busy)
            {
                return;
            }

            DialogResult answer = OwnedDialog.ShowMessage(
                this,
                Strings.NewChurchWizard_HostedConfirm,
                Strings.ChooseDatabase_ButtonHosted_Text,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);
            // Declining shows the declined message and returns before _busy is set, so there is
            // nothing to undo.
            if (answer != DialogResult.Yes)
            {
                LabelStatus.Text = Strings.DatabaseSwitch_Declined;
                return;
            }

            string? savedPlacement = LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath);
            _busy = true;
            SetBusy(true);
            try
            {
                using FormHostedSignup form = new();
                form.KeepCurrentDatabase = true;
                if (OwnedDialog.ShowDialogInFront(this, form) != DialogResult.OK)
                {
                    HostedDatabaseMove.RestorePlacement(savedPlacement);
                    LabelStatus.Text = Strings.NewChurchWizard_HostedNotReady;
                    return;
                }

                // The hosted secret is read before the placement is restored; a missing secret or
                // a blank database name counts as not ready and fills nothing.
                HostedDatabaseSecret? hosted = HostedDatabaseSettings.Read();
                HostedDatabaseMove.RestorePlacement(savedPlacement);
                if (hosted == null || string.IsNullOrWhiteSpace(hosted.Database))
                {
                    LabelStatus.Text = Strings.NewChurchWizard_HostedNotReady;
                    return;
                }

                ApplyHostedSecret(hosted);
                LabelStatus.Text = Strings.NewChurchWizard_HostedFilled;
                OwnedDialog.ShowMessage(
                    this,
                    LabelStatus.Text,
                    "New Church",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
            finally
            {
                _busy = false;
                SetBusy(false);
            }
        }

        /// <summary>
        /// Unlike ApplyLocalSecret, this writes the port to its own box, with 0 or a negative value
        /// shown as 3306; ServerText joins server and port again when the fields are copied.
        /// </summary>
        private void ApplyHostedSecret(HostedDatabaseSecret secret)
        {
            int port = secret.Port <= 0 ? 3306 : secret.Port;
            TextBoxDatabaseServer.Text = secret.Server ?? string.Empty;
            TextBoxDatabasePort.Text = port.ToString(CultureInfo.InvariantCulture);
            TextBoxDatabaseName.Text = secret.Database ?? string.Empty;
            TextBoxDatabaseUser.Text = secret.User ?? string.Empty;
            TextBoxDatabasePassword.Text = secret.Password ?? string.Empty;
        }

        /// <summary>
        /// Disables the three source buttons, Save, Create Empty Database and Close together.
        /// Called with true at the start of a long action and with false in its finally block.
        /// </summary>
        private void SetBusy(bool busy)
        {
            ButtonInstallLocalDatabase.Enabled = !busy;
            ButtonChurchServer.Enabled = !busy;
            ButtonHostedDatabase.Enabled = !busy;
            ButtonSave.Enabled = !busy;
            ButtonCreateDatabase.Enabled = !busy;
            ButtonClose.Enabled = !busy;
        }

        /// <summary>
        /// The two trailing nulls are passed as given.
        /// </summary>
        private void ButtonModuleHelp_Click(object? sender, EventArgs e)
        {
            PrineZo.HelpForms.FormGeneralHelp.Show(
                this,
                "New Church Help",
                HelpText,
                "New Church",
                null,
                null);
        }

        /// <summary>
        /// Must run before any view-model call. When no time zone is selected, TimeZoneId becomes
        /// an empty string, and the server value already carries any non-default port.
        /// </summary>
        private void CopyToViewModel()
        {
            _viewModel.ChurchName = TextBoxChurchName.Text;
            _viewModel.ShortName = TextBoxShortName.Text;
            _viewModel.TimeZoneId = (ComboBoxTimeZone.SelectedItem as TimeZoneInfo)?.Id ?? string.Empty;
            _viewModel.CampusesText = TextBoxCampuses.Text;
            _viewModel.AdminUserName = TextBoxAdminUser.Text;
            _viewModel.AdminPassword = TextBoxAdminPassword.Text;
            _viewModel.ConfirmPassword = TextBoxConfirmPassword.Text;
            _viewModel.DatabaseServer = ServerText();
            _viewModel.DatabaseName = TextBoxDatabaseName.Text;
            _viewModel.DatabaseUser = TextBoxDatabaseUser.Text;
            _viewModel.DatabasePassword = TextBoxDatabasePassword.Text;
            _viewModel.MakeActive = CheckBoxMakeActive.Checked;
        }

        /// <summary>
        /// Combines the server and port boxes into one value. Examples: "dbhost" with "3307" gives
        /// "dbhost:3307"; with "3306" or an empty port it gives "dbhost"; "dbhost:3310" is returned
        /// unchanged whatever the port box holds.
        /// </summary>
        private string ServerText()
        {
            string host = TextBoxDatabaseServer.Text.Trim();
            string port = TextBoxDatabasePort.Text.Trim();
            if (port.Length == 0 || port == "3306" || host.Contains(':'))
            {
                return host;
            }

            return host + ":" + port;
        }

        /// <summary>
        /// Reads the boxes directly, without CopyToViewModel, and opens the connection on the UI
        /// thread. A null from TryOpen means success; otherwise the error text is shown in the
        /// status line and the message box.
        /// </summary>
        private void TestConnection_Click(object? sender, EventArgs e)
        {
            string connection = ChurchTenantService.BuildConnectionString(
                ServerText(),
                TextBoxDatabaseName.Text,
                TextBoxDatabaseUser.Text,
                TextBoxDatabasePassword.Text);
            string? error = DatabaseConnectionProbe.TryOpen(connection);
            string message = error ?? "LorleVel™ opened that database.";
            LabelStatus.Text = message;
            OwnedDialog.ShowMessage(this, message, "New Church", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Selects "Eastern Standard Time" by its Windows zone Id. If that Id is not in the list,
        /// the first item is selected instead; with an empty list nothing is selected and
        /// CopyToViewModel sends an empty Id.
        /// </summary>
        private void SelectDefaultTimeZone()
        {
            for (int i = 0; i < ComboBoxTimeZone.Items.Count; i++)
            {
                if (ComboBoxTimeZone.Items[i] is TimeZoneInfo zone && zone.Id == "Eastern Standard Time")
                {
                    ComboBoxTimeZone.SelectedIndex = i;
                    return;
                }
            }

            if (ComboBoxTimeZone.Items.Count > 0)
            {
                ComboBoxTimeZone.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Standard form disposal: the container's components are released only on an explicit
        /// dispose, and the base form always disposes its own controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the fixed 900 by 700 layout. Docked controls are laid out from the last added
        /// back to the first. That order puts the header at the top and the bottom bar at the
        /// bottom, with the body filling the space between. Inside the body the status label sits
        /// lowest, the make-active panel above it, and the tabs fill the rest. Enter triggers Save,
        /// and Escape or Close ends the dialog with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new Label();
            this.LabelPageTitle = new Label();
            this.PanelBody = new Panel();
            this.TabsChurch = new PrineZo.UI.RockTabControl();
            this.TabPageChurch = new TabPage();
            this.CardChurch = new PrineZo.UI.RockCardPanel();
            this.LabelTitle = new Label();
            this.LabelChurchName = new Label();
            this.TextBoxChurchName = new TextBox();
            this.LabelShortName = new Label();
            this.TextBoxShortName = new TextBox();
            this.LabelTimeZone = new Label();
            this.ComboBoxTimeZone = new ComboBox();
            this.LabelCampuses = new Label();
            this.TextBoxCampuses = new TextBox();
            this.LabelAdminUser = new Label();
            this.TextBoxAdminUser = new TextBox();
            this.LabelAdminPassword = new Label();
            this.TextBoxAdminPassword = new TextBox();
            this.LabelConfirmPassword = new Label();
            this.TextBoxConfirmPassword = new TextBox();
            this.PanelActive = new Panel();
            this.CheckBoxMakeActive = new PrineZo.UI.RockToggle();
            this.TabPageDatabase = new TabPage();
            this.CardDatabase = new PrineZo.UI.RockCardPanel();
            this.LabelDatabase = new Label();
            this.ButtonInstallLocalDatabase = new PrineZo.UI.RockPillButton();
            this.ButtonChurchServer = new PrineZo.UI.RockPillButton();
            this.ButtonHostedDatabase = new PrineZo.UI.RockPillButton();
            this.LabelDatabaseServer = new Label();
            this.TextBoxDatabaseServer = new TextBox();
            this.LabelDatabasePort = new Label();
            this.TextBoxDatabasePort = new TextBox();
            this.LabelDatabaseName = new Label();
            this.TextBoxDatabaseName = new TextBox();
            this.LabelDatabaseUser = new Label();
            this.TextBoxDatabaseUser = new TextBox();
            this.LabelDatabasePassword = new Label();
            this.TextBoxDatabasePassword = new TextBox();
            this.ButtonTestConnection = new PrineZo.UI.RockPillButton();
            this.LabelStatus = new Label();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.ButtonCreateDatabase = new PrineZo.UI.RockPillButton();
            this.ButtonModuleHelp = new PrineZo.UI.RockPillButton();
            this.ButtonClose = new PrineZo.UI.RockPillButton();
            this.ButtonSave = new PrineZo.UI.RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.TabsChurch.SuspendLayout();
            this.TabPageChurch.SuspendLayout();
            this.CardChurch.SuspendLayout();
            this.TabPageDatabase.SuspendLayout();
            this.CardDatabase.SuspendLayout();
            this.PanelActive.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            //
            // RockHeaderBar
            //
            this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = DockStyle.Top;
            this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockHeaderBar.Location = new Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new Size(900, 64);
            this.RockHeaderBar.TabIndex = 0;
            //
            // LabelBrand
            //
            this.LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelBrand.Location = new Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new Size(180, 32);
            this.LabelBrand.TabIndex = 0;
            this.LabelBrand.Text = Strings.NewChurchWizard_LabelBrand_Text;
            this.LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            this.LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            this.LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.LabelPageTitle.Location = new Point(400, 12);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new Size(480, 40);
            this.LabelPageTitle.TabIndex = 1;
            this.LabelPageTitle.Text = Strings.NewChurchWizard_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Controls.Add(this.TabsChurch);
            this.PanelBody.Controls.Add(this.PanelActive);
            this.PanelBody.Controls.Add(this.LabelStatus);
            this.PanelBody.Dock = DockStyle.Fill;
            this.PanelBody.Location = new Point(0, 64);
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.Size = new Size(900, 564);
            this.PanelBody.TabIndex = 1;
            //
            // TabsChurch
            //
            this.TabsChurch.Controls.Add(this.TabPageChurch);
            this.TabsChurch.Controls.Add(this.TabPageDatabase);
            this.TabsChurch.Dock = DockStyle.Fill;
            this.TabsChurch.Location = new Point(0, 0);
            this.TabsChurch.Name = "TabsChurch";
            this.TabsChurch.ItemSize = new Size(168, 36);
            this.TabsChurch.SelectedIndex = 0;
            this.TabsChurch.Size = new Size(900, 472);
            this.TabsChurch.TabIndex = 0;
            //
            // TabPageChurch
            //
            this.TabPageChurch.BackColor = PrineZo.UI.RockTheme.Page;
            this.TabPageChurch.AutoScroll = false;
            this.TabPageChurch.Controls.Add(this.CardChurch);
            this.TabPageChurch.Location = new Point(4, 40);
            this.TabPageChurch.Name = "TabPageChurch";
            this.TabPageChurch.Size = new Size(892, 428);
            this.TabPageChurch.TabIndex = 0;
            this.TabPageChurch.Text = Strings.NewChurchWizard_TabPageChurch_Text;
            //
            // CardChurch
            //
            this.CardChurch.BackColor = PrineZo.UI.RockTheme.Card;
            this.CardChurch.Controls.Add(this.LabelTitle);
            this.CardChurch.Controls.Add(this.LabelChurchName);
            this.CardChurch.Controls.Add(this.TextBoxChurchName);
            this.CardChurch.Controls.Add(this.LabelShortName);
            this.CardChurch.Controls.Add(this.TextBoxShortName);
            this.CardChurch.Controls.Add(this.LabelTimeZone);
            this.CardChurch.Controls.Add(this.ComboBoxTimeZone);
            this.CardChurch.Controls.Add(this.LabelCampuses);
            this.CardChurch.Controls.Add(this.TextBoxCampuses);
            this.CardChurch.Controls.Add(this.LabelAdminUser);
            this.CardChurch.Controls.Add(this.TextBoxAdminUser);
            this.CardChurch.Controls.Add(this.LabelAdminPassword);
            this.CardChurch.Controls.Add(this.TextBoxAdminPassword);
            this.CardChurch.Controls.Add(this.LabelConfirmPassword);
            this.CardChurch.Controls.Add(this.TextBoxConfirmPassword);
            this.CardChurch.Dock = DockStyle.Fill;
            this.CardChurch.Location = new Point(0, 0);
            this.CardChurch.Name = "CardChurch";
            this.CardChurch.Size = new Size(892, 428);
            this.CardChurch.TabIndex = 0;
            //
            // LabelTitle
            //
            this.LabelTitle.BackColor = PrineZo.UI.RockTheme.Card;
            this.LabelTitle.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelTitle.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelTitle.Location = new Point(16, 8);
            this.LabelTitle.Name = "LabelTitle";
            this.LabelTitle.Size = new Size(860, 72);
            this.LabelTitle.TabIndex = 0;
            this.LabelTitle.Text = Strings.NewChurchWizard_LabelTitle_Text;
            //
            // LabelChurchName
            //
            this.LabelChurchName.BackColor = PrineZo.UI.RockTheme.Card;
            this.LabelChurchName.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelChurchName.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelChurchName.Location = new Point(16, 88);
            this.LabelChurchName.Name = "LabelChurchName";
            this.LabelChurchName.Size = new Size(420, 28);
            this.LabelChurchName.TabIndex = 1;
            this.LabelChurchName.Text = Strings.NewChurchWizard_LabelChurchName_Text;
            this.LabelChurchName.TextAlign = ContentAlignment.MiddleLeft;
            //
            // TextBoxChurchName
            //
            this.TextBoxChurchName.BackColor = Color.White;
            this.TextBoxChurchName.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TextBoxChurchName.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextBoxChurchName.Location = new Point(16, 116);
            this.TextBoxChurchName.Name = "TextBoxChurchName";
            this.TextBoxChurchName.Size = new Size(420, 29);
            this.TextBoxChurchName.TabIndex = 2;
            //
            // LabelShortName
            //
            this.LabelShortName.BackColor = PrineZo.UI.RockTheme.Card;
            this.LabelShortName.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelShortName.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelShortName.Location = new Point(16, 161);
            this.LabelShortName.Name = "LabelShortName";
            this.LabelShortName.Size = new Size(420, 28);
            this.LabelShortName.TabIndex = 3;
            this.LabelShortName.Text = Strings.NewChurchWizard_LabelShortName_Text;
            this.LabelShortName.TextAlign = ContentAlignment.MiddleLeft;
            //
            // TextBoxShortName
            //
            this.TextBoxShortName.BackColor = Color.White;
            this.TextBoxShortName.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TextBoxShortName.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextBoxShortName.Location = new Point(16, 189);
            this.TextBoxShortName.Name = "TextBoxShortName";
            this.TextBoxShortName.Size = new Size(420, 29);
            this.TextBoxShortName.TabIndex = 4;
            //
            // LabelTimeZone
            //
            this.LabelTimeZone.BackColor = PrineZo.UI.RockTheme.Card;
            this.LabelTimeZone.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelTimeZone.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelTimeZone.Location = new Point(16, 234);
            this.LabelTimeZone.Name = "LabelTimeZone";
            this.LabelTimeZone.Size = new Size(420, 28);
            this.LabelTimeZone.TabIndex = 5;
            this.LabelTimeZone.Text = Strings.NewChurchWizard_LabelTimeZone_Text;
            this.LabelTimeZone.TextAlign = ContentAlignment.MiddleLeft;
            //
            // ComboBoxTimeZone
            //
            this.ComboBoxTimeZone.BackColor = Color.White;
            this.ComboBoxTimeZone.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ComboBoxTimeZone.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ComboBoxTimeZone.ForeColor = PrineZo.UI.RockTheme.Label;
            this.ComboBoxTimeZone.Location = new Point(16, 262);
            this.ComboBoxTimeZone.Name = "ComboBoxTimeZone";
            this.ComboBoxTimeZone.Size = new Size(420, 29);
            this.ComboBoxTimeZone.TabIndex = 6;
            //
            // LabelCampuses
            //
            this.LabelCampuses.BackColor = PrineZo.UI.RockTheme.Card;
            this.LabelCampuses.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelCampuses.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelCampuses.Location = new Point(16, 307);
            this.LabelCampuses.Name = "LabelCampuses";
            this.LabelCampuses.Size = new Size(420, 28);
            this.LabelCampuses.TabIndex = 7;
            this.LabelCampuses.Text = Strings.NewChurchWizard_LabelCampuses_Text;
            this.LabelCampuses.TextAlign = ContentAlignment.MiddleLeft;
            //
            // TextBoxCampuses
            //
            this.TextBoxCampuses.BackColor = Color.White;
            this.TextBoxCampuses.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TextBoxCampuses.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextBoxCampuses.Location = new Point(16, 335);
            this.TextBoxCampuses.Multiline = true;
            this.TextBoxCampuses.Name = "TextBoxCampuses";
            this.TextBoxCampuses.ScrollBars = ScrollBars.None;
            this.TextBoxCampuses.Size = new Size(420, 80);
            this.TextBoxCampuses.TabIndex = 8;
            //
            // LabelAdminUser
            //
            this.LabelAdminUser.BackColor = PrineZo.UI.RockTheme.Card;
            this.LabelAdminUser.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelAdminUser.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelAdminUser.Location = new Point(456, 88);
            this.LabelAdminUser.Name = "LabelAdminUser";
            this.LabelAdminUser.Size = new Size(420, 28);
            this.LabelAdminUser.TabIndex = 9;
            this.LabelAdminUser.Text = Strings.NewChurchWizard_LabelAdminUser_Text;
            this.LabelAdminUser.TextAlign = ContentAlignment.MiddleLeft;
            //
            // TextBoxAdminUser
            //
            this.TextBoxAdminUser.BackColor = Color.White;
            this.TextBoxAdminUser.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TextBoxAdminUser.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextBoxAdminUser.Location = new Point(456, 116);
            this.TextBoxAdminUser.Name = "TextBoxAdminUser";
            this.TextBoxAdminUser.Size = new Size(420, 29);
            this.TextBoxAdminUser.TabIndex = 10;
            //
            // LabelAdminPassword
            //
            this.LabelAdminPassword.BackColor = PrineZo.UI.RockTheme.Card;
            this.LabelAdminPassword.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelAdminPassword.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelAdminPassword.Location = new Point(456, 161);
            this.LabelAdminPassword.Name = "LabelAdminPassword";
            this.LabelAdminPassword.Size = new Size(420, 28);
            this.LabelAdminPassword.TabIndex = 11;
            this.LabelAdminPassword.Text = Strings.NewChurchWizard_LabelAdminPassword_Text;
            this.LabelAdminPassword.TextAlign = ContentAlignment.MiddleLeft;
            //
            // TextBoxAdminPassword
            //
            this.TextBoxAdminPassword.BackColor = Color.White;
            this.TextBoxAdminPassword.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TextBoxAdminPassword.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextBoxAdminPassword.Location = new Point(456, 189);
            this.TextBoxAdminPassword.Name = "TextBoxAdminPassword";
            this.TextBoxAdminPassword.Size = new Size(420, 29);
            this.TextBoxAdminPassword.TabIndex = 12;
            this.TextBoxAdminPassword.UseSystemPasswordChar = true;
            //
            // LabelConfirmPassword
            //
            this.LabelConfirmPassword.BackColor = PrineZo.UI.RockTheme.Card;
            this.LabelConfirmPassword.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelConfirmPassword.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelConfirmPassword.Location = new Point(456, 234);
            this.LabelConfirmPassword.Name = "LabelConfirmPassword";
            this.LabelConfirmPassword.Size = new Size(420, 28);
            this.LabelConfirmPassword.TabIndex = 13;
            this.LabelConfirmPassword.Text = Strings.NewChurchWizard_LabelConfirmPassword_Text;
            this.LabelConfirmPassword.TextAlign = ContentAlignment.MiddleLeft;
            //
            // TextBoxConfirmPassword
            //
            this.TextBoxConfirmPassword.BackColor = Color.White;
            this.TextBoxConfirmPassword.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TextBoxConfirmPassword.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextBoxConfirmPassword.Location = new Point(456, 262);
            this.TextBoxConfirmPassword.Name = "TextBoxConfirmPassword";
            this.TextBoxConfirmPassword.Size = new Size(420, 29);
            this.TextBoxConfirmPassword.TabIndex = 14;
            this.TextBoxConfirmPassword.UseSystemPasswordChar = true;
            //
            // PanelActive
            //
            this.PanelActive.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelActive.Controls.Add(this.CheckBoxMakeActive);
            this.PanelActive.Dock = DockStyle.Bottom;
            this.PanelActive.Location = new Point(0, 472);
            this.PanelActive.Name = "PanelActive";
            this.PanelActive.Size = new Size(900, 52);
            this.PanelActive.TabIndex = 2;
            //
            // CheckBoxMakeActive
            //
            this.CheckBoxMakeActive.BackColor = PrineZo.UI.RockTheme.Page;
            this.CheckBoxMakeActive.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.CheckBoxMakeActive.ForeColor = PrineZo.UI.RockTheme.Label;
            this.CheckBoxMakeActive.Location = new Point(16, 8);
            this.CheckBoxMakeActive.Name = "CheckBoxMakeActive";
            this.CheckBoxMakeActive.Size = new Size(860, 40);
            this.CheckBoxMakeActive.TabIndex = 0;
            this.CheckBoxMakeActive.Text = Strings.NewChurchWizard_CheckBoxMakeActive_Text;
            //
            // TabPageDatabase
            //
            this.TabPageDatabase.AutoScroll = false;
            this.TabPageDatabase.BackColor = PrineZo.UI.RockTheme.Page;
            this.TabPageDatabase.Controls.Add(this.CardDatabase);
            this.TabPageDatabase.Location = new Point(4, 40);
            this.TabPageDatabase.Name = "TabPageDatabase";
            this.TabPageDatabase.Size = new Size(892, 428);
            this.TabPageDatabase.TabIndex = 1;
            this.TabPageDatabase.Text = Strings.NewChurchWizard_TabPageDatabase_Text;
            //
            // CardDatabase
            //
            this.CardDatabase.BackColor = PrineZo.UI.RockTheme.Card;
            this.CardDatabase.Controls.Add(this.LabelDatabase);
            this.CardDatabase.Controls.Add(this.ButtonInstallLocalDatabase);
            this.CardDatabase.Controls.Add(this.ButtonChurchServer);
            this.CardDatabase.Controls.Add(this.ButtonHostedDatabase);
            this.CardDatabase.Controls.Add(this.LabelDatabaseServer);
            this.CardDatabase.Controls.Add(this.TextBoxDatabaseServer);
            this.CardDatabase.Controls.Add(this.LabelDatabasePort);
            this.CardDatabase.Controls.Add(this.TextBoxDatabasePort);
            this.CardDatabase.Controls.Add(this.LabelDatabaseName);
            this.CardDatabase.Controls.Add(this.TextBoxDatabaseName);
            this.CardDatabase.Controls.Add(this.LabelDatabaseUser);
            this.CardDatabase.Controls.Add(this.TextBoxDatabaseUser);
            this.CardDatabase.Controls.Add(this.LabelDatabasePassword);
            this.CardDatabase.Controls.Add(this.TextBoxDatabasePassword);
            this.CardDatabase.Controls.Add(this.ButtonTestConnection);
            this.CardDatabase.Dock = DockStyle.Fill;
            this.CardDatabase.Location = new Point(0, 0);
            this.CardDatabase.Name = "CardDatabase";
            this.CardDatabase.Size = new Size(892, 428);
            this.CardDatabase.TabIndex = 0;
            //
            // LabelDatabase
            //
            this.LabelDatabase.BackColor = PrineZo.UI.RockTheme.Card;
            this.LabelDatabase.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelDatabase.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelDatabase.Location = new Point(16, 16);
            this.LabelDatabase.Name = "LabelDatabase";
            this.LabelDatabase.Size = new Size(440, 28);
            this.LabelDatabase.TabIndex = 0;
            this.LabelDatabase.Text = Strings.NewChurchWizard_LabelDatabase_Text;
            this.LabelDatabase.Visible = false;
            //
            // ButtonInstallLocalDatabase
            //
            this.ButtonInstallLocalDatabase.BackColor = PrineZo.UI.RockTheme.Card;
            this.ButtonInstallLocalDatabase.CenterText = true;
            this.ButtonInstallLocalDatabase.FlatStyle = FlatStyle.Flat;
            this.ButtonInstallLocalDatabase.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonInstallLocalDatabase.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonInstallLocalDatabase.IsLight = true;
            this.ButtonInstallLocalDatabase.Location = new Point(16, 16);
            this.ButtonInstallLocalDatabase.Name = "ButtonInstallLocalDatabase";
            this.ButtonInstallLocalDatabase.Size = new Size(200, 40);
            this.ButtonInstallLocalDatabase.TabIndex = 1;
            this.ButtonInstallLocalDatabase.Text = Strings.ChooseDatabase_ButtonInstall_Text;
            this.ButtonInstallLocalDatabase.UseVisualStyleBackColor = false;
            this.ButtonInstallLocalDatabase.Click += new EventHandler(this.InstallLocalDatabase_Click);
            //
            // ButtonChurchServer
            //
            this.ButtonChurchServer.BackColor = PrineZo.UI.RockTheme.Card;
            this.ButtonChurchServer.CenterText = true;
            this.ButtonChurchServer.FlatStyle = FlatStyle.Flat;
            this.ButtonChurchServer.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonChurchServer.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonChurchServer.IsLight = true;
            this.ButtonChurchServer.Location = new Point(224, 16);
            this.ButtonChurchServer.Name = "ButtonChurchServer";
            this.ButtonChurchServer.Size = new Size(320, 40);
            this.ButtonChurchServer.TabIndex = 2;
            this.ButtonChurchServer.Text = Strings.ChooseDatabase_ButtonServer_Text;
            this.ButtonChurchServer.UseVisualStyleBackColor = false;
            this.ButtonChurchServer.Click += new EventHandler(this.ButtonChurchServer_Click);
            //
            // ButtonHostedDatabase
            //
            this.ButtonHostedDatabase.BackColor = PrineZo.UI.RockTheme.Card;
            this.ButtonHostedDatabase.CenterText = true;
            this.ButtonHostedDatabase.FlatStyle = FlatStyle.Flat;
            this.ButtonHostedDatabase.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonHostedDatabase.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonHostedDatabase.IsLight = true;
            this.ButtonHostedDatabase.Location = new Point(552, 16);
            this.ButtonHostedDatabase.Name = "ButtonHostedDatabase";
            this.ButtonHostedDatabase.Size = new Size(320, 40);
            this.ButtonHostedDatabase.TabIndex = 3;
            this.ButtonHostedDatabase.Text = Strings.ChooseDatabase_ButtonHosted_Text;
            this.ButtonHostedDatabase.UseVisualStyleBackColor = false;
            this.ButtonHostedDatabase.Click += new EventHandler(this.ButtonHostedDatabase_Click);
            //
            // LabelDatabaseServer
            //
            this.LabelDatabaseServer.BackColor = PrineZo.UI.RockTheme.Card;
            this.LabelDatabaseServer.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelDatabaseServer.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelDatabaseServer.Location = new Point(16, 72);
            this.LabelDatabaseServer.Name = "LabelDatabaseServer";
            this.LabelDatabaseServer.Size = new Size(220, 28);
            this.LabelDatabaseServer.TabIndex = 1;
            this.LabelDatabaseServer.Text = Strings.NewChurchWizard_LabelDatabaseServer_Text;
            this.LabelDatabaseServer.TextAlign = ContentAlignment.MiddleLeft;
            //
            // TextBoxDatabaseServer
            //
            this.TextBoxDatabaseServer.BackColor = Color.White;
            this.TextBoxDatabaseServer.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TextBoxDatabaseServer.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextBoxDatabaseServer.Location = new Point(250, 70);
            this.TextBoxDatabaseServer.Name = "TextBoxDatabaseServer";
            this.TextBoxDatabaseServer.Size = new Size(610, 29);
            this.TextBoxDatabaseServer.TabIndex = 2;
            //
            // LabelDatabasePort
            //
            this.LabelDatabasePort.BackColor = PrineZo.UI.RockTheme.Card;
            this.LabelDatabasePort.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelDatabasePort.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelDatabasePort.Location = new Point(16, 112);
            this.LabelDatabasePort.Name = "LabelDatabasePort";
            this.LabelDatabasePort.Size = new Size(220, 28);
            this.LabelDatabasePort.TabIndex = 3;
            this.LabelDatabasePort.Text = Strings.NewChurchWizard_LabelDatabasePort_Text;
            this.LabelDatabasePort.TextAlign = ContentAlignment.MiddleLeft;
            //
            // TextBoxDatabasePort
            //
            this.TextBoxDatabasePort.BackColor = Color.White;
            this.TextBoxDatabasePort.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TextBoxDatabasePort.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextBoxDatabasePort.Location = new Point(250, 110);
            this.TextBoxDatabasePort.Name = "TextBoxDatabasePort";
            this.TextBoxDatabasePort.Size = new Size(120, 29);
            this.TextBoxDatabasePort.TabIndex = 4;
            this.TextBoxDatabasePort.Text = "3306";
            //
            // LabelDatabaseName
            //
            this.LabelDatabaseName.BackColor = PrineZo.UI.RockTheme.Card;
            this.LabelDatabaseName.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelDatabaseName.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelDatabaseName.Location = new Point(16, 152);
            this.LabelDatabaseName.Name = "LabelDatabaseName";
            this.LabelDatabaseName.Size = new Size(220, 28);
            this.LabelDatabaseName.TabIndex = 3;
            this.LabelDatabaseName.Text = Strings.NewChurchWizard_LabelDatabaseName_Text;
            this.LabelDatabaseName.TextAlign = ContentAlignment.MiddleLeft;
            //
            // TextBoxDatabaseName
            //
            this.TextBoxDatabaseName.BackColor = Color.White;
            this.TextBoxDatabaseName.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TextBoxDatabaseName.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextBoxDatabaseName.Location = new Point(250, 150);
            this.TextBoxDatabaseName.Name = "TextBoxDatabaseName";
            this.TextBoxDatabaseName.Size = new Size(610, 29);
            this.TextBoxDatabaseName.TabIndex = 4;
            //
            // LabelDatabaseUser
            //
            this.LabelDatabaseUser.BackColor = PrineZo.UI.RockTheme.Card;
            this.LabelDatabaseUser.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelDatabaseUser.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelDatabaseUser.Location = new Point(16, 192);
            this.LabelDatabaseUser.Name = "LabelDatabaseUser";
            this.LabelDatabaseUser.Size = new Size(220, 28);
            this.LabelDatabaseUser.TabIndex = 5;
            this.LabelDatabaseUser.Text = Strings.NewChurchWizard_LabelDatabaseUser_Text;
            this.LabelDatabaseUser.TextAlign = ContentAlignment.MiddleLeft;
            //
            // TextBoxDatabaseUser
            //
            this.TextBoxDatabaseUser.BackColor = Color.White;
            this.TextBoxDatabaseUser.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TextBoxDatabaseUser.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextBoxDatabaseUser.Location = new Point(250, 190);
            this.TextBoxDatabaseUser.Name = "TextBoxDatabaseUser";
            this.TextBoxDatabaseUser.Size = new Size(610, 29);
            this.TextBoxDatabaseUser.TabIndex = 6;
            //
            // LabelDatabasePassword
            //
            this.LabelDatabasePassword.BackColor = PrineZo.UI.RockTheme.Card;
            this.LabelDatabasePassword.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelDatabasePassword.ForeColor = PrineZo.UI.RockTheme.Label;
            this.LabelDatabasePassword.Location = new Point(16, 232);
            this.LabelDatabasePassword.Name = "LabelDatabasePassword";
            this.LabelDatabasePassword.Size = new Size(220, 28);
            this.LabelDatabasePassword.TabIndex = 7;
            this.LabelDatabasePassword.Text = Strings.NewChurchWizard_LabelDatabasePassword_Text;
            this.LabelDatabasePassword.TextAlign = ContentAlignment.MiddleLeft;
            //
            // TextBoxDatabasePassword
            //
            this.TextBoxDatabasePassword.BackColor = Color.White;
            this.TextBoxDatabasePassword.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.TextBoxDatabasePassword.ForeColor = PrineZo.UI.RockTheme.Label;
            this.TextBoxDatabasePassword.Location = new Point(250, 230);
            this.TextBoxDatabasePassword.Name = "TextBoxDatabasePassword";
            this.TextBoxDatabasePassword.Size = new Size(610, 29);
            this.TextBoxDatabasePassword.TabIndex = 8;
            this.TextBoxDatabasePassword.UseSystemPasswordChar = true;
            //
            // ButtonTestConnection
            //
            this.ButtonTestConnection.BackColor = PrineZo.UI.RockTheme.Card;
            this.ButtonTestConnection.CenterText = true;
            this.ButtonTestConnection.FlatStyle = FlatStyle.Flat;
            this.ButtonTestConnection.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonTestConnection.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonTestConnection.IsLight = true;
            this.ButtonTestConnection.Location = new Point(250, 276);
            this.ButtonTestConnection.Name = "ButtonTestConnection";
            this.ButtonTestConnection.Size = new Size(220, 40);
            this.ButtonTestConnection.TabIndex = 9;
            this.ButtonTestConnection.Text = Strings.NewChurchWizard_ButtonTestConnection_Text;
            this.ButtonTestConnection.UseVisualStyleBackColor = false;
            this.ButtonTestConnection.Click += new EventHandler(this.TestConnection_Click);
            //
            // LabelStatus
            //
            this.LabelStatus.BackColor = PrineZo.UI.RockTheme.Page;
            this.LabelStatus.Dock = DockStyle.Bottom;
            this.LabelStatus.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.LabelStatus.ForeColor = PrineZo.UI.RockTheme.Danger;
            this.LabelStatus.Location = new Point(0, 524);
            this.LabelStatus.Name = "LabelStatus";
            this.LabelStatus.Padding = new Padding(16, 4, 16, 4);
            this.LabelStatus.Size = new Size(900, 40);
            this.LabelStatus.TabIndex = 1;
            //
            // RockBottomBar
            //
            this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonModuleHelp);
            this.RockBottomBar.Controls.Add(this.ButtonCreateDatabase);
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.RockBottomBar.Controls.Add(this.ButtonSave);
            this.RockBottomBar.Dock = DockStyle.Bottom;
            this.RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockBottomBar.Location = new Point(0, 628);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new Size(900, 72);
            this.RockBottomBar.TabIndex = 2;
            //
            // ButtonModuleHelp
            //
            this.ButtonModuleHelp.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonModuleHelp.CenterText = true;
            this.ButtonModuleHelp.FlatStyle = FlatStyle.Flat;
            this.ButtonModuleHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonModuleHelp.ForeColor = PrineZo.UI.RockTheme.Danger;
            this.ButtonModuleHelp.IsDanger = true;
            this.ButtonModuleHelp.Location = new Point(600, 12);
            this.ButtonModuleHelp.Name = "ButtonModuleHelp";
            this.ButtonModuleHelp.Size = new Size(120, 48);
            this.ButtonModuleHelp.TabIndex = 0;
            this.ButtonModuleHelp.Text = Strings.NewChurchWizard_ButtonModuleHelp_Text;
            this.ButtonModuleHelp.UseVisualStyleBackColor = false;
            this.ButtonModuleHelp.Click += new EventHandler(this.ButtonModuleHelp_Click);
            //
            // ButtonCreateDatabase
            //
            this.ButtonCreateDatabase.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonCreateDatabase.CenterText = true;
            this.ButtonCreateDatabase.FlatStyle = FlatStyle.Flat;
            this.ButtonCreateDatabase.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonCreateDatabase.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonCreateDatabase.IsLight = true;
            this.ButtonCreateDatabase.Location = new Point(16, 12);
            this.ButtonCreateDatabase.Name = "ButtonCreateDatabase";
            this.ButtonCreateDatabase.Size = new Size(280, 48);
            this.ButtonCreateDatabase.TabIndex = 0;
            this.ButtonCreateDatabase.Text = Strings.NewChurchWizard_ButtonCreateDatabase_Text;
            this.ButtonCreateDatabase.UseVisualStyleBackColor = false;
            this.ButtonCreateDatabase.Click += new EventHandler(this.CreateDatabase_Click);
            //
            // ButtonClose
            //
            this.ButtonClose.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonClose.CenterText = true;
            this.ButtonClose.DialogResult = DialogResult.Cancel;
            this.ButtonClose.FlatStyle = FlatStyle.Flat;
            this.ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonClose.ForeColor = PrineZo.UI.RockTheme.Header;
            this.ButtonClose.IsLight = true;
            this.ButtonClose.Location = new Point(728, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new Size(160, 48);
            this.ButtonClose.TabIndex = 1;
            this.ButtonClose.Text = Strings.NewChurchWizard_ButtonClose_Text;
            this.ButtonClose.UseVisualStyleBackColor = false;
            //
            // ButtonSave
            //
            this.ButtonSave.BackColor = PrineZo.UI.RockTheme.Header;
            this.ButtonSave.CenterText = true;
            this.ButtonSave.FlatStyle = FlatStyle.Flat;
            this.ButtonSave.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ButtonSave.ForeColor = Color.White;
            this.ButtonSave.IsPrimary = true;
            this.ButtonSave.Location = new Point(308, 12);
            this.ButtonSave.Name = "ButtonSave";
            this.ButtonSave.Size = new Size(200, 48);
            this.ButtonSave.TabIndex = 2;
            this.ButtonSave.Text = Strings.NewChurchWizard_ButtonSave_Text;
            this.ButtonSave.UseVisualStyleBackColor = false;
            this.ButtonSave.Click += new EventHandler(this.Save_Click);
            //
            // FormNewChurchWizard
            //
            this.AcceptButton = this.ButtonSave;
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = PrineZo.UI.RockTheme.Page;
            this.CancelButton = this.ButtonClose;
            this.ClientSize = new Size(900, 700);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormNewChurchWizard";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Strings.NewChurchWizard_Form_Text;
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.PanelActive.ResumeLayout(false);
            this.TabsChurch.ResumeLayout(false);
            this.TabPageChurch.ResumeLayout(false);
            this.CardChurch.ResumeLayout(false);
            this.CardChurch.PerformLayout();
            this.TabPageDatabase.ResumeLayout(false);
            this.CardDatabase.ResumeLayout(false);
            this.CardDatabase.PerformLayout();
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
