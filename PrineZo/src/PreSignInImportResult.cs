using System.Windows.Forms;



namespace PrineZo
{
    /// <summary>
    /// What a pre-sign-in import came to.
    /// </summary>
    public sealed class PreSignInImportResult
    {
        /// <summary>The source's stored settings.</summary>
        public SettingsCarryReport Report { get; init; } = new();

        /// <summary>What went wrong with the database settings, or empty when nothing did.</summary>
        public string DatabaseProblem { get; set; } = string.Empty;

        /// <summary>True when the database settings were applied.</summary>
        public bool DatabaseApplied { get; set; }
    }
}
