namespace PrineZo;

/// <summary>
/// Coordinates the windows that may show how many visitor follow-ups are due. Each window lives only while it is open,
/// so none of them holds a reference to another — whichever window records a follow-up raises the event and every open
/// window recounts from the database.
/// </summary>
public static class VisitorWelcomeLaunchers
{
	/// <summary>
	/// A follow-up was recorded, edited, or removed somewhere. Handlers run on the thread that raised the change,
	/// so a handler marshals onto its form's thread before touching a control; a window that has closed can simply
	/// unsubscribe in its FormClosing handler.
	/// </summary>
	public static event EventHandler? FollowUpsChanged;

	public static void NotifyChanged()
	{
		// The delegate is copied into a local first, so a window that unsubscribes during the
		// raise cannot null it out between the check and the loop.
		EventHandler? raise = FollowUpsChanged;
		if (raise is null)
		{
			return;
		}

		// Each handler is invoked on its own, so one that throws does not stop the rest of the
		// invocation list.
		foreach (EventHandler handler in raise.GetInvocationList().Cast<EventHandler>())
		{
			try
			{
				// The sender is always null, so handlers must not rely on it to find the window
				// that made the change.
				handler(null, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				// One window failing to recount must never stop the others from hearing about the change, so a failed
				// handler is logged and the rest are still asked.
				SimpleFileLogger.LogWarning("A visitor follow-up due badge could not be refreshed: " + ex.Message, null);
			}
		}
	}

	/// <summary>
	/// How many visitors are due for follow-up right now, as the caption the launchers show — or an empty string when
	/// nothing is due (or the count could not be read, which leaves a badge that shows no number rather than the wrong
	/// number).
	/// </summary>
	public static string DueCaption()
	{
		try
		{
			int due = PrineZoDatabase.Instance.CountDueVisitorFollowUps(DateTime.Now);
			// A zero or negative count gives an empty caption. Otherwise the localized format
			// fills its {0} with the count.
			return due <= 0 ? string.Empty : string.Format(Strings.Get("VisitorFollowUp_DueCount"), due);
		}
		catch (Exception ex)
		{
			SimpleFileLogger.LogError("The visitor follow-up count could not be read.", ex);
			return string.Empty;
		}
	}
}
