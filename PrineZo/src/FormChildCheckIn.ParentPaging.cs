using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Globalization;




namespace PrineZo;

public partial class FormChildCheckIn : Form
{
	private sealed class ArrivalMatch
	{
		public int PersonId     { get; set; }
		public int ChildId      { get; set; }
		public string FirstName { get; set; } = string.Empty;
		public string LastName  { get; set; } = string.Empty;
		public string Detail    { get; set; } = string.Empty;
		public override string ToString()
		{
			var label = (FirstName + " " + LastName).Trim();
			// With no detail the label is just the trimmed full name; otherwise the detail follows
			// after a dash.
			return string.IsNullOrWhiteSpace(Detail) ? label : label + " — " + Detail;
		}
	}

	/// <summary>
	/// A pickup person shown in a checked-in child's pickup list.
	/// </summary>
	private sealed class PickupChoice
	{
		public PickupChoice(int id, string name)
		{
			Id = id;
			// A null name becomes empty so ToString never returns null.
			Name = name ?? string.Empty;
		}
		public int Id { get; }
		public string Name { get; }
		public override string ToString() => Name;
	}

	public struct Teacher
	{
		public int    Id;
		public int    PersonId;
		public string FirstName;
		public string LastName;
		public string Phone;
		public string Email;
		public string ListTieBreaker;

		public override string ToString()
			=> PersonIdentity.WithTie(FirstName + " " + LastName, ListTieBreaker,
				!string.IsNullOrWhiteSpace(ListTieBreaker));
	}

	public struct Room
	{
		public int    ID;
		public string RoomName;
		public string RoomLocation;

		public override string ToString()
			=> string.IsNullOrWhiteSpace(RoomLocation)
				? RoomName ?? string.Empty
				: RoomName + ", " + RoomLocation;
	}


	/// <summary>
	/// The single shared instance of the Check-In screen.
	/// </summary>
	private static readonly FormChildCheckIn _instance = new FormChildCheckIn();

	private static Label NoteLabel(string name, Rectangle bounds, Color color)
	{
		return new Label
		{
			Name      = name,
			Bounds    = bounds,
			ForeColor = color,
			Font      = new Font("Segoe UI", 12f, FontStyle.Bold),
			AutoSize  = false,
			TextAlign = ContentAlignment.MiddleLeft
		};
	}

	/// <summary>
	/// Every refusal ends the click with a prompt, and a prompt is shown at every exit after the
	/// confirmation too.
	/// </summary>
	private async void ButtonPageParent_Click(object sender, EventArgs e)
	{
		// When no row is being edited, fall back to the child shown in the status label.
		if (_editingChildId <= 0 && _statusChildId > 0)
			_editingChildId = _statusChildId;

		if (_editingChildId <= 0)
		{
			PrineZoMain.Instance.PromptForResponse("Page Parent", "Select a checked-in child first.", "Continue");
			return;
		}

		var child = PrineZoDatabase.Instance.ReturnChildById(_editingChildId);
		if (child.ID <= 0)
		{
			PrineZoMain.Instance.PromptForResponse("Page Parent", "Select a checked-in child first.", "Continue");
			return;
		}

		var childName = ChildFirstNameOnScreen(child);
		if (childName.Length == 0)
		{
			PrineZoMain.Instance.PromptForResponse("Page Parent", "Enter the child's first name first.", "Continue");
			return;
		}

		// Either today's stored check-in or a check-in made on this screen allows paging.
		if (!IsCheckedInToday(child) && !_checkedInOnScreen)
		{
			PrineZoMain.Instance.PromptForResponse("Page Parent", "Check " + childName + " in before paging a parent.", "Continue");
			return;
		}

		var prompt = PrineZoMain.Instance.PromptForResponse(
			"Page Parent",
			"Text the parent of " + childName + " to come to the nursery?",
			"Yes",
			false,
			string.Empty,
			"No");
		// Anything but an exact "Yes" counts as No, including closing the prompt.
		if (!string.Equals(prompt, "Yes", StringComparison.Ordinal)) return;

		if (!TwilioIsReadyForNurseryPage())
		{
			PrineZoMain.Instance.PromptForResponse("Page Parent",
				"Twilio is not set up. On App Settings, fill in the Twilio Account SID, Auth Token, and From number.", "Continue");
			return;
		}

		var phones = PrineZoDatabase.Instance.PhonesForNurseryPage(child);
		if (phones.Count == 0)
		{
			var needs = child.PersonId <= 0
				? "No mobile number is on file for " + childName + ". Link the child to a People household, or add an authorized pickup with a mobile number."
				: "No mobile number is on file for " + childName + "'s parent or authorized pickup.";
			PrineZoMain.Instance.PromptForResponse("Page Parent", needs, "Continue");
			return;
		}

		// The code may be blank when neither the record nor the box holds a positive number; the
		// message is still built and sent.
		var pickupCode = PickupCodeOnScreen(child);
		var message = NurseryPickupDisplay.Message(
			ChurchTenantService.Instance.DisplayName, childName, pickupCode);
		var sent = new List<string>();
		var failed = new List<string>();
		var noInternet = false;
		foreach (var phone in phones)
		{
			var delivery = PrineZoMain.Instance.TrySendText(phone.Phone, message);
			if (delivery == PrineZoMain.TextDelivery.Sent) sent.Add(phone.DisplayName);
			else
			{
				failed.Add(phone.DisplayName);
				// One offline failure is enough to pick the offline message when nothing was sent
				// at all.
				if (delivery == PrineZoMain.TextDelivery.NoInternet) noInternet = true;
			}
		}

		// Offline with nothing sent, the code still goes up on the local pickup display so the
		// family can be fetched by hand.
		if (sent.Count == 0 && noInternet)
		{
			NurseryPickupDisplay.ShowPickupCode(childName, pickupCode);
			PrineZoMain.Instance.PromptForResponse("Page Parent", Strings.CheckIn_PageParent_Offline, "Continue");
			return;
		}
		if (sent.Count == 0)
		{
			PrineZoMain.Instance.PromptForResponse("Page Parent",
				"The text did not send. Check the Twilio Account SID, Auth Token, and From number on App Settings.", "Continue");
			return;
		}

		// The local pickup display is only shown once at least one text went out, or in the
		// offline case above.
		NurseryPickupDisplay.ShowPickupCode(childName, pickupCode);
		var pageResult = PageParentResult(sent, failed);

		// After the text is out, ask the stage display to show this family's pickup code.
		var staffNote = await AskProPresenterAfterTextAsync(pickupCode).ConfigureAwait(true);
		if (!string.IsNullOrWhiteSpace(staffNote))
			pageResult = pageResult + " " + staffNote;

		PrineZoMain.Instance.PromptForResponse("Page Parent", pageResult, "Continue");
	}

	/// <summary>
	/// Each setting must be non-blank; whitespace counts as missing.
	/// </summary>
	private static bool TwilioIsReadyForNurseryPage()
	{
		// The text goes out over Twilio. All three pieces are needed.
		return !string.IsNullOrWhiteSpace(MelronorIntegrationDefaults.EffectiveTwilioAccountSid)
			&& !string.IsNullOrWhiteSpace(MelronorIntegrationDefaults.EffectiveTwilioAuthToken)
			&& !string.IsNullOrWhiteSpace(MelronorIntegrationDefaults.EffectiveTwilioFromPhoneNumber);
	}

	private string ChildFirstNameOnScreen(PrineZoDatabase.Child child)
	{
		var name = (child.ChildFirstName ?? string.Empty).Trim();
		// Falls back to the typed first name when the stored one is blank.
		if (name.Length == 0) name = TextBoxChildFirstName.Text.Trim();
		return name;
	}

	/// <summary>
	/// With "A" sent and "B" failed this gives "Texted A. The text to B did not send."
	/// </summary>
	private static string PageParentResult(List<string> sent, List<string> failed)
	{
		var result = new StringBuilder();
		result.Append("Texted ");
		result.Append(JoinPageNames(sent));
		result.Append('.');
		if (failed.Count > 0)
		{
			result.Append(" The text to ");
			result.Append(JoinPageNames(failed));
			result.Append(" did not send.");
		}
		return result.ToString();
	}

	private static string JoinPageNames(List<string> names)
	{
		if (names.Count == 0) return string.Empty;
		if (names.Count == 1) return names[0];
		if (names.Count == 2) return names[0] + " and " + names[1];
		// Three or more names get a serial comma: "A, B, and C".
		return string.Join(", ", names.GetRange(0, names.Count - 1)) + ", and " + names[names.Count - 1];
	}

	/// <summary>
	/// Shows the latest request for the current screen's child at the bottom of the kiosk panel so
	/// staff can see whether the stage display has picked it up. It keeps re-reading the recorded
	/// request and stays idle until a request exists.
	/// </summary>
	private void WatchNurseryScreenStatus()
	{
		// Without the kiosk panel there is nothing to hang the status on.
		if (_kiosk is null) return;

		_nurseryStatus = new Label
		{
			Name     = "_nurseryStatus",
			Bounds   = new Rectangle(16, 656, 1240, 36),
			Font     = new Font("Segoe UI", 12f, FontStyle.Regular, GraphicsUnit.Point, 0),
			ForeColor = PrineZo.UI.RockTheme.Label,
			Visible  = false
		};
		_kiosk.Controls.Add(_nurseryStatus);

		// Polls every 2 seconds; the timer is stopped when the form closes.
		_nurseryStatusTimer = new System.Windows.Forms.Timer { Interval = 2000 };
		_nurseryStatusTimer.Tick += (_, _) =>
		{
			// Keep the stage-display buttons in step with the presentation setting.
			if (ButtonPageParent.Visible) ShowNurseryActions(true);
			RefreshNurseryStatus();
		};
		_nurseryStatusTimer.Start();
		FormClosed += (_, _) => _nurseryStatusTimer.Stop();
	}

	/// <summary>
	/// Shows or hides the buttons that belong on a checked-in child's screen - paging
	/// the parent and the stage-display pair.
	/// </summary>
	private void ShowNurseryActions(bool visible)
	{
		ButtonPageParent.Visible = visible;

		// The stage-display pair only ever shows on a pageable screen, and only where there is a
		// stage display to send it to.
		var stageAction = visible && PresentationSoftware.IsProPresenter;
		ButtonShowProPresenterPickup.Visible  = stageAction;
		ButtonClearProPresenterPickup.Visible = stageAction;
	}

	private void RememberNurseryRequest(int requestId)
	{
		// Non-positive ids leave the watched request unchanged, so an earlier request keeps being
		// shown.
		if (requestId <= 0) return;
		_nurseryRequestId = requestId;
		RefreshNurseryStatus();
	}

	/// <summary>
	/// The number the buttons work with. Prefer the checked-in child's stored code; otherwise the
	/// number typed in the box. Blank when there is no real code.
	/// </summary>
	private string PickupCodeOnScreen(PrineZoDatabase.Child child)
	{
		// The stored code wins even when a different number is typed in the box.
		if (child.MatchingNumber > 0)
			return child.MatchingNumber.ToString(CultureInfo.InvariantCulture);

		// Zero, negatives and non-numbers in the box all give a blank code.
		if (int.TryParse(TextBoxChildMatchingNumber.Text, out var typed) && typed > 0)
			return typed.ToString(CultureInfo.InvariantCulture);

		return string.Empty;
	}

	/// <summary>
	/// After Page Parent already sent its text, asks the stage display to show the pickup code.
	/// Returns the staff note, or empty.
	/// </summary>
	private async System.Threading.Tasks.Task<string> AskProPresenterAfterTextAsync(string pickupCode)
	{
		// Any failure is logged and turned into a note, so the text already sent still gets its
		// result prompt.
		try
		{
			var screen = await NurseryProPresenter.RequestShowAsync(pickupCode, false).ConfigureAwait(true);
			RememberNurseryRequest(screen.RequestId);
			ShowNurseryNote(screen.StaffNote);
			return screen.StaffNote ?? string.Empty;
		}
		catch (Exception ex)
		{
			SimpleFileLogger.LogError("ProPresenter request after Page Parent failed.", ex);
			// This failure note is appended to the result but not put on the status label.
			return Strings.ProPresenter_ShowFailed;
		}
	}

	private async void ButtonShowProPresenterPickup_Click(object sender, EventArgs e)
	{
		if (!TryNurseryChild(out var child))
		{
			SayNursery(Strings.ProPresenter_SelectChild);
			return;
		}

		if (!IsCheckedInToday(child) && !_checkedInOnScreen)
		{
			SayNursery(Strings.ProPresenter_CheckInFirst);
			return;
		}

		if (!ProPresenterSettings.NurseryPickupEnabled)
		{
			SayNursery(Strings.ProPresenter_NurseryOff);
			return;
		}

		var pickupCode = PickupCodeOnScreen(child);
		if (!ProPresenterSettings.HasPickupCode(pickupCode))
		{
			SayNursery(Strings.ProPresenter_NeedCode);
			return;
		}

		var confirmFormat = ProPresenterSettings.IsAskFirst(ProPresenterSettings.ApprovalMode)
			? Strings.ProPresenter_ConfirmAsk
			: Strings.ProPresenter_ConfirmShow;
		var confirm = string.Format(CultureInfo.CurrentCulture, confirmFormat, pickupCode);
		var answer = PrineZoMain.Instance.PromptForResponse(
			Strings.ProPresenter_Caption, confirm, Strings.Common_Yes, false, string.Empty, Strings.Common_No);
		if (!string.Equals(answer, Strings.Common_Yes, StringComparison.Ordinal)) return;

		// Unlike the Page Parent path, an exception here is not caught inside this handler.
		var screen = await NurseryProPresenter.RequestShowAsync(pickupCode, true).ConfigureAwait(true);
		RememberNurseryRequest(screen.RequestId);
		ShowNurseryNote(screen.StaffNote);
		// The note appears both on the status label and in a prompt.
		if (!string.IsNullOrWhiteSpace(screen.StaffNote)) SayNursery(screen.StaffNote);
	}

	private async void ButtonClearProPresenterPickup_Click(object sender, EventArgs e)
	{
		if (!ProPresenterSettings.NurseryPickupEnabled)
		{
			SayNursery(Strings.ProPresenter_NurseryOff);
			return;
		}

		var answer = PrineZoMain.Instance.PromptForResponse(
			Strings.ProPresenter_Caption, Strings.ProPresenter_ConfirmClear,
			Strings.Common_Yes, false, string.Empty, Strings.Common_No);
		if (!string.Equals(answer, Strings.Common_Yes, StringComparison.Ordinal)) return;

		var screen = await NurseryProPresenter.ClearAsync().ConfigureAwait(true);
		// Clear has its own note, not a request to watch.
		ShowNurseryNote(screen.StaffNote);
		if (!string.IsNullOrWhiteSpace(screen.StaffNote)) SayNursery(screen.StaffNote);
	}

	private bool TryNurseryChild(out PrineZoDatabase.Child child)
	{
		// Same fallback as Page Parent: use the child shown in the status label when no row is
		// being edited.
		if (_editingChildId <= 0 && _statusChildId > 0)
			_editingChildId = _statusChildId;

		if (_editingChildId <= 0)
		{
			// default gives a child whose ID is not positive, matching the failed case below.
			child = default;
			return false;
		}

		child = PrineZoDatabase.Instance.ReturnChildById(_editingChildId);
		return child.ID > 0;
	}

	private void RefreshNurseryStatus()
	{
		// Nothing to show before a request is recorded, before the label exists, or after the form
		// is disposed.
		if (_nurseryRequestId <= 0 || _nurseryStatus is null || IsDisposed) return;

		var request = PrineZoDatabase.Instance.FindProPresenterRequest(_nurseryRequestId);
		// An unknown request leaves the last note in place.
		if (request is null) return;

		ShowNurseryNote(string.Format(CultureInfo.CurrentCulture, Strings.ProPresenter_StatusLine,
			NurseryProPresenter.StatusText(request.Status)));
	}

	private void ShowNurseryNote(string note)
	{
		// A blank note never hides or clears the label; once shown it stays visible.
		if (_nurseryStatus is null || string.IsNullOrWhiteSpace(note)) return;
		_nurseryStatus.Visible = true;
		_nurseryStatus.Text = note;
	}

	private void SayNursery(string text)
	{
		PrineZoMain.Instance.PromptForResponse(Strings.ProPresenter_Caption, text, Strings.Common_OK);
	}

	private void ShowProPresenterPickupForScreenshot_Click(object sender, EventArgs e)
	{
		ButtonShowProPresenterPickup.Visible = true;
		ButtonClearProPresenterPickup.Visible = true;
	}

	private void HideProPresenterPickupForScreenshot_Click(object sender, EventArgs e)
	{
		// Restores the stage buttons to what the current Page Parent visibility calls for.
		ShowNurseryActions(ButtonPageParent.Visible);
	}

	/// <summary>
	/// Kiosk child row, shown by full name.
	/// </summary>
	private sealed class KioskChild
	{
		public KioskChild(PrineZoDatabase.Child child, int familyId)
		{
			Child = child;
			FamilyId = familyId;
		}

		public PrineZoDatabase.Child Child { get; }
		public int FamilyId { get; }

		public override string ToString()
			=> ((Child.ChildFirstName ?? string.Empty) + " " + (Child.ChildLastName ?? string.Empty)).Trim();
	}
}
