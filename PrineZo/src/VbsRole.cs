/*
 * Lists the codes of the six VBS volunteer roles, checks whether a code is one of them, and maps
 * each code to display text.
 */
using System;
namespace PrineZo
{
    public static class VbsRole
    {
        public const string Teacher      = "teacher";
        public const string Helper       = "helper";
        public const string Crafts       = "crafts";
        public const string Snacks       = "snacks";
        public const string Music        = "music";
        public const string Registration = "registration";

        public static readonly string[] All = { Teacher, Helper, Crafts, Snacks, Music, Registration };

        public static bool IsKnown( string code )
        {
            // Matching is exact and case-sensitive after trimming, so " teacher " is known but
            // "Teacher" is not.
            string c = ( code ?? string.Empty ).Trim();
            foreach ( string r in All )
                if ( r == c )
                    return true;
            return false;
        }

        /// <summary>
        /// The same trimming applies here. Unknown codes come back trimmed instead of translated.
        /// </summary>
        public static string Label( string code ) => ( code ?? string.Empty ).Trim() switch
        {
            Teacher      => Strings.Get( "VbsVol_RoleTeacher" ),
            Helper       => Strings.Get( "VbsVol_RoleHelper" ),
            Crafts       => Strings.Get( "VbsVol_RoleCrafts" ),
            Snacks       => Strings.Get( "VbsVol_RoleSnacks" ),
            Music        => Strings.Get( "VbsVol_RoleMusic" ),
            Registration => Strings.Get( "VbsVol_RoleRegistration" ),
            _            => ( code ?? string.Empty ).Trim()
        };
    }
}
