namespace PrineZo
{
    /// <summary>
    /// Somebody the Missed Weeks collection turned up, with the details on
    /// record for reaching them.
    /// </summary>
    public sealed class MissedWeeksPerson
    {
        /// <summary>
        /// Built with an initialiser and read-only after that.
        /// </summary>
        public int PersonId { get; init; }
        public string PreferredName { get; init; } = string.Empty;
        public string FirstName { get; init; } = string.Empty;
        public string LastName { get; init; } = string.Empty;
        public string Household { get; init; } = string.Empty;
        /// <summary>
        /// Empty when nothing is on record.
        /// </summary>
        public string Phone { get; init; } = string.Empty;
        public string Email { get; init; } = string.Empty;
    }
}
