/*
 * Runs a modal dialog where the user describes a picture, has the active AI provider generate or
 * edit it, browses the versions made so far and accepts one. Every result goes into an
 * AiImageSession: Remember adds its bytes and prompt, builds a thumbnail and shows it through
 * ShowVersion, and the session's selected version then drives the Resubmit and Accept buttons.
 * CreateAsync numbers each request with the _work counter, so a request that was cancelled or
 * overtaken has its late result thrown away. In library mode Accept stores the chosen picture with
 * tags and reports its id; otherwise the caller gets the whole session back. ApplyGates recomputes
 * which buttons and inputs are enabled after each relevant change.
 */
using PrineZo.UI;

namespace PrineZo;

public sealed class FormAiImage : Form
{
    /// <summary>
    /// True when opened from the media library: tags are then required and Accept saves to the
    /// library database instead of returning the session.
    /// </summary>
    private readonly bool _library;
    /// <summary>
    /// Holds every generated version and which one is selected; the preview, thumbnails, prompt
    /// reuse and Accept all read from it.
    /// </summary>
    private readonly AiImageSession _session;
    /// <summary>
    /// Request counter: each CreateAsync takes the next value as its ticket, and Cancel bumps it so
    /// any running request no longer matches and its result is dropped.
    /// </summary>
    private int _work;
    /// <summary>
    /// Set while ApplyPurposeAspect changes the aspect selection, so a nested call made during that
    /// change returns at once.
    /// </summary>
    private bool _settingAspect;
    /// <summary>
    /// Library id from a successful Accept; it stays 0 when nothing was saved.
    /// </summary>
    private int _savedId;
    /// <summary>
    /// Set for the screenshot sample; CreateAsync and Accept then only show a status message and
    /// send or store nothing.
    /// </summary>
    private readonly bool _holdNetwork;
    private readonly ComboBox _purpose = new();
    private readonly TextBox _describe = new();
    private readonly TextBox _overlay = new();
    private readonly CheckBox _later = new();
    private readonly ComboBox _style = new();
    private readonly TextBox _mood = new();
    private readonly TextBox _avoid = new();
    private readonly ComboBox _aspect = new();
    private readonly ComboBox _quality = new();
    private readonly PictureBox _preview = new();
    private readonly FlowLayoutPanel _versions = new();
    private readonly TextBox _changes = new();
    private readonly TextBox _tags = new();
    private readonly Label _status = new();
    private readonly ProgressBar _progress = new();
    private readonly RockPillButton _generate = new();
    private readonly RockPillButton _resubmit = new();
    private readonly RockPillButton _cancelWork = new();
    private readonly RockPillButton _accept = new();
    /// <summary>
    /// Thumbnail boxes kept in version order, so list index i matches session version i for
    /// highlighting and disposal.
    /// </summary>
    private readonly List<PictureBox> _thumbs = new();

    private FormAiImage(bool library, string description, byte[]? startingBytes, bool captureSample = false)
    {
        LorleVelToolTips.Set(_purpose, "AiImage_Purpose_ToolTip", false);
        LorleVelToolTips.Set(_describe, "AiImage_Describe_ToolTip", false);
        LorleVelToolTips.Set(_overlay, "AiImage_Overlay_ToolTip", false);
        LorleVelToolTips.Set(_later, "AiImage_Later_ToolTip", false);
        LorleVelToolTips.Set(_style, "AiImage_Style_ToolTip", false);
        LorleVelToolTips.Set(_mood, "AiImage_Mood_ToolTip", false);
        LorleVelToolTips.Set(_avoid, "AiImage_Avoid_ToolTip", false);
        LorleVelToolTips.Set(_aspect, "AiImage_Aspect_ToolTip", false);
        LorleVelToolTips.Set(_quality, "AiImage_Quality_ToolTip", false);
        LorleVelToolTips.Set(_changes, "AiImage_Changes_ToolTip", false);
        LorleVelToolTips.Set(_tags, "AiImage_Tags_ToolTip", false);
        LorleVelToolTips.Set(_generate, "AiImage_ButtonGenerateAi_ToolTip", false);
        LorleVelToolTips.Set(_resubmit, "AiImage_ButtonResubmitAi_ToolTip", false);
        LorleVelToolTips.Set(_cancelWork, "AiImage_ButtonCancelAiWork_ToolTip", false);
        LorleVelToolTips.Set(_accept, "AiImage_ButtonAcceptAi_ToolTip", false);
        LorleVelToolTips.Attach(this);
        _library = library;
        _holdNetwork = captureSample;
        var pictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        // Session files go in a LorleVel folder under the user's Pictures folder; CreateAsync
        // creates it on demand.
        _session = new AiImageSession(Path.Combine(pictures, "LorleVel"));
        Text = Strings.MediaLibrary_AiGenerate;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        // The height adds up as 64 for the header, 864 for the body and 72 for the button bar.
        ClientSize = new Size(920, 1000);
        BackColor = RockTheme.Page;
        Font = new Font("Segoe UI", 12F);
        AutoScaleMode = AutoScaleMode.Dpi;
        AutoScaleDimensions = new SizeF(96F, 96F);

        var header = new RockHeaderBar { Dock = DockStyle.Top, Height = 64 };
        header.Controls.Add(new Label
        {
            Text = Strings.MediaLibrary_LabelBrand_Text,
            Font = new Font("Segoe UI Semibold", 16F),
            ForeColor = RockTheme.HeaderText,
            BackColor = RockTheme.Header,
            Location = new Point(20, 16),
            Size = new Size(220, 32),
        });
        header.Controls.Add(new Label
        {
            Text = Strings.MediaLibrary_AiGenerate,
            Font = new Font("Segoe UI Semibold", 20F),
            ForeColor = RockTheme.HeaderText,
            BackColor = RockTheme.Header,
            TextAlign = ContentAlignment.MiddleRight,
            Location = new Point(250, 12),
            Size = new Size(640, 40),
        });

        var body = new Panel
        {
            Location = new Point(0, 64),
            Size = new Size(920, 864),
            // Anchored on all sides, the body ends at the button bar when the window is shorter,
            // so its last line scrolls into view above the bar rather than under it.
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
            AutoScroll = true,
            BackColor = RockTheme.Page,
        };
        // Running vertical position; each AddLabeled call places one row and returns where the
        // next one starts.
        var y = 8;
        y = AddLabeled(body, Strings.MediaLibrary_AiPurpose, _purpose, y, true);
        FillPurpose();
        // The handler is attached after FillPurpose sets the default, and the aspect list is still
        // empty at this point; FillProviderOptions applies the purpose's aspect once the options
        // exist.
        _purpose.SelectedIndexChanged += (_, _) => ApplyPurposeAspect();

        y = AddLabeled(body, Strings.MediaLibrary_AiDescribe, _describe, y, multiline: true);
        _describe.PlaceholderText = Strings.MediaLibrary_AiDescribeExample;
        // A null description becomes an empty box, which keeps Generate disabled until the user
        // types.
        _describe.Text = description ?? "";
        _describe.TextChanged += (_, _) => ApplyGates();

        y = AddLabeled(body, Strings.MediaLibrary_AiOverlay, _overlay, y);
        _later.Text = Strings.MediaLibrary_AiTextLater;
        _later.Location = new Point(24, y);
        _later.Size = new Size(860, 48);
        // Checking "text later" turns off the overlay box; the checked state is also passed into
        // the prompt.
        _later.CheckedChanged += (_, _) =>
        {
            _overlay.Enabled = !_later.Checked;
            ApplyGates();
        };
        body.Controls.Add(_later);
        y += 52;

        y = AddLabeled(body, Strings.MediaLibrary_AiStyle, _style, y, true);
        FillStyle();
        y = AddLabeled(body, Strings.MediaLibrary_AiMood, _mood, y);
        y = AddLabeled(body, Strings.MediaLibrary_AiAvoid, _avoid, y);
        _avoid.PlaceholderText = Strings.MediaLibrary_AiAvoidExample;
        y = AddLabeled(body, Strings.MediaLibrary_AiAspect, _aspect, y, true);
        y = AddLabeled(body, Strings.MediaLibrary_AiQuality, _quality, y, true);
        // If the provider options cannot be listed, the error is logged and any still-empty list
        // gets a single 16:9 or standard entry, so SelectedId always has something to send.
        try { FillProviderOptions(); }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("AI Generate could not list image options.", ex);
            if (_aspect.Items.Count == 0) { _aspect.Items.Add(new AiImageOption { Id = "16:9", Label = "16:9" }); _aspect.SelectedIndex = 0; }
            if (_quality.Items.Count == 0) { _quality.Items.Add(new AiImageOption { Id = "standard", Label = "Standard" }); _quality.SelectedIndex = 0; }
        }

        _preview.Location = new Point(24, y);
        _preview.Size = new Size(520, 160);
        _preview.SizeMode = PictureBoxSizeMode.Zoom;
        _preview.BackColor = Color.White;
        _preview.BorderStyle = BorderStyle.FixedSingle;
        body.Controls.Add(_preview);
        var versionsLabel = new Label { Text = Strings.MediaLibrary_AiVersions, Location = new Point(560, y), Size = new Size(320, 24) };
        _versions.Location = new Point(560, y + 28);
        _versions.Size = new Size(330, 132);
        _versions.AutoScroll = true;
        _versions.WrapContents = true;
        body.Controls.Add(versionsLabel);
        body.Controls.Add(_versions);
        // Skips the 160-pixel preview plus a 12-pixel gap.
        y += 172;

        y = AddLabeled(body, Strings.MediaLibrary_AiChanges, _changes, y, multiline: true);
        _changes.PlaceholderText = Strings.MediaLibrary_AiChangesExample;
        _changes.TextChanged += (_, _) => ApplyGates();

        // The tags row exists only in library mode; in sermon mode _tags stays empty and
        // ApplyGates does not require it.
        if (library)
        {
            y = AddLabeled(body, Strings.MediaLibrary_LabelTagsCaption_Text, _tags, y);
            _tags.PlaceholderText = Strings.MediaLibrary_TagsPlaceholder;
            _tags.TextChanged += (_, _) => ApplyGates();
        }
        _status.Location = new Point(24, y);
        _status.Size = new Size(520, 28);
        _status.Text = "";
        _progress.Location = new Point(24, y + 28);
        _progress.Size = new Size(520, 18);
        _progress.Style = ProgressBarStyle.Marquee;
        _progress.Visible = false;
        body.Controls.Add(_status);
        body.Controls.Add(_progress);

        var buttons = new RockBottomBar
        {
            Dock = DockStyle.Bottom,
            Height = 72,
        };
        _generate.Name = "ButtonGenerateAi";
        _generate.Text = Strings.MediaLibrary_Generate;
        _generate.CenterText = true;
        _generate.IsPrimary = true;
        _generate.ForeColor = Color.White;
        _generate.Location = new Point(16, 12);
        _generate.Size = new Size(150, 48);
        _generate.Font = new Font("Segoe UI Semibold", 14F);
        // Generate builds a new picture from the form; Resubmit (edit = true) reworks the selected
        // version with the requested changes.
        _generate.Click += async (_, _) => await CreateAsync(false);

        _resubmit.Name = "ButtonResubmitAi";
        _resubmit.Text = Strings.MediaLibrary_AiResubmit;
        _resubmit.CenterText = true;
        _resubmit.IsLight = true;
        _resubmit.Location = new Point(176, 12);
        _resubmit.Size = new Size(160, 48);
        _resubmit.Font = new Font("Segoe UI Semibold", 14F);
        _resubmit.Click += async (_, _) => await CreateAsync(true);

        _cancelWork.Name = "ButtonCancelAiWork";
        _cancelWork.Text = Strings.MediaLibrary_AiCancel;
        _cancelWork.CenterText = true;
        _cancelWork.IsLight = true;
        _cancelWork.Visible = false;
        _cancelWork.Location = new Point(346, 12);
        _cancelWork.Size = new Size(140, 48);
        _cancelWork.Font = new Font("Segoe UI Semibold", 14F);
        // Cancel does not stop the request in flight; raising _work makes its ticket stale, so
        // CreateAsync drops the result and leaves the busy state alone, which is reset here
        // instead.
        _cancelWork.Click += (_, _) =>
        {
            _work++;
            _status.Text = "";
            SetBusy(false);
        };

        _accept.Name = "ButtonAcceptAi";
        _accept.Text = Strings.MediaLibrary_Accept;
        _accept.CenterText = true;
        _accept.IsPrimary = true;
        _accept.ForeColor = Color.White;
        _accept.Location = new Point(560, 12);
        _accept.Size = new Size(160, 48);
        _accept.Font = new Font("Segoe UI Semibold", 14F);
        _accept.Click += (_, _) => Accept();

        var close = new RockPillButton
        {
            Name = "ButtonClose",
            Text = Strings.MediaLibrary_ButtonClose_Text,
            CenterText = true,
            IsLight = true,
            Location = new Point(732, 12),
            Size = new Size(160, 48),
            Font = new Font("Segoe UI Semibold", 15F),
        };
        LorleVelToolTips.Set(close, "AiImage_ButtonClose_ToolTip", false);
        close.Click += (_, _) => Close();
        buttons.Controls.Add(close);
        buttons.Controls.Add(_accept);
        buttons.Controls.Add(_cancelWork);
        buttons.Controls.Add(_resubmit);
        buttons.Controls.Add(_generate);

        Controls.Add(header);
        Controls.Add(body);
        Controls.Add(buttons);
        // Escape triggers Close, which leaves DialogResult unset, so ShowSermon returns null.
        CancelButton = close;
        RockMnemonic.Apply(this);
        // Sample field values are filled only for the screenshot window in library mode.
        if (captureSample && library)
        {
            _tags.Text = "sermon";
            _mood.Text = "Warm and calm";
        }

        // Starting bytes become version 0, stored with a prompt built from the current fields, so
        // Resubmit and Accept work without generating first.
        if (startingBytes is not null && startingBytes.Length > 0)
        {
            Remember(startingBytes, BuildPrompt());
        }
        // Gates are applied once all controls exist and any starting version is loaded.
        ApplyGates();
        Shown += (_, _) =>
        {
            if (_describe.Visible && _describe.Enabled)
            {
                _describe.Focus();
            }
        };
        // The preview and each thumbnail hold their own Bitmap copies, so they are disposed here
        // when the dialog closes.
        FormClosed += (_, _) =>
        {
            var old = _preview.Image;
            _preview.Image = null;
            old?.Dispose();
            foreach (var thumb in _thumbs)
            {
                thumb.Image?.Dispose();
            }
        };
    }

    public int SavedId => _savedId;
    public AiImageSession? AcceptedSession { get; private set; }

    /// <summary>
    /// Opens the dialog in library mode and returns the saved media id, or 0 when nothing was
    /// accepted.
    /// </summary>
    public static int ShowLibrary(Form owner)
    {
        using var dialog = new FormAiImage(true, "", null);
        OwnedDialog.Show(owner, dialog);
        return dialog.SavedId;
    }

    public static void ShowForScreenshot(Form? owner)
    {
        // An empty sample resource is passed on as null, so the window opens with no starting
        // version.
        var starting = DemoMediaSamples.Png("PrineZo.Demo.Media.sermon-sunday.png");
        var form = new FormAiImage(true,
            "Example Sunday sermon art for Grace Community Church",
            starting.Length == 0 ? null : starting,
            captureSample: true);
        ScreenshotSampleWindow.Show(form, owner);
    }

    /// <summary>
    /// Returns the accepted session only when the dialog ended with OK, as Accept sets it; any
    /// other close gives null.
    /// </summary>
    public static AiImageSession? ShowSermon(Form owner, string description, byte[]? startingBytes)
    {
        using var dialog = new FormAiImage(false, description, startingBytes);
        return OwnedDialog.Show(owner, dialog) != DialogResult.OK ? null : dialog.AcceptedSession;
    }

    private void FillPurpose()
    {
        _purpose.Items.Add(new Choice("slide", Strings.MediaLibrary_AiPurposeSlide));
        _purpose.Items.Add(new Choice("thumbnail", Strings.MediaLibrary_AiPurposeThumb));
        _purpose.Items.Add(new Choice("banner", Strings.MediaLibrary_AiPurposeBanner));
        _purpose.Items.Add(new Choice("social", Strings.MediaLibrary_AiPurposeSocial));
        _purpose.Items.Add(new Choice("flyer", Strings.MediaLibrary_AiPurposeFlyer));
        _purpose.Items.Add(new Choice("other", Strings.MediaLibrary_AiPurposeOther));
        // Library mode starts on the first purpose (slide); sermon mode starts on the second
        // (thumbnail).
        _purpose.SelectedIndex = _library ? 0 : 1;
    }

    private void FillStyle()
    {
        _style.Items.Add(new Choice("photo", Strings.MediaLibrary_AiStylePhoto));
        _style.Items.Add(new Choice("painting", Strings.MediaLibrary_AiStylePainting));
        _style.Items.Add(new Choice("illustration", Strings.MediaLibrary_AiStyleIllustration));
        _style.Items.Add(new Choice("minimal", Strings.MediaLibrary_AiStyleMinimal));
        _style.Items.Add(new Choice("watercolor", Strings.MediaLibrary_AiStyleWatercolor));
        _style.Items.Add(new Choice("glass", Strings.MediaLibrary_AiStyleGlass));
        _style.SelectedIndex = 0;
    }

    /// <summary>
    /// Option lists come from the active provider; after they load, the purpose picks a matching
    /// aspect, and the first aspect is the fallback when none was selected.
    /// </summary>
    private void FillProviderOptions()
    {
        var provider = AiServices.Active();
        foreach (var option in provider.ImageAspectRatios) _aspect.Items.Add(option);
        foreach (var option in provider.ImageQualities) _quality.Items.Add(option);
        if (_quality.Items.Count > 0) _quality.SelectedIndex = 0;
        ApplyPurposeAspect();
        if (_aspect.SelectedIndex < 0 && _aspect.Items.Count > 0) _aspect.SelectedIndex = 0;
    }

    /// <summary>
    /// Asks AiImageChoices for the aspect suited to the purpose, given the option ids on offer, and
    /// selects it without regard to case; an empty answer or no matching entry leaves the selection
    /// unchanged.
    /// </summary>
    private void ApplyPurposeAspect()
    {
        if (_settingAspect || _purpose.SelectedItem is not Choice purpose)
        {
            return;
        }
        var available = new List<string>();
        foreach (var item in _aspect.Items)
        {
            if (item is AiImageOption option) available.Add(option.Id);
        }
        var wanted = AiImageChoices.AspectForPurpose(purpose.Id, available);
        if (wanted.Length == 0)
        {
            return;
        }
        _settingAspect = true;
        for (var i = 0; i < _aspect.Items.Count; i++)
        {
            if (_aspect.Items[i] is AiImageOption option
                && string.Equals(option.Id, wanted, StringComparison.OrdinalIgnoreCase))
            {
                _aspect.SelectedIndex = i;
                break;
            }
        }
        _settingAspect = false;
    }

    /// <summary>
    /// A visible progress bar means a request is running. Generate needs a non-blank description,
    /// Resubmit needs a selected version and non-blank changes, and Accept needs a selected version
    /// plus, in library mode, at least one tag.
    /// </summary>
    private void ApplyGates()
    {
        var busy = _progress.Visible;
        var hasDescription = _describe.Text.Trim().Length > 0;
        var hasPicture = _session.Selected is not null;
        // True in sermon mode; in library mode true only when the tag text holds at least one tag.
        var library = !_library || MediaTagText.HasAny(_tags.Text);
        _generate.Enabled = !busy && hasDescription;
        _resubmit.Enabled = !busy && hasPicture && _changes.Text.Trim().Length > 0;
        _accept.Enabled = !busy && hasPicture && library;
        _describe.Enabled = !busy;
        _purpose.Enabled = !busy;
        _style.Enabled = !busy;
        _aspect.Enabled = !busy;
        _quality.Enabled = !busy;
    }

    /// <summary>
    /// The same checks as ApplyGates are repeated here, so a click that slips past a stale enabled
    /// state still does nothing.
    /// </summary>
    private async Task CreateAsync(bool edit)
    {
        if (_holdNetwork)
        {
            _status.Text = "This demo picture does not send anything.";
            return;
        }
        if (_describe.Text.Trim().Length == 0)
        {
            return;
        }
        if (edit && (_session.Selected is null || _changes.Text.Trim().Length == 0))
        {
            return;
        }
        // Example: the first request takes ticket 1 and _work becomes 1; if the user cancels,
        // _work becomes 2 and the late result fails the check below.
        var ticket = ++_work;
        SetBusy(true);
        try
        {
            var prompt = BuildPrompt();
            // Each request writes to a new file named request- plus 32 hex digits in the session
            // folder, so versions never overwrite each other.
            var target = Path.Combine(_session.Folder, "request-" + Guid.NewGuid().ToString("N") + ".png");
            Directory.CreateDirectory(_session.Folder);
            Image? image;
            // The edit call is used only when the provider supports it; otherwise a resubmit
            // generates a fresh picture from the current form prompt with the changes added.
            if (edit && AiServices.Active().SupportsImageEdit)
            {
                // GDI+ needs a Bitmap's source stream to stay open, so the loaded picture is
                // copied into an independent Bitmap before it goes to the provider.
                using var stream = new MemoryStream(_session.Selected!.Bytes);
                using var loaded = new Bitmap(stream);
                using var source = new Bitmap(loaded);
                var edited = await AiServices.Active().EditImageAsync(
                    AiServices.ReadActiveKey(), source, _changes.Text.Trim(), target);
                image = edited?.Image;
                // An edited version records the selected version's prompt with the changes added,
                // not the current form fields.
                prompt = AiImageChoices.WithChanges(_session.Selected.Prompt, _changes.Text);
            }
            else
            {
                if (edit)
                {
                    prompt = AiImageChoices.WithChanges(prompt, _changes.Text);
                }
                image = await AiServices.GenerateImageAsync(prompt, target, SelectedId(_aspect), SelectedId(_quality));
            }
            // A stale or late result after cancel, a newer request or a closed form is disposed
            // and ignored.
            if (ticket != _work || IsDisposed)
            {
                image?.Dispose();
                return;
            }
            if (image is null)
            {
                _status.Text = Strings.MediaLibrary_AiError;
                return;
            }
            using (image)
            {
                var bytes = AiProviderSupport.PngBytes(image);
                Remember(bytes, prompt);
            }
            _status.Text = "";
        }
        catch (Exception)
        {
            // Errors are shown only for the current request on a live form; stale failures stay
            // silent.
            if (ticket == _work && !IsDisposed)
            {
                _status.Text = Strings.MediaLibrary_AiError;
            }
        }
        finally
        {
            // Only the current request clears busy, so a cancelled or overtaken one cannot reset
            // controls that a newer request is using.
            if (ticket == _work && !IsDisposed)
            {
                SetBusy(false);
            }
        }
    }

    private void SetBusy(bool busy)
    {
        _progress.Visible = busy;
        _cancelWork.Visible = busy;
        // Going idle keeps whatever status the caller left, such as an error message.
        _status.Text = busy ? Strings.MediaLibrary_Generating : _status.Text;
        ApplyGates();
    }

    /// <summary>
    /// When the session's Add returns null nothing is shown; otherwise a thumbnail for the new last
    /// version is added and that version is selected.
    /// </summary>
    private void Remember(byte[] bytes, string prompt)
    {
        var version = _session.Add(bytes, prompt);
        if (version is null)
        {
            return;
        }
        var thumb = new PictureBox
        {
            Size = new Size(72, 72),
            SizeMode = PictureBoxSizeMode.Zoom,
            Margin = new Padding(4),
            BorderStyle = BorderStyle.FixedSingle,
            BackColor = Color.White,
            Tag = _session.Versions.Count - 1,
        };
        // The thumbnail gets a Bitmap copy so the stream and the decoded image can be disposed
        // right away.
        using var stream = new MemoryStream(bytes);
        using var image = Image.FromStream(stream);
        thumb.Image = new Bitmap(image);
        // The click handler captures this fixed index, so the thumbnail reselects the same version
        // later.
        var index = _session.Versions.Count - 1;
        thumb.Click += (_, _) => ShowVersion(index);
        _thumbs.Add(thumb);
        _versions.Controls.Add(thumb);
        ShowVersion(index);
    }

    /// <summary>
    /// Selects a version, swaps the preview to a fresh copy of its bytes, marks its thumbnail with
    /// the header colour and others white, and refreshes the gates.
    /// </summary>
    private void ShowVersion(int index)
    {
        _session.Select(index);
        var version = _session.Selected;
        if (version is null)
        {
            return;
        }
        // The old preview image is detached before disposal so the PictureBox never paints a
        // disposed image.
        var old = _preview.Image;
        _preview.Image = null;
        old?.Dispose();
        using var stream = new MemoryStream(version.Bytes);
        using var image = Image.FromStream(stream);
        _preview.Image = new Bitmap(image);
        for (var i = 0; i < _thumbs.Count; i++)
        {
            _thumbs[i].BackColor = i == index ? RockTheme.Header : Color.White;
        }
        ApplyGates();
    }

    private void Accept()
    {
        if (_holdNetwork)
        {
            _status.Text = "This demo picture is not stored.";
            return;
        }
        var version = _session.Selected;
        if (version is null)
        {
            return;
        }
        // Library mode checks tags and prepares the PNG bytes, showing a message and keeping the
        // dialog open on any failure; the prepared image is rebuilt only to set the title from the
        // description's first line.
        if (_library)
        {
            if (!MediaTagText.HasAny(_tags.Text))
            {
                OwnedDialog.ShowMessage(this, "Add at least one tag.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (!MediaImagePrep.TryPrepareBytes("ai.png", "image/png", version.Bytes, out var prepared, out var error))
            {
                OwnedDialog.ShowMessage(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            var title = FirstLine(_describe.Text);
            prepared = new PreparedMediaImage
            {
                FileName = prepared.FileName,
                Title = title,
                MimeType = prepared.MimeType,
                Width = prepared.Width,
                Height = prepared.Height,
                ImageData = prepared.ImageData,
                Thumbnail = prepared.Thumbnail,
                Notice = prepared.Notice,
            };
            var id = MediaLibraryDatabase.Instance.Add(
                prepared,
                "Photo",
                PrineZo.Security.UserContext.Current?.Username ?? "",
                version.Prompt,
                MediaTagText.Parse(_tags.Text),
                "AI generated",
                "");
            // An id of 0 or less counts as a failed save, and the dialog stays open.
            if (id <= 0)
            {
                OwnedDialog.ShowMessage(this, Strings.MediaLibrary_AiError, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            _savedId = id;
        }
        var stage = _session.ThumbnailForUpload(null);
        // Both modes end here with OK, which is what ShowSermon checks before returning the
        // session.
        AcceptedSession = _session;
        DialogResult = DialogResult.OK;
        Close();
    }

    private string BuildPrompt()
    {
        return AiImageChoices.BuildPrompt(
            _describe.Text,
            SelectedId(_purpose),
            SelectedId(_style),
            _overlay.Text,
            _later.Checked,
            _mood.Text,
            _avoid.Text);
    }

    /// <summary>
    /// Returns the id of a Choice or provider option, or an empty string when nothing is selected.
    /// </summary>
    private static string SelectedId(ComboBox box)
    {
        return box.SelectedItem switch
        {
            Choice choice => choice.Id,
            AiImageOption option => option.Id,
            _ => "",
        };
    }

    /// <summary>
    /// Example: "Easter morning\r\nsunrise" gives "Easter morning"; blank text gives "AI image";
    /// anything longer is cut to 255 characters.
    /// </summary>
    private static string FirstLine(string text)
    {
        var value = (text ?? "").Trim();
        var index = value.IndexOfAny(['\r', '\n']);
        if (index >= 0)
        {
            value = value[..index].Trim();
        }
        if (value.Length == 0)
        {
            value = "AI image";
        }
        return value.Length <= 255 ? value : value[..255];
    }

    /// <summary>
    /// Places a caption at y and the control 26 pixels below it. Example: y = 8 gives a 29-pixel
    /// single-line box at 34 and returns 72; a multiline box is 72 high and returns y + 108.
    /// </summary>
    private static int AddLabeled(Control parent, string caption, Control box, int y, bool dropDown = false, bool multiline = false)
    {
        parent.Controls.Add(new Label { Text = caption, Location = new Point(24, y), Size = new Size(860, 24) });
        box.Location = new Point(24, y + 26);
        box.Size = new Size(860, multiline ? 72 : 29);
        if (box is TextBox text)
        {
            text.Multiline = multiline;
            if (multiline)
            {
                text.ScrollBars = ScrollBars.Vertical;
            }
        }
        if (box is ComboBox combo)
        {
            // Drop-down lists stop free typing, so SelectedItem is always one of the added items.
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
        }
        parent.Controls.Add(box);
        return y + (multiline ? 108 : 64);
    }

    /// <summary>
    /// Fixed purpose and style entry: the ComboBox shows Label through ToString, while Id goes into
    /// the prompt.
    /// </summary>
    private sealed class Choice
    {
        public Choice(string id, string label)
        {
            Id = id;
            Label = label;
        }

        public string Id { get; }
        public string Label { get; }
        public override string ToString() => Label;
    }
}
