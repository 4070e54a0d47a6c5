/*
 * Edits one restricted-document category in a WinForms dialog: its name, whether printing is
 * allowed, and per-role view and manage grants. Add first creates the category in the store and
 * then opens the dialog on the new id, while Edit opens an existing id. On Load the category, its
 * grants and the role list are read from the store. Grants are held in a dictionary keyed by role
 * id, and the two toggles update it as the user moves between roles. Save sends the name, the
 * printing flag and all collected grants in one store call, and Delete asks for confirmation
 * first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

public sealed class FormRestrictedCategory : Form
{
    private readonly IRestrictedDocumentStore _store;
    private readonly RestrictedActor _actor;
    private readonly int _id;
    private readonly TextBox _name = new();
    private readonly RockToggle _printing = new();
    private readonly ListBox _roles = new();
    private readonly RockToggle _canView = new();
    private readonly RockToggle _canManage = new();
    /// <summary>
    /// Parallel to _roles.Items by index, so a list index maps straight to the role row it shows.
    /// </summary>
    private readonly List<RestrictedRoleChoice> _roleRows = [];
    /// <summary>
    /// Holds the loaded grants plus edits. A role the user selects and then leaves gets an entry
    /// even if it had none before, possibly with both flags false.
    /// </summary>
    private readonly Dictionary<int, RestrictedGrant> _grants = [];
    /// <summary>
    /// Index of the role whose grant the toggles currently show. It stays -1 until the first
    /// selection, so StoreRole does nothing before then.
    /// </summary>
    private int _roleIndex = -1;
    /// <summary>
    /// True until LoadCategory has filled the list, and again while RememberRole copies a grant
    /// into the toggles. StoreRole returns early while it is set, so toggles set by code never
    /// overwrite grants.
    /// </summary>
    private bool _loading = true;

    /// <summary>
    /// The category is created under a localized default name before the dialog opens, so it exists
    /// even if the user closes without saving. An id of zero or below is treated as failure. The
    /// method returns true whenever creation succeeded, however the dialog ends.
    /// </summary>
    public static bool Add(Form owner, IRestrictedDocumentStore store, RestrictedActor actor)
    {
        var created = store.AddCategory(actor, RestrictedDocumentText.Get("Restricted_NewCategory"), out var error);
        if (created <= 0)
        {
            OwnedDialog.ShowMessage(owner, RestrictedDocumentText.Problem(error),
                RestrictedDocumentText.Get("Restricted_CategoryTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }

        using var form = new FormRestrictedCategory(store, actor, created);
        OwnedDialog.Show(owner, form);
        return true;
    }

    /// <summary>
    /// Returns true regardless of whether the user saved, deleted or just closed.
    /// </summary>
    public static bool Edit(Form owner, IRestrictedDocumentStore store, RestrictedActor actor, int id)
    {
        using var form = new FormRestrictedCategory(store, actor, id);
        OwnedDialog.Show(owner, form);
        return true;
    }

    public static void ShowForScreenshot(Form owner, IRestrictedDocumentStore store, RestrictedActor actor, int id)
    {
        using var form = new FormRestrictedCategory(store, actor, id);
        OwnedDialog.Show(owner, form);
    }

    public FormRestrictedCategory(IRestrictedDocumentStore store, RestrictedActor actor, int id)
    {
        LorleVelToolTips.Set(_name, "RestrictedCategory_TextBoxCategoryName_ToolTip");
        LorleVelToolTips.Set(_printing, "RestrictedCategory_ToggleAllowPrinting_ToolTip");
        LorleVelToolTips.Set(_roles, "RestrictedCategory_ListRoles_ToolTip");
        LorleVelToolTips.Set(_canView, "RestrictedCategory_ToggleCanView_ToolTip");
        LorleVelToolTips.Set(_canManage, "RestrictedCategory_ToggleCanManage_ToolTip");
        _store = store;
        _actor = actor;
        _id = id;
        var title = RestrictedDocumentText.Get("Restricted_CategoryTitle");
        RestrictedDocumentChrome.Apply(this, title);
        var header = RestrictedDocumentChrome.Header(title);
        var bottom = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
        var nameLabel = FieldLabel("LabelCategoryName", RestrictedDocumentText.Get("Restricted_CategoryName"), 24, 88);
        _name.Name = "TextBoxCategoryName";
        _name.Location = new Point(24, 120);
        _name.Size = new Size(520, 32);
        _name.Font = new Font("Segoe UI", 14F);
        _printing.Name = "ToggleAllowPrinting";
        _printing.Text = RestrictedDocumentText.Get("Restricted_AllowPrinting");
        _printing.Location = new Point(24, 168);
        _printing.Size = new Size(720, 52);
        _printing.Checked = false;
        var rolesLabel = FieldLabel("LabelRole", RestrictedDocumentText.Get("Restricted_Role"), 24, 240);
        _roles.Name = "ListRoles";
        _roles.Location = new Point(24, 272);
        _roles.Size = new Size(360, 360);
        _roles.Font = new Font("Segoe UI", 14F);
        // A selection change first stores the toggles for the previous role, then shows the grant
        // of the newly selected one.
        _roles.SelectedIndexChanged += (_, _) => RememberRole();
        _canView.Name = "ToggleCanView";
        _canView.Text = RestrictedDocumentText.Get("Restricted_CanView");
        _canView.Location = new Point(408, 272);
        _canView.Size = new Size(760, 52);
        // Any toggle change is written into _grants for the current role right away.
        _canView.CheckedChanged += (_, _) => StoreRole();
        _canManage.Name = "ToggleCanManage";
        _canManage.Text = RestrictedDocumentText.Get("Restricted_CanManage");
        _canManage.Location = new Point(408, 340);
        _canManage.Size = new Size(760, 52);
        _canManage.CheckedChanged += (_, _) => StoreRole();
        var save = BarButton("ButtonSaveCategory", "Restricted_SaveCategory", "Restricted_ButtonSaveCategory_ToolTip", 16, true);
        save.Click += (_, _) => SaveCategory();
        var delete = BarButton("ButtonDeleteCategory", "Restricted_DeleteCategory", "Restricted_ButtonDeleteCategory_ToolTip", 220, false);
        delete.Size = new Size(180, 48);
        delete.Click += (_, _) => DeleteCategory();
        var help = RestrictedDocumentChrome.Help((_, _) => PrineZo.HelpForms.FormGeneralHelp.Show(this,
            title,
            RestrictedDocumentText.Get("Restricted_CategoryHelp"),
            "Media Library"));
        var close = RestrictedDocumentChrome.Close((_, _) => Close());
        RestrictedDocumentChrome.Place(help, close);
        bottom.Controls.Add(save);
        bottom.Controls.Add(delete);
        bottom.Controls.Add(help);
        bottom.Controls.Add(close);
        Controls.Add(header);
        Controls.Add(nameLabel);
        Controls.Add(_name);
        Controls.Add(_printing);
        Controls.Add(rolesLabel);
        Controls.Add(_roles);
        Controls.Add(_canView);
        Controls.Add(_canManage);
        Controls.Add(bottom);
        // Escape triggers the close button, leaving the store untouched except for what Add
        // already created.
        CancelButton = close;
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        Load += (_, _) => LoadCategory();
    }

    private void LoadCategory()
    {
        // The lookup covers only the categories the store returns for this actor. If the id is not
        // among them, the dialog closes at once.
        var category = _store.Categories(_actor).FirstOrDefault(category => category.Id == _id);
        if (category == null)
        {
            Close();
            return;
        }

        _name.Text = category.Name;
        _printing.Checked = category.AllowPrinting;
        // Read-only categories disable the name and toggles, but the role list stays enabled so
        // grants can still be browsed.
        var editable = category.CanEdit;
        _name.Enabled = editable;
        _printing.Enabled = editable;
        _canView.Enabled = editable;
        _canManage.Enabled = editable;
        foreach (var grant in _store.CategoryGrants(_actor, _id))
        {
            _grants[grant.RoleId] = grant;
        }
        _roleRows.Clear();
        _roleRows.AddRange(_store.Roles());
        _roles.Items.Clear();
        foreach (var role in _roleRows)
        {
            _roles.Items.Add(role.Name);
        }
        // Cleared before selecting index 0, so the resulting RememberRole shows the first role's
        // grant. With no roles, the toggles stay unchecked and no grant can be stored.
        _loading = false;
        if (_roles.Items.Count > 0)
        {
            _roles.SelectedIndex = 0;
        }
    }

    private void RememberRole()
    {
        // Must run before _roleIndex changes, because StoreRole saves the toggles into the role at
        // the old index.
        StoreRole();
        _roleIndex = _roles.SelectedIndex;
        if (_roleIndex < 0 || _roleIndex >= _roleRows.Count)
        {
            return;
        }
        var role = _roleRows[_roleIndex];
        // Without this, the CheckedChanged handlers would call StoreRole between the two
        // assignments and record a half-updated grant.
        _loading = true;
        if (_grants.TryGetValue(role.Id, out var grant))
        {
            // Manage implies view. For example, a grant with CanView false and CanManage true
            // shows both toggles on.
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

    private void StoreRole()
    {
        if (_loading || _roleIndex < 0 || _roleIndex >= _roleRows.Count)
        {
            return;
        }
        var role = _roleRows[_roleIndex];
        _grants[role.Id] = new RestrictedGrant
        {
            RoleId = role.Id,
            RoleName = role.Name,
            CanView = _canView.Checked || _canManage.Checked,
            CanManage = _canManage.Checked
        };
    }

    private void SaveCategory()
    {
        // Ensures the currently shown role has an entry even if its toggles were never changed.
        StoreRole();
        // On failure the dialog stays open with all edits kept, so the user can correct and retry.
        if (!_store.SaveCategory(_actor, _id, _name.Text, _printing.Checked, _grants.Values.ToArray(), out var error))
        {
            OwnedDialog.ShowMessage(this, RestrictedDocumentText.Problem(error), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        Close();
    }

    private void DeleteCategory()
    {
        // The prompt uses the text box's current name, which may differ from the saved name if it
        // was edited.
        var prompt = DeleteConfirmText.Format(RestrictedDocumentText.Get("Restricted_ConfirmDeleteCategory"), _name.Text);
        if (OwnedDialog.ShowMessage(this, prompt, Text,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
        {
            return;
        }
        // Reached only after the user answered Yes.
        if (!_store.DeleteCategory(_actor, _id, out var error))
        {
            OwnedDialog.ShowMessage(this, RestrictedDocumentText.Problem(error), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }
        Close();
    }

    /// <summary>
    /// Creates a fixed 400 by 28 label in the form's 14-point font at the given position.
    /// </summary>
    private static Label FieldLabel(string name, string text, int x, int y)
    {
        return new Label
        {
            Name = name,
            Text = text,
            Font = new Font("Segoe UI", 14F),
            ForeColor = RockTheme.Label,
            Location = new Point(x, y),
            Size = new Size(400, 28)
        };
    }

    /// <summary>
    /// Primary buttons get white text; the others get the light style with header-coloured text.
    /// The y offset of 12 centres the 48-high button in the 72-high bottom bar.
    /// </summary>
    private static RockPillButton BarButton(string name, string textKey, string tipKey, int x, bool primary)
    {
        var button = new RockPillButton
        {
            Name = name,
            Text = RestrictedDocumentText.Get(textKey),
            CenterText = true,
            IsPrimary = primary,
            IsLight = !primary,
            ForeColor = primary ? Color.White : RockTheme.Header,
            Font = new Font("Segoe UI Semibold", 14F),
            Location = new Point(x, 12),
            Size = new Size(190, 48)
        };
        LorleVelToolTips.Set(button, tipKey);
        return button;
    }
}
