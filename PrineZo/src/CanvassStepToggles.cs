/*
 * Shows each outreach mark from CanvassOutreach.Marks as a RockToggle in a wrapping row and
 * exposes the checked set as one string through Steps. The getter formats the keys of checked
 * toggles with CanvassOutreach.Format. The setter parses a value and checks exactly the toggles
 * whose key it contains.
 */
namespace PrineZo;

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

/// <summary>A row of toggles that reads and writes the outreach steps as one value.</summary>
public sealed class CanvassStepToggles : FlowLayoutPanel
{
    /// <summary>
    /// Toggles are keyed by mark, so Steps can map between keys and check states.
    /// </summary>
    private readonly Dictionary<string, RockToggle> _toggles = new();

    public CanvassStepToggles()
    {
        Name = "PanelOutreachSteps";
        FlowDirection = FlowDirection.LeftToRight;
        WrapContents = true;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Margin = new Padding(0, 4, 8, 4);

        foreach (var key in CanvassOutreach.Marks)
        {
            var toggle = new RockToggle
            {
                Name = "ToggleStep" + char.ToUpperInvariant(key[0]) + key[1..],
                Text = Strings.Get(CanvassOutreach.LabelKey(key)),
                Font = new Font("Segoe UI Semibold", 12F),
                Compact = true,
                MinimumSize = new System.Drawing.Size(150, 40),
                Margin = new Padding(0, 2, 12, 2),
            };
            // The tooltip resource key is the label key with "_ToolTip" added.
            LorleVelToolTips.Set(toggle, CanvassOutreach.LabelKey(key) + "_ToolTip", false);
            _toggles[key] = toggle;
            Controls.Add(toggle);
        }
    }

    /// <summary>
    /// The property is hidden from the designer, so the designer neither shows it nor writes it
    /// into form code.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Steps
    {
        get => CanvassOutreach.Format(_toggles.Where(pair => pair.Value.Checked).Select(pair => pair.Key));
        set
        {
            // Keys in the value that are not among the marks are ignored, and every toggle whose
            // key is absent is unchecked.
            var keys = CanvassOutreach.Parse(value);
            foreach (var pair in _toggles)
            {
                pair.Value.Checked = keys.Contains(pair.Key);
            }
        }
    }
}
