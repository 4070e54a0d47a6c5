/*
 * Collects a church name and email and drives a two-press hosted sign-up. The first Continue press
 * calls StartSignupAsync and then either finishes at once or opens a checkout page in the browser.
 * A non-empty _churchId turns the next press into polling for the provisioned database.
 * FinishAsync saves the returned secret, may release the shared connection, tests the new
 * connection and closes with OK. ShowSample hands an instance flagged _pictureOnly to
 * ScreenshotSampleWindow, and in that mode Continue does nothing.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using PrineZo.Properties;
using PrineZo.UI;

namespace PrineZo;

public partial class FormHostedSignup : Form
{
    /// <summary>
    /// Empty until StartSignupAsync returns a church id. Once it is set, Continue polls instead of
    /// starting again, and SetBusy keeps the name and email boxes locked.
    /// </summary>
    private string _churchId = string.Empty;
    private string _signupToken = string.Empty;
    /// <summary>
    /// True for the whole Continue handler, including its awaits, so repeated clicks and Close are
    /// ignored while a request is pending.
    /// </summary>
    private bool _busy;
    private bool _pictureOnly;
    /// <summary>
    /// Set by WaitForDatabaseAsync when the database is provisioned but no credentials were sent;
    /// it picks the status text.
    /// </summary>
    private bool _secretsAlreadyIssued;

    /// <summary>When true, the launcher keeps using the database it is already on.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool KeepCurrentDatabase { get; set; }

    public FormHostedSignup()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        ActiveControl = TextBoxChurchName;
    }

    public static void ShowSample(Form owner)
    {
        FormHostedSignup form = new();
        form._pictureOnly = true;
        ScreenshotSampleWindow.Show(form, owner);
    }

    private void FormHostedSignup_Shown(object sender, EventArgs e)
    {
        // Focus is requested again here because the form is only visible once Shown fires.
        ActiveControl = TextBoxChurchName;
        TextBoxChurchName.Focus();
    }

    private async void ButtonContinue_Click(object sender, EventArgs e)
    {
        if (_pictureOnly || _busy)
        {
            return;
        }

        string church = TextBoxChurchName.Text.Trim();
        string email = TextBoxEmail.Text.Trim();
        // Only checks for non-empty text and an '@', so "a@" passes.
        if (church.Length == 0 || email.Length == 0 || !email.Contains('@'))
        {
            LabelStatus.Text = "Type the church name and an email address.";
            // The empty church box gets focus first; otherwise the email box does.
            ActiveControl = church.Length == 0 ? TextBoxChurchName : TextBoxEmail;
            return;
        }

        // Set before the first await so a click that arrives mid-request returns at the guard
        // above.
        _busy = true;
        SetBusy(true);
        try
        {
            // First press: start sign-up and open the payment page. Second press:
            // the payment is done, collect the database credentials.
            if (_churchId.Length == 0)
            {
                LabelStatus.Text = "Contacting LorleVel™…";
                HostedSignupResult? start = await HostedServiceClient.StartSignupAsync(church, email, CancellationToken.None);
                // Failure leaves _churchId empty, so the next press starts sign-up over.
                if (start == null || start.ChurchId.Length == 0)
                {
                    LabelStatus.Text = "LorleVel™ could not start hosted sign-up. Check the internet connection and try again.";
                    return;
                }

                _churchId = start.ChurchId;
                _signupToken = start.SignupToken;

                // The server may provision immediately with a password, in which case payment is
                // skipped.
                if (start.Provisioned && start.Password.Length > 0)
                {
                    await FinishAsync(start);
                    return;
                }

                if (start.CheckoutUrl.Length > 0)
                {
                    // UseShellExecute hands the URL to the default browser.
                    Process.Start(new ProcessStartInfo(start.CheckoutUrl) { UseShellExecute = true });
                    ButtonContinue.Text = "I finished payment";
                    LabelStatus.Text = "A browser page opened for the $60 yearly charge. It starts after the 45-day trial. When that page finishes, press I finished payment.";
                    return;
                }

                LabelStatus.Text = "LorleVel™ did not return a payment page. Press Continue to try again.";
                // Cleared so the next press calls StartSignupAsync again rather than polling.
                _churchId = string.Empty;
                return;
            }

            LabelStatus.Text = "Checking whether the database is ready…";
            HostedSignupResult? done = await WaitForDatabaseAsync();
            if (done == null)
            {
                LabelStatus.Text = _secretsAlreadyIssued
                    ? Strings.Get("HostedSignup_SecretsAlreadyIssued")
                    : "The database is not ready yet. Finish the payment page, then press I finished payment again.";
                return;
            }

            await FinishAsync(done);
        }
        catch (Exception)
        {
            // Any exception only changes the status text; finally still clears the busy state.
            LabelStatus.Text = "LorleVel™ could not finish hosted sign-up. Nothing on this PC was changed.";
        }
        finally
        {
            _busy = false;
            // Runs after _busy is cleared; because _churchId is now set, the text boxes stay
            // disabled.
            SetBusy(false);
        }
    }

    private void ButtonClose_Click(object sender, EventArgs e)
    {
        if (_busy)
        {
            return;
        }

        DialogResult = DialogResult.Cancel;
        Close();
    }

    private async Task FinishAsync(HostedSignupResult result)
    {
        HostedDatabaseSecret secret = result.ToSecret(ChurchTenantService.Instance.ActiveTenantId);
        // KeepCurrentDatabase selects TrySave or TrySaveChoice. If saving fails, the form stays
        // open and no connection is released.
        bool saved = KeepCurrentDatabase ? HostedDatabaseSettings.TrySave(secret)
            : HostedDatabaseSettings.TrySaveChoice(secret);
        if (!saved)
        {
            OwnedDialog.ShowMessage(this,
                "LorleVel™ could not save this on this PC. Nothing was changed.",
                "Hosted by LorleVel™",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
            LabelStatus.Text = "LorleVel™ could not save this on this PC. Nothing was changed.";
            return;
        }

        // Switching to a new hosted database — but not when the launcher chose
        // to keep the database it is already on — drops the channel on the old one.
        if (!KeepCurrentDatabase)
        {
            PrineZoDatabase.ReleaseSharedConnection();
        }

        LabelStatus.Text = "Testing the connection…";
        // The probe runs on the thread pool so the UI stays responsive. A null banner means the
        // connection opened; any text is shown and the form stays open.
        string? banner = await Task.Run(() => DatabaseConnectionProbe.TryOpen(secret.ToConnectionString()));
        if (banner != null)
        {
            LabelStatus.Text = banner;
            return;
        }

        // The website login is shown only when both user and password came back.
        if (result.WebsiteUser.Length > 0 && result.WebsitePassword.Length > 0)
        {
            OwnedDialog.ShowMessage(this,
                string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    Strings.HostedSignup_WebsiteLogin,
                    result.WebsiteUser, result.WebsitePassword),
                Strings.HostedSignup_Form_Text,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>
    /// Returns the first poll that carries a password. The delay also follows the last failed
    /// attempt, so giving up takes 24 × 5 s = 120 s plus request time.
    /// </summary>
    private async Task<HostedSignupResult?> WaitForDatabaseAsync()
    {
        // Two minutes, five seconds apart.
        for (int attempt = 0; attempt < 24; attempt++)
        {
            HostedSignupResult? result = await HostedServiceClient.PollSignupAsync(_churchId, _signupToken, CancellationToken.None);
            if (result != null && result.Provisioned && result.Password.Length > 0)
            {
                return result;
            }

            // The database exists but its credentials were not sent — do not
            // wait out the clock.
            if (result != null && result.Provisioned && !result.SecretsIncluded)
            {
                // Returning null here makes the Continue handler show the secrets-already-issued
                // message.
                _secretsAlreadyIssued = true;
                return null;
            }

            await Task.Delay(TimeSpan.FromSeconds(5));
        }

        return null;
    }

    private void SetBusy(bool busy)
    {
        ButtonContinue.Enabled = !busy;
        ButtonClose.Enabled = !busy;
        // The boxes are editable only when idle and before sign-up starts. For example, idle with
        // an empty _churchId leaves them enabled, and idle after a church id arrives leaves them
        // disabled.
        TextBoxChurchName.Enabled = !busy && _churchId.Length == 0;
        TextBoxEmail.Enabled = !busy && _churchId.Length == 0;
    }
}
