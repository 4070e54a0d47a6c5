/*
 * Marks a comments box for attention with a pale highlight and focus, and resets it to white only
 * while it still has that exact highlight colour, so any other background is left alone.
 */
namespace PrineZo
{
    public static class PersonCommentPrompt
    {
        public static readonly System.Drawing.Color HighlightColor = System.Drawing.Color.FromArgb(255, 236, 179);

        public static void Highlight(System.Windows.Forms.TextBox comments)
        {
            if (comments == null) return;
            comments.BackColor = HighlightColor;
            if (comments.CanFocus) comments.Focus();
        }

        public static void Clear(System.Windows.Forms.TextBox comments)
        {
            if (comments == null) return;
            if (comments.BackColor.ToArgb() == HighlightColor.ToArgb())
                comments.BackColor = System.Drawing.Color.White;
        }
    }
}
