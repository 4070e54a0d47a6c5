using System;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo
{
    // The one-time question asking whether the organisation uses Stripe for giving.
    public partial class FormStripeGivingAsk : Form
    {
        public FormStripeGivingAsk()
        {
            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }

        /// <summary>
        /// Offers the question to a user who has not answered it yet. Safe to call on
        /// every launch - it simply does nothing once the answer is stored.
        /// </summary>
        /// <param name="owner">The form that opened this one, so it comes forward with it.</param>
        /// <param name="offeringOn">Whether Offering is switched on for this computer.</param>
        public static void OfferOnce(Form owner, bool offeringOn)
        {
            // With Offering off, the question is never shown and nothing is stored, so it can
            // still appear once Offering is switched on.
            if (!offeringOn)
            {
                return;
            }

            // A failure reading settings or showing the dialog is only logged, so the caller
            // carries on without the question.
            try
            {
                StripeGivingSettings settings = OfferingDatabase.Instance.GetStripeGivingSettings();
                if (settings.PromptAnswered)
                {
                    return;
                }

                using (FormStripeGivingAsk dialog = new FormStripeGivingAsk())
                {
                    OwnedDialog.Show(owner, dialog);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Stripe giving question was skipped", ex);
            }
        }

        // Yes: save the answer, then go straight to the Stripe setup screen.
        private void ButtonYes_Click(object sender, EventArgs e)
        {
            // Saved before closing, so the answer stands even if the setup screen fails to open.
            SaveAnswer(wants: true);
            this.Close();
            FormStripeGiving.ShowFor(this.Owner);
        }

        private void ButtonLater_Click(object sender, EventArgs e)
        {
            // Stored exactly like No: the question is marked answered and will not be offered
            // again.
            SaveAnswer(wants: false);
            this.Close();
        }

        // No: the question is answered and Stripe giving is switched off.
        private void ButtonNo_Click(object sender, EventArgs e)
        {
            SaveAnswer(wants: false);
            this.Close();
        }

        private void SaveAnswer(bool wants)
        {
            // Reloaded here so that fields this dialog does not touch keep their stored values.
            StripeGivingSettings settings = OfferingDatabase.Instance.GetStripeGivingSettings();
            settings.WantsStripeGiving = wants;
            settings.PromptAnswered = true;

            // A "No" answer also records that Stripe giving is not enabled.
            if (!wants)
            {
                settings.Enabled = false;
            }

            OfferingDatabase.Instance.SaveStripeGivingSettings(settings, out string failure);
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            FormOfferingHelp.Show(this, "Offering");
        }
    }
}
