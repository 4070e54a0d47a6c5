/*
 * Exposes a fixed set of read-only string properties, grouped by a leading screen prefix, and each
 * one returns whatever Get yields for a key spelled the same as the property's own name. No value
 * is stored: every member is an expression-bodied property, so each read calls Get again with its
 * literal key, and nothing here caches, combines or alters the result. Callers pick a value by
 * property name, which the compiler checks, while the key inside stays a plain string literal that
 * nothing checks against the name. Because the class is static and partial, these members join any
 * other declarations of Strings as one class.
 */
namespace PrineZo
{
    public static partial class Strings
    {
        /// <summary>
        /// The ChurchProfileEditor entries run from here through ChurchProfileEditor_Form_Text. The
        /// segment after the prefix names a control and the last segment names a property such as
        /// Text. Reading ChurchProfileEditor_LabelInfoName_Text evaluates to
        /// Get("ChurchProfileEditor_LabelInfoName_Text"). Renaming the property alone leaves the
        /// key as it was, and editing only the literal changes what is looked up while callers see
        /// no difference.
        /// </summary>
        public static string ChurchProfileEditor_LabelInfoName_Text => Get("ChurchProfileEditor_LabelInfoName_Text");
        public static string ChurchProfileEditor_LabelSermonEmail_Text => Get("ChurchProfileEditor_LabelSermonEmail_Text");
        public static string ChurchProfileEditor_LabelNotificationsEmail_Text => Get("ChurchProfileEditor_LabelNotificationsEmail_Text");
        public static string ChurchProfileEditor_LabelMailNote_Text => Get("ChurchProfileEditor_LabelMailNote_Text");
        /// <summary>
        /// Tab page captions sit in the same run as the labels on those tabs. Declaration order has
        /// no effect on any value, because each property is independent and passes only its own key
        /// to Get. An entry added for a new control can go anywhere in the class.
        /// </summary>
        public static string ChurchProfileEditor_TabPageCampuses_Text => Get("ChurchProfileEditor_TabPageCampuses_Text");
        public static string ChurchProfileEditor_LabelCampusNote_Text => Get("ChurchProfileEditor_LabelCampusNote_Text");
        public static string ChurchProfileEditor_LabelCampusName_Text => Get("ChurchProfileEditor_LabelCampusName_Text");
        public static string ChurchProfileEditor_LabelCampusZone_Text => Get("ChurchProfileEditor_LabelCampusZone_Text");
        public static string ChurchProfileEditor_LabelCampusState_Text => Get("ChurchProfileEditor_LabelCampusState_Text");
        public static string ChurchProfileEditor_LabelCampusPostal_Text => Get("ChurchProfileEditor_LabelCampusPostal_Text");
        public static string ChurchProfileEditor_LabelCampusCountry_Text => Get("ChurchProfileEditor_LabelCampusCountry_Text");
        public static string ChurchProfileEditor_CheckBoxCampusPrimary_Text => Get("ChurchProfileEditor_CheckBoxCampusPrimary_Text");
        public static string ChurchProfileEditor_ButtonAddCampus_Text => Get("ChurchProfileEditor_ButtonAddCampus_Text");
        public static string ChurchProfileEditor_ButtonUpdateCampus_Text => Get("ChurchProfileEditor_ButtonUpdateCampus_Text");
        public static string ChurchProfileEditor_ButtonRemoveCampus_Text => Get("ChurchProfileEditor_ButtonRemoveCampus_Text");
        /// <summary>
        /// This entry and the three after it use the same Label prefix pattern as the info labels
        /// above. Each name differs only in its middle segment, so a typo there gives a separate
        /// key and leaves the others untouched.
        /// </summary>
        public static string ChurchProfileEditor_TabPageDatabase_Text => Get("ChurchProfileEditor_TabPageDatabase_Text");
        public static string ChurchProfileEditor_LabelDatabaseServer_Text => Get("ChurchProfileEditor_LabelDatabaseServer_Text");
        public static string ChurchProfileEditor_LabelDatabaseName_Text => Get("ChurchProfileEditor_LabelDatabaseName_Text");
        public static string ChurchProfileEditor_LabelDatabaseUser_Text => Get("ChurchProfileEditor_LabelDatabaseUser_Text");
        public static string ChurchProfileEditor_LabelDatabasePassword_Text => Get("ChurchProfileEditor_LabelDatabasePassword_Text");
        public static string ChurchProfileEditor_TabPagePictures_Text => Get("ChurchProfileEditor_TabPagePictures_Text");
        public static string ChurchProfileEditor_LabelImagesFolder_Text => Get("ChurchProfileEditor_LabelImagesFolder_Text");
        public static string ChurchProfileEditor_LabelLogoPath_Text => Get("ChurchProfileEditor_LabelLogoPath_Text");
        public static string ChurchProfileEditor_ButtonBrowseLogo_Text => Get("ChurchProfileEditor_ButtonBrowseLogo_Text");
        public static string ChurchProfileEditor_LabelPicturesNote_Text => Get("ChurchProfileEditor_LabelPicturesNote_Text");
        public static string ChurchProfileEditor_ButtonModuleHelp_Text => Get("ChurchProfileEditor_ButtonModuleHelp_Text");
        public static string ChurchProfileEditor_ButtonClose_Text => Get("ChurchProfileEditor_ButtonClose_Text");
        public static string ChurchProfileEditor_ButtonSave_Text => Get("ChurchProfileEditor_ButtonSave_Text");
        /// <summary>
        /// The form-level entry ends the group. It follows the same prefix-and-suffix scheme, with
        /// Form standing where a control name would, so its key is "ChurchProfileEditor_Form_Text".
        /// </summary>
        public static string ChurchProfileEditor_Form_Text => Get("ChurchProfileEditor_Form_Text");

        /// <summary>
        /// The LiveStream group starts here and runs through
        /// LiveStream_ButtonWebsiteLiveStream_ToolTip. It mixes control captions, tooltips, an
        /// accessible name and several entries with no control segment at all. All of them keep the
        /// rule that the literal equals the property name.
        /// </summary>
        public static string LiveStream_ButtonMonitorStream_Text => Get("LiveStream_ButtonMonitorStream_Text");
        public static string LiveStream_ButtonOpenObsStudio_Text => Get("LiveStream_ButtonOpenObsStudio_Text");
        public static string LiveStream_ButtonCloseLiveStream_Text => Get("LiveStream_ButtonCloseLiveStream_Text");
        public static string LiveStream_ButtonStartStreaming_Text => Get("LiveStream_ButtonStartStreaming_Text");
        public static string LiveStream_ButtonStopStreaming_Text => Get("LiveStream_ButtonStopStreaming_Text");
        /// <summary>
        /// From here to LiveStream_StreamConnectFailed, the names carry no control segment and no
        /// trailing property suffix. They are still read the same way: LiveStream_StreamStarting
        /// calls Get("LiveStream_StreamStarting"), and the shape of the name has no effect on how
        /// it is fetched.
        /// </summary>
        public static string LiveStream_StreamStarting => Get("LiveStream_StreamStarting");
        public static string LiveStream_StreamStopping => Get("LiveStream_StreamStopping");
        public static string LiveStream_ConfirmStopStream => Get("LiveStream_ConfirmStopStream");
        public static string LiveStream_StreamStartFailed => Get("LiveStream_StreamStartFailed");
        public static string LiveStream_StreamStopFailed => Get("LiveStream_StreamStopFailed");
        public static string LiveStream_StreamKeyEmpty => Get("LiveStream_StreamKeyEmpty");
        public static string LiveStream_StreamServerEmpty => Get("LiveStream_StreamServerEmpty");
        /// <summary>
        /// This is a key of its own, not built from the StreamServerEmpty and StreamKeyEmpty
        /// entries above. All three are looked up separately, and changing one has no effect on the
        /// other two.
        /// </summary>
        public static string LiveStream_StreamServerAndKeyEmpty => Get("LiveStream_StreamServerAndKeyEmpty");
        public static string LiveStream_StreamConnectFailed => Get("LiveStream_StreamConnectFailed");
        /// <summary>
        /// A control can have several entries that differ only in their last segment, here _Text
        /// and _ToolTip. They are separate keys, so replacing the caption lookup never touches the
        /// tooltip lookup.
        /// </summary>
        public static string LiveStream_ButtonSendStreamSettings_Text => Get("LiveStream_ButtonSendStreamSettings_Text");
        public static string LiveStream_ButtonSendStreamSettings_ToolTip => Get("LiveStream_ButtonSendStreamSettings_ToolTip");
        public static string LiveStream_StreamSettingsFailed => Get("LiveStream_StreamSettingsFailed");
        public static string LiveStream_StreamSettingsAlready => Get("LiveStream_StreamSettingsAlready");
        public static string LiveStream_ButtonSaveStreamToWebsite_Text => Get("LiveStream_ButtonSaveStreamToWebsite_Text");
        public static string LiveStream_ButtonOpenOpenLP_Text => Get("LiveStream_ButtonOpenOpenLP_Text");
        public static string LiveStream_ButtonOpenPowerPoints_Text => Get("LiveStream_ButtonOpenPowerPoints_Text");
        public static string LiveStream_ButtonWebsiteLiveStream_Text => Get("LiveStream_ButtonWebsiteLiveStream_Text");
        /// <summary>
        /// AccessibleName is one more suffix alongside Text and ToolTip. The help button gets both
        /// an accessible-name entry and a caption entry, read through two independent keys.
        /// </summary>
        public static string LiveStream_ButtonLiveStreamHelp_AccessibleName => Get("LiveStream_ButtonLiveStreamHelp_AccessibleName");
        public static string LiveStream_ButtonLiveStreamHelp_Text => Get("LiveStream_ButtonLiveStreamHelp_Text");
        public static string LiveStream_LabelLiveStreamSteps_Text => Get("LiveStream_LabelLiveStreamSteps_Text");
        public static string LiveStream_LabelActiveStreamService_Text => Get("LiveStream_LabelActiveStreamService_Text");
        public static string LiveStream_LabelBrand_Text => Get("LiveStream_LabelBrand_Text");
        public static string LiveStream_LabelPageTitle_Text => Get("LiveStream_LabelPageTitle_Text");
        public static string LiveStream_Form_Text => Get("LiveStream_Form_Text");
        /// <summary>
        /// These tooltip entries come after LiveStream_Form_Text rather than beside their _Text
        /// partners. Lookups depend only on the key, so this placement means nothing. When a
        /// tooltip is added for another control, what matters is that the property name and the
        /// literal match.
        /// </summary>
        public static string LiveStream_ButtonMonitorStream_ToolTip => Get("LiveStream_ButtonMonitorStream_ToolTip");
        public static string LiveStream_ButtonOpenObsStudio_ToolTip => Get("LiveStream_ButtonOpenObsStudio_ToolTip");
        public static string LiveStream_ButtonCloseLiveStream_ToolTip => Get("LiveStream_ButtonCloseLiveStream_ToolTip");
        /// <summary>
        /// Within this group, the WebView2LiveStream control has only a tooltip entry and no _Text
        /// entry.
        /// </summary>
        public static string LiveStream_WebView2LiveStream_ToolTip => Get("LiveStream_WebView2LiveStream_ToolTip");
        public static string LiveStream_ButtonStartStreaming_ToolTip => Get("LiveStream_ButtonStartStreaming_ToolTip");
        public static string LiveStream_ButtonStopStreaming_ToolTip => Get("LiveStream_ButtonStopStreaming_ToolTip");
        public static string LiveStream_ButtonSaveStreamToWebsite_ToolTip => Get("LiveStream_ButtonSaveStreamToWebsite_ToolTip");
        public static string LiveStream_ButtonOpenOpenLP_ToolTip => Get("LiveStream_ButtonOpenOpenLP_ToolTip");
        public static string LiveStream_ButtonOpenPowerPoints_ToolTip => Get("LiveStream_ButtonOpenPowerPoints_ToolTip");
        public static string LiveStream_ButtonWebsiteLiveStream_ToolTip => Get("LiveStream_ButtonWebsiteLiveStream_ToolTip");

        /// <summary>
        /// The WallCalendar group starts here. It uses LabelTitle where many other groups use
        /// LabelPageTitle, so code shared across screens cannot rely on one title member name for
        /// every prefix.
        /// </summary>
        public static string WallCalendar_LabelBrand_Text => Get("WallCalendar_LabelBrand_Text");
        public static string WallCalendar_LabelTitle_Text => Get("WallCalendar_LabelTitle_Text");
        public static string WallCalendar_ButtonExit_Text => Get("WallCalendar_ButtonExit_Text");
        public static string WallCalendar_ButtonPrevious_Text => Get("WallCalendar_ButtonPrevious_Text");
        public static string WallCalendar_ButtonToday_Text => Get("WallCalendar_ButtonToday_Text");
        public static string WallCalendar_ButtonNext_Text => Get("WallCalendar_ButtonNext_Text");
        public static string WallCalendar_ButtonMonth_Text => Get("WallCalendar_ButtonMonth_Text");
        public static string WallCalendar_ButtonWeek_Text => Get("WallCalendar_ButtonWeek_Text");
        /// <summary>
        /// Weekday captions are seven separate entries, Sun through Sat in that order. Nothing here
        /// provides lookup by index, so code that turns a day number into a caption has to pick the
        /// right property itself.
        /// </summary>
        public static string WallCalendar_LabelSun_Text => Get("WallCalendar_LabelSun_Text");
        public static string WallCalendar_LabelMon_Text => Get("WallCalendar_LabelMon_Text");
        public static string WallCalendar_LabelTue_Text => Get("WallCalendar_LabelTue_Text");
        public static string WallCalendar_LabelWed_Text => Get("WallCalendar_LabelWed_Text");
        public static string WallCalendar_LabelThu_Text => Get("WallCalendar_LabelThu_Text");
        public static string WallCalendar_LabelFri_Text => Get("WallCalendar_LabelFri_Text");
        public static string WallCalendar_LabelSat_Text => Get("WallCalendar_LabelSat_Text");
        /// <summary>
        /// Two labels cover the selected day: one for its title and one for the case with no
        /// events. Which one a screen shows is decided outside these properties, which just return
        /// their values.
        /// </summary>
        public static string WallCalendar_LabelDayTitle_Text => Get("WallCalendar_LabelDayTitle_Text");
        public static string WallCalendar_LabelDayEmpty_Text => Get("WallCalendar_LabelDayEmpty_Text");
        /// <summary>
        /// These five entries and the close button below form the event detail set. Each is a fixed
        /// key with no parameters, so no event data goes into the lookup.
        /// </summary>
        public static string WallCalendar_LabelEventTitle_Text => Get("WallCalendar_LabelEventTitle_Text");
        public static string WallCalendar_LabelEventWhen_Text => Get("WallCalendar_LabelEventWhen_Text");
        public static string WallCalendar_LabelEventLocation_Text => Get("WallCalendar_LabelEventLocation_Text");
        public static string WallCalendar_LabelEventGroup_Text => Get("WallCalendar_LabelEventGroup_Text");
        public static string WallCalendar_LabelEventRsvp_Text => Get("WallCalendar_LabelEventRsvp_Text");
        public static string WallCalendar_ButtonEventClose_Text => Get("WallCalendar_ButtonEventClose_Text");
        public static string WallCalendar_Form_Text => Get("WallCalendar_Form_Text");

        /// <summary>
        /// The HostedSignup group has no brand or page-title entries of the kind found in several
        /// other groups.
        /// </summary>
        public static string HostedSignup_LabelHeader_Text => Get("HostedSignup_LabelHeader_Text");
        /// <summary>
        /// _Title is a suffix distinct from _Text, and the key repeats the full name with it, so
        /// this reads Get("HostedSignup_CardSignup_Title").
        /// </summary>
        public static string HostedSignup_CardSignup_Title => Get("HostedSignup_CardSignup_Title");
        public static string HostedSignup_LabelPrice_Text => Get("HostedSignup_LabelPrice_Text");
        public static string HostedSignup_LabelChurchName_Text => Get("HostedSignup_LabelChurchName_Text");
        public static string HostedSignup_LabelEmail_Text => Get("HostedSignup_LabelEmail_Text");
        public static string HostedSignup_LabelStatus_Text => Get("HostedSignup_LabelStatus_Text");
        public static string HostedSignup_ButtonContinue_Text => Get("HostedSignup_ButtonContinue_Text");
        public static string HostedSignup_ButtonClose_Text => Get("HostedSignup_ButtonClose_Text");
        public static string HostedSignup_Form_Text => Get("HostedSignup_Form_Text");
        /// <summary>
        /// HostedSignup_WebsiteLogin has neither a control segment nor a property suffix, yet it
        /// follows the same key-equals-name rule as the rest of the group.
        /// </summary>
        public static string HostedSignup_WebsiteLogin => Get("HostedSignup_WebsiteLogin");

        /// <summary>
        /// The Trustee group holds only three entries: a brand label, a page title and the form
        /// caption. Several other groups here end or begin with the same trio.
        /// </summary>
        public static string Trustee_LabelBrand_Text => Get("Trustee_LabelBrand_Text");
        public static string Trustee_LabelPageTitle_Text => Get("Trustee_LabelPageTitle_Text");
        public static string Trustee_Form_Text => Get("Trustee_Form_Text");

        /// <summary>
        /// The Announcements group starts here. Like LiveStream, it pairs a help button's
        /// AccessibleName entry with its Text entry, as two independent keys.
        /// </summary>
        public static string Announcements_ButtonViewAnnouncements_Text => Get("Announcements_ButtonViewAnnouncements_Text");
        public static string Announcements_ButtonEditAnnouncementsPowerPoint_Text => Get("Announcements_ButtonEditAnnouncementsPowerPoint_Text");
        public static string Announcements_ButtonAnnouncementsHelp_AccessibleName => Get("Announcements_ButtonAnnouncementsHelp_AccessibleName");
        public static string Announcements_ButtonAnnouncementsHelp_Text => Get("Announcements_ButtonAnnouncementsHelp_Text");
        public static string Announcements_ButtonCloseAnnouncements_Text => Get("Announcements_ButtonCloseAnnouncements_Text");
        public static string Announcements_ButtonEmailAnnouncements_Text => Get("Announcements_ButtonEmailAnnouncements_Text");
        public static string Announcements_ButtonEmailAnnouncementsPowerPoint_Text => Get("Announcements_ButtonEmailAnnouncementsPowerPoint_Text");
        public static string Announcements_ButtonEmailAnnouncementsPdf_Text => Get("Announcements_ButtonEmailAnnouncementsPdf_Text");
        public static string Announcements_ButtonCreateAnnouncements_Text => Get("Announcements_ButtonCreateAnnouncements_Text");
        /// <summary>
        /// Both group box entries end in _Title rather than _Text. A caller has to use the exact
        /// suffix in the property name, since only that name maps to the matching key.
        /// </summary>
        public static string Announcements_GroupBoxEmailCalendar_Title => Get("Announcements_GroupBoxEmailCalendar_Title");
        public static string Announcements_GroupBoxSlides_Title => Get("Announcements_GroupBoxSlides_Title");
        public static string Announcements_ButtonChurchEmail_Text => Get("Announcements_ButtonChurchEmail_Text");
        /// <summary>
        /// The control segment is used exactly as written, lower case and digits included. The
        /// literal keeps the same spelling, so matching the key to the property name stays a
        /// character-for-character rule.
        /// </summary>
        public static string Announcements_label10_Text => Get("Announcements_label10_Text");
        public static string Announcements_ButtonExportAsPdf_Text => Get("Announcements_ButtonExportAsPdf_Text");
        public static string Announcements_ButtonUploadPdfToChurchWebsite_Text => Get("Announcements_ButtonUploadPdfToChurchWebsite_Text");
        public static string Announcements_ButtonDeacons_Text => Get("Announcements_ButtonDeacons_Text");
        public static string Announcements_ButtonNursery_Text => Get("Announcements_ButtonNursery_Text");
        public static string Announcements_ButtonMilitary_Text => Get("Announcements_ButtonMilitary_Text");
        public static string Announcements_LabelBrand_Text => Get("Announcements_LabelBrand_Text");
        public static string Announcements_LabelPageTitle_Text => Get("Announcements_LabelPageTitle_Text");
        public static string Announcements_Form_Text => Get("Announcements_Form_Text");

        /// <summary>
        /// The ManualScreenshotCapture group starts here. It includes a TextBox entry, which shows
        /// that the scheme applies to input controls as well as labels and buttons.
        /// </summary>
        public static string ManualScreenshotCapture_LabelBrand_Text => Get("ManualScreenshotCapture_LabelBrand_Text");
        public static string ManualScreenshotCapture_LabelPageTitle_Text => Get("ManualScreenshotCapture_LabelPageTitle_Text");
        public static string ManualScreenshotCapture_LabelProgress_Text => Get("ManualScreenshotCapture_LabelProgress_Text");
        public static string ManualScreenshotCapture_LabelScreenTitle_Text => Get("ManualScreenshotCapture_LabelScreenTitle_Text");
        public static string ManualScreenshotCapture_TextBoxInstructions_Text => Get("ManualScreenshotCapture_TextBoxInstructions_Text");
        public static string ManualScreenshotCapture_LabelEmptyNote_Text => Get("ManualScreenshotCapture_LabelEmptyNote_Text");
        public static string ManualScreenshotCapture_LabelStatus_Text => Get("ManualScreenshotCapture_LabelStatus_Text");
        /// <summary>
        /// Each of the following three buttons has one caption entry and no tooltip entry in this
        /// group.
        /// </summary>
        public static string ManualScreenshotCapture_LabelPressNextFirst_Text => Get("ManualScreenshotCapture_LabelPressNextFirst_Text");
        public static string ManualScreenshotCapture_ButtonNext_Text => Get("ManualScreenshotCapture_ButtonNext_Text");
        public static string ManualScreenshotCapture_ButtonSkip_Text => Get("ManualScreenshotCapture_ButtonSkip_Text");
        public static string ManualScreenshotCapture_ButtonCancel_Text => Get("ManualScreenshotCapture_ButtonCancel_Text");
        public static string ManualScreenshotCapture_Form_Text => Get("ManualScreenshotCapture_Form_Text");
        /// <summary>
        /// This entry comes after the form caption. Position is irrelevant, since lookup depends
        /// only on the key "ManualScreenshotCapture_ToggleRecaptureSkipped_Text".
        /// </summary>
        public static string ManualScreenshotCapture_ToggleRecaptureSkipped_Text => Get("ManualScreenshotCapture_ToggleRecaptureSkipped_Text");

        /// <summary>
        /// The SundaySchoolReports group starts here. It holds labels for a report choice, a class,
        /// a date range and an absence count, along with one checkbox and several buttons.
        /// </summary>
        public static string SundaySchoolReports_LabelReport_Text => Get("SundaySchoolReports_LabelReport_Text");
        public static string SundaySchoolReports_LabelClass_Text => Get("SundaySchoolReports_LabelClass_Text");
        public static string SundaySchoolReports_LabelFrom_Text => Get("SundaySchoolReports_LabelFrom_Text");
        public static string SundaySchoolReports_LabelTo_Text => Get("SundaySchoolReports_LabelTo_Text");
        public static string SundaySchoolReports_LabelAbsent_Text => Get("SundaySchoolReports_LabelAbsent_Text");
        public static string SundaySchoolReports_LabelOfLast_Text => Get("SundaySchoolReports_LabelOfLast_Text");
        public static string SundaySchoolReports_CheckBoxAgeRange_Text => Get("SundaySchoolReports_CheckBoxAgeRange_Text");
        public static string SundaySchoolReports_ButtonShowReport_Text => Get("SundaySchoolReports_ButtonShowReport_Text");
        public static string SundaySchoolReports_ButtonPrintReport_Text => Get("SundaySchoolReports_ButtonPrintReport_Text");
        public static string SundaySchoolReports_ButtonEnroll_Text => Get("SundaySchoolReports_ButtonEnroll_Text");
        /// <summary>
        /// A control of the same name appears under the SundaySchoolAttendance prefix. The prefix
        /// makes these two different keys, so the two screens' entries are looked up separately and
        /// can be changed independently.
        /// </summary>
        public static string SundaySchoolReports_ButtonShowVirtualKeyboard_Text => Get("SundaySchoolReports_ButtonShowVirtualKeyboard_Text");
        public static string SundaySchoolReports_ButtonReportsClose_Text => Get("SundaySchoolReports_ButtonReportsClose_Text");
        /// <summary>
        /// Like the help buttons in other groups, this one has an AccessibleName entry and a Text
        /// entry as separate keys.
        /// </summary>
        public static string SundaySchoolReports_ButtonReportsHelp_AccessibleName => Get("SundaySchoolReports_ButtonReportsHelp_AccessibleName");
        public static string SundaySchoolReports_ButtonReportsHelp_Text => Get("SundaySchoolReports_ButtonReportsHelp_Text");
        public static string SundaySchoolReports_LabelBrand_Text => Get("SundaySchoolReports_LabelBrand_Text");
        public static string SundaySchoolReports_LabelPageTitle_Text => Get("SundaySchoolReports_LabelPageTitle_Text");
        public static string SundaySchoolReports_Form_Text => Get("SundaySchoolReports_Form_Text");

        /// <summary>
        /// The GroupSubscriptions group opens with its brand and page-title entries, which other
        /// groups put near their end. As before, order carries no meaning.
        /// </summary>
        public static string GroupSubscriptions_LabelBrand_Text => Get("GroupSubscriptions_LabelBrand_Text");
        public static string GroupSubscriptions_LabelPageTitle_Text => Get("GroupSubscriptions_LabelPageTitle_Text");
        public static string GroupSubscriptions_LabelGroups_Text => Get("GroupSubscriptions_LabelGroups_Text");
        /// <summary>
        /// The lower-case control segment is kept as it stands in both the property name and the
        /// key.
        /// </summary>
        public static string GroupSubscriptions_label1_Text => Get("GroupSubscriptions_label1_Text");
        public static string GroupSubscriptions_ButtonGroupSubscriptionsHelp_AccessibleName => Get("GroupSubscriptions_ButtonGroupSubscriptionsHelp_AccessibleName");
        public static string GroupSubscriptions_ButtonGroupSubscriptionsHelp_Text => Get("GroupSubscriptions_ButtonGroupSubscriptionsHelp_Text");
        public static string GroupSubscriptions_ButtonAddNewPerson_Text => Get("GroupSubscriptions_ButtonAddNewPerson_Text");
        public static string GroupSubscriptions_ButtonGroupSubscriptionsSave_Text => Get("GroupSubscriptions_ButtonGroupSubscriptionsSave_Text");
        public static string GroupSubscriptions_ButtonClose_Text => Get("GroupSubscriptions_ButtonClose_Text");
        public static string GroupSubscriptions_Form_Text => Get("GroupSubscriptions_Form_Text");

        /// <summary>
        /// The ExpenseAccounts group has one entry per control, with no tooltip or accessible-name
        /// variants.
        /// </summary>
        public static string ExpenseAccounts_LabelTitle_Text => Get("ExpenseAccounts_LabelTitle_Text");
        public static string ExpenseAccounts_LabelName_Text => Get("ExpenseAccounts_LabelName_Text");
        public static string ExpenseAccounts_CheckBoxActive_Text => Get("ExpenseAccounts_CheckBoxActive_Text");
        public static string ExpenseAccounts_ButtonNew_Text => Get("ExpenseAccounts_ButtonNew_Text");
        public static string ExpenseAccounts_ButtonSave_Text => Get("ExpenseAccounts_ButtonSave_Text");
        /// <summary>
        /// The retire button has a caption entry of its own, separate from the save and close
        /// entries, so each caption is looked up on its own key.
        /// </summary>
        public static string ExpenseAccounts_ButtonRetire_Text => Get("ExpenseAccounts_ButtonRetire_Text");
        public static string ExpenseAccounts_ButtonClose_Text => Get("ExpenseAccounts_ButtonClose_Text");
        public static string ExpenseAccounts_ButtonAccountsHelp_Text => Get("ExpenseAccounts_ButtonAccountsHelp_Text");
        public static string ExpenseAccounts_LabelBrand_Text => Get("ExpenseAccounts_LabelBrand_Text");
        public static string ExpenseAccounts_LabelPageTitle_Text => Get("ExpenseAccounts_LabelPageTitle_Text");
        public static string ExpenseAccounts_Form_Text => Get("ExpenseAccounts_Form_Text");

        /// <summary>
        /// In the FacilityEditor group, facility and room checkboxes come in parallel pairs,
        /// Reservable and Active. Each of the four has its own key, so a facility caption and a
        /// room caption are never shared by this code.
        /// </summary>
        public static string FacilityEditor_LabelEditorTitle_Text => Get("FacilityEditor_LabelEditorTitle_Text");
        public static string FacilityEditor_CheckBoxFacilityReservable_Text => Get("FacilityEditor_CheckBoxFacilityReservable_Text");
        public static string FacilityEditor_CheckBoxFacilityActive_Text => Get("FacilityEditor_CheckBoxFacilityActive_Text");
        public static string FacilityEditor_LabelRooms_Text => Get("FacilityEditor_LabelRooms_Text");
        public static string FacilityEditor_CheckBoxRoomReservable_Text => Get("FacilityEditor_CheckBoxRoomReservable_Text");
        public static string FacilityEditor_CheckBoxRoomActive_Text => Get("FacilityEditor_CheckBoxRoomActive_Text");
        /// <summary>
        /// The two calendar id labels differ only by the word Public in their names. They are
        /// distinct keys, and swapping their literals would swap what each label property returns.
        /// </summary>
        public static string FacilityEditor_LabelCalendarId_Text => Get("FacilityEditor_LabelCalendarId_Text");
        public static string FacilityEditor_LabelPublicCalendarId_Text => Get("FacilityEditor_LabelPublicCalendarId_Text");
        public static string FacilityEditor_ButtonFacilityEditorHelp_AccessibleName => Get("FacilityEditor_ButtonFacilityEditorHelp_AccessibleName");
        public static string FacilityEditor_ButtonFacilityEditorHelp_Text => Get("FacilityEditor_ButtonFacilityEditorHelp_Text");
        public static string FacilityEditor_LabelBrand_Text => Get("FacilityEditor_LabelBrand_Text");
        public static string FacilityEditor_LabelPageTitle_Text => Get("FacilityEditor_LabelPageTitle_Text");
        public static string FacilityEditor_Form_Text => Get("FacilityEditor_Form_Text");

        /// <summary>
        /// The SundaySchoolAttendance group follows the same layout as SundaySchoolReports: class
        /// label, action buttons, virtual keyboard, close, a help pair, then brand, page title and
        /// form caption.
        /// </summary>
        public static string SundaySchoolAttendance_LabelClass_Text => Get("SundaySchoolAttendance_LabelClass_Text");
        public static string SundaySchoolAttendance_LabelSunday_Text => Get("SundaySchoolAttendance_LabelSunday_Text");
        public static string SundaySchoolAttendance_ButtonSaveAttendance_Text => Get("SundaySchoolAttendance_ButtonSaveAttendance_Text");
        public static string SundaySchoolAttendance_ButtonPrintRoll_Text => Get("SundaySchoolAttendance_ButtonPrintRoll_Text");
        public static string SundaySchoolAttendance_ButtonBlankRoll_Text => Get("SundaySchoolAttendance_ButtonBlankRoll_Text");
        public static string SundaySchoolAttendance_ButtonAddVisitor_Text => Get("SundaySchoolAttendance_ButtonAddVisitor_Text");
        public static string SundaySchoolAttendance_ButtonShowVirtualKeyboard_Text => Get("SundaySchoolAttendance_ButtonShowVirtualKeyboard_Text");
        public static string SundaySchoolAttendance_ButtonAttendanceClose_Text => Get("SundaySchoolAttendance_ButtonAttendanceClose_Text");
        public static string SundaySchoolAttendance_ButtonAttendanceHelp_AccessibleName => Get("SundaySchoolAttendance_ButtonAttendanceHelp_AccessibleName");
        public static string SundaySchoolAttendance_ButtonAttendanceHelp_Text => Get("SundaySchoolAttendance_ButtonAttendanceHelp_Text");
        public static string SundaySchoolAttendance_LabelBrand_Text => Get("SundaySchoolAttendance_LabelBrand_Text");
        public static string SundaySchoolAttendance_LabelPageTitle_Text => Get("SundaySchoolAttendance_LabelPageTitle_Text");
        public static string SundaySchoolAttendance_Form_Text => Get("SundaySchoolAttendance_Form_Text");

        /// <summary>
        /// The About group starts with the brand and page-title pair and then switches to
        /// lower-case control segments. Both casings go into the keys exactly as they appear in the
        /// property names.
        /// </summary>
        public static string About_LabelBrand_Text => Get("About_LabelBrand_Text");
        public static string About_LabelPageTitle_Text => Get("About_LabelPageTitle_Text");
        public static string About_labelProductName_Text => Get("About_labelProductName_Text");
        public static string About_labelVersion_Text => Get("About_labelVersion_Text");
        public static string About_labelCopyright_Text => Get("About_labelCopyright_Text");
        public static string About_textBoxDescription_Text => Get("About_textBoxDescription_Text");
        public static string About_okButton_Text => Get("About_okButton_Text");
        /// <summary>
        /// This form caption is the last member of the class. It behaves like every entry above: no
        /// state, no caching, and one call to Get per read with its own name as the key.
        /// </summary>
        public static string About_Form_Text => Get("About_Form_Text");
    }
}
