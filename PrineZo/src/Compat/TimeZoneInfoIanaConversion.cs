/*
 * Adds static TryConvertWindowsIdToIanaId and TryConvertIanaIdToWindowsId members to TimeZoneInfo
 * through an extension block, each handing its id to the matching TZConvert lookup and returning
 * that lookup's success flag.
 */
using TimeZoneConverter;

namespace System;

/// <summary>net48 lacks TimeZoneInfo's IANA/Windows id conversions; served by TimeZoneConverter.</summary>
internal static class TimeZoneInfoIanaConversion
{
    extension(TimeZoneInfo)
    {
        public static bool TryConvertWindowsIdToIanaId(string windowsId, out string ianaId)
        {
            return TZConvert.TryWindowsToIana(windowsId, out ianaId);
        }

        public static bool TryConvertIanaIdToWindowsId(string ianaId, out string windowsId)
        {
            return TZConvert.TryIanaToWindows(ianaId, out windowsId);
        }
    }
}
