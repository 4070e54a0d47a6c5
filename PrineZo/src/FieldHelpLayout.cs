namespace PrineZo;

/// <summary>Plain geometry for the field-help badges, so it can be checked without a form.</summary>
public static class FieldHelpLayout
{
    public static int IconSize(float scale)
    {
        if (scale < 1f) scale = 1f;
        var size = (int)Math.Round(18f * scale);
        // At scale 1 the size is 18. At 1.5 it is 27, and it is never smaller than 16.
        if (scale <= 1f) size = Math.Clamp(size, 16, 20);
        return Math.Max(16, size);
    }

    public static Rectangle BesideLabel(Rectangle label, int textWidth, Rectangle textBox, float scale)
    {
        if (scale < 1f) scale = 1f;
        var gap = Math.Max(2, (int)Math.Round(4f * scale));
        var size = IconSize(scale);
        // On a shared row the badge goes between the label and its box.
        var left = label.Left + Math.Max(0, textWidth) + gap;
        if (SameRow(label, textBox) && textBox.Left > label.Left)
        {
            var before = textBox.Left - gap;
            // If the badge would run into the box, it is pulled back to end one gap before the
            // box, but never left of label.Left + gap. Example: box at 100, gap 4, size 18 gives
            // left at most 78.
            if (left + size > before) left = Math.Max(label.Left + gap, before - size);
        }

        // Centred vertically in the label. When the label is shorter than the icon, the icon
        // aligns to the label's top.
        var top = label.Top + Math.Max(0, (label.Height - size) / 2);
        return new Rectangle(left, top, size, size);
    }

    public static bool SameRow(Rectangle left, Rectangle right)
    {
        var top = Math.Max(left.Top, right.Top);
        var bottom = Math.Min(left.Bottom, right.Bottom);
        // Two rectangles share a row only when their heights overlap by more than 4 px.
        return bottom - top > 4;
    }
}
