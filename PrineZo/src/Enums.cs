/*
 * Declares the program's enumerations, which name the choices, outcomes and states passed between
 * its import, sign-in, presentation, streaming, sermon, website and update code. None of them has
 * methods, so each is only a set of named constants. All but one take implicit values: members
 * count up from zero in declaration order, and the first member is what a default or unassigned
 * value holds. MemberSignInMatchReason alone is marked Flags and gives explicit values so that
 * reasons can be combined. The System import is needed for that Flags attribute.
 */
using System;

namespace PrineZo;

/// <summary>
/// None is declared last, at value 8, so default(ImportKind) is Members rather than None; code that
/// needs "no import" must set None explicitly.
/// </summary>
public enum ImportKind
{
  Members,
  Giving,
  Children,
  Groups,
  Serving,
  Attendance,
  Calendar,
  Sermons,
  None,
}

/// <summary>
/// AddExisting keeps current rows; Replace overwrites them.
/// </summary>
public enum ImportReplaceMode
{
  /// <summary>
  /// AddExisting is value zero, so an unset mode behaves as AddExisting rather than Replace.
  /// </summary>
  AddExisting,
  Replace,
}

/// <summary>
/// Because None comes first, an unset value kind reads as None, meaning no special parsing kind.
/// </summary>
public enum ImportValueKind
{
  None,
  Email,
  Phone,
  Date,
  Money,
  FullName,
}

public enum KeyboardSourceForm
{
  PrineZoMain,
  SermonNotes,
  PrayerRequest,
  PrayerRequestEdit,
  PrayerRequestDelete,
  PrayerRequestAdd,
  SermonNotesEdit,
  SermonNotesDelete,
  SermonNotesAdd,
  PromptForm,
}

public enum LiveStreamDeckArea
{
  None,
  Announcements,
  PrayerRequests,
  Sermon,
  SermonNotes,
}

public enum LiveStreamDeckDownloadKind
{
  Completed,
  SignInFailed,
  Failed,
  Canceled,
}

public enum LiveStreamMailboxRole
{
  Forms,
  Church,
}

public enum MediaSeasonSaveResult
{
  Saved,
  Unreachable,
  Failed,
}

public enum MemberPrayerListKind
{
  Church,
  Class,
  Group,
}

public enum MemberSignInDecision
{
  Cancel,
  UseExisting,
  AddToHousehold,
  AddNew,
}

/// <summary>
/// A flags enum: reasons combine bitwise, so each new member needs the next unused power of two,
/// and None must stay zero.
/// </summary>
[Flags]
public enum MemberSignInMatchReason
{
  None = 0,
  /// <summary>
  /// Worked example: a candidate matching on email and phone carries Email | Phone = 3, and one
  /// matching on name and birth date carries Name | BirthDate = 4 | 16 = 20. Testing a single
  /// reason means and-ing with its bit and comparing against None.
  /// </summary>
  Email = 1,
  Phone = 2,
  Name = 4,
  SimilarName = 8,
  BirthDate = 16,
}

/// <summary>
/// Ignore is zero, so a column with no mapping defaults to Ignore. Values run in order, from
/// FirstName = 1 through Notes = 20, MiddleName = 21 and Apt = 22. Inserting a member anywhere but
/// the end renumbers every member after it.
/// </summary>
public enum MembershipField
{
  Ignore,
  FirstName,
  LastName,
  FullName,
  CellPhone,
  HomePhone,
  Email,
  Address,
  City,
  State,
  Zip,
  BirthDate,
  Anniversary,
  MemberStatus,
  Tags,
  MemberSince,
  Gender,
  Household,
  Spouse,
  Children,
  Notes,
  MiddleName,
  Apt,
}

/// <summary>
/// Declared from weakest to strongest (None = 0 up to High = 3), so numeric comparisons such as "at
/// least Medium" follow this order.
/// </summary>
public enum MembershipGuessConfidence
{
  None,
  Low,
  Medium,
  High,
}

public enum MinutesBlockKind
{
  Paragraph,
  Heading,
  Bullet,
  SubBullet,
  DeepBullet,
  Numbered,
}

/// <summary>
/// Describes what an observe, claim, heartbeat or release did to the primary-PC hold; a Stale
/// holder can be taken over, while a Live holder blocks a claim.
/// </summary>
public enum NotificationPrimaryEffect
{
  /// <summary>
  /// Vacant is zero and so is the default effect when none has been set.
  /// </summary>
  Vacant,
  HeldByThisPc,
  HeldByOtherLive,
  HeldByOtherStale,
  Claimed,
  AlreadyHeld,
  TookOverStale,
  BlockedByLiveHolder,
  Heartbeated,
  NotHeld,
  Released,
  Unreadable,
}

/// <summary>
/// Observe is zero, so an intent that is never set behaves as a read-only check.
/// </summary>
public enum NotificationPrimaryIntent
{
  Observe,
  Claim,
  Heartbeat,
  Release,
}

public enum NurseryScreenPlan
{
  Skip,
  NeedCode,
  Queue,
  ShowNow,
}

public enum ObsSceneLink
{
  Unknown,
  Up,
  Down,
}

public enum ObsSceneMatchKind
{
  PresentationName,
  PlaylistName,
  SlideText,
  SlideGroupOrLabel,
}

public enum ObsSceneSwitchReason
{
  None,
  Unsure,
  Rule,
  Default,
  Cleared,
}

public enum ObsSyncDecision
{
  NoStreamKey,
  AlreadyMatches,
  Push,
  AlreadyStreaming,
  CouldNotRead,
  CouldNotUpdate,
  ObsUnavailable,
  WrongPassword,
}

public enum OfficeProgram
{
  PowerPoint,
  Word,
}

public enum OnlineBackgroundDownloadProblem
{
  None,
  Network,
  Hash,
  Name,
  Canceled,
}

public enum OtherSessionFinding
{
  None,
  OthersConnected,
  Unknown,
}

public enum PcDisplayRole
{
  Staff,
  Kiosk,
  Calendar,
  Presentation,
}

public enum PcTouchProbe
{
  Ok,
  WrongMonitor,
  MouseLike,
  TimedOut,
}

public enum PeopleImportChoice
{
  Link,
  CreateNew,
  Skip,
  Later,
}

public enum PeopleImportKind
{
  Sure,
  Review,
  New,
  Done,
}

public enum PeopleImportReason
{
  None,
  SeveralPeople,
  BirthDateDiffers,
  Nickname,
  DifferentHouseholds,
  OneSpouseFound,
  AnniversaryDiffers,
  RepeatedName,
}

public enum PersonNameDecision
{
  Cancel,
  UseExisting,
  CreateNew,
}

public enum PhotoRelayState
{
  Waiting,
  Opened,
  Ready,
  Expired,
  Unreachable,
}

public enum PlanAssetAttachKind
{
  Attach,
  RemoteConflict,
  MissingLine,
  NotStored,
}

public enum PlaylistRoute
{
  ProFile,
  DragIn,
  EasyWorship,
}

public enum PowerPointAcquirePlan
{
  Create,
  Attach,
  Hung,
}

public enum PresenterCoverKind
{
  Clear,
  Partial,
  Solid,
}

public enum PresenterLoadBand
{
  Normal,
  Yellow,
  Red,
}

public enum PresenterSlideList
{
  Ignore,
  Clear,
  Show,
}

public enum RecurringSlideKind
{
  ChurchContact,
  Military,
  Nursery,
  DeaconOfTheMonth,
  Security,
  Trustees,
  Staff,
}

public enum RestrictedAudienceFilter
{
  Any,
  AllMembers,
  SelectedRoles,
}

/// <summary>
/// NotArmed is zero and is therefore the default license kind.
/// </summary>
public enum PrineZoLicenseKind
{
  NotArmed,
  Licensed,
  Trial,
  Expired,
}

public enum ScreenshotDiscard
{
  Keep,
  Revert,
  Delete,
}

public enum SermonBodyOrigin
{
  None,
  InApp,
  Email,
  Cancelled,
}

public enum SermonFormat
{
  Points,
  Expository,
  Narrative,
  Topical,
  Series,
  Devotional,
}

public enum SermonFormatRowKind
{
  Passage,
  Scene,
  Topical,
  Slide,
}

public enum SermonPickKind
{
  Ready,
  Conflict,
  OtherDate,
  Missing,
}

public enum SermonReadKind
{
  Found,
  None,
  Unreadable,
  Rejected,
  NotReady,
  SignInFailed,
  Failed,
}

public enum SermonSectionType
{
  Heading,
  Scripture,
  Point,
  SubPoint,
  Verse,
  Scene,
  FreeText,
}

public enum SermonSlideLayout
{
  Title,
  Scripture,
  Point,
  Body,
  Picture,
  Closing,
}

public enum SermonSlideRole
{
  Opening,
  Point,
  Conclusion,
  Passage,
  Scene,
  Lesson,
  Theme,
  TopicalPassage,
  Summary,
  Recap,
  Message,
  Devotional,
  Invitation,
}

public enum ServiceRecapTrackState
{
  Ready,
  Pending,
  Missing,
  Failed,
}

/// <summary>
/// Ordered from Empty = 0 to Strong = 3, so a numeric comparison ranks strength by this order.
/// </summary>
public enum SettingsExportPasswordStrength
{
  Empty,
  Short,
  Fair,
  Strong,
}

public enum SlideMatchKind
{
  None,
  Exact,
  Close,
}

public enum SongCcliAnswer
{
  UseExisting,
  KeepWithoutNumber,
  Closed,
}

public enum SongCcliEditorOutcome
{
  Save,
  SaveWithoutNumber,
  ShowExisting,
  RestoreFailed,
  Stop,
}

public enum SongCcliPlan
{
  StoreOnThisSong,
  LinkExisting,
  Ask,
}

public enum SongSelectLinkStep
{
  KeepCurrent,
  StampLinked,
  SeparateSong,
}

public enum SongSelectLyricFetchResult
{
  Saved,
  SignIn,
  Empty,
  Error,
  Skipped,
  Browser,
}

public enum SoundScreen
{
  Staff,
  Kiosk,
  Calendar,
}

public enum StageLayoutSaveResult
{
  Saved,
  Unreachable,
  Failed,
  Conflict,
  NameTaken,
}

public enum StageResult
{
  Verified,
  NotVerified,
  Offline,
}

public enum StageUrgentAlertSurface
{
  ProPresenter,
  FreeShow,
  None,
  Other,
}

public enum StreamToggleCommand
{
  Ignore,
  Start,
  ConfirmStop,
}

public enum StreamTogglePhase
{
  Start,
  Starting,
  Stop,
  Stopping,
}

public enum TeamSetupLeaveChoice
{
  Save,
  Discard,
  Cancel,
}

public enum ThisPcDisplaysLoadKind
{
  Missing,
  Ok,
  Damaged,
}

/// <summary>
/// None is zero, so the default notice reports nothing.
/// </summary>
public enum UiFreezeNotice
{
  None,
  Frozen,
  Recovered,
  StillFrozen,
}

public enum UpdateBusy
{
  Idle,
  LiveStream,
  CheckIn,
  OpenWork,
}

public enum VoiceBillingNote
{
  Windows,
  Provider,
  NoKey,
  ProviderCannot,
  Piper,
}

public enum VoiceEngineKind
{
  Dictation,
  Annunciation,
  Both,
}

public enum WorshipLibraryFolderState
{
  Ready,
  Blank,
  Missing,
  NotWritable,
}

public enum WorshipProgramFit
{
  Native,
  Substitute,
  Note,
}

public enum WorshipServiceDoneKind
{
  None,
  Remember,
  Mark,
}

public enum WorshipTemplateOrigin
{
  Unreachable,
  ServiceName,
  Church,
  BuiltIn,
}

public enum WorshipTemplateSaveResult
{
  Saved,
  Unreachable,
  Failed,
}

/// <summary>
/// Internal, like WorshipViewerChoice, so it can only be used inside this assembly; making it
/// public would expose it to other assemblies.
/// </summary>
internal enum WorshipUnsavedChoice
{
  Stay,
  Save,
  Drop,
}

public enum WorshipVideoPrefetch
{
  None,
  File,
  Hls,
  Mux,
}

/// <summary>
/// Closed is zero, so a choice that is never set reads as the viewer having been closed.
/// </summary>
internal enum WorshipViewerChoice
{
  Closed,
  View,
  Edit,
  OpenForm,
  SongSelect,
}

/// <summary>
/// Clear is zero and is therefore the default room decision.
/// </summary>
public enum YearPlanRoomDecision
{
  Clear,
  BlockedByApproved,
  AskAboutPending,
}
