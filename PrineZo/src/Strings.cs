/*
 * Exposes localized UI text as named static properties by looking each key up through
 * ResourceManager. Each property passes a literal equal to its own name to Get(name). Get(name)
 * asks ResourceManager for that key in the calling thread's CurrentUICulture and returns the key
 * itself when the lookup gives null. A second Get overload takes an explicit culture and
 * substitutes en-US when that culture is null. The class holds no state of its own beyond
 * ResourceManager, and ReleaseCachedResources only forwards to that object's ReleaseAllResources.
 */
namespace PrineZo
{
    public static partial class Strings
    {
        /// <summary>Looks up a string using <see cref="System.Globalization.CultureInfo.CurrentUICulture" />.</summary>
        public static string Get(string name)
        {
            // The culture is read at the moment of the call, so it follows the CurrentUICulture of
            // whichever thread is calling. A lookup made from a worker thread with a different UI
            // culture can return different text than the same lookup on the UI thread. When
            // ResourceManager yields null, the key comes back instead, so for a non-null name the
            // result is never null. For example, Get("Main_Form_Text") with no matching entry
            // returns "Main_Form_Text", and the missing translation shows up on screen as the raw
            // key.
            return ResourceManager.GetString(name, System.Globalization.CultureInfo.CurrentUICulture) ?? name;
        }

        /// <summary>
        /// Lets a caller choose the culture explicitly instead of relying on the thread's UI
        /// culture. The same rule applies as in the other overload: when the lookup yields null,
        /// the key is returned.
        /// </summary>
        public static string Get(string name, System.Globalization.CultureInfo culture)
        {
            // A null culture is replaced by en-US, not by CurrentUICulture, so Get(name, null) and
            // Get(name) can differ. For example, on a thread whose UI culture is fr-FR,
            // Get("Main_ButtonClose_Text", null) asks for the en-US entry, while
            // Get("Main_ButtonClose_Text") asks for the fr-FR one. GetCultureInfo returns a cached
            // read-only culture, so repeated null calls do not build a new CultureInfo each time.
            return ResourceManager.GetString(name, culture ?? System.Globalization.CultureInfo.GetCultureInfo("en-US")) ?? name;
        }

        /// <summary>
        /// Takes no arguments and returns nothing. Nothing in this class replaces or resets
        /// ResourceManager afterward, so every later Get call goes through the same instance as
        /// before.
        /// </summary>
        public static void ReleaseCachedResources()
        {
            // On a System.Resources.ResourceManager, ReleaseAllResources closes the resource sets
            // loaded so far, and the next GetString loads them again on demand. Lookups made after
            // this call therefore still work, but the first ones pay the loading cost again.
            ResourceManager.ReleaseAllResources();
        }

        /// <summary>
        /// Each property from here to the end of the class has a getter that passes its own name as
        /// a string literal to Get(name). Nothing is cached, so every read repeats the lookup in
        /// the current UI culture. Text already assigned to a control keeps its old language after
        /// CurrentUICulture changes; only a fresh read picks up the new culture. Renaming a
        /// property without changing its literal keeps the old key in use. Changing the literal
        /// without adding a matching resource entry makes the getter return the literal itself.
        /// </summary>
        public static string Main_ButtonReloadForm_AccessibleName { get { return Get("Main_ButtonReloadForm_AccessibleName"); } }
        /// <summary>
        /// Keys here take the form of the Main_ prefix, a control segment and an ending that names
        /// the kind of text. One control can therefore own several keys, such as
        /// Main_ButtonReloadForm_AccessibleName above and Main_ButtonReloadForm_ToolTip further
        /// down, and each needs its own resource entry.
        /// </summary>
        public static string Main_LabelAppName_Text { get { return Get("Main_LabelAppName_Text"); } }
        public static string Main_ButtonMainVisitor_Text { get { return Get("Main_ButtonMainVisitor_Text"); } }
        public static string Main_ButtonMainMonthlyCalendar_Text { get { return Get("Main_ButtonMainMonthlyCalendar_Text"); } }
        /// <summary>
        /// The literal matches the property name letter for letter, including the spelling
        /// Annoucements, and the _ToolTip key for the same control repeats that spelling. A
        /// resource entry spelled any other way is not found, and the getter returns
        /// "Main_ButtonMainAnnoucements_Text" itself.
        /// </summary>
        public static string Main_ButtonMainAnnoucements_Text { get { return Get("Main_ButtonMainAnnoucements_Text"); } }
        public static string Main_ButtonMainChildCheckin_Text { get { return Get("Main_ButtonMainChildCheckin_Text"); } }
        public static string Main_ButtonMainPrayerRequests_Text { get { return Get("Main_ButtonMainPrayerRequests_Text"); } }
        public static string Main_ButtonMainSermonNotes_Text { get { return Get("Main_ButtonMainSermonNotes_Text"); } }
        /// <summary>
        /// Main_ButtonPeople_Text and Main_ButtonDirectory_Text lack the ButtonMain segment that
        /// their neighbours use. A resource file has to use these shorter keys exactly as written.
        /// </summary>
        public static string Main_ButtonPeople_Text { get { return Get("Main_ButtonPeople_Text"); } }
        public static string Main_ButtonDirectory_Text { get { return Get("Main_ButtonDirectory_Text"); } }
        public static string Main_ButtonMainFacilities_Text { get { return Get("Main_ButtonMainFacilities_Text"); } }
        public static string Main_ButtonMainContact_Text { get { return Get("Main_ButtonMainContact_Text"); } }
        public static string Main_ButtonMainNotifications_Text { get { return Get("Main_ButtonMainNotifications_Text"); } }
        public static string Main_ButtonSundaySchoolClasses_Text { get { return Get("Main_ButtonSundaySchoolClasses_Text"); } }
        public static string Main_ButtonLiveStream_Text { get { return Get("Main_ButtonLiveStream_Text"); } }
        public static string Main_ButtonMainWebsite_Text { get { return Get("Main_ButtonMainWebsite_Text"); } }
        /// <summary>
        /// The three KioskWebsite_ keys, like the HelpAnnunciator_ keys further down, have no
        /// control segment and no _Text ending. A missing entry shows the bare key, for example
        /// "KioskWebsite_Failed".
        /// </summary>
        public static string KioskWebsite_Title { get { return Get("KioskWebsite_Title"); } }
        public static string KioskWebsite_Close { get { return Get("KioskWebsite_Close"); } }
        public static string KioskWebsite_Failed { get { return Get("KioskWebsite_Failed"); } }
        public static string Main_ButtonPrineZoWordmark_Text { get { return Get("Main_ButtonPrineZoWordmark_Text"); } }
        public static string Main_ButtonHelp_Text { get { return Get("Main_ButtonHelp_Text"); } }
        /// <summary>
        /// Menu entries use a MenuItem segment instead of Button.
        /// Main_MenuItemCaptureUserManualScreenshots_Text and
        /// MainHelp_ButtonCaptureUserManualScreenshots_Text are separate keys, so each needs its
        /// own entry and the two may be translated differently.
        /// </summary>
        public static string Main_MenuItemOpenHelp_Text { get { return Get("Main_MenuItemOpenHelp_Text"); } }
        public static string Main_MenuItemEnterLicense_Text { get { return Get("Main_MenuItemEnterLicense_Text"); } }
        public static string Main_MenuItemCaptureUserManualScreenshots_Text { get { return Get("Main_MenuItemCaptureUserManualScreenshots_Text"); } }
        /// <summary>
        /// The getter takes no input and returns one fixed resource string, so any per-user value
        /// shown next to this label has to be combined with it by the caller.
        /// </summary>
        public static string Main_LabelLoggedInUserName_Text { get { return Get("Main_LabelLoggedInUserName_Text"); } }
        public static string Main_ButtonLogIn_Text { get { return Get("Main_ButtonLogIn_Text"); } }
        public static string Main_ButtonChangePassword_Text { get { return Get("Main_ButtonChangePassword_Text"); } }
        public static string Main_ButtonSettings_Text { get { return Get("Main_ButtonSettings_Text"); } }
        public static string Main_ButtonOffering_Text { get { return Get("Main_ButtonOffering_Text"); } }
        public static string Main_ButtonExpenses_Text { get { return Get("Main_ButtonExpenses_Text"); } }
        public static string Main_ButtonApplicationSettings_Text { get { return Get("Main_ButtonApplicationSettings_Text"); } }
        public static string Main_ButtonClose_Text { get { return Get("Main_ButtonClose_Text"); } }
        /// <summary>
        /// Main_Form_Text is the Form_Text key of the Main group. Each help group, Licenses,
        /// EmailUserManual, AskLorleVel and PdfViewer below also has exactly one _Form_Text key.
        /// </summary>
        public static string Main_Form_Text { get { return Get("Main_Form_Text"); } }
        /// <summary>
        /// The ten _ToolTip keys that follow cover only some of the Main buttons.
        /// Main_ButtonMainSermonNotes_Text, for instance, has no _ToolTip counterpart, so no
        /// tooltip string is offered for that control.
        /// </summary>
        public static string Main_ButtonReloadForm_ToolTip { get { return Get("Main_ButtonReloadForm_ToolTip"); } }
        public static string Main_ButtonMainVisitor_ToolTip { get { return Get("Main_ButtonMainVisitor_ToolTip"); } }
        public static string Main_ButtonMainMonthlyCalendar_ToolTip { get { return Get("Main_ButtonMainMonthlyCalendar_ToolTip"); } }
        public static string Main_ButtonMainAnnoucements_ToolTip { get { return Get("Main_ButtonMainAnnoucements_ToolTip"); } }
        public static string Main_ButtonMainChildCheckin_ToolTip { get { return Get("Main_ButtonMainChildCheckin_ToolTip"); } }
        public static string Main_ButtonMainPrayerRequests_ToolTip { get { return Get("Main_ButtonMainPrayerRequests_ToolTip"); } }
        public static string Main_ButtonLiveStream_ToolTip { get { return Get("Main_ButtonLiveStream_ToolTip"); } }
        public static string Main_ButtonMainWebsite_ToolTip { get { return Get("Main_ButtonMainWebsite_ToolTip"); } }
        public static string Main_ButtonPrineZoWordmark_ToolTip { get { return Get("Main_ButtonPrineZoWordmark_ToolTip"); } }
        public static string Main_ButtonClose_ToolTip { get { return Get("Main_ButtonClose_ToolTip"); } }
        public static string RockStyleHeader_LabelChurchName_Text { get { return Get("RockStyleHeader_LabelChurchName_Text"); } }
        /// <summary>
        /// The next three keys carry no row index, so every row instance that reads them gets the
        /// same text.
        /// </summary>
        public static string OfferingAllocationRow_ButtonRemove_Text { get { return Get("OfferingAllocationRow_ButtonRemove_Text"); } }
        /// <summary>
        /// Present and Absent are separate keys. If only one is translated, the other shows its raw
        /// key, for example "SundaySchoolAttendanceRollRow_ButtonAbsent_Text".
        /// </summary>
        public static string SundaySchoolAttendanceRollRow_ButtonPresent_Text { get { return Get("SundaySchoolAttendanceRollRow_ButtonPresent_Text"); } }
        public static string SundaySchoolAttendanceRollRow_ButtonAbsent_Text { get { return Get("SundaySchoolAttendanceRollRow_ButtonAbsent_Text"); } }
        /// <summary>
        /// These keys have two underscores after the PersonNameContactControl prefix, followed by a
        /// lowercase segment such as firstLabel. The literal keeps both underscores, so a resource
        /// entry written with a single underscore does not match.
        /// </summary>
        public static string PersonNameContactControl__firstLabel_Text { get { return Get("PersonNameContactControl__firstLabel_Text"); } }
        public static string PersonNameContactControl__lastLabel_Text { get { return Get("PersonNameContactControl__lastLabel_Text"); } }
        public static string PersonNameContactControl__preferredLabel_Text { get { return Get("PersonNameContactControl__preferredLabel_Text"); } }
        public static string PersonNameContactControl__phoneLabel_Text { get { return Get("PersonNameContactControl__phoneLabel_Text"); } }
        public static string PersonNameContactControl__emailLabel_Text { get { return Get("PersonNameContactControl__emailLabel_Text"); } }
        public static string PersonNameContactControl__matchCaption_Text { get { return Get("PersonNameContactControl__matchCaption_Text"); } }
        /// <summary>
        /// From here on, most groups are sets of seven keys with the same roles: brand label,
        /// page-title label, an Annunciate button, a UserManual button, ButtonAskLorleVel, a close
        /// button and Form_Text. The button segments differ between groups, such as
        /// ButtonAnnunciateHelp here and ButtonVisitorHelpAnnunciate below, so the keys cannot be
        /// built from one shared pattern and must be spelled as written.
        /// </summary>
        public static string ContactHelp_LabelBrand_Text { get { return Get("ContactHelp_LabelBrand_Text"); } }
        public static string ContactHelp_LabelPageTitle_Text { get { return Get("ContactHelp_LabelPageTitle_Text"); } }
        public static string ContactHelp_ButtonAnnunciateHelp_Text { get { return Get("ContactHelp_ButtonAnnunciateHelp_Text"); } }
        public static string ContactHelp_ButtonUserManual_Text { get { return Get("ContactHelp_ButtonUserManual_Text"); } }
        public static string ContactHelp_ButtonAskLorleVel_Text { get { return Get("ContactHelp_ButtonAskLorleVel_Text"); } }
        public static string ContactHelp_ButtonCloseHelp_Text { get { return Get("ContactHelp_ButtonCloseHelp_Text"); } }
        public static string ContactHelp_Form_Text { get { return Get("ContactHelp_Form_Text"); } }
        /// <summary>
        /// VisitorHelp puts the group name inside its Annunciate, UserManual and close button keys,
        /// but not inside ButtonAskLorleVel. SundaySchoolHelp, FacilitiesHelp, ExpensesHelp,
        /// CalendarHelp, NotificationsHelp and OfferingHelp follow the same mix.
        /// </summary>
        public static string VisitorHelp_LabelBrand_Text { get { return Get("VisitorHelp_LabelBrand_Text"); } }
        public static string VisitorHelp_LabelPageTitle_Text { get { return Get("VisitorHelp_LabelPageTitle_Text"); } }
        public static string VisitorHelp_ButtonVisitorHelpAnnunciate_Text { get { return Get("VisitorHelp_ButtonVisitorHelpAnnunciate_Text"); } }
        public static string VisitorHelp_ButtonVisitorHelpUserManual_Text { get { return Get("VisitorHelp_ButtonVisitorHelpUserManual_Text"); } }
        public static string VisitorHelp_ButtonAskLorleVel_Text { get { return Get("VisitorHelp_ButtonAskLorleVel_Text"); } }
        public static string VisitorHelp_ButtonVisitorHelpClose_Text { get { return Get("VisitorHelp_ButtonVisitorHelpClose_Text"); } }
        public static string VisitorHelp_Form_Text { get { return Get("VisitorHelp_Form_Text"); } }
        /// <summary>
        /// GeneralHelp uses the ContactHelp button names ButtonAnnunciateHelp, ButtonUserManual and
        /// ButtonCloseHelp. TakePictureHelp, FamilyHelp and PeopleHelp use them too.
        /// </summary>
        public static string GeneralHelp_LabelBrand_Text { get { return Get("GeneralHelp_LabelBrand_Text"); } }
        public static string GeneralHelp_LabelPageTitle_Text { get { return Get("GeneralHelp_LabelPageTitle_Text"); } }
        public static string GeneralHelp_ButtonAnnunciateHelp_Text { get { return Get("GeneralHelp_ButtonAnnunciateHelp_Text"); } }
        public static string GeneralHelp_ButtonUserManual_Text { get { return Get("GeneralHelp_ButtonUserManual_Text"); } }
        public static string GeneralHelp_ButtonAskLorleVel_Text { get { return Get("GeneralHelp_ButtonAskLorleVel_Text"); } }
        public static string GeneralHelp_ButtonCloseHelp_Text { get { return Get("GeneralHelp_ButtonCloseHelp_Text"); } }
        public static string GeneralHelp_Form_Text { get { return Get("GeneralHelp_Form_Text"); } }
        public static string TakePictureHelp_LabelBrand_Text { get { return Get("TakePictureHelp_LabelBrand_Text"); } }
        public static string TakePictureHelp_LabelPageTitle_Text { get { return Get("TakePictureHelp_LabelPageTitle_Text"); } }
        public static string TakePictureHelp_ButtonAnnunciateHelp_Text { get { return Get("TakePictureHelp_ButtonAnnunciateHelp_Text"); } }
        public static string TakePictureHelp_ButtonUserManual_Text { get { return Get("TakePictureHelp_ButtonUserManual_Text"); } }
        public static string TakePictureHelp_ButtonAskLorleVel_Text { get { return Get("TakePictureHelp_ButtonAskLorleVel_Text"); } }
        public static string TakePictureHelp_ButtonCloseHelp_Text { get { return Get("TakePictureHelp_ButtonCloseHelp_Text"); } }
        public static string TakePictureHelp_Form_Text { get { return Get("TakePictureHelp_Form_Text"); } }
        /// <summary>
        /// AuthorizedPickupsHelp uses a third variant, ButtonAnnunciate and ButtonClose without the
        /// Help suffix. ChildCheckInHelp uses the same variant.
        /// </summary>
        public static string AuthorizedPickupsHelp_LabelBrand_Text { get { return Get("AuthorizedPickupsHelp_LabelBrand_Text"); } }
        public static string AuthorizedPickupsHelp_LabelPageTitle_Text { get { return Get("AuthorizedPickupsHelp_LabelPageTitle_Text"); } }
        public static string AuthorizedPickupsHelp_ButtonAnnunciate_Text { get { return Get("AuthorizedPickupsHelp_ButtonAnnunciate_Text"); } }
        public static string AuthorizedPickupsHelp_ButtonUserManual_Text { get { return Get("AuthorizedPickupsHelp_ButtonUserManual_Text"); } }
        /// <summary>
        /// Fifteen groups each have their own ButtonAskLorleVel key, and translating one does not
        /// cover the others. A missing entry shows, for example,
        /// "AuthorizedPickupsHelp_ButtonAskLorleVel_Text" in that group alone.
        /// </summary>
        public static string AuthorizedPickupsHelp_ButtonAskLorleVel_Text { get { return Get("AuthorizedPickupsHelp_ButtonAskLorleVel_Text"); } }
        public static string AuthorizedPickupsHelp_ButtonClose_Text { get { return Get("AuthorizedPickupsHelp_ButtonClose_Text"); } }
        public static string AuthorizedPickupsHelp_Form_Text { get { return Get("AuthorizedPickupsHelp_Form_Text"); } }
        /// <summary>
        /// Licenses has eight keys: the brand and page-title labels, LabelDocumentTitle, three
        /// document buttons, a close button and Form_Text. It has no Annunciate, UserManual or
        /// AskLorleVel key.
        /// </summary>
        public static string Licenses_LabelBrand_Text { get { return Get("Licenses_LabelBrand_Text"); } }
        public static string Licenses_LabelPageTitle_Text { get { return Get("Licenses_LabelPageTitle_Text"); } }
        public static string Licenses_LabelDocumentTitle_Text { get { return Get("Licenses_LabelDocumentTitle_Text"); } }
        public static string Licenses_ButtonLicenseTerms_Text { get { return Get("Licenses_ButtonLicenseTerms_Text"); } }
        public static string Licenses_ButtonPrivacyPolicy_Text { get { return Get("Licenses_ButtonPrivacyPolicy_Text"); } }
        public static string Licenses_ButtonThirdParty_Text { get { return Get("Licenses_ButtonThirdParty_Text"); } }
        public static string Licenses_ButtonClose_Text { get { return Get("Licenses_ButtonClose_Text"); } }
        public static string Licenses_Form_Text { get { return Get("Licenses_Form_Text"); } }
        /// <summary>
        /// EmailUserManual has nine keys: brand and title, four field labels, Send, Cancel and
        /// Form_Text. It uses Cancel where most other groups use a close key.
        /// </summary>
        public static string EmailUserManual_LabelBrand_Text { get { return Get("EmailUserManual_LabelBrand_Text"); } }
        public static string EmailUserManual_LabelPageTitle_Text { get { return Get("EmailUserManual_LabelPageTitle_Text"); } }
        public static string EmailUserManual_LabelEmailTo_Text { get { return Get("EmailUserManual_LabelEmailTo_Text"); } }
        public static string EmailUserManual_LabelFrom_Text { get { return Get("EmailUserManual_LabelFrom_Text"); } }
        public static string EmailUserManual_LabelMessage_Text { get { return Get("EmailUserManual_LabelMessage_Text"); } }
        public static string EmailUserManual_LabelManualLanguage_Text { get { return Get("EmailUserManual_LabelManualLanguage_Text"); } }
        public static string EmailUserManual_ButtonSend_Text { get { return Get("EmailUserManual_ButtonSend_Text"); } }
        public static string EmailUserManual_ButtonCancel_Text { get { return Get("EmailUserManual_ButtonCancel_Text"); } }
        public static string EmailUserManual_Form_Text { get { return Get("EmailUserManual_Form_Text"); } }
        /// <summary>
        /// HelpManualMail_ButtonEmailManual_Text is the only key under its prefix and is separate
        /// from every EmailUserManual key.
        /// </summary>
        public static string HelpManualMail_ButtonEmailManual_Text { get { return Get("HelpManualMail_ButtonEmailManual_Text"); } }
        /// <summary>
        /// Stop, Speaking and Preparing are three independent keys. Each read returns one fixed
        /// string, and nothing here chooses among them, so any switching between these texts
        /// happens in the caller.
        /// </summary>
        public static string HelpAnnunciator_Stop { get { return Get("HelpAnnunciator_Stop"); } }
        public static string HelpAnnunciator_Speaking { get { return Get("HelpAnnunciator_Speaking"); } }
        public static string HelpAnnunciator_Preparing { get { return Get("HelpAnnunciator_Preparing"); } }
        /// <summary>
        /// This prefix is spelled ChildCheckIn, while Main_ButtonMainChildCheckin_Text uses
        /// Checkin. Unless ResourceManager is set to ignore case, these are distinct keys, and each
        /// must be entered with its own casing.
        /// </summary>
        public static string ChildCheckInHelp_LabelBrand_Text { get { return Get("ChildCheckInHelp_LabelBrand_Text"); } }
        public static string ChildCheckInHelp_LabelPageTitle_Text { get { return Get("ChildCheckInHelp_LabelPageTitle_Text"); } }
        public static string ChildCheckInHelp_ButtonAnnunciate_Text { get { return Get("ChildCheckInHelp_ButtonAnnunciate_Text"); } }
        public static string ChildCheckInHelp_ButtonUserManual_Text { get { return Get("ChildCheckInHelp_ButtonUserManual_Text"); } }
        public static string ChildCheckInHelp_ButtonAskLorleVel_Text { get { return Get("ChildCheckInHelp_ButtonAskLorleVel_Text"); } }
        public static string ChildCheckInHelp_ButtonClose_Text { get { return Get("ChildCheckInHelp_ButtonClose_Text"); } }
        public static string ChildCheckInHelp_Form_Text { get { return Get("ChildCheckInHelp_Form_Text"); } }
        public static string SundaySchoolHelp_LabelBrand_Text { get { return Get("SundaySchoolHelp_LabelBrand_Text"); } }
        public static string SundaySchoolHelp_LabelPageTitle_Text { get { return Get("SundaySchoolHelp_LabelPageTitle_Text"); } }
        public static string SundaySchoolHelp_ButtonSundaySchoolHelpAnnunciate_Text { get { return Get("SundaySchoolHelp_ButtonSundaySchoolHelpAnnunciate_Text"); } }
        public static string SundaySchoolHelp_ButtonSundaySchoolHelpUserManual_Text { get { return Get("SundaySchoolHelp_ButtonSundaySchoolHelpUserManual_Text"); } }
        public static string SundaySchoolHelp_ButtonAskLorleVel_Text { get { return Get("SundaySchoolHelp_ButtonAskLorleVel_Text"); } }
        public static string SundaySchoolHelp_ButtonSundaySchoolHelpClose_Text { get { return Get("SundaySchoolHelp_ButtonSundaySchoolHelpClose_Text"); } }
        public static string SundaySchoolHelp_Form_Text { get { return Get("SundaySchoolHelp_Form_Text"); } }
        public static string FacilitiesHelp_LabelBrand_Text { get { return Get("FacilitiesHelp_LabelBrand_Text"); } }
        public static string FacilitiesHelp_LabelPageTitle_Text { get { return Get("FacilitiesHelp_LabelPageTitle_Text"); } }
        public static string FacilitiesHelp_ButtonFacilitiesHelpAnnunciate_Text { get { return Get("FacilitiesHelp_ButtonFacilitiesHelpAnnunciate_Text"); } }
        public static string FacilitiesHelp_ButtonFacilitiesHelpUserManual_Text { get { return Get("FacilitiesHelp_ButtonFacilitiesHelpUserManual_Text"); } }
        public static string FacilitiesHelp_ButtonAskLorleVel_Text { get { return Get("FacilitiesHelp_ButtonAskLorleVel_Text"); } }
        public static string FacilitiesHelp_ButtonFacilitiesHelpClose_Text { get { return Get("FacilitiesHelp_ButtonFacilitiesHelpClose_Text"); } }
        public static string FacilitiesHelp_Form_Text { get { return Get("FacilitiesHelp_Form_Text"); } }
        public static string ExpensesHelp_LabelBrand_Text { get { return Get("ExpensesHelp_LabelBrand_Text"); } }
        public static string ExpensesHelp_LabelPageTitle_Text { get { return Get("ExpensesHelp_LabelPageTitle_Text"); } }
        public static string ExpensesHelp_ButtonExpensesHelpAnnunciate_Text { get { return Get("ExpensesHelp_ButtonExpensesHelpAnnunciate_Text"); } }
        public static string ExpensesHelp_ButtonExpensesHelpUserManual_Text { get { return Get("ExpensesHelp_ButtonExpensesHelpUserManual_Text"); } }
        public static string ExpensesHelp_ButtonAskLorleVel_Text { get { return Get("ExpensesHelp_ButtonAskLorleVel_Text"); } }
        public static string ExpensesHelp_ButtonExpensesHelpClose_Text { get { return Get("ExpensesHelp_ButtonExpensesHelpClose_Text"); } }
        public static string ExpensesHelp_Form_Text { get { return Get("ExpensesHelp_Form_Text"); } }
        public static string CalendarHelp_LabelBrand_Text { get { return Get("CalendarHelp_LabelBrand_Text"); } }
        public static string CalendarHelp_LabelPageTitle_Text { get { return Get("CalendarHelp_LabelPageTitle_Text"); } }
        public static string CalendarHelp_ButtonCalendarHelpAnnunciate_Text { get { return Get("CalendarHelp_ButtonCalendarHelpAnnunciate_Text"); } }
        public static string CalendarHelp_ButtonCalendarHelpUserManual_Text { get { return Get("CalendarHelp_ButtonCalendarHelpUserManual_Text"); } }
        public static string CalendarHelp_ButtonAskLorleVel_Text { get { return Get("CalendarHelp_ButtonAskLorleVel_Text"); } }
        public static string CalendarHelp_ButtonCalendarHelpClose_Text { get { return Get("CalendarHelp_ButtonCalendarHelpClose_Text"); } }
        public static string CalendarHelp_Form_Text { get { return Get("CalendarHelp_Form_Text"); } }
        /// <summary>
        /// AskLorleVel has ten keys: brand, page title, three further labels (Status, Answer and
        /// YourQuestion), the Mic, Speak, Ask and Close buttons, and Form_Text. LabelStatus_Text is
        /// a single fixed string, so any status that changes at run time cannot come from this
        /// getter alone.
        /// </summary>
        public static string AskLorleVel_LabelBrand_Text { get { return Get("AskLorleVel_LabelBrand_Text"); } }
        public static string AskLorleVel_LabelPageTitle_Text { get { return Get("AskLorleVel_LabelPageTitle_Text"); } }
        public static string AskLorleVel_LabelStatus_Text { get { return Get("AskLorleVel_LabelStatus_Text"); } }
        public static string AskLorleVel_LabelAnswer_Text { get { return Get("AskLorleVel_LabelAnswer_Text"); } }
        public static string AskLorleVel_LabelYourQuestion_Text { get { return Get("AskLorleVel_LabelYourQuestion_Text"); } }
        public static string AskLorleVel_ButtonMic_Text { get { return Get("AskLorleVel_ButtonMic_Text"); } }
        public static string AskLorleVel_ButtonSpeak_Text { get { return Get("AskLorleVel_ButtonSpeak_Text"); } }
        public static string AskLorleVel_ButtonAsk_Text { get { return Get("AskLorleVel_ButtonAsk_Text"); } }
        public static string AskLorleVel_ButtonClose_Text { get { return Get("AskLorleVel_ButtonClose_Text"); } }
        public static string AskLorleVel_Form_Text { get { return Get("AskLorleVel_Form_Text"); } }
        public static string FamilyHelp_LabelBrand_Text { get { return Get("FamilyHelp_LabelBrand_Text"); } }
        public static string FamilyHelp_LabelPageTitle_Text { get { return Get("FamilyHelp_LabelPageTitle_Text"); } }
        public static string FamilyHelp_ButtonAnnunciateHelp_Text { get { return Get("FamilyHelp_ButtonAnnunciateHelp_Text"); } }
        public static string FamilyHelp_ButtonUserManual_Text { get { return Get("FamilyHelp_ButtonUserManual_Text"); } }
        public static string FamilyHelp_ButtonAskLorleVel_Text { get { return Get("FamilyHelp_ButtonAskLorleVel_Text"); } }
        public static string FamilyHelp_ButtonCloseHelp_Text { get { return Get("FamilyHelp_ButtonCloseHelp_Text"); } }
        public static string FamilyHelp_Form_Text { get { return Get("FamilyHelp_Form_Text"); } }
        public static string NotificationsHelp_LabelBrand_Text { get { return Get("NotificationsHelp_LabelBrand_Text"); } }
        public static string NotificationsHelp_LabelPageTitle_Text { get { return Get("NotificationsHelp_LabelPageTitle_Text"); } }
        public static string NotificationsHelp_ButtonNotificationsHelpAnnunciate_Text { get { return Get("NotificationsHelp_ButtonNotificationsHelpAnnunciate_Text"); } }
        public static string NotificationsHelp_ButtonNotificationsHelpUserManual_Text { get { return Get("NotificationsHelp_ButtonNotificationsHelpUserManual_Text"); } }
        public static string NotificationsHelp_ButtonAskLorleVel_Text { get { return Get("NotificationsHelp_ButtonAskLorleVel_Text"); } }
        public static string NotificationsHelp_ButtonNotificationsHelpClose_Text { get { return Get("NotificationsHelp_ButtonNotificationsHelpClose_Text"); } }
        public static string NotificationsHelp_Form_Text { get { return Get("NotificationsHelp_Form_Text"); } }
        /// <summary>
        /// MainHelp has eleven keys. MainHelp_CardOverview_Title is the only key with a Card
        /// segment. The group also has a Licenses button and a screenshot button whose _ToolTip key
        /// comes after Form_Text, so keys are not grouped strictly by ending.
        /// </summary>
        public static string MainHelp_LabelBrand_Text { get { return Get("MainHelp_LabelBrand_Text"); } }
        public static string MainHelp_LabelPageTitle_Text { get { return Get("MainHelp_LabelPageTitle_Text"); } }
        public static string MainHelp_CardOverview_Title { get { return Get("MainHelp_CardOverview_Title"); } }
        public static string MainHelp_ButtonAskLorleVel_Text { get { return Get("MainHelp_ButtonAskLorleVel_Text"); } }
        public static string MainHelp_ButtonMainHelpAnnunciate_Text { get { return Get("MainHelp_ButtonMainHelpAnnunciate_Text"); } }
        public static string MainHelp_ButtonMainHelpUserManual_Text { get { return Get("MainHelp_ButtonMainHelpUserManual_Text"); } }
        public static string MainHelp_ButtonMainHelpLicenses_Text { get { return Get("MainHelp_ButtonMainHelpLicenses_Text"); } }
        public static string MainHelp_ButtonCaptureUserManualScreenshots_Text { get { return Get("MainHelp_ButtonCaptureUserManualScreenshots_Text"); } }
        public static string MainHelp_ButtonMainHelpClose_Text { get { return Get("MainHelp_ButtonMainHelpClose_Text"); } }
        public static string MainHelp_Form_Text { get { return Get("MainHelp_Form_Text"); } }
        public static string MainHelp_ButtonCaptureUserManualScreenshots_ToolTip { get { return Get("MainHelp_ButtonCaptureUserManualScreenshots_ToolTip"); } }
        /// <summary>
        /// PdfViewer has five keys, with ButtonOpenExternal in place of the help buttons. These
        /// keys are separate from the LorleVelPdfView keys below, so matching wording must be
        /// entered under each prefix.
        /// </summary>
        public static string PdfViewer_LabelBrand_Text { get { return Get("PdfViewer_LabelBrand_Text"); } }
        public static string PdfViewer_LabelPageTitle_Text { get { return Get("PdfViewer_LabelPageTitle_Text"); } }
        public static string PdfViewer_ButtonOpenExternal_Text { get { return Get("PdfViewer_ButtonOpenExternal_Text"); } }
        public static string PdfViewer_ButtonClose_Text { get { return Get("PdfViewer_ButtonClose_Text"); } }
        public static string PdfViewer_Form_Text { get { return Get("PdfViewer_Form_Text"); } }
        public static string OfferingHelp_LabelBrand_Text { get { return Get("OfferingHelp_LabelBrand_Text"); } }
        public static string OfferingHelp_LabelPageTitle_Text { get { return Get("OfferingHelp_LabelPageTitle_Text"); } }
        public static string OfferingHelp_ButtonOfferingHelpAnnunciate_Text { get { return Get("OfferingHelp_ButtonOfferingHelpAnnunciate_Text"); } }
        public static string OfferingHelp_ButtonOfferingHelpUserManual_Text { get { return Get("OfferingHelp_ButtonOfferingHelpUserManual_Text"); } }
        public static string OfferingHelp_ButtonAskLorleVel_Text { get { return Get("OfferingHelp_ButtonAskLorleVel_Text"); } }
        public static string OfferingHelp_ButtonOfferingHelpClose_Text { get { return Get("OfferingHelp_ButtonOfferingHelpClose_Text"); } }
        public static string OfferingHelp_Form_Text { get { return Get("OfferingHelp_Form_Text"); } }
        public static string PeopleHelp_LabelBrand_Text { get { return Get("PeopleHelp_LabelBrand_Text"); } }
        public static string PeopleHelp_LabelPageTitle_Text { get { return Get("PeopleHelp_LabelPageTitle_Text"); } }
        public static string PeopleHelp_ButtonAnnunciateHelp_Text { get { return Get("PeopleHelp_ButtonAnnunciateHelp_Text"); } }
        public static string PeopleHelp_ButtonUserManual_Text { get { return Get("PeopleHelp_ButtonUserManual_Text"); } }
        public static string PeopleHelp_ButtonAskLorleVel_Text { get { return Get("PeopleHelp_ButtonAskLorleVel_Text"); } }
        public static string PeopleHelp_ButtonCloseHelp_Text { get { return Get("PeopleHelp_ButtonCloseHelp_Text"); } }
        public static string PeopleHelp_Form_Text { get { return Get("PeopleHelp_Form_Text"); } }
        /// <summary>
        /// LorleVelPdfView has fourteen keys and no _Form_Text key. They cover First, Previous,
        /// Next and Last buttons, a page label, ZoomOut, ZoomIn, FitPage and FitWidth, a go-to
        /// label, text box and button, and a contents button and title.
        /// </summary>
        public static string LorleVelPdfView_ButtonFirst_Text { get { return Get("LorleVelPdfView_ButtonFirst_Text"); } }
        public static string LorleVelPdfView_ButtonPrevious_Text { get { return Get("LorleVelPdfView_ButtonPrevious_Text"); } }
        public static string LorleVelPdfView_ButtonNext_Text { get { return Get("LorleVelPdfView_ButtonNext_Text"); } }
        public static string LorleVelPdfView_ButtonLast_Text { get { return Get("LorleVelPdfView_ButtonLast_Text"); } }
        /// <summary>
        /// The getter takes no page number and returns one fixed string, so the current page or
        /// page count has to be added by the caller.
        /// </summary>
        public static string LorleVelPdfView_LabelPage_Text { get { return Get("LorleVelPdfView_LabelPage_Text"); } }
        public static string LorleVelPdfView_ButtonZoomOut_Text { get { return Get("LorleVelPdfView_ButtonZoomOut_Text"); } }
        public static string LorleVelPdfView_ButtonZoomIn_Text { get { return Get("LorleVelPdfView_ButtonZoomIn_Text"); } }
        public static string LorleVelPdfView_ButtonFitPage_Text { get { return Get("LorleVelPdfView_ButtonFitPage_Text"); } }
        public static string LorleVelPdfView_ButtonFitWidth_Text { get { return Get("LorleVelPdfView_ButtonFitWidth_Text"); } }
        public static string LorleVelPdfView_LabelGoTo_Text { get { return Get("LorleVelPdfView_LabelGoTo_Text"); } }
        /// <summary>
        /// This is one of only two _AccessibleName keys; the other is
        /// Main_ButtonReloadForm_AccessibleName at the top of the list.
        /// </summary>
        public static string LorleVelPdfView_TextBoxPage_AccessibleName { get { return Get("LorleVelPdfView_TextBoxPage_AccessibleName"); } }
        public static string LorleVelPdfView_ButtonGo_Text { get { return Get("LorleVelPdfView_ButtonGo_Text"); } }
        public static string LorleVelPdfView_ButtonContents_Text { get { return Get("LorleVelPdfView_ButtonContents_Text"); } }
        /// <summary>
        /// A new string needs both a property whose literal equals its name and a matching resource
        /// entry. Without the entry the property still compiles and returns its own name at run
        /// time.
        /// </summary>
        public static string LorleVelPdfView_LabelContentsTitle_Text { get { return Get("LorleVelPdfView_LabelContentsTitle_Text"); } }
    }
}
