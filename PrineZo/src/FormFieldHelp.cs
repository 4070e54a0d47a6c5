/*
 * Shows one help entry in a fixed dialog. Apply fills the caption, card title, body, safety note
 * and Close label from a FieldHelpText and catalog strings, and stores the entry's URL. Clicking
 * the link opens that URL through the shell, and any launch error appears in an owned message box.
 */
using System.Diagnostics;
using PrineZo.UI;

namespace PrineZo;

public partial class FormFieldHelp : Form
{
    private string _url = "";

    public FormFieldHelp()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        LinkPage.LinkClicked += LinkPage_LinkClicked;
    }

    public void Apply(FieldHelpText text)
    {
        // An empty or whitespace title falls back to the catalog's window label for both caption
        // and card title.
        var title = string.IsNullOrWhiteSpace(text.Title)
            ? FieldHelpCatalog.Ui("window")
            : text.Title;
        Text = title;
        LabelPageTitle.Text = FieldHelpCatalog.Ui("window");
        LabelTitle.Text = title;
        TextBoxBody.Text = text.Body(
            FieldHelpCatalog.Ui("whatHeading"),
            FieldHelpCatalog.Ui("usedHeading"),
            FieldHelpCatalog.Ui("billingHeading"),
            FieldHelpCatalog.Ui("stepsHeading"));
        LabelSafety.Text = text.Safety;
        ButtonClose.Text = FieldHelpCatalog.Ui("close");
        _url = text.Url ?? "";
        // Only https URLs show the link; an empty URL or any other scheme hides it.
        var hasUrl = _url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        LinkPage.Visible = hasUrl;
        LinkPage.Text = hasUrl
            ? string.IsNullOrWhiteSpace(text.UrlLabel) ? FieldHelpCatalog.Ui("link") : text.UrlLabel
            : "";
    }

    private void LinkPage_LinkClicked(object? sender, LinkLabelLinkClickedEventArgs e)
    {
        // Resetting LinkVisited keeps the link in its unvisited colour after each click.
        LinkPage.LinkVisited = false;
        if (string.IsNullOrWhiteSpace(_url))
        {
            return;
        }

        try
        {
            // UseShellExecute hands the URL to the system's default handler, not an executable.
            Process.Start(new ProcessStartInfo(_url) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            OwnedDialog.ShowMessage(this, ex.Message, FieldHelpCatalog.Ui("window"),
                MessageBoxButtons.OK, MessageBoxIcon.None);
        }
    }
}
