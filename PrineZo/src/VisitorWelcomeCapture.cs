/*
 * Holds one visitor's welcome form input; text fields start empty, not null, and VisitDate stays
 * default(DateTime) until it is set.
 */
using System;

namespace PrineZo;

public sealed class VisitorWelcomeCapture
{
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Phone { get; set; } = string.Empty;
    public DateTime VisitDate { get; set; }
    public string Thoughts { get; set; } = string.Empty;
    public bool EmailOptIn { get; set; }
    public bool TextOptIn { get; set; }
    public bool CallOptIn { get; set; }
}
