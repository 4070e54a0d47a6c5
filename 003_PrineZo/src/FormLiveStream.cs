using PrineZo.UI;

namespace PrineZo;

public partial class FormLiveStream : Form
{
    public static FormLiveStream Instance { get; } = new FormLiveStream();
    private bool _screenshotPresentation;

    private void PaintObsSceneOperator(ObsSceneLinkStatus status, ObsScenePlan plan)
    {
        // While the presentation is shown as a screenshot, the operator controls are left exactly
        // as they were last painted.
        if (_screenshotPresentation)
        {
            return;
        }

        if (!PresentationOperatorVisibility.ShowsPause(PresentationSoftware.Current))
        {
            // When the chosen software has no pause, every control is hidden and the last-switch
            // text is cleared, so stale text cannot return when the row is shown again.
            ButtonPauseObsScenes.Visible = false;
            PanelPauseObsRow.Visible = false;
            ButtonPauseObsScenes.Enabled = false;
            LabelObsScenePaused.Visible = false;
            LabelObsSceneWarning.Visible = false;
            LabelObsSceneLastSwitch.Visible = false;
            LabelObsSceneLastSwitch.Text = string.Empty;
            PaintServiceOrderPause();
            LayoutPresentationOperator();
            return;
        }

        ButtonPauseObsScenes.Visible = true;
        PanelPauseObsRow.Visible = true;
        var autoEnabled = plan != null && plan.AutoSwitch;
        // Paused counts only when auto-switching is on; a live status wins, and the watch
        // service's flag is used only when no status was passed.
        var paused = autoEnabled && (status?.Paused ?? ObsSceneWatchService.Instance.Paused);
        ButtonPauseObsScenes.Enabled = autoEnabled;
        ButtonPauseObsScenes.Text = paused
            ? Strings.LiveStream_ButtonResumeObsScenes_Text
            : Strings.LiveStream_ButtonPauseObsScenes_Text;
        LorleVelToolTips.Set(ButtonPauseObsScenes,
            paused ? "LiveStream_ButtonResumeObsScenes_ToolTip" : "LiveStream_ButtonPauseObsScenes_ToolTip", true);
        LabelObsScenePaused.Visible = PresentationOperatorVisibility.ShowsPausedBadge(PresentationSoftware.Current, paused);
        LabelObsScenePaused.Text = Strings.LiveStream_LabelObsScenePaused_Text;

        LabelObsSceneLastSwitch.Visible = true;
        // The live status's last switch wins over the plan's; with neither, the fallback text says
        // whether auto-switching is off or simply has not switched yet.
        var sceneSwitch = status?.LastSwitch ?? plan?.LastSwitch;
        LabelObsSceneLastSwitch.Text = ObsSceneSwitchText.Line(sceneSwitch, Strings.LiveStream_ObsSceneLastFormat,
            autoEnabled ? Strings.LiveStream_ObsSceneLastNone : Strings.LiveStream_ObsSceneAutoOff);

        var warning = "";
        // Warnings appear only after a connection attempt with auto-switching on. A wrong password
        // outranks link failures, and both links being down gives one combined message.
        if (autoEnabled && status != null && status.Attempted)
        {
            var pro = status.ProPresenter == ObsSceneLink.Down;
            var obs = status.Obs == ObsSceneLink.Down;
            if (status.WrongPassword)
            {
                warning = Strings.LiveStream_ObsSceneWarningPassword;
            }
            else if (pro && obs)
            {
                warning = Strings.LiveStream_ObsSceneWarningBoth;
            }
            else if (pro)
            {
                warning = Strings.LiveStream_ObsSceneWarningProPresenter;
            }
            else if (obs)
            {
                warning = Strings.LiveStream_ObsSceneWarningObs;
            }
        }

        LabelObsSceneWarning.Text = warning;
        LabelObsSceneWarning.Visible = PresentationOperatorVisibility.ShowsWarning(PresentationSoftware.Current, warning.Length > 0);
        PaintServiceOrderPause();
        LayoutPresentationOperator();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        if (disposing)
        {
            WebView2Release.Detach(WebView2LiveStream);
        }

        // Unsubscribed on every path, including finalization, so the static event never calls back
        // into this form after disposal.
        PresentationSoftware.Changed -= OnPresentationSettingChanged;
        base.Dispose(disposing);
    }
}
