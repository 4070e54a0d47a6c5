/*
 * Chooses the front-page font size from text length. Trimmed text up to 2200 characters prints at
 * 11 and up to 3200 at 9. Longer text is cut to 3200 characters, stepped back to the last space,
 * and given the "rest is in the email" note, with Cut set to true.
 */
namespace PrineZo.Newsletter;

public static class NewsletterFrontFit
{
    public const string RestInEmail = "The rest of this newsletter is in the email.";
    public const int FullSizeCharacters = 2200;
    public const int SmallSizeCharacters = 3200;

    public static (string Text, float Size, bool Cut) Fit(string? text)
    {
        var clean = (text ?? string.Empty).Trim();
        if (clean.Length == 0 || clean.Length <= FullSizeCharacters)
        {
            return (clean, 11f, false);
        }

        if (clean.Length <= SmallSizeCharacters)
        {
            return (clean, 9f, false);
        }

        var cut = clean.Substring(0, SmallSizeCharacters).TrimEnd();
        var space = cut.LastIndexOf(' ');
        // The cut falls back to a word boundary only when that space lies past index 400;
        // otherwise the text breaks mid-word at 3200 characters.
        if (space > 400)
        {
            cut = cut.Substring(0, space);
        }

        return (cut + "\n\n" + RestInEmail, 9f, true);
    }
}
