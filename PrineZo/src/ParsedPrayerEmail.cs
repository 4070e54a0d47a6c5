/*
 * Mutable holder of a name, email, phone, two flags and summary and full texts; every string
 * property starts empty instead of null.
 */
namespace PrineZo;

public sealed class ParsedPrayerEmail
{
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Phone { get; set; } = string.Empty;
    public bool IncludeInPowerPoint { get; set; }
    public bool StaffOnly { get; set; }
    public string Summary { get; set; } = string.Empty;
    public string Full { get; set; } = string.Empty;
}
