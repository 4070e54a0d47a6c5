using PrineZo.Security;

namespace PrineZo;

/// <summary>Hosted website editing, gated by the hosting entitlement.</summary>
public static class WebsiteEditing
{
   public const string LearnMoreUrl = "https://website-hosting.example/church-websites/";

   /// <summary>
   /// Both Try methods only report the hosting entitlement and open nothing themselves.
   /// </summary>
   public static bool CanOpen => WebsiteHostingEntitlement.WebsiteHostingActive;

   /// <summary>True when the hosted editor may be opened.</summary>
   public static bool TryOpenEditor()
   {
      return CanOpen;
   }

   public static bool TryOpenDashboard()
   {
      return CanOpen;
   }
}
