using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace PrineZo;

public static class RetiredEmailSettings
{
    /// <summary>The part of a setting's name that marks the retired sender.</summary>
    public static readonly string RetiredNamePart = "SendGrid";

    /// <summary>
    /// Null or empty names never match. The match is case-insensitive anywhere in the name, so both
    /// "SendGridKey" and "mySendgrid" count.
    /// </summary>
    public static bool IsRetiredName(string name) =>
        !string.IsNullOrEmpty(name) && name.Contains(RetiredNamePart, StringComparison.OrdinalIgnoreCase);

    /// <summary>Remove every retired email key from a JSON settings document; true when
    /// something was removed.</summary>
    public static bool RemoveProperties(JObject document)
    {
        if (document is null) return false;
        // Matches are collected first and removed after the loop, because removing a property
        // while enumerating Properties() would change the sequence being walked.
        List<JProperty> retired = [];
        foreach (JProperty property in document.Properties())
            if (IsRetiredName(property.Name))
                retired.Add(property);
        foreach (JProperty property in retired)
            property.Remove();
        return retired.Count > 0;
    }

    /// <summary>The user config XML without any retired email setting; unchanged text when
    /// there are none.</summary>
    public static string DropFromUserConfigXml(string xml)
    {
        // A cheap text check comes first. A file that never mentions the name is returned as it is
        // and never parsed, so it cannot throw here.
        if (string.IsNullOrWhiteSpace(xml) || !xml.Contains(RetiredNamePart, StringComparison.OrdinalIgnoreCase))
            return xml;

        XDocument document = XDocument.Parse(xml, LoadOptions.PreserveWhitespace);
        List<XElement> retired = [];
        foreach (XElement element in document.Descendants())
        {
            // Only elements whose local name is "setting" are candidates, whatever namespace they
            // carry.
            if (!string.Equals(element.Name.LocalName, "setting", StringComparison.Ordinal)) continue;
            if (element.Attribute("name") is { } name && IsRetiredName(name.Value))
                retired.Add(element);
        }

        // Returning the original string keeps the caller's ordinal comparison equal, so an
        // untouched file is not rewritten.
        if (retired.Count == 0) return xml;

        foreach (XElement element in retired)
            element.Remove();
        // Formatting is disabled so the whitespace preserved on load is written back as it was
        // read.
        return document.ToString(SaveOptions.DisableFormatting);
    }

    /// <summary>Rewrite this user's settings file without any retired email setting.
    /// A failure is logged and left alone: a stray old value is harmless, and a damaged
    /// settings file is not.</summary>
    public static void DropFromCurrentUserConfig()
    {
        if (!UserSettingsWriteGate.AllowsWrite)
            return;
        try
        {
            System.Configuration.Configuration config =
                System.Configuration.ConfigurationManager.OpenExeConfiguration(
                    System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal);
            DropFromUserConfigFile(config.FilePath);
        }
        catch (Exception)
        {
            // The file is left alone; a stray old value is harmless, a damaged file is not.
            SimpleFileLogger.LogError("Could not drop a retired email setting from user settings.", null);
        }
    }

    /// <summary>Drop retired email settings from one user-settings file, rewriting it only
    /// when something was removed.</summary>
    public static void DropFromUserConfigFile(string path)
    {
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            return;
        string text = File.ReadAllText(path);
        string cleaned = DropFromUserConfigXml(text);
        // The file is written only when the text really changed. A file with no retired setting
        // keeps its timestamp and is never at risk from a write.
        if (!string.Equals(text, cleaned, StringComparison.Ordinal))
            File.WriteAllText(path, cleaned);
    }
}
