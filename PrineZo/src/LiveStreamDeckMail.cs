namespace PrineZo;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Pure rules behind fetching the service decks a team emails over.
///
/// A team mails more than one kind of deck. The sermon visuals and the sermon notes are
/// separate attachments. Each attachment is assigned to a show area by its own file name
/// first and by the mail's subject second.
/// </summary>
public static class LiveStreamDeckMail
{
	/// <summary>
	/// True if a message is one of the deck mails at all. This is judged by the subject
	/// naming a PowerPoint, a PDF or sermon notes.
	/// </summary>
	public static bool SubjectIsDeckMail(string subject)
	{
		if (string.IsNullOrWhiteSpace(subject))
		{
			return false;
		}

		return subject.Contains("PowerPoint", StringComparison.OrdinalIgnoreCase) ||
			subject.Contains("PDF", StringComparison.OrdinalIgnoreCase) ||
			subject.Contains("Sermon Notes", StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Which show area a service-planning email feeds, by its subject; None when the
	/// email carries no deck at all. The notes team's email names its own kind ("Sermon
	/// Notes") and must map to the Sermon Notes area, and announcements and prayer
	/// requests are areas of their own rather than widenings of Sermon.
	/// </summary>
	public static LiveStreamDeckArea AreaFromSubject(string subject)
	{
		if (string.IsNullOrWhiteSpace(subject))
		{
			return LiveStreamDeckArea.None;
		}

		// "Sermon Notes" is tested before "Sermon", since every notes subject also contains
		// "Sermon" and would otherwise land in the Sermon area.
		if (subject.Contains("Sermon Notes", StringComparison.OrdinalIgnoreCase))
		{
			return LiveStreamDeckArea.SermonNotes;
		}

		if (subject.Contains("Prayer Requests", StringComparison.OrdinalIgnoreCase))
		{
			return LiveStreamDeckArea.PrayerRequests;
		}

		if (subject.Contains("Announcements", StringComparison.OrdinalIgnoreCase))
		{
			return LiveStreamDeckArea.Announcements;
		}

		// Reached only when no more specific area matched, so a subject naming both announcements
		// and the sermon goes to Announcements.
		if (subject.Contains("Sermon", StringComparison.OrdinalIgnoreCase))
		{
			return LiveStreamDeckArea.Sermon;
		}

		return LiveStreamDeckArea.None;
	}

	/// <summary>
	/// Which show area a mail ATTACHMENT belongs to. A sender can mail the sermon deck
	/// and the sermon NOTES deck together, and both can be PDFs. The attachment's own
	/// "Sermon Notes" name is the clearest statement of what it is, and the subject only
	/// decides the attachments that do not name themselves.
	/// </summary>
	public static LiveStreamDeckArea AreaForAttachment(string subject, string fileName)
	{
		// Path.GetFileName strips any folder part a sender's client put in the name; null becomes
		// empty and matches nothing.
		string name = Path.GetFileName(fileName ?? string.Empty);

		// The file name outranks the subject, so a notes attachment in a mail whose subject says
		// "Sermon" still lands in Sermon Notes.
		if (name.Contains("Sermon Notes", StringComparison.OrdinalIgnoreCase))
		{
			return LiveStreamDeckArea.SermonNotes;
		}

		return AreaFromSubject(subject);
	}

	/// <summary>
	/// The deck extension a file name carries, or null when it is no deck at all.
	/// </summary>
	public static string DeckExtension(string fileName)
	{
		string name = Path.GetFileName(fileName ?? string.Empty);

		// Only .pdf and .pptx count; an older .ppt or any other attachment returns null and is
		// skipped.
		if (name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
		{
			return "pdf";
		}

		if (name.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase))
		{
			return "pptx";
		}

		return null;
	}

	/// <summary>
	/// The saves a mailbox's deck mails ask for, one per deck attachment, newest mail
	/// first.
	/// </summary>
	public static IReadOnlyList<LiveStreamDeckSave> Plan(IEnumerable<Message> messages)
	{
		List<LiveStreamDeckSave> saves = new List<LiveStreamDeckSave>();

		if (messages == null)
		{
			return saves;
		}

		// Newest mail first, so when two mails carry the same area the newer save comes earlier in
		// the list.
		foreach (Message message in messages.OrderByDescending(item => item.Sent))
		{
			// A subject without a deck word drops the whole mail, even if its attachments are
			// named "Sermon Notes".
			if (!SubjectIsDeckMail(message.Subject))
			{
				continue;
			}

			if (message.FileNames == null)
			{
				continue;
			}

			foreach (string name in message.FileNames)
			{
				if (DeckExtension(name) == null)
				{
					continue;
				}

				string file = Path.GetFileName(name);

				// A name ending in a separator yields an empty file name, which could not be
				// saved.
				if (string.IsNullOrEmpty(file))
				{
					continue;
				}

				LiveStreamDeckArea area = AreaForAttachment(message.Subject, file);

				// A deck mail whose subject names no area, such as "PDF attached", keeps only
				// attachments that name themselves as sermon notes.
				if (area == LiveStreamDeckArea.None)
				{
					continue;
				}

				saves.Add(new LiveStreamDeckSave(area, file, message.Sent));
			}
		}

		return saves;
	}

	/// <summary>
	/// True when the saved file is out of date and ought to be written over: the email
	/// was sent after the file was written. A file written after the email is kept. With
	/// nothing there yet it is always written.
	/// </summary>
	public static bool ShouldReplace(DateTimeOffset emailSent, DateTimeOffset fileWrittenUtc, bool exists)
	{
		if (!exists)
		{
			return true;
		}

		// Strictly later: an email sent at the exact moment the file was written leaves the file
		// alone.
		return emailSent > fileWrittenUtc;
	}

	/// <summary>
	/// The status key a save carries as it downloads, one per area of the save; the caller
	/// owns the exact visible strings so translations can be replaced without changing
	/// this rule.
	/// </summary>
	public static string StatusKey(LiveStreamDeckArea area)
	{
		// Any other area, including None, has no status key and gives null.
		return area switch
		{
			LiveStreamDeckArea.Announcements => "LiveStream_DownloadingAnnouncements",
			LiveStreamDeckArea.PrayerRequests => "LiveStream_DownloadingPrayerRequests",
			LiveStreamDeckArea.Sermon => "LiveStream_DownloadingSermon",
			LiveStreamDeckArea.SermonNotes => "LiveStream_DownloadingSermonNotes",
			_ => null
		};
	}

	/// <summary>
	/// One email in a mailbox, reduced to what the saves need: its subject, its send
	/// moment, and the names of its attachments (null or empty for a mail that has
	/// none).
	/// </summary>
	public readonly record struct Message(string Subject, DateTimeOffset Sent, IReadOnlyList<string> FileNames);
}
