using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
	/// <summary>
	/// Owns the single wall calendar window and its open state. Every caller opens and
	/// closes it through this class, so there is never more than one instance of
	/// FormWallCalendar.
	/// </summary>
	public static class WallCalendarHost
	{
		/// <summary>
		/// Null until the first open, and again once that instance's FormClosed has run; every
		/// public member checks IsOpen before touching it.
		/// </summary>
		private static FormWallCalendar _open;

		/// <summary>
		/// Raised whenever the calendar opens or closes, by either path, including a close
		/// from the form's own X.
		/// </summary>
		public static event EventHandler OpenStateChanged;

		public static bool IsOpen
		{
			// A form closed by other means can be disposed before FormClosed clears the slot, so
			// IsDisposed is checked as well as null.
			get { return _open != null && !_open.IsDisposed; }
		}

		/// <summary>
		/// Shows the calendar— creating it once, re-applying the saved settings and bringing
		/// it to the front if it is already up. Returns false (after saying so) when no
		/// display is connected.
		/// </summary>
		public static bool Open()
		{
			return Open(null);
		}

		/// <summary>
		/// The one place the form is constructed by <see cref="Open()"/>. <paramref name="ready"/>
		/// is handed to the form before it is placed, when the caller already has it.
		/// </summary>
		internal static bool Open(FormWallCalendar.EventLoad? ready)
		{
			if (IsOpen)
			{
				// A second Open re-applies the saved settings to the existing window instead of
				// building another, which keeps the single-instance rule.
				ApplySavedSettings();
				BringAboveUserSettings();
				return true;
			}

			Screen screen = ResolveScreen();
			if (screen == null)
			{
				// Shown through AskAboveUserSettings so no top-most window hides the message.
				AskAboveUserSettings("Wall Calendar", "No display is connected.", "OK");
				return false;
			}

			WallCalendarAppearance saved = WallCalendarAppearance.FromUserConfig();
			_open = new FormWallCalendar();
			// Handed over before PlaceOn, so placing the form can already use it.
			if (ready.HasValue) _open.UseReady(ready.Value);
			// Hooked before PlaceOn, so a close that happens while placing still clears the slot
			// and raises OpenStateChanged.
			_open.FormClosed += Calendar_FormClosed;
			_open.PlaceOn(screen, saved.WeekView, saved.IdleMinutes, saved.RefreshMinutes);
			BringAboveUserSettings();
			OpenStateChanged?.Invoke(null, EventArgs.Empty);
			return true;
		}

		/// <summary>
		/// Forgets the instance when the form closes. Only the instance that closed clears
		/// the slot, so a replacement opened in the meantime is never knocked out.
		/// </summary>
		private static void Calendar_FormClosed(object sender, FormClosedEventArgs e)
		{
			// The event is raised even when the sender is an older instance, so listeners re-read
			// IsOpen rather than assuming it is now false.
			if (ReferenceEquals(sender, _open)) _open = null;
			OpenStateChanged?.Invoke(null, EventArgs.Empty);
		}

		/// <summary>
		/// Shows the calendar if hidden and, unless Wall Calendar Settings is on the screen,
		/// re-asserts it as top-most, brings it to the front, activates it and places it
		/// above the kiosk window.
		/// </summary>
		public static void BringAboveUserSettings()
		{
			if (!IsOpen) return;
			Form calendar = _open;
			if (!calendar.Visible) calendar.Show();
			// Shown, but not raised, while Wall Calendar Settings is visible, so the calendar
			// never covers the panel being used to adjust it.
			if (VisibleWallCalendarSettings() != null) return;
			// Turning TopMost off and back on makes Windows re-insert the window at the top of the
			// top-most band; setting true when it is already true does nothing.
			calendar.TopMost = false;
			calendar.TopMost = true;
			calendar.BringToFront();
			calendar.Activate();
			if (PrineZoMain.Instance != null && !PrineZoMain.Instance.IsDisposed)
				PrineZoMain.Instance.PlaceAboveKiosk(calendar);
		}

		/// <summary>
		/// Shows one of the program's question dialogs with the settings window, Wall
		/// Calendar Settings and the calendar lowered from top-most for as long as it is
		/// showing, so none of them covers the question. Their top-most state is restored
		/// afterwards.
		/// </summary>
		public static string AskAboveUserSettings(string windowText, string labelText, string button1Text, string button2Text = "")
		{
			Form settings = VisibleUserSettings();
			bool settingsWasTopMost = settings != null && settings.TopMost;
			// Each window's earlier TopMost is saved before it is lowered, so the finally block
			// restores exactly what was there.
			if (settings != null) settings.TopMost = false;

			Form settingsPanel = VisibleWallCalendarSettings();
			bool settingsPanelWasTopMost = settingsPanel != null && settingsPanel.TopMost;
			if (settingsPanel != null) settingsPanel.TopMost = false;

			Form calendar = IsOpen ? _open : null;
			bool calendarWasTopMost = calendar != null && calendar.TopMost;
			if (calendar != null) calendar.TopMost = false;
			try
			{
				// The finally block runs even when the prompt throws, so no window is left
				// lowered.
				return PrineZoMain.Instance.PromptForResponse(
					windowText, labelText, button1Text, false,
					"", button2Text, false, "", false);
			}
			finally
			{
				if (settings != null && !settings.IsDisposed) settings.TopMost = settingsWasTopMost;
				if (settingsPanel != null && !settingsPanel.IsDisposed) settingsPanel.TopMost = settingsPanelWasTopMost;
				if (calendar != null && !calendar.IsDisposed && calendarWasTopMost)
				{
					// Only while Wall Calendar Settings is no longer up: otherwise the
					// calendar would be put straight back above it.
					bool otherSettingsStillVisible = settingsPanel != null && !settingsPanel.IsDisposed;
					// A panel that is only hidden, not disposed, still counts as up here, and the
					// calendar is then left below it.
					if (!otherSettingsStillVisible)
					{
						calendar.TopMost = false;
						calendar.TopMost = true;
						calendar.BringToFront();
					}
				}
			}
		}

		/// <summary>
		/// The settings window, but only while it is actually on the screen— a disposed or
		/// hidden form answers null.
		/// </summary>
		private static Form VisibleUserSettings()
		{
			Form settings = FormApplicationSettings.Instance;
			// Null here makes both callers skip the settings window altogether.
			return settings.IsDisposed || !settings.Visible ? null : settings;
		}

		/// <summary>
		/// Wall Calendar Settings owned by this thread, but only while it is actually on the
		/// screen.
		/// </summary>
		private static Form VisibleWallCalendarSettings()
		{
			try
			{
				foreach (Form f in Application.OpenForms)
				{
					// Forms owned by another UI thread are skipped, because their properties must
					// not be touched from this thread.
					if (!(f is FormWallCalendarSettings) || !StartupSplash.OwnedByThisThread(f)) continue;
					if (f.Visible && !f.IsDisposed) return f;
				}
			}
			catch (InvalidOperationException)
			{
				// The collection changed mid-enumeration.
			}
			// An enumeration interrupted by a changing collection also answers null, as if no
			// panel were up.
			return null;
		}

		/// <summary>
		/// Applies the saved monitor, idle and refresh settings to the open calendar without
		/// restarting the program.
		/// </summary>
		public static void ApplySavedSettings()
		{
			if (!IsOpen) return;

			// The display is read again here, so a monitor changed in settings takes effect
			// without reopening the calendar.
			Screen screen = ResolveScreen();
			WallCalendarAppearance saved = WallCalendarAppearance.FromUserConfig();
			_open.ApplySettings(screen, saved.IdleMinutes, saved.RefreshMinutes);
		}

		/// <summary>Applies the cell background opacity while the calendar is open.</summary>
		public static void SetOverlayOpacity(int percent)
		{
			if (IsOpen) _open.SetOverlayOpacity(percent);
		}

		/// <summary>
		/// True while the calendar is open AND is already showing exactly this palette.
		/// </summary>
		public static bool IsShowing(WallCalendarPalette palette)
		{
			// A null palette answers false rather than reaching the form.
			return IsOpen && palette != null && _open.IsShowingPalette(palette);
		}

		/// <summary>
		/// Shows the calendar in this palette; does nothing when the calendar is not open.
		/// </summary>
		public static void ShowPalette(WallCalendarPalette palette)
		{
			if (!IsOpen || palette == null) return;
			_open.ShowPalette(palette);
		}

		/// <summary>
		/// Shows the calendar at an exact size and position without activating it, dismisses
		/// the startup splash once it is shown, and leaves it not top-most.
		/// </summary>
		public static bool OpenPinned(Rectangle bounds)
		{
			// An empty or inverted rectangle opens nothing and answers false.
			if (bounds.Width <= 0 || bounds.Height <= 0) return false;
			if (IsOpen)
			{
				// An already-open calendar is moved but never activated, so it does not take focus
				// away.
				_open.SuppressActivation = true;
				_open.MoveToBoundsIfNeeded(bounds);
				_open.TopMost = false;
				StartupSplash.Close();
				return true;
			}

			WallCalendarAppearance saved = WallCalendarAppearance.FromUserConfig();
			_open = new FormWallCalendar();
			// Before Show.
			_open.SuppressActivation = true;
			_open.FormClosed += Calendar_FormClosed;
			_open.PlaceOnBounds(bounds, saved.WeekView, saved.IdleMinutes, saved.RefreshMinutes);
			// Registered before Show, so the first time the calendar is shown is not missed.
			StartupSplash.DismissWhenShown(_open, false);
			_open.Show();
			// Set after Show; a pinned calendar is left not top-most even when its placement made
			// it so.
			_open.TopMost = false;
			OpenStateChanged?.Invoke(null, EventArgs.Empty);
			return true;
		}

		public static void Close()
		{
			if (!IsOpen) return;
			_open.Close();
		}

		/// <summary>
		/// Resolves the configured display via WallDisplays and falls back to the primary
		/// monitor when it is not found.
		/// </summary>
		private static Screen ResolveScreen()
		{
			WallCalendarAppearance appearance = WallCalendarAppearance.FromUserConfig();
			Screen screen = WallDisplays.ScreenFor(appearance.DisplayId);
			// Used both when the saved id is unknown and when that monitor is disconnected.
			return screen ?? Screen.PrimaryScreen;
		}
	}
}
