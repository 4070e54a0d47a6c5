/*
 * Backs a user-and-role management screen. It loads logins from the users database, pairs each
 * with its person's name and role name, and exposes them as bindable lists together with a role
 * list and a per-module permission grid. Choosing a user copies its fields into editable
 * properties and applies its role. Every role change, whether by id or by combo value, goes
 * through ApplyRole, which rebuilds the grid from stored permissions and uses follow-up defaults
 * for keys with no stored value. Save and delete methods check their input, set IsBusy, write
 * through the databases and report failures in ErrorMessage instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PrineZo.Security;
namespace PrineZo.ViewModels
{
    public sealed class UserManagerViewModel : ViewModelBase
    {
        public BindingList<UserDisplayItem> Users { get; } = new();
        public BindingList<RoleDisplayItem> Roles { get; } = new();
        public UserManagerViewModel()
        {
            Users = new BindingList<UserDisplayItem>();
            Roles = new BindingList<RoleDisplayItem>();
            ModulePermissions = new System.Collections.ObjectModel.ObservableCollection<ModulePermissionItem>();
            // Instance field initializers such as _usersDb run before this constructor body, so
            // LoadData can already reach the databases here. ModulePermissions is set first
            // because every later role change clears and refills it.
            LoadData();
        }
        private readonly UsersDatabase _usersDb = new();
        private readonly RolesDatabase _rolesDb = new();
        private readonly PeopleDatabase _peopleDb = PeopleDatabase.Instance;
        public System.Collections.ObjectModel.ObservableCollection<ModulePermissionItem> ModulePermissions { get; }
        private UserDisplayItem? _selectedUser;
        public UserDisplayItem? SelectedUser
        {
            get => _selectedUser;
            set
            {
                // UserDisplayItem does not override Equals, so SetProperty compares references.
                // Assigning the same item again does not reload the form, while a different item
                // with equal values does.
                if (SetProperty(ref _selectedUser, value))
                {
                    LoadSelectedUserDetails();
                }
            }
        }
        private string _username = string.Empty;
        public string Username { get => _username; set => SetProperty(ref _username, value); }
        private string _fullName = string.Empty;
        public string FullName { get => _fullName; set => SetProperty(ref _fullName, value); }
        private string _newPassword = string.Empty;
        public string NewPassword { get => _newPassword; set => SetProperty(ref _newPassword, value); }
        private bool _isActive = true;
        public bool IsActive { get => _isActive; set => SetProperty(ref _isActive, value); }
        private int? _selectedRoleId;
        /// <summary>
        /// The selected role. Changing the role must redraw the permissions grid
        /// (<see cref="LoadRolePermissions"/>), so the setter is not a plain backing store.
        /// </summary>
        public int? SelectedRoleId
        {
            get => _selectedRoleId;
            set => ApplyRole(value);
        }

        /// <summary>
        /// The role as the role combo's <c>int</c> value:
        /// <see cref="RoleDisplayItem.NoRoleValue"/> stands for <see langword="null"/>
        /// (no role). Setting it through here is the same as setting <see cref="SelectedRoleId"/>.
        /// </summary>
        public int SelectedRoleValue
        {
            // Example: a null role id reads as -1, and role 5 reads as 5.
            get => RoleDisplayItem.ComboValue(_selectedRoleId);
            set => ApplyRole(RoleDisplayItem.RoleIdFromComboValue(value));
        }
        private bool _isBusy;
        public bool IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }
        /// <summary>
        /// Set to null when an operation starts and to a message when it fails, so callers read
        /// failures here instead of catching exceptions.
        /// </summary>
        private string? _errorMessage;
        public string? ErrorMessage { get => _errorMessage; set => SetProperty(ref _errorMessage, value); }
        /// <summary>
        /// Rebuilds Users and then Roles. An exception partway through leaves Users partly filled
        /// and Roles unchanged, because roles are refilled only after every user has been added.
        /// </summary>
        public void LoadData()
        {
            IsBusy = true;
            ErrorMessage = null;
            try
            {
                var users = _usersDb.GetAllUsers();
                Users.Clear();
                foreach (var u in users)
                {
                    // Each user costs one person lookup, plus one role lookup if it has a role. A
                    // person whose PersonId is not above zero is shown as Unknown Person.
                    var person = _peopleDb.GetPeopleByIds(new List<int> { u.PersonId }).FirstOrDefault();
                    var fullName = person.PersonId > 0
                        ? $"{person.FirstName} {person.LastName}".Trim()
                        : "Unknown Person";
                    var roleName = string.Empty;
                    if (u.RoleId.HasValue)
                    {
                        var role = _rolesDb.GetRoleById(u.RoleId.Value);
                        // A role id with no matching role on file leaves the role name blank.
                        roleName = role?.Name ?? string.Empty;
                    }
                    Users.Add(new UserDisplayItem
                    {
                        UserId = u.UserId,
                        PersonId = u.PersonId,
                        Username = u.Username,
                        FullName = fullName,
                        RoleName = roleName,
                        IsActive = u.IsActive,
                        RoleId = u.RoleId,
                        HasPassword = UserPasswordRules.HasStoredPassword(u.PasswordSaltedHash)
                    });
                }
                // Neither the selected role nor SelectedUser is touched here, so SelectedUser
                // still refers to an item from the list that was just cleared.
                FillRoles(_rolesDb.GetAllRoles());
            }
            catch (Exception ex)
            {
                ErrorMessage = $"Error loading data: {ex.Message}";
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// With no user selected, the form goes to blank fields, active and no role. The password
        /// box is always emptied, so a password typed for one user never carries over to the next.
        /// </summary>
        private void LoadSelectedUserDetails()
        {
            Username = SelectedUser?.Username ?? string.Empty;
            FullName = SelectedUser?.FullName ?? string.Empty;
            IsActive = SelectedUser?.IsActive ?? true;
            NewPassword = string.Empty;
            ApplyRole(SelectedUser?.RoleId);
        }
        /// <summary>
        /// Refills the role combo from the roles on file and re-applies the role that was selected.
        /// </summary>
        public void ReloadRoles()
        {
            // ApplyRole with an unchanged id raises no change events but still redraws the grid,
            // now using the IsAdmin and Name of the freshly loaded role.
            var previous = _selectedRoleId;
            FillRoles(_rolesDb.GetAllRoles());
            ApplyRole(previous);
        }
        /// <summary>
        /// "(no role)" first, then every role on file.
        /// </summary>
        private void FillRoles(IEnumerable<RolesDatabase.Role> roles)
        {
            Roles.Clear();
            Roles.Add(NoRoleItem());
            foreach (var r in roles)
            {
                Roles.Add(new RoleDisplayItem { RoleId = r.RoleId, Name = r.Name, Description = r.Description, IsAdmin = r.IsAdmin });
            }
        }

        private static RoleDisplayItem NoRoleItem() =>
            new() { RoleId = null, Name = Strings.UserManager_NoRole };
        /// <summary>Applies a role and redraws the permissions grid for it — shared by
        /// <see cref="SelectedRoleId"/> and <see cref="SelectedRoleValue"/>.</summary>
        private void ApplyRole(int? roleId)
        {
            // Change events fire only when the id really changes, but the grid is rebuilt on every
            // call, so applying the same id again refreshes the grid from the database.
            if (_selectedRoleId != roleId)
            {
                _selectedRoleId = roleId;
                OnPropertyChanged(nameof(SelectedRoleId));
                OnPropertyChanged(nameof(SelectedRoleValue));
            }
            LoadRolePermissions();
        }
        private void LoadRolePermissions()
        {
            ModulePermissions.Clear();
            var storedPermissions = SelectedRoleId.HasValue
                ? _rolesDb.GetModulePermissionsForRole(SelectedRoleId.Value)
                : null;
            // The follow-up grants fall back to VisitorFollowUpGrants.Defaults only for the keys
            // no stored permission sets: a saved value, either way, always wins.
            RoleDisplayItem? selected = null;
            // The role's display item supplies IsAdmin and Name for the defaults. If Roles holds
            // no item with this id, the defaults are those for a non-admin role with no name.
            if (SelectedRoleId.HasValue)
            {
                foreach (var item in Roles)
                {
                    if (item.RoleId == SelectedRoleId.Value)
                    {
                        selected = item;
                        break;
                    }
                }
            }
            var fallback = VisitorFollowUpGrants.Defaults(selected?.IsAdmin == true, selected?.Name);
            foreach (var key in RolesDatabase.AllModuleKeys)
            {
                bool canUpdate = false;
                bool stored = false;
                if (storedPermissions != null)
                {
                    // If several stored rows share a key, the first one wins.
                    var found = storedPermissions
                        .FirstOrDefault(p => p.ModuleKey == key);
                    if (found != null) { canUpdate = found.CanUpdate; stored = true; }
                }
                // Example: a role with no stored row for a follow-up key takes
                // fallback.Allows(key), a stored false stays false, and a non-follow-up key with
                // no stored row is false. With no role selected, no key has a stored value.
                if (!stored && VisitorFollowUpGrants.IsKey(key)) canUpdate = fallback.Allows(key);
                ModulePermissions.Add(new ModulePermissionItem
                {
                    ModuleKey = key,
                    DisplayName = FormatModuleName(key),
                    CanUpdate = canUpdate
                });
            }
        }

        /// <summary>
        /// Finds a role's combo index in three passes: exact combo value, then a case-insensitive
        /// name match among real roles, then the first no-role entry. If all three fail, it returns
        /// 0, or -1 for an empty list.
        /// </summary>
        public static int IndexForRole(IList<RoleDisplayItem> roles, int? roleId, string? roleName)
        {
            var target = RoleDisplayItem.ComboValue(roleId);
            for (int i = 0; i < roles.Count; i++)
            {
                if (roles[i].RoleValue == target)
                {
                    return i;
                }
            }
            // Example: with the list [(no role), Admin 3, Deacon 5], role 7 named "deacon" gives
            // 2, and role 7 with no name falls through to the no-role entry at 0.
            if (roleId.HasValue && !string.IsNullOrWhiteSpace(roleName))
            {
                for (int i = 0; i < roles.Count; i++)
                {
                    if (roles[i].RoleId.HasValue && string.Equals(roles[i].Name, roleName, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
            }
            for (int i = 0; i < roles.Count; i++)
            {
                if (roles[i].RoleId == null)
                {
                    return i;
                }
            }
            return roles.Count > 0 ? 0 : -1;
        }
        /// <summary>
        /// A key not listed here is shown as the raw key.
        /// </summary>
        private static string FormatModuleName(string moduleKey)
        {
            return moduleKey switch
            {
                "Milestones" => "Milestones",
                "YearPlan" => "Plan the year",
                "YearPlanApprove" => "Approve year plan",
                "ChildCheckIn" => "Child Check-In",
                "PrayerRequests" => "Prayer Requests",
                "SundaySchool" => "Sunday School",
                "UserSettings" => "User Settings",
                "UserManagement" => "User Management",
                "Offering" => "Offering",
                "Finance" => "Finance",
                "BudgetView" => "View the budget",
                "BudgetEdit" => "Edit budget amounts",
                "BudgetComment" => "Comment on budget lines",
                "BudgetApprove" => "Approve the budget",
                "BudgetAdopt" => "Adopt and lock the budget",
                "TeamsEdit" => "Edit teams and schedules",
                "Benevolence" => "Benevolence",
                "BenevolenceApprove" => "Approve benevolence",
                "MediaLibrary" => "Media Library",
                "ClerkDocuments" => "Clerk Documents",
                "WorshipPlanner" => "Worship planner",
                "VisitorFollowUpView" => "Follow-up: view",
                "VisitorFollowUpAct" => "Follow-up: act",
                "VisitorFollowUpCareNotes" => "Follow-up: care notes",
                "VisitorFollowUpGreeters" => "Follow-up: greeters",
                "VisitorFollowUpAdmins" => "Follow-up: admins",
                "FollowUpTasks" => "Follow-up tasks",
                _ => moduleKey
            };
        }
        /// <summary>
        /// With a user selected, setting SelectedUser to null makes its setter blank the form. With
        /// none selected that setter sees no change and does nothing, so the else branch blanks the
        /// same fields itself.
        /// </summary>
        public void ClearForm()
        {
            if (_selectedUser != null)
            {
                SelectedUser = null; // Clear list selection
            }
            else
            {
                Username = string.Empty;
                FullName = string.Empty;
                NewPassword = string.Empty;
                IsActive = true;
                ApplyRole(null);
            }
        }
        /// <summary>
        /// With no user selected this creates a login for newPersonId; otherwise it updates the
        /// selected user. The checks before the try return false with ErrorMessage set and leave
        /// IsBusy untouched.
        /// </summary>
        public async Task<bool> SaveUserAsync(int? newPersonId = null)
        {
            if (string.IsNullOrWhiteSpace(Username))
            {
                ErrorMessage = "Username is required.";
                return false;
            }
            if (SelectedUser == null && !newPersonId.HasValue)
            {
                ErrorMessage = "Please select a person for the new user.";
                return false;
            }
            bool existing = SelectedUser != null;
            bool hadPassword = SelectedUser?.HasPassword == true;
            // The minimum password length is read from the sign-in settings on every save.
            var complaint = UserPasswordRules.Rejection(
                existing, hadPassword, NewPassword,
                SignInSecurityDatabase.Load().MinPasswordLength);
            if (complaint != null)
            {
                ErrorMessage = complaint;
                return false;
            }
            var passwordToStore = UserPasswordRules.PasswordToStore(
                existing, hadPassword, NewPassword);
            IsBusy = true;
            ErrorMessage = null;
            try
            {
                // Yielding hands the task back to the caller, and the database reads and writes
                // run afterwards as a continuation.
                await Task.Yield();
                var allUsers = _usersDb.GetAllUsers();
                if (SelectedUser == null)
                {
                    // Usernames are compared ignoring case, so "Ann" clashes with an existing
                    // "ann".
                    if (allUsers.Any(u => u.Username.Equals(Username, StringComparison.OrdinalIgnoreCase)))
                    {
                        ErrorMessage = "Username already exists.";
                        return false;
                    }
                    // A new user cannot be created without a password to store.
                    if (passwordToStore == null) { ErrorMessage = Strings.UserManager_PasswordRequiredNew; return false; }
                    var p_int = newPersonId!.Value;
                    int newId = _usersDb.CreateUser(p_int, Username, passwordToStore, IsActive, SelectedRoleId, false, false);
                    if (newId <= 0)
                    {
                        ErrorMessage = "Failed to create user.";
                        return false;
                    }
                }
                else
                {
                    // The user's own row is left out of the check, so changing only the case of
                    // its own name passes.
                    if (allUsers.Any(u => u.Username.Equals(Username, StringComparison.OrdinalIgnoreCase) && u.UserId != SelectedUser.UserId))
                    {
                        ErrorMessage = "Username already exists.";
                        return false;
                    }
                    bool updated = _usersDb.UpdateUser(SelectedUser.UserId, Username, passwordToStore, IsActive, SelectedRoleId);
                    if (!updated)
                    {
                        // When the failed update included a password change, the message names the
                        // user's username as it was before this save.
                        ErrorMessage = passwordToStore != null
                            ? string.Format(CultureInfo.CurrentCulture, Strings.Get("UserManager_PasswordNotSaved"), SelectedUser.Username)
                            : "Failed to update user.";
                        return false;
                    }
                }
                // After a successful write the lists are rebuilt from the database, so they show
                // the saved state.
                LoadData();
                return true;
            }
            catch (Exception ex)
            {
                ErrorMessage = $"Error saving user: {ex.Message}";
                return false;
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Writes the grid's current values for the selected role. Every key in the grid is sent,
        /// so follow-up defaults shown for unset keys become stored values once saved, and from
        /// then on they override the defaults.
        /// </summary>
        public async Task<bool> SaveRolePermissionsAsync()
        {
            if (!SelectedRoleId.HasValue)
            {
                ErrorMessage = "No role selected.";
                return false;
            }
            IsBusy = true;
            ErrorMessage = null;
            try
            {
                await Task.Yield();
                // ToDictionary throws on a repeated module key, and the catch below turns that
                // into an error message.
                var permissionsToSave = ModulePermissions.ToDictionary(mp => mp.ModuleKey, mp => mp.CanUpdate);
                bool success = _rolesDb.UpdateRolePermissions(SelectedRoleId.Value, permissionsToSave);
                if (!success)
                {
                    ErrorMessage = "Failed to save role permissions.";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorMessage = $"Error saving permissions: {ex.Message}";
                return false;
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// The row deleted is the one given by userId; SelectedUser only has to be non-null. After
        /// a successful delete the lists are reloaded and the form cleared, which also drops the
        /// selection.
        /// </summary>
        public async Task DeleteUserAsync(int userId)
        {
            if (SelectedUser == null)
            {
                ErrorMessage = "No user selected.";
                return;
            }
            IsBusy = true;
            ErrorMessage = null;
            try
            {
                await Task.Yield();
                bool success = _usersDb.DeleteUser(userId);
                if (!success)
                {
                    ErrorMessage = "Failed to delete user.";
                    return;
                }
                LoadData();
                ClearForm();
            }
            catch (Exception ex)
            {
                ErrorMessage = $"Error deleting user: {ex.Message}";
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// A flat row for the users list, built in LoadData. RoleId and HasPassword are read back
        /// when the user is selected or saved.
        /// </summary>
        public sealed class UserDisplayItem
        {
            public int UserId { get; set; }
            public int PersonId { get; set; }
            public string Username { get; set; } = string.Empty;
            public string FullName { get; set; } = string.Empty;
            public string RoleName { get; set; } = string.Empty;
            public bool IsActive { get; set; }
            public int? RoleId { get; set; }
            /// <summary>True for a login that has a stored password.</summary>
            public bool HasPassword { get; set; }
        }
        /// <summary>
        /// An entry in the role combo. The no-role entry added first by FillRoles has a null RoleId
        /// and so the combo value NoRoleValue.
        /// </summary>
        public sealed class RoleDisplayItem
        {
            /// <summary>The combo value standing for "no role".</summary>
            public const int NoRoleValue = -1;

            public int? RoleId { get; set; }

            /// <summary>
            /// This item's value in the role combo, as <c>int</c>.
            /// </summary>
            public int RoleValue => ComboValue(RoleId);

            /// <summary>The combo value for a role id; <see cref="NoRoleValue"/> when there is none.</summary>
            public static int ComboValue(int? roleId) => roleId ?? NoRoleValue;

            /// <summary>The role id a combo value stands for, or <c>null</c> for
            /// <see cref="NoRoleValue"/>. Inverse of <see cref="ComboValue"/>.</summary>
            public static int? RoleIdFromComboValue(int comboValue) =>
                comboValue == NoRoleValue ? null : comboValue;

            public string Name { get; set; } = string.Empty;
            public string Description { get; set; } = string.Empty;
            public bool IsAdmin { get; set; }
        }
        /// <summary>
        /// Derives from ViewModelBase so that ticking CanUpdate in the grid raises PropertyChanged.
        /// ModuleKey and DisplayName are set once, when the grid is built.
        /// </summary>
        public sealed class ModulePermissionItem : ViewModelBase
        {
            public string ModuleKey { get; set; } = string.Empty;
            public string DisplayName { get; set; } = string.Empty;
            private bool _canUpdate;
            public bool CanUpdate { get => _canUpdate; set => SetProperty(ref _canUpdate, value); }
        }
    }
}
