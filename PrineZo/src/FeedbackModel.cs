using System;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>A back end developer, as a sender list and as the mail that goes on an outcome.</summary>
    public sealed class FeedbackDeveloper
    {
        /// <summary>
        /// Reads the mail address from PersonEmail; Username is only shown in the sender list.
        /// </summary>
        public int UserId { get; init; }

        public string Username { get; init; } = string.Empty;

        public string PersonEmail { get; init; } = string.Empty;
    }

    /// <summary>
    /// The label text, carried out of Strings rather than looked up behind the record's back. Every
    /// property defaults to English.
    /// </summary>
    public sealed class FeedbackLabels
    {
        /// <summary>
        /// Defaults only apply when a caller leaves a label unset; a translated value given at
        /// creation replaces them, and init keeps them fixed after that.
        /// </summary>
        public string Type { get; init; } = "Type";

        public string Bug { get; init; } = "Bug";

        public string Feature { get; init; } = "Feature request";

        public string Title { get; init; } = "Title";

        public string Description { get; init; } = "Description";

        public string Steps { get; init; } = "Steps to reproduce";

        public string Expected { get; init; } = "What you expected";

        public string AppVersion { get; init; } = "App version";

        public string WindowsVersion { get; init; } = "Windows version";

        public string Language { get; init; } = "Language";

        public string Church { get; init; } = "Church";

        public string User { get; init; } = "Signed-in user";

        public string Email { get; init; } = "Email";
    }
}
