/*
 * Shows an image as a page preview in a fixed dialog with a header title, a note, a zoomed picture
 * box and a close button. ShowBytes decodes the bytes, copies them into a new Bitmap, swaps it
 * into the picture box and disposes the previous image. OnFormClosed disposes whatever image is
 * left. OpenForScreenshot draws a caption on a white 640x480 bitmap, encodes it as PNG and passes
 * it through ShowBytes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>In-app preview of a clerk page.</summary>
public class FormClerkPreview : Form
{
    private IContainer components;
    private ToolTip ToolTipPreview;
    private RockHeaderBar RockHeaderBar;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private Label LabelNote;
    private PictureBox PicturePreview;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonClose;

    public FormClerkPreview()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
    }

    public static FormClerkPreview OpenForScreenCheck() => new();

    /// <summary>Render a throwaway minutes page and show it, so a documents screenshot holds a preview.</summary>
    public static FormClerkPreview OpenForScreenshot()
    {
        var win = new FormClerkPreview();
        // The bitmap and stream are disposed when this method returns; ShowBytes keeps its own
        // copy, so the returned form does not depend on them.
        using var bitmap = new Bitmap(640, 480);
        using (var graphics = Graphics.FromImage(bitmap))
        {
            graphics.Clear(Color.White);
            using var font = new Font("Segoe UI", 28f);
            graphics.DrawString("Board minutes", font, Brushes.Black, 40f, 40f);
        }
        using var stream = new MemoryStream();
        bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
        win.ShowBytes(stream.ToArray(), "Board minutes");
        return win;
    }

    /// <summary>Show image bytes as the preview.</summary>
    public void ShowBytes(byte[] data, string caption)
    {
        // A null or blank caption keeps the title already shown.
        if (!string.IsNullOrWhiteSpace(caption))
        {
            LabelPageTitle.Text = caption;
        }
        // Null data becomes an empty stream, which Image.FromStream cannot decode, so it throws.
        using var stream = new MemoryStream(data ?? System.Array.Empty<byte>());
        using var image = Image.FromStream(stream);
        var old = PicturePreview.Image;
        // The decoded image relies on its stream, and both are disposed at method end, so a
        // detached Bitmap copy is what the picture box keeps.
        PicturePreview.Image = new Bitmap(image);
        // The old image is disposed only after it is replaced, so the picture box never holds a
        // disposed image.
        old?.Dispose();
    }

    private void ButtonClose_Click(object sender, EventArgs e)
    {
        Close();
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        // This releases the last image shown, and clearing the property keeps the box from
        // painting a disposed image.
        PicturePreview.Image?.Dispose();
        PicturePreview.Image = null;
        base.OnFormClosed(e);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new Container();
        ToolTipPreview = new ToolTip(components);
        RockHeaderBar = new RockHeaderBar();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        LabelNote = new Label();
        PicturePreview = new PictureBox();
        RockBottomBar = new RockBottomBar();
        ButtonClose = new RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        ((ISupportInitialize)PicturePreview).BeginInit();
        RockBottomBar.SuspendLayout();
        SuspendLayout();
        //
        // RockHeaderBar
        //
        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.ForeColor = RockTheme.HeaderText;
        RockHeaderBar.Location = new Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(960, 112);
        RockHeaderBar.TabIndex = 0;
        //
        // LabelPageTitle
        //
        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 20f, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(16, 8);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(928, 96);
        LabelPageTitle.TabIndex = 0;
        LabelPageTitle.Text = Strings.ClerkPreview_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleLeft;
        //
        // PanelBody
        //
        PanelBody.AutoScroll = false;
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(LabelNote);
        PanelBody.Controls.Add(PicturePreview);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 112);
        PanelBody.Name = "PanelBody";
        PanelBody.Padding = new Padding(16);
        PanelBody.Size = new Size(960, 496);
        PanelBody.TabIndex = 1;
        //
        // LabelNote
        //
        LabelNote.Font = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelNote.ForeColor = RockTheme.Label;
        LabelNote.Location = new Point(16, 16);
        LabelNote.Name = "LabelNote";
        LabelNote.Size = new Size(928, 48);
        LabelNote.TabIndex = 0;
        LabelNote.Text = Strings.ClerkPreview_LabelNote_Text;
        //
        // PicturePreview
        //
        PicturePreview.BackColor = RockTheme.Card;
        PicturePreview.Location = new Point(16, 72);
        PicturePreview.Name = "PicturePreview";
        PicturePreview.Size = new Size(928, 408);
        PicturePreview.SizeMode = PictureBoxSizeMode.Zoom;
        PicturePreview.TabIndex = 1;
        PicturePreview.TabStop = false;
        //
        // RockBottomBar
        //
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.Location = new Point(0, 608);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(960, 72);
        RockBottomBar.TabIndex = 2;
        //
        // ButtonClose
        //
        ButtonClose.CenterText = true;
        ButtonClose.DialogResult = DialogResult.Cancel;
        ButtonClose.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonClose.ForeColor = Color.White;
        ButtonClose.IsPrimary = true;
        ButtonClose.Location = new Point(744, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new Size(200, 48);
        ButtonClose.TabIndex = 0;
        ButtonClose.Text = Strings.ClerkPreview_ButtonClose_Text;
        ToolTipPreview.SetToolTip(ButtonClose, Strings.ClerkPreview_ButtonClose_ToolTip);
        ButtonClose.Click += ButtonClose_Click;
        //
        // FormClerkPreview
        //
        AutoScaleDimensions = new SizeF(96f, 96f);
        AutoScaleMode = AutoScaleMode.Dpi;
        AutoScroll = false;
        BackColor = RockTheme.Page;
        CancelButton = ButtonClose;
        ClientSize = new Size(960, 680);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        Font = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormClerkPreview";
        StartPosition = FormStartPosition.CenterScreen;
        Text = Strings.ClerkPreview_Form_Text;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        ((ISupportInitialize)PicturePreview).EndInit();
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
