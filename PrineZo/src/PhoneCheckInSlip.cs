namespace PrineZo
{
    /// <summary>
    /// One child checked in from a parent's phone, as the kiosk prints it: the child's name, the
    /// pickup person, the matching code, and the label notes. Kind is "sunday" or "vbs"; ChildId is
    /// the check-in child's id for a Sunday slip.
    /// </summary>
    public sealed class PhoneCheckInSlip
    {
        public string Kind { get; set; } = "sunday";
        public int ChildId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Pickup { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
        public string Allergies { get; set; } = string.Empty;
        public string Medical { get; set; } = string.Empty;
    }
}
