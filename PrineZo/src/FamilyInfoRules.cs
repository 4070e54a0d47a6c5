using System;

namespace PrineZo
{
    /// <summary>
    /// The pure core of the family attendance info e-mail request. No e-mail, database, UI or
    /// BrevoEmail call lives here, so the body round trip is testable without a server.
    /// </summary>
    public static class FamilyInfoRules
    {
        /// <summary>A new child in the household.</summary>
        public const string AddChild = "AddChild";

        /// <summary>A new adult in the household.</summary>
        public const string AddAdult = "AddAdult";

        /// <summary>Notes for an existing child's attendance.</summary>
        public const string Notes = "Notes";

        /// <summary>Someone new on a child's approved pickups.</summary>
        public const string AddPickup = "AddPickup";

        /// <summary>A portrait for an existing approved pickup.</summary>
        public const string PickupPhoto = "PickupPhoto";

        /// <summary>Take someone off a child's approved pickups.</summary>
        public const string RemovePickup = "RemovePickup";

        /// <summary>FamilyInfoRequest status values — the same words the table stores.</summary>
        public const string Pending = "Pending";
        public const string Approved = "Approved";

        /// <summary>A decision — the family is told by e-mail.</summary>
        public const string Declined = "Declined";

        /// <summary>The parent sent it back — also told by e-mail, and nothing changed.</summary>
        public const string Closed = "Closed";

        /// <summary>
        /// Who may add a pickup with one click: an admin, or a Staff, Admin or Teacher role.
        /// </summary>
        public static bool MayAddPickupNow(string roleName, bool isAdmin)
        {
            if (isAdmin)
            {
                return true;
            }

            // Role names are trimmed and compared without case, so ' staff ' counts.
            string role = (roleName ?? string.Empty).Trim();
            return role.Equals("Staff", StringComparison.OrdinalIgnoreCase)
                || role.Equals("Admin", StringComparison.OrdinalIgnoreCase)
                || role.Equals("Teacher", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The plain word a family sees.</summary>
        public static string StatusLabel(string? status)
        {
            // Case-insensitive so stored 'approved' and 'Approved' show the same label.
            if (string.Equals(status, Pending, StringComparison.OrdinalIgnoreCase))
            {
                return Strings.Get("FamilyInfo_StatusPending");
            }
            if (string.Equals(status, Approved, StringComparison.OrdinalIgnoreCase))
            {
                return Strings.Get("FamilyInfo_StatusApproved");
            }
            if (string.Equals(status, Declined, StringComparison.OrdinalIgnoreCase))
            {
                return Strings.Get("FamilyInfo_StatusDeclined");
            }
            if (string.Equals(status, Closed, StringComparison.OrdinalIgnoreCase))
            {
                return Strings.Get("FamilyInfo_StatusClosed");
            }
            // An old 'Rejected' row from before Declined/Closed were split.
            if (string.Equals(status, "Rejected", StringComparison.OrdinalIgnoreCase))
            {
                return Strings.Get("FamilyInfo_StatusRejected");
            }
            // An unknown status is shown as stored; null shows as empty.
            return status ?? string.Empty;
        }

        /// <summary>The QR identity for a request: 'familyinfo:9'.</summary>
        public static string QueueIdentity(int requestId)
        {
            return "familyinfo:" + requestId.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>What the sidebar shows, e.g. 'Mason Test — New child in the household'.</summary>
        public static string QueueTitle(FamilyInfoDraft draft)
        {
            string subject = string.IsNullOrWhiteSpace(draft.Name) ? "Member" : draft.Name.Trim();
            return subject + " — " + ChangeSummary(draft);
        }

        /// <summary>
        /// The e-mail body: one 'Label: value' per line.
        /// </summary>
        public static string MailBody(FamilyInfoDraft draft)
        {
            // Every field is always written, even when empty or 0, so the parser reads back the
            // same labels. OneLine keeps a value from breaking into a line that would read as
            // another label.
            return "Kind: " + OneLine(draft.Kind)
                + "\nFamilyId: " + draft.FamilyId.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + "\nPersonId: " + draft.PersonId.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + "\nRequestId: " + draft.RequestId.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + "\nChildPersonId: " + draft.ChildPersonId.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + "\nPickupId: " + draft.PickupId.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + "\nFirst: " + OneLine(draft.First)
                + "\nLast: " + OneLine(draft.Last)
                + "\nPreferred: " + OneLine(draft.Preferred)
                + "\nBirthDate: " + OneLine(draft.BirthDate)
                + "\nAllergies: " + OneLine(draft.Allergies)
                + "\nMedical: " + OneLine(draft.Medical)
                + "\nPhone: " + OneLine(draft.Phone)
                + "\nRelationship: " + OneLine(draft.Relationship)
                + "\nChild: " + OneLine(draft.Child)
                + "\nPickupName: " + OneLine(draft.PickupName)
                + "\nEmail: " + OneLine(draft.Email)
                + "\nName: " + OneLine(draft.Name);
        }

        /// <summary>
        /// Parse a reply. Returns false on the mail bytes themselves being wrong — an unknown kind,
        /// a non-numeric family/person/request id, a missing ChildPersonId on Notes or a pickup change,
        /// missing names on an AddChild/AddAdult, or a malformed birth date.
        /// </summary>
        public static bool TryParseMail(string? body, out FamilyInfoDraft draft)
        {
            draft = new FamilyInfoDraft();
            string text = body ?? string.Empty;

            string kind = Field(text, "Kind");
            // Ordinal, case-sensitive match: 'addchild' is not a known kind and the whole mail is
            // refused.
            if (kind != AddChild && kind != AddAdult && kind != Notes && kind != AddPickup && kind != PickupPhoto && kind != RemovePickup)
            {
                return false;
            }
            // NumberStyles.None allows digits only, so '+9', ' 9' or '9.0' fail; zero and
            // negatives are refused too.
            if (!int.TryParse(Field(text, "FamilyId"), System.Globalization.NumberStyles.None,
                    System.Globalization.CultureInfo.InvariantCulture, out int familyId) || familyId <= 0)
            {
                return false;
            }
            if (!int.TryParse(Field(text, "PersonId"), System.Globalization.NumberStyles.None,
                    System.Globalization.CultureInfo.InvariantCulture, out int personId) || personId <= 0)
            {
                return false;
            }
            if (!int.TryParse(Field(text, "RequestId"), System.Globalization.NumberStyles.None,
                    System.Globalization.CultureInfo.InvariantCulture, out int requestId) || requestId <= 0)
            {
                return false;
            }

            // Optional ids: absent or malformed reads as 0.
            int.TryParse(Field(text, "ChildPersonId"), System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out int childPersonId);
            int.TryParse(Field(text, "PickupId"), System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out int pickupId);

            draft.Kind = kind;
            draft.FamilyId = familyId;
            draft.PersonId = personId;
            draft.RequestId = requestId;
            draft.ChildPersonId = childPersonId;
            draft.PickupId = pickupId;
            draft.First = Field(text, "First");
            draft.Last = Field(text, "Last");
            draft.Preferred = Field(text, "Preferred");
            draft.BirthDate = Field(text, "BirthDate");
            draft.Allergies = Field(text, "Allergies");
            draft.Medical = Field(text, "Medical");
            draft.Phone = Field(text, "Phone");
            draft.Relationship = Field(text, "Relationship");
            draft.Child = Field(text, "Child");
            draft.PickupName = Field(text, "PickupName");
            draft.Email = Field(text, "Email");
            draft.Name = Field(text, "Name");

            // A checked field that is blank after trimming counts as missing, e.g. 'First:' with
            // nothing after it.
            if ((kind == AddChild || kind == AddAdult) && (draft.First.Length == 0 || draft.Last.Length == 0))
            {
                return false;
            }
            // PickupPhoto is absent here and below, so it passes with no child or pickup id.
            if ((kind == Notes || kind == AddPickup || kind == RemovePickup) && draft.ChildPersonId <= 0)
            {
                return false; // a notes, pickup or remove mail with no child to attach it to is not valid
            }
            if (kind == AddPickup && draft.First.Length == 0)
            {
                return false; // need someone to add
            }
            if (kind == RemovePickup && draft.PickupId <= 0)
            {
                return false; // need the approved pickup to remove
            }

            // An empty birth date is allowed; a present one must be exactly yyyy-MM-dd, so
            // '2015-3-7' fails.
            if (draft.BirthDate.Length > 0
                && !DateTime.TryParseExact(draft.BirthDate, "yyyy-MM-dd",
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out _))
            {
                return false;
            }
            return true;
        }

        /// <summary>The one line the adviser tab and the confirm dialog both show.</summary>
        public static string ChangeSummary(FamilyInfoDraft draft)
        {
            // Without a Child or PickupName, both fall back to the person's own first and last
            // name.
            string childName = string.IsNullOrWhiteSpace(draft.Child) ? PersonName(draft) : draft.Child.Trim();
            string pickupName = string.IsNullOrWhiteSpace(draft.PickupName) ? PersonName(draft) : draft.PickupName.Trim();
            switch (draft.Kind)
            {
                case AddChild:
                    return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        Strings.FamilyInfo_AddChildSummary, PersonName(draft));
                case AddAdult:
                    return PersonName(draft);
                case Notes:
                    return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        Strings.FamilyInfo_NotesSummary, childName);
                case AddPickup:
                    return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        Strings.FamilyInfo_AddPickupSummary, pickupName, childName);
                case RemovePickup:
                    return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        Strings.FamilyInfo_RemovePickupSummary, pickupName, childName);
                case PickupPhoto:
                    return pickupName;
                default:
                    // An unknown kind shows the raw kind text rather than throwing.
                    return draft.Kind;
            }
        }

        /// <summary>The subject line shown to the family for a decision.</summary>
        public static string ResultSubject(bool approved)
        {
            return approved ? Strings.FamilyInfo_ApprovedSubject : Strings.FamilyInfo_DeclinedSubject;
        }

        /// <summary>
        /// The body mailed to the family.
        /// <para>
        /// On approval a member may arrive already attached to the child's account, so the body says
        /// what really happened rather than promising a change that did not happen. The wording is
        /// decided in <see cref="ResultBodyKey"/>.
        /// </para>
        /// </summary>
        public static string ResultBody(bool approved, FamilyInfoDraft draft, bool childRecordChanged = true)
        {
            string template = Strings.Get(ResultBodyKey(approved, draft.Kind, childRecordChanged));
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, template, ChangeSummary(draft));
        }

        /// <summary>
        /// Which wording the result mail uses — the one place a test can assert it.
        /// <para>
        /// A person-only change (AddAdult) ends with no pickup and no notes anywhere, so
        /// FamilyInfo_ApprovedBody would be a lie there. AddChild, AddPickup, RemovePickup,
        /// PickupPhoto and Notes change the child's record, so they keep the child-record
        /// wording even on a decline.
        /// </para>
        /// </summary>
        public static string ResultBodyKey(bool approved, string? kind, bool childRecordChanged)
        {
            // A decline never looks at childRecordChanged; only the kind picks its wording.
            if (!approved)
            {
                return FamilyPersonMatch.ChangesChildRecord(kind)
                    ? "FamilyInfo_DeclinedBody"
                    : "FamilyInfo_DeclinedAdultBody";
            }

            if (!FamilyPersonMatch.ChangesChildRecord(kind))
            {
                return "FamilyInfo_ApprovedAdultBody";
            }

            // false means the approval found the member already linked, so the mail says so
            // instead of claiming a change.
            return childRecordChanged
                ? "FamilyInfo_ApprovedBody"
                : "FamilyInfo_ApprovedLinkedBody";
        }

        /// <summary>The 'we updated it ourselves' mail, sent when a parent closes their own request.</summary>
        public static string ClosedSubject()
        {
            return Strings.Get("FamilyInfo_ClosedSubject");
        }

        public static string ClosedBody(FamilyInfoDraft draft)
        {
            return string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("FamilyInfo_ClosedBody"), ChangeSummary(draft));
        }

        private static string PersonName(FamilyInfoDraft draft)
        {
            string name = (draft.First + " " + draft.Last).Trim();
            return name.Length == 0 ? "this person" : name;
        }

        /// <summary>
        /// The first line starting 'Label: ' wins, so a repeated label keeps its first value.
        /// Matching is case-sensitive and needs the space after the colon.
        /// </summary>
        private static string Field(string body, string label)
        {
            string prefix = label + ": ";
            // CRLF bodies from mail clients are folded to LF before splitting.
            string text = body.Replace("\r\n", "\n");
            foreach (string line in text.Split('\n'))
            {
                string trimmed = line.Trim();
                if (trimmed.StartsWith(prefix, StringComparison.Ordinal))
                {
                    return trimmed.Substring(prefix.Length).Trim();
                }
            }
            return string.Empty;
        }

        private static string OneLine(string? value)
        {
            return (value ?? string.Empty).Replace("\r", " ").Replace("\n", " ").Trim();
        }
    }
}
