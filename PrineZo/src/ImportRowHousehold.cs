namespace PrineZo;

/// <summary>Household family id helpers used by the import row plan and the preview.</summary>
internal static class ImportRowHousehold
{
   /// <summary>True when this row still depends on a family id that did not load.</summary>
   public static bool KindNeedsHouseholdWarning(this ImportRowPlan row, int familyId)
      => row.KeyKind == "child" && familyId <= 0;
}
