/*
 * Shows a ranked list of people for one team position on one date and hands back the one picked.
 * On load, LoadChoices asks RotationDatabase for the ranking and fills _choices and the list box
 * in the same order, so a list index is also an index into _choices. Choose can be reached by the
 * button, by Enter or by a double-click. It copies that entry into PersonId and PersonName and
 * closes with OK; Cancel leaves PersonId at 0.
 */
namespace PrineZo.Forms;

using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

/// <summary>
/// Who to ask next for a team position on a date: the rotation's ranked candidates (free, not
/// blocked out, fit the position; longest since serving first). OK hands back the chosen person
/// as <see cref="PersonId"/> and <see cref="PersonName"/>.
/// </summary>
public sealed class FormRotationSuggest : Form
{
    private readonly ListBox ListBoxCandidates = new ListBox();
    private readonly Label LabelHeading = new Label();
    private readonly Button ButtonChoose = new Button();
    private readonly Button ButtonCancel = new Button();
    /// <summary>
    /// Kept in step with the list box rows, one entry per candidate row. It stays empty when the
    /// list shows only a message row.
    /// </summary>
    private readonly List<RotationChoice> _choices = new List<RotationChoice>();
    private readonly int _teamId;
    private readonly string _builtInKey;
    private readonly DateTime _date;
    private readonly string _position;

    /// <summary>The chosen person's id, or 0 when nobody was chosen.</summary>
    public int PersonId { get; private set; }

    public string PersonName { get; private set; } = string.Empty;

    /// <summary>A positive team id wins over the built-in key (such as "nursery").</summary>
    public FormRotationSuggest(int teamId, string builtInKey, DateTime date, string position)
    {
        _teamId = teamId;
        _builtInKey = builtInKey ?? string.Empty;
        // Only the day counts: the time of day is dropped before both the lookup and the heading.
        _date = date.Date;
        _position = position ?? string.Empty;

        Name = "FormRotationSuggest";
        Text = Strings.Get("Rotation_Suggest");
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MinimizeBox = false;
        MaximizeBox = false;
        ShowInTaskbar = false;
        ClientSize = new Size(620, 500);
        Font = new Font("Segoe UI", 12F);

        LabelHeading.Name = "LabelHeading";
        LabelHeading.Location = new Point(20, 16);
        LabelHeading.Size = new Size(580, 52);
        LabelHeading.Text = string.Format(CultureInfo.CurrentCulture, Strings.Get("RotationSuggest_LabelHeading_Text"),
            _date.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture));

        ListBoxCandidates.Name = "ListBoxCandidates";
        ListBoxCandidates.Location = new Point(20, 76);
        ListBoxCandidates.Size = new Size(580, 340);
        ListBoxCandidates.DoubleClick += (_, _) => Choose();

        ButtonChoose.Name = "ButtonChoose";
        ButtonChoose.Text = Strings.Get("RotationSuggest_ButtonChoose_Text");
        ButtonChoose.Location = new Point(340, 436);
        ButtonChoose.Size = new Size(130, 44);
        ButtonChoose.Click += (_, _) => Choose();

        ButtonCancel.Name = "ButtonCancel";
        ButtonCancel.Text = Strings.Get("RotationSuggest_ButtonCancel_Text");
        ButtonCancel.Location = new Point(480, 436);
        ButtonCancel.Size = new Size(120, 44);
        ButtonCancel.DialogResult = DialogResult.Cancel;

        // Enter runs Choose through this button, so it takes the preselected top candidate unless
        // another row has been picked.
        AcceptButton = ButtonChoose;
        CancelButton = ButtonCancel;
        Controls.AddRange(new Control[] { LabelHeading, ListBoxCandidates, ButtonChoose, ButtonCancel });
        Load += (_, _) => LoadChoices();
    }

    private void LoadChoices()
    {
        // Both are cleared together so their indexes stay aligned on a reload.
        _choices.Clear();
        ListBoxCandidates.Items.Clear();
        List<RotationChoice>? ranked = RotationDatabase.Instance.Suggest(_teamId, _builtInKey, _date, _position);
        // Null means the schedule could not be read; an empty list means nobody is free.
        if (ranked == null || ranked.Count == 0)
        {
            ListBoxCandidates.Items.Add(Strings.Get(ranked == null ? "RotationSuggest_Unavailable" : "RotationSuggest_NoOne"));
            // The message row has no entry in _choices, so Choose is disabled. Its index check
            // also rejects a double-click on that row.
            ButtonChoose.Enabled = false;
            return;
        }
        foreach (RotationChoice choice in ranked)
        {
            _choices.Add(choice);
            // With a last date, the line shows that date and ServesIn90Days through the format
            // text. With none, it shows the never-served text instead.
            string last = choice.LastServed.HasValue
                ? string.Format(CultureInfo.CurrentCulture, Strings.Get("RotationSuggest_LastServed"),
                    choice.LastServed.Value.ToString("MMM d, yyyy", CultureInfo.CurrentCulture), choice.ServesIn90Days)
                : Strings.Get("RotationSuggest_NeverServed");
            ListBoxCandidates.Items.Add(choice.Name + " — " + last);
        }
        // Preselect the first, highest-ranked candidate.
        ListBoxCandidates.SelectedIndex = 0;
    }

    private void Choose()
    {
        int index = ListBoxCandidates.SelectedIndex;
        // Rejects no selection (-1) and any row past the end of _choices, such as the message row
        // at index 0 when _choices is empty.
        if (index < 0 || index >= _choices.Count)
        {
            return;
        }
        PersonId = _choices[index].PersonId;
        PersonName = _choices[index].Name;
        DialogResult = DialogResult.OK;
        Close();
    }
}
