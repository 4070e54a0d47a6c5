/*
 * Provides display text as read-only static properties of the partial Strings class, grouped by
 * screen or feature under section headings. Each property shown here is an expression-bodied
 * getter that passes Get a key spelled the same as the property's own name and returns whatever
 * Get gives back. Callers write Strings.SomeName instead of typing a key, so the compiler checks
 * the property name. The key inside the quotes is still a plain string that the compiler never
 * checks. Nothing is cached in this class: the getter runs on each read, so each access calls Get
 * again.
 */
namespace PrineZo;

public static partial class Strings
{
    // ===== Office: Overdue overview =====
    public static string Person_OverdueEach_ToolTip => Get("Person_OverdueEach_ToolTip");
    /// <summary>
    /// Keep the key literal identical to the property name when renaming. A rename tool updates the
    /// property and its callers but leaves the quoted key alone, so the property would go on asking
    /// Get for the old key.
    /// </summary>
    public static string Overdue_MailSubject => Get("Overdue_MailSubject");
    public static string Overdue_MailIntro => Get("Overdue_MailIntro");
    public static string Overdue_TextLead => Get("Overdue_TextLead");
    public static string Overdue_DaysOverdue => Get("Overdue_DaysOverdue");
    /// <summary>
    /// The properties carry no setter. Code can only read these texts through this class and cannot
    /// replace them at run time here.
    /// </summary>
    public static string Overdue_AndMore => Get("Overdue_AndMore");
    public static string Overdue_TextFallback => Get("Overdue_TextFallback");
    public static string Overdue_InAppFallback => Get("Overdue_InAppFallback");
    public static string Overdue_SendFailed => Get("Overdue_SendFailed");
    /// <summary>
    /// The seven Overdue_Queue properties share one prefix but are separate members, not a table.
    /// To add a queue, add a property with a matching key; nothing in this class builds them from a
    /// list.
    /// </summary>
    public static string Overdue_QueueVisitor => Get("Overdue_QueueVisitor");
    public static string Overdue_QueueApproval => Get("Overdue_QueueApproval");
    public static string Overdue_QueuePrayer => Get("Overdue_QueuePrayer");
    /// <summary>
    /// Overdue_QueueBenevolence and the Benevolence_ keys further down are unrelated lookups.
    /// Changing the wording of one does not touch the other.
    /// </summary>
    public static string Overdue_QueueBenevolence => Get("Overdue_QueueBenevolence");
    public static string Overdue_QueueFacility => Get("Overdue_QueueFacility");
    public static string Overdue_QueueVisitation => Get("Overdue_QueueVisitation");
    public static string Overdue_QueueAvailability => Get("Overdue_QueueAvailability");

    // ===== Benevolence request service (website: Benevolence & Aid) =====
    public static string Benevolence_Denied => Get("Benevolence_Denied");
    /// <summary>
    /// Benevolence_NoFund and Benevolence_AllFunds are two separate keys. Editing the text of one
    /// leaves the other unchanged.
    /// </summary>
    public static string Benevolence_NoFund => Get("Benevolence_NoFund");
    public static string Benevolence_AllKinds => Get("Benevolence_AllKinds");
    public static string Benevolence_AllFunds => Get("Benevolence_AllFunds");
    /// <summary>
    /// The six Benevolence_Kind properties are independent members. Code that turns a kind into
    /// text must name one of them directly, because this class offers no lookup by value.
    /// </summary>
    public static string Benevolence_KindRent => Get("Benevolence_KindRent");
    public static string Benevolence_KindUtilities => Get("Benevolence_KindUtilities");
    public static string Benevolence_KindGroceries => Get("Benevolence_KindGroceries");
    public static string Benevolence_KindGas => Get("Benevolence_KindGas");
    public static string Benevolence_KindMedical => Get("Benevolence_KindMedical");
    public static string Benevolence_KindOther => Get("Benevolence_KindOther");
    /// <summary>
    /// The three Benevolence_Pay properties follow the same pattern. The BenevolenceAid_ButtonMark
    /// properties further down use their own keys, so the payment words and the button captions can
    /// be worded apart.
    /// </summary>
    public static string Benevolence_PayCheck => Get("Benevolence_PayCheck");
    public static string Benevolence_PayGiftCard => Get("Benevolence_PayGiftCard");
    public static string Benevolence_PayVendor => Get("Benevolence_PayVendor");
    /// <summary>
    /// The view and approve permission texts are two distinct keys. Renaming one property does not
    /// affect the other.
    /// </summary>
    public static string Benevolence_PermissionView => Get("Benevolence_PermissionView");
    public static string Benevolence_PermissionApprove => Get("Benevolence_PermissionApprove");
    /// <summary>
    /// Benevolence_StatusNeedsInfo and BenevolenceAid_StatusNeedsInfo differ only in prefix, yet
    /// they are separate keys. Each can return different text, so a wording change may be needed in
    /// both.
    /// </summary>
    public static string Benevolence_StatusPending => Get("Benevolence_StatusPending");
    public static string Benevolence_StatusNeedsInfo => Get("Benevolence_StatusNeedsInfo");

    // ===== Expenses page: Benevolence buttons =====
    public static string Expenses_ButtonEnterBenevolence_Text => Get("Expenses_ButtonEnterBenevolence_Text");
    /// <summary>
    /// Each button here has a _Text key and a _ToolTip key that differ only in their suffix. Get
    /// receives both as full strings, so renaming the suffix in one but not the other splits the
    /// pair.
    /// </summary>
    public static string Expenses_ButtonEnterBenevolence_ToolTip => Get("Expenses_ButtonEnterBenevolence_ToolTip");
    public static string Expenses_ButtonAidLog_Text => Get("Expenses_ButtonAidLog_Text");
    public static string Expenses_ButtonAidLog_ToolTip => Get("Expenses_ButtonAidLog_ToolTip");
    public static string Expenses_ButtonBenevolenceSettings_Text => Get("Expenses_ButtonBenevolenceSettings_Text");
    /// <summary>
    /// These eight Expenses_ properties form four Text and ToolTip pairs. Removing one property of
    /// a pair leaves its partner still usable, because nothing links them.
    /// </summary>
    public static string Expenses_ButtonBenevolenceSettings_ToolTip => Get("Expenses_ButtonBenevolenceSettings_ToolTip");
    public static string Expenses_ButtonBenevolenceApproval_Text => Get("Expenses_ButtonBenevolenceApproval_Text");
    public static string Expenses_ButtonBenevolenceApproval_ToolTip => Get("Expenses_ButtonBenevolenceApproval_ToolTip");

    // ===== Office: Enter a Benevolence Request form =====
    public static string BenevolenceRequest_Form_Text => Get("BenevolenceRequest_Form_Text");
    /// <summary>
    /// The BenevolenceRequest_ group mixes form captions, field labels, button text and messages
    /// under one prefix. The suffix is part of the key, so LabelName_Text and LabelName would be
    /// different lookups.
    /// </summary>
    public static string BenevolenceRequest_LabelBrand_Text => Get("BenevolenceRequest_LabelBrand_Text");
    public static string BenevolenceRequest_LabelPageTitle_Text => Get("BenevolenceRequest_LabelPageTitle_Text");
    public static string BenevolenceRequest_LabelWho_Text => Get("BenevolenceRequest_LabelWho_Text");
    public static string BenevolenceRequest_ButtonChoosePerson_Text => Get("BenevolenceRequest_ButtonChoosePerson_Text");
    public static string BenevolenceRequest_ButtonChoosePerson_ToolTip => Get("BenevolenceRequest_ButtonChoosePerson_ToolTip");
    public static string BenevolenceRequest_ButtonNewName_Text => Get("BenevolenceRequest_ButtonNewName_Text");
    public static string BenevolenceRequest_ButtonNewName_ToolTip => Get("BenevolenceRequest_ButtonNewName_ToolTip");
    public static string BenevolenceRequest_LabelName_Text => Get("BenevolenceRequest_LabelName_Text");
    public static string BenevolenceRequest_LabelPhone_Text => Get("BenevolenceRequest_LabelPhone_Text");
    public static string BenevolenceRequest_LabelEmail_Text => Get("BenevolenceRequest_LabelEmail_Text");
    public static string BenevolenceRequest_LabelKind_Text => Get("BenevolenceRequest_LabelKind_Text");
    public static string BenevolenceRequest_LabelNeeded_Text => Get("BenevolenceRequest_LabelNeeded_Text");
    public static string BenevolenceRequest_LabelAmount_Text => Get("BenevolenceRequest_LabelAmount_Text");
    public static string BenevolenceRequest_LabelFund_Text => Get("BenevolenceRequest_LabelFund_Text");
    public static string BenevolenceRequest_LabelNotes_Text => Get("BenevolenceRequest_LabelNotes_Text");
    /// <summary>
    /// The caption and tooltip for attaching a file and for removing one are four separate keys.
    /// None of them depends on the LabelFiles_Text value above.
    /// </summary>
    public static string BenevolenceRequest_LabelFiles_Text => Get("BenevolenceRequest_LabelFiles_Text");
    public static string BenevolenceRequest_ButtonAttach_Text => Get("BenevolenceRequest_ButtonAttach_Text");
    public static string BenevolenceRequest_ButtonAttach_ToolTip => Get("BenevolenceRequest_ButtonAttach_ToolTip");
    public static string BenevolenceRequest_ButtonRemoveFile_Text => Get("BenevolenceRequest_ButtonRemoveFile_Text");
    public static string BenevolenceRequest_ButtonRemoveFile_ToolTip => Get("BenevolenceRequest_ButtonRemoveFile_ToolTip");
    public static string BenevolenceRequest_LabelHistory_Text => Get("BenevolenceRequest_LabelHistory_Text");
    public static string BenevolenceRequest_ButtonSave_Text => Get("BenevolenceRequest_ButtonSave_Text");
    public static string BenevolenceRequest_ButtonSave_ToolTip => Get("BenevolenceRequest_ButtonSave_ToolTip");
    public static string BenevolenceRequest_ButtonHelp_Text => Get("BenevolenceRequest_ButtonHelp_Text");
    public static string BenevolenceRequest_ButtonHelp_ToolTip => Get("BenevolenceRequest_ButtonHelp_ToolTip");
    public static string BenevolenceRequest_ButtonClose_Text => Get("BenevolenceRequest_ButtonClose_Text");
    public static string BenevolenceRequest_ButtonClose_ToolTip => Get("BenevolenceRequest_ButtonClose_ToolTip");
    /// <summary>
    /// The value comes back as an ordinary string, exactly as Get returns it. This getter does not
    /// check or parse its content.
    /// </summary>
    public static string BenevolenceRequest_FileFilter => Get("BenevolenceRequest_FileFilter");
    public static string BenevolenceRequest_NoHistory => Get("BenevolenceRequest_NoHistory");
    public static string BenevolenceRequest_Saved => Get("BenevolenceRequest_Saved");
    /// <summary>
    /// The four BenevolenceRequest_Need properties are distinct keys from the WebsiteApproval_Need
    /// keys further down. Sharing wording between them means editing each key's text.
    /// </summary>
    public static string BenevolenceRequest_NeedName => Get("BenevolenceRequest_NeedName");
    public static string BenevolenceRequest_NeedKind => Get("BenevolenceRequest_NeedKind");
    public static string BenevolenceRequest_NeedAmount => Get("BenevolenceRequest_NeedAmount");
    public static string BenevolenceRequest_NeedContact => Get("BenevolenceRequest_NeedContact");
    public static string BenevolenceRequest_NotSaved => Get("BenevolenceRequest_NotSaved");
    /// <summary>
    /// BenevolenceRequest_Help has the same form as its neighbours. Whether the text is long or
    /// short makes no difference to this getter.
    /// </summary>
    public static string BenevolenceRequest_Help => Get("BenevolenceRequest_Help");

    // ===== Office: Benevolence Aid Log form =====
    public static string BenevolenceAid_Form_Text => Get("BenevolenceAid_Form_Text");
    /// <summary>
    /// The BenevolenceAid_ group starts here and runs to the end of its section. It holds more than
    /// seventy properties, all built the same way.
    /// </summary>
    public static string BenevolenceAid_LabelBrand_Text => Get("BenevolenceAid_LabelBrand_Text");
    public static string BenevolenceAid_LabelPageTitle_Text => Get("BenevolenceAid_LabelPageTitle_Text");
    public static string BenevolenceAid_LabelPerson_Text => Get("BenevolenceAid_LabelPerson_Text");
    public static string BenevolenceAid_LabelKind_Text => Get("BenevolenceAid_LabelKind_Text");
    public static string BenevolenceAid_LabelFrom_Text => Get("BenevolenceAid_LabelFrom_Text");
    public static string BenevolenceAid_LabelTo_Text => Get("BenevolenceAid_LabelTo_Text");
    public static string BenevolenceAid_LabelFund_Text => Get("BenevolenceAid_LabelFund_Text");
    public static string BenevolenceAid_ButtonApply_Text => Get("BenevolenceAid_ButtonApply_Text");
    public static string BenevolenceAid_ButtonApply_ToolTip => Get("BenevolenceAid_ButtonApply_ToolTip");
    /// <summary>
    /// Column header keys for this form are split into two runs: Date through Paid here, and
    /// Requested, Given and Status further down. Their order in the source has no effect on lookup.
    /// </summary>
    public static string BenevolenceAid_ColumnDate => Get("BenevolenceAid_ColumnDate");
    public static string BenevolenceAid_ColumnPerson => Get("BenevolenceAid_ColumnPerson");
    public static string BenevolenceAid_ColumnKind => Get("BenevolenceAid_ColumnKind");
    public static string BenevolenceAid_ColumnAmount => Get("BenevolenceAid_ColumnAmount");
    public static string BenevolenceAid_ColumnFund => Get("BenevolenceAid_ColumnFund");
    public static string BenevolenceAid_ColumnApproved => Get("BenevolenceAid_ColumnApproved");
    public static string BenevolenceAid_ColumnPaid => Get("BenevolenceAid_ColumnPaid");
    public static string BenevolenceAid_LabelDetail_Text => Get("BenevolenceAid_LabelDetail_Text");
    /// <summary>
    /// The three Mark buttons each have a caption and a tooltip key. Together they make six
    /// properties alongside the Print and Export pairs that follow.
    /// </summary>
    public static string BenevolenceAid_ButtonMarkCheck_Text => Get("BenevolenceAid_ButtonMarkCheck_Text");
    public static string BenevolenceAid_ButtonMarkCheck_ToolTip => Get("BenevolenceAid_ButtonMarkCheck_ToolTip");
    public static string BenevolenceAid_ButtonMarkGiftCard_Text => Get("BenevolenceAid_ButtonMarkGiftCard_Text");
    public static string BenevolenceAid_ButtonMarkGiftCard_ToolTip => Get("BenevolenceAid_ButtonMarkGiftCard_ToolTip");
    public static string BenevolenceAid_ButtonMarkVendor_Text => Get("BenevolenceAid_ButtonMarkVendor_Text");
    public static string BenevolenceAid_ButtonMarkVendor_ToolTip => Get("BenevolenceAid_ButtonMarkVendor_ToolTip");
    public static string BenevolenceAid_ButtonPrint_Text => Get("BenevolenceAid_ButtonPrint_Text");
    public static string BenevolenceAid_ButtonPrint_ToolTip => Get("BenevolenceAid_ButtonPrint_ToolTip");
    public static string BenevolenceAid_ButtonExportCsv_Text => Get("BenevolenceAid_ButtonExportCsv_Text");
    public static string BenevolenceAid_ButtonExportCsv_ToolTip => Get("BenevolenceAid_ButtonExportCsv_ToolTip");
    public static string BenevolenceAid_ButtonExportPdf_Text => Get("BenevolenceAid_ButtonExportPdf_Text");
    public static string BenevolenceAid_ButtonExportPdf_ToolTip => Get("BenevolenceAid_ButtonExportPdf_ToolTip");
    public static string BenevolenceAid_ButtonHelp_Text => Get("BenevolenceAid_ButtonHelp_Text");
    public static string BenevolenceAid_ButtonHelp_ToolTip => Get("BenevolenceAid_ButtonHelp_ToolTip");
    public static string BenevolenceAid_ButtonClose_Text => Get("BenevolenceAid_ButtonClose_Text");
    public static string BenevolenceAid_ButtonClose_ToolTip => Get("BenevolenceAid_ButtonClose_ToolTip");
    /// <summary>
    /// BadDates, PickRow, NeedDetail and NotSaved are plain lookups like the rest. Adding another
    /// message here means adding another property with a matching key.
    /// </summary>
    public static string BenevolenceAid_BadDates => Get("BenevolenceAid_BadDates");
    public static string BenevolenceAid_PickRow => Get("BenevolenceAid_PickRow");
    public static string BenevolenceAid_NeedDetail => Get("BenevolenceAid_NeedDetail");
    public static string BenevolenceAid_NotSaved => Get("BenevolenceAid_NotSaved");
    public static string BenevolenceAid_Help => Get("BenevolenceAid_Help");
    public static string BenevolenceAid_LabelStatus_Text => Get("BenevolenceAid_LabelStatus_Text");
    public static string BenevolenceAid_LabelHistory_Text => Get("BenevolenceAid_LabelHistory_Text");
    /// <summary>
    /// These three column keys join the earlier header run. Moving them next to the others would
    /// not change any result, since members of a class have no lookup order.
    /// </summary>
    public static string BenevolenceAid_ColumnRequested => Get("BenevolenceAid_ColumnRequested");
    public static string BenevolenceAid_ColumnGiven => Get("BenevolenceAid_ColumnGiven");
    public static string BenevolenceAid_ColumnStatus => Get("BenevolenceAid_ColumnStatus");
    /// <summary>
    /// The seven BenevolenceAid_Status properties run from StatusAll to StatusPaid. They are
    /// separate from the two Benevolence_Status properties in the request-service section.
    /// </summary>
    public static string BenevolenceAid_StatusAll => Get("BenevolenceAid_StatusAll");
    public static string BenevolenceAid_StatusRequested => Get("BenevolenceAid_StatusRequested");
    public static string BenevolenceAid_StatusNeedsInfo => Get("BenevolenceAid_StatusNeedsInfo");
    public static string BenevolenceAid_StatusSentBack => Get("BenevolenceAid_StatusSentBack");
    public static string BenevolenceAid_StatusApproved => Get("BenevolenceAid_StatusApproved");
    public static string BenevolenceAid_StatusDeclined => Get("BenevolenceAid_StatusDeclined");
    public static string BenevolenceAid_StatusPaid => Get("BenevolenceAid_StatusPaid");
    public static string BenevolenceAid_TotalGiven => Get("BenevolenceAid_TotalGiven");
    /// <summary>
    /// TotalGiven and TotalGivenWord are two keys whose names differ by one word. Swapping them at
    /// a call site still compiles, so check which one a caller needs.
    /// </summary>
    public static string BenevolenceAid_TotalGivenWord => Get("BenevolenceAid_TotalGivenWord");
    public static string BenevolenceAid_SourceApp => Get("BenevolenceAid_SourceApp");
    public static string BenevolenceAid_SourceWebsite => Get("BenevolenceAid_SourceWebsite");
    /// <summary>
    /// The History properties come in pairs of a base key and a NoActor key for Submitted,
    /// Approved, Declined, Info, SentBack and Paid. Approved adds NoAmount and Plain, giving it
    /// four keys, so rewording an Approved line can mean up to four edits.
    /// </summary>
    public static string BenevolenceAid_HistorySubmitted => Get("BenevolenceAid_HistorySubmitted");
    public static string BenevolenceAid_HistorySubmittedNoActor => Get("BenevolenceAid_HistorySubmittedNoActor");
    public static string BenevolenceAid_HistoryApproved => Get("BenevolenceAid_HistoryApproved");
    public static string BenevolenceAid_HistoryApprovedNoActor => Get("BenevolenceAid_HistoryApprovedNoActor");
    public static string BenevolenceAid_HistoryApprovedNoAmount => Get("BenevolenceAid_HistoryApprovedNoAmount");
    public static string BenevolenceAid_HistoryApprovedPlain => Get("BenevolenceAid_HistoryApprovedPlain");
    public static string BenevolenceAid_HistoryDeclined => Get("BenevolenceAid_HistoryDeclined");
    public static string BenevolenceAid_HistoryDeclinedNoActor => Get("BenevolenceAid_HistoryDeclinedNoActor");
    public static string BenevolenceAid_HistoryInfo => Get("BenevolenceAid_HistoryInfo");
    public static string BenevolenceAid_HistoryInfoNoActor => Get("BenevolenceAid_HistoryInfoNoActor");
    public static string BenevolenceAid_HistorySentBack => Get("BenevolenceAid_HistorySentBack");
    public static string BenevolenceAid_HistorySentBackNoActor => Get("BenevolenceAid_HistorySentBackNoActor");
    public static string BenevolenceAid_HistoryPaid => Get("BenevolenceAid_HistoryPaid");
    public static string BenevolenceAid_HistoryPaidNoActor => Get("BenevolenceAid_HistoryPaidNoActor");
    /// <summary>
    /// HistoryNote and HistoryNotes differ by a single letter yet are separate keys. A typo in
    /// either the property or the literal is easy to miss.
    /// </summary>
    public static string BenevolenceAid_HistoryNote => Get("BenevolenceAid_HistoryNote");
    public static string BenevolenceAid_HistoryNotes => Get("BenevolenceAid_HistoryNotes");
    /// <summary>
    /// BenevolenceAid_NeedApproved comes after the history run but belongs to the same prefix. Its
    /// position does not change what Get receives.
    /// </summary>
    public static string BenevolenceAid_NeedApproved => Get("BenevolenceAid_NeedApproved");

    // ===== Office: Benevolence Settings admin form =====
    public static string BenevolenceSettings_Form_Text => Get("BenevolenceSettings_Form_Text");
    /// <summary>
    /// The BenevolenceSettings_ group follows the same caption, label, button and message pattern.
    /// Its keys do not overlap with the BenevolenceRequest_ or BenevolenceAid_ keys.
    /// </summary>
    public static string BenevolenceSettings_LabelBrand_Text => Get("BenevolenceSettings_LabelBrand_Text");
    public static string BenevolenceSettings_LabelPageTitle_Text => Get("BenevolenceSettings_LabelPageTitle_Text");
    public static string BenevolenceSettings_CardMembers_Title => Get("BenevolenceSettings_CardMembers_Title");
    public static string BenevolenceSettings_CheckMembersOnly_Text => Get("BenevolenceSettings_CheckMembersOnly_Text");
    public static string BenevolenceSettings_LabelExplain_Text => Get("BenevolenceSettings_LabelExplain_Text");
    public static string BenevolenceSettings_ButtonSave_Text => Get("BenevolenceSettings_ButtonSave_Text");
    public static string BenevolenceSettings_ButtonSave_ToolTip => Get("BenevolenceSettings_ButtonSave_ToolTip");
    public static string BenevolenceSettings_ButtonHelp_Text => Get("BenevolenceSettings_ButtonHelp_Text");
    public static string BenevolenceSettings_ButtonHelp_ToolTip => Get("BenevolenceSettings_ButtonHelp_ToolTip");
    public static string BenevolenceSettings_ButtonClose_Text => Get("BenevolenceSettings_ButtonClose_Text");
    public static string BenevolenceSettings_ButtonClose_ToolTip => Get("BenevolenceSettings_ButtonClose_ToolTip");
    /// <summary>
    /// BenevolenceSettings_Denied is a separate key from Benevolence_Denied. Each returns its own
    /// text from Get.
    /// </summary>
    public static string BenevolenceSettings_Denied => Get("BenevolenceSettings_Denied");
    public static string BenevolenceSettings_NotSaved => Get("BenevolenceSettings_NotSaved");
    public static string BenevolenceSettings_Help => Get("BenevolenceSettings_Help");

    // ===== Office: approval panels (visitor requests and website gatherings) =====
    public static string WebsiteApproval_ButtonApproveAmount_Text => Get("WebsiteApproval_ButtonApproveAmount_Text");
    /// <summary>
    /// The WebsiteApproval_ keys come as button pairs followed by labels and messages.
    /// ApproveAmount, DeclineNote and AskInfo each have a Text and a ToolTip property.
    /// </summary>
    public static string WebsiteApproval_ButtonApproveAmount_ToolTip => Get("WebsiteApproval_ButtonApproveAmount_ToolTip");
    public static string WebsiteApproval_ButtonDeclineNote_Text => Get("WebsiteApproval_ButtonDeclineNote_Text");
    public static string WebsiteApproval_ButtonDeclineNote_ToolTip => Get("WebsiteApproval_ButtonDeclineNote_ToolTip");
    public static string WebsiteApproval_ButtonAskInfo_Text => Get("WebsiteApproval_ButtonAskInfo_Text");
    public static string WebsiteApproval_ButtonAskInfo_ToolTip => Get("WebsiteApproval_ButtonAskInfo_ToolTip");
    public static string WebsiteApproval_LabelAmount_Text => Get("WebsiteApproval_LabelAmount_Text");
    public static string WebsiteApproval_LabelNote_Text => Get("WebsiteApproval_LabelNote_Text");
    public static string WebsiteApproval_NeedNote => Get("WebsiteApproval_NeedNote");
    public static string WebsiteApproval_NeedAmount => Get("WebsiteApproval_NeedAmount");
    public static string WebsiteApproval_NotSaved => Get("WebsiteApproval_NotSaved");
    /// <summary>
    /// EarlierHelp and NoEarlierHelp are two independent keys. Nothing in this class chooses
    /// between them.
    /// </summary>
    public static string WebsiteApproval_EarlierHelp => Get("WebsiteApproval_EarlierHelp");
    public static string WebsiteApproval_NoEarlierHelp => Get("WebsiteApproval_NoEarlierHelp");

    // ===== Signs: ProPresenter Live Lyrics + Live Stream Control =====
    public static string ProPresenterSetup_ToggleServiceOrder_Text => Get("ProPresenterSetup_ToggleServiceOrder_Text");
    /// <summary>
    /// This pair sits under the ProPresenter heading, while the other ProPresenterSetup properties
    /// appear under the Family heading further down. Placement inside a class does not affect
    /// lookup.
    /// </summary>
    public static string ProPresenterSetup_ToggleServiceOrder_ToolTip => Get("ProPresenterSetup_ToggleServiceOrder_ToolTip");

    // ===== Office: Worship + Sermon time column =====
    public static string Worship_ColumnTime => Get("Worship_ColumnTime");
    /// <summary>
    /// Worship_Time and Worship_TimeFormat are returned unchanged. This getter does not check that
    /// the text is usable as a format pattern.
    /// </summary>
    public static string Worship_Time => Get("Worship_Time");
    public static string Worship_TimeFormat => Get("Worship_TimeFormat");

    // ===== Office: Family, Person & Benevolence =====
    public static string FamilyInfo_QueueNote => Get("FamilyInfo_QueueNote");
    /// <summary>
    /// The FamilyInfo_ keys cover queue text, subject and body texts, summaries and statuses. Each
    /// one is an independent property with a matching key.
    /// </summary>
    public static string FamilyInfo_Unreadable => Get("FamilyInfo_Unreadable");
    public static string FamilyInfo_ApprovedSubject => Get("FamilyInfo_ApprovedSubject");
    /// <summary>
    /// The Approved and Declined subjects and bodies, plus the Adult and Linked body variants, are
    /// all separate keys. A wording change for one variant does not reach the others.
    /// </summary>
    public static string FamilyInfo_ApprovedBody => Get("FamilyInfo_ApprovedBody");
    public static string FamilyInfo_DeclinedSubject => Get("FamilyInfo_DeclinedSubject");
    public static string FamilyInfo_DeclinedBody => Get("FamilyInfo_DeclinedBody");
    public static string FamilyInfo_AddChildSummary => Get("FamilyInfo_AddChildSummary");
    public static string FamilyInfo_NotesSummary => Get("FamilyInfo_NotesSummary");
    public static string FamilyInfo_AddPickupSummary => Get("FamilyInfo_AddPickupSummary");
    public static string FamilyInfo_RemovePickupSummary => Get("FamilyInfo_RemovePickupSummary");
    public static string FamilyInfo_ApprovedAdultBody => Get("FamilyInfo_ApprovedAdultBody");
    public static string FamilyInfo_DeclinedAdultBody => Get("FamilyInfo_DeclinedAdultBody");
    public static string FamilyInfo_ApprovedLinkedBody => Get("FamilyInfo_ApprovedLinkedBody");
    public static string FamilyInfo_ClosedSubject => Get("FamilyInfo_ClosedSubject");
    public static string FamilyInfo_ClosedBody => Get("FamilyInfo_ClosedBody");
    public static string FamilyInfo_CloseConfirm => Get("FamilyInfo_CloseConfirm");
    /// <summary>
    /// The five FamilyInfo_Status properties, Pending through Rejected, are separate members with
    /// no shared base key.
    /// </summary>
    public static string FamilyInfo_StatusPending => Get("FamilyInfo_StatusPending");
    public static string FamilyInfo_StatusApproved => Get("FamilyInfo_StatusApproved");
    public static string FamilyInfo_StatusDeclined => Get("FamilyInfo_StatusDeclined");
    public static string FamilyInfo_StatusClosed => Get("FamilyInfo_StatusClosed");
    public static string FamilyInfo_StatusRejected => Get("FamilyInfo_StatusRejected");
    public static string FamilyInfo_ButtonCloseQuiet_Text => Get("FamilyInfo_ButtonCloseQuiet_Text");
    public static string FamilyInfo_ButtonCloseQuiet_ToolTip => Get("FamilyInfo_ButtonCloseQuiet_ToolTip");
    public static string FamilyInfo_CheckNoEmail_Text => Get("FamilyInfo_CheckNoEmail_Text");
    public static string FamilyInfo_CheckNoEmail_ToolTip => Get("FamilyInfo_CheckNoEmail_ToolTip");
    /// <summary>
    /// The FamilyPersonMatch_ properties use their own prefix even though they sit under the family
    /// heading. Lookup depends only on the literal key.
    /// </summary>
    public static string FamilyPersonMatch_Form_Text => Get("FamilyPersonMatch_Form_Text");
    public static string FamilyPersonMatch_LabelPageTitle_Text => Get("FamilyPersonMatch_LabelPageTitle_Text");
    public static string FamilyPersonMatch_PromptHousehold => Get("FamilyPersonMatch_PromptHousehold");
    public static string FamilyPersonMatch_PromptDirectory => Get("FamilyPersonMatch_PromptDirectory");
    public static string FamilyPersonMatch_PromptChoose => Get("FamilyPersonMatch_PromptChoose");
    public static string FamilyPersonMatch_PromptOthers => Get("FamilyPersonMatch_PromptOthers");
    public static string FamilyPersonMatch_ButtonUse_Text => Get("FamilyPersonMatch_ButtonUse_Text");
    public static string FamilyPersonMatch_ButtonUse_ToolTip => Get("FamilyPersonMatch_ButtonUse_ToolTip");
    public static string FamilyPersonMatch_ButtonAdd_Text => Get("FamilyPersonMatch_ButtonAdd_Text");
    /// <summary>
    /// These ProPresenterSetup_ members continue the group that began above. Because Strings is
    /// partial, a property with the same name anywhere else in the class, in this part or another,
    /// would stop the build.
    /// </summary>
    public static string ProPresenterSetup_LabelServiceOrderHint_Text => Get("ProPresenterSetup_LabelServiceOrderHint_Text");
    public static string ProPresenterSetup_ButtonStartServiceOrder_Text => Get("ProPresenterSetup_ButtonStartServiceOrder_Text");
    public static string ProPresenterSetup_ButtonStartServiceOrder_ToolTip => Get("ProPresenterSetup_ButtonStartServiceOrder_ToolTip");
    public static string ProPresenterSetup_ButtonStopServiceOrder_Text => Get("ProPresenterSetup_ButtonStopServiceOrder_Text");
    public static string ProPresenterSetup_ButtonStopServiceOrder_ToolTip => Get("ProPresenterSetup_ButtonStopServiceOrder_ToolTip");
    /// <summary>
    /// ServiceOrder_OtherSoftwareNote has its own prefix and does not share a key with any
    /// ProPresenterSetup_ or LiveStream_ property.
    /// </summary>
    public static string ServiceOrder_OtherSoftwareNote => Get("ServiceOrder_OtherSoftwareNote");
    /// <summary>
    /// The LiveStream_ pause and resume buttons each have a Text and a ToolTip key. The Unavailable
    /// tooltip is a fifth, separate key, not a variant of the pause tooltip.
    /// </summary>
    public static string LiveStream_ButtonPauseServiceOrder_Text => Get("LiveStream_ButtonPauseServiceOrder_Text");
    public static string LiveStream_ButtonPauseServiceOrder_ToolTip => Get("LiveStream_ButtonPauseServiceOrder_ToolTip");
    public static string LiveStream_ButtonResumeServiceOrder_Text => Get("LiveStream_ButtonResumeServiceOrder_Text");
    public static string LiveStream_ButtonResumeServiceOrder_ToolTip => Get("LiveStream_ButtonResumeServiceOrder_ToolTip");
    public static string LiveStream_ButtonPauseServiceOrderUnavailable_ToolTip => Get("LiveStream_ButtonPauseServiceOrderUnavailable_ToolTip");
    /// <summary>
    /// LiveStream_ServiceOrderHelp closes the class part. It works like the others: each read calls
    /// Get with a key equal to the property name.
    /// </summary>
    public static string LiveStream_ServiceOrderHelp => Get("LiveStream_ServiceOrderHelp");
}
