using System;
using System.Collections.Generic;

namespace PrineZo.HelpForms;

/// <summary>One page's place and size in the long, scrolled document column.</summary>
/// <remarks>
/// <para>
/// <see cref="PixelsPerPoint" /> is that page's own render scale. The column as a whole is laid out
/// page by page rather than uniformly, which is what lets a PDF whose pages differ in size keep
/// every page legible at the chosen fit instead of scaling the whole document to the largest page.
/// </para>
/// <para>
/// All coordinates are in document pixels, pre-scroll, so the rectangle is independent of where the
/// viewer is scrolled. Subtract the scroll position to get viewport coordinates.
/// </para>
/// </remarks>
public readonly record struct PdfPagePlacement(
	int Index,
	int X,
	int Y,
	int Width,
	int Height,
	double PixelsPerPoint)
{
	/// <summary>True when the document-pixel point lies within this page.</summary>
	public bool ContainsDocumentPoint(int documentX, int documentY) =>
		documentX >= X && documentX < X + Width && documentY >= Y && documentY < Y + Height;

	/// <summary>The page-local PDF-point position of a document-pixel x coordinate.</summary>
	public double PointsX(int documentX) => (documentX - X) / PixelsPerPoint;

	/// <summary>The page-local PDF-point position of a document-pixel y coordinate.</summary>
	public double PointsY(int documentY) => (documentY - Y) / PixelsPerPoint;
}

/// <summary>The range a scroll bar should be drawn with.</summary>
/// <remarks>
/// The rules it encodes:
/// <list type="bullet">
///   <item><description>The extent passed in is the size of the whole document, not the part on
///   screen.</description></item>
///   <item><description>Where the extent fits the viewport the bar is hidden.</description></item>
///   <item><description><c>LargeChange</c> never exceeds <c>Maximum</c>.</description></item>
/// </list>
/// <para>
/// <c>MaxValue</c> is the largest value the bar settles on, which is the extent minus one viewport.
/// <c>Maximum</c> adds one <c>LargeChange</c> less one to it, so the bar can reach the foot of the
/// document.
/// </para>
/// </remarks>
public readonly record struct PdfScrollBarRange(int Maximum, int LargeChange, int MaxValue, bool Visible)
{
	/// <summary>Computes the bar range for a document extent and a viewport.</summary>
	/// <param name="documentExtent">The full height or width of the laid-out document.</param>
	/// <param name="viewport">The visible height or width.</param>
	public static PdfScrollBarRange For(int documentExtent, int viewport)
	{
		// A zero or negative viewport is treated as one pixel, so the later arithmetic never
		// divides the document into empty views.
		int view = Math.Max(1, viewport);
		int maxValue = Math.Max(0, documentExtent - view);
		// When the document fits the viewport there is nothing to scroll; the hidden bar still
		// gets a valid range of one.
		if (maxValue == 0)
			return new PdfScrollBarRange(1, 1, 0, false);
		// The page step is one viewport, but never more than the scrollable distance. For example,
		// extent 1000 and viewport 400 give maxValue 600, large 400 and maximum 999.
		int large = Math.Min(view, maxValue);
		if (large < 1)
			large = 1;
		// WinForms scroll bars only reach Maximum - LargeChange + 1, so adding large - 1 makes
		// maxValue the last reachable value.
		int maximum = maxValue + large - 1;
		return new PdfScrollBarRange(Math.Max(maximum, large), large, maxValue, true);
	}
}

/// <summary>Lays a document's pages out as one continuous, scrolled column, each at its own scale.</summary>
/// <remarks>
/// Each page is measured on its own and given its own scale, so a PDF whose pages differ in size
/// keeps every page at the chosen fit; the shape of the document is carried by the column rather
/// than by a single scale factor.
/// </remarks>
public sealed class PdfScrollLayout
{
	/// <summary>The vertical gap left between consecutive pages, in document pixels.</summary>
	public const int PageGap = 12;

	/// <summary>The gap left around the column horizontally, in document pixels.</summary>
	public const int PageInset = 8;

	/// <summary>The smallest point-to-pixel scale a user zoom can reach.</summary>
	public const double ZoomMin = 0.35;

	/// <summary>The largest point-to-pixel scale a user zoom can reach.</summary>
	public const double ZoomMax = 4.0;

	/// <summary>The multiplier one zoom click applies.</summary>
	public const double ZoomStep = 1.25;

	/// <summary>
	/// The largest edge, in pixels, any page is rendered at.
	/// </summary>
	/// <remarks>
	/// <see cref="ClampScale" /> lowers a page's scale so that its larger edge stays within it.
	/// </remarks>
	public const int MaxBitmapEdge = 4096;

	private PdfScrollLayout(
		IReadOnlyList<PdfPagePlacement> pages,
		int documentWidth,
		int documentHeight,
		int viewportWidth,
		int viewportHeight)
	{
		_pages = pages;
		DocumentWidth = documentWidth;
		DocumentHeight = documentHeight;
		ViewportWidth = viewportWidth;
		ViewportHeight = viewportHeight;
	}

	private readonly IReadOnlyList<PdfPagePlacement> _pages;

	/// <summary>The laid-out pages, top to bottom, in render order.</summary>
	public IReadOnlyList<PdfPagePlacement> Pages => _pages;

	/// <summary>The width of the document column, in document pixels.</summary>
	public int DocumentWidth { get; }

	/// <summary>The height of the document column, in document pixels.</summary>
	public int DocumentHeight { get; }

	/// <summary>The width the layout was built for, in client pixels.</summary>
	public int ViewportWidth { get; }

	/// <summary>The height the layout was built for, in client pixels.</summary>
	public int ViewportHeight { get; }

	/// <summary>Builds the layout for a client area.</summary>
	/// <param name="pages">The page sizes in point space. Must not be null.</param>
	/// <param name="viewportWidth">The client width, in pixels.</param>
	/// <param name="viewportHeight">The client height, in pixels.</param>
	/// <param name="fit">How a fitted scale is chosen.</param>
	/// <param name="customPixelsPerPoint">The scale used when <paramref name="fit" /> is neither
	/// <see cref="PdfViewFit.Page" /> nor <see cref="PdfViewFit.Width" />. Must be positive.</param>
	public static PdfScrollLayout Build(
		IReadOnlyList<PdfPageSize> pages,
		int viewportWidth,
		int viewportHeight,
		PdfViewFit fit,
		double customPixelsPerPoint)
	{
		// A zero or negative client size is raised to one pixel so that fitted scales stay
		// positive and finite.
		int view = Math.Max(1, viewportWidth);
		int viewHeight = Math.Max(1, viewportHeight);

		// The usable width and height exclude the inset, so fitted pages leave the same margin at
		// the side of the viewport that the gap leaves above and below.
		int availableWidth = Math.Max(1, view - PageInset * 2);
		int availableHeight = Math.Max(1, viewHeight - PageInset * 2);

		List<PdfPagePlacement> placed = new(pages.Count);
		int y = PageInset;
		int contentWidth = 0;

		for (int i = 0; i < pages.Count; i++)
		{
			// Page sizes of one point or less, including zero and negative ones, are raised to one
			// so the fit divisions below never divide by zero.
			double width = pages[i].Width > 1.0 ? pages[i].Width : 1.0;
			double height = pages[i].Height > 1.0 ? pages[i].Height : 1.0;

			// Each page gets its own scale. For example, with an available width of 600, a
			// 600-point page gets 1.0 and a 300-point page gets 2.0 under Width fit.
			double scale = fit switch
			{
				PdfViewFit.Page => Math.Min(availableWidth / width, availableHeight / height),
				PdfViewFit.Width => availableWidth / width,
				_ => customPixelsPerPoint,
			};
			// The fitted scale is also bounded by the zoom range, so Page and Width fits can come
			// out smaller or larger than an exact fit.
			scale = ClampScale(scale, width, height);

			// Rounding can shrink a tiny page to zero pixels, so each edge is held at a minimum of
			// one.
			int pixelWidth = Math.Max(1, (int)Math.Round(width * scale));
			int pixelHeight = Math.Max(1, (int)Math.Round(height * scale));

			// A page narrower than the viewport is centred rather than left-aligned.
			int x = pixelWidth < view ? (view - pixelWidth) / 2 : 0;

			placed.Add(new PdfPagePlacement(i, x, y, pixelWidth, pixelHeight, scale));
			int right = x + pixelWidth;
			if (right > contentWidth)
				contentWidth = right;
			// This y is where the next page's top goes, so after the loop it is one gap past the
			// last page.
			y += pixelHeight + PageGap;
		}

		// One trailing gap is unwanted, so the total is measured back down to the last page.
		int documentHeight = pages.Count == 0 ? 0 : (y - PageGap + PageInset);
		// The column is never narrower than the viewport, so a narrow page leaves no empty strip
		// to scroll into.
		int documentWidth = Math.Max(view, contentWidth);
		return new PdfScrollLayout(placed, documentWidth, documentHeight, view, viewHeight);
	}

	/// <summary>Clamps a proposed scale so no page renders past <see cref="MaxBitmapEdge" />.</summary>
	/// <remarks>
	/// Checked with the larger edge rather than each width and height separately, because a page's
	/// allocation is bounded by the bigger of the two.
	/// </remarks>
	public static double ClampScale(double pixelsPerPoint, double pageWidth, double pageHeight)
	{
		double scale = pixelsPerPoint;
		// The zoom range is applied first and the bitmap limit after it. For example, a 2000-point
		// page at scale 4.0 drops to 4096 / 2000 = 2.048.
		if (scale < ZoomMin) scale = ZoomMin;
		if (scale > ZoomMax) scale = ZoomMax;

		double larger = Math.Max(pageWidth, pageHeight);
		// Pages of one point or less skip the bitmap check, since it cannot be exceeded at scales
		// within the zoom range.
		if (larger > 1.0 && larger * scale > MaxBitmapEdge)
			scale = MaxBitmapEdge / larger;
		return scale;
	}

	/// <summary>The page most of, or nearest to, the viewport.</summary>
	/// <param name="scrollY">The scroll position, in document pixels.</param>
	/// <param name="viewportHeight">The viewport height, in client pixels.</param>
	/// <returns>The index of that page, or zero when the document has no pages.</returns>
	public int PageIndexAt(int scrollY, int viewportHeight)
	{
		if (_pages.Count == 0)
			return 0;

		int top = Math.Max(0, scrollY);
		int bottom = top + Math.Max(1, viewportHeight);

		int best = 0;
		// Starting below zero means the first page is taken even when no page overlaps the view,
		// so the overlap can be negative.
		int bestOverlap = -1;
		for (int i = 0; i < _pages.Count; i++)
		{
			PdfPagePlacement page = _pages[i];
			int overlapTop = Math.Max(top, page.Y);
			int overlapBottom = Math.Min(bottom, page.Y + page.Height);
			int overlap = overlapBottom - overlapTop;
			// A strict comparison keeps the earlier page when two pages overlap the view equally.
			if (overlap > bestOverlap)
			{
				bestOverlap = overlap;
				best = i;
			}
		}
		return best;
	}

	/// <summary>The scroll position that brings a page-local point to the top of the viewport.</summary>
	/// <param name="pageIndex">The target page.</param>
	/// <param name="topPoints">The PDF-point offset from the page's top at which to land.</param>
	/// <returns>A scroll position clamped to the document, in document pixels.</returns>
	public int ScrollYFor(int pageIndex, double topPoints)
	{
		if (_pages.Count == 0)
			return 0;
		if (pageIndex < 0)
			pageIndex = 0;
		if (pageIndex >= _pages.Count)
			pageIndex = _pages.Count - 1;

		PdfPagePlacement page = _pages[pageIndex];
		double top = topPoints < 0 ? 0 : topPoints;
		// The inset is subtracted so the target point lands one inset below the top of the
		// viewport, matching the margin above the first page.
		int target = page.Y + (int)Math.Round(top * page.PixelsPerPoint) - PageInset;
		// Scrolling is clamped to the bottom, so a point near the document's end can sit lower
		// than the top of the view.
		int maximum = Math.Max(0, DocumentHeight - ViewportHeight);
		if (target < 0)
			return 0;
		return target > maximum ? maximum : target;
	}

	/// <summary>The page and point a scroll position is anchored to.</summary>
	/// <remarks>
	/// Used to keep the same part of the document in view across a resize or a re-layout, which
	/// cannot keep an absolute pixel offset because the column's width and height both shift.
	/// </remarks>
	public (int PageIndex, double TopPoints) AnchorAt(int scrollY)
	{
		if (_pages.Count == 0)
			return (0, 0);

		// The inset is added back, which makes this the inverse of ScrollYFor for a point that was
		// not clamped.
		int target = scrollY + PageInset;
		int index = 0;
		for (int i = 0; i < _pages.Count; i++)
		{
			// Pages are in top-to-bottom order, so the loop can stop at the first page that starts
			// below the target. A target inside a gap resolves to the page above it.
			if (_pages[i].Y > target)
				break;
			index = i;
		}

		PdfPagePlacement page = _pages[index];
		double topPoints = (target - page.Y) / page.PixelsPerPoint;
		// A target above the first page is clamped to that page's top.
		if (topPoints < 0)
			topPoints = 0;
		return (index, topPoints);
	}

	/// <summary>Resolves the page underneath a viewport point.</summary>
	/// <param name="scrollX">The horizontal scroll position, in document pixels.</param>
	/// <param name="scrollY">The vertical scroll position, in document pixels.</param>
	/// <param name="viewX">The cursor x position, in client pixels.</param>
	/// <param name="viewY">The cursor y position, in client pixels.</param>
	/// <param name="page">The page under the point when one is.</param>
	/// <param name="pointsX">The page-local PDF-point x position.</param>
	/// <param name="pointsY">The page-local PDF-point y position.</param>
	/// <returns>True when the point falls on a page; false in the gap between pages or in the margin.</returns>
	public bool TryPageAt(
		int scrollX,
		int scrollY,
		int viewX,
		int viewY,
		out PdfPagePlacement page,
		out double pointsX,
		out double pointsY)
	{
		int documentX = scrollX + viewX;
		int documentY = scrollY + viewY;
		// Pages do not overlap, so the first match is the only one.
		for (int i = 0; i < _pages.Count; i++)
		{
			PdfPagePlacement candidate = _pages[i];
			if (!candidate.ContainsDocumentPoint(documentX, documentY))
				continue;
			page = candidate;
			pointsX = candidate.PointsX(documentX);
			pointsY = candidate.PointsY(documentY);
			return true;
		}

		page = default;
		pointsX = 0;
		pointsY = 0;
		return false;
	}
}
