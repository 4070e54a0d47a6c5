/*
 * Gives the rest of the program named, read-only access to text: every static property here is a
 * getter that passes one fixed key string to Get and returns whatever Get produces. No property
 * stores a value, so each read reaches Get anew, and any change in what Get returns for a key
 * shows up at the next read. Within this file each key string is spelled exactly like the property
 * that passes it, and the keys fall into groups by prefix. Callers need no setup or call order
 * from these properties; whatever Get needs before its first call applies to all of them alike.
 */
namespace PrineZo
{
    /// <summary>
    /// All user-facing text.
    /// </summary>
    public static partial class Strings
    {
        /// <summary>
        /// Expression-bodied, so this is a get-only property whose body runs on every access. A
        /// caller that keeps the returned string keeps a snapshot, while a caller that reads
        /// Strings.TeamSetup_Person_Text again gets Get's current answer for
        /// "TeamSetup_Person_Text". Reading it twice calls Get twice. The TeamSetup properties use
        /// the Area_Item_Text shape, which several later groups share.
        /// </summary>
        public static string TeamSetup_Person_Text => Get("TeamSetup_Person_Text");
        /// <summary>
        /// The key is a separate literal from the property name. Renaming TeamSetup_Post_Text with
        /// a refactoring tool changes only the identifier, and Get still receives
        /// "TeamSetup_Post_Text" unless the literal is edited as well. Keeping the two spelled
        /// alike, as every entry here does, lets a search for either spelling find both.
        /// </summary>
        public static string TeamSetup_Post_Text => Get("TeamSetup_Post_Text");
        public static string TeamSetup_AddAssignment_Text => Get("TeamSetup_AddAssignment_Text");
        public static string TeamSetup_AddMember_Text => Get("TeamSetup_AddMember_Text");
        public static string TeamSetup_Remove_Text => Get("TeamSetup_Remove_Text");
        public static string TeamSetup_AddTeam_Text => Get("TeamSetup_AddTeam_Text");
        public static string TeamSetup_Save_Text => Get("TeamSetup_Save_Text");
        public static string TeamSetup_NewName_Text => Get("TeamSetup_NewName_Text");
        public static string TeamSetup_Saved_Text => Get("TeamSetup_Saved_Text");
        /// <summary>
        /// No property checks its key or its result. If Get gives back null or an empty string for
        /// a key, that value goes straight to the caller unchanged, so any fallback has to come
        /// from Get or from the calling code.
        /// </summary>
        public static string TeamSetup_NameRequired_Text => Get("TeamSetup_NameRequired_Text");
        public static string TeamSetup_PersonRequired_Text => Get("TeamSetup_PersonRequired_Text");
        public static string TeamSetup_RemoveConfirm_Text => Get("TeamSetup_RemoveConfirm_Text");
        public static string TeamSetup_Database_Text => Get("TeamSetup_Database_Text");
        public static string TeamSetup_None_Text => Get("TeamSetup_None_Text");
        /// <summary>
        /// Only one key here uses the TeamNotify prefix. Adding another means adding a property of
        /// the same one-line shape. Get receives whatever literal is written, typos included,
        /// because nothing at compile time links the literal to any other spelling.
        /// </summary>
        public static string TeamNotify_GroupPrefix_Text => Get("TeamNotify_GroupPrefix_Text");
        /// <summary>
        /// The TeamMessage group starts here. The properties are independent of one another and
        /// share no state, so they can be reordered or regrouped within the class without changing
        /// what any of them returns.
        /// </summary>
        public static string TeamMessage_Button_Text => Get("TeamMessage_Button_Text");
        public static string TeamMessage_Form_Text => Get("TeamMessage_Form_Text");
        public static string TeamMessage_Email_Text => Get("TeamMessage_Email_Text");
        public static string TeamMessage_Text_Text => Get("TeamMessage_Text_Text");
        public static string TeamMessage_Call_Text => Get("TeamMessage_Call_Text");
        public static string TeamMessage_Message_Text => Get("TeamMessage_Message_Text");
        public static string TeamMessage_Send_Text => Get("TeamMessage_Send_Text");
        public static string TeamMessage_NeedPeople_Text => Get("TeamMessage_NeedPeople_Text");
        public static string TeamMessage_NeedMessage_Text => Get("TeamMessage_NeedMessage_Text");
        public static string TeamMessage_NeedChannel_Text => Get("TeamMessage_NeedChannel_Text");
        public static string TeamMessage_Member_Text => Get("TeamMessage_Member_Text");
        /// <summary>
        /// The TeamAvail group starts here and is the largest of the Team prefixes. Because these
        /// members are static on a public class, any code that can see Strings can read them
        /// without an instance, including static initializers of other types. In that case Get runs
        /// as soon as such an initializer runs.
        /// </summary>
        public static string TeamAvail_Button_Text => Get("TeamAvail_Button_Text");
        public static string TeamAvail_Form_Text => Get("TeamAvail_Form_Text");
        public static string TeamAvail_Dates_Text => Get("TeamAvail_Dates_Text");
        public static string TeamAvail_AddDate_Text => Get("TeamAvail_AddDate_Text");
        public static string TeamAvail_People_Text => Get("TeamAvail_People_Text");
        public static string TeamAvail_Answers_Text => Get("TeamAvail_Answers_Text");
        public static string TeamAvail_Send_Text => Get("TeamAvail_Send_Text");
        public static string TeamAvail_Assign_Text => Get("TeamAvail_Assign_Text");
        public static string TeamAvail_NeedDate_Text => Get("TeamAvail_NeedDate_Text");
        public static string TeamAvail_Confirm_Text => Get("TeamAvail_Confirm_Text");
        public static string TeamAvail_AnswerHere_Text => Get("TeamAvail_AnswerHere_Text");
        public static string TeamAvail_NoSite_Text => Get("TeamAvail_NoSite_Text");
        public static string TeamAvail_VoiceHint_Text => Get("TeamAvail_VoiceHint_Text");
        public static string TeamAvail_Yes_Text => Get("TeamAvail_Yes_Text");
        public static string TeamAvail_No_Text => Get("TeamAvail_No_Text");
        public static string TeamAvail_Maybe_Text => Get("TeamAvail_Maybe_Text");
        public static string TeamAvail_NoReply_Text => Get("TeamAvail_NoReply_Text");
        public static string TeamAvail_ColName_Text => Get("TeamAvail_ColName_Text");
        public static string TeamAvail_ColAnswer_Text => Get("TeamAvail_ColAnswer_Text");
        public static string TeamAvail_ColNote_Text => Get("TeamAvail_ColNote_Text");
        public static string TeamAvail_AssignDone_Text => Get("TeamAvail_AssignDone_Text");
        public static string TeamAvail_AssignTab_Text => Get("TeamAvail_AssignTab_Text");
		public static string TeamAvail_AssignNone_Text => Get("TeamAvail_AssignNone_Text");
		/// <summary>
		/// From here the keys use the ApplicationSettings prefix, followed by a control name and a
		/// suffix such as _Title or _Text. The suffix is part of the key string, so a _Title key
		/// and a _Text key with the same stem reach Get as two different keys.
		/// </summary>
		public static string ApplicationSettings_CardLocalBackup_Title => Get("ApplicationSettings_CardLocalBackup_Title");
		public static string ApplicationSettings_LabelBackupStatus_Text => Get("ApplicationSettings_LabelBackupStatus_Text");
		public static string ApplicationSettings_ButtonBackupNow_Text => Get("ApplicationSettings_ButtonBackupNow_Text");
		public static string ApplicationSettings_ButtonRestoreBackup_Text => Get("ApplicationSettings_ButtonRestoreBackup_Text");
		public static string ApplicationSettings_ButtonBackupSchedule_Text => Get("ApplicationSettings_ButtonBackupSchedule_Text");
		public static string ApplicationSettings_ButtonOpenBackupFolder_Text => Get("ApplicationSettings_ButtonOpenBackupFolder_Text");
		/// <summary>
		/// The BackupProgress keys keep the Area_Control_Property shape. The property type is
		/// string, so callers receive whatever text Get yields, ready to assign to a control
		/// property.
		/// </summary>
		public static string BackupProgress_Form_Text => Get("BackupProgress_Form_Text");
		public static string BackupProgress_LabelHeader_Text => Get("BackupProgress_LabelHeader_Text");
		public static string BackupProgress_Card_Title => Get("BackupProgress_Card_Title");
		public static string BackupProgress_LabelExplain_Text => Get("BackupProgress_LabelExplain_Text");
		public static string BackupProgress_LabelPassword_Text => Get("BackupProgress_LabelPassword_Text");
		public static string BackupProgress_LabelConfirm_Text => Get("BackupProgress_LabelConfirm_Text");
		public static string BackupProgress_ButtonStart_Text => Get("BackupProgress_ButtonStart_Text");
		public static string BackupProgress_ButtonCancel_Text => Get("BackupProgress_ButtonCancel_Text");
		/// <summary>
		/// The Backup keys drop the control segment and the suffix, for example
		/// "Backup_PasswordNeeded" rather than a name ending in _Text. Get receives the key exactly
		/// as written, so code that adds a matching entry wherever Get reads from must use this
		/// shorter spelling.
		/// </summary>
		public static string Backup_PasswordNeeded => Get("Backup_PasswordNeeded");
		public static string Backup_PasswordMismatch => Get("Backup_PasswordMismatch");
		public static string Backup_Working => Get("Backup_Working");
		public static string Backup_Verifying => Get("Backup_Verifying");
		public static string Backup_TableProgress => Get("Backup_TableProgress");
		public static string Backup_Saved => Get("Backup_Saved");
		public static string Backup_Failed => Get("Backup_Failed");
		public static string Backup_Cancelled => Get("Backup_Cancelled");
		public static string Backup_Cancelling => Get("Backup_Cancelling");
		public static string Backup_VerifyFailed => Get("Backup_VerifyFailed");
		public static string Backup_AdminRequired => Get("Backup_AdminRequired");
		public static string Backup_FileFilter => Get("Backup_FileFilter");
		public static string Backup_OpenFolderFailed => Get("Backup_OpenFolderFailed");
		public static string Backup_ScheduleOn => Get("Backup_ScheduleOn");
		/// <summary>
		/// The BackupSchedule keys return to the form-style naming. Two plain Backup keys for the
		/// frequency choices sit in the middle of this group. Declaration order does not change
		/// their keys or their prefix.
		/// </summary>
		public static string BackupSchedule_Form_Text => Get("BackupSchedule_Form_Text");
		public static string BackupSchedule_LabelHeader_Text => Get("BackupSchedule_LabelHeader_Text");
		public static string BackupSchedule_Card_Title => Get("BackupSchedule_Card_Title");
		public static string BackupSchedule_LabelExplain_Text => Get("BackupSchedule_LabelExplain_Text");
		public static string BackupSchedule_LabelFrequency_Text => Get("BackupSchedule_LabelFrequency_Text");
		public static string Backup_Daily => Get("Backup_Daily");
		public static string Backup_Weekly => Get("Backup_Weekly");
		public static string BackupSchedule_LabelWeekday_Text => Get("BackupSchedule_LabelWeekday_Text");
		public static string BackupSchedule_LabelRunAfter_Text => Get("BackupSchedule_LabelRunAfter_Text");
		public static string BackupSchedule_LabelFolder_Text => Get("BackupSchedule_LabelFolder_Text");
		public static string BackupSchedule_ButtonBrowse_Text => Get("BackupSchedule_ButtonBrowse_Text");
		public static string BackupSchedule_LabelKeep_Text => Get("BackupSchedule_LabelKeep_Text");
		public static string BackupSchedule_LabelPassword_Text => Get("BackupSchedule_LabelPassword_Text");
		public static string BackupSchedule_LabelConfirm_Text => Get("BackupSchedule_LabelConfirm_Text");
		public static string BackupSchedule_LabelHint_Text => Get("BackupSchedule_LabelHint_Text");
		public static string BackupSchedule_ButtonSave_Text => Get("BackupSchedule_ButtonSave_Text");
		public static string BackupSchedule_ButtonClose_Text => Get("BackupSchedule_ButtonClose_Text");
		/// <summary>
		/// Backup_Daily, Backup_TypeDaily and AccountBackups_Daily are three separate properties
		/// passing three separate keys. Editing one literal leaves the other two properties
		/// untouched, so a change meant for all three must be made in each one.
		/// </summary>
		public static string Backup_FolderMissing => Get("Backup_FolderMissing");
		public static string Backup_NoPasswordStored => Get("Backup_NoPasswordStored");
		public static string Backup_RememberPassword => Get("Backup_RememberPassword");
		public static string Backup_WriteDownPassword => Get("Backup_WriteDownPassword");
		public static string Backup_ForgetPassword => Get("Backup_ForgetPassword");
		public static string Backup_PasswordForgotten => Get("Backup_PasswordForgotten");
		public static string Backup_ScheduleNeedsRemember => Get("Backup_ScheduleNeedsRemember");
		public static string Backup_SecondFolder => Get("Backup_SecondFolder");
		public static string Backup_TypeDaily => Get("Backup_TypeDaily");
		public static string Backup_TypeWeekly => Get("Backup_TypeWeekly");
		public static string Backup_TypeMonthly => Get("Backup_TypeMonthly");
		public static string Backup_ColumnDate => Get("Backup_ColumnDate");
		public static string Backup_ColumnType => Get("Backup_ColumnType");
		public static string Backup_ColumnFile => Get("Backup_ColumnFile");
		public static string Backup_ListEmpty => Get("Backup_ListEmpty");
		public static string Backup_Locations => Get("Backup_Locations");
		public static string Backup_AddLocation => Get("Backup_AddLocation");
		public static string Backup_RemoveLocation => Get("Backup_RemoveLocation");
		public static string Backup_LocationStatus => Get("Backup_LocationStatus");
		public static string Backup_LocationNotYet => Get("Backup_LocationNotYet");
		public static string Backup_LocationOk => Get("Backup_LocationOk");
		public static string Backup_LocationMissing => Get("Backup_LocationMissing");
		public static string Backup_LocationFailed => Get("Backup_LocationFailed");
		public static string Backup_LocationSkipped => Get("Backup_LocationSkipped");
		public static string Backup_LocationSubject => Get("Backup_LocationSubject");
		public static string Backup_LocationDuplicate => Get("Backup_LocationDuplicate");
		public static string Backup_LocationCard => Get("Backup_LocationCard");
		/// <summary>
		/// The log-related Backup keys start here. Backup_LogFailed, Backup_Failed,
		/// Backup_LastFailed and Backup_LocationFailed are distinct keys, so the caller's choice of
		/// property decides which text it gets.
		/// </summary>
		public static string Backup_ViewLog => Get("Backup_ViewLog");
		public static string Backup_LogForm => Get("Backup_LogForm");
		public static string Backup_LogHeader => Get("Backup_LogHeader");
		public static string Backup_LogCard => Get("Backup_LogCard");
		public static string Backup_LogResult => Get("Backup_LogResult");
		public static string Backup_LogLocation => Get("Backup_LogLocation");
		public static string Backup_LogSize => Get("Backup_LogSize");
		public static string Backup_LogDetail => Get("Backup_LogDetail");
		public static string Backup_LogAll => Get("Backup_LogAll");
		public static string Backup_LogKindBackup => Get("Backup_LogKindBackup");
		public static string Backup_LogKindRestore => Get("Backup_LogKindRestore");
		public static string Backup_LogKindPrune => Get("Backup_LogKindPrune");
		public static string Backup_LogKindCopy => Get("Backup_LogKindCopy");
		public static string Backup_LogOk => Get("Backup_LogOk");
		public static string Backup_LogFailed => Get("Backup_LogFailed");
		public static string Backup_LogSkipped => Get("Backup_LogSkipped");
		public static string Backup_LogCancelled => Get("Backup_LogCancelled");
		public static string Backup_LogVerify => Get("Backup_LogVerify");
		public static string Backup_LogMissing => Get("Backup_LogMissing");
		public static string Backup_LogCopyFailed => Get("Backup_LogCopyFailed");
		public static string Backup_LogPruneFailed => Get("Backup_LogPruneFailed");
		public static string Backup_LogCancelledDetail => Get("Backup_LogCancelledDetail");
		public static string Backup_LogNoFolder => Get("Backup_LogNoFolder");
		public static string Backup_LogName => Get("Backup_LogName");
		public static string Backup_LogPrivilege => Get("Backup_LogPrivilege");
		public static string Backup_LogNoPassword => Get("Backup_LogNoPassword");
		public static string Backup_LogNoConnection => Get("Backup_LogNoConnection");
		public static string Backup_LogEmpty => Get("Backup_LogEmpty");
		public static string Backup_LogExport => Get("Backup_LogExport");
		public static string Backup_LogExportFailed => Get("Backup_LogExportFailed");
		public static string Backup_LogCsvFilter => Get("Backup_LogCsvFilter");
		/// <summary>
		/// Bytes, kilobytes and megabytes are three independent properties. Any choice among them,
		/// and any size arithmetic, happens in the callers, because these getters take no arguments
		/// and only return Get's answer for their own key.
		/// </summary>
		public static string Backup_LogBytes => Get("Backup_LogBytes");
		public static string Backup_LogKilobytes => Get("Backup_LogKilobytes");
		public static string Backup_LogMegabytes => Get("Backup_LogMegabytes");
		public static string Backup_LogGeneric => Get("Backup_LogGeneric");
		/// <summary>
		/// The WebsiteBackup keys use the short Area_Key form with no control or property suffix.
		/// Their lookup works the same way as every other entry.
		/// </summary>
		public static string WebsiteBackup_Card => Get("WebsiteBackup_Card");
		public static string WebsiteBackup_StatusOff => Get("WebsiteBackup_StatusOff");
		public static string WebsiteBackup_Now => Get("WebsiteBackup_Now");
		public static string WebsiteBackup_Settings => Get("WebsiteBackup_Settings");
		public static string WebsiteBackup_Test => Get("WebsiteBackup_Test");
		public static string WebsiteBackup_Form => Get("WebsiteBackup_Form");
		public static string WebsiteBackup_Header => Get("WebsiteBackup_Header");
		public static string WebsiteBackup_Enable => Get("WebsiteBackup_Enable");
		public static string WebsiteBackup_Frequency => Get("WebsiteBackup_Frequency");
		public static string WebsiteBackup_Never => Get("WebsiteBackup_Never");
		public static string WebsiteBackup_WithDatabase => Get("WebsiteBackup_WithDatabase");
		public static string WebsiteBackup_Day => Get("WebsiteBackup_Day");
		public static string WebsiteBackup_MonthDay => Get("WebsiteBackup_MonthDay");
		public static string WebsiteBackup_Time => Get("WebsiteBackup_Time");
		public static string WebsiteBackup_Include => Get("WebsiteBackup_Include");
		public static string WebsiteBackup_ScopeDatabase => Get("WebsiteBackup_ScopeDatabase");
		public static string WebsiteBackup_ScopeUploads => Get("WebsiteBackup_ScopeUploads");
		public static string WebsiteBackup_ScopeFull => Get("WebsiteBackup_ScopeFull");
		public static string WebsiteBackup_Sensitive => Get("WebsiteBackup_Sensitive");
		public static string WebsiteBackup_Locations => Get("WebsiteBackup_Locations");
		public static string WebsiteBackup_LocationsHint => Get("WebsiteBackup_LocationsHint");
		public static string WebsiteBackup_TestOk => Get("WebsiteBackup_TestOk");
		public static string WebsiteBackup_TestFailed => Get("WebsiteBackup_TestFailed");
		public static string WebsiteBackup_NeedLogin => Get("WebsiteBackup_NeedLogin");
		public static string WebsiteBackup_NeedSite => Get("WebsiteBackup_NeedSite");
		public static string WebsiteBackup_NeedPassword => Get("WebsiteBackup_NeedPassword");
		public static string WebsiteBackup_Saved => Get("WebsiteBackup_Saved");
		public static string WebsiteBackup_Failed => Get("WebsiteBackup_Failed");
		public static string WebsiteBackup_NotRestored => Get("WebsiteBackup_NotRestored");
		public static string WebsiteBackup_LogKind => Get("WebsiteBackup_LogKind");
		public static string WebsiteBackup_PluginOld => Get("WebsiteBackup_PluginOld");
		public static string WebsiteBackup_FreePlugin => Get("WebsiteBackup_FreePlugin");
		public static string WebsiteBackup_AdminOnly => Get("WebsiteBackup_AdminOnly");
		public static string WebsiteBackup_Unreachable => Get("WebsiteBackup_Unreachable");
		public static string WebsiteBackup_DumpFailed => Get("WebsiteBackup_DumpFailed");
		public static string WebsiteBackup_FilesFailed => Get("WebsiteBackup_FilesFailed");
		public static string WebsiteBackup_Working => Get("WebsiteBackup_Working");
		public static string WebsiteBackup_Checking => Get("WebsiteBackup_Checking");
		public static string WebsiteBackup_PhaseDatabase => Get("WebsiteBackup_PhaseDatabase");
		public static string WebsiteBackup_PhaseFiles => Get("WebsiteBackup_PhaseFiles");
		public static string WebsiteBackup_TimedOut => Get("WebsiteBackup_TimedOut");
		/// <summary>
		/// These two keys share the BackupProgress prefix with the earlier group even though they
		/// are declared apart from it. The prefix, not the position in the file, is what the key
		/// string carries.
		/// </summary>
		public static string BackupProgress_ButtonHelp_Text => Get("BackupProgress_ButtonHelp_Text");
		public static string BackupProgress_HelpBody => Get("BackupProgress_HelpBody");
		/// <summary>
		/// Backup_LastOk, Backup_LastFailed and Backup_LastCancelled are three separate getters.
		/// Any choice among them is made by the caller.
		/// </summary>
		public static string Backup_LastOk => Get("Backup_LastOk");
		public static string Backup_LastFailed => Get("Backup_LastFailed");
		public static string Backup_LastCancelled => Get("Backup_LastCancelled");
		/// <summary>
		/// The LocalRestore keys use the Area_Control_Property form again, with _Text on every
		/// member of this run.
		/// </summary>
		public static string LocalRestore_Form_Text => Get("LocalRestore_Form_Text");
		public static string LocalRestore_LabelHeader_Text => Get("LocalRestore_LabelHeader_Text");
		public static string LocalRestore_Card_Title => Get("LocalRestore_Card_Title");
		public static string LocalRestore_LabelPassword_Text => Get("LocalRestore_LabelPassword_Text");
		public static string LocalRestore_ButtonPreview_Text => Get("LocalRestore_ButtonPreview_Text");
		public static string LocalRestore_LabelChurch_Text => Get("LocalRestore_LabelChurch_Text");
		public static string LocalRestore_LabelDate_Text => Get("LocalRestore_LabelDate_Text");
		public static string LocalRestore_LabelVersion_Text => Get("LocalRestore_LabelVersion_Text");
		public static string LocalRestore_LabelTables_Text => Get("LocalRestore_LabelTables_Text");
		public static string LocalRestore_RadioCurrent_Text => Get("LocalRestore_RadioCurrent_Text");
		public static string LocalRestore_RadioNew_Text => Get("LocalRestore_RadioNew_Text");
		public static string LocalRestore_LabelNewName_Text => Get("LocalRestore_LabelNewName_Text");
		public static string LocalRestore_ButtonRestore_Text => Get("LocalRestore_ButtonRestore_Text");
		public static string LocalRestore_ButtonCancel_Text => Get("LocalRestore_ButtonCancel_Text");
		/// <summary>
		/// More short-form Backup keys follow. Backup_NotAdmin, Backup_AdminRequired and
		/// Backup_NeedsPrivilege are different literals, so each reaches Get on its own.
		/// </summary>
		public static string Backup_PreviewFailed => Get("Backup_PreviewFailed");
		public static string Backup_RoutinesNote => Get("Backup_RoutinesNote");
		public static string Backup_NewNameNeeded => Get("Backup_NewNameNeeded");
		public static string Backup_NotAdmin => Get("Backup_NotAdmin");
		public static string Backup_OtherUsers => Get("Backup_OtherUsers");
		public static string Backup_OtherUsersUnknown => Get("Backup_OtherUsersUnknown");
		public static string Backup_SafetyWorking => Get("Backup_SafetyWorking");
		public static string Backup_RestoreWorking => Get("Backup_RestoreWorking");
		public static string Backup_RestoreDone => Get("Backup_RestoreDone");
		public static string Backup_HostedSwitched => Get("Backup_HostedSwitched");
		public static string Backup_NeedsPrivilege => Get("Backup_NeedsPrivilege");
		public static string Backup_RestoreFailed => Get("Backup_RestoreFailed");
		public static string Backup_SafetyKept => Get("Backup_SafetyKept");
		public static string Backup_TableCount => Get("Backup_TableCount");
		/// <summary>
		/// The UserManager keys live in the same partial Strings class as the backup keys. Every
		/// part of a partial class shares one member namespace, so reusing one of these property
		/// names in any other part of Strings would fail to compile.
		/// </summary>
		public static string UserManager_NoRole => Get("UserManager_NoRole");
		public static string UserManager_PasswordIsSet => Get("UserManager_PasswordIsSet");
		public static string UserManager_NoPasswordSet => Get("UserManager_NoPasswordSet");
		public static string UserManager_PasswordRequiredNew => Get("UserManager_PasswordRequiredNew");
		public static string UserManager_PasswordRequiredExisting => Get("UserManager_PasswordRequiredExisting");
		public static string UserManager_PasswordTooShort => Get("UserManager_PasswordTooShort");
		public static string UserManager_HelpTitle => Get("UserManager_HelpTitle");
		public static string UserManager_EditHelp => Get("UserManager_EditHelp");
		/// <summary>
		/// The suffix here is _ToolTip rather than _Text or _Title. It stays in the key string Get
		/// receives, so the full literal has to match.
		/// </summary>
		public static string FieldHelp_ButtonClose_ToolTip => Get("FieldHelp_ButtonClose_ToolTip");
		/// <summary>
		/// The AccountBackups group is the longest single-prefix run near the end of the class.
		/// AccountBackups_PasswordMismatch and Backup_PasswordMismatch are distinct keys, so
		/// changing one property's literal does not move the other.
		/// </summary>
		public static string AccountBackups_Tab => Get("AccountBackups_Tab");
		public static string AccountBackups_Password => Get("AccountBackups_Password");
		public static string AccountBackups_Confirm => Get("AccountBackups_Confirm");
		public static string AccountBackups_Remember => Get("AccountBackups_Remember");
		public static string AccountBackups_Forget => Get("AccountBackups_Forget");
		public static string AccountBackups_PasswordHint => Get("AccountBackups_PasswordHint");
		public static string AccountBackups_PasswordMismatch => Get("AccountBackups_PasswordMismatch");
		public static string AccountBackups_CardData => Get("AccountBackups_CardData");
		public static string AccountBackups_CardFiles => Get("AccountBackups_CardFiles");
		public static string AccountBackups_CardDatabase => Get("AccountBackups_CardDatabase");
		public static string AccountBackups_On => Get("AccountBackups_On");
		public static string AccountBackups_Schedule => Get("AccountBackups_Schedule");
		public static string AccountBackups_Time => Get("AccountBackups_Time");
		public static string AccountBackups_Keep => Get("AccountBackups_Keep");
		public static string AccountBackups_Daily => Get("AccountBackups_Daily");
		public static string AccountBackups_Weekly => Get("AccountBackups_Weekly");
		public static string AccountBackups_Monthly => Get("AccountBackups_Monthly");
		public static string AccountBackups_Folders => Get("AccountBackups_Folders");
		public static string AccountBackups_AddFolder => Get("AccountBackups_AddFolder");
		public static string AccountBackups_Remove => Get("AccountBackups_Remove");
		public static string AccountBackups_BackUpNow => Get("AccountBackups_BackUpNow");
		public static string AccountBackups_Include => Get("AccountBackups_Include");
		public static string AccountBackups_WpContent => Get("AccountBackups_WpContent");
		public static string AccountBackups_FullSite => Get("AccountBackups_FullSite");
		public static string AccountBackups_DataExplain => Get("AccountBackups_DataExplain");
		public static string AccountBackups_FilesExplain => Get("AccountBackups_FilesExplain");
		public static string AccountBackups_WebDbExplain => Get("AccountBackups_WebDbExplain");
		public static string AccountBackups_Manual => Get("AccountBackups_Manual");
		public static string AccountBackups_ManualLink => Get("AccountBackups_ManualLink");
		public static string AccountBackups_Log => Get("AccountBackups_Log");
		public static string AccountBackups_Restore => Get("AccountBackups_Restore");
		public static string AccountBackups_OpenFolder => Get("AccountBackups_OpenFolder");
		public static string AccountBackups_Test => Get("AccountBackups_Test");
		public static string AccountBackups_Hosting => Get("AccountBackups_Hosting");
		/// <summary>
		/// The three HostedBackups keys close the class. Each one, like every other property here,
		/// is a single call to Get with its own name as the key.
		/// </summary>
		public static string HostedBackups_NotInUse => Get("HostedBackups_NotInUse");
		public static string HostedBackups_NeedSignIn => Get("HostedBackups_NeedSignIn");
		public static string HostedBackups_AlreadyHosted => Get("HostedBackups_AlreadyHosted");
		}
}
