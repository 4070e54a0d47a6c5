/*
 * Normalizes the hymnal card settings the Settings screen edits and saves them through
 * HymnalCardSettings. Words, TrimLines and CanonicalAlign reduce free text and alignment to stored
 * forms. The combo box helpers convert between those forms and AlignChoice items. Commit is where
 * saving happens: it builds normalized settings, writes them, and, for the default store only,
 * clears the HymnalCards cache before raising Changed. Status also clears that cache first, so the
 * problem text it shows comes from a fresh read of the saved file. The Paint methods restyle
 * controls according to whether the cards are on.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    /// <summary>
    /// Settings reads and writes the same card file Worship reads. Keeping that seam in
    /// one place is what guarantees the words and file a service uses are the ones its
    /// operator saw.
    /// </summary>
    public static class HymnalCardEditor
    {
        /// <summary>
        /// Raised only by Commit, and only when it wrote the default store, after
        /// HymnalCards.Forget; handlers run on the thread that called Commit.
        /// </summary>
        public static event Action? Changed;

        /// <summary>The trimmed words, or the default words when none are left.</summary>
        public static string Words(string? template)
        {
            // Example: "  \r\n  " trims to an empty string, so the default words come back
            // instead.
            var trimmed = TrimLines(template);
            return trimmed.Length == 0 ? DefaultWords : trimmed;
        }

        public static string TrimLines(string? template)
        {
            // CRLF is replaced before lone CR, so "a \r\n b\r c" becomes "a\nb\nc" rather than
            // gaining an extra blank line.
            var words = (template ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n');
            var lines = words.Split('\n');
            for (var index = 0; index < lines.Length; index++)
            {
                lines[index] = lines[index].Trim();
            }

            // The final Trim drops leading and trailing blank lines left by the join; blank lines
            // in the middle stay.
            return string.Join("\n", lines).Trim();
        }

        public static string ForBox(string? template)
        {
            // Words has already reduced every break to a single \n, so each break gets exactly one
            // CRLF for the text box.
            return Words(template).Replace("\n", "\r\n");
        }

        /// <summary>
        /// Same text as HymnalCardSettings.DefaultTemplate, so blank words and fresh settings give
        /// the same card.
        /// </summary>
        private const string DefaultWords =
            "You can find {title} number {number} in the blue Baptist Hymnal";

        public static string CanonicalAlign(string? align)
        {
            // Anything but left or right, including null, empty or unknown words, becomes
            // "center", so only three codes are ever stored.
            var value = (align ?? string.Empty).Trim();
            if (value.Equals("left", StringComparison.OrdinalIgnoreCase)) return "left";
            if (value.Equals("right", StringComparison.OrdinalIgnoreCase)) return "right";
            return "center";
        }

        public static void FillAlign(ComboBox? box)
        {
            if (box == null) return;
            box.Items.Clear();
            box.Items.Add(new AlignChoice("left", Strings.Get("Hymnal_AlignLeft")));
            box.Items.Add(new AlignChoice("center", Strings.Get("Hymnal_AlignCenter")));
            box.Items.Add(new AlignChoice("right", Strings.Get("Hymnal_AlignRight")));
            // Index 1 is the center item added just above.
            box.SelectedIndex = 1;
        }

        public static void SelectAlign(ComboBox? box, string? align)
        {
            if (box == null || box.Items.Count == 0) return;
            // The input is canonicalized first, so " Right " selects the right item and an unknown
            // value selects center.
            var code = CanonicalAlign(align);
            for (var index = 0; index < box.Items.Count; index++)
            {
                if (box.Items[index] is AlignChoice choice
                    && choice.Code.Equals(code, StringComparison.Ordinal))
                {
                    box.SelectedIndex = index;
                    return;
                }
            }

            // Reached when no item carries the code, for example in a box not filled by FillAlign;
            // index 1 is center only when FillAlign filled it.
            box.SelectedIndex = 1;
        }

        public static string ReadAlign(ComboBox? box)
        {
            // Gives "center" for a null box, no selection, or an item that is not an AlignChoice.
            return box?.SelectedItem is AlignChoice choice ? CanonicalAlign(choice.Code) : "center";
        }

        /// <summary>Where the open dialog begins: the chosen file's folder, else the shipped file's.</summary>
        public static string StartFolder(string? current, string? shipped)
        {
            // Example: for "C:\books\h.csv", C:\books is returned if it exists. Otherwise the
            // shipped file's folder is used, but only if that file exists; failing that the result
            // is empty and TryPick leaves InitialDirectory unset.
            var chosen = (current ?? string.Empty).Trim();
            if (chosen.Length > 0)
            {
                var folder = Path.GetDirectoryName(chosen);
                if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder)) return folder;
            }

            if (!string.IsNullOrWhiteSpace(shipped) && File.Exists(shipped))
            {
                return Path.GetDirectoryName(shipped) ?? string.Empty;
            }

            return string.Empty;
        }

        public static string StatusWords(string? path, string? problem)
        {
            // This overload treats the cards as on.
            return StatusWords(path, problem, true);
        }

        public static string StatusWords(string? path, string? problem, bool cardsOn)
        {
            // Precedence: cards off, then a blank path (off), then any problem text shown as is,
            // then ready.
            if (!cardsOn) return Strings.Get("Hymnal_CardsOff");
            if ((path ?? string.Empty).Trim().Length == 0) return Strings.Get("Hymnal_Off");
            var problemText = (problem ?? string.Empty).Trim();
            return problemText.Length == 0 ? Strings.Get("Hymnal_Ready") : problemText;
        }

        /// <summary>
        /// Re-reads the file the settings name, so pressing Save does not leave the last
        /// service's wording on screen.
        /// </summary>
        public static string Status(HymnalCardSettings? settings)
        {
            // Without this, Problem below could report the cached index of the last file rather
            // than the one just saved.
            HymnalCards.Forget();
            // A null settings object counts as cards on; its path is empty, so the status is
            // Hymnal_Off.
            if (settings != null && !settings.CardsOn)
            {
                return Strings.Get("Hymnal_CardsOff");
            }

            var path = settings?.Path ?? string.Empty;
            // Problem is read only for a non-blank path. It runs Ensure, which reads the saved
            // default settings file rather than the object passed in.
            return StatusWords(path, path.Trim().Length == 0 ? string.Empty : HymnalCards.Problem);
        }

        /// <summary>One place that writes and announces, so no caller can save without telling Worship.</summary>
        public static HymnalCardSettings Commit(string? path, string? template)
        {
            // The overloads chain down to the last one: align null means center, cardsOn means
            // true, store null means the default store.
            return Commit(path, template, null, null);
        }

        public static HymnalCardSettings Commit(string? path, string? template, string? store)
        {
            return Commit(path, template, null, store);
        }

        public static HymnalCardSettings Commit(string? path, string? template, string? align, string? store)
        {
            return Commit(path, template, align, true, store);
        }

        public static HymnalCardSettings Commit(string? path, string? template, string? align,
            bool cardsOn, string? store)
        {
            // The returned object is exactly what was written: path trimmed, blank words replaced
            // by the defaults, align canonical.
            var settings = new HymnalCardSettings
            {
                Path = (path ?? string.Empty).Trim(),
                Template = Words(template),
                Align = CanonicalAlign(align),
                CardsOn = cardsOn
            };
            // A blank store means the default file that HymnalCards reads; any other path is
            // written without touching the cache or notifying listeners.
            var live = string.IsNullOrWhiteSpace(store);
            // Save logs I/O and access errors and returns, so Changed below still fires after a
            // failed write.
            HymnalCardSettings.Save(settings, live ? null : store);
            if (live)
            {
                // Forget first so the announcement re-reads this very file; otherwise a
                // cached copy from the old file could be what Worship is told is saved.
                HymnalCards.Forget();
                Changed?.Invoke();
            }

            return settings;
        }

        public static bool TryPick(Form? owner, string? current, out string chosen)
        {
            chosen = string.Empty;
            // chosen is empty on every false return.
            if (owner == null || owner.IsDisposed) return false;

            using var picker = new OpenFileDialog
            {
                Filter = Strings.Get("Hymnal_Filter"),
                Title = Strings.Get("Hymnal_Browse"),
                CheckFileExists = true
            };
            var start = StartFolder(current, HymnalCardSettings.ShippedFile);
            if (start.Length > 0) picker.InitialDirectory = start;
            // Cancel returns false; CheckFileExists means OK comes back only for an existing file.
            if (OwnedDialog.ShowFileDialog(owner, picker) != DialogResult.OK) return false;
            chosen = (picker.FileName ?? string.Empty).Trim();
            return chosen.Length > 0;
        }

        public static void Warn(Form owner, HymnalCardSettings settings)
        {
            if (owner == null || owner.IsDisposed) return;
            // Nothing to warn about without a path. Problem reflects the saved settings, not this
            // object's path.
            if (settings == null || settings.Path.Trim().Length == 0) return;
            var problem = HymnalCards.Problem;
            if (problem.Length == 0) return;
            OwnedDialog.ShowMessage(owner, problem, Strings.Get("Hymnal_CardTitle"),
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Save is the only step that makes the file take effect, so it gets the one
        /// hard colour.
        /// </summary>
        public static void PaintSave(RockPillButton button)
        {
            button.IsPrimary = false;
            button.IsLight = false;
            button.IsDanger = false;
            button.ForeColor = Color.White;
            button.SetChromeFace(Color.FromArgb(0x16, 0xA3, 0x4A));
        }

        public static void PaintBrowse(RockPillButton? button, bool cardsOn)
        {
            // Enabled is forced on in both states; only the colours differ, whereas PaintPath
            // makes the box read-only.
            if (button == null) return;
            button.Enabled = true;
            button.IsPrimary = false;
            button.IsLight = false;
            button.IsDanger = false;
            if (cardsOn)
            {
                button.ForeColor = Color.White;
                button.SetChromeFace(Color.FromArgb(0x1D, 0x4E, 0xD8));
            }
            else
            {
                button.ForeColor = Color.Black;
                button.SetChromeFace(Color.FromArgb(0xD1, 0xD5, 0xDB));
            }
        }

        public static void PaintPath(TextBox? path, bool cardsOn)
        {
            if (path == null) return;
            // When the cards are off the box becomes read-only with a different background; the
            // text colour stays the same.
            path.ReadOnly = !cardsOn;
            path.ForeColor = Color.Black;
            path.BackColor = cardsOn ? Color.White : Color.FromArgb(0xE5, 0xE7, 0xEB);
        }

        /// <summary>
        /// The one control that turns the cards off while they are on, and on while
        /// they are off.
        /// </summary>
        public static void PaintPower(RockPillButton button, bool cardsOn)
        {
            // The same button swaps its text, tooltip key and danger flag between the two states.
            if (button == null) return;
            button.Enabled = true;
            button.IsPrimary = false;
            button.IsLight = false;
            if (cardsOn)
            {
                button.Text = Strings.Get("Hymnal_Clear");
                button.IsDanger = true;
                button.ForeColor = Color.White;
                button.SetChromeFace(RockTheme.Danger);
                LorleVelToolTips.Set(button, "Hymnal_Clear_ToolTip", true);
            }
            else
            {
                button.Text = Strings.Get("Hymnal_TurnOn");
                button.IsDanger = false;
                button.ForeColor = Color.White;
                button.SetChromeFace(Color.FromArgb(0x16, 0xA3, 0x4A));
                LorleVelToolTips.Set(button, "Hymnal_TurnOn_ToolTip", true);
            }
        }

        /// <summary>
        /// ToString returns the caption, so the combo box shows localized text while SelectAlign
        /// and ReadAlign compare Code.
        /// </summary>
        public sealed class AlignChoice
        {
            public AlignChoice(string code, string caption)
            {
                Code = code;
                Caption = caption;
            }

            public string Code { get; }

            public string Caption { get; }

            public override string ToString() => Caption;
        }
    }
}
