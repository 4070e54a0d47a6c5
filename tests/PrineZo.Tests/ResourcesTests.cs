using Xunit;

namespace PrineZo.Tests;

// Resources: the Strings text the program ships, read through its own ResourceManager.
public class ResourcesTests
{
    // ---- A delete confirmation names the item through the {0} its resource text carries ----

    [Fact]
    public void Delete_confirmation_fills_the_item_name_from_the_shipped_text()
    {
        string named = DeleteConfirmText.Format(Strings.Get("Delete_ConfirmExpense"), "  Office   Supplies ");
        Assert.Contains("Office Supplies", named);
        Assert.DoesNotContain("{0}", named);

        // Without a name the unnamed sentence is read from the resources, not echoed as its key.
        string unnamed = DeleteConfirmText.Ask(" ");
        Assert.NotEqual("Delete_ConfirmUnnamed", unnamed);
        Assert.False(string.IsNullOrWhiteSpace(unnamed));
    }
}
