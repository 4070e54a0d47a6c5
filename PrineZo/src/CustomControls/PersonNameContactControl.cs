using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo.CustomControls
{
    /// <summary>
    /// First / Last / Preferred name, cellphone, and optional email — all readable at once,
    /// 16pt, with first-letter capitalization on the name boxes.
    ///
    /// Two ways to use it:
    ///   New forms: drop the control onto the page.
    ///
    ///   Existing pages: call AttachTo() with the text boxes you already have — the
    ///   layout is left completely alone.
    /// </summary>
    public partial class PersonNameContactControl : UserControl
    {
        private bool _formattingPhone;
        private bool _namesOnly;
        private bool _attached;                 // true when borrowing a page's existing boxes
        private bool _bindingMatches;           // true while filling the Matches list, so its highlight is not mistaken for a chosen person
        private bool _highlightOnly;

        /// <summary>Height of one touch-list row.</summary>
        public const int TouchMatchRowHeight = 56;
        /// <summary>Gap between the anchor control and the Matches list; the caption sits in it.</summary>
        public const int MatchListTopGap = 24;
        private bool _touchSuggestions;
        private bool _liveLookup;
        /// <summary>True while the control itself writes into the boxes, so those
        /// writes never start a lookup.</summary>
        private bool _applyingPick;
        private bool _dockUnderSelf;
        private int _personId;
        private PeopleDatabase.Person? _chosenPerson;
        /// <summary>Optional custom feed — programs that match against
        /// their own people list instead of the local people database.</summary>
        private Func<string, string, IEnumerable> _lookup;
        private System.Windows.Forms.Timer _lookupTimer;
        /// <summary>Control the Matches list is placed over when it is filled.</summary>
        private Control _overTarget;

        /// <summary>Show the people rows flat with their search label instead of
        /// grouped with their ties.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowHouseholdInMatches { get; set; }

        public PersonNameContactControl()
        {
            InitializeComponent();
            PrineZo.UI.LorleVelToolTips.Attach(this);
            PrineZo.UI.RockMnemonic.Apply(this);
            WireBuiltInBoxes();
            // The list and caption may be docked in another parent, which can outlive this control.
            Disposed += (_, _) => { _lookupTimer?.Dispose(); _matches.Dispose(); _matchCaption.Dispose(); };
        }

        /// <summary>Id of the chosen person; 0 when the fields were typed fresh.</summary>
        [Browsable(false)]
        public int PersonId => _personId;

        /// <summary>The full row of the chosen person; null when typed fresh.</summary>
        [Browsable(false)]
        public PeopleDatabase.Person? ChosenPerson => _chosenPerson;

        [Browsable(false)]
        public string DisplayName => (FirstName + " " + LastName).Trim();

        /// <summary>When false, picking a match only links to the person and leaves
        /// every box exactly as the operator typed it.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool FillOnPick { get => _fillOnPick; set => _fillOnPick = value; }
        private bool _fillOnPick = true;

        /// <summary>When true, typing in the name boxes does not start a lookup.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SuppressLookup { get; set; }

        /// <summary>Which name box was left last: "first" or "last".</summary>
        public string LeftField { get; private set; } = string.Empty;

        /// <summary>Fires after either name box loses focus.</summary>
        public event EventHandler NamesLeave;
        /// <summary>Fires when a match is chosen from the Matches list.</summary>
        public event EventHandler MatchSelected;

        /// <summary>A person with a real id was chosen from the Matches list; fires
        /// after the boxes were filled from that person.</summary>
        public event EventHandler PersonChosen;

        /// <summary>The highlighted match.</summary>
        public object SelectedMatch => _matches.SelectedItem;

        /// <summary>Row height of the Matches list.</summary>
        public int SuggestionRowHeight => Math.Max(16, _matches?.ItemHeight ?? 16);
        /// <summary>Fires on every text change in any name box.</summary>
        public event EventHandler NamesChanged;

        // --- Drop-in properties ---------------------------------------

        /// <summary>The First Name box itself, for code that needs raw access.</summary>
        [Browsable(false)]
        public TextBox FirstNameBox => _firstName;
        [Browsable(false)]
        public TextBox LastNameBox => _lastName;
        [Browsable(false)]
        public TextBox PreferredNameBox => _preferredName;
        [Browsable(false)]
        public TextBox PhoneBox => _phone;
        [Browsable(false)]
        public TextBox EmailBox => _email;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FirstName { get => _firstName?.Text ?? string.Empty; set { if (_firstName != null) _firstName.Text = value ?? string.Empty; } }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LastName { get => _lastName?.Text ?? string.Empty; set { if (_lastName != null) _lastName.Text = value ?? string.Empty; } }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string PreferredName { get => _preferredName?.Text ?? string.Empty; set { if (_preferredName != null) _preferredName.Text = value ?? string.Empty; } }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Phone { get => _phone?.Text ?? string.Empty; set { if (_phone != null) _phone.Text = value ?? string.Empty; } }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Email { get => _email?.Text ?? string.Empty; set { if (_email != null) _email.Text = value ?? string.Empty; } }

        /// <summary>Hide Phone / Email — for programs that only want names.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool NamesOnly
        {
            get => _namesOnly;
            set
            {
                _namesOnly = value;
                ApplyVisibility();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowPreferred
        {
            get => _showPreferred;
            set
            {
                _showPreferred = value;
                ApplyVisibility();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowEmail
        {
            get => _showEmail;
            set
            {
                _showEmail = value;
                ApplyVisibility();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool FieldsReadOnly
        {
            get => _firstName != null && _firstName.ReadOnly;
            set
            {
                SetReadOnly(_firstName, value);
                SetReadOnly(_lastName, value);
                SetReadOnly(_preferredName, value);
                SetReadOnly(_phone, value);
                SetReadOnly(_email, value);
            }
        }

        private bool _showPreferred = true;
        private bool _showEmail = true;

        /// <summary>Borrow the textboxes you already have on the page. The control becomes
        /// invisible with zero size — capitalization, lookup and validation only.</summary>
        /// <param name="preferredName">Optional. Programs with no equivalent leave it null.</param>
        public void AttachTo(TextBox firstName, TextBox lastName, TextBox preferredName, TextBox phone, TextBox email)
        {
            // Both name boxes are required. Without them the call returns and the control keeps
            // its own boxes and stays visible.
            if (firstName == null || lastName == null)
            {
                return;
            }

            _attached = true;
            _firstName = firstName;
            _lastName = lastName;
            // A null preferred, phone or email box leaves the control's own hidden box in place.
            // The setters and ShowPerson then write into that box, not into anything on the page.
            if (preferredName != null)
            {
                _preferredName = preferredName;
            }

            if (phone != null)
            {
                _phone = phone;
                // Each handler is removed before it is added, so attaching the same boxes twice
                // does not wire them twice.
                _phone.TextChanged -= Phone_TextChanged;
                _phone.TextChanged += Phone_TextChanged;
            }

            if (email != null)
            {
                _email = email;
            }

            // The capitalization helper is handed PointerIsOverMatches, so it can tell when the
            // name box is losing focus because of a tap on the list.
            EntryCapitalization.WireFirstLetter(_firstName, PointerIsOverMatches);
            EntryCapitalization.WireFirstLetter(_lastName, PointerIsOverMatches);
            WireMatchEscape(_firstName);
            WireMatchEscape(_lastName);
            _firstName.Leave -= FirstName_Leave;
            _firstName.Leave += FirstName_Leave;
            _lastName.Leave -= LastName_Leave;
            _lastName.Leave += LastName_Leave;
            _firstName.TextChanged -= AnyName_TextChanged;
            _firstName.TextChanged += AnyName_TextChanged;
            _lastName.TextChanged -= AnyName_TextChanged;
            _lastName.TextChanged += AnyName_TextChanged;
            if (_preferredName != null)
            {
                _preferredName.TextChanged -= AnyName_TextChanged;
                _preferredName.TextChanged += AnyName_TextChanged;
            }

            // Disappear completely — zero size so the page's existing layout is unchanged.
            Visible = false;
            Size = new Size(0, 0);
        }

        /// <summary>Validates the phone and (when shown) email boxes.</summary>
        public bool TryValidate(out string message)
        {
            // With phone hidden or absent, the contact is validated as empty, so the validator
            // still decides whether that is acceptable.
            if (_namesOnly || _phone == null)
            {
                return PersonValidator.TryValidateContact(string.Empty, string.Empty, out message);
            }

            // A hidden email box is validated as empty even when it holds text.
            string email = _showEmail && _email != null ? _email.Text ?? string.Empty : string.Empty;
            return PersonValidator.TryValidateContact(_phone.Text ?? string.Empty, email, out message);
        }

        /// <summary>Places the Matches caption and list directly under another control,
        /// inside that control's parent. Left / width default to the anchor's own;
        /// height 0 uses 100; gap 0 uses <see cref="MatchListTopGap"/>.</summary>
        public void DockMatchesUnder(Control anchor, string caption = "Matches",
            int left = -1, int width = 0, int height = 0, int gap = 0)
        {
            // An anchor without a parent gives no panel to host the list, so the call does
            // nothing.
            if (anchor?.Parent == null)
            {
                return;
            }

            // The panel of the ANCHOR — anchors live in different cells/panels.
            Control panel = anchor.Parent;

            _matchCaption.Text = string.IsNullOrWhiteSpace(caption) ? "Matches" : caption;
            // The caption and list are moved into the anchor's own panel, which takes them out of
            // any earlier parent. Adding them only when the parent differs keeps them from being
            // added twice.
            if (_matchCaption.Parent != panel)
            {
                panel.Controls.Add(_matchCaption);
            }
            if (_matches.Parent != panel)
            {
                panel.Controls.Add(_matches);
            }

            int x = left >= 0 ? left : anchor.Left;
            int w = width > 0 ? width : anchor.Width;
            int gapPx = gap > 0 ? gap : MatchListTopGap;
            _matchCaption.Location = new Point(x, anchor.Bottom + 2);
            // The caption fills the gap above the list, two pixels below the anchor, and is at
            // least one pixel tall. With the default gap of 24, it is 22 pixels tall.
            _matchCaption.Size = new Size(w, Math.Max(1, gapPx - 2));
            _matches.Location = new Point(x, anchor.Bottom + gapPx);
            _matches.Size = new Size(w, NameLookupRules.MatchListHeight(
                _matches, height > 0 ? height : 100));
            // The handler is removed before it is added, so calling this method again never makes
            // one click raise the pick twice.
            _matches.SelectedIndexChanged -= Matches_SelectedIndexChanged;
            _matches.SelectedIndexChanged += Matches_SelectedIndexChanged;

            _matchCaption.BringToFront();
            _matches.BringToFront();
        }

        /// <summary>Fills the Matches list and shows it when it has rows.</summary>
        public void SetMatches(IEnumerable items, string displayMember = null)
        {
            // PeopleRows returns null unless every non-null row is a Person, so grouping with ties
            // and the fixed display members apply only to a pure Person list. Other rows keep the
            // caller's displayMember.
            var list = PeopleRows(items);
            // An empty Person list still goes through this branch, and the list then stays hidden
            // because it has no rows.
            if (list != null && ShowHouseholdInMatches)
            {
                items = list;
                displayMember = "SearchLabel";
            }
            else if (list != null)
            {
                items = PersonIdentity.WithPersonTies(list, null);
                displayMember = "ListLabel";
            }

            // The flag stays set until finally, so clearing and refilling the list, which can move
            // SelectedIndex, never counts as a pick, even if adding a row throws.
            _bindingMatches = true;
            try
            {
                _matches.DisplayMember = displayMember ?? string.Empty;
                _matches.BeginUpdate();
                _matches.Items.Clear();
                if (items != null)
                {
                    foreach (object row in items)
                    {
                        if (row != null)
                        {
                            _matches.Items.Add(row);
                        }
                    }
                }
                _matches.EndUpdate();

                bool any = _matches.Items.Count > 0;
                _matches.Visible = any;
                _matchCaption.Visible = any;
                if (any)
                {
                    // The list is moved over the announced target before the height check, and
                    // then both the caption and the list are brought in front of the controls they
                    // cover.
                    PlaceOverTarget();
                    // Never shorter than the list's minimum height.
                    if (_matches.Height < NameLookupRules.MatchListHeight(_matches, 0))
                    {
                        _matches.Height = NameLookupRules.MatchListHeight(_matches, 0);
                    }
                    _matchCaption.BringToFront();
                    _matches.BringToFront();
                }
            }
            finally
            {
                _bindingMatches = false;
            }
        }

        /// <summary>Host announces the control the caption and list are placed over
        /// whenever matches are filled.</summary>
        public void ShowMatchesOver(Control target)
        {
            _overTarget = target;
        }

        private void PlaceOverTarget()
        {
            Control target = _overTarget;
            Control panel = _matches.Parent;
            if (target == null || panel == null || target.IsDisposed || target.Parent == null)
            {
                return;
            }

            try
            {
                // TopOver can return null, for instance when the target cannot be placed relative
                // to the list's panel, and then the list stays where DockMatchesUnder put it.
                int? top = NameLookupRules.TopOver(panel, target);
                if (!top.HasValue)
                {
                    return;
                }

                // Keep room for the caption above the list.
                int visualTop = Math.Max(MatchListTopGap, top.Value);
                int x = _matches.Left;
                _matchCaption.Location = new Point(x, visualTop - MatchListTopGap + 2);
                _matches.Location = new Point(x, visualTop);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The Matches list could not be placed over the next field.", ex);
            }
        }

        /// <summary>Escape hides Matches while a name box has focus.</summary>
        private void WireMatchEscape(TextBox box)
        {
            if (box == null)
            {
                return;
            }

            box.KeyDown -= NameBox_EscapeMatches;
            box.KeyDown += NameBox_EscapeMatches;
        }

        private void NameBox_EscapeMatches(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape && MatchesOpen)
            {
                HideMatches();
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>Runs the lookup now from the current name boxes.</summary>
        public void RefreshPeopleLookup()
        {
            _lookupTimer?.Stop();
            RunLookup();
        }

        /// <summary>True while the pointer is over the visible Matches list.</summary>
        public bool PointerIsOverMatches()
        {
            if (!_matches.Visible)
            {
                return false;
            }

            Point pointer = _matches.PointToClient(Cursor.Position);
            return _matches.ClientRectangle.Contains(pointer);
        }

        private static List<PeopleDatabase.Person> PeopleRows(IEnumerable items)
        {
            if (items == null)
            {
                return null;
            }

            List<PeopleDatabase.Person> rows = new List<PeopleDatabase.Person>();
            foreach (object row in items)
            {
                if (row == null)
                {
                    continue;
                }

                if (row is PeopleDatabase.Person person)
                {
                    rows.Add(person);
                    continue;
                }

                return null;
            }

            return rows;
        }

        /// <summary>Typing in the boxes fills the list with local people, and choosing one
        /// fills the boxes and remembers the person. Optional <paramref name="lookup"/> feeds
        /// a program's own list (takes the first and last name prefixes); without it the
        /// local people database is searched.</summary>
        public void StartPeopleLookup(Func<string, string, IEnumerable> lookup = null,
            bool dockUnderSelf = true)
        {
            _liveLookup = true;
            _lookup = lookup;
            // An attached control has zero size, so docking under it would put the list at the
            // control's empty spot. Attached hosts must call DockMatchesUnder themselves.
            _dockUnderSelf = dockUnderSelf && !_attached;
            EnsureMatchDock();
        }

        /// <summary>Adds this control to <paramref name="parent"/> as a names-only
        /// picker at the given spot and starts the lookup.</summary>
        public void PlaceNamesOnly(Control parent, int x, int y, int width)
        {
            // A blank name, or the default type name, is replaced with "PersonPicker". A name the
            // caller already set is kept.
            Name = string.IsNullOrEmpty(Name) || Name == "PersonNameContactControl" ? "PersonPicker" : Name;
            NamesOnly = true;
            ShowPreferred = false;
            Font = new Font("Segoe UI", 14f);
            Location = new Point(x, y);
            // The width is at least 360, which matches the names-only MinimumSize.
            Size = new Size(Math.Max(360, width), 76);
            // Lookup starts after the control has been added to the parent, so EnsureMatchDock
            // runs both from OnParentChanged and from StartPeopleLookup. The second call only
            // repositions the list.
            parent.Controls.Add(this);
            StartPeopleLookup();
        }

        /// <summary>Leave deceased people out of the matches.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ActivePeopleOnly { get; set; }

        /// <summary>Hide the given people from the matches.
        /// Pass <c>null</c> / empty to clear.</summary>
        public void HidePeopleAlreadyInGroup(IEnumerable<int> personIds)
        {
            _hiddenPersonIds.Clear();
            if (personIds != null)
            {
                foreach (int id in personIds)
                {
                    // Ids of 0 or less are skipped, since they never belong to a linked person.
                    if (id > 0)
                    {
                        _hiddenPersonIds.Add(id);
                    }
                }
            }
            // An open list is refreshed right away so newly hidden people leave it without waiting
            // for more typing.
            if (_liveLookup)
            {
                RunLookup();
            }
        }

        private readonly HashSet<int> _hiddenPersonIds = new HashSet<int>();

        /// <summary>Show an existing person without treating it as a typed search.</summary>
        public void ShowPerson(PeopleDatabase.Person person)
        {
            // Rows without a real id are ignored, so this never links the control to an unsaved
            // person.
            if (person.PersonId <= 0)
            {
                return;
            }

            _applyingPick = true;
            SuppressLookup = true;
            try
            {
                FirstName = person.FirstName ?? string.Empty;
                LastName = person.LastName ?? string.Empty;
                if (_preferredName != null)
                {
                    PreferredName = person.PreferredName ?? string.Empty;
                }

                if (_phone != null)
                {
                    Phone = person.CellPhone ?? string.Empty;
                }

                if (_email != null)
                {
                    Email = person.Email ?? string.Empty;
                }

                // The loaded names are recorded as the capitalization baseline, so the helper is
                // not meant to recase them as if the operator had typed them.
                EntryCapitalization.RememberCurrentText(_firstName, _lastName);

                _personId = person.PersonId;
                _chosenPerson = person;
                HideMatches();
            }
            finally
            {
                _applyingPick = false;
                SuppressLookup = false;
            }
        }

        /// <summary>Fills the boxes with typed text and forgets any chosen person.
        /// The last word goes to Last Name, the rest to First Name.</summary>
        public void SetTypedName(string fullName)
        {
            _applyingPick = true;
            SuppressLookup = true;
            try
            {
                string text = (fullName ?? string.Empty).Trim();
                // Only the last space splits the name. For example, "Mary Ann Smith" gives first
                // "Mary Ann" and last "Smith". A single word, or text with no space after
                // trimming, all goes to First Name.
                int lastSpace = text.LastIndexOf(' ');
                if (lastSpace <= 0)
                {
                    FirstName = text;
                    LastName = string.Empty;
                }
                else
                {
                    FirstName = text.Substring(0, lastSpace).Trim();
                    LastName = text.Substring(lastSpace + 1).Trim();
                }

                _personId = 0;
                _chosenPerson = null;
                HideMatches();
            }
            finally
            {
                _applyingPick = false;
                SuppressLookup = false;
            }
        }

        /// <summary>Clear the chosen-person link and every shown name part.</summary>
        public void ClearPerson()
        {
            _applyingPick = true;
            SuppressLookup = true;
            try
            {
                FirstName = string.Empty;
                LastName = string.Empty;
                if (_preferredName != null)
                {
                    PreferredName = string.Empty;
                }

                if (_phone != null)
                {
                    Phone = string.Empty;
                }

                if (_email != null)
                {
                    Email = string.Empty;
                }

                _personId = 0;
                _chosenPerson = null;
                HideMatches();
            }
            finally
            {
                _applyingPick = false;
                SuppressLookup = false;
            }
        }

        /// <summary>Keep the displayed names; discard the database link.</summary>
        public void UnlinkPerson()
        {
            _personId = 0;
            _chosenPerson = null;
        }

        /// <summary>Restore a chosen person id; 0 or less clears the link. A chosen
        /// person with a different id is dropped.</summary>
        public void KeepPersonId(int personId)
        {
            if (personId <= 0)
            {
                _personId = 0;
                _chosenPerson = null;
                return;
            }

            // An id that differs from the stored row drops the row, so ChosenPerson never
            // describes someone other than PersonId. The same id keeps the row.
            if (_chosenPerson.HasValue && _chosenPerson.Value.PersonId != personId)
            {
                _chosenPerson = null;
            }

            _personId = personId;
        }

        /// <summary>Close the Matches list.</summary>
        public void HideMatches()
        {
            _lookupTimer?.Stop();
            _matches.Visible = false;
            _matchCaption.Visible = false;
        }

        /// <summary>True while the Matches list is showing candidate rows.</summary>
        public bool MatchesOpen => _matches.Visible && _matches.Items.Count > 0;

        /// <summary>True when <see cref="MatchesOpen"/> and a candidate is highlighted.</summary>
        public bool HasHighlightedMatch => MatchesOpen && _matches.SelectedIndex >= 0;

        // --- Touch search suggestions ----------------

        /// <summary>Switches the Matches list into touch style: big owner-drawn rows,
        /// a caption above, and focus never left on the list.</summary>
        /// <param name="caretBox">The box the caret returns to after a tap.</param>
        public void UseTouchSuggestions(TextBox caretBox)
        {
            _touchSuggestions = true;
            _matches.PreserveFocus = true;
            _matches.FocusOwner = caretBox;
            _matches.IntegralHeight = false;
            _matches.DrawMode = DrawMode.OwnerDrawFixed;
            int suggestionDpi = 96;
            // Reading DeviceDpi is guarded so a failure falls back to 96, the standard Windows
            // DPI.
            try { suggestionDpi = _matches.DeviceDpi; } catch (Exception) { suggestionDpi = 96; }
            // The row is never shorter than TouchMatchRowHeight, even at low DPI.
            _matches.ItemHeight = Math.Max(TouchMatchRowHeight, PrineZo.UI.OwnerDrawRow.Height(16f, suggestionDpi, 1, TouchMatchRowHeight));
            _matches.BorderStyle = BorderStyle.FixedSingle;
            _matches.BackColor = PrineZo.UI.RockTheme.Card;
            _matches.ForeColor = PrineZo.UI.RockTheme.Label;
            _matches.Font = new Font("Segoe UI", 16f, FontStyle.Regular, GraphicsUnit.Point);
            _matches.TabStop = false;
            _matchCaption.ForeColor = PrineZo.UI.RockTheme.Label;
            _matchCaption.BackColor = PrineZo.UI.RockTheme.Card;
            _matchCaption.Font = new Font("Segoe UI Semibold", 14f, FontStyle.Regular, GraphicsUnit.Point);
            _matches.DrawItem -= DrawTouchMatch;
            _matches.DrawItem += DrawTouchMatch;
            _matches.SameRowTapped -= TouchMatch_SameRowTapped;
            _matches.SameRowTapped += TouchMatch_SameRowTapped;
        }

        /// <summary>Point the return-to-caret target after this control is already in use.</summary>
        public void KeepCaretIn(TextBox caretBox)
        {
            if (caretBox != null)
            {
                _matches.FocusOwner = caretBox;
            }
        }

        /// <summary>Moves the highlighted match without firing MatchSelected per step.</summary>
        public void MoveMatchHighlight(int delta)
        {
            if (!MatchesOpen || delta == 0)
            {
                return;
            }

            int count = _matches.Items.Count;
            int current = _matches.SelectedIndex;
            // With nothing highlighted, down starts at the first row and up starts at the last.
            // Otherwise the move stops at either end rather than wrapping. For example, from 1
            // with a delta of -5 the highlight goes to 0.
            int next = current < 0
                ? (delta > 0 ? 0 : count - 1)
                : Math.Max(0, Math.Min(count - 1, current + delta));

            _highlightOnly = true;
            try
            {
                _matches.SelectedIndex = next;
                _matches.TopIndex = Math.Max(0, Math.Min(next, count - 1));
            }
            finally
            {
                _highlightOnly = false;
            }
        }

        /// <summary>Takes the highlighted match (the first row when none is highlighted)
        /// and fires MatchSelected. False when no matches are open.</summary>
        public bool AcceptHighlightedMatch()
        {
            if (!MatchesOpen)
            {
                return false;
            }

            // When nothing is highlighted, row 0 is selected under _highlightOnly so that
            // selecting it does not also run the pick handler. Only the explicit MatchSelected
            // below fires, and PersonChosen does not.
            if (_matches.SelectedIndex < 0)
            {
                _highlightOnly = true;
                try
                {
                    _matches.SelectedIndex = 0;
                }
                finally
                {
                    _highlightOnly = false;
                }
            }

            MatchSelected?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>Copies the first name into Preferred Name when Preferred Name is empty.</summary>
        public void FillPreferredFromFirst()
        {
            if (_preferredName == null || _firstName == null)
            {
                return;
            }

            // A preferred name that is already typed is never overwritten, and a blank first name
            // copies nothing.
            if (string.IsNullOrWhiteSpace(_preferredName.Text) && !string.IsNullOrWhiteSpace(_firstName.Text))
            {
                _preferredName.Text = _firstName.Text.Trim();
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            EnsureMatchDock();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Hiding the built-in control also closes the list, which lives in another parent. An
            // attached control is always hidden and must leave the list open.
            if (!_attached && !Visible)
            {
                HideMatches();
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            if (_attached)
            {
                return;
            }

            ApplyFont();
        }

        private void WireBuiltInBoxes()
        {
            EntryCapitalization.WireFirstLetter(_firstName, PointerIsOverMatches);
            EntryCapitalization.WireFirstLetter(_lastName, PointerIsOverMatches);
            WireMatchEscape(_firstName);
            WireMatchEscape(_lastName);
            _firstName.Leave += FirstName_Leave;
            _lastName.Leave += LastName_Leave;
            _phone.TextChanged += Phone_TextChanged;
            _firstName.TextChanged += AnyName_TextChanged;
            _lastName.TextChanged += AnyName_TextChanged;
            _preferredName.TextChanged += AnyName_TextChanged;
        }

        private void ApplyFont()
        {
            if (_firstName == null)
            {
                return;
            }

            _firstName.Font = Font;
            _lastName.Font = Font;
            _preferredName.Font = Font;
            _phone.Font = Font;
            _email.Font = Font;

            // Labels are four points smaller than the boxes, but never below 10pt. For example,
            // 16pt boxes get 12pt labels, and 12pt boxes get 10pt labels.
            var labelFont = new Font(Font.FontFamily, Math.Max(10f, Font.Size - 4f), Font.Style);
            _firstLabel.Font = labelFont;
            _lastLabel.Font = labelFont;
            _preferredLabel.Font = labelFont;
            _phoneLabel.Font = labelFont;
            _emailLabel.Font = labelFont;
        }

        private void FirstName_Leave(object sender, EventArgs e)
        {
            EntryCapitalization.ApplyNow(_firstName);
            FillPreferredFromFirst();
            LeftField = "first";
            NamesLeave?.Invoke(this, EventArgs.Empty);
        }

        private void LastName_Leave(object sender, EventArgs e)
        {
            EntryCapitalization.ApplyNow(_lastName);
            LeftField = "last";
            NamesLeave?.Invoke(this, EventArgs.Empty);
        }

        private void AnyName_TextChanged(object sender, EventArgs e)
        {
            NamesChanged?.Invoke(this, EventArgs.Empty);
            // NamesChanged fires for every change, including the control's own writes. Only typing
            // by the operator starts a lookup.
            if (!_liveLookup || _applyingPick || SuppressLookup)
            {
                return;
            }

            // Typing away from the chosen person un-chooses them.
            NoteTypedAwayFromChosen();
            ScheduleLookup();
        }

        /// <summary>
        /// Only a selection made by the operator counts as a pick. Filling the list,
        /// MoveMatchHighlight and AcceptHighlightedMatch all set a guard flag first so this handler
        /// ignores them.
        /// </summary>
        private void Matches_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selection changed from code (filling the list or moving the highlight)
            // never fires MatchSelected.
            if (_bindingMatches || _highlightOnly || _matches.SelectedIndex < 0)
            {
                return;
            }

            // A real person row during a live lookup is linked and, when FillOnPick is on, copied
            // into the boxes before MatchSelected fires. Any other row, such as one from a custom
            // feed, only raises MatchSelected.
            if (_liveLookup && _matches.SelectedItem is PeopleDatabase.Person person && person.PersonId > 0)
            {
                // Fill the boxes BEFORE MatchSelected, so its handlers see the picked person.
                bool suppressedBefore = SuppressLookup;
                SuppressLookup = true;
                // A lookup still waiting on the timer would otherwise fire after the pick and
                // reopen the list over the filled boxes.
                _lookupTimer?.Stop();
                try
                {
                    ApplyChosenPerson(person);
                    MatchSelected?.Invoke(this, EventArgs.Empty);
                    // PersonChosen is checked again after MatchSelected because a MatchSelected
                    // handler can call UnlinkPerson or ClearPerson and reset the id to 0.
                    if (_personId > 0)
                    {
                        PersonChosen?.Invoke(this, EventArgs.Empty);
                    }
                }
                finally
                {
                    SuppressLookup = suppressedBefore;
                }

                return;
            }

            MatchSelected?.Invoke(this, EventArgs.Empty);
        }

        private void EnsureMatchDock()
        {
            if (!_dockUnderSelf || Parent == null)
            {
                return;
            }

            DockMatchesUnder(this, Strings.PersonNameContactControl__matchCaption_Text);
        }

        private void ScheduleLookup()
        {
            if (_lookupTimer == null)
            {
                // Each keystroke restarts the 250 ms wait, so a lookup runs only after typing has
                // paused for 250 ms. The timer is made on first use and disposed with the control.
                _lookupTimer = new System.Windows.Forms.Timer { Interval = 250 };
                _lookupTimer.Tick += (_, _) =>
                {
                    _lookupTimer.Stop();
                    RunLookup();
                };
            }

            _lookupTimer.Stop();
            _lookupTimer.Start();
        }

        /// <summary>
        /// This is the one place the list is filled from typing. Every path through it either hides
        /// the list, empties it, or replaces its rows.
        /// </summary>
        private void RunLookup()
        {
            // Only look up while the boxes are on screen.
            bool onScreen = _attached
                ? _firstName != null && _firstName.Visible
                : Visible;
            // While a pick is being written, or while lookups are suppressed or the boxes are
            // hidden, any open list is closed rather than left showing stale rows.
            if (!_liveLookup || _applyingPick || SuppressLookup || !onScreen)
            {
                HideMatches();
                return;
            }

            string first = FirstName.Trim();
            string last = LastName.Trim();
            // A hidden Preferred box keeps the first name copied on leaving First Name, or the
            // preferred name ShowPerson wrote, so only a shown one narrows the search.
            string preferred = _preferredName != null && _preferredName.Visible ? PreferredName.Trim() : string.Empty;
            if (!NameLookupRules.LongEnough(first)
                && !NameLookupRules.LongEnough(last)
                && !NameLookupRules.LongEnough(preferred))
            {
                // With no name long enough to search, an empty list is set so the list and caption
                // hide. Calling SetMatches(null) also clears the rows left from the previous
                // search.
                SetMatches(null);
                return;
            }

            // The list stays closed while the boxes still show the chosen person. A preferred name
            // that is under two characters, matches the person's own, or just repeats the first
            // name does not count as typing away.
            if (_chosenPerson.HasValue
                && SameText(first, _chosenPerson.Value.FirstName)
                && SameText(last, _chosenPerson.Value.LastName)
                && (preferred.Length < 2
                    || SameText(preferred, _chosenPerson.Value.PreferredName)
                    || SameText(preferred, first)))
            {
                HideMatches();
                return;
            }

            string firstPrefix = NameLookupRules.Prefix(first);
            string lastPrefix = NameLookupRules.Prefix(last);
            string preferredPrefix = NameLookupRules.Prefix(preferred);
            // When the first name is too short but the preferred name is not, the preferred prefix
            // is searched as the first name, so typing only a nickname still finds people. For
            // example, first "" and preferred "Bo" search with first prefix "Bo" and an empty
            // preferred prefix.
            if (firstPrefix.Length < 2 && preferredPrefix.Length >= 2)
            {
                firstPrefix = preferredPrefix;
                preferredPrefix = string.Empty;
            }
            else if (string.Equals(
                preferredPrefix,
                firstPrefix,
                StringComparison.OrdinalIgnoreCase))
            {
                preferredPrefix = string.Empty;
            }

            // A custom feed gets only the first and last prefixes. The preferred prefix is passed
            // only to the local people database search.
            IEnumerable rows = _lookup != null
                ? _lookup(firstPrefix, lastPrefix)
                : PeopleDatabase.Instance.SearchPeopleByNamePrefix(firstPrefix, lastPrefix, preferredPrefix);
            // The deceased filter runs before the hidden-people filter, and both pass a feed's
            // rows through unchanged as soon as one row is not a Person.
            if (ActivePeopleOnly)
            {
                rows = WithoutDeceased(rows);
            }
            SetMatches(WithoutHidden(rows));
        }

        private static IEnumerable WithoutDeceased(IEnumerable items)
        {
            if (items == null)
            {
                return null;
            }

            // When nobody is listed as deceased, the rows are returned as they came, with no
            // copying.
            HashSet<int> deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();
            if (deceased.Count == 0)
            {
                return items;
            }

            List<PeopleDatabase.Person> kept = new List<PeopleDatabase.Person>();
            foreach (object row in items)
            {
                // A feed of mixed or non-Person rows is returned whole, so rows already copied
                // into kept are discarded and no row is filtered.
                if (row is not PeopleDatabase.Person person)
                {
                    return items;
                }
                if (PersonStatus.IsActive(person.PersonId, deceased))
                {
                    kept.Add(person);
                }
            }
            return kept;
        }

        /// <summary>Removes the hidden people when the rows are People. A feed that
        /// returns something else is passed through untouched.</summary>
        private IEnumerable WithoutHidden(IEnumerable items)
        {
            if (items == null || _hiddenPersonIds.Count == 0)
            {
                return items;
            }

            List<PeopleDatabase.Person> kept = new List<PeopleDatabase.Person>();
            foreach (object row in items)
            {
                if (row is not PeopleDatabase.Person person)
                {
                    return items;
                }
                if (!_hiddenPersonIds.Contains(person.PersonId))
                {
                    kept.Add(person);
                }
            }
            return kept;
        }

        private void NoteTypedAwayFromChosen()
        {
            if (!_chosenPerson.HasValue)
            {
                return;
            }

            PeopleDatabase.Person chosen = _chosenPerson.Value;
            // Only first and last name break the link. Edits to preferred name, phone or email
            // keep the chosen person.
            if (!SameText(FirstName, chosen.FirstName) || !SameText(LastName, chosen.LastName))
            {
                _personId = 0;
                _chosenPerson = null;
            }
        }

        private void ApplyChosenPerson(PeopleDatabase.Person person)
        {
            _personId = person.PersonId;
            _chosenPerson = person;

            // With FillOnPick off only the link is kept; the boxes stay as typed.
            if (_fillOnPick)
            {
                bool suppressedBefore = SuppressLookup;
                _applyingPick = true;
                SuppressLookup = true;
                try
                {
                    FirstName = person.FirstName ?? string.Empty;
                    LastName = person.LastName ?? string.Empty;
                    // Boxes that are hidden or absent are not overwritten, so fields that are off
                    // keep whatever the host had in them.
                    if (_preferredName != null && _showPreferred)
                    {
                        PreferredName = person.PreferredName ?? string.Empty;
                    }
                    if (_phone != null && !_namesOnly)
                    {
                        Phone = person.CellPhone ?? string.Empty;
                    }
                    if (_email != null && _showEmail && !_namesOnly)
                    {
                        Email = person.Email ?? string.Empty;
                    }
                    EntryCapitalization.RememberCurrentText(_firstName, _lastName);
                    HideMatches();
                }
                finally
                {
                    _applyingPick = false;
                    SuppressLookup = suppressedBefore;
                }
            }
        }

        private static bool SameText(string left, string right)
        {
            return string.Equals((left ?? string.Empty).Trim(), (right ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private void DrawTouchMatch(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= _matches.Items.Count)
            {
                return;
            }

            // The highlighted row is drawn in the theme's primary color with white text. The text
            // is inset 16 pixels on the left and 8 on the right, and NoPrefix keeps an "&" in a
            // name from being shown as an underline.
            bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            Color background = selected ? PrineZo.UI.RockTheme.Primary : PrineZo.UI.RockTheme.Card;
            Color foreground = selected ? Color.White : PrineZo.UI.RockTheme.Label;
            using (var fill = new SolidBrush(background))
            {
                e.Graphics.FillRectangle(fill, e.Bounds);
            }

            string text = _matches.GetItemText(_matches.Items[e.Index]);
            var textBounds = new Rectangle(
                e.Bounds.X + 16,
                e.Bounds.Y,
                Math.Max(0, e.Bounds.Width - 24),
                e.Bounds.Height);
            TextRenderer.DrawText(e.Graphics, text, e.Font, textBounds, foreground,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
        }

        /// <summary>Second tap on the row that is already highlighted — the pick.</summary>
        private void TouchMatch_SameRowTapped(object sender, EventArgs e)
        {
            AcceptHighlightedMatch();
        }

        private void Phone_TextChanged(object sender, EventArgs e)
        {
            if (_formattingPhone || _phone == null)
            {
                return;
            }

            string text = _phone.Text ?? string.Empty;
            // The mask is applied only when the validator accepts the text for it, so other text
            // is left as typed.
            if (!PersonValidator.ShouldApplyTenDigitMask(text))
            {
                return;
            }

            // Writing the formatted text raises TextChanged again, and this flag stops that from
            // running the formatter again.
            _formattingPhone = true;
            try
            {
                string formatted = new FormatPhoneNumber().AsEntered(text);
                if (!string.Equals(formatted, _phone.Text, StringComparison.Ordinal))
                {
                    _phone.Text = formatted;
                    // The caret is moved to the end because replacing Text would otherwise put it
                    // at the start in the middle of typing.
                    _phone.SelectionStart = _phone.Text.Length;
                }
            }
            finally
            {
                _formattingPhone = false;
            }
        }

        private void ApplyVisibility()
        {
            if (_attached)
            {
                // Borrowed boxes belong to the host page; their visibility is its business.
                return;
            }

            _preferredLabel.Visible = _showPreferred;
            _preferredName.Visible = _showPreferred;
            bool phoneShown = !_namesOnly;
            _phoneLabel.Visible = phoneShown;
            _phone.Visible = phoneShown;
            _emailLabel.Visible = phoneShown && _showEmail;
            _email.Visible = phoneShown && _showEmail;
            // The names-only minimum size matches the smaller size set by PlaceNamesOnly.
            MinimumSize = _namesOnly ? new Size(360, 72) : new Size(480, 140);
        }

        private static void SetReadOnly(TextBox box, bool readOnly)
        {
            if (box != null)
            {
                box.ReadOnly = readOnly;
            }
        }

        /// <summary>The Matches ListBox. In touch mode the whole row is the target,
        /// a second tap on the highlighted row takes it, and focus stays in the caret box.</summary>
        private sealed class TouchMatchList : ListBox
        {
            /// <summary>Fires when the row that is already highlighted is tapped again —
            /// ListBox raises no SelectedIndexChanged for that gesture.</summary>
            public event EventHandler SameRowTapped;

            [Browsable(false),
             DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public bool PreserveFocus { get; set; }

            [Browsable(false),
             DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public TextBox FocusOwner { get; set; }

            /// <summary>
            /// With PreserveFocus off the stock ListBox click runs; with it on the base handler is
            /// skipped and selection is set by hand, so a tap on an already highlighted row can be
            /// told apart from a first tap.
            /// </summary>
            protected override void OnMouseDown(MouseEventArgs e)
            {
                if (!PreserveFocus)
                {
                    base.OnMouseDown(e);
                    return;
                }

                int index = IndexFromPoint(e.Location);
                // Tap the highlighted row = take it.
                if (index >= 0 && index < Items.Count)
                {
                    // A tap on a different row changes SelectedIndex, which raises
                    // SelectedIndexChanged and so reaches Matches_SelectedIndexChanged as a user
                    // choice, because neither _bindingMatches nor _highlightOnly is set here.
                    if (SelectedIndex != index)
                    {
                        SelectedIndex = index;
                    }
                    else
                    {
                        SameRowTapped?.Invoke(this, EventArgs.Empty);
                    }
                }
                // Focus goes back to the caret box after every tap, including a tap on empty space
                // below the last row.
                FocusOwner?.Focus();
            }

            /// <summary>
            /// Focus that reaches the list some other way, such as a click on the scroll bar, is
            /// handed straight back to the caret box.
            /// </summary>
            protected override void OnGotFocus(EventArgs e)
            {
                base.OnGotFocus(e);
                if (PreserveFocus)
                {
                    FocusOwner?.Focus();
                }
            }

            /// <summary>
            /// The list answers a mouse click without becoming active, so the caret box keeps
            /// keyboard focus through a tap.
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                // WM_MOUSEACTIVATE → MA_NOACTIVATE: the list never takes activation.
                if (PreserveFocus && m.Msg == 0x0021)
                {
                    m.Result = (IntPtr)3;
                    return;
                }

                base.WndProc(ref m);
            }
        }
    }
}
