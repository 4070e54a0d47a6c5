/*
 * Two modal WinForms dialogs for the worship deck settings. The first edits one generated deck
 * definition: its static Edit builds the form from the current definition, shows it through
 * OwnedDialog, and only on OK reads the fields back into a new definition, with null meaning
 * cancelled. The second lets the team tick and reorder at most six main kinds: it lists the
 * current kinds first, then the rest of the palette, and its Edit returns the ticked kinds in list
 * order, or null on cancel. Neither dialog changes the definition or list it was given; each hands
 * back a fresh value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using PrineZo.UI;

namespace PrineZo
{
    /// <summary>Edits one generated deck definition: a name, an
    /// importer code, the services it feeds, and where it goes in
    /// the main deck.</summary>
    public sealed class FormGeneratedDeckEdit : Form
    {
        public static GeneratedDeckDefinition Edit(
            Form owner, GeneratedDeckDefinition current,
            IReadOnlyList<string> serviceNames)
        {
            // The using disposes the form only after Result has been read inside the same
            // expression, so the fields are still live when they are copied out; any result other
            // than OK gives null.
            using (var form = new FormGeneratedDeckEdit(current, serviceNames))
                return OwnedDialog.Show(owner, form)
                    == DialogResult.OK ? form.Result() : null;
        }

        private readonly TextBox _name = new TextBox
        { Name = "TextDeckName" };
        private readonly ComboBox _source = new ComboBox
        { Name = "ComboDeckSource", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox _services = new TextBox
        { Name = "TextDeckServices" };
        private readonly ComboBox _position = new ComboBox
        { Name = "ComboDeckPosition", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox _after = new TextBox
        { Name = "TextDeckAfter" };
        private readonly TextBox _folder = new TextBox
        { Name = "TextDeckFolder" };
        private readonly TextBox _template = new TextBox
        { Name = "TextDeckTemplate" };
        /// <summary>
        /// Source codes in the same order as the _source items added below, so a combo index maps
        /// straight to a code here and back.
        /// </summary>
        private readonly string[] _codes =
        { "check-email", "website", "prayer", "calendar", "manual", "folder" };

        private FormGeneratedDeckEdit(
            GeneratedDeckDefinition current, IReadOnlyList<string> serviceNames)
        {
            Text = Strings.Get("Worship_DeckEditTitle");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false; MinimizeBox = false;
            ClientSize = new Size(640, 460);
            StartPosition = FormStartPosition.CenterParent;
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 11F);

            string[] labels =
            {
                "Worship_DeckName", "Worship_DeckSource",
                "Worship_DeckServices", "Worship_DeckPosition",
                "Worship_DeckAfter", "Worship_DeckFolder",
                "Worship_DeckTemplate"
            };
            // Fields, labels and tips are matched by index, so all three arrays must keep the same
            // order and length.
            Control[] fields = { _name, _source, _services, _position, _after,
                _folder, _template };
            // Each field's hover names what it controls.
            string[] tips =
            {
                "Worship_DeckName_ToolTip", "Worship_DeckSource_ToolTip",
                "Worship_DeckServices_ToolTip", "Worship_DeckPosition_ToolTip",
                "Worship_DeckAfter_ToolTip", "Worship_DeckFolder_ToolTip",
                "Worship_DeckTemplate_ToolTip"
            };
            for (int i = 0; i < fields.Length; i++)
            {
                // Rows sit 52 pixels apart from 16, so the seventh field (i = 6) lands at 328; the
                // field is set 2 pixels higher to line up with its label text.
                var row = 16 + i * 52;
                var label = new Label { Text = Strings.Get(labels[i]),
                    Location = new Point(16, row), AutoSize = true,
                    ForeColor = Color.Black };
                fields[i].Location = new Point(220, row - 2);
                fields[i].Size = new Size(390, 28);
                Controls.Add(label); Controls.Add(fields[i]);
            }
            LorleVelToolTips.Set(_name, tips[0]);
            LorleVelToolTips.Set(_source, tips[1]);
            LorleVelToolTips.Set(_services, tips[2]);
            LorleVelToolTips.Set(_position, tips[3]);
            LorleVelToolTips.Set(_after, tips[4]);
            LorleVelToolTips.Set(_folder, tips[5]);
            LorleVelToolTips.Set(_template, tips[6]);
            // Each code becomes a string key with its hyphens dropped, for example "check-email"
            // gives "Worship_Source_checkemail".
            foreach (var code in _codes)
                _source.Items.Add(Strings.Get("Worship_Source_" +
                    code.Replace("-", string.Empty)));
            _position.Items.Add(Strings.Get("Worship_PositionStart"));
            _position.Items.Add(Strings.Get("Worship_PositionEnd"));
            // Defaults for a new deck are the first source, "check-email", and the "end" position.
            _source.SelectedIndex = 0;
            _position.SelectedIndex = 1;

            // Editing a deck that names no services means "all of
            // them right now" - show that as the current set so the
            // team sees what it covers and can keep or trim it.
            if (serviceNames != null && serviceNames.Count > 0
                && (current == null || current.Services == null
                    || current.Services.Count == 0))
                _services.Text = string.Join(", ", serviceNames);
            if (current != null)
            {
                _name.Text = current.Name; _folder.Text = current.OutputFolder;
                _template.Text = current.TemplatePath;
                // A deck that already lists services shows its own list, replacing any
                // all-services text set above.
                if (current.Services != null && current.Services.Count > 0)
                    _services.Text = string.Join(", ", current.Services);
                // The stored source is matched without regard to case; an unknown code leaves the
                // first source selected.
                var index = Array.FindIndex(_codes, code =>
                    string.Equals(code, current.Source,
                        StringComparison.OrdinalIgnoreCase));
                if (index >= 0) _source.SelectedIndex = index;
                // An "after:" position puts the rest of the text in the after box and leaves the
                // combo on "end"; only an exact "start" picks index 0, and anything else also
                // stays "end".
                if ((current.Position ?? string.Empty).StartsWith(
                    "after:", StringComparison.OrdinalIgnoreCase))
                    _after.Text = current.Position.Substring("after:".Length);
                else if (string.Equals(current.Position, "start",
                    StringComparison.OrdinalIgnoreCase))
                    _position.SelectedIndex = 0;
            }

            var buttons = new RockBottomBar { Dock = DockStyle.Bottom,
                Height = 64 };
            var save = new RockPillButton { Name = "ButtonSaveDeck",
                Text = Strings.Get("Worship_DeckSave"),
                Size = new Size(140, 40), Location = new Point(320, 12),
                ForeColor = Color.White };
            save.SetChromeFace(Color.FromArgb(22, 163, 74));
            LorleVelToolTips.Set(save, "Worship_DeckSave_ToolTip");
            // A blank or whitespace-only name keeps the dialog open without a message; because
            // save is also the AcceptButton, pressing Enter goes through the same check.
            save.Click += (_, _) =>
            {
                if (_name.Text.Trim().Length == 0) return;
                DialogResult = DialogResult.OK; Close();
            };
            var cancel = new RockPillButton { Name = "ButtonCancelDeck",
                Text = Strings.Get("Worship_PickCancel"),
                Size = new Size(140, 40), Location = new Point(472, 12) };
            LorleVelToolTips.Set(cancel, "Worship_PickCancel_ToolTip");
            // Closing without setting OK makes Edit return null.
            cancel.Click += (_, _) => Close();
            buttons.Controls.Add(save); buttons.Controls.Add(cancel);
            Controls.Add(buttons); CancelButton = cancel; AcceptButton = save;
        }

        /// <summary>
        /// Services text is split on commas, each part trimmed, empties dropped and repeats removed
        /// ignoring case, keeping the first spelling: "Sunday, sunday , , Evening" gives ["Sunday",
        /// "Evening"].
        /// </summary>
        private GeneratedDeckDefinition Result()
        {
            var chosen = new List<string>();
            foreach (var raw in _services.Text.Split(','))
            {
                var part = raw.Trim();
                if (part.Length > 0 && !chosen.Contains(part,
                    StringComparer.OrdinalIgnoreCase))
                    chosen.Add(part);
            }
            var after = _after.Text.Trim();
            // An out-of-range source index falls back to "folder". Text in the after box takes
            // priority over the combo, so "Welcome" gives "after:Welcome"; only with that box
            // empty does the combo give "start" or "end".
            return new GeneratedDeckDefinition
            {
                Name = _name.Text.Trim(),
                Source = _source.SelectedIndex >= 0
                    && _source.SelectedIndex < _codes.Length
                    ? _codes[_source.SelectedIndex] : "folder",
                Services = chosen,
                Position = after.Length > 0 ? "after:" + after
                    : (_position.SelectedIndex == 0 ? "start" : "end"),
                OutputFolder = _folder.Text.Trim(),
                TemplatePath = _template.Text.Trim()
            };
        }
    }

    /// <summary>Chooses and orders the kinds shown in the main
    /// deck: ticked rows are used in list order, at most six, and
    /// the up/down buttons down the right edge move the selected
    /// row.</summary>
    public sealed class FormWorshipKindOrder : Form
    {
        private const int SlotLimit = 6;

        public static List<string> Edit(
            Form owner, IReadOnlyList<string> current)
        {
            using (var form = new FormWorshipKindOrder(current))
                return OwnedDialog.Show(owner, form)
                    == DialogResult.OK ? form.Chosen() : null;
        }

        /// <summary>Screen-check entry: opens the dialog with the
        /// default main kinds.</summary>
        public static Form OpenForScreenCheck()
        {
            // The caller owns the returned form and must dispose it; the default kinds go in as
            // the current list, so they start ticked through the usual contains check.
            return new FormWorshipKindOrder(WorshipItemKinds.DefaultMain);
        }

        private readonly CheckedListBox _list = new CheckedListBox
        { Name = "ListMainKinds", CheckOnClick = true };

        private FormWorshipKindOrder(IReadOnlyList<string> current)
        {
            Text = Strings.Get("Worship_CustomizeKinds");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false; MinimizeBox = false;
            ClientSize = new Size(420, 520);
            StartPosition = FormStartPosition.CenterParent;
            BackColor = RockTheme.Page;
            // The current kinds first (in their order), then every
            // other palette kind.
            var ordered = new List<string>();
            if (current != null)
                foreach (var code in current)
                {
                    // Codes are normalized before the palette check, and ones not on the palette
                    // are dropped; repeats are removed by exact match, keeping the first position.
                    var kind = WorshipItemKinds.Normalize(code);
                    if (WorshipItemKinds.OnPalette(kind)
                        && !ordered.Contains(kind, StringComparer.Ordinal))
                        ordered.Add(kind);
                }
            // Every palette kind not already listed is appended in palette order, so each palette
            // kind appears exactly once.
            foreach (var kind in WorshipItemKinds.Palette)
                if (!ordered.Contains(kind, StringComparer.Ordinal))
                    ordered.Add(kind);
            // A row starts ticked only if it is in the current list and among the first six rows:
            // with eight current kinds, rows 6 and 7 appear unticked.
            foreach (var kind in ordered)
                _list.Items.Add(new KindRow(kind), current != null
                    && current.Count > 0
                    && ordered.IndexOf(kind) < SlotLimit
                    && current.Contains(kind, StringComparer.Ordinal));
            // With no current list the rows follow the palette order, and the first
            // DefaultMain.Length rows are ticked by position, not by name.
            if (current == null || current.Count == 0)
                // First edit: the default kinds start ticked, in the
                // palette's order.
                for (int i = 0; i < _list.Items.Count
                    && i < WorshipItemKinds.DefaultMain.Length; i++)
                    _list.SetItemChecked(i, true);
            _list.Location = new Point(16, 16);
            _list.Size = new Size(280, 420);
            LorleVelToolTips.Set(_list, "Worship_ListMainKinds_ToolTip");
            // At most six kinds may be ticked; a seventh tick is
            // refused.
            _list.ItemCheck += (_, args) =>
            {
                var ticked = _list.CheckedItems.Count;
                var becomingChecked = args.NewValue == CheckState.Checked
                    && args.CurrentValue != CheckState.Checked;
                if (becomingChecked && ticked >= SlotLimit)
                    args.NewValue = CheckState.Unchecked;
            };
            Controls.Add(_list);
            // Up/down buttons move the selected row.
            var up = Move("ButtonKindUp", "Worship_KindUp",
                "Worship_KindUp_ToolTip", -1, 48);
            var down = Move("ButtonKindDown", "Worship_KindDown",
                "Worship_KindDown_ToolTip", 1, 100);
            up.SetChromeFace(RockTheme.Primary); up.ForeColor = Color.White;
            down.SetChromeFace(RockTheme.Primary);
            down.ForeColor = Color.White;
            var save = new RockPillButton { Name = "ButtonSaveKinds",
                Text = Strings.Get("Worship_DeckSave"),
                Location = new Point(16, 456), Size = new Size(160, 44),
                ForeColor = Color.White };
            save.SetChromeFace(Color.FromArgb(22, 163, 74));
            LorleVelToolTips.Set(save, "Worship_KindsSave_ToolTip");
            save.Click += (_, _) =>
            {
                // Saving with nothing ticked is ignored and the dialog stays open. There is no
                // AcceptButton here, so Enter does not save.
                if (Chosen().Count == 0) return;
                DialogResult = DialogResult.OK; Close();
            };
            var cancel = new RockPillButton { Name = "ButtonCancelKinds",
                Text = Strings.Get("Worship_PickCancel"),
                Location = new Point(188, 456), Size = new Size(140, 44) };
            LorleVelToolTips.Set(cancel, "Worship_PickCancel_ToolTip");
            cancel.Click += (_, _) => Close();
            Controls.Add(up); Controls.Add(down);
            Controls.Add(save); Controls.Add(cancel);
            CancelButton = cancel;
        }

        /// <summary>
        /// Builds one of the side buttons at the given top position; delta -1 moves the selected
        /// row up and +1 moves it down.
        /// </summary>
        private RockPillButton Move(string name, string text, string tip,
            int delta, int top)
        {
            var button = new RockPillButton { Name = name,
                Text = Strings.Get(text), Location = new Point(308, top),
                Size = new Size(96, 40) };
            LorleVelToolTips.Set(button, tip);
            button.Click += (_, _) => Shift(delta);
            return button;
        }

        /// <summary>Swap the selected row with its neighbour
        /// (checked states travel with rows).</summary>
        private void Shift(int delta)
        {
            var at = _list.SelectedIndex;
            var to = at + delta;
            // Does nothing when no row is selected or the move would go past either end.
            if (at < 0 || to < 0 || to >= _list.Items.Count) return;
            var keep = _list.GetItemChecked(at);
            var other = _list.GetItemChecked(to);
            var mine = _list.Items[at];
            _list.Items[at] = _list.Items[to]; _list.Items[to] = mine;
            // Items[...] assignment leaves the checked state with the position, not the item, so
            // both states are read first and written back crosswise; without this a ticked kind
            // would swap its tick onto its neighbour.
            // The untick is written first so the six-tick limit never refuses the tick.
            if (other) { _list.SetItemChecked(to, keep); _list.SetItemChecked(at, other); }
            else { _list.SetItemChecked(at, other); _list.SetItemChecked(to, keep); }
            // Selection follows the moved row so repeated clicks keep moving the same kind.
            _list.SelectedIndex = to;
        }

        private List<string> Chosen()
        {
            var chosen = new List<string>();
            // Rows are read top to bottom, and reading stops at six ticked rows, so the list order
            // is the saved order.
            for (int row = 0; row < _list.Items.Count
                && chosen.Count < SlotLimit; row++)
                if (_list.GetItemChecked(row)
                    && _list.Items[row] is KindRow entry)
                    chosen.Add(entry.Kind);
            return chosen;
        }

        private sealed class KindRow
        {
            public KindRow(string kind) { Kind = kind; }
            public string Kind { get; }
            /// <summary>
            /// CheckedListBox shows each row through ToString, so this gives the label on screen.
            /// Codes are matched exactly, "header" uses the Worship_TypeHeader key, and any code
            /// not listed shows the moment label.
            /// </summary>
            public override string ToString()
            {
                switch (Kind)
                {
                    case "song": return Strings.Get("Worship_KindSong");
                    case "scripture": return Strings.Get("Worship_KindScriptureReading");
                    case "powerpoint": return Strings.Get("Worship_KindPowerPoint");
                    case "video": return Strings.Get("Worship_KindVideo");
                    case "text": return Strings.Get("Worship_KindText");
                    case "image": return Strings.Get("Worship_KindImage");
                    case "pdf": return Strings.Get("Worship_KindPdf");
                    case "audio": return Strings.Get("Worship_KindAudio");
                    case "webpage": return Strings.Get("Worship_KindWeb");
                    case "camera": return Strings.Get("Worship_KindCamera");
                    case "countdown": return Strings.Get("Worship_KindCountdown");
                    case "message": return Strings.Get("Worship_KindMessage");
                    case "header": return Strings.Get("Worship_TypeHeader");
                    case "placeholder": return Strings.Get("Worship_KindPlaceholder");
                    case "fade": return Strings.Get("Worship_KindFade");
                    default: return Strings.Get("Worship_KindMoment");
                }
            }
        }
    }
}
