using System;
using System.Runtime.InteropServices;

namespace PrineZo
{
    /// <summary>
    /// DWM / Uxtheme imports used by the TouchComboBox.
    /// </summary>
    internal static class NativeMethods
    {
        /// DWMWA_NCRENDERING_POLICY = 2 in dwmapi.h
        private const int DWMWA_NCRENDERING_POLICY = 2;

        /// DWM_NCRP_DISABLED turns off non-client rendering, which drops the
        /// pop-up's shadow.
        private const int DWM_NCRP_DISABLED = 1;

        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        public static extern int SetWindowTheme(nint hWnd, string subApp, string subId);

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(
            nint hwnd,
            int attr,
            ref int attrValue,
            int attrSize);

        public static void DwmSetWindowAttributeNoShadow(nint handle)
        {
            int attrValue = DWM_NCRP_DISABLED;
            // The HRESULT is discarded, so if DWM refuses the attribute the pop-up simply keeps
            // its shadow. The value goes by ref together with its size of 4 bytes.
            _ = DwmSetWindowAttribute(handle, DWMWA_NCRENDERING_POLICY, ref attrValue, sizeof(int));
        }
    }
}
