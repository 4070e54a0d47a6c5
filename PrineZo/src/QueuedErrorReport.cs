/*
 * Plain data for one queued report; every member starts empty rather than null.
 */
using System.Collections.Generic;

namespace PrineZo
{
    // One error report email waiting to be sent.
    public sealed class QueuedErrorReport
    {
        public string Throttle { get; set; } = string.Empty;
        /// <summary>
        /// UTC start time stored as DateTime ticks.
        /// </summary>
        public long StartedUtcTicks { get; set; }
        public string Subject { get; set; } = string.Empty;
        public string Body { get; set; } = string.Empty;
        public List<string> To { get; set; } = new List<string>();
        public List<string> Copy { get; set; } = new List<string>();
    }
}
