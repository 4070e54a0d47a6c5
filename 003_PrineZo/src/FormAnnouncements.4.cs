namespace PrineZo
{
  using PrineZo.Properties;
  using PrineZo.UI;
  using System;
  using System.Windows.Forms;

  public partial class FormAnnouncements : Form
  {
    private bool TryAnnouncementsDestination(out string email)
    {
      _emailSend.FillIfBlank();
      email = (TextBoxAnnouncementsEmail.Text ?? string.Empty).Trim();
      if (email.Length == 0)
      {
        // Only asked when the box is still empty after FillIfBlank, so a filled-in or remembered
        // address skips the prompt.
        email = Instance.Ask("Email Address", "Enter email address to send announcements to:", "Continue", true);
        // The answer is written back to the box so it is kept for later sends; a null answer
        // leaves the box empty.
        TextBoxAnnouncementsEmail.Text = email ?? string.Empty;
        email = (email ?? string.Empty).Trim();
      }

      // False for a blank or cancelled answer, so callers send nothing.
      return email.Length > 0;
    }
    // ── Event handlers ────────────────────────────────────────────────────────
    private void ButtonCloseAnnouncements_Click(object sender, EventArgs e) => Hide();
    private void PictureBoxCreateAnnouncementsIcon_Click(object sender, EventArgs e) => ButtonCreateAnnouncements_Click(sender, e);
    private void PictureBoxViewAnnouncementsIcon_Click(object sender, EventArgs e) => ButtonViewAnnouncements_Click(sender, e);
    private void PictureBoxEmailAnnouncementsIcon_Click(object sender, EventArgs e) => ButtonEmailAnnouncements_Click(sender, e);

    private void ButtonExportAsPdf_Click(object sender, EventArgs e)
    {
      ExportAnnouncementsAsPdf(null);
    }
    private void PictureBoxExportAsPdf_Click(object sender, EventArgs e) => ButtonExportAsPdf_Click(sender, e);


    /// <summary>
    /// async void, so an exception thrown after the await is not returned to the caller.
    /// </summary>
    private async void ButtonUploadPdfToChurchWebsite_Click(object sender, EventArgs e)
    {
      string pdf = ThisSundayAnnouncementsFile(".pdf");
      if (pdf == null)
      {
        Instance.Ask("No Announcements PDF", "No Announcements PDF found to upload.", "Continue", false);
        return;
      }

      // A date in the file name wins; otherwise the title uses next Sunday from today.
      DateTime eventDate = TryParseAnnouncementsDateFromFileName(pdf)
                           ?? GetNextSunday(DateTime.Today);

      // A date of 7 April 2024 gives "Announcements for Apr 07 2024" under an English culture.
      string title = $"Announcements for {eventDate:MMM dd yyyy}";

      await UploadWeeklyAnnouncement(title, eventDate, pdf);
    }
    private void PictureBoxUploadPdfToChurchWebsite_Click(object sender, EventArgs e) => ButtonUploadPdfToChurchWebsite_Click(sender, e);

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
