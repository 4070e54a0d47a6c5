namespace PrineZo;


/// <summary>
/// Lays the checklist steps out in a compact stack at a fixed stride. The presenter step
/// takes a row only when it is shown.
///
/// Pure geometry, so the stack can be pinned in a test without a designer.
/// </summary>
public static class LiveStreamStepLayout
{
	/// <summary>X origin shared by the label and button of every step.</summary>
	public const int Left = 632;

	/// <summary>Width shared by every label and button.</summary>
	public const int Width = 632;

	/// <summary>Y of the first label (the presentation-software step, when shown).</summary>
	public const int Top = 168;

	/// <summary>The action button's height.</summary>
	public const int ButtonHeight = 48;

	/// <summary>Gap between a label and the button that carries its detail line.</summary>
	public const int Gap = 8;

	/// <summary>Label-to-label distance.</summary>
	public const int Stride = 56;

	/// <summary>
	/// Y coordinates for every step. The presenter row takes space only when it is
	/// shown; otherwise the PowerPoints step starts at the top.
	/// </summary>
	public static Plan Arrange(bool showPresenter)
	{
		int y = Top;
		// The presenter Y is set to Top even when hidden; the caller must check ShowPresenter
		// before placing that row.
		int presenterY = y;

		if (showPresenter)
		{
			// With the presenter hidden, PowerPoints takes Top and every later row moves up one
			// stride: PowerPoints at 168 rather than 224.
			y += Stride;
		}

		int powerPointsY = y;
		// Each row takes one Stride of 56: a 48-high button plus the 8 gap.
		y += Stride;

		int obsY = y;
		y += Stride;

		int sendY = y;
		y += Stride;

		int startY = y;
		y += Stride;

		int monitorY = y;
		y += Stride;

		int websiteY = y;
		y += Stride;

		int saveY = y;
		// After the last row y is one stride below it: with the presenter shown SaveY is 560 and
		// NextY 616; without it, 504 and 560.
		y += Stride;

		// The next free Y after the stack, for anything appended below it.
		int nextY = y;

		return new Plan(
			ShowPresenter: showPresenter,
			PresenterY: presenterY,
			PowerPointsY: powerPointsY,
			ObsY: obsY,
			SendY: sendY,
			StartY: startY,
			MonitorY: monitorY,
			WebsiteY: websiteY,
			SaveY: saveY,
			NextY: nextY);
	}

	/// <summary>Resolved control Ys and whether the presenter row exists.</summary>
	public readonly record struct Plan(
		bool ShowPresenter,
		int PresenterY,
		int PowerPointsY,
		int ObsY,
		int SendY,
		int StartY,
		int MonitorY,
		int WebsiteY,
		int SaveY,
		int NextY);
}
