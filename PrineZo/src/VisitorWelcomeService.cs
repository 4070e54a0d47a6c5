/*
 * Records a new visitor's consent, enrolls them in a welcome series of up to four steps per
 * channel, and sends those steps as they come due. Capture saves consent, opens or reopens one
 * enrollment per channel keyed by a normalized email or phone, closes text or email series the
 * visitor declined, and may alert staff. SendDue runs later on a schedule: for each due enrollment
 * it rechecks consent and contact data, skips disabled steps, sends, and hands the outcome to
 * Finish, which logs the attempt and sets the next step and date or ends the series. Every change
 * is written back through UpdateVisitorWelcomeEnrollment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PrineZo.Database;
using PrineZo.Security;

namespace PrineZo
{
    /// <summary>
    /// Records new-visitor consent and sends the tenant welcome series. The only automated sends are the
    /// welcome emails/texts and the staff notice; there is never an automated call.
    /// </summary>
    public static class VisitorWelcomeService
    {
        /// <summary>Records consent for the email/text asked about and makes any follow-up the tenant chose.</summary>
        public static void Capture(int personId, string? email, string? phone, DateTime visit,
            bool emailOptIn, bool textOptIn, bool callOptIn, string source, DateTime now)
        {
            // A non-positive id records nothing at all, so no consent, enrollment or staff notice
            // exists for such a caller.
            if (personId <= 0) return;
            // All three consents are saved before any enrollment work, so SendOne later reads the
            // same answers the visitor just gave.
            PrineZoDatabase.Instance.SaveVisitorConsent(personId, "email", emailOptIn, source, now);
            PrineZoDatabase.Instance.SaveVisitorConsent(personId, "sms", textOptIn, source, now);
            PrineZoDatabase.Instance.SaveVisitorConsent(personId, "call", callOptIn, source, now);

            bool isMember = IsMember(personId);
            // Texting needs both checks: the number must look textable and the person's stored
            // cell phone must be marked textable.
            bool canText = PhoneNumbers.Examine(phone).Textable && PeopleDatabase.Instance.CellPhoneIsTextable(personId);

            VisitorWelcomeSettings s = PrineZoDatabase.Instance.ReadVisitorWelcomeSettings();
            // The policy chooses the channels from the tenant's channel mode, which contact data
            // exists, the opt-ins and membership; each channel it returns gets one enrollment.
            foreach (string channel in VisitorWelcomePolicy.ChannelsToEnroll(
                         s.ChannelMode,
                         VisitorWelcomePolicy.EmailKey(email).Length > 0,
                         VisitorWelcomePolicy.PhoneKey(phone).Length > 0 && canText,
                         emailOptIn,
                         textOptIn,
                         isMember))
            {
                // Any channel other than "sms" is keyed by the email, so the key matches the one
                // FindVisitorWelcomeEnrollment searches on.
                string contactKey = channel == "sms"
                    ? VisitorWelcomePolicy.PhoneKey(phone)
                    : VisitorWelcomePolicy.EmailKey(email);
                OpenEnrollment(personId, channel, contactKey, visit, source, now);
            }
            // A declined channel closes any running series for that email or phone with the reason
            // "no_consent", which OpenEnrollment will reopen if consent is given later.
            if (!emailOptIn) PrineZoDatabase.Instance.StopVisitorWelcomeByEmail(email, "no_consent");
            if (!textOptIn)
            {
                string phoneKey = VisitorWelcomePolicy.PhoneKey(phone);
                if (phoneKey.Length > 0) StopPhone(phoneKey);
            }

            // A positive return is the id of a follow-up record to announce; zero or less means
            // there is nothing new to tell staff.
            int followUp = PrineZoDatabase.Instance.OpenVisitorFollowUp(personId, source, s.RepeatFollowUp, now);
            if (followUp > 0)
                NotifyStaff(personId, followUp, now);
        }

        /// <summary>Sends every welcome step whose turn has come.</summary>
        public static void SendDue(DateTime now)
        {
            // Settings and step templates are read once per run and shared by every enrollment
            // sent in that run.
            VisitorWelcomeSettings settings = PrineZoDatabase.Instance.ReadVisitorWelcomeSettings();
            // The language comes from the current UI culture, so one run sends every visitor the
            // same language.
            string language = VisitorWelcomeCopy.LanguageCode(System.Globalization.CultureInfo.CurrentUICulture.Name);
            List<VisitorWelcomeTemplate> steps = PrineZoDatabase.Instance.ReadVisitorWelcomeSteps(language);
            foreach (VisitorWelcomeEnrollment enrollment in PrineZoDatabase.Instance.ListDueVisitorWelcomeEnrollments(now))
            {
                // Each enrollment gets its own try, so one failed send is logged and the rest of
                // the due list still goes out.
                try { SendOne(enrollment, settings, steps, language, now); }
                catch (Exception ex) { SimpleFileLogger.LogError("A visitor welcome message did not send.", ex); }
            }
        }

        /// <summary>Sends one step now to an address the staff member named, so they can read what it will look like.</summary>
        public static async Task<VisitorWelcomeSendOutcome> SendTestAsync(
            VisitorWelcomeTemplate? template, VisitorWelcomeFields fields, string? email, string? phone)
        {
            // With no template the test goes by email; only a channel of "sms", in any case, takes
            // the text path.
            string channel = template?.Channel ?? "email";
            string body = VisitorWelcomeMerge.Apply(template?.Body, fields);
            if (string.Equals(channel, "sms", StringComparison.OrdinalIgnoreCase))
            {
                // Text tests get no footer and no subject; the body is sent as merged.
                VisitorWelcomeSendOutcome outcome = VisitorWelcomeTransport.SendSms(phone ?? string.Empty, body);
                // Test sends are logged with status "test" and the staff member's own person id (0
                // when nobody is signed in), not a visitor's.
                PrineZoDatabase.Instance.InsertVisitorWelcomeSend(new VisitorWelcomeSendRow
                {
                    PersonId = UserContext.Current?.PersonId ?? 0,
                    Channel = "sms",
                    StepNumber = template?.StepNumber ?? 1,
                    TemplateVersion = template?.TemplateVersion ?? 1,
                    RenderedBody = body,
                    Recipient = phone ?? string.Empty,
                    Status = "test",
                    SentAt = DateTime.Now,
                    ProviderId = outcome.ProviderId,
                    Detail = outcome.Accepted ? string.Empty : outcome.Detail,
                });
                return outcome;
            }
            VisitorWelcomeSettings settings = PrineZoDatabase.Instance.ReadVisitorWelcomeSettings();
            // Email tests carry the same footer the real series appends in SendOne, so the preview
            // matches what visitors receive.
            string full = body + "\n\n" + VisitorWelcomeCopy.EmailFooter(settings, fields.ChurchName);
            string subject = VisitorWelcomeMerge.Apply(template?.Subject, fields);
            VisitorWelcomeSendOutcome result = await VisitorWelcomeTransport.SendEmailAsync(email ?? string.Empty, subject, full);
            PrineZoDatabase.Instance.InsertVisitorWelcomeSend(new VisitorWelcomeSendRow
            {
                PersonId = UserContext.Current?.PersonId ?? 0,
                Channel = "email",
                StepNumber = template?.StepNumber ?? 1,
                TemplateVersion = template?.TemplateVersion ?? 1,
                RenderedSubject = subject,
                RenderedBody = full,
                Recipient = email ?? string.Empty,
                Status = "test",
                SentAt = DateTime.Now,
                ProviderId = result.ProviderId,
                Detail = result.Accepted ? string.Empty : result.Detail,
            });
            return result;
        }

        /// <summary>The staff member's follow-up grants, read from the account rather than the screen, so nothing
        /// here can be done through a handler the screen forgot to hide.</summary>
        public static VisitorFollowUpGrants CurrentFollowUpGrants()
        {
            // With no signed-in user every grant is refused.
            CurrentUser? user = UserContext.Current;
            if (user is null) return VisitorFollowUpGrants.None;
            // Each module permission becomes a key with its update flag, which
            // VisitorFollowUpGrants.Resolve combines with the admin flag and role name.
            var grants = new List<KeyValuePair<string, bool>>();
            foreach (PrineZo.ViewModels.UserManagerViewModel.ModulePermissionItem item in user.ModuleUpdatePermissions)
                grants.Add(new KeyValuePair<string, bool>(item.ModuleKey, item.CanUpdate));
            return VisitorFollowUpGrants.Resolve(grants, user.IsAdmin, user.RoleName);
        }

        /// <summary>True when the staff member may open people's details on the follow-up queue.</summary>
        public static bool CurrentUserCanViewFollowUp() => VisitorFollowUpAccess.CanView(CurrentFollowUpGrants());

        /// <summary>True when the staff member may do <paramref name="source"/>'s chore (calls, notes).</summary>
        public static bool CurrentUserCanActOnFollowUp(string source) => VisitorFollowUpAccess.CanAct(CurrentFollowUpGrants(), source);

        /// <summary>True when the staff member may read and write care notes.</summary>
        public static bool CurrentUserCanEditCareNotes() => VisitorFollowUpAccess.CanCareNotes(CurrentFollowUpGrants());

        private static void OpenEnrollment(int personId, string channel, string contactKey, DateTime visit, string source, DateTime now)
        {
            // An empty key means no usable address, so no enrollment is made.
            if (contactKey.Length == 0) return;
            VisitorWelcomeEnrollment? existing = PrineZoDatabase.Instance.FindVisitorWelcomeEnrollment(channel, contactKey);
            if (existing is not null)
            {
                // Statuses the policy blocks are never reopened or changed here.
                if (VisitorWelcomePolicy.BlocksReenroll(existing.Status)) return;
                // Only series stopped for missing consent or missing contact data are revived;
                // series stopped for other reasons stay stopped.
                if (existing.Status == "stopped"
                    && (existing.StopReason == "no_consent" || existing.StopReason == "no_email" || existing.StopReason == "no_phone"))
                {
                    existing.Status = "active";
                    existing.StopReason = string.Empty;
                    // A revived series keeps a future send date but never a past one; a missing or
                    // overdue date becomes now, so the next SendDue picks it up.
                    if (!existing.NextSendAt.HasValue || existing.NextSendAt.Value < now) existing.NextSendAt = now;
                    PrineZoDatabase.Instance.UpdateVisitorWelcomeEnrollment(existing);
                }
                // An existing enrollment in any other state is left untouched, so a repeat visit
                // does not restart a running series.
                return;
            }
            // New enrollments always start at step 1 using the built-in timing for step 1, not a
            // tenant template's timing.
            VisitorWelcomeStepTiming timing = VisitorWelcomeSchedule.DefaultFor(1);
            PrineZoDatabase.Instance.InsertVisitorWelcomeEnrollment(new VisitorWelcomeEnrollment
            {
                PersonId = personId,
                Channel = channel,
                ContactKey = contactKey,
                Status = "active",
                NextStep = 1,
                NextSendAt = VisitorWelcomeSchedule.DueAt(visit, null, now, timing),
                VisitAt = visit,
                EnrolledAt = now,
                Source = source,
            });
        }

        private static void SendOne(VisitorWelcomeEnrollment enrollment, VisitorWelcomeSettings settings, List<VisitorWelcomeTemplate> steps, string language, DateTime now)
        {
            // Anything other than "sms" is treated as email, matching how Capture chooses contact
            // keys.
            bool isEmail = !string.Equals(enrollment.Channel, "sms", StringComparison.OrdinalIgnoreCase);
            // When the channel is switched off the enrollment is not saved, so it stays due and is
            // retried on each run until the channel is on again.
            if (isEmail && !settings.EmailEnabled) return;
            if (!isEmail && !settings.SmsEnabled) return;

            PeopleDatabase.Person person = PeopleDatabase.Instance.GetPersonById(enrollment.PersonId);
            bool isMember = IsMember(enrollment.PersonId);
            List<VisitorConsentRow> consent = PrineZoDatabase.Instance.ReadVisitorConsent(enrollment.PersonId);
            // Consent and contact data are checked again at send time, so a visitor who withdrew
            // consent or lost an address after enrolling gets nothing further.
            string stop = VisitorWelcomePolicy.StopReason(enrollment.Channel,
                VisitorWelcomePolicy.EmailKey(person.Email).Length > 0,
                VisitorWelcomePolicy.PhoneKey(person.CellPhone).Length > 0,
                OptedIn(consent, "email"), OptedIn(consent, "sms"), isMember, false);
            if (stop != null)
            {
                enrollment.Status = "stopped";
                enrollment.StopReason = stop;
                enrollment.NextSendAt = null;
                PrineZoDatabase.Instance.UpdateVisitorWelcomeEnrollment(enrollment);
                return;
            }

            // Steps that are switched off are skipped without being sent; the next step's date is then worked out again.
            bool skipped = false;
            // Example: NextStep is 2 and steps 2 and 3 are off; two "skipped" rows are logged and
            // NextStep becomes 4. Step 4 is the last step.
            while (enrollment.NextStep <= 4)
            {
                VisitorWelcomeTemplate candidate = StepOrBuiltIn(steps, enrollment.Channel, enrollment.NextStep, language);
                if (candidate.Timing.Enabled) break;
                Log(enrollment, candidate, string.Empty, string.Empty, "skipped", string.Empty, "This step is off.", now);
                enrollment.NextStep++;
                skipped = true;
            }
            // All remaining steps being off ends the series as completed rather than stopped.
            if (enrollment.NextStep > 4)
            {
                enrollment.Status = "completed";
                enrollment.NextSendAt = null;
                PrineZoDatabase.Instance.UpdateVisitorWelcomeEnrollment(enrollment);
                return;
            }

            VisitorWelcomeTemplate current = StepOrBuiltIn(steps, enrollment.Channel, enrollment.NextStep, language);
            // After a skip, the stored date belonged to a step that will not be sent, so the date
            // is worked out again from the visit, last send and enrollment times with the new
            // step's timing.
            if (skipped)
                enrollment.NextSendAt = VisitorWelcomeSchedule.DueAt(enrollment.VisitAt, enrollment.LastSentAt, enrollment.EnrolledAt, current.Timing);
            DateTime due = enrollment.NextSendAt ?? now;
            // A step that is not yet due is still saved, so the skipped steps and the new date
            // persist.
            if (due > now)
            {
                PrineZoDatabase.Instance.UpdateVisitorWelcomeEnrollment(enrollment);
                return;
            }

            VisitorWelcomeFields fields = FieldsFor(person, enrollment.VisitAt, settings);
            string body = VisitorWelcomeMerge.Apply(current.Body, fields);
            string subject = VisitorWelcomeMerge.Apply(current.Subject, fields);
            if (isEmail)
            {
                body += "\n\n" + VisitorWelcomeCopy.EmailFooter(settings, fields.ChurchName);
                // Blank name parts are dropped, so a person with only a first name gets "Ann"
                // rather than "Ann ".
                string fullName = string.Join(" ", new[] { person.FirstName, person.LastName }.Where(part => !string.IsNullOrWhiteSpace(part)));
                // The send is awaited synchronously here because SendDue and SendOne are not
                // asynchronous.
                VisitorWelcomeSendOutcome result = VisitorWelcomeTransport.SendEmailAsync(
                    person.Email, subject, body,
                    personId: enrollment.PersonId > 0 ? enrollment.PersonId : (int?)null, displayName: fullName,
                    externalRef: "step-" + enrollment.NextStep.ToString(System.Globalization.CultureInfo.InvariantCulture))
                    .GetAwaiter().GetResult();
                Finish(enrollment, current, person.Email, subject, body, result, steps, language, now);
                return;
            }
            VisitorWelcomeSendOutcome sms = VisitorWelcomeTransport.SendSms(person.CellPhone, body, enrollment.PersonId);
            // When the provider reports an opt-out, consent for texts is saved as withdrawn with
            // source "twilio_stop", so a later Capture or StopReason check sees it.
            if (sms.OptedOut) PrineZoDatabase.Instance.SaveVisitorConsent(enrollment.PersonId, "sms", false, "twilio_stop", now);
            Finish(enrollment, current, person.CellPhone, string.Empty, body, sms, steps, language, now);
        }

        private static void Finish(VisitorWelcomeEnrollment enrollment, VisitorWelcomeTemplate current,
            string recipient, string? subject, string body, VisitorWelcomeSendOutcome result,
            List<VisitorWelcomeTemplate> steps, string language, DateTime now)
        {
            // A wrong number is a dead end, not a temporary failure to retry: uncounted, it is tried once an hour for the rest of the series.
            if (!result.Accepted && result.NotTextable)
            {
                // The step is logged as "skipped", not "failed", and FailCount is not raised.
                Log(enrollment, current, subject, body, "skipped", result.ProviderId, result.Detail, now);
                enrollment.Status = "stopped";
                enrollment.StopReason = result.OptedOut ? "opted_out" : "not_textable";
                enrollment.NextSendAt = null;
                PrineZoDatabase.Instance.UpdateVisitorWelcomeEnrollment(enrollment);
                return;
            }
            if (!result.Accepted)
            {
                Log(enrollment, current, subject, body, "failed", result.ProviderId, result.Detail, now);
                if (result.OptedOut) // never retry a message that was kept from going — that is the whole point of the opt-out
                {
                    enrollment.Status = "stopped";
                    enrollment.StopReason = "opted_out";
                    enrollment.NextSendAt = null;
                }
                else
                {
                    // Example: the first and second failures each retry one hour later; the third
                    // consecutive failure stops the series with "send_failed".
                    enrollment.FailCount++;
                    if (enrollment.FailCount >= 3)
                    {
                        enrollment.Status = "stopped";
                        enrollment.StopReason = "send_failed";
                        enrollment.NextSendAt = null;
                    }
                    else
                    {
                        enrollment.NextSendAt = now.AddHours(1);
                    }
                }
                PrineZoDatabase.Instance.UpdateVisitorWelcomeEnrollment(enrollment);
                return;
            }
            Log(enrollment, current, subject, body, "sent", result.ProviderId, string.Empty, now);
            enrollment.LastSentAt = now;
            // A success clears the failure count, so the three-failure limit applies to
            // consecutive failures on one step.
            enrollment.FailCount = 0;
            enrollment.NextStep++;
            if (enrollment.NextStep > 4)
            {
                enrollment.Status = "completed";
                enrollment.NextSendAt = null;
            }
            else
            {
                VisitorWelcomeTemplate next = StepOrBuiltIn(steps, enrollment.Channel, enrollment.NextStep, language);
                // The next step's date is measured with this send as the last-sent time, together
                // with the visit and enrollment times.
                enrollment.NextSendAt = VisitorWelcomeSchedule.DueAt(enrollment.VisitAt, now, enrollment.EnrolledAt, next.Timing);
            }
            PrineZoDatabase.Instance.UpdateVisitorWelcomeEnrollment(enrollment);
        }

        /// <summary>
        /// Every attempt, skip and failure produces one row; the recipient recorded is the
        /// enrollment's contact key.
        /// </summary>
        private static void Log(VisitorWelcomeEnrollment enrollment, VisitorWelcomeTemplate template, string? subject, string? body, string status, string? providerId, string? detail, DateTime now)
            => PrineZoDatabase.Instance.InsertVisitorWelcomeSend(new VisitorWelcomeSendRow
            {
                EnrollmentId = enrollment.EnrollmentId,
                PersonId = enrollment.PersonId,
                Channel = enrollment.Channel,
                StepNumber = template.StepNumber,
                TemplateVersion = template.TemplateVersion,
                RenderedSubject = subject,
                RenderedBody = body,
                Recipient = enrollment.ContactKey,
                Status = status,
                SentAt = now,
                ProviderId = providerId,
                Detail = detail,
            });

        private static VisitorWelcomeFields FieldsFor(PeopleDatabase.Person person, DateTime visit, VisitorWelcomeSettings settings)
        {
            string church = ChurchTenantService.Instance.DisplayName;
            return new VisitorWelcomeFields
            {
                FirstName = person.FirstName ?? string.Empty,
                LastName = person.LastName ?? string.Empty,
                VisitDate = visit.ToString("D", System.Globalization.CultureInfo.CurrentUICulture),
                ChurchName = church,
                ServiceTimes = settings.ServiceTimes,
                WebsiteUrl = ChurchTenantService.Instance.PreferredWebsiteUrl,
                StaffName = settings.StaffName,
            };
        }

        private static VisitorWelcomeTemplate StepOrBuiltIn(List<VisitorWelcomeTemplate> steps, string channel, int step, string language)
        {
            // A stored template for this step and channel (channel matched ignoring case) wins
            // over the built-in text.
            VisitorWelcomeTemplate? loaded = steps.Find(item => item.StepNumber == step && string.Equals(item.Channel, channel, StringComparison.OrdinalIgnoreCase));
            if (loaded is not null) return loaded;
            VisitorWelcomeDefaultText t = VisitorWelcomeCopy.TextFor(channel, step, language);
            // Built-in steps use the default timing for their step number and version 1, so log
            // rows can tell them apart from edited templates only by other fields.
            return new VisitorWelcomeTemplate
            {
                Channel = channel,
                StepNumber = step,
                Timing = VisitorWelcomeSchedule.DefaultFor(step),
                Subject = t.Subject,
                Body = t.Body,
                TemplateVersion = 1,
            };
        }

        private static bool OptedIn(List<VisitorConsentRow> rows, string channel)
        {
            // The first row for the channel decides; a channel with no row counts as not opted in.
            foreach (VisitorConsentRow row in rows)
                if (string.Equals(row.Channel, channel, StringComparison.OrdinalIgnoreCase)) return row.OptedIn;
            return false;
        }

        private static bool IsMember(int personId)
        {
            try
            {
                // The full active-member list is fetched on every call, once per enrollment during
                // SendDue.
                HashSet<int>? ids = ChurchMembers.Instance.ListActivePersonIds();
                return ids is not null && ids.Contains(personId);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Church membership could not be checked for the welcome series.", ex);
                // When membership cannot be read the person is treated as a non-member, and the
                // error is logged.
                return false;
            }
        }

        private static void StopPhone(string phoneKey)
        {
            VisitorWelcomeEnrollment? e = PrineZoDatabase.Instance.FindVisitorWelcomeEnrollment("sms", phoneKey);
            // An enrollment that is already stopped keeps its original stop reason instead of
            // being overwritten with "no_consent".
            if (e is null || VisitorWelcomePolicy.BlocksReenroll(e.Status) || e.Status == "stopped") return;
            e.Status = "stopped";
            e.StopReason = "no_consent";
            e.NextSendAt = null;
            PrineZoDatabase.Instance.UpdateVisitorWelcomeEnrollment(e);
        }

        private static void NotifyStaff(int personId, int followUpId, DateTime now)
        {
            PeopleDatabase.Person person = PeopleDatabase.Instance.GetPersonById(personId);
            List<VisitorConsentRow> consent = PrineZoDatabase.Instance.ReadVisitorConsent(personId);
            // Staff are told whether calling is allowed; the notice itself never places a call.
            bool callOk = OptedIn(consent, "call");
            string name = ((person.FirstName ?? string.Empty) + " " + (person.LastName ?? string.Empty)).Trim();
            string callLine = callOk
                ? "OK to call: yes. Phone: " + (person.CellPhone ?? string.Empty)
                : "OK to call: no. Do not call unless the visitor asks. Phone on file: " + (person.CellPhone ?? string.Empty);
            string body = "A new visitor was registered: " + name + ".\nEmail: " + (person.Email ?? string.Empty)
                + "\n" + callLine + "\n\nOpen People and press Visitor follow-up. There is no automated phone call.";
            var recipients = new List<string>();
            foreach (VisitorFollowUpRecipient r in PrineZoDatabase.Instance.ListVisitorFollowUpRecipients())
                if (!string.IsNullOrWhiteSpace(r.Email)) recipients.Add(r.Email.Trim());
            // With no follow-up recipients configured, the tenant's Brevo sender address receives
            // the notice instead.
            if (recipients.Count == 0)
            {
                string from = ChurchTenantService.Instance.BrevoFromEmail;
                if (!string.IsNullOrWhiteSpace(from)) recipients.Add(from.Trim());
            }
            // With nobody to tell, the follow-up stays unmarked.
            if (recipients.Count == 0) return;

            try
            {
                bool anyAccepted = false;
                foreach (string to in recipients)
                {
                    // Notices are sent without tracking, so the unsubscribe list is not applied to
                    // staff.
                    VisitorWelcomeSendOutcome outcome = VisitorWelcomeTransport.SendEmailAsync(to, "New visitor: " + name, body, track: false)
                        .GetAwaiter().GetResult();
                    anyAccepted |= outcome.Accepted;
                }
                // One accepted send is enough to mark the follow-up notified; an exception
                // part-way through skips the remaining recipients and the mark, and is logged.
                if (anyAccepted)
                    PrineZoDatabase.Instance.MarkVisitorFollowUpNotified(followUpId, now);
            }
            catch (Exception ex) { SimpleFileLogger.LogError("The new-visitor notice did not send.", ex); }
        }
    }
}
