/*
 * Gives every worship dialog the same look. Apply sets up a form's frame, size, colours and font,
 * and Header, Help, Close and Toggle each return a ready-made control for the caller to add. Place
 * then lines up the two buttons against a bar. ShowHeaderText and FitHeader keep a grid's column
 * header exactly as tall as GridHeaderFit.Needed asks. They refit on handle creation, font changes
 * and every layout pass, with one static flag, shared by all grids, that stops the refit from
 * re-entering itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// The chrome every worship window shares: a fixed dialog frame, a header band with
    /// the brand and the window's title, and the Help and Close buttons.
    /// </summary>
    internal static class WorshipChrome
    {
        /// <summary>Guards FitHeader against running again from the events its own changes raise.</summary>
        private static bool _fittingHeader;

        /// <summary>
        /// Width and height are in 96-DPI pixels, the base that the last two lines declare for Dpi
        /// scaling.
        /// </summary>
        public static void Apply(Form form, string title, int width, int height)
        {
            form.Text = title;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.ShowIcon = false;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
            form.ClientSize = new Size(width, height);
            form.BackColor = UI.RockTheme.Page;
            form.Font = new Font("Segoe UI", 12F);
            form.AutoScaleMode = AutoScaleMode.Dpi;
            form.AutoScaleDimensions = new SizeF(96F, 96F);
        }

        public static PrineZo.UI.RockHeaderBar Header(string title, int width)
        {
            PrineZo.UI.RockHeaderBar bar = new PrineZo.UI.RockHeaderBar { Dock = DockStyle.Top, Height = 64 };
            bar.Controls.Add(new Label
            {
                Text = Strings.Get("Worship_Brand"),
                Font = new Font("Segoe UI Semibold", 16F), ForeColor = UI.RockTheme.HeaderText,
                BackColor = UI.RockTheme.Header,
                Location = new Point(20, 16), Size = new Size(240, 32)
            });
            // The title starts right after the brand label (x 20 plus 240). Its width is width
            // minus 280, so width 600 gives 320, while width 400 gives 120, which is raised to the
            // 200 minimum.
            bar.Controls.Add(new Label
            {
                Name = "LabelTitle",
                Text = title,
                Font = new Font("Segoe UI Semibold", 20F), ForeColor = UI.RockTheme.HeaderText,
                BackColor = UI.RockTheme.Header,
                TextAlign = ContentAlignment.MiddleRight,
                Location = new Point(260, 12), Size = new Size(Math.Max(200, width - 280), 40)
            });
            return bar;
        }

        public static PrineZo.UI.RockPillButton Help(EventHandler click)
        {
            PrineZo.UI.RockPillButton help = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonHelp",
                Text = Strings.Get("Worship_HelpButton"),
                CenterText = true,
                IsDanger = true,
                Font = new Font("Segoe UI Semibold", 15F),
                Size = new Size(110, 48)
            };
            UI.LorleVelToolTips.Set(help, "Worship_ButtonHelp_ToolTip");
            help.Click += click;
            return help;
        }

        public static PrineZo.UI.RockPillButton Close(EventHandler click)
        {
            PrineZo.UI.RockPillButton close = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonClose",
                Text = Strings.Get("Worship_Close"),
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 15F),
                Size = new Size(150, 48),
                DialogResult = DialogResult.Cancel
            };
            UI.LorleVelToolTips.Set(close, "Worship_ButtonClose_ToolTip");
            close.Click += click;
            return close;
        }

        /// <summary>Puts Close at the bar's right edge and Help left of it, both anchored right.</summary>
        public static void Place(Control bar, Control help, Control close)
        {
            close.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            help.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // The larger of client and outer width is used as the right edge. With a bar 800 wide
            // and Close 150 wide, Close lands at 800-16-150 = 634 and Help at 634-12-110 = 512.
            // Math.Max keeps both at 0 or more on a narrow bar.
            int right = Math.Max(bar.ClientSize.Width, bar.Width);
            close.Location = new Point(Math.Max(0, right - 16 - close.Width), 12);
            help.Location = new Point(Math.Max(0, close.Left - 12 - help.Width), 12);
        }

        /// <summary>
        /// Shows the column header text left-aligned without visual styles or wrapping, and
        /// keeps the header sized to its own text whenever the grid's handle is created,
        /// its font changes, or it lays out.
        /// </summary>
        public static void ShowHeaderText(DataGridView grid)
        {
            grid.EnableHeadersVisualStyles = false;
            grid.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            grid.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
            // With resizing disabled, the height that FitHeader assigns is the one the grid keeps.
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            // Fits once now, because the events hooked below only fire later.
            FitHeader(grid);
            // Each handler is removed before it is added, so calling ShowHeaderText twice on a
            // grid still leaves one handler per event.
            grid.HandleCreated -= FitHeaderOnFontChanged;
            grid.HandleCreated += FitHeaderOnFontChanged;
            grid.FontChanged -= FitHeaderOnFontChanged;
            grid.FontChanged += FitHeaderOnFontChanged;
            grid.Layout -= FitHeaderOnFontChanged;
            grid.Layout += FitHeaderOnFontChanged;
        }

        public static void FitHeader(DataGridView grid)
        {
            // Setting ColumnHeadersHeight raises Layout, which comes straight back here through
            // FitHeaderOnFontChanged. The flag turns that nested call into a no-op.
            if (grid.IsDisposed || _fittingHeader)
            {
                return;
            }

            _fittingHeader = true;
            try
            {
                // The header style's font is null unless one was set, and then the grid's own font
                // is measured.
                Font headerFont = grid.ColumnHeadersDefaultCellStyle.Font ?? grid.Font;
                int needed = GridHeaderFit.Needed(headerFont, grid.ColumnHeadersDefaultCellStyle.Padding);
                // The mode is forced back in case other code switched it after ShowHeaderText,
                // since an auto-size mode would let the grid choose its own height.
                if (grid.ColumnHeadersHeightSizeMode != DataGridViewColumnHeadersHeightSizeMode.DisableResizing)
                {
                    grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                }

                // The height is assigned only when it differs, so a layout pass whose header
                // already fits causes no further change.
                if (grid.ColumnHeadersHeight != needed)
                {
                    grid.ColumnHeadersHeight = needed;
                }
            }
            finally
            {
                // The flag is cleared in finally so that a failed measurement does not leave every
                // grid unable to refit afterwards.
                _fittingHeader = false;
            }
        }

        /// <summary>
        /// Despite its name, this one handler serves HandleCreated, FontChanged and Layout alike.
        /// </summary>
        private static void FitHeaderOnFontChanged(object sender, EventArgs e)
        {
            if (sender is DataGridView grid && !grid.IsDisposed)
            {
                FitHeader(grid);
            }
        }

        public static PrineZo.UI.RockToggle Toggle(string name, string text, Point location)
        {
            PrineZo.UI.RockToggle toggle = new PrineZo.UI.RockToggle
            {
                Name = name,
                Text = text,
                AutoSize = false,
                Font = new Font("Segoe UI Semibold", 14F),
                Location = location,
                Size = new Size(340, 56)
            };
            // The tooltip key is built from this class's name and the toggle's name, so each
            // toggle name needs its own text entry.
            UI.LorleVelToolTips.Set(toggle, UI.LorleVelToolTips.Key("WorshipChrome", name));
            return toggle;
        }
    }
}
