using System.Globalization;

namespace PrineZo;

// Each song's own following switch, kept by key. A song with no answer kept
// follows the master setting.
public sealed class PresenterAutoFollowSession
{
    private readonly Dictionary<string, bool> _hand = new(StringComparer.Ordinal);

    public bool Master { get; private set; }

    // The user's own choice, on their own computer. Off: an operator's hand
    // turns a song's following off outright. On: that hand holds a song that
    // is already following rather than turning following off with it.
    // Checked in one place, FollowStep.OnOperatorStep.
    public bool PauseOnOverride { get; set; }

    public void SetMaster(bool on)
    {
        Master = on;
    }

    // A song with its own answer kept uses it; any other follows the master.
    public bool IsOn(string? key)
    {
        // An empty or null key never has its own answer and always follows the master.
        return !string.IsNullOrEmpty(key) && _hand.TryGetValue(key, out bool on) ? on : Master;
    }

    // Whether a song has its own answer kept.
    public bool IsHandSet(string? key)
    {
        return !string.IsNullOrEmpty(key) && _hand.ContainsKey(key);
    }

    public void SetSong(string? key, bool on)
    {
        // Empty keys are ignored so every song without a key keeps following the master.
        if (string.IsNullOrEmpty(key))
        {
            return;
        }
        _hand[key] = on;
    }

    // Switches the given songs' following off.
    public void Reset(IEnumerable<string> keys)
    {
        if (keys is null)
        {
            return;
        }
        foreach (string key in keys)
        {
            if (!string.IsNullOrEmpty(key))
            {
                // Stored as an explicit off, so these songs stay off even when the master is on.
                _hand[key] = false;
            }
        }
    }

    // The song's identity, in one place, so a window is never matched against
    // a song it did not record.
    public static string Key(int itemId, int index, string? title)
    {
        if (itemId > 0)
        {
            // A positive item id alone identifies the song; the row and title are used only when
            // there is none.
            return "item:" + itemId.ToString(CultureInfo.InvariantCulture);
        }
        return "row:" + index.ToString(CultureInfo.InvariantCulture) + ":" + (title ?? string.Empty).Trim();
    }
}
