/*
 * Lists alert mails for one person, one row per non-blank line, and lets the user mark that
 * person's overdue inbox read or just close. ShowForPerson opens a real dialog only for a positive
 * person id with at least one entry. ShowSample builds the same form with id 0 and the sample flag
 * set, so marking read there only closes.
 */
using PrineZo.HelpForms;
using PrineZo.UI;
using System.Globalization;

namespace PrineZo;

/// <summary>Read-only list of overdue alerts.</summary>
public partial class FormOverdueAlertInbox : Form
{
    private readonly int _personId;
    private readonly bool _sample;

    /// <summary>
    /// The constructor is private, so instances come only from ShowForPerson or ShowSample.
    /// </summary>
    private FormOverdueAlertInbox(int personId, IReadOnlyList<string> lines, bool sample)
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        _personId = personId;
        _sample = sample;
        // Blank or whitespace-only lines are dropped, so the list can come up empty even when
        // lines were passed. An inbox entry is a whole alert mail, so each of its lines is a row.
        foreach (string line in lines.SelectMany(entry => (entry ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)))
        {
            if (!string.IsNullOrWhiteSpace(line))
            {
                ListInbox.Items.Add(line);
            }
        }
    }

    public static void ShowForPerson(Form? owner, int personId, IReadOnlyList<string> lines)
    {
        // Each of these cases returns silently with no dialog; for example a person id of 0 or an
        // empty list shows nothing.
        if (owner is null || personId <= 0 || lines is null || lines.Count == 0)
        {
            return;
        }

        using FormOverdueAlertInbox form = new(personId, lines, sample: false);
        // The using declaration disposes the form when this method exits.
        OwnedDialog.Show(owner, form);
    }

    /// <summary>Sample card lines for screenshots.</summary>
    public static void ShowSample(Form? owner)
    {
        string line1 = Strings.Get("Overdue_QueueVisitor") + ": Helen Marlowe (" +
            string.Format(CultureInfo.CurrentCulture, Strings.Get("Overdue_DaysOverdue"), 3) + ")";
        string line2 = Strings.Get("Overdue_QueuePrayer") + ": Alex Rivera (" +
            string.Format(CultureInfo.CurrentCulture, Strings.Get("Overdue_DaysOverdue"), 2) + ")";
        // Id 0 together with sample: true keeps ButtonMarkRead_Click from writing to the database.
        FormOverdueAlertInbox form = new(0, new[] { line1, line2 }, sample: true);
        ScreenshotSampleWindow.Show(form, owner);
    }

    private void ButtonMarkRead_Click(object sender, EventArgs e)
    {
        // Both checks guard the database write; in every case the form still closes afterwards.
        if (!_sample && _personId > 0)
        {
            PrineZoDatabase.Instance.MarkOverdueInboxRead(_personId);
        }

        Close();
    }

    private void ButtonHelp_Click(object sender, EventArgs e)
    {
        // The help title uses the same resource key as the form caption.
        FormGeneralHelp.Show(this, Strings.Get("OverdueInbox_Form_Text"), Strings.Get("OverdueInbox_Help"), "App Settings", null, null);
    }

    private void ButtonClose_Click(object sender, EventArgs e) => Close();
}
