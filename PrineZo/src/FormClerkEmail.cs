/*
 * Lets the user edit the recipients, copy list, subject and body for a stored document, pick which
 * documents go into one outgoing message, and send it. Prepare fills the fields and the checklist,
 * and must run before the form is used. Ticking or unticking an entry refreshes the size warning
 * and the file count. ButtonSend_Click checks the input, then size, then permission, awaits the
 * send, records it under the document id and closes with OK. _mailFiles and the checklist items
 * share the same index order, which SelectedFiles relies on; _sending blocks both resending and
 * closing.
 */
using PrineZo.Security;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace PrineZo
{
public class FormClerkEmail : Form
{
    // Set once after a successful send: how the email went out. Empty
    // if it was not sent.
    public string OutcomeText { get; private set; } = string.Empty;

    // The stored document being sent; its send is recorded against its
    // document id once the message has gone.
    private ClerkDocumentFile _file = new ClerkDocumentFile();

    // Documents offered for the single message: the mail file first,
    // then the others passed in that have bytes.
    private readonly List<ClerkDocumentFile> _mailFiles = new List<ClerkDocumentFile>();

    // Set while the checklist is filled in Prepare, so ItemCheck is
    // ignored during the fill.
    private bool _fillingMail;

    // One in-flight send at a time; the form cannot close meanwhile.
    private bool _sending;

    // Set by OpenForScreenCheck: the page is drawn with made-up values
    // and Send has nowhere to go.
    private bool _sample;

    // An optional fixed notice about the files, shown in the warning
    // area.
    private string _notice = string.Empty;

    private IContainer components;
    private ToolTip ToolTipEmail;
    private RockHeaderBar RockHeaderBar;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private Label LabelIntro;
    private Label LabelTo;
    private TextBox TextTo;
    private Label LabelCc;
    private TextBox TextCc;
    private Label LabelSubject;
    private TextBox TextSubject;
    private Label LabelBody;
    private TextBox TextBody;
    private Label LabelFile;
    private CheckedListBox ListMailFiles;
    private Label LabelWarning;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonSend;
    private RockPillButton ButtonCancel;

    /// <summary>
    /// Wiring runs after InitializeComponent because it needs the controls to exist. The
    /// FormClosing handler is what lets an in-flight send hold the form open.
    /// </summary>
    public FormClerkEmail()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        ButtonSend.SetChromeFace(Color.FromArgb(22, 163, 74));
        ButtonSend.ForeColor = Color.White;
        FormClosing += FormClerkEmail_FormClosing;
    }

    // @file is the stored document being sent; to, copy, subject and
    // body fill the editable fields. notice is an optional fixed line
    // shown in the warning area; more lists further documents that may
    // travel in the same message. Every entry starts checked, @file first.
    public void Prepare(ClerkDocumentFile file, string to, string copy,
                        string subject, string body, string notice = null,
                        IReadOnlyList<ClerkDocumentFile> more = null)
    {
        // A null file becomes an empty one, so later reads of its FileName, Data and DocumentId
        // have an object to read from.
        _file = file ?? new ClerkDocumentFile();
        _notice = notice ?? string.Empty;
        TextTo.Text = to ?? string.Empty;
        TextCc.Text = copy ?? string.Empty;
        TextSubject.Text = subject ?? string.Empty;
        TextBody.Text = body ?? string.Empty;
        // Clearing first means a repeated Prepare call replaces the list instead of adding to it.
        // The main file always takes index 0, even with no bytes, while extra documents without
        // bytes are skipped.
        _mailFiles.Clear();
        _mailFiles.Add(_file);
        if (more != null)
        {
            foreach (ClerkDocumentFile candidate in more)
            {
                if (candidate.Data == null || candidate.Data.Length == 0)
                    continue;
                _mailFiles.Add(candidate);
            }
        }
        _fillingMail = true;
        // The finally clears the flag even if filling the list throws, so later clicks are not
        // ignored.
        try
        {
            ListMailFiles.Items.Clear();
            // Items are added in _mailFiles order, so checklist index i always stands for
            // _mailFiles[i].
            foreach (ClerkDocumentFile item in _mailFiles)
                ListMailFiles.Items.Add(MailLine(item), true);
        }
        finally
        {
            _fillingMail = false;
        }
        string safe = RestrictedDocumentRules.SafeFileName(_file.FileName);
        // When the cleaned-up name is empty, "document" is shown instead.
        if (safe.Length == 0)
            safe = "document";
        // With one entry the line shows that file's size. With several it shows the count and the
        // bytes of the checked entries, which is all of them here. Example: 1000, 2048 and 500
        // bytes give 3548 bytes, shown as "3.5 KB".
        string fileText = _mailFiles.Count <= 1
            ? Fill("ClerkEmail_FileLine", safe, SizeText(_file.Data == null ? 0 : _file.Data.Length))
            : Fill("ClerkEmail_FileCount",
                _mailFiles.Count.ToString(CultureInfo.InvariantCulture),
                SizeText(SelectedBytes()));
        LabelFile.Text = fileText;
        ToolTipEmail.SetToolTip(LabelFile, fileText);
        // This adds the notice and any large-size note to the warning area, replacing whatever it
        // showed before.
        RefreshMailWarning();
    }

    // Draws this page with made-up values and a made-up document's
    // bytes, without showing it or sending anything. For the screen
    // check only; Send refuses to do anything on a sample.
    public static FormClerkEmail OpenForScreenCheck()
    {
        FormClerkEmail form = new FormClerkEmail();
        form._sample = true;
        form.Prepare(new ClerkDocumentFile
        {
            DocumentId = 1,
            Title = "Board minutes",
            FileName = "minutes.pdf",
            MimeType = "application/pdf",
            Data = new byte[] { 1, 2, 3, 4 }
        }, "clerk@example.com", string.Empty, "Board minutes",
           Fill("ClerkEmail_DefaultBody", "Board minutes", "11/16/2026"));
        // The form is returned without being shown, so the caller decides whether to show or
        // dispose it.
        return form;
    }

    /// <summary>
    /// Checks run in order: addresses, subject, selection, size and permission. Each failure shows
    /// a warning and returns, leaving the form open for correction.
    /// </summary>
    private async void ButtonSend_Click(object sender, EventArgs e)
    {
        if (_sample)
            return;
        if (_sending)
            return;
        List<string> to;
        string bad;
        // On failure, bad holds the entry that would not parse, and the warning names it.
        if (!ClerkDocumentCatalog.TryParseMailList(TextTo.Text, out to, out bad))
        {
            ShowWarning(Fill("ClerkEmail_BadAddress", bad));
            return;
        }
        List<string> copy;
        if (!ClerkDocumentCatalog.TryParseMailList(TextCc.Text, out copy, out bad))
        {
            ShowWarning(Fill("ClerkEmail_BadAddress", bad));
            return;
        }
        // Copies already on To are dropped before the empty check, so only To must end up with at
        // least one address.
        ClerkDocumentCatalog.DropCopiesAlreadyOnTo(to, copy);
        if (to.Count == 0)
        {
            ShowWarning(Strings.Get("ClerkEmail_NeedAddress"));
            return;
        }
        // The trimmed subject is what gets sent and recorded; a whitespace-only subject is
        // refused.
        string subject = TextSubject.Text.Trim();
        if (subject.Length == 0)
        {
            ShowWarning(Strings.Get("ClerkEmail_NeedSubject"));
            return;
        }
        // The first checked document is the mail's own attachment; the
        // rest (if any) travel in the same message.
        List<ClerkDocumentFile> files = SelectedFiles();
        if (files.Count == 0)
        {
            ShowWarning(Strings.Get("ClerkAttach_NeedMailFile"));
            return;
        }
        // The sum is a long so that many large attachments cannot overflow it.
        long total = 0;
        foreach (ClerkDocumentFile item in files)
            total += item.Data == null ? 0 : item.Data.Length;
        // A non-empty size note means the message is large. The send goes ahead only on Yes; No or
        // closing the box returns without a warning.
        string sizeNote = MinistryOutboundMail.SizeWarning(total);
        if (sizeNote.Length > 0)
        {
            DialogResult ask = OwnedDialog.ShowMessage(this,
                Fill("ClerkEmail_LargeAsk", SizeText(total)),
                Strings.Get("ClerkEmail_ConfirmTitle"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (ask != DialogResult.Yes)
                return;
        }
        // Permission is checked last, after any size question, right before sending.
        if (!MaySendNow())
        {
            ShowWarning(Strings.Get("ClerkEmail_SendDenied"));
            return;
        }

        // These are set before the await: the flag blocks a second click and makes FormClosing
        // cancel any close.
        _sending = true;
        ButtonSend.Enabled = false;
        ButtonCancel.Enabled = false;
        ShowWarning(Strings.Get("ClerkEmail_Sending"));
        try
        {
            // The first checked entry goes as the main attachment. The others are passed as a
            // list, or as null when there are none.
            ClerkDocumentFile first = files[0];
            List<ClerkDocumentFile> rest = new List<ClerkDocumentFile>();
            for (int i = 1; i < files.Count; i++)
                rest.Add(files[i]);
            MinistryOutboundMail.SendOutcome outcome = await MinistryOutboundMail.SendClerkDocumentAsync(
                subject,
                TextBody.Text,
                to,
                copy,
                first.FileName,
                first.Data,
                first.MimeType,
                rest.Count == 0 ? null : rest);
            // The form can be disposed while the send is awaited. Returning here avoids touching
            // its controls, and the finally skips re-enabling them.
            if (IsDisposed)
                return;
            // The send counts as failed only when it was neither accepted nor queued. The
            // service's own text is shown when it has one.
            if (!outcome.Accepted && !outcome.Queued)
            {
                ShowWarning(outcome.UserText.Length == 0
                    ? Strings.Get("ClerkEmail_SendFailed")
                    : outcome.UserText);
                return;
            }

            string addressList = string.Join(", ", to);
            string copyList = string.Join(", ", copy);
            // A queued send is recorded with an empty message id.
            string sentMessageId = (outcome.MessageId ?? string.Empty).Trim();
            string historyError;
            // The history row uses _file's DocumentId, whichever entries were checked. Addresses
            // are joined with ", ".
            bool historySaved = ClerkDocumentsDatabase.Instance.RecordSend(
                _file.DocumentId, addressList, copyList, subject,
                outcome.Queued ? string.Empty : sentMessageId, out historyError);
            // A failed history write takes precedence over the queued or sent wording, so the
            // caller sees that logging did not happen.
            if (!historySaved)
                OutcomeText = Strings.Get("ClerkEmail_LogFailed");
            else if (outcome.Queued)
                OutcomeText = Strings.Get("ClerkEmail_Queued");
            else if (sentMessageId.Length == 0)
                OutcomeText = Strings.Get("ClerkEmail_SentPlain");
            else
                OutcomeText = Fill("ClerkEmail_Sent", sentMessageId);
            // The flag is cleared before Close; otherwise FormClosing would cancel this close.
            // With the flag false, the finally leaves the buttons alone.
            _sending = false;
            DialogResult = DialogResult.OK;
            Close();
        }
        catch (Exception ex)
        {
            // After an exception the form stays open, and the finally re-enables both buttons for
            // another try.
            SimpleFileLogger.LogError("Church Clerk email was not sent.", ex);
            if (!IsDisposed)
                ShowWarning(Strings.Get("ClerkEmail_SendFailed"));
        }
        finally
        {
            // The flag is true here only when the send did not finish with Close, for example
            // after a failure or an exception.
            if (_sending)
            {
                _sending = false;
                if (!IsDisposed)
                {
                    ButtonSend.Enabled = true;
                    ButtonCancel.Enabled = true;
                }
            }
        }
    }

    private static bool MaySendNow()
    {
        // With no current user, the admin and developer flags count as false; the screen-access
        // grant is still checked.
        CurrentUser user = UserContext.Current;
        return ClerkDocumentsAccess.MaySend(
            user?.IsAdmin ?? false,
            DeveloperRoleRules.CanSeeDeveloperScreen(user?.IsDeveloper ?? false),
            ScreenAccessRuntime.Has("ClerkDocuments", ScreenAccessLevel.Send));
    }

    private void FormClerkEmail_FormClosing(object sender, FormClosingEventArgs e)
    {
        // This also stops Escape, the Cancel button and the title-bar close while a send is in
        // flight.
        if (_sending)
            e.Cancel = true;
    }

    private void ButtonCancel_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void ListMailFiles_ItemCheck(object sender, ItemCheckEventArgs e)
    {
        if (_fillingMail)
            return;
        // ItemCheck fires before the check state changes. BeginInvoke defers the refresh until the
        // new state can be read.
        BeginInvoke(new Action(RefreshMailWarning));
    }

    private void ShowWarning(string text)
    {
        LabelWarning.Text = text ?? string.Empty;
        // An empty text hides the coloured label entirely.
        LabelWarning.Visible = LabelWarning.Text.Length > 0;
    }

    /// <summary>
    /// The notice and the size note go on separate lines. Any earlier validation message is
    /// replaced. The file line is rewritten only when there is more than one entry.
    /// </summary>
    private void RefreshMailWarning()
    {
        long total = SelectedBytes();
        string sizeNote = MinistryOutboundMail.SizeWarning(total);
        List<string> lines = new List<string>();
        if (!string.IsNullOrWhiteSpace(_notice))
            lines.Add(_notice.Trim());
        if (sizeNote.Length > 0)
            lines.Add(Fill("ClerkEmail_LargeNote", SizeText(total)));
        ShowWarning(string.Join(Environment.NewLine, lines));
        if (_mailFiles.Count > 1)
        {
            string text = Fill("ClerkEmail_FileCount",
                SelectedFiles().Count.ToString(CultureInfo.InvariantCulture),
                SizeText(total));
            LabelFile.Text = text;
            ToolTipEmail.SetToolTip(LabelFile, text);
        }
    }

    private List<ClerkDocumentFile> SelectedFiles()
    {
        List<ClerkDocumentFile> selected = new List<ClerkDocumentFile>();
        // Taking the smaller of the two counts keeps both indexes in range if the lists ever
        // differ in length.
        int count = Math.Min(ListMailFiles.Items.Count, _mailFiles.Count);
        for (int i = 0; i < count; i++)
        {
            if (ListMailFiles.GetItemChecked(i))
                selected.Add(_mailFiles[i]);
        }
        return selected;
    }

    private long SelectedBytes()
    {
        long total = 0;
        foreach (ClerkDocumentFile item in SelectedFiles())
            total += item.Data == null ? 0 : item.Data.Length;
        return total;
    }

    private static string MailLine(ClerkDocumentFile file)
    {
        string safe = RestrictedDocumentRules.SafeFileName(file.FileName);
        if (safe.Length == 0)
            safe = "document";
        // Three spaces separate the name from its size in each checklist line.
        return safe + "   " + SizeText(file.Data == null ? 0 : file.Data.Length);
    }

    /// <summary>
    /// Invariant culture keeps "." as the decimal mark. Examples: 1023 gives "1023 B", 1536 gives
    /// "1.5 KB", 1048576 gives "1.0 MB".
    /// </summary>
    private static string SizeText(long bytes)
    {
        if (bytes >= 1048576)
            return (bytes / 1048576.0).ToString("0.0", CultureInfo.InvariantCulture) + " MB";
        if (bytes >= 1024)
            return (bytes / 1024.0).ToString("0.0", CultureInfo.InvariantCulture) + " KB";
        return bytes.ToString(CultureInfo.InvariantCulture) + " B";
    }

    // Replaces every {n} marker in a string (from Strings.cs) with
    // the matching argument, in order.
    private static string Fill(string key, params string[] parts)
    {
        string text = Strings.Get(key);
        // For example, Fill(key, "a", "b") puts "a" for {0} and "b" for {1}. A {2} in the text
        // stays as it is, and a null argument becomes empty.
        for (int i = 0; i < parts.Length; i++)
            text = text.Replace("{" + i.ToString() + "}", parts[i] ?? string.Empty);
        return text;
    }

    protected override void Dispose(bool disposing)
    {
        // components owns the tooltip, so disposing it releases ToolTipEmail.
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Besides layout, this hooks up ItemCheck and both button Click handlers. The checklist and
    /// the warning label sit side by side at the same top.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        ToolTipEmail = new ToolTip(components);
        RockHeaderBar = new RockHeaderBar();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        LabelIntro = new Label();
        LabelTo = new Label();
        TextTo = new TextBox();
        LabelCc = new Label();
        TextCc = new TextBox();
        LabelSubject = new Label();
        TextSubject = new TextBox();
        LabelBody = new Label();
        TextBody = new TextBox();
        LabelFile = new Label();
        ListMailFiles = new CheckedListBox();
        LabelWarning = new Label();
        RockBottomBar = new RockBottomBar();
        ButtonSend = new RockPillButton();
        ButtonCancel = new RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        RockBottomBar.SuspendLayout();
        SuspendLayout();
        //
        // RockHeaderBar
        //
        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.ForeColor = RockTheme.HeaderText;
        RockHeaderBar.Location = new Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(960, 64);
        RockHeaderBar.TabIndex = 0;
        //
        // LabelPageTitle
        //
        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(16, 12);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(928, 40);
        LabelPageTitle.TabIndex = 0;
        LabelPageTitle.Text = Strings.ClerkEmail_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleLeft;
        //
        // PanelBody
        //
        PanelBody.AutoScroll = false;
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(LabelIntro);
        PanelBody.Controls.Add(LabelTo);
        PanelBody.Controls.Add(TextTo);
        PanelBody.Controls.Add(LabelCc);
        PanelBody.Controls.Add(TextCc);
        PanelBody.Controls.Add(LabelSubject);
        PanelBody.Controls.Add(TextSubject);
        PanelBody.Controls.Add(LabelBody);
        PanelBody.Controls.Add(TextBody);
        PanelBody.Controls.Add(LabelFile);
        PanelBody.Controls.Add(ListMailFiles);
        PanelBody.Controls.Add(LabelWarning);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(960, 554);
        PanelBody.TabIndex = 1;
        //
        // LabelIntro
        //
        LabelIntro.Font = new Font("Segoe UI", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelIntro.ForeColor = RockTheme.Label;
        LabelIntro.Location = new Point(16, 8);
        LabelIntro.Name = "LabelIntro";
        LabelIntro.Size = new Size(928, 64);
        LabelIntro.TabIndex = 0;
        LabelIntro.Text = Strings.ClerkEmail_LabelIntro_Text;
        //
        // LabelTo
        //
        LabelTo.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelTo.ForeColor = RockTheme.Label;
        LabelTo.Location = new Point(16, 76);
        LabelTo.Name = "LabelTo";
        LabelTo.Size = new Size(928, 22);
        LabelTo.TabIndex = 1;
        LabelTo.Text = Strings.ClerkEmail_LabelTo_Text;
        //
        // TextTo
        //
        TextTo.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextTo.ForeColor = RockTheme.Label;
        TextTo.Location = new Point(16, 100);
        TextTo.Multiline = true;
        TextTo.Name = "TextTo";
        TextTo.ScrollBars = ScrollBars.Vertical;
        TextTo.Size = new Size(928, 56);
        TextTo.TabIndex = 2;
        ToolTipEmail.SetToolTip(TextTo, Strings.ClerkEmail_TextTo_ToolTip);
        TextTo.WordWrap = true;
        //
        // LabelCc
        //
        LabelCc.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelCc.ForeColor = RockTheme.Label;
        LabelCc.Location = new Point(16, 164);
        LabelCc.Name = "LabelCc";
        LabelCc.Size = new Size(928, 22);
        LabelCc.TabIndex = 3;
        LabelCc.Text = Strings.ClerkEmail_LabelCc_Text;
        //
        // TextCc
        //
        TextCc.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextCc.ForeColor = RockTheme.Label;
        TextCc.Location = new Point(16, 186);
        TextCc.Multiline = true;
        TextCc.Name = "TextCc";
        TextCc.ScrollBars = ScrollBars.Vertical;
        TextCc.Size = new Size(928, 40);
        TextCc.TabIndex = 4;
        ToolTipEmail.SetToolTip(TextCc, Strings.ClerkEmail_TextCc_ToolTip);
        TextCc.WordWrap = true;
        //
        // LabelSubject
        //
        LabelSubject.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelSubject.ForeColor = RockTheme.Label;
        LabelSubject.Location = new Point(16, 234);
        LabelSubject.Name = "LabelSubject";
        LabelSubject.Size = new Size(928, 22);
        LabelSubject.TabIndex = 5;
        LabelSubject.Text = Strings.ClerkEmail_LabelSubject_Text;
        //
        // TextSubject
        //
        TextSubject.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextSubject.ForeColor = RockTheme.Label;
        TextSubject.Location = new Point(16, 258);
        TextSubject.MaxLength = 255;
        TextSubject.Name = "TextSubject";
        TextSubject.Size = new Size(928, 29);
        TextSubject.TabIndex = 6;
        ToolTipEmail.SetToolTip(TextSubject, Strings.ClerkEmail_TextSubject_ToolTip);
        //
        // LabelBody
        //
        LabelBody.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelBody.ForeColor = RockTheme.Label;
        LabelBody.Location = new Point(16, 291);
        LabelBody.Name = "LabelBody";
        LabelBody.Size = new Size(928, 22);
        LabelBody.TabIndex = 7;
        LabelBody.Text = Strings.ClerkEmail_LabelBody_Text;
        //
        // TextBody
        //
        TextBody.AcceptsReturn = true;
        TextBody.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        TextBody.ForeColor = RockTheme.Label;
        TextBody.Location = new Point(16, 319);
        TextBody.Multiline = true;
        TextBody.Name = "TextBody";
        TextBody.ScrollBars = ScrollBars.Vertical;
        TextBody.Size = new Size(928, 52);
        TextBody.TabIndex = 8;
        ToolTipEmail.SetToolTip(TextBody, Strings.ClerkEmail_TextBody_ToolTip);
        TextBody.WordWrap = true;
        //
        // LabelFile
        //
        LabelFile.AutoEllipsis = true;
        LabelFile.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelFile.ForeColor = RockTheme.Label;
        LabelFile.Location = new Point(16, 379);
        LabelFile.Name = "LabelFile";
        LabelFile.Size = new Size(928, 28);
        LabelFile.TabIndex = 9;
        LabelFile.Text = Strings.ClerkEmail_FileLine;
        //
        // ListMailFiles
        //
        ListMailFiles.CheckOnClick = true;
        ListMailFiles.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ListMailFiles.ForeColor = RockTheme.Label;
        ListMailFiles.HorizontalScrollbar = true;
        ListMailFiles.IntegralHeight = false;
        ListMailFiles.Location = new Point(16, 416);
        ListMailFiles.Name = "ListMailFiles";
        ListMailFiles.Size = new Size(450, 130);
        ListMailFiles.TabIndex = 11;
        ToolTipEmail.SetToolTip(ListMailFiles, Strings.ClerkEmail_ListFiles_ToolTip);
        ListMailFiles.ItemCheck += ListMailFiles_ItemCheck;
        //
        // LabelWarning
        //
        LabelWarning.BackColor = Color.FromArgb(245, 197, 24);
        LabelWarning.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelWarning.ForeColor = Color.Black;
        LabelWarning.Location = new Point(478, 416);
        LabelWarning.Name = "LabelWarning";
        LabelWarning.Size = new Size(466, 130);
        LabelWarning.Visible = false;
        LabelWarning.TabIndex = 10;
        //
        // RockBottomBar
        //
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonSend);
        RockBottomBar.Controls.Add(ButtonCancel);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.Location = new Point(0, 618);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(960, 72);
        RockBottomBar.TabIndex = 2;
        //
        // ButtonSend
        //
        ButtonSend.BackColor = Color.FromArgb(22, 163, 74);
        ButtonSend.CenterText = true;
        ButtonSend.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonSend.ForeColor = Color.White;
        ButtonSend.Location = new Point(16, 12);
        ButtonSend.Name = "ButtonSend";
        ButtonSend.Size = new Size(200, 48);
        ButtonSend.TabIndex = 9;
        ButtonSend.Text = Strings.ClerkEmail_ButtonSend_Text;
        ToolTipEmail.SetToolTip(ButtonSend, Strings.ClerkEmail_ButtonSend_ToolTip);
        ButtonSend.Click += ButtonSend_Click;
        //
        // ButtonCancel
        //
        ButtonCancel.CenterText = true;
        ButtonCancel.DialogResult = DialogResult.Cancel;
        ButtonCancel.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonCancel.ForeColor = Color.White;
        ButtonCancel.IsPrimary = true;
        ButtonCancel.Location = new Point(744, 12);
        ButtonCancel.Name = "ButtonCancel";
        ButtonCancel.Size = new Size(200, 48);
        ButtonCancel.TabIndex = 10;
        ButtonCancel.Text = Strings.ClerkEmail_ButtonCancel_Text;
        ToolTipEmail.SetToolTip(ButtonCancel, Strings.ClerkEmail_ButtonCancel_ToolTip);
        ButtonCancel.Click += ButtonCancel_Click;
        //
        // FormClerkEmail
        //
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        AutoScroll = false;
        BackColor = RockTheme.Page;
        CancelButton = ButtonCancel;
        ClientSize = new Size(960, 690);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormClerkEmail";
        StartPosition = FormStartPosition.CenterScreen;
        Text = Strings.ClerkDocuments_Form_Text;
        RockHeaderBar.ResumeLayout(false);
        RockHeaderBar.PerformLayout();
        PanelBody.ResumeLayout(false);
        PanelBody.PerformLayout();
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }

}
}
