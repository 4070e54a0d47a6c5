/*
 * Exposes display text for many screens as read-only static string properties of the static
 * partial class Strings. Each getter passes one string literal to Get, a static member of Strings,
 * and returns Get's result unchanged. Each literal is spelled exactly like the name of the
 * property that holds it. Nothing is cached or assigned here, and no property reads another, so
 * properties can be read in any order and every read goes through Get again. Properties are
 * grouped by the prefix before the first underscore.
 */
namespace PrineZo
{
	using System.Resources;
	
	public static partial class Strings {
		/// <summary>
		/// The key literal and the property name are kept identical, so a caller can find the key
		/// from the property name. Renaming only one of the two leaves them out of step without any
		/// compiler warning.
		/// </summary>
		public static string ChurchFeatureSetup_ButtonContinue_Text {
			get {
				// The compiler checks only that a string is passed, not that a resource with this
				// key exists. A misspelled key therefore builds cleanly and shows up only when Get
				// runs with it.
				return Get("ChurchFeatureSetup_ButtonContinue_Text");
			}
		}
		
		/// <summary>
		/// The key differs from the previous property only in its third part, so Form_Text and
		/// ButtonContinue_Text are two separate lookups and each can be changed without affecting
		/// the other.
		/// </summary>
		public static string ChurchFeatureSetup_Form_Text {
			get {
				return Get("ChurchFeatureSetup_Form_Text");
			}
		}
		
		/// <summary>
		/// These two properties share the SermonSubPointEditor prefix. Adding a new control's text
		/// for that prefix needs a new property and a matching key; nothing here builds keys from
		/// parts at run time.
		/// </summary>
		public static string SermonSubPointEditor_ButtonMic_Text {
			get {
				return Get("SermonSubPointEditor_ButtonMic_Text");
			}
		}
		
		/// <summary>
		/// Like every getter here, this one has no setter, so callers cannot replace the text. Any
		/// change has to go through whatever Get reads from.
		/// </summary>
		public static string SermonSubPointEditor_ButtonRemove_Text {
			get {
				return Get("SermonSubPointEditor_ButtonRemove_Text");
			}
		}
		
		/// <summary>
		/// The SermonEntry block starts here and continues until the SermonFormat properties.
		/// SermonEntry and Person both have LabelBrand_Text, but the prefixes make them different
		/// keys that resolve independently.
		/// </summary>
		public static string SermonEntry_LabelBrand_Text {
			get {
				return Get("SermonEntry_LabelBrand_Text");
			}
		}
		
		/// <summary>
		/// Get receives the whole key as one literal. The prefix is not passed separately, so
		/// moving a property to another prefix means editing the literal too.
		/// </summary>
		public static string SermonEntry_LabelPageTitle_Text {
			get {
				return Get("SermonEntry_LabelPageTitle_Text");
			}
		}
		
		public static string SermonEntry_LabelTitle_Text {
			get {
				return Get("SermonEntry_LabelTitle_Text");
			}
		}
		
		/// <summary>
		/// Each read calls Get again. A caller that stores this value in a control keeps the text
		/// from the moment it was read.
		/// </summary>
		public static string SermonEntry_LabelServiceDate_Text {
			get {
				return Get("SermonEntry_LabelServiceDate_Text");
			}
		}
		
		public static string SermonEntry_LabelServiceType_Text {
			get {
				return Get("SermonEntry_LabelServiceType_Text");
			}
		}
		
		public static string SermonEntry_LabelSpeaker_Text {
			get {
				return Get("SermonEntry_LabelSpeaker_Text");
			}
		}
		
		public static string SermonEntry_LabelScripture_Text {
			get {
				return Get("SermonEntry_LabelScripture_Text");
			}
		}
		
		/// <summary>
		/// Text keys for the microphone buttons are separate per field (scripture, conclusion,
		/// invitation). Changing one leaves the others untouched, because each property passes its
		/// own literal.
		/// </summary>
		public static string SermonEntry_ButtonMicScripture_Text {
			get {
				return Get("SermonEntry_ButtonMicScripture_Text");
			}
		}
		
		public static string SermonEntry_LabelPoints_Text {
			get {
				return Get("SermonEntry_LabelPoints_Text");
			}
		}
		
		/// <summary>
		/// Button and label keys follow the pattern prefix, control name, then the property of that
		/// control, with underscores between them. The getter itself only passes the joined
		/// literal.
		/// </summary>
		public static string SermonEntry_ButtonAddPoint_Text {
			get {
				return Get("SermonEntry_ButtonAddPoint_Text");
			}
		}
		
		public static string SermonEntry_LabelConclusion_Text {
			get {
				return Get("SermonEntry_LabelConclusion_Text");
			}
		}
		
		public static string SermonEntry_ButtonMicConclusion_Text {
			get {
				return Get("SermonEntry_ButtonMicConclusion_Text");
			}
		}
		
		/// <summary>
		/// The returned string is used as is. This getter does not check for null or empty input,
		/// and it does not trim or escape the text.
		/// </summary>
		public static string SermonEntry_LinkOpenWebsite_Text {
			get {
				return Get("SermonEntry_LinkOpenWebsite_Text");
			}
		}
		
		public static string SermonEntry_ButtonSave_Text {
			get {
				return Get("SermonEntry_ButtonSave_Text");
			}
		}
		
		public static string SermonEntry_ButtonClose_Text {
			get {
				return Get("SermonEntry_ButtonClose_Text");
			}
		}
		
		public static string SermonEntry_ButtonHelp_Text {
			get {
				return Get("SermonEntry_ButtonHelp_Text");
			}
		}
		
		/// <summary>
		/// A Form_Text key appears for each screen prefix in this class (ChurchFeatureSetup,
		/// SermonEntry, SermonAi and others). Each one is a separate lookup, even though the suffix
		/// is the same.
		/// </summary>
		public static string SermonEntry_Form_Text {
			get {
				return Get("SermonEntry_Form_Text");
			}
		}
		
		/// <summary>
		/// This key belongs to the SermonEntry screen. It is distinct from the SermonFormat_*
		/// properties further down, which each pass their own key.
		/// </summary>
		public static string SermonEntry_LabelFormat_Text {
			get {
				return Get("SermonEntry_LabelFormat_Text");
			}
		}
		
		public static string SermonEntry_LabelInvitation_Text {
			get {
				return Get("SermonEntry_LabelInvitation_Text");
			}
		}
		
		public static string SermonEntry_ButtonMicInvitation_Text {
			get {
				return Get("SermonEntry_ButtonMicInvitation_Text");
			}
		}
		
		/// <summary>
		/// Passages and TopicalPassages use separate label keys, and their add buttons use separate
		/// keys as well. All four resolve independently through Get.
		/// </summary>
		public static string SermonEntry_LabelPassages_Text {
			get {
				return Get("SermonEntry_LabelPassages_Text");
			}
		}
		
		public static string SermonEntry_ButtonAddPassage_Text {
			get {
				return Get("SermonEntry_ButtonAddPassage_Text");
			}
		}
		
		public static string SermonEntry_LabelScenes_Text {
			get {
				return Get("SermonEntry_LabelScenes_Text");
			}
		}
		
		public static string SermonEntry_ButtonAddScene_Text {
			get {
				return Get("SermonEntry_ButtonAddScene_Text");
			}
		}
		
		public static string SermonEntry_LabelLesson_Text {
			get {
				return Get("SermonEntry_LabelLesson_Text");
			}
		}
		
		public static string SermonEntry_LabelTheme_Text {
			get {
				return Get("SermonEntry_LabelTheme_Text");
			}
		}
		
		public static string SermonEntry_LabelTopicalPassages_Text {
			get {
				return Get("SermonEntry_LabelTopicalPassages_Text");
			}
		}
		
		public static string SermonEntry_ButtonAddTopicalPassage_Text {
			get {
				return Get("SermonEntry_ButtonAddTopicalPassage_Text");
			}
		}
		
		public static string SermonEntry_LabelSummary_Text {
			get {
				return Get("SermonEntry_LabelSummary_Text");
			}
		}
		
		public static string SermonEntry_LabelSeries_Text {
			get {
				return Get("SermonEntry_LabelSeries_Text");
			}
		}
		
		/// <summary>
		/// SeriesLook and TitleGraphic each have a label key and a browse-button key, so there are
		/// four separate literals for the two pickers.
		/// </summary>
		public static string SermonEntry_LabelSeriesLook_Text {
			get {
				return Get("SermonEntry_LabelSeriesLook_Text");
			}
		}
		
		public static string SermonEntry_ButtonBrowseLook_Text {
			get {
				return Get("SermonEntry_ButtonBrowseLook_Text");
			}
		}
		
		public static string SermonEntry_LabelTitleGraphic_Text {
			get {
				return Get("SermonEntry_LabelTitleGraphic_Text");
			}
		}
		
		public static string SermonEntry_ButtonBrowseGraphic_Text {
			get {
				return Get("SermonEntry_ButtonBrowseGraphic_Text");
			}
		}
		
		public static string SermonEntry_LabelRecap_Text {
			get {
				return Get("SermonEntry_LabelRecap_Text");
			}
		}
		
		public static string SermonEntry_LabelThisMessage_Text {
			get {
				return Get("SermonEntry_LabelThisMessage_Text");
			}
		}
		
		/// <summary>
		/// Slides label and add-slide button text end the control-text part of the SermonEntry
		/// block. The next three properties return messages rather than control text.
		/// </summary>
		public static string SermonEntry_LabelSlides_Text {
			get {
				return Get("SermonEntry_LabelSlides_Text");
			}
		}
		
		public static string SermonEntry_ButtonAddSlide_Text {
			get {
				return Get("SermonEntry_ButtonAddSlide_Text");
			}
		}
		
		/// <summary>
		/// The getter returns the stored text without formatting it. If the text holds
		/// placeholders, the caller must fill them; this property passes no arguments to Get.
		/// </summary>
		public static string SermonEntry_DevotionalCount {
			get {
				return Get("SermonEntry_DevotionalCount");
			}
		}
		
		/// <summary>
		/// Two messages about the website follow: one for a missing value, one for a failed open.
		/// Each is a separate key, so the wording of each can change on its own.
		/// </summary>
		public static string SermonEntry_WebsiteMissing {
			get {
				return Get("SermonEntry_WebsiteMissing");
			}
		}
		
		/// <summary>
		/// Whether this text is shown, and with which extra detail, is decided by the caller. The
		/// property only supplies the text for the key.
		/// </summary>
		public static string SermonEntry_WebsiteOpenFailed {
			get {
				return Get("SermonEntry_WebsiteOpenFailed");
			}
		}
		
		/// <summary>
		/// Six SermonFormat_* properties follow: Points, Expository, Narrative, Topical, Series and
		/// Devotional. Adding a seventh format's display name means adding a seventh property and
		/// its key.
		/// </summary>
		public static string SermonFormat_Points {
			get {
				return Get("SermonFormat_Points");
			}
		}
		
		public static string SermonFormat_Expository {
			get {
				return Get("SermonFormat_Expository");
			}
		}
		
		public static string SermonFormat_Narrative {
			get {
				return Get("SermonFormat_Narrative");
			}
		}
		
		public static string SermonFormat_Topical {
			get {
				return Get("SermonFormat_Topical");
			}
		}
		
		public static string SermonFormat_Series {
			get {
				return Get("SermonFormat_Series");
			}
		}
		
		/// <summary>
		/// Devotional is the last of the six SermonFormat_* keys. SermonEntry_DevotionalCount above
		/// is a separate key under another prefix.
		/// </summary>
		public static string SermonFormat_Devotional {
			get {
				return Get("SermonFormat_Devotional");
			}
		}
		
		/// <summary>
		/// Eight SermonRow_* properties follow: Passage, Reference, Explanation, CrossReference,
		/// Scene, ChoosePicture, Note and Slide. Each passes its own key.
		/// </summary>
		public static string SermonRow_Passage {
			get {
				return Get("SermonRow_Passage");
			}
		}
		
		public static string SermonRow_Reference {
			get {
				return Get("SermonRow_Reference");
			}
		}
		
		public static string SermonRow_Explanation {
			get {
				return Get("SermonRow_Explanation");
			}
		}
		
		/// <summary>
		/// SermonRow_CrossReference and Gen_Sermon_CrossReference are different keys. Editing the
		/// text behind one does not change the text behind the other.
		/// </summary>
		public static string SermonRow_CrossReference {
			get {
				return Get("SermonRow_CrossReference");
			}
		}
		
		public static string SermonRow_Scene {
			get {
				return Get("SermonRow_Scene");
			}
		}
		
		public static string SermonRow_ChoosePicture {
			get {
				return Get("SermonRow_ChoosePicture");
			}
		}
		
		public static string SermonRow_Note {
			get {
				return Get("SermonRow_Note");
			}
		}
		
		/// <summary>
		/// SermonRow_Slide is a separate key from SermonEntry_LabelSlides_Text and
		/// SermonEntry_ButtonAddSlide_Text. Each of the three is looked up on its own.
		/// </summary>
		public static string SermonRow_Slide {
			get {
				return Get("SermonRow_Slide");
			}
		}
		
		/// <summary>
		/// Seven Gen_Sermon_* properties follow: Invitation, Lesson, Theme, Summary, LastWeek,
		/// ThisMessage and CrossReference. Their keys use the Gen_Sermon prefix and not
		/// SermonEntry, so they are looked up apart from the matching SermonEntry labels.
		/// </summary>
		public static string Gen_Sermon_Invitation {
			get {
				return Get("Gen_Sermon_Invitation");
			}
		}
		
		public static string Gen_Sermon_Lesson {
			get {
				return Get("Gen_Sermon_Lesson");
			}
		}
		
		public static string Gen_Sermon_Theme {
			get {
				return Get("Gen_Sermon_Theme");
			}
		}
		
		public static string Gen_Sermon_Summary {
			get {
				return Get("Gen_Sermon_Summary");
			}
		}
		
		public static string Gen_Sermon_LastWeek {
			get {
				return Get("Gen_Sermon_LastWeek");
			}
		}
		
		/// <summary>
		/// Gen_Sermon_ThisMessage and SermonEntry_LabelThisMessage_Text are two keys. Each can hold
		/// different wording, and this getter never reads the other.
		/// </summary>
		public static string Gen_Sermon_ThisMessage {
			get {
				return Get("Gen_Sermon_ThisMessage");
			}
		}
		
		public static string Gen_Sermon_CrossReference {
			get {
				return Get("Gen_Sermon_CrossReference");
			}
		}
		
		/// <summary>
		/// This property uses the SermonNotes prefix, while the properties that follow use
		/// SermonAi. The key literal keeps SermonNotes.
		/// </summary>
		public static string SermonNotes_ButtonBuildWithAi_Text {
			get {
				return Get("SermonNotes_ButtonBuildWithAi_Text");
			}
		}
		
		/// <summary>
		/// From here the SermonAi keys drop the _Text suffix on most entries (for example
		/// SermonAi_ButtonBuild). The literal must match that exact form.
		/// </summary>
		public static string SermonAi_Form_Text {
			get {
				return Get("SermonAi_Form_Text");
			}
		}
		
		public static string SermonAi_LabelDescribe {
			get {
				return Get("SermonAi_LabelDescribe");
			}
		}
		
		public static string SermonAi_ButtonBuild {
			get {
				return Get("SermonAi_ButtonBuild");
			}
		}
		
		public static string SermonAi_ButtonApprove {
			get {
				return Get("SermonAi_ButtonApprove");
			}
		}
		
		public static string SermonAi_ButtonRegenerate {
			get {
				return Get("SermonAi_ButtonRegenerate");
			}
		}
		
		public static string SermonAi_ButtonSave {
			get {
				return Get("SermonAi_ButtonSave");
			}
		}
		
		public static string SermonAi_ButtonClose {
			get {
				return Get("SermonAi_ButtonClose");
			}
		}
		
		public static string SermonAi_ButtonBack {
			get {
				return Get("SermonAi_ButtonBack");
			}
		}
		
		/// <summary>
		/// No format arguments are passed. Any counters in the progress text are up to the caller
		/// to insert after reading the string.
		/// </summary>
		public static string SermonAi_SlideProgress {
			get {
				return Get("SermonAi_SlideProgress");
			}
		}
		
		/// <summary>
		/// The three SermonAi_Picture* keys (None, Library, Generated) are separate keys. Their
		/// order in the class has no effect on lookup.
		/// </summary>
		public static string SermonAi_PictureNone {
			get {
				return Get("SermonAi_PictureNone");
			}
		}
		
		public static string SermonAi_PictureLibrary {
			get {
				return Get("SermonAi_PictureLibrary");
			}
		}
		
		public static string SermonAi_PictureGenerated {
			get {
				return Get("SermonAi_PictureGenerated");
			}
		}
		
		/// <summary>
		/// The messages from here to SermonAi_Working each return one stored string. The getters do
		/// no validation themselves; they only supply the text.
		/// </summary>
		public static string SermonAi_NeedDescription {
			get {
				return Get("SermonAi_NeedDescription");
			}
		}
		
		public static string SermonAi_BuildFailed {
			get {
				return Get("SermonAi_BuildFailed");
			}
		}
		
		public static string SermonAi_Saved {
			get {
				return Get("SermonAi_Saved");
			}
		}
		
		public static string SermonAi_NeedApproval {
			get {
				return Get("SermonAi_NeedApproval");
			}
		}
		
		public static string SermonAi_SaveFailed {
			get {
				return Get("SermonAi_SaveFailed");
			}
		}
		
		public static string SermonAi_Working {
			get {
				return Get("SermonAi_Working");
			}
		}
		
		/// <summary>
		/// SermonAi_Heading and SermonSectionType_Heading are different keys and resolve
		/// independently.
		/// </summary>
		public static string SermonAi_Heading {
			get {
				return Get("SermonAi_Heading");
			}
		}
		
		public static string SermonAi_Body {
			get {
				return Get("SermonAi_Body");
			}
		}
		
		/// <summary>
		/// This property carries the SermonNotes prefix and the _Text suffix, unlike the
		/// SermonFormatDesigner keys that follow, which mostly have no suffix.
		/// </summary>
		public static string SermonNotes_ButtonFormatDesigner_Text {
			get {
				return Get("SermonNotes_ButtonFormatDesigner_Text");
			}
		}
		
		public static string SermonFormatDesigner_Form_Text {
			get {
				return Get("SermonFormatDesigner_Form_Text");
			}
		}
		
		/// <summary>
		/// SermonFormatDesigner_New, Duplicate and RemoveFormat are three separate keys.
		/// RemoveFormat is also distinct from RemoveSection further down.
		/// </summary>
		public static string SermonFormatDesigner_New {
			get {
				return Get("SermonFormatDesigner_New");
			}
		}
		
		public static string SermonFormatDesigner_Duplicate {
			get {
				return Get("SermonFormatDesigner_Duplicate");
			}
		}
		
		public static string SermonFormatDesigner_RemoveFormat {
			get {
				return Get("SermonFormatDesigner_RemoveFormat");
			}
		}
		
		public static string SermonFormatDesigner_Name {
			get {
				return Get("SermonFormatDesigner_Name");
			}
		}
		
		public static string SermonFormatDesigner_Sections {
			get {
				return Get("SermonFormatDesigner_Sections");
			}
		}
		
		public static string SermonFormatDesigner_AddSection {
			get {
				return Get("SermonFormatDesigner_AddSection");
			}
		}
		
		/// <summary>
		/// MoveUp and MoveDown each pass their own literal. Swapping the two strings in code would
		/// swap the displayed texts, with no error.
		/// </summary>
		public static string SermonFormatDesigner_MoveUp {
			get {
				return Get("SermonFormatDesigner_MoveUp");
			}
		}
		
		public static string SermonFormatDesigner_MoveDown {
			get {
				return Get("SermonFormatDesigner_MoveDown");
			}
		}
		
		public static string SermonFormatDesigner_RemoveSection {
			get {
				return Get("SermonFormatDesigner_RemoveSection");
			}
		}
		
		public static string SermonFormatDesigner_Label {
			get {
				return Get("SermonFormatDesigner_Label");
			}
		}
		
		public static string SermonFormatDesigner_Type {
			get {
				return Get("SermonFormatDesigner_Type");
			}
		}
		
		public static string SermonFormatDesigner_Repeatable {
			get {
				return Get("SermonFormatDesigner_Repeatable");
			}
		}
		
		public static string SermonFormatDesigner_Layout {
			get {
				return Get("SermonFormatDesigner_Layout");
			}
		}
		
		public static string SermonFormatDesigner_Preview {
			get {
				return Get("SermonFormatDesigner_Preview");
			}
		}
		
		public static string SermonFormatDesigner_Sample {
			get {
				return Get("SermonFormatDesigner_Sample");
			}
		}
		
		/// <summary>
		/// As with every getter here, nothing is appended to the result. Any marker text placed
		/// around a name must be combined by the caller.
		/// </summary>
		public static string SermonFormatDesigner_BuiltIn {
			get {
				return Get("SermonFormatDesigner_BuiltIn");
			}
		}
		
		public static string SermonFormatDesigner_Saved {
			get {
				return Get("SermonFormatDesigner_Saved");
			}
		}
		
		public static string SermonFormatDesigner_NeedName {
			get {
				return Get("SermonFormatDesigner_NeedName");
			}
		}
		
		public static string SermonFormatDesigner_SaveFailed {
			get {
				return Get("SermonFormatDesigner_SaveFailed");
			}
		}
		
		/// <summary>
		/// The question text is returned as stored. Showing the prompt and acting on the answer
		/// happen outside this property.
		/// </summary>
		public static string SermonFormatDesigner_RemoveAsk {
			get {
				return Get("SermonFormatDesigner_RemoveAsk");
			}
		}
		
		public static string SermonFormatDesigner_Save {
			get {
				return Get("SermonFormatDesigner_Save");
			}
		}
		
		public static string SermonFormatDesigner_Close {
			get {
				return Get("SermonFormatDesigner_Close");
			}
		}
		
		/// <summary>
		/// Repeats and Repeatable are separate keys that differ only in their endings. Each getter
		/// passes its own full literal.
		/// </summary>
		public static string SermonFormatDesigner_Repeats {
			get {
				return Get("SermonFormatDesigner_Repeats");
			}
		}
		
		/// <summary>
		/// Seven SermonSectionType_* properties follow: Heading, Scripture, Point, SubPoint, Verse,
		/// Scene and FreeText. Adding a section type's display text means adding a property here.
		/// </summary>
		public static string SermonSectionType_Heading {
			get {
				return Get("SermonSectionType_Heading");
			}
		}
		
		public static string SermonSectionType_Scripture {
			get {
				return Get("SermonSectionType_Scripture");
			}
		}
		
		public static string SermonSectionType_Point {
			get {
				return Get("SermonSectionType_Point");
			}
		}
		
		public static string SermonSectionType_SubPoint {
			get {
				return Get("SermonSectionType_SubPoint");
			}
		}
		
		public static string SermonSectionType_Verse {
			get {
				return Get("SermonSectionType_Verse");
			}
		}
		
		public static string SermonSectionType_Scene {
			get {
				return Get("SermonSectionType_Scene");
			}
		}
		
		public static string SermonSectionType_FreeText {
			get {
				return Get("SermonSectionType_FreeText");
			}
		}
		
		/// <summary>
		/// Six SermonSlideLayout_* properties follow: Title, Scripture, Point, Body, Picture and
		/// Closing. SermonSlideLayout_Scripture is a different key from
		/// SermonSectionType_Scripture.
		/// </summary>
		public static string SermonSlideLayout_Title {
			get {
				return Get("SermonSlideLayout_Title");
			}
		}
		
		public static string SermonSlideLayout_Scripture {
			get {
				return Get("SermonSlideLayout_Scripture");
			}
		}
		
		public static string SermonSlideLayout_Point {
			get {
				return Get("SermonSlideLayout_Point");
			}
		}
		
		public static string SermonSlideLayout_Body {
			get {
				return Get("SermonSlideLayout_Body");
			}
		}
		
		public static string SermonSlideLayout_Picture {
			get {
				return Get("SermonSlideLayout_Picture");
			}
		}
		
		public static string SermonSlideLayout_Closing {
			get {
				return Get("SermonSlideLayout_Closing");
			}
		}
		
		/// <summary>
		/// The EnterLicense block has seven properties, ending with Form_Text. Each one passes its
		/// own literal to Get.
		/// </summary>
		public static string EnterLicense_LabelInstructions_Text {
			get {
				return Get("EnterLicense_LabelInstructions_Text");
			}
		}
		
		/// <summary>
		/// The AccessibleName and Text values of the same button are separate keys, so updating one
		/// does not update the other.
		/// </summary>
		public static string EnterLicense_ButtonModuleHelp_AccessibleName {
			get {
				return Get("EnterLicense_ButtonModuleHelp_AccessibleName");
			}
		}
		
		public static string EnterLicense_ButtonModuleHelp_Text {
			get {
				return Get("EnterLicense_ButtonModuleHelp_Text");
			}
		}
		
		public static string EnterLicense_ButtonBrowse_Text {
			get {
				return Get("EnterLicense_ButtonBrowse_Text");
			}
		}
		
		public static string EnterLicense_ButtonClose_Text {
			get {
				return Get("EnterLicense_ButtonClose_Text");
			}
		}
		
		public static string EnterLicense_ButtonActivate_Text {
			get {
				return Get("EnterLicense_ButtonActivate_Text");
			}
		}
		
		public static string EnterLicense_Form_Text {
			get {
				return Get("EnterLicense_Form_Text");
			}
		}
		
		/// <summary>
		/// Person keys keep numbered control names such as label2 exactly as written. The literal
		/// must match them character for character.
		/// </summary>
		public static string Person_label2_Text {
			get {
				return Get("Person_label2_Text");
			}
		}
		
		public static string Person_ButtonHelp_AccessibleName {
			get {
				return Get("Person_ButtonHelp_AccessibleName");
			}
		}
		
		public static string Person_ButtonHelp_Text {
			get {
				return Get("Person_ButtonHelp_Text");
			}
		}
		
		public static string Person_ButtonTabNext_Text {
			get {
				return Get("Person_ButtonTabNext_Text");
			}
		}
		
		public static string Person_ButtonTabBack_Text {
			get {
				return Get("Person_ButtonTabBack_Text");
			}
		}
		
		public static string Person_ButtonVirtualKeyboard_Text {
			get {
				return Get("Person_ButtonVirtualKeyboard_Text");
			}
		}
		
		public static string Person_ButtonClearForm_Text {
			get {
				return Get("Person_ButtonClearForm_Text");
			}
		}
		
		public static string Person_ButtonPersonClose_Text {
			get {
				return Get("Person_ButtonPersonClose_Text");
			}
		}
		
		/// <summary>
		/// The GroupBox keys end in _Title rather than _Text. The suffix is part of the literal, so
		/// it cannot be swapped for _Text.
		/// </summary>
		public static string Person_GroupBoxVisitorName_Title {
			get {
				return Get("Person_GroupBoxVisitorName_Title");
			}
		}
		
		public static string Person_label8_Text {
			get {
				return Get("Person_label8_Text");
			}
		}
		
		public static string Person_label5_Text {
			get {
				return Get("Person_label5_Text");
			}
		}
		
		public static string Person_label4_Text {
			get {
				return Get("Person_label4_Text");
			}
		}
		
		public static string Person_label1_Text {
			get {
				return Get("Person_label1_Text");
			}
		}
		
		public static string Person_label3_Text {
			get {
				return Get("Person_label3_Text");
			}
		}
		
		public static string Person_label18_Text {
			get {
				return Get("Person_label18_Text");
			}
		}
		
		public static string Person_GroupBoxContact_Title {
			get {
				return Get("Person_GroupBoxContact_Title");
			}
		}
		
		public static string Person_label7_Text {
			get {
				return Get("Person_label7_Text");
			}
		}
		
		public static string Person_label6_Text {
			get {
				return Get("Person_label6_Text");
			}
		}
		
		public static string Person_ButtonPersonRemove_Text {
			get {
				return Get("Person_ButtonPersonRemove_Text");
			}
		}
		
		public static string Person_ButtonSavePerson_Text {
			get {
				return Get("Person_ButtonSavePerson_Text");
			}
		}
		
		public static string Person_GroupBoxDateOfBirth_Title {
			get {
				return Get("Person_GroupBoxDateOfBirth_Title");
			}
		}
		
		public static string Person_GroupBoxGender_Title {
			get {
				return Get("Person_GroupBoxGender_Title");
			}
		}
		
		/// <summary>
		/// The Female and Male radio-button texts are two separate keys, read independently of the
		/// Gender group-box title above.
		/// </summary>
		public static string Person_RadioButtonPersonFemale_Text {
			get {
				return Get("Person_RadioButtonPersonFemale_Text");
			}
		}
		
		public static string Person_RadioButtonPersonMale_Text {
			get {
				return Get("Person_RadioButtonPersonMale_Text");
			}
		}
		
		public static string Person_label9_Text {
			get {
				return Get("Person_label9_Text");
			}
		}
		
		/// <summary>
		/// This key has a double underscore after Person. Dropping one underscore would produce a
		/// different key, and the build would still succeed.
		/// </summary>
		public static string Person__labelHousehold_Text {
			get {
				return Get("Person__labelHousehold_Text");
			}
		}
		
		public static string Person__buttonChooseHousehold_Text {
			get {
				return Get("Person__buttonChooseHousehold_Text");
			}
		}
		
		public static string Person_LabelBrand_Text {
			get {
				return Get("Person_LabelBrand_Text");
			}
		}
		
		public static string Person_LabelPageTitle_Text {
			get {
				return Get("Person_LabelPageTitle_Text");
			}
		}
		
		public static string Person_Form_Text {
			get {
				return Get("Person_Form_Text");
			}
		}
		
		/// <summary>
		/// The VisitorDetails title and the three messages after it share the Person prefix with
		/// the control texts, but they are separate keys of their own.
		/// </summary>
		public static string Person_VisitorDetails_Title {
			get {
				return Get("Person_VisitorDetails_Title");
			}
		}
		
		/// <summary>
		/// GenderRequired, NeedName and NeedHousehold are returned as stored. The checks they refer
		/// to are made by the caller, not by these getters.
		/// </summary>
		public static string Person_VisitorDetails_GenderRequired {
			get {
				return Get("Person_VisitorDetails_GenderRequired");
			}
		}
		
		public static string Person_VisitorDetails_NeedName {
			get {
				return Get("Person_VisitorDetails_NeedName");
			}
		}
		
		public static string Person_VisitorDetails_NeedHousehold {
			get {
				return Get("Person_VisitorDetails_NeedHousehold");
			}
		}
		
		/// <summary>
		/// The RestoreConfirm block has nine properties, from LabelHeader_Text to Form_Text.
		/// CardConfirm uses the _Title suffix.
		/// </summary>
		public static string RestoreConfirm_LabelHeader_Text {
			get {
				return Get("RestoreConfirm_LabelHeader_Text");
			}
		}
		
		public static string RestoreConfirm_CardConfirm_Title {
			get {
				return Get("RestoreConfirm_CardConfirm_Title");
			}
		}
		
		public static string RestoreConfirm_LabelExplain_Text {
			get {
				return Get("RestoreConfirm_LabelExplain_Text");
			}
		}
		
		/// <summary>
		/// The username and password label texts are plain strings. These getters read no user
		/// input and handle no credentials.
		/// </summary>
		public static string RestoreConfirm_LabelUsername_Text {
			get {
				return Get("RestoreConfirm_LabelUsername_Text");
			}
		}
		
		public static string RestoreConfirm_LabelPassword_Text {
			get {
				return Get("RestoreConfirm_LabelPassword_Text");
			}
		}
		
		public static string RestoreConfirm_LabelConfirmation_Text {
			get {
				return Get("RestoreConfirm_LabelConfirmation_Text");
			}
		}
		
		public static string RestoreConfirm_ButtonRestore_Text {
			get {
				return Get("RestoreConfirm_ButtonRestore_Text");
			}
		}
		
		public static string RestoreConfirm_ButtonCancel_Text {
			get {
				return Get("RestoreConfirm_ButtonCancel_Text");
			}
		}
		
		public static string RestoreConfirm_Form_Text {
			get {
				return Get("RestoreConfirm_Form_Text");
			}
		}
		
		/// <summary>
		/// PromptResponse lists the Response3, Response2 and Response1 buttons in that order. The
		/// order in which properties are declared does not affect lookup.
		/// </summary>
		public static string PromptResponse_LabelBrand_Text {
			get {
				return Get("PromptResponse_LabelBrand_Text");
			}
		}
		
		public static string PromptResponse_LabelPageTitle_Text {
			get {
				return Get("PromptResponse_LabelPageTitle_Text");
			}
		}
		
		public static string PromptResponse_LabelPrompt_Text {
			get {
				return Get("PromptResponse_LabelPrompt_Text");
			}
		}
		
		/// <summary>
		/// The number in each response key is part of the literal, so every response button has its
		/// own key.
		/// </summary>
		public static string PromptResponse_ButtonResponse3_Text {
			get {
				return Get("PromptResponse_ButtonResponse3_Text");
			}
		}
		
		public static string PromptResponse_ButtonResponse2_Text {
			get {
				return Get("PromptResponse_ButtonResponse2_Text");
			}
		}
		
		public static string PromptResponse_ButtonResponse1_Text {
			get {
				return Get("PromptResponse_ButtonResponse1_Text");
			}
		}
		
		public static string PromptResponse_Form_Text {
			get {
				return Get("PromptResponse_Form_Text");
			}
		}
		
		/// <summary>
		/// The WallCalendarEvent block has eleven properties and ends with Form_Text.
		/// </summary>
		public static string WallCalendarEvent_LabelBrand_Text {
			get {
				return Get("WallCalendarEvent_LabelBrand_Text");
			}
		}
		
		public static string WallCalendarEvent_LabelPageTitle_Text {
			get {
				return Get("WallCalendarEvent_LabelPageTitle_Text");
			}
		}
		
		public static string WallCalendarEvent_LabelTitle_Text {
			get {
				return Get("WallCalendarEvent_LabelTitle_Text");
			}
		}
		
		public static string WallCalendarEvent_LabelWhen_Text {
			get {
				return Get("WallCalendarEvent_LabelWhen_Text");
			}
		}
		
		public static string WallCalendarEvent_LabelLocation_Text {
			get {
				return Get("WallCalendarEvent_LabelLocation_Text");
			}
		}
		
		public static string WallCalendarEvent_LabelOrganizer_Text {
			get {
				return Get("WallCalendarEvent_LabelOrganizer_Text");
			}
		}
		
		/// <summary>
		/// This is a TextBox's text key, not a label's. The getter treats it the same way and
		/// returns the stored string unchanged.
		/// </summary>
		public static string WallCalendarEvent_TextBoxDescription_Text {
			get {
				return Get("WallCalendarEvent_TextBoxDescription_Text");
			}
		}
		
		public static string WallCalendarEvent_LinkLabelLinks_Text {
			get {
				return Get("WallCalendarEvent_LinkLabelLinks_Text");
			}
		}
		
		public static string WallCalendarEvent_ButtonClose_Text {
			get {
				return Get("WallCalendarEvent_ButtonClose_Text");
			}
		}
		
		public static string WallCalendarEvent_ButtonEventHelp_Text {
			get {
				return Get("WallCalendarEvent_ButtonEventHelp_Text");
			}
		}
		
		public static string WallCalendarEvent_Form_Text {
			get {
				return Get("WallCalendarEvent_Form_Text");
			}
		}
		
		/// <summary>
		/// Most Contact keys use a double underscore after Contact
		/// (Contact__labelMinistryName_Text). LabelBrand, LabelPageTitle and Form_Text further down
		/// use a single underscore, and each literal must keep its own form.
		/// </summary>
		public static string Contact__labelMinistryName_Text {
			get {
				return Get("Contact__labelMinistryName_Text");
			}
		}
		
		/// <summary>
		/// The groups Reach, Mission, Meet, Believe and Request each have a _Title key. The caption
		/// keys for address, phone, email and website end in _Text.
		/// </summary>
		public static string Contact__groupReach_Title {
			get {
				return Get("Contact__groupReach_Title");
			}
		}
		
		public static string Contact__captionAddress_Text {
			get {
				return Get("Contact__captionAddress_Text");
			}
		}
		
		public static string Contact__captionPhone_Text {
			get {
				return Get("Contact__captionPhone_Text");
			}
		}
		
		public static string Contact__captionEmail_Text {
			get {
				return Get("Contact__captionEmail_Text");
			}
		}
		
		public static string Contact__captionWebsite_Text {
			get {
				return Get("Contact__captionWebsite_Text");
			}
		}
		
		public static string Contact__groupMission_Title {
			get {
				return Get("Contact__groupMission_Title");
			}
		}
		
		public static string Contact__groupMeet_Title {
			get {
				return Get("Contact__groupMeet_Title");
			}
		}
		
		public static string Contact__groupBelieve_Title {
			get {
				return Get("Contact__groupBelieve_Title");
			}
		}
		
		public static string Contact__groupRequest_Title {
			get {
				return Get("Contact__groupRequest_Title");
			}
		}
		
		public static string Contact__labelRequestHint_Text {
			get {
				return Get("Contact__labelRequestHint_Text");
			}
		}
		
		public static string Contact__labelName_Text {
			get {
				return Get("Contact__labelName_Text");
			}
		}
		
		public static string Contact__labelPhone_Text {
			get {
				return Get("Contact__labelPhone_Text");
			}
		}
		
		public static string Contact__labelEmail_Text {
			get {
				return Get("Contact__labelEmail_Text");
			}
		}
		
		public static string Contact__labelTopic_Text {
			get {
				return Get("Contact__labelTopic_Text");
			}
		}
		
		public static string Contact__labelMessage_Text {
			get {
				return Get("Contact__labelMessage_Text");
			}
		}
		
		public static string Contact__buttonUnanswered_Text {
			get {
				return Get("Contact__buttonUnanswered_Text");
			}
		}
		
		public static string Contact__buttonClear_Text {
			get {
				return Get("Contact__buttonClear_Text");
			}
		}
		
		public static string Contact__buttonSend_Text {
			get {
				return Get("Contact__buttonSend_Text");
			}
		}
		
		public static string Contact__buttonClose_Text {
			get {
				return Get("Contact__buttonClose_Text");
			}
		}
		
		/// <summary>
		/// As with the EnterLicense help button, AccessibleName and Text are separate keys for the
		/// same button.
		/// </summary>
		public static string Contact__buttonHelp_AccessibleName {
			get {
				return Get("Contact__buttonHelp_AccessibleName");
			}
		}
		
		public static string Contact__buttonHelp_Text {
			get {
				return Get("Contact__buttonHelp_Text");
			}
		}
		
		/// <summary>
		/// This is the first of three Contact_ keys with a single underscore. The double-underscore
		/// Contact__ keys above are not affected by these.
		/// </summary>
		public static string Contact_LabelBrand_Text {
			get {
				return Get("Contact_LabelBrand_Text");
			}
		}
		
		public static string Contact_LabelPageTitle_Text {
			get {
				return Get("Contact_LabelPageTitle_Text");
			}
		}
		
		public static string Contact_Form_Text {
			get {
				return Get("Contact_Form_Text");
			}
		}
		
		/// <summary>
		/// The ChurchProfileEditor block runs to the end of the class. Its keys are grouped by tab
		/// pages: Church, Website and Mail.
		/// </summary>
		public static string ChurchProfileEditor_LabelBrand_Text {
			get {
				return Get("ChurchProfileEditor_LabelBrand_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelPageTitle_Text {
			get {
				return Get("ChurchProfileEditor_LabelPageTitle_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelChurch_Text {
			get {
				return Get("ChurchProfileEditor_LabelChurch_Text");
			}
		}
		
		public static string ChurchProfileEditor_TabPageChurch_Text {
			get {
				return Get("ChurchProfileEditor_TabPageChurch_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelChurchName_Text {
			get {
				return Get("ChurchProfileEditor_LabelChurchName_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelShortName_Text {
			get {
				return Get("ChurchProfileEditor_LabelShortName_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelTimeZone_Text {
			get {
				return Get("ChurchProfileEditor_LabelTimeZone_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelFolder_Text {
			get {
				return Get("ChurchProfileEditor_LabelFolder_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelWelcome_Text {
			get {
				return Get("ChurchProfileEditor_LabelWelcome_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelVisitor_Text {
			get {
				return Get("ChurchProfileEditor_LabelVisitor_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelStaffLabel_Text {
			get {
				return Get("ChurchProfileEditor_LabelStaffLabel_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelChurchNote_Text {
			get {
				return Get("ChurchProfileEditor_LabelChurchNote_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelTitle_Text {
			get {
				return Get("ChurchProfileEditor_LabelTitle_Text");
			}
		}
		
		/// <summary>
		/// Each TabPage text key is independent of the labels shown on that tab.
		/// </summary>
		public static string ChurchProfileEditor_TabPageWebsite_Text {
			get {
				return Get("ChurchProfileEditor_TabPageWebsite_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelWebsite_Text {
			get {
				return Get("ChurchProfileEditor_LabelWebsite_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelWordPress_Text {
			get {
				return Get("ChurchProfileEditor_LabelWordPress_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelSermonPage_Text {
			get {
				return Get("ChurchProfileEditor_LabelSermonPage_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelWatchPage_Text {
			get {
				return Get("ChurchProfileEditor_LabelWatchPage_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelAnnouncementsUrl_Text {
			get {
				return Get("ChurchProfileEditor_LabelAnnouncementsUrl_Text");
			}
		}
		
		/// <summary>
		/// This returns only a label's text. No key value or setting is read here.
		/// </summary>
		public static string ChurchProfileEditor_LabelAnnouncementsKey_Text {
			get {
				return Get("ChurchProfileEditor_LabelAnnouncementsKey_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelNotificationUrl_Text {
			get {
				return Get("ChurchProfileEditor_LabelNotificationUrl_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelCalendarId_Text {
			get {
				return Get("ChurchProfileEditor_LabelCalendarId_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelWebsiteNote_Text {
			get {
				return Get("ChurchProfileEditor_LabelWebsiteNote_Text");
			}
		}
		
		public static string ChurchProfileEditor_TabPageMail_Text {
			get {
				return Get("ChurchProfileEditor_TabPageMail_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelSmtpHost_Text {
			get {
				return Get("ChurchProfileEditor_LabelSmtpHost_Text");
			}
		}
		
		/// <summary>
		/// The port label is returned as a string. Nothing in this getter parses or checks a port
		/// number.
		/// </summary>
		public static string ChurchProfileEditor_LabelSmtpPort_Text {
			get {
				return Get("ChurchProfileEditor_LabelSmtpPort_Text");
			}
		}
		
		public static string ChurchProfileEditor_LabelEmailDomain_Text {
			get {
				return Get("ChurchProfileEditor_LabelEmailDomain_Text");
			}
		}
		
		/// <summary>
		/// This is the last property in the class. New ChurchProfileEditor entries can go after it,
		/// each with a literal that matches its property name.
		/// </summary>
		public static string ChurchProfileEditor_LabelInfoEmail_Text {
			get {
				return Get("ChurchProfileEditor_LabelInfoEmail_Text");
			}
		}
	}
}
