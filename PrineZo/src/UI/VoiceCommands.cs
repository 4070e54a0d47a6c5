/*
 * Turns recognised speech into actions on a Windows Forms window: moving between fields, clearing
 * a field, pressing the window's Save button after a spoken or tapped yes/no question, and
 * switching check boxes on or off by their caption. A form must first be registered with Enable,
 * which stores its Save button in a weak table; TryRun, SaveWithQuestion and TryToggle do nothing
 * for unregistered forms. Match compares normalized speech against word lists from the current
 * language, from en-US and from built-in English. Split cuts a dictated phrase into plain text and
 * command words. ConfirmDialog asks the save question and starts listening for "yes" or "no" as
 * soon as it appears.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace PrineZo.UI;

public static class VoiceCommands
{

    /// <summary>
    /// Per-form registration data; only the Save button is kept, and it may be null, which Save
    /// reports to the user as a missing button.
    /// </summary>
    private sealed class Settings
    {
        public Button SaveButton { get; init; }
    }

    /// <summary>
    /// A ConditionalWeakTable does not keep a form alive, so a registration disappears with its
    /// form and nothing has to unregister it.
    /// </summary>
    private static readonly ConditionalWeakTable<Form, Settings> Enabled = new();

    public static void Enable(Form form, Button saveButton)
    {
        if (form == null)
        {
            return;
        }
        // AddOrUpdate lets a second call for the same form replace the earlier Save button instead
        // of throwing.
        Enabled.AddOrUpdate(form, new Settings { SaveButton = saveButton });
    }

    public static bool IsEnabled(Form form)
    {
        return form != null && Enabled.TryGetValue(form, out _);
    }

    /// <summary>
    /// Returns true whenever the words matched a command, even if the action was refused, showed a
    /// note, did nothing (Stop) or threw; the caller can treat true as "this was a command, not
    /// dictation". False means the form is unregistered, box is null, or nothing matched.
    /// </summary>
    public static bool TryRun(Form form, Control box, string heard)
    {
        if (form == null || box == null || !Enabled.TryGetValue(form, out Settings active))
        {
            return false;
        }

        VoiceCommand command = Match(heard);
        if (command == VoiceCommand.None)
        {
            return false;
        }

        try
        {
            switch (command)
            {
                case VoiceCommand.Next:
                    // Moves focus along tab-stop controls, including ones inside containers,
                    // wrapping from the last field to the first.
                    form.SelectNextControl(box, forward: true, tabStopOnly: true, nested: true, wrap: true);
                    break;

                case VoiceCommand.Back:
                    form.SelectNextControl(box, forward: false, tabStopOnly: true, nested: true, wrap: true);
                    break;

                case VoiceCommand.Clear:
                    // A disabled box, or a read-only text box, gets a spoken-style note instead of
                    // being cleared.
                    if (!box.Enabled || (box is TextBoxBase field && field.ReadOnly))
                    {
                        Note(form, "VoiceCmd_CannotClear", "This field cannot be changed right now.");
                        break;
                    }
                    ClearField(box);
                    if (box.CanFocus)
                    {
                        box.Focus();
                    }
                    break;

                case VoiceCommand.Save:
                    Save(form, active.SaveButton);
                    break;

                case VoiceCommand.Confirm:
                    // "yes" only means something once we have asked an "are you sure?"
                    // question. On its own it is left for the dictation box to keep.
                    Note(form, "VoiceCmd_NothingToConfirm", "There is nothing to confirm right now. Say \"save\" first.");
                    break;

                case VoiceCommand.Cancel:
                    Note(form, "VoiceCmd_NothingToCancel", "There is nothing to cancel right now. Nothing was saved.");
                    break;

                case VoiceCommand.Stop:
                    break;
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged, so a broken command never reaches the caller and TryRun
            // still returns true.
            SimpleFileLogger.LogWarning("A spoken command could not run: " + command + ".", ex);
        }

        return true;
    }

    /// <summary>
    /// Unlike TryRun, this reports whether Save was actually clicked, and returns false on any
    /// exception.
    /// </summary>
    public static bool SaveWithQuestion(Form form)
    {
        if (form == null || !Enabled.TryGetValue(form, out Settings active))
        {
            return false;
        }
        try
        {
            return Save(form, active.SaveButton);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("A spoken save could not run.", ex);
            return false;
        }
    }

    /// <summary>
    /// Checks the button, asks the question, then checks again before clicking, because the modal
    /// question can stay open while the form disables or disposes the button. Returns true only
    /// after PerformClick.
    /// </summary>
    private static bool Save(Form form, Button save)
    {
        if (save == null || save.IsDisposed)
        {
            SimpleFileLogger.LogWarning("Spoken save: " + form.Name + " has no Save button.");
            Note(form, "VoiceCmd_NoSave", "This window has no Save button to press.");
            return false;
        }

        if (!save.Visible || !save.Enabled)
        {
            SimpleFileLogger.LogWarning("Spoken save: " + save.Name + " is not available right now.");
            Note(form, "VoiceCmd_SaveUnavailable", "Save is not available right now. Fill in the required fields, then try again.");
            return false;
        }

        string question = Say("VoiceCmd_SaveQuestion", "Save now? Say \"yes\" or tap Yes to save. Say \"no\" or tap No to go back.");
        if (!Confirm(form, question))
        {
            return false;
        }

        // Second check after the dialog closes; without it PerformClick could run on a button that
        // has since become hidden, disabled or disposed.
        if (save.IsDisposed || !save.Visible || !save.Enabled)
        {
            SimpleFileLogger.LogWarning("Spoken save: " + form.Name + " Save button closed before it could be pressed.");
            Note(form, "VoiceCmd_SaveUnavailable", "Save is not available right now. Fill in the required fields, then try again.");
            return false;
        }

        save.PerformClick();
        return true;
    }

    public static bool Confirm(Form owner, string question)
    {
        return Confirm(owner, question, null, null);
    }

    /// <summary>
    /// Only an explicit Yes counts; closing the dialog any other way, or answering No, gives false.
    /// The dialog is disposed when the method returns.
    /// </summary>
    public static bool Confirm(Form owner, string question, string yesText, string noText)
    {
        using var dialog = new ConfirmDialog(question, yesText, noText);
        return OwnedDialog.Show(owner, dialog) == DialogResult.Yes;
    }

    /// <summary>
    /// Returns the first entry in Words whose current-language, en-US or built-in list holds the
    /// whole normalized phrase. Matching is exact per entry, so "next field" matches Next but "next
    /// please" matches nothing. Null or blank input gives None.
    /// </summary>
    public static VoiceCommand Match(string heard)
    {
        string said = Normalize(heard);
        if (said.Length == 0)
        {
            return VoiceCommand.None;
        }

        foreach ((VoiceCommand command, string key, string built) in Words)
        {
            if (Contains(Strings.Get(key), said)
                || Contains(Strings.Get(key, CultureInfo.GetCultureInfo("en-US")), said)
                || Contains(built, said))
            {
                return command;
            }
        }
        return VoiceCommand.None;
    }

    /// <summary>
    /// Gives the built-in English word for a command; None and any other value give an empty
    /// string.
    /// </summary>
    public static string WordFor(VoiceCommand command)
    {
        return command switch
        {
            VoiceCommand.Next => "next",
            VoiceCommand.Back => "back",
            VoiceCommand.Save => "save",
            VoiceCommand.Confirm => "yes",
            VoiceCommand.Cancel => "no",
            VoiceCommand.Clear => "clear",
            VoiceCommand.Stop => "stop",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Walks the words left to right, trying a two-word command before a one-word one and gathering
    /// other words into text runs. For "next hello world save" the result is (Next, ""), (None,
    /// "hello world"), (Save, ""). Only Next, Back, Clear, Save and Stop split the text, so "yes"
    /// and "no" stay inside dictated text.
    /// </summary>
    public static List<(VoiceCommand Command, string Text)> Split(string heard)
    {
        var parts = new List<(VoiceCommand, string)>();
        if (string.IsNullOrWhiteSpace(heard))
        {
            return parts;
        }

        // A null separator array splits on any whitespace, and empty entries are dropped, so runs
        // of spaces do not create empty words.
        string[] words = heard.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        var buffer = new System.Text.StringBuilder();
        // Moves gathered text into the result as one None part, and only if there is any, so two
        // commands in a row do not leave an empty part between them.
        void Flush()
        {
            if (buffer.Length > 0)
            {
                parts.Add((VoiceCommand.None, buffer.ToString()));
                buffer.Clear();
            }
        }

        int index = 0;
        while (index < words.Length)
        {
            if (index + 1 < words.Length)
            {
                // The pair check comes first so that "go back" or "stop listening" is taken as one
                // command and not as a text word followed by another command.
                VoiceCommand pair = Movement(Match(words[index] + " " + words[index + 1]));
                if (pair != VoiceCommand.None)
                {
                    Flush();
                    parts.Add((pair, string.Empty));
                    index += 2;
                    continue;
                }
            }

            VoiceCommand single = Movement(Match(words[index]));
            if (single != VoiceCommand.None)
            {
                Flush();
                parts.Add((single, string.Empty));
                index++;
                continue;
            }

            if (buffer.Length > 0)
            {
                buffer.Append(' ');
            }
            buffer.Append(words[index]);
            index++;
        }

        Flush();
        return parts;
    }

    /// <summary>
    /// Filters out Confirm and Cancel, so Split treats them as text.
    /// </summary>
    private static VoiceCommand Movement(VoiceCommand command)
    {
        return command is VoiceCommand.Next or VoiceCommand.Back or VoiceCommand.Clear
            or VoiceCommand.Save or VoiceCommand.Stop ? command : VoiceCommand.None;
    }

    // Each command with the key of its translated words and the English words
    // that always work as well.
    private static readonly (VoiceCommand Command, string Key, string Built)[] Words =
    {
        (VoiceCommand.Next, "VoiceCmd_Words_Next", "next, next field"),
        (VoiceCommand.Back, "VoiceCmd_Words_Back", "back, previous, go back"),
        (VoiceCommand.Save, "VoiceCmd_Words_Save", "save"),
        (VoiceCommand.Confirm, "VoiceCmd_Words_Confirm", "confirm, yes"),
        (VoiceCommand.Cancel, "VoiceCmd_Words_Cancel", "cancel, no"),
        (VoiceCommand.Clear, "VoiceCmd_Words_Clear", "clear"),
        (VoiceCommand.Stop, "VoiceCmd_Words_Stop", "stop, stop listening, done")
    };

    /// <summary>
    /// Each comma-separated entry is normalized before comparing, so spaces around commas and
    /// accents in the list do not matter. A null or blank list matches nothing.
    /// </summary>
    private static bool Contains(string list, string said)
    {
        if (string.IsNullOrWhiteSpace(list))
        {
            return false;
        }
        foreach (string word in list.Split(','))
        {
            if (Normalize(word) == said)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Example: "  Next, Field! " becomes "next field": the comma and space become one space, and
    /// the trailing "!" adds nothing because a space is only written before a following letter or
    /// digit. "Café" becomes "cafe", because FormD splits the accent into a non-spacing mark that
    /// is then skipped.
    /// </summary>
    public static string Normalize(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return string.Empty;
        }

        // Accents are taken off, and any run of punctuation or spaces becomes
        // a single space, so a full stop does not stop something being a command.
        string work = text.Trim().ToLowerInvariant().Normalize(NormalizationForm.FormD);
        var builder = new System.Text.StringBuilder(work.Length);
        bool pendingSpace = false;
        foreach (char ch in work)
        {
            UnicodeCategory category = CharUnicodeInfo.GetUnicodeCategory(ch);
            if (category == UnicodeCategory.NonSpacingMark)
            {
                continue;
            }
            if (char.IsLetterOrDigit(ch))
            {
                // The length check keeps leading punctuation from producing a leading space.
                if (pendingSpace && builder.Length > 0)
                {
                    builder.Append(' ');
                }
                pendingSpace = false;
                builder.Append(ch);
            }
            else
            {
                pendingSpace = true;
            }
        }
        // Recomposes to FormC so the result compares equally with other composed text.
        return builder.ToString().Normalize(NormalizationForm.FormC);
    }

    /// <summary>
    /// Only text boxes, combo boxes and date pickers are changed; any other control is left
    /// untouched without a note.
    /// </summary>
    private static void ClearField(Control box)
    {
        switch (box)
        {
            case TextBoxBase field:
                field.Clear();
                break;
            case ComboBox combo:
                combo.SelectedIndex = -1;
                // A DropDownList combo cannot hold free text, so only the selection is reset.
                if (combo.DropDownStyle != ComboBoxStyle.DropDownList)
                {
                    combo.Text = string.Empty;
                }
                break;
            case DateTimePicker date:
                // A date picker without a check box always holds a date, so it is left unchanged.
                if (date.ShowCheckBox)
                {
                    date.Checked = false;
                }
                break;
        }
    }

    /// <summary>
    /// Matches the phrase against check-box captions: the caption alone turns the box on, and a
    /// negating word before or after the caption turns it off. For a box captioned "Urgent",
    /// "urgent" checks it and "not urgent" or "urgent no" unchecks it. The first matching box in
    /// Toggles order is acted on; returns true if a box matched, even when it could not be changed.
    /// </summary>
    public static bool TryToggle(Form form, string heard)
    {
        if (form == null || !IsEnabled(form))
        {
            return false;
        }

        string said = Normalize(heard);
        if (said.Length == 0)
        {
            return false;
        }

        var nots = new List<string>();
        // Negating words come from the current language, en-US and a built-in list, with
        // duplicates removed after normalization.
        foreach (string key in new[] { Strings.Get("VoiceCmd_Words_Not"), Strings.Get("VoiceCmd_Words_Not", CultureInfo.GetCultureInfo("en-US")), "not, no, not a, turn off" })
        {
            // A value equal to the key itself is treated as an untranslated lookup and skipped.
            if (string.IsNullOrWhiteSpace(key) || key == "VoiceCmd_Words_Not")
            {
                continue;
            }
            foreach (string word in key.Split(','))
            {
                string clean = Normalize(word);
                if (clean.Length > 0 && !nots.Contains(clean))
                {
                    nots.Add(clean);
                }
            }
        }

        foreach (CheckBox box in Toggles(form))
        {
            // Removing "&" drops the mnemonic marker, so "&Urgent" compares as "urgent".
            string title = Normalize((box.Text ?? string.Empty).Replace("&", string.Empty));
            if (title.Length == 0)
            {
                continue;
            }

            bool? want = null;
            if (said == title)
            {
                want = true;
            }
            else
            {
                foreach (string no in nots)
                {
                    if (said == no + " " + title || said == title + " " + no)
                    {
                        want = false;
                        break;
                    }
                }
            }

            if (want == null)
            {
                continue;
            }

            // A matched but disabled or hidden box stops the search with a note, so a later box
            // with the same caption is not tried.
            if (!box.Enabled || !box.Visible)
            {
                SimpleFileLogger.LogWarning("Spoken switch " + box.Name + " is not available right now.");
                Note(form, "VoiceCmd_ToggleUnavailable", "That switch cannot be changed right now.");
                return true;
            }
            box.Checked = want.Value;
            return true;
        }

        return false;
    }

    // The switches, whether on the form itself or inside a panel.
    private static IEnumerable<CheckBox> Toggles(Control root)
    {
        foreach (Control child in root.Controls)
        {
            if (child is CheckBox box)
            {
                yield return box;
            }
            if (child.HasChildren)
            {
                foreach (CheckBox nested in Toggles(child))
                {
                    yield return nested;
                }
            }
        }
    }

    public static void ShowNote(Form form, string key, string english)
    {
        Note(form, key, english);
    }

    private static void Note(Form form, string key, string english)
    {
        OwnedDialog.ShowMessage(form, Say(key, english), Say("VoiceCmd_Title", "Voice command"), MessageBoxButtons.OK, MessageBoxIcon.None);
    }

    /// <summary>
    /// Falls back to the English text when the lookup is blank, equals the key, or throws, so a
    /// missing translation never shows a raw key.
    /// </summary>
    public static string Say(string key, string english)
    {
        try
        {
            string text = Strings.Get(key);
            return string.IsNullOrWhiteSpace(text) || text == key ? english : text;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("A voice command sentence could not be read in the current language.", ex);
            return english;
        }
    }

    private sealed class ConfirmDialog : Form
    {
        private readonly RockPillButton _mic;
        /// <summary>
        /// Set once the dialog starts closing, so a late dictation result cannot set DialogResult
        /// or start listening again.
        /// </summary>
        private bool _closing;

        // yesText / noText are optional. Left empty, the buttons read Yes and No.
        public ConfirmDialog(string question, string yesText = null, string noText = null)
        {
            Text = VoiceCommands.Say("VoiceCmd_ConfirmTitle", "Are you sure?");
            Name = "VoiceCommandConfirm";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            BackColor = Color.White;
            Font = new Font("Segoe UI", 14f);
            ClientSize = new Size(560, 230);

            var label = new Label
            {
                Name = "LabelVoiceConfirmQuestion",
                Text = question,
                AutoSize = false,
                Location = new Point(20, 20),
                Size = new Size(520, 110),
                ForeColor = RockTheme.Header
            };

            var yes = new RockPillButton
            {
                Name = "ButtonVoiceConfirmYes",
                Text = string.IsNullOrWhiteSpace(yesText) ? VoiceCommands.Say("VoiceCmd_Yes", "Yes") : yesText,
                IsPrimary = true,
                CenterText = true,
                Size = new Size(140, 48),
                Location = new Point(400, 160),
                DialogResult = DialogResult.Yes,
                AccessibleName = VoiceCommands.Say("VoiceCmd_Yes_ToolTip", "Yes, go ahead.")
            };
            var no = new RockPillButton
            {
                Name = "ButtonVoiceConfirmNo",
                Text = string.IsNullOrWhiteSpace(noText) ? VoiceCommands.Say("VoiceCmd_No", "No") : noText,
                IsLight = true,
                CenterText = true,
                Size = new Size(140, 48),
                Location = new Point(250, 160),
                DialogResult = DialogResult.No,
                AccessibleName = VoiceCommands.Say("VoiceCmd_No_ToolTip", "No, go back without saving.")
            };

            // A microphone to the left of the buttons, to listen again.
            _mic = new RockPillButton
            {
                Name = "ButtonVoiceConfirmMic",
                Text = string.Empty,
                IsLight = true,
                CenterText = true,
                AutoSize = false,
                Size = new Size(48, 48),
                Location = new Point(20, 160),
                TabStop = false,
                AccessibleName = VoiceCommands.Say("VoiceCmd_ConfirmMic_ToolTip", "Say \"yes\" or \"no\".")
            };
            MicGlyph.ShowReady(_mic);
            _mic.Click += delegate { Listen(); };

            Controls.Add(label);
            Controls.Add(_mic);
            Controls.Add(no);
            Controls.Add(yes);
            // Both Enter and Escape choose No, so a stray key press never saves.
            AcceptButton = no;
            CancelButton = no;

            var tips = new ToolTip();
            tips.SetToolTip(yes, yes.AccessibleName);
            tips.SetToolTip(no, no.AccessibleName);
            tips.SetToolTip(_mic, _mic.AccessibleName);
            Disposed += delegate { tips.Dispose(); };

            // BeginInvoke delays listening until Shown has finished, so the dialog is on screen
            // before the microphone starts.
            Shown += delegate { BeginInvoke(new Action(Listen)); };
            FormClosing += delegate
            {
                _closing = true;
                // Listening is stopped on close so it does not go on after the dialog is gone.
                if (DictationService.IsListening)
                {
                    DictationService.Stop();
                }
            };
        }

        /// <summary>
        /// Works as a toggle: a second press while listening stops it instead of starting again.
        /// </summary>
        private void Listen()
        {
            if (_closing || IsDisposed)
            {
                return;
            }
            if (DictationService.IsListening)
            {
                DictationService.Stop();
                return;
            }

            MicGlyph.ShowRecording(_mic);
            DictationService.Tap(this, outcome =>
            {
                // The callback can arrive after the dialog is disposed; touching _mic then would
                // fail, so it returns first.
                if (IsDisposed)
                {
                    return;
                }
                MicGlyph.ShowReady(_mic);
                if (_closing)
                {
                    return;
                }
                // Only yes and no mean anything here.
                VoiceCommand command = VoiceCommands.Match(outcome.Text);
                if (command == VoiceCommand.Confirm)
                {
                    // Setting DialogResult on the modal dialog closes it with that answer; other
                    // speech leaves it open for another try.
                    DialogResult = DialogResult.Yes;
                }
                else if (command == VoiceCommand.Cancel)
                {
                    DialogResult = DialogResult.No;
                }
                else if (!string.IsNullOrWhiteSpace(outcome.Text))
                {
                    SimpleFileLogger.LogWarning("Spoken answer was not yes or no.");
                }
            }, Text, true);
        }
    }
}
