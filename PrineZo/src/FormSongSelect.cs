/*
 * Shows a browser window for picking a song on SongSelect and turns the open song page into editor
 * data: title, authors, song number, lyrics and ChordPro chords. The mode is fixed at
 * construction. The public constructor builds a reusable form that hides instead of closing and
 * reports imports and dismissals to its owner through ImportClicked and Dismissed; the owner
 * places its browser in BrowserHost. Ask builds a standalone modal dialog instead, which creates
 * its own WebView2 once shown, reads the page with the embedded script, captures and places
 * chords, and returns the result through an OK dialog result. The _quiet flag is set around
 * programmatic hides and checked in OnFormClosing.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using PrineZo.UI;
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// One class serves both modes, and the private _reuse flag chooses between them. OnImport,
    /// Finish and OnFormClosing each branch on that flag.
    /// </summary>
    internal sealed class FormSongSelect : Form
    {
        /// <summary>
        /// Raised only by the reusable form when Import is pressed; the standalone form handles
        /// import itself and never raises it.
        /// </summary>
        public event EventHandler ImportClicked;
        /// <summary>
        /// Raised only by the reusable form, either when the user closes the window or when Cancel
        /// or Dismiss hides it.
        /// </summary>
        public event EventHandler Dismissed;
        /// <summary>
        /// Set to a filled value only by the standalone import path. It is cleared by Present and
        /// by a reusable-form cancel, and Ask returns it only when the dialog ends with OK.
        /// </summary>
        public SongSelectEditorFill Result { get; private set; }

        /// <summary>
        /// Exposes the panel that fills the space between the header and the status line, so a
        /// caller can dock a browser control into it.
        /// </summary>
        public Panel BrowserHost { get { return _browser; } }

        /// <summary>
        /// True for forms from the public constructor, false for those made by Ask and
        /// OpenForScreenCheck.
        /// </summary>
        private readonly bool _reuse;
        private readonly Panel _browser;
        private readonly Label _status;
        private readonly RockPillButton _import;
        /// <summary>
        /// Start address for the standalone browser; Ask replaces it with an address built from the
        /// search text before the form is shown.
        /// </summary>
        private string _address = "https://songselect.ccli.com/";

        /// <summary>
        /// Created lazily by StartOwnBrowser; it stays null on the reusable form, which relies on a
        /// browser supplied through BrowserHost.
        /// </summary>
        private WebView2 _ownPage;
        /// <summary>
        /// While set, OnFormClosing does not turn a closing into a hide plus Dismissed.
        /// </summary>
        private bool _quiet;
        /// <summary>
        /// Set while StartOwnBrowser is awaiting initialization, so a second call during that time
        /// returns without creating another browser.
        /// </summary>
        private bool _ownStarting;

        /// <summary>
        /// Returns a standalone form showing only the status text. No Shown handler is attached, so
        /// no browser is started, and the form is not shown here.
        /// </summary>
        public static Form OpenForScreenCheck()
        {
            FormSongSelect form = new FormSongSelect(false);
            form._status.Text = Strings.Get("Worship_SongSelectStatus");
            return form;
        }

        /// <summary>
        /// Runs the standalone dialog modally and disposes it afterwards. Any result other than OK,
        /// such as Cancel, Esc or the close box, returns null.
        /// </summary>
        public static SongSelectEditorFill Ask(Form owner, string query)
        {
            // Offer the editor search text as the SongSelect title search when one was given.
            using (FormSongSelect form = new FormSongSelect(false))
            {
                // The query becomes the starting address, so the dialog opens on the title search
                // for the editor's text.
                form._address = SongSelectAddress.ForQuery(query);
                // The browser is only created once the form is on screen. Each later Shown simply
                // navigates the existing page again.
                form.Shown += delegate { form.StartOwnBrowser(); };
                return OwnedDialog.ShowDialogInFront(owner, form) == DialogResult.OK ? form.Result : null;
            }
        }

        /// <summary>
        /// The public constructor always builds the reusable variant.
        /// </summary>
        public FormSongSelect()
            : this(true) { }

        /// <summary>
        /// Layout order matters. The header, bottom bar and status label are docked first, and the
        /// fill panel is brought to the front so it takes whatever space remains.
        /// </summary>
        private FormSongSelect(bool reuse)
        {
            _reuse = reuse;

            string title = Strings.Get("Worship_SongSelectScreen");
            // Sets the form chrome and a 1080 by 760 size; the header below uses the same width.
            WorshipChrome.Apply(this, title, 1080, 760);
            Controls.Add(WorshipChrome.Header(title, 1080));

            RockBottomBar bottom = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
            // The help button opens the general help window with this screen's title and help
            // text.
            RockPillButton help = WorshipChrome.Help(delegate (object s, EventArgs a)
            {
                PrineZo.HelpForms.FormGeneralHelp.Show(this, title,
                    Strings.Get("Worship_SongSelectHelp"), "Media Library", null, null);
            });

            RockPillButton cancel = new RockPillButton
            {
                Name = "ButtonSongSelectCancel",
                Text = Strings.Get("Worship_SongSelectCancel"),
                CenterText = true,
                IsLight = true,
                Font = new Font("Segoe UI Semibold", 15f),
                Size = new Size(150, 48)
            };
            // The tooltip key is attached here, and LorleVelToolTips.Attach at the end of the
            // constructor is called after all controls exist.
            LorleVelToolTips.Set(cancel, "Worship_SongSelectCancel_ToolTip");
            // Cancel means "not imported", so in reuse mode Finish clears Result, and in
            // standalone mode it ends the dialog with Cancel.
            cancel.Click += delegate { Finish(false); };

            _import = new RockPillButton
            {
                Name = "ButtonSongSelectImport",
                Text = Strings.Get("Worship_SongSelectImport"),
                CenterText = true,
                Font = new Font("Segoe UI Semibold", 12f),
                ForeColor = Color.White,
                Size = new Size(160, 48)
            };
            // Gives the Import button a solid purple face (RGB 124, 58, 237) with white text,
            // unlike the light Cancel button.
            _import.SetChromeFace(Color.FromArgb(124, 58, 237));
            LorleVelToolTips.Set(_import, "Worship_SongSelectImport_ToolTip");
            // The reusable form forwards the click to ImportClicked, while the standalone form
            // runs its own page read.
            _import.Click += delegate { OnImport(); };

            bottom.Controls.Add(_import);
            bottom.Controls.Add(help);
            bottom.Controls.Add(cancel);
            Controls.Add(bottom);

            // Place positions help and cancel first, because Import is placed relative to help.
            WorshipChrome.Place(bottom, help, cancel);
            // Import sits 12 pixels left of the help button on the same row, clamped to 0. For
            // example, help.Left 700 and width 160 give 700 − 12 − 160 = 528.
            _import.Location = new Point(Math.Max(0, help.Left - 12 - _import.Width), help.Top);
            // The anchors keep all three buttons pinned to the lower right when the window is
            // resized.
            _import.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            help.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            // This is a status line above the browser area, used for start failures, sign-in holds
            // and caller messages through SetStatus.
            _status = new Label
            {
                Name = "LabelSongSelectStatus",
                Dock = DockStyle.Bottom,
                Height = 36,
                ForeColor = Color.Black,
                BackColor = RockTheme.Page,
                Font = new Font("Segoe UI", 11f),
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(12, 0, 12, 0)
            };
            Controls.Add(_status);

            _browser = new Panel { Name = "PanelSongSelectBrowser", Dock = DockStyle.Fill, BackColor = RockTheme.Page };
            Controls.Add(_browser);
            // Bringing the fill panel to the front makes it dock last, so it does not overlap the
            // bottom bar or the status label.
            _browser.BringToFront();

            // Esc triggers the Cancel button, so it follows the same Finish(false) path as a
            // click.
            CancelButton = cancel;
            LorleVelToolTips.Attach(this);
        }

        /// <summary>
        /// Clears any earlier result, then shows the form owned by the given owner. A form that is
        /// already visible is hidden first under _quiet, so it comes back in front of the new
        /// owner.
        /// </summary>
        public void Present(Form owner)
        {
            Result = null;
            if (Visible)
            {
                _quiet = true;
                Hide();
                _quiet = false;
            }
            OwnedDialog.ShowOwnedInFront(owner, this);
        }

        /// <summary>
        /// Lets a caller end the session the same way Cancel does: the reusable form hides and
        /// raises Dismissed, and the standalone form closes with Cancel.
        /// </summary>
        public void Dismiss()
        {
            Finish(false);
        }

        /// <summary>
        /// Async reads and browser start-up can finish after the window is gone, so a disposed form
        /// silently ignores status updates. A null text shows as an empty line.
        /// </summary>
        public void SetStatus(string text)
        {
            if (IsDisposed)
            {
                return;
            }
            _status.Text = text ?? string.Empty;
        }

        /// <summary>
        /// Only a user-initiated close of the reusable form is intercepted. That close is
        /// cancelled, the form is hidden and Dismissed is raised. Other close reasons, and every
        /// close of the standalone form, go through normally.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A user close only hides the shared form so it can be shown again.
            if (_reuse && !_quiet && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
                EventHandler handler = Dismissed;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
                return;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// The reusable form has no page of its own to read, so it only raises ImportClicked and
        /// leaves reading to its subscriber.
        /// </summary>
        private void OnImport()
        {
            if (_reuse)
            {
                EventHandler handler = ImportClicked;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
                return;
            }

            // The standalone dialog reads the lyrics from its own page.
            ImportOwnAsync();
        }

        /// <summary>
        /// In reuse mode, Result survives only when imported is true, and the form stays alive for
        /// the next Present. In standalone mode, the DialogResult chosen here is what Ask checks
        /// before returning Result.
        /// </summary>
        private void Finish(bool imported)
        {
            if (_reuse)
            {
                // The shared form is only hidden so its page can be shown again.
                if (!imported)
                {
                    Result = null;
                }
                if (Visible)
                {
                    _quiet = true;
                    Hide();
                    _quiet = false;
                }
                EventHandler handler = Dismissed;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
                return;
            }

            // OK only after a successful import; every other path ends as Cancel, so Ask returns
            // null.
            DialogResult = imported ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The first call creates the WebView2, adds it to the browser panel, initializes it on the
        /// shared environment and navigates to _address. A call made after a successful start only
        /// navigates again. A call made while a start is in progress, or after disposal, returns
        /// without doing anything.
        /// </summary>
        private async void StartOwnBrowser()
        {
            if (_ownStarting || (_ownPage != null && _ownPage.CoreWebView2 != null) || IsDisposed)
            {
                if (_ownPage != null && _ownPage.CoreWebView2 != null)
                {
                    _ownPage.CoreWebView2.Navigate(_address);
                }
                return;
            }
            _ownStarting = true;
            // Declared outside the try so the catch can hand the same environment task to Forget.
            // It is still null if the failure happens before GetAsync is called.
            Task<CoreWebView2Environment> environment = null;
            try
            {
                _ownPage = new WebView2 { Dock = DockStyle.Fill, Name = "WebViewSongSelectOwn" };
                WebView2Release.Watch(_ownPage);
                _browser.Controls.Add(_ownPage);
                environment = SharedWebViewEnvironment.GetAsync();
                // ConfigureAwait(true) resumes on the UI thread, which the later Navigate call and
                // status label updates require.
                await _ownPage.EnsureCoreWebView2Async(await environment).ConfigureAwait(true);
                // The form can be closed while initialization is awaited, so navigation happens
                // only if it still exists and the core is ready.
                if (!IsDisposed && _ownPage.CoreWebView2 != null)
                {
                    _ownPage.CoreWebView2.Navigate(_address);
                }
            }
            catch (Exception ex)
            {
                GraphicsWebView.Note(ex, "SongSelect", _address);
                // Drop the shared environment so the next attempt starts a fresh one.
                SharedWebViewEnvironment.Forget(environment);
                SimpleFileLogger.LogError("The SongSelect screen could not start.", ex);
                // The user sees a failure status, and the window stays open; Import will then
                // report the same failure because no core exists.
                SetStatus(Strings.Get("Worship_SongSelectFailed"));
            }
            finally
            {
                // Cleared in every case, so a later Shown can try again.
                _ownStarting = false;
            }
        }

        /// <summary>
        /// Polls the page with CollectScript until acceptable lyrics appear, a sign-in page is
        /// detected, or 16 attempts pass. It then works out the song number, captures and fits
        /// chords, fills Result and finishes with OK. A sign-in page, or a page where nothing at
        /// all was found, leaves the dialog open with a hold message.
        /// </summary>
        private async Task ImportOwnAsync()
        {
            // Without an initialized browser there is nothing to read, which happens when the
            // start failed or is still running.
            CoreWebView2 core = _ownPage == null ? null : _ownPage.CoreWebView2;
            if (core == null)
            {
                SetStatus(Strings.Get("Worship_SongSelectFailed"));
                return;
            }

            // Disabled so a second click cannot start another read while this one polls. The
            // finally block turns it back on.
            _import.Enabled = false;
            try
            {
                // Read the page a few times over so a slow render is not taken for a short song.
                SongSelectLyricRead last = new SongSelectLyricRead();
                // There are at most 16 reads with 15 pauses of 400 ms between them, so about 6
                // seconds of waiting plus script time before the last read is used as is.
                for (int attempt = 0; attempt < 16; attempt++)
                {
                    // Each pause lets the form close, and a closed form stops polling without
                    // touching Result.
                    if (IsDisposed)
                    {
                        return;
                    }
                    try
                    {
                        // The script picks the page element whose lyric lines contain the most
                        // section headers. It strips metadata, controls and the trailing credit
                        // footer, and collapses repeated blocks. On the first call for each page
                        // path, it clicks a "show all" control and a Lyrics tab once. It also
                        // installs a MutationObserver that keeps the latest good result in a
                        // window variable, so a later call can return text rendered between polls.
                        string raw = await core.ExecuteScriptAsync(CollectScript).ConfigureAwait(true);
                        last = SongSelectLyrics.Parse(raw);
                        // A sign-in page ends the import at once with a hold message. Result stays
                        // null, and the dialog remains open so the user can sign in and press
                        // Import again.
                        if (last.SignIn)
                        {
                            SetStatus(Strings.Get("Worship_SongSelectHold"));
                            return;
                        }
                        // Polling stops as soon as Accept keeps some text. Otherwise the last read
                        // is kept, even if empty, because its title and credits may still be
                        // usable.
                        if (SongSelectLyrics.Accept(last.Text).Length > 0)
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        SimpleFileLogger.LogWarning(
                            "Could not read lyrics from the SongSelect screen. " + ex.Message);
                    }
                    // The pause is skipped after the final attempt so the result is not delayed
                    // for nothing.
                    if (attempt + 1 < 16)
                    {
                        await Task.Delay(400).ConfigureAwait(true);
                    }
                }

                string lyrics = SongSelectLyrics.Accept(last.Text);

                // The song number comes from the address of the page that opened. The number read
                // from the page serves when the address holds none.
                string number = PageNumber(core.Source);
                if (number.Length == 0)
                {
                    // The fallback takes the first run of 3 to 9 digits from the number the script
                    // read. For example, "1234567" stays as is, and an empty or null value gives
                    // an empty string.
                    number = Regex.Match(last.SongNumber ?? string.Empty, @"\d{3,9}").Value;
                }
                // Only a page with no lyrics, no title and no number at all is treated as not
                // ready. Any one of the three is enough to continue.
                if (lyrics.Length == 0 && string.IsNullOrWhiteSpace(last.Title) && number.Length == 0)
                {
                    SetStatus(Strings.Get("Worship_SongSelectHold"));
                    return;
                }

                // The chords come from the same page. A failure keeps the plain words.
                string chordPro = string.Empty;
                // Chord capture is optional. When it throws, the failure is logged and chordPro
                // stays empty, so the plain words are still imported.
                try
                {
                    chordPro = await SongSelectChordPro.CaptureAsync(core, 6, number, last.Key).ConfigureAwait(true);
                }
                catch (Exception)
                {
                    SongSelectChordPro.LogFailure();
                }

                // Applied even when the capture produced nothing, so the value passed to Place
                // always comes from InSavedKey.
                chordPro = SongSelectChordPro.InSavedKey(chordPro, last.Key);

                // Match the chord lines against the lyrics; a sheet that does not fit is dropped.
                SongSelectChordPlacement placement = SongSelectChordPro.Place(lyrics, chordPro);
                SongSelectChordPro.LogImport(placement);
                if (!placement.Found)
                {
                    chordPro = string.Empty;
                }

                // Missing title or author become empty strings. The full parsed read is kept in
                // Read for callers that need fields beyond these.
                Result = new SongSelectEditorFill
                {
                    Title = last.Title ?? string.Empty,
                    Author = last.Authors ?? string.Empty,
                    Ccli = number,
                    Lyrics = lyrics,
                    Read = last,
                    ChordPro = chordPro
                };
                // Closes the dialog with OK, which is what makes Ask return this Result.
                Finish(true);
            }
            finally
            {
                // Skipped when the form was disposed during the awaits, because touching a
                // disposed button would fail.
                if (!IsDisposed)
                {
                    _import.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Returns the song number captured by SongPath from the page's absolute address. A null,
        /// relative or unparsable source, or a path that does not match, gives an empty string.
        /// </summary>
        private static string PageNumber(string source)
        {
            Uri uri;
            if (!Uri.TryCreate(source, UriKind.Absolute, out uri))
            {
                return string.Empty;
            }
            Match match = SongPath.Match(uri.AbsolutePath);
            return match.Success ? match.Groups[1].Value : string.Empty;
        }

        /// <summary>
        /// Matches paths beginning with "/songs/" followed by 3 to 9 digits and then a slash or the
        /// end, in any letter case. "/songs/12345/x" gives "12345", while "/songs/12" and
        /// "/songs/12345abc" do not match.
        /// </summary>
        private static readonly Regex SongPath = new Regex(@"^/songs/(\d{3,9})(/|$)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        // Reads the lyrics, credits, song number and key from the SongSelect page as JSON.
        private const string CollectScript = @"(function(){
  var HEADER = /^(intro|verse|pre[-\s]?chorus|chorus|post[-\s]?chorus|bridge|tag|refrain|vamp|interlude|instrumental|turnaround|channel|ending|outro|coda|hook|misc|spoken|repeat)(\s+\d+[a-z]?)?\s*:?$/i;
  var META = /^(authors?|song\s*number|default\s*key)\b/i;
  var KEY = /^[A-G](?:#|b)?$/i;
  var NUM = /^\d{3,9}$/;
  var CHROME = /^(lyrics|upgrade|songselect|search|info|text|font|undo|export|copy|menu|by ccli|print|download|share|full\s*screen)$/i;
  var BLOCK = {DIV:1,P:1,H1:1,H2:1,H3:1,H4:1,H5:1,H6:1,LI:1,SECTION:1,ARTICLE:1,HEADER:1,FOOTER:1,NAV:1,UL:1,OL:1,TABLE:1,TR:1,TD:1,BUTTON:1,MAIN:1,ASIDE:1,BLOCKQUOTE:1,FIGCAPTION:1,FIGURE:1,FORM:1,ADDRESS:1};
  function clean(s){ return (s||'').replace(/\s+/g,' ').trim(); }
  function linesUnder(root){
    var out = [];
    function flush(buf){
      var raw = buf.join('');
      buf.length = 0;
      var bits = raw.split('\n');
      for (var i=0;i<bits.length;i++){
        var t = clean(bits[i]);
        if (t) out.push(t);
      }
    }
    function walk(node, buf){
      if (!node) return;
      if (node.nodeType === 3){ buf.push(node.nodeValue||''); return; }
      if (node.nodeType !== 1) return;
      var tag = node.tagName || '';
      if (tag === 'SCRIPT' || tag === 'STYLE' || tag === 'NOSCRIPT' || tag === 'SVG') return;
      if (isControl(node)) return;
      if (tag === 'BR'){ flush(buf); return; }
      var block = !!BLOCK[tag];
      if (block) flush(buf);
      var local = block ? [] : buf;
      var kids = node.childNodes;
      for (var i=0;i<kids.length;i++) walk(kids[i], local);
      if (block) flush(local);
    }
    var start = [];
    walk(root, start);
    flush(start);
    return out;
  }
  function displayHeader(line){
    return clean(line).replace(/^[\s\[\]\(\):]+|[\s\[\]\(\):]+$/g, '');
  }
  function isHeader(line){
    var text = displayHeader(line);
    return text.length > 0 && HEADER.test(text);
  }
  function sectionKey(header){
    return displayHeader(header).replace(/[\s\-]+/g, '').toLowerCase();
  }
  function isMetaLabel(line){ return META.test(clean(line)); }
  function isMeta(line){
    var t = clean(line);
    return isMetaLabel(t) || NUM.test(t) || KEY.test(t);
  }
  function isChrome(line){
    var t = clean(line);
    if (!t) return false;
    if (CHROME.test(t)) return true;
    if (/click\s+to\s+copy/i.test(t)) return true;
    if (/^show\s+(all|more|less|fewer)(\s+lyrics)?$/i.test(t)) return true;
    if (/^(see|view)\s+all(\s+lyrics)?$/i.test(t)) return true;
    if (/^(hide|collapse)(\s+lyrics)?$/i.test(t)) return true;
    if (/^(copy|print|download|share|export)(\s+(lyrics|song|text|link))?$/i.test(t)) return true;
    return isPageLink(t);
  }
  function isPageLink(line){
    var t = clean(line).replace(/[®™]/g,'').trim();
    if (!t || t.length > 160) return false;
    var known = {'chords':1,'chord':1,'chord chart':1,'chart':1,'lead':1,'lead sheet':1,'vocal':1,'vocals':1,'vocal sheet':1,'loop community':1,'multitracks':1,'multitrack':1,'general':1,'lyrics':1,'lyric sheet':1,'number chart':1};
    var parts = t.split(/\s*[\/|•·]\s*/);
    var any = false;
    for (var i=0;i<parts.length;i++){
      var p = clean(parts[i]).replace(/[®™]/g,'').trim().toLowerCase();
      if (!p) continue;
      any = true;
      if (!known[p]) return false;
    }
    return any;
  }
  function isControl(node){
    if (!node || node.nodeType !== 1) return false;
    var tag = node.tagName || '';
    if (tag === 'BUTTON' || tag === 'INPUT' || tag === 'SELECT' || tag === 'TEXTAREA') return true;
    var role = '';
    try { role = (node.getAttribute('role') || '').toLowerCase(); } catch (e) { role = ''; }
    if (role === 'button' || role === 'tab' || role === 'tablist' || role === 'toolbar' || role === 'menu' || role === 'menuitem') return true;
    var hidden = '';
    try { hidden = node.getAttribute('aria-hidden') || ''; } catch (e2) { hidden = ''; }
    if (hidden === 'true') return true;
    if (node.hasAttribute && node.hasAttribute('hidden')) return true;
    if ((tag === 'A' || role === 'link') && isChrome(labelOf(node)) && !isPageLink(labelOf(node))) return true;
    return false;
  }
  function countHeaders(lines){
    var n = 0;
    for (var i=0;i<lines.length;i++) if (isHeader(lines[i])) n++;
    return n;
  }
  function lyricLines(lines){
    var first = -1;
    for (var i=0;i<lines.length;i++){
      if (isHeader(lines[i])){ first = i; break; }
    }
    if (first < 0) return [];
    var metaAt = -1;
    for (var m=0;m<first;m++){
      if (isMeta(lines[m])) metaAt = m;
    }
    var out = [];
    for (var n=metaAt+1;n<lines.length;n++){
      if (isChrome(lines[n])) continue;
      if (followsDefaultKey(lines, n)) continue;
      if (n < first && isMeta(lines[n])) continue;
      out.push(lines[n]);
    }
    return dedupe(dropCreditFooter(out));
  }
  var liftedCopyright = '';
  function isStrongCredit(line){
    var t = clean(line).replace(/[®™]/g,'').trim();
    if (!t || t.length > 240) return false;
    if (/^CCLI\s+Song\s*#/i.test(t)) return true;
    if (/^CCLI\s+License\s*#/i.test(t)) return true;
    if (/^(©|\(c\)|copyright\b)/i.test(t)) return true;
    var low = t.toLowerCase();
    if (low.indexOf('for use solely with the songselect') >= 0) return true;
    if (low.indexOf('songselect terms of use') >= 0) return true;
    if (low.indexOf('www.ccli.com') >= 0) return true;
    return false;
  }
  function isPersonName(part){
    var words = clean(part).split(' ');
    if (!words.length || words.length > 5) return false;
    for (var i=0;i<words.length;i++){
      if (!/^[A-Z]\.?$/.test(words[i]) && !/^[A-Z][A-Za-z'’\-]+\.?$/.test(words[i])) return false;
    }
    return true;
  }
  function isAuthorCredit(line){
    var t = clean(line).replace(/[®™]/g,'').trim();
    if (!t || t.length > 80 || isStrongCredit(t) || isHeader(t)) return false;
    if (t.indexOf('|') >= 0){
      var parts = t.split('|');
      if (parts.length < 2) return false;
      var marked = false;
      for (var i=0;i<parts.length;i++){
        if (!isPersonName(parts[i])) return false;
        var name = clean(parts[i]);
        if (name.indexOf(' ') >= 0 || name.indexOf('.') >= 0) marked = true;
      }
      return marked;
    }
    var people = t.split(',');
    if (people.length < 2) return false;
    for (var j=0;j<people.length;j++){
      if (!isPersonName(people[j])) return false;
      var count = clean(people[j]).split(' ').length;
      if (count < 2 || count > 3) return false;
    }
    return true;
  }
  function dropCreditFooter(lines){
    liftedCopyright = '';
    var end = lines.length;
    while (end > 0 && !clean(lines[end - 1])) end--;
    var begin = end;
    var strong = false;
    while (begin > 0){
      var line = lines[begin - 1];
      if (!clean(line)) { begin--; continue; }
      if (isStrongCredit(line)) { strong = true; begin--; continue; }
      if (isAuthorCredit(line)) { begin--; continue; }
      break;
    }
    if (!strong || begin === end) return lines;
    for (var n = begin; n < end; n++){
      if (!clean(lines[n]) || isStrongCredit(lines[n])) continue;
      if (!isAuthorCredit(lines[n])) return lines;
      var left = false;
      var right = false;
      if (n > begin) left = isStrongCredit(lines[n - 1]);
      if (n + 1 < end) right = isStrongCredit(lines[n + 1]);
      if (!left && !right) return lines;
    }
    for (var c = begin; c < end; c++){
      if (/^(©|\(c\)|copyright\b)/i.test(clean(lines[c]).replace(/[®™]/g,''))) { liftedCopyright = clean(lines[c]); break; }
    }
    var cut = begin;
    while (cut > 0 && !clean(lines[cut - 1])) cut--;
    if (cut > 0 && isHeader(lines[cut - 1])){
      var earlier = cut - 1;
      while (earlier > 0 && !clean(lines[earlier - 1])) earlier--;
      if (earlier === 0 || isHeader(lines[earlier - 1]) || earlier === cut - 1) cut = cut - 1;
    }
    return lines.slice(0, cut);
  }
  function collapseRepeats(lines){
    var n = lines.length;
    var limit = Math.floor(n / 2);
    for (var size = 1; size <= limit; size++){
      if (n % size !== 0) continue;
      var same = true;
      for (var i = size; i < n; i++){
        if (lines[i] !== lines[i % size]){ same = false; break; }
      }
      if (same) return lines.slice(0, size);
    }
    return lines.slice();
  }
  function sameSection(a, b){
    if (sectionKey(a.header) !== sectionKey(b.header)) return false;
    if (a.body.length !== b.body.length) return false;
    for (var n = 0; n < a.body.length; n++){
      if (a.body[n] !== b.body[n]) return false;
    }
    return true;
  }
  function dropDuplicateSections(lines){
    var head = [];
    var sections = [];
    var i = 0;
    while (i < lines.length && !isHeader(lines[i])){
      head.push(lines[i]);
      i++;
    }
    while (i < lines.length){
      var header = lines[i];
      var body = [];
      i++;
      while (i < lines.length && !isHeader(lines[i])){
        body.push(lines[i]);
        i++;
      }
      sections.push({header:header, body:body});
    }
    var count = sections.length;
    var keep = count;
    var limit = Math.floor(count / 2);
    for (var size = 1; size <= limit; size++){
      if (count % size !== 0) continue;
      var same = true;
      for (var s = size; s < count; s++){
        if (!sameSection(sections[s], sections[s % size])){ same = false; break; }
      }
      if (same){ keep = size; break; }
    }
    var out = head.slice();
    for (var k = 0; k < keep; k++){
      out.push(sections[k].header);
      for (var b = 0; b < sections[k].body.length; b++) out.push(sections[k].body[b]);
    }
    return out;
  }
  function dedupe(lines){
    var collapsed = collapseRepeats(lines);
    var first = -1;
    for (var i=0;i<collapsed.length;i++){
      if (isHeader(collapsed[i])){ first = i; break; }
    }
    if (first < 0) return collapsed;
    var head = collapsed.slice(0, first);
    var body = dropDuplicateSections(collapseRepeats(collapsed.slice(first)));
    return head.concat(body);
  }
  function findExpand(){
    if (!document.body) return null;
    var nodes = document.querySelectorAll('button, a, [role=""button""]');
    for (var i=0;i<nodes.length;i++){
      var label = labelOf(nodes[i]);
      if (/^show\s+(all|more)(\s+lyrics)?$/i.test(label)) return nodes[i];
      if (/^(see|view)\s+all(\s+lyrics)?$/i.test(label)) return nodes[i];
    }
    return null;
  }
  function findRoot(){
    if (!document.body) return null;
    var best = null;
    var bestHeaders = 0;
    var bestLen = 0;
    var bestTitle = false;
    function consider(el){
      if (!el || el.nodeType !== 1) return;
      var tag = el.tagName || '';
      if (tag === 'SCRIPT' || tag === 'STYLE' || tag === 'NOSCRIPT' || tag === 'SVG') return;
      var lines = linesUnder(el);
      var lyrics = lyricLines(lines);
      var headers = countHeaders(lyrics);
      var content = 0;
      for (var j=0;j<lyrics.length;j++) if (!isHeader(lyrics[j])) content++;
      if (headers < 1 || content < 1) return;
      var title = lyrics.length > 0 && !isHeader(lyrics[0]);
      var len = lyrics.join('\n').length;
      var better = !best || headers > bestHeaders || (headers === bestHeaders && title && !bestTitle) || (headers === bestHeaders && title === bestTitle && len < bestLen);
      if (!better) return;
      best = el;
      bestHeaders = headers;
      bestLen = len;
      bestTitle = title;
    }
    consider(document.body);
    var nodes = document.body.querySelectorAll('*');
    for (var i=0;i<nodes.length;i++) consider(nodes[i]);
    var selectors = ['.song-viewer.lyrics','.song-viewer-lyrics','[class*=""song-lyrics""]','[class*=""SongLyrics""]','[class*=""lyrics-content""]','[data-testid*=""lyric""]'];
    if (!best){
      for (var s=0;s<selectors.length;s++){
        var hinted = document.querySelector(selectors[s]);
        if (hinted){ best = hinted; break; }
      }
    }
    return best || document.body;
  }
  function cleanAuthors(text){
    var cut = (text||'').split(/\b(?:song\s*number|default\s*key|ccli)\b/i)[0];
    var parts = cut.split(',');
    var kept = [];
    for (var i=0;i<parts.length;i++){
      var p = clean(parts[i]);
      if (p && !/^authors?$/i.test(p)) kept.push(p);
    }
    return kept.join(', ');
  }
  function followsDefaultKey(lines, index){
    for (var i=index-1;i>=0;i--){
      var line = clean(lines[i]);
      if (!line) continue;
      return /^default\s+key$/i.test(line);
    }
    return false;
  }
  function readMeta(lines){
    var authors = '';
    var number = '';
    var key = '';
    for (var i=0;i<lines.length;i++){
      var line = lines[i];
      if (!authors){
        var inline = line.match(/^authors?\b[:\s]*(.*)$/i);
        if (inline){
          var rest = clean(inline[1]);
          if (!rest){
            var names = [];
            for (var k=i+1;k<lines.length;k++){
              if (isMetaLabel(lines[k]) || isHeader(lines[k])) break;
              var piece = lines[k].replace(/^[, ]+|[, ]+$/g,'').trim();
              if (piece && !/^authors?$/i.test(piece)) names.push(piece);
            }
            rest = names.join(', ');
          }
          authors = cleanAuthors(rest);
        }
      }
      var num = line.match(/\bsong\s*number\b[:\s]*(\d{3,9})\b/i);
      if (num) number = num[1];
      else if (/^song\s*number$/i.test(clean(line))){
        for (var j=i+1;j<lines.length && j<i+4;j++){
          var d = clean(lines[j]).match(/^(\d{3,9})$/);
          if (d){ number = d[1]; break; }
        }
      }
      if (!key){
        var marked = line.match(/^default\s*key\b[\s:\-–—]*(.*)$/i);
        var embedded = !marked && line.match(/\bdefault\s*key\b[\s:\-–—]*(.+)$/i);
        if (embedded){
          var written = clean(embedded[1]);
          if (written && written.length <= 32) key = written;
        } else if (marked){
          var rest = clean(marked[1]);
          if (!rest){
            for (var k=i+1;k<lines.length && k<i+3;k++){
              if (isMetaLabel(lines[k]) || isHeader(lines[k])) break;
              var piece = clean(lines[k]);
              if (!piece) continue;
              if (piece.length <= 32) rest = piece;
              break;
            }
          }
          if (rest && rest.length <= 32) key = rest;
        } else {
          var named = line.match(/^key\b\s*[:\-–—]\s*(.+)$/i);
          if (named){
            var token = clean(named[1]);
            if (token && token.length <= 32 && /^[A-G](?:#|b|♯|♭)?m?(?:\/[A-G](?:#|b|♯|♭)?m?)?$/i.test(token)) key = token;
          }
        }
      }
    }
    return {authors:authors, number:number, key:key};
  }
  function labelOf(el){
    return clean(el.getAttribute('aria-label') || el.innerText || el.textContent || '');
  }
  function findTab(){
    function match(list){
      if (!list) return null;
      for (var i=0;i<list.length;i++){
        if (/^lyrics$/i.test(labelOf(list[i]))) return list[i];
      }
      return null;
    }
    return match(document.querySelectorAll('[role=""tab""]')) || match(document.querySelectorAll('button, a'));
  }
  function gate(){
    if (document.querySelector('input[type=""password""]')) return true;
    var path = '';
    try { path = (location.pathname || '').toLowerCase(); } catch (e) { path = ''; }
    if (path.indexOf('/login')>=0 || path.indexOf('/signin')>=0 || path.indexOf('/sign-in')>=0) return true;
    var title = '';
    try { title = document.title || ''; } catch (e2) { title = ''; }
    var h = document.querySelector('h1');
    var heading = h ? (h.innerText || h.textContent || '') : '';
    var blob = (title + ' ' + heading).toLowerCase();
    return blob.indexOf('sign in')>=0 || blob.indexOf('log in')>=0 || blob.indexOf('signin')>=0;
  }
  function watchKey(){
    try { return (location.pathname||'') + (location.search||'') + (location.hash||''); }
    catch (e) { return ''; }
  }
  function collect(){
    var root = findRoot();
    var lines = root ? linesUnder(root) : [];
    var lyrics = lyricLines(lines);
    var pageLines = document.body ? linesUnder(document.body) : lines;
    var meta = readMeta(pageLines);
    var text = lyrics.join('\n');
    var sign = gate() && countHeaders(lyrics) === 0;
    if (sign) text = '';
    return {text:text, href:'', authors:meta.authors||'', songNumber:meta.number||'', key:meta.key||'', copyright:liftedCopyright||'', signIn:!!sign, hasTab:!!findTab()};
  }
  if (!document.body){
    return JSON.stringify({text:'', href:'', authors:'', songNumber:'', key:'', signIn:false, hasTab:false});
  }
  var key = watchKey();
  if (window.__swWatch !== key){
    window.__swWatch = key;
    window.__swReady = '';
    window.__swClicked = null;
    window.__swExpanded = null;
    if (window.__swObs){ try { window.__swObs.disconnect(); } catch (e) {} window.__swObs = null; }
  }
  function publish(obj){
    var link = document.querySelector('a[href*=""viewlyrics""], a[href*=""ViewLyrics""]');
    obj.href = link && link.href ? link.href : '';
    if (obj.signIn) obj.text = '';
    var json = JSON.stringify(obj);
    if (obj.text) window.__swReady = json;
    return json;
  }
  var expandedNow = false;
  var expand = findExpand();
  if (expand && window.__swExpanded !== key && typeof expand.click === 'function'){
    window.__swExpanded = key;
    expandedNow = true;
    try { expand.click(); } catch (e) {}
  }
  var fresh = collect();
  if (expandedNow && findExpand()){
    fresh.text = '';
  }
  if (!fresh.text){
    var tab = findTab();
    if (tab){
      fresh.hasTab = true;
      var selected = tab.getAttribute('aria-selected') === 'true' || tab.getAttribute('aria-pressed') === 'true';
      if (!selected && window.__swClicked !== key && typeof tab.click === 'function'){
        window.__swClicked = key;
        try { tab.click(); } catch (e) {}
        fresh = collect();
        fresh.hasTab = true;
      }
    }
  }
  if (fresh.text || fresh.signIn) return publish(fresh);
  if (!window.__swObs && document.documentElement && typeof MutationObserver === 'function'){
    try {
      window.__swObs = new MutationObserver(function(){
        try {
          var again = collect();
          if (again.text && !again.signIn) window.__swReady = publish(again);
        } catch (e) {}
      });
      window.__swObs.observe(document.documentElement, {childList:true, subtree:true, characterData:true});
    } catch (e) { window.__swObs = null; }
  }
  if (window.__swReady) return window.__swReady;
  return publish(fresh);
})()";
    }
}
