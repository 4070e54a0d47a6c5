using System;
using System.Collections.Generic;
using System.IO;

namespace PrineZo
{
	/// <summary>
	/// One printable pocket card (or an empty sheet-filler).
	/// </summary>
	public sealed class PrintableCard
	{
		public string Id { get; set; } = string.Empty;

		/// <summary>visitor | prayer | reading | blank.</summary>
		public string Kind { get; set; } = "visitor";

		public string ChurchName { get; set; }
		public string Title { get; set; } = string.Empty;         // "FIRST STEP!" / prayer title
		public string Body { get; set; }                          // "Welcome to CHURCH!" / prayer text
		public string Purpose { get; set; } = string.Empty;       // blue bottom band text
		public string ScanLine { get; set; }                      // small line under the circle photo
		public string Goal { get; set; }
		public string Thanks { get; set; }
		public string AddressText { get; set; }
		public string TimesText { get; set; }
		public string PhoneText { get; set; }
		public string WebsiteText { get; set; }
		public string Url { get; set; } = string.Empty;           // reading link placeholder

		public string Size { get; set; } = "5x7";                 // "3x5" | "5x7" | "custom"
		public double Width { get; set; } = 5.0;
		public double Height { get; set; } = 7.0;
		public bool ShowLogo { get; set; } = true;
		public string Layout { get; set; } = "below";             // "below" | "overlay"
		public string Orientation { get; set; } = "portrait";     // "portrait" | "landscape"
		public string PhotoPath { get; set; } = string.Empty;     // empty -> built-in default
		public string PhotoLibrary { get; set; } = "fellowship-1";
		/// <summary>
		/// Negative focus values mark that no photo focus point has been set.
		/// </summary>
		public double PhotoFocusX { get; set; } = -1;
		public double PhotoFocusY { get; set; } = -1;

		// Point sizes for the three editable text boxes.
		public int TitlePt { get; set; } = 40;
		public int PurposePt { get; set; } = 18;
		public int ContactPt { get; set; } = 14;
		/// <summary>
		/// Keys compare ordinally, so they are case-sensitive.
		/// </summary>
		public Dictionary<string, CardPointSize> PointSizes { get; set; }
			= new Dictionary<string, CardPointSize>(StringComparer.Ordinal);
	}

	/// <summary>
	/// Point sizes for the title, purpose and contact text of one card.
	/// </summary>
	public sealed class CardPointSize
	{
		public int TitlePt { get; set; }
		public int PurposePt { get; set; }
		public int ContactPt { get; set; }
	}

	/// <summary>Columns × rows on a printer sheet plus the drawable per-card box.</summary>
	public readonly struct CardSheetPlan
	{
		public CardSheetPlan(int columns, int rows, double cardWidth, double cardHeight,
			double originX, double originY)
		{
			Columns = columns;
			Rows = rows;
			CardWidth = cardWidth;
			CardHeight = cardHeight;
			OriginX = originX;
			OriginY = originY;
		}

		public int Columns { get; }
		public int Rows { get; }
		public double CardWidth { get; }
		public double CardHeight { get; }
		/// <summary>
		/// Number of cards per sheet; zero when either dimension is zero.
		/// </summary>
		public int Count => Columns * Rows;

		/// <summary>Paper-relative origin of the grid.</summary>
		public double OriginX { get; }
		public double OriginY { get; }
	}

	/// <summary>Printer margins.</summary>
	public readonly struct PrinterMargins
	{
		public PrinterMargins(double left, double top, double right, double bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public double Left { get; }
		public double Top { get; }
		public double Right { get; }
		public double Bottom { get; }
	}

	/// <summary>
	/// Ministry identity for ID plates, printables, presenter footer, and
	/// church directory. Reads the application settings only.
	/// </summary>
	public sealed class MinistryCardIdentity
	{
		public string Name { get; init; } = string.Empty;
		public List<string> Address { get; init; } = new List<string>();
		public string Phone { get; init; } = string.Empty;
		public string Website { get; init; } = string.Empty;
		public string Email { get; init; } = string.Empty;
		public string ServiceTimes { get; init; } = string.Empty;
		public byte[] Logo { get; init; }

		/// <summary>
		/// Reads the ministry name, address, contact details, service times and logo
		/// from the application settings; returns an empty identity when none are available.
		/// </summary>
		public static MinistryCardIdentity Current()
		{
			PrineZo.FormApplicationSettings.SettingsData p = null;
			// Any failure reading the settings falls back to an empty identity instead of throwing
			// to the caller.
			try { p = PrineZo.FormApplicationSettings.Instance.UserSettings; }
			catch (Exception) { p = null; }
			if (p == null)
				return new MinistryCardIdentity();

			byte[] logo = null;
			string logoPath = p.MinistryLogoFilePath ?? string.Empty;
			// A missing or unreadable logo file leaves Logo null; the rest of the identity is
			// still filled in.
			if (logoPath.Length > 0 && File.Exists(logoPath))
			{
				try
				{
					byte[] bytes = File.ReadAllBytes(logoPath);
					// Empty files and files over 1,200,000 bytes are ignored, leaving Logo null.
					if (bytes.Length > 0 && bytes.Length <= 1200000)
						logo = bytes;
				}
				catch (Exception) { logo = null; }
			}

			return new MinistryCardIdentity
			{
				Name = (p.MinistryName ?? string.Empty).Trim(),
				Address = ChurchDirectoryBook.AddressLines(
					p.MinistryAddress,
					p.MinistryCity,
					p.MinistryStateProvince,
					p.MinistryZipCode,
					p.MinistryCountry),
				Phone = (p.MinistryPhone ?? string.Empty).Trim(),
				Website = (p.MinistryWebsite ?? string.Empty).Trim(),
				Email = (p.MinistryEmail ?? string.Empty).Trim(),
				ServiceTimes = p.MinistryServiceTimes ?? string.Empty,
				Logo = logo
			};
		}

		/// <summary>
		/// Returns the trimmed website setting, or empty when settings are missing or cannot be
		/// read.
		/// </summary>
		public static string WebsiteFromSettings()
		{
			try
			{
				return (PrineZo.FormApplicationSettings.Instance.UserSettings?.MinistryWebsite
					?? string.Empty).Trim();
			}
			catch (Exception) { return string.Empty; }
		}
	}
}
