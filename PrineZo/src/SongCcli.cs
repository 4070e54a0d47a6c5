using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// Decides, when the song editor closes, what happens when another song already stores the
    /// CCLI number typed into this one.
    /// </summary>
    public static class SongCcliEditorGate
    {
        /// <summary>
        /// The CCLI number already stored for the song being edited. Another library copy of the
        /// same row is read first, then the editor's own copy in the library, and only when the
        /// library cannot say is <paramref name="findSong"/> asked.
        /// </summary>
        public static string StoredNumber(
            int songId,
            WorshipSong editing,
            IEnumerable<WorshipSong>? library,
            Func<int, WorshipSong?> findSong)
        {
            // An unsaved song has no stored number, so empty is returned without looking anything
            // up.
            if (songId <= 0)
                return string.Empty;

            // A null result means the library holds no copy of this row; an empty string means it
            // holds one with no number, and that answer is kept rather than asking findSong.
            string fromLibrary = ListedNumber(songId, editing, library);
            if (fromLibrary != null)
                return fromLibrary;

            WorshipSong? stored = findSong != null ? findSong(songId) : null;
            return (stored?.CcliNumber ?? string.Empty).Trim();
        }

        /// <summary>
        /// Runs when the editor closes, and decides whether this song may keep the number typed
        /// into it.
        /// </summary>
        /// <remarks>
        /// A song with the same title that already holds the number is linked instead. For a song
        /// with another title the answer decides: use that song (after confirming the edits are
        /// dropped), or keep this song without the number.
        /// </remarks>
        public static SongCcliEditorResult Resolve(
            WorshipSong editing,
            string storedNumber,
            IEnumerable<WorshipSong> library,
            Func<string, IReadOnlyList<WorshipSong>> readStored,
            Func<string, string, string, SongCcliAnswer> ask,
            Func<string, string, bool> confirmDiscard,
            Func<WorshipSong, bool> restore)
        {
            // The typed number is compared trimmed, so " 123 " and "123" count as the same number.
            string number = (editing.CcliNumber ?? string.Empty).Trim();
            // Empty typed numbers and numbers the saved row already stores are saved straight
            // away, with no search for another holder.
            if (number.Length == 0 ||
                SongCcliOwnership.AlreadyStoresThisNumber(editing.SongId, storedNumber, number))
                return SongCcliEditorResult.Save(null);

            // The editing song's own id and the editing object itself are left out of the search,
            // so a song is never its own holder.
            WorshipSong? holder = SongCcliOwnership.FindHolder(library?.Where(s => !ReferenceEquals(s, editing)), number, editing.Title, editing.SongId, readStored);
            SongCcliPlan plan = SongCcliOwnership.Plan(holder, editing.Title);

            // Nobody else uses it: store it here.
            if (holder == null || SongCcliOwnership.MayStoreNumberOnThisSong(plan))
                return SongCcliEditorResult.Save(null);

            // Same title: the edits are saved onto the holder's row by taking its SongId, so no
            // second row carries the number.
            if (plan == SongCcliPlan.LinkExisting)
            {
                // A removed holder is restored first; if that fails nothing has moved yet, and
                // the editor stays open.
                if (!Restored(holder, restore))
                    return SongCcliEditorResult.Failed();

                // Changing SongId here makes the later save write to the holder's row instead of
                // this one.
                editing.SongId = holder.SongId;
                return SongCcliEditorResult.Save(holder);
            }

            // With no prompt available the answer falls back to KeepWithoutNumber, so the save
            // still goes ahead without the number.
            SongCcliAnswer answer = ask != null
                ? ask(holder.Title, editing.Title, number)
                : SongCcliAnswer.KeepWithoutNumber;

            // UseExisting opens the holder instead of saving; the typed edits are lost, so a
            // second confirmation is needed first.
            if (answer == SongCcliAnswer.UseExisting)
            {
                // A missing confirmDiscard counts as a refusal, so edits are never dropped without
                // a prompt.
                if (confirmDiscard == null || !confirmDiscard(holder.Title, editing.Title))
                    return SongCcliEditorResult.Stopped();

                if (!Restored(holder, restore))
                    return SongCcliEditorResult.Failed();

                return SongCcliEditorResult.Show(holder);
            }

            // Under the Ask plan only KeepWithoutNumber gets past this; a closed prompt stops the
            // save and leaves the editor open.
            if (!SongCcliOwnership.MayWritePageLyrics(plan, answer))
                return SongCcliEditorResult.Stopped();

            // The other song keeps its number; this one is saved without it.
            editing.CcliNumber = string.Empty;
            // The number is cleared on the editing copy before the save, so the holder stays the
            // only song that carries it.
            return SongCcliEditorResult.WithoutNumber();
        }

        /// <summary>True when this outcome writes the lyrics and the rest to this song.</summary>
        public static bool Writes(SongCcliEditorResult result)
            => result.Outcome == SongCcliEditorOutcome.Save || result.Outcome == SongCcliEditorOutcome.SaveWithoutNumber;

        /// <summary>Writes this song through <paramref name="save"/> when the outcome writes it.</summary>
        public static bool Write(SongCcliEditorResult result, WorshipSong editing, Func<WorshipSong, bool> save)
            => Writes(result) && save(editing);

        /// <summary>
        /// The number another library copy of this row carries, else the one the editor's own
        /// copy carries, or null when the library has no copy of it.
        /// </summary>
        private static string? ListedNumber(int songId, WorshipSong editing, IEnumerable<WorshipSong>? library)
        {
            // Null rather than empty means "the library cannot say", so the caller goes on to ask
            // findSong.
            if (library == null)
                return null;

            string? unedited = null;
            foreach (WorshipSong song in library)
            {
                if (song == null || song.SongId != songId)
                    continue;
                // The first other object with the same id wins at once, ahead of the editor's own
                // copy, which may already hold edits.
                if (!ReferenceEquals(song, editing))
                    return (song.CcliNumber ?? string.Empty).Trim();

                // Only the first copy seen is kept when the editing object appears more than once.
                unedited ??= (song.CcliNumber ?? string.Empty).Trim();
            }

            return unedited;
        }

        private static bool Restored(WorshipSong holder, Func<WorshipSong, bool> restore)
        {
            // A row that was never removed needs no restore; a removed one counts as restored only
            // when restore exists and returns true.
            if (!holder.Removed)
                return true;
            return restore != null && restore(holder);
        }
    }

    /// <summary>
    /// What a lyric import decided: whether to write, whether to withhold the number, and on
    /// which song.
    /// </summary>
    public sealed class SongCcliLyricDecision
    {
        /// <summary>
        /// Only the factories below call this, so a decision either writes or stops, and
        /// RestoreFailed is only ever set together with a stop.
        /// </summary>
        private SongCcliLyricDecision(
            bool writeLyrics,
            bool withholdNumber,
            bool restoreFailed,
            WorshipSong target,
            WorshipSong linked)
        {
            WriteLyrics = writeLyrics;
            WithholdNumber = withholdNumber;
            RestoreFailed = restoreFailed;
            Target = target;
            Linked = linked;
        }

        /// <summary>True when the lyrics are written to <see cref="Target"/>.</summary>
        public bool WriteLyrics { get; }

        /// <summary>The page number is not stored on this song.</summary>
        public bool WithholdNumber { get; }

        /// <summary>The other row was still removed and could not be brought back, so nothing ran.</summary>
        public bool RestoreFailed { get; }

        /// <summary>
        /// The song to write to, which is the linked row when the lyrics go there.
        /// </summary>
        public WorshipSong Target { get; }

        /// <summary>The row that already holds the number, when this song was linked to it.</summary>
        public WorshipSong Linked { get; }

        public static SongCcliLyricDecision Write(WorshipSong target, bool withholdNumber, WorshipSong linked = null) =>
            new SongCcliLyricDecision(true, withholdNumber, false, target, linked);

        public static SongCcliLyricDecision Stop(WorshipSong target, WorshipSong linked = null) =>
            new SongCcliLyricDecision(false, false, false, target, linked);

        /// <summary>The row could not be brought back, so nothing is written.</summary>
        public static SongCcliLyricDecision CouldNotRestore(WorshipSong target) =>
            new SongCcliLyricDecision(false, false, true, target, null);
    }

    /// <summary>
    /// When a SongSelect flow may write lyrics for a page it just fetched.
    /// </summary>
    /// <remarks>
    /// A page whose CCLI number is already stored on another song must not be written over it
    /// without somebody choosing which of the two keeps the number.
    /// </remarks>
    public static class SongCcliLyricImport
    {
        /// <summary>
        /// What SongSelect's page is allowed to do to this song's lyrics, settled before anything
        /// is written.
        /// </summary>
        /// <param name="song">The song the page was fetched for.</param>
        /// <param name="pageTitle">The page's title.</param>
        /// <param name="pageNumber">The CCLI number the page carries.</param>
        /// <param name="background">True when nobody is asked and nothing should appear.</param>
        /// <param name="withholdSongId">A song that takes the lyrics without storing the number.</param>
        /// <param name="loaded">The songs already loaded.</param>
        /// <param name="readStored">Reads the stored songs that carry a number.</param>
        /// <param name="lines">The service plan's lines, pointed at the holder when it is used instead.</param>
        /// <param name="restore">Brings a removed row back.</param>
        /// <param name="ask">Asks what to do, never in the background.</param>
        /// <param name="log">Where a background stop is recorded.</param>
        public static SongCcliLyricDecision Decide(
            WorshipSong song,
            string pageTitle,
            string pageNumber,
            bool background,
            int withholdSongId,
            IEnumerable<WorshipSong> loaded,
            Func<string, IReadOnlyList<WorshipSong>> readStored,
            IList<WorshipPlanItem> lines,
            Func<WorshipSong, bool> restore,
            Func<string, string, string, SongCcliAnswer> ask,
            Action<string> log)
        {
            // A song marked for withholding takes the page's lyrics without its number, so it
            // skips the holder search.
            bool withhold = song.SongId > 0 && song.SongId == withholdSongId;
            string number = SongSelectSongMatch.Digits(pageNumber);
            // A song that already has a number, or a page with no digits, writes its lyrics at
            // once; the number is only disputed when this song has none yet.
            if (withhold || number.Length == 0 || !string.IsNullOrWhiteSpace(song.CcliNumber))
                return SongCcliLyricDecision.Write(song, withhold);

            // The page title decides the plan when it has one, so a page fetched for a song with
            // another title can still match the holder.
            string title = !string.IsNullOrWhiteSpace(pageTitle) ? pageTitle.Trim() : song.Title ?? string.Empty;

            WorshipSong? holder = SongCcliOwnership.FindHolder(loaded, number, title, song.SongId, readStored);
            SongCcliPlan plan = SongCcliOwnership.Plan(holder, title);

            if (holder == null || plan == SongCcliPlan.StoreOnThisSong)
                return SongCcliLyricDecision.Write(song, false);

            // In the background nobody can be asked, so anything other than storing here is logged
            // and nothing is written.
            if (background)
            {
                log?.Invoke(
                    "SongSelect lyrics were not saved in the background. CCLI "
                    + number
                    + " is already stored on \""
                    + (holder.Title ?? string.Empty)
                    + "\". \""
                    + title
                    + "\" was left as it is.");
                return SongCcliLyricDecision.Stop(song);
            }

            // Same title: the holder keeps the number, and the plan's lines are moved to point at
            // it.
            if (plan == SongCcliPlan.LinkExisting)
            {
                if (!Restored(holder, restore))
                    return SongCcliLyricDecision.CouldNotRestore(song);

                // The plan's lines follow the row that holds the number.
                PointLines(lines, song.SongId, holder.SongId);

                // The holder's own lyrics are kept rather than written over.
                if (WorshipSongContent.HasUsableLyrics(holder.Lyrics))
                    return SongCcliLyricDecision.Stop(song, holder);

                // Only a holder with no usable lyrics takes the page's lyrics, and it keeps its
                // own number.
                return SongCcliLyricDecision.Write(holder, withholdNumber: false, linked: holder);
            }

            // With no prompt available the answer falls back to KeepWithoutNumber.
            SongCcliAnswer answer = ask != null ? ask(holder.Title, title, number) : SongCcliAnswer.KeepWithoutNumber;

            if (answer == SongCcliAnswer.UseExisting)
            {
                if (!Restored(holder, restore))
                    return SongCcliLyricDecision.CouldNotRestore(song);

                PointLines(lines, song.SongId, holder.SongId);
                // Under the Ask plan UseExisting never passes this check, so this branch always
                // stops with the lines pointed at the holder.
                if (!SongCcliOwnership.MayWritePageLyrics(plan, answer))
                    return SongCcliLyricDecision.Stop(song, holder);
            }
            else
            {
                if (!SongCcliOwnership.MayWritePageLyrics(plan, answer))
                    return SongCcliLyricDecision.Stop(song);

                // Under the Ask plan this is always true, so the lyrics are written without the
                // number.
                return SongCcliLyricDecision.Write(song, !SongCcliOwnership.MayStoreNumberOnThisSong(plan));
            }

            return SongCcliLyricDecision.Write(song, false);
        }

        private static bool Restored(WorshipSong holder, Func<WorshipSong, bool> restore)
        {
            if (!holder.Removed)
                return true;
            return restore != null && restore(holder);
        }

        private static void PointLines(IList<WorshipPlanItem> lines, int fromSongId, int toSongId)
        {
            // Unsaved ids and a move onto the same id are skipped, so lines that belong to no
            // saved row never move.
            if (lines == null || fromSongId <= 0 || toSongId <= 0 || fromSongId == toSongId)
                return;
            foreach (WorshipPlanItem line in lines)
            {
                if (line != null && line.SongId == fromSongId)
                    line.SongId = toSongId;
            }
        }
    }

    /// <summary>
    /// Which songs already use a CCLI number, and what this title may do about it.
    /// </summary>
    public static class SongCcliOwnership
    {
        /// <summary>
        /// The song that already holds the CCLI number, among the loaded songs and the stored
        /// ones, leaving out <paramref name="exceptSongId"/>. Rows that share this title are
        /// preferred.
        /// </summary>
        public static WorshipSong? FindHolder(
            IEnumerable<WorshipSong> loaded,
            string number,
            string title,
            int exceptSongId,
            Func<string, IReadOnlyList<WorshipSong>> readStored)
        {
            // A blank number has no holder; it is trimmed so that stored values with spacing still
            // match.
            string wanted = (number ?? string.Empty).Trim();
            if (wanted.Length == 0)
                return null;

            var matches = new List<WorshipSong>();
            if (loaded != null)
            {
                foreach (WorshipSong song in loaded)
                    AddMatch(matches, song, wanted, exceptSongId);
            }
            // Loaded songs are added first, so when a row is both loaded and stored, the loaded
            // copy, which may be newer, is the one kept.
            if (readStored != null)
            {
                IReadOnlyList<WorshipSong> stored = readStored(wanted) ?? Array.Empty<WorshipSong>();
                foreach (WorshipSong song in stored)
                    AddMatch(matches, song, wanted, exceptSongId);
            }

            // A row with the same title wins over every other match, whatever ChooseCcliMatch
            // would choose among all of them.
            var sameTitle = SameTitleRows(matches, title);
            var holder = Best(sameTitle, wanted);
            if (holder != null)
                return holder;

            return Best(matches, wanted);
        }

        /// <summary>
        /// What happens when another row already holds the number: link when it has the same
        /// title, ask when it has another, and store here when nobody holds it.
        /// </summary>
        public static SongCcliPlan Plan(WorshipSong holder, string thisTitle)
        {
            if (holder == null)
                return SongCcliPlan.StoreOnThisSong;
            // The titles are compared with SongSelectSongMatch.SameSong, not by plain string
            // equality.
            if (SongSelectSongMatch.SameSong(holder.Title, thisTitle))
                return SongCcliPlan.LinkExisting;
            return SongCcliPlan.Ask;
        }

        /// <summary>
        /// True when the song is saved and already stores this number.
        /// </summary>
        public static bool AlreadyStoresThisNumber(int songId, string storedNumber, string incoming)
        {
            string wanted = (incoming ?? string.Empty).Trim();
            // An unsaved song or a blank number never counts as already stored, so the holder
            // search still runs.
            if (wanted.Length == 0 || songId <= 0)
                return false;
            // The comparison is ordinal after trimming, so different digits or letter case count
            // as a different number.
            return string.Equals((storedNumber ?? string.Empty).Trim(), wanted, StringComparison.Ordinal);
        }

        /// <summary>True when this song may keep the CCLI number; under the other two plans the holder keeps it.</summary>
        public static bool MayStoreNumberOnThisSong(SongCcliPlan plan) => plan == SongCcliPlan.StoreOnThisSong;

        /// <summary>True when this song may keep the lyrics it is about to write.</summary>
        public static bool MayWritePageLyrics(SongCcliPlan plan, SongCcliAnswer answer)
        {
            // Only the Ask plan depends on the answer; link and store always allow the write.
            if (plan != SongCcliPlan.Ask)
                return true;
            return answer == SongCcliAnswer.KeepWithoutNumber;
        }

        private static void AddMatch(List<WorshipSong> matches, WorshipSong song, string wanted, int exceptSongId)
        {
            if (song == null)
                return;
            // The excluded id is only skipped when it is positive, so unsaved songs (id 0) are
            // never skipped by it.
            if (song.SongId > 0 && song.SongId == exceptSongId)
                return;
            if (!string.Equals((song.CcliNumber ?? string.Empty).Trim(), wanted, StringComparison.Ordinal))
                return;
            // Saved rows are kept once per SongId; unsaved rows have no id to tell them apart, so
            // each one is added.
            if (song.SongId > 0)
            {
                foreach (WorshipSong existing in matches)
                {
                    if (existing.SongId == song.SongId)
                        return;
                }
            }
            matches.Add(song);
        }

        /// <summary>
        /// The matches whose title is the same song as this one.
        /// </summary>
        private static List<WorshipSong> SameTitleRows(List<WorshipSong> matches, string title)
        {
            var rows = new List<WorshipSong>();
            foreach (WorshipSong song in matches)
            {
                if (SongSelectSongMatch.SameSong(song.Title, title))
                    rows.Add(song);
            }

            return rows;
        }

        private static WorshipSong? Best(List<WorshipSong> matches, string number)
        {
            var chosen = WorshipPlannerDatabase.ChooseCcliMatch(matches, number);
            if (chosen != null)
                return chosen;
            // Nothing was chosen: fall back to the first one never saved.
            foreach (WorshipSong song in matches)
            {
                // When nothing is chosen, an unsaved match is the fallback; saved matches that
                // were not chosen give null.
                if (song.SongId <= 0)
                    return song;
            }

            return null;
        }
    }

    /// <summary>The prompts asked when a CCLI number is already stored on another song.</summary>
    public static class SongCcliPrompt
    {
        public static SongCcliAnswer Ask(Form owner, string existingTitle, string thisTitle, string number)
        {
            string useExisting = Strings.Get("Worship_CcliUseExisting");
            string keepWithout = Strings.Get("Worship_CcliKeepWithout");

            string choice = FormPromptResponse.Show(
                Strings.Get("Worship_CcliTakenTitle"),
                string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Worship_CcliTakenMessage"),
                    (number ?? string.Empty).Trim(),
                    (existingTitle ?? string.Empty).Trim(),
                    (thisTitle ?? string.Empty).Trim()),
                useExisting,
                false,
                string.Empty,
                keepWithout,
                true,
                string.Empty,
                false,
                owner: owner,
                button1TipKey: "Worship_CcliUseExisting_ToolTip",
                button2TipKey: "Worship_CcliKeepWithout_ToolTip");

            // The choice is matched against the button text, so any other result, such as closing
            // the prompt, counts as Closed.
            if (string.Equals(choice, useExisting, StringComparison.Ordinal))
                return SongCcliAnswer.UseExisting;
            if (string.Equals(choice, keepWithout, StringComparison.Ordinal))
                return SongCcliAnswer.KeepWithoutNumber;
            return SongCcliAnswer.Closed;
        }

        /// <summary>Asks whether to drop what was typed; true only when Discard is chosen.</summary>
        public static bool ConfirmDiscardEdits(Form owner, string existingTitle, string thisTitle)
        {
            string discard = Strings.Get("Worship_CcliDiscardEdits");
            string keep = Strings.Get("Worship_CcliKeepEditing");

            string choice = FormPromptResponse.Show(
                Strings.Get("Worship_CcliDiscardEditsTitle"),
                string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Strings.Get("Worship_CcliDiscardEditsMessage"),
                    (existingTitle ?? string.Empty).Trim(),
                    (thisTitle ?? string.Empty).Trim()),
                discard,
                false,
                string.Empty,
                keep,
                true,
                string.Empty,
                false,
                owner: owner,
                button1TipKey: "Worship_CcliDiscardEdits_ToolTip",
                button2TipKey: "Worship_CcliKeepEditing_ToolTip");
            // Anything other than the Discard button, including closing the prompt, keeps the
            // edits.
            return string.Equals(choice, discard, StringComparison.Ordinal);
        }
    }
}
