/*
 * Reads the plain text of a website visitor form mail into a VisitorWelcomeCapture, and also
 * recognises removal mails and the bare sender address. Parse first requires one of the consent
 * labels. It then reads each field from a "Label: value" line, trying several spellings of the
 * label in turn, and gathers the free-text thoughts until the next known label line.
 * LooksLikeUnsubscribe uses the same consent check, so a form mail is never read as a removal
 * request. Every helper treats null text as empty.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace PrineZo;

public static class VisitorWelcomeFormText {
   public static VisitorWelcomeCapture? Parse(string body, DateTime today) {
      var text = body ?? string.Empty;
      // Without a consent label the mail is not treated as the form, and null is returned before
      // any field is read.
      if (!ContainsOptIn(text)) {
         return null;
      }
      // Each Line call returns the first label in its list that matches, so the English label wins
      // when a mail carries more than one spelling. VisitDate starts as today's date and is
      // replaced only when the form has a date that can be read.
      var capture = new VisitorWelcomeCapture {
         FirstName = Line(text, "First name", "Nombre", "Nome"),
         LastName = Line(text, "Last name", "Apellido", "Sobrenome", "성"),
         Email = Line(text, "Email", "Correo", "E-mail"),
         Phone = Line(text, "Phone", "Telefono", "Teléfono", "Telefone", "전화"),
         EmailOptIn = Yes(Line(text, "OK to email", "Acepto correo", "Aceito e-mail", "이메일 동의")),
         TextOptIn = Yes(Line(text, "OK to text", "Acepto texto", "Aceito texto", "문자 동의")),
         CallOptIn = Yes(Line(text, "OK to call", "Acepto llamada", "Aceito ligacao", "Aceito ligação", "전화 동의")),
         Thoughts = ThoughtsBlock(text),
         VisitDate = today.Date
      };
      var visitText = Line(text, "Visit date", "Fecha de visita", "Data da visita", "방문일");
      // The invariant culture is tried first and the machine's own culture second. An empty or
      // unreadable value fails both, and today's date stays.
      if (DateTime.TryParse(visitText, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var parsedDate) ||
          DateTime.TryParse(visitText, out parsedDate)) {
         capture.VisitDate = parsedDate.Date;
      }
      // An empty first name gives null even when every other field was found.
      return capture.FirstName.Length == 0 ? null : capture;
   }

   // A short mail whose whole message is "unsubscribe" is a removal request.
   // A mail carrying the form's consent banner never is, however short it is.
   public static bool LooksLikeUnsubscribe(string subject, string body) {
      // The consent check runs before any word test, so a form mail that happens to say
      // "unsubscribe" is never a removal request.
      if (ContainsOptIn(body)) {
         return false;
      }
      var head = subject ?? string.Empty;
      var content = body ?? string.Empty;
      // A whole-word match in the subject is enough on its own, whatever the length of the body.
      if (HasWord(head, "unsubscribe")) {
         return true;
      }
      var trimmed = content.Trim();
      // The trimmed body must hold 1 to 200 characters. A 500-character letter that mentions
      // unsubscribe is not taken as a request.
      return trimmed.Length > 0 && trimmed.Length <= 200 && HasWord(trimmed, "unsubscribe");
   }

   // The bare address out of a From header, whatever display name it carries.
   public static string SenderEmail(string from) {
      var text = from ?? string.Empty;
      // The text between the last '<' and a '>' after it is returned. With no such pair, the whole
      // trimmed header is returned.
      var open = text.LastIndexOf('<');
      var shut = text.LastIndexOf('>');
      return open >= 0 && shut > open
         ? text.Substring(open + 1, shut - open - 1).Trim()
         : text.Trim();
   }

   static bool ContainsOptIn(string text) {
      var value = text ?? string.Empty;
      return value.Contains("OK to email", StringComparison.OrdinalIgnoreCase) ||
             value.Contains("OK to text", StringComparison.OrdinalIgnoreCase) ||
             value.Contains("Acepto correo", StringComparison.OrdinalIgnoreCase) ||
             value.Contains("Aceito e-mail", StringComparison.OrdinalIgnoreCase) ||
             value.Contains("이메일 동의", StringComparison.Ordinal);
   }

   static bool Yes(string value) {
      var trimmed = value.Trim();
      if (trimmed.Length == 0) {
         return false;
      }
      if (trimmed.Equals("yes", StringComparison.OrdinalIgnoreCase) ||
          trimmed.Equals("y", StringComparison.OrdinalIgnoreCase) ||
          trimmed.Equals("true", StringComparison.OrdinalIgnoreCase) ||
          trimmed.Equals("1", StringComparison.Ordinal) ||
          trimmed.Equals("si", StringComparison.OrdinalIgnoreCase) ||
          trimmed.Equals("sí", StringComparison.OrdinalIgnoreCase) ||
          trimmed.Equals("sim", StringComparison.OrdinalIgnoreCase) ||
          trimmed.Equals("예", StringComparison.Ordinal)) {
         return true;
      }
      // A prefix match lets answers such as "Yes please" or "Sí." count. "no" and an empty value
      // give false.
      return trimmed.StartsWith("yes", StringComparison.OrdinalIgnoreCase) ||
             trimmed.StartsWith("si", StringComparison.OrdinalIgnoreCase) ||
             trimmed.StartsWith("sí", StringComparison.OrdinalIgnoreCase) ||
             trimmed.StartsWith("sim", StringComparison.OrdinalIgnoreCase);
   }

   static string Line(string text, params string[] labels) {
      foreach (var label in labels) {
         // The label is escaped so characters such as '-' match literally. It must start a line,
         // with optional spaces or tabs before the colon, and group 1 takes the rest of that line.
         // For example, "First name :  Ada " gives "Ada".
         var match = new Regex("^\\s*" + Regex.Escape(label) + "[ \\t]*:[ \\t]*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Multiline).Match(text);
         if (match.Success) {
            return match.Groups[1].Value.Trim();
         }
      }
      return string.Empty;
   }

   static bool HasWord(string text, string word) {
      // Word boundaries keep "unsubscribed" from matching "unsubscribe".
      return Regex.IsMatch(text, "\\b" + word + "\\b", RegexOptions.IgnoreCase);
   }

   static string ThoughtsBlock(string text) {
      // Only the English "Thoughts" label starts the block.
      var first = new Regex("^\\s*Thoughts[ \\t]*:[ \\t]*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Multiline).Match(text);
      if (!first.Success) {
         return string.Empty;
      }
      // The '.' in the pattern stops at '\n' but not at '\r', so a CRLF mail leaves a '\r' on the
      // first line's value.
      var value = first.Groups[1].Value.TrimEnd('\r');
      // The rest begins at the line break after the Thoughts line. Line endings are normalised, so
      // Split('\n') yields lines without '\r'.
      var rest = text.Substring(first.Index + first.Length).Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n');
      var block = new System.Text.StringBuilder();
      foreach (var one in rest.Split('\n')) {
         // The block ends at the first known label line. A line such as "Note: hi" is not a label
         // and stays in the thoughts.
         if (IsFieldLabel(one)) {
            break;
         }
         block.Append('\n').Append(one);
      }
      // For "Thoughts: Loved it\nGreat music\nVisit date: …" this gives "Loved it\nGreat music".
      // Trim also drops the empty first part that the split produces.
      return (value + block).Trim();
   }

   static bool IsFieldLabel(string line) {
      // A label is a short word or phrase right before the first colon.
      var colon = line.IndexOf(':');
      // A line with no colon, or with a colon as its first character, is not a label.
      if (colon <= 0) {
         return false;
      }
      var head = line.Substring(0, colon).Trim();
      string[] labels = [
         "First name", "Last name", "Email", "Phone", "OK to email", "OK to text",
         "OK to call", "Visit date", "Preferred contact", "Nombre", "Nome",
         "Apellido", "Sobrenome", "성", "Correo", "E-mail", "Telefono", "Teléfono",
         "Telefone", "전화", "Fecha de visita", "Data da visita", "방문일", "Acepto correo",
         "Acepto texto", "Acepto llamada", "Aceito e-mail", "Aceito texto",
         "Aceito ligacao", "Aceito ligação", "이메일 동의", "문자 동의", "전화 동의",
      ];
      // The whole head is compared ignoring case. "Preferred contact" still ends a block even
      // though Parse never reads it.
      foreach (var label in labels) {
         if (head.Equals(label, StringComparison.OrdinalIgnoreCase)) {
            return true;
         }
      }
      return false;
   }
}
