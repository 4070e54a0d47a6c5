using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace LorleVel.HostedDb;

/// <summary>The notice days of the hosted service.</summary>
public static class HostedTerms
{
    /// <summary>Days before the end of an unpaid trial when the ending warning goes out (day 38 of 45).</summary>
    public static readonly int[] UnpaidTrialEndingNoticeDays = { 7 };

    /// <summary>Days before the hosting period ends when the renewal notice goes out, largest first.</summary>
    public static readonly int[] HostingRenewalNoticeDays = { 30, 7 };

    /// <summary>Days after a lapse when a lapse warning goes out, before deletion on day 90.</summary>
    public static readonly int[] HostingLapseNoticeDays = { 0, 14, 25, 30, 60, 83 };
}

/// <summary>What the retention pass does to one church's database now.</summary>
public static class RetentionPlanner
{
    public static RetentionAction Plan(ChurchRecord church, DateTime utcNow)
    {
        if (!SubscriptionRules.HasHostedDatabase(church))
        {
            return RetentionAction.None;
        }

        if (SubscriptionRules.ShouldDeleteUnpaidTrial(church, utcNow)
            || SubscriptionRules.ShouldDeleteDatabase(church.Status, church.LapsedAtUtc, utcNow))
        {
            return RetentionAction.DeleteDatabase;
        }

        if (!church.ReadOnlyApplied
            && (SubscriptionRules.IsUnpaidTrialReadOnly(church, utcNow)
                || SubscriptionRules.IsReadOnly(church.Status, church.LapsedAtUtc, utcNow)))
        {
            return RetentionAction.ReadOnly;
        }

        return RetentionAction.None;
    }
}

/// <summary>Wording of the hosting renewal and lapse mails.</summary>
public static class HostingNoticeText
{
    /// <summary>An amount in minor units with its currency code, such as "60.00 USD".</summary>
    public static string FormatAmount(long amountMinor, string currency)
        => (amountMinor / 100m).ToString("0.00", CultureInfo.InvariantCulture) + " " + (currency ?? string.Empty).Trim().ToUpperInvariant();

    public static string RenewalSubject(DateTime renewsAtUtc)
        => "LorleVel™ Hosting renews on " + TrialNoticeText.EndDateLong(renewsAtUtc);

    public static string RenewalBody(DateTime renewsAtUtc, string amount, string portalUrl)
        => "Your LorleVel™ Hosting renews on " + TrialNoticeText.EndDateText(renewsAtUtc) + " for " + amount + "."
           + "\n\nTo change the card or cancel, open your billing page:\n\n" + portalUrl;

    public static string LapseSubject(int day, DateTime lapsedAtUtc)
        => day < 30
            ? "LorleVel™ Hosting payment did not go through"
            : "LorleVel™ hosted database is read-only";

    public static string LapseBody(int day, DateTime lapsedAtUtc, string? portalUrl, string? downloadUrl)
    {
        var readOnly = TrialNoticeText.EndDateText(lapsedAtUtc.AddDays(30));
        var deleted = TrialNoticeText.EndDateText(lapsedAtUtc.AddDays(90));
        var body = day < 30
            ? "The payment for your LorleVel™ Hosting did not go through. The database goes read-only on " + readOnly + " and is deleted on " + deleted + "."
            : "Your LorleVel™ hosted database is read-only because Hosting is not paid. It is deleted on " + deleted + ".";
        if (!string.IsNullOrWhiteSpace(portalUrl))
        {
            body += "\n\nTo pay and keep full access, open your billing page:\n\n" + portalUrl.Trim();
        }

        if (!string.IsNullOrWhiteSpace(downloadUrl))
        {
            body += "\n\nDownload a copy of your data with this secure link. This email does not attach the file. The link expires.\n\n" + downloadUrl.Trim();
        }

        return body;
    }
}

/// <summary>Checks for names placed into MySQL/MariaDB statements.</summary>
public static class MysqlPrivilegeScript
{
    private static readonly Regex SafeName = new("^[A-Za-z0-9_]{1,64}$", RegexOptions.CultureInvariant);

    /// <summary>True for a non-empty name of letters, digits and underscores, at most 64 long.</summary>
    public static bool IsSafeName(string? name) => name is not null && SafeName.IsMatch(name);
}
