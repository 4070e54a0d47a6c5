namespace PrineZo;

/// <summary>
/// The integration keys (Brevo, Twilio, Google Calendar, Mux) in effect: the church's own saved
/// value, else, for the built-in church only, the built-in value. The built-in values in this
/// source are "YOUR_…" placeholders for keys that are not shipped; a placeholder is never used
/// as a key.
/// </summary>
public static class MelronorIntegrationDefaults
{
    public const string BuiltInBrevoApiKey = "YOUR_BREVO_API_KEY";
    public const string BuiltInGoogleCalendarApiKey = "YOUR_GOOGLE_CALENDAR_API_KEY";
    public const string BuiltInMuxTokenId = "YOUR_MUX_TOKEN_ID";
    public const string BuiltInMuxSecretKey = "YOUR_MUX_SECRET_KEY";
    public const string BuiltInMuxPlaybackId = "YOUR_MUX_PLAYBACK_ID";
    public const string BuiltInTwilioAccountSid = "YOUR_TWILIO_ACCOUNT_SID";
    public const string BuiltInTwilioAuthToken = "YOUR_TWILIO_AUTH_TOKEN";
    public const string BuiltInTwilioFromPhoneNumber = "YOUR_TWILIO_FROM_PHONE_NUMBER";

    /// <summary>The active church is the built-in church (profile 1).</summary>
    public static bool IsBuiltInChurch
    {
        get
        {
            try
            {
                return ChurchTenantService.Instance.ActiveTenantId == ChurchTenantService.MelronorTenantId;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static string EffectiveBrevoApiKey => Effective(Saved("BrevoApiKey"), BuiltInBrevoApiKey);
    public static string EffectiveGoogleCalendarApiKey => Effective(Saved("GoogleCalendarApiKey"), BuiltInGoogleCalendarApiKey);
    public static string EffectiveMuxTokenID => Effective(Saved("MuxTokenID"), BuiltInMuxTokenId);
    public static string EffectiveMuxSecretKey => Effective(Saved("MuxSecretKey"), BuiltInMuxSecretKey);
    public static string EffectiveMuxPlaybackId => Effective(Saved("MuxPlaybackId"), BuiltInMuxPlaybackId);
    public static string EffectiveTwilioAccountSid => Effective(Saved("TwilioAccountSid"), BuiltInTwilioAccountSid);
    public static string EffectiveTwilioAuthToken => Effective(Saved("TwilioAuthToken"), BuiltInTwilioAuthToken);
    public static string EffectiveTwilioFromPhoneNumber => Effective(Saved("TwilioFromPhoneNumber"), BuiltInTwilioFromPhoneNumber);

    /// <summary>What a settings box shows: the saved value, else the built-in value for the built-in church.</summary>
    public static string Resolve(string saved, string builtInValue, bool builtInChurch)
    {
        string value = (saved ?? string.Empty).Trim();
        if (value.Length > 0)
        {
            return value;
        }
        return builtInChurch ? (builtInValue ?? string.Empty).Trim() : string.Empty;
    }

    /// <summary>
    /// What Save writes, the mirror of <see cref="Resolve"/>: a box still showing the built-in
    /// value for the built-in church keeps what was saved before (usually nothing), so the
    /// built-in value is never copied into the church's own settings.
    /// </summary>
    public static string ValueToStore(string previouslySaved, string displayed, string builtInValue, bool builtInChurch)
    {
        string shown = (displayed ?? string.Empty).Trim();
        string builtIn = (builtInValue ?? string.Empty).Trim();
        if (builtInChurch && builtIn.Length > 0 && string.Equals(shown, builtIn, StringComparison.Ordinal))
        {
            return (previouslySaved ?? string.Empty).Trim();
        }
        return shown;
    }

    // The plain setting, else the copy the protected store keeps once the plain one was moved there.
    private static string Saved(string settingName)
    {
        try
        {
            if (Properties.Settings.Default[settingName] is string plain && plain.Trim().Length > 0)
            {
                return plain;
            }
            return AppSettingsSecretStore.ReadSettings().TryGetValue(settingName, out string kept) ? kept : string.Empty;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    private static string Effective(string saved, string builtInValue)
    {
        string value;
        try
        {
            value = Resolve(saved, builtInValue, IsBuiltInChurch);
        }
        catch (Exception)
        {
            value = (saved ?? string.Empty).Trim();
        }
        return value.StartsWith("YOUR_", StringComparison.Ordinal) ? string.Empty : value;
    }
}
