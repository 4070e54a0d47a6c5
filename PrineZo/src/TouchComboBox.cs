using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    public class TouchComboBox : ComboBox
    {
        /// <summary>Owned pop-up window that hosts the list.</summary>
        private Form popup;

        /// <summary>Owner-drawn list box shown in the pop-up.</summary>
        private DropList lb;

        /// <summary>Tracks whether pop-up is currently visible.</summary>
        private bool dropped;

        /// <summary>
        ///   Grows the closed combo box to fit its font.
        /// </summary>
        [DefaultValue(true)]
        public bool GrowClosedHeight { get; set; } = true;

        /// <summary>
        ///   Constructs the combo box, configures drop-down style, and prepares the custom pop-up list.
        /// </summary>
        public TouchComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            ItemHeight = 64;
            CreatePopup();
        }

        /// <summary>
        ///   Creates the owned borderless pop-up and the owner-drawn standard list box it hosts.
        /// </summary>
        private void CreatePopup()
        {
            lb = new DropList
            {
                DrawMode = DrawMode.OwnerDrawFixed,
                ItemHeight = ItemHeight,
                BorderStyle = BorderStyle.None,
                Font = new Font("Segoe UI", 16F),
                BackColor = Color.White,
                ForeColor = Color.Black,
                IntegralHeight = false,
                ScrollAlwaysVisible = false
            };
            LorleVelToolTips.Set(lb, "TouchComboBox_Lb_ToolTip", false);

            lb.HandleCreated += (s, e) =>
            {
                // The theme belongs to the window handle, so it is reapplied whenever the handle
                // is recreated.
                NativeMethods.SetWindowTheme(lb.Handle, "EXPLORER", null);
            };

            lb.DrawItem += (s, e) =>
            {
                // An empty list can still draw with index -1.
                if (e.Index < 0)
                {
                    return;
                }

                e.DrawBackground();

                string text = lb.GetItemText(lb.Items[e.Index]);
                Color fore = (e.State & DrawItemState.Selected) != 0 ? Color.White : Color.Black;

                // Text is inset 16 px on the left and 8 px on the right. Math.Max stops narrow
                // rows from getting a negative width.
                var rect = new Rectangle(e.Bounds.X + 16, e.Bounds.Y, Math.Max(0, e.Bounds.Width - 24), e.Bounds.Height);

                TextRenderer.DrawText(
                    e.Graphics,
                    text,
                    e.Font,
                    rect,
                    fore,
                    TextFormatFlags.Left
                    | TextFormatFlags.VerticalCenter
                    | TextFormatFlags.EndEllipsis
                    | TextFormatFlags.NoPrefix
                    | TextFormatFlags.NoPadding);

                e.DrawFocusRectangle();
            };

            // Commit a selection only on a touch that began as a tap. ListBox raises SelectedIndexChanged
            // continuously while a finger drags, so selecting from it mid-scroll turned every scroll into
            // a wrong selection. The row is the one under the finger when it landed, committed when the
            // finger lifts inside the list.
            lb.MouseUp += (s, e) =>
            {
                if (e.Button != MouseButtons.Left || !lb.HasPress)
                {
                    return;
                }

                // Read before ClearPress resets it to -1. Clearing first means every MouseUp uses
                // up the press, whether or not it selects.
                int pressed = lb.PressedRow;
                lb.ClearPress();

                // The lift must land inside the list's height. A finger dragged off the top or
                // bottom cancels instead of selecting.
                if (pressed >= 0 && e.Y >= 0 && e.Y < lb.Height)
                {
                    SelectedIndex = pressed;
                    Close();
                }
            };

            lb.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter && lb.SelectedIndex >= 0)
                {
                    // Copy our selection back to ComboBox.
                    SelectedIndex = lb.SelectedIndex;
                    Close();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    Close();
                    e.Handled = true;
                }
            };

            popup = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.Manual,
                ShowInTaskbar = false,
                BackColor = Color.White,
                TopMost = true,
                Padding = new Padding(2)
            };

            // Reapplied for each new handle for the same reason.
            popup.HandleCreated += (s, e) => { NativeMethods.DwmSetWindowAttributeNoShadow(popup.Handle); };

            popup.Controls.Add(lb);
            lb.Dock = DockStyle.Fill;
            // Activating any other window closes the pop-up.
            popup.Deactivate += (s, e) => { Close(); };
        }

        /// <summary>
        ///   Synchronizes the pop-up list with the owner ComboBox's items and selected index.
        /// </summary>
        private void Sync()
        {
            lb.Items.Clear();
            foreach (object it in Items)
            {
                lb.Items.Add(it);
            }

            lb.DisplayMember = DisplayMember;
            lb.ValueMember = ValueMember;

            // Match the row height to the DPI and font of this particular monitor.
            ApplyRowHeight();

            // ApplyRowHeight has just run, so ItemHeight may already have grown. Max keeps the
            // combo's height as a floor for the list rows.
            int targetItemHeight = Math.Max(RowHeight(lb.Font.SizeInPoints, SafeDpi(lb)), ItemHeight);
            lb.ItemHeight = targetItemHeight;

            if (SelectedIndex >= 0 && SelectedIndex < lb.Items.Count)
            {
                lb.SelectedIndex = SelectedIndex;
            }
        }

        /// <summary>
        ///   Grows the row height once the handle exists so the DPI is known.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ApplyRowHeight();
        }

        /// <summary>
        ///   Row height for a font at a dpi.
        /// </summary>
        public static int RowHeight(float fontPoints, int dpi)
        {
            return OwnerDrawRow.Height(fontPoints, dpi, 1, 48);
        }

        /// <summary>
        ///   Raises the closed height so it holds the text at this font and monitor.
        ///   Only ever raises it.
        /// </summary>
        private void ApplyRowHeight()
        {
            if (!GrowClosedHeight)
            {
                return;
            }

            // Falls back to 16 pt without a font and 96 dpi without a handle.
            int wanted = RowHeight(Font?.SizeInPoints ?? 16F, SafeDpi(this));

            if (ItemHeight < wanted)
            {
                // This only raises, so a taller ItemHeight, such as the constructor's 64, is kept.
                ItemHeight = wanted;
            }
        }

        /// <summary>Reads the dpi, which is not available before the handle exists.</summary>
        private static int SafeDpi(Control control)
        {
            try
            {
                return control.DeviceDpi;
            }

            catch (Exception)
            {
                return 96;
            }
        }

        /// <summary>
        ///   Which row sits under a y position in the list's client area, -1 when
        ///   the position is above the first row or below the last. Pure so a test
        ///   can pin the index arithmetic down without standing up a window.
        /// </summary>
        public static int RowAt(int itemCount, int itemHeight, int topIndex, int y)
        {
            if (itemCount <= 0 || itemHeight <= 0 || y < 0)
            {
                return -1;
            }

            // Integer division picks the row. With topIndex 3, itemHeight 48 and y 100, the row is
            // 3 + 2 = 5.
            int row = topIndex + y / itemHeight;

            return row < 0 || row >= itemCount ? -1 : row;
        }

        /// <summary>
        ///   Intercepts Win32 notifications to display the custom borderless touch pop-up instead of the native ComboBox dropdown.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // --------------  Let timer messages through ---------
            const int WM_TIMER = 0x0113;
            // Timer messages bypass every filter below.
            if (m.Msg == WM_TIMER)
            {
                base.WndProc(ref m);
                return;
            }

            // Show our pop-up on a click or a double click.
            if (m.Msg is 0x0201 /* WM_LBUTTONDOWN */ or 0x0203 /* WM_LBUTTONDBLCLK */)
            {
                // While the pop-up is open, the click goes to the base class.
                if (!dropped)
                {
                    ShowCustomDropDown();
                    return;     // Swallow the message so the native list does not open.
                }
                // If we are already dropped, let base handle it so the user can close by clicking the box.
            }
            else if (m.Msg is >= 0x0070 and <= 0x007F)      // Swallow this message range outright.
            {
                return;
            }

            // Swallow the menu loop messages.
            if (m.Msg is 0x0211 /* WM_ENTERMENULOOP */ or 0x0213 /* WM_NEXTMENU */)
            {
                return;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        ///   Populates, positions, and shows the custom borderless pop-up.
        /// </summary>
        private void ShowCustomDropDown()
        {
            if (dropped)
            {
                return;
            }

            // A press left over from an earlier opening must not select in this one.
            lb.ClearPress();
            // The list is rebuilt on every opening, so items changed since the last one show up.
            Sync();

            // Rows are never shorter than 28 px.
            const int SoftMin = 28;
            int effectiveItemHeight = Math.Max(SoftMin, lb.ItemHeight);
            // An empty combo still gets one row of height.
            int visibleRows = Math.Min(Math.Max(Items.Count, 1), 10);        // At most 10 rows show; the list scrolls for the rest.
            // The extra 4 px covers the pop-up's Padding of 2 above and below. For example, 10
            // rows × 48 px + 4 = 484 px.
            int height = visibleRows * effectiveItemHeight + 4;

            // Compute the widest label and size the popup to fit it.
            int longest = 0;
            foreach (object item in lb.Items)
            {
                longest = Math.Max(longest, TextRenderer.MeasureText(lb.GetItemText(item), lb.Font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine).Width);
            }

            Form owner = FindForm();
            // When the owner form has a handle, its client area in screen coordinates is the
            // bound. The pop-up is kept inside the form, not just inside the monitor.
            Rectangle workArea = (owner != null && owner.IsHandleCreated)
                ? owner.RectangleToScreen(owner.ClientRectangle)
                : Screen.FromControl(this).WorkingArea;

            // Size to the longest label plus the row's own padding, then cap it
            // to the available area.
            int width = Math.Max(Width, Math.Max(280, longest + 48));
            // The width never drops below 120, so in an area narrower than 128 px the pop-up can
            // overhang it.
            width = Math.Min(width, Math.Max(120, workArea.Width - 8));

            Point loc = PointToScreen(new Point(0, Height));
            if (loc.X + width > workArea.Right - 4)
            {
                // Shift left so the right edge sits 4 px inside the area. The next check keeps the
                // left edge in view when both cannot fit.
                loc.X = Math.Max(workArea.Left + 4, workArea.Right - 4 - width);
            }
            if (loc.X < workArea.Left + 4)
            {
                loc.X = workArea.Left + 4;
            }

            if (loc.Y + height > workArea.Bottom - 4)
            {
                // Open upward if there isn't enough room below.
                int upward = PointToScreen(Point.Empty).Y - height;
                loc.Y = upward >= workArea.Top + 4 ? upward : Math.Max(workArea.Top + 4, workArea.Bottom - 4 - height);
            }

            popup.Size = new Size(width, height);
            popup.Location = loc;
            OwnedDialog.ShowOwnedInFront(owner, popup);
            lb.Focus();
            // Set only after the pop-up is shown. Deactivate calls Close, which does nothing
            // unless this flag is true.
            dropped = true;
        }

        /// <summary>
        ///   Hides the pop-up list and returns focus to the owner ComboBox.
        /// </summary>
        private void Close()
        {
            lb.ClearPress();

            // Close can be called repeatedly. The press is always cleared, but focus only moves
            // back when the pop-up was actually open.
            if (dropped)
            {
                popup.Hide();
                dropped = false;
                Focus();
            }
        }

        /// <summary>
        ///   Swallows the framework's DropDown event; the custom pop-up replaces it.
        /// </summary>
        protected override void OnDropDown(EventArgs e) { }

        /// <summary>
        ///   Closes the custom pop-up when the drop-down is reported closed.
        /// </summary>
        protected override void OnDropDownClosed(EventArgs e)
        {
            // The custom pop-up is closed first, then the base class still raises DropDownClosed.
            Close();
            base.OnDropDownClosed(e);
        }

        /// <summary>
        ///   List that records where a touch began, so a scroll never becomes a selection.
        /// </summary>
        private sealed class DropList : ListBox
        {
            /// <summary>True while a finger is down on the list and no choice has been made.</summary>
            public bool HasPress { get; private set; }

            /// <summary>The row under the finger when it began, -1 when none.</summary>
            public int PressedRow { get; private set; } = -1;

            /// <summary>Forgets any press, so a stray MouseUp can never pick a row.</summary>
            public void ClearPress()
            {
                HasPress = false;
                PressedRow = -1;
            }

            /// <summary>
            ///   Notes the row under a touch that lands on row area, and ignores one that lands on the
            ///   scroll bar of a list that scrolls.
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                if (m.Msg == 0x0201)
                {
                    int lParam = m.LParam.ToInt32();
                    // Casting each word to short sign-extends it, so a point left of or above the
                    // client area comes out negative. For example, a low word of 0xFFF6 gives -10
                    // rather than 65526.
                    int x = (short)(lParam & 0xFFFF);
                    int y = (short)((lParam >> 16) & 0xFFFF);

                    // A press on the scroll bar of a list taller than its window is not a tap.
                    bool scrolling = Items.Count * ItemHeight > ClientSize.Height
                        && x >= ClientSize.Width - SystemInformation.VerticalScrollBarWidth;

                    if (scrolling)
                    {
                        ClearPress();
                    }

                    else
                    {
                        HasPress = true;
                        // A press below the last row stores -1, so the following MouseUp consumes
                        // the press but selects nothing.
                        PressedRow = RowAt(Items.Count, ItemHeight, TopIndex, y);
                    }
                }

                base.WndProc(ref m);
            }
        }

        /// <summary>The selected index, shown to the designer.</summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public new int SelectedIndex
        {
            get
            {
                return base.SelectedIndex;
            }
            set
            {
                base.SelectedIndex = value;
            }
        }
    }
}
