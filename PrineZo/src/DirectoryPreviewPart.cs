/*
 * The four parts of a directory preview: cover, household, ending, phone list.
 */
namespace PrineZo;

public enum DirectoryPreviewPart
{
    Cover,
    Household,
    Ending,
    PhoneList
}
