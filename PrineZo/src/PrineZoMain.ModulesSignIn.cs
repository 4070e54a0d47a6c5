/*
 * Handles the main menu's module buttons, sign-in and sign-out, and the corner logo and header
 * text. Most module clicks check gates in the same order: the church feature first, then sign-in
 * and access rights, and only then create or reuse the module's form. OpenModule then brings the
 * form forward, choosing kiosk display or a window owned by the menu. A first opening usually
 * speaks a voice cue, calls ConcealModule and may open the virtual keyboard; a repeat click only
 * brings the window forward. ShowGraceHeader and RestoreMinistryHeader share the corner logo state
 * and run as a pair, so the example mark is disposed and the saved logo returns.
 */
using PrineZo.Properties;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace PrineZo
{
	public sealed partial class PrineZoMain : Form
	{
		/// <summary>
		/// Gate order matters here: the feature check shows its own message and returns before any
		/// sign-in or access prompt is reached. A form that is already visible is only brought
		/// forward, which skips the directory load.
		/// </summary>
		private async void ButtonPeople_Click(object sender, EventArgs e)
		{
			// Installs that don't have the People feature don't get the People screen.
			if (!ChurchFeatureAllows("People")) return;

			if (!Security.UserContext.AllowBeforeSignIn("People")) return;

			// People hold personal details, so member sign-ins never open it and staff need Members access.
			if (PrineZo.Security.MemberAccess.IsMemberSession(Security.UserContext.Current) ||
			    !Security.UserContext.RequireAccess("Members")) return;

			// PeopleForm is cached on the menu, so FormPeople.Instance is fetched only on the
			// first click.
			if (PeopleForm == null)
			{
				PeopleForm = PrineZo.Forms.FormPeople.Instance;
			}

			if (!PeopleForm.Visible)
			{
				// The button's caption, enabled state and both wait-cursor flags are saved first.
				// The finally block then puts back exactly what was there, even when those values
				// were not the defaults.
				string buttonCaption = ButtonPeople.Text;
				bool buttonEnabled = ButtonPeople.Enabled;
				bool buttonCursor = ButtonPeople.UseWaitCursor;
				bool menuCursor = UseWaitCursor;
				Cursor savedCursor = Cursor.Current;

				// Disabling the button stops a second click from starting another load while the
				// await frees the UI thread. Refresh paints the opening caption right away.
				ButtonPeople.Text = OpeningCaption;
				ButtonPeople.Enabled = false;
				ButtonPeople.UseWaitCursor = true;
				UseWaitCursor = true;
				Cursor.Current = Cursors.WaitCursor;
				ButtonPeople.Refresh();

				// directory stays null when the load throws. The form then opens without a
				// prepared directory rather than the whole click failing.
				PeopleDirectory directory = null;
				try
				{
					// ConfigureAwait(true) resumes the rest of the handler on the UI thread, which
					// the control and form calls below need.
					try
					{
						// Can be slow with a big directory, so it is read off the UI thread.
						directory = await Task.Run(() => PeopleDirectory.Load()).ConfigureAwait(true);
					}
					catch (Exception ex)
					{
						SimpleFileLogger.LogError("Could not read the people list before opening People.", ex);
					}

					// The menu can close while the load runs. Returning here avoids touching a
					// disposed form, and the finally block still runs and checks each control
					// before restoring it.
					if (IsDisposed) return;

					// The first callback hands the loaded directory to the form and then returns
					// the form. A failure in UsePrepared is logged with the same message, and the
					// form is still returned. The second callback ignores its argument and opens,
					// conceals and may show the keyboard for PeopleForm.
					OpenWithBusyFeedback(ButtonPeople, () =>
						{
							try
							{
								if (directory != null)
								{
									PeopleForm.UsePrepared(directory);
								}
							}
							catch (Exception ex)
							{
								SimpleFileLogger.LogError("Could not read the people list before opening People.", ex);
							}

							return PeopleForm;
						},
						_ =>
							{
								FormVoiceSupport.Instance.Say(Strings.Gen_Voice_OpeningPeople);
								OpenModule(PeopleForm);
								ConcealModule(PeopleForm, "Members");
								ConditionallyOpenVirtualKeyboard(PeopleForm);
							});
				}
				finally
				{
					// The button may be gone by now; only restore it if it is still there.
					if (!ButtonPeople.IsDisposed)
					{
						ButtonPeople.Text = buttonCaption;
						ButtonPeople.Enabled = buttonEnabled;
						ButtonPeople.UseWaitCursor = buttonCursor;
					}

					if (!IsDisposed)
					{
						UseWaitCursor = menuCursor;
					}

					// The cursor is restored without any check, because Cursor.Current is not tied
					// to either control.
					Cursor.Current = savedCursor;
				}
			}
			else
			{
				// This path gives no voice cue, does no reload and makes no ConcealModule call.
				OpenModule(PeopleForm);
			}
		}

		private void ButtonMainNotifications_Click(object sender, EventArgs e)
		{
			if (!ChurchFeatureAllows("Notifications")) return;

			// Leaders without Notifications start here on email polls alone.
			if (!Security.UserContext.CanAccess("Notifications"))
			{
				// Without Notifications access, a user reaches only the email polls window, and
				// only through LeaderMayOpenPolls or Polls update rights. Anyone else gets no
				// message and nothing opens, because the return below runs either way.
				if (LeaderMayOpenPolls() || Security.UserContext.CanUpdate("Polls"))
				{
					// A disposed polls window is replaced with a new one, so closing it and
					// clicking again gives a fresh window.
					if (_emailPolls == null || _emailPolls.IsDisposed)
					{
						_emailPolls = new PrineZo.Forms.FormEmailPolls();
					}
					OpenModule(_emailPolls);
				}
				return;
			}

			if (!Security.UserContext.RequireAccess("Notifications")) return;

			if (NotificationsForm.Visible == false)
			{
				FormVoiceSupport.Instance.Say(Strings.Gen_Voice_OpeningNotifications);
				OpenModule(NotificationsForm);
				ConcealModule(NotificationsForm, "Notifications");
				ConditionallyOpenVirtualKeyboard(NotificationsForm);
			}
			else
			{
				if (FormManualScreenshotCapture.IsSessionOpen)
				{
					OpenModule(NotificationsForm);
				}
				else
				{
					OpenModule(NotificationsForm);
				}
			}
		}

		/// <summary>
		/// LorleVelMark returns the same cached image each time. The picture box and the fallback
		/// passed to ApplyLogo therefore share one Bitmap.
		/// </summary>
		private void ApplySavedMinistryLogo()
		{
			// Fall back to the LorleVel mark when the corner is empty.
			if (PictureBoxChurchLogo.Image == null) PictureBoxChurchLogo.Image = LorleVelMark();

			// The corner default is what returns when the custom lease lets go.
			UI.RockMinistryBranding.ApplyLogo(
				UI.RockMinistryBranding.Place.MainMenu,
				PictureBoxChurchLogo,
				LorleVelMark(),
				_ministryLogoLease);
		}

		/// <summary>
		/// A corner drawing of the LorleVel icon, taken from the form's own icon and
		/// kept for reuse.
		/// </summary>
		private Image LorleVelMark()
		{
			// Built once and cached in _lorleVelMark; every later call returns the same Bitmap to
			// all of its holders. A form without an icon, or a failed draw, leaves a 1×1 blank
			// bitmap. That bitmap is cached too, so the draw is not tried again.
			if (_lorleVelMark == null)
			{
				try
				{
					// Ask the form's icon for its 256-pixel image so the corner stays crisp.
					_lorleVelMark = Icon != null ? new Icon(Icon, 256, 256).ToBitmap() : new Bitmap(1, 1);
				}
				catch (Exception ex)
				{
					SimpleFileLogger.LogWarning("The LorleVel icon could not be drawn for the logo corner.", ex);
					_lorleVelMark = new Bitmap(1, 1);
				}
			}

			return _lorleVelMark;
		}

		/// <summary>
		/// Screenshot pass: puts the example mark in the main menu corner, in the place
		/// of a church logo, and refreshes the header text.
		/// </summary>
		public void ShowGraceHeader()
		{
			// The header text is refreshed first; the corner mark is swapped afterwards.
			ApplyMainMenuHeaderText();

			// Dispose the previous example mark before making a new one.
			_demoHeaderMark?.Dispose();
			// The menu owns the example mark through _demoHeaderMark until RestoreMinistryHeader
			// disposes it. Calling this twice disposes the first mark before making the second.
			_demoHeaderMark = DemoCaptureMinistry.CreateHeaderMark();

			// Release any church logo so the example mark is what the shots show.
			// RestoreMinistryHeader lends it back afterwards.
			_ministryLogoLease.Release(PictureBoxChurchLogo);
			PictureBoxChurchLogo.Image = _demoHeaderMark;
		}

		/// <summary>
		/// Called after the screenshot pass so the main menu shows the saved church logo again.
		/// </summary>
		public void RestoreMinistryHeader()
		{
			// A null mark means no example mark is in place. In that case the method only
			// reapplies the saved logo and header text.
			if (_demoHeaderMark != null)
			{
				// Only put the LorleVel mark back if the corner still shows the example mark;
				// the logo and header text are put back just below either way.
				if (ReferenceEquals(PictureBoxChurchLogo.Image, _demoHeaderMark))
				{
					// The LorleVel mark goes in before the example mark is disposed, so the
					// picture box is not left holding a disposed image.
					PictureBoxChurchLogo.Image = LorleVelMark();
				}

				_demoHeaderMark.Dispose();
				_demoHeaderMark = null;
			}

			// The corner goes back to the lease, with the LorleVel mark as fallback.
			ApplySavedMinistryLogo();
			ApplyMainMenuHeaderText();
		}

		private void ApplyMainMenuHeaderText()
		{
			UI.RockMinistryBranding.ApplyChurchName(
				UI.RockMinistryBranding.Place.MainMenu,
				LabelMinistryName);

			// A Bible verse for today's date. Spanish desks get the Reina-Valera 1909 tooltip.
			LabelVerseOfTheDay.Text = VerseOfTheDay.For(DateTime.Now);
			LabelVerseOfTheDay.AccessibleName = Strings.VerseOfTheDay_AccessibleName;
			ToolTip.SetToolTip(LabelVerseOfTheDay, VerseOfTheDay.UsesSpanish(DateTime.Now)
				? Strings.VerseOfTheDay_ToolTipRv1909
				: Strings.VerseOfTheDay_ToolTip);
		}

		public void ButtonMainWebsite_Click(object sender, EventArgs e)
		{
			// Only the menu's own website button is held to the ChurchWebsite feature. Any other
			// sender goes straight to the site.
			if (sender == ButtonMainWebsite && !ChurchFeatureAllows("ChurchWebsite")) return;

			OpenChurchWebsite(ChurchTenantService.Instance.PreferredWebsiteUrl);
		}

		public void OpenChurchWebsite(string url)
		{
			// A blank address shows the settings prompt and opens nothing; no voice cue is spoken.
			if (string.IsNullOrWhiteSpace(url))
			{
				OwnedDialog.ShowMessage(this, Strings.Get("ChurchSettings_SetWebsite"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			FormVoiceSupport.Instance.Say(Strings.Gen_Voice_OpeningWebsite);

			string browserUrl = BrowserAddress(url);
			// Under the kiosk lock the site is shown in the app's own contained view.
			if (PrineZo.Security.KioskWebsitePolicy.UseContainedView(KioskLockNow()))
			{
				FormKioskWebsite.ShowPage(this, browserUrl);
				return;
			}

			// On the external browser path, the kiosk cover yields first. UseShellExecute then
			// hands the address to the system's default handler.
			YieldKioskCover();
			Process.Start(new ProcessStartInfo { FileName = BrowserAddress(url), UseShellExecute = true });

			// Give the browser time to open, then place its window above the kiosk.
			System.Windows.Forms.Timer positionTimer = new System.Windows.Forms.Timer { Interval = 2000 };
			// The timer fires once, because its first Tick stops and disposes it. As a Windows
			// Forms timer, it ticks on the UI thread. If no browser window is found by then,
			// nothing is moved.
			positionTimer.Tick += (_, _) =>
			{
				positionTimer.Stop();
				positionTimer.Dispose();

				nint window = FindChurchWebsiteWindow();
				if (window != IntPtr.Zero)
				{
					SetWindowPos(window, HwndTopMost, -5, 0, 1300, 748, SWP_SHOWWINDOW);
					PlaceOutsideWindowAboveKiosk(window);
				}
			};
			positionTimer.Start();
		}

		private nint FindChurchWebsiteWindow()
		{
			// The titles are tried in this order, and the first non-zero handle wins. A Firefox
			// match is therefore taken before Edge or Chrome. Zero means no window was found.
			string[] titles = { "Firefox", "Microsoft Edge", "Edge", "Chrome" };

			foreach (string title in titles)
			{
				nint handle = Utilities.Instance.FindWindowByPartialTitle(title);
				if (handle != IntPtr.Zero) return handle;
			}

			return IntPtr.Zero;
		}

		public static string BrowserAddress(string url)
		{
			if (string.IsNullOrWhiteSpace(url)) return string.Empty;

			string trimmed = url.Trim();
			int schemeSplit = trimmed.IndexOf("://", StringComparison.Ordinal);
			if (schemeSplit > 0 && Uri.CheckSchemeName(trimmed[..schemeSplit]))
			{
				return trimmed;
			}

			return "https://" + trimmed;
		}

		/// <summary>
		/// Brings a module up in front of the main menu. In kiosk mode it is shown in
		/// front of everything; otherwise it opens as a window owned by the main menu.
		/// </summary>
		internal void OpenModule(Form form)
		{
			// A null or disposed form is ignored without a message. A minimized form is restored
			// first, so bringing it forward actually shows it. The kiosk setting is read on each
			// call.
			if (form is null || form.IsDisposed) return;

			if (form.WindowState == FormWindowState.Minimized)
			{
				form.WindowState = FormWindowState.Normal;
			}

			if (Settings.Default.KioskMode)
			{
				ShowInFront(form);
				return;
			}

			OwnedDialog.ShowOwnedInFront(this, form);
		}

		private void ButtonSundaySchoolClasses_Click(object sender, EventArgs e)
		{
			// Each way out is logged with its reason. Any exception in the chain is caught and
			// logged, so it does not escape the handler.
			SimpleFileLogger.LogInfo("Sunday School button clicked.");

			try
			{
				if (!ChurchFeatureAllows("SundaySchool"))
				{
					SimpleFileLogger.LogWarning("Sunday School did not open. That church feature is turned off.", null);
					return;
				}

				if (!Security.UserContext.RequireAccess("SundaySchool"))
				{
					SimpleFileLogger.LogWarning("Sunday School did not open. This sign-in cannot open Sunday School.", null);
					return;
				}

				// This form is not recreated here. Once it is disposed, the button only logs.
				if (SundaySchoolClassesForm.IsDisposed)
				{
					SimpleFileLogger.LogError("Sunday School did not open. The class window is missing.", null);
					return;
				}

				// wasOpen is captured before OpenModule changes visibility, so the final log can
				// tell a fresh opening from a window brought forward.
				bool wasOpen = SundaySchoolClassesForm.Visible;
				if (!wasOpen)
				{
					FormVoiceSupport.Instance.Say(Strings.Gen_Voice_OpeningSundaySchool);
					OpenModule(SundaySchoolClassesForm);
					ConcealModule(SundaySchoolClassesForm, "SundaySchool");
					ConditionallyOpenVirtualKeyboard(SundaySchoolClassesForm);
				}
				else
				{
					OpenModule(SundaySchoolClassesForm);
				}

				// OpenModule returns quietly for a disposed form. Visibility is therefore checked
				// afterwards, so a window that did not show gets logged.
				if (SundaySchoolClassesForm.IsDisposed || !SundaySchoolClassesForm.Visible)
				{
					SimpleFileLogger.LogError("Sunday School did not open. The class window stayed hidden.", null);
					return;
				}

				SimpleFileLogger.LogInfo(wasOpen
					? "Sunday School was already open and was brought forward."
					: "Sunday School opened.");
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("Sunday School did not open.", ex);
			}
		}

		private async void ButtonMainMediaLibrary_Click(object sender, EventArgs e)
		{
			// Each module is checked on its own. The button opens whichever ones the user may open
			// and shows the access message only when neither is allowed.
			bool media = PrineZo.Security.ScreenAccessRuntime.MayOpenModule("MediaLibrary");
			bool worship = PrineZo.Security.ScreenAccessRuntime.MayOpenModule("WorshipPlanner");

			if (!media && !worship)
			{
				// Shows the usual access message.
				Security.UserContext.RequireAccess("MediaLibrary");
				return;
			}

			FormVoiceSupport.Instance.Say("Opening Worship and Media");

			// The planner opens first and the library is awaited after it. The pair is placed
			// together only when both were allowed.
			if (worship)
			{
				FormWorshipPlanner.ShowPlanner(this);
			}

			if (media)
			{
				await MediaLibraryOpen.ShowAsync(this, ButtonMainMediaLibrary, null);
			}

			if (worship && media)
			{
				PlaceWorshipAndMedia();
			}
			else if (worship)
			{
				SimpleFileLogger.LogInfo("Worship and Media opened the worship planner.");
			}
			else
			{
				SimpleFileLogger.LogInfo("Worship and Media opened Media Library.");
			}
		}

		private void PlaceWorshipAndMedia()
		{
			// If either window's OpenForm is null, a warning is logged and nothing is placed.
			Form planner = FormWorshipPlanner.OpenForm;
			Form library = FormMediaLibrary.OpenForm;

			if (planner == null || library == null)
			{
				SimpleFileLogger.LogWarning("Worship and Media could not place both windows. One of them did not open.", null);
				return;
			}

			Rectangle workingArea;
			try
			{
				// The working area is taken from the monitor holding the main menu. If it can't be
				// read, both windows stay where they opened.
				workingArea = Screen.FromControl(this).WorkingArea;
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogWarning("Worship and Media could not read the monitor. " + ex.Message, null);
				return;
			}

			WorshipMediaPlace.Pair placed = WorshipMediaPlace.Apply(planner, library, workingArea);
			SimpleFileLogger.LogInfo(placed.SideBySide
				? "Worship and Media opened side by side."
				: "Worship and Media opened with Media Library peeking on the right.");
		}

		private FormLiveStream CurrentLiveStream()
		{
			// Replaces a missing or disposed form with FormLiveStream.Instance. The callbacks
			// below call this again, so they act on the current form even if the earlier one was
			// disposed in the meantime.
			if (LiveStreamForm == null || LiveStreamForm.IsDisposed)
			{
				LiveStreamForm = FormLiveStream.Instance;
			}

			return LiveStreamForm;
		}

		private void ButtonLiveStream_Click(object sender, EventArgs e)
		{
			if (!ChurchFeatureAllows("LiveStream")) return;

			if (!Security.UserContext.RequireAccess("LiveStream")) return;

			FormLiveStream liveStream = CurrentLiveStream();
			if (liveStream.Visible)
			{
				OpenModule(liveStream);
				return;
			}

			OpenWithBusyFeedback(ButtonLiveStream, () => CurrentLiveStream(),
				_ =>
					{
						FormVoiceSupport.Instance.Say(Strings.Gen_Voice_OpeningLive);
						// Blocks the calling thread for half a second after the voice cue, before
						// the window opens.
						Task.Delay(500).Wait();

						FormLiveStream opened = CurrentLiveStream();
						OpenModule(opened);
						ConcealModule(opened, "LiveStream");
					},
				true, false);
		}

		private FormApplicationSettings CurrentUserSettings()
		{
			if (UserSettingsForm == null || UserSettingsForm.IsDisposed)
			{
				UserSettingsForm = FormApplicationSettings.Instance;
			}

			return UserSettingsForm;
		}

		private void ButtonApplicationSettings_Click(object sender, EventArgs e)
		{
			// A null user counts as a non-admin. Non-admins get the restricted message and nothing
			// opens. The exception is an open manual screenshot session: settings then open anyway
			// and the bypass is logged as an error.
			if (Security.UserContext.Current?.IsAdmin != true)
			{
				if (!FormManualScreenshotCapture.IsSessionOpen)
				{
					OwnedDialog.ShowMessage(this, Strings.Main_SettingsRestricted, Strings.Main_AccessDenied, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				SimpleFileLogger.LogError("Screenshot pass opened App Settings without an administrator sign-in.", null);
			}

			FormVoiceSupport.Instance.Say(Strings.Gen_Voice_OpeningSettings);

			FormApplicationSettings settings = CurrentUserSettings();
			OpenModule(settings);
			ConditionallyOpenVirtualKeyboard(settings);
		}

		private void ButtonHelp_Click(object sender, EventArgs e)
		{
			if (_mainHelp == null || _mainHelp.IsDisposed)
			{
				_mainHelp = new PrineZo.HelpForms.FormMainHelp();
			}

			OpenModule(_mainHelp);
		}

		private void MenuItemEnterLicense_Click(object sender, EventArgs e)
		{
			// The FormClosed handler is attached only when a new window is made, so it runs once
			// for each license window.
			if (_enterLicense == null || _enterLicense.IsDisposed)
			{
				_enterLicense = new FormEnterLicense();
				_enterLicense.FormClosed += (_, _) =>
				{
					// The title shows the license state, so refresh it once the license window closes.
					if (!IsDisposed)
					{
						Text = PrineZoLicense.WindowTitle(GetSoftwareVersionInfo());
					}
				};
			}

			Form settings = FormApplicationSettings.Instance;
			// The license window is owned by App Settings while that is showing, and otherwise by
			// the main menu.
			Form owner = settings.Visible && !settings.IsDisposed ? settings : this;
			OwnedDialog.ShowOwnedInFront(owner, _enterLicense);
		}

		private void MenuItemInstallWebsitePlugin_Click(object sender, EventArgs e)
		{
			if (_installPlugin == null || _installPlugin.IsDisposed)
			{
				_installPlugin = new FormInstallWebsitePlugin();
			}

			Form settings = FormApplicationSettings.Instance;
			Form owner = settings.Visible && !settings.IsDisposed ? settings : this;
			OwnedDialog.ShowOwnedInFront(owner, _installPlugin);
		}

		private void ButtonDeveloper_Click(object sender, EventArgs e)
		{
			// A signed-out or non-developer user gets no message and nothing opens.
			if (Security.UserContext.Current?.IsDeveloper != true) return;

			if (_developer == null || _developer.IsDisposed)
			{
				_developer = new PrineZo.Forms.FormDeveloper();
			}

			OpenModule(_developer);
		}

		private void ButtonChurchClerk_Click(object sender, EventArgs e)
		{
			// Developers skip the ClerkDocuments access check. Because of the short circuit,
			// RequireAccess and its message are never reached for them.
			bool developer = PrineZo.Security.DeveloperRoleRules.CanSeeDeveloperScreen(Security.UserContext.Current?.IsDeveloper ?? false);
			if (!developer && !Security.UserContext.RequireAccess("ClerkDocuments")) return;

			if (_clerkDocuments == null || _clerkDocuments.IsDisposed)
			{
				_clerkDocuments = new FormClerkDocuments();
			}

			OpenModule(_clerkDocuments);
		}

		private void ButtonFeedback_Click(object sender, EventArgs e)
		{
			// Any sign-in is enough to open feedback. A signed-out click does nothing and shows no
			// message.
			if (Security.UserContext.Current == null) return;

			if (_feedback == null || _feedback.IsDisposed)
			{
				_feedback = new FormFeedbackReport(false);
			}

			OpenModule(_feedback);
		}

		private void ShowCredentialWalkthroughSample_Click(object sender, EventArgs e)
		{
			PrineZo.Forms.FormCredentialWalkthrough.ShowSample();
		}

		private void ButtonReloadForm_Click(object sender, EventArgs e)
		{
			// The menu is hidden, the cue is spoken, and the UI thread is blocked for one second.
			// The menu is then shown again and the approval queue button refreshed.
			Hide();
			FormVoiceSupport.Instance.Say(Strings.Gen_Voice_Reloaded);
			Thread.Sleep(1000);
			Show();
			RefreshApprovalQueueButton();
		}

		private void PictureBoxChurchLogo_Click(object sender, EventArgs e)
		{
			FormVoiceSupport.Instance.Say(Strings.Gen_Voice_AboutMinistry);

			// Each click makes a new About window.
			PrineZo.Forms.FormAboutMinistry about = new PrineZo.Forms.FormAboutMinistry();
			OwnedDialog.Show(this, about);
		}

		private void ShowTrialEndedSample_Click(object sender, EventArgs e)
		{
			FormPromptResponse.ShowSample(
				PrineZoLicenseGate.TrialEndedTitleText,
				PrineZoLicenseGate.TrialEndedMessageText,
				Strings.LicenseGate_Enter,
				Strings.LicenseGate_Buy,
				Strings.LicenseGate_Exit,
				this);
		}

		private void ShowSetupLanguageForScreenshot_Click(object sender, EventArgs e)
		{
			FormSetupLanguage.ShowForScreenshot(this);
		}

		private void ShowSetupErrorReportsForScreenshot_Click(object sender, EventArgs e)
		{
			FormSetupErrorReports.ShowForScreenshot(this);
		}

		private void ShowVoiceSetupForScreenshot_Click(object sender, EventArgs e)
		{
			FormPromptResponse.ShowSample(
				Strings.VoiceSetup_Title,
				Strings.VoiceSetup_Missing,
				Strings.PromptResponse_ButtonResponse1_Text,
				"",
				"",
				this);
		}

		private void PictureBoxPrineZoLogo_Click(object sender, EventArgs e)
		{
			FormVoiceSupport.Instance.Say(Strings.Gen_Voice_AboutApp);

			FormPrineZoAbout about = new FormPrineZoAbout();
			OwnedDialog.Show(this, about);
		}

		private void ButtonLogIn_Click(object sender, EventArgs e)
		{
			// The button stays disabled while the login dialog is up, so a second click can't open
			// another. It is enabled again at the end and on the kiosk early return.
			ButtonLogIn.Enabled = false;

			if (Security.UserContext.Current != null)
			{
				// A click while signed in signs out first. It ends the remembered PC for that
				// user, clears the context, refreshes buttons and caption, and closes My
				// Information. In kiosk mode that is all; otherwise the login dialog appears right
				// away for the next person.
				Security.AuthService.Instance.EndRememberedPc(Security.UserContext.Current.UserId);
				Security.UserContext.Clear();
				RefreshModuleButtonAccess();
				RefreshLoginButtonText();
				FormVoiceSupport.Instance.Say(Strings.Gen_Voice_LoggedOut);
				LabelLoggedInUserName.Text = Strings.Main_LoggedOut;
				CloseMyInformation();

				if (Settings.Default.KioskMode)
				{
					ButtonLogIn.Enabled = true;
					return;
				}

				// OK refreshes the menu for the new user. Any other result leaves the buttons and
				// caption in the signed-out state.
				if (OwnedDialog.Show(this, PrineZo.Forms.FormLogin.Instance) == DialogResult.OK)
				{
					RefreshMenuAfterSignIn();
					FormVoiceSupport.Instance.Say(string.Format(Strings.Gen_Voice_LoginOk, Security.UserContext.Current?.Username));
					LabelLoggedInUserName.Text = Security.UserContext.Current?.Username ?? "";
				}
				else
				{
					RefreshModuleButtonAccess();
					RefreshLoginButtonText();
					FormVoiceSupport.Instance.Say(Strings.Gen_Voice_LoginFailed);
					LabelLoggedInUserName.Text = Strings.Main_LoggedOut;
				}
			}
			else
			{
				if (OwnedDialog.Show(this, PrineZo.Forms.FormLogin.Instance) == DialogResult.OK)
				{
					RefreshMenuAfterSignIn();
					FormVoiceSupport.Instance.Say(string.Format(Strings.Gen_Voice_LoginOk, Security.UserContext.Current?.Username));
					LabelLoggedInUserName.Text = Security.UserContext.Current?.Username ?? "";
				}
				else
				{
					RefreshModuleButtonAccess();
					FormVoiceSupport.Instance.Say(Strings.Gen_Voice_LoginFailed);
					LabelLoggedInUserName.Text = Strings.Main_LoggedOut;
				}
			}

			ButtonLogIn.Enabled = true;
		}

		private void RefreshMenuAfterSignIn()
		{
			// The splash covers the access refresh. The finally block closes it and brings the
			// menu forward even if the refresh throws.
			SignInSplash.Open(this, "SignInSplash_CheckingAccess");
			try
			{
				RefreshModuleButtonAccess();
				RefreshLoginButtonText();
				SignInSplash.Report("SignInSplash_OpeningMainMenu");
			}
			finally
			{
				SignInSplash.Close();
				SignInSplash.BringForward(this);
			}
			// Polls sent in the app to the person now signed in show once the menu is back.
			BeginInvoke(new System.Action(() => PrineZo.Forms.FormMemberPoll.ShowUnread(this)));
		}

		public void ShowSignedInUser()
		{
			RefreshModuleButtonAccess();
			RefreshLoginButtonText();

			Security.CurrentUser current = Security.UserContext.Current;
			// A null user shows the signed-out text.
			LabelLoggedInUserName.Text = current?.Username ?? Strings.Main_LoggedOut;
		}

		private void RefreshLoginButtonText()
		{
			ButtonLogIn.Text = Security.UserContext.Current != null ? Strings.Main_Logout : Strings.Main_Login;
		}

		public void RefreshChurchFeatureButtons()
		{
			RefreshModuleButtonAccess();
		}

		/// <summary>
		/// True when the church has the feature turned on; otherwise tells the user it is off.
		/// </summary>
		private static bool ChurchFeatureAllows(string featureId)
		{
			// Every feature-gated click shows this message here, so callers just return on false.
			// The message is owned by the shared Instance, since this method is static.
			if (ChurchFeatureSetup.IsOn(featureId)) return true;

			OwnedDialog.ShowMessage(Instance, Strings.Main_FeatureOff, Strings.Main_Features, MessageBoxButtons.OK, MessageBoxIcon.Information);
			return false;
		}

		/// <summary>
		/// A group leader without Notifications rights may still open email polls
		/// when leaders are allowed to send and the person leads at least one group.
		/// </summary>
		private static bool LeaderMayOpenPolls()
		{
			// Users who can update Notifications are turned away here, so this path only serves
			// those without it. They also need GroupPolls update rights, the leaders-can-send
			// setting, a positive PersonId (0 when signed out or missing) and at least one led
			// group. The group query runs last, only after the other checks pass.
			if (Security.UserContext.CanUpdate("Notifications")) return false;
			if (!Security.UserContext.CanUpdate("GroupPolls")) return false;
			if (!EmailPollStore.LeadersCanSend()) return false;

			int personId = Security.UserContext.Current?.PersonId ?? 0;
			if (personId <= 0) return false;

			return NotificationsDatabase.Instance.GroupsLedBy(personId).Count > 0;
		}
	}
}
