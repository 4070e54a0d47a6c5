/*
 * Shows a fixed-size dialog where a church fills in contact details and applies for a network join
 * code. The constructor lays the controls out with a running vertical offset and then sizes the
 * window to fit the last row. SendAsync checks the required fields, a plausible email and the
 * agreement box before calling CanvassNetwork.RequestJoinCodeAsync. While the request runs, both
 * buttons are disabled. The dialog closes with OK only when the result reports success; otherwise
 * the status label explains what went wrong.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class FormNetworkJoinRequest : Form
{
    /// <summary>
    /// The input boxes are fields rather than locals because SendAsync reads them again when
    /// building the request.
    /// </summary>
    private readonly TextBox _church = new();
    private readonly TextBox _city = new();
    private readonly TextBox _state = new();
    private readonly TextBox _contact = new();
    private readonly TextBox _role = new();
    private readonly TextBox _email = new();
    private readonly TextBox _phone = new();
    private readonly TextBox _website = new();
    private readonly TextBox _note = new();
    private readonly CheckBox _agree = new();
    private readonly Label _status = new();
    /// <summary>
    /// These are assigned late in the constructor because their vertical position depends on the
    /// offset reached by then.
    /// </summary>
    private readonly RockPillButton _send;
    private readonly RockPillButton _cancel;

    public FormNetworkJoinRequest(CanvassNetwork.JoinRequest prefill)
    {
        Name = "FormNetworkJoinRequest";
        Text = NetworkText.Get("ApplyTitle");
        AutoScaleMode = AutoScaleMode.Dpi;
        Font = new Font("Segoe UI", 12F);
        BackColor = RockTheme.Page;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        // This is only a starting size; the height is set again once every row has been placed.
        ClientSize = new Size(760, 820);

        var intro = new Label
        {
            Name = "LabelApplyIntro",
            Location = new Point(24, 16),
            Size = new Size(712, 56),
            ForeColor = RockTheme.Label,
            Text = NetworkText.Get("ApplyIntro")
        };
        Controls.Add(intro);
        LorleVelToolTips.SetWords(intro, NetworkText.Get("ApplyIntro"));

        // This is the running y offset. Each AddField call moves it down 44 pixels: a 32-pixel box
        // plus a 12-pixel gap.
        var top = 80;
        // The eight rows start at 80, 124, 168 and so on up to 388 for the website. After them,
        // top is 80 + 8 × 44 = 432, where the note row begins.
        AddField(_church, "Church", "FieldChurch", 160, prefill.Church, required: true, ref top);
        AddField(_city, "City", "FieldCity", 120, prefill.City, required: true, ref top);
        AddField(_state, "State", "FieldState", 60, prefill.State, required: true, ref top);
        AddField(_contact, "Contact", "FieldContact", 120, prefill.Contact, required: true, ref top);
        AddField(_role, "Role", "FieldRole", 80, prefill.Role, required: true, ref top);
        AddField(_email, "Email", "FieldEmail", 190, prefill.Email, required: true, ref top);
        AddField(_phone, "Phone", "FieldPhone", 40, prefill.Phone, required: true, ref top);
        // The website is the only single-line field that SendAsync does not require.
        AddField(_website, "Website", "FieldWebsite", 200, prefill.Website, required: false, ref top);

        var noteLabel = FieldLabel("LabelApplyNote", NetworkText.Get("FieldNote"), top);
        _note.Name = "TextBoxApplyNote";
        _note.Multiline = true;
        _note.MaxLength = 500;
        _note.Bounds = new Rectangle(240, top, 496, 72);
        // The note, unlike the fields added through AddField, is not trimmed.
        _note.Text = prefill.Note;
        Controls.Add(noteLabel);
        Controls.Add(_note);
        LorleVelToolTips.SetWords(noteLabel, NetworkText.Get("FieldOptionalTip"));
        LorleVelToolTips.SetWords(_note, NetworkText.Get("FieldOptionalTip"));
        // The note box is 72 tall plus a 12-pixel gap, so from 432 the offset reaches 516 for the
        // agreement box.
        top += 84;

        _agree.Name = "CheckBoxApplyAgree";
        _agree.Text = NetworkText.Get("Agree");
        _agree.Bounds = new Rectangle(24, top, 712, 72);
        _agree.CheckAlign = ContentAlignment.TopLeft;
        _agree.TextAlign = ContentAlignment.TopLeft;
        _agree.ForeColor = RockTheme.Label;
        Controls.Add(_agree);
        LorleVelToolTips.SetWords(_agree, NetworkText.Get("AgreeTip"));
        top += 80;

        _status.Name = "LabelApplyStatus";
        _status.Bounds = new Rectangle(24, top, 712, 56);
        _status.ForeColor = RockTheme.Label;
        Controls.Add(_status);
        LorleVelToolTips.SetWords(_status, NetworkText.Get("ApplyStatusTip"));
        top += 64;

        _send = new RockPillButton
        {
            Name = "ButtonApplySend",
            Text = NetworkText.Get("ApplySend"),
            CenterText = true,
            Font = new Font("Segoe UI Semibold", 12F),
            Bounds = new Rectangle(24, top, 300, 48)
        };
        _cancel = new RockPillButton
        {
            Name = "ButtonApplyCancel",
            Text = NetworkText.Get("ApplyCancel"),
            CenterText = true,
            IsLight = true,
            Font = new Font("Segoe UI Semibold", 12F),
            Bounds = new Rectangle(596, top, 140, 48)
        };
        Controls.Add(_send);
        Controls.Add(_cancel);
        LorleVelToolTips.SetWords(_send, NetworkText.Get("ApplySendTip"));
        LorleVelToolTips.SetWords(_cancel, NetworkText.Get("ApplyCancelTip"));
        // With the agreement at 516, the status label at 596 and the buttons at 660, the height
        // becomes 732. That leaves 24 pixels below the 48-high buttons.
        ClientSize = new Size(760, top + 72);

        // SendAsync catches failures of the network call itself, so they do not escape this async
        // event handler.
        _send.Click += async (_, _) => await SendAsync();
        _cancel.Click += (_, _) => { DialogResult = DialogResult.Cancel; Close(); };
        // This lets Escape trigger the same cancel path as clicking the button.
        CancelButton = _cancel;

        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        // Focus goes to the contact box when it is empty after prefill; otherwise it goes to the
        // church box.
        Shown += (_, _) => (_contact.Text.Length == 0 ? _contact : _church).Focus();
    }

    private void AddField(TextBox box, string id, string wordKey, int maxLength, string value, bool required, ref int top)
    {
        var label = FieldLabel("LabelApply" + id, NetworkText.Get(wordKey), top);
        box.Name = "TextBoxApply" + id;
        box.MaxLength = maxLength;
        box.Bounds = new Rectangle(240, top, 496, 32);
        // A null prefill value becomes an empty box, and surrounding spaces are dropped.
        box.Text = (value ?? string.Empty).Trim();
        Controls.Add(label);
        Controls.Add(box);
        // The required flag only picks the tooltip wording; the actual enforcement happens in
        // SendAsync.
        var tip = NetworkText.Get(required ? "FieldTip" : "FieldOptionalTip");
        LorleVelToolTips.SetWords(label, tip);
        LorleVelToolTips.SetWords(box, tip);
        top += 44;
    }

    private static Label FieldLabel(string name, string text, int top)
    {
        return new Label
        {
            Name = name,
            Text = text,
            Bounds = new Rectangle(24, top, 208, 32),
            TextAlign = ContentAlignment.MiddleLeft,
            ForeColor = RockTheme.Label
        };
    }

    /// <summary>
    /// A loose check only: it refuses the obviously wrong before anyone waits on a network
    /// round trip.
    /// </summary>
    private static bool LooksLikeEmail(string text)
    {
        try
        {
            return text.Length > 3 && new MailAddress(text).Address == text;
        }
        catch (FormatException)
        {
            return false;
        }
    }

    private async Task SendAsync()
    {
        // Whitespace-only text counts as missing. The email is checked separately, while the
        // website and note are not checked.
        var contactable = new[] { _church, _city, _state, _contact, _role, _phone }.All(b => b.Text.Trim().Length > 0)
                          && LooksLikeEmail(_email.Text.Trim());
        // Missing fields and an unchecked agreement produce the same message.
        if (!contactable || !_agree.Checked)
        {
            _status.Text = NetworkText.Get("ApplyMissing");
            return;
        }

        // Disabling both buttons stops a second submission while the first is still in flight.
        _send.Enabled = false;
        _cancel.Enabled = false;
        _status.Text = NetworkText.Get("Working");
        try
        {
            // Values are sent as typed, without the trimming used in the check above.
            var result = await CanvassNetwork.RequestJoinCodeAsync(new CanvassNetwork.JoinRequest
            {
                Church = _church.Text,
                City = _city.Text,
                State = _state.Text,
                Contact = _contact.Text,
                Role = _role.Text,
                Email = _email.Text,
                Phone = _phone.Text,
                Website = _website.Text,
                Note = _note.Text,
                Agree = _agree.Checked
            });
            // The window can still be closed from its title bar during the await. If that has
            // disposed the form, no control is touched afterwards.
            if (IsDisposed)
            {
                return;
            }

            if (result.Ok)
            {
                // The caller learns of success through DialogResult.
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                // On refusal, the result's own message is shown so the user can correct the entry
                // and send again.
                _status.Text = result.Message;
            }
        }
        catch (Exception ex)
        {
            // Any exception is logged, and the user sees only a generic could-not-reach text.
            SimpleFileLogger.LogWarning("Outreach network join code application did not finish.", ex);
            if (!IsDisposed)
            {
                _status.Text = NetworkText.Get("CouldNotReach");
            }
        }
        finally
        {
            // The buttons are re-enabled after every outcome, so a failed attempt can be retried.
            if (!IsDisposed)
            {
                _send.Enabled = true;
                _cancel.Enabled = true;
            }
        }
    }
}
