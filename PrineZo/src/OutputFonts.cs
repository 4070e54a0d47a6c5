using System;
using System.Drawing;

namespace PrineZo;

/// <summary>
/// Font families that the OS actually shipped, regardless of what langpack
/// metadata exists. Korean media sticks with Malgun Gothic.
/// </summary>
public static class OutputFonts
{
  /// <summary>
  /// Hangul-capable UI faces, best first. Malgun Gothic alone when present;
  /// fallback chain keeps editors and PowerPoint from substituting Latin faces.
  /// </summary>
  public static readonly string[] HangulFamilies =
  {
    "Malgun Gothic",
    "Noto Sans CJK KR",
    "Noto Sans KR",
    "NanumGothic",
    "Gulim",
  };

  /// <summary>
  /// Latin fallbacks: documents use Arial, slides use Calibri, and Segoe UI is the second choice
  /// when Create cannot build Arial.
  /// </summary>
  public const string LatinDocument = "Arial";
  public const string LatinSlides = "Calibri";
  public const string LatinUi = "Segoe UI";

  /// <summary>Family string for editor / results UI (no GDI Font instance needed).</summary>
  public static string DocumentFamily =>
    AppLanguage.UsingKorean ? HangulFamilies[0] : LatinDocument;

  public static bool SupportsHangul(string? family)
  {
    if (string.IsNullOrWhiteSpace(family))
      return false;
    foreach (string candidate in HangulFamilies)
    {
      // Only the exact family names in HangulFamilies count, compared without regard to case after
      // trimming; names of other Hangul-capable fonts return false.
      if (string.Equals(candidate, family.Trim(), StringComparison.OrdinalIgnoreCase))
        return true;
    }

    return false;
  }

  /// <summary>
  /// Resolve a slide font face for the current UI language. Latin profiles may
  /// request any Latin face; Korean only keeps a Hangul-capable one.
  /// </summary>
  public static string SlideFace(string? requested)
  {
    // Outside Korean mode any requested face is passed through unchecked; only a blank request
    // falls back to Calibri.
    if (!AppLanguage.UsingKorean)
    {
      if (!string.IsNullOrWhiteSpace(requested))
        return requested.Trim();
      return LatinSlides;
    }

    // requested is known non-null here, because SupportsHangul returns false for null or blank
    // names.
    if (SupportsHangul(requested))
      return requested!.Trim();
    return HangulFamilies[0];
  }

  public static Font Create(float size, FontStyle style)
  {
    if (AppLanguage.UsingKorean)
    {
      foreach (string family in HangulFamilies)
      {
        Font? hangul = Try(family, size, style);
        if (hangul != null)
          return hangul;
      }
    }

    // If no Latin face can be built either, the generic sans-serif family is used, so Create
    // always returns a Font.
    return Try(LatinDocument, size, style)
      ?? Try(LatinUi, size, style)
      ?? new Font(FontFamily.GenericSansSerif, size, style, GraphicsUnit.Point);
  }

  public static Font Create(float size) => Create(size, FontStyle.Regular);

  /// <summary>Same size and bold as a designer or legacy Korean-era font.</summary>
  public static Font CreateLike(Font current)
  {
    ArgumentNullException.ThrowIfNull(current);
    return Create(current.SizeInPoints, current.Style);
  }

  private static Font? Try(string family, float size, FontStyle style)
  {
    try
    {
      return new Font(family, size, style, GraphicsUnit.Point);
    }
    catch (ArgumentException)
    {
      // When a family has no face in the requested style, such as bold, the regular face is tried,
      // so the returned font may lose its style.
      try
      {
        return new Font(family, size, FontStyle.Regular, GraphicsUnit.Point);
      }
      catch (ArgumentException)
      {
        return null;
      }
    }
  }
}
