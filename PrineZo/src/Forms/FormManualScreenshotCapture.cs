using System.Globalization;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// The manual screenshot pass. While a pass is open the screens show sample data and the
    /// captions stay in the language the pass was started in.
    /// </summary>
    public partial class FormManualScreenshotCapture : Form
    {
        private static CultureInfo _captureUiCulture;
        private static CultureInfo _captureCulture;

        /// <summary>True while a screenshot pass is open on this PC.</summary>
        public static bool IsSessionOpen { get; private set; }

        /// <summary>
        /// Puts this thread back on the pass's language, so a prompt and the screen it pictures
        /// read alike. Does nothing when no pass is open.
        /// </summary>
        public static void PinCaptureLanguage()
        {
            if (!IsSessionOpen || _captureUiCulture == null)
            {
                return;
            }
            CultureInfo.CurrentUICulture = _captureUiCulture;
            CultureInfo.CurrentCulture = _captureCulture ?? _captureUiCulture;
        }
    }
}
