using RockT = PrineZo.UI.RockTheme;
using System.Globalization;

namespace PrineZo.UI;

/// <summary>
/// Lets a volunteer choose from a list by voice. The choices are read aloud a page
/// at a time, and the volunteer says a number, more of the name, "next page",
/// "previous page" or "cancel". The same dialog can also be worked by tapping.
/// </summary>
public static class VoiceSelect
{
	/// <summary>Choices read out at once.</summary>
	public const int PageSize = 8;

	/// <summary>
	/// Reads a list's lines and lets the volunteer choose one by voice. A failure is
	/// logged and never stops the volunteer choosing by hand.
	/// </summary>
	/// <returns>Whether a choice was made.</returns>
	public static bool OfferList(Form? owner, string title, ListControl? list)
	{
		try
		{
			// A disposed list cannot take a selection, so nothing is offered and no dialog opens.
			if (list == null || list.IsDisposed) return false;

			var items = new List<string>();
			// Only ListBox and ComboBox lines are gathered. Any other ListControl leaves the list
			// empty and returns false below. GetItemText gives the text the control displays, so a
			// spoken match is weighed against what the volunteer sees.
			if (list is ListBox box)
				foreach (var item in box.Items) items.Add(box.GetItemText(item));
			else if (list is ComboBox combo)
				foreach (var item in combo.Items) items.Add(combo.GetItemText(item));

			// One line is no choice at all.
			if (items.Count < 2) return false;

			var chosen = Pick(owner, title, items);
			if (chosen < 0) return false;

			// The index fits the control because items were gathered in the control's own order.
			list.SelectedIndex = chosen;
			return true;
		}
		catch (Exception reason)
		{
			SimpleFileLogger.LogWarning("A spoken choice could not be made.", reason);
			return false;
		}
	}

	/// <summary>
	/// Reads the choices aloud and waits for the one the volunteer says.
	/// </summary>
	/// <returns>The chosen index, -1 if there was no choice.</returns>
	public static int Pick(Form? owner, string title, IReadOnlyList<string> choices)
	{
		// An empty list gives -1. A single choice is taken without opening the dialog.
		if (choices == null || choices.Count == 0) return -1;
		if (choices.Count == 1) return 0;
		using var dialog = new SelectDialog(title, choices);
		// Chosen stays -1 unless Choose ran, so closing by Cancel, Escape or the close box returns
		// -1.
		OwnedDialog.Show(owner, dialog);
		return dialog.Chosen;
	}

	/// <summary>
	/// What a spoken answer asks for.
	/// </summary>
	internal enum Answer
	{
		/// <summary>Nothing usable was said.</summary>
		None,
		/// <summary>A number, or words that spell one.</summary>
		Number,
		/// <summary>Part of a choice's own words.</summary>
		Words,
		NextPage,
		PreviousPage,
		Cancel,
	}

	/// <summary>
	/// Reads a reply: cancel and page words come first, then a number - written or
	/// spelled - and otherwise the words as said, for <see cref="Narrow"/> to weigh
	/// against what is showing.
	/// </summary>
	internal static Answer Read(string heard, out int number, out string words)
	{
		number = 0;
		words = string.Empty;

		// Every word list below is normalized the same way, so the comparisons that follow can be
		// exact ordinal matches.
		var said = VoiceCommands.Normalize(heard);
		if (said.Length == 0) return Answer.None;

		// Cancel is tested before page words and numbers, so "cancel" or "stop" is never taken as
		// part of a name.
		if (VoiceCommands.Match(said) == VoiceCommand.Cancel || IsOneOf(said, "VoiceCmd_Words_Stop", "stop, stop listening, done"))
			return Answer.Cancel;
		if (IsOneOf(said, "VoiceCmd_Words_NextPage", "next page, more, page down")) return Answer.NextPage;
		if (IsOneOf(said, "VoiceCmd_Words_PreviousPage", "previous page, back page, page up")) return Answer.PreviousPage;

		// "number 2" or "choose the second one" means what "2" means.
		var rest = StripLeading(said);

		// A number said as words counts the same as one said as digits.
		var spelled = VoiceCommands.Normalize(VoiceFields.WordsToDigits(rest)).Replace(" ", string.Empty);
		// At most three digits keeps int.Parse in range. Longer digit runs fall through and are
		// treated as words. For example, "number twelve" strips to "twelve" and becomes "12".
		if (spelled.Length > 0 && spelled.Length <= 3 && spelled.All(char.IsDigit))
		{
			number = int.Parse(spelled, CultureInfo.InvariantCulture);

			// 0 picks nothing at all.
			return number > 0 ? Answer.Number : Answer.None;
		}

		// The select words are already stripped, so "choose grace" narrows on "grace" alone.
		words = rest;
		return words.Length > 0 ? Answer.Words : Answer.None;
	}

	/// <summary>
	/// The shown choices that have a word beginning with each word of the reply.
	/// </summary>
	internal static List<int> Narrow(IReadOnlyList<string> items, IReadOnlyList<int> showing, string words)
	{
		// Each spoken part must begin some word of the item, in any order. "sm jo" matches "John
		// Smith".
		var parts = words.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var matched = new List<int>();
		foreach (var index in showing)
		{
			var itemWords = VoiceCommands.Normalize(items[index]).Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (parts.All(part => itemWords.Any(word => word.StartsWith(part, StringComparison.Ordinal))))
				matched.Add(index);
		}
		return matched;
	}

	/// <summary>Takes "select" words off the front of what was said.</summary>
	private static string StripLeading(string said)
	{
		var lead = Words("VoiceCmd_Words_Select", "select, choose, pick, number, the one in, the one from, the one, option");
		var cut = true;
		while (cut)
		{
			cut = false;
			// Longest first, so "the one in" is cut before "the one" can leave "in" behind. The
			// loop repeats until nothing more is cut, so "select number 3" ends as "3".
			foreach (var word in lead.OrderByDescending(w => w.Length))
			{
				// A reply made only of select words leaves nothing, and Read takes that as None.
				if (said == word) return string.Empty;
				if (said.StartsWith(word + " ", StringComparison.Ordinal))
				{
					said = said[(word.Length + 1)..].Trim();
					cut = true;
				}
			}
		}
		return said;
	}

	private static bool IsOneOf(string said, string key, string english) => Words(key, english).Contains(said);

	private static List<string> Words(string key, string english)
	{
		var words = new List<string>();
		// The translated line and the English line are both kept, so English words still work
		// under any language. A word in both lines is held once.
		foreach (var line in new[] { VoiceCommands.Say(key, english), english })
			foreach (var word in line.Split(','))
			{
				var normal = VoiceCommands.Normalize(word);
				if (normal.Length > 0 && !words.Contains(normal)) words.Add(normal);
			}
		return words;
	}

	/// <summary>
	/// The dialog itself: a paged list read aloud, a mic button, page buttons and
	/// cancel. A chosen number is the one on the choice's own line.
	/// </summary>
	private sealed class SelectDialog : Form
	{
		private readonly IReadOnlyList<string> _items;
		private readonly ListBox _list;
		private readonly Label _prompt;
		private readonly RockPillButton _mic;
		private readonly System.Windows.Forms.Timer _wait = new();

		/// <summary>Item indexes still offered. Every choice until a person narrows them.</summary>
		private List<int> _showing;
		private int _page;
		private bool _closing;
		private int _quietTries;

		public int Chosen { get; private set; } = -1;

		public SelectDialog(string title, IReadOnlyList<string> items)
		{
			_items = items;
			// This starts with every index and changes only when spoken words narrow it.
			_showing = Enumerable.Range(0, items.Count).ToList();

			Text = string.IsNullOrWhiteSpace(title) ? VoiceCommands.Say("VoiceSelect_Title", "Which one?") : title;
			Name = "VoiceSelect";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			BackColor = Color.White;
			Font = new Font("Segoe UI", 14F);
			ClientSize = new Size(640, 470);

			_prompt = new Label
			{
				Name = "LabelVoiceSelectPrompt",
				AutoSize = false,
				Location = new Point(20, 12),
				Size = new Size(600, 56),
				ForeColor = RockT.Header,
				Text = VoiceCommands.Say("VoiceSelect_Prompt", "Say the number, more of the name, \"next page\", or \"cancel\"."),
			};

			_list = new ListBox
			{
				Name = "ListVoiceSelect",
				Location = new Point(20, 72),
				Size = new Size(600, 300),
				IntegralHeight = false,
				AccessibleName = VoiceCommands.Say("VoiceSelect_List_ToolTip", "Tap a line to choose it."),
			};
			_list.Click += (_, _) =>
			{
				// The row on the page is mapped back through _showing to the item's index in the
				// full list.
				if (_list.SelectedIndex >= 0) Choose(_showing[(_page * PageSize) + _list.SelectedIndex]);
			};

			_mic = new RockPillButton
			{
				Name = "ButtonVoiceSelectMic",
				Text = string.Empty,
				IsLight = true,
				CenterText = true,
				AutoSize = false,
				Size = new Size(48, 48),
				Location = new Point(20, 400),
				TabStop = false,
				AccessibleName = VoiceCommands.Say("VoiceSelect_Mic_ToolTip", "Say which one you want."),
			};
			MicGlyph.ShowReady(_mic);
			_mic.Click += (_, _) => Listen();

			var previous = Pill("ButtonVoiceSelectPrevious", VoiceCommands.Say("VoiceSelect_Previous", "Previous page"), 180, "VoiceSelect_Previous_ToolTip", "Show the earlier choices.");
			previous.Click += (_, _) => Turn(-1);

			var next = Pill("ButtonVoiceSelectNext", VoiceCommands.Say("VoiceSelect_Next", "Next page"), 340, "VoiceSelect_Next_ToolTip", "Show more choices.");
			next.Click += (_, _) => Turn(+1);

			var cancel = Pill("ButtonVoiceSelectCancel", VoiceCommands.Say("VoiceSelect_Cancel", "Cancel"), 500, "VoiceSelect_Cancel_ToolTip", "Close without choosing.");
			// This DialogResult closes the form with Chosen left at -1.
			cancel.DialogResult = DialogResult.Cancel;
			CancelButton = cancel;

			Controls.Add(_prompt);
			Controls.Add(_list);
			Controls.Add(_mic);
			Controls.Add(previous);
			Controls.Add(next);
			Controls.Add(cancel);

			var tips = new ToolTip();
			foreach (var control in new Control[] { _list, _mic, previous, next, cancel })
				tips.SetToolTip(control, control.AccessibleName);

			// The timer is stopped on its first tick, so each reading leads to a single listen.
			_wait.Tick += (_, _) =>
			{
				_wait.Stop();
				Listen();
			};
			Disposed += (_, _) =>
			{
				tips.Dispose();
				_wait.Dispose();
			};
			Shown += (_, _) => ShowPage(read: true);
			// _closing keeps a pending timer tick or dictation callback from starting to listen
			// again once closing has begun.
			FormClosing += (_, _) =>
			{
				_closing = true;
				_wait.Stop();
				if (DictationService.IsListening) DictationService.Stop();
			};
		}

		private RockPillButton Pill(string name, string text, int left, string tipKey, string tipEnglish)
			=> new()
			{
				Name = name,
				Text = text,
				IsLight = true,
				CenterText = true,
				AutoSize = false,
				Size = new Size(140, 48),
				Location = new Point(left, 400),
				AccessibleName = VoiceCommands.Say(tipKey, tipEnglish),
			};

		/// <summary>
		/// There is always at least one page, even when nothing is showing. For example, 17 choices
		/// make 3 pages.
		/// </summary>
		private int Pages => Math.Max(1, (_showing.Count + PageSize - 1) / PageSize);

		private void Turn(int by)
		{
			// The page is clamped. At either end the page does not change, and the volunteer is
			// told so rather than hearing the same page again.
			var page = Math.Max(0, Math.Min(Pages - 1, _page + by));
			if (page == _page)
			{
				Note("VoiceSelect_NoMorePages", "There are no more pages.");
				return;
			}
			_page = page;
			ShowPage(read: true);
		}

		private void ShowPage(bool read)
		{
			_list.BeginUpdate();
			_list.Items.Clear();
			var shown = new List<string>();
			var first = _page * PageSize;
			for (var row = first; row < Math.Min(_showing.Count, first + PageSize); row++)
			{
				// The number is the choice: the row shows it and the speech says it first.
				var line = (row + 1).ToString(CultureInfo.CurrentCulture) + ". " + _items[_showing[row]];
				_list.Items.Add(line);
				shown.Add(line);
			}
			_list.EndUpdate();
			// With no row selected, the next tap on any row raises a selection.
			_list.SelectedIndex = -1;

			if (read) Speak(string.Join(" ", shown));
		}

		/// <summary>
		/// Reads text aloud, then waits about as long as the reading takes before
		/// listening again, so the dialog does not hear its own voice. If the speech
		/// fails, a short wait still happens.
		/// </summary>
		private void Speak(string text)
		{
			var pause = 400;
			try
			{
				FormVoiceSupport.Instance.Say(text, interruptIfSpeaking: true);
				// The wait grows with the text. For example, 100 characters gives 800 + 6500 =
				// 7300 ms, and the wait is capped at 12 s.
				pause = Math.Min(12000, 800 + (text.Length * 65));
			}
			catch (Exception speakReason)
			{
				SimpleFileLogger.LogWarning("The choices could not be read aloud.", speakReason);
			}

			// Dictation is stopped while the dialog speaks. The timer restarts listening after the
			// pause.
			if (DictationService.IsListening) DictationService.Stop();
			_wait.Stop();
			_wait.Interval = pause;
			_wait.Start();
		}

		private void Note(string key, string english)
		{
			SimpleFileLogger.LogWarning("Voice choice: " + english);
			var line = VoiceCommands.Say(key, english);
			_prompt.Text = line;
			Speak(line);
		}

		private void Choose(int index)
		{
			Chosen = index;
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Listens once through dictation, and again after silence - up to three
		/// quiet attempts in a row.
		/// </summary>
		private void Listen()
		{
			// This guards against a second listen while one is running, such as a mic tap during
			// the timer's wait.
			if (_closing || IsDisposed || DictationService.IsListening) return;

			MicGlyph.ShowRecording(_mic);
			DictationService.Tap(this, outcome =>
			{
				// The callback can arrive after the form has been disposed.
				if (IsDisposed) return;
				MicGlyph.ShowReady(_mic);

				if (_closing || outcome.UserStopped) return;

				if (string.IsNullOrWhiteSpace(outcome.Text))
				{
					// Silence retries until the third quiet attempt in a row. After a failure, or
					// after that third attempt, listening waits for the mic button or the next
					// spoken prompt.
					if (!outcome.Failed && ++_quietTries < 3) Listen();
					return;
				}
				// Any heard text resets the quiet count.
				_quietTries = 0;

				Heard(outcome.Text);
			}, Text, true);
		}

		private void Heard(string heard)
		{
			switch (Read(heard, out var number, out var words))
			{
				case Answer.Cancel:
					DialogResult = DialogResult.Cancel;
					return;
				case Answer.NextPage:
					Turn(+1);
					return;
				case Answer.PreviousPage:
					Turn(-1);
					return;
				case Answer.Number:
					// The number is the one on the choice's own line ("1."), not its place
					// on this page.
					if (number <= _showing.Count)
						Choose(_showing[number - 1]);
					else
						Note("VoiceSelect_NoNumber", "There is no choice with that number.");
					return;
				case Answer.Words:
					var narrowed = Narrow(_items, _showing, words);
					if (narrowed.Count == 1)
					{
						Choose(narrowed[0]);
						return;
					}
					if (narrowed.Count == 0)
					{
						Note("VoiceSelect_NoMatch", "None of these match. Say the number instead.");
						return;
					}

					// More than one matches: show and read only those.
					_showing = narrowed;
					_page = 0;
					ShowPage(read: true);
					return;
				default:
					Note("VoiceSelect_NotUnderstood", "Say the number, more of the name, \"next page\", or \"cancel\".");
					return;
			}
		}
	}
}
