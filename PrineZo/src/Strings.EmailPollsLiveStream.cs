namespace PrineZo;

public static partial class Strings {
    public static string ProPresenterSetup_ButtonSave_Text {
        get {
            return Get("ProPresenterSetup_ButtonSave_Text");
        }
    }

    public static string ProPresenterSetup_ButtonSave_ToolTip {
        get {
            return Get("ProPresenterSetup_ButtonSave_ToolTip");
        }
    }

    public static string ProPresenterSetup_ButtonClose_Text {
        get {
            return Get("ProPresenterSetup_ButtonClose_Text");
        }
    }

    public static string ProPresenterSetup_ButtonClose_ToolTip {
        get {
            return Get("ProPresenterSetup_ButtonClose_ToolTip");
        }
    }

    public static string ProPresenterSetup_SceneNone {
        get {
            return Get("ProPresenterSetup_SceneNone");
        }
    }

    public static string ProPresenterSetup_StatusProPresenterUp {
        get {
            return Get("ProPresenterSetup_StatusProPresenterUp");
        }
    }

    public static string ProPresenterSetup_StatusProPresenterDown {
        get {
            return Get("ProPresenterSetup_StatusProPresenterDown");
        }
    }

    public static string ProPresenterSetup_StatusObsUp {
        get {
            return Get("ProPresenterSetup_StatusObsUp");
        }
    }

    public static string ProPresenterSetup_StatusObsDown {
        get {
            return Get("ProPresenterSetup_StatusObsDown");
        }
    }

    public static string ProPresenterSetup_StatusObsPassword {
        get {
            return Get("ProPresenterSetup_StatusObsPassword");
        }
    }

    public static string ProPresenterSetup_StatusSaved {
        get {
            return Get("ProPresenterSetup_StatusSaved");
        }
    }

    public static string ProPresenterSetup_StatusNeedScene {
        get {
            return Get("ProPresenterSetup_StatusNeedScene");
        }
    }

    public static string ProPresenterSetup_LastNone {
        get {
            return Get("ProPresenterSetup_LastNone");
        }
    }

    public static string ProPresenterSetup_LastFormat {
        get {
            return Get("ProPresenterSetup_LastFormat");
        }
    }

    public static string ProPresenter_Rule_Presentation {
        get {
            return Get("ProPresenter_Rule_Presentation");
        }
    }

    public static string ProPresenter_Rule_Playlist {
        get {
            return Get("ProPresenter_Rule_Playlist");
        }
    }

    public static string ProPresenter_Rule_SlideText {
        get {
            return Get("ProPresenter_Rule_SlideText");
        }
    }

    public static string ProPresenter_Rule_Group {
        get {
            return Get("ProPresenter_Rule_Group");
        }
    }

    public static string ProPresenter_Rule_Default {
        get {
            return Get("ProPresenter_Rule_Default");
        }
    }

    public static string ProPresenter_Rule_Cleared {
        get {
            return Get("ProPresenter_Rule_Cleared");
        }
    }

    public static string LiveStream_ButtonPauseObsScenes_Text {
        get {
            return Get("LiveStream_ButtonPauseObsScenes_Text");
        }
    }

    public static string LiveStream_ButtonPauseObsScenes_ToolTip {
        get {
            return Get("LiveStream_ButtonPauseObsScenes_ToolTip");
        }
    }

    public static string LiveStream_ButtonResumeObsScenes_Text {
        get {
            return Get("LiveStream_ButtonResumeObsScenes_Text");
        }
    }

    public static string LiveStream_ButtonResumeObsScenes_ToolTip {
        get {
            return Get("LiveStream_ButtonResumeObsScenes_ToolTip");
        }
    }

    public static string LiveStream_LabelObsScenePaused_Text {
        get {
            return Get("LiveStream_LabelObsScenePaused_Text");
        }
    }

    public static string LiveStream_ObsSceneWarningProPresenter {
        get {
            return Get("LiveStream_ObsSceneWarningProPresenter");
        }
    }

    public static string LiveStream_ObsSceneWarningObs {
        get {
            return Get("LiveStream_ObsSceneWarningObs");
        }
    }

    public static string LiveStream_ObsSceneWarningBoth {
        get {
            return Get("LiveStream_ObsSceneWarningBoth");
        }
    }

    public static string LiveStream_ObsSceneWarningPassword {
        get {
            return Get("LiveStream_ObsSceneWarningPassword");
        }
    }

    public static string LiveStream_ObsSceneAutoOff {
        get {
            return Get("LiveStream_ObsSceneAutoOff");
        }
    }

    public static string LiveStream_ObsSceneLastNone {
        get {
            return Get("LiveStream_ObsSceneLastNone");
        }
    }

    public static string LiveStream_ObsSceneLastFormat {
        get {
            return Get("LiveStream_ObsSceneLastFormat");
        }
    }

    public static string LiveStream_ObsSceneHelp {
        get {
            return Get("LiveStream_ObsSceneHelp");
        }
    }

    public static string ProPresenterSetup_LabelSoftwareNote_Text {
        get {
            return Get("ProPresenterSetup_LabelSoftwareNote_Text");
        }
    }

    public static string LiveStream_ObsSceneSoftwareNote {
        get {
            return Get("LiveStream_ObsSceneSoftwareNote");
        }
    }

    public static string ProPresenterSetup_TabPageNursery_Text {
        get {
            return Get("ProPresenterSetup_TabPageNursery_Text");
        }
    }

    public static string ProPresenterSetup_TabPageNursery_ToolTip {
        get {
            return Get("ProPresenterSetup_TabPageNursery_ToolTip");
        }
    }

    public static string ProPresenterSetup_ButtonRefreshMessages_ToolTip {
        get {
            return Get("ProPresenterSetup_ButtonRefreshMessages_ToolTip");
        }
    }

    public static string ProPresenterSetup_ButtonOpenRequests_ToolTip {
        get {
            return Get("ProPresenterSetup_ButtonOpenRequests_ToolTip");
        }
    }

    public static string ProPresenterSetup_LabelNurseryNote_Text {
        get {
            return Get("ProPresenterSetup_LabelNurseryNote_Text");
        }
    }

    public static string StageHeadcount_Message {
        get {
            return Get("StageHeadcount_Message");
        }
    }

    public static string ProPresenterSetup_ToggleHeadcount_Text {
        get {
            return Get("ProPresenterSetup_ToggleHeadcount_Text");
        }
    }

    public static string ProPresenterSetup_ToggleHeadcount_ToolTip {
        get {
            return Get("ProPresenterSetup_ToggleHeadcount_ToolTip");
        }
    }

    public static string ProPresenterSetup_ButtonClearStage_Text {
        get {
            return Get("ProPresenterSetup_ButtonClearStage_Text");
        }
    }

    public static string ProPresenterSetup_ButtonClearStage_ToolTip {
        get {
            return Get("ProPresenterSetup_ButtonClearStage_ToolTip");
        }
    }

    public static string ProPresenterSetup_StatusStageCleared {
        get {
            return Get("ProPresenterSetup_StatusStageCleared");
        }
    }

    public static string ProPresenter_DefaultTemplate {
        get {
            return Get("ProPresenter_DefaultTemplate");
        }
    }

    public static string LiveStream_ButtonOpenFreeShow_Text {
        get {
            return Get("LiveStream_ButtonOpenFreeShow_Text");
        }
    }

    public static string LiveStream_ButtonOpenProPresenter_Text {
        get {
            return Get("LiveStream_ButtonOpenProPresenter_Text");
        }
    }

    public static string LiveStream_ButtonOpenFreeShow_ToolTip {
        get {
            return Get("LiveStream_ButtonOpenFreeShow_ToolTip");
        }
    }

    public static string LiveStream_ButtonOpenProPresenter_ToolTip {
        get {
            return Get("LiveStream_ButtonOpenProPresenter_ToolTip");
        }
    }

    public static string LiveStream_ButtonCloseOpenLp_ToolTip {
        get {
            return Get("LiveStream_ButtonCloseOpenLp_ToolTip");
        }
    }

    public static string LiveStream_ButtonFreeShowSetup_Text {
        get {
            return Get("LiveStream_ButtonFreeShowSetup_Text");
        }
    }

    public static string LiveStream_ButtonOpenLpSetup_Text {
        get {
            return Get("LiveStream_ButtonOpenLpSetup_Text");
        }
    }

    public static string LiveStream_ButtonFreeShowSetup_ToolTip {
        get {
            return Get("LiveStream_ButtonFreeShowSetup_ToolTip");
        }
    }

    public static string LiveStream_ButtonOpenLpSetup_ToolTip {
        get {
            return Get("LiveStream_ButtonOpenLpSetup_ToolTip");
        }
    }

    public static string LiveStream_PauseUnavailableNote {
        get {
            return Get("LiveStream_PauseUnavailableNote");
        }
    }

    public static string LiveStream_ButtonPauseObsScenesUnavailable_ToolTip {
        get {
            return Get("LiveStream_ButtonPauseObsScenesUnavailable_ToolTip");
        }
    }

    public static string LiveStream_OpenLpNotInstalled {
        get {
            return Get("LiveStream_OpenLpNotInstalled");
        }
    }

    public static string LiveStream_ProgramNotInstalled {
        get {
            return Get("LiveStream_ProgramNotInstalled");
        }
    }

    public static string LiveStream_ProgramOpenFailed {
        get {
            return Get("LiveStream_ProgramOpenFailed");
        }
    }

    public static string FreeShowSetup_LabelBrand_Text {
        get {
            return Get("FreeShowSetup_LabelBrand_Text");
        }
    }

    public static string FreeShowSetup_LabelPageTitle_Text {
        get {
            return Get("FreeShowSetup_LabelPageTitle_Text");
        }
    }

    public static string FreeShowSetup_Form_Text {
        get {
            return Get("FreeShowSetup_Form_Text");
        }
    }

    public static string FreeShowSetup_LabelComing_Text {
        get {
            return Get("FreeShowSetup_LabelComing_Text");
        }
    }

    public static string FreeShowSetup_LabelHost_Text {
        get {
            return Get("FreeShowSetup_LabelHost_Text");
        }
    }

    public static string FreeShowSetup_LabelPort_Text {
        get {
            return Get("FreeShowSetup_LabelPort_Text");
        }
    }

    public static string FreeShowSetup_LabelHostHint_Text {
        get {
            return Get("FreeShowSetup_LabelHostHint_Text");
        }
    }

    public static string FreeShowSetup_ButtonTestConnection_Text {
        get {
            return Get("FreeShowSetup_ButtonTestConnection_Text");
        }
    }

    public static string FreeShowSetup_ButtonTestConnection_ToolTip {
        get {
            return Get("FreeShowSetup_ButtonTestConnection_ToolTip");
        }
    }

    public static string FreeShowSetup_LabelTestNote_Text {
        get {
            return Get("FreeShowSetup_LabelTestNote_Text");
        }
    }

    public static string FreeShowSetup_ButtonSaveHost_Text {
        get {
            return Get("FreeShowSetup_ButtonSaveHost_Text");
        }
    }

    public static string FreeShowSetup_ButtonSaveHost_ToolTip {
        get {
            return Get("FreeShowSetup_ButtonSaveHost_ToolTip");
        }
    }

    public static string FreeShowSetup_ButtonClose_Text {
        get {
            return Get("FreeShowSetup_ButtonClose_Text");
        }
    }

    public static string FreeShowSetup_ButtonClose_ToolTip {
        get {
            return Get("FreeShowSetup_ButtonClose_ToolTip");
        }
    }

    public static string FreeShowSetup_Saved {
        get {
            return Get("FreeShowSetup_Saved");
        }
    }

    public static string FreeShowSetup_BadPort {
        get {
            return Get("FreeShowSetup_BadPort");
        }
    }

    public static string FreeShowSetup_NoHost {
        get {
            return Get("FreeShowSetup_NoHost");
        }
    }

    public static string FreeShow_NotInstalled {
        get {
            return Get("FreeShow_NotInstalled");
        }
    }

    public static string FreeShow_ButtonDownload_Text {
        get {
            return Get("FreeShow_ButtonDownload_Text");
        }
    }

    public static string FreeShow_ButtonCheckAgain_Text {
        get {
            return Get("FreeShow_ButtonCheckAgain_Text");
        }
    }

    public static string OpenLp_NotInstalled {
        get {
            return Get("OpenLp_NotInstalled");
        }
    }

    public static string OpenLp_ButtonFind_Text {
        get {
            return Get("OpenLp_ButtonFind_Text");
        }
    }

    public static string OpenLp_ButtonDownload_Text {
        get {
            return Get("OpenLp_ButtonDownload_Text");
        }
    }

    public static string OpenLp_ButtonCheckAgain_Text {
        get {
            return Get("OpenLp_ButtonCheckAgain_Text");
        }
    }

    public static string OpenLp_FindTitle {
        get {
            return Get("OpenLp_FindTitle");
        }
    }

    public static string OpenLp_FindFilter {
        get {
            return Get("OpenLp_FindFilter");
        }
    }

    public static string LiveStream_ButtonDownloadFreeShow_ToolTip {
        get {
            return Get("LiveStream_ButtonDownloadFreeShow_ToolTip");
        }
    }

    public static string LiveStream_ButtonDownloadOpenLp_ToolTip {
        get {
            return Get("LiveStream_ButtonDownloadOpenLp_ToolTip");
        }
    }

    public static string LiveStream_ButtonFindOpenLp_ToolTip {
        get {
            return Get("LiveStream_ButtonFindOpenLp_ToolTip");
        }
    }

    public static string LiveStream_ButtonCheckPresentationAgain_ToolTip {
        get {
            return Get("LiveStream_ButtonCheckPresentationAgain_ToolTip");
        }
    }

    public static string FreeShowSetup_ButtonDownloadFreeShow_ToolTip {
        get {
            return Get("FreeShowSetup_ButtonDownloadFreeShow_ToolTip");
        }
    }

    public static string FreeShowSetup_ButtonCheckFreeShowAgain_ToolTip {
        get {
            return Get("FreeShowSetup_ButtonCheckFreeShowAgain_ToolTip");
        }
    }

    public static string LiveStream_PresentationMissingHelp {
        get {
            return Get("LiveStream_PresentationMissingHelp");
        }
    }

    public static string Notifications_ButtonEmailResults_Text {
        get {
            return Get("Notifications_ButtonEmailResults_Text");
        }
    }

    public static string Notifications_ButtonEmailResults_ToolTip {
        get {
            return Get("Notifications_ButtonEmailResults_ToolTip");
        }
    }

    public static string EmailResults_LabelBrand_Text {
        get {
            return Get("EmailResults_LabelBrand_Text");
        }
    }

    public static string EmailResults_LabelPageTitle_Text {
        get {
            return Get("EmailResults_LabelPageTitle_Text");
        }
    }

    public static string EmailResults_Form_Text {
        get {
            return Get("EmailResults_Form_Text");
        }
    }

    public static string EmailResults_LabelNote_Text {
        get {
            return Get("EmailResults_LabelNote_Text");
        }
    }

    public static string EmailResults_LabelFrom_Text {
        get {
            return Get("EmailResults_LabelFrom_Text");
        }
    }

    public static string EmailResults_LabelTo_Text {
        get {
            return Get("EmailResults_LabelTo_Text");
        }
    }

    public static string EmailResults_LabelType_Text {
        get {
            return Get("EmailResults_LabelType_Text");
        }
    }

    public static string EmailResults_Kind_All {
        get {
            return Get("EmailResults_Kind_All");
        }
    }

    public static string EmailResults_Kind_Newsletter {
        get {
            return Get("EmailResults_Kind_Newsletter");
        }
    }

    public static string EmailResults_Kind_NewsletterAndCalendar {
        get {
            return Get("EmailResults_Kind_NewsletterAndCalendar");
        }
    }

    public static string EmailResults_Kind_WelcomeSeries {
        get {
            return Get("EmailResults_Kind_WelcomeSeries");
        }
    }

    public static string EmailResults_Kind_Poll {
        get {
            return Get("EmailResults_Kind_Poll");
        }
    }

    public static string EmailResults_Kind_Other {
        get {
            return Get("EmailResults_Kind_Other");
        }
    }

    public static string EmailResults_ButtonRefresh_Text {
        get {
            return Get("EmailResults_ButtonRefresh_Text");
        }
    }

    public static string EmailResults_ButtonRefresh_ToolTip {
        get {
            return Get("EmailResults_ButtonRefresh_ToolTip");
        }
    }

    public static string EmailResults_ButtonExport_Text {
        get {
            return Get("EmailResults_ButtonExport_Text");
        }
    }

    public static string EmailResults_ButtonExport_ToolTip {
        get {
            return Get("EmailResults_ButtonExport_ToolTip");
        }
    }

    public static string EmailResults_ButtonClose_Text {
        get {
            return Get("EmailResults_ButtonClose_Text");
        }
    }

    public static string EmailResults_ButtonClose_ToolTip {
        get {
            return Get("EmailResults_ButtonClose_ToolTip");
        }
    }

    public static string EmailResults_ButtonHelp_Text {
        get {
            return Get("EmailResults_ButtonHelp_Text");
        }
    }

    public static string EmailResults_ButtonHelp_ToolTip {
        get {
            return Get("EmailResults_ButtonHelp_ToolTip");
        }
    }

    public static string EmailResults_ButtonHistory_Text {
        get {
            return Get("EmailResults_ButtonHistory_Text");
        }
    }

    public static string EmailResults_ButtonHistory_ToolTip {
        get {
            return Get("EmailResults_ButtonHistory_ToolTip");
        }
    }

    public static string EmailResults_LabelPerson_Text {
        get {
            return Get("EmailResults_LabelPerson_Text");
        }
    }

    public static string EmailResults_LabelTopLinks_Text {
        get {
            return Get("EmailResults_LabelTopLinks_Text");
        }
    }

    public static string EmailResults_Column_When {
        get {
            return Get("EmailResults_Column_When");
        }
    }

    public static string EmailResults_Column_Type {
        get {
            return Get("EmailResults_Column_Type");
        }
    }

    public static string EmailResults_Column_Subject {
        get {
            return Get("EmailResults_Column_Subject");
        }
    }

    public static string EmailResults_Column_Sent {
        get {
            return Get("EmailResults_Column_Sent");
        }
    }

    public static string EmailResults_Column_Delivered {
        get {
            return Get("EmailResults_Column_Delivered");
        }
    }

    public static string EmailResults_Column_Bounced {
        get {
            return Get("EmailResults_Column_Bounced");
        }
    }

    public static string EmailResults_Column_Opens {
        get {
            return Get("EmailResults_Column_Opens");
        }
    }

    public static string EmailResults_Column_UniqueOpens {
        get {
            return Get("EmailResults_Column_UniqueOpens");
        }
    }

    public static string EmailResults_Column_Clicks {
        get {
            return Get("EmailResults_Column_Clicks");
        }
    }

    public static string EmailResults_Column_Opened {
        get {
            return Get("EmailResults_Column_Opened");
        }
    }

    public static string EmailResults_Column_OpenCount {
        get {
            return Get("EmailResults_Column_OpenCount");
        }
    }

    public static string EmailResults_Column_LastOpen {
        get {
            return Get("EmailResults_Column_LastOpen");
        }
    }

    public static string EmailResults_Column_Link {
        get {
            return Get("EmailResults_Column_Link");
        }
    }

    public static string EmailResults_Column_ClickCount {
        get {
            return Get("EmailResults_Column_ClickCount");
        }
    }

    public static string EmailResults_Column_LastClick {
        get {
            return Get("EmailResults_Column_LastClick");
        }
    }

    public static string EmailResults_Help_Text {
        get {
            return Get("EmailResults_Help_Text");
        }
    }

    public static string EmailResults_LoadFailed {
        get {
            return Get("EmailResults_LoadFailed");
        }
    }

    public static string EmailResults_Csv_Yes {
        get {
            return Get("EmailResults_Csv_Yes");
        }
    }

    public static string EmailResults_Csv_No {
        get {
            return Get("EmailResults_Csv_No");
        }
    }

    public static string EmailResults_Csv_When {
        get {
            return Get("EmailResults_Csv_When");
        }
    }

    public static string EmailResults_Csv_Type {
        get {
            return Get("EmailResults_Csv_Type");
        }
    }

    public static string EmailResults_Csv_Subject {
        get {
            return Get("EmailResults_Csv_Subject");
        }
    }

    public static string EmailResults_Csv_Email {
        get {
            return Get("EmailResults_Csv_Email");
        }
    }

    public static string EmailResults_Csv_Name {
        get {
            return Get("EmailResults_Csv_Name");
        }
    }

    public static string EmailResults_Csv_Sent {
        get {
            return Get("EmailResults_Csv_Sent");
        }
    }

    public static string EmailResults_Csv_Delivered {
        get {
            return Get("EmailResults_Csv_Delivered");
        }
    }

    public static string EmailResults_Csv_Bounced {
        get {
            return Get("EmailResults_Csv_Bounced");
        }
    }

    public static string EmailResults_Csv_Opened {
        get {
            return Get("EmailResults_Csv_Opened");
        }
    }

    public static string EmailResults_Csv_OpenCount {
        get {
            return Get("EmailResults_Csv_OpenCount");
        }
    }

    public static string EmailResults_Csv_FirstOpen {
        get {
            return Get("EmailResults_Csv_FirstOpen");
        }
    }

    public static string EmailResults_Csv_LastOpen {
        get {
            return Get("EmailResults_Csv_LastOpen");
        }
    }

    public static string EmailResults_Csv_Link {
        get {
            return Get("EmailResults_Csv_Link");
        }
    }

    public static string EmailResults_Csv_ClickCount {
        get {
            return Get("EmailResults_Csv_ClickCount");
        }
    }

    public static string EmailResults_Csv_FirstClick {
        get {
            return Get("EmailResults_Csv_FirstClick");
        }
    }

    public static string EmailResults_Csv_LastClick {
        get {
            return Get("EmailResults_Csv_LastClick");
        }
    }

    public static string ApplicationSettings_CheckBoxTrackEmail_Text {
        get {
            return Get("ApplicationSettings_CheckBoxTrackEmail_Text");
        }
    }

    public static string ApplicationSettings_LabelTrackEmailNote_Text {
        get {
            return Get("ApplicationSettings_LabelTrackEmailNote_Text");
        }
    }

    public static string EmailTracking_UnsubscribeLead {
        get {
            return Get("EmailTracking_UnsubscribeLead");
        }
    }

    public static string EmailTracking_UnsubscribeLink {
        get {
            return Get("EmailTracking_UnsubscribeLink");
        }
    }

    public static string EmailTracking_ReplyToLeave {
        get {
            return Get("EmailTracking_ReplyToLeave");
        }
    }

    public static string EmailTracking_RemovedCount {
        get {
            return Get("EmailTracking_RemovedCount");
        }
    }

    public static string Notifications_ButtonEmailPolls_Text {
        get {
            return Get("Notifications_ButtonEmailPolls_Text");
        }
    }

    public static string Notifications_ButtonEmailPolls_ToolTip {
        get {
            return Get("Notifications_ButtonEmailPolls_ToolTip");
        }
    }

    public static string EmailPolls_LabelBrand_Text {
        get {
            return Get("EmailPolls_LabelBrand_Text");
        }
    }

    public static string EmailPolls_LabelPageTitle_Text {
        get {
            return Get("EmailPolls_LabelPageTitle_Text");
        }
    }

    public static string EmailPolls_Form_Text {
        get {
            return Get("EmailPolls_Form_Text");
        }
    }

    public static string EmailPolls_LabelExplanation_Text {
        get {
            return Get("EmailPolls_LabelExplanation_Text");
        }
    }

    public static string EmailPolls_ButtonNew_Text {
        get {
            return Get("EmailPolls_ButtonNew_Text");
        }
    }

    public static string EmailPolls_ButtonNew_ToolTip {
        get {
            return Get("EmailPolls_ButtonNew_ToolTip");
        }
    }

    public static string EmailPolls_ButtonOpen_Text {
        get {
            return Get("EmailPolls_ButtonOpen_Text");
        }
    }

    public static string EmailPolls_ButtonOpen_ToolTip {
        get {
            return Get("EmailPolls_ButtonOpen_ToolTip");
        }
    }

    public static string EmailPolls_ButtonResults_Text {
        get {
            return Get("EmailPolls_ButtonResults_Text");
        }
    }

    public static string EmailPolls_ButtonResults_ToolTip {
        get {
            return Get("EmailPolls_ButtonResults_ToolTip");
        }
    }

    public static string EmailPolls_ButtonClose_Text {
        get {
            return Get("EmailPolls_ButtonClose_Text");
        }
    }

    public static string EmailPolls_ButtonClose_ToolTip {
        get {
            return Get("EmailPolls_ButtonClose_ToolTip");
        }
    }

    public static string EmailPolls_ButtonHelp_Text {
        get {
            return Get("EmailPolls_ButtonHelp_Text");
        }
    }

    public static string EmailPolls_ButtonHelp_ToolTip {
        get {
            return Get("EmailPolls_ButtonHelp_ToolTip");
        }
    }

    public static string EmailPolls_Help {
        get {
            return Get("EmailPolls_Help");
        }
    }

    public static string EmailPolls_Choose {
        get {
            return Get("EmailPolls_Choose");
        }
    }

    public static string EmailPolls_AlreadySent {
        get {
            return Get("EmailPolls_AlreadySent");
        }
    }

    public static string EmailPoll_LabelBrand_Text {
        get {
            return Get("EmailPoll_LabelBrand_Text");
        }
    }

    public static string EmailPoll_LabelPageTitle_Text {
        get {
            return Get("EmailPoll_LabelPageTitle_Text");
        }
    }

    public static string EmailPoll_Form_Text {
        get {
            return Get("EmailPoll_Form_Text");
        }
    }

    public static string EmailPoll_LabelQuestion_Text {
        get {
            return Get("EmailPoll_LabelQuestion_Text");
        }
    }

    public static string EmailPoll_LabelKind_Text {
        get {
            return Get("EmailPoll_LabelKind_Text");
        }
    }

    public static string EmailPoll_KindYesNo {
        get {
            return Get("EmailPoll_KindYesNo");
        }
    }

    public static string EmailPoll_KindChoice {
        get {
            return Get("EmailPoll_KindChoice");
        }
    }

    public static string EmailPoll_IncludeMaybe {
        get {
            return Get("EmailPoll_IncludeMaybe");
        }
    }

    public static string EmailPoll_LabelOption_Text {
        get {
            return Get("EmailPoll_LabelOption_Text");
        }
    }

    public static string EmailPoll_ButtonAddOption_Text {
        get {
            return Get("EmailPoll_ButtonAddOption_Text");
        }
    }

    public static string EmailPoll_ButtonAddOption_ToolTip {
        get {
            return Get("EmailPoll_ButtonAddOption_ToolTip");
        }
    }

    public static string EmailPoll_ButtonRemoveOption_Text {
        get {
            return Get("EmailPoll_ButtonRemoveOption_Text");
        }
    }

    public static string EmailPoll_ButtonRemoveOption_ToolTip {
        get {
            return Get("EmailPoll_ButtonRemoveOption_ToolTip");
        }
    }

    public static string EmailPoll_SetCloseDate {
        get {
            return Get("EmailPoll_SetCloseDate");
        }
    }

    public static string EmailPoll_LabelAudience_Text {
        get {
            return Get("EmailPoll_LabelAudience_Text");
        }
    }

    public static string EmailPoll_AudienceGroup {
        get {
            return Get("EmailPoll_AudienceGroup");
        }
    }

    public static string EmailPoll_AudienceTeam {
        get {
            return Get("EmailPoll_AudienceTeam");
        }
    }

    public static string EmailPoll_AudiencePeople {
        get {
            return Get("EmailPoll_AudiencePeople");
        }
    }

    public static string EmailPoll_AudienceNewsletter {
        get {
            return Get("EmailPoll_AudienceNewsletter");
        }
    }

    public static string EmailPoll_NewsletterNote {
        get {
            return Get("EmailPoll_NewsletterNote");
        }
    }

    public static string EmailPoll_ButtonSave_Text {
        get {
            return Get("EmailPoll_ButtonSave_Text");
        }
    }

    public static string EmailPoll_ButtonSave_ToolTip {
        get {
            return Get("EmailPoll_ButtonSave_ToolTip");
        }
    }

    public static string EmailPoll_ButtonSend_Text {
        get {
            return Get("EmailPoll_ButtonSend_Text");
        }
    }

    public static string EmailPoll_ButtonSend_ToolTip {
        get {
            return Get("EmailPoll_ButtonSend_ToolTip");
        }
    }

    public static string EmailPoll_ButtonClose_Text {
        get {
            return Get("EmailPoll_ButtonClose_Text");
        }
    }

    public static string EmailPoll_ButtonClose_ToolTip {
        get {
            return Get("EmailPoll_ButtonClose_ToolTip");
        }
    }

    public static string EmailPoll_ButtonHelp_Text {
        get {
            return Get("EmailPoll_ButtonHelp_Text");
        }
    }

    public static string EmailPoll_ButtonHelp_ToolTip {
        get {
            return Get("EmailPoll_ButtonHelp_ToolTip");
        }
    }

    public static string EmailPoll_Yes {
        get {
            return Get("EmailPoll_Yes");
        }
    }

    public static string EmailPoll_No {
        get {
            return Get("EmailPoll_No");
        }
    }

    public static string EmailPoll_Maybe {
        get {
            return Get("EmailPoll_Maybe");
        }
    }

    public static string EmailPoll_NeedQuestion {
        get {
            return Get("EmailPoll_NeedQuestion");
        }
    }

    public static string EmailPoll_NeedOptions {
        get {
            return Get("EmailPoll_NeedOptions");
        }
    }

    public static string EmailPoll_Saved {
        get {
            return Get("EmailPoll_Saved");
        }
    }

    public static string EmailPoll_NotSaved {
        get {
            return Get("EmailPoll_NotSaved");
        }
    }

    public static string EmailPoll_NoRecipients {
        get {
            return Get("EmailPoll_NoRecipients");
        }
    }

    public static string EmailPoll_NeedKey {
        get {
            return Get("EmailPoll_NeedKey");
        }
    }

    public static string EmailPoll_NeedSite {
        get {
            return Get("EmailPoll_NeedSite");
        }
    }

    public static string EmailPoll_WebsiteRefused {
        get {
            return Get("EmailPoll_WebsiteRefused");
        }
    }

    public static string EmailPoll_ConfirmSend {
        get {
            return Get("EmailPoll_ConfirmSend");
        }
    }

    public static string EmailPoll_Skipped {
        get {
            return Get("EmailPoll_Skipped");
        }
    }

    public static string EmailPoll_Sent {
        get {
            return Get("EmailPoll_Sent");
        }
    }

    public static string EmailPoll_Closed {
        get {
            return Get("EmailPoll_Closed");
        }
    }

    public static string EmailPoll_Help {
        get {
            return Get("EmailPoll_Help");
        }
    }

    public static string EmailPollResults_LabelBrand_Text {
        get {
            return Get("EmailPollResults_LabelBrand_Text");
        }
    }

    public static string EmailPollResults_LabelPageTitle_Text {
        get {
            return Get("EmailPollResults_LabelPageTitle_Text");
        }
    }

    public static string EmailPollResults_Form_Text {
        get {
            return Get("EmailPollResults_Form_Text");
        }
    }

    public static string EmailPollResults_LabelCounts_Text {
        get {
            return Get("EmailPollResults_LabelCounts_Text");
        }
    }

    public static string EmailPollResults_LabelAnswered_Text {
        get {
            return Get("EmailPollResults_LabelAnswered_Text");
        }
    }

    public static string EmailPollResults_LabelWaiting_Text {
        get {
            return Get("EmailPollResults_LabelWaiting_Text");
        }
    }

    public static string EmailPollResults_ButtonExport_Text {
        get {
            return Get("EmailPollResults_ButtonExport_Text");
        }
    }

    public static string EmailPollResults_ButtonExport_ToolTip {
        get {
            return Get("EmailPollResults_ButtonExport_ToolTip");
        }
    }

    public static string EmailPollResults_ButtonReminder_Text {
        get {
            return Get("EmailPollResults_ButtonReminder_Text");
        }
    }

    public static string EmailPollResults_ButtonReminder_ToolTip {
        get {
            return Get("EmailPollResults_ButtonReminder_ToolTip");
        }
    }
}
