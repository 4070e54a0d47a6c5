namespace PrineZo;

/// <summary>
/// The preparation checklist's button-enable rules, pulled out of FormLiveStream so they
/// can be pinned without running the wizard.
/// </summary>
public static class LiveStreamStepGate
{
	/// <summary>
	/// True when the chosen presentation software has a presenter step - OpenLP,
	/// ProPresenter, FreeShow and EasyWorship. The comparison runs through the canonical
	/// name, so every spelling the settings accept counts as itself.
	/// </summary>
	public static bool ShowsPresenter(string choice)
	{
		string canonical = PresentationSoftware.Canonical(choice);

		// Compared against canonical names, so a choice outside these four (or one Canonical does
		// not recognise) hides the presenter step.
		return canonical == "OpenLP"
			|| canonical == "ProPresenter"
			|| canonical == "FreeShow"
			|| canonical == "EasyWorship";
	}

	/// <summary>
	/// True when OpenLP is the chosen software, so OBS must wait until the PowerPoints
	/// step is done.
	/// </summary>
	public static bool RequiresPowerPoints(string choice)
	{
		return PresentationSoftware.Canonical(choice) == "OpenLP";
	}

	/// <summary>
	/// True when the PowerPoints step may be used: any presenter step that applies is done.
	/// </summary>
	public static bool CanOpenPowerPoints(string choice, bool presenterOpened)
	{
		// Software with no presenter step never blocks PowerPoints, whatever presenterOpened says.
		return !ShowsPresenter(choice) || presenterOpened;
	}

	/// <summary>
	/// True when OBS may be opened or closed: the presenter step that applies is done,
	/// and for OpenLP the PowerPoints step is done too.
	/// </summary>
	public static bool CanOpenObs(string choice, bool presenterOpened, bool powerPointsOpened)
	{
		// The presenter check runs first; for OpenLP both steps must be done, for other presenter
		// software only the presenter.
		if (ShowsPresenter(choice) && !presenterOpened)
		{
			return false;
		}

		if (RequiresPowerPoints(choice) && !powerPointsOpened)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// True when Start Streaming may enable - the OBS step, which already means every
	/// preparation step the church uses is done.
	/// </summary>
	public static bool CanStartStreaming(bool obsReady)
	{
		// Kept as its own rule so the form asks the gate rather than reading the OBS flag
		// directly.
		return obsReady;
	}
}
