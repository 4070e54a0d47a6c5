/*
 * Holds the Stripe giving configuration: the connected account, feature switches, accountant
 * access and the export schedule.
 */
namespace PrineZo;

public sealed class StripeGivingSettings
{
    public string ConnectedAccountId { get; set; } = string.Empty;

    public bool Enabled { get; set; }

    public bool WantsStripeGiving { get; set; }

    public bool PromptAnswered { get; set; }

    public bool AccountantPageEnabled { get; set; }

    public bool AchEnabled { get; set; }

    public string AccountantEmail { get; set; } = string.Empty;

    public string ExportFormat { get; set; } = "csv";

    public DayOfWeek ExportDay { get; set; } = DayOfWeek.Monday;

    public DayOfWeek ServiceDay { get; set; } = DayOfWeek.Sunday;

    public DateTime? LastExportDate { get; set; }

    public string AccountantUsername { get; set; } = string.Empty;

    public string AccountantPasswordHash { get; set; } = string.Empty;

    public string ConnectGrant { get; set; } = string.Empty;

    /// <summary>
    /// Each call returns a new instance, so changing it affects no other caller. It exports CSV on
    /// Monday with Sunday as the service day, and every other value is off or empty.
    /// </summary>
    public static StripeGivingSettings Defaults() => new();
}
