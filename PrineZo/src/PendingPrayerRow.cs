namespace PrineZo
{
    /// <summary>A church-level prayer request from the website waiting for approval.</summary>
    public sealed class PendingPrayerRow
    {
        public int Id { get; set; }
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;

        /// <summary>The short summary shown in lists.</summary>
        public string Summary { get; set; } = string.Empty;

        /// <summary>The request as it was written.</summary>
        public string Full { get; set; } = string.Empty;

        public bool StaffOnly { get; set; }

        /// <summary>The arrival notice has already gone out for this request.</summary>
        public bool NoticeSent { get; set; }
    }
}
