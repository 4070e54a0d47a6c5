/*
 * Maps named pieces of display text to lookups in this public static partial class: every property
 * here is a read-only, expression-bodied getter that passes one string key to Get, a member of the
 * same class, and returns what Get gives back. The key literal is the property's own name,
 * character for character, so reading Strings.MemberInvite_Send becomes the call
 * Get("MemberInvite_Send"). Nothing in these properties stores a value, so Get runs again on every
 * read, and any caching, fallback or missing-key handling is whatever Get does. Keys are grouped
 * by a screen prefix, often followed by a control segment and a Text, ToolTip or AccessibleName
 * suffix.
 */
namespace PrineZo;

/// <summary>
/// The app's localized text, read by key.
/// </summary>
public static partial class Strings
{
    /// <summary>
    /// The getter body is evaluated on each access: reading this property twice calls Get twice
    /// with the same literal, and there is no backing field. Because the literal is written
    /// separately from the identifier, renaming the property alone leaves the lookup on the old
    /// key. Editing the literal alone changes which entry is read, while every caller still
    /// compiles.
    /// </summary>
    public static string FamilyPersonMatch_ButtonAdd_ToolTip => Get("FamilyPersonMatch_ButtonAdd_ToolTip");
    /// <summary>
    /// ButtonCancel has both a _Text and a _ToolTip key, while ButtonAdd above has only a _ToolTip
    /// key here. A caller that sets a caption and a tip for the same button therefore makes two
    /// independent lookups.
    /// </summary>
    public static string FamilyPersonMatch_ButtonCancel_Text => Get("FamilyPersonMatch_ButtonCancel_Text");
    public static string FamilyPersonMatch_ButtonCancel_ToolTip => Get("FamilyPersonMatch_ButtonCancel_ToolTip");
    public static string FamilyPersonMatch_ListMatches_ToolTip => Get("FamilyPersonMatch_ListMatches_ToolTip");
    /// <summary>
    /// AllergiesLine, MedicalLine, CheckInNotice and InHousehold carry no control segment in their
    /// names, unlike the _Text and _ToolTip keys around them. The getters have the same shape, so
    /// the naming is the only distinction this class makes.
    /// </summary>
    public static string FamilyPersonMatch_AllergiesLine => Get("FamilyPersonMatch_AllergiesLine");
    public static string FamilyPersonMatch_MedicalLine => Get("FamilyPersonMatch_MedicalLine");
    public static string FamilyPersonMatch_CheckInNotice => Get("FamilyPersonMatch_CheckInNotice");
    public static string FamilyPersonMatch_InHousehold => Get("FamilyPersonMatch_InHousehold");
    /// <summary>
    /// This key carries the People prefix although it sits among the MemberInvite keys. Lookup
    /// depends only on the literal, so its position among the declarations has no effect on the
    /// value returned.
    /// </summary>
    public static string People_ButtonMemberInvite_Text => Get("People_ButtonMemberInvite_Text");
    /// <summary>
    /// The MemberInvite group runs from here through MemberInvite_NeedPermission, twenty-three keys
    /// that share the prefix. Declaration order within the class has no effect on any lookup.
    /// </summary>
    public static string MemberInvite_Form_Text => Get("MemberInvite_Form_Text");
    public static string MemberInvite_Title => Get("MemberInvite_Title");
    public static string MemberInvite_Brand => Get("MemberInvite_Brand");
    public static string MemberInvite_Explain => Get("MemberInvite_Explain");
    public static string MemberInvite_Empty => Get("MemberInvite_Empty");
    /// <summary>
    /// MemberInvite_Send here and MemberInvite_Sent further down differ by one letter. Both are
    /// valid properties, so using one where the other was meant compiles without complaint and
    /// simply reads the other entry.
    /// </summary>
    public static string MemberInvite_Send => Get("MemberInvite_Send");
    public static string MemberInvite_HelpButton => Get("MemberInvite_HelpButton");
    public static string MemberInvite_Close => Get("MemberInvite_Close");
    public static string MemberInvite_Help => Get("MemberInvite_Help");
    public static string MemberInvite_NoWebsite => Get("MemberInvite_NoWebsite");
    public static string MemberInvite_NoneSelected => Get("MemberInvite_NoneSelected");
    public static string MemberInvite_Sent => Get("MemberInvite_Sent");
    public static string MemberInvite_NotMember => Get("MemberInvite_NotMember");
    public static string MemberInvite_NoEmail => Get("MemberInvite_NoEmail");
    public static string MemberInvite_SendFailed => Get("MemberInvite_SendFailed");
    /// <summary>
    /// Subject, Body, Button and LinkFallback are four adjacent keys, each read on its own. This
    /// class does no formatting or joining, so any combining of these strings is done by the caller
    /// that reads them.
    /// </summary>
    public static string MemberInvite_Subject => Get("MemberInvite_Subject");
    public static string MemberInvite_Body => Get("MemberInvite_Body");
    public static string MemberInvite_Button => Get("MemberInvite_Button");
    public static string MemberInvite_LinkFallback => Get("MemberInvite_LinkFallback");
    public static string MemberInvite_UserNameNote => Get("MemberInvite_UserNameNote");
    public static string MemberInvite_Toggle => Get("MemberInvite_Toggle");
    public static string MemberInvite_ThisPerson => Get("MemberInvite_ThisPerson");
    public static string MemberInvite_NeedPermission => Get("MemberInvite_NeedPermission");
    /// <summary>
    /// The seven keys from here share one setup-screen prefix and name slide-log controls. The tab
    /// page, the toggle and the open button each have a _Text and a _ToolTip key, while the help
    /// label has only _Text.
    /// </summary>
    public static string ProPresenterSetup_TabPageSlideLog_Text => Get("ProPresenterSetup_TabPageSlideLog_Text");
    public static string ProPresenterSetup_TabPageSlideLog_ToolTip => Get("ProPresenterSetup_TabPageSlideLog_ToolTip");
    public static string ProPresenterSetup_LabelSlideLogHelp_Text => Get("ProPresenterSetup_LabelSlideLogHelp_Text");
    public static string ProPresenterSetup_ToggleSlideLog_Text => Get("ProPresenterSetup_ToggleSlideLog_Text");
    public static string ProPresenterSetup_ToggleSlideLog_ToolTip => Get("ProPresenterSetup_ToggleSlideLog_ToolTip");
    public static string ProPresenterSetup_ButtonOpenSlideLog_Text => Get("ProPresenterSetup_ButtonOpenSlideLog_Text");
    public static string ProPresenterSetup_ButtonOpenSlideLog_ToolTip => Get("ProPresenterSetup_ButtonOpenSlideLog_ToolTip");
    /// <summary>
    /// From here through the PdfTitle key, twenty-five keys share the slide-log form prefix. They
    /// follow the same control-then-suffix naming as the setup keys above.
    /// </summary>
    public static string ProPresenterSlideLog_Form_Text => Get("ProPresenterSlideLog_Form_Text");
    public static string ProPresenterSlideLog_LabelBrand_Text => Get("ProPresenterSlideLog_LabelBrand_Text");
    public static string ProPresenterSlideLog_LabelPageTitle_Text => Get("ProPresenterSlideLog_LabelPageTitle_Text");
    public static string ProPresenterSlideLog_LabelHelp_Text => Get("ProPresenterSlideLog_LabelHelp_Text");
    public static string ProPresenterSlideLog_LabelServiceDate_Text => Get("ProPresenterSlideLog_LabelServiceDate_Text");
    public static string ProPresenterSlideLog_DateTimePickerServiceDate_ToolTip => Get("ProPresenterSlideLog_DateTimePickerServiceDate_ToolTip");
    /// <summary>
    /// Five column keys follow: Time, Presentation, Slide, Label and ServiceDate. Each getter
    /// returns only the looked-up text, not a column index or width, so any column order comes from
    /// the code that reads them.
    /// </summary>
    public static string ProPresenterSlideLog_ColumnTime => Get("ProPresenterSlideLog_ColumnTime");
    public static string ProPresenterSlideLog_ColumnPresentation => Get("ProPresenterSlideLog_ColumnPresentation");
    public static string ProPresenterSlideLog_ColumnSlide => Get("ProPresenterSlideLog_ColumnSlide");
    public static string ProPresenterSlideLog_ColumnLabel => Get("ProPresenterSlideLog_ColumnLabel");
    public static string ProPresenterSlideLog_ColumnServiceDate => Get("ProPresenterSlideLog_ColumnServiceDate");
    public static string ProPresenterSlideLog_Empty => Get("ProPresenterSlideLog_Empty");
    public static string ProPresenterSlideLog_ButtonCsv_Text => Get("ProPresenterSlideLog_ButtonCsv_Text");
    public static string ProPresenterSlideLog_ButtonCsv_ToolTip => Get("ProPresenterSlideLog_ButtonCsv_ToolTip");
    public static string ProPresenterSlideLog_ButtonPdf_Text => Get("ProPresenterSlideLog_ButtonPdf_Text");
    public static string ProPresenterSlideLog_ButtonPdf_ToolTip => Get("ProPresenterSlideLog_ButtonPdf_ToolTip");
    public static string ProPresenterSlideLog_ButtonHelp_Text => Get("ProPresenterSlideLog_ButtonHelp_Text");
    public static string ProPresenterSlideLog_ButtonHelp_ToolTip => Get("ProPresenterSlideLog_ButtonHelp_ToolTip");
    public static string ProPresenterSlideLog_ButtonClose_Text => Get("ProPresenterSlideLog_ButtonClose_Text");
    public static string ProPresenterSlideLog_ButtonClose_ToolTip => Get("ProPresenterSlideLog_ButtonClose_ToolTip");
    public static string ProPresenterSlideLog_Help => Get("ProPresenterSlideLog_Help");
    /// <summary>
    /// These two filter keys are returned exactly as Get supplies them. This class neither checks
    /// nor builds any filter pattern, so the stored entries alone decide what the caller receives.
    /// </summary>
    public static string ProPresenterSlideLog_CsvFilter => Get("ProPresenterSlideLog_CsvFilter");
    public static string ProPresenterSlideLog_PdfFilter => Get("ProPresenterSlideLog_PdfFilter");
    public static string ProPresenterSlideLog_SaveFailed => Get("ProPresenterSlideLog_SaveFailed");
    public static string ProPresenterSlideLog_PdfTitle => Get("ProPresenterSlideLog_PdfTitle");
    /// <summary>
    /// This key uses the Offering prefix, while GivingDrives_OfferingButton_Text on the next line
    /// uses the GivingDrives prefix. They pass different literals, so they are two separate
    /// entries, and editing one leaves the other unchanged.
    /// </summary>
    public static string Offering_ButtonGivingDrives_ToolTip => Get("Offering_ButtonGivingDrives_ToolTip");
    public static string GivingDrives_OfferingButton_Text => Get("GivingDrives_OfferingButton_Text");
    /// <summary>
    /// Counting the key above, seventy-eight keys carry the GivingDrives_ prefix and run to
    /// GivingDrives_Help, the largest group in this class.
    /// </summary>
    public static string GivingDrives_Form_Text => Get("GivingDrives_Form_Text");
    public static string GivingDrives_LabelBrand_Text => Get("GivingDrives_LabelBrand_Text");
    public static string GivingDrives_LabelPageTitle_Text => Get("GivingDrives_LabelPageTitle_Text");
    public static string GivingDrives_ButtonNew_Text => Get("GivingDrives_ButtonNew_Text");
    public static string GivingDrives_ButtonNew_ToolTip => Get("GivingDrives_ButtonNew_ToolTip");
    public static string GivingDrives_ButtonSave_Text => Get("GivingDrives_ButtonSave_Text");
    public static string GivingDrives_ButtonSave_ToolTip => Get("GivingDrives_ButtonSave_ToolTip");
    public static string GivingDrives_ButtonPledge_Text => Get("GivingDrives_ButtonPledge_Text");
    public static string GivingDrives_ButtonPledge_ToolTip => Get("GivingDrives_ButtonPledge_ToolTip");
    public static string GivingDrives_ButtonCancelPledge_Text => Get("GivingDrives_ButtonCancelPledge_Text");
    public static string GivingDrives_ButtonCancelPledge_ToolTip => Get("GivingDrives_ButtonCancelPledge_ToolTip");
    public static string GivingDrives_ButtonHelp_Text => Get("GivingDrives_ButtonHelp_Text");
    public static string GivingDrives_ButtonHelp_ToolTip => Get("GivingDrives_ButtonHelp_ToolTip");
    public static string GivingDrives_ButtonClose_Text => Get("GivingDrives_ButtonClose_Text");
    public static string GivingDrives_ButtonClose_ToolTip => Get("GivingDrives_ButtonClose_ToolTip");
    /// <summary>
    /// From here through DateTimePickerEnd_ToolTip the keys come in label and input pairs, such as
    /// LabelName_Text with TextBoxName_ToolTip. Each label reads a _Text key and each input a
    /// _ToolTip key, so the caption and the tip for one field are separate entries.
    /// </summary>
    public static string GivingDrives_LabelName_Text => Get("GivingDrives_LabelName_Text");
    public static string GivingDrives_TextBoxName_ToolTip => Get("GivingDrives_TextBoxName_ToolTip");
    public static string GivingDrives_LabelFund_Text => Get("GivingDrives_LabelFund_Text");
    public static string GivingDrives_ComboBoxFund_ToolTip => Get("GivingDrives_ComboBoxFund_ToolTip");
    public static string GivingDrives_LabelGoal_Text => Get("GivingDrives_LabelGoal_Text");
    public static string GivingDrives_TextBoxGoal_ToolTip => Get("GivingDrives_TextBoxGoal_ToolTip");
    public static string GivingDrives_LabelStart_Text => Get("GivingDrives_LabelStart_Text");
    public static string GivingDrives_DateTimePickerStart_ToolTip => Get("GivingDrives_DateTimePickerStart_ToolTip");
    public static string GivingDrives_LabelEnd_Text => Get("GivingDrives_LabelEnd_Text");
    public static string GivingDrives_DateTimePickerEnd_ToolTip => Get("GivingDrives_DateTimePickerEnd_ToolTip");
    /// <summary>
    /// The Published and Progress toggles each have both a _Text and a _ToolTip key. This differs
    /// from the label and input pairs above, where the caption and the tip belong to two different
    /// controls.
    /// </summary>
    public static string GivingDrives_TogglePublished_Text => Get("GivingDrives_TogglePublished_Text");
    public static string GivingDrives_TogglePublished_ToolTip => Get("GivingDrives_TogglePublished_ToolTip");
    public static string GivingDrives_ToggleProgress_Text => Get("GivingDrives_ToggleProgress_Text");
    public static string GivingDrives_ToggleProgress_ToolTip => Get("GivingDrives_ToggleProgress_ToolTip");
    /// <summary>
    /// LabelTotals_Text has no matching input key. The next three pairs, Amount, Frequency and
    /// StartsOn, return to the label-plus-input pattern.
    /// </summary>
    public static string GivingDrives_LabelTotals_Text => Get("GivingDrives_LabelTotals_Text");
    public static string GivingDrives_LabelAmount_Text => Get("GivingDrives_LabelAmount_Text");
    public static string GivingDrives_TextBoxAmount_ToolTip => Get("GivingDrives_TextBoxAmount_ToolTip");
    public static string GivingDrives_LabelFrequency_Text => Get("GivingDrives_LabelFrequency_Text");
    public static string GivingDrives_ComboBoxFrequency_ToolTip => Get("GivingDrives_ComboBoxFrequency_ToolTip");
    public static string GivingDrives_LabelStartsOn_Text => Get("GivingDrives_LabelStartsOn_Text");
    public static string GivingDrives_DateTimePickerStartsOn_ToolTip => Get("GivingDrives_DateTimePickerStartsOn_ToolTip");
    /// <summary>
    /// ListBoxCampaigns, GridPledges and PersonPicker each have only a _ToolTip key here, with no
    /// caption key beside them.
    /// </summary>
    public static string GivingDrives_ListBoxCampaigns_ToolTip => Get("GivingDrives_ListBoxCampaigns_ToolTip");
    public static string GivingDrives_GridPledges_ToolTip => Get("GivingDrives_GridPledges_ToolTip");
    public static string GivingDrives_PersonPicker_ToolTip => Get("GivingDrives_PersonPicker_ToolTip");
    /// <summary>
    /// Six column keys follow: Person, Frequency, Amount, Pledged, Given and Status.
    /// ColumnFrequency and ColumnStatus are separate entries from the Freq and Status keys below,
    /// so editing a column heading leaves those texts unchanged.
    /// </summary>
    public static string GivingDrives_ColumnPerson => Get("GivingDrives_ColumnPerson");
    public static string GivingDrives_ColumnFrequency => Get("GivingDrives_ColumnFrequency");
    public static string GivingDrives_ColumnAmount => Get("GivingDrives_ColumnAmount");
    public static string GivingDrives_ColumnPledged => Get("GivingDrives_ColumnPledged");
    public static string GivingDrives_ColumnGiven => Get("GivingDrives_ColumnGiven");
    public static string GivingDrives_ColumnStatus => Get("GivingDrives_ColumnStatus");
    /// <summary>
    /// Five frequency keys follow: Once, Weekly, Biweekly, Monthly and Semiannual. This class maps
    /// none of them to a number or enum value; each is only a text lookup.
    /// </summary>
    public static string GivingDrives_FreqOnce => Get("GivingDrives_FreqOnce");
    public static string GivingDrives_FreqWeekly => Get("GivingDrives_FreqWeekly");
    public static string GivingDrives_FreqBiweekly => Get("GivingDrives_FreqBiweekly");
    public static string GivingDrives_FreqMonthly => Get("GivingDrives_FreqMonthly");
    public static string GivingDrives_FreqSemiannual => Get("GivingDrives_FreqSemiannual");
    /// <summary>
    /// Two status keys, Active and Cancelled. Like the frequency keys, they are plain text lookups
    /// with no value attached in this class.
    /// </summary>
    public static string GivingDrives_StatusActive => Get("GivingDrives_StatusActive");
    public static string GivingDrives_StatusCancelled => Get("GivingDrives_StatusCancelled");
    public static string GivingDrives_Empty => Get("GivingDrives_Empty");
    /// <summary>
    /// Seven keys are named Need followed by Name, Fund, Dates, Goal, Person, Amount or Frequency.
    /// This class performs no checks of its own; it only returns the text for each key.
    /// </summary>
    public static string GivingDrives_NeedName => Get("GivingDrives_NeedName");
    public static string GivingDrives_NeedFund => Get("GivingDrives_NeedFund");
    public static string GivingDrives_NeedDates => Get("GivingDrives_NeedDates");
    public static string GivingDrives_NeedGoal => Get("GivingDrives_NeedGoal");
    public static string GivingDrives_NeedPerson => Get("GivingDrives_NeedPerson");
    public static string GivingDrives_NeedAmount => Get("GivingDrives_NeedAmount");
    public static string GivingDrives_NeedFrequency => Get("GivingDrives_NeedFrequency");
    /// <summary>
    /// Saved, PledgeSaved and PledgeCancelled are three distinct literals. PledgeCancelled is also
    /// separate from StatusCancelled above and ConfirmCancel below, so each of these entries is
    /// edited on its own.
    /// </summary>
    public static string GivingDrives_Saved => Get("GivingDrives_Saved");
    public static string GivingDrives_PledgeSaved => Get("GivingDrives_PledgeSaved");
    public static string GivingDrives_PledgeCancelled => Get("GivingDrives_PledgeCancelled");
    public static string GivingDrives_ViewOnly => Get("GivingDrives_ViewOnly");
    /// <summary>
    /// ConfirmCancel, ConfirmCancelTitle and KeepPledge are adjacent but independent lookups.
    /// Nothing here ties them together, so a caller that shows them together reads each one
    /// separately.
    /// </summary>
    public static string GivingDrives_ConfirmCancel => Get("GivingDrives_ConfirmCancel");
    public static string GivingDrives_ConfirmCancelTitle => Get("GivingDrives_ConfirmCancelTitle");
    public static string GivingDrives_KeepPledge => Get("GivingDrives_KeepPledge");
    public static string GivingDrives_NoFunds => Get("GivingDrives_NoFunds");
    public static string GivingDrives_DbError => Get("GivingDrives_DbError");
    public static string GivingDrives_SelectDrive => Get("GivingDrives_SelectDrive");
    public static string GivingDrives_NeedActive => Get("GivingDrives_NeedActive");
    public static string GivingDrives_PublishedOff => Get("GivingDrives_PublishedOff");
    /// <summary>
    /// Get receives only the key, so no amount or date reaches the lookup. Any value shown
    /// alongside GoalLine or NoGoal has to be added by the caller after the text is returned.
    /// </summary>
    public static string GivingDrives_GoalLine => Get("GivingDrives_GoalLine");
    public static string GivingDrives_NoGoal => Get("GivingDrives_NoGoal");
    public static string GivingDrives_StatementHeading => Get("GivingDrives_StatementHeading");
    public static string GivingDrives_StatementNote => Get("GivingDrives_StatementNote");
    /// <summary>
    /// GivingDrives_Help closes the GivingDrives_ group. The GivingDrivesHelp_ keys that follow
    /// have the underscore after Help, so a search for the GivingDrives_ prefix does not match
    /// them.
    /// </summary>
    public static string GivingDrives_Help => Get("GivingDrives_Help");
    /// <summary>
    /// Ten keys carry the GivingDrivesHelp_ prefix. The Annunciate, UserManual and CloseHelp
    /// buttons each have both _Text and _ToolTip, while the last button has only a _Text key.
    /// </summary>
    public static string GivingDrivesHelp_Form_Text => Get("GivingDrivesHelp_Form_Text");
    public static string GivingDrivesHelp_LabelPageTitle_Text => Get("GivingDrivesHelp_LabelPageTitle_Text");
    public static string GivingDrivesHelp_LabelBrand_Text => Get("GivingDrivesHelp_LabelBrand_Text");
    public static string GivingDrivesHelp_ButtonAnnunciateHelp_Text => Get("GivingDrivesHelp_ButtonAnnunciateHelp_Text");
    public static string GivingDrivesHelp_ButtonAnnunciateHelp_ToolTip => Get("GivingDrivesHelp_ButtonAnnunciateHelp_ToolTip");
    public static string GivingDrivesHelp_ButtonUserManual_Text => Get("GivingDrivesHelp_ButtonUserManual_Text");
    public static string GivingDrivesHelp_ButtonUserManual_ToolTip => Get("GivingDrivesHelp_ButtonUserManual_ToolTip");
    public static string GivingDrivesHelp_ButtonCloseHelp_Text => Get("GivingDrivesHelp_ButtonCloseHelp_Text");
    public static string GivingDrivesHelp_ButtonCloseHelp_ToolTip => Get("GivingDrivesHelp_ButtonCloseHelp_ToolTip");
    public static string GivingDrivesHelp_ButtonAskLorleVel_Text => Get("GivingDrivesHelp_ButtonAskLorleVel_Text");
    /// <summary>
    /// Thirty-five keys with the GivingLink_ prefix run from here to GivingLink_Help.
    /// </summary>
    public static string GivingLink_Form_Text => Get("GivingLink_Form_Text");
    public static string GivingLink_LabelBrand_Text => Get("GivingLink_LabelBrand_Text");
    public static string GivingLink_LabelPageTitle_Text => Get("GivingLink_LabelPageTitle_Text");
    public static string GivingLink_ButtonOpen_Text => Get("GivingLink_ButtonOpen_Text");
    public static string GivingLink_ButtonClose_Text => Get("GivingLink_ButtonClose_Text");
    public static string GivingLink_ButtonHelp_Text => Get("GivingLink_ButtonHelp_Text");
    /// <summary>
    /// ButtonHelp has a _Text key and an _AccessibleName key. AccessibleName appears as a suffix
    /// only on this key in the class, and it is a separate entry from the visible caption.
    /// </summary>
    public static string GivingLink_ButtonHelp_AccessibleName => Get("GivingLink_ButtonHelp_AccessibleName");
    /// <summary>
    /// The seven button keys from ButtonCopy to ButtonSaveLink have only _Text keys here, with no
    /// _ToolTip companions.
    /// </summary>
    public static string GivingLink_ButtonCopy_Text => Get("GivingLink_ButtonCopy_Text");
    public static string GivingLink_ButtonPrintPng_Text => Get("GivingLink_ButtonPrintPng_Text");
    public static string GivingLink_ButtonSlidePng_Text => Get("GivingLink_ButtonSlidePng_Text");
    public static string GivingLink_ButtonPrint_Text => Get("GivingLink_ButtonPrint_Text");
    public static string GivingLink_ButtonLibrary_Text => Get("GivingLink_ButtonLibrary_Text");
    public static string GivingLink_ButtonSavePage_Text => Get("GivingLink_ButtonSavePage_Text");
    public static string GivingLink_ButtonSaveLink_Text => Get("GivingLink_ButtonSaveLink_Text");
    public static string GivingLink_LabelPage_Text => Get("GivingLink_LabelPage_Text");
    public static string GivingLink_LabelLink_Text => Get("GivingLink_LabelLink_Text");
    public static string GivingLink_LabelExternal_Text => Get("GivingLink_LabelExternal_Text");
    /// <summary>
    /// From here to GivingLink_Help the names have no control segment. Each is still read exactly
    /// like the button and label keys, so the naming split has no effect on lookup.
    /// </summary>
    public static string GivingLink_AllFunds => Get("GivingLink_AllFunds");
    public static string GivingLink_GiveOnline => Get("GivingLink_GiveOnline");
    public static string GivingLink_StripeNote => Get("GivingLink_StripeNote");
    public static string GivingLink_AllFundsNote => Get("GivingLink_AllFundsNote");
    public static string GivingLink_TithelyNote => Get("GivingLink_TithelyNote");
    public static string GivingLink_WebsiteMissing => Get("GivingLink_WebsiteMissing");
    /// <summary>
    /// Copied, PageSaved, LinkSaved and LibrarySaved are four separate keys. LibrarySaved,
    /// LibraryTitle and LibraryFailed share the Library stem without sharing an entry.
    /// </summary>
    public static string GivingLink_Copied => Get("GivingLink_Copied");
    public static string GivingLink_PageSaved => Get("GivingLink_PageSaved");
    public static string GivingLink_LinkSaved => Get("GivingLink_LinkSaved");
    public static string GivingLink_LibrarySaved => Get("GivingLink_LibrarySaved");
    public static string GivingLink_LibraryTitle => Get("GivingLink_LibraryTitle");
    public static string GivingLink_LibraryFailed => Get("GivingLink_LibraryFailed");
    public static string GivingLink_BadUrl => Get("GivingLink_BadUrl");
    public static string GivingLink_NoLink => Get("GivingLink_NoLink");
    public static string GivingLink_SaveFailed => Get("GivingLink_SaveFailed");
    public static string GivingLink_PngFilter => Get("GivingLink_PngFilter");
    public static string GivingLink_PrintTitle => Get("GivingLink_PrintTitle");
    public static string GivingLink_Help => Get("GivingLink_Help");
    /// <summary>
    /// Phone_CheckThisNumber is the only key with the Phone prefix in this class.
    /// </summary>
    public static string Phone_CheckThisNumber => Get("Phone_CheckThisNumber");
    /// <summary>
    /// Sixty-one keys with the Splash prefix run to the end. Seven are named Starting,
    /// LoadingSettings, ConnectingDatabase, PreparingDatabase or Opening followed by a target, and
    /// fifty-four are named Step.
    /// </summary>
    public static string Splash_Starting => Get("Splash_Starting");
    public static string Splash_LoadingSettings => Get("Splash_LoadingSettings");
    public static string Splash_ConnectingDatabase => Get("Splash_ConnectingDatabase");
    public static string Splash_PreparingDatabase => Get("Splash_PreparingDatabase");
    public static string Splash_OpeningSignIn => Get("Splash_OpeningSignIn");
    public static string Splash_OpeningKiosk => Get("Splash_OpeningKiosk");
    public static string Splash_OpeningCalendar => Get("Splash_OpeningCalendar");
    /// <summary>
    /// The Step keys are declared as one run, but declaration order carries no meaning at runtime.
    /// Nothing in this class numbers them or exposes them as a sequence, so any order in which they
    /// are shown comes from the code that reads them.
    /// </summary>
    public static string Splash_StepPeople => Get("Splash_StepPeople");
    public static string Splash_StepOfferings => Get("Splash_StepOfferings");
    public static string Splash_StepGiving => Get("Splash_StepGiving");
    public static string Splash_StepExpenses => Get("Splash_StepExpenses");
    public static string Splash_StepMedia => Get("Splash_StepMedia");
    public static string Splash_StepWorshipPlans => Get("Splash_StepWorshipPlans");
    public static string Splash_StepContact => Get("Splash_StepContact");
    public static string Splash_StepNotificationPc => Get("Splash_StepNotificationPc");
    public static string Splash_StepVisitorWelcome => Get("Splash_StepVisitorWelcome");
    public static string Splash_StepUsers => Get("Splash_StepUsers");
    public static string Splash_StepRoles => Get("Splash_StepRoles");
    public static string Splash_StepPrayer => Get("Splash_StepPrayer");
    public static string Splash_StepWebsiteForms => Get("Splash_StepWebsiteForms");
    /// <summary>
    /// FacilityRooms here and Rooms further down pass different literals. Editing the text of one
    /// leaves the other unchanged.
    /// </summary>
    public static string Splash_StepFamilyInfo => Get("Splash_StepFamilyInfo");
    public static string Splash_StepEvents => Get("Splash_StepEvents");
    public static string Splash_StepFacilities => Get("Splash_StepFacilities");
    public static string Splash_StepFacilityRooms => Get("Splash_StepFacilityRooms");
    public static string Splash_StepReservations => Get("Splash_StepReservations");
    public static string Splash_StepMinutes => Get("Splash_StepMinutes");
    public static string Splash_StepDeacons => Get("Splash_StepDeacons");
    public static string Splash_StepDeaconRotation => Get("Splash_StepDeaconRotation");
    public static string Splash_StepStaff => Get("Splash_StepStaff");
    public static string Splash_StepTrustees => Get("Splash_StepTrustees");
    public static string Splash_StepNotifications => Get("Splash_StepNotifications");
    /// <summary>
    /// Birthdays and Anniversaries here and BirthdayLinks and AnniversaryLinks below are four
    /// distinct keys, each with its own entry.
    /// </summary>
    public static string Splash_StepBirthdays => Get("Splash_StepBirthdays");
    public static string Splash_StepAnniversaries => Get("Splash_StepAnniversaries");
    public static string Splash_StepChildren => Get("Splash_StepChildren");
    /// <summary>
    /// Splash_StepPickup and Splash_StepPickups on the next line differ only by a trailing s. Both
    /// compile, so a caller that picks the wrong one gets the other entry without any error.
    /// </summary>
    public static string Splash_StepPickup => Get("Splash_StepPickup");
    public static string Splash_StepPickups => Get("Splash_StepPickups");
    public static string Splash_StepCheckIn => Get("Splash_StepCheckIn");
    public static string Splash_StepCheckInHistory => Get("Splash_StepCheckInHistory");
    public static string Splash_StepRooms => Get("Splash_StepRooms");
    public static string Splash_StepTeachers => Get("Splash_StepTeachers");
    public static string Splash_StepTeacherLinks => Get("Splash_StepTeacherLinks");
    public static string Splash_StepBirthdayLinks => Get("Splash_StepBirthdayLinks");
    public static string Splash_StepAnniversaryLinks => Get("Splash_StepAnniversaryLinks");
    public static string Splash_StepVisitors => Get("Splash_StepVisitors");
    public static string Splash_StepVisitorAttendance => Get("Splash_StepVisitorAttendance");
    public static string Splash_StepVisitation => Get("Splash_StepVisitation");
    public static string Splash_StepAuthLevels => Get("Splash_StepAuthLevels");
    public static string Splash_StepMemberAuth => Get("Splash_StepMemberAuth");
    public static string Splash_StepSundaySchool => Get("Splash_StepSundaySchool");
    public static string Splash_StepWorshipAttendance => Get("Splash_StepWorshipAttendance");
    public static string Splash_StepHeadcount => Get("Splash_StepHeadcount");
    public static string Splash_StepTeams => Get("Splash_StepTeams");
    public static string Splash_StepVolunteers => Get("Splash_StepVolunteers");
    public static string Splash_StepNursery => Get("Splash_StepNursery");
    public static string Splash_StepSecurity => Get("Splash_StepSecurity");
    public static string Splash_StepServing => Get("Splash_StepServing");
    public static string Splash_StepMilitary => Get("Splash_StepMilitary");
    public static string Splash_StepMilestones => Get("Splash_StepMilestones");
    public static string Splash_StepYearPlan => Get("Splash_StepYearPlan");
    public static string Splash_StepVbs => Get("Splash_StepVbs");
    /// <summary>
    /// Splash_StepOverdue ends the list. A new entry is added the same way: a static string
    /// property whose body passes its own name to Get as the literal.
    /// </summary>
    public static string Splash_StepOverdue => Get("Splash_StepOverdue");
}
