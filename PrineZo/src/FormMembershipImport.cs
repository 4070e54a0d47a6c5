/*
 * A five-step wizard that imports rows from a CSV or iCal file: step 0 picks the import kind, 1
 * picks the file and whether to add or replace, 2 maps columns to fields, 3 previews and settles
 * duplicates, and 4 shows the summary. The file is read into _file. The mapping grid is filled
 * from a guesser and from any saved mapping. The preview then builds either a MembershipImportPlan
 * in _plan for members or an ImportPlan in _general for every other kind, and _kind decides which
 * branch every method takes. Edits in the preview, compare and tag grids are written back into
 * that plan, and RefreshChoiceSurfaces redraws the grids from it. Import first runs the replace
 * backup and confirmation when Replace is chosen, then hands the plan to MembershipImportWriter or
 * GeneralImportWriter. Choosing a new file or kind clears both plans, and _fillingPreview stops
 * the grid handlers from reacting while code itself rewrites cells.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    public class FormMembershipImport : Form
    {
        /// <summary>
        /// Paragraphs are joined with CRLF pairs, so the help window shows a blank line between
        /// them; ButtonHelp_Click passes the text through unchanged as the body.
        /// </summary>
        public const string HelpText =
            "Import from CSV\r\n\r\n" +
            "Import from CSV is only for an administrator. It is on People and on App Settings, under Tools.\r\n\r\n" +
            "The first step asks what you are importing. Members and people, giving history, children and check-in, groups and classes, serving teams, attendance, and calendar events each use the same mapping, preview, and import. Sermon archive is listed because there is no sermon archive table, so that type cannot be imported.\r\n\r\n" +
            "In Excel, use Save As and choose CSV UTF-8. Each sheet is its own file. Save one sheet at a time. Calendar events can also be an iCal file.\r\n\r\n" +
            "Back up this church before you import. Open Backups opens Backups, the same screen as the Database tab in App Settings. That screen saves the church database, the website files, and the website database. LorleVel™ Hosting backups are a separate window, and only when this PC uses hosting.\r\n\r\n" +
            "Choose CSV picks the file. LorleVel™ reads a header row, quoted values, and comma, semicolon, or tab separators.\r\n\r\n" +
            "The mapping screen lists each column, a few sample values, and a guessed LorleVel™ field. A column that is not a sure match is marked Needs your choice, highlighted, and its dropdown is left empty. Pick a field or Skip this column. Import stays off until every one of those columns has a selection. Save mapping keeps the choices for the next file with the same headings.\r\n\r\n" +
            "For members, the preview groups households. A household column groups those people. Otherwise people who share an address and a last name are one household.\r\n\r\n" +
            "Other types match a person by name plus email, phone, or birthday. A row that does not match offers a list of people already on file. A headcount with no person is stored as the room count for that Sunday. A new giving fund is added only when you check Add funds that are not on file yet.\r\n\r\n" +
            "When a row matches a record already on file, the preview lists that record beside the CSV row. Fields that differ are highlighted. Each match starts as Skip. Choose Skip, Fill blanks only, Overwrite, or Add as new. Skip remaining, Fill blanks remaining, Overwrite remaining, and Add as new apply that choice from the selected row downward. Import never updates a match on its own.\r\n\r\n" +
            "A Tags column can list several tags separated by commas or semicolons. A column of Yes or X values uses the header as the tag. Map Tags on the mapping step. The preview lists each tag. Church Member uses the membership list. Deacon, trustee, staff, and military use those lists. Create new tag stores a name only after you check Create tags that are not on file yet. App login roles are not used.\r\n\r\n" +
            "If this type already has data, choose Add to existing or Replace. Add to existing is the default. Replace writes a backup file first, then asks you to type REPLACE. It removes only that type. Giving and attendance can be limited to a date range. People, funds, classes, and other types stay. The log records what was removed.\r\n\r\n" +
            "After import, the summary counts what was added, updated, and skipped. Download problems saves a CSV of skipped rows and rows with a warning.";

        /// <summary>
        /// Set only after a reader reports Ok and at least one data row, so a failed or empty pick
        /// leaves the earlier file and its mapping rows in place; cleared when the import kind
        /// changes.
        /// </summary>
        private MembershipCsvFile _file;
        /// <summary>
        /// Member plan built by ShowPreview; null after a new file or a kind change, and Import
        /// builds it again when it finds null.
        /// </summary>
        private MembershipImportPlan _plan;
        /// <summary>
        /// Plan for every kind except members, built by ShowGeneralPreview; only one of _plan and
        /// _general is read at a time, chosen by _kind.
        /// </summary>
        private ImportPlan _general;
        /// <summary>
        /// People on file, loaded once on demand by ShowPreview or LoadPeople; a new file clears it
        /// so the next preview rereads the database, but a kind change keeps it.
        /// </summary>
        private List<MembershipExistingPerson> _existing;
        /// <summary>
        /// Members matches the radio that BuildTypeChoices checks at start, so the field and the
        /// screen agree before any click.
        /// </summary>
        private ImportKind _kind = ImportKind.Members;
        /// <summary>
        /// Filled only by FillMap for members, one guess per mapping row in the same order; each of
        /// those rows also carries its guess in Tag.
        /// </summary>
        private readonly List<MembershipColumnGuess> _guesses = new List<MembershipColumnGuess>();
        /// <summary>
        /// Radios created by BuildTypeChoices, in catalog order.
        /// </summary>
        private readonly List<RadioButton> _typeRadios = new List<RadioButton>();
        /// <summary>
        /// Label shown in the Match dropdown mapped to its PersonId; FillPersonChoices makes each
        /// label unique before adding it, so each lookup finds one person.
        /// </summary>
        private readonly Dictionary<string, int> _personIds = new Dictionary<string, int>(StringComparer.Ordinal);
        /// <summary>
        /// Current step, 0 through 4, written only by ShowStep; Back, Next and several handlers
        /// branch on it.
        /// </summary>
        private int _step;
        /// <summary>
        /// Set only after a commit succeeds; it turns Back off on the summary, turns Next off on
        /// the preview, and makes closing report OK.
        /// </summary>
        private bool _imported;
        /// <summary>
        /// True while code rewrites grid rows or cells, so the Match, Choice and create-funds
        /// handlers ignore those changes and do not write them back into the plan.
        /// </summary>
        private bool _fillingPreview;
        /// <summary>
        /// Whether the chosen kind already has data, read by RefreshExistingChoice; Replace is
        /// possible only when this is true.
        /// </summary>
        private bool _typeHasRows;
        /// <summary>
        /// Plan row last clicked in the preview or compare grid, either a MembershipPersonPlan or
        /// an ImportRowPlan; the buttons that apply a choice to the remaining rows start from it,
        /// and each preview rebuild resets it to null.
        /// </summary>
        private object _choiceAnchor;

        private System.ComponentModel.IContainer components = null;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        /// <summary>
        /// PanelChoose, PanelStart, PanelMap, PanelPreview and PanelDone each fill PanelBody, and
        /// ShowStep makes one of them visible for steps 0 through 4 in that order.
        /// </summary>
        private Panel PanelStart;
        private Panel PanelChoose;
        private Label LabelTypePrompt;
        private Label LabelTypeDetail;
        private Label LabelIntro;
        private Label LabelBackup;
        private Label LabelLatestBackup;
        /// <summary>
        /// Its text becomes Choose file for kinds that accept a calendar file; ShowStep sets it
        /// each time step 1 is shown.
        /// </summary>
        private RockPillButton ButtonChooseCsv;
        private RockPillButton ButtonOpenBackups;
        private Label LabelFile;
        private Label LabelExisting;
        private RadioButton RadioAddExisting;
        private RadioButton RadioReplaceData;
        private CheckBox CheckBoxLimitDates;
        private Label LabelDateStart;
        /// <summary>
        /// Only the date part of DateStart and DateEnd is read, in CurrentReplaceRequest, and only
        /// when Replace and the date limit are both on.
        /// </summary>
        private DateTimePicker DateStart;
        private Label LabelDateEnd;
        private DateTimePicker DateEnd;
        private Panel PanelMap;
        private Label LabelMapHelp;
        private RockPillButton ButtonSaveMapping;
        private Label LabelMapSaved;
        /// <summary>
        /// Rows hold the CSV header, sample values, chosen field caption and a confidence hint; for
        /// members the row Tag also holds its MembershipColumnGuess.
        /// </summary>
        private DataGridView GridMap;
        private Panel PanelPreview;
        private Label LabelPreviewHelp;
        private RadioButton RadioUpdate;
        private RadioButton RadioSkip;
        private RockPillButton ButtonSkipRemaining;
        private RockPillButton ButtonFillRemaining;
        private RockPillButton ButtonOverwriteRemaining;
        private RockPillButton ButtonAddNewRemaining;
        private Label LabelPreviewCounts;
        private CheckBox CheckBoxCreateMissing;
        /// <summary>
        /// Each row's Tag holds the plan row it shows, a MembershipPersonPlan or an ImportRowPlan,
        /// so handlers reach the plan without any index lookup.
        /// </summary>
        private DataGridView GridPreview;
        private Label LabelTags;
        private CheckBox CheckBoxCreateTags;
        /// <summary>
        /// Each row's Tag holds the ImportTagChoice whose Destination the Map dropdown edits.
        /// </summary>
        private DataGridView GridTags;
        private Label LabelCompare;
        /// <summary>
        /// Each row's Tag is a CompareRow for one field of one matched record.
        /// </summary>
        private DataGridView GridCompare;
        private Panel PanelDone;
        private Label LabelSummary;
        private RockPillButton ButtonDownload;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonBack;
        private RockPillButton ButtonNext;
        private RockPillButton ButtonCloseImport;

        public FormMembershipImport()
        {
            // BuildGrids and BuildTypeChoices add controls by code after the designer layout
            // exists; BuildGrids must run before any mapping or preview, because every later
            // lookup finds its columns by name.
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            BuildTypeChoices();
            RockMnemonic.Apply(this);
            BuildGrids();
            // Opens on the kind choice, with Next enabled only when the default kind can be
            // imported.
            ShowStep(0);
        }

        /// <summary>
        /// Returns Abort without creating the form unless the current user is an administrator; a
        /// missing user context also fails, because the null-conditional result is not true.
        /// </summary>
        public static DialogResult ShowForAdmin(Form owner)
        {
            if (PrineZo.Security.UserContext.Current?.IsAdmin != true)
            {
                OwnedDialog.ShowMessage(owner, "Import from CSV is only for an administrator.", "Access Denied",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return DialogResult.Abort;
            }

            using FormMembershipImport dialog = new FormMembershipImport();
            return OwnedDialog.Show(owner, dialog);
        }

        protected override async void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The hosting backup list is awaited after the form is shown, so the form appears
            // before that call finishes; RefreshBackupNoteAsync catches its own failures.
            await RefreshBackupNoteAsync();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Forces OK once anything was written, whichever way the window is closed, so the
            // caller can tell that data changed.
            if (_imported)
                DialogResult = DialogResult.OK;
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Column names set here are the keys used later through Cells and Columns by name;
        /// renaming one breaks those lookups without any compile error.
        /// </summary>
        private void BuildGrids()
        {
            ConfigureGrid(GridMap);
            ConfigureGrid(GridPreview);
            ConfigureGrid(GridTags);
            ConfigureGrid(GridCompare);

            GridMap.Columns.Add(TextColumn("CsvColumn", "CSV column", 22f));
            GridMap.Columns.Add(TextColumn("Samples", "Sample values", 34f));
            DataGridViewComboBoxColumn field = new DataGridViewComboBoxColumn
            {
                Name = "Field",
                HeaderText = "LorleVel™ field",
                FillWeight = 22f,
                FlatStyle = FlatStyle.Flat,
                DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            // The starting field list holds member captions; FillMap and FillGeneralMap replace it
            // for the kind in use.
            foreach (MembershipField value in MembershipFieldNames.All)
                field.Items.Add(MembershipFieldNames.Caption(value));
            GridMap.Columns.Add(field);
            GridMap.Columns.Add(TextColumn("Confidence", "Confidence", 22f));
            GridMap.CurrentCellDirtyStateChanged += GridMap_CurrentCellDirtyStateChanged;
            GridMap.CellValueChanged += GridMap_CellValueChanged;
            GridMap.CellFormatting += GridMap_CellFormatting;
            // A combo value that is not in the column's item list raises DataError; this handler
            // silences it instead of letting the grid show its default error dialog.
            GridMap.DataError += GridPreview_DataError;

            GridPreview.ReadOnly = false;
            // EditOnEnter opens a dropdown on the first click instead of asking for a second click
            // to start editing.
            GridPreview.EditMode = DataGridViewEditMode.EditOnEnter;

            GridPreview.Columns.Add(TextColumn("Household", "Household", 18f));
            GridPreview.Columns.Add(TextColumn("Person", "Person", 18f));
            GridPreview.Columns.Add(TextColumn("Role", "Role", 12f));
            GridPreview.Columns.Add(TextColumn("What", "What happens", 16f));
            GridPreview.Columns.Add(TextColumn("Warnings", "Warnings", 24f));
            DataGridViewComboBoxColumn matchColumn = new DataGridViewComboBoxColumn
            {
                Name = "Match",
                HeaderText = "Person on file",
                FillWeight = 18f,
                FlatStyle = FlatStyle.Flat,
                DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton,
                SortMode = DataGridViewColumnSortMode.NotSortable,
                Visible = false
            };
            // Leave unmatched is the first item and the default cell value; the column stays
            // hidden for members and is shown by ShowGeneralPreview.
            matchColumn.Items.Add("Leave unmatched");
            GridPreview.Columns.Add(matchColumn);
            GridPreview.CurrentCellDirtyStateChanged += GridPreview_CurrentCellDirtyStateChanged;
            GridPreview.CellValueChanged += GridPreview_CellValueChanged;
            GridPreview.CellClick += GridPreview_CellClick;
            GridPreview.CellFormatting += GridPreview_CellFormatting;
            GridPreview.DataError += GridPreview_DataError;

            GridTags.DataError += GridPreview_DataError;

            GridCompare.ReadOnly = false;
            // Only the Choice column can be edited, since every column made by TextColumn is read
            // only.
            GridCompare.EditMode = DataGridViewEditMode.EditOnEnter;
            DataGridViewComboBoxColumn choice = new DataGridViewComboBoxColumn
            {
                Name = "Choice",
                HeaderText = "Choice",
                FillWeight = 18f,
                FlatStyle = FlatStyle.Flat,
                DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            // Captions written into this column later come from DuplicateChoiceNames.Caption, and
            // each must be one of these items or DataError fires.
            foreach (string name in DuplicateChoiceNames.All)
                choice.Items.Add(name);
            GridCompare.Columns.Add(choice);
            GridCompare.Columns.Add(TextColumn("Name", "Name", 18f));
            GridCompare.Columns.Add(TextColumn("Field", "Field", 16f));
            GridCompare.Columns.Add(TextColumn("OnFile", "On file", 24f));
            GridCompare.Columns.Add(TextColumn("InFile", "In this file", 24f));
            GridCompare.CurrentCellDirtyStateChanged += GridCompare_CurrentCellDirtyStateChanged;
            GridCompare.CellValueChanged += GridCompare_CellValueChanged;
            GridCompare.CellFormatting += GridCompare_CellFormatting;
            GridCompare.CellClick += GridCompare_CellClick;
            GridCompare.DataError += GridPreview_DataError;

            GridTags.ReadOnly = false;
            GridTags.EditMode = DataGridViewEditMode.EditOnEnter;
            GridTags.Columns.Add(TextColumn("Tag", "Tag in the file", 40f));
            // No items yet; FillTags fills the list on each preview from the tag catalog and the
            // tags already on file.
            DataGridViewComboBoxColumn mapColumn = new DataGridViewComboBoxColumn
            {
                Name = "Map",
                HeaderText = "Map to",
                FillWeight = 40f,
                FlatStyle = FlatStyle.Flat,
                DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            GridTags.Columns.Add(mapColumn);
            GridTags.DataError += GridPreview_DataError;
            // Committing on dirty state makes a pick reach CellValueChanged at once, so the tag
            // Destination is updated without waiting for the cell to lose focus.
            GridTags.CurrentCellDirtyStateChanged += GridTags_CurrentCellDirtyStateChanged;
            GridTags.CellValueChanged += GridTags_CellValueChanged;
        }

        private static void ConfigureGrid(DataGridView grid)
        {
            // In Fill mode, columns share the width by FillWeight; the mapping grid's weights 22,
            // 34, 22 and 22 add up to 100, so Sample values gets 34 percent of the width.
            grid.AutoGenerateColumns = false;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.MultiSelect = false;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            grid.BackgroundColor = RockTheme.Page;
            grid.BorderStyle = BorderStyle.None;
            grid.Font = new System.Drawing.Font("Segoe UI", 12f);
            grid.RowTemplate.Height = 32;
            grid.ColumnHeadersDefaultCellStyle.Font = new System.Drawing.Font("Segoe UI", 11f, System.Drawing.FontStyle.Bold);
            // Header BackColor is drawn only when visual styles for headers are off, which is why
            // this line comes before the color is set.
            grid.EnableHeadersVisualStyles = false;
            grid.ColumnHeadersDefaultCellStyle.BackColor = RockTheme.Card;
        }

        /// <summary>
        /// Every text column is read only and cannot be sorted, so rows keep the order in which
        /// they were added; ButtonSaveMapping depends on that when it pairs ReadMapping results
        /// with GridMap rows by index.
        /// </summary>
        private static DataGridViewTextBoxColumn TextColumn(string name, string header, float weight)
        {
            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn
            {
                Name = name,
                HeaderText = header,
                FillWeight = weight,
                ReadOnly = true,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            return column;
        }

        private async System.Threading.Tasks.Task RefreshBackupNoteAsync()
        {
            try
            {
                HostedDatabaseSecret secret = HostedDatabaseSettings.Read();
                bool hosted = LocalDatabaseChoice.IsHostedInUse(LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath));
                // A PC not set to hosting, or one without an API key, gets the local-only note
                // before any network call is made.
                if (!hosted || secret == null || secret.ApiKey.Length == 0)
                {
                    LabelLatestBackup.Text =
                        "Local backups are on Backups, from the Database tab. Open Backups opens that screen. Hosting backups are separate, and only when this PC uses LorleVel™ Hosting.";
                    return;
                }

                // The call has no cancellation, and any exception from it or from reading the
                // settings falls to the single fallback message in the catch.
                IReadOnlyList<HostedBackupItem> backups = await HostedServiceClient.ListBackupsAsync(secret.ApiKey, System.Threading.CancellationToken.None);
                if (backups.Count == 0)
                {
                    LabelLatestBackup.Text = "No nightly hosting backup is listed yet. Open Backups saves a local copy before you import.";
                    return;
                }

                // The newest TakenAtUtc is turned into local time before formatting, so a backup
                // taken at 02:00 UTC on the 3rd shows as the 2nd on a PC five hours behind UTC.
                DateTime newest = backups.Max(item => item.TakenAtUtc).ToLocalTime();
                LabelLatestBackup.Text =
                    "The newest LorleVel™ Hosting backup on file is " + newest.ToString("MMMM d, yyyy") + ". Open Backups saves a local copy on this PC.";
            }
            catch (System.Exception)
            {
                LabelLatestBackup.Text = "LorleVel™ could not read hosting backups. Open Backups still saves a local copy.";
            }
        }

        private void ButtonChooseCsv_Click(object sender, EventArgs e)
        {
            // The filter offers .ics files only for kinds whose catalog entry accepts a calendar
            // file.
            bool calendarIcs = ImportCatalog.Find(_kind).AcceptsCalendarFile;
            using OpenFileDialog dialog = new OpenFileDialog
            {
                Title = "Import from CSV",
                Filter = calendarIcs
                    ? "CSV and calendar files (*.csv;*.ics)|*.csv;*.ics|CSV files (*.csv)|*.csv|Calendar files (*.ics)|*.ics"
                    : "CSV files (*.csv)|*.csv|All files (*.*)|*.*",
                CheckFileExists = true
            };
            if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                return;

            // The reader is chosen by the file's extension, compared without regard to case, not
            // by the filter in use, so an .ics picked under All files still goes to the calendar
            // reader.
            MembershipCsvFile file = dialog.FileName.EndsWith(".ics", StringComparison.OrdinalIgnoreCase)
                ? IcsCalendarReader.ReadFile(dialog.FileName)
                : MembershipCsvReader.ReadFile(dialog.FileName);
            if (!file.Ok)
            {
                OwnedDialog.ShowMessage(this, file.Error, "Import from CSV", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (file.Rows.Count == 0)
            {
                OwnedDialog.ShowMessage(this, "The file has a header and no rows.", "Import from CSV",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // A new file makes the old plans and the cached people stale, so all three are dropped
            // and the next preview builds them again from the database.
            _file = file;
            _existing = null;
            _plan = null;
            _general = null;
            // Example: a members file with one data row shows "1 person row."; for another kind
            // with 12 rows it shows "12 rows."
            string unit = _kind == ImportKind.Members
                ? (file.Rows.Count == 1 ? " person row." : " person rows.")
                : (file.Rows.Count == 1 ? " row." : " rows.");
            LabelFile.Text = dialog.FileName + Environment.NewLine +
                             file.EncodingName + ", " + DelimiterName(file.Delimiter) + ", " + file.Rows.Count + unit;
            // The mapping is built now, while still on step 1, so the grid is ready when Next
            // moves to step 2.
            FillMap();
            ButtonNext.Enabled = true;
        }

        /// <summary>
        /// Any delimiter other than tab or semicolon is described as comma.
        /// </summary>
        private static string DelimiterName(char delimiter)
        {
            if (delimiter == '\t') return "tab";
            if (delimiter == ';') return "semicolon";
            return "comma";
        }

        // Fills the mapping step from the file's header row and any mapping saved for those headings.
        private void FillMap()
        {
            if (_file == null)
                return;

            if (_kind != ImportKind.Members)
            {
                FillGeneralMap();
                return;
            }

            // Saved member mappings come from a single fixed path, keyed by header, and the
            // guesser is given them along with the file.
            Dictionary<string, MembershipField> saved = MembershipMappingStore.Load(MembershipMappingStore.DefaultPath);
            _guesses.Clear();
            _guesses.AddRange(MembershipColumnGuesser.Guess(_file, saved));

            // The field list is rebuilt because an earlier pass for another kind may have filled
            // it with that kind's captions.
            RebuildFieldList(MembershipFieldNames.All.Select(MembershipFieldNames.Caption));

            GridMap.Rows.Clear();
            foreach (MembershipColumnGuess guess in _guesses)
            {
                // A column that is not a sure match gets a null field, so MappingUnsetCount counts
                // it and GridMap_CellFormatting highlights it until the user picks a field.
                bool needsChoice = ImportMappingRule.ColumnNeedsChoice(guess.Confidence);
                int index = GridMap.Rows.Add(
                    guess.Header,
                    guess.SampleText,
                    needsChoice ? null : MembershipFieldNames.Caption(guess.Field),
                    ImportMappingRule.ChoiceHint(guess.Confidence, MembershipFieldNames.Caption(guess.Field), guess.Hint));
                GridMap.Rows[index].Tag = guess;
                // The tooltip is empty until a field is chosen; GridMap_CellValueChanged sets it
                // after a pick.
                GridMap.Rows[index].Cells["Field"].ToolTipText = needsChoice
                    ? string.Empty
                    : MembershipFieldNames.ToolTip(guess.Field);
            }
            LabelMapSaved.Text = string.Empty;
        }

        private void ButtonSaveMapping_Click(object sender, EventArgs e)
        {
            if (_kind != ImportKind.Members)
            {
                SaveGeneralMapping();
                return;
            }
            // Headers are keyed without regard to case. When two columns share a heading, the
            // later row's field wins. A column with no choice yet is left out, so it is not stored
            // as skipped.
            Dictionary<string, MembershipField> map = new Dictionary<string, MembershipField>(StringComparer.OrdinalIgnoreCase);
            // ReadMapping returns one entry per GridMap row in row order, so index i refers to the
            // same row in both; the blank test reads the cell itself and not the parsed field.
            List<(string Header, MembershipField Field)> read = ReadMapping();
            for (int i = 0; i < read.Count; i++)
                if (!string.IsNullOrWhiteSpace(Convert.ToString(GridMap.Rows[i].Cells["Field"].Value)))
                    map[read[i].Header] = read[i].Field;

            try
            {
                // On failure the error is logged and the user is told, and the choices on screen
                // stay as they are.
                MembershipMappingStore.Save(MembershipMappingStore.DefaultPath, map);
                LabelMapSaved.Text = "Mapping saved for the next file with these headings.";
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Membership CSV map could not be saved", exception);
                OwnedDialog.ShowMessage(this, "The mapping could not be saved.", "Import from CSV",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        // The header in each row paired with the field chosen for it.
        private List<(string Header, MembershipField Field)> ReadMapping()
        {
            // EndEdit commits a dropdown that is still open, so its value is counted.
            GridMap.EndEdit();
            List<(string, MembershipField)> result = new List<(string, MembershipField)>();
            foreach (DataGridViewRow row in GridMap.Rows)
            {
                string header = Convert.ToString(row.Cells["CsvColumn"].Value) ?? string.Empty;
                string caption = Convert.ToString(row.Cells["Field"].Value) ?? "Ignore";
                result.Add((header, MembershipFieldNames.ParseCaption(caption)));
            }

            return result;
        }

        private async void ButtonOpenBackups_Click(object sender, EventArgs e)
        {
            // Once FormResticBackups.Open returns, the note is read again, so a backup made there
            // can show up in it.
            FormResticBackups.Open(this);
            await RefreshBackupNoteAsync();
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            PrineZo.HelpForms.FormGeneralHelp.Show(this, "Import from CSV", HelpText, "People and households");
        }

        private void ButtonBack_Click(object sender, EventArgs e)
        {
            // Back from the summary returns to the preview; ShowStep turns Back off on the summary
            // after a successful import, and step 0 has nowhere to go back to. Going back keeps
            // the file and the mapping rows.
            if (_step == 4)
                ShowStep(3);
            else if (_step > 0)
                ShowStep(_step - 1);
        }

        private void ButtonNext_Click(object sender, EventArgs e)
        {
            if (_step == 0)
            {
                // Kinds whose catalog entry cannot be imported stop here; ShowStep and
                // TypeChoice_CheckedChanged also keep Next off for them.
                if (!ImportCatalog.Find(_kind).CanImport)
                    return;

                ShowStep(1);
            }
            else if (_step == 1)
            {
                if (_file == null)
                    return;
                // The add-or-replace choice, date range included, is checked before mapping, so a
                // bad range is found before any preview work.
                string choiceError = ImportReplaceScope.Validate(CurrentReplaceRequest());
                if (choiceError != null)
                {
                    OwnedDialog.ShowMessage(this, choiceError, "Import from CSV", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                ShowStep(2);
            }
            else if (_step == 2)
            {
                if (!MappingIsReady())
                    return;

                // Each move from mapping to preview builds a new plan, so duplicate choices made
                // on an earlier visit to the preview are dropped and start again from the plan's
                // defaults.
                ShowPreview();
                ShowStep(3);
            }
            else if (_step == 3)
            {
                // The mapping is checked again before committing; if a column lost its choice, the
                // user is sent back to the mapping step.
                if (!MappingIsReady())
                {
                    ShowStep(2);
                    return;
                }

                Import();
            }
        }

        /// <summary>
        /// CheckedChanged fires on both the radio being cleared and the one being checked; the
        /// second test drops the clearing event, so the preview is rebuilt once per switch and only
        /// on step 3 with a file loaded.
        /// </summary>
        private void RadioChoice_CheckedChanged(object sender, EventArgs e)
        {
            if (_step != 3 || _file == null)
                return;
            if (sender is RadioButton radio && !radio.Checked)
                return;

            ShowPreview();
        }

        // Builds the preview: households and the people in them, or for another type its rows.
        private void ShowPreview()
        {
            if (_file == null)
                return;

            if (_kind != ImportKind.Members)
            {
                ShowGeneralPreview();
                return;
            }

            LabelPreviewHelp.Text = "Households are grouped by the household column, or by the same address and last name. Each match starts as Skip. " + Strings.Get("Import_PossibleDuplicateHelp");
            // In Replace mode the help names what Replace removes for members.
            if (CurrentReplaceRequest().Mode == ImportReplaceMode.Replace)
                LabelPreviewHelp.Text += " Replace removes membership rows and anniversaries after the backup and the second confirmation, then writes them from this file. People stay.";
            // Members do not use the per-row person dropdown, and they do not use the new-funds
            // box either.
            GridPreview.Columns["Match"].Visible = false;
            GridPreview.Columns["Household"].HeaderText = "Household";
            GridPreview.Columns["Person"].HeaderText = "Person";
            GridPreview.Columns["Role"].HeaderText = "Role";
            CheckBoxCreateMissing.Visible = false;

            // Null name, email and phone fields become empty strings, so the plan gets text for
            // each one.
            if (_existing == null)
                _existing = PeopleDatabase.Instance.GetAllPeople(false).Select(person => new MembershipExistingPerson
                {
                    PersonId = person.PersonId,
                    FamilyId = person.FamilyId,
                    FirstName = person.FirstName ?? string.Empty,
                    MiddleName = person.MiddleName ?? string.Empty,
                    LastName = person.LastName ?? string.Empty,
                    PreferredName = person.PreferredName ?? string.Empty,
                    Email = person.Email ?? string.Empty,
                    CellPhone = person.CellPhone ?? string.Empty,
                    BirthDate = person.BirthDate
                }).ToList();

            // Only the fields are passed, in grid row order, which is the order of the guesses for
            // the file's columns.
            List<MembershipField> mapping = ReadMapping().Select(item => item.Field).ToList();
            // The names of existing tags go to the plan, which builds the tag choices that
            // FillTags shows next.
            _plan = MembershipImportPlan.Build(_file, mapping, _existing, false, ImportTagWriter.ListNames());
            FillTags(_plan.TagChoices, _plan.CreateTags);
            // The old anchor belonged to the discarded plan, so it is cleared before any rows are
            // drawn.
            _choiceAnchor = null;
            GridPreview.Rows.Clear();
            foreach (MembershipHouseholdPlan household in _plan.Households)
            {
                foreach (MembershipPersonPlan person in household.People)
                {
                    string warnings = string.Join(" ", person.Warnings);
                    // The sixth value fills the hidden Match column; GridPreview_CellValueChanged
                    // ignores member rows, because _general is null whenever members is the chosen
                    // kind.
                    int row = GridPreview.Rows.Add(household.FamilyName, person.DisplayName, person.Role, person.WhatHappens, warnings, "Leave unmatched");
                    GridPreview.Rows[row].Tag = person;
                }
            }

            FillCompare();
            // Example: one household of three people, two new and one matched and left as Skip,
            // reads "1 household, 3 people. 2 to add, 0 to update, 1 to skip."
            LabelPreviewCounts.Text = _plan.Households.Count +
                                      (_plan.Households.Count == 1 ? " household, " : " households, ") +
                                      _plan.People.Count() + " people. " +
                                      _plan.PeopleToAdd + " to add, " +
                                      _plan.PeopleToUpdate + " to update, " +
                                      _plan.PeopleToSkip + " to skip.";
        }

        private void Import()
        {
            if (_kind != ImportKind.Members)
            {
                ImportGeneral();
                return;
            }

            // A missing plan is built here, and the second test stops when ShowPreview could not
            // build one because no file is loaded.
            if (_plan == null)
                ShowPreview();
            if (_plan == null)
                return;

            string confirm = "Import these people into LorleVel™? A match uses the choice on that row. The choice starts as Skip. Other data is not deleted.";
            ImportReplaceRequest replaceRequest;
            // For Add to existing this returns true with a null request; false means the choice
            // was invalid, the backup failed, or the user cancelled the replace confirmation.
            if (!TryBeginReplace(out replaceRequest))
                return;
            // The Yes/No question is asked only when not replacing, because Replace has already
            // been confirmed by typing in its own dialog.
            if (replaceRequest == null && OwnedDialog.ShowMessage(this, confirm, "Import from CSV", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) != DialogResult.Yes)
                return;

            // Tag destinations and the create-tags box are read again at commit time, so a
            // dropdown still being edited is included.
            ReadTagChoices(_plan.TagChoices, value => _plan.CreateTags = value);

            UseWaitCursor = true;
            MembershipImportResult result;
            // The finally block resets the wait cursor even when Commit throws; the exception
            // itself is not caught here.
            try
            {
                result = MembershipImportWriter.Commit(_plan, replaceRequest);
            }
            finally
            {
                UseWaitCursor = false;
            }

            // On failure the summary still opens with the writer's error, and _imported stays
            // false, so Back returns to the preview to try again.
            if (!result.Ok)
            {
                LabelSummary.Text = result.Error + Environment.NewLine + Environment.NewLine +
                                    "You can still download the list of rows that had a warning.";
                ButtonDownload.Enabled = _plan.Problems.Count > 0;
                ShowStep(4);
                return;
            }

            // From here on, Back is off on the summary and closing reports OK.
            _imported = true;
            LabelSummary.Text =
                (result.ReplacedNote.Length == 0 ? "Import finished. Nothing was deleted." : "Import finished. " + result.ReplacedNote) + Environment.NewLine + Environment.NewLine +
                result.HouseholdsAdded + " households added." + Environment.NewLine +
                result.HouseholdsUpdated + " households updated." + Environment.NewLine +
                result.PeopleAdded + " people added." + Environment.NewLine +
                result.PeopleUpdated + " people updated." + Environment.NewLine +
                result.PeopleSkipped + " people skipped." + Environment.NewLine +
                result.ChildrenAdded + " children added." + Environment.NewLine +
                result.MembershipsWritten + " membership rows written." + Environment.NewLine +
                result.AnniversariesWritten + " anniversaries written." + Environment.NewLine + Environment.NewLine +
                _plan.Problems.Count + " skipped or problem rows." + PersonNameRules.SkippedSummary(result.NameSkips);
            ButtonDownload.Enabled = _plan.Problems.Count > 0;
            ShowStep(4);
        }

        private void ButtonDownload_Click(object sender, EventArgs e)
        {
            if (_kind != ImportKind.Members)
            {
                DownloadGeneralProblems();
                return;
            }

            // Download needs a plan with at least one problem row; the button is already disabled
            // otherwise, and this also covers being called without a plan.
            if (_plan == null || _plan.Problems.Count == 0)
            {
                OwnedDialog.ShowMessage(this, "There are no skipped or problem rows to download.",
                    "Import from CSV", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            using SaveFileDialog dialog = new SaveFileDialog
            {
                Title = "Download problems",
                Filter = "CSV files (*.csv)|*.csv",
                FileName = "membership-import-problems.csv",
                OverwritePrompt = true
            };
            if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                return;

            try
            {
                // Write errors are logged and shown, and the dialog stays on the summary.
                MembershipProblemCsv.WriteFile(dialog.FileName, _plan.Problems);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Membership problem CSV could not be saved", exception);
                OwnedDialog.ShowMessage(this, "The problem list could not be saved.", "Import from CSV",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void ButtonCloseImport_Click(object sender, EventArgs e)
        {
            Close();
        }

        // Shows only the current step and sets which buttons work on it.
        private void ShowStep(int step)
        {
            _step = step;

            PanelChoose.Visible = step == 0;
            PanelStart.Visible = step == 1;
            PanelMap.Visible = step == 2;
            PanelPreview.Visible = step == 3;
            PanelDone.Visible = step == 4;

            // On the summary Back works only while nothing has been imported, so a failed commit
            // can go back to the preview; step 0 has no Back.
            ButtonBack.Enabled = step == 4 ? !_imported : step > 0;
            bool canImportType = ImportCatalog.Find(_kind).CanImport;
            // Example: on step 2 with a file loaded and one column still marked Needs your choice,
            // MappingUnsetCount is 1 and Next stays off; the summary step has no Next at all.
            ButtonNext.Enabled = step switch
            {
                0 => canImportType,
                1 => _file != null,
                2 => _file != null && MappingUnsetCount() == 0,
                3 => _file != null && !_imported && MappingUnsetCount() == 0,
                _ => false
            };
            ButtonNext.Text = step == 3 ? "Import" : "Next";
            if (step == 1)
            {
                ImportTypeInfo info = ImportCatalog.Find(_kind);
                LabelIntro.Text = info.AcceptsCalendarFile
                    ? "Save the workbook from Excel as CSV UTF-8, or choose an iCal file. Check the mapping, then preview."
                    : "Save the workbook from Excel as CSV UTF-8. Save each sheet as its own file. Check the mapping, then preview.";
                // The add-or-replace controls are refreshed on each visit to step 1, because the
                // data on file can change between imports.
                RefreshExistingChoice();
                ButtonChooseCsv.Text = info.AcceptsCalendarFile ? "Choose file" : "Choose CSV";
                ActiveControl = ButtonChooseCsv;
            }
        }

        // Existing rows of the chosen type show one place to pick Replace once, instead of repeated
        // dialogs during preview. Importing still writes a backup and asks for REPLACE last.
        private void RefreshExistingChoice()
        {
            // Asked fresh each time, so after a successful import the Replace choice shows up for
            // a kind that was empty before.
            _typeHasRows = ImportReplaceWriter.HasRows(_kind);
            LabelExisting.Visible = _typeHasRows;
            RadioAddExisting.Visible = _typeHasRows;
            RadioReplaceData.Visible = _typeHasRows;
            LabelBackup.Text = _typeHasRows
                ? "Add to existing leaves current records and asks about each duplicate. Replace writes a backup file, then asks you to type REPLACE. It removes only this type."
                : "Back up this church before you import. Import adds records and can update a match when you choose that on a duplicate.";
            UpdateReplaceDates();
        }

        private void UpdateReplaceDates()
        {
            // The date-limit box appears only for Replace on a kind that supports a range, and the
            // date pickers only when that box is also checked.
            bool visible = _typeHasRows && RadioReplaceData.Checked && ImportReplaceScope.SupportsRange(_kind);
            CheckBoxLimitDates.Visible = visible;
            bool dates = visible && CheckBoxLimitDates.Checked;
            LabelDateStart.Visible = dates;
            DateStart.Visible = dates;
            LabelDateEnd.Visible = dates;
            DateEnd.Visible = dates;
        }

        private ImportReplaceRequest CurrentReplaceRequest()
        {
            // A Replace radio left checked counts as Add when the kind has no rows, because the
            // radios are then hidden.
            bool replace = _typeHasRows && RadioReplaceData.Checked;
            bool limitDates = replace && ImportReplaceScope.SupportsRange(_kind) && CheckBoxLimitDates.Checked;
            return new ImportReplaceRequest
            {
                Kind = _kind,
                Mode = replace ? ImportReplaceMode.Replace : ImportReplaceMode.AddExisting,
                RangeStart = limitDates ? (DateTime?)DateStart.Value.Date : null,
                RangeEnd = limitDates ? (DateTime?)DateEnd.Value.Date : null
            };
        }

        private bool TryBeginReplace(out ImportReplaceRequest request)
        {
            request = null;
            ImportReplaceRequest choice = CurrentReplaceRequest();
            // Add mode needs no backup or confirmation, so a null request comes back with true.
            if (choice.Mode != ImportReplaceMode.Replace)
                return true;

            string choiceError = ImportReplaceScope.Validate(choice);
            if (choiceError != null)
            {
                OwnedDialog.ShowMessage(this, choiceError, "Import from CSV", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // The backup is written before the confirmation, so the dialog can show where it was
            // saved.
            ImportReplaceBackupResult backup = ImportReplaceWriter.WriteBackup(choice);
            if (!backup.Ok)
            {
                OwnedDialog.ShowMessage(this, backup.Error, "Import from CSV", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // The impact warning is built from the same choice that was backed up, so the dialog
            // describes what the writer will be asked to remove.
            ImportReplacePlan impact = ImportReplaceScope.Build(choice);
            using (FormImportReplaceConfirm confirm = new FormImportReplaceConfirm())
            {
                confirm.SetDetails(impact.Warning, backup.Path, true);
                if (OwnedDialog.Show(this, confirm) != DialogResult.OK)
                {
                    // Cancelling leaves the backup file in place and tells the user its path.
                    OwnedDialog.ShowMessage(this, "Nothing was replaced. The backup file is still " + backup.Path + ".",
                        "Import from CSV", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }
                // The request sent to the writer carries the range and backup path, plus flags
                // showing that the backup and the typed confirmation both happened.
                request = new ImportReplaceRequest
                {
                    Kind = choice.Kind,
                    Mode = ImportReplaceMode.Replace,
                    RangeStart = choice.RangeStart,
                    RangeEnd = choice.RangeEnd,
                    BackupCompleted = true,
                    DangerConfirmed = true,
                    BackupPath = backup.Path
                };
                return true;
            }
        }

        private void ReplaceMode_CheckedChanged(object sender, EventArgs e)
        {
            UpdateReplaceDates();
        }

        private void BuildTypeChoices()
        {
            // Radios stack 36 pixels apart from y 60; the eighth sits at 312 and ends at 344,
            // while a ninth would reach past 360, where LabelTypeDetail starts.
            int y = 60;
            foreach (ImportTypeInfo item in ImportCatalog.All)
            {
                RadioButton radio = new RadioButton
                {
                    Font = new System.Drawing.Font("Segoe UI", 12f),
                    ForeColor = RockTheme.Label,
                    Location = new System.Drawing.Point(24, y),
                    Size = new System.Drawing.Size(1100, 32),
                    Text = item.Title,
                    Tag = item.Kind,
                    Checked = item.Kind == ImportKind.Members
                };
                LorleVelToolTips.Set(radio, "MembershipImport_Radio_ToolTip", false);
                radio.CheckedChanged += TypeChoice_CheckedChanged;
                PanelChoose.Controls.Add(radio);
                _typeRadios.Add(radio);
                y += 36;
            }
            ShowTypeNote();
        }

        private void TypeChoice_CheckedChanged(object sender, EventArgs e)
        {
            // Only the radio being checked matters; the event for the radio being cleared stops
            // here.
            if (sender is not RadioButton radio || !radio.Checked || radio.Tag is not ImportKind kind)
                return;

            // A different kind makes the file, plans and replace choice meaningless, so they are
            // reset to Add with no date limit; the people cache is kept because it does not depend
            // on the kind.
            if (kind != _kind)
            {
                _file = null;
                _plan = null;
                _general = null;
                LabelFile.Text = "No file chosen.";
                RadioAddExisting.Checked = true;
                CheckBoxLimitDates.Checked = false;
            }

            _kind = kind;
            ShowTypeNote();
            // Next is set here only on step 0, the only step whose panel shows these radios.
            if (_step == 0)
                ButtonNext.Enabled = ImportCatalog.Find(_kind).CanImport;
        }

        private void ShowTypeNote()
        {
            ImportTypeInfo info = ImportCatalog.Find(_kind);
            LabelTypeDetail.Text = info.Note;
        }

        private void RebuildFieldList(IEnumerable<string> captions)
        {
            // The column's items are swapped; callers clear the rows right after, and any cell
            // value missing from the new list is absorbed by the DataError handler.
            if (GridMap.Columns["Field"] is not DataGridViewComboBoxColumn column)
                return;

            column.Items.Clear();
            foreach (string caption in captions)
                column.Items.Add(caption);
        }

        private void FillGeneralMap()
        {
            if (_file == null)
                return;

            // Saved mappings are kept per kind, at a path from ImportMappingStore.PathFor, and map
            // header to caption.
            Dictionary<string, string> saved = ImportMappingStore.Load(ImportMappingStore.PathFor(_kind));
            IReadOnlyList<ImportColumnGuess> guesses = ImportColumnGuesser.Guess(_kind, _file, saved);
            RebuildFieldList(ImportCatalog.Find(_kind).Fields.Select(definition => definition.Caption));

            GridMap.Rows.Clear();
            foreach (ImportColumnGuess guess in guesses)
            {
                bool needsChoice = ImportMappingRule.ColumnNeedsChoice(guess.Confidence);
                // Unlike the member path, these rows have no Tag and the guesses are not stored;
                // the captions are the only state kept.
                GridMap.Rows.Add(
                    guess.Header,
                    guess.SampleText,
                    needsChoice ? null : guess.Caption,
                    ImportMappingRule.ChoiceHint(guess.Confidence, guess.Caption, guess.Hint));
            }
            LabelMapSaved.Text = string.Empty;
        }

        private void SaveGeneralMapping()
        {
            Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Headers are compared without regard to case, and a later duplicate heading wins;
            // unset columns are stored with a null caption.
            foreach ((string header, string caption) in ReadGeneralMapping())
                map[header] = caption;

            try
            {
                ImportMappingStore.Save(ImportMappingStore.PathFor(_kind), map);
                LabelMapSaved.Text = "Mapping saved for the next file with these headings.";
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Import map could not be saved", exception);
                OwnedDialog.ShowMessage(this, "The mapping could not be saved.", "Import from CSV",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private List<(string Header, string Caption)> ReadGeneralMapping()
        {
            GridMap.EndEdit();
            List<(string, string)> result = new List<(string, string)>();
            foreach (DataGridViewRow row in GridMap.Rows)
            {
                string header = Convert.ToString(row.Cells["CsvColumn"].Value) ?? string.Empty;
                // An empty Field cell has no choice yet; it is passed on as null, which the store
                // keeps as unset rather than as "Skip this column".
                string caption = Convert.ToString(row.Cells["Field"].Value);
                // A caption picked from the dropdown goes through ImportCatalog.ParseCaption for
                // the current kind before it is stored.
                result.Add((header, string.IsNullOrWhiteSpace(caption) ? null : ImportCatalog.ParseCaption(_kind, caption)));
            }
            return result;
        }

        // Number of columns with no dropdown choice yet.
        private int MappingUnsetCount()
        {
            List<string> captions = new List<string>();
            // Before the Field column exists, nothing counts as unset.
            if (GridMap.Columns["Field"] == null)
                return 0;

            foreach (DataGridViewRow row in GridMap.Rows)
            {
                if (row.IsNewRow)
                    continue;
                captions.Add(Convert.ToString(row.Cells["Field"].Value));
            }

            // The rule for what counts as unset is in ImportMappingRule.UnsetCount, so the grid,
            // the Next button and MappingIsReady all agree.
            return ImportMappingRule.UnsetCount(captions);
        }

        private bool MappingIsReady()
        {
            if (MappingUnsetCount() == 0)
                return true;

            OwnedDialog.ShowMessage(this,
                "Choose a LorleVel™ field or Skip this column for every column marked Needs your choice.",
                "Import from CSV", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        private void GridMap_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Committing right away makes CellValueChanged run when a field is picked, so the
            // confidence text and the Next button update without leaving the cell.
            if (GridMap.IsCurrentCellDirty)
                GridMap.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void GridMap_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || GridMap.Columns[e.ColumnIndex].Name != "Field")
                return;

            DataGridViewRow row = GridMap.Rows[e.RowIndex];
            string caption = Convert.ToString(row.Cells["Field"].Value);
            // The tooltip follows the new caption, so it describes the field that was just picked.
            row.Cells["Field"].ToolTipText = MembershipFieldNames.ToolTip(MembershipFieldNames.ParseCaption(caption));
            row.Cells["Confidence"].Value = ImportMappingRule.HasSelection(caption) ? "Chosen" : "Needs your choice";

            // The Next rule is recomputed here with the same terms ShowStep uses for steps 2 and
            // 3.
            if (_step == 2)
                ButtonNext.Enabled = _file != null && MappingUnsetCount() == 0;
            else if (_step == 3)
                ButtonNext.Enabled = _file != null && !_imported && MappingUnsetCount() == 0;

            // The whole row is repainted, so the highlight from GridMap_CellFormatting clears, or
            // appears, on every cell at once.
            GridMap.InvalidateRow(e.RowIndex);
        }

        private void GridMap_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0)
                return;

            string caption = Convert.ToString(GridMap.Rows[e.RowIndex].Cells["Field"].Value);
            // Every cell of a row without a selection gets a pale yellow background, which marks
            // the rows still needing a choice.
            if (!ImportMappingRule.HasSelection(caption))
            {
                e.CellStyle.BackColor = System.Drawing.Color.FromArgb(254, 243, 199);
                e.CellStyle.ForeColor = RockTheme.Label;
            }
        }

        // One row beside each CSV row: the record on file in the same column. Differences are highlighted.
        private void ShowGeneralPreview()
        {
            if (_file == null)
                return;

            LoadPeople();
            GeneralImportSnapshot lookup = GeneralImportLookup.Load(_kind);
            ImportReplaceRequest choice = CurrentReplaceRequest();
            // Only duplicate keys that ImportReplaceScope keeps for the current choice are passed
            // on, so rows that Replace will remove are not treated as duplicates.
            IReadOnlyList<string> keysKept = ImportReplaceScope.KeysKept(choice, lookup.DuplicateKeys, lookup.Records);
            Dictionary<string, Dictionary<string, string>> fieldsKept = ImportReplaceScope.FieldsKept(choice, lookup.Records);
            List<string> existingNames = new List<string>();
            // Giving checks names against funds on file; every other kind checks them against
            // classes.
            if (_kind == ImportKind.Giving)
                existingNames.AddRange(lookup.Funds);
            else
                existingNames.AddRange(lookup.Classes);

            List<string> captions = ReadGeneralMapping().Select(item => item.Caption).ToList();
            ImportContext context = new ImportContext
            {
                People = _existing ?? new List<MembershipExistingPerson>(),
                DuplicateKeys = keysKept,
                KnownNames = existingNames,
                UpdateMatches = false,
                CreateMissingFunds = CheckBoxCreateMissing.Checked,
                ExistingFields = fieldsKept,
                ExistingTags = ImportTagWriter.ListNames()
            };
            _general = ImportPlan.Build(_file == null ? ImportKind.Giving : _kind, _file, captions, context);
            FillTags(_general.TagChoices, _general.CreateTags);

            LabelPreviewHelp.Text =
                "A person matches by name plus email, phone, or birthday. Each match starts as Skip. A new giving fund is added only when you check the box.";
            if (choice.Mode == ImportReplaceMode.Replace)
                LabelPreviewHelp.Text += " Replace removes this type after the backup and the second confirmation. Those rows are not treated as duplicates.";
            // The first three columns are relabeled by kind: Fund for giving, Location for
            // calendar, Team for serving, and Group for the rest.
            GridPreview.Columns["Household"].HeaderText = _kind == ImportKind.Giving ? "Fund" : _kind == ImportKind.Calendar ? "Location" : _kind == ImportKind.Serving ? "Team" : "Group";
            GridPreview.Columns["Person"].HeaderText = "Name";
            GridPreview.Columns["Role"].HeaderText = "Detail";
            GridPreview.Columns["Match"].Visible = true;
            // Person choices are filled before the rows, because MatchCaption reads _personIds for
            // each row.
            FillPersonChoices();
            // The new-funds box appears only for giving, and only when the plan found funds that
            // are not on file.
            CheckBoxCreateMissing.Visible = _kind == ImportKind.Giving && _general.NewFunds.Count > 0;

            _choiceAnchor = null;
            // The Match values written while adding rows would otherwise reach
            // GridPreview_CellValueChanged and be applied back to the plan as user picks.
            _fillingPreview = true;
            GridPreview.Rows.Clear();
            foreach (ImportRowPlan row in _general.Rows)
            {
                string match = MatchCaption(row);
                int index = GridPreview.Rows.Add(row.Group, row.Name, row.Detail, row.WhatHappens, string.Join(" ", row.Warnings), match);
                GridPreview.Rows[index].Tag = row;
            }
            _fillingPreview = false;

            FillCompare();
            UpdateGeneralCounts();
        }

        private void UpdateGeneralCounts()
        {
            if (_general == null)
                return;

            // Example: 10 rows with 6 to add, 1 to update and 3 to skip, plus a missing fund, read
            // "10 rows. 6 to add, 1 to update, 3 to skip. Funds not on file: Building."
            string newFunds = _general.NewFunds.Count == 0
                ? string.Empty
                : " Funds not on file: " + string.Join(", ", _general.NewFunds) + ".";
            LabelPreviewCounts.Text = _general.Rows.Count + " rows. " +
                                      _general.ToAdd + " to add, " +
                                      _general.ToUpdate + " to update, " +
                                      _general.ToSkip + " to skip." + newFunds;
        }

        // The people already on file, for a possible match.
        private void LoadPeople()
        {
            if (_existing != null)
                return;

            _existing = PeopleDatabase.Instance.GetAllPeople(false).Select(person => new MembershipExistingPerson
            {
                PersonId = person.PersonId,
                FamilyId = person.FamilyId,
                FirstName = person.FirstName ?? string.Empty,
                MiddleName = person.MiddleName ?? string.Empty,
                LastName = person.LastName ?? string.Empty,
                PreferredName = person.PreferredName ?? string.Empty,
                Email = person.Email ?? string.Empty,
                CellPhone = person.CellPhone ?? string.Empty,
                BirthDate = person.BirthDate
            }).ToList();
        }

        private void FillPersonChoices()
        {
            // Nothing is filled until the people cache exists and the Match column is a combo
            // column.
            if (GridPreview.Columns["Match"] is not DataGridViewComboBoxColumn column || _existing == null)
                return;

            _personIds.Clear();
            column.Items.Clear();
            column.Items.Add("Leave unmatched");
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Sorted by last name, then first; each label is "Last, First" with stray commas and
            // spaces trimmed.
            foreach (MembershipExistingPerson person in _existing.OrderBy(item => item.LastName).ThenBy(item => item.FirstName))
            {
                // Example: last name Smith with no first name gives "Smith, ", then "Smith,", then
                // "Smith"; with both names empty the label becomes empty and falls back to "Person
                // 42".
                string label = (person.LastName + ", " + person.FirstName).Trim().Trim(',');
                if (label.Length == 0)
                    label = "Person " + person.PersonId;
                // The seen set ignores case, so a second "Smith, Ann" is listed as "Smith, Ann
                // (57)", which keeps each label unique in _personIds.
                if (!seen.Add(label))
                    label = label + " (" + person.PersonId + ")";
                column.Items.Add(label);
                _personIds[label] = person.PersonId;
            }
        }

        /// <summary>
        /// Reverse lookup through _personIds by PersonId; a row with no match, or a person who is
        /// not listed, shows Leave unmatched.
        /// </summary>
        private string MatchCaption(ImportRowPlan row)
        {
            if (!row.MatchPersonId.HasValue)
                return "Leave unmatched";

            foreach (KeyValuePair<string, int> item in _personIds)
            {
                if (item.Value == row.MatchPersonId.Value)
                    return item.Key;
            }

            return "Leave unmatched";
        }

        private void CheckBoxCreateMissing_CheckedChanged(object sender, EventArgs e)
        {
            // Acts only on a live giving preview; the plan is updated in place rather than
            // rebuilt, so duplicate choices already made are kept.
            if (_fillingPreview || _step != 3 || _general == null || _kind != ImportKind.Giving)
                return;
            _general.SetCreateMissingFunds(CheckBoxCreateMissing.Checked);
            RefreshChoiceSurfaces();
        }

        private void GridPreview_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (GridPreview.IsCurrentCellDirty)
                GridPreview.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void GridPreview_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (_fillingPreview || e.RowIndex < 0 || _general == null)
                return;
            if (GridPreview.Columns[e.ColumnIndex].Name != "Match")
                return;
            if (GridPreview.Rows[e.RowIndex].Tag is not ImportRowPlan row)
                return;

            // A caption not found in _personIds, Leave unmatched included, gives a null pick,
            // which unmatches the row.
            string caption = Convert.ToString(GridPreview.Rows[e.RowIndex].Cells["Match"].Value) ?? "Leave unmatched";
            int? pick = _personIds.TryGetValue(caption, out int id) ? id : (int?)null;
            // The plan works out the row's outcome again for the new person, and the refresh
            // redraws What happens, Warnings, the counts and the compare grid.
            _general.ApplyPersonPick(row, pick);
            RefreshChoiceSurfaces();
        }

        private void FillTags(IReadOnlyList<ImportTagChoice> choices, bool createTags)
        {
            // The tag label, checkbox and grid are shown only when the plan has at least one tag
            // choice.
            bool any = choices != null && choices.Count > 0;
            LabelTags.Visible = any;
            CheckBoxCreateTags.Visible = any;
            CheckBoxCreateTags.Checked = createTags;
            GridTags.Visible = any;

            if (GridTags.Columns["Map"] is DataGridViewComboBoxColumn column)
            {
                column.Items.Clear();
                // The Map list is rebuilt on each preview from the current tag names, so tags
                // created by an earlier import appear.
                foreach (string caption in ImportTagCatalog.Dropdown(ImportTagWriter.ListNames()))
                    column.Items.Add(caption);
            }

            GridTags.Rows.Clear();
            if (any)
            {
                foreach (ImportTagChoice choice in choices)
                {
                    // Each row starts with the destination the plan proposed; the dropdown shows
                    // it only when it is one of the list items.
                    int index = GridTags.Rows.Add(choice.Name, choice.Destination);
                    GridTags.Rows[index].Tag = choice;
                }
            }

            // Move the rest of the lower layout down when the tag area is present.
            LabelCompare.Location = new System.Drawing.Point(24, any ? 420 : 260);
            GridCompare.Location = new System.Drawing.Point(24, any ? 452 : 292);
            GridCompare.Size = new System.Drawing.Size(1152, any ? 280 : 440);
        }

        private void ReadTagChoices(IList<ImportTagChoice> choices, Action<bool> setCreate)
        {
            // A plan with no tag choices leaves both the tags and the create-tags flag untouched.
            if (choices == null)
                return;
            GridTags.EndEdit();
            foreach (DataGridViewRow row in GridTags.Rows)
            {
                if (row.Tag is not ImportTagChoice choice)
                    continue;
                string caption = Convert.ToString(row.Cells["Map"].Value) ?? "Ignore";
                choice.Destination = caption;
            }
            // The create-tags flag goes through the callback, so the same reader serves both plan
            // types.
            setCreate(CheckBoxCreateTags.Checked);
        }

        private void GridTags_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (GridTags.IsCurrentCellDirty)
                GridTags.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void GridTags_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || GridTags.Rows[e.RowIndex].Tag is not ImportTagChoice choice)
                return;
            // Each pick is written into the plan's tag choice at once; ReadTagChoices reads the
            // grid again just before commit.
            choice.Destination = Convert.ToString(GridTags.Rows[e.RowIndex].Cells["Map"].Value) ?? "Ignore";
        }

        private void GridPreview_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Silencing the exception keeps the grid running when a combo cell holds a value
            // missing from its item list.
            e.ThrowException = false;
        }

        private void ImportGeneral()
        {
            if (_general == null)
                ShowGeneralPreview();
            if (_general == null)
                return;

            string confirm = "Import these rows into LorleVel™? A match uses the choice on that row. The choice starts as Skip. Other data is not deleted.";
            // New fund names are listed in the question only when the box is checked, since only
            // then are they added.
            if (_kind == ImportKind.Giving && CheckBoxCreateMissing.Checked && _general.NewFunds.Count > 0)
                confirm += " New funds: " + string.Join(", ", _general.NewFunds) + ".";
            ImportReplaceRequest replaceRequest;
            if (!TryBeginReplace(out replaceRequest))
                return;
            if (replaceRequest == null && OwnedDialog.ShowMessage(this, confirm, "Import from CSV", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) != DialogResult.Yes)
                return;

            // Same order as the member import: replace confirmation, then the Yes/No question,
            // then the tag choices read into the plan, then the commit.
            ReadTagChoices(_general.TagChoices, value => _general.CreateTags = value);

            UseWaitCursor = true;
            GeneralImportResult result;
            try
            {
                result = GeneralImportWriter.Commit(_general, replaceRequest);
            }
            finally
            {
                UseWaitCursor = false;
            }

            // On failure _imported stays false, so the summary keeps Back open and no OK result is
            // reported.
            if (!result.Ok)
            {
                LabelSummary.Text = result.Error + Environment.NewLine + Environment.NewLine +
                                    "You can still download the list of rows that had a warning.";
                ButtonDownload.Enabled = _general.Problems.Count > 0;
                ShowStep(4);
                return;
            }

            _imported = true;
            LabelSummary.Text =
                (result.ReplacedNote.Length == 0 ? "Import finished. Nothing was deleted." : "Import finished. " + result.ReplacedNote) + Environment.NewLine + Environment.NewLine +
                result.Added + " added." + Environment.NewLine +
                result.Updated + " updated." + Environment.NewLine +
                result.Skipped + " skipped." + Environment.NewLine +
                result.FundsAdded + " funds added." + Environment.NewLine +
                result.ClassesAdded + " classes added." + Environment.NewLine + Environment.NewLine +
                _general.Problems.Count + " skipped or problem rows.";
            ButtonDownload.Enabled = _general.Problems.Count > 0;
            ShowStep(4);
        }

        private void DownloadGeneralProblems()
        {
            // Same checks as the member download, with a default file name of import-problems.csv.
            if (_general == null || _general.Problems.Count == 0)
            {
                OwnedDialog.ShowMessage(this, "There are no skipped or problem rows to download.",
                    "Import from CSV", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            using SaveFileDialog dialog = new SaveFileDialog
            {
                Title = "Download problems",
                Filter = "CSV files (*.csv)|*.csv",
                FileName = "import-problems.csv",
                OverwritePrompt = true
            };
            if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                return;

            try
            {
                MembershipProblemCsv.WriteFile(dialog.FileName, _general.Problems);
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Import problem CSV could not be saved", exception);
                OwnedDialog.ShowMessage(this, "The problem list could not be saved.", "Import from CSV",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void ButtonSkipRemaining_Click(object sender, EventArgs e)
        {
            ApplyRemaining(DuplicateChoice.Skip);
        }

        private void ButtonFillRemaining_Click(object sender, EventArgs e)
        {
            ApplyRemaining(DuplicateChoice.FillBlanks);
        }

        private void ButtonOverwriteRemaining_Click(object sender, EventArgs e)
        {
            ApplyRemaining(DuplicateChoice.Overwrite);
        }

        private void ButtonAddNewRemaining_Click(object sender, EventArgs e)
        {
            ApplyRemaining(DuplicateChoice.AddNew);
        }

        /// <summary>
        /// The anchor is cast to the plan row type for the current kind; an anchor of the other
        /// type, or none at all, reaches SetChoiceFrom as null.
        /// </summary>
        private void ApplyRemaining(DuplicateChoice choice)
        {
            if (_kind == ImportKind.Members && _plan != null)
                _plan.SetChoiceFrom(_choiceAnchor as MembershipPersonPlan, choice);
            else if (_general != null)
                _general.SetChoiceFrom(_choiceAnchor as ImportRowPlan, choice);
            RefreshChoiceSurfaces();
        }

        private void GridPreview_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
                return;
            // Clicking any cell of a row, header row excepted, makes that row the starting point
            // for the apply-remaining buttons.
            _choiceAnchor = GridPreview.Rows[e.RowIndex].Tag;
        }

        private void GridCompare_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || GridCompare.Rows[e.RowIndex].Tag is not CompareRow row)
                return;
            // A compare row points at its member or general plan row, so clicking it also sets the
            // anchor.
            _choiceAnchor = row.Person ?? (object)row.General;
        }

        private void RefreshChoiceSurfaces()
        {
            // Only the What happens and Warnings cells are rewritten, so rows, selection and Match
            // values stay as they are while the flag guards the Match handler.
            _fillingPreview = true;
            foreach (DataGridViewRow row in GridPreview.Rows)
            {
                if (row.Tag is MembershipPersonPlan member)
                {
                    row.Cells["What"].Value = member.WhatHappens;
                    row.Cells["Warnings"].Value = string.Join(" ", member.Warnings);
                    continue;
                }
                if (row.Tag is ImportRowPlan general)
                {
                    row.Cells["What"].Value = general.WhatHappens;
                    row.Cells["Warnings"].Value = string.Join(" ", general.Warnings);
                }
            }
            _fillingPreview = false;

            // The member counts use the same wording as ShowPreview; the other kinds share
            // UpdateGeneralCounts.
            if (_kind == ImportKind.Members && _plan != null)
                LabelPreviewCounts.Text = _plan.Households.Count +
                                          (_plan.Households.Count == 1 ? " household, " : " households, ") +
                                          _plan.People.Count() + " people. " +
                                          _plan.PeopleToAdd + " to add, " +
                                          _plan.PeopleToUpdate + " to update, " +
                                          _plan.PeopleToSkip + " to skip.";
            else
                UpdateGeneralCounts();

            // The compare grid is rebuilt last, so its Choice captions show the choices now held
            // in the plan.
            FillCompare();
        }

        private void FillCompare()
        {
            _fillingPreview = true;
            GridCompare.Rows.Clear();

            // Members appear only when a person on file matched them; other kinds appear only when
            // the plan marks the row as a duplicate.
            if (_kind == ImportKind.Members && _plan != null)
            {
                foreach (MembershipPersonPlan person in _plan.People)
                {
                    if (!person.MatchPersonId.HasValue)
                        continue;
                    AddCompareRows(person.DisplayName, DuplicateChoiceNames.Caption(person.Choice), person.Compare, person, null);
                }
            }
            else if (_general != null)
            {
                foreach (ImportRowPlan row in _general.Rows)
                {
                    if (!row.IsDuplicate)
                        continue;
                    AddCompareRows(row.Name, DuplicateChoiceNames.Caption(row.Choice), row.Compare, null, row);
                }
            }

            _fillingPreview = false;
        }

        private void AddCompareRows(string name, string choice, IReadOnlyList<DuplicateFieldCompare> fields, MembershipPersonPlan person, ImportRowPlan general)
        {
            // One grid row per compared field, each repeating the record's choice and name;
            // changing the choice on any of them sets it for the whole record, and the refresh
            // rewrites every copy.
            foreach (DuplicateFieldCompare field in fields)
            {
                int index = GridCompare.Rows.Add(choice, name, field.Field, field.OnFile, field.InFile);
                GridCompare.Rows[index].Tag = new CompareRow { Person = person, General = general, Field = field };
            }
        }

        private void GridCompare_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (GridCompare.IsCurrentCellDirty)
                GridCompare.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void GridCompare_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (_fillingPreview || e.RowIndex < 0 || GridCompare.Columns[e.ColumnIndex].Name != "Choice")
                return;
            if (GridCompare.Rows[e.RowIndex].Tag is not CompareRow row)
                return;

            // The chosen caption goes through DuplicateChoiceNames.Parse and is stored on
            // whichever plan row the compare row points at.
            string caption = Convert.ToString(GridCompare.Rows[e.RowIndex].Cells["Choice"].Value) ?? "Skip";
            DuplicateChoice choice = DuplicateChoiceNames.Parse(caption);
            if (row.Person != null && _plan != null)
                _plan.SetChoice(row.Person, choice);
            else if (row.General != null && _general != null)
                _general.SetChoice(row.General, choice);
            RefreshChoiceSurfaces();
        }

        private void GridPreview_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only member rows flagged as possible duplicates are colored, and only in the What
            // happens and Warnings columns.
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || GridPreview.Rows[e.RowIndex].Tag is not MembershipPersonPlan person)
                return;
            if (!person.PossibleDuplicate)
                return;
            string name = GridPreview.Columns[e.ColumnIndex].Name;
            if (name != "Warnings" && name != "What")
                return;

            // High-contrast mode uses the system tooltip colors instead of the fixed pale yellow,
            // so the text stays readable under the user's theme.
            if (SystemInformation.HighContrast)
            {
                e.CellStyle.BackColor = System.Drawing.SystemColors.Info;
                e.CellStyle.ForeColor = System.Drawing.SystemColors.InfoText;
                return;
            }

            e.CellStyle.BackColor = System.Drawing.Color.FromArgb(254, 243, 199);
            e.CellStyle.ForeColor = System.Drawing.Color.FromArgb(17, 17, 17);
        }

        private void GridCompare_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only rows whose field differs are colored, and only the On file and In this file
            // cells.
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || GridCompare.Rows[e.RowIndex].Tag is not CompareRow row || !row.Field.Differs)
                return;

            string name = GridCompare.Columns[e.ColumnIndex].Name;
            if (name == "OnFile" || name == "InFile")
                e.CellStyle.BackColor = System.Drawing.Color.FromArgb(254, 243, 199);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Fixed layout on a 1200 by 900 client area with DPI scaling; the five step panels all
        /// fill PanelBody, and every button and radio handler in this class is attached here.
        /// </summary>
        private void InitializeComponent()
        {
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            PanelStart = new Panel();
            PanelChoose = new Panel();
            LabelTypePrompt = new Label();
            LabelTypeDetail = new Label();
            LabelIntro = new Label();
            LabelBackup = new Label();
            LabelLatestBackup = new Label();
            ButtonChooseCsv = new RockPillButton();
            ButtonOpenBackups = new RockPillButton();
            LabelFile = new Label();
            LabelExisting = new Label();
            RadioAddExisting = new RadioButton();
            RadioReplaceData = new RadioButton();
            CheckBoxLimitDates = new CheckBox();
            LabelDateStart = new Label();
            DateStart = new DateTimePicker();
            LabelDateEnd = new Label();
            DateEnd = new DateTimePicker();
            PanelMap = new Panel();
            LabelMapHelp = new Label();
            ButtonSaveMapping = new RockPillButton();
            LabelMapSaved = new Label();
            GridMap = new DataGridView();
            PanelPreview = new Panel();
            LabelPreviewHelp = new Label();
            RadioUpdate = new RadioButton();
            RadioSkip = new RadioButton();
            ButtonSkipRemaining = new RockPillButton();
            ButtonFillRemaining = new RockPillButton();
            ButtonOverwriteRemaining = new RockPillButton();
            ButtonAddNewRemaining = new RockPillButton();
            LabelPreviewCounts = new Label();
            CheckBoxCreateMissing = new CheckBox();
            GridPreview = new DataGridView();
            LabelTags = new Label();
            CheckBoxCreateTags = new CheckBox();
            GridTags = new DataGridView();
            LabelCompare = new Label();
            GridCompare = new DataGridView();
            PanelDone = new Panel();
            LabelSummary = new Label();
            ButtonDownload = new RockPillButton();
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            ButtonHelp = new RockPillButton();
            ButtonBack = new RockPillButton();
            ButtonNext = new RockPillButton();
            ButtonCloseImport = new RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            PanelChoose.SuspendLayout();
            PanelStart.SuspendLayout();
            PanelMap.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)GridMap).BeginInit();
            PanelPreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)GridPreview).BeginInit();
            ((System.ComponentModel.ISupportInitialize)GridTags).BeginInit();
            ((System.ComponentModel.ISupportInitialize)GridCompare).BeginInit();
            PanelDone.SuspendLayout();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = RockTheme.HeaderText;
            RockHeaderBar.Location = new System.Drawing.Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new System.Drawing.Size(1200, 64);
            //
            // LabelBrand
            //
            LabelBrand.BackColor = RockTheme.Header;
            LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelBrand.ForeColor = RockTheme.HeaderText;
            LabelBrand.Location = new System.Drawing.Point(20, 16);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Size = new System.Drawing.Size(220, 32);
            LabelBrand.Text = Strings.MembershipImport_LabelBrand_Text;
            LabelBrand.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = RockTheme.Header;
            LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 20f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = RockTheme.HeaderText;
            LabelPageTitle.Location = new System.Drawing.Point(250, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new System.Drawing.Size(930, 40);
            LabelPageTitle.Text = Strings.MembershipImport_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // PanelBody
            //
            PanelBody.BackColor = RockTheme.Page;
            PanelBody.Controls.Add(PanelDone);
            PanelBody.Controls.Add(PanelPreview);
            PanelBody.Controls.Add(PanelMap);
            PanelBody.Controls.Add(PanelStart);
            PanelBody.Controls.Add(PanelChoose);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new System.Drawing.Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new System.Drawing.Size(1200, 764);
            //
            // PanelStart
            //
            PanelStart.BackColor = RockTheme.Page;
            PanelStart.Controls.Add(LabelIntro);
            PanelStart.Controls.Add(LabelBackup);
            PanelStart.Controls.Add(LabelLatestBackup);
            PanelStart.Controls.Add(ButtonChooseCsv);
            PanelStart.Controls.Add(ButtonOpenBackups);
            PanelStart.Controls.Add(LabelFile);
            PanelStart.Controls.Add(LabelExisting);
            PanelStart.Controls.Add(RadioAddExisting);
            PanelStart.Controls.Add(RadioReplaceData);
            PanelStart.Controls.Add(CheckBoxLimitDates);
            PanelStart.Controls.Add(LabelDateStart);
            PanelStart.Controls.Add(DateStart);
            PanelStart.Controls.Add(LabelDateEnd);
            PanelStart.Controls.Add(DateEnd);
            PanelStart.Dock = DockStyle.Fill;
            PanelStart.Name = "PanelStart";
            PanelStart.Visible = false;
            //
            // PanelChoose
            //
            PanelChoose.BackColor = RockTheme.Page;
            PanelChoose.Controls.Add(LabelTypePrompt);
            PanelChoose.Controls.Add(LabelTypeDetail);
            PanelChoose.Dock = DockStyle.Fill;
            PanelChoose.Name = "PanelChoose";
            //
            // LabelTypePrompt
            //
            LabelTypePrompt.Font = new System.Drawing.Font("Segoe UI Semibold", 16f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            LabelTypePrompt.ForeColor = RockTheme.Label;
            LabelTypePrompt.Location = new System.Drawing.Point(24, 16);
            LabelTypePrompt.Name = "LabelTypePrompt";
            LabelTypePrompt.Size = new System.Drawing.Size(1140, 36);
            LabelTypePrompt.Text = Strings.MembershipImport_LabelTypePrompt_Text;
            //
            // LabelTypeDetail
            //
            LabelTypeDetail.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelTypeDetail.ForeColor = RockTheme.Label;
            LabelTypeDetail.Location = new System.Drawing.Point(24, 360);
            LabelTypeDetail.Name = "LabelTypeDetail";
            LabelTypeDetail.Size = new System.Drawing.Size(1140, 180);
            LabelTypeDetail.Text = "";
            //
            // LabelIntro
            //
            LabelIntro.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelIntro.ForeColor = RockTheme.Label;
            LabelIntro.Location = new System.Drawing.Point(24, 16);
            LabelIntro.Name = "LabelIntro";
            LabelIntro.Size = new System.Drawing.Size(1140, 72);
            LabelIntro.Text = Strings.MembershipImport_LabelIntro_Text;
            //
            // LabelBackup
            //
            LabelBackup.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelBackup.ForeColor = RockTheme.Label;
            LabelBackup.Location = new System.Drawing.Point(24, 96);
            LabelBackup.Name = "LabelBackup";
            LabelBackup.Size = new System.Drawing.Size(1140, 56);
            LabelBackup.Text = Strings.MembershipImport_LabelBackup_Text;
            //
            // LabelLatestBackup
            //
            LabelLatestBackup.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelLatestBackup.ForeColor = RockTheme.Label;
            LabelLatestBackup.Location = new System.Drawing.Point(24, 160);
            LabelLatestBackup.Name = "LabelLatestBackup";
            LabelLatestBackup.Size = new System.Drawing.Size(1140, 48);
            LabelLatestBackup.Text = Strings.MembershipImport_LabelLatestBackup_Text;
            //
            // ButtonChooseCsv
            //
            ButtonChooseCsv.CenterText = true;
            ButtonChooseCsv.Font = new System.Drawing.Font("Segoe UI Semibold", 15f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonChooseCsv.ForeColor = RockTheme.Header;
            ButtonChooseCsv.IsLight = true;
            ButtonChooseCsv.Location = new System.Drawing.Point(24, 224);
            ButtonChooseCsv.Name = "ButtonChooseCsv";
            ButtonChooseCsv.Size = new System.Drawing.Size(160, 48);
            ButtonChooseCsv.Text = Strings.MembershipImport_ButtonChooseCsv_Text;
            ButtonChooseCsv.Click += ButtonChooseCsv_Click;
            //
            // ButtonOpenBackups
            //
            ButtonOpenBackups.CenterText = true;
            ButtonOpenBackups.Font = new System.Drawing.Font("Segoe UI Semibold", 15f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonOpenBackups.ForeColor = RockTheme.Header;
            ButtonOpenBackups.IsLight = true;
            ButtonOpenBackups.Location = new System.Drawing.Point(200, 224);
            ButtonOpenBackups.Name = "ButtonOpenBackups";
            ButtonOpenBackups.Size = new System.Drawing.Size(200, 48);
            ButtonOpenBackups.Text = Strings.MembershipImport_ButtonOpenBackups_Text;
            ButtonOpenBackups.Click += ButtonOpenBackups_Click;
            //
            // LabelFile
            //
            LabelFile.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelFile.ForeColor = RockTheme.Label;
            LabelFile.Location = new System.Drawing.Point(24, 288);
            LabelFile.Name = "LabelFile";
            LabelFile.Size = new System.Drawing.Size(1140, 48);
            LabelFile.Text = Strings.MembershipImport_LabelFile_Text;
            //
            // LabelExisting
            //
            LabelExisting.Font = new System.Drawing.Font("Segoe UI", 12f, System.Drawing.FontStyle.Bold);
            LabelExisting.ForeColor = RockTheme.Label;
            LabelExisting.Location = new System.Drawing.Point(24, 348);
            LabelExisting.Name = "LabelExisting";
            LabelExisting.Size = new System.Drawing.Size(1140, 32);
            LabelExisting.Text = Strings.MembershipImport_LabelExisting_Text;
            LabelExisting.Visible = false;
            //
            // RadioAddExisting
            //
            RadioAddExisting.Checked = true;
            RadioAddExisting.Font = new System.Drawing.Font("Segoe UI", 12f);
            RadioAddExisting.ForeColor = RockTheme.Label;
            RadioAddExisting.Location = new System.Drawing.Point(24, 384);
            RadioAddExisting.Name = "RadioAddExisting";
            RadioAddExisting.Size = new System.Drawing.Size(520, 32);
            RadioAddExisting.TabStop = true;
            RadioAddExisting.Text = Strings.MembershipImport_RadioAddExisting_Text;
            RadioAddExisting.Visible = false;
            RadioAddExisting.CheckedChanged += ReplaceMode_CheckedChanged;
            //
            // RadioReplaceData
            //
            RadioReplaceData.Font = new System.Drawing.Font("Segoe UI", 12f);
            RadioReplaceData.ForeColor = RockTheme.Label;
            RadioReplaceData.Location = new System.Drawing.Point(24, 420);
            RadioReplaceData.Name = "RadioReplaceData";
            RadioReplaceData.Size = new System.Drawing.Size(520, 32);
            RadioReplaceData.Text = Strings.MembershipImport_RadioReplaceData_Text;
            RadioReplaceData.Visible = false;
            RadioReplaceData.CheckedChanged += ReplaceMode_CheckedChanged;
            //
            // CheckBoxLimitDates
            //
            CheckBoxLimitDates.Font = new System.Drawing.Font("Segoe UI", 12f);
            CheckBoxLimitDates.ForeColor = RockTheme.Label;
            CheckBoxLimitDates.Location = new System.Drawing.Point(48, 460);
            CheckBoxLimitDates.Name = "CheckBoxLimitDates";
            CheckBoxLimitDates.Size = new System.Drawing.Size(280, 32);
            CheckBoxLimitDates.Text = Strings.MembershipImport_CheckBoxLimitDates_Text;
            CheckBoxLimitDates.Visible = false;
            CheckBoxLimitDates.CheckedChanged += ReplaceMode_CheckedChanged;
            //
            // LabelDateStart
            //
            LabelDateStart.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelDateStart.ForeColor = RockTheme.Label;
            LabelDateStart.Location = new System.Drawing.Point(340, 460);
            LabelDateStart.Name = "LabelDateStart";
            LabelDateStart.Size = new System.Drawing.Size(70, 32);
            LabelDateStart.Text = Strings.MembershipImport_LabelDateStart_Text;
            LabelDateStart.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            LabelDateStart.Visible = false;
            //
            // DateStart
            //
            DateStart.Font = new System.Drawing.Font("Segoe UI", 12f);
            DateStart.Format = DateTimePickerFormat.Short;
            DateStart.Location = new System.Drawing.Point(410, 460);
            DateStart.Name = "DateStart";
            DateStart.Size = new System.Drawing.Size(140, 29);
            DateStart.Visible = false;
            //
            // LabelDateEnd
            //
            LabelDateEnd.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelDateEnd.ForeColor = RockTheme.Label;
            LabelDateEnd.Location = new System.Drawing.Point(570, 460);
            LabelDateEnd.Name = "LabelDateEnd";
            LabelDateEnd.Size = new System.Drawing.Size(80, 32);
            LabelDateEnd.Text = Strings.MembershipImport_LabelDateEnd_Text;
            LabelDateEnd.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            LabelDateEnd.Visible = false;
            //
            // DateEnd
            //
            DateEnd.Font = new System.Drawing.Font("Segoe UI", 12f);
            DateEnd.Format = DateTimePickerFormat.Short;
            DateEnd.Location = new System.Drawing.Point(660, 460);
            DateEnd.Name = "DateEnd";
            DateEnd.Size = new System.Drawing.Size(140, 29);
            DateEnd.Visible = false;
            //
            // PanelMap
            //
            PanelMap.BackColor = RockTheme.Page;
            PanelMap.Controls.Add(LabelMapHelp);
            PanelMap.Controls.Add(ButtonSaveMapping);
            PanelMap.Controls.Add(LabelMapSaved);
            PanelMap.Controls.Add(GridMap);
            PanelMap.Dock = DockStyle.Fill;
            PanelMap.Name = "PanelMap";
            PanelMap.Visible = false;
            //
            // LabelMapHelp
            //
            LabelMapHelp.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelMapHelp.ForeColor = RockTheme.Label;
            LabelMapHelp.Location = new System.Drawing.Point(24, 12);
            LabelMapHelp.Name = "LabelMapHelp";
            LabelMapHelp.Size = new System.Drawing.Size(1140, 68);
            LabelMapHelp.Text = Strings.MembershipImport_LabelMapHelp_Text;
            //
            // ButtonSaveMapping
            //
            ButtonSaveMapping.CenterText = true;
            ButtonSaveMapping.Font = new System.Drawing.Font("Segoe UI Semibold", 15f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonSaveMapping.ForeColor = RockTheme.Header;
            ButtonSaveMapping.IsLight = true;
            ButtonSaveMapping.Location = new System.Drawing.Point(24, 88);
            ButtonSaveMapping.Name = "ButtonSaveMapping";
            ButtonSaveMapping.Size = new System.Drawing.Size(200, 48);
            ButtonSaveMapping.Text = Strings.MembershipImport_ButtonSaveMapping_Text;
            ButtonSaveMapping.Click += ButtonSaveMapping_Click;
            //
            // LabelMapSaved
            //
            LabelMapSaved.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelMapSaved.ForeColor = RockTheme.Label;
            LabelMapSaved.Location = new System.Drawing.Point(240, 96);
            LabelMapSaved.Name = "LabelMapSaved";
            LabelMapSaved.Size = new System.Drawing.Size(700, 32);
            LabelMapSaved.Text = "";
            //
            // GridMap
            //
            GridMap.BackgroundColor = RockTheme.Page;
            GridMap.Location = new System.Drawing.Point(24, 148);
            GridMap.Name = "GridMap";
            GridMap.Size = new System.Drawing.Size(1152, 584);
            //
            // PanelPreview
            //
            PanelPreview.BackColor = RockTheme.Page;
            PanelPreview.Controls.Add(LabelPreviewHelp);
            PanelPreview.Controls.Add(RadioUpdate);
            PanelPreview.Controls.Add(RadioSkip);
            PanelPreview.Controls.Add(ButtonSkipRemaining);
            PanelPreview.Controls.Add(ButtonFillRemaining);
            PanelPreview.Controls.Add(ButtonOverwriteRemaining);
            PanelPreview.Controls.Add(ButtonAddNewRemaining);
            PanelPreview.Controls.Add(LabelPreviewCounts);
            PanelPreview.Controls.Add(CheckBoxCreateMissing);
            PanelPreview.Controls.Add(GridPreview);
            PanelPreview.Controls.Add(LabelTags);
            PanelPreview.Controls.Add(CheckBoxCreateTags);
            PanelPreview.Controls.Add(GridTags);
            PanelPreview.Controls.Add(LabelCompare);
            PanelPreview.Controls.Add(GridCompare);
            PanelPreview.Dock = DockStyle.Fill;
            PanelPreview.Name = "PanelPreview";
            PanelPreview.Visible = false;
            //
            // LabelPreviewHelp
            //
            LabelPreviewHelp.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelPreviewHelp.ForeColor = RockTheme.Label;
            LabelPreviewHelp.Location = new System.Drawing.Point(24, 8);
            LabelPreviewHelp.Name = "LabelPreviewHelp";
            LabelPreviewHelp.Size = new System.Drawing.Size(1140, 64);
            LabelPreviewHelp.Text = Strings.MembershipImport_LabelPreviewHelp_Text;
            //
            // RadioUpdate
            //
            RadioUpdate.Font = new System.Drawing.Font("Segoe UI", 12f);
            RadioUpdate.ForeColor = RockTheme.Label;
            RadioUpdate.Location = new System.Drawing.Point(24, 84);
            RadioUpdate.Name = "RadioUpdate";
            RadioUpdate.Size = new System.Drawing.Size(280, 32);
            RadioUpdate.Text = Strings.MembershipImport_RadioUpdate_Text;
            RadioUpdate.Visible = false;
            RadioUpdate.CheckedChanged += RadioChoice_CheckedChanged;
            //
            // RadioSkip
            //
            RadioSkip.Checked = true;
            RadioSkip.Font = new System.Drawing.Font("Segoe UI", 12f);
            RadioSkip.ForeColor = RockTheme.Label;
            RadioSkip.Location = new System.Drawing.Point(320, 84);
            RadioSkip.Name = "RadioSkip";
            RadioSkip.Size = new System.Drawing.Size(280, 32);
            RadioSkip.Text = Strings.MembershipImport_RadioSkip_Text;
            RadioSkip.Visible = false;
            RadioSkip.CheckedChanged += RadioChoice_CheckedChanged;
            //
            // ButtonSkipRemaining
            //
            ButtonSkipRemaining.CenterText = true;
            ButtonSkipRemaining.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonSkipRemaining.ForeColor = RockTheme.Header;
            ButtonSkipRemaining.IsLight = true;
            ButtonSkipRemaining.Location = new System.Drawing.Point(24, 76);
            ButtonSkipRemaining.Name = "ButtonSkipRemaining";
            ButtonSkipRemaining.Size = new System.Drawing.Size(160, 36);
            ButtonSkipRemaining.Text = Strings.MembershipImport_ButtonSkipRemaining_Text;
            ButtonSkipRemaining.Click += ButtonSkipRemaining_Click;
            //
            // ButtonFillRemaining
            //
            ButtonFillRemaining.CenterText = true;
            ButtonFillRemaining.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonFillRemaining.ForeColor = RockTheme.Header;
            ButtonFillRemaining.IsLight = true;
            ButtonFillRemaining.Location = new System.Drawing.Point(192, 76);
            ButtonFillRemaining.Name = "ButtonFillRemaining";
            ButtonFillRemaining.Size = new System.Drawing.Size(220, 36);
            ButtonFillRemaining.Text = Strings.MembershipImport_ButtonFillRemaining_Text;
            ButtonFillRemaining.Click += ButtonFillRemaining_Click;
            //
            // ButtonOverwriteRemaining
            //
            ButtonOverwriteRemaining.CenterText = true;
            ButtonOverwriteRemaining.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonOverwriteRemaining.ForeColor = RockTheme.Header;
            ButtonOverwriteRemaining.IsLight = true;
            ButtonOverwriteRemaining.Location = new System.Drawing.Point(420, 76);
            ButtonOverwriteRemaining.Name = "ButtonOverwriteRemaining";
            ButtonOverwriteRemaining.Size = new System.Drawing.Size(200, 36);
            ButtonOverwriteRemaining.Text = Strings.MembershipImport_ButtonOverwriteRemaining_Text;
            ButtonOverwriteRemaining.Click += ButtonOverwriteRemaining_Click;
            //
            // ButtonAddNewRemaining
            //
            ButtonAddNewRemaining.CenterText = true;
            ButtonAddNewRemaining.Font = new System.Drawing.Font("Segoe UI Semibold", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonAddNewRemaining.ForeColor = RockTheme.Header;
            ButtonAddNewRemaining.IsLight = true;
            ButtonAddNewRemaining.Location = new System.Drawing.Point(628, 76);
            ButtonAddNewRemaining.Name = "ButtonAddNewRemaining";
            ButtonAddNewRemaining.Size = new System.Drawing.Size(220, 36);
            ButtonAddNewRemaining.Text = Strings.MembershipImport_ButtonAddNewRemaining_Text;
            ButtonAddNewRemaining.Click += ButtonAddNewRemaining_Click;
            //
            // LabelPreviewCounts
            //
            LabelPreviewCounts.Font = new System.Drawing.Font("Segoe UI", 12f, System.Drawing.FontStyle.Bold);
            LabelPreviewCounts.ForeColor = RockTheme.Label;
            LabelPreviewCounts.Location = new System.Drawing.Point(24, 116);
            LabelPreviewCounts.Name = "LabelPreviewCounts";
            LabelPreviewCounts.Size = new System.Drawing.Size(760, 28);
            LabelPreviewCounts.Text = "";
            //
            // CheckBoxCreateMissing
            //
            CheckBoxCreateMissing.Font = new System.Drawing.Font("Segoe UI", 12f);
            CheckBoxCreateMissing.ForeColor = RockTheme.Label;
            CheckBoxCreateMissing.Location = new System.Drawing.Point(800, 116);
            CheckBoxCreateMissing.Name = "CheckBoxCreateMissing";
            CheckBoxCreateMissing.Size = new System.Drawing.Size(360, 28);
            CheckBoxCreateMissing.Text = Strings.MembershipImport_CheckBoxCreateMissing_Text;
            CheckBoxCreateMissing.Visible = false;
            CheckBoxCreateMissing.CheckedChanged += CheckBoxCreateMissing_CheckedChanged;
            //
            // GridPreview
            //
            GridPreview.BackgroundColor = RockTheme.Page;
            GridPreview.Location = new System.Drawing.Point(24, 148);
            GridPreview.Name = "GridPreview";
            GridPreview.Size = new System.Drawing.Size(1152, 108);
            //
            // LabelTags
            //
            LabelTags.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelTags.ForeColor = RockTheme.Label;
            LabelTags.Location = new System.Drawing.Point(24, 260);
            LabelTags.Name = "LabelTags";
            LabelTags.Size = new System.Drawing.Size(760, 48);
            LabelTags.Text = Strings.MembershipImport_LabelTags_Text;
            LabelTags.Visible = false;
            //
            // CheckBoxCreateTags
            //
            CheckBoxCreateTags.Font = new System.Drawing.Font("Segoe UI", 12f);
            CheckBoxCreateTags.ForeColor = RockTheme.Label;
            CheckBoxCreateTags.Location = new System.Drawing.Point(800, 264);
            CheckBoxCreateTags.Name = "CheckBoxCreateTags";
            CheckBoxCreateTags.Size = new System.Drawing.Size(360, 40);
            CheckBoxCreateTags.Text = Strings.MembershipImport_CheckBoxCreateTags_Text;
            CheckBoxCreateTags.Visible = false;
            //
            // GridTags
            //
            GridTags.BackgroundColor = RockTheme.Page;
            GridTags.Location = new System.Drawing.Point(24, 312);
            GridTags.Name = "GridTags";
            GridTags.Size = new System.Drawing.Size(1152, 100);
            GridTags.Visible = false;
            //
            // LabelCompare
            //
            LabelCompare.Font = new System.Drawing.Font("Segoe UI", 12f);
            LabelCompare.ForeColor = RockTheme.Label;
            LabelCompare.Location = new System.Drawing.Point(24, 420);
            LabelCompare.Name = "LabelCompare";
            LabelCompare.Size = new System.Drawing.Size(1140, 28);
            LabelCompare.Text = Strings.MembershipImport_LabelCompare_Text;
            //
            // GridCompare
            //
            GridCompare.BackgroundColor = RockTheme.Page;
            GridCompare.Location = new System.Drawing.Point(24, 452);
            GridCompare.Name = "GridCompare";
            GridCompare.Size = new System.Drawing.Size(1152, 280);
            //
            // PanelDone
            //
            PanelDone.BackColor = RockTheme.Page;
            PanelDone.Controls.Add(LabelSummary);
            PanelDone.Controls.Add(ButtonDownload);
            PanelDone.Dock = DockStyle.Fill;
            PanelDone.Name = "PanelDone";
            PanelDone.Visible = false;
            //
            // LabelSummary
            //
            LabelSummary.Font = new System.Drawing.Font("Segoe UI", 14f);
            LabelSummary.ForeColor = RockTheme.Label;
            LabelSummary.Location = new System.Drawing.Point(24, 24);
            LabelSummary.Name = "LabelSummary";
            LabelSummary.Size = new System.Drawing.Size(1140, 420);
            LabelSummary.Text = "";
            //
            // ButtonDownload
            //
            ButtonDownload.CenterText = true;
            ButtonDownload.Font = new System.Drawing.Font("Segoe UI Semibold", 15f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonDownload.ForeColor = RockTheme.Header;
            ButtonDownload.IsLight = true;
            ButtonDownload.Location = new System.Drawing.Point(24, 460);
            ButtonDownload.Name = "ButtonDownload";
            ButtonDownload.Size = new System.Drawing.Size(260, 48);
            ButtonDownload.Text = Strings.MembershipImport_ButtonDownload_Text;
            ButtonDownload.Click += ButtonDownload_Click;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonHelp);
            RockBottomBar.Controls.Add(ButtonBack);
            RockBottomBar.Controls.Add(ButtonNext);
            RockBottomBar.Controls.Add(ButtonCloseImport);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.ForeColor = RockTheme.HeaderText;
            RockBottomBar.Location = new System.Drawing.Point(0, 828);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new System.Drawing.Size(1200, 72);
            //
            // ButtonHelp
            //
            ButtonHelp.CenterText = true;
            ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonHelp.ForeColor = RockTheme.Danger;
            ButtonHelp.IsDanger = true;
            ButtonHelp.Location = new System.Drawing.Point(932, 12);
            ButtonHelp.Name = "ButtonHelp";
            ButtonHelp.Size = new System.Drawing.Size(120, 48);
            ButtonHelp.Text = Strings.MembershipImport_ButtonHelp_Text;
            ButtonHelp.Click += ButtonHelp_Click;
            //
            // ButtonBack
            //
            ButtonBack.CenterText = true;
            ButtonBack.Enabled = false;
            ButtonBack.Font = new System.Drawing.Font("Segoe UI Semibold", 15f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonBack.ForeColor = RockTheme.Header;
            ButtonBack.IsLight = true;
            ButtonBack.Location = new System.Drawing.Point(16, 12);
            ButtonBack.Name = "ButtonBack";
            ButtonBack.Size = new System.Drawing.Size(120, 48);
            ButtonBack.Text = Strings.MembershipImport_ButtonBack_Text;
            ButtonBack.Click += ButtonBack_Click;
            //
            // ButtonNext
            //
            ButtonNext.CenterText = true;
            ButtonNext.Enabled = false;
            ButtonNext.Font = new System.Drawing.Font("Segoe UI Semibold", 15f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonNext.IsPrimary = true;
            ButtonNext.Location = new System.Drawing.Point(760, 12);
            ButtonNext.Name = "ButtonNext";
            ButtonNext.Size = new System.Drawing.Size(160, 48);
            ButtonNext.Text = Strings.MembershipImport_ButtonNext_Text;
            ButtonNext.Click += ButtonNext_Click;
            //
            // ButtonCloseImport
            //
            ButtonCloseImport.CenterText = true;
            ButtonCloseImport.Font = new System.Drawing.Font("Segoe UI Semibold", 15f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ButtonCloseImport.ForeColor = RockTheme.Header;
            ButtonCloseImport.IsLight = true;
            ButtonCloseImport.Location = new System.Drawing.Point(1064, 12);
            ButtonCloseImport.Name = "ButtonCloseImport";
            ButtonCloseImport.Size = new System.Drawing.Size(120, 48);
            ButtonCloseImport.Text = Strings.MembershipImport_ButtonCloseImport_Text;
            ButtonCloseImport.Click += ButtonCloseImport_Click;
            //
            // FormMembershipImport
            //
            AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            ClientSize = new System.Drawing.Size(1200, 900);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormMembershipImport";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.MembershipImport_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            PanelChoose.ResumeLayout(false);
            PanelStart.ResumeLayout(false);
            PanelMap.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)GridMap).EndInit();
            PanelPreview.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)GridPreview).EndInit();
            ((System.ComponentModel.ISupportInitialize)GridTags).EndInit();
            ((System.ComponentModel.ISupportInitialize)GridCompare).EndInit();
            PanelDone.ResumeLayout(false);
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Tag for a compare-grid row; FillCompare sets either Person or General, never both, and
        /// Field starts as an empty comparison so the formatting code always has one to read.
        /// </summary>
        private sealed class CompareRow
        {
            public MembershipPersonPlan Person { get; init; }
            public ImportRowPlan General { get; init; }
            public DuplicateFieldCompare Field { get; init; } = new DuplicateFieldCompare();
        }
    }
}
