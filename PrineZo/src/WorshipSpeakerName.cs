using System;

namespace PrineZo
{
    /// <summary>
    /// "First Last" once, for title cards that have to print both. A preferred
    /// first name wins over the first name, and a surname already at the end of
    /// the chosen name is not printed twice.
    /// </summary>
    public static class WorshipSpeakerName
    {
        public static string Full(string preferred, string first, string last)
        {
            string surname = (last ?? string.Empty).Trim();
            string chosen = (preferred ?? string.Empty).Trim();
            string lead = chosen.Length > 0 ? chosen : (first ?? string.Empty).Trim();
            if (lead.Length == 0) return surname;
            if (surname.Length == 0) return lead;
            // The surname is dropped when the chosen name already ends with it after a space or is
            // the surname itself, case ignored: "Mary Ann Lee" plus "Lee" stays "Mary Ann Lee".
            if (lead.EndsWith(" " + surname, StringComparison.OrdinalIgnoreCase) || String.Equals(lead, surname, StringComparison.OrdinalIgnoreCase)) return lead;
            return lead + " " + surname;
        }
    }
}
