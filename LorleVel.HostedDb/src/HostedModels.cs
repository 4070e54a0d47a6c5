namespace LorleVel.HostedDb;

/// <summary>Where the member database lives.</summary>
public enum CloudDatabaseKind
{
    /// <summary>The member database is on the machine the desktop copy runs on.</summary>
    ThisPc,
    /// <summary>Hosted by LorleVel.</summary>
    Hosted,
    /// <summary>On a server the church runs itself.</summary>
    OwnServer,
}

/// <summary>What a mail provider reported about a sent email.</summary>
public enum EmailProviderEventKind
{
    /// <summary>
    /// A provider event this code does not act on.
    /// </summary>
    Ignored,
    Delivered,
    Bounced,
    Opened,
    Clicked,
    Unsubscribed,
}

/// <summary>The support level a church buys.</summary>
public enum SupportTier
{
    /// <summary>
    /// No support bought.
    /// </summary>
    None,
    Tier1,
    Tier2,
}

/// <summary>Whether the trial reminder or the expired/export email should go out for a hosted church.</summary>
public enum TrialNoticeKind
{
    /// <summary>
    /// Sent when the trial ends: the database is read-only and the download link is in the mail.
    /// </summary>
    ExportReady,
    /// <summary>
    /// The follow-up reminder sent while the database stays read-only.
    /// </summary>
    Reminder,
}

/// <summary>
/// Hosted database lifecycle. A new database starts as a 45-day trial with
/// writes on. At day 45 it goes read-only and a download link is sent. Day 52
/// is the reminder. Day 60 the database is deleted.
/// </summary>
public enum RetentionAction
{
    /// <summary>Nothing to do.</summary>
    None,

    /// <summary>Set the database (or the website user) read-only.</summary>
    ReadOnly,

    /// <summary>Drop the database and its users.</summary>
    DeleteDatabase,
}

/// <summary>
/// Where a restore stands. The old database is retained during a switch and
/// only then removed.
/// </summary>
public enum RestoreState
{
    /// <summary>
    /// States run Requested, Copying, Verifying, Switched, RetainingOld, Completed; Failed is where
    /// a failed step stops.
    /// </summary>
    Requested,
    Copying,
    Verifying,
    Switched,
    RetainingOld,
    Completed,
    Failed,
}

/// <summary>Moves a restore from one state to the next.</summary>
public enum RestoreSignal
{
    /// <summary>
    /// Each signal is the event that lets a restore leave its current state.
    /// </summary>
    BeginCopy,
    CopySucceeded,
    VerifySucceeded,
    MarkRetained,
    RetentionElapsed,
    Fail,
}

/// <summary>Whether a license mail is the first one or a copy.</summary>
public enum LicenseMailKind
{
    /// <summary>
    /// The first mail for a license, as against a copy sent again.
    /// </summary>
    New,
    Copy,
}
