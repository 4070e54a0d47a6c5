namespace PrineZo;

/// <summary>A heading and its print lines, placed on the page as one unit when possible.</summary>
public sealed class BulletinBlock
{
	public string Heading { get; init; } = string.Empty;
	public IReadOnlyList<string> Lines { get; init; } = Array.Empty<string>();
}

/// <summary>All blocks stacked for one page while the text is measured.</summary>
public sealed class BulletinPanel
{
	public int Index { get; init; }
	public IReadOnlyList<BulletinBlock> Blocks { get; init; } = Array.Empty<BulletinBlock>();
	public bool IsCover { get; init; }
}

/// <summary>Which measured page belongs on which physical sheet face before printing.</summary>
public sealed class BulletinSheetFace
{
	public int Sheet { get; init; }
	public bool Back { get; init; }
	public IReadOnlyList<int> PanelIndexes { get; init; } = Array.Empty<int>();
}

/// <summary>Flow input without toolkit dependencies.</summary>
public sealed class BulletinMeasureInput
{
	public string Paper { get; init; } = "letter";
	public string Format { get; init; } = "single";
	public float BodyPoints { get; init; } = 11f;
	public string ChurchName { get; init; } = string.Empty;
	public string DateLine { get; init; } = string.Empty;
	public string PastorLine { get; init; } = string.Empty;
	public string ContactLine { get; init; } = string.Empty;
	public bool HasCover { get; init; }
	public IReadOnlyList<BulletinSection> Sections { get; init; } = Array.Empty<BulletinSection>();
}

/// <summary>Result of pour-down measurement.</summary>
public sealed class BulletinFlowResult
{
	public IReadOnlyList<BulletinPanel> Panels { get; init; } = Array.Empty<BulletinPanel>();
	public IReadOnlyList<BulletinSheetFace> Faces { get; init; } = Array.Empty<BulletinSheetFace>();
	public bool Overflow { get; init; }
	public bool ShortEdge { get; init; }
	public float BodyPoints { get; init; }
}

/// <summary>Best-fit answer for the generator.</summary>
public sealed class BulletinFit
{
	public float BodyPoints { get; init; }
	public bool NeedsChoice { get; init; }
	public bool FitsAtNine { get; init; }
	public BulletinFlowResult Flow { get; init; } = new();
}

/// <summary>
/// Flows a service into panels at a given size, knows how big each panel is when the sheet is printed,
/// and re-flows at smaller text until the service fits.
/// </summary>
public static class BulletinLayout
{
	/// <summary>Body size tried first.</summary>
	public const float StartPoints = 11f;

	public const float ColumnPadding = 4f;

	/// <summary>Smallest the flow will go before declaring overflow.</summary>
	public const float MinPoints = 9f;

	/// <summary>
	/// Tries 11 pt first, then steps down in half-points until the service fits. Formats without a
	/// fixed panel count are measured once at 11 pt, since they add panels as the text needs them.
	/// </summary>
	public static BulletinFit Fit(BulletinMeasureInput input)
	{
		input ??= new BulletinMeasureInput();

		var format = BulletinFormats.Normalize(input.Format);

		if (!BulletinFormats.IsFixed(format))
		{
			var flex = Measure(Copy(input, StartPoints));
			return new BulletinFit
			{
				BodyPoints = StartPoints,
				NeedsChoice = false,
				FitsAtNine = true,
				Flow = flex
			};
		}

		var first = Measure(Copy(input, StartPoints));
		if (!first.Overflow)
		{
			return new BulletinFit
			{
				BodyPoints = StartPoints,
				NeedsChoice = false,
				FitsAtNine = true,
				Flow = first
			};
		}

		var last = first;
		// Steps 10.5, 10, ... down to 9; the 0.01 slack keeps 9 itself in the loop despite float
		// rounding.
		for (var pt = StartPoints - 0.5f; pt >= MinPoints - 0.01f; pt -= 0.5f)
		{
			last = Measure(Copy(input, pt));
			if (!last.Overflow)
			{
				return new BulletinFit
				{
					BodyPoints = pt,
					NeedsChoice = true,
					FitsAtNine = true,
					Flow = last
				};
			}
		}

		// Still overflowing at 9 pt: the 9 pt flow is returned with FitsAtNine false so the caller
		// can warn.
		return new BulletinFit
		{
			BodyPoints = MinPoints,
			NeedsChoice = true,
			FitsAtNine = false,
			Flow = last
		};
	}

	/// <summary>Flows the service into panels at a fixed body size.</summary>
	public static BulletinFlowResult Measure(BulletinMeasureInput input)
	{
		input ??= new BulletinMeasureInput();

		var paper = BulletinPapers.Normalize(input.Paper);
		var format = BulletinFormats.Normalize(input.Format);
		var body = input.BodyPoints < MinPoints ? MinPoints : input.BodyPoints;

		var page = SheetOf(paper, format);
		var panelWidth = PanelWidth(page);
		var panelHeight = page.PageHeight - 2f * page.Margin;

		var blocks = new List<Piece>();
		foreach (var section in input.Sections ?? Array.Empty<BulletinSection>())
		{
			var lines = new List<string>();
			foreach (var line in section.Lines)
			{
				// 16 pt narrower than the panel for the block's inner padding.
				lines.AddRange(Wrap(line, panelWidth - 16f, body));
			}

			if (lines.Count == 0 && string.IsNullOrWhiteSpace(section.Heading))
			{
				continue;
			}

			blocks.Add(new Piece
			{
				Heading = section.Heading ?? string.Empty,
				Lines = lines
			});
		}

		var fixedCount = FixedPanelCount(format);
		var panels = new List<List<BulletinBlock>>();
		if (fixedCount > 0)
		{
			for (var i = 0; i < fixedCount; i++)
			{
				panels.Add(new List<BulletinBlock>());
			}
		}
		else
		{
			panels.Add(new List<BulletinBlock>());
		}

		var panel = 0;
		var overflow = false;
		// The cover's title lines and image are reserved on the first panel before any section
		// text is placed; panel is always 0 here.
		var used = panel == 0 ? CoverReserve(input, panelHeight, body) : 0f;

		foreach (var piece in blocks)
		{
			var heading = !string.IsNullOrWhiteSpace(piece.Heading);
			var index = 0;

			while (heading || index < piece.Lines.Count)
			{
				// 12 pt at the panel foot is held back in both the room check and the line loop,
				// so the two must stay in step.
				var left = panelHeight - 12f - used;

				var headingNeeds = HeadingHeight(body);
				var hasLine = index < piece.Lines.Count;
				var lineNeeds = hasLine ? LineHeight(body) : 0f;

				// A heading is only started where at least one of its lines fits under it, so no
				// heading is stranded at a panel foot; a heading with no lines needs no room
				// check.
				var room = heading && hasLine
					? left >= headingNeeds + lineNeeds
					: !hasLine || left >= lineNeeds;

				if (!room)
				{
					if (!NextPanel(format, panels, ref panel, ref used, ref overflow))
					{
						break;
					}

					continue;
				}

				var chunk = new List<string>();
				var span = used;
				var chunkHeading = string.Empty;

				if (heading)
				{
					chunkHeading = piece.Heading;
					span += HeadingHeight(body);
					heading = false;
				}

				while (index < piece.Lines.Count && span + LineHeight(body) <= panelHeight - 12f)
				{
					chunk.Add(piece.Lines[index]);
					span += LineHeight(body);
					index++;
				}

				// Nothing fit even on a fresh pass, so move on rather than loop forever on this
				// panel.
				if (chunkHeading.Length == 0 && chunk.Count == 0)
				{
					if (!NextPanel(format, panels, ref panel, ref used, ref overflow))
					{
						break;
					}

					continue;
				}

				panels[panel].Add(new BulletinBlock
				{
					Heading = chunkHeading,
					Lines = chunk
				});
				used = span;
			}

			// Once a fixed format runs out of panels, the remaining sections are dropped and
			// Overflow reports it.
			if (overflow)
			{
				break;
			}
		}

		if (!BulletinFormats.IsFixed(format))
		{
			// Booklets fold four pages to a sheet, so the panel count is padded to a multiple of 4
			// for Impose.
			while (panels.Count % 4 != 0)
			{
				panels.Add(new List<BulletinBlock>());
			}
		}

		var filled = new List<BulletinPanel>();
		for (var i = 0; i < panels.Count; i++)
		{
			filled.Add(new BulletinPanel
			{
				Index = i,
				IsCover = i == 0,
				Blocks = panels[i]
			});
		}

		return new BulletinFlowResult
		{
			Panels = filled,
			Overflow = overflow,
			ShortEdge = !string.Equals(format, "single", StringComparison.Ordinal),
			BodyPoints = body,
			Faces = Impose(format, filled.Count)
		};
	}

	/// <summary>Which panels share a sheet, and which side of that sheet they print on.</summary>
	public static IReadOnlyList<BulletinSheetFace> Impose(string format, int panelCount)
	{
		var norm = BulletinFormats.Normalize(format);
		var faces = new List<BulletinSheetFace>();

		if (string.Equals(norm, "single", StringComparison.Ordinal))
		{
			faces.Add(Face(0, false, 0));
			faces.Add(Face(0, true, 1));
			return faces;
		}

		if (string.Equals(norm, "bifold", StringComparison.Ordinal))
		{
			// Bifold front prints the back cover (3) left of the cover (0); the inside carries 1
			// and 2.
			faces.Add(Face(0, false, 3, 0));
			faces.Add(Face(0, true, 1, 2));
			return faces;
		}

		if (string.Equals(norm, "trifold", StringComparison.Ordinal))
		{
			faces.Add(Face(0, false, 5, 4, 0));
			faces.Add(Face(0, true, 1, 2, 3));
			return faces;
		}

		// Booklet imposition: a sheet's front holds the last and first unused pages, its back the
		// next two inward, e.g. 8 pages give sheet 0 front 7,0 back 1,6 and sheet 1 front 5,2 back
		// 3,4.
		var total = panelCount < 4 ? 4 : panelCount;
		if (total % 4 != 0)
		{
			total += 4 - total % 4;
		}

		var sheets = total / 4;
		for (var sheet = 0; sheet < sheets; sheet++)
		{
			faces.Add(Face(sheet, false, total - 1 - 2 * sheet, 2 * sheet));
			faces.Add(Face(sheet, true, 2 * sheet + 1, total - 2 - 2 * sheet));
		}

		return faces;
	}

	/// <summary>Portrait width and height of each paper stock, in points.</summary>
	public static (float Width, float Height) Portrait(string paper)
	{
		var key = BulletinPapers.Normalize(paper);

		if (string.Equals(key, "legal", StringComparison.Ordinal))
		{
			return (612f, 1008f);
		}

		if (string.Equals(key, "a4", StringComparison.Ordinal))
		{
			return (595.28f, 841.89f);
		}

		return (612f, 792f);
	}

	private static BulletinMeasureInput Copy(BulletinMeasureInput input, float body) => new()
	{
		Paper = input.Paper,
		Format = input.Format,
		BodyPoints = body,
		ChurchName = input.ChurchName,
		DateLine = input.DateLine,
		PastorLine = input.PastorLine,
		ContactLine = input.ContactLine,
		HasCover = input.HasCover,
		Sections = input.Sections
	};

	/// <summary>The page size of a sheet in this paper and format, for measuring an uploaded cover.</summary>
	public static (float Width, float Height, int Columns, float Margin) Page(string paper, string format)
	{
		var sheet = SheetOf(BulletinPapers.Normalize(paper), BulletinFormats.Normalize(format));
		return (sheet.PageWidth, sheet.PageHeight, sheet.Columns, sheet.Margin);
	}

	/// <summary>How tall the image sits in the reserved cover area: at most 78 pt or 28% of the panel.</summary>
	public static float CoverImageHeight(bool hasCover, float panelHeight)
	{
		if (!hasCover)
		{
			return 0f;
		}

		return Math.Min(78f, panelHeight * 0.28f);
	}

	/// <summary>
	/// The box a cover picture is drawn into: one panel wide and the cover image's height, in points, at
	/// the same margins the flow uses -- so the picture's resolution can be judged against the box
	/// <see cref="CoverImageHeight"/> asks for rather than the whole printed page.
	/// </summary>
	public static (float Width, float Height) CoverBox(string paper, string format)
	{
		var sheet = SheetOf(BulletinPapers.Normalize(paper), BulletinFormats.Normalize(format));
		var fullHeight = sheet.PageHeight - 2f * sheet.Margin;
		var height = CoverImageHeight(true, fullHeight);
		// 8 pt narrower than the panel, leaving side padding around the picture.
		var width = PanelWidth(sheet) - 8f;
		return (Math.Max(1f, width), Math.Max(1f, height));
	}

	private static bool NextPanel(string format, List<List<BulletinBlock>> panels, ref int panel, ref float used, ref bool overflow)
	{
		if (BulletinFormats.IsFixed(format))
		{
			if (panel + 1 >= panels.Count)
			{
				overflow = true;
				return false;
			}

			panel++;
			used = 0f;
			return true;
		}

		panel++;
		if (panel >= panels.Count)
		{
			// Booklets stop at 48 panels and report overflow past that.
			if (panels.Count >= 48)
			{
				overflow = true;
				return false;
			}

			panels.Add(new List<BulletinBlock>());
		}

		used = 0f;
		return true;
	}

	private static int FixedPanelCount(string format)
	{
		if (string.Equals(format, "bifold", StringComparison.Ordinal))
		{
			return 4;
		}

		if (string.Equals(format, "trifold", StringComparison.Ordinal))
		{
			return 6;
		}

		if (string.Equals(format, "single", StringComparison.Ordinal))
		{
			return 2;
		}

		return 0;
	}

	private static float CoverReserve(BulletinMeasureInput input, float panelHeight, float body)
	{
		var reserve = 0f;
		if (!string.IsNullOrWhiteSpace(input.ChurchName))
		{
			reserve += HeadingHeight(body);
		}

		if (!string.IsNullOrWhiteSpace(input.DateLine))
		{
			reserve += LineHeight(body);
		}

		if (!string.IsNullOrWhiteSpace(input.PastorLine))
		{
			reserve += LineHeight(body);
		}

		if (!string.IsNullOrWhiteSpace(input.ContactLine))
		{
			reserve += LineHeight(body);
		}

		if (input.HasCover)
		{
			reserve += CoverImageHeight(true, panelHeight);
		}

		return reserve;
	}

	private static float LineHeight(float body) => body * 1.45f;

	private static float HeadingHeight(float body) => (body + 3f) * 1.45f;

	// Approximate wrap by an average character width, breaking at the last space that fits.
	private static List<string> Wrap(string text, float width, float body)
	{
		var result = new List<string>();
		var remaining = (text ?? string.Empty).Trim();
		if (remaining.Length == 0)
		{
			return result;
		}

		// Average glyph width is taken as 0.55 of the body size, never below 5 pt; at 11 pt that
		// is 6.05 pt per character.
		var approx = Math.Max(5f, body * 0.55f);
		var max = Math.Max(8, (int)(width / approx));
		while (remaining.Length > max)
		{
			var cut = remaining.LastIndexOf(' ', max);
			// No space past the eighth character, so the word is cut hard at the line length
			// instead.
			if (cut < 8)
			{
				cut = max;
			}

			result.Add(remaining[..cut].TrimEnd());
			remaining = remaining[cut..].TrimStart();
		}

		if (remaining.Length > 0)
		{
			result.Add(remaining);
		}

		return result;
	}

	private static Sheet SheetOf(string paper, string format)
	{
		var (pw, ph) = Portrait(paper);
		// Single prints one column on the portrait page; the folded formats turn the sheet
		// landscape.
		var landscape = string.Equals(format, "single", StringComparison.Ordinal);
		var columns = string.Equals(format, "trifold", StringComparison.Ordinal)
			? 3
			: landscape ? 1 : 2;

		return new Sheet
		{
			PageWidth = landscape ? pw : ph,
			PageHeight = landscape ? ph : pw,
			Columns = columns,
			Margin = 28f,
			Gutter = 8f
		};
	}

	private static float PanelWidth(Sheet sheet)
	{
		var texW = sheet.PageWidth - 2f * sheet.Margin;
		return (texW - sheet.Gutter * (sheet.Columns - 1)) / sheet.Columns;
	}

	private static BulletinSheetFace Face(int sheet, bool back, params int[] panels) => new()
	{
		Sheet = sheet,
		Back = back,
		PanelIndexes = panels
	};

	private sealed class Piece
	{
		public string Heading { get; init; } = string.Empty;
		public List<string> Lines { get; init; } = new();
	}

	private sealed class Sheet
	{
		public float PageWidth { get; init; }
		public float PageHeight { get; init; }
		public int Columns { get; init; }
		public float Margin { get; init; }
		public float Gutter { get; init; }
	}
}
