/*
 * Declares part of the static Strings class as a flat list of read-only string properties. Each
 * property passes its own name, as a literal key, to the class's Get method and returns that
 * result. Nothing is stored or computed here, so every read makes a fresh Get call, and the text a
 * caller receives depends only on how Get resolves the key. Callers that read these properties get
 * their key spelling checked at compile time, whereas a misspelled key literal inside this file
 * would still compile.
 */
namespace PrineZo;

public static partial class Strings
{
    /// <summary>
    /// Each entry is expression-bodied (=&gt;), so it has no backing field and Get runs on every
    /// read; reading Login_ButtonSetUp_Text twice makes two Get calls. In every entry the key
    /// literal equals the property name, so renaming a property without changing its literal, or
    /// the reverse, changes which key is looked up without any compile error. This entry and the
    /// next show the Name_Text and Name_ToolTip pairing used for control captions and hover text
    /// throughout the list.
    /// </summary>
    public static string Login_ButtonSetUp_Text => Get("Login_ButtonSetUp_Text");
    public static string Login_ButtonSetUp_ToolTip => Get("Login_ButtonSetUp_ToolTip");
    /// <summary>
    /// From Login_CodeRequired through Login_SecondStepUnavailable, the names carry no _Text or
    /// _ToolTip ending, unlike the caption entries around them. Only the naming marks them as
    /// messages rather than control labels; each is passed to Get exactly like every other entry.
    /// </summary>
    public static string Login_CodeRequired => Get("Login_CodeRequired");
    public static string Login_CodeHint => Get("Login_CodeHint");
    public static string Login_CodeWrong => Get("Login_CodeWrong");
    /// <summary>
    /// Login_LockedUntil, like the other message entries, returns the raw result of Get. Any
    /// filling of placeholders must be done by the caller after reading it.
    /// </summary>
    public static string Login_LockedUntil => Get("Login_LockedUntil");
    public static string Login_MustSetUp => Get("Login_MustSetUp");
    public static string Login_KioskMustSetUp => Get("Login_KioskMustSetUp");
    public static string Login_TextSent => Get("Login_TextSent");
    public static string Login_TextUnavailable => Get("Login_TextUnavailable");
    public static string Login_TextNotOn => Get("Login_TextNotOn");
    public static string Login_TextNoPhone => Get("Login_TextNoPhone");
    public static string Login_TextFailed => Get("Login_TextFailed");
    public static string Login_TextBody => Get("Login_TextBody");
    public static string Login_AlreadySetUp => Get("Login_AlreadySetUp");
    public static string Login_SecondStepSaved => Get("Login_SecondStepSaved");
    public static string Login_SecondStepUnavailable => Get("Login_SecondStepUnavailable");
    /// <summary>
    /// The SecondStep block opens with a Form_Text entry. Most screen blocks below follow the same
    /// order: window title first, then labels and buttons, then the messages the screen shows.
    /// </summary>
    public static string SecondStep_Form_Text => Get("SecondStep_Form_Text");
    public static string SecondStep_Intro => Get("SecondStep_Intro");
    public static string SecondStep_LabelKey_Text => Get("SecondStep_LabelKey_Text");
    public static string SecondStep_LabelCode_Text => Get("SecondStep_LabelCode_Text");
    public static string SecondStep_CheckSms_Text => Get("SecondStep_CheckSms_Text");
    public static string SecondStep_CheckEmail_Text => Get("SecondStep_CheckEmail_Text");
    public static string SecondStep_ButtonSave_Text => Get("SecondStep_ButtonSave_Text");
    /// <summary>
    /// This entry and SecondSignInSetup_ButtonCancel_ToolTip and
    /// SecondSignInSetup_ButtonSavedCodes_ToolTip use a different prefix from the SecondStep
    /// captions they sit beside. Each still passes its own exact name as the key, so lookups use
    /// SecondSignInSetup_… and not SecondStep_….
    /// </summary>
    public static string SecondSignInSetup_ButtonSave_ToolTip => Get("SecondSignInSetup_ButtonSave_ToolTip");
    public static string SecondStep_ButtonCancel_Text => Get("SecondStep_ButtonCancel_Text");
    public static string SecondSignInSetup_ButtonCancel_ToolTip => Get("SecondSignInSetup_ButtonCancel_ToolTip");
    /// <summary>
    /// SecondStep_CodesIntro through SecondStep_NotSaved mix one caption (ButtonSavedCodes_Text)
    /// with message entries. The ordering in this file is for grouping only and has no effect on
    /// lookups.
    /// </summary>
    public static string SecondStep_CodesIntro => Get("SecondStep_CodesIntro");
    public static string SecondStep_ButtonSavedCodes_Text => Get("SecondStep_ButtonSavedCodes_Text");
    public static string SecondSignInSetup_ButtonSavedCodes_ToolTip => Get("SecondSignInSetup_ButtonSavedCodes_ToolTip");
    public static string SecondStep_CodeNeeded => Get("SecondStep_CodeNeeded");
    public static string SecondStep_CodeWrong => Get("SecondStep_CodeWrong");
    public static string SecondStep_NotSaved => Get("SecondStep_NotSaved");
    /// <summary>
    /// The two RoleManager entries are a caption and a message under one screen prefix. As
    /// everywhere here, the suffix after the prefix is part of the key and not a separate argument
    /// to Get.
    /// </summary>
    public static string RoleManager_SecondSignIn_Text => Get("RoleManager_SecondSignIn_Text");
    public static string RoleManager_SecondSignIn_Blocked => Get("RoleManager_SecondSignIn_Blocked");
    /// <summary>
    /// The UserManager entries come in two sets, turning off the second step and unlocking an
    /// account. Each set follows the same pattern: button caption and tooltip, then its confirm and
    /// result messages.
    /// </summary>
    public static string UserManager_ButtonTurnOffSecondStep_Text => Get("UserManager_ButtonTurnOffSecondStep_Text");
    public static string UserManager_ButtonTurnOffSecondStep_ToolTip => Get("UserManager_ButtonTurnOffSecondStep_ToolTip");
    public static string UserManager_SecondStepCleared => Get("UserManager_SecondStepCleared");
    public static string UserManager_SecondStepNone => Get("UserManager_SecondStepNone");
    public static string UserManager_SecondStepConfirm => Get("UserManager_SecondStepConfirm");
    public static string UserManager_ButtonUnlockAccount_Text => Get("UserManager_ButtonUnlockAccount_Text");
    public static string UserManager_ButtonUnlockAccount_ToolTip => Get("UserManager_ButtonUnlockAccount_ToolTip");
    public static string UserManager_UnlockConfirm => Get("UserManager_UnlockConfirm");
    public static string UserManager_UnlockDone => Get("UserManager_UnlockDone");
    public static string UserManager_UnlockFailed => Get("UserManager_UnlockFailed");
    /// <summary>
    /// The reminder entries come in subject and body pairs that share a numeric suffix. A caller
    /// must pick the Subject and Body with the same suffix to get matching text, because nothing in
    /// this class ties the two together.
    /// </summary>
    public static string SecondStep_ReminderSubject7 => Get("SecondStep_ReminderSubject7");
    public static string SecondStep_ReminderBody7 => Get("SecondStep_ReminderBody7");
    public static string SecondStep_ReminderSubject12 => Get("SecondStep_ReminderSubject12");
    public static string SecondStep_ReminderBody12 => Get("SecondStep_ReminderBody12");
    /// <summary>
    /// RestoreConfirm_LabelCode_Text is a single caption under its own prefix, placed among
    /// unrelated entries. Its key is looked up the same way as the rest.
    /// </summary>
    public static string RestoreConfirm_LabelCode_Text => Get("RestoreConfirm_LabelCode_Text");
    /// <summary>
    /// The EmailResendChoice block runs from its Form_Text through EmailResendChoice_Sample_Text.
    /// Some controls have both _Text and _ToolTip entries, while others such as ButtonSend and
    /// ButtonSkip have only a tooltip here.
    /// </summary>
    public static string EmailResendChoice_Form_Text => Get("EmailResendChoice_Form_Text");
    public static string EmailResendChoice_LabelBrand_Text => Get("EmailResendChoice_LabelBrand_Text");
    public static string EmailResendChoice_PageTitle_Text => Get("EmailResendChoice_PageTitle_Text");
    public static string EmailResendChoice_LabelNote_Text => Get("EmailResendChoice_LabelNote_Text");
    public static string EmailResendChoice_LabelDefault_Text => Get("EmailResendChoice_LabelDefault_Text");
    public static string EmailResendChoice_CheckBoxNoOpen_Text => Get("EmailResendChoice_CheckBoxNoOpen_Text");
    public static string EmailResendChoice_CheckBoxNoOpen_ToolTip => Get("EmailResendChoice_CheckBoxNoOpen_ToolTip");
    public static string EmailResendChoice_CheckBoxNoClick_Text => Get("EmailResendChoice_CheckBoxNoClick_Text");
    public static string EmailResendChoice_CheckBoxNoClick_ToolTip => Get("EmailResendChoice_CheckBoxNoClick_ToolTip");
    /// <summary>
    /// LabelDays_Text and NumericDays_ToolTip name two different controls, a label and a numeric
    /// input. The key segment between the prefix and the suffix identifies the control, not the
    /// field being described.
    /// </summary>
    public static string EmailResendChoice_LabelDays_Text => Get("EmailResendChoice_LabelDays_Text");
    public static string EmailResendChoice_NumericDays_ToolTip => Get("EmailResendChoice_NumericDays_ToolTip");
    public static string EmailResendChoice_LabelSubject_Text => Get("EmailResendChoice_LabelSubject_Text");
    public static string EmailResendChoice_TextSubject_ToolTip => Get("EmailResendChoice_TextSubject_ToolTip");
    public static string EmailResendChoice_ButtonHelp_Text => Get("EmailResendChoice_ButtonHelp_Text");
    public static string EmailResendChoice_ButtonHelp_ToolTip => Get("EmailResendChoice_ButtonHelp_ToolTip");
    public static string EmailResendChoice_Help_Text => Get("EmailResendChoice_Help_Text");
    public static string EmailResendChoice_ButtonSend_ToolTip => Get("EmailResendChoice_ButtonSend_ToolTip");
    public static string EmailResendChoice_ButtonSkip_ToolTip => Get("EmailResendChoice_ButtonSkip_ToolTip");
    public static string EmailResendChoice_ButtonContinue_Text => Get("EmailResendChoice_ButtonContinue_Text");
    public static string EmailResendChoice_ButtonNoResend_Text => Get("EmailResendChoice_ButtonNoResend_Text");
    public static string EmailResendChoice_AfterConfirm_Text => Get("EmailResendChoice_AfterConfirm_Text");
    public static string EmailResendChoice_Sample_Text => Get("EmailResendChoice_Sample_Text");
    /// <summary>
    /// EmailResend_Scheduled uses a shorter prefix than the EmailResendChoice entries above it. It
    /// is a separate key, not part of that screen's group.
    /// </summary>
    public static string EmailResend_Scheduled => Get("EmailResend_Scheduled");
    /// <summary>
    /// The EmailResults entries cover a cancel-resend button pair, a Kind_ value, two Column_
    /// headers and several schedule and result messages. The middle segment (Kind, Column) is only
    /// part of the key string.
    /// </summary>
    public static string EmailResults_ButtonCancelResend_Text => Get("EmailResults_ButtonCancelResend_Text");
    public static string EmailResults_ButtonCancelResend_ToolTip => Get("EmailResults_ButtonCancelResend_ToolTip");
    public static string EmailResults_Kind_Resend => Get("EmailResults_Kind_Resend");
    public static string EmailResults_Column_CombinedOpens => Get("EmailResults_Column_CombinedOpens");
    public static string EmailResults_Column_CombinedClicks => Get("EmailResults_Column_CombinedClicks");
    public static string EmailResults_ScheduleOpen => Get("EmailResults_ScheduleOpen");
    public static string EmailResults_ScheduleClick => Get("EmailResults_ScheduleClick");
    public static string EmailResults_LinkedResend => Get("EmailResults_LinkedResend");
    public static string EmailResults_CancelDone => Get("EmailResults_CancelDone");
    /// <summary>
    /// The ProPresenterSetup entries are toggle and button captions with tooltips, plus one help
    /// label. They sit just before the UrgentStageAlert screen entries.
    /// </summary>
    public static string ProPresenterSetup_ToggleUrgentAlerts_Text => Get("ProPresenterSetup_ToggleUrgentAlerts_Text");
    public static string ProPresenterSetup_ToggleUrgentAlerts_ToolTip => Get("ProPresenterSetup_ToggleUrgentAlerts_ToolTip");
    public static string ProPresenterSetup_ButtonOpenUrgentAlert_Text => Get("ProPresenterSetup_ButtonOpenUrgentAlert_Text");
    public static string ProPresenterSetup_ButtonOpenUrgentAlert_ToolTip => Get("ProPresenterSetup_ButtonOpenUrgentAlert_ToolTip");
    public static string ProPresenterSetup_LabelUrgentHelp_Text => Get("ProPresenterSetup_LabelUrgentHelp_Text");
    /// <summary>
    /// The UrgentStageAlert block lists the window title and captions first. From
    /// UrgentStageAlert_NeedText onward come the status messages for empty text, overlong text,
    /// off, shown, cleared, failed, denied and an instruction to choose a ProPresenter.
    /// </summary>
    public static string UrgentStageAlert_Form_Text => Get("UrgentStageAlert_Form_Text");
    public static string UrgentStageAlert_LabelBrand_Text => Get("UrgentStageAlert_LabelBrand_Text");
    public static string UrgentStageAlert_LabelPageTitle_Text => Get("UrgentStageAlert_LabelPageTitle_Text");
    public static string UrgentStageAlert_LabelHelp_Text => Get("UrgentStageAlert_LabelHelp_Text");
    public static string UrgentStageAlert_LabelAlert_Text => Get("UrgentStageAlert_LabelAlert_Text");
    public static string UrgentStageAlert_TextBoxAlert_ToolTip => Get("UrgentStageAlert_TextBoxAlert_ToolTip");
    public static string UrgentStageAlert_ButtonShow_Text => Get("UrgentStageAlert_ButtonShow_Text");
    public static string UrgentStageAlert_ButtonShow_ToolTip => Get("UrgentStageAlert_ButtonShow_ToolTip");
    public static string UrgentStageAlert_ButtonClear_Text => Get("UrgentStageAlert_ButtonClear_Text");
    public static string UrgentStageAlert_ButtonClear_ToolTip => Get("UrgentStageAlert_ButtonClear_ToolTip");
    public static string UrgentStageAlert_ButtonClose_Text => Get("UrgentStageAlert_ButtonClose_Text");
    public static string UrgentStageAlert_ButtonClose_ToolTip => Get("UrgentStageAlert_ButtonClose_ToolTip");
    public static string UrgentStageAlert_NeedText => Get("UrgentStageAlert_NeedText");
    public static string UrgentStageAlert_TooLong => Get("UrgentStageAlert_TooLong");
    public static string UrgentStageAlert_Off => Get("UrgentStageAlert_Off");
    public static string UrgentStageAlert_Shown => Get("UrgentStageAlert_Shown");
    public static string UrgentStageAlert_Cleared => Get("UrgentStageAlert_Cleared");
    public static string UrgentStageAlert_Failed => Get("UrgentStageAlert_Failed");
    public static string UrgentStageAlert_Denied => Get("UrgentStageAlert_Denied");
    public static string UrgentStageAlert_ChooseProPresenter => Get("UrgentStageAlert_ChooseProPresenter");
    /// <summary>
    /// Entries from Update_Offline_Text through GoogleSignIn_Offline gather offline and unavailable
    /// messages from many prefixes (Update, Offline, Calendar, Gen, Announcements, CheckIn,
    /// FormsMailbox, Notifications, GoogleSignIn). Each keeps its own prefix in the key.
    /// </summary>
    public static string Update_Offline_Text => Get("Update_Offline_Text");
    public static string Offline_EmailQueued => Get("Offline_EmailQueued");
    public static string Offline_EmailTitle => Get("Offline_EmailTitle");
    public static string Calendar_GoogleOffline => Get("Calendar_GoogleOffline");
    public static string Calendar_GoogleUnavailable => Get("Calendar_GoogleUnavailable");
    public static string Calendar_ReservationNotAdded => Get("Calendar_ReservationNotAdded");
    public static string Calendar_ReservationNotUpdated => Get("Calendar_ReservationNotUpdated");
    public static string Calendar_ReservationNotRemoved => Get("Calendar_ReservationNotRemoved");
    public static string Calendar_EventNotCreated => Get("Calendar_EventNotCreated");
    public static string Gen_Ppt_ViewersMissing => Get("Gen_Ppt_ViewersMissing");
    public static string Announcements_ViewersUnavailable => Get("Announcements_ViewersUnavailable");
    public static string CheckIn_PageParent_Offline => Get("CheckIn_PageParent_Offline");
    public static string FormsMailbox_Offline => Get("FormsMailbox_Offline");
    public static string FormsMailbox_Unreachable => Get("FormsMailbox_Unreachable");
    public static string Notifications_SmsNoInternet => Get("Notifications_SmsNoInternet");
    public static string Notifications_VoiceNoInternet => Get("Notifications_VoiceNoInternet");
    public static string Notifications_CallNoInternet => Get("Notifications_CallNoInternet");
    public static string GoogleSignIn_Offline => Get("GoogleSignIn_Offline");
    /// <summary>
    /// The StripeGiving block begins with two disclosure and note messages, then lists the main
    /// setup screen's title and captions.
    /// </summary>
    public static string StripeGiving_FeeDisclosure => Get("StripeGiving_FeeDisclosure");
    public static string StripeGiving_GrossNote => Get("StripeGiving_GrossNote");
    public static string StripeGiving_LabelBrand_Text => Get("StripeGiving_LabelBrand_Text");
    public static string StripeGiving_LabelPageTitle_Text => Get("StripeGiving_LabelPageTitle_Text");
    public static string StripeGiving_Form_Text => Get("StripeGiving_Form_Text");
    public static string StripeGiving_LabelAccount_Text => Get("StripeGiving_LabelAccount_Text");
    public static string StripeGiving_ButtonConnect_Text => Get("StripeGiving_ButtonConnect_Text");
    public static string StripeGiving_CheckBoxEnabled_Text => Get("StripeGiving_CheckBoxEnabled_Text");
    public static string StripeGiving_LabelAccountant_Text => Get("StripeGiving_LabelAccountant_Text");
    public static string StripeGiving_LabelServiceDay_Text => Get("StripeGiving_LabelServiceDay_Text");
    public static string StripeGiving_LabelExportDay_Text => Get("StripeGiving_LabelExportDay_Text");
    public static string StripeGiving_LabelFormat_Text => Get("StripeGiving_LabelFormat_Text");
    public static string StripeGiving_LabelSchedule_Text => Get("StripeGiving_LabelSchedule_Text");
    public static string StripeGiving_LabelRecurringTitle_Text => Get("StripeGiving_LabelRecurringTitle_Text");
    public static string StripeGiving_ButtonCancelRecurring_Text => Get("StripeGiving_ButtonCancelRecurring_Text");
    public static string StripeGiving_ButtonOpenExport_Text => Get("StripeGiving_ButtonOpenExport_Text");
    public static string StripeGiving_ButtonSave_Text => Get("StripeGiving_ButtonSave_Text");
    public static string StripeGiving_ButtonClose_Text => Get("StripeGiving_ButtonClose_Text");
    public static string StripeGiving_ButtonHelp_Text => Get("StripeGiving_ButtonHelp_Text");
    /// <summary>
    /// The Ask_ entries insert a sub-screen segment between the StripeGiving prefix and the control
    /// name. Their keys differ from the main screen's even where the control names match, for
    /// example StripeGiving_Ask_LabelBrand_Text versus StripeGiving_LabelBrand_Text.
    /// </summary>
    public static string StripeGiving_Ask_LabelBrand_Text => Get("StripeGiving_Ask_LabelBrand_Text");
    public static string StripeGiving_Ask_LabelPageTitle_Text => Get("StripeGiving_Ask_LabelPageTitle_Text");
    public static string StripeGiving_Ask_Form_Text => Get("StripeGiving_Ask_Form_Text");
    public static string StripeGiving_Ask_Question_Text => Get("StripeGiving_Ask_Question_Text");
    public static string StripeGiving_Ask_Yes_Text => Get("StripeGiving_Ask_Yes_Text");
    public static string StripeGiving_Ask_Later_Text => Get("StripeGiving_Ask_Later_Text");
    public static string StripeGiving_Ask_No_Text => Get("StripeGiving_Ask_No_Text");
    /// <summary>
    /// The Export_ entries use the same sub-screen segment pattern as the Ask_ entries. They list
    /// four email and save choices for CSV and PDF alongside the help and close captions.
    /// </summary>
    public static string StripeGiving_Export_LabelBrand_Text => Get("StripeGiving_Export_LabelBrand_Text");
    public static string StripeGiving_Export_LabelPageTitle_Text => Get("StripeGiving_Export_LabelPageTitle_Text");
    public static string StripeGiving_Export_Form_Text => Get("StripeGiving_Export_Form_Text");
    public static string StripeGiving_Export_LabelFrom_Text => Get("StripeGiving_Export_LabelFrom_Text");
    public static string StripeGiving_Export_LabelTo_Text => Get("StripeGiving_Export_LabelTo_Text");
    public static string StripeGiving_Export_EmailCsv_Text => Get("StripeGiving_Export_EmailCsv_Text");
    public static string StripeGiving_Export_EmailPdf_Text => Get("StripeGiving_Export_EmailPdf_Text");
    public static string StripeGiving_Export_SaveCsv_Text => Get("StripeGiving_Export_SaveCsv_Text");
    public static string StripeGiving_Export_SavePdf_Text => Get("StripeGiving_Export_SavePdf_Text");
    public static string StripeGiving_Export_ButtonHelp_Text => Get("StripeGiving_Export_ButtonHelp_Text");
    public static string StripeGiving_Export_ButtonClose_Text => Get("StripeGiving_Export_ButtonClose_Text");
    /// <summary>
    /// ApplicationSettings entries appear in several places in this file (here, at the offering tab
    /// page and at the overdue alerts buttons). Entries are grouped by feature rather than by the
    /// screen that displays them.
    /// </summary>
    public static string ApplicationSettings_GroupBoxStripeGiving_Title => Get("ApplicationSettings_GroupBoxStripeGiving_Title");
    public static string ApplicationSettings_ButtonStripeGivingSetup_Text => Get("ApplicationSettings_ButtonStripeGivingSetup_Text");
    /// <summary>
    /// Offering_OnlineTotalFormat and Gen_Pdf_StripeAmount sit under other screens' prefixes but
    /// belong to this giving group. As with every entry, any format placeholders in the returned
    /// text are filled by callers, not here.
    /// </summary>
    public static string Offering_OnlineTotalFormat => Get("Offering_OnlineTotalFormat");
    public static string Gen_Pdf_StripeAmount => Get("Gen_Pdf_StripeAmount");
    /// <summary>
    /// The StripeGiving entries from MerchantOfRecord through TestModeStatus add messages and
    /// captions for ACH and an accountant page. The accountant entries cover a checkbox and user,
    /// password and page labels.
    /// </summary>
    public static string StripeGiving_MerchantOfRecord => Get("StripeGiving_MerchantOfRecord");
    public static string StripeGiving_GrossRecorded => Get("StripeGiving_GrossRecorded");
    public static string StripeGiving_AchFee => Get("StripeGiving_AchFee");
    public static string StripeGiving_CheckBoxAch_Text => Get("StripeGiving_CheckBoxAch_Text");
    public static string StripeGiving_CheckBoxAccountantPage_Text => Get("StripeGiving_CheckBoxAccountantPage_Text");
    public static string StripeGiving_LabelAccountantUser_Text => Get("StripeGiving_LabelAccountantUser_Text");
    public static string StripeGiving_LabelAccountantPassword_Text => Get("StripeGiving_LabelAccountantPassword_Text");
    public static string StripeGiving_LabelAccountantPage_Text => Get("StripeGiving_LabelAccountantPage_Text");
    public static string StripeGiving_TestModeStatus => Get("StripeGiving_TestModeStatus");
    public static string ApplicationSettings_TabPageOfferingSettings_Text => Get("ApplicationSettings_TabPageOfferingSettings_Text");
    public static string ApplicationSettings_TabPageOfferingSettings_ToolTip => Get("ApplicationSettings_TabPageOfferingSettings_ToolTip");
    /// <summary>
    /// People_Loading and Visitor_Loading are single loading messages under separate prefixes, each
    /// resolved independently.
    /// </summary>
    public static string People_Loading => Get("People_Loading");
    public static string Visitor_Loading => Get("Visitor_Loading");
    /// <summary>
    /// The OverdueAlerts block begins with the window title and brand and page-title labels. It
    /// then lists two card titles, each followed by the controls in that card, before the
    /// step-editing buttons.
    /// </summary>
    public static string OverdueAlerts_Form_Text => Get("OverdueAlerts_Form_Text");
    public static string OverdueAlerts_LabelBrand_Text => Get("OverdueAlerts_LabelBrand_Text");
    public static string OverdueAlerts_LabelPageTitle_Text => Get("OverdueAlerts_LabelPageTitle_Text");
    public static string OverdueAlerts_CardEnabled_Title => Get("OverdueAlerts_CardEnabled_Title");
    public static string OverdueAlerts_CheckBoxEnabled_Text => Get("OverdueAlerts_CheckBoxEnabled_Text");
    public static string OverdueAlerts_CheckBoxEnabled_ToolTip => Get("OverdueAlerts_CheckBoxEnabled_ToolTip");
    public static string OverdueAlerts_CardSteps_Title => Get("OverdueAlerts_CardSteps_Title");
    public static string OverdueAlerts_LabelSteps_Text => Get("OverdueAlerts_LabelSteps_Text");
    /// <summary>
    /// The step-editing buttons (add, move earlier, move later, remove) each have a _Text and a
    /// _ToolTip entry. Save, help and close below follow the same pairing.
    /// </summary>
    public static string OverdueAlerts_ButtonAddStep_Text => Get("OverdueAlerts_ButtonAddStep_Text");
    public static string OverdueAlerts_ButtonAddStep_ToolTip => Get("OverdueAlerts_ButtonAddStep_ToolTip");
    public static string OverdueAlerts_ButtonMoveEarlier_Text => Get("OverdueAlerts_ButtonMoveEarlier_Text");
    public static string OverdueAlerts_ButtonMoveEarlier_ToolTip => Get("OverdueAlerts_ButtonMoveEarlier_ToolTip");
    public static string OverdueAlerts_ButtonMoveLater_Text => Get("OverdueAlerts_ButtonMoveLater_Text");
    public static string OverdueAlerts_ButtonMoveLater_ToolTip => Get("OverdueAlerts_ButtonMoveLater_ToolTip");
    public static string OverdueAlerts_ButtonRemoveStep_Text => Get("OverdueAlerts_ButtonRemoveStep_Text");
    public static string OverdueAlerts_ButtonRemoveStep_ToolTip => Get("OverdueAlerts_ButtonRemoveStep_ToolTip");
    public static string OverdueAlerts_ButtonSave_Text => Get("OverdueAlerts_ButtonSave_Text");
    public static string OverdueAlerts_ButtonSave_ToolTip => Get("OverdueAlerts_ButtonSave_ToolTip");
    public static string OverdueAlerts_ButtonHelp_Text => Get("OverdueAlerts_ButtonHelp_Text");
    public static string OverdueAlerts_ButtonHelp_ToolTip => Get("OverdueAlerts_ButtonHelp_ToolTip");
    public static string OverdueAlerts_ButtonClose_Text => Get("OverdueAlerts_ButtonClose_Text");
    public static string OverdueAlerts_ButtonClose_ToolTip => Get("OverdueAlerts_ButtonClose_ToolTip");
    public static string OverdueAlerts_LabelDays_Text => Get("OverdueAlerts_LabelDays_Text");
    /// <summary>
    /// The three Who entries are separate keys for assigned, pastor and person choices. A caller
    /// needs three reads to list all three options.
    /// </summary>
    public static string OverdueAlerts_WhoAssigned => Get("OverdueAlerts_WhoAssigned");
    public static string OverdueAlerts_WhoPastor => Get("OverdueAlerts_WhoPastor");
    public static string OverdueAlerts_WhoPerson => Get("OverdueAlerts_WhoPerson");
    /// <summary>
    /// OverdueAlerts_Step through OverdueAlerts_Help are messages and help text without a control
    /// segment.
    /// </summary>
    public static string OverdueAlerts_Step => Get("OverdueAlerts_Step");
    public static string OverdueAlerts_Saved => Get("OverdueAlerts_Saved");
    public static string OverdueAlerts_SaveFailed => Get("OverdueAlerts_SaveFailed");
    public static string OverdueAlerts_NeedPerson => Get("OverdueAlerts_NeedPerson");
    public static string OverdueAlerts_SelectStep => Get("OverdueAlerts_SelectStep");
    public static string OverdueAlerts_SampleNote => Get("OverdueAlerts_SampleNote");
    public static string OverdueAlerts_Help => Get("OverdueAlerts_Help");
    /// <summary>
    /// The OverdueInbox block repeats the screen pattern: title, brand, page title and intro
    /// labels, then mark-read, help and close buttons with tooltips, then help text.
    /// </summary>
    public static string OverdueInbox_Form_Text => Get("OverdueInbox_Form_Text");
    public static string OverdueInbox_LabelBrand_Text => Get("OverdueInbox_LabelBrand_Text");
    public static string OverdueInbox_LabelPageTitle_Text => Get("OverdueInbox_LabelPageTitle_Text");
    public static string OverdueInbox_LabelIntro_Text => Get("OverdueInbox_LabelIntro_Text");
    public static string OverdueInbox_ButtonMarkRead_Text => Get("OverdueInbox_ButtonMarkRead_Text");
    public static string OverdueInbox_ButtonMarkRead_ToolTip => Get("OverdueInbox_ButtonMarkRead_ToolTip");
    public static string OverdueInbox_ButtonHelp_Text => Get("OverdueInbox_ButtonHelp_Text");
    public static string OverdueInbox_ButtonHelp_ToolTip => Get("OverdueInbox_ButtonHelp_ToolTip");
    public static string OverdueInbox_ButtonClose_Text => Get("OverdueInbox_ButtonClose_Text");
    public static string OverdueInbox_ButtonClose_ToolTip => Get("OverdueInbox_ButtonClose_ToolTip");
    public static string OverdueInbox_Help => Get("OverdueInbox_Help");
    /// <summary>
    /// This pair is a caption and tooltip that sit under the ApplicationSettings prefix but are
    /// placed next to the overdue entries.
    /// </summary>
    public static string ApplicationSettings_ButtonOpenOverdueAlerts_Text => Get("ApplicationSettings_ButtonOpenOverdueAlerts_Text");
    public static string ApplicationSettings_ButtonOpenOverdueAlerts_ToolTip => Get("ApplicationSettings_ButtonOpenOverdueAlerts_ToolTip");
    /// <summary>
    /// The Person_Overdue entries begin with a title and a note. After them come Email, Text, InApp
    /// and Daily choices, each with its own _ToolTip key.
    /// </summary>
    public static string Person_OverdueTitle => Get("Person_OverdueTitle");
    public static string Person_OverdueNote => Get("Person_OverdueNote");
    public static string Person_OverdueEmail => Get("Person_OverdueEmail");
    public static string Person_OverdueEmail_ToolTip => Get("Person_OverdueEmail_ToolTip");
    public static string Person_OverdueText => Get("Person_OverdueText");
    public static string Person_OverdueText_ToolTip => Get("Person_OverdueText_ToolTip");
    public static string Person_OverdueInApp => Get("Person_OverdueInApp");
    public static string Person_OverdueInApp_ToolTip => Get("Person_OverdueInApp_ToolTip");
    public static string Person_OverdueDaily => Get("Person_OverdueDaily");
    public static string Person_OverdueDaily_ToolTip => Get("Person_OverdueDaily_ToolTip");
    /// <summary>
    /// Person_OverdueEach has no matching _ToolTip entry in this file, so reading a tooltip for it
    /// by pattern would need a property that this list does not declare.
    /// </summary>
    public static string Person_OverdueEach => Get("Person_OverdueEach");
}
