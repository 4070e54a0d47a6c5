namespace PrineZo;

/// <summary>
/// Translation ids for a restricted document's server reply, without importing WinForms.
/// Keeping the id table here makes it directly testable.
/// </summary>
public static class RestrictedDocumentText
{
    /// <summary>
    /// Plain lookup for a caller that already holds a translation id. Problem trims the server code
    /// first, and a null or unknown code falls through to the "denied" message.
    /// </summary>
    public static string Get(string key) => Strings.Get(key);

    /// <summary>The translated message for a server problem id, or "no permission" for any
    /// id the server added after this build.</summary>
    public static string Problem(string code) => Strings.Get(code?.Trim() switch
    {
        "need-title" => "Restricted_NeedTitle",
        "need-file" => "Restricted_NeedFile",
        "too-big" => "Restricted_TooBig",
        "bad-type" => "Restricted_BadType",
        "duplicate" => "Restricted_Duplicate",
        "not-empty" => "Restricted_NotEmpty",
        "printing-off" => "Restricted_PrintingOff",
        "stamp-failed" => "Restricted_StampFailed",
        "failed" => "Restricted_Failed",
        _ => "Restricted_Denied"
    });
}
