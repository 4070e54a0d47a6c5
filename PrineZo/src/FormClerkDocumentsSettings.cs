using System;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo {
    /// <summary>
    /// The Clerk Documents settings as its own screen, opened as a popup.
    /// A <see cref="ClerkDocumentsSettingsControl"/> wrapped in the header/footer
    /// shell with a Close button. The pending Granola settings are saved when the popup closes.
    /// </summary>
    public partial class FormClerkDocumentsSettings : Form {
        readonly bool _sample;

        public FormClerkDocumentsSettings() : this(false) { }

        /// <summary>
        /// Private so that only OpenForScreenshot can build a panel that never saves.
        /// </summary>
        FormClerkDocumentsSettings(bool sample) {
            _sample = sample;
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }

        /// <summary>The panel, unshown, for the ScreenCheck pass.</summary>
        public static FormClerkDocumentsSettings OpenForScreenCheck() {
            return new FormClerkDocumentsSettings();
        }

        /// <summary>A panel that is shown but never saved.</summary>
        public static FormClerkDocumentsSettings OpenForScreenshot() {
            return new FormClerkDocumentsSettings(sample: true);
        }

        void ButtonClose_Click(object sender, EventArgs e) {
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e) {
            // Runs for every way of closing: the Close button, Esc through CancelButton, and the
            // title bar. The screenshot panel skips the save, so showing it never writes settings.
            if (!_sample) ClerkSettings.SavePendingGranola();
            base.OnFormClosing(e);
        }
    }
}
