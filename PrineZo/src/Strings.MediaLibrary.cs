/*
 * Exposes read-only static string properties on the partial Strings class, and each getter hands a
 * fixed string literal to Get and returns the result unchanged. Nothing is cached, so every read
 * of a property is a fresh Get call and sees whatever Get returns at that moment. No null check or
 * fallback is added, so whatever Get returns, null included, reaches the caller as is. Get
 * receives the literal, not the property name, so renaming a property or its key must be done by
 * hand on both sides. Properties are grouped by key prefix, but that grouping is only a
 * convention, and order in the class has no effect on any lookup.
 */
namespace PrineZo
{
    public static partial class Strings
    {   
        /// <summary>
        /// Every getter follows this shape, with a literal spelled exactly like the property, so
        /// reading Gen_Voice_OpeningExpenses calls Get with "Gen_Voice_OpeningExpenses". A typo in
        /// a literal still compiles and only shows up at run time in what Get returns, so compare
        /// the literal with the name when adding or editing an entry.
        /// </summary>
        public static string Gen_Voice_OpeningExpenses { get { return Get("Gen_Voice_OpeningExpenses"); } }
        /// <summary>
        /// The Update and Enter variants here and on the next lines are separate keys with separate
        /// getters. Nothing in this class picks one over the other, so the caller decides which to
        /// read.
        /// </summary>
        public static string Gen_Voice_UpdateNamed { get { return Get("Gen_Voice_UpdateNamed"); } }
        public static string Gen_Voice_EnterNamed { get { return Get("Gen_Voice_EnterNamed"); } }
        /// <summary>
        /// UpdateField and EnterField mirror the Named pair above, but they are distinct keys, so
        /// changing the text of one pair does not touch the other.
        /// </summary>
        public static string Gen_Voice_UpdateField { get { return Get("Gen_Voice_UpdateField"); } }
        public static string Gen_Voice_EnterField { get { return Get("Gen_Voice_EnterField"); } }
        public static string Gen_Voice_SelectState { get { return Get("Gen_Voice_SelectState"); } }
        public static string Gen_Voice_SelectCountry { get { return Get("Gen_Voice_SelectCountry"); } }
        public static string Gen_Voice_SelectBirth { get { return Get("Gen_Voice_SelectBirth"); } }
        public static string Gen_Voice_SelectGender { get { return Get("Gen_Voice_SelectGender"); } }
        public static string Gen_Voice_TakePictureNamed { get { return Get("Gen_Voice_TakePictureNamed"); } }
        public static string Gen_Voice_AddPickup { get { return Get("Gen_Voice_AddPickup"); } }
        public static string Gen_Voice_SelectPickup { get { return Get("Gen_Voice_SelectPickup"); } }
        /// <summary>
        /// PictureBefore, PickupBefore and GenderBefore are plain keys like the rest, and they take
        /// no arguments. Any value that has to go into the returned text has to be added by the
        /// caller after Get returns.
        /// </summary>
        public static string Gen_Voice_PictureBefore { get { return Get("Gen_Voice_PictureBefore"); } }
        public static string Gen_Voice_PickupBefore { get { return Get("Gen_Voice_PickupBefore"); } }
        public static string Gen_Voice_GenderBefore { get { return Get("Gen_Voice_GenderBefore"); } }
        public static string Gen_Voice_SelectRelationship { get { return Get("Gen_Voice_SelectRelationship"); } }
        public static string Gen_Voice_SelectRelationshipFull { get { return Get("Gen_Voice_SelectRelationshipFull"); } }
        public static string Gen_Voice_SaveOrUpdate { get { return Get("Gen_Voice_SaveOrUpdate"); } }
        /// <summary>
        /// Gen_Voice_Loading is a different key from MediaLibrary_Loading further down. The two
        /// share no value through this class, so editing one leaves the other as it was.
        /// </summary>
        public static string Gen_Voice_Loading { get { return Get("Gen_Voice_Loading"); } }
        public static string Gen_Voice_Hello { get { return Get("Gen_Voice_Hello"); } }
        public static string Gen_Voice_Enabled { get { return Get("Gen_Voice_Enabled"); } }
        /// <summary>
        /// The SetupErrorReports keys follow the Screen_Control_Property pattern used across most
        /// of this class, with Form, LabelTitle and LabelBody each followed by _Text. Keeping that
        /// pattern makes a key's owner readable from its name alone.
        /// </summary>
        public static string SetupErrorReports_Form_Text { get { return Get("SetupErrorReports_Form_Text"); } }
        public static string SetupErrorReports_LabelTitle_Text { get { return Get("SetupErrorReports_LabelTitle_Text"); } }
        public static string SetupErrorReports_LabelBody_Text { get { return Get("SetupErrorReports_LabelBody_Text"); } }
        /// <summary>
        /// These keys are named for the screen they sit on (Main, ApplicationSettings, RoleManager,
        /// UserManager), not for the media library itself. A search by the MediaLibrary_ prefix
        /// misses them, but a search for MediaLibrary anywhere in the name finds them.
        /// </summary>
        public static string Main_ButtonMainMediaLibrary_Text { get { return Get("Main_ButtonMainMediaLibrary_Text"); } }
        /// <summary>
        /// The _ToolTip suffix marks a separate key from the _Text key on the line above, even
        /// though both belong to the same control name, so each can be changed on its own.
        /// </summary>
        public static string Main_ButtonMainMediaLibrary_ToolTip { get { return Get("Main_ButtonMainMediaLibrary_ToolTip"); } }
        public static string ApplicationSettings_ButtonMediaLibrary_Text { get { return Get("ApplicationSettings_ButtonMediaLibrary_Text"); } }
        public static string RoleManager_CheckBoxModuleMediaLibrary_Text { get { return Get("RoleManager_CheckBoxModuleMediaLibrary_Text"); } }
        public static string UserManager_CheckBoxModuleMediaLibrary_Text { get { return Get("UserManager_CheckBoxModuleMediaLibrary_Text"); } }
        /// <summary>
        /// The LabelBrand, LabelPageTitle and Form_Text group appears again for Recurring, Upcoming
        /// and Headcount. Each screen has its own keys, so the same kind of label can read
        /// differently per screen.
        /// </summary>
        public static string MediaLibrary_LabelBrand_Text { get { return Get("MediaLibrary_LabelBrand_Text"); } }
        public static string MediaLibrary_LabelPageTitle_Text { get { return Get("MediaLibrary_LabelPageTitle_Text"); } }
        public static string MediaLibrary_Form_Text { get { return Get("MediaLibrary_Form_Text"); } }
        public static string MediaLibrary_LabelSearch_Text { get { return Get("MediaLibrary_LabelSearch_Text"); } }
        public static string MediaLibrary_LabelKind_Text { get { return Get("MediaLibrary_LabelKind_Text"); } }
        public static string MediaLibrary_LabelDrop_Text { get { return Get("MediaLibrary_LabelDrop_Text"); } }
        public static string MediaLibrary_ButtonFromPhone_Text { get { return Get("MediaLibrary_ButtonFromPhone_Text"); } }
        public static string MediaLibrary_ButtonWebSearch_Text { get { return Get("MediaLibrary_ButtonWebSearch_Text"); } }
        public static string MediaLibrary_ButtonFromFolder_Text { get { return Get("MediaLibrary_ButtonFromFolder_Text"); } }
        public static string MediaLibrary_LabelEmpty_Text { get { return Get("MediaLibrary_LabelEmpty_Text"); } }
        public static string MediaLibrary_LabelTitleCaption_Text { get { return Get("MediaLibrary_LabelTitleCaption_Text"); } }
        public static string MediaLibrary_LabelKindCaption_Text { get { return Get("MediaLibrary_LabelKindCaption_Text"); } }
        public static string MediaLibrary_LabelTagsCaption_Text { get { return Get("MediaLibrary_LabelTagsCaption_Text"); } }
        public static string MediaLibrary_LabelNotesCaption_Text { get { return Get("MediaLibrary_LabelNotesCaption_Text"); } }
        public static string MediaLibrary_ButtonSave_Text { get { return Get("MediaLibrary_ButtonSave_Text"); } }
        public static string MediaLibrary_ButtonPlay_Text { get { return Get("MediaLibrary_ButtonPlay_Text"); } }
        public static string MediaLibrary_ButtonHelp_Text { get { return Get("MediaLibrary_ButtonHelp_Text"); } }
        public static string MediaLibrary_ButtonAdd_Text { get { return Get("MediaLibrary_ButtonAdd_Text"); } }
        public static string MediaLibrary_ButtonChosen_Text { get { return Get("MediaLibrary_ButtonChosen_Text"); } }
        /// <summary>
        /// The ChosenClips_ run sits between MediaLibrary_ entries. Where it sits in the class has
        /// no effect, and only the literal passed to Get matters.
        /// </summary>
        public static string ChosenClips_Form_Text { get { return Get("ChosenClips_Form_Text"); } }
        public static string ChosenClips_LabelTitle_Text { get { return Get("ChosenClips_LabelTitle_Text"); } }
        public static string ChosenClips_LabelStatus_Text { get { return Get("ChosenClips_LabelStatus_Text"); } }
        public static string ChosenClips_ButtonChosenClose_Text { get { return Get("ChosenClips_ButtonChosenClose_Text"); } }
        public static string ChosenClips_ButtonChosenCancel_Text { get { return Get("ChosenClips_ButtonChosenCancel_Text"); } }
        public static string ChosenClips_LabelChosenProgress_Text { get { return Get("ChosenClips_LabelChosenProgress_Text"); } }
        /// <summary>
        /// The MediaLibrary_ keys continue here after the ChosenClips_ run. The AddVideo and
        /// AddLink button keys are distinct from MediaLibrary_ButtonAdd_Text above, so each
        /// button's text is looked up on its own.
        /// </summary>
        public static string MediaLibrary_ButtonAddVideo_Text { get { return Get("MediaLibrary_ButtonAddVideo_Text"); } }
        public static string MediaLibrary_ButtonAddLink_Text { get { return Get("MediaLibrary_ButtonAddLink_Text"); } }
        public static string MediaLibrary_ButtonDelete_Text { get { return Get("MediaLibrary_ButtonDelete_Text"); } }
        public static string MediaLibrary_ButtonChoose_Text { get { return Get("MediaLibrary_ButtonChoose_Text"); } }
        public static string MediaLibrary_ButtonClose_Text { get { return Get("MediaLibrary_ButtonClose_Text"); } }
        public static string MediaLibrary_LabelVideoLink_Text { get { return Get("MediaLibrary_LabelVideoLink_Text"); } }
        public static string MediaLibrary_ButtonSaveLink_Text { get { return Get("MediaLibrary_ButtonSaveLink_Text"); } }
        public static string MediaLibrary_ButtonCancelLink_Text { get { return Get("MediaLibrary_ButtonCancelLink_Text"); } }
        /// <summary>
        /// From here on, many MediaLibrary_ keys drop the Control_Property suffix, as ChooseTitle,
        /// Intro and Help do. Nothing in such a key's name ties it to a particular control.
        /// </summary>
        public static string MediaLibrary_ChooseTitle { get { return Get("MediaLibrary_ChooseTitle"); } }
        public static string MediaLibrary_Intro { get { return Get("MediaLibrary_Intro"); } }
        public static string MediaLibrary_Help { get { return Get("MediaLibrary_Help"); } }
        public static string MediaLibrary_TagRequired { get { return Get("MediaLibrary_TagRequired"); } }
        public static string MediaLibrary_TagsPlaceholder { get { return Get("MediaLibrary_TagsPlaceholder"); } }
        public static string MediaLibrary_BatchAll { get { return Get("MediaLibrary_BatchAll"); } }
        /// <summary>
        /// BatchCount, InboxCount and similar Count keys are fetched just like any other key. Since
        /// a getter takes no parameters, any number shown alongside the text has to be inserted by
        /// calling code.
        /// </summary>
        public static string MediaLibrary_BatchCount { get { return Get("MediaLibrary_BatchCount"); } }
        public static string MediaLibrary_Inbox { get { return Get("MediaLibrary_Inbox"); } }
        public static string MediaLibrary_InboxCount { get { return Get("MediaLibrary_InboxCount"); } }
        public static string MediaLibrary_Accept { get { return Get("MediaLibrary_Accept"); } }
        public static string MediaLibrary_Discard { get { return Get("MediaLibrary_Discard"); } }
        public static string MediaLibrary_InboxNote { get { return Get("MediaLibrary_InboxNote"); } }
        public static string MediaLibrary_PhoneTitle { get { return Get("MediaLibrary_PhoneTitle"); } }
        public static string MediaLibrary_PhoneWaiting { get { return Get("MediaLibrary_PhoneWaiting"); } }
        public static string MediaLibrary_PhoneStarting { get { return Get("MediaLibrary_PhoneStarting"); } }
        public static string MediaLibrary_Skip { get { return Get("MediaLibrary_Skip"); } }
        public static string MediaLibrary_WebTitle { get { return Get("MediaLibrary_WebTitle"); } }
        public static string MediaLibrary_WebPaste { get { return Get("MediaLibrary_WebPaste"); } }
        public static string MediaLibrary_WebKey { get { return Get("MediaLibrary_WebKey"); } }
        public static string MediaLibrary_WebEngine { get { return Get("MediaLibrary_WebEngine"); } }
        public static string MediaLibrary_WebKeyNote { get { return Get("MediaLibrary_WebKeyNote"); } }
        public static string MediaLibrary_PhonePageLead { get { return Get("MediaLibrary_PhonePageLead"); } }
        /// <summary>
        /// Collections and the CollectionAll through CollectionChosen keys each have their own
        /// getter. Adding another fixed collection name means adding both a property and a matching
        /// key.
        /// </summary>
        public static string MediaLibrary_Collections { get { return Get("MediaLibrary_Collections"); } }
        public static string MediaLibrary_CollectionAll { get { return Get("MediaLibrary_CollectionAll"); } }
        public static string MediaLibrary_CollectionSermon { get { return Get("MediaLibrary_CollectionSermon"); } }
        public static string MediaLibrary_CollectionEvents { get { return Get("MediaLibrary_CollectionEvents"); } }
        public static string MediaLibrary_CollectionBuilding { get { return Get("MediaLibrary_CollectionBuilding"); } }
        public static string MediaLibrary_CollectionPeople { get { return Get("MediaLibrary_CollectionPeople"); } }
        public static string MediaLibrary_CollectionMaps { get { return Get("MediaLibrary_CollectionMaps"); } }
        public static string MediaLibrary_CollectionVideos { get { return Get("MediaLibrary_CollectionVideos"); } }
        public static string MediaLibrary_CollectionChosen { get { return Get("MediaLibrary_CollectionChosen"); } }
        public static string MediaLibrary_CollectionAdd { get { return Get("MediaLibrary_CollectionAdd"); } }
        public static string MediaLibrary_CollectionRename { get { return Get("MediaLibrary_CollectionRename"); } }
        public static string MediaLibrary_CollectionDelete { get { return Get("MediaLibrary_CollectionDelete"); } }
        public static string MediaLibrary_CollectionAddTitle { get { return Get("MediaLibrary_CollectionAddTitle"); } }
        public static string MediaLibrary_CollectionRenameTitle { get { return Get("MediaLibrary_CollectionRenameTitle"); } }
        public static string MediaLibrary_CollectionName { get { return Get("MediaLibrary_CollectionName"); } }
        /// <summary>
        /// NeedName, NeedTag, Duplicate, DeleteAsk and SaveFailed are separate keys. Which one is
        /// shown for a given outcome is decided where these properties are read, not here.
        /// </summary>
        public static string MediaLibrary_CollectionNeedName { get { return Get("MediaLibrary_CollectionNeedName"); } }
        public static string MediaLibrary_CollectionNeedTag { get { return Get("MediaLibrary_CollectionNeedTag"); } }
        public static string MediaLibrary_CollectionDuplicate { get { return Get("MediaLibrary_CollectionDuplicate"); } }
        public static string MediaLibrary_CollectionDeleteAsk { get { return Get("MediaLibrary_CollectionDeleteAsk"); } }
        public static string MediaLibrary_CollectionSaveFailed { get { return Get("MediaLibrary_CollectionSaveFailed"); } }
        /// <summary>
        /// The drop keys come in One and Many pairs for three variants: plain, Videos and Items. No
        /// plural rule lives here, so a count of 1 against a count of 3 cannot pick a key by
        /// itself, and the caller must choose DropAddedOne or DropAddedMany itself.
        /// </summary>
        public static string MediaLibrary_DropAddedOne { get { return Get("MediaLibrary_DropAddedOne"); } }
        public static string MediaLibrary_DropAddedMany { get { return Get("MediaLibrary_DropAddedMany"); } }
        public static string MediaLibrary_DropAddedOneVideo { get { return Get("MediaLibrary_DropAddedOneVideo"); } }
        public static string MediaLibrary_DropAddedManyVideos { get { return Get("MediaLibrary_DropAddedManyVideos"); } }
        public static string MediaLibrary_DropAddedOneItem { get { return Get("MediaLibrary_DropAddedOneItem"); } }
        public static string MediaLibrary_DropAddedManyItems { get { return Get("MediaLibrary_DropAddedManyItems"); } }
        /// <summary>
        /// DropAlready, DropSaveFailed and the three DropReject keys are independent lookups.
        /// Showing more than one of them for a single action is up to the caller.
        /// </summary>
        public static string MediaLibrary_DropAlready { get { return Get("MediaLibrary_DropAlready"); } }
        public static string MediaLibrary_DropSaveFailed { get { return Get("MediaLibrary_DropSaveFailed"); } }
        public static string MediaLibrary_DropRejectAll { get { return Get("MediaLibrary_DropRejectAll"); } }
        public static string MediaLibrary_DropRejectKind { get { return Get("MediaLibrary_DropRejectKind"); } }
        public static string MediaLibrary_DropRejectNoTag { get { return Get("MediaLibrary_DropRejectNoTag"); } }
        /// <summary>
        /// The RotateLeft, RotateRight, FlipHorizontal and FlipVertical keys hold only their
        /// returned text, and no image work happens in this class.
        /// </summary>
        public static string MediaLibrary_RotateLeft { get { return Get("MediaLibrary_RotateLeft"); } }
        public static string MediaLibrary_RotateRight { get { return Get("MediaLibrary_RotateRight"); } }
        public static string MediaLibrary_FlipHorizontal { get { return Get("MediaLibrary_FlipHorizontal"); } }
        public static string MediaLibrary_FlipVertical { get { return Get("MediaLibrary_FlipVertical"); } }
        public static string MediaLibrary_FromThisPc { get { return Get("MediaLibrary_FromThisPc"); } }
        public static string MediaLibrary_SourceAsk { get { return Get("MediaLibrary_SourceAsk"); } }
        public static string MediaLibrary_PhoneUpload { get { return Get("MediaLibrary_PhoneUpload"); } }
        public static string MediaLibrary_PhoneUploaded { get { return Get("MediaLibrary_PhoneUploaded"); } }
        public static string MediaLibrary_PhoneReceiving { get { return Get("MediaLibrary_PhoneReceiving"); } }
        /// <summary>
        /// PhoneReceivingMb is a separate key from PhoneReceiving. No unit or number is appended in
        /// this class, so switching between the two variants is done by the reader of these
        /// properties.
        /// </summary>
        public static string MediaLibrary_PhoneReceivingMb { get { return Get("MediaLibrary_PhoneReceivingMb"); } }
        public static string MediaLibrary_PhoneReceived { get { return Get("MediaLibrary_PhoneReceived"); } }
        public static string MediaLibrary_HeicNote { get { return Get("MediaLibrary_HeicNote"); } }
        /// <summary>
        /// The Ai keys form option sets for Purpose, Style, Ratio and Quality, one getter per
        /// option. Adding or removing an option means adding or removing a property and its key,
        /// because nothing here lists them.
        /// </summary>
        public static string MediaLibrary_AiGenerate { get { return Get("MediaLibrary_AiGenerate"); } }
        public static string MediaLibrary_AiPurpose { get { return Get("MediaLibrary_AiPurpose"); } }
        public static string MediaLibrary_AiPurposeSlide { get { return Get("MediaLibrary_AiPurposeSlide"); } }
        public static string MediaLibrary_AiPurposeThumb { get { return Get("MediaLibrary_AiPurposeThumb"); } }
        public static string MediaLibrary_AiPurposeBanner { get { return Get("MediaLibrary_AiPurposeBanner"); } }
        public static string MediaLibrary_AiPurposeSocial { get { return Get("MediaLibrary_AiPurposeSocial"); } }
        public static string MediaLibrary_AiPurposeFlyer { get { return Get("MediaLibrary_AiPurposeFlyer"); } }
        public static string MediaLibrary_AiPurposeOther { get { return Get("MediaLibrary_AiPurposeOther"); } }
        public static string MediaLibrary_AiDescribe { get { return Get("MediaLibrary_AiDescribe"); } }
        /// <summary>
        /// The Example keys (AiDescribeExample, AiAvoidExample and AiChangesExample) are separate
        /// from the prompts they sit beside, so the two texts can be edited on their own.
        /// </summary>
        public static string MediaLibrary_AiDescribeExample { get { return Get("MediaLibrary_AiDescribeExample"); } }
        public static string MediaLibrary_AiOverlay { get { return Get("MediaLibrary_AiOverlay"); } }
        public static string MediaLibrary_AiTextLater { get { return Get("MediaLibrary_AiTextLater"); } }
        public static string MediaLibrary_AiStyle { get { return Get("MediaLibrary_AiStyle"); } }
        public static string MediaLibrary_AiStylePhoto { get { return Get("MediaLibrary_AiStylePhoto"); } }
        public static string MediaLibrary_AiStylePainting { get { return Get("MediaLibrary_AiStylePainting"); } }
        public static string MediaLibrary_AiStyleIllustration { get { return Get("MediaLibrary_AiStyleIllustration"); } }
        public static string MediaLibrary_AiStyleMinimal { get { return Get("MediaLibrary_AiStyleMinimal"); } }
        public static string MediaLibrary_AiStyleWatercolor { get { return Get("MediaLibrary_AiStyleWatercolor"); } }
        public static string MediaLibrary_AiStyleGlass { get { return Get("MediaLibrary_AiStyleGlass"); } }
        public static string MediaLibrary_AiMood { get { return Get("MediaLibrary_AiMood"); } }
        public static string MediaLibrary_AiAvoid { get { return Get("MediaLibrary_AiAvoid"); } }
        public static string MediaLibrary_AiAvoidExample { get { return Get("MediaLibrary_AiAvoidExample"); } }
        public static string MediaLibrary_AiAspect { get { return Get("MediaLibrary_AiAspect"); } }
        public static string MediaLibrary_AiQuality { get { return Get("MediaLibrary_AiQuality"); } }
        /// <summary>
        /// The Ratio keys carry no width or height and no numeric ratio. Each one returns only
        /// text, so any sizes that go with these options are defined outside this class.
        /// </summary>
        public static string MediaLibrary_RatioSquare { get { return Get("MediaLibrary_RatioSquare"); } }
        public static string MediaLibrary_RatioPortrait { get { return Get("MediaLibrary_RatioPortrait"); } }
        public static string MediaLibrary_RatioLandscape { get { return Get("MediaLibrary_RatioLandscape"); } }
        public static string MediaLibrary_RatioWide { get { return Get("MediaLibrary_RatioWide"); } }
        public static string MediaLibrary_RatioTall { get { return Get("MediaLibrary_RatioTall"); } }
        public static string MediaLibrary_RatioClassic { get { return Get("MediaLibrary_RatioClassic"); } }
        public static string MediaLibrary_RatioTallPhoto { get { return Get("MediaLibrary_RatioTallPhoto"); } }
        public static string MediaLibrary_RatioBanner { get { return Get("MediaLibrary_RatioBanner"); } }
        /// <summary>
        /// QualityStandard and QualityHigh are the only two Quality keys here. A third level would
        /// need its own property.
        /// </summary>
        public static string MediaLibrary_QualityStandard { get { return Get("MediaLibrary_QualityStandard"); } }
        public static string MediaLibrary_QualityHigh { get { return Get("MediaLibrary_QualityHigh"); } }
        public static string MediaLibrary_Generate { get { return Get("MediaLibrary_Generate"); } }
        public static string MediaLibrary_Generating { get { return Get("MediaLibrary_Generating"); } }
        public static string MediaLibrary_AiCancel { get { return Get("MediaLibrary_AiCancel"); } }
        public static string MediaLibrary_AiChanges { get { return Get("MediaLibrary_AiChanges"); } }
        public static string MediaLibrary_AiChangesExample { get { return Get("MediaLibrary_AiChangesExample"); } }
        public static string MediaLibrary_AiResubmit { get { return Get("MediaLibrary_AiResubmit"); } }
        public static string MediaLibrary_AiVersions { get { return Get("MediaLibrary_AiVersions"); } }
        public static string MediaLibrary_AiError { get { return Get("MediaLibrary_AiError"); } }
        /// <summary>
        /// Loading and OpenFailed close the MediaLibrary_ run.
        /// </summary>
        public static string MediaLibrary_Loading { get { return Get("MediaLibrary_Loading"); } }
        public static string MediaLibrary_OpenFailed { get { return Get("MediaLibrary_OpenFailed"); } }
        /// <summary>
        /// WebsiteApproval_SendToInbox is placed in this file even though its prefix belongs to
        /// another screen. Placement does not affect the lookup.
        /// </summary>
        public static string WebsiteApproval_SendToInbox { get { return Get("WebsiteApproval_SendToInbox"); } }
        public static string VerseOfTheDay_AccessibleName { get { return Get("VerseOfTheDay_AccessibleName"); } }
        public static string VerseOfTheDay_ToolTip { get { return Get("VerseOfTheDay_ToolTip"); } }
        /// <summary>
        /// VerseOfTheDay_ToolTipRv1909 is a key distinct from VerseOfTheDay_ToolTip. Both are
        /// fetched independently, and choosing which tooltip to show happens where they are read.
        /// </summary>
        public static string VerseOfTheDay_ToolTipRv1909 { get { return Get("VerseOfTheDay_ToolTipRv1909"); } }
        /// <summary>
        /// Like Main_ButtonMainMediaLibrary_Text, this key is named for the Announcements screen
        /// that holds the button, while the screen it opens uses the Recurring_ keys that follow.
        /// </summary>
        public static string Announcements_ButtonRecurringSlides_Text { get { return Get("Announcements_ButtonRecurringSlides_Text"); } }
        public static string Recurring_LabelBrand_Text { get { return Get("Recurring_LabelBrand_Text"); } }
        public static string Recurring_LabelPageTitle_Text { get { return Get("Recurring_LabelPageTitle_Text"); } }
        public static string Recurring_Form_Text { get { return Get("Recurring_Form_Text"); } }
        public static string Recurring_LabelSlide_Text { get { return Get("Recurring_LabelSlide_Text"); } }
        public static string Recurring_LabelName_Text { get { return Get("Recurring_LabelName_Text"); } }
        /// <summary>
        /// Text and AccessibleName are separate keys for the same button, so changing a visible
        /// label without its AccessibleName leaves the two reading differently.
        /// </summary>
        public static string Recurring_ButtonMic_Text { get { return Get("Recurring_ButtonMic_Text"); } }
        public static string Recurring_ButtonMic_AccessibleName { get { return Get("Recurring_ButtonMic_AccessibleName"); } }
        public static string Recurring_ButtonSaveName_Text { get { return Get("Recurring_ButtonSaveName_Text"); } }
        public static string Recurring_ButtonScreenshot_Text { get { return Get("Recurring_ButtonScreenshot_Text"); } }
        public static string Recurring_ButtonHelp_Text { get { return Get("Recurring_ButtonHelp_Text"); } }
        public static string Recurring_ButtonHelp_AccessibleName { get { return Get("Recurring_ButtonHelp_AccessibleName"); } }
        public static string Recurring_ButtonClose_Text { get { return Get("Recurring_ButtonClose_Text"); } }
        public static string Recurring_LabelWebsite_Text { get { return Get("Recurring_LabelWebsite_Text"); } }
        public static string Recurring_LabelPhone_Text { get { return Get("Recurring_LabelPhone_Text"); } }
        public static string Recurring_LabelPreview_Text { get { return Get("Recurring_LabelPreview_Text"); } }
        /// <summary>
        /// The Military_ mic keys sit inside the Recurring_ run but have their own prefix and their
        /// own Text and AccessibleName pair, which is independent of Recurring_ButtonMic.
        /// </summary>
        public static string Military_ButtonMic_Text { get { return Get("Military_ButtonMic_Text"); } }
        public static string Military_ButtonMic_AccessibleName { get { return Get("Military_ButtonMic_AccessibleName"); } }
        /// <summary>
        /// Each Kind option (Church, Military, Nursery, Deacon) has its own key, and nothing in
        /// this class enumerates them. A new kind needs a new property.
        /// </summary>
        public static string Recurring_KindChurch { get { return Get("Recurring_KindChurch"); } }
        public static string Recurring_KindMilitary { get { return Get("Recurring_KindMilitary"); } }
        public static string Recurring_KindNursery { get { return Get("Recurring_KindNursery"); } }
        public static string Recurring_KindDeacon { get { return Get("Recurring_KindDeacon"); } }
        public static string Recurring_Period { get { return Get("Recurring_Period"); } }
        public static string Recurring_NameSaved { get { return Get("Recurring_NameSaved"); } }
        public static string Recurring_NameRequired { get { return Get("Recurring_NameRequired"); } }
        public static string Recurring_ScreenshotSaved { get { return Get("Recurring_ScreenshotSaved"); } }
        public static string Recurring_ScreenshotMissing { get { return Get("Recurring_ScreenshotMissing"); } }
        /// <summary>
        /// QuietMic and QuietMicTimeout are two separate keys, and nothing here relates one to the
        /// other. A caller that needs both must read both.
        /// </summary>
        public static string Recurring_QuietMic { get { return Get("Recurring_QuietMic"); } }
        public static string Recurring_QuietMicTimeout { get { return Get("Recurring_QuietMicTimeout"); } }
        public static string Recurring_Help { get { return Get("Recurring_Help"); } }
        /// <summary>
        /// The Gen_Ppt_ keys share the Gen_ prefix with the Gen_Voice_ keys at the top, but the
        /// prefix carries no behavior. Both runs are looked up the same way, through Get with the
        /// literal.
        /// </summary>
        public static string Gen_Ppt_Military { get { return Get("Gen_Ppt_Military"); } }
        public static string Gen_Ppt_StayInTouch { get { return Get("Gen_Ppt_StayInTouch"); } }
        public static string Gen_Ppt_ChurchWebsite { get { return Get("Gen_Ppt_ChurchWebsite"); } }
        public static string Gen_Ppt_ChurchPhone { get { return Get("Gen_Ppt_ChurchPhone"); } }
        /// <summary>
        /// The Callout keys for website and phone are distinct from the ChurchWebsite and
        /// ChurchPhone keys just above, so each pair can be worded separately.
        /// </summary>
        public static string Gen_Ppt_CalloutWebsite { get { return Get("Gen_Ppt_CalloutWebsite"); } }
        public static string Gen_Ppt_CalloutPhone { get { return Get("Gen_Ppt_CalloutPhone"); } }
        /// <summary>
        /// As with the Recurring button, this key belongs to the Announcements screen, and the
        /// Upcoming_ keys below are the ones used once that screen is open.
        /// </summary>
        public static string Announcements_ButtonUpcomingEvents_Text { get { return Get("Announcements_ButtonUpcomingEvents_Text"); } }
        public static string Upcoming_LabelBrand_Text { get { return Get("Upcoming_LabelBrand_Text"); } }
        public static string Upcoming_LabelPageTitle_Text { get { return Get("Upcoming_LabelPageTitle_Text"); } }
        public static string Upcoming_Form_Text { get { return Get("Upcoming_Form_Text"); } }
        /// <summary>
        /// Upcoming_Period and Recurring_Period are different keys, and editing one does not change
        /// the other.
        /// </summary>
        public static string Upcoming_Period { get { return Get("Upcoming_Period"); } }
        public static string Upcoming_LabelCategory_Text { get { return Get("Upcoming_LabelCategory_Text"); } }
        public static string Upcoming_ButtonSave_Text { get { return Get("Upcoming_ButtonSave_Text"); } }
        public static string Upcoming_ButtonHelp_Text { get { return Get("Upcoming_ButtonHelp_Text"); } }
        public static string Upcoming_ButtonHelp_AccessibleName { get { return Get("Upcoming_ButtonHelp_AccessibleName"); } }
        public static string Upcoming_ButtonClose_Text { get { return Get("Upcoming_ButtonClose_Text"); } }
        public static string Upcoming_LabelPreview_Text { get { return Get("Upcoming_LabelPreview_Text"); } }
        public static string Upcoming_Empty { get { return Get("Upcoming_Empty"); } }
        public static string Upcoming_Saved { get { return Get("Upcoming_Saved"); } }
        public static string Upcoming_SaveFailed { get { return Get("Upcoming_SaveFailed"); } }
        public static string Upcoming_SelectEvent { get { return Get("Upcoming_SelectEvent"); } }
        /// <summary>
        /// The seven Category keys, ending with CategoryOther, are each a standalone getter. Their
        /// order here creates no ordering anywhere else.
        /// </summary>
        public static string Upcoming_CategoryWorship { get { return Get("Upcoming_CategoryWorship"); } }
        public static string Upcoming_CategoryFellowship { get { return Get("Upcoming_CategoryFellowship"); } }
        public static string Upcoming_CategoryChildren { get { return Get("Upcoming_CategoryChildren"); } }
        public static string Upcoming_CategoryYouth { get { return Get("Upcoming_CategoryYouth"); } }
        public static string Upcoming_CategoryOutreach { get { return Get("Upcoming_CategoryOutreach"); } }
        public static string Upcoming_CategoryMeeting { get { return Get("Upcoming_CategoryMeeting"); } }
        public static string Upcoming_CategoryOther { get { return Get("Upcoming_CategoryOther"); } }
        public static string Upcoming_Help { get { return Get("Upcoming_Help"); } }
        /// <summary>
        /// The Headcount_ block repeats the brand, title, form, help and close key pattern of the
        /// Upcoming_ block, but under its own keys.
        /// </summary>
        public static string Announcements_ButtonHeadcount_Text { get { return Get("Announcements_ButtonHeadcount_Text"); } }
        public static string Headcount_LabelBrand_Text { get { return Get("Headcount_LabelBrand_Text"); } }
        public static string Headcount_LabelPageTitle_Text { get { return Get("Headcount_LabelPageTitle_Text"); } }
        public static string Headcount_Form_Text { get { return Get("Headcount_Form_Text"); } }
        public static string Headcount_LabelSunday_Text { get { return Get("Headcount_LabelSunday_Text"); } }
        public static string Headcount_LabelCount_Text { get { return Get("Headcount_LabelCount_Text"); } }
        public static string Headcount_ButtonSave_Text { get { return Get("Headcount_ButtonSave_Text"); } }
        public static string Headcount_ButtonHelp_Text { get { return Get("Headcount_ButtonHelp_Text"); } }
        public static string Headcount_ButtonHelp_AccessibleName { get { return Get("Headcount_ButtonHelp_AccessibleName"); } }
        public static string Headcount_ButtonClose_Text { get { return Get("Headcount_ButtonClose_Text"); } }
        /// <summary>
        /// Invalid, Saved, SavedWebsite and SaveFailed are separate result keys. The choice among
        /// them for a given save outcome is made by the code that reads them.
        /// </summary>
        public static string Headcount_Invalid { get { return Get("Headcount_Invalid"); } }
        public static string Headcount_Saved { get { return Get("Headcount_Saved"); } }
        public static string Headcount_SavedWebsite { get { return Get("Headcount_SavedWebsite"); } }
        public static string Headcount_SaveFailed { get { return Get("Headcount_SaveFailed"); } }
        public static string Headcount_Note { get { return Get("Headcount_Note"); } }
        public static string Headcount_Help { get { return Get("Headcount_Help"); } }
        /// <summary>
        /// This is another Announcements_ button key, here for the preview screen, named for the
        /// screen that holds it.
        /// </summary>
        public static string Announcements_ButtonPreview_Text { get { return Get("Announcements_ButtonPreview_Text"); } }
        /// <summary>
        /// This is the only Preview_ key in this file, and unlike the other screens it has no
        /// matching LabelPageTitle or Form_Text entry here.
        /// </summary>
        public static string Preview_LabelBrand_Text { get { return Get("Preview_LabelBrand_Text"); } }
    }
}
