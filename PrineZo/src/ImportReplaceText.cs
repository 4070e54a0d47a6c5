/*
 * Renders the backup text that is saved before a Replace. It writes three heading lines: a fixed
 * label, the type title and the warning. Then, for each table, it writes a blank line, a "Table:"
 * line, a header row and one row per record, each line ended with '\n'. Every cell is quoted.
 */
using System.Text;

namespace PrineZo;

/// <summary>Pure text for the Replace backup, CSV saved before Replace deletes a type.</summary>
public static class ImportReplaceText
{
   public static string Format(string title, string warning, IReadOnlyList<ImportReplaceSection> sections)
   {
      var builder = new StringBuilder();
      builder.Append("LorleVel™ import backup");
      builder.Append('\n');
      builder.Append(title ?? string.Empty);
      builder.Append('\n');
      builder.Append(warning ?? string.Empty);
      builder.Append('\n');
      foreach (var section in sections ?? Array.Empty<ImportReplaceSection>())
      {
         builder.Append('\n');
         builder.Append("Table: ");
         builder.Append(section.Table);
         builder.Append('\n');
         builder.Append(string.Join(",", (section.Columns ?? Array.Empty<string>()).Select(Quote)));
         builder.Append('\n');
         foreach (var row in section.Rows ?? Array.Empty<IReadOnlyList<string>>())
         {
            builder.Append(string.Join(",", row.Select(Quote)));
            builder.Append('\n');
         }
      }
      return builder.ToString();
   }

   private static string Quote(string value)
   {
      var text = value ?? string.Empty;
      // Doubling inner quotes keeps commas, quotes and line breaks inside one cell. He said "hi"
      // becomes "He said ""hi""", and null becomes "".
      return "\"" + text.Replace("\"", "\"\"", StringComparison.Ordinal) + "\"";
   }
}

public sealed class ImportReplaceSection
{
   public string Table { get; init; } = string.Empty;
   public IReadOnlyList<string> Columns { get; init; } = Array.Empty<string>();
   public IReadOnlyList<IReadOnlyList<string>> Rows { get; init; } = Array.Empty<IReadOnlyList<string>>();
}
