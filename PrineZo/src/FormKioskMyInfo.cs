/*
 * Shows a touch kiosk window where a person signs in and then reviews and saves their own email,
 * phone, household address, contact choices and directory listing switches. Two panels share the
 * space between a header bar and a bottom bar: the sign-in panel shows first, Enter loads the
 * record through LoadMine and swaps in the editor, and SignOut clears everything and swaps back.
 * ForSignedIn skips the sign-in step by building the session from the app's current user; in that
 * case SignOut just closes the form. SaveMine re-reads the stored records, writes the fields
 * KioskEditPolicy allows now, and logs each change against the _saved* values. In kiosk mode, a
 * one-second timer compares the time since the last key press or form mouse move with a role-based
 * timeout, and asks the person before signing them out.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;
using PrineZo.Security;

namespace PrineZo
{
    /// <summary>A kiosk person's own information: sign in, then review and save the record.</summary>
    public sealed class FormKioskMyInfo : Form
    {
        /// <summary>
        /// True only for the screenshot sample. It stops sign-in, code texts, saving and the
        /// on-screen keyboard, and fills the editor with fixed example data instead.
        /// </summary>
        private readonly bool _sample;
        private readonly RockHeaderBar _header;
        private readonly Label _headerBrand;
        private readonly Label _headerTitle;
        private readonly RockBottomBar _bar;
        /// <summary>
        /// Set while base.ScaleControl runs, so PlaceKioskChrome and PlaceKioskHeader do not place
        /// controls in the middle of a DPI rescale.
        /// </summary>
        private bool _scaling;
        /// <summary>
        /// Guards PlaceKioskChrome against re-entry, because the SetBounds calls it makes can raise
        /// Resize, which calls it again.
        /// </summary>
        private bool _placingChrome;
        /// <summary>
        /// Stays false until the constructor has created every panel and bar, so any placement
        /// request made earlier is ignored.
        /// </summary>
        private bool _chromeReady;
        /// <summary>
        /// Ensures that only one deferred re-placement is posted after scaling, however many
        /// ScaleControl calls arrive.
        /// </summary>
        private bool _chromeQueued;

        // Sign-in page.
        private readonly TextBox _user, _password, _code;
        private readonly Label _signInMessage;

        // Editor page.
        private readonly TextBox _email, _phone, _address, _city, _state, _zip;
        private readonly CheckBox _newsletter;
        private readonly Label _newsletterNote;
        private readonly CheckBox _allowEmail, _allowText, _allowCall;
        private readonly CheckBox _listFamily, _listName, _listAddress, _listPhone, _listEmail, _listPicture;
        private readonly Panel _signIn;
        private readonly Panel _editor;
        /// <summary>
        /// Set only by ForSignedIn. It makes SignOut close the window instead of returning to the
        /// sign-in page.
        /// </summary>
        private bool _fromAppSession;
        /// <summary>
        /// Null while signed out; SaveMine and IdleTick do nothing then. When set, it supplies the
        /// PersonId to load, the UserId for logs and the role used to pick the idle timeout.
        /// </summary>
        private WebsiteKioskSignIn _session;
        /// <summary>
        /// Started only by Enter when KioskMode is on, and stopped by SignOut and on close.
        /// </summary>
        private readonly System.Windows.Forms.Timer _idle = new System.Windows.Forms.Timer { Interval = 1000 };
        /// <summary>
        /// UTC time of the last activity; IdleTick measures idle seconds from it. Enter and a
        /// confirmed still-there prompt reset it.
        /// </summary>
        private DateTime _last = DateTime.UtcNow;
        /// <summary>
        /// Together with _savedPhone and _savedAddress, this holds what the database held at the
        /// last load or save. LogChange compares against these, so an unchanged field writes no log
        /// row.
        /// </summary>
        private string _savedEmail = string.Empty;
        private string _savedPhone = string.Empty;
        /// <summary>
        /// Stored text flag for the saved phone. With _savedPhone it decides whether the phone hint
        /// shows. It defaults to true when the flag cannot be read.
        /// </summary>
        private bool _phoneTextable = true;
        /// <summary>
        /// True while the still-there prompt is open. The timer keeps ticking inside the modal
        /// dialog, and this stops a second prompt from stacking.
        /// </summary>
        private bool _warning;
        private string _savedAddress = string.Empty;
        private Label _phoneHint;

        public FormKioskMyInfo(bool sample = false)
        {
            LorleVelToolTips.Attach(this);
            _sample = sample;
            Text = Strings.Get("Newsletter_KioskMyInfo");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            KeyPreview = true;
            // Layout numbers below are in 96-DPI pixels and scaled by the screen ratio; at 144 DPI
            // the factor is 1.5, so the 980x720 client becomes 1470x1080 before FitKioskWindow
            // clamps it.
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(980, 720);
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 14F);
            _header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64 };
            _headerBrand = new Label
            {
                AutoSize = false, Location = new Point(20, 14), Size = new Size(200, 36),
                ForeColor = RockTheme.HeaderText, BackColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 16F), Text = Strings.Get("Newsletter_Brand")
            };
            _headerTitle = new Label
            {
                AutoSize = false, Location = new Point(240, 14), Size = new Size(720, 36),
                ForeColor = RockTheme.HeaderText, BackColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 16F), TextAlign = ContentAlignment.MiddleRight,
                Text = Strings.Get("Newsletter_KioskMyInfo")
            };
            _header.Controls.Add(_headerBrand);
            _header.Controls.Add(_headerTitle);
            Controls.Add(_header);

            // Not docked; PlaceKioskPage sets its bounds by hand so it fills the gap between the
            // header and the bottom bar.
            _signIn = new Panel { Dock = DockStyle.None, BackColor = RockTheme.Page };
            // Fields sit 84 pixels apart: a 28-pixel caption plus a 36-pixel box is 64, leaving a
            // 20-pixel gap.
            _user = Field(_signIn, Strings.Get("Newsletter_UserName"), 16);
            _password = Field(_signIn, Strings.Get("Newsletter_Password"), 100);
            _password.UseSystemPasswordChar = true;
            _code = Field(_signIn, Strings.Get("Login_LabelCode_Text"), 184);
            _signInMessage = new Label { AutoSize = false, Location = new Point(40, 268), Size = new Size(880, 48), ForeColor = RockTheme.Danger };
            _signIn.Controls.Add(_signInMessage);
            var login = WideButton(Strings.Get("Newsletter_SignIn"), 40, 328, 250, "KioskMyInfo_ButtonSignIn_ToolTip");
            login.Click += (_, _) => Enter();
            _signIn.Controls.Add(login);
            var sendCode = WideButton(Strings.Get("Login_ButtonTextCode_Text"), 306, 328, 300, "KioskMyInfo_ButtonTextCode_ToolTip");
            sendCode.Click += (_, _) => TextCode();
            // Hidden when TextCodesAvailable says no, which includes the case where that check
            // throws.
            sendCode.Visible = TextCodesAvailable();
            _signIn.Controls.Add(sendCode);
            var close = WideButton(Strings.Get("Newsletter_ButtonClose"), 622, 328, 250, "KioskMyInfo_ButtonClose_ToolTip");
            close.Click += (_, _) => Close();
            _signIn.Controls.Add(close);
            Controls.Add(_signIn);

            _editor = new Panel { Dock = DockStyle.None, BackColor = RockTheme.Page, Visible = false, AutoScroll = true };
            _email = Field(_editor, Strings.Get("Newsletter_Email"), 8);
            _phone = Field(_editor, Strings.Get("Newsletter_Phone"), 76);
            // Placed just under the phone box, which starts at 76 + 28 = 104 and ends at 140.
            _phoneHint = PhoneHintLabel.Create(_editor, 40, 140, 880, "LabelKioskPhoneHint");
            // The hint is refreshed when the focus leaves the phone box, not on each keystroke.
            _phone.Leave += (_, _) => RefreshPhoneHint();
            _address = Field(_editor, Strings.Get("Newsletter_Address"), 176);
            // City, state and zip share the row at 244. Each left edge starts 16 pixels after the
            // previous box ends: 40+400=440 to 456, and 456+140=596 to 612.
            _city = Field(_editor, Strings.Get("Newsletter_City"), 244, 40, 400);
            _state = Field(_editor, Strings.Get("Newsletter_State"), 244, 456, 140);
            _zip = Field(_editor, Strings.Get("Newsletter_Zip"), 244, 612, 280);
            _newsletter = Choice(_editor, Strings.Get("Newsletter_CheckNewsletterEmail"), 40, 324);
            // Shown only when RefreshNewsletter finds that the typed email cannot opt in.
            _newsletterNote = new Label { AutoSize = false, Location = new Point(360, 324), Size = new Size(560, 36), Text = Strings.Get("Newsletter_NeedEmail") };
            _editor.Controls.Add(_newsletterNote);
            _allowEmail = Choice(_editor, Strings.Get("Newsletter_AllowEmail"), 40, 368);
            _allowText = Choice(_editor, Strings.Get("Newsletter_AllowText"), 340, 368);
            _allowCall = Choice(_editor, Strings.Get("Newsletter_AllowCall"), 620, 368);
            _editor.Controls.Add(new Label
            {
                AutoSize = false, Location = new Point(40, 416), Size = new Size(880, 32),
                Font = new Font("Segoe UI Semibold", 14F),
                Text = Strings.Get("KioskMyInfo_DirectoryHeading")
            });
            // The key builds both the resource names for the caption and tooltip and the control's
            // Name.
            _listFamily = DirectoryChoice(_editor, "IncludeFamily", 40, 452);
            _listName = DirectoryChoice(_editor, "IncludeName", 340, 452);
            _listAddress = DirectoryChoice(_editor, "IncludeAddress", 620, 452);
            _listPhone = DirectoryChoice(_editor, "IncludePhone", 40, 496);
            _listEmail = DirectoryChoice(_editor, "IncludeEmail", 340, 496);
            _listPicture = DirectoryChoice(_editor, "IncludePicture", 620, 496);
            // Keeps the newsletter box's enabled state in step with the email as it is typed.
            _email.TextChanged += (_, _) => RefreshNewsletter();

            // Hidden on the sign-in page. Its Visible flag decides whether PlaceKioskPage ends the
            // page above the bar or at the client bottom.
            _bar = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72, Visible = false };
            var save = WideButton(Strings.Get("Newsletter_SaveMyInfo"), 16, 12, 280, "KioskMyInfo_ButtonSave_ToolTip");
            // WideButton makes buttons 56 high; 48 fits the 72-pixel bar with a 12-pixel top
            // margin.
            save.Size = new Size(280, 48);
            save.Click += (_, _) => SaveMine();
            var signOut = WideButton(Strings.Get("Newsletter_SignOut"), 312, 12, 180, "KioskMyInfo_ButtonSignOut_ToolTip");
            signOut.Size = new Size(180, 48);
            signOut.Click += (_, _) => SignOut();
            _bar.Controls.Add(save);
            _bar.Controls.Add(signOut);
            Controls.Add(_bar);

            Controls.Add(_editor);
            // Layout is allowed only from here on, once every panel exists.
            _chromeReady = true;
            _header.Resize += (_, _) => PlaceKioskChrome();
            Resize += (_, _) => PlaceKioskChrome();
            PlaceKioskChrome();

            foreach (var box in new[] { _user, _password, _code, _email, _phone, _address, _city, _state, _zip })
            {
                // Opens the app's on-screen keyboard when any text box gets focus, except in the
                // sample or while a screen check session is active.
                box.Enter += (_, _) => { if (_sample || ScreenCheckSession.IsActive) { return; } KioskOnScreenKeyboard.ShowAppKeyboard(this); };
            }

            _idle.Tick += (_, _) => IdleTick();
            // Closing stops idle checks and clears the password and code boxes.
            FormClosed += (_, _) => { _idle.Stop(); _password.Text = string.Empty; _code.Text = string.Empty; };

            // The sample opens straight on the filled editor, with no sign-in.
            if (sample)
            {
                _user.Text = "ada"; ShowEditorForSample();
            }
        }

        /// <summary>
        /// The window is fitted only once it is shown, when it has a handle and a screen to
        /// measure.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            FitKioskWindow();
            PlaceKioskChrome();
        }

        /// <summary>
        /// Clamps the client size to the screen's working area, capped at 1920x1080 and never below
        /// 640x480 client. Example: a 1366x728 work area with a 16x39 frame gives limits of
        /// 1350x689, so a 980x720 client becomes 980x689. The window is then moved back inside the
        /// work area, with its top-left corner winning when the window is still too large.
        /// </summary>
        private void FitKioskWindow()
        {
            if (IsDisposed || !IsHandleCreated || WindowState == FormWindowState.Minimized) { return; }
            Rectangle work = Screen.FromControl(this).WorkingArea;
            int maxW = Math.Min(work.Width, 1920);
            int maxH = Math.Min(work.Height, 1080);
            // During a screen check, the fixed 1920x1080 cap is used whatever the screen's size.
            if (ScreenCheckSession.IsActive)
            {
                maxW = 1920;
                maxH = 1080;
            }
            // Frame thickness (borders and title bar) is the outer size minus the client size; it
            // is clamped at zero.
            Size chrome = new Size(Math.Max(0, Width - ClientSize.Width), Math.Max(0, Height - ClientSize.Height));
            int maxClientW = Math.Max(640, maxW - chrome.Width);
            int maxClientH = Math.Max(480, maxH - chrome.Height);
            if (ClientSize.Width > maxClientW || ClientSize.Height > maxClientH)
            {
                ClientSize = new Size(
                    Math.Min(ClientSize.Width, maxClientW),
                    Math.Min(ClientSize.Height, maxClientH));
            }
            if (Top < work.Top) { Top = work.Top; }
            if (Left < work.Left) { Left = work.Left; }
            if (Bottom > work.Bottom) { Top = Math.Max(work.Top, work.Bottom - Height); }
            if (Right > work.Right) { Left = Math.Max(work.Left, work.Right - Width); }
        }

        public static void ShowSample(Form owner) => ScreenshotSampleWindow.Show(new FormKioskMyInfo(sample: true), owner);

        /// <summary>
        /// Signs in with user name, password and code. The password and code are cleared right
        /// after the call, whatever the result. A successful sign-in whose person cannot be loaded
        /// drops the session and shows a message, so the editor never opens without a record. On
        /// success the panels swap, and in kiosk mode idle timing starts from this moment.
        /// </summary>
        private void Enter()
        {
            if (_sample) { ShowEditorForSample(); return; }
            _signInMessage.Text = string.Empty;
            WebsiteKioskSignIn result = new UsersDatabase().SignInForKiosk(_user.Text, _password.Text, _code.Text);
            _password.Text = string.Empty;
            _code.Text = string.Empty;
            if (!result.Ok) { _signInMessage.Text = result.Message; return; }
            _session = result;
            if (!LoadMine())
            {
                _session = null;
                _signInMessage.Text = Strings.Get("Newsletter_MyInfoMissing");
                return;
            }
            _signIn.Visible = false;
            _editor.Visible = true;
            _bar.Visible = true;
            PlaceKioskChrome();
            _last = DateTime.UtcNow;
            if (global::PrineZo.Properties.Settings.Default.KioskMode) { _idle.Start(); }
        }

        /// <summary>
        /// Checks only the user name and password, then asks for a code to be texted to that user.
        /// The returned message is shown whether or not the send worked. The password is kept here,
        /// so Enter can use it together with the code.
        /// </summary>
        private void TextCode()
        {
            if (_sample) { return; }
            _signInMessage.Text = string.Empty;
            WebsiteKioskSignIn result = new UsersDatabase().CheckPasswordForKiosk(_user.Text, _password.Text);
            if (!result.Ok) { _signInMessage.Text = result.Message; return; }
            string sent;
            new SecondSignInDatabase().TrySendText(result.UserId, out sent);
            _signInMessage.Text = sent;
        }

        /// <summary>
        /// Any exception while checking the text-code policy hides the button rather than failing
        /// the constructor.
        /// </summary>
        private static bool TextCodesAvailable()
        {
            try
            {
                return SecondSignInPolicy.ShowTextCodeButton(SecondSignInDatabase.TwilioReady, SignInPlace.Kiosk);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false when there is no session, no positive PersonId, the person read throws, or
        /// no person comes back. Failures reading the text flag, the household or the contact
        /// choices are logged and the page still loads with fallbacks.
        /// </summary>
        private bool LoadMine()
        {
            if (_session == null || _session.PersonId <= 0) { return false; }
            PeopleDatabase.Person person;
            try
            {
                person = PeopleDatabase.Instance.GetPersonById(_session.PersonId, false);
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogError("My Information could not read person " + _session.PersonId + ".", error);
                return false;
            }
            if (person.PersonId <= 0) { return false; }

            _savedEmail = person.Email ?? string.Empty;
            _savedPhone = person.CellPhone ?? string.Empty;
            try { _phoneTextable = PeopleDatabase.Instance.CellPhoneIsTextable(person.PersonId); }
            catch (Exception error)
            {
                SimpleFileLogger.LogWarning("My Information could not read the text flag for person " + person.PersonId + ".", error);
                _phoneTextable = true;
            }
            _email.Text = _savedEmail;
            // The formatted number is shown only when Examine finds the saved phone textable;
            // otherwise the stored text is shown as it is.
            var examined = PhoneNumbers.Examine(_savedPhone, null);
            _phone.Text = examined.Textable ? examined.Display : _savedPhone;
            RefreshPhoneHint();

            FamilyDatabase.Family family = default;
            bool gotFamily = false;
            // gotFamily is true only when the read succeeds and returns a positive FamilyId.
            try { family = FamilyDatabase.Instance.GetFamilyById(person.FamilyId); gotFamily = family.FamilyId > 0; }
            catch (Exception error)
            {
                SimpleFileLogger.LogWarning("My Information could not read the household for person " + person.PersonId + ".", error);
            }
            if (!gotFamily)
            {
                // A person with no household is legitimate — clear the address fields and
                // skip this section rather than fault the whole page. The person fields still load.
                _savedAddress = string.Empty;
                _address.Text = string.Empty;
                _city.Text = string.Empty;
                _state.Text = string.Empty;
                _zip.Text = string.Empty;
            }
            else
            {
            _savedAddress = family.Address ?? string.Empty;
            _address.Text = _savedAddress;
            _city.Text = family.City ?? string.Empty;
            _state.Text = family.State ?? string.Empty;
            _zip.Text = family.Zip ?? string.Empty;
            _listFamily.Checked = family.IsIncludedInDirectory;
            _listName.Checked = family.IncludeNameInDirectory;
            _listAddress.Checked = family.IncludeAddressInDirectory;
            _listPhone.Checked = family.IncludePhoneInDirectory;
            _listEmail.Checked = family.IncludeEmailInDirectory;
            _listPicture.Checked = family.IncludePictureInDirectory;
            }
            // Address boxes are disabled without a household; SaveMine also checks FamilyId before
            // writing an address.
            _address.Enabled = gotFamily;
            _city.Enabled = gotFamily;
            _state.Enabled = gotFamily;
            _zip.Enabled = gotFamily;

            try
            {
                var outreach = PeopleDatabase.Instance.ReadOutreach(person.PersonId);
                // A null result leaves the contact checkboxes as they were.
                if (outreach != null)
                {
                    _newsletter.Checked = outreach.NewsletterByEmail;
                    _allowEmail.Checked = outreach.AllowEmail;
                    _allowText.Checked = outreach.AllowText;
                    _allowCall.Checked = outreach.AllowCall;
                }
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogWarning("My Information could not read contact choices for person " + person.PersonId + ".", error);
            }
            // Runs after the email is filled, so a stored newsletter opt-in is unchecked when the
            // loaded email cannot opt in.
            RefreshNewsletter();
            return true;
        }

        private void SaveMine()
        {
            // The person is read again so the save starts from the current stored record. Unlike
            // LoadMine, these reads are not wrapped in try/catch.
            if (_sample || _session == null) { return; }
            // Each field's write is decided by KioskEditPolicy.ApplyNow with this setting and the
            // field name. A field not applied now is still logged by LogChange, with the pending
            // flag set.
            bool approve = global::PrineZo.Properties.Settings.Default.KioskEditsNeedApproval;
            PeopleDatabase.Person person = PeopleDatabase.Instance.GetPersonById(_session.PersonId, false);
            if (person.PersonId <= 0) { return; }

            string wantedEmail = _email.Text.Trim();
            RefreshPhoneHint();
            // Captured before _savedPhone is overwritten below, so the phone log compares against
            // the value from before this save.
            string oldPhone = _savedPhone;
            bool texting;
            // The typed phone is normalised here; texting receives the text flag that is stored
            // with it.
            string wantedPhone = PhoneNumbers.PrepareSave(person.PersonId, _phone.Text, out texting);

            if (People.KioskEditPolicy.ApplyNow(approve, "Email"))
            {
                person.Email = wantedEmail;
            }
            if (People.KioskEditPolicy.ApplyNow(approve, "Phone"))
            {
                person.CellPhone = wantedPhone;
                PeopleDatabase.Instance.SetCellPhoneTextable(person.PersonId, texting);
                _savedPhone = wantedPhone;
                _phoneTextable = texting;
            }
            PeopleDatabase.Instance.UpdatePerson(person);
            // _savedEmail still holds the old value at this point; it is updated only after all
            // writes.
            LogChange(person.PersonId, "Email", _savedEmail, wantedEmail, approve);
            LogChange(person.PersonId, "Phone", oldPhone, wantedPhone, approve);

            // Without a household, only the address log line runs, comparing the saved and typed
            // street lines.
            FamilyDatabase.Family family = FamilyDatabase.Instance.GetFamilyById(person.FamilyId);
            string wantedAddress = _address.Text.Trim();
            if (family.FamilyId > 0 && People.KioskEditPolicy.ApplyNow(approve, "Address"))
            {
                family.Address = wantedAddress;
                family.City = _city.Text.Trim();
                family.State = _state.Text.Trim();
                family.Zip = _zip.Text.Trim();
                FamilyDatabase.Instance.UpdateFamily(family);
            }
            // Only the street line is compared for the log; city, state and zip are written with
            // it but not compared.
            LogChange(person.PersonId, "Address", _savedAddress, wantedAddress, approve);

            var outreach = new People.PersonOutreach
            {
                NewsletterByEmail = _newsletter.Checked,
                AllowEmail = _allowEmail.Checked,
                AllowText = _allowText.Checked,
                AllowCall = _allowCall.Checked
            };
            // Contact choices are always saved, with the typed email, even when the email change
            // itself waits for approval.
            PeopleDatabase.Instance.SaveOutreach(person.PersonId, wantedEmail, outreach, "kiosk", _session.UserId);
            SaveDirectoryChoices(person);
            // Remember what the server really holds, so a later unchanged save stays a no-op.
            _savedEmail = People.KioskEditPolicy.ApplyNow(approve, "Email") ? wantedEmail : _savedEmail;
            _savedAddress = People.KioskEditPolicy.ApplyNow(approve, "Address") ? wantedAddress : _savedAddress;
            // The message depends only on the approval setting.
            OwnedDialog.ShowMessage(approve ? Strings.Get("Newsletter_MyInfoWaiting") : Strings.Get("Newsletter_MyInfoSaved"), Strings.Get("Newsletter_KioskMyInfo"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void LogChange(int personId, string field, string oldValue, string newValue, bool approval)
        {
            // Null and empty count as equal. The ordinal comparison means a change in letter case
            // alone still writes a row.
            if (string.Equals(oldValue ?? string.Empty, newValue ?? string.Empty, StringComparison.Ordinal)) { return; }
            bool appliedNow = People.KioskEditPolicy.ApplyNow(approval, field);
            // The last two arguments are the ApplyNow result and its opposite.
            PeopleDatabase.Instance.WriteSelfServiceLog(personId, "kiosk", field, oldValue, newValue, _session?.UserId, appliedNow, !appliedNow);
        }

        public void SignOut()
        {
            // A window opened from the app session has no sign-in page to return to, so it just
            // closes.
            if (_fromAppSession) { Close(); return; }
            _idle.Stop();
            _session = null;
            _password.Text = string.Empty;
            _code.Text = string.Empty;
            _email.Text = string.Empty;
            _phone.Text = string.Empty;
            _savedPhone = string.Empty;
            // _phoneTextable is reset before RefreshPhoneHint so that the hint is worked out
            // against an empty saved phone.
            _phoneTextable = true;
            RefreshPhoneHint();
            _address.Text = string.Empty;
            _city.Text = string.Empty;
            _state.Text = string.Empty;
            _zip.Text = string.Empty;
            _newsletter.Checked = false;
            _allowEmail.Checked = false;
            _allowText.Checked = false;
            _allowCall.Checked = false;
            foreach (CheckBox box in new[] { _listFamily, _listName, _listAddress, _listPhone, _listEmail, _listPicture })
            {
                box.Checked = false;
            }
            _editor.Visible = false;
            _bar.Visible = false;
            _signIn.Visible = true;
            PlaceKioskChrome();
            // The user name is cleared last, leaving an empty sign-in page for the next person.
            _user.Text = string.Empty;
        }

        private void IdleTick()
        {
            // No prompt while one is already open, while signed out, or outside kiosk mode.
            if (_warning || _session == null || !global::PrineZo.Properties.Settings.Default.KioskMode) { return; }
            // Role timeouts are parsed from settings on each tick, so a changed setting takes
            // effect at the next tick.
            var roles = IdleSignOutPolicy.ParseRoles(global::PrineZo.Properties.Settings.Default.KioskRoleTimeouts);
            var seconds = IdleSignOutPolicy.SecondsFor(roles, new[] { _session.RoleName }, _session.IsAdmin);
            IdleDecision decision = IdleSignOutPolicy.Decide(true, false, true, IdleSignOutPolicy.IsStaffRole(_session.RoleName, _session.IsAdmin), seconds, 0, global::PrineZo.Properties.Settings.Default.KioskIdleWarningSeconds, 0);
            // IdleKind.None means this role has no idle sign-out.
            if (decision.Kind == IdleKind.None) { return; }
            int idle = (int)(DateTime.UtcNow - _last).TotalSeconds;
            // The prompt opens at TimeoutSeconds minus WarningSeconds; with 300 and 30, it opens
            // after 270 idle seconds and counts down the last 30.
            if (idle < decision.TimeoutSeconds - decision.WarningSeconds) { return; }
            _warning = true;
            try
            {
                // A true answer keeps the session and restarts idle timing; any other answer signs
                // out.
                if (FormStillThere.Ask(this, decision.WarningSeconds)) { _last = DateTime.UtcNow; return; }
                SignOut();
            }
            finally { _warning = false; }
        }

        private void RefreshPhoneHint()
        {
            PhoneHintLabel.Apply(_phoneHint, PhoneNumbers.HintVisible(_phone.Text, _savedPhone, _phoneTextable));
        }

        private void RefreshNewsletter()
        {
            // When the email cannot opt in, the newsletter box is disabled and unchecked and the
            // note explains why.
            bool canOptIn = People.PersonOutreachRules.CanOptIn(_email.Text);
            _newsletter.Enabled = canOptIn;
            _newsletterNote.Visible = !canOptIn;
            if (!canOptIn) { _newsletter.Checked = false; }
        }

        private void ShowEditorForSample()
        {
            _signIn.Visible = false;
            _editor.Visible = true;
            _bar.Visible = true;
            PlaceKioskChrome();
            _email.Text = "ada@example.org";
            _phone.Text = "(555) 010-0100";
            // Setting _savedPhone to the shown number makes the hint treat it as unchanged.
            _savedPhone = _phone.Text;
            _phoneTextable = true;
            RefreshPhoneHint();
            _address.Text = "18 Example Lane";
            _city.Text = "Sampletown";
            _state.Text = "GA";
            _zip.Text = "00000";
            _newsletter.Checked = true;
            _allowEmail.Checked = true;
            _allowText.Checked = true;
            _allowCall.Checked = true;
            RefreshNewsletter();
        }

        private static TextBox Field(Control parent, string caption, int top, int left = 40, int width = 880)
        {
            // The caption is 28 pixels high and the box sits directly below it, 36 pixels high.
            // The parent owns both controls; only the box is returned.
            parent.Controls.Add(new Label { AutoSize = false, Location = new Point(left, top), Size = new Size(width, 28), Text = caption });
            var box = new TextBox { Font = new Font("Segoe UI", 16F), Location = new Point(left, top + 28), Size = new Size(width, 36) };
            LorleVelToolTips.Set(box, "KioskMyInfo_Box_ToolTip", false);
            parent.Controls.Add(box);
            return box;
        }

        /// <summary>A kiosk person's own page opened straight from their signed-in app session.</summary>
        public static FormKioskMyInfo ForSignedIn(CurrentUser user)
        {
            // A null user gives null. The session is built from the current user with no password
            // check. If no person record loads, the form is disposed and null is returned, so
            // callers must check for it. The idle timer is not started on this path.
            if (user == null) { return null; }
            var form = new FormKioskMyInfo();
            form._fromAppSession = true;
            form._session = new WebsiteKioskSignIn
            {
                Ok = true,
                UserId = user.UserId,
                PersonId = user.PersonId,
                RoleName = user.RoleName ?? string.Empty,
                IsAdmin = user.IsAdmin
            };
            if (!form.LoadMine())
            {
                SimpleFileLogger.LogWarning("My Information: user '" + user.Username + "' (user_id " + user.UserId + ") has no person record (person " + user.PersonId + ").", null);
                form.Dispose();
                return null;
            }
            form._signIn.Visible = false;
            form._editor.Visible = true;
            form._bar.Visible = true;
            form.PlaceKioskChrome();
            return form;
        }

        /// <summary>
        /// Write the six directory switches for the member's household, when they changed.
        /// </summary>
        private void SaveDirectoryChoices(PeopleDatabase.Person person)
        {
            // The stored and checked switches are compared as summary strings, and the household
            // is written only when they differ. The log row is always marked as applied, whatever
            // the approval setting. Any exception is logged and swallowed, so SaveMine still shows
            // its message.
            try
            {
                FamilyDatabase.Family family = FamilyDatabase.Instance.GetFamilyById(person.FamilyId);
                if (family.FamilyId <= 0) { SimpleFileLogger.LogWarning("My Information: person " + person.PersonId + " has no household, so directory choices were not saved.", null); return; }
                string oldValue = DirectorySummary(family.IsIncludedInDirectory, family.IncludeNameInDirectory, family.IncludeAddressInDirectory, family.IncludePhoneInDirectory, family.IncludeEmailInDirectory, family.IncludePictureInDirectory);
                string newValue = DirectorySummary(_listFamily.Checked, _listName.Checked, _listAddress.Checked, _listPhone.Checked, _listEmail.Checked, _listPicture.Checked);
                if (oldValue == newValue) { return; }
                family.IsIncludedInDirectory = _listFamily.Checked;
                family.IncludeNameInDirectory = _listName.Checked;
                family.IncludeAddressInDirectory = _listAddress.Checked;
                family.IncludePhoneInDirectory = _listPhone.Checked;
                family.IncludeEmailInDirectory = _listEmail.Checked;
                family.IncludePictureInDirectory = _listPicture.Checked;
                FamilyDatabase.Instance.UpdateFamily(family);
                PeopleDatabase.Instance.WriteSelfServiceLog(person.PersonId, "kiosk", "Directory", oldValue, newValue, _session?.UserId, true, false);
            }
            catch (Exception error)
            {
                SimpleFileLogger.LogWarning("My Information: directory choices for person " + person.PersonId + " could not be saved.", error);
            }
        }

        private static string DirectorySummary(bool listed, bool name, bool address, bool phone, bool email, bool picture)
        {
            // bool.ToString gives "True" or "False", so all switches on reads
            // "listed=True;name=True;address=True;phone=True;email=True;picture=True".
            return "listed=" + listed + ";name=" + name + ";address=" + address + ";phone=" + phone + ";email=" + email + ";picture=" + picture;
        }

        private static CheckBox DirectoryChoice(Control parent, string key, int left, int top)
        {
            // For the key "IncludeName", this reads "ChurchDirectory_CheckBoxIncludeName_Text",
            // and the control is named "CheckBoxIncludeName".
            CheckBox box = Choice(parent, Strings.Get("ChurchDirectory_CheckBox" + key + "_Text"), left, top);
            box.Name = "CheckBox" + key;
            LorleVelToolTips.Set(box, "ChurchDirectory_CheckBox" + key + "_ToolTip", true);
            return box;
        }

        private static CheckBox Choice(Control parent, string caption, int left, int top)
        {
            // AutoSize lets the caption set the width, so the fixed left positions must leave room
            // for the longest caption.
            var box = new CheckBox { AutoSize = true, Font = new Font("Segoe UI", 14F), Location = new Point(left, top), Text = caption };
            LorleVelToolTips.Set(box, "KioskMyInfo_Box_ToolTip", false);
            parent.Controls.Add(box);
            return box;
        }

        /// <summary>A large kiosk button, so every option is easy to reach by touch.</summary>
        private static RockPillButton WideButton(string caption, int left, int top, int width, string toolTipKey)
        {
            // Every button is 56 high by default; callers may resize it afterwards.
            var button = new RockPillButton
            {
                Text = caption,
                Font = new Font("Segoe UI Semibold", 14F),
                Location = new Point(left, top),
                Size = new Size(width, 56)
            };
            LorleVelToolTips.Set(button, toolTipKey, false);
            return button;
        }

        /// <summary>Places the header and fits the visible page between the header and the footer.</summary>
        private void PlaceKioskChrome()
        {
            // Skips before construction finishes, during scaling, during re-entry and after
            // disposal.
            if (!_chromeReady || _scaling || _placingChrome || IsDisposed || !PagesExist()) { return; }
            _placingChrome = true;
            // Only a NullReferenceException is caught and logged; other exceptions pass to the
            // caller.
            try { PlaceKioskPage(); }
            catch (NullReferenceException error) { SimpleFileLogger.LogWarning("My Information could not place the page.", error); }
            finally { _placingChrome = false; }
        }

        /// <summary>
        /// True when the header, both header labels, the bar and both pages all exist.
        /// </summary>
        private bool PagesExist() => _header != null && _bar != null && _signIn != null && _editor != null && _headerBrand != null && _headerTitle != null;

        /// <summary>
        /// Sets the visible page's bounds to span from the header bottom to the bar top, or to the
        /// client bottom when the bar is hidden. Example: a 980x720 client with a 64-high header
        /// and a visible bar at 648 gives bounds (0, 64, 980, 584).
        /// </summary>
        private void PlaceKioskPage()
        {
            if (!PagesExist()) { return; }
            PlaceKioskHeader();
            int headerBottom = Math.Max(_header.Height, _header.Bottom);
            int pageBottom = ClientSize.Height;
            if (_bar.Visible)
            {
                int footerTop = _bar.Top;
                // Before layout has moved the bar below the header, its top is worked out from the
                // client height and a height of at least 72.
                if (footerTop <= headerBottom)
                {
                    footerTop = Math.Max(headerBottom + 1, ClientSize.Height - Math.Max(_bar.Height, 72));
                }
                pageBottom = footerTop;
            }

            Panel page = _editor.Visible ? _editor : _signIn;
            int pageHeight = Math.Max(1, pageBottom - headerBottom);
            int pageWidth = Math.Max(1, ClientSize.Width);
            page.Dock = DockStyle.None;
            // Bounds are set only when they differ, so an unchanged layout raises no Resize.
            if (page.Bounds != new Rectangle(0, headerBottom, pageWidth, pageHeight))
            {
                page.SetBounds(0, headerBottom, pageWidth, pageHeight);
            }

            // Scrolling turns on when the lowest visible child comes within 4 pixels of the
            // panel's height. Example: content ending at 540 in a 500-high panel gives a 548-high
            // scroll area; content ending at 490 turns scrolling off.
            int contentBottom = 0;
            foreach (Control child in page.Controls)
            {
                if (child.Visible) { contentBottom = Math.Max(contentBottom, child.Bottom); }
            }
            if (page is ScrollableControl scroll)
            {
                bool needScroll = contentBottom > page.ClientSize.Height - 4;
                scroll.AutoScroll = needScroll;
                scroll.AutoScrollMinSize = needScroll ? new Size(0, contentBottom + 8) : Size.Empty;
            }
        }

        private void PlaceKioskHeader()
        {
            // Insets are 14 pixels. In a 64-high, 980-wide header, the labels are max(28, 64-28) =
            // 36 high, and the brand is 980/5 = 196 wide, clamped to the range 140 to 240. The
            // title then starts at 16+196+12 = 224 and is 980-224-16 = 740 wide, with a minimum
            // width of 80.
            if (_scaling || _header.IsDisposed) { return; }
            int innerInset = 14;
            int innerHeight = Math.Max(28, _header.ClientSize.Height - innerInset * 2);
            int brandWidth = Math.Min(240, Math.Max(140, _header.ClientSize.Width / 5));
            _headerBrand.SetBounds(16, innerInset, brandWidth, innerHeight);
            int titleLeft = _headerBrand.Right + 12;
            _headerTitle.SetBounds(titleLeft, innerInset, Math.Max(80, _header.ClientSize.Width - titleLeft - 16), innerHeight);
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // The flag blocks layout while base scaling moves controls; it is cleared in the
            // finally block even if scaling throws.
            _scaling = true;
            try { base.ScaleControl(factor, specified); }
            finally { _scaling = false; }
            // Fitting and placement are deferred through BeginInvoke until scaling has finished.
            // This needs a window handle, and while one call is pending, later scalings post
            // nothing.
            if (_chromeQueued || IsDisposed || !IsHandleCreated) { return; }
            _chromeQueued = true;
            BeginInvoke(new Action(() =>
            {
                _chromeQueued = false;
                FitKioskWindow();
                PlaceKioskChrome();
            }));
        }

        /// <summary>
        /// Only mouse moves over the form's own surface count as activity here.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) { _last = DateTime.UtcNow; base.OnMouseMove(e); }

        /// <summary>
        /// KeyPreview routes key presses from child boxes to the form, so typing anywhere counts as
        /// activity.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e) { _last = DateTime.UtcNow; base.OnKeyDown(e); }
    }
}
