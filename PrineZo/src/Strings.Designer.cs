namespace PrineZo
{
    /// <summary>
    /// Strings component properties.
    /// </summary>
    public static partial class Strings
    {
        /// <summary>
        /// Looks up a Strings.HostedBackups_ExplainMoveHosted value.
        /// </summary>
        public static string HostedBackups_ExplainMoveHosted {
            get { return Get("HostedBackups_ExplainMoveHosted"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedBackups_ExplainMoveLocal value.
        /// </summary>
        public static string HostedBackups_ExplainMoveLocal {
            get { return Get("HostedBackups_ExplainMoveLocal"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedBackups_ConfirmMoveHosted value.
        /// </summary>
        public static string HostedBackups_ConfirmMoveHosted {
            get { return Get("HostedBackups_ConfirmMoveHosted"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedBackups_ConfirmMoveLocal value.
        /// </summary>
        public static string HostedBackups_ConfirmMoveLocal {
            get { return Get("HostedBackups_ConfirmMoveLocal"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedBackups_RestoreOff_ToolTip value.
        /// </summary>
        public static string HostedBackups_RestoreOff_ToolTip {
            get { return Get("HostedBackups_RestoreOff_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedBackups_ExportOff_ToolTip value.
        /// </summary>
        public static string HostedBackups_ExportOff_ToolTip {
            get { return Get("HostedBackups_ExportOff_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.AccountBackupsView_ButtonForget_ToolTip value.
        /// </summary>
        public static string AccountBackupsView_ButtonForget_ToolTip {
            get { return Get("AccountBackupsView_ButtonForget_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.AccountBackupsView_ButtonDataAdd_ToolTip value.
        /// </summary>
        public static string AccountBackupsView_ButtonDataAdd_ToolTip {
            get { return Get("AccountBackupsView_ButtonDataAdd_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.AccountBackupsView_ButtonDataRemove_ToolTip value.
        /// </summary>
        public static string AccountBackupsView_ButtonDataRemove_ToolTip {
            get { return Get("AccountBackupsView_ButtonDataRemove_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.AccountBackupsView_ButtonDataNow_ToolTip value.
        /// </summary>
        public static string AccountBackupsView_ButtonDataNow_ToolTip {
            get { return Get("AccountBackupsView_ButtonDataNow_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.AccountBackupsView_ButtonFilesAdd_ToolTip value.
        /// </summary>
        public static string AccountBackupsView_ButtonFilesAdd_ToolTip {
            get { return Get("AccountBackupsView_ButtonFilesAdd_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.AccountBackupsView_ButtonFilesRemove_ToolTip value.
        /// </summary>
        public static string AccountBackupsView_ButtonFilesRemove_ToolTip {
            get { return Get("AccountBackupsView_ButtonFilesRemove_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.AccountBackupsView_ButtonFilesNow_ToolTip value.
        /// </summary>
        public static string AccountBackupsView_ButtonFilesNow_ToolTip {
            get { return Get("AccountBackupsView_ButtonFilesNow_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.AccountBackupsView_ButtonWebAdd_ToolTip value.
        /// </summary>
        public static string AccountBackupsView_ButtonWebAdd_ToolTip {
            get { return Get("AccountBackupsView_ButtonWebAdd_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.AccountBackupsView_ButtonWebRemove_ToolTip value.
        /// </summary>
        public static string AccountBackupsView_ButtonWebRemove_ToolTip {
            get { return Get("AccountBackupsView_ButtonWebRemove_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.AccountBackupsView_ButtonWebNow_ToolTip value.
        /// </summary>
        public static string AccountBackupsView_ButtonWebNow_ToolTip {
            get { return Get("AccountBackupsView_ButtonWebNow_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.AccountBackupsView_ButtonLog_ToolTip value.
        /// </summary>
        public static string AccountBackupsView_ButtonLog_ToolTip {
            get { return Get("AccountBackupsView_ButtonLog_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.AccountBackupsView_ButtonRestore_ToolTip value.
        /// </summary>
        public static string AccountBackupsView_ButtonRestore_ToolTip {
            get { return Get("AccountBackupsView_ButtonRestore_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.AccountBackupsView_ButtonOpenFolder_ToolTip value.
        /// </summary>
        public static string AccountBackupsView_ButtonOpenFolder_ToolTip {
            get { return Get("AccountBackupsView_ButtonOpenFolder_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.AccountBackupsView_ButtonTest_ToolTip value.
        /// </summary>
        public static string AccountBackupsView_ButtonTest_ToolTip {
            get { return Get("AccountBackupsView_ButtonTest_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.AccountBackupsView_ButtonHosting_ToolTip value.
        /// </summary>
        public static string AccountBackupsView_ButtonHosting_ToolTip {
            get { return Get("AccountBackupsView_ButtonHosting_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.AccountBackups_ButtonClose_ToolTip value.
        /// </summary>
        public static string AccountBackups_ButtonClose_ToolTip {
            get { return Get("AccountBackups_ButtonClose_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSetup_Description_Text value.
        /// </summary>
        public static string TeamSetup_Description_Text {
            get { return Get("TeamSetup_Description_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSetup_DescriptionRequired_Text value.
        /// </summary>
        public static string TeamSetup_DescriptionRequired_Text {
            get { return Get("TeamSetup_DescriptionRequired_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSetup_SortHint_Text value.
        /// </summary>
        public static string TeamSetup_SortHint_Text {
            get { return Get("TeamSetup_SortHint_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSetup_LabelSort_ToolTip value.
        /// </summary>
        public static string TeamSetup_LabelSort_ToolTip {
            get { return Get("TeamSetup_LabelSort_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSetup_LabelSortHint_ToolTip value.
        /// </summary>
        public static string TeamSetup_LabelSortHint_ToolTip {
            get { return Get("TeamSetup_LabelSortHint_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSetup_PositionsHint_Text value.
        /// </summary>
        public static string TeamSetup_PositionsHint_Text {
            get { return Get("TeamSetup_PositionsHint_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSetup_TextDescription_ToolTip value.
        /// </summary>
        public static string TeamSetup_TextDescription_ToolTip {
            get { return Get("TeamSetup_TextDescription_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSetup_Loading_Text value.
        /// </summary>
        public static string TeamSetup_Loading_Text {
            get { return Get("TeamSetup_Loading_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSetup_Refresh_Text value.
        /// </summary>
        public static string TeamSetup_Refresh_Text {
            get { return Get("TeamSetup_Refresh_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSetup_ButtonRefresh_ToolTip value.
        /// </summary>
        public static string TeamSetup_ButtonRefresh_ToolTip {
            get { return Get("TeamSetup_ButtonRefresh_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSetup_Unsaved_Text value.
        /// </summary>
        public static string TeamSetup_Unsaved_Text {
            get { return Get("TeamSetup_Unsaved_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSetup_Discard_Text value.
        /// </summary>
        public static string TeamSetup_Discard_Text {
            get { return Get("TeamSetup_Discard_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.Team_DescNursery value.
        /// </summary>
        public static string Team_DescNursery {
            get { return Get("Team_DescNursery"); }
        }

        /// <summary>
        /// Looks up a Strings.Team_DescSecurity value.
        /// </summary>
        public static string Team_DescSecurity {
            get { return Get("Team_DescSecurity"); }
        }

        /// <summary>
        /// Looks up a Strings.Team_DescDeacons value.
        /// </summary>
        public static string Team_DescDeacons {
            get { return Get("Team_DescDeacons"); }
        }

        /// <summary>
        /// Looks up a Strings.Team_DescTrustees value.
        /// </summary>
        public static string Team_DescTrustees {
            get { return Get("Team_DescTrustees"); }
        }

        /// <summary>
        /// Looks up a Strings.Team_DescStaff value.
        /// </summary>
        public static string Team_DescStaff {
            get { return Get("Team_DescStaff"); }
        }

        /// <summary>
        /// Looks up a Strings.Team_DescMilitary value.
        /// </summary>
        public static string Team_DescMilitary {
            get { return Get("Team_DescMilitary"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSchedule_Named value.
        /// </summary>
        public static string TeamSchedule_Named {
            get { return Get("TeamSchedule_Named"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSchedule_Instructions_Text value.
        /// </summary>
        public static string TeamSchedule_Instructions_Text {
            get { return Get("TeamSchedule_Instructions_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSchedule_Already_Text value.
        /// </summary>
        public static string TeamSchedule_Already_Text {
            get { return Get("TeamSchedule_Already_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSchedule_ButtonHelp_ToolTip value.
        /// </summary>
        public static string TeamSchedule_ButtonHelp_ToolTip {
            get { return Get("TeamSchedule_ButtonHelp_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSchedule_ButtonAddServer_ToolTip value.
        /// </summary>
        public static string TeamSchedule_ButtonAddServer_ToolTip {
            get { return Get("TeamSchedule_ButtonAddServer_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSchedule_ButtonRemoveServer_ToolTip value.
        /// </summary>
        public static string TeamSchedule_ButtonRemoveServer_ToolTip {
            get { return Get("TeamSchedule_ButtonRemoveServer_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSchedule_ButtonCloseSchedule_ToolTip value.
        /// </summary>
        public static string TeamSchedule_ButtonCloseSchedule_ToolTip {
            get { return Get("TeamSchedule_ButtonCloseSchedule_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.TeamSchedule_ComboPosition_ToolTip value.
        /// </summary>
        public static string TeamSchedule_ComboPosition_ToolTip {
            get { return Get("TeamSchedule_ComboPosition_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.DatabaseSwitch_Confirm value.
        /// </summary>
        public static string DatabaseSwitch_Confirm {
            get { return Get("DatabaseSwitch_Confirm"); }
        }

        /// <summary>
        /// Looks up a Strings.DatabaseSwitch_Declined value.
        /// </summary>
        public static string DatabaseSwitch_Declined {
            get { return Get("DatabaseSwitch_Declined"); }
        }

        /// <summary>
        /// Looks up a Strings.ApplicationSettings_ButtonChooseDatabase_Text value.
        /// </summary>
        public static string ApplicationSettings_ButtonChooseDatabase_Text {
            get { return Get("ApplicationSettings_ButtonChooseDatabase_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ApplicationSettings_ButtonChooseDatabase_ToolTip value.
        /// </summary>
        public static string ApplicationSettings_ButtonChooseDatabase_ToolTip {
            get { return Get("ApplicationSettings_ButtonChooseDatabase_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedKeep_Form_Text value.
        /// </summary>
        public static string HostedKeep_Form_Text {
            get { return Get("HostedKeep_Form_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedKeep_LabelBody_Text value.
        /// </summary>
        public static string HostedKeep_LabelBody_Text {
            get { return Get("HostedKeep_LabelBody_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedKeep_ButtonStart_Text value.
        /// </summary>
        public static string HostedKeep_ButtonStart_Text {
            get { return Get("HostedKeep_ButtonStart_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedKeep_ButtonStart_ToolTip value.
        /// </summary>
        public static string HostedKeep_ButtonStart_ToolTip {
            get { return Get("HostedKeep_ButtonStart_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedKeep_ButtonMove_Text value.
        /// </summary>
        public static string HostedKeep_ButtonMove_Text {
            get { return Get("HostedKeep_ButtonMove_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedKeep_ButtonMove_ToolTip value.
        /// </summary>
        public static string HostedKeep_ButtonMove_ToolTip {
            get { return Get("HostedKeep_ButtonMove_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedKeep_ButtonCancel_Text value.
        /// </summary>
        public static string HostedKeep_ButtonCancel_Text {
            get { return Get("HostedKeep_ButtonCancel_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedKeep_ButtonCancelChoice_ToolTip value.
        /// </summary>
        public static string HostedKeep_ButtonCancelChoice_ToolTip {
            get { return Get("HostedKeep_ButtonCancelChoice_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedMove_Copying value.
        /// </summary>
        public static string HostedMove_Copying {
            get { return Get("HostedMove_Copying"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedMove_Checking value.
        /// </summary>
        public static string HostedMove_Checking {
            get { return Get("HostedMove_Checking"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedMove_Confirm value.
        /// </summary>
        public static string HostedMove_Confirm {
            get { return Get("HostedMove_Confirm"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedMove_Switched value.
        /// </summary>
        public static string HostedMove_Switched {
            get { return Get("HostedMove_Switched"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedMove_Stayed value.
        /// </summary>
        public static string HostedMove_Stayed {
            get { return Get("HostedMove_Stayed"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedMove_Failed value.
        /// </summary>
        public static string HostedMove_Failed {
            get { return Get("HostedMove_Failed"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedMove_Mismatch value.
        /// </summary>
        public static string HostedMove_Mismatch {
            get { return Get("HostedMove_Mismatch"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedMove_NeedSource value.
        /// </summary>
        public static string HostedMove_NeedSource {
            get { return Get("HostedMove_NeedSource"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedMove_Already value.
        /// </summary>
        public static string HostedMove_Already {
            get { return Get("HostedMove_Already"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedMove_NeedSignIn value.
        /// </summary>
        public static string HostedMove_NeedSignIn {
            get { return Get("HostedMove_NeedSignIn"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedMove_CouldNotSave value.
        /// </summary>
        public static string HostedMove_CouldNotSave {
            get { return Get("HostedMove_CouldNotSave"); }
        }

        /// <summary>
        /// Looks up a Strings.HostedMove_Refused value.
        /// </summary>
        public static string HostedMove_Refused {
            get { return Get("HostedMove_Refused"); }
        }

        /// <summary>
        /// Looks up a Strings.NewChurchWizard_ButtonChurchServer_ToolTip value.
        /// </summary>
        public static string NewChurchWizard_ButtonChurchServer_ToolTip {
            get { return Get("NewChurchWizard_ButtonChurchServer_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.NewChurchWizard_ButtonHostedDatabase_ToolTip value.
        /// </summary>
        public static string NewChurchWizard_ButtonHostedDatabase_ToolTip {
            get { return Get("NewChurchWizard_ButtonHostedDatabase_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.NewChurchWizard_HostedConfirm value.
        /// </summary>
        public static string NewChurchWizard_HostedConfirm {
            get { return Get("NewChurchWizard_HostedConfirm"); }
        }

        /// <summary>
        /// Looks up a Strings.NewChurchWizard_HostedFilled value.
        /// </summary>
        public static string NewChurchWizard_HostedFilled {
            get { return Get("NewChurchWizard_HostedFilled"); }
        }

        /// <summary>
        /// Looks up a Strings.NewChurchWizard_HostedNotReady value.
        /// </summary>
        public static string NewChurchWizard_HostedNotReady {
            get { return Get("NewChurchWizard_HostedNotReady"); }
        }

        /// <summary>
        /// Looks up a Strings.NewChurchWizard_OwnServerHint value.
        /// </summary>
        public static string NewChurchWizard_OwnServerHint {
            get { return Get("NewChurchWizard_OwnServerHint"); }
        }

        /// <summary>
        /// Looks up a Strings.NewChurchWizard_ActiveStays value.
        /// </summary>
        public static string NewChurchWizard_ActiveStays {
            get { return Get("NewChurchWizard_ActiveStays"); }
        }

        /// <summary>
        /// Looks up a Strings.NewChurchWizard_MakeActiveWarning value.
        /// </summary>
        public static string NewChurchWizard_MakeActiveWarning {
            get { return Get("NewChurchWizard_MakeActiveWarning"); }
        }

        /// <summary>
        /// Looks up a Strings.LiveStream_ButtonProPresenterSetup_Text value.
        /// </summary>
        public static string LiveStream_ButtonProPresenterSetup_Text {
            get { return Get("LiveStream_ButtonProPresenterSetup_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.LiveStream_ButtonProPresenterSetup_ToolTip value.
        /// </summary>
        public static string LiveStream_ButtonProPresenterSetup_ToolTip {
            get { return Get("LiveStream_ButtonProPresenterSetup_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_LabelBrand_Text value.
        /// </summary>
        public static string ProPresenter_LabelBrand_Text {
            get { return Get("ProPresenter_LabelBrand_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_LabelPageTitle_Text value.
        /// </summary>
        public static string ProPresenter_LabelPageTitle_Text {
            get { return Get("ProPresenter_LabelPageTitle_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_Form_Text value.
        /// </summary>
        public static string ProPresenter_Form_Text {
            get { return Get("ProPresenter_Form_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_LabelHost_Text value.
        /// </summary>
        public static string ProPresenter_LabelHost_Text {
            get { return Get("ProPresenter_LabelHost_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_LabelPort_Text value.
        /// </summary>
        public static string ProPresenter_LabelPort_Text {
            get { return Get("ProPresenter_LabelPort_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ToggleNursery_Text value.
        /// </summary>
        public static string ProPresenter_ToggleNursery_Text {
            get { return Get("ProPresenter_ToggleNursery_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ToggleObs_Text value.
        /// </summary>
        public static string ProPresenter_ToggleObs_Text {
            get { return Get("ProPresenter_ToggleObs_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_LabelObsHint_Text value.
        /// </summary>
        public static string ProPresenter_LabelObsHint_Text {
            get { return Get("ProPresenter_LabelObsHint_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_LabelApproval_Text value.
        /// </summary>
        public static string ProPresenter_LabelApproval_Text {
            get { return Get("ProPresenter_LabelApproval_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_LabelMessage_Text value.
        /// </summary>
        public static string ProPresenter_LabelMessage_Text {
            get { return Get("ProPresenter_LabelMessage_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_LabelToken_Text value.
        /// </summary>
        public static string ProPresenter_LabelToken_Text {
            get { return Get("ProPresenter_LabelToken_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_LabelTemplate_Text value.
        /// </summary>
        public static string ProPresenter_LabelTemplate_Text {
            get { return Get("ProPresenter_LabelTemplate_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_LabelTokenHint_Text value.
        /// </summary>
        public static string ProPresenter_LabelTokenHint_Text {
            get { return Get("ProPresenter_LabelTokenHint_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ButtonRefreshMessages_Text value.
        /// </summary>
        public static string ProPresenter_ButtonRefreshMessages_Text {
            get { return Get("ProPresenter_ButtonRefreshMessages_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ButtonRefreshMessages_ToolTip value.
        /// </summary>
        public static string ProPresenter_ButtonRefreshMessages_ToolTip {
            get { return Get("ProPresenter_ButtonRefreshMessages_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ButtonTestConnection_Text value.
        /// </summary>
        public static string ProPresenter_ButtonTestConnection_Text {
            get { return Get("ProPresenter_ButtonTestConnection_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ButtonTestConnection_ToolTip value.
        /// </summary>
        public static string ProPresenter_ButtonTestConnection_ToolTip {
            get { return Get("ProPresenter_ButtonTestConnection_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ButtonOpenRequests_Text value.
        /// </summary>
        public static string ProPresenter_ButtonOpenRequests_Text {
            get { return Get("ProPresenter_ButtonOpenRequests_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ButtonOpenRequests_ToolTip value.
        /// </summary>
        public static string ProPresenter_ButtonOpenRequests_ToolTip {
            get { return Get("ProPresenter_ButtonOpenRequests_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ButtonSave_Text value.
        /// </summary>
        public static string ProPresenter_ButtonSave_Text {
            get { return Get("ProPresenter_ButtonSave_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ButtonSave_ToolTip value.
        /// </summary>
        public static string ProPresenter_ButtonSave_ToolTip {
            get { return Get("ProPresenter_ButtonSave_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ButtonClose_Text value.
        /// </summary>
        public static string ProPresenter_ButtonClose_Text {
            get { return Get("ProPresenter_ButtonClose_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ButtonClose_ToolTip value.
        /// </summary>
        public static string ProPresenter_ButtonClose_ToolTip {
            get { return Get("ProPresenter_ButtonClose_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ChildCheckIn_ButtonShowProPresenterPickup_Text value.
        /// </summary>
        public static string ChildCheckIn_ButtonShowProPresenterPickup_Text {
            get { return Get("ChildCheckIn_ButtonShowProPresenterPickup_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ChildCheckIn_ButtonShowProPresenterPickup_ToolTip value.
        /// </summary>
        public static string ChildCheckIn_ButtonShowProPresenterPickup_ToolTip {
            get { return Get("ChildCheckIn_ButtonShowProPresenterPickup_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ChildCheckIn_ButtonClearProPresenterPickup_Text value.
        /// </summary>
        public static string ChildCheckIn_ButtonClearProPresenterPickup_Text {
            get { return Get("ChildCheckIn_ButtonClearProPresenterPickup_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ChildCheckIn_ButtonClearProPresenterPickup_ToolTip value.
        /// </summary>
        public static string ChildCheckIn_ButtonClearProPresenterPickup_ToolTip {
            get { return Get("ChildCheckIn_ButtonClearProPresenterPickup_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterRequests_LabelBrand_Text value.
        /// </summary>
        public static string ProPresenterRequests_LabelBrand_Text {
            get { return Get("ProPresenterRequests_LabelBrand_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterRequests_LabelPageTitle_Text value.
        /// </summary>
        public static string ProPresenterRequests_LabelPageTitle_Text {
            get { return Get("ProPresenterRequests_LabelPageTitle_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterRequests_Form_Text value.
        /// </summary>
        public static string ProPresenterRequests_Form_Text {
            get { return Get("ProPresenterRequests_Form_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterRequests_LabelWaiting_Text value.
        /// </summary>
        public static string ProPresenterRequests_LabelWaiting_Text {
            get { return Get("ProPresenterRequests_LabelWaiting_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterRequests_LabelNotice_Text value.
        /// </summary>
        public static string ProPresenterRequests_LabelNotice_Text {
            get { return Get("ProPresenterRequests_LabelNotice_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterRequests_ButtonClose_Text value.
        /// </summary>
        public static string ProPresenterRequests_ButtonClose_Text {
            get { return Get("ProPresenterRequests_ButtonClose_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterRequests_ButtonClose_ToolTip value.
        /// </summary>
        public static string ProPresenterRequests_ButtonClose_ToolTip {
            get { return Get("ProPresenterRequests_ButtonClose_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterRequests_ButtonShow_Text value.
        /// </summary>
        public static string ProPresenterRequests_ButtonShow_Text {
            get { return Get("ProPresenterRequests_ButtonShow_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterRequests_ButtonShow_ToolTip value.
        /// </summary>
        public static string ProPresenterRequests_ButtonShow_ToolTip {
            get { return Get("ProPresenterRequests_ButtonShow_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterRequests_ButtonReject_Text value.
        /// </summary>
        public static string ProPresenterRequests_ButtonReject_Text {
            get { return Get("ProPresenterRequests_ButtonReject_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterRequests_ButtonReject_ToolTip value.
        /// </summary>
        public static string ProPresenterRequests_ButtonReject_ToolTip {
            get { return Get("ProPresenterRequests_ButtonReject_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterRequests_ButtonClear_Text value.
        /// </summary>
        public static string ProPresenterRequests_ButtonClear_Text {
            get { return Get("ProPresenterRequests_ButtonClear_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterRequests_ButtonClear_ToolTip value.
        /// </summary>
        public static string ProPresenterRequests_ButtonClear_ToolTip {
            get { return Get("ProPresenterRequests_ButtonClear_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterRequests_ColumnCode_Text value.
        /// </summary>
        public static string ProPresenterRequests_ColumnCode_Text {
            get { return Get("ProPresenterRequests_ColumnCode_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterRequests_ColumnBy_Text value.
        /// </summary>
        public static string ProPresenterRequests_ColumnBy_Text {
            get { return Get("ProPresenterRequests_ColumnBy_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterRequests_ColumnTime_Text value.
        /// </summary>
        public static string ProPresenterRequests_ColumnTime_Text {
            get { return Get("ProPresenterRequests_ColumnTime_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ApprovalImmediate value.
        /// </summary>
        public static string ProPresenter_ApprovalImmediate {
            get { return Get("ProPresenter_ApprovalImmediate"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ApprovalAskFirst value.
        /// </summary>
        public static string ProPresenter_ApprovalAskFirst {
            get { return Get("ProPresenter_ApprovalAskFirst"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_StatusPending value.
        /// </summary>
        public static string ProPresenter_StatusPending {
            get { return Get("ProPresenter_StatusPending"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_StatusShown value.
        /// </summary>
        public static string ProPresenter_StatusShown {
            get { return Get("ProPresenter_StatusShown"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_StatusRejected value.
        /// </summary>
        public static string ProPresenter_StatusRejected {
            get { return Get("ProPresenter_StatusRejected"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_StatusCleared value.
        /// </summary>
        public static string ProPresenter_StatusCleared {
            get { return Get("ProPresenter_StatusCleared"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_NeedCode value.
        /// </summary>
        public static string ProPresenter_NeedCode {
            get { return Get("ProPresenter_NeedCode"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_NurseryOff value.
        /// </summary>
        public static string ProPresenter_NurseryOff {
            get { return Get("ProPresenter_NurseryOff"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_Unreachable value.
        /// </summary>
        public static string ProPresenter_Unreachable {
            get { return Get("ProPresenter_Unreachable"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_NotAnswering value.
        /// </summary>
        public static string ProPresenter_NotAnswering {
            get { return Get("ProPresenter_NotAnswering"); }
        }

        /// <summary>
        /// Looks up a Strings.Obs_NotAnswering value.
        /// </summary>
        public static string Obs_NotAnswering {
            get { return Get("Obs_NotAnswering"); }
        }

        /// <summary>
        /// Looks up a Strings.FreeShow_NotAnswering value.
        /// </summary>
        public static string FreeShow_NotAnswering {
            get { return Get("FreeShow_NotAnswering"); }
        }

        /// <summary>
        /// Looks up a Strings.OpenLp_NotAnswering value.
        /// </summary>
        public static string OpenLp_NotAnswering {
            get { return Get("OpenLp_NotAnswering"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ShownOk value.
        /// </summary>
        public static string ProPresenter_ShownOk {
            get { return Get("ProPresenter_ShownOk"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_Queued value.
        /// </summary>
        public static string ProPresenter_Queued {
            get { return Get("ProPresenter_Queued"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_SaveAnyway value.
        /// </summary>
        public static string ProPresenter_SaveAnyway {
            get { return Get("ProPresenter_SaveAnyway"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_Saved value.
        /// </summary>
        public static string ProPresenter_Saved {
            get { return Get("ProPresenter_Saved"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_Connected value.
        /// </summary>
        public static string ProPresenter_Connected {
            get { return Get("ProPresenter_Connected"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_NoHost value.
        /// </summary>
        public static string ProPresenter_NoHost {
            get { return Get("ProPresenter_NoHost"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_BadPort value.
        /// </summary>
        public static string ProPresenter_BadPort {
            get { return Get("ProPresenter_BadPort"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_SelectChild value.
        /// </summary>
        public static string ProPresenter_SelectChild {
            get { return Get("ProPresenter_SelectChild"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_CheckInFirst value.
        /// </summary>
        public static string ProPresenter_CheckInFirst {
            get { return Get("ProPresenter_CheckInFirst"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ConfirmShow value.
        /// </summary>
        public static string ProPresenter_ConfirmShow {
            get { return Get("ProPresenter_ConfirmShow"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ConfirmAsk value.
        /// </summary>
        public static string ProPresenter_ConfirmAsk {
            get { return Get("ProPresenter_ConfirmAsk"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ConfirmClear value.
        /// </summary>
        public static string ProPresenter_ConfirmClear {
            get { return Get("ProPresenter_ConfirmClear"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ClearedOk value.
        /// </summary>
        public static string ProPresenter_ClearedOk {
            get { return Get("ProPresenter_ClearedOk"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_RejectedNote value.
        /// </summary>
        public static string ProPresenter_RejectedNote {
            get { return Get("ProPresenter_RejectedNote"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_StatusLine value.
        /// </summary>
        public static string ProPresenter_StatusLine {
            get { return Get("ProPresenter_StatusLine"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_QueueFailed value.
        /// </summary>
        public static string ProPresenter_QueueFailed {
            get { return Get("ProPresenter_QueueFailed"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ShowFailed value.
        /// </summary>
        public static string ProPresenter_ShowFailed {
            get { return Get("ProPresenter_ShowFailed"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ClearFailed value.
        /// </summary>
        public static string ProPresenter_ClearFailed {
            get { return Get("ProPresenter_ClearFailed"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_Caption value.
        /// </summary>
        public static string ProPresenter_Caption {
            get { return Get("ProPresenter_Caption"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_RequestsCaption value.
        /// </summary>
        public static string ProPresenter_RequestsCaption {
            get { return Get("ProPresenter_RequestsCaption"); }
        }

        /// <summary>
        /// Looks up a Strings.LiveStream_LabelPresentationSoftware_Text value.
        /// </summary>
        public static string LiveStream_LabelPresentationSoftware_Text {
            get { return Get("LiveStream_LabelPresentationSoftware_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.LiveStream_ComboBoxPresentationSoftware_ToolTip value.
        /// </summary>
        public static string LiveStream_ComboBoxPresentationSoftware_ToolTip {
            get { return Get("LiveStream_ComboBoxPresentationSoftware_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.LiveStream_PresentationOpenLp value.
        /// </summary>
        public static string LiveStream_PresentationOpenLp {
            get { return Get("LiveStream_PresentationOpenLp"); }
        }

        /// <summary>
        /// Looks up a Strings.LiveStream_PresentationProPresenter value.
        /// </summary>
        public static string LiveStream_PresentationProPresenter {
            get { return Get("LiveStream_PresentationProPresenter"); }
        }

        /// <summary>
        /// Looks up a Strings.LiveStream_PresentationFreeShow value.
        /// </summary>
        public static string LiveStream_PresentationFreeShow {
            get { return Get("LiveStream_PresentationFreeShow"); }
        }

        /// <summary>
        /// Looks up a Strings.LiveStream_PresentationNone value.
        /// </summary>
        public static string LiveStream_PresentationNone {
            get { return Get("LiveStream_PresentationNone"); }
        }

        /// <summary>
        /// Looks up a Strings.LiveStream_PresentationOffNote value.
        /// </summary>
        public static string LiveStream_PresentationOffNote {
            get { return Get("LiveStream_PresentationOffNote"); }
        }

        /// <summary>
        /// Looks up a Strings.LiveStream_PresentationOpenLpNote value.
        /// </summary>
        public static string LiveStream_PresentationOpenLpNote {
            get { return Get("LiveStream_PresentationOpenLpNote"); }
        }

        /// <summary>
        /// Looks up a Strings.LiveStream_PresentationProPresenterNote value.
        /// </summary>
        public static string LiveStream_PresentationProPresenterNote {
            get { return Get("LiveStream_PresentationProPresenterNote"); }
        }

        /// <summary>
        /// Looks up a Strings.LiveStream_PresentationFreeShowNote value.
        /// </summary>
        public static string LiveStream_PresentationFreeShowNote {
            get { return Get("LiveStream_PresentationFreeShowNote"); }
        }

        /// <summary>
        /// Looks up a Strings.LiveStream_PresentationFreeShowScenesNote value.
        /// </summary>
        public static string LiveStream_PresentationFreeShowScenesNote {
            get { return Get("LiveStream_PresentationFreeShowScenesNote"); }
        }

        /// <summary>
        /// Looks up a Strings.LiveStream_ObsNotRunning value.
        /// </summary>
        public static string LiveStream_ObsNotRunning {
            get { return Get("LiveStream_ObsNotRunning"); }
        }

        /// <summary>
        /// Looks up a Strings.LiveStream_ObsWebSocketOff value.
        /// </summary>
        public static string LiveStream_ObsWebSocketOff {
            get { return Get("LiveStream_ObsWebSocketOff"); }
        }

        /// <summary>
        /// Looks up a Strings.LiveStream_ObsPasswordMismatch value.
        /// </summary>
        public static string LiveStream_ObsPasswordMismatch {
            get { return Get("LiveStream_ObsPasswordMismatch"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenter_ChooseProPresenter value.
        /// </summary>
        public static string ProPresenter_ChooseProPresenter {
            get { return Get("ProPresenter_ChooseProPresenter"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_Form_Text value.
        /// </summary>
        public static string ProPresenterSetup_Form_Text {
            get { return Get("ProPresenterSetup_Form_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_LabelBrand_Text value.
        /// </summary>
        public static string ProPresenterSetup_LabelBrand_Text {
            get { return Get("ProPresenterSetup_LabelBrand_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_LabelPageTitle_Text value.
        /// </summary>
        public static string ProPresenterSetup_LabelPageTitle_Text {
            get { return Get("ProPresenterSetup_LabelPageTitle_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_TabPageConnection_Text value.
        /// </summary>
        public static string ProPresenterSetup_TabPageConnection_Text {
            get { return Get("ProPresenterSetup_TabPageConnection_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_TabPageConnection_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_TabPageConnection_ToolTip {
            get { return Get("ProPresenterSetup_TabPageConnection_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_TabPageObsScenes_Text value.
        /// </summary>
        public static string ProPresenterSetup_TabPageObsScenes_Text {
            get { return Get("ProPresenterSetup_TabPageObsScenes_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_TabPageObsScenes_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_TabPageObsScenes_ToolTip {
            get { return Get("ProPresenterSetup_TabPageObsScenes_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_LabelConnectionHelp_Text value.
        /// </summary>
        public static string ProPresenterSetup_LabelConnectionHelp_Text {
            get { return Get("ProPresenterSetup_LabelConnectionHelp_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_LabelProPresenterHost_Text value.
        /// </summary>
        public static string ProPresenterSetup_LabelProPresenterHost_Text {
            get { return Get("ProPresenterSetup_LabelProPresenterHost_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_TextBoxProPresenterHost_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_TextBoxProPresenterHost_ToolTip {
            get { return Get("ProPresenterSetup_TextBoxProPresenterHost_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_LabelProPresenterPort_Text value.
        /// </summary>
        public static string ProPresenterSetup_LabelProPresenterPort_Text {
            get { return Get("ProPresenterSetup_LabelProPresenterPort_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_NumericProPresenterPort_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_NumericProPresenterPort_ToolTip {
            get { return Get("ProPresenterSetup_NumericProPresenterPort_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ButtonTestProPresenter_Text value.
        /// </summary>
        public static string ProPresenterSetup_ButtonTestProPresenter_Text {
            get { return Get("ProPresenterSetup_ButtonTestProPresenter_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ButtonTestProPresenter_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_ButtonTestProPresenter_ToolTip {
            get { return Get("ProPresenterSetup_ButtonTestProPresenter_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_LabelObsHelp_Text value.
        /// </summary>
        public static string ProPresenterSetup_LabelObsHelp_Text {
            get { return Get("ProPresenterSetup_LabelObsHelp_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_LabelObsHost_Text value.
        /// </summary>
        public static string ProPresenterSetup_LabelObsHost_Text {
            get { return Get("ProPresenterSetup_LabelObsHost_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_TextBoxObsHost_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_TextBoxObsHost_ToolTip {
            get { return Get("ProPresenterSetup_TextBoxObsHost_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_LabelObsPort_Text value.
        /// </summary>
        public static string ProPresenterSetup_LabelObsPort_Text {
            get { return Get("ProPresenterSetup_LabelObsPort_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_NumericObsPort_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_NumericObsPort_ToolTip {
            get { return Get("ProPresenterSetup_NumericObsPort_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_LabelObsPassword_Text value.
        /// </summary>
        public static string ProPresenterSetup_LabelObsPassword_Text {
            get { return Get("ProPresenterSetup_LabelObsPassword_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_TextBoxObsPassword_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_TextBoxObsPassword_ToolTip {
            get { return Get("ProPresenterSetup_TextBoxObsPassword_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ButtonShowObsPassword_AccessibleName value.
        /// </summary>
        public static string ProPresenterSetup_ButtonShowObsPassword_AccessibleName {
            get { return Get("ProPresenterSetup_ButtonShowObsPassword_AccessibleName"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ButtonShowObsPassword_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_ButtonShowObsPassword_ToolTip {
            get { return Get("ProPresenterSetup_ButtonShowObsPassword_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ButtonTestObs_Text value.
        /// </summary>
        public static string ProPresenterSetup_ButtonTestObs_Text {
            get { return Get("ProPresenterSetup_ButtonTestObs_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ButtonTestObs_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_ButtonTestObs_ToolTip {
            get { return Get("ProPresenterSetup_ButtonTestObs_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_CheckAutoSwitch_Text value.
        /// </summary>
        public static string ProPresenterSetup_CheckAutoSwitch_Text {
            get { return Get("ProPresenterSetup_CheckAutoSwitch_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_CheckAutoSwitch_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_CheckAutoSwitch_ToolTip {
            get { return Get("ProPresenterSetup_CheckAutoSwitch_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_LabelPauseHint_Text value.
        /// </summary>
        public static string ProPresenterSetup_LabelPauseHint_Text {
            get { return Get("ProPresenterSetup_LabelPauseHint_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_LabelDefaultScene_Text value.
        /// </summary>
        public static string ProPresenterSetup_LabelDefaultScene_Text {
            get { return Get("ProPresenterSetup_LabelDefaultScene_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ComboDefaultScene_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_ComboDefaultScene_ToolTip {
            get { return Get("ProPresenterSetup_ComboDefaultScene_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_LabelClearedScene_Text value.
        /// </summary>
        public static string ProPresenterSetup_LabelClearedScene_Text {
            get { return Get("ProPresenterSetup_LabelClearedScene_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ComboClearedScene_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_ComboClearedScene_ToolTip {
            get { return Get("ProPresenterSetup_ComboClearedScene_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_LabelRules_Text value.
        /// </summary>
        public static string ProPresenterSetup_LabelRules_Text {
            get { return Get("ProPresenterSetup_LabelRules_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_LabelRulesHelp_Text value.
        /// </summary>
        public static string ProPresenterSetup_LabelRulesHelp_Text {
            get { return Get("ProPresenterSetup_LabelRulesHelp_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ButtonAddRule_Text value.
        /// </summary>
        public static string ProPresenterSetup_ButtonAddRule_Text {
            get { return Get("ProPresenterSetup_ButtonAddRule_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ButtonAddRule_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_ButtonAddRule_ToolTip {
            get { return Get("ProPresenterSetup_ButtonAddRule_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ButtonRemoveRule_Text value.
        /// </summary>
        public static string ProPresenterSetup_ButtonRemoveRule_Text {
            get { return Get("ProPresenterSetup_ButtonRemoveRule_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ButtonRemoveRule_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_ButtonRemoveRule_ToolTip {
            get { return Get("ProPresenterSetup_ButtonRemoveRule_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ButtonMoveUp_Text value.
        /// </summary>
        public static string ProPresenterSetup_ButtonMoveUp_Text {
            get { return Get("ProPresenterSetup_ButtonMoveUp_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ButtonMoveUp_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_ButtonMoveUp_ToolTip {
            get { return Get("ProPresenterSetup_ButtonMoveUp_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ButtonMoveDown_Text value.
        /// </summary>
        public static string ProPresenterSetup_ButtonMoveDown_Text {
            get { return Get("ProPresenterSetup_ButtonMoveDown_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ButtonMoveDown_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_ButtonMoveDown_ToolTip {
            get { return Get("ProPresenterSetup_ButtonMoveDown_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ButtonRefreshScenes_Text value.
        /// </summary>
        public static string ProPresenterSetup_ButtonRefreshScenes_Text {
            get { return Get("ProPresenterSetup_ButtonRefreshScenes_Text"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ButtonRefreshScenes_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_ButtonRefreshScenes_ToolTip {
            get { return Get("ProPresenterSetup_ButtonRefreshScenes_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_GridRules_ToolTip value.
        /// </summary>
        public static string ProPresenterSetup_GridRules_ToolTip {
            get { return Get("ProPresenterSetup_GridRules_ToolTip"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ColumnMatch value.
        /// </summary>
        public static string ProPresenterSetup_ColumnMatch {
            get { return Get("ProPresenterSetup_ColumnMatch"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ColumnText value.
        /// </summary>
        public static string ProPresenterSetup_ColumnText {
            get { return Get("ProPresenterSetup_ColumnText"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_ColumnScene value.
        /// </summary>
        public static string ProPresenterSetup_ColumnScene {
            get { return Get("ProPresenterSetup_ColumnScene"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_MatchPresentation value.
        /// </summary>
        public static string ProPresenterSetup_MatchPresentation {
            get { return Get("ProPresenterSetup_MatchPresentation"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_MatchPlaylist value.
        /// </summary>
        public static string ProPresenterSetup_MatchPlaylist {
            get { return Get("ProPresenterSetup_MatchPlaylist"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_MatchSlideText value.
        /// </summary>
        public static string ProPresenterSetup_MatchSlideText {
            get { return Get("ProPresenterSetup_MatchSlideText"); }
        }

        /// <summary>
        /// Looks up a Strings.ProPresenterSetup_MatchGroup value.
        /// </summary>
        public static string ProPresenterSetup_MatchGroup {
            get { return Get("ProPresenterSetup_MatchGroup"); }
        }
    }
}
