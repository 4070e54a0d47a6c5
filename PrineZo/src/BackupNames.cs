/*
 * Builds and recognizes backup file names: a sanitized church name, a "yyyy-MM-dd-HHmm" stamp and
 * the .swbak extension, with "safety-", "webbackup-" or "webfiles-" prefixes for the other kinds.
 * The Is…Candidate checks use the same prefixes and StampAt, so only names produced by the
 * matching builder for that church count, for example when choosing old files to remove.
 */
namespace PrineZo;

public static class BackupNames {
  public const string Extension = ".swbak";

  public static string DefaultFolder() {
    var documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
    // Falls back to the user profile folder when the Documents folder cannot be resolved.
    if(string.IsNullOrWhiteSpace(documents)) documents = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
    return Path.Combine(documents, "LorleVel Backups");
  }

  public static string FileName(string church, DateTime localTime) {
    var stamp = localTime.ToString("yyyy-MM-dd-HHmm", System.Globalization.CultureInfo.InvariantCulture);
    return SanitizeChurch(church) + "-" + stamp + Extension;
  }

  public static string SafetyFileName(string church, DateTime localTime) {
    var stamp = localTime.ToString("yyyy-MM-dd-HHmm", System.Globalization.CultureInfo.InvariantCulture);
    return "safety-" + SanitizeChurch(church) + "-" + stamp + Extension;
  }

  /// <summary>
  /// Only plain backups of this church qualify; safety copies are excluded before the church prefix
  /// is checked.
  /// </summary>
  public static bool IsRetentionCandidate(string path, string church) {
    var name = Path.GetFileName(path ?? string.Empty);
    if(!name.EndsWith(Extension, StringComparison.OrdinalIgnoreCase)) return false;
    if(name.StartsWith("safety-", StringComparison.OrdinalIgnoreCase)) return false;
    var prefix = SanitizeChurch(church) + "-";
    if(!name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) return false;
    // The prefix must be followed directly by the time stamp, so that another church whose name
    // merely begins with this one's name plus "-" does not match.
    if(!StampAt(name, prefix.Length)) return false;
    // Website backups are excluded as well, in case their names also begin with the church prefix.
    return !name.StartsWith(WebsitePrefix(church), StringComparison.OrdinalIgnoreCase)
      && !name.StartsWith(WebsiteFilesPrefix(church), StringComparison.OrdinalIgnoreCase);
  }

  public static string WebsiteFileName(string church, DateTime localTime) {
    var stamp = localTime.ToString("yyyy-MM-dd-HHmm", System.Globalization.CultureInfo.InvariantCulture);
    return WebsitePrefix(church) + stamp + Extension;
  }

  public static bool IsWebsiteCandidate(string path, string church) {
    var name = Path.GetFileName(path ?? string.Empty);
    if(!name.EndsWith(Extension, StringComparison.OrdinalIgnoreCase)) return false;
    return name.StartsWith(WebsitePrefix(church), StringComparison.OrdinalIgnoreCase)
      && StampAt(name, WebsitePrefix(church).Length);
  }

  public static string WebsiteFilesFileName(string church, DateTime localTime) {
    var stamp = localTime.ToString("yyyy-MM-dd-HHmm", System.Globalization.CultureInfo.InvariantCulture);
    return WebsiteFilesPrefix(church) + stamp + Extension;
  }

  public static bool IsWebsiteFilesCandidate(string path, string church) {
    var name = Path.GetFileName(path ?? string.Empty);
    if(!name.EndsWith(Extension, StringComparison.OrdinalIgnoreCase)) return false;
    return name.StartsWith(WebsiteFilesPrefix(church), StringComparison.OrdinalIgnoreCase)
      && StampAt(name, WebsiteFilesPrefix(church).Length);
  }

  // Whether the time stamp that the names above write starts at the given place in the file name.
  static bool StampAt(string name, int start) {
    const string stampPattern = "yyyy-MM-dd-HHmm";
    // The stamp is 15 characters and the extension 6, so the name needs at least 21 characters
    // after the prefix; this also keeps Substring in range.
    if(name.Length < start + stampPattern.Length + Extension.Length) return false;
    return DateTime.TryParseExact(name.Substring(start, stampPattern.Length), stampPattern,
      System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out _);
  }

  static string WebsitePrefix(string church) => "webbackup-" + SanitizeChurch(church) + "-";
  static string WebsiteFilesPrefix(string church) => "webfiles-" + SanitizeChurch(church) + "-";

  /// <summary>
  /// Characters not allowed in Windows file names become '-', control characters are dropped, and
  /// outer spaces and dots are trimmed; for example "A/B" gives "A-B". Names are cut to 40
  /// characters, and an empty result becomes "church".
  /// </summary>
  public static string SanitizeChurch(string church) {
    var text = new System.Text.StringBuilder();
    foreach(var ch in (church ?? string.Empty).Trim()) {
      switch(ch) {
        case '\0': case '"': case '*': case '/': case ':': case '<': case '>': case '?': case '\\': case '|':
          text.Append('-');
          break;
        default:
          if(!char.IsControl(ch)) text.Append(ch);
          break;
      }
    }
    var name = text.ToString().Trim().Trim('.');
    if(name.Length == 0) return "church";
    if(name.Length > 40) name = name.Substring(0, 40).Trim().Trim('.');
    return name.Length == 0 ? "church" : name;
  }
}
