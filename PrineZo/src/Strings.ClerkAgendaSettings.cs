/*
 * Exposes a set of read-only static string properties on the partial Strings class, with keys
 * grouped by prefix into clerk settings, clerk document, agenda, roll and phone-roll sets. Each
 * getter passes its own identifier, turned into a constant string by nameof at compile time, to
 * Get and returns whatever Get returns, unchanged. Because the key comes from the property name, a
 * rename moves the lookup key with it, and the two can never drift apart through a typo. Nothing
 * here stores a value or shares state, so reads need no order and each one calls Get afresh.
 */
namespace PrineZo
{
    public static partial class Strings
    {
        /// <summary>
        /// nameof yields the bare identifier with no class or namespace qualifier, so this getter
        /// calls Get with exactly "ClerkSettings_CheckTypeActive_ToolTip", the same as writing that
        /// literal by hand. There is no setter, so callers can only read the value.
        /// </summary>
        public static string ClerkSettings_CheckTypeActive_ToolTip
        {
            get { return Get(nameof(ClerkSettings_CheckTypeActive_ToolTip)); }
        }

        /// <summary>
        /// The _Text and _ToolTip members for one control differ only in the last segment of their
        /// key, so they are two independent lookups. Changing or renaming one leaves the other's
        /// key untouched.
        /// </summary>
        public static string ClerkSettings_ButtonAddType_Text
        {
            get { return Get(nameof(ClerkSettings_ButtonAddType_Text)); }
        }

        public static string ClerkSettings_ButtonAddType_ToolTip
        {
            get { return Get(nameof(ClerkSettings_ButtonAddType_ToolTip)); }
        }

        /// <summary>
        /// Same pattern as the add pair above. Here Get receives
        /// "ClerkSettings_ButtonSaveType_Text", and on the next member it receives the _ToolTip
        /// form.
        /// </summary>
        public static string ClerkSettings_ButtonSaveType_Text
        {
            get { return Get(nameof(ClerkSettings_ButtonSaveType_Text)); }
        }

        public static string ClerkSettings_ButtonSaveType_ToolTip
        {
            get { return Get(nameof(ClerkSettings_ButtonSaveType_ToolTip)); }
        }

        /// <summary>
        /// Renaming this property would change the key passed to Get to the new identifier. Any
        /// entry stored under the old name would then no longer be requested by this getter.
        /// </summary>
        public static string ClerkSettings_ButtonDeactivateType_Text
        {
            get { return Get(nameof(ClerkSettings_ButtonDeactivateType_Text)); }
        }

        public static string ClerkSettings_ButtonDeactivateType_ToolTip
        {
            get { return Get(nameof(ClerkSettings_ButtonDeactivateType_ToolTip)); }
        }

        /// <summary>
        /// The ClerkSettings_TabRecipients prefix is only part of the literal key text. Nothing in
        /// this code splits it on underscores or reads the parts separately.
        /// </summary>
        public static string ClerkSettings_TabRecipients_Text
        {
            get { return Get(nameof(ClerkSettings_TabRecipients_Text)); }
        }

        public static string ClerkSettings_TabRecipients_ToolTip
        {
            get { return Get(nameof(ClerkSettings_TabRecipients_ToolTip)); }
        }

        /// <summary>
        /// A label key, with the suffix _Text rather than _ToolTip. Get is called with
        /// "ClerkSettings_LabelRecipientsIntro_Text".
        /// </summary>
        public static string ClerkSettings_LabelRecipientsIntro_Text
        {
            get { return Get(nameof(ClerkSettings_LabelRecipientsIntro_Text)); }
        }

        /// <summary>
        /// Tooltip-only keys like this one and the list tooltip below have no _Text partner among
        /// these members. Each getter is self-contained, so adding or removing one affects no other
        /// key.
        /// </summary>
        public static string ClerkSettings_ComboRecipientType_ToolTip
        {
            get { return Get(nameof(ClerkSettings_ComboRecipientType_ToolTip)); }
        }

        public static string ClerkSettings_ListRecipients_ToolTip
        {
            get { return Get(nameof(ClerkSettings_ListRecipients_ToolTip)); }
        }

        public static string ClerkSettings_LabelRecipientList_Text
        {
            get { return Get(nameof(ClerkSettings_LabelRecipientList_Text)); }
        }

        /// <summary>
        /// Label and tooltip for the slot field are separate keys.
        /// Get("ClerkSettings_LabelSlot_Text") and Get("ClerkSettings_TextSlot_ToolTip") are never
        /// combined here.
        /// </summary>
        public static string ClerkSettings_LabelSlot_Text
        {
            get { return Get(nameof(ClerkSettings_LabelSlot_Text)); }
        }

        public static string ClerkSettings_TextSlot_ToolTip
        {
            get { return Get(nameof(ClerkSettings_TextSlot_ToolTip)); }
        }

        /// <summary>
        /// The role, team, email and kind members follow the same Label…_Text plus control…_ToolTip
        /// pairing. Each getter re-evaluates Get on every access, because nothing caches the
        /// result.
        /// </summary>
        public static string ClerkSettings_LabelRecipientRole_Text
        {
            get { return Get(nameof(ClerkSettings_LabelRecipientRole_Text)); }
        }

        public static string ClerkSettings_ComboRecipientRole_ToolTip
        {
            get { return Get(nameof(ClerkSettings_ComboRecipientRole_ToolTip)); }
        }

        public static string ClerkSettings_LabelRecipientTeam_Text
        {
            get { return Get(nameof(ClerkSettings_LabelRecipientTeam_Text)); }
        }

        public static string ClerkSettings_ComboRecipientTeam_ToolTip
        {
            get { return Get(nameof(ClerkSettings_ComboRecipientTeam_ToolTip)); }
        }

        /// <summary>
        /// Get receives "ClerkSettings_LabelRecipientEmail_Text" here. This code applies no
        /// formatting, trimming or validation to the returned string.
        /// </summary>
        public static string ClerkSettings_LabelRecipientEmail_Text
        {
            get { return Get(nameof(ClerkSettings_LabelRecipientEmail_Text)); }
        }

        public static string ClerkSettings_TextRecipientEmail_ToolTip
        {
            get { return Get(nameof(ClerkSettings_TextRecipientEmail_ToolTip)); }
        }

        /// <summary>
        /// The kind label key is distinct from the ClerkDoc_Kind_to and ClerkDoc_Kind_cc keys
        /// further down. The shared word "Kind" does not link them in any way this code shows.
        /// </summary>
        public static string ClerkSettings_LabelRecipientKind_Text
        {
            get { return Get(nameof(ClerkSettings_LabelRecipientKind_Text)); }
        }

        public static string ClerkSettings_ComboRecipientKind_ToolTip
        {
            get { return Get(nameof(ClerkSettings_ComboRecipientKind_ToolTip)); }
        }

        /// <summary>
        /// The add, save and remove recipient members each come as a _Text and _ToolTip pair,
        /// giving six independent keys under the ClerkSettings_Button…Recipient names.
        /// </summary>
        public static string ClerkSettings_ButtonAddRecipient_Text
        {
            get { return Get(nameof(ClerkSettings_ButtonAddRecipient_Text)); }
        }

        public static string ClerkSettings_ButtonAddRecipient_ToolTip
        {
            get { return Get(nameof(ClerkSettings_ButtonAddRecipient_ToolTip)); }
        }

        public static string ClerkSettings_ButtonSaveRecipient_Text
        {
            get { return Get(nameof(ClerkSettings_ButtonSaveRecipient_Text)); }
        }

        public static string ClerkSettings_ButtonSaveRecipient_ToolTip
        {
            get { return Get(nameof(ClerkSettings_ButtonSaveRecipient_ToolTip)); }
        }

        public static string ClerkSettings_ButtonRemoveRecipient_Text
        {
            get { return Get(nameof(ClerkSettings_ButtonRemoveRecipient_Text)); }
        }

        public static string ClerkSettings_ButtonRemoveRecipient_ToolTip
        {
            get { return Get(nameof(ClerkSettings_ButtonRemoveRecipient_ToolTip)); }
        }

        /// <summary>
        /// The duties group begins here under the same ClerkSettings_ prefix. Its key text is
        /// exactly the identifier, for example "ClerkSettings_TabDuties_Text".
        /// </summary>
        public static string ClerkSettings_TabDuties_Text
        {
            get { return Get(nameof(ClerkSettings_TabDuties_Text)); }
        }

        public static string ClerkSettings_TabDuties_ToolTip
        {
            get { return Get(nameof(ClerkSettings_TabDuties_ToolTip)); }
        }

        public static string ClerkSettings_LabelDutiesIntro_Text
        {
            get { return Get(nameof(ClerkSettings_LabelDutiesIntro_Text)); }
        }

        public static string ClerkSettings_ListDuties_ToolTip
        {
            get { return Get(nameof(ClerkSettings_ListDuties_ToolTip)); }
        }

        /// <summary>
        /// The duty name, type and recurrence members continue the Label/control pairing. Every one
        /// of them returns Get's result directly, with no fallback supplied here.
        /// </summary>
        public static string ClerkSettings_LabelDutyName_Text
        {
            get { return Get(nameof(ClerkSettings_LabelDutyName_Text)); }
        }

        public static string ClerkSettings_TextDutyName_ToolTip
        {
            get { return Get(nameof(ClerkSettings_TextDutyName_ToolTip)); }
        }

        public static string ClerkSettings_LabelDutyType_Text
        {
            get { return Get(nameof(ClerkSettings_LabelDutyType_Text)); }
        }

        public static string ClerkSettings_ComboDutyType_ToolTip
        {
            get { return Get(nameof(ClerkSettings_ComboDutyType_ToolTip)); }
        }

        public static string ClerkSettings_LabelRecurrence_Text
        {
            get { return Get(nameof(ClerkSettings_LabelRecurrence_Text)); }
        }

        public static string ClerkSettings_ComboRecurrence_ToolTip
        {
            get { return Get(nameof(ClerkSettings_ComboRecurrence_ToolTip)); }
        }

        /// <summary>
        /// The calendar control has only a tooltip key in this group. Get is called with
        /// "ClerkSettings_CalendarDue_ToolTip".
        /// </summary>
        public static string ClerkSettings_CalendarDue_ToolTip
        {
            get { return Get(nameof(ClerkSettings_CalendarDue_ToolTip)); }
        }

        /// <summary>
        /// The due-year label and its numeric control's tooltip are two separate keys. Nothing here
        /// ties the returned text to any numeric range.
        /// </summary>
        public static string ClerkSettings_LabelDueYear_Text
        {
            get { return Get(nameof(ClerkSettings_LabelDueYear_Text)); }
        }

        public static string ClerkSettings_NumericDueYear_ToolTip
        {
            get { return Get(nameof(ClerkSettings_NumericDueYear_ToolTip)); }
        }

        /// <summary>
        /// This label key has no companion tooltip member. It reads
        /// "ClerkSettings_LabelDueNote_Text" through Get.
        /// </summary>
        public static string ClerkSettings_LabelDueNote_Text
        {
            get { return Get(nameof(ClerkSettings_LabelDueNote_Text)); }
        }

        /// <summary>
        /// The sort label and numeric tooltip form a pair. As with every member, the getter body is
        /// a single Get call with the property's own name.
        /// </summary>
        public static string ClerkSettings_LabelDutySort_Text
        {
            get { return Get(nameof(ClerkSettings_LabelDutySort_Text)); }
        }

        public static string ClerkSettings_NumericDutySort_ToolTip
        {
            get { return Get(nameof(ClerkSettings_NumericDutySort_ToolTip)); }
        }

        /// <summary>
        /// This check box has both a _Text and a _ToolTip key. The CheckTypeActive member above has
        /// only the tooltip form.
        /// </summary>
        public static string ClerkSettings_CheckDutyActive_Text
        {
            get { return Get(nameof(ClerkSettings_CheckDutyActive_Text)); }
        }

        public static string ClerkSettings_CheckDutyActive_ToolTip
        {
            get { return Get(nameof(ClerkSettings_CheckDutyActive_ToolTip)); }
        }

        /// <summary>
        /// The duty add, save and remove buttons mirror the recipient buttons' six-key layout, with
        /// "Duty" in place of "Recipient" in each key.
        /// </summary>
        public static string ClerkSettings_ButtonAddDuty_Text
        {
            get { return Get(nameof(ClerkSettings_ButtonAddDuty_Text)); }
        }

        public static string ClerkSettings_ButtonAddDuty_ToolTip
        {
            get { return Get(nameof(ClerkSettings_ButtonAddDuty_ToolTip)); }
        }

        public static string ClerkSettings_ButtonSaveDuty_Text
        {
            get { return Get(nameof(ClerkSettings_ButtonSaveDuty_Text)); }
        }

        public static string ClerkSettings_ButtonSaveDuty_ToolTip
        {
            get { return Get(nameof(ClerkSettings_ButtonSaveDuty_ToolTip)); }
        }

        public static string ClerkSettings_ButtonRemoveDuty_Text
        {
            get { return Get(nameof(ClerkSettings_ButtonRemoveDuty_Text)); }
        }

        public static string ClerkSettings_ButtonRemoveDuty_ToolTip
        {
            get { return Get(nameof(ClerkSettings_ButtonRemoveDuty_ToolTip)); }
        }

        /// <summary>
        /// The ClerkDoc_ prefix starts a set of keys with no _Text or _ToolTip suffix, so the key
        /// is just prefix plus name. Here that is "ClerkDoc_NewCode".
        /// </summary>
        public static string ClerkDoc_NewCode
        {
            get { return Get(nameof(ClerkDoc_NewCode)); }
        }

        /// <summary>
        /// The saved and save-failed keys are independent lookups. Which one a caller reads is
        /// decided outside these getters.
        /// </summary>
        public static string ClerkDoc_Saved
        {
            get { return Get(nameof(ClerkDoc_Saved)); }
        }

        public static string ClerkDoc_SaveFailed
        {
            get { return Get(nameof(ClerkDoc_SaveFailed)); }
        }

        /// <summary>
        /// A ClerkDoc_ key like this one reaches Get exactly as spelled, including its
        /// capitalization, for example "ClerkDoc_NeedName".
        /// </summary>
        public static string ClerkDoc_NeedName
        {
            get { return Get(nameof(ClerkDoc_NeedName)); }
        }

        public static string ClerkDoc_SettingsDenied
        {
            get { return Get(nameof(ClerkDoc_SettingsDenied)); }
        }

        public static string ClerkDoc_TypeInUse
        {
            get { return Get(nameof(ClerkDoc_TypeInUse)); }
        }

        /// <summary>
        /// The three Confirm… keys differ only after the ClerkDoc_Confirm prefix. Any placeholder
        /// handling in the returned text would happen outside this code, since these getters pass
        /// the value through untouched.
        /// </summary>
        public static string ClerkDoc_ConfirmDeactivateType
        {
            get { return Get(nameof(ClerkDoc_ConfirmDeactivateType)); }
        }

        public static string ClerkDoc_ConfirmRemoveDuty
        {
            get { return Get(nameof(ClerkDoc_ConfirmRemoveDuty)); }
        }

        public static string ClerkDoc_ConfirmRemoveRecipient
        {
            get { return Get(nameof(ClerkDoc_ConfirmRemoveRecipient)); }
        }

        public static string ClerkDoc_NeedRecipient
        {
            get { return Get(nameof(ClerkDoc_NeedRecipient)); }
        }

        public static string ClerkDoc_PickPerson
        {
            get { return Get(nameof(ClerkDoc_PickPerson)); }
        }

        public static string ClerkDoc_BadEmail
        {
            get { return Get(nameof(ClerkDoc_BadEmail)); }
        }

        /// <summary>
        /// Like every member, this getter calls Get directly. It has no try/catch or default, so
        /// whatever Get does when it fails propagates unchanged to the caller.
        /// </summary>
        public static string ClerkDoc_DatabaseUnavailable
        {
            get { return Get(nameof(ClerkDoc_DatabaseUnavailable)); }
        }

        /// <summary>
        /// Get is called with "ClerkDoc_ConfirmTitle". This is a separate key from the
        /// ConfirmDeactivateType, ConfirmRemoveDuty and ConfirmRemoveRecipient members.
        /// </summary>
        public static string ClerkDoc_ConfirmTitle
        {
            get { return Get(nameof(ClerkDoc_ConfirmTitle)); }
        }

        /// <summary>
        /// The lower-case tail is copied into the key verbatim. This getter asks for
        /// "ClerkDoc_Recurrence_yearly", not a capitalized form.
        /// </summary>
        public static string ClerkDoc_Recurrence_yearly
        {
            get { return Get(nameof(ClerkDoc_Recurrence_yearly)); }
        }

        public static string ClerkDoc_Recurrence_monthly
        {
            get { return Get(nameof(ClerkDoc_Recurrence_monthly)); }
        }

        /// <summary>
        /// Underscores inside the identifier survive nameof, so Get receives
        /// "ClerkDoc_Recurrence_per_meeting" with both inner underscores intact.
        /// </summary>
        public static string ClerkDoc_Recurrence_per_meeting
        {
            get { return Get(nameof(ClerkDoc_Recurrence_per_meeting)); }
        }

        /// <summary>
        /// The two kind keys are "ClerkDoc_Kind_to" and "ClerkDoc_Kind_cc". They differ only in
        /// their final lower-case segment.
        /// </summary>
        public static string ClerkDoc_Kind_to
        {
            get { return Get(nameof(ClerkDoc_Kind_to)); }
        }

        public static string ClerkDoc_Kind_cc
        {
            get { return Get(nameof(ClerkDoc_Kind_cc)); }
        }

        /// <summary>
        /// A separate key rather than text built from other members. Any joining with other strings
        /// is left to callers.
        /// </summary>
        public static string ClerkDoc_InactiveSuffix
        {
            get { return Get(nameof(ClerkDoc_InactiveSuffix)); }
        }

        public static string ClerkDoc_None
        {
            get { return Get(nameof(ClerkDoc_None)); }
        }

        /// <summary>
        /// The three Select… keys are independent. Get receives "ClerkDoc_SelectType",
        /// "ClerkDoc_SelectRecipient" and "ClerkDoc_SelectDuty" respectively.
        /// </summary>
        public static string ClerkDoc_SelectType
        {
            get { return Get(nameof(ClerkDoc_SelectType)); }
        }

        public static string ClerkDoc_SelectRecipient
        {
            get { return Get(nameof(ClerkDoc_SelectRecipient)); }
        }

        public static string ClerkDoc_SelectDuty
        {
            get { return Get(nameof(ClerkDoc_SelectDuty)); }
        }

        /// <summary>
        /// The ClerkDoc_Type_ members keep their lower-case, underscore-separated tails in the key.
        /// For example, transfer_out gives "ClerkDoc_Type_transfer_out".
        /// </summary>
        public static string ClerkDoc_Type_minutes
        {
            get { return Get(nameof(ClerkDoc_Type_minutes)); }
        }

        public static string ClerkDoc_Type_transfer_out
        {
            get { return Get(nameof(ClerkDoc_Type_transfer_out)); }
        }

        public static string ClerkDoc_Type_transfer_in
        {
            get { return Get(nameof(ClerkDoc_Type_transfer_in)); }
        }

        /// <summary>
        /// Multi-word tails stay as written. This getter requests
        /// "ClerkDoc_Type_baptism_certificate".
        /// </summary>
        public static string ClerkDoc_Type_baptism_certificate
        {
            get { return Get(nameof(ClerkDoc_Type_baptism_certificate)); }
        }

        public static string ClerkDoc_Type_new_member_application
        {
            get { return Get(nameof(ClerkDoc_Type_new_member_application)); }
        }

        public static string ClerkDoc_Type_annual_church_profile
        {
            get { return Get(nameof(ClerkDoc_Type_annual_church_profile)); }
        }

        public static string ClerkDoc_Type_committee_roster
        {
            get { return Get(nameof(ClerkDoc_Type_committee_roster)); }
        }

        public static string ClerkDoc_Type_officer_list
        {
            get { return Get(nameof(ClerkDoc_Type_officer_list)); }
        }

        /// <summary>
        /// "ClerkDoc_Type_other" is an ordinary key like its siblings. Nothing here makes it a
        /// default for unrecognized values.
        /// </summary>
        public static string ClerkDoc_Type_other
        {
            get { return Get(nameof(ClerkDoc_Type_other)); }
        }

        /// <summary>
        /// The ClerkDoc_Duty_ keys are a separate family from ClerkDoc_Type_. Duty_minutes and
        /// Type_minutes are different strings passed to Get.
        /// </summary>
        public static string ClerkDoc_Duty_minutes
        {
            get { return Get(nameof(ClerkDoc_Duty_minutes)); }
        }

        public static string ClerkDoc_Duty_transfers
        {
            get { return Get(nameof(ClerkDoc_Duty_transfers)); }
        }

        public static string ClerkDoc_Duty_baptism_records
        {
            get { return Get(nameof(ClerkDoc_Duty_baptism_records)); }
        }

        public static string ClerkDoc_Duty_new_member_applications
        {
            get { return Get(nameof(ClerkDoc_Duty_new_member_applications)); }
        }

        /// <summary>
        /// Get receives "ClerkDoc_Duty_annual_church_profile", distinct from
        /// "ClerkDoc_Type_annual_church_profile" above despite the shared tail.
        /// </summary>
        public static string ClerkDoc_Duty_annual_church_profile
        {
            get { return Get(nameof(ClerkDoc_Duty_annual_church_profile)); }
        }

        public static string ClerkDoc_Duty_committee_roster
        {
            get { return Get(nameof(ClerkDoc_Duty_committee_roster)); }
        }

        public static string ClerkDoc_Duty_officer_list
        {
            get { return Get(nameof(ClerkDoc_Duty_officer_list)); }
        }

        /// <summary>
        /// This Duty_ key has no Type_ counterpart among these members. Its key is
        /// "ClerkDoc_Duty_directory".
        /// </summary>
        public static string ClerkDoc_Duty_directory
        {
            get { return Get(nameof(ClerkDoc_Duty_directory)); }
        }

        /// <summary>
        /// The ClerkAgenda_ prefix begins here. Tab members again come as _Text and _ToolTip pairs,
        /// as in "ClerkAgenda_TabDetails_Text".
        /// </summary>
        public static string ClerkAgenda_TabDetails_Text
        {
            get { return Get(nameof(ClerkAgenda_TabDetails_Text)); }
        }

        public static string ClerkAgenda_TabDetails_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_TabDetails_ToolTip)); }
        }

        public static string ClerkAgenda_TabAgenda_Text
        {
            get { return Get(nameof(ClerkAgenda_TabAgenda_Text)); }
        }

        public static string ClerkAgenda_TabAgenda_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_TabAgenda_ToolTip)); }
        }

        public static string ClerkAgenda_TabMotion_Text
        {
            get { return Get(nameof(ClerkAgenda_TabMotion_Text)); }
        }

        public static string ClerkAgenda_TabMotion_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_TabMotion_ToolTip)); }
        }

        /// <summary>
        /// A tooltip-only key sits between the motion tab pair and the prep tab pair. Declaration
        /// order has no effect on lookup, because each getter names its own key.
        /// </summary>
        public static string ClerkAgenda_TextLine_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_TextLine_ToolTip)); }
        }

        public static string ClerkAgenda_TabPrep_Text
        {
            get { return Get(nameof(ClerkAgenda_TabPrep_Text)); }
        }

        public static string ClerkAgenda_TabPrep_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_TabPrep_ToolTip)); }
        }

        public static string ClerkAgenda_List_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_List_ToolTip)); }
        }

        /// <summary>
        /// The add, up, down and remove buttons each have their own _Text and _ToolTip keys, eight
        /// lookups in all.
        /// </summary>
        public static string ClerkAgenda_ButtonAdd_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonAdd_Text)); }
        }

        public static string ClerkAgenda_ButtonAdd_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonAdd_ToolTip)); }
        }

        public static string ClerkAgenda_ButtonUp_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonUp_Text)); }
        }

        public static string ClerkAgenda_ButtonUp_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonUp_ToolTip)); }
        }

        public static string ClerkAgenda_ButtonDown_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonDown_Text)); }
        }

        public static string ClerkAgenda_ButtonDown_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonDown_ToolTip)); }
        }

        public static string ClerkAgenda_ButtonRemove_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonRemove_Text)); }
        }

        public static string ClerkAgenda_ButtonRemove_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonRemove_ToolTip)); }
        }

        /// <summary>
        /// The refresh, print and email buttons follow the same pairing, such as
        /// "ClerkAgenda_ButtonPrint_Text" and "ClerkAgenda_ButtonPrint_ToolTip".
        /// </summary>
        public static string ClerkAgenda_ButtonRefresh_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonRefresh_Text)); }
        }

        public static string ClerkAgenda_ButtonRefresh_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonRefresh_ToolTip)); }
        }

        public static string ClerkAgenda_ButtonPrint_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonPrint_Text)); }
        }

        public static string ClerkAgenda_ButtonPrint_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonPrint_ToolTip)); }
        }

        public static string ClerkAgenda_ButtonEmail_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonEmail_Text)); }
        }

        public static string ClerkAgenda_ButtonEmail_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonEmail_ToolTip)); }
        }

        /// <summary>
        /// The motion label and its text box tooltip are a pair, while ListMotions has only a
        /// tooltip key.
        /// </summary>
        public static string ClerkAgenda_LabelMotion_Text
        {
            get { return Get(nameof(ClerkAgenda_LabelMotion_Text)); }
        }

        public static string ClerkAgenda_TextMotion_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_TextMotion_ToolTip)); }
        }

        public static string ClerkAgenda_ListMotions_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ListMotions_ToolTip)); }
        }

        /// <summary>
        /// The Made and Second label keys each pair with a Person…_ToolTip key. The control part of
        /// the name is simply part of the key.
        /// </summary>
        public static string ClerkAgenda_LabelMade_Text
        {
            get { return Get(nameof(ClerkAgenda_LabelMade_Text)); }
        }

        public static string ClerkAgenda_PersonMade_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_PersonMade_ToolTip)); }
        }

        public static string ClerkAgenda_LabelSecond_Text
        {
            get { return Get(nameof(ClerkAgenda_LabelSecond_Text)); }
        }

        public static string ClerkAgenda_PersonSecond_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_PersonSecond_ToolTip)); }
        }

        /// <summary>
        /// Get is called with "ClerkAgenda_CheckNoSecond_Text" here and the _ToolTip form next.
        /// </summary>
        public static string ClerkAgenda_CheckNoSecond_Text
        {
            get { return Get(nameof(ClerkAgenda_CheckNoSecond_Text)); }
        }

        public static string ClerkAgenda_CheckNoSecond_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_CheckNoSecond_ToolTip)); }
        }

        /// <summary>
        /// The discussion, method, result and referred members follow the Label…_Text plus
        /// control…_ToolTip layout, with one Get call each.
        /// </summary>
        public static string ClerkAgenda_LabelDiscussion_Text
        {
            get { return Get(nameof(ClerkAgenda_LabelDiscussion_Text)); }
        }

        public static string ClerkAgenda_TextDiscussion_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_TextDiscussion_ToolTip)); }
        }

        public static string ClerkAgenda_LabelMethod_Text
        {
            get { return Get(nameof(ClerkAgenda_LabelMethod_Text)); }
        }

        public static string ClerkAgenda_ComboMethod_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ComboMethod_ToolTip)); }
        }

        public static string ClerkAgenda_LabelResult_Text
        {
            get { return Get(nameof(ClerkAgenda_LabelResult_Text)); }
        }

        public static string ClerkAgenda_ComboResult_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ComboResult_ToolTip)); }
        }

        /// <summary>
        /// One counts label key serves three separate tooltip keys for the yes, no and abstain
        /// fields. Each is still looked up on its own.
        /// </summary>
        public static string ClerkAgenda_LabelCounts_Text
        {
            get { return Get(nameof(ClerkAgenda_LabelCounts_Text)); }
        }

        public static string ClerkAgenda_TextYes_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_TextYes_ToolTip)); }
        }

        public static string ClerkAgenda_TextNo_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_TextNo_ToolTip)); }
        }

        public static string ClerkAgenda_TextAbstain_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_TextAbstain_ToolTip)); }
        }

        public static string ClerkAgenda_LabelReferred_Text
        {
            get { return Get(nameof(ClerkAgenda_LabelReferred_Text)); }
        }

        public static string ClerkAgenda_TextReferred_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_TextReferred_ToolTip)); }
        }

        /// <summary>
        /// The save-motion and amendment buttons each have their own key pair. No key here is built
        /// from another member's value.
        /// </summary>
        public static string ClerkAgenda_ButtonSaveMotion_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonSaveMotion_Text)); }
        }

        public static string ClerkAgenda_ButtonSaveMotion_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonSaveMotion_ToolTip)); }
        }

        public static string ClerkAgenda_ButtonAmendment_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonAmendment_Text)); }
        }

        public static string ClerkAgenda_ButtonAmendment_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonAmendment_ToolTip)); }
        }

        /// <summary>
        /// The Prep… members have no suffix, so the key is just "ClerkAgenda_PrepMinutes". The
        /// related check box uses the separate key "ClerkAgenda_CheckMinutes_ToolTip".
        /// </summary>
        public static string ClerkAgenda_PrepMinutes
        {
            get { return Get(nameof(ClerkAgenda_PrepMinutes)); }
        }

        public static string ClerkAgenda_CheckMinutes_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_CheckMinutes_ToolTip)); }
        }

        public static string ClerkAgenda_ButtonPrintMinutes_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonPrintMinutes_Text)); }
        }

        public static string ClerkAgenda_ButtonPrintMinutes_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonPrintMinutes_ToolTip)); }
        }

        public static string ClerkAgenda_ButtonEmailMinutes_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonEmailMinutes_Text)); }
        }

        public static string ClerkAgenda_ButtonEmailMinutes_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonEmailMinutes_ToolTip)); }
        }

        /// <summary>
        /// The agenda and reports prep keys match the minutes layout, with a bare Prep… key and a
        /// Check…_ToolTip key.
        /// </summary>
        public static string ClerkAgenda_PrepAgenda
        {
            get { return Get(nameof(ClerkAgenda_PrepAgenda)); }
        }

        public static string ClerkAgenda_CheckAgenda_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_CheckAgenda_ToolTip)); }
        }

        public static string ClerkAgenda_PrepReports
        {
            get { return Get(nameof(ClerkAgenda_PrepReports)); }
        }

        public static string ClerkAgenda_CheckReports_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_CheckReports_ToolTip)); }
        }

        /// <summary>
        /// The check-mail, add-file and use-file buttons are three more _Text/_ToolTip pairs under
        /// ClerkAgenda_.
        /// </summary>
        public static string ClerkAgenda_ButtonCheckMail_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonCheckMail_Text)); }
        }

        public static string ClerkAgenda_ButtonCheckMail_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonCheckMail_ToolTip)); }
        }

        public static string ClerkAgenda_ButtonAddFile_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonAddFile_Text)); }
        }

        public static string ClerkAgenda_ButtonAddFile_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonAddFile_ToolTip)); }
        }

        public static string ClerkAgenda_ButtonUseFile_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonUseFile_Text)); }
        }

        public static string ClerkAgenda_ButtonUseFile_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonUseFile_ToolTip)); }
        }

        public static string ClerkAgenda_PrepSignIn
        {
            get { return Get(nameof(ClerkAgenda_PrepSignIn)); }
        }

        public static string ClerkAgenda_CheckSignIn_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_CheckSignIn_ToolTip)); }
        }

        /// <summary>
        /// The tooltip partner of this key, ClerkAgenda_ButtonSignIn_ToolTip, is declared after the
        /// ClerkRoll members. C# member order does not matter, so the pair works the same as if the
        /// two were adjacent.
        /// </summary>
        public static string ClerkAgenda_ButtonSignIn_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonSignIn_Text)); }
        }

        /// <summary>
        /// The ClerkRoll_ prefix starts here. Get receives "ClerkRoll_Tab_Text" and then
        /// "ClerkRoll_Tab_ToolTip".
        /// </summary>
        public static string ClerkRoll_Tab_Text
        {
            get { return Get(nameof(ClerkRoll_Tab_Text)); }
        }

        public static string ClerkRoll_Tab_ToolTip
        {
            get { return Get(nameof(ClerkRoll_Tab_ToolTip)); }
        }

        public static string ClerkRoll_ButtonScan_Text
        {
            get { return Get(nameof(ClerkRoll_ButtonScan_Text)); }
        }

        public static string ClerkRoll_ButtonScan_ToolTip
        {
            get { return Get(nameof(ClerkRoll_ButtonScan_ToolTip)); }
        }

        public static string ClerkRoll_ButtonPhone_Text
        {
            get { return Get(nameof(ClerkRoll_ButtonPhone_Text)); }
        }

        public static string ClerkRoll_ButtonPhone_ToolTip
        {
            get { return Get(nameof(ClerkRoll_ButtonPhone_ToolTip)); }
        }

        /// <summary>
        /// This tooltip key is separate from ClerkRoll_ButtonPhone_ToolTip. Which of the two a
        /// caller reads is chosen outside these getters.
        /// </summary>
        public static string ClerkRoll_ButtonPhoneOffline_ToolTip
        {
            get { return Get(nameof(ClerkRoll_ButtonPhoneOffline_ToolTip)); }
        }

        /// <summary>
        /// A suffix-less ClerkRoll_ key, "ClerkRoll_PhoneOffline". It is distinct from the
        /// ClerkRollPhone_StatusOffline key below.
        /// </summary>
        public static string ClerkRoll_PhoneOffline
        {
            get { return Get(nameof(ClerkRoll_PhoneOffline)); }
        }

        /// <summary>
        /// The ClerkRollPhone_ prefix is a different literal from ClerkRoll_. Keys such as
        /// "ClerkRollPhone_Form_Text" share no lookup with the ClerkRoll_ family.
        /// </summary>
        public static string ClerkRollPhone_Form_Text
        {
            get { return Get(nameof(ClerkRollPhone_Form_Text)); }
        }

        public static string ClerkRollPhone_LabelPageTitle_Text
        {
            get { return Get(nameof(ClerkRollPhone_LabelPageTitle_Text)); }
        }

        public static string ClerkRollPhone_LabelNote_Text
        {
            get { return Get(nameof(ClerkRollPhone_LabelNote_Text)); }
        }

        /// <summary>
        /// The five Status… keys have no suffix. Any formatting of values into them, such as a page
        /// count, is not done here.
        /// </summary>
        public static string ClerkRollPhone_StatusWaiting
        {
            get { return Get(nameof(ClerkRollPhone_StatusWaiting)); }
        }

        public static string ClerkRollPhone_StatusPages
        {
            get { return Get(nameof(ClerkRollPhone_StatusPages)); }
        }

        public static string ClerkRollPhone_StatusExpired
        {
            get { return Get(nameof(ClerkRollPhone_StatusExpired)); }
        }

        public static string ClerkRollPhone_StatusOffline
        {
            get { return Get(nameof(ClerkRollPhone_StatusOffline)); }
        }

        public static string ClerkRollPhone_StatusRejected
        {
            get { return Get(nameof(ClerkRollPhone_StatusRejected)); }
        }

        /// <summary>
        /// The renew and close buttons each carry a _Text/_ToolTip pair under ClerkRollPhone_.
        /// </summary>
        public static string ClerkRollPhone_ButtonRenew_Text
        {
            get { return Get(nameof(ClerkRollPhone_ButtonRenew_Text)); }
        }

        public static string ClerkRollPhone_ButtonRenew_ToolTip
        {
            get { return Get(nameof(ClerkRollPhone_ButtonRenew_ToolTip)); }
        }

        public static string ClerkRollPhone_ButtonClose_Text
        {
            get { return Get(nameof(ClerkRollPhone_ButtonClose_Text)); }
        }

        public static string ClerkRollPhone_ButtonClose_ToolTip
        {
            get { return Get(nameof(ClerkRollPhone_ButtonClose_ToolTip)); }
        }

        /// <summary>
        /// The add, approve and reopen members return to the ClerkRoll_ prefix.
        /// ClerkRoll_ButtonAdd_Text is a different key from ClerkAgenda_ButtonAdd_Text.
        /// </summary>
        public static string ClerkRoll_ButtonAdd_Text
        {
            get { return Get(nameof(ClerkRoll_ButtonAdd_Text)); }
        }

        public static string ClerkRoll_ButtonAdd_ToolTip
        {
            get { return Get(nameof(ClerkRoll_ButtonAdd_ToolTip)); }
        }

        public static string ClerkRoll_ButtonApprove_Text
        {
            get { return Get(nameof(ClerkRoll_ButtonApprove_Text)); }
        }

        public static string ClerkRoll_ButtonApprove_ToolTip
        {
            get { return Get(nameof(ClerkRoll_ButtonApprove_ToolTip)); }
        }

        public static string ClerkRoll_ButtonReopen_Text
        {
            get { return Get(nameof(ClerkRoll_ButtonReopen_Text)); }
        }

        public static string ClerkRoll_ButtonReopen_ToolTip
        {
            get { return Get(nameof(ClerkRoll_ButtonReopen_ToolTip)); }
        }

        /// <summary>
        /// The present and absent buttons are independent pairs, giving four keys in total.
        /// </summary>
        public static string ClerkRoll_ButtonPresent_Text
        {
            get { return Get(nameof(ClerkRoll_ButtonPresent_Text)); }
        }

        public static string ClerkRoll_ButtonPresent_ToolTip
        {
            get { return Get(nameof(ClerkRoll_ButtonPresent_ToolTip)); }
        }

        public static string ClerkRoll_ButtonAbsent_Text
        {
            get { return Get(nameof(ClerkRoll_ButtonAbsent_Text)); }
        }

        public static string ClerkRoll_ButtonAbsent_ToolTip
        {
            get { return Get(nameof(ClerkRoll_ButtonAbsent_ToolTip)); }
        }

        /// <summary>
        /// The list and person members have tooltip-only keys, read as "ClerkRoll_List_ToolTip" and
        /// "ClerkRoll_Person_ToolTip".
        /// </summary>
        public static string ClerkRoll_List_ToolTip
        {
            get { return Get(nameof(ClerkRoll_List_ToolTip)); }
        }

        public static string ClerkRoll_Person_ToolTip
        {
            get { return Get(nameof(ClerkRoll_Person_ToolTip)); }
        }

        public static string ClerkRoll_ButtonUseName_Text
        {
            get { return Get(nameof(ClerkRoll_ButtonUseName_Text)); }
        }

        public static string ClerkRoll_ButtonUseName_ToolTip
        {
            get { return Get(nameof(ClerkRoll_ButtonUseName_ToolTip)); }
        }

        /// <summary>
        /// Side has a button key pair plus a separate combo tooltip key, so three lookups share the
        /// "Side" part of their names.
        /// </summary>
        public static string ClerkRoll_ButtonSide_Text
        {
            get { return Get(nameof(ClerkRoll_ButtonSide_Text)); }
        }

        public static string ClerkRoll_ButtonSide_ToolTip
        {
            get { return Get(nameof(ClerkRoll_ButtonSide_ToolTip)); }
        }

        public static string ClerkRoll_ComboSide_ToolTip
        {
            get { return Get(nameof(ClerkRoll_ComboSide_ToolTip)); }
        }

        /// <summary>
        /// The skip button pair and the page combo tooltip follow. Each getter is still a single
        /// Get call.
        /// </summary>
        public static string ClerkRoll_ButtonSkip_Text
        {
            get { return Get(nameof(ClerkRoll_ButtonSkip_Text)); }
        }

        public static string ClerkRoll_ButtonSkip_ToolTip
        {
            get { return Get(nameof(ClerkRoll_ButtonSkip_ToolTip)); }
        }

        public static string ClerkRoll_ComboPage_ToolTip
        {
            get { return Get(nameof(ClerkRoll_ComboPage_ToolTip)); }
        }

        /// <summary>
        /// This completes the sign-in pair started by ClerkAgenda_ButtonSignIn_Text. Get receives
        /// "ClerkAgenda_ButtonSignIn_ToolTip".
        /// </summary>
        public static string ClerkAgenda_ButtonSignIn_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonSignIn_ToolTip)); }
        }

        /// <summary>
        /// The notice and quorum prep members repeat the bare Prep… key plus Check…_ToolTip layout
        /// used for minutes, agenda, reports and sign-in.
        /// </summary>
        public static string ClerkAgenda_PrepNotice
        {
            get { return Get(nameof(ClerkAgenda_PrepNotice)); }
        }

        public static string ClerkAgenda_CheckNotice_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_CheckNotice_ToolTip)); }
        }

        public static string ClerkAgenda_ButtonCalendar_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonCalendar_Text)); }
        }

        public static string ClerkAgenda_ButtonCalendar_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonCalendar_ToolTip)); }
        }

        public static string ClerkAgenda_PrepQuorum
        {
            get { return Get(nameof(ClerkAgenda_PrepQuorum)); }
        }

        public static string ClerkAgenda_CheckQuorum_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_CheckQuorum_ToolTip)); }
        }

        /// <summary>
        /// The confirm-quorum, calendar and two packet buttons each have their own _Text/_ToolTip
        /// keys, with no sharing between them.
        /// </summary>
        public static string ClerkAgenda_ButtonConfirmQuorum_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonConfirmQuorum_Text)); }
        }

        public static string ClerkAgenda_ButtonConfirmQuorum_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonConfirmQuorum_ToolTip)); }
        }

        public static string ClerkAgenda_ButtonPacketPrint_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonPacketPrint_Text)); }
        }

        public static string ClerkAgenda_ButtonPacketPrint_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonPacketPrint_ToolTip)); }
        }

        public static string ClerkAgenda_ButtonPacketEmail_Text
        {
            get { return Get(nameof(ClerkAgenda_ButtonPacketEmail_Text)); }
        }

        public static string ClerkAgenda_ButtonPacketEmail_ToolTip
        {
            get { return Get(nameof(ClerkAgenda_ButtonPacketEmail_ToolTip)); }
        }

        /// <summary>
        /// The last member has only a _Text key, "ClerkAgenda_TabSettings_Text", and is read
        /// through Get like every other.
        /// </summary>
        public static string ClerkAgenda_TabSettings_Text
        {
            get { return Get(nameof(ClerkAgenda_TabSettings_Text)); }
        }
    }
}
