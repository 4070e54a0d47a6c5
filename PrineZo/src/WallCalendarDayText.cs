namespace PrineZo;

/// <summary>Month cell paint and event hit testing for the LorleVel Time calendar.</summary>
internal sealed class WallCalendarDayCell : Label
{
	internal int EventLineCount;
	internal int HeaderLineCount = 1;
	/// <summary>Background color of each event line (chip). Parallel to the event lines shown.</summary>
	internal Color[] EventChipColors = Array.Empty<Color>();

	public WallCalendarDayCell()
	{
		// ResizeRedraw repaints the whole cell on resize, since line fitting depends on the cell's
		// height.
		SetStyle(ControlStyles.ResizeRedraw, true);
		SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
		SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		UseMnemonic = false;
	}

	protected override void OnPaintBackground(PaintEventArgs pevent)
	{
		// When there is wallpaper the default background fill is skipped, so it cannot wipe out
		// the slice that OnPaint draws.
		if (FindForm() is FormWallCalendar form && form.HasWallpaper)
		{
			// The wallpaper is painted in OnPaint, each cell drawing its own slice.
			return;
		}

		base.OnPaintBackground(pevent);
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		bool wallpaperPainted = FindForm() is FormWallCalendar form && form.TryPaintWallpaper(e.Graphics, this);
		if (!wallpaperPainted)
		{
			using var brush = new SolidBrush(BackColor);
			e.Graphics.FillRectangle(brush, ClientRectangle);
		}

		DrawCaption(e.Graphics);
	}

	private void DrawCaption(Graphics graphics)
	{
		string caption = Text ?? "";
		if (caption.Length == 0)
		{
			return;
		}

		int innerWidth = Math.Max(1, ClientSize.Width - Padding.Horizontal);
		int lineHeight = Math.Max(1, TextRenderer.MeasureText("Ag", Font).Height);
		// Every line must fit entirely inside the cell. The last line stops at the padded bottom edge.
		int contentBottom = ClientSize.Height - Padding.Bottom;
		int y = Padding.Top;
		var flags = TextFormatFlags.NoPadding | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix
			| TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;

		// Line endings are normalized so that "\r\n", "\r" and "\n" each split exactly once.
		string[] lines = caption.Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n').Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			// Lines stop at the first one that would be cut. Any later lines are dropped, not
			// shrunk, so a short cell shows fewer events.
			if (!WallCalendarFonts.LineFits(y, lineHeight, contentBottom))
			{
				break;
			}

			var rect = new Rectangle(Padding.Left, y, innerWidth, lineHeight);
			var color = ForeColor;
			if (EventChipColors.Length > 0)
			{
				// Caption lines before HeaderLineCount are header lines, and chip colours start at
				// index 0 on the first event line. In week view HeaderLineCount must be 2, or the
				// chips shift by one line.
				int chipIndex = i - HeaderLineCount;
				if (chipIndex >= 0 && chipIndex < EventLineCount && chipIndex < EventChipColors.Length)
				{
					// A colored chip behind each event line, drawn before the text so the text stays on top.
					var chipBounds = new Rectangle(rect.X, rect.Y + 1, rect.Width, Math.Max(1, rect.Height - 2));
					FillChip(graphics, chipBounds, EventChipColors[chipIndex], BackColor);
					color = WallCalendarTheme.ChipText(EventChipColors[chipIndex]);
					// Offset past the chip's rounded left edge so the text sits on flat fill.
					rect = new Rectangle(rect.X + 6, rect.Y, Math.Max(1, rect.Width - 8), rect.Height);
				}
			}

			TextRenderer.DrawText(graphics, lines[i], Font, rect, color, flags);
			y += lineHeight;
		}
	}

	/// <summary>
	/// Fill a small rounded chip with the event's color, outlined with a border chosen against what lies
	/// behind it so chips stay readable on a busy wallpaper.
	/// </summary>
	internal static void FillChip(Graphics graphics, Rectangle bounds, Color fill, Color behind)
	{
		if (bounds.Width < 2 || bounds.Height < 2)
		{
			return;
		}

		using var path = Round(bounds, 4);
		var previous = graphics.SmoothingMode;
		graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

		using (var brush = new SolidBrush(fill))
		{
			graphics.FillPath(brush, path);
		}

		var border = WallCalendarTheme.ChipBorder(fill, behind);
		// The outline is drawn only when the border colour differs from the fill.
		if (border.ToArgb() != fill.ToArgb())
		{
			using var pen = new Pen(border);
			graphics.DrawPath(pen, path);
		}

		// The caller's smoothing mode is restored so later text drawing is not affected.
		graphics.SmoothingMode = previous;
	}

	private static System.Drawing.Drawing2D.GraphicsPath Round(Rectangle bounds, int radius)
	{
		// The diameter is capped by the smaller side, so a chip shorter than 8 pixels still gets
		// arcs that fit inside it.
		int diameter = Math.Min(radius * 2, Math.Min(bounds.Width, bounds.Height));
		var path = new System.Drawing.Drawing2D.GraphicsPath();
		path.AddArc(bounds.X, bounds.Y, diameter, diameter, 180f, 90f);
		path.AddArc(bounds.Right - diameter, bounds.Y, diameter, diameter, 270f, 90f);
		path.AddArc(bounds.Right - diameter, bounds.Bottom - diameter, diameter, diameter, 0f, 90f);
		path.AddArc(bounds.X, bounds.Bottom - diameter, diameter, diameter, 90f, 90f);
		path.CloseFigure();
		return path;
	}
}

public static class WallCalendarDayText
{
	/// <summary>The most events a month cell shows by name; the rest are counted.</summary>
	public const int MonthEventLines = 4;

	/// <summary>The most events Week view lists by name. Week has a full column of height for each day.</summary>
	public const int WeekEventLines = 24;

	/// <summary>
	/// This must match the line breaks that Format writes: week view writes weekday and date, month
	/// view writes the day number.
	/// </summary>
	public static int HeaderLines(bool week) => week ? 2 : 1;

	public static int EventLineLimit(bool week) => week ? WeekEventLines : MonthEventLines;

	/// <summary>
	/// A day cell's text: the day number on its own line, then the event lines.
	/// <para>Week view prints the weekday and date on their own lines, so each column is self-evident.</para>
	/// </summary>
	public static string Format(DateTime date, IReadOnlyList<string> eventLines, bool week)
	{
		var text = new System.Text.StringBuilder();
		if (week)
		{
			// Weekday, then its month and day, so each column's header is unmistakable.
			text.Append(date.ToString("dddd", System.Globalization.CultureInfo.CurrentCulture));
			text.Append('\n');
			text.Append(date.ToString("MMMM d", System.Globalization.CultureInfo.CurrentCulture));
		}
		else
		{
			text.Append(date.Day.ToString(System.Globalization.CultureInfo.CurrentCulture));
		}

		if (eventLines is not null)
		{
			foreach (string line in eventLines)
			{
				text.Append('\n');
				text.Append(line);
			}
		}
		return text.ToString();
	}

	/// <summary>
	/// Which event line sits under <paramref name="y"/>? The first line is at <paramref name="paddingTop"/>,
	/// and a line is exactly lineHeight tall. Returns a negative number above the first event line.
	/// Pure arithmetic, so it is testable off the UI thread.
	/// </summary>
	public static int EventIndex(int y, int paddingTop, int lineHeight, int headerLines)
	{
		if (lineHeight < 1)
		{
			lineHeight = 1;
		}
		// Integer division truncates toward zero, so a y just above paddingTop still maps to line
		// 0, which is a header line. For example, y 30, pad 4 and height 20 give line 1, and with
		// one header line that is event 0.
		int line = (y - paddingTop) / lineHeight;
		return line - headerLines;
	}
}
