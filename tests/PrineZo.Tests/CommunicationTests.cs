/*
 * Tests the church communication features through the project's own classes: parsing mailed
 * notification requests, signing and checking poll and tracking tokens, counting text segments,
 * rewriting e-mail bodies, and storing polls, signups, contact requests and queued website forms.
 * Rule tests call static helpers with fixed inputs and check exact results. Storage tests open a
 * scratch database with MariaScratch.Use or LocalScratchDatabase and do all their work inside that
 * scope. Several tests change process-wide state (the outbox folder, the reachability probe, the
 * stored PIN, per-church settings files) and put it back in finally blocks. Window tests read
 * private controls through reflection to press buttons and read lists.
 */
using LorleVel.HostedDb;
using PrineZo.Polls;
using PrineZo.Signup;
using Xunit;

namespace PrineZo.Tests;

// Notifications, polls, signups, texts and e-mail tracking: the rules each job rests on, through
// the project's own classes.
public class CommunicationTests
{
    // --- Notifications: requests mailed to the forms mailbox ----------------------------------------

    [Fact]
    public void Notification_request_mail_yields_requestor_pin_groups_and_message()
    {
        // The input mixes \r\n and \n line ends, pads the requestor with spaces, puts the PIN on
        // the line after its label, and has a blank line after the message label and a --
        // signature line. The asserts show that each value comes from the lines after its label
        // and is trimmed at the ends.
        ParsedNotificationEmail parsed = NotificationEmailParser.Parse(
            "Requestor:\r\n Dana Brooks \r\nPin:\n4711\nGroups to send notifications to:\nPrayer Chain, Deacons\n[Choose groups]\n\nMessage Text:\n\nPlease pray for the Smith family.\n  Thank you.\n--\nSubmitted on Sunday\n");
        Assert.Equal("Dana Brooks", parsed.Requestor);
        Assert.Equal("4711", parsed.Pin);
        // Several groups on one line are split; the website's placeholder line is not a group.
        Assert.Equal(new[] { "Prayer Chain", "Deacons" }, parsed.Groups);
        // The message keeps its inner indentation and ends at the signature line.
        Assert.Equal("Please pray for the Smith family." + Environment.NewLine + "  Thank you.", parsed.MessageText);
    }

    [Fact]
    public void Notification_request_mail_without_fields_keeps_the_defaults()
    {
        // A label followed at once by the next label leaves the default, so a missing PIN can
        // never be read as the next label's text.
        ParsedNotificationEmail parsed = NotificationEmailParser.Parse("Requestor:\nPin:\nGroups to send notifications to:\n");
        // The two fields have different defaults: Unknown for the requestor and an empty string
        // for the PIN.
        Assert.Equal("Unknown", parsed.Requestor);
        Assert.Equal(string.Empty, parsed.Pin);
        // Whitespace-only input has no labels at all and still yields the default requestor.
        Assert.Equal("Unknown", NotificationEmailParser.Parse("   ").Requestor);
    }

    // --- Polls: the signed vote links ------------------------------------------------------------

    [Fact]
    public void Poll_vote_token_reads_back_only_under_the_key_it_was_signed_with()
    {
        // Sign takes the poll id, the person id and the key. TryRead returns both ids through out
        // parameters only when the signature checks under the key it is given.
        string token = EmailPollToken.Sign(7, 42, "site-key");
        Assert.True(EmailPollToken.TryRead(token, "site-key", out int poll, out int person));
        Assert.Equal(7, poll);
        Assert.Equal(42, person);

        // The same token checked under another key fails, so the key is part of the check. The
        // Replace below relies on the token beginning with the poll id and person id, each
        // followed by a dot.
        Assert.False(EmailPollToken.TryRead(token, "other-key", out _, out _));
        // Changing the person in the token breaks the signature.
        Assert.False(EmailPollToken.TryRead(token.Replace("7.42.", "7.43."), "site-key", out _, out _));
        // No token is made without a key or for a person not yet saved.
        Assert.Equal(string.Empty, EmailPollToken.Sign(7, 42, " "));
        // Person id 0 gets an empty string instead of a token, as a blank key does.
        Assert.Equal(string.Empty, EmailPollToken.Sign(7, 0, "site-key"));
    }

    // --- Signup pages -------------------------------------------------------------------------

    [Fact]
    public void Signup_page_mail_round_trips_and_rate_limit_counts_the_last_hour()
    {
        // MailBody writes the submission into a mail body and ParseMail reads it back. The round
        // trip must keep the page id and the address.
        var sent = new SignupSubmission { PageId = 3, ListKind = SignupPageRules.ListNewsletter, Name = "Ada Brooks", Email = "ada@example.org" };
        SignupSubmission read = SignupPageRules.ParseMail(SignupPageRules.MailBody(sent));
        Assert.NotNull(read);
        Assert.Equal(3, read.PageId);
        Assert.Equal("ada@example.org", read.Email);
        // Without an address there is nothing to apply.
        Assert.Null(SignupPageRules.ParseMail("Page: 3\nName: Ada\n"));

        // Slug trims the title, lowercases it, drops the exclamation mark, joins the words with
        // hyphens and appends the number it is given: "  Easter Brunch! " with 12 becomes
        // easter-brunch-12.
        Assert.Equal("easter-brunch-12", SignupPageRules.Slug("  Easter Brunch! ", 12));

        // TooMany measures the hits against the now it is passed, not against the clock, so a
        // fixed instant works.
        DateTime now = new DateTime(2026, 3, 1, 12, 0, 0);
        // Five hits at 0, 10, 20, 30 and 40 minutes before now all fall inside the last hour, and
        // five is too many. Keeping four of them and adding one two hours old and one five minutes
        // ahead leaves four that count, and four is allowed. The limit therefore sits at five.
        var hits = Enumerable.Range(0, 5).Select(i => now.AddMinutes(-10 * i)).ToList();
        Assert.True(SignupPageRules.TooMany(hits, now));
        // Hits older than the window, or stamped in the future, do not count.
        Assert.False(SignupPageRules.TooMany(hits.Take(4).Append(now.AddHours(-2)).Append(now.AddMinutes(5)), now));
    }

    // --- Texts: segment count shown before a text goes out ------------------------------------

    [Fact]
    public void Text_segments_follow_gsm7_and_ucs2_limits()
    {
        // 160 plain letters fill exactly one GSM-7 segment. One more letter, 161 in all, no longer
        // fits, so the text goes out as two parts.
        SmsSegmentCount plain = SmsSegmentCounter.Count(new string('a', 160));
        Assert.True(plain.Gsm7);
        Assert.Equal(1, plain.Segments);
        Assert.Equal(2, SmsSegmentCounter.Count(new string('a', 161)).Segments);
        // The euro sign takes two GSM-7 units.
        Assert.Equal(2, SmsSegmentCounter.Count("€").Units);
        // One character outside GSM-7 switches the whole text to UCS-2 with its 70 limit.
        SmsSegmentCount unicode = SmsSegmentCounter.Count(new string('a', 70) + "ä");
        // ä belongs to the GSM-7 alphabet, so this 71-character text stays GSM-7, as the assert
        // requires. The UCS-2 case is the emoji below.
        Assert.True(unicode.Gsm7);
        // The emoji is one character but two UTF-16 units. So 69 letters plus the emoji make 71
        // UCS-2 units, one over the 70 that a single UCS-2 segment holds, which gives two
        // segments.
        SmsSegmentCount emoji = SmsSegmentCounter.Count(new string('a', 69) + "😀");
        Assert.False(emoji.Gsm7);
        Assert.Equal(2, emoji.Segments);
    }

    // --- E-mail tracking: body rewriting and link tokens --------------------------------------

    [Fact]
    public void Own_tracking_wraps_web_links_adds_the_pixel_and_leaves_other_links()
    {
        // The body holds one https link and one mailto link, so the test can show which kind is
        // wrapped.
        string body = "<html><body><a href=\"https://church.example/events\">Events</a> <a href=\"mailto:office@church.example\">Mail</a></body></html>";
        // The arguments are the body, true for HTML input, the mode, the open-pixel address, and a
        // delegate that turns a destination into a click address. Then come three nulls in the
        // places where the plain-text test below passes the unsubscribe address, its label and its
        // link text, and finally a reply line. html reports whether the result is HTML.
        string result = EmailBodyInstrumenter.Apply(body, true, EmailTrackingMode.Own, "https://t.example/open?t=p",
            url => "https://t.example/email-track/click?u=" + Uri.EscapeDataString(url), null, null, null, "Reply to leave.", out bool html);
        Assert.True(html);
        // The delegate escapes the whole destination, so the click address carries it as one
        // encoded query value.
        Assert.Contains("https://t.example/email-track/click?u=https%3A%2F%2Fchurch.example%2Fevents", result);
        // The mailto link is still in the body as it was.
        Assert.Contains("mailto:office@church.example", result);
        // The open-pixel address is added to the HTML body.
        Assert.Contains("https://t.example/open?t=p", result);

        // Running it again does not wrap an already wrapped link a second time.
        string again = EmailBodyInstrumenter.Apply(result, true, EmailTrackingMode.Own, null,
            url => "https://t.example/email-track/click?u=" + Uri.EscapeDataString(url), null, null, null, string.Empty, out _);
        // If the click address had been wrapped again, the tracker's own address would appear
        // escaped inside a u= value. Its absence shows that a link already pointing at the tracker
        // is skipped. No pixel address is passed on this second run.
        Assert.DoesNotContain("u=https%3A%2F%2Ft.example%2Femail-track", again);
    }

    [Fact]
    public void Log_only_plain_text_gets_just_the_footer()
    {
        // Plain-text input in log-only mode. No pixel or click delegate is given, and the footer
        // is built from the label and the unsubscribe address.
        string result = EmailBodyInstrumenter.Apply("Hello", false, EmailTrackingMode.LogOnly, null, null,
            "https://t.example/unsubscribe?t=x", "To stop these emails:", "Unsubscribe", "Reply to leave.", out bool html);
        Assert.False(html);
        // The exact match shows the footer follows one blank line as label, space, address.
        // Neither the Unsubscribe link text nor the reply line appears in this plain-text result.
        Assert.Equal("Hello\n\nTo stop these emails: https://t.example/unsubscribe?t=x", result);
    }

    [Fact]
    public void Tracking_tokens_are_signed_per_secret_and_only_web_destinations_are_wrapped()
    {
        // ExpiresUnix is fixed, so every Sign call below sees identical claims.
        var claims = new EmailTrackClaims { SendPublicId = "s1", RecipientPublicId = "r1", Kind = "c", LinkPublicId = "l1", ExpiresUnix = 1900000000, Destination = "https://church.example" };
        string one = EmailTrackToken.Sign("secret-a", claims);
        // The same secret and claims give the same string, so signing has no random or time-based
        // part. A different secret gives a different string.
        Assert.Equal(one, EmailTrackToken.Sign("secret-a", claims));
        Assert.NotEqual(one, EmailTrackToken.Sign("secret-b", claims));
        // Neither the token nor the Base64Url output for these bytes may contain '+'. Standard
        // Base64 can emit that character, and in a query string it reads as a space.
        Assert.DoesNotContain("+", one + EmailTrackToken.Base64Url(new byte[] { 0xfb, 0xff, 0xfe }));

        // Only the absolute https address passes. A script URL, a mailto address and a path
        // without a host are all refused.
        Assert.True(EmailTrackToken.IsSafeDestination("https://church.example/page"));
        Assert.False(EmailTrackToken.IsSafeDestination("javascript:alert(1)"));
        Assert.False(EmailTrackToken.IsSafeDestination("mailto:a@b.c"));
        Assert.False(EmailTrackToken.IsSafeDestination("/relative"));
    }

    // --- Polls: votes, counts and who is asked ----------------------------------------------------

    private static EmailPollDefinition ChoicePoll(bool multiple, DateTime? closes = null) => new EmailPollDefinition
    {
        PollId = 5,
        Question = "Which Sunday for the picnic?",
        Kind = EmailPollKind.MultipleChoice,
        AllowMultiple = multiple,
        ClosesAtUtc = closes,
        Options = EmailPollRules.ChoiceOptions(new[] { "June 7", "June 14", "June 21" })
    };

    [Fact]
    public void Poll_votes_are_counted_per_choice_and_percent_is_of_people()
    {
        // Several choices are allowed here, so one person can tick more than one option and each
        // ticked option is counted.
        EmailPollDefinition poll = ChoicePoll(multiple: true);
        var votes = new Dictionary<int, EmailPollVote>();
        // ChoicePoll is built without a close time, so this instant cannot put the poll past its
        // close.
        DateTime now = new DateTime(2026, 5, 1, 12, 0, 0, DateTimeKind.Utc);
        // The keys come from ChoiceOptions instead of being written out, so the test does not
        // depend on how keys are formed.
        string first = poll.Options[0].Key, second = poll.Options[1].Key;

        // Person 1 sends the second key, then the first twice. The repeat is dropped and the keys
        // are stored in poll order, joined by '|'. Person 2 picks only the first option.
        Assert.Equal(EmailPollVoteOutcome.Recorded, EmailPollRules.ReplaceSelection(poll, votes, 1, new[] { second, first, first }, now));
        Assert.Equal(EmailPollVoteOutcome.Recorded, EmailPollRules.ReplaceSelection(poll, votes, 2, new[] { first }, now));
        // The poll's own order is stored, whatever order the boxes were ticked in.
        Assert.Equal(first + "|" + second, votes[1].OptionKey);

        // Counts gives one entry per option in poll order. The first option has both people (2),
        // the second only person 1 (1), and the third none (0).
        var counts = EmailPollRules.Counts(poll, votes.Values.ToList());
        Assert.Equal(2, counts[0].Count);
        Assert.Equal(1, counts[1].Count);
        Assert.Equal(0, counts[2].Count);
        // Percent divides by the number of voters, not by ticks: 2 of 2 people is 100 and 1 of 2
        // is 50. Totals can therefore pass 100 when several choices are allowed.
        Assert.Equal(100, EmailPollRules.Percent(counts[0].Count, votes.Count));
        Assert.Equal(50, EmailPollRules.Percent(counts[1].Count, votes.Count));

        // An unknown key refuses the whole selection and leaves the earlier answer in place.
        Assert.Equal(EmailPollVoteOutcome.BadOption, EmailPollRules.ReplaceSelection(poll, votes, 1, new[] { first, "nope" }, now));
        Assert.Equal(first + "|" + second, votes[1].OptionKey);
        // An empty selection takes the vote back.
        EmailPollRules.ReplaceSelection(poll, votes, 2, Array.Empty<string>(), now);
        // The entry is removed rather than kept empty, so votes.Count, the divisor passed to
        // Percent, drops by one.
        Assert.False(votes.ContainsKey(2));
    }

    [Fact]
    public void Poll_refuses_votes_once_closed_and_single_choice_takes_one_key()
    {
        DateTime closes = new DateTime(2026, 5, 1, 12, 0, 0, DateTimeKind.Utc);
        EmailPollDefinition single = ChoicePoll(multiple: false, closes);
        var votes = new Dictionary<int, EmailPollVote>();
        string key = single.Options[0].Key;
        // With a single-choice poll, a selection of two keys is refused as a bad option.
        Assert.Equal(EmailPollVoteOutcome.BadOption, EmailPollRules.ReplaceSelection(single, votes, 3, new[] { key, single.Options[1].Key }, closes.AddHours(-1)));
        // Record takes one key. The upper-cased key is still accepted, so key matching ignores
        // case.
        Assert.Equal(EmailPollVoteOutcome.Recorded, EmailPollRules.Record(single, votes, 3, key.ToUpperInvariant(), closes.AddHours(-1)));
        // The close instant itself is closed.
        Assert.Equal(EmailPollVoteOutcome.Closed, EmailPollRules.Record(single, votes, 4, key, closes));
        // Person id 0 is refused as a bad person while the poll is still open.
        Assert.Equal(EmailPollVoteOutcome.BadPerson, EmailPollRules.Record(single, votes, 0, key, closes.AddHours(-1)));

        // An open status evaluated at the close instant reads as closed, the same boundary Record
        // uses above.
        Assert.Equal(EmailPollRules.StatusClosed, EmailPollRules.Lifecycle(EmailPollRules.StatusOpen, null, closes, closes));
        // A status given as the literal text Closed and evaluated a day before the close time
        // comes back as draft.
        Assert.Equal(EmailPollRules.StatusDraft, EmailPollRules.Lifecycle("Closed", null, closes, closes.AddDays(-1)));
    }

    [Fact]
    public void Poll_mail_goes_only_to_opted_in_addresses_each_once()
    {
        // There are four candidates: person 1 twice with different addresses, person 2 opted out,
        // and person 3 with a malformed address.
        var candidates = new List<EmailPollPerson>
        {
            new EmailPollPerson { PersonId = 1, Name = "Ada", Email = "ada@example.org", EmailOptIn = true },
            new EmailPollPerson { PersonId = 1, Name = "Ada again", Email = "ada2@example.org", EmailOptIn = true },
            new EmailPollPerson { PersonId = 2, Name = "Ben", Email = "ben@example.org", EmailOptIn = false },
            new EmailPollPerson { PersonId = 3, Name = "Cy", Email = "not-an-address", EmailOptIn = true },
        };
        EmailPollAudienceResult result = EmailPollAudience.Select(EmailPollAudienceKind.AllMembers, false, candidates);
        // Only the first address of person 1 survives. The second entry for the same person is
        // dropped, and the opted-out person and the malformed address are left out.
        Assert.Equal(new[] { "ada@example.org" }, result.Recipients.Select(person => person.Email));
        // A newsletter poll cannot be mailed while no newsletter service is connected.
        Assert.True(EmailPollAudience.Select(EmailPollAudienceKind.Newsletter, false, candidates).NewsletterUnavailable);

        // Non-responders are the asked people without a vote.
        var waiting = EmailPollRules.NonResponders(candidates.Skip(1).ToList(), new[] { new EmailPollVote { PersonId = 1, OptionKey = "yes" } });
        // NonResponders looks only at votes, not at opt-in or address. Of the last three
        // candidates, person 1 has a vote, so persons 2 and 3 remain even though one opted out and
        // one has no usable address.
        Assert.Equal(new[] { 2, 3 }, waiting.Select(person => person.PersonId));

        // Each ballot link is signed for its own voter.
        EmailPollDefinition poll = ChoicePoll(multiple: false);
        // Links is given the site's REST address, yet each link starts at the site root with a
        // lorlevel_poll query.
        var links = EmailPollMail.Links("https://church.example/wp-json/lorlevel/v1/announcements", "site-key", poll, 42);
        // There is one link per option: the three choices of ChoicePoll give three links.
        Assert.Equal(3, links.Count);
        Assert.StartsWith("https://church.example/?lorlevel_poll=", links[0].Url);
        // Each link carries the escaped token for poll 5 and person 42, the same string Sign
        // returns for them.
        Assert.Contains(Uri.EscapeDataString(EmailPollToken.Sign(5, 42, "site-key")), links[0].Url);
        // Person id 0 gets no links, in line with Sign's empty token for that id.
        Assert.Empty(EmailPollMail.Links("https://church.example", "site-key", poll, 0));
    }

    // --- Website approval queue: what the reading pane marks -----------------------------------

    [Fact]
    public void Approval_queue_marks_links_in_a_flagged_request()
    {
        string text = "Please pray. Visit https://spam.example/win now.";
        // Highlights gets the text, the flags joined into one string, and a third string. With the
        // link flag set, one span starts at the link's first character.
        var spans = ApprovalQueueBody.Highlights(text, PrayerJunkFlags.Join(new[] { PrayerJunkFlags.Link }), "Please pray.");
        Assert.Contains(spans, span => span.Start == text.IndexOf("https://", StringComparison.Ordinal) && span.Length > 0);
        // An unflagged request has nothing marked.
        Assert.Empty(ApprovalQueueBody.Highlights(text, string.Empty, "Please pray."));
    }

    // --- Contact Us: requests stored, listed until reviewed ---------------------------------------

    [Fact]
    public void Contact_requests_are_stored_and_leave_the_unreviewed_list_once_reviewed()
    {
        // MariaScratch.Use opens a scratch database under this name for the block, and the
        // database calls inside the block run against it.
        using (MariaScratch.Use("r4_comm_contact"))
        {
            PrineZoDatabase db = PrineZoDatabase.Instance;
            // One request has an e-mail address but no phone, the other a phone but no address.
            // Both are stored and get positive ids.
            int first = db.AddContactRequest("Ada Brooks", "", "ada@example.org", "Prayer", "Please call me about baptism.");
            int second = db.AddContactRequest("Ben Ray", "555-0100", "", "Visit planning", "What time is Sunday school?");
            Assert.True(first > 0 && second > 0);

            // false lists only unreviewed requests. The names are sorted before comparing, so list
            // order does not matter.
            Assert.Equal(new[] { "Ada Brooks", "Ben Ray" }, db.GetContactRequests(false).Select(request => request.GuestName).OrderBy(name => name));
            // Marking takes the request id and a reviewer name and reports success.
            Assert.True(db.MarkContactRequestReviewed(first, "admin"));
            Assert.Equal("Ben Ray", Assert.Single(db.GetContactRequests(false)).GuestName);
            // true lists reviewed requests as well, so both come back.
            Assert.Equal(2, db.GetContactRequests(true).Count);
        }
    }

    // --- Email polls: saved with their choices, one vote a person, only open polls close -----------

    [Fact]
    public void Poll_is_saved_with_its_choices_and_keeps_one_vote_a_person()
    {
        using (MariaScratch.Use("r4_comm_polls"))
        {
            // EnsureTables creates the poll tables in the fresh database before anything is saved.
            EmailPollStore.EnsureTables();
            var options = EmailPollRules.ChoiceOptions(new[] { "June 7", "June 14" });
            // Id 0 saves a new poll, and Save returns the id it was given.
            int pollId = EmailPollStore.Save(0, "Which Sunday for the picnic?", EmailPollKind.MultipleChoice, false, null,
                EmailPollAudienceKind.AllMembers, 0, string.Empty, options);
            Assert.True(pollId > 0);

            EmailPollRecord record = EmailPollStore.Get(pollId);
            Assert.Equal("Which Sunday for the picnic?", record.Definition.Question);
            // The option labels come back in the order they were saved.
            Assert.Equal(new[] { "June 7", "June 14" }, record.Definition.Options.Select(option => option.Label));

            DateTime now = DateTime.UtcNow;
            // Two votes from person 7 on the same poll: the second replaces the first, so one row
            // with the later key remains.
            Assert.True(EmailPollStore.SaveLocalVote(pollId, 7, options[0].Key, now));
            Assert.True(EmailPollStore.SaveLocalVote(pollId, 7, options[1].Key, now));
            Assert.Equal(options[1].Key, Assert.Single(EmailPollStore.Votes(pollId)).OptionKey);

            // Only an open poll can be closed; a draft stays a draft.
            Assert.False(EmailPollStore.CloseNow(pollId));
            Assert.Equal(EmailPollRules.StatusDraft, EmailPollStore.Get(pollId).Status);
        }
    }

    // --- Website approval queue: a request waits until it is approved -----------------------------

    [Fact]
    public void Website_form_waits_in_the_queue_once_and_leaves_it_when_approved()
    {
        using (MariaScratch.Use("r4_comm_queue"))
        {
            PrineZoDatabase db = PrineZoDatabase.Instance;
            var item = new WebsiteFormQueueItem { Kind = "Notification", Subject = "Notification request", Title = "Dana Brooks", Body = "Please pray.", SubmitterName = "Dana Brooks" };
            // The second argument is the mail's message id. Inserting the same id again returns
            // the existing row's id instead of adding a row.
            int id = db.InsertWebsiteForm(item, "msg-1");
            Assert.True(id > 0);
            // The same mail read twice is queued once.
            Assert.Equal(id, db.InsertWebsiteForm(item, "msg-1"));
            Assert.Equal("Dana Brooks", Assert.Single(db.GetPendingWebsiteForms()).Title);

            // Once approved, the item leaves the pending list.
            Assert.True(db.SetWebsiteFormApproval(id, true, 1));
            Assert.Empty(db.GetPendingWebsiteForms());
        }
    }

    // --- Sending mail with no mail service here: refused with a reason, nothing sent --------------

    [Fact]
    public void Mail_send_without_a_mail_service_is_refused_with_a_reason()
    {
        // queueWhenOffline is false. The result must be refused and must carry a reason.
        BrevoSendResult refused = BrevoEmail.Instance.SendAsync("Hello", new List<string> { "ada@example.org" }, "Body", queueWhenOffline: false).GetAwaiter().GetResult();
        Assert.False(refused.Accepted);
        Assert.NotEqual(string.Empty, refused.Detail);
    }

    // --- Mail outbox: mail waits while Brevo can't be reached and goes out whole once it can --------

    [Fact]
    public void Outbox_keeps_mail_while_unreachable_sends_it_whole_online_and_drops_a_refused_one()
    {
        // A new temp folder per run keeps queued files from other runs out of the count.
        string folder = Path.Combine(Path.GetTempPath(), "prinezo-outbox-" + Guid.NewGuid().ToString("N"));
        // The probe lambda below captures online, so changing it changes what the next flush sees.
        bool online = false;
        var delivered = new List<QueuedMail>();
        // The delivery override captures answer too, so each flush gets whatever answer holds at
        // that moment.
        BrevoSendResult answer = new BrevoSendResult { Detail = "No Brevo API key is set, so the message was not sent." };
        MailOutbox.UseFolder(folder);
        // With automatic flushing off, mail leaves only when the test calls FlushAsync.
        MailOutbox.AutomaticFlush = false;
        InternetReachability.UseProbe(() => online);
        // The override replaces the real send: it records each mail it is given and returns
        // answer.
        MailOutbox.DeliverOverride = mail => { delivered.Add(mail); return Task.FromResult(answer); };
        try
        {
            // A mail with no recipients is not queued.
            Assert.False(MailOutbox.TryEnqueue(new QueuedMail { Subject = "No one" }));
            Assert.True(MailOutbox.TryEnqueue(new QueuedMail
            {
                Subject = "Bulletin",
                Recipients = new List<string> { "ada@example.org" },
                Body = "See attached.",
                Attachments = new List<BrevoAttachment> { new BrevoAttachment("bulletin.pdf", new byte[] { 1, 2, 3 }) },
            }));

            // Offline nothing is tried; with no Brevo key yet the mail waits for a later pass.
            MailOutbox.FlushAsync().GetAwaiter().GetResult();
            // While offline, the override is never called.
            Assert.Empty(delivered);
            online = true;
            MailOutbox.FlushAsync().GetAwaiter().GetResult();
            // Online, the mail is tried and answered with the missing-key detail. It stays queued,
            // so a refusal of that kind is kept for a later pass.
            Assert.Equal(1, MailOutbox.PendingCount());

            // Now the answer is accepted: the mail leaves the queue, and the delivered copy still
            // has its subject and its attachment bytes.
            answer = new BrevoSendResult { Accepted = true };
            MailOutbox.FlushAsync().GetAwaiter().GetResult();
            QueuedMail sent = delivered.Last();
            Assert.Equal("Bulletin", sent.Subject);
            Assert.Equal(new byte[] { 1, 2, 3 }, Assert.Single(sent.Attachments).Bytes);
            Assert.Equal(0, MailOutbox.PendingCount());

            // A mail Brevo answers and refuses is not kept: trying again would get the same answer.
            MailOutbox.TryEnqueue(new QueuedMail { Subject = "Refused", Recipients = new List<string> { "ben@example.org" } });
            answer = new BrevoSendResult { Detail = "Sender not verified." };
            MailOutbox.FlushAsync().GetAwaiter().GetResult();
            // A refusal with another reason is dropped rather than kept.
            Assert.Equal(0, MailOutbox.PendingCount());
        }
        finally
        {
            // These settings are static and shared with the rest of the run, so each is reset even
            // when an assert fails. The temp folder is removed last.
            MailOutbox.DeliverOverride = null;
            MailOutbox.AutomaticFlush = true;
            MailOutbox.UseFolder(null);
            InternetReachability.UseProbe(null);
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }
    }

    // --- Forms-mailbox listener: a notification request mail reaches the approval queue -------------

    [Fact]
    public void Mailed_notification_request_is_queued_once_with_its_pin_checked()
    {
        // The active notification PIN is read first so that the finally block can restore it.
        string savedPin = ChurchSecretStore.ReadActive(ChurchSecretStore.NotificationPin);
        using (MariaScratch.Use("r4_comm_listener"))
        {
            try
            {
                // The test PIN becomes the active one, so the first mail below matches it and the
                // second does not.
                Assert.True(ChurchSecretStore.TrySaveActive(ChurchSecretStore.NotificationPin, "4711"));
                // Each call hands the handler a mail in the listener's event arguments, with the
                // test as the sender.
                FormNotifications.Instance.ProcessIncomingNotificationRequestEmail(this, new EmailListener.EmailReceivedEventArgs(RequestMail("n-1", "4711")));
                FormNotifications.Instance.ProcessIncomingNotificationRequestEmail(this, new EmailListener.EmailReceivedEventArgs(RequestMail("n-2", "9999")));
                // The same mail read again on a later pass is not queued twice.
                FormNotifications.Instance.ProcessIncomingNotificationRequestEmail(this, new EmailListener.EmailReceivedEventArgs(RequestMail("n-1", "4711")));

                // Only two of the three calls add a row, because the repeated message id adds
                // nothing.
                List<WebsiteFormQueueItem> pending = PrineZoDatabase.Instance.GetPendingWebsiteForms();
                Assert.Equal(2, pending.Count);
                Assert.All(pending, item => Assert.Equal("Notification", item.Kind));
                // Ordered by id, the first row (right PIN) has PinOk true in its JSON payload and
                // the second (wrong PIN) has it false. A wrong PIN still queues the request.
                Assert.Equal(new[] { true, false }, pending.OrderBy(item => item.Id).Select(item => item.Payload.Contains("\"PinOk\":true")));
                // The stored body is the message text alone, without the labels or the trailing
                // newline.
                Assert.All(pending, item => Assert.Equal("Please pray for the Smith family.", item.Body));
            }
            finally
            {
                // The saved PIN is put back even if an assert failed.
                ChurchSecretStore.TrySaveActive(ChurchSecretStore.NotificationPin, savedPin);
            }
        }
    }

    /// <summary>
    /// Builds a request mail in the form the tests expect: the notification subject with " Request"
    /// appended, a message id built from id (which drives the once-only check), and a plain body
    /// with the labelled lines and the given PIN.
    /// </summary>
    private static MimeKit.MimeMessage RequestMail(string id, string pin)
    {
        var message = new MimeKit.MimeMessage { Subject = FormsMailSubjects.Notification + " Request", MessageId = id + "@church.example", Date = new DateTimeOffset(2027, 1, 3, 9, 0, 0, TimeSpan.Zero) };
        message.From.Add(new MimeKit.MailboxAddress("Website", "web@church.example"));
        message.Body = new MimeKit.TextPart("plain") { Text = "Requestor:\nDana Brooks\nPin:\n" + pin + "\nGroups to send notifications to:\nYouth\nMessage Text:\n\nPlease pray for the Smith family.\n" };
        return message;
    }

    // --- Email resend runner: a due resend goes once, only to those who did not open --------------

    [Fact]
    public void Due_resend_goes_once_and_only_to_recipients_who_did_not_open()
    {
        // The memory store and collector keep every record in the process, so the resend cycle
        // runs with no database server.
        var store = new MemoryEmailTrackingStore();
        var collector = new MemoryEmailTrackingCollector();
        // Begin opens a send batch for a newsletter, and the test requires the batch to be
        // persisted.
        EmailSendBatch batch = EmailCampaignTracking.Begin(new EmailSendRequest { Kind = EmailSendKind.Newsletter, Subject = "January news" }, store, collector);
        Assert.True(batch.Persists);
        var copies = new List<EmailResendCopy>();
        var ids = new List<string>();
        foreach (string email in new[] { "ada@example.org", "ben@example.org" })
        {
            // Prepare makes each recipient's message and public id. MarkSent then records it as
            // sent, and the copy keeps the body a resend will use.
            EmailPreparedMessage prepared = batch.Prepare(new EmailRecipientRef { Email = email, DisplayName = email }, "<p>News</p>", true);
            store.MarkSent(prepared.RecipientPublicId, "m-" + email, DateTime.UtcNow);
            copies.Add(new EmailResendCopy { RecipientPublicId = prepared.RecipientPublicId, Body = "<p>News</p>", IsHtml = true });
            ids.Add(prepared.RecipientPublicId);
        }
        DateTime now = DateTime.UtcNow;
        // The plan resends after 3 days to recipients with no open, under a new subject, and
        // TryCommit stores it with the copies.
        Assert.True(EmailResendScheduler.TryCommit(store, batch.PublicId, new EmailResendPlan { Enabled = true, DelayDays = 3, Audience = EmailResendAudience.NoOpen, Subject = "In case you missed it" }, copies, now));
        // An open event for the first recipient, with its own dedupe key, marks that person as
        // having opened.
        store.ApplyOwn(new EmailOwnEvent { Kind = "open", SendPublicId = batch.PublicId, RecipientPublicId = ids[0], AtUtc = now, DedupeKey = "open-1" });

        var resent = new List<(string Email, string Subject)>();
        // The send delegate records each resent address and subject and reports every send as
        // accepted.
        Func<EmailSendBatch, EmailPreparedMessage, string, Task<BrevoSendResult>> send = (_, message, subject) =>
        {
            resent.Add((message.Email, subject));
            return Task.FromResult(new BrevoSendResult { Accepted = true });
        };
        // Not due yet, then due: only the one who did not open gets it, under the resend subject.
        Assert.Equal(0, EmailResendScheduler.SendDueAsync(now.AddDays(1), store, collector, send).GetAwaiter().GetResult());
        Assert.Equal(1, EmailResendScheduler.SendDueAsync(now.AddDays(4), store, collector, send).GetAwaiter().GetResult());
        Assert.Equal(("ben@example.org", "In case you missed it"), Assert.Single(resent));
        // A finished resend is not sent again on the next pass.
        Assert.Equal(0, EmailResendScheduler.SendDueAsync(now.AddDays(5), store, collector, send).GetAwaiter().GetResult());
        Assert.Single(resent);
    }

    // --- Signup pages: saved with their link name, a page for a group needs its group --------------

    [Fact]
    public void Signup_pages_are_saved_with_their_slug_and_a_group_page_needs_its_group()
    {
        using (MariaScratch.Use("r4_comm_signup"))
        {
            var choir = new SignupPageDraft { Title = "Choir signup", Description = "Join the choir." };
            // Validate returns null for a valid draft and otherwise a resource key naming the
            // problem: a blank title, or a group list with no group chosen.
            Assert.Null(SignupPageRules.Validate(choir));
            Assert.Equal("Signup_NeedTitle", SignupPageRules.Validate(new SignupPageDraft { Title = "  " }));
            Assert.Equal("Signup_NeedGroup", SignupPageRules.Validate(new SignupPageDraft { Title = "Youth", ListKind = SignupPageRules.ListGroup }));

            // Each save of a new draft returns its id, and the second page's id is larger than the
            // first.
            int first = PrineZoDatabase.Instance.SaveSignupPage(choir);
            int second = PrineZoDatabase.Instance.SaveSignupPage(new SignupPageDraft { Title = "Nursery helpers" });
            Assert.True(first > 0 && second > first);
            // Saving again with a new title updates the same page and its link name.
            choir.Title = "Christmas choir";
            // Saving the same draft object again returns the first id, so it updates that page
            // rather than adding one.
            Assert.Equal(first, PrineZoDatabase.Instance.SaveSignupPage(choir));

            List<SignupPageDraft> pages = PrineZoDatabase.Instance.ListSignupPages();
            Assert.Equal(2, pages.Count);
            // The slug is rebuilt from the new title plus the page id. The description from the
            // first save is kept.
            Assert.Equal("christmas-choir-" + first, pages.Single(page => page.Id == first).Slug);
            Assert.Equal("Join the choir.", pages.Single(page => page.Id == first).Description);
        }
    }

    // --- Newsletter: the month page and its PDF ---------------------------------------------------

    [Fact]
    public void Newsletter_pdf_holds_the_month_with_public_events_and_overflow_goes_to_also_this_month()
    {
        DateTime month = new DateTime(2027, 1, 1);
        var events = new List<PrineZo.Newsletter.NewsletterCalendarEvent>
        {
            new PrineZo.Newsletter.NewsletterCalendarEvent { Start = new DateTime(2027, 1, 10, 9, 0, 0), Title = "Choir" },
            new PrineZo.Newsletter.NewsletterCalendarEvent { Start = new DateTime(2027, 1, 10, 10, 0, 0), Title = "Worship" },
            new PrineZo.Newsletter.NewsletterCalendarEvent { Start = new DateTime(2027, 1, 10, 12, 0, 0), Title = "Potluck" },
            new PrineZo.Newsletter.NewsletterCalendarEvent { Start = new DateTime(2027, 1, 10, 18, 0, 0), Title = "Youth" },
            new PrineZo.Newsletter.NewsletterCalendarEvent { Start = new DateTime(2027, 1, 12, 18, 0, 0), Title = "Elders", Visibility = "Private" },
            new PrineZo.Newsletter.NewsletterCalendarEvent { Start = new DateTime(2027, 2, 1, 18, 0, 0), Title = "Next month" },
        };
        // Build lays the month out in weeks that start on Sunday. The first day's weekday sets the
        // number of leading blank cells (Day 0), and the grid is padded to whole weeks.
        PrineZo.Newsletter.NewsletterMonthGrid grid = PrineZo.Newsletter.NewsletterMonthLayout.Build(month, events);
        // January 2027 starts on a Friday: five blanks, then whole weeks.
        Assert.Equal(5, grid.Cells.TakeWhile(cell => cell.Day == 0).Count());
        Assert.Equal(0, grid.Cells.Count % 7);
        var tenth = grid.Cells.Single(cell => cell.Day == 10);
        // Four public events fall on the 10th. A cell holds three lines, Extra counts the one that
        // did not fit, and that event is listed under AlsoThisMonth.
        Assert.Equal(3, tenth.Lines.Count);
        Assert.Equal(1, tenth.Extra);
        Assert.Contains(grid.AlsoThisMonth, line => line.Contains("Youth"));
        // The 12th has only a private event, which is left out, so its cell has no lines.
        Assert.Empty(grid.Cells.Single(cell => cell.Day == 12).Lines);

        // Fit returns a pair, and both parts go to the PDF builder along with the grid.
        var fit = PrineZo.Newsletter.NewsletterFrontFit.Fit("Hello from Grace Church.");
        byte[] pdf = PrineZo.Newsletter.NewsletterPdfBuilder.Build("Grace Church", "January 2027 newsletter", month, fit.Item1, fit.Item2, grid);
        string path = Path.Combine(Path.GetTempPath(), "prinezo-newsletter-" + Guid.NewGuid().ToString("N") + ".pdf");
        File.WriteAllBytes(path, pdf);
        try
        {
            // pdftotext with "-" as the output prints the PDF's text to standard output. The test
            // reads all of it before waiting for exit, so the tool must be installed.
            var read = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext", "\"" + path + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
            string text = read.StandardOutput.ReadToEnd();
            read.WaitForExit();
            Assert.Contains("January 2027 newsletter", text);
            Assert.Contains("Potluck", text);
            // The private event is missing from the PDF as well as from the grid.
            Assert.DoesNotContain("Elders", text);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void Newsletter_wording_save_leaves_a_templates_file_it_cannot_read_as_it_was()
    {
        string path = Path.Combine(Path.GetTempPath(), "prinezo-newsletter-templates-" + Guid.NewGuid().ToString("N") + ".json");
        // The content stops in the middle of an object, so it is not valid JSON.
        const string damaged = "{\"Templates\":[{\"Key\":\"weekly\",\"Subject\":\"Kept\"";
        File.WriteAllText(path, damaged);
        try
        {
            // Save throws an IOException instead of replacing the file, and the file on disk keeps
            // exactly what was written.
            Assert.Throws<IOException>(() => NewsletterStore.Save(path, new NewsletterTemplate { Key = NewsletterTemplateKey.Monthly, Subject = "January" }));
            Assert.Equal(damaged, File.ReadAllText(path));
        }
        finally
        {
            File.Delete(path);
        }
    }

    // --- Windows opened from Notifications, Sunday School and App Settings' WordPress tab ----------

    [Fact]
    public void Website_alert_stats_name_group_topics_and_count_a_subscription_under_each_of_its_topics()
    {
        using (MariaScratch.Use("r4_comm_alerts"))
        {
            // The notification tables and one active group are created first, so ListGroupChoices
            // returns a single group whose id the topics below use.
            NotificationsDatabase.Instance.CreateNotificationTables();
            NotificationsDatabase.Instance.CreateNotificationGroup(new NotificationsDatabase.NotificationGroup { GroupName = "Prayer Chain", IsActive = true });
            int group = NotificationsDatabase.Instance.ListGroupChoices().Single().GroupId;
            ChurchAlertStore.EnsureTables();
            using (var connection = new MySqlConnector.MySqlConnection("Server=/run/mysqld/mysqld.sock;Protocol=Unix;User ID=root;SslMode=None;Database=r4_comm_alerts"))
            {
                connection.Open();
                // Topics are comma-separated: "all" for all church news and "g:" plus a group id
                // for one group. The first subscription lists both, the second only the group. The
                // one alert went to the group with 3 delivered and 1 click.
                new MySqlConnector.MySqlCommand("INSERT INTO web_push_subscriptions (endpoint, p256dh, auth_key, topics) VALUES "
                    + "('https://push.example/1', 'k', 'a', 'all,g:" + group + "'), ('https://push.example/2', 'k', 'a', 'g:" + group + "');"
                    + "INSERT INTO web_push_alerts (title, body, topics, status, delivered_count, clicked_count) VALUES ('Prayer', 'Pray', 'g:" + group + "', 'sent', 3, 1)", connection).ExecuteNonQuery();
            }

            // TopicStats names "all" as All church news and a group topic by its group's name, and
            // counts a subscription once under each topic it lists.
            var stats = ChurchAlertStore.TopicStats();
            ChurchAlertTopicStat all = stats.Single(row => row.Topic == "All church news");
            // Only the first subscription lists "all" and no alert went to it, so there is 1
            // subscriber and 0 delivered.
            Assert.Equal(1, all.Subscribers);
            Assert.Equal(0, all.Delivered);
            ChurchAlertTopicStat prayer = stats.Single(row => row.Topic == "Prayer Chain");
            // Both subscriptions list the group, and the alert's delivered and clicked counts are
            // credited to it: 2, 3 and 1.
            Assert.Equal((2, 3, 1), (prayer.Subscribers, prayer.Delivered, prayer.Clicked));
        }
    }

    [Fact]
    public void Class_page_keeps_each_study_change_and_undo_puts_the_earlier_text_back()
    {
        using (MariaScratch.Use("r4_comm_classpage"))
        {
            PrineZoDatabase db = PrineZoDatabase.Instance;
            // The same class page (group id 5) is saved twice by the same user, and the second
            // save also turns the map off.
            db.SaveGroupPage(new GroupPageRecord { GroupType = GroupPageKinds.SundaySchool, GroupId = 5, StudyText = "Ruth 1" }, 7, "Dana Brooks");
            db.SaveGroupPage(new GroupPageRecord { GroupType = GroupPageKinds.SundaySchool, GroupId = 5, StudyText = "Ruth 2", ShowMap = false }, 7, "Dana Brooks");
            Assert.False(db.LoadGroupPage(GroupPageKinds.SundaySchool, 5).ShowMap);

            // Each saved field change is kept as a history row with its field name and new text.
            // The row for the second study text is picked.
            GroupPageEditRow change = db.ListGroupPageEdits(GroupPageKinds.SundaySchool, 5).First(row => row.FieldName == "study_text" && row.NewText == "Ruth 2");
            // Undo writes the row's earlier text back and returns true, so the page shows the
            // first study text again.
            Assert.True(db.UndoGroupPageEdit(change.EditId, GroupPageKinds.SundaySchool, 5, 7, "Dana Brooks"));
            Assert.Equal("Ruth 1", db.LoadGroupPage(GroupPageKinds.SundaySchool, 5).StudyText);
            // A flag change is kept in the history but is not undone.
            GroupPageEditRow flag = db.ListGroupPageEdits(GroupPageKinds.SundaySchool, 5).First(row => row.FieldName == "show_map");
            Assert.False(db.UndoGroupPageEdit(flag.EditId, GroupPageKinds.SundaySchool, 5, 7, "Dana Brooks"));
        }
    }

    [Fact]
    public void Website_setup_starts_with_the_plugin_on_and_the_copy_reads_files_over_sftp_only_with_it_off()
    {
        const int church = 990032;
        string zip = Path.Combine(Path.GetTempPath(), "prinezo-website-" + Guid.NewGuid().ToString("N") + ".zip");
        try
        {
            // Nothing saved yet: the switch shows the plug-in, which is also how the copy is made.
            using (var setup = new FormWebsiteSetup(church))
                Assert.True(((PrineZo.UI.RockToggle)setup.Controls.Find("TogglePlugin", true).Single()).Checked);
            // With no website address, CaptureAsync returns a detail saying the address is blank.
            Assert.Equal("The church website address is blank.", WebsiteCopy.CaptureAsync(church, zip, null, CancellationToken.None).GetAwaiter().GetResult().Detail);

            // These settings have the plug-in off, which makes the copy go over SFTP. They are
            // saved under this church id.
            Assert.True(WebsiteSftpSettingsStore.TrySave(church, new WebsiteSftpSettings { HostId = "bluehost", Server = "sftp.example.org", UserName = "office", UsePlugin = false }));
            // Keep holds the password for this session only; the saved settings carry none.
            WebsiteSftpPasswordMemory.Keep(church, "typed-this-session");
            var files = new RefusingWebsiteFiles();
            // The files object records the login and answers unreachable, so the copy ends with
            // the SFTP message.
            WebsiteArchiveResult copy = WebsiteCopy.CaptureAsync(church, zip, "https://example.org", CancellationToken.None, files: files).GetAwaiter().GetResult();
            Assert.Equal("The website was not reached over SFTP.", copy.Detail);
            // The session's password (Remember off) is the one the copy signs in with.
            Assert.Equal("typed-this-session", files.Tried.Password);
        }
        finally
        {
            WebsiteSftpPasswordMemory.Clear(church);
            // NewestExisting finds the settings file that was actually written, and it is deleted
            // so later runs start with nothing saved.
            File.Delete(PrineZoDataFolder.NewestExisting(WebsiteSftpSettingsStore.FileName(church)));
        }
    }

    [Fact]
    public void Website_backup_window_edits_the_database_job_unless_only_the_files_job_is_on()
    {
        const int church = 990033;
        try
        {
            // Each save lands in the job its Include names.
            Assert.True(WebsiteBackupScheduleStore.TrySave(church, new WebsiteBackupSchedule { Enabled = true, Include = "full", Frequency = "weekly" }));
            // A full, weekly, enabled schedule reads back as full.
            Assert.Equal("full", WebsiteBackupScheduleStore.Read(church).Include);

            Assert.True(WebsiteBackupScheduleStore.TrySave(church, new WebsiteBackupSchedule { Enabled = true, Include = "database", Frequency = "hourly", Minute = 50 }));
            // Read now returns the database job. Its minute 50 comes back as 45, and its hourly
            // frequency comes back as never.
            WebsiteBackupSchedule shown = WebsiteBackupScheduleStore.Read(church);
            Assert.Equal("database", shown.Include);
            // Only quarter hours and known frequencies are kept.
            Assert.Equal((45, "never"), (shown.Minute, shown.Frequency));
            // The files job keeps the weekly frequency from the full save, so the database-only
            // save did not overwrite it.
            Assert.Equal("weekly", WebsiteBackupScheduleStore.ReadJobs(church).Files.Frequency);
        }
        finally
        {
            // The schedule file written for this church id is removed.
            File.Delete(PrineZoDataFolder.NewestExisting(WebsiteBackupScheduleStore.FileName(church)));
        }
    }

    /// <summary>
    /// Connect records the login and reports unreachable. Every transfer method throws, so reaching
    /// one fails the test, while Delete and Dispose do nothing.
    /// </summary>
    private sealed class RefusingWebsiteFiles : IWebsiteFiles
    {
        /// <summary>
        /// Holds the last login passed to Connect, which the test reads to see which password was
        /// used.
        /// </summary>
        public WebsiteSftpLogin Tried { get; private set; }
        public WebsiteConnectResult Connect(WebsiteSftpLogin login) { Tried = login; return new WebsiteConnectResult { Code = "unreachable" }; }
        public IReadOnlyList<string> List(string remoteDirectory) => throw new InvalidOperationException();
        public void DownloadTree(string remoteRoot, string localDirectory, CancellationToken cancellationToken) => throw new InvalidOperationException();
        public void UploadTree(string localDirectory, string remoteRoot, CancellationToken cancellationToken) => throw new InvalidOperationException();
        public void UploadBytes(string remotePath, byte[] bytes) => throw new InvalidOperationException();
        public byte[] DownloadBytes(string remotePath) => throw new InvalidOperationException();
        public void Delete(string remotePath) { }
        public void Dispose() { }
    }
}

// Notifications, polls and website alerts against a scratch church database.
[Collection("Church database")]
public class CommunicationDatabaseTests
{
    [Fact]
    public void Poll_with_remind_on_is_due_in_its_last_day_and_leaves_the_list_once_reminded()
    {
        // FreshDatabase creates a local database under this name and returns its connection
        // string. UseConnection makes that string current for the block, and DropDatabase removes
        // the database in finally.
        string connection = LocalScratchDatabase.FreshDatabase("prinezo_test_poll_reminder");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                // The poll closes 20 hours from now, inside its last day, so a reminder is due
                // straight away.
                DateTime closes = DateTime.UtcNow.AddHours(20);
                var options = EmailPollRules.YesNoOptions(false, "Yes", "No", "Maybe");
                // These are yes/no options, and remindBeforeClose is true.
                int poll = EmailPollStore.Save(0, "Set up chairs?", EmailPollKind.YesNo, false, closes, EmailPollAudienceKind.SelectedPeople, 0, "", options, remindBeforeClose: true);
                // MarkSent records the single recipient, after which the poll appears in
                // ReminderPollIds.
                Assert.True(EmailPollStore.MarkSent(poll, new[] { new EmailPollPerson { PersonId = 5, Name = "Ann", Email = "ann@example.org" } }));
                Assert.Contains(poll, EmailPollStore.ReminderPollIds());
                EmailPollRecord record = EmailPollStore.Get(poll);
                // The flag and close time come from the stored record, so the check shows they
                // were saved as given.
                Assert.True(EmailPollRules.ReminderIsDue(record.Definition.RemindBeforeClose, false, record.Definition.ClosesAtUtc, DateTime.UtcNow));
                // Two days before the close it is not due yet.
                Assert.False(EmailPollRules.ReminderIsDue(true, false, closes, closes.AddDays(-2)));
                // Ann has not answered, so she is the one the Reminder button mails.
                Assert.Equal(new[] { 5 }, EmailPollRules.NonResponders(record.Recipients, EmailPollStore.Votes(poll)).Select(p => p.PersonId));

                // Once the reminder is marked as sent, the poll drops off the list.
                EmailPollStore.MarkReminderSent(poll);
                Assert.DoesNotContain(poll, EmailPollStore.ReminderPollIds());
            }
        }
        finally
        {
            LocalScratchDatabase.DropDatabase(connection);
        }
    }

    [Fact]
    public void Poll_shared_in_the_app_is_unread_for_its_person_until_shown_and_a_second_share_adds_nothing()
    {
        string connection = LocalScratchDatabase.FreshDatabase("prinezo_test_poll_notices");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                var noah = new[] { new EmailPollPerson { PersonId = 11, Name = "Noah" } };
                // Person 11 gets notices for polls 3 and 4.
                EmailPollStore.AddNotices(3, "Picnic?", noah);
                EmailPollStore.AddNotices(4, "Chairs?", noah);
                // The newest notice comes first; another person has none.
                Assert.Equal(new[] { 4, 3 }, EmailPollStore.UnreadNoticePolls(11));
                Assert.Empty(EmailPollStore.UnreadNoticePolls(12));

                // MarkNoticesRead clears every unread notice for person 11.
                EmailPollStore.MarkNoticesRead(11);
                // Sharing poll 3 again adds no new unread notice.
                EmailPollStore.AddNotices(3, "Picnic?", noah);
                // A read notice stays read when the poll is shared again.
                Assert.Empty(EmailPollStore.UnreadNoticePolls(11));
                // Poll 3 was never saved in this database, yet the vote is stored with its key as
                // given.
                Assert.True(EmailPollStore.SaveLocalVote(3, 11, "yes", DateTime.UtcNow));
                Assert.Equal("yes", EmailPollStore.Votes(3).Single().OptionKey);
            }
        }
        finally
        {
            LocalScratchDatabase.DropDatabase(connection);
        }
    }

    [Fact]
    public void Website_alert_from_the_notifications_screen_is_queued_for_all_church_news_and_an_unknown_group_adds_no_topic()
    {
        string connection = LocalScratchDatabase.FreshDatabase("prinezo_test_website_alert");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                // ApplyStartupSchema creates the startup tables, including the alert table read
                // below.
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                // A choice naming a group that does not exist adds no group topic. With the second
                // argument true, the topics are just "all".
                string topics = ChurchAlertStore.TopicsForChoices(new[] { new ChurchAlertRules.Choice { Name = "No Such Group" } }, true);
                Assert.Equal("all", topics);
                // QueueManual reports success once the alert is written.
                Assert.True(ChurchAlertStore.QueueManual("Choir moved", "Practice is at 7 pm.", "https://example.org/choir", topics, true, null, "admin"));

                using var read = new MySqlConnector.MySqlConnection(connection);
                read.Open();
                // The row is read back directly so that every stored field can be checked at once.
                using var reader = new MySqlConnector.MySqlCommand("SELECT title, topics, urgent, source, status, public_alert FROM web_push_alerts", read).ExecuteReader();
                Assert.True(reader.Read());
                // The stored row has the title, the topic "all", the urgent and public flags set,
                // source manual and status pending.
                Assert.Equal(("Choir moved", "all", true, "manual", "pending", true),
                    (reader.GetString(0), reader.GetString(1), reader.GetBoolean(2), reader.GetString(3), reader.GetString(4), reader.GetBoolean(5)));
            }
        }
        finally
        {
            LocalScratchDatabase.DropDatabase(connection);
        }
    }

    [Fact]
    public void Cloud_switch_saved_on_leaves_the_mailbox_to_the_service_and_off_gives_it_back_to_a_pc()
    {
        string connection = LocalScratchDatabase.FreshDatabase("prinezo_test_cloud_switch");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                // In a new database nothing is saved, so this PC should watch the forms mailbox.
                Assert.True(CloudNotificationSettings.ThisPcShouldWatch());
                Assert.True(CloudNotificationSettings.SetEnabled(true));
                // With the cloud switch on, this PC stops watching.
                Assert.False(CloudNotificationSettings.ThisPcShouldWatch());
                Assert.True(CloudNotificationSettings.SetEnabled(false));
                // Turned off again, the setting reads as disabled.
                Assert.False(CloudNotificationSettings.IsEnabled());
            }
        }
        finally
        {
            LocalScratchDatabase.DropDatabase(connection);
        }
    }

    [Fact]
    public void A_group_saved_in_Show_Groups_is_in_Group_Selection_once_that_window_closes()
    {
        string connection = LocalScratchDatabase.FreshDatabase("prinezo_test_new_group_listed");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                using FormNotifications notifications = FormNotifications.Instance;
                notifications.Show();
                // Part reads a private field of the notifications window by name through
                // reflection, which is how the test reaches its buttons and lists.
                T Part<T>(string name) => (T)typeof(FormNotifications).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(notifications)!;
                // Show Groups opens the shared groups window.
                Part<System.Windows.Forms.Button>("ButtonShowGroups").PerformClick();
                Assert.True(Forms.FormNotificationGroups.Instance.Visible);
                // The group is saved straight to the database while the groups window is open.
                NotificationsDatabase.Instance.SaveNotificationGroup(new NotificationsDatabase.NotificationGroup { GroupName = "Hg Group Test", IsActive = true });
                Forms.FormNotificationGroups.Instance.Close();
                // Once that window closes, the group list in the notifications window includes the
                // new name.
                Assert.Contains("Hg Group Test", Part<System.Windows.Forms.CheckedListBox>("CheckedListBoxGroups").Items.Cast<string>());
            }
        }
        finally
        {
            LocalScratchDatabase.DropDatabase(connection);
        }
    }

    [Fact]
    public void Configure_Recipients_closed_with_its_Close_button_opens_again()
    {
        string connection = LocalScratchDatabase.FreshDatabase("prinezo_test_recipients_reopen");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                using FormNotifications notifications = FormNotifications.Instance;
                notifications.Show();
                var open = (System.Windows.Forms.Button)typeof(FormNotifications).GetField("ButtonConfigureRecipients", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(notifications)!;
                open.PerformClick();
                // DoEvents lets the recipients window finish opening before its Close button is
                // pressed.
                System.Windows.Forms.Application.DoEvents();
                ((System.Windows.Forms.Button)typeof(Forms.FormGroupSubscriptions).GetField("ButtonClose", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(Forms.FormGroupSubscriptions.Instance)!).PerformClick();
                // The closed window is replaced, so the second click opens one instead of failing.
                open.PerformClick();
                // After the second click, the current Instance is visible.
                Assert.True(Forms.FormGroupSubscriptions.Instance.Visible);
                Forms.FormGroupSubscriptions.Instance.Close();
            }
        }
        finally
        {
            LocalScratchDatabase.DropDatabase(connection);
        }
    }

    [Fact]
    public void A_group_saved_in_Show_Groups_stays_selected_with_its_own_fields()
    {
        string connection = LocalScratchDatabase.FreshDatabase("prinezo_test_saved_group_selected");
        try
        {
            using (PrineZoDatabase.UseConnection(connection))
            {
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                // Alpha Group is saved first, so it comes ahead of the group saved in the window.
                NotificationsDatabase.Instance.SaveNotificationGroup(new NotificationsDatabase.NotificationGroup { GroupName = "Alpha Group", Description = "First", IsActive = true });
                using var groups = new Forms.FormNotificationGroups();
                groups.Show();
                T Part<T>(string name) => (T)typeof(Forms.FormNotificationGroups).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(groups)!;
                // The name and description are typed into the window's text boxes, then Save is
                // pressed.
                Part<System.Windows.Forms.TextBox>("TextBoxGroupName").Text = "Zeta Group";
                Part<System.Windows.Forms.TextBox>("TextBoxGroupDescription").Text = "Last";
                Part<System.Windows.Forms.Button>("ButtonSaveGroup").PerformClick();
                // The rebuilt list would select Alpha Group first; the saved group is selected again.
                Assert.Equal("Zeta Group", Part<System.Windows.Forms.ComboBox>("ComboBoxAllGroups").SelectedItem);
                Assert.Equal("Zeta Group", Part<System.Windows.Forms.TextBox>("TextBoxGroupName").Text);
                // The text boxes show the saved group's own fields, not Alpha Group's.
                Assert.Equal("Last", Part<System.Windows.Forms.TextBox>("TextBoxGroupDescription").Text);
            }
        }
        finally
        {
            LocalScratchDatabase.DropDatabase(connection);
        }
    }
}
