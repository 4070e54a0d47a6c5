/*
 * Windows Forms window that collects a sermon's title, speaker, date, scripture references and
 * thumbnail, notes and announcements files, then uploads them through JetEngineSermonUploader with
 * the active church's stored WordPress login. Instance() hands out one shared window and rebuilds
 * it after it has been disposed. Showing the window and changing the date both run
 * ReadForSermonDateAsync. That method labels the day's Mux asset when the active stream provider
 * uses the Mux archive, and it fills empty file boxes from the deck folders, fetching from the
 * mailbox first when needed. The upload click keeps its CancellationTokenSource in _upload, so the
 * Cancel button and closing the window can stop it. ProgressableStreamContent wraps HTTP content
 * so that the bytes sent can be reported while it is written.
 */
using System.Net;
using System.Net.Http;

namespace PrineZo;

/// <summary>
/// Saves the finished stream as a sermon on the church website (JetEngine over WordPress): the
/// service details, scripture, the Mux recording of the sermon's day and the notes, thumbnail and
/// announcements files, sent with the church's WordPress Application Password.
/// </summary>
public partial class FormSaveStreamToJetEngine : Form
{
    /// <summary>
    /// The shared window; Instance() replaces it once it has been disposed.
    /// </summary>
    private static FormSaveStreamToJetEngine? _instance;
    /// <summary>
    /// Non-null only while an upload runs, from its start until the click handler's finally block.
    /// The Cancel button and OnFormClosed both cancel through it.
    /// </summary>
    private CancellationTokenSource? _upload;

    /// <summary>True while the shared window exists and is not disposed.</summary>
    public static bool IsCreated => _instance != null && !_instance.IsDisposed;

    /// <summary>The shared window, made again when it was closed.</summary>
    public static FormSaveStreamToJetEngine Instance()
    {
        // A closed form is disposed, so IsCreated turns false and a fresh window is built here.
        if (!IsCreated)
        {
            _instance = new FormSaveStreamToJetEngine();
        }
        return _instance!;
    }

    private FormSaveStreamToJetEngine()
    {
        InitializeComponent();
        // The date starts on today, which ReadForSermonDateAsync then uses when the window is
        // shown.
        DateTimePickerSermonDate.Value = DateTime.Today;
        ButtonSermonNotesFileOpen.Click += (_, _) => PickFile(TextBoxSermonNotesFile, "PDF files (*.pdf)|*.pdf|All files (*.*)|*.*");
        ButtonThumbnailFileOpen.Click += (_, _) => PickFile(TextBoxThumbnailFile, "Images (*.png;*.jpg;*.jpeg)|*.png;*.jpg;*.jpeg|All files (*.*)|*.*");
        ButtonAnnouncementsFileOpen.Click += (_, _) => PickFile(TextBoxAnnouncementsFile, "PDF files (*.pdf)|*.pdf|All files (*.*)|*.*");
        ButtonUploadToWebsite.Click += ButtonUploadToWebsite_Click;
        // While an upload runs, Cancel stops it and leaves the window open; only when nothing is
        // uploading does it close the window.
        ButtonCancel.Click += (_, _) => { if (_upload != null) _upload.Cancel(); else Close(); };
        ButtonAddScriptureReference.Click += (_, _) => AddScripture(TextBoxScripture.Text);
        // With nothing selected, SelectedIndex is -1 and the click does nothing.
        ButtonDeleteBibleReference.Click += (_, _) => { if (ListBoxScripture.SelectedIndex >= 0) ListBoxScripture.Items.RemoveAt(ListBoxScripture.SelectedIndex); };
        // The chosen (or typed) reference becomes its whole chapter: "John 3:16" gives "John 3".
        ButtonIncludeWholeChapter.Click += (_, _) => AddScripture(((ListBoxScripture.SelectedItem as string) ?? TextBoxScripture.Text).Split(':')[0]);
        // The prompt is built from the current title and scripture, so those should be filled in
        // before generating.
        ButtonGenerateImage.Click += (_, _) => GenerateThumbnail();
        ButtonShowImages.Click += ButtonShowImages_Click;
        // Every date change re-reads that day's recording label and files.
        DateTimePickerSermonDate.ValueChanged += async (_, _) => await ReadForSermonDateAsync();
        Shown += async (_, _) =>
        {
            // A thumbnail is generated on opening only when SaveStreamThumbnail allows it for the
            // AI image setting and the title, and no thumbnail file is chosen yet. After that, the
            // date's files are read in either case.
            if (SaveStreamThumbnail.ShouldGenerateOnOpen(AiServices.ImagesEnabled(), TextBoxSermonTitle.Text) && TextBoxThumbnailFile.Text.Length == 0) GenerateThumbnail();
            await ReadForSermonDateAsync();
        };
    }

    private void AddScripture(string reference)
    {
        // Trimming first means "John 3 " and "John 3" count as the same entry, so only one is
        // added.
        reference = reference.Trim();
        if (reference.Length > 0 && !ListBoxScripture.Items.Contains(reference)) ListBoxScripture.Items.Add(reference);
        // The box is cleared even when the reference was blank or already listed.
        TextBoxScripture.Text = string.Empty;
    }

    /// <summary>The thumbnail made with the AI image window from the sermon's title and scripture.</summary>
    private void GenerateThumbnail()
    {
        string current = TextBoxThumbnailFile.Text.Trim();
        // The prompt is the title plus the joined scripture, trimmed so an empty title leaves no
        // leading space. The current thumbnail's bytes go along only when its file exists.
        AiImageSession? session = FormAiImage.ShowSermon(this, (TextBoxSermonTitle.Text.Trim() + " " + ScriptureText()).Trim(),
            File.Exists(current) ? File.ReadAllBytes(current) : null);
        // The box changes only when a picture was selected; closing the image window without a
        // choice keeps the old path.
        if (session?.Selected != null) TextBoxThumbnailFile.Text = session.ThumbnailForUpload(current);
    }

    /// <summary>Opens the thumbnail picture, or the folder the AI image window keeps its pictures in.</summary>
    private void ButtonShowImages_Click(object? sender, EventArgs e)
    {
        // Falls back to the AI image session's folder when the box does not name an existing file.
        string path = File.Exists(TextBoxThumbnailFile.Text.Trim()) ? TextBoxThumbnailFile.Text.Trim() : new AiImageSession("").Folder;
        try
        {
            // For a file, its own folder is ensured; for the fallback folder, the folder itself is
            // created so the shell has something to open.
            Directory.CreateDirectory(File.Exists(path) ? Path.GetDirectoryName(path)! : path);
            // Shell execute opens a file with its default program or a folder in the file browser.
            // The returned Process is disposed at once because nothing watches it.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true })?.Dispose();
        }
        catch (Exception ex)
        {
            // A failure is logged and shown in the status label instead of being thrown from the
            // click handler.
            SimpleFileLogger.LogWarning("Save Stream: " + path + " could not be opened.", ex);
            LabelStatus.Text = ex.Message;
        }
    }

    /// <summary>
    /// For the sermon's day: the Mux recording of that day, and the announcements and sermon-notes
    /// PDFs from their folders, fetched from the mailbox first when either is missing.
    /// </summary>
    private async Task ReadForSermonDateAsync()
    {
        DateTime day = DateTimePickerSermonDate.Value.Date;
        if (StreamProviders.UsesMuxArchive(StreamProviders.ActiveId()))
        {
            // Null means no public recording exists for that day, which the label reports.
            MuxHelper.AssetResponse? asset = await MuxHelper.MuxAssetEmbed.GetPublicAssetForDateAsync(day);
            // The window may be closed during the await, and its controls must not be touched
            // after that.
            if (IsDisposed) return;
            // Shows the asset's title, falls back to its Id, and shows an empty string when both
            // are missing.
            LabelMuxAsset.Text = asset == null ? Strings.Get("Headcount_ReasonNoRecording")
                : (asset.Title.Length > 0 ? asset.Title : asset.Id ?? string.Empty);
        }
        // A local function, so the same lookup can run again after a mailbox download. A folder
        // that is not set becomes "".
        WorshipDeckFiles Find() => WorshipDeckResolve.Load(day, LiveStreamDeckDownload.FolderFor(LiveStreamDeckArea.Announcements) ?? "",
            LiveStreamDeckDownload.FolderFor(LiveStreamDeckArea.PrayerRequests) ?? "", LiveStreamDeckDownload.FolderFor(LiveStreamDeckArea.Sermon) ?? "",
            LiveStreamDeckDownload.FolderFor(LiveStreamDeckArea.SermonNotes) ?? "", SlideLibraryLayout.DefaultMediaRoot());
        WorshipDeckFiles files = Find();
        var mailbox = FormsMailboxLogin.ForActiveChurch();
        // The mailbox is used only when NeedsMailbox asks for it, given which of the two PDFs were
        // found, and the login is ready.
        if (SaveStreamPdfFetch.NeedsMailbox(files.AnnouncePdf.Length > 0, files.Located.SermonPdf.Length > 0) && mailbox.IsReady)
        {
            // Progress text may arrive off the UI thread, so it is posted with BeginInvoke. The
            // download has a 60-second timeout and cannot be cancelled.
            LiveStreamDeckDownloadOutcome outcome = await LiveStreamDeckDownload.DownloadAsync(mailbox.Host, mailbox.Port, mailbox.Address, mailbox.Password,
                TimeSpan.FromSeconds(60), text => BeginInvoke(new Action(() => LabelStatus.Text = text)), CancellationToken.None);
            if (IsDisposed) return;
            // Completed clears the status. Any other outcome shows its detail with the mailbox
            // password removed.
            LabelStatus.Text = outcome.Kind == LiveStreamDeckDownloadKind.Completed ? string.Empty
                : FormsMailboxLogin.WithoutSecret(outcome.Detail, mailbox.Password);
            // The files are looked up again so that the downloaded PDFs are picked up.
            files = Find();
        }
        // Only empty boxes are filled, so a file the user chose survives later date changes.
        if (TextBoxAnnouncementsFile.Text.Trim().Length == 0) TextBoxAnnouncementsFile.Text = files.AnnouncePdf;
        if (TextBoxSermonNotesFile.Text.Trim().Length == 0) TextBoxSermonNotesFile.Text = files.Located.SermonPdf;
    }

    /// <summary>
    /// Listed references plus the unsaved text box, with blanks dropped. For example, items "John
    /// 3" and "Romans 8" and a box holding " Psalm 23 " give "John 3; Romans 8; Psalm 23".
    /// </summary>
    private string ScriptureText() => string.Join("; ", ListBoxScripture.Items.Cast<string>()
        .Concat(new[] { TextBoxScripture.Text.Trim() }).Where(reference => reference.Length > 0));

    /// <summary>Fills the fields with the fictional church's sample sermon for the screenshot pass.</summary>
    public void UseDemoCaptureDefaults()
    {
        TextBoxSermonTitle.Text = DemoCaptureMinistry.SermonTitle;
        TextBoxSpeakersFullName.Text = DemoCaptureMinistry.Pastor;
        DateTimePickerSermonDate.Value = DateTime.Today;
        TextBoxScripture.Text = "John 3:16";
        TextBoxSermonNotesFile.Text = string.Empty;
        TextBoxThumbnailFile.Text = string.Empty;
        TextBoxAnnouncementsFile.Text = string.Empty;
        LabelStatus.Text = string.Empty;
    }

    private void PickFile(TextBox target, string filter)
    {
        // CheckFileExists keeps the dialog from returning a path that does not exist.
        using var dialog = new OpenFileDialog { Filter = filter, CheckFileExists = true };
        if (dialog.ShowDialog(this) == DialogResult.OK)
        {
            target.Text = dialog.FileName;
        }
    }

    private async void ButtonUploadToWebsite_Click(object? sender, EventArgs e)
    {
        string title = TextBoxSermonTitle.Text.Trim();
        // The title is the only required field; the upload stops here without one.
        if (title.Length == 0)
        {
            LabelStatus.Text = Strings.Get("SaveStreamToJetEngine_TitleNeeded");
            TextBoxSermonTitle.Focus();
            return;
        }

        // The login is read before the controls are changed; the uploader receives its user name
        // and application password.
        ChurchWordPressCredentialStore.Login login = ChurchWordPressCredentialStore.ReadActive();
        ButtonUploadToWebsite.Enabled = false;
        ProgressBarUpload.Value = 0;
        LabelStatus.Text = Strings.SaveStreamToJetEngine_LabelStatus_Text;
        // The source is disposed when the handler ends, after finally has cleared _upload.
        using var upload = new CancellationTokenSource();
        _upload = upload;
        try
        {
            // The recording on Mux is embedded; other services have no archive to embed.
            string embed = StreamProviders.UsesMuxArchive(StreamProviders.ActiveId())
                ? await MuxHelper.MuxAssetEmbed.GetLatestAssetEmbedCodeByDateAsync(DateTimePickerSermonDate.Value.Date, upload.Token)
                : string.Empty;
            // Progress created on the UI thread posts each report back to it. Values are clamped
            // for the bar, so 120 shows as 100 and -5 shows as 0.
            var progress = new Progress<double>(percent =>
                ProgressBarUpload.Value = (int)Math.Max(0, Math.Min(100, percent)));
            using var uploader = new JetEngineSermonUploader(Properties.Settings.Default.MinistryWebsite ?? string.Empty,
                login.Username, login.AppPassword);
            // Blank file boxes are passed as null. The fourth text argument is always empty.
            int result = await uploader.UploadSermonAsync(title, DateTimePickerSermonDate.Value.Date,
                TextBoxSpeakersFullName.Text.Trim(), string.Empty, embed, ScriptureText(),
                NullIfBlank(TextBoxThumbnailFile.Text), NullIfBlank(TextBoxSermonNotesFile.Text),
                NullIfBlank(TextBoxAnnouncementsFile.Text), progress, upload.Token);
            // The uploader tells the user how the upload went.
            if (result < 0) ProgressBarUpload.Value = 0;
        }
        catch (OperationCanceledException)
        {
            // A cancelled upload only resets the bar; no error is shown.
            ProgressBarUpload.Value = 0;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Save stream to website failed.", ex);
            // Other failures are logged and then shown in the main window's prompt.
            PrineZoMain.Instance.PromptForResponse("Error", $"Upload failed: {ex.Message}", "OK", false, "", "", false, "", false);
        }
        finally
        {
            // Cleared so the Cancel button goes back to closing the window.
            _upload = null;
            // The window may have closed during the upload, so disposed controls are skipped.
            if (!IsDisposed) LabelStatus.Text = string.Empty;
            if (!IsDisposed) ButtonUploadToWebsite.Enabled = true;
        }
    }

    /// <summary>
    /// Trims the text, so "  a.pdf " becomes "a.pdf" and "   " becomes null.
    /// </summary>
    private static string? NullIfBlank(string text) => string.IsNullOrWhiteSpace(text) ? null : text.Trim();

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        // Closing the window stops an upload in progress; its handler then ends through the
        // OperationCanceledException path.
        _upload?.Cancel();
        base.OnFormClosed(e);
    }

    /// <summary>
    /// Sends another content in buffer-sized pieces and reports the bytes sent so far after
    /// each piece, so an upload can show its progress.
    /// </summary>
    public sealed class ProgressableStreamContent : HttpContent
    {
        private readonly HttpContent _content;
        private readonly int _bufferSize;
        private readonly Action<long> _progress;

        public ProgressableStreamContent(HttpContent content, int bufferSize, Action<long> progress)
        {
            _content = content ?? throw new ArgumentNullException(nameof(content));
            // A size of zero or less falls back to 4096 bytes.
            _bufferSize = bufferSize > 0 ? bufferSize : 4096;
            _progress = progress;
            // Headers such as Content-Type are copied. Content-Length is skipped because
            // TryComputeLength reports the length from the wrapped content instead.
            foreach (var header in content.Headers)
            {
                if (!string.Equals(header.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
                {
                    Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext? context)
        {
            using Stream source = await _content.ReadAsStreamAsync().ConfigureAwait(false);
            // One buffer is reused for every piece.
            var buffer = new byte[_bufferSize];
            long sent = 0;
            int read;
            while ((read = await source.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
            {
                await stream.WriteAsync(buffer, 0, read).ConfigureAwait(false);
                sent += read;
                // The count is cumulative. For example, 10,000 bytes read in full 4096-byte pieces
                // report 4096, 8192 and then 10,000.
                _progress?.Invoke(sent);
            }
        }

        protected override bool TryComputeLength(out long length)
        {
            long? known = _content.Headers.ContentLength;
            // When the wrapped content has no known length, this reports -1 and returns false.
            length = known ?? -1;
            return known.HasValue;
        }

        protected override void Dispose(bool disposing)
        {
            // The wrapped content is owned by this wrapper and disposed with it.
            if (disposing)
            {
                _content.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
