using System;

namespace PrineZo
{
    // One stretch of dates a person has said they cannot serve, both ends whole days
    public sealed class BlockoutSpan
    {
        public int BlockoutId { get; set; }
        public int PersonId { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Note { get; set; } = string.Empty;
    }
}
