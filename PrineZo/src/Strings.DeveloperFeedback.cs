/*
 * Gives 271 read-only static string properties on Strings. Each one hands a fixed literal key to
 * the class's static Get method and returns what Get gives back. No property has a setter or a
 * backing field, so every read calls Get again and nothing is stored here. Keys share prefixes
 * such as Preview_, CheckIn_, Developer_, Feedback_ and TeamSetup_, and every literal is spelled
 * exactly like the property that passes it. Callers only read properties, so no call order applies
 * beyond Get being usable at the moment of the read.
 */
using System.Resources;

namespace PrineZo
{
    public static partial class Strings
    {
        /// <summary>
        /// First of 30 Preview_ properties, which run through Preview_Help. The key is a
        /// hand-written literal that only matches the property name by spelling. A rename tool
        /// changes the property name but not the quoted key, so after a rename the literal must be
        /// edited by hand to keep the two in step.
        /// </summary>
        public static string Preview_LabelPageTitle_Text
        {
            get
            {
                // The result is not cached. Reading Strings.Preview_LabelPageTitle_Text twice
                // calls Get("Preview_LabelPageTitle_Text") twice, so if Get's answer for that key
                // changes between the reads, the second read sees the new value.
                return Get("Preview_LabelPageTitle_Text");
            }
        }

        /// <summary>
        /// Properties are static and get-only, so callers read Strings.Preview_Form_Text without
        /// any instance. Assigning to it is a compile error, so any change to the text has to
        /// happen in whatever Get consults.
        /// </summary>
        public static string Preview_Form_Text
        {
            get
            {
                return Get("Preview_Form_Text");
            }
        }

        public static string Preview_LabelSlides_Text
        {
            get
            {
                return Get("Preview_LabelSlides_Text");
            }
        }

        public static string Preview_ButtonUp_Text
        {
            get
            {
                return Get("Preview_ButtonUp_Text");
            }
        }

        public static string Preview_ButtonDown_Text
        {
            get
            {
                return Get("Preview_ButtonDown_Text");
            }
        }

        public static string Preview_ButtonPicture_Text
        {
            get
            {
                return Get("Preview_ButtonPicture_Text");
            }
        }

        public static string Preview_ButtonClear_Text
        {
            get
            {
                return Get("Preview_ButtonClear_Text");
            }
        }

        public static string Preview_ButtonGenerate_Text
        {
            get
            {
                return Get("Preview_ButtonGenerate_Text");
            }
        }

        public static string Preview_ButtonHelp_Text
        {
            get
            {
                return Get("Preview_ButtonHelp_Text");
            }
        }

        /// <summary>
        /// Preview_ButtonHelp_AccessibleName is the only _AccessibleName key in this group. It is a
        /// separate key from Preview_ButtonHelp_Text just above, so the two values are fetched
        /// independently and can differ.
        /// </summary>
        public static string Preview_ButtonHelp_AccessibleName
        {
            get
            {
                return Get("Preview_ButtonHelp_AccessibleName");
            }
        }

        public static string Preview_ButtonClose_Text
        {
            get
            {
                return Get("Preview_ButtonClose_Text");
            }
        }

        public static string Preview_ButtonAdd_Text
        {
            get
            {
                return Get("Preview_ButtonAdd_Text");
            }
        }

        public static string Preview_ButtonRemove_Text
        {
            get
            {
                return Get("Preview_ButtonRemove_Text");
            }
        }

        /// <summary>
        /// From here to the end of the Preview_ group the keys have no _Text suffix. The suffix is
        /// simply part of the literal, so "Preview_PictureChosen" is the whole key Get receives,
        /// with nothing appended.
        /// </summary>
        public static string Preview_PictureChosen
        {
            get
            {
                return Get("Preview_PictureChosen");
            }
        }

        public static string Preview_PictureNeedsPhoto
        {
            get
            {
                return Get("Preview_PictureNeedsPhoto");
            }
        }

        /// <summary>
        /// The eleven slide keys, Preview_SlideCaption through Preview_SlideNews, are all siblings.
        /// A new slide label needs its own property with a literal of the same spelling, plus a
        /// value that Get can return for that key.
        /// </summary>
        public static string Preview_SlideCaption
        {
            get
            {
                return Get("Preview_SlideCaption");
            }
        }

        public static string Preview_SlideWelcome
        {
            get
            {
                return Get("Preview_SlideWelcome");
            }
        }

        public static string Preview_SlideSlogan
        {
            get
            {
                return Get("Preview_SlideSlogan");
            }
        }

        public static string Preview_SlideSermon
        {
            get
            {
                return Get("Preview_SlideSermon");
            }
        }

        public static string Preview_SlideAttendance
        {
            get
            {
                return Get("Preview_SlideAttendance");
            }
        }

        public static string Preview_SlideDeacon
        {
            get
            {
                return Get("Preview_SlideDeacon");
            }
        }

        public static string Preview_SlideDeaconsMeeting
        {
            get
            {
                return Get("Preview_SlideDeaconsMeeting");
            }
        }

        public static string Preview_SlidePrayer
        {
            get
            {
                return Get("Preview_SlidePrayer");
            }
        }

        public static string Preview_SlideVoices
        {
            get
            {
                return Get("Preview_SlideVoices");
            }
        }

        public static string Preview_SlideNursery
        {
            get
            {
                return Get("Preview_SlideNursery");
            }
        }

        public static string Preview_SlideChurch
        {
            get
            {
                return Get("Preview_SlideChurch");
            }
        }

        public static string Preview_SlideMilitary
        {
            get
            {
                return Get("Preview_SlideMilitary");
            }
        }

        public static string Preview_SlideNews
        {
            get
            {
                return Get("Preview_SlideNews");
            }
        }

        public static string Preview_Note
        {
            get
            {
                return Get("Preview_Note");
            }
        }

        /// <summary>
        /// Preview_Help closes the Preview_ group. Like every property here it only forwards its
        /// key, so any formatting or placeholders in the returned text are handled by the caller,
        /// not in this file.
        /// </summary>
        public static string Preview_Help
        {
            get
            {
                return Get("Preview_Help");
            }
        }

        /// <summary>
        /// First of the AddPerson_ keys: 14 here through AddPerson_NeedFields, and one more,
        /// AddPerson_Password, declared after the PersonName_ group. Declaration order has no
        /// effect at run time, since each getter works alone.
        /// </summary>
        public static string AddPerson_NewHousehold
        {
            get
            {
                return Get("AddPerson_NewHousehold");
            }
        }

        public static string AddPerson_AddAnother
        {
            get
            {
                return Get("AddPerson_AddAnother");
            }
        }

        public static string AddPerson_Done
        {
            get
            {
                return Get("AddPerson_Done");
            }
        }

        public static string AddPerson_Prefix
        {
            get
            {
                return Get("AddPerson_Prefix");
            }
        }

        public static string AddPerson_Middle
        {
            get
            {
                return Get("AddPerson_Middle");
            }
        }

        public static string AddPerson_Suffix
        {
            get
            {
                return Get("AddPerson_Suffix");
            }
        }

        public static string AddPerson_Gender
        {
            get
            {
                return Get("AddPerson_Gender");
            }
        }

        public static string AddPerson_BirthDate
        {
            get
            {
                return Get("AddPerson_BirthDate");
            }
        }

        /// <summary>
        /// AddPerson_Male and AddPerson_Female are two plain keys. Nothing here ties them to any
        /// gender value stored elsewhere; the mapping, if any, is in the code that reads them.
        /// </summary>
        public static string AddPerson_Male
        {
            get
            {
                return Get("AddPerson_Male");
            }
        }

        public static string AddPerson_Female
        {
            get
            {
                return Get("AddPerson_Female");
            }
        }

        public static string AddPerson_SharedAddressTitle
        {
            get
            {
                return Get("AddPerson_SharedAddressTitle");
            }
        }

        public static string AddPerson_SharedAddress
        {
            get
            {
                return Get("AddPerson_SharedAddress");
            }
        }

        public static string AddPerson_AddressKept
        {
            get
            {
                return Get("AddPerson_AddressKept");
            }
        }

        public static string AddPerson_NeedFields
        {
            get
            {
                return Get("AddPerson_NeedFields");
            }
        }

        /// <summary>
        /// The six PersonName_ keys start here. Missing first, missing last and missing both are
        /// three distinct keys, so a caller picks one of three texts rather than building a
        /// combined one in this file.
        /// </summary>
        public static string PersonName_MissingFirst
        {
            get
            {
                return Get("PersonName_MissingFirst");
            }
        }

        public static string PersonName_MissingLast
        {
            get
            {
                return Get("PersonName_MissingLast");
            }
        }

        public static string PersonName_MissingBoth
        {
            get
            {
                return Get("PersonName_MissingBoth");
            }
        }

        public static string PersonName_ImportSkipped
        {
            get
            {
                return Get("PersonName_ImportSkipped");
            }
        }

        /// <summary>
        /// PersonName_ImportRow and PersonName_ImportMore are fetched as raw strings with no
        /// arguments. If the text holds placeholders, the caller must fill them in after the read.
        /// </summary>
        public static string PersonName_ImportRow
        {
            get
            {
                return Get("PersonName_ImportRow");
            }
        }

        public static string PersonName_ImportMore
        {
            get
            {
                return Get("PersonName_ImportMore");
            }
        }

        /// <summary>
        /// AddPerson_Password has the AddPerson_ prefix but sits after the PersonName_ keys.
        /// Grouping by prefix is only a naming habit; moving the property next to its siblings
        /// would change nothing about the value returned.
        /// </summary>
        public static string AddPerson_Password
        {
            get
            {
                return Get("AddPerson_Password");
            }
        }

        /// <summary>
        /// Nine Visitor_ keys start here and run through Visitor_SavedFamily. The five
        /// Visitor_Heard keys (Friend, Website, DriveBy, Invitation, Other) are separate
        /// properties, so adding a choice means adding a property rather than extending a list in
        /// this file.
        /// </summary>
        public static string Visitor_HowHeard
        {
            get
            {
                return Get("Visitor_HowHeard");
            }
        }

        public static string Visitor_FirstVisit
        {
            get
            {
                return Get("Visitor_FirstVisit");
            }
        }

        public static string Visitor_Flag
        {
            get
            {
                return Get("Visitor_Flag");
            }
        }

        public static string Visitor_HeardFriend
        {
            get
            {
                return Get("Visitor_HeardFriend");
            }
        }

        public static string Visitor_HeardWebsite
        {
            get
            {
                return Get("Visitor_HeardWebsite");
            }
        }

        public static string Visitor_HeardDriveBy
        {
            get
            {
                return Get("Visitor_HeardDriveBy");
            }
        }

        public static string Visitor_HeardInvitation
        {
            get
            {
                return Get("Visitor_HeardInvitation");
            }
        }

        public static string Visitor_HeardOther
        {
            get
            {
                return Get("Visitor_HeardOther");
            }
        }

        /// <summary>
        /// Visitor_SavedFamily ends the Visitor_ group. The next property begins the CheckIn_ keys,
        /// so both groups can be found by searching for their prefix.
        /// </summary>
        public static string Visitor_SavedFamily
        {
            get
            {
                return Get("Visitor_SavedFamily");
            }
        }

        /// <summary>
        /// The 32 CheckIn_ keys run from here to CheckIn_CardPrinted. Field-label keys such as
        /// CheckIn_Allergies and CheckIn_Medical and status keys such as CheckIn_CheckedIn share
        /// one flat prefix, with no nesting in the key itself.
        /// </summary>
        public static string CheckIn_FamilyCard
        {
            get
            {
                return Get("CheckIn_FamilyCard");
            }
        }

        public static string CheckIn_ChildRecord
        {
            get
            {
                return Get("CheckIn_ChildRecord");
            }
        }

        public static string CheckIn_Allergies
        {
            get
            {
                return Get("CheckIn_Allergies");
            }
        }

        public static string CheckIn_Medical
        {
            get
            {
                return Get("CheckIn_Medical");
            }
        }

        public static string CheckIn_Class
        {
            get
            {
                return Get("CheckIn_Class");
            }
        }

        public static string CheckIn_Room
        {
            get
            {
                return Get("CheckIn_Room");
            }
        }

        /// <summary>
        /// The four CheckIn_Pickup keys (First, Last, Phone, Relation) are separate from
        /// CheckIn_First and CheckIn_Last declared further down. They use different literals, so
        /// each pair can hold different text.
        /// </summary>
        public static string CheckIn_PickupFirst
        {
            get
            {
                return Get("CheckIn_PickupFirst");
            }
        }

        public static string CheckIn_PickupLast
        {
            get
            {
                return Get("CheckIn_PickupLast");
            }
        }

        public static string CheckIn_PickupPhone
        {
            get
            {
                return Get("CheckIn_PickupPhone");
            }
        }

        public static string CheckIn_PickupRelation
        {
            get
            {
                return Get("CheckIn_PickupRelation");
            }
        }

        public static string CheckIn_SaveChild
        {
            get
            {
                return Get("CheckIn_SaveChild");
            }
        }

        public static string CheckIn_Cancel
        {
            get
            {
                return Get("CheckIn_Cancel");
            }
        }

        public static string CheckIn_YourFamily
        {
            get
            {
                return Get("CheckIn_YourFamily");
            }
        }

        public static string CheckIn_First
        {
            get
            {
                return Get("CheckIn_First");
            }
        }

        public static string CheckIn_Last
        {
            get
            {
                return Get("CheckIn_Last");
            }
        }

        public static string CheckIn_Find
        {
            get
            {
                return Get("CheckIn_Find");
            }
        }

        public static string CheckIn_VisualOnly
        {
            get
            {
                return Get("CheckIn_VisualOnly");
            }
        }

        /// <summary>
        /// The key here really is "CheckIn_CheckIn", with the prefix repeated. The literal must
        /// keep both halves to match the property; shortening it to "CheckIn" would ask Get for a
        /// different key.
        /// </summary>
        public static string CheckIn_CheckIn
        {
            get
            {
                return Get("CheckIn_CheckIn");
            }
        }

        public static string CheckIn_CheckOut
        {
            get
            {
                return Get("CheckIn_CheckOut");
            }
        }

        public static string CheckIn_PrintTag
        {
            get
            {
                return Get("CheckIn_PrintTag");
            }
        }

        public static string CheckIn_NewCard
        {
            get
            {
                return Get("CheckIn_NewCard");
            }
        }

        public static string CheckIn_AddChild
        {
            get
            {
                return Get("CheckIn_AddChild");
            }
        }

        public static string CheckIn_EditChild
        {
            get
            {
                return Get("CheckIn_EditChild");
            }
        }

        public static string CheckIn_FirstTime
        {
            get
            {
                return Get("CheckIn_FirstTime");
            }
        }

        public static string CheckIn_None
        {
            get
            {
                return Get("CheckIn_None");
            }
        }

        public static string CheckIn_PickChild
        {
            get
            {
                return Get("CheckIn_PickChild");
            }
        }

        /// <summary>
        /// CheckIn_CheckedIn and CheckIn_CheckedOut differ from CheckIn_CheckIn and
        /// CheckIn_CheckOut by a single suffix. Copying one getter to make another needs care so
        /// that the literal is changed together with the property name.
        /// </summary>
        public static string CheckIn_CheckedIn
        {
            get
            {
                return Get("CheckIn_CheckedIn");
            }
        }

        public static string CheckIn_CheckedOut
        {
            get
            {
                return Get("CheckIn_CheckedOut");
            }
        }

        public static string CheckIn_NeedPickup
        {
            get
            {
                return Get("CheckIn_NeedPickup");
            }
        }

        public static string CheckIn_Printed
        {
            get
            {
                return Get("CheckIn_Printed");
            }
        }

        public static string CheckIn_NeedFamily
        {
            get
            {
                return Get("CheckIn_NeedFamily");
            }
        }

        public static string CheckIn_CardPrinted
        {
            get
            {
                return Get("CheckIn_CardPrinted");
            }
        }

        /// <summary>
        /// Main_ButtonDeveloper_Text and Main_ButtonDeveloper_ToolTip form a _Text/_ToolTip pair.
        /// Each has its own key, so one can be edited without touching the other.
        /// </summary>
        public static string Main_ButtonDeveloper_Text
        {
            get
            {
                return Get("Main_ButtonDeveloper_Text");
            }
        }

        public static string Main_ButtonDeveloper_ToolTip
        {
            get
            {
                return Get("Main_ButtonDeveloper_ToolTip");
            }
        }

        /// <summary>
        /// First of 65 Developer_ keys, which run through Developer_MsgGrokReminder. The suffix
        /// shows the kind of value: _Text, _ToolTip, _Title and _Placeholder are all just parts of
        /// distinct literal keys.
        /// </summary>
        public static string Developer_Form_Text
        {
            get
            {
                return Get("Developer_Form_Text");
            }
        }

        public static string Developer_LabelBrand_Text
        {
            get
            {
                return Get("Developer_LabelBrand_Text");
            }
        }

        public static string Developer_LabelPageTitle_Text
        {
            get
            {
                return Get("Developer_LabelPageTitle_Text");
            }
        }

        public static string Developer_CardWorkflow_Title
        {
            get
            {
                return Get("Developer_CardWorkflow_Title");
            }
        }

        /// <summary>
        /// Many Developer_ buttons come as a _Text/_ToolTip pair, as here with
        /// Developer_ButtonCapture. Adding a button with a tooltip means adding two properties,
        /// each passing its own full key.
        /// </summary>
        public static string Developer_ButtonCapture_Text
        {
            get
            {
                return Get("Developer_ButtonCapture_Text");
            }
        }

        public static string Developer_ButtonCapture_ToolTip
        {
            get
            {
                return Get("Developer_ButtonCapture_ToolTip");
            }
        }

        public static string Developer_CardTest_Title
        {
            get
            {
                return Get("Developer_CardTest_Title");
            }
        }

        public static string Developer_ButtonTestRun_Text
        {
            get
            {
                return Get("Developer_ButtonTestRun_Text");
            }
        }

        public static string Developer_ButtonTestRun_ToolTip
        {
            get
            {
                return Get("Developer_ButtonTestRun_ToolTip");
            }
        }

        public static string Developer_ButtonTestWalk_Text
        {
            get
            {
                return Get("Developer_ButtonTestWalk_Text");
            }
        }

        public static string Developer_ButtonTestWalk_ToolTip
        {
            get
            {
                return Get("Developer_ButtonTestWalk_ToolTip");
            }
        }

        public static string Developer_CheckSkipScreenshots_Text
        {
            get
            {
                return Get("Developer_CheckSkipScreenshots_Text");
            }
        }

        public static string Developer_CheckSkipScreenshots_ToolTip
        {
            get
            {
                return Get("Developer_CheckSkipScreenshots_ToolTip");
            }
        }

        public static string Developer_ButtonCheckIn_Text
        {
            get
            {
                return Get("Developer_ButtonCheckIn_Text");
            }
        }

        public static string Developer_ButtonCheckIn_ToolTip
        {
            get
            {
                return Get("Developer_ButtonCheckIn_ToolTip");
            }
        }

        public static string Developer_ButtonRebuildManual_Text
        {
            get
            {
                return Get("Developer_ButtonRebuildManual_Text");
            }
        }

        public static string Developer_ButtonRebuildManual_ToolTip
        {
            get
            {
                return Get("Developer_ButtonRebuildManual_ToolTip");
            }
        }

        public static string Developer_CardTools_Title
        {
            get
            {
                return Get("Developer_CardTools_Title");
            }
        }

        public static string Developer_LabelSolution_Text
        {
            get
            {
                return Get("Developer_LabelSolution_Text");
            }
        }

        public static string Developer_ButtonBrowse_Text
        {
            get
            {
                return Get("Developer_ButtonBrowse_Text");
            }
        }

        public static string Developer_ButtonOpenVs_Text
        {
            get
            {
                return Get("Developer_ButtonOpenVs_Text");
            }
        }

        public static string Developer_ButtonOpenVs_ToolTip
        {
            get
            {
                return Get("Developer_ButtonOpenVs_ToolTip");
            }
        }

        public static string Developer_ButtonRebuildSolution_Text
        {
            get
            {
                return Get("Developer_ButtonRebuildSolution_Text");
            }
        }

        public static string Developer_ButtonRebuildSolution_ToolTip
        {
            get
            {
                return Get("Developer_ButtonRebuildSolution_ToolTip");
            }
        }

        public static string Developer_LabelGrokAccount_Text
        {
            get
            {
                return Get("Developer_LabelGrokAccount_Text");
            }
        }

        public static string Developer_ButtonOpenGrok_Text
        {
            get
            {
                return Get("Developer_ButtonOpenGrok_Text");
            }
        }

        public static string Developer_ButtonOpenGrok_ToolTip
        {
            get
            {
                return Get("Developer_ButtonOpenGrok_ToolTip");
            }
        }

        public static string Developer_LabelGrokLaunch_Text
        {
            get
            {
                return Get("Developer_LabelGrokLaunch_Text");
            }
        }

        /// <summary>
        /// Developer_GrokLaunch_Placeholder is the only _Placeholder key in the document. Like the
        /// others it returns whatever Get yields, so the text is not fixed here.
        /// </summary>
        public static string Developer_GrokLaunch_Placeholder
        {
            get
            {
                return Get("Developer_GrokLaunch_Placeholder");
            }
        }

        public static string Developer_CheckCopyContext_Text
        {
            get
            {
                return Get("Developer_CheckCopyContext_Text");
            }
        }

        public static string Developer_CheckCopyContext_ToolTip
        {
            get
            {
                return Get("Developer_CheckCopyContext_ToolTip");
            }
        }

        public static string Developer_LabelBuildOutput_Text
        {
            get
            {
                return Get("Developer_LabelBuildOutput_Text");
            }
        }

        public static string Developer_CardPreview_Title
        {
            get
            {
                return Get("Developer_CardPreview_Title");
            }
        }

        public static string Developer_CardLog_Title
        {
            get
            {
                return Get("Developer_CardLog_Title");
            }
        }

        public static string Developer_ButtonCopy_Text
        {
            get
            {
                return Get("Developer_ButtonCopy_Text");
            }
        }

        public static string Developer_LinkFullLog_Text
        {
            get
            {
                return Get("Developer_LinkFullLog_Text");
            }
        }

        public static string Developer_ButtonClose_Text
        {
            get
            {
                return Get("Developer_ButtonClose_Text");
            }
        }

        public static string Developer_ButtonManage_Text
        {
            get
            {
                return Get("Developer_ButtonManage_Text");
            }
        }

        public static string Developer_CardPeople_Title
        {
            get
            {
                return Get("Developer_CardPeople_Title");
            }
        }

        public static string Developer_ButtonAssign_Text
        {
            get
            {
                return Get("Developer_ButtonAssign_Text");
            }
        }

        public static string Developer_ButtonRemove_Text
        {
            get
            {
                return Get("Developer_ButtonRemove_Text");
            }
        }

        public static string Developer_ButtonSave_Text
        {
            get
            {
                return Get("Developer_ButtonSave_Text");
            }
        }

        public static string Developer_LabelStatus_Text
        {
            get
            {
                return Get("Developer_LabelStatus_Text");
            }
        }

        public static string Developer_CheckDiscard_Text
        {
            get
            {
                return Get("Developer_CheckDiscard_Text");
            }
        }

        public static string Developer_LabelPrevious_Text
        {
            get
            {
                return Get("Developer_LabelPrevious_Text");
            }
        }

        public static string Developer_LabelNewCapture_Text
        {
            get
            {
                return Get("Developer_LabelNewCapture_Text");
            }
        }

        public static string Developer_LabelGitHub_Text
        {
            get
            {
                return Get("Developer_LabelGitHub_Text");
            }
        }

        /// <summary>
        /// The 18 Developer_Msg keys run from here to Developer_MsgGrokReminder. They have no _Text
        /// suffix, so a caller must use names such as Developer_MsgNoSolution exactly as written.
        /// </summary>
        public static string Developer_MsgNoSolution
        {
            get
            {
                return Get("Developer_MsgNoSolution");
            }
        }

        public static string Developer_MsgNoVisualStudio
        {
            get
            {
                return Get("Developer_MsgNoVisualStudio");
            }
        }

        public static string Developer_MsgNoGrok
        {
            get
            {
                return Get("Developer_MsgNoGrok");
            }
        }

        public static string Developer_MsgRebuildLocked
        {
            get
            {
                return Get("Developer_MsgRebuildLocked");
            }
        }

        public static string Developer_MsgNoChanges
        {
            get
            {
                return Get("Developer_MsgNoChanges");
            }
        }

        public static string Developer_MsgAuthFailed
        {
            get
            {
                return Get("Developer_MsgAuthFailed");
            }
        }

        public static string Developer_MsgPushRejected
        {
            get
            {
                return Get("Developer_MsgPushRejected");
            }
        }

        /// <summary>
        /// Developer_MsgCheckInOk and Developer_MsgConfirmCheckIn are separate keys even though
        /// both mention check-in. Each getter forwards only its own literal, and no key is derived
        /// from another.
        /// </summary>
        public static string Developer_MsgCheckInOk
        {
            get
            {
                return Get("Developer_MsgCheckInOk");
            }
        }

        public static string Developer_MsgLastDeveloper
        {
            get
            {
                return Get("Developer_MsgLastDeveloper");
            }
        }

        public static string Developer_MsgAssignDenied
        {
            get
            {
                return Get("Developer_MsgAssignDenied");
            }
        }

        public static string Developer_MsgBuildOk
        {
            get
            {
                return Get("Developer_MsgBuildOk");
            }
        }

        public static string Developer_MsgBuildFail
        {
            get
            {
                return Get("Developer_MsgBuildFail");
            }
        }

        public static string Developer_MsgConfirmCheckIn
        {
            get
            {
                return Get("Developer_MsgConfirmCheckIn");
            }
        }

        public static string Developer_MsgRebuildWaiting
        {
            get
            {
                return Get("Developer_MsgRebuildWaiting");
            }
        }

        public static string Developer_MsgRebuildStarted
        {
            get
            {
                return Get("Developer_MsgRebuildStarted");
            }
        }

        public static string Developer_MsgCaptureStarted
        {
            get
            {
                return Get("Developer_MsgCaptureStarted");
            }
        }

        public static string Developer_MsgCredentialRefused
        {
            get
            {
                return Get("Developer_MsgCredentialRefused");
            }
        }

        public static string Developer_MsgGrokReminder
        {
            get
            {
                return Get("Developer_MsgGrokReminder");
            }
        }

        /// <summary>
        /// Two UserManager_ keys come before the 15 SignInMail_ keys. The group boundary is only
        /// the prefix, so searching for "SignInMail_" finds every property in that group.
        /// </summary>
        public static string UserManager_ButtonEmailSignInInfo_Text
        {
            get
            {
                return Get("UserManager_ButtonEmailSignInInfo_Text");
            }
        }

        public static string UserManager_SignInHelp
        {
            get
            {
                return Get("UserManager_SignInHelp");
            }
        }

        public static string SignInMail_Title
        {
            get
            {
                return Get("SignInMail_Title");
            }
        }

        public static string SignInMail_ThisPerson
        {
            get
            {
                return Get("SignInMail_ThisPerson");
            }
        }

        public static string SignInMail_NoEmail
        {
            get
            {
                return Get("SignInMail_NoEmail");
            }
        }

        public static string SignInMail_Confirm
        {
            get
            {
                return Get("SignInMail_Confirm");
            }
        }

        public static string SignInMail_NoName
        {
            get
            {
                return Get("SignInMail_NoName");
            }
        }

        public static string SignInMail_ChurchFallback
        {
            get
            {
                return Get("SignInMail_ChurchFallback");
            }
        }

        /// <summary>
        /// SignInMail_Subject and SignInMail_Body are fetched as whole strings with no arguments.
        /// Any names or links placed in them are filled in by the caller after this read.
        /// </summary>
        public static string SignInMail_Subject
        {
            get
            {
                return Get("SignInMail_Subject");
            }
        }

        public static string SignInMail_Body
        {
            get
            {
                return Get("SignInMail_Body");
            }
        }

        public static string SignInMail_Denied
        {
            get
            {
                return Get("SignInMail_Denied");
            }
        }

        public static string SignInMail_SelectUser
        {
            get
            {
                return Get("SignInMail_SelectUser");
            }
        }

        /// <summary>
        /// SignInMail_NotSaved, SignInMail_NotSent and SignInMail_NotRestored are three distinct
        /// failure keys. A caller chooses among them; nothing in this file picks one based on an
        /// outcome.
        /// </summary>
        public static string SignInMail_NotSaved
        {
            get
            {
                return Get("SignInMail_NotSaved");
            }
        }

        public static string SignInMail_NotSent
        {
            get
            {
                return Get("SignInMail_NotSent");
            }
        }

        public static string SignInMail_NotRestored
        {
            get
            {
                return Get("SignInMail_NotRestored");
            }
        }

        public static string SignInMail_Sent
        {
            get
            {
                return Get("SignInMail_Sent");
            }
        }

        public static string SignInMail_Expired
        {
            get
            {
                return Get("SignInMail_Expired");
            }
        }

        /// <summary>
        /// Main_ButtonFeedback_Text and Main_ButtonFeedback_ToolTip are the second Main_ pair. They
        /// are declared just before the Feedback_ keys rather than beside the Main_ButtonDeveloper
        /// pair, which makes no difference at run time.
        /// </summary>
        public static string Main_ButtonFeedback_Text
        {
            get
            {
                return Get("Main_ButtonFeedback_Text");
            }
        }

        public static string Main_ButtonFeedback_ToolTip
        {
            get
            {
                return Get("Main_ButtonFeedback_ToolTip");
            }
        }

        /// <summary>
        /// The 48 Feedback_ keys run from here to Feedback_BrowseFilter. They include three longer
        /// subgroups, Feedback_Privacy_, Feedback_Capture_ and Feedback_Info_, whose keys carry the
        /// full three-part prefix in the literal.
        /// </summary>
        public static string Feedback_Form_Text
        {
            get
            {
                return Get("Feedback_Form_Text");
            }
        }

        public static string Feedback_LabelBrand_Text
        {
            get
            {
                return Get("Feedback_LabelBrand_Text");
            }
        }

        public static string Feedback_LabelPageTitle_Text
        {
            get
            {
                return Get("Feedback_LabelPageTitle_Text");
            }
        }

        public static string Feedback_LabelType_Text
        {
            get
            {
                return Get("Feedback_LabelType_Text");
            }
        }

        /// <summary>
        /// Feedback_TypeBug and Feedback_TypeFeature are two plain keys. How a choice between them
        /// is stored or sent is decided by callers, not by these getters.
        /// </summary>
        public static string Feedback_TypeBug
        {
            get
            {
                return Get("Feedback_TypeBug");
            }
        }

        public static string Feedback_TypeFeature
        {
            get
            {
                return Get("Feedback_TypeFeature");
            }
        }

        public static string Feedback_LabelTitle_Text
        {
            get
            {
                return Get("Feedback_LabelTitle_Text");
            }
        }

        public static string Feedback_LabelDescription_Text
        {
            get
            {
                return Get("Feedback_LabelDescription_Text");
            }
        }

        public static string Feedback_LabelSteps_Text
        {
            get
            {
                return Get("Feedback_LabelSteps_Text");
            }
        }

        public static string Feedback_LabelExpected_Text
        {
            get
            {
                return Get("Feedback_LabelExpected_Text");
            }
        }

        public static string Feedback_LabelShots_Text
        {
            get
            {
                return Get("Feedback_LabelShots_Text");
            }
        }

        public static string Feedback_ButtonCapture_Text
        {
            get
            {
                return Get("Feedback_ButtonCapture_Text");
            }
        }

        public static string Feedback_ButtonBrowse_Text
        {
            get
            {
                return Get("Feedback_ButtonBrowse_Text");
            }
        }

        public static string Feedback_ButtonRemove_Text
        {
            get
            {
                return Get("Feedback_ButtonRemove_Text");
            }
        }

        public static string Feedback_ButtonRetake_Text
        {
            get
            {
                return Get("Feedback_ButtonRetake_Text");
            }
        }

        public static string Feedback_LabelReminder_Text
        {
            get
            {
                return Get("Feedback_LabelReminder_Text");
            }
        }

        public static string Feedback_LabelInfo_Text
        {
            get
            {
                return Get("Feedback_LabelInfo_Text");
            }
        }

        public static string Feedback_ButtonSend_Text
        {
            get
            {
                return Get("Feedback_ButtonSend_Text");
            }
        }

        public static string Feedback_ButtonHelp_Text
        {
            get
            {
                return Get("Feedback_ButtonHelp_Text");
            }
        }

        public static string Feedback_ButtonClose_Text
        {
            get
            {
                return Get("Feedback_ButtonClose_Text");
            }
        }

        public static string Feedback_Help_Text
        {
            get
            {
                return Get("Feedback_Help_Text");
            }
        }

        public static string Feedback_ButtonCancel_Text
        {
            get
            {
                return Get("Feedback_ButtonCancel_Text");
            }
        }

        /// <summary>
        /// Feedback_NeedTitle through Feedback_BadImage are message keys without a _Text suffix.
        /// Feedback_MaxShots is fetched as plain text, so any count it shows must be supplied by
        /// the caller.
        /// </summary>
        public static string Feedback_NeedTitle
        {
            get
            {
                return Get("Feedback_NeedTitle");
            }
        }

        public static string Feedback_Sent
        {
            get
            {
                return Get("Feedback_Sent");
            }
        }

        public static string Feedback_SendFailed
        {
            get
            {
                return Get("Feedback_SendFailed");
            }
        }

        public static string Feedback_NoDeveloperEmail
        {
            get
            {
                return Get("Feedback_NoDeveloperEmail");
            }
        }

        public static string Feedback_MaxShots
        {
            get
            {
                return Get("Feedback_MaxShots");
            }
        }

        public static string Feedback_NotSignedIn
        {
            get
            {
                return Get("Feedback_NotSignedIn");
            }
        }

        public static string Feedback_BadImage
        {
            get
            {
                return Get("Feedback_BadImage");
            }
        }

        /// <summary>
        /// The five Feedback_Privacy_ keys start here. The key string must include "Privacy_" in
        /// the middle; "Feedback_Body" would be a different key from "Feedback_Privacy_Body".
        /// </summary>
        public static string Feedback_Privacy_Form_Text
        {
            get
            {
                return Get("Feedback_Privacy_Form_Text");
            }
        }

        public static string Feedback_Privacy_Body
        {
            get
            {
                return Get("Feedback_Privacy_Body");
            }
        }

        public static string Feedback_Privacy_DontShow
        {
            get
            {
                return Get("Feedback_Privacy_DontShow");
            }
        }

        public static string Feedback_Privacy_Continue
        {
            get
            {
                return Get("Feedback_Privacy_Continue");
            }
        }

        public static string Feedback_Privacy_Cancel
        {
            get
            {
                return Get("Feedback_Privacy_Cancel");
            }
        }

        /// <summary>
        /// The seven Feedback_Capture_ keys start here. Feedback_Capture_Capture repeats a word in
        /// the same way as CheckIn_CheckIn, and its literal keeps both words.
        /// </summary>
        public static string Feedback_Capture_Form_Text
        {
            get
            {
                return Get("Feedback_Capture_Form_Text");
            }
        }

        public static string Feedback_Capture_Windows
        {
            get
            {
                return Get("Feedback_Capture_Windows");
            }
        }

        public static string Feedback_Capture_Whole
        {
            get
            {
                return Get("Feedback_Capture_Whole");
            }
        }

        public static string Feedback_Capture_Monitor
        {
            get
            {
                return Get("Feedback_Capture_Monitor");
            }
        }

        public static string Feedback_Capture_Capture
        {
            get
            {
                return Get("Feedback_Capture_Capture");
            }
        }

        public static string Feedback_Capture_Cancel
        {
            get
            {
                return Get("Feedback_Capture_Cancel");
            }
        }

        public static string Feedback_Capture_Empty
        {
            get
            {
                return Get("Feedback_Capture_Empty");
            }
        }

        /// <summary>
        /// The six Feedback_Info_ keys, Version through Email, start here. Each is read separately,
        /// so a caller assembling several of these lines makes one Get call per line.
        /// </summary>
        public static string Feedback_Info_Version
        {
            get
            {
                return Get("Feedback_Info_Version");
            }
        }

        public static string Feedback_Info_Windows
        {
            get
            {
                return Get("Feedback_Info_Windows");
            }
        }

        public static string Feedback_Info_Language
        {
            get
            {
                return Get("Feedback_Info_Language");
            }
        }

        public static string Feedback_Info_Church
        {
            get
            {
                return Get("Feedback_Info_Church");
            }
        }

        public static string Feedback_Info_User
        {
            get
            {
                return Get("Feedback_Info_User");
            }
        }

        public static string Feedback_Info_Email
        {
            get
            {
                return Get("Feedback_Info_Email");
            }
        }

        /// <summary>
        /// Feedback_BrowseFilter closes the Feedback_ group. Its value is returned unchanged, so
        /// any separator format the caller needs must already be present in the text Get returns.
        /// </summary>
        public static string Feedback_BrowseFilter
        {
            get
            {
                return Get("Feedback_BrowseFilter");
            }
        }

        /// <summary>
        /// The 13 ApplicationSettings_ keys run through ApplicationSettings_DatabaseFieldsNeeded.
        /// The three DatabaseSsl choices (Required, Preferred, Disabled) are separate keys, so each
        /// label comes from its own Get call.
        /// </summary>
        public static string ApplicationSettings_LabelDatabaseSsl_Text
        {
            get
            {
                return Get("ApplicationSettings_LabelDatabaseSsl_Text");
            }
        }

        public static string ApplicationSettings_ButtonTestDatabase_Text
        {
            get
            {
                return Get("ApplicationSettings_ButtonTestDatabase_Text");
            }
        }

        public static string ApplicationSettings_ButtonUseConnection_Text
        {
            get
            {
                return Get("ApplicationSettings_ButtonUseConnection_Text");
            }
        }

        public static string ApplicationSettings_DatabaseSsl_Required
        {
            get
            {
                return Get("ApplicationSettings_DatabaseSsl_Required");
            }
        }

        public static string ApplicationSettings_DatabaseSsl_Preferred
        {
            get
            {
                return Get("ApplicationSettings_DatabaseSsl_Preferred");
            }
        }

        public static string ApplicationSettings_DatabaseSsl_Disabled
        {
            get
            {
                return Get("ApplicationSettings_DatabaseSsl_Disabled");
            }
        }

        /// <summary>
        /// ApplicationSettings_DatabasePasswordKeep and ApplicationSettings_DatabasePasswordNeeded
        /// differ only in the last word. Both getters follow the same shape, so the literal must
        /// match each property name exactly.
        /// </summary>
        public static string ApplicationSettings_DatabasePasswordKeep
        {
            get
            {
                return Get("ApplicationSettings_DatabasePasswordKeep");
            }
        }

        public static string ApplicationSettings_DatabaseTitle
        {
            get
            {
                return Get("ApplicationSettings_DatabaseTitle");
            }
        }

        public static string ApplicationSettings_DatabaseUsing
        {
            get
            {
                return Get("ApplicationSettings_DatabaseUsing");
            }
        }

        public static string ApplicationSettings_DatabaseTestOk
        {
            get
            {
                return Get("ApplicationSettings_DatabaseTestOk");
            }
        }

        public static string ApplicationSettings_DatabasePasswordNeeded
        {
            get
            {
                return Get("ApplicationSettings_DatabasePasswordNeeded");
            }
        }

        public static string ApplicationSettings_DatabaseSaveFailed
        {
            get
            {
                return Get("ApplicationSettings_DatabaseSaveFailed");
            }
        }

        public static string ApplicationSettings_DatabaseFieldsNeeded
        {
            get
            {
                return Get("ApplicationSettings_DatabaseFieldsNeeded");
            }
        }

        /// <summary>
        /// The nine Teams_ keys start here. Teams_HelpTopic and Teams_HelpBody form a topic/body
        /// pair, matched later by TeamSetup_HelpTopic and TeamSetup_HelpBody, and each of the four
        /// is its own key.
        /// </summary>
        public static string Teams_Open_Text
        {
            get
            {
                return Get("Teams_Open_Text");
            }
        }

        public static string Teams_Form_Text
        {
            get
            {
                return Get("Teams_Form_Text");
            }
        }

        public static string Teams_LabelBrand_Text
        {
            get
            {
                return Get("Teams_LabelBrand_Text");
            }
        }

        public static string Teams_LabelPageTitle_Text
        {
            get
            {
                return Get("Teams_LabelPageTitle_Text");
            }
        }

        public static string Teams_ButtonHelp_Text
        {
            get
            {
                return Get("Teams_ButtonHelp_Text");
            }
        }

        public static string Teams_ButtonClose_Text
        {
            get
            {
                return Get("Teams_ButtonClose_Text");
            }
        }

        public static string Teams_Groups_Button_Text
        {
            get
            {
                return Get("Teams_Groups_Button_Text");
            }
        }

        public static string Teams_HelpTopic
        {
            get
            {
                return Get("Teams_HelpTopic");
            }
        }

        public static string Teams_HelpBody
        {
            get
            {
                return Get("Teams_HelpBody");
            }
        }

        /// <summary>
        /// Announcements_TeamSlidesHint_Text and the two Gen_Ppt_ keys after it are each a one- or
        /// two-member prefix group. They are placed between the Teams_ and TeamSetup_ keys, which
        /// has no effect on lookup.
        /// </summary>
        public static string Announcements_TeamSlidesHint_Text
        {
            get
            {
                return Get("Announcements_TeamSlidesHint_Text");
            }
        }

        /// <summary>
        /// Gen_Ppt_Trustees and Gen_Ppt_Staff are plain text keys. Like every getter here they take
        /// no arguments and return Get's result as is.
        /// </summary>
        public static string Gen_Ppt_Trustees
        {
            get
            {
                return Get("Gen_Ppt_Trustees");
            }
        }

        public static string Gen_Ppt_Staff
        {
            get
            {
                return Get("Gen_Ppt_Staff");
            }
        }

        /// <summary>
        /// The 20 TeamSetup_ keys run from here to TeamSetup_Date_Text. The three visibility
        /// labels, Hidden, Members and Public, are separate _Text keys, so a new visibility level
        /// needs a new property.
        /// </summary>
        public static string TeamSetup_Button_Text
        {
            get
            {
                return Get("TeamSetup_Button_Text");
            }
        }

        public static string TeamSetup_Form_Text
        {
            get
            {
                return Get("TeamSetup_Form_Text");
            }
        }

        public static string TeamSetup_LabelPageTitle_Text
        {
            get
            {
                return Get("TeamSetup_LabelPageTitle_Text");
            }
        }

        public static string TeamSetup_Name_Text
        {
            get
            {
                return Get("TeamSetup_Name_Text");
            }
        }

        public static string TeamSetup_Active_Text
        {
            get
            {
                return Get("TeamSetup_Active_Text");
            }
        }

        public static string TeamSetup_Sort_Text
        {
            get
            {
                return Get("TeamSetup_Sort_Text");
            }
        }

        public static string TeamSetup_Posts_Text
        {
            get
            {
                return Get("TeamSetup_Posts_Text");
            }
        }

        public static string TeamSetup_PostAdd_Text
        {
            get
            {
                return Get("TeamSetup_PostAdd_Text");
            }
        }

        public static string TeamSetup_Include_Text
        {
            get
            {
                return Get("TeamSetup_Include_Text");
            }
        }

        public static string TeamSetup_Visibility_Text
        {
            get
            {
                return Get("TeamSetup_Visibility_Text");
            }
        }

        public static string TeamSetup_Slug_Text
        {
            get
            {
                return Get("TeamSetup_Slug_Text");
            }
        }

        public static string TeamSetup_VisibilityHidden_Text
        {
            get
            {
                return Get("TeamSetup_VisibilityHidden_Text");
            }
        }

        public static string TeamSetup_VisibilityMembers_Text
        {
            get
            {
                return Get("TeamSetup_VisibilityMembers_Text");
            }
        }

        public static string TeamSetup_VisibilityPublic_Text
        {
            get
            {
                return Get("TeamSetup_VisibilityPublic_Text");
            }
        }

        public static string TeamSetup_Schedule_Text
        {
            get
            {
                return Get("TeamSetup_Schedule_Text");
            }
        }

        public static string TeamSetup_Members_Text
        {
            get
            {
                return Get("TeamSetup_Members_Text");
            }
        }

        public static string TeamSetup_BuiltInHint_Text
        {
            get
            {
                return Get("TeamSetup_BuiltInHint_Text");
            }
        }

        public static string TeamSetup_HelpTopic
        {
            get
            {
                return Get("TeamSetup_HelpTopic");
            }
        }

        public static string TeamSetup_HelpBody
        {
            get
            {
                return Get("TeamSetup_HelpBody");
            }
        }

        /// <summary>
        /// TeamSetup_Date_Text is the last property in this part of Strings. A new entry added
        /// below it needs the same four-line getter shape, a name not already used in the class,
        /// and a literal spelled like the name.
        /// </summary>
        public static string TeamSetup_Date_Text
        {
            get
            {
                return Get("TeamSetup_Date_Text");
            }
        }
    }
}
