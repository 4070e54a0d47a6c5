using System;
using System.Drawing;

namespace RENDAVIA
{
    /// <summary>The SG71 controls' shared accent colour; controls repaint when it changes.</summary>
    public static class SG71Theme
    {
        // The same blue as the program's primary colour (RockTheme.Primary).
        private static Color _primaryColor = Color.FromArgb(59, 130, 246);

        public static event EventHandler ColorChanged;

        public static Color PrimaryColor
        {
            get => _primaryColor;
            set
            {
                if (_primaryColor == value)
                {
                    return;
                }

                _primaryColor = value;
                ColorChanged?.Invoke(null, EventArgs.Empty);
            }
        }
    }
}
