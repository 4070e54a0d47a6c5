namespace PrineZo
{
    /// <summary>
    /// Where a video comes from when it is not simply in the church's own folder.
    /// These words are stored with the rows, so a rename has to touch every call
    /// site at once.
    /// </summary>
    public static class WorshipVideoSources
    {
        /// <summary>A shared link to Drive, OneDrive, Dropbox, or any site that answers
        /// a URL with the file itself.</summary>
        public const string Cloud = "cloud";

        /// <summary>A hosted stream such as HLS or DASH, played straight from its
        /// link rather than downloaded.</summary>
        public const string Stream = "stream";

        /// <summary>A video sent by email.</summary>
        public const string Email = "email";

        /// <summary>A clip captured on a phone.</summary>
        public const string Phone = "phone";

        /// <summary>A video inside the presentation software's own media library.</summary>
        public const string Library = "library";

        /// <summary>A file reached over the network, written as a standard \\host\share
        /// path.</summary>
        public const string Unc = "unc";

        /// <summary>A memory card or removable drive, whose letter may move between
        /// machines.</summary>
        public const string Usb = "usb";

        /// <summary>A clip from a third-party video library the church has a
        /// licence for, kept apart from cloud links.</summary>
        public const string Licensed = "licensed";

        /// <summary>A live camera feed rather than a clip; the row carries no path.</summary>
        public const string Live = "live";

        /// <summary>Delivery states a clip can report: ready, still downloading,
        /// only a link, or missing.</summary>
        public const string Ready = "ready";
        /// <summary>
        /// These state values are stored too; renaming one leaves older stored rows with the old
        /// word.
        /// </summary>
        public const string Downloading = "downloading";
        public const string LinkOnly = "link";
        public const string Missing = "missing";

        /// <summary>Every extension a video is recognised by, lower case with the dot.
        /// One list, so the places that need it cannot drift apart.</summary>
        public static readonly string[] Extensions = new[] { ".mp4", ".mov", ".m4v", ".wmv", ".avi", ".mkv", ".webm" };
    }
}
