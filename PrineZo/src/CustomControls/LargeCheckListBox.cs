/*
 * Turns a ListBox into a checklist that draws each row as a rounded toggle switch followed by the
 * item's text, and keeps a CheckState for each item in a separate list matched to Items by index.
 * Mouse clicks and the Space key go through CycleCheckState to SetItemCheckState, which raises
 * ItemCheck and stores whatever NewValue the handler leaves. The state list grows on demand
 * through EnsureCapacity, with new entries Unchecked. RemoveCheckedAt and ClearChecked change
 * Items and the states together so indices stay matched. CheckedIndices and CheckedItems are views
 * that rescan the items each time they are read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.CustomControls;

/// <summary>
/// List with large owner-drawn toggle switches for easier touch/tablet tapping.
/// Public members mirror the WinForms CheckedListBox API.
/// </summary>
public class LargeCheckListBox : ListBox
{
    /// <summary>
    /// One state per item index, kept in step with Items. It can be shorter than Items, since
    /// missing entries are added as Unchecked on first read. It can also be longer until TrimStates
    /// runs.
    /// </summary>
    private readonly List<CheckState> _checkStates = [];

    private int _checkBoxSize = 24;
    private int _checkBoxPadding = 6;
    private Color _checkMarkColor = Color.FromArgb(0, 120, 215);
    private Color _checkBoxUncheckedBackColor = Color.White;
    private Color _checkBoxCheckedBackColor = Color.FromArgb(220, 240, 255);
    private Color _checkBoxBorderColor = SystemColors.ControlDark;
    private Color _checkedItemBackColor = Color.FromArgb(235, 245, 255);
    private Color _indeterminateColor = Color.DimGray;

    public LargeCheckListBox()
    {
        // Owner-drawn fixed mode sends every row through OnDrawItem at one shared ItemHeight. The
        // 36 here is replaced by UpdateItemHeight once the handle exists or the font changes.
        DrawMode = DrawMode.OwnerDrawFixed;
        ItemHeight = 36;
        DoubleBuffered = true;
    }

    /// <summary>Size (width = height) of the checkboxes in pixels.</summary>
    [Category("Appearance")]
    [Description("Size (width = height) of the checkboxes in pixels")]
    [DefaultValue(24)]
    public int CheckBoxSize
    {
        get => _checkBoxSize;
        set
        {
            // The value is clamped before the equality check, so 100 is stored as 80 and 10 as 16.
            // Setting the current value again skips relayout and repaint.
            value = Math.Clamp(value, 16, 80);
            if (_checkBoxSize == value) return;
            _checkBoxSize = value;
            UpdateItemHeight();
            Invalidate();
        }
    }

    /// <summary>Space between checkbox and text.</summary>
    [Category("Appearance")]
    [Description("Space between checkbox and text")]
    [DefaultValue(6)]
    public int CheckBoxPadding
    {
        get => _checkBoxPadding;
        set
        {
            // The value is clamped to 2..20, so 0 becomes 2 and 50 becomes 20.
            value = Math.Clamp(value, 2, 20);
            if (_checkBoxPadding == value) return;
            _checkBoxPadding = value;
            UpdateItemHeight();
            Invalidate();
        }
    }

    [Category("Appearance")]
    [Description("Color of the check mark (tick) when checked")]
    [DefaultValue(typeof(Color), "0, 120, 215")]
    public Color CheckMarkColor
    {
        get => _checkMarkColor;
        set { _checkMarkColor = value; Invalidate(); }
    }

    [Category("Appearance")]
    [Description("Background color of the checkbox when unchecked")]
    [DefaultValue(typeof(Color), "White")]
    public Color CheckBoxUncheckedBackColor
    {
        get => _checkBoxUncheckedBackColor;
        set { _checkBoxUncheckedBackColor = value; Invalidate(); }
    }

    [Category("Appearance")]
    [Description("Background color of the checkbox when checked or indeterminate")]
    [DefaultValue(typeof(Color), "220, 240, 255")]
    public Color CheckBoxCheckedBackColor
    {
        get => _checkBoxCheckedBackColor;
        set { _checkBoxCheckedBackColor = value; Invalidate(); }
    }

    [Category("Appearance")]
    [Description("Border color of the checkbox rectangle")]
    [DefaultValue(typeof(Color), "ControlDark")]
    public Color CheckBoxBorderColor
    {
        get => _checkBoxBorderColor;
        set { _checkBoxBorderColor = value; Invalidate(); }
    }

    [Category("Appearance")]
    [Description("Background color of checked item rows (set Transparent to disable)")]
    [DefaultValue(typeof(Color), "235, 245, 255")]
    public Color CheckedItemBackColor
    {
        get => _checkedItemBackColor;
        set { _checkedItemBackColor = value; Invalidate(); }
    }

    [Category("Appearance")]
    [Description("Fill color for indeterminate state symbol")]
    [DefaultValue(typeof(Color), "DimGray")]
    public Color IndeterminateColor
    {
        get => _indeterminateColor;
        set { _indeterminateColor = value; Invalidate(); }
    }

    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);
        UpdateItemHeight();
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        UpdateItemHeight();
    }

    private void UpdateItemHeight()
    {
        // The row height is the largest of 36, the checkbox size, and the font height plus 8, with
        // 4 added. For example, with Font.Height 16 and size 24 the larger value is 36, so
        // ItemHeight becomes 40. With Font.Height 40 it is 48, so ItemHeight becomes 52.
        int minRow = Math.Max(36, Math.Max(_checkBoxSize, Font.Height + 8));
        ItemHeight = minRow + 4;
    }

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        // ListBox can ask to draw an index outside Items, for example -1 when the list is empty,
        // so such calls draw nothing.
        if (e.Index < 0 || e.Index >= Items.Count)
        {
            return;
        }

        // Reading the state may grow _checkStates so that it covers this index.
        CheckState state = GetItemCheckState(e.Index);
        bool isChecked = state == CheckState.Checked;
        bool selected = (e.State & DrawItemState.Selected) != 0;

        // Selected rows get a fixed light blue. A BackColor that is not fully opaque falls back to
        // the window color, because the row fill is always painted opaque.
        Color rowBack = selected
            ? Color.FromArgb(219, 234, 254)
            : BackColor.A == 255
                ? BackColor
                : SystemColors.Window;

        using (SolidBrush brush = new(rowBack))
        {
            e.Graphics.FillRectangle(brush, e.Bounds);
        }

        Rectangle item = e.Bounds;
        // The switch size follows the row height, limited to 16..32. For example, a 40 px row
        // gives a knob of 32 and a track of 64. A 20 px row gives 16 and 32.
        int knobSize = Math.Max(16, Math.Min(32, item.Height - 8));
        int trackW = Math.Min(64, knobSize * 2);
        Rectangle track = new(
            item.X + 8,
            item.Y + (item.Height - knobSize) / 2,
            trackW,
            knobSize);

        // The current smoothing mode is saved and restored after the switch is drawn, so
        // anti-aliasing does not carry over to later drawing on the same Graphics.
        var smoothing = e.Graphics.SmoothingMode;
        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

        // A disabled control overrides every state. Indeterminate rows share the disabled track
        // color, and only Checked rows use the primary color.
        Color trackBack = !Enabled
            ? RockTheme.LabelDisabled
            : isChecked
                ? RockTheme.Primary
                : state == CheckState.Indeterminate
                    ? RockTheme.LabelDisabled
                    : Color.FromArgb(203, 213, 225);
        RockPaint.FillRounded(e.Graphics, track, knobSize / 2, trackBack, Color.Transparent, 0);

        // The thumb is 8 px smaller than the knob, and its position shows the state. With knob 32
        // and the track at X 8 and 64 wide, the thumb is 24 px. It sits at X 12 when unchecked, 44
        // when checked and 28 (centered) when indeterminate, with Y at track top plus 4.
        int thumb = Math.Max(8, knobSize - 8);
        int thumbX = state == CheckState.Indeterminate
            ? track.Left + (track.Width - thumb) / 2
            : isChecked ? track.Right - thumb - 4 : track.Left + 4;
        int thumbY = track.Top + (knobSize - thumb) / 2;
        RockPaint.FillRounded(e.Graphics,
            new Rectangle(thumbX, thumbY, thumb, thumb),
            thumb / 2, Color.White, Color.Transparent, 0);
        e.Graphics.SmoothingMode = smoothing;

        string text = GetItemText(Items[e.Index]);
        // The text starts 12 px after the track. Its width subtracts track.Right plus 18, which
        // leaves a 6 px right margin when the item starts at X 0.
        Rectangle textRect = new(
            track.Right + 12,
            item.Y,
            item.Width - track.Right - 18,
            item.Height);

        // NoPrefix shows '&' as a literal character instead of a mnemonic. WordBreak wraps long
        // text inside the row height.
        TextRenderer.DrawText(
            e.Graphics,
            text,
            Font,
            textRect,
            Enabled ? SystemColors.ControlText : SystemColors.GrayText,
            TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix);

        if ((e.State & DrawItemState.Focus) != 0)
        {
            ControlPaint.DrawFocusRectangle(e.Graphics, item);
        }

        e.DrawFocusRectangle();
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        // The base call runs first, so the ListBox updates the selection before the state toggles.
        base.OnMouseDown(e);

        // A click anywhere in a row toggles it, not only a click on the switch.
        int index = IndexFromPoint(e.Location);
        if (index < 0)
        {
            return;
        }

        Rectangle itemRect = GetItemRectangle(index);
        // The point can resolve to an index whose row does not contain it, such as blank space
        // below the last item, and that case is ignored.
        if (!itemRect.Contains(e.Location))
        {
            return;
        }

        CycleCheckState(index);
        Invalidate(itemRect);
    }

    protected override bool IsInputKey(Keys keyData)
    {
        // Space is marked as an input key so that OnKeyDown receives it.
        return keyData == Keys.Space || base.IsInputKey(keyData);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // SuppressKeyPress keeps the Space character from reaching the ListBox's own key-press
        // handling. The base OnKeyDown still runs afterwards.
        if (e.KeyCode == Keys.Space && SelectedIndex >= 0)
        {
            CycleCheckState(SelectedIndex);
            Invalidate(GetItemRectangle(SelectedIndex));
            e.Handled = true;
            e.SuppressKeyPress = true;
        }

        base.OnKeyDown(e);
    }

    private void CycleCheckState(int index)
    {
        CheckState current = GetItemCheckState(index);
        // Unchecked and Indeterminate both go to Checked, and only Checked goes to Unchecked, so
        // clicks and Space never produce Indeterminate.
        CheckState next = current == CheckState.Checked
            ? CheckState.Unchecked
            : CheckState.Checked;

        SetItemCheckState(index, next);
    }

    /// <summary>
    /// Any non-negative index works and grows the state list if needed. A negative index throws
    /// from the List indexer.
    /// </summary>
    public CheckState GetItemCheckState(int index)
    {
        EnsureCapacity(index);
        return _checkStates[index];
    }

    public event ItemCheckEventHandler? ItemCheck;

    /// <summary>
    /// States can be set for indices beyond Items.Count. They are stored in advance, and no repaint
    /// is requested for them.
    /// </summary>
    public void SetItemCheckState(int index, CheckState value)
    {
        EnsureCapacity(index);
        CheckState previous = _checkStates[index];
        if (previous == value)
        {
            return;
        }

        // ItemCheck is raised before the change is stored, so a handler sees the old state through
        // CurrentValue and can replace NewValue.
        ItemCheckEventArgs args = new(index, value, previous);
        ItemCheck?.Invoke(this, args);

        // If the handler sets NewValue back to the previous state, the change is dropped with no
        // repaint.
        if (args.NewValue == previous)
        {
            return;
        }

        _checkStates[index] = args.NewValue;
        if (index < Items.Count)
        {
            Invalidate(GetItemRectangle(index));
        }
    }

    public bool GetItemChecked(int index) => GetItemCheckState(index) == CheckState.Checked;

    public void SetItemChecked(int index, bool isChecked) =>
        SetItemCheckState(index, isChecked ? CheckState.Checked : CheckState.Unchecked);

    /// <summary>
    /// The index returned by Items.Add is the one given the state. Passing false for a new index
    /// matches the default Unchecked, so no ItemCheck is raised.
    /// </summary>
    public int AddChecked(object item, bool isChecked)
    {
        int index = Items.Add(item);
        SetItemChecked(index, isChecked);
        return index;
    }

    /// <summary>
    /// An index outside Items is ignored. The state entry at the same index is removed, so later
    /// states shift down along with their items.
    /// </summary>
    public void RemoveCheckedAt(int index)
    {
        if (index < 0 || index >= Items.Count)
        {
            return;
        }

        Items.RemoveAt(index);
        if (index < _checkStates.Count)
        {
            _checkStates.RemoveAt(index);
        }
    }

    /// <summary>
    /// Both lists are cleared, so items added later start Unchecked.
    /// </summary>
    public void ClearChecked()
    {
        Items.Clear();
        _checkStates.Clear();
    }

    private void EnsureCapacity(int index)
    {
        // The list is padded with Unchecked entries up to the index. For example, index 5 with 2
        // stored entries adds 4.
        while (_checkStates.Count <= index)
        {
            _checkStates.Add(CheckState.Unchecked);
        }
    }

    /// <summary>
    /// Entries past Items.Count are dropped. For example, 7 states with 5 items leaves 5.
    /// </summary>
    private void TrimStates()
    {
        if (_checkStates.Count > Items.Count)
        {
            _checkStates.RemoveRange(Items.Count, _checkStates.Count - Items.Count);
        }
    }

    protected override void OnSelectedIndexChanged(EventArgs e)
    {
        base.OnSelectedIndexChanged(e);
        // Trimming happens only here, when the selection changes.
        TrimStates();
    }

    [Browsable(false)]
    public CheckedIndexCollection CheckedIndices => new(this);

    [Browsable(false)]
    public CheckedItemCollection CheckedItems => new(this);

    /// <summary>WinForms-style checked index enumeration.</summary>
    public sealed class CheckedIndexCollection : IList, IReadOnlyList<int>
    {
        private readonly LargeCheckListBox _owner;

        internal CheckedIndexCollection(LargeCheckListBox owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The indexer makes a linear scan for the index-th checked row. With rows 1, 4 and 6
        /// checked, [1] returns 4 and [3] throws.
        /// </summary>
        public int this[int index]
        {
            get
            {
                int seen = 0;
                for (int i = 0; i < _owner.Items.Count; i++)
                {
                    if (_owner.GetItemChecked(i))
                    {
                        if (seen == index)
                        {
                            return i;
                        }

                        seen++;
                    }
                }

                throw new ArgumentOutOfRangeException(nameof(index));
            }
        }

        /// <summary>
        /// Each read rescans every item.
        /// </summary>
        public int Count
        {
            get
            {
                int count = 0;
                for (int i = 0; i < _owner.Items.Count; i++)
                {
                    if (_owner.GetItemChecked(i))
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        public bool Contains(int index) =>
            index >= 0 && index < _owner.Items.Count && _owner.GetItemChecked(index);

        /// <summary>
        /// Checked item indices are copied in order starting at index. Copying stops quietly once
        /// the array is full.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            if (array is null)
            {
                throw new ArgumentNullException(nameof(array));
            }

            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            if (array.Rank != 1)
            {
                throw new ArgumentException("Multi-dimensional array not supported");
            }

            int dest = index;
            for (int i = 0; i < _owner.Items.Count && dest < array.Length; i++)
            {
                if (_owner.GetItemChecked(i))
                {
                    array.SetValue(i, dest++);
                }
            }
        }

        /// <summary>
        /// Enumeration is lazy and reads the current states as it advances.
        /// </summary>
        public IEnumerator<int> GetEnumerator()
        {
            for (int i = 0; i < _owner.Items.Count; i++)
            {
                if (_owner.GetItemChecked(i))
                {
                    yield return i;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// This returns the item index itself when it is checked, not its position in the view.
        /// With rows 1, 4 and 6 checked, IndexOf(4) returns 4.
        /// </summary>
        public int IndexOf(int index)
        {
            if (!Contains(index))
            {
                return -1;
            }

            return index;
        }

        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
        /// <summary>
        /// The view is read-only through IList, and every mutating member throws
        /// NotSupportedException.
        /// </summary>
        bool IList.IsFixedSize => true;
        bool IList.IsReadOnly => true;

        object? IList.this[int index]
        {
            get => this[index];
            set => throw new NotSupportedException();
        }

        int IList.Add(object? value) => throw new NotSupportedException();
        void IList.Clear() => throw new NotSupportedException();
        /// <summary>
        /// Values that are not ints are never contained.
        /// </summary>
        bool IList.Contains(object? value) => value is int i && Contains(i);
        int IList.IndexOf(object? value) => value is int i ? IndexOf(i) : -1;
        void IList.Insert(int index, object? value) => throw new NotSupportedException();
        void IList.Remove(object? value) => throw new NotSupportedException();
        void IList.RemoveAt(int index) => throw new NotSupportedException();
    }

    /// <summary>Checked item objects per index order.</summary>
    public sealed class CheckedItemCollection : IList, IReadOnlyList<object?>
    {
        private readonly LargeCheckListBox _owner;

        internal CheckedItemCollection(LargeCheckListBox owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The indexer scans in the same way as CheckedIndexCollection but returns the item object
        /// at the n-th checked row.
        /// </summary>
        public object? this[int index]
        {
            get
            {
                int seen = 0;
                for (int i = 0; i < _owner.Items.Count; i++)
                {
                    if (_owner.GetItemChecked(i))
                    {
                        if (seen == index)
                        {
                            return _owner.Items[i];
                        }

                        seen++;
                    }
                }

                throw new ArgumentOutOfRangeException(nameof(index));
            }
        }

        /// <summary>
        /// The count delegates to a fresh CheckedIndices, so it also scans every item.
        /// </summary>
        public int Count => _owner.CheckedIndices.Count;

        public bool Contains(object? value) => IndexOf(value) >= 0;

        /// <summary>
        /// The match uses Equals and returns the position in Items of the first checked equal item,
        /// not a position within the checked set. A null value returns -1.
        /// </summary>
        public int IndexOf(object? value)
        {
            if (value is null)
            {
                return -1;
            }

            for (int i = 0; i < _owner.Items.Count; i++)
            {
                if (_owner.GetItemChecked(i) && Equals(_owner.Items[i], value))
                {
                    return i;
                }
            }

            return -1;
        }

        public void CopyTo(Array array, int index)
        {
            if (array is null)
            {
                throw new ArgumentNullException(nameof(array));
            }

            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            if (array.Rank != 1)
            {
                throw new ArgumentException("Multi-dimensional array not supported");
            }

            // Checked item objects are copied in item order until the array is full.
            int dest = index;
            for (int i = 0; i < _owner.Items.Count && dest < array.Length; i++)
            {
                if (_owner.GetItemChecked(i))
                {
                    array.SetValue(_owner.Items[i], dest++);
                }
            }
        }

        public IEnumerator<object?> GetEnumerator()
        {
            for (int i = 0; i < _owner.Items.Count; i++)
            {
                if (_owner.GetItemChecked(i))
                {
                    yield return _owner.Items[i];
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
        bool IList.IsFixedSize => true;
        bool IList.IsReadOnly => true;

        object? IList.this[int index]
        {
            get => this[index];
            set => throw new NotSupportedException();
        }

        int IList.Add(object? value) => throw new NotSupportedException();
        void IList.Clear() => throw new NotSupportedException();
        bool IList.Contains(object? value) => Contains(value);
        int IList.IndexOf(object? value) => IndexOf(value);
        void IList.Insert(int index, object? value) => throw new NotSupportedException();
        void IList.Remove(object? value) => throw new NotSupportedException();
        void IList.RemoveAt(int index) => throw new NotSupportedException();
    }
}
