/*
 * Immutable layout records: ConnectSlots bundles a layout string, three rectangles and an array of
 * ConnectTextSlot entries, each holding bounds, a kind and two flags.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;

namespace PrineZo;

public readonly struct ConnectTextSlot
{
    public ConnectTextSlot(RectangleF bounds, ConnectTextKind kind, bool center, bool onNavy)
    {
        Bounds = bounds;
        Kind = kind;
        Center = center;
        OnNavy = onNavy;
    }

    public RectangleF Bounds { get; }

    public ConnectTextKind Kind { get; }

    public bool Center { get; }

    public bool OnNavy { get; }
}

public readonly struct ConnectSlots
{
    public ConnectSlots(
        string layout,
        RectangleF photo,
        RectangleF qr,
        RectangleF logo,
        ConnectTextSlot[] text)
    {
        Layout = layout;
        Photo = photo;
        Qr = qr;
        Logo = logo;
        // The array reference is stored as passed, so making the struct readonly does not stop
        // anyone holding that array from changing its elements.
        Text = text;
    }

    public string Layout { get; }

    public RectangleF Photo { get; }

    public RectangleF Qr { get; }

    public RectangleF Logo { get; }

    public ConnectTextSlot[] Text { get; }
}
