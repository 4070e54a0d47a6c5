/*
 * Builds a fixed dialog in which a signed-in user files a bug report or a feature request, adds
 * screenshots to three slots and mails the result to developers listed in the database. The
 * constructor creates every control, fills the read-only identity box and calls LayoutFields.
 * LayoutFields takes design rectangles from FeedbackReportLayout.Arrange, scales them, shows the
 * bug-only fields only for Bug and refreshes the strip through UpdateShots. CaptureInto and
 * BrowseInto both end in StoreShot, which writes a temporary PNG and keeps it with its bitmap in
 * _shots. SendReport composes the message, sends it to each recipient, records the outcome with
 * TryStore, and writes a local copy with SaveCopy when the mail was not delivered.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using PrineZo.UI;

namespace PrineZo;

/// <summary>
/// Report a bug or request a feature. Collects a short description, up to three screenshots, and a
/// block of identifying detail (app version, Windows version, church, signed-in user), then emails
/// the developers configured for this database.
///
/// Layout lives in <see cref="FeedbackReportLayout"/> so it can be checked without a display.
/// </summary>
// The form is laid out on a fixed design canvas at 96 dpi and placed with absolute design-pixel
// positions through LayoutDpi()/Scaled(). OnDpiChanged re-lays the controls if the form moves
// between monitors of different DPI.
public sealed class FormFeedbackReport : Form
{
    /// <summary>Design size at 96 dpi; <see cref="ClientSize"/> is set to this in the constructor.</summary>
    public const int DesignWidth = 1120;
    /// <summary>
    /// Design height at 96 dpi. LayoutDpi starts scaling only when the client height goes past 634,
    /// which is a little above this value.
    /// </summary>
    public const int DesignHeight = 626;

    // A sample window is only shown for screenshots; sending does nothing.
    private readonly bool _sample;

    // True while the messages are being sent, so a second press of Send is ignored.
    private bool _sending;

    /// <summary>
    /// Each label and field pair is placed by LayoutFields. The steps and expected pairs are hidden
    /// whenever Feature is selected.
    /// </summary>
    private readonly Label _typeLabel;
    private readonly ComboBox _type;
    private readonly Label _titleLabel;
    private readonly TextBox _title;
    private readonly Label _descriptionLabel;
    private readonly TextBox _description;
    private readonly Label _stepsLabel;
    private readonly TextBox _steps;
    private readonly Label _expectedLabel;
    private readonly TextBox _expected;
    /// <summary>
    /// Fills the space between the header and the bottom bar and holds every field and slot
    /// control. Auto-scroll is off, so nothing placed here can be scrolled into view.
    /// </summary>
    private readonly Panel _content;

    private readonly Label _shotsLabel;
    private readonly PrineZo.UI.RockPillButton _capture;
    private readonly PrineZo.UI.RockPillButton _browse;
    /// <summary>
    /// Three fixed slots. Slot i shows _shots[i] only while i is below the shot count, so shots
    /// always fill the leading slots.
    /// </summary>
    private readonly ShotSlot[] _slots;
    private readonly Label _reminder;

    private readonly Label _infoLabel;
    /// <summary>
    /// Read-only text that shows the identity details the report will carry.
    /// </summary>
    private readonly TextBox _info;

    // Each shot keeps its bitmap and the temporary file it was written to.
    private readonly List<Shot> _shots = new List<Shot>();

    /// <summary>
    /// Passing sample true builds a window that looks like the real one, but SendReport returns at
    /// once. Capture and browse still work.
    /// </summary>
    public FormFeedbackReport(bool sample = false)
    {
        PrineZo.UI.LorleVelToolTips.Attach(this);
        _sample = sample;

        Text = Strings.Feedback_Form_Text;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        // The client area starts at the design size. LayoutDpi compares the later height with its
        // threshold to decide whether placements are scaled.
        ClientSize = new Size(DesignWidth, DesignHeight);
        BackColor = RockTheme.Page;
        Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);

        // The header labels use their raw positions directly. LayoutFields never re-places them.
        RockHeaderBar header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64 };
        header.Controls.Add(new Label
        {
            AutoSize = false,
            Location = new Point(20, 16),
            Size = new Size(220, 32),
            ForeColor = RockTheme.HeaderText,
            BackColor = RockTheme.Header,
            Font = PillFont(16F),
            TextAlign = ContentAlignment.MiddleLeft,
            Text = Strings.Feedback_LabelBrand_Text
        });
        header.Controls.Add(new Label
        {
            AutoSize = false,
            Location = new Point(250, 12),
            Size = new Size(846, 40),
            ForeColor = RockTheme.HeaderText,
            BackColor = RockTheme.Header,
            Font = PillFont(16F),
            TextAlign = ContentAlignment.MiddleRight,
            Text = Strings.Feedback_LabelPageTitle_Text
        });

        _content = new Panel
        {
            Dock = DockStyle.Fill,
            AutoScroll = false,
            BackColor = RockTheme.Page
        };

        _typeLabel = NewLabel(Strings.Feedback_LabelType_Text);
        _type = NewCombo();
        PrineZo.UI.LorleVelToolTips.Set(_type, "FeedbackReport_Type_ToolTip", false);
        _type.Items.Add(Strings.Feedback_TypeBug);
        _type.Items.Add(Strings.Feedback_TypeFeature);
        // Bug is the default. Index 1 is Feature, and LayoutFields and SendReport both test for !=
        // 1, so any other index is treated as Bug.
        _type.SelectedIndex = 0;
        // Switching the type re-lays the fields, so the steps and expected boxes appear or
        // disappear at once.
        _type.SelectedIndexChanged += (_, _) => LayoutFields();

        _titleLabel = NewLabel(Strings.Feedback_LabelTitle_Text);
        _title = NewLine();
        PrineZo.UI.LorleVelToolTips.Set(_title, "FeedbackReport_Title_ToolTip", false);
        _descriptionLabel = NewLabel(Strings.Feedback_LabelDescription_Text);
        _description = NewBlock();
        PrineZo.UI.LorleVelToolTips.Set(_description, "FeedbackReport_Description_ToolTip", false);
        _stepsLabel = NewLabel(Strings.Feedback_LabelSteps_Text);
        _steps = NewBlock();
        PrineZo.UI.LorleVelToolTips.Set(_steps, "FeedbackReport_Steps_ToolTip", false);
        _expectedLabel = NewLabel(Strings.Feedback_LabelExpected_Text);
        _expected = NewBlock();
        PrineZo.UI.LorleVelToolTips.Set(_expected, "FeedbackReport_Expected_ToolTip", false);

        _shotsLabel = NewLabel(Strings.Feedback_LabelShots_Text);
        _capture = new PrineZo.UI.RockPillButton
        {
            Name = "ButtonCapture",
            Text = Strings.Feedback_ButtonCapture_Text,
            CenterText = true,
            Font = PillFont(15F)
        };
        PrineZo.UI.LorleVelToolTips.Set(_capture, "FeedbackReport_ButtonCapture_ToolTip", false);
        // An index of -1 asks for a new shot. A slot's Retake passes its own index so that shot is
        // replaced instead.
        _capture.Click += (_, _) => CaptureInto(-1);
        _browse = new PrineZo.UI.RockPillButton
        {
            Name = "ButtonBrowse",
            Text = Strings.Feedback_ButtonBrowse_Text,
            CenterText = true,
            Font = PillFont(15F)
        };
        PrineZo.UI.LorleVelToolTips.Set(_browse, "FeedbackReport_ButtonBrowse_ToolTip", false);
        _browse.Click += (_, _) => BrowseInto(-1);

        // The slots are built once. Each slot's buttons call Retake and Remove with a fixed index,
        // which means whatever shot sits at that position in _shots at click time.
        _slots = new ShotSlot[3];
        for (int i = 0; i < _slots.Length; i++)
        {
            _slots[i] = new ShotSlot(i, Retake, Remove);
            _content.Controls.Add(_slots[i].Picture);
            _content.Controls.Add(_slots[i].RemoveButton);
            _content.Controls.Add(_slots[i].RetakeButton);
        }

        // The size set here is overwritten by LayoutFields, which gives the reminder its scaled
        // bounds.
        _reminder = new Label
        {
            AutoSize = false,
            Size = new Size(1072, 48),
            ForeColor = RockTheme.Label,
            BackColor = RockTheme.Page,
            Text = Strings.Feedback_LabelReminder_Text
        };

        // TabStop is false, so tabbing skips this read-only box.
        _info = new TextBox
        {
            Multiline = true,
            ReadOnly = true,
            TabStop = false,
            BorderStyle = BorderStyle.FixedSingle,
            BackColor = Color.FromArgb(241, 245, 249),
            Font = new Font("Segoe UI", 11F, FontStyle.Regular, GraphicsUnit.Point),
            ScrollBars = ScrollBars.None
        };
        PrineZo.UI.LorleVelToolTips.Set(_info, "FeedbackReport_Info_ToolTip", false);
        _infoLabel = NewLabel(Strings.Feedback_LabelInfo_Text);

        _content.Controls.Add(_typeLabel);
        _content.Controls.Add(_type);
        _content.Controls.Add(_titleLabel);
        _content.Controls.Add(_title);
        _content.Controls.Add(_descriptionLabel);
        _content.Controls.Add(_description);
        _content.Controls.Add(_stepsLabel);
        _content.Controls.Add(_steps);
        _content.Controls.Add(_expectedLabel);
        _content.Controls.Add(_expected);
        _content.Controls.Add(_shotsLabel);
        _content.Controls.Add(_capture);
        _content.Controls.Add(_browse);
        _content.Controls.Add(_reminder);
        _content.Controls.Add(_infoLabel);
        _content.Controls.Add(_info);

        // The bottom-bar buttons take their bounds straight from FeedbackReportLayout, unscaled.
        // LayoutFields does not move them on a DPI change.
        RockBottomBar bottomBar = new RockBottomBar { Name = "RockBottomBar", Dock = DockStyle.Bottom, Height = 72 };
        PrineZo.UI.RockPillButton send = new PrineZo.UI.RockPillButton
        {
            Name = "ButtonSend",
            Text = Strings.Feedback_ButtonSend_Text,
            IsPrimary = true,
            CenterText = true,
            Font = PillFont(15F),
            Bounds = FeedbackReportLayout.SendButton
        };
        PrineZo.UI.LorleVelToolTips.Set(send, "FeedbackReport_ButtonSend_ToolTip", false);
        // The handler awaits SendReport. A second click during an earlier send is ignored because
        // of the _sending flag.
        send.Click += async (_, _) => await SendReport();
        PrineZo.UI.RockPillButton help = new PrineZo.UI.RockPillButton
        {
            Name = "ButtonHelp",
            Text = Strings.Feedback_ButtonHelp_Text,
            IsDanger = true,
            CenterText = true,
            Font = PillFont(15F),
            Bounds = FeedbackReportLayout.HelpButton,
            TabStop = false
        };
        PrineZo.UI.LorleVelToolTips.Set(help, "FeedbackReport_ButtonHelp_ToolTip", false);
        help.Click += (_, _) => ShowHelp();
        PrineZo.UI.RockPillButton close = new PrineZo.UI.RockPillButton
        {
            Name = "ButtonClose",
            Text = Strings.Feedback_ButtonClose_Text,
            IsLight = true,
            CenterText = true,
            Font = PillFont(15F),
            Bounds = FeedbackReportLayout.CloseButton,
            // Closing never validates the fields.
            CausesValidation = false,
            DialogResult = DialogResult.Cancel
        };
        PrineZo.UI.LorleVelToolTips.Set(close, "FeedbackReport_ButtonClose_ToolTip", false);
        close.Click += (_, _) => Close();
        bottomBar.Controls.Add(send);
        bottomBar.Controls.Add(help);
        bottomBar.Controls.Add(close);

        // Docking is applied from the last-added control back to the first. The header and bottom
        // bar therefore take their edges before the Fill panel, added first, takes what remains.
        Controls.Add(_content);
        Controls.Add(bottomBar);
        Controls.Add(header);

        CancelButton = close;
        // Enter sends the report; the multi-line boxes still take Enter as a line break.
        AcceptButton = send;
        // The identity text is built once, when the form is constructed. SendReport collects the
        // identity again at send time instead of reading this box.
        _info.Text = FeedbackReport.FormatIdentity(CollectIdentity(), Labels());
        LayoutFields();

        PrineZo.UI.RockMnemonic.Apply(this);
    }

    // Re-lay the controls when the form moves to a monitor of a different DPI.
    protected override void OnDpiChanged(DpiChangedEventArgs e)
    {
        base.OnDpiChanged(e);
        // LayoutDpi reads DeviceDpi, so this re-layout uses the DPI of the new monitor.
        LayoutFields();
    }

    private void ShowHelp()
    {
        // Opens the shared help window with this form's title and help text.
        PrineZo.HelpForms.FormGeneralHelp.Show(
            this,
            Strings.Feedback_Form_Text,
            Strings.Feedback_Help_Text,
            "Report a Bug / Request a Feature",
            null,
            null);
    }

    // Same face as the command bar, so the header band and the buttons read together.
    private static Font PillFont(float size)
    {
        return new Font("Segoe UI Semibold", size, FontStyle.Regular, GraphicsUnit.Point);
    }

    public static void ShowSample(Form owner)
    {
        // The sample instance is handed to the screenshot sample window. Its _sample flag keeps
        // Send from doing anything.
        ScreenshotSampleWindow.Show(new FormFeedbackReport(sample: true), owner);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Each remaining shot frees its bitmap and deletes its temporary file. Remove and
            // StoreShot have already disposed any shots they dropped or replaced.
            foreach (Shot shot in _shots)
            {
                shot.Dispose();
            }
            _shots.Clear();
        }

        base.Dispose(disposing);
    }

    // -- Layout ------------------------------------------------------------------------------

    private void LayoutFields()
    {
        // Index 1 (Feature) is the only index that hides the bug-only fields.
        bool bug = _type.SelectedIndex != 1;
        FeedbackReportLayout.Arrangement arrangement = FeedbackReportLayout.Arrange(bug);

        _typeLabel.Bounds = Scaled(arrangement.TypeLabel);
        _type.Bounds = Scaled(arrangement.Type);
        _titleLabel.Bounds = Scaled(arrangement.TitleLabel);
        _title.Bounds = Scaled(arrangement.Title);
        _descriptionLabel.Bounds = Scaled(arrangement.DescriptionLabel);
        _description.Bounds = Scaled(arrangement.Description);

        // Hidden fields keep their old bounds and their text. SendReport drops that text for a
        // Feature report.
        _stepsLabel.Visible = bug;
        _steps.Visible = bug;
        _expectedLabel.Visible = bug;
        _expected.Visible = bug;
        if (bug)
        {
            _stepsLabel.Bounds = Scaled(arrangement.StepsLabel);
            _steps.Bounds = Scaled(arrangement.Steps);
            _expectedLabel.Bounds = Scaled(arrangement.ExpectedLabel);
            _expected.Bounds = Scaled(arrangement.Expected);
        }

        _shotsLabel.Bounds = Scaled(arrangement.ShotsLabel);
        _capture.Bounds = Scaled(arrangement.Capture);
        _browse.Bounds = Scaled(arrangement.Browse);
        // All three slots are placed even while they are hidden, so a slot filled later already
        // sits in the right spot.
        for (int i = 0; i < _slots.Length; i++)
        {
            _slots[i].Place(Scaled(arrangement.Pictures[i]), Scaled(arrangement.Removes[i]), Scaled(arrangement.Retakes[i]));
        }
        _reminder.Bounds = Scaled(arrangement.Reminder);

        _infoLabel.Bounds = Scaled(arrangement.InfoLabel);
        _info.Bounds = Scaled(arrangement.Info);

        // Runs last so that slot visibility and the enabled state of Capture and Browse match the
        // current shot count.
        UpdateShots();
    }

    // The design placements are scaled only once the window exists and has actually grown past
    // its design height; otherwise they are placed as they are, at 96 dpi.
    private int LayoutDpi()
    {
        // With the form at its 626 design height this returns 96 on any monitor. Once the handle
        // exists and the height is, say, 783 on a 120 dpi monitor, it returns 120. Math.Max keeps
        // the result from ever dropping below 96.
        if (IsHandleCreated && ClientSize.Height > 634)
        {
            return Math.Max(96, DeviceDpi);
        }

        return 96;
    }

    /// <summary>
    /// X, Y, Width and Height are each passed separately through RockBottomBarLayout.Scale, all
    /// with the one dpi from LayoutDpi.
    /// </summary>
    private Rectangle Scaled(Rectangle design)
    {
        int dpi = LayoutDpi();
        return new Rectangle(
            RockBottomBarLayout.Scale(design.X, dpi),
            RockBottomBarLayout.Scale(design.Y, dpi),
            RockBottomBarLayout.Scale(design.Width, dpi),
            RockBottomBarLayout.Scale(design.Height, dpi));
    }

    // -- Screenshots -------------------------------------------------------------------------

    // -1 adds a new shot; 0..2 replaces that slot in place.
    private void CaptureInto(int replaceIndex)
    {
        // Only a new shot is checked against the limit. A replacement does not raise the count, so
        // it goes ahead when all slots are full.
        if (replaceIndex < 0 && !FeedbackReport.CanAttachAnother(_shots.Count))
        {
            OwnedDialog.ShowMessage(this, Strings.Feedback_MaxShots, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        // Privacy consent is asked on every capture, both new and retake. Declining leaves the
        // shots unchanged.
        if (!FormFeedbackPrivacy.Confirm(this, UserId()))
        {
            return;
        }

        // The capture overlay covers the screen, so the form is made transparent and moved out of
        // the way while it is up; its position and opacity are restored afterwards.
        System.Drawing.Rectangle workingArea = CaptureWorkingArea();
        double originalOpacity = Opacity;
        Point originalLocation = Location;
        // Zero opacity and a far off-screen position keep this form out of the screen the overlay
        // shows.
        Opacity = 0;
        Location = new Point(-30000, -30000);

        try
        {
            // Only this form is excluded from the shot.
            using (FormFeedbackCapture capture = new FormFeedbackCapture(Handle, false))
            {
                // Any result other than OK, such as a cancelled overlay, leaves _shots as it was.
                // The finally block still restores the form.
                if (OwnedDialog.Show(this, capture) != DialogResult.OK)
                {
                    return;
                }

                // Take can return null. In that case nothing is stored.
                Bitmap image = capture.Take();
                if (image == null)
                {
                    return;
                }

                StoreShot(image, replaceIndex);
            }
        }
        finally
        {
            // The finally block runs on every return path above. The IsDisposed check skips the
            // restore if the form was closed and disposed while the overlay was up.
            if (!IsDisposed)
            {
                Location = originalLocation;
                // An opacity that was 0 or below is restored as 1, so the form cannot come back
                // invisible.
                Opacity = originalOpacity <= 0 ? 1 : originalOpacity;
                Activate();
            }
        }
    }
    /// <summary>
    /// Work area of the form's screen for the capture. Falls back to the primary screen when the
    /// form's screen cannot be read.
    /// </summary>
    private Rectangle CaptureWorkingArea()
    {
        try
        {
            return Screen.FromControl(this).WorkingArea;
        }
        catch (Exception)
        {
            // Falls back to the primary screen. If there is none, a fixed 1280 by 800 area is
            // used.
            return Screen.PrimaryScreen?.WorkingArea ?? new Rectangle(0, 0, 1280, 800);
        }
    }
    private void BrowseInto(int replaceIndex)
    {
        // Uses the same limit rule as CaptureInto: only adding a new picture is refused when the
        // slots are full.
        if (replaceIndex < 0 && !FeedbackReport.CanAttachAnother(_shots.Count))
        {
            OwnedDialog.ShowMessage(this, Strings.Feedback_MaxShots, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        if (!FormFeedbackPrivacy.Confirm(this, UserId()))
        {
            return;
        }

        using OpenFileDialog dialog = new OpenFileDialog();
        dialog.Filter = Strings.Feedback_BrowseFilter;
        dialog.CheckFileExists = true;
        dialog.Multiselect = false;
        // A cancelled file dialog stores nothing.
        if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
        {
            return;
        }

        try
        {
            using Image source = Image.FromFile(dialog.FileName);
            StoreShot(new Bitmap(source), replaceIndex);
        }
        catch (Exception ex)
        {
            // A file that cannot be read as an image, or a failure inside StoreShot, is logged and
            // reported. Nothing is added to _shots.
            SimpleFileLogger.LogError("A feedback picture could not be opened.", ex);
            OwnedDialog.ShowMessage(this, Strings.Feedback_BadImage, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    private void Retake(int index)
    {
        // An index past the current shot count is ignored, such as a click on a slot emptied just
        // before.
        if (index < 0 || index >= _shots.Count)
        {
            return;
        }

        CaptureInto(index);
    }

    private void Remove(int index)
    {
        if (index < 0 || index >= _shots.Count)
        {
            return;
        }

        // Later shots shift down by one. For example, removing index 0 of three shots moves the
        // third into slot 1, and UpdateShots then redraws the strip.
        _shots[index].Dispose();
        _shots.RemoveAt(index);
        UpdateShots();
    }

    private void StoreShot(Bitmap image, int replaceIndex)
    {
        // Written up front so the report mail carries what the person reviewed, and so a failed
        // write is caught before it is sent.
        string path = WritePng(image);
        Shot shot = new Shot(image, path);

        // Replacing disposes the old shot, which frees its bitmap and deletes its file, before the
        // new one takes its place.
        if (replaceIndex >= 0 && replaceIndex < _shots.Count)
        {
            _shots[replaceIndex].Dispose();
            _shots[replaceIndex] = shot;
        }
        else if (FeedbackReport.CanAttachAnother(_shots.Count))
        {
            _shots.Add(shot);
        }
        else
        {
            // When there is no room, the new shot is disposed so its temporary file is deleted
            // rather than left behind.
            shot.Dispose();
            OwnedDialog.ShowMessage(this, Strings.Feedback_MaxShots, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        UpdateShots();
    }

    private void UpdateShots()
    {
        // Capture and Browse are disabled once FeedbackReport.CanAttachAnother says no more shots
        // fit.
        bool full = !FeedbackReport.CanAttachAnother(_shots.Count);
        _capture.Enabled = !full;
        _browse.Enabled = !full;

        for (int i = 0; i < _slots.Length; i++)
        {
            // With two shots, slots 0 and 1 show their images and buttons. Slot 2 is hidden and
            // its image is cleared to null.
            bool filled = i < _shots.Count;
            _slots[i].Picture.Visible = filled;
            _slots[i].RemoveButton.Visible = filled;
            _slots[i].RetakeButton.Visible = filled;
            _slots[i].Picture.Image = filled ? _shots[i].Image : null;
        }
    }

    // -- Sending -----------------------------------------------------------------------------

    private async System.Threading.Tasks.Task SendReport()
    {
        // A sample window never sends. A press that arrives while sends are still running is
        // dropped.
        if (_sample || _sending)
        {
            return;
        }

        // A report needs a signed-in person to identify who sent it.
        if (PrineZo.Security.UserContext.Current == null)
        {
            OwnedDialog.ShowMessage(this,
                Strings.Feedback_NotSignedIn,
                Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        // The title is the only required field. The description, steps and expected text may be
        // empty.
        if (string.IsNullOrWhiteSpace(_title.Text))
        {
            OwnedDialog.ShowMessage(this, Strings.Feedback_NeedTitle, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        // For a Feature report the steps and expected text are sent empty, even if something was
        // typed there under Bug.
        bool bug = _type.SelectedIndex != 1;
        FeedbackDraft draft = new FeedbackDraft
        {
            Kind = bug ? FeedbackKind.Bug : FeedbackKind.Feature,
            Title = _title.Text,
            Description = _description.Text,
            Steps = bug ? _steps.Text : string.Empty,
            Expected = bug ? _expected.Text : string.Empty
        };

        // Recipients come from this database, not from a hard-coded address, so the config UI
        // decides who receives feedback.
        List<FeedbackDeveloper> developers = new List<FeedbackDeveloper>();
        // If the developer list cannot be read, the failure is logged and the list stays empty.
        // The report still goes on to Compose.
        try
        {
            developers = PrineZoDatabase.Instance.ListFeedbackDevelopers();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Developers for a feedback report could not be read.", ex);
        }

        // Identity is collected again here, so the message carries the details as they are at send
        // time.
        FeedbackMessage message = FeedbackReport.Compose(draft, CollectIdentity(), Labels(), developers,
            ErrorReportMailer.SecretsForRedaction());

        // The routed-to addresses are logged so a misrouted report can be traced.
        SimpleFileLogger.LogInfo(FeedbackReport.RecipientLog(developers, message.Recipients));

        // Only shots with a non-empty path are attached. Shot turns a null path into an empty
        // string.
        IReadOnlyList<string> pictures = _shots.Select(shot => shot.Path).Where(path => path.Length > 0).ToList();
        List<MinistryOutboundMail.OutgoingFile> files = new List<MinistryOutboundMail.OutgoingFile>();
        foreach (string path in pictures)
        {
            // Every recipient receives the same list of attachments.
            files.Add(new MinistryOutboundMail.OutgoingFile(path, "image", "png"));
        }

        if (message.Recipients.Count == 0)
        {
            // With no recipients, the report is written locally and stored with emailed set to
            // false. savedLocally is true only when SaveCopy returned non-empty text.
            string copy = SaveCopy(message, pictures);
            TryStore(message, pictures.Count, emailed: false, savedLocally: copy.Length > 0);

            // Name the developers who have no address, so the sender knows why nothing was mailed.
            string idle = FeedbackReport.MissingDeveloperNote(developers);
            string notice = Strings.Feedback_NoDeveloperEmail;
            if (idle.Length > 0)
            {
                notice = notice + " " + idle;
            }

            OwnedDialog.ShowMessage(this, notice, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            // The dialog closes with OK even though nothing was mailed. The notice above explains
            // why.
            DialogResult = DialogResult.OK;
            Close();
            return;
        }

        // _sending is set before the first await and cleared in the finally block, so a failed
        // send cannot leave Send locked.
        _sending = true;
        UseWaitCursor = true;
        bool anyQueued = false;
        bool anyFailed = false;
        int acceptedCount = 0;
        try
        {
            // Recipients are sent to one at a time. Each outcome falls into one bucket, checked in
            // this order: queued, accepted, failed.
            foreach (string to in message.Recipients)
            {
                var outcome = await MinistryOutboundMail.SendFilesAsync(
                        "Feedback", to, message.Subject, message.Body, files)
                    .ConfigureAwait(true);
                if (outcome.Queued)
                {
                    anyQueued = true;
                }
                else if (outcome.Accepted)
                {
                    acceptedCount++;
                }
                else
                {
                    anyFailed = true;
                }
            }
        }
        finally
        {
            UseWaitCursor = false;
            _sending = false;
        }

        // Queued counts as a successful hand-off: the report is kept for a later retry rather
        // than dropped.
        if (anyQueued && !anyFailed)
        {
            TryStore(message, pictures.Count, emailed: false, savedLocally: false);
            OwnedDialog.ShowMessage(this, Strings.Offline_EmailQueued, Strings.Offline_EmailTitle,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            DialogResult = DialogResult.OK;
            Close();
            return;
        }

        // When nothing failed or queued, acceptedCount equals the recipient count.
        // FeedbackReport.AllAccepted receives that many true values together with the count.
        bool delivered = !anyFailed && FeedbackReport.AllAccepted(
            Enumerable.Repeat(true, acceptedCount).ToList(),
            message.Recipients.Count);
        if (delivered)
        {
            TryStore(message, pictures.Count, emailed: true, savedLocally: false);
            OwnedDialog.ShowMessage(this, Strings.Feedback_Sent, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            DialogResult = DialogResult.OK;
            Close();
            return;
        }

        // Reached when any send failed, or when the accepted count did not satisfy AllAccepted. A
        // local copy is written and the outcome is stored.
        string saved = SaveCopy(message, pictures);
        TryStore(message, pictures.Count, emailed: false, savedLocally: saved.Length > 0);
        OwnedDialog.ShowMessage(this, Strings.Feedback_SendFailed, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        // The dialog closes with OK on the failure path too. The message above tells the user the
        // send did not go through.
        DialogResult = DialogResult.OK;
        Close();
    }

    // What could not be delivered is not lost: the whole message is written under the user's
    // PrineZo folder so it can be recovered or emailed by hand.
    private static string SaveCopy(FeedbackMessage message, IReadOnlyList<string> pictures)
    {
        // Copies go to a Feedback subfolder of the user data directory. FeedbackReport.SaveLocal
        // decides the file names and returns the text that callers test for emptiness.
        string directory = Path.Combine(PrineZoDataFolder.UserDirectory, "Feedback");
        return FeedbackReport.SaveLocal(directory, message, pictures);
    }

    private static void TryStore(FeedbackMessage message, int screenshots, bool emailed, bool savedLocally)
    {
        try
        {
            // A failure to store the report is only logged, so it never blocks the message box or
            // the close that follows.
            PrineZoDatabase.Instance.InsertFeedbackReport(message, screenshots, emailed, savedLocally);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The feedback report was not stored.", ex);
        }
    }

    // -- Helpers -----------------------------------------------------------------------------

    private static string WritePng(Bitmap image)
    {
        // The "N" format gives 32 hex digits without hyphens, so each shot gets its own file in
        // the temp folder. Save throws if the file cannot be written.
        string path = Path.Combine(Path.GetTempPath(), "lorlevel-feedback-" + Guid.NewGuid().ToString("N") + ".png");
        image.Save(path, System.Drawing.Imaging.ImageFormat.Png);
        return path;
    }

    private static int UserId()
    {
        // Returns 0 when no one is signed in. This is the value FormFeedbackPrivacy.Confirm
        // receives in that case.
        return PrineZo.Security.UserContext.Current?.UserId ?? 0;
    }

    private static FeedbackLabels Labels()
    {
        // The same labels feed both the info box and the composed message, so the mail uses the
        // wording shown on the form.
        return new FeedbackLabels
        {
            Type = Strings.Feedback_LabelType_Text,
            Bug = Strings.Feedback_TypeBug,
            Feature = Strings.Feedback_TypeFeature,
            Title = Strings.Feedback_LabelTitle_Text,
            Description = Strings.Feedback_LabelDescription_Text,
            Steps = Strings.Feedback_LabelSteps_Text,
            Expected = Strings.Feedback_LabelExpected_Text,
            AppVersion = Strings.Feedback_Info_Version,
            WindowsVersion = Strings.Feedback_Info_Windows,
            Language = Strings.Feedback_Info_Language,
            Church = Strings.Feedback_Info_Church,
            User = Strings.Feedback_Info_User,
            Email = Strings.Feedback_Info_Email
        };
    }

    // The info box shows what would be sent. User name and email are added from the signed-in
    // person when there is one.
    private static FeedbackIdentity CollectIdentity()
    {
        string church = string.Empty;
        try
        {
            // The tenant display name is tried first. If it is blank or cannot be read, the
            // ministry name from settings is used, and a settings failure leaves an empty name
            // without logging.
            church = ChurchTenantService.Instance.DisplayName ?? string.Empty;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The church name for a feedback report could not be read.", ex);
        }

        if (string.IsNullOrWhiteSpace(church))
        {
            try
            {
                church = PrineZo.Properties.Settings.Default.MinistryName ?? string.Empty;
            }
            catch (Exception)
            {
                church = string.Empty;
            }
        }

        string userName = string.Empty;
        string email = string.Empty;
        PrineZo.Security.CurrentUser? user = PrineZo.Security.UserContext.Current;
        if (user != null)
        {
            userName = user.Username ?? string.Empty;
            // A non-empty full name from the person record replaces the username. The parts are
            // joined and trimmed, so a single present part still counts. A PersonId of 0 or below
            // keeps the username.
            if (user.PersonId > 0)
            {
                try
                {
                    PeopleDatabase.Person person = PeopleDatabase.Instance.GetPersonById(user.PersonId, false);
                    string full = ((person.FirstName ?? string.Empty) + " " + (person.LastName ?? string.Empty)).Trim();
                    if (full.Length > 0)
                    {
                        userName = full;
                    }
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogError("The signed-in name for a feedback report could not be read.", ex);
                }
            }

            try
            {
                // The email is looked up only for a signed-in user. A failure is logged and the
                // email is left empty.
                email = EmailPrefill.SignedInPersonEmail();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The signed-in email for a feedback report could not be read.", ex);
            }
        }

        return new FeedbackIdentity
        {
            AppVersion = FeedbackReport.AppVersion(),
            WindowsVersion = FeedbackReport.WindowsVersionText(),
            Language = FeedbackReport.LanguageText(),
            ChurchName = church.Trim(),
            UserName = userName.Trim(),
            Email = email.Trim()
        };
    }

    private static Label NewLabel(string text)
    {
        // No bounds are set here. LayoutFields places every label.
        return new Label
        {
            AutoSize = false,
            ForeColor = RockTheme.Label,
            BackColor = RockTheme.Page,
            TextAlign = ContentAlignment.MiddleLeft,
            Text = text
        };
    }

    private static ComboBox NewCombo()
    {
        // DropDownList lets the user pick only the listed types, not type free text.
        ComboBox combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point) };
        PrineZo.UI.LorleVelToolTips.Set(combo, "FeedbackReport_NewCombo_ToolTip", false);
        return combo;
    }

    private static TextBox NewLine()
    {
        TextBox line = new TextBox { BorderStyle = BorderStyle.FixedSingle, Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point) };
        PrineZo.UI.LorleVelToolTips.Set(line, "FeedbackReport_NewLine_ToolTip", false);
        return line;
    }

    private static TextBox NewBlock()
    {
        // A vertical scroll bar lets long text stay inside the fixed box height.
        TextBox block = new TextBox
        {
            Multiline = true,
            AcceptsReturn = true,
            ScrollBars = ScrollBars.Vertical,
            BorderStyle = BorderStyle.FixedSingle,
            Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point)
        };
        PrineZo.UI.LorleVelToolTips.Set(block, "FeedbackReport_NewBlock_ToolTip", false);
        return block;
    }

    // A captured or browsed shot kept both as an image for the strip and as a file to attach.
    private sealed class Shot
    {
        /// <summary>
        /// A null path becomes empty, and Dispose then skips the file delete.
        /// </summary>
        public Shot(Bitmap image, string path)
        {
            Image = image;
            Path = path ?? string.Empty;
        }

        public Bitmap Image { get; }
        public string Path { get; }

        /// <summary>
        /// Frees the bitmap and deletes the temporary file, ignoring any delete error. Callers
        /// refresh the strip with UpdateShots, which stops the PictureBox from pointing at the
        /// freed image.
        /// </summary>
        public void Dispose()
        {
            Image.Dispose();
            if (Path.Length > 0)
            {
                try
                {
                    File.Delete(Path);
                }
                catch (Exception)
                {
                }
            }
        }
    }

    private sealed class ShotSlot
    {
        /// <summary>
        /// Each closure captures its own index, so slot 2's buttons always act on _shots[2]. All
        /// controls start hidden until UpdateShots shows a filled slot.
        /// </summary>
        public ShotSlot(int index, Action<int> retake, Action<int> remove)
        {
            Picture = new PictureBox
            {
                Size = new Size(140, 84),
                BackColor = Color.FromArgb(226, 232, 240),
                BorderStyle = BorderStyle.FixedSingle,
                SizeMode = PictureBoxSizeMode.Zoom,
                Visible = false
            };
            RemoveButton = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonRemove",
                Text = Strings.Feedback_ButtonRemove_Text,
                CenterText = true,
                Font = PillFont(12F),
                Visible = false
            };
            PrineZo.UI.LorleVelToolTips.Set(RemoveButton, "ShotSlot_ButtonRemoveButton_ToolTip", false);
            RetakeButton = new PrineZo.UI.RockPillButton
            {
                Name = "ButtonRetake",
                Text = Strings.Feedback_ButtonRetake_Text,
                CenterText = true,
                Font = PillFont(12F),
                Visible = false
            };
            PrineZo.UI.LorleVelToolTips.Set(RetakeButton, "ShotSlot_ButtonRetakeButton_ToolTip", false);
            RemoveButton.Click += (_, _) => remove(index);
            RetakeButton.Click += (_, _) => retake(index);
        }

        public PictureBox Picture { get; }
        public PrineZo.UI.RockPillButton RemoveButton { get; }
        public PrineZo.UI.RockPillButton RetakeButton { get; }

        /// <summary>
        /// Receives already scaled rectangles from LayoutFields and applies them to the picture and
        /// both buttons.
        /// </summary>
        public void Place(Rectangle picture, Rectangle remove, Rectangle retake)
        {
            Picture.Bounds = picture;
            RemoveButton.Bounds = remove;
            RetakeButton.Bounds = retake;
        }
    }
}
