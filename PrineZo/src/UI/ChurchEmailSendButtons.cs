using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo.UI;

/// <summary>
/// Sending a transfer file <i>to ourselves</i>.
///
/// <para>
/// When the destination is the church's own address, the two send buttons are hidden and a
/// combined <b>Send and process here</b> one is shown in their place. The decision about our own
/// address is made here, in one place. The callers keep their own filenames and send calls.
/// </para>
/// </summary>
public sealed class ChurchEmailSendButtons
{
    private readonly TextBox _destination;

    /// <summary>The PowerPoint send button.</summary>
    private readonly Control _powerPoint;

    /// <summary>The PDF send button.</summary>
    private readonly Control _pdf;

    /// <summary>The one <b>Send</b> button shown instead.</summary>
    private readonly Control _combined;

    private readonly Func<string> _churchEmail;

    /// <summary>
    /// Where the two send buttons sat when this was built — captured in the constructor.
    ///
    /// <para>
    /// <see cref="_combined"/> takes the whole area of both, using <see cref="Rectangle.Union"/>,
    /// so its caption has the room of both buttons.
    /// </para>
    /// </summary>
    private readonly Rectangle _powerPointSlot;
    private readonly Rectangle _pdfSlot;
    private readonly Rectangle _combinedSlot;

    /// <summary>The combined button's wording.</summary>
    public static string CombinedCaption => Strings.Get("EmailSend_CombinedCaption");

    /// <summary>What the message says after a self-send.</summary>
    public static string CombinedSentMessage => Strings.Get("EmailSend_CombinedSent");

    private bool _allowed = true;

    /// <summary>
    /// Reads the send slots from the controls' <see cref="Control.Bounds"/> as they stand now.
    /// </summary>
    public ChurchEmailSendButtons(
        TextBox destination,
        Control powerPoint,
        Control pdf,
        Control combined,
        Func<string> churchEmail)
    {
        _destination = destination ?? throw new ArgumentNullException(nameof(destination));
        _powerPoint = powerPoint ?? throw new ArgumentNullException(nameof(powerPoint));
        _pdf = pdf ?? throw new ArgumentNullException(nameof(pdf));
        _combined = combined ?? throw new ArgumentNullException(nameof(combined));
        _churchEmail = churchEmail ?? throw new ArgumentNullException(nameof(churchEmail));

        // The slots are read once, here, so the buttons must already be laid out before this
        // object is built.
        _powerPointSlot = powerPoint.Bounds;
        _pdfSlot = pdf.Bounds;
        _combinedSlot = Rectangle.Union(_powerPointSlot, _pdfSlot);

        _combined.Text = CombinedCaption;
        _destination.TextChanged += OnDestinationChanged;
        _destination.VisibleChanged += OnDestinationShown;

        // Filling the box raises TextChanged, which calls Apply. Apply is also called here
        // directly for the case where nothing was filled.
        FillIfBlank();
        Apply();
    }

    /// <summary>A destination that is the church's own address, ignoring case and spacing.</summary>
    public static bool IsChurchAddress(string destination, string churchEmail)
    {
        string candidate = (destination ?? string.Empty).Trim();
        string church = (churchEmail ?? string.Empty).Trim();
        // An empty destination or an empty church email never counts as a match, even when both
        // are empty.
        return candidate.Length > 0 && church.Length > 0
            && string.Equals(candidate, church, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Hides and disables the send buttons while sending is not allowed; re-applying restores
    /// exactly what <see cref="Apply"/> says, so switching back and forth never leaves a
    /// button stuck off.
    /// </summary>
    public void SetAllowed(bool allowed)
    {
        _allowed = allowed;
        Apply();
    }

    /// <summary>Shows <b>Send and process here</b> in place of the two buttons when the
    /// destination is the church's own address, and puts them back otherwise.</summary>
    public void Apply()
    {
        bool toSelf = false;
        try
        {
            // If reading the church email throws, the destination is treated as not the church's,
            // so the two normal buttons show.
            toSelf = IsChurchAddress(_destination.Text, _churchEmail());
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read the church email for the send buttons.", ex);
        }

        _powerPoint.Visible = !toSelf && _allowed;
        _pdf.Visible = !toSelf && _allowed;
        _combined.Visible = toSelf && _allowed;
        // Enabled follows only _allowed, so a hidden button is still enabled while sending is
        // allowed.
        _powerPoint.Enabled = _allowed;
        _pdf.Enabled = _allowed;
        _combined.Enabled = _allowed;

        _combined.Text = CombinedCaption;

        if (toSelf)
        {
            // Unless a layout panel places the buttons, the combined button takes the whole
            // area both send buttons held.
            if (!ParentsPlaceTheButtons())
            {
                _combined.Bounds = _combinedSlot;
            }

            // The combined button covers both slots, so it is brought to the front to be drawn
            // over whichever buttons sit there.
            _combined.BringToFront();
        }
        else if (!ParentsPlaceTheButtons())
        {
            // The two buttons go back to their captured places in case the combined layout or
            // anything else moved them.
            _powerPoint.Bounds = _powerPointSlot;
            _pdf.Bounds = _pdfSlot;
        }
    }

    /// <summary>
    /// True when a parent of the buttons is a layout panel, so the panel decides where the
    /// buttons sit and the captured slots are left out of it.
    /// </summary>
    private bool ParentsPlaceTheButtons() =>
        _powerPoint.Parent is TableLayoutPanel or FlowLayoutPanel
        || _pdf.Parent is TableLayoutPanel or FlowLayoutPanel
        || _combined.Parent is TableLayoutPanel or FlowLayoutPanel;

    /// <summary>
    /// Puts the church's address in the destination box when there is nothing there to be
    /// sending to — but never over a name someone chose. Returns false when neither
    /// the box nor the stored email has an address.
    /// </summary>
    public bool FillIfBlank()
    {
        if (!string.IsNullOrWhiteSpace(_destination.Text))
        {
            return true;
        }

        try
        {
            // A church email made only of spaces is treated as none.
            string churchEmail = (_churchEmail() ?? string.Empty).Trim();
            if (churchEmail.Length > 0)
            {
                _destination.Text = churchEmail;
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read the church email for the destination box.", ex);
        }

        return !string.IsNullOrWhiteSpace(_destination.Text);
    }

    private void OnDestinationShown(object? sender, EventArgs e)
    {
        if (_destination.Visible)
        {
            FillIfBlank();
        }
    }

    private void OnDestinationChanged(object? sender, EventArgs e) => Apply();
}
