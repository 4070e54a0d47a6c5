/*
 * Each known code reads its own text key through Strings.Get. The match is an exact,
 * case-sensitive string switch.
 */
namespace PrineZo
{
  /// <summary>
  /// Maps a budget service's result code to the words shown for it.
  /// </summary>
  public static class BudgetMessages
  {
    public static string For(string code)
    {
      switch (code)
      {
        case "Saved": return Strings.Get("Budget_Saved");
        case "Conflict": return Strings.Get("Budget_Conflict");
        case "WrongStatus": return Strings.Get("Budget_WrongStatus");
        case "NeedNote": return Strings.Get("Budget_NeedNote");
        case "NeedAmount": return Strings.Get("Budget_NeedAmount");
        case "NeedFund": return Strings.Get("Budget_NeedFund");
        case "NotFound": return Strings.Get("Budget_NotFound");
        case "CopyNone": return Strings.Get("Budget_CopyNone");
        case "Removed": return Strings.Get("Budget_Removed");
        case "NeedApproval": return Strings.Get("Budget_NeedApproval");
        // Any unknown code, null included, falls back to the not-found text.
        default: return Strings.Get("Budget_NotFound");
      }
    }
  }
}
