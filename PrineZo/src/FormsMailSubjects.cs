namespace PrineZo;

/// <summary>
/// Every closing bracket is part of the tag. Without it, "[LorleVel VBS" would match VBS Volunteer
/// and "[LorleVel Volunteer" would match Volunteer Swap.
/// </summary>
public static class FormsMailSubjects
{
    public const string Sermon = "[LorleVel Sermon]";
    public const string Prayer = "[LorleVel Prayer Request]";
    public const string Notification = "[LorleVel Notification]";
    public const string Signup = "[LorleVel Sign-up]";
    public const string Benevolence = "[LorleVel Benevolence]";
    public const string VbsVolunteer = "[LorleVel VBS Volunteer]";
    public const string Vbs = "[LorleVel VBS]";
    public const string GroupJoin = "[LorleVel Group Join]";
    public const string FamilyInfo = "[LorleVel Family Info]";
    public const string VolunteerSwap = "[LorleVel Volunteer Swap]";
    public const string Volunteer = "[LorleVel Volunteer]";
}
