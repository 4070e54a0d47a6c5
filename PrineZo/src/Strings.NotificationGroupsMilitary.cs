/*
 * Exposes read-only static string properties on the partial class Strings, and each one passes its
 * own identifier to Get and returns whatever Get gives back. The getters are expression-bodied, so
 * Get runs again on every read, and this file adds no fields or state of its own. Most names join
 * three parts with underscores: a prefix, a middle part such as LabelStatus or ButtonHelp, and a
 * suffix such as Text, ToolTip, AccessibleName or Title. Nothing here depends on the order in
 * which the properties are read.
 */
namespace PrineZo;

public static partial class Strings
{
    /// <summary>
    /// nameof yields only the simple identifier, so the argument here is
    /// "LorleVelPdfView_LabelStatus_Text" and not a name qualified with PrineZo or Strings.
    /// Renaming this property therefore changes the string handed to Get, and nothing else in the
    /// line has to change for that to happen.
    /// </summary>
    public static string LorleVelPdfView_LabelStatus_Text => Get(nameof(LorleVelPdfView_LabelStatus_Text));
    public static string Facilities_LabelFacilitiesTitle_Text => Get(nameof(Facilities_LabelFacilitiesTitle_Text));
    public static string Facilities_LabelFacilitiesHint_Text => Get(nameof(Facilities_LabelFacilitiesHint_Text));
    public static string Facilities_LabelPendingCount_Text => Get(nameof(Facilities_LabelPendingCount_Text));
    /// <summary>
    /// The help control has two properties, an AccessibleName here and a Text on the next line.
    /// Each passes a different argument to Get, so the two can return different strings. The same
    /// pair appears for NotificationGroups, SaveStreamToJetEngine, ChooseDatabase, Login and
    /// OfferingFunds.
    /// </summary>
    public static string Facilities_ButtonFacilitiesHelp_AccessibleName => Get(nameof(Facilities_ButtonFacilitiesHelp_AccessibleName));
    public static string Facilities_ButtonFacilitiesHelp_Text => Get(nameof(Facilities_ButtonFacilitiesHelp_Text));
    public static string Facilities_ButtonFacilitiesClose_Text => Get(nameof(Facilities_ButtonFacilitiesClose_Text));
    public static string Facilities_LabelBrand_Text => Get(nameof(Facilities_LabelBrand_Text));
    public static string Facilities_LabelPageTitle_Text => Get(nameof(Facilities_LabelPageTitle_Text));
    public static string Facilities_Form_Text => Get(nameof(Facilities_Form_Text));
    public static string EventRsvps_LabelBrand_Text => Get(nameof(EventRsvps_LabelBrand_Text));
    public static string EventRsvps_LabelPageTitle_Text => Get(nameof(EventRsvps_LabelPageTitle_Text));
    public static string EventRsvps_LabelExplanation_Text => Get(nameof(EventRsvps_LabelExplanation_Text));
    public static string EventRsvps_LabelCounts_Text => Get(nameof(EventRsvps_LabelCounts_Text));
    public static string EventRsvps_LabelGroup_Text => Get(nameof(EventRsvps_LabelGroup_Text));
    public static string EventRsvps_ButtonSaveGroup_Text => Get(nameof(EventRsvps_ButtonSaveGroup_Text));
    public static string EventRsvps_ButtonClose_Text => Get(nameof(EventRsvps_ButtonClose_Text));
    public static string EventRsvps_ButtonHelp_Text => Get(nameof(EventRsvps_ButtonHelp_Text));
    public static string EventRsvps_Form_Text => Get(nameof(EventRsvps_Form_Text));
    /// <summary>
    /// The SermonPointEditor entries have no Form_Text or LabelBrand members, unlike most other
    /// prefixes here. Each property stands alone, though, so no entry depends on another being
    /// present.
    /// </summary>
    public static string SermonPointEditor_LabelPoint_Text => Get(nameof(SermonPointEditor_LabelPoint_Text));
    public static string SermonPointEditor_ButtonMic_Text => Get(nameof(SermonPointEditor_ButtonMic_Text));
    public static string SermonPointEditor_ButtonRemove_Text => Get(nameof(SermonPointEditor_ButtonRemove_Text));
    public static string SermonPointEditor_LabelVerse_Text => Get(nameof(SermonPointEditor_LabelVerse_Text));
    public static string SermonPointEditor_ButtonAddSubPoint_Text => Get(nameof(SermonPointEditor_ButtonAddSubPoint_Text));
    public static string NotificationGroups_LabelBrand_Text => Get(nameof(NotificationGroups_LabelBrand_Text));
    public static string NotificationGroups_LabelPageTitle_Text => Get(nameof(NotificationGroups_LabelPageTitle_Text));
    /// <summary>
    /// Middle parts such as label1, label17 and label10 keep their lower-case start in the
    /// argument. For example, nameof here produces "NotificationGroups_label17_Text" exactly as
    /// written.
    /// </summary>
    public static string NotificationGroups_label1_Text => Get(nameof(NotificationGroups_label1_Text));
    public static string NotificationGroups_label17_Text => Get(nameof(NotificationGroups_label17_Text));
    public static string NotificationGroups_label10_Text => Get(nameof(NotificationGroups_label10_Text));
    public static string NotificationGroups_CheckBoxGroupActive_Text => Get(nameof(NotificationGroups_CheckBoxGroupActive_Text));
    public static string NotificationGroups_ToggleShowInBrowse_Text => Get(nameof(NotificationGroups_ToggleShowInBrowse_Text));
    public static string NotificationGroups_ToggleOpenForJoin_Text => Get(nameof(NotificationGroups_ToggleOpenForJoin_Text));
    public static string NotificationGroups_LabelSpots_Text => Get(nameof(NotificationGroups_LabelSpots_Text));
    /// <summary>
    /// This name has no suffix such as Text or Title after SpotsInvalid, so the string passed to
    /// Get is just the two-part "NotificationGroups_SpotsInvalid".
    /// </summary>
    public static string NotificationGroups_SpotsInvalid => Get(nameof(NotificationGroups_SpotsInvalid));

    public static string GroupJoin_ApprovedSubject => Get(nameof(GroupJoin_ApprovedSubject));
    public static string GroupJoin_ApprovedBody => Get(nameof(GroupJoin_ApprovedBody));
    public static string GroupJoin_DeclinedSubject => Get(nameof(GroupJoin_DeclinedSubject));
    public static string GroupJoin_DeclinedBody => Get(nameof(GroupJoin_DeclinedBody));
    /// <summary>
    /// This property ends the GroupJoin block. The blank line after it only separates the blocks
    /// visually and has no effect on the class.
    /// </summary>
    public static string GroupJoin_Unreadable => Get(nameof(GroupJoin_Unreadable));

    public static string TeamSetup_Volunteer_Text => Get(nameof(TeamSetup_Volunteer_Text));
    public static string TeamSetup_ToggleOpenSignup_Text => Get(nameof(TeamSetup_ToggleOpenSignup_Text));
    public static string TeamSetup_ToggleOpenSignup_ToolTip => Get(nameof(TeamSetup_ToggleOpenSignup_ToolTip));
    public static string TeamSetup_LabelReminder_Text => Get(nameof(TeamSetup_LabelReminder_Text));
    /// <summary>
    /// This ToolTip entry has no matching _Text entry for the same control in this file, so a
    /// lookup for a NumericReminder text string would need a new property.
    /// </summary>
    public static string TeamSetup_NumericReminder_ToolTip => Get(nameof(TeamSetup_NumericReminder_ToolTip));
    public static string TeamSetup_ToggleSkipSwap_Text => Get(nameof(TeamSetup_ToggleSkipSwap_Text));
    public static string TeamSetup_ToggleSkipSwap_ToolTip => Get(nameof(TeamSetup_ToggleSkipSwap_ToolTip));
    public static string TeamSetup_ToggleUnfilled_Text => Get(nameof(TeamSetup_ToggleUnfilled_Text));
    public static string TeamSetup_ToggleUnfilled_ToolTip => Get(nameof(TeamSetup_ToggleUnfilled_ToolTip));
    public static string TeamSetup_LabelLeader_Text => Get(nameof(TeamSetup_LabelLeader_Text));
    /// <summary>
    /// LeaderNone_Text sits beside ComboLeader_ToolTip but is a separate property with its own
    /// argument, so the two strings are fetched independently.
    /// </summary>
    public static string TeamSetup_LeaderNone_Text => Get(nameof(TeamSetup_LeaderNone_Text));
    public static string TeamSetup_ComboLeader_ToolTip => Get(nameof(TeamSetup_ComboLeader_ToolTip));

    /// <summary>
    /// The Volunteer block mirrors GroupJoin suffix for suffix. Renaming one of these properties
    /// changes only its own argument and leaves the matching GroupJoin or VolunteerSwap entry as it
    /// was.
    /// </summary>
    public static string Volunteer_ApprovedSubject => Get(nameof(Volunteer_ApprovedSubject));
    public static string Volunteer_ApprovedBody => Get(nameof(Volunteer_ApprovedBody));
    public static string Volunteer_DeclinedSubject => Get(nameof(Volunteer_DeclinedSubject));
    public static string Volunteer_DeclinedBody => Get(nameof(Volunteer_DeclinedBody));
    public static string Volunteer_Unreadable => Get(nameof(Volunteer_Unreadable));

    /// <summary>
    /// The VolunteerSwap block has the same five suffixes again. The prefix VolunteerSwap differs
    /// from Volunteer, so nameof keeps "VolunteerSwap_ApprovedSubject" and
    /// "Volunteer_ApprovedSubject" as separate arguments.
    /// </summary>
    public static string VolunteerSwap_ApprovedSubject => Get(nameof(VolunteerSwap_ApprovedSubject));
    public static string VolunteerSwap_ApprovedBody => Get(nameof(VolunteerSwap_ApprovedBody));
    public static string VolunteerSwap_DeclinedSubject => Get(nameof(VolunteerSwap_DeclinedSubject));
    public static string VolunteerSwap_DeclinedBody => Get(nameof(VolunteerSwap_DeclinedBody));
    public static string VolunteerSwap_Unreadable => Get(nameof(VolunteerSwap_Unreadable));
    public static string NotificationGroups_label4_Text => Get(nameof(NotificationGroups_label4_Text));
    public static string NotificationGroups_label3_Text => Get(nameof(NotificationGroups_label3_Text));
    public static string NotificationGroups_LabelMeets_Text => Get(nameof(NotificationGroups_LabelMeets_Text));
    public static string NotificationGroups_LabelWhere_Text => Get(nameof(NotificationGroups_LabelWhere_Text));
    public static string NotificationGroups_ButtonClearForm_Text => Get(nameof(NotificationGroups_ButtonClearForm_Text));
    public static string NotificationGroups_ButtonVirtualKeyboard_Text => Get(nameof(NotificationGroups_ButtonVirtualKeyboard_Text));
    public static string NotificationGroups_ButtonTabBack_Text => Get(nameof(NotificationGroups_ButtonTabBack_Text));
    public static string NotificationGroups_ButtonTabNext_Text => Get(nameof(NotificationGroups_ButtonTabNext_Text));
    public static string NotificationGroups_ButtonWebsitePosts_Text => Get(nameof(NotificationGroups_ButtonWebsitePosts_Text));
    public static string NotificationGroups_ButtonManageAssociations_Text => Get(nameof(NotificationGroups_ButtonManageAssociations_Text));
    /// <summary>
    /// This is the NotificationGroups pair of help properties: AccessibleName here and Text on the
    /// next line.
    /// </summary>
    public static string NotificationGroups_ButtonHelp_AccessibleName => Get(nameof(NotificationGroups_ButtonHelp_AccessibleName));
    public static string NotificationGroups_ButtonHelp_Text => Get(nameof(NotificationGroups_ButtonHelp_Text));
    public static string NotificationGroups_ButtonDeleteGroup_Text => Get(nameof(NotificationGroups_ButtonDeleteGroup_Text));
    public static string NotificationGroups_ButtonSaveGroup_Text => Get(nameof(NotificationGroups_ButtonSaveGroup_Text));
    public static string NotificationGroups_ButtonClose_Text => Get(nameof(NotificationGroups_ButtonClose_Text));
    public static string NotificationGroups_MakeTeam_Text => Get(nameof(NotificationGroups_MakeTeam_Text));
    public static string NotificationGroups_MakeTeam_Title => Get(nameof(NotificationGroups_MakeTeam_Title));
    public static string NotificationGroups_MakeTeam_Body => Get(nameof(NotificationGroups_MakeTeam_Body));
    public static string NotificationGroups_MakeTeam_Keep => Get(nameof(NotificationGroups_MakeTeam_Keep));
    public static string NotificationGroups_MakeTeam_Confirm => Get(nameof(NotificationGroups_MakeTeam_Confirm));
    public static string NotificationGroups_MakeTeam_NeedSave => Get(nameof(NotificationGroups_MakeTeam_NeedSave));
    public static string NotificationGroups_MakeTeam_NameUsed => Get(nameof(NotificationGroups_MakeTeam_NameUsed));
    public static string NotificationGroups_MakeTeam_Failed => Get(nameof(NotificationGroups_MakeTeam_Failed));
    public static string NotificationGroups_MakeTeam_Kept => Get(nameof(NotificationGroups_MakeTeam_Kept));
    public static string NotificationGroups_MakeTeam_Removed => Get(nameof(NotificationGroups_MakeTeam_Removed));
    public static string NotificationGroups_MakeTeam_Link => Get(nameof(NotificationGroups_MakeTeam_Link));
    public static string NotificationGroups_MakeTeam_Linked => Get(nameof(NotificationGroups_MakeTeam_Linked));
    /// <summary>
    /// LinkedTeam_Text, LinkedNone_Text, LinkedHint_Text and StandAloneHint_Text are four separate
    /// properties, so each is fetched on its own. None of them falls back to another inside this
    /// code.
    /// </summary>
    public static string NotificationGroups_LinkedTeam_Text => Get(nameof(NotificationGroups_LinkedTeam_Text));
    public static string NotificationGroups_LinkedNone_Text => Get(nameof(NotificationGroups_LinkedNone_Text));
    public static string NotificationGroups_LinkedHint_Text => Get(nameof(NotificationGroups_LinkedHint_Text));
    public static string NotificationGroups_StandAloneHint_Text => Get(nameof(NotificationGroups_StandAloneHint_Text));
    public static string NotificationGroups_Link_Title => Get(nameof(NotificationGroups_Link_Title));
    public static string NotificationGroups_Link_Confirm => Get(nameof(NotificationGroups_Link_Confirm));
    public static string NotificationGroups_Link_NeedSave => Get(nameof(NotificationGroups_Link_NeedSave));
    public static string NotificationGroups_Link_Failed => Get(nameof(NotificationGroups_Link_Failed));
    /// <summary>
    /// The Unlink entries use the same four suffixes as the start of the MakeTeam block (Title,
    /// Body, Keep, Confirm), but the different middle part makes every argument distinct.
    /// </summary>
    public static string NotificationGroups_Unlink_Title => Get(nameof(NotificationGroups_Unlink_Title));
    public static string NotificationGroups_Unlink_Body => Get(nameof(NotificationGroups_Unlink_Body));
    public static string NotificationGroups_Unlink_Keep => Get(nameof(NotificationGroups_Unlink_Keep));
    public static string NotificationGroups_Unlink_Confirm => Get(nameof(NotificationGroups_Unlink_Confirm));
    /// <summary>
    /// LinkedReadOnly and Form_Text close the NotificationGroups run. Like SpotsInvalid,
    /// LinkedReadOnly has no trailing suffix, so its argument is just
    /// "NotificationGroups_LinkedReadOnly".
    /// </summary>
    public static string NotificationGroups_LinkedReadOnly => Get(nameof(NotificationGroups_LinkedReadOnly));
    public static string NotificationGroups_Form_Text => Get(nameof(NotificationGroups_Form_Text));
    public static string SaveStreamToJetEngine_ButtonUploadToWebsite_Text => Get(nameof(SaveStreamToJetEngine_ButtonUploadToWebsite_Text));
    public static string SaveStreamToJetEngine_GroupBoxWorshipServiceDetails_Title => Get(nameof(SaveStreamToJetEngine_GroupBoxWorshipServiceDetails_Title));
    public static string SaveStreamToJetEngine_label3_Text => Get(nameof(SaveStreamToJetEngine_label3_Text));
    public static string SaveStreamToJetEngine_LabelSpeakersFullName_Text => Get(nameof(SaveStreamToJetEngine_LabelSpeakersFullName_Text));
    public static string SaveStreamToJetEngine_LabelSermonTitle_Text => Get(nameof(SaveStreamToJetEngine_LabelSermonTitle_Text));
    public static string SaveStreamToJetEngine_label1_Text => Get(nameof(SaveStreamToJetEngine_label1_Text));
    public static string SaveStreamToJetEngine_ButtonWorshipServiceClose_Text => Get(nameof(SaveStreamToJetEngine_ButtonWorshipServiceClose_Text));
    public static string SaveStreamToJetEngine_ButtonThumbnailFileOpen_Text => Get(nameof(SaveStreamToJetEngine_ButtonThumbnailFileOpen_Text));
    public static string SaveStreamToJetEngine_label4_Text => Get(nameof(SaveStreamToJetEngine_label4_Text));
    public static string SaveStreamToJetEngine_groupBox1_Title => Get(nameof(SaveStreamToJetEngine_groupBox1_Title));
    public static string SaveStreamToJetEngine_TextBoxThumbnailEdit_Text => Get(nameof(SaveStreamToJetEngine_TextBoxThumbnailEdit_Text));
    public static string SaveStreamToJetEngine_ButtonThumbnailEdit_Text => Get(nameof(SaveStreamToJetEngine_ButtonThumbnailEdit_Text));
    public static string SaveStreamToJetEngine_ButtonGenerateImage_Text => Get(nameof(SaveStreamToJetEngine_ButtonGenerateImage_Text));
    public static string SaveStreamToJetEngine_StatusStripImageStatus_Text => Get(nameof(SaveStreamToJetEngine_StatusStripImageStatus_Text));
    public static string SaveStreamToJetEngine_ButtonShowImages_Text => Get(nameof(SaveStreamToJetEngine_ButtonShowImages_Text));
    public static string SaveStreamToJetEngine_groupBox2_Title => Get(nameof(SaveStreamToJetEngine_groupBox2_Title));
    public static string SaveStreamToJetEngine_label2_Text => Get(nameof(SaveStreamToJetEngine_label2_Text));
    public static string SaveStreamToJetEngine_ButtonSermonNotesFileOpen_Text => Get(nameof(SaveStreamToJetEngine_ButtonSermonNotesFileOpen_Text));
    /// <summary>
    /// The middle part is spelled GrouBoxScripture, and nameof passes it through exactly as
    /// written, so the argument Get receives is "SaveStreamToJetEngine_GrouBoxScripture_Title".
    /// </summary>
    public static string SaveStreamToJetEngine_GrouBoxScripture_Title => Get(nameof(SaveStreamToJetEngine_GrouBoxScripture_Title));
    public static string SaveStreamToJetEngine_ButtonDeleteBibleReference_Text => Get(nameof(SaveStreamToJetEngine_ButtonDeleteBibleReference_Text));
    public static string SaveStreamToJetEngine_ButtonIncludeWholeChapter_Text => Get(nameof(SaveStreamToJetEngine_ButtonIncludeWholeChapter_Text));
    /// <summary>
    /// The numbered labels in this run (label1 to label7, label9, label10) are declared out of
    /// numeric order. Each is independent, so the order has no effect.
    /// </summary>
    public static string SaveStreamToJetEngine_label9_Text => Get(nameof(SaveStreamToJetEngine_label9_Text));
    public static string SaveStreamToJetEngine_ButtonAddScriptureReference_Text => Get(nameof(SaveStreamToJetEngine_ButtonAddScriptureReference_Text));
    public static string SaveStreamToJetEngine_label7_Text => Get(nameof(SaveStreamToJetEngine_label7_Text));
    public static string SaveStreamToJetEngine_label6_Text => Get(nameof(SaveStreamToJetEngine_label6_Text));
    public static string SaveStreamToJetEngine_label5_Text => Get(nameof(SaveStreamToJetEngine_label5_Text));
    public static string SaveStreamToJetEngine_ButtonCancel_Text => Get(nameof(SaveStreamToJetEngine_ButtonCancel_Text));
    public static string SaveStreamToJetEngine_LabelStatus_Text => Get(nameof(SaveStreamToJetEngine_LabelStatus_Text));
    public static string SaveStreamToJetEngine_ButtonSaveStreamHelp_AccessibleName => Get(nameof(SaveStreamToJetEngine_ButtonSaveStreamHelp_AccessibleName));
    public static string SaveStreamToJetEngine_ButtonSaveStreamHelp_Text => Get(nameof(SaveStreamToJetEngine_ButtonSaveStreamHelp_Text));
    public static string SaveStreamToJetEngine_GroupBoxAnnouncements_Title => Get(nameof(SaveStreamToJetEngine_GroupBoxAnnouncements_Title));
    public static string SaveStreamToJetEngine_ButtonAnnouncementsFileOpen_Text => Get(nameof(SaveStreamToJetEngine_ButtonAnnouncementsFileOpen_Text));
    public static string SaveStreamToJetEngine_label10_Text => Get(nameof(SaveStreamToJetEngine_label10_Text));
    public static string SaveStreamToJetEngine_groupBox3_Title => Get(nameof(SaveStreamToJetEngine_groupBox3_Title));
    public static string SaveStreamToJetEngine_GroupBoxMuxAssetTitle_Title => Get(nameof(SaveStreamToJetEngine_GroupBoxMuxAssetTitle_Title));
    public static string SaveStreamToJetEngine_LabelBrand_Text => Get(nameof(SaveStreamToJetEngine_LabelBrand_Text));
    public static string SaveStreamToJetEngine_LabelPageTitle_Text => Get(nameof(SaveStreamToJetEngine_LabelPageTitle_Text));
    public static string SaveStreamToJetEngine_Form_Text => Get(nameof(SaveStreamToJetEngine_Form_Text));
    public static string ChooseDatabase_LabelHeader_Text => Get(nameof(ChooseDatabase_LabelHeader_Text));
    public static string ChooseDatabase_CardChoice_Title => Get(nameof(ChooseDatabase_CardChoice_Title));
    public static string ChooseDatabase_LabelOwnServer_Text => Get(nameof(ChooseDatabase_LabelOwnServer_Text));
    public static string ChooseDatabase_LabelOwnPort_Text => Get(nameof(ChooseDatabase_LabelOwnPort_Text));
    public static string ChooseDatabase_LabelOwnDatabase_Text => Get(nameof(ChooseDatabase_LabelOwnDatabase_Text));
    public static string ChooseDatabase_LabelOwnUser_Text => Get(nameof(ChooseDatabase_LabelOwnUser_Text));
    public static string ChooseDatabase_LabelOwnPassword_Text => Get(nameof(ChooseDatabase_LabelOwnPassword_Text));
    public static string ChooseDatabase_ButtonTestConnection_Text => Get(nameof(ChooseDatabase_ButtonTestConnection_Text));
    public static string ChooseDatabase_ButtonUseServer_Text => Get(nameof(ChooseDatabase_ButtonUseServer_Text));
    public static string ChooseDatabase_LabelStatus_Text => Get(nameof(ChooseDatabase_LabelStatus_Text));
    public static string ChooseDatabase_ButtonInstall_Text => Get(nameof(ChooseDatabase_ButtonInstall_Text));
    public static string ChooseDatabase_ButtonServer_Text => Get(nameof(ChooseDatabase_ButtonServer_Text));
    public static string ChooseDatabase_ButtonHosted_Text => Get(nameof(ChooseDatabase_ButtonHosted_Text));
    public static string ChooseDatabase_ButtonExit_Text => Get(nameof(ChooseDatabase_ButtonExit_Text));
    public static string ChooseDatabase_ButtonHelp_AccessibleName => Get(nameof(ChooseDatabase_ButtonHelp_AccessibleName));
    public static string ChooseDatabase_ButtonHelp_Text => Get(nameof(ChooseDatabase_ButtonHelp_Text));
    public static string ChooseDatabase_Form_Text => Get(nameof(ChooseDatabase_Form_Text));
    /// <summary>
    /// The UsbCamera middle parts start with a lower-case letter (startButton, stopButton,
    /// snapshotButton, okButton, cancelButton), and that casing carries into the argument, for
    /// example "UsbCamera_startButton_Text".
    /// </summary>
    public static string UsbCamera_LabelBrand_Text => Get(nameof(UsbCamera_LabelBrand_Text));
    public static string UsbCamera_LabelPageTitle_Text => Get(nameof(UsbCamera_LabelPageTitle_Text));
    public static string UsbCamera_startButton_Text => Get(nameof(UsbCamera_startButton_Text));
    public static string UsbCamera_stopButton_Text => Get(nameof(UsbCamera_stopButton_Text));
    public static string UsbCamera_snapshotButton_Text => Get(nameof(UsbCamera_snapshotButton_Text));
    public static string UsbCamera_okButton_Text => Get(nameof(UsbCamera_okButton_Text));
    public static string UsbCamera_cancelButton_Text => Get(nameof(UsbCamera_cancelButton_Text));
    public static string UsbCamera_Form_Text => Get(nameof(UsbCamera_Form_Text));
    public static string Login_LabelBrand_Text => Get(nameof(Login_LabelBrand_Text));
    public static string Login_LabelPageTitle_Text => Get(nameof(Login_LabelPageTitle_Text));
    public static string Login_ButtonModuleHelp_AccessibleName => Get(nameof(Login_ButtonModuleHelp_AccessibleName));
    public static string Login_ButtonModuleHelp_Text => Get(nameof(Login_ButtonModuleHelp_Text));
    public static string Login_label1_Text => Get(nameof(Login_label1_Text));
    public static string Login_label2_Text => Get(nameof(Login_label2_Text));
    public static string Login_ButtonLogin_Text => Get(nameof(Login_ButtonLogin_Text));
    public static string Login_LabelChurch_Text => Get(nameof(Login_LabelChurch_Text));
    public static string Login_Form_Text => Get(nameof(Login_Form_Text));
    public static string Login_LabelBuildVersion_AccessibleName => Get(nameof(Login_LabelBuildVersion_AccessibleName));
    public static string Military_LabelInstructions_Text => Get(nameof(Military_LabelInstructions_Text));
    public static string Military_LabelList_Text => Get(nameof(Military_LabelList_Text));
    public static string Military_LabelName_Text => Get(nameof(Military_LabelName_Text));
    public static string Military_ButtonChoosePerson_Text => Get(nameof(Military_ButtonChoosePerson_Text));
    public static string Military_ButtonClearLink_Text => Get(nameof(Military_ButtonClearLink_Text));
    public static string Military_LabelPersonLink_Text => Get(nameof(Military_LabelPersonLink_Text));
    public static string Military_LabelRelationship_Text => Get(nameof(Military_LabelRelationship_Text));
    public static string Military_LabelBranch_Text => Get(nameof(Military_LabelBranch_Text));
    public static string Military_LabelRank_Text => Get(nameof(Military_LabelRank_Text));
    public static string Military_LabelStatus_Text => Get(nameof(Military_LabelStatus_Text));
    public static string Military_LabelStart_Text => Get(nameof(Military_LabelStart_Text));
    public static string Military_LabelEnd_Text => Get(nameof(Military_LabelEnd_Text));
    public static string Military_CheckBoxShowOnSlide_Text => Get(nameof(Military_CheckBoxShowOnSlide_Text));
    public static string Military_LabelSort_Text => Get(nameof(Military_LabelSort_Text));
    public static string Military_LabelNotes_Text => Get(nameof(Military_LabelNotes_Text));
    public static string Military_ButtonAdd_Text => Get(nameof(Military_ButtonAdd_Text));
    public static string Military_ButtonRemove_Text => Get(nameof(Military_ButtonRemove_Text));
    public static string Military_ButtonSave_Text => Get(nameof(Military_ButtonSave_Text));
    public static string Military_ButtonCloseMilitary_Text => Get(nameof(Military_ButtonCloseMilitary_Text));
    public static string Military_LabelBrand_Text => Get(nameof(Military_LabelBrand_Text));
    public static string Military_LabelPageTitle_Text => Get(nameof(Military_LabelPageTitle_Text));
    public static string Military_ButtonHelp_Text => Get(nameof(Military_ButtonHelp_Text));
    public static string Military_Form_Text => Get(nameof(Military_Form_Text));
    public static string OfferingFunds_LabelFundsTitle_Text => Get(nameof(OfferingFunds_LabelFundsTitle_Text));
    public static string OfferingFunds_LabelFundName_Text => Get(nameof(OfferingFunds_LabelFundName_Text));
    public static string OfferingFunds_CheckBoxFundActive_Text => Get(nameof(OfferingFunds_CheckBoxFundActive_Text));
    public static string OfferingFunds_LabelFundsHint_Text => Get(nameof(OfferingFunds_LabelFundsHint_Text));
    public static string OfferingFunds_ButtonFundsHelp_AccessibleName => Get(nameof(OfferingFunds_ButtonFundsHelp_AccessibleName));
    public static string OfferingFunds_ButtonFundsHelp_Text => Get(nameof(OfferingFunds_ButtonFundsHelp_Text));
    public static string OfferingFunds_ButtonFundsClose_Text => Get(nameof(OfferingFunds_ButtonFundsClose_Text));
    public static string OfferingFunds_LabelBrand_Text => Get(nameof(OfferingFunds_LabelBrand_Text));
    public static string OfferingFunds_LabelPageTitle_Text => Get(nameof(OfferingFunds_LabelPageTitle_Text));
    public static string OfferingFunds_Form_Text => Get(nameof(OfferingFunds_Form_Text));
    public static string Deacon_LabelHeading_Text => Get(nameof(Deacon_LabelHeading_Text));
    public static string Deacon_LabelInstructions_Text => Get(nameof(Deacon_LabelInstructions_Text));
    public static string Deacon_ButtonAddDeacon_Text => Get(nameof(Deacon_ButtonAddDeacon_Text));
    public static string Deacon_ButtonRemoveDeacon_Text => Get(nameof(Deacon_ButtonRemoveDeacon_Text));
    public static string Deacon_ButtonMoveUp_Text => Get(nameof(Deacon_ButtonMoveUp_Text));
    public static string Deacon_ButtonMoveDown_Text => Get(nameof(Deacon_ButtonMoveDown_Text));
    public static string Deacon_LabelAnchor_Text => Get(nameof(Deacon_LabelAnchor_Text));
    public static string Deacon_LabelCurrentDeacon_Text => Get(nameof(Deacon_LabelCurrentDeacon_Text));
    public static string Deacon_LabelUpcoming_Text => Get(nameof(Deacon_LabelUpcoming_Text));
    public static string Deacon_ButtonCloseDeacon_Text => Get(nameof(Deacon_ButtonCloseDeacon_Text));
    public static string Deacon_LabelBrand_Text => Get(nameof(Deacon_LabelBrand_Text));
    public static string Deacon_LabelPageTitle_Text => Get(nameof(Deacon_LabelPageTitle_Text));
    public static string Deacon_ButtonHelp_Text => Get(nameof(Deacon_ButtonHelp_Text));
    public static string Deacon_Form_Text => Get(nameof(Deacon_Form_Text));
    /// <summary>
    /// The MyFacilityReservations entries close the class. As everywhere else, each getter calls
    /// Get at the moment it is read rather than when the class is first used.
    /// </summary>
    public static string MyFacilityReservations_LabelBrand_Text => Get(nameof(MyFacilityReservations_LabelBrand_Text));
    public static string MyFacilityReservations_LabelPageTitle_Text => Get(nameof(MyFacilityReservations_LabelPageTitle_Text));
    /// <summary>
    /// LabelEmpty_Text is read through Get on demand like every other entry, so no string is built
    /// ahead of time for this label.
    /// </summary>
    public static string MyFacilityReservations_LabelEmpty_Text => Get(nameof(MyFacilityReservations_LabelEmpty_Text));
}
