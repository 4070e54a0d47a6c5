using System.Collections.Generic;

namespace PrineZo
{
    // The kinds of help a church is asked for, stored as a short lowercase code
    public static class BenevolenceKind
    {
        public const string Rent = "rent";
        public const string Utilities = "utilities";
        public const string Groceries = "groceries";
        public const string Gas = "gas";
        public const string Medical = "medical";
        public const string Other = "other";

        // The order the lists offer them in
        public static readonly IReadOnlyList<string> All = new[] { Rent, Utilities, Groceries, Gas, Medical, Other };

        public static bool IsKnown(string? code)
        {
            string key = (code ?? string.Empty).Trim().ToLowerInvariant();
            foreach (string kind in All)
            {
                if (kind == key)
                {
                    return true;
                }
            }
            return false;
        }

        // The kind in words; an unknown code is shown as stored, so older or custom kinds still read
        public static string Label(string? code)
        {
            switch ((code ?? string.Empty).Trim().ToLowerInvariant())
            {
                case Rent: return Strings.Get("Benevolence_KindRent");
                case Utilities: return Strings.Get("Benevolence_KindUtilities");
                case Groceries: return Strings.Get("Benevolence_KindGroceries");
                case Gas: return Strings.Get("Benevolence_KindGas");
                case Medical: return Strings.Get("Benevolence_KindMedical");
                case Other: return Strings.Get("Benevolence_KindOther");
                default: return (code ?? string.Empty).Trim();
            }
        }
    }
}
