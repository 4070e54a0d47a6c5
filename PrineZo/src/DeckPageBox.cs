using System;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// A page's box in the slide drawing: its index and its position and size.
    /// </summary>
    public readonly record struct DeckPageBox(int Index, int X, int Y, int Width, int Height);
}
