namespace PrineZo
{
    /// <summary>One backup folder and the result of its last run.</summary>
    public sealed class BackupLocation
    {
        /// <summary>The folder.</summary>
        public string Path { get; set; } = string.Empty;
        /// <summary>
        /// A new location starts enabled.
        /// </summary>
        public bool Enabled { get; set; } = true;
        /// <summary>The result of the last run, blank until the first run.</summary>
        public string LastResult { get; set; } = string.Empty;
        /// <summary>
        /// This is kept as text, and it is blank until the first run.
        /// </summary>
        public string LastRunUtc { get; set; } = string.Empty;
    }
}
