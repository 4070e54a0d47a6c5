/*
 * Shows a week overview as up to four side-by-side columns, each a panel with a heading label and
 * a stack of coloured pill chips, one per row. Show discards any earlier columns and builds new
 * ones sized to the current width. Fit later reflows the existing panels to a given width and
 * turns on vertical scrolling when they are taller than the board. Each row's State picks its chip
 * colours.
 */
namespace PrineZo;

using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using PrineZo.UI;

/// <summary>
/// A default row has null Text and State, and is coloured like any unrecognised state.
/// </summary>
readonly struct WorshipWeekRow
{
    public string Text { get; init; }
    public string State { get; init; }
}

sealed class WorshipWeekBoard : Panel
{
    public WorshipWeekBoard()
    {
        Name = "WeekBoard";
        BackColor = RockTheme.Page;
    }

    public void Show(System.Collections.Generic.IReadOnlyList<(string Heading, WorshipWeekRow[] Rows)> columns)
    {
        // Removing a control does not dispose it, so each old column is disposed explicitly once
        // removed.
        while (Controls.Count > 0)
        {
            Control old = Controls[0];
            Controls.Remove(old);
            old.Dispose();
        }
        int count = Math.Min(4, columns.Count);
        // For example, at 800 px wide with four columns, (800 − 16 − 3 × 12) / 4 = 187; a column
        // is never narrower than 180. Columns beyond the fourth are ignored.
        int width = count == 0 ? 292 : Math.Max(180, (Math.Max(200, ClientSize.Width) - 16 - ((count - 1) * 12)) / count);
        for (int column = 0; column < columns.Count && column < 4; column++)
        {
            int rows = columns[column].Rows.Length;
            // A 40 px heading band, 48 px per chip and 16 px of bottom padding; three rows give
            // 200.
            int height = 40 + rows * 48 + 16;
            int x = 8 + column * (width + 12);
            Panel panel = new()
            {
                Name = "WeekColumn" + column.ToString(CultureInfo.InvariantCulture),
                Location = new Point(x, 8),
                Size = new Size(width, height),
                BackColor = Color.FromArgb(243, 245, 248)
            };
            panel.Controls.Add(new Label
            {
                Name = "WeekHeading" + column.ToString(CultureInfo.InvariantCulture),
                AutoSize = false,
                Location = new Point(10, 8),
                Size = new Size(width - 20, 24),
                Font = new Font("Segoe UI Semibold", 12F),
                ForeColor = Color.FromArgb(17, 17, 17),
                Text = columns[column].Heading
            });
            WorshipWeekRow[] chips = columns[column].Rows;
            for (int row = 0; row < chips.Length; row++)
            {
                RockPillButton chip = Chip(chips[row], row);
                chip.Width = Math.Max(40, width - 20);
                panel.Controls.Add(chip);
            }
            Controls.Add(panel);
        }
    }

    public void Fit()
    {
        Fit(Math.Max(200, ClientSize.Width), Math.Max(80, ClientSize.Height));
    }

    public void Fit(int boardWidth, int boardHeight)
    {
        if (Controls.Count == 0) return;
        // Uses the number of panels actually present, which Show caps at four, with the same
        // formula, so a refit matches the first layout; panel heights are left as built.
        int width = Math.Max(180, (Math.Max(200, boardWidth) - 16 - ((Controls.Count - 1) * 12)) / Controls.Count);
        int contentBottom = 16;
        for (int column = 0; column < Controls.Count; column++)
        {
            Control panel = Controls[column];
            panel.SetBounds(8 + column * (width + 12), 8, width, panel.Height);
            // Heading and chips alike take the column's inner width.
            foreach (Control child in panel.Controls)
                child.Width = Math.Max(40, width - 20);
            contentBottom = Math.Max(contentBottom, panel.Bottom + 8);
        }
        // Scrolling turns on only when content overflows the board height by more than 4 px.
        AutoScroll = contentBottom > boardHeight + 4;
        AutoScrollMinSize = AutoScroll ? new Size(0, contentBottom) : Size.Empty;
    }

    private static RockPillButton Chip(WorshipWeekRow row, int index)
    {
        // Chips are 40 px tall and placed 48 px apart, leaving 8 px between them; the caller
        // replaces this width.
        RockPillButton button = new()
        {
            Name = "WeekChip" + index.ToString(CultureInfo.InvariantCulture),
            Text = row.Text,
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 10F),
            Location = new Point(10, 40 + index * 48),
            Size = new Size(270, 40)
        };
        LorleVelToolTips.Set(button, "Worship_WeekRow_ToolTip", false);
        // Any state other than ok, warn or info, including null, gets the reddish face.
        if (row.State == "ok")
        {
            button.SetChromeFace(Color.FromArgb(223, 243, 228));
            button.ForeColor = Color.FromArgb(14, 77, 31);
        }
        else if (row.State == "warn" || row.State == "info")
        {
            button.SetChromeFace(Color.FromArgb(255, 210, 63));
            button.ForeColor = Color.Black;
        }
        else
        {
            button.SetChromeFace(Color.FromArgb(251, 224, 222));
            button.ForeColor = Color.FromArgb(122, 22, 16);
        }
        return button;
    }
}
