using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    // Gives a results grid a fixed header style and a header height measured from its font
    // and padding.
    public static class OfferingGridHeader
    {
        public static void Apply(DataGridView grid, Font headerFont, string sampleCaption)
        {
            // The header colours below take effect only when visual styles are turned off for
            // headers.
            grid.EnableHeadersVisualStyles = false;
            grid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            grid.ColumnHeadersDefaultCellStyle.Font = headerFont;
            grid.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            grid.ColumnHeadersDefaultCellStyle.Padding = new Padding(6, 8, 6, 8);
            grid.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(245, 245, 245);
            grid.ColumnHeadersDefaultCellStyle.ForeColor = Color.Black;
            // Selection colours match the normal ones, so a selected column's header does not
            // change colour.
            grid.ColumnHeadersDefaultCellStyle.SelectionBackColor = Color.FromArgb(245, 245, 245);
            grid.ColumnHeadersDefaultCellStyle.SelectionForeColor = Color.Black;
            // The header height is fixed so the grid cannot auto-size it away from the measured
            // fit.
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            Fit(grid, headerFont);

            // Detach first so that applying the style more than once does not install
            // a second copy of each handler.
            grid.HandleCreated -= Refit;
            // The fit is repeated when the handle is created and when the font changes, because
            // the font used at Apply time may not be the one the grid ends up with.
            grid.HandleCreated += Refit;
            grid.FontChanged -= Refit;
            grid.FontChanged += Refit;
        }

        // Re-measures a grid against the font it actually ended up with.
        private static void Refit(object sender, EventArgs e)
        {
            if (!(sender is DataGridView grid) || grid.IsDisposed)
            {
                return;
            }
            // This falls back to the grid font when no header font is set.
            Font font = grid.ColumnHeadersDefaultCellStyle.Font ?? grid.Font;
            Fit(grid, font);
        }

        private static void Fit(DataGridView grid, Font headerFont)
        {
            int needed = GridHeaderFit.Needed(headerFont, grid.ColumnHeadersDefaultCellStyle.Padding);
            // The sizing mode is set again here because Refit can run after other code has changed
            // it.
            if (grid.ColumnHeadersHeightSizeMode != DataGridViewColumnHeadersHeightSizeMode.DisableResizing)
            {
                grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            }
            // The height is assigned only when it differs, which avoids a relayout on every refit.
            if (grid.ColumnHeadersHeight != needed)
            {
                grid.ColumnHeadersHeight = needed;
            }
        }
    }
}
