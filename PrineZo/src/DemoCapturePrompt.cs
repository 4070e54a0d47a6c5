/*
 * Automatically answers button prompts while a manual screenshot capture session is open and the
 * current church tenant is a demo tenant. TryAutoAnswer checks that condition, then asks Choose
 * for a caption and returns either that caption or the default text value. Choose prefers a
 * dismissing caption, then one that is not destructive, by matching captions against fixed words
 * and localized strings without regard to case.
 */
using System;
using System.Windows.Forms;

namespace PrineZo
{
    public static class DemoCapturePrompt
    {
        public static bool ShouldAutoAnswer()
        {
            return FormManualScreenshotCapture.IsSessionOpen
                && DemoChurchSeed.IsDemoTenant(ChurchTenantService.Instance.Current);
        }

        public static bool TryAutoAnswer(bool displayTextBox, string defaultValue, string button1, string button2, string button3, out string response)
        {
            response = string.Empty;
            if (!ShouldAutoAnswer())
            {
                return false;
            }

            string caption = Choose(button1, button2, button3);
            // If a text box is shown and the first button is chosen, the default value stands in
            // for typed input. Otherwise the response is the chosen caption itself.
            if (displayTextBox && string.Equals(caption, button1 ?? string.Empty, StringComparison.Ordinal))
            {
                response = defaultValue ?? string.Empty;
            }
            else
            {
                response = caption;
            }

            return true;
        }

        public static string Choose(string button1, string button2, string button3)
        {
            string first = button1 ?? string.Empty;
            string second = button2 ?? string.Empty;
            string third = button3 ?? string.Empty;
            // Dismiss captions are searched in the order second, third, first. For example,
            // ("Yes","No","") returns "No".
            foreach (string caption in new[] { second, third, first })
            {
                if (IsDismiss(caption))
                {
                    return caption;
                }
            }

            // With only a first button, that button is returned whatever it says.
            if (second.Length == 0 && third.Length == 0)
            {
                return first;
            }

            if (!IsDestructive(first))
            {
                return first;
            }

            if (second.Length > 0 && !IsDestructive(second))
            {
                return second;
            }

            if (third.Length > 0 && !IsDestructive(third))
            {
                return third;
            }

            // Every non-empty caption is destructive here, so the first is used.
            return first;
        }

        private static bool IsDismiss(string caption)
        {
            return EqualsAny(caption, "No", "Cancel", "Close", "Skip", "Cancelar", "Cerrar", "Omitir", "Pular", "건너뛰기", Strings.Common_No, Strings.Common_Cancel);
        }

        private static bool IsDestructive(string caption)
        {
            return EqualsAny(caption, "Yes", "Sí", "Si", "Save", "Guardar", "Delete", "Eliminar", "Send", "Enviar", "Upload", "Print", "Imprimir", "Remove", "Quitar", "Activate", "Activar", "Buy", Strings.Common_Yes);
        }

        private static bool EqualsAny(string caption, params string[] names)
        {
            // Blank captions never match, and blank names in the list are skipped.
            string clean = caption.Trim();
            if (clean.Length == 0)
            {
                return false;
            }

            foreach (string name in names)
            {
                if (!string.IsNullOrWhiteSpace(name)
                    && string.Equals(clean, name.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
