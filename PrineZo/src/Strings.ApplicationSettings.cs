/*
 * Exposes a flat set of static, read-only string properties, and each one forwards a fixed key to
 * Get and returns the result. Each key is the property's own name, written out again as a string
 * literal. Most keys begin with ApplicationSettings_, and smaller runs use Visitor_,
 * CloudNotifications_, Update_, UpdateOffer_, UpdateProgress_ and SettingsFile_. Nothing is stored
 * in this class: every read of a property is a new call to Get. A value a caller read earlier
 * therefore stays as it was, while a later read returns whatever Get gives at that moment.
 */
namespace PrineZo
{
	public static partial class Strings
	{
		/// <summary>
		/// The key is a second copy of the property name, and the compiler checks only the property
		/// name. If the two drift apart, the code still compiles and Get is sent the literal
		/// exactly as written. For example, renaming this property to Visitor_NextButton_Text would
		/// still send "Visitor_ButtonTabNext_Text". Keep the name and the literal identical when
		/// editing any line here.
		/// </summary>
		public static string Visitor_ButtonTabNext_Text => Get("Visitor_ButtonTabNext_Text");
		public static string Visitor_ButtonVisitorHelp_AccessibleName => Get("Visitor_ButtonVisitorHelp_AccessibleName");
		public static string Visitor_ButtonVisitorHelp_Text => Get("Visitor_ButtonVisitorHelp_Text");
		/// <summary>
		/// Any key may contain a generic name such as label9, and it is used exactly as written.
		/// Get can only tell these keys apart by that text, so Visitor_label9_Text and the
		/// ApplicationSettings_labelN keys further down are all separate lookups.
		/// </summary>
		public static string Visitor_label9_Text => Get("Visitor_label9_Text");
		/// <summary>
		/// The LabelBrand and LabelPageTitle pair appears again under the ApplicationSettings_,
		/// UpdateOffer_ and UpdateProgress_ prefixes. The prefix is part of the key, so these are
		/// four separate pairs of lookups rather than one shared string.
		/// </summary>
		public static string Visitor_LabelBrand_Text => Get("Visitor_LabelBrand_Text");
		public static string Visitor_LabelPageTitle_Text => Get("Visitor_LabelPageTitle_Text");
		/// <summary>
		/// Form_Text keys exist for the Visitor_, ApplicationSettings_, Update_ and UpdateProgress_
		/// prefixes. A caller that wants text for a given prefix must read the matching property;
		/// nothing here falls back from one prefix to another.
		/// </summary>
		public static string Visitor_Form_Text => Get("Visitor_Form_Text");
		/// <summary>
		/// Here the same control name, ButtonRegisterVisitor, is combined with the suffix ToolTip.
		/// Across this file a suffix such as Text, Title, AccessibleName or ToolTip is copied into
		/// the key unchanged, so each suffix on the same control is its own entry.
		/// </summary>
		public static string Visitor_ButtonRegisterVisitor_ToolTip => Get("Visitor_ButtonRegisterVisitor_ToolTip");
		public static string ApplicationSettings_LabelBrand_Text => Get("ApplicationSettings_LabelBrand_Text");
		public static string ApplicationSettings_LabelLanguage_Text => Get("ApplicationSettings_LabelLanguage_Text");
		public static string ApplicationSettings_LabelPageTitle_Text => Get("ApplicationSettings_LabelPageTitle_Text");
		public static string ApplicationSettings_TabPageChurch_Text => Get("ApplicationSettings_TabPageChurch_Text");
		/// <summary>
		/// This key is spelt GrouBoxMinistryInformation, while later group keys use GroupBox
		/// (Twilio, Brevo, Notifications). Get receives each literal as it stands, so the two
		/// spellings are different keys and cannot be used in place of each other.
		/// </summary>
		public static string ApplicationSettings_GrouBoxMinistryInformation_Title => Get("ApplicationSettings_GrouBoxMinistryInformation_Title");
		public static string ApplicationSettings_label6_Text => Get("ApplicationSettings_label6_Text");
		public static string ApplicationSettings_label2_Text => Get("ApplicationSettings_label2_Text");
		public static string ApplicationSettings_label68_Text => Get("ApplicationSettings_label68_Text");
		public static string ApplicationSettings_label69_Text => Get("ApplicationSettings_label69_Text");
		public static string ApplicationSettings_label70_Text => Get("ApplicationSettings_label70_Text");
		public static string ApplicationSettings_label79_Text => Get("ApplicationSettings_label79_Text");
		public static string ApplicationSettings_label3_Text => Get("ApplicationSettings_label3_Text");
		/// <summary>
		/// This property returns a string only. Whether the church phone is actually shared depends
		/// on code outside this property; the property neither reads nor changes any setting.
		/// </summary>
		public static string ApplicationSettings_CheckBoxShareChurchPhone_Text => Get("ApplicationSettings_CheckBoxShareChurchPhone_Text");
		public static string ApplicationSettings_label4_Text => Get("ApplicationSettings_label4_Text");
		public static string ApplicationSettings_LabelSeniorPastor_Text => Get("ApplicationSettings_LabelSeniorPastor_Text");
		public static string ApplicationSettings_label8_Text => Get("ApplicationSettings_label8_Text");
		public static string ApplicationSettings_LabelMinistryServiceTimes_Text => Get("ApplicationSettings_LabelMinistryServiceTimes_Text");
		public static string ApplicationSettings_LabelMinistryWhatWeBelieveUrl_Text => Get("ApplicationSettings_LabelMinistryWhatWeBelieveUrl_Text");
		public static string ApplicationSettings_LabelMinistryStatementOfFaith_Text => Get("ApplicationSettings_LabelMinistryStatementOfFaith_Text");
		public static string ApplicationSettings_label83_Text => Get("ApplicationSettings_label83_Text");
		public static string ApplicationSettings_label82_Text => Get("ApplicationSettings_label82_Text");
		public static string ApplicationSettings_TabPageAccounts_Text => Get("ApplicationSettings_TabPageAccounts_Text");
		public static string ApplicationSettings_TabPageDatabase_Text => Get("ApplicationSettings_TabPageDatabase_Text");
		public static string ApplicationSettings_groupBox1_Title => Get("ApplicationSettings_groupBox1_Title");
		public static string ApplicationSettings_label12_Text => Get("ApplicationSettings_label12_Text");
		public static string ApplicationSettings_label11_Text => Get("ApplicationSettings_label11_Text");
		public static string ApplicationSettings_label10_Text => Get("ApplicationSettings_label10_Text");
		public static string ApplicationSettings_label5_Text => Get("ApplicationSettings_label5_Text");
		/// <summary>
		/// This is the first of many ButtonShow…_AccessibleName keys. Later ones cover the mailbox
		/// password, notification PIN, Twilio, Brevo, Google Calendar, Mux, YouTube, Facebook,
		/// Vimeo, xAI and OBS. Each one is fetched under its own key, so changing one string does
		/// not touch the others.
		/// </summary>
		public static string ApplicationSettings_ButtonShowDatabasePassword_AccessibleName => Get("ApplicationSettings_ButtonShowDatabasePassword_AccessibleName");
		public static string ApplicationSettings_ButtonHostedBackups_Text => Get("ApplicationSettings_ButtonHostedBackups_Text");
		public static string ApplicationSettings_TabPageWordPress_Text => Get("ApplicationSettings_TabPageWordPress_Text");
		public static string ApplicationSettings_groupBox2_Title => Get("ApplicationSettings_groupBox2_Title");
		public static string ApplicationSettings_CardWebsiteFormPages_Title => Get("ApplicationSettings_CardWebsiteFormPages_Title");
		public static string ApplicationSettings_label15_Text => Get("ApplicationSettings_label15_Text");
		public static string ApplicationSettings_label14_Text => Get("ApplicationSettings_label14_Text");
		public static string ApplicationSettings_ButtonShowWordPressAppPassword_AccessibleName => Get("ApplicationSettings_ButtonShowWordPressAppPassword_AccessibleName");
		public static string ApplicationSettings_TabPageMail_Text => Get("ApplicationSettings_TabPageMail_Text");
		public static string ApplicationSettings_groupBox4_Title => Get("ApplicationSettings_groupBox4_Title");
		public static string ApplicationSettings_label24_Text => Get("ApplicationSettings_label24_Text");
		public static string ApplicationSettings_label23_Text => Get("ApplicationSettings_label23_Text");
		/// <summary>
		/// ButtonSyncFormsMailbox has two keys, an AccessibleName one here and a Text one on the
		/// next line. Neither property is built from the other, so a caller gets the one whose
		/// property it reads.
		/// </summary>
		public static string ApplicationSettings_ButtonSyncFormsMailbox_AccessibleName => Get("ApplicationSettings_ButtonSyncFormsMailbox_AccessibleName");
		public static string ApplicationSettings_ButtonSyncFormsMailbox_Text => Get("ApplicationSettings_ButtonSyncFormsMailbox_Text");
		public static string ApplicationSettings_label77_Text => Get("ApplicationSettings_label77_Text");
		public static string ApplicationSettings_ButtonShowFormsMailboxPassword_AccessibleName => Get("ApplicationSettings_ButtonShowFormsMailboxPassword_AccessibleName");
		public static string ApplicationSettings_label22_Text => Get("ApplicationSettings_label22_Text");
		public static string ApplicationSettings_label21_Text => Get("ApplicationSettings_label21_Text");
		public static string ApplicationSettings_label78_Text => Get("ApplicationSettings_label78_Text");
		/// <summary>
		/// LabelNotificationPin_Text and the ButtonShowNotificationPin key after it are plain
		/// lookups like the rest. No PIN value passes through here, only the strings returned by
		/// Get.
		/// </summary>
		public static string ApplicationSettings_LabelNotificationPin_Text => Get("ApplicationSettings_LabelNotificationPin_Text");
		public static string ApplicationSettings_ButtonShowNotificationPin_AccessibleName => Get("ApplicationSettings_ButtonShowNotificationPin_AccessibleName");
		/// <summary>
		/// The Twilio keys come as four label and button pairs in order: AccountSid, AuthToken,
		/// From, and StudioFlowSid. Note that the From label pairs with a button key named
		/// ButtonShowTwilioFromPhoneNumber, so those two names differ and must each be used exactly
		/// as written.
		/// </summary>
		public static string ApplicationSettings_TabPageTwilio_Text => Get("ApplicationSettings_TabPageTwilio_Text");
		public static string ApplicationSettings_GroupBoxTwilio_Title => Get("ApplicationSettings_GroupBoxTwilio_Title");
		public static string ApplicationSettings_LabelTwilioAccountSid_Text => Get("ApplicationSettings_LabelTwilioAccountSid_Text");
		public static string ApplicationSettings_ButtonShowTwilioAccountSid_AccessibleName => Get("ApplicationSettings_ButtonShowTwilioAccountSid_AccessibleName");
		public static string ApplicationSettings_LabelTwilioAuthToken_Text => Get("ApplicationSettings_LabelTwilioAuthToken_Text");
		public static string ApplicationSettings_ButtonShowTwilioAuthToken_AccessibleName => Get("ApplicationSettings_ButtonShowTwilioAuthToken_AccessibleName");
		public static string ApplicationSettings_LabelTwilioFrom_Text => Get("ApplicationSettings_LabelTwilioFrom_Text");
		public static string ApplicationSettings_ButtonShowTwilioFromPhoneNumber_AccessibleName => Get("ApplicationSettings_ButtonShowTwilioFromPhoneNumber_AccessibleName");
		public static string ApplicationSettings_LabelTwilioStudioFlowSid_Text => Get("ApplicationSettings_LabelTwilioStudioFlowSid_Text");
		public static string ApplicationSettings_ButtonShowTwilioStudioFlowSid_AccessibleName => Get("ApplicationSettings_ButtonShowTwilioStudioFlowSid_AccessibleName");
		public static string ApplicationSettings_TabPageBrevo_Text => Get("ApplicationSettings_TabPageBrevo_Text");
		public static string ApplicationSettings_GroupBoxBrevo_Title => Get("ApplicationSettings_GroupBoxBrevo_Title");
		public static string ApplicationSettings_LabelBrevoApiKey_Text => Get("ApplicationSettings_LabelBrevoApiKey_Text");
		public static string ApplicationSettings_ButtonShowBrevoApiKey_AccessibleName => Get("ApplicationSettings_ButtonShowBrevoApiKey_AccessibleName");
		/// <summary>
		/// The two error-report check box keys follow directly after the Brevo API key entries.
		/// Their position in the file has no effect, because each property stands alone and is
		/// resolved only when read.
		/// </summary>
		public static string ApplicationSettings_CheckBoxEmailErrorReports_Text => Get("ApplicationSettings_CheckBoxEmailErrorReports_Text");
		public static string ApplicationSettings_CheckBoxSendErrorReportsToSupport_Text => Get("ApplicationSettings_CheckBoxSendErrorReportsToSupport_Text");
		public static string ApplicationSettings_TabPageNotifications_Text => Get("ApplicationSettings_TabPageNotifications_Text");
		public static string ApplicationSettings_GroupBoxNotifications_Title => Get("ApplicationSettings_GroupBoxNotifications_Title");
		public static string ApplicationSettings_LabelNotificationPrimary_Text => Get("ApplicationSettings_LabelNotificationPrimary_Text");
		/// <summary>
		/// CheckBoxNotificationPrimary and CheckBoxCloudNotifications have AccessibleName keys but
		/// no Text keys in this file. Their visible wording, if any, comes from the label keys
		/// declared just before each of them.
		/// </summary>
		public static string ApplicationSettings_CheckBoxNotificationPrimary_AccessibleName => Get("ApplicationSettings_CheckBoxNotificationPrimary_AccessibleName");
		public static string ApplicationSettings_LabelNotificationWatcherStatus_Text => Get("ApplicationSettings_LabelNotificationWatcherStatus_Text");
		public static string ApplicationSettings_LabelCloudNotifications_Text => Get("ApplicationSettings_LabelCloudNotifications_Text");
		public static string ApplicationSettings_CheckBoxCloudNotifications_AccessibleName => Get("ApplicationSettings_CheckBoxCloudNotifications_AccessibleName");
		public static string ApplicationSettings_ButtonCheckCloudDatabase_Text => Get("ApplicationSettings_ButtonCheckCloudDatabase_Text");
		/// <summary>
		/// The six CloudNotifications_Status_ keys are On, Off, NeedCheck, Unreachable, NeedKeys
		/// and LastError. They carry no control name and no ApplicationSettings_ prefix, so they
		/// are looked up under a different prefix from their neighbours.
		/// </summary>
		public static string CloudNotifications_Status_On => Get("CloudNotifications_Status_On");
		public static string CloudNotifications_Status_Off => Get("CloudNotifications_Status_Off");
		public static string CloudNotifications_Status_NeedCheck => Get("CloudNotifications_Status_NeedCheck");
		public static string CloudNotifications_Status_Unreachable => Get("CloudNotifications_Status_Unreachable");
		public static string CloudNotifications_Status_NeedKeys => Get("CloudNotifications_Status_NeedKeys");
		/// <summary>
		/// Like every property here, LastError takes no arguments. Any detail to be combined with
		/// this string has to be added by the caller after the read.
		/// </summary>
		public static string CloudNotifications_Status_LastError => Get("CloudNotifications_Status_LastError");
		public static string ApplicationSettings_TabPageGoogle_Text => Get("ApplicationSettings_TabPageGoogle_Text");
		public static string ApplicationSettings_GroupBoxGoogleCalendar_Title => Get("ApplicationSettings_GroupBoxGoogleCalendar_Title");
		public static string ApplicationSettings_LabelGoogleCalendarApiKey_Text => Get("ApplicationSettings_LabelGoogleCalendarApiKey_Text");
		public static string ApplicationSettings_ButtonShowGoogleCalendarApiKey_AccessibleName => Get("ApplicationSettings_ButtonShowGoogleCalendarApiKey_AccessibleName");
		/// <summary>
		/// The Offering key group gives a tab key, a group title, one check box text and a note
		/// label. Their keys mention Grok and Xai, and these names are passed through only as key
		/// text.
		/// </summary>
		public static string ApplicationSettings_TabPageOffering_Text => Get("ApplicationSettings_TabPageOffering_Text");
		public static string ApplicationSettings_GroupBoxGrokAmountOcr_Title => Get("ApplicationSettings_GroupBoxGrokAmountOcr_Title");
		public static string ApplicationSettings_CheckBoxUseGrokVisionForCheckAmounts_Text => Get("ApplicationSettings_CheckBoxUseGrokVisionForCheckAmounts_Text");
		public static string ApplicationSettings_LabelOfferingXaiNote_Text => Get("ApplicationSettings_LabelOfferingXaiNote_Text");
		/// <summary>
		/// The stream service check boxes below (Mux, YouTube, Facebook, Vimeo) each have their own
		/// Text key. The active-service label comes right after them, and each of the four services
		/// then has its own tab key further down.
		/// </summary>
		public static string ApplicationSettings_TabPageStream_Text => Get("ApplicationSettings_TabPageStream_Text");
		public static string ApplicationSettings_LabelStreamServices_Text => Get("ApplicationSettings_LabelStreamServices_Text");
		public static string ApplicationSettings_CheckBoxStreamMux_Text => Get("ApplicationSettings_CheckBoxStreamMux_Text");
		public static string ApplicationSettings_CheckBoxStreamYouTube_Text => Get("ApplicationSettings_CheckBoxStreamYouTube_Text");
		public static string ApplicationSettings_CheckBoxStreamFacebook_Text => Get("ApplicationSettings_CheckBoxStreamFacebook_Text");
		public static string ApplicationSettings_CheckBoxStreamVimeo_Text => Get("ApplicationSettings_CheckBoxStreamVimeo_Text");
		public static string ApplicationSettings_LabelActiveStreamService_Text => Get("ApplicationSettings_LabelActiveStreamService_Text");
		/// <summary>
		/// The Mux keys do not follow the pattern of the three services after them. YouTube,
		/// Facebook and Vimeo each have IngestUrl, StreamKey, a ShowStreamKey button, WatchUrl and
		/// a LinkLabel key. Mux instead has IngestUrl, StreamKey, a ShowStreamKey button,
		/// PlaybackId, and two generic label keys each followed by a show button.
		/// </summary>
		public static string ApplicationSettings_TabPageMuxCom_Text => Get("ApplicationSettings_TabPageMuxCom_Text");
		public static string ApplicationSettings_groupBox5_Title => Get("ApplicationSettings_groupBox5_Title");
		public static string ApplicationSettings_LabelMuxIngestUrl_Text => Get("ApplicationSettings_LabelMuxIngestUrl_Text");
		public static string ApplicationSettings_LabelMuxStreamKey_Text => Get("ApplicationSettings_LabelMuxStreamKey_Text");
		public static string ApplicationSettings_ButtonShowMuxStreamKey_AccessibleName => Get("ApplicationSettings_ButtonShowMuxStreamKey_AccessibleName");
		public static string ApplicationSettings_LabelMuxPlaybackId_Text => Get("ApplicationSettings_LabelMuxPlaybackId_Text");
		/// <summary>
		/// label31 is declared just before ButtonShowMuxTokenID, and label30 just before
		/// ButtonShowMuxSecretKey. That pairing exists only in the order of declaration; the keys
		/// themselves do not link a label to a button.
		/// </summary>
		public static string ApplicationSettings_label31_Text => Get("ApplicationSettings_label31_Text");
		public static string ApplicationSettings_ButtonShowMuxTokenID_AccessibleName => Get("ApplicationSettings_ButtonShowMuxTokenID_AccessibleName");
		public static string ApplicationSettings_label30_Text => Get("ApplicationSettings_label30_Text");
		public static string ApplicationSettings_ButtonShowMuxSecretKey_AccessibleName => Get("ApplicationSettings_ButtonShowMuxSecretKey_AccessibleName");
		public static string ApplicationSettings_TabPageYouTube_Text => Get("ApplicationSettings_TabPageYouTube_Text");
		public static string ApplicationSettings_LabelYouTubeIngestUrl_Text => Get("ApplicationSettings_LabelYouTubeIngestUrl_Text");
		public static string ApplicationSettings_LabelYouTubeStreamKey_Text => Get("ApplicationSettings_LabelYouTubeStreamKey_Text");
		public static string ApplicationSettings_ButtonShowYouTubeStreamKey_AccessibleName => Get("ApplicationSettings_ButtonShowYouTubeStreamKey_AccessibleName");
		public static string ApplicationSettings_LabelYouTubeWatchUrl_Text => Get("ApplicationSettings_LabelYouTubeWatchUrl_Text");
		/// <summary>
		/// LinkLabelYouTube_Text, and the matching Facebook and Vimeo keys, only return a string.
		/// Any link target or click handling lives elsewhere and is not driven by these properties.
		/// </summary>
		public static string ApplicationSettings_LinkLabelYouTube_Text => Get("ApplicationSettings_LinkLabelYouTube_Text");
		public static string ApplicationSettings_TabPageFacebook_Text => Get("ApplicationSettings_TabPageFacebook_Text");
		public static string ApplicationSettings_LabelFacebookIngestUrl_Text => Get("ApplicationSettings_LabelFacebookIngestUrl_Text");
		public static string ApplicationSettings_LabelFacebookStreamKey_Text => Get("ApplicationSettings_LabelFacebookStreamKey_Text");
		public static string ApplicationSettings_ButtonShowFacebookStreamKey_AccessibleName => Get("ApplicationSettings_ButtonShowFacebookStreamKey_AccessibleName");
		public static string ApplicationSettings_LabelFacebookWatchUrl_Text => Get("ApplicationSettings_LabelFacebookWatchUrl_Text");
		public static string ApplicationSettings_LinkLabelFacebook_Text => Get("ApplicationSettings_LinkLabelFacebook_Text");
		public static string ApplicationSettings_TabPageVimeo_Text => Get("ApplicationSettings_TabPageVimeo_Text");
		public static string ApplicationSettings_LabelVimeoIngestUrl_Text => Get("ApplicationSettings_LabelVimeoIngestUrl_Text");
		public static string ApplicationSettings_LabelVimeoStreamKey_Text => Get("ApplicationSettings_LabelVimeoStreamKey_Text");
		public static string ApplicationSettings_ButtonShowVimeoStreamKey_AccessibleName => Get("ApplicationSettings_ButtonShowVimeoStreamKey_AccessibleName");
		public static string ApplicationSettings_LabelVimeoWatchUrl_Text => Get("ApplicationSettings_LabelVimeoWatchUrl_Text");
		public static string ApplicationSettings_LinkLabelVimeo_Text => Get("ApplicationSettings_LinkLabelVimeo_Text");
		/// <summary>
		/// LabelVimeoHelp_Text is the only help label among the four stream services. A caller
		/// asking for the same kind of text for Mux, YouTube or Facebook has no property in this
		/// file to read.
		/// </summary>
		public static string ApplicationSettings_LabelVimeoHelp_Text => Get("ApplicationSettings_LabelVimeoHelp_Text");
		public static string ApplicationSettings_GroupBoxXai_Title => Get("ApplicationSettings_GroupBoxXai_Title");
		public static string ApplicationSettings_LabelXaiApiKey_Text => Get("ApplicationSettings_LabelXaiApiKey_Text");
		public static string ApplicationSettings_ButtonShowXaiApiKey_AccessibleName => Get("ApplicationSettings_ButtonShowXaiApiKey_AccessibleName");
		/// <summary>
		/// ButtonTestXaiApiKey_Text supplies a button caption only. This property makes no request
		/// and takes no key value, whatever the caption says.
		/// </summary>
		public static string ApplicationSettings_ButtonTestXaiApiKey_Text => Get("ApplicationSettings_ButtonTestXaiApiKey_Text");
		public static string ApplicationSettings_LabelXaiModel_Text => Get("ApplicationSettings_LabelXaiModel_Text");
		public static string ApplicationSettings_LabelDictation_Text => Get("ApplicationSettings_LabelDictation_Text");
		public static string ApplicationSettings_LabelAnnouncementEngine_Text => Get("ApplicationSettings_LabelAnnouncementEngine_Text");
		public static string ApplicationSettings_ButtonAiFeatures_Text => Get("ApplicationSettings_ButtonAiFeatures_Text");
		public static string ApplicationSettings_TabPageFiles_Text => Get("ApplicationSettings_TabPageFiles_Text");
		/// <summary>
		/// The LivePrograms group has path label keys for OBS Studio and OpenLP, plus an OBS
		/// WebSocket password label. It also has that password's show-button key and a separate
		/// help label key.
		/// </summary>
		public static string ApplicationSettings_GroupBoxLivePrograms_Title => Get("ApplicationSettings_GroupBoxLivePrograms_Title");
		public static string ApplicationSettings_LabelObsStudioPath_Text => Get("ApplicationSettings_LabelObsStudioPath_Text");
		public static string ApplicationSettings_LabelOpenLpPath_Text => Get("ApplicationSettings_LabelOpenLpPath_Text");
		public static string ApplicationSettings_LabelObsWebSocketPassword_Text => Get("ApplicationSettings_LabelObsWebSocketPassword_Text");
		public static string ApplicationSettings_ButtonShowObsWebSocketPassword_AccessibleName => Get("ApplicationSettings_ButtonShowObsWebSocketPassword_AccessibleName");
		public static string ApplicationSettings_LabelObsWebSocketPasswordHelp_Text => Get("ApplicationSettings_LabelObsWebSocketPasswordHelp_Text");
		/// <summary>
		/// The eight label keys after groupBox3 are out of numeric order: 1, 71, 13, 16, 19, 17,
		/// 18, 20. The order does not matter because no property depends on another. Adding or
		/// removing one of these lines affects only that key.
		/// </summary>
		public static string ApplicationSettings_groupBox3_Title => Get("ApplicationSettings_groupBox3_Title");
		public static string ApplicationSettings_label1_Text => Get("ApplicationSettings_label1_Text");
		public static string ApplicationSettings_label71_Text => Get("ApplicationSettings_label71_Text");
		public static string ApplicationSettings_label13_Text => Get("ApplicationSettings_label13_Text");
		public static string ApplicationSettings_label16_Text => Get("ApplicationSettings_label16_Text");
		public static string ApplicationSettings_label19_Text => Get("ApplicationSettings_label19_Text");
		public static string ApplicationSettings_label17_Text => Get("ApplicationSettings_label17_Text");
		public static string ApplicationSettings_label18_Text => Get("ApplicationSettings_label18_Text");
		public static string ApplicationSettings_label20_Text => Get("ApplicationSettings_label20_Text");
		/// <summary>
		/// The Kiosk tab key is followed by label81, label80 and the Keyboard_LorleVel key.
		/// Together these are the only kiosk-prefixed strings declared here.
		/// </summary>
		public static string ApplicationSettings_TabPageKiosk_Text => Get("ApplicationSettings_TabPageKiosk_Text");
		public static string ApplicationSettings_label81_Text => Get("ApplicationSettings_label81_Text");
		public static string ApplicationSettings_label80_Text => Get("ApplicationSettings_label80_Text");
		/// <summary>
		/// Keyboard_LorleVel is not named after a control and property like its neighbours. It is
		/// used as its name stands.
		/// </summary>
		public static string ApplicationSettings_Keyboard_LorleVel => Get("ApplicationSettings_Keyboard_LorleVel");
		public static string ApplicationSettings_TabPageDiagnostics_Text => Get("ApplicationSettings_TabPageDiagnostics_Text");
		public static string ApplicationSettings_CardDiagnostics_Title => Get("ApplicationSettings_CardDiagnostics_Title");
		/// <summary>
		/// ButtonViewLog_Text and ButtonOpenLogFolder_Text return captions only. They do not
		/// locate, open or read any log.
		/// </summary>
		public static string ApplicationSettings_ButtonViewLog_Text => Get("ApplicationSettings_ButtonViewLog_Text");
		public static string ApplicationSettings_ButtonOpenLogFolder_Text => Get("ApplicationSettings_ButtonOpenLogFolder_Text");
		/// <summary>
		/// The toggle and the button for update checks have separate keys, ToggleCheckForUpdates
		/// and ButtonCheckForUpdates. Their wording can therefore differ even though both names
		/// mention update checks.
		/// </summary>
		public static string ApplicationSettings_ToggleCheckForUpdates_Text => Get("ApplicationSettings_ToggleCheckForUpdates_Text");
		public static string ApplicationSettings_ButtonCheckForUpdates_Text => Get("ApplicationSettings_ButtonCheckForUpdates_Text");
		public static string ApplicationSettings_LabelSendErrorReportsTo_Text => Get("ApplicationSettings_LabelSendErrorReportsTo_Text");
		/// <summary>
		/// TextBoxSendErrorReportsTo_ToolTip is the only ToolTip key for a text box in this file.
		/// The other ToolTip keys belong to buttons.
		/// </summary>
		public static string ApplicationSettings_TextBoxSendErrorReportsTo_ToolTip => Get("ApplicationSettings_TextBoxSendErrorReportsTo_ToolTip");
		/// <summary>
		/// The update group mixes three prefixes. Update_ holds the form title, the two button
		/// captions and six status strings. UpdateOffer_ holds only brand and page-title keys, and
		/// UpdateProgress_ holds its own form title, brand, page title and a cancel button.
		/// </summary>
		public static string Update_Form_Text => Get("Update_Form_Text");
		public static string UpdateOffer_LabelBrand_Text => Get("UpdateOffer_LabelBrand_Text");
		public static string UpdateOffer_LabelPageTitle_Text => Get("UpdateOffer_LabelPageTitle_Text");
		public static string Update_ButtonUpdate_Text => Get("Update_ButtonUpdate_Text");
		public static string Update_ButtonLater_Text => Get("Update_ButtonLater_Text");
		/// <summary>
		/// The six Update_ status keys are Available, Required, UpToDate, Downloading, Checking and
		/// NotVerified. Each is fetched on its own, so choosing which one to show is left entirely
		/// to the caller.
		/// </summary>
		public static string Update_Available_Text => Get("Update_Available_Text");
		public static string Update_Required_Text => Get("Update_Required_Text");
		public static string Update_UpToDate_Text => Get("Update_UpToDate_Text");
		public static string Update_Downloading_Text => Get("Update_Downloading_Text");
		public static string Update_Checking_Text => Get("Update_Checking_Text");
		public static string Update_NotVerified_Text => Get("Update_NotVerified_Text");
		public static string UpdateProgress_Form_Text => Get("UpdateProgress_Form_Text");
		public static string UpdateProgress_LabelBrand_Text => Get("UpdateProgress_LabelBrand_Text");
		public static string UpdateProgress_LabelPageTitle_Text => Get("UpdateProgress_LabelPageTitle_Text");
		public static string UpdateProgress_ButtonCancel_Text => Get("UpdateProgress_ButtonCancel_Text");
		/// <summary>
		/// The Tools tab buttons each have one Text key and no AccessibleName or ToolTip key.
		/// Accessibility or hover text for them cannot come from this file.
		/// </summary>
		public static string ApplicationSettings_TabPageTools_Text => Get("ApplicationSettings_TabPageTools_Text");
		public static string ApplicationSettings_ButtonGuidedSetup_Text => Get("ApplicationSettings_ButtonGuidedSetup_Text");
		public static string ApplicationSettings_ButtonWallCalendar_Text => Get("ApplicationSettings_ButtonWallCalendar_Text");
		public static string ApplicationSettings_ButtonVoice_Text => Get("ApplicationSettings_ButtonVoice_Text");
		public static string ApplicationSettings_ButtonPrinter_Text => Get("ApplicationSettings_ButtonPrinter_Text");
		public static string ApplicationSettings_ButtonEnterLicense_Text => Get("ApplicationSettings_ButtonEnterLicense_Text");
		public static string ApplicationSettings_ButtonImportCsv_Text => Get("ApplicationSettings_ButtonImportCsv_Text");
		/// <summary>
		/// The groupBox10 title is followed by buttons for new, edit and built-in church and for an
		/// empty database. Each of them is a separate Text key.
		/// </summary>
		public static string ApplicationSettings_groupBox10_Title => Get("ApplicationSettings_groupBox10_Title");
		public static string ApplicationSettings_ButtonNewChurch_Text => Get("ApplicationSettings_ButtonNewChurch_Text");
		public static string ApplicationSettings_ButtonEditChurch_Text => Get("ApplicationSettings_ButtonEditChurch_Text");
		public static string ApplicationSettings_ButtonUseBuiltInChurch_Text => Get("ApplicationSettings_ButtonUseBuiltInChurch_Text");
		public static string ApplicationSettings_ButtonCreateEmptyDatabase_Text => Get("ApplicationSettings_ButtonCreateEmptyDatabase_Text");
		public static string ApplicationSettings_ButtonModuleHelp_Text => Get("ApplicationSettings_ButtonModuleHelp_Text");
		/// <summary>
		/// Among the bottom buttons, only LoadSettings, LoadFromFile and SaveToFile also have
		/// ToolTip keys, which appear a few lines later. SaveSettings, Close and ModuleHelp have
		/// Text keys only.
		/// </summary>
		public static string ApplicationSettings_ButtonLoadSettings_Text => Get("ApplicationSettings_ButtonLoadSettings_Text");
		public static string ApplicationSettings_ButtonLoadFromFile_Text => Get("ApplicationSettings_ButtonLoadFromFile_Text");
		public static string ApplicationSettings_ButtonSaveToFile_Text => Get("ApplicationSettings_ButtonSaveToFile_Text");
		public static string ApplicationSettings_ButtonSaveSettings_Text => Get("ApplicationSettings_ButtonSaveSettings_Text");
		/// <summary>
		/// The property adds no fallback and no null check. Whatever Get returns for this key,
		/// whether the key is known to it or not, reaches the caller unchanged, and the same holds
		/// for every property in the file.
		/// </summary>
		public static string ApplicationSettings_ButtonClose_Text => Get("ApplicationSettings_ButtonClose_Text");
		public static string ApplicationSettings_Form_Text => Get("ApplicationSettings_Form_Text");
		public static string ApplicationSettings_ButtonLoadSettings_ToolTip => Get("ApplicationSettings_ButtonLoadSettings_ToolTip");
		public static string ApplicationSettings_ButtonLoadFromFile_ToolTip => Get("ApplicationSettings_ButtonLoadFromFile_ToolTip");
		public static string ApplicationSettings_ButtonSaveToFile_ToolTip => Get("ApplicationSettings_ButtonSaveToFile_ToolTip");
		/// <summary>
		/// The SettingsFile_ keys have no control part: SaveTitle and LoadTitle follow the prefix
		/// directly. Code reading them must use these exact property names, not an
		/// ApplicationSettings_ form.
		/// </summary>
		public static string SettingsFile_SaveTitle => Get("SettingsFile_SaveTitle");
		public static string SettingsFile_LoadTitle => Get("SettingsFile_LoadTitle");
	}
}
