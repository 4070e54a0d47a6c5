using LorleVel.HostedDb;
using PrineZo.Polls;
using PrineZo.Signup;
using Xunit;

namespace PrineZo.Tests;

// Notifications, polls, signups, texts and e-mail tracking: the rules each job rests on, through
// the project's own classes.
// Shares the scratch MariaDB connection with MoneyTests, so the two never run at once.
[Collection("MariaDB")]
public class CommunicationTests
{
    // --- Notifications: requests mailed to the forms mailbox ----------------------------------------

    [Fact]
    public void Notification_request_mail_yields_requestor_pin_groups_and_message()
    {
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
        Assert.Equal("Unknown", parsed.Requestor);
        Assert.Equal(string.Empty, parsed.Pin);
        Assert.Equal("Unknown", NotificationEmailParser.Parse("   ").Requestor);
    }

    // --- Polls: the signed vote links ------------------------------------------------------------

    [Fact]
    public void Poll_vote_token_reads_back_only_under_the_key_it_was_signed_with()
    {
        string token = EmailPollToken.Sign(7, 42, "site-key");
        Assert.True(EmailPollToken.TryRead(token, "site-key", out int poll, out int person));
        Assert.Equal(7, poll);
        Assert.Equal(42, person);

        Assert.False(EmailPollToken.TryRead(token, "other-key", out _, out _));
        // Changing the person in the token breaks the signature.
        Assert.False(EmailPollToken.TryRead(token.Replace("7.42.", "7.43."), "site-key", out _, out _));
        // No token is made without a key or for a person not yet saved.
        Assert.Equal(string.Empty, EmailPollToken.Sign(7, 42, " "));
        Assert.Equal(string.Empty, EmailPollToken.Sign(7, 0, "site-key"));
    }

    // --- Signup pages -------------------------------------------------------------------------

    [Fact]
    public void Signup_page_mail_round_trips_and_rate_limit_counts_the_last_hour()
    {
        var sent = new SignupSubmission { PageId = 3, ListKind = SignupPageRules.ListNewsletter, Name = "Ada Brooks", Email = "ada@example.org" };
        SignupSubmission read = SignupPageRules.ParseMail(SignupPageRules.MailBody(sent));
        Assert.NotNull(read);
        Assert.Equal(3, read.PageId);
        Assert.Equal("ada@example.org", read.Email);
        // Without an address there is nothing to apply.
        Assert.Null(SignupPageRules.ParseMail("Page: 3\nName: Ada\n"));

        Assert.Equal("easter-brunch-12", SignupPageRules.Slug("  Easter Brunch! ", 12));

        DateTime now = new DateTime(2026, 3, 1, 12, 0, 0);
        var hits = Enumerable.Range(0, 5).Select(i => now.AddMinutes(-10 * i)).ToList();
        Assert.True(SignupPageRules.TooMany(hits, now));
        // Hits older than the window, or stamped in the future, do not count.
        Assert.False(SignupPageRules.TooMany(hits.Take(4).Append(now.AddHours(-2)).Append(now.AddMinutes(5)), now));
    }

    // --- Texts: segment count shown before a text goes out ------------------------------------

    [Fact]
    public void Text_segments_follow_gsm7_and_ucs2_limits()
    {
        SmsSegmentCount plain = SmsSegmentCounter.Count(new string('a', 160));
        Assert.True(plain.Gsm7);
        Assert.Equal(1, plain.Segments);
        Assert.Equal(2, SmsSegmentCounter.Count(new string('a', 161)).Segments);
        // The euro sign takes two GSM-7 units.
        Assert.Equal(2, SmsSegmentCounter.Count("€").Units);
        // One character outside GSM-7 switches the whole text to UCS-2 with its 70 limit.
        SmsSegmentCount unicode = SmsSegmentCounter.Count(new string('a', 70) + "ä");
        Assert.True(unicode.Gsm7);
        SmsSegmentCount emoji = SmsSegmentCounter.Count(new string('a', 69) + "😀");
        Assert.False(emoji.Gsm7);
        Assert.Equal(2, emoji.Segments);
    }

    // --- E-mail tracking: body rewriting and link tokens --------------------------------------

    [Fact]
    public void Own_tracking_wraps_web_links_adds_the_pixel_and_leaves_other_links()
    {
        string body = "<html><body><a href=\"https://church.example/events\">Events</a> <a href=\"mailto:office@church.example\">Mail</a></body></html>";
        string result = EmailBodyInstrumenter.Apply(body, true, EmailTrackingMode.Own, "https://t.example/open?t=p",
            url => "https://t.example/email-track/click?u=" + Uri.EscapeDataString(url), null, null, null, "Reply to leave.", out bool html);
        Assert.True(html);
        Assert.Contains("https://t.example/email-track/click?u=https%3A%2F%2Fchurch.example%2Fevents", result);
        Assert.Contains("mailto:office@church.example", result);
        Assert.Contains("https://t.example/open?t=p", result);

        // Running it again does not wrap an already wrapped link a second time.
        string again = EmailBodyInstrumenter.Apply(result, true, EmailTrackingMode.Own, null,
            url => "https://t.example/email-track/click?u=" + Uri.EscapeDataString(url), null, null, null, string.Empty, out _);
        Assert.DoesNotContain("u=https%3A%2F%2Ft.example%2Femail-track", again);
    }

    [Fact]
    public void Log_only_plain_text_gets_just_the_footer()
    {
        string result = EmailBodyInstrumenter.Apply("Hello", false, EmailTrackingMode.LogOnly, null, null,
            "https://t.example/unsubscribe?t=x", "To stop these emails:", "Unsubscribe", "Reply to leave.", out bool html);
        Assert.False(html);
        Assert.Equal("Hello\n\nTo stop these emails: https://t.example/unsubscribe?t=x", result);
    }

    [Fact]
    public void Tracking_tokens_are_signed_per_secret_and_only_web_destinations_are_wrapped()
    {
        var claims = new EmailTrackClaims { SendPublicId = "s1", RecipientPublicId = "r1", Kind = "c", LinkPublicId = "l1", ExpiresUnix = 1900000000, Destination = "https://church.example" };
        string one = EmailTrackToken.Sign("secret-a", claims);
        Assert.Equal(one, EmailTrackToken.Sign("secret-a", claims));
        Assert.NotEqual(one, EmailTrackToken.Sign("secret-b", claims));
        Assert.DoesNotContain("+", one + EmailTrackToken.Base64Url(new byte[] { 0xfb, 0xff, 0xfe }));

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
        EmailPollDefinition poll = ChoicePoll(multiple: true);
        var votes = new Dictionary<int, EmailPollVote>();
        DateTime now = new DateTime(2026, 5, 1, 12, 0, 0, DateTimeKind.Utc);
        string first = poll.Options[0].Key, second = poll.Options[1].Key;

        Assert.Equal(EmailPollVoteOutcome.Recorded, EmailPollRules.ReplaceSelection(poll, votes, 1, new[] { second, first, first }, now));
        Assert.Equal(EmailPollVoteOutcome.Recorded, EmailPollRules.ReplaceSelection(poll, votes, 2, new[] { first }, now));
        // The poll's own order is stored, whatever order the boxes were ticked in.
        Assert.Equal(first + "|" + second, votes[1].OptionKey);

        var counts = EmailPollRules.Counts(poll, votes.Values.ToList());
        Assert.Equal(2, counts[0].Count);
        Assert.Equal(1, counts[1].Count);
        Assert.Equal(0, counts[2].Count);
        Assert.Equal(100, EmailPollRules.Percent(counts[0].Count, votes.Count));
        Assert.Equal(50, EmailPollRules.Percent(counts[1].Count, votes.Count));

        // An unknown key refuses the whole selection and leaves the earlier answer in place.
        Assert.Equal(EmailPollVoteOutcome.BadOption, EmailPollRules.ReplaceSelection(poll, votes, 1, new[] { first, "nope" }, now));
        Assert.Equal(first + "|" + second, votes[1].OptionKey);
        // An empty selection takes the vote back.
        EmailPollRules.ReplaceSelection(poll, votes, 2, Array.Empty<string>(), now);
        Assert.False(votes.ContainsKey(2));
    }

    [Fact]
    public void Poll_refuses_votes_once_closed_and_single_choice_takes_one_key()
    {
        DateTime closes = new DateTime(2026, 5, 1, 12, 0, 0, DateTimeKind.Utc);
        EmailPollDefinition single = ChoicePoll(multiple: false, closes);
        var votes = new Dictionary<int, EmailPollVote>();
        string key = single.Options[0].Key;
        Assert.Equal(EmailPollVoteOutcome.BadOption, EmailPollRules.ReplaceSelection(single, votes, 3, new[] { key, single.Options[1].Key }, closes.AddHours(-1)));
        Assert.Equal(EmailPollVoteOutcome.Recorded, EmailPollRules.Record(single, votes, 3, key.ToUpperInvariant(), closes.AddHours(-1)));
        // The close instant itself is closed.
        Assert.Equal(EmailPollVoteOutcome.Closed, EmailPollRules.Record(single, votes, 4, key, closes));
        Assert.Equal(EmailPollVoteOutcome.BadPerson, EmailPollRules.Record(single, votes, 0, key, closes.AddHours(-1)));

        Assert.Equal(EmailPollRules.StatusClosed, EmailPollRules.Lifecycle(EmailPollRules.StatusOpen, null, closes, closes));
        Assert.Equal(EmailPollRules.StatusDraft, EmailPollRules.Lifecycle("Closed", null, closes, closes.AddDays(-1)));
    }

    [Fact]
    public void Poll_mail_goes_only_to_opted_in_addresses_each_once()
    {
        var candidates = new List<EmailPollPerson>
        {
            new EmailPollPerson { PersonId = 1, Name = "Ada", Email = "ada@example.org", EmailOptIn = true },
            new EmailPollPerson { PersonId = 1, Name = "Ada again", Email = "ada2@example.org", EmailOptIn = true },
            new EmailPollPerson { PersonId = 2, Name = "Ben", Email = "ben@example.org", EmailOptIn = false },
            new EmailPollPerson { PersonId = 3, Name = "Cy", Email = "not-an-address", EmailOptIn = true },
        };
        EmailPollAudienceResult result = EmailPollAudience.Select(EmailPollAudienceKind.AllMembers, false, candidates);
        Assert.Equal(new[] { "ada@example.org" }, result.Recipients.Select(person => person.Email));
        // A newsletter poll cannot be mailed while no newsletter service is connected.
        Assert.True(EmailPollAudience.Select(EmailPollAudienceKind.Newsletter, false, candidates).NewsletterUnavailable);

        // Non-responders are the asked people without a vote.
        var waiting = EmailPollRules.NonResponders(candidates.Skip(1).ToList(), new[] { new EmailPollVote { PersonId = 1, OptionKey = "yes" } });
        Assert.Equal(new[] { 2, 3 }, waiting.Select(person => person.PersonId));

        // Each ballot link is signed for its own voter.
        EmailPollDefinition poll = ChoicePoll(multiple: false);
        var links = EmailPollMail.Links("https://church.example/wp-json/lorlevel/v1/announcements", "site-key", poll, 42);
        Assert.Equal(3, links.Count);
        Assert.StartsWith("https://church.example/?lorlevel_poll=", links[0].Url);
        Assert.Contains(Uri.EscapeDataString(EmailPollToken.Sign(5, 42, "site-key")), links[0].Url);
        Assert.Empty(EmailPollMail.Links("https://church.example", "site-key", poll, 0));
    }

    // --- Website approval queue: what the reading pane marks -----------------------------------

    [Fact]
    public void Approval_queue_marks_links_in_a_flagged_request()
    {
        string text = "Please pray. Visit https://spam.example/win now.";
        var spans = ApprovalQueueBody.Highlights(text, PrayerJunkFlags.Join(new[] { PrayerJunkFlags.Link }), "Please pray.");
        Assert.Contains(spans, span => span.Start == text.IndexOf("https://", StringComparison.Ordinal) && span.Length > 0);
        // An unflagged request has nothing marked.
        Assert.Empty(ApprovalQueueBody.Highlights(text, string.Empty, "Please pray."));
    }

    // --- Contact Us: requests stored, listed until reviewed ---------------------------------------

    [Fact]
    public void Contact_requests_are_stored_and_leave_the_unreviewed_list_once_reviewed()
    {
        using (MariaScratch.Use("r4_comm_contact"))
        {
            PrineZoDatabase db = PrineZoDatabase.Instance;
            int first = db.AddContactRequest("Ada Brooks", "", "ada@example.org", "Prayer", "Please call me about baptism.");
            int second = db.AddContactRequest("Ben Ray", "555-0100", "", "Visit planning", "What time is Sunday school?");
            Assert.True(first > 0 && second > 0);

            Assert.Equal(new[] { "Ada Brooks", "Ben Ray" }, db.GetContactRequests(false).Select(request => request.GuestName).OrderBy(name => name));
            Assert.True(db.MarkContactRequestReviewed(first, "admin"));
            Assert.Equal("Ben Ray", Assert.Single(db.GetContactRequests(false)).GuestName);
            Assert.Equal(2, db.GetContactRequests(true).Count);
        }
    }

    // --- Email polls: saved with their choices, one vote a person, only open polls close -----------

    [Fact]
    public void Poll_is_saved_with_its_choices_and_keeps_one_vote_a_person()
    {
        using (MariaScratch.Use("r4_comm_polls"))
        {
            EmailPollStore.EnsureTables();
            var options = EmailPollRules.ChoiceOptions(new[] { "June 7", "June 14" });
            int pollId = EmailPollStore.Save(0, "Which Sunday for the picnic?", EmailPollKind.MultipleChoice, false, null,
                EmailPollAudienceKind.AllMembers, 0, string.Empty, options);
            Assert.True(pollId > 0);

            EmailPollRecord record = EmailPollStore.Get(pollId);
            Assert.Equal("Which Sunday for the picnic?", record.Definition.Question);
            Assert.Equal(new[] { "June 7", "June 14" }, record.Definition.Options.Select(option => option.Label));

            DateTime now = DateTime.UtcNow;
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
            int id = db.InsertWebsiteForm(item, "msg-1");
            Assert.True(id > 0);
            // The same mail read twice is queued once.
            Assert.Equal(id, db.InsertWebsiteForm(item, "msg-1"));
            Assert.Equal("Dana Brooks", Assert.Single(db.GetPendingWebsiteForms()).Title);

            Assert.True(db.SetWebsiteFormApproval(id, true, 1));
            Assert.Empty(db.GetPendingWebsiteForms());
        }
    }

    // --- Sending mail with no mail service here: refused with a reason, nothing sent --------------

    [Fact]
    public void Mail_send_without_recipients_or_service_is_refused_with_a_reason()
    {
        BrevoSendResult none = BrevoEmail.Instance.SendAsync("Hello", new List<string> { " " }, "Body", queueWhenOffline: false).GetAwaiter().GetResult();
        Assert.False(none.Accepted);
        Assert.Equal("At least one recipient is required.", none.Detail);

        BrevoSendResult refused = BrevoEmail.Instance.SendAsync("Hello", new List<string> { "ada@example.org" }, "Body", queueWhenOffline: false).GetAwaiter().GetResult();
        Assert.False(refused.Accepted);
        Assert.NotEqual(string.Empty, refused.Detail);
    }
}
