namespace PrineZo;

/// <summary>
/// The addresses email boxes start with: the church's own address from App Settings, and the
/// signed-in person's address from People. The person's address is read once and kept until it
/// is forgotten, which happens at sign-in, sign-out and whenever a person is saved.
/// </summary>
public static class EmailPrefill
{
    private static readonly object Gate = new();
    private static int _cachedPersonId;
    private static string? _cachedEmail;

    /// <summary>The church's address, or empty when none is set.</summary>
    public static string MinistryEmailAddress()
    {
        return (Properties.Settings.Default.MinistryEmail ?? string.Empty).Trim();
    }

    /// <summary>The signed-in person's address, or empty when nobody with an address is signed in.</summary>
    public static string SignedInPersonEmail()
    {
        int personId = Security.UserContext.Current?.PersonId ?? 0;
        if (personId <= 0) return string.Empty;
        lock (Gate)
        {
            if (_cachedEmail != null && _cachedPersonId == personId) return _cachedEmail;
        }
        string email = (PeopleDatabase.Instance.GetPersonById(personId, false).Email ?? string.Empty).Trim();
        lock (Gate)
        {
            _cachedPersonId = personId;
            _cachedEmail = email;
        }
        return email;
    }

    public static void Forget()
    {
        lock (Gate)
        {
            _cachedPersonId = 0;
            _cachedEmail = null;
        }
    }
}
