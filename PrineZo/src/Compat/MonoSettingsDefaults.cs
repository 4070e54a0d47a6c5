using System.Configuration;

namespace PrineZo.Properties;

// Mono's settings provider writes a setting that is still at its default as an empty value, which
// then reads back blank (the kiosk role times, Kiosk Mode, …). Before a save each such value is set
// to itself, so its default is what gets written.
internal sealed partial class Settings
{
    public Settings()
    {
        SettingsSaving += (_, _) =>
        {
            foreach (SettingsPropertyValue value in PropertyValues)
            {
                // Reading the value first gives one never read its default.
                object current = value.PropertyValue;
                if (value.UsingDefaultValue) value.PropertyValue = current;
            }
        };
    }
}
