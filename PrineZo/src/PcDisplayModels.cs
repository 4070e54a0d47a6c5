using System.Text.Json.Serialization;

namespace PrineZo;

/// <summary>User-facing role/setup and monitor-command problems with stable UI text.</summary>
public static class PcDisplayIssues
{
    /// <summary>
    /// The text itself is the identity of each issue: Key maps the exact English string to a lookup
    /// key, so editing a message here also requires editing its case in Key.
    /// </summary>
    public const string NeedStaff = "Assign at least one monitor to Staff desktop.";
    public const string OneKiosk = "Only one monitor can be the Kiosk on this PC.";
    public const string OneCalendar = "Only one monitor can be the Wall calendar on this PC.";
    public const string NeedPublic = "Assign a Kiosk or Wall calendar, or this PC doesn't need a display setup.";
    public const string TouchWarning = "Touch check: the Kiosk monitor isn't receiving touch. Open Tablet PC Settings to fix it.";
    public const string NeedTwo = "This setup needs 2 or more monitors.";
    public const string NotSetUp = "This PC isn't set up for multiple displays.";
    public const string Damaged = "This PC's display setup file is damaged.";
    public const string ResetBody = "This removes this PC's display setup and closes Kiosk and Wall calendar on this PC. Church settings are not changed.";
    /// <summary>
    /// Placeholder {0} is the role name and {1} the monitor, filled by string.Format.
    /// </summary>
    public const string MissingMonitor = "{0} monitor ({1}) not found.";
    public const string StaffOneMissing = "A Staff monitor ({0}) is not connected. LorleVel™ is using the Staff monitors that are still connected.";
    public const string StaffAllMissing = "No Staff monitor is connected. LorleVel™ opened on the Windows primary display. The mouse is not kept on a Staff monitor.";
    public const string NoSerial = "These monitors have no serial number. LorleVel™ tells them apart by the connector. Swapping cables may swap the roles. Identify monitors checks the numbers.";
    public const string BlankRole = "Display schedule can blank only a Kiosk or Wall calendar that is assigned on this PC.";
    /// <summary>
    /// Placeholder {0} is the opening time.
    /// </summary>
    public const string Closed = "Closed — opens at {0}";
    public const string Crash = "{0} stopped several times. LorleVel™ will wait before opening it again.";
    public const string MouseLike = "This touch screen reported the tap as a mouse. Mapping and keeping the mouse on the staff monitors can misbehave.";
    public const string TapWrong = "That tap landed on the wrong monitor. Open Tablet PC Settings and map the touch screen to its own monitor.";
    public const string Connecting = "Connecting…";
    public const string RunningKiosk = "Kiosk running on {0}";
    public const string RunningCalendar = "Calendar running on {0}";
    public const string NoneRunning = "No extra display is running.";
    public const string KioskName = "Kiosk";
    public const string CalendarName = "Wall calendar";

    /// <summary>Lookup key for a known role/setup string; any other text gets the NeedStaff key.</summary>
    public static string Key(string english) => english switch
    {
        NeedStaff => "PcDisplays_NeedStaff",
        OneKiosk => "PcDisplays_OneKiosk",
        OneCalendar => "PcDisplays_OneCalendar",
        NeedPublic => "PcDisplays_NeedPublic",
        TouchWarning => "PcDisplays_TouchWarning",
        NeedTwo => "PcDisplays_NeedTwo",
        NotSetUp => "PcDisplays_NotSetUp",
        Damaged => "PcDisplays_Damaged",
        ResetBody => "PcDisplays_ResetBody",
        MissingMonitor => "PcDisplays_MissingMonitor",
        StaffOneMissing => "PcDisplays_StaffOneMissing",
        StaffAllMissing => "PcDisplays_StaffAllMissing",
        NoSerial => "PcDisplays_NoSerial",
        BlankRole => "PcDisplays_BlankRole",
        Closed => "PcDisplays_Closed",
        Crash => "PcDisplays_Crash",
        MouseLike => "PcDisplays_MouseLike",
        TapWrong => "PcDisplays_TapWrong",
        Connecting => "PcDisplays_Connecting",
        RunningKiosk => "PcDisplays_RunningKiosk",
        RunningCalendar => "PcDisplays_RunningCalendar",
        NoneRunning => "PcDisplays_NoneRunning",
        _ => "PcDisplays_NeedStaff"
    };
}

/// <summary>What loading the one config file meant — the banner and the settings page both need this.</summary>
public sealed class ThisPcDisplaysLoad
{
    /// <summary>
    /// Config is expected to be null unless Kind says the file loaded.
    /// </summary>
    public ThisPcDisplaysLoadKind Kind { get; init; }
    public ThisPcDisplaysConfig? Config { get; init; }
}

/// <summary>A known monitor for multi-display setup. Identity is the EDID manufacturer, model and serial, with the connector.</summary>
public sealed class PcMonitorRecord
{
    [JsonPropertyName("edidManufacturer")]
    public string EdidManufacturer { get; set; } = "";

    [JsonPropertyName("edidModel")]
    public string EdidModel { get; set; } = "";

    [JsonPropertyName("edidSerial")]
    public string EdidSerial { get; set; } = "";

    /// <summary>What the staff member calls this screen.</summary>
    [JsonPropertyName("friendlyName")]
    public string FriendlyName { get; set; } = "";

    /// <summary>The video output the monitor was plugged into — a fallback when the EDID has no serial.</summary>
    [JsonPropertyName("connector")]
    public string Connector { get; set; } = "";

    /// <summary>The role name of this monitor: Staff, Kiosk, Calendar or Presentation.</summary>
    [JsonPropertyName("role")]
    public string Role { get; set; } = "Staff";

    /// <summary>
    /// Recomputed on every read, and Create trims and null-guards the stored fields, so hand-edited
    /// JSON with spaces or nulls still matches.
    /// </summary>
    public EdidIdentity Identity =>
        EdidIdentity.Create(EdidManufacturer, EdidModel, EdidSerial, Connector);
}

/// <summary>One weekly interval in the display schedule.</summary>
public sealed class PcDisplayHours
{
    [JsonPropertyName("days")]
    public List<string> Days { get; set; } = new();

    /// <summary>
    /// Kept as text in the saved file; parsing into times happens outside this type.
    /// </summary>
    [JsonPropertyName("from")]
    public string From { get; set; } = "";

    [JsonPropertyName("to")]
    public string To { get; set; } = "";
}

/// <summary>
/// When this PC's kiosk and calendar may run.
/// </summary>
public sealed class PcDisplaySchedule
{
    [JsonPropertyName("enabled")]
    public bool Enabled { get; set; }

    /// <summary>Only these roles may blank: the saved names are Kiosk and Calendar.</summary>
    [JsonPropertyName("blankRoles")]
    public List<string> BlankRoles { get; set; } = new();

    [JsonPropertyName("on")]
    public List<PcDisplayHours> On { get; set; } = new();
}

/// <summary>Outcome of the on-tap mapping check.</summary>
public sealed class PcTouchMappingCheck
{
    [JsonPropertyName("result")]
    public string Result { get; set; } = "";

    [JsonPropertyName("lastVerified")]
    public DateTimeOffset? LastVerified { get; set; }
}

/// <summary>
/// The per-PC wall and kiosk display setup: the monitors with their roles,
/// the per-PC switches and the display schedule.
/// </summary>
public sealed class ThisPcDisplaysConfig
{
    /// <summary>
    /// Records the file layout version; a file written with a different layout can be told apart by
    /// this number.
    /// </summary>
    [JsonPropertyName("schemaVersion")]
    public int SchemaVersion { get; set; } = 1;

    /// <summary>Windows name of this PC.</summary>
    [JsonPropertyName("pcName")]
    public string PcName { get; set; } = "";

    [JsonPropertyName("monitors")]
    public List<PcMonitorRecord> Monitors { get; set; } = new();

    [JsonPropertyName("touchMappingCheck")]
    public PcTouchMappingCheck TouchMappingCheck { get; set; } = new();

    /// <summary>
    /// On by default, so a new setup keeps the mouse on staff monitors unless turned off.
    /// </summary>
    [JsonPropertyName("keepMouseOnStaffMonitor")]
    public bool KeepMouseOnStaffMonitor { get; set; } = true;

    [JsonPropertyName("startAtSignIn")]
    public bool StartAtSignIn { get; set; }

    [JsonPropertyName("displaySchedule")]
    public PcDisplaySchedule DisplaySchedule { get; set; } = new();

    /// <summary>True when a monitor on this PC is the Kiosk.</summary>
    public bool HasKiosk => Monitors.Exists(monitor => IsRole(monitor.Role, PcDisplayRole.Kiosk));

    /// <summary>True when a monitor on this PC is the Wall calendar.</summary>
    public bool HasCalendar => Monitors.Exists(monitor => IsRole(monitor.Role, PcDisplayRole.Calendar));

    /// <summary>
    /// Null text trims to null and so never equals a role name.
    /// </summary>
    public static bool IsRole(string? text, PcDisplayRole role) =>
        string.Equals(text?.Trim(), RoleName(role), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Any role without its own arm, Staff included, maps to "Staff".
    /// </summary>
    public static string RoleName(PcDisplayRole role) => role switch
    {
        PcDisplayRole.Kiosk => "Kiosk",
        PcDisplayRole.Calendar => "Calendar",
        PcDisplayRole.Presentation => "Presentation",
        _ => "Staff"
    };

    /// <summary>
    /// Any role other than Calendar is named Kiosk here, including Staff and Presentation.
    /// </summary>
    public static string PublicName(PcDisplayRole role) =>
        role == PcDisplayRole.Calendar ? "Wall calendar" : "Kiosk";
}
