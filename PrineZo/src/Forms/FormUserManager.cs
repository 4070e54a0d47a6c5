/*
 * Runs the Manage Users window, a single shared instance that edits sign-in accounts through
 * UserManagerViewModel. Picking a user in the list sets SelectedUser, and ShowFields copies the
 * view model's values into the controls; _showing makes the list ignore selection events raised
 * meanwhile. Save, clear, delete and the roles dialog each change the view model first, then call
 * ShowFields to redraw. ReadFields copies the controls back before a save. Two sign-in actions
 * work on the selected user directly against the user and second-step databases: e-mailing a
 * temporary password, with the old one put back when the mail fails, and clearing the second
 * sign-in step.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.Security;
using PrineZo.UI;
using PrineZo.ViewModels;

namespace PrineZo.Forms
{
    /// <summary>
    /// Manage Users: the sign-in accounts, each one's role, password and whether it is active,
    /// over <see cref="UserManagerViewModel"/>. One window at a time.
    /// </summary>
    public sealed class FormUserManager : Form
    {
        /// <summary>
        /// The one open window, reused by GetInstance until it is disposed.
        /// </summary>
        private static FormUserManager _live;

        private readonly UserManagerViewModel _viewModel;
        private readonly ListBox ListBoxUsers = new ListBox();
        private readonly TextBox TextBoxUsername = new TextBox();
        private readonly TextBox TextBoxFullName = new TextBox();
        private readonly TextBox TextBoxNewPassword = new TextBox();
        private readonly CheckBox CheckBoxIsActive = new CheckBox();
        private readonly ComboBox ComboBoxRole = new ComboBox();
        private readonly ComboBox ComboBoxPerson = new ComboBox();
        private readonly Button ButtonRoles = new Button();
        private readonly Label LabelStatus = new Label();
        private readonly Label LabelPasswordStatus = new Label();
        private readonly Label LabelSignInHelp = new Label();
        private readonly Button ButtonEmailSignInInfo = new Button();
        private readonly Button ButtonTurnOffSecondStep = new Button();
        private readonly Button ButtonSave = new Button();
        private readonly Button ButtonUserClearForm = new Button();
        private readonly Button ButtonDelete = new Button();
        private readonly Button ButtonClose = new Button();
        /// <summary>
        /// True while ShowFields writes the controls, so list selection events raised then do not
        /// reset SelectedUser.
        /// </summary>
        private bool _showing;

        /// <summary>A Manage Users window is open and not closed.</summary>
        public static bool HasLiveInstance => _live != null && !_live.IsDisposed;

        /// <summary>The open window, or a new one.</summary>
        public static FormUserManager GetInstance()
        {
            // Once the window has been disposed a new one is built; otherwise the same one is
            // returned.
            if (!HasLiveInstance)
            {
                _live = new FormUserManager();
            }
            return _live;
        }

        private FormUserManager()
        {
            Name = "FormUserManager";
            Text = Strings.Get("UserManager_Form_Text");
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(760, 480);

            _viewModel = new UserManagerViewModel();

            ListBoxUsers.Name = "ListBoxUsers";
            ListBoxUsers.Location = new Point(20, 20);
            ListBoxUsers.Size = new Size(300, 380);
            ListBoxUsers.DisplayMember = nameof(UserManagerViewModel.UserDisplayItem.Username);
            ListBoxUsers.DataSource = _viewModel.Users;
            Controls.Add(ListBoxUsers);
            ListBoxUsers.SelectedIndexChanged += (_, _) =>
            {
                // Only selections made outside ShowFields update the view model; changes raised
                // while it runs are ignored.
                if (!_showing)
                {
                    _viewModel.SelectedUser = ListBoxUsers.SelectedItem as UserManagerViewModel.UserDisplayItem;
                    ShowFields();
                }
            };

            // Each Row call places one label and field and moves y down 38. The rows land at 20,
            // 58, 96, 134 and 172, leaving y at 210 for the active box.
            int y = 20;
            Row(Strings.Get("Login_label1_Text"), TextBoxUsername, ref y);
            TextBoxFullName.ReadOnly = true;
            Row(Strings.Get("CreateAdminAccount_LabelFullName_Text"), TextBoxFullName, ref y);
            TextBoxNewPassword.UseSystemPasswordChar = true;
            Row(Strings.Get("ChangePassword_label2_Text"), TextBoxNewPassword, ref y);
            ComboBoxRole.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxRole.DisplayMember = nameof(UserManagerViewModel.RoleDisplayItem.Name);
            ComboBoxRole.DataSource = _viewModel.Roles;
            Row(Strings.Get("Milestones_LabelRole_Text"), ComboBoxRole, ref y);
            // A new account belongs to a person in the directory; an existing one keeps its own.
            ComboBoxPerson.Name = "ComboBoxPerson";
            ComboBoxPerson.DropDownStyle = ComboBoxStyle.DropDownList;
            ComboBoxPerson.DisplayMember = "Name";
            ComboBoxPerson.ValueMember = "PersonId";
            ComboBoxPerson.DataSource = PeopleDatabase.Instance.GetAllPeople()
                .Select(p => new { p.PersonId, Name = (p.LastName + ", " + p.FirstName).Trim(' ', ',') }).ToList();
            Row(Strings.Get("BenevolenceAid_LabelPerson_Text"), ComboBoxPerson, ref y);
            CheckBoxIsActive.Name = "CheckBoxIsActive";
            CheckBoxIsActive.Text = Strings.Get("UserManager_chkActive_Text");
            CheckBoxIsActive.Location = new Point(480, y);
            CheckBoxIsActive.AutoSize = true;
            Controls.Add(CheckBoxIsActive);

            LabelPasswordStatus.Name = "LabelPasswordStatus";
            // Placed under the rows from y: with y at 210, the password status sits at 242 and the
            // general status at 268.
            LabelPasswordStatus.Location = new Point(340, y + 32);
            LabelPasswordStatus.Size = new Size(400, 24);
            Controls.Add(LabelPasswordStatus);

            LabelStatus.Name = "LabelStatus";
            LabelStatus.Location = new Point(340, y + 58);
            LabelStatus.Size = new Size(400, 48);
            Controls.Add(LabelStatus);

            // The chosen user's sign-in: e-mail them a temporary password, or turn off their second step.
            LabelSignInHelp.Name = "LabelSignInHelp";
            LabelSignInHelp.Text = Strings.UserManager_SignInHelp;
            LabelSignInHelp.Location = new Point(340, 326);
            LabelSignInHelp.Size = new Size(400, 48);
            Controls.Add(LabelSignInHelp);
            ButtonEmailSignInInfo.Name = "ButtonEmailSignInInfo";
            ButtonEmailSignInInfo.Text = Strings.UserManager_ButtonEmailSignInInfo_Text;
            ButtonEmailSignInInfo.SetBounds(340, 378, 198, 34);
            ButtonEmailSignInInfo.Click += async (_, _) => await EmailSignInInfoAsync();
            Controls.Add(ButtonEmailSignInInfo);
            ButtonTurnOffSecondStep.Name = "ButtonTurnOffSecondStep";
            ButtonTurnOffSecondStep.Text = Strings.UserManager_ButtonTurnOffSecondStep_Text;
            ButtonTurnOffSecondStep.SetBounds(542, 378, 198, 34);
            LorleVelToolTips.Set(ButtonTurnOffSecondStep, "UserManager_ButtonTurnOffSecondStep_ToolTip");
            ButtonTurnOffSecondStep.Click += (_, _) => TurnOffSecondStep();
            Controls.Add(ButtonTurnOffSecondStep);

            AddButton(ButtonSave, "ButtonSave", Strings.Get("UserManager_btnSaveUpdate_Text"), 340);
            AddButton(ButtonUserClearForm, "ButtonUserClearForm", Strings.Get("UserManager_ButtonUserClearForm_Text"), 445);
            AddButton(ButtonDelete, "ButtonVisitorDelete", Strings.Get("UserManager_ButtonVisitorDelete_Text"), 550);
            AddButton(ButtonClose, "ButtonVisitorClose", Strings.Get("UserManager_ButtonVisitorClose_Text"), 655);
            ButtonSave.Click += async (_, _) =>
            {
                ReadFields();
                // A person id goes to the save only for a new account (no selected user) with a
                // person chosen. An existing account passes null and keeps its link.
                int? person = _viewModel.SelectedUser == null && ComboBoxPerson.SelectedValue is int id ? id : null;
                bool saved = await _viewModel.SaveUserAsync(person);
                // Success clears the status line; a failure shows the view model's error text.
                LabelStatus.Text = saved ? string.Empty : _viewModel.ErrorMessage ?? string.Empty;
                ShowFields();
            };
            ButtonUserClearForm.Click += (_, _) =>
            {
                _viewModel.ClearForm();
                // Clearing the list selection sets SelectedUser to null through the handler above.
                // The next save then creates an account, and ShowFields enables the person box.
                ListBoxUsers.ClearSelected();
                ShowFields();
            };
            ButtonDelete.Click += async (_, _) =>
            {
                if (_viewModel.SelectedUser == null)
                {
                    return;
                }
                // The confirmation shows only the username; any answer other than Yes stops.
                if (OwnedDialog.ShowMessage(this, _viewModel.SelectedUser.Username, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    return;
                }
                await _viewModel.DeleteUserAsync(_viewModel.SelectedUser.UserId);
                LabelStatus.Text = _viewModel.ErrorMessage ?? string.Empty;
                ShowFields();
            };
            ButtonClose.Click += (_, _) => Close();
            // The roles button sits at x 20 under the user list, apart from the four buttons from
            // x 340.
            AddButton(ButtonRoles, "ButtonManageRoles", Strings.Get("UserManager_btnManageRoles_Text"), 20);
            ButtonRoles.Click += (_, _) =>
            {
                using (var roles = new FormRoleManager())
                {
                    OwnedDialog.ShowDialogInFront(this, roles);
                }
                // The view model reloads after the dialog closes, so the role list is read fresh
                // before the fields are redrawn.
                _viewModel.LoadData();
                ShowFields();
            };
            Load += (_, _) => ShowFields();
        }

        private void ShowFields()
        {
            _showing = true;
            try
            {
                TextBoxUsername.Text = _viewModel.Username;
                TextBoxFullName.Text = _viewModel.FullName;
                // The person box can be edited only for a new account. A selected account shows
                // its linked person but cannot change it.
                ComboBoxPerson.Enabled = _viewModel.SelectedUser == null;
                if (_viewModel.SelectedUser != null) ComboBoxPerson.SelectedValue = _viewModel.SelectedUser.PersonId;
                TextBoxNewPassword.Text = _viewModel.NewPassword;
                // No status text appears without a selected user; otherwise it says whether the
                // account has a password.
                LabelPasswordStatus.Text = _viewModel.SelectedUser == null ? string.Empty
                    : _viewModel.SelectedUser.HasPassword ? Strings.Get("UserManager_PasswordIsSet") : Strings.Get("UserManager_NoPasswordSet");
                CheckBoxIsActive.Checked = _viewModel.IsActive;
                int roleIndex = UserManagerViewModel.IndexForRole(_viewModel.Roles, _viewModel.SelectedRoleId, null);
                // An index outside the bound role list leaves the current role selection as it
                // was.
                if (roleIndex >= 0 && roleIndex < ComboBoxRole.Items.Count)
                {
                    ComboBoxRole.SelectedIndex = roleIndex;
                }
            }
            finally
            {
                _showing = false;
            }
        }

        /// <summary>
        /// E-mails the chosen user a temporary password made from their names (SignInPassword), which
        /// must be changed at the next sign-in. When the mail is not sent, the old password is put back.
        /// </summary>
        private async Task EmailSignInInfoAsync()
        {
            var user = _viewModel.SelectedUser;
            if (user == null)
            {
                Tell(Strings.SignInMail_SelectUser);
                return;
            }
            // Checked after the selection, so an empty selection gets its own message first.
            if (!UserContext.CanUpdate("UserManagement"))
            {
                Tell(Strings.SignInMail_Denied);
                return;
            }
            PeopleDatabase.Person person = PeopleDatabase.Instance.GetPersonById(user.PersonId, false);
            string name = SignInPassword.DisplayName(person.FirstName, person.LastName, user.FullName, user.Username);
            string email = (person.Email ?? string.Empty).Trim();
            if (!SignInPassword.HasEmail(email))
            {
                Tell(SignInPassword.MissingEmailMessage(name));
                return;
            }
            string password = SignInPassword.FromNames(person.FirstName, person.LastName);
            // An empty password from the names stops here, before anything is saved.
            if (password.Length == 0)
            {
                Tell(SignInPassword.NoNameMessage(name));
                return;
            }
            if (OwnedDialog.ShowMessage(this, SignInPassword.ConfirmMessage(name, email), Strings.SignInMail_Title,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            // The hours from the sign-in settings set both the expiry given to SetSignInPassword
            // and the hours passed into the mail text.
            int hours = SignInSecurityDatabase.Load().TempPasswordHours;
            var users = new UsersDatabase();
            // The old stamp is read first, so it can be put back when the mail does not go.
            UsersDatabase.SignInPasswordStamp previous = users.ReadSignInPasswordStamp(user.UserId);
            // When the temporary password cannot be saved, no mail is sent.
            if (!users.SetSignInPassword(user.UserId, password, SignInPassword.ExpiresAt(DateTime.Now, hours)))
            {
                Tell(string.Format(CultureInfo.CurrentCulture, Strings.SignInMail_NotSaved, name, email));
                return;
            }
            // The mail language is worked out from the person's saved alert language together with
            // the church default.
            CultureInfo culture = OverdueAlertLanguage.CultureFor(
                PrineZoDatabase.Instance.ReadSavedAlertLanguage(user.PersonId), OverdueAlertLanguage.ReadChurchDefault());
            SignInPassword.SignInEmail mail = SignInPassword.Compose(ChurchTenantService.Instance.DisplayName, user.Username, culture, hours);
            // showErrors is false, so a failed send is reported only through the outcome message
            // below.
            bool sent = await BrevoEmail.Instance.SendChurchNotificationAsync(mail.Subject, [email], mail.Body, showErrors: false);
            // Three outcomes: sent; not sent with the previous stamp restored; or not sent with
            // the restore failing too.
            string outcome = sent ? Strings.SignInMail_Sent
                : users.RestoreSignInPasswordStamp(user.UserId, previous) ? Strings.SignInMail_NotSent : Strings.SignInMail_NotRestored;
            // The log records only the user id and whether the mail was sent, not the address or
            // the password.
            SimpleFileLogger.LogInfo("Manage Users: sign-in e-mail for user " + user.UserId.ToString(CultureInfo.InvariantCulture) + (sent ? " sent." : " not sent."));
            Tell(string.Format(CultureInfo.CurrentCulture, outcome, name, email));
        }

        /// <summary>Clears the chosen user's second sign-in step, for someone who lost their authenticator.</summary>
        private void TurnOffSecondStep()
        {
            var user = _viewModel.SelectedUser;
            if (user == null)
            {
                Tell(Strings.SignInMail_SelectUser);
                return;
            }
            var secondStep = new SecondSignInDatabase();
            SecondSignInState state = secondStep.Load(user.UserId);
            // A loaded state with no confirmed authenticator and no recovery hashes has nothing to
            // clear. A null state still goes on to the confirmation.
            if (state != null && !state.TotpConfirmed && state.RecoveryHashes.Count == 0)
            {
                Tell(string.Format(CultureInfo.CurrentCulture, Strings.UserManager_SecondStepNone, user.Username), Text);
                return;
            }
            if (OwnedDialog.ShowMessage(this, string.Format(CultureInfo.CurrentCulture, Strings.UserManager_SecondStepConfirm, user.Username),
                    Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }
            // The result of Clear picks the message: the cleared text with the username, or the
            // not-saved text.
            Tell(secondStep.Clear(user.UserId)
                ? string.Format(CultureInfo.CurrentCulture, Strings.UserManager_SecondStepCleared, user.Username)
                : Strings.SecondStep_NotSaved, Text);
        }

        private void Tell(string message, string caption = null)
        {
            // Without a caption, the sign-in mail title is used; the second-step messages pass the
            // window title instead.
            OwnedDialog.ShowMessage(this, message, caption ?? Strings.SignInMail_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void ReadFields()
        {
            _viewModel.Username = TextBoxUsername.Text.Trim();
            // The password is not trimmed, so leading or trailing spaces stay part of it.
            _viewModel.NewPassword = TextBoxNewPassword.Text;
            _viewModel.IsActive = CheckBoxIsActive.Checked;
            // If no role item is selected, the view model keeps its earlier role value.
            if (ComboBoxRole.SelectedItem is UserManagerViewModel.RoleDisplayItem role)
            {
                _viewModel.SelectedRoleValue = role.RoleValue;
            }
        }

        private void Row(string label, Control box, ref int y)
        {
            // Labels sit at x 340 and fields at x 480, 260 wide. Each label is 3 pixels lower so
            // it lines up with the field text.
            Controls.Add(new Label { Text = label, Location = new Point(340, y + 3), Size = new Size(130, 24) });
            box.Location = new Point(480, y);
            box.Width = 260;
            Controls.Add(box);
            y += 38;
        }

        private void AddButton(Button button, string name, string text, int x)
        {
            button.Name = name;
            button.Text = text;
            // All of these share row y 430. At 95 wide and 105 apart, the buttons from 340 to 655
            // leave 10-pixel gaps.
            button.Location = new Point(x, 430);
            button.Size = new Size(95, 34);
            Controls.Add(button);
        }
    }
}
