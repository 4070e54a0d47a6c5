using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>
/// Gives text boxes a small, circular, white microphone button at their left edge and inserts
/// spoken words where the cursor is (or hands them to the window's own search routine).
///
/// A window gets these buttons by calling AddAllWhenShown, AddFieldsWhenShown, AddWhenShown or
/// AddSearchWhenShown in its constructor. The buttons are only added once the window is first
/// shown, by which time the window has already added its own controls.
///
/// Adding a button and following its box are wrapped in try/catch. A missing microphone button is
/// an inconvenience, but an exception there must never stop a window from opening.
/// </summary>
public static partial class TextBoxMic
{
    /// <summary>Width and height of the circular button.</summary>
    public const int Side = 36;

    /// <summary>Blank space between the button and the box it belongs to.</summary>
    public const int Gap = 4;

    /// <summary>Narrowest the box is allowed to get after room has been made for its button.</summary>
    const int MinimumBoxWidth = 80;

    /// <summary>
    /// Keys passed to Strings.Get and LorleVelToolTips.Set; a search box uses the second one, every
    /// other box the first.
    /// </summary>
    public const string ToolTipKey = "TextBoxMic_ToolTip";
    public const string SearchToolTipKey = "TextBoxMic_Search_ToolTip";

    /// <summary>
    /// Held by strong reference for the life of the process, so a skipped control stays reachable
    /// even after its window is gone. Only AddAllWhenShown consults it.
    /// </summary>
    static readonly HashSet<Control> Skipped = new HashSet<Control>();

    /// <summary>
    /// Boxes explicitly marked as name fields. Remembered in a table rather than on the control,
    /// so nothing is added to a control a designer watches.
    /// </summary>
    static readonly ConditionalWeakTable<TextBox, object> NameBoxes = new ConditionalWeakTable<TextBox, object>();

    /// <summary>
    /// One per box that has a button. Lets a window find a box's button and tell whether it has one
    /// at all, without touching the control's own properties and without keeping anything alive.
    /// </summary>
    static readonly ConditionalWeakTable<Control, Mic> HasMic = new ConditionalWeakTable<Control, Mic>();

    /// <summary>
    /// Optional hint for what a box holds, so numbers, emails, phones, zips and dates are heard the
    /// way they are written. Remembered in a table for the same reason as names.
    /// </summary>
    static readonly ConditionalWeakTable<Control, object> Kinds = new ConditionalWeakTable<Control, object>();

    /// <summary>
    /// Leaves a box without a microphone when AddAllWhenShown adds them. Call it before the window
    /// is shown.
    /// </summary>
    public static void Skip(Control control)
    {
        // A duplicate is ignored by the set, so skipping a control twice is harmless.
        if (control != null) Skipped.Add(control);
    }

    /// <summary>The button that belongs to this box, or null if it has none.</summary>
    static Mic MicFor(Control control)
    {
        return control != null && HasMic.TryGetValue(control, out Mic mic) ? mic : null;
    }

    /// <summary>
    /// Gives a microphone button to every text box, list and date picker anywhere on the form, at
    /// every depth, except password boxes and skipped ones. Call this once in the constructor.
    /// </summary>
    public static void AddAllWhenShown(Form form, string title)
    {
        // Fields is walked when the form is shown, not now, so controls the constructor adds after
        // this call are still found.
        WhenShown(form, () =>
        {
            foreach (Control box in Fields(form))
            {
                // Add itself turns away boxes that already have a button, so overlapping calls
                // give each box one button at most.
                if (!Skipped.Contains(box)) Add(form, box, title, null);
            }
        });
    }

    /// <summary>
    /// Gives a microphone button to the named fields once the form is first shown.
    /// </summary>
    public static void AddFieldsWhenShown(Form form, string title, params Control[] fields)
    {
        WhenShown(form, () =>
        {
            foreach (Control box in fields)
            {
                // A null entry in the params array is passed over rather than failing the whole
                // list.
                if (box == null) continue;

                // A password field gets no button.
                if (box is TextBox asTextBox && IsPassword(asTextBox)) continue;

                Add(form, box, title, null);
            }
        });
    }

    /// <summary>
    /// Every field that would get a microphone button, so a list can be built instead of naming
    /// them one at a time and missing one when the window changes.
    /// </summary>
    static List<Control> Fields(Control root)
    {
        // An explicit stack rather than recursion; the order fields are found in does not matter,
        // since each is handled on its own.
        List<Control> list = new List<Control>();
        Stack<Control> stack = new Stack<Control>();
        stack.Push(root);

        while (stack.Count > 0)
        {
            Control container = stack.Pop();
            foreach (Control child in container.Controls)
            {
                // A TextBox is never descended into, and neither is a ComboBox or DateTimePicker,
                // because they are collected as fields.
                if (child is TextBox box)
                {
                    if (!IsPassword(box)) list.Add(box);
                }
                else if (child is ComboBox || child is DateTimePicker)
                {
                    // Choosing and picking are answers too, so lists and date pickers take spoken words as well.
                    list.Add(child);
                }
                else if (child.HasChildren)
                {
                    // Only containers that are not fields themselves are searched, at any depth.
                    stack.Push(child);
                }
            }
        }

        return list;
    }

    /// <summary>A box that hides what is typed, or whose name says it holds a password.</summary>
    public static bool IsPassword(TextBox box)
    {
        // The name test catches boxes such as "TextBoxPasswordConfirm" that show their text but
        // still hold a password.
        return box.UseSystemPasswordChar || box.PasswordChar != '\0' ||
               (box.Name ?? string.Empty).IndexOf("Password", StringComparison.OrdinalIgnoreCase) >= 0;
    }

    /// <summary>
    /// Marks text boxes whose spoken words are handled as names, whatever the boxes are called.
    /// </summary>
    public static void MarkNameFields(params TextBox[] boxes)
    {
        if (boxes == null) return;
        foreach (TextBox box in boxes)
        {
            // AddOrUpdate makes marking a box twice harmless; the value is only a presence flag.
            if (box != null) NameBoxes.AddOrUpdate(box, new object());
        }
    }

    /// <summary>
    /// Gives a microphone button to specific boxes once the form is first shown.
    /// </summary>
    public static void AddWhenShown(Form form, string title, params TextBox[] boxes)
    {
        WhenShown(form, () =>
        {
            TextBox[] safe = boxes ?? Array.Empty<TextBox>();
            foreach (TextBox box in safe)
            {
                if (box != null) Add(form, box, title, null);
            }
        });
    }

    /// <summary>
    /// Gives a microphone button to a search box, which instead searches what it heard.
    /// </summary>
    public static void AddSearchWhenShown(Form form, string title, TextBox box, Action search)
    {
        // Checked now rather than when shown, so a search box without a search routine never gets
        // a button.
        if (box == null || search == null) return;

        WhenShown(form, () =>
        {
            Add(form, box, title, search);
        });
    }

    /// <summary>
    /// Runs the given action once, the first time the form is shown. Nothing is done in the designer.
    /// </summary>
    static void WhenShown(Form form, Action add)
    {
        if (form == null) return;
        // In the designer the form is never really shown, and a button there would end up in the
        // designer's own control tree.
        if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) return;

        bool added = false;

        EventHandler handler = null;
        // The handler removes itself first, so it runs once even if Shown were raised again, and
        // the flag guards against re-entry while add runs.
        handler = (sender, e) =>
        {
            form.Shown -= handler;
            if (added) return;
            added = true;
            add();
        };
        form.Shown += handler;
    }

    static void Add(Form form, Control box, string title, Action search)
    {
        try
        {
            // A box already followed by a Mic is left alone, so calling more than one
            // Add…WhenShown for the same box does not stack buttons.
            if (HasMic.TryGetValue(box, out _)) return;
            if (box.IsDisposed || box.Parent == null) return;

            // A box too narrow to give up room for the button gets none.
            if (box.Width - Side - Gap < MinimumBoxWidth) return;

            // AddOrUpdate rather than Add, so the table never throws on a key that was added
            // between the check above and here.
            HasMic.AddOrUpdate(box, new Mic(form, box, title, search));
        }
        catch (Exception ex)
        {
            // box.Name is read here too, so a box that is null would throw inside the catch;
            // callers filter nulls first.
            SimpleFileLogger.LogWarning("A microphone button could not be added beside " + box.Name + ".", ex);
        }
    }

    /// <summary>
    /// True for text boxes marked as name fields, or whose name says they hold a first, last,
    /// middle or preferred name or a city.
    /// </summary>
    public static bool IsNameField(Control box)
    {
        // An explicit mark counts first; the name test below only covers boxes that were never
        // marked.
        if (box is TextBox asTextBox && NameBoxes.TryGetValue(asTextBox, out _)) return true;

        string name = box.Name ?? string.Empty;
        foreach (string namePart in new[] { "FirstName", "LastName", "MiddleName", "PreferredName", "City" })
        {
            if (name.IndexOf(namePart, StringComparison.OrdinalIgnoreCase) >= 0) return true;
        }
        return false;
    }

    /// <summary>
    /// Tidies spoken words for the box they go into: collapsed spaces, then formatting by kind,
    /// then name trimming, then a dropped final full stop for single-line boxes.
    /// </summary>
    public static string Clean(Control box, string heard)
    {
        string text = CollapseSpaces(heard);
        // Nothing heard, or only whitespace, gives an empty string, which callers treat as nothing
        // to insert.
        if (text.Length == 0) return text;

        // Numbers, emails, phones and zips are formatted for their kind rather than taken as sentences.
        FieldKind kind = KindOf(box);
        // A kind set by MarkField or guessed from the name takes precedence over the name-field
        // check below.
        if (kind != FieldKind.Text) return VoiceFields.ForKind(kind, text);

        if (IsNameField(box))
        {
            // A name takes no punctuation at either end.
            return CollapseSpaces(text.Trim('.', ',', '?', '!', ';', ':', '¿', '¡', '。', '、'));
        }

        // Only single-line boxes, and any control that is not a text box, lose the trailing full
        // stop.
        if (!(box is TextBoxBase asTextBox) || !asTextBox.Multiline)
        {
            // A trailing ".." or "..." is left untouched, so an ellipsis is not cut down to "..".
            if (text.EndsWith(".", StringComparison.Ordinal) && !text.EndsWith("..", StringComparison.Ordinal))
            {
                // "Main Street." becomes "Main Street"; TrimEnd removes any space that was left
                // before the stop.
                return text.Substring(0, text.Length - 1).TrimEnd();
            }
        }

        return text;
    }

    /// <summary>
    /// Tells a box what it holds, so numbers, emails, phones, zips and dates are heard the way they
    /// are written. An explicit mark wins over the guess made from the box name. Remembered and
    /// replaceable, so a window can mark a box after its constructor.
    /// </summary>
    public static void MarkField(Control box, FieldKind kind)
    {
        if (box != null) Kinds.AddOrUpdate(box, kind);
    }

    /// <summary>
    /// The kind of a box. An explicit mark wins; otherwise a kind is guessed from the box name, since
    /// most fields here are named for what they hold.
    /// </summary>
    public static FieldKind KindOf(Control box)
    {
        // Only a FieldKind value counts as a mark; anything else stored falls through to the guess
        // from the name.
        if (Kinds.TryGetValue(box, out object marked) && marked is FieldKind known) return known;
        string name = box.Name ?? string.Empty;
        bool Has(string part) => name.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        // Order matters: a name holding both "Phone" and "Number" is a phone, and "Zip" wins over
        // "Number".
        if (Has("Phone")) return FieldKind.Phone;
        if (Has("Email")) return FieldKind.Email;
        if (Has("Zip")) return FieldKind.Zip;
        // "ID" counts only as the ending, in exact case, so "TextBoxPatientID" gives Digits while
        // "Idea" or "Width" does not.
        if (Has("Year") || Has("Number") || Has("Visits") || (Has("ID") && name.EndsWith("ID", StringComparison.Ordinal))) return FieldKind.Digits;
        if (Has("Apt")) return FieldKind.Apartment;
        return FieldKind.Text;
    }

    static string CollapseSpaces(string text)
    {
        // Null, empty and whitespace-only input all give an empty string.
        if (string.IsNullOrWhiteSpace(text)) return string.Empty;

        StringBuilder sb = new StringBuilder(text.Length);
        bool pendingSpace = false;
        foreach (char c in text.Trim())
        {
            if (char.IsWhiteSpace(c)) { pendingSpace = true; continue; }
            // A space is added only before the next visible character, so runs of whitespace of
            // any kind become one space and none is left at either end.
            if (pendingSpace && sb.Length > 0) sb.Append(' ');
            pendingSpace = false;
            sb.Append(c);
        }
        return sb.ToString();
    }

    sealed partial class Mic
    {
        readonly Form _form;
        readonly Control _box;
        readonly RockPillButton _button;
        readonly string _title;
        readonly Action _search;
        Control _watchedPanel;
        /// <summary>
        /// Re-entry guard: moving or resizing the box in MakeRoom or Place raises the very events
        /// that call back into them.
        /// </summary>
        bool _placing;

        /// <summary>
        /// True while this button holds the prompt gate, so spoken prompts wait while it listens.
        /// Released when listening finishes or fails to start.
        /// </summary>
        bool _promptHeld;

        /// <summary>Placeholder text the box held before it listened, put back when it stops. Null when not listening.</summary>
        string _placeholder;

        /// <summary>
        /// The colour the box had before it was tinted while listening, so restoring is undoing rather
        /// than assuming plain white. Null when not tinted.
        /// </summary>
        Color? _oldBack;

        /// <summary>
        /// The box's width after room was made for the button; -1 before room has been made.
        /// </summary>
        int _expectedWidth = -1;

        public Mic(Form form, Control box, string title, Action search)
        {
            _form = form;
            _box = box;
            _search = search;
            // A blank title falls back to "Microphone", used as the name of the listening session
            // and prompt.
            _title = string.IsNullOrWhiteSpace(title) ? "Microphone" : title.Trim();

            string toolTipKey = search == null ? ToolTipKey : SearchToolTipKey;

            _button = new RockPillButton
            {
                Name = "ButtonMic" + box.Name,
                Text = string.Empty,
                AutoSize = false,
                Size = new Size(Side, Side),
                BackColor = Color.WhiteSmoke,
                FlatStyle = FlatStyle.Flat,
                IsLight = true,
                CenterText = true,
                ForeColor = RockTheme.Header,
                TabStop = false,
                AccessibleName = Strings.Get(toolTipKey),
                UseVisualStyleBackColor = false,
                Anchor = AnchorStyles.Top | AnchorStyles.Left
            };
            MicGlyph.ShowReady(_button);
            // Room is made before Place, which reads the box's new bounds to put the button beside
            // it.
            MakeRoom();
            Place();

            LorleVelToolTips.Set(_button, toolTipKey, centerTooltip: true);
            _button.Click += Button_Click;

            _box.LocationChanged += Box_Changed;
            _box.SizeChanged += Box_Changed;
            _box.VisibleChanged += Box_Changed;
            _box.EnabledChanged += Box_Changed;

            if (_box is TextBoxBase asTextBox)
            {
                asTextBox.ReadOnlyChanged += Box_Changed;
            }

            _box.ParentChanged += Box_Changed;

            // The button belongs to the host, not the box, so it is disposed here with the box
            // rather than left behind on the host.
            _box.Disposed += delegate
            {
                if (!_button.IsDisposed) _button.Dispose();
            };
        }

        bool SizedByLayout
        {
            // A box in a mic host is placed by hand even inside a layout, because its host already
            // holds the button's strip.
            get { return !InMicHost && (_box.Dock != DockStyle.None || _box.Parent is TableLayoutPanel || _box.Parent is FlowLayoutPanel); }
        }

        /// <summary>
        /// True when the box sits in a host panel built for it, named "MicFieldHost…", which already
        /// leaves room for the button.
        /// </summary>
        bool InMicHost
        {
            get { return _box.Parent != null && (_box.Parent.Name ?? string.Empty).StartsWith("MicFieldHost", StringComparison.Ordinal); }
        }

        Control Host()
        {
            if (InMicHost) return _box.Parent;

            // A laid-out panel would rearrange the button with its own layout engine, so the button
            // is placed in the next layer above.
            Control host = _box.Parent;
            while (host is TableLayoutPanel || host is FlowLayoutPanel) host = host.Parent;
            return host;
        }

        /// <summary>
        /// Leaves the button its own strip in front of the box: a box sized by a layout panel gets a
        /// wider left margin once, a docked box in a plain container widens that container's left
        /// padding once, any other box is moved right and narrowed by the button's room.
        /// </summary>
        void MakeRoom()
        {
            if (InMicHost) return; // The host panel already has room for the button.

            int reserve = Side + Gap;

            if (SizedByLayout)
            {
                if (_expectedWidth < 0)
                {
                    if (_box.Dock != DockStyle.None && _box.Parent != null && !(_box.Parent is TableLayoutPanel || _box.Parent is FlowLayoutPanel))
                    {
                        // Docking in a plain container ignores the margin but honours the container's padding.
                        Padding padding = _box.Parent.Padding;
                        _box.Parent.Padding = new Padding(padding.Left + reserve, padding.Top, padding.Right, padding.Bottom);
                    }
                    else
                    {
                        Padding margin = _box.Margin;
                        _box.Margin = new Padding(margin.Left + reserve, margin.Top, margin.Right, margin.Bottom);
                    }
                    // Zero marks the margin as already widened, so later events never add the
                    // reserve a second time.
                    _expectedWidth = 0;
                }
                return;
            }

            bool stretches = (_box.Anchor & (AnchorStyles.Left | AnchorStyles.Right)) == (AnchorStyles.Left | AnchorStyles.Right);
            if (_expectedWidth >= 0)
            {
                // Room was made already; a box that stretches with the window, or still has the width
                // it was given, keeps it.
                if (stretches || _box.Width == _expectedWidth) return;
            }

            int width = _box.Width - reserve;
            if (width < MinimumBoxWidth) return;

            // Lowers a minimum width that would otherwise stop the box from shrinking to make
            // room.
            if (_box.MinimumSize.Width > width)
            {
                _box.MinimumSize = new Size(width, _box.MinimumSize.Height);
            }

            _box.SetBounds(_box.Left + reserve, _box.Top, width, _box.Height);
            // Records the width actually applied, which can differ from the one requested if the
            // box resisted.
            _expectedWidth = _box.Width;
        }

        void Box_Changed(object sender, EventArgs e)
        {
            if (_placing) return;

            try
            {
                _placing = true;
                try
                {
                    // MakeRoom runs under the guard so its own resize does not re-enter; Place
                    // sets the guard itself, so it runs after the guard is cleared.
                    MakeRoom();
                }
                finally
                {
                    _placing = false;
                }

                Place();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("A microphone button could not follow " + _box.Name + ".", ex);
            }
        }

        void Place()
        {
            if (_placing || _box.IsDisposed || _button.IsDisposed) return;
            _placing = true;
            try
            {
                Control host = Host();

                // Nowhere to put the button.
                if (host == null || _box.Parent == null)
                {
                    _button.Visible = false;
                    return;
                }

                // Adding to a new host takes the button out of any previous one, which covers a
                // box moved to another parent.
                if (!ReferenceEquals(_button.Parent, host)) host.Controls.Add(_button);

                Control panel = ReferenceEquals(_box.Parent, host) ? null : _box.Parent;
                // Only the single parent between the box and the host is watched, since moving or
                // hiding it moves or hides the box without raising the box's events.
                if (!ReferenceEquals(panel, _watchedPanel))
                {
                    if (_watchedPanel != null)
                    {
                        _watchedPanel.LocationChanged -= Box_Changed;
                        _watchedPanel.VisibleChanged -= Box_Changed;
                    }

                    _watchedPanel = panel;
                    if (panel != null)
                    {
                        panel.LocationChanged += Box_Changed;
                        panel.VisibleChanged += Box_Changed;
                    }
                }

                Rectangle boxBounds = _box.Bounds;
                // Box bounds are in the parent's coordinates; adding each parent's offset up to
                // the host converts them into the host's coordinates.
                for (Control parent = _box.Parent; parent != null && !ReferenceEquals(parent, host); parent = parent.Parent)
                {
                    boxBounds.Offset(parent.Left, parent.Top);
                }

                // The button shrinks with short boxes, between 16 and 36; a box 23 high gets a 23
                // button.
                int side = Math.Min(Side, Math.Max(16, boxBounds.Height));
                if (_button.Width != side || _button.Height != side) _button.Size = new Size(side, side);

                // Centred vertically on the box; Math.Max keeps a button taller than a box from
                // reaching above the box's top.
                int top = boxBounds.Top + Math.Max(0, (boxBounds.Height - side) / 2);
                // Clamped at 0 so the button never sits left of the host's edge when the box is
                // close to it.
                int left = Math.Max(0, boxBounds.Left - Gap - side);

                _button.Location = new Point(left, top);
                _button.Visible = _box.Visible;
                // A disabled or read-only box cannot take words, so its button is disabled too.
                _button.Enabled = _box.Enabled && !(_box is TextBoxBase readable && readable.ReadOnly);
                // Brought to the front so nothing in the host, including the box itself, covers
                // it.
                _button.BringToFront();
            }
            finally
            {
                _placing = false;
            }
        }
    }
}
