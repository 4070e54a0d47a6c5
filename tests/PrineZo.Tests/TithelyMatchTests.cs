using LorleVel.Tithely;
using Xunit;

namespace PrineZo.Tests;

// The nightly Tithe.ly import matches each donor to a person: stored donor id, then email, then name.
public class TithelyMatchTests
{
    private static readonly TithelyPersonRef[] People =
    {
        new TithelyPersonRef { PersonId = 1, FirstName = "Ann", LastName = "Lee", Email = "ann@example.org", TithelyDonorId = "D-9" },
        new TithelyPersonRef { PersonId = 2, FirstName = "Bob", LastName = "Ray", Email = "bob@example.org" },
        new TithelyPersonRef { PersonId = 3, FirstName = "Bob", LastName = "Ray", Email = "robert@example.org" },
    };

    [Fact]
    public void Donor_is_matched_by_id_then_email_then_a_unique_name()
    {
        Assert.Equal(1, TithelyPeopleMatch.Match("D-9", "someone@else.org", "Zed", People));
        Assert.Equal(2, TithelyPeopleMatch.Match("", "BOB@example.org ", "", People));
        Assert.Equal(1, TithelyPeopleMatch.Match("", "", "ann lee", People));
        // Two people share the name, so a name alone gives no match.
        Assert.Null(TithelyPeopleMatch.Match("", "", "Bob Ray", People));
    }
}
