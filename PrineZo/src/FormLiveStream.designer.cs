namespace PrineZo;
partial class FormLiveStream
{
    private System.ComponentModel.IContainer components = null;
    private Microsoft.Web.WebView2.WinForms.WebView2 WebView2LiveStream;
    private PrineZo.UI.RockPillButton ButtonPauseObsScenes;
    private Label LabelObsScenePaused;
    private Label LabelObsSceneLastSwitch;
    private Label LabelObsSceneWarning;
    private Panel PanelPauseObsRow;
}
