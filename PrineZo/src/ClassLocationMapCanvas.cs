/*
 * Control that paints its assigned sheet into the rectangle ClassLocationLayout.Fit returns for
 * the client area and a fixed 850 by 1100 size. It is double-buffered and repaints fully on every
 * resize.
 */
using System.ComponentModel;

namespace PrineZo
{
    /// <summary>Paints the class location sheet scaled to fit the control.</summary>
    public sealed class ClassLocationMapCanvas : Control
    {
        public ClassLocationMapCanvas()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        /// <summary>
        /// Hidden from designer serialization so the sheet is set in code. Assigning it does not
        /// invalidate the control by itself.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ClassLocationSheet? Sheet { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Sheet == null)
            {
                return;
            }

            var dest = ClassLocationLayout.Fit(ClientRectangle, 850, 1100);
            // Nothing is drawn when Fit returns an empty rectangle.
            if (dest.IsEmpty)
            {
                return;
            }

            ClassLocationMapPainter.Draw(e.Graphics, dest, Sheet);
        }
    }
}
