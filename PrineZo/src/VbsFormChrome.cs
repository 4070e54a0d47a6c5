using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// The LorleVel chrome shared by the VBS forms: a 1080 x 760 form, a header bar with the brand
/// and section name, a scrolling body panel, and a bottom bar with the Help and Close pills.
/// Each form keeps its own fields, event handling, and behaviour; this only assembles the shared visual container.
/// </summary>
internal static class VbsFormChrome
{
	public const int Width = 1080;

	/// <summary>
	/// Wire the headline, the header bar (RockHeaderBar + brand + section caption),
	/// the scrolling body panel, and the bottom bar with its two pills.
	/// </summary>
	public static void Build(Form form, string titleKey, string pageKey, out Panel body, out RockBottomBar bar, out RockPillButton help, out RockPillButton close)
	{
		form.Text = Strings.Get(titleKey);
		form.ClientSize = new Size(Width, 760);
		form.StartPosition = FormStartPosition.CenterParent;
		form.Font = new Font("Segoe UI", 12f);
		form.BackColor = RockTheme.Page;
		// This minimum is smaller than the 1080 x 760 start size, so the form can shrink until the
		// body panel has to scroll.
		form.MinimumSize = new Size(960, 640);

		RockHeaderBar header = new RockHeaderBar
		{
			Dock = DockStyle.Top,
			Height = 64,
			BackColor = RockTheme.Header,
			ForeColor = RockTheme.HeaderText
		};
		var brand = new Label
		{
			Name = "LabelBrand",
			Text = Strings.Get("Vbs_Brand"),
			Font = new Font("Segoe UI Semibold", 16f),
			ForeColor = RockTheme.HeaderText,
			Location = new Point(20, 16),
			Size = new Size(220, 32)
		};
		// The title runs from x 250 to 1050, right-aligned, so it ends 30 pixels short of the
		// form's right edge.
		var pageTitle = new Label
		{
			Name = "LabelPageTitle",
			Text = Strings.Get(pageKey),
			Font = new Font("Segoe UI Semibold", 16f),
			ForeColor = RockTheme.HeaderText,
			TextAlign = ContentAlignment.MiddleRight,
			Location = new Point(250, 14),
			Size = new Size(800, 36)
		};
		header.Controls.Add(brand);
		header.Controls.Add(pageTitle);

		body = new Panel
		{
			Name = "PanelBody",
			Dock = DockStyle.Fill,
			AutoScroll = true,
			BackColor = RockTheme.Page
		};

		bar = new RockBottomBar
		{
			Name = "RockBottomBar",
			Dock = DockStyle.Bottom,
			Height = 72,
			BackColor = RockTheme.Header
		};
		// The help pill covers x 776 to 896 and the close pill x 908 to 1068. That leaves a
		// 12-pixel gap at the right edge of the 1080-wide form.
		help = Pill("ButtonHelp", Strings.Get("Vbs_ButtonHelp"), 776, 12, 120);
		help.IsDanger = true;
		close = Pill("ButtonClose", Strings.Get("Vbs_ButtonClose"), 908, 12, 160);
		close.IsLight = true;
		bar.Controls.Add(close);
		bar.Controls.Add(help);

		form.Controls.Add(body);
		form.Controls.Add(bar);
		// Controls dock in reverse order of adding, so the header added last claims the top first,
		// then the bar takes the bottom and the body fills what is left. Adding the header first
		// would let the body slide under it.
		form.Controls.Add(header);
	}

	/// <summary>
	/// Enable Alt-key mnemonics and tool tips once the controls exist.
	/// </summary>
	public static void Finish(Form form)
	{
		RockMnemonic.Apply(form);
		LorleVelToolTips.Attach(form);
	}

	public static RockPillButton Pill(string name, string text, int x, int y, int width)
	{
		var button = new RockPillButton
		{
			Name = name,
			Text = text,
			CenterText = true,
			IsLight = true,
			Font = new Font("Segoe UI Semibold", 14f),
			Location = new Point(x, y),
			Size = new Size(width, 48)
		};
		LorleVelToolTips.Set(button, LorleVelToolTips.Key("VbsFormChrome", name), false);
		return button;
	}

	public static Label Caption(string name, string text, int x, int y, int width = 220)
	{
		return new Label
		{
			Name = name,
			Text = text,
			Font = new Font("Segoe UI", 14f),
			Location = new Point(x, y),
			Size = new Size(width, 32)
		};
	}

	public static TextBox Field(string name, int x, int y, int width)
	{
		var box = new TextBox
		{
			Name = name,
			Font = new Font("Segoe UI", 14f),
			Location = new Point(x, y),
			Size = new Size(width, 32)
		};
		LorleVelToolTips.Set(box, LorleVelToolTips.Key("VbsFormChrome", name), false);
		return box;
	}

	public static RockToggle Toggle(string name, string text, int x, int y, int width)
	{
		var toggle = new RockToggle
		{
			Name = name,
			Text = text,
			Font = new Font("Segoe UI Semibold", 14f),
			Location = new Point(x, y),
			Size = new Size(width, 56)
		};
		LorleVelToolTips.Set(toggle, LorleVelToolTips.Key("VbsFormChrome", name), false);
		return toggle;
	}

	public static void Tell(Form owner, string message)
	{
		// Mono's own message box throws on a typed "i", and the exception ends every open VBS
		// dialog and leaves VBS disabled; there the program's own choice box says it instead.
		if (Type.GetType("Mono.Runtime") != null)
		{
			OwnedDialog.ShowChoice(owner, message, Strings.Get("Vbs_Form_Text"), Strings.Get("Common_OK"));
			return;
		}
		OwnedDialog.ShowMessage(owner, message, Strings.Get("Vbs_Form_Text"), MessageBoxButtons.OK, MessageBoxIcon.Information);
	}

	/// <summary>
	/// Convert localized dollar text to integer cents for the VBS amount fields. Blank is zero. Accepts the current
	/// culture and the invariant culture, so a dot-format value such as "12.50" still parses under a comma locale.
	/// </summary>
	public static bool TryCents(string text, out int cents)
	{
		cents = 0;
		string trimmed = (text ?? string.Empty).Trim();
		if (trimmed.Length == 0)
		{
			return true;
		}
		// The current culture is tried first without group separators, then the invariant culture,
		// then the current culture with group separators, so under a dot-decimal locale "1,250"
		// reads as 1250 and not as 1.25.
		if (!decimal.TryParse(trimmed, System.Globalization.NumberStyles.Currency & ~System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.CurrentCulture, out decimal amount)
			&& !decimal.TryParse(trimmed, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out amount)
			&& !decimal.TryParse(trimmed, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.CurrentCulture, out amount))
		{
			return false;
		}
		// Negative amounts are refused even when one of the parses accepted them, for example
		// "($5)" read as a currency value.
		if (amount < 0m)
		{
			return false;
		}
		// Rounds half away from zero, so "12.345" becomes 1235 cents. A value above about 21.4
		// million dollars overflows the int cast.
		cents = (int)Math.Round(amount * 100m, MidpointRounding.AwayFromZero);
		return true;
	}
}
