/*
 * Pure checks that tell a directory panel or sheet whether picture bytes still have to be fetched,
 * judged only from the arguments; a null array is what calls for a fetch.
 */
namespace PrineZo
{
    public static class DirectoryPhotoPlan
    {
        public static bool PanelNeedsHousehold(byte[] householdPicture)
        {
            return householdPicture == null;
        }

        public static bool PanelNeedsPersonPortrait(bool includeHouseholdPicture, byte[] householdPicture,
            byte[] personPortrait, int personId)
        {
            // A portrait is wanted only for a positive person id with none loaded, and then only
            // when no non-empty household picture will be shown in its place.
            if (personId <= 0 || personPortrait != null)
            {
                return false;
            }
            bool showsHousehold = includeHouseholdPicture && householdPicture != null && householdPicture.Length != 0;
            return !showsHousehold;
        }

        public static bool SheetNeedsHouseholdBytes(bool includePictureInDirectory, byte[] householdPicture)
        {
            return includePictureInDirectory && householdPicture == null;
        }
    }
}
