using System.Collections.Generic;
using System.Windows.Forms;
using PrineZo.Properties;

namespace PrineZo.Forms
{
    /// <summary>
    /// The church's guided setup: choose the features in use (FormChurchFeatureSetup), then, for
    /// each newly switched-on feature that needs an account, key or secret, offer the steps to get
    /// it (FormCredentialWalkthrough). The setup windows stay above the other LorleVel windows
    /// while they are open.
    /// </summary>
    public static class ChurchGuidedSetup
    {
        private static readonly List<Form> Front = new List<Form>();

        public static void Run(IWin32Window owner)
        {
            bool configured = ChurchFeatureSetup.IsConfigured;
            string stored = Settings.Default.EnabledChurchFeatures;
            IReadOnlyList<string> selected;
            IReadOnlyList<string> streamProviders;
            using (var features = new FormChurchFeatureSetup())
            {
                if (OwnedDialog.ShowDialogInFront(owner, features) != DialogResult.OK)
                {
                    ReleaseGuidedSetupFront();
                    return;
                }
                selected = features.SelectedFeatureIds();
                streamProviders = features.SelectedStreamProviderIds();
            }
            ReleaseGuidedSetupFront();

            // Planned against the choice saved before this one, so only newly switched-on
            // features get steps.
            AccountStepChoice plan = ChurchFeatureSetup.PlanAccountSteps(selected, configured, stored, ChurchFeatureSetup.ReadSavedSetting);
            bool notificationsWereOn = ChurchFeatureSetup.IsOn("Notifications");
            ChurchFeatureSetup.SaveSelection(selected);
            NotificationPrimaryCoordinator.OnNotificationsFeatureSaved(notificationsWereOn, ChurchFeatureSetup.IsOn("Notifications"), owner);
            StreamProviders.SaveEnabled(streamProviders);

            IReadOnlyList<CredentialStep> steps = plan.StepsReplacingSaved;
            if (plan.HasSavedValues)
            {
                DialogResult keep = OwnedDialog.ShowMessage(owner, ChurchFeatureSetup.KeepExistingValuesPrompt(plan.SavedFeatureLabels),
                    "Features", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (keep == DialogResult.Yes)
                {
                    steps = plan.StepsKeepingSaved;
                }
            }
            if (steps.Count == 0)
            {
                return;
            }

            DialogResult help = OwnedDialog.ShowMessage(owner, ChurchFeatureSetup.WantHelpPrompt(),
                "Features", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (help == DialogResult.Yes)
            {
                FormCredentialWalkthrough.Begin(steps);
            }
        }

        /// <summary>
        /// Keeps a setup window above the other LorleVel windows. With <paramref name="typingCapture"/>
        /// it also takes the focus, so typing goes to it.
        /// </summary>
        public static void PlaceAboveOtherPrineZoWindows(Form window, bool typingCapture)
        {
            if (window == null || window.IsDisposed)
            {
                return;
            }
            lock (Front)
            {
                if (!Front.Contains(window))
                {
                    Front.Add(window);
                }
            }
            window.TopMost = true;
            window.BringToFront();
            if (typingCapture)
            {
                window.Activate();
            }
        }

        /// <summary>Lets the setup windows fall back among the others once the setup is done.</summary>
        public static void ReleaseGuidedSetupFront()
        {
            List<Form> windows;
            lock (Front)
            {
                windows = new List<Form>(Front);
                Front.Clear();
            }
            foreach (Form window in windows)
            {
                if (!window.IsDisposed)
                {
                    window.TopMost = false;
                }
            }
        }
    }
}
