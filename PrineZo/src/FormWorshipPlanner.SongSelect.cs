using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using DrawingFont = System.Drawing.Font;
using PrineZo.UI;

namespace PrineZo;

public partial class FormWorshipPlanner : Form
{
    private string DeckOrCache(WorshipPlanItem item, string deck)
    {
        // A missing instance JSON is read as empty, so the identity and cache lookups below always
        // get a string.
        var instanceJson = item.ItemJson ?? string.Empty;
        var reference = PlanAssetIdentity.ReadFile(instanceJson);
        var cache = PlanAssetTransfer.OpenPath(reference, string.Empty);
        var generatedPath = DeckFileForItem(item);
        // The stamp is read from the generated path itself, so the revision given to the local
        // copy describes the same file that copy points at.
        var stamp = PlanAssetEditStamp.Read(generatedPath);
        // LOCAL WINS. To show them the very file Media will open, so its revision and its edit tick are about
        // the same file instead of being from two different ones.
        var copies = new[]
        {
            new DeckCopy { Path = generatedPath, Role = "local generated deck", Rank = 0, Materialized = false, Revision = stamp.Revision },
            DeckCopy.OnDisk(deck, "resolved deck", 1),
            DeckCopy.Cached(cache, PlanAssetIdentity.ReadSourceTicks(instanceJson), PlanAssetIdentity.ReadSourceRevision(instanceJson))
        };
        // The ranks run from 0 for the local generated deck to 1 for the resolved deck, with the
        // cache last. The chooser also gets the cache's source ticks and revision, so it can
        // compare them against the copies on disk.
        var choice = WorshipDeckPreviewSource.Choose(copies);
        SimpleFileLogger.LogInfo("Worship preview source. " + choice.Reason);
        // An empty open path means no copy was picked, and the deck passed in is shown unchanged.
        return choice.OpenPath.Length > 0 ? choice.OpenPath : deck;
    }
    private static string PutJson(string json, string key, string value)
    {
        Dictionary<string, string> values;
        try
        {
            // Blank or "null" JSON starts an empty map. Any other text has to be a flat
            // string-to-string object.
            values = string.IsNullOrWhiteSpace(json) ? new Dictionary<string, string>(StringComparer.Ordinal) : JsonSerializer.Deserialize<Dictionary<string, string>>(json) ?? new Dictionary<string, string>(StringComparer.Ordinal);
        }
        catch (JsonException)
        {
            // Malformed JSON is not merged: every earlier key is dropped and only the new key is
            // written.
            values = new Dictionary<string, string>(StringComparer.Ordinal);
        }

        // An existing key is overwritten, never duplicated.
        values[key] = value;
        return JsonSerializer.Serialize(values);
    }
    private void BuildSongSelect(Panel body)
    {
        EnsureSongSelectForm();
        _tabSongSelect = AddButton(body,
            "ButtonSongSelect", "Worship_SongSelect", "Worship_SongSelect_ToolTip",
            (_, _) => { ToggleSongSelect(); }, 598, 576, 200, false);
    }

    /// <summary>The dismissible SongSelect screen is on screen.</summary>
    private bool SongSelectOpen => _songSelectForm != null && !_songSelectForm.IsDisposed && _songSelectForm.Visible;

    /// <summary>
    /// The SongSelect button dismisses the SongSelect screen when it is open and shows it otherwise.
    /// </summary>
    private void ToggleSongSelect()
    {
        // A plain toggle clears any query or editor-fill mode left over from a dialog, so the page
        // opens on the selected plan song.
        _songSelectQueryOverride = null;
        _editorFill = false;
        if (SongSelectOpen)
        {
            _songSelectForm?.Dismiss();
            return;
        }
        ShowView("songselect");
    }

    /// <summary>The dialog fill opens SongSelect on the song's own page and waits for the verified lines.</summary>
    private Task<SongSelectEditorFill> OpenSongSelectForEditor(Form editor, string query)
    {
        // The previous fill is cleared first, so a dismiss before Import hands the editor null
        // instead of an older song.
        _editorResult = null;
        _editorFill = true;
        // Continuations run asynchronously, so TrySetResult inside the dismiss handler does not
        // run the editor's code in the middle of that handler.
        _editorWait = new TaskCompletionSource<SongSelectEditorFill>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Null and empty mean different things to the URL builder. Null falls back to the selected
        // plan item, while empty still forces a query address.
        _songSelectQueryOverride = query ?? string.Empty;
        OpenSongSelectScreen(editor);
        return _editorWait.Task;
    }

    /// <summary>
    /// The Song Details dialog's name lookup. Shares the SongSelect screen rather than navigating behind it;
    /// the dialog waits for the song picked there.
    /// </summary>
    private async Task<WorshipSong> SearchSongSelectForFields(string typed)
    {
        // The planner may be disabled behind the open dialog: enable it while SongSelect is in use.
        var dialog = OpenSongDialog();
        // Only a planner that this call enabled is disabled again in the finally block.
        var enableAgain = !Enabled;
        if (enableAgain)
        {
            Enabled = true;
        }
        _fieldsSongResult = null;
        _fieldsSongWaiting = true;
        // A new source is created for every lookup. The close handler and FinishFieldsSongPick
        // both work on whichever source is current.
        _fieldsSongPick = new TaskCompletionSource<WorshipSong>(TaskCreationOptions.RunContinuationsAsynchronously);
        _songSelectQueryOverride = typed ?? string.Empty;
        // The dialog belongs to the wait, not to the caller. Its own close button closes the dialog, so
        // closing it has to end the wait too, or the caller goes on waiting for nothing.
        FormClosedEventHandler dialogClosed = null;
        if (dialog != null)
        {
            dialogClosed = (_, _) =>
            {
                // The finally block nulls the pick source. A close that arrives after the wait has
                // ended then has nothing to finish.
                if (_fieldsSongPick == null)
                {
                    return;
                }
                _fieldsSongResult = null;
                FinishFieldsSongPick();
            };
            dialog.FormClosed += dialogClosed;
        }
        try
        {
            // With no dialog open, the planner itself owns the SongSelect screen.
            OpenSongSelectScreen(dialog ?? this);
            // present() had nowhere to open and went no further: nobody left to pick the song.
            if (!SongSelectOpen)
            {
                _fieldsSongResult = null;
                return null;
            }
            // ConfigureAwait(true) keeps the finally block on the UI thread, where the Enabled and
            // Activate calls are valid.
            return await _fieldsSongPick.Task.ConfigureAwait(true);
        }
        finally
        {
            // The handler is removed, so a later close of the same dialog cannot end a wait
            // belonging to a later lookup.
            if (dialog != null && dialogClosed != null && !dialog.IsDisposed)
            {
                dialog.FormClosed -= dialogClosed;
            }
            _songSelectQueryOverride = null;
            _fieldsSongWaiting = false;
            _fieldsSongPick = null;
            // A dialog that is already closed must not come back wearing this window's disabled state.
            var dialogOpen = dialog != null && !dialog.IsDisposed && dialog.Visible;
            // The planner is disabled again only while the dialog is still visible over it.
            // Otherwise the planner would be left unusable.
            if (enableAgain && !IsDisposed && dialogOpen)
            {
                Enabled = false;
            }
            if (dialogOpen)
            {
                dialog.Activate();
            }
        }
    }

    private void EnsureSongSelectForm()
    {
        // A disposed form cannot be shown again, so a new one is built with fresh handlers.
        if (_songSelectForm != null && !_songSelectForm.IsDisposed)
        {
            return;
        }
        _songSelectForm = new FormSongSelect();
        // Two different things can end the search from inside the window, and they need opposite handling.
        _songSelectForm.ImportClicked += (_, _) => { OnSongSelectImportClicked(); };
        // Dismiss and close both end pending waits through the same handler. That handler is
        // written so that a second call finds nothing left to finish.
        _songSelectForm.Dismissed += (_, _) => { OnSongSelectDismissed(); };
        // A real close, not a dismiss: the wait an editor or the dialog is holding has to end here too, or it
        // waits forever and the screen that asked for the fill is left with nothing to finish.
        _songSelectForm.FormClosed += (_, _) => { OnSongSelectDismissed(); };
    }

    private void OpenSongSelectScreen(Form owner)
    {
        EnsureSongSelectForm();
        // Opened as a dismissible popup over the screen. No prompt - pressing the button IS the ask.
        _songSelectForm.Present(owner ?? this);
        if (_tabSongSelect != null)
        {
            // The SongSelect button stays highlighted while the screen is up, and
            // OnSongSelectDismissed clears the highlight.
            _tabSongSelect.IsPrimary = true;
        }
        StartSongSelect();
    }

    private async void OnSongSelectImportClicked()
    {
        // In editor-fill mode, Import reads the page for the editor and never offers a library
        // link.
        if (_editorFill)
        {
            await FinishEditorFillAsync().ConfigureAwait(true);
            return;
        }
        // The forced offer and the cleared offered-key make SongSelectAddressChanged ask again,
        // even for a song it has already offered.
        _songSelectForceOffer = true;
        _songSelectOffered = string.Empty;
        SongSelectAddressChanged();
    }

    private void OnSongSelectDismissed()
    {
        if (_tabSongSelect != null)
        {
            _tabSongSelect.IsPrimary = false;
        }
        _editorFill = false;
        _songSelectQueryOverride = null;
        // The pending source and result are captured and cleared before completion, so a new fill
        // started from a continuation is not wiped out.
        var pendingEditor = _editorWait;
        var pendingFill = _editorResult;
        _editorWait = null;
        _editorResult = null;
        // A dismiss without Import completes the editor's wait with null, and the editor must
        // treat null as "nothing chosen".
        pendingEditor?.TrySetResult(pendingFill);
        if (_fieldsSongWaiting)
        {
            FinishFieldsSongPick();
        }
        // A deferred lyric fetch may go on once the SongSelect screen is gone.
        if (_lyricQueue.IsPaused)
        {
            MaybeResumeLyricFetchAsync();
        }
    }

    /// <summary>The Import button in SongSelect is the deliberate answer to "fill the chosen song's fields".</summary>
    private async Task FinishEditorFillAsync()
    {
        var number = SongSelectPageNumber();
        var read = await ReadSongSelectLyricsAsync(number).ConfigureAwait(true);
        // The form can be closed while the page read is awaited, and nothing is touched after
        // that.
        if (IsDisposed)
        {
            return;
        }
        // Two different gates: a read that already reports the sign-in is conclusive and needs no second look;
        // otherwise the page itself is asked whether it wants a sign-in.
        var notSigned = read.SignIn || (!read.SignIn && await PageAsksForSignInAsync().ConfigureAwait(true));
        if (notSigned)
        {
            _songSelectForm?.SetStatus(Strings.Get("Worship_SongSelectHold"));
            return;
        }
        var lyrics = SongSelectLyrics.Accept(read.Text);
        if (number.Length == 0)
        {
            // The page address wins. Only when it has no number is the read's own label searched,
            // so "Song # 1234567" gives "1234567"; the pattern takes the first run of 3 to 9
            // digits.
            number = Regex.Match(read.SongNumber ?? string.Empty, @"\d{3,9}").Value;
        }
        var title = string.IsNullOrWhiteSpace(read.Title) ? await SongSelectSongNameAsync().ConfigureAwait(true) : read.Title;
        // A read with no lyrics, no title and no number is treated as not yet signed in, and the
        // screen stays open.
        if (lyrics.Length == 0 && string.IsNullOrWhiteSpace(title) && number.Length == 0)
        {
            _songSelectForm?.SetStatus(Strings.Get("Worship_SongSelectHold"));
            return;
        }
        var chordPro = string.Empty;
        try
        {
            // Up to 6 is passed to the capture. Any failure is only logged and leaves the chords
            // empty.
            chordPro = await SongSelectChordPro.CaptureAsync(_songSelectPage?.CoreWebView2, 6, number, read.Key).ConfigureAwait(true);
        }
        catch (Exception)
        {
            SongSelectChordPro.LogFailure();
        }
        // The key change also runs on the empty string left by a failed capture.
        chordPro = SongSelectChordPro.InSavedKey(chordPro, read.Key);
        var placed = SongSelectChordPro.Place(lyrics, chordPro);
        SongSelectChordPro.LogImport(placed);
        // Chords that could not be placed on the lyrics are left out, so the fill keeps the verified lines alone.
        if (!placed.Found)
        {
            chordPro = string.Empty;
        }
        _editorResult = new SongSelectEditorFill
        {
            Title = title ?? string.Empty,
            Author = read.Authors ?? string.Empty,
            Ccli = number,
            Lyrics = lyrics,
            Read = read,
            ChordPro = chordPro
        };
        // Dismissing hands the fill to the waiting editor.
        _songSelectForm?.Dismiss();
    }

    /// <summary>The song number in the page's own address, for reading its lyrics back.</summary>
    private string SongSelectPageNumber()
    {
        var source = _songSelectPage?.CoreWebView2?.Source ?? string.Empty;
        // A blank or relative source, such as before the first navigation, yields no number.
        if (!Uri.TryCreate(source, UriKind.Absolute, out var uri))
        {
            return string.Empty;
        }
        var match = SongSelectSongPath.Match(uri.AbsolutePath);
        // Group 1 of the song-path pattern is the number.
        return match.Success ? match.Groups[1].Value : string.Empty;
    }

    /// <summary>A song editor is open on screen.</summary>
    private static bool SongEditorIsOpen()
    {
        foreach (Form candidate in Application.OpenForms)
        {
            // Hidden or disposed editors do not count, so a closed editor cannot block the link
            // offer.
            if (candidate is FormWorshipSong && !candidate.IsDisposed && candidate.Visible)
            {
                return true;
            }
        }
        return false;
    }

    private void FinishFieldsSongPick()
    {
        _fieldsSongWaiting = false;
        var pending = _fieldsSongPick;
        _fieldsSongPick = null;
        // The result is read at completion time, so callers set _fieldsSongResult before calling
        // this.
        pending?.TrySetResult(_fieldsSongResult);
    }

    /// <summary>The song dialog's open form, whichever way it was opened. Null if the user closed it by hand.</summary>
    private static Form OpenSongDialog()
    {
        foreach (Form candidate in Application.OpenForms)
        {
            // The first undisposed dialog is returned, even when it is hidden.
            if (candidate is FormWorshipItemFields && !candidate.IsDisposed)
            {
                return candidate;
            }
        }
        return null;
    }

    private async void StartSongSelect()
    {
        if (_songSelectForm == null || _songSelectForm.IsDisposed)
        {
            return;
        }
        // The SongSelect page is brought to the song being reviewed every time the tab opens.
        var target = SongSelectSearchUrl();
        if (_songSelectPage?.CoreWebView2 != null)
        {
            // With no query and no selected song, the page is left where the user browsed it
            // rather than reset to the home page.
            if (_songSelectQueryOverride != null || target != SongSelectHome)
            {
                _songSelectPage.CoreWebView2.Navigate(target);
            }
            return;
        }
        // Initialising the browser is async. This guard stops a second click from building a
        // second WebView while the first is still starting.
        if (_songSelectStarting)
        {
            return;
        }
        _songSelectStarting = true;
        Task<CoreWebView2Environment> environment = null;
        try
        {
            _songSelectPage = new WebView2 { Dock = DockStyle.Fill, Name = "WebViewSongSelect" };
            WebView2Release.Watch(_songSelectPage);
            _songSelectForm?.BrowserHost.Controls.Add(_songSelectPage);
            environment = SharedWebViewEnvironment.GetAsync();
            // The shared environment is awaited first, and the control is bound to it.
            await _songSelectPage.EnsureCoreWebView2Async(await environment.ConfigureAwait(true)).ConfigureAwait(true);
            // The form may have closed during the await, and no handlers are attached after that.
            if (IsDisposed || _songSelectPage.CoreWebView2 == null)
            {
                return;
            }
            // SongSelect rewrites its own address as a song page opens. That address is the only signal
            // the screen gets when the user reaches into the page itself, so it drives the field fill.
            _songSelectPage.CoreWebView2.SourceChanged += (_, _) => { SongSelectAddressChanged(); };
            // Failed navigations are ignored. SourceChanged can also raise the same check, so the
            // handler must tolerate being called twice.
            _songSelectPage.CoreWebView2.NavigationCompleted += (_, args) =>
            {
                if (args.IsSuccess)
                {
                    SongSelectAddressChanged();
                }
            };
            _songSelectPage.CoreWebView2.Navigate(target);
        }
        catch (Exception ex)
        {
            GraphicsWebView.Note(ex, "SongSelect", target);
            // A failed environment task is dropped from the shared cache, so the next start asks
            // for a fresh one.
            SharedWebViewEnvironment.Forget(environment);
            SimpleFileLogger.LogError("The SongSelect browser could not start.", ex);
            _status.Text = Strings.Get("Worship_SongSelectFailed");
            // This attempt did not start: release its own page and leave a later click free to try again.
            if (_songSelectPage != null)
            {
                WebView2Release.Detach(_songSelectPage);
                _songSelectPage = null;
            }
        }
        finally
        {
            _songSelectStarting = false;
        }
    }

    private string SongSelectSearchUrl()
    {
        // A dialog waiting on the browser wins, once: what it asked for has to be what appears, even when
        // the slot did not move. The address goes once because one page has to say which song is verified.
        if (!string.IsNullOrWhiteSpace(_songSelectAddressOverride))
        {
            // The address is cleared as it is read, so it steers exactly one navigation.
            var verified = _songSelectAddressOverride;
            _songSelectAddressOverride = null;
            return verified;
        }
        if (_songSelectQueryOverride != null)
        {
            return SongSelectAddress.ForQuery(_songSelectQueryOverride);
        }
        var index = SelectedIndex();
        // Only items of kind "song" are searched for. Anything else, or no selection, opens the
        // home page.
        if (index < 0 || index >= _items.Count || !string.Equals(_items[index].Kind, "song", StringComparison.Ordinal))
        {
            return SongSelectHome;
        }
        return SongSelectAddress.ForQuery(_items[index].Title);
    }

    private async void SongSelectAddressChanged()
    {
        // A change in the page lets a paused lyric fetch go on first.
        if (_lyricQueue.IsPaused)
        {
            // The resume runs before any other check, so even pages that end the handler early
            // still resume a paused fetch.
            await MaybeResumeLyricFetchAsync().ConfigureAwait(true);
            if (IsDisposed)
            {
                return;
            }
        }
        // A song's own editor is open: that flow has the window while it waits for the fetch.
        if (_editorFill || SongEditorIsOpen())
        {
            return;
        }
        var source = _songSelectPage?.CoreWebView2?.Source ?? string.Empty;
        // Only pages on the SongSelect host are acted on. Sign-in or other domains reached inside
        // the browser are ignored.
        if (!Uri.TryCreate(source, UriKind.Absolute, out var uri) || !uri.Host.EndsWith("songselect.ccli.com", StringComparison.OrdinalIgnoreCase))
        {
            return;
        }
        var held = SongSelectSongPath.Match(uri.AbsolutePath);
        if (!held.Success)
        {
            // Import pressed off a song page: tell the user to open the song's lyrics first.
            if (_songSelectForceOffer)
            {
                _songSelectForceOffer = false;
                _songSelectForm?.SetStatus(Strings.Get("Worship_SongSelectLyricsOpen"));
            }
            return;
        }
        var number = held.Groups[1].Value;
        // A pending lyric import for this number takes the page, and no link is offered.
        if (await TryFinishLyricImport(number).ConfigureAwait(true))
        {
            return;
        }
        // The Song Details dialog has its own use for the same page: a name typed without a number gets
        // one from the page.
        if (_fieldsSongWaiting)
        {
            OfferSongSelectToDialog(number);
            return;
        }
        var index = SelectedIndex();
        if (index < 0 || index >= _items.Count || !string.Equals(_items[index].Kind, "song", StringComparison.Ordinal))
        {
            _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_SongSelectPickSong"), number);
            return;
        }
        var item = _items[index];
        // Offer once per SELECTED SONG, not once per distinct number, unless Import was pressed.
        var offeredKey = index.ToString(CultureInfo.InvariantCulture) + ":" + number;
        // A line that already carries this number is not asked about again unless Import forced
        // it.
        if (string.Equals(item.CcliNumber?.Trim(), number, StringComparison.Ordinal) && !_songSelectForceOffer)
        {
            return;
        }
        if (string.Equals(_songSelectOffered, offeredKey, StringComparison.Ordinal) && !_songSelectForceOffer)
        {
            return;
        }
        _songSelectForceOffer = false;
        _songSelectOffered = offeredKey;
        // The song's name as the page shows it.
        var pageTitle = await SongSelectSongNameAsync().ConfigureAwait(true);
        if (IsDisposed)
        {
            return;
        }
        var chosenSong = LibrarySongFor(item);
        var expected = SongSelectSongMatch.TargetTitle(chosenSong?.Title, item.Title);
        // The confirm prompt shows the plan line's own title, not the library title.
        var chosenTitle = item.Title.Trim();
        // The question differs by what the comparison could actually see.
        if (SongSelectSongMatch.AsksBeforeLink(expected, pageTitle, SongSelectSlotTitles()))
        {
            if (!ChooseSongSelectSong(pageTitle, number, expected))
            {
                return;
            }
        }
        else
        {
            var use = Strings.Get("Worship_SongSelectUse");
            var prompt = FormPromptResponse.Show(
                Strings.Get("Worship_SongSelectConfirmTitle"), string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_SongSelectConfirmMessage"), number, chosenTitle), use, false, string.Empty, Strings.Get("Worship_SongSelectSkip"), true, string.Empty, false,
                SongSelectOpen ? _songSelectForm : this,
                true, false,
                "Worship_SongSelectUse_ToolTip", "Worship_SongSelectSkip_ToolTip", string.Empty, string.Empty, false, false);
            if (!string.Equals(prompt, use, StringComparison.Ordinal))
            {
                return;
            }
        }
        // The old number is kept so that every path below which backs out can put it back.
        var previousNumber = item.CcliNumber ?? string.Empty;
        BeginCcliCheck();
        item.CcliNumber = number;
        LinkSongSelectSong(item, number, pageTitle);
        // The linked song could not be restored: the number goes back to what it was.
        if (_ccliStamp == SongCcliLibraryStamp.RestoreFailed)
        {
            item.CcliNumber = previousNumber;
            _status.Text = Strings.Get("Worship_SongSelectRestoreFailed");
            return;
        }
        // Only a link that left the stamp unchecked goes on to the library save.
        if (_ccliStamp == SongCcliLibraryStamp.Stamped)
        {
            SaveCcliToLibrary(item, number, pageTitle);
        }
        // Cancel backs out of the import entirely: the number and the save both wait for a real choice,
        // so the stored library answer and the line on this sheet cannot disagree.
        // A failed restore is not a choice either.
        if (_ccliStamp == SongCcliLibraryStamp.RestoreFailed
            || _ccliStamp == SongCcliLibraryStamp.Closed)
        {
            item.CcliNumber = previousNumber;
            if (_ccliStamp == SongCcliLibraryStamp.RestoreFailed)
            {
                _status.Text = Strings.Get("Worship_SongSelectRestoreFailed");
            }
            return;
        }
        // Keep anyway keeps its NUMBER out of the row.
        if (_ccliStamp == SongCcliLibraryStamp.KeptWithoutNumber)
        {
            item.CcliNumber = previousNumber;
        }
        // The grid is rebound only after the number is final, so a rollback never shows.
        BindGrid();
        // "Use existing" acted on the library, not the box the user was typing in; the line above is what
        // actually happened, instead of quietly overwriting what was typed with the other song's number.
        var usedSong = LibrarySongFor(item);
        if (_ccliStamp == SongCcliLibraryStamp.UsedExisting)
        {
            _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_CcliUsedExisting"), usedSong?.Title ?? pageTitle, number);
        }
        else if (_ccliStamp == SongCcliLibraryStamp.KeptWithoutNumber)
        {
            _status.Text = Strings.Get("Worship_CcliKeptWithout");
        }
        else
        {
            _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_SongSelectSaved"), number, chosenTitle);
        }
        // Whether the page's lyrics may be written to the song depends on how the number was settled.
        var mayWrite = _ccliStamp == SongCcliLibraryStamp.UsedExisting
            ? SongCcliOwnership.MayWritePageLyrics(SongCcliPlan.Ask, SongCcliAnswer.UseExisting)
            : SongCcliOwnership.MayWritePageLyrics(
                _ccliStamp == SongCcliLibraryStamp.KeptWithoutNumber ? SongCcliPlan.Ask : SongCcliPlan.StoreOnThisSong,
                SongCcliAnswer.KeepWithoutNumber);
        // Lyrics are written only to a library song that resolves from the final line.
        if (usedSong != null && mayWrite)
        {
            await StoreOrFollowLyricsAsync(usedSong).ConfigureAwait(true);
        }
        // A fetch is scheduled even when the lyrics were not written.
        ScheduleLyricFetch();
    }

    /// <summary>
    /// The Song Details dialog's request, answered from whatever page is already open: a SongSelect song
    /// page names the song for the dialog.
    /// Re-entrancy guarded here - the page's own SourceChanged and NavigationCompleted can
    /// both land while the first answer is still open, and one prompt at a time is the contract.
    /// </summary>
    private async void OfferSongSelectToDialog(string number)
    {
        if (_fieldsSongOffering)
        {
            return;
        }
        _fieldsSongOffering = true;
        try
        {
            await OfferSongSelectToDialogCore(number).ConfigureAwait(true);
        }
        finally
        {
            _fieldsSongOffering = false;
        }
    }

    private async Task OfferSongSelectToDialogCore(string number)
    {
        var pageTitle = await SongSelectSongNameAsync().ConfigureAwait(true);
        // The dialog may have finished its wait, or closed, while the title was read.
        if (IsDisposed || !_fieldsSongWaiting)
        {
            return;
        }
        // When the page title cannot be read, the text typed in the dialog names the song in the
        // prompt.
        var title = pageTitle.Length > 0 ? pageTitle : (_songSelectQueryOverride ?? string.Empty).Trim();
        var use = Strings.Get("Worship_SongSelectUse");
        var prompt = FormPromptResponse.Show(
            Strings.Get("Worship_SongSelectConfirmTitle"), string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_SongSelectConfirmMessage"), number, title), use, false, string.Empty, Strings.Get("Worship_SongSelectSkip"), true, string.Empty, false,
            SongSelectOpen ? _songSelectForm : this,
            true, false,
            "Worship_SongSelectUse_ToolTip", "Worship_SongSelectSkip_ToolTip", string.Empty, string.Empty, false, false);
        if (!string.Equals(prompt, use, StringComparison.Ordinal))
        {
            // Skipping ends the dialog's wait without a song.
            _fieldsSongResult = null;
            FinishFieldsSongPick();
            return;
        }

        BeginCcliCheck();
        // Answers as the song's OWN library row: existing row by CCLI, an ad hoc kept row, or a freshly
        // added one.
        var answered = RememberSongSelectSong(number, pageTitle);
        // A store that failed its own revival: the song must never be offered as the wanted one.
        if (_ccliStamp == SongCcliLibraryStamp.RestoreFailed)
        {
            _status.Text = Strings.Get("Worship_SongSelectRestoreFailed");
            _fieldsSongResult = null;
            FinishFieldsSongPick();
            return;
        }
        // Cancel, or no row to answer with, ends the dialog's wait empty.
        if (answered == null || _ccliStamp == SongCcliLibraryStamp.Closed)
        {
            _fieldsSongResult = null;
            FinishFieldsSongPick();
            return;
        }
        var wanted = answered;
        EnsureLibraryCombo(wanted);
        // The result is set before finishing, because FinishFieldsSongPick reads it at completion.
        _fieldsSongResult = wanted;
        FinishFieldsSongPick();
        if (_ccliStamp == SongCcliLibraryStamp.UsedExisting)
        {
            _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_CcliUsedExisting"), wanted.Title, number);
        }
        else if (_ccliStamp == SongCcliLibraryStamp.KeptWithoutNumber)
        {
            _status.Text = Strings.Get("Worship_CcliKeptWithout");
            await StoreOrFollowLyricsAsync(wanted).ConfigureAwait(true);
            ScheduleLyricFetch();
        }
        else
        {
            _status.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_SongSelectSaved"), number, wanted.Title);
            await StoreOrFollowLyricsAsync(wanted).ConfigureAwait(true);
            ScheduleLyricFetch();
        }
        var index = SelectedIndex();
        if (index >= 0 && index < _items.Count)
        {
            // The offered-key is recorded, so the planner's own handler does not offer the same
            // song to the selected line again.
            _songSelectOffered = index.ToString(CultureInfo.InvariantCulture) + ":" + number;
        }
    }

    /// <summary>
    /// The shared library combo must list a song reached by number alone, or picking it in the planner later
    /// finds nothing selected.
    /// </summary>
    private void EnsureLibraryCombo(WorshipSong song)
    {
        // Unsaved rows (id 0 or less) and a screen without the combo are skipped.
        if (_songs == null || song.SongId <= 0)
        {
            return;
        }
        if (!_librarySongs.Exists(row => row.SongId == song.SongId))
        {
            _librarySongs.Add(song);
        }
        var caption = SongCaption(song);
        // Matching is by caption text, so two songs with identical captions appear once.
        if (!_songs.Items.Contains(caption))
        {
            _songs.Items.Add(caption);
        }
    }

    private void SaveCcliToLibrary(WorshipPlanItem item, string number, string pageTitle)
    {
        // This runs only once per check, and only for lines that point at a saved library song.
        if (_ccliStamp != SongCcliLibraryStamp.Stamped || item.SongId <= 0)
        {
            return;
        }
        var song = _librarySongs.Find(s => s.SongId == item.SongId);
        if (song == null)
        {
            return;
        }
        if (string.Equals((song.CcliNumber ?? string.Empty).Trim(), number, StringComparison.Ordinal))
        {
            // A row already holding this number is still stored again on matching-number reuse.
            StoreSongCcli(song, song.CcliNumber ?? string.Empty);
            return;
        }
        var title = pageTitle.Length > 0 ? pageTitle : song.Title ?? string.Empty;
        // The row being edited is excluded by id, so a song never counts as holding its own
        // number.
        var holder = SongCcliOwnership.FindHolder(KnownSongRows(), number, title, song.SongId, ReadStoredCcliRows);
        var plan = SongCcliOwnership.Plan(holder, title);
        if (holder != null && plan == SongCcliPlan.LinkExisting)
        {
            // The page names a song the library already holds under this number: the row moves to that
            // song, and the planner line is rewritten to point at it.
            if (!RestoreRemovedSong(holder))
            {
                _ccliStamp = SongCcliLibraryStamp.RestoreFailed;
                return;
            }
            PointLinesAtSong(song.SongId, holder);
            item.SongId = holder.SongId;
            return;
        }
        if (holder != null && plan == SongCcliPlan.Ask)
        {
            var answer = SongCcliPrompt.Ask(SongSelectOwner(), holder.Title, title, number);
            // When the number may not be stored here, the answer decides everything and this row
            // is never changed.
            if (!SongCcliOwnership.MayStoreNumberOnThisSong(plan))
            {
                if (answer == SongCcliAnswer.UseExisting)
                {
                    if (!RestoreRemovedSong(holder))
                    {
                        _ccliStamp = SongCcliLibraryStamp.RestoreFailed;
                        return;
                    }
                    PointLinesAtSong(song.SongId, holder);
                    item.SongId = holder.SongId;
                    _ccliStamp = SongCcliLibraryStamp.UsedExisting;
                    return;
                }
                if (answer == SongCcliAnswer.Closed)
                {
                    _ccliStamp = SongCcliLibraryStamp.Closed;
                    return;
                }
                _ccliStamp = SongCcliLibraryStamp.KeptWithoutNumber;
                // This song id is remembered, so lyric fetches do not attach the number to it.
                _withholdLyricCcliSongId = song.SongId;
                return;
            }
        }
        // The previous number goes to the store with the new one, so the change can be judged
        // against what it replaces.
        var before = song.CcliNumber ?? string.Empty;
        song.CcliNumber = number;
        StoreSongCcli(song, before);
    }

    /// <summary>
    /// The library song a plan item points at, by its id first and then by its CCLI number.
    /// </summary>
    private WorshipSong LibrarySongFor(WorshipPlanItem item)
    {
        // The exact row first - a song reached by number through SongSelect has one even when that number
        // is not this row's own and the shared lists know nothing of it.
        if (item.SongId > 0)
        {
            // Kept songs are checked as well, because rows reached by number live there rather
            // than in the library list.
            var known = _librarySongs.Find(s => s.SongId == item.SongId)
                        ?? _keptSongs.Find(s => s.SongId == item.SongId);
            if (known != null)
            {
                return known;
            }
            // Sample plans never touch the database.
            if (!_sample)
            {
                var stored = WorshipPlannerDatabase.Instance.FindSong(item.SongId);
                if (stored != null)
                {
                    // A row found in the database is cached in the kept list, so later lookups
                    // return this same object.
                    _keptSongs.Add(stored);
                    return stored;
                }
            }
        }
        // Then the ordinary rule: the song the typed number holds, kept or not.
        return SongByCcli(item.CcliNumber);
    }

    private WorshipSong SongByCcli(string number)
    {
        var wanted = (number ?? string.Empty).Trim();
        // A blank number never matches, even rows whose own number is blank.
        if (wanted.Length == 0)
        {
            return null;
        }
        var known = _librarySongs.Find(song => string.Equals(song.CcliNumber?.Trim(), wanted, StringComparison.Ordinal));
        if (known != null)
        {
            return known;
        }
        if (!_sample)
        {
            try
            {
                var stored = WorshipPlannerDatabase.Instance.FindSongByCcli(wanted);
                if (stored != null)
                {
                    // A row already loaded for the stored song wins over a second copy of it.
                    var existing = _librarySongs.Find(song => song.SongId == stored.SongId)
                                   ?? _keptSongs.Find(song => song.SongId == stored.SongId);
                    if (existing != null)
                    {
                        return existing;
                    }
                    // Found but not shown: it is kept so the number keeps naming the same song.
                    _keptSongs.Add(stored);
                    return stored;
                }
            }
            catch (Exception ex)
            {
                // A database error is only logged, and the lookup falls back to the kept list.
                SimpleFileLogger.LogError("Could not match a SongSelect song to the library by CCLI number.", ex);
            }
        }
        return _keptSongs.Find(song => string.Equals(song.CcliNumber?.Trim(), wanted, StringComparison.Ordinal));
    }

    /// <summary>
    /// An explicitly chosen songselect song may be removed from the library; picking it is enough to bring it back.
    /// </summary>
    private bool RestoreRemovedSong(WorshipSong song)
    {
        if (!song.Removed)
        {
            return true;
        }
        // In a sample there is no database, so the flag flips in memory only.
        if (_sample)
        {
            song.Removed = false;
            return true;
        }
        try
        {
            // A false result from the store means the song stays removed. The in-memory flag is
            // left set, so a later pick tries again.
            if (!WorshipPlannerDatabase.Instance.RestoreSong(song.SongId))
            {
                // Not coming back into the library is not a choice to "use the existing song": the link
                // and the number write only after the song really is active again.
                return false;
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not restore the SongSelect song to the library.", ex);
            return false;
        }
        song.Removed = false;
        EnsureLibraryCombo(song);
        return true;
    }

    private string CardTitle(WorshipPlanItem item)
    {
        // Only items whose normalised kind is "song" look up a library title.
        var song = string.Equals(WorshipItemKinds.Normalize(item.Kind), "song", StringComparison.Ordinal) ? LibrarySongFor(item) : null;
        return WorshipItemDisplay.ShownTitle(item, WorshipItemDisplay.TypeLabel(item, _types, _generatedDecks), song?.Title);
    }
}
