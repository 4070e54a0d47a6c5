using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// One deck card in the planner's deck column: a title bar with Open (and Edit for a generated
/// deck), the deck's PDF pages, or a note when the deck is not built yet. A card can be dragged onto
/// the order board (a new line) or onto another deck card (the deck order).
/// </summary>
public sealed class WorshipDeckViewport : Panel
{
    const int BarHeight = 40;
    readonly Panel _bar;
    readonly Label _title;
    readonly RockPillButton _open;
    RockPillButton _edit;
    EventHandler _editHandler;
    readonly WorshipDeckPages _pages;
    readonly Label _note;
    string _role = string.Empty;
    string _pdf = string.Empty;

    /// <summary>Another deck card was dropped on this one; carries the dragged deck's role.</summary>
    public event Action<string> ReorderRequested;

    public WorshipDeckViewport(string name, string openTip, EventHandler open)
    {
        Name = name;
        BackColor = Color.White;
        BorderStyle = BorderStyle.FixedSingle;
        AllowDrop = true;
        _bar = new Panel { Name = name + "Bar", Dock = DockStyle.Top, Height = BarHeight, BackColor = RockTheme.Page };
        _title = new Label
        {
            Name = "LabelTitle",
            AutoSize = false,
            AutoEllipsis = true,
            Location = new Point(8, 8),
            Size = new Size(240, 24),
            Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0),
            BackColor = Color.Transparent
        };
        _open = new RockPillButton { Name = name + "Open", Text = Strings.Get("Worship_DeckOpen"), Size = new Size(96, 32) };
        LorleVelToolTips.Set(_open, openTip);
        if (open != null) _open.Click += open;
        _bar.Controls.Add(_title);
        _bar.Controls.Add(_open);
        _pages = new WorshipDeckPages(name + "Pages");
        _pages.DragGesture += StartDrag;
        _note = new Label
        {
            Name = name + "Note",
            Dock = DockStyle.Fill,
            TextAlign = ContentAlignment.MiddleCenter,
            Font = new Font("Segoe UI", 11F, FontStyle.Regular, GraphicsUnit.Point, 0),
            ForeColor = Color.FromArgb(64, 64, 64)
        };
        Controls.Add(_pages);
        Controls.Add(_note);
        Controls.Add(_bar);
        _bar.MouseDown += (_, e) => { if (e.Button == MouseButtons.Left) StartDrag(); };
        _title.MouseDown += (_, e) => { if (e.Button == MouseButtons.Left) StartDrag(); };
        DragOver += (_, e) => e.Effect = e.Data != null && e.Data.GetDataPresent(WorshipDeckDrag.Format) ? DragDropEffects.Move : DragDropEffects.None;
        DragDrop += (_, e) =>
        {
            if (e.Data?.GetData(WorshipDeckDrag.Format) is WorshipDeckDrag drag && drag.Kind.Length > 0 && drag.Kind != _role)
                ReorderRequested?.Invoke(drag.Kind);
        };
        Fit(Width, Height);
    }

    /// <summary>Right-click on the card opens the order board's menu for the line under it.</summary>
    public void AttachMenu(ContextMenuStrip menu)
    {
        ContextMenuStrip = menu;
        _pages.ContextMenuStrip = menu;
        _bar.ContextMenuStrip = menu;
    }

    /// <summary>
    /// Shows a deck: its role and title, and its PDF when it exists. A missing deck shows the file
    /// it is waiting for; a PowerPoint-only deck says so.
    /// </summary>
    public void Apply(string role, string title, string pdf, string powerPoint, string expectedPdf)
    {
        _role = role ?? string.Empty;
        _title.Text = title ?? string.Empty;
        string path = (pdf ?? string.Empty).Trim();
        bool shown = path.Length > 0 && File.Exists(path);
        if (shown)
        {
            if (!_pages.IsShowing(path)) _pages.Open(path);
            _pdf = path;
            _note.Visible = false;
            _pages.Visible = true;
            return;
        }
        _pdf = string.Empty;
        _pages.Close();
        _pages.Visible = false;
        _note.Visible = true;
        string waiting = (expectedPdf ?? string.Empty).Trim();
        _note.Text = !string.IsNullOrWhiteSpace(powerPoint) && File.Exists(powerPoint)
            ? Path.GetFileName(powerPoint)
            : waiting.Length > 0 ? Strings.Get("Worship_DeckMissing") + Environment.NewLine + Path.GetFileName(waiting)
            : Strings.Get("Worship_DeckMissing");
    }

    /// <summary>Gives the card an Edit button (a generated deck), or points the existing one at a new deck.</summary>
    public void EnsureEdit(EventHandler edit)
    {
        if (_edit == null)
        {
            _edit = new RockPillButton { Name = Name + "Edit", Text = Strings.Get("Worship_DeckEdit"), Size = new Size(96, 32) };
            LorleVelToolTips.Set(_edit, "Worship_DeckEdit_ToolTip");
            _bar.Controls.Add(_edit);
        }
        if (_editHandler != null) _edit.Click -= _editHandler;
        _editHandler = edit;
        if (edit != null) _edit.Click += edit;
        Fit(Width, Height);
    }

    /// <summary>Lays the title bar out for the card's size; the pages fill the rest.</summary>
    public void Fit(int width, int height)
    {
        int w = Math.Max(120, width);
        int right = w - 8;
        _open.SetBounds(right - _open.Width, 4, _open.Width, 32);
        right = _open.Left - 8;
        if (_edit != null)
        {
            _edit.SetBounds(right - _edit.Width, 4, _edit.Width, 32);
            right = _edit.Left - 8;
        }
        _title.SetBounds(8, 8, Math.Max(40, right - 8), 24);
    }

    void StartDrag()
    {
        if (_role.Length == 0) return;
        var data = new DataObject();
        data.SetData(WorshipDeckDrag.Format, new WorshipDeckDrag { Kind = _role });
        DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Move);
    }
}
