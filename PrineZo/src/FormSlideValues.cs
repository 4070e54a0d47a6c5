/*
 * Collects presenter-entered values for slide template fields in a modal dialog and writes them
 * back into the supplied field objects. Show builds the dialog, whose constructor lays out one
 * heading per run of fields sharing a slide name, plus a label and text box per field. Each box
 * carries its field in Tag, which RefreshUse and ButtonUse_Click read. Use stays disabled while
 * any required box is blank, and only Use copies trimmed text into the fields, so closing leaves
 * them unchanged.
 */
#pragma warning disable SA1024 // simple = []

using PrineZo.HelpForms;
using PrineZo.UI;


namespace PrineZo;

/// <summary>
/// Enters values for the template fields used by the chosen slides, for one announcements
/// run, before the slideshow is built.
/// </summary>
public partial class FormSlideValues : Form
{
    /// <summary>
    /// A new list holding the caller's field objects, so values written on Use reach the caller's
    /// instances.
    /// </summary>
    private readonly List<SlidePromptField> _prompts;
    private readonly List<TextBox> _boxes = new List<TextBox>();

    /// <summary>
    /// Initializes a new instance of the <see cref="FormSlideValues"/> class.
    /// </summary>
    /// <param name="prompts">The fields to ask for, in slide order.</param>
    public FormSlideValues(IReadOnlyList<SlidePromptField>? prompts)
    {
        _prompts = prompts != null ? prompts.ToList() : new List<SlidePromptField>();
        // Must run before BuildRows, which fills PanelRows, and RefreshUse, which sets ButtonUse.
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        AcceptButton = ButtonUse;
        CancelButton = ButtonClose;
        Text = Strings.Get("SlideValues_Form_Text");
        BuildRows();
        // Runs after BuildRows so that required boxes that start empty disable Use at once.
        RefreshUse();
    }

    /// <summary>
    /// Gathers values for the template fields the chosen slides use.
    /// </summary>
    /// <param name="owner">The owner.</param>
    /// <param name="prompts">The fields to ask for, in slide order.</param>
    /// <returns>True if the presenter agreed to use them; otherwise false.</returns>
    public static bool Show(Form? owner, IReadOnlyList<SlidePromptField>? prompts)
    {
        using FormSlideValues dialog = new FormSlideValues(prompts);
        // The caller reads the entered values from its own fields; the using block disposes the
        // dialog once the modal call returns.
        return OwnedDialog.ShowDialogInFront(owner, dialog) == DialogResult.OK;
    }

    private void BuildRows()
    {
        PanelRows.Controls.Clear();
        // With no fields only a message is shown, no boxes exist, and RefreshUse leaves Use
        // enabled.
        if (_prompts.Count == 0)
        {
            Label empty = new Label
            {
                AutoSize = false,
                Font = new System.Drawing.Font("Segoe UI", 15F),
                ForeColor = RockTheme.Label,
                Location = new System.Drawing.Point(8, 8),
                Size = new System.Drawing.Size(760, 80),
                Text = Strings.Get("SlideValues_Empty"),
            };
            PanelRows.Controls.Add(empty);
            return;
        }

        int top = 8;
        string currentSlideName = string.Empty;
        foreach (SlidePromptField field in _prompts)
        {
            // A heading is added whenever the slide name differs from the previous field's, so
            // fields must arrive grouped by slide or headings repeat.
            if (!string.Equals(currentSlideName, field.SlideName, StringComparison.Ordinal))
            {
                currentSlideName = field.SlideName;
                Label slideLabel = new Label
                {
                    AutoSize = false,
                    Font = new System.Drawing.Font("Segoe UI Semibold", 16F),
                    ForeColor = RockTheme.Label,
                    Location = new System.Drawing.Point(8, top),
                    Size = new System.Drawing.Size(760, 32),
                    Text = field.SlideName,
                };
                PanelRows.Controls.Add(slideLabel);
                // Heading rows take 36 px and field rows 72 px (label, then box at top + 30). For
                // one slide with two fields, top goes 8, 44, 116, 188.
                top += 36;
            }

            string labelText = field.Required ? field.Label + " *" : field.Label;
            Label fieldLabel = new Label
            {
                AutoSize = false,
                Font = new System.Drawing.Font("Segoe UI", 14F),
                ForeColor = RockTheme.Label,
                Location = new System.Drawing.Point(8, top),
                Size = new System.Drawing.Size(760, 28),
                Text = labelText,
            };
            TextBox box = new TextBox
            {
                Font = new System.Drawing.Font("Segoe UI", 14F),
                Location = new System.Drawing.Point(8, top + 30),
                Size = new System.Drawing.Size(760, 32),
                Text = field.Value ?? string.Empty,
                Tag = field,
            };
            LorleVelToolTips.Set(box, "SlideValues_Box_ToolTip");
            box.TextChanged += (_, _) => RefreshUse();
            PanelRows.Controls.Add(fieldLabel);
            PanelRows.Controls.Add(box);
            _boxes.Add(box);
            top += 72;
        }

        // Grows the panel only beyond its designed 470 px; in the two-field example, 196 keeps it
        // at 470. Taller content scrolls inside PanelBody.
        PanelRows.Height = Math.Max(PanelRows.Height, top + 8);
    }

    private void RefreshUse()
    {
        bool allRequiredFilled = true;
        foreach (TextBox box in _boxes)
        {
            // Whitespace-only text counts as empty, matching the trim applied on Use.
            if (box.Tag is SlidePromptField field && field.Required && box.Text.Trim().Length == 0)
            {
                allRequiredFilled = false;
                break;
            }
        }

        ButtonUse.Enabled = allRequiredFilled || _prompts.Count == 0;
    }

    private void ButtonUse_Click(object sender, EventArgs e)
    {
        foreach (TextBox box in _boxes)
        {
            if (box.Tag is SlidePromptField field)
            {
                // Writes into the caller's field objects; this is the dialog's only output besides
                // the result.
                field.Value = box.Text.Trim();
            }
        }

        DialogResult = DialogResult.OK;
        Close();
    }

    private void ButtonHelp_Click(object sender, EventArgs e) =>
        FormGeneralHelp.Show(this, Text, Strings.Get("SlideValues_Help"), manualSection: "Announcements");

    private void ButtonClose_Click(object sender, EventArgs e)
    {
        // Also reached through Esc, since ButtonClose is the CancelButton.
        DialogResult = DialogResult.Cancel;
        Close();
    }
}
