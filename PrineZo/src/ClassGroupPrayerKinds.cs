/*
 * Kinds of prayer list; ClassList has the value "Class", not its member name.
 */
namespace PrineZo;

public static class ClassGroupPrayerKinds
{
    public const string Church = "Church";
    public const string ClassList = "Class";
    public const string Group = "Group";
}
