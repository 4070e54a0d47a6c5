using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// The kiosk's phone check-in code: Start opens a single-use session for this kiosk, shows its
    /// QR code on the given picture box and caption, and watches the session every two seconds.
    /// When the church website has checked children in on a parent's phone, their labels print
    /// here and the note callback hears "checked in". The code hides (QrHidden) when it is used,
    /// expires or is dismissed. The context gives the session's kind ("sunday" or "vbs"), event id
    /// and day.
    /// </summary>
    public sealed class PhoneCheckInScreen : IDisposable
    {
        private readonly Control _owner;
        private readonly PictureBox _qr;
        private readonly Label _caption;
        private readonly Action<string> _note;
        private readonly Func<(string Kind, int EventId, string Day)> _context;
        private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 2000 };
        private int _sessionId;
        private long _expiresUnix;
        private bool _busy;
        private bool _disposed;

        public event EventHandler? QrHidden;

        public PhoneCheckInScreen(Control owner, PictureBox qr, Label caption, Action<string> note,
            Func<(string Kind, int EventId, string Day)> context)
        {
            _owner = owner;
            _qr = qr;
            _caption = caption;
            _note = note;
            _context = context;
            _timer.Tick += (_, _) => Poll();
        }

        /// <summary>Opens a new session and shows its code; a code already showing is replaced.</summary>
        public void Start()
        {
            if (_disposed || _owner.IsDisposed)
            {
                return;
            }
            _timer.Stop();
            _sessionId = 0;
            string site = ChurchTenantService.Instance.PreferredWebsiteUrl;
            if (!PhoneCheckInDatabase.Instance.IsEnabled() || site.Length == 0)
            {
                Say(Strings.Get("PhoneCheckIn_OffNote"));
                return;
            }

            (string kind, int eventId, string day) = _context();
            string token = PhoneCheckInRules.NewToken();
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            long expires = now + PhoneCheckInRules.SessionSeconds;
            int id = PhoneCheckInDatabase.Instance.CreateSession(PhoneCheckInRules.TokenHash(token),
                PhoneCheckInRules.KioskId(), string.IsNullOrWhiteSpace(kind) ? "sunday" : kind, eventId, day, now, expires);
            string url = PhoneCheckInRules.PageUrl(site, token);
            if (id <= 0 || url.Length == 0)
            {
                Say(Strings.Get("PhoneCheckIn_OffNote"));
                return;
            }

            _sessionId = id;
            _expiresUnix = expires;
            ShowCode(url);
            _timer.Start();
        }

        /// <summary>Takes the code off the screen; the session is left to expire unused.</summary>
        public void Dismiss()
        {
            Hide();
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            _timer.Stop();
            _timer.Dispose();
            _sessionId = 0;
        }

        private void Poll()
        {
            if (_busy || _disposed || _sessionId <= 0)
            {
                return;
            }
            if (DateTimeOffset.UtcNow.ToUnixTimeSeconds() >= _expiresUnix)
            {
                Hide();
                return;
            }
            _busy = true;
            try
            {
                string? result = PhoneCheckInDatabase.Instance.ReadUsedResult(_sessionId);
                if (result == null)
                {
                    return;
                }
                // A used session ends the code whether or not it carried children.
                Hide();
                var slips = PhoneCheckInRules.ReadSlips(result);
                if (slips.Count == 0)
                {
                    return;
                }
                PhoneCheckInPrint.Print(slips);
                Say(Strings.Get("PhoneCheckIn_CheckedIn"));
            }
            finally
            {
                _busy = false;
            }
        }

        private void ShowCode(string url)
        {
            using QRCoder.QRCodeGenerator generator = new QRCoder.QRCodeGenerator();
            using QRCoder.QRCodeData data = generator.CreateQrCode(url, QRCoder.QRCodeGenerator.ECCLevel.Q);
            using QRCoder.PngByteQRCode qr = new QRCoder.PngByteQRCode(data);
            byte[] png = qr.GetGraphic(8, true);
            using System.IO.MemoryStream stream = new System.IO.MemoryStream(png);
            using Image loaded = Image.FromStream(stream);
            Image old = _qr.Image;
            _qr.Image = new Bitmap(loaded);
            old?.Dispose();
            _qr.Visible = true;
            _caption.Visible = true;
        }

        private void Hide()
        {
            _timer.Stop();
            _sessionId = 0;
            _expiresUnix = 0;
            if (!_qr.IsDisposed)
            {
                Image old = _qr.Image;
                _qr.Image = null;
                old?.Dispose();
                _qr.Visible = false;
            }
            if (!_caption.IsDisposed)
            {
                _caption.Visible = false;
            }
            QrHidden?.Invoke(this, EventArgs.Empty);
        }

        private void Say(string text)
        {
            _note?.Invoke(text);
        }
    }
}
