/*
 * A deck's title and its slides, each slide a pair of strings.
 */
namespace PrineZo;

public interface IDeckContent
{
    string Title { get; }

    IReadOnlyList<(string, string)> Slides { get; }
}
