/*
 * Gives the rest of the program named access to text entries: each read-only static property
 * passes a key literal to the shared Get method and returns whatever Get gives back. Every key
 * literal is spelled exactly like the property that wraps it, so a search for the name finds both
 * the accessor and its key. The properties are expression-bodied, so nothing is cached here and
 * the file keeps no state: each read calls Get again. Entries sit in blocks by prefix: Template_,
 * ChooseDatabase_, ImportReplace_, Capture_, DemoChurch_, Announcements_, Gen_Pdf_, Gen_Ppt_,
 * Gen_Email_, Gen_Label_, Gen_Calendar_ and Gen_Voice_.
 */
namespace PrineZo;

public static partial class Strings
{
    /// <summary>
    /// The property name and the literal must change together. Renaming only the property leaves it
    /// reading the old key. Editing only the literal makes the property fetch a different entry
    /// than its name says.
    /// </summary>
    public static string Template_LabelRequestedBy_Text => Get("Template_LabelRequestedBy_Text");
    public static string Template_LabelReason_Text => Get("Template_LabelReason_Text");
    public static string Template_LabelComments_Text => Get("Template_LabelComments_Text");
    public static string Template_LabelRequestedDate_Text => Get("Template_LabelRequestedDate_Text");
    public static string Template_CheckBoxCompleted_Text => Get("Template_CheckBoxCompleted_Text");
    /// <summary>
    /// Because these are properties and not const fields, none of them can be used where C# needs a
    /// compile-time constant, such as an attribute argument, a switch case label or a default
    /// parameter value.
    /// </summary>
    public static string ChooseDatabase_LabelBody_Text => Get("ChooseDatabase_LabelBody_Text");
    public static string ChooseDatabase_HelpTitle => Get("ChooseDatabase_HelpTitle");
    /// <summary>
    /// Being members of a static partial class, a property declared here with the same name as one
    /// in another part of Strings fails to compile. Two properties with different names but the
    /// same literal would both return the same entry.
    /// </summary>
    public static string ImportReplace_BackupSaved => Get("ImportReplace_BackupSaved");
    public static string ImportReplace_NotBackup => Get("ImportReplace_NotBackup");
    /// <summary>
    /// The Capture_ block runs down to Capture_DemoConnectionWrong. Each entry follows the same
    /// one-line pattern, so a new key is added as one more line of the same form.
    /// </summary>
    public static string Capture_DemoWarning => Get("Capture_DemoWarning");
    public static string Capture_DemoTitle => Get("Capture_DemoTitle");
    public static string Capture_UseDemoChurch => Get("Capture_UseDemoChurch");
    public static string Capture_UseMyChurch => Get("Capture_UseMyChurch");
    public static string Capture_DemoResultTitle => Get("Capture_DemoResultTitle");
    public static string Capture_MakeGraceActive => Get("Capture_MakeGraceActive");
    public static string Capture_CaptureStayed => Get("Capture_CaptureStayed");
    public static string Capture_OnDemoBanner => Get("Capture_OnDemoBanner");
    public static string Capture_DemoNoSignInNote => Get("Capture_DemoNoSignInNote");
    public static string Capture_DemoLoginSteps => Get("Capture_DemoLoginSteps");
    public static string Capture_DemoSigningIn => Get("Capture_DemoSigningIn");
    public static string Capture_DemoSignInContinue => Get("Capture_DemoSignInContinue");
    public static string Capture_DemoSwitchFailed => Get("Capture_DemoSwitchFailed");
    public static string Capture_DemoSignInFailed => Get("Capture_DemoSignInFailed");
    public static string Capture_DemoConnectionWrong => Get("Capture_DemoConnectionWrong");
    /// <summary>
    /// DemoChurch_ entries, kept as a separate block with their own prefix from the Capture_
    /// entries above even though both names mention the demo.
    /// </summary>
    public static string DemoChurch_MysqlCreateFailed => Get("DemoChurch_MysqlCreateFailed");
    public static string DemoChurch_NotSaved => Get("DemoChurch_NotSaved");
    public static string DemoChurch_NotDemo => Get("DemoChurch_NotDemo");
    public static string DemoChurch_OpenDatabaseWrong => Get("DemoChurch_OpenDatabaseWrong");
    public static string DemoChurch_MysqlOpenedOther => Get("DemoChurch_MysqlOpenedOther");
    public static string DemoChurch_RowsNotFinished => Get("DemoChurch_RowsNotFinished");
    public static string DemoChurch_Ready => Get("DemoChurch_Ready");
    public static string DemoChurch_ReadyProfileFailed => Get("DemoChurch_ReadyProfileFailed");
    public static string DemoChurch_IdentityNotWritten => Get("DemoChurch_IdentityNotWritten");
    public static string DemoChurch_NoLogin => Get("DemoChurch_NoLogin");
    public static string DemoChurch_OnlyThisPc => Get("DemoChurch_OnlyThisPc");
    public static string DemoChurch_NoConnection => Get("DemoChurch_NoConnection");
    public static string DemoChurch_WrongConnection => Get("DemoChurch_WrongConnection");
    /// <summary>
    /// The key-fetch block has one entry for each outcome the names spell out: the 401, 403 and 404
    /// statuses, a refused status, blank site, blank login, unreachable, save failed, empty and
    /// saved. A caller that tells a new case apart needs a new property here, because none of these
    /// is built from a number at run time.
    /// </summary>
    public static string Announcements_KeyFetchFailed => Get("Announcements_KeyFetchFailed");
    public static string Announcements_KeyStatus401 => Get("Announcements_KeyStatus401");
    public static string Announcements_KeyStatus403 => Get("Announcements_KeyStatus403");
    public static string Announcements_KeyStatus404 => Get("Announcements_KeyStatus404");
    public static string Announcements_KeyStatusRefused => Get("Announcements_KeyStatusRefused");
    public static string Announcements_KeyFetchBlankSite => Get("Announcements_KeyFetchBlankSite");
    public static string Announcements_KeyFetchBlankLogin => Get("Announcements_KeyFetchBlankLogin");
    public static string Announcements_KeyFetchUnreachable => Get("Announcements_KeyFetchUnreachable");
    public static string Announcements_KeyFetchSaveFailed => Get("Announcements_KeyFetchSaveFailed");
    public static string Announcements_KeyFetchEmpty => Get("Announcements_KeyFetchEmpty");
    public static string Announcements_KeyFetchSaved => Get("Announcements_KeyFetchSaved");
    /// <summary>
    /// These two keys keep the full ChurchProfileEditor_ prefix in both the property and the
    /// literal, even though they sit next to the Announcements_ entries.
    /// </summary>
    public static string ChurchProfileEditor_ButtonGetAnnouncementsKey_Text => Get("ChurchProfileEditor_ButtonGetAnnouncementsKey_Text");
    public static string ChurchProfileEditor_AnnouncementsKeySaved => Get("ChurchProfileEditor_AnnouncementsKeySaved");
    /// <summary>
    /// The Gen_Pdf_ block is the largest in the file. Each property still reaches Get on every
    /// read, so code that reads the same heading many times in a loop calls Get once per read
    /// unless it keeps the value in a local.
    /// </summary>
    public static string Gen_Pdf_Page => Get("Gen_Pdf_Page");
    public static string Gen_Pdf_Of => Get("Gen_Pdf_Of");
    public static string Gen_Pdf_None => Get("Gen_Pdf_None");
    public static string Gen_Pdf_NoneSentence => Get("Gen_Pdf_NoneSentence");
    public static string Gen_Pdf_Printed => Get("Gen_Pdf_Printed");
    public static string Gen_Pdf_Name => Get("Gen_Pdf_Name");
    public static string Gen_Pdf_Age => Get("Gen_Pdf_Age");
    public static string Gen_Pdf_Phone => Get("Gen_Pdf_Phone");
    public static string Gen_Pdf_Email => Get("Gen_Pdf_Email");
    public static string Gen_Pdf_Date => Get("Gen_Pdf_Date");
    public static string Gen_Pdf_Fund => Get("Gen_Pdf_Fund");
    public static string Gen_Pdf_Amount => Get("Gen_Pdf_Amount");
    public static string Gen_Pdf_Type => Get("Gen_Pdf_Type");
    public static string Gen_Pdf_Class => Get("Gen_Pdf_Class");
    public static string Gen_Pdf_Family => Get("Gen_Pdf_Family");
    public static string Gen_Pdf_Present => Get("Gen_Pdf_Present");
    public static string Gen_Pdf_Absent => Get("Gen_Pdf_Absent");
    public static string Gen_Pdf_Sessions => Get("Gen_Pdf_Sessions");
    public static string Gen_Pdf_Percent => Get("Gen_Pdf_Percent");
    public static string Gen_Pdf_Note => Get("Gen_Pdf_Note");
    public static string Gen_Pdf_Account => Get("Gen_Pdf_Account");
    public static string Gen_Pdf_Total => Get("Gen_Pdf_Total");
    public static string Gen_Pdf_Checks => Get("Gen_Pdf_Checks");
    public static string Gen_Pdf_CheckNumber => Get("Gen_Pdf_CheckNumber");
    public static string Gen_Pdf_NamedCash => Get("Gen_Pdf_NamedCash");
    public static string Gen_Pdf_LooseCash => Get("Gen_Pdf_LooseCash");
    public static string Gen_Pdf_Cash => Get("Gen_Pdf_Cash");
    public static string Gen_Pdf_Online => Get("Gen_Pdf_Online");
    public static string Gen_Pdf_Check => Get("Gen_Pdf_Check");
    public static string Gen_Pdf_CheckWord => Get("Gen_Pdf_CheckWord");
    public static string Gen_Pdf_HeadCount => Get("Gen_Pdf_HeadCount");
    public static string Gen_Pdf_FileName => Get("Gen_Pdf_FileName");
    public static string Gen_Pdf_Payee => Get("Gen_Pdf_Payee");
    public static string Gen_Pdf_ExpenseDate => Get("Gen_Pdf_ExpenseDate");
    public static string Gen_Pdf_Status => Get("Gen_Pdf_Status");
    public static string Gen_Pdf_ExpenseTitle => Get("Gen_Pdf_ExpenseTitle");
    public static string Gen_Pdf_Purpose => Get("Gen_Pdf_Purpose");
    public static string Gen_Pdf_AccountLines => Get("Gen_Pdf_AccountLines");
    public static string Gen_Pdf_Receipts => Get("Gen_Pdf_Receipts");
    public static string Gen_Pdf_Submitted => Get("Gen_Pdf_Submitted");
    public static string Gen_Pdf_StatusApproved => Get("Gen_Pdf_StatusApproved");
    public static string Gen_Pdf_StatusSentBack => Get("Gen_Pdf_StatusSentBack");
    public static string Gen_Pdf_StatusRequested => Get("Gen_Pdf_StatusRequested");
    /// <summary>
    /// These entries keep Tithely as it appears in the name Gen_Pdf_TithelyAmount, in both the
    /// property and its key.
    /// </summary>
    public static string Gen_Pdf_Offering => Get("Gen_Pdf_Offering");
    public static string Gen_Pdf_Gifts => Get("Gen_Pdf_Gifts");
    public static string Gen_Pdf_Totals => Get("Gen_Pdf_Totals");
    public static string Gen_Pdf_ChecksAmount => Get("Gen_Pdf_ChecksAmount");
    public static string Gen_Pdf_CashAmount => Get("Gen_Pdf_CashAmount");
    public static string Gen_Pdf_TithelyAmount => Get("Gen_Pdf_TithelyAmount");
    public static string Gen_Pdf_GrandTotal => Get("Gen_Pdf_GrandTotal");
    public static string Gen_Pdf_ByFund => Get("Gen_Pdf_ByFund");
    public static string Gen_Pdf_BulletinPrayers => Get("Gen_Pdf_BulletinPrayers");
    public static string Gen_Pdf_BulletinMore => Get("Gen_Pdf_BulletinMore");
    public static string Gen_Pdf_BulletinSermon => Get("Gen_Pdf_BulletinSermon");
    public static string Gen_Pdf_BulletinPastor => Get("Gen_Pdf_BulletinPastor");
    public static string Gen_Pdf_BulletinWeek => Get("Gen_Pdf_BulletinWeek");
    /// <summary>
    /// Entries whose names start with Gen_Pdf_Ss form their own run inside the PDF block. Lookups
    /// that rely on the Gen_Pdf_ prefix still match them, because the Ss part comes after that
    /// prefix.
    /// </summary>
    public static string Gen_Pdf_SsRoster => Get("Gen_Pdf_SsRoster");
    public static string Gen_Pdf_SsRoll => Get("Gen_Pdf_SsRoll");
    public static string Gen_Pdf_SsAttendance => Get("Gen_Pdf_SsAttendance");
    public static string Gen_Pdf_SsAbsentees => Get("Gen_Pdf_SsAbsentees");
    public static string Gen_Pdf_SsNotEnrolled => Get("Gen_Pdf_SsNotEnrolled");
    public static string Gen_Pdf_Teachers => Get("Gen_Pdf_Teachers");
    public static string Gen_Pdf_Teacher => Get("Gen_Pdf_Teacher");
    public static string Gen_Pdf_Members => Get("Gen_Pdf_Members");
    public static string Gen_Pdf_People => Get("Gen_Pdf_People");
    public static string Gen_Pdf_NoTeachers => Get("Gen_Pdf_NoTeachers");
    public static string Gen_Pdf_NoMembers => Get("Gen_Pdf_NoMembers");
    public static string Gen_Pdf_NoAttendance => Get("Gen_Pdf_NoAttendance");
    public static string Gen_Pdf_NoSessions => Get("Gen_Pdf_NoSessions");
    public static string Gen_Pdf_NoAbsentees => Get("Gen_Pdf_NoAbsentees");
    public static string Gen_Pdf_EveryoneEnrolled => Get("Gen_Pdf_EveryoneEnrolled");
    public static string Gen_Pdf_BlankRoll => Get("Gen_Pdf_BlankRoll");
    public static string Gen_Pdf_FilledRoll => Get("Gen_Pdf_FilledRoll");
    public static string Gen_Pdf_AbsenceRule => Get("Gen_Pdf_AbsenceRule");
    public static string Gen_Pdf_OfCount => Get("Gen_Pdf_OfCount");
    public static string Gen_Pdf_GivingAck => Get("Gen_Pdf_GivingAck");
    public static string Gen_Pdf_GivingNone => Get("Gen_Pdf_GivingNone");
    public static string Gen_Pdf_UnassignedTitle => Get("Gen_Pdf_UnassignedTitle");
    public static string Gen_Pdf_UnassignedBody => Get("Gen_Pdf_UnassignedBody");
    public static string Gen_Pdf_GiftsTotal => Get("Gen_Pdf_GiftsTotal");
    public static string Gen_Pdf_GivingYear => Get("Gen_Pdf_GivingYear");
    public static string Gen_Pdf_GivingLines => Get("Gen_Pdf_GivingLines");
    public static string Gen_Pdf_FundTotals => Get("Gen_Pdf_FundTotals");
    public static string Gen_Pdf_EnvelopeScans => Get("Gen_Pdf_EnvelopeScans");
    public static string Gen_Pdf_EnvelopeBody => Get("Gen_Pdf_EnvelopeBody");
    public static string Gen_Pdf_TotalGiven => Get("Gen_Pdf_TotalGiven");
    public static string Gen_Pdf_TotalGivenIn => Get("Gen_Pdf_TotalGivenIn");
    public static string Gen_Pdf_NoUnassigned => Get("Gen_Pdf_NoUnassigned");
    public static string Gen_Pdf_PrayerTitle => Get("Gen_Pdf_PrayerTitle");
    public static string Gen_Pdf_PrayerNone => Get("Gen_Pdf_PrayerNone");
    public static string Gen_Pdf_PrayerFile => Get("Gen_Pdf_PrayerFile");
    /// <summary>
    /// The Gen_Ppt_ block holds both slide text and file-name entries. Gen_Ppt_AnnouncementsFile
    /// and Gen_Ppt_AnnouncementsFileN are separate keys, each with its own lookup.
    /// </summary>
    public static string Gen_Ppt_PrayerTitle => Get("Gen_Ppt_PrayerTitle");
    public static string Gen_Ppt_PrayerPage => Get("Gen_Ppt_PrayerPage");
    public static string Gen_Ppt_PrayerFile => Get("Gen_Ppt_PrayerFile");
    public static string Gen_Ppt_SermonFile => Get("Gen_Ppt_SermonFile");
    public static string Gen_Ppt_AnnouncementsFile => Get("Gen_Ppt_AnnouncementsFile");
    public static string Gen_Ppt_AnnouncementsFileN => Get("Gen_Ppt_AnnouncementsFileN");
    public static string Gen_Ppt_Announcement => Get("Gen_Ppt_Announcement");
    public static string Gen_Ppt_Attendance => Get("Gen_Ppt_Attendance");
    public static string Gen_Ppt_Viewers => Get("Gen_Ppt_Viewers");
    public static string Gen_Ppt_DeaconMonth => Get("Gen_Ppt_DeaconMonth");
    public static string Gen_Ppt_DeaconNamed => Get("Gen_Ppt_DeaconNamed");
    public static string Gen_Ppt_NextDeacons => Get("Gen_Ppt_NextDeacons");
    public static string Gen_Ppt_NextPrayer => Get("Gen_Ppt_NextPrayer");
    public static string Gen_Ppt_Nursery => Get("Gen_Ppt_Nursery");
    /// <summary>
    /// Facility entries come in pairs: each subject-style key, such as Gen_Email_FacilityNew, has a
    /// matching key with a Body suffix further down. Adding a new case needs both.
    /// </summary>
    public static string Gen_Email_FacilityAgain => Get("Gen_Email_FacilityAgain");
    public static string Gen_Email_FacilityUpdated => Get("Gen_Email_FacilityUpdated");
    public static string Gen_Email_FacilityNew => Get("Gen_Email_FacilityNew");
    public static string Gen_Email_FacilityApproved => Get("Gen_Email_FacilityApproved");
    public static string Gen_Email_FacilityRejected => Get("Gen_Email_FacilityRejected");
    public static string Gen_Email_FacilityCancelled => Get("Gen_Email_FacilityCancelled");
    public static string Gen_Email_FacilityAgainBody => Get("Gen_Email_FacilityAgainBody");
    public static string Gen_Email_FacilityUpdatedBody => Get("Gen_Email_FacilityUpdatedBody");
    public static string Gen_Email_FacilityNewBody => Get("Gen_Email_FacilityNewBody");
    public static string Gen_Email_FacilityApprovedBody => Get("Gen_Email_FacilityApprovedBody");
    public static string Gen_Email_FacilityRejectedBody => Get("Gen_Email_FacilityRejectedBody");
    public static string Gen_Email_FacilityCancelledBody => Get("Gen_Email_FacilityCancelledBody");
    public static string Gen_Email_FacilityTitle => Get("Gen_Email_FacilityTitle");
    public static string Gen_Email_FacilityWhen => Get("Gen_Email_FacilityWhen");
    public static string Gen_Email_FacilityWhere => Get("Gen_Email_FacilityWhere");
    public static string Gen_Email_FacilityContact => Get("Gen_Email_FacilityContact");
    public static string Gen_Email_FacilityPurpose => Get("Gen_Email_FacilityPurpose");
    public static string Gen_Email_FacilityReason => Get("Gen_Email_FacilityReason");
    public static string Gen_Email_FacilityCalendar => Get("Gen_Email_FacilityCalendar");
    public static string Gen_Email_FacilityId => Get("Gen_Email_FacilityId");
    public static string Gen_Email_NotSpecified => Get("Gen_Email_NotSpecified");
    public static string Gen_Email_ManualSubject => Get("Gen_Email_ManualSubject");
    public static string Gen_Email_ManualAttached => Get("Gen_Email_ManualAttached");
    public static string Gen_Email_ManualDownload => Get("Gen_Email_ManualDownload");
    /// <summary>
    /// This key uses the Brevo_ prefix, not Gen_Email_, although it sits among the manual-email
    /// entries. Code that gathers keys by the Gen_Email_ prefix would not include it.
    /// </summary>
    public static string Brevo_PdfTooLarge => Get("Brevo_PdfTooLarge");
    public static string Gen_Email_ManualProduct => Get("Gen_Email_ManualProduct");
    public static string Gen_Email_ManualSales => Get("Gen_Email_ManualSales");
    public static string Gen_Email_ManualFrom => Get("Gen_Email_ManualFrom");
    public static string Gen_Email_ManualSent => Get("Gen_Email_ManualSent");
    /// <summary>
    /// The Gen_Email_Error entries are independent lookups, each with its own key, so a caller can
    /// use any subset of them.
    /// </summary>
    public static string Gen_Email_ErrorSubject => Get("Gen_Email_ErrorSubject");
    public static string Gen_Email_ErrorSubjectDetail => Get("Gen_Email_ErrorSubjectDetail");
    public static string Gen_Email_ErrorReport => Get("Gen_Email_ErrorReport");
    public static string Gen_Email_ErrorChurch => Get("Gen_Email_ErrorChurch");
    public static string Gen_Email_ErrorMachine => Get("Gen_Email_ErrorMachine");
    public static string Gen_Email_ErrorUser => Get("Gen_Email_ErrorUser");
    public static string Gen_Email_ErrorVersion => Get("Gen_Email_ErrorVersion");
    public static string Gen_Email_ErrorScreen => Get("Gen_Email_ErrorScreen");
    public static string Gen_Email_ErrorWhen => Get("Gen_Email_ErrorWhen");
    public static string Gen_Email_ErrorLogged => Get("Gen_Email_ErrorLogged");
    public static string Gen_Email_ErrorException => Get("Gen_Email_ErrorException");
    public static string Gen_Email_ErrorNoException => Get("Gen_Email_ErrorNoException");
    public static string Gen_Email_ErrorInner => Get("Gen_Email_ErrorInner");
    /// <summary>
    /// Gen_Email_GivingChurch and Gen_Email_GivingTheChurch are two distinct keys with two distinct
    /// lookups, not one key reached through two names.
    /// </summary>
    public static string Gen_Email_GivingSubject => Get("Gen_Email_GivingSubject");
    public static string Gen_Email_GivingChurch => Get("Gen_Email_GivingChurch");
    public static string Gen_Email_GivingTheChurch => Get("Gen_Email_GivingTheChurch");
    public static string Gen_Email_GivingFriend => Get("Gen_Email_GivingFriend");
    public static string Gen_Email_GivingDear => Get("Gen_Email_GivingDear");
    public static string Gen_Email_GivingAttached => Get("Gen_Email_GivingAttached");
    public static string Gen_Email_DirectorySubject => Get("Gen_Email_DirectorySubject");
    public static string Gen_Email_DirectoryBody => Get("Gen_Email_DirectoryBody");
    public static string Gen_Email_DirectoryGenerated => Get("Gen_Email_DirectoryGenerated");
    public static string Gen_Email_DirectoryCount => Get("Gen_Email_DirectoryCount");
    public static string Gen_Email_DirectoryOptIn => Get("Gen_Email_DirectoryOptIn");
    public static string Gen_Email_DirectoryRecipient => Get("Gen_Email_DirectoryRecipient");
    public static string Gen_Email_CalendarAttached => Get("Gen_Email_CalendarAttached");
    public static string Gen_Email_TrialReadOnly => Get("Gen_Email_TrialReadOnly");
    public static string Gen_Email_TrialReminder => Get("Gen_Email_TrialReminder");
    public static string Gen_Email_TrialReadOnlyBody => Get("Gen_Email_TrialReadOnlyBody");
    public static string Gen_Email_TrialReminderBody => Get("Gen_Email_TrialReminderBody");
    public static string Gen_Email_TrialNoFile => Get("Gen_Email_TrialNoFile");
    /// <summary>
    /// Gen_Label_ entries, kept apart by prefix from the Template_ entries at the top, whose names
    /// also contain Label.
    /// </summary>
    public static string Gen_Label_Test => Get("Gen_Label_Test");
    public static string Gen_Label_Printer => Get("Gen_Label_Printer");
    public static string Gen_Label_Date => Get("Gen_Label_Date");
    public static string Gen_Label_Visitor => Get("Gen_Label_Visitor");
    public static string Gen_Label_Child => Get("Gen_Label_Child");
    public static string Gen_Label_Pickup => Get("Gen_Label_Pickup");
    public static string Gen_Label_Match => Get("Gen_Label_Match");
    public static string Gen_Label_Authorized => Get("Gen_Label_Authorized");
    public static string Gen_Label_PickUpBy => Get("Gen_Label_PickUpBy");
    public static string Gen_Label_VisitorName => Get("Gen_Label_VisitorName");
    public static string Gen_Label_Family => Get("Gen_Label_Family");
    /// <summary>
    /// Gen_Calendar_ entries; Gen_Calendar_File is a separate key from Gen_Ppt_PrayerFile and
    /// Gen_Pdf_FileName, so each kind of output reads its own entry.
    /// </summary>
    public static string Gen_Calendar_Header => Get("Gen_Calendar_Header");
    public static string Gen_Calendar_File => Get("Gen_Calendar_File");
    public static string Gen_Calendar_Birthday => Get("Gen_Calendar_Birthday");
    public static string Gen_Calendar_Anniversary => Get("Gen_Calendar_Anniversary");
    /// <summary>
    /// The Gen_Voice_ block runs to the end of the class. Most of its names pair Opening with a
    /// screen or area, and each of those is a separate key.
    /// </summary>
    public static string Gen_Voice_LiveOpen => Get("Gen_Voice_LiveOpen");
    public static string Gen_Voice_ObsOpening => Get("Gen_Voice_ObsOpening");
    public static string Gen_Voice_ObsReady => Get("Gen_Voice_ObsReady");
    public static string Gen_Voice_OpenLpOpening => Get("Gen_Voice_OpenLpOpening");
    public static string Gen_Voice_OpenLpReady => Get("Gen_Voice_OpenLpReady");
    public static string Gen_Voice_PptOpening => Get("Gen_Voice_PptOpening");
    public static string Gen_Voice_ObsAfterPpt => Get("Gen_Voice_ObsAfterPpt");
    public static string Gen_Voice_StreamStart => Get("Gen_Voice_StreamStart");
    public static string Gen_Voice_StreamStop => Get("Gen_Voice_StreamStop");
    public static string Gen_Voice_StreamSite => Get("Gen_Voice_StreamSite");
    public static string Gen_Voice_OpeningContact => Get("Gen_Voice_OpeningContact");
    public static string Gen_Voice_OpeningPrayer => Get("Gen_Voice_OpeningPrayer");
    public static string Gen_Voice_OpeningCalendar => Get("Gen_Voice_OpeningCalendar");
    public static string Gen_Voice_OpeningSermon => Get("Gen_Voice_OpeningSermon");
    public static string Gen_Voice_OpeningAnnouncements => Get("Gen_Voice_OpeningAnnouncements");
    public static string Gen_Voice_OpeningFacilities => Get("Gen_Voice_OpeningFacilities");
    public static string Gen_Voice_OpeningPeople => Get("Gen_Voice_OpeningPeople");
    public static string Gen_Voice_OpeningNotifications => Get("Gen_Voice_OpeningNotifications");
    public static string Gen_Voice_OpeningWebsite => Get("Gen_Voice_OpeningWebsite");
    public static string Gen_Voice_OpeningSundaySchool => Get("Gen_Voice_OpeningSundaySchool");
    public static string Gen_Voice_OpeningLive => Get("Gen_Voice_OpeningLive");
    public static string Gen_Voice_OpeningSettings => Get("Gen_Voice_OpeningSettings");
    public static string Gen_Voice_Reloaded => Get("Gen_Voice_Reloaded");
    public static string Gen_Voice_AboutMinistry => Get("Gen_Voice_AboutMinistry");
    public static string Gen_Voice_AboutApp => Get("Gen_Voice_AboutApp");
    /// <summary>
    /// Gen_Voice_LoggedOut, Gen_Voice_LoginOk and Gen_Voice_LoginFailed are separate keys, so a
    /// caller reporting a sign-in result picks one of the three entries.
    /// </summary>
    public static string Gen_Voice_LoggedOut => Get("Gen_Voice_LoggedOut");
    public static string Gen_Voice_LoginOk => Get("Gen_Voice_LoginOk");
    public static string Gen_Voice_LoginFailed => Get("Gen_Voice_LoginFailed");
    /// <summary>
    /// The last three Opening entries sit after the login entries, not with the other Opening
    /// entries above. Their keys follow the same rule of matching the property name, so the order
    /// of lines has no effect on lookups.
    /// </summary>
    public static string Gen_Voice_OpeningUsers => Get("Gen_Voice_OpeningUsers");
    public static string Gen_Voice_OpeningDirectory => Get("Gen_Voice_OpeningDirectory");
    public static string Gen_Voice_OpeningOffering => Get("Gen_Voice_OpeningOffering");
}
