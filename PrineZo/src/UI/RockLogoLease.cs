using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>
/// Holds the church logo a header's PictureBox shows while it is on loan from a file. The
/// lease owns the loaded image: Release hands the box back its default picture and disposes
/// the loaded one, so a window never keeps a logo file's image alive after it closes.
/// </summary>
public sealed class RockLogoLease
{
    private Image? _lent;
    private Image? _fallback;
    private string _path = string.Empty;

    /// <summary>
    /// Shows the logo at <paramref name="path"/> in <paramref name="box"/>, or
    /// <paramref name="fallback"/> when the path is empty, missing or not a picture. The
    /// fallback belongs to the caller and is never disposed here. Returns true when the
    /// church's own logo is shown.
    /// </summary>
    public bool Lend(PictureBox box, string? path, Image? fallback)
    {
        string resolved = (path ?? string.Empty).Trim();
        _fallback = fallback;

        // The same file already on show is not loaded again. Windows paths ignore case.
        if (_lent is not null && ReferenceEquals(box.Image, _lent)
            && string.Equals(resolved, _path, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        Release(box);

        bool present;
        try
        {
            present = resolved.Length > 0 && File.Exists(resolved);
        }
        catch (Exception)
        {
            present = false;
        }

        if (present)
        {
            try
            {
                // A copy is kept so the file itself is not held open while the logo shows.
                using Image source = Image.FromFile(resolved);
                _lent = new Bitmap(source);
                _path = resolved;
                box.Image = _lent;
                return true;
            }
            catch (Exception ex) when (ex is OutOfMemoryException || ex is ArgumentException || ex is IOException || ex is UnauthorizedAccessException)
            {
                // Image.FromFile reports a file that is not a picture as OutOfMemoryException.
                _lent = null;
                _path = string.Empty;
            }
        }

        box.Image = fallback;
        return false;
    }

    /// <summary>
    /// Takes the lent logo back from <paramref name="box"/>. The box gets the default picture
    /// back only while it still shows the lent one; another picture put there since is left.
    /// </summary>
    public void Release(PictureBox? box)
    {
        Image? lent = _lent;
        _lent = null;
        _path = string.Empty;
        if (lent is null)
        {
            return;
        }

        // The box lets go before the image is disposed, so it never paints a disposed image.
        if (box is not null && !box.IsDisposed && ReferenceEquals(box.Image, lent))
        {
            box.Image = _fallback;
        }

        lent.Dispose();
    }
}
