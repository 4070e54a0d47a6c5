/*
 * Acts on incoming mail for the visitor welcome series. TryImport parses a form mail, looks the
 * person up by email and then by phone, and creates a family, a person and a visitor record only
 * when neither lookup finds anyone. Every found or created person is then handed to
 * VisitorWelcomeService.Capture. TryUnsubscribe turns a short removal mail into a revoked email
 * consent and a stop of the series for the sender's address. Both return false when they leave the
 * mail unhandled.
 */
using MimeKit;
using static PrineZo.PrineZoDatabase;

namespace PrineZo;

public static class VisitorWelcomeMailbox {
   public const string SubjectMark = "LorleVel Visitor";

   // A form mail becomes a visitor record for a new person, and is captured
   // for the welcome series either way, including one that lands on a person
   // already here.
   public static bool TryImport(MimeMessage message) {
      if (message == null) {
         return false;
      }
      // The text body is preferred. The HTML body is used only when there is no text part, and it
      // reaches the parser unchanged.
      var body = message.TextBody ?? message.HtmlBody ?? string.Empty;
      var capture = VisitorWelcomeFormText.Parse(body, DateTime.Today);
      if (capture == null) {
         return false;
      }
      // An id of zero or less means no match, so the phone is searched only when the email finds
      // nobody.
      var personId = PrineZoDatabase.Instance.FindPersonIdByEmail(capture.Email);
      if (personId <= 0) {
         personId = PrineZoDatabase.Instance.FindPersonIdByPhone(capture.Phone);
      }
      // Only a new face becomes a visitor here.
      var created = false;
      if (personId <= 0) {
         personId = CreatePerson(capture);
         created = personId > 0;
      }
      // CreatePerson returns 0 when the family cannot be added, so a failed creation ends the
      // import before any visitor record or capture is saved.
      if (personId <= 0) {
         return false;
      }
      // A person who was already on file gets no second visitor record but is still captured
      // below.
      if (created) {
         var visitor = new Visitor {
            PersonId = personId,
            PleaseContact = capture.CallOptIn || capture.EmailOptIn || capture.TextOptIn,
            AttendanceDate = capture.VisitDate,
            FirstAttendanceDate = capture.VisitDate,
            LastAttendanceDate = capture.VisitDate,
            NumberOfVisits = 1,
            HowHeard = "Website",
            Comments = (capture.Thoughts ?? string.Empty).Trim(),
         };
         PrineZoDatabase.Instance.CreateVisitor(visitor);
      }
      VisitorWelcomeService.Capture(personId, capture.Email, capture.Phone, capture.VisitDate,
         capture.EmailOptIn, capture.TextOptIn, capture.CallOptIn, "website", DateTime.Now);
      return true;
   }

   // An unsubscribe mail stops the welcome series and clears the email channel
   // for whoever sent it. A mail that carries the form's consent banner is the
   // form after all, not a removal request, and is left alone.
   public static bool TryUnsubscribe(MimeMessage message) {
      if (message == null) {
         return false;
      }
      var body = message.TextBody ?? message.HtmlBody ?? string.Empty;
      if (!VisitorWelcomeFormText.LooksLikeUnsubscribe(message.Subject, body)) {
         return false;
      }
      var sender = VisitorWelcomeFormText.SenderEmail(message.From?.ToString());
      // An empty sender address leaves everything unchanged and reports the mail as not handled.
      if (VisitorWelcomePolicy.EmailKey(sender).Length == 0) {
         return false;
      }
      var personId = PrineZoDatabase.Instance.FindPersonIdByEmail(sender);
      // Consent is revoked only for a person found by address, while the series stop by address
      // runs either way.
      if (personId > 0) {
         PrineZoDatabase.Instance.SaveVisitorConsent(personId, VisitorWelcomePolicy.Email, false, "unsubscribe", DateTime.Now);
      }
      PrineZoDatabase.Instance.StopVisitorWelcomeByEmail(sender, VisitorWelcomePolicy.ReasonNoConsent);
      return true;
   }

   static int CreatePerson(VisitorWelcomeCapture capture) {
      // When the last name is blank, the first name becomes the family name.
      var familyName = string.IsNullOrWhiteSpace(capture.LastName) ? capture.FirstName : capture.LastName.Trim();
      var familyId = FamilyDatabase.Instance.AddFamily(new FamilyDatabase.Family {
         FamilyName = familyName,
      }, out _, keepFamilyName: false);
      if (familyId <= 0) {
         return 0;
      }
      // ForStorage also reports whether the number is textable. That flag is saved only once the
      // person exists.
      var cellPhone = PhoneNumbers.ForStorage(capture.Phone, string.Empty, true, out var textable);
      var personId = PeopleDatabase.Instance.AddPerson(new PeopleDatabase.Person {
         FamilyId = familyId,
         FirstName = capture.FirstName,
         LastName = string.IsNullOrWhiteSpace(capture.LastName) ? string.Empty : capture.LastName.Trim(),
         Email = capture.Email ?? string.Empty,
         CellPhone = cellPhone,
         PreferredName = string.Empty,
         Gender = string.Empty,
         MaritalStatus = string.Empty,
         Comments = "Website visitor form.",
      }, out _, announceToTeam: true, touchFamilyAudit: true);
      if (personId > 0) {
         PeopleDatabase.Instance.SetCellPhoneTextable(personId, textable);
      }
      return personId;
   }
}
