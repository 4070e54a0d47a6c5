/*
 * Sends one follow-up row either as an email with a subject and body or as an SMS with a body
 * only, chosen by the email flag fixed at construction. TrySendEmail and TrySendText build the
 * dialog, pass it to OwnedDialog.Show, then read the private _sent flag that Finish sets just
 * before closing on an accepted send. The Send button starts SendAsync, which checks the input,
 * calls VisitorWelcomeTransport and hands the outcome to Finish. The _busy and _sent flags
 * together decide whether Send is enabled.
 */
using PrineZo.UI;
namespace PrineZo
{
    /// <summary>
    /// Small send form for one follow-up row (email or SMS).
    /// </summary>
    public sealed class FormVisitorFollowUpCompose : Form
    {
        /// <summary>
        /// Follow-up row that supplies the recipient address or phone, the person id, and the name
        /// parts used in the title and the send call.
        /// </summary>
        private readonly VisitorFollowUpItem _row;
        /// <summary>
        /// True for email, false for SMS; it drives whether the subject is shown, the layout
        /// offsets, the input check and which transport call SendAsync makes.
        /// </summary>
        private readonly bool _email;
        private readonly TextBox _subject = new();
        private readonly TextBox _body = new();
        private readonly Label _status = new();
        private readonly RockPillButton _send;
        /// <summary>
        /// Set only by Finish on an accepted send; the static Try methods return it once the dialog
        /// closes, and it keeps Send disabled afterward.
        /// </summary>
        private bool _sent;
        /// <summary>
        /// Re-entry guard so a second click while a send is awaiting does nothing.
        /// </summary>
        private bool _busy;

        private FormVisitorFollowUpCompose(VisitorFollowUpItem row, bool email)
        {
            LorleVelToolTips.Set(_subject, "VisitorFollowUpCompose_Subject_ToolTip");
            LorleVelToolTips.Set(_body, "VisitorFollowUpCompose_Body_ToolTip");
            _row = row;
            _email = email;
            string who = PersonName(row);
            // Title is set before the header is built because the header label copies Text.
            Text = email
                ? string.Format(Strings.Get("VisitorFollowUp_ComposeEmailTitle"), who)
                : string.Format(Strings.Get("VisitorFollowUp_ComposeTextTitle"), who);
            Name = "FormVisitorFollowUpCompose";
            ClientSize = new Size(720, 520);
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = RockTheme.Page;
            Font = new Font("Segoe UI", 11F);

            RockHeaderBar header = new() { Dock = DockStyle.Top, Height = 64 };
            header.Controls.Add(new Label
            {
                Text = Text,
                ForeColor = RockTheme.HeaderText,
                Font = new Font("Segoe UI Semibold", 16F),
                AutoSize = false,
                Bounds = new Rectangle(20, 14, 680, 36),
                TextAlign = ContentAlignment.MiddleLeft
            });

            RockBottomBar bottom = new() { Dock = DockStyle.Bottom, Height = 72 };
            // The click handler discards the task from SendAsync, so the handler returns at once
            // while the send continues.
            _send = MakeButton("ButtonSendFollowUp", Strings.Get("VisitorFollowUp_ComposeSend"),
                "VisitorFollowUp_ComposeSend_ToolTip",
                (_, _) => _ = SendAsync());
            _send.IsPrimary = true;
            _send.ForeColor = Color.White;
            _send.Bounds = new Rectangle(360, 12, 180, 48);
            RockPillButton cancel = MakeButton("ButtonCancelFollowUp", Strings.Get("VisitorFollowUp_Cancel"),
                "VisitorFollowUp_Cancel_ToolTip",
                (_, _) => Close());
            cancel.Bounds = new Rectangle(556, 12, 140, 48);
            bottom.Controls.Add(_send);
            bottom.Controls.Add(cancel);
            // Esc triggers Cancel, which only closes the form and leaves _sent false.
            CancelButton = cancel;

            // The trimmed address or phone is only shown in the To line; SendAsync passes the
            // row's field as stored.
            string to = email ? row.Email.Trim() : row.Phone.Trim();
            Label toLabel = new()
            {
                Text = string.Format(Strings.Get("VisitorFollowUp_ComposeTo"), to),
                Bounds = new Rectangle(20, 16, 680, 28)
            };
            Label subjectLabel = new()
            {
                Text = Strings.Get("VisitorFollowUp_ComposeSubject"),
                Bounds = new Rectangle(20, 52, 200, 24),
                Visible = email
            };
            _subject.Bounds = new Rectangle(20, 78, 680, 32);
            _subject.Visible = email;
            // Without the subject row the message block moves up and the body grows: email puts
            // the label at 122 and a 180-high body at 150 (bottom 330), while SMS puts the label
            // at 56 and a 240-high body at 84 (bottom 324).
            int bodyLabelY = email ? 122 : 56;
            Label bodyLabel = new()
            {
                Name = "LabelComposeMessage",
                Text = Strings.Get("VisitorFollowUp_ComposeMessage"),
                Bounds = new Rectangle(20, bodyLabelY, 680, 24)
            };
            _body.Multiline = true;
            _body.ScrollBars = ScrollBars.Vertical;
            _body.Bounds = new Rectangle(20, bodyLabelY + 28, 680, email ? 180 : 240);
            // Status sits 8 below the body, so at 338 for email and 332 for SMS.
            _status.Bounds = new Rectangle(20, _body.Bottom + 8, 680, 48);
            _status.ForeColor = RockTheme.Label;

            Panel panel = new() { Dock = DockStyle.Fill, BackColor = RockTheme.Page };
            panel.Controls.Add(toLabel);
            panel.Controls.Add(subjectLabel);
            panel.Controls.Add(_subject);
            panel.Controls.Add(bodyLabel);
            panel.Controls.Add(_body);
            panel.Controls.Add(_status);
            // The fill panel is added before the docked bars because WinForms docks the last-added
            // controls first, so header and bottom claim their edges and the panel fills what
            // remains.
            Controls.Add(panel);
            Controls.Add(bottom);
            Controls.Add(header);

            LorleVelToolTips.Attach(this);
            RockMnemonic.Apply(this);
        }

        public static bool TrySendEmail(Form owner, VisitorFollowUpItem row)
        {
            using FormVisitorFollowUpCompose dialog = new(row, email: true);
            OwnedDialog.Show(owner, dialog);
            return dialog._sent;
        }

        public static bool TrySendText(Form owner, VisitorFollowUpItem row)
        {
            using FormVisitorFollowUpCompose dialog = new(row, email: false);
            OwnedDialog.Show(owner, dialog);
            return dialog._sent;
        }

        private async Task SendAsync()
        {
            if (_busy) return;
            string body = _body.Text.Trim();
            string subject = _subject.Text.Trim();
            // The body is required for both kinds and the subject only for email; on a miss the
            // status shows a prompt and nothing is sent or disabled.
            if (body.Length == 0 || (_email && subject.Length == 0))
            {
                _status.Text = Strings.Get("VisitorFollowUp_ComposeNeed");
                return;
            }

            // Busy flag and disabled button are set before the first await, so repeat clicks are
            // ignored until the finally block runs.
            _busy = true;
            _send.Enabled = false;
            try
            {
                string who = PersonName(_row);
                if (_email)
                {
                    // ConfigureAwait(true) resumes on the UI thread, which Finish needs in order
                    // to update the status label or close the form.
                    VisitorWelcomeSendOutcome outcome = await VisitorWelcomeTransport
                        .SendEmailAsync(_row.Email, subject, body, isHtml: false,
                            personId: _row.PersonId, displayName: who, externalRef: "follow-up")
                        .ConfigureAwait(true);
                    Finish(outcome.Accepted, outcome.Detail);
                    return;
                }

                // The SMS path calls the transport synchronously, so there is no await here.
                VisitorWelcomeSendOutcome smsOutcome = VisitorWelcomeTransport
                    .SendSms(_row.Phone, body, personId: _row.PersonId);
                Finish(smsOutcome.Accepted, smsOutcome.Detail);
            }
            finally
            {
                // On success Finish has already set _sent, so Send stays disabled; on failure it
                // is enabled again for another try, and the IsDisposed check skips the button once
                // the closed form has been disposed.
                _busy = false;
                if (!IsDisposed)
                    _send.Enabled = !_sent;
            }
        }

        private void Finish(bool accepted, string detail)
        {
            // A rejected send keeps the form open and shows the transport's detail, or a generic
            // failure text when the detail is blank.
            if (!accepted)
            {
                _status.Text = string.IsNullOrWhiteSpace(detail)
                    ? Strings.Get("VisitorFollowUp_ComposeFailed")
                    : detail;
                return;
            }

            // _sent is set before Close so the static caller reads true once the dialog returns.
            _sent = true;
            Close();
        }

        private static string PersonName(VisitorFollowUpItem row)
        {
            // Null name parts count as empty and the joined result is trimmed, so FirstName "Ann"
            // with a null LastName gives "Ann", and two blank parts fall back to the no-name text.
            string full = ((row.FirstName ?? string.Empty) + " " + (row.LastName ?? string.Empty)).Trim();
            return full.Length > 0 ? full : Strings.Get("VisitorFollowUp_NoName");
        }

        /// <summary>
        /// Shared light pill style for both buttons; the constructor then restyles Send as primary
        /// with white text.
        /// </summary>
        private static RockPillButton MakeButton(string name, string text, string toolTipKey, EventHandler click)
        {
            RockPillButton button = new()
            {
                Name = name,
                Text = text,
                CenterText = true,
                IsLight = true,
                ForeColor = RockTheme.Header,
                Font = new Font("Segoe UI Semibold", 12F)
            };
            LorleVelToolTips.Set(button, toolTipKey);
            button.Click += click;
            return button;
        }
    }
}
