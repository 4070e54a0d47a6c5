/*
 * Shows the Ask button only when AiServices.HelpEnabled returns true, and otherwise appends once
 * to the help text a notice on how to turn the feature on. HelpManualMail.Place runs first with
 * the button's form, or null when there is no button.
 */
using System;
using System.Windows.Forms;

namespace PrineZo.HelpForms
{
    internal static class HelpAsk
    {
        public static void Apply(Button button, RichTextBox spoken)
        {
            HelpManualMail.Place(button?.FindForm());
            if (button == null)
            {
                return;
            }
            bool on = AiServices.HelpEnabled();
            button.Visible = on;
            if (on || spoken == null || string.IsNullOrWhiteSpace(spoken.Text))
            {
                return;
            }
            string turnOn = "Ask LorleVel™ is off. An administrator can turn on Use AI for Help under App Settings, AI Services, after a key is saved.";
            // Skip appending the sentence a second time.
            if (spoken.Text.Contains(turnOn, StringComparison.Ordinal))
            {
                return;
            }
            spoken.AppendText("\r\n\r\n" + turnOn);
        }
    }
}
