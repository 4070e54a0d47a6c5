using System;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.Forms;

/// <summary>
/// FormAboutMinistry — the church's public profile (footer "About Ministry…").
///
/// Shows the church's about text and logo, with a Website line taken from
/// ChurchTenantService. When the demo capture profile is applied, the bundled
/// demo profile is presented instead.
/// </summary>
public partial class FormAboutMinistry : Form
{
    /// <summary>
    /// True only while the picture box holds an image this dialog created and must dispose; the
    /// designer's resource image is never owned.
    /// </summary>
    private bool _ownsLogo;

    public FormAboutMinistry()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);

        if (DemoCaptureMinistry.IsApplied)
        {
            ShowGraceProfile();
        }
        else
        {
            ShowChurchWebsite();
        }

        // Frees a generated demo logo when the dialog closes, since the picture box does not
        // dispose its image.
        FormClosed += (_, _) => ReleaseGraceLogo();
    }

    /// <summary>
    /// Presents the bundled demo profile (capture mode only).
    /// </summary>
    public void ShowGraceProfile()
    {
        TextBoxMinistryAbout.Text = DemoCaptureMinistry.AboutText;

        // Releases any earlier generated logo before replacing it, so calling this twice does not
        // leak the first image.
        ReleaseGraceLogo();
        PictureBoxChurchLogo.Image = DemoCaptureMinistry.CreateAboutMark();
        _ownsLogo = true;
    }

    /// <summary>
    /// Disposes the logo this dialog generated, if any; the designer's logo is left alone.
    /// </summary>
    private void ReleaseGraceLogo()
    {
        if (!_ownsLogo)
        {
            return;
        }
        _ownsLogo = false;
        // The image is detached before disposal so the picture box never paints a disposed image.
        var previous = PictureBoxChurchLogo.Image;
        PictureBoxChurchLogo.Image = null;
        previous?.Dispose();
    }

    /// <summary>
    /// Adds the church's preferred website to the profile text, or replaces the
    /// text's existing "Website:" line. Without a website, a prompt to set one is shown.
    /// </summary>
    private void ShowChurchWebsite()
    {
        string website = string.Empty;
        // Any failure reading the tenant settings falls back to an empty website, which shows the
        // set-website prompt instead.
        try
        {
            website = ChurchTenantService.Instance.PreferredWebsiteUrl ?? string.Empty;
        }
        catch (Exception)
        {
            website = string.Empty;
        }

        string websiteLine = website.Trim().Length == 0
            ? "Website: " + Strings.Get("ChurchSettings_SetWebsite")
            : "Website: " + website.Trim();

        string about = TextBoxMinistryAbout.Text ?? string.Empty;
        // Only the first "Website:" is replaced; the match is case-sensitive.
        int existing = about.IndexOf("Website:", StringComparison.Ordinal);
        if (existing < 0)
        {
            TextBoxMinistryAbout.Text = about.TrimEnd() + "\r\n" + websiteLine;
            return;
        }

        int lineEnd = about.IndexOf('\n', existing);
        if (lineEnd < 0)
        {
            // With no line break after the match, everything from "Website:" to the end of the
            // text is replaced.
            TextBoxMinistryAbout.Text = about[..existing] + websiteLine;
            return;
        }

        // Steps back over a "\r" so a CRLF ending stays intact; for "Website: x\r\nMore", the
        // "\r\nMore" is kept after the new line.
        if (lineEnd > existing && about[lineEnd - 1] == '\r')
        {
            lineEnd--;
        }

        TextBoxMinistryAbout.Text = about[..existing] + websiteLine + about[lineEnd..];
    }

    private void ButtonClose_Click(object sender, EventArgs e)
    {
        Close();
    }
}
