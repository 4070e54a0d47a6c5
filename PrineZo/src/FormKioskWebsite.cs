/*
 * Shows one web address full-screen in a borderless dialog, with a header that shows the current
 * address and a bottom bar holding a close button. Loading starts only once the form is shown. The
 * address is checked against KioskWebsitePolicy, the WebView2 is initialised and its browser
 * features are switched off. Handlers then cancel downloads and external schemes, open popups in
 * the same view and cancel navigations the policy rejects. A rejected address or a failed start
 * hides the browser and shows a failure message instead.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// WebView2-backed sandbox for opening the church website.
/// No host object is ever offered to that site.
/// </summary>
public sealed class FormKioskWebsite : Form
{
	private readonly string _address;
	private readonly WebView2 _page;
	private readonly Label _failed;
	private readonly Label _addressLabel;

	public static void ShowPage(Form owner, string address)
	{
		using FormKioskWebsite form = new(address);
		// Cover the whole monitor and the task bar.
		if (owner is not null && !owner.IsDisposed)
		{
			Screen screen = Screen.FromControl(owner);
			form.Bounds = screen.Bounds;
		}
		OwnedDialog.ShowDialogInFront(owner, form);
	}

	public FormKioskWebsite(string address)
	{
		// A null address becomes empty so that the Equals call in LoadPageAsync cannot throw.
		_address = address ?? string.Empty;
		Text = Strings.Get("KioskWebsite_Title");
		FormBorderStyle = FormBorderStyle.None;
		StartPosition = FormStartPosition.Manual;
		ShowInTaskbar = false;
		BackColor = RockTheme.Page;
		Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);

		RockHeaderBar header = new()
		{
			Dock = DockStyle.Top,
			Height = 64
		};
		_addressLabel = new Label
		{
			Dock = DockStyle.Fill,
			Text = Strings.Get("KioskWebsite_Title"),
			ForeColor = RockTheme.HeaderText,
			BackColor = RockTheme.Header,
			Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Pixel),
			TextAlign = ContentAlignment.MiddleLeft,
			Padding = new Padding(20, 0, 12, 0)
		};
		header.Controls.Add(_addressLabel);

		RockBottomBar bar = new()
		{
			Dock = DockStyle.Bottom,
			Height = 72
		};
		RockPillButton close = new()
		{
			Text = Strings.Get("KioskWebsite_Close"),
			CenterText = true,
			IsLight = true,
			ForeColor = RockTheme.Header,
			Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Pixel),
			Size = new Size(220, 48),
			Anchor = AnchorStyles.Top | AnchorStyles.Right
		};
		LorleVelToolTips.Set(close, "KioskWebsite_Close_ToolTip", false);
		close.Click += (_, _) => Close();
		bar.Controls.Add(close);
		// Keeps the button 16 pixels from the right edge but never left of 12; a 1920-wide bar
		// puts it at x 1684 (1920 - 220 - 16).
		bar.Resize += (_, _) =>
		{
			close.Location = new Point(
				Math.Max(12, bar.ClientSize.Width - close.Width - 16),
				12);
		};

		_failed = new Label
		{
			Dock = DockStyle.Fill,
			Text = Strings.Get("KioskWebsite_Failed"),
			TextAlign = ContentAlignment.MiddleCenter,
			ForeColor = RockTheme.Label,
			Visible = false
		};
		_page = new WebView2
		{
			Dock = DockStyle.Fill
		};
		WebView2Release.Watch(_page);
		Panel content = new()
		{
			Dock = DockStyle.Fill,
			BackColor = Color.White
		};
		content.Controls.Add(_page);
		content.Controls.Add(_failed);
		// The fill panel is added before the bar and header so those docked edges take their space
		// first and the panel fills the rest.
		Controls.Add(content);
		Controls.Add(bar);
		Controls.Add(header);
		// Waiting until Shown means the form has its handle and final bounds before WebView2
		// starts; exceptions are caught inside, so the returned task is not awaited.
		Shown += (_, _) => LoadPageAsync();

		RockMnemonic.Apply(this);
		LorleVelToolTips.Attach(this);
	}

	private async Task LoadPageAsync()
	{
		// about:blank is refused even when the policy would allow it.
		if (!KioskWebsitePolicy.AllowsAddress(_address)
			|| _address.Equals("about:blank", StringComparison.OrdinalIgnoreCase))
		{
			ShowFailure();
			return;
		}
		try
		{
			// ConfigureAwait(true) resumes on the UI thread, which the control and settings calls
			// below need.
			await GraphicsWebView.Ensure(_page, "Kiosk website", _page.Name)
				.ConfigureAwait(true);
			CoreWebView2 core = _page.CoreWebView2;
			CoreWebView2Settings settings = core.Settings;
			settings.AreBrowserAcceleratorKeysEnabled = false;
			settings.AreDefaultContextMenusEnabled = false;
			settings.AreDevToolsEnabled = false;
			settings.IsStatusBarEnabled = false;
			settings.AreHostObjectsAllowed = false;

			// Handlers are attached before Navigate, so the first navigation also passes through
			// OnNavigationStarting.
			core.NewWindowRequested += OnNewWindow;
			core.NavigationStarting += OnNavigationStarting;
			core.NavigationCompleted += (_, e) =>
			{
				// After a failed navigation the header keeps the previous address.
				if (IsDisposed || !e.IsSuccess)
					return;
				_addressLabel.Text = core.Source ?? Strings.Get("KioskWebsite_Title");
			};
			core.DownloadStarting += (_, e) => e.Cancel = true;
			core.LaunchingExternalUriScheme += (_, e) => e.Cancel = true;
			core.Navigate(_address);
		}
		catch (Exception exception)
		{
			SimpleFileLogger.LogError("The kiosk could not open the church website.", exception);
			ShowFailure();
		}
	}

	private void OnNewWindow(object? sender, CoreWebView2NewWindowRequestedEventArgs e)
	{
		// Marking the request handled without a new window suppresses the popup; allowed targets
		// load in this view instead.
		e.Handled = true;
		if (KioskWebsitePolicy.AllowsAddress(e.Uri))
			_page.CoreWebView2.Navigate(e.Uri);
	}

	private void OnNavigationStarting(object? sender, CoreWebView2NavigationStartingEventArgs e)
	{
		if (!KioskWebsitePolicy.AllowsAddress(e.Uri))
			e.Cancel = true;
	}

	private void ShowFailure()
	{
		// Failure can arrive after an await, when the form may already be closed.
		if (IsDisposed)
			return;
		_page.Visible = false;
		_failed.Visible = true;
		_failed.BringToFront();
	}
}
