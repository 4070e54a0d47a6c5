/*
 * Ties the worship planner's plan lines to library songs by using the SongSelect page open in the
 * embedded WebView2 browser, and copies that page's lyrics into the library. Linking reads the
 * page heading, then looks for a row with the same number and title, then a row with that CCLI
 * number, then a number already held by another song, and finally reserves a new row. Failed
 * restores and prompt outcomes are recorded in _ccliStamp. Lyric imports share the fields
 * _lyricImportSongId, _lyricImportNumber and _lyricImportHop, which are set before the page is
 * shown and cleared once TryFinishLyricImport settles. In sample mode nothing is written to the
 * database, and new ids are the highest listed id plus one.
 */
using Microsoft.Web.WebView2;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;


namespace PrineZo
{
    /// <summary>
    /// The worship planner: finding plan songs on SongSelect and importing their lyrics into the library.
    /// </summary>
    public partial class FormWorshipPlanner : Form
    {
        // The song title shown on the open SongSelect page, or empty when none can be read.
        private async Task<string> SongSelectSongNameAsync()
        {
            // Tries up to ten times with a 300 ms pause between tries, so the delays add up to
            // about three seconds. If no try finds a heading that CleanSongName accepts, the
            // result is empty.
            for (var attempt = 0; attempt < 10; attempt++)
            {
                // The page and the form are checked again on every pass because each await can
                // resume after the view was closed or the form was disposed.
                var core = _songSelectPage?.CoreWebView2;
                if (core == null || IsDisposed) return string.Empty;
                try
                {
                    // The script returns the innerText of the first h1, or an empty string when
                    // there is none. ConfigureAwait(true) resumes on the UI thread, which is where
                    // the page and IsDisposed are read.
                    var raw = await RunPageScriptAsync(core,
                        "(function(){var h=document.querySelector('h1');return h?h.innerText:'';})()")
                        .ConfigureAwait(true);
                    // WebView2 hands back script results as JSON, so the string literal is
                    // deserialized before cleaning. A JSON null becomes empty.
                    var name = CleanSongName(System.Text.Json.JsonSerializer.Deserialize<string>(raw) ?? string.Empty);
                    if (name.Length > 0) return name;
                }
                catch (Exception ex)
                {
                    // Any script or parse failure ends the retries at once instead of waiting out
                    // the loop.
                    SimpleFileLogger.LogWarning("Could not read the song name from the SongSelect page. " + ex.Message);
                    return string.Empty;
                }
                await Task.Delay(300).ConfigureAwait(true);
            }
            return string.Empty;
        }
        // Collapses whitespace; a heading that belongs to SongSelect itself, or is too long, is not a song title.
        private static string CleanSongName(string text)
        {
            // Any run of spaces, tabs or newlines becomes one space. For example, "  Amazing\n
            // Grace " becomes "Amazing Grace".
            var name = System.Text.RegularExpressions.Regex.Replace(text ?? string.Empty, "\\s+", " ").Trim();
            // Rejects an empty heading, one that contains "SongSelect" anywhere in any case, one
            // that starts with "Free Chords", and one longer than 200 characters. Callers treat an
            // empty result as "no usable title", for example when deciding whether a stored title
            // may be replaced.
            return name.Length == 0
                   || name.IndexOf("SongSelect", StringComparison.OrdinalIgnoreCase) >= 0
                   || name.StartsWith("Free Chords", StringComparison.OrdinalIgnoreCase)
                   || name.Length > 200
                   ? string.Empty : name;
        }
        // True when the user chooses the song on the SongSelect page over the planned one.
        private bool ChooseSongSelectSong(string pageTitle, string number, string targetTitle)
        {
            var usePage = Strings.Get("Worship_SongSelectUsePage");
            var title = Strings.Get("Worship_SongSelectDifferentTitle");
            // The page title, the CCLI number and the planned title are passed as format arguments
            // in that order.
            var message = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("Worship_SongSelectDifferentMessage"), pageTitle, number, targetTitle);
            var keepSong = Strings.Get("Worship_SongSelectKeepSong");
            // While the SongSelect window is open, it owns the prompt so the prompt appears over
            // it.
            Form owner = SongSelectOpen ? _songSelectForm : this;
            var answer = FormPromptResponse.Show(title, message, usePage, false, "", keepSong, true, "", false, owner,
                true, false, "Worship_SongSelectUsePage_ToolTip", "Worship_SongSelectKeepSong_ToolTip", "", "", false, false);
            // Only an answer equal to the use-page caption returns true. The keep-song answer, or
            // any other return, gives false.
            return string.Equals(answer, usePage, StringComparison.Ordinal);
        }
        // Link the plan line to the library song for the open SongSelect page, adding one when needed.
        private void LinkSongSelectSong(WorshipPlanItem item, string number, string pageTitle)
        {
            // Looks first for a library row with this number and title, then for a kept row. Only
            // after that does it fall back to the library song for the number.
            var sameTitle = SongSelectSongMatch.SameTitleRow(_librarySongs, number, pageTitle)
                            ?? SongSelectSongMatch.SameTitleRow(_keptSongs, number, pageTitle);
            var library = sameTitle ?? SongByCcli(number);
            var unlinked = false;
            // Only a link to a song that is still on the library list is weighed here. A link to
            // an id missing from the list is handled as if the line had no link.
            if (item.SongId > 0 && _librarySongs.Exists(s => s.SongId == item.SongId))
            {
                // When the current link is neither the same-title row nor the CCLI song, the link
                // is judged before anything replaces it.
                if (library == null || library.SongId != item.SongId)
                {
                    // This cannot be null, because the Exists check above found the same id.
                    var linkedAway = _librarySongs.Find(s => s.SongId == item.SongId);
                    // When the match helper prefers the page song, the same-title row is restored
                    // and the line is moved onto it, skipping the rest.
                    if (sameTitle != null && SongSelectSongMatch.UsePageSong(item.SongId, sameTitle.SongId))
                    {
                        // A failed restore records RestoreFailed and returns with the line's link
                        // unchanged.
                        if (!RestoreRemovedSong(sameTitle)) { _ccliStamp = SongCcliLibraryStamp.RestoreFailed; return; }
                        KeepSongOnList(sameTitle);
                        item.SongId = sameTitle.SongId;
                        return;
                    }
                    // Decides whether the linked song must be left alone, judged by its title
                    // against the page title, whether it has usable lyrics and an author, and the
                    // template slot titles.
                    var leave = SongSelectSongMatch.LeaveExistingSong(
                        linkedAway.Title, pageTitle, WorshipSongContent.HasUsableLyrics(linkedAway.Lyrics),
                        !string.IsNullOrWhiteSpace(linkedAway.Author), SongSelectSlotTitles());
                    // The existing link stays when it is not to be left and its number equals the
                    // page number or is blank.
                    if (!leave
                        && (string.Equals(linkedAway.CcliNumber?.Trim(), number, StringComparison.Ordinal)
                            || string.IsNullOrWhiteSpace(linkedAway.CcliNumber)))
                    {
                        // Only an unusable stored title is replaced. For example, a title
                        // "SongSelect Home" cleans to empty and becomes the page title. This
                        // change is in memory only.
                        if (pageTitle.Length > 0 && CleanSongName(linkedAway.Title).Length == 0)
                            linkedAway.Title = pageTitle;
                        return;
                    }
                    // Otherwise the line is unlinked. Setting unlinked skips the same-title
                    // shortcut below, so RememberSongSelectSong decides the song afresh.
                    item.SongId = 0;
                    unlinked = true;
                }
            }
            if (sameTitle != null && !unlinked)
            {
                if (!RestoreRemovedSong(sameTitle))
                {
                    _ccliStamp = SongCcliLibraryStamp.RestoreFailed;
                    return;
                }
                // A kept row is put on the library list so later lookups by id find it.
                if (!_librarySongs.Exists(row => row.SongId == sameTitle.SongId)) _librarySongs.Add(sameTitle);
                item.SongId = sameTitle.SongId;
                return;
            }
            // A null here comes from a failed restore, a failed save or no song to reserve. In
            // that case the line keeps its current SongId, which is 0 if it was just unlinked.
            library = RememberSongSelectSong(number, pageTitle);
            if (library == null) return;
            item.SongId = library.SongId;
        }

        // Find or add the library song for the SongSelect page's number and title.
        private WorshipSong? RememberSongSelectSong(string number, string pageTitle)
        {
            var sameTitle = SongSelectSongMatch.SameTitleRow(_librarySongs, number, pageTitle)
                            ?? SongSelectSongMatch.SameTitleRow(_keptSongs, number, pageTitle);
            if (sameTitle == null)
            {
                // The CCLI song counts as the same song only when SameSong judges its title to
                // match the page title.
                var sameSong = SongByCcli(number);
                if (sameSong != null && SongSelectSongMatch.SameSong(sameSong.Title, pageTitle))
                    sameTitle = sameSong;
            }
            if (sameTitle != null)
            {
                if (!RestoreRemovedSong(sameTitle))
                {
                    _ccliStamp = SongCcliLibraryStamp.RestoreFailed;
                    return null;
                }
                if (!_librarySongs.Exists(row => row.SongId == sameTitle.SongId)) _librarySongs.Add(sameTitle);
                return sameTitle;
            }
            var numbered = SongByCcli(number);
            // A numbered row with a different title is still used unless LeaveExistingSong holds
            // it back.
            if (numbered != null && !SongSelectSongMatch.LeaveExistingSong(
                    numbered.Title,
                    pageTitle,
                    WorshipSongContent.HasUsableLyrics(numbered.Lyrics),
                    !string.IsNullOrWhiteSpace(numbered.Author),
                    SongSelectSlotTitles()))
            {
                if (!RestoreRemovedSong(numbered))
                {
                    _ccliStamp = SongCcliLibraryStamp.RestoreFailed;
                    return null;
                }
                // A blank or SongSelect-like title on the numbered row takes the page title in
                // memory.
                if (pageTitle.Length > 0 && CleanSongName(numbered.Title).Length == 0)
                    numbered.Title = pageTitle;
                if (!_librarySongs.Exists(row => row.SongId == numbered.SongId)) _librarySongs.Add(numbered);
                return numbered;
            }
            // A number already held by another song can settle the result here. claimed is null
            // when the prompt was closed, a restore failed or no row could be added, and that null
            // is returned.
            if (TryResolveClaimedCcli(number, pageTitle, out var claimed)) return claimed;
            // ReservePageSong gives back an existing row, which has a positive id, or a new row
            // that has no id yet.
            var song = SongSelectSongMatch.ReservePageSong(_librarySongs, number, pageTitle, SongSelectSlotTitles());
            if (song == null) return null;
            if (song.SongId > 0)
            {
                if (!RestoreRemovedSong(song))
                {
                    _ccliStamp = SongCcliLibraryStamp.RestoreFailed;
                    return null;
                }
                if (pageTitle.Length > 0 && CleanSongName(song.Title).Length == 0)
                    song.Title = pageTitle;
                return song;
            }
            // A new row is saved to get its id. A false save or an exception takes the row off
            // _librarySongs, so no unsaved row stays listed.
            if (!_sample)
            {
                try
                {
                    if (!WorshipPlannerDatabase.Instance.SaveSong(song))
                    {
                        _librarySongs.Remove(song);
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    _librarySongs.Remove(song);
                    SimpleFileLogger.LogError("Could not add the SongSelect song to the library.", ex);
                    return null;
                }
            }
            else
            {
                // Sample ids follow the highest id on the list. For example, listed ids 3 and 7,
                // plus the new row's 0, give 8.
                song.SongId = _librarySongs.Max(s => s.SongId) + 1;
            }
            return song;
        }

        /// <summary>
        /// Resets the per-check state. _ccliStamp starts as Stamped, and later paths overwrite it
        /// with their outcome. _withholdLyricCcliSongId is cleared so no song holds back its number
        /// from a lyric import.
        /// </summary>
        private void BeginCcliCheck()
        {
            _ccliStamp = SongCcliLibraryStamp.Stamped;
            _withholdLyricCcliSongId = 0;
        }

        // The SongSelect form for the picker to parent on when open, otherwise the planner.
        private Form SongSelectOwner()
            => SongSelectOpen && _songSelectForm != null ? _songSelectForm : this;

        /// <summary>
        /// Library rows come first, then kept rows. A song on both lists appears twice.
        /// </summary>
        private List<WorshipSong> KnownSongRows()
        {
            var rows = new List<WorshipSong>(_librarySongs.Count + _keptSongs.Count);
            rows.AddRange(_librarySongs);
            rows.AddRange(_keptSongs);
            return rows;
        }

        // Library records that carry this CCLI number; none in sample mode.
        private IReadOnlyList<WorshipSong> ReadStoredCcliRows(string number)
        {
            // Sample mode and blank numbers skip the database. A database failure is logged and
            // treated as no rows, so lookups carry on from the in-memory lists.
            if (_sample || string.IsNullOrWhiteSpace(number)) return Array.Empty<WorshipSong>();
            try
            {
                return WorshipPlannerDatabase.Instance.ListSongsByCcli(number);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not check the song library for this CCLI number.", ex);
                return Array.Empty<WorshipSong>();
            }
        }

        // True when the number is already on another library song and this page's song was settled here,
        // by linking that song or by asking the staff, instead of writing the number.
        private bool TryResolveClaimedCcli(string number, string pageTitle, out WorshipSong? song)
        {
            song = null;
            // Without a page title there is nothing to compare, so the caller goes on as if the
            // number were free.
            if (pageTitle.Length == 0) return false;
            // ReadStoredCcliRows is passed as a callback, so the helper can also look at database
            // rows for the number.
            var holder = SongCcliOwnership.FindHolder(KnownSongRows(), number, pageTitle, exceptSongId: 0, ReadStoredCcliRows);
            var plan = SongCcliOwnership.Plan(holder, pageTitle);
            // A false return lets the caller reserve a row and store the number itself.
            if (holder == null || SongCcliOwnership.MayStoreNumberOnThisSong(plan)) return false;
            if (plan == SongCcliPlan.LinkExisting)
            {
                if (!RestoreRemovedSong(holder))
                {
                    _ccliStamp = SongCcliLibraryStamp.RestoreFailed;
                    // Returns true with song left null, so RememberSongSelectSong returns null.
                    return true;
                }
                KeepSongOnList(holder);
                song = holder;
                return true;
            }
            // For any other plan the staff are asked, with the prompt owned by the SongSelect
            // window when it is open.
            var choice = SongCcliPrompt.Ask(SongSelectOwner(), holder.Title, pageTitle, number);
            if (choice == SongCcliAnswer.UseExisting)
            {
                if (!RestoreRemovedSong(holder))
                {
                    _ccliStamp = SongCcliLibraryStamp.RestoreFailed;
                    return true;
                }
                KeepSongOnList(holder);
                song = holder;
                _ccliStamp = SongCcliLibraryStamp.UsedExisting;
                return true;
            }
            // Closing the prompt, or an answer this plan does not allow to write page lyrics,
            // settles the page with no song.
            if (choice == SongCcliAnswer.Closed || !SongCcliOwnership.MayWritePageLyrics(plan, choice))
            {
                _ccliStamp = SongCcliLibraryStamp.Closed;
                return true;
            }
            // The stamp is set before the add and becomes Closed if the add fails.
            _ccliStamp = SongCcliLibraryStamp.KeptWithoutNumber;
            song = AddSongWithoutCcli(pageTitle);
            if (song == null)
            {
                _ccliStamp = SongCcliLibraryStamp.Closed;
                return true;
            }
            // Recording this id makes the later SongCcliLyricImport.Decide call keep the new song
            // without the page's number.
            _withholdLyricCcliSongId = song.SongId;
            return true;
        }

        // Make sure the song is on the library list and in the library combo.
        private void KeepSongOnList(WorshipSong song)
        {
            // A row without an id is not added to the list, but the library combo is updated
            // either way.
            if (song.SongId > 0 && !_librarySongs.Exists(row => row.SongId == song.SongId))
                _librarySongs.Add(song);
            EnsureLibraryCombo(song);
        }

        // Every plan line that sat on the old song id moves to the new song.
        private void PointLinesAtSong(int fromSongId, WorshipSong to)
        {
            // Nothing moves when the target has no id yet or already is the old song.
            if (to.SongId <= 0 || fromSongId == to.SongId)
            {
                KeepSongOnList(to);
                return;
            }
            // An old id of 0 marks unlinked lines, which are never moved.
            if (fromSongId > 0)
            {
                foreach (var line in _items)
                    if (line.SongId == fromSongId) line.SongId = to.SongId;
            }
            KeepSongOnList(to);
        }

        // A new library song with this title and no CCLI number.
        private WorshipSong? AddSongWithoutCcli(string pageTitle)
        {
            var title = (pageTitle ?? string.Empty).Trim();
            if (title.Length == 0) return null;
            var song = new WorshipSong { Title = title, CcliNumber = string.Empty };
            // The row is listed before saving so the sample id below counts it. It is removed
            // again if the save fails.
            _librarySongs.Add(song);
            if (_sample)
            {
                song.SongId = _librarySongs.Max(row => row.SongId) + 1;
                return song;
            }
            try
            {
                if (!WorshipPlannerDatabase.Instance.SaveSong(song))
                {
                    _librarySongs.Remove(song);
                    return null;
                }
            }
            catch (Exception ex)
            {
                _librarySongs.Remove(song);
                SimpleFileLogger.LogError("Could not add the SongSelect song to the library.", ex);
                return null;
            }
            return song;
        }

        // Save the song's CCLI number; when the save fails the previous number is put back.
        private void StoreSongCcli(WorshipSong song, string? previousNumber)
        {
            // In sample mode the number stays in memory only.
            if (_sample) return;
            var asked = song.CcliNumber ?? string.Empty;
            // stampedThis is true only when the number really changed, ignoring outer whitespace.
            // For example, previous " 123" and asked "123" is not a change.
            var stampedThis = !string.Equals((previousNumber ?? string.Empty).Trim(), asked.Trim(), StringComparison.Ordinal);
            try
            {
                if (!WorshipPlannerDatabase.Instance.SaveSong(song))
                {
                    song.CcliNumber = previousNumber ?? string.Empty;
                    // Only a false save of a new number changes the stamp. An exception puts the
                    // old number back but leaves _ccliStamp as it was.
                    if (stampedThis) _ccliStamp = SongCcliLibraryStamp.KeptWithoutNumber;
                    SimpleFileLogger.LogWarning("Did not stamp CCLI " + asked + " on \"" + song.Title + "\".");
                }
            }
            catch (Exception ex)
            {
                song.CcliNumber = previousNumber ?? string.Empty;
                SimpleFileLogger.LogError("Could not save the CCLI number to the song library.", ex);
            }
        }

        // The titles of the plan template's song slots, read once.
        private IReadOnlyList<string>? SongSelectSlotTitles()
        {
            // Cached in _songSelectSlotTitles, so later changes to _items are not seen unless that
            // field is cleared.
            if (_songSelectSlotTitles != null) return _songSelectSlotTitles;
            _songSelectSlotTitles = SongSelectSongMatch.TemplateSongSlots(LibrarySongCatalog.Read(_items));
            return _songSelectSlotTitles;
        }
        /// <summary>
        /// Open SongSelect to import lyrics for the previewed song: at its song page when a CCLI number is
        /// known, otherwise searching by its title.
        /// </summary>
        internal void ImportLyricsForPreview(WorshipPreviewModel model)
        {
            if (IsDisposed || model == null) return;
            WorshipSong? song = null;
            // Finds the song by id first, then by exact CCLI number, then by title ignoring case.
            if (model.SongId > 0)
                song = _librarySongs.Find(row => row.SongId == model.SongId);
            if (song == null && model.Ccli.Length > 0)
                song = _librarySongs.Find(row =>
                    string.Equals(row.CcliNumber?.Trim(), model.Ccli, StringComparison.Ordinal));
            if (song == null && model.Title.Length > 0)
                song = _librarySongs.Find(row =>
                    string.Equals(row.Title?.Trim(), model.Title.Trim(), StringComparison.OrdinalIgnoreCase));
            // The library song's number wins over the preview's number.
            var number = (song?.CcliNumber ?? model.Ccli ?? string.Empty).Trim();
            // Without both a song and a number, SongSelect opens on a title search. The pending id
            // may then be 0, and TryFinishLyricImport ignores pages while it is.
            if (song == null || number.Length == 0)
            {
                _lyricImportSongId = song?.SongId ?? 0;
                _lyricImportNumber = number;
                // Resetting the hop allows this import one move to the lyrics view.
                _lyricImportHop = false;
                _songSelectQueryOverride = model.Title ?? string.Empty;
                ShowView("songselect");
                _status.Text = Strings.Get("Worship_SongSelectLyricsOpen");
                return;
            }
            _lyricImportSongId = song.SongId;
            _lyricImportNumber = number;
            _lyricImportHop = false;
            // The search query is cleared so that the song address below is opened instead.
            _songSelectQueryOverride = null;
            _songSelectAddressOverride = "https://songselect.ccli.com/songs/" + Uri.EscapeDataString(number);
            ShowView("songselect");
        }

        private async Task StoreOrFollowLyricsAsync(WorshipSong song)
        {
            // A song without an id could not be found again by id when the lyrics arrive.
            if (song.SongId <= 0) return;
            _lyricImportSongId = song.SongId;
            _lyricImportNumber = (song.CcliNumber ?? string.Empty).Trim();
            _lyricImportHop = false;
            // Runs at once against the page that is already open, using the song's own trimmed
            // number.
            await TryFinishLyricImport(_lyricImportNumber).ConfigureAwait(true);
        }

        // Reads lyrics from the open page for the pending import. False when no import is pending for
        // this number; true when the import was handled, is already running, or the page was moved on.
        private async Task<bool> TryFinishLyricImport(string number)
        {
            // The number must match exactly. For example, a pending "123" does not match a page
            // number of "0123".
            if (_lyricImportSongId <= 0 || !string.Equals(number, _lyricImportNumber, StringComparison.Ordinal))
                return false;
            // The busy flag guards against a second call while the first is awaiting the page.
            // That call reports the import as handled without reading.
            if (_lyricImportBusy) return true;
            _lyricImportBusy = true;
            try
            {
                var read = await ReadSongSelectLyricsAsync().ConfigureAwait(true);
                var pageSignIn = false;
                // The page-level sign-in check runs only when the read itself did not report
                // sign-in.
                if (!read.SignIn) pageSignIn = await PageAsksForSignInAsync().ConfigureAwait(true);
                if (read.SignIn || pageSignIn)
                {
                    LogSongSelectLyricsMissing(read, pageSignIn);
                    _status.Text = Strings.Get("Worship_SongSelectLyricsMissing");
                    ClearLyricImport();
                    return true;
                }
                // An empty result from Accept means the page text was not taken as lyrics.
                var lyrics = SongSelectLyrics.Accept(read.Text);
                // The song is looked up again by id after the awaits rather than held from before
                // them.
                var song = _librarySongs.Find(row => row.SongId == _lyricImportSongId);
                if (lyrics.Length > 0 && song != null)
                {
                    SaveImportedLyrics(song, lyrics, read);
                    // The import is cleared even when SaveImportedLyrics declined or failed to
                    // save.
                    ClearLyricImport();
                    return true;
                }
                var address = _songSelectPage?.CoreWebView2?.Source ?? string.Empty;
                var hop = SongSelectLyrics.LyricsViewToOpen(address, read);
                // Only one move to the lyrics view per import. The import stays pending so the
                // next page load can finish it, and a second miss gives up.
                if (!_lyricImportHop && hop.Length > 0)
                {
                    _lyricImportHop = true;
                    _songSelectPage?.CoreWebView2?.Navigate(hop);
                    return true;
                }
                LogSongSelectLyricsMissing(read, pageSignIn: false);
                _status.Text = Strings.Get("Worship_SongSelectLyricsMissing");
                ClearLyricImport();
                return true;
            }
            finally
            {
                // The busy flag is cleared even when reading or saving throws.
                _lyricImportBusy = false;
            }
        }

        // Save lyrics read from SongSelect onto the song; false when they were not saved.
        private bool SaveImportedLyrics(WorshipSong song, string lyrics, SongSelectLyricRead? details = null, bool background = false)
        {
            // Lyrics are refused when LeaveExistingSong finds that the open page does not fit this
            // song, given its title, lyrics, author and the slot titles.
            if (SongSelectSongMatch.LeaveExistingSong(
                    song.Title,
                    details?.Title,
                    WorshipSongContent.HasUsableLyrics(song.Lyrics),
                    !string.IsNullOrWhiteSpace(song.Author),
                    SongSelectSlotTitles()))
            {
                SimpleFileLogger.LogWarning("SongSelect lyrics were not saved. The open page \""
                    + (details?.Title ?? string.Empty) + "\" is not \"" + (song.Title ?? string.Empty) + "\".");
                return false;
            }
            // Decide picks the target song, whether lyrics are written and whether the number is
            // withheld. The prompt callback only shows a dialog if Decide calls it.
            var decided = SongCcliLyricImport.Decide(
                song,
                details?.Title,
                details?.SongNumber,
                background,
                _withholdLyricCcliSongId,
                KnownSongRows(),
                ReadStoredCcliRows,
                _items,
                RestoreRemovedSong,
                (existingTitle, thisTitle, number) => SongCcliPrompt.Ask(SongSelectOwner(), existingTitle, thisTitle, number),
                (message) => SimpleFileLogger.LogWarning(message));
            if (decided.RestoreFailed) _status.Text = Strings.Get("Worship_SongSelectRestoreFailed");
            if (decided.Linked != null) KeepSongOnList(decided.Linked);
            if (!decided.WriteLyrics) return false;
            song = decided.Target;
            var withholdNumber = decided.WithholdNumber;
            // The title and number are captured before ApplyDetails can overwrite them.
            var customTitle = (song.Title ?? string.Empty).Trim();
            var previousNumber = song.CcliNumber ?? string.Empty;
            song.Lyrics = lyrics;
            // Chords are realigned to the new sections first, because the next line trims the
            // lyrics using the realigned StageChords.
            song.StageChords = SongStageChart.Realign(song.StageChords, SongLyricSections.Parse(lyrics));
            song.Lyrics = SongStageChart.LyricsKeepingChordOnly(song.Lyrics, song.StageChords);
            SongSelectLyrics.ApplyDetails(song, details);
            // A withheld number is put back after ApplyDetails so the page's number is not kept on
            // this song.
            if (withholdNumber) song.CcliNumber = previousNumber;
            var acceptedTitle = (song.Title ?? string.Empty).Trim();
            // Only plan lines that are blank or still show the old title are renamed. For example,
            // if "Holy" becomes "Holy Holy Holy", a line titled "Holy" is renamed but a line
            // titled "Opening song" stays.
            if (acceptedTitle.Length > 0 && !string.Equals(customTitle, acceptedTitle, StringComparison.Ordinal))
            {
                foreach (var line in _items)
                {
                    if (line.SongId != song.SongId) continue;
                    var lineTitle = (line.Title ?? string.Empty).Trim();
                    if (lineTitle.Length == 0 || string.Equals(lineTitle, customTitle, StringComparison.Ordinal))
                        line.Title = acceptedTitle;
                }
            }
            if (!_sample)
            {
                // A false return from SaveSong, like an exception, counts as a failed save.
                try
                {
                    if (!WorshipPlannerDatabase.Instance.SaveSong(song))
                    {
                        SimpleFileLogger.LogWarning("Could not save the SongSelect lyrics.");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("Could not save the SongSelect lyrics.", ex);
                    return false;
                }
            }
            // The status and the lyric views are refreshed only after a passing save, or in sample
            // mode where nothing is saved.
            _status.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                Strings.Get("Worship_SongSelectLyricsSaved"), song.Title);
            RefreshLyricSurfaces(song);
            return true;
        }

        private void LogSongSelectLyricsMissing(SongSelectLyricRead read, bool pageSignIn)
        {
            var address = _songSelectPage?.CoreWebView2?.Source ?? string.Empty;
            // An empty download state is logged as "not-run".
            var download = string.IsNullOrWhiteSpace(read.DownloadState) ? "not-run" : read.DownloadState;
            var length = (read.Text ?? string.Empty).Length;
            var href = read.Href ?? string.Empty;
            // Href is cut to its first 300 characters to keep log lines bounded.
            if (href.Length > 300) href = href.Substring(0, 300);
            SimpleFileLogger.LogWarning("SongSelect lyrics were not kept. Url=" + address
                + " SignIn=" + read.SignIn + " PageSignIn=" + pageSignIn
                + " HasLyricsTab=" + read.HasLyricsTab
                + " SongNumber=" + (read.SongNumber ?? string.Empty)
                + " Href=" + href + " TextLength=" + length.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + " Download=" + download + " FileArrived=" + read.FileArrived);
        }

        /// <summary>
        /// The busy flag is left alone because TryFinishLyricImport's finally block resets it.
        /// </summary>
        private void ClearLyricImport()
        {
            _lyricImportSongId = 0;
            _lyricImportNumber = string.Empty;
            _lyricImportHop = false;
        }

        /// <summary>
        /// This overload reads against the number of the pending import.
        /// </summary>
        private Task<SongSelectLyricRead> ReadSongSelectLyricsAsync()
            => ReadSongSelectLyricsAsync(_lyricImportNumber);

        private Task<SongSelectLyricRead> ReadSongSelectLyricsAsync(string expectedCcli)
            => ReadLyricsFromAsync(_songSelectPage?.CoreWebView2, 8, expectedCcli, false);

        // Open SongSelect at the plan line's song page by its CCLI number; without a number SongSelect is
        // opened as it is and the status says so.
        private void ShowSongSelectPage(int index)
        {
            // index must be a valid position in _items.
            var item = _items[index];
            var number = item.CcliNumber?.Trim() ?? string.Empty;
            if (number.Length == 0)
            {
                _status.Text = Strings.Get("Worship_SongSelectNoNumber");
                ShowView("songselect");
                return;
            }
            _songSelectQueryOverride = null;
            // Opens the same song address as a preview import, but sets up no pending lyric
            // import.
            _songSelectAddressOverride = "https://songselect.ccli.com/songs/" + Uri.EscapeDataString(number);
            ShowView("songselect");
        }

        // A SongSelect song path: /songs/<number>.
        private static readonly System.Text.RegularExpressions.Regex SongSelectSongPath =
            new System.Text.RegularExpressions.Regex(
                @"^/songs/(\d{3,9})(/|$)",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
                | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
        /// <summary>A MUX.com recording, by title and playback id.</summary>
        private sealed class MuxRecordingPick
        {
            public MuxRecordingPick(string title, string playbackId)
            {
                Title = title;
                PlaybackId = playbackId;
            }

            public string Title { get; }
            public string PlaybackId { get; }
            /// <summary>
            /// List controls show this text.
            /// </summary>
            public override string ToString() => "MUX.com — " + Title;
        }

        private sealed class PresentationRow
        {
            public PresentationRow(string code, string caption)
            {
                Code = code;
                Caption = caption;
            }

            public string Code { get; }
            public string Caption { get; }

            /// <summary>
            /// List controls show only the caption, while Code carries the value.
            /// </summary>
            public override string ToString() => Caption;
        }
        /// <summary>Which library number policy applied after a passing save.</summary>
        private enum SongCcliLibraryStamp
        {
            /// <summary>
            /// The starting outcome, set by BeginCcliCheck, which other paths may overwrite.
            /// </summary>
            Stamped,
            /// <summary>
            /// Set when the staff choose the song that already holds the number.
            /// </summary>
            UsedExisting,
            /// <summary>
            /// The song was kept without the page's number, either by choice or after a save that
            /// did not stamp a new number.
            /// </summary>
            KeptWithoutNumber,
            /// <summary>
            /// Set whenever a removed song could not be restored.
            /// </summary>
            RestoreFailed,
            /// <summary>
            /// Set when the prompt was closed, its answer forbade writing lyrics, or no song could
            /// be added.
            /// </summary>
            Closed,
        }
    }

    /// <summary>
    /// A share choice: its kind, its id and the name shown for it.
    /// </summary>
    internal sealed class WorshipShareChoice
    {
        public string Kind { get; init; } = string.Empty;
        public int Id { get; init; }
        public string Name { get; init; } = string.Empty;

        /// <summary>
        /// List controls show the name.
        /// </summary>
        public override string ToString() => Name;
    }
}
