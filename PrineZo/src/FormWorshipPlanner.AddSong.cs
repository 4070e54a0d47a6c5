/*
 * Adds a song line to the plan from the library list, or rebuilds the line being replaced when no
 * library song is picked. AddSong reads the library selection, the arrangement, the note box and
 * the typed time, and passes one new item to PlaceItem. It returns whether an item was placed.
 * When no song can be added, SongNotPicked logs a warning and sets the status text. In sample mode
 * or an auto-answered capture it stops there. Otherwise it opens the song library when the library
 * is empty, or asks whether to stay or open it.
 */
using Database;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormWorshipPlanner
    {
        private bool AddSong()
        {
            // A pick counts only when the list index also indexes _librarySongs, which LoadLive
            // fills in the same order as the list, so index i is _librarySongs[i].
            if (_songs.SelectedIndex < 0 || _songs.SelectedIndex >= _librarySongs.Count)
            {
                // Fallback for a replace: with nothing picked but _replaceIndex on an existing
                // song line (SongId above zero), the old song, key, arrangement and CCLI number
                // are kept and only the note and start time come from the form. For example,
                // _replaceIndex 2 with _items[2].SongId 15 places a new item for song 15.
                if (_replaceIndex >= 0 && _replaceIndex < _items.Count && _items[_replaceIndex].SongId > 0)
                {
                    WorshipPlanItem old = _items[_replaceIndex];
                    PlaceItem(new WorshipPlanItem
                    {
                        Kind = "song",
                        Title = old.Title,
                        SongId = old.SongId,
                        SongKey = old.SongKey,
                        ArrangementId = old.ArrangementId,
                        CcliNumber = old.CcliNumber,
                        Note = _note.Text.Trim(),
                        StartTime = TypedTime()
                    });
                    return true;
                }
                SongNotPicked();
                return false;
            }
            WorshipSong song = _librarySongs[_songs.SelectedIndex];
            // A selected arrangement supplies both the key and the arrangement id. Without one,
            // the song's own key is used and the arrangement id is 0.
            SongArrangement arrangement = SelectedArrangement();
            PlaceItem(new WorshipPlanItem
            {
                Kind = "song",
                Title = song.Title,
                SongId = song.SongId,
                SongKey = arrangement != null ? arrangement.SongKey : song.SongKey,
                ArrangementId = arrangement?.ArrangementId ?? 0,
                CcliNumber = song.CcliNumber,
                Note = _note.Text.Trim(),
                StartTime = TypedTime()
            });
            // A missing CCLI number does not stop the add; the item is already placed and only the
            // status text warns.
            if (string.IsNullOrWhiteSpace(song.CcliNumber))
            {
                _status.Text = Strings.Get("Worship_MissingCcli");
            }
            return true;
        }
        private void SongNotPicked()
        {
            // The same empty test picks both the log text and the status key, so the two always
            // agree.
            bool empty = _librarySongs.Count == 0;
            SimpleFileLogger.LogWarning(empty
                ? "Add song was used with an empty song library."
                : "Add song was used with no song selected.");
            _status.Text = Strings.Get(empty ? "Worship_ChooseSongEmpty" : "Worship_ChooseSong");
            _status.BringToFront();
            // Sample mode and auto-answered captures stop after the status text, so no dialog or
            // library window opens.
            if (_sample || DemoCapturePrompt.ShouldAutoAnswer())
            {
                return;
            }
            if (empty)
            {
                Notice(Strings.Get("Worship_ChooseSongEmpty"));
                OpenSongs();
                // The library may have gained songs while it was open, so the status key is chosen
                // again from the current count.
                _status.Text = Strings.Get(_librarySongs.Count == 0 ? "Worship_ChooseSongEmpty" : "Worship_ChooseSong");
                _status.BringToFront();
                return;
            }
            string stay = Strings.Get("Worship_ChooseSongStay");
            string open = Strings.Get("Worship_OpenSongs");
            string picked;
            try
            {
                picked = FormPromptResponse.Show(Strings.Get("Worship_AddSong"), Strings.Get("Worship_ChooseSong"),
                    stay, false, "", open, true, "", false, this, true, false,
                    "Worship_ChooseSongStay_ToolTip", "Worship_ChooseSongOpen_ToolTip");
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Add song could not show the choose-a-song prompt.", ex);
                Notice(Strings.Get("Worship_ChooseSong"));
                return;
            }
            // Only an answer equal, ordinal, to the open-button text goes on to the library; any
            // other answer ends here.
            if (!string.Equals(picked, open, StringComparison.Ordinal))
            {
                return;
            }
            OpenSongs();
            // The status is reset only when still nothing is selected after the library closes.
            if (_songs.SelectedIndex < 0)
            {
                _status.Text = Strings.Get(_librarySongs.Count == 0 ? "Worship_ChooseSongEmpty" : "Worship_ChooseSong");
                _status.BringToFront();
            }
        }
    }
}
