/*
 * Exposes each piece of on-screen text for the serving schedule, expenses, facility schedule,
 * calendar, contact requests, scanner choice, offering check, authorized pickups, prayer requests,
 * Sunday school visitor and visitor screens as a static read-only property. Each property is
 * expression-bodied and passes Get a string literal spelled exactly like its own name, so the
 * property name and the lookup key match. These members store nothing, so every read calls Get
 * again and hands its result straight to the caller. Properties are grouped by screen prefix, are
 * independent of one another, and their order of declaration has no effect on what any of them
 * returns.
 */
namespace PrineZo;

/// <summary>
/// Typed access to user-facing text, looked up by key.
/// </summary>
public static partial class Strings
{
    /// <summary>
    /// Keys follow the pattern screen prefix, control name, then the member being set. So
    /// ServingSchedule_LabelDate_Text reads the entry keyed "ServingSchedule_LabelDate_Text". The
    /// key is a string literal rather than nameof, so renaming the property alone keeps the old
    /// key, and editing the literal alone changes which entry is read. Both must be changed
    /// together to keep the match.
    /// </summary>
    public static string ServingSchedule_LabelDate_Text => Get("ServingSchedule_LabelDate_Text");
    public static string ServingSchedule_LabelStart_Text => Get("ServingSchedule_LabelStart_Text");
    public static string ServingSchedule_LabelEnd_Text => Get("ServingSchedule_LabelEnd_Text");
    public static string ServingSchedule_LabelEvent_Text => Get("ServingSchedule_LabelEvent_Text");
    public static string ServingSchedule_ButtonAddSlot_Text => Get("ServingSchedule_ButtonAddSlot_Text");
    public static string ServingSchedule_LabelSlot_Text => Get("ServingSchedule_LabelSlot_Text");
    public static string ServingSchedule_LabelPerson_Text => Get("ServingSchedule_LabelPerson_Text");
    public static string ServingSchedule_ButtonAssign_Text => Get("ServingSchedule_ButtonAssign_Text");
    public static string ServingSchedule_LabelDeclined_Text => Get("ServingSchedule_LabelDeclined_Text");
    public static string ServingSchedule_ButtonReminders_Text => Get("ServingSchedule_ButtonReminders_Text");
    public static string ServingSchedule_ButtonClose_Text => Get("ServingSchedule_ButtonClose_Text");
    public static string ServingSchedule_ButtonHelp_Text => Get("ServingSchedule_ButtonHelp_Text");
    /// <summary>
    /// Every group except Visitor ends with a _Form_Text entry. In that key, Form sits between the
    /// prefix and the suffix, where the other keys have a control name.
    /// </summary>
    public static string ServingSchedule_Form_Text => Get("ServingSchedule_Form_Text");

    /// <summary>
    /// The Expenses group has ten entries. Each one is looked up on its own, so a missing or
    /// changed entry affects only the property that names it.
    /// </summary>
    public static string Expenses_LabelExpensesTitle_Text => Get("Expenses_LabelExpensesTitle_Text");
    public static string Expenses_LabelFrom_Text => Get("Expenses_LabelFrom_Text");
    public static string Expenses_LabelTo_Text => Get("Expenses_LabelTo_Text");
    public static string Expenses_LabelAccount_Text => Get("Expenses_LabelAccount_Text");
    /// <summary>
    /// This control has two keys, ending in _AccessibleName and _Text. They are separate lookups,
    /// so the two strings can differ, and changing the entry for one leaves the other as it was.
    /// </summary>
    public static string Expenses_ButtonExpensesHelp_AccessibleName => Get("Expenses_ButtonExpensesHelp_AccessibleName");
    public static string Expenses_ButtonExpensesHelp_Text => Get("Expenses_ButtonExpensesHelp_Text");
    public static string Expenses_ButtonExpensesClose_Text => Get("Expenses_ButtonExpensesClose_Text");
    public static string Expenses_LabelBrand_Text => Get("Expenses_LabelBrand_Text");
    public static string Expenses_LabelPageTitle_Text => Get("Expenses_LabelPageTitle_Text");
    public static string Expenses_Form_Text => Get("Expenses_Form_Text");

    /// <summary>
    /// The FacilitySchedule group has nine entries and uses the same AccessibleName and Text
    /// pairing for its help button as the Expenses group.
    /// </summary>
    public static string FacilitySchedule_LabelBrand_Text => Get("FacilitySchedule_LabelBrand_Text");
    public static string FacilitySchedule_LabelPageTitle_Text => Get("FacilitySchedule_LabelPageTitle_Text");
    public static string FacilitySchedule_LabelScheduleEmpty_Text => Get("FacilitySchedule_LabelScheduleEmpty_Text");
    public static string FacilitySchedule_ButtonScheduleHelp_AccessibleName => Get("FacilitySchedule_ButtonScheduleHelp_AccessibleName");
    public static string FacilitySchedule_ButtonScheduleHelp_Text => Get("FacilitySchedule_ButtonScheduleHelp_Text");
    public static string FacilitySchedule_ButtonThisWeek_Text => Get("FacilitySchedule_ButtonThisWeek_Text");
    public static string FacilitySchedule_ButtonOpenSchedule_Text => Get("FacilitySchedule_ButtonOpenSchedule_Text");
    public static string FacilitySchedule_ButtonScheduleClose_Text => Get("FacilitySchedule_ButtonScheduleClose_Text");
    public static string FacilitySchedule_Form_Text => Get("FacilitySchedule_Form_Text");

    /// <summary>
    /// Calendar is the largest group, with forty-one consecutive entries. They mix Button,
    /// GroupBox, CheckBox, Label and RadioButton segments, but each still resolves with a single
    /// Get call on its own literal.
    /// </summary>
    public static string Calendar_ButtonViewCalendar_Text => Get("Calendar_ButtonViewCalendar_Text");
    public static string Calendar_ButtonPrintCalendar_Text => Get("Calendar_ButtonPrintCalendar_Text");
    public static string Calendar_ButtonShowCreateNewCalendar_Text => Get("Calendar_ButtonShowCreateNewCalendar_Text");
    public static string Calendar_ButtonShowAddBirthdayAnniversary_Text => Get("Calendar_ButtonShowAddBirthdayAnniversary_Text");
    public static string Calendar_ButtonEventRsvps_Text => Get("Calendar_ButtonEventRsvps_Text");
    public static string Calendar_ButtonServingSchedule_Text => Get("Calendar_ButtonServingSchedule_Text");
    /// <summary>
    /// Keys ending in _Title sit beside the _Text keys, and the suffix is part of the literal. A
    /// caller must use the exact property declared for a control, because no _Text variant is
    /// declared for this one.
    /// </summary>
    public static string Calendar_GroupBoxCreateNewCalendar_Title => Get("Calendar_GroupBoxCreateNewCalendar_Title");
    public static string Calendar_ButtonCreateMonthlyCalendar_Text => Get("Calendar_ButtonCreateMonthlyCalendar_Text");
    /// <summary>
    /// The lower-case control segment is kept verbatim in both the property name and the literal.
    /// Get receives the key with its letter case exactly as written.
    /// </summary>
    public static string Calendar_groupBox2_Title => Get("Calendar_groupBox2_Title");
    public static string Calendar_CheckBoxEventsBirthdays_Text => Get("Calendar_CheckBoxEventsBirthdays_Text");
    public static string Calendar_CheckBoxEventsAnniversaries_Text => Get("Calendar_CheckBoxEventsAnniversaries_Text");
    public static string Calendar_CheckBoxEventsChurchEvents_Text => Get("Calendar_CheckBoxEventsChurchEvents_Text");
    public static string Calendar_CheckBoxEventsWorshipServices_Text => Get("Calendar_CheckBoxEventsWorshipServices_Text");
    public static string Calendar_ButtonCancelCreateNewCalendar_Text => Get("Calendar_ButtonCancelCreateNewCalendar_Text");
    public static string Calendar_GroupBoxAddBirthdayAnniversary_Title => Get("Calendar_GroupBoxAddBirthdayAnniversary_Title");
    public static string Calendar_LabelLastName_Text => Get("Calendar_LabelLastName_Text");
    public static string Calendar_LabelFirstNameOne_Text => Get("Calendar_LabelFirstNameOne_Text");
    public static string Calendar_LabelFirstNameTwo_Text => Get("Calendar_LabelFirstNameTwo_Text");
    /// <summary>
    /// These keys differ only by the digit in the control segment. Mistyping the digit in a literal
    /// would make the property read another control's entry instead of failing to compile.
    /// </summary>
    public static string Calendar_label1_Text => Get("Calendar_label1_Text");
    public static string Calendar_label2_Text => Get("Calendar_label2_Text");
    public static string Calendar_ButtonBirthdaySearch_Text => Get("Calendar_ButtonBirthdaySearch_Text");
    public static string Calendar_RadioButtonSelectBirthday_Text => Get("Calendar_RadioButtonSelectBirthday_Text");
    public static string Calendar_RadioButtonSelectAnniversary_Text => Get("Calendar_RadioButtonSelectAnniversary_Text");
    public static string Calendar_CheckBoxBirthdayAnniversaryShowOnCalendar_Text => Get("Calendar_CheckBoxBirthdayAnniversaryShowOnCalendar_Text");
    public static string Calendar_ButtonBirthdayAnniversaryDelete_Text => Get("Calendar_ButtonBirthdayAnniversaryDelete_Text");
    public static string Calendar_ButtonEventsBirthdayAnniversarySave_Text => Get("Calendar_ButtonEventsBirthdayAnniversarySave_Text");
    public static string Calendar_ButtonCancelBirthdayAnniversary_Text => Get("Calendar_ButtonCancelBirthdayAnniversary_Text");
    public static string Calendar_GroupBoxEmailCalendar_Title => Get("Calendar_GroupBoxEmailCalendar_Title");
    public static string Calendar_label10_Text => Get("Calendar_label10_Text");
    public static string Calendar_ButtonChurchEmail_Text => Get("Calendar_ButtonChurchEmail_Text");
    public static string Calendar_ButtonCalendarEmailMine_Text => Get("Calendar_ButtonCalendarEmailMine_Text");
    public static string Calendar_ButtonEmailCalendar_Text => Get("Calendar_ButtonEmailCalendar_Text");
    /// <summary>
    /// This key has no control-type word, only EmailSent between the prefix and the _Text suffix.
    /// It still follows the one-property-per-literal rule.
    /// </summary>
    public static string Calendar_EmailSent_Text => Get("Calendar_EmailSent_Text");
    public static string Calendar_ButtonChurchEvents_Text => Get("Calendar_ButtonChurchEvents_Text");
    public static string Calendar_ButtonWallCalendar_Text => Get("Calendar_ButtonWallCalendar_Text");
    public static string Calendar_ButtonHelp_AccessibleName => Get("Calendar_ButtonHelp_AccessibleName");
    public static string Calendar_ButtonHelp_Text => Get("Calendar_ButtonHelp_Text");
    public static string Calendar_ButtonCalendarEventClose_Text => Get("Calendar_ButtonCalendarEventClose_Text");
    public static string Calendar_LabelBrand_Text => Get("Calendar_LabelBrand_Text");
    public static string Calendar_LabelPageTitle_Text => Get("Calendar_LabelPageTitle_Text");
    public static string Calendar_Form_Text => Get("Calendar_Form_Text");

    /// <summary>
    /// The ContactRequests group has twelve entries, and several of them carry a double underscore.
    /// </summary>
    public static string ContactRequests_LabelBrand_Text => Get("ContactRequests_LabelBrand_Text");
    public static string ContactRequests_LabelPageTitle_Text => Get("ContactRequests_LabelPageTitle_Text");
    /// <summary>
    /// Here the control segment itself begins with an underscore, so joining the prefix, a
    /// separator and "_includeReviewed" yields two underscores in a row. Dropping one in either the
    /// property name or the literal breaks the match between them.
    /// </summary>
    public static string ContactRequests__includeReviewed_Text => Get("ContactRequests__includeReviewed_Text");
    public static string ContactRequests__columnDate_Text => Get("ContactRequests__columnDate_Text");
    public static string ContactRequests__columnName_Text => Get("ContactRequests__columnName_Text");
    public static string ContactRequests__columnTopic_Text => Get("ContactRequests__columnTopic_Text");
    public static string ContactRequests__columnReviewed_Text => Get("ContactRequests__columnReviewed_Text");
    public static string ContactRequests__emptyLabel_Text => Get("ContactRequests__emptyLabel_Text");
    public static string ContactRequests__buttonOpen_Text => Get("ContactRequests__buttonOpen_Text");
    public static string ContactRequests__buttonClose_Text => Get("ContactRequests__buttonClose_Text");
    public static string ContactRequests_ButtonHelp_Text => Get("ContactRequests_ButtonHelp_Text");
    public static string ContactRequests_Form_Text => Get("ContactRequests_Form_Text");

    /// <summary>
    /// The ChooseScanner group has six entries: two labels, a prompt, two buttons and the form
    /// entry.
    /// </summary>
    public static string ChooseScanner_LabelBrand_Text => Get("ChooseScanner_LabelBrand_Text");
    public static string ChooseScanner_LabelPageTitle_Text => Get("ChooseScanner_LabelPageTitle_Text");
    public static string ChooseScanner_LabelPrompt_Text => Get("ChooseScanner_LabelPrompt_Text");
    public static string ChooseScanner_ButtonCancel_Text => Get("ChooseScanner_ButtonCancel_Text");
    public static string ChooseScanner_ButtonUse_Text => Get("ChooseScanner_ButtonUse_Text");
    public static string ChooseScanner_Form_Text => Get("ChooseScanner_Form_Text");

    /// <summary>
    /// The OfferingCheck group has eleven entries. Its Ocr, Name, CloseNames, Amount, Fund and
    /// Number labels each map to a distinct key.
    /// </summary>
    public static string OfferingCheck_LabelOcrStatus_Text => Get("OfferingCheck_LabelOcrStatus_Text");
    public static string OfferingCheck_LabelCheckName_Text => Get("OfferingCheck_LabelCheckName_Text");
    public static string OfferingCheck_LabelCloseNames_Text => Get("OfferingCheck_LabelCloseNames_Text");
    public static string OfferingCheck_LabelCheckAmount_Text => Get("OfferingCheck_LabelCheckAmount_Text");
    public static string OfferingCheck_LabelCheckFund_Text => Get("OfferingCheck_LabelCheckFund_Text");
    public static string OfferingCheck_ButtonAddFund_Text => Get("OfferingCheck_ButtonAddFund_Text");
    public static string OfferingCheck_LabelCheckNumber_Text => Get("OfferingCheck_LabelCheckNumber_Text");
    public static string OfferingCheck_LabelBrand_Text => Get("OfferingCheck_LabelBrand_Text");
    public static string OfferingCheck_LabelPageTitle_Text => Get("OfferingCheck_LabelPageTitle_Text");
    public static string OfferingCheck_ButtonHelp_Text => Get("OfferingCheck_ButtonHelp_Text");
    public static string OfferingCheck_Form_Text => Get("OfferingCheck_Form_Text");

    /// <summary>
    /// The numbered labels in this group are declared out of digit order (label2, label1, label13,
    /// label11 and so on). Lookups depend only on each literal, never on position, so reordering
    /// these lines changes nothing at run time.
    /// </summary>
    public static string AuthorizedPickups_label2_Text => Get("AuthorizedPickups_label2_Text");
    /// <summary>
    /// As in the other groups, the help button has separate AccessibleName and Text keys that are
    /// resolved independently.
    /// </summary>
    public static string AuthorizedPickups_ButtonAuthorizedPickupsHelp_AccessibleName => Get("AuthorizedPickups_ButtonAuthorizedPickupsHelp_AccessibleName");
    public static string AuthorizedPickups_ButtonAuthorizedPickupsHelp_Text => Get("AuthorizedPickups_ButtonAuthorizedPickupsHelp_Text");
    public static string AuthorizedPickups_ButtonAuthorizedPickupsClose_Text => Get("AuthorizedPickups_ButtonAuthorizedPickupsClose_Text");
    public static string AuthorizedPickups_label1_Text => Get("AuthorizedPickups_label1_Text");
    public static string AuthorizedPickups_ButtonTakePictureAuthorizedPickup_Text => Get("AuthorizedPickups_ButtonTakePictureAuthorizedPickup_Text");
    public static string AuthorizedPickups_ButtonCopyAuthorizedPickup_Text => Get("AuthorizedPickups_ButtonCopyAuthorizedPickup_Text");
    public static string AuthorizedPickups_label13_Text => Get("AuthorizedPickups_label13_Text");
    public static string AuthorizedPickups_label11_Text => Get("AuthorizedPickups_label11_Text");
    public static string AuthorizedPickups_ButtonAuthorizedPickupDelete_Text => Get("AuthorizedPickups_ButtonAuthorizedPickupDelete_Text");
    public static string AuthorizedPickups_ButtonSaveUpdateAuthorizedPickup_Text => Get("AuthorizedPickups_ButtonSaveUpdateAuthorizedPickup_Text");
    /// <summary>
    /// The Next and Back tab buttons each have their own key, so their captions come from two
    /// unrelated entries.
    /// </summary>
    public static string AuthorizedPickups_ButtonTabNext_Text => Get("AuthorizedPickups_ButtonTabNext_Text");
    public static string AuthorizedPickups_ButtonTabBack_Text => Get("AuthorizedPickups_ButtonTabBack_Text");
    public static string AuthorizedPickups_label6_Text => Get("AuthorizedPickups_label6_Text");
    public static string AuthorizedPickups_ButtonVirtualKeyboard_Text => Get("AuthorizedPickups_ButtonVirtualKeyboard_Text");
    public static string AuthorizedPickups_ButtonAuthorizedPickupsClearForm_Text => Get("AuthorizedPickups_ButtonAuthorizedPickupsClearForm_Text");
    public static string AuthorizedPickups_GroupBoxAuthorizedPickupName_Title => Get("AuthorizedPickups_GroupBoxAuthorizedPickupName_Title");
    public static string AuthorizedPickups_label5_Text => Get("AuthorizedPickups_label5_Text");
    public static string AuthorizedPickups_label18_Text => Get("AuthorizedPickups_label18_Text");
    public static string AuthorizedPickups_label19_Text => Get("AuthorizedPickups_label19_Text");
    public static string AuthorizedPickups_GroupBoxAuthorizedPickupContact_Title => Get("AuthorizedPickups_GroupBoxAuthorizedPickupContact_Title");
    public static string AuthorizedPickups_GroupBoxAuthorizedPickupControls_Title => Get("AuthorizedPickups_GroupBoxAuthorizedPickupControls_Title");
    public static string AuthorizedPickups_label3_Text => Get("AuthorizedPickups_label3_Text");
    public static string AuthorizedPickups_LabelChildMatchingNumber_Text => Get("AuthorizedPickups_LabelChildMatchingNumber_Text");
    /// <summary>
    /// The control segment starts with an underscore, which produces the double underscore after
    /// the prefix, as in the ContactRequests group.
    /// </summary>
    public static string AuthorizedPickups__buttonLinkPerson_Text => Get("AuthorizedPickups__buttonLinkPerson_Text");
    public static string AuthorizedPickups__labelLinkedPerson_Text => Get("AuthorizedPickups__labelLinkedPerson_Text");
    public static string AuthorizedPickups_LabelBrand_Text => Get("AuthorizedPickups_LabelBrand_Text");
    public static string AuthorizedPickups_LabelPageTitle_Text => Get("AuthorizedPickups_LabelPageTitle_Text");
    public static string AuthorizedPickups_Form_Text => Get("AuthorizedPickups_Form_Text");

    /// <summary>
    /// The PrayerRequests group has thirty-eight entries, the most after Calendar. Its buttons,
    /// labels, group boxes, check boxes and radio buttons all follow the same prefix, control and
    /// suffix pattern.
    /// </summary>
    public static string PrayerRequests_ButtonNewPrayerRequest_Text => Get("PrayerRequests_ButtonNewPrayerRequest_Text");
    public static string PrayerRequests_ButtonGeneratePrayerRequestPowerPoint_Text => Get("PrayerRequests_ButtonGeneratePrayerRequestPowerPoint_Text");
    public static string PrayerRequests_ButtonEditPrayerRequestsPowerPoint_Text => Get("PrayerRequests_ButtonEditPrayerRequestsPowerPoint_Text");
    public static string PrayerRequests_label2_Text => Get("PrayerRequests_label2_Text");
    public static string PrayerRequests_label4_Text => Get("PrayerRequests_label4_Text");
    public static string PrayerRequests_ButtonViewPrayerRequestsPowerPoint_Text => Get("PrayerRequests_ButtonViewPrayerRequestsPowerPoint_Text");
    public static string PrayerRequests_LabelPrayerRequestSelect_Text => Get("PrayerRequests_LabelPrayerRequestSelect_Text");
    public static string PrayerRequests_GroupBoxPrayerRequestor_Title => Get("PrayerRequests_GroupBoxPrayerRequestor_Title");
    public static string PrayerRequests_groupBox2_Title => Get("PrayerRequests_groupBox2_Title");
    public static string PrayerRequests_label8_Text => Get("PrayerRequests_label8_Text");
    public static string PrayerRequests_label9_Text => Get("PrayerRequests_label9_Text");
    public static string PrayerRequests_groupBox1_Title => Get("PrayerRequests_groupBox1_Title");
    public static string PrayerRequests_label6_Text => Get("PrayerRequests_label6_Text");
    public static string PrayerRequests_label7_Text => Get("PrayerRequests_label7_Text");
    public static string PrayerRequests_CheckBoxIncludeInPresentationLock_Text => Get("PrayerRequests_CheckBoxIncludeInPresentationLock_Text");
    public static string PrayerRequests_label1_Text => Get("PrayerRequests_label1_Text");
    /// <summary>
    /// The control segment is used exactly as it stands in both the name and the literal. Any
    /// spelling change must be made in both places, or the property will look up a different key.
    /// </summary>
    public static string PrayerRequests_CheckBoxViewableByMelronorStaffOnly_Text => Get("PrayerRequests_CheckBoxViewableByMelronorStaffOnly_Text");
    public static string PrayerRequests_ButtonPrayerRequestsSave_Text => Get("PrayerRequests_ButtonPrayerRequestsSave_Text");
    public static string PrayerRequests_ButtonPrayerRequestsClose_Text => Get("PrayerRequests_ButtonPrayerRequestsClose_Text");
    public static string PrayerRequests_ButtonPrayerRequestsReadEmails_Text => Get("PrayerRequests_ButtonPrayerRequestsReadEmails_Text");
    public static string PrayerRequests_ButtonEmailPrayerRequestsPowerPoint_Text => Get("PrayerRequests_ButtonEmailPrayerRequestsPowerPoint_Text");
    public static string PrayerRequests_ButtonPrayerEmailChurch_Text => Get("PrayerRequests_ButtonPrayerEmailChurch_Text");
    public static string PrayerRequests_ButtonPrayerEmailMine_Text => Get("PrayerRequests_ButtonPrayerEmailMine_Text");
    public static string PrayerRequests_ButtonEmailPrayerRequestsPdf_Text => Get("PrayerRequests_ButtonEmailPrayerRequestsPdf_Text");
    public static string PrayerRequests_ButtonEmailPrayerRequestsBoth_Text => Get("PrayerRequests_ButtonEmailPrayerRequestsBoth_Text");
    /// <summary>
    /// Show, Closed, All and Active are separate keys. The three radio-button captions can
    /// therefore be changed one at a time.
    /// </summary>
    public static string PrayerRequests_ButtonShowPrayerRequests_Text => Get("PrayerRequests_ButtonShowPrayerRequests_Text");
    public static string PrayerRequests_RadioButtonPrayerRequestsClosed_Text => Get("PrayerRequests_RadioButtonPrayerRequestsClosed_Text");
    public static string PrayerRequests_RadioButtonPrayerRequestsAll_Text => Get("PrayerRequests_RadioButtonPrayerRequestsAll_Text");
    public static string PrayerRequests_RadioButtonPrayerRequestsActive_Text => Get("PrayerRequests_RadioButtonPrayerRequestsActive_Text");
    public static string PrayerRequests_ButtonPrayerRequestDelete_Text => Get("PrayerRequests_ButtonPrayerRequestDelete_Text");
    public static string PrayerRequests_ButtonPrayerRequestAnswered_Text => Get("PrayerRequests_ButtonPrayerRequestAnswered_Text");
    public static string PrayerRequests_ButtonPrayerRequestReOpen_Text => Get("PrayerRequests_ButtonPrayerRequestReOpen_Text");
    public static string PrayerRequests_label5_Text => Get("PrayerRequests_label5_Text");
    public static string PrayerRequests_ButtonModuleHelp_AccessibleName => Get("PrayerRequests_ButtonModuleHelp_AccessibleName");
    public static string PrayerRequests_ButtonModuleHelp_Text => Get("PrayerRequests_ButtonModuleHelp_Text");
    public static string PrayerRequests_LabelBrand_Text => Get("PrayerRequests_LabelBrand_Text");
    public static string PrayerRequests_LabelPageTitle_Text => Get("PrayerRequests_LabelPageTitle_Text");
    public static string PrayerRequests_Form_Text => Get("PrayerRequests_Form_Text");

    /// <summary>
    /// The SundaySchoolVisitor group has fifteen entries, including an AccessibleName and Text pair
    /// for its help button like the other groups.
    /// </summary>
    public static string SundaySchoolVisitor_LabelSearch_Text => Get("SundaySchoolVisitor_LabelSearch_Text");
    public static string SundaySchoolVisitor_ButtonSearch_Text => Get("SundaySchoolVisitor_ButtonSearch_Text");
    public static string SundaySchoolVisitor_LabelNewVisitor_Text => Get("SundaySchoolVisitor_LabelNewVisitor_Text");
    public static string SundaySchoolVisitor_LabelFirstName_Text => Get("SundaySchoolVisitor_LabelFirstName_Text");
    public static string SundaySchoolVisitor_LabelLastName_Text => Get("SundaySchoolVisitor_LabelLastName_Text");
    public static string SundaySchoolVisitor_LabelPhone_Text => Get("SundaySchoolVisitor_LabelPhone_Text");
    public static string SundaySchoolVisitor_ButtonAddSelected_Text => Get("SundaySchoolVisitor_ButtonAddSelected_Text");
    public static string SundaySchoolVisitor_ButtonCreateVisitor_Text => Get("SundaySchoolVisitor_ButtonCreateVisitor_Text");
    public static string SundaySchoolVisitor_ButtonShowVirtualKeyboard_Text => Get("SundaySchoolVisitor_ButtonShowVirtualKeyboard_Text");
    public static string SundaySchoolVisitor_ButtonVisitorClose_Text => Get("SundaySchoolVisitor_ButtonVisitorClose_Text");
    public static string SundaySchoolVisitor_ButtonVisitorHelp_AccessibleName => Get("SundaySchoolVisitor_ButtonVisitorHelp_AccessibleName");
    public static string SundaySchoolVisitor_ButtonVisitorHelp_Text => Get("SundaySchoolVisitor_ButtonVisitorHelp_Text");
    public static string SundaySchoolVisitor_LabelBrand_Text => Get("SundaySchoolVisitor_LabelBrand_Text");
    public static string SundaySchoolVisitor_LabelPageTitle_Text => Get("SundaySchoolVisitor_LabelPageTitle_Text");
    public static string SundaySchoolVisitor_Form_Text => Get("SundaySchoolVisitor_Form_Text");

    /// <summary>
    /// The Visitor group has twenty-nine entries and is the only group without a _Form_Text key. It
    /// mixes Label, Button, CheckBox and GroupBox segments, plus a bare Country segment.
    /// </summary>
    public static string Visitor_ButtonPrintVisitorLabel_Text => Get("Visitor_ButtonPrintVisitorLabel_Text");
    public static string Visitor_ButtonVisitorClose_Text => Get("Visitor_ButtonVisitorClose_Text");
    public static string Visitor_label16_Text => Get("Visitor_label16_Text");
    public static string Visitor_label17_Text => Get("Visitor_label17_Text");
    public static string Visitor_CheckBoxContactVisitor_Text => Get("Visitor_CheckBoxContactVisitor_Text");
    public static string Visitor_label3_Text => Get("Visitor_label3_Text");
    public static string Visitor_label18_Text => Get("Visitor_label18_Text");
    public static string Visitor_label19_Text => Get("Visitor_label19_Text");
    /// <summary>
    /// The double underscore comes from a control segment that starts with an underscore. The same
    /// applies to the two button keys that follow.
    /// </summary>
    public static string Visitor__labelHousehold_Text => Get("Visitor__labelHousehold_Text");
    public static string Visitor__buttonChooseHousehold_Text => Get("Visitor__buttonChooseHousehold_Text");
    public static string Visitor__buttonMoreDetails_Text => Get("Visitor__buttonMoreDetails_Text");
    public static string Visitor_LabelVisitorID_Text => Get("Visitor_LabelVisitorID_Text");
    public static string Visitor_LabelVisitorNumberVisits_Text => Get("Visitor_LabelVisitorNumberVisits_Text");
    public static string Visitor_LabelVisitorDateLastVisit_Text => Get("Visitor_LabelVisitorDateLastVisit_Text");
    public static string Visitor_ButtonRegisterVisitor_Text => Get("Visitor_ButtonRegisterVisitor_Text");
    public static string Visitor_GroupBoxPhysicalAddress_Title => Get("Visitor_GroupBoxPhysicalAddress_Title");
    public static string Visitor_label24_Text => Get("Visitor_label24_Text");
    public static string Visitor_label23_Text => Get("Visitor_label23_Text");
    /// <summary>
    /// The segment between prefix and suffix is just Country, with no control-type word, so it is
    /// the one key in this group that breaks the type-name pattern.
    /// </summary>
    public static string Visitor_Country_Text => Get("Visitor_Country_Text");
    public static string Visitor_label22_Text => Get("Visitor_label22_Text");
    public static string Visitor_label20_Text => Get("Visitor_label20_Text");
    public static string Visitor_label21_Text => Get("Visitor_label21_Text");
    public static string Visitor_ButtonPersonClearForm_Text => Get("Visitor_ButtonPersonClearForm_Text");
    public static string Visitor_ButtonVisitorRemove_Text => Get("Visitor_ButtonVisitorRemove_Text");
    public static string Visitor_ButtonVirtualKeyboard_Text => Get("Visitor_ButtonVirtualKeyboard_Text");
    public static string Visitor_GroupBoxVisitorSelectionAndStats_Title => Get("Visitor_GroupBoxVisitorSelectionAndStats_Title");
    public static string Visitor_GroupBoxControls_Title => Get("Visitor_GroupBoxControls_Title");
    public static string Visitor_label2_Text => Get("Visitor_label2_Text");
    /// <summary>
    /// This is the last entry in the class. A new string is added by declaring another property
    /// whose literal matches its name and the key the lookup is expected to hold.
    /// </summary>
    public static string Visitor_ButtonTabBack_Text => Get("Visitor_ButtonTabBack_Text");
}
