/*
 * Checks and normalises person phone numbers and drives the red "Check This Number" hint. Examine
 * is the central check: it rejects letters, bad lengths, repeated digits, North American area,
 * exchange and fictional-number rules, and numbers libphonenumber cannot read or does not consider
 * valid. Accepted numbers come back with an E.164 form and a display form in the church's region
 * format. ForStorage and PrepareSave use it at save time to decide the stored value and whether
 * the number is marked textable. HintVisible uses it with the loaded textable flag to decide when
 * PhoneHintLabel shows the hint.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>Shared placement for the red "Check This Number" hint beside a Phone field.</summary>
    public static class PhoneHintLabel
    {
        /// <summary>
        /// Creates the hint hidden, at least 80 pixels wide and 28 high, and adds it to the parent
        /// on top of other controls so it is not covered. Apply then controls when it is visible.
        /// </summary>
        public static Label Create(Control parent, int left, int top, int width, string name)
        {
            Label label = new Label
            {
                Name = name,
                AutoSize = false,
                AutoEllipsis = true,
                Font = new Font("Segoe UI Semibold", 11F, FontStyle.Bold, GraphicsUnit.Point),
                ForeColor = RockTheme.Danger,
                BackColor = Color.Transparent,
                Location = new Point(left, top),
                Size = new Size(Math.Max(80, width), 28),
                Text = PhoneNumbers.HintText(),
                Visible = false,
                UseMnemonic = false
            };
            parent.Controls.Add(label);
            label.BringToFront();
            // Attaches the tooltip for the same "Phone_CheckThisNumber" string key that supplies
            // the label text.
            LorleVelToolTips.Set(label, "Phone_CheckThisNumber", false);
            return label;
        }

        public static void Apply(Label label, bool visible)
        {
            if (label == null) return;
            // Reads the hint text again on every call instead of keeping the text set at creation.
            label.Text = PhoneNumbers.HintText();
            label.Visible = visible;
        }
    }

    /// <summary>
    /// Result of examining one phone value: whether it was empty, whether it is textable,
    /// its E.164 form, the text to display, and the reason it was rejected, if any.
    /// </summary>
    public readonly struct PhoneCheck
    {
        /// <summary>
        /// Null strings are stored as empty, so callers never need to check these properties for
        /// null.
        /// </summary>
        public PhoneCheck(bool empty, bool textable, string e164, string display, string reason)
        {
            Empty = empty;
            Textable = textable;
            E164 = e164 ?? string.Empty;
            Display = display ?? string.Empty;
            Reason = reason ?? string.Empty;
        }

        public bool Empty { get; }

        public bool Textable { get; }

        public string E164 { get; }

        public string Display { get; }

        public string Reason { get; }
    }

    public static class PhoneNumbers
    {
        private const string ReasonLetters = "The phone number has letters in it.";
        private const string ReasonLength = "The phone number does not have a usable length.";
        private const string ReasonRepeated = "The phone number is the same digit repeated.";
        private const string ReasonArea = "The area code cannot start with 0 or 1.";
        private const string ReasonExchange = "The exchange code cannot start with 0 or 1.";
        private const string ReasonFictional = "555-01xx is a fictional number.";
        private const string ReasonUnreadable = "The phone number could not be read.";
        private const string ReasonNotReal = "The phone number is not a real number for its country.";

        /// <summary>
        /// Examines one typed value without prompting. Letters, bad length, repeated digits,
        /// North American area/exchange rules, fictional numbers, unreadable numbers, and
        /// numbers not real in their own country are rejected. The church region is used for
        /// local national numbers; a leading + always wins.
        /// </summary>
        public static PhoneCheck Examine(string phone, string region = null)
        {
            string t = (phone ?? string.Empty).Trim();
            // Blank input is Empty and not Textable, with no reason given. Callers test Empty
            // first.
            if (t.Length == 0) return new PhoneCheck(true, false, string.Empty, string.Empty, string.Empty);

            // Any letter rejects the number outright, including vanity letters and "ext".
            if (HasLetter(t)) return Reject(t, ReasonLetters);

            string digits = Digits(t);
            if (digits.Length < 7 || digits.Length > 15) return Reject(t, ReasonLength);
            if (AllSameDigit(digits)) return Reject(t, ReasonRepeated);

            // An explicit region wins over the church setting. Anything other than two letters
            // becomes US.
            string defaultRegion = NormalizeRegion(string.IsNullOrWhiteSpace(region) ? ChurchRegion() : region);
            bool givenPlus = t.StartsWith("+", StringComparison.Ordinal);
            // Only a leading + makes the digits be read with their own country code. Otherwise
            // they are read in the default region.
            string toParse = givenPlus ? "+" + digits : digits;

            global::PhoneNumbers.PhoneNumberUtil util = global::PhoneNumbers.PhoneNumberUtil.GetInstance();
            global::PhoneNumbers.PhoneNumber parsed;
            try
            {
                parsed = util.Parse(toParse, defaultRegion);
            }
            catch (global::PhoneNumbers.NumberParseException)
            {
                return Reject(t, ReasonUnreadable);
            }

            // North American numbers get extra checks on their ten-digit national number.
            if (parsed.CountryCode == 1)
            {
                string nsn = util.GetNationalSignificantNumber(parsed);
                if (nsn.Length != 10) return Reject(t, ReasonLength);
                if (nsn[0] == '0' || nsn[0] == '1') return Reject(t, ReasonArea);
                if (nsn[3] == '0' || nsn[3] == '1') return Reject(t, ReasonExchange);
                // For example, "202-555-0147" has exchange 555 followed by 01, so it is rejected
                // as fictional.
                if (nsn.Substring(3, 3) == "555" && nsn[6] == '0' && nsn[7] == '1')
                    return Reject(t, ReasonFictional);
            }

            // Numbers from other countries reach only this validity check.
            if (!util.IsValidNumber(parsed)) return Reject(t, ReasonNotReal);

            string e164 = util.Format(parsed, global::PhoneNumbers.PhoneNumberFormat.E164);
            string parsedRegion = util.GetRegionCodeForNumber(parsed) ?? string.Empty;
            // A number from the default region is shown in national format; one from any other
            // region is shown in international format.
            global::PhoneNumbers.PhoneNumberFormat render =
                parsedRegion.Equals(defaultRegion, StringComparison.OrdinalIgnoreCase)
                    ? global::PhoneNumbers.PhoneNumberFormat.NATIONAL
                    : global::PhoneNumbers.PhoneNumberFormat.INTERNATIONAL;
            string display = util.Format(parsed, render);
            return new PhoneCheck(false, true, e164, display, string.Empty);
        }

        public static string ChurchRegion()
        {
            try
            {
                // Any failure reading the setting falls back to US.
                return RegionFromMinistryCountry(Properties.Settings.Default.MinistryCountry);
            }
            catch (Exception)
            {
                return "US";
            }
        }

        /// <summary>Pure mapping used by <see cref="ChurchRegion"/>.</summary>
        public static string RegionFromMinistryCountry(string stored)
        {
            string s = (stored ?? string.Empty).Trim();
            // Uses the text after the last dash. For example, "Canada - CA" gives "CA", while
            // "Canada" or "X - CAN" gives "US".
            int dash = s.LastIndexOf('-');
            if (dash >= 0 && dash < s.Length - 1)
            {
                string code = s.Substring(dash + 1).Trim();
                if (code.Length == 2 && char.IsLetter(code[0]) && char.IsLetter(code[1]))
                    return code.ToUpperInvariant();
            }

            return "US";
        }

        /// <summary>True when two typed/stored values identify the same phone number.</summary>
        public static bool Same(string left, string right)
        {
            string a = Digits(left);
            string b = Digits(right);
            // A blank value never matches, even another blank.
            if (a.Length == 0 || b.Length == 0) return false;
            if (string.Equals(a, b, StringComparison.Ordinal)) return true;

            // 10-digit local form vs E.164 with the same national suffix.
            string longer = a.Length > b.Length ? a : b;
            string shorter = a.Length > b.Length ? b : a;
            // Matches when the shorter number has at least 10 digits and the longer one ends with
            // it with up to 3 extra digits. For example, "(202) 555-0199" matches "+12025550199".
            return shorter.Length >= 10
                && longer.Length - shorter.Length <= 3
                && longer.EndsWith(shorter, StringComparison.Ordinal);
        }

        /// <summary>Save-time canonical phone. Blank clears; rejected values are kept as typed.</summary>
        public static string ForStorage(string typed, string previous, bool previouslyTextable, out bool textable)
        {
            // Uses the church region, because no region is passed.
            PhoneCheck check = Examine(typed);
            if (check.Empty)
            {
                textable = true;
                return string.Empty;
            }

            if (!check.Textable)
            {
                textable = false;
                // A rejected number is kept as typed, trimmed, and marked not textable, so it
                // stays visible for correction.
                return (typed ?? string.Empty).Trim();
            }

            bool unchanged = Same(previous, check.E164);
            // A new or changed number is marked textable. Saving the same number again keeps the
            // earlier flag, so a number marked not textable stays that way.
            textable = !unchanged || previouslyTextable;
            return check.E164;
        }

        /// <summary>Reads the stored row for one per-number save.</summary>
        public static string PrepareSave(int personId, string typed, out bool textable)
        {
            string previous = string.Empty;
            bool previouslyTextable = true;
            // A new person (id 0 or below) has no stored number and counts as previously textable.
            if (personId > 0)
            {
                PeopleDatabase.Person stored = PeopleDatabase.Instance.GetPersonById(personId, false);
                previous = stored.CellPhone ?? string.Empty;
                previouslyTextable = PeopleDatabase.Instance.CellPhoneIsTextable(personId);
            }

            return ForStorage(typed, previous, previouslyTextable, out textable);
        }

        /// <summary>A loaded number shows the red hint while it is not marked textable.</summary>
        public static bool HintVisible(string typed, string loadedPhone, bool loadedTextable)
        {
            PhoneCheck check = Examine(typed);
            if (check.Empty) return false;
            // A rejected number always shows the hint.
            if (!check.Textable) return true;

            // A number that differs from the loaded one is treated as new and shows no hint. The
            // loaded number shows the hint only while it is marked not textable.
            if (string.IsNullOrWhiteSpace(loadedPhone) || !Same(loadedPhone, check.E164)) return false;
            return !loadedTextable;
        }

        public static string HintText()
        {
            return Strings.Get("Phone_CheckThisNumber");
        }

        private static PhoneCheck Reject(string typed, string reason)
        {
            // Display keeps the typed text and E164 stays empty, so rejected values are never
            // shown as if they had been normalised.
            return new PhoneCheck(false, false, string.Empty, typed, reason);
        }

        private static string NormalizeRegion(string region)
        {
            string r = (region ?? string.Empty).Trim();
            if (r.Length == 2 && char.IsLetter(r[0]) && char.IsLetter(r[1]))
                return r.ToUpper(CultureInfo.InvariantCulture);
            return "US";
        }

        private static bool HasLetter(string phone)
        {
            foreach (char ch in phone)
                if (char.IsLetter(ch)) return true;
            return false;
        }

        private static bool AllSameDigit(string digits)
        {
            // Returns false for no digits, so an empty string is never reported as repeated.
            if (digits.Length == 0) return false;
            char first = digits[0];
            for (int i = 1; i < digits.Length; i++)
                if (digits[i] != first) return false;
            return true;
        }

        private static string Digits(string phone)
        {
            if (string.IsNullOrEmpty(phone)) return string.Empty;
            StringBuilder sb = new StringBuilder(phone.Length);
            foreach (char ch in phone)
                if (char.IsDigit(ch)) sb.Append(ch);
            return sb.ToString();
        }
    }
}
