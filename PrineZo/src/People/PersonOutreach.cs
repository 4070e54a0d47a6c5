/*
 * Holds a person's newsletter and contact preferences, with pure rules for changing them. An
 * opt-in is stored only when it is wanted and the email passes the '@' check. AfterUnsubscribe
 * works on a copy, so the caller's object never changes. It stamps the change time only when the
 * subscription actually goes from on to off.
 */
namespace PrineZo.People;

public sealed class PersonOutreach
{
    public bool NewsletterByEmail { get; set; }
    public DateTime? NewsletterChangedAt { get; set; }
    public string UnsubscribeToken { get; set; } = string.Empty;
    public bool AllowEmail { get; set; }
    public bool AllowText { get; set; }
    public bool AllowCall { get; set; }
    public DateTime? ContactChangedAt { get; set; }
}

public static class PersonOutreachRules
{
    public static bool CanOptIn(string email)
    {
        // Only checks for a non-blank value containing '@'; it does no fuller address check.
        return !string.IsNullOrWhiteSpace(email) && email.Contains('@');
    }

    public static bool StoredOptIn(bool wanted, string email)
    {
        return wanted && CanOptIn(email);
    }

    public static PersonOutreach AfterUnsubscribe(PersonOutreach? current, DateTime when)
    {
        var next = Copy(current);

        // Already off: the copy comes back with NewsletterChangedAt untouched, so a repeated
        // unsubscribe does not move the timestamp.
        if (!next.NewsletterByEmail)
        {
            return next;
        }

        next.NewsletterByEmail = false;
        next.NewsletterChangedAt = when;
        return next;
    }

    public static bool NewsletterChanged(bool before, bool after)
    {
        return before != after;
    }

    private static PersonOutreach Copy(PersonOutreach? current)
    {
        // Null counts as a new record with everything off and an empty token.
        current ??= new PersonOutreach();
        return new PersonOutreach
        {
            NewsletterByEmail = current.NewsletterByEmail,
            NewsletterChangedAt = current.NewsletterChangedAt,
            UnsubscribeToken = current.UnsubscribeToken,
            AllowEmail = current.AllowEmail,
            AllowText = current.AllowText,
            AllowCall = current.AllowCall,
            ContactChangedAt = current.ContactChangedAt
        };
    }
}
