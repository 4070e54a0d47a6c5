/*
 * Holds the fixed English wording of the outreach network screens in one lookup table and hands it
 * out through a single method. Callers ask for a line by its key. Lines with {0} or {1} come back
 * as unfilled patterns, so the caller supplies the values, for example through string.Format. A
 * key with no entry is returned as typed, so a missing or misspelt key shows up on screen as its
 * own name. The table is built once, when the class is first used, and is only read after that.
 */
namespace PrineZo;

/// <summary>
/// The words of the outreach network screens (the network card in App Settings, the network
/// map and the join request). Text that formats a value carries its {0} placeholders. An unknown
/// key comes back as itself, so a missing line is seen rather than blank.
/// </summary>
public static class NetworkText
{
    /// <summary>
    /// Keys are matched with ordinal comparison, so case and spelling must match exactly: "agree"
    /// finds nothing and comes back as "agree". Placeholders are numbered in the order the values
    /// are passed, so "Loaded" expects two values, {0} for the homes and {1} for the churches.
    /// </summary>
    private static readonly Dictionary<string, string> Text = new(StringComparer.Ordinal)
    {
        ["Agree"] = "I agree to share our church's canvass coverage with the churches on the network.",
        ["AgreeTip"] = "Only streets, visit counts and your church name are shared. Names, notes and prayers stay here.",
        ["AlreadySending"] = "Coverage is already being sent.",
        ["Apply"] = "Join the network",
        ["ApplyCancel"] = "Cancel",
        ["ApplyCancelTip"] = "Close without sending a request.",
        ["ApplyIntro"] = "Ask to join the outreach network. When the request is approved you receive a join code.",
        ["ApplyMissing"] = "Fill in the required fields and check the agreement first.",
        ["ApplySend"] = "Send request",
        ["ApplySendTip"] = "Sends this request to the network.",
        ["ApplySent"] = "Your request was sent. The join code comes by email once it is approved.",
        ["ApplyStatusTip"] = "What happened with the request.",
        ["ApplyTip"] = "Joins the network with the join code you received.",
        ["ApplyTitle"] = "Join the outreach network",
        ["CardTip"] = "Share the streets your church has walked, so churches nearby do not knock on the same doors.",
        ["CardTitle"] = "Outreach network",
        ["ChurchNotFound"] = "The network does not know this church. Check the join code.",
        ["ChurchPaused"] = "This church's sharing is paused on the network.",
        ["Close"] = "Close",
        ["CloseTip"] = "Close the network map.",
        ["CouldNotReach"] = "The network could not be reached. Coverage stays queued and is sent later.",
        ["CouldNotSave"] = "The network settings could not be saved on this computer.",
        ["FieldNote"] = "Note (optional)",
        ["FieldOptionalTip"] = "Anything the network should know about your church.",
        ["HttpsRequired"] = "The network address must start with https://.",
        ["JoinCodeNeeded"] = "Type the join code first.",
        ["JoinLabel"] = "Join code",
        ["JoinRefused"] = "That join code was not accepted.",
        ["JoinTip"] = "The code the network sent you. It is typed once.",
        ["Joined"] = "Joined the network as {0}.",
        ["KeyRefused"] = "The network no longer accepts this computer's key. Type the join code again.",
        ["Loaded"] = "{0} homes from {1} churches.",
        ["Loading"] = "Loading…",
        ["MapButton"] = "Network map",
        ["MapButtonTip"] = "Shows the streets other churches on the network have walked.",
        ["MapTip"] = "Homes visited by the churches on the network.",
        ["MapTitle"] = "Outreach network map",
        ["NetworkOff"] = "The network server is not answering network requests right now.",
        ["Queued"] = "The network could not be reached. Coverage is queued and sent when it answers.",
        ["Refresh"] = "Refresh",
        ["RefreshTip"] = "Loads the network map again.",
        ["SearchBusy"] = "The place search is busy. Try again in a minute.",
        ["SearchEmpty"] = "Type a place to go to.",
        ["SearchGo"] = "Go",
        ["SearchGoTip"] = "Moves the map to that place.",
        ["SearchLabel"] = "Go to",
        ["SearchNotFound"] = "That place was not found.",
        ["SearchTip"] = "A town, an address, or a latitude and longitude.",
        ["SearchUnavailable"] = "The place search is not available right now.",
        ["Searching"] = "Searching…",
        ["SendNow"] = "Send coverage now",
        ["SendNowTip"] = "Sends the queued coverage without waiting.",
        ["Sent"] = "{0} homes sent to the network.",
        ["SharedTip"] = "How many homes your church has shared.",
        ["SharedTitle"] = "Shared by you",
        ["SharingOff"] = "Sharing is off. Turn it on to send coverage.",
        ["Showing"] = "Showing {0}.",
        ["StatusJoined"] = "Joined as {0}. {1} homes waiting to be sent.",
        ["StatusNotJoined"] = "Not joined.",
        ["StatusTip"] = "Whether this church is on the network, and what is waiting to be sent.",
        ["TabTitle"] = "Network",
        ["Test"] = "Test",
        ["TestOk"] = "The network answered. This church is {0}.",
        ["TestTip"] = "Checks that the network can be reached with this computer's key.",
        ["Toggle"] = "Share our coverage",
        ["ToggleTip"] = "When on, the streets your church walks are shared with the network.",
        ["TooManyTries"] = "Too many tries. Wait a while and try again.",
        ["TotalsTip"] = "Homes visited by each church on the network.",
        ["TotalsTitle"] = "Churches on the network",
        ["Working"] = "Working…",
        ["Yours"] = "{0} (your church)",
    };

    /// <summary>
    /// Looks a line up by key and returns either its wording or the key itself. It never returns
    /// null, and an unknown key does not throw.
    /// </summary>
    public static string Get(string key)
    {
        // A null key is swapped for an empty string because Dictionary lookups throw on a null
        // key. No entry has an empty key, so a null key falls through to the second branch and
        // comes back as an empty string. Formatting the "Loaded" pattern with 120 and 3 gives "120
        // homes from 3 churches."
        return Text.TryGetValue(key ?? string.Empty, out string? value) ? value : key ?? string.Empty;
    }
}
