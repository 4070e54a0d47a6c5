/*
 * Names the kinds of VBS event and turns a stored kind into display text. An unknown kind is shown
 * trimmed, as it is.
 */
using System;
namespace PrineZo
{
    public static class VbsKind
    {
        public const string Vbs = "vbs";
        public const string Camp = "camp";

        public static string Label( string kind )
            => ( kind ?? string.Empty ).Trim() switch
            {
                Vbs => Strings.Get( "VbsEvent_KindVbs" ),
                Camp => Strings.Get( "VbsEvent_KindCamp" ),
                _ => ( kind ?? string.Empty ).Trim()
            };
    }
}
