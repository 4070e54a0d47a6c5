using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace PrineZo
{
    // Pulls lyric text back out of a SongSelect song page after the page has rendered.
    //
    // The page scripts below locate the lyrics region and flatten it to lines inside the
    // page; the same reading is also done here on captured HTML (ReadHtml), together with
    // the accept/reject gates for what was read.
    public static class SongSelectLyrics
    {
        // The rendered read is tried over this many round trips.
        public const int RenderWaitAttempts = 16;
        // The wait between two rendered reads.
        public const int RenderWaitMilliseconds = 400;
        // How many download attempts may come back without a file before giving up on it.
        public const int DownloadMissLimit = 3;
        // How many times a read is retried while collapsed lyrics have not been revealed.
        public const int HiddenReadAttempts = 12;

        // The page script the capture window runs (and can click a lyrics tab first).
        public const string ReadScript = """
            (function(){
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
                var nodes = document.querySelectorAll('button, a, [role="button"]');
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
                var selectors = ['.song-viewer.lyrics','.song-viewer-lyrics','[class*="song-lyrics"]','[class*="SongLyrics"]','[class*="lyrics-content"]','[data-testid*="lyric"]'];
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
                return match(document.querySelectorAll('[role="tab"]')) || match(document.querySelectorAll('button, a'));
              }
              function gate(){
                if (document.querySelector('input[type="password"]')) return true;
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
                var link = document.querySelector('a[href*="viewlyrics"], a[href*="ViewLyrics"]');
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
            })()
            """;

        // The page script that lets the driver download the file itself, rather than waiting
        // for the user: find the lyrics Export menu, click it, then click its Download Lyrics
        // item.
        public const string DownloadScript = """
            (function(){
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
                var nodes = document.querySelectorAll('[role="menuitem"], [role="option"], button, a');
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
              var buttons = scope.querySelectorAll('button, [role="button"]');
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
            })()
            """;

        // The page script that reads where the window has landed while it looks: the address,
        // the title and the start of the page text.
        public const string ProbeScript = """
            (function(){
              var href=location.href||'';
              var title=document.title||'';
              var body='';
              if(document.body){
                body=(document.body.innerText||'').replace(/\s+/g,' ').trim().slice(0,500);
              }
              return JSON.stringify({href:href, title:title, body:body});
            })()
            """;

        // Decode what a lyric script returned. A script's string result can arrive as a
        // JSON-quoted string; it is unpacked once, and anything else is read as it arrived.
        public static SongSelectLyricRead Parse(string scriptJson)
        {
            // A null or blank reply yields an empty read before any JSON work, so callers never
            // get null back from this method.
            string raw = (scriptJson ?? string.Empty).Trim();
            if (raw.Length == 0)
            {
                return new SongSelectLyricRead();
            }
            try
            {
                // Only a reply that starts with a quote is unwrapped, and only once; a reply that
                // is already an object goes straight to the second deserialization. A quoted empty
                // string unwraps to "", which then fails as JSON and lands in the catch below.
                if (raw.StartsWith('"'))
                {
                    raw = JsonSerializer.Deserialize<string>(raw) ?? string.Empty;
                }

                SongSelectLyricRead read = JsonSerializer.Deserialize<SongSelectLyricRead>(raw) ?? new SongSelectLyricRead();
                LiftTitle(read);
                return read;
            }
            catch (JsonException)
            {
                // Malformed JSON, including text that is not JSON at all, reads as nothing instead
                // of throwing; exceptions of any other type are not caught here.
                return new SongSelectLyricRead();
            }
        }

        // Tighten a captured body down to what is worth saving, or empty when it is not lyrics:
        // a twenty-character floor, sign-in phrases in a short read, and a single short line
        // are all refused.
        public static string Accept(string text)
        {
            // Line endings are folded to \n first so WithoutPageLinks can split lines. Page-link
            // rows go before the credits are stripped, and the result is trimmed before any length
            // test runs.
            string body = SongSelectCredits.WithoutLyricCredits(WithoutPageLinks((text ?? string.Empty)
                .Replace("\r\n", "\n", StringComparison.Ordinal)
                .Replace('\r', '\n'))).Trim();
            // The twenty-character floor is measured after page links and credits are gone, so a
            // read made up mostly of those can fall under it even when the raw text was long.
            if (body.Length < 20)
            {
                return string.Empty;
            }
            // Over-long text is cut at 20000 characters, possibly in the middle of a line, and the
            // cut text is what gets returned.
            if (body.Length > 20000)
            {
                body = body.Substring(0, 20000);
            }
            string lower = body.ToLowerInvariant();
            // Only a short read is vetoed by sign-in words: longer lyrics pages can still
            // mention "log in" in their navigation.
            if (body.Length < 400)
            {
                if (lower.Contains("sign in", StringComparison.Ordinal)
                    || lower.Contains("log in", StringComparison.Ordinal)
                    || lower.Contains("subscribe", StringComparison.Ordinal))
                {
                    return string.Empty;
                }
            }
            // A single line under 80 characters is not taken as a lyric body. 'Amazing grace how
            // sweet the sound' (33 characters, no newline) is refused, while the same words split
            // over two lines pass, because the total is still at least 20.
            if (body.IndexOf('\n') < 0 && body.Length < 80)
            {
                return string.Empty;
            }
            return body;
        }

        // True when what was captured is not clean lyrics: it carries a known bad phrase, a
        // page chrome line, or repeats itself whole.
        public static bool IsBadCapture(string text)
        {
            // An empty or whitespace-only capture is not called bad, so CountsAsSaved passes it on
            // to HasUsableLyrics for judgement.
            List<string> lines = NonEmptyLines(text);
            if (lines.Count == 0)
            {
                return false;
            }
            // The phrase test runs on the raw text, where \s+ also crosses line breaks, so 'Show
            // all' and 'lyrics' on two separate lines still match.
            if (BadCapturePhrase.IsMatch(text ?? string.Empty))
            {
                return true;
            }
            // Each line is tested whole against ChromeLine. A lyric line that merely contains
            // 'print' or 'share' is kept, but a line that is exactly 'Share' marks the capture
            // bad. 'click to copy' is the one pattern that matches anywhere in a line.
            foreach (string line in lines)
            {
                if (ChromeLine.IsMatch(line))
                {
                    return true;
                }
            }
            // Duplicated content -> the picker's text plus its lyrics. Clean lyrics never
            // repeat whole.
            return CollapseRepeats(lines).Count < lines.Count;
        }

        public static bool IsBadAuthor(string author)
        {
            // Author text is judged by the same phrase list as whole captures. An author field
            // that picked up toolbar words such as 'MultiTracks' counts as bad, and ApplyDetails
            // then lets a new author replace it.
            return BadCapturePhrase.IsMatch(author ?? string.Empty);
        }

        // Lyrics count as saved only when they are not a bad capture and are usable lyrics.
        public static bool CountsAsSaved(string lyrics)
        {
            // A bad capture is refused before the content check, so text that repeats itself whole
            // fails here even if its lines would count as usable.
            if (IsBadCapture(lyrics))
            {
                return false;
            }
            return WorshipSongContent.HasUsableLyrics(lyrics);
        }

        // The song's own lyrics view: SongSelect carries the lyrics at /lyrics and at
        // /viewlyrics on the song page. Empty when the address is not a song page.
        public static string ViewLyricsAddress(string page)
        {
            // Both the read's Href and the window address come through here, so relative and
            // absolute forms are handled alike. Anything not under /songs/ followed by 3 to 9
            // digits on the catalogue host gives empty.
            Uri address = SongUri(page);
            if (address == null)
            {
                return string.Empty;
            }
            // The trailing slash is trimmed first, so '/songs/1234567/title/' becomes
            // '/songs/1234567/title/viewlyrics' with no double slash. Query and fragment are
            // dropped in both branches, because only the authority and the path are rebuilt.
            string path = address.AbsolutePath.TrimEnd('/');
            if (IsLyricsPath(path))
            {
                return address.GetLeftPart(UriPartial.Authority) + path;
            }
            return address.GetLeftPart(UriPartial.Authority) + path + "/viewlyrics";
        }

        public static bool IsLyricsView(string page)
        {
            // Unlike ViewLyricsAddress, this also accepts a song page whose query or fragment
            // mentions lyrics. Such an address counts as already on the lyrics view, and
            // LyricsViewToOpen will not move away from it.
            Uri address = SongUri(page);
            if (address == null)
            {
                return false;
            }
            if (IsLyricsPath(address.AbsolutePath.TrimEnd('/')))
            {
                return true;
            }
            return (address.Query + address.Fragment).Contains("lyrics", StringComparison.OrdinalIgnoreCase);
        }

        // The address the worker should move the window to so the song's lyrics view is
        // shown: empty when the read already has what it needs or the window is already there.
        public static string LyricsViewToOpen(string currentAddress, SongSelectLyricRead read)
        {
            // No navigation is asked for in three cases: the read is a sign-in page, the page has
            // a lyrics tab for the reader script to click, or Accept already keeps the read's
            // text.
            if (read != null && (read.SignIn || read.HasLyricsTab || Accept(read.Text).Length > 0))
            {
                return string.Empty;
            }
            if (IsLyricsView(currentAddress))
            {
                return string.Empty;
            }
            // The link the script found on the page is preferred. When it is missing or is not a
            // song address, the current address is turned into its /viewlyrics form instead. A
            // null read also reaches this point and simply falls back.
            string view = ViewLyricsAddress(read?.Href);
            if (view.Length == 0)
            {
                view = ViewLyricsAddress(currentAddress);
            }
            if (view.Length == 0)
            {
                return string.Empty;
            }
            // The comparison ignores letter case and a trailing slash, so a window already at the
            // same view address is not sent there again.
            string stay = (currentAddress ?? string.Empty).Trim().TrimEnd('/');
            return string.Equals(view, stay, StringComparison.OrdinalIgnoreCase) ? string.Empty : view;
        }

        // A file from any other song is refused. Empty on either side agrees: a page that did
        // not carry its song number - signed out, nothing rendered yet - is not contradicted.
        public static bool SongNumberAgrees(string expected, string actual)
        {
            // Only the first run of 3 to 9 digits on each side is compared: 'CCLI Song # 1234567'
            // agrees with '1234567', while '1234567' and '7654321' do not. A longer digit run
            // contributes just its first nine digits.
            string wanted = Regex.Match(expected ?? string.Empty, @"\d{3,9}").Value;
            string found = Regex.Match(actual ?? string.Empty, @"\d{3,9}").Value;
            if (wanted.Length == 0 || found.Length == 0)
            {
                return true;
            }
            return string.Equals(wanted, found, StringComparison.Ordinal);
        }

        // Read a downloaded lyrics file: the key and the credits are lifted out of the text.
        // An empty read when the file carries no song number.
        public static SongSelectLyricRead ParseDownload(string fileText)
        {
            // Line endings are folded and a leading byte-order mark is dropped before anything
            // looks at line starts; otherwise the '^'-anchored label patterns could not match the
            // first line.
            string body = (fileText ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n');
            if (body.Length > 0 && body[0] == '\ufeff')
            {
                body = body.Substring(1);
            }
            // The key is taken out before the credit split, so the removed key lines never reach
            // SongSelectCredits.Separate or the saved lyrics.
            string withoutKey = TakeDefaultKey(body, out string key);
            SongSelectCredits.Lift credits = SongSelectCredits.Separate(withoutKey);
            // Without a song number in its credits, the whole read is discarded, key included, and
            // an empty read comes back.
            if (credits.SongNumber.Length == 0)
            {
                return new SongSelectLyricRead();
            }
            var read = new SongSelectLyricRead
            {
                Text = credits.Lyrics,
                Authors = credits.Authors,
                SongNumber = credits.SongNumber,
                Copyright = credits.Copyright,
                Key = key,
            };
            // LiftTitle runs the credit split a second time, this time on the already separated
            // lyrics, then takes the title line and expands the performance order.
            LiftTitle(read);
            return read;
        }

        // Copy what a read found onto the song: the title whenever there is one, the author
        // when the song has none or a bad one, and the other fields only where they are blank.
        public static void ApplyDetails(WorshipSong song, SongSelectLyricRead read)
        {
            // A sign-in read never touches the song, so a gate page cannot overwrite any field.
            if (song == null || read == null || read.SignIn)
            {
                return;
            }
            // The title wins whenever there is one, even over a title the song already has. It is
            // whitespace-collapsed, cut to 200 characters and trimmed again, in case the cut left
            // a trailing space.
            string title = Collapse(read.Title);
            if (title.Length > 200)
            {
                title = title.Substring(0, 200).Trim();
            }
            if (title.Length > 0)
            {
                song.Title = title;
            }
            // Authors are capped at 300 characters the same way, and they replace the song's
            // author only when that author is blank or fails IsBadAuthor.
            string author = Collapse(read.Authors);
            if (author.Length > 300)
            {
                author = author.Substring(0, 300).Trim();
            }
            if (author.Length > 0)
            {
                // The right author names overwrite a misread one.
                if (string.IsNullOrWhiteSpace(song.Author) || IsBadAuthor(song.Author))
                {
                    song.Author = author;
                }
            }
            // Only the first 3 to 9 digit run of the read's number is stored, and only into an
            // empty CcliNumber, so an existing number is never replaced by a read.
            string number = Regex.Match(read.SongNumber ?? string.Empty, @"\d{3,9}").Value;
            if (number.Length > 0 && string.IsNullOrWhiteSpace(song.CcliNumber))
            {
                song.CcliNumber = number;
            }
            string copyright = Collapse(read.Copyright);
            if (copyright.Length > 500)
            {
                copyright = copyright.Substring(0, 500).Trim();
            }
            if (copyright.Length > 0 && string.IsNullOrWhiteSpace(song.Copyright))
            {
                song.Copyright = copyright;
            }
            // The key passes through SongKeys.Normalize before the 32-character cap, and it is
            // stored only when the song has no key yet.
            string chartKey = SongKeys.Normalize(read.Key);
            if (chartKey.Length > 32)
            {
                chartKey = chartKey.Substring(0, 32).Trim();
            }
            if (chartKey.Length > 0 && string.IsNullOrWhiteSpace(song.SongKey))
            {
                song.SongKey = chartKey;
            }
        }

        // Read lyrics and song details out of a captured page's HTML, the way the page
        // script reads the live page.
        public static SongSelectLyricRead ReadHtml(string html)
        {
            // Mirrors the reader script's collect(). Meta comes from the text of the whole body,
            // lyrics come from the best-scoring element, and the sign-in gate counts only when
            // that element yields no section header.
            var read = new SongSelectLyricRead();
            if (string.IsNullOrWhiteSpace(html))
            {
                return read;
            }
            HtmlNode document = ParseHtml(html);
            // Hidden lines are revealed before any walk runs. LinesUnder skips elements that carry
            // the hidden attribute, so collapsed lyrics would otherwise be lost.
            RevealCollapsedLyrics(document);
            // A fragment without a body tag is read from the document root itself.
            HtmlNode body = FindTag(document, "body") ?? document;
            List<string> pageLines = LinesUnder(body);
            (string authors, string number, string key) = ReadMeta(pageLines);
            HtmlNode root = LyricsRoot(body);
            List<string> lyrics = LyricLines(LinesUnder(root));
            // Headers found in the lyrics outweigh sign-in signs: a page whose h1 mentions signing
            // in but which carries 'Verse 1' with its lines is still read.
            bool headed = lyrics.Exists(IsSectionHeader);
            // The title is looked up in the whole document because <title> belongs in <head>,
            // outside the body that the h1 lookup searches.
            string title = ElementText(FindTag(document, "title"));
            string heading = ElementText(FindTag(body, "h1"));
            bool gate = HasPassword(document) || ContainsSignIn(title) || ContainsSignIn(heading);
            read.Authors = authors;
            read.SongNumber = number;
            read.Key = key;
            // HasLyricsTab and Href feed LyricsViewToOpen, which uses them to decide whether the
            // window should move to the lyrics view.
            read.HasLyricsTab = HasLyricsTab(body);
            read.Href = FirstLyricsHref(body);
            read.SignIn = gate && !headed;
            // A sign-in read carries no text, matching the script, so nothing taken from a gate
            // page can pass Accept.
            read.Text = read.SignIn ? string.Empty : string.Join('\n', lyrics);
            LiftTitle(read);
            return read;
        }

        // Lift credits and the song title off the top of the lyric text, then put the
        // sections in singing order.
        public static void LiftTitle(SongSelectLyricRead read)
        {
            // Sign-in reads are left exactly as they are, text included.
            if (read == null || read.SignIn)
            {
                return;
            }
            // Page-link rows are removed before the credit split, so a toolbar row at the top
            // cannot be taken for the title.
            string text = WithoutPageLinks((read.Text ?? string.Empty)
                .Replace("\r\n", "\n", StringComparison.Ordinal)
                .Replace('\r', '\n'));
            SongSelectCredits.Lift credits = SongSelectCredits.Separate(text);
            // The text is replaced only when the split reports something removed. Each lifted
            // credit fills its field only where the read had nothing, so values read from the
            // page's meta area win over ones found inside the text.
            if (credits.Removed.Length > 0)
            {
                text = credits.Lyrics;
                read.Text = text;
                if (credits.Copyright.Length > 0 && string.IsNullOrWhiteSpace(read.Copyright))
                {
                    read.Copyright = credits.Copyright;
                }
                if (credits.Authors.Length > 0 && string.IsNullOrWhiteSpace(read.Authors))
                {
                    read.Authors = credits.Authors;
                }
                if (credits.SongNumber.Length > 0 && string.IsNullOrWhiteSpace(read.SongNumber))
                {
                    read.SongNumber = credits.SongNumber;
                }
            }
            // The scan skips blank and chrome lines, stops at the first section header and
            // remembers the first other line as the title. Lines between that title and the header
            // are not title candidates.
            string[] lines = text.Split('\n');
            int titleAt = -1;
            int headerAt = -1;
            for (int index = 0; index < lines.Length; index++)
            {
                string line = Collapse(lines[index]);
                if (line.Length == 0 || IsChromeLine(line))
                {
                    continue;
                }
                if (IsSectionHeader(line))
                {
                    headerAt = index;
                    break;
                }
                if (titleAt < 0)
                {
                    titleAt = index;
                }
            }
            // Without both a title line and a header, the text is kept whole and only reordered,
            // and Title stays whatever it was.
            if (titleAt < 0 || headerAt < 0)
            {
                read.Text = ExpandPerformanceOrder(read.Text);
                return;
            }
            string title = Collapse(lines[titleAt]);
            // A title line that looks like meta is not taken: an 'Authors' or 'Song Number' label,
            // a bare 3 to 9 digit number or a lone key letter such as 'G'. A line over 200
            // characters is not taken either.
            if (title.Length == 0 || title.Length > 200 || IsMeta(title))
            {
                read.Text = ExpandPerformanceOrder(read.Text);
                return;
            }
            // Blank lines, chrome lines and repeats of the title that sit before the first header
            // are skipped, so 'Amazing Grace', 'Amazing Grace', 'Verse 1' starts the body at
            // 'Verse 1'. The first other line, such as a subtitle, stops the skip and stays in the
            // body.
            int start = titleAt + 1;
            for (; start < headerAt; start++)
            {
                string line = Collapse(lines[start]);
                if (line.Length != 0 && !IsChromeLine(line) && !string.Equals(line, title, StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
            }
            read.Title = title;
            // Everything before start is dropped from the text, including any blank or chrome
            // lines above the title.
            read.Text = ExpandPerformanceOrder(string.Join('\n', lines.Skip(start)).Trim());
        }

        // One section of a folded lyric body.
        private sealed class LyricSection
        {
            /// <summary>
            /// Header holds the display wording from DisplayHeader, the target name of a repeat
            /// direction, or the string SongLyricCards.TryStored hands back. Times starts at one
            /// and is read only by RepeatTimes.
            /// </summary>
            public LyricSection(string header)
            {
                Header = header;
            }

            public string Header { get; set; }

            public List<string> Body { get; } = [];

            /// <summary>
            /// Times is clamped to 1..4 when it is used, and copies made from a section start back
            /// at one.
            /// </summary>
            public int Times { get; set; } = 1;

            // Spoken content survives as header plus words; any printed lyric line in
            // the section makes it an ordinary section.
            public bool LyricFree { get; set; }
        }

        // One HTML element reconstructed from the captured outerHTML. Tag is empty for a
        // text run, which then carries its decoded text in Text.
        private sealed class HtmlNode
        {
            /// <summary>
            /// Tag holds the lowercased name from TagName, 'document' for the parse root, and empty
            /// for a text run.
            /// </summary>
            public HtmlNode(string tag)
            {
                Tag = tag;
            }

            /// <summary>
            /// Text runs are built only through this method, which is how Text gets its value while
            /// it stays read-only outside the class.
            /// </summary>
            public static HtmlNode FromText(string text)
            {
                return new HtmlNode(string.Empty) { Text = text };
            }

            public string Tag { get; }

            public bool IsText => Tag.Length == 0;

            public string Text { get; private set; } = string.Empty;

            public List<HtmlNode> Children { get; } = [];

            /// <summary>
            /// Attribute names match without regard to case. When a tag repeats a name,
            /// ReadAttributes lets the last value win. A bare attribute such as hidden is stored
            /// with an empty value, so ContainsKey still finds it.
            /// </summary>
            public Dictionary<string, string> Attr { get; } = new(System.StringComparer.OrdinalIgnoreCase);
        }

        // Section headers as SongSelect spells them; the optional trailing number keeps
        // "Verse 1" together.
        private static readonly Regex SectionHeader = new Regex(
            @"^(intro|verse|pre[-\s]?chorus|chorus|post[-\s]?chorus|bridge|tag|refrain|vamp|interlude|instrumental|turnaround|channel|ending|outro|coda|hook|misc|spoken|repeat)(\s+\d+[a-z]?)?\s*:?$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Labels of the meta block above the lyrics. The \b keeps longer words out: 'Authors: …'
        /// and 'Default Key' match, 'Authorship' does not.
        /// </summary>
        private static readonly Regex MetaLabel = new Regex(
            @"^(authors?|song\s*number|default\s*key)\b",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        // "Default Key: A" - the key may sit in the same text run as the label or on a
        // following line.
        private static readonly Regex DefaultKeyLine = new Regex(
            @"^default\s*key\b[\s:\-–—]*(.*)$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        // "Default Key" with its value somewhere inside a longer line.
        private static readonly Regex EmbeddedKeyLine = new Regex(
            @"\bdefault\s*key\b[\s:\-–—]*(.+)$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        // A bare "Key: G" line. The word alone is not enough, so the value must also read
        // as a chart key.
        private static readonly Regex KeyHeaderLine = new Regex(
            @"^key\b\s*[:\-–—]\s*(.+)$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// A chart key as written on a page: a letter A–G, an optional sharp or flat (ASCII or the
        /// music signs), an optional 'm' and an optional slash bass. 'G', 'F#m' and 'Bb/D' pass;
        /// 'Major' does not. Case is ignored.
        /// </summary>
        private static readonly Regex KeyToken = new Regex(
            @"^[A-G](?:#|b|♯|♭)?m?(?:/[A-G](?:#|b|♯|♭)?m?)?$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// A lone key letter with an optional # or b. IsMeta uses it so that a bare 'G' line above
        /// the first header counts as part of the meta block. Case is ignored, so 'g' and 'bb'
        /// match too.
        /// </summary>
        private static readonly Regex KeyLine = new Regex(
            @"^[A-G](?:#|b)?$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// A line of 3 to 9 digits and nothing else, the shape of a song number standing on its own
        /// line.
        /// </summary>
        private static readonly Regex NumberLine = new Regex(
            @"^\d{3,9}$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        // SongSelect's toolbar names its content like links but stacks the words between
        // slashes.
        private static readonly HashSet<string> PageLinkTokens = new(
            ["chords", "chord", "chord chart", "chart", "lead", "lead sheet", "vocal", "vocals", "vocal sheet", "loop community", "multitracks", "multitrack", "general", "lyrics", "lyric sheet", "number chart"],
            System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The separators between toolbar labels. Spaces around a separator are consumed with it,
        /// so the parts come out bare.
        /// </summary>
        private static readonly Regex PageLinkSplit = new(
            @"\s*(?:/|\||•|·)\s*",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Whole-line chrome labels, the show/hide toggles and the copy/print/share commands. Every
        /// alternative is anchored to the whole line except 'click to copy', which matches
        /// anywhere.
        /// </summary>
        private static readonly Regex ChromeLine = new(
            @"^(lyrics|upgrade|songselect|search|info|text|font|undo|export|copy|menu|by ccli|print|download|share|full\s*screen)$|^show\s+(all|more|less|fewer)(\s+lyrics)?$|^(see|view)\s+all(\s+lyrics)?$|^(hide|collapse)(\s+lyrics)?$|^(copy|print|download|share|export)(\s+(lyrics|song|text|link))?$|click\s+to\s+copy",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        // The labels of the control that expands collapsed lyrics.
        private static readonly Regex ExpandLine = new(
            @"^show\s+(all|more)(\s+lyrics)?$|^(see|view)\s+all(\s+lyrics)?$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        // Phrases that only turn up when page chrome or a preview was captured instead of
        // the song's lyrics.
        private static readonly Regex BadCapturePhrase = new(
            @"click\s+to\s+copy|show\s+all\s+lyrics|show\s+less|worshiptools|open\s+in\s+rehearsal|multitracks|general\s*chords|lead\s*vocal|loop\s+community",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// The Authors label, with whatever follows it on the same line in group 1. A bare
        /// 'Authors' gives an empty group, and ReadMeta then gathers the names from the following
        /// lines.
        /// </summary>
        private static readonly Regex AuthorLine = new(
            @"^authors?\b[:\s]*(.*)$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// A song number written after its label on the same line. The closing \b refuses a digit
        /// run longer than nine, so a ten-digit number is not cut down to nine digits.
        /// </summary>
        private static readonly Regex SongNumberInline = new(
            @"\bsong\s*number\b[:\s]*(\d{3,9})\b",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// The same block list as the reader script, in lower case because TagName lowercases every
        /// tag. Each of these elements starts and ends its own line in LinesUnder.
        /// </summary>
        private static readonly HashSet<string> BlockTags = new(
            ["div", "p", "h1", "h2", "h3", "h4", "h5", "h6", "li", "section", "article", "header", "footer", "nav", "ul", "ol", "table", "tr", "td", "button", "main", "aside", "blockquote", "figcaption", "figure", "form", "address"],
            System.StringComparer.Ordinal);

        // Put a repeated chorus or verse back in front of the singer as often as SongSelect's
        // "Repeat" words and "x 3" / "3 x" suffixes say, while spoken-content sections keep
        // their one pass.
        public static string ExpandPerformanceOrder(string text)
        {
            // Credits are stripped before parsing, so the lines WithoutLyricCredits removes never
            // end up inside the last section's body.
            string body = SongSelectCredits.WithoutLyricCredits(text)
                .Replace("\r\n", "\n", StringComparison.Ordinal)
                .Replace('\r', '\n');
            // Whitespace-only input gives an empty string, not the original whitespace.
            if (body.Trim().Length == 0)
            {
                return body.Trim();
            }
            // A blank line anywhere in the input means the output separates every section by one
            // blank line; without one, the sections are written back to back.
            bool groupsApart = body.Contains("\n\n", StringComparison.Ordinal);
            var sections = new List<LyricSection>();
            var preamble = new List<string>();
            LyricSection current = null;

            // Each line is classed in order: a stored spoken card, then a section header, then a
            // repeat direction that names a section, then plain text. Blank lines are dropped
            // here, which is why spacing is rebuilt from groupsApart at the end.
            foreach (string input in body.Split('\n'))
            {
                string line = Collapse(input);
                // A line that SongLyricCards.TryStored accepts opens a section marked LyricFree,
                // headed by the string it hands back. The flag stays on only while no printed line
                // follows it.
                if (SongLyricCards.TryStored(line, out string spokenBody))
                {
                    current = new LyricSection(spokenBody) { LyricFree = true };
                    sections.Add(current);
                }
                else if (IsSectionHeader(line))
                {
                    // The header is stored in its display form with repeat marks removed, and its
                    // count from 'x 3' or '3x' becomes Times.
                    current = new LyricSection(DisplayHeader(line)) { Times = RepeatTimes(line) };
                    sections.Add(current);
                }
                else if (TryRepeatDirective(line, out string repeatTarget, out int repeatTimes))
                {
                    // A repeat direction becomes an empty section named after its target.
                    // IsPointer then treats it as a pointer, to be filled from an earlier section
                    // of that name.
                    current = new LyricSection(repeatTarget) { Times = repeatTimes };
                    sections.Add(current);
                }
                else if (line.Length > 0)
                {
                    // Text before the first section of any kind is preamble. It is written out
                    // first, unchanged and without a heading.
                    if (current == null)
                    {
                        preamble.Add(line);
                    }
                    else
                    {
                        current.Body.Add(line);
                        current.LyricFree = false;
                    }
                }
            }

            // Repeat counts are unfolded before pointers are filled, so each copy of an empty
            // 'Chorus x 3' is itself empty and receives the borrowed body in the passes below.
            sections = RepeatTimes(sections);
            // A pointer borrows the body of an earlier section with the same name: first the
            // latest one before it, then the first one in the song.
            var lyricBodies = new Dictionary<string, List<string>>(System.StringComparer.Ordinal);
            var lastLyricBodies = new Dictionary<string, List<string>>(System.StringComparer.Ordinal);
            // The first pass walks the song in order, so lastLyricBodies holds only bodies seen so
            // far. A 'Chorus' with lines A, then a 'Chorus' with lines B, then an empty 'Chorus'
            // gives the empty one lines B. A pointer never feeds either map.
            foreach (LyricSection section in sections)
            {
                string key = SectionKey(section.Header);
                if (IsPointer(section))
                {
                    if (lastLyricBodies.TryGetValue(key, out List<string> neighbour))
                    {
                        section.Body.Clear();
                        section.Body.AddRange(neighbour);
                    }
                }
                else if (section.Body.Count > 0)
                {
                    // Only the first body per name goes into lyricBodies, while lastLyricBodies is
                    // replaced each time. Both maps store copies, so later changes to a section's
                    // body do not alter what pointers borrow.
                    if (!lyricBodies.ContainsKey(key))
                    {
                        lyricBodies[key] = new List<string>(section.Body);
                    }
                    lastLyricBodies[key] = new List<string>(section.Body);
                }
            }
            // The second pass reaches pointers still left empty because no body of their name came
            // before them, such as a bare header ahead of the first full one, and gives them the
            // first body in the song. A pointer filled by the first pass now holds a real body and
            // no longer counts as a pointer.
            foreach (LyricSection section in sections)
            {
                if (IsPointer(section)
                    && lyricBodies.TryGetValue(SectionKey(section.Header), out List<string> neighbour))
                {
                    section.Body.Clear();
                    section.Body.AddRange(neighbour);
                }
            }
            // A bare Repeat borrows the nearest preceding section that has a body.
            for (int index = 0; index < sections.Count; index++)
            {
                // A generic Repeat also takes the header of the section it copies, so '[Repeat]'
                // after a bridge is written out as that bridge. With nothing earlier that has a
                // body, it stays a bare Repeat section.
                LyricSection section = sections[index];
                if (!IsPointer(section) || !IsGenericRepeat(section.Header))
                {
                    continue;
                }
                for (int back = index - 1; back >= 0; back--)
                {
                    if (sections[back].Body.Count > 0)
                    {
                        section.Header = sections[back].Header;
                        section.Body.Clear();
                        section.Body.AddRange(sections[back].Body);
                        break;
                    }
                }
            }

            // Returning sections are inserted only after pointers are filled, so the inserted
            // copies carry real bodies.
            sections = SingReturningSectionsAfterLaterVerses(sections);

            // Write the sections out, keeping a blank line between them when the text had
            // its groups apart.
            var expanded = new List<string>(preamble);
            foreach (LyricSection section in sections)
            {
                // No blank line goes in front of the first block written, so the output never
                // starts with one. With groupsApart set, a preamble is followed by a blank line
                // before the first section.
                if (groupsApart && expanded.Count > 0)
                {
                    expanded.Add(string.Empty);
                }
                // The heading line is whatever SongLyricCards.WrittenHeading makes of the header
                // together with the LyricFree flag.
                expanded.Add(SongLyricCards.WrittenHeading(section.Header, section.LyricFree));
                expanded.AddRange(section.Body);
            }
            return string.Join('\n', expanded).Trim();
        }

        // A section with no lyrics of its own - no body, a blank one, its own header again,
        // or just "repeat"/"again" - points at an earlier section. Spoken sections never do.
        private static bool IsPointer(LyricSection section)
        {
            // Spoken sections keep their one pass and are never filled from elsewhere, even when
            // they have no printed lines.
            if (section.LyricFree)
            {
                return false;
            }
            if (section.Body.Count == 0)
            {
                return true;
            }
            if (section.Body.Count != 1)
            {
                return false;
            }
            // A one-line body is stripped of brackets, parens, colons and spaces at both ends
            // before the tests. That makes '(repeat)', '[Again]' and ':' all mark the section as a
            // pointer, and so does a line that repeats the section's own name.
            string only = Collapse(section.Body[0]).Trim('[', ']', '(', ')', ':', ' ');
            if (only.Length == 0)
            {
                return true;
            }
            if (IsSectionHeader(only) && string.Equals(SectionKey(only), SectionKey(section.Header), StringComparison.Ordinal))
            {
                return true;
            }
            return Regex.IsMatch(only, @"^(repeat|again)$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }

        // Display keeps SongSelect's own section wording. Bracket and paren wrappers are
        // singer formatting around the section name; an actual word such as "Chorus" is
        // never stripped.
        private static string DisplayHeader(string line)
        {
            // Square brackets are always unwrapped; round brackets only when the inside, less any
            // repeat mark, is a section name. So '(Verse 1 x 3)' becomes 'Verse 1' while
            // '(softly)' stays '(softly)'. A trailing colon and a trailing repeat mark go last:
            // 'Chorus:' and 'Chorus x 2' both give 'Chorus'.
            string text = Collapse(line).Trim();
            if (text.Length >= 2 && text[..1] == "[" && text[^1..] == "]")
            {
                text = text[1..^1].Trim();
            }
            else if (text.Length >= 2 && text[..1] == "(" && text[^1..] == ")")
            {
                string inner = text[1..^1].Trim();
                if (SectionHeader.IsMatch(StripRepeatMark(inner)))
                {
                    text = inner;
                }
            }
            return StripRepeatMark(text.TrimEnd(':').Trim()).Trim();
        }

        // The native tag's own wording names its plays: "(Verse 1 x 3)", "(Verse 1 3x)"
        // or "[Chorus x 2]". Absent a count, one pass.
        private static int RepeatTimes(string line)
        {
            // The count has to end the line, allowing one closing paren after it: 'Chorus x 3' and
            // '(Verse 1 3x)' give 3, while 'Verse 1' gives 1. Counts are clamped to 1..4, so 'x 9'
            // plays four times and 'x 0' plays once.
            Match match = Regex.Match(
                Collapse(line),
                @"(?:x\s*(?<n>\d{1,2})|(?<n2>\d{1,2})\s*x)\s*\)?\s*$",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            if (!match.Success)
            {
                return 1;
            }
            // Group n is set by the 'x 3' form and n2 by the '3x' form; only one of them takes
            // part in any match.
            string digits = match.Groups["n"].Success && match.Groups["n"].Length > 0
                ? match.Groups["n"].Value
                : match.Groups["n2"].Value;
            if (!int.TryParse(digits, out int count))
            {
                return 1;
            }
            return Math.Clamp(count, 1, 4);
        }

        // Queue one extra copy of each section's lyric body per additional play. Free
        // pointers and spoken bodies are queued like any normal section.
        private static List<LyricSection> RepeatTimes(List<LyricSection> sections)
        {
            // Each section is kept once and followed by Times − 1 copies with the same header and
            // flag and their own copy of the body list. The copies have Times back at one.
            var expanded = new List<LyricSection>(sections.Count);
            foreach (LyricSection section in sections)
            {
                int times = Math.Clamp(section.Times, 1, 4);
                expanded.Add(section);
                for (int play = 1; play < times; play++)
                {
                    var copy = new LyricSection(section.Header) { LyricFree = section.LyricFree };
                    copy.Body.AddRange(section.Body);
                    expanded.Add(copy);
                }
            }
            return expanded;
        }

        // A "[Repeat Chorus]" / "(Again Verse 1 x 2)" direction names the section to sing
        // again and how often. Only a name that reads as a section header counts.
        private static bool TryRepeatDirective(string line, out string target, out int times)
        {
            // One bracket or paren wrapper is removed. The text must then start with 'repeat' or
            // 'again', optionally followed by 'the', and go on to name something. 'Repeat the
            // Chorus x 2' gives target 'Chorus' with 2 plays, while a bare 'Repeat' returns false
            // here and is handled as a header instead.
            target = string.Empty;
            times = 1;
            string text = Collapse(line).Trim();
            if (text.Length >= 2
                && ((text[..1] == "[" && text[^1..] == "]")
                    || (text[..1] == "(" && text[^1..] == ")")))
            {
                text = text[1..^1].Trim();
            }
            Match repeat = Regex.Match(
                text,
                @"^(?:repeat|again)(?:\s+the)?(?:\s+(?<name>.+))?$",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            if (!repeat.Success)
            {
                return false;
            }
            string named = repeat.Groups["name"].Value.Trim();
            if (named.Length == 0)
            {
                return false;
            }
            string display = DisplayHeader(named);
            if (!SectionHeader.IsMatch(display))
            {
                // Spoken "over this again" prose is material, not a section marker.
                return false;
            }
            target = display;
            times = RepeatTimes(named);
            return true;
        }

        // Once a returning section (Chorus, Bridge, ...) has been sung, it comes back after
        // each later verse, unless the text itself already returns to one right after the
        // verse group.
        private static List<LyricSection> SingReturningSectionsAfterLaterVerses(List<LyricSection> sections)
        {
            // Walks once, carrying lastReturning: the most recent unbroken run of returning
            // sections that had bodies. A new run replaces it as soon as the run begins, and
            // non-returning sections in between leave it in place for later verses.
            var expanded = new List<LyricSection>(sections.Count);
            var lastReturning = new List<LyricSection>();
            bool hasReturning = false;
            int index = 0;
            while (index < sections.Count)
            {
                LyricSection current = sections[index];
                if (IsReturningSection(current.Header))
                {
                    if (!hasReturning)
                    {
                        lastReturning = new List<LyricSection>();
                    }
                    if (current.Body.Count > 0)
                    {
                        lastReturning.Add(current);
                    }
                    hasReturning = true;
                    expanded.Add(current);
                    index++;
                    continue;
                }
                hasReturning = false;
                // Three kinds of section pass through untouched: those before the first returning
                // section, those that are not verses, and verses with no body.
                if (lastReturning.Count == 0 || !IsVerseLike(current.Header) || current.Body.Count == 0)
                {
                    expanded.Add(current);
                    index++;
                    continue;
                }

                // span ends the group of consecutive verses with bodies that starts at index.
                int span = index + 1;
                while (span < sections.Count && IsVerseLike(sections[span].Header) && sections[span].Body.Count > 0)
                {
                    span++;
                }
                // Keep an explicit return already in the text: a returning section right
                // after the verse group, or one later in the song.
                bool returningAfter = span < sections.Count && IsReturningSection(sections[span].Header);
                bool laterReturning = false;
                for (int search = span; search < sections.Count; search++)
                {
                    if (IsReturningSection(sections[search].Header))
                    {
                        laterReturning = true;
                        break;
                    }
                }
                int groupLength = span - index;
                // Worked cases. Verse 1, Chorus, Verse 2, Verse 3, Bridge becomes V1, C, V2, C,
                // V3, Bridge, because the Bridge already follows the group. Verse 1, Chorus, Verse
                // 2 at the end becomes V1, C, V2, C. Verse 1, Chorus, Verse 2, Interlude, Chorus
                // keeps V2 without an added chorus, because a later one comes back by itself.
                for (int verse = index; verse < span; verse++)
                {
                    expanded.Add(sections[verse]);
                    // Every verse but the last of the group gets the return; the last one
                    // only when the text does not already bring one back.
                    bool lastInGroup = verse == span - 1;
                    if (!lastInGroup || (!returningAfter && (groupLength > 1 || !laterReturning)))
                    {
                        foreach (LyricSection trigger in lastReturning)
                        {
                            expanded.Add(CopySection(trigger));
                        }
                    }
                }
                index = span;
            }
            return expanded;
        }

        /// <summary>
        /// Each inserted return gets its own LyricSection and body list instead of sharing the
        /// original's.
        /// </summary>
        private static LyricSection CopySection(LyricSection source)
        {
            var copy = new LyricSection(source.Header) { LyricFree = source.LyricFree };
            copy.Body.AddRange(source.Body);
            return copy;
        }

        private static bool IsReturningSection(string header)
        {
            // Keys come from SectionKey, so spacing, hyphens, brackets and repeat marks do not
            // matter: '[Pre-Chorus 2]' gives 'prechorus2' and counts. Intro, outro, interlude,
            // instrumental, coda, hook, spoken, misc, turnaround and verse headers are not
            // returning.
            string key = SectionKey(header);
            return key is "chorus" or "bridge" or "ending" or "repeat"
                || key is "prechorus" or "postchorus" or "refrain"
                || key is "channel" or "tag" or "vamp" or "again"
                || NumberedFamily(key, "chorus")
                || NumberedFamily(key, "prechorus")
                || NumberedFamily(key, "postchorus")
                || NumberedFamily(key, "bridge")
                || NumberedFamily(key, "refrain")
                || NumberedFamily(key, "tag")
                || NumberedFamily(key, "ending")
                || NumberedFamily(key, "vamp")
                || NumberedFamily(key, "channel")
                || NumberedFamily(key, "repeat");
        }

        private static bool IsVerseLike(string header)
        {
            // Only 'verse' and numbered verses such as 'verse2' or 'verse3a' open a group that
            // gets returns inserted.
            string key = SectionKey(header);
            return key == "verse" || NumberedFamily(key, "verse");
        }

        // Accept simple indexed sections only (chorus1, chorus2...). Free prose such as
        // "Chorus features orchestra" remains non-returning because of its suffix.
        private static bool NumberedFamily(string key, string name)
        {
            // The plain name is excluded here because callers test it on its own. 'chorus2' and
            // 'chorus1b' pass, while 'choruses' and 'chorusfeaturesorchestra' do not. 'prechorus2'
            // does not join the chorus family either, since it does not start with 'chorus'.
            if (!key.StartsWith(name, StringComparison.Ordinal) || key.Length == name.Length)
            {
                return false;
            }
            return Regex.IsMatch(key.Substring(name.Length), @"^\d+[a-z]?$", RegexOptions.CultureInvariant);
        }

        // A bare "Repeat" or "Again" header that names no section.
        private static bool IsGenericRepeat(string header)
        {
            // Only the bare words match after SectionKey normalises them, so '[Repeat]' and
            // 'Again:' qualify, but 'Repeat 2' gives 'repeat2' and does not.
            string key = SectionKey(header);
            return key == "repeat" || key == "again";
        }

        // Strip a trailing repeat count only when it is attached as repeat syntax, not
        // when the remaining words are prose ("Chorus x 3" and "(Verse 1 3x)" vs
        // "Chorus features orchestra").
        private static string StripRepeatMark(string text)
        {
            // Removes one trailing mark together with the spaces before it: '(repeat)', '(again)',
            // '(x2)', '(3x)', 'x 3' or '3x'. 'Chorus (repeat)' gives 'Chorus'.
            return Regex.Replace(
                text,
                @"\s*(?:\(\s*(?:repeat|again|x\s*\d{1,2}|\d{1,2}\s*x)\s*\)|x\s*\d{1,2}|\d{1,2}\s*x)\s*$",
                string.Empty,
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant).Trim();
        }

        private static string SectionKey(string header)
        {
            // The comparison key for sections is the display form with spaces and hyphens removed,
            // in lower case. 'Pre-Chorus 1', '[Pre Chorus 1]' and 'prechorus 1:' all share
            // 'prechorus1'.
            string display = DisplayHeader(header);
            return Regex.Replace(display, @"[\s\-]+", string.Empty).ToLowerInvariant();
        }

        // Decode ProbeScript's reply; garbage decodes to an empty probe, not a crash.
        public static SongSelectPageProbe ParseProbe(string scriptJson)
        {
            // Follows the same unwrap-once rule as Parse, but the probe is returned as decoded,
            // with no further cleanup.
            string raw = (scriptJson ?? string.Empty).Trim();
            if (raw.Length == 0)
            {
                return new SongSelectPageProbe();
            }
            try
            {
                if (raw.StartsWith('"'))
                {
                    raw = JsonSerializer.Deserialize<string>(raw) ?? string.Empty;
                }
                return JsonSerializer.Deserialize<SongSelectPageProbe>(raw) ?? new SongSelectPageProbe();
            }
            catch (JsonException)
            {
                return new SongSelectPageProbe();
            }
        }

        // The address leads: a redirected window can show the song picker underneath.
        public static bool IsSignInAddress(string address)
        {
            // Only absolute addresses are judged; a relative or unparsable one is not a sign-in
            // address.
            if (!Uri.TryCreate(address, UriKind.Absolute, out Uri link))
            {
                return false;
            }
            string host = link.Host;
            string path = link.AbsolutePath;
            // CCLI's identity host is a sign-in page wherever it is reached.
            if (host.Contains("identity.", StringComparison.OrdinalIgnoreCase)
                && host.Contains("ccli", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            // No other host counts as a sign-in address, whatever its path, so a /login path
            // elsewhere is not reported here; IsSignIn may still catch it by its words.
            if (!host.EndsWith("ccli.com", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // The path tests are substring matches, so '/account/login/callback' counts as well.
            return path.Contains("/login", StringComparison.OrdinalIgnoreCase)
                || path.Contains("/signin", StringComparison.OrdinalIgnoreCase)
                || path.Contains("/sign-in", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsSignIn(SongSelectPageProbe probe)
        {
            // The address decides first. Failing that, a body that Accept keeps, or one of 800
            // characters or more, is taken as real content and not a gate, even if it mentions
            // signing in.
            if (probe == null)
            {
                return false;
            }
            if (IsSignInAddress(probe.Href))
            {
                return true;
            }
            string body = (probe.Body ?? string.Empty).Trim();
            if (Accept(body).Length > 0 || body.Length >= 800)
            {
                return false;
            }
            // Only then do the sign-in words in the title or in the short body decide.
            string title = probe.Title ?? string.Empty;
            return ContainsSignIn(title) || ContainsSignIn(body);
        }

        private static bool ContainsSignIn(string text)
        {
            // Matching ignores case. 'signin' is one of the phrases, but 'login' without a space
            // is not.
            return text.Contains("sign in", StringComparison.OrdinalIgnoreCase)
                || text.Contains("log in", StringComparison.OrdinalIgnoreCase)
                || text.Contains("signin", StringComparison.OrdinalIgnoreCase);
        }

        // Drop the lines that are nothing but SongSelect's page links. When nothing matches,
        // the original text comes back unchanged.
        public static string WithoutPageLinks(string text)
        {
            // Null gives empty. When no line is dropped, the input comes back as given, with its
            // line endings and outer whitespace untouched; only a changed text is rejoined with \n
            // and trimmed.
            string body = text ?? string.Empty;
            if (body.Length == 0)
            {
                return string.Empty;
            }
            string normalized = body.Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n');
            string[] lines = normalized.Split('\n');
            bool stripped = false;
            var kept = new List<string>(lines.Length);
            foreach (string line in lines)
            {
                if (IsPageLinkLine(line))
                {
                    stripped = true;
                    continue;
                }
                kept.Add(line);
            }
            return stripped ? string.Join("\n", kept).Trim() : body;
        }

        private static bool IsChromeLine(string line)
        {
            // Chrome for the title scan and for LyricLines: either a whole-line toolbar label or a
            // row made only of page-link tokens.
            return ChromeLine.IsMatch(line) || IsPageLinkLine(line);
        }

        // True for a line that is nothing but labels for linked content - no line that contains lyrics.
        private static bool IsPageLinkLine(string line)
        {
            // A line longer than 160 characters is never a toolbar row. The line is split on /, |,
            // • and ·; every non-blank part must be a known token, and at least one must be
            // present. So 'Chords® / Lead Sheet / Vocal' is dropped, but 'Chords of grace / Lead'
            // is kept.
            string text = Collapse(line);
            if (text.Length == 0 || text.Length > 160)
            {
                return false;
            }
            string[] parts = PageLinkSplit.Split(text);
            bool sawLink = false;
            foreach (string part in parts)
            {
                if (!IsPageLinkToken(part))
                {
                    if (Collapse(part).Length != 0)
                    {
                        return false;
                    }
                }
                else
                {
                    sawLink = true;
                }
            }
            return sawLink;
        }

        private static bool IsPageLinkToken(string part)
        {
            // ® and ™ are removed before the lookup, and the set ignores case, so 'MultiTracks™'
            // and 'multitracks' both count.
            string token = Collapse(part).Replace("®", string.Empty, StringComparison.Ordinal).Replace("™", string.Empty, StringComparison.Ordinal).Trim();
            return token.Length > 0 && PageLinkTokens.Contains(token);
        }

        // A song detail page on the catalogue host.
        private static Uri SongUri(string page)
        {
            // Relative forms are resolved against the catalogue host written in the code. The
            // result must sit on a host ending with that name, and its path must start with
            // /songs/ followed by 3 to 9 digits and then a slash or the end.
            // '/songs/1234567/title' passes; '/songs/12' and '/search' do not.
            string text = (page ?? string.Empty).Trim();
            if (text.Length == 0 || !Uri.TryCreate(text, UriKind.RelativeOrAbsolute, out Uri uri))
            {
                return null;
            }
            Uri absolute = uri.IsAbsoluteUri ? uri : new Uri(new Uri("https://songselect.ccli.com"), uri);
            if (!absolute.Host.EndsWith("songselect.ccli.com", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return Regex.IsMatch(absolute.AbsolutePath, @"^/songs/\d{3,9}(/|$)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
                ? absolute
                : null;
        }

        /// <summary>
        /// Only the end of the path counts, compared without case:
        /// '/songs/1234567/title/ViewLyrics' qualifies, while a '/lyrics' earlier in the path does
        /// not.
        /// </summary>
        private static bool IsLyricsPath(string path)
        {
            return path.EndsWith("/viewlyrics", StringComparison.OrdinalIgnoreCase)
                || path.EndsWith("/lyrics", StringComparison.OrdinalIgnoreCase);
        }

        private static string Collapse(string text)
        {
            // Null becomes empty. Every whitespace run, line breaks included, becomes one space,
            // and both ends are trimmed; most line tests in this class run on this form.
            return (Regex.Replace(text ?? string.Empty, @"\s+", " ")).Trim();
        }

        private static bool IsSectionHeader(string line)
        {
            // The test runs on the display form, so '[Verse 1]', 'Chorus:' and 'Chorus x 2' are
            // headers. A line such as 'Verse one' is not, because the number must be written in
            // digits.
            string text = DisplayHeader(line);
            return text.Length > 0 && SectionHeader.IsMatch(text);
        }

        private static bool IsMeta(string line)
        {
            // Both callers apply this to lines above the first section header. There, labels, bare
            // numbers and bare key letters mark the meta block that is cut away.
            string text = Collapse(line);
            return MetaLabel.IsMatch(text) || NumberLine.IsMatch(text) || KeyLine.IsMatch(text);
        }

        // The lyric lines of a candidate: everything after the last meta line ahead of the
        // first section header, minus chrome, the key value and duplicates.
        private static List<string> LyricLines(List<string> lines)
        {
            // A candidate without any section header yields nothing, which also rules it out in
            // LyricsRoot.
            int first = lines.FindIndex(IsSectionHeader);
            if (first < 0)
            {
                return [];
            }
            // metaAt ends at the last meta line above the first header, so everything up to it is
            // cut: labels, values and any text between them. For 'Song Number', '1234567',
            // 'Default Key', 'G', 'Title', 'Verse 1', the body starts at 'Title'.
            int metaAt = -1;
            for (int index = 0; index < first; index++)
            {
                if (IsMeta(lines[index]))
                {
                    metaAt = index;
                }
            }
            var body = new List<string>();
            for (int index = metaAt + 1; index < lines.Count; index++)
            {
                // Chrome, and the value line under a bare 'Default Key' label, are dropped
                // anywhere in the candidate. Other meta-looking lines are dropped only above the
                // first header, so a lyric line such as 'A' inside a verse stays.
                if (IsChromeLine(lines[index]) || FollowsDefaultKey(lines, index))
                {
                    continue;
                }
                if (index < first && IsMeta(lines[index]))
                {
                    continue;
                }
                body.Add(lines[index]);
            }
            // Dedupe then collapses a candidate that was painted twice.
            return Dedupe(body);
        }

        private static List<string> NonEmptyLines(string text)
        {
            // Lines are collapsed before the empty test, so whitespace-only lines disappear and
            // the rest come back single-spaced.
            var lines = new List<string>();
            foreach (string raw in (text ?? string.Empty).Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n').Split('\n'))
            {
                string line = Collapse(raw);
                if (line.Length > 0)
                {
                    lines.Add(line);
                }
            }
            return lines;
        }

        // A candidate that repeats whole - the picker's text plus its lyrics - collapses back
        // to its first copy.
        private static List<string> CollapseRepeats(List<string> lines)
        {
            // Tries each period from 1 up to half the count, skipping any that does not divide the
            // count evenly, and returns the first one the whole list repeats. [A,B,A,B,A,B] gives
            // [A,B]; [A,B,A] stays as it is. Comparison is exact and case-sensitive. A list with
            // no repeat comes back as the same instance, not a copy.
            for (int limit = lines.Count / 2, size = 1; size <= limit; size++)
            {
                if (lines.Count % size == 0)
                {
                    bool same = true;
                    for (int index = size; index < lines.Count; index++)
                    {
                        if (!string.Equals(lines[index], lines[index % size], StringComparison.Ordinal))
                        {
                            same = false;
                            break;
                        }
                    }
                    if (same)
                    {
                        return lines.GetRange(0, size);
                    }
                }
            }
            return lines;
        }

        // Collapse a candidate that repeats a whole run of sections: SongSelect can paint the
        // song twice on one page.
        private static List<string> DropDuplicateSections(List<string> lines)
        {
            // Splits the lines into those before the first header and header-led sections, then
            // applies the smallest-period test of CollapseRepeats at section level. Verse 1,
            // Chorus, Verse 1, Chorus keeps the first two; Verse 1, Chorus, Verse 2, Chorus has no
            // period and is kept whole.
            var head = new List<string>();
            var sections = new List<(string Header, List<string> Body)>();
            int index = 0;
            while (index < lines.Count && !IsSectionHeader(lines[index]))
            {
                head.Add(lines[index]);
                index++;
            }
            while (index < lines.Count)
            {
                string header = lines[index];
                var body = new List<string>();
                index++;
                while (index < lines.Count && !IsSectionHeader(lines[index]))
                {
                    body.Add(lines[index]);
                    index++;
                }
                sections.Add((header, body));
            }
            int count = sections.Count;
            int keep = count;
            int limit = count / 2;
            for (int size = 1; size <= limit; size++)
            {
                if (count % size != 0)
                {
                    continue;
                }
                bool match = true;
                for (int index2 = size; index2 < count; index2++)
                {
                    if (!SameSection(sections[index2], sections[index2 % size]))
                    {
                        match = false;
                        break;
                    }
                }
                if (match)
                {
                    keep = size;
                    break;
                }
            }
            var output = new List<string>(head);
            for (int index1 = 0; index1 < keep; index1++)
            {
                output.Add(sections[index1].Header);
                output.AddRange(sections[index1].Body);
            }
            return output;
        }

        private static bool SameSection((string Header, List<string> Body) left, (string Header, List<string> Body) right)
        {
            // Headers are compared by SectionKey, so '[Chorus]' and 'Chorus:' match, while bodies
            // must match line for line, exactly.
            if (!string.Equals(SectionKey(left.Header), SectionKey(right.Header), StringComparison.Ordinal))
            {
                return false;
            }
            if (left.Body.Count != right.Body.Count)
            {
                return false;
            }
            for (int index = 0; index < left.Body.Count; index++)
            {
                if (!string.Equals(left.Body[index], right.Body[index], StringComparison.Ordinal))
                {
                    return false;
                }
            }
            return true;
        }

        private static List<string> Dedupe(List<string> lines)
        {
            // Collapses in two steps. First the whole candidate, which catches a page whose title
            // and lyrics repeat together. Then the part from the first header on, line by line and
            // then section by section, which catches lyrics repeated under a single title. The
            // lines above the first header are kept once, unchanged.
            List<string> collapsed = CollapseRepeats(lines);
            int first = collapsed.FindIndex(IsSectionHeader);
            if (first < 0)
            {
                return collapsed;
            }
            List<string> head = collapsed.GetRange(0, first);
            List<string> body = DropDuplicateSections(CollapseRepeats(collapsed.GetRange(first, collapsed.Count - first)));
            head.AddRange(body);
            return head;
        }

        // The values above the lyrics: authors, song number and key.
        private static (string Authors, string Number, string Key) ReadMeta(List<string> lines)
        {
            // Scans every line of the body's text. Authors and key keep their first find, but the
            // song number is overwritten by each later match, so the last number on the page is
            // the one returned.
            string authors = string.Empty;
            string number = string.Empty;
            string key = string.Empty;
            for (int index = 0; index < lines.Count; index++)
            {
                string line = lines[index];
                if (authors.Length == 0)
                {
                    Match author = AuthorLine.Match(line);
                    if (author.Success)
                    {
                        // With nothing after the label, the following lines are taken as names, up
                        // to the next meta label or section header. Stray 'Author'/'Authors' lines
                        // are skipped and commas at the edges of each line are trimmed; with no
                        // such stop, gathering runs to the last line.
                        string rest = Collapse(author.Groups[1].Value);
                        if (rest.Length == 0)
                        {
                            var names = new List<string>();
                            for (int ahead = index + 1; ahead < lines.Count; ahead++)
                            {
                                if (MetaLabel.IsMatch(lines[ahead]) || IsSectionHeader(lines[ahead]))
                                {
                                    break;
                                }
                                string name = lines[ahead].Trim().Trim(',', ' ');
                                if (name.Length > 0
                                    && !name.Equals("author", StringComparison.OrdinalIgnoreCase)
                                    && !name.Equals("authors", StringComparison.OrdinalIgnoreCase))
                                {
                                    names.Add(name);
                                }
                            }
                            rest = string.Join(", ", names);
                        }
                        authors = CleanAuthors(rest);
                    }
                }
                Match numberLine = SongNumberInline.Match(line);
                if (numberLine.Success)
                {
                    number = numberLine.Groups[1].Value;
                }
                else if (Regex.IsMatch(line, @"^song\s*number$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
                {
                    // A bare 'Song Number' label takes the first 3 to 9 digit line among the next
                    // three lines.
                    for (int ahead = index + 1; ahead < lines.Count && ahead < index + 4; ahead++)
                    {
                        Match digits = NumberLine.Match(Collapse(lines[ahead]));
                        if (digits.Success)
                        {
                            number = digits.Value;
                            break;
                        }
                    }
                }
                if (key.Length == 0)
                {
                    // KeyOnLine is asked at every line until one of them gives a value.
                    key = KeyOnLine(lines, index);
                }
            }
            return (authors, number, key);

            // Cuts the text at the first 'song number', 'default key' or 'CCLI' and rejoins the
            // comma parts without blanks or stray labels. 'Name One, Name Two CCLI Song # 1234567'
            // becomes 'Name One, Name Two'.
            static string CleanAuthors(string text)
            {
                string cut = Regex.Split(
                    text ?? string.Empty,
                    @"\b(?:song\s*number|default\s*key|ccli)\b",
                    RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)[0];
                var kept = new List<string>();
                foreach (string pieceRaw in cut.Split(','))
                {
                    string piece = Collapse(pieceRaw);
                    if (piece.Length > 0 && !piece.Equals("author", StringComparison.OrdinalIgnoreCase)
                        && !piece.Equals("authors", StringComparison.OrdinalIgnoreCase))
                    {
                        kept.Add(piece);
                    }
                }
                return string.Join(", ", kept);
            }
        }

        // The performance key off one line: "Default Key: A" with its value on the same line
        // or the next, "Default Key" inside a longer line, or a bare "Key: G".
        private static string KeyOnLine(IReadOnlyList<string> lines, int index)
        {
            // The three forms are tried in order. A line that starts with 'Default Key' never
            // falls through to the embedded or 'Key:' forms, even when it finds no value.
            string line = Collapse(lines[index]);
            Match row = DefaultKeyLine.Match(line);
            if (row.Success)
            {
                string value = Collapse(row.Groups[1].Value);
                if (value.Length == 0)
                {
                    // A bare label looks at the next two lines, skipping blanks. The first
                    // non-blank one is the value, unless it is a label, a header or longer than 32
                    // characters, in which case there is no key.
                    for (int ahead = index + 1; ahead < lines.Count && ahead < index + 3; ahead++)
                    {
                        string next = Collapse(lines[ahead]);
                        if (next.Length == 0)
                        {
                            continue;
                        }
                        if (MetaLabel.IsMatch(next) || IsSectionHeader(next) || next.Length > 32)
                        {
                            break;
                        }
                        value = next;
                        break;
                    }
                }
                return value.Length > 0 && value.Length <= 32 ? value : string.Empty;
            }
            // Both label forms keep everything after the label, so 'Details Default Key: G' gives
            // 'G' and 'Default Key: G Tempo 72' gives 'G Tempo 72'; only the 32-character limit
            // applies.
            Match embedded = EmbeddedKeyLine.Match(line);
            if (embedded.Success)
            {
                string value = Collapse(embedded.Groups[1].Value);
                if (value.Length > 0 && value.Length <= 32)
                {
                    return value;
                }
            }
            // A bare 'Key' line needs a separator and a value that KeyToken accepts. 'Key: Bb'
            // counts; 'Key: changes' and 'Keys' do not.
            Match headerless = KeyHeaderLine.Match(line);
            if (!headerless.Success)
            {
                return string.Empty;
            }
            string candidate = Collapse(headerless.Groups[1].Value);
            return candidate.Length > 0 && candidate.Length <= 32 && KeyToken.IsMatch(candidate) ? candidate : string.Empty;
        }

        // Take the key lines out of a file's text and hand the first key found back on its
        // own; the text is returned unchanged when no key line was dropped.
        private static string TakeDefaultKey(string text, out string key)
        {
            // A text that does not contain the letters 'key' anywhere is returned untouched,
            // without a line scan.
            key = string.Empty;
            if (text.Length == 0 || text.IndexOf("key", StringComparison.OrdinalIgnoreCase) < 0)
            {
                return text;
            }
            string normalized = text.Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n');
            string[] raw = normalized.Split('\n');
            var drop = new bool[raw.Length];
            bool dropped = false;
            for (int index = 0; index < raw.Length; index++)
            {
                // The first value found becomes the key, whichever form it came in. Later key
                // lines are still removed, but their values are ignored.
                string value = KeyOnLine(raw, index);
                if (value.Length == 0)
                {
                    continue;
                }
                if (key.Length == 0)
                {
                    key = value;
                }
                string line = Collapse(raw[index]);
                // Only lines that begin with 'Default Key' or 'Key:' are removed. A line that
                // mentions the key in the middle of other words gives its value but stays in the
                // text.
                if (!DefaultKeyLine.IsMatch(line) && !KeyHeaderLine.IsMatch(line))
                {
                    continue;
                }
                drop[index] = true;
                dropped = true;
                // When the label stood alone, its value line within the next two lines is removed
                // too, but only if that line reads exactly as the value: 'Default Key' followed by
                // 'G' loses both lines.
                if (DefaultKeyLine.IsMatch(Collapse(raw[index]))
                    && Collapse(DefaultKeyLine.Match(Collapse(raw[index])).Groups[1].Value).Length == 0)
                {
                    for (int ahead = index + 1; ahead < raw.Length && ahead < index + 3; ahead++)
                    {
                        string next = Collapse(raw[ahead]);
                        if (next.Length == 0)
                        {
                            continue;
                        }
                        if (next == value)
                        {
                            drop[ahead] = true;
                        }
                        break;
                    }
                }
            }
            // If nothing was removed, the text comes back as given, untrimmed; otherwise the
            // remaining lines are rejoined and trimmed.
            if (!dropped)
            {
                return text;
            }
            var kept = new List<string>(raw.Length);
            for (int index = 0; index < raw.Length; index++)
            {
                if (!drop[index])
                {
                    kept.Add(raw[index]);
                }
            }
            return string.Join('\n', kept).Trim();
        }

        // True for the value line that follows a bare "Default Key" label.
        private static bool FollowsDefaultKey(IReadOnlyList<string> lines, int index)
        {
            // Looks back past blank lines to the nearest non-blank one, which must read exactly
            // 'Default Key' in any case. 'Default Key:' with a colon does not match, so its value
            // line is kept.
            for (int back = index - 1; back >= 0; back--)
            {
                string text = Collapse(lines[back]);
                if (text.Length == 0)
                {
                    continue;
                }
                return text.Equals("default key", StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        // The element whose lyric lines carry the most section headers, preferring a title
        // line and then the shortest text.
        private static HtmlNode LyricsRoot(HtmlNode body)
        {
            // Every element is scored by running LinesUnder and LyricLines on it. More headers
            // win. On a tie, a candidate whose first lyric line is not a header (a title line)
            // wins. After that the shorter text wins, which picks the tightest wrapper over an
            // ancestor carrying the same sections plus extra text.
            HtmlNode best = null;
            int bestHeaders = 0;
            int bestLen = 0;
            bool bestTitle = false;
            void Consider(HtmlNode el)
            {
                if (el.IsText || el.Tag is "script" or "style" or "noscript" or "svg")
                {
                    return;
                }
                var rows = LinesUnder(el);
                List<string> lyrics = LyricLines(rows);
                int headers = 0;
                int content = 0;
                foreach (string text in lyrics)
                {
                    if (IsSectionHeader(text))
                    {
                        headers++;
                    }
                    else
                    {
                        content++;
                    }
                }
                // An element needs at least one header and one other line to be a candidate, so a
                // lone header with no lyrics never wins.
                if (headers < 1 || content < 1)
                {
                    return;
                }
                bool title = lyrics.Count > 0 && !IsSectionHeader(lyrics[0]);
                int len = string.Join('\n', lyrics).Length;
                bool better = best == null
                    || headers > bestHeaders
                    || (headers == bestHeaders && title && !bestTitle)
                    || (headers == bestHeaders && title == bestTitle && len < bestLen);
                if (!better)
                {
                    return;
                }
                best = el;
                bestHeaders = headers;
                bestLen = len;
                bestTitle = title;
            }
            // The body is scored first, and with no qualifying element at all, the body itself is
            // returned.
            Consider(body);
            foreach (HtmlNode node in Descendants(body))
            {
                Consider(node);
            }
            return best ?? body;
        }

        // A text walk like the page script's linesUnder: inline runs read as one line, block
        // elements start new lines, <br> breaks. Controls never get in.
        private static List<string> LinesUnder(HtmlNode root)
        {
            // Inline children share their parent's buffer, so '<span>Amazing</span> <b>grace</b>'
            // reads as one line. A block element flushes what came before it, reads its children
            // into a fresh buffer and flushes again. Newlines inside text runs split lines too;
            // each line is collapsed and blank ones are dropped.
            var lines = new List<string>();
            void Flush(StringBuilder buf)
            {
                string raw = buf.ToString();
                buf.Clear();
                foreach (string bit in raw.Split('\n'))
                {
                    string text = Collapse(bit);
                    if (text.Length > 0)
                    {
                        lines.Add(text);
                    }
                }
            }
            void Walk(HtmlNode node, StringBuilder buf)
            {
                if (node.IsText)
                {
                    buf.Append(node.Text);
                    return;
                }
                if (node.Tag is "script" or "style" or "noscript" or "svg")
                {
                    return;
                }
                // A control is skipped together with all its descendants, so text inside a button
                // or a hidden element never reaches the lines.
                if (IsControl(node))
                {
                    return;
                }
                if (node.Tag == "br")
                {
                    Flush(buf);
                    return;
                }
                bool block = BlockTags.Contains(node.Tag);
                if (block)
                {
                    Flush(buf);
                }
                StringBuilder local = block ? new StringBuilder() : buf;
                foreach (HtmlNode child in node.Children)
                {
                    Walk(child, local);
                }
                if (block)
                {
                    Flush(local);
                }
            }
            var start = new StringBuilder();
            Walk(root, start);
            Flush(start);
            return lines;
        }

        /// <summary>
        /// Form controls, toolbar/tab/menu roles, aria-hidden='true' and the hidden attribute all
        /// count as controls. A link counts only when its label (the aria-label, else its text) is
        /// a chrome label such as 'Print', so ordinary text links stay readable.
        /// </summary>
        private static bool IsControl(HtmlNode node)
        {
            if (node.IsText)
            {
                return false;
            }
            if (node.Tag is "button" or "input" or "select" or "textarea")
            {
                return true;
            }
            string role = Attr(node, "role");
            if (role.Equals("button", StringComparison.OrdinalIgnoreCase)
                || role.Equals("tab", StringComparison.OrdinalIgnoreCase)
                || role.Equals("tablist", StringComparison.OrdinalIgnoreCase)
                || role.Equals("toolbar", StringComparison.OrdinalIgnoreCase)
                || role.Equals("menu", StringComparison.OrdinalIgnoreCase)
                || role.Equals("menuitem", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (Attr(node, "aria-hidden").Equals("true", StringComparison.OrdinalIgnoreCase) || node.Attr.ContainsKey("hidden"))
            {
                return true;
            }
            if (node.Tag is "a" || role.Equals("link", StringComparison.OrdinalIgnoreCase))
            {
                string label = Attr(node, "aria-label");
                if (label.Length == 0)
                {
                    label = ElementText(node);
                }
                if (ChromeLine.IsMatch(Collapse(label)))
                {
                    return true;
                }
            }
            return false;
        }

        // Open collapsed lyrics in the parsed page: when an expand control is on the page,
        // every [hidden] attribute is removed so the walk reads the hidden lines too.
        private static void RevealCollapsedLyrics(HtmlNode root)
        {
            // Only the hidden attribute is removed; elements with aria-hidden='true' stay skipped.
            // Without an expand control, the tree is left as parsed.
            if (!HasExpandControl(root))
            {
                return;
            }
            foreach (HtmlNode node in WalkAll(root))
            {
                node.Attr.Remove("hidden");
            }
        }

        private static bool HasExpandControl(HtmlNode root)
        {
            // Looks at buttons, links and role='button' elements. Their aria-label, or their text
            // when there is none, is matched against 'Show all/more (lyrics)' and 'See/View all
            // (lyrics)'.
            foreach (HtmlNode node in WalkAll(root))
            {
                if (node.IsText || node.Tag is not "button" and not "a" && !Attr(node, "role").Equals("button", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string label = Attr(node, "aria-label");
                if (label.Length == 0)
                {
                    label = ElementText(node);
                }
                if (ExpandLine.IsMatch(Collapse(label)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A password input anywhere in the document, head included, marks a sign-in gate.
        /// </summary>
        private static bool HasPassword(HtmlNode root)
        {
            foreach (HtmlNode node in WalkAll(root))
            {
                if (node.Tag == "input" && string.Equals(Attr(node, "type"), "password", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks for a button, link or role='tab' element whose label is exactly 'Lyrics' in any
        /// case, as findTab does in the reader script.
        /// </summary>
        private static bool HasLyricsTab(HtmlNode root)
        {
            foreach (HtmlNode node in WalkAll(root))
            {
                if (node.IsText || (node.Tag is not "button" and not "a" && !string.Equals(Attr(node, "role"), "tab", StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                string label = Attr(node, "aria-label");
                if (label.Length == 0)
                {
                    label = ElementText(node);
                }
                if (string.Equals(Collapse(label), "lyrics", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The href is returned as written after entity decoding, possibly relative;
        /// ViewLyricsAddress resolves relative forms later.
        /// </summary>
        private static string FirstLyricsHref(HtmlNode root)
        {
            foreach (HtmlNode node in WalkAll(root))
            {
                if (node.Tag == "a" && Attr(node, "href").Contains("viewlyrics", StringComparison.OrdinalIgnoreCase))
                {
                    return Attr(node, "href");
                }
            }
            return string.Empty;
        }

        // All text of one element, whitespace collapsed.
        private static string ElementText(HtmlNode node)
        {
            // Script, style and svg content never becomes child nodes in ParseHtml, so it adds
            // nothing here. Text from hidden elements and controls does count.
            if (node == null)
            {
                return string.Empty;
            }
            var buf = new StringBuilder();
            void Rec(HtmlNode current)
            {
                if (current.IsText)
                {
                    buf.Append(current.Text);
                    return;
                }
                foreach (HtmlNode child in current.Children)
                {
                    Rec(child);
                }
            }
            Rec(node);
            return Collapse(buf.ToString());
        }

        /// <summary>
        /// A pre-order depth-first search that includes the root, so the first matching element in
        /// document order is returned.
        /// </summary>
        private static HtmlNode FindTag(HtmlNode root, string tag)
        {
            foreach (HtmlNode node in WalkAll(root))
            {
                if (string.Equals(node.Tag, tag, StringComparison.OrdinalIgnoreCase))
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Pre-order and recursive. The node itself is not included; WalkAll adds it.
        /// </summary>
        private static IEnumerable<HtmlNode> Descendants(HtmlNode node)
        {
            foreach (HtmlNode child in node.Children)
            {
                yield return child;
                foreach (HtmlNode deeper in Descendants(child))
                {
                    yield return deeper;
                }
            }
        }

        private static IEnumerable<HtmlNode> WalkAll(HtmlNode node)
        {
            yield return node;
            foreach (HtmlNode child in Descendants(node))
            {
                yield return child;
            }
        }

        /// <summary>
        /// A missing attribute reads as an empty string, so callers can compare without null
        /// checks.
        /// </summary>
        private static string Attr(HtmlNode node, string name)
        {
            return node.Attr.TryGetValue(name, out string value) ? value : string.Empty;
        }

        // Build an HTML element tree from the captured outerHTML. Enough for what the lyric
        // reader needs: tags, attributes, text runs, with void and raw-text elements kept
        // from swallowing the rest of the page.
        private static HtmlNode ParseHtml(string html)
        {
            // A single pass with a stack of open elements. Text between tags goes to the element
            // on top. An opening tag is added to that element and pushed, unless it is void or
            // written with '/>'. A closing tag pops back to its match.
            var root = new HtmlNode("document");
            var stack = new Stack<HtmlNode>();
            stack.Push(root);
            int position = 0;
            while (position < html.Length)
            {
                if (html[position] != '<')
                {
                    int next = html.IndexOf('<', position);
                    if (next < 0)
                    {
                        next = html.Length;
                    }
                    string text = Decode(html[position..next]);
                    if (text.Length > 0)
                    {
                        stack.Peek().Children.Add(HtmlNode.FromText(text));
                    }
                    position = next;
                    continue;
                }
                // Comments are skipped whole; an unclosed comment swallows the rest of the input.
                if (html.AsSpan(position).StartsWith("<!--", StringComparison.Ordinal))
                {
                    int end = html.IndexOf("-->", position, StringComparison.Ordinal);
                    position = end < 0 ? html.Length : end + 3;
                    continue;
                }
                // A '<' with no '>' after it ends the parse; the text before it is kept.
                int gt = html.IndexOf('>', position);
                if (gt < 0)
                {
                    break;
                }
                string inner = html[(position + 1)..gt].Trim();
                position = gt + 1;
                // Doctype and other '<!' declarations produce nothing, and so does an empty '<>'.
                if (inner.Length == 0 || inner.StartsWith('!'))
                {
                    continue;
                }
                bool closing = inner.StartsWith('/');
                string body = inner.Trim().TrimEnd('/').Trim();
                if (body.StartsWith('/'))
                {
                    body = body[1..].Trim();
                }
                string tag = TagName(body);
                if (tag.Length == 0)
                {
                    continue;
                }
                if (closing)
                {
                    // A close tag pops everything above its match, closing any elements left open
                    // inside it. A close tag with no open match pops back to the document root, so
                    // later content attaches there.
                    while (stack.Count > 1 && !string.Equals(stack.Peek().Tag, tag, StringComparison.Ordinal))
                    {
                        stack.Pop();
                    }
                    if (stack.Count > 1)
                    {
                        stack.Pop();
                    }
                    continue;
                }
                var node = new HtmlNode(tag);
                ReadAttributes(body, node);
                stack.Peek().Children.Add(node);
                // Void elements are never pushed, so a '<br>' written without a slash does not
                // swallow the text that follows.
                bool selfClosing = tag is "br" or "hr" or "img" or "wbr" or "input" or "meta" or "link" or "source";
                if (inner.EndsWith('/') || selfClosing)
                {
                    continue;
                }
                stack.Push(node);
                // Raw text: everything up to the matching close tag is skipped.
                if (tag is "script" or "style" or "svg")
                {
                    string marker = "</" + tag;
                    // For script, style and svg, the content is skipped by searching for '</tag'
                    // without regard to case and then moving past its '>'. If that close tag is
                    // missing, the rest of the input is skipped.
                    int end = html.IndexOf(marker, position, StringComparison.OrdinalIgnoreCase);
                    position = end < 0 ? html.Length : html.IndexOf('>', end) is int close && close >= 0 ? close + 1 : html.Length;
                    // The close tag was skipped with the content, so the element is closed here.
                    if (stack.Count > 1 && string.Equals(stack.Peek().Tag, tag, StringComparison.Ordinal))
                    {
                        stack.Pop();
                    }
                }
            }
            return root;
        }

        private static string TagName(string inner)
        {
            // Reads up to the first whitespace or slash and lowercases the result: 'DIV class=x'
            // gives 'div', and 'br/' gives 'br'. The result is empty when the text starts with
            // either character.
            int at = 0;
            while (at < inner.Length && !char.IsWhiteSpace(inner[at]) && inner[at] != '/')
            {
                at++;
            }
            return at == 0 ? string.Empty : inner[..at].ToLowerInvariant();
        }

        private static void ReadAttributes(string body, HtmlNode node)
        {
            // Skips the tag name, then reads each attribute as a name, an optional '=' and a
            // quoted or bare value. A bare attribute gets an empty value. A quoted value runs to
            // its matching quote, a bare one to the next whitespace.
            int at = 0;
            while (at < body.Length && !char.IsWhiteSpace(body[at]))
            {
                at++;
            }
            while (at < body.Length)
            {
                while (at < body.Length && char.IsWhiteSpace(body[at]))
                {
                    at++;
                }
                if (at >= body.Length)
                {
                    break;
                }
                int start = at;
                while (at < body.Length && body[at] != '=' && !char.IsWhiteSpace(body[at]) && body[at] != '/')
                {
                    at++;
                }
                string name = body[start..at];
                if (name.Length == 0)
                {
                    // A character that cannot start a name, such as '/' or '=', is stepped over
                    // one at a time, so the loop always moves forward.
                    at++;
                    continue;
                }
                while (at < body.Length && char.IsWhiteSpace(body[at]))
                {
                    at++;
                }
                string value = string.Empty;
                if (at < body.Length && body[at] == '=')
                {
                    at++;
                    while (at < body.Length && char.IsWhiteSpace(body[at]))
                    {
                        at++;
                    }
                    if (at < body.Length && (body[at] == '"' || body[at] == '\''))
                    {
                        char quote = body[at++];
                        int begin = at;
                        while (at < body.Length && body[at] != quote)
                        {
                            at++;
                        }
                        value = body[begin..at];
                        if (at < body.Length)
                        {
                            at++;
                        }
                    }
                    else
                    {
                        int begin = at;
                        while (at < body.Length && !char.IsWhiteSpace(body[at]))
                        {
                            at++;
                        }
                        value = body[begin..at];
                    }
                }
                // Values are entity-decoded, and a repeated name overwrites the earlier value.
                node.Attr[name] = Decode(value);
            }
        }

        /// <summary>
        /// Besides numeric references, only &amp;nbsp;, &amp;quot;, &amp;apos;, &amp;lt;, &amp;gt;
        /// and &amp;amp; are decoded; any other named entity stays as written. &amp;nbsp; becomes
        /// an ordinary space, which Collapse then merges with its neighbours.
        /// </summary>
        private static string Decode(string text)
        {
            text = Regex.Replace(text, @"&#x([0-9a-fA-F]+);", match =>
            {
                int code = System.Convert.ToInt32(match.Groups[1].Value, 16);
                // Code points above 0xFFFF and zero are left as written, since one char cannot
                // hold them; "&#x1F600;" stays literal.
                return code is > 0 and <= 0xFFFF ? ((char)code).ToString() : match.Value;
            });
            text = Regex.Replace(text, @"&#(\d+);", match =>
            {
                // int.Parse throws OverflowException on a decimal reference too long for an int,
                // such as "&#99999999999;"; the hex branch above has the same limit through
                // Convert.ToInt32.
                int code = int.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                return code is > 0 and <= 0xFFFF ? ((char)code).ToString() : match.Value;
            });
            // "&amp;" is decoded last so that "&amp;lt;" becomes "&lt;" and not "<". Decoding it
            // first would unwrap the text twice.
            return text
                .Replace("&nbsp;", " ", StringComparison.OrdinalIgnoreCase)
                .Replace("&quot;", "\"", StringComparison.OrdinalIgnoreCase)
                .Replace("&apos;", "'", StringComparison.OrdinalIgnoreCase)
                .Replace("&lt;", "<", StringComparison.OrdinalIgnoreCase)
                .Replace("&gt;", ">", StringComparison.OrdinalIgnoreCase)
                .Replace("&amp;", "&", StringComparison.OrdinalIgnoreCase);
        }
    }
}
