using System.Windows.Forms;

namespace PrineZo
{
    //.USAGE
    //What the church database said about the nursery screen request for this PC.
    // ---
    public sealed class NurseryScreenResult
    {
        /// <summary>
        /// True when a request was sent.
        /// </summary>
        public bool Attempted { get; init; }
        /// <summary>
        /// Whether the database accepted the request.
        /// </summary>
        public bool Ok { get; init; }

        /// <summary>
        /// Id of the request row.
        /// </summary>
        public int RequestId { get; init; }
        /// <summary>
        /// Status text from the database; empty when none was given.
        /// </summary>
        public string Status { get; init; } = string.Empty;
        public string StaffNote { get; init; } = string.Empty;
    }
}
