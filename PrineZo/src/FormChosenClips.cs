/*
 * Hosts a WebView2 browser in a reusable window where the user browses a remote clip library,
 * saves chosen clips into the inbox folder and hands each finished file to a caller-supplied
 * callback. Open creates or revives one shared instance, and Begin stores the callbacks, shows the
 * window and starts or renavigates the browser. Page changes go through NotePage into
 * ConsiderClipAsync, which waits for the clip controls, asks the user, stages a title and page,
 * then navigates to the download link. OnDownloadStarting consumes that staged state, picks a
 * destination and tracks the operation until Deliver releases its keys and reports the result. A
 * user close hides the reusable window instead of disposing it and is refused while downloads are
 * pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// A small browser for the Chosen clips library. The window is shared and
    /// reopens where it was left.
    /// </summary>
    public sealed class FormChosenClips : Form
    {
        /// <summary>
        /// The one reusable instance; Open replaces it only when it is null or disposed, and the
        /// static Note and FinishSaved act on it and do nothing when it is missing or disposed.
        /// </summary>
        private static FormChosenClips _shared;

        /// <summary>
        /// Callbacks for the current session; ReportClosed clears both before calling the close
        /// callback, so each session reports a close at most once.
        /// </summary>
        private Action<ChosenClipFile> _onFile;
        private Action _onClosed;
        /// <summary>
        /// True once any download in this session delivered a good file; Begin resets it, and while
        /// it is set ReportClosed stays silent.
        /// </summary>
        private bool _accepted;
        /// <summary>
        /// Number of downloads started but not yet delivered: raised in OnDownloadStarting, lowered
        /// in Deliver and never taken below zero; while above zero the user cannot close the window
        /// and BeginFinish will not hide it.
        /// </summary>
        private int _pending;
        /// <summary>
        /// Set once the browser core exists and its event handlers are attached; the next flag
        /// guards re-entry while the async start in StartBrowser is still awaiting.
        /// </summary>
        private bool _browserReady;
        private bool _browserStarting;
        /// <summary>
        /// False only for windows made by OpenForScreenCheck, which close for real instead of
        /// hiding.
        /// </summary>
        private readonly bool _reuse;
        /// <summary>
        /// Keys of downloads in progress (file-name key, address key and the asked clip page),
        /// compared case-insensitively; a match refuses a repeated download and skips asking again
        /// on that clip page.
        /// </summary>
        private readonly HashSet<string> _active = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Destination paths already given to running downloads; the set is passed to
        /// ChosenClip.Destination when a new path is chosen, and Deliver removes each entry.
        /// </summary>
        private readonly HashSet<string> _reserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Running operations, kept so the Cancel button can cancel every one of them.
        /// </summary>
        private readonly List<CoreWebView2DownloadOperation> _running =
            new List<CoreWebView2DownloadOperation>();
        /// <summary>
        /// Set only while the code hides the window itself; OnFormClosing skips both its busy check
        /// and its hide-instead-of-close handling while it is set.
        /// </summary>
        private bool _quiet;
        /// <summary>
        /// Set when a new-window request was loaded into this view; once the last pending download
        /// ends, Deliver returns to the library start page and clears it.
        /// </summary>
        private bool _followDownload;
        /// <summary>
        /// Clip page the user was asked about, the title read there, and the page that title
        /// belongs to; NotePage clears all three whenever the page changes.
        /// </summary>
        private string _askedClip = string.Empty;
        private string _clipTitle = string.Empty;
        private string _titlePage = string.Empty;
        /// <summary>
        /// Page and title staged after the user answers Yes; the next OnDownloadStarting takes and
        /// clears both, so they apply to one download only.
        /// </summary>
        private string _downloadAsked = string.Empty;
        private string _downloadTitle = string.Empty;
        /// <summary>
        /// Last page address seen; the generation counter rises on each page change, and async work
        /// compares its captured generation with it to notice that the page has moved on.
        /// </summary>
        private string _page = string.Empty;
        private int _pageGeneration;
        /// <summary>
        /// True while the download question is open, so no second question can open over it.
        /// </summary>
        private bool _asking;
        /// <summary>
        /// Generation whose clip was last taken up for waiting; after the question closes it
        /// prevents starting a duplicate consideration of the current page.
        /// </summary>
        private int _considerGeneration;
        /// <summary>
        /// True during the short delay in BeginFinish; further calls in that time only update the
        /// status text.
        /// </summary>
        private bool _closingSaved;

        private IContainer components;
        private RockHeaderBar HeaderChosen;
        private Label LabelChosenTitle;
        private RockBottomBar BarChosen;
        private ProgressBar ProgressChosen;
        private Label LabelChosenProgress;
        private RockPillButton ButtonChosenCancel;
        private RockPillButton ButtonChosenClose;
        private Label LabelChosenStatus;
        private Panel PanelChosenBrowser;
        private WebView2 WebViewChosen;

        /// <summary>
        /// Returns a separate non-shared window that is not stored in _shared and closes for real
        /// when the user closes it.
        /// </summary>
        public static Form OpenForScreenCheck()
        {
            return new FormChosenClips(false);
        }

        public FormChosenClips() : this(true)
        {
        }

        private FormChosenClips(bool reuse)
        {
            _reuse = reuse;
            InitializeComponent();
            ButtonChosenClose.SetChromeFace(ChosenClip.NavigationBlue);
            ButtonChosenClose.ForeColor = Color.White;
            ButtonChosenCancel.SetChromeFace(ChosenClip.NavigationBlue);
            ButtonChosenCancel.ForeColor = Color.White;
            LorleVelToolTips.Attach(this);
            // Pairs with WebView2Release.Detach in Dispose.
            WebView2Release.Watch(WebViewChosen);
        }

        /// <summary>Opens the shared window in front of its owner and shows the
        /// clips library.</summary>
        public static void Open(Form owner,
            Action<ChosenClipFile> onFile, Action onClosed)
        {
            if (_shared == null || _shared.IsDisposed)
                _shared = new FormChosenClips(true);
            _shared.Begin(owner, onFile, onClosed);
        }

        /// <summary>Sets the status text on the shared window and hides the
        /// progress meter.</summary>
        public static void Note(string text)
        {
            if (_shared == null || _shared.IsDisposed) return;
            _shared.LabelChosenStatus.Text = text ?? string.Empty;
            _shared.HideMeter();
        }

        /// <summary>Shows that the downloads finished, then hides or closes the
        /// window once nothing is pending.</summary>
        public static void FinishSaved(string text)
        {
            if (_shared == null || _shared.IsDisposed) return;
            _shared.BeginFinish(text ?? string.Empty);
        }

        private void Begin(Form owner, Action<ChosenClipFile> onFile, Action onClosed)
        {
            _onFile = onFile;
            _onClosed = onClosed;
            // Cleared so ReportClosed can tell the caller about this session if nothing is saved.
            _accepted = false;
            LabelChosenStatus.Text = Strings.Get("Worship_ChosenClipStatus");
            // A window still showing from an earlier session is hidden first, under _quiet, so the
            // owned show that follows starts from a hidden window.
            if (Visible)
            {
                _quiet = true;
                Hide();
                _quiet = false;
            }
            OwnedDialog.ShowOwnedInFront(owner, this);
            // On a browser that is already started this only navigates back to the library start
            // page.
            StartBrowser();
        }

        private void ButtonChosenClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only user closes are refused while downloads run; closes for any other reason pass
            // through.
            if (_pending > 0 && !_quiet && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                LabelChosenStatus.Text = Strings.Get(
                    "Worship_ChosenClipDownloadBusy");
                return;
            }
            // The reusable window hides instead of disposing, keeping its browser for the next
            // Open, and then tells the caller that nothing was saved.
            if (_reuse && !_quiet && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
                ReportClosed();
                return;
            }
            base.OnFormClosing(e);
        }

        /// <summary>Tells the worship window the song saved no clip.</summary>
        private void ReportClosed()
        {
            // Silent when a file was accepted or downloads are still pending; Deliver calls this
            // again once the last download ends while the window is hidden.
            if (_accepted || _pending > 0) return;
            LabelChosenStatus.Text = Strings.Get("Worship_ChosenClipClosed");
            Action done = _onClosed;
            _onFile = null;
            _onClosed = null;
            if (done != null) done();
        }

        private async void StartBrowser()
        {
            if (_browserReady && WebViewChosen.CoreWebView2 != null)
            {
                WebViewChosen.CoreWebView2.Navigate("https://resources.comeandseefoundation.org/clips");
                return;
            }
            // A second call while the first is still awaiting is dropped; the first call navigates
            // when it completes.
            if (_browserStarting || IsDisposed) return;
            _browserStarting = true;
            try
            {
                CoreWebView2Environment environment = await SharedWebViewEnvironment.GetAsync();
                await WebViewChosen.EnsureCoreWebView2Async(environment);
                // The form may have been disposed during the awaits above.
                if (IsDisposed || WebViewChosen.CoreWebView2 == null) return;
                // Reaching here with the flag already set means the core had been lost, so the
                // handlers are not attached a second time.
                if (!_browserReady)
                {
                    WebViewChosen.CoreWebView2.DownloadStarting += OnDownloadStarting;
                    WebViewChosen.CoreWebView2.NewWindowRequested += OnNewWindow;
                    WebViewChosen.CoreWebView2.NavigationCompleted += OnNavigated;
                    WebViewChosen.CoreWebView2.SourceChanged += OnSourceChanged;
                    WebViewChosen.CoreWebView2.HistoryChanged += OnHistoryChanged;
                }
                _browserReady = true;
                WebViewChosen.CoreWebView2.Navigate("https://resources.comeandseefoundation.org/clips");
            }
            catch (Exception ex)
            {
                // _browserReady stays false, so the next Begin tries the whole start again.
                SimpleFileLogger.LogError("The Chosen clips page could not open.", ex);
                LabelChosenStatus.Text = Strings.Get("Worship_ChosenClipFailed");
            }
            finally { _browserStarting = false; }
        }

        private void OnNewWindow(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            try
            {
                // Marking the request handled stops a separate popup; its address is loaded in
                // this view instead, and the flag makes Deliver return to the start page
                // afterwards.
                e.Handled = true;
                string target = e.Uri ?? string.Empty;
                if (target.Length == 0 || WebViewChosen.CoreWebView2 == null) return;
                _followDownload = true;
                WebViewChosen.CoreWebView2.Navigate(target);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "The Chosen clip window could not follow a new page. " + ex.Message);
            }
        }

        private void OnDownloadStarting(object sender, CoreWebView2DownloadStartingEventArgs e)
        {
            // An empty name leaves the download to WebView2's default handling; otherwise two keys
            // are built, one from the file name and one from the download address.
            string suggested = ChosenClip.DownloadName(e.ResultFilePath, e.DownloadOperation.Uri);
            if (suggested.Length == 0) return;
            string key = ChosenClip.DownloadKey(suggested, null);
            string uriKey = ChosenClip.DownloadKey(null, e.DownloadOperation.Uri);
            // Either key still active means the same file is already downloading, so the new one
            // is canceled.
            if (ChosenClip.AlreadyDownloading(key, _active) ||
                ChosenClip.AlreadyDownloading(uriKey, _active))
            {
                // A repeated Download click would start the same file twice.
                e.Cancel = true;
                return;
            }
            // Title comes from the staged title, else the title read for this page, else the file
            // name and document title, else the default string.
            string page = WebViewChosen.CoreWebView2?.Source ?? string.Empty;
            string title = TitleForDownload(page, suggested);
            if (title.Length == 0) title = Strings.Get("Worship_ChosenClipDefaultTitle");
            // The staged asked page is taken once; when nothing was staged but this is the page
            // whose title was read, that page is marked active as well.
            string askedPage = _downloadAsked;
            _downloadAsked = string.Empty;
            if (askedPage.Length == 0 && string.Equals(page, _titlePage, StringComparison.OrdinalIgnoreCase))
                askedPage = _askedClip;
            string dest;
            try
            {
                string folder = WorshipVideoFiles.InboxFolder();
                Directory.CreateDirectory(folder);
                // Only IO and access errors are caught here; they log, show the failure text and
                // let the download go on without a chosen path.
                dest = ChosenClip.Destination(folder, title, Path.GetExtension(suggested), _reserved);
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                SimpleFileLogger.LogError("The Chosen clip folder could not be created.", ex);
                LabelChosenStatus.Text = Strings.Get("Worship_ChosenClipFailed");
                return;
            }
            // Keys are registered before any wait, so a second click arriving immediately is
            // refused by the check above.
            _active.Add(key);
            if (uriKey.Length > 0) _active.Add(uriKey);
            if (askedPage.Length > 0) _active.Add(askedPage);
            _reserved.Add(dest);
            // Setting Handled hides WebView2's own download dialog; the file is written to the
            // chosen destination.
            e.ResultFilePath = dest;
            e.Handled = true;
            _pending++;
            CoreWebView2DownloadOperation operation = e.DownloadOperation;
            _running.Add(operation);
            ButtonChosenCancel.Visible = true;
            ShowProgress(operation, title);
            operation.BytesReceivedChanged += delegate
            {
                ShowProgress(operation, title);
            };
            // The flag makes the finish handling run once, on the first Completed or Interrupted
            // state, even if StateChanged fires again.
            bool finished = false;
            operation.StateChanged += delegate
            {
                if (finished) return;
                if (operation.State != CoreWebView2DownloadState.Completed &&
                    operation.State != CoreWebView2DownloadState.Interrupted)
                    return;
                finished = true;
                bool completed = operation.State == CoreWebView2DownloadState.Completed;
                // A user cancel is told apart from any other interruption so Deliver can show the
                // plain status instead of the failure text.
                bool canceled = operation.State == CoreWebView2DownloadState.Interrupted &&
                    operation.InterruptReason == CoreWebView2DownloadInterruptReason.UserCanceled;
                string file = operation.ResultFilePath;
                // Falls back to the chosen destination when the reported path is empty or has no
                // file.
                if (file.Length == 0 || !File.Exists(file)) file = dest;
                Deliver(file, title, completed, canceled, key, uriKey, dest, operation, askedPage);
            };
        }

        private void ShowProgress(CoreWebView2DownloadOperation operation, string title)
        {
            if (IsDisposed) return;
            // Download events may arrive off the UI thread; the call is re-posted to it, and a
            // handle that is already gone is ignored.
            if (InvokeRequired)
            {
                try { BeginInvoke(new Action(delegate { ShowProgress(operation, title); })); }
                catch (InvalidOperationException) { }
                return;
            }
            // A missing length counts as zero, and progress.HasTotal then picks the byte-count
            // wording in place of the percent.
            ulong? total = operation.TotalBytesToReceive;
            ulong receivedCount = ChosenClip.ReceivedCount(operation.BytesReceived);
            ChosenClipProgress progress = ChosenClip.Measure(receivedCount, total ?? 0UL);
            string key = progress.HasTotal
                ? "Worship_ChosenClipProgress"
                : "Worship_ChosenClipProgressBytes";
            string shown = progress.HasTotal
                ? progress.Percent.ToString(CultureInfo.CurrentCulture)
                : progress.Amount;
            LabelChosenStatus.Text = string.Format(
                CultureInfo.CurrentCulture, Strings.Get(key), title, shown);
            // The marquee bar shows activity when the server does not declare a length.
            ShowMeter(progress, receivedCount, total ?? 0UL);
        }

        private void ButtonChosenCancel_Click(object sender, EventArgs e)
        {
            // A copy is walked because each canceled operation reaches Deliver through its
            // StateChanged handler, which removes it from _running.
            foreach (CoreWebView2DownloadOperation operation in _running.ToArray())
            {
                try { operation.Cancel(); }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning(
                        "The Chosen clip download could not be canceled. " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread once per download; it frees everything OnDownloadStarting
        /// reserved, counts the download down and reports the outcome.
        /// </summary>
        private void Deliver(string path, string title, bool completed, bool canceled, string key,
            string uriKey, string reservedPath, CoreWebView2DownloadOperation operation, string askedPage)
        {
            if (IsDisposed) return;
            if (InvokeRequired)
            {
                try { BeginInvoke(new Action(delegate
                    { Deliver(path, title, completed, canceled, key, uriKey, reservedPath, operation, askedPage); })); }
                catch (InvalidOperationException) { }
                return;
            }
            // Releasing the keys allows the same clip to be downloaded again later.
            _active.Remove(key);
            if (uriKey.Length > 0) _active.Remove(uriKey);
            if (askedPage.Length > 0) _active.Remove(askedPage);
            _reserved.Remove(reservedPath);
            _running.Remove(operation);
            if (_pending > 0) _pending--;
            if (_pending == 0) ButtonChosenCancel.Visible = false;
            // A file counts only if the download completed, the file exists and
            // ChosenClip.IsFinishedVideo accepts it.
            bool good = completed && File.Exists(path) && ChosenClip.IsFinishedVideo(path);
            if (good)
            {
                _accepted = true;
                ulong savedSize = ChosenClip.ReceivedCount(operation.BytesReceived);
                ulong savedTotal = operation.TotalBytesToReceive ?? 0UL;
                ShowCompleteMeter(savedSize, savedTotal);
                // The callback is read into a local because ReportClosed may clear the field.
                var add = _onFile;
                if (add != null) add(new ChosenClipFile(path, title));
            }
            else if (_pending == 0 && canceled && !_accepted)
            {
                // Cancel and failure texts appear only after the last pending download ends with
                // nothing accepted, so an earlier success is not overwritten.
                HideMeter();
                LabelChosenStatus.Text = Strings.Get("Worship_ChosenClipStatus");
            }
            else if (_pending == 0 && !_accepted)
            {
                HideMeter();
                LabelChosenStatus.Text = Strings.Get("Worship_ChosenClipFailed");
            }
            // After downloads reached through a popup, the view returns to the library start page.
            if (_pending == 0 && _followDownload && WebViewChosen.CoreWebView2 != null)
            {
                _followDownload = false;
                WebViewChosen.CoreWebView2.Navigate("https://resources.comeandseefoundation.org/clips");
            }
            // When the window was hidden during the download, ReportClosed now runs; it stays
            // silent if a file was accepted.
            if (!Visible) ReportClosed();
        }

        private void OnNavigated(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Failed navigations do not count as a page change.
            if (!e.IsSuccess) return;
            NotePage();
        }

        private void OnSourceChanged(object sender, CoreWebView2SourceChangedEventArgs e)
        {
            NotePage();
        }

        private void OnHistoryChanged(object sender, object e)
        {
            NotePage();
        }

        /// <summary>
        /// All three browser events arrive here; repeats for the same address are dropped by
        /// comparing with _page.
        /// </summary>
        private void NotePage()
        {
            if (IsDisposed || WebViewChosen.CoreWebView2 == null) return;
            if (InvokeRequired)
            {
                try { BeginInvoke(new Action(NotePage)); }
                catch (InvalidOperationException) { }
                return;
            }
            string page = WebViewChosen.CoreWebView2.Source ?? string.Empty;
            if (string.Equals(page, _page, StringComparison.OrdinalIgnoreCase)) return;
            _page = page;
            // Per-page title state is cleared, but staged download state survives while the new
            // address is a download path, because navigating to the offer link changes the source
            // before DownloadStarting takes it.
            _askedClip = string.Empty;
            _clipTitle = string.Empty;
            _titlePage = string.Empty;
            if (!ChosenClip.IsDownloadPath(page))
            {
                _downloadAsked = string.Empty;
                _downloadTitle = string.Empty;
            }
            // A new generation makes any consideration still waiting give up; the task is started
            // without being awaited.
            int generation = ++_pageGeneration;
            ConsiderClipAsync(page, generation);
        }

        /// <summary>
        /// Asks once per clip page whether to download it: waits for the clip controls, rechecks
        /// the page, reads the title, asks, then reads the download menu and follows its link.
        /// </summary>
        private async Task ConsiderClipAsync(string url, int generation)
        {
            if (!ChosenClip.IsSingleClip(url) || _asking || IsDisposed || generation != _pageGeneration) return;
            if (ChosenClip.AlreadyDownloading(url, _active)) return;
            _considerGeneration = generation;
            bool ready = await WaitForClipReadyAsync(generation);
            // Each await may outlive the page, the form or another question, so the generation and
            // state are checked again after it.
            if (!ready || IsDisposed || generation != _pageGeneration || _asking || WebViewChosen.CoreWebView2 == null) return;
            string current = WebViewChosen.CoreWebView2.Source ?? string.Empty;
            // The view may have moved while waiting, or a download for this clip may have started
            // meanwhile.
            if (!string.Equals(current, url, StringComparison.OrdinalIgnoreCase) ||
                ChosenClip.AlreadyDownloading(url, _active))
                return;
            string heading = await ReadHeadingAsync();
            if (IsDisposed || generation != _pageGeneration || _asking) return;
            // Title is built from the document title and the heading text read on the page.
            string title = ChosenClip.ClipTitle(null, WebViewChosen.CoreWebView2?.DocumentTitle, heading);
            _clipTitle = title;
            _titlePage = url;
            _askedClip = url;
            string name = title.Length > 0 ? title : Strings.Get("Worship_ChosenClipDefaultTitle");
            string wording = string.Format(
                CultureInfo.CurrentCulture, Strings.Get("Worship_ChosenClipDownloadAsk"), name);
            // The finally clears the flag even if the dialog throws.
            _asking = true;
            DialogResult answer;
            try
            {
                answer = OwnedDialog.ShowMessage(this, wording,
                    Strings.Get("Worship_ChosenClipDownloadAskCaption"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            }
            finally { _asking = false; }
            if (IsDisposed) return;
            // The page changed while the question was open: consider the current
            // page unless it is already being considered.
            if (generation != _pageGeneration)
            {
                // When the page changed during the question, the current page is taken up now
                // unless its own consideration already started or another question is open.
                if (_considerGeneration != _pageGeneration && !_asking)
                    ConsiderClipAsync(_page, _pageGeneration);
                return;
            }
            if (answer != DialogResult.Yes || WebViewChosen.CoreWebView2 == null) return;
            if (ChosenClip.AlreadyDownloading(url, _active)) return;
            // Staged before the download is triggered, so OnDownloadStarting can use this page and
            // title.
            _downloadAsked = url;
            _downloadTitle = title;
            ChosenClipOffer offer = await ReadDownloadOfferAsync();
            if (IsDisposed || generation != _pageGeneration || WebViewChosen.CoreWebView2 == null) return;
            // A Clicked offer means the menu script started the download itself, so nothing is
            // navigated.
            if (offer.Clicked) return;
            // A blocked offer clears the staging and asks the user to sign in.
            if (offer.Blocked) ClearStagedDownload(url);
            if (offer.Blocked)
            {
                LabelChosenStatus.Text = Strings.Get("Worship_ChosenClipDownloadSignIn");
                return;
            }
            // A missing or non-clip link clears the staging and reports that no download was
            // found.
            if (offer.Href.Length == 0 || !ChosenClip.IsClipDownload(offer.Href))
            {
                ClearStagedDownload(url);
                LabelChosenStatus.Text = Strings.Get("Worship_ChosenClipDownloadMissing");
                return;
            }
            // Navigating to the download link makes WebView2 raise DownloadStarting.
            WebViewChosen.CoreWebView2.Navigate(offer.Href);
        }

        private void ClearStagedDownload(string url)
        {
            // Staging is cleared only when it still belongs to this page, leaving a newer staging
            // untouched.
            if (!string.Equals(_downloadAsked, url, StringComparison.OrdinalIgnoreCase)) return;
            _downloadAsked = string.Empty;
            _downloadTitle = string.Empty;
        }

        /// <summary>
        /// The staged title is taken once and cleared; otherwise the title read for the same page
        /// is used, else one is built from the file name and document title.
        /// </summary>
        private string TitleForDownload(string page, string fileName)
        {
            string staged = _downloadTitle;
            _downloadTitle = string.Empty;
            if (staged.Length > 0) return staged;
            if (_clipTitle.Length > 0 && string.Equals(page, _titlePage, StringComparison.OrdinalIgnoreCase))
                return _clipTitle;
            return ChosenClip.ClipTitle(fileName, WebViewChosen.CoreWebView2?.DocumentTitle, null);
        }

        /// <summary>
        /// Polls up to 40 times at 200 ms, roughly 8 seconds plus script time, giving up early when
        /// the page, form or core goes away.
        /// </summary>
        private async Task<bool> WaitForClipReadyAsync(int generation)
        {
            int polls = 40;
            for (int poll = 0; poll < polls; poll++)
            {
                if (IsDisposed || generation != _pageGeneration || WebViewChosen.CoreWebView2 == null) return false;
                bool ready = await ClipControlsReadyAsync();
                // A ready answer counts only if the page is still the one being waited for.
                if (ready) return generation == _pageGeneration;
                await Task.Delay(200);
            }
            return false;
        }

        private async Task<bool> ClipControlsReadyAsync()
        {
            // The script yields true only when both the title and the download menu elements
            // exist; ExecuteScriptAsync returns JSON text, which ChosenClip.ScriptText turns back
            // into plain text.
            if (WebViewChosen.CoreWebView2 == null) return false;
            // The remote clip view is drawn by client code after the page loads.
            const string script =
                "(function(){return !!(document.querySelector('[data-testid=\"clip-title\"]')&&" +
                "document.querySelector('[data-testid=\"clip-download-menu\"]'));})()";
            try
            {
                string text = await WebViewChosen.CoreWebView2.ExecuteScriptAsync(script);
                return ChosenClip.ScriptText(text).Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                // The retry above is the answer to a page that is still drawing.
                SimpleFileLogger.LogWarning(
                    "The Chosen clip page was not ready. " + ex.Message);
                return false;
            }
        }

        private async Task<string> ReadHeadingAsync()
        {
            if (WebViewChosen.CoreWebView2 == null) return string.Empty;
            // Returns the title element's innerText, or an empty string when there is no such
            // element.
            const string script =
                "(function(){var node=document.querySelector('[data-testid=\"clip-title\"]');" +
                "return node?(node.innerText||''):'';})()";
            try
            {
                string text = await WebViewChosen.CoreWebView2.ExecuteScriptAsync(script);
                return ChosenClip.ScriptText(text);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "The Chosen clip title could not be read. " + ex.Message);
                return string.Empty;
            }
        }

        private async Task<ChosenClipOffer> ReadDownloadOfferAsync()
        {
            // With no core, or on failure, an empty offer with both flags false comes back, which
            // ConsiderClipAsync reports as a missing download.
            if (WebViewChosen.CoreWebView2 == null) return new ChosenClipOffer(string.Empty, false, false);
            try
            {
                string text = await EvaluateMenuAsync(
                    WebViewChosen.CoreWebView2, ChosenClip.DownloadMenuScript());
                return ChosenClip.ReadOffer(text);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "The Chosen clip download choice could not be read. " + ex.Message);
                return new ChosenClipOffer(string.Empty, false, false);
            }
        }

        /// <summary>
        /// Uses the DevTools Runtime.evaluate call because it can await a promise, return the value
        /// itself and run as a user gesture; the value is taken from the response JSON and null
        /// becomes empty.
        /// </summary>
        private static async Task<string> EvaluateMenuAsync(CoreWebView2 core, string expression)
        {
            var request = new JsonObject
            {
                ["expression"] = expression,
                ["awaitPromise"] = true,
                ["returnByValue"] = true,
                ["userGesture"] = true,
            };
            string response = await core.CallDevToolsProtocolMethodAsync(
                "Runtime.evaluate", request.ToJsonString());
            return SongSelectChordPro.EvaluatedValue(response) ?? string.Empty;
        }

        private void ShowMeter(ChosenClipProgress progress, ulong received, ulong total)
        {
            if (IsDisposed) return;
            // Re-posted to the UI thread like ShowProgress.
            if (InvokeRequired)
            {
                try { BeginInvoke(new Action(delegate { ShowMeter(progress, received, total); })); }
                catch (System.InvalidOperationException) { }
                return;
            }
            ProgressChosen.Visible = true;
            LabelChosenProgress.Visible = true;
            // Showing the meter also shows the Cancel button.
            ButtonChosenCancel.Visible = true;
            // Without a declared length the bar runs as a marquee and the label shows only the
            // amount received.
            if (!progress.HasTotal)
            {
                ProgressChosen.Style = ProgressBarStyle.Marquee;
                ProgressChosen.MarqueeAnimationSpeed = 30;
                LabelChosenProgress.Text = string.Format(CultureInfo.CurrentCulture,
                    Strings.Get("Worship_ChosenClipProgressMarquee"),
                    ChosenClip.MegabyteText(received));
                return;
            }
            ProgressChosen.Style = ProgressBarStyle.Continuous;
            ProgressChosen.Minimum = 0;
            ProgressChosen.Maximum = 100;
            // Percent is clamped to the bar's range, so 105 shows as 100 and -3 as 0.
            ProgressChosen.Value = Math.Min(100, Math.Max(0, progress.Percent));
            LabelChosenProgress.Text = string.Format(CultureInfo.CurrentCulture,
                Strings.Get("Worship_ChosenClipProgressMeter"),
                progress.Percent.ToString(CultureInfo.CurrentCulture),
                ChosenClip.MegabyteText(received),
                ChosenClip.MegabyteText(total));
        }

        /// <summary>
        /// Fills the bar; a total of zero means the length was unknown, so the label shows only the
        /// received amount.
        /// </summary>
        private void ShowCompleteMeter(ulong received, ulong total)
        {
            ShowCompleteMeter();
            if (total > 0)
                LabelChosenProgress.Text = string.Format(CultureInfo.CurrentCulture,
                    Strings.Get("Worship_ChosenClipProgressMeter"),
                    100.ToString(CultureInfo.CurrentCulture),
                    ChosenClip.MegabyteText(received),
                    ChosenClip.MegabyteText(total));
            else
                LabelChosenProgress.Text = string.Format(CultureInfo.CurrentCulture,
                    Strings.Get("Worship_ChosenClipProgressMarquee"),
                    ChosenClip.MegabyteText(received));
        }

        /// <summary>
        /// Sets the bar straight to full without marshaling, so it must run on the UI thread.
        /// </summary>
        private void ShowCompleteMeter()
        {
            ProgressChosen.Style = ProgressBarStyle.Continuous;
            ProgressChosen.Minimum = 0;
            ProgressChosen.Maximum = 100;
            ProgressChosen.Value = 100;
            ProgressChosen.Visible = true;
            LabelChosenProgress.Visible = true;
        }

        /// <summary>
        /// Resetting to continuous at zero keeps a stale marquee or value from showing the next
        /// time the meter appears.
        /// </summary>
        private void HideMeter()
        {
            ProgressChosen.Visible = false;
            LabelChosenProgress.Visible = false;
            ProgressChosen.Style = ProgressBarStyle.Continuous;
            ProgressChosen.Value = 0;
        }

        /// <summary>
        /// Shows the finished text and a full bar, waits 1.5 seconds, then hides the reusable
        /// window or closes a separate one, unless downloads are pending or the form is gone.
        /// </summary>
        private async void BeginFinish(string text)
        {
            if (IsDisposed) return;
            if (InvokeRequired)
            {
                try { BeginInvoke(new Action(delegate { BeginFinish(text); })); }
                catch (InvalidOperationException) { }
                return;
            }
            if (_closingSaved)
            {
                LabelChosenStatus.Text = text;
                return;
            }
            _closingSaved = true;
            ShowCompleteMeter();
            LabelChosenStatus.Text = text;
            try { await Task.Delay(1500); }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning(
                    "The Chosen clip window could not wait to close. " + ex.Message);
            }
            // Cleared before the checks so a later call starts its own delay.
            _closingSaved = false;
            if (IsDisposed || _pending > 0) return;
            HideMeter();
            // The reusable window hides quietly here and does not call ReportClosed.
            if (_reuse)
            {
                _quiet = true;
                Hide();
                _quiet = false;
                return;
            }
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            // Components are disposed and WebView2Release.Detach runs only on an explicit dispose.
            if (disposing && components != null) components.Dispose();
            if (disposing) WebView2Release.Detach(WebViewChosen);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the window; controls added later dock first, so the header takes the top, the
        /// button bar the bottom, the status line sits just above the bar and the browser panel
        /// fills the rest, and Esc works as the Close button.
        /// </summary>
        private void InitializeComponent()
        {
            HeaderChosen = new RockHeaderBar();
            LabelChosenTitle = new Label();
            BarChosen = new RockBottomBar();
            ProgressChosen = new ProgressBar();
            LabelChosenProgress = new Label();
            ButtonChosenCancel = new RockPillButton();
            ButtonChosenClose = new RockPillButton();
            LabelChosenStatus = new Label();
            PanelChosenBrowser = new Panel();
            WebViewChosen = new WebView2();
            HeaderChosen.SuspendLayout();
            BarChosen.SuspendLayout();
            PanelChosenBrowser.SuspendLayout();
            ((ISupportInitialize)WebViewChosen).BeginInit();
            SuspendLayout();
            //
            // HeaderChosen
            //
            HeaderChosen.BackColor = RockTheme.Header;
            HeaderChosen.Controls.Add(LabelChosenTitle);
            HeaderChosen.Dock = DockStyle.Top;
            HeaderChosen.ForeColor = RockTheme.HeaderText;
            HeaderChosen.Location = new Point(0, 0);
            HeaderChosen.Name = "HeaderChosen";
            HeaderChosen.Size = new Size(1080, 64);
            HeaderChosen.TabIndex = 0;
            //
            // LabelChosenTitle
            //
            LabelChosenTitle.BackColor = RockTheme.Header;
            LabelChosenTitle.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelChosenTitle.ForeColor = RockTheme.HeaderText;
            LabelChosenTitle.Location = new Point(20, 16);
            LabelChosenTitle.Name = "LabelChosenTitle";
            LabelChosenTitle.Size = new Size(720, 32);
            LabelChosenTitle.TabIndex = 0;
            LabelChosenTitle.Text = Strings.ChosenClips_LabelTitle_Text;
            LabelChosenTitle.TextAlign = ContentAlignment.MiddleLeft;
            //
            // BarChosen
            //
            BarChosen.BackColor = RockTheme.Header;
            BarChosen.Controls.Add(ProgressChosen);
            BarChosen.Controls.Add(LabelChosenProgress);
            BarChosen.Controls.Add(ButtonChosenCancel);
            BarChosen.Controls.Add(ButtonChosenClose);
            BarChosen.Dock = DockStyle.Bottom;
            BarChosen.ForeColor = RockTheme.HeaderText;
            BarChosen.Location = new Point(0, 652);
            BarChosen.Name = "BarChosen";
            BarChosen.Size = new Size(1080, 72);
            BarChosen.TabIndex = 1;
            //
            // ProgressChosen
            //
            ProgressChosen.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            ProgressChosen.BackColor = Color.White;
            ProgressChosen.ForeColor = Color.FromArgb(29, 78, 216);
            ProgressChosen.Location = new Point(12, 22);
            ProgressChosen.Maximum = 100;
            ProgressChosen.Name = "ProgressChosen";
            ProgressChosen.Size = new Size(220, 28);
            ProgressChosen.Style = ProgressBarStyle.Continuous;
            ProgressChosen.TabIndex = 2;
            ProgressChosen.Visible = false;
            //
            // LabelChosenProgress
            //
            LabelChosenProgress.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            LabelChosenProgress.BackColor = RockTheme.Header;
            LabelChosenProgress.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelChosenProgress.ForeColor = Color.White;
            LabelChosenProgress.Location = new Point(244, 12);
            LabelChosenProgress.Name = "LabelChosenProgress";
            LabelChosenProgress.Size = new Size(250, 48);
            LabelChosenProgress.TabIndex = 3;
            LabelChosenProgress.Text = Strings.ChosenClips_LabelChosenProgress_Text;
            LabelChosenProgress.TextAlign = ContentAlignment.MiddleLeft;
            LabelChosenProgress.Visible = false;
            //
            // ButtonChosenCancel
            //
            ButtonChosenCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            ButtonChosenCancel.BackColor = Color.FromArgb(29, 78, 216);
            ButtonChosenCancel.CenterText = true;
            ButtonChosenCancel.FlatStyle = FlatStyle.Flat;
            ButtonChosenCancel.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonChosenCancel.ForeColor = Color.White;
            ButtonChosenCancel.Location = new Point(736, 12);
            ButtonChosenCancel.Name = "ButtonChosenCancel";
            ButtonChosenCancel.Size = new Size(160, 48);
            ButtonChosenCancel.TabIndex = 1;
            ButtonChosenCancel.Text = Strings.ChosenClips_ButtonChosenCancel_Text;
            ButtonChosenCancel.UseVisualStyleBackColor = false;
            ButtonChosenCancel.Visible = false;
            ButtonChosenCancel.Click += ButtonChosenCancel_Click;
            //
            // ButtonChosenClose
            //
            ButtonChosenClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            ButtonChosenClose.BackColor = Color.FromArgb(29, 78, 216);
            ButtonChosenClose.CenterText = true;
            ButtonChosenClose.FlatStyle = FlatStyle.Flat;
            ButtonChosenClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonChosenClose.ForeColor = Color.White;
            ButtonChosenClose.Location = new Point(908, 12);
            ButtonChosenClose.Name = "ButtonChosenClose";
            ButtonChosenClose.Size = new Size(160, 48);
            ButtonChosenClose.TabIndex = 0;
            ButtonChosenClose.Text = Strings.ChosenClips_ButtonChosenClose_Text;
            ButtonChosenClose.UseVisualStyleBackColor = false;
            ButtonChosenClose.Click += ButtonChosenClose_Click;
            //
            // LabelChosenStatus
            //
            LabelChosenStatus.BackColor = RockTheme.Page;
            LabelChosenStatus.Dock = DockStyle.Bottom;
            LabelChosenStatus.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelChosenStatus.ForeColor = Color.Black;
            LabelChosenStatus.Location = new Point(0, 616);
            LabelChosenStatus.Name = "LabelChosenStatus";
            LabelChosenStatus.Padding = new Padding(12, 0, 12, 0);
            LabelChosenStatus.Size = new Size(1080, 36);
            LabelChosenStatus.TabIndex = 2;
            LabelChosenStatus.Text = Strings.ChosenClips_LabelStatus_Text;
            LabelChosenStatus.TextAlign = ContentAlignment.MiddleLeft;
            //
            // PanelChosenBrowser
            //
            PanelChosenBrowser.BackColor = RockTheme.Page;
            PanelChosenBrowser.Controls.Add(WebViewChosen);
            PanelChosenBrowser.Dock = DockStyle.Fill;
            PanelChosenBrowser.Location = new Point(0, 64);
            PanelChosenBrowser.Name = "PanelChosenBrowser";
            PanelChosenBrowser.Size = new Size(1080, 552);
            PanelChosenBrowser.TabIndex = 3;
            //
            // WebViewChosen
            //
            WebViewChosen.AllowExternalDrop = false;
            WebViewChosen.BackColor = RockTheme.Page;
            WebViewChosen.CreationProperties = null;
            WebViewChosen.DefaultBackgroundColor = Color.White;
            WebViewChosen.Dock = DockStyle.Fill;
            WebViewChosen.Location = new Point(0, 0);
            WebViewChosen.Name = "WebViewChosen";
            WebViewChosen.Size = new Size(1080, 552);
            WebViewChosen.TabIndex = 0;
            WebViewChosen.ZoomFactor = 1D;
            //
            // FormChosenClips
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            CancelButton = ButtonChosenClose;
            ClientSize = new Size(1080, 724);
            Controls.Add(PanelChosenBrowser);
            Controls.Add(LabelChosenStatus);
            Controls.Add(BarChosen);
            Controls.Add(HeaderChosen);
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = true;
            MinimizeBox = false;
            MinimumSize = new Size(900, 640);
            Name = "FormChosenClips";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.ChosenClips_Form_Text;
            HeaderChosen.ResumeLayout(false);
            BarChosen.ResumeLayout(false);
            PanelChosenBrowser.ResumeLayout(false);
            ((ISupportInitialize)WebViewChosen).EndInit();
            ResumeLayout(false);
        }
    }
}
