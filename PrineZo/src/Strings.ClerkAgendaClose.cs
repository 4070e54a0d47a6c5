namespace PrineZo {
    public static partial class Strings {
        
        private static readonly global::System.Resources.ResourceManager ResourceManager = new global::System.Resources.ResourceManager("PrineZo.Resources.Strings", typeof(Strings).Assembly);

        public static string ClerkAgenda_TabSettings_ToolTip {
            get {
                return Get("ClerkAgenda_TabSettings_ToolTip");
            }
        }

        public static string ClerkAgenda_SettingsIntro {
            get {
                return Get("ClerkAgenda_SettingsIntro");
            }
        }

        public static string ClerkAgenda_LabelTemplate_Text {
            get {
                return Get("ClerkAgenda_LabelTemplate_Text");
            }
        }

        public static string ClerkAgenda_ComboTemplate_ToolTip {
            get {
                return Get("ClerkAgenda_ComboTemplate_ToolTip");
            }
        }

        public static string ClerkAgenda_LabelAssign_Text {
            get {
                return Get("ClerkAgenda_LabelAssign_Text");
            }
        }

        public static string ClerkAgenda_ComboKind_ToolTip {
            get {
                return Get("ClerkAgenda_ComboKind_ToolTip");
            }
        }

        public static string ClerkAgenda_LabelCopy_Text {
            get {
                return Get("ClerkAgenda_LabelCopy_Text");
            }
        }

        public static string ClerkAgenda_TextTemplateName_ToolTip {
            get {
                return Get("ClerkAgenda_TextTemplateName_ToolTip");
            }
        }

        public static string ClerkAgenda_ButtonCopy_Text {
            get {
                return Get("ClerkAgenda_ButtonCopy_Text");
            }
        }

        public static string ClerkAgenda_ButtonCopy_ToolTip {
            get {
                return Get("ClerkAgenda_ButtonCopy_ToolTip");
            }
        }

        public static string ClerkAgenda_ListTemplate_ToolTip {
            get {
                return Get("ClerkAgenda_ListTemplate_ToolTip");
            }
        }

        public static string ClerkAgenda_LabelSection_Text {
            get {
                return Get("ClerkAgenda_LabelSection_Text");
            }
        }

        public static string ClerkAgenda_ComboSection_ToolTip {
            get {
                return Get("ClerkAgenda_ComboSection_ToolTip");
            }
        }

        public static string ClerkAgenda_LabelStanding_Text {
            get {
                return Get("ClerkAgenda_LabelStanding_Text");
            }
        }

        public static string ClerkAgenda_ComboStanding_ToolTip {
            get {
                return Get("ClerkAgenda_ComboStanding_ToolTip");
            }
        }

        public static string ClerkAgenda_CheckAlways_Text {
            get {
                return Get("ClerkAgenda_CheckAlways_Text");
            }
        }

        public static string ClerkAgenda_CheckAlways_ToolTip {
            get {
                return Get("ClerkAgenda_CheckAlways_ToolTip");
            }
        }

        public static string ClerkAgenda_LabelCustom_Text {
            get {
                return Get("ClerkAgenda_LabelCustom_Text");
            }
        }

        public static string ClerkAgenda_TextCustom_ToolTip {
            get {
                return Get("ClerkAgenda_TextCustom_ToolTip");
            }
        }

        public static string ClerkAgenda_ButtonSaveItem_Text {
            get {
                return Get("ClerkAgenda_ButtonSaveItem_Text");
            }
        }

        public static string ClerkAgenda_ButtonSaveItem_ToolTip {
            get {
                return Get("ClerkAgenda_ButtonSaveItem_ToolTip");
            }
        }

        public static string ClerkAgenda_LabelSteps_Text {
            get {
                return Get("ClerkAgenda_LabelSteps_Text");
            }
        }

        public static string ClerkAgenda_CheckStepMinutes_ToolTip {
            get {
                return Get("ClerkAgenda_CheckStepMinutes_ToolTip");
            }
        }

        public static string ClerkAgenda_CheckStepAgenda_ToolTip {
            get {
                return Get("ClerkAgenda_CheckStepAgenda_ToolTip");
            }
        }

        public static string ClerkAgenda_CheckStepReports_ToolTip {
            get {
                return Get("ClerkAgenda_CheckStepReports_ToolTip");
            }
        }

        public static string ClerkAgenda_CheckStepSignIn_ToolTip {
            get {
                return Get("ClerkAgenda_CheckStepSignIn_ToolTip");
            }
        }

        public static string ClerkAgenda_CheckStepNotice_ToolTip {
            get {
                return Get("ClerkAgenda_CheckStepNotice_ToolTip");
            }
        }

        public static string ClerkAgenda_CheckStepQuorum_ToolTip {
            get {
                return Get("ClerkAgenda_CheckStepQuorum_ToolTip");
            }
        }

        public static string ClerkAgenda_LabelNotice_Text {
            get {
                return Get("ClerkAgenda_LabelNotice_Text");
            }
        }

        public static string ClerkAgenda_NumericNotice_ToolTip {
            get {
                return Get("ClerkAgenda_NumericNotice_ToolTip");
            }
        }

        public static string ClerkAgenda_LabelVoteDefault_Text {
            get {
                return Get("ClerkAgenda_LabelVoteDefault_Text");
            }
        }

        public static string ClerkAgenda_ComboVoteDefault_ToolTip {
            get {
                return Get("ClerkAgenda_ComboVoteDefault_ToolTip");
            }
        }

        public static string ClerkAgenda_ButtonSaveAgenda_Text {
            get {
                return Get("ClerkAgenda_ButtonSaveAgenda_Text");
            }
        }

        public static string ClerkAgenda_ButtonSaveAgenda_ToolTip {
            get {
                return Get("ClerkAgenda_ButtonSaveAgenda_ToolTip");
            }
        }

        public static string ClerkAgenda_ItemCall {
            get {
                return Get("ClerkAgenda_ItemCall");
            }
        }

        public static string ClerkAgenda_ItemPrayer {
            get {
                return Get("ClerkAgenda_ItemPrayer");
            }
        }

        public static string ClerkAgenda_ItemMinutes {
            get {
                return Get("ClerkAgenda_ItemMinutes");
            }
        }

        public static string ClerkAgenda_ItemOfficers {
            get {
                return Get("ClerkAgenda_ItemOfficers");
            }
        }

        public static string ClerkAgenda_ItemSpecialReports {
            get {
                return Get("ClerkAgenda_ItemSpecialReports");
            }
        }

        public static string ClerkAgenda_ItemSpecialOrders {
            get {
                return Get("ClerkAgenda_ItemSpecialOrders");
            }
        }

        public static string ClerkAgenda_ItemUnfinished {
            get {
                return Get("ClerkAgenda_ItemUnfinished");
            }
        }

        public static string ClerkAgenda_ItemNewBusiness {
            get {
                return Get("ClerkAgenda_ItemNewBusiness");
            }
        }

        public static string ClerkAgenda_ItemAnnouncements {
            get {
                return Get("ClerkAgenda_ItemAnnouncements");
            }
        }

        public static string ClerkAgenda_ItemAdjourn {
            get {
                return Get("ClerkAgenda_ItemAdjourn");
            }
        }

        public static string ClerkAgenda_Financial {
            get {
                return Get("ClerkAgenda_Financial");
            }
        }

        public static string ClerkAgenda_NewMembers {
            get {
                return Get("ClerkAgenda_NewMembers");
            }
        }

        public static string ClerkAgenda_None {
            get {
                return Get("ClerkAgenda_None");
            }
        }

        public static string ClerkAgenda_Page {
            get {
                return Get("ClerkAgenda_Page");
            }
        }

        public static string ClerkAgenda_TemplateRoberts {
            get {
                return Get("ClerkAgenda_TemplateRoberts");
            }
        }

        public static string ClerkAgenda_AuthorityRoberts {
            get {
                return Get("ClerkAgenda_AuthorityRoberts");
            }
        }

        public static string ClerkAgenda_AuthorityCustom {
            get {
                return Get("ClerkAgenda_AuthorityCustom");
            }
        }

        public static string ClerkAgenda_StandingNone {
            get {
                return Get("ClerkAgenda_StandingNone");
            }
        }

        public static string ClerkAgenda_StandingMinutes {
            get {
                return Get("ClerkAgenda_StandingMinutes");
            }
        }

        public static string ClerkAgenda_StandingFinancial {
            get {
                return Get("ClerkAgenda_StandingFinancial");
            }
        }

        public static string ClerkAgenda_MethodHands {
            get {
                return Get("ClerkAgenda_MethodHands");
            }
        }

        public static string ClerkAgenda_MethodVoice {
            get {
                return Get("ClerkAgenda_MethodVoice");
            }
        }

        public static string ClerkAgenda_MethodStanding {
            get {
                return Get("ClerkAgenda_MethodStanding");
            }
        }

        public static string ClerkAgenda_MethodBallot {
            get {
                return Get("ClerkAgenda_MethodBallot");
            }
        }

        public static string ClerkAgenda_ResultPending {
            get {
                return Get("ClerkAgenda_ResultPending");
            }
        }

        public static string ClerkAgenda_ResultCarried {
            get {
                return Get("ClerkAgenda_ResultCarried");
            }
        }

        public static string ClerkAgenda_ResultFailed {
            get {
                return Get("ClerkAgenda_ResultFailed");
            }
        }

        public static string ClerkAgenda_ResultTabled {
            get {
                return Get("ClerkAgenda_ResultTabled");
            }
        }

        public static string ClerkAgenda_ResultPostponed {
            get {
                return Get("ClerkAgenda_ResultPostponed");
            }
        }

        public static string ClerkAgenda_ResultReferred {
            get {
                return Get("ClerkAgenda_ResultReferred");
            }
        }

        public static string ClerkAgenda_ResultWithdrawn {
            get {
                return Get("ClerkAgenda_ResultWithdrawn");
            }
        }

        public static string ClerkAgenda_ResultNoSecond {
            get {
                return Get("ClerkAgenda_ResultNoSecond");
            }
        }

        public static string ClerkAgenda_RemoveAsk {
            get {
                return Get("ClerkAgenda_RemoveAsk");
            }
        }

        public static string ClerkAgenda_NeedItem {
            get {
                return Get("ClerkAgenda_NeedItem");
            }
        }

        public static string ClerkAgenda_NeedMotion {
            get {
                return Get("ClerkAgenda_NeedMotion");
            }
        }

        public static string ClerkAgenda_QuorumNotMet {
            get {
                return Get("ClerkAgenda_QuorumNotMet");
            }
        }

        public static string ClerkAgenda_CountsHigh {
            get {
                return Get("ClerkAgenda_CountsHigh");
            }
        }

        public static string ClerkAgenda_NoMinutes {
            get {
                return Get("ClerkAgenda_NoMinutes");
            }
        }

        public static string ClerkAgenda_MailLater {
            get {
                return Get("ClerkAgenda_MailLater");
            }
        }

        public static string ClerkAgenda_FileReady {
            get {
                return Get("ClerkAgenda_FileReady");
            }
        }

        public static string ClerkAgenda_NeedFile {
            get {
                return Get("ClerkAgenda_NeedFile");
            }
        }

        public static string ClerkAgenda_FileUsed {
            get {
                return Get("ClerkAgenda_FileUsed");
            }
        }

        public static string ClerkAgenda_SignInLater {
            get {
                return Get("ClerkAgenda_SignInLater");
            }
        }

        public static string ClerkAgenda_QuorumLine {
            get {
                return Get("ClerkAgenda_QuorumLine");
            }
        }

        public static string ClerkAgenda_PacketSkipped {
            get {
                return Get("ClerkAgenda_PacketSkipped");
            }
        }

        public static string ClerkAgenda_CalendarFound {
            get {
                return Get("ClerkAgenda_CalendarFound");
            }
        }

        public static string ClerkAgenda_CalendarMismatch {
            get {
                return Get("ClerkAgenda_CalendarMismatch");
            }
        }

        public static string ClerkAgenda_CalendarUnread {
            get {
                return Get("ClerkAgenda_CalendarUnread");
            }
        }

        public static string ClerkAgenda_CalendarMissing {
            get {
                return Get("ClerkAgenda_CalendarMissing");
            }
        }

        public static string ClerkAgenda_ChecklistMinutes {
            get {
                return Get("ClerkAgenda_ChecklistMinutes");
            }
        }

        public static string ClerkAgenda_ChecklistCalendar {
            get {
                return Get("ClerkAgenda_ChecklistCalendar");
            }
        }

        public static string ClerkAgenda_SourceUnfinished {
            get {
                return Get("ClerkAgenda_SourceUnfinished");
            }
        }

        public static string ClerkAgenda_SourceMembers {
            get {
                return Get("ClerkAgenda_SourceMembers");
            }
        }

        public static string ClerkAgenda_SourceAdded {
            get {
                return Get("ClerkAgenda_SourceAdded");
            }
        }

        public static string ClerkAgenda_SourceStanding {
            get {
                return Get("ClerkAgenda_SourceStanding");
            }
        }

        public static string ClerkAgenda_SourceStandard {
            get {
                return Get("ClerkAgenda_SourceStandard");
            }
        }

        public static string ClerkAgenda_QuorumMet {
            get {
                return Get("ClerkAgenda_QuorumMet");
            }
        }

        public static string ClerkAgenda_QuorumUnconfirmed {
            get {
                return Get("ClerkAgenda_QuorumUnconfirmed");
            }
        }

        public static string ClerkAgenda_AlwaysStays {
            get {
                return Get("ClerkAgenda_AlwaysStays");
            }
        }

        public static string ClerkAgenda_NeedName {
            get {
                return Get("ClerkAgenda_NeedName");
            }
        }

        public static string ClerkAgenda_Copied {
            get {
                return Get("ClerkAgenda_Copied");
            }
        }

        public static string ClerkAgenda_ItemSaved {
            get {
                return Get("ClerkAgenda_ItemSaved");
            }
        }

        public static string ClerkAgenda_SettingsSaved {
            get {
                return Get("ClerkAgenda_SettingsSaved");
            }
        }

        public static string ClerkAgenda_SettingsAdd_Text {
            get {
                return Get("ClerkAgenda_SettingsAdd_Text");
            }
        }

        public static string ClerkAgenda_SettingsAdd_ToolTip {
            get {
                return Get("ClerkAgenda_SettingsAdd_ToolTip");
            }
        }

        public static string ClerkAgenda_SettingsRemove_Text {
            get {
                return Get("ClerkAgenda_SettingsRemove_Text");
            }
        }

        public static string ClerkAgenda_SettingsRemove_ToolTip {
            get {
                return Get("ClerkAgenda_SettingsRemove_ToolTip");
            }
        }

        public static string ClerkAgenda_SettingsUp_ToolTip {
            get {
                return Get("ClerkAgenda_SettingsUp_ToolTip");
            }
        }

        public static string ClerkAgenda_SettingsDown_ToolTip {
            get {
                return Get("ClerkAgenda_SettingsDown_ToolTip");
            }
        }

        public static string ClerkClose_Tab_Text {
            get {
                return Get("ClerkClose_Tab_Text");
            }
        }

        public static string ClerkClose_Tab_ToolTip {
            get {
                return Get("ClerkClose_Tab_ToolTip");
            }
        }

        public static string ClerkClose_ButtonImport_ToolTip {
            get {
                return Get("ClerkClose_ButtonImport_ToolTip");
            }
        }

        public static string ClerkClose_ButtonChoose_ToolTip {
            get {
                return Get("ClerkClose_ButtonChoose_ToolTip");
            }
        }

        public static string ClerkClose_ButtonCopy_Text {
            get {
                return Get("ClerkClose_ButtonCopy_Text");
            }
        }

        public static string ClerkClose_ButtonCopy_ToolTip {
            get {
                return Get("ClerkClose_ButtonCopy_ToolTip");
            }
        }

        public static string ClerkClose_ButtonConfirm_Text {
            get {
                return Get("ClerkClose_ButtonConfirm_Text");
            }
        }

        public static string ClerkClose_ButtonConfirm_ToolTip {
            get {
                return Get("ClerkClose_ButtonConfirm_ToolTip");
            }
        }

        public static string ClerkClose_ButtonRemove_Text {
            get {
                return Get("ClerkClose_ButtonRemove_Text");
            }
        }

        public static string ClerkClose_ButtonRemove_ToolTip {
            get {
                return Get("ClerkClose_ButtonRemove_ToolTip");
            }
        }

        public static string ClerkClose_ButtonCorrect_Text {
            get {
                return Get("ClerkClose_ButtonCorrect_Text");
            }
        }

        public static string ClerkClose_ButtonCorrect_ToolTip {
            get {
                return Get("ClerkClose_ButtonCorrect_ToolTip");
            }
        }

        public static string ClerkClose_ButtonInformation_Text {
            get {
                return Get("ClerkClose_ButtonInformation_Text");
            }
        }

        public static string ClerkClose_ButtonInformation_ToolTip {
            get {
                return Get("ClerkClose_ButtonInformation_ToolTip");
            }
        }

        public static string ClerkClose_ButtonNoAction_Text {
            get {
                return Get("ClerkClose_ButtonNoAction_Text");
            }
        }

        public static string ClerkClose_ButtonNoAction_ToolTip {
            get {
                return Get("ClerkClose_ButtonNoAction_ToolTip");
            }
        }

        public static string ClerkClose_ButtonDraft_Text {
            get {
                return Get("ClerkClose_ButtonDraft_Text");
            }
        }

        public static string ClerkClose_ButtonDraft_ToolTip {
            get {
                return Get("ClerkClose_ButtonDraft_ToolTip");
            }
        }

        public static string ClerkClose_ButtonClose_Text {
            get {
                return Get("ClerkClose_ButtonClose_Text");
            }
        }

        public static string ClerkClose_ButtonClose_ToolTip {
            get {
                return Get("ClerkClose_ButtonClose_ToolTip");
            }
        }

        public static string ClerkClose_ButtonFiled_Text {
            get {
                return Get("ClerkClose_ButtonFiled_Text");
            }
        }

        public static string ClerkClose_ButtonFiled_ToolTip {
            get {
                return Get("ClerkClose_ButtonFiled_ToolTip");
            }
        }

        public static string ClerkClose_List_ToolTip {
            get {
                return Get("ClerkClose_List_ToolTip");
            }
        }

        public static string ClerkClose_ComboItem_ToolTip {
            get {
                return Get("ClerkClose_ComboItem_ToolTip");
            }
        }

        public static string ClerkClose_LabelReader_Text {
            get {
                return Get("ClerkClose_LabelReader_Text");
            }
        }

        public static string ClerkClose_ComboReader_ToolTip {
            get {
                return Get("ClerkClose_ComboReader_ToolTip");
            }
        }

        public static string ClerkClose_ReaderRules {
            get {
                return Get("ClerkClose_ReaderRules");
            }
        }

        public static string ClerkClose_ReaderLocal {
            get {
                return Get("ClerkClose_ReaderLocal");
            }
        }

        public static string ClerkClose_ReaderOnline {
            get {
                return Get("ClerkClose_ReaderOnline");
            }
        }

        public static string ClerkClose_ReaderNote {
            get {
                return Get("ClerkClose_ReaderNote");
            }
        }

        public static string ClerkClose_AttendanceMet {
            get {
                return Get("ClerkClose_AttendanceMet");
            }
        }

        public static string ClerkClose_AttendanceShort {
            get {
                return Get("ClerkClose_AttendanceShort");
            }
        }

        public static string ClerkClose_AttendanceUnconfirmed {
            get {
                return Get("ClerkClose_AttendanceUnconfirmed");
            }
        }

        public static string ClerkClose_Filed {
            get {
                return Get("ClerkClose_Filed");
            }
        }

        public static string ClerkClose_ChooseFiled {
            get {
                return Get("ClerkClose_ChooseFiled");
            }
        }

        public static string ClerkClose_Copied {
            get {
                return Get("ClerkClose_Copied");
            }
        }

        public static string ClerkClose_CopyFailed {
            get {
                return Get("ClerkClose_CopyFailed");
            }
        }

        public static string ClerkClose_NoSuggestion {
            get {
                return Get("ClerkClose_NoSuggestion");
            }
        }

        public static string ClerkClose_Confirmed {
            get {
                return Get("ClerkClose_Confirmed");
            }
        }

        public static string ClerkClose_Removed {
            get {
                return Get("ClerkClose_Removed");
            }
        }

        public static string ClerkClose_Marked {
            get {
                return Get("ClerkClose_Marked");
            }
        }

        public static string ClerkClose_DraftSaved {
            get {
                return Get("ClerkClose_DraftSaved");
            }
        }

        public static string ClerkClose_DraftBlocked {
            get {
                return Get("ClerkClose_DraftBlocked");
            }
        }

        public static string ClerkClose_DraftFailed {
            get {
                return Get("ClerkClose_DraftFailed");
            }
        }

        public static string ClerkClose_DraftNone {
            get {
                return Get("ClerkClose_DraftNone");
            }
        }

        public static string ClerkClose_Closed {
            get {
                return Get("ClerkClose_Closed");
            }
        }

        public static string ClerkClose_UnconfirmedAsk {
            get {
                return Get("ClerkClose_UnconfirmedAsk");
            }
        }

        public static string ClerkClose_ReaderMissing {
            get {
                return Get("ClerkClose_ReaderMissing");
            }
        }

        public static string ClerkClose_MotionsTitle {
            get {
                return Get("ClerkClose_MotionsTitle");
            }
        }

        public static string ClerkClose_MotionsFailed {
            get {
                return Get("ClerkClose_MotionsFailed");
            }
        }

        public static string ClerkClose_Suggestion {
            get {
                return Get("ClerkClose_Suggestion");
            }
        }

        public static string ClerkClose_NoMotion {
            get {
                return Get("ClerkClose_NoMotion");
            }
        }

        public static string ClerkClose_Match {
            get {
                return Get("ClerkClose_Match");
            }
        }

        public static string ClerkClose_NoMatch {
            get {
                return Get("ClerkClose_NoMatch");
            }
        }

        public static string ClerkClose_ApprovedLine {
            get {
                return Get("ClerkClose_ApprovedLine");
            }
        }

        public static string ClerkClose_ApprovedWith {
            get {
                return Get("ClerkClose_ApprovedWith");
            }
        }
    }
}
