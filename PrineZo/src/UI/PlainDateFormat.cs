using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>
/// Forces PrineZo's DateTimePickers to display dates in a plain pattern, regardless of the
/// Windows region settings.
///
/// The picker is switched to Format=Custom and its CustomFormat is set to the current value
/// already formatted with the requested pattern, as a quoted literal. The ValueChanged hook
/// repaints that literal whenever the value changes.
/// </summary>
public static class PlainDateFormat
{
    public const string ShortDate = "M/d/yyyy";
    public const string LongDate = "dddd, MMMM d, yyyy";

    /// <summary>
    /// Counter, not a flag, so overlapping writes only clear Suspended after the last one finishes.
    /// </summary>
    private static int _suspend;
    /// <summary>
    /// Latest pattern per picker, read by the ValueChanged hook.
    /// </summary>
    private static readonly ConditionalWeakTable<DateTimePicker, string> _patterns = new();
    /// <summary>
    /// True while Paint() is writing to a picker.
    /// </summary>
    public static bool Suspended => _suspend > 0;

    /// <summary>
    /// Switch the picker to a custom format, paint it with the given pattern and repaint it
    /// whenever its value changes. Safe on null / disposed pickers.
    /// </summary>
    public static void Apply(DateTimePicker picker, string pattern)
    {
        if (picker is null || picker.IsDisposed || string.IsNullOrEmpty(pattern)) return;
        picker.Format = DateTimePickerFormat.Custom;
        _patterns.AddOrUpdate(picker, pattern);
        Paint(picker, pattern);
        // Each call adds another handler and none is ever removed, so Apply should run once per
        // picker; Repaint changes the spelling without adding one.
        picker.ValueChanged += (_, _) => Paint(picker, _patterns.TryGetValue(picker, out var current) ? current : pattern);
    }

    /// <summary>
    /// Re-run the in-place repaint for a picker that's already been Apply()'d -- use after the
    /// "Date Format" preference changes, or anything else that should flip the spelling.
    /// </summary>
    public static void Repaint(DateTimePicker picker, string pattern)
    {
        if (picker is null || picker.IsDisposed || string.IsNullOrEmpty(pattern)) return;
        picker.Format = DateTimePickerFormat.Custom;
        _patterns.AddOrUpdate(picker, pattern);
        Paint(picker, pattern);
    }

    private static void Paint(DateTimePicker picker, string pattern)
    {
        if (picker.IsDisposed || _suspend > 0) return;
        // Capture the picker's current value before we touch CustomFormat, so it can be
        // restored if the format write changes it.
        DateTime preserved = picker.Value;

        // Bail out of any Paint() that doesn't actually have anything to change.
        string wanted = preserved.ToString(pattern, CultureInfo.CurrentCulture);
        // The whole formatted date becomes one quoted literal, so pattern letters in the text are
        // not re-read as format codes; embedded apostrophes are doubled. Example: "Men's" becomes
        // "'Men''s'".
        string customFormat = "'" + wanted.Replace("'", "''") + "'";
        // Skip when both the literal and the date already match, so repeated calls write nothing.
        if (string.Equals(picker.CustomFormat, customFormat, StringComparison.Ordinal)
            && picker.Value.Date == preserved.Date)
        {
            return;
        }

        // The counter makes nested Paint calls return early, so a Value write that raises
        // ValueChanged does not re-enter this method.
        _suspend++;
        try
        {
            if (!string.Equals(picker.CustomFormat, customFormat, StringComparison.Ordinal))
                picker.CustomFormat = customFormat;
            // If the format write changed the date, put the captured date back.
            if (picker.Value.Date != preserved.Date)
                picker.Value = preserved;
        }
        finally { _suspend--; }
    }
}
