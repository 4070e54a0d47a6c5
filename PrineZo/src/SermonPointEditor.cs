/*
 * A control that edits one sermon point: its text, its verse and a changing list of sub-point
 * rows, each row with its own box, microphone and remove button. LoadPoint fills the boxes while
 * _filling is set, so Changed fires only for the user's edits. Read builds a new SermonPoint from
 * what is typed. Each add, remove and resize runs Arrange, which stacks the controls top to bottom
 * and sets Height to the total. The microphones record nothing themselves: they raise
 * DictateRequested, and the host does the dictation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// One major point of a sermon on the entry screen: its words, its verse, and the short sub-points
/// under it, each with a microphone for dictation. Laid out top to bottom; the height follows the
/// number of sub-points.
/// </summary>
public sealed class SermonPointEditor : UserControl
{
    const int Gap = 8;
    const int ButtonWidth = 120;
    readonly Label _heading = new Label();
    readonly RockPillButton _remove = new RockPillButton();
    readonly TextBox _text = new TextBox();
    readonly RockPillButton _mic;
    readonly Label _verseLabel = new Label();
    readonly TextBox _verse = new TextBox();
    readonly RockPillButton _addSub = new RockPillButton();
    readonly List<SubPointRow> _subPoints = new List<SubPointRow>();
    /// <summary>
    /// True only while LoadPoint writes into the boxes. NotifyChanged checks it so that filling the
    /// boxes in code does not look like a user edit.
    /// </summary>
    bool _filling;

    public event Action? Changed;
    public event Action? RemoveRequested;
    /// <summary>
    /// Carries the clicked microphone button and the text box the dictated words should go into.
    /// </summary>
    public event Action<RockPillButton, TextBox>? DictateRequested;

    public SermonPointEditor()
    {
        Width = 960;
        BackColor = RockTheme.Page;
        Margin = Padding.Empty;
        var plain = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        _heading.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        _heading.BackColor = Color.Transparent;
        _heading.AutoEllipsis = true;
        Controls.Add(_heading);
        _remove.Text = Strings.SermonPointEditor_ButtonRemove_Text;
        StyleLight(_remove);
        // The control does not remove itself. Its parent handles RemoveRequested.
        _remove.Click += (_, _) => RemoveRequested?.Invoke();
        Controls.Add(_remove);
        _text.Font = plain;
        _text.Multiline = true;
        _text.ScrollBars = ScrollBars.Vertical;
        _text.TextChanged += (_, _) => NotifyChanged();
        Controls.Add(_text);
        _mic = MicButton(Strings.SermonPointEditor_ButtonMic_Text);
        _mic.Click += (_, _) => DictateRequested?.Invoke(_mic, _text);
        Controls.Add(_mic);
        _verseLabel.Font = plain;
        _verseLabel.Text = Strings.SermonPointEditor_LabelVerse_Text;
        _verseLabel.BackColor = Color.Transparent;
        _verseLabel.AutoEllipsis = true;
        Controls.Add(_verseLabel);
        _verse.Font = plain;
        _verse.TextChanged += (_, _) => NotifyChanged();
        Controls.Add(_verse);
        _addSub.Text = Strings.SermonPointEditor_ButtonAddSubPoint_Text;
        StyleLight(_addSub);
        // The new row starts empty, so no TextChanged fires. Changed is raised here by hand so the
        // host still sees the added row.
        _addSub.Click += (_, _) => { AddSubPoint(string.Empty); NotifyChanged(); };
        Controls.Add(_addSub);
        SetHeading(1);
        Arrange();
    }

    /// <summary>"Point 3".</summary>
    public void SetHeading(int number)
    {
        _heading.Text = Strings.SermonPointEditor_LabelPoint_Text + " " + number;
    }

    /// <summary>Shows a saved point without raising Changed.</summary>
    public void LoadPoint(SermonPoint point)
    {
        if (point == null) return;
        _filling = true;
        try
        {
            _text.Text = point.Text ?? string.Empty;
            _verse.Text = point.Verse ?? string.Empty;
            // Loops over a copy because RemoveSubPoint takes rows out of _subPoints, and changing
            // a List while enumerating it throws.
            foreach (SubPointRow row in _subPoints.ToArray()) RemoveSubPoint(row);
            // A null sub-point still gets a row, just an empty one.
            foreach (SermonSubPoint sub in point.SubPoints) AddSubPoint(sub?.Text ?? string.Empty);
        }
        finally
        {
            _filling = false;
        }
        Arrange();
    }

    /// <summary>The point as typed, numbered; blank sub-points are left out and the rest renumbered.</summary>
    public SermonPoint Read(int number)
    {
        var point = new SermonPoint { Number = number, Text = _text.Text.Trim(), Verse = _verse.Text.Trim() };
        // Numbers count only kept rows: with rows "A", blank and "B", the result holds A as 1 and
        // B as 2.
        int subNumber = 1;
        foreach (SubPointRow row in _subPoints)
        {
            string text = row.Box.Text.Trim();
            if (text.Length == 0) continue;
            point.SubPoints.Add(new SermonSubPoint { Number = subNumber++, Text = text });
        }
        return point;
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        Arrange();
    }

    void AddSubPoint(string text)
    {
        var row = new SubPointRow
        {
            Box = new TextBox { Font = _verse.Font, Text = text ?? string.Empty },
            Mic = MicButton(Strings.SermonSubPointEditor_ButtonMic_Text),
            Remove = new RockPillButton { Text = Strings.SermonSubPointEditor_ButtonRemove_Text }
        };
        StyleLight(row.Remove);
        row.Box.TextChanged += (_, _) => NotifyChanged();
        row.Mic.Click += (_, _) => DictateRequested?.Invoke(row.Mic, row.Box);
        // Removing a row changes no text, so Changed is raised explicitly after the row is gone.
        row.Remove.Click += (_, _) => { RemoveSubPoint(row); NotifyChanged(); };
        _subPoints.Add(row);
        Controls.Add(row.Box);
        Controls.Add(row.Mic);
        Controls.Add(row.Remove);
        Arrange();
    }

    void RemoveSubPoint(SubPointRow row)
    {
        _subPoints.Remove(row);
        // The controls come out of Controls before they are disposed, so the form never holds a
        // disposed child.
        Controls.Remove(row.Box);
        Controls.Remove(row.Mic);
        Controls.Remove(row.Remove);
        row.Box.Dispose();
        row.Mic.Dispose();
        row.Remove.Dispose();
        Arrange();
    }

    void Arrange()
    {
        // Setting Width in the constructor raises OnResize before _mic is assigned. This guard
        // skips that early layout.
        if (_mic == null) return;
        // Widths below 400 are treated as 400. At Width 960 the field is 816: text and verse end
        // at 824, and the buttons start at 832.
        int width = Math.Max(400, Width);
        int field = width - ButtonWidth - Gap * 3;
        int y = 4;
        _heading.SetBounds(Gap, y, field - ButtonWidth - Gap, 24);
        _remove.SetBounds(width - ButtonWidth - Gap, 0, ButtonWidth, 36);
        y = 40;
        _text.SetBounds(Gap, y, field, 64);
        _mic.SetBounds(width - ButtonWidth - Gap, y, ButtonWidth, 36);
        y += 64 + Gap;
        _verseLabel.SetBounds(Gap, y + 4, 120, 24);
        _verse.SetBounds(Gap + 128, y, field - 128, 29);
        y += 36 + Gap;
        int indent = Gap + 40;
        foreach (SubPointRow row in _subPoints)
        {
            // Sub-point rows are indented to 48. At Width 960 the box runs from 48 to 688, the
            // microphone from 704 to 824, and remove from 832.
            row.Box.SetBounds(indent, y, field - indent - ButtonWidth - Gap, 29);
            row.Mic.SetBounds(field - ButtonWidth + Gap, y - 2, ButtonWidth, 34);
            row.Remove.SetBounds(width - ButtonWidth - Gap, y - 2, ButtonWidth, 34);
            y += 36 + Gap;
        }
        _addSub.SetBounds(indent, y, 200, 36);
        y += 36 + Gap;
        // With no sub-points the height is 200; each row adds 44. Setting Height raises OnResize
        // and runs Arrange again. The equality check ends that second pass, so the layout does not
        // loop.
        if (Height != y) Height = y;
    }

    void NotifyChanged()
    {
        if (_filling) return;
        Changed?.Invoke();
    }

    static RockPillButton MicButton(string text)
    {
        var button = new RockPillButton { Text = text, Size = new Size(ButtonWidth, 36) };
        StyleLight(button);
        MicGlyph.ShowReady(button);
        return button;
    }

    static void StyleLight(RockPillButton button)
    {
        button.BackColor = Color.WhiteSmoke;
        button.FlatStyle = FlatStyle.Popup;
        button.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        button.CenterText = true;
        button.IsLight = true;
        button.ForeColor = RockTheme.Header;
        button.UseVisualStyleBackColor = false;
    }

    /// <summary>
    /// The three controls of one sub-point row, kept together so removing the row can take out and
    /// dispose all of them.
    /// </summary>
    sealed class SubPointRow
    {
        public TextBox Box = null!;
        public RockPillButton Mic = null!;
        public RockPillButton Remove = null!;
    }
}
