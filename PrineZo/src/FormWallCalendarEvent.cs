/*
 * Shows one wall-calendar event in a fixed dialog: Apply fills the title, time, place, organizer,
 * description and links, and FillLinks turns the links into clickable ranges that open through the
 * shell. When the form is first shown, OnShown works out an event font size from the user settings
 * and the owner's screen, rescales the content fonts, heights and paddings from it, then repaints
 * with the shared page colors. Fonts made during scaling are kept in _ownedFonts, so a later
 * rescale can hand the replaced ones to DisposeReplaced and disposal of the form releases the
 * rest. ShowSample keeps the latest sample dialog in a static field and reuses it while
 * CapturePassLanguage.Keep accepts it.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
	public class FormWallCalendarEvent : Form
	{
		/// <summary>
		/// Client size at scale one; ApplyScale passes it to PopupPoints and scales it again to
		/// size the window.
		/// </summary>
		private const int DesignWidth = 1040;
		private const int DesignHeight = 780;
		/// <summary>
		/// The sample dialog that ShowSample opened last; its FormClosed handler clears this only
		/// while it is still the stored instance.
		/// </summary>
		private static FormWallCalendarEvent _sample;
		private System.ComponentModel.IContainer components;
		private RockHeaderBar RockHeaderBar;
		private Label LabelBrand;
		private Label LabelPageTitle;
		private Label LabelTitle;
		private Label LabelWhen;
		private Label LabelLocation;
		private Label LabelOrganizer;
		private Panel PanelDescription;
		private TextBox TextBoxDescription;
		private LinkLabel LinkLabelLinks;
		private RockBottomBar RockBottomBar;
		private RockPillButton ButtonClose;
		private RockPillButton ButtonEventHelp;
		/// <summary>
		/// Fonts created by Own during the latest ApplyScale; ReleaseFonts disposes them when the
		/// form is disposed.
		/// </summary>
		private readonly List<Font> _ownedFonts = new List<Font>();

		public FormWallCalendarEvent()
		{
			InitializeComponent();
			LorleVelToolTips.Attach(this);
			RockMnemonic.Apply(this);
			// The designer text gets a single link spanning all of it until Apply rebuilds the
			// links through FillLinks.
			LinkLabelLinks.Links.Clear();
			LinkLabelLinks.Links.Add(
				0,
				LinkLabelLinks.Text.Length,
				"https://example.com/worship");
			Disposed += (_, _) => ReleaseFonts();
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Scaling waits for OnShown so OwnerScreen can use the owner's screen or this form's
			// own handle, with the primary screen as the fallback.
			ApplyScale(ResolvedEventPoints(OwnerScreen()));
			var s = FormApplicationSettings.Instance.UserSettings;
			ApplyTheme(WallCalendarTheme.Resolve(s?.WallCalendarTheme));
		}

		public void ApplyTheme(WallCalendarPalette palette)
		{
			// A null palette leaves every color as it is.
			if (palette == null)
			{
				return;
			}

			// The palette is only checked; the popup keeps the shared page
			// chrome so the text stays legible.
			BackColor = RockTheme.Page;
			ForeColor = RockTheme.Label;
			PaintLabel(LabelTitle);
			PaintLabel(LabelWhen);
			PaintLabel(LabelLocation);
			PaintLabel(LabelOrganizer);
			TextBoxDescription.BackColor = RockTheme.Card;
			TextBoxDescription.ForeColor = RockTheme.Label;
			LinkLabelLinks.BackColor = RockTheme.Page;
			LinkLabelLinks.LinkColor = RockTheme.Icon;
			LinkLabelLinks.ActiveLinkColor = RockTheme.PrimaryPressed;
			LinkLabelLinks.VisitedLinkColor = RockTheme.Icon;
			ButtonClose.BackgroundImage = null;
			// The field is already a RockPillButton, so this matches whenever it is non-null; it
			// puts back the primary styling after the background image is cleared.
			if (ButtonClose is RockPillButton primary)
			{
				primary.IsPrimary = true;
				primary.CenterText = true;
				primary.ForeColor = Color.White;
			}
		}

		private static void PaintLabel(Label label)
		{
			label.BackColor = RockTheme.Page;
			label.ForeColor = RockTheme.Label;
		}

		public void ApplyScale(int eventPoints)
		{
			Screen screen = OwnerScreen();
			// With no screen, an empty rectangle sends zero height and width to PopupPoints.
			Rectangle workingArea = screen?.WorkingArea ?? Rectangle.Empty;
			int points = WallCalendarFonts.PopupPoints(
				eventPoints,
				workingArea.Height,
				workingArea.Width,
				DesignWidth,
				DesignHeight);
			// The current fonts are collected before any is replaced, so DisposeReplaced can
			// compare them with the new set in _ownedFonts.
			List<Font> previous = new List<Font>();
			Track(LabelTitle, previous);
			Track(LabelWhen, previous);
			Track(LabelLocation, previous);
			Track(LabelOrganizer, previous);
			Track(TextBoxDescription, previous);
			Track(LinkLabelLinks, previous);
			Track(ButtonClose, previous);
			Track(ButtonEventHelp, previous);
			// Clearing drops only the list's references; the old fonts are still held in previous.
			_ownedFonts.Clear();
			LabelTitle.Font = Own(
				"Segoe UI",
				WallCalendarFonts.Scale(32, points),
				FontStyle.Bold);
			LabelTitle.Height = WallCalendarFonts.ScalePixels(88, points);
			LabelTitle.Padding = ScalePadding(24, 16, 24, 0, points);
			LabelTitle.AutoSize = false;
			LabelTitle.AutoEllipsis = true;
			LabelWhen.Font = Own(
				"Segoe UI",
				WallCalendarFonts.Scale(24, points),
				FontStyle.Regular);
			LabelWhen.Height = WallCalendarFonts.ScalePixels(120, points);
			LabelWhen.Padding = ScalePadding(24, 8, 24, 0, points);
			LabelWhen.AutoSize = false;
			LabelWhen.AutoEllipsis = false;
			LabelLocation.Font = Own(
				"Segoe UI",
				WallCalendarFonts.Scale(22, points),
				FontStyle.Regular);
			LabelLocation.Height = WallCalendarFonts.ScalePixels(48, points);
			LabelLocation.Padding = ScalePadding(24, 4, 24, 0, points);
			LabelLocation.AutoSize = false;
			LabelLocation.AutoEllipsis = true;
			LabelOrganizer.Font = Own(
				"Segoe UI",
				WallCalendarFonts.Scale(20, points),
				FontStyle.Regular);
			LabelOrganizer.Height = WallCalendarFonts.ScalePixels(112, points);
			LabelOrganizer.Padding = ScalePadding(24, 4, 24, 8, points);
			LabelOrganizer.AutoSize = false;
			LabelOrganizer.AutoEllipsis = false;
			TextBoxDescription.Font = Own(
				"Segoe UI",
				WallCalendarFonts.Scale(22, points),
				FontStyle.Regular);
			LinkLabelLinks.Font = Own(
				"Segoe UI",
				WallCalendarFonts.Scale(20, points),
				FontStyle.Regular);
			LinkLabelLinks.Height = WallCalendarFonts.ScalePixels(96, points);
			LinkLabelLinks.Padding = ScalePadding(24, 8, 24, 8, points);
			LinkLabelLinks.AutoSize = false;
			// Both buttons keep a fixed 15 pt font and a fixed size whatever the scale.
			ButtonClose.Font = Own("Segoe UI", 15f, FontStyle.Bold);
			ButtonClose.Size = new Size(160, 48);
			ButtonEventHelp.Font = Own("Segoe UI", 15f, FontStyle.Bold);
			ButtonEventHelp.Size = new Size(120, 48);
			RockBottomBar.Height = WallCalendarFonts.ScalePixels(72, points);
			// Centers the buttons vertically in the bar: a 72 px bar and a 48 px button give (72 -
			// 48) / 2 = 12, the designer's top; a 60 px bar gives 6, which is raised to 8.
			int buttonTop = Math.Max(8, (RockBottomBar.Height - ButtonClose.Height) / 2);
			ButtonClose.Top = buttonTop;
			ButtonEventHelp.Top = buttonTop;
			WallCalendarFonts.DisposeReplaced(previous, _ownedFonts);
			// The scaled design size is only a request; FitToScreen may shrink it afterwards.
			ClientSize = new Size(
				WallCalendarFonts.ScalePixels(DesignWidth, points),
				WallCalendarFonts.ScalePixels(DesignHeight, points));
			FitToScreen(screen);
			// Right-aligns Close 16 px from the edge, with Help 12 px to its left: a width of 1040
			// gives 1040 - 160 - 16 = 864 and 864 - 120 - 12 = 732, the designer positions;
			// neither goes below 16.
			ButtonClose.Left = Math.Max(
				16,
				ClientSize.Width - ButtonClose.Width - 16);
			ButtonEventHelp.Left = Math.Max(
				16,
				ButtonClose.Left - ButtonEventHelp.Width - 12);
			LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
			LabelPageTitle.Left = 250;
			// The header title runs from 250 px to 20 px short of the right edge: 1040 - 270 =
			// 770, never under 160.
			LabelPageTitle.Width = Math.Max(160, ClientSize.Width - 270);
		}

		/// <summary>
		/// Controls with no font add nothing, so that font is not passed on as a replaced one.
		/// </summary>
		private static void Track(Control control, List<Font> previous)
		{
			if (control.Font != null)
			{
				previous.Add(control.Font);
			}
		}

		/// <summary>
		/// Without settings, Resolve gets a null name, size 0 and no bold or italic; without a
		/// screen, a height of 1080. Only EventPoints is used from the result.
		/// </summary>
		private static int ResolvedEventPoints(Screen screen)
		{
			var settings = FormApplicationSettings.Instance.UserSettings;
			Screen points = screen ?? Screen.PrimaryScreen;
			return WallCalendarFonts.Resolve(
				settings?.WallCalendarFontName,
				settings?.WallCalendarFontSize ?? 0,
				settings?.WallCalendarFontBold ?? false,
				settings?.WallCalendarFontItalic ?? false,
				points?.Bounds.Height ?? 1080,
				WallCalendarFonts.DpiForScreen(points)).EventPoints;
		}

		private Screen OwnerScreen()
		{
			// A live owner decides the screen; without one, this form's screen is used once its
			// handle exists, otherwise the primary screen.
			if (Owner != null && !Owner.IsDisposed)
			{
				return Screen.FromControl(Owner);
			}

			return IsHandleCreated ? Screen.FromControl(this) : Screen.PrimaryScreen;
		}

		private void FitToScreen(Screen screen)
		{
			if (screen == null)
			{
				screen = Screen.PrimaryScreen;
			}
			if (screen == null)
			{
				return;
			}
			Rectangle bounds = screen.WorkingArea;
			// Only shrinks: the outer size is capped at the work area less 80 px, but the cap
			// never goes below 640 by 480. A 1366 by 728 work area caps at 1286 by 648.
			int width = Math.Min(Width, Math.Max(640, bounds.Width - 80));
			int height = Math.Min(Height, Math.Max(480, bounds.Height - 80));
			if (Width != width || Height != height)
			{
				Size = new Size(width, height);
			}
			// Centers on a live owner, otherwise on the screen, even when the size did not change.
			if (Owner != null && !Owner.IsDisposed)
			{
				CenterToParent();
			}
			else
			{
				CenterToScreen();
			}
		}

		private Font Own(string family, float points, FontStyle style)
		{
			// Every font made here is recorded so ApplyScale and ReleaseFonts can dispose it
			// later.
			Font font = WallCalendarFonts.Create(family, points, style);
			_ownedFonts.Add(font);
			return font;
		}

		private static Padding ScalePadding(
			int left,
			int top,
			int right,
			int bottom,
			int points)
		{
			return new Padding(
				WallCalendarFonts.ScalePixels(left, points),
				WallCalendarFonts.ScalePixels(top, points),
				WallCalendarFonts.ScalePixels(right, points),
				WallCalendarFonts.ScalePixels(bottom, points));
		}

		private void ReleaseFonts()
		{
			foreach (Font font in _ownedFonts)
			{
				font.Dispose();
			}
			_ownedFonts.Clear();
		}

		public void Apply(string title, string when, string location,
			string organizer, string description,
			IReadOnlyList<WallCalendarLink> links)
		{
			// Blank title, location and description get placeholder text; null time and organizer
			// become empty strings.
			LabelTitle.Text = string.IsNullOrWhiteSpace(title)
				? "Event"
				: title.Trim();
			LabelWhen.Text = when ?? "";
			LabelLocation.Text = string.IsNullOrWhiteSpace(location)
				? "No location listed."
				: location.Trim();
			LabelOrganizer.Text = organizer ?? "";
			// Only an empty organizer hides the label; whitespace-only text keeps it visible.
			LabelOrganizer.Visible = LabelOrganizer.Text.Length > 0;
			TextBoxDescription.Text = string.IsNullOrWhiteSpace(description)
				? "No description."
				: description.Trim();
			FillLinks(links);
		}

		/// <summary>
		/// Shows a built-in sample event, or brings the open sample to the
		/// front when one is still kept.
		/// </summary>
		public static void ShowSample(Form owner)
		{
			// An existing sample that Keep accepts is raised and focused instead of opening
			// another.
			if (_sample != null && CapturePassLanguage.Keep(_sample))
			{
				_sample.TopMost = true;
				_sample.BringToFront();
				_sample.Activate();
				return;
			}

			FormWallCalendarEvent dialog = new FormWallCalendarEvent();
			_sample = dialog;
			CapturePassLanguage.Note(dialog);
			// The reference check stops an older dialog from clearing a newer sample when it
			// closes.
			dialog.FormClosed += (_, _) =>
			{
				if (ReferenceEquals(_sample, dialog))
				{
					_sample = null;
				}
			};
			dialog.Apply(
				"Sunday worship",
				"Sunday, October 4, 2026"
					+ Environment.NewLine + "10:30 AM – 11:30 AM",
				"Sanctuary",
				"Organizer: Worship team"
					+ Environment.NewLine + "Calendar: Church calendar",
				"Meet in the sanctuary. The order"
					+ " of worship is linked below.",
				new[]
				{
					new WallCalendarLink
					{
						Text = "Order of worship",
						Url = "https://example.com/worship",
					},
				});
			// Centers on the owner when one is given, otherwise on the screen.
			dialog.StartPosition = owner != null
				? FormStartPosition.CenterParent
				: FormStartPosition.CenterScreen;
			OwnedDialog.ShowOwnedInFront(owner, dialog);
		}

		/// <summary>
		/// Calls the given activity hook whenever the mouse moves over the
		/// form or one of its direct child controls.
		/// </summary>
		public void BindActivity(Action onActivity)
		{
			// Only the form and its direct children are hooked, so controls nested in the header
			// bar, the bottom bar and the description panel do not report movement. Each call adds
			// another set of handlers.
			MouseMove += (_, _) => onActivity();
			foreach (Control control in Controls)
			{
				control.MouseMove += (_, _) => onActivity();
			}
		}

		private void FillLinks(IReadOnlyList<WallCalendarLink> links)
		{
			// Links without an http URL are skipped, and a blank label falls back to the URL. Each
			// range starts after the newline added before it: labels "A" and "Bc" give ranges (0,
			// 1) and (3, 2) with a two-character newline. If every link is skipped, the label is
			// emptied and hidden.
			LinkLabelLinks.Links.Clear();
			if (links == null || links.Count == 0)
			{
				LinkLabelLinks.Text = "";
				LinkLabelLinks.Visible = false;
				return;
			}
			StringBuilder text = new StringBuilder();
			List<(int Start, int Length, string Url)> ranges =
				new List<(int, int, string)>();
			foreach (WallCalendarLink link in links)
			{
				if (!WallCalendarEventDetails.IsHttp(link.Url))
				{
					continue;
				}
				if (text.Length > 0)
				{
					text.AppendLine();
				}
				string label = string.IsNullOrWhiteSpace(link.Text)
					? link.Url
					: link.Text.Trim();
				int start = text.Length;
				text.Append(label);
				ranges.Add((start, label.Length, link.Url));
			}
			LinkLabelLinks.Text = text.ToString();
			LinkLabelLinks.Links.Clear();
			foreach ((int start, int length, string url) in ranges)
			{
				LinkLabelLinks.Links.Add(start, length, url);
			}
			LinkLabelLinks.Visible = ranges.Count > 0;
		}

		private void LinkLabelLinks_LinkClicked(object sender,
			LinkLabelLinkClickedEventArgs e)
		{
			// The URL is checked again at click time; LinkData that is not a string is ignored.
			string url = e.Link?.LinkData as string;
			if (url == null || !WallCalendarEventDetails.IsHttp(url))
			{
				return;
			}
			try
			{
				Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
			}
			catch (Exception ex)
			{
				// A failed launch is logged and the dialog stays open.
				SimpleFileLogger.LogError(
					"Wall calendar could not open a link",
					ex);
			}
		}

		private void ButtonClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void ButtonEventHelp_Click(object sender, EventArgs e)
		{
			// Opens the help window with this form as its owner.
			PrineZo.HelpForms.FormGeneralHelp.Show(
				this,
				"Event details",
				"This window shows the title, time, place, and description for the event you opened on the wall calendar.",
				"Monthly calendar");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			RockHeaderBar = new RockHeaderBar();
			LabelBrand = new Label();
			LabelPageTitle = new Label();
			LabelTitle = new Label();
			LabelWhen = new Label();
			LabelLocation = new Label();
			LabelOrganizer = new Label();
			PanelDescription = new Panel();
			TextBoxDescription = new TextBox();
			LinkLabelLinks = new LinkLabel();
			RockBottomBar = new RockBottomBar();
			ButtonEventHelp = new RockPillButton();
			ButtonClose = new RockPillButton();
			RockHeaderBar.SuspendLayout();
			SuspendLayout();
			//
			// RockHeaderBar
			//
			RockHeaderBar.BackColor = RockTheme.Header;
			RockHeaderBar.Controls.Add(LabelBrand);
			RockHeaderBar.Controls.Add(LabelPageTitle);
			RockHeaderBar.Dock = DockStyle.Top;
			RockHeaderBar.Name = "RockHeaderBar";
			RockHeaderBar.Size = new Size(DesignWidth, 64);
			//
			// LabelBrand
			//
			LabelBrand.BackColor = RockTheme.Header;
			LabelBrand.Font = new Font("Segoe UI Semibold", 16f, FontStyle.Regular, GraphicsUnit.Point, 0);
			LabelBrand.ForeColor = RockTheme.HeaderText;
			LabelBrand.Location = new Point(20, 16);
			LabelBrand.Name = "LabelBrand";
			LabelBrand.Size = new Size(220, 32);
			LabelBrand.Text = Strings.WallCalendarEvent_LabelBrand_Text;
			LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
			//
			// LabelPageTitle
			//
			LabelPageTitle.BackColor = RockTheme.Header;
			LabelPageTitle.Font = new Font("Segoe UI Semibold", 18f, FontStyle.Regular, GraphicsUnit.Point, 0);
			LabelPageTitle.ForeColor = RockTheme.HeaderText;
			LabelPageTitle.Location = new Point(250, 14);
			LabelPageTitle.Name = "LabelPageTitle";
			LabelPageTitle.Size = new Size(770, 36);
			LabelPageTitle.Text = Strings.WallCalendarEvent_LabelPageTitle_Text;
			LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
			//
			// LabelTitle
			//
			LabelTitle.Dock = DockStyle.Top;
			LabelTitle.Font = new Font("Segoe UI Semibold", 18f, FontStyle.Regular, GraphicsUnit.Point, 0);
			LabelTitle.ForeColor = RockTheme.Label;
			LabelTitle.Name = "LabelTitle";
			LabelTitle.Padding = new Padding(24, 16, 24, 0);
			LabelTitle.Size = new Size(DesignWidth, 56);
			LabelTitle.Text = Strings.WallCalendarEvent_LabelTitle_Text;
			//
			// LabelWhen
			//
			LabelWhen.Dock = DockStyle.Top;
			LabelWhen.Font = new Font("Segoe UI", 16f, FontStyle.Regular, GraphicsUnit.Point, 0);
			LabelWhen.ForeColor = RockTheme.Label;
			LabelWhen.Name = "LabelWhen";
			LabelWhen.Padding = new Padding(24, 8, 24, 0);
			LabelWhen.Size = new Size(DesignWidth, 72);
			LabelWhen.Text = Strings.WallCalendarEvent_LabelWhen_Text;
			//
			// LabelLocation
			//
			LabelLocation.Dock = DockStyle.Top;
			LabelLocation.Font = new Font("Segoe UI", 16f, FontStyle.Regular, GraphicsUnit.Point, 0);
			LabelLocation.ForeColor = RockTheme.Label;
			LabelLocation.Name = "LabelLocation";
			LabelLocation.Padding = new Padding(24, 4, 24, 0);
			LabelLocation.Size = new Size(DesignWidth, 48);
			LabelLocation.Text = Strings.WallCalendarEvent_LabelLocation_Text;
			//
			// LabelOrganizer
			//
			LabelOrganizer.Dock = DockStyle.Top;
			LabelOrganizer.Font = new Font("Segoe UI", 16f, FontStyle.Regular, GraphicsUnit.Point, 0);
			LabelOrganizer.ForeColor = RockTheme.Label;
			LabelOrganizer.Name = "LabelOrganizer";
			LabelOrganizer.Padding = new Padding(24, 4, 24, 8);
			LabelOrganizer.Size = new Size(DesignWidth, 72);
			LabelOrganizer.Text = Strings.WallCalendarEvent_LabelOrganizer_Text;
			//
			// PanelDescription
			//
			PanelDescription.BackColor = RockTheme.Card;
			PanelDescription.Controls.Add(TextBoxDescription);
			PanelDescription.Dock = DockStyle.Fill;
			PanelDescription.Name = "PanelDescription";
			PanelDescription.Padding = new Padding(24, 8, 24, 8);
			//
			// TextBoxDescription
			//
			TextBoxDescription.BackColor = RockTheme.Card;
			TextBoxDescription.BorderStyle = BorderStyle.None;
			TextBoxDescription.Dock = DockStyle.Fill;
			TextBoxDescription.Font = new Font("Segoe UI", 16f, FontStyle.Regular, GraphicsUnit.Point, 0);
			TextBoxDescription.ForeColor = RockTheme.Label;
			TextBoxDescription.Multiline = true;
			TextBoxDescription.Name = "TextBoxDescription";
			TextBoxDescription.ReadOnly = true;
			TextBoxDescription.ScrollBars = ScrollBars.Vertical;
			TextBoxDescription.TabStop = false;
			TextBoxDescription.Text = Strings.WallCalendarEvent_TextBoxDescription_Text;
			//
			// LinkLabelLinks
			//
			LinkLabelLinks.Dock = DockStyle.Bottom;
			LinkLabelLinks.Font = new Font("Segoe UI", 16f, FontStyle.Regular, GraphicsUnit.Point, 0);
			LinkLabelLinks.Name = "LinkLabelLinks";
			LinkLabelLinks.Padding = new Padding(24, 8, 24, 8);
			LinkLabelLinks.Size = new Size(DesignWidth, 72);
			LinkLabelLinks.TabStop = true;
			LinkLabelLinks.Text = Strings.WallCalendarEvent_LinkLabelLinks_Text;
			LinkLabelLinks.LinkClicked += LinkLabelLinks_LinkClicked;
			//
			// RockBottomBar
			//
			RockBottomBar.BackColor = RockTheme.Header;
			RockBottomBar.Controls.Add(ButtonClose);
			RockBottomBar.Controls.Add(ButtonEventHelp);
			RockBottomBar.Dock = DockStyle.Bottom;
			RockBottomBar.ForeColor = RockTheme.HeaderText;
			RockBottomBar.Name = "RockBottomBar";
			RockBottomBar.Size = new Size(DesignWidth, 72);
			//
			// ButtonClose
			//
			ButtonClose.CenterText = true;
			ButtonClose.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonClose.ForeColor = Color.White;
			ButtonClose.IsPrimary = true;
			ButtonClose.Location = new Point(864, 12);
			ButtonClose.Name = "ButtonClose";
			ButtonClose.Size = new Size(160, 48);
			ButtonClose.Text = Strings.WallCalendarEvent_ButtonClose_Text;
			ButtonClose.Click += ButtonClose_Click;
			//
			// ButtonEventHelp
			//
			ButtonEventHelp.CenterText = true;
			ButtonEventHelp.Font = new Font("Segoe UI Semibold", 15f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ButtonEventHelp.ForeColor = RockTheme.Danger;
			ButtonEventHelp.IsDanger = true;
			ButtonEventHelp.Location = new Point(732, 12);
			ButtonEventHelp.Name = "ButtonEventHelp";
			ButtonEventHelp.Size = new Size(120, 48);
			ButtonEventHelp.Text = Strings.WallCalendarEvent_ButtonEventHelp_Text;
			ButtonEventHelp.Click += ButtonEventHelp_Click;
			//
			// FormWallCalendarEvent
			//
			AutoScaleDimensions = new SizeF(96f, 96f);
			AutoScaleMode = AutoScaleMode.Dpi;
			BackColor = RockTheme.Page;
			CancelButton = ButtonClose;
			ClientSize = new Size(DesignWidth, DesignHeight);
			Controls.Add(PanelDescription);
			Controls.Add(LinkLabelLinks);
			Controls.Add(RockBottomBar);
			Controls.Add(LabelOrganizer);
			Controls.Add(LabelLocation);
			Controls.Add(LabelWhen);
			Controls.Add(LabelTitle);
			Controls.Add(RockHeaderBar);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ShowIcon = false;
			KeyPreview = true;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "FormWallCalendarEvent";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = Strings.WallCalendarEvent_Form_Text;
			ActiveControl = ButtonClose;
			RockHeaderBar.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
