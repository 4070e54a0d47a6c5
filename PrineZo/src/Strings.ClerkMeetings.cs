/*
 * Provides named, read-only text properties on the shared static Strings class. Each getter passes
 * a fixed key string to Get and returns the result unchanged. Because the class is partial, these
 * members join the rest of Strings when compiled and call its Get helper directly. Nothing is
 * stored here, so every read of a property runs Get again with the same key. Each key literal is
 * spelled exactly like its property name, which keeps the two in step.
 */
using System.Windows.Forms;

namespace PrineZo
{
    public static partial class Strings
    {
        /// <summary>
        /// Callers use these as Strings.ClerkEmail_SendDenied and need no instance, since the class
        /// and its members are static. Renaming a property breaks its callers at compile time but
        /// does not change the lookup, because the key is the quoted literal and not the property
        /// name. Editing only the literal does the reverse: callers still compile, but Get receives
        /// a different key.
        /// </summary>
        public static string ClerkEmail_SendDenied { get { return Get("ClerkEmail_SendDenied"); } }
        public static string ClerkEmail_NeedAddress { get { return Get("ClerkEmail_NeedAddress"); } }
        public static string ClerkEmail_BadAddress { get { return Get("ClerkEmail_BadAddress"); } }
        public static string ClerkEmail_NeedSubject { get { return Get("ClerkEmail_NeedSubject"); } }
        /// <summary>
        /// ClerkEmail_LargeNote and ClerkEmail_LargeAsk are two separate keys, so each one costs
        /// its own call to Get when read.
        /// </summary>
        public static string ClerkEmail_LargeNote { get { return Get("ClerkEmail_LargeNote"); } }
        public static string ClerkEmail_LargeAsk { get { return Get("ClerkEmail_LargeAsk"); } }
        /// <summary>
        /// The getters carry no ordering rule. Reading ClerkEmail_ConfirmTitle before or after any
        /// other property makes no difference here, because none of them shares state in this file.
        /// </summary>
        public static string ClerkEmail_ConfirmTitle { get { return Get("ClerkEmail_ConfirmTitle"); } }
        public static string ClerkEmail_Sent { get { return Get("ClerkEmail_Sent"); } }
        public static string ClerkEmail_Queued { get { return Get("ClerkEmail_Queued"); } }
        public static string ClerkEmail_SendFailed { get { return Get("ClerkEmail_SendFailed"); } }
        public static string ClerkEmail_LogFailed { get { return Get("ClerkEmail_LogFailed"); } }
        public static string ClerkEmail_SentPlain { get { return Get("ClerkEmail_SentPlain"); } }
        public static string ClerkEmail_Sending { get { return Get("ClerkEmail_Sending"); } }
        /// <summary>
        /// ClerkEmail_RecipientsPartial is the last key with the ClerkEmail_ prefix. The properties
        /// below switch prefixes, but they all follow the same pattern of one literal passed to
        /// Get.
        /// </summary>
        public static string ClerkEmail_RecipientsPartial { get { return Get("ClerkEmail_RecipientsPartial"); } }
        /// <summary>
        /// Each Text and ToolTip pair below is two independent properties. For example,
        /// ClerkDocuments_TabPageFile_Text sends "ClerkDocuments_TabPageFile_Text" and its ToolTip
        /// partner sends "ClerkDocuments_TabPageFile_ToolTip", so changing one key leaves the other
        /// untouched.
        /// </summary>
        public static string ClerkDocuments_TabPageFile_Text { get { return Get("ClerkDocuments_TabPageFile_Text"); } }
        public static string ClerkDocuments_TabPageFile_ToolTip { get { return Get("ClerkDocuments_TabPageFile_ToolTip"); } }
        public static string ClerkDocuments_TabPageFind_Text { get { return Get("ClerkDocuments_TabPageFind_Text"); } }
        public static string ClerkDocuments_TabPageFind_ToolTip { get { return Get("ClerkDocuments_TabPageFind_ToolTip"); } }
        /// <summary>
        /// Group keys under their prefix, as this ClerkFind_ block does. The compiler only requires
        /// property names to be unique within Strings, including the partial parts in other files,
        /// so a duplicate name anywhere in the class is a build error.
        /// </summary>
        public static string ClerkFind_AllKinds { get { return Get("ClerkFind_AllKinds"); } }
        public static string ClerkFind_ViewDenied { get { return Get("ClerkFind_ViewDenied"); } }
        public static string ClerkFind_NeedSignIn { get { return Get("ClerkFind_NeedSignIn"); } }
        public static string ClerkFind_Missing { get { return Get("ClerkFind_Missing"); } }
        /// <summary>
        /// No getter in this file checks what Get returns. Whatever Get yields for
        /// "ClerkFind_OpenFailed", including null if it ever returns that, goes straight to the
        /// caller.
        /// </summary>
        public static string ClerkFind_OpenFailed { get { return Get("ClerkFind_OpenFailed"); } }
        public static string ClerkFind_ConfirmOpen { get { return Get("ClerkFind_ConfirmOpen"); } }
        public static string ClerkFind_SavedCopy { get { return Get("ClerkFind_SavedCopy"); } }
        public static string ClerkFind_SaveCopyFailed { get { return Get("ClerkFind_SaveCopyFailed"); } }
        /// <summary>
        /// ClerkFind_SaveFilter is returned exactly as Get produces it. Any format a caller needs
        /// from this text depends on the value behind the key, not on code here.
        /// </summary>
        public static string ClerkFind_SaveFilter { get { return Get("ClerkFind_SaveFilter"); } }
        /// <summary>
        /// The ClerkPreview_ group uses the same suffix pattern: _Form_Text, _Label..._Text, and
        /// _Button..._Text or _ToolTip. The full name, suffix included, is the key that Get
        /// receives.
        /// </summary>
        public static string ClerkPreview_Form_Text { get { return Get("ClerkPreview_Form_Text"); } }
        public static string ClerkPreview_LabelPageTitle_Text { get { return Get("ClerkPreview_LabelPageTitle_Text"); } }
        public static string ClerkPreview_LabelNote_Text { get { return Get("ClerkPreview_LabelNote_Text"); } }
        public static string ClerkPreview_ButtonClose_Text { get { return Get("ClerkPreview_ButtonClose_Text"); } }
        public static string ClerkPreview_ButtonClose_ToolTip { get { return Get("ClerkPreview_ButtonClose_ToolTip"); } }
        /// <summary>
        /// The ClerkDuplicate_ keys come in Yes and No button pairs. The four button properties
        /// make four separate Get calls when all of them are read.
        /// </summary>
        public static string ClerkDuplicate_Form_Text { get { return Get("ClerkDuplicate_Form_Text"); } }
        public static string ClerkDuplicate_LabelPageTitle_Text { get { return Get("ClerkDuplicate_LabelPageTitle_Text"); } }
        public static string ClerkDuplicate_ButtonYes_Text { get { return Get("ClerkDuplicate_ButtonYes_Text"); } }
        public static string ClerkDuplicate_ButtonYes_ToolTip { get { return Get("ClerkDuplicate_ButtonYes_ToolTip"); } }
        public static string ClerkDuplicate_ButtonNo_Text { get { return Get("ClerkDuplicate_ButtonNo_Text"); } }
        public static string ClerkDuplicate_ButtonNo_ToolTip { get { return Get("ClerkDuplicate_ButtonNo_ToolTip"); } }
        /// <summary>
        /// The ClerkDocuments_ button keys appear here, while the ClerkDocuments_ tab keys are
        /// split across other places in the list. Their position in the file has no effect, because
        /// each property is looked up only by its own literal.
        /// </summary>
        public static string ClerkDocuments_ButtonSettings_Text { get { return Get("ClerkDocuments_ButtonSettings_Text"); } }
        public static string ClerkDocuments_ButtonSettings_ToolTip { get { return Get("ClerkDocuments_ButtonSettings_ToolTip"); } }
        public static string ClerkDocuments_ButtonHelp_Text { get { return Get("ClerkDocuments_ButtonHelp_Text"); } }
        public static string ClerkDocuments_ButtonHelp_ToolTip { get { return Get("ClerkDocuments_ButtonHelp_ToolTip"); } }
        public static string ClerkDocuments_ButtonPrint_Text { get { return Get("ClerkDocuments_ButtonPrint_Text"); } }
        public static string ClerkDocuments_ButtonPrint_ToolTip { get { return Get("ClerkDocuments_ButtonPrint_ToolTip"); } }
        public static string ClerkDocuments_ButtonClose_Text { get { return Get("ClerkDocuments_ButtonClose_Text"); } }
        public static string ClerkDocuments_ButtonClose_ToolTip { get { return Get("ClerkDocuments_ButtonClose_ToolTip"); } }
        /// <summary>
        /// The three ClerkPrint_ keys here, together with ClerkPrint_Skipped further down, share a
        /// prefix but are otherwise unrelated lookups. No getter refers to another one.
        /// </summary>
        public static string ClerkPrint_NoApp { get { return Get("ClerkPrint_NoApp"); } }
        public static string ClerkPrint_Dialog { get { return Get("ClerkPrint_Dialog"); } }
        public static string ClerkPrint_Printer { get { return Get("ClerkPrint_Printer"); } }
        /// <summary>
        /// The ClerkPrintChoice_ keys cover a title, a prompt and three buttons. Each button has
        /// separate Text and ToolTip keys, for eight properties in all.
        /// </summary>
        public static string ClerkPrintChoice_Form_Text { get { return Get("ClerkPrintChoice_Form_Text"); } }
        public static string ClerkPrintChoice_LabelPageTitle_Text { get { return Get("ClerkPrintChoice_LabelPageTitle_Text"); } }
        public static string ClerkPrintChoice_LabelPrompt_Text { get { return Get("ClerkPrintChoice_LabelPrompt_Text"); } }
        public static string ClerkPrintChoice_ButtonMain_Text { get { return Get("ClerkPrintChoice_ButtonMain_Text"); } }
        public static string ClerkPrintChoice_ButtonMain_ToolTip { get { return Get("ClerkPrintChoice_ButtonMain_ToolTip"); } }
        public static string ClerkPrintChoice_ButtonAll_Text { get { return Get("ClerkPrintChoice_ButtonAll_Text"); } }
        public static string ClerkPrintChoice_ButtonAll_ToolTip { get { return Get("ClerkPrintChoice_ButtonAll_ToolTip"); } }
        public static string ClerkPrintChoice_ButtonCancel_Text { get { return Get("ClerkPrintChoice_ButtonCancel_Text"); } }
        public static string ClerkPrintChoice_ButtonCancel_ToolTip { get { return Get("ClerkPrintChoice_ButtonCancel_ToolTip"); } }
        /// <summary>
        /// The ClerkQr_ block has seven properties for controls, followed by ClerkQr_NoSite and
        /// ClerkQr_Failed.
        /// </summary>
        public static string ClerkQr_Form_Text { get { return Get("ClerkQr_Form_Text"); } }
        public static string ClerkQr_LabelPageTitle_Text { get { return Get("ClerkQr_LabelPageTitle_Text"); } }
        public static string ClerkQr_LabelNote_Text { get { return Get("ClerkQr_LabelNote_Text"); } }
        public static string ClerkQr_ButtonPrint_Text { get { return Get("ClerkQr_ButtonPrint_Text"); } }
        public static string ClerkQr_ButtonPrint_ToolTip { get { return Get("ClerkQr_ButtonPrint_ToolTip"); } }
        public static string ClerkQr_ButtonClose_Text { get { return Get("ClerkQr_ButtonClose_Text"); } }
        public static string ClerkQr_ButtonClose_ToolTip { get { return Get("ClerkQr_ButtonClose_ToolTip"); } }
        public static string ClerkQr_NoSite { get { return Get("ClerkQr_NoSite"); } }
        public static string ClerkQr_Failed { get { return Get("ClerkQr_Failed"); } }
        /// <summary>
        /// ClerkPrint_Skipped sits between two ClerkQr_ members, but its key still begins with
        /// ClerkPrint_. The literal, not the property's position in the file, decides what is
        /// looked up.
        /// </summary>
        public static string ClerkPrint_Skipped { get { return Get("ClerkPrint_Skipped"); } }
        public static string ClerkQr_PrintFailed { get { return Get("ClerkQr_PrintFailed"); } }
        /// <summary>
        /// The ClerkDocumentsHelp_ block runs to ClerkDocumentsHelp_ButtonUserManual_ToolTip, and
        /// one more member with this prefix appears lower down. All of them are looked up
        /// independently.
        /// </summary>
        public static string ClerkDocumentsHelp_Form_Text { get { return Get("ClerkDocumentsHelp_Form_Text"); } }
        public static string ClerkDocumentsHelp_LabelBrand_Text { get { return Get("ClerkDocumentsHelp_LabelBrand_Text"); } }
        public static string ClerkDocumentsHelp_LabelPageTitle_Text { get { return Get("ClerkDocumentsHelp_LabelPageTitle_Text"); } }
        /// <summary>
        /// ClerkDocumentsHelp_Body is one key like every other. Text of any length behind it is
        /// fetched by a single Get call each time the property is read.
        /// </summary>
        public static string ClerkDocumentsHelp_Body { get { return Get("ClerkDocumentsHelp_Body"); } }
        public static string ClerkDocumentsHelp_ButtonAnnunciate_Text { get { return Get("ClerkDocumentsHelp_ButtonAnnunciate_Text"); } }
        public static string ClerkDocumentsHelp_ButtonAnnunciate_ToolTip { get { return Get("ClerkDocumentsHelp_ButtonAnnunciate_ToolTip"); } }
        public static string ClerkDocumentsHelp_ButtonClose_Text { get { return Get("ClerkDocumentsHelp_ButtonClose_Text"); } }
        public static string ClerkDocumentsHelp_ButtonClose_ToolTip { get { return Get("ClerkDocumentsHelp_ButtonClose_ToolTip"); } }
        public static string ClerkDocumentsHelp_ButtonUserManual_Text { get { return Get("ClerkDocumentsHelp_ButtonUserManual_Text"); } }
        public static string ClerkDocumentsHelp_ButtonUserManual_ToolTip { get { return Get("ClerkDocumentsHelp_ButtonUserManual_ToolTip"); } }
        /// <summary>
        /// These two ClerkDocuments_ tab pairs repeat the Text and ToolTip pattern used for the
        /// File and Find tabs near the top of the file.
        /// </summary>
        public static string ClerkDocuments_TabPageChecklist_Text { get { return Get("ClerkDocuments_TabPageChecklist_Text"); } }
        public static string ClerkDocuments_TabPageChecklist_ToolTip { get { return Get("ClerkDocuments_TabPageChecklist_ToolTip"); } }
        public static string ClerkDocuments_TabPageMeetings_Text { get { return Get("ClerkDocuments_TabPageMeetings_Text"); } }
        public static string ClerkDocuments_TabPageMeetings_ToolTip { get { return Get("ClerkDocuments_TabPageMeetings_ToolTip"); } }
        /// <summary>
        /// The ClerkMeet_ block is the largest in the file. It reaches from the Upcoming button
        /// down to ClerkMeet_FindAll, and every property in it is a plain Get call with its own
        /// name as the key.
        /// </summary>
        public static string ClerkMeet_ButtonUpcoming_Text { get { return Get("ClerkMeet_ButtonUpcoming_Text"); } }
        public static string ClerkMeet_ButtonUpcoming_ToolTip { get { return Get("ClerkMeet_ButtonUpcoming_ToolTip"); } }
        public static string ClerkMeet_ButtonPast_Text { get { return Get("ClerkMeet_ButtonPast_Text"); } }
        public static string ClerkMeet_ButtonPast_ToolTip { get { return Get("ClerkMeet_ButtonPast_ToolTip"); } }
        public static string ClerkMeet_List_ToolTip { get { return Get("ClerkMeet_List_ToolTip"); } }
        public static string ClerkMeet_ButtonNew_Text { get { return Get("ClerkMeet_ButtonNew_Text"); } }
        public static string ClerkMeet_ButtonNew_ToolTip { get { return Get("ClerkMeet_ButtonNew_ToolTip"); } }
        public static string ClerkMeet_ButtonLink_Text { get { return Get("ClerkMeet_ButtonLink_Text"); } }
        public static string ClerkMeet_ButtonLink_ToolTip { get { return Get("ClerkMeet_ButtonLink_ToolTip"); } }
        public static string ClerkMeet_ButtonCalendarAdd_Text { get { return Get("ClerkMeet_ButtonCalendarAdd_Text"); } }
        public static string ClerkMeet_ButtonCalendarAdd_ToolTip { get { return Get("ClerkMeet_ButtonCalendarAdd_ToolTip"); } }
        public static string ClerkMeet_ButtonCalendarDismiss_Text { get { return Get("ClerkMeet_ButtonCalendarDismiss_Text"); } }
        public static string ClerkMeet_ButtonCalendarDismiss_ToolTip { get { return Get("ClerkMeet_ButtonCalendarDismiss_ToolTip"); } }
        public static string ClerkMeet_ButtonCalendarUpdate_Text { get { return Get("ClerkMeet_ButtonCalendarUpdate_Text"); } }
        public static string ClerkMeet_ButtonCalendarUpdate_ToolTip { get { return Get("ClerkMeet_ButtonCalendarUpdate_ToolTip"); } }
        /// <summary>
        /// ClerkMeet_FromCalendar through ClerkMeet_CalendarNotSetUp are bare message keys, with no
        /// control suffix such as _Text or _ToolTip.
        /// </summary>
        public static string ClerkMeet_FromCalendar { get { return Get("ClerkMeet_FromCalendar"); } }
        public static string ClerkMeet_CalendarUnread { get { return Get("ClerkMeet_CalendarUnread"); } }
        public static string ClerkMeet_CalendarChanged { get { return Get("ClerkMeet_CalendarChanged"); } }
        public static string ClerkMeet_CalendarNotSetUp { get { return Get("ClerkMeet_CalendarNotSetUp"); } }
        /// <summary>
        /// The Label and Text or Combo keys that follow pair a label caption with the tooltip of
        /// the input beside it. Each half is still a separate lookup.
        /// </summary>
        public static string ClerkMeet_LabelTitle_Text { get { return Get("ClerkMeet_LabelTitle_Text"); } }
        public static string ClerkMeet_TextTitle_ToolTip { get { return Get("ClerkMeet_TextTitle_ToolTip"); } }
        public static string ClerkMeet_CalendarAdded { get { return Get("ClerkMeet_CalendarAdded"); } }
        public static string ClerkMeet_NeedSuggestion { get { return Get("ClerkMeet_NeedSuggestion"); } }
        public static string ClerkMeet_UpdateNeedsMeeting { get { return Get("ClerkMeet_UpdateNeedsMeeting"); } }
        public static string ClerkMeet_NoCalendarChange { get { return Get("ClerkMeet_NoCalendarChange"); } }
        public static string ClerkMeet_ButtonSave_Text { get { return Get("ClerkMeet_ButtonSave_Text"); } }
        public static string ClerkMeet_ButtonSave_ToolTip { get { return Get("ClerkMeet_ButtonSave_ToolTip"); } }
        /// <summary>
        /// For the Kind, Date, Year and Until fields, the _Text key and the _ToolTip key of each
        /// field are independent. Dropping one property does not affect the other.
        /// </summary>
        public static string ClerkMeet_LabelKind_Text { get { return Get("ClerkMeet_LabelKind_Text"); } }
        public static string ClerkMeet_ComboKind_ToolTip { get { return Get("ClerkMeet_ComboKind_ToolTip"); } }
        public static string ClerkMeet_LabelDate_Text { get { return Get("ClerkMeet_LabelDate_Text"); } }
        public static string ClerkMeet_CalendarDate_ToolTip { get { return Get("ClerkMeet_CalendarDate_ToolTip"); } }
        public static string ClerkMeet_LabelYear_Text { get { return Get("ClerkMeet_LabelYear_Text"); } }
        public static string ClerkMeet_NumericYear_ToolTip { get { return Get("ClerkMeet_NumericYear_ToolTip"); } }
        public static string ClerkMeet_CheckUntil_Text { get { return Get("ClerkMeet_CheckUntil_Text"); } }
        public static string ClerkMeet_CheckUntil_ToolTip { get { return Get("ClerkMeet_CheckUntil_ToolTip"); } }
        public static string ClerkMeet_LabelUntilYear_Text { get { return Get("ClerkMeet_LabelUntilYear_Text"); } }
        public static string ClerkMeet_NumericUntilYear_ToolTip { get { return Get("ClerkMeet_NumericUntilYear_ToolTip"); } }
        public static string ClerkMeet_CalendarUntil_ToolTip { get { return Get("ClerkMeet_CalendarUntil_ToolTip"); } }
        public static string ClerkMeet_LabelTime_Text { get { return Get("ClerkMeet_LabelTime_Text"); } }
        public static string ClerkMeet_PickerTime_ToolTip { get { return Get("ClerkMeet_PickerTime_ToolTip"); } }
        public static string ClerkMeet_LabelPlace_Text { get { return Get("ClerkMeet_LabelPlace_Text"); } }
        public static string ClerkMeet_TextPlace_ToolTip { get { return Get("ClerkMeet_TextPlace_ToolTip"); } }
        /// <summary>
        /// ClerkMeet_ComboQuorum_ToolTip and ClerkMeet_NumericQuorum_ToolTip are distinct keys,
        /// even though both sit under the quorum label.
        /// </summary>
        public static string ClerkMeet_LabelQuorum_Text { get { return Get("ClerkMeet_LabelQuorum_Text"); } }
        public static string ClerkMeet_ComboQuorum_ToolTip { get { return Get("ClerkMeet_ComboQuorum_ToolTip"); } }
        public static string ClerkMeet_NumericQuorum_ToolTip { get { return Get("ClerkMeet_NumericQuorum_ToolTip"); } }
        public static string ClerkMeet_LabelStatus_Text { get { return Get("ClerkMeet_LabelStatus_Text"); } }
        public static string ClerkMeet_ComboStatus_ToolTip { get { return Get("ClerkMeet_ComboStatus_ToolTip"); } }
        /// <summary>
        /// ClerkMeet_QuorumCount and ClerkMeet_QuorumPercent pass their own names to Get. Whatever
        /// form the returned text takes depends on the value stored under each key, not on this
        /// code.
        /// </summary>
        public static string ClerkMeet_QuorumCount { get { return Get("ClerkMeet_QuorumCount"); } }
        public static string ClerkMeet_QuorumPercent { get { return Get("ClerkMeet_QuorumPercent"); } }
        /// <summary>
        /// Each of the four status properties is a separate lookup. For example, reading
        /// ClerkMeet_StatusCancelled calls Get("ClerkMeet_StatusCancelled").
        /// </summary>
        public static string ClerkMeet_StatusPlanned { get { return Get("ClerkMeet_StatusPlanned"); } }
        public static string ClerkMeet_StatusHeld { get { return Get("ClerkMeet_StatusHeld"); } }
        public static string ClerkMeet_StatusClosed { get { return Get("ClerkMeet_StatusClosed"); } }
        public static string ClerkMeet_StatusCancelled { get { return Get("ClerkMeet_StatusCancelled"); } }
        /// <summary>
        /// ClerkMeet_QuorumLine, ClerkMeet_MembersLine and ClerkMeet_MembersUnknown are fetched as
        /// returned. Any placeholders in their text are filled in by callers, not here.
        /// </summary>
        public static string ClerkMeet_QuorumLine { get { return Get("ClerkMeet_QuorumLine"); } }
        public static string ClerkMeet_MembersLine { get { return Get("ClerkMeet_MembersLine"); } }
        public static string ClerkMeet_MembersUnknown { get { return Get("ClerkMeet_MembersUnknown"); } }
        public static string ClerkMeet_NeedKind { get { return Get("ClerkMeet_NeedKind"); } }
        public static string ClerkMeet_Saved { get { return Get("ClerkMeet_Saved"); } }
        public static string ClerkMeet_SaveFailed { get { return Get("ClerkMeet_SaveFailed"); } }
        /// <summary>
        /// ClerkMeet_ClosedBit, ClerkMeet_Met and ClerkMeet_Missed follow the same rule: one
        /// literal and one Get call on each read.
        /// </summary>
        public static string ClerkMeet_ClosedBit { get { return Get("ClerkMeet_ClosedBit"); } }
        public static string ClerkMeet_Met { get { return Get("ClerkMeet_Met"); } }
        public static string ClerkMeet_Missed { get { return Get("ClerkMeet_Missed"); } }
        public static string ClerkMeet_LabelFind_Text { get { return Get("ClerkMeet_LabelFind_Text"); } }
        public static string ClerkMeet_ComboFind_ToolTip { get { return Get("ClerkMeet_ComboFind_ToolTip"); } }
        public static string ClerkMeet_FindAll { get { return Get("ClerkMeet_FindAll"); } }
        /// <summary>
        /// The ClerkLink_ block runs from the form title through ClerkLink_Group, and every key in
        /// it begins with ClerkLink_.
        /// </summary>
        public static string ClerkLink_Form_Text { get { return Get("ClerkLink_Form_Text"); } }
        public static string ClerkLink_Intro { get { return Get("ClerkLink_Intro"); } }
        public static string ClerkLink_List_ToolTip { get { return Get("ClerkLink_List_ToolTip"); } }
        public static string ClerkLink_LabelMeeting_Text { get { return Get("ClerkLink_LabelMeeting_Text"); } }
        public static string ClerkLink_ComboMeeting_ToolTip { get { return Get("ClerkLink_ComboMeeting_ToolTip"); } }
        public static string ClerkLink_LabelKind_Text { get { return Get("ClerkLink_LabelKind_Text"); } }
        public static string ClerkLink_ComboKind_ToolTip { get { return Get("ClerkLink_ComboKind_ToolTip"); } }
        public static string ClerkLink_ButtonLink_Text { get { return Get("ClerkLink_ButtonLink_Text"); } }
        public static string ClerkLink_ButtonLink_ToolTip { get { return Get("ClerkLink_ButtonLink_ToolTip"); } }
        public static string ClerkLink_ButtonCreate_Text { get { return Get("ClerkLink_ButtonCreate_Text"); } }
        public static string ClerkLink_ButtonCreate_ToolTip { get { return Get("ClerkLink_ButtonCreate_ToolTip"); } }
        public static string ClerkLink_ButtonClose_Text { get { return Get("ClerkLink_ButtonClose_Text"); } }
        public static string ClerkLink_ButtonClose_ToolTip { get { return Get("ClerkLink_ButtonClose_ToolTip"); } }
        /// <summary>
        /// ClerkLink_ConfirmLink and ClerkLink_ConfirmCreate are separate keys, so the text for
        /// each is looked up on its own.
        /// </summary>
        public static string ClerkLink_ConfirmLink { get { return Get("ClerkLink_ConfirmLink"); } }
        public static string ClerkLink_ConfirmCreate { get { return Get("ClerkLink_ConfirmCreate"); } }
        public static string ClerkLink_NeedGroup { get { return Get("ClerkLink_NeedGroup"); } }
        public static string ClerkLink_NeedMeeting { get { return Get("ClerkLink_NeedMeeting"); } }
        public static string ClerkLink_NeedKind { get { return Get("ClerkLink_NeedKind"); } }
        public static string ClerkLink_None { get { return Get("ClerkLink_None"); } }
        public static string ClerkLink_Linked { get { return Get("ClerkLink_Linked"); } }
        public static string ClerkLink_Group { get { return Get("ClerkLink_Group"); } }
        /// <summary>
        /// The ClerkSettings_ members are split across this file. Their names are still unique
        /// within the prefix, and that is all the compiler requires of them.
        /// </summary>
        public static string ClerkSettings_CheckIsMeeting_Text { get { return Get("ClerkSettings_CheckIsMeeting_Text"); } }
        public static string ClerkSettings_CheckIsMeeting_ToolTip { get { return Get("ClerkSettings_CheckIsMeeting_ToolTip"); } }
        public static string ClerkSettings_TabMeetingKinds_Text { get { return Get("ClerkSettings_TabMeetingKinds_Text"); } }
        public static string ClerkSettings_TabMeetingKinds_ToolTip { get { return Get("ClerkSettings_TabMeetingKinds_ToolTip"); } }
        public static string ClerkSettings_LabelKindsIntro { get { return Get("ClerkSettings_LabelKindsIntro"); } }
        public static string ClerkSettings_ListKinds_ToolTip { get { return Get("ClerkSettings_ListKinds_ToolTip"); } }
        /// <summary>
        /// Like the quorum keys in ClerkMeet_, ClerkSettings_ uses separate Combo and Numeric
        /// tooltip keys.
        /// </summary>
        public static string ClerkSettings_LabelQuorum_Text { get { return Get("ClerkSettings_LabelQuorum_Text"); } }
        public static string ClerkSettings_ComboQuorum_ToolTip { get { return Get("ClerkSettings_ComboQuorum_ToolTip"); } }
        public static string ClerkSettings_NumericQuorum_ToolTip { get { return Get("ClerkSettings_NumericQuorum_ToolTip"); } }
        public static string ClerkSettings_LabelPlace_Text { get { return Get("ClerkSettings_LabelPlace_Text"); } }
        public static string ClerkSettings_TextPlace_ToolTip { get { return Get("ClerkSettings_TextPlace_ToolTip"); } }
        public static string ClerkSettings_LabelTime_Text { get { return Get("ClerkSettings_LabelTime_Text"); } }
        public static string ClerkSettings_PickerTime_ToolTip { get { return Get("ClerkSettings_PickerTime_ToolTip"); } }
        public static string ClerkSettings_LabelCalendar_Text { get { return Get("ClerkSettings_LabelCalendar_Text"); } }
        public static string ClerkSettings_TextCalendar_ToolTip { get { return Get("ClerkSettings_TextCalendar_ToolTip"); } }
        public static string ClerkSettings_ButtonSaveKind_Text { get { return Get("ClerkSettings_ButtonSaveKind_Text"); } }
        public static string ClerkSettings_ButtonSaveKind_ToolTip { get { return Get("ClerkSettings_ButtonSaveKind_ToolTip"); } }
        /// <summary>
        /// ClerkSettings_KindSaved and ClerkSettings_NeedKind are message keys with no control
        /// suffix.
        /// </summary>
        public static string ClerkSettings_KindSaved { get { return Get("ClerkSettings_KindSaved"); } }
        public static string ClerkSettings_NeedKind { get { return Get("ClerkSettings_NeedKind"); } }
        /// <summary>
        /// In the ClerkDoc_Type_ keys, the part after the prefix is written in lowercase with
        /// underscores. That exact spelling is what reaches Get, so changing its case or its
        /// underscores changes the key.
        /// </summary>
        public static string ClerkDoc_Type_business_conference { get { return Get("ClerkDoc_Type_business_conference"); } }
        public static string ClerkDoc_Type_board_meeting { get { return Get("ClerkDoc_Type_board_meeting"); } }
        public static string ClerkDoc_Type_committee_meeting { get { return Get("ClerkDoc_Type_committee_meeting"); } }
        public static string ClerkDoc_Type_agenda { get { return Get("ClerkDoc_Type_agenda"); } }
        public static string ClerkDoc_Type_attendance_roll { get { return Get("ClerkDoc_Type_attendance_roll"); } }
        public static string ClerkDoc_Type_meeting_report { get { return Get("ClerkDoc_Type_meeting_report"); } }
        /// <summary>
        /// The ClerkChecklist_ block covers an intro label, a list, three column headers and a
        /// status combo. These are followed by message keys down to ClerkChecklist_MarkDenied.
        /// </summary>
        public static string ClerkChecklist_LabelIntro_Text { get { return Get("ClerkChecklist_LabelIntro_Text"); } }
        public static string ClerkChecklist_ListChecklist_ToolTip { get { return Get("ClerkChecklist_ListChecklist_ToolTip"); } }
        public static string ClerkChecklist_ColumnDuty_Text { get { return Get("ClerkChecklist_ColumnDuty_Text"); } }
        public static string ClerkChecklist_ColumnDue_Text { get { return Get("ClerkChecklist_ColumnDue_Text"); } }
        public static string ClerkChecklist_ColumnStatus_Text { get { return Get("ClerkChecklist_ColumnStatus_Text"); } }
        public static string ClerkChecklist_LabelMark_Text { get { return Get("ClerkChecklist_LabelMark_Text"); } }
        public static string ClerkChecklist_ComboStatus_ToolTip { get { return Get("ClerkChecklist_ComboStatus_ToolTip"); } }
        /// <summary>
        /// ClerkChecklist_NotStarted, ClerkChecklist_InProgress and ClerkChecklist_Done are three
        /// separate lookups, one for each status text.
        /// </summary>
        public static string ClerkChecklist_NotStarted { get { return Get("ClerkChecklist_NotStarted"); } }
        public static string ClerkChecklist_InProgress { get { return Get("ClerkChecklist_InProgress"); } }
        public static string ClerkChecklist_Done { get { return Get("ClerkChecklist_Done"); } }
        public static string ClerkChecklist_EachMeeting { get { return Get("ClerkChecklist_EachMeeting"); } }
        public static string ClerkChecklist_NoDueDate { get { return Get("ClerkChecklist_NoDueDate"); } }
        public static string ClerkChecklist_OfferDone { get { return Get("ClerkChecklist_OfferDone"); } }
        public static string ClerkChecklist_MarkFailed { get { return Get("ClerkChecklist_MarkFailed"); } }
        public static string ClerkChecklist_MarkDenied { get { return Get("ClerkChecklist_MarkDenied"); } }
        /// <summary>
        /// This key carries the ClerkDocumentsHelp_ prefix even though it sits outside that block.
        /// Its place in the file changes nothing.
        /// </summary>
        public static string ClerkDocumentsHelp_RichTextHelp_ToolTip { get { return Get("ClerkDocumentsHelp_RichTextHelp_ToolTip"); } }
        /// <summary>
        /// The ClerkDocumentsSettings_ form keys use the same _Form_Text, _Label..._Text and
        /// _Button..._Text or _ToolTip pattern as the other form blocks.
        /// </summary>
        public static string ClerkDocumentsSettings_Form_Text { get { return Get("ClerkDocumentsSettings_Form_Text"); } }
        public static string ClerkDocumentsSettings_LabelBrand_Text { get { return Get("ClerkDocumentsSettings_LabelBrand_Text"); } }
        public static string ClerkDocumentsSettings_LabelPageTitle_Text { get { return Get("ClerkDocumentsSettings_LabelPageTitle_Text"); } }
        public static string ClerkDocumentsSettings_ButtonClose_Text { get { return Get("ClerkDocumentsSettings_ButtonClose_Text"); } }
        public static string ClerkDocumentsSettings_ButtonClose_ToolTip { get { return Get("ClerkDocumentsSettings_ButtonClose_ToolTip"); } }
        /// <summary>
        /// ClerkSettings_ resumes here with the types tab and its fields, each one a separate Get
        /// call.
        /// </summary>
        public static string ClerkSettings_TabTypes_Text { get { return Get("ClerkSettings_TabTypes_Text"); } }
        public static string ClerkSettings_TabTypes_ToolTip { get { return Get("ClerkSettings_TabTypes_ToolTip"); } }
        public static string ClerkSettings_LabelTypesIntro_Text { get { return Get("ClerkSettings_LabelTypesIntro_Text"); } }
        public static string ClerkSettings_ListTypes_ToolTip { get { return Get("ClerkSettings_ListTypes_ToolTip"); } }
        public static string ClerkSettings_LabelTypeName_Text { get { return Get("ClerkSettings_LabelTypeName_Text"); } }
        public static string ClerkSettings_TextTypeName_ToolTip { get { return Get("ClerkSettings_TextTypeName_ToolTip"); } }
        /// <summary>
        /// ClerkSettings_CheckRequiresMeeting and ClerkSettings_CheckRequiresMember each have their
        /// own Text and ToolTip keys, which makes four lookups for the two check boxes.
        /// </summary>
        public static string ClerkSettings_CheckRequiresMeeting_Text { get { return Get("ClerkSettings_CheckRequiresMeeting_Text"); } }
        public static string ClerkSettings_CheckRequiresMeeting_ToolTip { get { return Get("ClerkSettings_CheckRequiresMeeting_ToolTip"); } }
        public static string ClerkSettings_CheckRequiresMember_Text { get { return Get("ClerkSettings_CheckRequiresMember_Text"); } }
        public static string ClerkSettings_CheckRequiresMember_ToolTip { get { return Get("ClerkSettings_CheckRequiresMember_ToolTip"); } }
        public static string ClerkSettings_LabelTypeSort_Text { get { return Get("ClerkSettings_LabelTypeSort_Text"); } }
        public static string ClerkSettings_NumericTypeSort_ToolTip { get { return Get("ClerkSettings_NumericTypeSort_ToolTip"); } }
        /// <summary>
        /// ClerkSettings_CheckTypeActive_Text is the last member here. Like the others, it returns
        /// Get's result for its own name on every read.
        /// </summary>
        public static string ClerkSettings_CheckTypeActive_Text { get { return Get("ClerkSettings_CheckTypeActive_Text"); } }
    }
}
