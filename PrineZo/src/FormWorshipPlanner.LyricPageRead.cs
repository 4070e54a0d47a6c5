/*
 * Reads a song's lyrics from a SongSelect page shown in a WebView2 control, using two sources that
 * race each other. One source is an injected script that scrapes the lyric panel. The other is the
 * site's own lyrics file, started by an injected script that clicks Export > Download.
 * ReadLyricsFromAsync polls both sources in a loop. LyricDownloadWatch subscribes to
 * DownloadStarting, redirects the file to a temporary path, parses it and stores the read until
 * the loop takes it. The loop and the WebView event handlers share the watch's fields. Both
 * scripts keep state in window globals between calls, so a page's controls are clicked once rather
 * than on every poll. The watch must be attached before the first export script runs, and it is
 * detached on every exit path.
 */
using System.IO;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace PrineZo
{
    public partial class FormWorshipPlanner : Form
    {
        /// <summary>
        /// Reads the lyrics from the open SongSelect page. Each attempt first takes a download the
        /// page has already delivered, then polls the lyric panel and, until the download has been
        /// judged, drives the page's Export > Download control. Three attempts in a row that find no
        /// control settle a read that matches the song; after the last attempt the run waits briefly
        /// for the download and then settles on the page read.
        /// </summary>
        private async Task<SongSelectLyricRead> ReadLyricsFromAsync(CoreWebView2 core, int attempts, string expectedCcli, bool requirePageNumber)
        {
            // One watch belongs to exactly one read and is discarded with it.
            LyricDownloadWatch watch = new LyricDownloadWatch();
            // The watch checks a downloaded file against this number, so a file for another song
            // is not returned as this song's lyrics.
            watch.expectedCcli = expectedCcli;
            // There are at least 16 attempts, whatever the caller asks for. For example, attempts
            // 5 gives 16 and attempts 30 gives 30. With 400 ms between attempts, a run lasts at
            // least about 6 seconds plus script time unless it settles early.
            int tries = Math.Max(16, attempts);
            // This stays an empty read until the first poll succeeds, and it is kept unchanged
            // when a later poll throws.
            SongSelectLyricRead last = new SongSelectLyricRead();
            // These checks come before the handler is attached, so returning here needs no
            // cleanup.
            if (core == null || IsDisposed || _lyricFetchClosed)
            {
                return last;
            }

            // These restate the watch's starting values before the handler is attached. The
            // captured task completes when a download ends, either as a file or as an
            // interruption, and only the wait after the loop awaits it.
            watch.captured = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            watch.downloadState = string.Empty;
            watch.fileArrived = false;
            watch.judged = false;
            watch.downloaded = null;
            // The handler is attached before the first export script runs, so a download started
            // by that script's click is seen and redirected.
            core.DownloadStarting += watch.OnDownloadStarting;
            // Only the first warning of the whole run is logged. A page that fails on every
            // attempt therefore writes one line, not one per attempt.
            bool logged = false;
            // Counts consecutive export runs that found no control or returned nothing. Any other
            // state resets it to zero.
            int missed = 0;
            try
            {
                // Each pass first takes a finished download, then polls the page, then drives the
                // export control, and then checks for a download again.
                for (int attempt = 0; attempt < tries; attempt++)
                {
                    // Every await yields to the UI thread, where the form can close, so this is
                    // checked again on each attempt.
                    if (IsDisposed || _lyricFetchClosed)
                    {
                        // SettledFallback copies the watch's download state and arrival flag onto
                        // whichever read is returned.
                        return watch.SettledFallback(last);
                    }

                    // The downloaded file wins over the page read once it is on disk.
                    SongSelectLyricRead finished = watch.TakeDownloaded();
                    // TakeDownloaded clears the stored read, so a downloaded file is returned at
                    // most once.
                    if (finished != null)
                    {
                        return watch.SettledFallback(finished);
                    }
                    // Once a download has started, the export script is no longer run. A page read
                    // that settles as a match is then returned without waiting for the file. The
                    // final-attempt flag is passed as false here and as true after the loop.
                    if (watch.judged && SongSelectSongMatch.SettlePageRead(last, expectedCcli, false, requirePageNumber))
                    {
                        return watch.SettledFallback(last);
                    }

                    // A failed poll only logs a warning. The loop carries on with the previous
                    // page read and still tries the export control.
                    try
                    {
                        // ExecuteScriptAsync returns the script's value JSON-encoded. Because the
                        // script itself returns JSON.stringify output, raw is a JSON string
                        // literal wrapping the lyric object, and Parse turns that into a read.
                        string raw = await RunPageScriptAsync(core, LyricPollScript);
                        last = SongSelectLyrics.Parse(raw);
                        // The script blanks the text when it sees a login gate and no section
                        // headers. Neither polling nor downloading yields lyrics behind a login,
                        // so the run stops here.
                        if (last.SignIn)
                        {
                            return watch.SettledFallback(last);
                        }
                    }
                    catch (Exception poll)
                    {
                        // last is assigned only when both the script and Parse succeed, so an
                        // earlier good read survives a failing poll.
                        if (!logged)
                        {
                            logged = true;
                            SimpleFileLogger.LogWarning("Could not read lyrics from the SongSelect page. " + poll.Message);
                        }
                    }

                    // The export control is driven only until the first download starts. After
                    // that, clicks could start a second download.
                    if (!watch.judged)
                    {
                        try
                        {
                            // The export script returns one of download, menu, wait or none. It
                            // opens the menu on one call and clicks its Download item on a later
                            // one.
                            string exported = await RunPageScriptAsync(core, LyricExportScript);
                            // The value arrives JSON-quoted, so for example "\"menu\"" becomes
                            // menu.
                            string state = exported.Trim().Trim('"');
                            // An interrupted state recorded by the download handler is never
                            // overwritten, so the returned read still reports the interruption. An
                            // empty script result is recorded as empty.
                            if (watch.downloadState != "interrupted")
                            {
                                watch.downloadState = state.Length == 0 ? "empty" : state;
                            }

                            // Three scripts in a row with no control settle a matched read.
                            if (state == "none" || state.Length == 0)
                            {
                                // For example, the states none, none, menu, none give missed
                                // values of 1, 2, 0, 1, so they never settle. Three none results
                                // in a row give 3.
                                missed++;
                                // When the read does not settle, missed keeps growing, and each
                                // later none result tries to settle it again.
                                if (missed >= 3 && SongSelectSongMatch.SettlePageRead(last, expectedCcli, false, requirePageNumber))
                                {
                                    return watch.SettledFallback(last);
                                }
                            }
                            else
                            {
                                // A click or wait means the page still has a control in play, so
                                // the count starts over.
                                missed = 0;
                            }
                        }
                        catch (TimeoutException)
                        {
                            // This catches the 5-second limit from RunPageScriptAsync. A timeout
                            // of the poll script instead falls into the general catch above.
                            if (watch.downloadState != "interrupted")
                            {
                                watch.downloadState = "timeout";
                            }
                            if (!logged)
                            {
                                logged = true;
                                SimpleFileLogger.LogWarning("The SongSelect download script did not finish within 5 seconds.");
                            }
                        }
                        catch (Exception exported)
                        {
                            // Any other script failure is recorded as error, unless the download
                            // has already been interrupted.
                            if (watch.downloadState != "interrupted")
                            {
                                watch.downloadState = "error";
                            }
                            if (!logged)
                            {
                                logged = true;
                                SimpleFileLogger.LogWarning("Could not download lyrics from the SongSelect page. " + exported.Message);
                            }
                        }
                    }

                    // A click can start a download and finish it while the script is awaited.
                    // Checking again here picks up the file without another 400 ms delay.
                    SongSelectLyricRead arrived = watch.TakeDownloaded();
                    if (arrived != null)
                    {
                        return watch.SettledFallback(arrived);
                    }
                    // No delay follows the last attempt. The run goes straight to the final wait.
                    if (attempt + 1 < tries)
                    {
                        await Task.Delay(400);
                    }
                }
                // The extra wait happens only when no download has started. It gives the page up
                // to 2 seconds to start one, and ends early if the handler completes the captured
                // task.
                if (!watch.judged)
                {
                    await Task.WhenAny(watch.captured.Task, Task.Delay(TimeSpan.FromSeconds(2)));
                }
                // Picks up a file that finished during the final wait or during the last attempt.
                SongSelectLyricRead late = watch.TakeDownloaded();
                if (late != null)
                {
                    return watch.SettledFallback(late);
                }
                // The return value is not used. The page read is handed back whether or not it
                // settles, and true marks this as the final call.
                SongSelectSongMatch.SettlePageRead(last, expectedCcli, true, requirePageNumber);
                return watch.SettledFallback(last);
            }
            finally
            {
                // The handler sets ResultFilePath and Handled. Left attached, it would keep
                // redirecting later downloads on the same WebView into this abandoned watch.
                core.DownloadStarting -= watch.OnDownloadStarting;
            }
        }

        /// <summary>
        /// Runs a page script with a 5-second limit. It returns the script's JSON-encoded result or
        /// throws TimeoutException.
        /// </summary>
        private static async Task<string> RunPageScriptAsync(CoreWebView2 core, string script)
        {
            Task<string> running = core.ExecuteScriptAsync(script);
            // The script task is raced against a timer. Delay does not cancel the script, which
            // keeps running in the page.
            Task settled = await Task.WhenAny(running, Task.Delay(TimeSpan.FromSeconds(5)));
            if (settled != running)
            {
                // Before throwing, the still-running task is handed to ObserveScript.
                ObserveScript(running);
                throw new TimeoutException("The SongSelect page script did not finish within 5 seconds.");
            }
            // Awaiting again returns the result or rethrows the script's own exception to the
            // caller's catch.
            return await running;
        }

        private const string LyricPollScript = @"(function(){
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

        /// <summary>
        /// This script returns wait once a Download item has been clicked on this pathname.
        /// Otherwise it clicks a visible, non-popup item labelled Download or Download lyrics and
        /// returns download. If no such item exists and a menu was already opened, it returns wait.
        /// Otherwise it clicks a visible button whose label mentions export, share or download but
        /// is not exactly one such word. Failing that, it clicks the rightmost visible popup
        /// button, and returns menu. With nothing to click it returns none. The globals reset when
        /// the pathname changes, so a new song starts from the menu again.
        /// </summary>
        private const string LyricExportScript = @"(function(){
  function clean(s){ return (s||'').replace(/\s+/g,' ').trim(); }
  function labelOf(el){
    var bits = '';
    try { bits += ' ' + (el.getAttribute('aria-label')||''); } catch (e) {}
    try { bits += ' ' + (el.getAttribute('title')||''); } catch (e2) {}
    try { bits += ' ' + (el.innerText || el.textContent || ''); } catch (e3) {}
    return clean(bits);
  }
  function visible(el){
    if (!el || el.getAttribute('aria-hidden') === 'true') return false;
    var r = el.getBoundingClientRect();
    return r.width > 0 && r.height > 0;
  }
  function pathKey(){
    try { return location.pathname || ''; } catch (e) { return ''; }
  }
  var key = pathKey();
  if (window.__swDlPath !== key){
    window.__swDlPath = key;
    window.__swDlMenu = 0;
    window.__swDlClick = 0;
  }
  if (window.__swDlClick) return 'wait';
  function findDownload(){
    var nodes = document.querySelectorAll('[role=""menuitem""], [role=""option""], button, a');
    for (var i=0;i<nodes.length;i++){
      var pop = '';
      try { pop = nodes[i].getAttribute('aria-haspopup') || ''; } catch (e) { pop = ''; }
      if (pop) continue;
      if (!/^download(\s+lyrics)?$/i.test(labelOf(nodes[i]))) continue;
      if (!visible(nodes[i])) continue;
      return nodes[i];
    }
    return null;
  }
  var item = findDownload();
  if (item && typeof item.click === 'function'){
    window.__swDlClick = 1;
    try { item.click(); } catch (e) {}
    return 'download';
  }
  if (window.__swDlMenu) return 'wait';
  var scope = document.body;
  var article = document.querySelector('article');
  if (article && article.parentElement) scope = article.parentElement;
  var buttons = scope.querySelectorAll('button, [role=""button""]');
  var labeled = null;
  var popup = null;
  var popupRight = -1;
  for (var j=0;j<buttons.length;j++){
    var el = buttons[j];
    if (!visible(el)) continue;
    var name = labelOf(el);
    if (/export|share|download/i.test(name) && !/^(copy|print|download|share|email)$/i.test(name)) labeled = el;
    var pop = '';
    try { pop = (el.getAttribute('aria-haspopup')||'').toLowerCase(); } catch (e4) { pop = ''; }
    if (pop === 'menu' || pop === 'true' || pop === 'listbox'){
      var right = el.getBoundingClientRect().right;
      if (right >= popupRight){ popupRight = right; popup = el; }
    }
  }
  var menu = labeled || popup;
  if (menu && typeof menu.click === 'function'){
    window.__swDlMenu = 1;
    try { menu.click(); } catch (e5) {}
    return 'menu';
  }
  return 'none';
})()";

        /// <summary>
        /// Follows the lyrics file SongSelect's Export > Download starts during one lyric read: where it
        /// lands, whether it arrived, and the read made from it.
        /// </summary>
        private sealed class LyricDownloadWatch
        {
            /// <summary>
            /// Passed to SettlePageRead when a file arrives, so that a file for another song is
            /// dropped.
            /// </summary>
            public string expectedCcli = string.Empty;
            /// <summary>
            /// Completes with the file path when a download finishes, or with an empty string when
            /// it is interrupted or cannot start. TrySetResult keeps only the first outcome.
            /// Asynchronous continuations keep the awaiting loop from resuming inside a WebView
            /// event handler.
            /// </summary>
            public TaskCompletionSource<string> captured = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            /// <summary>
            /// Holds the export script's last state, or timeout, error or interrupted. Interrupted
            /// is never overwritten.
            /// </summary>
            public string downloadState = string.Empty;
            /// <summary>
            /// Set the first time the Completed state is seen. This keeps the file from being
            /// parsed twice, because Arrive runs both directly and from StateChanged.
            /// </summary>
            public bool fileArrived;
            /// <summary>True once a download has started, so the export control is not clicked again.</summary>
            public bool judged;
            /// <summary>
            /// The parsed read from a matching file, held until the loop takes it with
            /// TakeDownloaded.
            /// </summary>
            public SongSelectLyricRead? downloaded;

            /// <summary>
            /// Runs for every download the WebView starts while the read is attached. It takes each
            /// one as the lyrics file.
            /// </summary>
            public void OnDownloadStarting(object? sender, CoreWebView2DownloadStartingEventArgs e)
            {
                // Set before anything that can throw, so even a download that fails to start stops
                // further export clicks.
                judged = true;
                try
                {
                    // The file goes to a temporary path of its own; marking it handled keeps the
                    // WebView's download UI from showing.
                    string path = Path.Combine(Path.GetTempPath(), "songselect-lyrics-" + Guid.NewGuid().ToString("N") + ".txt");
                    e.ResultFilePath = path;
                    e.Handled = true;
                    // The operation is captured so the lambda reads its live state each time
                    // StateChanged fires.
                    var operation = e.DownloadOperation;
                    operation.StateChanged += (changedSender, args) => Arrive(operation.State, path);
                    // Checks the current state once directly, in case the download has already
                    // reached a state that raises no later event.
                    Arrive(operation.State, path);
                }
                catch (Exception ex)
                {
                    // Marks the download interrupted and completes captured, so the wait after the
                    // loop does not run its full 2 seconds for a download that will never arrive.
                    downloadState = "interrupted";
                    SimpleFileLogger.LogWarning("SongSelect lyrics download could not start. " + ex.Message);
                    captured.TrySetResult(string.Empty);
                }
            }

            private void Arrive(CoreWebView2DownloadState state, string path)
            {
                // An interrupted download gives no file. An empty result ends any pending wait,
                // and the loop then settles on the page read.
                if (state == CoreWebView2DownloadState.Interrupted)
                {
                    downloadState = "interrupted";
                    captured.TrySetResult(string.Empty);
                    return;
                }
                // Progress states are ignored. Only the first Completed state reaches the file.
                if (state != CoreWebView2DownloadState.Completed || fileArrived) return;
                fileArrived = true;
                try
                {
                    // The file is read and deleted from its own temporary path. ParseDownload
                    // builds the read from the plain text rather than from JSON.
                    SongSelectLyricRead read = SongSelectLyrics.ParseDownload(File.ReadAllText(path));
                    // The flag is set before settling, so a mismatched read would also carry it. A
                    // mismatched read is never stored, though.
                    read.FileArrived = true;
                    // A file for another song is settled as a mismatch, as a page read would be.
                    downloaded = SongSelectSongMatch.SettlePageRead(read, expectedCcli, true, false) ? read : null;
                    File.Delete(path);
                }
                catch (Exception ex)
                {
                    // When reading or parsing fails, downloaded stays null and the loop falls back
                    // to the page read, while fileArrived still reports that the file came.
                    SimpleFileLogger.LogWarning("SongSelect lyrics download could not be read. " + ex.Message);
                }
                // Completes with the path even when the file was for another song or could not be
                // read. The final wait only needs to know that the download ended.
                captured.TrySetResult(path);
            }

            /// <summary>The read made from the downloaded file, once; null while none has arrived.</summary>
            public SongSelectLyricRead? TakeDownloaded()
            {
                // Hands the stored read over and clears it, so repeated calls return it once and
                // then null.
                SongSelectLyricRead? read = downloaded;
                downloaded = null;
                return read;
            }

            /// <summary>The read handed back, carrying what happened to the download.</summary>
            public SongSelectLyricRead SettledFallback(SongSelectLyricRead read)
            {
                // A null read is handed back as is.
                if (read == null) return read!;
                // Overwrites whatever state the read carried with the watch's state, for example
                // download, none, timeout or interrupted.
                read.DownloadState = downloadState;
                // The OR keeps a file-based read's own flag, and marks a page read when a file
                // came but could not be used.
                read.FileArrived = read.FileArrived || fileArrived;
                return read;
            }
        }
    }
}
