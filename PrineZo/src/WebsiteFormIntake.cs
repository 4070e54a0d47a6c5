/*
 * Turns incoming website form emails into study-inbox items, with one public entry point per form
 * kind. Each entry point drops null messages and copies that carry the queued-copy header, checks
 * the subject tag or catalog kind, and derives a ledger identity. If that identity is already
 * recorded, it returns before doing any work, so handling the same mail again adds nothing.
 * Several kinds first save a domain record (prayer, sign-up, group join, volunteer, benevolence,
 * VBS) and then insert a WebsiteFormQueueItem, or in the benevolence case skip the item entirely.
 * Most kinds try an arrival notice and store whether it succeeded, and SendMissingPrayerNotices
 * later retries prayer notices that failed.
 */
using System.Data;
using System.Text.Json;
using MimeKit;
using PrineZo.Signup;

namespace PrineZo;

/// <summary>
/// Sorts website form email into the study inbox.
/// </summary>
public static class WebsiteFormIntake
{
    /// <summary>
    /// Walks every header and returns true at the first one whose name matches the copy header
    /// case-insensitively and whose value contains "queued" in any case; a null value is treated as
    /// empty. Every queue method calls this first, so a marked message is dropped before any
    /// database work.
    /// </summary>
    public static bool IsQueuedCopy(MimeMessage? message)
    {
        if (message == null)
        {
            return false;
        }

        foreach (var header in message.Headers)
        {
            if (string.Equals(header.Field, "X-LorleVel-Copy", StringComparison.OrdinalIgnoreCase) &&
                (header.Value ?? string.Empty).Contains("queued", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    public static void QueuePrayerEmail(MimeMessage? message)
    {
        if (message == null || IsQueuedCopy(message))
        {
            return;
        }

        var prayer = PrayerEmailParser.Parse(message.HtmlBody, message.TextBody);
        // A blank summary ends processing here, so no prayer, notice or inbox item is created for
        // it.
        if (string.IsNullOrWhiteSpace(prayer.Summary))
        {
            return;
        }

        // The key is built from the message id, date and subject, so the same mail yields the same
        // key each time; any non-empty status means it was already queued.
        var identity = FormsMessageLedger.Identity(message.MessageId, message.Date, message.Subject);
        if (PrineZoDatabase.Instance.WebsiteFormStatus(identity).Length > 0)
        {
            return;
        }

        // Active is false so the request stays pending; both timestamps are local time.
        var request = new PrineZoDatabase.PrayerRequest
        {
            FirstName = prayer.FirstName,
            LastName = prayer.LastName,
            Email = prayer.Email,
            Phone = prayer.Phone,
            SummarizedPrayerRequest = prayer.Summary,
            FullPrayerRequest = prayer.Full,
            IncludeInPowerPoint = prayer.IncludeInPowerPoint,
            StaffOnly = prayer.StaffOnly,
            DateSubmitted = DateTime.Now,
            DateUpdated = DateTime.Now,
            Active = false,
        };

        var savedId = PrineZoDatabase.Instance.InsertPendingWebsitePrayer(request);
        var noticeSent = FormArrivalNotice.TrySend("Prayer request", prayer.Summary);
        // The flag is set only when the notice went out and the prayer row has a positive id; a
        // failed notice leaves it clear so SendMissingPrayerNotices can retry it.
        if (noticeSent && savedId > 0)
        {
            PrineZoDatabase.Instance.MarkPrayerNoticeSent(savedId);
        }

        // A non-positive savedId is stored as 0, for example -1 becomes 0. The submitter name is
        // trimmed, so first name "Ann" with an empty last name becomes "Ann".
        PrineZoDatabase.Instance.InsertWebsiteForm(new WebsiteFormQueueItem
        {
            Kind = "Prayer",
            Subject = message.Subject ?? string.Empty,
            Title = prayer.Summary,
            Body = prayer.Full,
            SubmitterName = (prayer.FirstName + " " + prayer.LastName).Trim(),
            SubmitterEmail = prayer.Email,
            PrayerRequestId = savedId > 0 ? savedId : 0,
            NoticeSent = noticeSent,
            MediaFiles = WebsiteFormMedia.Capture(message),
        }, identity);
    }

    /// <summary>
    /// The first time a mail is seen (empty status), this queues an inbox item, tries a notice and
    /// returns false. Only a later call with the same identity reaches
    /// WebsiteFormCatalog.SermonMayBeUsed, which decides from the stored status.
    /// </summary>
    public static bool SermonMayBeUsed(MimeMessage? message, string? body)
    {
        if (message == null || IsQueuedCopy(message))
        {
            return false;
        }

        var identity = FormsMessageLedger.Identity(message.MessageId, message.Date, message.Subject);
        var status = PrineZoDatabase.Instance.WebsiteFormStatus(identity);
        if (status.Length == 0)
        {
            // If the subject is null, the notice text falls back to "Sermon".
            var noticeSent = FormArrivalNotice.TrySend("Sermon", message.Subject ?? "Sermon");

            // The submitter email is the string form of the From header; no submitter name is
            // recorded for sermons.
            PrineZoDatabase.Instance.InsertWebsiteForm(new WebsiteFormQueueItem
            {
                Kind = "Sermon",
                Subject = message.Subject ?? string.Empty,
                Title = message.Subject ?? "Sermon",
                Body = body ?? string.Empty,
                SubmitterEmail = message.From?.ToString() ?? string.Empty,
                NoticeSent = noticeSent,
                MediaFiles = WebsiteFormMedia.Capture(message),
            }, identity);

            // The caller always gets false for a newly seen mail, whatever it contains.
            return false;
        }

        return WebsiteFormCatalog.SermonMayBeUsed(status);
    }

    /// <summary>
    /// Both the message and the parsed result are required. pinOk is only copied into the stored
    /// payload.
    /// </summary>
    public static void QueueNotification(MimeMessage? message, ParsedNotificationEmail? parsed, bool pinOk)
    {
        if (message == null || parsed == null || IsQueuedCopy(message))
        {
            return;
        }

        var identity = FormsMessageLedger.Identity(message.MessageId, message.Date, message.Subject);
        if (PrineZoDatabase.Instance.WebsiteFormStatus(identity).Length > 0)
        {
            return;
        }

        // Null parsed fields become empty strings or an empty list, so the payload members are
        // never null when serialized.
        var payload = new QueuedNotificationPayload
        {
            Requestor = parsed.Requestor ?? string.Empty,
            Groups = parsed.Groups ?? new List<string>(),
            MessageText = parsed.MessageText ?? string.Empty,
            PinOk = pinOk,
        };

        // With requestor "Ann" and text "Hi", the summary is "Ann: Hi"; with an empty requestor it
        // starts with ": ".
        var summary = payload.Requestor + ": " + payload.MessageText;
        var noticeSent = FormArrivalNotice.TrySend("Notification request", summary);

        // A blank requestor gives the title "Notification request". Payload holds the JSON form of
        // the payload for later use.
        PrineZoDatabase.Instance.InsertWebsiteForm(new WebsiteFormQueueItem
        {
            Kind = "Notification",
            Subject = message.Subject ?? string.Empty,
            Title = string.IsNullOrWhiteSpace(payload.Requestor) ? "Notification request" : payload.Requestor,
            Body = payload.MessageText,
            SubmitterName = payload.Requestor,
            Payload = payload.ToJson(),
            NoticeSent = noticeSent,
            MediaFiles = WebsiteFormMedia.Capture(message),
        }, identity);
    }

    /// <summary>
    /// Queues a volunteer sign-up form submission. The submission is applied on arrival, and a
    /// created or updated sign-up is marked approved right away.
    /// </summary>
    public static void QueueSignup(MimeMessage? message)
    {
        if (message == null || IsQueuedCopy(message))
        {
            return;
        }

        var identity = FormsMessageLedger.Identity(message.MessageId, message.Date, message.Subject);
        if (PrineZoDatabase.Instance.WebsiteFormStatus(identity).Length > 0)
        {
            return;
        }

        var text = message.TextBody ?? string.Empty;
        // ParseMail returns null when the text cannot be read as a sign-up.
        var draft = SignupPageRules.ParseMail(text);
        // An unreadable mail is recorded with payload "invalid". Otherwise ApplySignup runs
        // immediately, and its result string becomes the payload.
        var payload = draft == null ? "invalid" : PrineZoDatabase.Instance.ApplySignup(draft);

        // The inbox item is inserted even for "invalid", and its returned id is used for approval
        // below.
        var itemId = PrineZoDatabase.Instance.InsertWebsiteForm(new WebsiteFormQueueItem
        {
            Kind = "Sign-up",
            Subject = message.Subject ?? string.Empty,
            Title = draft == null ? "Sign-up" : draft.Email,
            Body = text,
            SubmitterName = draft?.Name ?? string.Empty,
            SubmitterEmail = draft?.Email ?? string.Empty,
            Payload = payload,
        }, identity);

        // Approval needs a positive item id and a payload of exactly "update" or "create"; any
        // other payload leaves the item unapproved.
        if (itemId > 0 && (payload == "update" || payload == "create"))
        {
            PrineZoDatabase.Instance.SetWebsiteFormApproval(itemId, true, 0);
        }
    }

    public static void QueueGroupJoin(MimeMessage? message)
    {
        if (message == null || IsQueuedCopy(message))
        {
            return;
        }

        var subject = message.Subject ?? string.Empty;
        // The tag match is ordinal, so it is case-sensitive.
        if (!subject.Contains("[LorleVel Group Join]", StringComparison.Ordinal))
        {
            return;
        }

        // The plain-text body is preferred, then the HTML body, then an empty string.
        var text = message.TextBody ?? message.HtmlBody ?? string.Empty;
        if (!GroupJoinRules.TryParseMail(text, out var draft))
        {
            return;
        }

        // A positive RequestId means the mail carries an existing request. Otherwise a new request
        // is inserted, and a non-positive id ends processing with nothing queued.
        var alreadySaved = draft.RequestId > 0;
        if (!alreadySaved)
        {
            var savedId = NotificationsDatabase.Instance.InsertGroupJoinRequest(draft.GroupId, draft.PersonId);
            if (savedId <= 0)
            {
                return;
            }

            draft.RequestId = savedId;
        }

        // The key comes from the request id, not from the message headers, so two mails for the
        // same request share one inbox item.
        var identity = GroupJoinRules.QueueIdentity(draft.RequestId);
        if (PrineZoDatabase.Instance.WebsiteFormStatus(identity).Length > 0)
        {
            return;
        }

        var title = GroupJoinRules.QueueTitle(draft);
        // When the request was already saved, NoticeSent is stored as true and no notice is
        // attempted. Otherwise the short-circuit calls TrySend and stores its result.
        PrineZoDatabase.Instance.InsertWebsiteForm(new WebsiteFormQueueItem
        {
            Kind = "Group join",
            Subject = subject,
            Title = title,
            Body = GroupJoinRules.MailBody(draft),
            SubmitterName = draft.Name,
            SubmitterEmail = draft.Email,
            NoticeSent = alreadySaved || FormArrivalNotice.TrySend("Group join request", title),
        }, identity);
    }

    /// <summary>
    /// Works like group join, but saves no record and keys the item by the parsed RequestId.
    /// NoticeSent is stored as true without calling FormArrivalNotice.
    /// </summary>
    public static void QueueFamilyInfo(MimeMessage? message)
    {
        if (message == null || IsQueuedCopy(message))
        {
            return;
        }

        var subject = message.Subject ?? string.Empty;
        if (!subject.Contains("[LorleVel Family Info]", StringComparison.Ordinal))
        {
            return;
        }

        var text = message.TextBody ?? message.HtmlBody ?? string.Empty;
        if (!FamilyInfoRules.TryParseMail(text, out var draft))
        {
            return;
        }

        var identity = FamilyInfoRules.QueueIdentity(draft.RequestId);
        if (PrineZoDatabase.Instance.WebsiteFormStatus(identity).Length > 0)
        {
            return;
        }

        var title = FamilyInfoRules.QueueTitle(draft);
        PrineZoDatabase.Instance.InsertWebsiteForm(new WebsiteFormQueueItem
        {
            Kind = "Family info",
            Subject = subject,
            Title = title,
            Body = FamilyInfoRules.MailBody(draft),
            SubmitterName = draft.Name,
            SubmitterEmail = draft.Email,
            NoticeSent = true,
        }, identity);
    }

    /// <summary>
    /// Queues a volunteer sign-up that arrived by email link.
    /// </summary>
    public static void QueueVolunteer(MimeMessage? message)
    {
        if (message == null || IsQueuedCopy(message))
        {
            return;
        }

        var subject = message.Subject ?? string.Empty;

        // The swap link uses its own subject tag, so a swap notice is not a sign-up.
        if (!subject.Contains("[LorleVel Volunteer]", StringComparison.Ordinal) ||
            subject.Contains("[LorleVel Volunteer Swap]", StringComparison.Ordinal))
        {
            return;
        }

        var text = message.TextBody ?? message.HtmlBody ?? string.Empty;
        // A mail that cannot be parsed as a sign-up is ignored.
        if (!VolunteerRules.TryParseSignup(text, out var draft))
        {
            return;
        }

        // Use the signup id stamped into the message; without one, save a new signup.
        var alreadySaved = draft.SignupId > 0;
        if (!alreadySaved)
        {
            // The new sign-up is saved with the team, person and role from the mail; a
            // non-positive id stops processing before anything is queued.
            var savedId = VolunteerDatabase.Instance.InsertSignup(draft.TeamId, draft.PersonId, draft.Role);
            if (savedId <= 0)
            {
                return;
            }

            draft.SignupId = savedId;
        }

        // Keyed by the sign-up id, so a mail that carries an existing id and the mail that created
        // it map to the same key.
        var identity = VolunteerRules.SignupIdentity(draft.SignupId);
        if (PrineZoDatabase.Instance.WebsiteFormStatus(identity).Length > 0)
        {
            return;
        }

        var title = VolunteerRules.SignupTitle(draft);
        // NoticeSent follows the same rule as group join: true without sending when the sign-up
        // was already saved.
        PrineZoDatabase.Instance.InsertWebsiteForm(new WebsiteFormQueueItem
        {
            Kind = "Volunteer",
            Subject = subject,
            Title = title,
            Body = VolunteerRules.SignupMailBody(draft),
            SubmitterName = draft.Name,
            SubmitterEmail = draft.Email,
            NoticeSent = alreadySaved || FormArrivalNotice.TrySend("Volunteer sign-up", title),
        }, identity);
    }

    /// <summary>
    /// Saves no swap record here; the item is keyed by the parsed SwapId and a notice is always
    /// attempted.
    /// </summary>
    public static void QueueVolunteerSwap(MimeMessage? message)
    {
        if (message == null || IsQueuedCopy(message))
        {
            return;
        }

        var subject = message.Subject ?? string.Empty;
        if (!subject.Contains("[LorleVel Volunteer Swap]", StringComparison.Ordinal))
        {
            return;
        }

        var text = message.TextBody ?? message.HtmlBody ?? string.Empty;
        if (!VolunteerRules.TryParseSwap(text, out var draft))
        {
            return;
        }

        var identity = VolunteerRules.SwapIdentity(draft.SwapId);
        if (PrineZoDatabase.Instance.WebsiteFormStatus(identity).Length > 0)
        {
            return;
        }

        var title = VolunteerRules.SwapTitle(draft);
        PrineZoDatabase.Instance.InsertWebsiteForm(new WebsiteFormQueueItem
        {
            Kind = "Volunteer swap",
            Subject = subject,
            Title = title,
            Body = VolunteerRules.SwapMailBody(draft),
            SubmitterName = draft.Name,
            SubmitterEmail = draft.Email,
            NoticeSent = FormArrivalNotice.TrySend("Volunteer swap", title),
        }, identity);
    }

    public static void QueueOther(MimeMessage? message)
    {
        if (message == null || IsQueuedCopy(message))
        {
            return;
        }

        // KindFromSubject yields an empty string when no kind is recognized.
        var kind = WebsiteFormCatalog.KindFromSubject(message.Subject);
        // An empty kind and the six listed kinds stop here; the other public entry points in this
        // class take those kinds.
        if (kind.Length == 0 || kind == "Prayer" || kind == "Sermon" || kind == "Notification" || kind == "Benevolence" || kind == "Group join" || kind == "Family info")
        {
            return;
        }

        // Deduplicated by the same message-based key as prayer and sermon mails.
        var identity = FormsMessageLedger.Identity(message.MessageId, message.Date, message.Subject);
        if (PrineZoDatabase.Instance.WebsiteFormStatus(identity).Length > 0)
        {
            return;
        }

        var body = message.TextBody ?? message.HtmlBody ?? string.Empty;
        var form = new WebsiteFormQueueItem
        {
            Kind = kind,
            Subject = message.Subject ?? string.Empty,
            Title = message.Subject ?? kind,
            Body = body,
            SubmitterEmail = message.From?.ToString() ?? string.Empty,
        };

        // For announcements, the parsed title and body replace the subject and raw body. The event
        // date, place and linked ids are also filled, and FacilityId comes from matching the place
        // against the current facility names.
        if (kind == "Announcement")
        {
            var announcement = WebsiteFormCatalog.ParseAnnouncement(message.Subject, body);
            form.Title = announcement.Title;
            form.Body = announcement.Body;
            form.EventOn = announcement.EventOn;
            form.FacilityName = announcement.Place;
            form.CalendarEventId = announcement.CalendarEventId;
            form.FacilityReservationId = announcement.FacilityReservationId;
            form.FacilityId = WebsiteFormCatalog.MatchFacilityId(announcement.Place, PrineZoDatabase.Instance.ListFacilityNames());
        }

        // The notice is sent after announcement parsing, so it carries the parsed title.
        form.NoticeSent = FormArrivalNotice.TrySend(kind, form.Title);

        // Capture returns an empty string when there are no photos or videos, or when saving
        // fails.
        form.MediaFiles = WebsiteFormMedia.Capture(message);
        PrineZoDatabase.Instance.InsertWebsiteForm(form, identity);
    }

    /// <summary>
    /// Sends the arrival notice for pending web prayer submissions whose notice was not sent yet.
    /// </summary>
    public static void SendMissingPrayerNotices()
    {
        // Rows already marked as sent are skipped. A row is marked only after a successful send,
        // so failed rows are tried again on the next call.
        foreach (var row in PrineZoDatabase.Instance.GetPendingWebsitePrayers())
        {
            if (row.NoticeSent)
            {
                continue;
            }

            // A blank summary is replaced by "Prayer request" for both the notice and the approver
            // message.
            var summary = string.IsNullOrWhiteSpace(row.Summary) ? "Prayer request" : row.Summary;
            if (FormArrivalNotice.TrySend("Prayer request", summary))
            {
                PrineZoDatabase.Instance.MarkPrayerNoticeSent(row.Id);
                // Approvers are notified only after the notice succeeds, with the arguments
                // "church" and 0 exactly as shown.
                PrayerApprovers.NotifyPeople("church", 0, summary);
            }
        }
    }

    /// <summary>
    /// Unlike the other kinds, this creates a benevolence request and no study-inbox item, and it
    /// deduplicates through BenevolenceMailExists.
    /// </summary>
    public static void QueueBenevolence(MimeMessage? message)
    {
        if (message == null || IsQueuedCopy(message))
        {
            return;
        }

        var subject = message.Subject ?? string.Empty;
        if (!subject.Contains("[LorleVel Benevolence]", StringComparison.Ordinal))
        {
            return;
        }

        var identity = FormsMessageLedger.Identity(message.MessageId, message.Date, message.Subject);
        if (PrineZoDatabase.Instance.BenevolenceMailExists(identity))
        {
            return;
        }

        var body = message.TextBody ?? message.HtmlBody ?? string.Empty;
        // Parsing yields the draft and any request id stamped into the mail.
        if (!BenevolenceRules.TryParseMail(body, out var draft, out var savedId))
        {
            return;
        }

        // If the stamped id names an existing request, the mail key is recorded against that
        // request so the mail is recognized next time, and no new request is inserted.
        if (savedId > 0 && PrineZoDatabase.Instance.BenevolenceRequestExists(savedId))
        {
            PrineZoDatabase.Instance.RememberBenevolenceMail(savedId, identity);
            return;
        }

        draft.Source = "website";
        // The administrator is notified only when the insert returns a positive id.
        var requestId = PrineZoDatabase.Instance.InsertBenevolenceRequest(draft, identity, null);
        if (requestId > 0)
        {
            BenevolenceDecision.NotifyAdministrator(BenevolenceRules.Summary(draft));
        }
    }

    public static void QueueVbs(MimeMessage? message)
    {
        // The VBS registration tag is required and the volunteer tag is rejected. The alreadySaved
        // lambda ignores its first argument and checks only that the id is positive and exists.
        QueueTagged(message, "[LorleVel VBS]", "[LorleVel VBS Volunteer]",
            ParseVbsRegistration,
            InsertVbsFromMail,
            id => VbsRules.QueueIdentity(id),
            (identity, savedId) => savedId > 0 && PrineZoDatabase.Instance.VbsRegistrationExists(savedId),
            (savedId, identity) => PrineZoDatabase.Instance.RememberVbsMail(savedId, identity),
            identity => PrineZoDatabase.Instance.VbsMailExists(identity),
            draft => VbsRules.Summary(draft, "VBS"));
    }

    /// <summary>
    /// A wrapper that matches the TryRegistration delegate so it can be passed to QueueTagged.
    /// </summary>
    private static bool ParseVbsRegistration(string body, out VbsRegistrationDraft draft, out int savedId)
    {
        return VbsRules.TryParseMail(body, out draft, out savedId);
    }

    /// <summary>
    /// Marks the draft as a pending website registration before saving, and returns the new id,
    /// where non-positive means failure.
    /// </summary>
    private static int InsertVbsFromMail(VbsRegistrationDraft draft, string identity)
    {
        draft.Source = "website";
        draft.Status = "Pending";
        return PrineZoDatabase.Instance.InsertVbsRegistration(draft, identity);
    }

    /// <summary>A volunteer who signed up through the public VBS volunteer form.</summary>
    public static void QueueVbsVolunteer(MimeMessage? message)
    {
        if (message == null || IsQueuedCopy(message))
        {
            return;
        }

        var subject = message.Subject ?? string.Empty;
        if (!subject.Contains("[LorleVel VBS Volunteer]", StringComparison.Ordinal))
        {
            return;
        }

        // Deduplicated through the VBS volunteer mail ledger, not the inbox status.
        var identity = FormsMessageLedger.Identity(message.MessageId, message.Date, message.Subject);
        if (PrineZoDatabase.Instance.VbsVolunteerMailExists(identity))
        {
            return;
        }

        var body = message.TextBody ?? message.HtmlBody ?? string.Empty;
        if (!VbsRules.TryParseVolunteerMail(body, out var draft, out var savedId))
        {
            return;
        }

        // An id stamped into the mail is used as is. Otherwise the volunteer is inserted, a failed
        // insert stops processing, and a notice is attempted only for the new volunteer, with its
        // result discarded.
        var volunteerId = savedId;
        if (volunteerId <= 0)
        {
            volunteerId = PrineZoDatabase.Instance.InsertVbsVolunteer(draft, identity);
            if (volunteerId <= 0)
            {
                return;
            }

            FormArrivalNotice.TrySend("VBS volunteer", draft.Name);
        }

        // volunteerId is always positive at this point, so only ServeDate decides whether the
        // assignment is made.
        if (draft.ServeDate.HasValue && volunteerId > 0)
        {
            PrineZoDatabase.Instance.AssignVbsVolunteer(draft.EventId, volunteerId, draft.ServeDate.Value, draft.RoleCode);
        }

        // Also leave it in the study inbox for the record, whatever happens with the assignment.
        PrineZoDatabase.Instance.InsertWebsiteForm(new WebsiteFormQueueItem
        {
            Kind = "VBS volunteer",
            Subject = message.Subject ?? string.Empty,
            Title = draft.Name,
            Body = body,
            SubmitterName = draft.Name,
            SubmitterEmail = draft.Email,
            NoticeSent = true,
        }, VbsRules.VolunteerQueueIdentity(volunteerId));
    }

    /// <summary>
    /// A custom delegate is needed because Func cannot declare out parameters.
    /// </summary>
    private delegate bool TryRegistration(string body, out VbsRegistrationDraft draft, out int savedId);

    /// <summary>
    /// Returns the saved id; the caller treats a value of zero or below as failure.
    /// </summary>
    private delegate int InsertRegistration(VbsRegistrationDraft draft, string identity);

    /// <summary>
    /// Shared intake for the public registration forms.
    /// </summary>
    /// <param name="subjectTag">Subject marker the form puts on its mail.</param>
    /// <param name="notTag">Subject fragment that means a different form that must not be taken.</param>
    /// <param name="parse">Reads the registration out of the message.</param>
    /// <param name="insert">Saves it as pending.</param>
    /// <param name="queueIdentity">Ledger key the study inbox item is stored under.</param>
    /// <param name="alreadySaved">Whether a registration id already exists.</param>
    /// <param name="remember">Records that this id's mail has been taken.</param>
    /// <param name="mailExists">Whether this mail has already been taken.</param>
    /// <param name="summary">Line shown in the arrival notice.</param>
    private static void QueueTagged(MimeMessage? message,
        string subjectTag,
        string notTag,
        TryRegistration parse,
        InsertRegistration insert,
        Func<int, string> queueIdentity,
        Func<string, int, bool> alreadySaved,
        Action<int, string> remember,
        Func<string, bool> mailExists,
        Func<VbsRegistrationDraft, string> summary)
    {
        if (message == null || IsQueuedCopy(message))
        {
            return;
        }

        var subject = message.Subject ?? string.Empty;
        // The subject must contain subjectTag and must not contain notTag; both checks are
        // ordinal.
        if (!subject.Contains(subjectTag, StringComparison.Ordinal) || subject.Contains(notTag, StringComparison.Ordinal))
        {
            return;
        }

        var identity = FormsMessageLedger.Identity(message.MessageId, message.Date, message.Subject);
        // This mail-level check runs before parsing, so a mail already taken is not parsed again.
        if (mailExists(identity))
        {
            return;
        }

        var body = message.TextBody ?? message.HtmlBody ?? string.Empty;
        if (!parse(body, out var draft, out var savedId))
        {
            return;
        }

        // For an existing registration, the mail is recorded against it and an inbox item with the
        // raw body is keyed by that id. NoticeSent is true and no insert or notice happens.
        if (alreadySaved(body, savedId))
        {
            remember(savedId, identity);
            PrineZoDatabase.Instance.InsertWebsiteForm(new WebsiteFormQueueItem
            {
                Kind = "VBS",
                Subject = subject,
                Title = draft.ParentName,
                Body = body,
                SubmitterName = draft.ParentName,
                SubmitterEmail = draft.ParentEmail,
                NoticeSent = true,
            }, queueIdentity(savedId));
            return;
        }

        draft.Source = "website";
        // A non-positive id stops processing without an inbox item or a notice.
        var id = insert(draft, identity);
        if (id <= 0)
        {
            return;
        }

        // The item body is rebuilt by VbsRules.MailBody with the new id, and the item is keyed by
        // that same id.
        var noticeSent = FormArrivalNotice.TrySend("VBS registration", summary(draft));
        PrineZoDatabase.Instance.InsertWebsiteForm(new WebsiteFormQueueItem
        {
            Kind = "VBS",
            Subject = subject,
            Title = draft.ParentName,
            Body = VbsRules.MailBody(draft, id),
            SubmitterName = draft.ParentName,
            SubmitterEmail = draft.ParentEmail,
            NoticeSent = noticeSent,
        }, queueIdentity(id));
    }
}
