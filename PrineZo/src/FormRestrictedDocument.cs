/*
 * Shows one dialog for adding or editing a restricted document. It covers the title, notes, review
 * date, watermark, the printing override, who can view it, per-role grants and the uploaded
 * versions. The static entry points build the form with id 0 for a new document or a real id for
 * an existing one. On Load the form fills the role list and, when editing, reads the row, grants
 * and versions from the store. The _loading flag mutes the event handlers while values are set
 * from code. Grant edits collect in _grants by role id, and SaveDocument packs every field into a
 * draft for AddDocument or SaveDocument.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    public sealed class FormRestrictedDocument : Form
    {
        /// <summary>
        /// Passes id 0 so the form runs in new-document mode, using categoryId as the category;
        /// returns true only after AddDocument gave back a positive id, since delete is hidden and
        /// file replacement is skipped for new documents.
        /// </summary>
        public static bool Add(Form owner, IRestrictedDocumentStore store, RestrictedActor actor, int categoryId)
        {
            using (var dialog = new FormRestrictedDocument(store, actor, 0, categoryId))
            {
                OwnedDialog.Show(owner, dialog);
                return dialog._saved;
            }
        }

        /// <summary>
        /// Passes category 0 because an existing document takes its category from the loaded row;
        /// returns true after a successful save, delete or immediate file replacement, even if the
        /// user then closes without saving.
        /// </summary>
        public static bool Edit(Form owner, IRestrictedDocumentStore store, RestrictedActor actor, int id)
        {
            using (var dialog = new FormRestrictedDocument(store, actor, id, 0))
            {
                OwnedDialog.Show(owner, dialog);
                return dialog._saved;
            }
        }

        /// <summary>
        /// Opens the same edit dialog as Edit but ignores whether anything was saved.
        /// </summary>
        public static void ShowForScreenshot(Form owner, IRestrictedDocumentStore store, RestrictedActor actor, int id)
        {
            using (var dialog = new FormRestrictedDocument(store, actor, id, 0))
                OwnedDialog.Show(owner, dialog);
        }

        private readonly IRestrictedDocumentStore _store;
        private readonly RestrictedActor _actor;
        private readonly int _id;
        /// <summary>
        /// An id of zero or below selects new-document mode: the file is held until save, the
        /// delete button is hidden and the choose button is labelled for choosing rather than
        /// replacing.
        /// </summary>
        private readonly bool _isNew;
        private readonly TextBox _title = new TextBox();
        private readonly TextBox _notes = new TextBox();
        private readonly DateTimePicker _review = new DateTimePicker();
        private readonly RockToggle _setReview = new RockToggle();
        private readonly RockToggle _watermark = new RockToggle();
        private readonly RockToggle _useCategoryPrinting = new RockToggle();
        private readonly RockToggle _allowPrinting = new RockToggle();
        private readonly RockToggle _overrideAccess = new RockToggle();
        private readonly RockToggle _whoAll = new RockToggle();
        private readonly RockToggle _whoRoles = new RockToggle();
        private readonly Panel _viewerRoles = new Panel();
        /// <summary>
        /// Maps role id to its viewer toggle so saved viewer role ids can tick the right toggle and
        /// the checked ones can be read back on save.
        /// </summary>
        private readonly Dictionary<int, RockToggle> _viewerToggles = new Dictionary<int, RockToggle>();
        private readonly ListBox _roles = new ListBox();
        private readonly RockToggle _canView = new RockToggle();
        private readonly RockToggle _canManage = new RockToggle();
        private readonly ListBox _versions = new ListBox();
        private readonly Label _file = new Label();
        /// <summary>
        /// Kept in the same order as the items of _roles, so a list index is also an index into
        /// this list.
        /// </summary>
        private readonly List<RestrictedRoleChoice> _roleRows = new List<RestrictedRoleChoice>();
        /// <summary>
        /// Kept in the same order as the items of _versions, so the selected index gives the
        /// version number to open.
        /// </summary>
        private readonly List<RestrictedVersionRow> _versionRows = new List<RestrictedVersionRow>();
        /// <summary>
        /// Holds the grant for each role id, both loaded from the store and edited here; the whole
        /// set is sent on save, not just changed roles.
        /// </summary>
        private readonly Dictionary<int, RestrictedGrant> _grants = new Dictionary<int, RestrictedGrant>();
        /// <summary>
        /// File bytes chosen for a new document, held until SaveDocument passes them to
        /// AddDocument; null means no file has been chosen yet.
        /// </summary>
        private byte[] _pending;
        private string _pendingName = "";
        /// <summary>
        /// Set after any store write succeeds and returned by Add and Edit.
        /// </summary>
        private bool _saved;
        /// <summary>
        /// Index of the role whose grant the view and manage toggles currently show; -1 means none,
        /// so StoreRole writes nothing.
        /// </summary>
        private int _roleIndex = -1;
        /// <summary>
        /// Starts true so CheckedChanged and SelectedIndexChanged handlers that fire during setup
        /// and loading neither write grants nor reset the audience choice.
        /// </summary>
        private bool _loading = true;
        private int _categoryId;

        /// <summary>
        /// Builds the whole layout with fixed pixel positions. The review picker, the
        /// allow-printing toggle and the grant controls start disabled until their toggles enable
        /// them.
        /// </summary>
        public FormRestrictedDocument(IRestrictedDocumentStore store, RestrictedActor actor, int id, int categoryId)
        {
            LorleVelToolTips.Set(_title, "RestrictedDocument_TextBoxTitle_ToolTip");
            LorleVelToolTips.Set(_notes, "RestrictedDocument_TextBoxNotes_ToolTip");
            LorleVelToolTips.Set(_review, "RestrictedDocument_PickerReviewDate_ToolTip");
            LorleVelToolTips.Set(_setReview, "RestrictedDocument_ToggleSetReviewDate_ToolTip");
            LorleVelToolTips.Set(_watermark, "RestrictedDocument_ToggleWatermark_ToolTip");
            LorleVelToolTips.Set(_useCategoryPrinting, "RestrictedDocument_ToggleUseCategoryPrinting_ToolTip");
            LorleVelToolTips.Set(_allowPrinting, "RestrictedDocument_ToggleAllowPrinting_ToolTip");
            LorleVelToolTips.Set(_overrideAccess, "RestrictedDocument_ToggleOverrideAccess_ToolTip");
            LorleVelToolTips.Set(_roles, "RestrictedDocument_ListRoles_ToolTip");
            LorleVelToolTips.Set(_canView, "RestrictedDocument_ToggleCanView_ToolTip");
            LorleVelToolTips.Set(_canManage, "RestrictedDocument_ToggleCanManage_ToolTip");
            LorleVelToolTips.Set(_versions, "RestrictedDocument_ListVersions_ToolTip");
            _store = store;
            _actor = actor;
            _id = id;
            _isNew = id <= 0;
            _categoryId = categoryId;

            string title = RestrictedDocumentText.Get("Restricted_DocumentTitle");
            RestrictedDocumentChrome.Apply(this, title);
            ClientSize = new Size(1200, 1080);

            RockHeaderBar header = RestrictedDocumentChrome.Header(title);
            RockBottomBar bar = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
            Label nameTitle = new Label { Name = "LabelDocumentTitle", Text = RestrictedDocumentText.Get("Restricted_DocumentName"), Font = new Font("Segoe UI", 11F), ForeColor = RockTheme.Label, Location = new Point(24, 66), Size = new Size(240, 20) };
            Label notesTitle = new Label { Name = "LabelNotes", Text = RestrictedDocumentText.Get("Restricted_Notes"), Font = new Font("Segoe UI", 11F), ForeColor = RockTheme.Label, Location = new Point(560, 66), Size = new Size(240, 20) };
            _title.Name = "TextBoxTitle"; _title.Location = new Point(24, 88); _title.Size = new Size(520, 32); _title.Font = new Font("Segoe UI", 14F);
            _notes.Name = "TextBoxNotes"; _notes.Location = new Point(560, 88); _notes.Size = new Size(616, 64); _notes.Multiline = true; _notes.Font = new Font("Segoe UI", 12F);
            _setReview.Name = "ToggleSetReviewDate"; _setReview.Text = RestrictedDocumentText.Get("Restricted_SetReviewDate"); _setReview.Location = new Point(24, 136); _setReview.Size = new Size(520, 48);
            // The review date can be picked only while its toggle is on; SaveDocument also ignores
            // the picker when the toggle is off.
            _setReview.CheckedChanged += (_, _) => _review.Enabled = _setReview.Checked;
            _review.Name = "PickerReviewDate"; _review.Location = new Point(24, 188); _review.Size = new Size(240, 32); _review.Format = DateTimePickerFormat.Short; _review.Enabled = false;
            _watermark.Name = "ToggleWatermark"; _watermark.Text = RestrictedDocumentText.Get("Restricted_Watermark"); _watermark.Location = new Point(24, 228); _watermark.Size = new Size(720, 48);
            // Following the category's printing rule is the default, which is why the
            // allow-printing toggle below starts disabled.
            _useCategoryPrinting.Name = "ToggleUseCategoryPrinting"; _useCategoryPrinting.Text = RestrictedDocumentText.Get("Restricted_UseCategoryPrinting"); _useCategoryPrinting.Location = new Point(24, 284); _useCategoryPrinting.Size = new Size(720, 48); _useCategoryPrinting.Checked = true;
            // Allow-printing is editable only when the document overrides the category's printing
            // rule.
            _useCategoryPrinting.CheckedChanged += (_, _) => _allowPrinting.Enabled = !_useCategoryPrinting.Checked;
            _allowPrinting.Name = "ToggleAllowPrinting"; _allowPrinting.Text = RestrictedDocumentText.Get("Restricted_AllowPrinting"); _allowPrinting.Location = new Point(24, 336); _allowPrinting.Size = new Size(720, 48); _allowPrinting.Enabled = false;
            Label whoTitle = new Label { Name = "LabelWhoCanView", Text = RestrictedDocumentText.Get("Restricted_WhoCanView"), Font = new Font("Segoe UI", 14F), ForeColor = RockTheme.Label,
                                         Location = new Point(24, 416), Size = new Size(700, 28) };
            _whoAll.Name = "ToggleWhoAllMembers"; _whoAll.Text = RestrictedDocumentText.Get("Restricted_AccessAll");
            // All members is the default audience; LoadDocument replaces it with the stored scope
            // when editing.
            _whoAll.Location = new Point(24, 448); _whoAll.Size = new Size(700, 64); _whoAll.Checked = true;
            // Both audience toggles route to ChooseAudience, which keeps exactly one of them on.
            _whoAll.CheckedChanged += (_, _) => ChooseAudience(false);
            LorleVelToolTips.Set(_whoAll, "Restricted_ToggleWhoAll_ToolTip");
            _whoRoles.Name = "ToggleWhoSelectedRoles"; _whoRoles.Text = RestrictedDocumentText.Get("Restricted_AccessRolesChoice");
            _whoRoles.Location = new Point(24, 520); _whoRoles.Size = new Size(700, 64);
            _whoRoles.CheckedChanged += (_, _) => ChooseAudience(true);
            LorleVelToolTips.Set(_whoRoles, "Restricted_ToggleWhoRoles_ToolTip");
            _viewerRoles.Name = "PanelViewerRoles"; _viewerRoles.Location = new Point(24, 592); _viewerRoles.Size = new Size(700, 168);
            _viewerRoles.AutoScroll = true; _viewerRoles.BackColor = RockTheme.Page;
            _overrideAccess.Name = "ToggleOverrideAccess"; _overrideAccess.Text = RestrictedDocumentText.Get("Restricted_OverrideAccess");
            _overrideAccess.Location = new Point(24, 768); _overrideAccess.Size = new Size(700, 56);
            // Turning access override on or off enables or disables the role list and its two
            // grant toggles together.
            _overrideAccess.CheckedChanged += (_, _) => EnableRoles();
            _roles.Name = "ListRoles"; _roles.Location = new Point(24, 832); _roles.Size = new Size(260, 150); _roles.Font = new Font("Segoe UI", 12F);
            // Changing the selected role first saves the previous role's toggles and then shows
            // the new role's grant.
            _roles.SelectedIndexChanged += (_, _) => RememberRole();
            _canView.Name = "ToggleCanView"; _canView.Text = RestrictedDocumentText.Get("Restricted_CanView"); _canView.Location = new Point(300, 832); _canView.Size = new Size(424, 56);
            // Either grant toggle writes the current role's grant straight into _grants, unless
            // loading is in progress.
            _canView.CheckedChanged += (_, _) => StoreRole();
            _canManage.Name = "ToggleCanManage"; _canManage.Text = RestrictedDocumentText.Get("Restricted_CanManage"); _canManage.Location = new Point(300, 896); _canManage.Size = new Size(424, 56);
            _canManage.CheckedChanged += (_, _) => StoreRole();
            Label versionsTitle = new Label { Text = RestrictedDocumentText.Get("Restricted_Versions"), Font = new Font("Segoe UI", 14F), Location = new Point(840, 228), Size = new Size(320, 28) };
            _versions.Name = "ListVersions"; _versions.Location = new Point(840, 260); _versions.Size = new Size(336, 280); _versions.Font = new Font("Segoe UI", 11F);
            _file.Location = new Point(840, 548); _file.Size = new Size(336, 48); _file.Font = new Font("Segoe UI", 11F);
            // The same button is labelled to choose a file for a new document or to replace the
            // file of an existing one.
            RockPillButton choose = BarButton("ButtonChooseFile", _isNew ? "Restricted_ChooseFile" : "Restricted_ReplaceFile", "Restricted_ButtonChooseFile_ToolTip", 16, false);
            choose.Size = new Size(280, 48);
            choose.Click += (_, _) => ChooseFile();
            RockPillButton save = BarButton("ButtonSaveDocument", "Restricted_SaveDocument", "Restricted_ButtonSaveDocument_ToolTip", 308, true);
            save.Click += (_, _) => SaveDocument();
            RockPillButton open = BarButton("ButtonOpenVersion", "Restricted_OpenVersion", "Restricted_ButtonOpenVersion_ToolTip", 508, false);
            open.Click += (_, _) => OpenVersion();
            RockPillButton delete = BarButton("ButtonDeleteDocument", "Restricted_DeleteDocument", "Restricted_ButtonDeleteDocument_ToolTip", 708, false);
            // A document that has not been stored yet has nothing to delete.
            delete.Visible = !_isNew;
            delete.Click += (_, _) => DeleteDocument();
            RockPillButton help = RestrictedDocumentChrome.Help((_, _) => HelpForms.FormGeneralHelp.Show(this, title, RestrictedDocumentText.Get("Restricted_DocumentHelp"), "Media Library"));
            RockPillButton close = RestrictedDocumentChrome.Close((_, _) => Close());
            RestrictedDocumentChrome.Place(help, close);
            bar.Controls.Add(choose);
            bar.Controls.Add(save);
            bar.Controls.Add(open);
            bar.Controls.Add(delete);
            bar.Controls.Add(help);
            bar.Controls.Add(close);
            Controls.Add(header);
            Controls.Add(nameTitle);
            Controls.Add(notesTitle);
            Controls.Add(_title);
            Controls.Add(_notes);
            Controls.Add(_setReview);
            Controls.Add(_review);
            Controls.Add(_watermark);
            Controls.Add(_useCategoryPrinting);
            Controls.Add(_allowPrinting);
            Controls.Add(whoTitle);
            Controls.Add(_whoAll);
            Controls.Add(_whoRoles);
            Controls.Add(_viewerRoles);
            Controls.Add(_overrideAccess);
            Controls.Add(_roles);
            Controls.Add(_canView);
            Controls.Add(_canManage);
            Controls.Add(versionsTitle);
            Controls.Add(_versions);
            Controls.Add(_file);
            Controls.Add(bar);
            // Assigning the close button as CancelButton makes Escape close the dialog.
            CancelButton = close;
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Data is read when the form loads, so a denied document can show its message and
            // Close the form that is already being shown.
            Load += (_, _) => LoadDocument();
        }

        /// <summary>
        /// Steps run in a fixed order. Roles come first, because the grant list and viewer toggles
        /// are built from them. The document row and its grants and versions follow, then the
        /// viewer toggles. Only after those is _loading cleared, the enabled states worked out and
        /// the first role selected.
        /// </summary>
        private void LoadDocument()
        {
            _roleRows.AddRange(_store.Roles());
            foreach (RestrictedRoleChoice role in _roleRows)
                _roles.Items.Add(role.Name);
            if (!_isNew)
            {
                RestrictedDocumentRow row = _store.Document(_actor, _id);
                // A null row is shown as access denied and the form closes; _loading stays true,
                // so no handler acts afterwards.
                if (row == null)
                {
                    OwnedDialog.ShowMessage(this, RestrictedDocumentText.Get("Restricted_Denied"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Close();
                    return;
                }
                _categoryId = row.CategoryId;
                _title.Text = row.Title;
                _notes.Text = row.Notes;
                _watermark.Checked = row.Watermark;
                // A null OverridePrinting means the document follows its category. For example,
                // null with AllowPrinting true leaves the category toggle on and shows
                // allow-printing checked but disabled.
                _useCategoryPrinting.Checked = row.OverridePrinting == null;
                _allowPrinting.Checked = row.OverridePrinting ?? row.AllowPrinting;
                _allowPrinting.Enabled = row.OverridePrinting != null;
                _overrideAccess.Checked = row.OverrideAccess;
                // Any scope other than ViewerSelectedRoles is shown as all members; the
                // CheckedChanged these lines raise is ignored because _loading is still true.
                _whoAll.Checked = row.ViewerScope != RestrictedDocumentRules.ViewerSelectedRoles;
                _whoRoles.Checked = row.ViewerScope == RestrictedDocumentRules.ViewerSelectedRoles;
                if (row.ReviewOn != null)
                {
                    _setReview.Checked = true;
                    _review.Value = row.ReviewOn.Value;
                    _review.Enabled = true;
                }
                // Without manage rights the details become read-only or disabled, and the later
                // Enable methods also check Enabled, so the audience and grant controls stay
                // locked too.
                bool can = row.CanManage;
                _title.ReadOnly = !can;
                _notes.ReadOnly = !can;
                _whoAll.Enabled = can; _whoRoles.Enabled = can;
                _setReview.Enabled = can; _watermark.Enabled = can; _useCategoryPrinting.Enabled = can; _allowPrinting.Enabled = can && row.OverridePrinting != null;
                _overrideAccess.Enabled = can;
                // Indexing by role id means a later grant for the same role replaces an earlier
                // one.
                foreach (RestrictedGrant grant in _store.DocumentGrants(_actor, _id))
                    _grants[grant.RoleId] = grant;
                _versionRows.AddRange(_store.Versions(_actor, _id));
                foreach (RestrictedVersionRow v in _versionRows)
                    _versions.Items.Add("v" + v.Number.ToString() + "  " + v.UploadedAt.ToString("yyyy-MM-dd") + "  " + v.FileName);
                // The first version is preselected so Open works without picking one.
                if (_versions.Items.Count > 0)
                    _versions.SelectedIndex = 0;
            }
            // Runs for new documents too, so a new document can be limited to chosen roles.
            BuildViewerToggles();
            if (!_isNew)
            {
                // The row is fetched again here only to read its viewer role ids now that the
                // toggles exist; ids with no matching role are skipped.
                RestrictedDocumentRow current = _store.Document(_actor, _id);
                if (current != null)
                {
                    foreach (int roleId in current.ViewerRoleIds)
                    {
                        if (_viewerToggles.TryGetValue(roleId, out RockToggle toggle))
                            toggle.Checked = true;
                    }
                }
            }
            // From this point user changes to toggles and the role list take effect.
            _loading = false;
            EnableRoles();
            EnableViewerRoles();
            // Selecting the first role fires RememberRole; StoreRole does nothing because
            // _roleIndex is still -1, and the first role's grant is then shown.
            if (_roles.Items.Count > 0)
                _roles.SelectedIndex = 0;
        }

        /// <summary>
        /// Clears and rebuilds one viewer toggle per role, 60 pixels apart in a scrolling panel;
        /// the third role, for example, sits at y = 120. With no roles a message label is shown
        /// instead.
        /// </summary>
        private void BuildViewerToggles()
        {
            _viewerRoles.Controls.Clear();
            _viewerToggles.Clear();
            int y = 0;
            foreach (RestrictedRoleChoice role in _roleRows)
            {
                RockToggle toggle = new RockToggle { Name = "ToggleViewerRole" + role.Id.ToString(CultureInfo.InvariantCulture),
                                                     Text = role.Name, Location = new Point(0, y), Size = new Size(660, 56) };
                LorleVelToolTips.Set(toggle, "Restricted_ViewerRole_ToolTip");
                _viewerRoles.Controls.Add(toggle);
                _viewerToggles[role.Id] = toggle;
                y += 60;
            }
            if (_roleRows.Count == 0)
                _viewerRoles.Controls.Add(new Label { Name = "LabelNoRoles", Text = RestrictedDocumentText.Get("Restricted_NoRoles"), Font = new Font("Segoe UI", 12F), ForeColor = RockTheme.Label, Location = new Point(8, 8), Size = new Size(640, 48) });
        }

        /// <summary>
        /// Makes the two audience toggles act like a radio pair. If the toggle for the chosen
        /// option ends up unchecked, it is checked again and nothing else changes. Otherwise the
        /// other toggle is set to the opposite value under _loading, so its own handler returns at
        /// once, and the viewer toggles are re-enabled to match.
        /// </summary>
        private void ChooseAudience(bool selectedRoles)
        {
            if (_loading)
                return;
            if (selectedRoles && !_whoRoles.Checked)
            {
                _loading = true;
                _whoRoles.Checked = true;
                _loading = false;
                return;
            }
            if (!selectedRoles && !_whoAll.Checked)
            {
                _loading = true;
                _whoAll.Checked = true;
                _loading = false;
                return;
            }
            _loading = true;
            _whoAll.Checked = !selectedRoles;
            _whoRoles.Checked = selectedRoles;
            _loading = false;
            EnableViewerRoles();
        }

        private void EnableViewerRoles()
        {
            // Viewer role toggles are editable only when the selected-roles audience is on and the
            // user may change the audience at all.
            bool enabled = _whoRoles.Checked && _whoRoles.Enabled;
            foreach (RockToggle toggle in _viewerToggles.Values)
                toggle.Enabled = enabled;
        }

        private void EnableRoles()
        {
            // The grant list and toggles need access override on and the override toggle itself
            // enabled, so users without manage rights cannot edit grants.
            bool enabled = _overrideAccess.Checked && _overrideAccess.Enabled;
            _roles.Enabled = enabled; _canView.Enabled = enabled; _canManage.Enabled = enabled;
        }

        /// <summary>
        /// StoreRole must run before _roleIndex changes, so the edits shown belong to the role
        /// being left. The new role's grant is loaded under _loading so setting the toggles does
        /// not write it straight back; a role with no grant shows both toggles off.
        /// </summary>
        private void RememberRole()
        {
            StoreRole();
            _roleIndex = _roles.SelectedIndex;
            if (_roleIndex < 0 || _roleIndex >= _roleRows.Count)
                return;
            RestrictedRoleChoice role = _roleRows[_roleIndex];
            _loading = true;
            if (_grants.TryGetValue(role.Id, out RestrictedGrant grant))
            {
                // Manage implies view, so a grant with only CanManage set still shows view as on.
                _canView.Checked = grant.CanView || grant.CanManage;
                _canManage.Checked = grant.CanManage;
            }
            else
            {
                _canView.Checked = false;
                _canManage.Checked = false;
            }
            _loading = false;
        }

        /// <summary>
        /// Saves the toggles as the current role's grant whenever they change outside loading, so
        /// each role touched ends up in _grants even if nothing changed. Manage forces view: view
        /// off with manage on is stored as CanView true and CanManage true.
        /// </summary>
        private void StoreRole()
        {
            if (_loading || _roleIndex < 0 || _roleIndex >= _roleRows.Count)
                return;
            RestrictedRoleChoice role = _roleRows[_roleIndex];
            _grants[role.Id] = new RestrictedGrant { RoleId = role.Id, RoleName = role.Name, CanView = _canView.Checked || _canManage.Checked, CanManage = _canManage.Checked };
        }

        /// <summary>
        /// Reads and checks the chosen file. For a new document the bytes are only kept for
        /// SaveDocument. For an existing one the file is replaced in the store at once, apart from
        /// saving the other fields.
        /// </summary>
        private void ChooseFile()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = RestrictedDocumentText.Get(_isNew ? "Restricted_ChooseFile" : "Restricted_ReplaceFile");
                dialog.Filter = RestrictedDocumentText.Get("Restricted_FileFilter");
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                    return;
                byte[] bytes;
                string warning;
                // A read failure is logged and reported, and nothing about the form changes.
                try { bytes = File.ReadAllBytes(dialog.FileName); }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Error reading a restricted document file", ex);
                    OwnedDialog.ShowMessage(this, RestrictedDocumentText.Get("Restricted_Failed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // The file's name and bytes must pass the document rules before either path uses
                // them; the rejection reason is turned into the message shown.
                if (!RestrictedDocumentRules.TryAcceptFile(dialog.FileName, bytes, out string name, out warning))
                {
                    OwnedDialog.ShowMessage(this, RestrictedDocumentText.Problem(warning), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                if (_isNew)
                {
                    _pending = bytes;
                    _pendingName = RestrictedDocumentRules.SafeFileName(dialog.FileName);
                    _file.Text = _pendingName;
                    // An empty title is filled from the cleaned file name without its extension,
                    // so "report.pdf" would give "report".
                    if (_title.Text.Trim().Length == 0)
                        _title.Text = Path.GetFileNameWithoutExtension(_pendingName);
                    return;
                }
                // Replacing an existing file writes to the store straight away; it does not wait
                // for Save.
                if (!_store.ReplaceDocument(_actor, _id, bytes, dialog.FileName, out warning))
                {
                    OwnedDialog.ShowMessage(this, RestrictedDocumentText.Problem(warning), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // Marks a store write even if the dialog is later closed without saving.
                _saved = true;
                _file.Text = RestrictedDocumentText.Get("Restricted_Replaced");
                // The version list is reloaded so list positions still match _versionRows.
                _versionRows.Clear();
                _versions.Items.Clear();
                _versionRows.AddRange(_store.Versions(_actor, _id));
                foreach (RestrictedVersionRow v in _versionRows)
                    _versions.Items.Add("v" + v.Number.ToString() + "  " + v.UploadedAt.ToString("yyyy-MM-dd") + "  " + v.FileName);
                if (_versions.Items.Count > 0)
                    _versions.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// StoreRole runs first so the grant toggles currently shown are in _grants before they are
        /// copied. The draft carries every field. A new document then needs a chosen file and a
        /// positive id back from AddDocument, while an existing one goes through SaveDocument. Any
        /// failure shows the store's reason and keeps the form open.
        /// </summary>
        private void SaveDocument()
        {
            StoreRole();
            RestrictedDocumentDraft draft = new RestrictedDocumentDraft
            {
                Id = _id, CategoryId = _categoryId, Title = _title.Text, Notes = _notes.Text,
                ReviewOn = _setReview.Checked ? (DateTime?)_review.Value.Date : null,
                Watermark = _watermark.Checked,
                OverrideAccess = _overrideAccess.Checked,
                OverridePrinting = _useCategoryPrinting.Checked ? (bool?)null : _allowPrinting.Checked,
                Grants = _grants.Values.ToArray(),
                ViewerScope = _whoRoles.Checked ? RestrictedDocumentRules.ViewerSelectedRoles : RestrictedDocumentRules.ViewerAllMembers,
                ViewerRoleIds = _viewerToggles.Where(pair => pair.Value.Checked).Select(pair => pair.Key).ToArray()
            };
            // Only the date part of the review picker is kept; the printing override is null while
            // the category rule is followed; viewer role ids are sent from the checked toggles
            // whatever scope is chosen.
            if (_isNew)
            {
                if (_pending == null)
                {
                    OwnedDialog.ShowMessage(this, RestrictedDocumentText.Get("Restricted_NeedFile"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                int id = _store.AddDocument(_actor, draft, _pending, _pendingName, out string problem);
                // AddDocument reports failure with an id of zero or below and gives the reason in
                // problem.
                if (id <= 0)
                {
                    OwnedDialog.ShowMessage(this, RestrictedDocumentText.Problem(problem), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                _saved = true;
                Close();
                return;
            }
            if (!_store.SaveDocument(_actor, draft, out string warning))
            {
                OwnedDialog.ShowMessage(this, RestrictedDocumentText.Problem(warning), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            _saved = true;
            Close();
        }

        /// <summary>
        /// Gives the viewer the number of the selected version, or 0 when no version row is
        /// selected.
        /// </summary>
        private void OpenVersion()
        {
            int version = 0;
            if (_versions.SelectedIndex >= 0 && _versions.SelectedIndex < _versionRows.Count)
                version = _versionRows[_versions.SelectedIndex].Number;
            FormRestrictedViewer.ShowViewer(this, _store, _actor, _id, version);
        }

        /// <summary>
        /// Asks for confirmation, naming the document by its current title, and deletes only on
        /// Yes; a failed delete shows the store's reason and leaves the form open.
        /// </summary>
        private void DeleteDocument()
        {
            if (OwnedDialog.ShowMessage(this, DeleteConfirmText.Format(RestrictedDocumentText.Get("Restricted_ConfirmDeleteDocument"), _title.Text), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            if (!_store.DeleteDocument(_actor, _id, out string warning))
            {
                OwnedDialog.ShowMessage(this, RestrictedDocumentText.Problem(warning), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            _saved = true;
            Close();
        }

        /// <summary>
        /// Builds a bottom-bar button 190 by 48 at horizontal offset x and 12 pixels down. Primary
        /// buttons use white text; the others use a light style with header-coloured text.
        /// </summary>
        private static RockPillButton BarButton(string name, string textKey, string tipKey, int x, bool primary)
        {
            RockPillButton button = new RockPillButton
            {
                Name = name,
                Text = RestrictedDocumentText.Get(textKey),
                CenterText = true,
                IsPrimary = primary,
                IsLight = !primary,
                ForeColor = primary ? Color.White : RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 12F),
                Location = new Point(x, 12),
                Size = new Size(190, 48)
            };
            LorleVelToolTips.Set(button, tipKey);
            return button;
        }
    }
}
