/*
 * Enrols a user in code-based second sign-in. The constructor shows a fresh secret as text and as
 * a QR code, then the user types a code from their app. ButtonSave_Click checks that code against
 * the same secret, stores the enrolment with new recovery codes, and swaps PanelSetup for
 * PanelCodes. ButtonSavedCodes_Click closes with OK only after that save, because both handlers
 * share the _saved flag. ShowForUser reports success only when the dialog returned OK and _saved
 * is set. ShowSample builds a copy of the form that cannot save.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QRCoder;
using PrineZo.Security;
using PrineZo.UI;

namespace PrineZo.Forms
{
    public partial class FormSecondSignInSetup : Form
    {
        private readonly int _userId;
        private readonly string _secret;
        private readonly bool _sample;
        private bool _saved;
        private readonly Label _churchSecretLabel;
        private readonly TextBox _churchSecretBox;

        private FormSecondSignInSetup(int userId, string username, string secret, bool memberRole, bool sample)
        {
            _userId = userId;
            _secret = secret;
            _sample = sample;

            InitializeComponent();
            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
            TextBoxKey.Text = secret;

            string issuer = "LorleVel";
            // If the tenant lookup throws or gives a blank name, the issuer falls back to
            // "LorleVel". A display name of "  North " gives "LorleVel North".
            try { string church = ChurchTenantService.Instance.DisplayName; if (!string.IsNullOrWhiteSpace(church)) issuer = "LorleVel " + church.Trim(); }
            catch (Exception) { issuer = "LorleVel"; }
            PictureQr.Image = QrImage(TotpAuthenticator.BuildUri(secret, username, issuer));

            // Hidden boxes never count as chosen, because ButtonSave_Click reads Visible together
            // with Checked.
            CheckSms.Visible = SecondSignInDatabase.TwilioReady && !sample;
            CheckEmail.Visible = memberRole && !sample;

            // TextBoxCodes is shrunk from 280 to 150 pixels high and ButtonSavedCodes is moved up
            // from 420 to 392. This makes room for the church secret label at y 270 and its box at
            // y 346. Both stay hidden until a save reports a newly created church secret.
            TextBoxCodes.Size = new Size(696, 150);
            _churchSecretLabel = new Label { Font = LabelCodes.Font, ForeColor = LabelCodes.ForeColor,
                Location = new Point(16, 270), Size = new Size(696, 72), Visible = false,
                Text = Strings.Get("SecondStep_ChurchSecret_Text") };
            _churchSecretBox = new TextBox { Font = new Font("Segoe UI", 12F), Location = new Point(16, 346),
                ReadOnly = true, Size = new Size(696, 32), Visible = false };
            ButtonSavedCodes.Location = new Point(16, 392);
            PanelCodes.Controls.Add(_churchSecretLabel);
            PanelCodes.Controls.Add(_churchSecretBox);

            if (sample)
            {
                TextBoxCode.Text = string.Empty;
            }
        }

        public static bool ShowForUser(IWin32Window owner, int userId, string username)
        {
            var state = new SecondSignInDatabase().Load(userId);
            // A user with no stored state is treated as a non-member, so the email option stays
            // hidden.
            bool member = state != null && SecondSignInPolicy.IsMemberRole(state.RoleName, state.IsAdmin);
            // The result is true only if the dialog returned OK and the enrolment was saved.
            // Cancelling, or closing the window another way, gives false.
            using (var form = new FormSecondSignInSetup(userId, username, TotpAuthenticator.CreateSecret(), member, false))
                return OwnedDialog.ShowDialogInFront(owner, form) == DialogResult.OK && form._saved;
        }

        public static void ShowSample(Form owner)
        {
            // The key is built from fixed bytes, so the sample QR code is the same on every run.
            string key = TotpAuthenticator.ToBase32(System.Text.Encoding.ASCII.GetBytes("LorleVel sample key!!"));
            var form = new FormSecondSignInSetup(0, "sample", key, true, true);

            // Tutorial-only window: it still renders the real button, but it
            // deliberately cannot Save, Cancel, pair, or write settings.
            form.ButtonSave.Click -= form.ButtonSave_Click;
            form.AcceptButton = null;
            form.CancelButton = null;
            form.ButtonCancel.DialogResult = DialogResult.None;

            // Centre the sample over a visible owner; otherwise centre it on the screen.
            form.ShowInTaskbar = true;
            form.TopMost = true;
            form.StartPosition = FormStartPosition.CenterScreen;
            if (owner != null && !owner.IsDisposed && owner.Visible)
            {
                form.StartPosition = FormStartPosition.Manual;
                // The form is centred on the owner, with Math.Max pinning it to the owner's edge
                // when it is larger. For an owner 1000 wide and a form 776 wide, the left edge is
                // owner.Left + 112.
                form.Location = new Point(
                    owner.Left + Math.Max(0, (owner.Width - form.Width) / 2),
                    owner.Top + Math.Max(0, (owner.Height - form.Height) / 2));
            }

            ScreenshotSampleWindow.Show(form, null);
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            if (_sample) return;
            // Codes are checked against the current UTC time. An empty entry and a wrong code get
            // different messages.
            if (!TotpAuthenticator.Verify(_secret, TextBoxCode.Text, DateTime.UtcNow))
            {
                LabelStatus.Text = string.IsNullOrWhiteSpace(TextBoxCode.Text)
                                    ? Strings.SecondStep_CodeNeeded
                                    : Strings.SecondStep_CodeWrong;
                return;
            }
            var codes = RecoveryCodes.Create();
            bool sms  = CheckSms.Visible   && CheckSms.Checked;
            bool mail = CheckEmail.Visible && CheckEmail.Checked;
            var db = new SecondSignInDatabase();
            if (!db.SaveEnrollment(_userId, _secret, codes, sms, mail))
            {
                LabelStatus.Text = db.SecretMissing ? Strings.Get("SecondStep_SecretMissing") : Strings.SecondStep_NotSaved;
                if (db.CreatedChurchSecret.Length > 0)
                {
                    // PanelCodes is hidden at this point, so the secret controls are moved into
                    // the visible PanelSetup. Adding them there takes them out of PanelCodes.
                    PanelSetup.Controls.Add(_churchSecretLabel);
                    PanelSetup.Controls.Add(_churchSecretBox);
                    _churchSecretLabel.Visible = true; _churchSecretBox.Visible = true;
                    _churchSecretBox.Text = db.CreatedChurchSecret;
                }
                return;
            }
            // This flag must be set before ButtonSavedCodes can close the form with OK.
            _saved = true;
            PanelSetup.Visible = false;
            PanelCodes.Visible = true;
            TextBoxCodes.Text = string.Join(Environment.NewLine, codes);
            if (db.CreatedChurchSecret.Length > 0)
            {
                _churchSecretLabel.Visible = true; _churchSecretBox.Visible = true;
                _churchSecretBox.Text = db.CreatedChurchSecret;
            }
            // Enter now triggers the visible codes button instead of the hidden ButtonSave.
            AcceptButton = ButtonSavedCodes;
        }

        private void ButtonSavedCodes_Click(object sender, EventArgs e)
        {
            if (!_saved && !_sample) return;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private static Bitmap QrImage(string uri)
        {
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(uri, QRCodeGenerator.ECCLevel.Q))
            using (var png = new PngByteQRCode(data))
            {
                byte[] bytes = png.GetGraphic(6, true);
                using (var stream = new System.IO.MemoryStream(bytes))
                using (var original = Image.FromStream(stream))
                    return new Bitmap(original);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This releases the bitmap that QrImage created for the QR code.
                PictureQr.Image?.Dispose();
                components?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
