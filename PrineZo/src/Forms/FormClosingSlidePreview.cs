/*
 * Shows a closing slide image file in a modal window. Open reads the file into memory, copies it
 * to a new Bitmap and hands that to a private form, which owns the image and disposes it with
 * itself. ShowSample first draws sample content to a fixed temp file, then opens that file the
 * same way.
 */
using System.IO;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>Shows a drawn closing slide at screen size so the booth can check it before Sunday.</summary>
public sealed class FormClosingSlidePreview : Form
{
    private readonly PictureBox PictureSlide;
    private readonly Button ButtonClose;

    /// <summary>
    /// Private, so windows are made only through Open, which passes in an image the form then owns.
    /// </summary>
    private FormClosingSlidePreview(Image slide, string title)
    {
        Name = "FormClosingSlidePreview";
        Text = title;
        StartPosition = FormStartPosition.CenterParent;
        ClientSize = new Size(1000, 620);
        MinimizeBox = false;
        ShowInTaskbar = false;

        PictureSlide = new PictureBox
        {
            Name = "PictureSlide",
            Location = new Point(20, 20),
            Size = new Size(960, 540),
            SizeMode = PictureBoxSizeMode.Zoom,
            BackColor = Color.Black,
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
            Image = slide,
        };
        ButtonClose = new Button
        {
            Name = "ButtonClose",
            Text = "Close",
            Location = new Point(860, 572),
            Size = new Size(120, 36),
            Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
            DialogResult = DialogResult.OK,
        };
        Controls.Add(PictureSlide);
        Controls.Add(ButtonClose);
        AcceptButton = ButtonClose;
        // Enter and Esc both press Close, which ends the dialog with OK.
        CancelButton = ButtonClose;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The image is detached before it is disposed, so the PictureBox no longer refers to a
            // disposed image.
            Image image = PictureSlide.Image;
            PictureSlide.Image = null;
            image?.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>Shows the slide drawn at <paramref name="path"/> for <paramref name="content"/>.</summary>
    public static void Open(IWin32Window owner, ClosingSlideContent content, string path)
    {
        Image image;
        // The file is read into memory so it is not held open while the window shows.
        using (var stream = new MemoryStream(File.ReadAllBytes(path)))
        using (var loaded = Image.FromStream(stream))
        {
            // Image.FromStream needs its stream for the image's lifetime, so a Bitmap copy is kept
            // and the stream can close.
            image = new Bitmap(loaded);
        }
        string title = "Closing slide - " + (content?.DateLine ?? string.Empty);
        // Disposing the form after the dialog closes also disposes the slide image.
        using var form = new FormClosingSlidePreview(image, title);
        form.ShowDialog(owner);
    }

    /// <summary>Shows the layout filled with sample content.</summary>
    public static void ShowSample(IWin32Window owner)
    {
        ClosingSlideContent content = ClosingSlideLoader.Sample();
        string path = Path.Combine(Path.GetTempPath(), "LorleVel-closing-sample.png");
        // If the sample cannot be drawn, no window opens.
        if (!ClosingSlideArt.TryWrite(content, path)) return;
        Open(owner, content, path);
    }
}
