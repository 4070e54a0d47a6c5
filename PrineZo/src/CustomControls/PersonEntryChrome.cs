using System.Windows.Forms;

namespace PrineZo.CustomControls;

/// <summary>
/// Optional chrome for single-person entry fragments. Does <b>not</b> save, dirty-check,
/// delete, or renumber IDs.
/// </summary>
public static class PersonEntryChrome
{
    private const int RowGap = 8;

    /// <summary>Height for a match list starting 24px below the anchor and ending 8px above <paramref name="limitTop"/>.</summary>
    public static int MatchListHeightAbove(Control? anchor, int limitTop)
    {
        if (anchor is null)
        {
            // 48 is the smallest list height returned, with or without an anchor.
            return 48;
        }

        // With the anchor bottom at 100 and limitTop at 300 the list starts at 124 and gets 300 -
        // 124 - 8 = 168px.
        int top = anchor.Bottom + 24;
        return System.Math.Max(48, limitTop - top - 8);
    }

    /// <summary>Optional household label.</summary>
    public static void ShowHousehold(Label? label, string? familyName)
    {
        if (label is null)
        {
            return;
        }

        label.Text = string.IsNullOrWhiteSpace(familyName)
            ? "Household: none chosen"
            : "Household: " + familyName.Trim();
    }

    /// <summary>Fills an empty last name from the household name when one is known.</summary>
    public static void FillEmptyLastNameFromHousehold(TextBox? lastNameBox, string? familyName)
    {
        // Only a blank last name is filled, so text the user has already typed is never
        // overwritten.
        if (lastNameBox is null || !string.IsNullOrWhiteSpace(lastNameBox.Text))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(familyName))
        {
            return;
        }

        lastNameBox.Text = familyName.Trim();
    }
}
