using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// Presentation advance seconds per item. Stored under the item key <c>followDelay</c>.
/// Empty means use the global delay. A number is a per-item value, clamped to zero through the maximum,
/// including zero to advance without delay. Unparsable values are treated as empty.
/// </summary>
public static class FollowAdvanceDelay
{
    /// <summary>
    /// Item json key.
    /// </summary>
    public const string Key = "followDelay";

    /// <summary>
    /// Per-item ceiling.
    /// </summary>
    public const int MaxSeconds = 30;

    /// <summary>
    /// Clamps a value to zero through <see cref="MaxSeconds"/>.
    /// </summary>
    public static int Clamp(int seconds)
    {
        // Zero is allowed and means advance with no delay. Only negative values are raised.
        if (seconds < 0)
        {
            return 0;
        }

        return seconds > MaxSeconds ? MaxSeconds : seconds;
    }

    /// <summary>
    /// Reads the stored choice.
    /// </summary>
    public static FollowDelayChoice Read(string? stored)
    {
        var value = (stored ?? string.Empty).Trim();
        if (value.Length == 0)
        {
            // An empty value defers to the global delay. The seconds value is ignored in that
            // case.
            return new FollowDelayChoice(true, 0);
        }

        // Only invariant-culture integers parse. "5" is accepted, while "5.0" and "five" defer to
        // the global delay.
        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var seconds))
        {
            // Out-of-range numbers are kept as per-item values after clamping. "-3" becomes 0 and
            // "45" becomes 30.
            return new FollowDelayChoice(false, Clamp(seconds));
        }

        return new FollowDelayChoice(true, 0);
    }

    /// <summary>
    /// Seconds to use for one item, given the global fallback in seconds.
    /// </summary>
    public static int Effective(string itemJson, int globalSeconds)
    {
        return Read(Value(itemJson, Key)).Effective(globalSeconds);
    }

    /// <summary>
    /// Raw item value, or empty when unset or unreadable.
    /// </summary>
    private static string Value(string? json, string key)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return string.Empty;
        }

        try
        {
            // Deserializing into string values means that json holding a non-string value, such as
            // {"followDelay":5}, throws and is read as unset.
            var values = JsonSerializer.Deserialize<Dictionary<string, string>>(json);
            if (values is not null && values.TryGetValue(key, out var value))
            {
                return value ?? string.Empty;
            }
        }
        catch (JsonException)
        {
            return string.Empty;
        }

        return string.Empty;
    }

    /// <summary>
    /// Merges the choice into an item's json. The key is removed when the choice defers to the global delay.
    /// </summary>
    public static string Write(string? itemJson, FollowDelayChoice choice)
    {
        Dictionary<string, string> values;
        try
        {
            values = string.IsNullOrWhiteSpace(itemJson)
                ? new Dictionary<string, string>(StringComparer.Ordinal)
                : JsonSerializer.Deserialize<Dictionary<string, string>>(itemJson) ?? new Dictionary<string, string>(StringComparer.Ordinal);
        }
        catch (JsonException)
        {
            // Unreadable json is replaced instead of merged, so any other keys it held are dropped
            // when written.
            values = new Dictionary<string, string>(StringComparer.Ordinal);
        }

        if (choice.UseGlobal)
        {
            values.Remove(Key);
        }
        else
        {
            values[Key] = Clamp(choice.Seconds).ToString(CultureInfo.InvariantCulture);
        }

        if (values.Count == 0)
        {
            // An empty string, not "{}", signals an item with no stored values.
            return string.Empty;
        }

        return JsonSerializer.Serialize(values);
    }
}

/// <summary>
/// A stored delay choice. UseGlobal means the item follows the global delay.
/// </summary>
public readonly record struct FollowDelayChoice(bool UseGlobal, int Seconds)
{
    /// <summary>
    /// Resolves to the number of seconds for dispatch, given the global fallback in seconds.
    /// </summary>
    public int Effective(int globalSeconds)
    {
        if (!UseGlobal)
        {
            return FollowAdvanceDelay.Clamp(Seconds);
        }

        // The global value is clamped too, so a global of 60 yields 30.
        return FollowAdvanceDelay.Clamp(globalSeconds);
    }
}
