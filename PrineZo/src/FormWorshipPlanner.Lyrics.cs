using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;

namespace PrineZo
{
    // The hidden SongSelect lyric page for songs that do not yet have lyrics.
    public partial class FormWorshipPlanner
    {
        // Works through the songs waiting for lyrics, one at a time. Only one pass
        // runs at a time. Stops when the window closes, the queue is paused, a
        // sign-in is needed or the hidden browser fails.
        private async Task PumpAsync()
        {
            if (_lyricPumpRunning)
            {
                return;
            }

            // The flag is set before the first await and cleared in finally, so a second call made
            // while a pass is suspended returns at once and the queue is never worked twice.
            _lyricPumpRunning = true;
            try
            {
                while (!_lyricFetchClosed && !IsDisposed && !_lyricQueue.IsPaused)
                {
                    SongSelectLyricRequest next = _lyricQueue.TryStartNext();
                    if (next == null)
                    {
                        break;
                    }

                    if (!SongStillNeedsLyrics(next.SongId))
                    {
                        _lyricQueue.Complete(next.SongId, SongSelectLyricFetchResult.Skipped, DateTime.UtcNow);
                        continue;
                    }

                    _status.Text = string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.Get("Worship_LyricFetchWorking"),
                        next.Title);

                    SongSelectLyricFetchResult result;
                    try
                    {
                        result = await FetchOneAsync(next).ConfigureAwait(true);
                    }
                    catch (Exception exception)
                    {
                        SimpleFileLogger.LogError($"SongSelect lyrics could not be read for \"{next.Title}\".", exception);
                        result = SongSelectLyricFetchResult.Error;
                    }

                    // After the await the form may have closed. Nothing more is saved or completed
                    // then, and the song is left started in the queue.
                    if (_lyricFetchClosed || IsDisposed)
                    {
                        return;
                    }

                    // The words are saved only when the page was judged Saved and accepted text
                    // was kept. The number check is made a second time here against the song asked
                    // for, because the page read may differ from what the request expected.
                    if (result == SongSelectLyricFetchResult.Saved && _hiddenLyricText.Length > 0)
                    {
                        // Save to the song that was asked for, and only when the page's
                        // number matches it.
                        WorshipSong saveInto = _librarySongs.Find(row => row.SongId == next.SongId);
                        bool expected = SongSelectSongMatch.PageNumberMatches(next.CcliNumber, _lastHiddenRead.SongNumber);

                        // Do not overwrite a song that already has lyrics or an author
                        // unless the page title looks like that same song.
                        bool titleClash = saveInto != null &&
                                          SongSelectSongMatch.LeaveExistingSong(
                                              saveInto.Title,
                                              _lastHiddenRead.Title,
                                              WorshipSongContent.HasUsableLyrics(saveInto.Lyrics),
                                              !string.IsNullOrWhiteSpace(saveInto.Author),
                                              SongSelectSlotTitles());

                        if (saveInto != null && expected && !titleClash)
                        {
                            if (!SaveImportedLyrics(saveInto, _hiddenLyricText, _lastHiddenRead, true))
                            {
                                result = SongSelectLyricFetchResult.Skipped;
                            }
                        }
                        else if (saveInto == null)
                        {
                            // The song was removed from the library while its page loaded, so
                            // there is nothing to save into.
                            result = SongSelectLyricFetchResult.Error;
                        }
                        else
                        {
                            SimpleFileLogger.LogWarning(
                                $"SongSelect lyrics were not saved. The open page is CCLI {SongSelectSongMatch.Digits(_lastHiddenRead.SongNumber)} and this song is CCLI {SongSelectSongMatch.Digits(next.CcliNumber)}.");
                            result = SongSelectLyricFetchResult.Skipped;
                        }
                    }

                    // The held text is cleared before the next song, so words from one page can
                    // never be saved into the following song.
                    _hiddenLyricText = string.Empty;
                    // Every started request is completed with its result before the pass stops for
                    // sign-in or browser trouble, so the queue does not keep a song marked as
                    // running.
                    _lyricQueue.Complete(next.SongId, result, DateTime.UtcNow);

                    if (result == SongSelectLyricFetchResult.SignIn)
                    {
                        ShowLyricNotice();
                        _status.Text = Strings.Get("Worship_LyricFetchNeedSignIn");
                        return;
                    }

                    if (result == SongSelectLyricFetchResult.Browser)
                    {
                        // A browser failure is noted and the pass stops. Other songs stay queued
                        // for a later pass.
                        _lyricBrowserBroken = true;
                        _status.Text = Strings.Get("Worship_SongSelectFailed");
                        return;
                    }

                    // A single failed or empty song only updates the status, and the loop goes on
                    // to the next song.
                    if (result == SongSelectLyricFetchResult.Error ||
                        result == SongSelectLyricFetchResult.Empty)
                    {
                        _status.Text = string.Format(
                            CultureInfo.CurrentCulture,
                            Strings.Get("Worship_LyricFetchFailed"),
                            next.Title);
                    }
                }
            }
            finally
            {
                _lyricPumpRunning = false;
            }
        }

        // Song slots on the plan whose library song still needs lyrics, one request
        // per library song. The song being imported right now is left out.
        private List<SongSelectLyricRequest> SongsNeedingLyrics()
        {
            List<SongSelectLyricRequest> found = new List<SongSelectLyricRequest>();
            // A library song used by several slots is queued once. The first song slot decides the
            // number and title used for it.
            HashSet<int> queued = new HashSet<int>();
            foreach (WorshipPlanItem item in _items)
            {
                if (!string.Equals(WorshipItemKinds.Normalize(item.Kind), "song", StringComparison.Ordinal))
                {
                    continue;
                }

                WorshipSong song = LibrarySongFor(item);
                // Add runs before the import check, so the song being imported is also marked as
                // seen and is not considered again from another slot.
                if (song == null || song.SongId <= 0 || !queued.Add(song.SongId) || song.SongId == _lyricImportSongId)
                {
                    continue;
                }

                string ccli = SongSelectSongMatch.FetchNumber(song.CcliNumber, item.CcliNumber);
                string title = (song.Title ?? string.Empty).Trim();
                if (title.Length == 0)
                {
                    title = CardTitle(item);
                }

                // A bad capture (a blank page, an error page or a sign-in gate) may
                // be fetched again.
                if (SongSelectLyrics.IsBadCapture(song.Lyrics))
                {
                    _lyricQueue.AllowRetry(song.SongId);
                }

                if (SongStillNeedsLyrics(song.SongId, item, ccli))
                {
                    found.Add(new SongSelectLyricRequest { SongId = song.SongId, CcliNumber = ccli, Title = title });
                }
            }

            return found;
        }

        // Same test for the first plan slot that uses the library song with this id.
        // False when no slot uses it.
        private bool SongStillNeedsLyrics(int songId)
        {
            // Only the first slot using the song is tested, matching the first song slot that
            // SongsNeedingLyrics used. Slot kind is not checked here.
            foreach (WorshipPlanItem item in _items)
            {
                WorshipSong song = LibrarySongFor(item);
                if (song == null || song.SongId != songId)
                {
                    continue;
                }

                string ccli = SongSelectSongMatch.FetchNumber(song.CcliNumber, item.CcliNumber);
                return SongStillNeedsLyrics(songId, item, ccli);
            }

            return false;
        }

        // Does this song slot's song still need lyrics fetched? Looks at the slide
        // text of the slot, the easyWorship library text when there is no slide,
        // and the lyrics the library song already has.
        private bool SongStillNeedsLyrics(int songId, WorshipPlanItem item, string number)
        {
            WorshipSong song = _librarySongs.Find(row => row.SongId == songId);
            if (song == null)
            {
                return false; // Removed from the song database
            }

            string title = (song.Title ?? string.Empty).Trim();
            if (title.Length == 0)
            {
                title = CardTitle(item);
            }

            string slide = SongSlide(item, title);
            // The easyWorship library text is searched only when the slot has no slide text.
            // Otherwise an empty string is passed.
            string inText = slide.Length == 0
                ? WorshipSongContent.LibraryLyrics(_easyLibrary.Text, title, number)
                : string.Empty;
            return SongSelectLyricQueue.NeedsLyrics(
                song.SongId,
                number,
                slide.Length > 0,
                inText,
                song.Lyrics);
        }

        private async Task<SongSelectLyricFetchResult> FetchOneAsync(SongSelectLyricRequest song)
        {
            if (!await EnsureLyricBrowserAsync().ConfigureAwait(true))
            {
                return SongSelectLyricFetchResult.Browser;
            }

            // Open the song's lyrics view in the hidden browser and read it.
            string address = SongSelectLyrics.ViewLyricsAddress(
                "https://songselect.ccli.com/songs/" + Uri.EscapeDataString(song.CcliNumber.Trim()));
            // An empty address counts as Empty rather than Error, so the status shows a failed
            // fetch but the run keeps going.
            if (address.Length == 0)
            {
                return SongSelectLyricFetchResult.Empty;
            }
            if (!await NavigateHiddenAsync(address).ConfigureAwait(true))
            {
                return SongSelectLyricFetchResult.Error;
            }
            SongSelectLyricFetchResult first = await JudgeHiddenPageAsync(song.CcliNumber)
                .ConfigureAwait(true);
            // Any result other than Empty, including Skipped and SignIn, is final for this song.
            // Only an empty read leads to the second page.
            if (first != SongSelectLyricFetchResult.Empty)
            {
                return first;
            }

            // No words on that page: try the lyrics view the page points to, once.
            string current = _lyricFetchPage?.CoreWebView2?.Source ?? string.Empty;
            // LyricsViewToOpen works from the current address and the last read. An empty answer
            // means there is no second page to try.
            string lyricsView = SongSelectLyrics.LyricsViewToOpen(current, _lastHiddenRead);
            if (lyricsView.Length > 0)
            {
                if (!await NavigateHiddenAsync(lyricsView).ConfigureAwait(true))
                {
                    return SongSelectLyricFetchResult.Error;
                }
                return await JudgeHiddenPageAsync(song.CcliNumber).ConfigureAwait(true);
            }

            return SongSelectLyricFetchResult.Empty;
        }

        // Reads the number and the words from the open SongSelect page, checks the
        // number, and says what happened. A page for another song is skipped.
        private async Task<SongSelectLyricFetchResult> JudgeHiddenPageAsync(string expectedCcli)
        {
            CoreWebView2 core = _lyricFetchPage?.CoreWebView2;
            // The page is read with 12 and the expected number, and the result is kept in
            // _lastHiddenRead for the save step and for logging.
            _lastHiddenRead = await ReadLyricsFromAsync(core, 12, expectedCcli, true).ConfigureAwait(true);
            if (_lyricFetchClosed || IsDisposed)
            {
                // A closed window is reported as Browser so the pass stops.
                return SongSelectLyricFetchResult.Browser;
            }

            // The page is skipped when the reader flagged a different number, or when both numbers
            // are present and do not match. A missing number on either side lets the page through
            // to Decide.
            if (_lastHiddenRead.NumberDisagrees ||
                (SongSelectSongMatch.HasNumber(expectedCcli) &&
                 SongSelectSongMatch.HasNumber(_lastHiddenRead.SongNumber) &&
                 !SongSelectSongMatch.PageNumberMatches(expectedCcli, _lastHiddenRead.SongNumber)))
            {
                SimpleFileLogger.LogWarning(
                    $"SongSelect lyrics were not saved. The open page is CCLI {SongSelectSongMatch.Digits(_lastHiddenRead.SongNumber)} and this song is CCLI {SongSelectSongMatch.Digits(expectedCcli)}.");
                _hiddenLyricText = string.Empty;
                return SongSelectLyricFetchResult.Skipped;
            }

            SongSelectPageProbe probe = await ReadProbeAsync(core).ConfigureAwait(true);
            // When the probe has no address, the browser's current source is used instead.
            if (probe.Href.Length == 0)
            {
                probe.Href = core?.Source ?? string.Empty;
            }

            SongSelectLyricFetchResult decision = SongSelectLyricQueue.Decide(
                _lastHiddenRead.Text,
                probe,
                _lastHiddenRead.SignIn);

            // Keep the accepted words only when they are to be saved.
            _hiddenLyricText = decision == SongSelectLyricFetchResult.Saved
                ? SongSelectLyrics.Accept(_lastHiddenRead.Text)
                : string.Empty;
            return decision;
        }

        // Makes the hidden browser ready: makes its host and the browser, and starts
        // it on the shared environment. False when the browser cannot start or the
        // window closed.
        private async Task<bool> EnsureLyricBrowserAsync()
        {
            if (_lyricFetchClosed || IsDisposed)
            {
                return false;
            }

            // An already started browser is reused for every song.
            if (_lyricFetchPage?.CoreWebView2 != null)
            {
                return true;
            }

            // One more try when the environment could be moved to a spare folder.
            Task<CoreWebView2Environment> environment = null;
            bool moved = false;
            while (true)
            {
                try
                {
                    if (_lyricFetchHost == null || _lyricFetchHost.IsDisposed)
                    {
                        // The host is a 1×1 panel sent to the back and kept visible, so the
                        // browser stays hidden behind the form but can still be laid out.
                        _lyricFetchHost = new Panel
                        {
                            Name = "PanelLyricFetchHost",
                            Visible = true,
                            Size = new Size(1, 1),
                            Location = new Point(0, 80),
                            TabStop = false,
                            AccessibleRole = AccessibleRole.None
                        };
                        _body.Controls.Add(_lyricFetchHost);
                        _lyricFetchHost.SendToBack();
                    }

                    if (_lyricFetchPage == null || _lyricFetchPage.IsDisposed)
                    {
                        _lyricFetchPage = new WebView2
                        {
                            Name = "WebViewLyricFetch",
                            Dock = DockStyle.Fill,
                            TabStop = false
                        };
                        // WebView2Release.Watch is called once for each newly made browser
                        // control.
                        WebView2Release.Watch(_lyricFetchPage);
                        _lyricFetchHost.Controls.Add(_lyricFetchPage);
                    }

                    if (!_lyricFetchHost.IsHandleCreated)
                    {
                        // WebView2 needs a window handle on its host before it starts.
                        _ = _lyricFetchHost.Handle;
                    }

                    environment = SharedWebViewEnvironment.GetAsync();
                    await _lyricFetchPage.EnsureCoreWebView2Async(await environment.ConfigureAwait(true)).ConfigureAwait(true);
                    // False when the form was disposed while the browser was starting.
                    return !IsDisposed && _lyricFetchPage.CoreWebView2 != null;
                }
                catch (Exception exception)
                {
                    if (!moved)
                    {
                        GraphicsWebView.Note(exception, "SongSelect lyrics", string.Empty);
                        if (_lyricFetchPage != null &&
                            SharedWebViewEnvironment.MoveToSpareFolder(environment, exception, "SongSelect lyrics"))
                        {
                            moved = true;
                            continue;
                        }
                    }
                    // After a failure that cannot be recovered, the environment task is forgotten.
                    SharedWebViewEnvironment.Forget(environment);
                    SimpleFileLogger.LogError("The hidden SongSelect lyric browser could not start.", exception);
                    return false;
                }
            }
        }

        // Opens a SongSelect page in the hidden browser and waits up to 25 seconds
        // for it. True when the page loaded; false when it failed, timed out or the
        // browser closed.
        private async Task<bool> NavigateHiddenAsync(string address)
        {
            CoreWebView2 core = _lyricFetchPage?.CoreWebView2;
            if (core == null || IsDisposed || _lyricFetchClosed)
            {
                return false;
            }

            // Continuations run asynchronously so that setting the result inside the
            // NavigationCompleted handler does not resume this method while the browser is still
            // raising its event.
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            ulong? navigationId = null;
            void Started(object sender, CoreWebView2NavigationStartingEventArgs e)
            {
                if (navigationId == null)
                {
                    navigationId = e.NavigationId;
                }
            }
            void Done(object sender, CoreWebView2NavigationCompletedEventArgs e)
            {
                if (navigationId == e.NavigationId)
                {
                    done.TrySetResult(e.IsSuccess);
                }
            }
            core.NavigationStarting += Started;
            core.NavigationCompleted += Done;
            try
            {
                core.Navigate(address);
            }
            catch (Exception exception)
            {
                core.NavigationStarting -= Started;
                core.NavigationCompleted -= Done;
                SimpleFileLogger.LogWarning($"SongSelect lyrics could not open the song page. {exception.Message}");
                return false;
            }

            // Only the first of the page load and the 25-second delay to finish is used. The delay
            // is not cancelled and simply runs out. A load that finishes after the timeout sets a
            // result that nothing reads, because the handler is removed just below.
            Task finished = await Task.WhenAny(done.Task, Task.Delay(TimeSpan.FromSeconds(25))).ConfigureAwait(true);
            // The handler is removed on every path after Navigate, so later loads of the same
            // browser never complete an old wait.
            core.NavigationStarting -= Started;
            core.NavigationCompleted -= Done;
            if (_lyricFetchClosed || IsDisposed || !ReferenceEquals(finished, done.Task))
            {
                return false; // Timed out. Move on to the next song.
            }

            return await done.Task.ConfigureAwait(true);
        }
    }
}
