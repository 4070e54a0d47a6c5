/*
 * Each property returns one user-interface string for a form in the program. Its read-only static
 * getter passes a fixed key to Get and returns Get's result unchanged. The members keep no value
 * of their own, so every read calls Get again and sees whatever Get resolves at that moment. Every
 * key is a string literal spelled exactly like its property's name. The keys are grouped by a
 * screen prefix, then a control name, then the member being filled, such as Text, Title,
 * AccessibleName or ToolTip.
 */
using System.Windows.Forms;

namespace PrineZo {
    public static partial class Strings {
        /// <summary>
        /// The giving-statements entries come first. Each name reads as screen prefix, then
        /// control, then member, and the literal repeats the property name character for character.
        /// The compiler never compares the identifier with the literal. A rename that touches only
        /// one of them still builds, but then the property asks Get for a different key than its
        /// name suggests. Edit both together.
        /// </summary>
        public static string GivingStatements_LabelStatementsTitle_Text { get { return Get("GivingStatements_LabelStatementsTitle_Text"); } }
        /// <summary>
        /// The getter returns exactly what Get returns, with no null check, trimming or fallback.
        /// If Get returns null or an empty string for this key, the caller receives that value as
        /// is. Any default or missing-key handling lives in Get alone.
        /// </summary>
        public static string GivingStatements_LabelYear_Text { get { return Get("GivingStatements_LabelYear_Text"); } }
        public static string GivingStatements_RadioAll_Text { get { return Get("GivingStatements_RadioAll_Text"); } }
        public static string GivingStatements_RadioOne_Text { get { return Get("GivingStatements_RadioOne_Text"); } }
        public static string GivingStatements_ButtonChoosePerson_Text { get { return Get("GivingStatements_ButtonChoosePerson_Text"); } }
        public static string GivingStatements_LabelPerson_Text { get { return Get("GivingStatements_LabelPerson_Text"); } }
        /// <summary>
        /// Nothing here caches Get's result, so each access repeats the lookup. Code that reads the
        /// same property many times, for example while filling a list, calls Get that many times.
        /// To reuse one value, keep it in a local variable; the returned value does not change
        /// between reads here.
        /// </summary>
        public static string GivingStatements_LabelSummary_Text { get { return Get("GivingStatements_LabelSummary_Text"); } }
        public static string GivingStatements_ButtonPreview_Text { get { return Get("GivingStatements_ButtonPreview_Text"); } }
        public static string GivingStatements_ButtonPrint_Text { get { return Get("GivingStatements_ButtonPrint_Text"); } }
        public static string GivingStatements_ButtonSaveFolder_Text { get { return Get("GivingStatements_ButtonSaveFolder_Text"); } }
        public static string GivingStatements_ButtonEmail_Text { get { return Get("GivingStatements_ButtonEmail_Text"); } }
        /// <summary>
        /// Each button in a group has its own key, even when two buttons might show similar words.
        /// That way each control's text can be changed in Get's data without affecting the others.
        /// Merging two properties onto one key would tie those controls to a single entry.
        /// </summary>
        public static string GivingStatements_ButtonUnassigned_Text { get { return Get("GivingStatements_ButtonUnassigned_Text"); } }
        public static string GivingStatements_ButtonCloseStatements_Text { get { return Get("GivingStatements_ButtonCloseStatements_Text"); } }
        public static string GivingStatements_LabelBrand_Text { get { return Get("GivingStatements_LabelBrand_Text"); } }
        public static string GivingStatements_LabelPageTitle_Text { get { return Get("GivingStatements_LabelPageTitle_Text"); } }
        public static string GivingStatements_ButtonHelp_Text { get { return Get("GivingStatements_ButtonHelp_Text"); } }
        /// <summary>
        /// The Form_Text entry follows the same scheme: the screen prefix plus Form_Text. Its key
        /// is an ordinary literal that Get resolves like any other. A screen renamed in its prefix
        /// needs every one of its keys renamed to match.
        /// </summary>
        public static string GivingStatements_Form_Text { get { return Get("GivingStatements_Form_Text"); } }
        /// <summary>
        /// The group-posts entries repeat the brand, page title, help and close keys that other
        /// screens also have. Each key carries its own screen prefix, so GroupPosts_LabelBrand_Text
        /// and GivingStatements_LabelBrand_Text are separate lookups. Get can return different
        /// values for them.
        /// </summary>
        public static string GroupPosts_LabelBrand_Text { get { return Get("GroupPosts_LabelBrand_Text"); } }
        public static string GroupPosts_LabelPageTitle_Text { get { return Get("GroupPosts_LabelPageTitle_Text"); } }
        public static string GroupPosts_LabelExplanation_Text { get { return Get("GroupPosts_LabelExplanation_Text"); } }
        public static string GroupPosts_LabelGroup_Text { get { return Get("GroupPosts_LabelGroup_Text"); } }
        /// <summary>
        /// Get may return a count label with any wording. This getter does no formatting and
        /// inserts no numbers, so any number the screen shows must be added by the code that uses
        /// the string.
        /// </summary>
        public static string GroupPosts_LabelCount_Text { get { return Get("GroupPosts_LabelCount_Text"); } }
        public static string GroupPosts_ButtonRemove_Text { get { return Get("GroupPosts_ButtonRemove_Text"); } }
        public static string GroupPosts_ButtonClose_Text { get { return Get("GroupPosts_ButtonClose_Text"); } }
        public static string GroupPosts_ButtonHelp_Text { get { return Get("GroupPosts_ButtonHelp_Text"); } }
        public static string GroupPosts_Form_Text { get { return Get("GroupPosts_Form_Text"); } }
        /// <summary>
        /// The staff screen has only three entries: brand, page title and form caption. A string
        /// for any further control on that screen needs a new property here, following the same
        /// prefix, control and member pattern, with a literal that matches its name.
        /// </summary>
        public static string Staff_LabelBrand_Text { get { return Get("Staff_LabelBrand_Text"); } }
        public static string Staff_LabelPageTitle_Text { get { return Get("Staff_LabelPageTitle_Text"); } }
        public static string Staff_Form_Text { get { return Get("Staff_Form_Text"); } }
        /// <summary>
        /// The membership-import screen has the largest group here, thirty-four properties running
        /// through MembershipImport_Form_Text. The entries cover labels, buttons, radio buttons and
        /// check boxes. Each kind of control keeps its own control-name segment, such as Radio or
        /// CheckBox, before the member suffix.
        /// </summary>
        public static string MembershipImport_LabelBrand_Text { get { return Get("MembershipImport_LabelBrand_Text"); } }
        public static string MembershipImport_LabelPageTitle_Text { get { return Get("MembershipImport_LabelPageTitle_Text"); } }
        public static string MembershipImport_LabelTypePrompt_Text { get { return Get("MembershipImport_LabelTypePrompt_Text"); } }
        public static string MembershipImport_LabelIntro_Text { get { return Get("MembershipImport_LabelIntro_Text"); } }
        public static string MembershipImport_LabelBackup_Text { get { return Get("MembershipImport_LabelBackup_Text"); } }
        public static string MembershipImport_LabelLatestBackup_Text { get { return Get("MembershipImport_LabelLatestBackup_Text"); } }
        public static string MembershipImport_ButtonChooseCsv_Text { get { return Get("MembershipImport_ButtonChooseCsv_Text"); } }
        public static string MembershipImport_ButtonOpenBackups_Text { get { return Get("MembershipImport_ButtonOpenBackups_Text"); } }
        public static string MembershipImport_LabelFile_Text { get { return Get("MembershipImport_LabelFile_Text"); } }
        public static string MembershipImport_LabelExisting_Text { get { return Get("MembershipImport_LabelExisting_Text"); } }
        /// <summary>
        /// Each option in a set of radio buttons gets a separate key. Adding a radio button to the
        /// screen means adding one more property here whose literal repeats its name exactly.
        /// </summary>
        public static string MembershipImport_RadioAddExisting_Text { get { return Get("MembershipImport_RadioAddExisting_Text"); } }
        public static string MembershipImport_RadioReplaceData_Text { get { return Get("MembershipImport_RadioReplaceData_Text"); } }
        public static string MembershipImport_CheckBoxLimitDates_Text { get { return Get("MembershipImport_CheckBoxLimitDates_Text"); } }
        public static string MembershipImport_LabelDateStart_Text { get { return Get("MembershipImport_LabelDateStart_Text"); } }
        public static string MembershipImport_LabelDateEnd_Text { get { return Get("MembershipImport_LabelDateEnd_Text"); } }
        public static string MembershipImport_LabelMapHelp_Text { get { return Get("MembershipImport_LabelMapHelp_Text"); } }
        public static string MembershipImport_ButtonSaveMapping_Text { get { return Get("MembershipImport_ButtonSaveMapping_Text"); } }
        public static string MembershipImport_LabelPreviewHelp_Text { get { return Get("MembershipImport_LabelPreviewHelp_Text"); } }
        /// <summary>
        /// This key and the ones that follow belong to the same import screen but to a different
        /// set of options and buttons. Their order here sets no order on screen. Properties in a
        /// class are independent, so moving them changes nothing at run time.
        /// </summary>
        public static string MembershipImport_RadioUpdate_Text { get { return Get("MembershipImport_RadioUpdate_Text"); } }
        public static string MembershipImport_RadioSkip_Text { get { return Get("MembershipImport_RadioSkip_Text"); } }
        public static string MembershipImport_ButtonSkipRemaining_Text { get { return Get("MembershipImport_ButtonSkipRemaining_Text"); } }
        public static string MembershipImport_ButtonFillRemaining_Text { get { return Get("MembershipImport_ButtonFillRemaining_Text"); } }
        public static string MembershipImport_ButtonOverwriteRemaining_Text { get { return Get("MembershipImport_ButtonOverwriteRemaining_Text"); } }
        public static string MembershipImport_ButtonAddNewRemaining_Text { get { return Get("MembershipImport_ButtonAddNewRemaining_Text"); } }
        /// <summary>
        /// Check-box entries follow the same rule as buttons: CheckBox, then the control's own
        /// name, then Text. Keep that spelling if the key is copied to another screen, and change
        /// only the prefix.
        /// </summary>
        public static string MembershipImport_CheckBoxCreateMissing_Text { get { return Get("MembershipImport_CheckBoxCreateMissing_Text"); } }
        public static string MembershipImport_LabelTags_Text { get { return Get("MembershipImport_LabelTags_Text"); } }
        public static string MembershipImport_CheckBoxCreateTags_Text { get { return Get("MembershipImport_CheckBoxCreateTags_Text"); } }
        public static string MembershipImport_LabelCompare_Text { get { return Get("MembershipImport_LabelCompare_Text"); } }
        public static string MembershipImport_ButtonDownload_Text { get { return Get("MembershipImport_ButtonDownload_Text"); } }
        public static string MembershipImport_ButtonHelp_Text { get { return Get("MembershipImport_ButtonHelp_Text"); } }
        public static string MembershipImport_ButtonBack_Text { get { return Get("MembershipImport_ButtonBack_Text"); } }
        public static string MembershipImport_ButtonNext_Text { get { return Get("MembershipImport_ButtonNext_Text"); } }
        public static string MembershipImport_ButtonCloseImport_Text { get { return Get("MembershipImport_ButtonCloseImport_Text"); } }
        public static string MembershipImport_Form_Text { get { return Get("MembershipImport_Form_Text"); } }
        /// <summary>
        /// In the template group, one button appears twice: once with the suffix AccessibleName and
        /// once with Text. These are two separate keys and two separate calls to Get, so a control
        /// that needs both values reads both properties. Changing one entry leaves the other
        /// untouched.
        /// </summary>
        public static string Template_ButtonHelp_AccessibleName { get { return Get("Template_ButtonHelp_AccessibleName"); } }
        public static string Template_ButtonHelp_Text { get { return Get("Template_ButtonHelp_Text"); } }
        public static string Template_ButtonTabNext_Text { get { return Get("Template_ButtonTabNext_Text"); } }
        public static string Template_ButtonTabBack_Text { get { return Get("Template_ButtonTabBack_Text"); } }
        public static string Template_ButtonVirtualKeyboard_Text { get { return Get("Template_ButtonVirtualKeyboard_Text"); } }
        public static string Template_ButtonClearForm_Text { get { return Get("Template_ButtonClearForm_Text"); } }
        public static string Template_ButtonClose_Text { get { return Get("Template_ButtonClose_Text"); } }
        /// <summary>
        /// The literal keeps the lowercase control segment label2 exactly as written. Get receives
        /// the string unchanged, so the casing must match the key Get expects. Changing the case in
        /// the property name alone would leave the lookup unchanged, and changing it in the literal
        /// alone would break the match.
        /// </summary>
        public static string Template_label2_Text { get { return Get("Template_label2_Text"); } }
        public static string Template_LabelBrand_Text { get { return Get("Template_LabelBrand_Text"); } }
        public static string Template_LabelPageTitle_Text { get { return Get("Template_LabelPageTitle_Text"); } }
        public static string Template_Form_Text { get { return Get("Template_Form_Text"); } }
        /// <summary>
        /// The church-events group lists labels, an RSVP check box and the new, save, delete and
        /// close buttons. Each one resolves through the same getter pattern, with no logic that
        /// depends on which button it serves.
        /// </summary>
        public static string ChurchEvents_LabelExplanation_Text { get { return Get("ChurchEvents_LabelExplanation_Text"); } }
        public static string ChurchEvents_LabelTitle_Text { get { return Get("ChurchEvents_LabelTitle_Text"); } }
        public static string ChurchEvents_LabelDate_Text { get { return Get("ChurchEvents_LabelDate_Text"); } }
        public static string ChurchEvents_LabelStart_Text { get { return Get("ChurchEvents_LabelStart_Text"); } }
        public static string ChurchEvents_LabelEnd_Text { get { return Get("ChurchEvents_LabelEnd_Text"); } }
        public static string ChurchEvents_LabelLocation_Text { get { return Get("ChurchEvents_LabelLocation_Text"); } }
        public static string ChurchEvents_LabelGroup_Text { get { return Get("ChurchEvents_LabelGroup_Text"); } }
        public static string ChurchEvents_CheckBoxRsvp_Text { get { return Get("ChurchEvents_CheckBoxRsvp_Text"); } }
        public static string ChurchEvents_ButtonNew_Text { get { return Get("ChurchEvents_ButtonNew_Text"); } }
        public static string ChurchEvents_ButtonSave_Text { get { return Get("ChurchEvents_ButtonSave_Text"); } }
        public static string ChurchEvents_ButtonDelete_Text { get { return Get("ChurchEvents_ButtonDelete_Text"); } }
        public static string ChurchEvents_ButtonClose_Text { get { return Get("ChurchEvents_ButtonClose_Text"); } }
        public static string ChurchEvents_LabelBrand_Text { get { return Get("ChurchEvents_LabelBrand_Text"); } }
        public static string ChurchEvents_LabelPageTitle_Text { get { return Get("ChurchEvents_LabelPageTitle_Text"); } }
        public static string ChurchEvents_ButtonHelp_Text { get { return Get("ChurchEvents_ButtonHelp_Text"); } }
        public static string ChurchEvents_Form_Text { get { return Get("ChurchEvents_Form_Text"); } }
        /// <summary>
        /// The people group is the second-largest here. It mixes Text, Title and AccessibleName
        /// members for the same screen. Every key begins with People_, so a search for that prefix
        /// finds all of the screen's lookups handled by this class.
        /// </summary>
        public static string People_ButtonPeopleSave_Text { get { return Get("People_ButtonPeopleSave_Text"); } }
        public static string People_ButtonPeopleHelp_AccessibleName { get { return Get("People_ButtonPeopleHelp_AccessibleName"); } }
        public static string People_ButtonPeopleHelp_Text { get { return Get("People_ButtonPeopleHelp_Text"); } }
        public static string People_ButtonPeopleClose_Text { get { return Get("People_ButtonPeopleClose_Text"); } }
        public static string People_ButtonTabNext_Text { get { return Get("People_ButtonTabNext_Text"); } }
        public static string People_ButtonTabBack_Text { get { return Get("People_ButtonTabBack_Text"); } }
        public static string People_label2_Text { get { return Get("People_label2_Text"); } }
        public static string People_ButtonPersonClearForm_Text { get { return Get("People_ButtonPersonClearForm_Text"); } }
        public static string People_ButtonVirtualKeyboard_Text { get { return Get("People_ButtonVirtualKeyboard_Text"); } }
        public static string People_label3_Text { get { return Get("People_label3_Text"); } }
        public static string People_label18_Text { get { return Get("People_label18_Text"); } }
        public static string People_label19_Text { get { return Get("People_label19_Text"); } }
        /// <summary>
        /// Here the key has a doubled underscore after the screen prefix, copied from the property
        /// name. Get is handed the literal exactly, so both underscores are part of the key and
        /// must stay.
        /// </summary>
        public static string People__labelHousehold_Text { get { return Get("People__labelHousehold_Text"); } }
        public static string People__buttonChooseHousehold_Text { get { return Get("People__buttonChooseHousehold_Text"); } }
        /// <summary>
        /// A group box uses the suffix Title, not Text. The suffix is only part of the key string
        /// and has no meaning in this code. The caller decides which control member receives the
        /// returned value.
        /// </summary>
        public static string People_GroupBoxPhysicalAddress_Title { get { return Get("People_GroupBoxPhysicalAddress_Title"); } }
        public static string People_label24_Text { get { return Get("People_label24_Text"); } }
        public static string People_label23_Text { get { return Get("People_label23_Text"); } }
        public static string People_Country_Text { get { return Get("People_Country_Text"); } }
        public static string People_label22_Text { get { return Get("People_label22_Text"); } }
        public static string People_label20_Text { get { return Get("People_label20_Text"); } }
        public static string People_label21_Text { get { return Get("People_label21_Text"); } }
        public static string People_label16_Text { get { return Get("People_label16_Text"); } }
        public static string People_label17_Text { get { return Get("People_label17_Text"); } }
        public static string People_CheckBoxChurchMember_Text { get { return Get("People_CheckBoxChurchMember_Text"); } }
        public static string People_label9_Text { get { return Get("People_label9_Text"); } }
        /// <summary>
        /// The website-access entries use the same Title suffix for the group box and Text for its
        /// labels and check box. Each one is a separate Get call with its own literal key.
        /// </summary>
        public static string People_GroupBoxWebsiteAccess_Title { get { return Get("People_GroupBoxWebsiteAccess_Title"); } }
        public static string People_LabelWebsiteAccessHint_Text { get { return Get("People_LabelWebsiteAccessHint_Text"); } }
        public static string People_LabelWebsitePasswordStatus_Text { get { return Get("People_LabelWebsitePasswordStatus_Text"); } }
        public static string People_LabelWebsitePassword_Text { get { return Get("People_LabelWebsitePassword_Text"); } }
        public static string People_LabelWebsitePasswordConfirm_Text { get { return Get("People_LabelWebsitePasswordConfirm_Text"); } }
        public static string People_CheckBoxRemoveWebsitePassword_Text { get { return Get("People_CheckBoxRemoveWebsitePassword_Text"); } }
        public static string People_ButtonPersonRemove_Text { get { return Get("People_ButtonPersonRemove_Text"); } }
        public static string People_ButtonImportCsv_Text { get { return Get("People_ButtonImportCsv_Text"); } }
        public static string People_ButtonUserManager_Text { get { return Get("People_ButtonUserManager_Text"); } }
        public static string People_label1_Text { get { return Get("People_label1_Text"); } }
        /// <summary>
        /// This is another key with a doubled underscore taken from its property name. Like the
        /// household label and button above it, the key has to keep both underscores.
        /// </summary>
        public static string People__buttonHouseholdLastNames_Text { get { return Get("People__buttonHouseholdLastNames_Text"); } }
        public static string People_LabelBrand_Text { get { return Get("People_LabelBrand_Text"); } }
        public static string People_LabelPageTitle_Text { get { return Get("People_LabelPageTitle_Text"); } }
        public static string People_Form_Text { get { return Get("People_Form_Text"); } }
        /// <summary>
        /// The voice-support group is the only one here that continues past its Form_Text entry.
        /// Seven more properties follow, covering status labels, two buttons and two tooltips, all
        /// under the same VoiceSupport_ prefix.
        /// </summary>
        public static string VoiceSupport_LabelBrand_Text { get { return Get("VoiceSupport_LabelBrand_Text"); } }
        public static string VoiceSupport_LabelPageTitle_Text { get { return Get("VoiceSupport_LabelPageTitle_Text"); } }
        public static string VoiceSupport_ButtonSpeak_Text { get { return Get("VoiceSupport_ButtonSpeak_Text"); } }
        public static string VoiceSupport_ButtonModuleHelp_Text { get { return Get("VoiceSupport_ButtonModuleHelp_Text"); } }
        public static string VoiceSupport_ButtonListen_Text { get { return Get("VoiceSupport_ButtonListen_Text"); } }
        public static string VoiceSupport_ButtonToggleVoiceSupport_Text { get { return Get("VoiceSupport_ButtonToggleVoiceSupport_Text"); } }
        public static string VoiceSupport_ButtonClose_Text { get { return Get("VoiceSupport_ButtonClose_Text"); } }
        public static string VoiceSupport_ButtonClear_Text { get { return Get("VoiceSupport_ButtonClear_Text"); } }
        public static string VoiceSupport_Form_Text { get { return Get("VoiceSupport_Form_Text"); } }
        /// <summary>
        /// The three LabelVoiceProgram keys are separate lookups. Choosing which one to show at a
        /// given moment happens in whatever code reads these properties, since no getter here looks
        /// at any state.
        /// </summary>
        public static string VoiceSupport_LabelVoiceProgramMissing_Text { get { return Get("VoiceSupport_LabelVoiceProgramMissing_Text"); } }
        public static string VoiceSupport_LabelVoiceProgramDownloading_Text { get { return Get("VoiceSupport_LabelVoiceProgramDownloading_Text"); } }
        public static string VoiceSupport_LabelVoiceProgramDownloadFailed_Text { get { return Get("VoiceSupport_LabelVoiceProgramDownloadFailed_Text"); } }
        public static string VoiceSupport_ButtonDownloadVoiceProgram_Text { get { return Get("VoiceSupport_ButtonDownloadVoiceProgram_Text"); } }
        public static string VoiceSupport_ButtonUseWindowsVoice_Text { get { return Get("VoiceSupport_ButtonUseWindowsVoice_Text"); } }
        public static string VoiceSupport_MissingWindow_Text { get { return Get("VoiceSupport_MissingWindow_Text"); } }
        /// <summary>
        /// The ToolTip suffix marks a value meant for a tooltip, not the button's own text. It sits
        /// beside the button's Text key, so one button has two entries. Both pass their literal to
        /// Get the same way.
        /// </summary>
        public static string VoiceSupport_ButtonDownloadVoiceProgram_ToolTip { get { return Get("VoiceSupport_ButtonDownloadVoiceProgram_ToolTip"); } }
        public static string VoiceSupport_ButtonUseWindowsVoice_ToolTip { get { return Get("VoiceSupport_ButtonUseWindowsVoice_ToolTip"); } }
        /// <summary>
        /// The unmatched-children group has seven entries: brand, page title, explanation, count,
        /// link and close buttons, and form caption. Like every other property here, the count
        /// label is returned as Get supplies it, with nothing inserted.
        /// </summary>
        public static string UnmatchedChildren_LabelBrand_Text { get { return Get("UnmatchedChildren_LabelBrand_Text"); } }
        public static string UnmatchedChildren_LabelPageTitle_Text { get { return Get("UnmatchedChildren_LabelPageTitle_Text"); } }
        public static string UnmatchedChildren_LabelExplanation_Text { get { return Get("UnmatchedChildren_LabelExplanation_Text"); } }
        public static string UnmatchedChildren_LabelCount_Text { get { return Get("UnmatchedChildren_LabelCount_Text"); } }
        public static string UnmatchedChildren_ButtonLink_Text { get { return Get("UnmatchedChildren_ButtonLink_Text"); } }
        public static string UnmatchedChildren_ButtonClose_Text { get { return Get("UnmatchedChildren_ButtonClose_Text"); } }
        public static string UnmatchedChildren_Form_Text { get { return Get("UnmatchedChildren_Form_Text"); } }
        /// <summary>
        /// The family group opens with its address group-box title and address labels rather than
        /// with brand and page title. The order of declarations has no effect. Properties are
        /// looked up by name, so they can be regrouped without changing any behaviour.
        /// </summary>
        public static string Family_GroupBoxPhysicalAddress_Title { get { return Get("Family_GroupBoxPhysicalAddress_Title"); } }
        public static string Family_label24_Text { get { return Get("Family_label24_Text"); } }
        public static string Family_label23_Text { get { return Get("Family_label23_Text"); } }
        public static string Family_Country_Text { get { return Get("Family_Country_Text"); } }
        public static string Family_label22_Text { get { return Get("Family_label22_Text"); } }
        public static string Family_label20_Text { get { return Get("Family_label20_Text"); } }
        public static string Family_label21_Text { get { return Get("Family_label21_Text"); } }
        public static string Family_ButtonFamilyHelp_AccessibleName { get { return Get("Family_ButtonFamilyHelp_AccessibleName"); } }
        public static string Family_ButtonFamilyHelp_Text { get { return Get("Family_ButtonFamilyHelp_Text"); } }
        public static string Family_ButtonTabNext_Text { get { return Get("Family_ButtonTabNext_Text"); } }
        public static string Family_ButtonTabBack_Text { get { return Get("Family_ButtonTabBack_Text"); } }
        public static string Family_label2_Text { get { return Get("Family_label2_Text"); } }
        public static string Family_ButtonFamilyClearForm_Text { get { return Get("Family_ButtonFamilyClearForm_Text"); } }
        public static string Family_ButtonVirtualKeyboard_Text { get { return Get("Family_ButtonVirtualKeyboard_Text"); } }
        /// <summary>
        /// This key belongs to the Family group because of its prefix. The control segment after
        /// the prefix is taken as it stands, and the literal must keep it exactly.
        /// </summary>
        public static string Family_ButtonVisitorClose_Text { get { return Get("Family_ButtonVisitorClose_Text"); } }
        public static string Family_GroupBoxVisitorName_Title { get { return Get("Family_GroupBoxVisitorName_Title"); } }
        public static string Family_label19_Text { get { return Get("Family_label19_Text"); } }
        public static string Family_label1_Text { get { return Get("Family_label1_Text"); } }
        public static string Family_ButtonSaveFamily_Text { get { return Get("Family_ButtonSaveFamily_Text"); } }
        public static string Family_ButtonFamilyRemove_Text { get { return Get("Family_ButtonFamilyRemove_Text"); } }
        public static string Family_LabelBrand_Text { get { return Get("Family_LabelBrand_Text"); } }
        public static string Family_LabelPageTitle_Text { get { return Get("Family_LabelPageTitle_Text"); } }
        public static string Family_Form_Text { get { return Get("Family_Form_Text"); } }
        /// <summary>
        /// The import-replace confirmation group supplies the confirmation text and the cancel and
        /// replace button captions. Each is an ordinary Get lookup, and this class does nothing to
        /// decide which button the caller treats as the default.
        /// </summary>
        public static string ImportReplaceConfirm_LabelBrand_Text { get { return Get("ImportReplaceConfirm_LabelBrand_Text"); } }
        public static string ImportReplaceConfirm_LabelPageTitle_Text { get { return Get("ImportReplaceConfirm_LabelPageTitle_Text"); } }
        public static string ImportReplaceConfirm_LabelConfirmation_Text { get { return Get("ImportReplaceConfirm_LabelConfirmation_Text"); } }
        public static string ImportReplaceConfirm_ButtonCancel_Text { get { return Get("ImportReplaceConfirm_ButtonCancel_Text"); } }
        public static string ImportReplaceConfirm_ButtonReplace_Text { get { return Get("ImportReplaceConfirm_ButtonReplace_Text"); } }
        public static string ImportReplaceConfirm_Form_Text { get { return Get("ImportReplaceConfirm_Form_Text"); } }
        /// <summary>
        /// The facility-reservation group carries a status label, a check box, a help button with
        /// both AccessibleName and Text keys, brand, page title and form caption.
        /// </summary>
        public static string FacilityReservation_LabelStatus_Text { get { return Get("FacilityReservation_LabelStatus_Text"); } }
        public static string FacilityReservation_CheckBoxShowOnPublic_Text { get { return Get("FacilityReservation_CheckBoxShowOnPublic_Text"); } }
        public static string FacilityReservation_ButtonReservationHelp_AccessibleName { get { return Get("FacilityReservation_ButtonReservationHelp_AccessibleName"); } }
        public static string FacilityReservation_ButtonReservationHelp_Text { get { return Get("FacilityReservation_ButtonReservationHelp_Text"); } }
        public static string FacilityReservation_LabelBrand_Text { get { return Get("FacilityReservation_LabelBrand_Text"); } }
        public static string FacilityReservation_LabelPageTitle_Text { get { return Get("FacilityReservation_LabelPageTitle_Text"); } }
        public static string FacilityReservation_Form_Text { get { return Get("FacilityReservation_Form_Text"); } }
        /// <summary>
        /// The screen prefix here is LabelPrinter, so the control segment LabelLastName follows it.
        /// Splitting a key at its first underscore gives the screen name; splitting at a later
        /// Label would not.
        /// </summary>
        public static string LabelPrinter_LabelLastName_Text { get { return Get("LabelPrinter_LabelLastName_Text"); } }
        public static string LabelPrinter_label1_Text { get { return Get("LabelPrinter_label1_Text"); } }
        public static string LabelPrinter_ButtonModuleHelp_AccessibleName { get { return Get("LabelPrinter_ButtonModuleHelp_AccessibleName"); } }
        public static string LabelPrinter_ButtonModuleHelp_Text { get { return Get("LabelPrinter_ButtonModuleHelp_Text"); } }
        public static string LabelPrinter_ButtonResetPrinter_Text { get { return Get("LabelPrinter_ButtonResetPrinter_Text"); } }
        public static string LabelPrinter_ButtonPrintTestLabel_Text { get { return Get("LabelPrinter_ButtonPrintTestLabel_Text"); } }
        public static string LabelPrinter_ButtonClose_Text { get { return Get("LabelPrinter_ButtonClose_Text"); } }
        public static string LabelPrinter_Form_Text { get { return Get("LabelPrinter_Form_Text"); } }
        /// <summary>
        /// The conference-minutes group, like the staff group, has just brand, page title and form
        /// caption. Its three getters pass their literals to Get in the same way.
        /// </summary>
        public static string ConferenceMinutes_LabelBrand_Text { get { return Get("ConferenceMinutes_LabelBrand_Text"); } }
        public static string ConferenceMinutes_LabelPageTitle_Text { get { return Get("ConferenceMinutes_LabelPageTitle_Text"); } }
        public static string ConferenceMinutes_Form_Text { get { return Get("ConferenceMinutes_Form_Text"); } }
        /// <summary>
        /// Two keys in the required-new-password group use a lowercase control segment, labelNew
        /// and labelConfirm. Get receives them exactly as written, so their casing must not be
        /// normalized.
        /// </summary>
        public static string RequireNewPassword_LabelBrand_Text { get { return Get("RequireNewPassword_LabelBrand_Text"); } }
        public static string RequireNewPassword_LabelPageTitle_Text { get { return Get("RequireNewPassword_LabelPageTitle_Text"); } }
        public static string RequireNewPassword_LabelPrompt_Text { get { return Get("RequireNewPassword_LabelPrompt_Text"); } }
        public static string RequireNewPassword_labelNew_Text { get { return Get("RequireNewPassword_labelNew_Text"); } }
        public static string RequireNewPassword_labelConfirm_Text { get { return Get("RequireNewPassword_labelConfirm_Text"); } }
        public static string RequireNewPassword_ButtonModuleHelp_AccessibleName { get { return Get("RequireNewPassword_ButtonModuleHelp_AccessibleName"); } }
        public static string RequireNewPassword_ButtonModuleHelp_Text { get { return Get("RequireNewPassword_ButtonModuleHelp_Text"); } }
        public static string RequireNewPassword_ButtonCancel_Text { get { return Get("RequireNewPassword_ButtonCancel_Text"); } }
        public static string RequireNewPassword_ButtonSave_Text { get { return Get("RequireNewPassword_ButtonSave_Text"); } }
        public static string RequireNewPassword_Form_Text { get { return Get("RequireNewPassword_Form_Text"); } }
        /// <summary>
        /// The household last-name report uses doubled underscores for its note and close entries.
        /// Those keys must keep both underscores to match their property names.
        /// </summary>
        public static string HouseholdLastNameReport_LabelBrand_Text { get { return Get("HouseholdLastNameReport_LabelBrand_Text"); } }
        public static string HouseholdLastNameReport_LabelPageTitle_Text { get { return Get("HouseholdLastNameReport_LabelPageTitle_Text"); } }
        public static string HouseholdLastNameReport__note_Text { get { return Get("HouseholdLastNameReport__note_Text"); } }
        public static string HouseholdLastNameReport__close_Text { get { return Get("HouseholdLastNameReport__close_Text"); } }
        public static string HouseholdLastNameReport_ButtonHelp_Text { get { return Get("HouseholdLastNameReport_ButtonHelp_Text"); } }
        public static string HouseholdLastNameReport_Form_Text { get { return Get("HouseholdLastNameReport_Form_Text"); } }
        /// <summary>
        /// The wall-calendar identify group provides brand, page title, a caption label and form
        /// caption, each read through its own Get call.
        /// </summary>
        public static string WallCalendarIdentify_LabelBrand_Text { get { return Get("WallCalendarIdentify_LabelBrand_Text"); } }
        public static string WallCalendarIdentify_LabelPageTitle_Text { get { return Get("WallCalendarIdentify_LabelPageTitle_Text"); } }
        public static string WallCalendarIdentify_LabelCaption_Text { get { return Get("WallCalendarIdentify_LabelCaption_Text"); } }
        public static string WallCalendarIdentify_Form_Text { get { return Get("WallCalendarIdentify_Form_Text"); } }
        /// <summary>
        /// The hosted-backups group adds two more suffix patterns: CardBackups_Title for a card
        /// heading, and ColumnDate and ColumnSize with Text for column headers. All of them are
        /// still plain string keys.
        /// </summary>
        public static string HostedBackups_LabelHeader_Text { get { return Get("HostedBackups_LabelHeader_Text"); } }
        public static string HostedBackups_CardBackups_Title { get { return Get("HostedBackups_CardBackups_Title"); } }
        public static string HostedBackups_ColumnDate_Text { get { return Get("HostedBackups_ColumnDate_Text"); } }
        public static string HostedBackups_ColumnSize_Text { get { return Get("HostedBackups_ColumnSize_Text"); } }
        public static string HostedBackups_LabelStatus_Text { get { return Get("HostedBackups_LabelStatus_Text"); } }
        public static string HostedBackups_ButtonRefresh_Text { get { return Get("HostedBackups_ButtonRefresh_Text"); } }
        public static string HostedBackups_ButtonRestore_Text { get { return Get("HostedBackups_ButtonRestore_Text"); } }
        public static string HostedBackups_ButtonExport_Text { get { return Get("HostedBackups_ButtonExport_Text"); } }
        public static string HostedBackups_ButtonMoveHosted_Text { get { return Get("HostedBackups_ButtonMoveHosted_Text"); } }
        public static string HostedBackups_ButtonMoveLocal_Text { get { return Get("HostedBackups_ButtonMoveLocal_Text"); } }
        public static string HostedBackups_ButtonClose_Text { get { return Get("HostedBackups_ButtonClose_Text"); } }
        public static string HostedBackups_Form_Text { get { return Get("HostedBackups_Form_Text"); } }
        /// <summary>
        /// The serving-schedule group ends the list with brand, page title, a role label and an
        /// add-role button. Any further entry for this screen follows the same rule: a static
        /// getter that returns Get with a literal identical to its name.
        /// </summary>
        public static string ServingSchedule_LabelBrand_Text { get { return Get("ServingSchedule_LabelBrand_Text"); } }
        public static string ServingSchedule_LabelPageTitle_Text { get { return Get("ServingSchedule_LabelPageTitle_Text"); } }
        public static string ServingSchedule_LabelRole_Text { get { return Get("ServingSchedule_LabelRole_Text"); } }
        public static string ServingSchedule_ButtonAddRole_Text { get { return Get("ServingSchedule_ButtonAddRole_Text"); } }
    }
}
