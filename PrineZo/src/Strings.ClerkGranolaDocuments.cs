/*
 * Exposes screen text as read-only static properties, each of which passes a fixed key string,
 * spelled exactly like the property's own name, to Get and returns whatever Get gives back. The
 * class keeps no value of its own, so every read of a property makes a fresh Get call, and reading
 * the same property twice means two lookups. The properties fall into groups by name prefix, and
 * within a group a control often has a pair of keys ending in _Text and _ToolTip. No property
 * depends on another, on shared fields or on the order in which they are read.
 */
namespace PrineZo;

/// <summary>
/// Text shown on screen, each property looked up by its key.
/// </summary>
public static partial class Strings
{
    /// <summary>
    /// The splash step keys begin here; declaration order in this class has no effect on what any
    /// getter returns, so the sequence in which steps appear is decided by whichever code reads
    /// these properties, not by their position in the source.
    /// </summary>
    public static string Splash_StepFollowUp { get { return Get("Splash_StepFollowUp"); } }
    /// <summary>
    /// Each key is a string literal rather than derived from the property, so renaming a property
    /// leaves the key it requests unchanged and the two can drift apart unless both are edited
    /// together.
    /// </summary>
    public static string Splash_StepBenevolence { get { return Get("Splash_StepBenevolence"); } }
    public static string Splash_StepFeedback { get { return Get("Splash_StepFeedback"); } }
    public static string Splash_StepMissedWeeks { get { return Get("Splash_StepMissedWeeks"); } }
    public static string Splash_StepPhoneCheckIn { get { return Get("Splash_StepPhoneCheckIn"); } }
    /// <summary>
    /// Like every getter in this class, this one has no setter and no backing field, so callers
    /// cannot override the returned text through the property; the only way to change it is through
    /// what Get returns for the key.
    /// </summary>
    public static string Splash_StepClassCounts { get { return Get("Splash_StepClassCounts"); } }

    /// <summary>
    /// The blank line above only groups the source; these splash members behave exactly like the
    /// ones before it, each asking Get for its own key.
    /// </summary>
    public static string Splash_StepBackground { get { return Get("Splash_StepBackground"); } }
    public static string Splash_StepSecondSignIn { get { return Get("Splash_StepSecondSignIn"); } }
    public static string Splash_StepSignInSecurity { get { return Get("Splash_StepSignInSecurity"); } }
    /// <summary>
    /// This key and Splash_StepPrivateDocsReady further down are separate lookups, so they can
    /// carry different text even though their names share a stem.
    /// </summary>
    public static string Splash_StepPrivateDocs { get { return Get("Splash_StepPrivateDocs"); } }
    public static string Splash_StepOutreach { get { return Get("Splash_StepOutreach"); } }
    public static string Splash_StepNewsletter { get { return Get("Splash_StepNewsletter"); } }
    public static string Splash_StepSignUp { get { return Get("Splash_StepSignUp"); } }
    public static string Splash_StepSlideNotes { get { return Get("Splash_StepSlideNotes"); } }
    public static string Splash_StepCalendars { get { return Get("Splash_StepCalendars"); } }
    /// <summary>
    /// As with every splash key, the literal matches the property name character for character,
    /// including capitals, so a caller reading the property and a caller passing the same text to
    /// Get directly would request the same key.
    /// </summary>
    public static string Splash_StepProPresenter { get { return Get("Splash_StepProPresenter"); } }
    public static string Splash_StepMembership { get { return Get("Splash_StepMembership"); } }
    public static string Splash_StepTags { get { return Get("Splash_StepTags"); } }
    public static string Splash_StepEmailTracking { get { return Get("Splash_StepEmailTracking"); } }
    public static string Splash_StepPolls { get { return Get("Splash_StepPolls"); } }
    public static string Splash_StepAlerts { get { return Get("Splash_StepAlerts"); } }
    public static string Splash_StepCanvass { get { return Get("Splash_StepCanvass"); } }
    /// <summary>
    /// These three splash keys each return their own entry; nothing here ties one step to another
    /// or checks that a step's text exists before returning it.
    /// </summary>
    public static string Splash_StepBackupLog { get { return Get("Splash_StepBackupLog"); } }
    public static string Splash_StepFirstAdmin { get { return Get("Splash_StepFirstAdmin"); } }
    /// <summary>
    /// Distinct from Splash_StepPrivateDocs: the suffix makes it a different key, so the two can be
    /// edited independently.
    /// </summary>
    public static string Splash_StepPrivateDocsReady { get { return Get("Splash_StepPrivateDocsReady"); } }
    public static string Splash_StepWebsiteGrants { get { return Get("Splash_StepWebsiteGrants"); } }
    /// <summary>
    /// This key drops the Step part of the prefix that the entries above share; it is still looked
    /// up by its full name exactly as written.
    /// </summary>
    public static string Splash_CheckingWebsite { get { return Get("Splash_CheckingWebsite"); } }

    /// <summary>
    /// The UiFreeze keys start here: a form title, a body, three buttons that each have a _Text key
    /// and a separate _ToolTip key, and a help body, all fetched independently.
    /// </summary>
    public static string UiFreeze_Form_Text { get { return Get("UiFreeze_Form_Text"); } }
    public static string UiFreeze_Body { get { return Get("UiFreeze_Body"); } }
    public static string UiFreeze_ButtonRestart_Text { get { return Get("UiFreeze_ButtonRestart_Text"); } }
    public static string UiFreeze_ButtonClose_Text { get { return Get("UiFreeze_ButtonClose_Text"); } }
    /// <summary>
    /// The help button's caption and the longer help text below it are two separate keys, so
    /// changing one leaves the other as it was.
    /// </summary>
    public static string UiFreeze_ButtonHelp_Text { get { return Get("UiFreeze_ButtonHelp_Text"); } }
    public static string UiFreeze_HelpBody { get { return Get("UiFreeze_HelpBody"); } }
    /// <summary>
    /// The three tooltip keys follow the same Button..._ToolTip pattern as their captions above; a
    /// button whose caption key exists still needs its own tooltip key, since nothing here falls
    /// back from one to the other.
    /// </summary>
    public static string UiFreeze_ButtonHelp_ToolTip { get { return Get("UiFreeze_ButtonHelp_ToolTip"); } }
    public static string UiFreeze_ButtonRestart_ToolTip { get { return Get("UiFreeze_ButtonRestart_ToolTip"); } }
    public static string UiFreeze_ButtonClose_ToolTip { get { return Get("UiFreeze_ButtonClose_ToolTip"); } }

    /// <summary>
    /// The CaptureLang keys start here; the form title and the title inside the form are two keys,
    /// so the window caption and the heading can differ.
    /// </summary>
    public static string CaptureLang_Form_Text { get { return Get("CaptureLang_Form_Text"); } }
    public static string CaptureLang_Title { get { return Get("CaptureLang_Title"); } }
    public static string CaptureLang_Body { get { return Get("CaptureLang_Body"); } }
    /// <summary>
    /// Four single-language toggle keys and one for all of them follow; each is looked up
    /// separately, and nothing here builds the all-languages text from the four individual ones.
    /// </summary>
    public static string CaptureLang_ToggleEnglish { get { return Get("CaptureLang_ToggleEnglish"); } }
    public static string CaptureLang_ToggleSpanish { get { return Get("CaptureLang_ToggleSpanish"); } }
    public static string CaptureLang_TogglePortuguese { get { return Get("CaptureLang_TogglePortuguese"); } }
    public static string CaptureLang_ToggleKorean { get { return Get("CaptureLang_ToggleKorean"); } }
    public static string CaptureLang_ToggleAll { get { return Get("CaptureLang_ToggleAll"); } }
    /// <summary>
    /// The three button caption keys below are named ButtonStart, ButtonClose and ButtonHelp with
    /// no _Text suffix, unlike most caption keys in the class; callers must use these exact names.
    /// </summary>
    public static string CaptureLang_ButtonStart { get { return Get("CaptureLang_ButtonStart"); } }
    public static string CaptureLang_ButtonClose { get { return Get("CaptureLang_ButtonClose"); } }
    public static string CaptureLang_ButtonHelp { get { return Get("CaptureLang_ButtonHelp"); } }
    public static string CaptureLang_HelpBody { get { return Get("CaptureLang_HelpBody"); } }
    /// <summary>
    /// The tooltip keys in this group omit the Button part of the name, for example Start_ToolTip
    /// rather than ButtonStart_ToolTip, and the last one belongs to the ToggleAll entry rather than
    /// to a button.
    /// </summary>
    public static string CaptureLang_Start_ToolTip { get { return Get("CaptureLang_Start_ToolTip"); } }
    public static string CaptureLang_Close_ToolTip { get { return Get("CaptureLang_Close_ToolTip"); } }
    public static string CaptureLang_Help_ToolTip { get { return Get("CaptureLang_Help_ToolTip"); } }
    public static string CaptureLang_All_ToolTip { get { return Get("CaptureLang_All_ToolTip"); } }

    /// <summary>
    /// Two keys, a title and a second message, form this group; each is fetched on every read like
    /// all the others.
    /// </summary>
    public static string VoiceSetup_Title { get { return Get("VoiceSetup_Title"); } }
    public static string VoiceSetup_Missing { get { return Get("VoiceSetup_Missing"); } }

    /// <summary>
    /// The LicenseGate group has a title, a message and three choice keys named Enter, Buy and
    /// Exit, each returned independently.
    /// </summary>
    public static string LicenseGate_Title { get { return Get("LicenseGate_Title"); } }
    public static string LicenseGate_Message { get { return Get("LicenseGate_Message"); } }
    public static string LicenseGate_Enter { get { return Get("LicenseGate_Enter"); } }
    public static string LicenseGate_Buy { get { return Get("LicenseGate_Buy"); } }
    public static string LicenseGate_Exit { get { return Get("LicenseGate_Exit"); } }

    /// <summary>
    /// The only key in this class with the FacilityEditor prefix; it stands alone and shares
    /// nothing with the groups around it.
    /// </summary>
    public static string FacilityEditor_RoomNameTaken { get { return Get("FacilityEditor_RoomNameTaken"); } }

    /// <summary>
    /// These keys mix prefixes from settings, contact and webmail screens; grouping them together
    /// in the source has no effect on lookups.
    /// </summary>
    public static string ApplicationSettings_LabelWebmailAddress_Text { get { return Get("ApplicationSettings_LabelWebmailAddress_Text"); } }
    /// <summary>
    /// The key keeps the double underscore after Contact exactly as in the property name, so it
    /// differs from a key spelled with a single underscore, and the same holds for the next
    /// property.
    /// </summary>
    public static string Contact__buttonFormsEmail_Text { get { return Get("Contact__buttonFormsEmail_Text"); } }
    public static string Contact__buttonChurchEmail_Text { get { return Get("Contact__buttonChurchEmail_Text"); } }
    /// <summary>
    /// Two separate message keys for the webmail group; this class returns their text unchanged and
    /// adds nothing to it.
    /// </summary>
    public static string Webmail_CouldNotOpen { get { return Get("Webmail_CouldNotOpen"); } }
    public static string Webmail_NoAddress { get { return Get("Webmail_NoAddress"); } }

    /// <summary>
    /// The clerk group opens with keys named for entry points on other screens: a main button
    /// caption and tooltip, a screen-access name and a settings tab caption and tooltip, each
    /// looked up separately from the ClerkDocuments form keys.
    /// </summary>
    public static string Main_ButtonChurchClerk_Text { get { return Get("Main_ButtonChurchClerk_Text"); } }
    public static string Main_ButtonChurchClerk_ToolTip { get { return Get("Main_ButtonChurchClerk_ToolTip"); } }
    public static string ScreenAccess_Screen_ClerkDocuments { get { return Get("ScreenAccess_Screen_ClerkDocuments"); } }
    public static string ApplicationSettings_TabPageClerkDocuments_Text { get { return Get("ApplicationSettings_TabPageClerkDocuments_Text"); } }
    public static string ApplicationSettings_TabPageClerkDocuments_ToolTip { get { return Get("ApplicationSettings_TabPageClerkDocuments_ToolTip"); } }
    /// <summary>
    /// The ClerkDocuments form keys start here, mostly as pairs in which a Label..._Text key names
    /// a field and the following control key ends in _ToolTip.
    /// </summary>
    public static string ClerkDocuments_Form_Text { get { return Get("ClerkDocuments_Form_Text"); } }
    public static string ClerkDocuments_LabelBrand_Text { get { return Get("ClerkDocuments_LabelBrand_Text"); } }
    public static string ClerkDocuments_LabelPageTitle_Text { get { return Get("ClerkDocuments_LabelPageTitle_Text"); } }
    public static string ClerkDocuments_LabelIntro_Text { get { return Get("ClerkDocuments_LabelIntro_Text"); } }
    public static string ClerkDocuments_ButtonChooseFile_Text { get { return Get("ClerkDocuments_ButtonChooseFile_Text"); } }
    public static string ClerkDocuments_ButtonChooseFile_ToolTip { get { return Get("ClerkDocuments_ButtonChooseFile_ToolTip"); } }
    public static string ClerkDocuments_LabelFileName_Text { get { return Get("ClerkDocuments_LabelFileName_Text"); } }
    public static string ClerkDocuments_LabelType_Text { get { return Get("ClerkDocuments_LabelType_Text"); } }
    public static string ClerkDocuments_ComboType_ToolTip { get { return Get("ClerkDocuments_ComboType_ToolTip"); } }
    /// <summary>
    /// Date and year inputs have their own label and tooltip keys, so changing the text for one
    /// input leaves the other unchanged.
    /// </summary>
    public static string ClerkDocuments_LabelDate_Text { get { return Get("ClerkDocuments_LabelDate_Text"); } }
    public static string ClerkDocuments_CalendarDate_ToolTip { get { return Get("ClerkDocuments_CalendarDate_ToolTip"); } }
    public static string ClerkDocuments_LabelYear_Text { get { return Get("ClerkDocuments_LabelYear_Text"); } }
    public static string ClerkDocuments_NumericYear_ToolTip { get { return Get("ClerkDocuments_NumericYear_ToolTip"); } }
    public static string ClerkDocuments_LabelMeeting_Text { get { return Get("ClerkDocuments_LabelMeeting_Text"); } }
    public static string ClerkDocuments_TextMeeting_ToolTip { get { return Get("ClerkDocuments_TextMeeting_ToolTip"); } }
    public static string ClerkDocuments_LabelTitle_Text { get { return Get("ClerkDocuments_LabelTitle_Text"); } }
    public static string ClerkDocuments_TextTitle_ToolTip { get { return Get("ClerkDocuments_TextTitle_ToolTip"); } }
    public static string ClerkDocuments_ButtonSave_Text { get { return Get("ClerkDocuments_ButtonSave_Text"); } }
    public static string ClerkDocuments_ButtonSave_ToolTip { get { return Get("ClerkDocuments_ButtonSave_ToolTip"); } }
    /// <summary>
    /// The list of filed items has a label key and a tooltip key, followed by two action buttons
    /// each with a caption and a tooltip.
    /// </summary>
    public static string ClerkDocuments_LabelFiled_Text { get { return Get("ClerkDocuments_LabelFiled_Text"); } }
    public static string ClerkDocuments_ListFiled_ToolTip { get { return Get("ClerkDocuments_ListFiled_ToolTip"); } }
    public static string ClerkDocuments_ButtonRemove_Text { get { return Get("ClerkDocuments_ButtonRemove_Text"); } }
    public static string ClerkDocuments_ButtonRemove_ToolTip { get { return Get("ClerkDocuments_ButtonRemove_ToolTip"); } }
    public static string ClerkDocuments_ButtonDeletePermanent_Text { get { return Get("ClerkDocuments_ButtonDeletePermanent_Text"); } }
    public static string ClerkDocuments_ButtonDeletePermanent_ToolTip { get { return Get("ClerkDocuments_ButtonDeletePermanent_ToolTip"); } }
    /// <summary>
    /// Search and filter keys follow; LabelMemberFilter has no matching tooltip key in this group,
    /// unlike the kind and keyword entries around it.
    /// </summary>
    public static string ClerkDocuments_LabelFind_Text { get { return Get("ClerkDocuments_LabelFind_Text"); } }
    public static string ClerkDocuments_LabelKind_Text { get { return Get("ClerkDocuments_LabelKind_Text"); } }
    public static string ClerkDocuments_ComboKind_ToolTip { get { return Get("ClerkDocuments_ComboKind_ToolTip"); } }
    public static string ClerkDocuments_LabelKeyword_Text { get { return Get("ClerkDocuments_LabelKeyword_Text"); } }
    public static string ClerkDocuments_TextKeyword_ToolTip { get { return Get("ClerkDocuments_TextKeyword_ToolTip"); } }
    public static string ClerkDocuments_LabelMemberFilter_Text { get { return Get("ClerkDocuments_LabelMemberFilter_Text"); } }
    /// <summary>
    /// The range inputs come in start and end sets, each with a calendar tooltip and a numeric year
    /// label and tooltip, so the start and end texts can differ.
    /// </summary>
    public static string ClerkDocuments_LabelStart_Text { get { return Get("ClerkDocuments_LabelStart_Text"); } }
    public static string ClerkDocuments_CalendarStart_ToolTip { get { return Get("ClerkDocuments_CalendarStart_ToolTip"); } }
    public static string ClerkDocuments_LabelYearStart_Text { get { return Get("ClerkDocuments_LabelYearStart_Text"); } }
    public static string ClerkDocuments_NumericYearStart_ToolTip { get { return Get("ClerkDocuments_NumericYearStart_ToolTip"); } }
    public static string ClerkDocuments_LabelEnd_Text { get { return Get("ClerkDocuments_LabelEnd_Text"); } }
    public static string ClerkDocuments_CalendarEnd_ToolTip { get { return Get("ClerkDocuments_CalendarEnd_ToolTip"); } }
    public static string ClerkDocuments_LabelYearEnd_Text { get { return Get("ClerkDocuments_LabelYearEnd_Text"); } }
    public static string ClerkDocuments_NumericYearEnd_ToolTip { get { return Get("ClerkDocuments_NumericYearEnd_ToolTip"); } }
    /// <summary>
    /// Three action buttons close the form group, each with a _Text and a _ToolTip key and no
    /// sharing between them.
    /// </summary>
    public static string ClerkDocuments_ButtonOpenPreview_Text { get { return Get("ClerkDocuments_ButtonOpenPreview_Text"); } }
    public static string ClerkDocuments_ButtonOpenPreview_ToolTip { get { return Get("ClerkDocuments_ButtonOpenPreview_ToolTip"); } }
    public static string ClerkDocuments_ButtonSaveCopy_Text { get { return Get("ClerkDocuments_ButtonSaveCopy_Text"); } }
    public static string ClerkDocuments_ButtonSaveCopy_ToolTip { get { return Get("ClerkDocuments_ButtonSaveCopy_ToolTip"); } }
    public static string ClerkDocuments_ButtonEmail_Text { get { return Get("ClerkDocuments_ButtonEmail_Text"); } }
    public static string ClerkDocuments_ButtonEmail_ToolTip { get { return Get("ClerkDocuments_ButtonEmail_ToolTip"); } }
    /// <summary>
    /// The ClerkEmail keys start here, laid out as label and tooltip pairs for the To, Cc, Subject
    /// and Body fields, then the send and cancel buttons.
    /// </summary>
    public static string ClerkEmail_LabelPageTitle_Text { get { return Get("ClerkEmail_LabelPageTitle_Text"); } }
    public static string ClerkEmail_LabelIntro_Text { get { return Get("ClerkEmail_LabelIntro_Text"); } }
    public static string ClerkEmail_LabelTo_Text { get { return Get("ClerkEmail_LabelTo_Text"); } }
    public static string ClerkEmail_TextTo_ToolTip { get { return Get("ClerkEmail_TextTo_ToolTip"); } }
    public static string ClerkEmail_LabelCc_Text { get { return Get("ClerkEmail_LabelCc_Text"); } }
    public static string ClerkEmail_TextCc_ToolTip { get { return Get("ClerkEmail_TextCc_ToolTip"); } }
    public static string ClerkEmail_LabelSubject_Text { get { return Get("ClerkEmail_LabelSubject_Text"); } }
    public static string ClerkEmail_TextSubject_ToolTip { get { return Get("ClerkEmail_TextSubject_ToolTip"); } }
    public static string ClerkEmail_LabelBody_Text { get { return Get("ClerkEmail_LabelBody_Text"); } }
    public static string ClerkEmail_TextBody_ToolTip { get { return Get("ClerkEmail_TextBody_ToolTip"); } }
    public static string ClerkEmail_ButtonSend_Text { get { return Get("ClerkEmail_ButtonSend_Text"); } }
    public static string ClerkEmail_ButtonSend_ToolTip { get { return Get("ClerkEmail_ButtonSend_ToolTip"); } }
    public static string ClerkEmail_ButtonCancel_Text { get { return Get("ClerkEmail_ButtonCancel_Text"); } }
    public static string ClerkEmail_ButtonCancel_ToolTip { get { return Get("ClerkEmail_ButtonCancel_ToolTip"); } }
    public static string ClerkEmail_ListFiles_ToolTip { get { return Get("ClerkEmail_ListFiles_ToolTip"); } }
    /// <summary>
    /// These three return the looked-up string unchanged; this class does no formatting, so any
    /// insertion of counts, names or file details happens in the code that reads them.
    /// </summary>
    public static string ClerkEmail_FileCount { get { return Get("ClerkEmail_FileCount"); } }
    public static string ClerkEmail_DefaultBody { get { return Get("ClerkEmail_DefaultBody"); } }
    public static string ClerkEmail_FileLine { get { return Get("ClerkEmail_FileLine"); } }
    /// <summary>
    /// This key and ClerkFile_NeedSignIn further down are two separate entries, so the text for
    /// each screen can be worded differently.
    /// </summary>
    public static string ClerkEmail_NeedSignIn { get { return Get("ClerkEmail_NeedSignIn"); } }

    /// <summary>
    /// The ClerkPurge group starts with a yes/no confirmation key that is separate from the form
    /// keys after it.
    /// </summary>
    public static string ClerkPurge_ConfirmYesNo { get { return Get("ClerkPurge_ConfirmYesNo"); } }
    public static string ClerkPurge_Form_Text { get { return Get("ClerkPurge_Form_Text"); } }
    public static string ClerkPurge_LabelPageTitle_Text { get { return Get("ClerkPurge_LabelPageTitle_Text"); } }
    /// <summary>
    /// The prompt key has no _Text suffix, while the word label beside it does; both are used
    /// exactly as spelled.
    /// </summary>
    public static string ClerkPurge_LabelPrompt { get { return Get("ClerkPurge_LabelPrompt"); } }
    public static string ClerkPurge_LabelWord_Text { get { return Get("ClerkPurge_LabelWord_Text"); } }
    public static string ClerkPurge_TextConfirm_ToolTip { get { return Get("ClerkPurge_TextConfirm_ToolTip"); } }
    public static string ClerkPurge_ButtonDelete_Text { get { return Get("ClerkPurge_ButtonDelete_Text"); } }
    public static string ClerkPurge_ButtonDelete_ToolTip { get { return Get("ClerkPurge_ButtonDelete_ToolTip"); } }
    public static string ClerkPurge_ButtonCancel_Text { get { return Get("ClerkPurge_ButtonCancel_Text"); } }
    public static string ClerkPurge_ButtonCancel_ToolTip { get { return Get("ClerkPurge_ButtonCancel_ToolTip"); } }

    /// <summary>
    /// Three result keys named Deleted, Denied and Failed follow the form keys; each is a plain
    /// lookup, with no choice between them made here.
    /// </summary>
    public static string ClerkPurge_Deleted { get { return Get("ClerkPurge_Deleted"); } }
    public static string ClerkPurge_Denied { get { return Get("ClerkPurge_Denied"); } }
    public static string ClerkPurge_Failed { get { return Get("ClerkPurge_Failed"); } }

    /// <summary>
    /// The ClerkFile message keys start here; each is an independent string, and any rule that
    /// decides which one to show, such as size or type limits, lives with the code that reads them.
    /// </summary>
    public static string ClerkFile_NeedTitle { get { return Get("ClerkFile_NeedTitle"); } }
    public static string ClerkFile_NeedFile { get { return Get("ClerkFile_NeedFile"); } }
    public static string ClerkFile_TooBig { get { return Get("ClerkFile_TooBig"); } }
    public static string ClerkFile_BadType { get { return Get("ClerkFile_BadType"); } }
    public static string ClerkFile_NeedMeeting { get { return Get("ClerkFile_NeedMeeting"); } }
    public static string ClerkFile_NeedSignIn { get { return Get("ClerkFile_NeedSignIn"); } }
    public static string ClerkFile_NeedMember { get { return Get("ClerkFile_NeedMember"); } }
    public static string ClerkFile_PickMember { get { return Get("ClerkFile_PickMember"); } }
    public static string ClerkFile_FileDenied { get { return Get("ClerkFile_FileDenied"); } }
    /// <summary>
    /// Duplicate, Saved and SavedWho are three separate keys; the second and third do not share
    /// text even though their names are close.
    /// </summary>
    public static string ClerkFile_Duplicate { get { return Get("ClerkFile_Duplicate"); } }
    public static string ClerkFile_Saved { get { return Get("ClerkFile_Saved"); } }
    public static string ClerkFile_SavedWho { get { return Get("ClerkFile_SavedWho"); } }
    /// <summary>
    /// The confirmation, row-selection and removal keys each return their own text; this class does
    /// not link a confirmation to the result that may follow it.
    /// </summary>
    public static string ClerkFile_ConfirmRemove { get { return Get("ClerkFile_ConfirmRemove"); } }
    public static string ClerkFile_SelectRow { get { return Get("ClerkFile_SelectRow"); } }
    public static string ClerkFile_Removed { get { return Get("ClerkFile_Removed"); } }
    /// <summary>
    /// The Filter key is looked up like any other string and returned as is; no filter pattern is
    /// built here.
    /// </summary>
    public static string ClerkFile_Filter { get { return Get("ClerkFile_Filter"); } }
    public static string ClerkFile_PacketTooBig { get { return Get("ClerkFile_PacketTooBig"); } }

    /// <summary>
    /// The ClerkAttach keys start here: a role picker and a note field, each with a label and a
    /// tooltip, then remove, cap and list controls.
    /// </summary>
    public static string ClerkAttach_LabelRole_Text { get { return Get("ClerkAttach_LabelRole_Text"); } }
    public static string ClerkAttach_ComboRole_ToolTip { get { return Get("ClerkAttach_ComboRole_ToolTip"); } }
    public static string ClerkAttach_LabelNote_Text { get { return Get("ClerkAttach_LabelNote_Text"); } }
    public static string ClerkAttach_TextLabel_ToolTip { get { return Get("ClerkAttach_TextLabel_ToolTip"); } }
    public static string ClerkAttach_ButtonRemove_Text { get { return Get("ClerkAttach_ButtonRemove_Text"); } }
    public static string ClerkAttach_ButtonRemove_ToolTip { get { return Get("ClerkAttach_ButtonRemove_ToolTip"); } }
    public static string ClerkAttach_LabelCap_Text { get { return Get("ClerkAttach_LabelCap_Text"); } }
    public static string ClerkAttach_NumericCap_ToolTip { get { return Get("ClerkAttach_NumericCap_ToolTip"); } }
    /// <summary>
    /// Three role name keys, for transcript, supporting and other; they are separate strings, so
    /// any list of roles built from them takes its order from the caller.
    /// </summary>
    public static string ClerkAttach_RoleTranscript { get { return Get("ClerkAttach_RoleTranscript"); } }
    public static string ClerkAttach_RoleSupporting { get { return Get("ClerkAttach_RoleSupporting"); } }
    public static string ClerkAttach_RoleOther { get { return Get("ClerkAttach_RoleOther"); } }
    public static string ClerkAttach_LabelFiles_Text { get { return Get("ClerkAttach_LabelFiles_Text"); } }
    public static string ClerkAttach_ListFiles_ToolTip { get { return Get("ClerkAttach_ListFiles_ToolTip"); } }
    /// <summary>
    /// The add-filed, find-role and remove-filed controls each have their own keys; ComboFindRole
    /// has only a tooltip key and no label key in this group.
    /// </summary>
    public static string ClerkAttach_ButtonAddFiled_Text { get { return Get("ClerkAttach_ButtonAddFiled_Text"); } }
    public static string ClerkAttach_ButtonAddFiled_ToolTip { get { return Get("ClerkAttach_ButtonAddFiled_ToolTip"); } }
    public static string ClerkAttach_ComboFindRole_ToolTip { get { return Get("ClerkAttach_ComboFindRole_ToolTip"); } }
    public static string ClerkAttach_ButtonRemoveFiled_Text { get { return Get("ClerkAttach_ButtonRemoveFiled_Text"); } }
    public static string ClerkAttach_ButtonRemoveFiled_ToolTip { get { return Get("ClerkAttach_ButtonRemoveFiled_ToolTip"); } }
    /// <summary>
    /// The save-all and add buttons, the list label and two tooltip keys finish this group, each
    /// fetched on every read.
    /// </summary>
    public static string ClerkAttach_ButtonSaveAll_Text { get { return Get("ClerkAttach_ButtonSaveAll_Text"); } }
    public static string ClerkAttach_ButtonSaveAll_ToolTip { get { return Get("ClerkAttach_ButtonSaveAll_ToolTip"); } }
    public static string ClerkAttach_ButtonAdd_Text { get { return Get("ClerkAttach_ButtonAdd_Text"); } }
    public static string ClerkAttach_ButtonAdd_ToolTip { get { return Get("ClerkAttach_ButtonAdd_ToolTip"); } }
    public static string ClerkAttach_LabelList_Text { get { return Get("ClerkAttach_LabelList_Text"); } }
    public static string ClerkAttach_List_ToolTip { get { return Get("ClerkAttach_List_ToolTip"); } }
    public static string ClerkAttach_FindStatus_ToolTip { get { return Get("ClerkAttach_FindStatus_ToolTip"); } }
    /// <summary>
    /// A new group starts here with tab, intro and settings keys, laid out like the others as label
    /// and control tooltip pairs.
    /// </summary>
    public static string ClerkGranola_Tab_Text { get { return Get("ClerkGranola_Tab_Text"); } }
    public static string ClerkGranola_Tab_ToolTip { get { return Get("ClerkGranola_Tab_ToolTip"); } }
    public static string ClerkGranola_Intro_Text { get { return Get("ClerkGranola_Intro_Text"); } }
    public static string ClerkGranola_LabelKey_Text { get { return Get("ClerkGranola_LabelKey_Text"); } }
    public static string ClerkGranola_TextKey_ToolTip { get { return Get("ClerkGranola_TextKey_ToolTip"); } }
    public static string ClerkGranola_ButtonTest_Text { get { return Get("ClerkGranola_ButtonTest_Text"); } }
    public static string ClerkGranola_ButtonTest_ToolTip { get { return Get("ClerkGranola_ButtonTest_ToolTip"); } }
    public static string ClerkGranola_ButtonReplace_Text { get { return Get("ClerkGranola_ButtonReplace_Text"); } }
    public static string ClerkGranola_ButtonReplace_ToolTip { get { return Get("ClerkGranola_ButtonReplace_ToolTip"); } }
    public static string ClerkGranola_ButtonRemove_Text { get { return Get("ClerkGranola_ButtonRemove_Text"); } }
    public static string ClerkGranola_ButtonRemove_ToolTip { get { return Get("ClerkGranola_ButtonRemove_ToolTip"); } }
    public static string ClerkGranola_LabelFolder_Text { get { return Get("ClerkGranola_LabelFolder_Text"); } }
    public static string ClerkGranola_TextFolder_ToolTip { get { return Get("ClerkGranola_TextFolder_ToolTip"); } }
    public static string ClerkGranola_CheckTranscript_Text { get { return Get("ClerkGranola_CheckTranscript_Text"); } }
    public static string ClerkGranola_CheckTranscript_ToolTip { get { return Get("ClerkGranola_CheckTranscript_ToolTip"); } }
    /// <summary>
    /// These keys name outcomes of the key-handling and test actions; each is a plain lookup, so
    /// which one appears for a given result is decided outside this class.
    /// </summary>
    public static string ClerkGranola_KeySaved { get { return Get("ClerkGranola_KeySaved"); } }
    public static string ClerkGranola_NeedKey { get { return Get("ClerkGranola_NeedKey"); } }
    public static string ClerkGranola_BadKey { get { return Get("ClerkGranola_BadKey"); } }
    public static string ClerkGranola_SealFailed { get { return Get("ClerkGranola_SealFailed"); } }
    public static string ClerkGranola_TestOk { get { return Get("ClerkGranola_TestOk"); } }
    public static string ClerkGranola_TestBad { get { return Get("ClerkGranola_TestBad"); } }
    public static string ClerkGranola_TestDown { get { return Get("ClerkGranola_TestDown"); } }
    public static string ClerkGranola_Removed { get { return Get("ClerkGranola_Removed"); } }
    /// <summary>
    /// The removal prompt has separate body and title keys, which lets a dialog take its caption
    /// and its message from two different entries.
    /// </summary>
    public static string ClerkGranola_RemoveAsk { get { return Get("ClerkGranola_RemoveAsk"); } }
    public static string ClerkGranola_RemoveTitle { get { return Get("ClerkGranola_RemoveTitle"); } }
    public static string ClerkGranola_Saved { get { return Get("ClerkGranola_Saved"); } }
    /// <summary>
    /// The import button and the form it belongs to have their own caption, title, intro, list and
    /// button keys, separate from the settings keys above.
    /// </summary>
    public static string ClerkGranola_ButtonImport_Text { get { return Get("ClerkGranola_ButtonImport_Text"); } }
    public static string ClerkGranola_ButtonImport_ToolTip { get { return Get("ClerkGranola_ButtonImport_ToolTip"); } }
    public static string ClerkGranola_Form_Text { get { return Get("ClerkGranola_Form_Text"); } }
    public static string ClerkGranola_LabelPageTitle_Text { get { return Get("ClerkGranola_LabelPageTitle_Text"); } }
    public static string ClerkGranola_Intro_Import { get { return Get("ClerkGranola_Intro_Import"); } }
    public static string ClerkGranola_List_ToolTip { get { return Get("ClerkGranola_List_ToolTip"); } }
    public static string ClerkGranola_ButtonUse_Text { get { return Get("ClerkGranola_ButtonUse_Text"); } }
    public static string ClerkGranola_ButtonUse_ToolTip { get { return Get("ClerkGranola_ButtonUse_ToolTip"); } }
    public static string ClerkGranola_ButtonCancel_Text { get { return Get("ClerkGranola_ButtonCancel_Text"); } }
    public static string ClerkGranola_ButtonCancel_ToolTip { get { return Get("ClerkGranola_ButtonCancel_ToolTip"); } }
    /// <summary>
    /// Two progress keys, followed by several keys named for conditions that stop or limit an
    /// import; the class only returns their text and does not test any condition.
    /// </summary>
    public static string ClerkGranola_ProgressList { get { return Get("ClerkGranola_ProgressList"); } }
    public static string ClerkGranola_ProgressNote { get { return Get("ClerkGranola_ProgressNote"); } }
    public static string ClerkGranola_NoKey { get { return Get("ClerkGranola_NoKey"); } }
    public static string ClerkGranola_NoFolder { get { return Get("ClerkGranola_NoFolder"); } }
    public static string ClerkGranola_NoNotes { get { return Get("ClerkGranola_NoNotes"); } }
    public static string ClerkGranola_Down { get { return Get("ClerkGranola_Down"); } }
    public static string ClerkGranola_BadKeyImport { get { return Get("ClerkGranola_BadKeyImport"); } }
    /// <summary>
    /// These keys are independent lookups; names such as AlreadyFiled and NeedNote describe when
    /// they are meant to be shown, but nothing here enforces it.
    /// </summary>
    public static string ClerkGranola_AlreadyFiled { get { return Get("ClerkGranola_AlreadyFiled"); } }
    public static string ClerkGranola_NeedNote { get { return Get("ClerkGranola_NeedNote"); } }
    public static string ClerkGranola_TranscriptMissing { get { return Get("ClerkGranola_TranscriptMissing"); } }
    public static string ClerkGranola_Filled { get { return Get("ClerkGranola_Filled"); } }
    /// <summary>
    /// A save button caption and tooltip, then two failure message keys, each returned as Get
    /// supplies it.
    /// </summary>
    public static string ClerkGranola_ButtonSave_Text { get { return Get("ClerkGranola_ButtonSave_Text"); } }
    public static string ClerkGranola_ButtonSave_ToolTip { get { return Get("ClerkGranola_ButtonSave_ToolTip"); } }
    public static string ClerkGranola_PageFailed { get { return Get("ClerkGranola_PageFailed"); } }
    public static string ClerkGranola_PdfFailed { get { return Get("ClerkGranola_PdfFailed"); } }
    /// <summary>
    /// Two speaker label keys close the class; like every property above, each one asks Get for its
    /// own key on every read and keeps nothing between calls.
    /// </summary>
    public static string ClerkGranola_SpeakerMe { get { return Get("ClerkGranola_SpeakerMe"); } }
    public static string ClerkGranola_SpeakerThem { get { return Get("ClerkGranola_SpeakerThem"); } }
}
