/*
 * A user control for editing the chord text size and color for the current chord and the next
 * chord in a StageLayoutProfile. ShowProfile loads a profile into the controls, and Read writes
 * the controls back into it. RefreshUnresolved re-selects only the colors the profile has not
 * stored. Two flags connect these methods: _showing silences change handling while code sets
 * values, and _colorChosen records a real user color pick, so Read stores colors only after one.
 * LookChanged fires after each user edit of a size or a color.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
    internal sealed partial class StageChordLook : UserControl
    {
        /// <summary>
        /// True while ShowProfile or RefreshUnresolved sets control values, so OnLook neither
        /// updates the unit labels nor raises LookChanged.
        /// </summary>
        private bool _showing;
        /// <summary>
        /// Set only by a user color pick and cleared by ShowProfile; while it is false, Read leaves
        /// the profile's colors and their Stored flags untouched.
        /// </summary>
        private bool _colorChosen;

        public event EventHandler LookChanged;

        public StageChordLook()
        {
            InitializeComponent();

            LabelCurrentChordSize.Text = Strings.Get("Stage_CaptionCurrentChordSize");
            LabelNextChordSize.Text = Strings.Get("Stage_CaptionNextChordSize");
            LabelCurrentChordColor.Text = Strings.Get("Stage_CaptionCurrentChordColor");
            LabelNextChordColor.Text = Strings.Get("Stage_CaptionNextChordColor");
            // Matches the designer's starting value of 32 in both numeric boxes.
            LabelCurrentChordUnit.Text = PointText(32);
            LabelNextChordUnit.Text = PointText(32);

            Fill(ComboCurrentChordColor, StagePalette.CurrentInks);
            Fill(ComboNextChordColor, StagePalette.NextInks);

            LorleVelToolTips.Set(NumericCurrentChordSize, "Stage_LayoutCurrentChordSize_ToolTip", false);
            LorleVelToolTips.Set(NumericNextChordSize, "Stage_LayoutNextChordSize_ToolTip", false);
            LorleVelToolTips.Set(ComboCurrentChordColor, "Stage_LayoutCurrentChordColor_ToolTip", false);
            LorleVelToolTips.Set(ComboNextChordColor, "Stage_LayoutNextChordColor_ToolTip", false);
            LorleVelToolTips.Attach(this);

            NumericCurrentChordSize.ValueChanged += (_, _) => OnLook();
            NumericNextChordSize.ValueChanged += (_, _) => OnLook();
            ComboCurrentChordColor.SelectedIndexChanged += (_, _) => OnColor();
            ComboNextChordColor.SelectedIndexChanged += (_, _) => OnColor();
        }

        public void ShowProfile(StageLayoutProfile profile)
        {
            _showing = true;
            _colorChosen = false;
            // PointValue clamps the value for the box, but the unit label gets the raw value
            // through PointText, which replaces only non-positive values and does not clamp.
            NumericCurrentChordSize.Value = PointValue(profile.CurrentChordSizePt);
            NumericNextChordSize.Value = PointValue(profile.NextChordSizePt);
            LabelCurrentChordUnit.Text = PointText(profile.CurrentChordSizePt);
            LabelNextChordUnit.Text = PointText(profile.NextChordSizePt);
            Select(ComboCurrentChordColor, profile.ChordInkId(true));
            Select(ComboNextChordColor, profile.ChordInkId(false));
            _showing = false;
        }

        /// <summary>
        /// Colors whose Stored flag is set keep their current selection; only unstored ones follow
        /// profile.ChordInkId. When both are stored, nothing changes.
        /// </summary>
        public void RefreshUnresolved(StageLayoutProfile profile)
        {
            if (profile.CurrentChordColorStored && profile.NextChordColorStored)
                return;

            _showing = true;
            if (!profile.CurrentChordColorStored)
                Select(ComboCurrentChordColor, profile.ChordInkId(true));
            if (!profile.NextChordColorStored)
                Select(ComboNextChordColor, profile.ChordInkId(false));
            _showing = false;
        }

        public void Read(StageLayoutProfile profile)
        {
            profile.CurrentChordSizePt = (int)NumericCurrentChordSize.Value;
            profile.NextChordSizePt = (int)NumericNextChordSize.Value;
            // Sizes are always written back. Colors are written only after a user pick, and then
            // both colors are written and both are marked stored, even if only one combo changed.
            if (!_colorChosen)
                return;

            profile.CurrentChordColor = SwatchId(ComboCurrentChordColor);
            profile.NextChordColor = SwatchId(ComboNextChordColor);
            profile.CurrentChordColorStored = true;
            profile.NextChordColorStored = true;
        }

        private void OnColor()
        {
            // Selections made by ShowProfile or RefreshUnresolved run while _showing is true, so
            // they do not count as a user choice.
            if (!_showing)
                _colorChosen = true;
            OnLook();
        }

        private void OnLook()
        {
            if (_showing)
                return;
            LabelCurrentChordUnit.Text = PointText((int)NumericCurrentChordSize.Value);
            LabelNextChordUnit.Text = PointText((int)NumericNextChordSize.Value);
            LookChanged?.Invoke(this, EventArgs.Empty);
        }

        private static decimal PointValue(int points)
        {
            // A non-positive value becomes 32, then the result is clamped to the boxes' 12 to 160
            // range; for example, 5 gives 12 and 200 gives 160.
            return Math.Clamp(points <= 0 ? 32 : points, 12, 160);
        }

        private static string PointText(int points)
        {
            return (points <= 0 ? 32 : points).ToString(CultureInfo.CurrentCulture) + " pt";
        }

        private static void Fill(ComboBox box, StageSwatch[] swatches)
        {
            box.Items.Clear();
            foreach (StageSwatch s in swatches)
                box.Items.Add(new SwatchChoice(s.Id, SwatchText(s.Id)));
        }

        private static void Select(ComboBox box, string id)
        {
            for (int i = 0; i < box.Items.Count; i++)
            {
                // Ids are compared case-insensitively. If no item matches, the first item is
                // selected, and an empty list is left as it is.
                if (box.Items[i] is SwatchChoice c
                    && string.Equals(c.Id, id, StringComparison.OrdinalIgnoreCase))
                {
                    box.SelectedIndex = i;
                    return;
                }
            }
            if (box.Items.Count > 0)
                box.SelectedIndex = 0;
        }

        private static string SwatchId(ComboBox box)
        {
            // Returns "white" when nothing is selected.
            return box.SelectedItem is SwatchChoice c ? c.Id : "white";
        }

        private static string SwatchText(string id)
        {
            // Ids with no localized caption are shown as the raw id.
            return id switch
            {
                "white" => Strings.Get("Stage_ColorWhite"),
                "yellow" => Strings.Get("Stage_ColorYellow"),
                "light-gray" => Strings.Get("Stage_ColorGray"),
                "light-blue" => Strings.Get("Stage_ColorBlue"),
                _ => id,
            };
        }

        /// <summary>
        /// A combo item that pairs a swatch id with its caption; ToString supplies the text the
        /// ComboBox displays.
        /// </summary>
        private sealed class SwatchChoice
        {
            public SwatchChoice(string id, string caption)
            {
                Id = id;
                Caption = caption;
            }

            public string Id { get; }

            public string Caption { get; }

            public override string ToString()
            {
                return Caption;
            }
        }
    }
}
