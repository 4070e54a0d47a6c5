/*
 * Reports that the VBS background check feature exists; always true.
 */
namespace PrineZo
{
    public static class VbsBackgroundCheck
    {
        public static bool FeatureExists => true;
    }
}
