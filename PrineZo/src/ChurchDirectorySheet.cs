using System;

namespace PrineZo
{
    // The pure side of the printable sheet: what a household's title is, which picture
    // belongs on it, and the layout points the PDF draws from. Nothing here touches
    // QuestPDF, so the layout can be unit tested on its own.
    public static class ChurchDirectorySheet
    {
        public const float LetterWidth = 612;
        public const float LetterHeight = 792;
        public const float HouseholdNamePoints = 24;
        public const float PersonNamePoints = 18;
        public const float AddressPoints = 12;
        public const float PhoneEmailPoints = 10;
        public const float MinistryPoints = 9;
        public const float DirectoryWordPoints = 8;
        public const string DirectoryWord = "Directory";
        public const string InkColor = "#1A1A1A";
        public const string PhotoBoxColor = "#ECECEC";

        public static string Title(string familyName)
        {
            string name = (familyName ?? string.Empty).Trim();
            // A blank family name still gets a printed title rather than an empty heading.
            return name.Length > 0 ? name : "Household";
        }

        public static byte[] Picture(bool includeHouseholdPicture, byte[] householdPicture, byte[] personPortrait)
        {
            if (includeHouseholdPicture && householdPicture != null && householdPicture.Length > 0)
            {
                return householdPicture;
            }
            // An empty byte array counts as no picture, so null is returned rather than an empty
            // image.
            return personPortrait != null && personPortrait.Length > 0 ? personPortrait : null;
        }

        // The household photo wins when it is included; otherwise a household of one
        // uses that person's portrait, and any other household goes without.
        public static byte[] HouseholdPicture(bool includeHouseholdPicture, byte[] householdPicture,
            int householdSize, byte[] onlyPersonPortrait)
        {
            if (includeHouseholdPicture && householdPicture != null && householdPicture.Length > 0)
            {
                return householdPicture;
            }
            // Larger households without a household photo get no picture at all, even if members
            // have portraits.
            return householdSize == 1 && onlyPersonPortrait != null && onlyPersonPortrait.Length > 0
                ? onlyPersonPortrait : null;
        }

        public static string MinistryLine(string stored)
            => (stored ?? string.Empty).Trim();

        // Only when the household allows it and has a picture of its own.
        public static bool IncludeHouseholdPhoto(bool includePictureInDirectory, byte[] householdPicture)
            => includePictureInDirectory && householdPicture != null && householdPicture.Length > 0;
    }
}
