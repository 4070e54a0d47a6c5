using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>
/// Turns spoken words into what a field holds: digits for numbers, a written email or phone,
/// the list item or date that was named, and the field a spoken label points at.
/// </summary>
public static class VoiceFields
{
    private static readonly Dictionary<string, int> Units = new(StringComparer.Ordinal)
    {
        ["zero"] = 0, ["oh"] = 0, ["one"] = 1, ["two"] = 2, ["three"] = 3, ["four"] = 4, ["five"] = 5,
        ["six"] = 6, ["seven"] = 7, ["eight"] = 8, ["nine"] = 9, ["ten"] = 10, ["eleven"] = 11,
        ["twelve"] = 12, ["thirteen"] = 13, ["fourteen"] = 14, ["fifteen"] = 15, ["sixteen"] = 16,
        ["seventeen"] = 17, ["eighteen"] = 18, ["nineteen"] = 19,
        ["first"] = 1, ["second"] = 2, ["third"] = 3, ["fourth"] = 4, ["fifth"] = 5, ["sixth"] = 6,
        ["seventh"] = 7, ["eighth"] = 8, ["ninth"] = 9, ["tenth"] = 10, ["eleventh"] = 11,
        ["twelfth"] = 12, ["thirteenth"] = 13, ["fourteenth"] = 14, ["fifteenth"] = 15,
        ["sixteenth"] = 16, ["seventeenth"] = 17, ["eighteenth"] = 18, ["nineteenth"] = 19
    };

    private static readonly Dictionary<string, int> Tens = new(StringComparer.Ordinal)
    {
        ["twenty"] = 20, ["thirty"] = 30, ["forty"] = 40, ["fifty"] = 50, ["sixty"] = 60,
        ["seventy"] = 70, ["eighty"] = 80, ["ninety"] = 90,
        ["twentieth"] = 20, ["thirtieth"] = 30
    };

    /// <summary>
    /// Number words become digits, everything else is kept: "twenty one" gives "21", "one
    /// hundred five" gives "105", and digits said one by one stay one by one ("five five five"
    /// gives "5 5 5"), which a caller that wants a run of digits joins.
    /// </summary>
    public static string WordsToDigits(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return string.Empty;

        string[] words = text.Replace('-', ' ').Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        var output = new List<string>(words.Length);
        int i = 0;
        while (i < words.Length)
        {
            string word = words[i].ToLowerInvariant();
            if (Tens.TryGetValue(word, out int tens))
            {
                // "twenty one" is one number; "twenty" alone stays 20.
                int value = tens;
                if (i + 1 < words.Length && Units.TryGetValue(words[i + 1].ToLowerInvariant(), out int unit) && unit is > 0 and < 10)
                {
                    value += unit;
                    i++;
                }
                i++;
                output.Add(Hundreds(words, ref i, value));
                continue;
            }

            if (Units.TryGetValue(word, out int single))
            {
                i++;
                output.Add(Hundreds(words, ref i, single));
                continue;
            }

            output.Add(words[i]);
            i++;
        }

        return string.Join(" ", output);
    }

    /// <summary>
    /// "five hundred" and "five hundred twelve": a number followed by hundred takes the number
    /// after it as its last two digits.
    /// </summary>
    private static string Hundreds(string[] words, ref int i, int value)
    {
        if (value is < 1 or > 99 || i >= words.Length || !string.Equals(words[i], "hundred", StringComparison.OrdinalIgnoreCase))
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        i++;
        int total = value * 100;
        if (i < words.Length && string.Equals(words[i], "and", StringComparison.OrdinalIgnoreCase)) i++;
        if (i < words.Length)
        {
            string next = words[i].ToLowerInvariant();
            if (Tens.TryGetValue(next, out int tens))
            {
                total += tens;
                i++;
                if (i < words.Length && Units.TryGetValue(words[i].ToLowerInvariant(), out int unit) && unit is > 0 and < 10)
                {
                    total += unit;
                    i++;
                }
            }
            else if (Units.TryGetValue(next, out int unit) && unit > 0)
            {
                total += unit;
                i++;
            }
        }

        return total.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Formats spoken words for a box of the given kind. Text is returned as it came.
    /// </summary>
    public static string ForKind(FieldKind kind, string text)
    {
        string heard = (text ?? string.Empty).Trim();
        switch (kind)
        {
            case FieldKind.Digits:
                return DigitsOf(heard);

            case FieldKind.Zip:
            {
                // Five digits, or ZIP+4 written with its dash.
                string digits = DigitsOf(heard);
                return digits.Length == 9 ? digits.Substring(0, 5) + "-" + digits.Substring(5) : digits;
            }

            case FieldKind.Phone:
            {
                // Written the way the people screens store a phone; a spoken "plus" keeps it
                // international.
                string digits = DigitsOf(heard);
                bool international = heard.StartsWith("+", StringComparison.Ordinal)
                    || heard.StartsWith("plus", StringComparison.OrdinalIgnoreCase);
                string said = international ? "+" + digits : digits;
                return PersonValidator.TryFormatPhone(said, out string formatted, out _) ? formatted : said;
            }

            case FieldKind.Email:
                return Email(heard);

            case FieldKind.Apartment:
            {
                // "apartment four b" is written "4B": the spoken unit word goes, number words
                // become digits and single letters are capitals.
                var parts = WordsToDigits(heard).Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                    .Where(part => !IsOneOf(part, "apartment", "apt", "unit", "suite", "number", "no"))
                    .Select(part => part.Trim('.', ',', '#'))
                    .Where(part => part.Length > 0)
                    .Select(part => part.Length == 1 ? part.ToUpperInvariant() : part);
                return string.Concat(parts);
            }

            default:
                return heard;
        }
    }

    private static string DigitsOf(string heard)
    {
        var builder = new StringBuilder();
        foreach (char c in WordsToDigits(heard))
        {
            if (char.IsDigit(c)) builder.Append(c);
        }
        return builder.ToString();
    }

    /// <summary>"Pat dot Lee at example dot com" is written pat.lee@example.com.</summary>
    private static string Email(string heard)
    {
        var builder = new StringBuilder();
        foreach (string raw in WordsToDigits(heard).Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
        {
            string word = raw.ToLowerInvariant();
            builder.Append(word switch
            {
                "at" => "@",
                "dot" or "period" or "point" => ".",
                "underscore" => "_",
                "dash" or "hyphen" or "minus" => "-",
                _ => word
            });
        }
        // A recogniser that already wrote "@" or "." leaves its trailing full stop behind.
        return builder.ToString().TrimEnd('.');
    }

    private static readonly string[] BuiltNavigation = { "go to", "move to", "jump to", "field" };

    /// <summary>True when the words start by asking to move to a field ("go to city").</summary>
    public static bool AsksToNavigate(string heard)
    {
        string said = VoiceCommands.Normalize(heard);
        return said.Length > 0 && Navigation().Any(lead => said == lead || said.StartsWith(lead + " ", StringComparison.Ordinal));
    }

    /// <summary>The words with any leading "go to" taken off.</summary>
    public static string StripNavigation(string heard)
    {
        string said = VoiceCommands.Normalize(heard);
        foreach (string lead in Navigation().OrderByDescending(lead => lead.Length))
        {
            if (said.StartsWith(lead + " ", StringComparison.Ordinal)) return said.Substring(lead.Length + 1);
            if (said == lead) return string.Empty;
        }
        return said;
    }

    private static IEnumerable<string> Navigation()
    {
        string translated = VoiceCommands.Say("VoiceCmd_Words_GoTo", string.Join(", ", BuiltNavigation));
        return translated.Split(',').Select(VoiceCommands.Normalize).Where(word => word.Length > 0)
            .Concat(BuiltNavigation).Distinct();
    }

    /// <summary>
    /// The field whose label was spoken: the label to its left on the same line, or else the one
    /// right above it. Null when no shown field's label matches.
    /// </summary>
    public static Control FindByLabel(Form form, string heard, IEnumerable<Control> fields)
    {
        string wanted = StripNavigation(heard);
        if (form == null || wanted.Length == 0 || fields == null) return null;

        foreach (Control field in fields)
        {
            if (field == null || !field.Visible || !field.Enabled || !field.CanFocus) continue;
            Label label = LabelOf(field);
            string caption = label != null ? label.Text : field.AccessibleName;
            string said = VoiceCommands.Normalize((caption ?? string.Empty).Replace("&", string.Empty));
            if (said.Length > 0 && said == wanted) return field;
        }

        return null;
    }

    private static Label LabelOf(Control field)
    {
        if (field.Parent == null) return null;

        Label best = null;
        int bestDistance = int.MaxValue;
        foreach (Control sibling in field.Parent.Controls)
        {
            if (sibling is not Label label || !label.Visible || string.IsNullOrWhiteSpace(label.Text)) continue;

            Rectangle box = field.Bounds;
            Rectangle at = label.Bounds;
            int distance;
            bool sameLine = at.Bottom > box.Top && at.Top < box.Bottom;
            if (sameLine && at.Right <= box.Left + 4)
            {
                distance = box.Left - at.Right;
            }
            else if (at.Bottom <= box.Top + 4 && at.Right > box.Left && at.Left < box.Right)
            {
                // A label above counts as farther than one beside the field.
                distance = 1000 + box.Top - at.Bottom;
            }
            else
            {
                continue;
            }

            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = label;
            }
        }

        return best;
    }

    /// <summary>
    /// Selects the list item that was named: the same words, else the only item starting with
    /// them, else the only one containing them. False when nothing or more than one matches.
    /// </summary>
    public static bool Choose(ComboBox combo, string text)
    {
        string said = VoiceCommands.Normalize(text);
        if (combo == null || said.Length == 0 || combo.Items.Count == 0) return false;

        var items = new List<(int Index, string Words)>();
        for (int i = 0; i < combo.Items.Count; i++)
        {
            items.Add((i, VoiceCommands.Normalize(combo.GetItemText(combo.Items[i]))));
        }

        int index = Single(items.Where(item => item.Words == said));
        if (index < 0) index = Single(items.Where(item => item.Words.StartsWith(said, StringComparison.Ordinal)));
        if (index < 0) index = Single(items.Where(item => item.Words.Contains(said)));
        if (index < 0)
        {
            // "number three" and "twelve" name an item by its digits as well.
            string digits = VoiceCommands.Normalize(WordsToDigits(said));
            if (digits != said) index = Single(items.Where(item => item.Words == digits));
        }
        if (index < 0) return false;

        combo.SelectedIndex = index;
        return true;
    }

    private static int Single(IEnumerable<(int Index, string Words)> matches)
    {
        var list = matches.Take(2).ToList();
        return list.Count == 1 ? list[0].Index : -1;
    }

    /// <summary>
    /// Sets the picker to a spoken date ("March 5, 2015", "march fifth twenty fifteen"). False
    /// when the words are no date or the date is outside the picker's range.
    /// </summary>
    public static bool SetDate(DateTimePicker picker, string text)
    {
        if (picker == null || string.IsNullOrWhiteSpace(text)) return false;
        if (!TryReadDate(text, out DateTime date)) return false;
        if (date < picker.MinDate || date > picker.MaxDate) return false;

        // A picker with a check box is ticked, since a date was given.
        if (picker.ShowCheckBox) picker.Checked = true;
        picker.Value = date.Date + picker.Value.TimeOfDay;
        return true;
    }

    /// <summary>
    /// Reads a spoken date. A year said in two pairs ("twenty fifteen") is joined, and "5th"
    /// loses its ending, before the current culture and then US English try to read it.
    /// </summary>
    private static bool TryReadDate(string text, out DateTime date)
    {
        date = default;
        var words = WordsToDigits(text).Replace(",", " ").Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ToList();
        for (int i = 0; i < words.Count; i++)
        {
            string word = words[i];
            foreach (string ending in new[] { "st", "nd", "rd", "th" })
            {
                if (word.Length > ending.Length && word.EndsWith(ending, StringComparison.OrdinalIgnoreCase)
                    && word.Substring(0, word.Length - ending.Length).All(char.IsDigit))
                {
                    words[i] = word.Substring(0, word.Length - ending.Length);
                }
            }
        }

        // "20 15" as the last two words is the year 2015.
        if (words.Count >= 2
            && words[words.Count - 2].Length == 2 && words[words.Count - 2].All(char.IsDigit)
            && words[words.Count - 1].Length == 2 && words[words.Count - 1].All(char.IsDigit))
        {
            words[words.Count - 2] += words[words.Count - 1];
            words.RemoveAt(words.Count - 1);
        }

        string joined = string.Join(" ", words);
        return DateTime.TryParse(joined, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out date)
            || DateTime.TryParse(joined, CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.AllowWhiteSpaces, out date);
    }

    private static bool IsOneOf(string word, params string[] words)
    {
        return words.Any(candidate => string.Equals(word.Trim('.', ',', '#'), candidate, StringComparison.OrdinalIgnoreCase));
    }
}
