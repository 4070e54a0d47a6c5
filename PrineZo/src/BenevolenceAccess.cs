using PrineZo.Security;

namespace PrineZo
{
    public static class BenevolenceAccess
    {
        public const string View = "Benevolence";
        public const string Approve = "BenevolenceApprove";

        /// <summary>
        /// The approve right alone is enough to see.
        /// </summary>
        public static bool CanSee() => UserContext.CanAccess( View ) || UserContext.CanAccess( Approve );
        public static bool CanApprove() => UserContext.CanAccess( Approve );
        /// <summary>
        /// The Benevolence right also changes the website form's members-only setting.
        /// </summary>
        public static bool CanChangeSettings() => UserContext.CanAccess( View );
    }
}
