/*
 * Builds a row of RockTab child controls from AddTab calls and tracks the selected tab by its key.
 * Selection runs through Choose: a tab click or an arrow key sets SelectedKey, which marks each
 * tab whose key matches as Selected and relays the row, then TabChosen is raised with the key.
 * LayoutTabs places the tabs left to right at their measured widths, makes selected tabs taller
 * than the others, and copies the strip's Font and PanelColor to each. The strip paints itself in
 * PanelColor with a dark baseline, while each RockTab paints its own border and caption.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>
/// Full-width tab strip. The active tab is taller and takes the panel color;
/// inactive tabs are white with a dark border.
/// </summary>
[ToolboxItem(true)]
[DefaultEvent(nameof(TabChosen))]
public sealed class RockTabStrip : Control
{
    private readonly List<RockTab> _tabs = new();
    /// <summary>
    /// Empty until the first tab is added; AddTab then selects that tab.
    /// </summary>
    private string _selectedKey = string.Empty;
    private Color _panelColor = RockTheme.Page;

    public RockTabStrip()
    {
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint |
                 ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        BackColor = RockTheme.Page;
        Font = new Font("Segoe UI Semibold", 11F, FontStyle.Regular, GraphicsUnit.Point);
        TabStop = true;
        Height = 40;
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IReadOnlyList<RockTab> Tabs => _tabs;

    /// <summary>Background color of the active page; the selected tab blends into it.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Color PanelColor
    {
        get => _panelColor;
        set
        {
            // Invalidate(true) also repaints the child tabs, because a selected tab fills itself
            // with this color.
            _panelColor = value;
            foreach (var tab in _tabs)
                tab.PanelColor = value;
            Invalidate(true);
        }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string SelectedKey
    {
        get => _selectedKey;
        set
        {
            // Null becomes empty. Keys are compared ordinally: a key matching no tab leaves every
            // tab unselected, and duplicate keys select all their tabs.
            _selectedKey = value ?? string.Empty;
            foreach (var tab in _tabs)
                tab.Selected = string.Equals(tab.Key, _selectedKey, StringComparison.Ordinal);
            // Relayout is needed because selected and unselected tabs get different heights.
            LayoutTabs();
        }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public event Action<string>? TabChosen;

    public void AddTab(string key, string text, string? toolTipKey)
    {
        var tab = new RockTab(key, text);
        // The handler reads the captured tab's Key when the click happens.
        tab.Click += (_, _) => Choose(tab.Key);
        if (!string.IsNullOrEmpty(toolTipKey))
            LorleVelToolTips.Set(tab, toolTipKey, false);
        _tabs.Add(tab);
        Controls.Add(tab);
        // The first tab is selected directly, without raising TabChosen.
        if (_tabs.Count == 1)
        {
            _selectedKey = tab.Key;
            tab.Selected = true;
        }

        LayoutTabs();
    }

    public void LayoutTabs()
    {
        const int gap = 8;
        var x = 0;
        // Tabs are at least 32 tall even in a shorter strip; at the default height of 40 the
        // selected tab is 40 tall and the others 34.
        var tabHeight = Math.Max(32, Height);
        var inactiveHeight = Math.Max(24, tabHeight - 6);
        foreach (var tab in _tabs)
        {
            tab.Font = Font;
            tab.PanelColor = _panelColor;
            // Width depends on the caption and the strip font; see PreferredWidth.
            var width = tab.PreferredWidth(Font);
            var height = tab.Selected ? tabHeight : inactiveHeight;
            // All tabs start at y 0, so an unselected tab ends 6 pixels above the strip's bottom
            // edge, leaving the baseline visible below it.
            tab.SetBounds(x, 0, width, height);
            // Tabs keep an 8-pixel gap and are neither wrapped nor scrolled when the row is wider
            // than the strip.
            x += width + gap;
        }

        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        e.Graphics.Clear(_panelColor);
        // Dark baseline along the bottom of the strip.
        using var pen = new Pen(RockTheme.Header, 2);
        var baselineY = Math.Max(0, Height - 2);
        e.Graphics.DrawLine(pen, 0, baselineY, Width, baselineY);
    }

    protected override bool IsInputKey(Keys keyData)
    {
        var key = keyData & Keys.KeyCode;
        // Claiming the arrow keys as input routes them to OnKeyDown instead of to focus
        // navigation.
        if (key is Keys.Left or Keys.Right or Keys.Up or Keys.Down)
            return true;
        return base.IsInputKey(keyData);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (_tabs.Count == 0)
            return;

        // Falls back to index 0 when the selected key matches no tab.
        var index = 0;
        for (var i = 0; i < _tabs.Count; i++)
        {
            if (string.Equals(_tabs[i].Key, _selectedKey, StringComparison.Ordinal))
            {
                index = i;
                break;
            }
        }

        if (e.KeyCode is Keys.Right or Keys.Down)
        {
            // Clamped at both ends with no wraparound; Right on the last tab chooses it again and
            // still raises TabChosen.
            Choose(_tabs[Math.Min(_tabs.Count - 1, index + 1)].Key);
            e.Handled = true;
        }
        else if (e.KeyCode is Keys.Left or Keys.Up)
        {
            Choose(_tabs[Math.Max(0, index - 1)].Key);
            e.Handled = true;
        }
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        LayoutTabs();
    }

    private void Choose(string key)
    {
        // SelectedKey is updated before the event, so handlers read the new selection.
        SelectedKey = key;
        TabChosen?.Invoke(key);
    }
}

/// <summary>
/// A single tab drawn by the strip's rules; the strip sets its Selected, PanelColor and Font and
/// handles its Click.
/// </summary>
[ToolboxItem(false)]
public sealed class RockTab : Control
{
    public RockTab(string key, string text)
    {
        Key = key ?? string.Empty;
        Text = text ?? string.Empty;
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint |
                 ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        Cursor = Cursors.Hand;
        TabStop = false;
        Margin = Padding.Empty;
    }

    public string Key { get; }

    /// <summary>
    /// Setting this does not repaint the tab itself; the strip follows each change with LayoutTabs,
    /// whose SetBounds changes the tab's height.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Selected { get; set; }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Color PanelColor { get; set; } = RockTheme.Page;

    public int PreferredWidth(Font font)
    {
        var measured = TextRenderer.MeasureText(Text ?? string.Empty, font,
            new Size(int.MaxValue, int.MaxValue),
            TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
        // Caption width plus 16 pixels on each side, never below 72; a 50-pixel caption gives 82.
        return Math.Max(72, measured.Width + 32);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        var fill = Selected ? PanelColor : Color.White;
        e.Graphics.Clear(fill);

        // Border rectangle inset by 1; a selected tab's rectangle reaches 2 pixels lower and gets
        // no bottom line, leaving it open toward the panel below.
        var rect = new Rectangle(1, 1, Math.Max(1, Width - 3), Math.Max(1, Height - (Selected ? 1 : 3)));
        using (var border = new Pen(RockTheme.Header, 2))
        {
            e.Graphics.DrawLine(border, rect.Left, rect.Top, rect.Right, rect.Top);
            e.Graphics.DrawLine(border, rect.Left, rect.Top, rect.Left, rect.Bottom);
            e.Graphics.DrawLine(border, rect.Right, rect.Top, rect.Right, rect.Bottom);
            if (!Selected)
                e.Graphics.DrawLine(border, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
        }

        // The text box is inset 4 at each side; an unselected tab also leaves 4 pixels off the
        // bottom, matching its bottom border.
        TextRenderer.DrawText(e.Graphics, Text ?? string.Empty, Font,
            new Rectangle(4, 0, Math.Max(1, Width - 8), Height - (Selected ? 0 : 4)),
            RockTheme.Label, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);
    }
}
