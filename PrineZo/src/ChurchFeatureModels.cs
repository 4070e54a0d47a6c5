using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// One account, key or secret a church feature needs, and where to put it: the box
    /// (ControlName) on App Settings, the service and group it sits under, the company site that
    /// issues it, and the steps to get it.
    /// </summary>
    public sealed class CredentialStep
    {
        public CredentialStep(string featureId, string featureMenuLabel, string serviceName, string groupName,
            string fieldLabel, string controlName, string vendorUrl, string instructions)
        {
            FeatureId = featureId ?? string.Empty;
            FeatureMenuLabel = featureMenuLabel ?? string.Empty;
            ServiceName = serviceName ?? string.Empty;
            GroupName = groupName ?? string.Empty;
            FieldLabel = fieldLabel ?? string.Empty;
            ControlName = controlName ?? string.Empty;
            VendorUrl = vendorUrl;
            Instructions = instructions ?? string.Empty;
        }

        public string FeatureId { get; }
        public string FeatureMenuLabel { get; }
        public string ServiceName { get; }
        public string GroupName { get; }
        public string FieldLabel { get; }
        public string ControlName { get; }

        /// <summary>Null when no company site is named.</summary>
        public string VendorUrl { get; }

        public string Instructions { get; }
    }

    /// <summary>
    /// A church feature that can be switched on, with the account steps it needs. Live Stream's
    /// steps depend on the streaming services chosen, so they are worked out each time they are read.
    /// </summary>
    public sealed class ChurchFeature
    {
        private readonly Func<IReadOnlyList<CredentialStep>> _steps;

        public ChurchFeature(string id, string menuLabel, IReadOnlyList<CredentialStep> steps)
            : this(id, menuLabel, () => steps ?? Array.Empty<CredentialStep>())
        {
        }

        public ChurchFeature(string id, string menuLabel, Func<IReadOnlyList<CredentialStep>> steps)
        {
            Id = id ?? string.Empty;
            MenuLabel = menuLabel ?? string.Empty;
            _steps = steps ?? (() => Array.Empty<CredentialStep>());
        }

        public string Id { get; }
        public string MenuLabel { get; }
        public IReadOnlyList<CredentialStep> Steps => _steps() ?? Array.Empty<CredentialStep>();
    }

    /// <summary>
    /// What <see cref="ChurchFeatureSetup.PlanAccountSteps"/> found for the newly checked
    /// features: whether some already have saved values (and their labels, for the question), the
    /// steps when those saved values are kept, and the steps when they are replaced.
    /// </summary>
    public sealed class AccountStepChoice
    {
        public AccountStepChoice(bool hasSavedValues, IReadOnlyList<string> savedFeatureLabels,
            IReadOnlyList<CredentialStep> stepsKeepingSaved, IReadOnlyList<CredentialStep> stepsReplacingSaved)
        {
            HasSavedValues = hasSavedValues;
            SavedFeatureLabels = savedFeatureLabels ?? Array.Empty<string>();
            StepsKeepingSaved = stepsKeepingSaved ?? Array.Empty<CredentialStep>();
            StepsReplacingSaved = stepsReplacingSaved ?? Array.Empty<CredentialStep>();
        }

        public bool HasSavedValues { get; }
        public IReadOnlyList<string> SavedFeatureLabels { get; }
        public IReadOnlyList<CredentialStep> StepsKeepingSaved { get; }
        public IReadOnlyList<CredentialStep> StepsReplacingSaved { get; }
    }
}
