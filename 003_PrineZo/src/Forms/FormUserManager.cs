using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineZo.ViewModels;

namespace PrineZo.Forms
{
    /// <summary>
    /// Manage Users: the sign-in accounts, each one's role, password and whether it is active,
    /// over <see cref="UserManagerViewModel"/>. One window at a time.
    /// </summary>
    public sealed class FormUserManager : Form
    {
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
        private readonly Button ButtonSave = new Button();
        private readonly Button ButtonUserClearForm = new Button();
        private readonly Button ButtonDelete = new Button();
        private readonly Button ButtonClose = new Button();
        private bool _showing;

        /// <summary>A Manage Users window is open and not closed.</summary>
        public static bool HasLiveInstance => _live != null && !_live.IsDisposed;

        /// <summary>The open window, or a new one.</summary>
        public static FormUserManager GetInstance()
        {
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
                if (!_showing)
                {
                    _viewModel.SelectedUser = ListBoxUsers.SelectedItem as UserManagerViewModel.UserDisplayItem;
                    ShowFields();
                }
            };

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

            LabelStatus.Name = "LabelStatus";
            LabelStatus.Location = new Point(340, y + 40);
            LabelStatus.Size = new Size(400, 60);
            Controls.Add(LabelStatus);

            AddButton(ButtonSave, "ButtonSave", Strings.Get("UserManager_btnSaveUpdate_Text"), 340);
            AddButton(ButtonUserClearForm, "ButtonUserClearForm", Strings.Get("UserManager_ButtonUserClearForm_Text"), 445);
            AddButton(ButtonDelete, "ButtonVisitorDelete", Strings.Get("UserManager_ButtonVisitorDelete_Text"), 550);
            AddButton(ButtonClose, "ButtonVisitorClose", Strings.Get("UserManager_ButtonVisitorClose_Text"), 655);
            ButtonSave.Click += async (_, _) =>
            {
                ReadFields();
                int? person = _viewModel.SelectedUser == null && ComboBoxPerson.SelectedValue is int id ? id : null;
                bool saved = await _viewModel.SaveUserAsync(person);
                LabelStatus.Text = saved ? string.Empty : _viewModel.ErrorMessage ?? string.Empty;
                ShowFields();
            };
            ButtonUserClearForm.Click += (_, _) =>
            {
                _viewModel.ClearForm();
                ListBoxUsers.ClearSelected();
                ShowFields();
            };
            ButtonDelete.Click += async (_, _) =>
            {
                if (_viewModel.SelectedUser == null)
                {
                    return;
                }
                if (OwnedDialog.ShowMessage(this, _viewModel.SelectedUser.Username, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    return;
                }
                await _viewModel.DeleteUserAsync(_viewModel.SelectedUser.UserId);
                LabelStatus.Text = _viewModel.ErrorMessage ?? string.Empty;
                ShowFields();
            };
            ButtonClose.Click += (_, _) => Close();
            AddButton(ButtonRoles, "ButtonManageRoles", Strings.Get("UserManager_btnManageRoles_Text"), 20);
            ButtonRoles.Click += (_, _) =>
            {
                using (var roles = new FormRoleManager())
                {
                    OwnedDialog.ShowDialogInFront(this, roles);
                }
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
                ComboBoxPerson.Enabled = _viewModel.SelectedUser == null;
                if (_viewModel.SelectedUser != null) ComboBoxPerson.SelectedValue = _viewModel.SelectedUser.PersonId;
                TextBoxNewPassword.Text = _viewModel.NewPassword;
                CheckBoxIsActive.Checked = _viewModel.IsActive;
                int roleIndex = UserManagerViewModel.IndexForRole(_viewModel.Roles, _viewModel.SelectedRoleId, null);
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

        private void ReadFields()
        {
            _viewModel.Username = TextBoxUsername.Text.Trim();
            _viewModel.NewPassword = TextBoxNewPassword.Text;
            _viewModel.IsActive = CheckBoxIsActive.Checked;
            if (ComboBoxRole.SelectedItem is UserManagerViewModel.RoleDisplayItem role)
            {
                _viewModel.SelectedRoleValue = role.RoleValue;
            }
        }

        private void Row(string label, Control box, ref int y)
        {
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
            button.Location = new Point(x, 430);
            button.Size = new Size(95, 34);
            Controls.Add(button);
        }
    }
}
