/*
 * Provides the app's UI text as static read-only properties on the partial Strings class, grouped
 * by form under banner comments. Each getter passes one fixed key string to Get and returns the
 * result unchanged. Nothing is cached here, so every read calls Get again and returns whatever Get
 * gives at that moment. A form that copies these values into its controls once has to read them
 * again to pick up a later change. Each property is tied to its entry only by the key literal,
 * which is spelled exactly like the property name.
 */
namespace PrineZo
{
    /// <summary>
    /// Strongly-typed UI text. Keys are <c>FormName_ControlName_Property</c>.
    /// </summary>
    public static partial class Strings
    {
        // ---- MyFacilityReservations ----------------------------------------
        public static string MyFacilityReservations_ButtonMyReservationsHelp_AccessibleName
        {
            // The key literal matches the property name character for character, and the same
            // holds for every property below. Changing only the string changes which entry Get is
            // asked for. Changing only the property name breaks callers while the lookup stays the
            // same. Keep the two in step when renaming.
            get { return Get("MyFacilityReservations_ButtonMyReservationsHelp_AccessibleName"); }
        }

        public static string MyFacilityReservations_ButtonMyReservationsHelp_Text
        {
            // This is a separate key from the AccessibleName above for the same help button. The
            // visible caption and the name exposed to accessibility tools are fetched
            // independently and can differ.
            get { return Get("MyFacilityReservations_ButtonMyReservationsHelp_Text"); }
        }

        public static string MyFacilityReservations_ButtonNewRequest_Text
        {
            get { return Get("MyFacilityReservations_ButtonNewRequest_Text"); }
        }

        public static string MyFacilityReservations_ButtonOpenReservation_Text
        {
            get { return Get("MyFacilityReservations_ButtonOpenReservation_Text"); }
        }

        public static string MyFacilityReservations_ButtonRefreshReservations_Text
        {
            get { return Get("MyFacilityReservations_ButtonRefreshReservations_Text"); }
        }

        public static string MyFacilityReservations_ButtonMyReservationsClose_Text
        {
            get { return Get("MyFacilityReservations_ButtonMyReservationsClose_Text"); }
        }

        public static string MyFacilityReservations_Form_Text
        {
            // The Form_Text keys put "Form" where a control name would go. They hold the text for
            // the window itself rather than for a control on it.
            get { return Get("MyFacilityReservations_Form_Text"); }
        }

        // ---- ChangePassword ------------------------------------------------
        public static string ChangePassword_LabelBrand_Text
        {
            // The ChangePassword block follows the same one-key-per-control-property pattern. The
            // only link to its form is the "ChangePassword_" prefix inside each literal.
            get { return Get("ChangePassword_LabelBrand_Text"); }
        }

        public static string ChangePassword_LabelPageTitle_Text
        {
            get { return Get("ChangePassword_LabelPageTitle_Text"); }
        }

        public static string ChangePassword_label1_Text
        {
            // The designer-style control names label1, label2 and label3 appear verbatim in the
            // keys. Renaming those controls does not change these lookups unless the properties
            // and literals are renamed along with them.
            get { return Get("ChangePassword_label1_Text"); }
        }

        public static string ChangePassword_label2_Text
        {
            get { return Get("ChangePassword_label2_Text"); }
        }

        public static string ChangePassword_label3_Text
        {
            get { return Get("ChangePassword_label3_Text"); }
        }

        public static string ChangePassword_ButtonModuleHelp_AccessibleName
        {
            // This is another AccessibleName and Text pair for one help button. Each value is
            // looked up under its own key, so setting one leaves the other unaffected.
            get { return Get("ChangePassword_ButtonModuleHelp_AccessibleName"); }
        }

        public static string ChangePassword_ButtonModuleHelp_Text
        {
            get { return Get("ChangePassword_ButtonModuleHelp_Text"); }
        }

        public static string ChangePassword_ButtonPasswordClose_Text
        {
            get { return Get("ChangePassword_ButtonPasswordClose_Text"); }
        }

        public static string ChangePassword_ButtonPasswordSave_Text
        {
            get { return Get("ChangePassword_ButtonPasswordSave_Text"); }
        }

        public static string ChangePassword_Form_Text
        {
            get { return Get("ChangePassword_Form_Text"); }
        }

        // ---- Nursery -------------------------------------------------------
        public static string Nursery_LabelHeading_Text
        {
            // The Nursery block uses much the same control set as Security below (Heading,
            // Instructions, Month, Year, Sundays, Serving, Add/Remove server). Because each key
            // carries its own form prefix, the two forms never share an entry and can be worded
            // separately.
            get { return Get("Nursery_LabelHeading_Text"); }
        }

        public static string Nursery_LabelInstructions_Text
        {
            get { return Get("Nursery_LabelInstructions_Text"); }
        }

        public static string Nursery_LabelMonth_Text
        {
            get { return Get("Nursery_LabelMonth_Text"); }
        }

        public static string Nursery_LabelYear_Text
        {
            get { return Get("Nursery_LabelYear_Text"); }
        }

        public static string Nursery_LabelSundays_Text
        {
            get { return Get("Nursery_LabelSundays_Text"); }
        }

        public static string Nursery_LabelServing_Text
        {
            get { return Get("Nursery_LabelServing_Text"); }
        }

        public static string Nursery_ButtonAddServer_Text
        {
            // The Add and Remove server captions are two separate keys. Only the entries whose
            // keys are asked for are read.
            get { return Get("Nursery_ButtonAddServer_Text"); }
        }

        public static string Nursery_ButtonRemoveServer_Text
        {
            get { return Get("Nursery_ButtonRemoveServer_Text"); }
        }

        public static string Nursery_ButtonCloseNursery_Text
        {
            get { return Get("Nursery_ButtonCloseNursery_Text"); }
        }

        public static string Nursery_LabelBrand_Text
        {
            get { return Get("Nursery_LabelBrand_Text"); }
        }

        public static string Nursery_LabelPageTitle_Text
        {
            get { return Get("Nursery_LabelPageTitle_Text"); }
        }

        public static string Nursery_ButtonHelp_Text
        {
            get { return Get("Nursery_ButtonHelp_Text"); }
        }

        public static string Nursery_Form_Text
        {
            // Nursery_Form_Text is the last Nursery key. From here the prefix changes to
            // Security_, and a key gets no grouping from the banner comments, only from its
            // literal.
            get { return Get("Nursery_Form_Text"); }
        }

        // ---- Security ------------------------------------------------------
        public static string Security_LabelHeading_Text
        {
            // The Security block repeats the Nursery control set under the Security_ prefix and
            // adds LabelPost, which the Nursery block has no counterpart for.
            get { return Get("Security_LabelHeading_Text"); }
        }

        public static string Security_LabelInstructions_Text
        {
            get { return Get("Security_LabelInstructions_Text"); }
        }

        public static string Security_LabelMonth_Text
        {
            get { return Get("Security_LabelMonth_Text"); }
        }

        public static string Security_LabelYear_Text
        {
            get { return Get("Security_LabelYear_Text"); }
        }

        public static string Security_LabelSundays_Text
        {
            get { return Get("Security_LabelSundays_Text"); }
        }

        public static string Security_LabelServing_Text
        {
            get { return Get("Security_LabelServing_Text"); }
        }

        public static string Security_LabelPost_Text
        {
            // Security_LabelPost_Text has no Nursery twin. Copying the Nursery block to build a
            // similar form would not produce this key.
            get { return Get("Security_LabelPost_Text"); }
        }

        public static string Security_ButtonAddServer_Text
        {
            get { return Get("Security_ButtonAddServer_Text"); }
        }

        public static string Security_ButtonRemoveServer_Text
        {
            get { return Get("Security_ButtonRemoveServer_Text"); }
        }

        public static string Security_ButtonCloseSecurity_Text
        {
            get { return Get("Security_ButtonCloseSecurity_Text"); }
        }

        public static string Security_LabelBrand_Text
        {
            get { return Get("Security_LabelBrand_Text"); }
        }

        public static string Security_LabelPageTitle_Text
        {
            get { return Get("Security_LabelPageTitle_Text"); }
        }

        public static string Security_ButtonHelp_Text
        {
            get { return Get("Security_ButtonHelp_Text"); }
        }

        public static string Security_Form_Text
        {
            get { return Get("Security_Form_Text"); }
        }

        public static string Security_PostNone
        {
            // Security_PostNone and the four Post keys after it have no trailing property segment.
            // They depart from the three-part FormName_ControlName_Property shape, and Get
            // receives them exactly as written.
            get { return Get("Security_PostNone"); }
        }

        public static string Security_PostLead
        {
            get { return Get("Security_PostLead"); }
        }

        public static string Security_PostParking
        {
            get { return Get("Security_PostParking"); }
        }

        public static string Security_PostDoor
        {
            get { return Get("Security_PostDoor"); }
        }

        public static string Security_PostRoaming
        {
            get { return Get("Security_PostRoaming"); }
        }

        public static string Security_AlreadyServing
        {
            // Security_AlreadyServing and Security_Help likewise have only two segments. A lookup
            // with that exact two-part string is needed to reach these entries.
            get { return Get("Security_AlreadyServing"); }
        }

        public static string Security_Help
        {
            get { return Get("Security_Help"); }
        }

        public static string Announcements_ButtonSecurity_Text
        {
            // This key starts with Announcements_ even though it sits under the Security banner.
            // The banner groups properties for reading only. The literal decides the lookup, so
            // this entry belongs to the Announcements naming space.
            get { return Get("Announcements_ButtonSecurity_Text"); }
        }

        public static string Gen_Ppt_Security
        {
            // Gen_Ppt_Security, Recurring_KindSecurity and Preview_SlideSecurity each use yet
            // another prefix. Like the Announcements key above, they are grouped here by topic but
            // looked up under their own names.
            get { return Get("Gen_Ppt_Security"); }
        }

        public static string Recurring_KindSecurity
        {
            get { return Get("Recurring_KindSecurity"); }
        }

        public static string Preview_SlideSecurity
        {
            get { return Get("Preview_SlideSecurity"); }
        }

        // ---- ClassRoom -----------------------------------------------------
        public static string ClassRoom_LabelBrand_Text
        {
            // The ClassRoom block opens with the LabelBrand and LabelPageTitle pair that most
            // blocks in this class repeat. Each block's pair is a separate key, so brand and title
            // text can differ per form.
            get { return Get("ClassRoom_LabelBrand_Text"); }
        }

        public static string ClassRoom_LabelPageTitle_Text
        {
            get { return Get("ClassRoom_LabelPageTitle_Text"); }
        }

        public static string ClassRoom_LabelPrayerRequestSelect_Text
        {
            // The key keeps the control name LabelPrayerRequestSelect under the ClassRoom_ prefix.
            // The lookup depends only on this exact string, not on what the control shows.
            get { return Get("ClassRoom_LabelPrayerRequestSelect_Text"); }
        }

        public static string ClassRoom_labelClassName_Text
        {
            // The lowercase "labelClassName" and "labelClassLocation" segments are kept as-is in
            // the keys. Changing their case in the property name alone would leave the literal and
            // the name out of step.
            get { return Get("ClassRoom_labelClassName_Text"); }
        }

        public static string ClassRoom_labelClassLocation_Text
        {
            get { return Get("ClassRoom_labelClassLocation_Text"); }
        }

        public static string ClassRoom_ButtonShowVirtualKeyboard_Text
        {
            get { return Get("ClassRoom_ButtonShowVirtualKeyboard_Text"); }
        }

        public static string ClassRoom_ButtonSundaySchoolClassClear_Text
        {
            // The Clear, AddNew, Delete, Save and Close captions for the Sunday school class
            // buttons are five separate keys read one at a time.
            get { return Get("ClassRoom_ButtonSundaySchoolClassClear_Text"); }
        }

        public static string ClassRoom_ButtonSundaySchoolClassAddNew_Text
        {
            get { return Get("ClassRoom_ButtonSundaySchoolClassAddNew_Text"); }
        }

        public static string ClassRoom_ButtonSundaySchoolClassDelete_Text
        {
            get { return Get("ClassRoom_ButtonSundaySchoolClassDelete_Text"); }
        }

        public static string ClassRoom_ButtonSundaySchoolClassSave_Text
        {
            get { return Get("ClassRoom_ButtonSundaySchoolClassSave_Text"); }
        }

        public static string ClassRoom_ButtonSundaySchoolClassClose_Text
        {
            get { return Get("ClassRoom_ButtonSundaySchoolClassClose_Text"); }
        }

        public static string ClassRoom_Form_Text
        {
            get { return Get("ClassRoom_Form_Text"); }
        }

        // ---- ChurchDirectory -----------------------------------------------
        public static string ChurchDirectory_ButtonChurchDirectoryHelp_AccessibleName
        {
            // The ChurchDirectory block is the largest group here. It starts with the same
            // AccessibleName and Text help-button pair seen in other blocks.
            get { return Get("ChurchDirectory_ButtonChurchDirectoryHelp_AccessibleName"); }
        }

        public static string ChurchDirectory_ButtonChurchDirectoryHelp_Text
        {
            get { return Get("ChurchDirectory_ButtonChurchDirectoryHelp_Text"); }
        }

        public static string ChurchDirectory_ButtonChurchDirectoryClose_Text
        {
            get { return Get("ChurchDirectory_ButtonChurchDirectoryClose_Text"); }
        }

        public static string ChurchDirectory_ButtonChangePicture_Text
        {
            get { return Get("ChurchDirectory_ButtonChangePicture_Text"); }
        }

        public static string ChurchDirectory_ButtonChurchDirectorySave_Text
        {
            get { return Get("ChurchDirectory_ButtonChurchDirectorySave_Text"); }
        }

        public static string ChurchDirectory_LabelSearch_Text
        {
            get { return Get("ChurchDirectory_LabelSearch_Text"); }
        }

        public static string ChurchDirectory_CheckBoxListedOnly_Text
        {
            get { return Get("ChurchDirectory_CheckBoxListedOnly_Text"); }
        }

        public static string ChurchDirectory_LabelDirectoryStatus_Text
        {
            get { return Get("ChurchDirectory_LabelDirectoryStatus_Text"); }
        }

        public static string ChurchDirectory_GroupBoxFamilyDetails_Title
        {
            // This key ends in _Title rather than _Text. The property segment of the name is part
            // of the key, so a Title entry and a Text entry for the same control would be distinct
            // lookups.
            get { return Get("ChurchDirectory_GroupBoxFamilyDetails_Title"); }
        }

        public static string ChurchDirectory_ButtonPdfPrevious_Text
        {
            // ButtonPdfPrevious, LabelPdfPage and ButtonPdfNext make up three independent keys.
            // Reading one does not fetch the others.
            get { return Get("ChurchDirectory_ButtonPdfPrevious_Text"); }
        }

        public static string ChurchDirectory_LabelPdfPage_Text
        {
            get { return Get("ChurchDirectory_LabelPdfPage_Text"); }
        }

        public static string ChurchDirectory_ButtonPdfNext_Text
        {
            get { return Get("ChurchDirectory_ButtonPdfNext_Text"); }
        }

        public static string ChurchDirectory_GroupBoxPrivacy_Title
        {
            // GroupBoxPrivacy_Title is the second _Title key in this block, next to
            // GroupBoxFamilyDetails_Title above.
            get { return Get("ChurchDirectory_GroupBoxPrivacy_Title"); }
        }

        public static string ChurchDirectory_LabelEditingFamily_Text
        {
            get { return Get("ChurchDirectory_LabelEditingFamily_Text"); }
        }

        public static string ChurchDirectory_CheckBoxIncludePicture_Text
        {
            // IncludePicture, IncludeEmail, IncludePhone, IncludeAddress, IncludeName and
            // IncludeFamily are six checkbox captions, each fetched under its own key.
            get { return Get("ChurchDirectory_CheckBoxIncludePicture_Text"); }
        }

        public static string ChurchDirectory_CheckBoxIncludeEmail_Text
        {
            get { return Get("ChurchDirectory_CheckBoxIncludeEmail_Text"); }
        }

        public static string ChurchDirectory_CheckBoxIncludePhone_Text
        {
            get { return Get("ChurchDirectory_CheckBoxIncludePhone_Text"); }
        }

        public static string ChurchDirectory_CheckBoxIncludeAddress_Text
        {
            get { return Get("ChurchDirectory_CheckBoxIncludeAddress_Text"); }
        }

        public static string ChurchDirectory_CheckBoxIncludeName_Text
        {
            get { return Get("ChurchDirectory_CheckBoxIncludeName_Text"); }
        }

        public static string ChurchDirectory_CheckBoxIncludeFamily_Text
        {
            get { return Get("ChurchDirectory_CheckBoxIncludeFamily_Text"); }
        }

        public static string ChurchDirectory_ButtonExportDirectory_Text
        {
            // The Export and Email directory buttons each have their own key. Neither caption is
            // built from the other.
            get { return Get("ChurchDirectory_ButtonExportDirectory_Text"); }
        }

        public static string ChurchDirectory_ButtonEmailDirectory_Text
        {
            get { return Get("ChurchDirectory_ButtonEmailDirectory_Text"); }
        }

        public static string ChurchDirectory_LabelBrand_Text
        {
            get { return Get("ChurchDirectory_LabelBrand_Text"); }
        }

        public static string ChurchDirectory_LabelPageTitle_Text
        {
            get { return Get("ChurchDirectory_LabelPageTitle_Text"); }
        }

        public static string ChurchDirectory_Form_Text
        {
            get { return Get("ChurchDirectory_Form_Text"); }
        }

        // ---- ExpenseReference ----------------------------------------------
        public static string ExpenseReference_LabelBrand_Text
        {
            // The ExpenseReference block has six keys: brand, page title, prompt, Cancel, Save and
            // the form title.
            get { return Get("ExpenseReference_LabelBrand_Text"); }
        }

        public static string ExpenseReference_LabelPageTitle_Text
        {
            get { return Get("ExpenseReference_LabelPageTitle_Text"); }
        }

        public static string ExpenseReference_LabelPrompt_Text
        {
            get { return Get("ExpenseReference_LabelPrompt_Text"); }
        }

        public static string ExpenseReference_ButtonCancel_Text
        {
            get { return Get("ExpenseReference_ButtonCancel_Text"); }
        }

        public static string ExpenseReference_ButtonSave_Text
        {
            get { return Get("ExpenseReference_ButtonSave_Text"); }
        }

        public static string ExpenseReference_Form_Text
        {
            get { return Get("ExpenseReference_Form_Text"); }
        }

        // ---- TithelyImport -------------------------------------------------
        public static string TithelyImport_LabelImportTitle_Text
        {
            // In the TithelyImport block, the LabelImportTitle and LabelImportHelp keys are
            // separate from the LabelBrand and LabelPageTitle pair further down.
            get { return Get("TithelyImport_LabelImportTitle_Text"); }
        }

        public static string TithelyImport_LabelImportHelp_Text
        {
            get { return Get("TithelyImport_LabelImportHelp_Text"); }
        }

        public static string TithelyImport_ButtonBrowse_Text
        {
            get { return Get("TithelyImport_ButtonBrowse_Text"); }
        }

        public static string TithelyImport_LabelFile_Text
        {
            get { return Get("TithelyImport_LabelFile_Text"); }
        }

        public static string TithelyImport_LabelFundTitle_Text
        {
            get { return Get("TithelyImport_LabelFundTitle_Text"); }
        }

        public static string TithelyImport_LabelFundMapEmpty_Text
        {
            // LabelFundMapEmpty_Text is its own key, separate from LabelFundTitle_Text above.
            get { return Get("TithelyImport_LabelFundMapEmpty_Text"); }
        }

        public static string TithelyImport_LabelSummary_Text
        {
            get { return Get("TithelyImport_LabelSummary_Text"); }
        }

        public static string TithelyImport_ButtonConfirm_Text
        {
            // The Confirm and CloseImport buttons have separate keys, so their captions are read
            // independently.
            get { return Get("TithelyImport_ButtonConfirm_Text"); }
        }

        public static string TithelyImport_ButtonCloseImport_Text
        {
            get { return Get("TithelyImport_ButtonCloseImport_Text"); }
        }

        public static string TithelyImport_LabelBrand_Text
        {
            get { return Get("TithelyImport_LabelBrand_Text"); }
        }

        public static string TithelyImport_LabelPageTitle_Text
        {
            get { return Get("TithelyImport_LabelPageTitle_Text"); }
        }

        public static string TithelyImport_ButtonHelp_Text
        {
            get { return Get("TithelyImport_ButtonHelp_Text"); }
        }

        public static string TithelyImport_Form_Text
        {
            get { return Get("TithelyImport_Form_Text"); }
        }

        // ---- Bulletin ------------------------------------------------------
        public static string Bulletin_LabelBrand_Text
        {
            // The Bulletin block holds only brand, page title and form title. Any other text on
            // that form is not read through this block.
            get { return Get("Bulletin_LabelBrand_Text"); }
        }

        public static string Bulletin_LabelPageTitle_Text
        {
            get { return Get("Bulletin_LabelPageTitle_Text"); }
        }

        public static string Bulletin_Form_Text
        {
            get { return Get("Bulletin_Form_Text"); }
        }

        // ---- SermonNotes ---------------------------------------------------
        public static string SermonNotes_ButtonSermonNotesDisplayNotes_Text
        {
            // The SermonNotes block names its buttons with a repeated "SermonNotes" segment, as in
            // SermonNotes_ButtonSermonNotesDisplayNotes_Text. That repetition is part of the
            // literal and must be kept exactly for the lookup to match.
            get { return Get("SermonNotes_ButtonSermonNotesDisplayNotes_Text"); }
        }

        public static string SermonNotes_ButtonSermonNotesDisplayPowerPoint_Text
        {
            get { return Get("SermonNotes_ButtonSermonNotesDisplayPowerPoint_Text"); }
        }

        public static string SermonNotes_ButtonSermonNotesEditPowerPoint_Text
        {
            get { return Get("SermonNotes_ButtonSermonNotesEditPowerPoint_Text"); }
        }

        public static string SermonNotes_ButtonSermonNotesEmailPowerPoint_Text
        {
            get { return Get("SermonNotes_ButtonSermonNotesEmailPowerPoint_Text"); }
        }

        public static string SermonNotes_ButtonSermonNotesEmailPdf_Text
        {
            // EmailPowerPoint, EmailPdf and EmailBoth are three separate caption keys. The "Both"
            // caption is not composed from the other two.
            get { return Get("SermonNotes_ButtonSermonNotesEmailPdf_Text"); }
        }

        public static string SermonNotes_ButtonSermonNotesEmailBoth_Text
        {
            get { return Get("SermonNotes_ButtonSermonNotesEmailBoth_Text"); }
        }

        public static string SermonNotes_ButtonSermonEmailChurch_Text
        {
            // ButtonSermonEmailChurch and ButtonSermonEmailMine drop the "Notes" segment that the
            // buttons around them carry. The literal spelling is what Get receives.
            get { return Get("SermonNotes_ButtonSermonEmailChurch_Text"); }
        }

        public static string SermonNotes_ButtonSermonEmailMine_Text
        {
            get { return Get("SermonNotes_ButtonSermonEmailMine_Text"); }
        }

        public static string Mail_ButtonSendTestEmail_Text
        {
            // This key uses the Mail_ prefix although it sits among the SermonNotes properties. As
            // with the Security block, its position here has no effect on the lookup.
            get { return Get("Mail_ButtonSendTestEmail_Text"); }
        }

        public static string SermonNotes_ButtonSermonNotesGeneratePowerPoint_Text
        {
            get { return Get("SermonNotes_ButtonSermonNotesGeneratePowerPoint_Text"); }
        }

        public static string SermonNotes_ButtonSermonNotesFillOutForm_Text
        {
            get { return Get("SermonNotes_ButtonSermonNotesFillOutForm_Text"); }
        }

        public static string SermonNotes_LabelMessages_Text
        {
            get { return Get("SermonNotes_LabelMessages_Text"); }
        }

        public static string SermonNotes_ButtonSermonNotesClose_Text
        {
            get { return Get("SermonNotes_ButtonSermonNotesClose_Text"); }
        }

        public static string SermonNotes_label2_Text
        {
            // SermonNotes_label2_Text keeps a designer-style control name, the same as the label
            // keys in ChangePassword.
            get { return Get("SermonNotes_label2_Text"); }
        }

        public static string SermonNotes_ButtonModuleHelp_AccessibleName
        {
            get { return Get("SermonNotes_ButtonModuleHelp_AccessibleName"); }
        }

        public static string SermonNotes_ButtonModuleHelp_Text
        {
            get { return Get("SermonNotes_ButtonModuleHelp_Text"); }
        }

        public static string SermonNotes_LabelBrand_Text
        {
            get { return Get("SermonNotes_LabelBrand_Text"); }
        }

        public static string SermonNotes_LabelPageTitle_Text
        {
            get { return Get("SermonNotes_LabelPageTitle_Text"); }
        }

        public static string SermonNotes_Form_Text
        {
            get { return Get("SermonNotes_Form_Text"); }
        }

        // ---- PersonPicker --------------------------------------------------
        public static string PersonPicker_LabelBrand_Text
        {
            // The PersonPicker block mixes a lowercase "labelSearch" segment with PascalCase
            // button segments. Each key preserves the casing of its control name.
            get { return Get("PersonPicker_LabelBrand_Text"); }
        }

        public static string PersonPicker_LabelPageTitle_Text
        {
            get { return Get("PersonPicker_LabelPageTitle_Text"); }
        }

        public static string PersonPicker_labelSearch_Text
        {
            get { return Get("PersonPicker_labelSearch_Text"); }
        }

        public static string PersonPicker_ButtonSelectPersonCancel_Text
        {
            get { return Get("PersonPicker_ButtonSelectPersonCancel_Text"); }
        }

        public static string PersonPicker_ButtonSelect_Text
        {
            get { return Get("PersonPicker_ButtonSelect_Text"); }
        }

        public static string PersonPicker_Form_Text
        {
            get { return Get("PersonPicker_Form_Text"); }
        }

        // ---- RoleManager ---------------------------------------------------
        public static string RoleManager_label1_Text
        {
            // The RoleManager keys mix naming styles: label1, btnSaveRole, chkIsAdmin next to
            // CheckBoxModule... and ButtonModuleHelp. Each literal copies its property name
            // exactly, so any rename has to treat the two as one change.
            get { return Get("RoleManager_label1_Text"); }
        }

        public static string RoleManager_btnSaveRole_Text
        {
            get { return Get("RoleManager_btnSaveRole_Text"); }
        }

        public static string RoleManager_label4_Text
        {
            get { return Get("RoleManager_label4_Text"); }
        }

        public static string RoleManager_btnCancelEdit_Text
        {
            get { return Get("RoleManager_btnCancelEdit_Text"); }
        }

        public static string RoleManager_CheckBoxModuleAnnouncements_Text
        {
            // There are seventeen CheckBoxModule keys, from Announcements through Visitors. Each
            // caption is fetched separately, so adding a module checkbox also needs a new property
            // and key of its own.
            get { return Get("RoleManager_CheckBoxModuleAnnouncements_Text"); }
        }

        public static string RoleManager_CheckBoxModuleCalendar_Text
        {
            get { return Get("RoleManager_CheckBoxModuleCalendar_Text"); }
        }

        public static string RoleManager_CheckBoxModuleChildCheckIn_Text
        {
            get { return Get("RoleManager_CheckBoxModuleChildCheckIn_Text"); }
        }

        public static string RoleManager_CheckBoxModuleFacilities_Text
        {
            get { return Get("RoleManager_CheckBoxModuleFacilities_Text"); }
        }

        public static string RoleManager_CheckBoxModuleFacilityApprove_Text
        {
            get { return Get("RoleManager_CheckBoxModuleFacilityApprove_Text"); }
        }

        public static string RoleManager_CheckBoxModuleFacilityManage_Text
        {
            get { return Get("RoleManager_CheckBoxModuleFacilityManage_Text"); }
        }

        public static string RoleManager_CheckBoxModuleFinance_Text
        {
            get { return Get("RoleManager_CheckBoxModuleFinance_Text"); }
        }

        public static string RoleManager_CheckBoxModuleLiveStream_Text
        {
            get { return Get("RoleManager_CheckBoxModuleLiveStream_Text"); }
        }

        public static string RoleManager_CheckBoxModuleMembers_Text
        {
            get { return Get("RoleManager_CheckBoxModuleMembers_Text"); }
        }

        public static string RoleManager_CheckBoxModuleNotifications_Text
        {
            get { return Get("RoleManager_CheckBoxModuleNotifications_Text"); }
        }

        public static string RoleManager_CheckBoxModuleOffering_Text
        {
            get { return Get("RoleManager_CheckBoxModuleOffering_Text"); }
        }

        public static string RoleManager_CheckBoxModulePrayerRequests_Text
        {
            get { return Get("RoleManager_CheckBoxModulePrayerRequests_Text"); }
        }

        public static string RoleManager_CheckBoxModuleSermonNotes_Text
        {
            get { return Get("RoleManager_CheckBoxModuleSermonNotes_Text"); }
        }

        public static string RoleManager_CheckBoxModuleSundaySchool_Text
        {
            get { return Get("RoleManager_CheckBoxModuleSundaySchool_Text"); }
        }

        public static string RoleManager_CheckBoxModuleUserManagement_Text
        {
            get { return Get("RoleManager_CheckBoxModuleUserManagement_Text"); }
        }

        public static string RoleManager_CheckBoxModuleUserSettings_Text
        {
            get { return Get("RoleManager_CheckBoxModuleUserSettings_Text"); }
        }

        public static string RoleManager_CheckBoxModuleVisitors_Text
        {
            get { return Get("RoleManager_CheckBoxModuleVisitors_Text"); }
        }

        public static string RoleManager_chkIsAdmin_Text
        {
            // chkIsAdmin uses the "chk" prefix instead of "CheckBox". The key differs from the
            // module checkbox keys in shape as well as name.
            get { return Get("RoleManager_chkIsAdmin_Text"); }
        }

        public static string RoleManager_btnDeleteRole_Text
        {
            // The DeleteRole, EditRole and NewRole buttons, along with SaveRole and CancelEdit
            // above, each map to a single key.
            get { return Get("RoleManager_btnDeleteRole_Text"); }
        }

        public static string RoleManager_btnEditRole_Text
        {
            get { return Get("RoleManager_btnEditRole_Text"); }
        }

        public static string RoleManager_btnNewRole_Text
        {
            get { return Get("RoleManager_btnNewRole_Text"); }
        }

        public static string RoleManager_ButtonModuleHelp_AccessibleName
        {
            // RoleManager has the same AccessibleName and Text help-button pair as several other
            // blocks, with its own prefix so its entries stay separate.
            get { return Get("RoleManager_ButtonModuleHelp_AccessibleName"); }
        }

        public static string RoleManager_ButtonModuleHelp_Text
        {
            get { return Get("RoleManager_ButtonModuleHelp_Text"); }
        }

        public static string RoleManager_LabelBrand_Text
        {
            get { return Get("RoleManager_LabelBrand_Text"); }
        }

        public static string RoleManager_LabelPageTitle_Text
        {
            get { return Get("RoleManager_LabelPageTitle_Text"); }
        }

        public static string RoleManager_ButtonClose_Text
        {
            get { return Get("RoleManager_ButtonClose_Text"); }
        }

        public static string RoleManager_Form_Text
        {
            get { return Get("RoleManager_Form_Text"); }
        }

        // ---- AiFeatures ----------------------------------------------------
        public static string AiFeatures_LabelBrand_Text
        {
            // The AiFeatures block includes a _Title key for CardAi alongside _Text keys for
            // labels and checkboxes.
            get { return Get("AiFeatures_LabelBrand_Text"); }
        }

        public static string AiFeatures_LabelPageTitle_Text
        {
            get { return Get("AiFeatures_LabelPageTitle_Text"); }
        }

        public static string AiFeatures_CardAi_Title
        {
            get { return Get("AiFeatures_CardAi_Title"); }
        }

        public static string AiFeatures_LabelProvider_Text
        {
            get { return Get("AiFeatures_LabelProvider_Text"); }
        }

        public static string AiFeatures_LabelGap_Text
        {
            get { return Get("AiFeatures_LabelGap_Text"); }
        }

        public static string AiFeatures_CheckBoxUseAiHelp_Text
        {
            // UseAiHelp, UseAiChecks and UseAiImages are three checkbox caption keys, each read
            // independently.
            get { return Get("AiFeatures_CheckBoxUseAiHelp_Text"); }
        }

        public static string AiFeatures_CheckBoxUseAiChecks_Text
        {
            get { return Get("AiFeatures_CheckBoxUseAiChecks_Text"); }
        }

        public static string AiFeatures_CheckBoxUseAiImages_Text
        {
            get { return Get("AiFeatures_CheckBoxUseAiImages_Text"); }
        }

        public static string AiFeatures_LabelSwitchNote_Text
        {
            // LabelSwitchNote_Text is a separate key from the checkbox captions above it.
            get { return Get("AiFeatures_LabelSwitchNote_Text"); }
        }

        public static string AiFeatures_ButtonClose_Text
        {
            get { return Get("AiFeatures_ButtonClose_Text"); }
        }

        public static string AiFeatures_Form_Text
        {
            get { return Get("AiFeatures_Form_Text"); }
        }

        // ---- AboutMinistry -------------------------------------------------
        public static string AboutMinistry_LabelBrand_Text
        {
            // The AboutMinistry block has only brand, page title, Close and form title.
            get { return Get("AboutMinistry_LabelBrand_Text"); }
        }

        public static string AboutMinistry_LabelPageTitle_Text
        {
            get { return Get("AboutMinistry_LabelPageTitle_Text"); }
        }

        public static string AboutMinistry_ButtonClose_Text
        {
            get { return Get("AboutMinistry_ButtonClose_Text"); }
        }

        public static string AboutMinistry_Form_Text
        {
            get { return Get("AboutMinistry_Form_Text"); }
        }

        // ---- ContactRequestDetail ------------------------------------------
        public static string ContactRequestDetail_LabelBrand_Text
        {
            // The ContactRequestDetail block follows the same brand and title opening, plus
            // MarkReviewed and Close button captions.
            get { return Get("ContactRequestDetail_LabelBrand_Text"); }
        }

        public static string ContactRequestDetail_LabelPageTitle_Text
        {
            get { return Get("ContactRequestDetail_LabelPageTitle_Text"); }
        }

        public static string ContactRequestDetail_ButtonMarkReviewed_Text
        {
            get { return Get("ContactRequestDetail_ButtonMarkReviewed_Text"); }
        }

        public static string ContactRequestDetail_ButtonClose_Text
        {
            get { return Get("ContactRequestDetail_ButtonClose_Text"); }
        }

        public static string ContactRequestDetail_Form_Text
        {
            get { return Get("ContactRequestDetail_Form_Text"); }
        }

        // ---- NewChurchWizard -----------------------------------------------
        public static string NewChurchWizard_LabelBrand_Text
        {
            // The NewChurchWizard block covers two tab pages, with the TabPageChurch and
            // TabPageDatabase keys below giving their tab captions.
            get { return Get("NewChurchWizard_LabelBrand_Text"); }
        }

        public static string NewChurchWizard_LabelPageTitle_Text
        {
            get { return Get("NewChurchWizard_LabelPageTitle_Text"); }
        }

        public static string NewChurchWizard_TabPageChurch_Text
        {
            get { return Get("NewChurchWizard_TabPageChurch_Text"); }
        }

        public static string NewChurchWizard_LabelTitle_Text
        {
            get { return Get("NewChurchWizard_LabelTitle_Text"); }
        }

        public static string NewChurchWizard_LabelChurchName_Text
        {
            get { return Get("NewChurchWizard_LabelChurchName_Text"); }
        }

        public static string NewChurchWizard_LabelShortName_Text
        {
            get { return Get("NewChurchWizard_LabelShortName_Text"); }
        }

        public static string NewChurchWizard_LabelTimeZone_Text
        {
            get { return Get("NewChurchWizard_LabelTimeZone_Text"); }
        }

        public static string NewChurchWizard_LabelCampuses_Text
        {
            get { return Get("NewChurchWizard_LabelCampuses_Text"); }
        }

        public static string NewChurchWizard_LabelAdminUser_Text
        {
            get { return Get("NewChurchWizard_LabelAdminUser_Text"); }
        }

        /// <summary>
        /// These password-related keys fetch label captions only. No password value passes through
        /// these properties.
        /// </summary>
        public static string NewChurchWizard_LabelAdminPassword_Text
        {
            get { return Get("NewChurchWizard_LabelAdminPassword_Text"); }
        }

        public static string NewChurchWizard_LabelConfirmPassword_Text
        {
            get { return Get("NewChurchWizard_LabelConfirmPassword_Text"); }
        }

        public static string NewChurchWizard_CheckBoxMakeActive_Text
        {
            get { return Get("NewChurchWizard_CheckBoxMakeActive_Text"); }
        }

        public static string NewChurchWizard_TabPageDatabase_Text
        {
            // TabPageDatabase_Text starts the database tab's captions: server, port, name, user
            // and password labels, followed by the install, test and create buttons.
            get { return Get("NewChurchWizard_TabPageDatabase_Text"); }
        }

        public static string NewChurchWizard_LabelDatabase_Text
        {
            get { return Get("NewChurchWizard_LabelDatabase_Text"); }
        }

        public static string NewChurchWizard_ButtonInstallLocalDatabase_Text
        {
            get { return Get("NewChurchWizard_ButtonInstallLocalDatabase_Text"); }
        }

        public static string NewChurchWizard_LabelDatabaseServer_Text
        {
            get { return Get("NewChurchWizard_LabelDatabaseServer_Text"); }
        }

        public static string NewChurchWizard_LabelDatabasePort_Text
        {
            get { return Get("NewChurchWizard_LabelDatabasePort_Text"); }
        }

        public static string NewChurchWizard_LabelDatabaseName_Text
        {
            get { return Get("NewChurchWizard_LabelDatabaseName_Text"); }
        }

        public static string NewChurchWizard_LabelDatabaseUser_Text
        {
            get { return Get("NewChurchWizard_LabelDatabaseUser_Text"); }
        }

        public static string NewChurchWizard_LabelDatabasePassword_Text
        {
            // LabelDatabasePassword_Text is distinct from LabelAdminPassword_Text above. The
            // database tab and the church tab each fetch their own caption.
            get { return Get("NewChurchWizard_LabelDatabasePassword_Text"); }
        }

        public static string NewChurchWizard_ButtonTestConnection_Text
        {
            get { return Get("NewChurchWizard_ButtonTestConnection_Text"); }
        }

        public static string NewChurchWizard_ButtonModuleHelp_Text
        {
            get { return Get("NewChurchWizard_ButtonModuleHelp_Text"); }
        }

        public static string NewChurchWizard_ButtonCreateDatabase_Text
        {
            // The CreateDatabase, Close and Save buttons each read their own key. The Save caption
            // here is separate from the Save keys of other forms.
            get { return Get("NewChurchWizard_ButtonCreateDatabase_Text"); }
        }

        public static string NewChurchWizard_ButtonClose_Text
        {
            get { return Get("NewChurchWizard_ButtonClose_Text"); }
        }

        public static string NewChurchWizard_ButtonSave_Text
        {
            get { return Get("NewChurchWizard_ButtonSave_Text"); }
        }

        public static string NewChurchWizard_Form_Text
        {
            get { return Get("NewChurchWizard_Form_Text"); }
        }

        // ---- SundaySchoolClass ---------------------------------------------
        public static string SundaySchoolClass_groupBox2_Title
        {
            // The SundaySchoolClass block keys on designer-style names such as groupBox2, label1,
            // label2 and label5. This one ends in _Title because it belongs to a group box.
            get { return Get("SundaySchoolClass_groupBox2_Title"); }
        }

        public static string SundaySchoolClass_label1_Text
        {
            get { return Get("SundaySchoolClass_label1_Text"); }
        }

        public static string SundaySchoolClass_labelLinkedRoom_Text
        {
            // labelLinkedRoom_Text keeps the lowercase "label" start that matches its control
            // name.
            get { return Get("SundaySchoolClass_labelLinkedRoom_Text"); }
        }

        public static string SundaySchoolClass_label2_Text
        {
            get { return Get("SundaySchoolClass_label2_Text"); }
        }

        public static string SundaySchoolClass_label5_Text
        {
            // SundaySchoolClass_label5_Text is the last property in this block. Like every other
            // getter here, it returns Get's result for its exact key on each read.
            get { return Get("SundaySchoolClass_label5_Text"); }
        }
    }
}
