/*
 * Adds bulk actions to the Media Library form for several selected grid cards: setting a licence,
 * adding tags, moving them into a collection and deleting them. It also holds the static entry
 * points that open one shared library window, either to browse or as a modal picker.
 * BuildBulkSelection creates the bulk controls, and ApplyBulkSelection shows the panel only when
 * more than one item is selected outside picker mode. Each bulk action loops over a copy of
 * _selectedIds, writes through _database, then calls Reload with force so the grid shows the
 * result. The window lives in _browse and is recreated when disposed; ShowLibrary,
 * InstallWarmGrid, Choose and ChooseForWorship all reach it through Library().
 */
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormMediaLibrary : Form
    {
        /// <summary>
        /// Win32 message that turns a window's redrawing off (wParam 0) or back on (wParam 1) when
        /// sent through SendMessage.
        /// </summary>
        private const int WM_SETREDRAW = 0x000B;

        /// <summary>
        /// Binds the Unicode SendMessageW export; nint parameters keep the handle and message
        /// values pointer-sized in both 32-bit and 64-bit processes.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern nint SendMessage(nint hWnd, int msg, nint wParam, nint lParam);

        // Bulk selection on the grid; the Choose box never shows these.
        private RockPillButton _selectAll;
        /// <summary>
        /// Panel holding every bulk control. It is added to CardEditor, so when shown and brought
        /// to front it covers the single-item editor.
        /// </summary>
        private Panel _bulk;
        private Label _bulkCount;
        private TextBox _bulkTags;
        private ComboBox _bulkCollections;
        private ComboBox _bulkLicense;
        /// <summary>
        /// While true, the licence combo's SelectedIndexChanged handler returns early, so filling
        /// the list from code does not start a bulk licence write.
        /// </summary>
        private bool _fillingBulkLicense;

        /// <summary>
        /// Uses _choose and the selection count to set visibility. The select-all button follows
        /// picker mode even before the bulk panel exists, and the null checks let this run before
        /// BuildBulkSelection. For example, three selected cards outside picker mode show the panel
        /// with a count of 3, while one card hides it.
        /// </summary>
        private void ApplyBulkSelection()
        {
            var manyChosen = !_choose && _selectedIds.Count > 1;
            if (_selectAll != null) _selectAll.Visible = !_choose;
            if (_bulk == null || _bulkCount == null) return;

            _bulk.Visible = manyChosen;
            if (!manyChosen) return;
            // The localized format string receives the selection count, formatted with the current
            // culture.
            _bulkCount.Text = string.Format(CultureInfo.CurrentCulture,
                Strings.Get("Media_BulkCount"), _selectedIds.Count);
            // Refilled each time the panel is shown, so the collection picker matches the current
            // collection list.
            FillBulkCollections();
            _bulk.BringToFront();
        }

        /// <summary>Fills the picker, in the same order as the collection list.</summary>
        private void FillBulkCollections()
        {
            // Does nothing before the picker is built.
            if (_bulkCollections == null) return;
            // Remembers the current pick so it can be reselected after the list is rebuilt.
            var previous = _bulkCollections.SelectedItem;
            _bulkCollections.Items.Clear();
            foreach (var listed in _collections.Items)
            {
                // Offers only collection rows that have a drop tag, because BulkAddToCollection
                // cannot move items without one; other rows are skipped.
                if (listed is CollectionRow chosen && MediaCollection.DropTag(chosen.Collection) != null)
                    _bulkCollections.Items.Add(chosen);
            }
            if (previous != null) _bulkCollections.SelectedItem = previous;
        }

        private void BuildBulkSelection()
        {
            // The select-all button sits on PanelBody, above the grid rather than inside the
            // editor card, and starts hidden in picker mode.
            _selectAll = new RockPillButton
            {
                Name = "ButtonSelectAll",
                Text = Strings.Get("Media_SelectAll"),
                Location = new Point(520, 104),
                Size = new Size(150, 36),
                Visible = !_choose,
                Font = new Font("Segoe UI Semibold", 11f),
            };
            _selectAll.IsLight = false;
            _selectAll.ForeColor = Color.White;
            _selectAll.SetChromeFace(RockTheme.Primary);
            LorleVelToolTips.Set(_selectAll, "Media_SelectAll_ToolTip");
            _selectAll.Click += (_, __) => SelectAllVisible();
            PanelBody.Controls.Add(_selectAll);
            _selectAll.BringToFront();

            // Starts hidden; ApplyBulkSelection shows it once more than one card is selected.
            _bulk = new Panel
            {
                Name = "PanelBulkMedia",
                Location = new Point(8, 220),
                Size = new Size(384, 276),
                Visible = false,
                BackColor = Color.White,
            };

            _bulkCount = new Label
            {
                Name = "LabelBulkCount",
                AutoSize = false,
                Location = new Point(8, 8),
                Size = new Size(360, 28),
                Font = new Font("Segoe UI Semibold", 12f),
                ForeColor = Color.Black,
                BackColor = Color.White,
            };
            LorleVelToolTips.Set(_bulkCount, "Media_BulkCount_ToolTip");
            _bulk.Controls.Add(_bulkCount);

            // The two quick licence buttons each pass a fixed licence string to BulkSetLicense and
            // use the green face.
            var churchButton = BulkButton("ButtonBulkChurchOwned", "Media_BulkChurchOwned",
                "Media_BulkChurchOwned_ToolTip", 8, 44, true, (_, __) => BulkSetLicense("Church-owned"));
            var permissionButton = BulkButton("ButtonBulkPermission", "Media_BulkPermission",
                "Media_BulkPermission_ToolTip", 196, 44, true, (_, __) => BulkSetLicense("Permission given"));

            _bulkLicense = new ComboBox
            {
                Name = "ComboBulkLicense",
                Location = new Point(8, 92),
                Size = new Size(360, 28),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 11f),
            };
            // The items are MediaRights.Licenses in array order, so the combo's SelectedIndex maps
            // straight to the same array index in the handler below.
            _bulkLicense.Items.AddRange(MediaRights.Licenses);
            LorleVelToolTips.Set(_bulkLicense, "Media_BulkLicense_ToolTip");
            // Picking a licence saves it to every selected item at once. The guard rejects a
            // cleared selection (index -1), any index beyond the array and changes made while the
            // list is being filled.
            _bulkLicense.SelectedIndexChanged += (_, __) =>
            {
                if (_fillingBulkLicense || _bulkLicense == null ||
                    _bulkLicense.SelectedIndex < 0 || _bulkLicense.SelectedIndex >= MediaRights.Licenses.Length) return;
                BulkSetLicense(MediaRights.Licenses[_bulkLicense.SelectedIndex]);
            };

            _bulkTags = new TextBox
            {
                Name = "TextBulkTags",
                Location = new Point(8, 132),
                Size = new Size(220, 28),
                Font = new Font("Segoe UI", 11f),
            };
            LorleVelToolTips.Set(_bulkTags, "Media_BulkTags_ToolTip");

            var tagsButton = BulkButton("ButtonBulkAddTags", "Media_BulkAddTags",
                "Media_BulkAddTags_ToolTip", 236, 128, true, (_, __) => BulkAddTags());

            // Filled by FillBulkCollections with only the collections that have a drop tag.
            _bulkCollections = new ComboBox
            {
                Name = "ComboBulkCollection",
                Location = new Point(8, 176),
                Size = new Size(220, 28),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 11f),
            };
            LorleVelToolTips.Set(_bulkCollections, "Media_BulkCollection_ToolTip");

            var moveButton = BulkButton("ButtonBulkMove", "Media_BulkMove",
                "Media_BulkMove_ToolTip", 236, 172, false, (_, __) => BulkAddToCollection());
            moveButton.SetChromeFace(RockTheme.Primary);

            // Red danger styling marks the one destructive bulk action; BulkDelete still asks for
            // confirmation before deleting.
            var deleteButton = BulkButton("ButtonBulkDelete", "Media_BulkDelete",
                "Media_BulkDelete_ToolTip", 8, 220, false, (_, __) => BulkDelete());
            deleteButton.IsDanger = true;
            deleteButton.SetChromeFace(RockTheme.Danger);

            _bulk.Controls.Add(churchButton);
            _bulk.Controls.Add(permissionButton);
            _bulk.Controls.Add(_bulkLicense);
            _bulk.Controls.Add(_bulkTags);
            _bulk.Controls.Add(tagsButton);
            _bulk.Controls.Add(_bulkCollections);
            _bulk.Controls.Add(moveButton);
            _bulk.Controls.Add(deleteButton);
            // Added to CardEditor rather than PanelBody, so it occupies the editor's area instead
            // of the grid's.
            CardEditor.Controls.Add(_bulk);
        }

        /// <summary>
        /// Shared builder for the 170x40 bulk buttons. green selects a fixed green face, otherwise
        /// the theme's primary colour; the caller's handler is attached to Click.
        /// </summary>
        private RockPillButton BulkButton(string name, string textKey, string tipKey, int x, int y, bool green, EventHandler click)
        {
            var button = new RockPillButton
            {
                Name = name,
                Text = Strings.Get(textKey),
                Location = new Point(x, y),
                Size = new Size(170, 40),
                Font = new Font("Segoe UI Semibold", 11f),
            };
            button.IsLight = false;
            button.ForeColor = Color.White;
            button.SetChromeFace(green ? Color.FromArgb(0x16, 0xa3, 0x4a) : RockTheme.Primary);
            LorleVelToolTips.Set(button, tipKey);
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Selects every card in _cards whose ItemId is positive and makes the first card the
        /// primary selection. For example, cards with ids 5, 9 and -1 give a selection of {5, 9}
        /// and _selectedId 5. With no cards, _selectedId becomes 0 and the editor is left as it
        /// was. The call to ApplyBulkSelection then shows the bulk panel if two or more ids were
        /// selected.
        /// </summary>
        private void SelectAllVisible()
        {
            if (_choose) return;
            _selectedIds.Clear();
            foreach (var card in _cards)
            {
                if (card.ItemId > 0) _selectedIds.Add(card.ItemId);
            }
            _selectedId = _cards.Count == 0 ? 0 : _cards[0].ItemId;
            PaintSelection();
            if (_selectedId > 0) ShowEditor(EditorItem(_selectedId));
            ApplyBulkSelection();
        }

        /// <summary>
        /// One licence for every chosen item. A failure is kept and shown once
        /// at the end instead of raising a message for each card.
        /// </summary>
        private void BulkSetLicense(string license)
        {
            // Counts successful writes and keeps only the first error text, so at most one warning
            // appears however many items fail.
            int saved = 0;
            string problem = string.Empty;
            // Held true for the whole write and reload, and cleared in finally even if a write or
            // Reload throws.
            _savingMedia = true;
            try
            {
                // Iterates a copy of the selection, so the loop does not enumerate the live set.
                foreach (var id in _selectedIds.ToArray())
                {
                    // Negative ids are skipped and never written.
                    if (id < 0) continue;
                    // LicenseOnly builds the rights to write for this id with the chosen licence;
                    // WriteRights reports success or an error for each item.
                    var current = LicenseOnly(id, license);
                    var write = _database.WriteRights(id, current, false);
                    if (write.Saved) saved++;
                    else if (problem.Length == 0) problem = write.Error;
                }
                Reload(_selectedId, force: true);
                // Other parts of the app are told about media changes only when at least one item
                // was written.
                if (saved > 0) AppDataChanged.Raise(AppDataArea.Media);
            }
            finally { _savingMedia = false; }

            // When nothing was written, including when every id was skipped, the warning shows
            // whatever first error was kept, which may be empty, and no success message follows.
            if (saved == 0)
            {
                OwnedDialog.ShowMessage(this,
                    string.Format(CultureInfo.CurrentCulture, Strings.Get("Media_RightsFailed"), problem),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            ShowBulkRightsSaved(saved);
        }

        /// <summary>
        /// Reports how many items got the licence. The caption is the church-owned button label for
        /// every licence, including one picked from the combo.
        /// </summary>
        private void ShowBulkRightsSaved(int saved)
        {
            OwnedDialog.ShowMessage(this,
                string.Format(CultureInfo.CurrentCulture, Strings.Get("Media_BulkRightsSaved"), saved),
                Strings.Get("Media_BulkChurchOwned"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>Adds the typed tags to every chosen item, keeping what it already has.</summary>
        private void BulkAddTags()
        {
            // Refuses to run until the box holds at least one tag, as judged by
            // MediaTagText.HasAny, and explains this in a message instead.
            if (_bulkTags == null || !MediaTagText.HasAny(_bulkTags.Text))
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Media_BulkNeedTags"),
                    Strings.Get("Media_BulkAddTags"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Parsed once and merged into each item. For example, existing tags [Easter] plus
            // parsed tags easter and choir give [Easter, choir], because the comparison ignores
            // case and existing spellings win.
            var added = MediaTagText.Parse(_bulkTags.Text);
            int saved = 0;
            foreach (var id in _selectedIds.ToArray())
            {
                // Ids with no catalog item are skipped and not counted.
                var item = CatalogItem(id);
                if (item == null) continue;
                // Works on a new list, so the catalog item's own tag list is not changed while the
                // save is still pending.
                var tags = new List<string>(item.Tags ?? new List<string>());
                foreach (var tag in added)
                {
                    if (!tags.Contains(tag, StringComparer.OrdinalIgnoreCase)) tags.Add(tag);
                }
                // A blank title falls back to the file name, so the details written back always
                // carry a title.
                var t = string.IsNullOrWhiteSpace(item.Title) ? item.FileName : item.Title;
                // Title, kind and notes are passed back unchanged; only the tag list differs.
                if (_database.UpdateDetails(id, t, item.Kind, item.Notes, tags)) saved++;
            }
            Reload(_selectedId, force: true);
            // The count shown is the number of successful updates and may be 0; unlike the licence
            // path, no error text is collected.
            OwnedDialog.ShowMessage(this,
                string.Format(CultureInfo.CurrentCulture, Strings.Get("Media_BulkTagsSaved"), saved),
                Strings.Get("Media_BulkAddTags"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>Moves every chosen card into the collection picked below.</summary>
        private void BulkAddToCollection()
        {
            // The as-cast yields null when nothing is picked, which is handled the same way as a
            // missing picker.
            var chosen = _bulkCollections?.SelectedItem as CollectionRow;
            if (chosen == null)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Media_BulkNeedCollection"),
                    Strings.Get("Media_BulkMove"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The drop tag is checked again because the picked row's collection may have changed
            // since the list was filled.
            var tag = MediaCollection.DropTag(chosen.Collection);
            if (tag == null)
            {
                OwnedDialog.ShowMessage(this, Strings.Get("Media_BulkNeedCollection"),
                    Strings.Get("Media_BulkMove"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // ApplyCollectionDrop does the actual move for all selected ids; its two out results
            // are not needed here. A non-empty return value is a reason to show once the grid has
            // reloaded.
            var reason = ApplyCollectionDrop(chosen.Collection, tag,
                _selectedIds.ToArray(), out _, out _);
            Reload(_selectedId, force: true);
            if (reason.Length > 0)
                OwnedDialog.ShowMessage(this, reason, Strings.Get("Media_BulkMove"),
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Asks once for the whole selection, then deletes item by item and reports how many
        /// deletions succeeded.
        /// </summary>
        private void BulkDelete()
        {
            // The count in the prompt includes negative ids, which the loop below skips.
            var count = _selectedIds.Count;
            if (count < 1) return;
            var answer = OwnedDialog.ShowMessage(this,
                string.Format(CultureInfo.CurrentCulture, Strings.Get("Media_BulkDeleteAsk"), count),
                Strings.Get("Media_BulkDeleteTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (answer != DialogResult.Yes) return;
            int removed = 0;
            foreach (var id in _selectedIds.ToArray())
            {
                if (id < 0) continue;
                if (_database.Delete(id)) removed++;
            }
            // Selection is cleared before the reload so Reload(0) keeps no deleted card selected,
            // and ApplyBulkSelection then hides the panel because the count is now 0.
            _selectedId = 0;
            _selectedIds.Clear();
            Reload(0, force: true);
            ApplyBulkSelection();
            OwnedDialog.ShowMessage(this,
                string.Format(CultureInfo.CurrentCulture, Strings.Get("Media_BulkDeleted"), removed),
                Strings.Get("Media_BulkDeleteTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// True in picker mode. While set, the select-all button and bulk panel stay hidden and
        /// SelectAllVisible does nothing.
        /// </summary>
        private bool _choose;
        private bool _buildingThumbs;
        private bool _thumbsStale;
        private int _thumbFollowUps;
        private bool _catalogRefreshQueued;
        private bool _catalogRefreshForce;
        private int _catalogRefreshId;
        /// <summary>
        /// The primary card shown in the editor; 0 means none, which is what SelectAllVisible sets
        /// with no cards and what BulkDelete resets to.
        /// </summary>
        private int _selectedId;
        private bool _loading;
        /// <summary>
        /// Set by BulkSetLicense around its writes and reload, and cleared in its finally block.
        /// </summary>
        private bool _savingMedia;
        private bool _worshipPick;
        private Rectangle _keepClear;
        private bool _draggingItems;
        private bool _ignoreCardClick;
        private Action _afterItemDrag;
        private byte[] _turnedBytes;
        private int _turnedWidth;
        private int _turnedHeight;
        private byte[] _turnedThumb;
        private MediaItem _chosen;
        private AnnouncementSlidePreview _slidePreview;
        private PictureBox _slideThumb;
        private Label _usedForLabel;
        private ComboBox _usedFor;
        private MediaLibraryLayout.MediaBinTile _binTile;
        private Label _collectionStatus;
        private RockPillButton _collectionRename;
        private RockPillButton _collectionDelete;
        private int _collectionId;
        private MediaLibraryBrowse _prepared;
        private MediaItem _preparedFirst;
        private int _lockedCollectionWidth;
        private int _lockedPreviewWidth;
        private bool _screenSample;
        private bool _scalingBar;
        private bool _awaitingBarLayout;
        private bool _sizing;
        private bool _arranging;
        private bool _scrollToKept;
        private FormWindowState _frameState;
        private bool _paintFrozen;
        private int _previewRightMargin;
        private bool _sizeReady;
        private ProPresenterMediaPanel _proMedia;
        private RockPillButton _proMediaOpen;
        private RockPillButton _downloadBackground;
        private WebView2 _clipView;
        private bool _clipReady;
        private int _clipGeneration;
        private int _stillGeneration;
        private int _thumbGeneration;
        private int _repairGeneration;
        private bool _onlineStarted;
        private bool _onlineOffline;
        private bool _downloadBusy;
        private OnlineBackgroundSnapshot _onlineSnapshot;

        // Picker mode (Choose): the form becomes a modal picker and Choose
        // returns the chosen item.
        private bool _picking;
        private bool _modalPickClosing;
        private DialogResult _pickResult;
        private ManualResetEventSlim _pickDone;
        private bool _acceptDownloadedPick;
        private bool _refilterWhenShown;
        private bool _loadingChoice;
        private List<MediaItem> _pendingCards;
        private int _pendingIndex;
        private int _pendingKeepId;
        private IReadOnlyList<MediaCollection> _pendingCollections;
        private bool _pumpingCards;
        private bool _cardPumpPosted;
        private bool _cardBuildOnHandle;
        private List<MediaItem> _catalogItems;
        private bool _catalogCountsReady;
        private bool _collectionCountsLogged;

        private RockPillButton ButtonInbox;
        private RockCardPanel PanelBatch;
        private Label LabelBatchMessage;
        private Label LabelBatchRequired;
        private TextBox TextBoxBatchTags;
        private RockPillButton ButtonApplyBatch;
        private RockCardPanel PanelInbox;
        private CheckedListBox ListInbox;
        private Label LabelInboxNote;
        private Label LabelInboxBulk;
        private Label LabelInboxRequired;
        private TextBox TextBoxInboxTags;
        private RockPillButton ButtonAcceptInbox;
        private Label LabelLinkRequired;
        private TextBox TextBoxLinkTags;
        /// <summary>
        /// Collection list whose item order FillBulkCollections copies; only its CollectionRow
        /// items with a drop tag are offered.
        /// </summary>
        private ListBox _collections;

        private IContainer components;
        private RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private Label LabelIntro;
        private Label LabelSearch;
        private TextBox TextBoxSearch;
        private Label LabelKind;
        private ComboBox ComboKind;
        private Label LabelDrop;
        private FlowLayoutPanel FlowThumbs;
        private Label LabelEmpty;
        private RockCardPanel CardEditor;
        private PictureBox PicturePreview;
        private Label LabelTitleCaption;
        private TextBox TextBoxTitle;
        private Label LabelKindCaption;
        private ComboBox ComboEditKind;
        private Label LabelTagsCaption;
        private TextBox TextBoxTags;
        private Label LabelNotesCaption;
        private TextBox TextBoxNotes;
        private RockPillButton ButtonSave;
        private RockBottomBar RockBottomBar;
        private RockPillButton ButtonHelp;
        private RockPillButton ButtonAdd;
        private RockPillButton ButtonAddVideo;
        private RockPillButton ButtonAddLink;
        private RockPillButton ButtonFromPhone;
        private RockPillButton ButtonWebSearch;
        private RockPillButton ButtonFromFolder;
        private RockPillButton ButtonDelete;
        private RockPillButton ButtonChosen;
        private RockPillButton ButtonPlay;
        private Label LabelDuration;
        private RockCardPanel PanelVideoLink;
        private Label LabelVideoLink;
        private TextBox TextBoxVideoLink;
        private RockPillButton ButtonSaveLink;
        private RockPillButton ButtonCancelLink;
        private RockPillButton ButtonChoose;
        private RockPillButton ButtonClose;
        private RockPillButton ButtonPromptRules;
        private RockPillButton ButtonBuildDeck;

        private Label _seasonLabel;
        private ComboBox _seasonFilter;
        private RockPillButton _seasonEdit;
        private Label _seasonStatus;
        private bool _fillingSeason;
        private DateTime? _seasonDate;
        private ComboBox _license;
        private TextBox _credit;
        private RockToggle _people;
        private RockToggle _minor;
        private RockToggle _release;
        private Label _labelOwnership;
        private Label _labelCredit;
        private Label _labelExpires;
        private Label _labelUses;
        private TextBox _expiresMonth;
        private NumericUpDown _expiresYear;
        private RockPillButton _expiresPick;
        private RockPillButton _rightsButton;
        private bool _rightsOpen;
        private bool _placingDetails;
        private TextBox _uses;
        private Label _rightsWarning;
        private System.Windows.Forms.Timer _hoverTimer;
        private PictureBox _hoverPreview;
        private ThumbCard _hoverCard;

        // The one Media Library window, kept between openings so the next one is
        // instant. Created when first asked for, hidden until asked for again.
        private static FormMediaLibrary _browse;

        /// <summary>
        /// The designer-friendly constructor uses the same false argument as Library() does when it
        /// creates the shared window.
        /// </summary>
        public FormMediaLibrary() : this(false)
        {
        }

        public static void ShowLibrary(Form owner)
        {
            ShowLibrary(owner, null, null);
        }

        /// <summary>
        /// Checks access first. If the window is already visible, it is only brought in front and
        /// ready runs at once. Otherwise prepared is stored, the frame is placed manually and ready
        /// is attached to the form's Shown event before showing. Nothing opens while a pick owns
        /// the window.
        /// </summary>
        public static void ShowLibrary(Form owner, MediaLibraryBrowse prepared, Action ready)
        {
            if (!Security.UserContext.RequireAccess("MediaLibrary")) return;
            var form = Library();
            if (form.Visible && !form.IsDisposed)
            {
                OwnedDialog.ShowOwnedInFront(owner, form);
                ready?.Invoke();
                return;
            }
            form.PreferBackgroundVideos();
            // Never a second copy: a pick may own the one window right now.
            if (form.IsPicking) return;
            form._prepared = prepared;
            form.StartPosition = FormStartPosition.Manual;
            if (form.Visible == false && !form.IsDisposed) form.ApplyOpenFrame(owner);
            if (ready != null) form.Shown += (_, __) => ready();
            OwnedDialog.ShowOwnedInFront(owner, form);
        }

        /// <summary>True while the one window is up for a plain browse.</summary>
        internal static bool IsShowing => _browse != null && !_browse.IsDisposed && _browse.Visible;

        /// <summary>The one window while it is showing.</summary>
        public static Form OpenForm => IsShowing ? _browse : null;

        /// <summary>Builds the grid ahead of time, or refreshes it while the window is open.</summary>
        internal static void InstallWarmGrid()
        {
            // Failures are logged instead of thrown, so a warm-up problem never reaches the
            // caller.
            try
            {
                // Either the MediaLibrary or the WorshipPlanner permission is enough to warm the
                // grid.
                if (!Security.UserContext.CanAccess("MediaLibrary") &&
                    !Security.UserContext.CanAccess("WorshipPlanner")) return;
                var form = Library();
                // A screen-sample or picking window is left alone.
                if (form.IsDisposed || form._screenSample || form._picking) return;
                // When the window is visible, a refresh is queued that keeps the current
                // selection. When hidden, a handle is created first and the grid is reloaded
                // unforced with nothing selected.
                if (form.Visible) form.QueueCatalogRefresh(form._selectedId);
                else
                {
                    form.EnsureWarmHandle();
                    form.Reload(0, force: false);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Media Library could not build its warm grid.", ex);
            }
        }

        /// <summary>Lets the hidden form receive marshalled catalog updates.</summary>
        private void EnsureWarmHandle()
        {
            // Only a hidden window without a handle needs one. CreateHandle lets it receive
            // marshalled calls, and a failure is logged as a warning without rethrowing.
            if (IsHandleCreated || IsDisposed || Visible) return;
            try { CreateHandle(); }
            catch (Exception ex) when (ex is Win32Exception || ex is InvalidOperationException)
            {
                SimpleFileLogger.LogWarning(
                    "Media Library could not prepare its hidden window. " + ex.Message);
            }
        }

        private static FormMediaLibrary Library()
        {
            // Created on first use and again whenever the previous window has been disposed, so
            // callers never get a disposed form.
            if (_browse == null || _browse.IsDisposed) _browse = new FormMediaLibrary(false);
            return _browse;
        }

        public static MediaItem Choose(Form owner)
        {
            return Choose(owner, null, null);
        }

        /// <summary>
        /// Passes Rectangle.Empty, which PlaceBeside ignores, so no area is kept clear.
        /// </summary>
        public static MediaItem ChooseForWorship(Form owner, string worshipKind)
        {
            return ChooseForWorship(owner, worshipKind, Rectangle.Empty);
        }

        public static MediaItem ChooseForWorship(Form owner, string worshipKind, Rectangle keepClear)
        {
            return ChooseForWorship(owner, worshipKind, keepClear, null, null);
        }

        public static MediaItem ChooseForWorship(Form owner, string worshipKind, Rectangle keepClear,
            MediaLibraryBrowse prepared, Action ready)
        {
            return ChooseForWorship(owner, worshipKind, keepClear, prepared, ready, null);
        }

        public static MediaItem ChooseForWorship(Form owner, string worshipKind, Rectangle keepClear,
            MediaLibraryBrowse prepared, Action ready, DateTime? planDate)
        {
            // Unlike ShowLibrary, a pick requires an owner and throws without one. It returns null
            // when access is refused, and otherwise whatever RunPick returns.
            if (owner == null) throw new ArgumentNullException(nameof(owner));
            if (!Security.UserContext.RequireAccess("MediaLibrary")) return null;
            return Library().RunPick(owner, new MediaLibraryPick
            {
                Worship = true,
                WorshipKind = worshipKind,
                KeepClear = keepClear,
                Prepared = prepared,
                Ready = ready,
                PlanDate = planDate,
            });
        }

        /// <summary>Remembers the area to keep clear and places the window beside it.</summary>
        private void PlaceBeside(Rectangle keepClear)
        {
            // A rectangle with no width or height is ignored. When the window has no handle yet,
            // the area is only remembered and ApplyBeside is not called.
            if (keepClear.Width <= 0 || keepClear.Height <= 0) return;
            _keepClear = keepClear;
            StartPosition = FormStartPosition.Manual;
            if (IsHandleCreated) ApplyBeside();
        }

        /// <summary>
        /// Prefers the owner's own bounds over the remembered rectangle when the owner is visible
        /// and at least as wide. For example, a 400-pixel-wide keep-clear area inside a 1200-pixel
        /// owner becomes the owner's full bounds. The screen is chosen from that area, and the last
        /// argument tells PlaceOnScreen whether the owner is the worship planner.
        /// </summary>
        private void ApplyBeside()
        {
            if (IsDisposed) return;
            var owner = Owner;
            var area = _keepClear;
            if (owner != null && !owner.IsDisposed && owner.Visible &&
                owner.Bounds.Width >= area.Width && owner.Bounds.Height > 0)
            {
                area = owner.Bounds;
            }
            if (area.Width <= 0 || area.Height <= 0) return;
            var screen = Screen.FromRectangle(area);
            PlaceOnScreen(screen.WorkingArea, owner, area, owner is FormWorshipPlanner);
        }

        public static MediaItem Choose(Form owner, MediaLibraryBrowse prepared, Action ready)
        {
            return Choose(owner, prepared, ready, null);
        }

        /// <summary>
        /// Plain picker with no worship flags; slide is handed to the pick along with prepared and
        /// ready.
        /// </summary>
        public static MediaItem Choose(Form owner, MediaLibraryBrowse prepared, Action ready, AnnouncementSlidePreview slide)
        {
            if (owner == null) throw new ArgumentNullException(nameof(owner));
            if (!Security.UserContext.RequireAccess("MediaLibrary")) return null;
            return Library().RunPick(owner, new MediaLibraryPick
            {
                Prepared = prepared,
                Ready = ready,
                Slide = slide,
            });
        }
    }
}
