/*
 * Picks one category word for a person from flags, in a fixed priority: member, then visitor,
 * prospect and unconfirmed.
 */
namespace PrineZo;

/// <summary>Single display category for church and not-added lists.</summary>
public static class PersonCategories
{
    public const string Member = "member";

    public const string Visitor = "visitor";

    public const string Prospect = "prospect";

    public const string Unconfirmed = "unconfirmed";

    /// <summary>
    /// Treats the person as confirmed by passing the unconfirmed flag as false.
    /// </summary>
    public static string Show(bool member, bool visitor, bool prospect)
    {
        return Show(member, visitor, prospect, false);
    }

    public static string Show(bool member, bool visitor, bool prospect, bool unconfirmed)
    {
        if (member)
        {
            return Member;
        }

        if (visitor)
        {
            return Visitor;
        }

        if (prospect)
        {
            return Prospect;
        }

        if (unconfirmed)
        {
            return Unconfirmed;
        }

        // With no flag set the result is an empty string, not a category.
        return string.Empty;
    }
}
