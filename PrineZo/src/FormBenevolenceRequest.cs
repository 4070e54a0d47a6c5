using PrineZo.CustomControls;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace PrineZo;

// The benevolence request form. It opens as a modal overlay and is styled like
// the other forms.
//
// It asks who is in need, what kind of help, the date it is needed, how much,
// optional notes, and which fund. The Fund dropdown starts on a blank choice, so
// nothing is chosen for the treasurer. Save records the request and notifies the
// administrator. The decision is made in a separate step.
//
// Files are attached from this computer and handed to the database with the request.
public partial class FormBenevolenceRequest : Form
{
    // The file paths attached to this request. They are read when Save is clicked.
    private readonly List<string> _files = new List<string>();

    // Sample mode, set by ShowSample. Nothing is saved and the database is not touched.
    private bool _sample;

    public FormBenevolenceRequest()
    {
        InitializeComponent();

        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);

        FillKinds();

        // The preferred name is not asked for on this form.
        PersonAsking.ShowPreferred = false;
        PersonAsking.StartPeopleLookup(null, true);

        // A chosen name and a typed name can both trigger this, so history may load twice. Each
        // load replaces the text, so the box shows one list either way.
        PersonAsking.PersonChosen += (_, _) => ShowHistory();

        // Typing a name by hand picks nobody from the list, so the earlier help is
        // looked up once the name is complete, when the name leaves.
        PersonAsking.NamesLeave += (_, _) => ShowHistory();
    }

    // Opens the form and does not return until it is closed.
    public static void Open(IWin32Window owner)
    {
        // Access is checked before the form is built, so a user who is refused never starts the
        // people lookup or reads any data.
        if (!BenevolenceAccess.CanSee())
        {
            OwnedDialog.ShowMessage(Strings.Get("Benevolence_Denied"),
                Strings.Get("BenevolenceRequest_Form_Text"),
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        using (FormBenevolenceRequest form = new FormBenevolenceRequest())
            OwnedDialog.ShowDialogInFront(owner, form);
    }

    // Shows the form filled in with sample data. The form is marked as a sample,
    // so its Shown event, which fills the funds list and the history, does not
    // run over the sample.
    public static void ShowSample(Form owner)
    {
        FormBenevolenceRequest form = new FormBenevolenceRequest();
        form._sample = true;

        form.PersonAsking.ShowPerson(new PeopleDatabase.Person
        {
            PersonId  = 12,
            FirstName = "Ada",
            LastName  = "Brooks",
            CellPhone = "(404) 555-0148",
            Email     = "ada@church.example"
        });
        form.ComboKind.SelectedIndex = 0;
        form.TextAmount.Text = "400.00";
        form.TextNotes.Text  = "October rent is due before Friday.";

        // Real fund names, so the picture shows what the dropdown holds in normal use.
        form.ComboFund.Items.Clear();
        form.ComboFund.Items.Add(Strings.Get("Benevolence_NoFund"));
        form.ComboFund.Items.Add("Benevolence");
        form.ComboFund.SelectedIndex = 1;
        form.ListFiles.Items.Add("utility-bill.pdf");
        form.TextHistory.Text =
            "3/12/2026 — " + Strings.Get("Benevolence_KindGroceries") +
            " — $85.00 — " + Strings.Get("Benevolence_PayGiftCard");

        ScreenshotSampleWindow.Show(form, owner);
    }

    private void FormBenevolenceRequest_Shown(object sender, EventArgs e)
    {
        // Sample mode leaves the funds and history that ShowSample filled in.
        if (_sample)
            return;

        FillFunds();
        ShowHistory();
    }

    // === Filling the drop downs ===

    private void FillKinds()
    {
        ComboKind.Items.Clear();

        foreach (string code in BenevolenceKind.All)
            ComboKind.Items.Add(new KindItem(code));

        // Starting on the first kind means SelectedKind is empty only when there are no kinds at
        // all.
        if (ComboKind.Items.Count > 0 && ComboKind.SelectedIndex < 0)
            ComboKind.SelectedIndex = 0;
    }

    // The treasurer's fund list. The first item is a blank choice, so a request
    // can be saved without a fund.
    private void FillFunds()
    {
        // The current fund is read before the list is cleared, so a refill keeps the treasurer's
        // choice when that fund still exists.
        string current = SelectedFund();

        ComboFund.Items.Clear();
        ComboFund.Items.Add(Strings.Get("Benevolence_NoFund"));

        // If the funds cannot be read, the list holds only the blank choice and the request can
        // still be saved without a fund.
        try
        {
            foreach (OfferingDatabase.OfferingFund fund in OfferingDatabase.Instance.GetFunds(true))
            {
                if (!string.IsNullOrWhiteSpace(fund.Name))
                    ComboFund.Items.Add(fund.Name.Trim());
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Benevolence funds could not be read.", ex);
        }

        // If the earlier fund is no longer listed, or none was chosen, this stays 0, which is the
        // blank choice. Names are matched ignoring case.
        int restored = 0;
        for (int i = 0; i < ComboFund.Items.Count; i++)
        {
            if (string.Equals(ComboFund.Items[i]?.ToString(), current, StringComparison.OrdinalIgnoreCase))
            {
                restored = i;
                break;
            }
        }

        ComboFund.SelectedIndex = restored;
    }

    // === Files ===

    // Attaches files from this computer. They stay in the list until Save is clicked.
    private void ButtonAttach_Click(object sender, EventArgs e)
    {
        if (_sample)
            return;

        using (OpenFileDialog dialog = new OpenFileDialog())
        {
            dialog.Title       = Strings.Get("BenevolenceRequest_ButtonAttach_Text");
            dialog.Filter      = Strings.Get("BenevolenceRequest_FileFilter");
            dialog.Multiselect = true;

            if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
                return;

            foreach (string path in dialog.FileNames)
            {
                string clean = (path ?? string.Empty).Trim();
                // Duplicates are matched on the full trimmed path. Two files with the same name
                // from different folders are both kept, and the list shows the name twice.
                if (clean.Length == 0 || _files.Contains(clean))
                    continue;

                _files.Add(clean);
                ListFiles.Items.Add(System.IO.Path.GetFileName(clean));
            }
        }
    }

    private void ButtonRemoveFile_Click(object sender, EventArgs e)
    {
        // _files and ListFiles are always added to and removed from together, so the same index
        // points to the same file in both. The bounds check covers an empty list and no selection.
        int index = ListFiles.SelectedIndex;
        if (index < 0 || index >= _files.Count)
            return;

        _files.RemoveAt(index);
        ListFiles.Items.RemoveAt(index);
    }

    // === The buttons ===

    private void ButtonSave_Click(object sender, EventArgs e)
    {
        if (_sample)
            return;

        decimal amount;
        // The amount is parsed before the draft is built because the draft holds a decimal. Text
        // that does not parse stops the save here, before any other check.
        if (!BenevolenceRules.TryParseAmount(TextAmount.Text, out amount))
        {
            Tell("BenevolenceRequest_NeedAmount");
            return;
        }

        BenevolenceDraft draft = new BenevolenceDraft
        {
            RecipientPersonId = PersonAsking.PersonId,
            Name        = PersonAsking.DisplayName,
            Phone       = PersonAsking.Phone,
            Email       = PersonAsking.Email,
            Kind        = SelectedKind(),
            NeededOn    = DateNeeded.Value.Date,
            Amount      = amount,
            Notes       = TextNotes.Text,
            Fund        = SelectedFund(),
            Source      = "staff"
        };

        string problem = BenevolenceRules.Validate(draft);
        // Validate returns a short code. Only these three codes stop the save. Any other result
        // goes on to the insert.
        if (problem == "name")
        {
            Tell("BenevolenceRequest_NeedName");
            return;
        }
        if (problem == "kind")
        {
            Tell("BenevolenceRequest_NeedKind");
            return;
        }
        if (problem == "contact")
        {
            Tell("BenevolenceRequest_NeedContact");
            return;
        }

        // An id of zero or less means nothing was stored. The form stays open with its entries and
        // files so the user can try again.
        int id = PrineZoDatabase.Instance.InsertBenevolenceRequest(draft, null, _files);
        if (id <= 0)
        {
            Tell("BenevolenceRequest_NotSaved");
            return;
        }

        // The administrator is notified only after the insert succeeds, so no alert goes out for a
        // request that was not stored.
        BenevolenceDecision.NotifyAdministrator(BenevolenceRules.Summary(draft));

        OwnedDialog.ShowMessage(this, Strings.Get("BenevolenceRequest_Saved"),
            Strings.Get("BenevolenceRequest_Form_Text"),
            MessageBoxButtons.OK, MessageBoxIcon.Information);

        // OK lets the caller tell a save apart from Close, which returns Cancel.
        DialogResult = DialogResult.OK;
        Close();
    }

    private void ButtonHelp_Click(object sender, EventArgs e)
    {
        PrineZo.HelpForms.FormGeneralHelp.Show(this,
            Strings.Get("BenevolenceRequest_Form_Text"),
            Strings.Get("BenevolenceRequest_Help"),
            "Expenses", null, null);
    }

    private void ButtonClose_Click(object sender, EventArgs e)
    {
        Close();
    }

    // === Helpers ===

    // The same person's earlier help, so a second or third request is recognized
    // as one the church is already carrying.
    private void ShowHistory()
    {
        if (_sample)
            return;

        List<BenevolenceAidEntry> aid =
            PrineZoDatabase.Instance.ListBenevolenceHistory(PersonAsking.PersonId, PersonAsking.DisplayName);

        // When there is no earlier help, a message is shown instead of an empty box, and the text
        // from a previous person is replaced.
        if (aid.Count == 0)
        {
            TextHistory.Text = Strings.Get("BenevolenceRequest_NoHistory");
            return;
        }

        StringBuilder sb = new StringBuilder();

        foreach (BenevolenceAidEntry entry in aid)
        {
            if (sb.Length > 0)
                sb.AppendLine();

            // Fixed formats make the history read the same on any machine's culture. For example,
            // an entry of 85 shows as "$85.00".
            sb.Append(entry.AidDate.ToString("M/d/yyyy", CultureInfo.InvariantCulture));
            sb.Append(" — ");
            sb.Append(BenevolenceKind.Label(entry.HelpKind));
            sb.Append(" — ");
            sb.Append(entry.Amount.ToString("C", CultureInfo.GetCultureInfo("en-US")));

            string pay = BenevolencePay.Label(entry.PayMethod);
            if (pay.Length > 0)
            {
                sb.Append(" — ");
                sb.Append(pay);
                // Pay details are shown only after a pay method label and never on their own.
                if (entry.PayDetail.Length > 0)
                {
                    sb.Append(' ');
                    sb.Append(entry.PayDetail);
                }
            }
        }

        TextHistory.Text = sb.ToString();
    }

    private string SelectedKind()
    {
        // With no selection this returns an empty code, which Validate can report as "kind".
        KindItem? item = ComboKind.SelectedItem as KindItem;
        return item == null ? string.Empty : item.Code;
    }

    private string SelectedFund()
    {
        string text = ComboFund.SelectedItem?.ToString() ?? string.Empty;
        // The blank choice is stored as an empty fund, so its screen text never reaches the
        // database.
        return text.Length == 0 || text == Strings.Get("Benevolence_NoFund")
            ? string.Empty : text;
    }

    private void Tell(string key)
    {
        OwnedDialog.ShowMessage(this, Strings.Get(key),
            Strings.Get("BenevolenceRequest_Form_Text"),
            MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    // One assistance category in the drop down. ToString gives the words on screen
    // and Code is what a draft stores.
    private sealed class KindItem
    {
        public KindItem(string code) => Code = code;
        public string Code { get; }
        public override string ToString() => BenevolenceKind.Label(Code);
    }
}
