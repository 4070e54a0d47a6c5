/*
 * Drives the planner form's deck previews, its service-order cards and its week checklist.
 * RefreshDecks resolves the sermon, prayer and announcement files for the service day and stores
 * the paths and presence results in fields. Badge, FillWeek and PaintAttention later read those
 * fields, so they show current deck state only after a refresh. Sample mode skips every disk
 * lookup and save and shows empty decks. The file also keeps the deck order, handles the
 * ProPresenter library folder picker and starts SongSelect lyric fetches. Lyric fetches wait until
 * the form is shown.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// The plan for one service day.
/// </summary>
public partial class FormWorshipPlanner : Form
{
    /// <summary>
    /// Returns the widest of three measurements plus 4: the default MeasureText width, the
    /// single-line unpadded width plus 16, and the label's AutoSize preferred width. The result is
    /// never below 24. Example: measured 80, preferred 82 and unpadded 70 give max(82, 80, 86) + 4
    /// = 90.
    /// </summary>
    static int LabelWidth(Label label)
    {
        // A null label text is measured as empty, so the result falls back toward the 24 px floor.
        var text = label.Text ?? string.Empty;
        var width = TextRenderer.MeasureText(text, label.Font).Width;
        var full = TextRenderer.MeasureText(text, label.Font, new Size(int.MaxValue, int.MaxValue),
            TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width;
        // AutoSize is switched on only long enough to read PreferredSize. The label is left with
        // AutoSize off, whatever it was before.
        label.AutoSize = true;
        var preferred = label.PreferredSize.Width;
        label.AutoSize = false;
        return Math.Max(24, Math.Max(preferred, Math.Max(width, full + 16)) + 4);
    }

    /// <summary>
    /// Searches only one level down: each direct child of the form is checked for a child named
    /// LabelTitle. A match is stretched to the host's client width minus its left edge and a 16 px
    /// margin, with a 160 px minimum.
    /// </summary>
    void ResizeHeaderTitle()
    {
        foreach (Control host in Controls)
        {
            var label = host.Controls["LabelTitle"];
            if (label is not null)
                label.Width = Math.Max(160, host.ClientSize.Width - label.Left - 16);
        }
    }

    /// <summary>
    /// Moves the dragged deck role into the target's slot. Example: [speaker, prayer,
    /// announcements] with announcements dropped on speaker goes from 2 to 0 and gives
    /// [announcements, speaker, prayer]. Dropping speaker on announcements removes index 0 and
    /// inserts at 2, giving [prayer, announcements, speaker]. So a deck moved down lands after its
    /// target.
    /// </summary>
    void ReorderDecks(string dragged, string target)
    {
        var role = WorshipItemKinds.Normalize(dragged);
        var onto = WorshipItemKinds.Normalize(target);
        var order = WorshipPlannerSettings.NormalizeDeckOrder(_deckOrder);
        var from = order.IndexOf(role);
        var to = order.IndexOf(onto);
        // Roles missing from the normalized order, or a drop on itself, change nothing: there is
        // no relayout and no save.
        if (from < 0 || to < 0 || from == to) return;
        order.RemoveAt(from);
        order.Insert(to, role);
        // The field is set before PlaceDecks so the layout uses the new order.
        _deckOrder = order;
        PlaceDecks();
        // In sample mode the new order shows on screen but is not written to settings.
        if (_sample) return;
        try
        {
            // Saves the full settings read back from the form, not only the deck order.
            var settings = ReadSettingsFromForm();
            settings.Save();
            _status.Text = Strings.Get("Worship_DeckOrderSaved");
        }
        catch (Exception ex)
        {
            // On a save failure the new order stays on screen, and the saved message is not shown.
            SimpleFileLogger.LogError("Could not save the deck preview order.", ex);
        }
    }

    /// <summary>The line under this deck's viewport, even if the service is reordered.</summary>
    int LineForDeck(WorshipDeckViewport view) => WorshipDeckMenuTarget.Index(
        _items, _selected, DeckRole(view), DeckSource);

    /// <summary>
    /// The three fixed viewports are matched by reference. Any other viewport needs a positive int
    /// Tag: Tag 7 gives "deck:7". Anything else gives an empty role.
    /// </summary>
    string DeckRole(WorshipDeckViewport view) => ReferenceEquals(view, _sermonView) ? "speaker"
        : ReferenceEquals(view, _prayerView) ? "prayer"
        : ReferenceEquals(view, _announceView) ? "announcements"
        : view.Tag is int deckId && deckId > 0 ? "deck:" + deckId.ToString(CultureInfo.InvariantCulture)
        : string.Empty;

    /// <summary>
    /// Takes the first generated deck row with this id. An unknown id gives an empty source.
    /// </summary>
    string DeckSource(int deckId)
    {
        var row = _generatedDecks.FirstOrDefault(row => row.DeckId == deckId);
        return row?.Source ?? string.Empty;
    }

    string DeckLineSource(WorshipPlanItem item) => WorshipGeneratedDeckMatch.SourceFor(
        item.Kind, item.Title, item.GeneratedDeckId, _generatedDecks);

    /// <summary>
    /// A deck viewport that fails to start leaves a note in its place,
    /// and the rest of the form should still start.
    /// </summary>
    WorshipDeckViewport? CreateDeck(string name, string openTip, string screen, int y, EventHandler? open = null)
    {
        // Any failure while building the viewport is caught here, so the rest of the form can
        // still start.
        try
        {
            // A caller-supplied open handler replaces the default, which opens the given screen.
            var view = new WorshipDeckViewport(name, openTip,
                open ?? ((_, _) => OpenDeck(screen)))
            {
                Location = new Point(0, y),
                Size = new Size(496, 168)
            };
            // The card context menu is attached only when the order board already exists.
            if (_order is not null) view.AttachMenu(_order.CardMenu);
            _decks!.Controls.Add(view);
            return view;
        }
        catch (Exception ex)
        {
            // The fallback label sits 36 px below the slot's top, in the space the viewport would
            // have used. Its name is the viewport name plus "Failed".
            SimpleFileLogger.LogError("Could not create the " + name + " viewport.", ex);
            // Leave a calm note where the viewport would have sat.
            _decks!.Controls.Add(new Label
            {
                Name = name + "Failed",
                AutoSize = false,
                Location = new Point(8, y + 36),
                Size = new Size(470, 96),
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font("Segoe UI", 11F),
                ForeColor = Color.FromArgb(17, 17, 17),
                Text = Strings.Get("Worship_PdfFailed")
            });
            // Callers get null for a failed viewport, which is why RefreshDecks uses
            // null-conditional calls on each view.
            return null;
        }
    }

    /// <summary>
    /// Any role other than prayer or announcements falls through to the sermon result. That
    /// includes an empty role and generated "deck:" roles.
    /// </summary>
    WorshipDeckPresence.Hit DeckHit(string role) =>
        role == "prayer" ? _prayerDeck : role == "announcements" ? _announceDeck : _sermonDeck;

    /// <summary>
    /// Returns null when the church folders already gave a PowerPoint or a PDF for this role, so no
    /// plan-based search is needed. Otherwise every plan line whose deck role matches adds up to
    /// three paths: its resolved file, the asset-transfer open path and the matched generated
    /// deck's output folder. The list can be empty, which is different from null.
    /// </summary>
    List<string>? DeckCandidates(string role, string churchPowerPoint, string churchPdf)
    {
        if (churchPowerPoint.Length > 0 || churchPdf.Length > 0)
            return null;
        var paths = new List<string>();
        foreach (var item in _items)
        {
            if (item is null) continue;
            // The role from the line's kind and slot must match exactly (ordinal), so "deck:N"
            // lines never count as sermon, prayer or announcements here.
            if (!string.Equals(WorshipDeckPresence.Role(item.Kind, DeckLineSource(item)),
                role, StringComparison.Ordinal)) continue;
            var resolved = FileOf(item);
            AddDeckCandidate(paths, resolved);
            AddDeckCandidate(paths, PlanAssetTransfer.OpenPath(
                PlanAssetIdentity.ReadFile(item.ItemJson), resolved));
            var match = WorshipGeneratedDeckMatch.Find(item.Kind, item.Title,
                item.GeneratedDeckId, _generatedDecks);
            AddDeckCandidate(paths, match?.OutputFolder);
        }
        return paths;
    }

    /// <summary>
    /// Trims the path and drops blanks and case-insensitive duplicates, keeping the first spelling
    /// in first-seen order. Example: "C:\A.pdf " then "c:\a.pdf" leaves the single entry
    /// "C:\A.pdf".
    /// </summary>
    static void AddDeckCandidate(List<string> paths, string? path)
    {
        var clean = (path ?? string.Empty).Trim();
        if (clean.Length == 0) return;
        foreach (var old in paths)
            if (string.Equals(old, clean, StringComparison.OrdinalIgnoreCase)) return;
        paths.Add(clean);
    }

    void RefreshDecks()
    {
        var serviceDay = ServiceDay();
        // In sample mode every folder is empty and an empty file set is used, so nothing is read
        // from disk.
        var ann = _sample ? string.Empty : PowerPointFolder(s => s.PathToAnnouncementsPowerPoints);
        var prayer = _sample ? string.Empty : PowerPointFolder(s => s.PathToPrayerRequestsPowerPoints);
        var sermon = _sample ? string.Empty : PowerPointFolder(s => s.PathToSermonPowerPoints);
        var notes = _sample ? string.Empty : PowerPointFolder(s => s.PathToSermonNotes);
        var resolved = _sample
            ? new WorshipDeckFiles()
            : WorshipDeckResolve.Load(serviceDay, ann, prayer, sermon, notes, SlideLibraryLayout.DefaultMediaRoot());
        var files = resolved.Located;
        var sermonPdf = resolved.SermonPdf;
        var prayerPdf = resolved.PrayerPdf;
        var announcePdf = resolved.AnnouncePdf;
        // Stored for later readers. For example, FillWeek checks _sermonPptx for the Wednesday
        // notes row.
        _sermonPptx = files.Sermon;
        _prayerPptx = files.Prayer;
        _announcePptx = files.Announcements;
        _sermonPdf = sermonPdf;
        _prayerPdf = prayerPdf;
        _announcePdf = announcePdf;

        // Candidate lists are built per role from the located PowerPoint and resolved PDF. A role
        // that already has either gets null.
        var set = _sample
            ? new WorshipDeckPresence.Set()
            : WorshipDeckPresence.FromChurch(serviceDay, resolved, sermon, prayer, ann,
                DeckCandidates("sermon", files.Sermon, sermonPdf),
                DeckCandidates("prayer", files.Prayer, prayerPdf),
                DeckCandidates("announcements", files.Announcements, announcePdf));
        // These results feed DeckHit, Badge, FillWeek and PaintAttention until the next refresh.
        _sermonDeck = set.Sermon;
        _prayerDeck = set.Prayer;
        _announceDeck = set.Announcements;

        // Each viewport is applied in its own try, so one failing preview does not stop the other
        // two. The expected PDF path is passed only while the deck is not ready.
        try { _sermonView?.Apply("speaker", Strings.Get("Worship_DeckSermon"), set.Sermon.Pdf, set.Sermon.PowerPoint, set.Sermon.Ready ? string.Empty : set.Sermon.ExpectedPdf); }
        catch (Exception ex) { SimpleFileLogger.LogError("The sermon viewport failed.", ex); }
        try { _prayerView?.Apply("prayer", Strings.Get("Worship_DeckPrayer"), set.Prayer.Pdf, set.Prayer.PowerPoint, set.Prayer.Ready ? string.Empty : set.Prayer.ExpectedPdf); }
        catch (Exception ex) { SimpleFileLogger.LogError("The prayer viewport failed.", ex); }
        try { _announceView?.Apply("announcements", Strings.Get("Worship_DeckAnnouncements"), set.Announcements.Pdf, set.Announcements.PowerPoint, set.Announcements.Ready ? string.Empty : set.Announcements.ExpectedPdf); }
        catch (Exception ex) { SimpleFileLogger.LogError("The announcements viewport failed.", ex); }

        // Repair is offered when any one of the three resolved PDFs is missing. This checks the
        // resolver's PDFs, not the presence results.
        if (!_sample)
            if (sermonPdf.Length == 0 || prayerPdf.Length == 0 || announcePdf.Length == 0)
                OfferDeckRepair(files, false);

        // Thumbnails are not queued during a rebind. The later steps still run: layout, the PDF
        // refresh request and the folder watch.
        if (!_rebinding) QueueThumbs();
        PlaceDecks();
        QueueDeckPdfRefresh("planner");
        ArmDeckFolderWatch();
    }

    /// <summary>The order, as the board draws it: kind badge, time, what the slide is, the line under the title, status.</summary>
    List<WorshipPlanCardModel> CardRows()
    {
        // Builds one card per plan line in plan order. Index is the line's position in _items.
        var rows = new List<WorshipPlanCardModel>();
        // Column visibility is read once for the whole pass.
        var cols = _columns;
        for (var i = 0; i < _items.Count; i++)
        {
            var item = _items[i];
            var kind = WorshipItemKinds.Normalize(item.Kind);
            // Header lines keep their title but blank the time, type, detail, badge and thumbnail.
            // Badge colors are still copied.
            var header = kind == "header";
            Badge(item, out var badge, out var back, out var fore, out var open);
            var typeName = WorshipItemDisplay.TypeLabel(item, _types, _generatedDecks);
            var title = CardTitle(item);
            var wrongFile = WorshipFileKind.MismatchedPowerPoint(item);
            // A line holding a non-PowerPoint file gets no length, and its note is left out of the
            // detail too.
            var length = wrongFile ? string.Empty : PlannerColumns.LengthText(item.DurationSeconds);
            // Example: with the Time column off, Time is empty for every row, not only headers.
            rows.Add(new WorshipPlanCardModel
            {
                Index = i, Kind = kind, Header = header,
                Time = header ? string.Empty : (cols.Time ? ServiceOrderClock.Format(item.StartTime) : string.Empty),
                TypeName = header ? string.Empty : (cols.Type ? typeName : string.Empty),
                Title = title,
                Detail = header ? string.Empty : PlannerColumns.Detail(cols, length, DetailLine(item), wrongFile ? string.Empty : item.Note),
                Badge = header ? string.Empty : badge,
                BadgeBack = back, BadgeFore = fore, ShowOpen = open,
                Thumb = header ? null : WorshipItemThumb.Quick(ModelFor(item), 112, 56)
            });
        }
        return rows;
    }

    /// <summary>Renders each card's look in the background and paints it when ready. Cancels itself if the plan rebinds meanwhile.</summary>
    void QueueThumbs()
    {
        // Does nothing until the order board exists, or once the form is disposed.
        if (_order is null || IsDisposed) return;
        // Each call starts a new wave number and gives it to the board. Every finished image
        // carries the wave it was started under, so the board can compare it with ThumbWave.
        _thumbWave++;
        var wave = _thumbWave;
        _order.ThumbWave = wave;
        for (var i = 0; i < _items.Count; i++)
        {
            var item = _items[i];
            if (WorshipItemKinds.Normalize(item.Kind) == "header") continue;
            var model = ModelFor(item);
            // Copied per pass because the loop variable is shared by all callbacks. Without the
            // copy, every callback would see the final count.
            var index = i;
            WorshipItemThumb.FillLater(model, 112, 56, wave, (readyWave, image) =>
            {
                // The callback can arrive after the form closes or before it has a handle. Both
                // cases drop the image.
                if (IsDisposed || !IsHandleCreated) return;
                try
                {
                    // Marshals the paint onto the form's UI thread.
                    BeginInvoke(new Action(() =>
                    {
                        // Disposal is checked again, because the form can close between queueing
                        // and running.
                        if (!IsDisposed) _order.SetThumb(index, readyWave, image);
                    }));
                }
                catch (InvalidOperationException) { }
            });
        }
    }

    /// <summary>What the slide is, who wrote it, and whether we can show it.</summary>
    string DetailLine(WorshipPlanItem item)
    {
        // The checks run in order: a wrong-file line first, then song, scripture and video, then
        // every other kind.
        var kind = WorshipItemKinds.Normalize(item.Kind);
        // For a non-PowerPoint file the detail is just the file name from the item's "file" value,
        // or the video reference when that is blank. If the path has no name part, the whole path
        // is shown.
        if (WorshipFileKind.MismatchedPowerPoint(item))
        {
            var wrongPath = WorshipItemCapture.Get(item.ItemJson, "file").Trim();
            if (wrongPath.Length == 0) wrongPath = (item.Video?.Reference ?? string.Empty).Trim();
            var wrongName = Path.GetFileName(wrongPath);
            return wrongName.Length > 0 ? wrongName : wrongPath;
        }
        if (kind == "song")
        {
            // Song parts are joined with " · ". Example: author "A. Writer", key G and CCLI 12345
            // give the author, then the localized key word and "G", then "CCLI 12345". A missing
            // CCLI number shows the CCLI badge text instead.
            var song = LibrarySongFor(item);
            var parts = new List<string>();
            if (song is not null && !string.IsNullOrWhiteSpace(song.Author)) parts.Add(song.Author.Trim());
            var key = PlanSongLink.EffectiveKey(item.SongKey, song?.SongKey);
            string keyText = key.Length == 0 ? string.Empty : Strings.Get("Worship_KeyWord") + " " + key;
            if (keyText.Length > 0) parts.Add(keyText);
            string ccli = string.IsNullOrWhiteSpace(item.CcliNumber)
                ? Strings.Get("Worship_CcliBadge")
                : "CCLI " + item.CcliNumber;
            parts.Add(ccli);
            // The last-used date is always formatted M/d/yyyy in invariant culture, then placed
            // into the localized template.
            if (song is not null && song.LastUsed.HasValue)
                parts.Add(string.Format(CultureInfo.CurrentCulture,
                    Strings.Get("Worship_SongLastUsed"),
                    song.LastUsed.Value.ToString("M/d/yyyy", CultureInfo.InvariantCulture)));
            return string.Join(" · ", parts);
        }
        // A scripture line shows its reference, or falls back to the title when that is blank.
        if (kind == "scripture")
            return string.IsNullOrWhiteSpace(item.Scripture) ? item.Title : item.Scripture;
        if (kind == "video" && item.Video is not null)
        {
            // A Fallback value that starts with "Worship_" is treated as a resource key and
            // localized. Other values are shown as they are.
            var approval = item.Video.Fallback ?? string.Empty;
            if (approval.StartsWith("Worship_", StringComparison.Ordinal)) approval = Strings.Get(approval);
            var reference = item.Video.Reference;
            var charge = item.Video.LicenseNote.Trim();
            // The manual note prefers the license note, then the reference, then the line's own
            // note. Example: license "Paid" and approval "Approved" give "Paid — Approved".
            var manualNote = charge.Length > 0 ? charge : reference;
            if (manualNote.Length == 0) manualNote = item.Note;
            if (approval.Length > 0)
                return manualNote.Length > 0 ? manualNote + " — " + approval : approval;
            return manualNote;
        }

        // Other kinds show the line's note first, then the matching type's detail, then nothing.
        // The type lookup uses the normalized kind and exact equality.
        var type = _types.FirstOrDefault(type => type.Kind == kind);
        if (!string.IsNullOrWhiteSpace(item.Note)) return item.Note;
        if (type is not null) return type.Detail;
        return string.Empty;
    }

    /// <summary>The badge on each line: a song's CCLI, a missing deck, a missing file, or a video's approval state.</summary>
    void Badge(WorshipPlanItem item, out string text, out Color back, out Color fore, out bool open)
    {
        // Badge priority: a song without CCLI, then a missing deck, then a wrong file type, then
        // the video state, then ready. Only the missing-deck badge offers an open action.
        var kind = WorshipItemKinds.Normalize(item.Kind);
        // Which deck this line fills, and whether that deck is ready.
        var slot = DeckLineSource(item);
        var deck = WorshipDeckPresence.Role(kind, slot);
        // DeckHit is consulted only when the line maps to a deck role.
        bool deckReady = deck.Length > 0 && DeckHit(deck).Ready;
        // A line also counts as missing when it points at a generated deck that is not present.
        bool deckMissing = (deck.Length > 0 && !DeckHit(deck).Ready)
            || WorshipDeckPresence.GeneratedLineIsMissing(kind, slot, deckReady);
        bool needsCcli = kind == "song" && string.IsNullOrWhiteSpace(item.CcliNumber);
        if (needsCcli)
        {
            text = Strings.Get("Worship_CcliBadge");
            back = Color.FromArgb(255, 210, 63);
            fore = Color.Black;
            open = false;
        }
        else if (deckMissing)
        {
            text = Strings.Get("Worship_DeckMissing");
            back = Color.FromArgb(255, 210, 63);
            fore = Color.Black;
            open = true;
        }
        else if (WorshipFileKind.MismatchedPowerPoint(item))
        {
            text = Strings.Get("Worship_NotPowerPointBadge");
            back = Color.FromArgb(255, 210, 63);
            fore = Color.Black;
            open = false;
        }
        else if (kind == "video")
        {
            VideoBadge(item.Video, out text, out back, out fore);
            open = false;
        }
        else
        {
            text = Strings.Get("Worship_DeckReady");
            back = Color.FromArgb(223, 243, 228);
            fore = Color.FromArgb(14, 77, 31);
            open = false;
        }
    }

    /// <summary>
    /// Maps the video's status to a badge. An unknown status, and a null video, fall to the red
    /// missing badge.
    /// </summary>
    static void VideoBadge(WorshipVideo? video, out string text, out Color back, out Color fore)
    {
        var status = video?.Status ?? string.Empty;
        if (status == "ready")
        {
            text = Strings.Get("Worship_VideoReady");
            back = Color.FromArgb(14, 77, 31);
            fore = Color.White;
        }
        else if (status == "downloading")
        {
            // The download percent is clamped to at least 0. A null video shows 0.
            text = string.Format(CultureInfo.CurrentCulture,
                Strings.Get("Worship_VideoDownloading"), Math.Max(0, video?.Percent ?? 0));
            back = Color.FromArgb(29, 78, 216);
            fore = Color.White;
        }
        else if (status == "link" || (video is not null && video.Source == "stream"
            && WorshipVideoRules.IsStreamPage(video.Reference)))
        {
            text = Strings.Get("Worship_VideoLinkOnly");
            back = Color.FromArgb(255, 210, 63);
            fore = Color.Black;
        }
        else
        {
            text = Strings.Get("Worship_VideoMissing");
            back = Color.FromArgb(185, 28, 28);
            fore = Color.White;
        }
    }

    /// <summary>The four days of the service week.</summary>
    void FillWeek()
    {
        // True when any song lacks a CCLI number. This drives the Saturday warning row.
        var cciss = _items.Any(item => WorshipItemKinds.Normalize(item.Kind) == "song"
            && string.IsNullOrWhiteSpace(item.CcliNumber));
        var speaker = _items.Any(item => WorshipItemKinds.Normalize(item.Kind) == "speaker"
            && !string.IsNullOrWhiteSpace(item.Title));
        // Scripture counts as present when the scripture box has text, when any scripture line
        // exists, or when a speaker line carries a reference.
        var verse = _scripture.Text.Trim().Length > 0
            || _items.Any(item => WorshipItemKinds.Normalize(item.Kind) == "scripture"
                || (WorshipItemKinds.Normalize(item.Kind) == "speaker"
                    && !string.IsNullOrWhiteSpace(item.Scripture)));
        var singing = _items.Any(item => WorshipItemKinds.Normalize(item.Kind) == "song");
        var builtThisService = ServiceFolderBuilt();

        // Four day groups are built in a fixed order. In sample mode the Wednesday notes row
        // always shows missing. The Friday rows read the deck results left by the last
        // RefreshDecks. The first and last Sunday rows are always ok.
        _week.Show(new[]
        {
            (Strings.Get("Worship_WeekWed"),
                new[]
                {
                    Row(_sample || _sermonPptx.Length == 0 ? "miss" : "ok",
                        _sample || _sermonPptx.Length == 0 ? "Worship_WeekNotesOut" : "Worship_WeekNotesIn"),
                    Row(speaker ? "ok" : "miss",
                        speaker ? "Worship_WeekSpeakerIn" : "Worship_WeekSpeakerOut"),
                    Row(verse ? "ok" : "miss",
                        verse ? "Worship_WeekScriptureIn" : "Worship_WeekScriptureOut"),
                    Row(singing ? "ok" : "warn",
                        singing ? "Worship_WeekSongsIn" : "Worship_WeekSongsOut")
                }),
            (Strings.Get("Worship_WeekFri"),
                new[]
                {
                    Row(_prayerDeck.Ready ? "ok" : "miss",
                        _prayerDeck.Ready ? "Worship_WeekPrayerIn" : "Worship_WeekPrayerOut"),
                    Row(_announceDeck.Ready ? "ok" : "miss",
                        _announceDeck.Ready ? "Worship_WeekAnnounceIn" : "Worship_WeekAnnounceOut"),
                    Row(_sermonDeck.Ready ? "ok" : "miss",
                        _sermonDeck.Ready ? "Worship_WeekSermonIn" : "Worship_WeekSermonOut")
                }),
            (Strings.Get("Worship_WeekSat"),
                new[]
                {
                    Row(cciss ? "warn" : "ok",
                        cciss ? "Worship_CcliBadge" : "Worship_WeekCcliIn"),
                    BuiltWeekRow(builtThisService),
                    Row(_saturday.Checked ? "ok" : "warn",
                        _saturday.Checked ? "Worship_WeekAutoOn" : "Worship_WeekAutoOff")
                }),
            (Strings.Get("Worship_WeekSun"),
                new[]
                {
                    Row("ok", "Worship_WeekSunday"),
                    Row(_done.Checked ? "ok" : "warn",
                        _done.Checked ? "Worship_WeekDone" : "Worship_WeekNotDone"),
                    Row("ok", "Worship_WeekCounts")
                })
        });
    }

    /// <summary>
    /// An unbuilt folder shows missing. A built one looks up when it was sent to the presentation
    /// PC: "info" with that time when sent, "ok" otherwise.
    /// </summary>
    WorshipWeekRow BuiltWeekRow(bool built)
    {
        if (!built) return Row("miss", "Worship_WeekNotBuilt");
        DateTime? sent = null;
        try
        {
            sent = PresentationPcFile.SentAt(PresentationSentLog.Load(),
                ServiceDay(), _service.Text);
        }
        catch (Exception) { sent = null; }
        return new WorshipWeekRow
        {
            State = sent.HasValue ? "info" : "ok",
            Text = PresentationSentLine.Text(sent)
        };
    }

    /// <summary>Whether this service's folder has been built.</summary>
    bool ServiceFolderBuilt()
    {
        // Sample mode passes no playlist memory. Any failure is logged and read as not built.
        try
        {
            var memory = _sample ? null : WorshipPlaylistMemory.Load();
            return WorshipServiceFolder.IsBuilt(ServiceDay(), _service.Text.Trim(),
                _output.Text.Trim(), PresentationSoftware.IsProPresenter, memory);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError(
                "Could not check whether this service was built.", ex);
            return false;
        }
    }

    static WorshipWeekRow Row(string state, string key) => new()
    {
        State = state,
        Text = Strings.Get(key)
    };

    /// <summary>A calm tint plus a word in text once setup needs something.</summary>
    void PaintAttention()
    {
        // Counts up to four problems: songs without CCLI (counted once however many), plus each of
        // the three decks that is not ready. Example: two songs without CCLI and a missing prayer
        // deck give 2.
        var count = 0;
        if (_items.Any(item => WorshipItemKinds.Normalize(item.Kind) == "song"
            && string.IsNullOrWhiteSpace(item.CcliNumber))) count++;
        if (!_sermonDeck.Ready) count++;
        if (!_prayerDeck.Ready) count++;
        if (!_announceDeck.Ready) count++;
        if (count == 0)
        {
            // Clearing resets only the back color; the fore color set earlier stays.
            _status.BackColor = RockTheme.Page;
            return;
        }
        _status.BackColor = Color.FromArgb(255, 210, 63);
        _status.ForeColor = Color.Black;
        // An existing status message is kept. The count text fills only an empty status.
        if (string.IsNullOrWhiteSpace(_status.Text))
            _status.Text = string.Format(CultureInfo.CurrentCulture,
                Strings.Get("Worship_Attention"), count);
    }

    void BrowseLibraryFolder()
    {
        // On a PC whose presentation fields are locked, the picker never opens, and the attempt is
        // only logged.
        if (PresentationFieldsLocked())
        {
            SimpleFileLogger.LogWarning(
                "Browse library folder was used on a PC that is not the Presentation PC.", null);
            return;
        }
        // The dialog starts at the full form of the current folder text, or empty when that text
        // is blank or invalid.
        var picker = new FullPathFolderDialog
        {
            Title = Strings.Get("Worship_LibraryBrowseTitle"),
            SelectedPath = LibraryFullPath(_library.Text)
        };
        using (picker)
        {
            try
            {
                // Cancelling the dialog returns without a message.
                if (OwnedDialog.ShowFileDialog(this, picker) != DialogResult.OK) return;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError(
                    "The ProPresenter library folder window did not open.", ex);
                Notice(string.Format(CultureInfo.CurrentCulture,
                    Strings.Get("Worship_LibraryBrowseFailed"), ex.Message));
                return;
            }
            var path = WorshipLibraryFolder.PickedFolder(picker.SelectedPath);
            if (path.Length == 0)
            {
                SimpleFileLogger.LogWarning(
                    "Browse library folder closed without a path.", null);
                Notice(Strings.Get("Worship_LibraryFolderBlank"));
                return;
            }
            // The picked path is put in the box even when it does not exist, but it is saved only
            // if the folder is there.
            _library.Text = path;
            if (!Directory.Exists(path))
            {
                SimpleFileLogger.LogWarning("The ProPresenter library folder does not exist: " + path, null);
                Notice(WorshipLibraryFolder.Message(WorshipLibraryFolderState.Missing, path));
                return;
            }
            SaveLibraryFolder(true);
        }
    }

    /// <summary>
    /// Saves the library folder with the flag off, unlike the browse path, which passes true.
    /// </summary>
    void LibraryFolderLeft() => SaveLibraryFolder(false);

    /// <summary>
    /// Blank input and paths that GetFullPath rejects for their format, length or IO give empty.
    /// Other exceptions still propagate.
    /// </summary>
    static string LibraryFullPath(string? path)
    {
        var clean = (path ?? string.Empty).Trim();
        if (clean.Length == 0) return string.Empty;
        try { return Path.GetFullPath(clean); }
        catch (Exception ex) when (ex is ArgumentException or NotSupportedException
            or PathTooLongException or IOException) { return string.Empty; }
    }

    /// <summary>Starts the lyric fetch once the page is shown.</summary>
    void ScheduleLyricFetch()
    {
        // Skipped in sample mode, after the fetch is closed, or once the form is disposed.
        if (_sample || _lyricFetchClosed || IsDisposed) return;
        // Before the form has a handle or is visible, the request is remembered so it can start
        // once the form is shown.
        if (!IsHandleCreated || !Visible)
        {
            _lyricFetchWhenShown = true;
            return;
        }
        try
        {
            // Deferred to the message loop, so the fetch starts after the current event finishes.
            BeginInvoke(new Action(StartScheduledLyricFetch));
        }
        catch (InvalidOperationException)
        {
            // If the handle vanished before the invoke, the request is kept for the next showing.
            _lyricFetchWhenShown = true;
        }
    }

    void StartScheduledLyricFetch()
    {
        // The pending flag is cleared first, so a later schedule is not run twice. The returned
        // task is not awaited; RunLyricFetchAsync logs its own failures.
        _lyricFetchWhenShown = false;
        RunLyricFetchAsync(false);
    }

    void FetchLyricsForService()
    {
        if (_sample || IsDisposed)
        {
            // A disposed form gets no status update.
            if (!IsDisposed) _status.Text = Strings.Get("Worship_LyricFetchNone");
            return;
        }
        // A button press clears the broken-browser flag, so manual fetches always retry.
        _lyricBrowserBroken = false;
        RunLyricFetchAsync(true);
    }

    void SignInToSongSelectForLyrics()
    {
        // The address override is set before the view switches, so the SongSelect view opens on
        // the home page.
        _songSelectAddressOverride = SongSelectHome;
        ShowView("songselect");
        // Fire-and-forget; the wrapper below logs any failure.
        _ = ResumeAfterSignInAsync();
    }

    async Task ResumeAfterSignInAsync()
    {
        try { await MaybeResumeLyricFetchAsync().ConfigureAwait(true); }
        catch (Exception ex) { SimpleFileLogger.LogError("SongSelect sign-in could not continue the lyric fetch.", ex); }
    }

    async Task RunLyricFetchAsync(bool fromButton)
    {
        // RunLyricFetchAsync also stops after the fetch is closed, so a button press then does
        // nothing.
        if (_sample || _lyricFetchClosed || IsDisposed) return;
        // Automatic runs stop while the lyric browser is marked broken; button runs continue.
        if (_lyricBrowserBroken && !fromButton) return;
        try
        {
            _lyricQueue.Enqueue(SongsNeedingLyrics());
            // A paused queue waits for sign-in and shows the notice instead of pumping.
            if (_lyricQueue.IsPaused)
            {
                ShowLyricNotice();
                if (fromButton) _status.Text = Strings.Get("Worship_LyricFetchNeedSignIn");
                return;
            }
            if (fromButton)
            {
                // Pending songs plus the one in progress. Example: three queued and one fetching
                // shows 4.
                var count = _lyricQueue.PendingSongIds.Count + (_lyricQueue.CurrentSongId is null ? 0 : 1);
                _status.Text = count == 0
                    ? Strings.Get("Worship_LyricFetchNone")
                    : string.Format(CultureInfo.CurrentCulture,
                        Strings.Get("Worship_LyricFetchQueued"), count);
            }
            // The pump resumes on the form's context, so later UI work stays on the UI thread.
            await PumpAsync().ConfigureAwait(true);
        }
        catch (Exception ex) { SimpleFileLogger.LogError("SongSelect lyrics could not be fetched.", ex); }
    }
}
