/*
 * Runs the sign-in window: the user types a username and password, and a code field, a text-code
 * button and a set-up button appear only when the sign-in outcome calls for them. Both boxes are
 * bound to a LoginViewModel, and btnLogin_Click hands their values to AuthService, then branches
 * on the outcome into success, second-step setup or a code retry. The private flags _awaitingCode,
 * _forceCodePrompt, _offerSetup and _codeError are the shared state that ArrangeSignIn reads to
 * decide which controls show, where they sit and how tall the window is; paths that change those
 * flags then call ArrangeSignIn. After a password match the typed password is kept for up to sixty
 * seconds so a code can be entered, and ClearKeptPassword drops it together with the code prompt.
 * When more than one church is registered, a picker switches the active church database and rolls
 * back to the previous church when a later step fails.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.Forms;
using PrineZo.UI;
using PrineZo.ViewModels;

namespace PrineZo.Forms
{
    /// <summary>
    /// Shown as one shared window through Instance; the static members carry the
    /// first-administrator hand-off and the guided-setup offer over to the next sign-in.
    /// </summary>
    public class FormLogin : Form
    {
        private readonly LoginViewModel _viewModel;
        /// <summary>
        /// True while BindChurchPicker refills the combo box, so Churches_SelectedIndexChanged
        /// ignores the selection changes the refill itself raises.
        /// </summary>
        private bool _bindingChurches;
        /// <summary>
        /// Guards the UnattendedUpdate.PendingChanged subscription so OnShown hooks it once and
        /// OnFormClosed unhooks it, letting a later showing hook it again.
        /// </summary>
        private bool _updateOfferHooked;
        /// <summary>
        /// Sixty-second timer that ends the keep window for a matched password; null whenever no
        /// password is being kept.
        /// </summary>
        private System.Windows.Forms.Timer _passwordKeepTimer;
        /// <summary>
        /// True while a matched password is held for a code retry; editing the username then drops
        /// it.
        /// </summary>
        private bool _passwordKept;
        /// <summary>
        /// Set when the password matched but the code did not; keeps the code field on screen.
        /// </summary>
        private bool _awaitingCode;
        /// <summary>
        /// Set when the password matched but the user has no second step yet; keeps the set-up
        /// button on screen instead of clearing back to a fresh sign-in.
        /// </summary>
        private bool _offerSetup;
        /// <summary>
        /// Whether the text-code button may appear at all; set by ApplySecondStepChoices and
        /// combined with the code field's visibility in ArrangeSignIn.
        /// </summary>
        private bool _textCodesReady;
        /// <summary>
        /// Shows the code field with no error text, as when the outcome asks for a code that has
        /// not been typed yet.
        /// </summary>
        private bool _forceCodePrompt;
        /// <summary>
        /// Raised around ClearCodeBox's own clear so the text-changed handler can tell it apart
        /// from typing.
        /// </summary>
        private bool _clearingCode;
        private System.ComponentModel.IContainer components;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.FlowLayoutPanel FlowHeaderLeft;
        private System.Windows.Forms.PictureBox PictureBoxMinistryLogo;
        private System.Windows.Forms.Label LabelMinistryName;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonModuleHelp;
        private System.Windows.Forms.Label LabelBuildVersion;
        private System.Windows.Forms.TableLayoutPanel TableLoginBody;
        private PrineZo.UI.RockCardPanel PanelSignInCard;
        private System.Windows.Forms.PictureBox PictureBoxUsernameIcon;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox TextBoxUsername;
        private System.Windows.Forms.PictureBox PictureBoxPasswordIcon;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox TextBoxPassword;
        private PrineZo.UI.RockPillButton ButtonLogin;
        private System.Windows.Forms.Label LabelCode;
        private System.Windows.Forms.TextBox TextBoxCode;
        private System.Windows.Forms.Label LabelCodeHint;
        private System.Windows.Forms.CheckBox CheckRemember;
        private PrineZo.UI.RockPillButton ButtonTextCode;
        private PrineZo.UI.RockPillButton ButtonSetUp;
        private System.Windows.Forms.PictureBox PictureBoxLoading;
        private System.Windows.Forms.Label LabelChurch;
        private System.Windows.Forms.ComboBox ComboBoxChurches;

        /// <summary>
        /// The one shared sign-in window, created by the static initializer near the end of the
        /// class.
        /// </summary>
        public static FormLogin Instance => _instance;
        /// <summary>
        /// Tracks the ministry logo loaded into the header so ReleaseLoadedMinistryLogo can hand it
        /// back on dispose.
        /// </summary>
        private readonly RockLogoLease _ministryLogoLease = new RockLogoLease();
        /// <summary>
        /// Text shown under the code field in the danger colour; any non-empty value also forces
        /// the code field visible. Each reset assigns string.Empty, so ArrangeSignIn can read its
        /// Length.
        /// </summary>
        private string _codeError = string.Empty;

        /// <summary>
        /// Order matters: controls must exist before tooltips, mnemonics and handlers attach, and
        /// the boxes are cleared before the TextChanged handlers are hooked so those clears do not
        /// run SignInField_TextChanged. ApplySecondStepChoices runs before the view model exists,
        /// which works because it and ArrangeSignIn read no view-model state; SetupBindings and
        /// UpdateBusyState read _viewModel and so come after it. Enter in the code box shares the
        /// password box's handler.
        /// </summary>
        public FormLogin()
            {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            TextBoxUsername.Clear();
            TextBoxPassword.Clear();
            TextBoxCode.Clear();
            TextBoxCode.KeyDown += txtPassword_KeyDown;
            TextBoxUsername.TextChanged += SignInField_TextChanged;
            TextBoxPassword.TextChanged += SignInField_TextChanged;
            TextBoxCode.TextChanged += SignInField_TextChanged;
            ApplySecondStepChoices();
            _viewModel = new LoginViewModel();
            SetupBindings();
            UpdateBusyState();
            var version = BuildInfo.ShortLabel();
            LabelBuildVersion.Text = version;
            // An empty build label hides the label instead of leaving a blank slot in the bottom
            // bar.
            LabelBuildVersion.Visible = version.Length > 0;

            // Keep this window above other topmost apps so the operator can
            // always reach the sign-in buttons.
            TopMost = true;
        }

        /// <summary>
        /// Builds the help body from the sign-in and first-run texts joined by a blank line, and
        /// passes a note built from the administrator names.
        /// </summary>
        private void ButtonModuleHelp_Click(object sender, EventArgs e)
        {
            var administrators = AdministratorNamesForHelp();
            PrineZo.HelpForms.FormGeneralHelp.Show(
                this,
                Strings.Login_HelpTitle,
                Strings.Login_HelpBody + "\r\n\r\n" + Strings.Login_HelpFirstRun,
                "Sign in",
                LoginHelpText.AdministratorNote(administrators));
        }

        /// <summary>
        /// Reads the system administrators and turns each into a display label; returns null when
        /// the read returns null, and leaves the choice of which labels to show to
        /// LoginHelpText.SelectNames.
        /// </summary>
        private static System.Collections.Generic.IReadOnlyList<string> AdministratorNamesForHelp()
        {
            var users = new UsersDatabase();
            var names = users.ReadSystemAdministrators();
            if (names == null)
            {
                return null;
            }
            var labels = new System.Collections.Generic.List<string>(names.Count);
            foreach (var name in names)
            {
                labels.Add(LoginHelpText.DisplayName(name.FirstName, name.LastName, name.PreferredName, name.UserName));
            }
            return LoginHelpText.SelectNames(labels);
        }

        /// <summary>
        /// Binds username and password so the view model updates on every keystroke rather than on
        /// focus loss; btnLogin_Click and the password checks read the view model, not the text
        /// boxes.
        /// </summary>
        private void SetupBindings()
        {
            TextBoxUsername.DataBindings.Add("Text", _viewModel, "Username", false, DataSourceUpdateMode.OnPropertyChanged);
            TextBoxPassword.DataBindings.Add("Text", _viewModel, "Password", false, DataSourceUpdateMode.OnPropertyChanged);
            _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
        }

        /// <summary>
        /// Only IsBusy drives the form; other property changes are ignored here.
        /// </summary>
        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsBusy")
            {
                UpdateBusyState();
            }
        }

        /// <summary>
        /// Shows the spinner on top of the card and disables the sign-in inputs and buttons while
        /// busy, so no second attempt or edit starts during one; the login button caption switches
        /// to the in-progress text and back.
        /// </summary>
        private void UpdateBusyState()
        {
            var isBusy = _viewModel.IsBusy;
            PictureBoxLoading.Visible = isBusy;
            if (isBusy)
            {
                PictureBoxLoading.BringToFront();
            }
            ButtonLogin.Enabled = !isBusy;
            ButtonTextCode.Enabled = !isBusy;
            ButtonSetUp.Enabled = !isBusy;
            TextBoxUsername.Enabled = !isBusy;
            TextBoxPassword.Enabled = !isBusy;
            TextBoxCode.Enabled = !isBusy;
            CheckRemember.Enabled = !isBusy;
            ComboBoxChurches.Enabled = !isBusy;
            ButtonLogin.Text = isBusy ? Strings.Login_LoggingIn : Strings.Login_ButtonLogin_Text;
        }

        /// <summary>
        /// Runs one sign-in attempt and branches on the outcome: a returned user finishes sign-in;
        /// a right password with no second step set up opens setup; a right password with a wrong
        /// or missing code keeps the password for a retry; anything else shows the outcome message.
        /// The remember flag counts only when the checkbox is visible, so a hidden but checked box
        /// never asks to remember the PC. The finally block decides between keeping the password,
        /// keeping the setup offer, or clearing back to the username.
        /// </summary>
        private async void btnLogin_Click(object sender, EventArgs e)
        {
            // Re-entry guard: a click that arrives while busy does nothing.
            if (_viewModel.IsBusy) return;

            _viewModel.ErrorMessage = null;
            _viewModel.IsBusy = true;
            // Second-step state from the previous attempt is dropped before this outcome sets it
            // again.
            _awaitingCode = false;
            _offerSetup = false;
            // Read in finally to decide whether the matched password survives this attempt.
            var keepPassword = false;
            try
            {
                var outcome = PrineZo.Security.AuthService.Instance.Attempt(
                    _viewModel.Username,
                    _viewModel.Password,
                    TextBoxCode.Text,
                    CheckRemember.Visible && CheckRemember.Checked);

                // CompleteRequiredPasswordChange reads _viewModel.Password, so it must run here,
                // before finally clears the password.
                if (outcome.User != null)
                {
                    // A refused password change leaves the user on this form; the return still
                    // runs finally, which clears the password.
                    if (!CompleteRequiredPasswordChange())
                    {
                        return;
                    }

                    // The grace reminder comes after sign-in has already succeeded, so its answer
                    // does not change the dialog result.
                    OfferGraceSetup(outcome);
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }

                // The password is right but the second step is not set up yet.
                if (outcome.Action == PrineZo.Security.SecondSignInAction.MustSetUp &&
                    outcome.PasswordMatched &&
                    !KioskModeOn())
                {
                    _offerSetup = true;
                    _awaitingCode = false;
                    // Shows the set-up button before the setup dialog opens, so it is still
                    // visible if the user cancels setup.
                    ArrangeSignIn();
                    // Setup must report success and FinishAfterSetup must return non-null before
                    // the form closes; otherwise control falls through to finally with _offerSetup
                    // still set.
                    var canSignIn = FormSecondSignInSetup.ShowForUser(this, outcome.UserId, outcome.Username);
                    if (canSignIn && PrineZo.Security.AuthService.Instance.FinishAfterSetup(
                            outcome.UserId,
                            CheckRemember.Visible && CheckRemember.Checked) != null)
                    {
                        if (!CompleteRequiredPasswordChange())
                        {
                            return;
                        }
                        DialogResult = DialogResult.OK;
                        Close();
                        return;
                    }
                }
                else if (PrineZo.Security.LoginCodeCue.KeepPassword(outcome.PasswordMatched, outcome.Action))
                {
                    // Password right, code wrong. Hold the password so the user
                    // can type a new code.
                    _awaitingCode = true;
                    _offerSetup = false;
                    keepPassword = true;
                    // ClearCodeForRetry decides whether the typed code is treated as wrong and
                    // cleared with an error, or the field only needs to appear for a first code.
                    var promptCode = PrineZo.Security.LoginCodeCue.ClearCodeForRetry(
                        outcome.PasswordMatched,
                        outcome.Action,
                        outcome.CodeMissing);
                    if (promptCode)
                    {
                        PrepareCodeRetry(outcome.Message);
                        if (!string.IsNullOrWhiteSpace(outcome.Message))
                        {
                            FormPromptResponse.Show(Strings.Login_FailedTitle, outcome.Message, Strings.Common_OK, false, "", "", true, "", false, this);
                        }
                    }
                    else
                    {
                        // No error text: the code field appears through _forceCodePrompt alone.
                        _codeError = string.Empty;
                        _forceCodePrompt = true;
                        ArrangeSignIn();
                    }
                    // Returning here still runs finally with keepPassword set.
                    return;
                }
                else if (!string.IsNullOrWhiteSpace(outcome.Message))
                {
                    // Any other outcome with a message shows it; one without a message shows
                    // nothing and finally clears the password.
                    FormPromptResponse.Show(Strings.Login_FailedTitle, outcome.Message, Strings.Common_OK, false, "", "", true, "", false, this);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the attempt surface as an error prompt carrying the exception
                // message; finally still resets busy and clears the password.
                FormPromptResponse.Show(Strings.Login_ErrorTitle, string.Format(Strings.Login_ErrorBody, ex.Message), Strings.Common_OK, false, "", "", true, "", false, this);
            }
            finally
            {
                // Busy is cleared first because disabled boxes cannot take focus, so the code box
                // is enabled again before Focus and SelectAll.
                _viewModel.IsBusy = false;
                if (keepPassword)
                {
                    // The typed password stays in memory so the user can
                    // finish the second step. Cleared after sign-in, after
                    // sixty seconds, or when the sign-in window closes.
                    KeepMatchedPassword();
                    ArrangeSignIn();
                    TextBoxCode.Focus();
                    if (TextBoxCode.Text.Length > 0)
                    {
                        // Selecting an existing code lets the user type straight over it.
                        TextBoxCode.SelectAll();
                    }
                }
                else if (_offerSetup)
                {
                    // The user must pick a second sign-in step; keep that choice
                    // visible instead of clearing to a new account.
                    ArrangeSignIn();
                }
                else
                {
                    // Covers success, other failures and exceptions: the password leaves the box
                    // and the view model, and focus returns to the username.
                    ClearKeptPassword();
                    TextBoxUsername.Focus();
                    TextBoxUsername.SelectAll();
                }
            }
        }

        /// <summary>
        /// Set when sign-in should be followed by the guided setup offer; cleared when read through
        /// ConsumeGuidedSetupOffer.
        /// </summary>
        private static bool OfferGuidedSetupAfterThisSignIn
        {
            get;
            set;
        }

        /// <summary>
        /// Stores a trimmed first-administrator name for LoginForm_Load to prefill and arms the
        /// guided setup offer; a null or whitespace-only name arms nothing. Example: " admin " is
        /// stored as "admin" and sets the offer.
        /// </summary>
        public static void PrepareAfterFirstAdministrator(string userName)
        {
            _firstAdministratorUserName = (userName ?? string.Empty).Trim();
            OfferGuidedSetupAfterThisSignIn = _firstAdministratorUserName.Length > 0;
        }

        /// <summary>
        /// One-shot read: the first call after the offer was armed returns true and resets it, so
        /// an immediate second call returns false.
        /// </summary>
        public static bool ConsumeGuidedSetupOffer()
        {
            var offered = OfferGuidedSetupAfterThisSignIn;
            OfferGuidedSetupAfterThisSignIn = false;
            return offered;
        }

        /// <summary>
        /// Reminds a user who still has grace days to set up the second step; skipped on a kiosk,
        /// when the attempt offers no setup, or at zero or fewer days. One day uses the singular
        /// text; otherwise the count is formatted in, so 5 days gives the plural reminder with 5.
        /// </summary>
        private void OfferGraceSetup(PrineZo.Security.SecondSignInAttempt attempt)
        {
            if (!attempt.OfferSetup || KioskModeOn() || attempt.GraceDaysLeft <= 0)
            {
                return;
            }
            var text = attempt.GraceDaysLeft == 1
                ? Strings.Get("Login_GraceReminderOne")
                : string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Login_GraceReminder"),
                    attempt.GraceDaysLeft);
            var answer = FormPromptResponse.Show(
                Strings.Get("Login_GraceReminderTitle"),
                text,
                Strings.Login_ButtonSetUp_Text,
                false,
                "",
                Strings.Get("Login_GraceContinue"),
                true,
                "",
                false,
                this,
                true);
            // Only an answer equal to the set-up button's text opens setup; any other answer
            // returns.
            if (!string.Equals(answer, Strings.Login_ButtonSetUp_Text, StringComparison.Ordinal))
            {
                return;
            }
            // The setup result is not checked because sign-in has already succeeded.
            FormSecondSignInSetup.ShowForUser(this, attempt.UserId, attempt.Username);
        }

        /// <summary>
        /// Returns true when no change is required or the user sets a new password; the current
        /// password is passed to the change dialog, and a new password also arms the guided setup
        /// offer.
        /// </summary>
        private bool CompleteRequiredPasswordChange()
        {
            var user = PrineZo.Security.UserContext.Current;
            if (user == null || !user.MustChangePassword)
            {
                return true;
            }
            using (var form = new FormRequireNewPassword(user.UserId, _viewModel.Password))
            {
                if (OwnedDialog.ShowDialogInFront(this, form) == DialogResult.OK)
                {
                    OfferGuidedSetupAfterThisSignIn = true;
                    return true;
                }
                // Cancelling clears UserContext so the signed-in user set by the attempt is
                // dropped, then returns false so the caller stays on this form.
                PrineZo.Security.UserContext.Clear();
                FormPromptResponse.Show(Strings.Login_NewPasswordTitle, Strings.Login_NewPasswordBody, Strings.Common_OK, false, "", "", true, "", false, this);
                return false;
            }
        }

        /// <summary>
        /// Empties both the view model and the boxes and shows a fixed ministry name; Refresh
        /// paints at once so a capture taken right after sees the change.
        /// </summary>
        public void PrepareForDemoCapture()
        {
            _viewModel.Password = string.Empty;
            _viewModel.Username = string.Empty;
            TextBoxPassword.Text = string.Empty;
            TextBoxUsername.Text = string.Empty;
            LabelMinistryName.Text = "Grace Community Church";
            LabelMinistryName.Visible = true;
            Refresh();
        }

        /// <summary>
        /// Fills the church picker and header on each load, then prefills the first administrator's
        /// name once; emptying the stored name keeps later loads from reusing it.
        /// </summary>
        private void LoginForm_Load(object sender, EventArgs e)
        {
            BindChurchPicker();
            ApplyMinistryHeader();
            if (_firstAdministratorUserName.Length > 0)
            {
                TextBoxUsername.Text = _firstAdministratorUserName;
                _firstAdministratorUserName = string.Empty;
            }

            TextBoxUsername.Focus();
        }

        /// <summary>
        /// Runs each time the window is shown: closes the startup splash, brings the window
        /// forward, focuses the username and resets any code prompt left from an earlier showing.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The welcome image shows only until sign-in is on screen.
            StartupSplash.Close();
            // Otherwise an app another screen launched can leave the window
            // behind it with no focus.
            Activate();
            TextBoxUsername.Focus();
            ResetSecondStepForThisSignIn();
            // When NeedsTyping reports that the focused control takes typing, the on-screen
            // keyboard is opened for it.
            if (KioskOnScreenKeyboard.NeedsTyping(ActiveControl))
            {
                KioskOnScreenKeyboard.ShowForTextFocus(ActiveControl, true);
            }

            // An update that became ready before sign-in is offered here.
            // The handler is hooked once per window.
            if (!_updateOfferHooked)
            {
                _updateOfferHooked = true;
                UnattendedUpdate.PendingChanged += OnUpdateReadyBeforeSignIn;
            }
            // Posted with BeginInvoke so an update that is already ready is offered after OnShown
            // returns and the window is on screen.
            BeginInvoke((System.Action)(() => UnattendedUpdate.OfferOnSignInScreen(this)));
        }

        /// <summary>
        /// Handles updates that become ready while this window waits; skipped once the window is
        /// disposed or has no handle, since BeginInvoke needs one. BeginInvoke runs the offer on
        /// the window's own thread, whichever thread raised the event.
        /// </summary>
        private void OnUpdateReadyBeforeSignIn(object sender, EventArgs e)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }

            BeginInvoke((System.Action)(() => UnattendedUpdate.OfferOnSignInScreen(this)));
        }

        /// <summary>
        /// Unhooks the static update event so it stops calling into a closed window, and resets the
        /// flag so a later OnShown hooks it again.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (_updateOfferHooked)
            {
                _updateOfferHooked = false;
                UnattendedUpdate.PendingChanged -= OnUpdateReadyBeforeSignIn;
            }

            // The typed password must not stay in memory if the window closes
            // while the code prompt is still open.
            ClearKeptPassword();
            KioskOnScreenKeyboard.HideForMainMenu();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Refills the picker from the tenant list and selects the active church, or index 0 when
        /// the active id is not listed. Example: ids 3, 7 and 9 with 7 active select index 1. With
        /// one church or none the picker is hidden and left empty. Both paths call ArrangeSignIn
        /// because the picker's visibility changes the card layout.
        /// </summary>
        private void BindChurchPicker()
        {
            _bindingChurches = true;
            ComboBoxChurches.Items.Clear();
            var tenants = ChurchTenantService.Instance.ListTenants();
            var showPicker = tenants.Count > 1;
            LabelChurch.Visible = showPicker;
            ComboBoxChurches.Visible = showPicker;
            if (!showPicker)
            {
                _bindingChurches = false;
                ArrangeSignIn();
                return;
            }

            var selectedIndex = 0;
            var activeTenantId = ChurchTenantService.Instance.ActiveTenantId;
            for (var index = 0; index < tenants.Count; index++)
            {
                var tenant = tenants[index];
                ComboBoxChurches.Items.Add(new ChurchChoice(tenant.Id, ChurchCaption(tenant)));
                if (tenant.Id == activeTenantId)
                {
                    selectedIndex = index;
                }
            }
            ComboBoxChurches.SelectedIndex = selectedIndex;
            _bindingChurches = false;
            ArrangeSignIn();
        }

        /// <summary>
        /// Switches the active church when the user picks another one; picking the church already
        /// active does nothing. Each failure shows why and rebinds the picker so it shows the
        /// church that is active again; once the new church has been activated, failures first
        /// reactivate the previous church and disconnect.
        /// </summary>
        private void Churches_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_bindingChurches)
            {
                return;
            }

            // Ignores a selection that is not a church item.
            if (!(ComboBoxChurches.SelectedItem is ChurchChoice choice))
            {
                return;
            }

            if (choice.Id == ChurchTenantService.Instance.ActiveTenantId)
            {
                return;
            }

            // The pick changes the database, so a password typed for the
            // previous church cannot be reused against another one.
            ClearKeptPassword();

            var tenant = ChurchTenantService.Instance.FindTenant(choice.Id);
            if (tenant == null)
            {
                // An id the service no longer knows means the list is out of date; rebinding
                // reloads it.
                BindChurchPicker();
                return;
            }

            if (string.IsNullOrWhiteSpace(ChurchTenantService.Instance.ConnectionStringFor(tenant)))
            {
                FormPromptResponse.Show(Strings.Login_ChurchTitle, string.Format(Strings.Login_ChurchNoDatabase, choice.Caption), Strings.Common_OK, false, "", "", true, "", false, this);
                BindChurchPicker();
                return;
            }

            var previousTenantId = ChurchTenantService.Instance.ActiveTenantId;
            // Nothing has been switched yet when activation fails, so no rollback is needed here.
            if (!ChurchTenantService.Instance.TryActivateChurch(choice.Id))
            {
                FormPromptResponse.Show(Strings.Login_ChurchTitle, string.Format(Strings.Login_ChurchNotSaved, choice.Caption), Strings.Common_OK, false, "", "", true, "", false, this);
                BindChurchPicker();
                return;
            }

            // The workspace is prepared and the open connection closed before CanOpenActive tests
            // the newly active church.
            ChurchDatabaseBootstrap.PrepareWorkspace(ChurchTenantService.Instance.Current);
            PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
            if (!LocalDatabaseStartup.CanOpenActive())
            {
                // Rollback: reactivate the previous church and disconnect again before telling the
                // user.
                ChurchTenantService.Instance.TryActivateChurch(previousTenantId);
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
                FormPromptResponse.Show(Strings.Login_ChurchTitle, string.Format(Strings.Login_ChurchDatabaseFailed, choice.Caption), Strings.Common_OK, false, "", "", true, "", false, this);
                BindChurchPicker();
                return;
            }

            // Before the main window exists, a church chosen here needs its
            // tables prepared before sign-in is offered.
            if (!PrineZoMain.IsInstanceCreated)
            {
                // Runs only before the main window exists; with a main window running, this step
                // is skipped.
                try
                {
                    ChurchDatabaseBootstrap.ApplyStartupSchema();
                }

                catch (Exception ex)
                {
                    ChurchTenantService.Instance.TryActivateChurch(previousTenantId);
                    PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
                    SimpleFileLogger.LogError("Could not prepare the database for the church chosen at sign-in.", ex);
                    FormPromptResponse.Show(Strings.Login_ChurchTitle, string.Format(Strings.Login_ChurchPrepareFailed, choice.Caption), Strings.Common_OK, false, "", "", true, "", false, this);
                    BindChurchPicker();
                    return;
                }
            }

            // When EnsureBeforeSignIn returns false the switch is rolled back like the other
            // failures, without a prompt from this form.
            if (!PrineZo.Security.FirstAdministrator.EnsureBeforeSignIn(this))
            {
                ChurchTenantService.Instance.TryActivateChurch(previousTenantId);
                PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
                BindChurchPicker();
                return;
            }

            // A user name EnsureBeforeSignIn just created for the new church is prefilled as the
            // username.
            if (PrineZo.Security.FirstAdministrator.CreatedUserName.Length > 0)
            {
                TextBoxUsername.Text = PrineZo.Security.FirstAdministrator.CreatedUserName;
            }

            // The header is repainted for the new church, and the second-step flags are reset so
            // the new church's options start clean.
            ApplyMinistryHeader();
            // The new church owns its own step options for this sign-in.
            _awaitingCode = false;
            _offerSetup = false;
            ArrangeSignIn();
            // Only an already-running main window gets the switch notice.
            if (PrineZoMain.IsInstanceCreated)
            {
                FormPromptResponse.Show(Strings.Login_ChurchTitle, string.Format(Strings.Login_ChurchSwitch, choice.Caption), Strings.Common_OK, false, "", "", true, "", false, this);
            }
        }

        /// <summary>
        /// Example: a tenant with id 4 and a blank or null name gets the Login_ChurchNumber text
        /// formatted with 4.
        /// </summary>
        private static string ChurchCaption(ChurchTenant tenant)
        {
            // The church's own name when one is stored, otherwise its number.
            var churchName = (tenant.ChurchName ?? string.Empty).Trim();
            if (churchName.Length == 0)
            {
                return string.Format(Strings.Login_ChurchNumber, tenant.Id);
            }

            return churchName;
        }

        /// <summary>
        /// Paints the ministry name and logo for the sign-in place, given the built-in header logo
        /// resource and the lease that tracks what is loaded.
        /// </summary>
        private void ApplyMinistryHeader()
        {
            RockMinistryBranding.Apply(
                RockMinistryBranding.Place.SignIn,
                LabelMinistryName,
                PictureBoxMinistryLogo,
                PrineZo.Properties.Resources.MelronorHeaderLogo,
                _ministryLogoLease);
        }

        /// <summary>
        /// Called from Dispose so the logo held by the lease is released with the form.
        /// </summary>
        private void ReleaseLoadedMinistryLogo()
        {
            _ministryLogoLease.Release(PictureBoxMinistryLogo);
        }

        // Which second-step options this sign-in form offers.
        private void ApplySecondStepChoices()
        {
            // Called only from the constructor. The policy decides the remember checkbox from
            // kiosk mode and the office-PC setting, and the checkbox text carries the remember
            // period in days, so a period of 30 gives the remember text formatted with 30.
            var kiosk = KioskModeOn();
            var place = kiosk ? PrineZo.Security.SignInPlace.Kiosk : PrineZo.Security.SignInPlace.App;
            CheckRemember.Visible = PrineZo.Security.SecondSignInPolicy.ShowRememberThisPc(kiosk, true, OfficePcOn());
            // The checkbox says how many days this PC will be remembered.
            CheckRemember.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("Login_RememberForDays"),
                SignInSecurityDatabase.Load().RememberDays);
            // Text codes need the text service to report ready and the policy to allow them for
            // this place, kiosk or app.
            _textCodesReady = PrineZo.Security.SecondSignInPolicy.ShowTextCodeButton(SecondSignInDatabase.TwilioReady, place);
            ArrangeSignIn();
        }

        /// <summary>
        /// Any failure reading the setting counts as kiosk mode off.
        /// </summary>
        private static bool KioskModeOn()
        {
            try
            {
                return Properties.Settings.Default.KioskMode;
            }

            catch (Exception)
            {
                return false;
            }
        }

        // Off when the settings cannot be read.
        private static bool OfficePcOn()
        {
            try
            {
                return Properties.Settings.Default.StaffOfficePc;
            }

            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks the password alone, without a code, before asking for a text; a mismatch shows
        /// the outcome message or the generic invalid-password text. The send result is not
        /// branched on: whatever message TrySendText returns is shown.
        /// </summary>
        private void ButtonTextCode_Click(object sender, EventArgs e)
        {
            if (_viewModel.IsBusy)
            {
                return;
            }

            var attempt = PrineZo.Security.AuthService.Instance.CheckPassword(
                _viewModel.Username,
                _viewModel.Password);
            if (!attempt.PasswordMatched)
            {
                ShowSignInMessage(string.IsNullOrWhiteSpace(attempt.Message)
                    ? Strings.Password_Invalid
                    : attempt.Message);
                return;
            }

            var repository = new SecondSignInDatabase();
            string message;
            repository.TrySendText(attempt.UserId, out message);
            ShowSignInMessage(message);
        }

        /// <summary>
        /// Lets a user with a matched password set up the second step on demand. Refuses, in this
        /// order: kiosk PCs, a wrong password, no stored state, a missing secret key, and a step
        /// already confirmed.
        /// </summary>
        private void ButtonSetUp_Click(object sender, EventArgs e)
        {
            if (_viewModel.IsBusy)
            {
                return;
            }

            // A kiosk PC never keeps a second-step setup.
            if (KioskModeOn())
            {
                ShowSignInMessage(Strings.Login_KioskMustSetUp);
                return;
            }

            var attempt = PrineZo.Security.AuthService.Instance.CheckPassword(
                _viewModel.Username,
                _viewModel.Password);
            if (!attempt.PasswordMatched)
            {
                ShowSignInMessage(string.IsNullOrWhiteSpace(attempt.Message)
                    ? Strings.Password_Invalid
                    : attempt.Message);
                return;
            }

            var state = new SecondSignInDatabase().Load(attempt.UserId);
            if (state == null)
            {
                ShowSignInMessage(Strings.Login_SecondStepUnavailable);
                return;
            }
            if (state.KeyMissing)
            {
                ShowSignInMessage(Strings.Get("Login_SecondStepSecretMissing"));
                return;
            }

            if (state.TotpConfirmed)
            {
                ShowSignInMessage(Strings.Login_AlreadySetUp);
                return;
            }

            // A message shows only when setup reports success; cancelling shows nothing.
            if (FormSecondSignInSetup.ShowForUser(this, attempt.UserId, attempt.Username))
            {
                ShowSignInMessage(Strings.Login_SecondStepSaved);
            }
        }

        /// <summary>
        /// All inline sign-in messages share the failed-sign-in title.
        /// </summary>
        private void ShowSignInMessage(string message)
        {
            FormPromptResponse.Show(Strings.Login_FailedTitle, message, Strings.Common_OK, false, "", "", true, "", false, this);
        }

        /// <summary>
        /// Handles Enter in both the password and code boxes; SuppressKeyPress stops the key
        /// reaching the box. EnterMovesToCode decides from the source box, whether the code is
        /// empty and whether the code field shows; otherwise Enter clicks Log in, which does
        /// nothing while busy.
        /// </summary>
        private void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
            {
                return;
            }

            e.SuppressKeyPress = true;
            var codeEmpty = string.IsNullOrWhiteSpace(TextBoxCode.Text);
            if (PrineZo.Security.LoginCodeCue.EnterMovesToCode(
                    sender == TextBoxPassword,
                    codeEmpty,
                    TextBoxCode.Visible))
            {
                TextBoxCode.Focus();
            }
            else
            {
                ButtonLogin.PerformClick();
            }
        }

        /// <summary>
        /// Runs for the username, password and code boxes.
        /// </summary>
        private void SignInField_TextChanged(object sender, EventArgs e)
        {
            // Editing the username drops a kept password and code prompt;
            // typing a code clears the previous code error.
            if (sender == TextBoxUsername && (_passwordKept || _awaitingCode || _offerSetup))
            {
                // ClearKeptPassword already rearranges the form, so the handler returns.
                ClearKeptPassword();
                return;
            }

            if (sender == TextBoxCode && !_clearingCode && TextBoxCode.Text.Length > 0)
            {
                _codeError = string.Empty;
            }

            ArrangeSignIn();
        }

        /// <summary>
        /// Replaces any running timer with a fresh one, so each matched attempt restarts the full
        /// sixty seconds (60000 ms).
        /// </summary>
        private void KeepMatchedPassword()
        {
            _passwordKept = true;
            StopPasswordKeepTimer();
            _passwordKeepTimer = new System.Windows.Forms.Timer { Interval = 60000 };
            _passwordKeepTimer.Tick += PasswordKeepTimer_Tick;
            _passwordKeepTimer.Start();
        }

        /// <summary>
        /// ClearKeptPassword stops and disposes this timer, so it fires at most once.
        /// </summary>
        private void PasswordKeepTimer_Tick(object sender, EventArgs e)
        {
            ClearKeptPassword();
        }

        /// <summary>
        /// Ends the keep state without touching the boxes; Dispose uses this while the controls are
        /// being torn down.
        /// </summary>
        private void StopPasswordKeep()
        {
            _passwordKept = false;
            StopPasswordKeepTimer();
        }

        /// <summary>
        /// Unhooks and disposes the timer so no later tick reaches the form; does nothing when no
        /// timer exists.
        /// </summary>
        private void StopPasswordKeepTimer()
        {
            if (_passwordKeepTimer == null)
            {
                return;
            }

            _passwordKeepTimer.Stop();
            _passwordKeepTimer.Tick -= PasswordKeepTimer_Tick;
            _passwordKeepTimer.Dispose();
            _passwordKeepTimer = null;
        }

        // Drops the typed password and the code prompt.
        private void ClearKeptPassword()
        {
            // Flags are reset before the disposed check so the state is cleared even for a closed
            // form; the boxes and view model are only touched while the form is alive.
            StopPasswordKeep();
            _forceCodePrompt = false;
            _awaitingCode = false;
            _offerSetup = false;
            _codeError = string.Empty;
            if (IsDisposed)
            {
                return;
            }

            ClearCodeBox();
            TextBoxPassword.Clear();
            if (_viewModel.Password.Length > 0)
            {
                _viewModel.Password = string.Empty;
            }
            ArrangeSignIn();
        }

        /// <summary>
        /// Marks the code as wrong: the field stays up, the hint becomes the error (the outcome
        /// message, or the default wrong-code text when it is blank), and the old code is removed.
        /// </summary>
        private void PrepareCodeRetry(string message)
        {
            _awaitingCode = true;
            _forceCodePrompt = true;
            _codeError = string.IsNullOrWhiteSpace(message) ? Strings.Login_CodeWrong : message;
            ClearCodeBox();
            ArrangeSignIn();
        }

        /// <summary>
        /// Does nothing when the box is already empty, so no extra TextChanged fires.
        /// </summary>
        private void ClearCodeBox()
        {
            if (IsDisposed || TextBoxCode.Text.Length == 0)
            {
                return;
            }

            _clearingCode = true;
            try
            {
                TextBoxCode.Clear();
            }

            finally
            {
                _clearingCode = false;
            }
        }

        /// <summary>
        /// Like ClearKeptPassword but keeps the typed password and its timer; called when the
        /// window is shown.
        /// </summary>
        private void ResetSecondStepForThisSignIn()
        {
            _forceCodePrompt = false;
            _awaitingCode = false;
            _offerSetup = false;
            _codeError = string.Empty;
            if (IsDisposed)
            {
                return;
            }

            ClearCodeBox();
            ArrangeSignIn();
        }

        // Picks which step-two controls this sign-in form shows and where.
        private void ArrangeSignIn()
        {
            // Called from handlers that can run during or after closing, so a disposed form is
            // left alone.
            if (IsDisposed)
            {
                return;
            }

            // The code field is asked for while a code is awaited, forced, or has an error; the
            // policy helpers make the final call for it and the set-up button.
            var showCode = PrineZo.Security.LoginCodeCue.ShowCodeField(
                _awaitingCode || _forceCodePrompt || _codeError.Length > 0);
            var showSetupButton = PrineZo.Security.LoginCodeCue.ShowSetupButton(
                _offerSetup,
                KioskModeOn());
            // Text codes are offered only alongside the code field.
            var showTextButton = showCode && _textCodesReady;
            // Computed before visibility changes, so focus moves only when the code field is about
            // to appear, not on every rearrange.
            var shouldFocusCode = showCode && !TextBoxCode.Visible && TextBoxCode.Enabled;
            var hasCodeError = _codeError.Length > 0;

            LabelCode.Visible = showCode;
            TextBoxCode.Visible = showCode;
            TextBoxCode.TabStop = showCode;
            TextBoxCode.BackColor = Color.White;
            TextBoxCode.BorderStyle = BorderStyle.FixedSingle;
            LabelCodeHint.Text = hasCodeError ? _codeError : Strings.Login_CodeHint;
            LabelCodeHint.ForeColor = hasCodeError ? RockTheme.Danger : RockTheme.Icon;
            LabelCodeHint.Visible = showCode;
            ButtonTextCode.Visible = showTextButton;
            ButtonTextCode.TabStop = showTextButton;
            ButtonSetUp.Visible = showSetupButton;
            ButtonSetUp.TabStop = showSetupButton;
            CheckRemember.TabStop = CheckRemember.Visible;
            ComboBoxChurches.TabStop = ComboBoxChurches.Visible;
            ButtonModuleHelp.TabStop = true;

            // Scale the logical layout rows to the DPI-scaled controls.
            float layoutScale = DeviceDpi / 96f;

            // Example: at 144 DPI the scale is 1.5, so the logical row positions are applied at
            // one and a half times their size.
            var rows = LoginCodeFieldLayout.Place(
                showCode,
                CheckRemember.Visible,
                showSetupButton,
                LabelChurch.Visible);
            LoginCodeFieldLayout.Apply(
                rows,
                layoutScale,
                LabelCode,
                TextBoxCode,
                LabelCodeHint,
                CheckRemember,
                ButtonLogin,
                ButtonTextCode,
                ButtonSetUp,
                LabelChurch,
                ComboBoxChurches,
                PanelSignInCard);

            // Size the window to hold the header, the bottom bar and the card.
            var cardHeight = LoginCodeFieldLayout.ScaleLength(rows.CardHeight, layoutScale);
            // Example: with the designer heights 64 and 72, body padding of 16 on each side (32
            // vertical) and a scaled card height of 500, the client height becomes 668.
            var desiredHeight = RockHeaderBar.Height
                + RockBottomBar.Height
                + TableLoginBody.Padding.Vertical
                + cardHeight;
            // Resizing only on a change avoids a resize on every keystroke.
            if (ClientSize.Height != desiredHeight)
            {
                ClientSize = new Size(ClientSize.Width, desiredHeight);
            }

            if (shouldFocusCode)
            {
                TextBoxCode.Focus();
            }
        }

        // Tab walks the visible stops in a fixed order.
        protected override bool ProcessTabKey(bool forward)
        {
            // When the list yields no stop, default tab handling takes over.
            var next = NextSignInStop(forward);
            if (next == null)
            {
                return base.ProcessTabKey(forward);
            }
            next.Focus();
            return true;
        }

        /// <summary>
        /// Lists the stops in Tab order and marks each reachable only if visible, enabled and a tab
        /// stop; current stays -1 when focus is outside the list. LoginTabOrder.Next picks the next
        /// reachable index in the given direction, and a negative result returns null.
        /// </summary>
        private Control NextSignInStop(bool forward)
        {
            var candidates = new Control[] {
                TextBoxUsername,
                TextBoxPassword,
                TextBoxCode,
                ButtonLogin,
                ButtonTextCode,
                ButtonSetUp,
                ComboBoxChurches,
                ButtonModuleHelp,
                CheckRemember,
            };
            var reachable = new bool[candidates.Length];
            var current = -1;
            var active = ActiveControl;
            for (var index = 0; index < candidates.Length; index++)
            {
                reachable[index] = candidates[index].Visible
                    && candidates[index].Enabled
                    && candidates[index].TabStop;
                if (ReferenceEquals(active, candidates[index]))
                {
                    current = index;
                }
            }
            var next = PrineZo.UI.LoginTabOrder.Next(current, forward, reachable);
            return next < 0 ? null : candidates[next];
        }

        /// <summary>
        /// Releases the logo lease and stops the keep timer before the designer components go.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseLoadedMinistryLogo();
                StopPasswordKeep();
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls with designer sizes and positions; ArrangeSignIn later moves the
        /// second-step controls and resizes the window, so these values are starting points. The
        /// code field, its hint, the text-code and set-up buttons and the church picker start
        /// hidden with TabStop off, and the code box holds at most 16 characters. Only the password
        /// box's Enter handler is hooked here; the constructor hooks the code box.
        /// </summary>
        private void InitializeComponent()
        {
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.FlowHeaderLeft = new System.Windows.Forms.FlowLayoutPanel();
            this.PictureBoxMinistryLogo = new System.Windows.Forms.PictureBox();
            this.LabelMinistryName = new System.Windows.Forms.Label();
            this.ButtonModuleHelp = new PrineZo.UI.RockPillButton();
            this.LabelBuildVersion = new System.Windows.Forms.Label();
            this.TableLoginBody = new System.Windows.Forms.TableLayoutPanel();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.PanelSignInCard = new PrineZo.UI.RockCardPanel();
            this.PictureBoxUsernameIcon = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.TextBoxUsername = new System.Windows.Forms.TextBox();
            this.PictureBoxPasswordIcon = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.TextBoxPassword = new System.Windows.Forms.TextBox();
            this.ButtonLogin = new PrineZo.UI.RockPillButton();
            this.LabelCode = new System.Windows.Forms.Label();
            this.TextBoxCode = new System.Windows.Forms.TextBox();
            this.LabelCodeHint = new System.Windows.Forms.Label();
            this.CheckRemember = new System.Windows.Forms.CheckBox();
            this.ButtonTextCode = new PrineZo.UI.RockPillButton();
            this.ButtonSetUp = new PrineZo.UI.RockPillButton();
            this.PictureBoxLoading = new System.Windows.Forms.PictureBox();
            this.LabelChurch = new System.Windows.Forms.Label();
            this.ComboBoxChurches = new System.Windows.Forms.ComboBox();
            this.RockHeaderBar.SuspendLayout();
            this.FlowHeaderLeft.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxMinistryLogo)).BeginInit();
            this.TableLoginBody.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.PanelSignInCard.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxUsernameIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxPasswordIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxLoading)).BeginInit();
            this.SuspendLayout();
            //
            // RockHeaderBar - navy band across the top
            //
            this.RockHeaderBar.BackColor = RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Controls.Add(this.FlowHeaderLeft);
            this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.RockHeaderBar.ForeColor = RockTheme.HeaderText;
            this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new System.Drawing.Size(780, 64);
            //
            // LabelBrand - "Rock" / "IT" brand lockup
            //
            this.LabelBrand.BackColor = RockTheme.Header;
            this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
            this.LabelBrand.ForeColor = RockTheme.HeaderText;
            this.LabelBrand.Location = new System.Drawing.Point(16, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new System.Drawing.Size(200, 32);
            this.LabelBrand.Text = Strings.Login_LabelBrand_Text;
            this.LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle - right-aligned header title
            //
            this.LabelPageTitle.BackColor = RockTheme.Header;
            this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F);
            this.LabelPageTitle.ForeColor = RockTheme.HeaderText;
            this.LabelPageTitle.Location = new System.Drawing.Point(360, 16);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new System.Drawing.Size(404, 32);
            this.LabelPageTitle.Text = Strings.Login_LabelPageTitle_Text;
            this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.RockHeaderBar.TabIndex = 0;
            //
            // FlowHeaderLeft - holds the church logo (hidden by default)
            //
            this.FlowHeaderLeft.AutoSize = true;
            this.FlowHeaderLeft.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.FlowHeaderLeft.BackColor = RockTheme.Header;
            this.FlowHeaderLeft.Controls.Add(this.PictureBoxMinistryLogo);
            this.FlowHeaderLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.FlowHeaderLeft.Location = new System.Drawing.Point(0, 0);
            this.FlowHeaderLeft.Margin = new System.Windows.Forms.Padding(0);
            this.FlowHeaderLeft.MaximumSize = new System.Drawing.Size(640, 96);
            this.FlowHeaderLeft.Name = "FlowHeaderLeft";
            this.FlowHeaderLeft.Padding = new System.Windows.Forms.Padding(16, 12, 8, 12);
            this.FlowHeaderLeft.Size = new System.Drawing.Size(252, 96);
            this.FlowHeaderLeft.TabIndex = 1;
            this.FlowHeaderLeft.Visible = false;
            this.FlowHeaderLeft.WrapContents = false;
            //
            // PictureBoxMinistryLogo - church logo
            //
            this.PictureBoxMinistryLogo.BackColor = RockTheme.Header;
            this.PictureBoxMinistryLogo.Image = global::PrineZo.Properties.Resources.MelronorHeaderLogo;
            this.PictureBoxMinistryLogo.Location = new System.Drawing.Point(16, 12);
            this.PictureBoxMinistryLogo.Margin = new System.Windows.Forms.Padding(0, 0, 12, 0);
            this.PictureBoxMinistryLogo.Name = "PictureBoxMinistryLogo";
            this.PictureBoxMinistryLogo.Size = new System.Drawing.Size(220, 72);
            this.PictureBoxMinistryLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.PictureBoxMinistryLogo.TabIndex = 5;
            this.PictureBoxMinistryLogo.TabStop = false;
            this.PictureBoxMinistryLogo.Visible = false;
            //
            // LabelMinistryName - church name at the top of the card
            //
            this.LabelMinistryName.AutoEllipsis = true;
            this.LabelMinistryName.BackColor = RockTheme.Card;
            this.LabelMinistryName.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
            this.LabelMinistryName.ForeColor = RockTheme.Label;
            this.LabelMinistryName.Location = new System.Drawing.Point(36, 16);
            this.LabelMinistryName.Margin = new System.Windows.Forms.Padding(0);
            this.LabelMinistryName.MaximumSize = new System.Drawing.Size(528, 36);
            this.LabelMinistryName.Name = "LabelMinistryName";
            this.LabelMinistryName.Size = new System.Drawing.Size(528, 36);
            this.LabelMinistryName.TabIndex = 6;
            this.LabelMinistryName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.LabelMinistryName.Visible = false;
            //
            // ButtonModuleHelp - Help action button (red; opens General Help)
            //
            this.ButtonModuleHelp.AccessibleName = Strings.Login_ButtonModuleHelp_AccessibleName;
            this.ButtonModuleHelp.BackColor = RockTheme.Header;
            this.ButtonModuleHelp.CenterText = true;
            this.ButtonModuleHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonModuleHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonModuleHelp.ForeColor = RockTheme.Danger;
            this.ButtonModuleHelp.IsDanger = true;
            this.ButtonModuleHelp.Location = new System.Drawing.Point(16, 12);
            this.ButtonModuleHelp.Name = "ButtonModuleHelp";
            this.ButtonModuleHelp.Size = new System.Drawing.Size(120, 48);
            this.ButtonModuleHelp.TabIndex = 7;
            this.ButtonModuleHelp.TabStop = true;
            this.ButtonModuleHelp.Text = Strings.Login_ButtonModuleHelp_Text;
            this.ButtonModuleHelp.UseVisualStyleBackColor = false;
            this.ButtonModuleHelp.Click += new System.EventHandler(this.ButtonModuleHelp_Click);
            //
            // LabelBuildVersion - right side of the bottom bar
            //
            this.LabelBuildVersion.AccessibleName = Strings.Login_LabelBuildVersion_AccessibleName;
            this.LabelBuildVersion.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.LabelBuildVersion.AutoEllipsis = true;
            this.LabelBuildVersion.BackColor = RockTheme.Header;
            this.LabelBuildVersion.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.LabelBuildVersion.ForeColor = RockTheme.PillIcon;
            this.LabelBuildVersion.Location = new System.Drawing.Point(596, 25);
            this.LabelBuildVersion.Name = "LabelBuildVersion";
            this.LabelBuildVersion.Size = new System.Drawing.Size(168, 22);
            this.LabelBuildVersion.TabIndex = 4;
            this.LabelBuildVersion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // RockBottomBar - navy strip at the bottom
            //
            this.RockBottomBar.BackColor = RockTheme.Header;
            this.RockBottomBar.Controls.Add(this.ButtonModuleHelp);
            this.RockBottomBar.Controls.Add(this.LabelBuildVersion);
            this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.RockBottomBar.ForeColor = RockTheme.HeaderText;
            this.RockBottomBar.Location = new System.Drawing.Point(0, 620);
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new System.Drawing.Size(780, 72);
            this.RockBottomBar.TabIndex = 2;
            //
            // TableLoginBody - centers the login card between header and bottom bar
            //
            this.TableLoginBody.BackColor = RockTheme.Page;
            this.TableLoginBody.ColumnCount = 1;
            this.TableLoginBody.ColumnStyles.Clear();
            this.TableLoginBody.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLoginBody.Controls.Add(this.PanelSignInCard, 0, 0);
            this.TableLoginBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLoginBody.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.TableLoginBody.Location = new System.Drawing.Point(0, 96);
            this.TableLoginBody.Name = "TableLoginBody";
            this.TableLoginBody.Padding = new System.Windows.Forms.Padding(16);
            this.TableLoginBody.RowCount = 1;
            this.TableLoginBody.RowStyles.Clear();
            this.TableLoginBody.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLoginBody.Size = new System.Drawing.Size(780, 524);
            this.TableLoginBody.TabIndex = 1;
            //
            // PanelSignInCard - rounded card with input fields, Pill buttons, and checkbox
            //
            this.PanelSignInCard.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.PanelSignInCard.BackColor = RockTheme.Card;
            this.PanelSignInCard.Controls.Add(this.LabelMinistryName);
            this.PanelSignInCard.Controls.Add(this.PictureBoxUsernameIcon);
            this.PanelSignInCard.Controls.Add(this.label1);
            this.PanelSignInCard.Controls.Add(this.TextBoxUsername);
            this.PanelSignInCard.Controls.Add(this.PictureBoxPasswordIcon);
            this.PanelSignInCard.Controls.Add(this.label2);
            this.PanelSignInCard.Controls.Add(this.TextBoxPassword);
            this.PanelSignInCard.Controls.Add(this.ButtonLogin);
            this.PanelSignInCard.Controls.Add(this.LabelCode);
            this.PanelSignInCard.Controls.Add(this.TextBoxCode);
            this.PanelSignInCard.Controls.Add(this.LabelCodeHint);
            this.PanelSignInCard.Controls.Add(this.CheckRemember);
            this.PanelSignInCard.Controls.Add(this.ButtonTextCode);
            this.PanelSignInCard.Controls.Add(this.ButtonSetUp);
            this.PanelSignInCard.Controls.Add(this.PictureBoxLoading);
            this.PanelSignInCard.Controls.Add(this.LabelChurch);
            this.PanelSignInCard.Controls.Add(this.ComboBoxChurches);
            this.PanelSignInCard.Location = new System.Drawing.Point(74, 26);
            this.PanelSignInCard.Margin = new System.Windows.Forms.Padding(0);
            this.PanelSignInCard.Name = "PanelSignInCard";
            this.PanelSignInCard.Size = new System.Drawing.Size(600, 674);
            this.PanelSignInCard.TabIndex = 0;
            //
            // PictureBoxUsernameIcon - Lucide user glyph beside the username label
            //
            this.PictureBoxUsernameIcon.BackColor = RockTheme.Card;
            this.PictureBoxUsernameIcon.Image = global::PrineZo.Properties.Resources.LucideUserIcon;
            this.PictureBoxUsernameIcon.Location = new System.Drawing.Point(36, 72);
            this.PictureBoxUsernameIcon.Name = "PictureBoxUsernameIcon";
            this.PictureBoxUsernameIcon.Size = new System.Drawing.Size(44, 44);
            this.PictureBoxUsernameIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.PictureBoxUsernameIcon.TabIndex = 8;
            this.PictureBoxUsernameIcon.TabStop = false;
            //
            // label1 - "Username"
            //
            this.label1.AutoSize = true;
            this.label1.BackColor = RockTheme.Card;
            this.label1.Font = new System.Drawing.Font("Segoe UI Semibold", 18F);
            this.label1.ForeColor = RockTheme.Label;
            this.label1.Location = new System.Drawing.Point(92, 80);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(127, 32);
            this.label1.TabIndex = 4;
            this.label1.Text = Strings.Login_label1_Text;
            //
            // TextBoxUsername
            //
            this.TextBoxUsername.BackColor = Color.White;
            this.TextBoxUsername.BorderStyle = BorderStyle.FixedSingle;
            this.TextBoxUsername.Font = new System.Drawing.Font("Segoe UI", 20F);
            this.TextBoxUsername.ForeColor = RockTheme.Label;
            this.TextBoxUsername.Location = new System.Drawing.Point(36, 132);
            this.TextBoxUsername.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.TextBoxUsername.Name = "TextBoxUsername";
            this.TextBoxUsername.Size = new System.Drawing.Size(528, 43);
            this.TextBoxUsername.TabIndex = 0;
            //
            // PictureBoxPasswordIcon - Lucide lock glyph beside the password label
            //
            this.PictureBoxPasswordIcon.BackColor = RockTheme.Card;
            this.PictureBoxPasswordIcon.Image = global::PrineZo.Properties.Resources.LucideLock;
            this.PictureBoxPasswordIcon.Location = new System.Drawing.Point(36, 200);
            this.PictureBoxPasswordIcon.Name = "PictureBoxPasswordIcon";
            this.PictureBoxPasswordIcon.Size = new System.Drawing.Size(44, 44);
            this.PictureBoxPasswordIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.PictureBoxPasswordIcon.TabIndex = 9;
            this.PictureBoxPasswordIcon.TabStop = false;
            //
            // label2 - "Password"
            //
            this.label2.AutoSize = true;
            this.label2.BackColor = RockTheme.Card;
            this.label2.Font = new System.Drawing.Font("Segoe UI Semibold", 18F);
            this.label2.ForeColor = RockTheme.Label;
            this.label2.Location = new System.Drawing.Point(92, 208);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(119, 32);
            this.label2.TabIndex = 2;
            this.label2.Text = Strings.Login_label2_Text;
            //
            // TextBoxPassword
            //
            this.TextBoxPassword.BackColor = Color.White;
            this.TextBoxPassword.BorderStyle = BorderStyle.FixedSingle;
            this.TextBoxPassword.Font = new System.Drawing.Font("Segoe UI", 20F);
            this.TextBoxPassword.ForeColor = RockTheme.Label;
            this.TextBoxPassword.Location = new System.Drawing.Point(36, 260);
            this.TextBoxPassword.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.TextBoxPassword.Name = "TextBoxPassword";
            this.TextBoxPassword.UseSystemPasswordChar = true;
            this.TextBoxPassword.Size = new System.Drawing.Size(528, 43);
            this.TextBoxPassword.TabIndex = 1;
            this.TextBoxPassword.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtPassword_KeyDown);
            //
            // ButtonLogin - primary Log in action button
            //
            this.ButtonLogin.BackColor = RockTheme.Card;
            this.ButtonLogin.CenterText = true;
            this.ButtonLogin.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonLogin.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
            this.ButtonLogin.ForeColor = Color.White;
            this.ButtonLogin.IsPrimary = true;
            this.ButtonLogin.Location = new System.Drawing.Point(36, 500);
            this.ButtonLogin.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ButtonLogin.Name = "ButtonLogin";
            this.ButtonLogin.Size = new System.Drawing.Size(250, 48);
            this.ButtonLogin.TabIndex = 3;
            this.ButtonLogin.Text = Strings.Login_ButtonLogin_Text;
            this.ButtonLogin.UseVisualStyleBackColor = false;
            this.ButtonLogin.Click += new System.EventHandler(this.btnLogin_Click);
            //
            // LabelCode - "Second step code"
            //
            this.LabelCode.AutoSize = true;
            this.LabelCode.BackColor = RockTheme.Card;
            this.LabelCode.Font = new System.Drawing.Font("Segoe UI Semibold", 18F);
            this.LabelCode.ForeColor = RockTheme.Label;
            this.LabelCode.Location = new System.Drawing.Point(36, 312);
            this.LabelCode.Name = "LabelCode";
            this.LabelCode.Size = new System.Drawing.Size(160, 32);
            this.LabelCode.TabIndex = 11;
            this.LabelCode.Text = Strings.Login_LabelCode_Text;
            this.LabelCode.Visible = false;
            //
            // TextBoxCode - code entry for the second step
            //
            this.TextBoxCode.BackColor = Color.White;
            this.TextBoxCode.BorderStyle = BorderStyle.FixedSingle;
            this.TextBoxCode.Font = new System.Drawing.Font("Segoe UI", 20F);
            this.TextBoxCode.ForeColor = RockTheme.Label;
            this.TextBoxCode.Location = new System.Drawing.Point(36, 348);
            this.TextBoxCode.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.TextBoxCode.MaxLength = 16;
            this.TextBoxCode.Name = "TextBoxCode";
            this.TextBoxCode.Size = new System.Drawing.Size(528, 43);
            this.TextBoxCode.TabIndex = 2;
            this.TextBoxCode.TabStop = false;
            this.TextBoxCode.Visible = false;
            //
            // LabelCodeHint - says where the code comes from
            //
            this.LabelCodeHint.AutoSize = false;
            this.LabelCodeHint.BackColor = RockTheme.Card;
            this.LabelCodeHint.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.LabelCodeHint.ForeColor = RockTheme.Icon;
            this.LabelCodeHint.Location = new System.Drawing.Point(36, 400);
            this.LabelCodeHint.Name = "LabelCodeHint";
            this.LabelCodeHint.Size = new System.Drawing.Size(528, 44);
            this.LabelCodeHint.TabIndex = 13;
            this.LabelCodeHint.Text = Strings.Login_CodeHint;
            this.LabelCodeHint.Visible = false;
            //
            // CheckRemember - "Remember this PC"
            //
            this.CheckRemember.AutoSize = false;
            this.CheckRemember.BackColor = RockTheme.Card;
            this.CheckRemember.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.CheckRemember.ForeColor = RockTheme.Label;
            this.CheckRemember.Location = new System.Drawing.Point(36, 452);
            this.CheckRemember.Name = "CheckRemember";
            this.CheckRemember.Size = new System.Drawing.Size(528, 36);
            this.CheckRemember.TabIndex = 8;
            this.CheckRemember.Text = Strings.Login_CheckRemember_Text;
            //
            // ButtonTextCode - light "Text me a code" Pill action button
            //
            this.ButtonTextCode.BackColor = RockTheme.Card;
            this.ButtonTextCode.CenterText = true;
            this.ButtonTextCode.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonTextCode.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonTextCode.ForeColor = RockTheme.Header;
            this.ButtonTextCode.IsLight = true;
            this.ButtonTextCode.Location = new System.Drawing.Point(300, 500);
            this.ButtonTextCode.Name = "ButtonTextCode";
            this.ButtonTextCode.Size = new System.Drawing.Size(264, 48);
            this.ButtonTextCode.TabIndex = 4;
            this.ButtonTextCode.TabStop = false;
            this.ButtonTextCode.Visible = false;
            this.ButtonTextCode.Text = Strings.Login_ButtonTextCode_Text;
            this.ButtonTextCode.UseVisualStyleBackColor = false;
            this.ButtonTextCode.Click += new System.EventHandler(this.ButtonTextCode_Click);
            //
            // ButtonSetUp - light "Set up second step" Pill action button
            //
            this.ButtonSetUp.BackColor = RockTheme.Card;
            this.ButtonSetUp.CenterText = true;
            this.ButtonSetUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonSetUp.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
            this.ButtonSetUp.ForeColor = RockTheme.Header;
            this.ButtonSetUp.IsLight = true;
            this.ButtonSetUp.Location = new System.Drawing.Point(36, 560);
            this.ButtonSetUp.Name = "ButtonSetUp";
            this.ButtonSetUp.Size = new System.Drawing.Size(528, 48);
            this.ButtonSetUp.TabIndex = 5;
            this.ButtonSetUp.TabStop = false;
            this.ButtonSetUp.Visible = false;
            this.ButtonSetUp.Text = Strings.Login_ButtonSetUp_Text;
            this.ButtonSetUp.UseVisualStyleBackColor = false;
            this.ButtonSetUp.Click += new System.EventHandler(this.ButtonSetUp_Click);
            //
            // PictureBoxLoading - busy spinner, hidden until login is in progress
            //
            this.PictureBoxLoading.BackColor = RockTheme.Card;
            this.PictureBoxLoading.Image = global::PrineZo.Properties.Resources.Spinner2;
            this.PictureBoxLoading.Location = new System.Drawing.Point(268, 224);
            this.PictureBoxLoading.Name = "PictureBoxLoading";
            this.PictureBoxLoading.Size = new System.Drawing.Size(64, 64);
            this.PictureBoxLoading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.PictureBoxLoading.TabIndex = 6;
            this.PictureBoxLoading.TabStop = false;
            this.PictureBoxLoading.Visible = false;
            //
            // LabelChurch - shown only when more than one church is registered
            //
            this.LabelChurch.AutoSize = false;
            this.LabelChurch.BackColor = RockTheme.Card;
            this.LabelChurch.Font = new System.Drawing.Font("Segoe UI Semibold", 18F);
            this.LabelChurch.ForeColor = RockTheme.Label;
            this.LabelChurch.Location = new System.Drawing.Point(36, 620);
            this.LabelChurch.Name = "LabelChurch";
            this.LabelChurch.Size = new System.Drawing.Size(156, 40);
            this.LabelChurch.TabIndex = 10;
            this.LabelChurch.Text = Strings.Login_LabelChurch_Text;
            this.LabelChurch.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.LabelChurch.Visible = false;
            //
            // ComboBoxChurches - dropdown list of registered churches
            //
            this.ComboBoxChurches.BackColor = Color.White;
            this.ComboBoxChurches.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxChurches.Font = new System.Drawing.Font("Segoe UI", 16F);
            this.ComboBoxChurches.ForeColor = RockTheme.Label;
            this.ComboBoxChurches.Location = new System.Drawing.Point(204, 620);
            this.ComboBoxChurches.Name = "ComboBoxChurches";
            this.ComboBoxChurches.Size = new System.Drawing.Size(360, 38);
            this.ComboBoxChurches.TabIndex = 6;
            this.ComboBoxChurches.TabStop = false;
            this.ComboBoxChurches.Visible = false;
            this.ComboBoxChurches.SelectedIndexChanged += new System.EventHandler(this.Churches_SelectedIndexChanged);
            //
            // FormLogin
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = RockTheme.Page;
            this.ClientSize = new System.Drawing.Size(780, 856);
            this.Controls.Add(this.TableLoginBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ShowIcon = false;
            this.MinimizeBox = false;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MaximizeBox = false;
            this.Name = "FormLogin";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = Strings.Login_Form_Text;
            this.Load += new System.EventHandler(this.LoginForm_Load);
            this.RockHeaderBar.ResumeLayout(false);
            this.RockHeaderBar.PerformLayout();
            this.FlowHeaderLeft.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxMinistryLogo)).EndInit();
            this.TableLoginBody.ResumeLayout(false);
            this.RockBottomBar.ResumeLayout(false);
            this.PanelSignInCard.ResumeLayout(false);
            this.PanelSignInCard.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxUsernameIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxPasswordIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PictureBoxLoading)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Static initializers run in textual order, so this form is built while
        /// _firstAdministratorUserName below is still unset; the constructor does not read it, and
        /// LoginForm_Load runs later.
        /// </summary>
        private static readonly FormLogin _instance = new FormLogin();

        /// <summary>
        /// Set by PrepareAfterFirstAdministrator and emptied by LoginForm_Load after prefilling the
        /// username.
        /// </summary>
        private static string _firstAdministratorUserName = string.Empty;

        /// <summary>
        /// Combo box item pairing a church id with its caption; ToString supplies the text the
        /// combo box shows.
        /// </summary>
        private sealed class ChurchChoice
        {
            public int Id { get; }
            public string Caption { get; }

            public ChurchChoice(int id, string caption)
            {
                Id = id;
                // A null caption becomes empty so ToString never returns null.
                Caption = caption ?? string.Empty;
            }

            public override string ToString()
            {
                return Caption;
            }
        }
    }
}
