/*
 * Sends one-time member-area invites to the people whose ids were selected, and reports the
 * outcome as a sent count and a list of message lines. SendSelected keeps only the listed people
 * whose id is selected, in list order. For each of them it checks the e-mail address and active
 * membership, makes a token and link, stores the token's hash with an expiry, then e-mails the
 * link. The three static delegates are its only outside calls and are shared process-wide, so
 * replacing one changes every later call. The invite is stored before the e-mail goes out.
 */
using System.Globalization;
using static PrineZo.Database.ChurchMembers;

namespace PrineZo;

/// <summary>Sends one-time member-area invites to selected people. Only a hash of each token is saved.</summary>
public static class MemberInviteDispatch
{
    /// <summary>Replaceable in tests; the defaults use the active Church Member record, the database and church e-mail.</summary>
    public static Func<int, bool> IsChurchMember { get; set; } = DefaultChurchMember;
    /// <summary>
    /// Takes the person id, the token hash and the expiry time in UTC, and returns false when the
    /// invite was not stored.
    /// </summary>
    public static Func<int, string, DateTime, bool> SaveInvite { get; set; } = DefaultSave;
    /// <summary>
    /// Arguments in order are the recipient address, subject, plain-text body and HTML body; false
    /// counts as a failed send.
    /// </summary>
    public static Func<string, string, string, string, bool> Send { get; set; } = DefaultSend;

    /// <summary>
    /// A person listed twice in people is handled twice when selected, so they get two invites;
    /// selected ids with no matching person are ignored.
    /// </summary>
    public static MemberInviteResult SendSelected(IReadOnlyList<MemberInvitePerson> people, IReadOnlyCollection<int> selectedIds, string websiteUrl, DateTime utcNow)
    {
        MemberInviteResult result = new();
        // A blank website URL ends the call before anything is filtered, saved or sent.
        if (string.IsNullOrWhiteSpace(websiteUrl))
        {
            result.Lines.Add(Strings.MemberInvite_NoWebsite);
            return result;
        }

        List<MemberInvitePerson> selected = [];
        foreach (MemberInvitePerson person in people)
        {
            if (selectedIds.Contains(person.PersonId)) selected.Add(person);
        }
        if (selected.Count == 0)
        {
            result.Lines.Add(Strings.MemberInvite_NoneSelected);
            return result;
        }

        foreach (MemberInvitePerson person in selected)
        {
            // A blank name falls back to a generic label so that failure lines can still be
            // formatted.
            string name = string.IsNullOrWhiteSpace(person.Name) ? Strings.MemberInvite_ThisPerson : person.Name.Trim();
            if (!MemberInviteRules.EmailOk(person.Email))
            {
                result.Lines.Add(string.Format(CultureInfo.CurrentCulture, Strings.MemberInvite_NoEmail, name));
                continue;
            }
            if (!IsChurchMember(person.PersonId))
            {
                result.Lines.Add(string.Format(CultureInfo.CurrentCulture, Strings.MemberInvite_NotMember, name));
                continue;
            }

            string token = MemberInviteRules.NewToken();
            string link = MemberInviteRules.Link(websiteUrl, token);
            // An empty link counts as a failure, and the short-circuit means no invite is stored
            // for it.
            if (link.Length == 0 || !SaveInvite(person.PersonId, MemberInviteRules.Hash(token), MemberInviteRules.Expires(utcNow)))
            {
                result.Lines.Add(string.Format(CultureInfo.CurrentCulture, Strings.MemberInvite_SendFailed, name));
                continue;
            }
            if (!Send(person.Email.Trim(), MemberInviteRules.Subject(), MemberInviteRules.Body(link), MemberInviteRules.HtmlBody(link)))
            {
                result.Lines.Add(string.Format(CultureInfo.CurrentCulture, Strings.MemberInvite_SendFailed, name));
                continue;
            }
            result.Sent++;
        }

        // The summary goes in at index 0, ahead of the failure lines, for example three selected
        // with one lacking an e-mail gives the sent line for 2 followed by that person's no-email
        // line.
        if (result.Sent > 0) result.Lines.Insert(0, string.Format(CultureInfo.CurrentCulture, Strings.MemberInvite_Sent, result.Sent));
        return result;
    }

    private static bool DefaultChurchMember(int personId)
    {
        try
        {
            ChurchMember? member = PrineZo.Database.ChurchMembers.Instance.GetMemberByPersonId(personId);
            // A missing record or an inactive member both give false.
            return member.HasValue && member.Value.IsActive;
        }
        catch (Exception exception)
        {
            // A failed lookup is logged and treated as not a member, so the loop continues with
            // the next person.
            SimpleFileLogger.LogError("Church Member could not be checked for a Member Area invite.", exception);
            return false;
        }
    }

    private static bool DefaultSave(int personId, string tokenHash, DateTime expiresUtc) => PrineZoDatabase.Instance.InsertMemberInvite(personId, tokenHash, expiresUtc);

    private static bool DefaultSend(string to, string subject, string textBody, string htmlBody)
    {
        // Blocks until the async send finishes, and any exception is logged and returned as false.
        try { return BrevoEmail.Instance.SendChurchNotificationAsync(subject, [to], htmlBody, isHtml: true, textAlternative: textBody).GetAwaiter().GetResult(); }
        catch (Exception exception) { SimpleFileLogger.LogError("A Member Area invite could not be sent.", exception); return false; }
    }
}
