namespace PrineZo;

/// <summary>
/// One value in a combo box, with the text the person reads and the value that goes
/// into the request kept apart.
/// </summary>
public sealed class AiImageOption
{
	public string Id { get; init; } = "";
	public string Label { get; init; } = "";

	public override string ToString() => Label;
}

/// <summary>
/// How the create-an-image dialog turns the people's plain choices into the prompt and
/// the shape the model is asked for.
///
/// Nothing here reads Settings or the network, so all of it is checkable.
/// </summary>
public static class AiImageChoices
{
	public static IReadOnlyList<AiImageOption> BothQualities { get; } = new[]
	{
		new AiImageOption { Id = QualityStandard, Label = Strings.MediaLibrary_QualityStandard },
		new AiImageOption { Id = QualityHigh, Label = Strings.MediaLibrary_QualityHigh }
	};

	public const string QualityStandard = "standard";
	public const string QualityHigh = "high";

	/// <summary>
	/// The ratio the picture is asked for in, chosen by where the picture is going: a
	/// banner is wide, a flyer is tall, a social post is square. "Other" asks for no
	/// particular ratio.
	/// </summary>
	public static string AspectForPurpose(string purposeId, IReadOnlyList<string> supported)
	{
		// "Other" returns "" before the list of supported ratios is consulted.
		if (String.Equals(purposeId, "other", StringComparison.OrdinalIgnoreCase))
			return "";

		string[] wanted = purposeId switch
		{
			"social" => new[] { "1:1", "4:3" },
			"flyer" => new[] { "2:3", "3:4", "9:16" },
			"banner" => new[] { "3:1", "2:1", "16:9", "3:2", "4:3" },
			_ => new[] { "16:9", "3:2", "4:3", "1:1" }
		};
		// The first wanted ratio that the provider offers wins, in the order listed, and the
		// provider's own spelling is returned.
		IReadOnlyList<string> offered = supported ?? Array.Empty<string>();
		foreach (string want in wanted)
			foreach (string got in offered)
				if (String.Equals(got, want, StringComparison.OrdinalIgnoreCase))
					return got;
		// With nothing matching, the provider's first ratio is used, or 16:9 when it lists none.
		return offered.Count > 0 ? offered[0] : "16:9";
	}

	public static AiImageOption Ratio(string id)
	{
		string label = id switch
		{
			"1:1" => Strings.MediaLibrary_RatioSquare,
			"2:3" => Strings.MediaLibrary_RatioPortrait,
			"3:2" => Strings.MediaLibrary_RatioLandscape,
			"16:9" => Strings.MediaLibrary_RatioWide,
			"9:16" => Strings.MediaLibrary_RatioTall,
			"4:3" => Strings.MediaLibrary_RatioClassic,
			"3:4" => Strings.MediaLibrary_RatioTallPhoto,
			"2:1" => Strings.MediaLibrary_RatioBanner,
			_ => id
		};
		// An unlisted ratio such as 3:1 shows its id as its label.
		return new AiImageOption { Id = id, Label = label };
	}

	/// <summary>
	/// What actually goes to the model. The people's description comes first and is
	/// kept whole, because the purpose and style only say where it is going and how it
	/// should look. Text that will be put on the image later is not sent; the model is
	/// told to leave the image without words instead.
	/// </summary>
	public static string BuildPrompt(string description, string purposeId, string styleId,
		string overlayText, bool addTextLater, string mood, string avoid)
	{
		var lines = new List<string>();
		// The description goes first, so the model reads it before the style and purpose lines.
		if (!String.IsNullOrWhiteSpace(description))
			lines.Add(description.Trim());
		lines.Add("Style: " + StyleWords(styleId));

		string purpose = PurposeWords(purposeId);
		if (purpose.Length > 0) lines.Add(purpose);

		// When text is added later, any overlay text is dropped so the model does not draw
		// letters.
		if (addTextLater)
			lines.Add("Do not put any words or letters on the image.");
		else if (!String.IsNullOrWhiteSpace(overlayText))
			lines.Add("Text on the image: " + overlayText.Trim());

		if (!String.IsNullOrWhiteSpace(mood))
			lines.Add("Colors or mood: " + mood.Trim());
		if (!String.IsNullOrWhiteSpace(avoid))
			lines.Add("Avoid: " + avoid.Trim());

		return String.Join("\n", lines);
	}

	/// <summary>The original prompt with the requested changes on the end.</summary>
	public static string WithChanges(string original, string changes)
	{
		// The changes are added after a blank line even when changes is empty, so the line
		// "Changes: " is always present.
		return (original ?? "").Trim() + "\n\nChanges: " + (changes ?? "").Trim();
	}

	/// <summary>The words for a style choice; anything not listed is a photo.</summary>
	static string StyleWords(string styleId)
	{
		return styleId switch
		{
			"painting" => "Painting",
			"illustration" => "Illustration",
			"minimal" => "Minimal",
			"watercolor" => "Watercolor",
			"glass" => "Stained glass",
			_ => "Photo"
		};
	}

	static string PurposeWords(string purposeId)
	{
		return purposeId switch
		{
			"slide" => "This image is for a PowerPoint slide.",
			"social" => "This image is a square social post.",
			"thumbnail" => "This image is a sermon thumbnail.",
			"banner" => "This image is a wide website banner.",
			"flyer" => "This image is a portrait bulletin or flyer.",
			_ => ""
		};
	}
}
