/*
 * Supplies the text for captions, titles and accessible names on several forms through read-only
 * static properties, one property per text. Each property passes its own name, as a string
 * literal, to Get and returns whatever Get gives back. Nothing here keeps state or caches a
 * result, so every read of a property calls Get again and reflects Get's answer at that moment.
 * Because the class is partial and static, these properties join the other members of Strings, so
 * no property name here may repeat one declared elsewhere in the class. Each region is named after
 * a designer file, and its keys begin with that file's form name.
 */
namespace PrineZo;

public static partial class Strings
{
    #region SundaySchoolClass.Designer.cs
    /// <summary>
    /// Every key in this class follows the pattern FormName_ControlName_PropertyName and matches
    /// its property name character for character; this property, for example, sends exactly
    /// SundaySchoolClass_labelDescription_Text. The key is a plain string literal, so the compiler
    /// does not check it against the property name. Renaming one without the other still builds,
    /// and the mismatch only shows when Get receives the changed key.
    /// </summary>
    public static string SundaySchoolClass_labelDescription_Text { get { return Get("SundaySchoolClass_labelDescription_Text"); } }
    /// <summary>
    /// labelAgeMin and labelAgeTo are two separate keys, so the text shown before and between the
    /// age bounds is looked up independently. Changing the value behind one does not change the
    /// other.
    /// </summary>
    public static string SundaySchoolClass_labelAgeMin_Text { get { return Get("SundaySchoolClass_labelAgeMin_Text"); } }
    public static string SundaySchoolClass_labelAgeTo_Text { get { return Get("SundaySchoolClass_labelAgeTo_Text"); } }
    public static string SundaySchoolClass_CheckBoxClassActive_Text { get { return Get("SundaySchoolClass_CheckBoxClassActive_Text"); } }
    /// <summary>
    /// Group boxes use the _Title suffix while labels, buttons and check boxes use _Text. The
    /// suffix is part of the key, so SundaySchoolClass_groupBoxTeachers_Title and a hypothetical
    /// SundaySchoolClass_groupBoxTeachers_Text would be two unrelated lookups. A caller wanting
    /// this caption must use this exact property.
    /// </summary>
    public static string SundaySchoolClass_groupBoxTeachers_Title { get { return Get("SundaySchoolClass_groupBoxTeachers_Title"); } }
    public static string SundaySchoolClass_ButtonTeacherSearch_Text { get { return Get("SundaySchoolClass_ButtonTeacherSearch_Text"); } }
    public static string SundaySchoolClass_ButtonTeacherAdd_Text { get { return Get("SundaySchoolClass_ButtonTeacherAdd_Text"); } }
    public static string SundaySchoolClass_ButtonTeacherRemove_Text { get { return Get("SundaySchoolClass_ButtonTeacherRemove_Text"); } }
    public static string SundaySchoolClass_groupBoxMembers_Title { get { return Get("SundaySchoolClass_groupBoxMembers_Title"); } }
    public static string SundaySchoolClass_ButtonEndEnrollment_Text { get { return Get("SundaySchoolClass_ButtonEndEnrollment_Text"); } }
    /// <summary>
    /// The person and family rows each get their own label, search and add keys: labelPerson,
    /// ButtonMemberSearch and ButtonMemberAdd here, then labelFamily, ButtonFamilySearch and
    /// ButtonFamilyAdd below. Adding a control to either row means adding a property that follows
    /// the same prefix and suffix pattern.
    /// </summary>
    public static string SundaySchoolClass_labelPerson_Text { get { return Get("SundaySchoolClass_labelPerson_Text"); } }
    public static string SundaySchoolClass_ButtonMemberSearch_Text { get { return Get("SundaySchoolClass_ButtonMemberSearch_Text"); } }
    public static string SundaySchoolClass_ButtonMemberAdd_Text { get { return Get("SundaySchoolClass_ButtonMemberAdd_Text"); } }
    public static string SundaySchoolClass_labelFamily_Text { get { return Get("SundaySchoolClass_labelFamily_Text"); } }
    public static string SundaySchoolClass_ButtonFamilySearch_Text { get { return Get("SundaySchoolClass_ButtonFamilySearch_Text"); } }
    public static string SundaySchoolClass_ButtonFamilyAdd_Text { get { return Get("SundaySchoolClass_ButtonFamilyAdd_Text"); } }
    public static string SundaySchoolClass_ButtonSundaySchoolClassClear_Text { get { return Get("SundaySchoolClass_ButtonSundaySchoolClassClear_Text"); } }
    public static string SundaySchoolClass_ButtonSundaySchoolClassAddNew_Text { get { return Get("SundaySchoolClass_ButtonSundaySchoolClassAddNew_Text"); } }
    public static string SundaySchoolClass_ButtonSundaySchoolClassUpdate_Text { get { return Get("SundaySchoolClass_ButtonSundaySchoolClassUpdate_Text"); } }
    public static string SundaySchoolClass_ButtonSundaySchoolClassDelete_Text { get { return Get("SundaySchoolClass_ButtonSundaySchoolClassDelete_Text"); } }
    public static string SundaySchoolClass_ButtonAttendance_Text { get { return Get("SundaySchoolClass_ButtonAttendance_Text"); } }
    public static string SundaySchoolClass_ButtonRoster_Text { get { return Get("SundaySchoolClass_ButtonRoster_Text"); } }
    public static string SundaySchoolClass_ButtonReports_Text { get { return Get("SundaySchoolClass_ButtonReports_Text"); } }
    public static string SundaySchoolClass_ButtonShowVirtualKeyboard_Text { get { return Get("SundaySchoolClass_ButtonShowVirtualKeyboard_Text"); } }
    public static string SundaySchoolClass_ButtonSundaySchoolClassClose_Text { get { return Get("SundaySchoolClass_ButtonSundaySchoolClassClose_Text"); } }
    /// <summary>
    /// The help button has two keys, one ending in _AccessibleName and one in _Text. Since each
    /// goes to Get separately, the name read by assistive technology and the visible caption can
    /// hold different values. Editing the value behind one leaves the other as it was.
    /// </summary>
    public static string SundaySchoolClass_ButtonSundaySchoolHelp_AccessibleName { get { return Get("SundaySchoolClass_ButtonSundaySchoolHelp_AccessibleName"); } }
    public static string SundaySchoolClass_ButtonSundaySchoolHelp_Text { get { return Get("SundaySchoolClass_ButtonSundaySchoolHelp_Text"); } }
    public static string SundaySchoolClass_LabelPrayerRequestSelect_Text { get { return Get("SundaySchoolClass_LabelPrayerRequestSelect_Text"); } }
    /// <summary>
    /// LabelBrand_Text and LabelPageTitle_Text appear in every region of this class, each behind
    /// its form's own prefix. For instance, this property and TakePicture_LabelBrand_Text send
    /// different keys, so nothing in this class ties the brand text of one form to another.
    /// </summary>
    public static string SundaySchoolClass_LabelBrand_Text { get { return Get("SundaySchoolClass_LabelBrand_Text"); } }
    public static string SundaySchoolClass_LabelPageTitle_Text { get { return Get("SundaySchoolClass_LabelPageTitle_Text"); } }
    /// <summary>
    /// The key ends in Form_Text with no control name between prefix and suffix, which keeps it
    /// apart from every control key of the SundaySchoolClass form.
    /// </summary>
    public static string SundaySchoolClass_Form_Text { get { return Get("SundaySchoolClass_Form_Text"); } }
    #endregion

    #region TakePicture.Designer.cs
    /// <summary>
    /// The picture group box follows the same _Title convention as the group boxes above. The pan,
    /// zoom and capture button keys that follow are declared in no visual order. Declaration order
    /// has no effect, since each property is looked up only by its own key.
    /// </summary>
    public static string TakePicture_GroupBoxPicture_Title { get { return Get("TakePicture_GroupBoxPicture_Title"); } }
    public static string TakePicture_ButtonPanDown_Text { get { return Get("TakePicture_ButtonPanDown_Text"); } }
    public static string TakePicture_ButtonPanRight_Text { get { return Get("TakePicture_ButtonPanRight_Text"); } }
    public static string TakePicture_ButtonImageFromFile_Text { get { return Get("TakePicture_ButtonImageFromFile_Text"); } }
    public static string TakePicture_ButtonPanLeft_Text { get { return Get("TakePicture_ButtonPanLeft_Text"); } }
    public static string TakePicture_ButtonZoomIn_Text { get { return Get("TakePicture_ButtonZoomIn_Text"); } }
    public static string TakePicture_ButtonPanUp_Text { get { return Get("TakePicture_ButtonPanUp_Text"); } }
    /// <summary>
    /// ButtonTakePicture and ButtonImageFromFile are distinct keys, so the caption for capturing an
    /// image and the caption for loading one from a file are kept apart.
    /// </summary>
    public static string TakePicture_ButtonTakePicture_Text { get { return Get("TakePicture_ButtonTakePicture_Text"); } }
    public static string TakePicture_ButtonZoomOut_Text { get { return Get("TakePicture_ButtonZoomOut_Text"); } }
    /// <summary>
    /// As on the other forms, the help button's accessible name and visible text are two lookups.
    /// Here the keys are TakePicture_ButtonTakePictureHelp_AccessibleName and
    /// TakePicture_ButtonTakePictureHelp_Text.
    /// </summary>
    public static string TakePicture_ButtonTakePictureHelp_AccessibleName { get { return Get("TakePicture_ButtonTakePictureHelp_AccessibleName"); } }
    public static string TakePicture_ButtonTakePictureHelp_Text { get { return Get("TakePicture_ButtonTakePictureHelp_Text"); } }
    public static string TakePicture_ButtonTakePictureClose_Text { get { return Get("TakePicture_ButtonTakePictureClose_Text"); } }
    /// <summary>
    /// ButtonClearForm and ButtonTakePictureClose are separate keys, so clearing and closing carry
    /// their own captions.
    /// </summary>
    public static string TakePicture_ButtonClearForm_Text { get { return Get("TakePicture_ButtonClearForm_Text"); } }
    public static string TakePicture_LabelBrand_Text { get { return Get("TakePicture_LabelBrand_Text"); } }
    public static string TakePicture_LabelPageTitle_Text { get { return Get("TakePicture_LabelPageTitle_Text"); } }
    public static string TakePicture_Form_Text { get { return Get("TakePicture_Form_Text"); } }
    #endregion

    #region UserManager.Designer.cs
    /// <summary>
    /// The control part of each key keeps the control's name exactly as written, casing included,
    /// so chkActive and btnManageRoles sit beside CheckBoxModule… and Button… names. A new key must
    /// copy the control name exactly, because a key that differs only in spelling or casing is a
    /// different string passed to Get.
    /// </summary>
    public static string UserManager_chkActive_Text { get { return Get("UserManager_chkActive_Text"); } }
    /// <summary>
    /// The authorized-modules panel uses the _Title suffix, like the group boxes on other forms, so
    /// its key is UserManager_PanelCheckboxesAuthorizedModules_Title.
    /// </summary>
    public static string UserManager_PanelCheckboxesAuthorizedModules_Title { get { return Get("UserManager_PanelCheckboxesAuthorizedModules_Title"); } }
    /// <summary>
    /// Each module check box from here through CheckBoxModuleUserManagement has its own key,
    /// seventeen in all. The module name sits in the middle segment, so a key like
    /// UserManager_CheckBoxModuleFinance_Text holds the Finance check box's caption. A new module
    /// check box needs a new property with the same pattern.
    /// </summary>
    public static string UserManager_CheckBoxModuleVisitors_Text { get { return Get("UserManager_CheckBoxModuleVisitors_Text"); } }
    public static string UserManager_CheckBoxModuleMembers_Text { get { return Get("UserManager_CheckBoxModuleMembers_Text"); } }
    public static string UserManager_CheckBoxModuleCalendar_Text { get { return Get("UserManager_CheckBoxModuleCalendar_Text"); } }
    public static string UserManager_CheckBoxModuleAnnouncements_Text { get { return Get("UserManager_CheckBoxModuleAnnouncements_Text"); } }
    public static string UserManager_CheckBoxModulePrayerRequests_Text { get { return Get("UserManager_CheckBoxModulePrayerRequests_Text"); } }
    public static string UserManager_CheckBoxModuleChildCheckIn_Text { get { return Get("UserManager_CheckBoxModuleChildCheckIn_Text"); } }
    public static string UserManager_CheckBoxModuleFacilities_Text { get { return Get("UserManager_CheckBoxModuleFacilities_Text"); } }
    public static string UserManager_CheckBoxModuleOffering_Text { get { return Get("UserManager_CheckBoxModuleOffering_Text"); } }
    public static string UserManager_CheckBoxModuleFinance_Text { get { return Get("UserManager_CheckBoxModuleFinance_Text"); } }
    public static string UserManager_CheckBoxModuleFacilityManage_Text { get { return Get("UserManager_CheckBoxModuleFacilityManage_Text"); } }
    public static string UserManager_CheckBoxModuleFacilityApprove_Text { get { return Get("UserManager_CheckBoxModuleFacilityApprove_Text"); } }
    public static string UserManager_CheckBoxModuleSermonNotes_Text { get { return Get("UserManager_CheckBoxModuleSermonNotes_Text"); } }
    public static string UserManager_CheckBoxModuleLiveStream_Text { get { return Get("UserManager_CheckBoxModuleLiveStream_Text"); } }
    public static string UserManager_CheckBoxModuleSundaySchool_Text { get { return Get("UserManager_CheckBoxModuleSundaySchool_Text"); } }
    public static string UserManager_CheckBoxModuleNotifications_Text { get { return Get("UserManager_CheckBoxModuleNotifications_Text"); } }
    public static string UserManager_CheckBoxModuleUserSettings_Text { get { return Get("UserManager_CheckBoxModuleUserSettings_Text"); } }
    public static string UserManager_CheckBoxModuleUserManagement_Text { get { return Get("UserManager_CheckBoxModuleUserManagement_Text"); } }
    /// <summary>
    /// label1, label2, label8, label4 and label3 are used as the keys' control part just as they
    /// stand. The key itself says nothing about the text these labels show, so that is known only
    /// from what Get returns for each.
    /// </summary>
    public static string UserManager_label1_Text { get { return Get("UserManager_label1_Text"); } }
    public static string UserManager_label2_Text { get { return Get("UserManager_label2_Text"); } }
    public static string UserManager_label8_Text { get { return Get("UserManager_label8_Text"); } }
    /// <summary>
    /// The UserManager prefix comes from the region's form, not from the control name. That keeps
    /// ButtonVisitorDelete_Text and ButtonVisitorClose_Text here as UserManager_ keys, separate
    /// from any similarly named control on another form.
    /// </summary>
    public static string UserManager_ButtonVisitorDelete_Text { get { return Get("UserManager_ButtonVisitorDelete_Text"); } }
    public static string UserManager_ButtonUserClearForm_Text { get { return Get("UserManager_ButtonUserClearForm_Text"); } }
    public static string UserManager_ButtonVisitorClose_Text { get { return Get("UserManager_ButtonVisitorClose_Text"); } }
    /// <summary>
    /// ButtonAddNewUser and btnSaveUpdate are separate keys. Adding a user and saving changes draw
    /// on two independent captions.
    /// </summary>
    public static string UserManager_ButtonAddNewUser_Text { get { return Get("UserManager_ButtonAddNewUser_Text"); } }
    public static string UserManager_label4_Text { get { return Get("UserManager_label4_Text"); } }
    public static string UserManager_btnManageRoles_Text { get { return Get("UserManager_btnManageRoles_Text"); } }
    public static string UserManager_label3_Text { get { return Get("UserManager_label3_Text"); } }
    public static string UserManager_btnSaveUpdate_Text { get { return Get("UserManager_btnSaveUpdate_Text"); } }
    /// <summary>
    /// The module help button again has an AccessibleName key and a Text key, read separately from
    /// Get.
    /// </summary>
    public static string UserManager_ButtonModuleHelp_AccessibleName { get { return Get("UserManager_ButtonModuleHelp_AccessibleName"); } }
    public static string UserManager_ButtonModuleHelp_Text { get { return Get("UserManager_ButtonModuleHelp_Text"); } }
    public static string UserManager_LabelBrand_Text { get { return Get("UserManager_LabelBrand_Text"); } }
    public static string UserManager_LabelPageTitle_Text { get { return Get("UserManager_LabelPageTitle_Text"); } }
    public static string UserManager_Form_Text { get { return Get("UserManager_Form_Text"); } }
    #endregion

    #region ExpenseRequest.Designer.cs
    /// <summary>
    /// LabelTitle_Text and LabelPageTitle_Text are two distinct keys on this form,
    /// ExpenseRequest_LabelTitle_Text and ExpenseRequest_LabelPageTitle_Text, so the two titles can
    /// carry different values. Pick the one that matches the control being captioned.
    /// </summary>
    public static string ExpenseRequest_LabelTitle_Text { get { return Get("ExpenseRequest_LabelTitle_Text"); } }
    public static string ExpenseRequest_LabelPayee_Text { get { return Get("ExpenseRequest_LabelPayee_Text"); } }
    public static string ExpenseRequest_ButtonFindPayee_Text { get { return Get("ExpenseRequest_ButtonFindPayee_Text"); } }
    public static string ExpenseRequest_LabelDate_Text { get { return Get("ExpenseRequest_LabelDate_Text"); } }
    public static string ExpenseRequest_LabelAmount_Text { get { return Get("ExpenseRequest_LabelAmount_Text"); } }
    public static string ExpenseRequest_LabelPurpose_Text { get { return Get("ExpenseRequest_LabelPurpose_Text"); } }
    /// <summary>
    /// The expense lines and the receipts each have a label plus add and remove button keys, so all
    /// six captions can be changed one by one.
    /// </summary>
    public static string ExpenseRequest_LabelLines_Text { get { return Get("ExpenseRequest_LabelLines_Text"); } }
    public static string ExpenseRequest_ButtonAddLine_Text { get { return Get("ExpenseRequest_ButtonAddLine_Text"); } }
    public static string ExpenseRequest_ButtonRemoveLine_Text { get { return Get("ExpenseRequest_ButtonRemoveLine_Text"); } }
    public static string ExpenseRequest_LabelReceipts_Text { get { return Get("ExpenseRequest_LabelReceipts_Text"); } }
    public static string ExpenseRequest_ButtonAddReceipt_Text { get { return Get("ExpenseRequest_ButtonAddReceipt_Text"); } }
    public static string ExpenseRequest_ButtonRemoveReceipt_Text { get { return Get("ExpenseRequest_ButtonRemoveReceipt_Text"); } }
    public static string ExpenseRequest_ButtonSave_Text { get { return Get("ExpenseRequest_ButtonSave_Text"); } }
    public static string ExpenseRequest_ButtonCancel_Text { get { return Get("ExpenseRequest_ButtonCancel_Text"); } }
    public static string ExpenseRequest_LabelBrand_Text { get { return Get("ExpenseRequest_LabelBrand_Text"); } }
    public static string ExpenseRequest_LabelPageTitle_Text { get { return Get("ExpenseRequest_LabelPageTitle_Text"); } }
    /// <summary>
    /// This region's help button has only a _Text key, sent as ExpenseRequest_ButtonHelp_Text.
    /// </summary>
    public static string ExpenseRequest_ButtonHelp_Text { get { return Get("ExpenseRequest_ButtonHelp_Text"); } }
    public static string ExpenseRequest_Form_Text { get { return Get("ExpenseRequest_Form_Text"); } }
    #endregion

    #region WallCalendarSettings.Designer.cs
    public static string WallCalendarSettings_LabelBrand_Text { get { return Get("WallCalendarSettings_LabelBrand_Text"); } }
    public static string WallCalendarSettings_LabelPageTitle_Text { get { return Get("WallCalendarSettings_LabelPageTitle_Text"); } }
    /// <summary>
    /// Each tab page uses the _Text suffix, like buttons and labels, rather than the _Title suffix
    /// used for group boxes and panels. The three tabs here are Display, Look and Touch.
    /// </summary>
    public static string WallCalendarSettings_TabPageDisplay_Text { get { return Get("WallCalendarSettings_TabPageDisplay_Text"); } }
    public static string WallCalendarSettings_LabelExplanation_Text { get { return Get("WallCalendarSettings_LabelExplanation_Text"); } }
    public static string WallCalendarSettings_LabelMonitors_Text { get { return Get("WallCalendarSettings_LabelMonitors_Text"); } }
    public static string WallCalendarSettings_ButtonIdentify_Text { get { return Get("WallCalendarSettings_ButtonIdentify_Text"); } }
    /// <summary>
    /// Each numeric setting has a label key and a separate unit key, such as LabelIdle with
    /// LabelIdleUnit and LabelRefresh with LabelRefreshUnit. The text before a value and the unit
    /// after it are looked up independently.
    /// </summary>
    public static string WallCalendarSettings_LabelIdle_Text { get { return Get("WallCalendarSettings_LabelIdle_Text"); } }
    public static string WallCalendarSettings_LabelIdleUnit_Text { get { return Get("WallCalendarSettings_LabelIdleUnit_Text"); } }
    public static string WallCalendarSettings_LabelRefresh_Text { get { return Get("WallCalendarSettings_LabelRefresh_Text"); } }
    public static string WallCalendarSettings_LabelRefreshUnit_Text { get { return Get("WallCalendarSettings_LabelRefreshUnit_Text"); } }
    public static string WallCalendarSettings_LabelView_Text { get { return Get("WallCalendarSettings_LabelView_Text"); } }
    /// <summary>
    /// The view choice has one key per radio button, Month and Week. The theme choice further down
    /// has three: Light, Dark and Windows.
    /// </summary>
    public static string WallCalendarSettings_RadioButtonMonth_Text { get { return Get("WallCalendarSettings_RadioButtonMonth_Text"); } }
    public static string WallCalendarSettings_RadioButtonWeek_Text { get { return Get("WallCalendarSettings_RadioButtonWeek_Text"); } }
    public static string WallCalendarSettings_CheckBoxStart_Text { get { return Get("WallCalendarSettings_CheckBoxStart_Text"); } }
    public static string WallCalendarSettings_TabPageLook_Text { get { return Get("WallCalendarSettings_TabPageLook_Text"); } }
    public static string WallCalendarSettings_LabelTheme_Text { get { return Get("WallCalendarSettings_LabelTheme_Text"); } }
    public static string WallCalendarSettings_RadioButtonLight_Text { get { return Get("WallCalendarSettings_RadioButtonLight_Text"); } }
    public static string WallCalendarSettings_RadioButtonDark_Text { get { return Get("WallCalendarSettings_RadioButtonDark_Text"); } }
    public static string WallCalendarSettings_RadioButtonWindows_Text { get { return Get("WallCalendarSettings_RadioButtonWindows_Text"); } }
    /// <summary>
    /// The wallpaper row has a label key and two button keys, browse and clear.
    /// </summary>
    public static string WallCalendarSettings_LabelWallpaper_Text { get { return Get("WallCalendarSettings_LabelWallpaper_Text"); } }
    public static string WallCalendarSettings_ButtonWallpaperBrowse_Text { get { return Get("WallCalendarSettings_ButtonWallpaperBrowse_Text"); } }
    public static string WallCalendarSettings_ButtonWallpaperClear_Text { get { return Get("WallCalendarSettings_ButtonWallpaperClear_Text"); } }
    public static string WallCalendarSettings_LabelOverlay_Text { get { return Get("WallCalendarSettings_LabelOverlay_Text"); } }
    /// <summary>
    /// LabelFont, ButtonChooseFont and LabelFontPreview are three separate keys. The preview
    /// label's text comes from Get like every other caption here.
    /// </summary>
    public static string WallCalendarSettings_LabelFont_Text { get { return Get("WallCalendarSettings_LabelFont_Text"); } }
    public static string WallCalendarSettings_ButtonChooseFont_Text { get { return Get("WallCalendarSettings_ButtonChooseFont_Text"); } }
    public static string WallCalendarSettings_LabelFontPreview_Text { get { return Get("WallCalendarSettings_LabelFontPreview_Text"); } }
    public static string WallCalendarSettings_TabPageTouch_Text { get { return Get("WallCalendarSettings_TabPageTouch_Text"); } }
    public static string WallCalendarSettings_LabelTouch_Text { get { return Get("WallCalendarSettings_LabelTouch_Text"); } }
    /// <summary>
    /// The touch tab has only a label key and a calibrate button key.
    /// </summary>
    public static string WallCalendarSettings_ButtonCalibrateTouch_Text { get { return Get("WallCalendarSettings_ButtonCalibrateTouch_Text"); } }
    public static string WallCalendarSettings_ButtonModuleHelp_Text { get { return Get("WallCalendarSettings_ButtonModuleHelp_Text"); } }
    /// <summary>
    /// ButtonOpenDisplay, ButtonSave and ButtonClose each have their own key. The form caption key
    /// WallCalendarSettings_Form_Text closes this region.
    /// </summary>
    public static string WallCalendarSettings_ButtonOpenDisplay_Text { get { return Get("WallCalendarSettings_ButtonOpenDisplay_Text"); } }
    public static string WallCalendarSettings_ButtonSave_Text { get { return Get("WallCalendarSettings_ButtonSave_Text"); } }
    public static string WallCalendarSettings_ButtonClose_Text { get { return Get("WallCalendarSettings_ButtonClose_Text"); } }
    public static string WallCalendarSettings_Form_Text { get { return Get("WallCalendarSettings_Form_Text"); } }
    #endregion

    #region OfferingCash.Designer.cs
    /// <summary>
    /// The cash offering form has a title label key, then label keys for name, amount and fund. It
    /// also has keys for the buttons beside them: find person and add fund.
    /// </summary>
    public static string OfferingCash_LabelCashTitle_Text { get { return Get("OfferingCash_LabelCashTitle_Text"); } }
    public static string OfferingCash_LabelCashName_Text { get { return Get("OfferingCash_LabelCashName_Text"); } }
    public static string OfferingCash_ButtonFindPerson_Text { get { return Get("OfferingCash_ButtonFindPerson_Text"); } }
    public static string OfferingCash_LabelCashAmount_Text { get { return Get("OfferingCash_LabelCashAmount_Text"); } }
    public static string OfferingCash_LabelCashFund_Text { get { return Get("OfferingCash_LabelCashFund_Text"); } }
    public static string OfferingCash_ButtonAddFund_Text { get { return Get("OfferingCash_ButtonAddFund_Text"); } }
    /// <summary>
    /// ButtonConfirmCash and ButtonCancelCash keep their form-specific names in the key, so they
    /// stay apart from the ExpenseRequest save and cancel keys above.
    /// </summary>
    public static string OfferingCash_ButtonConfirmCash_Text { get { return Get("OfferingCash_ButtonConfirmCash_Text"); } }
    public static string OfferingCash_ButtonCancelCash_Text { get { return Get("OfferingCash_ButtonCancelCash_Text"); } }
    public static string OfferingCash_LabelBrand_Text { get { return Get("OfferingCash_LabelBrand_Text"); } }
    public static string OfferingCash_LabelPageTitle_Text { get { return Get("OfferingCash_LabelPageTitle_Text"); } }
    public static string OfferingCash_ButtonHelp_Text { get { return Get("OfferingCash_ButtonHelp_Text"); } }
    public static string OfferingCash_Form_Text { get { return Get("OfferingCash_Form_Text"); } }
    #endregion

    #region FacilityApproval.Designer.cs
    public static string FacilityApproval_LabelBrand_Text { get { return Get("FacilityApproval_LabelBrand_Text"); } }
    public static string FacilityApproval_LabelPageTitle_Text { get { return Get("FacilityApproval_LabelPageTitle_Text"); } }
    /// <summary>
    /// LabelApprovalEmpty_Text has its own key, so the text of this label can be changed without
    /// touching the queue button keys below.
    /// </summary>
    public static string FacilityApproval_LabelApprovalEmpty_Text { get { return Get("FacilityApproval_LabelApprovalEmpty_Text"); } }
    public static string FacilityApproval_CheckBoxQueuePublic_Text { get { return Get("FacilityApproval_CheckBoxQueuePublic_Text"); } }
    public static string FacilityApproval_ButtonApprovalHelp_AccessibleName { get { return Get("FacilityApproval_ButtonApprovalHelp_AccessibleName"); } }
    public static string FacilityApproval_ButtonApprovalHelp_Text { get { return Get("FacilityApproval_ButtonApprovalHelp_Text"); } }
    /// <summary>
    /// The queue actions, approve, reject, open and refresh, each have one key. The shared
    /// ButtonQueue segment groups them, but each property is still looked up on its own.
    /// </summary>
    public static string FacilityApproval_ButtonQueueApprove_Text { get { return Get("FacilityApproval_ButtonQueueApprove_Text"); } }
    public static string FacilityApproval_ButtonQueueReject_Text { get { return Get("FacilityApproval_ButtonQueueReject_Text"); } }
    public static string FacilityApproval_ButtonQueueOpen_Text { get { return Get("FacilityApproval_ButtonQueueOpen_Text"); } }
    public static string FacilityApproval_ButtonQueueRefresh_Text { get { return Get("FacilityApproval_ButtonQueueRefresh_Text"); } }
    public static string FacilityApproval_ButtonApprovalClose_Text { get { return Get("FacilityApproval_ButtonApprovalClose_Text"); } }
    public static string FacilityApproval_Form_Text { get { return Get("FacilityApproval_Form_Text"); } }
    #endregion

    #region GoogleSignInWait.Designer.cs
    /// <summary>
    /// This region has five keys: brand, page title, a message label, a cancel button and the form
    /// caption. They follow the same pattern as every other region.
    /// </summary>
    public static string GoogleSignInWait_LabelBrand_Text { get { return Get("GoogleSignInWait_LabelBrand_Text"); } }
    public static string GoogleSignInWait_LabelPageTitle_Text { get { return Get("GoogleSignInWait_LabelPageTitle_Text"); } }
    public static string GoogleSignInWait_LabelMessage_Text { get { return Get("GoogleSignInWait_LabelMessage_Text"); } }
    public static string GoogleSignInWait_ButtonCancelWait_Text { get { return Get("GoogleSignInWait_ButtonCancelWait_Text"); } }
    public static string GoogleSignInWait_Form_Text { get { return Get("GoogleSignInWait_Form_Text"); } }
    #endregion

    #region ChurchFeatureSetup.Designer.cs
    public static string ChurchFeatureSetup_LabelBrand_Text { get { return Get("ChurchFeatureSetup_LabelBrand_Text"); } }
    public static string ChurchFeatureSetup_LabelPageTitle_Text { get { return Get("ChurchFeatureSetup_LabelPageTitle_Text"); } }
    /// <summary>
    /// The features tab key comes first. The feature check box keys that follow, from
    /// CheckBoxFeatureVisitor to CheckBoxFeatureExpenses, each carry the feature name in the middle
    /// segment.
    /// </summary>
    public static string ChurchFeatureSetup_TabPageFeatures_Text { get { return Get("ChurchFeatureSetup_TabPageFeatures_Text"); } }
    public static string ChurchFeatureSetup_LabelIntro_Text { get { return Get("ChurchFeatureSetup_LabelIntro_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxFeatureVisitor_Text { get { return Get("ChurchFeatureSetup_CheckBoxFeatureVisitor_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxFeatureMonthlyCalendar_Text { get { return Get("ChurchFeatureSetup_CheckBoxFeatureMonthlyCalendar_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxFeatureAnnouncements_Text { get { return Get("ChurchFeatureSetup_CheckBoxFeatureAnnouncements_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxFeatureChildren_Text { get { return Get("ChurchFeatureSetup_CheckBoxFeatureChildren_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxFeaturePrayerRequests_Text { get { return Get("ChurchFeatureSetup_CheckBoxFeaturePrayerRequests_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxFeatureSermonNotes_Text { get { return Get("ChurchFeatureSetup_CheckBoxFeatureSermonNotes_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxFeaturePeople_Text { get { return Get("ChurchFeatureSetup_CheckBoxFeaturePeople_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxFeatureDirectory_Text { get { return Get("ChurchFeatureSetup_CheckBoxFeatureDirectory_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxFeatureFacilities_Text { get { return Get("ChurchFeatureSetup_CheckBoxFeatureFacilities_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxFeatureContactUs_Text { get { return Get("ChurchFeatureSetup_CheckBoxFeatureContactUs_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxFeatureNotifications_Text { get { return Get("ChurchFeatureSetup_CheckBoxFeatureNotifications_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxFeatureSundaySchool_Text { get { return Get("ChurchFeatureSetup_CheckBoxFeatureSundaySchool_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxFeatureLiveStream_Text { get { return Get("ChurchFeatureSetup_CheckBoxFeatureLiveStream_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxFeatureChurchWebsite_Text { get { return Get("ChurchFeatureSetup_CheckBoxFeatureChurchWebsite_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxFeatureOffering_Text { get { return Get("ChurchFeatureSetup_CheckBoxFeatureOffering_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxFeatureExpenses_Text { get { return Get("ChurchFeatureSetup_CheckBoxFeatureExpenses_Text"); } }
    /// <summary>
    /// The live stream tab has its own tab key, separate from CheckBoxFeatureLiveStream_Text above,
    /// so the tab caption and the feature check box caption are independent.
    /// </summary>
    public static string ChurchFeatureSetup_TabPageLiveStream_Text { get { return Get("ChurchFeatureSetup_TabPageLiveStream_Text"); } }
    /// <summary>
    /// The provider group box uses the _Title suffix, matching the other group boxes in this class.
    /// </summary>
    public static string ChurchFeatureSetup_GroupBoxStreamProviders_Title { get { return Get("ChurchFeatureSetup_GroupBoxStreamProviders_Title"); } }
    public static string ChurchFeatureSetup_LabelStreamOneOutput_Text { get { return Get("ChurchFeatureSetup_LabelStreamOneOutput_Text"); } }
    /// <summary>
    /// There is one check box key per provider: Mux, YouTube, Facebook and Vimeo. Adding a provider
    /// means adding a check box key here and a help-label and link-label key pair below.
    /// </summary>
    public static string ChurchFeatureSetup_CheckBoxStreamMux_Text { get { return Get("ChurchFeatureSetup_CheckBoxStreamMux_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxStreamYouTube_Text { get { return Get("ChurchFeatureSetup_CheckBoxStreamYouTube_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxStreamFacebook_Text { get { return Get("ChurchFeatureSetup_CheckBoxStreamFacebook_Text"); } }
    public static string ChurchFeatureSetup_CheckBoxStreamVimeo_Text { get { return Get("ChurchFeatureSetup_CheckBoxStreamVimeo_Text"); } }
    /// <summary>
    /// Each provider has a help label key followed by a link label key. Only the link label's _Text
    /// value is looked up here, so ChurchFeatureSetup_LinkLabelStreamMux_Text gives its caption and
    /// nothing else.
    /// </summary>
    public static string ChurchFeatureSetup_LabelStreamMuxHelp_Text { get { return Get("ChurchFeatureSetup_LabelStreamMuxHelp_Text"); } }
    public static string ChurchFeatureSetup_LinkLabelStreamMux_Text { get { return Get("ChurchFeatureSetup_LinkLabelStreamMux_Text"); } }
    public static string ChurchFeatureSetup_LabelStreamYouTubeHelp_Text { get { return Get("ChurchFeatureSetup_LabelStreamYouTubeHelp_Text"); } }
    public static string ChurchFeatureSetup_LinkLabelStreamYouTube_Text { get { return Get("ChurchFeatureSetup_LinkLabelStreamYouTube_Text"); } }
    public static string ChurchFeatureSetup_LabelStreamFacebookHelp_Text { get { return Get("ChurchFeatureSetup_LabelStreamFacebookHelp_Text"); } }
    public static string ChurchFeatureSetup_LinkLabelStreamFacebook_Text { get { return Get("ChurchFeatureSetup_LinkLabelStreamFacebook_Text"); } }
    public static string ChurchFeatureSetup_LabelStreamVimeoHelp_Text { get { return Get("ChurchFeatureSetup_LabelStreamVimeoHelp_Text"); } }
    public static string ChurchFeatureSetup_LinkLabelStreamVimeo_Text { get { return Get("ChurchFeatureSetup_LinkLabelStreamVimeo_Text"); } }
    /// <summary>
    /// The module help button has an AccessibleName key and a Text key, read separately as on the
    /// other forms.
    /// </summary>
    public static string ChurchFeatureSetup_ButtonModuleHelp_AccessibleName { get { return Get("ChurchFeatureSetup_ButtonModuleHelp_AccessibleName"); } }
    public static string ChurchFeatureSetup_ButtonModuleHelp_Text { get { return Get("ChurchFeatureSetup_ButtonModuleHelp_Text"); } }
    /// <summary>
    /// The cancel button key is the last property in the class. It follows the same
    /// FormName_ControlName_Text pattern as the rest.
    /// </summary>
    public static string ChurchFeatureSetup_ButtonCancel_Text { get { return Get("ChurchFeatureSetup_ButtonCancel_Text"); } }
    #endregion
}
