/*
 * Shows a list of giving funds, headed by an all-funds entry, and for the selected one builds a
 * link and a QR picture. The constructor fills the list from sample values or from the database,
 * then selects the starting fund. It chooses which editor to show: the giving-page address when
 * Stripe giving is on, or the selected fund's outside link. ShowSelection recomputes the link,
 * note and picture from the selection and the visible text box. Copy, save, print and Media
 * Library actions each rebuild the link and the PNG bytes at click time, so they use whatever the
 * box holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// Shows each giving fund's link and its QR picture, to copy, save as a
/// picture, print, or add to the Media Library.
/// </summary>
/// <remarks>
/// With Stripe giving on, the links point at the church's giving page,
/// whose address can be changed from here. Otherwise each fund keeps an
/// outside link, which can be changed from here too.
/// </remarks>
public class FormGivingFundLink : Form
{
    /// <summary>
    /// True only for the Help screenshot window; the save handlers return early and the library
    /// button just shows its success message, so nothing is written.
    /// </summary>
    private readonly bool _sample;
    /// <summary>
    /// Chooses the mode: ApplyMode, Note, CurrentLink and ShowSelection all branch on it.
    /// LoadChurch sets it from the Stripe settings, and the sample always sets it to true.
    /// </summary>
    private bool _stripe;
    /// <summary>
    /// Base address that GivingFundLinks.PageAddress combines with the typed or stored page; stays
    /// empty when the website cannot be read.
    /// </summary>
    private string _website = string.Empty;
    /// <summary>
    /// Outside link for the all-funds entry (fund id 0), kept apart from the per-fund dictionary.
    /// </summary>
    private string _allFundsExternal = string.Empty;
    /// <summary>
    /// Outside links keyed by fund id, copied from the store and kept in step by
    /// ButtonSaveLink_Click, which removes a key when its link is saved empty.
    /// </summary>
    private readonly Dictionary<int, string> _external = new();

    /// <summary>
    /// List item for one fund; ToString returns Name so the ListBox shows the name, and a null name
    /// becomes empty so Heading can test its Length.
    /// </summary>
    private sealed class FundChoice
    {
        public FundChoice(int fundId, string name)
        {
            FundId = fundId;
            Name = name ?? string.Empty;
        }

        public int FundId { get; }
        public string Name { get; }
        public override string ToString() => Name;
    }

    /// <summary>
    /// Both fill methods add the all-funds choice (id 0) first, so index 0 is that entry and the
    /// list is never empty after loading.
    /// </summary>
    private readonly List<FundChoice> _funds = new();

    /// <summary>
    /// Shows the links, already pointing at the given fund. Zero selects
    /// the all-funds entry.
    /// </summary>
    public static void Open(Form owner, int fundId)
    {
        // During a screenshot session the sample window is shown instead, and no church data is
        // loaded.
        if (FormManualScreenshotCapture.IsSessionOpen)
        {
            ShowSample(owner);
            return;
        }

        using FormGivingFundLink form = new(fundId, sample: false);
        // The using declaration disposes the form when Open returns.
        OwnedDialog.Show(owner, form);
    }

    /// <summary>Shows a sample window for the Help manual screenshots.</summary>
    public static void ShowSample(Form? owner)
    {
        // Fund id 2 preselects "Building" in the sample list.
        FormGivingFundLink form = new(2, sample: true);
        ScreenshotSampleWindow.Show(form, owner);
    }

    /// <summary>
    /// Read once by BindList; an id that matches no fund falls back to the all-funds entry.
    /// </summary>
    private readonly int _initialFundId;

    public FormGivingFundLink()
        : this(0, sample: false)
    {
    }

    private FormGivingFundLink(int fundId, bool sample)
    {
        _initialFundId = fundId;
        _sample = sample;
        // Controls must exist before the fill methods write to them.
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        CancelButton = ButtonClose;

        // _loading is still true here, so the SelectedIndexChanged raised inside BindList is
        // ignored and ShowSelection runs once below, after the mode and all fields are set.
        if (_sample)
        {
            FillSample();
        }
        else
        {
            LoadChurch();
        }

        _loading = false;
        ShowSelection();
    }

    /// <summary>
    /// Frees the QR picture, so a form closed at any point leaks
    /// nothing.
    /// </summary>
    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        // The picture is detached before it is disposed, so the PictureBox never holds a disposed
        // image.
        Image? shown = PictureQr.Image;
        PictureQr.Image = null;
        shown?.Dispose();
        base.OnFormClosed(e);
    }

    private void FillSample()
    {
        _stripe = true;
        _website = "https://grace.example.org/";
        // An empty stored page is passed, so the page address comes from the sample website alone.
        TextBoxPage.Text = GivingFundLinks.PageAddress(_website, string.Empty);
        _funds.Add(new FundChoice(0, Strings.GivingLink_AllFunds));
        _funds.Add(new FundChoice(1, "General"));
        _funds.Add(new FundChoice(2, "Building"));
        _funds.Add(new FundChoice(3, "Missions"));
        BindList(_initialFundId);
        ApplyMode();
    }

    private void LoadChurch()
    {
        try
        {
            _website = ChurchTenantService.Instance.PreferredWebsiteUrl ?? string.Empty;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The church website could not be read for a giving link.", ex);
            _website = string.Empty;
        }

        // These database calls are not inside a try, so their exceptions leave the constructor.
        StripeGivingSettings stripe = OfferingDatabase.Instance.GetStripeGivingSettings();
        _stripe = GivingFundLinks.StripeGivingIsOn(stripe.Enabled, stripe.ConnectedAccountId);

        GivingLinkStore stored = OfferingDatabase.Instance.LoadGivingLinks();
        _allFundsExternal = stored.AllFundsExternalUrl ?? string.Empty;
        foreach (KeyValuePair<int, string> item in stored.FundExternalUrls)
        {
            _external[item.Key] = item.Value;
        }

        TextBoxPage.Text = GivingFundLinks.PageAddress(_website, stored.GivingPage);
        _funds.Add(new FundChoice(0, Strings.GivingLink_AllFunds));
        foreach (OfferingDatabase.OfferingFund fund in OfferingDatabase.Instance.GetFunds(false))
        {
            _funds.Add(new FundChoice(fund.FundId, fund.Name ?? string.Empty));
        }

        BindList(_initialFundId);
        ApplyMode();
    }

    private void BindList(int fundId)
    {
        // Selects the index of the last entry whose id matches, or index 0 when none does.
        // Example: ids 0, 1, 2, 3 and fundId 2 select index 2; fundId 9 selects index 0.
        ListFunds.Items.Clear();
        int select = 0;
        for (int i = 0; i < _funds.Count; i++)
        {
            ListFunds.Items.Add(_funds[i]);
            if (_funds[i].FundId == fundId)
            {
                select = i;
            }
        }

        if (ListFunds.Items.Count > 0)
        {
            ListFunds.SelectedIndex = select;
        }
    }

    private void ApplyMode()
    {
        // The page editor and the outside-link editor share the same positions, so exactly one set
        // is visible.
        LabelPage.Visible = _stripe;
        TextBoxPage.Visible = _stripe;
        ButtonSavePage.Visible = _stripe;
        LabelExternal.Visible = !_stripe;
        TextBoxExternal.Visible = !_stripe;
        ButtonSaveLink.Visible = !_stripe;
    }

    private bool _loading = true;

    /// <summary>
    /// Ignores selection changes raised while the constructor is still filling the list.
    /// </summary>
    private void ListFunds_SelectedIndexChanged(object? sender, EventArgs e)
    {
        if (_loading)
        {
            return;
        }

        ShowSelection();
    }

    /// <summary>
    /// Shows the selected fund's link and its picture.
    /// </summary>
    private void ShowSelection()
    {
        FundChoice? fund = Selected();

        // In outside-link mode the fund's stored link is loaded into the box first, because
        // CurrentLink reads the link from that box; switching funds replaces any unsaved typing.
        if (!_stripe && fund is not null)
        {
            TextBoxExternal.Text = fund.FundId == 0
                ? _allFundsExternal
                : _external.GetValueOrDefault(fund.FundId, string.Empty);
        }

        string link = CurrentLink();
        TextBoxLink.Text = link;
        LabelNote.Text = Note(fund, link);
        ShowQr(link);
    }

    /// <summary>
    /// Stripe mode gives the missing-website text for an empty link, else the all-funds note for id
    /// 0 or the Stripe note. Outside-link mode always gives the outside note.
    /// </summary>
    private string Note(FundChoice? fund, string link)
    {
        if (_stripe)
        {
            if (link.Length == 0)
            {
                return Strings.GivingLink_WebsiteMissing;
            }

            return fund is not null && fund.FundId == 0
                ? Strings.GivingLink_AllFundsNote
                : Strings.GivingLink_StripeNote;
        }

        return Strings.GivingLink_TithelyNote;
    }

    /// <summary>
    /// Shows the heading-and-code picture for the link, or nothing when
    /// there is no link.
    /// </summary>
    private void ShowQr(string link)
    {
        // The previous picture is freed before any new one is drawn, so an empty link or a failure
        // leaves the box blank.
        Image? shown = PictureQr.Image;
        PictureQr.Image = null;
        shown?.Dispose();

        if (link.Length == 0)
        {
            return;
        }

        try
        {
            byte[] bytes = GivingFundQr.SlidePng(
                link,
                Heading(),
                Strings.GivingLink_GiveOnline);
            if (bytes.Length == 0)
            {
                return;
            }

            using MemoryStream stream = new(bytes);
            using Image image = Image.FromStream(stream);
            PictureQr.Image = new Bitmap(image);
        }
        catch (Exception ex)
        {
            // Failure is only logged; the picture stays blank and no message is shown.
            SimpleFileLogger.LogError("The giving QR picture could not be drawn.", ex);
        }
    }

    private FundChoice? Selected()
    {
        return ListFunds.SelectedItem is FundChoice choice ? choice : (FundChoice?)null;
    }

    /// <summary>
    /// Falls back to the all-funds label when nothing is selected or the name is empty; used for
    /// the picture heading, file names and the library title.
    /// </summary>
    private string Heading()
    {
        FundChoice? fund = Selected();
        return fund is null || fund.Name.Length == 0
            ? Strings.GivingLink_AllFunds
            : fund.Name;
    }

    /// <summary>
    /// The link the selected fund points to.
    /// </summary>
    private string CurrentLink()
    {
        // Builds from the live text boxes rather than saved values, so unsaved page or link edits
        // affect copy, save, print and library actions.
        FundChoice? fund = Selected();
        if (fund is null)
        {
            return string.Empty;
        }

        if (_stripe)
        {
            string page = GivingFundLinks.PageAddress(_website, TextBoxPage.Text);
            return fund.FundId == 0
                ? GivingFundLinks.AllFundsAddress(page)
                : GivingFundLinks.FundAddress(page, fund.FundId);
        }

        return GivingFundLinks.ExternalAddress(TextBoxExternal.Text);
    }

    private void ButtonSavePage_Click(object? sender, EventArgs e)
    {
        if (_sample)
        {
            return;
        }

        // A null result means the typed page was rejected; nothing is saved.
        string? stored = GivingFundLinks.PageToStore(_website, TextBoxPage.Text);
        if (stored is null)
        {
            OwnedDialog.ShowMessage(this, Strings.GivingLink_BadUrl, Text,
                MessageBoxButtons.OK, MessageBoxIcon.None);
            return;
        }

        if (!OfferingDatabase.Instance.SaveGivingPage(stored, out _))
        {
            OwnedDialog.ShowMessage(this, Strings.GivingLink_SaveFailed, Text,
                MessageBoxButtons.OK, MessageBoxIcon.None);
            return;
        }

        // The box is rewritten from the stored value, then the link, note and picture are
        // refreshed.
        TextBoxPage.Text = GivingFundLinks.PageAddress(_website, stored);
        ShowSelection();
        OwnedDialog.ShowMessage(this, Strings.GivingLink_PageSaved, Text,
            MessageBoxButtons.OK, MessageBoxIcon.None);
    }

    private void ButtonSaveLink_Click(object? sender, EventArgs e)
    {
        if (_sample)
        {
            return;
        }

        FundChoice? fund = Selected();
        if (fund is null)
        {
            return;
        }

        // An empty entry is allowed and clears the link. A non-empty entry that ExternalAddress
        // turns into an empty string is rejected. Example: "   " trims to "" and is saved empty,
        // removing the fund's key.
        string typed = TextBoxExternal.Text.Trim();
        string normal = typed.Length == 0 ? string.Empty : GivingFundLinks.ExternalAddress(typed);
        if (typed.Length > 0 && normal.Length == 0)
        {
            OwnedDialog.ShowMessage(this, Strings.GivingLink_BadUrl, Text,
                MessageBoxButtons.OK, MessageBoxIcon.None);
            return;
        }

        if (!OfferingDatabase.Instance.SaveGivingExternalUrl(fund.FundId, normal, out _))
        {
            OwnedDialog.ShowMessage(this, Strings.GivingLink_SaveFailed, Text,
                MessageBoxButtons.OK, MessageBoxIcon.None);
            return;
        }

        // The in-memory links change only after the database save succeeds, so they match what was
        // stored.
        if (fund.FundId == 0)
        {
            _allFundsExternal = normal;
        }
        else if (normal.Length == 0)
        {
            _external.Remove(fund.FundId);
        }
        else
        {
            _external[fund.FundId] = normal;
        }

        // The box shows the stored form.
        TextBoxExternal.Text = normal;
        ShowSelection();
        OwnedDialog.ShowMessage(this, Strings.GivingLink_LinkSaved, Text,
            MessageBoxButtons.OK, MessageBoxIcon.None);
    }

    private void ButtonCopy_Click(object? sender, EventArgs e)
    {
        string link = CurrentLink();
        if (link.Length == 0)
        {
            OwnedDialog.ShowMessage(this, Strings.GivingLink_NoLink, Text,
                MessageBoxButtons.OK, MessageBoxIcon.None);
            return;
        }

        // Clipboard errors are caught, logged and reported with the save-failed message.
        try
        {
            Clipboard.SetText(link);
            OwnedDialog.ShowMessage(this, Strings.GivingLink_Copied, Text,
                MessageBoxButtons.OK, MessageBoxIcon.None);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The giving link could not be copied.", ex);
            OwnedDialog.ShowMessage(this, Strings.GivingLink_SaveFailed, Text,
                MessageBoxButtons.OK, MessageBoxIcon.None);
        }
    }

    private void ButtonPrintPng_Click(object? sender, EventArgs e)
    {
        SavePng(slide: false);
    }

    private void ButtonSlidePng_Click(object? sender, EventArgs e)
    {
        SavePng(slide: true);
    }

    /// <summary>
    /// Slide chooses SlidePng over PrintPng for both the bytes and the file name; an empty byte
    /// array means no link. With no selection, fund id 0 is used for the name.
    /// </summary>
    private void SavePng(bool slide)
    {
        byte[] png = PictureBytes(slide);
        if (png.Length == 0)
        {
            OwnedDialog.ShowMessage(this, Strings.GivingLink_NoLink, Text,
                MessageBoxButtons.OK, MessageBoxIcon.None);
            return;
        }

        FundChoice? fund = Selected();
        using SaveFileDialog dialog = new()
        {
            Filter = Strings.GivingLink_PngFilter,
            FileName = GivingFundLinks.DownloadName(fund?.FundId ?? 0, Heading(), slide),
        };

        // Cancelling the dialog writes nothing.
        if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
        {
            return;
        }

        try
        {
            File.WriteAllBytes(dialog.FileName, png);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The giving QR picture could not be saved.", ex);
            OwnedDialog.ShowMessage(this, Strings.GivingLink_SaveFailed, Text,
                MessageBoxButtons.OK, MessageBoxIcon.None);
        }
    }

    private void ButtonPrint_Click(object? sender, EventArgs e)
    {
        // Printing always uses the print-layout picture.
        byte[] png = PictureBytes(slide: false);
        if (png.Length == 0)
        {
            OwnedDialog.ShowMessage(this, Strings.GivingLink_NoLink, Text,
                MessageBoxButtons.OK, MessageBoxIcon.None);
            return;
        }

        using PrintDocument document = new() { DocumentName = Strings.GivingLink_PrintTitle };
        // The bytes are decoded inside the handler, so the image lives only for one page event.
        document.PrintPage += (_, args) =>
        {
            if (args.Graphics is null)
            {
                args.HasMorePages = false;
                return;
            }

            using MemoryStream stream = new MemoryStream(png);
            using Image image = Image.FromStream(stream);

            Rectangle bounds = args.MarginBounds;
            // Scales to fit inside the margins without distortion, then centres. Example: margins
            // 650 by 900 at (100, 100) and an image of 1200 by 1600 give scale min(0.5417, 0.5625)
            // = 0.5417, size 650 by 866, left 100 and top 100 + (900 - 866) / 2 = 117.
            float scale = Math.Min((float)bounds.Width / image.Width,
                (float)bounds.Height / image.Height);
            // Math.Max keeps each side at least one pixel.
            int width = Math.Max(1, (int)(image.Width * scale));
            int height = Math.Max(1, (int)(image.Height * scale));
            int left = bounds.Left + (bounds.Width - width) / 2;
            int top = bounds.Top + (bounds.Height - height) / 2;
            args.Graphics.DrawImage(image, new Rectangle(left, top, width, height));
            // The picture fits on one page.
            args.HasMorePages = false;
        };

        using PrintDialog dialog = new()
        {
            Document = document,
            UseEXDialog = true,
        };

        // Cancelling the print dialog prints nothing.
        if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
        {
            return;
        }

        try
        {
            TestRun.TryPrint(document);
        }
        catch (Exception ex)
        {
            // Print errors are logged and reported with the save-failed message.
            SimpleFileLogger.LogError("The giving QR picture could not be printed.", ex);
            OwnedDialog.ShowMessage(this, Strings.GivingLink_SaveFailed, Text,
                MessageBoxButtons.OK, MessageBoxIcon.None);
        }
    }

    /// <summary>
    /// Saves the slide QR picture into the Media Library.
    /// </summary>
    private void ButtonLibrary_Click(object? sender, EventArgs e)
    {
        if (_sample)
        {
            OwnedDialog.ShowMessage(this, Strings.GivingLink_LibrarySaved, Text,
                MessageBoxButtons.OK, MessageBoxIcon.None);
            return;
        }

        byte[] png = PictureBytes(slide: true);
        if (png.Length == 0)
        {
            OwnedDialog.ShowMessage(this, Strings.GivingLink_NoLink, Text,
                MessageBoxButtons.OK, MessageBoxIcon.None);
            return;
        }

        FundChoice? fund = Selected();
        string downloadName = GivingFundLinks.DownloadName(fund?.FundId ?? 0, Heading(), true);
        if (!MediaImagePrep.TryPrepareBytes(downloadName, "image/png", png, out PreparedMediaImage prepared, out _))
        {
            OwnedDialog.ShowMessage(this, Strings.GivingLink_LibraryFailed, Text,
                MessageBoxButtons.OK, MessageBoxIcon.None);
            return;
        }

        string title = Strings.GivingLink_LibraryTitle + " " + Heading();
        // A new object is built so only Title changes; every other field is carried over. Example
        // title: the library title text, a space, then "Building".
        prepared = new PreparedMediaImage
        {
            FileName = prepared.FileName,
            Title = title,
            MimeType = prepared.MimeType,
            Width = prepared.Width,
            Height = prepared.Height,
            ImageData = prepared.ImageData,
            Thumbnail = prepared.Thumbnail,
            Notice = prepared.Notice,
        };

        string user = string.Empty;
        try
        {
            // A failure to read the signed-in name is logged and the save goes on with an empty
            // user.
            user = PrineZo.Security.UserContext.Current?.Username ?? string.Empty;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The signed-in name could not be read for a giving QR picture.", ex);
        }

        // The link is both passed in and rebuilt by the second CurrentLink call; an id above zero
        // counts as success.
        int id = MediaLibraryDatabase.Instance.Add(
            prepared, "Photo", user,
            CurrentLink(), new[] { "giving" }, "File", CurrentLink());

        OwnedDialog.ShowMessage(this,
            id > 0 ? Strings.GivingLink_LibrarySaved : Strings.GivingLink_LibraryFailed,
            Text,
            MessageBoxButtons.OK,
            MessageBoxIcon.None);
    }

    /// <summary>
    /// Shared by the PNG save, print and library actions; returns an empty array when there is no
    /// link.
    /// </summary>
    private byte[] PictureBytes(bool slide)
    {
        string link = CurrentLink();
        if (link.Length == 0)
        {
            return Array.Empty<byte>();
        }

        string heading = Heading();
        string caption = Strings.GivingLink_GiveOnline;
        return slide
            ? GivingFundQr.SlidePng(link, heading, caption)
            : GivingFundQr.PrintPng(link, heading, caption);
    }

    private void ButtonHelp_Click(object? sender, EventArgs e)
    {
        HelpForms.FormGeneralHelp.Show(this, Text, Strings.GivingLink_Help, "Funds", null, null);
    }

    private void ButtonClose_Click(object? sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Disposed in Dispose when disposing is true.
    /// </summary>
    private IContainer? components;
    private RockHeaderBar RockHeaderBar = null!;
    private Label LabelBrand = null!;
    private Label LabelPageTitle = null!;
    private Panel PanelBody = null!;
    private ListBox ListFunds = null!;
    private Label LabelPage = null!;
    private TextBox TextBoxPage = null!;
    private RockPillButton ButtonSavePage = null!;
    private Label LabelExternal = null!;
    private TextBox TextBoxExternal = null!;
    private RockPillButton ButtonSaveLink = null!;
    private Label LabelLink = null!;
    private TextBox TextBoxLink = null!;
    private PictureBox PictureQr = null!;
    private Label LabelNote = null!;
    private RockPillButton ButtonCopy = null!;
    private RockPillButton ButtonPrintPng = null!;
    private RockPillButton ButtonSlidePng = null!;
    private RockPillButton ButtonPrint = null!;
    private RockBottomBar RockBottomBar = null!;
    private RockPillButton ButtonLibrary = null!;
    private RockPillButton ButtonHelp = null!;
    private RockPillButton ButtonClose = null!;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// The outside-link editor starts hidden and the note starts with the Stripe text; the
    /// constructor's ApplyMode and ShowSelection then set the real visibility and text.
    /// </summary>
    private void InitializeComponent()
    {
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        ListFunds = new ListBox();
        LabelPage = new Label();
        TextBoxPage = new TextBox();
        ButtonSavePage = new RockPillButton();
        LabelExternal = new Label();
        TextBoxExternal = new TextBox();
        ButtonSaveLink = new RockPillButton();
        LabelLink = new Label();
        TextBoxLink = new TextBox();
        PictureQr = new PictureBox();
        LabelNote = new Label();
        ButtonCopy = new RockPillButton();
        ButtonPrintPng = new RockPillButton();
        ButtonSlidePng = new RockPillButton();
        ButtonPrint = new RockPillButton();
        RockBottomBar = new RockBottomBar();
        ButtonLibrary = new RockPillButton();
        ButtonHelp = new RockPillButton();
        ButtonClose = new RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        ((ISupportInitialize)PictureQr).BeginInit();
        RockBottomBar.SuspendLayout();
        SuspendLayout();

        // RockHeaderBar
        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.ForeColor = RockTheme.HeaderText;
        RockHeaderBar.Location = new Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(1180, 64);
        RockHeaderBar.TabIndex = 0;

        // LabelBrand
        LabelBrand.BackColor = RockTheme.Header;
        LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(220, 32);
        LabelBrand.TabIndex = 0;
        LabelBrand.Text = Strings.GivingLink_LabelBrand_Text;
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;

        // LabelPageTitle
        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(250, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(900, 36);
        LabelPageTitle.TabIndex = 1;
        LabelPageTitle.Text = Strings.GivingLink_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;

        // PanelBody
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(ListFunds);
        PanelBody.Controls.Add(LabelPage);
        PanelBody.Controls.Add(TextBoxPage);
        PanelBody.Controls.Add(ButtonSavePage);
        PanelBody.Controls.Add(LabelExternal);
        PanelBody.Controls.Add(TextBoxExternal);
        PanelBody.Controls.Add(ButtonSaveLink);
        PanelBody.Controls.Add(LabelLink);
        PanelBody.Controls.Add(TextBoxLink);
        PanelBody.Controls.Add(PictureQr);
        PanelBody.Controls.Add(LabelNote);
        PanelBody.Controls.Add(ButtonCopy);
        PanelBody.Controls.Add(ButtonPrintPng);
        PanelBody.Controls.Add(ButtonSlidePng);
        PanelBody.Controls.Add(ButtonPrint);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(1180, 724);
        PanelBody.TabIndex = 1;

        // ListFunds
        ListFunds.Font = new Font("Segoe UI", 14F);
        ListFunds.IntegralHeight = false;
        ListFunds.Location = new Point(16, 16);
        ListFunds.Name = "ListFunds";
        ListFunds.Size = new Size(300, 560);
        ListFunds.TabIndex = 0;
        ListFunds.SelectedIndexChanged += ListFunds_SelectedIndexChanged;

        // LabelPage
        LabelPage.Font = new Font("Segoe UI", 14F);
        LabelPage.Location = new Point(340, 16);
        LabelPage.Name = "LabelPage";
        LabelPage.Size = new Size(620, 28);
        LabelPage.TabIndex = 1;
        LabelPage.Text = Strings.GivingLink_LabelPage_Text;

        // TextBoxPage
        TextBoxPage.Font = new Font("Segoe UI", 14F);
        TextBoxPage.Location = new Point(340, 48);
        TextBoxPage.Name = "TextBoxPage";
        TextBoxPage.Size = new Size(640, 32);
        TextBoxPage.TabIndex = 2;

        // ButtonSavePage
        ButtonSavePage.CenterText = true;
        ButtonSavePage.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonSavePage.IsLight = true;
        ButtonSavePage.ForeColor = RockTheme.Header;
        ButtonSavePage.Location = new Point(996, 42);
        ButtonSavePage.Name = "ButtonSavePage";
        ButtonSavePage.Size = new Size(160, 48);
        ButtonSavePage.TabIndex = 3;
        ButtonSavePage.Text = Strings.GivingLink_ButtonSavePage_Text;
        ButtonSavePage.Click += ButtonSavePage_Click;

        // LabelExternal
        LabelExternal.Font = new Font("Segoe UI", 14F);
        LabelExternal.Location = new Point(340, 16);
        LabelExternal.Name = "LabelExternal";
        LabelExternal.Size = new Size(620, 28);
        LabelExternal.TabIndex = 4;
        LabelExternal.Text = Strings.GivingLink_LabelExternal_Text;
        LabelExternal.Visible = false;

        // TextBoxExternal
        TextBoxExternal.Font = new Font("Segoe UI", 14F);
        TextBoxExternal.Location = new Point(340, 48);
        TextBoxExternal.Name = "TextBoxExternal";
        TextBoxExternal.Size = new Size(640, 32);
        TextBoxExternal.TabIndex = 5;
        TextBoxExternal.Visible = false;

        // ButtonSaveLink
        ButtonSaveLink.CenterText = true;
        ButtonSaveLink.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonSaveLink.IsLight = true;
        ButtonSaveLink.ForeColor = RockTheme.Header;
        ButtonSaveLink.Location = new Point(996, 42);
        ButtonSaveLink.Name = "ButtonSaveLink";
        ButtonSaveLink.Size = new Size(160, 48);
        ButtonSaveLink.TabIndex = 6;
        ButtonSaveLink.Text = Strings.GivingLink_ButtonSaveLink_Text;
        ButtonSaveLink.Visible = false;
        ButtonSaveLink.Click += ButtonSaveLink_Click;

        // LabelLink
        LabelLink.Font = new Font("Segoe UI", 14F);
        LabelLink.Location = new Point(340, 108);
        LabelLink.Name = "LabelLink";
        LabelLink.Size = new Size(400, 28);
        LabelLink.TabIndex = 7;
        LabelLink.Text = Strings.GivingLink_LabelLink_Text;

        // TextBoxLink
        TextBoxLink.Font = new Font("Segoe UI", 12F);
        TextBoxLink.Location = new Point(340, 140);
        TextBoxLink.Multiline = true;
        TextBoxLink.Name = "TextBoxLink";
        TextBoxLink.ReadOnly = true;
        TextBoxLink.Size = new Size(816, 72);
        TextBoxLink.TabIndex = 8;

        // PictureQr
        PictureQr.BackColor = Color.White;
        PictureQr.BorderStyle = BorderStyle.FixedSingle;
        PictureQr.Location = new Point(340, 228);
        PictureQr.Name = "PictureQr";
        PictureQr.Size = new Size(640, 360);
        PictureQr.SizeMode = PictureBoxSizeMode.Zoom;
        PictureQr.TabIndex = 9;
        PictureQr.TabStop = false;

        // LabelNote
        LabelNote.Font = new Font("Segoe UI", 12F);
        LabelNote.Location = new Point(340, 596);
        LabelNote.Name = "LabelNote";
        LabelNote.Size = new Size(816, 48);
        LabelNote.TabIndex = 10;
        LabelNote.Text = Strings.GivingLink_StripeNote;

        // ButtonCopy
        ButtonCopy.CenterText = true;
        ButtonCopy.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonCopy.IsPrimary = true;
        ButtonCopy.Location = new Point(16, 648);
        ButtonCopy.Name = "ButtonCopy";
        ButtonCopy.Size = new Size(200, 48);
        ButtonCopy.TabIndex = 11;
        ButtonCopy.Text = Strings.GivingLink_ButtonCopy_Text;
        ButtonCopy.Click += ButtonCopy_Click;

        // ButtonPrintPng
        ButtonPrintPng.CenterText = true;
        ButtonPrintPng.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonPrintPng.IsLight = true;
        ButtonPrintPng.ForeColor = RockTheme.Header;
        ButtonPrintPng.Location = new Point(224, 648);
        ButtonPrintPng.Name = "ButtonPrintPng";
        ButtonPrintPng.Size = new Size(280, 48);
        ButtonPrintPng.TabIndex = 12;
        ButtonPrintPng.Text = Strings.GivingLink_ButtonPrintPng_Text;
        ButtonPrintPng.Click += ButtonPrintPng_Click;

        // ButtonSlidePng
        ButtonSlidePng.CenterText = true;
        ButtonSlidePng.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonSlidePng.IsLight = true;
        ButtonSlidePng.ForeColor = RockTheme.Header;
        ButtonSlidePng.Location = new Point(512, 648);
        ButtonSlidePng.Name = "ButtonSlidePng";
        ButtonSlidePng.Size = new Size(280, 48);
        ButtonSlidePng.TabIndex = 13;
        ButtonSlidePng.Text = Strings.GivingLink_ButtonSlidePng_Text;
        ButtonSlidePng.Click += ButtonSlidePng_Click;

        // ButtonPrint
        ButtonPrint.CenterText = true;
        ButtonPrint.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonPrint.IsLight = true;
        ButtonPrint.ForeColor = RockTheme.Header;
        ButtonPrint.Location = new Point(800, 648);
        ButtonPrint.Name = "ButtonPrint";
        ButtonPrint.Size = new Size(160, 48);
        ButtonPrint.TabIndex = 14;
        ButtonPrint.Text = Strings.GivingLink_ButtonPrint_Text;
        ButtonPrint.Click += ButtonPrint_Click;

        // RockBottomBar
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonLibrary);
        RockBottomBar.Controls.Add(ButtonClose);
        RockBottomBar.Controls.Add(ButtonHelp);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.ForeColor = RockTheme.HeaderText;
        RockBottomBar.Location = new Point(0, 788);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(1180, 72);
        RockBottomBar.TabIndex = 2;

        // ButtonLibrary
        ButtonLibrary.CenterText = true;
        ButtonLibrary.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonLibrary.IsLight = true;
        ButtonLibrary.ForeColor = RockTheme.Header;
        ButtonLibrary.Location = new Point(16, 12);
        ButtonLibrary.Name = "ButtonLibrary";
        ButtonLibrary.Size = new Size(340, 48);
        ButtonLibrary.TabIndex = 0;
        ButtonLibrary.Text = Strings.GivingLink_ButtonLibrary_Text;
        ButtonLibrary.Click += ButtonLibrary_Click;

        // ButtonHelp
        ButtonHelp.CenterText = true;
        ButtonHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonHelp.IsDanger = true;
        ButtonHelp.ForeColor = RockTheme.Danger;
        ButtonHelp.Location = new Point(832, 12);
        ButtonHelp.Name = "ButtonHelp";
        ButtonHelp.Size = new Size(120, 48);
        ButtonHelp.TabIndex = 1;
        ButtonHelp.Text = Strings.GivingLink_ButtonHelp_Text;
        ButtonHelp.AccessibleName = Strings.GivingLink_ButtonHelp_AccessibleName;
        ButtonHelp.Click += ButtonHelp_Click;

        // ButtonClose
        ButtonClose.CenterText = true;
        ButtonClose.DialogResult = DialogResult.Cancel;
        ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonClose.IsLight = true;
        ButtonClose.ForeColor = RockTheme.Header;
        ButtonClose.Location = new Point(964, 12);
        ButtonClose.Name = "ButtonClose";
        ButtonClose.Size = new Size(200, 48);
        ButtonClose.TabIndex = 2;
        ButtonClose.Text = Strings.GivingLink_ButtonClose_Text;
        ButtonClose.Click += ButtonClose_Click;

        // FormGivingFundLink
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        CancelButton = ButtonClose;
        ClientSize = new Size(1180, 860);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormGivingFundLink";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = Strings.GivingLink_Form_Text;
        ActiveControl = ListFunds;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        PanelBody.PerformLayout();
        ((ISupportInitialize)PictureQr).EndInit();
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }
}
