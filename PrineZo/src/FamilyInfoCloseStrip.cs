using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    /// <summary>
    /// The strip under a family-information request in the approval queue: close the request
    /// without approving it, optionally without sending the family an e-mail.
    /// </summary>
    public sealed class FamilyInfoCloseStrip : Panel
    {
        private readonly CheckBox _noEmail = new CheckBox();
        private readonly Button _close = new Button();

        /// <summary>Raised when the person asks to close the request quietly.</summary>
        public event EventHandler CloseRequested;

        public FamilyInfoCloseStrip()
        {
            Height = 48;
            Dock = DockStyle.Bottom;

            _noEmail.Name = "CheckNoEmail";
            _noEmail.Text = Strings.Get("FamilyInfo_CheckNoEmail_Text");
            _noEmail.AutoSize = true;
            _noEmail.Location = new Point(12, 12);

            _close.Name = "ButtonCloseQuiet";
            _close.Text = Strings.Get("FamilyInfo_ButtonCloseQuiet_Text");
            _close.AutoSize = true;
            _close.Location = new Point(320, 8);
            _close.Click += (_, _) => CloseRequested?.Invoke(this, EventArgs.Empty);

            Controls.Add(_noEmail);
            Controls.Add(_close);
        }

        /// <summary>True when closing the request sends the family no e-mail.</summary>
        public bool SendNoEmail
        {
            get => _noEmail.Checked;
            set => _noEmail.Checked = value;
        }

        public bool CloseEnabled
        {
            get => _close.Enabled;
            set => _close.Enabled = value;
        }
    }
}
