using System.Net;
using System.Net.Http;

namespace PrineZo;

/// <summary>
/// Saves the finished stream as a sermon on the church website (JetEngine over WordPress): the
/// service details, scripture, the latest Mux recording and the notes, thumbnail and
/// announcements files, sent with the church's WordPress Application Password.
/// </summary>
public partial class FormSaveStreamToJetEngine : Form
{
    private static FormSaveStreamToJetEngine? _instance;
    private CancellationTokenSource? _upload;

    /// <summary>True while the shared window exists and is not disposed.</summary>
    public static bool IsCreated => _instance != null && !_instance.IsDisposed;

    /// <summary>The shared window, made again when it was closed.</summary>
    public static FormSaveStreamToJetEngine Instance()
    {
        if (!IsCreated)
        {
            _instance = new FormSaveStreamToJetEngine();
        }
        return _instance!;
    }

    private FormSaveStreamToJetEngine()
    {
        InitializeComponent();
        DateTimePickerSermonDate.Value = DateTime.Today;
        ButtonSermonNotesFileOpen.Click += (_, _) => PickFile(TextBoxSermonNotesFile, "PDF files (*.pdf)|*.pdf|All files (*.*)|*.*");
        ButtonThumbnailFileOpen.Click += (_, _) => PickFile(TextBoxThumbnailFile, "Images (*.png;*.jpg;*.jpeg)|*.png;*.jpg;*.jpeg|All files (*.*)|*.*");
        ButtonAnnouncementsFileOpen.Click += (_, _) => PickFile(TextBoxAnnouncementsFile, "PDF files (*.pdf)|*.pdf|All files (*.*)|*.*");
        ButtonUploadToWebsite.Click += ButtonUploadToWebsite_Click;
        ButtonCancel.Click += (_, _) => { if (_upload != null) _upload.Cancel(); else Close(); };
    }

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
        using var dialog = new OpenFileDialog { Filter = filter, CheckFileExists = true };
        if (dialog.ShowDialog(this) == DialogResult.OK)
        {
            target.Text = dialog.FileName;
        }
    }

    private async void ButtonUploadToWebsite_Click(object? sender, EventArgs e)
    {
        string title = TextBoxSermonTitle.Text.Trim();
        if (title.Length == 0)
        {
            LabelStatus.Text = Strings.SaveStreamToJetEngine_LabelSermonTitle_Text;
            TextBoxSermonTitle.Focus();
            return;
        }

        ChurchWordPressCredentialStore.Login login = ChurchWordPressCredentialStore.ReadActive();
        ButtonUploadToWebsite.Enabled = false;
        ProgressBarUpload.Value = 0;
        LabelStatus.Text = Strings.SaveStreamToJetEngine_LabelStatus_Text;
        using var upload = new CancellationTokenSource();
        _upload = upload;
        try
        {
            // The recording on Mux is embedded; other services have no archive to embed.
            string embed = StreamProviders.UsesMuxArchive(StreamProviders.ActiveId())
                ? await MuxHelper.MuxAssetEmbed.GetLatestAssetEmbedCodeAsync(upload.Token)
                : string.Empty;
            var progress = new Progress<double>(percent =>
                ProgressBarUpload.Value = (int)Math.Max(0, Math.Min(100, percent)));
            using var uploader = new JetEngineSermonUploader(Properties.Settings.Default.MinistryWebsite ?? string.Empty,
                login.Username, login.AppPassword);
            int result = await uploader.UploadSermonAsync(title, DateTimePickerSermonDate.Value.Date,
                TextBoxSpeakersFullName.Text.Trim(), string.Empty, embed, TextBoxScripture.Text.Trim(),
                NullIfBlank(TextBoxThumbnailFile.Text), NullIfBlank(TextBoxSermonNotesFile.Text),
                NullIfBlank(TextBoxAnnouncementsFile.Text), progress, upload.Token);
            // The uploader tells the user how the upload went.
            if (result < 0) ProgressBarUpload.Value = 0;
        }
        catch (OperationCanceledException)
        {
            ProgressBarUpload.Value = 0;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Save stream to website failed.", ex);
            PrineZoMain.Instance.PromptForResponse("Error", $"Upload failed: {ex.Message}", "OK", false, "", "", false, "", false);
        }
        finally
        {
            _upload = null;
            if (!IsDisposed) LabelStatus.Text = string.Empty;
            if (!IsDisposed) ButtonUploadToWebsite.Enabled = true;
        }
    }

    private static string? NullIfBlank(string text) => string.IsNullOrWhiteSpace(text) ? null : text.Trim();

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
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
            _bufferSize = bufferSize > 0 ? bufferSize : 4096;
            _progress = progress;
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
            var buffer = new byte[_bufferSize];
            long sent = 0;
            int read;
            while ((read = await source.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
            {
                await stream.WriteAsync(buffer, 0, read).ConfigureAwait(false);
                sent += read;
                _progress?.Invoke(sent);
            }
        }

        protected override bool TryComputeLength(out long length)
        {
            long? known = _content.Headers.ContentLength;
            length = known ?? -1;
            return known.HasValue;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _content.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
