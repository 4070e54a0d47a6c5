/*
 * Each read-only static property on the partial Strings class returns the result of calling Get
 * with a string literal spelled exactly like the property's own name. Nothing is stored here, so
 * every read makes a new Get call, and a caller that keeps the returned string keeps whatever Get
 * produced at that moment. Members are grouped by a leading prefix (EmailPollResults, AiWriting,
 * Newsletter, Tithely and others) followed by a control or message name. No call order is needed;
 * any property can be read at any time, on its own.
 */
namespace PrineZo {
    public static partial class Strings {
		/// <summary>
		/// The key passed to Get is a plain literal and is not derived from the property. Renaming
		/// EmailPollResults_ButtonClose_Text with a refactoring tool leaves the literal unchanged,
		/// so the lookup keeps using the old key. When adding or renaming a member, change the name
		/// and the literal together, matching case and underscores.
		/// </summary>
		public static string EmailPollResults_ButtonClose_Text {
			get { return Get("EmailPollResults_ButtonClose_Text"); }
		}
		
		/// <summary>
		/// A _Text member and a _ToolTip member for the same control are two independent lookups.
		/// Changing the entry behind one has no effect on the other, and a caller must read both
		/// properties to fill a caption and its tool tip.
		/// </summary>
		public static string EmailPollResults_ButtonClose_ToolTip {
			get { return Get("EmailPollResults_ButtonClose_ToolTip"); }
		}
		
		public static string EmailPollResults_ButtonHelp_Text {
			get { return Get("EmailPollResults_ButtonHelp_Text"); }
		}
		
		public static string EmailPollResults_ButtonHelp_ToolTip {
			get { return Get("EmailPollResults_ButtonHelp_ToolTip"); }
		}
		
		/// <summary>
		/// EmailPollResults_WebsiteMiss and the members down to EmailPollResults_EmptyQuestion have
		/// no control segment and no _Text or _ToolTip suffix. The Prefix_Control_Suffix pattern
		/// holds only for the members that end in one of those suffixes.
		/// </summary>
		public static string EmailPollResults_WebsiteMiss {
			get { return Get("EmailPollResults_WebsiteMiss"); }
		}
		
		public static string EmailPollResults_WebsiteOk {
			get { return Get("EmailPollResults_WebsiteOk"); }
		}
		
		public static string EmailPollResults_NoReminder {
			get { return Get("EmailPollResults_NoReminder"); }
		}
		
		public static string EmailPollResults_ConfirmReminder {
			get { return Get("EmailPollResults_ConfirmReminder"); }
		}
		
		public static string EmailPollResults_ReminderSent {
			get { return Get("EmailPollResults_ReminderSent"); }
		}
		
		public static string EmailPollResults_CountLine {
			get { return Get("EmailPollResults_CountLine"); }
		}
		
		public static string EmailPollResults_CsvFilter {
			get { return Get("EmailPollResults_CsvFilter"); }
		}
		
		public static string EmailPollResults_ExportFailed {
			get { return Get("EmailPollResults_ExportFailed"); }
		}
		
		/// <summary>
		/// EmailPollResults_Help and EmailPollResults_ButtonHelp_Text are different keys. Using one
		/// where the other was meant still compiles but fetches a different entry, so pick by full
		/// name, not by the shared Help segment.
		/// </summary>
		public static string EmailPollResults_Help {
			get { return Get("EmailPollResults_Help"); }
		}
		
		public static string EmailPollResults_EmptyQuestion {
			get { return Get("EmailPollResults_EmptyQuestion"); }
		}
		
		/// <summary>
		/// The prefix is part of every key, so AiWriting_WriteDraft_Text and a member with the same
		/// tail under another prefix are separate entries, even when everything after the first
		/// underscore matches.
		/// </summary>
		public static string AiWriting_WriteDraft_Text {
			get { return Get("AiWriting_WriteDraft_Text"); }
		}
		
		public static string AiWriting_WriteDraft_ToolTip {
			get { return Get("AiWriting_WriteDraft_ToolTip"); }
		}
		
		public static string AiWriting_Improve_Text {
			get { return Get("AiWriting_Improve_Text"); }
		}
		
		public static string AiWriting_Improve_ToolTip {
			get { return Get("AiWriting_Improve_ToolTip"); }
		}
		
		/// <summary>
		/// AiWriting_Form_Text, Newsletter_Form_Text, TithelyKeys_Form_Text and
		/// TithelyUnmatched_Form_Text all use Form as the control segment. They are four distinct
		/// keys, one per prefix.
		/// </summary>
		public static string AiWriting_Form_Text {
			get { return Get("AiWriting_Form_Text"); }
		}
		
		public static string AiWriting_LabelBrand_Text {
			get { return Get("AiWriting_LabelBrand_Text"); }
		}
		
		public static string AiWriting_LabelPageTitle_Text {
			get { return Get("AiWriting_LabelPageTitle_Text"); }
		}
		
		public static string AiWriting_LabelInstruction_Text {
			get { return Get("AiWriting_LabelInstruction_Text"); }
		}
		
		public static string AiWriting_LabelExample_Text {
			get { return Get("AiWriting_LabelExample_Text"); }
		}
		
		public static string AiWriting_LabelNotSent_Text {
			get { return Get("AiWriting_LabelNotSent_Text"); }
		}
		
		public static string AiWriting_LabelPreview_Text {
			get { return Get("AiWriting_LabelPreview_Text"); }
		}
		
		public static string AiWriting_LabelSms_Text {
			get { return Get("AiWriting_LabelSms_Text"); }
		}
		
		public static string AiWriting_WholeMessage_Text {
			get { return Get("AiWriting_WholeMessage_Text"); }
		}
		
		public static string AiWriting_Working_Text {
			get { return Get("AiWriting_Working_Text"); }
		}
		
		public static string AiWriting_ButtonCreate_ToolTip {
			get { return Get("AiWriting_ButtonCreate_ToolTip"); }
		}
		
		public static string AiWriting_ButtonReplace_Text {
			get { return Get("AiWriting_ButtonReplace_Text"); }
		}
		
		public static string AiWriting_ButtonReplace_ToolTip {
			get { return Get("AiWriting_ButtonReplace_ToolTip"); }
		}
		
		public static string AiWriting_ButtonInsert_Text {
			get { return Get("AiWriting_ButtonInsert_Text"); }
		}
		
		public static string AiWriting_ButtonInsert_ToolTip {
			get { return Get("AiWriting_ButtonInsert_ToolTip"); }
		}
		
		public static string AiWriting_ButtonDiscard_Text {
			get { return Get("AiWriting_ButtonDiscard_Text"); }
		}
		
		public static string AiWriting_ButtonDiscard_ToolTip {
			get { return Get("AiWriting_ButtonDiscard_ToolTip"); }
		}
		
		public static string AiWriting_ButtonOpenAiServices_Text {
			get { return Get("AiWriting_ButtonOpenAiServices_Text"); }
		}
		
		public static string AiWriting_ButtonOpenAiServices_ToolTip {
			get { return Get("AiWriting_ButtonOpenAiServices_ToolTip"); }
		}
		
		/// <summary>
		/// The preset members do not follow the usual pairing. The caption key is
		/// AiWriting_PresetShorter_Text, with no Button segment, while the tool tip key is
		/// AiWriting_ButtonPresetShorter_ToolTip, with one. The same split holds for Friendlier,
		/// Clearer, Grammar, Formal and Custom, so searching for AiWriting_ButtonPreset followed by
		/// _Text matches none of these twelve members.
		/// </summary>
		public static string AiWriting_PresetShorter_Text {
			get { return Get("AiWriting_PresetShorter_Text"); }
		}
		
		public static string AiWriting_ButtonPresetShorter_ToolTip {
			get { return Get("AiWriting_ButtonPresetShorter_ToolTip"); }
		}
		
		public static string AiWriting_PresetFriendlier_Text {
			get { return Get("AiWriting_PresetFriendlier_Text"); }
		}
		
		public static string AiWriting_ButtonPresetFriendlier_ToolTip {
			get { return Get("AiWriting_ButtonPresetFriendlier_ToolTip"); }
		}
		
		public static string AiWriting_PresetClearer_Text {
			get { return Get("AiWriting_PresetClearer_Text"); }
		}
		
		public static string AiWriting_ButtonPresetClearer_ToolTip {
			get { return Get("AiWriting_ButtonPresetClearer_ToolTip"); }
		}
		
		public static string AiWriting_PresetGrammar_Text {
			get { return Get("AiWriting_PresetGrammar_Text"); }
		}
		
		public static string AiWriting_ButtonPresetGrammar_ToolTip {
			get { return Get("AiWriting_ButtonPresetGrammar_ToolTip"); }
		}
		
		public static string AiWriting_PresetFormal_Text {
			get { return Get("AiWriting_PresetFormal_Text"); }
		}
		
		public static string AiWriting_ButtonPresetFormal_ToolTip {
			get { return Get("AiWriting_ButtonPresetFormal_ToolTip"); }
		}
		
		public static string AiWriting_PresetCustom_Text {
			get { return Get("AiWriting_PresetCustom_Text"); }
		}
		
		public static string AiWriting_ButtonPresetCustom_ToolTip {
			get { return Get("AiWriting_ButtonPresetCustom_ToolTip"); }
		}
		
		/// <summary>
		/// The members from AiWriting_NeedKey_Text to AiWriting_ProviderBills_Text have no control
		/// segment but still end in _Text. The EmailPollResults messages drop that suffix, so copy
		/// the exact spelling instead of the pattern of a neighbouring group.
		/// </summary>
		public static string AiWriting_NeedKey_Text {
			get { return Get("AiWriting_NeedKey_Text"); }
		}
		
		public static string AiWriting_Off_Text {
			get { return Get("AiWriting_Off_Text"); }
		}
		
		public static string AiWriting_NeedInstruction_Text {
			get { return Get("AiWriting_NeedInstruction_Text"); }
		}
		
		public static string AiWriting_Stripped_Text {
			get { return Get("AiWriting_Stripped_Text"); }
		}
		
		public static string AiWriting_Blocked_Text {
			get { return Get("AiWriting_Blocked_Text"); }
		}
		
		public static string AiWriting_Tags_Text {
			get { return Get("AiWriting_Tags_Text"); }
		}
		
		public static string AiWriting_SmsLong_Text {
			get { return Get("AiWriting_SmsLong_Text"); }
		}
		
		public static string AiWriting_SmsChars_Text {
			get { return Get("AiWriting_SmsChars_Text"); }
		}
		
		public static string AiWriting_Failed_Text {
			get { return Get("AiWriting_Failed_Text"); }
		}
		
		public static string AiWriting_ProviderBills_Text {
			get { return Get("AiWriting_ProviderBills_Text"); }
		}
		
		/// <summary>
		/// Under AiFeatures, the CheckBox member has both a _Text and a _ToolTip key. The two Label
		/// members have only _Text keys.
		/// </summary>
		public static string AiFeatures_CheckBoxUseAiWriting_Text {
			get { return Get("AiFeatures_CheckBoxUseAiWriting_Text"); }
		}
		
		public static string AiFeatures_CheckBoxUseAiWriting_ToolTip {
			get { return Get("AiFeatures_CheckBoxUseAiWriting_ToolTip"); }
		}
		
		public static string AiFeatures_LabelTone_Text {
			get { return Get("AiFeatures_LabelTone_Text"); }
		}
		
		public static string AiFeatures_LabelToneExample_Text {
			get { return Get("AiFeatures_LabelToneExample_Text"); }
		}
		
		/// <summary>
		/// Both Notifications keys share the WriteNewsletter segment, so the caption key and the
		/// tool tip key differ only in their last segment.
		/// </summary>
		public static string Notifications_ButtonWriteNewsletter_Text {
			get { return Get("Notifications_ButtonWriteNewsletter_Text"); }
		}
		
		public static string Notifications_ButtonWriteNewsletter_ToolTip {
			get { return Get("Notifications_ButtonWriteNewsletter_ToolTip"); }
		}
		
		/// <summary>
		/// Unlike AiWriting, TithelyKeys and TithelyUnmatched, the Newsletter brand and page title
		/// keys have no Label segment: it is Newsletter_Brand_Text, not Newsletter_LabelBrand_Text.
		/// A key built by copying another group's pattern would not match these literals.
		/// </summary>
		public static string Newsletter_Form_Text {
			get { return Get("Newsletter_Form_Text"); }
		}
		
		public static string Newsletter_Brand_Text {
			get { return Get("Newsletter_Brand_Text"); }
		}
		
		public static string Newsletter_PageTitle_Text {
			get { return Get("Newsletter_PageTitle_Text"); }
		}
		
		/// <summary>
		/// Card members end in _Title, a third suffix next to _Text and _ToolTip.
		/// Newsletter_CardSections_Title and Newsletter_CardSection_Title differ only by one
		/// letter, and each is a separate key.
		/// </summary>
		public static string Newsletter_CardTemplate_Title {
			get { return Get("Newsletter_CardTemplate_Title"); }
		}
		
		public static string Newsletter_CardSections_Title {
			get { return Get("Newsletter_CardSections_Title"); }
		}
		
		public static string Newsletter_CardSection_Title {
			get { return Get("Newsletter_CardSection_Title"); }
		}
		
		public static string Newsletter_LabelTemplate_Text {
			get { return Get("Newsletter_LabelTemplate_Text"); }
		}
		
		public static string Newsletter_LabelSubject_Text {
			get { return Get("Newsletter_LabelSubject_Text"); }
		}
		
		public static string Newsletter_LabelGroups_Text {
			get { return Get("Newsletter_LabelGroups_Text"); }
		}
		
		public static string Newsletter_LabelHeading_Text {
			get { return Get("Newsletter_LabelHeading_Text"); }
		}
		
		public static string Newsletter_LabelKind_Text {
			get { return Get("Newsletter_LabelKind_Text"); }
		}
		
		public static string Newsletter_LabelBody_Text {
			get { return Get("Newsletter_LabelBody_Text"); }
		}
		
		public static string Newsletter_LabelImage_Text {
			get { return Get("Newsletter_LabelImage_Text"); }
		}
		
		public static string Newsletter_ImageChosen {
			get { return Get("Newsletter_ImageChosen"); }
		}
		
		/// <summary>
		/// Newsletter_KindText has no underscore before Text. Its key therefore differs from the
		/// _Text-suffixed pattern of Newsletter_LabelKind_Text, and it is one of four sibling keys
		/// with Newsletter_KindEvents, Newsletter_KindPrayers and Newsletter_KindSpotlight.
		/// </summary>
		public static string Newsletter_KindText {
			get { return Get("Newsletter_KindText"); }
		}
		
		public static string Newsletter_KindEvents {
			get { return Get("Newsletter_KindEvents"); }
		}
		
		public static string Newsletter_KindPrayers {
			get { return Get("Newsletter_KindPrayers"); }
		}
		
		public static string Newsletter_KindSpotlight {
			get { return Get("Newsletter_KindSpotlight"); }
		}
		
		public static string Newsletter_MergeHint {
			get { return Get("Newsletter_MergeHint"); }
		}
		
		public static string Newsletter_ImageNote {
			get { return Get("Newsletter_ImageNote"); }
		}
		
		/// <summary>
		/// The button captions sit in one block, and their tool tips sit in a later block that
		/// starts at Newsletter_ButtonSave_ToolTip. Declaration order inside the class has no
		/// effect on lookup, so a new button's members can go in either block.
		/// </summary>
		public static string Newsletter_ButtonMoveUp_Text {
			get { return Get("Newsletter_ButtonMoveUp_Text"); }
		}
		
		public static string Newsletter_ButtonMoveDown_Text {
			get { return Get("Newsletter_ButtonMoveDown_Text"); }
		}
		
		public static string Newsletter_ButtonAdd_Text {
			get { return Get("Newsletter_ButtonAdd_Text"); }
		}
		
		public static string Newsletter_ButtonRemove_Text {
			get { return Get("Newsletter_ButtonRemove_Text"); }
		}
		
		public static string Newsletter_ButtonChooseImage_Text {
			get { return Get("Newsletter_ButtonChooseImage_Text"); }
		}
		
		public static string Newsletter_ButtonRemoveImage_Text {
			get { return Get("Newsletter_ButtonRemoveImage_Text"); }
		}
		
		public static string Newsletter_ButtonSave_Text {
			get { return Get("Newsletter_ButtonSave_Text"); }
		}
		
		public static string Newsletter_ButtonReset_Text {
			get { return Get("Newsletter_ButtonReset_Text"); }
		}
		
		public static string Newsletter_ButtonPreview_Text {
			get { return Get("Newsletter_ButtonPreview_Text"); }
		}
		
		public static string Newsletter_ButtonTest_Text {
			get { return Get("Newsletter_ButtonTest_Text"); }
		}
		
		public static string Newsletter_ButtonSend_Text {
			get { return Get("Newsletter_ButtonSend_Text"); }
		}
		
		public static string Newsletter_ButtonClose_Text {
			get { return Get("Newsletter_ButtonClose_Text"); }
		}
		
		public static string Newsletter_ButtonHelp_Text {
			get { return Get("Newsletter_ButtonHelp_Text"); }
		}
		
		/// <summary>
		/// Newsletter_ButtonHelp_AccessibleName is the only member in this file with the
		/// _AccessibleName suffix. It is a third key for the same help button, next to
		/// Newsletter_ButtonHelp_Text and Newsletter_ButtonHelp_ToolTip, and is fetched on its own.
		/// </summary>
		public static string Newsletter_ButtonHelp_AccessibleName {
			get { return Get("Newsletter_ButtonHelp_AccessibleName"); }
		}
		
		public static string Newsletter_ButtonHelp_ToolTip {
			get { return Get("Newsletter_ButtonHelp_ToolTip"); }
		}
		
		public static string Newsletter_ButtonSave_ToolTip {
			get { return Get("Newsletter_ButtonSave_ToolTip"); }
		}
		
		public static string Newsletter_ButtonReset_ToolTip {
			get { return Get("Newsletter_ButtonReset_ToolTip"); }
		}
		
		public static string Newsletter_ButtonPreview_ToolTip {
			get { return Get("Newsletter_ButtonPreview_ToolTip"); }
		}
		
		public static string Newsletter_ButtonTest_ToolTip {
			get { return Get("Newsletter_ButtonTest_ToolTip"); }
		}
		
		public static string Newsletter_ButtonSend_ToolTip {
			get { return Get("Newsletter_ButtonSend_ToolTip"); }
		}
		
		public static string Newsletter_ButtonClose_ToolTip {
			get { return Get("Newsletter_ButtonClose_ToolTip"); }
		}
		
		public static string Newsletter_ButtonMoveUp_ToolTip {
			get { return Get("Newsletter_ButtonMoveUp_ToolTip"); }
		}
		
		public static string Newsletter_ButtonMoveDown_ToolTip {
			get { return Get("Newsletter_ButtonMoveDown_ToolTip"); }
		}
		
		public static string Newsletter_ButtonAdd_ToolTip {
			get { return Get("Newsletter_ButtonAdd_ToolTip"); }
		}
		
		public static string Newsletter_ButtonRemove_ToolTip {
			get { return Get("Newsletter_ButtonRemove_ToolTip"); }
		}
		
		public static string Newsletter_ButtonChooseImage_ToolTip {
			get { return Get("Newsletter_ButtonChooseImage_ToolTip"); }
		}
		
		public static string Newsletter_ButtonRemoveImage_ToolTip {
			get { return Get("Newsletter_ButtonRemoveImage_ToolTip"); }
		}
		
		/// <summary>
		/// The tool tips from Newsletter_Templates_ToolTip to Newsletter_Body_ToolTip name the
		/// field directly, with no Label or Button segment. For example, Newsletter_Subject_ToolTip
		/// and Newsletter_LabelSubject_Text do not share a name stem even though both mention
		/// Subject.
		/// </summary>
		public static string Newsletter_Templates_ToolTip {
			get { return Get("Newsletter_Templates_ToolTip"); }
		}
		
		public static string Newsletter_Subject_ToolTip {
			get { return Get("Newsletter_Subject_ToolTip"); }
		}
		
		public static string Newsletter_Groups_ToolTip {
			get { return Get("Newsletter_Groups_ToolTip"); }
		}
		
		public static string Newsletter_Sections_ToolTip {
			get { return Get("Newsletter_Sections_ToolTip"); }
		}
		
		public static string Newsletter_Heading_ToolTip {
			get { return Get("Newsletter_Heading_ToolTip"); }
		}
		
		public static string Newsletter_Kind_ToolTip {
			get { return Get("Newsletter_Kind_ToolTip"); }
		}
		
		public static string Newsletter_Body_ToolTip {
			get { return Get("Newsletter_Body_ToolTip"); }
		}
		
		public static string Newsletter_Saved {
			get { return Get("Newsletter_Saved"); }
		}
		
		/// <summary>
		/// The Reset, Remove and Close sets each have a Title key and a Body key plus choice words.
		/// Close has three choices (Save, Discard, Cancel), while Reset and Remove have two each
		/// (Yes, No), and every choice is its own key.
		/// </summary>
		public static string Newsletter_ResetTitle {
			get { return Get("Newsletter_ResetTitle"); }
		}
		
		public static string Newsletter_ResetBody {
			get { return Get("Newsletter_ResetBody"); }
		}
		
		public static string Newsletter_ResetYes {
			get { return Get("Newsletter_ResetYes"); }
		}
		
		public static string Newsletter_ResetNo {
			get { return Get("Newsletter_ResetNo"); }
		}
		
		public static string Newsletter_RemoveTitle {
			get { return Get("Newsletter_RemoveTitle"); }
		}
		
		public static string Newsletter_RemoveBody {
			get { return Get("Newsletter_RemoveBody"); }
		}
		
		public static string Newsletter_RemoveYes {
			get { return Get("Newsletter_RemoveYes"); }
		}
		
		public static string Newsletter_RemoveNo {
			get { return Get("Newsletter_RemoveNo"); }
		}
		
		public static string Newsletter_CloseTitle {
			get { return Get("Newsletter_CloseTitle"); }
		}
		
		public static string Newsletter_CloseBody {
			get { return Get("Newsletter_CloseBody"); }
		}
		
		/// <summary>
		/// Newsletter_CloseSave is a different key from Newsletter_ButtonSave_Text, although both
		/// end in the word Save. Editing the entry for one does not change the other.
		/// </summary>
		public static string Newsletter_CloseSave {
			get { return Get("Newsletter_CloseSave"); }
		}
		
		public static string Newsletter_CloseDiscard {
			get { return Get("Newsletter_CloseDiscard"); }
		}
		
		public static string Newsletter_CloseCancel {
			get { return Get("Newsletter_CloseCancel"); }
		}
		
		public static string Newsletter_NoEmail {
			get { return Get("Newsletter_NoEmail"); }
		}
		
		/// <summary>
		/// The four Newsletter_Test members (Title, Sent, Failed, Subject) are separate from
		/// Newsletter_ButtonTest_Text and Newsletter_ButtonTest_ToolTip, which name the button
		/// itself.
		/// </summary>
		public static string Newsletter_TestTitle {
			get { return Get("Newsletter_TestTitle"); }
		}
		
		public static string Newsletter_TestSent {
			get { return Get("Newsletter_TestSent"); }
		}
		
		public static string Newsletter_TestFailed {
			get { return Get("Newsletter_TestFailed"); }
		}
		
		public static string Newsletter_TestSubject {
			get { return Get("Newsletter_TestSubject"); }
		}
		
		public static string Newsletter_NoGroups {
			get { return Get("Newsletter_NoGroups"); }
		}
		
		public static string Newsletter_NoRecipients {
			get { return Get("Newsletter_NoRecipients"); }
		}
		
		public static string Newsletter_ConfirmSend {
			get { return Get("Newsletter_ConfirmSend"); }
		}
		
		/// <summary>
		/// Newsletter_SendYes and Newsletter_SendNo are separate from the Reset and Remove Yes/No
		/// keys, so each set of choices can be worded on its own.
		/// </summary>
		public static string Newsletter_SendYes {
			get { return Get("Newsletter_SendYes"); }
		}
		
		public static string Newsletter_SendNo {
			get { return Get("Newsletter_SendNo"); }
		}
		
		public static string Newsletter_SendWithoutSaving {
			get { return Get("Newsletter_SendWithoutSaving"); }
		}
		
		public static string Newsletter_SendResult {
			get { return Get("Newsletter_SendResult"); }
		}
		
		public static string Newsletter_EmptyEvents {
			get { return Get("Newsletter_EmptyEvents"); }
		}
		
		public static string Newsletter_EmptyPrayers {
			get { return Get("Newsletter_EmptyPrayers"); }
		}
		
		public static string Newsletter_FooterNote {
			get { return Get("Newsletter_FooterNote"); }
		}
		
		public static string Newsletter_ImageFailed {
			get { return Get("Newsletter_ImageFailed"); }
		}
		
		public static string Newsletter_AddHeading {
			get { return Get("Newsletter_AddHeading"); }
		}
		
		public static string Newsletter_PreviewTitle {
			get { return Get("Newsletter_PreviewTitle"); }
		}
		
		/// <summary>
		/// Newsletter_PreviewClose has neither a Button segment nor a suffix, while the key beside
		/// it is Newsletter_ButtonPreviewClose_ToolTip. Newsletter_HelpAnnunciate,
		/// Newsletter_HelpManual and Newsletter_HelpClose sit next to
		/// Newsletter_ButtonAnnunciate_ToolTip, Newsletter_ButtonManual_ToolTip and
		/// Newsletter_ButtonHelpClose_ToolTip in the same way, so matching their names by pattern
		/// fails.
		/// </summary>
		public static string Newsletter_PreviewClose {
			get { return Get("Newsletter_PreviewClose"); }
		}
		
		public static string Newsletter_ButtonPreviewClose_ToolTip {
			get { return Get("Newsletter_ButtonPreviewClose_ToolTip"); }
		}
		
		public static string Newsletter_PreviewFailed {
			get { return Get("Newsletter_PreviewFailed"); }
		}
		
		public static string Newsletter_HelpTitle {
			get { return Get("Newsletter_HelpTitle"); }
		}
		
		public static string Newsletter_HelpAnnunciate {
			get { return Get("Newsletter_HelpAnnunciate"); }
		}
		
		public static string Newsletter_HelpManual {
			get { return Get("Newsletter_HelpManual"); }
		}
		
		public static string Newsletter_HelpClose {
			get { return Get("Newsletter_HelpClose"); }
		}
		
		public static string Newsletter_ButtonAnnunciate_ToolTip {
			get { return Get("Newsletter_ButtonAnnunciate_ToolTip"); }
		}
		
		public static string Newsletter_ButtonManual_ToolTip {
			get { return Get("Newsletter_ButtonManual_ToolTip"); }
		}
		
		public static string Newsletter_ButtonHelpClose_ToolTip {
			get { return Get("Newsletter_ButtonHelpClose_ToolTip"); }
		}
		
		/// <summary>
		/// The Offering members that mention Tithely keep the Offering prefix, so a search under
		/// the Tithely prefix alone misses Offering_CardTithely_Title and the three Offering_Button
		/// pairs.
		/// </summary>
		public static string Offering_CardTithely_Title {
			get { return Get("Offering_CardTithely_Title"); }
		}
		
		public static string Offering_ButtonSyncTithely_Text {
			get { return Get("Offering_ButtonSyncTithely_Text"); }
		}
		
		public static string Offering_ButtonSyncTithely_ToolTip {
			get { return Get("Offering_ButtonSyncTithely_ToolTip"); }
		}
		
		public static string Offering_ButtonTithelyKeys_Text {
			get { return Get("Offering_ButtonTithelyKeys_Text"); }
		}
		
		public static string Offering_ButtonTithelyKeys_ToolTip {
			get { return Get("Offering_ButtonTithelyKeys_ToolTip"); }
		}
		
		public static string Offering_ButtonTithelyReview_Text {
			get { return Get("Offering_ButtonTithelyReview_Text"); }
		}
		
		public static string Offering_ButtonTithelyReview_ToolTip {
			get { return Get("Offering_ButtonTithelyReview_ToolTip"); }
		}
		
		/// <summary>
		/// Tithely members have no suffix. Tithely_TestOk, Tithely_TestFailed and
		/// Tithely_TestUnreachable are three distinct keys, as are Tithely_KeysNotSaved,
		/// Tithely_KeysSaved and Tithely_KeysNeedBoth.
		/// </summary>
		public static string Tithely_SampleReady {
			get { return Get("Tithely_SampleReady"); }
		}
		
		public static string Tithely_HostedUnavailable {
			get { return Get("Tithely_HostedUnavailable"); }
		}
		
		public static string Tithely_TestOk {
			get { return Get("Tithely_TestOk"); }
		}
		
		public static string Tithely_TestFailed {
			get { return Get("Tithely_TestFailed"); }
		}
		
		public static string Tithely_NeedKeys {
			get { return Get("Tithely_NeedKeys"); }
		}
		
		public static string Tithely_TestUnreachable {
			get { return Get("Tithely_TestUnreachable"); }
		}
		
		public static string Tithely_KeysNotSaved {
			get { return Get("Tithely_KeysNotSaved"); }
		}
		
		public static string Tithely_KeysSaved {
			get { return Get("Tithely_KeysSaved"); }
		}
		
		public static string Tithely_KeysNeedBoth {
			get { return Get("Tithely_KeysNeedBoth"); }
		}
		
		public static string Tithely_SyncFailed {
			get { return Get("Tithely_SyncFailed"); }
		}
		
		public static string Tithely_SyncOk {
			get { return Get("Tithely_SyncOk"); }
		}
		
		public static string Tithely_NoticeSubject {
			get { return Get("Tithely_NoticeSubject"); }
		}
		
		public static string Tithely_NoticeBody {
			get { return Get("Tithely_NoticeBody"); }
		}
		
		/// <summary>
		/// Tithely_StatusNever, Tithely_StatusLine and Tithely_StatusFailed share the Status
		/// segment but are independent lookups. A caller reads whichever one it needs, and nothing
		/// here links them.
		/// </summary>
		public static string Tithely_StatusNever {
			get { return Get("Tithely_StatusNever"); }
		}
		
		public static string Tithely_StatusLine {
			get { return Get("Tithely_StatusLine"); }
		}
		
		public static string Tithely_StatusFailed {
			get { return Get("Tithely_StatusFailed"); }
		}
		
		public static string Tithely_ReversedType {
			get { return Get("Tithely_ReversedType"); }
		}
		
		public static string Tithely_VoidedType {
			get { return Get("Tithely_VoidedType"); }
		}
		
		public static string Tithely_UnknownFundNote {
			get { return Get("Tithely_UnknownFundNote"); }
		}
		
		public static string Tithely_NoUnmatched {
			get { return Get("Tithely_NoUnmatched"); }
		}
		
		public static string Tithely_AssignOk {
			get { return Get("Tithely_AssignOk"); }
		}
		
		public static string Tithely_AssignNeed {
			get { return Get("Tithely_AssignNeed"); }
		}
		
		public static string Tithely_FundOk {
			get { return Get("Tithely_FundOk"); }
		}
		
		public static string Tithely_HostedNightly {
			get { return Get("Tithely_HostedNightly"); }
		}
		
		public static string Tithely_OfficeNightly {
			get { return Get("Tithely_OfficeNightly"); }
		}
		
		public static string TithelyKeys_LabelBrand_Text {
			get { return Get("TithelyKeys_LabelBrand_Text"); }
		}
		
		public static string TithelyKeys_LabelPageTitle_Text {
			get { return Get("TithelyKeys_LabelPageTitle_Text"); }
		}
		
		public static string TithelyKeys_Form_Text {
			get { return Get("TithelyKeys_Form_Text"); }
		}
		
		/// <summary>
		/// TithelyKeys_CardKeys_Title uses the _Title suffix, like the Newsletter card members, not
		/// _Text.
		/// </summary>
		public static string TithelyKeys_CardKeys_Title {
			get { return Get("TithelyKeys_CardKeys_Title"); }
		}
		
		public static string TithelyKeys_LabelHint_Text {
			get { return Get("TithelyKeys_LabelHint_Text"); }
		}
		
		public static string TithelyKeys_LabelOrganization_Text {
			get { return Get("TithelyKeys_LabelOrganization_Text"); }
		}
		
		public static string TithelyKeys_LabelPublicKey_Text {
			get { return Get("TithelyKeys_LabelPublicKey_Text"); }
		}
		
		public static string TithelyKeys_LabelPrivateKey_Text {
			get { return Get("TithelyKeys_LabelPrivateKey_Text"); }
		}
		
		/// <summary>
		/// The three TithelyKeys CheckBox members have only _Text keys, with no _ToolTip key beside
		/// them in this file.
		/// </summary>
		public static string TithelyKeys_CheckBoxLive_Text {
			get { return Get("TithelyKeys_CheckBoxLive_Text"); }
		}
		
		public static string TithelyKeys_CheckBoxSample_Text {
			get { return Get("TithelyKeys_CheckBoxSample_Text"); }
		}
		
		public static string TithelyKeys_CheckBoxOffice_Text {
			get { return Get("TithelyKeys_CheckBoxOffice_Text"); }
		}
		
		/// <summary>
		/// TithelyKeys_OtherPc has no control segment or suffix, unlike the Label and Button
		/// members around it.
		/// </summary>
		public static string TithelyKeys_OtherPc {
			get { return Get("TithelyKeys_OtherPc"); }
		}
		
		public static string TithelyKeys_ButtonTest_Text {
			get { return Get("TithelyKeys_ButtonTest_Text"); }
		}
		
		public static string TithelyKeys_ButtonTest_ToolTip {
			get { return Get("TithelyKeys_ButtonTest_ToolTip"); }
		}
		
		public static string TithelyKeys_ButtonSave_Text {
			get { return Get("TithelyKeys_ButtonSave_Text"); }
		}
		
		public static string TithelyKeys_ButtonSave_ToolTip {
			get { return Get("TithelyKeys_ButtonSave_ToolTip"); }
		}
		
		public static string TithelyKeys_ButtonHelp_Text {
			get { return Get("TithelyKeys_ButtonHelp_Text"); }
		}
		
		public static string TithelyKeys_ButtonHelp_ToolTip {
			get { return Get("TithelyKeys_ButtonHelp_ToolTip"); }
		}
		
		public static string TithelyKeys_ButtonClose_Text {
			get { return Get("TithelyKeys_ButtonClose_Text"); }
		}
		
		public static string TithelyKeys_ButtonClose_ToolTip {
			get { return Get("TithelyKeys_ButtonClose_ToolTip"); }
		}
		
		public static string TithelyUnmatched_LabelBrand_Text {
			get { return Get("TithelyUnmatched_LabelBrand_Text"); }
		}
		
		public static string TithelyUnmatched_LabelPageTitle_Text {
			get { return Get("TithelyUnmatched_LabelPageTitle_Text"); }
		}
		
		public static string TithelyUnmatched_Form_Text {
			get { return Get("TithelyUnmatched_Form_Text"); }
		}
		
		public static string TithelyUnmatched_CardReview_Title {
			get { return Get("TithelyUnmatched_CardReview_Title"); }
		}
		
		public static string TithelyUnmatched_LabelSearch_Text {
			get { return Get("TithelyUnmatched_LabelSearch_Text"); }
		}
		
		public static string TithelyUnmatched_LabelFund_Text {
			get { return Get("TithelyUnmatched_LabelFund_Text"); }
		}
		
		/// <summary>
		/// The TithelyUnmatched_Column members have no suffix, so their keys are the bare column
		/// names after the prefix.
		/// </summary>
		public static string TithelyUnmatched_ColumnDate {
			get { return Get("TithelyUnmatched_ColumnDate"); }
		}
		
		public static string TithelyUnmatched_ColumnName {
			get { return Get("TithelyUnmatched_ColumnName"); }
		}
		
		public static string TithelyUnmatched_ColumnFund {
			get { return Get("TithelyUnmatched_ColumnFund"); }
		}
		
		public static string TithelyUnmatched_ColumnAmount {
			get { return Get("TithelyUnmatched_ColumnAmount"); }
		}
		
		public static string TithelyUnmatched_ColumnNeed {
			get { return Get("TithelyUnmatched_ColumnNeed"); }
		}
		
		/// <summary>
		/// TithelyUnmatched_NeedsPerson, TithelyUnmatched_NeedsFund and TithelyUnmatched_NeedFund
		/// are three keys. NeedsFund and NeedFund differ by a single letter, so reading the wrong
		/// one compiles and returns a different entry.
		/// </summary>
		public static string TithelyUnmatched_NeedsPerson {
			get { return Get("TithelyUnmatched_NeedsPerson"); }
		}
		
		public static string TithelyUnmatched_NeedsFund {
			get { return Get("TithelyUnmatched_NeedsFund"); }
		}
		
		public static string TithelyUnmatched_NeedFund {
			get { return Get("TithelyUnmatched_NeedFund"); }
		}
		
		public static string TithelyUnmatched_ButtonAssign_Text {
			get { return Get("TithelyUnmatched_ButtonAssign_Text"); }
		}
		
		public static string TithelyUnmatched_ButtonAssign_ToolTip {
			get { return Get("TithelyUnmatched_ButtonAssign_ToolTip"); }
		}
		
		public static string TithelyUnmatched_ButtonMoveFund_Text {
			get { return Get("TithelyUnmatched_ButtonMoveFund_Text"); }
		}
		
		public static string TithelyUnmatched_ButtonMoveFund_ToolTip {
			get { return Get("TithelyUnmatched_ButtonMoveFund_ToolTip"); }
		}
		
		public static string TithelyUnmatched_ButtonHelp_Text {
			get { return Get("TithelyUnmatched_ButtonHelp_Text"); }
		}
		
		public static string TithelyUnmatched_ButtonHelp_ToolTip {
			get { return Get("TithelyUnmatched_ButtonHelp_ToolTip"); }
		}
		
		public static string TithelyUnmatched_ButtonClose_Text {
			get { return Get("TithelyUnmatched_ButtonClose_Text"); }
		}
		
		public static string TithelyUnmatched_ButtonClose_ToolTip {
			get { return Get("TithelyUnmatched_ButtonClose_ToolTip"); }
		}
		
		/// <summary>
		/// The EmailPolls prefix is distinct from EmailPollResults, and the Check segment here is
		/// not CheckBox. The key must match this spelling exactly.
		/// </summary>
		public static string EmailPolls_CheckLeadersCanSend_Text {
			get { return Get("EmailPolls_CheckLeadersCanSend_Text"); }
		}
		
		public static string EmailPolls_CheckLeadersCanSend_ToolTip {
			get { return Get("EmailPolls_CheckLeadersCanSend_ToolTip"); }
		}
		
		/// <summary>
		/// The RoleManager and UserManager members share everything after the prefix but are four
		/// separate keys, so each screen's wording is fetched independently.
		/// </summary>
		public static string RoleManager_CheckBoxModuleGroupPolls_Text {
			get { return Get("RoleManager_CheckBoxModuleGroupPolls_Text"); }
		}
		
		public static string RoleManager_CheckBoxModuleGroupPolls_ToolTip {
			get { return Get("RoleManager_CheckBoxModuleGroupPolls_ToolTip"); }
		}
		
		public static string UserManager_CheckBoxModuleGroupPolls_Text {
			get { return Get("UserManager_CheckBoxModuleGroupPolls_Text"); }
		}
		
		public static string UserManager_CheckBoxModuleGroupPolls_ToolTip {
			get { return Get("UserManager_CheckBoxModuleGroupPolls_ToolTip"); }
		}
		
		public static string Login_LabelCode_Text {
			get { return Get("Login_LabelCode_Text"); }
		}
		
		/// <summary>
		/// Login_CheckRemember_Text uses Check as the control segment, where RoleManager,
		/// UserManager, AiFeatures and TithelyKeys use CheckBox. Only the literal's exact spelling
		/// decides which entry Get is asked for.
		/// </summary>
		public static string Login_CheckRemember_Text {
			get { return Get("Login_CheckRemember_Text"); }
		}
		
		public static string Login_ButtonTextCode_Text {
			get { return Get("Login_ButtonTextCode_Text"); }
		}
		
		public static string Login_ButtonTextCode_ToolTip {
			get { return Get("Login_ButtonTextCode_ToolTip"); }
		}
    }
}
