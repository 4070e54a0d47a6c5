/*
 * Builds and runs a setup dialog for one church's website copy sign-in. It has a header, a
 * scrolling body with three stacked cards (host choice, steps, sign-in) and a footer of buttons.
 * LoadSaved fills the controls from WebsiteSftpSettingsStore, then selects the saved host. Each
 * host change runs ShowHost, which rewrites the step text, shows or hides the sign-in and key
 * rows, and calls Fit to lay out the cards by hand. The Test button checks a connection on a
 * worker thread. Save checks the fields, writes the settings, then stores the password or keeps it
 * in memory, depending on the Remember toggle.
 */
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>The screen behind Website copy Setup. It asks what host the church uses, shows steps in plain words, tests the sign-in, then saves it.</summary>
public class FormWebsiteSetup : Form
{
    /// <summary>
    /// Every host radio, in creation order. SelectHost walks this list to check the one whose Tag
    /// matches a saved host id.
    /// </summary>
    private readonly List<RadioButton> _hosts = new();
    /// <summary>
    /// Rows that ShowHost hides for hosts without a sign-in, plus the tagged note row that shows
    /// only for those hosts.
    /// </summary>
    private readonly List<Control> _signInRows = new();
    /// <summary>
    /// The key-file row. ShowHost shows it from UsesKeyFile alone, apart from the sign-in rows.
    /// </summary>
    private readonly List<Control> _keyRows = new();
    /// <summary>
    /// Church whose settings and secrets are read and written. It is fixed at construction.
    /// </summary>
    private readonly int _churchId;
    /// <summary>
    /// Id of the checked host radio. It stays empty until a radio turns on, and
    /// WebsiteHostCatalog.Find on it decides each flow.
    /// </summary>
    private string _hostId = string.Empty;
    /// <summary>
    /// True only while LoadSaved fills controls. It stops a radio change from replacing the saved
    /// port with the catalog's suggested port.
    /// </summary>
    private bool _loading;
    private System.ComponentModel.IContainer? components;

    /// <summary>
    /// Scrolls when the cards stacked by Fit are taller or wider than the panel. Fit keeps the
    /// cards at least 640 wide.
    /// </summary>
    private readonly Panel PanelBody = new() { AutoScroll = true, Dock = DockStyle.Fill, BackColor = RockTheme.Page };

    /// <summary>
    /// The cards are not docked. Fit sets their bounds and the bounds of their rows.
    /// </summary>
    private readonly RockCardPanel CardHost = new();
    private readonly RockCardPanel CardSteps = new();
    private readonly RockCardPanel CardSignIn = new();
    /// <summary>
    /// The step title and body text are rewritten by ShowHost on every host change. The MaximumSize
    /// width makes long text wrap.
    /// </summary>
    private readonly Label LabelStepsTitle = new() { AutoSize = true, MaximumSize = new Size(860, 0) };
    private readonly Label LabelSteps = new() { AutoSize = true, MaximumSize = new Size(860, 0) };
    /// <summary>
    /// Shows the test result. ShowTest re-runs Fit because wrapped text can change this label's
    /// height.
    /// </summary>
    private readonly Label LabelTest = new() { AutoSize = true, MaximumSize = new Size(640, 0) };
    private readonly Label LabelStatus = new() { AutoSize = true, ForeColor = RockTheme.HeaderText };

    private readonly TextBox TextServer = new() { Name = "TextServer" };
    private readonly TextBox TextUser = new() { Name = "TextUser" };
    private readonly TextBox TextPassword = new() { Name = "TextPassword", UseSystemPasswordChar = true };
    private readonly TextBox TextKey = new() { Name = "TextKey" };
    /// <summary>
    /// Starts at 22, the usual SSH port. Assigning a value outside 1 to 65535 would throw, so every
    /// assignment below checks the range first.
    /// </summary>
    private readonly NumericUpDown NumericPort = new() { Name = "NumericPort", Minimum = 1, Maximum = 65535, Value = 22 };
    private readonly RockToggle ToggleRemember = new() { Name = "ToggleRemember", AutoSize = true };
    private readonly RockToggle TogglePlugin = new() { Name = "TogglePlugin", AutoSize = true };
    private readonly LinkLabel LinkHow = new() { Name = "LinkHow", AutoSize = true };

    private readonly RockPillButton ButtonKey = new() { Name = "ButtonKey" };
    private readonly RockPillButton ButtonTest = new() { Name = "ButtonTest" };
    private readonly RockPillButton ButtonBack = new() { Name = "ButtonBack" };
    private readonly RockPillButton ButtonNext = new() { Name = "ButtonNext" };
    private readonly RockPillButton ButtonHelp = new() { Name = "ButtonHelp" };
    private readonly RockPillButton ButtonClose = new() { Name = "ButtonClose" };
    private readonly RockPillButton ButtonShowPassword = new() { Name = "ButtonShowPassword" };
    /// <summary>
    /// The header and footer are both 72 high and docked. The body panel fills the space between
    /// them.
    /// </summary>
    private readonly RockHeaderBar Header = new() { Dock = DockStyle.Top, Height = 72 };
    private readonly RockBottomBar Footer = new() { Dock = DockStyle.Bottom, Height = 72 };

    /// <summary>Create a website-copy setup screen for the active church.</summary>
    public FormWebsiteSetup()
        : this(ChurchTenantService.Instance.ActiveTenantId) { }

    /// <summary>Create a setup screen for one saved church.</summary>
    public FormWebsiteSetup(int churchId) { _churchId = churchId; InitializeComponent(); BuildScreen(); LorleVelToolTips.Attach(this); RockMnemonic.Apply(this); SecretEye.Bind(this, new[] { ButtonShowPassword }); LoadSaved(); Resize += (_, _) => Fit(); Shown += (_, _) => { Fit(); KeepInsideWorkArea(); Fit(); }; }

    private void BuildScreen()
    {
        // This title replaces the Text set in InitializeComponent, because BuildScreen runs after
        // it.
        Text = Strings.Get("WebsiteSetup_ScreenTitle");
        Label brand = new() { AutoSize = true, Text = Strings.Get("WebsiteSetup_Brand"), ForeColor = RockTheme.HeaderText, Font = new Font("Segoe UI Semibold", 16F, FontStyle.Bold, GraphicsUnit.Point), Location = new Point(16, 18) };
        Label title = new() { AutoSize = true, Text = Strings.Get("WebsiteSetup_ScreenTitle"), ForeColor = RockTheme.HeaderText, Font = new Font("Segoe UI Semibold", 18F, FontStyle.Bold, GraphicsUnit.Point), Anchor = AnchorStyles.Top | AnchorStyles.Right };
        Header.Controls.Add(brand);
        Header.Controls.Add(title);
        // Keeps the title pinned 20 pixels from the header's right edge each time the header
        // resizes.
        Header.Resize += (_, _) => title.Location = new Point(Header.Width - title.PreferredSize.Width - 20, 18);
        // The status label sits in the footer and later shows why a save was refused.
        SetStatus(Strings.Get("WebsiteSetup_StatusReady"), true);
        LabelStatus.Location = new Point(16, 24);
        Footer.Controls.Add(LabelStatus);
        // Back and Close both only close the form. Next is the button that saves.
        Pill(ButtonBack, "WebsiteSetup_ButtonBack_Text", "WebsiteSetup_ButtonBack_ToolTip", false);
        ButtonBack.IsLight = true;
        Pill(ButtonNext, "WebsiteSetup_ButtonNext_Text", "WebsiteSetup_ButtonNext_ToolTip", false);
        ButtonHelp.Text = Strings.Get("WebsiteSetup_ButtonHelp_Text");
        ButtonHelp.IsDanger = true;
        ButtonHelp.CenterText = true;
        // Help gets a fixed size like the other footer buttons, so PlaceBottom can line them up.
        ButtonHelp.Size = new Size(120, 48);
        LorleVelToolTips.Set(ButtonHelp, "WebsiteSetup_ButtonHelp_ToolTip", false);
        Pill(ButtonClose, "WebsiteSetup_ButtonClose_Text", "WebsiteSetup_ButtonClose_ToolTip", false);
        ButtonBack.Size = new Size(120, 48);
        ButtonNext.Size = new Size(120, 48);
        ButtonClose.Size = new Size(120, 48);
        Footer.Controls.Add(ButtonBack);
        Footer.Controls.Add(ButtonNext);
        Footer.Controls.Add(ButtonHelp);
        Footer.Controls.Add(ButtonClose);
        Footer.Resize += (_, _) => PlaceBottom();
        // Closing through Back or Close leaves DialogResult unset. Only a successful SaveClicked
        // sets OK.
        ButtonBack.Click += (_, _) => Close();
        ButtonNext.Click += (_, _) => SaveClicked();
        ButtonHelp.Click += (_, _) => FormGeneralHelp.Show(this, Text, Strings.Get("WebsiteSetup_HelpBody"));
        ButtonClose.Click += (_, _) => Close();
        // WinForms docks controls in reverse order of adding, so Header and Footer claim their
        // edges before the Fill panel takes the rest.
        Controls.Add(PanelBody);
        Controls.Add(Footer);
        Controls.Add(Header);
        // Setting Parent puts the cards in the scrolling panel. BuildHost, BuildSteps and
        // BuildSignIn then fill them.
        CardHost.Parent = PanelBody;
        CardSteps.Parent = PanelBody;
        CardSignIn.Parent = PanelBody;
        BuildHost();
        BuildSteps();
        BuildSignIn();
    }

    private void BuildHost()
    {
        // Rows are collected top to bottom. Mount adds them to the card in reverse, and Fit
        // reverses them back.
        List<Control> rows = new()
        {
            Heading("WebsiteSetup_HostTitle", "WebsiteSetup_HostTitle_ToolTip"),
            Note("WebsiteSetup_HostNote")
        };
        // Three columns by five rows of host radios. All radios share this container, so WinForms
        // lets only one be checked at a time.
        TableLayoutPanel grid = new()
        {
            ColumnCount = 3,
            RowCount = 5,
            AutoSize = true,
            BackColor = RockTheme.Card,
            Padding = new Padding(8, 4, 8, 8),
            Margin = new Padding(8, 0, 8, 4)
        };
        // The percent columns split the card width roughly into thirds. The AutoSize rows take
        // each radio's height.
        grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 34F));
        grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33F));
        grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33F));
        for (int i = 0; i < 5; i++)
        {
            grid.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        }
        // Controls.Add takes column then row. The first column holds five choices and the other
        // two hold four each, leaving two cells empty.
        grid.Controls.Add(HostRadio("lorlevel", "WebsiteSetup_HostLorleVel_Text", "WebsiteSetup_RadioLorleVel_ToolTip"), 0, 0);
        grid.Controls.Add(HostRadio("bluehost", "WebsiteSetup_HostBluehost_Text", "WebsiteSetup_RadioBluehost_ToolTip"), 0, 1);
        grid.Controls.Add(HostRadio("hostinger", "WebsiteSetup_HostHostinger_Text", "WebsiteSetup_RadioHostinger_ToolTip"), 0, 2);
        grid.Controls.Add(HostRadio("wpengine", "WebsiteSetup_HostWpEngine_Text", "WebsiteSetup_RadioWpEngine_ToolTip"), 0, 3);
        grid.Controls.Add(HostRadio("other", "WebsiteSetup_HostOther_Text", "WebsiteSetup_RadioOther_ToolTip"), 0, 4);
        grid.Controls.Add(HostRadio("godaddy-cpanel", "WebsiteSetup_HostGoDaddyCpanel_Text", "WebsiteSetup_RadioGoDaddyCpanel_ToolTip"), 1, 0);
        grid.Controls.Add(HostRadio("hostgator", "WebsiteSetup_HostHostGator_Text", "WebsiteSetup_RadioHostGator_ToolTip"), 1, 1);
        grid.Controls.Add(HostRadio("dreamhost", "WebsiteSetup_HostDreamHost_Text", "WebsiteSetup_RadioDreamHost_ToolTip"), 1, 2);
        grid.Controls.Add(HostRadio("kinsta", "WebsiteSetup_HostKinsta_Text", "WebsiteSetup_RadioKinsta_ToolTip"), 1, 3);
        grid.Controls.Add(HostRadio("godaddy-managed", "WebsiteSetup_HostGoDaddyManaged_Text", "WebsiteSetup_RadioGoDaddyManaged_ToolTip"), 2, 0);
        grid.Controls.Add(HostRadio("siteground", "WebsiteSetup_HostSiteGround_Text", "WebsiteSetup_RadioSiteGround_ToolTip"), 2, 1);
        grid.Controls.Add(HostRadio("ionos", "WebsiteSetup_HostIonos_Text", "WebsiteSetup_RadioIonos_ToolTip"), 2, 2);
        grid.Controls.Add(HostRadio("wordpresscom", "WebsiteSetup_HostWordPressCom_Text", "WebsiteSetup_RadioWordPressCom_ToolTip"), 2, 3);
        rows.Add(grid);
        Mount(CardHost, rows);
    }

    /// <summary>
    /// The steps card starts with the prompt to pick a host. ShowHost later swaps in host-specific
    /// text.
    /// </summary>
    private void BuildSteps()
    {
        List<Control> rows = new();
        FlowLayoutPanel stepsHead = Flow();
        LabelStepsTitle.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Bold, GraphicsUnit.Point);
        LabelStepsTitle.ForeColor = RockTheme.Label;
        LabelStepsTitle.Text = Strings.Get("WebsiteSetup_StepsPickTitle");
        stepsHead.Controls.Add(LabelStepsTitle);
        stepsHead.Controls.Add(Info("WebsiteSetup_StepsTitle_ToolTip"));
        rows.Add(stepsHead);
        LabelSteps.ForeColor = RockTheme.Label;
        LabelSteps.Text = Strings.Get("WebsiteSetup_StepsPick");
        FlowLayoutPanel stepsBody = Flow();
        stepsBody.Controls.Add(LabelSteps);
        rows.Add(stepsBody);
        LinkHow.Text = Strings.Get("WebsiteSetup_LinkHow_Text");
        Tip(LinkHow, "WebsiteSetup_LinkHow_ToolTip");
        // OpenHow looks up the current host's help link each time it is clicked. LinkHow stays
        // hidden until a host is chosen.
        LinkHow.LinkClicked += (_, _) => OpenHow();
        FlowLayoutPanel how = Flow();
        how.Controls.Add(LinkHow);
        how.Controls.Add(Info("WebsiteSetup_LinkHow_ToolTip"));
        rows.Add(how);
        Mount(CardSteps, rows);
    }

    private void BuildSignIn()
    {
        // The heading is not in _signInRows, so it stays visible for every host.
        List<Control> rows = new() { Heading("WebsiteSetup_SignInTitle", "WebsiteSetup_SignInTitle_ToolTip") };
        Control note = Note("WebsiteSetup_LorleVelNote");
        // This Tag is how ShowHost picks out the note among the sign-in rows. The note starts
        // hidden.
        note.Tag = "lorlevel-note";
        note.Visible = false;
        rows.Add(note);
        _signInRows.Add(note);
        // RememberSignIn adds each row to both the card rows and _signInRows, so a no-sign-in host
        // hides them together.
        RememberSignIn(rows, Field("WebsiteSetup_LabelServer_Text", TextServer, "WebsiteSetup_TextServer_ToolTip", null));
        RememberSignIn(rows, Field("WebsiteSetup_LabelPort_Text", NumericPort, "WebsiteSetup_NumericPort_ToolTip", null));
        RememberSignIn(rows, Field("WebsiteSetup_LabelUser_Text", TextUser, "WebsiteSetup_TextUser_ToolTip", null));
        // The eye button's Tag holds the password box's Name. The button sits after the password
        // input in that field row.
        ButtonShowPassword.Tag = TextPassword.Name;
        ButtonShowPassword.Size = new Size(44, 36);
        LorleVelToolTips.Set(ButtonShowPassword, "WebsiteSetup_ButtonShowPassword_ToolTip", false);
        RememberSignIn(rows, Field("WebsiteSetup_LabelPassword_Text", TextPassword, "WebsiteSetup_TextPassword_ToolTip", ButtonShowPassword));
        ToggleRemember.Text = Strings.Get("WebsiteSetup_ToggleRemember_Text");
        Tip(ToggleRemember, "WebsiteSetup_ToggleRemember_ToolTip");
        FlowLayoutPanel rememberRow = Flow();
        rememberRow.Controls.Add(ToggleRemember);
        rememberRow.Controls.Add(Info("WebsiteSetup_ToggleRemember_ToolTip"));
        RememberSignIn(rows, rememberRow);
        // The key row goes only into _keyRows, so its visibility follows the host's UsesKeyFile
        // flag.
        TextKey.Width = 360;
        Tip(TextKey, "WebsiteSetup_TextKey_ToolTip");
        Pill(ButtonKey, "WebsiteSetup_ButtonKey_Text", "WebsiteSetup_ButtonKey_ToolTip", false);
        ButtonKey.Click += (_, _) => ChooseKey();
        FlowLayoutPanel keyRow = Flow();
        keyRow.Controls.Add(Caption("WebsiteSetup_LabelKey_Text"));
        keyRow.Controls.Add(TextKey);
        keyRow.Controls.Add(ButtonKey);
        keyRow.Controls.Add(Info("WebsiteSetup_TextKey_ToolTip"));
        _keyRows.Add(keyRow);
        rows.Add(keyRow);
        Pill(ButtonTest, "WebsiteSetup_ButtonTest_Text", "WebsiteSetup_ButtonTest_ToolTip", false);
        // The async handler awaits TestClickedAsync. That method catches its own errors and
        // re-enables the button in its finally block.
        ButtonTest.Click += async (_, _) => await TestClickedAsync();
        LabelTest.ForeColor = RockTheme.Label;
        FlowLayoutPanel testRow = Flow();
        testRow.Controls.Add(ButtonTest);
        testRow.Controls.Add(Info("WebsiteSetup_ButtonTest_ToolTip"));
        testRow.Controls.Add(LabelTest);
        rows.Add(testRow);
        TogglePlugin.Text = Strings.Get("WebsiteSetup_TogglePlugin_Text");
        Tip(TogglePlugin, "WebsiteSetup_TogglePlugin_ToolTip");
        // The plugin toggle defaults to on, but LoadSaved overwrites it with the saved UsePlugin
        // value.
        TogglePlugin.Checked = true;
        FlowLayoutPanel pluginRow = Flow();
        pluginRow.Controls.Add(TogglePlugin);
        pluginRow.Controls.Add(Info("WebsiteSetup_TogglePlugin_ToolTip"));
        rows.Add(pluginRow);
        Mount(CardSignIn, rows);
    }

    private void LoadSaved()
    {
        // Reads this church's stored settings. They fill the fields before any host-driven
        // visibility is applied.
        WebsiteSftpSettings saved = WebsiteSftpSettingsStore.Read(_churchId);
        // Set before SelectHost so the radio handler skips its port suggestion. The finally clears
        // it even if a control assignment throws.
        _loading = true;
        try
        {
            TextServer.Text = saved.Server;
            TextUser.Text = saved.UserName;
            TextKey.Text = saved.KeyPath;
            ToggleRemember.Checked = saved.Remember;
            TogglePlugin.Checked = saved.UsePlugin;
            // Only a hint is shown: the saved password is never copied into the box. An empty box
            // later falls back to the stored secret.
            if (saved.Remember && ChurchSecretStore.Read("website-sftp-password", _churchId).Length > 0)
            {
                TextPassword.PlaceholderText = Strings.Get("WebsiteSetup_PasswordSaved");
            }
            // If the saved id matches no radio, every radio ends unchecked and _hostId stays as it
            // was. The ShowHost call after the finally covers that case too.
            SelectHost(saved.HostId);
            // The saved port is applied only when it is in 1 to 65535 and a host was saved. For
            // example, 2222 with a saved host is kept, but 0 or 70000 leaves 22.
            if (saved.Port >= (int)NumericPort.Minimum && saved.Port <= (int)NumericPort.Maximum && saved.HostId.Length > 0)
            {
                NumericPort.Value = saved.Port;
            }
        }
        finally
        {
            _loading = false;
        }
        // Runs even when no radio changed, so the cards always match _hostId after loading.
        ShowHost();
        Fit();
    }

    private void SelectHost(string hostId)
    {
        foreach (RadioButton radio in _hosts)
        {
            // Ordinal equality against each radio's Tag. Exactly the matching radio is checked, or
            // none when the id is empty or unknown.
            radio.Checked = string.Equals(radio.Tag as string, hostId, StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// Builds one host radio. Its Tag carries the host id, and a hyphen-free Name is derived from
    /// the id, so an id like x-y yields Radioxy.
    /// </summary>
    private RadioButton HostRadio(string id, string labelKey, string tipKey)
    {
        RadioButton radio = new()
        {
            Name = "Radio" + id.Replace("-", "", StringComparison.Ordinal),
            AutoSize = true,
            Text = Strings.Get(labelKey),
            Tag = id,
            Margin = new Padding(4, 6, 12, 6),
            ForeColor = RockTheme.Label
        };
        LorleVelToolTips.Set(radio, tipKey, false);
        // CheckedChanged fires for the radio going off as well as on. Only the one turning on
        // records its id and refreshes the screen.
        radio.CheckedChanged += (_, _) =>
        {
            if (radio.Checked)
            {
                _hostId = id;
                if (!_loading)
                {
                    // Outside loading, the catalog's port for the host replaces the user's port. A
                    // catalog port below 1 leaves the current value in place.
                    WebsiteHostChoice? suggested = WebsiteHostCatalog.Find(id);
                    if (suggested is not null && suggested.Port >= (int)NumericPort.Minimum)
                    {
                        NumericPort.Value = suggested.Port;
                    }
                }
                ShowHost();
            }
        };
        _hosts.Add(radio);
        return radio;
    }

    private void ShowHost()
    {
        // Three cases follow: no host chosen, a host needing no sign-in, or a host that needs one.
        // Each sets the title and steps differently.
        WebsiteHostChoice? choice = WebsiteHostCatalog.Find(_hostId);
        bool asksSignIn = choice is not null && choice.NeedsSignIn;
        if (choice is null)
        {
            LabelStepsTitle.Text = Strings.Get("WebsiteSetup_StepsPickTitle");
            LabelSteps.Text = Strings.Get("WebsiteSetup_StepsPick");
        }
        else if (!choice.NeedsSignIn)
        {
            LabelStepsTitle.Text = Strings.Get("WebsiteSetup_StepsTitleLorleVel");
            LabelSteps.Text = Strings.Get(choice.StepsKey);
        }
        else
        {
            // The title template's {0} is replaced with the host's label text. For example, a
            // template "Steps for {0}" with label "Other" gives "Steps for Other".
            LabelStepsTitle.Text = Strings.Get("WebsiteSetup_StepsTitle").Replace("{0}", Strings.Get(choice.LabelKey), StringComparison.Ordinal);
            LabelSteps.Text = Strings.Get(choice.StepsKey);
        }
        // Rows outside _signInRows, such as the heading, test and plugin rows, keep their
        // visibility.
        foreach (Control row in CardSignIn.Controls)
        {
            if (_signInRows.Contains(row))
            {
                bool note = string.Equals(row.Tag as string, "lorlevel-note", StringComparison.Ordinal);
                // The note shows only when a host is chosen and needs no sign-in. Every other
                // sign-in row shows only when a sign-in is needed, so with no host both stay
                // hidden.
                row.Visible = note ? !asksSignIn && choice is not null : asksSignIn;
            }
        }
        foreach (Control row in _keyRows)
        {
            // With no host or a host without key files, the key row hides. The key text stays, but
            // save and test ignore it then.
            row.Visible = choice is not null && choice.UsesKeyFile;
        }
        LinkHow.Visible = choice is not null;
        // Row heights change with what is visible, so the cards are stacked again.
        Fit();
    }

    /// <summary>
    /// Tests the typed sign-in without saving it. The test result goes to LabelTest, not to the
    /// footer status.
    /// </summary>
    private async Task TestClickedAsync()
    {
        WebsiteHostChoice? choice = WebsiteHostCatalog.Find(_hostId);
        if (choice is null)
        {
            ShowTest(Strings.Get("WebsiteSetup_StatusNeedHost"), false);
            return;
        }
        // Hosts without a sign-in are not contacted. A warning is logged and the message is shown
        // as a success.
        if (!choice.NeedsSignIn)
        {
            SimpleFileLogger.LogWarning("Website copy: LorleVel servers do not ask for a sign-in, and no separate SFTP sign-in is saved on this PC.");
            ShowTest(Strings.Get("WebsiteSetup_TestLorleVel"), true);
            return;
        }
        // Disabled during the run so a second click cannot start a parallel test. The finally
        // block turns it back on.
        ButtonTest.Enabled = false;
        ShowTest(Strings.Get("WebsiteSetup_TestWorking"), true);
        try
        {
            WebsiteSftpLogin login = LoginFromScreen();
            using SshWebsiteFiles files = new();
            // The SFTP test runs on a pool thread. ConfigureAwait(true) resumes on the UI thread,
            // where ShowTest may touch the controls.
            WebsiteSftpOutcome outcome = await Task.Run(() => WebsiteSftpWork.Test(login, files)).ConfigureAwait(true);
            ShowTest(TestSentence(outcome), outcome.Ok);
        }
        catch (Exception testError)
        {
            // Only the exception's type name is logged, so no message text from the connection
            // reaches the log.
            SimpleFileLogger.LogWarning($"Website copy: the connection test did not finish. {testError.GetType().Name}");
            ShowTest(Strings.Get("WebsiteSetup_TestUnreachable"), false);
        }
        finally
        {
            ButtonTest.Enabled = true;
        }
    }

    /// <summary>
    /// Turns a test outcome into screen text. Success fills the folder into {0}; any other code,
    /// null included, falls to the unreachable message.
    /// </summary>
    private static string TestSentence(WebsiteSftpOutcome outcome)
    {
        if (outcome.Ok)
        {
            return Strings.Get("WebsiteSetup_TestConnected").Replace("{0}", outcome.Folder, StringComparison.Ordinal);
        }
        string key = outcome.Code switch
        {
            "password" => "WebsiteSetup_TestPassword",
            "no-wordpress" => "WebsiteSetup_TestNoWordPress",
            "need-fields" => "WebsiteSetup_TestNeedFields",
            _ => "WebsiteSetup_TestUnreachable"
        };
        return Strings.Get(key);
    }

    /// <summary>
    /// Checks run in order, and the first failure sets the footer status and returns with nothing
    /// saved: a host must be chosen, then server and user, then some credential.
    /// </summary>
    private void SaveClicked()
    {
        WebsiteHostChoice? choice = WebsiteHostCatalog.Find(_hostId);
        if (choice is null)
        {
            SetStatus(Strings.Get("WebsiteSetup_StatusNeedHost"), false);
            return;
        }
        // The password is not trimmed, unlike the server, user and key path.
        string password = TextPassword.Text ?? string.Empty;
        bool ask = choice.NeedsSignIn;
        string keyPath = ask && choice.UsesKeyFile ? TextKey.Text.Trim() : string.Empty;
        if (ask)
        {
            // Server and user must be non-blank after trimming, but only for hosts that ask for a
            // sign-in.
            if (TextServer.Text.Trim().Length == 0 || TextUser.Text.Trim().Length == 0)
            {
                SetStatus(Strings.Get("WebsiteSetup_StatusNeedFields"), false);
                return;
            }
        }
        // A sign-in host also needs a typed password, a key path, or a password that PasswordFor
        // can still find for these settings. Any one of the three is enough.
        if (ask && password.Length == 0 && keyPath.Length == 0
            && WebsiteSftpSettingsStore.PasswordFor(_churchId, CurrentSettings(choice)).Length == 0)
        {
            SetStatus(Strings.Get("WebsiteSetup_StatusNeedFields"), false);
            return;
        }
        WebsiteSftpSettings settings = CurrentSettings(choice);
        // The settings are written before the password. A failed settings write stops before any
        // secret is touched.
        if (!WebsiteSftpSettingsStore.TrySave(_churchId, settings))
        {
            SimpleFileLogger.LogWarning("Website copy: the website sign-in could not be saved.");
            SetStatus(Strings.Get("WebsiteSetup_StatusSaveFailed"), false);
            return;
        }
        if (!RememberPassword(settings, password))
        {
            SetStatus(Strings.Get("WebsiteSetup_StatusSaveFailed"), false);
            return;
        }
        // OK is set only after both writes succeed, so callers can tell a save from a plain close.
        DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>
    /// Snapshot of the screen for the chosen host. A host without a sign-in gets blank server, user
    /// and key path, the catalog's port, and Remember forced off.
    /// </summary>
    private WebsiteSftpSettings CurrentSettings(WebsiteHostChoice choice)
    {
        bool ask = choice.NeedsSignIn;
        return new WebsiteSftpSettings
        {
            HostId = choice.Id,
            Server = ask ? TextServer.Text.Trim() : string.Empty,
            Port = ask ? (int)NumericPort.Value : choice.Port,
            UserName = ask ? TextUser.Text.Trim() : string.Empty,
            Remember = ask && ToggleRemember.Checked,
            UsePlugin = TogglePlugin.Checked,
            KeyPath = ask && choice.UsesKeyFile ? TextKey.Text.Trim() : string.Empty
        };
    }

    /// <summary>
    /// Handles the password for the just-saved settings. With Remember off, a failed clear still
    /// returns true; with Remember on, the store result is returned.
    /// </summary>
    private bool RememberPassword(WebsiteSftpSettings settings, string password)
    {
        if (!settings.Remember)
        {
            // Remember is off, so any stored secret for this church is overwritten with an empty
            // string.
            ChurchSecretStore.TrySave("website-sftp-password", _churchId, string.Empty);
            // A typed password for a sign-in host other than the "lorlevel" id is held only in
            // WebsiteSftpPasswordMemory for this church. Every other case clears that memory.
            if (password.Length > 0 && settings.HostId != "lorlevel")
            {
                WebsiteHostChoice? save = WebsiteHostCatalog.Find(settings.HostId);
                if (save?.NeedsSignIn == true)
                {
                    WebsiteSftpPasswordMemory.Keep(_churchId, password);
                }
                else
                {
                    WebsiteSftpPasswordMemory.Clear(_churchId);
                }
            }
            else
            {
                WebsiteSftpPasswordMemory.Clear(_churchId);
            }
            return true;
        }
        // Remember is on, so the in-memory copy is dropped and the stored secret is the one
        // source.
        WebsiteSftpPasswordMemory.Clear(_churchId);
        // An empty box keeps whatever secret is already stored. This is how a saved password
        // survives a later save with the box left blank.
        if (password.Length == 0)
        {
            return true;
        }
        bool stored = ChurchSecretStore.TrySave("website-sftp-password", _churchId, password);
        if (!stored)
        {
            SimpleFileLogger.LogWarning("Website copy: the server password could not be stored for this Windows user.");
        }
        return stored;
    }

    /// <summary>
    /// Builds the login for a connection test straight from the boxes. Unlike CurrentSettings it
    /// does not blank fields by host, and it is used only after the sign-in check.
    /// </summary>
    private WebsiteSftpLogin LoginFromScreen()
    {
        string password = TextPassword.Text ?? string.Empty;
        // An empty box falls back to PasswordFor with the screen's current values, which can yield
        // a remembered or in-memory password.
        if (password.Length == 0)
        {
            WebsiteSftpSettings current = new()
            {
                HostId = _hostId,
                Server = TextServer.Text.Trim(),
                Port = (int)NumericPort.Value,
                UserName = TextUser.Text.Trim(),
                Remember = ToggleRemember.Checked,
                KeyPath = TextKey.Text.Trim()
            };
            password = WebsiteSftpSettingsStore.PasswordFor(_churchId, current);
        }
        WebsiteHostChoice? choice = WebsiteHostCatalog.Find(_hostId);
        return new WebsiteSftpLogin
        {
            Host = TextServer.Text.Trim(),
            Port = (int)NumericPort.Value,
            User = TextUser.Text.Trim(),
            Password = password,
            KeyPath = choice is not null && choice.UsesKeyFile ? TextKey.Text.Trim() : string.Empty
        };
    }

    private void ChooseKey()
    {
        using OpenFileDialog pick = new() { CheckFileExists = true, Title = Strings.Get("WebsiteSetup_LabelKey_Text") };
        // Cancel or an empty name leaves the current key path as it was. CheckFileExists makes the
        // dialog refuse files that do not exist.
        if (OwnedDialog.ShowFileDialog(this, pick) == DialogResult.OK && pick.FileName.Length > 0)
        {
            TextKey.Text = pick.FileName;
        }
    }

    private void OpenHow()
    {
        WebsiteHostChoice? choice = WebsiteHostCatalog.Find(_hostId);
        string url = choice?.HelpUrl ?? string.Empty;
        if (!url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            FormGeneralHelp.Show(this, this.Text, Strings.Get("WebsiteSetup_OtherHow"));
            return;
        }
        try
        {
            // UseShellExecute lets the system's default handler open the link. A launch failure is
            // logged and falls back to the same help text.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
        }
        catch (Exception helpError)
        {
            SimpleFileLogger.LogWarning("Website copy: the host help page did not open.", helpError);
            FormGeneralHelp.Show(this, this.Text, Strings.Get("WebsiteSetup_OtherHow"));
        }
    }

    private void ShowTest(string text, bool ok)
    {
        LabelTest.Text = text;
        // A fixed color marks success and RockTheme.Danger marks failure.
        LabelTest.ForeColor = ok ? Color.FromArgb(21, 128, 61) : RockTheme.Danger;
        Fit();
    }

    private void SetStatus(string text, bool ok)
    {
        // The status template's {0} receives the message. Failures switch to a fixed color on the
        // header-colored footer text.
        LabelStatus.Text = Strings.Get("WebsiteSetup_StatusPrefix").Replace("{0}", text, StringComparison.Ordinal);
        LabelStatus.ForeColor = ok ? RockTheme.HeaderText : Color.FromArgb(254, 226, 226);
    }

    /// <summary>
    /// Runs from Shown between two Fit calls, so the cards are fitted again after any shrink made
    /// here.
    /// </summary>
    private void KeepInsideWorkArea()
    {
        Screen screen;
        try
        {
            // A failure to read the screen is logged, and the form keeps its position and size.
            screen = Screen.FromControl(this);
        }
        catch (Exception screenError)
        {
            SimpleFileLogger.LogWarning("The website host screen could not read the work area.", screenError);
            return;
        }
        Rectangle area = screen.WorkingArea;
        // Width and height are clamped to the work area, with a floor of 1 for an empty area.
        int width = Math.Min(Width, Math.Max(1, area.Width));
        int height = Math.Min(Height, Math.Max(1, area.Height));
        // A form that already fits and lies inside the area is left untouched.
        if (width == Width && height == Height && area.Contains(Bounds))
        {
            return;
        }
        // Otherwise the clamped form is centered. For example, a 1056x1200 form on a 1920x1040
        // area at 0,0 becomes 1056x1040 at left 432, top 0.
        int left = area.Left + Math.Max(0, (area.Width - width) / 2);
        int top = area.Top + Math.Max(0, (area.Height - height) / 2);
        Bounds = new Rectangle(left, top, width, height);
    }

    private void Fit()
    {
        // Below 200 pixels, as while the panel has no real size yet, layout is skipped. Resize and
        // Shown call Fit again later.
        if (PanelBody.ClientSize.Width < 200)
        {
            return;
        }
        // The cards are 24 pixels narrower than the panel but never under 640. A 1016-wide panel
        // gives 992-wide cards with 984-wide rows.
        int width = Math.Max(640, PanelBody.ClientSize.Width - 24);
        int y = 12;
        RockCardPanel[] cards = { CardHost, CardSteps, CardSignIn };
        foreach (RockCardPanel card in cards)
        {
            // Mount added rows in reverse, so reversing the visible controls restores
            // top-to-bottom order. Hidden rows take no space.
            List<Control> shown = card.Controls.Cast<Control>().Where(c => c.Visible).Reverse().ToList();
            int within = 8;
            foreach (Control row in shown)
            {
                row.MaximumSize = new Size(width - 8, 0);
                // Each row gets at least 36 pixels or its preferred height at the row width. A
                // 4-pixel gap follows each row.
                int height = Math.Max(36, row.GetPreferredSize(new Size(width - 8, 0)).Height);
                row.SetBounds(4, within, width - 8, height);
                within += height + 4;
            }
            // Card height is the stacked rows plus 8, starting from 8 inside. Cards are placed 12
            // pixels apart from the top.
            card.SetBounds(12, y, width, within + 8);
            y += card.Height + 12;
        }
    }

    /// <summary>
    /// Lays the footer buttons from the right edge leftward: Close, Help, Next, Back. In a
    /// 1040-wide footer with 120-wide buttons, they land at x 896, 768, 640 and 512.
    /// </summary>
    private void PlaceBottom()
    {
        int x = Footer.Width - 16;
        foreach (RockPillButton button in new[] { ButtonClose, ButtonHelp, ButtonNext, ButtonBack })
        {
            x -= button.Width + 8;
            button.Location = new Point(x, 12);
        }
    }

    private void RememberSignIn(List<Control> rows, Control row)
    {
        _signInRows.Add(row);
        rows.Add(row);
    }

    private static void Mount(Control card, List<Control> rows)
    {
        // Rows are added last to first, which Fit's Reverse expects. Changing one without the
        // other would flip the card order.
        for (int i = rows.Count - 1; i >= 0; i--)
        {
            card.Controls.Add(rows[i]);
        }
    }

    /// <summary>
    /// Builds the shared wrapping row container used for every row on the cards. Card colored and
    /// sized to its contents.
    /// </summary>
    private static FlowLayoutPanel Flow()
    {
        return new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.LeftToRight,
            WrapContents = true,
            AutoSize = true,
            Padding = new Padding(8, 4, 8, 4),
            BackColor = RockTheme.Card
        };
    }

    /// <summary>
    /// Builds a bold section title followed by an info icon for its help text.
    /// </summary>
    private static Control Heading(string textKey, string tipKey)
    {
        FlowLayoutPanel row = Flow();
        Label label = new()
        {
            AutoSize = true,
            MaximumSize = new Size(760, 0),
            Font = new Font("Segoe UI Semibold", 14F, FontStyle.Bold, GraphicsUnit.Point),
            ForeColor = RockTheme.Label,
            Text = Strings.Get(textKey)
        };
        row.Controls.Add(label);
        row.Controls.Add(Info(tipKey));
        return row;
    }

    /// <summary>
    /// Builds a single wrapping label row for explanatory text.
    /// </summary>
    private static Control Note(string key)
    {
        FlowLayoutPanel row = Flow();
        row.Controls.Add(new Label
        {
            AutoSize = true,
            MaximumSize = new Size(860, 0),
            ForeColor = RockTheme.Label,
            Text = Strings.Get(key)
        });
        return row;
    }

    /// <summary>
    /// Builds the label placed before an input. Its top margin of 8 lines it up with the input
    /// beside it.
    /// </summary>
    private static Label Caption(string key)
    {
        return new Label
        {
            AutoSize = true,
            MaximumSize = new Size(220, 0),
            ForeColor = RockTheme.Label,
            Text = Strings.Get(key),
            Margin = new Padding(0, 8, 8, 0)
        };
    }

    /// <summary>
    /// Builds one labelled input row: caption, input, optional eye button, then info icon. Prepare
    /// and the tooltip are applied to the input first.
    /// </summary>
    private Control Field(string labelKey, Control input, string tipKey, Control? eye)
    {
        Prepare(input);
        Tip(input, tipKey);
        FlowLayoutPanel row = Flow();
        row.Controls.Add(Caption(labelKey));
        row.Controls.Add(input);
        if (eye is not null)
        {
            row.Controls.Add(eye);
        }
        row.Controls.Add(Info(tipKey));
        return row;
    }

    /// <summary>
    /// Sets a shared font and margin. Text boxes get width 420 and numeric boxes width 90; other
    /// controls keep their width.
    /// </summary>
    private static void Prepare(Control input)
    {
        input.Font = new Font("Segoe UI", 11F);
        input.Margin = new Padding(0, 4, 8, 0);
        if (input is TextBox box)
        {
            box.Width = 420;
        }
        else if (input is NumericUpDown number)
        {
            number.Width = 90;
        }
    }

    /// <summary>
    /// Applies text, tooltip and a centered, auto-sized pill style. Every call in this form passes
    /// primary as false.
    /// </summary>
    private static void Pill(RockPillButton button, string textKey, string tipKey, bool primary)
    {
        button.Text = Strings.Get(textKey);
        button.IsPrimary = primary;
        button.CenterText = true;
        button.AutoSize = true;
        button.MinimumSize = new Size(100, 36);
        LorleVelToolTips.Set(button, tipKey, false);
    }

    private static void Tip(Control control, string key)
    {
        LorleVelToolTips.Set(control, key, false);
    }

    /// <summary>
    /// The icon's Name includes the tip key, so each info icon gets its own name.
    /// </summary>
    private static Control Info(string tipKey)
    {
        FieldHelpIcon info = new() { Name = "InfoIcon" + tipKey, Size = new Size(28, 28), Margin = new Padding(4, 6, 0, 0), Tag = "info-popup" };
        // A click opens the general help window with the screen title and the tip text. If the
        // icon is not on a form yet, nothing happens.
        info.Click += (_, _) =>
        {
            Form? own = info.FindForm();
            if (own is not null)
            {
                FormGeneralHelp.Show(own, Strings.Get("WebsiteSetup_ScreenTitle"), Strings.Get(tipKey));
            }
        };
        return info;
    }

    /// <summary>
    /// Disposes the components container when it exists, then lets the base form dispose the rest.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components is not null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Sets the base form: DPI scaling at 96, a 1040x920 client area, resizable with no minimize
    /// button, a minimum size of 880x520, and centered on its parent.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        SuspendLayout();
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        ClientSize = new Size(1040, 920);
        Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
        FormBorderStyle = FormBorderStyle.Sizable;
        MaximizeBox = true;
        MinimizeBox = false;
        MinimumSize = new Size(880, 520);
        Name = "FormWebsiteSetup";
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.Get("WebsiteSetup_Form_Text");
        ResumeLayout(false);
    }
}
