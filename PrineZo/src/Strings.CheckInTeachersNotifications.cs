/*
 * Exposes a fixed set of named text entries as read-only static string properties, one per entry,
 * grouped by a key prefix such as SettingsFile, Teacher, ChildCheckIn or Login. Each getter passes
 * one string literal to Get, and that literal matches the property's own name exactly. The getter
 * returns Get's result untouched. No value is stored here and no state is shared between
 * properties, so every read calls Get again and the text is whatever Get yields at that moment.
 * Because the key is a plain literal rather than derived from the property, a rename changes only
 * the property and leaves the key as it was.
 */
namespace PrineZo
{
    public static partial class Strings
    {
        /// <summary>
        /// Starts the SettingsFile group of 13 entries, running through SettingsFile_ButtonCancel.
        /// The pattern shown here holds for every property in the class: a get-only accessor with
        /// no setter, so callers can read but never assign, and a body that forwards one literal
        /// key to Get.
        /// </summary>
        public static string SettingsFile_SavePrompt
        {
            // The getter keeps no cached copy and does no check of its own, so a null, empty or
            // missing-entry result from Get reaches the caller unchanged. Reading the property
            // twice calls Get twice.
            get
            {
                // The literal matches the property name character for character. If the property
                // is renamed, edit this string by hand as well, or the property will go on asking
                // Get for the old key.
                return Get("SettingsFile_SavePrompt");
            }
        }

        public static string SettingsFile_LoadPrompt
        {
            get
            {
                return Get("SettingsFile_LoadPrompt");
            }
        }

        public static string SettingsFile_PasswordLabel
        {
            get
            {
                return Get("SettingsFile_PasswordLabel");
            }
        }

        public static string SettingsFile_ConfirmLabel
        {
            get
            {
                return Get("SettingsFile_ConfirmLabel");
            }
        }

        public static string SettingsFile_PasswordNeeded
        {
            get
            {
                return Get("SettingsFile_PasswordNeeded");
            }
        }

        public static string SettingsFile_PasswordMismatch
        {
            get
            {
                return Get("SettingsFile_PasswordMismatch");
            }
        }

        public static string SettingsFile_PasswordRejected
        {
            get
            {
                return Get("SettingsFile_PasswordRejected");
            }
        }

        /// <summary>
        /// The key is passed to Get exactly as written, with no prefix or suffix added. To supply
        /// text for it, use the spelling shown here, including its case.
        /// </summary>
        public static string SettingsFile_LegacyWarning
        {
            get
            {
                return Get("SettingsFile_LegacyWarning");
            }
        }

        public static string SettingsFile_Saved
        {
            get
            {
                return Get("SettingsFile_Saved");
            }
        }

        public static string SettingsFile_CouldNotSave
        {
            get
            {
                return Get("SettingsFile_CouldNotSave");
            }
        }

        public static string SettingsFile_Invalid
        {
            get
            {
                return Get("SettingsFile_Invalid");
            }
        }

        /// <summary>
        /// Key names that differ only in prefix, such as SettingsFile_ButtonOk and Common_OK
        /// further down, are separate keys to Get. Nothing in this class links them or falls back
        /// from one to the other.
        /// </summary>
        public static string SettingsFile_ButtonOk
        {
            get
            {
                return Get("SettingsFile_ButtonOk");
            }
        }

        public static string SettingsFile_ButtonCancel
        {
            get
            {
                return Get("SettingsFile_ButtonCancel");
            }
        }

        /// <summary>
        /// Starts the SelectChurchProfile group of six entries, which ends with
        /// SelectChurchProfile_Form_Text. The keys follow a prefix, control name, member-name
        /// shape, for example ButtonModuleHelp followed by AccessibleName or Text.
        /// </summary>
        public static string SelectChurchProfile_LabelTitle_Text
        {
            get
            {
                return Get("SelectChurchProfile_LabelTitle_Text");
            }
        }

        /// <summary>
        /// This AccessibleName key and the Text key below it share the control part
        /// ButtonModuleHelp but are two independent lookups. Changing one entry's text does not
        /// affect the other.
        /// </summary>
        public static string SelectChurchProfile_ButtonModuleHelp_AccessibleName
        {
            get
            {
                return Get("SelectChurchProfile_ButtonModuleHelp_AccessibleName");
            }
        }

        public static string SelectChurchProfile_ButtonModuleHelp_Text
        {
            get
            {
                return Get("SelectChurchProfile_ButtonModuleHelp_Text");
            }
        }

        public static string SelectChurchProfile_ButtonCancel_Text
        {
            get
            {
                return Get("SelectChurchProfile_ButtonCancel_Text");
            }
        }

        public static string SelectChurchProfile_ButtonChoose_Text
        {
            get
            {
                return Get("SelectChurchProfile_ButtonChoose_Text");
            }
        }

        public static string SelectChurchProfile_Form_Text
        {
            get
            {
                return Get("SelectChurchProfile_Form_Text");
            }
        }

        /// <summary>
        /// Starts the CredentialWalkthrough group of 13 entries, running through
        /// CredentialWalkthrough_Form_Text. These keys carry the same three-part shape as the group
        /// above, with the control names used as they stand.
        /// </summary>
        public static string CredentialWalkthrough_LabelTitle_Text
        {
            get
            {
                return Get("CredentialWalkthrough_LabelTitle_Text");
            }
        }

        public static string CredentialWalkthrough_LabelFeature_Text
        {
            get
            {
                return Get("CredentialWalkthrough_LabelFeature_Text");
            }
        }

        public static string CredentialWalkthrough_LabelService_Text
        {
            get
            {
                return Get("CredentialWalkthrough_LabelService_Text");
            }
        }

        public static string CredentialWalkthrough_LabelGroup_Text
        {
            get
            {
                return Get("CredentialWalkthrough_LabelGroup_Text");
            }
        }

        public static string CredentialWalkthrough_LabelField_Text
        {
            get
            {
                return Get("CredentialWalkthrough_LabelField_Text");
            }
        }

        public static string CredentialWalkthrough_TextBoxSteps_Text
        {
            get
            {
                return Get("CredentialWalkthrough_TextBoxSteps_Text");
            }
        }

        /// <summary>
        /// The key is looked up verbatim. This getter does nothing to the result based on its
        /// LinkLabel control part, so any handling of the returned text belongs to the caller.
        /// </summary>
        public static string CredentialWalkthrough_LinkLabelServicePage_Text
        {
            get
            {
                return Get("CredentialWalkthrough_LinkLabelServicePage_Text");
            }
        }

        public static string CredentialWalkthrough_LabelPasteHint_Text
        {
            get
            {
                return Get("CredentialWalkthrough_LabelPasteHint_Text");
            }
        }

        public static string CredentialWalkthrough_ButtonModuleHelp_AccessibleName
        {
            get
            {
                return Get("CredentialWalkthrough_ButtonModuleHelp_AccessibleName");
            }
        }

        public static string CredentialWalkthrough_ButtonModuleHelp_Text
        {
            get
            {
                return Get("CredentialWalkthrough_ButtonModuleHelp_Text");
            }
        }

        public static string CredentialWalkthrough_ButtonCloseWalkthrough_Text
        {
            get
            {
                return Get("CredentialWalkthrough_ButtonCloseWalkthrough_Text");
            }
        }

        public static string CredentialWalkthrough_ButtonNext_Text
        {
            get
            {
                return Get("CredentialWalkthrough_ButtonNext_Text");
            }
        }

        public static string CredentialWalkthrough_Form_Text
        {
            get
            {
                return Get("CredentialWalkthrough_Form_Text");
            }
        }

        /// <summary>
        /// Starts the Teacher group of 26 entries, which ends with Teacher_Form_Text. The spelling
        /// of this key, with GroupBoxTecherInformation, must be kept exactly as it is, because Get
        /// receives the literal and nothing else.
        /// </summary>
        public static string Teacher_GroupBoxTecherInformation_Title
        {
            get
            {
                return Get("Teacher_GroupBoxTecherInformation_Title");
            }
        }

        public static string Teacher_GroupBoxTeacherContact_Title
        {
            get
            {
                return Get("Teacher_GroupBoxTeacherContact_Title");
            }
        }

        public static string Teacher_ButtonTeacherEmailListen_AccessibleName
        {
            get
            {
                return Get("Teacher_ButtonTeacherEmailListen_AccessibleName");
            }
        }

        public static string Teacher_ButtonTeacherEmailListen_Text
        {
            get
            {
                return Get("Teacher_ButtonTeacherEmailListen_Text");
            }
        }

        public static string Teacher_ButtonTeacherPhoneListen_AccessibleName
        {
            get
            {
                return Get("Teacher_ButtonTeacherPhoneListen_AccessibleName");
            }
        }

        public static string Teacher_ButtonTeacherPhoneListen_Text
        {
            get
            {
                return Get("Teacher_ButtonTeacherPhoneListen_Text");
            }
        }

        /// <summary>
        /// The keys Teacher_label8_Text and Teacher_label9_Text carry the generic control names as
        /// they stand. A control renamed elsewhere does not update these literals, so a renamed
        /// label would still be served by these keys until they are edited.
        /// </summary>
        public static string Teacher_label8_Text
        {
            get
            {
                return Get("Teacher_label8_Text");
            }
        }

        public static string Teacher_label9_Text
        {
            get
            {
                return Get("Teacher_label9_Text");
            }
        }

        public static string Teacher_GroupBoxTeacherName_Title
        {
            get
            {
                return Get("Teacher_GroupBoxTeacherName_Title");
            }
        }

        public static string Teacher_ButtonTeacherLastNameListen_AccessibleName
        {
            get
            {
                return Get("Teacher_ButtonTeacherLastNameListen_AccessibleName");
            }
        }

        public static string Teacher_ButtonTeacherLastNameListen_Text
        {
            get
            {
                return Get("Teacher_ButtonTeacherLastNameListen_Text");
            }
        }

        public static string Teacher_ButtonTeacherFirstNameListen_AccessibleName
        {
            get
            {
                return Get("Teacher_ButtonTeacherFirstNameListen_AccessibleName");
            }
        }

        public static string Teacher_ButtonTeacherFirstNameListen_Text
        {
            get
            {
                return Get("Teacher_ButtonTeacherFirstNameListen_Text");
            }
        }

        /// <summary>
        /// A second pair of generic label keys, label6 and label7. Because every key in a group
        /// shares the Teacher prefix, equal label numbers in different groups stay distinct keys,
        /// for example Teacher_label7_Text versus ChildCheckIn_label7_Text.
        /// </summary>
        public static string Teacher_label6_Text
        {
            get
            {
                return Get("Teacher_label6_Text");
            }
        }

        public static string Teacher_label7_Text
        {
            get
            {
                return Get("Teacher_label7_Text");
            }
        }

        public static string Teacher_LabelPrayerRequestSelect_Text
        {
            get
            {
                return Get("Teacher_LabelPrayerRequestSelect_Text");
            }
        }

        public static string Teacher_ButtonTeacherAdd_Text
        {
            get
            {
                return Get("Teacher_ButtonTeacherAdd_Text");
            }
        }

        public static string Teacher_ButtonTeacherEdit_Text
        {
            get
            {
                return Get("Teacher_ButtonTeacherEdit_Text");
            }
        }

        public static string Teacher_ButtonTeacherDelete_Text
        {
            get
            {
                return Get("Teacher_ButtonTeacherDelete_Text");
            }
        }

        public static string Teacher_ButtonShowVirtualKeyboard_Text
        {
            get
            {
                return Get("Teacher_ButtonShowVirtualKeyboard_Text");
            }
        }

        public static string Teacher_ButtonTeacherClose_Text
        {
            get
            {
                return Get("Teacher_ButtonTeacherClose_Text");
            }
        }

        public static string Teacher_label1_Text
        {
            get
            {
                return Get("Teacher_label1_Text");
            }
        }

        public static string Teacher_ButtonTeacherSave_Text
        {
            get
            {
                return Get("Teacher_ButtonTeacherSave_Text");
            }
        }

        /// <summary>
        /// Several groups define keys ending in LabelBrand_Text, LabelPageTitle_Text and Form_Text,
        /// for example Teacher, ChildCheckIn, Offering and Notifications. Each one is looked up
        /// separately under its own prefix.
        /// </summary>
        public static string Teacher_LabelBrand_Text
        {
            get
            {
                return Get("Teacher_LabelBrand_Text");
            }
        }

        public static string Teacher_LabelPageTitle_Text
        {
            get
            {
                return Get("Teacher_LabelPageTitle_Text");
            }
        }

        public static string Teacher_Form_Text
        {
            get
            {
                return Get("Teacher_Form_Text");
            }
        }

        /// <summary>
        /// Starts the ChildCheckIn group, the largest here with 44 entries, running through
        /// ChildCheckIn_Form_Text. Key spellings such as ButtonChildCLear must be matched exactly,
        /// including their case.
        /// </summary>
        public static string ChildCheckIn_ButtonChildCheckInClose_Text
        {
            get
            {
                return Get("ChildCheckIn_ButtonChildCheckInClose_Text");
            }
        }

        public static string ChildCheckIn_ButtonChildCLear_Text
        {
            get
            {
                return Get("ChildCheckIn_ButtonChildCLear_Text");
            }
        }

        public static string ChildCheckIn_ButtonSaveChildCheckIn_Text
        {
            get
            {
                return Get("ChildCheckIn_ButtonSaveChildCheckIn_Text");
            }
        }

        /// <summary>
        /// Each access calls Get afresh. A caller that stores the returned string keeps that copy
        /// even if a later call to Get would give different text.
        /// </summary>
        public static string ChildCheckIn_LabelChildMatchingNumber_Text
        {
            get
            {
                return Get("ChildCheckIn_LabelChildMatchingNumber_Text");
            }
        }

        /// <summary>
        /// The numbered label keys of this group (label1 to label10, label18, label19 and label24)
        /// are kept in the order they appear in the class, not in numeric order. The key is simply
        /// the literal passed on, so the order has no effect on lookup.
        /// </summary>
        public static string ChildCheckIn_label7_Text
        {
            get
            {
                return Get("ChildCheckIn_label7_Text");
            }
        }

        public static string ChildCheckIn_label24_Text
        {
            get
            {
                return Get("ChildCheckIn_label24_Text");
            }
        }

        public static string ChildCheckIn_label3_Text
        {
            get
            {
                return Get("ChildCheckIn_label3_Text");
            }
        }

        public static string ChildCheckIn_label4_Text
        {
            get
            {
                return Get("ChildCheckIn_label4_Text");
            }
        }

        public static string ChildCheckIn_ButtonTeachers_Text
        {
            get
            {
                return Get("ChildCheckIn_ButtonTeachers_Text");
            }
        }

        public static string ChildCheckIn_ButtonRooms_Text
        {
            get
            {
                return Get("ChildCheckIn_ButtonRooms_Text");
            }
        }

        public static string ChildCheckIn_ButtonTakePictureChild_Text
        {
            get
            {
                return Get("ChildCheckIn_ButtonTakePictureChild_Text");
            }
        }

        public static string ChildCheckIn_GroupBoxChildInformation_Title
        {
            get
            {
                return Get("ChildCheckIn_GroupBoxChildInformation_Title");
            }
        }

        public static string ChildCheckIn_label9_Text
        {
            get
            {
                return Get("ChildCheckIn_label9_Text");
            }
        }

        public static string ChildCheckIn_groupBox1_Title
        {
            get
            {
                return Get("ChildCheckIn_groupBox1_Title");
            }
        }

        public static string ChildCheckIn_label2_Text
        {
            get
            {
                return Get("ChildCheckIn_label2_Text");
            }
        }

        public static string ChildCheckIn_label8_Text
        {
            get
            {
                return Get("ChildCheckIn_label8_Text");
            }
        }

        public static string ChildCheckIn_ButtonAuthorizedPickups_Text
        {
            get
            {
                return Get("ChildCheckIn_ButtonAuthorizedPickups_Text");
            }
        }

        public static string ChildCheckIn_label1_Text
        {
            get
            {
                return Get("ChildCheckIn_label1_Text");
            }
        }

        public static string ChildCheckIn_ButtonCheckInCheckOutChild_Text
        {
            get
            {
                return Get("ChildCheckIn_ButtonCheckInCheckOutChild_Text");
            }
        }

        public static string ChildCheckIn_ButtonChildDelete_Text
        {
            get
            {
                return Get("ChildCheckIn_ButtonChildDelete_Text");
            }
        }

        public static string ChildCheckIn_ButtonPrintChildAndPickupLabels_Text
        {
            get
            {
                return Get("ChildCheckIn_ButtonPrintChildAndPickupLabels_Text");
            }
        }

        public static string ChildCheckIn_ButtonPageParent_Text
        {
            get
            {
                return Get("ChildCheckIn_ButtonPageParent_Text");
            }
        }

        public static string ChildCheckIn_GroupBoxClassInformation_Title
        {
            get
            {
                return Get("ChildCheckIn_GroupBoxClassInformation_Title");
            }
        }

        public static string ChildCheckIn_ButtonChildrenCheckInClasses_Text
        {
            get
            {
                return Get("ChildCheckIn_ButtonChildrenCheckInClasses_Text");
            }
        }

        /// <summary>
        /// The two radio-button keys are separate entries, and nothing here pairs or orders them. A
        /// caller that wants both reads each property on its own.
        /// </summary>
        public static string ChildCheckIn_RadioButtonChildFemale_Text
        {
            get
            {
                return Get("ChildCheckIn_RadioButtonChildFemale_Text");
            }
        }

        public static string ChildCheckIn_RadioButtonChildMale_Text
        {
            get
            {
                return Get("ChildCheckIn_RadioButtonChildMale_Text");
            }
        }

        public static string ChildCheckIn_label5_Text
        {
            get
            {
                return Get("ChildCheckIn_label5_Text");
            }
        }

        public static string ChildCheckIn_label18_Text
        {
            get
            {
                return Get("ChildCheckIn_label18_Text");
            }
        }

        public static string ChildCheckIn_label19_Text
        {
            get
            {
                return Get("ChildCheckIn_label19_Text");
            }
        }

        public static string ChildCheckIn_label6_Text
        {
            get
            {
                return Get("ChildCheckIn_label6_Text");
            }
        }

        public static string ChildCheckIn_ButtonChildCheckInClearForm_Text
        {
            get
            {
                return Get("ChildCheckIn_ButtonChildCheckInClearForm_Text");
            }
        }

        public static string ChildCheckIn_ButtonTabNext_Text
        {
            get
            {
                return Get("ChildCheckIn_ButtonTabNext_Text");
            }
        }

        public static string ChildCheckIn_ButtonTabBack_Text
        {
            get
            {
                return Get("ChildCheckIn_ButtonTabBack_Text");
            }
        }

        public static string ChildCheckIn_ButtonVirtualKeyboard_Text
        {
            get
            {
                return Get("ChildCheckIn_ButtonVirtualKeyboard_Text");
            }
        }

        public static string ChildCheckIn_ButtonChildCheckInHelp_AccessibleName
        {
            get
            {
                return Get("ChildCheckIn_ButtonChildCheckInHelp_AccessibleName");
            }
        }

        public static string ChildCheckIn_ButtonChildCheckInHelp_Text
        {
            get
            {
                return Get("ChildCheckIn_ButtonChildCheckInHelp_Text");
            }
        }

        public static string ChildCheckIn_label10_Text
        {
            get
            {
                return Get("ChildCheckIn_label10_Text");
            }
        }

        /// <summary>
        /// The three keys from here through ChildCheckIn__labelPickupCaption_Text contain a double
        /// underscore, which keeps a leading underscore of the control name. Get receives the
        /// double underscore as written, so an entry keyed with a single underscore would not
        /// match.
        /// </summary>
        public static string ChildCheckIn__buttonLinkPerson_Text
        {
            get
            {
                return Get("ChildCheckIn__buttonLinkPerson_Text");
            }
        }

        public static string ChildCheckIn__buttonUnmatchedChildren_Text
        {
            get
            {
                return Get("ChildCheckIn__buttonUnmatchedChildren_Text");
            }
        }

        public static string ChildCheckIn__labelLinkedPerson_Text
        {
            get
            {
                return Get("ChildCheckIn__labelLinkedPerson_Text");
            }
        }

        public static string ChildCheckIn__labelPickupCaption_Text
        {
            get
            {
                return Get("ChildCheckIn__labelPickupCaption_Text");
            }
        }

        public static string ChildCheckIn_LabelBrand_Text
        {
            get
            {
                return Get("ChildCheckIn_LabelBrand_Text");
            }
        }

        public static string ChildCheckIn_LabelPageTitle_Text
        {
            get
            {
                return Get("ChildCheckIn_LabelPageTitle_Text");
            }
        }

        public static string ChildCheckIn_Form_Text
        {
            get
            {
                return Get("ChildCheckIn_Form_Text");
            }
        }

        /// <summary>
        /// Starts the Offering group of 14 entries, running through Offering_Form_Text. The key for
        /// each total label is fixed text, and this getter inserts no numbers or amounts into the
        /// result.
        /// </summary>
        public static string Offering_LabelOfferingTitle_Text
        {
            get
            {
                return Get("Offering_LabelOfferingTitle_Text");
            }
        }

        public static string Offering_LabelOfferingDate_Text
        {
            get
            {
                return Get("Offering_LabelOfferingDate_Text");
            }
        }

        public static string Offering_CheckBoxBreakDownByFund_Text
        {
            get
            {
                return Get("Offering_CheckBoxBreakDownByFund_Text");
            }
        }

        public static string Offering_LabelTotalChecks_Text
        {
            get
            {
                return Get("Offering_LabelTotalChecks_Text");
            }
        }

        public static string Offering_LabelTotalCash_Text
        {
            get
            {
                return Get("Offering_LabelTotalCash_Text");
            }
        }

        /// <summary>
        /// This key is passed on as written. Whether the returned text includes a service name is
        /// decided by Get's result, not by this getter.
        /// </summary>
        public static string Offering_LabelTotalTithely_Text
        {
            get
            {
                return Get("Offering_LabelTotalTithely_Text");
            }
        }

        public static string Offering_LabelTotalGrand_Text
        {
            get
            {
                return Get("Offering_LabelTotalGrand_Text");
            }
        }

        public static string Offering_ButtonRemoveGift_Text
        {
            get
            {
                return Get("Offering_ButtonRemoveGift_Text");
            }
        }

        public static string Offering_ButtonOfferingHelp_AccessibleName
        {
            get
            {
                return Get("Offering_ButtonOfferingHelp_AccessibleName");
            }
        }

        public static string Offering_ButtonOfferingHelp_Text
        {
            get
            {
                return Get("Offering_ButtonOfferingHelp_Text");
            }
        }

        public static string Offering_ButtonOfferingClose_Text
        {
            get
            {
                return Get("Offering_ButtonOfferingClose_Text");
            }
        }

        public static string Offering_LabelBrand_Text
        {
            get
            {
                return Get("Offering_LabelBrand_Text");
            }
        }

        public static string Offering_LabelPageTitle_Text
        {
            get
            {
                return Get("Offering_LabelPageTitle_Text");
            }
        }

        public static string Offering_Form_Text
        {
            get
            {
                return Get("Offering_Form_Text");
            }
        }

        /// <summary>
        /// Starts the Notifications group of 25 entries, running through Notifications_Form_Text.
        /// Two of its keys end in _Title although their control parts begin with Button or
        /// groupBox, and the suffix is used as it stands.
        /// </summary>
        public static string Notifications_ButtonNotificationsClose_Text
        {
            get
            {
                return Get("Notifications_ButtonNotificationsClose_Text");
            }
        }

        public static string Notifications_ButtonNotificationsHelp_AccessibleName
        {
            get
            {
                return Get("Notifications_ButtonNotificationsHelp_AccessibleName");
            }
        }

        public static string Notifications_ButtonNotificationsHelp_Text
        {
            get
            {
                return Get("Notifications_ButtonNotificationsHelp_Text");
            }
        }

        public static string Notifications_GroupBoxControls_Title
        {
            get
            {
                return Get("Notifications_GroupBoxControls_Title");
            }
        }

        public static string Notifications_ButtonRecordMessage_Text
        {
            get
            {
                return Get("Notifications_ButtonRecordMessage_Text");
            }
        }

        public static string Notifications_ButtonClearMessage_Text
        {
            get
            {
                return Get("Notifications_ButtonClearMessage_Text");
            }
        }

        public static string Notifications_ButtonSpeakMessage_Text
        {
            get
            {
                return Get("Notifications_ButtonSpeakMessage_Text");
            }
        }

        public static string Notifications_ButtonLoadMessage_Text
        {
            get
            {
                return Get("Notifications_ButtonLoadMessage_Text");
            }
        }

        public static string Notifications_label1_Text
        {
            get
            {
                return Get("Notifications_label1_Text");
            }
        }

        public static string Notifications_ButtonSendNotificationsOut_Text
        {
            get
            {
                return Get("Notifications_ButtonSendNotificationsOut_Text");
            }
        }

        /// <summary>
        /// This key combines a Button control part with a Title suffix. The getter treats it like
        /// any other literal, so the entry must be stored under exactly this combination.
        /// </summary>
        public static string Notifications_ButtonGroups_Title
        {
            get
            {
                return Get("Notifications_ButtonGroups_Title");
            }
        }

        /// <summary>
        /// The key begins with SG71 after the group prefix. It is used as it stands, and its
        /// spelling must be reproduced exactly wherever the entry is defined.
        /// </summary>
        public static string Notifications_SG71CheckBoxEveryone_Text
        {
            get
            {
                return Get("Notifications_SG71CheckBoxEveryone_Text");
            }
        }

        public static string Notifications_ButtonShowGroups_Text
        {
            get
            {
                return Get("Notifications_ButtonShowGroups_Text");
            }
        }

        public static string Notifications_ButtonGroupSelectionAllOff_Text
        {
            get
            {
                return Get("Notifications_ButtonGroupSelectionAllOff_Text");
            }
        }

        public static string Notifications_groupBox2_Title
        {
            get
            {
                return Get("Notifications_groupBox2_Title");
            }
        }

        public static string Notifications_ButtonMessageTypeAllOff_Text
        {
            get
            {
                return Get("Notifications_ButtonMessageTypeAllOff_Text");
            }
        }

        /// <summary>
        /// Four consecutive generic label keys, label10 through label13, follow here. They are
        /// independent lookups that differ only in their trailing number.
        /// </summary>
        public static string Notifications_label10_Text
        {
            get
            {
                return Get("Notifications_label10_Text");
            }
        }

        public static string Notifications_label11_Text
        {
            get
            {
                return Get("Notifications_label11_Text");
            }
        }

        public static string Notifications_label12_Text
        {
            get
            {
                return Get("Notifications_label12_Text");
            }
        }

        public static string Notifications_label13_Text
        {
            get
            {
                return Get("Notifications_label13_Text");
            }
        }

        public static string Notifications_LabelNotifications_Text
        {
            get
            {
                return Get("Notifications_LabelNotifications_Text");
            }
        }

        /// <summary>
        /// The key spelling Receipients must match the stored entry exactly. Correcting it in only
        /// one place would leave this getter asking for a key that no longer exists.
        /// </summary>
        public static string Notifications_ButtonConfigureReceipients_Text
        {
            get
            {
                return Get("Notifications_ButtonConfigureReceipients_Text");
            }
        }

        public static string Notifications_LabelBrand_Text
        {
            get
            {
                return Get("Notifications_LabelBrand_Text");
            }
        }

        public static string Notifications_LabelPageTitle_Text
        {
            get
            {
                return Get("Notifications_LabelPageTitle_Text");
            }
        }

        public static string Notifications_Form_Text
        {
            get
            {
                return Get("Notifications_Form_Text");
            }
        }

        /// <summary>
        /// Visitation_Form_Text is the only entry with the Visitation prefix in this class. Its
        /// getter is identical in form to all the others.
        /// </summary>
        public static string Visitation_Form_Text
        {
            get
            {
                return Get("Visitation_Form_Text");
            }
        }

        /// <summary>
        /// Starts the Common group of eight entries, running through Common_LorleVelCaption. These
        /// keys carry no control name, just the prefix and one word or phrase.
        /// </summary>
        public static string Common_OK
        {
            get
            {
                return Get("Common_OK");
            }
        }

        public static string Common_Cancel
        {
            get
            {
                return Get("Common_Cancel");
            }
        }

        public static string Common_Yes
        {
            get
            {
                return Get("Common_Yes");
            }
        }

        public static string Common_No
        {
            get
            {
                return Get("Common_No");
            }
        }

        public static string Common_Abort
        {
            get
            {
                return Get("Common_Abort");
            }
        }

        public static string Common_Retry
        {
            get
            {
                return Get("Common_Retry");
            }
        }

        public static string Common_Ignore
        {
            get
            {
                return Get("Common_Ignore");
            }
        }

        /// <summary>
        /// The key Common_LorleVelCaption is used as it stands. Get receives the exact literal,
        /// including the capital V in the middle.
        /// </summary>
        public static string Common_LorleVelCaption
        {
            get
            {
                return Get("Common_LorleVelCaption");
            }
        }

        /// <summary>
        /// Starts the Main group of seven entries, running through Main_Features. Like Common,
        /// these keys have a prefix and a single descriptive part, with no control or member
        /// suffix.
        /// </summary>
        public static string Main_LoggedOut
        {
            get
            {
                return Get("Main_LoggedOut");
            }
        }

        public static string Main_Login
        {
            get
            {
                return Get("Main_Login");
            }
        }

        public static string Main_Logout
        {
            get
            {
                return Get("Main_Logout");
            }
        }

        public static string Main_SettingsRestricted
        {
            get
            {
                return Get("Main_SettingsRestricted");
            }
        }

        public static string Main_AccessDenied
        {
            get
            {
                return Get("Main_AccessDenied");
            }
        }

        public static string Main_FeatureOff
        {
            get
            {
                return Get("Main_FeatureOff");
            }
        }

        public static string Main_Features
        {
            get
            {
                return Get("Main_Features");
            }
        }

        /// <summary>
        /// Starts the Login group of 21 entries, running through Login_HelpTwoAdmins. The getter
        /// adds no arguments, so any text that depends on runtime values must be put together by
        /// the caller from the returned string.
        /// </summary>
        public static string Login_LoggingIn
        {
            get
            {
                return Get("Login_LoggingIn");
            }
        }

        public static string Login_FailedTitle
        {
            get
            {
                return Get("Login_FailedTitle");
            }
        }

        public static string Login_ErrorTitle
        {
            get
            {
                return Get("Login_ErrorTitle");
            }
        }

        public static string Login_ErrorBody
        {
            get
            {
                return Get("Login_ErrorBody");
            }
        }

        public static string Login_NewPasswordTitle
        {
            get
            {
                return Get("Login_NewPasswordTitle");
            }
        }

        public static string Login_NewPasswordBody
        {
            get
            {
                return Get("Login_NewPasswordBody");
            }
        }

        public static string Login_ChurchTitle
        {
            get
            {
                return Get("Login_ChurchTitle");
            }
        }

        /// <summary>
        /// The several Login_Church keys (NoDatabase, NotSaved, DatabaseFailed, PrepareFailed) are
        /// distinct lookups. A caller picks which message to show by which property it reads, and
        /// nothing in this class chooses among them.
        /// </summary>
        public static string Login_ChurchNoDatabase
        {
            get
            {
                return Get("Login_ChurchNoDatabase");
            }
        }

        public static string Login_ChurchNotSaved
        {
            get
            {
                return Get("Login_ChurchNotSaved");
            }
        }

        public static string Login_ChurchDatabaseFailed
        {
            get
            {
                return Get("Login_ChurchDatabaseFailed");
            }
        }

        public static string Login_ChurchPrepareFailed
        {
            get
            {
                return Get("Login_ChurchPrepareFailed");
            }
        }

        public static string Login_ChurchSwitch
        {
            get
            {
                return Get("Login_ChurchSwitch");
            }
        }

        public static string Login_ChurchNumber
        {
            get
            {
                return Get("Login_ChurchNumber");
            }
        }

        public static string Login_HelpTitle
        {
            get
            {
                return Get("Login_HelpTitle");
            }
        }

        public static string Login_HelpBody
        {
            get
            {
                return Get("Login_HelpBody");
            }
        }

        public static string Login_HelpFirstRun
        {
            get
            {
                return Get("Login_HelpFirstRun");
            }
        }

        public static string Login_HelpAskAdmin
        {
            get
            {
                return Get("Login_HelpAskAdmin");
            }
        }

        /// <summary>
        /// The Login_Help keys run from HelpTitle through HelpTwoAdmins and are independent of one
        /// another. This getter does nothing to join them, so any combining is done by the caller.
        /// </summary>
        public static string Login_HelpNamesUnreadable
        {
            get
            {
                return Get("Login_HelpNamesUnreadable");
            }
        }

        public static string Login_HelpNoAdmin
        {
            get
            {
                return Get("Login_HelpNoAdmin");
            }
        }

        /// <summary>
        /// The keys Login_HelpNoAdmin, Login_HelpOneAdmin and Login_HelpTwoAdmins differ only by a
        /// word for a count. Choosing one based on an actual number is the caller's job, not this
        /// class's.
        /// </summary>
        public static string Login_HelpOneAdmin
        {
            get
            {
                return Get("Login_HelpOneAdmin");
            }
        }

        public static string Login_HelpTwoAdmins
        {
            get
            {
                return Get("Login_HelpTwoAdmins");
            }
        }

        /// <summary>
        /// Starts the Password group of nine entries, running through Password_Continue.
        /// Password_Mismatch here and SettingsFile_PasswordMismatch above are different keys and
        /// are looked up separately.
        /// </summary>
        public static string Password_HelpTitle
        {
            get
            {
                return Get("Password_HelpTitle");
            }
        }

        public static string Password_HelpBody
        {
            get
            {
                return Get("Password_HelpBody");
            }
        }

        public static string Password_EnterCurrent
        {
            get
            {
                return Get("Password_EnterCurrent");
            }
        }

        public static string Password_Invalid
        {
            get
            {
                return Get("Password_Invalid");
            }
        }

        public static string Password_Mismatch
        {
            get
            {
                return Get("Password_Mismatch");
            }
        }

        public static string Password_Changed
        {
            get
            {
                return Get("Password_Changed");
            }
        }

        public static string Password_ChangeFailed
        {
            get
            {
                return Get("Password_ChangeFailed");
            }
        }

        public static string Password_SuccessTitle
        {
            get
            {
                return Get("Password_SuccessTitle");
            }
        }

        public static string Password_Continue
        {
            get
            {
                return Get("Password_Continue");
            }
        }

        /// <summary>
        /// Starts the RequirePassword group of five entries, running through
        /// RequirePassword_NotSaved. The getters only look up text; none of them checks a password.
        /// </summary>
        public static string RequirePassword_HelpTitle
        {
            get
            {
                return Get("RequirePassword_HelpTitle");
            }
        }

        public static string RequirePassword_HelpBody
        {
            get
            {
                return Get("RequirePassword_HelpBody");
            }
        }

        public static string RequirePassword_BothBoxes
        {
            get
            {
                return Get("RequirePassword_BothBoxes");
            }
        }

        public static string RequirePassword_Different
        {
            get
            {
                return Get("RequirePassword_Different");
            }
        }

        public static string RequirePassword_NotSaved
        {
            get
            {
                return Get("RequirePassword_NotSaved");
            }
        }

        /// <summary>
        /// Starts the About group with two entries, About_FileVersion and About_SupportNumber. Both
        /// return fixed lookup text, and no version or number is read or inserted here.
        /// </summary>
        public static string About_FileVersion
        {
            get
            {
                return Get("About_FileVersion");
            }
        }

        public static string About_SupportNumber
        {
            get
            {
                return Get("About_SupportNumber");
            }
        }

        /// <summary>
        /// Starts the Settings group of three entries, running through Settings_LanguageTitle.
        /// Because every read calls Get, a change in what Get returns appears on the next read of
        /// any property, but text already handed out is not updated.
        /// </summary>
        public static string Settings_ChurchAdminEmail
        {
            get
            {
                return Get("Settings_ChurchAdminEmail");
            }
        }

        public static string Settings_LanguageSaved
        {
            get
            {
                return Get("Settings_LanguageSaved");
            }
        }

        public static string Settings_LanguageTitle
        {
            get
            {
                return Get("Settings_LanguageTitle");
            }
        }

        /// <summary>
        /// Starts the LiveStream group of three entries, running through
        /// LiveStream_PowerPointStuck. These getters only provide text and do not inspect or
        /// control any other program.
        /// </summary>
        public static string LiveStream_CloseOpenLp
        {
            get
            {
                return Get("LiveStream_CloseOpenLp");
            }
        }

        public static string LiveStream_PowerPointBusy
        {
            get
            {
                return Get("LiveStream_PowerPointBusy");
            }
        }

        public static string LiveStream_PowerPointStuck
        {
            get
            {
                return Get("LiveStream_PowerPointStuck");
            }
        }

        /// <summary>
        /// Starts the WallCalendar group with two entries. WallCalendar_UpdatedAt is returned as
        /// stored, and no time is added by this getter.
        /// </summary>
        public static string WallCalendar_PublicDidNotRefresh
        {
            get
            {
                return Get("WallCalendar_PublicDidNotRefresh");
            }
        }

        public static string WallCalendar_UpdatedAt
        {
            get
            {
                return Get("WallCalendar_UpdatedAt");
            }
        }
        /// <summary>
        /// Starts the SetupLanguage group of four entries, running through
        /// SetupLanguage_ButtonContinue_Text. These keys follow the prefix, control name,
        /// member-name shape of the form groups above.
        /// </summary>
        public static string SetupLanguage_Form_Text
        {
            get
            {
                return Get("SetupLanguage_Form_Text");
            }
        }

        public static string SetupLanguage_LabelTitle_Text
        {
            get
            {
                return Get("SetupLanguage_LabelTitle_Text");
            }
        }

        public static string SetupLanguage_LabelBody_Text
        {
            get
            {
                return Get("SetupLanguage_LabelBody_Text");
            }
        }

        public static string SetupLanguage_ButtonContinue_Text
        {
            get
            {
                return Get("SetupLanguage_ButtonContinue_Text");
            }
        }

        /// <summary>
        /// Starts the Bulletin group of 12 entries, running through Bulletin_PdfTitle. It mixes
        /// control-based keys like Bulletin_ButtonPrint_Text with shorter ones like
        /// Bulletin_ColumnOrder, and both kinds are looked up the same way.
        /// </summary>
        public static string Bulletin_LabelIntro_Text
        {
            get
            {
                return Get("Bulletin_LabelIntro_Text");
            }
        }

        public static string Bulletin_ButtonHelp_Text
        {
            get
            {
                return Get("Bulletin_ButtonHelp_Text");
            }
        }

        public static string Bulletin_ButtonPrint_Text
        {
            get
            {
                return Get("Bulletin_ButtonPrint_Text");
            }
        }

        public static string Bulletin_ButtonClose_Text
        {
            get
            {
                return Get("Bulletin_ButtonClose_Text");
            }
        }

        /// <summary>
        /// The three Bulletin_Column keys are separate lookups. Their order in the class sets no
        /// column order, since each getter only returns text.
        /// </summary>
        public static string Bulletin_ColumnOrder
        {
            get
            {
                return Get("Bulletin_ColumnOrder");
            }
        }

        public static string Bulletin_ColumnItem
        {
            get
            {
                return Get("Bulletin_ColumnItem");
            }
        }

        public static string Bulletin_ColumnDetail
        {
            get
            {
                return Get("Bulletin_ColumnDetail");
            }
        }

        public static string Bulletin_HelpTopic
        {
            get
            {
                return Get("Bulletin_HelpTopic");
            }
        }

        public static string Bulletin_HelpBody
        {
            get
            {
                return Get("Bulletin_HelpBody");
            }
        }

        /// <summary>
        /// Bulletin_SaveTitle, Bulletin_PdfFailed and Bulletin_PdfTitle are plain lookups. No file
        /// or document work happens in these getters.
        /// </summary>
        public static string Bulletin_SaveTitle
        {
            get
            {
                return Get("Bulletin_SaveTitle");
            }
        }

        public static string Bulletin_PdfFailed
        {
            get
            {
                return Get("Bulletin_PdfFailed");
            }
        }

        public static string Bulletin_PdfTitle
        {
            get
            {
                return Get("Bulletin_PdfTitle");
            }
        }

        /// <summary>
        /// Starts the Staff group of nine entries, running through Staff_HelpBody. It has the same
        /// layout as the Trustee and ConferenceMinutes groups below: intro, three buttons, three
        /// columns, a help topic and a help body.
        /// </summary>
        public static string Staff_LabelIntro_Text
        {
            get
            {
                return Get("Staff_LabelIntro_Text");
            }
        }

        public static string Staff_ButtonHelp_Text
        {
            get
            {
                return Get("Staff_ButtonHelp_Text");
            }
        }

        public static string Staff_ButtonRefresh_Text
        {
            get
            {
                return Get("Staff_ButtonRefresh_Text");
            }
        }

        public static string Staff_ButtonClose_Text
        {
            get
            {
                return Get("Staff_ButtonClose_Text");
            }
        }

        /// <summary>
        /// The column keys under Staff, Trustee and ConferenceMinutes carry their group prefix.
        /// Staff_ColumnName and Trustee_ColumnName are therefore two entries, and a change to one
        /// leaves the other as it was.
        /// </summary>
        public static string Staff_ColumnName
        {
            get
            {
                return Get("Staff_ColumnName");
            }
        }

        public static string Staff_ColumnPosition
        {
            get
            {
                return Get("Staff_ColumnPosition");
            }
        }

        public static string Staff_ColumnEmail
        {
            get
            {
                return Get("Staff_ColumnEmail");
            }
        }

        public static string Staff_HelpTopic
        {
            get
            {
                return Get("Staff_HelpTopic");
            }
        }

        public static string Staff_HelpBody
        {
            get
            {
                return Get("Staff_HelpBody");
            }
        }

        /// <summary>
        /// Starts the Trustee group of nine entries, running through Trustee_HelpBody. Its keys
        /// have the same suffixes as the Staff group but a different prefix, so Get treats them as
        /// unrelated.
        /// </summary>
        public static string Trustee_LabelIntro_Text
        {
            get
            {
                return Get("Trustee_LabelIntro_Text");
            }
        }

        public static string Trustee_ButtonHelp_Text
        {
            get
            {
                return Get("Trustee_ButtonHelp_Text");
            }
        }

        public static string Trustee_ButtonRefresh_Text
        {
            get
            {
                return Get("Trustee_ButtonRefresh_Text");
            }
        }

        public static string Trustee_ButtonClose_Text
        {
            get
            {
                return Get("Trustee_ButtonClose_Text");
            }
        }

        public static string Trustee_ColumnName
        {
            get
            {
                return Get("Trustee_ColumnName");
            }
        }

        public static string Trustee_ColumnTerm
        {
            get
            {
                return Get("Trustee_ColumnTerm");
            }
        }

        public static string Trustee_ColumnPhone
        {
            get
            {
                return Get("Trustee_ColumnPhone");
            }
        }

        public static string Trustee_HelpTopic
        {
            get
            {
                return Get("Trustee_HelpTopic");
            }
        }

        public static string Trustee_HelpBody
        {
            get
            {
                return Get("Trustee_HelpBody");
            }
        }

        /// <summary>
        /// Starts the ConferenceMinutes group of nine entries, running through
        /// ConferenceMinutes_HelpBody. As with the other groups, adding an entry means adding a
        /// property whose literal key matches the name of the entry to look up.
        /// </summary>
        public static string ConferenceMinutes_LabelIntro_Text
        {
            get
            {
                return Get("ConferenceMinutes_LabelIntro_Text");
            }
        }

        public static string ConferenceMinutes_ButtonHelp_Text
        {
            get
            {
                return Get("ConferenceMinutes_ButtonHelp_Text");
            }
        }

        public static string ConferenceMinutes_ButtonRefresh_Text
        {
            get
            {
                return Get("ConferenceMinutes_ButtonRefresh_Text");
            }
        }

        public static string ConferenceMinutes_ButtonClose_Text
        {
            get
            {
                return Get("ConferenceMinutes_ButtonClose_Text");
            }
        }

        public static string ConferenceMinutes_ColumnDate
        {
            get
            {
                return Get("ConferenceMinutes_ColumnDate");
            }
        }

        public static string ConferenceMinutes_ColumnLocation
        {
            get
            {
                return Get("ConferenceMinutes_ColumnLocation");
            }
        }

        public static string ConferenceMinutes_ColumnAgenda
        {
            get
            {
                return Get("ConferenceMinutes_ColumnAgenda");
            }
        }

        public static string ConferenceMinutes_HelpTopic
        {
            get
            {
                return Get("ConferenceMinutes_HelpTopic");
            }
        }

        public static string ConferenceMinutes_HelpBody
        {
            get
            {
                return Get("ConferenceMinutes_HelpBody");
            }
        }

        /// <summary>
        /// Template_LabelPersonToVisit_Text is the only entry with the Template prefix and the last
        /// property in the class. Its getter is the same single forwarding call to Get as all the
        /// others.
        /// </summary>
        public static string Template_LabelPersonToVisit_Text
        {
            get
            {
                return Get("Template_LabelPersonToVisit_Text");
            }
        }
    }
}
