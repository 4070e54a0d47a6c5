/*
 * A dialog that shows the restricted document categories in one list and, for the selected
 * category, the documents that match the search text and the chosen audience filter. Reload
 * rebuilds the category list from the store and reselects the previous category by id, then calls
 * LoadDocuments, which queries the store and builds one display line per document plus a
 * review-due warning. The row lists and the list box items run in parallel, so a list box index
 * maps straight to a row. The _loading flag mutes the selection and toggle events while the code
 * itself changes those controls. A child dialog that returns true triggers a full Reload.
 */
using PrineZo.UI;

namespace PrineZo
{
    public sealed class FormRestrictedDocuments : Form
    {
        private readonly IRestrictedDocumentStore _store;
        private readonly RestrictedActor _actor;
        /// <summary>
        /// Holds the field's default value until PickAudience sets it. It is passed to every store
        /// query in LoadDocuments.
        /// </summary>
        private RestrictedAudienceFilter _audience;

        /// <summary>
        /// Returns without showing anything unless the current user can access "MediaLibrary". If
        /// the store reports ready, the actor is renamed to the store's display name; otherwise the
        /// actor keeps the name from Current. The form is disposed when the modal dialog closes.
        /// </summary>
        public static void ShowLibrary(Form owner)
        {
            if (!PrineZo.Security.UserContext.CanAccess("MediaLibrary")) return;
            var store = RestrictedDocumentDatabase.Instance;
            var actor = RestrictedActor.Current();
            if (store.EnsureReady(out _)) actor = actor.WithName(store.DisplayName(actor));
            using var form = new FormRestrictedDocuments(store, actor);
            OwnedDialog.Show(owner, form);
        }

        /// <summary>
        /// Uses a fixed actor and the sample library instead of the live store, with no access
        /// check.
        /// </summary>
        public static void ShowForScreenshot(Form owner)
        {
            var actor = new RestrictedActor(1, "Office", 1, "Admin", true, true);
            using var form = new FormRestrictedDocuments(RestrictedDocumentLibrary.Sample(), actor);
            OwnedDialog.Show(owner, form);
        }

        private readonly ListBox _categories = new();
        private readonly ListBox _documents = new();
        private readonly TextBox _search = new();
        private readonly RockToggle _filterAll = new();
        private readonly RockToggle _filterMembers = new();
        private readonly RockToggle _filterRoles = new();
        private readonly Label _review = new();
        private readonly Label _status = new();
        /// <summary>
        /// Kept index-aligned with _categories.Items: Reload adds one list item per row, in the
        /// same order.
        /// </summary>
        private readonly List<RestrictedCategoryRow> _categoryRows = new();
        /// <summary>
        /// Kept index-aligned with _documents.Items in the same way, so SelectedDocument can read a
        /// row by list index.
        /// </summary>
        private readonly List<RestrictedDocumentRow> _documentRows = new();
        /// <summary>
        /// Starts true so that selection and toggle events are ignored until the first Reload, run
        /// from the Load event, finishes.
        /// </summary>
        private bool _loading = true;

        public FormRestrictedDocuments(IRestrictedDocumentStore store, RestrictedActor actor)
        {
            LorleVelToolTips.Set(_categories, "RestrictedDocuments_ListCategories_ToolTip", false);
            LorleVelToolTips.Set(_documents, "RestrictedDocuments_ListDocuments_ToolTip", false);
            LorleVelToolTips.Set(_search, "RestrictedDocuments_TextBoxSearch_ToolTip", false);
            _store = store;
            _actor = actor;
            var title = RestrictedDocumentText.Get("Restricted_Title");
            RestrictedDocumentChrome.Apply(this, title);
            ClientSize = new Size(1200, 920);

            var header = RestrictedDocumentChrome.Header(title);
            var footer = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };

            _search.Name = "TextBoxSearch";
            _search.Location = new Point(280, 80);
            _search.Size = new Size(420, 32);
            _search.Font = new Font("Segoe UI", 12f);
            _search.PlaceholderText = RestrictedDocumentText.Get("Restricted_Search");
            // Not guarded by _loading, so the document query runs again on every text change.
            _search.TextChanged += (_, _) => LoadDocuments();

            _filterAll.Name = "ToggleFilterAll";
            _filterAll.Text = RestrictedDocumentText.Get("Restricted_FilterAll");
            _filterAll.Location = new Point(24, 124);
            _filterAll.Size = new Size(560, 68);
            // Set before the handler is attached, so this initial check raises no PickAudience
            // call.
            _filterAll.Checked = true;
            _filterAll.CheckedChanged += (_, _) => PickAudience(RestrictedAudienceFilter.Any, _filterAll);
            LorleVelToolTips.Set(_filterAll, "Restricted_ToggleFilterAll_ToolTip", false);

            _filterMembers.Name = "ToggleFilterMembers";
            _filterMembers.Text = RestrictedDocumentText.Get("Restricted_FilterMembers");
            _filterMembers.Location = new Point(608, 124);
            _filterMembers.Size = new Size(560, 68);
            _filterMembers.CheckedChanged += (_, _) => PickAudience(RestrictedAudienceFilter.AllMembers, _filterMembers);
            LorleVelToolTips.Set(_filterMembers, "Restricted_ToggleFilterMembers_ToolTip", false);

            _filterRoles.Name = "ToggleFilterRoles";
            _filterRoles.Text = RestrictedDocumentText.Get("Restricted_FilterRoles");
            _filterRoles.Location = new Point(24, 200);
            _filterRoles.Size = new Size(560, 68);
            _filterRoles.CheckedChanged += (_, _) => PickAudience(RestrictedAudienceFilter.SelectedRoles, _filterRoles);
            LorleVelToolTips.Set(_filterRoles, "Restricted_ToggleFilterRoles_ToolTip", false);

            _review.Name = "LabelReview";
            _review.Location = new Point(720, 72);
            _review.Size = new Size(456, 48);
            _review.Font = new Font("Segoe UI", 12f);
            _review.ForeColor = RockTheme.Danger;

            var categoryLabel = Caption("LabelCategories", RestrictedDocumentText.Get("Restricted_Categories"), 24, 280);
            _categories.Name = "ListCategories";
            _categories.Location = new Point(24, 312);
            _categories.Size = new Size(280, 460);
            _categories.Font = new Font("Segoe UI", 14f);
            // While Reload is rebuilding the list, this skips the per-change query; Reload calls
            // LoadDocuments once at the end.
            _categories.SelectedIndexChanged += (_, _) => { if (!_loading) LoadDocuments(); };
            var documentLabel = Caption("LabelDocuments", RestrictedDocumentText.Get("Restricted_Documents"), 320, 280);
            _documents.Name = "ListDocuments";
            _documents.Location = new Point(320, 312);
            _documents.Size = new Size(856, 460);
            _documents.Font = new Font("Segoe UI", 14f);
            _documents.HorizontalScrollbar = true;
            _documents.DoubleClick += (_, _) => OpenSelected();

            _status.Location = new Point(24, 780);
            _status.Size = new Size(1152, 28);
            _status.Font = new Font("Segoe UI", 12f);

            var addCategory = ActionButton("ButtonAddCategory", "Restricted_AddCategory", "Restricted_ButtonAddCategory_ToolTip", 16, false);
            addCategory.Click += (_, _) => AddCategory();
            var editCategory = ActionButton("ButtonEditCategory", "Restricted_EditCategory", "Restricted_ButtonEditCategory_ToolTip", 174, false);
            editCategory.Click += (_, _) => EditCategory();
            var addDocument = ActionButton("ButtonAddDocument", "Restricted_AddDocument", "Restricted_ButtonAddDocument_ToolTip", 332, true);
            addDocument.Size = new Size(160, 48);
            addDocument.Click += (_, _) => AddDocument();
            var openDocument = ActionButton("ButtonOpenDocument", "Restricted_OpenDocument", "Restricted_ButtonOpenDocument_ToolTip", 500, false);
            openDocument.Size = new Size(160, 48);
            openDocument.Click += (_, _) => OpenSelected();
            var viewLog = ActionButton("ButtonViewLog", "Restricted_ViewLog", "Restricted_ButtonViewLog_ToolTip", 668, false);
            viewLog.Size = new Size(190, 48);
            // The log button is hidden for actors without CanViewLog.
            viewLog.Visible = actor.CanViewLog;
            viewLog.Click += (_, _) => ShowLog();
            var help = RestrictedDocumentChrome.Help((_, _) => PrineZo.HelpForms.FormGeneralHelp.Show(this, title, RestrictedDocumentText.Get("Restricted_ListHelp"), "Media Library", null, null));
            var close = RestrictedDocumentChrome.Close((_, _) => Close());
            RestrictedDocumentChrome.Place(help, close);
            footer.Controls.Add(addCategory);
            footer.Controls.Add(editCategory);
            footer.Controls.Add(addDocument);
            footer.Controls.Add(openDocument);
            footer.Controls.Add(viewLog);
            footer.Controls.Add(help);
            footer.Controls.Add(close);

            Controls.Add(header);
            Controls.Add(categoryLabel);
            Controls.Add(_categories);
            Controls.Add(documentLabel);
            Controls.Add(_documents);
            Controls.Add(_search);
            Controls.Add(_filterAll);
            Controls.Add(_filterMembers);
            Controls.Add(_filterRoles);
            Controls.Add(_review);
            Controls.Add(_status);
            Controls.Add(footer);
            // Makes Escape close the dialog.
            CancelButton = close;
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            // Data is loaded on Load rather than in the constructor, so the first store query runs
            // when the form is first shown.
            Load += (_, _) => Reload();
        }

        private void ShowCategoryForScreenshot_Click(object? sender, EventArgs e)
        {
            // Prefers the category named "Hiring" and otherwise the first one; with no categories
            // nothing is shown.
            var category = _categoryRows.FirstOrDefault(row => row.Name == "Hiring") ?? _categoryRows.FirstOrDefault();
            if (category != null) FormRestrictedCategory.ShowForScreenshot(this, _store, _actor, category.Id);
        }

        private void ShowDocumentForScreenshot_Click(object? sender, EventArgs e)
        {
            // When the current list is empty, it falls back to a query with category id 0, no
            // search text and the Any filter.
            var document = _documentRows.FirstOrDefault() ?? _store.Documents(_actor, 0, null, RestrictedAudienceFilter.Any).FirstOrDefault();
            if (document != null) FormRestrictedDocument.ShowForScreenshot(this, _store, _actor, document.Id);
        }

        private void ShowViewerForScreenshot_Click(object? sender, EventArgs e)
        {
            var document = _store.Documents(_actor, 0, null, RestrictedAudienceFilter.Any).FirstOrDefault();
            if (document != null) FormRestrictedViewer.ShowForScreenshot(this, _store, _actor, document.Id, document.CurrentVersion);
        }

        private void ShowAuditForScreenshot_Click(object? sender, EventArgs e) => FormRestrictedAudit.ShowForScreenshot(this, _store, _actor);

        private void Reload()
        {
            // A store that is not ready puts its problem text in the status line, but loading
            // still continues. LoadDocuments keeps that text when the result is empty.
            if (!_store.EnsureReady(out string message)) _status.Text = RestrictedDocumentText.Problem(message);
            _loading = true;
            // The id is read before the rows are cleared so the same category can be reselected
            // after the rebuild. If id 7 moves from index 2 to index 3, index 3 is selected. If it
            // has vanished, the first item is selected. If the list is empty, nothing is selected
            // and SelectedCategoryId returns 0.
            var selectedId = SelectedCategoryId();
            _categoryRows.Clear();
            _categoryRows.AddRange(_store.Categories(_actor));
            _categories.Items.Clear();
            foreach (var row in _categoryRows) _categories.Items.Add(row.Name);
            var selected = _categoryRows.FindIndex(row => row.Id == selectedId);
            // Setting SelectedIndex raises SelectedIndexChanged, which _loading mutes here.
            if (_categories.Items.Count > 0) _categories.SelectedIndex = selected >= 0 ? selected : 0;
            _loading = false;
            LoadDocuments();
        }

        private void LoadDocuments()
        {
            var categoryId = SelectedCategoryId();
            _documentRows.Clear();
            _documentRows.AddRange(_store.Documents(_actor, categoryId, _search.Text, _audience));
            _documents.Items.Clear();
            var reviewing = new List<string>();
            foreach (var row in _documentRows)
            {
                var audience = RestrictedDocumentRules.AudienceLabel(row.ViewerScope, row.ViewerRoleNames);
                // A row titled Budget with version 3 reads "Budget  ·  Restricted  ·  <audience
                // label>  ·  v3". The version part is left out when CurrentVersion is 0 or less.
                var display = row.Title + "  ·  Restricted  ·  " + audience;
                if (row.CurrentVersion > 0) display += "  ·  v" + row.CurrentVersion;
                // The review suffix needs both the ReviewDue flag and a date. A due row without a
                // date gets no suffix and does not appear in the review label.
                if (row.ReviewDue && row.ReviewOn.HasValue)
                {
                    var date = row.ReviewOn.Value.ToString("yyyy-MM-dd");
                    display += "  ·  " + string.Format(RestrictedDocumentText.Get("Restricted_ReviewDue"), date);
                    reviewing.Add(row.Title);
                }
                _documents.Items.Add(display);
            }
            // The label is cleared when no row is due, and otherwise lists the due titles joined
            // by commas.
            _review.Text = reviewing.Count == 0 ? string.Empty : string.Format(RestrictedDocumentText.Get("Restricted_ReviewList"), string.Join(", ", reviewing));
            // With no results, the empty message is set only if the status line is blank, so a
            // store problem from Reload stays visible. Any result clears the status line,
            // including such a problem text.
            if (_documentRows.Count == 0 && string.IsNullOrEmpty(_status.Text))
                _status.Text = RestrictedDocumentText.Get("Restricted_Empty");
            else if (_documentRows.Count > 0)
                _status.Text = string.Empty;
        }

        /// <summary>
        /// Makes the three toggles act like radio buttons, with one audience filter active at a
        /// time.
        /// </summary>
        private void PickAudience(RestrictedAudienceFilter filter, RockToggle toggle)
        {
            if (_loading) return;
            // Unchecking the toggle for the active filter re-checks it at once, so the user cannot
            // end up with no filter. _loading is raised around that change so the re-entrant event
            // returns early. An uncheck of any other toggle is ignored.
            if (!toggle.Checked) { if (_audience == filter) { _loading = true; toggle.Checked = true; _loading = false; } return; }
            // Picking AllMembers stores that filter, leaves only the Members toggle checked and
            // unchecks the other two. The uncheck events this raises return early because _loading
            // is set.
            _audience = filter;
            _loading = true;
            _filterAll.Checked = filter == RestrictedAudienceFilter.Any;
            _filterMembers.Checked = filter == RestrictedAudienceFilter.AllMembers;
            _filterRoles.Checked = filter == RestrictedAudienceFilter.SelectedRoles;
            _loading = false;
            LoadDocuments();
        }

        /// <summary>
        /// Returns 0 when nothing is selected or the index falls outside the rows. Callers treat 0
        /// or below as no category.
        /// </summary>
        private int SelectedCategoryId()
        {
            var index = _categories.SelectedIndex;
            return index >= 0 && index < _categoryRows.Count ? _categoryRows[index].Id : 0;
        }

        private RestrictedDocumentRow? SelectedDocument()
        {
            var index = _documents.SelectedIndex;
            // Returns null on no selection, for example after LoadDocuments clears the items.
            return index >= 0 && index < _documentRows.Count ? _documentRows[index] : null;
        }

        private void AddCategory()
        {
            // The list is reloaded only when the add dialog reports true.
            if (FormRestrictedCategory.Add(this, _store, _actor)) Reload();
        }

        private void EditCategory()
        {
            var categoryId = SelectedCategoryId();
            // Does nothing when no category is selected.
            if (categoryId <= 0) return;
            if (FormRestrictedCategory.Edit(this, _store, _actor, categoryId)) Reload();
        }

        private void AddDocument()
        {
            var categoryId = SelectedCategoryId();
            // A document is always added to the selected category, so without one the button does
            // nothing.
            if (categoryId <= 0) return;
            if (FormRestrictedDocument.Add(this, _store, _actor, categoryId)) Reload();
        }

        private void OpenSelected()
        {
            var document = SelectedDocument();
            if (document == null) return;
            // The selected document opens in the edit dialog. A true result reloads both the
            // categories and the documents.
            if (FormRestrictedDocument.Edit(this, _store, _actor, document.Id)) Reload();
        }

        private void ShowLog() => FormRestrictedAudit.ShowLog(this, _store, _actor);

        private static Label Caption(string name, string text, int x, int y)
        {
            // Every caption uses the same 280 by 28 size, whatever the text length.
            return new Label { Name = name, Text = text, Font = new Font("Segoe UI", 14f), ForeColor = RockTheme.Label, Location = new Point(x, y), Size = new Size(280, 28) };
        }

        /// <summary>
        /// Primary buttons get the primary style with white text; others get the light style with
        /// header-coloured text. Buttons sit at y 12 inside the footer, and callers may widen them
        /// from the default 150 by 48.
        /// </summary>
        private static RockPillButton ActionButton(string name, string textKey, string tipKey, int x, bool primary)
        {
            var button = new RockPillButton
            {
                Name = name,
                Text = RestrictedDocumentText.Get(textKey),
                CenterText = true,
                IsPrimary = primary,
                IsLight = !primary,
                ForeColor = primary ? Color.White : RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 12f),
                Location = new Point(x, 12),
                Size = new Size(150, 48)
            };
            LorleVelToolTips.Set(button, tipKey, false);
            return button;
        }
    }
}
