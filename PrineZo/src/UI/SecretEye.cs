using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>Show/hide eye buttons for secret fields. An eye is drawn crossed while its field hides
/// the text and open while it shows it, and each eye gets its tooltip from the form's and the
/// button's name.</summary>
public static class SecretEye
{
    /// <summary>The sizes the eye pictures ship in.</summary>
    private static readonly int[] Sizes = { 16, 20, 24, 32, 48 };

    /// <summary>
    /// Keyed ordinally by resource name and never cleared. Callers therefore share one Image per
    /// picture and size.
    /// </summary>
    private static readonly Dictionary<string, Image> Cache = new(StringComparer.Ordinal);

    /// <summary>Draws the buttons on a form and draws them again on Load and on DpiChanged.</summary>
    public static void Bind(Form form, IEnumerable<Button> buttons)
    {
        // Copied once, so the Load and DpiChanged handlers see the buttons as they were passed.
        Button[] eyes = buttons.ToArray();
        Apply(form, eyes);
        // Drawn again on Load and on DpiChanged because the button height, and with it the picture
        // size, can change after binding.
        form.Load += (_, _) => Apply(form, eyes);
        form.DpiChanged += (_, _) => Apply(form, eyes);
    }

    /// <summary>Assigns the tooltip again to every eye button found on the form.</summary>
    public static void RefreshTooltips(Form form)
    {
        foreach (Button eye in Find(form))
            AssignTip(form, eye);
    }

    /// <summary>Draws one eye as an icon-only button, with the picture size that fits the button's
    /// height.</summary>
    public static void Show(RockPillButton button, bool hidden)
    {
        if (button.IsDisposed)
            return;
        int drawn = DrawnPixels(button.Height);
        button.Text = "";
        button.Icon = Picture(hidden, PngSize(drawn));
    }

    /// <summary>The icon extent for a button of the given height.</summary>
    public static int DrawnPixels(int buttonHeight)
    {
        // A side of at least 4 keeps very short buttons from asking for a zero or negative icon.
        int side = Math.Max(4, buttonHeight - 2);
        return RockPillButton.IconOnlyExtent(side);
    }

    /// <summary>
    /// Returns the smallest shipped size at or above the request: 17 gives 20, and anything above
    /// 48 gives 48.
    /// </summary>
    public static int PngSize(int pixels)
    {
        foreach (int size in Sizes)
        {
            if (pixels <= size)
                return size;
        }

        return Sizes[^1];
    }

    private static void Apply(Form form, Button[] eyes)
    {
        foreach (Button eye in eyes)
        {
            if (eye.IsDisposed)
                continue;
            AssignTip(form, eye);
            if (eye is RockPillButton pill)
                Show(pill, IsHidden(pill));
        }
    }

    /// <summary>The tooltip key is made of the form's type name and the button's name.</summary>
    private static void AssignTip(Form form, Button eye)
        => LorleVelToolTips.Set(eye, LorleVelToolTips.Key(form.GetType().Name, eye.Name), true);

    private static bool IsHidden(Control eye)
    {
        // A missing Tag, form or matching TextBox counts as hidden, so the eye shows crossed.
        if (eye.Tag is not string fieldName || eye.FindForm() is not { } form)
            return true;
        Control[] fields = form.Controls.Find(fieldName, true);
        if (fields.Length == 0 || fields[0] is not TextBox field)
            return true;
        return field.UseSystemPasswordChar || field.PasswordChar != '\0';
    }

    private static List<Button> Find(Control parent)
    {
        List<Button> found = new();
        foreach (Control child in parent.Controls)
        {
            if (child is Button button && button.Name.StartsWith("ButtonShow", StringComparison.Ordinal) &&
                button.Tag is string)
            {
                found.Add(button);
            }

            // The search recurses into every child so eyes inside nested containers are found too.
            found.AddRange(Find(child));
        }

        return found;
    }

    private static Image Picture(bool hidden, int size)
    {
        string resource = (hidden ? "eye-hide-" : "eye-show-") +
                          size.ToString(CultureInfo.InvariantCulture) + ".png";
        if (Cache.TryGetValue(resource, out Image? cached))
            return cached;

        using Stream? stream = Assembly.GetExecutingAssembly()
            .GetManifestResourceStream($"PrineZo.branding.{resource}");
        if (stream is null)
            throw new InvalidOperationException("The eye picture is not in the program: " + resource);

        using Bitmap source = new(stream);
        // The picture is copied into a 32-bit ARGB bitmap, so palette-based pictures are kept in
        // true colour as well.
        Bitmap copy = new(source.Width, source.Height, PixelFormat.Format32bppArgb);
        // A Bitmap made from a stream needs that stream for its lifetime. Drawing into a new
        // bitmap lets the stream and source be disposed here.
        using (Graphics target = Graphics.FromImage(copy))
            target.DrawImage(source, 0, 0, source.Width, source.Height);
        Cache[resource] = copy;
        return copy;
    }
}
