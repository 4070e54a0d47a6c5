using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo;

/// <summary>
/// Turn API.Bible JSON (or a quoted JSON string) into ordinary text with real
/// line breaks — never \r\n or \n escape sequences the reader would see.
/// </summary>
public static class ScriptureText
{
  /// <summary>Bible.api sometimes returns UTF-8 with a BOM; read the bytes only.</summary>
  public static string FromBibleApiUtf8(byte[] utf8Json, string requestedTranslation)
  {
    if (utf8Json == null || utf8Json.Length == 0)
      return "Not found.";
    string json = Encoding.UTF8.GetString(utf8Json);
    // Encoding.UTF8.GetString keeps a leading BOM as U+FEFF, which would stop the quoted-string
    // check and the JSON parser from seeing the first real character.
    if (json.Length > 0 && json[0] == '\uFEFF')
      json = json[1..];
    return FromBibleApiJson(json, requestedTranslation);
  }

  /// <summary>
  /// Handles bible-api.com passage JSON, a JSON string body, or plain text
  /// that may still contain escaped \r\n / \n sequences.
  /// </summary>
  public static string FromBibleApiJson(string json, string requestedTranslation)
  {
    if (string.IsNullOrWhiteSpace(json))
      return "Not found.";

    string trimmed = json.Trim();
    // A body wrapped in quotes is one JSON string literal; deserializing it turns escapes such as
    // \n into real characters before NormalizeVerse flattens them.
    if (trimmed.StartsWith("\"", StringComparison.Ordinal) &&
        trimmed.EndsWith("\"", StringComparison.Ordinal))
    {
      // A malformed quoted body yields "Not found.", the same as any other unusable body.
      string one;
      try
      {
        one = JsonSerializer.Deserialize<string>(trimmed);
      }
      catch (JsonException)
      {
        return "Not found.";
      }
      return NormalizeVerse(one);
    }

    BibleApiPassage passage;
    try
    {
      passage = JsonSerializer.Deserialize<BibleApiPassage>(trimmed, new JsonSerializerOptions
      {
        PropertyNameCaseInsensitive = true,
      });
    }
    catch (JsonException)
    {
      // A body that is not a JSON object is plain verse text and is normalized as one verse; a
      // malformed JSON object yields the same "Not found." text as empty input.
      if (!trimmed.StartsWith("{", StringComparison.Ordinal))
        return NormalizeVerse(trimmed);
      return "Not found.";
    }

    if (passage == null)
      return "Not found.";

    List<(int verse, string text)> pairs = new List<(int, string)>();
    if (passage.Verses != null)
    {
      foreach (BibleApiVerse verse in passage.Verses)
        pairs.Add((verse.Verse, verse.Text ?? ""));
    }

    // The id in the response wins over the requested one; the requested id is only a fallback for
    // the heading label.
    string translation = string.IsNullOrWhiteSpace(passage.TranslationId)
      ? requestedTranslation
      : passage.TranslationId;

    return FormatPassage(passage.Reference, passage.TranslationName, translation, pairs);
  }

  /// <summary>
  /// Line 1: Reference (translation) — e.g. Luke 5:19 (PRCV).
  /// Following lines: 19 verse one, 20 verse two, …
  /// </summary>
  public static string FormatPassage(
    string reference,
    string translationName,
    string translationId,
    IEnumerable<(int Verse, string Text)> verses)
  {
    List<string> lines = new List<string>();
    string reading = Heading(reference, translationName, translationId);
    if (reading.Length > 0)
      lines.Add(reading);

    if (verses != null)
    {
      foreach ((int verse, string text) in verses)
        lines.Add(verse + " " + NormalizeVerse(text));
    }

    // Lines are joined with real CR LF, never escaped sequences. With no heading and no verses the
    // result is an empty string.
    return string.Join("\r\n", lines);
  }

  /// <summary>One verse string from API, property string, or Admin text area.</summary>
  public static string NormalizeVerse(string text)
  {
    if (string.IsNullOrEmpty(text))
      return "";
    // Escaped two-character sequences are replaced before real CR/LF, and "\\r\\n" goes before
    // "\\n", so one escaped break never becomes two spaces. Every break ends as a single space, so
    // one verse stays on one line.
    string work = text
      .Replace("\\r\\n", "\n", StringComparison.Ordinal)
      .Replace("\\n", "\n", StringComparison.Ordinal)
      .Replace("\\r", "\n", StringComparison.Ordinal)
      .Replace("\r\n", "\n", StringComparison.Ordinal)
      .Replace('\r', '\n')
      .Replace('\n', ' ');
    // Collapse repeated whitespace (Admin may have pasted line breaks).
    var sb = new StringBuilder(work.Length);
    bool lastSpace = false;
    string trimmed = work.Trim();
    for (int i = 0; i < trimmed.Length; i++)
    {
      char c = trimmed[i];
      if (char.IsWhiteSpace(c))
      {
        // Whitespace is only remembered once text has been written, and a space is added only
        // before the next visible character, so "a  \n b" becomes "a b" with no space at either
        // end.
        if (sb.Length > 0)
          lastSpace = true;
      }
      else
      {
        if (lastSpace)
        {
          sb.Append(' ');
          lastSpace = false;
        }
        sb.Append(c);
      }
    }
    return sb.ToString();
  }

  private static string Heading(string reference, string translationName, string translationId)
  {
    string passage = (reference ?? "").Trim();
    string label = TranslationLabel(translationName, translationId);
    // With no translation label the heading is just the reference, which may be empty;
    // FormatPassage then leaves out the heading line.
    if (label.Length == 0)
      return passage;
    if (passage.Length == 0)
      return "(" + label + ")";
    return passage + " (" + label + ")";
  }

  private static string TranslationLabel(string translationName, string translationId)
  {
    // The translation name is shown as written; an id is only used when the name is blank, and it
    // is upper-cased, e.g. "prcv" becomes "PRCV".
    if (!string.IsNullOrWhiteSpace(translationName))
      return translationName.Trim();
    if (!string.IsNullOrWhiteSpace(translationId))
      return translationId.Trim().ToUpperInvariant();
    return "";
  }

  private sealed class BibleApiPassage
  {
    [JsonPropertyName("reference")]
    public string Reference { get; set; } = "";

    [JsonPropertyName("verses")]
    public List<BibleApiVerse> Verses { get; set; } = new List<BibleApiVerse>();

    [JsonPropertyName("translation_id")]
    public string TranslationId { get; set; } = "";

    [JsonPropertyName("translation_name")]
    public string TranslationName { get; set; } = "";
  }

  private sealed class BibleApiVerse
  {
    [JsonPropertyName("verse")]
    public int Verse { get; set; }

    [JsonPropertyName("text")]
    public string Text { get; set; } = "";
  }
}
