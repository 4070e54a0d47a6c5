/*
 * Lets the user switch church features on and off and choose streaming providers. On Load each
 * feature toggle is set from ChurchFeatureSetup.IsOn using its Tag, and the four stream toggles
 * are set from StreamProviders.Enabled. The live-stream toggle then drives whether the provider
 * card is visible. Continue closes the form with OK and Cancel closes it with Cancel, and callers
 * read the choices through SelectedFeatureIds and SelectedStreamProviderIds. The screenshot
 * handlers copy the toggle states into the _held fields, force every choice on, and
 * RestoreStreamChoicesAfterScreenshot puts the copied states back once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineZo;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo.Forms;

public partial class FormChurchFeatureSetup : Form
{
    /// <summary>
    /// True only while the five _held fields contain a saved snapshot; it blocks a second expand
    /// from overwriting the saved states with the forced-on ones.
    /// </summary>
    private bool _screenshotChoicesHeld;
    private bool _heldLiveStream;
    private bool _heldMux;
    private bool _heldYouTube;
    private bool _heldFacebook;
    private bool _heldVimeo;

    /// <summary>
    /// The raw string literal strips the indentation it shares with its closing quotes, so the help
    /// text starts at the left margin.
    /// </summary>
    private const string FeaturesHelpText = """
        Features

        Turn on the features this church will use, then press Continue.

        LorleVel™ compares the switches with the features that were already on. A switch you leave as it is does not ask a question and does not open a browser.

        When a feature that needs an account, key, or secret changes from off to on, and a value is already saved, LorleVel™ asks whether to keep it. The question does not show the saved value. Yes skips the steps. No does not erase the saved value.

        If you do not keep the saved value, or nothing is saved yet, LorleVel™ asks whether you want help. Yes opens the steps. When a company site is named, that site opens. No leaves the feature on and does not open a site or the steps.

        A feature that does not need an account just turns on.

        Cancel leaves the features as they were. Turning a feature off does not ask and does not erase a key that was already saved.

        These switches are not the role switches on Manage Users.
        """;

    public FormChurchFeatureSetup()
    {
        // Must run first, because the calls that follow work on the controls it creates.
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        Shown += FormChurchFeatureSetup_Shown;
    }

    /// <summary>Raises the wizard above the other PrineZo windows once it is shown.</summary>
    private void FormChurchFeatureSetup_Shown(object? sender, EventArgs e)
    {
        // Runs on Shown rather than in the constructor, so the window already exists on screen
        // when it is raised.
        ChurchGuidedSetup.PlaceAboveOtherPrineZoWindows(this, true);
    }

    /// <summary>Feature tags that are currently on, in display order.</summary>
    public IReadOnlyList<string> SelectedFeatureIds()
    {
        // Order follows FeatureChecks. For example, with Visitor and LiveStream on, the result is
        // ["Visitor", "LiveStream"]. Toggles with no tag or an empty tag are skipped.
        var ids = new List<string>();
        foreach (var box in FeatureChecks())
        {
            if (!box.Checked)
                continue;
            if (box.Tag is not string tag || tag.Length == 0)
                continue;
            ids.Add(tag);
        }

        return ids;
    }

    /// <summary>Streaming transports currently on — at least one.</summary>
    public IReadOnlyList<string> SelectedStreamProviderIds()
    {
        // Order is fixed. When all four toggles are off, the fallback still returns ["Mux"], so
        // the list is never empty.
        var ids = new List<string>();
        if (CheckBoxStreamMux.Checked) ids.Add("Mux");
        if (CheckBoxStreamYouTube.Checked) ids.Add("YouTube");
        if (CheckBoxStreamFacebook.Checked) ids.Add("Facebook");
        if (CheckBoxStreamVimeo.Checked) ids.Add("Vimeo");
        if (ids.Count == 0)
            ids.Add("Mux");
        return ids;
    }

    private void FormChurchFeatureSetup_Load(object? sender, EventArgs e)
    {
        foreach (var box in FeatureChecks())
        {
            // A toggle without a string Tag keeps its designer state.
            if (box.Tag is not string tag)
                continue;
            box.Checked = ChurchFeatureSetup.IsOn(tag);
        }

        // This replaces the designer's checked Mux default. If none of the four names is enabled,
        // all toggles end up off, but SelectedStreamProviderIds still reports Mux.
        var enabled = StreamProviders.Enabled();
        CheckBoxStreamMux.Checked = enabled.Contains("Mux");
        CheckBoxStreamYouTube.Checked = enabled.Contains("YouTube");
        CheckBoxStreamFacebook.Checked = enabled.Contains("Facebook");
        CheckBoxStreamVimeo.Checked = enabled.Contains("Vimeo");
        // The handler is attached after the Checked values above are set, so loading does not fire
        // it; the direct call then matches visibility to the loaded value.
        CheckBoxFeatureLiveStream.CheckedChanged += (_, _) => ApplyStreamProviderGroup();
        ApplyStreamProviderGroup();
        LayoutStreamChoices();
    }

    private void LayoutStreamChoices()
    {
        // 32 leaves a 16-pixel margin on each side, so a client width of 892 gives 860. Any width
        // under 640 falls back to 840.
        var contentWidth = GroupBoxStreamProviders.ClientSize.Width - 32;
        if (contentWidth < 640)
            contentWidth = 840;

        var y = 112;
        // Each row pushes y down by 52 + 60 + max(28, link height) + 12. With a 28-pixel link that
        // is 152 per row, so the four rows end at y = 720.
        PlaceStreamRow(CheckBoxStreamMux, LabelStreamMuxHelp, LinkLabelStreamMux, contentWidth, ref y);
        PlaceStreamRow(CheckBoxStreamYouTube, LabelStreamYouTubeHelp, LinkLabelStreamYouTube, contentWidth, ref y);
        PlaceStreamRow(CheckBoxStreamFacebook, LabelStreamFacebookHelp, LinkLabelStreamFacebook, contentWidth, ref y);
        PlaceStreamRow(CheckBoxStreamVimeo, LabelStreamVimeoHelp, LinkLabelStreamVimeo, contentWidth, ref y);

        // Continuing that example: 112 + 720 + 24 + 72 (bar height) = 928, which is above the
        // designer's 560, so the window grows to 928 pixels tall and keeps a width of at least
        // 900.
        var bodyHeight = 112 + y + 24 + RockBottomBar.Height;
        if (ClientSize.Height < bodyHeight)
        {
            var width = Math.Max(ClientSize.Width, 900);
            ClientSize = new Size(width, bodyHeight);
            // The window was centred at its designer height before Load, so it is centred again
            // at the new height; otherwise Continue and Cancel can fall below the screen.
            CenterToParent();
        }
    }

    private static void PlaceStreamRow(Control toggle, Label help, LinkLabel link, int width, ref int y)
    {
        toggle.Location = new Point(16, y);
        // The toggle is capped at 420 pixels wide, while the help label takes the full content
        // width.
        toggle.Size = new Size(Math.Min(420, width), 48);
        y += 52;

        help.Location = new Point(16, y);
        help.Size = new Size(width, 56);
        y += 60;

        link.Location = new Point(16, y);
        // Reserves at least 28 pixels even when the auto-sized link reports a smaller height.
        y += Math.Max(28, link.Height) + 12;
    }

    private void ApplyStreamProviderGroup()
    {
        // Hide the stream provider choices when the feature is off.
        GroupBoxStreamProviders.Visible = CheckBoxFeatureLiveStream.Checked;
    }

    /// <summary>
    /// Each link only opens its provider's site through OpenVendorSite; it does not change any
    /// toggle.
    /// </summary>
    private void LinkLabelStreamMux_LinkClicked(object? sender, LinkLabelLinkClickedEventArgs e)
        => ChurchFeatureSetup.OpenVendorSite("https://dashboard.mux.com");

    private void LinkLabelStreamYouTube_LinkClicked(object? sender, LinkLabelLinkClickedEventArgs e)
        => ChurchFeatureSetup.OpenVendorSite("https://studio.youtube.com");

    private void LinkLabelStreamFacebook_LinkClicked(object? sender, LinkLabelLinkClickedEventArgs e)
        => ChurchFeatureSetup.OpenVendorSite("https://www.facebook.com/live/producer");

    private void LinkLabelStreamVimeo_LinkClicked(object? sender, LinkLabelLinkClickedEventArgs e)
        => ChurchFeatureSetup.OpenVendorSite("https://vimeo.com/live");

    /// <summary>Screenshot rig: expand stream provider choices while the feature is off.</summary>
    private void EnsureStreamProviderChoicesVisible_Click(object? sender, EventArgs e)
    {
        // The snapshot is taken only on the first expand after a restore.
        FormLiveStream.KeepHiddenForScreenshot();
        if (!_screenshotChoicesHeld)
        {
            _heldLiveStream = CheckBoxFeatureLiveStream.Checked;
            _heldMux = CheckBoxStreamMux.Checked;
            _heldYouTube = CheckBoxStreamYouTube.Checked;
            _heldFacebook = CheckBoxStreamFacebook.Checked;
            _heldVimeo = CheckBoxStreamVimeo.Checked;
            _screenshotChoicesHeld = true;
        }

        CheckBoxStreamMux.Checked = true;
        CheckBoxStreamYouTube.Checked = true;
        CheckBoxStreamFacebook.Checked = true;
        CheckBoxStreamVimeo.Checked = true;
        // Checking this also fires the visibility handler added in Load; the next line sets
        // Visible directly as well.
        CheckBoxFeatureLiveStream.Checked = true;
        TabsFeature.SelectedTab = TabPageLiveStream;
        GroupBoxStreamProviders.Visible = true;
        // The layout is redone here because showing the card can change the form height it needs.
        LayoutStreamChoices();
        ScrollControlIntoView(GroupBoxStreamProviders);
        Update();
    }

    private void RestoreStreamProviderChoicesForScreenshot_Click(object? sender, EventArgs e)
    {
        RestoreStreamChoicesAfterScreenshot();
    }

    internal void RestoreStreamChoicesAfterScreenshot()
    {
        // Without the flag, the method would reset every toggle to the false defaults of unused
        // fields.
        if (IsDisposed || !_screenshotChoicesHeld)
            return;
        CheckBoxStreamMux.Checked = _heldMux;
        CheckBoxStreamYouTube.Checked = _heldYouTube;
        CheckBoxStreamFacebook.Checked = _heldFacebook;
        CheckBoxStreamVimeo.Checked = _heldVimeo;
        CheckBoxFeatureLiveStream.Checked = _heldLiveStream;
        _screenshotChoicesHeld = false;
        // Needed because the expand set Visible to true directly, which the restored Checked value
        // alone may not reverse.
        ApplyStreamProviderGroup();
    }

    private void ButtonContinue_Click(object? sender, EventArgs e)
    {
        // Setting DialogResult is what lets callers tell Continue apart from Cancel or Esc, which
        // the designer's CancelButton maps to Cancel.
        DialogResult = DialogResult.OK;
        Close();
    }

    private void ButtonCancel_Click(object? sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void ButtonModuleHelp_Click(object? sender, EventArgs e)
    {
        FormGeneralHelp.Show(this, "Features", FeaturesHelpText, "Features", null, null);
    }

    /// <summary>
    /// This order sets the order SelectedFeatureIds returns. A toggle not yielded here is neither
    /// loaded nor reported.
    /// </summary>
    private IEnumerable<CheckBox> FeatureChecks()
    {
        yield return CheckBoxFeatureVisitor;
        yield return CheckBoxFeatureMonthlyCalendar;
        yield return CheckBoxFeatureAnnouncements;
        yield return CheckBoxFeatureChildren;
        yield return CheckBoxFeaturePrayerRequests;
        yield return CheckBoxFeatureSermonNotes;
        yield return CheckBoxFeaturePeople;
        yield return CheckBoxFeatureDirectory;
        yield return CheckBoxFeatureFacilities;
        yield return CheckBoxFeatureContactUs;
        yield return CheckBoxFeatureNotifications;
        yield return CheckBoxFeatureSundaySchool;
        yield return CheckBoxFeatureLiveStream;
        yield return CheckBoxFeatureChurchWebsite;
        yield return CheckBoxFeatureOffering;
        yield return CheckBoxFeatureExpenses;
    }
}
