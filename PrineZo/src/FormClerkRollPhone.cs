/*
 * Shows a scannable code for a phone to send pages to, then polls every two seconds and passes
 * each waiting page to a caller-supplied accept function. Begin stores the meeting, user, site and
 * callback, and takes a key. StartCodeAsync then asks the site for a token, checks it against that
 * key, the clock and the meeting, draws the code and starts the timer. Each PollTick fetches
 * pages, counts the accepted ones and sends their ids to ReleaseAsync. Expiry, rejection or a
 * failed call stops polling or changes the status line, and Renew clears the token and issues a
 * fresh code.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    ///  The phone intake, as its own page: the code to scan, then the pages to the list.
    /// </summary>
    public class FormClerkRollPhone : Form
    {
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so PollTick can set labels directly.
        /// </summary>
        private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();

        private IClerkRollCaptureSite _site;
        private System.Func<byte[], bool> _accept;
        /// <summary>
        /// An empty token means there is no live code: PollTick returns at once, and StopForExpiry
        /// and Renew clear it to halt polling.
        /// </summary>
        private string _token = string.Empty;
        private string _key = string.Empty;
        /// <summary>
        /// Expiry in Unix seconds, taken from the token's claim, and set to zero by StopForExpiry.
        /// </summary>
        private long _expiresUnix;
        private int _meetingId;
        private int _userId;
        /// <summary>
        /// Running count of accepted pages across all polls and renewals. Nothing resets it, and it
        /// feeds the status text.
        /// </summary>
        private int _pages;
        /// <summary>
        /// Set for the whole of a poll, so a tick arriving while a poll is still awaiting returns
        /// without starting another.
        /// </summary>
        private bool _busy;

        private System.ComponentModel.IContainer components;
        private ToolTip ToolTipPhone;
        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private Label LabelPageTitle;
        private Panel PanelBody;
        private PictureBox PictureCode;
        private Label LabelNote;
        private Label LabelStatus;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private PrineZo.UI.RockPillButton ButtonRenew;
        private PrineZo.UI.RockPillButton ButtonClose;

        public FormClerkRollPhone()
        {
            InitializeComponent();
            PrineZo.UI.LorleVelToolTips.Attach(this);
            PrineZo.UI.RockMnemonic.Apply(this);
            _timer.Interval = 2000;
            _timer.Tick += PollTick;
        }

        public void Begin(int meetingId, int userId, IClerkRollCaptureSite site, System.Func<byte[], bool> accept)
        {
            _meetingId = meetingId;
            _userId = userId;
            _site = site;
            _accept = accept;
            // The key is stored before StartCodeAsync runs because the token check there reads it.
            // The task is not awaited, so Begin returns at once.
            _key = ClerkRollCaptureWebsite.Key();
            _ = StartCodeAsync();
        }

        /// <summary>
        ///  The page painted with a code and no token, for screen checks.
        /// </summary>
        public static FormClerkRollPhone OpenForScreenCheck()
        {
            FormClerkRollPhone form = new FormClerkRollPhone();
            // Only the code is drawn. With no site or token, PollTick does nothing on this form.
            form.ShowCode("https://example.org/roll-scan/");
            form.LabelStatus.Text = Strings.Get("ClerkRollPhone_StatusWaiting");
            return form;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Stopping before disposing keeps any tick from running after the form closes.
            _timer.Stop();
            _timer.Dispose();
            base.OnFormClosed(e);
        }

        private async System.Threading.Tasks.Task StartCodeAsync()
        {
            if (_site == null)
            {
                return;
            }

            LabelStatus.Text = Strings.Get("ClerkRollPhone_StatusWaiting");
            // ConfigureAwait(true) resumes on the UI thread. The form may have closed during the
            // wait, hence the IsDisposed check.
            ClerkRollCaptureIssue issue = await _site.IssueAsync(_meetingId, _userId).ConfigureAwait(true);
            if (IsDisposed)
            {
                return;
            }

            if (issue == null)
            {
                LabelStatus.Text = Strings.Get("ClerkRollPhone_StatusOffline");
                return;
            }

            // A reply for another meeting is dropped here.
            if (!issue.Ok
                || !ClerkRollCaptureToken.TryRead(
                    issue.Token,
                    _key,
                    System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                    out ClerkRollCaptureClaim claim)
                || claim.MeetingId != _meetingId)
            {
                // StatusLine is given a page count of 0 here. Only "expired" selects the expired
                // text. Any other result, including an unreadable token or a claim for another
                // meeting, shows rejected.
                LabelStatus.Text = Strings.Get(
                    ClerkRollCaptureToken.StatusLine(issue.Status, 0) == "expired"
                        ? "ClerkRollPhone_StatusExpired"
                        : "ClerkRollPhone_StatusRejected");
                return;
            }

            _token = issue.Token;
            _expiresUnix = claim.ExpiresUnix;
            ShowCode(issue.Url);
            _timer.Start();
        }

        private void StopForExpiry()
        {
            _timer.Stop();
            _token = string.Empty;
            _expiresUnix = 0;
            // The old image is detached before it is disposed, so the box never holds a disposed
            // image.
            Image old = PictureCode.Image;
            PictureCode.Image = null;
            old?.Dispose();
            LabelStatus.Text = Strings.Get("ClerkRollPhone_StatusExpired");
        }

        private void ShowCode(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return;
            }

            using QRCoder.QRCodeGenerator generator = new QRCoder.QRCodeGenerator();
            using QRCoder.QRCodeData data = generator.CreateQrCode(url, QRCoder.QRCodeGenerator.ECCLevel.Q);
            using QRCoder.PngByteQRCode qr = new QRCoder.PngByteQRCode(data);
            // ECC level Q lets the code survive roughly a quarter of damaged modules. The drawing
            // uses 8 pixels per module, with a quiet zone.
            byte[] png = qr.GetGraphic(8, true);
            using System.IO.MemoryStream stream = new System.IO.MemoryStream(png);
            using Image loaded = Image.FromStream(stream);
            Image old = PictureCode.Image;
            // A Bitmap copy is taken because an image from FromStream depends on its stream, and
            // the stream is disposed when the method ends.
            PictureCode.Image = new Bitmap(loaded);
            old?.Dispose();
        }

        private async void PollTick(object sender, System.EventArgs e)
        {
            if (_busy || _site == null || _token.Length == 0)
            {
                return;
            }

            // The expiry is checked against the local clock before any network call is made.
            if (!ClerkRollCaptureToken.CodeOpen(
                    _expiresUnix,
                    System.DateTimeOffset.UtcNow.ToUnixTimeSeconds()))
            {
                StopForExpiry();
                return;
            }

            _busy = true;
            // The token is copied so that a Renew during the await cannot change which token the
            // release uses.
            string token = _token;
            try
            {
                ClerkRollCapturePoll poll = await _site.PollAsync(token).ConfigureAwait(true);
                if (IsDisposed)
                {
                    return;
                }

                if (poll == null)
                {
                    LabelStatus.Text = Strings.Get("ClerkRollPhone_StatusOffline");
                    return;
                }

                string state = ClerkRollCaptureToken.StatusLine(poll.Status, poll.Pages.Count);
                if (state == "expired")
                {
                    StopForExpiry();
                    return;
                }

                if (state == "rejected")
                {
                    _timer.Stop();
                    LabelStatus.Text = Strings.Get("ClerkRollPhone_StatusRejected");
                    return;
                }

                // Only ids of pages the callback accepts are collected. Refused pages are not
                // released.
                List<int> taken = new List<int>();
                foreach (ClerkRollCapturePage page in poll.Pages)
                {
                    if (_accept != null && _accept(page.Jpeg))
                    {
                        taken.Add(page.Id);
                        _pages++;
                    }
                }

                if (taken.Count > 0)
                {
                    await _site.ReleaseAsync(token, taken).ConfigureAwait(true);
                }

                // The form may have closed while the release was awaited.
                if (IsDisposed)
                {
                    return;
                }

                // For example, after 3 accepted pages the localized format receives "3"; with
                // none, the waiting text is shown.
                LabelStatus.Text = _pages > 0
                    ? string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Strings.Get("ClerkRollPhone_StatusPages"),
                        _pages.ToString(System.Globalization.CultureInfo.CurrentCulture))
                    : Strings.Get("ClerkRollPhone_StatusWaiting");
            }
            catch (System.Exception)
            {
                // Any failure in the poll or the release shows the offline status, and finally
                // clears _busy so later ticks can run.
                if (!IsDisposed)
                {
                    LabelStatus.Text = Strings.Get("ClerkRollPhone_StatusOffline");
                }
            }
            finally
            {
                _busy = false;
            }
        }

        private void ButtonRenew_Click(object sender, System.EventArgs e)
        {
            // Stopping and clearing the token first makes any tick before the new issue return
            // early. The old code stays shown until ShowCode replaces it.
            _timer.Stop();
            _token = string.Empty;
            _ = StartCodeAsync();
        }

        private void ButtonClose_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the tooltip created in InitializeComponent.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ToolTipPhone = new ToolTip(components);
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelPageTitle = new Label();
            PanelBody = new Panel();
            PictureCode = new PictureBox();
            LabelNote = new Label();
            LabelStatus = new Label();
            RockBottomBar = new PrineZo.UI.RockBottomBar();
            ButtonRenew = new PrineZo.UI.RockPillButton();
            ButtonClose = new PrineZo.UI.RockPillButton();
            RockHeaderBar.SuspendLayout();
            PanelBody.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)PictureCode).BeginInit();
            RockBottomBar.SuspendLayout();
            SuspendLayout();
            //
            // RockHeaderBar
            //
            RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockHeaderBar.Controls.Add(LabelPageTitle);
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            RockHeaderBar.Location = new Point(0, 0);
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(640, 64);
            RockHeaderBar.TabIndex = 0;
            //
            // LabelPageTitle
            //
            LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelPageTitle.Location = new Point(16, 12);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Size = new Size(608, 40);
            LabelPageTitle.TabIndex = 0;
            LabelPageTitle.Text = Strings.ClerkRollPhone_LabelPageTitle_Text;
            LabelPageTitle.TextAlign = ContentAlignment.MiddleLeft;
            //
            // PanelBody
            //
            PanelBody.AutoScroll = false;
            PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            PanelBody.Controls.Add(PictureCode);
            PanelBody.Controls.Add(LabelNote);
            PanelBody.Controls.Add(LabelStatus);
            PanelBody.Dock = DockStyle.Fill;
            PanelBody.Location = new Point(0, 64);
            PanelBody.Name = "PanelBody";
            PanelBody.Size = new Size(640, 484);
            PanelBody.TabIndex = 1;
            //
            // PictureCode
            //
            PictureCode.BackColor = Color.White;
            PictureCode.Location = new Point(200, 12);
            PictureCode.Name = "PictureCode";
            PictureCode.Size = new Size(240, 240);
            PictureCode.SizeMode = PictureBoxSizeMode.Zoom;
            PictureCode.TabIndex = 0;
            PictureCode.TabStop = false;
            //
            // LabelNote
            //
            LabelNote.BackColor = Color.FromArgb(253, 224, 71);
            LabelNote.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelNote.ForeColor = Color.Black;
            LabelNote.Location = new Point(16, 264);
            LabelNote.Name = "LabelNote";
            LabelNote.Size = new Size(608, 96);
            LabelNote.TabIndex = 1;
            LabelNote.Text = Strings.ClerkRollPhone_LabelNote_Text;
            //
            // LabelStatus
            //
            LabelStatus.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelStatus.ForeColor = PrineZo.UI.RockTheme.Label;
            LabelStatus.Location = new Point(16, 372);
            LabelStatus.Name = "LabelStatus";
            LabelStatus.Size = new Size(608, 96);
            LabelStatus.TabIndex = 2;
            LabelStatus.Text = Strings.ClerkRollPhone_StatusWaiting;
            //
            // RockBottomBar
            //
            RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockBottomBar.Controls.Add(ButtonRenew);
            RockBottomBar.Controls.Add(ButtonClose);
            RockBottomBar.Dock = DockStyle.Bottom;
            RockBottomBar.Location = new Point(0, 548);
            RockBottomBar.Name = "RockBottomBar";
            RockBottomBar.Size = new Size(640, 72);
            RockBottomBar.TabIndex = 2;
            //
            // ButtonRenew
            //
            ButtonRenew.CenterText = true;
            ButtonRenew.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonRenew.ForeColor = Color.White;
            ButtonRenew.IsPrimary = true;
            ButtonRenew.Location = new Point(16, 12);
            ButtonRenew.Name = "ButtonRenew";
            ButtonRenew.Size = new Size(240, 48);
            ButtonRenew.TabIndex = 1;
            ButtonRenew.Text = Strings.ClerkRollPhone_ButtonRenew_Text;
            ToolTipPhone.SetToolTip(ButtonRenew, Strings.ClerkRollPhone_ButtonRenew_ToolTip);
            ButtonRenew.Click += ButtonRenew_Click;
            //
            // ButtonClose
            //
            ButtonClose.CenterText = true;
            ButtonClose.DialogResult = DialogResult.Cancel;
            ButtonClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonClose.ForeColor = Color.White;
            ButtonClose.IsPrimary = true;
            ButtonClose.Location = new Point(384, 12);
            ButtonClose.Name = "ButtonClose";
            ButtonClose.Size = new Size(240, 48);
            ButtonClose.TabIndex = 2;
            ButtonClose.Text = Strings.ClerkRollPhone_ButtonClose_Text;
            ToolTipPhone.SetToolTip(ButtonClose, Strings.ClerkRollPhone_ButtonClose_ToolTip);
            ButtonClose.Click += ButtonClose_Click;
            //
            // FormClerkRollPhone
            //
            AcceptButton = ButtonRenew;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScroll = false;
            BackColor = PrineZo.UI.RockTheme.Page;
            CancelButton = ButtonClose;
            ClientSize = new Size(640, 620);
            Controls.Add(PanelBody);
            Controls.Add(RockBottomBar);
            Controls.Add(RockHeaderBar);
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormClerkRollPhone";
            StartPosition = FormStartPosition.CenterParent;
            Text = Strings.ClerkRollPhone_Form_Text;
            RockHeaderBar.ResumeLayout(false);
            PanelBody.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)PictureCode).EndInit();
            RockBottomBar.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
