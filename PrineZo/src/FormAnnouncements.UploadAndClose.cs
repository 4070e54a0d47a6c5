/*
 * Uploads the week's announcements PDF to the church website and handles the window's close,
 * icon-click and export actions. The upload button finds this Sunday's PDF and takes its date from
 * the file name, or uses the next Sunday. It builds a title and passes everything to
 * UploadWeeklyAnnouncement. That method checks the website address and key, skips sending during a
 * test run, posts a multipart form, and reports the result through Instance.Ask. Icon clicks
 * forward to the matching button handlers.
 */
namespace PrineZo
{
  using PrineZo.Properties;
  using PrineZo.UI;
  using System;
  using System.Globalization;
  using System.IO;
  using System.Net.Http;
  using System.Net.Http.Headers;
  using System.Threading.Tasks;
  using System.Windows.Forms;

  public partial class FormAnnouncements : Form
  {
    /// <summary>
    /// Returns true with a trimmed address taken from the text box after _emailSend.FillIfBlank, or
    /// else from a prompt. The prompt's answer is written back to the box, and a null answer is
    /// treated as empty, so a cancelled prompt returns false.
    /// </summary>
    private bool TryAnnouncementsDestination(out string email)
    {
      _emailSend.FillIfBlank();
      email = (TextBoxAnnouncementsEmail.Text ?? string.Empty).Trim();
      if (email.Length == 0)
      {
        email = Instance.Ask("Email Address", "Enter email address to send announcements to:", "Continue", true);
        TextBoxAnnouncementsEmail.Text = email ?? string.Empty;
        email = (email ?? string.Empty).Trim();
      }

      return email.Length > 0;
    }
    // ── Event handlers ────────────────────────────────────────────────────────
    private void ButtonCloseAnnouncements_Click(object sender, EventArgs e) => Hide();

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // The shared window only hides when the user closes it, so it can be shown again.
        if (!OwnedDialog.HideOnUserClose(this, _instance, e)) base.OnFormClosing(e);
    }
    /// <summary>
    /// Each icon reuses its button's handler, so clicking the icon or the button does the same
    /// thing.
    /// </summary>
    private void PictureBoxCreateAnnouncementsIcon_Click(object sender, EventArgs e) => ButtonCreateAnnouncements_Click(sender, e);
    private void PictureBoxViewAnnouncementsIcon_Click(object sender, EventArgs e) => ButtonViewAnnouncements_Click(sender, e);
    private void PictureBoxEmailAnnouncementsIcon_Click(object sender, EventArgs e) => ButtonEmailAnnouncements_Click(sender, e);

    private void ButtonExportAsPdf_Click(object sender, EventArgs e)
    {
      ExportAnnouncementsAsPdf(null);
    }
    private void PictureBoxExportAsPdf_Click(object sender, EventArgs e) => ButtonExportAsPdf_Click(sender, e);


    private async void ButtonUploadPdfToChurchWebsite_Click(object sender, EventArgs e)
    {
      // A null result means there is no PDF for this Sunday, so the user is told and nothing is
      // sent.
      string pdf = ThisSundayAnnouncementsFile(".pdf");
      if (pdf == null)
      {
        Instance.Ask("No Announcements PDF", "No Announcements PDF found to upload.", "Continue", false);
        return;
      }

      // When the file name yields no date, the next Sunday counted from today is used. The title
      // then shows that date as a month abbreviation, a two-digit day and a four-digit year in the
      // current culture.
      DateTime eventDate = TryParseAnnouncementsDateFromFileName(pdf)
                           ?? GetNextSunday(DateTime.Today);

      string title = $"Announcements for {eventDate:MMM dd yyyy}";

      await UploadWeeklyAnnouncement(title, eventDate, pdf);
    }
    /// <summary>
    /// Sends the week's announcements PDF, with its title and date, to the church website's
    /// announcements route (the same site address and API key as the other website features), and
    /// tells the user how it went.
    /// </summary>
    private async Task UploadWeeklyAnnouncement(string title, DateTime eventDate, string pdfPath)
    {
      string url = ChurchTenantService.Instance.AnnouncementsApiUrl;
      string key = AnnouncementsKeySync.NormalizeKey(ChurchSecretStore.ReadActive("announcements-api-key"));
      // Both the address and the normalized key must be non-empty, or the user is sent to Edit
      // Church and no request is made.
      if (url.Length == 0 || key.Length == 0)
      {
        Instance.Ask("Church Website Not Set Up",
          "Enter the church website address and the announcements API key on Edit Church. Nothing was sent.");
        return;
      }
      if (!AbsoluteRequestUrl.TryUse(url, "The announcements were not uploaded.", out string problem))
      {
        Instance.Ask("Church Website Not Set Up", problem);
        return;
      }
      // The test-run check comes after the setup checks, so setup problems still show up, but the
      // upload is only logged as blocked.
      if (TestRun.IsActive)
      {
        SimpleFileLogger.LogInfo(Strings.Get("TestRun_UploadBlocked"));
        return;
      }

      try
      {
        // A request that runs past 120 seconds surfaces as a TaskCanceledException, which the
        // filter below catches.
        using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(120) };
        using var form = new MultipartFormDataContent();
        form.Add(new StringContent(title), "title");
        // The invariant culture keeps event_date in year-month-day form whatever the machine's
        // regional settings are.
        form.Add(new StringContent(eventDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)), "event_date");
        // The whole PDF is read into memory. A read failure raises IOException or
        // UnauthorizedAccessException, which the filter below catches.
        var file = new ByteArrayContent(File.ReadAllBytes(pdfPath));
        file.Headers.ContentType = new MediaTypeHeaderValue("application/pdf");
        form.Add(file, "file", Path.GetFileName(pdfPath));
        using var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = form };
        request.Headers.TryAddWithoutValidation("X-API-Key", key);
        request.Headers.TryAddWithoutValidation("User-Agent", "LorleVel-Announcements");
        using HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(true);
        if (response.IsSuccessStatusCode)
        {
          Instance.Ask("Announcements Uploaded", title + " is on the church website.");
        }
        else
        {
          // The response body goes only to the log, while the user sees the status code and reason
          // phrase.
          string answer = await response.Content.ReadAsStringAsync().ConfigureAwait(true);
          SimpleFileLogger.LogWarning("The announcements PDF was refused by the website: "
            + (int)response.StatusCode + " " + answer);
          Instance.Ask("Upload Failed", "The church website answered " + (int)response.StatusCode
            + " (" + response.ReasonPhrase + "). The announcements were not uploaded.");
        }
      }
      catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is IOException
                                 || ex is UnauthorizedAccessException)
      {
        // Only network, timeout and file errors are caught here, and other exception types are not
        // handled in this method.
        SimpleFileLogger.LogWarning("The announcements PDF was not uploaded. " + ex.Message);
        Instance.Ask("Upload Failed", "The announcements were not uploaded: " + ex.Message);
      }
    }
    private void PictureBoxUploadPdfToChurchWebsite_Click(object sender, EventArgs e) => ButtonUploadPdfToChurchWebsite_Click(sender, e);

    protected override void Dispose(bool disposing)
    {
      // Designer components are released only on an explicit dispose, not from a finalizer.
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
