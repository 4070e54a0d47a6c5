/*
 * Fills the merge tags of a welcome message with a visitor's details, and builds the sample
 * details that previews use. Apply replaces each known tag with its trimmed value or a fallback
 * phrase. It then removes any brace tag that is left and tidies the spaces and blank lines that
 * those removals leave behind.
 */
using System.Text.RegularExpressions;

namespace PrineZo;

public static class VisitorWelcomeMerge {
   /// <summary>
   /// These are the same seven tags that Apply fills.
   /// </summary>
   public static readonly string[] Tags = [
      "FirstName", "LastName", "VisitDate", "ChurchName", "ServiceTimes", "WebsiteUrl", "StaffName"
   ];

   /// <summary>
   /// Only letters, digits and underscores may sit between the braces, so "{ x }" is left alone.
   /// </summary>
   static readonly Regex UnknownTag = new Regex("\\{[A-Za-z0-9_]+\\}", RegexOptions.Compiled);

   public static string Apply(string template, VisitorWelcomeFields fields) {
      var safe = fields ?? new VisitorWelcomeFields();
      var result = template ?? string.Empty;
      result = Replace(result, "FirstName", Or(safe.FirstName, "there"));
      // LastName has no fallback. For example, "Dear {FirstName} {LastName}, hi" with both names
      // blank becomes "Dear there , hi" at this point, and "Dear there, hi" after the cleanup
      // below.
      result = Replace(result, "LastName", (safe.LastName ?? string.Empty).Trim());
      result = Replace(result, "VisitDate", Or(safe.VisitDate, "your visit"));
      result = Replace(result, "ChurchName", Or(safe.ChurchName, "our church"));
      result = Replace(result, "ServiceTimes", Or(safe.ServiceTimes, "our usual Sunday services"));
      result = Replace(result, "WebsiteUrl", Or(safe.WebsiteUrl, "our church website"));
      result = Replace(result, "StaffName", Or(safe.StaffName, "the church office"));
      // A tag nobody filled in drops out along with the extra spaces it left
      // behind, so an empty field never shows as a {literal} in a real send.
      result = UnknownTag.Replace(result, string.Empty);
      // Runs of two or more spaces or tabs shrink to one.
      result = Regex.Replace(result, "[ \\t]{2,}", " ");
      // Spaces left at the end of a line are dropped.
      result = Regex.Replace(result, "[ \\t]+([\\r\\n])", "$1");
      // Three or more line breaks in a row become a single blank line, written with '\n'.
      result = Regex.Replace(result, "(\\r?\\n){3,}", "\n\n");
      result = result.Replace(" .", ".").Replace(" ,", ",");
      return result.Trim();
   }

   // The sample a preview and a text message are drawn from, so what is seen
   // on screen is what is sent.
   public static VisitorWelcomeFields Sample(VisitorWelcomeSettings settings, string churchName, string website) {
      return new VisitorWelcomeFields {
         FirstName = "Ada",
         LastName = "Nguyen",
         VisitDate = "Sunday, October 11, 2026",
         ChurchName = string.IsNullOrWhiteSpace(churchName) ? "Sample Church" : churchName.Trim(),
         ServiceTimes = string.IsNullOrWhiteSpace(settings?.ServiceTimes) ? "Sundays at 9:00 and 11:00" : settings!.ServiceTimes.Trim(),
         WebsiteUrl = string.IsNullOrWhiteSpace(website) ? "https://sample-church.example" : website.Trim(),
         StaffName = string.IsNullOrWhiteSpace(settings?.StaffName) ? "Pastor Lee" : settings!.StaffName.Trim(),
      };
   }

   static string Replace(string text, string tag, string value) {
      return text.Replace("{" + tag + "}", value, StringComparison.Ordinal);
   }

   static string Or(string value, string fallback) {
      var trimmed = (value ?? string.Empty).Trim();
      return trimmed.Length > 0 ? trimmed : fallback;
   }
}
