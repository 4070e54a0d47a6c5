/*
 * Loads every household and its people from the database off the UI thread, shows them in a
 * filterable tree, and lets staff edit each household's or person's directory choices and photos.
 * Loading, previewing, printing, emailing and the change packet all read the same shared state:
 * the _entries list, the current selection, and the flags that keep event handlers quiet while
 * code sets controls. Every asynchronous step bumps a generation counter first and drops its
 * result if a newer request has started meanwhile. The preview builds only the letter sheet on
 * screen with QuestPDF and draws it with PdfiumViewer. Print, Save PDF and Email build the whole
 * book from the same page composers. A member view hides the editing actions and shows only what
 * each household chose to share.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PdfiumViewer;
using QuestPDF.Fluent;
using PrineZo;
using PrineZo.Camera;
using PrineZo.HelpForms;
using PrineZo.Security;
using PrineZo.Properties;
using PrineZo.UI;

namespace PrineZo.Forms
{
    using Family = FamilyDatabase.Family;
    using Person = PeopleDatabase.Person;

    /// <summary>
    /// Overview/editing screen for which households appear in the church directory.
    /// </summary>
    public partial class FormChurchDirectory : Form
    {
        // Body text for this form's help viewer.
        private const string DirectoryHelpText = @"Church Directory

The directory is built from households and the people in them. It is not built from the child check-in list. When the screen opens, it loads the families again.

Search narrows the list. Only families listed in the directory hides households that are not included.

The scope list is All listed families, Matching search, or Checked families. That choice controls which households go into the PDF.

The preview is labeled Directory PDF Preview. It shows the whole directory PDF: the cover, one page per household, then the ending page. Previous and Next move pages. Selecting a family shows its page. The page line reads Page 0 of 0 until a directory is built. While it loads, the status says Loading directory…. Double-click the preview to open the full PDF.

Select a family. Until you do, the side panel says Select a family to edit privacy or photo.

Include in Directory has List this family, Name, Address, Phone, Email, and Picture. Save writes those choices for the household you are editing. Picture reads and saves whether this household's photo is included. On is green. Off stays blue. Change Picture replaces the family photo and turns Picture on. Select a family before Change Picture.

Print prints the directory PDF for the scope you chose. One household per letter-size page, A–Z by family name. Every page is the same size. The church name and the word Directory are in small print at the top. The photo sits at the left, and an empty box stays there when Picture is off or no photo is on file. The household name is larger and bold. Person names are bold and smaller. Phone and email are smaller and not bold. The address is bold, slightly larger than the phone and email, at the lower left. Only families and fields that are checked are included.

Email sends that same PDF. LorleVel™ asks for the destination address. It starts with the email on the signed-in person's record, or the user name if that looks like an email. You can change the address before Send. This is not the Church Email button used on the calendar. The message is sent from the ministry email in App Settings. If that address is missing, nothing is sent.

Close returns to the main menu.";

        /// <summary>
        /// The one window that Instance hands out. The Close button only hides it, so its filter,
        /// checks and selection are still there the next time it is shown.
        /// </summary>
        private static FormChurchDirectory _instance;
        /// <summary>
        /// Built on first use and built again once the old form is disposed, so callers never get a
        /// disposed window.
        /// </summary>
        public static FormChurchDirectory Instance
        {
            get
            {
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new FormChurchDirectory();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Every household from the last snapshot, or the single sample household, in the
        /// snapshot's family order. Filtering and scoping build new sequences from it and never
        /// remove anything from it. Only BindDirectory and the sample replace its contents.
        /// </summary>
        private readonly List<DirectoryEntry> _entries = new List<DirectoryEntry>();
        /// <summary>
        /// The household the side panel edits. Tree tags, scoped lists and this field all point at
        /// the same DirectoryEntry objects, so changes written into one are seen through the
        /// others.
        /// </summary>
        private DirectoryEntry _selectedEntry;
        /// <summary>
        /// Person is a value type, so this holds a copy. A changed person has to be written into
        /// entry.People and into this field again, which is what RememberPortrait and ReplacePerson
        /// do.
        /// </summary>
        private Person? _selectedPerson;
        /// <summary>
        /// True while code sets the toggles to match stored values. Without it
        /// DirectoryChoice_CheckedChanged would treat those changes as user clicks and could switch
        /// Name on by itself.
        /// </summary>
        private bool _loadingSelection;
        /// <summary>
        /// True while ApplyFilter rebuilds the nodes and while AfterCheck ticks a parent node.
        /// AfterCheck and ShowHouseholdPreviewPage return at once while it is set, so they neither
        /// recurse nor start renders in the middle of a rebuild.
        /// </summary>
        private bool _rebuildingTree;
        /// <summary>
        /// The PDF behind the preview picture: one letter sheet in normal preview, or the whole
        /// change packet while _showingDelta is true.
        /// </summary>
        private byte[] _directoryPdfBytes;
        /// <summary>
        /// In single-sheet mode these two count pages of the whole book, not of the one-page PDF in
        /// _directoryPdfBytes, so the page label and the Previous/Next buttons follow the book.
        /// </summary>
        private int _pdfPageIndex;
        private int _pdfPageCount;
        /// <summary>
        /// Tells RenderPdfPreviewPage to draw sheet 0 of the held PDF while keeping the book's page
        /// index and count for the label.
        /// </summary>
        private bool _previewIsSingleSheet;
        /// <summary>
        /// The household count, phone-list page count and placement of the last successful render,
        /// kept so the page label can name the part without building the page list again.
        /// </summary>
        private int _previewHouseholdCount;
        /// <summary>
        /// Raised by each load and when the sample starts or ends, so a snapshot that finishes
        /// after a newer request is thrown away.
        /// </summary>
        private int _directoryLoadGeneration;
        /// <summary>
        /// Shared by single-sheet renders and change-packet builds. Whichever starts last is the
        /// only one allowed to write its bytes to the preview.
        /// </summary>
        private int _previewGeneration;
        /// <summary>
        /// Temporary file handed to the PDF reader. It is replaced on each open and deleted when
        /// the form closes.
        /// </summary>
        private string _previewPdfPath;
        // True only while the sample directory is on screen. Cleared by EndMemberKioskSample so
        // a later load reads the real church directory instead of keeping the sample.
        private bool _memberKioskSample;
        private bool _directoryLoading;
        /// <summary>
        /// True when the side panel edits one person instead of the household. SaveEntry and
        /// TakePicture branch on it, and ApplyFilter uses it to reselect the person.
        /// </summary>
        private bool _editingPerson;
        /// <summary>
        /// Raised each time a portrait is requested, so a slow database read for an earlier
        /// selection cannot paint over the current one.
        /// </summary>
        private int _portraitGeneration;
        // Which screen this window is. The staff one edits families, prints, and emails.
        // The member one shows only what each household shares, with the directory switches locked.
        private bool _memberView;
        /// <summary>
        /// The change-packet controls. InitializeDeltaControls builds them in code and adds them to
        /// PanelBody.
        /// </summary>
        private TextBox TextBoxDeltaMonthDay;
        private TextBox TextBoxDeltaYear;
        private RockPillButton ButtonDeltaCalendar;
        private CheckBox CheckBoxDeltaAll;
        private RockPillButton ButtonDeltaPreview;
        private RockPillButton ButtonDeltaFull;
        /// <summary>
        /// True while the change packet is on screen. Previous and Next then page through the bytes
        /// already held instead of rebuilding, and every RefreshDirectoryPreview clears it.
        /// </summary>
        private bool _showingDelta;


        /// <summary>
        /// The order matters. InitializeComponent must create PanelBody before the phone-list and
        /// change-packet controls are added to it, and RockMnemonic.Apply runs after all of them
        /// exist.
        /// </summary>
        public FormChurchDirectory()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            InitializePhoneListControls();
            InitializeDeltaControls();
            RockMnemonic.Apply(this);
            // The scope combo gets its items from the designer but no selection. Picking All
            // listed families here raises SelectedIndexChanged, which calls
            // RefreshDirectoryPreview while _entries is still empty.
            if (ComboBoxDirectoryScope.Items.Count > 0 && ComboBoxDirectoryScope.SelectedIndex < 0)
            {
                ComboBoxDirectoryScope.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Releases the preview picture, deletes the reader's temporary file and drops the held
        /// bytes. The windows behind Instance would otherwise keep them after the form is gone.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            ClearPdfPreviewImage();
            TryDeleteFile(_previewPdfPath);
            _previewPdfPath = null;
            _directoryPdfBytes = null;
            base.OnFormClosed(e);
        }

        /// <summary>
        /// WinForms raises Shown only the first time a form is displayed. Later refreshes come
        /// through ReloadDirectory, which outside callers such as the kiosk call.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            if (_memberKioskSample)
            {
                return;
            }

            // The sample must not be replaced by real families, so it skips the load.
            ReloadDirectory();
        }

        /// <summary>
        /// Reload households and people from the database.
        /// Called by the wizard kiosk and when the staff preview opens.
        /// </summary>
        public void ReloadDirectory()
        {
            // Fire and forget. LoadDirectoryAsync catches and logs its own load failures and
            // reports them with a prompt.
            _ = LoadDirectoryAsync();
        }

        private async Task LoadDirectoryAsync()
        {
            if (_memberKioskSample)
            {
                return;
            }

            // This load's ticket. The check after the await compares it with the field, so only
            // the newest of several overlapping loads binds its snapshot.
            int generation = ++_directoryLoadGeneration;
            SetDirectoryLoading(true);

            DirectorySnapshot snapshot = null;
            try
            {
                // The database read runs on a pool thread. ConfigureAwait(true) brings the rest
                // back to the UI thread, because everything after it touches controls.
                snapshot = await Task.Run(() => DirectorySnapshot.Load()).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to load church directory", ex);
            }

            // The result is dropped if the sample was switched on, the form was disposed, or a
            // newer load started. The loading state is then left for whoever is now in charge to
            // end.
            if (_memberKioskSample || IsDisposed || generation != _directoryLoadGeneration)
            {
                return;
            }

            // A null snapshot comes either from a load that threw, already logged above, or from
            // Load returning nothing. The panel is enabled again, the entries already shown stay,
            // and the user is told.
            if (snapshot == null)
            {
                SetDirectoryLoading(false);
                PrineZoMain.Instance.PromptForResponse(
                    "Directory",
                    "The church directory could not be loaded. Check the database connection and try again.",
                    "Continue");
                return;
            }

            // Binds first, then enables the panel, then filters. ApplyFilter also rebuilds the
            // tree, the status count and the preview.
            BindDirectory(snapshot);
            SetDirectoryLoading(false);
            ApplyFilter();
        }

        /// <summary>
        /// Disables the whole body panel during loads and PDF builds, so the list, toggles and
        /// search cannot change while a worker reads the entries.
        /// </summary>
        private void SetDirectoryLoading(bool loading)
        {
            _directoryLoading = loading;

            if (PanelBody != null && !PanelBody.IsDisposed)
            {
                PanelBody.Enabled = !loading;
            }

            if (loading && LabelDirectoryStatus != null)
            {
                // The loading text is written only when loading starts. When loading ends,
                // ApplyFilter writes the count or the empty-state message.
                LabelDirectoryStatus.Text = Strings.ChurchDirectory_LabelDirectoryStatus_Text;
            }
        }

        /// <summary>
        /// Reports false while the sample is up, so a capture never waits on a load the sample
        /// blocks.
        /// </summary>
        internal bool IsDirectoryLoading => _directoryLoading && !_memberKioskSample;

        /// <summary>
        /// Starts a load only if nothing is loading, nothing is loaded yet and the sample is off.
        /// Calling it repeatedly therefore costs nothing.
        /// </summary>
        internal void EnsureCaptureLoad()
        {
            if (_memberKioskSample || _directoryLoading || _entries.Count > 0)
            {
                return;
            }

            ReloadDirectory();
        }

        /// <summary>
        /// Rebuilds _entries from a fresh snapshot. Every household gets an entry, including one
        /// with no listable people, which then has an empty People list.
        /// </summary>
        private void BindDirectory(DirectorySnapshot snapshot)
        {
            _entries.Clear();
            // A null set from the snapshot becomes an empty one, so callers can test membership
            // without a null check.
            _hiddenUnconfirmed = snapshot.HiddenUnconfirmed ?? new HashSet<int>();

            // A person with a blank first or last name cannot be listed: the family header needs
            // a name to sort on, and the printed book would show nothing but punctuation. Leave
            // them out, log it, and leave them in the database so the person editor still shows
            // them to whoever fixes them.
            List<int> unlistable = snapshot.People
                .Where(person => !PersonNameRules.IsListable(person.FirstName, person.PreferredName, person.LastName))
                .Select(person => person.PersonId)
                .ToList();
            if (unlistable.Count > 0)
            {
                SimpleFileLogger.LogWarning(
                    "Church directory left out " + unlistable.Count + " people with a blank first or last name: PersonId "
                    + string.Join(", ", unlistable) + ".");
            }

            // Only listable people are grouped by FamilyId. A person whose FamilyId matches no
            // family in the snapshot never reaches any entry.
            Dictionary<int, List<Person>> peopleByFamily = snapshot.People
                .Where(person => PersonNameRules.IsListable(person.FirstName, person.PreferredName, person.LastName))
                .GroupBy(person => person.FamilyId)
                .ToDictionary(group => group.Key, group => group.ToList());

            foreach (Family family in snapshot.Families)
            {
                DirectoryEntry entry = new DirectoryEntry
                {
                    Family = family
                };

                if (peopleByFamily.TryGetValue(family.FamilyId, out List<Person> people))
                {
                    // Sorted by PersonSortKey, so people group by role first and then by last and
                    // first name.
                    entry.People.AddRange(people.OrderBy(PersonSortKey));
                }

                // Entries keep the snapshot's family order. Printing and the preview sort again by
                // family name in GetScopedListedEntries.
                _entries.Add(entry);
            }
        }

        /// <summary>
        /// Rebuilds the tree from _entries using the search box and the listed-only switch. It
        /// restores the selection and the family check marks by id, because every node is made
        /// anew.
        /// </summary>
        private void ApplyFilter()
        {
            string search = (TextBoxSearch.Text ?? string.Empty).Trim();
            bool listedOnly = CheckBoxListedOnly.Checked;
            int selectedFamilyId = _selectedEntry?.Family.FamilyId ?? 0;
            // A person is reselected only when the panel was in person mode. Otherwise the
            // household's node is selected.
            int? selectedPersonId = _editingPerson ? _selectedPerson?.PersonId : null;
            // 0 stands for no person to reselect.
            int selectedPersonToSelect = selectedPersonId ?? 0;
            // The check marks are read from the old tree before Clear. A household hidden by the
            // current filter is not in the tree, so its mark is gone after this rebuild.
            HashSet<int> checkedIds = GetCheckedFamilyIds();

            _rebuildingTree = true;
            TreeViewDirectory.BeginUpdate();
            TreeViewDirectory.Nodes.Clear();

            // Each Where below wraps the sequence lazily, and the ToList after them runs every
            // filter once.
            IEnumerable<DirectoryEntry> scoped = _entries;

            if (listedOnly)
            {
                scoped = scoped.Where(entry => entry.Family.IsIncludedInDirectory);
            }

            if (!string.IsNullOrWhiteSpace(search))
            {
                // The member view searches only what each household shares. Staff search every
                // stored field.
                scoped = _memberView
                    ? scoped.Where(entry => MemberEntryMatchesSearch(entry, search))
                    : scoped.Where(entry => EntryMatchesSearch(entry, search));
            }

            List<DirectoryEntry> entries = scoped.ToList();

            TreeNode nodeToSelect = null;
            foreach (DirectoryEntry entry in entries)
            {
                // Unnamed households show the localized unnamed label. Staff still see households
                // that are not listed, with a suffix marking them.
                string familyLabel = string.IsNullOrWhiteSpace(entry.Family.FamilyName)
                    ? Strings.Get("ChurchDirectory_UnnamedFamily")
                    : entry.Family.FamilyName;

                if (!entry.Family.IsIncludedInDirectory)
                {
                    familyLabel += "  " + Strings.Get("ChurchDirectory_NotListed");
                }

                // The family node's check is restored here. GetCheckedFamilyIds also counts a
                // household when any of its person nodes is checked.
                TreeNode familyNode = new TreeNode(familyLabel)
                {
                    Tag = entry,
                    Checked = checkedIds.Contains(entry.Family.FamilyId)
                };

                foreach (Person person in entry.People)
                {
                    string personLabel = FormatPersonName(person);

                    // The member kiosk list: only what the household allowed, and only people
                    // whose names the staff has confirmed are visible to the signed-in member.
                    if (_memberView)
                    {
                        // In the member view, people not yet confirmed and people whose household
                        // shares nothing about them get no node at all.
                        string line = _hiddenUnconfirmed.Contains(person.PersonId) ? null : MemberPersonTitle(entry.Family, person);
                        if (line == null)
                        {
                            continue;
                        }
                        personLabel = line;
                    }
                    else if (_hiddenUnconfirmed.Contains(person.PersonId))
                    {
                        // Staff still see unconfirmed people, marked, so they know who will be
                        // left out of the printed book.
                        personLabel += "  " + Strings.Get("ChurchDirectory_UnconfirmedNotListed");
                    }

                    TreeNode personNode = new TreeNode(personLabel)
                    {
                        Tag = person
                    };

                    familyNode.Nodes.Add(personNode);

                    // A matching person node wins over its family node. Once any node is chosen,
                    // later family ids are no longer compared. For example, if person 7 was being
                    // edited in household 3, that person's node is selected and household 3's node
                    // is not.
                    if (person.PersonId == selectedPersonToSelect)
                    {
                        nodeToSelect = personNode;
                    }
                }

                TreeViewDirectory.Nodes.Add(familyNode);

                if (nodeToSelect == null && entry.Family.FamilyId == selectedFamilyId)
                {
                    nodeToSelect = familyNode;
                }
            }

            // The flag is cleared before SelectedNode is set below. Selecting a node then runs
            // AfterSelect in full, which fills the side panel and asks for that household's page.
            TreeViewDirectory.EndUpdate();
            _rebuildingTree = false;

            // With nothing to show, the status explains why, the side panel is cleared, and the
            // preview is rebuilt for whatever the scope still covers.
            if (entries.Count == 0)
            {
                LabelDirectoryStatus.Text = BuildEmptyStateMessage();
                ClearDetails();
                RefreshDirectoryPreview();
                return;
            }

            // The format takes shown, total and listed, in that order. With 40 households, 25
            // listed and a search matching 3, the values passed are 3, 40 and 25. The listed
            // figure counts all entries, not only the filtered ones.
            int listedCount = _entries.Count(entry => entry.Family.IsIncludedInDirectory);
            LabelDirectoryStatus.Text = string.Format(
                CultureInfo.CurrentCulture,
                Strings.Get("ChurchDirectory_StatusCount"),
                entries.Count,
                _entries.Count,
                listedCount);

            if (nodeToSelect != null)
            {
                // This raises AfterSelect, which shows the entry or person and starts a render of
                // that household's page.
                TreeViewDirectory.SelectedNode = nodeToSelect;
                nodeToSelect.EnsureVisible();
            }
            else
            {
                // The previous selection was filtered out, so the panel must not go on editing a
                // household that is no longer in the list.
                ClearDetails();
            }

            // This starts another render with a higher generation, so the one AfterSelect just
            // began is dropped when it finishes. The page follows the selected household when that
            // household is in scope.
            RefreshDirectoryPreview();
        }

        /// <summary>
        /// The checks run in order, so the most basic cause is reported: no households at all, then
        /// none opted in, then no search match.
        /// </summary>
        private string BuildEmptyStateMessage()
        {
            if (_entries.Count == 0)
            {
                return "No families yet. Add households in People, then return here.";
            }

            if (CheckBoxListedOnly.Checked)
            {
                return "No families have opted into the directory yet. Uncheck “Only families listed…”, choose a household, check List this family, then Save.";
            }

            if (!string.IsNullOrWhiteSpace(TextBoxSearch.Text))
            {
                return "No families match the search.";
            }

            return "No families to display.";
        }

        /// <summary>
        /// Staff search is a case-insensitive substring match over family and person fields. Phone
        /// numbers match only as typed: "010-1001" finds "(555) 010-1001", while "5550101001" does
        /// not.
        /// </summary>
        private static bool EntryMatchesSearch(DirectoryEntry entry, string search)
        {
            if (Contains(entry.Family.FamilyName, search) ||
                Contains(entry.Family.Address, search) ||
                Contains(entry.Family.City, search) ||
                Contains(entry.Family.HomePhone, search) ||
                Contains(entry.Family.Zip, search))
            {
                return true;
            }

            foreach (Person person in entry.People)
            {
                if (Contains(person.FirstName, search) ||
                    Contains(person.LastName, search) ||
                    Contains(person.PreferredName, search) ||
                    Contains(person.Email, search) ||
                    Contains(person.CellPhone, search))
                {
                    return true;
                }
            }

            return false;
        }

        // The member kiosk searches the household list exactly as a visitor sees it: only what
        // the household opted into is read, so a phone number that is hidden cannot be found by
        // typing it. Names count only once the staff has confirmed them.
        private bool MemberEntryMatchesSearch(DirectoryEntry entry, string search)
        {
            // A household name is shown whenever the household is listed, so it is always
            // searchable.
            Family family = entry.Family;

            if (Contains(family.FamilyName, search))
            {
                return true;
            }

            // The street is the household's address, so it is searched only when the household
            // shares one.
            if (PersonDirectoryRules.ShowsAddress(family, entry.People) &&
                (Contains(family.Address, search) || Contains(family.City, search) || Contains(family.Zip, search)))
            {
                return true;
            }

            // The home phone is searched only when the household shares its phone.
            if (family.IncludePhoneInDirectory && Contains(family.HomePhone, search))
            {
                return true;
            }

            foreach (Person person in entry.People)
            {
                // Unconfirmed people contribute nothing to a match, the same as they show nothing
                // in the list.
                if (_hiddenUnconfirmed.Contains(person.PersonId))
                {
                    continue;
                }

                // Person names match only when the household shares names. This is the same rule
                // MemberPersonTitle uses for what the line shows.
                if (family.IncludeNameInDirectory &&
                    (Contains(person.FirstName, search) || Contains(person.LastName, search) || Contains(person.PreferredName, search)))
                {
                    return true;
                }

                // Cell phone and email go through the same PersonDirectoryRules checks the printed
                // card uses, so only values a visitor could read can be found.
                if ((PersonDirectoryRules.ShowsEmail(family, person) && Contains(person.Email, search)) ||
                    (PersonDirectoryRules.ShowsPhone(family, person) && Contains(person.CellPhone, search)))
                {
                    return true;
                }
            }

            return false;
        }

        // What a logged-in member sees in the list. Name first; when the household hides names,
        // a phone number and then an email stand in so the line never goes blank for someone
        // who chose to share only those.
        private static string MemberPersonTitle(Family family, Person person)
        {
            if (family.IncludeNameInDirectory)
            {
                string name = FormatPersonName(person);
                if (!string.IsNullOrWhiteSpace(name))
                {
                    return name;
                }
            }

            if (PersonDirectoryRules.ShowsPhone(family, person) && !string.IsNullOrWhiteSpace(person.CellPhone))
            {
                return person.CellPhone.Trim();
            }

            if (PersonDirectoryRules.ShowsEmail(family, person) && !string.IsNullOrWhiteSpace(person.Email))
            {
                return person.Email.Trim();
            }

            // Null tells ApplyFilter to leave this person out of the member list.
            return null;
        }

        /// <summary>
        /// Blank stored values never match. Callers pass a search already trimmed and not blank.
        /// </summary>
        private static bool Contains(string value, string search)
        {
            return !string.IsNullOrWhiteSpace(value) &&
                   value.Contains(search, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A family node opens household mode on its default person and shows that household's
        /// page. A person node opens person mode and shows the page of the parent household.
        /// </summary>
        private void TreeViewDirectory_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node?.Tag is DirectoryEntry selectedEntry)
            {
                ShowEntry(selectedEntry, SelectDefaultPerson(selectedEntry));
                ShowHouseholdPreviewPage(selectedEntry);
                return;
            }

            if (e.Node?.Tag is Person person)
            {
                if (e.Node.Parent?.Tag is DirectoryEntry parent)
                {
                    // The node's Tag holds a copy of the person made when the tree was built. The
                    // current copy in parent.People may hold a fetched portrait or saved choices,
                    // so it is looked up by id. If no match is found, Person's default value has
                    // PersonId 0 and the Tag copy is used instead.
                    Person selectedPerson = parent.People.FirstOrDefault(member => member.PersonId == person.PersonId);
                    ShowPersonEntry(parent, selectedPerson.PersonId != 0 ? selectedPerson : person);
                    ShowHouseholdPreviewPage(parent);
                }
            }
        }

        /// <summary>
        /// Person mode hides the two household-only switches and swaps the tooltips by key prefix.
        /// For example, the address toggle reads "ChurchDirectory_PersonAddress_ToolTip" in person
        /// mode and "ChurchDirectory_CheckBoxIncludeAddress_ToolTip" in household mode.
        /// </summary>
        private void ShowPanelMode(bool person)
        {
            _editingPerson = person;
            CheckBoxIncludeFamily.Visible = !person;
            CheckBoxIncludeName.Visible = !person;
            string prefix = person ? "ChurchDirectory_Person" : "ChurchDirectory_CheckBoxInclude";
            LorleVelToolTips.Set(CheckBoxIncludeAddress, prefix + "Address_ToolTip", replace: true);
            LorleVelToolTips.Set(CheckBoxIncludePhone, prefix + "Phone_ToolTip", replace: true);
            LorleVelToolTips.Set(CheckBoxIncludeEmail, prefix + "Email_ToolTip", replace: true);
            LorleVelToolTips.Set(CheckBoxIncludePicture, prefix + "Picture_ToolTip", replace: true);
            LorleVelToolTips.Set(ButtonChangePicture,
                person ? "ChurchDirectory_PersonChangePicture_ToolTip" : "ChurchDirectory_ButtonChangePicture_ToolTip", replace: true);
        }

        /// <summary>
        /// Person mode has four switches, each mirroring the person's own flag. The household-level
        /// switches stay hidden, as ShowPanelMode set them.
        /// </summary>
        private void ShowPersonEntry(DirectoryEntry entry, Person person)
        {
            _selectedEntry = entry;
            _selectedPerson = person;
            ShowPanelMode(true);
            // Guarded so that setting the four toggles is not taken as the user changing them.
            _loadingSelection = true;
            ShowDirectoryChoice(CheckBoxIncludeAddress, person.ShowAddressInDirectory);
            ShowDirectoryChoice(CheckBoxIncludePhone, person.ShowPhoneInDirectory);
            ShowDirectoryChoice(CheckBoxIncludeEmail, person.ShowEmailInDirectory);
            ShowDirectoryChoice(CheckBoxIncludePicture, person.ShowPictureInDirectory);
            _loadingSelection = false;
            // The text differs depending on whether the household is listed, so staff can see that
            // a person's choices will not print for an unlisted household.
            LabelEditingFamily.Text = string.Format(
                CultureInfo.CurrentCulture,
                entry.Family.IsIncludedInDirectory
                    ? Strings.Get("ChurchDirectory_EditingPerson")
                    : Strings.Get("ChurchDirectory_EditingPersonNotListed"),
                PersonLabel(person));
            ShowPersonPortrait(entry, person);
        }

        /// <summary>
        /// Falls back to the unnamed label, so prompts never show an empty name.
        /// </summary>
        private static string PersonLabel(Person person)
        {
            string label = FormatPersonName(person);
            return string.IsNullOrWhiteSpace(label) ? Strings.Get("ChurchDirectory_UnnamedFamily") : label;
        }

        /// <summary>
        /// The person-mode portrait. The placeholder shows at once, the portrait is read once if
        /// needed, and then the picture or the placeholder stays.
        /// </summary>
        private async void ShowPersonPortrait(DirectoryEntry entry, Person person)
        {
            int generation = ++_portraitGeneration;
            // The member kiosk shows what the household agreed to share. A hidden photo stays
            // hidden in the panel even though its bytes are already in the snapshot.
            bool allowed = !_memberView || PersonDirectoryRules.ShowsPicture(entry.Family, person);
            // A null Portrait means it was never read. RememberPortrait stores an empty array when
            // nothing comes back, so a person without a photo is read only once.
            if (allowed && person.Portrait == null && person.PersonId > 0)
            {
                SetPortraitImage(EntryPlaceholder(entry, person), ownsImage: false);
                byte[] portrait;
                try
                {
                    portrait = await Task.Run(() => PeopleDatabase.Instance.GetPersonPortrait(person.PersonId)).ConfigureAwait(true);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning(
                        $"Church directory: the portrait for person ID {person.PersonId} could " +
                        "not be read, so the placeholder shows.", ex);
                    portrait = null;
                }

                // Stale results are dropped: another selection has since asked for its own
                // portrait.
                if (IsDisposed || generation != _portraitGeneration)
                {
                    return;
                }

                // The fetched bytes are written into the entry and the updated copy is used here.
                // If the id is not found, the local copy stays.
                person = RememberPortrait(entry, person.PersonId, portrait ?? Array.Empty<byte>()) ?? person;
            }

            // Even in the staff view, a portrait shows only when the person's own picture choice
            // is on. Missing or undecodable bytes give null, and the placeholder follows.
            Image image = allowed && person.ShowPictureInDirectory ? ImageFromBytes(person.Portrait) : null;
            if (image != null)
            {
                SetPortraitImage(image, ownsImage: true);
                return;
            }

            SetPortraitImage(EntryPlaceholder(entry, person), ownsImage: false);
        }

        /// <summary>
        /// Returns the head of household when that person is in the list, otherwise the first
        /// person in PersonSortKey order, and null when the household has no listable people.
        /// </summary>
        private static Person? SelectDefaultPerson(DirectoryEntry entry)
        {
            if (entry.People.Count == 0)
            {
                return null;
            }

            if (entry.Family.HeadOfHouseholdPersonId.HasValue)
            {
                Person headPerson = entry.People.FirstOrDefault(person => person.PersonId == entry.Family.HeadOfHouseholdPersonId.Value);
                // FirstOrDefault on the Person value type gives PersonId 0 when the head is not
                // among the listable people, which sends control to the fallback.
                if (headPerson.PersonId != 0)
                {
                    return headPerson;
                }
            }

            return entry.People[0];
        }

        /// <summary>
        /// Household mode: all six switches mirror the family record, and the label names the
        /// household and whether it is listed.
        /// </summary>
        private void ShowEntry(DirectoryEntry entry, Person? person)
        {
            _selectedEntry = entry;
            _selectedPerson = person;
            Family family = entry.Family;

            ShowPanelMode(false);
            _loadingSelection = true;
            ShowDirectoryChoice(CheckBoxIncludeFamily, family.IsIncludedInDirectory);
            ShowDirectoryChoice(CheckBoxIncludeName, family.IncludeNameInDirectory);
            ShowDirectoryChoice(CheckBoxIncludeAddress, family.IncludeAddressInDirectory);
            ShowDirectoryChoice(CheckBoxIncludePhone, family.IncludePhoneInDirectory);
            ShowDirectoryChoice(CheckBoxIncludeEmail, family.IncludeEmailInDirectory);
            ShowDirectoryChoice(CheckBoxIncludePicture, family.IncludePictureInDirectory);
            _loadingSelection = false;

            string familyLabel = string.IsNullOrWhiteSpace(family.FamilyName)
                ? Strings.Get("ChurchDirectory_UnnamedFamily")
                : family.FamilyName;

            LabelEditingFamily.Text = string.Format(
                CultureInfo.CurrentCulture,
                family.IsIncludedInDirectory
                    ? Strings.Get("ChurchDirectory_EditingListed")
                    : Strings.Get("ChurchDirectory_EditingNotListed"),
                familyLabel);

            // In the member view, when the household hides its picture, the portrait generation is
            // raised so any fetch still running is discarded, and only the household placeholder
            // shows.
            if (_memberView && !family.IncludePictureInDirectory)
            {
                _portraitGeneration++;
                SetPortraitImage(EntryPlaceholder(entry, null), ownsImage: false);
            }
            else
            {
                ShowPortrait(entry, person);
            }
        }

        /// <summary>
        /// Checking a person also checks its household, because GetCheckedFamilyIds works per
        /// household. Unchecking a person leaves the household as it was.
        /// </summary>
        private void TreeViewDirectory_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (_rebuildingTree || e.Node == null)
            {
                return;
            }

            // Setting the parent's Checked raises AfterCheck again. The flag makes that nested
            // call return at once.
            _rebuildingTree = true;
            try
            {
                if (e.Node.Tag is Person && e.Node.Parent != null && e.Node.Checked)
                {
                    e.Node.Parent.Checked = true;
                }
            }
            finally
            {
                _rebuildingTree = false;
            }

            // Rebuilt after every check, so the Checked families scope updates at once.
            RefreshDirectoryPreview();
        }

        private void ComboBoxDirectoryScope_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshDirectoryPreview();
        }

        /// <summary>
        /// A household counts as checked when its own node or any of its person nodes is checked.
        /// Only households that are in the tree now can be counted.
        /// </summary>
        private HashSet<int> GetCheckedFamilyIds()
        {
            HashSet<int> ids = new HashSet<int>();

            foreach (TreeNode familyNode in TreeViewDirectory.Nodes)
            {
                bool childChecked = false;
                foreach (TreeNode personNode in familyNode.Nodes)
                {
                    if (personNode.Checked)
                    {
                        childChecked = true;
                        break;
                    }
                }

                if (!familyNode.Checked && !childChecked)
                {
                    continue;
                }

                if (familyNode.Tag is DirectoryEntry entry)
                {
                    ids.Add(entry.Family.FamilyId);
                }
            }

            return ids;
        }

        /// <summary>
        /// The households a printed book or preview covers: listed households, narrowed by the
        /// scope combo, with unconfirmed people removed, sorted by name and then by id.
        /// </summary>
        private List<DirectoryEntry> GetScopedListedEntries()
        {
            IEnumerable<DirectoryEntry> scoped = _entries.Where(entry => entry.Family.IsIncludedInDirectory);

            int scope = ComboBoxDirectoryScope.SelectedIndex;
            // Scope 2 is Checked families and scope 1 is Matching search. Any other index,
            // including -1 when nothing is selected, covers all listed households.
            if (scope == 2)
            {
                HashSet<int> checkedIds = GetCheckedFamilyIds();
                scoped = scoped.Where(entry => checkedIds.Contains(entry.Family.FamilyId));
            }
            else if (scope == 1)
            {
                string search = (TextBoxSearch.Text ?? string.Empty).Trim();
                if (!string.IsNullOrWhiteSpace(search))
                {
                    // The staff matcher is used here even in the member view.
                    scoped = scoped.Where(entry => EntryMatchesSearch(entry, search));
                }
            }

            // WithoutUnconfirmed can return null for a household with no confirmed people, so
            // those households are dropped. Names compare without regard to case, with FamilyId
            // breaking ties: "smith" with id 4 comes before "Smith" with id 9.
            return scoped
                .Select(WithoutUnconfirmed)
                .Where(entry => entry != null)
                .OrderBy(FamilySortKey, StringComparer.OrdinalIgnoreCase)
                .ThenBy(entry => entry.Family.FamilyId)
                .ToList();
        }

        /// <summary>
        /// A blank name sorts as "Household", among the H names, instead of at the top.
        /// </summary>
        private static string FamilySortKey(DirectoryEntry entry)
        {
            string name = (entry.Family.FamilyName ?? string.Empty).Trim();
            return string.IsNullOrEmpty(name) ? "Household" : name;
        }

        /// <summary>
        /// Rebuilds the preview from the start of the book, or from the selected household's page
        /// when that household is in scope. It also leaves the change packet.
        /// </summary>
        private void RefreshDirectoryPreview()
        {
            _showingDelta = false;
            _pdfPageIndex = 0;

            // Start the preview on the household that is being worked on, so a rebuild
            // (toggling a choice, changing the scope) does not drop back to page one.
            if (_selectedEntry is DirectoryEntry selected)
            {
                List<DirectoryEntry> households = GetScopedListedEntries();
                int index = households.FindIndex(entry => entry.Family.FamilyId == selected.Family.FamilyId);
                if (index >= 0)
                {
                    // The phone-list pages are counted from the same scoped households, because
                    // when the list sits after the cover every household page moves back by that
                    // many pages.
                    int phonePages = ChurchDirectoryPhoneList.PageCount(PhoneListEntriesFor(households), PhoneListIncluded);
                    _pdfPageIndex = ChurchDirectoryBook.PreviewPageOfHousehold(index, phonePages, PhoneListAfterCover);
                }
            }

            StartPreviewRender();
        }

        /// <summary>
        /// Moves the preview to the chosen household's page. A household outside the current scope
        /// leaves the preview as it is.
        /// </summary>
        private void ShowHouseholdPreviewPage(DirectoryEntry entry)
        {
            if (_rebuildingTree || PictureBoxDirectoryPdf == null || entry == null)
            {
                return;
            }

            // Choosing a household on the left shows its page on the right, also when the
            // change packet was on screen.
            bool leavingDelta = _showingDelta;
            List<DirectoryEntry> households = GetScopedListedEntries();
            int index = households.FindIndex(listed => listed.Family.FamilyId == entry.Family.FamilyId);
            if (index < 0)
            {
                return;
            }

            int phonePages = ChurchDirectoryPhoneList.PageCount(PhoneListEntriesFor(households), PhoneListIncluded);
            int page = ChurchDirectoryBook.PreviewPageOfHousehold(index, phonePages, PhoneListAfterCover);
            // The page is already on screen and built, so no new render is needed. Leaving the
            // change packet always renders, even if the index happens to match.
            if (!leavingDelta && page == _pdfPageIndex && _pdfPageCount > 0)
            {
                return;
            }

            _showingDelta = false;
            _pdfPageIndex = page;
            StartPreviewRender();
        }

        // Previewing a PDF reads the database and only then draws, so it never runs on the UI
        // thread. A generation counter keeps a slow build from showing older work after the
        // selection changed again.
        private void StartPreviewRender()
        {
            if (PictureBoxDirectoryPdf == null)
            {
                return;
            }

            // The index, the household list and the scope text are read here on the UI thread,
            // because GetScopedListedEntries reads controls that the worker must not touch.
            int generation = ++_previewGeneration;
            int index = _pdfPageIndex;
            List<DirectoryEntry> published = GetScopedListedEntries();
            string scope = GetScopeDescription();
            _ = RenderPreviewAsync(generation, index, published, scope);
        }

        private async Task RenderPreviewAsync(int generation, int index, List<DirectoryEntry> published, string scope)
        {
            // This part runs on the UI thread up to the await. It decides which part of the book
            // the requested page is, using the same counts the full book uses.
            int households = published.Count;
            List<PhoneListEntry> phoneList = PhoneListEntriesFor(published);
            bool afterCover = PhoneListAfterCover;
            int phonePages = ChurchDirectoryPhoneList.PageCount(phoneList, PhoneListIncluded);
            int count = ChurchDirectoryBook.PreviewPageCount(households, phonePages);
            // The index is clamped into the book. With 5 pages and index 7 it becomes 4. With 0
            // pages Math.Min gives -1 and Math.Max brings it back to 0.
            index = Math.Max(0, Math.Min(index, count - 1));
            DirectoryPreviewPart part = ChurchDirectoryBook.PreviewPartOf(index, households, phonePages, afterCover);
            int householdIndex = ChurchDirectoryBook.HouseholdOfPreviewPage(index, households, phonePages, afterCover);
            // A household is passed only for a household page whose index is in range. The cover,
            // phone-list and ending pages get null.
            DirectoryEntry page = part == DirectoryPreviewPart.Household && householdIndex >= 0 && householdIndex < households
                ? published[householdIndex]
                : null;
            // The worker gets its own copy of the household, so the photos it reads go into that
            // copy and never into the People list the window reads and changes meanwhile.
            if (page != null)
            {
                page = new DirectoryEntry { Family = page.Family, HouseholdPicture = page.HouseholdPicture, IncludeHouseholdPicture = page.IncludeHouseholdPicture };
                page.People.AddRange(published[householdIndex].People);
            }

            // A phone-list page passes no household at all, so the picture is of the phone list
            // and not of whichever household happened to be selected last.
            int phonePage = ChurchDirectoryBook.PhoneListPageOf(index, households, phonePages, afterCover);

            try
            {
                // Only the page that is on screen is built, and it is built by itself: the
                // cover, one household, a phone-list page, or the ending. The picture is the
                // same as that part of the printed book.
                byte[] bytes = await Task.Run(() => BuildDirectoryPreviewSheet(part, page, scope, phoneList, phonePage)).ConfigureAwait(true);

                // A newer render or the change packet took over while this one was building, so
                // its bytes are dropped.
                if (IsDisposed || generation != _previewGeneration)
                {
                    return;
                }

                // The counts that belong to this page are committed together. UpdatePdfPageLabel
                // reads them later to name the part of the book.
                _directoryPdfBytes = bytes;
                _previewHouseholdCount = households;
                _previewPhoneListPages = phonePages;
                _previewPhoneListAfterCover = afterCover;
                _pdfPageCount = count;
                _pdfPageIndex = index;
                _previewIsSingleSheet = true;

                RenderPdfPreviewPage();
            }
            catch (Exception ex)
            {
                // A failed build of a page nobody is waiting for any more is ignored. For the
                // current page, the preview goes blank and the label says it is unavailable.
                if (IsDisposed || generation != _previewGeneration)
                {
                    return;
                }

                SimpleFileLogger.LogWarning(
                    $"Church directory: preview page {index + 1} of {count} could not be built, " +
                    "so the preview is blank. Print and Email still build the full PDF.", ex);
                _directoryPdfBytes = null;
                _pdfPageCount = 0;
                _previewIsSingleSheet = false;
                ClearPdfPreviewImage();
                if (LabelPdfPage != null)
                {
                    LabelPdfPage.Text = ChurchDirectoryBook.PreviewUnavailable(PreviewLanguage());
                }
            }
        }

        /// <summary>
        /// In the change packet the previous page is already in the held bytes and is drawn
        /// directly. In book mode only the new sheet is built.
        /// </summary>
        private void ButtonPdfPrevious_Click(object sender, EventArgs e)
        {
            if (_pdfPageIndex <= 0)
            {
                return;
            }

            _pdfPageIndex--;
            if (_showingDelta)
            {
                RenderPdfPreviewPage();
            }
            else
            {
                StartPreviewRender();
            }
        }

        /// <summary>
        /// Stops on the last page. With _pdfPageCount 0 the check already fails at index 0, so Next
        /// does nothing.
        /// </summary>
        private void ButtonPdfNext_Click(object sender, EventArgs e)
        {
            if (_pdfPageIndex + 1 >= _pdfPageCount)
            {
                return;
            }

            _pdfPageIndex++;
            if (_showingDelta)
            {
                RenderPdfPreviewPage();
            }
            else
            {
                StartPreviewRender();
            }
        }

        /// <summary>
        /// A double-click opens the whole PDF in the reader. The change packet is already built and
        /// opens as it is. Otherwise the full book for the current scope is built on a worker while
        /// the panel is disabled.
        /// </summary>
        private async void PictureBoxDirectoryPdf_DoubleClick(object sender, EventArgs e)
        {
            // The change packet is already built, so it opens as it is.
            if (_showingDelta && _directoryPdfBytes != null && _directoryPdfBytes.Length > 0)
            {
                try
                {
                    // A clone, so the file written from it does not share the array the preview
                    // goes on using.
                    OpenPreviewPdf((byte[])_directoryPdfBytes.Clone());
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Failed to open church directory PDF", ex);
                    PrineZoMain.Instance.PromptForResponse(
                        "Directory PDF",
                        "The directory PDF could not be opened.",
                        "Continue");
                }

                return;
            }

            // The scope is read before the panel is disabled and the worker starts.
            List<DirectoryEntry> published = GetScopedListedEntries();
            string scope = GetScopeDescription();
            SetDirectoryLoading(true);
            try
            {
                byte[] bytes = await Task.Run(() => BuildDirectoryPdfBytes(published, scope)).ConfigureAwait(true);

                // A build that comes back empty or finishes after the form is gone opens nothing.
                if (IsDisposed || bytes == null || bytes.Length == 0)
                {
                    return;
                }

                OpenPreviewPdf(bytes);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to open church directory PDF", ex);
                PrineZoMain.Instance.PromptForResponse(
                    "Directory PDF",
                    "The directory PDF could not be opened.",
                    "Continue");
            }
            finally
            {
                if (!IsDisposed)
                {
                    SetDirectoryLoading(false);
                }
            }
        }

        /// <summary>
        /// Draws the current page of _directoryPdfBytes into the preview box and updates the page
        /// label and the buttons. It never builds anything itself.
        /// </summary>
        private void RenderPdfPreviewPage()
        {
            if (_directoryPdfBytes == null || _directoryPdfBytes.Length == 0)
            {
                _pdfPageCount = 0;
                ClearPdfPreviewImage();
                UpdatePdfPageLabel();
                return;
            }

            try
            {
                // The single-sheet preview holds only the page on screen, so the book's page
                // count and the page asked for are kept rather than taken from the sheet.
                int keptTotal = _pdfPageCount;
                int keptIndex = _pdfPageIndex;

                using MemoryStream stream = new MemoryStream(_directoryPdfBytes.ToArray());
                using PdfiumViewer.PdfDocument document = PdfiumViewer.PdfDocument.Load(stream);
                // A PDF with no pages is treated like no PDF: the count goes to 0, the picture is
                // cleared and the buttons are disabled.
                if (document.PageCount <= 0)
                {
                    _pdfPageCount = 0;
                    ClearPdfPreviewImage();
                    UpdatePdfPageLabel();
                    return;
                }

                // A single sheet is always page 0 of its own PDF. The change packet uses the kept
                // index, clamped to the document.
                int renderIndex = _previewIsSingleSheet ? 0 : keptIndex;
                if (renderIndex < 0)
                {
                    renderIndex = 0;
                }

                if (renderIndex >= document.PageCount)
                {
                    renderIndex = document.PageCount - 1;
                }

                // For the change packet, the document decides the count and the clamped index.
                // With a 7-page packet and index 9, the index becomes 6 and the count 7.
                if (!_previewIsSingleSheet)
                {
                    _pdfPageCount = document.PageCount;
                    _pdfPageIndex = renderIndex;
                }
                else
                {
                    _pdfPageCount = keptTotal;
                    _pdfPageIndex = keptIndex;
                }

                // 850 by 1100 pixels keeps the 8.5 by 11 proportion of a letter sheet.
                Image page = document.Render(renderIndex, 850, 1100, 96f, 96f, PdfRenderFlags.Annotations);
                if (page == null)
                {
                    ClearPdfPreviewImage();
                    UpdatePdfPageLabel();
                    return;
                }

                SetPdfPreviewImage(page);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Church directory: the preview page could not be drawn, so the preview is blank.", ex);
                ClearPdfPreviewImage();
                if (LabelPdfPage != null)
                {
                    LabelPdfPage.Text = ChurchDirectoryBook.PreviewUnavailable(PreviewLanguage());
                }

                return;
            }

            UpdatePdfPageLabel();
        }

        /// <summary>
        /// The label and both buttons follow the page index and count. With _pdfPageCount 0 both
        /// buttons are disabled.
        /// </summary>
        private void UpdatePdfPageLabel()
        {
            if (LabelPdfPage != null)
            {
                string language = PreviewLanguage();
                if (_showingDelta)
                {
                    // The change packet gets a plain page-of-pages line. Book pages also name
                    // their part, worked out from the counts the last render kept.
                    LabelPdfPage.Text = _pdfPageCount == 0
                        ? ChurchDirectoryBook.PreviewNoPdf(language)
                        : ChurchDirectoryBook.PhoneListPageLine(language, _pdfPageIndex + 1, _pdfPageCount);
                }
                else
                {
                    LabelPdfPage.Text = _pdfPageCount == 0
                        ? ChurchDirectoryBook.PreviewNoPdf(language)
                        : ChurchDirectoryBook.PreviewPageLabel(
                            language,
                            _pdfPageIndex + 1,
                            _pdfPageCount,
                            ChurchDirectoryBook.PreviewPartOf(_pdfPageIndex, _previewHouseholdCount, _previewPhoneListPages, _previewPhoneListAfterCover));
                }
            }

            if (ButtonPdfPrevious != null)
            {
                ButtonPdfPrevious.Enabled = _pdfPageIndex > 0;
            }

            if (ButtonPdfNext != null)
            {
                ButtonPdfNext.Enabled = _pdfPageIndex + 1 < _pdfPageCount;
            }
        }

        // The preview shares the printed book's language.
        private static string PreviewLanguage()
        {
            return ChurchDirectoryBook.LanguageOf(CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// The new image is assigned and painted before the old one is disposed, so the box never
        /// holds a disposed image.
        /// </summary>
        private void SetPdfPreviewImage(Image image)
        {
            Image previousImage = PictureBoxDirectoryPdf.Image;
            PictureBoxDirectoryPdf.Image = image;
            PictureBoxDirectoryPdf.Refresh();
            previousImage?.Dispose();
        }

        private void ClearPdfPreviewImage()
        {
            if (PictureBoxDirectoryPdf == null)
            {
                return;
            }

            Image previousImage = PictureBoxDirectoryPdf.Image;
            PictureBoxDirectoryPdf.Image = null;
            previousImage?.Dispose();
        }

        /// <summary>
        /// These English texts are also compared by BuildEmptyPreviewMessage, so the two must stay
        /// exactly the same.
        /// </summary>
        private string GetScopeDescription()
        {
            string description;

            switch (ComboBoxDirectoryScope.SelectedIndex)
            {
                case 1:
                    description = "Matching search";
                    break;
                case 2:
                    description = "Checked families";
                    break;
                default:
                    description = "All listed families";
                    break;
            }

            return description;
        }

        private static string GetHouseholdTitle(DirectoryEntry entry)
        {
            // The same household title is used on screen, in the preview, and in the PDF.
            return ChurchDirectorySheet.Title(entry.Family.FamilyName);
        }

        /// <summary>
        /// Keyed on the scope text from GetScopeDescription. The same text goes to email and print
        /// prompts and onto the empty letter sheet.
        /// </summary>
        private static string BuildEmptyPreviewMessage(string scopeDescription)
        {
            if (string.Equals(scopeDescription, "Checked families", StringComparison.Ordinal))
            {
                return "No checked families are listed in the directory. Check household boxes in the list, and make sure those families are opted in.";
            }

            if (string.Equals(scopeDescription, "Matching search", StringComparison.Ordinal))
            {
                return "No listed families match the current search.";
            }

            return "No families have opted into the directory yet. Select a household, check List this family, then Save.";
        }

        /// <summary>
        /// Drops the selection, returns to household mode, and turns every switch off under the
        /// loading guard, so no handler reacts.
        /// </summary>
        private void ClearDetails()
        {
            _selectedEntry = null;
            _selectedPerson = null;
            ShowPanelMode(false);
            LabelEditingFamily.Text = Strings.ChurchDirectory_LabelEditingFamily_Text;
            _loadingSelection = true;
            ShowDirectoryChoice(CheckBoxIncludeFamily, false);
            ShowDirectoryChoice(CheckBoxIncludeName, false);
            ShowDirectoryChoice(CheckBoxIncludeAddress, false);
            ShowDirectoryChoice(CheckBoxIncludePhone, false);
            ShowDirectoryChoice(CheckBoxIncludeEmail, false);
            ShowDirectoryChoice(CheckBoxIncludePicture, false);
            _loadingSelection = false;
            // The placeholder is marked not owned, so SetPortraitImage never disposes it.
            SetPortraitImage(PersonPlaceholder.For((string)null), ownsImage: false);
        }

        /// <summary>
        /// The household-mode portrait: it paints what is already in memory, reads the household
        /// picture and then a single member's portrait if the plan says they are missing, and
        /// paints again.
        /// </summary>
        private async void ShowPortrait(DirectoryEntry entry, Person? person)
        {
            int generation = ++_portraitGeneration;
            int familyId = entry.Family.FamilyId;

            // Paint what is already in memory first, then fetch the household picture, or the
            // only member's portrait, when it is still missing.
            PaintPortrait(entry, person);

            // The generation check after each await drops the result if another selection has
            // asked for a portrait meanwhile.
            if (DirectoryPhotoPlan.PanelNeedsHousehold(entry.HouseholdPicture) && familyId > 0)
            {
                FamilyDatabase.HouseholdPicture picture;
                try
                {
                    picture = await Task.Run(
                        () => FamilyDatabase.Instance.GetHouseholdPicture(familyId)).ConfigureAwait(true);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning(
                        $"Church directory: the household picture for family ID {familyId} could " +
                        "not be read, so the placeholder shows.", ex);
                    picture = null;
                }

                if (IsDisposed || generation != _portraitGeneration)
                {
                    return;
                }

                // Stored even when the read found nothing, as an empty array, together with
                // whether the household allows the picture in the directory. Later paints and
                // sheets then read it from the entry.
                entry.HouseholdPicture = picture?.Image ?? Array.Empty<byte>();
                entry.IncludeHouseholdPicture = picture is { IncludeInDirectory: true };
            }

            // 0 when the household has more than one person. A single member's portrait is
            // considered only for a one-person household.
            int onlyPersonId = entry.People.Count == 1 ? entry.People[0].PersonId : 0;
            if (DirectoryPhotoPlan.PanelNeedsPersonPortrait(
                entry.IncludeHouseholdPicture,
                entry.HouseholdPicture,
                entry.People.Count == 1 ? PersonDirectoryRules.Portrait(entry.People[0]) : Array.Empty<byte>(),
                onlyPersonId))
            {
                byte[] portrait;
                try
                {
                    portrait = await Task.Run(() => PeopleDatabase.Instance.GetPersonPortrait(onlyPersonId)).ConfigureAwait(true);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning(
                        $"Church directory: the portrait for person ID {onlyPersonId} could " +
                        "not be read, so the placeholder shows.", ex);
                    portrait = null;
                }

                if (IsDisposed || generation != _portraitGeneration)
                {
                    return;
                }

                // Written back into the entry, so the sheet builder and later clicks reuse it.
                RememberPortrait(entry, onlyPersonId, portrait ?? Array.Empty<byte>());
            }

            // The final paint shows the household picture or the only member's portrait, or else
            // the household placeholder.
            PaintPortrait(entry, _selectedPerson);
        }

        private static Image EntryPlaceholder(DirectoryEntry entry, Person? person)
        {
            // One person gets a placeholder chosen by gender and birth date. Otherwise the
            // household placeholder is built from every member's pair, and a null entry gives an
            // empty list.
            if (person.HasValue)
            {
                return PersonPlaceholder.For(person.Value.Gender, person.Value.BirthDate);
            }

            List<(string, DateTime?)> members = new List<(string, DateTime?)>();
            if (entry?.People != null)
            {
                foreach (Person member in entry.People)
                {
                    members.Add((member.Gender, member.BirthDate));
                }
            }

            return PersonPlaceholder.ForHousehold(members);
        }

        private void PaintPortrait(DirectoryEntry entry, Person? person)
        {
            // The household's picture, or the only member's portrait, shows in the panel;
            // otherwise the household placeholder does.
            Image image = ImageFromBytes(EntryPicture(entry));
            if (image != null)
            {
                SetPortraitImage(image, ownsImage: true);
                return;
            }

            SetPortraitImage(EntryPlaceholder(entry, null), ownsImage: false);
        }

        // What the window shows: the same photo selection the pages print.
        private static byte[] EntryPicture(DirectoryEntry entry)
        {
            return ChurchDirectorySheet.HouseholdPicture(
                entry.IncludeHouseholdPicture,
                entry.HouseholdPicture,
                entry.People.Count,
                entry.People.Count == 1 ? PersonDirectoryRules.Portrait(entry.People[0]) : null);
        }

        // The tree's people come from a snapshot taken while the window opened, so portraits
        // fetched afterwards have to be written back: without this each click fetched the
        // same picture again and nothing was ever reused.
        private Person? RememberPortrait(DirectoryEntry entry, int personId, byte[] portrait)
        {
            // Person is a value type, so the copy is changed and then stored back at index i. If
            // the same person is selected, the selection gets the updated copy too. When no person
            // has this id, the current selection is returned as it is.
            for (int i = 0; i < entry.People.Count; i++)
            {
                if (entry.People[i].PersonId != personId)
                {
                    continue;
                }

                Person person = entry.People[i];
                person.Portrait = portrait;
                entry.People[i] = person;

                if (_selectedPerson?.PersonId == personId)
                {
                    _selectedPerson = person;
                }

                return person;
            }

            return _selectedPerson;
        }

        /// <summary>
        /// The Tag marks whether the current image was made here and may be disposed. Placeholders,
        /// passed with ownsImage false, are never disposed. The reference check keeps the image
        /// just assigned from being disposed when the same one is passed again.
        /// </summary>
        private void SetPortraitImage(Image image, bool ownsImage)
        {
            Image previousImage = PictureBoxImage.Image;
            bool previousOwned = string.Equals(PictureBoxImage.Tag as string, "owned", StringComparison.Ordinal);

            PictureBoxImage.Image = image;
            PictureBoxImage.Tag = ownsImage ? "owned" : null;

            if (previousOwned && previousImage != null && !ReferenceEquals(previousImage, image))
            {
                previousImage.Dispose();
            }
        }

        /// <summary>
        /// Image.FromStream needs its stream for the life of the image. Copying into a new Bitmap
        /// lets the stream close here. Any decode failure returns null, and callers show a
        /// placeholder.
        /// </summary>
        private static Image ImageFromBytes(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }

            try
            {
                using MemoryStream stream = new MemoryStream(bytes);
                using Image imageRef = Image.FromStream(stream);
                return new Bitmap(imageRef);
            }
            catch
            {
                return null;
            }
        }

        private static string FormatAddress(Family family)
        {
            List<string> parts = new List<string>();

            if (!string.IsNullOrWhiteSpace(family.Address))
            {
                parts.Add(family.Address);
            }

            if (!string.IsNullOrWhiteSpace(family.ApartmentNumber))
            {
                parts.Add("Apt " + family.ApartmentNumber);
            }

            string cityState = string.Join(" ", new[] { family.City, family.State, family.Zip }
                .Where(value => !string.IsNullOrWhiteSpace(value)));

            if (!string.IsNullOrWhiteSpace(cityState))
            {
                parts.Add(cityState);
            }

            return parts.Count == 0 ? "No address on file" : string.Join(", ", parts);
        }

        /// <summary>
        /// A preferred name replaces the first name. Preferred "Bill", first "William", last "Ray"
        /// gives "Bill Ray". Trim removes the space left by a blank part.
        /// </summary>
        private static string FormatPersonName(Person person)
        {
            if (!string.IsNullOrWhiteSpace(person.PreferredName))
            {
                return $"{person.PreferredName} {person.LastName}".Trim();
            }

            return $"{person.FirstName} {person.LastName}".Trim();
        }

        /// <summary>
        /// Role comes first in the key, so people group by role before the names sort.
        /// </summary>
        private static string PersonSortKey(Person person)
        {
            return $"{person.FamilyRole}|{person.LastName}|{person.FirstName}";
        }

        private void TextBoxSearch_TextChanged(object sender, EventArgs e)
        {
            // Every keystroke rebuilds the tree, the status and the preview.
            ApplyFilter();
        }

        private void CheckBoxListedOnly_CheckedChanged(object sender, EventArgs e)
        {
            ApplyFilter();
        }

        /// <summary>
        /// Setting Checked raises CheckedChanged. Callers that mirror stored values set
        /// _loadingSelection around these calls.
        /// </summary>
        private static void ShowDirectoryChoice(CheckBox choice, bool selected)
        {
            choice.Checked = selected;
        }

        /// <summary>
        /// Only List this family being switched on matters here. If Name, Address, Phone and Email
        /// are all off, Name is switched on so a listed household always shows something. Picture
        /// does not count. The nested call for Name returns at once because its sender is not the
        /// family switch.
        /// </summary>
        private void DirectoryChoice_CheckedChanged(object sender, EventArgs e)
        {
            if (_loadingSelection || sender != CheckBoxIncludeFamily)
            {
                return;
            }

            if (CheckBoxIncludeFamily.Checked &&
                !CheckBoxIncludeName.Checked &&
                !CheckBoxIncludeAddress.Checked &&
                !CheckBoxIncludePhone.Checked &&
                !CheckBoxIncludeEmail.Checked)
            {
                ShowDirectoryChoice(CheckBoxIncludeName, true);
            }
        }

        /// <summary>
        /// In person mode the photo goes on the person. Otherwise the household photo is replaced,
        /// which needs a saved household, one with FamilyId above 0.
        /// </summary>
        private void TakePicture()
        {
            if (_editingPerson && _selectedEntry != null && _selectedPerson.HasValue && _selectedPerson.Value.PersonId > 0)
            {
                TakePersonPicture(_selectedEntry, _selectedPerson.Value);
                return;
            }

            if (_selectedEntry == null || _selectedEntry.Family.FamilyId <= 0)
            {
                PrineZoMain.Instance.PromptForResponse("Directory Photo", "Select a family before Change Picture.", "Continue");
                return;
            }

            // The capture form is told how many people the household has.
            Image image = FormTakePicture.Instance.ShowForCapture(
                this,
                CameraPhotoContext.Household(_selectedEntry.People.Count));
            if (image == null)
            {
                return;
            }

            // A failed conversion gives null and ends the method quietly.
            byte[] bytes = FamilyDatabase.Instance.ImageToByteArray(image);
            if (bytes == null)
            {
                return;
            }

            int familyId = _selectedEntry.Family.FamilyId;
            // The picture is saved before any in-memory state changes, so a failed save leaves the
            // window as it was.
            if (!FamilyDatabase.Instance.SaveHouseholdPicture(familyId, bytes, "image/jpeg", true))
            {
                PrineZoMain.Instance.PromptForResponse("Directory Photo", "The picture was captured but could not be saved to the database.", "Continue");
                return;
            }

            // The household's own picture switch is turned on in memory and on the toggle.
            // UpdateFamily is not called here; Save writes the family record with this switch.
            Family family = _selectedEntry.Family;
            family.IncludePictureInDirectory = true;
            _selectedEntry.Family = family;
            _selectedEntry.HouseholdPicture = bytes;
            _selectedEntry.IncludeHouseholdPicture = true;
            // This is the Picture toggle, so DirectoryChoice_CheckedChanged returns without acting
            // even though no loading guard is set.
            ShowDirectoryChoice(CheckBoxIncludePicture, true);

            ShowPortrait(_selectedEntry, _selectedPerson);
            RefreshDirectoryPreview();
        }

        /// <summary>
        /// Saves the person's new portrait and turns on that person's picture choice. Both writes
        /// must succeed before the window shows the new photo.
        /// </summary>
        private void TakePersonPicture(DirectoryEntry entry, Person person)
        {
            Image image = FormTakePicture.Instance.ShowForCapture(this, CameraPhotoContext.Person());
            if (image == null)
            {
                return;
            }

            byte[] bytes = FamilyDatabase.Instance.ImageToByteArray(image);
            if (bytes == null)
            {
                return;
            }

            // Putting a photo in is itself the consent to show it.
            PersonDirectoryChoice choice = ChoiceOf(person);
            // The other three choices keep their stored values. Only the picture choice changes.
            choice.ShowPicture = true;
            if (!PeopleDatabase.Instance.UpdatePersonPortrait(person.PersonId, bytes) ||
                !PeopleDatabase.Instance.SaveDirectoryChoice(person.PersonId, choice))
            {
                SimpleFileLogger.LogWarning(
                    $"Church directory: the picture for person ID {person.PersonId} was " +
                    "captured but could not be saved.");
                PrineZoMain.Instance.PromptForResponse(
                    "Directory Photo",
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.Get("ChurchDirectory_PersonPictureNotSaved"),
                        PersonLabel(person)),
                    "Continue");
                return;
            }

            // RememberPortrait stores the bytes in the list, then the picture flag is set on that
            // copy and written back again with ReplacePerson.
            Person updated = RememberPortrait(entry, person.PersonId, bytes) ?? person;
            updated.ShowPictureInDirectory = true;
            ReplacePerson(entry, updated);
            _selectedPerson = updated;

            // Guarded, so mirroring the new picture choice is not taken as a user click.
            _loadingSelection = true;
            ShowDirectoryChoice(CheckBoxIncludePicture, true);
            _loadingSelection = false;

            ShowPersonPortrait(entry, updated);
            RefreshDirectoryPreview();
        }

        /// <summary>
        /// Copies the person's four stored flags, so a caller can change one and save the rest
        /// unchanged.
        /// </summary>
        private static PersonDirectoryChoice ChoiceOf(Person person)
        {
            return new PersonDirectoryChoice
            {
                ShowPicture = person.ShowPictureInDirectory,
                ShowEmail = person.ShowEmailInDirectory,
                ShowPhone = person.ShowPhoneInDirectory,
                ShowAddress = person.ShowAddressInDirectory
            };
        }

        /// <summary>
        /// Replaces the first person with the same id. A person who is not in the list is ignored.
        /// </summary>
        private static void ReplacePerson(DirectoryEntry entry, Person person)
        {
            for (int i = 0; i < entry.People.Count; i++)
            {
                if (entry.People[i].PersonId == person.PersonId)
                {
                    entry.People[i] = person;
                    return;
                }
            }
        }

        /// <summary>
        /// Saves the four person-level toggles as that person's directory choices and updates the
        /// in-memory copy to match.
        /// </summary>
        private void SavePersonEntry(DirectoryEntry entry, Person person)
        {
            PersonDirectoryChoice choice = new PersonDirectoryChoice
            {
                ShowAddress = CheckBoxIncludeAddress.Checked,
                ShowPhone = CheckBoxIncludePhone.Checked,
                ShowEmail = CheckBoxIncludeEmail.Checked,
                ShowPicture = CheckBoxIncludePicture.Checked
            };

            if (!PeopleDatabase.Instance.SaveDirectoryChoice(person.PersonId, choice))
            {
                SimpleFileLogger.LogWarning(
                    $"Church directory: directory choices for person ID {person.PersonId} could not be saved.");
                PrineZoMain.Instance.PromptForResponse(
                    "Directory",
                    string.Format(CultureInfo.CurrentCulture, Strings.Get("ChurchDirectory_PersonChoicesNotSaved"), PersonLabel(person)),
                    "Continue");
                return;
            }

            // PersonDirectoryRules.Apply returns the updated copy. It is stored in the list and in
            // the selection before ApplyFilter runs, so the rebuilt tree finds and reselects this
            // person.
            person = PersonDirectoryRules.Apply(person, choice);
            ReplacePerson(entry, person);
            _selectedPerson = person;
            ApplyFilter();
            PrineZoMain.Instance.PromptForResponse(
                "Directory",
                string.Format(CultureInfo.CurrentCulture, Strings.Get("ChurchDirectory_PersonChoicesSaved"), PersonLabel(person)),
                "Continue");
        }

        /// <summary>
        /// Person mode saves the person's choices. Household mode copies all six toggles into the
        /// family record and saves it with UpdateFamily.
        /// </summary>
        private void SaveEntry()
        {
            if (_editingPerson && _selectedEntry != null && _selectedPerson.HasValue && _selectedPerson.Value.PersonId > 0)
            {
                SavePersonEntry(_selectedEntry, _selectedPerson.Value);
                return;
            }

            if (_selectedEntry == null)
            {
                PrineZoMain.Instance.PromptForResponse("Directory", "Select a family before saving privacy settings.", "Continue");
                return;
            }

            Family family = _selectedEntry.Family;
            family.IsIncludedInDirectory = CheckBoxIncludeFamily.Checked;
            family.IncludeNameInDirectory = CheckBoxIncludeName.Checked;
            family.IncludeAddressInDirectory = CheckBoxIncludeAddress.Checked;
            family.IncludePhoneInDirectory = CheckBoxIncludePhone.Checked;
            family.IncludeEmailInDirectory = CheckBoxIncludeEmail.Checked;
            family.IncludePictureInDirectory = CheckBoxIncludePicture.Checked;

            // On success the edited record is stored back on the entry, and ApplyFilter redraws
            // the labels, the status count and the preview with it.
            if (FamilyDatabase.Instance.UpdateFamily(family))
            {
                _selectedEntry.Family = family;
                ApplyFilter();
                PrineZoMain.Instance.PromptForResponse("Directory", "Privacy settings saved.", "Continue");
            }
            else
            {
                PrineZoMain.Instance.PromptForResponse("Directory", "Privacy settings could not be saved.", "Continue");
            }
        }

        /// <summary>
        /// Builds the full PDF for the current scope on a worker and sends it from the ministry
        /// address. The address is checked and the ministry email is checked before anything is
        /// built.
        /// </summary>
        private async Task EmailDirectory()
        {
            List<DirectoryEntry> published = GetScopedListedEntries();
            if (published.Count == 0)
            {
                PrineZoMain.Instance.PromptForResponse(
                    "Email Directory",
                    BuildEmptyPreviewMessage(GetScopeDescription()),
                    "Continue");
                return;
            }

            // The prompt starts with the signed-in member's email when one is known. Otherwise the
            // user types an address.
            string defaultDest = ResolveRequestingMemberEmail();
            string promptText = string.IsNullOrEmpty(defaultDest)
                ? "No email is on file for the logged-in member. Enter the destination email address for this directory."
                : $"Send the directory ({GetScopeDescription()}, {published.Count} household(s)) to this address? You can change it before sending.";
            string destination = PrineZoMain.Instance.PromptForResponse(
                "Email Directory",
                promptText,
                "Send",
                true,
                defaultDest,
                "Cancel");

            // The prompt returns the Cancel button's text when the user cancels. Any other answer
            // is taken as the address typed.
            if (string.Equals(destination, "Cancel", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            destination = (destination ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(destination))
            {
                PrineZoMain.Instance.PromptForResponse(
                    "Email Directory",
                    "No destination email was entered. The directory was not sent.",
                    "Continue");
                return;
            }

            // The same simple checks as LooksLikeEmail, so a typo is caught before the PDF is
            // built.
            if (!LooksLikeEmail(destination))
            {
                PrineZoMain.Instance.PromptForResponse(
                    "Email Directory",
                    "That is not a valid email address. The directory was not sent.",
                    "Continue");
                return;
            }

            // The sender must also look like an email. Without it nothing is built or sent.
            string fromAddress = FormApplicationSettings.Instance.UserSettings.MinistryEmail;
            if (string.IsNullOrWhiteSpace(fromAddress) || !LooksLikeEmail(fromAddress))
            {
                PrineZoMain.Instance.PromptForResponse(
                    "Email Directory",
                    "Ministry email is not configured, so the directory cannot be sent. Set it in Application Settings.",
                    "Continue");
                return;
            }

            string scopeDescription = GetScopeDescription();
            byte[] pdfBytes = null;
            string sendStatus = string.Empty;
            // A timestamped name in the temp folder. The finally below deletes it whatever the
            // outcome.
            string pdfPath = Path.Combine(
                Path.GetTempPath(),
                $"ChurchDirectory-{DateTime.Now:yyyyMMdd-HHmmss}.pdf");

            SetDirectoryLoading(true);
            try
            {
                pdfBytes = await Task.Run(() => BuildDirectoryPdfBytes(published, scopeDescription)).ConfigureAwait(true);
                if (IsDisposed)
                {
                    return;
                }

                // The PDF is written to the temp folder because the mail call is given a file
                // path.
                File.WriteAllBytes(pdfPath, pdfBytes);

                string generatedOn = DateTime.Now.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture);
                string subject = string.Format(Strings.Gen_Email_DirectorySubject, scopeDescription, generatedOn);
                string body = Strings.Gen_Email_DirectoryBody + Environment.NewLine + Environment.NewLine +
                              string.Format(Strings.Gen_Email_DirectoryGenerated, generatedOn) + Environment.NewLine +
                              string.Format(Strings.Gen_Email_DirectoryCount, published.Count, scopeDescription) + Environment.NewLine +
                              Strings.Gen_Email_DirectoryOptIn;

                MinistryOutboundMail.SendOutcome outcome = MinistryOutboundMail.SendFiles(
                    "Directory email",
                    destination,
                    subject,
                    body,
                    new[] { new MinistryOutboundMail.OutgoingFile(pdfPath, "application", "pdf") },
                    true,
                    true,
                    true);
                // A send the user declined ends without a message. The temp file is still deleted
                // in the finally.
                if (outcome.Declined)
                {
                    return;
                }

                if (!outcome.Accepted)
                {
                    PrineZoMain.Instance.PromptForResponse(
                        "Email Directory",
                        "The directory email could not be sent. " + outcome.UserText,
                        "Continue");
                    return;
                }

                // The text of a successful send is kept for the confirmation shown after the
                // finally.
                sendStatus = outcome.UserText;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to email church directory", ex);
                PrineZoMain.Instance.PromptForResponse(
                    "Email Directory",
                    "The directory email could not be sent. Check the network connection and ministry email settings, then try again." +
                    Environment.NewLine + Environment.NewLine + ex.Message,
                    "Continue");
                return;
            }
            finally
            {
                // The file is deleted and the panel enabled again on every path, including errors
                // and early returns.
                TryDeleteFile(pdfPath);
                if (!IsDisposed)
                {
                    SetDirectoryLoading(false);
                }
            }

            PrineZoMain.Instance.PromptForResponse(
                "Email Directory",
                $"The directory PDF ({published.Count} household sheet(s)) was accepted for {destination}. {sendStatus}",
                "Continue");
        }

        /// <summary>
        /// Looks for an address to suggest: the signed-in person's record email, else the user name
        /// if it looks like an email, else empty. A failed record lookup is logged and falls
        /// through to the user name.
        /// </summary>
        private static string ResolveRequestingMemberEmail()
        {
            CurrentUser currentUser = UserContext.Current;
            if (currentUser == null)
            {
                return string.Empty;
            }

            if (currentUser.PersonId > 0)
            {
                try
                {
                    Person person = PeopleDatabase.Instance.GetPersonById(currentUser.PersonId);
                    if (person.PersonId > 0 && LooksLikeEmail(person.Email))
                    {
                        return person.Email.Trim();
                    }
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Failed to look up requesting member email", ex);
                }
            }

            return LooksLikeEmail(currentUser.Username) ? currentUser.Username.Trim() : string.Empty;
        }

        private static bool LooksLikeEmail(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            string trimmed = value.Trim();
            int atIndex = trimmed.IndexOf('@');
            return atIndex > 0 && atIndex < trimmed.Length - 1 &&
                   trimmed.IndexOf('.', atIndex) > atIndex + 1 &&
                   trimmed.IndexOf(' ') < 0;
        }

        /// <summary>
        /// The full book: cover, every household sheet, the phone list in its chosen place, and the
        /// ending. -1 means no single phone page.
        /// </summary>
        private static byte[] BuildDirectoryPdfBytes(List<DirectoryEntry> listed, string scopeDescription)
        {
            List<PhoneListEntry> phoneList = PhoneListEntriesFor(listed);
            return BuildDirectoryDocument(listed, scopeDescription, true, true, true, phoneList, -1, PhoneListAfterCover);
        }

        // A preview page is one page of the printed book and nothing else. Drawing the whole
        // book and then throwing away all but one sheet is what made the preview slow on a
        // church directory with hundreds of families, so only the sheet that is actually
        // shown is built. The picture is still the real letter sheet, on the same forms at
        // the same size.
        private static byte[] BuildDirectoryPreviewSheet(DirectoryPreviewPart part, DirectoryEntry household, string scopeDescription, List<PhoneListEntry> phoneList, int phonePage)
        {
            // A phone-list page stands alone, like a cover or an ending: nothing of the book
            // around it, on the same form at the same size as the pages that will be printed.
            if (part == DirectoryPreviewPart.PhoneList)
            {
                // A phone-list page alone, with no cover, households or ending. Math.Max keeps the
                // page number at 0 or above, so the single-page branch is taken.
                return BuildDirectoryDocument(new List<DirectoryEntry>(), scopeDescription, false, false, false, phoneList, Math.Max(0, phonePage), false);
            }

            List<DirectoryEntry> listed = new List<DirectoryEntry>();
            if (household != null)
            {
                listed.Add(household);
            }

            // Only the one requested part is turned on. An empty phone list and -1 keep phone
            // pages out of cover, household and ending sheets.
            return BuildDirectoryDocument(
                listed,
                scopeDescription,
                cover: part == DirectoryPreviewPart.Cover,
                householdPages: part == DirectoryPreviewPart.Household,
                ending: part == DirectoryPreviewPart.Ending,
                phoneList: new List<PhoneListEntry>(),
                phoneListPage: -1,
                phoneListAfterCover: false);
        }

        /// <summary>
        /// Adds pages in a fixed order: cover, phone list after the cover, households, phone list
        /// before the ending, ending. A phone list placed after the cover appears only when the
        /// cover is built, and one placed before the ending only when the ending is built.
        /// </summary>
        private static byte[] BuildDirectoryDocument(List<DirectoryEntry> listed, string scopeDescription, bool cover, bool householdPages, bool ending, List<PhoneListEntry> phoneList, int phoneListPage, bool phoneListAfterCover)
        {
            FormBulletin.ConfigureQuestPDF();

            string ministryName = DirectoryMinistryName();
            // Logo files are read only for the cover and the ending. A household sheet never reads
            // them.
            ChurchDirectoryBookInfo book = DirectoryBookInfo(withPictures: cover || ending);
            string printedOn = ChurchDirectoryBook.PrintedOn(book.Language, book.PrintedOn);

            string fontFamily = OutputFonts.DocumentFamily;

            byte[] bytes = Document.Create(container =>
            {
                if (cover)
                {
                    container.Page(page => ChurchDirectoryBookPages.ComposeCover(page, book, fontFamily));
                }

                // A single page of the phone list, for the preview.
                if (phoneListPage >= 0)
                {
                    // Paginate returns pages of columns of entries. A page number past the end
                    // adds nothing.
                    List<List<List<PhoneListEntry>>> phonePages = ChurchDirectoryPhoneList.Paginate(phoneList);
                    if (phoneListPage < phonePages.Count)
                    {
                        List<List<PhoneListEntry>> columns = phonePages[phoneListPage];
                        container.Page(page => ChurchDirectoryPhoneListPages.ComposePage(page, columns, book.Language, printedOn, fontFamily, phoneListPage + 1, phonePages.Count));
                    }
                }
                else if (phoneListAfterCover && cover)
                {
                    ChurchDirectoryPhoneListPages.AddPages(container, phoneList, book.Language, printedOn, fontFamily);
                }

                if (householdPages)
                {
                    // With household pages asked for but none in scope, a single sheet explains
                    // why instead.
                    if (listed.Count == 0)
                    {
                        container.Page(page => ComposeLetterPage(page, null, null, ministryName, scopeDescription, printedOn));
                    }
                    else
                    {
                        foreach (DirectoryEntry household in listed)
                        {
                            // A local copy for the page lambda. The photos are read and the sheet
                            // picture chosen once per household, on the calling thread, which is a
                            // worker for every caller in this form.
                            DirectoryEntry captured = household;
                            EnsureSheetPhoto(captured);
                            byte[] portrait = LetterPortrait(captured);
                            container.Page(page => ComposeLetterPage(page, captured, portrait, ministryName, scopeDescription, printedOn));
                        }
                    }
                }

                // Just before the ending, when that is the phone list's placement.
                if (phoneListPage < 0 && !phoneListAfterCover && ending)
                {
                    ChurchDirectoryPhoneListPages.AddPages(container, phoneList, book.Language, printedOn, fontFamily);
                }

                if (ending)
                {
                    container.Page(page => ChurchDirectoryBookPages.ComposeEnding(page, book, fontFamily));
                }
            }).GeneratePdf();

            return bytes;
        }

        // The cover's ministry block: name, street, town, phone, site, and email from the
        // application settings. The logos ride along only when pictures do, so a preview
        // does not read either file off the disk.
        private static ChurchDirectoryBookInfo DirectoryBookInfo(bool withPictures)
        {
            // Every text field is trimmed, and a null setting becomes an empty text.
            FormApplicationSettings.SettingsData settings = FormApplicationSettings.Instance.UserSettings;

            ChurchDirectoryBookInfo book = new ChurchDirectoryBookInfo
            {
                Name = ChurchDirectorySheet.MinistryLine(settings.MinistryName),
                AddressLines = ChurchDirectoryBook.AddressLines(
                    settings.MinistryAddress,
                    settings.MinistryCity,
                    settings.MinistryStateProvince,
                    settings.MinistryZipCode,
                    settings.MinistryCountry),
                Phone = (settings.MinistryPhone ?? string.Empty).Trim(),
                Website = (settings.MinistryWebsite ?? string.Empty).Trim(),
                Email = (settings.MinistryEmail ?? string.Empty).Trim(),
                Language = ChurchDirectoryBook.LanguageOf(CultureInfo.CurrentUICulture),
                // The date the page is made, so a year-old printout is recognizable.
                PrintedOn = DateTime.Today
            };

            // The two logos are loaded only when asked for.
            if (withPictures)
            {
                book.Logo = MinistryLogoBytes(settings.MinistryLogoFilePath);
                book.LorleVelLogo = LorleVelLogoBytes();
            }

            return book;
        }

        // The Ministry Logo file from the settings, drawn as it is when it is a usable image,
        // otherwise nothing; a missing or unreadable file is logged.
        private static byte[] MinistryLogoBytes(string path)
        {
            // A blank path means no logo, with no warning.
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            try
            {
                if (!File.Exists(path))
                {
                    SimpleFileLogger.LogWarning(
                        "Church directory cover: the Ministry Logo file was not found, so the " +
                        "cover has no logo. " + path);
                    return null;
                }

                byte[] bytes = File.ReadAllBytes(path);
                // Bytes that do not decode as an image give null, and the cover goes without a
                // logo.
                return UsableImageBytes(bytes);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "Church directory cover: the Ministry Logo could not be read, so the cover " +
                    "has no logo.", ex);
                return null;
            }
        }

        // The logo from the resources, cropped to its middle in proportion to its own size.
        private static byte[] LorleVelLogoBytes()
        {
            try
            {
                using Bitmap stamp = new Bitmap(Properties.Resources.LorleVelFullLogo);
                // The middle of the resource logo: it drops 5% from each side and 20% from the top
                // and bottom. A 1000×500 logo gives a 900×300 crop starting at 50,100.
                Rectangle inner = new Rectangle(
                    (int)(stamp.Width * 0.05),
                    (int)(stamp.Height * 0.2),
                    (int)(stamp.Width * 0.9),
                    (int)(stamp.Height * 0.6));

                using Bitmap logo = stamp.Clone(inner, stamp.PixelFormat);
                using MemoryStream stream = new MemoryStream();
                logo.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "Church directory ending page: the LorleVel logo could not be read, so " +
                    "only its name is printed.", ex);
                return null;
            }
        }

        /// <summary>
        /// The ministry line at the top of every household sheet, the same text the cover uses as
        /// its name.
        /// </summary>
        private static string DirectoryMinistryName()
        {
            return ChurchDirectorySheet.MinistryLine(FormApplicationSettings.Instance.UserSettings.MinistryName);
        }

        // The household page itself: photo on the left, then the name (big and bold),
        // people (small, bold), phone and email (smaller), address (bold, a step larger than
        // phone and email) at the bottom. Root style 12, so the name below the band can set
        // its own size.
        private static void ComposeLetterPage(
            PageDescriptor page,
            DirectoryEntry entry,
            byte[] portrait,
            string ministryName,
            string scopeDescription,
            string printedOn)
        {
            QuestPDF.Infrastructure.Color ink = QuestPDF.Infrastructure.Color.FromHex("#1A1A1A");
            QuestPDF.Infrastructure.Color photoBox = QuestPDF.Infrastructure.Color.FromHex("#ECECEC");

            // The binder layout is applied first. The root text style after it sets 12 points,
            // which the title and the lines below override.
            ChurchDirectoryBookPages.ApplyBinderLayout(page, printedOn, OutputFonts.DocumentFamily);

            page.DefaultTextStyle(style => style
                .FontSize(12)
                .FontFamily(OutputFonts.DocumentFamily)
                .FontColor(ink));

            page.Content()
                .PaddingLeft(1)
                .Border(1.25f)
                .BorderColor(ink)
                .Padding(0.3f, QuestPDF.Infrastructure.Unit.Inch)
                .Column(column =>
                {
                    // MinHeight keeps the space of the ministry line even when the name is blank,
                    // so every sheet starts at the same height.
                    column.Item().MinHeight(11).AlignCenter().Text(ministryName).FontSize(9);
                    column.Item().AlignCenter().PaddingBottom(6).Text("Directory").FontSize(8);

                    // The photo band's height depends on how many members have something to print.
                    // The empty-scope sheet passes 0.
                    column.Item().Height(ChurchDirectoryBook.HouseholdPhotoHeight(entry == null ? 0 : DirectoryLines(entry).Count))
                        .Background(photoBox)
                        .AlignLeft()
                        .AlignMiddle()
                        .Element(box =>
                        {
                            // A missing picture leaves the grey box empty. LetterPortrait already
                            // gives a placeholder for households without a usable photo.
                            if (portrait != null && portrait.Length > 0)
                            {
                                box.AlignLeft().AlignMiddle().Image(portrait).FitArea();
                            }
                        });

                    // The empty-scope sheet shows only the reason text under the photo band.
                    if (entry == null)
                    {
                        column.Item().PaddingTop(16).AlignLeft().Text(BuildEmptyPreviewMessage(scopeDescription)).FontSize(12);
                        return;
                    }

                    column.Item().PaddingTop(12).AlignLeft().Text(GetHouseholdTitle(entry)).FontSize(24).Bold();

                    // One card per member who has something to print.
                    List<Person> people = DirectoryLines(entry);
                    List<DirectoryMemberCard> cards = new List<DirectoryMemberCard>();
                    foreach (Person person in people)
                    {
                        cards.Add(LetterMemberCard(entry.Family, person));
                    }

                    column.Item().PaddingTop(8)
                        .Element(members => ChurchDirectoryBookPages.ComposeMembers(members, cards));

                    Family family = entry.Family;
                    // The home phone prints only when the household shares its phone and has one.
                    string home = family.IncludePhoneInDirectory && !string.IsNullOrWhiteSpace(family.HomePhone)
                        ? family.HomePhone.Trim()
                        : string.Empty;
                    // ShowsAddress decides from the family and all its people. LetterAddressLines
                    // then also checks the family's own address switch.
                    List<string> address = PersonDirectoryRules.ShowsAddress(family, entry.People) ? LetterAddressLines(family) : new List<string>();

                    // The block hangs from the bottom of the sheet, growing upward.
                    column.Item()
                        .ExtendVertical()
                        .AlignBottom()
                        .AlignLeft()
                        .ShowEntire()
                        .Column(block =>
                        {
                            if (home.Length > 0)
                            {
                                block.Item().Text("Home " + home).FontSize(10);
                            }

                            foreach (string line in address)
                            {
                                block.Item().Text(line).FontSize(12).Bold();
                            }
                        });
                });
        }

        // Reads the household picture and the members' portraits a sheet needs when they
        // are not already in memory.
        private static void EnsureSheetPhoto(DirectoryEntry entry)
        {
            // Runs on the worker thread and reads the database directly. The results are stored in
            // the entry, so a later sheet for the same entry does not read them again.
            if (entry == null)
            {
                return;
            }

            // The household picture is read when the plan says the sheet needs bytes it does not
            // yet have. A null result stores an empty array and leaves the include flag as it was.
            if (DirectoryPhotoPlan.SheetNeedsHouseholdBytes(
                entry.Family.IncludePictureInDirectory, entry.HouseholdPicture))
            {
                FamilyDatabase.HouseholdPicture picture = FamilyDatabase.Instance.GetHouseholdPicture(entry.Family.FamilyId);
                entry.HouseholdPicture = picture?.Image ?? Array.Empty<byte>();
                if (picture != null)
                {
                    entry.IncludeHouseholdPicture = picture.IncludeInDirectory;
                }
            }

            // With the household's picture switch off, no member portrait is read, because no card
            // will show one.
            if (!entry.Family.IncludePictureInDirectory)
            {
                return;
            }

            for (int i = 0; i < entry.People.Count; i++)
            {
                Person person = entry.People[i];
                // Only people who chose to show a picture and whose portrait was never read. An
                // empty array marks "read, none", so it is not read again.
                if (person.PersonId > 0 && person.ShowPictureInDirectory && person.Portrait == null)
                {
                    person.Portrait = PeopleDatabase.Instance.GetPersonPortrait(person.PersonId) ?? Array.Empty<byte>();
                    entry.People[i] = person;
                }
            }
        }

        /// <summary>
        /// The photo in the sheet's large box: the household picture or the only member's portrait
        /// when pictures are allowed and the bytes decode, otherwise the household placeholder as
        /// PNG.
        /// </summary>
        private static byte[] LetterPortrait(DirectoryEntry entry)
        {
            if (entry.Family.IncludePictureInDirectory)
            {
                byte[] primary = ChurchDirectorySheet.HouseholdPicture(
                    ChurchDirectorySheet.IncludeHouseholdPhoto(entry.Family.IncludePictureInDirectory, entry.HouseholdPicture),
                    entry.HouseholdPicture,
                    entry.People.Count,
                    entry.People.Count == 1 ? PersonDirectoryRules.Portrait(entry.People[0]) : null);
                // UsableImageBytes returns the same array it was given, so the clone below is what
                // keeps this copy separate.
                byte[] usable = UsableImageBytes(primary);
                if (usable != null)
                {
                    // A copy, so the composing thread never shares bytes with the window thread.
                    return (byte[])usable.Clone();
                }
            }

            // Otherwise the household placeholder.
            return PersonPlaceholder.PngBytes(EntryPlaceholder(entry, null));
        }

        // The members who have at least one line to print.
        private static List<Person> DirectoryLines(DirectoryEntry entry)
        {
            // Keeps People order. A member with nothing to print gets no card and does not count
            // toward the photo band's height.
            List<Person> lines = new List<Person>();
            foreach (Person person in entry.People)
            {
                if (PersonHasDirectoryLines(entry.Family, person))
                {
                    lines.Add(person);
                }
            }

            return lines;
        }

        /// <summary>
        /// A member has a line when the household shares names and the name is not blank, or when a
        /// shared cell phone or email is present.
        /// </summary>
        private static bool PersonHasDirectoryLines(Family family, Person person)
        {
            if (family.IncludeNameInDirectory && !string.IsNullOrWhiteSpace(FormatPersonName(person)))
            {
                return true;
            }

            if (PersonDirectoryRules.ShowsPhone(family, person) && !string.IsNullOrWhiteSpace(person.CellPhone))
            {
                return true;
            }

            return PersonDirectoryRules.ShowsEmail(family, person) && !string.IsNullOrWhiteSpace(person.Email);
        }

        // One member's card on the printed page: picture, name when the household shares it,
        // then phone and email, each only when both the family switch and that person's own
        // choice allow it. An address is never here. Without a usable picture the card gets
        // the member's placeholder.
        private static DirectoryMemberCard LetterMemberCard(Family family, Person person)
        {
            // A card's Name, Phone and Email stay unset when nothing is shared for them.
            DirectoryMemberCard card = new DirectoryMemberCard();

            if (family.IncludeNameInDirectory)
            {
                card.Name = FormatPersonName(person);
            }

            if (PersonDirectoryRules.ShowsPhone(family, person) && !string.IsNullOrWhiteSpace(person.CellPhone))
            {
                card.Phone = person.CellPhone.Trim();
            }

            if (PersonDirectoryRules.ShowsEmail(family, person) && !string.IsNullOrWhiteSpace(person.Email))
            {
                card.Email = person.Email.Trim();
            }

            // The member's own picture when the rules allow it and the bytes decode. Otherwise the
            // member's placeholder, so every card has a picture of the same size.
            byte[] raw = PersonDirectoryRules.ShowsPicture(family, person) ? UsableImageBytes(person.Portrait) : null;
            if (raw == null)
            {
                raw = PersonPlaceholder.PngBytes(PersonPlaceholder.For(person.Gender, person.BirthDate));
            }

            // A failed thumbnail gives null, and the card prints without a picture.
            card.Thumbnail = MemberThumbnailBytes(raw);

            return card;
        }

        // Each member's picture is handed to the printer as a 200×200 square with rounded
        // corners and a thin border, so every page shows members' pictures one size. The
        // picture is scaled to cover the square and cropped to its middle, nothing stretched.
        private static byte[] MemberThumbnailBytes(byte[] picture)
        {
            // Scales the picture to cover a 200×200 square, crops it to its middle, clips it to
            // rounded corners and adds a grey border. The result is PNG, so the transparent
            // corners stay transparent.
            if (picture == null || picture.Length == 0)
            {
                return null;
            }

            try
            {
                using MemoryStream source = new MemoryStream(picture);
                using Image image = Image.FromStream(source);
                using Bitmap thumbnail = new Bitmap(200, 200, PixelFormat.Format32bppArgb);
                using Graphics drawing = Graphics.FromImage(thumbnail);
                using GraphicsPath rounded = new GraphicsPath();
                using MemoryStream output = new MemoryStream();
                // The largest centred square. A 400×300 picture has side 300 and crop
                // 50,0,300,300, which is then drawn into 200×200.
                int side = Math.Min(image.Width, image.Height);
                Rectangle crop = new Rectangle((image.Width - side) / 2, (image.Height - side) / 2, side, side);
                // Four 48-pixel arcs, a radius of 24, at 0 and 151 on each axis. 151 + 48 = 199
                // keeps the outline inside the 200-pixel square.
                rounded.AddArc(0, 0, 48, 48, 180, 90);
                rounded.AddArc(151, 0, 48, 48, 270, 90);
                rounded.AddArc(151, 151, 48, 48, 0, 90);
                rounded.AddArc(0, 151, 48, 48, 90, 90);
                rounded.CloseFigure();
                drawing.Clear(Color.Transparent);
                drawing.SmoothingMode = SmoothingMode.AntiAlias;
                drawing.InterpolationMode = InterpolationMode.HighQualityBicubic;
                drawing.SetClip(rounded);
                drawing.DrawImage(image, new Rectangle(0, 0, 200, 200), crop, GraphicsUnit.Pixel);
                drawing.ResetClip();
                using Pen border = new Pen(Color.FromArgb(201, 206, 214), 2);
                // The border is drawn after ResetClip, so its full width shows on the edge.
                drawing.DrawPath(border, rounded);
                thumbnail.Save(output, ImageFormat.Png);
                return output.ToArray();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "Church directory: a member's picture could not be made into a thumbnail, " +
                    "so that member prints without one.", ex);
                return null;
            }
        }

        // The household's address lines: street with apartment, city/state/zip, country.
        private static List<string> LetterAddressLines(Family family)
        {
            // Empty when the household does not share its address, even if ShowsAddress allowed
            // it.
            List<string> lines = new List<string>();
            if (!family.IncludeAddressInDirectory)
            {
                return lines;
            }

            string street = (family.Address ?? string.Empty).Trim();
            string apt = (family.ApartmentNumber ?? string.Empty).Trim();
            // The apartment follows the street after a comma, or stands alone when there is no
            // street.
            if (apt.Length > 0)
            {
                street = street.Length == 0 ? apt : street + ", " + apt;
            }

            string city = (family.City ?? string.Empty).Trim();
            string state = (family.State ?? string.Empty).Trim();
            string zip = (family.Zip ?? string.Empty).Trim();
            // City, then ", state", then " zip". City "Town", state "GA", zip "30000" gives "Town,
            // GA 30000". Any missing part is skipped with its separator.
            string cityState = city;
            if (state.Length > 0)
            {
                cityState = cityState.Length == 0 ? state : cityState + ", " + state;
            }

            if (zip.Length > 0)
            {
                cityState = cityState.Length == 0 ? zip : cityState + " " + zip;
            }

            string country = (family.Country ?? string.Empty).Trim();

            // Blank lines are left out, so a household with only a country prints one line.
            foreach (string line in new[] { street, cityState, country })
            {
                if (line.Length > 0)
                {
                    lines.Add(line);
                }
            }

            return lines;
        }

        // The bytes when they hold a drawable image, otherwise null.
        private static byte[] UsableImageBytes(byte[] raw)
        {
            // Returns the same array when it decodes to an image with a size, and null for null,
            // empty or undecodable bytes.
            if (raw == null || raw.Length == 0)
            {
                return null;
            }

            try
            {
                using (MemoryStream stream = new MemoryStream(raw))
                using (Image image = Image.FromStream(stream))
                {
                    if (image.Width <= 0 || image.Height <= 0)
                    {
                        return null;
                    }
                }

                return raw;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Deleting a temp file is best effort. A missing path is skipped, and a failure, such as a
        /// file still open in the reader, is only logged.
        /// </summary>
        private static void TryDeleteFile(string filePath)
        {
            try
            {
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError($"Failed to delete temporary directory PDF {filePath}", ex);
            }
        }

        /// <summary>
        /// The change packet, when on screen, is printed or saved as it is. Otherwise the full book
        /// for the current scope is built after the user picks Print or Save PDF.
        /// </summary>
        private async Task ExportDirectory()
        {
            // A change packet on screen is what prints or saves.
            if (_showingDelta && _directoryPdfBytes != null && _directoryPdfBytes.Length > 0)
            {
                ExportShownPdf((byte[])_directoryPdfBytes.Clone(), _pdfPageCount);
                return;
            }

            // Nothing is built for an empty scope. The prompt explains which scope is empty.
            List<DirectoryEntry> published = GetScopedListedEntries();
            if (published.Count == 0)
            {
                PrineZoMain.Instance.PromptForResponse(
                    "Print Directory",
                    BuildEmptyPreviewMessage(GetScopeDescription()),
                    "Continue");
                return;
            }

            string choice = PrineZoMain.Instance.PromptForResponse(
                "Print Directory",
                $"Print {published.Count} household sheet(s) ({GetScopeDescription()}), or save the same PDF?",
                "Print",
                false,
                "",
                "Save PDF",
                false,
                "Cancel");

            // Any answer other than Print or Save PDF, such as Cancel, ends here, before any PDF
            // is built.
            if (!string.Equals(choice, "Save PDF", StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(choice, "Print", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // The panel is disabled while the book builds on a worker, and the finally enables it
            // again on every path.
            SetDirectoryLoading(true);
            byte[] pdfBytes;
            try
            {
                string scopeDescription = GetScopeDescription();
                pdfBytes = await Task.Run(() => BuildDirectoryPdfBytes(published, scopeDescription)).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Failed to build church directory PDF", ex);
                PrineZoMain.Instance.PromptForResponse(
                    "Print Directory",
                    "The directory PDF could not be created.",
                    "Continue");
                return;
            }
            finally
            {
                if (!IsDisposed)
                {
                    SetDirectoryLoading(false);
                }
            }

            // The file is written or printed on the UI thread after the build.
            if (string.Equals(choice, "Save PDF", StringComparison.OrdinalIgnoreCase))
            {
                SaveDirectoryPdf(pdfBytes);
                return;
            }

            if (!string.Equals(choice, "Print", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            PrintDirectoryPdf(pdfBytes);
        }

        /// <summary>
        /// Counts as in use when the low 16 bits of HResult are 32 or 33, or when the exception is
        /// exactly IOException. Subclasses such as DirectoryNotFoundException fall through to the
        /// general handler.
        /// </summary>
        private static bool IsFileInUse(IOException ex)
        {
            int errorCode = ex.HResult & 0xFFFF;
            return errorCode == 32 || errorCode == 33 || ex.GetType() == typeof(IOException);
        }

        /// <summary>
        /// Suggests a dated name, asks before overwriting, and offers to open the file after a
        /// successful write.
        /// </summary>
        private void SaveDirectoryPdf(byte[] pdfBytes)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = "Save church directory PDF";
                dialog.Filter = "PDF files (*.pdf)|*.pdf";
                dialog.FileName = $"ChurchDirectory-{DateTime.Now:yyyy-MM-dd}.pdf";
                dialog.OverwritePrompt = true;

                // The dialog is shown through OwnedDialog with this form as owner.
                if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                {
                    return;
                }

                try
                {
                    // A file held open by another program gives the in-use message. Any other
                    // failure gives the permissions message, and both stop before the open offer.
                    File.WriteAllBytes(dialog.FileName, pdfBytes);
                }
                catch (IOException ex) when (IsFileInUse(ex))
                {
                    SimpleFileLogger.LogWarning("Church directory PDF is open in another program: " + dialog.FileName, ex);
                    PrineZoMain.Instance.PromptForResponse(
                        "Save Directory",
                        Strings.Get("ChurchDirectory_PdfInUse"),
                        "Continue");
                    return;
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Failed to save church directory PDF", ex);
                    PrineZoMain.Instance.PromptForResponse(
                        "Save Directory",
                        "The directory PDF could not be written. Check the folder permissions and try again.",
                        "Continue");
                    return;
                }

                string open = PrineZoMain.Instance.PromptForResponse(
                    "Save Directory",
                    "Directory PDF saved. Open it?",
                    "Yes",
                    false,
                    "",
                    "No");

                if (string.Equals(open, "Yes", StringComparison.OrdinalIgnoreCase))
                {
                    // UseShellExecute lets the system open the PDF with its default program.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(dialog.FileName) { UseShellExecute = true });
                }
            }
        }

        // Shows a print preview, then lets the user choose the printer.
        private void PrintDirectoryPdf(byte[] pdfBytes)
        {
            PdfSheetPrint.PreviewThenChoosePrinter(this, pdfBytes, "Church Directory", "Church Directory — Print preview");
        }

        private void ButtonChurchDirectoryHelp_Click(object sender, System.EventArgs e)
        {
            // The help text is the DirectoryHelpText constant at the top of the class.
            FormGeneralHelp.Show(this, "Church Directory Help", DirectoryHelpText, "Church directory");
        }

        private void ButtonTakePicture_Click(object sender, System.EventArgs e)
        {
            // The designer's Change Picture button leads here, and TakePicture chooses between the
            // household and the person photo.
            TakePicture();
        }

        private void ButtonChurchDirectorySave_Click(object sender, System.EventArgs e)
        {
            SaveEntry();
        }

        private async void ButtonExportDirectory_Click(object sender, System.EventArgs e)
        {
            // The Task is awaited so ExportDirectory runs in order on the UI thread. The build
            // itself runs on a worker inside it.
            await ExportDirectory().ConfigureAwait(true);
        }

        private async void ButtonEmailDirectory_Click(object sender, System.EventArgs e)
        {
            await EmailDirectory().ConfigureAwait(true);
        }

        /// <summary>
        /// Shows a fixed two-person sample household for screenshots instead of real data. The
        /// search, scope and preview are hidden, and raising the load generation drops any load
        /// still running.
        /// </summary>
        internal void ShowMemberKioskForScreenshot()
        {
            _memberKioskSample = true;
            _directoryLoadGeneration++;

            TextBoxSearch.Text = string.Empty;
            TextBoxSearch.Visible = false;
            LabelSearch.Visible = false;
            CheckBoxListedOnly.Checked = false;
            CheckBoxListedOnly.Visible = false;
            ComboBoxDirectoryScope.Visible = false;
            PictureBoxDirectoryPdf.Visible = false;
            ButtonPdfPrevious.Visible = false;
            ButtonPdfNext.Visible = false;
            LabelPdfPage.Visible = false;
            // The save, print and email buttons are shown, and then Change Picture is hidden
            // again.
            ShowPublicKioskActions();
            ButtonChangePicture.Visible = false;

            Family sampleFamily = new Family
            {
                FamilyId = 1,
                FamilyName = "Marlowe",
                Address = "18 Example Lane",
                City = "Sampletown",
                State = "GA",
                Zip = "00000",
                HomePhone = "(555) 010-1000",
                IsIncludedInDirectory = true,
                IncludeNameInDirectory = true,
                IncludeAddressInDirectory = true,
                IncludePhoneInDirectory = true,
                IncludeEmailInDirectory = true,
                IncludePictureInDirectory = true,
                HeadOfHouseholdPersonId = 1
            };

            DirectoryEntry sampleEntry = new DirectoryEntry
            {
                Family = sampleFamily,
                HouseholdPicture = Array.Empty<byte>()
            };
            sampleEntry.People.Add(new Person { PersonId = 1, FamilyId = 1, FirstName = "Helen", LastName = "Marlowe", Email = "helen@example.org", CellPhone = "(555) 010-1001", Portrait = Array.Empty<byte>() });
            sampleEntry.People.Add(new Person { PersonId = 2, FamilyId = 1, FirstName = "Jonah", LastName = "Marlowe", Email = "jonah@example.org", CellPhone = "(555) 010-1002", Portrait = Array.Empty<byte>() });

            // The sample replaces every entry. EndMemberKioskSample reloads the real households.
            _entries.Clear();
            _entries.Add(sampleEntry);

            SetDirectoryLoading(false);
            ApplyFilter();

            // Selecting the household node fills the side panel with the sample.
            if (TreeViewDirectory.Nodes.Count > 0)
            {
                TreeViewDirectory.SelectedNode = TreeViewDirectory.Nodes[0];
            }
        }

        // Switches which view this window is. The member view checks and hides the listed-only
        // choice, hides the scope, locks the directory switches, and hides the save, print,
        // email, and picture buttons; going back to the staff view shows those buttons again.
        internal void UseMemberView(bool member)
        {
            // Whether the view really changed. The staff buttons come back and the tree is rebuilt
            // only when it did.
            bool viewChanged = _memberView != member;
            _memberView = member;
            if (member)
            {
                // The member view always shows listed households only, and the switch is hidden so
                // it cannot be turned off.
                CheckBoxListedOnly.Checked = true;
            }

            CheckBoxListedOnly.Visible = !member;
            ComboBoxDirectoryScope.Visible = !member;
            // All six switches are locked in the member view, so a member can see the choices but
            // not change them.
            foreach (CheckBox lockedForMember in new[]
                     {
                         CheckBoxIncludeFamily,
                         CheckBoxIncludeName,
                         CheckBoxIncludeAddress,
                         CheckBoxIncludePhone,
                         CheckBoxIncludeEmail,
                         CheckBoxIncludePicture
                     })
            {
                lockedForMember.Enabled = !member;
            }

            if (member)
            {
                ButtonChurchDirectorySave.Visible = false;
                ButtonExportDirectory.Visible = false;
                ButtonEmailDirectory.Visible = false;
                ButtonChangePicture.Visible = false;
            }
            else if (viewChanged)
            {
                ShowPublicKioskActions();
            }

            // Rebuilt only when the view changed and real households are loaded. The sample and an
            // empty list are left alone.
            if (viewChanged && !_memberKioskSample && _entries.Count > 0)
            {
                ApplyFilter();
            }
        }

        /// <summary>
        /// Leaves the sample, if it is showing: the load generation is raised, the hidden controls
        /// are shown again, and the real directory is loaded.
        /// </summary>
        internal void EndMemberKioskSample()
        {
            if (!_memberKioskSample)
            {
                return;
            }

            // Cleared before ReloadDirectory, because LoadDirectoryAsync returns at once while the
            // flag is set.
            _memberKioskSample = false;
            _directoryLoadGeneration++;

            TextBoxSearch.Visible = true;
            LabelSearch.Visible = true;
            CheckBoxListedOnly.Visible = true;
            ComboBoxDirectoryScope.Visible = true;
            PictureBoxDirectoryPdf.Visible = true;
            ButtonPdfPrevious.Visible = true;
            ButtonPdfNext.Visible = true;
            LabelPdfPage.Visible = true;
            ButtonChangePicture.Visible = true;

            ReloadDirectory();
        }

        /// <summary>
        /// Puts the window back after a capture: the sample is shown again if it was up, otherwise
        /// the tree is rebuilt when households are loaded and no load is running.
        /// </summary>
        internal void RestoreCaptureChrome()
        {
            // Ellipsis on the editing label is switched off again here.
            LabelEditingFamily.AutoEllipsis = false;

            if (_memberKioskSample)
            {
                ShowMemberKioskForScreenshot();
                return;
            }

            if (_directoryLoading || _entries.Count == 0)
            {
                return;
            }

            ApplyFilter();
        }

        internal void ShowPublicKioskActions()
        {
            // The staff actions. UseMemberView hides them and calls this to bring them back.
            ButtonChurchDirectorySave.Visible = true;
            ButtonExportDirectory.Visible = true;
            ButtonEmailDirectory.Visible = true;
            ButtonChangePicture.Visible = true;
        }

        private void ButtonChurchDirectoryClose_Click(object sender, System.EventArgs e)
        {
            // Only hides the form, so Instance returns the same window with its state the next
            // time.
            Hide();
        }

        // The household without the people the staff has not confirmed, or null when nobody
        // is left.
        private DirectoryEntry WithoutUnconfirmed(DirectoryEntry entry)
        {
            // When nobody in the household is hidden, the entry itself is returned, so later photo
            // reads fill the same object the window uses.
            if (_hiddenUnconfirmed.Count == 0 || !entry.People.Any(person => _hiddenUnconfirmed.Contains(person.PersonId)))
            {
                return entry;
            }

            // A new entry shares the family record and the picture bytes, with a shorter People
            // list.
            DirectoryEntry confirmed = new DirectoryEntry
            {
                Family = entry.Family,
                HouseholdPicture = entry.HouseholdPicture,
                IncludeHouseholdPicture = entry.IncludeHouseholdPicture
            };
            confirmed.People.AddRange(entry.People.Where(person => !_hiddenUnconfirmed.Contains(person.PersonId)));

            // Null drops the household from every printed book and preview, because nobody
            // confirmed is left to list.
            return confirmed.People.Count != 0 ? confirmed : null;
        }

        #region Phone list pages ("on" button, placement combo, phone-disabled popup)

        /// <summary>
        /// One household as this window sees it. A reference type, so the tree tags, the selection
        /// and the scoped lists all share one object per household.
        /// </summary>
        private sealed class DirectoryEntry
        {
            public Family Family;
            /// <summary>
            /// Holds Person values. A changed person must be written back by index, as
            /// RememberPortrait and ReplacePerson do.
            /// </summary>
            public List<Person> People { get; } = new List<Person>();

            // The household's own picture, and whether it may be shown in the directory.
            public byte[] HouseholdPicture { get; set; }
            public bool IncludeHouseholdPicture { get; set; }
        }

        /// <summary>
        /// Static, so every instance of the form shares the phone-list choice.
        /// LoadPhoneListSettings overwrites these starting values when the controls are set up.
        /// </summary>
        private static Boolean _phoneListIncluded = true;
        private static bool _phoneListAfterCover;
        #endregion

        /// <summary>
        /// Ids of people not yet confirmed by staff, taken from the snapshot. They are hidden in
        /// the member view, marked in the staff view and left out of every printed book.
        /// </summary>
        private IReadOnlySet<int> _hiddenUnconfirmed = new HashSet<int>();

        // ---------------------------------------------------------------------------------------
        // Change packet: the household pages that changed since a chosen date.
        // ---------------------------------------------------------------------------------------

        private void InitializeDeltaControls()
        {
            // Builds the change-packet row in code: the month/day and year boxes, a calendar
            // button, the all-changes box, and the preview and full-book buttons. All are added to
            // PanelBody with tooltips.
            Label labelSince = new Label { Name = "LabelDeltaSince", Text = Strings.Get("ChurchDirectory_DeltaSince_Text"), Location = new Point(860, 148), Size = new Size(360, 18), Font = new Font("Segoe UI", 9F) };
            TextBoxDeltaMonthDay = new TextBox { Name = "TextBoxDeltaMonthDay", Location = new Point(860, 168), Size = new Size(108, 28), Font = new Font("Segoe UI", 11F), TabIndex = 6 };
            TextBoxDeltaYear = new TextBox { Name = "TextBoxDeltaYear", Location = new Point(976, 168), Size = new Size(72, 28), Font = new Font("Segoe UI", 11F), TabIndex = 7 };
            ButtonDeltaCalendar = new RockPillButton { Name = "ButtonDeltaCalendar", Text = Strings.Get("ChurchDirectory_DeltaCalendar_Text"), Location = new Point(1056, 166), Size = new Size(164, 32), Font = new Font("Segoe UI Semibold", 10F, FontStyle.Bold), CenterText = true, IsLight = true, ForeColor = RockTheme.Header, TabIndex = 8 };
            CheckBoxDeltaAll = new CheckBox { Name = "CheckBoxDeltaAll", Text = Strings.Get("ChurchDirectory_DeltaAll_Text"), Location = new Point(860, 204), Size = new Size(360, 28), Font = new Font("Segoe UI", 11F), TabIndex = 9 };
            ButtonDeltaPreview = new RockPillButton { Name = "ButtonDeltaPreview", Text = Strings.Get("ChurchDirectory_DeltaPreview_Text"), Location = new Point(860, 240), Size = new Size(176, 36), Font = new Font("Segoe UI Semibold", 10F, FontStyle.Bold), CenterText = true, IsPrimary = true, TabIndex = 10 };
            ButtonDeltaFull = new RockPillButton { Name = "ButtonDeltaFull", Text = Strings.Get("ChurchDirectory_DeltaFull_Text"), Location = new Point(1044, 240), Size = new Size(176, 36), Font = new Font("Segoe UI Semibold", 10F, FontStyle.Bold), CenterText = true, IsLight = true, ForeColor = RockTheme.Header, TabIndex = 11 };

            ButtonDeltaCalendar.Click += ButtonDeltaCalendar_Click;
            ButtonDeltaPreview.Click += ButtonDeltaPreview_Click;
            ButtonDeltaFull.Click += ButtonDeltaFull_Click;
            PanelBody.Controls.Add(labelSince);
            PanelBody.Controls.Add(TextBoxDeltaMonthDay);
            PanelBody.Controls.Add(TextBoxDeltaYear);
            PanelBody.Controls.Add(ButtonDeltaCalendar);
            PanelBody.Controls.Add(CheckBoxDeltaAll);
            PanelBody.Controls.Add(ButtonDeltaPreview);
            PanelBody.Controls.Add(ButtonDeltaFull);
            // The two buttons are brought to the front so no other control in PanelBody covers
            // them.
            ButtonDeltaPreview.BringToFront();
            ButtonDeltaFull.BringToFront();
            LorleVelToolTips.Set(TextBoxDeltaMonthDay, "ChurchDirectory_DeltaMonthDay_ToolTip");
            LorleVelToolTips.Set(TextBoxDeltaYear, "ChurchDirectory_DeltaYear_ToolTip");
            LorleVelToolTips.Set(ButtonDeltaCalendar, "ChurchDirectory_DeltaCalendar_ToolTip");
            LorleVelToolTips.Set(CheckBoxDeltaAll, "ChurchDirectory_DeltaAll_ToolTip");
            LorleVelToolTips.Set(ButtonDeltaPreview, "ChurchDirectory_DeltaPreview_ToolTip");
            LorleVelToolTips.Set(ButtonDeltaFull, "ChurchDirectory_DeltaFull_ToolTip");
        }

        // Opens a calendar dialog so the date is chosen rather than typed.
        private void ButtonDeltaCalendar_Click(object sender, EventArgs e)
        {
            // A small modal picker. Only the Use button, which is also the accept button, returns
            // OK.
            using (Form picker = new Form
            {
                Text = Strings.Get("ChurchDirectory_DeltaCalendar_Text"),
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                ClientSize = new Size(250, 220),
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false
            })
            {
                MonthCalendar calendar = new MonthCalendar
                {
                    MaxSelectionCount = 1,
                    Location = new Point(12, 12)
                };

                // The calendar opens on the date already typed when that text is a valid date. The
                // all-changes box is ignored for this.
                if (TryDeltaDate(out _, out string current, out _) &&
                    DateTime.TryParseExact(current, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime currentDate))
                {
                    calendar.SetDate(currentDate);
                }

                RockPillButton use = new RockPillButton
                {
                    Name = "ButtonDeltaCalendarUse",
                    Text = Strings.Get("ChurchDirectory_DeltaCalendarUse_Text"),
                    Location = new Point(12, 176),
                    Size = new Size(220, 32),
                    Font = new Font("Segoe UI Semibold", 10F, FontStyle.Bold),
                    CenterText = true,
                    IsPrimary = true,
                    DialogResult = DialogResult.OK
                };

                picker.Controls.Add(calendar);
                picker.Controls.Add(use);
                picker.AcceptButton = use;
                LorleVelToolTips.Set(calendar, "ChurchDirectory_DeltaCalendarPick_ToolTip");
                LorleVelToolTips.Set(use, "ChurchDirectory_DeltaCalendarUse_ToolTip");

                if (OwnedDialog.ShowDialogInFront(this, picker) != DialogResult.OK)
                {
                    return;
                }

                // The chosen date is written back as month/day and year without leading zeros,
                // using the invariant culture, so TryDeltaDate reads it back the same way.
                DateTime chosen = calendar.SelectionStart.Date;
                TextBoxDeltaMonthDay.Text = chosen.Month.ToString(CultureInfo.InvariantCulture) + "/" + chosen.Day.ToString(CultureInfo.InvariantCulture);
                TextBoxDeltaYear.Text = chosen.Year.ToString(CultureInfo.InvariantCulture);
                // A chosen date means changes since that date, so the all-changes box is cleared.
                CheckBoxDeltaAll.Checked = false;
            }
        }

        /// <summary>
        /// Builds the change packet on a worker and shows it in the preview. It uses the same
        /// generation counter as page renders, so whichever of them started last wins.
        /// </summary>
        private async void ButtonDeltaPreview_Click(object sender, EventArgs e)
        {
            if (!TryDeltaDate(out bool all, out string iso, out string problem))
            {
                PrineZoMain.Instance.PromptForResponse("Print Directory", problem, "Continue");
                return;
            }

            // The packet covers every listed household, whatever the scope combo says.
            List<DirectoryEntry> listed = AllListedEntries();
            // The phone list's placement is read once, before the packet is built.
            bool afterCover = PhoneListAfterCover;

            int generation = ++_previewGeneration;
            SetDirectoryLoading(true);
            try
            {
                byte[] bytes = await Task.Run(() => BuildDeltaPdfBytes(listed, all, iso, afterCover)).ConfigureAwait(true);
                if (IsDisposed || generation != _previewGeneration || bytes == null || bytes.Length == 0)
                {
                    return;
                }

                // The packet is on screen from here on. Previous and Next page through these bytes
                // until RefreshDirectoryPreview or Full replaces them.
                _showingDelta = true;
                _directoryPdfBytes = bytes;
                _previewIsSingleSheet = false;
                _pdfPageIndex = 0;
                // With the count at 0 and single-sheet off, RenderPdfPreviewPage takes the count
                // from the packet, so the message below shows the packet's real page count.
                _pdfPageCount = 0;
                RenderPdfPreviewPage();

                // Tells how many pages the packet has.
                PrineZoMain.Instance.PromptForResponse(
                    Strings.Get("ChurchDirectory_DeltaPreview_Text"),
                    string.Format(CultureInfo.CurrentCulture, Strings.Get("ChurchDirectory_DeltaPageCount"), _pdfPageCount),
                    "Continue");
            }
            catch (Exception ex)
            {
                // A failure is reported only if this packet is still the newest request. A
                // superseded one fails silently.
                if (!IsDisposed && generation == _previewGeneration)
                {
                    _showingDelta = false;
                    SimpleFileLogger.LogError("Church directory change packet could not be built.", ex);
                    PrineZoMain.Instance.PromptForResponse(
                        "Print Directory",
                        Strings.Get("ChurchDirectory_DeltaFailed"),
                        "Continue");
                }
            }
            finally
            {
                if (!IsDisposed)
                {
                    SetDirectoryLoading(false);
                }
            }
        }

        /// <summary>
        /// Leaves the change packet and shows the normal book preview again.
        /// </summary>
        private void ButtonDeltaFull_Click(object sender, EventArgs e)
        {
            _showingDelta = false;
            RefreshDirectoryPreview();
        }

        /// <summary>
        /// The same filtering and ordering as GetScopedListedEntries, but always over all listed
        /// households.
        /// </summary>
        private List<DirectoryEntry> AllListedEntries()
        {
            return _entries
                .Where(entry => entry.Family.IsIncludedInDirectory)
                .Select(WithoutUnconfirmed)
                .Where(entry => entry != null)
                .OrderBy(FamilySortKey, StringComparer.OrdinalIgnoreCase)
                .ThenBy(entry => entry.Family.FamilyId)
                .ToList();
        }

        // Reads the "changes since" date, or all changes when that box is checked. The date is
        // returned as yyyy-MM-dd; a missing or impossible date gives the message to show.
        private bool TryDeltaDate(out bool all, out string iso, out string problem)
        {
            // With all changes asked for, the date boxes are not read and iso stays empty.
            all = CheckBoxDeltaAll.Checked;
            iso = string.Empty;
            problem = string.Empty;
            if (all)
            {
                return true;
            }

            string monthDay = (TextBoxDeltaMonthDay.Text ?? string.Empty).Trim();
            string yearText = (TextBoxDeltaYear.Text ?? string.Empty).Trim();
            if (monthDay.Length == 0 || yearText.Length == 0)
            {
                problem = Strings.Get("ChurchDirectory_DeltaNeedDate");
                return false;
            }

            // NumberStyles.None rejects signs, spaces and separators, so only digits are accepted.
            // The year must be between 1901 and 9999.
            if (!int.TryParse(yearText, NumberStyles.None, CultureInfo.InvariantCulture, out int year) ||
                year < 1901 || year > 9999)
            {
                problem = Strings.Get("ChurchDirectory_DeltaBadDate");
                return false;
            }

            // Month and day may be separated by '/', '-' or '.', so "3/14", "3-14" and "3.14" each
            // give month 3 and day 14. Anything other than exactly two parts is rejected.
            string[] parts = monthDay.Split(new[] { '/', '-', '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 ||
                !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out int month) ||
                !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out int day))
            {
                problem = Strings.Get("ChurchDirectory_DeltaBadDate");
                return false;
            }

            // Impossible dates such as 2/30 or 13/1 make the DateTime constructor throw, and they
            // are reported as a bad date.
            try
            {
                DateTime date = new DateTime(year, month, day);
                iso = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                problem = Strings.Get("ChurchDirectory_DeltaBadDate");
                return false;
            }
        }

        /// <summary>
        /// Runs on a worker. It works out the cutoff from the install time and the chosen date,
        /// compares the page history with the current pages, and prints only the households whose
        /// pages changed, inside the same cover and ending as the book.
        /// </summary>
        private static byte[] BuildDeltaPdfBytes(List<DirectoryEntry> listed, bool all, string iso, bool phoneListAfterCover)
        {
            FormBulletin.ConfigureQuestPDF();

            string installedAt = FamilyDatabase.Instance.DirectoryInstalledAt();
            // With all changes, the chosen date is passed as empty, so the cutoff comes from the
            // install time alone.
            string cutoff = DirectoryDelta.Cutoff(all, all ? string.Empty : iso, installedAt);

            DirectoryDeltaResult delta = DirectoryDelta.Diff(
                FamilyDatabase.Instance.ReadDirectoryHistory(),
                FamilyDatabase.Instance.CurrentDirectoryPages(),
                cutoff);

            // A household listed twice under one id keeps the last one.
            Dictionary<int, DirectoryEntry> byId = new Dictionary<int, DirectoryEntry>();
            foreach (DirectoryEntry entry in listed)
            {
                byId[entry.Family.FamilyId] = entry;
            }

            List<DirectoryEntry> changed = new List<DirectoryEntry>();
            // A changed page whose household is no longer listed prints no household sheet.
            // Notices come from the diff itself, not from this list.
            foreach (DirectoryVisiblePage page in delta.Changed)
            {
                if (byId.TryGetValue(page.FamilyId, out DirectoryEntry entry))
                {
                    changed.Add(entry);
                }
            }

            // The packet's phone list covers the people of every listed household, in name order.
            List<PhoneListEntry> packetPhoneList = new List<PhoneListEntry>();
            foreach (DirectoryEntry entry in listed)
            {
                foreach (Person person in entry.People)
                {
                    packetPhoneList.Add(ChurchDirectoryPhoneList.EntryFor(entry.Family, person));
                }
            }

            // The packet adds the phone list whatever the phone-list switch says. Only its
            // placement follows the saved setting.
            List<PhoneListEntry> phoneList = ChurchDirectoryPhoneList.Sort(packetPhoneList);

            ChurchDirectoryBookInfo book = DirectoryBookInfo(withPictures: true);
            // The packet's cover states what the changes are counted from.
            book.ChangesSince = DeltaSinceLine(all, iso, installedAt, book.Language);
            string printedOn = ChurchDirectoryBook.PrintedOn(book.Language, book.PrintedOn);

            string fontFamily = OutputFonts.DocumentFamily;
            string ministryName = DirectoryMinistryName();

            // Page order: cover, notice pages, the phone list if it goes after the cover, the
            // changed households, the phone list otherwise, and then the ending.
            return Document.Create(container =>
            {
                // The same cover as the directory's.
                container.Page(page => ChurchDirectoryBookPages.ComposeCover(page, book, fontFamily));

                // The notice pages of the change.
                ChurchDirectoryBookPages.AddNoticePages(container, delta.Notices, book.Language, printedOn, fontFamily);

                // The phone list right after the cover, when that is its placement.
                if (phoneListAfterCover)
                {
                    ChurchDirectoryPhoneListPages.AddPages(container, phoneList, book.Language, printedOn, fontFamily, true);
                }

                foreach (DirectoryEntry household in changed)
                {
                    DirectoryEntry captured = household;
                    EnsureSheetPhoto(captured);
                    byte[] portrait = LetterPortrait(captured);
                    container.Page(page => ComposeLetterPage(page, captured, portrait, ministryName, string.Empty, printedOn));
                }

                // Otherwise the phone list after the families.
                if (!phoneListAfterCover)
                {
                    ChurchDirectoryPhoneListPages.AddPages(container, phoneList, book.Language, printedOn, fontFamily, true);
                }

                // The same ending page as the directory.
                container.Page(page => ChurchDirectoryBookPages.ComposeEnding(page, book, fontFamily));
            }).GeneratePdf();
        }

        // All changes since the first-installed date when every change is asked for, when no
        // installed date is known, or when the chosen date comes before it; otherwise changes
        // since the chosen date.
        private static string DeltaSinceLine(bool all, string iso, string installedAt, string language)
        {
            // Only the first 19 characters, date and time to the second, are compared. Any
            // fraction of a second is cut off.
            string first = installedAt ?? string.Empty;
            if (first.Length >= 19)
            {
                first = first.Substring(0, 19);
            }

            // The chosen day is compared at its last second, so a day on or after the install
            // day's date and time counts as a real cutoff. A day that ends before the install
            // moment counts as from the install.
            bool fromInstall = all || first.Length == 0 || string.CompareOrdinal(iso + " 23:59:59", first) < 0;
            // The date on the cover is the install day when counting from install and the install
            // time is known. Otherwise it is the chosen date.
            string date = fromInstall && first.Length >= 10 ? first.Substring(0, 10) : iso;
            // Text that does not parse, such as an empty iso, falls back to today.
            if (!DateTime.TryParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed))
            {
                parsed = DateTime.Today;
            }

            string label = ChurchDirectoryBook.FormatDate(language, parsed);
            return fromInstall
                ? ChurchDirectoryBook.AllChangesSince(language, label)
                : ChurchDirectoryBook.ChangesSince(language, label);
        }

        // A change packet on screen: say how many pages it has, then print or save it.
        private void ExportShownPdf(byte[] pdfBytes, int pages)
        {
            // The packet's page count is shown in the prompt. Any answer other than Save PDF or
            // Print does nothing.
            string choice = PrineZoMain.Instance.PromptForResponse(
                "Print Directory",
                string.Format(CultureInfo.CurrentCulture, Strings.Get("ChurchDirectory_DeltaPageCount"), pages),
                "Print",
                false,
                "",
                "Save PDF",
                false,
                "Cancel");

            if (string.Equals(choice, "Save PDF", StringComparison.OrdinalIgnoreCase))
            {
                SaveDirectoryPdf(pdfBytes);
            }
            else if (string.Equals(choice, "Print", StringComparison.OrdinalIgnoreCase))
            {
                PrintDirectoryPdf(pdfBytes);
            }
        }

        // The preview's bytes in a file the reader can open, rather than replaced by the
        // normal directory PDF.
        private void OpenPreviewPdf(byte[] pdf)
        {
            // The previous preview file is deleted first, so at most one is left behind. If the
            // reader still holds it open, the delete fails and is logged.
            if (!string.IsNullOrEmpty(_previewPdfPath))
            {
                TryDeleteFile(_previewPdfPath);
            }

            // A new random name each time, so this file never collides with one the reader still
            // has open.
            _previewPdfPath = Path.Combine(Path.GetTempPath(), $"ChurchDirectory-preview-{Guid.NewGuid():N}.pdf");
            File.WriteAllBytes(_previewPdfPath, pdf);
            Utilities.Instance.ShowPdfFile(_previewPdfPath);
        }
    }
}
