/*
 * Provides borderless black windows for a PC's extra displays and two dialogs: one confirms
 * removal of this PC's display setup, the other edits a blanking schedule. The identify, tap and
 * blank windows override ShowWithoutActivation and OR an extra flag into the base extended window
 * style. The connecting window overrides only ShowWithoutActivation. The schedule dialog keeps
 * hour rows in a private list and rebuilds its list box from it after each change. Both dialogs
 * take a sample flag: in sample mode they are shown through ScreenshotSampleWindow and their
 * confirm buttons do not close them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
	public sealed class FormPcDisplayIdentify : Form
	{
		/// <summary>
		/// Unlike the real identify window, which is borderless and manually placed, the sample
		/// gets a dialog border, a fixed 800x600 client area and screen centring.
		/// </summary>
		public static void ShowSample(Form owner)
		{
			FormPcDisplayIdentify form = new FormPcDisplayIdentify(1, "Display 1");
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.ClientSize = new Size(800, 600);
			form.StartPosition = FormStartPosition.CenterScreen;
			ScreenshotSampleWindow.Show(form, owner);
		}

		/// <summary>
		/// The number label is added before the caption label. WinForms docks the last-added
		/// control first, so the caption claims its 80 pixels at the bottom and the number fills
		/// the rest. The caption text is the localized template with the caption inserted as
		/// argument {0}.
		/// </summary>
		public FormPcDisplayIdentify(int number, string caption)
		{
			LorleVelToolTips.Attach(this);
			Text = Strings.Get("PcDisplays_CardTitle");
			FormBorderStyle = FormBorderStyle.None;
			BackColor = Color.Black;
			StartPosition = FormStartPosition.Manual;
			Label numberLabel = new Label
			{
				Dock = DockStyle.Fill,
				TextAlign = ContentAlignment.MiddleCenter,
				ForeColor = Color.White,
				BackColor = Color.Black,
				Font = new Font("Segoe UI Semibold", 120F),
				Text = number.ToString(System.Globalization.CultureInfo.InvariantCulture)
			};
			Label captionLabel = new Label
			{
				Dock = DockStyle.Bottom,
				Height = 80,
				TextAlign = ContentAlignment.MiddleCenter,
				ForeColor = Color.White,
				BackColor = Color.Black,
				Font = new Font("Segoe UI", 28F),
				Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("PcDisplays_IdentifyCaption"), caption)
			};
			Controls.Add(numberLabel);
			Controls.Add(captionLabel);
		}

		/// <summary>
		/// Returning true means Show displays the window without activating it.
		/// </summary>
		protected override bool ShowWithoutActivation => true;

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// The flag is ORed in, so every extended style bit that the base class set is
				// kept.
				cp.ExStyle |= 0x08000000;
				return cp;
			}
		}
	}

	public sealed class FormPcDisplayTap : Form
	{
		/// <summary>
		/// Raised from Finish after WasTouch has been updated for the same tap.
		/// </summary>
		public event EventHandler Tapped;

		public bool WasTouch { get; private set; }

		public FormPcDisplayTap()
		{
			Text = Strings.Get("PcDisplays_TapHere");
			FormBorderStyle = FormBorderStyle.None;
			BackColor = Color.Black;
			StartPosition = FormStartPosition.Manual;
			Label label = new Label
			{
				Dock = DockStyle.Fill,
				TextAlign = ContentAlignment.MiddleCenter,
				ForeColor = Color.White,
				BackColor = Color.Black,
				Font = new Font("Segoe UI Semibold", 48F),
				Text = Strings.Get("PcDisplays_TapHere")
			};
			// The label is docked to fill the form and covers its client area, so most clicks
			// reach the label. The form's own Click is wired too, in case a click lands outside
			// the label.
			label.Click += delegate { Finish(); };
			Click += delegate { Finish(); };
			Controls.Add(label);
		}

		protected override bool ShowWithoutActivation => true;

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.ExStyle |= 0x08000000;
				return cp;
			}
		}

		private void Finish()
		{
			// WasTouch is set before Tapped is raised, so handlers read the value for this tap and
			// not the previous one.
			WasTouch = PcDisplayHost.LastInputWasTouch();
			Tapped?.Invoke(this, EventArgs.Empty);
		}
	}

	public sealed class FormPcDisplayBlank : Form
	{
		private readonly PcDisplayRole _role;
		private readonly Label _message;

		public FormPcDisplayBlank(PcDisplayRole role)
		{
			_role = role;
			Text = Strings.Get("PcDisplays_CardTitle");
			FormBorderStyle = FormBorderStyle.None;
			BackColor = Color.Black;
			StartPosition = FormStartPosition.Manual;
			_message = new Label
			{
				Dock = DockStyle.Fill,
				TextAlign = ContentAlignment.MiddleCenter,
				ForeColor = Color.White,
				BackColor = Color.Black,
				Font = new Font("Segoe UI Semibold", 36F),
				Text = string.Empty
			};
			// Clicks on either the message label or the form show the closed message. Until then
			// the screen is plain black because the label starts with empty text.
			_message.Click += delegate { ShowClosed(); };
			Click += delegate { ShowClosed(); };
			Controls.Add(_message);
		}

		protected override bool ShowWithoutActivation => true;

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.ExStyle |= 0x08000000;
				return cp;
			}
		}

		/// <summary>
		/// The store is reloaded on every click, so the message reflects the current saved
		/// schedule. The schedule is null when the load has no Config, and that null is passed
		/// straight to ClosedMessage with the current time and the localized template.
		/// </summary>
		private void ShowClosed()
		{
			ThisPcDisplaysLoad load = ThisPcDisplaysStore.Load(ThisPcDisplaysStore.DefaultPath());
			PcDisplaySchedule schedule = load.Config?.DisplaySchedule;
			_message.Text = DisplayScheduleClock.ClosedMessage(schedule, DateTimeOffset.Now, Strings.Get(PcDisplayIssues.Key("Closed — opens at {0}")));
			_ = _role;
			// Each click makes its own timer, and the first tick stops and disposes it, so it
			// fires once. The IsDisposed check skips the label update if the form has already
			// closed. After two clicks 3 seconds apart, the first timer clears the text 1 second
			// after the second click.
			System.Windows.Forms.Timer clear = new System.Windows.Forms.Timer { Interval = 4000 };
			clear.Tick += delegate
			{
				clear.Stop();
				clear.Dispose();
				if (!IsDisposed)
				{
					_message.Text = string.Empty;
				}
			};
			clear.Start();
		}
	}

	/// <summary>
	/// Unlike the other overlays, this window maximizes itself on its current screen instead of
	/// being placed manually.
	/// </summary>
	public sealed class FormPcDisplayConnecting : Form
	{
		public FormPcDisplayConnecting()
		{
			Text = Strings.Get("PcDisplays_CardTitle");
			FormBorderStyle = FormBorderStyle.None;
			BackColor = Color.Black;
			StartPosition = FormStartPosition.CenterScreen;
			WindowState = FormWindowState.Maximized;
			Controls.Add(new Label
			{
				Dock = DockStyle.Fill,
				TextAlign = ContentAlignment.MiddleCenter,
				ForeColor = Color.White,
				BackColor = Color.Black,
				Font = new Font("Segoe UI Semibold", 36F),
				Text = Strings.Get(PcDisplayIssues.Key("Connecting…"))
			});
		}

		protected override bool ShowWithoutActivation => true;
	}

	public sealed partial class FormPcDisplayReset : Form
	{
		/// <summary>
		/// Shows the dialog modally and returns true only when Remove set DialogResult to OK. Close
		/// or the window's close box give another result, so they return false. The using statement
		/// disposes the form after it closes.
		/// </summary>
		public static bool Confirm(Form owner)
		{
			using FormPcDisplayReset form = new FormPcDisplayReset(sample: false);
			return OwnedDialog.ShowDialogInFront(owner, form) == DialogResult.OK;
		}

		public static void ShowSample(Form owner)
		{
			ScreenshotSampleWindow.Show(new FormPcDisplayReset(sample: true), owner);
		}

		public FormPcDisplayReset(bool sample)
		{
			InitializeComponent();
			LorleVelToolTips.Attach(this);
			Text = Strings.Get("PcDisplays_Reset");
			ButtonRemove.Text = Strings.Get("PcDisplays_ResetConfirm");
			ButtonHelp.Text = Strings.Get("PcDisplays_Help");
			ButtonClose.Text = Strings.Get("PcDisplays_Close");
			// The bottom bar starts at y 248, so this label, spanning y 24 to 204, sits fully
			// above it.
			Controls.Add(new Label
			{
				Text = Strings.Get(PcDisplayIssues.Key("This removes this PC's display setup and closes Kiosk and Wall calendar on this PC. Church settings are not changed.")),
				Location = new Point(24, 24),
				Size = new Size(910, 180),
				Font = new Font("Segoe UI", 14F)
			});
			ButtonHelp.Click += delegate
			{
				PrineZo.HelpForms.FormGeneralHelp.Show(
					this,
					Strings.Get("PcDisplays_HelpTitle"),
					Strings.Get("PcDisplays_HelpBody"),
					"One PC, three displays",
					null,
					null);
			};
			ButtonClose.Click += delegate { Close(); };
			ButtonRemove.Click += delegate
			{
				// In sample mode Remove does nothing, so a screenshot window stays open.
				if (!sample)
				{
					DialogResult = DialogResult.OK;
					Close();
				}
			};
		}
	}

	public sealed partial class FormPcDisplaySchedule : Form
	{
		/// <summary>
		/// Starts as an empty schedule and is replaced only when SaveSchedule runs.
		/// </summary>
		public PcDisplaySchedule Result { get; private set; } = new PcDisplaySchedule();

		/// <summary>
		/// Returns null when the dialog is closed without saving. The current schedule's rows are
		/// copied on load and on save, so this dialog never changes the lists in current.
		/// </summary>
		public static PcDisplaySchedule Edit(Form owner, PcDisplaySchedule current)
		{
			using FormPcDisplaySchedule form = new FormPcDisplaySchedule(current, sample: false);
			return OwnedDialog.ShowDialogInFront(owner, form) == DialogResult.OK ? form.Result : null;
		}

		public static void ShowSample(Form owner)
		{
			// The sample blanks only the kiosk, with weekdays 07:00–21:00 and Sunday 07:00–13:00.
			PcDisplaySchedule sample = new PcDisplaySchedule
			{
				Enabled = true,
				BlankRoles = new List<string> { "Kiosk" },
				On = new List<PcDisplayHours>
				{
					new PcDisplayHours { Days = new List<string> { "Mon", "Tue", "Wed", "Thu", "Fri" }, From = "07:00", To = "21:00" },
					new PcDisplayHours { Days = new List<string> { "Sun" }, From = "07:00", To = "13:00" }
				}
			};
			FormPcDisplaySchedule form = new FormPcDisplaySchedule(sample, sample: true);
			ScreenshotSampleWindow.Show(form, owner);
		}

		private readonly RockToggle _blankKiosk;
		private readonly RockToggle _blankCalendar;
		private readonly TextBox _from;
		private readonly TextBox _to;
		private readonly ListBox _hours;
		private readonly RockToggle[] _days;
		/// <summary>
		/// This list is the source of truth: list box item i always shows _rows[i], and RemoveHours
		/// relies on that.
		/// </summary>
		private readonly List<PcDisplayHours> _rows = new List<PcDisplayHours>();
		/// <summary>
		/// This order sets both the day toggle positions and the order of day codes in every added
		/// row.
		/// </summary>
		private static readonly string[] DayCodes = { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };

		public FormPcDisplaySchedule(PcDisplaySchedule current, bool sample)
		{
			InitializeComponent();
			LorleVelToolTips.Attach(this);
			Text = Strings.Get("PcDisplays_ScheduleTitle");
			ButtonSaveSchedule.Text = Strings.Get("PcDisplays_SaveSchedule");
			ButtonHelp.Text = Strings.Get("PcDisplays_Help");
			ButtonClose.Text = Strings.Get("PcDisplays_Close");
			ButtonSaveSchedule.Click += delegate { SaveSchedule(sample); };
			ButtonHelp.Click += delegate
			{
				PrineZo.HelpForms.FormGeneralHelp.Show(
					this,
					Strings.Get("PcDisplays_HelpTitle"),
					Strings.Get("PcDisplays_HelpBody"),
					"One PC, three displays",
					null,
					null);
			};
			ButtonClose.Click += delegate { Close(); };

			// The bottom bar was added first. BringToFront moves this panel to the front, so it is
			// docked last and fills only the space above the bar.
			Panel content = new Panel
			{
				Dock = DockStyle.Fill,
				AutoScroll = true,
				BackColor = RockTheme.Page
			};
			content.Controls.Add(new Label
			{
				Text = Strings.Get("PcDisplays_ScheduleNote"),
				Location = new Point(24, 16),
				Size = new Size(900, 48)
			});
			_blankKiosk = Toggle("PcDisplays_BlankKiosk", 24, 72);
			_blankCalendar = Toggle("PcDisplays_BlankCalendar", 24, 128);
			content.Controls.Add(_blankKiosk);
			content.Controls.Add(_blankCalendar);

			content.Controls.Add(LabelAt("PcDisplays_From", 24, 190));
			_from = new TextBox { Location = new Point(120, 186), Size = new Size(100, 32), Text = "07:00" };
			LorleVelToolTips.Set(_from, "PcDisplaySchedule_From_ToolTip");
			content.Controls.Add(_from);
			content.Controls.Add(LabelAt("PcDisplays_To", 240, 190));
			_to = new TextBox { Location = new Point(300, 186), Size = new Size(100, 32), Text = "21:00" };
			LorleVelToolTips.Set(_to, "PcDisplaySchedule_To_ToolTip");
			content.Controls.Add(_to);

			_days = new RockToggle[DayCodes.Length];
			for (int i = 0; i < DayCodes.Length; i++)
			{
				RockToggle day = new RockToggle
				{
					Text = Strings.Get("PcDisplays_Day" + DayCodes[i]),
					Location = new Point(24 + (i * 130), 236),
					Size = new Size(120, 44),
					Font = new Font("Segoe UI Semibold", 11F)
				};
				LorleVelToolTips.Set(day, "PcDisplaySchedule_Day_ToolTip");
				_days[i] = day;
				content.Controls.Add(day);
			}

			RockPillButton add = new RockPillButton
			{
				Text = Strings.Get("PcDisplays_AddHours"),
				Location = new Point(24, 296),
				Size = new Size(220, 44),
				CenterText = true,
				IsPrimary = true
			};
			LorleVelToolTips.Set(add, "PcDisplaySchedule_Add_ToolTip");
			add.Click += delegate { AddHours(); };
			content.Controls.Add(add);
			RockPillButton remove = new RockPillButton
			{
				Text = Strings.Get("PcDisplays_RemoveHours"),
				Location = new Point(260, 296),
				Size = new Size(260, 44),
				CenterText = true,
				IsLight = true
			};
			LorleVelToolTips.Set(remove, "PcDisplaySchedule_Remove_ToolTip");
			remove.Click += delegate { RemoveHours(); };
			content.Controls.Add(remove);

			_hours = new ListBox { Location = new Point(24, 356), Size = new Size(900, 250) };
			LorleVelToolTips.Set(_hours, "PcDisplaySchedule_Hours_ToolTip");
			content.Controls.Add(_hours);

			Controls.Add(content);
			content.BringToFront();
			// This runs last because it writes to the toggles and the list box, which must already
			// exist.
			LoadCurrent(current);
		}

		/// <summary>
		/// A null schedule leaves the defaults: both toggles off and no rows. Roles are matched
		/// with IsRole, not plain string comparison.
		/// </summary>
		private void LoadCurrent(PcDisplaySchedule current)
		{
			if (current == null)
			{
				return;
			}
			_blankKiosk.Checked = current.BlankRoles.Exists(role => ThisPcDisplaysConfig.IsRole(role, PcDisplayRole.Kiosk));
			_blankCalendar.Checked = current.BlankRoles.Exists(role => ThisPcDisplaysConfig.IsRole(role, PcDisplayRole.Calendar));
			foreach (PcDisplayHours row in current.On)
			{
				_rows.Add(Copy(row));
			}
			RefreshList();
		}

		/// <summary>
		/// Days are collected in Mon-to-Sun order whatever order they were clicked in, and with no
		/// day checked nothing is added. The From and To text is only trimmed, not validated. The
		/// day toggles stay checked after the add. For example, Sun and Mon checked with 07:00 and
		/// 13:00 show as "Mon, Sun  07:00 – 13:00".
		/// </summary>
		private void AddHours()
		{
			List<string> days = new List<string>();
			for (int i = 0; i < DayCodes.Length; i++)
			{
				if (_days[i].Checked)
				{
					days.Add(DayCodes[i]);
				}
			}
			if (days.Count == 0)
			{
				return;
			}
			_rows.Add(new PcDisplayHours { Days = days, From = _from.Text.Trim(), To = _to.Text.Trim() });
			RefreshList();
		}

		private void RemoveHours()
		{
			// SelectedIndex is -1 when nothing is selected, and the range check then skips the
			// removal.
			int index = _hours.SelectedIndex;
			if (index >= 0 && index < _rows.Count)
			{
				_rows.RemoveAt(index);
				RefreshList();
			}
		}

		/// <summary>
		/// The whole list is rebuilt so list box indexes stay aligned with _rows. As a result, any
		/// selection is lost.
		/// </summary>
		private void RefreshList()
		{
			_hours.Items.Clear();
			foreach (PcDisplayHours row in _rows)
			{
				_hours.Items.Add(string.Join(", ", row.Days) + "  " + row.From + " – " + row.To);
			}
		}

		private void SaveSchedule(bool sample)
		{
			List<string> roles = new List<string>();
			if (_blankKiosk.Checked)
			{
				roles.Add("Kiosk");
			}
			if (_blankCalendar.Checked)
			{
				roles.Add("Calendar");
			}
			PcDisplaySchedule schedule = new PcDisplaySchedule();
			// The schedule is enabled only when at least one role is blanked and at least one row
			// exists. With rows but no toggles, the rows are still saved but Enabled is false.
			schedule.Enabled = roles.Count > 0 && _rows.Count > 0;
			schedule.BlankRoles = roles;
			// Copies are stored, so rows already placed in Result do not share lists with rows the
			// dialog keeps.
			schedule.On = _rows.ConvertAll(Copy);
			Result = schedule;
			// In sample mode Result is updated but the dialog stays open.
			if (!sample)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		/// <summary>
		/// Gives the copy its own Days list. From and To are strings and can be shared.
		/// </summary>
		private static PcDisplayHours Copy(PcDisplayHours row)
		{
			return new PcDisplayHours { Days = new List<string>(row.Days), From = row.From, To = row.To };
		}

		/// <summary>
		/// Builds one full-width role toggle with shared styling and tooltip. Only the text key and
		/// position vary between calls.
		/// </summary>
		private static RockToggle Toggle(string key, int left, int top)
		{
			RockToggle toggle = new RockToggle
			{
				Text = Strings.Get(key),
				Location = new Point(left, top),
				Size = new Size(860, 48),
				Font = new Font("Segoe UI Semibold", 14F)
			};
			LorleVelToolTips.Set(toggle, "PcDisplaySchedule_Toggle_ToolTip");
			return toggle;
		}

		private static Label LabelAt(string key, int left, int top)
		{
			return new Label { Text = Strings.Get(key), Location = new Point(left, top), Size = new Size(90, 28) };
		}
	}
}
