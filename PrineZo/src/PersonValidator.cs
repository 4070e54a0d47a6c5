/*
 * Validates and formats email addresses and phone numbers typed into person forms. Email is
 * checked with System.Net.Mail.MailAddress, and phone numbers are first judged by digit count,
 * with libphonenumber handling longer or international numbers. TryFormatPhone gives North
 * American numbers a (xxx) xxx-xxxx layout and passes others to the international formatter.
 */
using System;
using System.Linq;
using System.Net.Mail;

namespace PrineZo
{
    public static class PersonValidator
    {
        public static bool TryValidateContact(string phone, string email, out string message)
        {
            message = string.Empty;

            // Email is checked before phone, so when both are bad only the email message is
            // returned. Blank values pass.
            if (!string.IsNullOrWhiteSpace(email) && !IsValidEmail(email.Trim()))
            {
                message = "Please enter a valid email address.";
                return false;
            }

            if (!string.IsNullOrWhiteSpace(phone) && !IsValidPhone(phone))
            {
                message = "Please enter a valid phone number with 7 to 15 digits.";
                return false;
            }

            return true;
        }

        public static bool TryValidateEmail(string email, out string message)
        {
            message = string.Empty;
            if (!string.IsNullOrWhiteSpace(email) && !IsValidEmail(email.Trim()))
            {
                message = "Please enter a valid email address.";
                return false;
            }
            return true;
        }

        private static bool IsValidEmail(string email)
        {
            try
            {
                MailAddress mailAddress = new MailAddress(email);
                return mailAddress.Address == email;
            }
            catch
            {
                return false;
            }
        }

        private static bool IsValidPhone(string phone)
        {
            string digits = DigitsOnly(phone);
            if (digits.Length < 7 || digits.Length > 15)
            {
                return false;
            }

            // Seven to eleven digits pass on count alone. Only 12 to 15 digit numbers are checked
            // further.
            if (digits.Length <= 11)
            {
                return true;
            }

            string normalized = new string(phone.Where(c => char.IsDigit(c) || c == '+').ToArray());

            try
            {
                global::PhoneNumbers.PhoneNumberUtil phoneUtil = global::PhoneNumbers.PhoneNumberUtil.GetInstance();
                // The parse uses no default region, so without a leading + it generally fails. It
                // checks only that the number can be read, not that it is valid.
                phoneUtil.Parse(normalized, null);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool ShouldApplyTenDigitMask(string phone)
        {
            if (string.IsNullOrEmpty(phone))
                return true;

            // International and legacy numbers stay raw for the editable overlay.
            if (phone.TrimStart().StartsWith("+"))
                return false;

            // Numbers of ten digits or fewer, with no leading +, are suitable for the ten-digit
            // input mask.
            return DigitsOnly(phone).Length <= 10;
        }

        public static bool TryFormatPhone(string phone, out string formatted, out string message)
        {
            formatted = phone ?? string.Empty;
            message = string.Empty;

            if (string.IsNullOrWhiteSpace(phone))
            {
                formatted = string.Empty;
                return true;
            }

            bool international = phone.TrimStart().StartsWith("+");
            string digits = DigitsOnly(phone);
            if (digits.Length < 7 || digits.Length > 15)
            {
                message = "Please enter a valid phone number with 7 to 15 digits.";
                return false;
            }

            // For example, "555.123.4567" becomes "(555) 123-4567".
            if (digits.Length == 10 && !international)
            {
                formatted = string.Format("({0}) {1}-{2}", digits.Substring(0, 3), digits.Substring(3, 3), digits.Substring(6, 4));
                return true;
            }

            // An 11-digit number starting with 1 is formatted as North American even if it was
            // typed with a +. For example, "15551234567" becomes "+1 (555) 123-4567".
            if (digits.Length == 11 && digits.StartsWith("1"))
            {
                formatted = string.Format("+1 ({0}) {1}-{2}", digits.Substring(1, 3), digits.Substring(4, 3), digits.Substring(7, 4));
                return true;
            }

            // A leading + with any other length, or more than 11 digits, goes to libphonenumber.
            // If that fails, the original text is returned along with a message.
            if (international || digits.Length > 11)
            {
                if (!TryFormatInternational(phone, out formatted))
                {
                    message = "Please enter a valid international phone number.";
                    formatted = phone;
                    return false;
                }

                return true;
            }

            // Seven to nine digits without a + are stored as bare digits, with no punctuation.
            formatted = digits;
            return true;
        }

        private static bool TryFormatInternational(string number, out string formatted)
        {
            formatted = string.Empty;
            string trimmed = (number ?? string.Empty).Trim();
            bool hasPlus = trimmed.StartsWith("+");
            string digits = DigitsOnly(trimmed);
            if (digits.Length == 0)
            {
                return false;
            }

            string e164 = hasPlus ? "+" + digits : digits;
            try
            {
                global::PhoneNumbers.PhoneNumberUtil phoneUtil = global::PhoneNumbers.PhoneNumberUtil.GetInstance();
                // US is the default region, so a number without a + is read as North American. The
                // number must also pass IsValidNumber, not just parse.
                global::PhoneNumbers.PhoneNumber parsed = phoneUtil.Parse(e164, "US");
                if (!phoneUtil.IsValidNumber(parsed))
                {
                    return false;
                }

                formatted = phoneUtil.Format(parsed, global::PhoneNumbers.PhoneNumberFormat.INTERNATIONAL);
                return !string.IsNullOrEmpty(formatted);
            }
            catch
            {
                return false;
            }
        }

        private static string DigitsOnly(string phone)
        {
            if (string.IsNullOrEmpty(phone)) return string.Empty;
            // char.IsDigit also accepts non-ASCII decimal digits.
            return new string(phone.Where(char.IsDigit).ToArray());
        }
    }
}
