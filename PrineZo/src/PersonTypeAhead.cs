/*
 * Attaches a pop-up list of matching people to a name text box; typing restarts a 250 ms timer,
 * and when it fires Lookup searches by name prefix, filters, and places a caption and list under
 * or above the box. Picking a match by click or Enter writes the name into the box, records
 * Selected and raises Picked. Editing the text after a pick clears Selected and raises Cleared.
 * SetPerson changes the text under a suppress flag so its own change neither clears the selection
 * nor starts a search.
 */
using System.Linq;
using PrineZo.CustomControls;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// One shared type-ahead for a text box that holds a person's name. Shortly
    /// after typing stops it asks
    /// <see cref="PeopleDatabase.SearchPeopleByNamePrefix"/> for people whose
    /// first or last name starts with what was typed (or, with two words, whose
    /// first and last names start with them), and shows up to fifty matches
    /// beneath the box.
    /// </summary>
    public sealed class PersonTypeAhead : System.IDisposable
    {
        private readonly System.Windows.Forms.TextBox _box;
        private readonly System.Windows.Forms.ListBox _list;
        private readonly System.Windows.Forms.Label _caption;
        private readonly System.Windows.Forms.Timer _lookupTimer;
        /// <summary>
        /// True only while SetPerson is changing the box text, so Box_TextChanged ignores that
        /// change.
        /// </summary>
        private bool _suppress;

        /// <summary>
        /// Optional narrowing of the matches; only people it accepts are offered.
        /// </summary>
        public System.Func<PeopleDatabase.Person, bool> Filter { get; set; }

        /// <summary>
        /// Person is a value type here, so "nothing picked" is held as a null Nullable rather than
        /// a null reference.
        /// </summary>
        public System.Nullable<PeopleDatabase.Person> Selected { get; private set; }

        public event System.EventHandler Picked;
        public event System.EventHandler Cleared;

        public PersonTypeAhead(System.Windows.Forms.TextBox box, System.Windows.Forms.Control host)
        {
            _box = box;
            _caption = new System.Windows.Forms.Label
            {
                Text = Strings.Get("PersonTypeAhead_Matches"),
                AutoSize = false,
                Height = 24,
                Visible = false,
                BackColor = System.Drawing.SystemColors.Info,
                Font = new System.Drawing.Font("Segoe UI", 11F),
            };
            _list = new System.Windows.Forms.ListBox
            {
                Visible = false,
                IntegralHeight = false,
                Font = new System.Drawing.Font("Segoe UI", 14F),
                ItemHeight = 32,
                DisplayMember = "ListLabel",
            };
            // The list and caption are added to the host rather than to the box's own parent, so
            // Lookup converts coordinates into the host's space when placing them.
            LorleVelToolTips.Set(_list, "PersonTypeAhead_Matches_Tip", false);
            host.Controls.Add(_list);
            host.Controls.Add(_caption);

            _lookupTimer = new System.Windows.Forms.Timer { Interval = 250 };
            // Stopping the timer first makes each pause fire one lookup, not a repeating one.
            _lookupTimer.Tick += (s, e) => { _lookupTimer.Stop(); Lookup(); };

            _box.TextChanged += Box_TextChanged;
            _box.KeyDown += Box_KeyDown;
            // Hiding is deferred with BeginInvoke because clicking the list moves focus to it; by
            // the time the queued check runs, a focused list means the user is picking, so it
            // stays open.
            _box.Leave += (s, e) => { if (!_list.Focused && _box.IsHandleCreated) _box.BeginInvoke(new System.Windows.Forms.MethodInvoker(() => { if (!_list.Focused) Hide(); })); };
            _list.Click += (s, e) => Pick();
            _list.KeyDown += (s, e) =>
            {
                if (e.KeyCode == System.Windows.Forms.Keys.Enter) { Pick(); e.Handled = true; }
            };
        }

        /// <summary>Sets the person without firing the lookup.</summary>
        public void SetPerson(System.Nullable<PeopleDatabase.Person> person, string text)
        {
            _suppress = true;
            try
            {
                _lookupTimer.Stop();
                _box.Text = text ?? string.Empty;
                Selected = person;
                Hide();
            }
            finally
            {
                _suppress = false;
            }
        }

        public void Hide()
        {
            _lookupTimer.Stop();
            _list.Visible = false;
            _caption.Visible = false;
        }

        private void Box_TextChanged(object sender, System.EventArgs e)
        {
            if (_suppress) return;
            // Any edit after a pick voids it: Selected becomes null and Cleared fires once, since
            // Selected is already null on later keystrokes.
            if (Selected != null) { Selected = null; Cleared?.Invoke(this, System.EventArgs.Empty); }

            _lookupTimer.Stop();
            // A search starts only when either the first word or the whole text passes LongEnough;
            // otherwise any open list is hidden and no timer runs.
            if (!NameLookupRules.LongEnough(FirstWord(_box.Text)) && !NameLookupRules.LongEnough(_box.Text))
            {
                Hide();
                return;
            }
            _lookupTimer.Start();
        }

        private void Box_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (!_list.Visible) return;
            if (e.KeyCode == System.Windows.Forms.Keys.Down || e.KeyCode == System.Windows.Forms.Keys.Up)
            {
                // Moves one row and clamps to the list; from no selection (-1), Down selects row
                // 0, and Up from row 0 stays at 0.
                int next = _list.SelectedIndex + (e.KeyCode == System.Windows.Forms.Keys.Down ? 1 : -1);
                _list.SelectedIndex = System.Math.Max(0, System.Math.Min(_list.Items.Count - 1, next));
                e.Handled = true;
                return;
            }
            if (e.KeyCode == System.Windows.Forms.Keys.Enter && _list.SelectedIndex >= 0)
            {
                Pick();
                e.Handled = true;
                // SuppressKeyPress keeps the Enter from also reaching the box as a key press after
                // the pick.
                e.SuppressKeyPress = true;
                return;
            }
            if (e.KeyCode == System.Windows.Forms.Keys.Escape) { Hide(); e.Handled = true; }
        }

        private static string FirstWord(string text)
        {
            string trimmed = (text ?? string.Empty).Trim();
            int space = trimmed.IndexOf(' ');
            // Only a space after at least one character splits the text; "Ann Lee" gives "Ann",
            // and a single word comes back whole.
            return space > 0 ? trimmed.Substring(0, space) : trimmed;
        }

        private void Lookup()
        {
            string text = (_box.Text ?? string.Empty).Trim();
            System.Collections.Generic.List<PeopleDatabase.Person> matches;
            try
            {
                int space = text.IndexOf(' ');
                // With a space, the part before it is a first-name prefix and everything after it,
                // including further spaces, is a last-name prefix.
                if (space > 0)
                {
                    matches = PeopleDatabase.Instance.SearchPeopleByNamePrefix(
                        NameLookupRules.Prefix(text.Substring(0, space)),
                        NameLookupRules.Prefix(text.Substring(space + 1)), "");
                }
                else
                {
                    // With one word, two searches run, one treating it as a first-name prefix and
                    // one as a last-name prefix; duplicates are merged by PersonId, keeping the
                    // first one found.
                    matches = PeopleDatabase.Instance.SearchPeopleByNamePrefix(NameLookupRules.Prefix(text), string.Empty, "")
                        .Concat(PeopleDatabase.Instance.SearchPeopleByNamePrefix(string.Empty, NameLookupRules.Prefix(text), ""))
                        .GroupBy(p => p.PersonId).Select(g => g.First()).ToList();
                }
            }
            catch (System.Exception ex)
            {
                SimpleFileLogger.LogWarning("Name type-ahead lookup failed.", ex);
                // A failed search is logged and treated like no matches, so the list simply hides.
                matches = new System.Collections.Generic.List<PeopleDatabase.Person>();
            }
            if (Filter != null) matches = matches.Where(Filter).ToList();

            // The list is also hidden when the box has lost focus while the timer was waiting.
            if (matches.Count == 0 || !_box.Focused) { Hide(); return; }

            _list.BeginUpdate();
            _list.Items.Clear();
            foreach (var person in matches.Take(50)) _list.Items.Add(person);
            _list.EndUpdate();

            var host = _list.Parent;
            var point = host.PointToClient(_box.Parent.PointToScreen(new System.Drawing.Point(_box.Left, _box.Bottom)));
            int visibleRows = System.Math.Min(5, System.Math.Max(1, _list.Items.Count));
            // Up to five rows are shown; eight matches give 5 × 32 + 6 = 166 pixels, and the list
            // scrolls for the rest.
            int listHeight = visibleRows * _list.ItemHeight + 6;
            // If the 24-pixel caption plus the list would run past the host's bottom edge, both
            // are placed above the box instead, never above the host's top.
            if (point.Y + 24 + listHeight > host.ClientSize.Height)
                point.Y = System.Math.Max(0, host.PointToClient(_box.Parent.PointToScreen(new System.Drawing.Point(_box.Left, _box.Top))).Y - 24 - listHeight);
            _caption.Bounds = new System.Drawing.Rectangle(point.X, point.Y, System.Math.Max(_box.Width, 320), 24);
            _list.Bounds = new System.Drawing.Rectangle(point.X, point.Y + 24, System.Math.Max(_box.Width, 320), listHeight);
            _caption.Visible = true;
            _list.Visible = true;
            _caption.BringToFront();
            _list.BringToFront();
        }

        private void Pick()
        {
            if (!(_list.SelectedItem is PeopleDatabase.Person person)) return;
            _lookupTimer.Stop();
            // The box gets the first and last name, not the preferred name, and SetPerson hides
            // the list without starting a new search.
            SetPerson(person, (person.FirstName + " " + person.LastName).Trim());
            Picked?.Invoke(this, System.EventArgs.Empty);
            // Focus returns to the box with the caret at the end so typing can go on after a pick.
            if (_box.CanFocus) { _box.Focus(); _box.SelectionStart = _box.TextLength; }
        }

        public void Dispose()
        {
            // Only the timer is disposed here; the list and caption stay in the host's controls.
            _lookupTimer.Stop();
            _lookupTimer.Dispose();
        }
    }
}
