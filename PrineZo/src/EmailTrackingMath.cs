/*
 * Turns in-memory send, recipient and click records into reporting figures, export rows and CSV
 * text. Summarize totals each send's recipient rows and clicks, then adds combined totals over its
 * parent and direct resends. Export calls Summarize only to learn which sends fall in the window
 * and kind, then flattens recipients into rows. PersonHistory and Export share MatchesPerson and
 * the same per-link grouping, so a recipient with no clicks still gets one row with an empty link.
 * ToCsv writes the export rows out, quoting cells through Cell.
 */
namespace PrineZo;

// Pure email tracking math: campaign totals, link totals, per-person history and CSV export.

public static class EmailTrackingMath
{
    /// <summary>
    /// Totals for each campaign in a window, optionally narrowed to one kind, newest first.
    /// Each summary carries its own figures and combined figures that add in its parent
    /// campaign and its direct resends.
    /// </summary>
    public static IReadOnlyList<EmailSendSummary> Summarize(
        IEnumerable<EmailSendRecord> sends,
        IEnumerable<EmailRecipientRecord> recipients,
        IEnumerable<EmailClickRecord> clicks,
        DateTime fromUtc,
        DateTime toUtc,
        EmailSendKind? kind)
    {
        // Each input is read into a list once because sendList and the others are walked several
        // times below.
        var sendList = sends.ToList();
        var recipientList = recipients.ToList();
        var clickList = clicks.ToList();

        // Only rows that belong to a known send are grouped.
        var allIds = new System.Collections.Generic.HashSet<string>(
            sendList.Select(send => send.PublicId), StringComparer.Ordinal);
        // Recipient rows are kept as lists because several counts are taken over them, while
        // clicks only need a count. Rows whose send id is not among the sends are dropped here.
        var recipientsBySend = recipientList.Where(row => allIds.Contains(row.SendPublicId))
            .GroupBy(row => row.SendPublicId)
            .ToDictionary(group => group.Key, group => group.ToList(), StringComparer.Ordinal);
        var clicksBySend = clickList.Where(row => allIds.Contains(row.SendPublicId))
            .GroupBy(row => row.SendPublicId)
            .ToDictionary(group => group.Key, group => group.Count(), StringComparer.Ordinal);

        // The plain figures first, for every campaign, so the combined ones below can read
        // the totals of related sends.
        var own = new System.Collections.Generic.Dictionary<string, EmailSendSummary>(StringComparer.Ordinal);
        // Own totals are built for every send, not just those in the window, so a combined figure
        // can include a parent created before fromUtc.
        foreach (var send in sendList)
        {
            // A send with no recipient rows gets an empty list, so each of its figures comes out
            // zero.
            recipientsBySend.TryGetValue(send.PublicId, out var rows);
            rows ??= [];

            // A repeated PublicId overwrites the earlier entry. Sent reads the status text, while
            // Delivered and Bounced read only the timestamps. Example: two rows with OpenCount 3
            // and 0, where only the first has Opened set, give Opens 3 and UniqueOpens 1.
            own[send.PublicId] = new EmailSendSummary
            {
                PublicId = send.PublicId,
                CreatedUtc = send.CreatedUtc,
                Kind = send.Kind,
                Subject = send.Subject,
                ParentPublicId = send.ParentPublicId ?? string.Empty,
                IsResend = (send.ParentPublicId ?? string.Empty).Length > 0,
                Sent = rows.Count(row => IsSent(row.Status)),
                Delivered = rows.Count(row => row.DeliveredUtc.HasValue),
                Bounced = rows.Count(row => row.BouncedUtc.HasValue),
                Opens = rows.Sum(row => row.OpenCount),
                UniqueOpens = rows.Count(row => row.Opened),
                Clicks = clicksBySend.TryGetValue(send.PublicId, out var clicked) ? clicked : 0
            };
        }

        // Children keyed by the send they point back at.
        var children = sendList.Where(send => (send.ParentPublicId ?? string.Empty).Length > 0)
            .GroupBy(send => send.ParentPublicId!, StringComparer.Ordinal)
            .ToDictionary(group => group.Key, group => group.Select(send => send.PublicId).ToList(), StringComparer.Ordinal);

        // Both window ends are inclusive. Every send in sendList has an entry in own, so the own
        // lookup cannot miss.
        return sendList
            .Where(send => send.CreatedUtc >= fromUtc && send.CreatedUtc <= toUtc)
            .Where(send => kind is null || send.Kind == kind.Value)
            .OrderByDescending(send => send.CreatedUtc)
            .Select(send => WithCombined(own[send.PublicId], own, children))
            .ToList();
    }

    /// <summary>
    /// A summary whose combined figures add up its own totals, those of the campaign it
    /// resends (if any) and those of its direct resends.
    /// </summary>
    private static EmailSendSummary WithCombined(
        EmailSendSummary self,
        System.Collections.Generic.Dictionary<string, EmailSendSummary> own,
        System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> children)
    {
        // The set drops repeats, so each campaign is counted once. For parent A with resends B and
        // C, A combines {A, B, C}, while B combines {B, A} and leaves out its sibling C. A resend
        // of B is not counted under A.
        var campaignIds = new System.Collections.Generic.HashSet<string>(StringComparer.Ordinal) { self.PublicId };
        if (self.ParentPublicId.Length > 0)
            campaignIds.Add(self.ParentPublicId);
        if (children.TryGetValue(self.PublicId, out var below))
            foreach (var id in below)
                campaignIds.Add(id);

        // Where(own.ContainsKey) skips a parent id that is not among the sends, so such a resend
        // combines only itself and its own children.
        return new EmailSendSummary
        {
            PublicId = self.PublicId,
            CreatedUtc = self.CreatedUtc,
            Kind = self.Kind,
            Subject = self.Subject,
            ParentPublicId = self.ParentPublicId,
            IsResend = self.IsResend,
            Sent = self.Sent,
            Delivered = self.Delivered,
            Bounced = self.Bounced,
            Opens = self.Opens,
            UniqueOpens = self.UniqueOpens,
            Clicks = self.Clicks,
            CombinedSent = campaignIds.Where(own.ContainsKey).Sum(id => own[id].Sent),
            CombinedDelivered = campaignIds.Where(own.ContainsKey).Sum(id => own[id].Delivered),
            CombinedBounced = campaignIds.Where(own.ContainsKey).Sum(id => own[id].Bounced),
            CombinedOpens = campaignIds.Where(own.ContainsKey).Sum(id => own[id].Opens),
            CombinedUniqueOpens = campaignIds.Where(own.ContainsKey).Sum(id => own[id].UniqueOpens),
            CombinedClicks = campaignIds.Where(own.ContainsKey).Sum(id => own[id].Clicks)
        };
    }

    /// <summary>The links one send earned, most clicked first.</summary>
    public static IReadOnlyList<EmailLinkTotal> TopLinks(
        IEnumerable<EmailClickRecord> clicks, string sendPublicId, int take)
    {
        // Clicks with an empty Url are skipped. Equal counts fall back to ordinal Url order, so
        // the cut made by Take is repeatable. A take of zero or less yields an empty list.
        return clicks
            .Where(row => string.Equals(row.SendPublicId, sendPublicId, StringComparison.Ordinal) && row.Url.Length > 0)
            .GroupBy(row => row.Url, StringComparer.Ordinal)
            .Select(group => new EmailLinkTotal { Url = group.Key, Clicks = group.Count() })
            .OrderByDescending(row => row.Clicks)
            .ThenBy(row => row.Url, StringComparer.Ordinal)
            .Take(take)
            .ToList();
    }

    /// <summary>
    /// Everything one person received and how they reacted, matched on part of an email
    /// address or name, or on a numeric person id. Empty for a blank query.
    /// </summary>
    public static IReadOnlyList<EmailPersonRow> PersonHistory(
        IEnumerable<EmailSendRecord> sends,
        IEnumerable<EmailRecipientRecord> recipients,
        IEnumerable<EmailClickRecord> clicks,
        string query)
    {
        // A null query is treated like a blank one.
        var text = (query ?? string.Empty).Trim();
        if (text.Length == 0)
            return Array.Empty<EmailPersonRow>();

        // A number is still matched as text as well. Example: "42" matches PersonId 42 and any
        // email or name containing "42". A query that does not parse, or parses to zero or less,
        // gives 0, which MatchesPerson ignores.
        var personId = int.TryParse(text, out var parsed) ? parsed : 0;

        var people = recipients.Where(row => MatchesPerson(row, text, personId)).ToList();
        // ToDictionary throws if two sends share a PublicId.
        var sendById = sends.ToDictionary(send => send.PublicId, StringComparer.Ordinal);

        var rows = new List<EmailPersonRow>();
        foreach (var person in people)
        {
            // A recipient whose send is not in the input produces no row.
            if (!sendById.TryGetValue(person.SendPublicId, out var send))
                continue;

            // The click source is scanned once for each matched recipient.
            var personClicks = clicks.Where(row => string.Equals(row.RecipientPublicId, person.PublicId, StringComparison.Ordinal)).ToList();

            // One row with an empty link and zero clicks keeps unclicked recipients in the
            // history.
            if (personClicks.Count == 0)
            {
                rows.Add(PersonRow(send, person, string.Empty, 0, null, null));
                continue;
            }

            // Each distinct Url gets its own row. The person's open figures repeat on every one of
            // these rows.
            foreach (var linkGroup in personClicks.GroupBy(row => row.Url, StringComparer.Ordinal))
            {
                rows.Add(PersonRow(send, person, linkGroup.Key,
                    linkGroup.Count(),
                    linkGroup.Min(row => row.ClickedUtc),
                    linkGroup.Max(row => row.ClickedUtc)));
            }
        }

        // The sort uses only the send time. OrderByDescending is stable, so rows from the same
        // send keep the order they were added in.
        return rows.OrderByDescending(row => row.WhenUtc).ToList();
    }

    /// <summary>Every send in the window, one row per recipient and clicked link, newest first, for export.</summary>
    public static IReadOnlyList<EmailExportRow> Export(
        IEnumerable<EmailSendRecord> sends,
        IEnumerable<EmailRecipientRecord> recipients,
        IEnumerable<EmailClickRecord> clicks,
        DateTime fromUtc,
        DateTime toUtc,
        EmailSendKind? kind,
        string personQuery,
        Func<EmailSendKind, string> typeName,
        string? resendType = null)
    {
        // Only the ids of these summaries are used. They carry the window and kind filter, and
        // none of the summary figures are read here.
        var summaries = Summarize(sends, recipients, clicks, fromUtc, toUtc, kind);
        var ids = new System.Collections.Generic.HashSet<string>(
            summaries.Select(row => row.PublicId), StringComparer.Ordinal);

        var query = (personQuery ?? string.Empty).Trim();
        // The id parsing follows the same rule as in PersonHistory: zero or an unparsable query
        // disables the id match.
        var personId = int.TryParse(query, out var parsed) ? parsed : 0;
        var sendById = sends.Where(send => ids.Contains(send.PublicId))
            .ToDictionary(send => send.PublicId, StringComparer.Ordinal);

        var rows = new List<EmailExportRow>();
        foreach (var person in recipients.Where(row => ids.Contains(row.SendPublicId)))
        {
            // A blank query keeps every recipient of the selected sends.
            if (query.Length > 0 && !MatchesPerson(person, query, personId))
                continue;
            if (!sendById.TryGetValue(person.SendPublicId, out var send))
                continue;

            var personClicks = clicks.Where(row => string.Equals(row.RecipientPublicId, person.PublicId, StringComparison.Ordinal)).ToList();

            if (personClicks.Count == 0)
            {
                rows.Add(ExportRow(send, person, string.Empty, 0, null, null, typeName, resendType));
                continue;
            }

            foreach (var linkGroup in personClicks.GroupBy(row => row.Url, StringComparer.Ordinal))
            {
                rows.Add(ExportRow(send, person, linkGroup.Key, linkGroup.Count(),
                    linkGroup.Min(row => row.ClickedUtc), linkGroup.Max(row => row.ClickedUtc), typeName, resendType));
            }
        }

        // Rows from sends created at the same moment are ordered by email, ignoring case.
        return rows.OrderByDescending(row => row.WhenUtc).ThenBy(row => row.Email, StringComparer.OrdinalIgnoreCase).ToList();
    }

    /// <summary>CSV for the exports page, with the column names handed in already translated.</summary>
    public static string ToCsv(IEnumerable<EmailExportRow> rows, EmailCsvWords words)
    {
        var builder = new System.Text.StringBuilder();
        // Header cells go through the same quoting as data cells. They are written in the order
        // given, while the data cells below follow a fixed sixteen-column order.
        builder.AppendLine(string.Join(",", words.Headers.Select(Cell)));

        foreach (var row in rows)
        {
            string[] cells =
            [
                When(row.WhenUtc),
                row.Type,
                row.Subject,
                row.Email,
                row.Name,
                row.Sent ? words.Yes : words.No,
                row.Delivered ? words.Yes : words.No,
                row.Bounced ? words.Yes : words.No,
                row.Opened ? words.Yes : words.No,
                row.OpenCount.ToString(),
                When(row.FirstOpenUtc),
                When(row.LastOpenUtc),
                row.Link,
                row.ClickCount.ToString(),
                When(row.FirstClickUtc),
                When(row.LastClickUtc)
            ];
            builder.AppendLine(string.Join(",", cells.Select(Cell)));
        }

        return builder.ToString();
    }

    /// <summary>
    /// The match is exact and case-sensitive, so "Sent" or " sent" does not count.
    /// </summary>
    public static bool IsSent(string status) => status is "sent" or "delivered" or "bounced";

    private static bool MatchesPerson(EmailRecipientRecord row, string query, int personId)
    {
        // A personId of zero or less never matches by id, leaving only the text checks.
        if (personId > 0 && row.PersonId == personId)
            return true;

        return row.Email.Contains(query, StringComparison.OrdinalIgnoreCase)
            || row.DisplayName.Contains(query, StringComparison.OrdinalIgnoreCase);
    }

    private static EmailPersonRow PersonRow(
        EmailSendRecord send,
        EmailRecipientRecord person,
        string link,
        int clicks,
        DateTime? firstClick,
        DateTime? lastClick)
    {
        return new EmailPersonRow
        {
            WhenUtc = send.CreatedUtc,
            Kind = send.Kind,
            Subject = send.Subject,
            Opened = person.Opened,
            OpenCount = person.OpenCount,
            FirstOpenUtc = person.FirstOpenUtc,
            LastOpenUtc = person.LastOpenUtc,
            Link = link,
            ClickCount = clicks,
            FirstClickUtc = firstClick,
            LastClickUtc = lastClick,
            IsResend = (send.ParentPublicId ?? string.Empty).Length > 0
        };
    }

    private static EmailExportRow ExportRow(
        EmailSendRecord send,
        EmailRecipientRecord person,
        string link,
        int clicks,
        DateTime? firstClick,
        DateTime? lastClick,
        Func<EmailSendKind, string> typeName,
        string? resendType)
    {
        // Resends get the resendType label only when it is non-empty. Otherwise typeName names the
        // kind, as for any other send.
        var isResend = (send.ParentPublicId ?? string.Empty).Length > 0;

        return new EmailExportRow
        {
            WhenUtc = send.CreatedUtc,
            Type = isResend && !string.IsNullOrEmpty(resendType) ? resendType : typeName(send.Kind),
            Subject = send.Subject,
            Email = person.Email,
            Name = person.DisplayName,
            Sent = IsSent(person.Status),
            Delivered = person.DeliveredUtc.HasValue,
            Bounced = person.BouncedUtc.HasValue,
            Opened = person.Opened,
            OpenCount = person.OpenCount,
            FirstOpenUtc = person.FirstOpenUtc,
            LastOpenUtc = person.LastOpenUtc,
            Link = link,
            ClickCount = clicks,
            FirstClickUtc = firstClick,
            LastClickUtc = lastClick
        };
    }

    /// <summary>
    /// Times are written without seconds. ToUniversalTime leaves values marked UTC unchanged and
    /// converts Local or Unspecified values from local time.
    /// </summary>
    private static string When(DateTime? value) => value is null ? string.Empty : value.Value.ToUniversalTime().ToString("yyyy-MM-dd HH:mm");

    private static string Cell(string? value)
    {
        var text = value ?? string.Empty;
        // A cell is quoted only if it contains a comma, quote, CR or LF, and inner quotes are
        // doubled. Example: a"b,c is written as "a""b,c".
        return text.IndexOfAny([',', '"', '\r', '\n']) < 0 ? text : $"\"{text.Replace("\"", "\"\"")}\"";
    }
}
