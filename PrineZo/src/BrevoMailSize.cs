/*
 * Estimates how big an outgoing email becomes once its attachments are base64-encoded, then
 * decides whether a send must be refused or split in two. FromAttachments turns raw attachments
 * into MailFileSize entries. Those entries, with the subject and body, go to TryBlock, the two log
 * builders or TryPlanPowerPointPdfSplit, which all size the mail through EncodedMailBytes and
 * compare the result with MaximumMailBytes. Files of zero or negative size are skipped everywhere,
 * so they neither count toward the total nor change which case applies. Every refusal or split
 * report begins with one of the lead constants, and IsExpected looks for those same phrases in a
 * message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
namespace PrineZo
{
  public static class BrevoMailSize
  {
    /// <summary>
    /// Equals 20 × 1024 × 1024 bytes. Every check here refuses only when the estimated total is
    /// strictly greater than this value, so a mail of exactly this size passes.
    /// </summary>
    public const int MaximumMailBytes = 20971520;
    /// <summary>
    /// Each lead opens its matching report and is also one of the phrases IsExpected searches for,
    /// so changing the wording changes both at once.
    /// </summary>
    public const string TooLargeLead = "This email was not sent because the PDF would make the message larger than Brevo's 20 MB limit.";
    public const string SplitLead = "The PowerPoint and PDF together would pass Brevo's 20 MB limit.";
    public const string FileTooLargeLead = "This email was not sent because the attachment would make the message larger than Brevo's 20 MB limit.";
    /// <summary>
    /// Matches PowerPoint as a whole word in any letter case: 'Sunday powerpoint' matches, but
    /// 'powerpoints' does not, because no word boundary follows the t.
    /// </summary>
    static readonly Regex PowerPointWord = new("\\bPowerPoint\\b", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    /// <summary>
    /// Uses ordinal substring tests for the three lead constants and two further fixed sentences. A
    /// null message is treated as empty and yields false.
    /// </summary>
    public static bool IsExpected(string message)
    {
      var value = message ?? string.Empty;
      return value.Contains(TooLargeLead, StringComparison.Ordinal)
        || value.Contains(SplitLead, StringComparison.Ordinal)
        || value.Contains(FileTooLargeLead, StringComparison.Ordinal)
        || value.Contains("The PowerPoint pictures could not be shrunk for the email copy.", StringComparison.Ordinal)
        || value.Contains("The PowerPoint could not be uploaded to the church website for an email link.", StringComparison.Ordinal);
    }
    /// <summary>
    /// Classifies by extension only, in any case: 'Deck.PPTX' and 'old.ppt' match, and a null name
    /// does not.
    /// </summary>
    public static bool IsPowerPointName(string name)
    {
      var value = name ?? string.Empty;
      return value.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase) || value.EndsWith(".ppt", StringComparison.OrdinalIgnoreCase);
    }
    /// <summary>
    /// Joins with one space only when both parts are non-empty, and trims neither part. Example:
    /// 'Sunday' and '(slides)' give 'Sunday (slides)', while an empty suffix returns the subject
    /// unchanged.
    /// </summary>
    public static string SubjectWithSuffix(string subject, string suffix)
    {
      var cleanSubject = subject ?? string.Empty;
      var cleanSuffix = suffix ?? string.Empty;
      if (cleanSuffix.Length == 0) return cleanSubject;
      if (cleanSubject.Length == 0) return cleanSuffix;
      return cleanSubject + " " + cleanSuffix;
    }
    /// <summary>
    /// After trimming, a subject that already names PowerPoint is kept as it is; any other subject
    /// gets the suffix appended through SubjectWithSuffix.
    /// </summary>
    public static string PowerPointSubject(string subject, string suffix)
    {
      var clean = (subject ?? string.Empty).Trim();
      return PowerPointWord.IsMatch(clean) ? clean : SubjectWithSuffix(clean, suffix);
    }
    /// <summary>
    /// Only the first whole-word match is replaced, so 'Easter powerpoint slides' becomes 'Easter
    /// PDF slides'. A subject without the word gets the suffix instead.
    /// </summary>
    public static string PdfSubject(string subject, string suffix)
    {
      var clean = (subject ?? string.Empty).Trim();
      return PowerPointWord.IsMatch(clean) ? PowerPointWord.Replace(clean, "PDF", 1) : SubjectWithSuffix(clean, suffix);
    }
    /// <summary>
    /// Returns true only when every non-empty file is a PowerPoint or a PDF and at least one of
    /// each kind is present; several files of either kind are allowed. Any other file makes the
    /// result false at once.
    /// </summary>
    public static bool IsPowerPointPdfPair(IReadOnlyList<MailFileSize> files)
    {
      if (files == null) return false;
      var hasPowerPoint = false;
      var hasPdf = false;
      foreach (var file in files)
      {
        // Empty entries are ignored. The extension test comes before the Pdf flag, so a .pptx file
        // flagged as PDF still counts as a PowerPoint.
        if (file.Bytes <= 0) continue;
        if (IsPowerPointName(file.Name)) hasPowerPoint = true;
        else if (file.Pdf) hasPdf = true;
        else return false;
      }
      return hasPowerPoint && hasPdf;
    }
    /// <summary>
    /// Attachments with null or empty bytes are dropped, so the result can be shorter than the
    /// input. A null list gives an empty list.
    /// </summary>
    public static List<MailFileSize> FromAttachments(IReadOnlyList<BrevoAttachment> attachments)
    {
      var sizes = new List<MailFileSize>();
      if (attachments == null) return sizes;
      foreach (var attachment in attachments)
      {
        if (attachment.Bytes == null || attachment.Bytes.Length == 0) continue;
        sizes.Add(new MailFileSize(
          attachment.Name,
          attachment.Bytes.Length,
          IsPdf(attachment.Name, attachment.Bytes)));
      }
      return sizes;
    }
    /// <summary>
    /// Returns null unless at least one non-empty file is a PDF and the estimated total is over the
    /// limit; otherwise it returns a multi-line report. Non-PDF files are listed too, because they
    /// count toward the total.
    /// </summary>
    public static string OversizedPdfLog(string subject, string body, IReadOnlyList<MailFileSize> files)
    {
      if (files == null || files.Count == 0) return null;
      var hasPdf = false;
      var lines = new StringBuilder();
      foreach (var file in files)
      {
        if (file.Bytes <= 0) continue;
        if (file.Pdf) hasPdf = true;
        AppendFileLine(lines, file);
      }
      var total = EncodedMailBytes(subject, body, files);
      if (!hasPdf || total <= MaximumMailBytes) return null;
      var message = new StringBuilder();
      message.AppendLine(TooLargeLead);
      message.Append("Subject: ");
      message.AppendLine(subject ?? string.Empty);
      message.Append("Body bytes: ");
      message.AppendLine(Encoding.UTF8.GetByteCount(body ?? string.Empty).ToString(CultureInfo.InvariantCulture));
      message.Append("Counted mail bytes: ");
      message.AppendLine(total.ToString(CultureInfo.InvariantCulture));
      message.Append("Limit bytes: ");
      message.AppendLine(MaximumMailBytes.ToString(CultureInfo.InvariantCulture));
      message.Append(lines);
      // TrimEnd drops the newline left by the last file line.
      return message.ToString().TrimEnd();
    }
    /// <summary>
    /// Adds the UTF-8 bytes of the subject and body to each non-empty file's FileEncodedBytes,
    /// summing in long so large totals cannot overflow int. Example: subject 'Hi' (2 bytes), a
    /// 10-byte body and one 3000-byte file named 'a.pdf' give 2 + 10 + 4000 + 5 + 64 = 4081.
    /// </summary>
    public static long EncodedMailBytes(string subject, string body, IReadOnlyList<MailFileSize> files)
    {
      var total = (long)Encoding.UTF8.GetByteCount(subject ?? string.Empty)
        + (long)Encoding.UTF8.GetByteCount(body ?? string.Empty);
      if (files == null) return total;
      foreach (var file in files)
      {
        if (file.Bytes <= 0) continue;
        total += FileEncodedBytes(file);
      }
      return total;
    }
    /// <summary>
    /// Decides whether a PowerPoint-plus-PDF send can become two complete emails.
    /// </summary>
    public static bool TryPlanPowerPointPdfSplit(
      string subject,
      string body,
      IReadOnlyList<MailFileSize> files,
      string powerPointSuffix,
      string pdfSuffix,
      out PowerPointPdfSplit plan)
    {
      // plan stays at its default on every false return.
      plan = default;
      if (files == null || files.Count == 0) return false;
      var powerPoints = new List<MailFileSize>();
      var pdfs = new List<MailFileSize>();
      var hasOtherFile = false;
      foreach (var file in files)
      {
        if (file.Bytes <= 0) continue;
        if (IsPowerPointName(file.Name)) powerPoints.Add(file);
        else if (file.Pdf) pdfs.Add(file);
        else hasOtherFile = true;
      }
      // A file that is neither a PowerPoint nor a PDF rules out a split, and so does a missing
      // kind.
      if (hasOtherFile || powerPoints.Count == 0 || pdfs.Count == 0) return false;
      // PowerPoints go before PDFs, which sets the order of the file lines in the report.
      var allFiles = new List<MailFileSize>(powerPoints.Count + pdfs.Count);
      allFiles.AddRange(powerPoints);
      allFiles.AddRange(pdfs);
      var combinedSize = EncodedMailBytes(subject, body, allFiles);
      // A send that already fits is not split, so false covers both 'no split needed' and 'split
      // not possible'.
      if (combinedSize <= MaximumMailBytes) return false;
      // The subjects come from SubjectWithSuffix, not PowerPointSubject or PdfSubject, so each
      // piece is sized with the untrimmed subject plus its suffix.
      var powerPointSubject = SubjectWithSuffix(subject, powerPointSuffix);
      var pdfSubject = SubjectWithSuffix(subject, pdfSuffix);
      var powerPointSize = EncodedMailBytes(powerPointSubject, body, powerPoints);
      var pdfSize = EncodedMailBytes(pdfSubject, body, pdfs);
      // Each half is measured with its own subject and the full body, so the body counts toward
      // both emails.
      var powerPointTooLarge = powerPointSize > MaximumMailBytes;
      var pdfTooLarge = pdfSize > MaximumMailBytes;
      var message = new StringBuilder();
      message.AppendLine(SplitLead);
      message.AppendLine("A file that fits is sent on its own. A file that does not fit is not sent.");
      message.Append("Subject: ");
      message.AppendLine(subject ?? string.Empty);
      message.Append("Body bytes: ");
      message.AppendLine(Encoding.UTF8.GetByteCount(body ?? string.Empty).ToString(CultureInfo.InvariantCulture));
      message.Append("Counted mail bytes: ");
      message.AppendLine(combinedSize.ToString(CultureInfo.InvariantCulture));
      message.Append("Limit bytes: ");
      message.AppendLine(MaximumMailBytes.ToString(CultureInfo.InvariantCulture));
      foreach (var file in allFiles) AppendFileLine(message, file);
      message.Append("PowerPoint subject: ");
      message.AppendLine(powerPointSubject);
      message.Append("PowerPoint alone encoded bytes: ");
      message.AppendLine(powerPointSize.ToString(CultureInfo.InvariantCulture));
      message.Append("PowerPoint fits: ");
      message.AppendLine(powerPointTooLarge ? "False" : "True");
      message.Append("PDF subject: ");
      message.AppendLine(pdfSubject);
      message.Append("PDF alone encoded bytes: ");
      message.AppendLine(pdfSize.ToString(CultureInfo.InvariantCulture));
      message.Append("PDF fits: ");
      // The final line uses Append, so the log has no trailing newline.
      message.Append(pdfTooLarge ? "False" : "True");
      // SendPowerPoint is always the opposite of PowerPointTooLarge, and the PDF pair works the
      // same way. True is still returned when both halves are too large, which leaves both send
      // flags false.
      plan = new PowerPointPdfSplit(
        !powerPointTooLarge,
        !pdfTooLarge,
        powerPointTooLarge,
        pdfTooLarge,
        message.ToString());
      return true;
    }
    /// <summary>
    /// Covers only the PDF case: a too-large send with no PDF gives false here, even though
    /// TryBlock would refuse it.
    /// </summary>
    public static bool WouldExceed(string subject, string body, IReadOnlyList<MailFileSize> files)
    {
      return OversizedPdfLog(subject, body, files) != null;
    }
    /// <summary>
    /// The PDF check runs first, and OversizedFileLog returns null as soon as it meets a PDF, so at
    /// most one of the two logs applies. A subject and body over the limit with no non-empty file
    /// are not blocked, because both logs need a file. On false, userText is empty.
    /// </summary>
    public static bool TryBlock(string subject, string body, IReadOnlyList<MailFileSize> files, out string userText)
    {
      var log = OversizedPdfLog(subject, body, files);
      if (log != null)
      {
        SimpleFileLogger.LogWarning(log, null);
        userText = Strings.Get("Brevo_PdfTooLarge");
        return true;
      }
      log = OversizedFileLog(subject, body, files);
      if (log != null)
      {
        SimpleFileLogger.LogWarning(log, null);
        userText = Strings.Get("Brevo_FileTooLarge");
        return true;
      }
      userText = string.Empty;
      return false;
    }
    /// <summary>
    /// Writes what was counted before a mail send is refused when no file is a PDF.
    /// </summary>
    public static string OversizedFileLog(string subject, string body, IReadOnlyList<MailFileSize> files)
    {
      if (files == null || files.Count == 0) return null;
      var lines = new StringBuilder();
      var hasFile = false;
      foreach (var file in files)
      {
        if (file.Bytes <= 0) continue;
        // A non-empty PDF anywhere in the list ends this check with null, even when the mail is
        // too large.
        if (file.Pdf) return null;
        hasFile = true;
        AppendFileLine(lines, file);
      }
      var total = EncodedMailBytes(subject, body, files);
      // hasFile stops a list made only of empty files from producing a report.
      if (!hasFile || total <= MaximumMailBytes) return null;
      var message = new StringBuilder();
      message.AppendLine(FileTooLargeLead);
      message.Append("Subject: ");
      message.AppendLine(subject ?? string.Empty);
      message.Append("Body bytes: ");
      message.AppendLine(Encoding.UTF8.GetByteCount(body ?? string.Empty).ToString(CultureInfo.InvariantCulture));
      message.Append("Counted mail bytes: ");
      message.AppendLine(total.ToString(CultureInfo.InvariantCulture));
      message.Append("Limit bytes: ");
      message.AppendLine(MaximumMailBytes.ToString(CultureInfo.InvariantCulture));
      message.Append(lines);
      return message.ToString().TrimEnd();
    }
    /// <summary>
    /// Writes one line per file. The label is PDF first, then PowerPoint by extension, else File,
    /// and a blank name shows as 'attachment'. Example: 'PDF a.pdf: 3000 bytes, base64 4000 bytes.'
    /// </summary>
    static void AppendFileLine(StringBuilder lines, MailFileSize file)
    {
      var encoded = Base64Length(file.Bytes);
      if (file.Pdf) lines.Append("PDF ");
      else if (IsPowerPointName(file.Name)) lines.Append("PowerPoint ");
      else lines.Append("File ");
      lines.Append(string.IsNullOrWhiteSpace(file.Name) ? "attachment" : file.Name.Trim());
      lines.Append(": ");
      lines.Append(file.Bytes.ToString(CultureInfo.InvariantCulture));
      lines.Append(" bytes, base64 ");
      lines.Append(encoded.ToString(CultureInfo.InvariantCulture));
      lines.Append(" bytes.");
      lines.AppendLine();
    }
    /// <summary>
    /// Counts the base64 length, the UTF-8 bytes of the untrimmed name (or of 'attachment' when the
    /// name is blank) and a flat 64 bytes per file.
    /// </summary>
    static long FileEncodedBytes(MailFileSize file)
    {
      var name = string.IsNullOrWhiteSpace(file.Name) ? "attachment" : file.Name;
      var nameBytes = Encoding.UTF8.GetByteCount(name);
      return Base64Length(file.Bytes) + nameBytes + 64;
    }
    /// <summary>
    /// Rounds up to whole four-character groups and counts no line breaks: 1 or 3 bytes give 4, and
    /// 4 bytes give 8. Zero or negative input gives 0.
    /// </summary>
    public static long Base64Length(long bytes)
    {
      if (bytes <= 0) return 0;
      return ((bytes + 2) / 3) * 4;
    }
    /// <summary>
    /// A name ending in '.pdf', in any case, is enough. Otherwise the first four bytes must equal a
    /// fixed signature, so a null or shorter array is not a PDF.
    /// </summary>
    static bool IsPdf(string name, byte[] bytes)
    {
      if ((name ?? string.Empty).EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)) return true;
      return bytes != null && bytes.Length >= 4 && bytes[0] == 37 && bytes[1] == 80 && bytes[2] == 68 && bytes[3] == 70;
    }
    /// <summary>
    /// Bytes is the raw size before encoding. Pdf is set by IsPdf when the entry is built through
    /// FromAttachments.
    /// </summary>
    public readonly record struct MailFileSize(string Name, long Bytes, bool Pdf);

    /// <summary>
    /// Says which of the two emails of a PowerPoint-plus-PDF send fit and can be sent.
    /// </summary>
    public readonly record struct PowerPointPdfSplit(
      bool SendPowerPoint,
      bool SendPdf,
      bool PowerPointTooLarge,
      bool PdfTooLarge,
      string Log);
  }
}
