namespace PrineZo;

// Which welcome channel suits a person's answers best, and which people are
// left out of the series altogether.
public static class VisitorWelcomePolicy {
   public const string Email = "email";
   public const string Sms = "sms";
   public const string Call = "call";

   // The channel mode the settings screen writes.
   public const string Both = "Both";
   public const string EmailPreferred = "EmailPreferred";
   public const string TextPreferred = "TextPreferred";

   // Enrollment status.
   public const string StatusActive = "active";
   public const string StatusPaused = "paused";
   public const string StatusRemoved = "removed";
   public const string StatusCompleted = "completed";
   public const string StatusStopped = "stopped";

   public const string ReasonMember = "member";
   public const string ReasonNoEmail = "no_email";
   public const string ReasonNoPhone = "no_phone";
   public const string ReasonNoConsent = "no_consent";
   public const string ReasonOptedOut = "opted_out";
   public const string ReasonSendFailed = "send_failed";
   // The number will not take texts at all (a fixed line, or one transferred
   // between carriers).
   public const string ReasonNotTextable = "not_textable";

   // The channels a new visitor should start a series under, given what the
   // church has chosen and what the person has said yes to.
   public static IReadOnlyList<string> ChannelsToEnroll(string mode, bool hasEmail, bool hasPhone,
         bool emailOptIn, bool textOptIn, bool isMember) {
      // A member is never enrolled, whatever the answers.
      if (isMember) {
         return Array.Empty<string>();
      }
      var wantEmail = hasEmail && emailOptIn;
      var wantSms = hasPhone && textOptIn;
      // A blank mode means Both. An unrecognised mode also acts as Both, because neither
      // preference test matches it.
      var choice = string.IsNullOrWhiteSpace(mode) ? Both : mode.Trim();
      // A preference drops the other channel only when the preferred one is usable. E.g.
      // EmailPreferred with no email opt-in but a text opt-in still enrolls sms.
      if (string.Equals(choice, EmailPreferred, StringComparison.OrdinalIgnoreCase) && wantEmail) {
         wantSms = false;
      } else if (string.Equals(choice, TextPreferred, StringComparison.OrdinalIgnoreCase) && wantSms) {
         wantEmail = false;
      }
      var result = new List<string>(2);
      if (wantEmail) {
         result.Add(Email);
      }
      if (wantSms) {
         result.Add(Sms);
      }
      return result;
   }

   // Why a channel's series should end before its next step, or null when it
   // may run on. The caller says whether the carrier itself has refused the
   // number, which only the send can tell it.
   public static string? StopReason(string channel, bool hasEmail, bool hasPhone,
         bool emailOptIn, bool textOptIn, bool isMember, bool carrierOptOut) {
      if (isMember) {
         return ReasonMember;
      }
      // A carrier refusal outranks a missing phone or a missing consent. Every channel other than
      // sms, "call" included, is judged by the email rules.
      if (string.Equals(channel, Sms, StringComparison.OrdinalIgnoreCase)) {
         if (carrierOptOut) {
            return ReasonOptedOut;
         }
         if (!hasPhone) {
            return ReasonNoPhone;
         }
         return textOptIn ? null : ReasonNoConsent;
      }
      if (!hasEmail) {
         return ReasonNoEmail;
      }
      return emailOptIn ? null : ReasonNoConsent;
   }

   public static string EmailKey(string email) {
      return (email ?? string.Empty).Trim().ToLowerInvariant();
   }

   public static string PhoneKey(string phone) {
      if (string.IsNullOrWhiteSpace(phone)) {
         return string.Empty;
      }
      var digits = new System.Text.StringBuilder(phone.Length);
      foreach (var character in phone) {
         if (char.IsDigit(character)) {
            digits.Append(character);
         }
      }
      // Fewer than 7 digits counts as no phone. "(555) 123-4567" becomes "5551234567".
      return digits.Length >= 7 ? digits.ToString() : string.Empty;
   }

   public static bool BlocksReenroll(string status) {
      return string.Equals(status, StatusRemoved, StringComparison.OrdinalIgnoreCase)
         || string.Equals(status, StatusCompleted, StringComparison.OrdinalIgnoreCase);
   }
}
