/*
 * Lets the user pick an AI provider and switch individual AI features, writing each change
 * straight into the settings object the form was opened with rather than waiting for close. The
 * constructor loads the provider, tone notes and wanted flags from that object, wires the handlers
 * and only then sets _ready, so events raised during setup are ignored. Edits to the provider, the
 * switches and the tone box call ApplyToSettings, and a provider change also calls RefreshGap.
 * RefreshGap asks the provider catalog what that provider supports and redraws each switch from
 * the stored wishes, so the switches show what is allowed while the _want fields keep what the
 * user asked for.
 */
using PrineZo.UI;

namespace PrineZo;

public partial class FormAiFeatures : Form
{
    private readonly FormApplicationSettings _settings;
    /// <summary>
    /// Provider id last handed to ShowAiProvider, or the loaded one, compared case-insensitively
    /// with the combo's id to decide whether a switch is needed.
    /// </summary>
    private string _shownProvider = "xai";

    private bool _ready;
    /// <summary>
    /// The wanted flags hold the user's choice apart from the box state, which RefreshGap
    /// recomputes through AiFeatureSwitch.ShownOn from this wish plus provider support and key
    /// presence.
    /// </summary>
    private bool _wantHelp = true;
    private bool _wantChecks = true;
    private bool _wantImages = true;
    private bool _wantWriting = true;
    /// <summary>
    /// True while ShowToggle sets a box, so the CheckedChanged it raises does not overwrite the
    /// wanted flag with the computed state.
    /// </summary>
    private bool _applying;

    public static void Show(FormApplicationSettings owner)
    {
        if (owner == null) return;
        // During a screenshot session the page is handed over without a using block, so it is not
        // disposed here.
        if (FormManualScreenshotCapture.IsSessionOpen)
        {
            var wizardPage = new FormAiFeatures(owner);
            ScreenshotSampleWindow.Show(wizardPage, owner);
            return;
        }
        // The page is disposed as soon as OwnedDialog.Show returns.
        using (var page = new FormAiFeatures(owner))
        {
            OwnedDialog.Show(owner, page);
        }
    }

    public FormAiFeatures(FormApplicationSettings settings)
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        PrineZo.UI.RockMnemonic.Apply(this);
        _settings = settings;
        _wantHelp = settings.AiDraft.UseHelp;
        _wantImages = settings.AiDraft.UseImages;
        _wantWriting = settings.AiDraft.UseWriting;
        _wantChecks = settings.CheckReadingWanted;
        _shownProvider = settings.AiDraft.ProviderId;

        // Set before the TextChanged handler is attached, so loading the notes does not write them
        // straight back; null loads as empty.
        TextBoxTone.Text = settings.AiDraft.ToneNotes ?? string.Empty;
        CheckBoxUseAiHelp.CheckedChanged += Toggle_CheckedChanged;
        CheckBoxUseAiChecks.CheckedChanged += Toggle_CheckedChanged;
        CheckBoxUseAiImages.CheckedChanged += Toggle_CheckedChanged;
        CheckBoxUseAiWriting.CheckedChanged += Toggle_CheckedChanged;
        TextBoxTone.TextChanged += (_, _) => ApplyToSettings();
        LorleVelToolTips.Set(CheckBoxUseAiWriting, "AiFeatures_CheckBoxUseAiWriting_ToolTip");

        // This raises SelectedIndexChanged while _ready is still false, so no apply or refresh
        // happens yet; RefreshGap runs explicitly at the end of the constructor.
        ComboBoxAiProvider.SelectedIndex = IndexFor(settings.AiDraft.ProviderId);

        var helpButton = new RockPillButton
        {
            Name = "ButtonHelp",
            Text = Strings.Get("Vbs_ButtonHelp"),
            IsDanger = true,
            CenterText = true,
            Font = ButtonClose.Font,
            Location = new Point(612, 12),
            Size = new Size(120, 48),
        };
        LorleVelToolTips.Set(helpButton, "AiFeatures_ButtonClose_ToolTip");
        helpButton.Click += (_, _) => PrineZo.HelpForms.FormGeneralHelp.Show(this, Strings.AiFeatures_Form_Text, Strings.AiFeatures_LabelGap_Text);
        RockBottomBar.Controls.Add(helpButton);

        _ready = true;

        RefreshGap();
    }

    private void ButtonClose_Click(object sender, EventArgs e)
    {
        ApplyToSettings();
        Close();
    }

    // Swaps which provider's key is in the box; nothing is saved yet, that is the main Save's job.
    private void ComboBoxAiProvider_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (!_ready) return;
        ApplyToSettings();
        RefreshGap();
    }

    // The four ticks at the top. Switching one off is immediate, no extra click.
    private void Toggle_CheckedChanged(object sender, EventArgs e)
    {
        if (!_ready || _applying) return;
        // Disabled boxes are ignored, so a change on a locked switch never alters the stored wish.
        if (sender is not System.Windows.Forms.CheckBox switchBox || !switchBox.Enabled) return;

        if (switchBox == CheckBoxUseAiHelp) _wantHelp = switchBox.Checked;
        else if (switchBox == CheckBoxUseAiChecks) _wantChecks = switchBox.Checked;
        else if (switchBox == CheckBoxUseAiImages) _wantImages = switchBox.Checked;
        else if (switchBox == CheckBoxUseAiWriting) _wantWriting = switchBox.Checked;

        ApplyToSettings();
    }

    // Pushes the screen's state into the settings object. Switching providers goes through the
    // settings hand first, so each key is filed under its own provider; the flag settings are
    // then applied on top.
    private void ApplyToSettings()
    {
        string typedProvider = IdFor(ComboBoxAiProvider.SelectedIndex);
        // Example: a blank stored id with the combo at index 0 gives "xai", which differs, so the
        // first apply calls ShowAiProvider("xai"); after that _shownProvider matches and later
        // applies skip the switch.
        if (!string.Equals(typedProvider, _shownProvider, StringComparison.OrdinalIgnoreCase))
        {
            _settings.ShowAiProvider(typedProvider);
            _shownProvider = typedProvider;
        }

        _settings.AiDraft.ToneNotes = TextBoxTone.Text ?? string.Empty;
        _settings.ApplyAiFeatureFlags(_wantHelp, _wantImages, _wantChecks, _wantWriting);
    }

    private void RefreshGap()
    {
        IAiProvider provider = AiProviderCatalog.Get(IdFor(ComboBoxAiProvider.SelectedIndex));
        // Key text that is null, empty or only whitespace counts as no key.
        bool keyPresent = !string.IsNullOrWhiteSpace(_settings.CurrentAiKeyText());

        bool canDraft = provider.Supports(AiCapability.TextChat);
        bool canCheckImages = provider.Supports(AiCapability.Vision);
        bool canMakeImages = provider.Supports(AiCapability.ImageGeneration);
        bool canDetectLeadTime = provider.Supports(AiCapability.TextChat);

        LabelGap.Text = provider.GapNote;
        ShowToggle(CheckBoxUseAiHelp, _wantHelp, canDraft, keyPresent);
        ShowToggle(CheckBoxUseAiChecks, _wantChecks, canCheckImages, keyPresent);
        ShowToggle(CheckBoxUseAiImages, _wantImages, canMakeImages, keyPresent);
        ShowToggle(CheckBoxUseAiWriting, _wantWriting, canDetectLeadTime, keyPresent);
        // The image box is named for this provider's image model.
        CheckBoxUseAiImages.Text = AiFeatureSwitch.ImageLabel(provider.ImageModelName);

        // The order matters: a missing key takes the first message even when the provider also
        // cannot create images.
        string note = !keyPresent ? "Paste a key in the API key box on the App Settings AI Services tab before changing these. Press Save Settings there to keep this."
            : !canMakeImages ? "Use AI to create images stays off because this provider cannot create images. Press Save Settings there to keep this."
            : "Press Save Settings on App Settings to keep this.";
        LabelSwitchNote.Text = note + " xAI bills the church directly at xAI's rates. LorleVel™ does not add a charge.";

        // Repaints the changed labels and switches, and the card with its children, so the new
        // text and states show at once.
        LabelGap.Invalidate();
        LabelSwitchNote.Invalidate();
        CheckBoxUseAiHelp.Invalidate();
        CheckBoxUseAiChecks.Invalidate();
        CheckBoxUseAiImages.Invalidate();
        CheckBoxUseAiWriting.Invalidate();
        CardAi.Invalidate(true);
    }

    private void ShowToggle(System.Windows.Forms.CheckBox box, bool wanted, bool supported, bool keyPresent)
    {
        _applying = true;
        // The finally block clears _applying even if a setter throws, so later user clicks are not
        // silently ignored.
        try
        {
            box.Enabled = AiFeatureSwitch.CanChange(keyPresent, supported);
            box.Checked = AiFeatureSwitch.ShownOn(wanted, supported, keyPresent);
        }
        finally
        {
            _applying = false;
        }
    }

    // Combo box slot → provider id. Order matches ComboBoxAiProvider.Items in the designer.
    // Index 0 (xAI Grok) is the default in every code path that does not find a match.
    private static int IndexFor(string providerId)
    {
        if (string.Equals(providerId, "anthropic", StringComparison.OrdinalIgnoreCase)) return 1;
        if (string.Equals(providerId, "openai", StringComparison.OrdinalIgnoreCase)) return 2;
        if (string.Equals(providerId, "gemini", StringComparison.OrdinalIgnoreCase)) return 3;
        // Example: "OpenAI" returns 2 because every match here ignores case.
        return 0; // xai or blank / unknown
    }

    /// <summary>
    /// Any index outside 1 to 3, including -1 when nothing is selected, maps to "xai".
    /// </summary>
    private static string IdFor(int index) => index switch
    {
        1 => "anthropic",
        2 => "openai",
        3 => "gemini",
        _ => "xai",
    };
}
