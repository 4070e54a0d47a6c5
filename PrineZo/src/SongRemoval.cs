using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>Pure removal-time rules, kept away from the screens they serve.</summary>
public static class SongRemoval
{
	/// <summary>
	/// Pure. True when the song just removed is the one open in the editor.
	/// </summary>
	public static bool EditorShouldClose(int openedSongId, int removedSongId)
	{
		// An id of zero or below means no saved song is open, so nothing closes even when the
		// removed id is also zero or below.
		return openedSongId > 0 && removedSongId == openedSongId;
	}

	/// <summary>
	/// Whether the remove action is even offered: never for a sample song,
	/// and never in kiosk mode.
	/// </summary>
	public static bool Offer(bool sample, bool kiosk)
	{
		return !sample && !kiosk;
	}

	/// <summary>
	/// The kiosk switch as every screen sees it: the per-machine settings bit,
	/// or this PC running in the display host's kiosk role.
	/// </summary>
	public static bool KioskOn()
	{
		try
		{
			// Either source alone turns kiosk mode on.
			return PrineZo.Properties.Settings.Default.KioskMode
				|| PcDisplayHost.IsKioskRole;
		}
		catch (Exception)
		{
			// Any failure while reading the settings or the host role counts as kiosk off, so the
			// remove action stays offered.
			return false;
		}
	}

	/// <summary>
	/// Live or future plans only, distinct, soonest first. A past service is
	/// already served and keeps its record regardless.
	/// </summary>
	public static IReadOnlyList<SongPlanUse> Blocking(IEnumerable<SongPlanUse> uses, DateTime today)
	{
	    List<SongPlanUse> list = new List<SongPlanUse>();
	    if (uses == null)
	    {
	        return list;
	    }
	    DateTime todayDate = today.Date;
	    HashSet<string> dupes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
	    foreach (SongPlanUse use in uses)
	    {
	        // Compared by calendar day, so a service later today still blocks the removal.
	        if (!(use.ServiceDate.Date < todayDate))
	        {
	            string trimmedName = (use.ServiceName ?? string.Empty).Trim();
	            // The key is the day plus the trimmed name, joined by a unit separator so the two
	            // parts cannot run together. Names that differ only in case count as one plan.
	            string planKey = use.ServiceDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "\u001F" + trimmedName;
	            if (dupes.Add(planKey))
	            {
	                // The stored copy keeps only the date part and the trimmed name.
	                list.Add(new SongPlanUse(use.ServiceDate.Date, trimmedName));
	            }
	        }
	    }
	    list.Sort(Compare);
	    return list;
	}

	public static string BlockedMessage(string title, IReadOnlyList<SongPlanUse> plans)
	{
		System.Text.StringBuilder lines = new System.Text.StringBuilder();
		if (plans != null)
		{
			foreach (SongPlanUse plan in plans)
			{
				// One plan per line, with no trailing newline after the last.
				if (lines.Length > 0) { lines.AppendLine(); }
				// The date uses a fixed month/day/year pattern whatever the UI culture is.
				string date = plan.ServiceDate.ToString("M/d/yyyy", CultureInfo.InvariantCulture);
				lines.Append(string.Format(
					CultureInfo.CurrentCulture,
					PrineZo.Strings.Get("Worship_SongRemovePlan"),
					plan.ServiceName, date));
			}
		}

		return string.Format(
			CultureInfo.CurrentCulture,
			PrineZo.Strings.Get("Worship_SongRemoveBlocked"),
			(title ?? string.Empty).Trim(),
			lines.ToString());
	}
	
	/// <summary>
	/// The whole remove flow for one song: confirm, check, delete. Owned by
	/// <paramref name="owner"/>.
	/// Returns true only when a row actually came off Songs.
	/// </summary>
	public static bool Remove(Form owner, WorshipSong song)
	{
		// A song without a stored id (id ≤ 0) cannot be removed.
	    if (owner == null)
	    {
	        return false;
	    }
	    if (song == null || song.SongId <= 0) { return false;}

		string title = (song.Title ?? string.Empty).Trim();

		// The user confirms before any database work. Declining removes nothing.
		if (OwnedDialog.ShowMessage(owner, DeleteConfirmText.Format(PrineZo.Strings.Get("Worship_DeleteAsk"), title), PrineZo.Strings.Get("Worship_SongsTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
		{
			return false;
		}

		// Plan use is read after confirmation, so the check reflects the plans as they stand when
		// the delete runs.
		IReadOnlyList<SongPlanUse> blocking = Blocking(
			PrineZo.WorshipPlannerDatabase.Instance.PlansUsingSong(song.SongId),
			System.DateTime.Today);
		if (blocking.Count > 0)
		{
			OwnedDialog.ShowMessage(owner, BlockedMessage(title, blocking), PrineZo.Strings.Get("Worship_SongsTitle"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return false;
		}

		// A false result here means the row stayed and the user sees an error.
		if (!PrineZo.WorshipPlannerDatabase.Instance.DeleteSong(song.SongId))
		{
			OwnedDialog.ShowMessage(owner, PrineZo.Strings.Get("Worship_SongRemoveFailed"), PrineZo.Strings.Get("Worship_SongsTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Service date first, then name, case-insensitive in the current culture.
	/// </summary>
	private static int Compare(SongPlanUse left, SongPlanUse right)
	{
		int byDate = left.ServiceDate.CompareTo(right.ServiceDate);
		if (byDate != 0) { return byDate; }

		// Names compare case-insensitively here too, matching how duplicates were collapsed.
		return string.Compare(left.ServiceName, right.ServiceName, StringComparison.CurrentCultureIgnoreCase);
	}
}
