namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// One row of the birthdays table, as the calendar shows it. Filled in place by the database
        /// readers (passed by ref), so it is a value type.
        /// </summary>
        public struct Birthday
        {
            public Birthday()
            {
                FirstName = string.Empty;
                LastName = string.Empty;
            }

            public int ID { get; set; }
            /// <summary>The person the birthday belongs to; 0 when it is not linked to a person.</summary>
            public int PersonId { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public DateTime BirthDate { get; set; }
            public bool IncludeInCalendar { get; set; }
        }

        /// <summary>
        /// One row of the anniversaries table, as the calendar shows it.
        /// </summary>
        public struct Anniversary
        {
            public Anniversary()
            {
                LastName = string.Empty;
                HusbandFirstName = string.Empty;
                WifeFirstName = string.Empty;
            }

            public int ID { get; set; }
            public string LastName { get; set; }
            public string HusbandFirstName { get; set; }
            public string WifeFirstName { get; set; }
            /// <summary>0 when the husband is not linked to a person.</summary>
            public int HusbandPersonId { get; set; }
            /// <summary>0 when the wife is not linked to a person.</summary>
            public int WifePersonId { get; set; }
            public DateTime AnniversaryDate { get; set; }
            public bool IncludeInCalendar { get; set; }
        }
    }
}
