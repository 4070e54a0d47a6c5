/*
 * Holds helper types nested in the media library form: a selectable thumbnail card, small
 * immutable records for saved browse state, editor control layout, and season and use choices,
 * plus a public options object for picking an item. The card turns mouse input into events rather
 * than acting itself: OnActivate raises Selected, choosing raises Selected then ChooseRequested, a
 * right click raises SeasonRequested, and a left drag past the system threshold raises
 * DragRequested once. Its picture shows either the colour image or a grey copy, and the colour
 * original is kept in _colorImage while dimmed, so disposal has to check which object is which.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text.Json;
using Microsoft.Web.WebView2.WinForms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>Service media library.</summary>
public partial class FormMediaLibrary : Form
{
  private sealed partial class ThumbCard : Panel
  {
    /// <summary>
    /// Selecting gives the panel and both child controls the same background so the card reads as
    /// one block, and Invalidate makes OnPaint redraw the thicker primary border.
    /// </summary>
    public void MarkSelected(bool selected)
    {
      _selected = selected;
      BackColor = selected ? Color.FromArgb(219, 234, 254) : Color.White;
      _picture.BackColor = BackColor;
      _label.BackColor = BackColor;
      Invalidate();
    }

    /// <summary>Frees the card's decoded images.</summary>
    public void Release()
    {
      // The image is taken off the picture box before it is disposed, so the control never paints
      // a disposed image. _colorImage is disposed separately only when it is a different object,
      // which is the case while the card is dimmed and showing the grey copy.
      var oldImage = _picture.Image;
      _picture.Image = null;
      oldImage?.Dispose();
      if (_colorImage != null && !ReferenceEquals(_colorImage, oldImage))
      {
        _colorImage.Dispose();
      }
      _colorImage = null;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      // Starting at 1 and shrinking by 3 keeps the outline inside the client area; on a card 100
      // pixels wide it spans x 1 to 98.
      Color border = _selected ? RockTheme.Primary : RockTheme.CardBorder;
      using Pen pen = new(border, _selected ? 3 : 1);
      e.Graphics.DrawRectangle(pen, 1, 1, Width - 3, Height - 3);
    }

    void OnActivate(object? sender, EventArgs e) => Selected?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// Selected is raised first, so listeners treat this card as current before they handle the
    /// choose request.
    /// </summary>
    void OnChoose(object? sender, EventArgs e)
    {
      Selected?.Invoke(this, EventArgs.Empty);
      ChooseRequested?.Invoke(this, EventArgs.Empty);
    }

    void SeasonClick(object? sender, MouseEventArgs e)
    {
      if (e.Button != MouseButtons.Right)
      {
        return;
      }
      SeasonRequested?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Greys out or restores the thumbnail according to the dimmed flag,
    /// keeping the colour original while the grey copy is shown.</summary>
    void ApplyDim()
    {
      if (_picture.Image == null)
      {
        return;
      }
      if (_dimmed)
      {
        // The first dim stores the colour original. On a repeat call it is already set, so the
        // grey copy is rebuilt from the colour image rather than from the previous grey one, and
        // only that previous grey copy is disposed.
        _colorImage ??= _picture.Image;
        Image old = _picture.Image;
        _picture.Image = GrayCopy(_colorImage);
        if (!ReferenceEquals(old, _colorImage))
        {
          old.Dispose();
        }
        return;
      }
      if (_colorImage == null)
      {
        return;
      }
      // Restoring puts the original back and clears _colorImage, so a later dim starts fresh. The
      // grey copy is disposed unless it is the same object.
      Image gray = _picture.Image;
      _picture.Image = _colorImage;
      _colorImage = null;
      if (!ReferenceEquals(gray, _picture.Image))
      {
        gray.Dispose();
      }
    }

    /// <summary>Luminance grey copy through an attribute; the caller disposes it.</summary>
    static Bitmap GrayCopy(Image source)
    {
      // Math.Max guards against a zero-sized source, because a Bitmap needs positive dimensions.
      Bitmap gray = new(Math.Max(1, source.Width), Math.Max(1, source.Height));
      using Graphics g = Graphics.FromImage(gray);
      using ImageAttributes attributes = new();
      // Each output RGB channel becomes 0.3 R + 0.59 G + 0.11 B plus a 0.12 offset from the
      // translation row, and alpha is unchanged. For example, pure red (1, 0, 0) becomes 0.42 on
      // all three channels, a slightly lifted grey.
      attributes.SetColorMatrix(new System.Drawing.Imaging.ColorMatrix(new[]
      {
        new[] { 0.3f, 0.3f, 0.3f, 0f, 0f },
        new[] { 0.59f, 0.59f, 0.59f, 0f, 0f },
        new[] { 0.11f, 0.11f, 0.11f, 0f, 0f },
        new[] { 0f, 0f, 0f, 1f, 0f },
        new[] { 0.12f, 0.12f, 0.12f, 0f, 1f }
      }));
      g.DrawImage(source, new Rectangle(0, 0, gray.Width, gray.Height), 0, 0, source.Width, source.Height,
        GraphicsUnit.Pixel, attributes);
      return gray;
    }

    void ArmDrag(object? sender, MouseEventArgs e)
    {
      if (e.Button != MouseButtons.Left)
      {
        return;
      }
      _arm = true;
      // Screen coordinates are stored because the press may come from a child control or from the
      // panel itself, and MoveDrag compares points across them.
      _armScreen = (sender as Control ?? this).PointToScreen(e.Location);
    }

    void MoveDrag(object? sender, MouseEventArgs e)
    {
      if (!_arm || e.Button != MouseButtons.Left)
      {
        return;
      }
      Point p = (sender as Control ?? this).PointToScreen(e.Location);
      // Movement smaller than the system drag size on both axes counts as a click. Crossing either
      // limit clears _arm, so DragRequested fires once per press.
      if (Math.Abs(p.X - _armScreen.X) < SystemInformation.DragSize.Width
        && Math.Abs(p.Y - _armScreen.Y) < SystemInformation.DragSize.Height)
      {
        return;
      }
      _arm = false;
      DragRequested?.Invoke(this, EventArgs.Empty);
    }

    void ReleaseDrag(object? sender, MouseEventArgs e)
    {
      // Releasing any button disarms, so a later move without a new left press cannot start a
      // drag.
      _arm = false;
    }
  }

  /// <summary>
  /// Init-only record of form and editor state. SeasonKey defaults to "all", and the dictionary and
  /// list start empty rather than null.
  /// </summary>
  private sealed class BrowseSnapshot
  {
    public string Title { get; init; } = string.Empty;
    public string PageTitle { get; init; } = string.Empty;
    public string CloseText { get; init; } = string.Empty;
    public int KindIndex { get; init; }
    public int CollectionId { get; init; }
    public string Search { get; init; } = string.Empty;
    public string SeasonKey { get; init; } = "all";
    public int SelectedId { get; init; }
    public DateTime? SeasonDate { get; init; }
    public Dictionary<string, bool> Bar { get; init; } = new();
    public Rectangle Bounds { get; init; }
    public string EditorTitle { get; init; } = string.Empty;
    public FormStartPosition StartPosition { get; init; }
    public FormWindowState WindowState { get; init; }
    public IButtonControl? Accept { get; init; }
    public bool WasVisible { get; init; }
    public Form? Owner { get; init; }
    public Control? Restricted { get; init; }
    public bool RestrictedVisible { get; init; }
    public List<EditorControlState> Editor { get; init; } = new();
  }

  private readonly struct EditorControlState
  {
    public EditorControlState(Control control, Rectangle bounds, bool visible)
    {
      Control = control;
      Bounds = bounds;
      Visible = visible;
    }

    public Control Control { get; }
    public Rectangle Bounds { get; }
    public bool Visible { get; }
  }

  private sealed class SeasonChoice
  {
    public SeasonChoice(string key, string caption)
    {
      Key = key;
      Caption = caption;
    }

    public string Key { get; }
    public string Caption { get; }
    /// <summary>
    /// ToString returns the caption so list controls display it, while Key carries the value.
    /// </summary>
    public override string ToString() => Caption;
  }

  private sealed class UseChoice
  {
    public UseChoice(string use, string textKey)
    {
      Use = use;
      TextKey = textKey;
    }

    public string Use { get; }
    public string TextKey { get; }
    /// <summary>
    /// The display text is looked up through Strings.Get on every call instead of being stored.
    /// </summary>
    public override string ToString() => Strings.Get(TextKey);
  }

}

/// <summary>Options for picking an item from the media library.</summary>
public sealed class MediaLibraryPick
{
  public AnnouncementSlidePreview? Slide { get; set; }
  public MediaLibraryBrowse? Prepared { get; set; }
  public Action? Ready { get; set; }
  public bool Worship { get; set; }
  public string? WorshipKind { get; set; }
  public Rectangle KeepClear { get; set; }
  public bool FullLibrary { get; set; }
  public DateTime? PlanDate { get; set; }
}
