/*
 * Gates the VBS screens on the current user's access: seeing needs either the view or the manage
 * right, and managing needs the manage right.
 */
using System.Windows.Forms;
using PrineZo.Security;

namespace PrineZo
{
    public static class VbsAccess
    {
        public const string View = "Vbs";
        public const string Manage = "VbsManage";

        public static bool CanSee() => UserContext.CanAccess( View ) || UserContext.CanAccess( Manage );
        public static bool CanManage() => UserContext.CanAccess( Manage );
    }
}
