/*
 * Builds and lays out the worship planner's add palette, and handles picking media, PowerPoint and
 * PDF files into the plan. AddKindFields creates every per-kind input hidden and gives each a
 * Name, because PlaceAddPalette and PaletteControl look controls up by that Name later.
 * PlaceAddPalette asks WorshipAddItemLayout for a list of boxes and shows only the controls it
 * names. The pick methods validate a choice, then share one sequence: decide insert or replace,
 * read the on-air position, PlaceItem, fill TextFilePath, ShowInline, and persist. Failed or
 * cancelled picks reset _insertAt to -1.
 */
using PrineZo.UI;
namespace PrineZo;

partial class FormWorshipPlanner
{
    /// <summary>
    /// Creates all per-kind editors hidden and adds them to the palette. Their Name strings are the
    /// keys that PlaceAddPalette matches against layout boxes and that other methods pass to
    /// PaletteControl, so a renamed control stops appearing or being found.
    /// </summary>
    void AddKindFields(Panel palette)
    {
        // Read-only, so the song key can be shown here but not typed in.
        TextBox textSongKey = new()
        {
            Name = "TextSongKey", Font = new Font("Segoe UI", 12f), Visible = false, ReadOnly = true,
        };
        LorleVelToolTips.Set(textSongKey, "Worship_TextSongKey_ToolTip");
        TextBox textFile = new()
        {
            Name = "TextFilePath", Font = new Font("Segoe UI", 12f), Visible = false,
        };
        LorleVelToolTips.Set(textFile, "Worship_TextFilePath_ToolTip");
        TextBox textTranslation = new()
        {
            Name = "TextTranslation", Font = new Font("Segoe UI", 12f), Visible = false,
        };
        LorleVelToolTips.Set(textTranslation, "Worship_TextTranslation_ToolTip");
        TextBox textSlideStart = new()
        {
            Name = "TextSlideStart", Font = new Font("Segoe UI", 12f), Visible = false,
        };
        LorleVelToolTips.Set(textSlideStart, "Worship_TextSlideStart_ToolTip");
        TextBox textDuration = new()
        {
            Name = "TextDuration", Font = new Font("Segoe UI", 12f), Visible = false,
        };
        LorleVelToolTips.Set(textDuration, "Worship_TextDuration_ToolTip");
        TextBox textSlideHeading = new()
        {
            Name = "TextSlideHeading", Font = new Font("Segoe UI", 12f), Visible = false,
        };
        LorleVelToolTips.Set(textSlideHeading, "Worship_TextSlideHeading_ToolTip");
        TextBox textSlideBody = new()
        {
            Name = "TextSlideBody", Font = new Font("Segoe UI", 12f), Visible = false, Multiline = true,
        };
        LorleVelToolTips.Set(textSlideBody, "Worship_TextSlideBody_ToolTip");
        TextBox textImageSeconds = new()
        {
            Name = "TextImageSeconds", Font = new Font("Segoe UI", 12f), Visible = false,
        };
        LorleVelToolTips.Set(textImageSeconds, "Worship_TextImageSeconds_ToolTip");
        TextBox textPdfPages = new()
        {
            Name = "TextPdfPages", Font = new Font("Segoe UI", 12f), Visible = false,
        };
        LorleVelToolTips.Set(textPdfPages, "Worship_TextPdfPages_ToolTip");
        TextBox textWebUrl = new() { Name = "TextWebUrl", Font = new Font("Segoe UI", 12f), Visible = false };
        LorleVelToolTips.Set(textWebUrl, "Worship_TextWebUrl_ToolTip");
        TextBox textCameraSource = new()
        {
            Name = "TextCameraSource", Font = new Font("Segoe UI", 12f), Visible = false,
        };
        LorleVelToolTips.Set(textCameraSource, "Worship_TextCameraSource_ToolTip");
        TextBox textCountdown = new()
        {
            Name = "TextCountdown", Font = new Font("Segoe UI", 12f), Visible = false,
        };
        LorleVelToolTips.Set(textCountdown, "Worship_TextCountdown_ToolTip");
        TextBox textCountdownMessage = new()
        {
            Name = "TextCountdownMessage", Font = new Font("Segoe UI", 12f), Visible = false,
        };
        LorleVelToolTips.Set(textCountdownMessage, "Worship_TextCountdownMessage_ToolTip");
        TextBox textMessage = new()
        {
            Name = "TextMessage", Font = new Font("Segoe UI", 12f), Visible = false, Multiline = true,
        };
        LorleVelToolTips.Set(textMessage, "Worship_TextMessage_ToolTip");
        TextBox textMessageSeconds = new()
        {
            Name = "TextMessageSeconds", Font = new Font("Segoe UI", 12f), Visible = false,
        };
        LorleVelToolTips.Set(textMessageSeconds, "Worship_TextMessageSeconds_ToolTip");
        TextBox textHeaderHeading = new()
        {
            Name = "TextHeaderHeading", Font = new Font("Segoe UI", 12f), Visible = false,
        };
        LorleVelToolTips.Set(textHeaderHeading, "Worship_TextHeaderHeading_ToolTip");
        TextBox textPlaceholderWhat = new()
        {
            Name = "TextPlaceholderWhat", Font = new Font("Segoe UI", 12f), Visible = false,
        };
        LorleVelToolTips.Set(textPlaceholderWhat, "Worship_TextPlaceholderWhat_ToolTip");
        TextBox textPlaceholderWho = new()
        {
            Name = "TextPlaceholderWho", Font = new Font("Segoe UI", 12f), Visible = false,
        };
        LorleVelToolTips.Set(textPlaceholderWho, "Worship_TextPlaceholderWho_ToolTip");
        TextBox textMomentName = new()
        {
            Name = "TextMomentName", Font = new Font("Segoe UI", 12f), Visible = false,
        };
        LorleVelToolTips.Set(textMomentName, "Worship_TextMomentName_ToolTip");
        TextBox textMomentDescription = new()
        {
            Name = "TextMomentDescription", Font = new Font("Segoe UI", 12f), Visible = false,
            Multiline = true,
        };
        LorleVelToolTips.Set(textMomentDescription, "Worship_TextMomentDescription_ToolTip");
        // The list holds the raw values "black" and "white". The Format handler below changes only
        // the text shown, so SelectedItem still returns the raw value while the user sees the
        // label from WorshipFadeItem.ColorLabel.
        ComboBox comboFadeColor = new()
        {
            Name = "ComboFadeColor", DropDownStyle = ComboBoxStyle.DropDownList,
            Font = new Font("Segoe UI", 12f), Visible = false, FormattingEnabled = true,
        };
        comboFadeColor.Items.Add("black");
        comboFadeColor.Items.Add("white");
        comboFadeColor.SelectedIndex = 0;
        comboFadeColor.Format += (_, args) =>
            args.Value = WorshipFadeItem.ColorLabel(Convert.ToString(args.ListItem, System.Globalization.CultureInfo.CurrentCulture));
        LorleVelToolTips.Set(comboFadeColor, "Worship_ComboFadeColor_ToolTip");
        // Fade length in seconds: 0.5 to 60 in 0.5 steps with one decimal shown, starting at 3.
        NumericUpDown numericFadeSeconds = new()
        {
            Name = "NumericFadeSeconds", Font = new Font("Segoe UI", 12f), Visible = false,
            DecimalPlaces = 1, Increment = 0.5m, Minimum = 0.5m, Maximum = 60, Value = 3,
            BackColor = Color.White, ForeColor = Color.Black,
        };
        LorleVelToolTips.Set(numericFadeSeconds, "Worship_NumericFadeSeconds_ToolTip");
        palette.Controls.Add(textSongKey);
        palette.Controls.Add(textFile);
        palette.Controls.Add(textTranslation);
        palette.Controls.Add(textSlideStart);
        palette.Controls.Add(textDuration);
        palette.Controls.Add(textSlideHeading);
        palette.Controls.Add(textSlideBody);
        palette.Controls.Add(textImageSeconds);
        palette.Controls.Add(textPdfPages);
        palette.Controls.Add(textWebUrl);
        palette.Controls.Add(textCameraSource);
        palette.Controls.Add(textCountdown);
        palette.Controls.Add(textCountdownMessage);
        palette.Controls.Add(textMessage);
        palette.Controls.Add(textMessageSeconds);
        palette.Controls.Add(textHeaderHeading);
        palette.Controls.Add(textPlaceholderWhat);
        palette.Controls.Add(textPlaceholderWho);
        palette.Controls.Add(textMomentName);
        palette.Controls.Add(textMomentDescription);
        palette.Controls.Add(comboFadeColor);
        palette.Controls.Add(numericFadeSeconds);
        CheckBox checkSlideLoop = new()
        {
            Name = "CheckSlideLoop", Text = Strings.Get("Worship_CheckSlideLoop"), Visible = false,
            ForeColor = Color.Black, BackColor = Color.White, AutoSize = true,
        };
        LorleVelToolTips.Set(checkSlideLoop, "Worship_CheckSlideLoop_ToolTip");
        palette.Controls.Add(checkSlideLoop);
        CheckBox checkWebRefresh = new()
        {
            Name = "CheckWebRefresh", Text = Strings.Get("Worship_CheckWebRefresh"), Visible = false,
            ForeColor = Color.Black, BackColor = Color.White, AutoSize = true,
        };
        LorleVelToolTips.Set(checkWebRefresh, "Worship_CheckWebRefresh_ToolTip");
        palette.Controls.Add(checkWebRefresh);
        CheckBox checkCameraAudio = new()
        {
            Name = "CheckCameraAudio", Text = Strings.Get("Worship_CheckCameraAudio"), Visible = false,
            ForeColor = Color.Black, BackColor = Color.White, AutoSize = true,
        };
        LorleVelToolTips.Set(checkCameraAudio, "Worship_CheckCameraAudio_ToolTip");
        palette.Controls.Add(checkCameraAudio);
        CheckBox checkAudioOver = new()
        {
            Name = "CheckAudioOver", Text = Strings.Get("Worship_CheckAudioOver"), Visible = false,
            ForeColor = Color.Black, BackColor = Color.White, AutoSize = true,
        };
        LorleVelToolTips.Set(checkAudioOver, "Worship_CheckAudioOver_ToolTip");
        palette.Controls.Add(checkAudioOver);
        // No item is selected at first, so SelectedIndex is -1 until the user or other code picks
        // one.
        ComboBox comboCameraType = new()
        {
            Name = "ComboCameraType", DropDownStyle = ComboBoxStyle.DropDownList, Visible = false,
        };
        comboCameraType.Items.Add(Strings.Get("Worship_CameraCapture"));
        comboCameraType.Items.Add(Strings.Get("Worship_CameraNdi"));
        LorleVelToolTips.Set(comboCameraType, "Worship_ComboCameraType_ToolTip");
        palette.Controls.Add(comboCameraType);
        // Each picker button is created with the same 0, 0 arguments. Its final bounds come from
        // the layout pass in PlaceAddPalette, which calls SetBounds on every control the plan
        // names.
        PaintView(AddButton(
            palette,
            "ButtonPickPowerPoint",
            "Worship_PickPowerPoint",
            "Worship_PickPowerPoint_ToolTip",
            (_, _) => PickPowerPointFile(),
            0,
            0,
            180,
            false));
        PaintView(AddButton(
            palette,
            "ButtonPickImage",
            "Worship_PickLibrary",
            "Worship_PickLibrary_ToolTip",
            (_, _) => PickMedia("image"),
            0,
            0,
            180,
            false));
        PaintView(AddButton(
            palette,
            "ButtonPickPdf",
            "Worship_PickPdf",
            "Worship_PickPdf_ToolTip",
            (_, _) => PickPdfFile(),
            0,
            0,
            220,
            false));
        // Shares its label and tooltip keys with the image picker. Only the kind passed to
        // PickMedia differs.
        PaintView(AddButton(
            palette,
            "ButtonPickAudio",
            "Worship_PickLibrary",
            "Worship_PickLibrary_ToolTip",
            (_, _) => PickMedia("audio"),
            0,
            0,
            180,
            false));
        // Kept in a local because, unlike the other buttons, it is then restyled: hidden, dark
        // face, white text and a custom chrome colour.
        RockPillButton testCamera = AddButton(
            palette,
            "ButtonTestCamera",
            "Worship_TestCamera",
            "Worship_TestCamera_ToolTip",
            (_, _) => TestCamera(),
            0,
            0,
            180,
            false);
        testCamera.Visible = false;
        testCamera.IsLight = false;
        testCamera.ForeColor = Color.White;
        testCamera.SetChromeFace(Color.FromArgb(109, 40, 217));
    }

    /// <summary>
    /// Reads the camera source text and only writes a status line. An empty or whitespace-only
    /// source gives the "need source" message; otherwise the trimmed source is formatted into the
    /// testing message.
    /// </summary>
    void TestCamera()
    {
        // _palette may be null, or may lack a TextCameraSource control; both cases fall through to
        // an empty source.
        TextBox? text = _palette?.Controls["TextCameraSource"] as TextBox;
        string source = text?.Text.Trim() ?? string.Empty;
        _status.Text = source.Length == 0
            ? Strings.Get("Worship_CameraNeedSource")
            : string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("Worship_CameraTesting"), source);
    }

    /// <summary>
    /// Chooses an item from the media library and inserts it into the plan, or replaces the
    /// selected row. "pdf" and "powerpoint" are sent to the file-dialog pickers instead. "video"
    /// opens the full library and must pass PlanVideoChoice. Any other kind opens the library
    /// filtered to that kind.
    /// </summary>
    async Task PickMedia(string mediaKind)
    {
        // The kind is compared ignoring case, so "PDF" also goes to the PDF picker.
        if (string.Equals(mediaKind, "pdf", StringComparison.OrdinalIgnoreCase)) { PickPdfFile(); return; }
        if (string.Equals(mediaKind, "powerpoint", StringComparison.OrdinalIgnoreCase))
        {
            PickPowerPointFile();
            return;
        }
        // Sample mode blocks every pick and shows a message instead.
        if (_sample)
        {
            _status.Text = Strings.Get("Worship_VideoSample");
            return;
        }
        // Screen rectangle of the order list, passed as KeepClear. It is Rectangle.Empty when
        // there is no order control.
        Rectangle parked = _order == null ? Rectangle.Empty : _order.RectangleToScreen(_order.ClientRectangle);
        // For "video", WorshipKind is null and FullLibrary is true. For every other kind, the
        // picker is limited to that kind.
        bool fullLibrary = string.Equals(mediaKind, "video", StringComparison.OrdinalIgnoreCase);
        MediaItem? chosen = await MediaLibraryOpen.ChooseAsync(
            ActionForm,
            null,
            new MediaLibraryPick
            {
                Worship = true,
                WorshipKind = fullLibrary ? null : mediaKind,
                FullLibrary = fullLibrary,
                KeepClear = parked,
            });
        // Cancel (null) clears the pending insert position so a later pick does not reuse it.
        if (chosen == null) { _insertAt = -1; return; }
        if (fullLibrary && !PlanVideoChoice.Accepts(chosen.Kind, chosen.StorageLocation, chosen.FileName))
        {
            _insertAt = -1;
            _status.Text = Strings.Get("Worship_NeedVideo");
            return;
        }
        // Rights are checked after the video check. Either failure clears _insertAt and leaves the
        // plan unchanged.
        if (!WorshipItemCapture.MayUse(chosen.Rights))
        {
            _insertAt = -1;
            _status.Text = Strings.Get("Worship_MediaRights");
            return;
        }
        // The storage location is preferred; the file name is used only when the location is
        // empty.
        string file = chosen.StorageLocation.Length > 0 ? chosen.StorageLocation : chosen.FileName;
        if (string.Equals(mediaKind, "powerpoint", StringComparison.OrdinalIgnoreCase)
            && !WorshipFileKind.IsPowerPointFile(file))
        {
            _insertAt = -1;
            _status.Text = Strings.Get("Worship_NotPowerPointFile");
            OwnedDialog.ShowMessage(
                ActionForm,
                Strings.Get("Worship_NotPowerPointFile"),
                Strings.Get("Worship_ChoosePowerPoint"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
            return;
        }
        string kind = WorshipItemKinds.Normalize(mediaKind == "powerpoint" ? "powerpoint" : mediaKind);
        // Replace instead of insert only while a row is being edited and the selected row already
        // has the same normalized kind. Picking an image while an audio row is selected therefore
        // inserts a new row.
        if (_editingRow && SelectedIndex() >= 0 && WorshipItemKinds.Normalize(_items[SelectedIndex()].Kind) == kind)
        {
            _replaceIndex = SelectedIndex();
        }
        // The on-air item and slide are read before PlaceItem, so the persist step works from the
        // values as they stood before the plan changed.
        int onAirId = FormPresenterService.OnAirIndex;
        int onAirSlide = FormPresenterService.OnAirSlide;
        // Captured before PlaceItem, so the persist step below follows the decision made at this
        // point.
        bool replacing = _replaceIndex >= 0;
        PlaceItem(ItemForFile(kind, file, chosen.Title, chosen));
        // Shows the chosen path in the file box, which later file dialogs also use as their
        // starting point.
        TextBox? box = PaletteControl("TextFilePath") as TextBox;
        if (box != null) box.Text = file;
        ShowInline(_selected);
        // A replacement persists only that line. An insert persists the structure, with the on-air
        // id passed through PresenterPlanEdit.AfterInsert for the new position.
        if (replacing) PersistLine(_selected, true);
        else PersistStructure(PresenterPlanEdit.AfterInsert(onAirId, _selected), onAirSlide, false);
    }

    /// <summary>
    /// Picks a PowerPoint file through a standard open dialog. The dialog starts from the path in
    /// TextFilePath, and the result goes through the same placement and persist steps as PickMedia.
    /// </summary>
    void PickPowerPointFile()
    {
        if (_sample)
        {
            _status.Text = Strings.Get("Worship_VideoSample");
            return;
        }
        using OpenFileDialog dialog = new()
        {
            Title = Strings.Get("Worship_ChoosePowerPoint"),
            Filter = Strings.Get("Worship_PowerPointFileFilter"),
            CheckFileExists = true,
            Multiselect = false,
        };
        // Starts the dialog in the folder of the current file path, if that path is usable.
        PrimePdfDialog(dialog, (PaletteControl("TextFilePath") as TextBox)?.Text ?? string.Empty);
        if (OwnedDialog.ShowFileDialog(ActionForm, dialog) != DialogResult.OK)
        {
            _insertAt = -1;
            return;
        }
        string file = dialog.FileName ?? string.Empty;
        // Even with CheckFileExists set, the choice is checked again. It must pass
        // IsPowerPointFile, exist as a file, and not be a directory.
        if (!WorshipFileKind.IsPowerPointFile(file) || !File.Exists(file) || Directory.Exists(file))
        {
            _insertAt = -1;
            SimpleFileLogger.LogWarning("A worship PowerPoint was not added because the choice was not a PowerPoint file: " + file);
            _status.Text = Strings.Get("Worship_PowerPointNeedFile");
            OwnedDialog.ShowMessage(
                ActionForm,
                Strings.Get("Worship_PowerPointNeedFile"),
                Strings.Get("Worship_ChoosePowerPoint"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
            return;
        }
        // Replaces only when the selected row being edited is already a PowerPoint item.
        if (_editingRow && SelectedIndex() >= 0 && WorshipItemKinds.Normalize(_items[SelectedIndex()].Kind) == "powerpoint")
            _replaceIndex = SelectedIndex();
        int onAirId = FormPresenterService.OnAirIndex;
        int onAirSlide = FormPresenterService.OnAirSlide;
        bool replacing = _replaceIndex >= 0;
        // File picks have no library item, so the title is empty and no MediaItem is passed.
        PlaceItem(ItemForFile("powerpoint", file, string.Empty, null));
        TextBox? box = PaletteControl("TextFilePath") as TextBox;
        if (box != null) box.Text = file;
        ShowInline(_selected);
        if (replacing) PersistLine(_selected, true);
        else PersistStructure(PresenterPlanEdit.AfterInsert(onAirId, _selected), onAirSlide, false);
    }

    /// <summary>
    /// Same flow as PickPowerPointFile, but with the PDF filter and IsPdfFile. A rejected choice is
    /// logged and shown in the status line only, without a message box.
    /// </summary>
    void PickPdfFile()
    {
        if (_sample)
        {
            _status.Text = Strings.Get("Worship_VideoSample");
            return;
        }
        using OpenFileDialog dialog = new()
        {
            Title = Strings.Get("Worship_ChoosePdf"),
            Filter = Strings.Get("Worship_PdfFileFilter"),
            CheckFileExists = true,
            Multiselect = false,
        };
        PrimePdfDialog(dialog, (PaletteControl("TextFilePath") as TextBox)?.Text ?? string.Empty);
        if (OwnedDialog.ShowFileDialog(ActionForm, dialog) != DialogResult.OK)
        {
            _insertAt = -1;
            return;
        }
        string file = dialog.FileName ?? string.Empty;
        if (!WorshipFileKind.IsPdfFile(file) || !File.Exists(file) || Directory.Exists(file))
        {
            _insertAt = -1;
            SimpleFileLogger.LogWarning("A worship PDF was not added because the choice was not a PDF file: " + file);
            _status.Text = Strings.Get("Worship_PdfNeedFile");
            return;
        }
        // Replaces only when the selected row being edited is already a PDF item.
        if (_editingRow && SelectedIndex() >= 0 && WorshipItemKinds.Normalize(_items[SelectedIndex()].Kind) == "pdf")
            _replaceIndex = SelectedIndex();
        int onAirId = FormPresenterService.OnAirIndex;
        int onAirSlide = FormPresenterService.OnAirSlide;
        bool replacing = _replaceIndex >= 0;
        PlaceItem(ItemForFile("pdf", file, string.Empty, null));
        TextBox? box = PaletteControl("TextFilePath") as TextBox;
        if (box != null) box.Text = file;
        ShowInline(_selected);
        if (replacing) PersistLine(_selected, true);
        else PersistStructure(PresenterPlanEdit.AfterInsert(onAirId, _selected), onAirSlide, false);
    }

    /// <summary>
    /// Points an open dialog at an existing path. A folder becomes InitialDirectory. A file sets
    /// InitialDirectory to its parent and FileName to its name; for example, an existing
    /// C:\Plans\Sunday.pdf gives C:\Plans and Sunday.pdf. Empty or whitespace input leaves the
    /// dialog unchanged.
    /// </summary>
    private static void PrimePdfDialog(OpenFileDialog dialog, string current)
    {
        string value = (current ?? string.Empty).Trim();
        if (value.Length == 0)
        {
            return;
        }
        try
        {
            // A directory path stops here, so FileName is never set to a folder.
            if (Directory.Exists(value))
            {
                dialog.InitialDirectory = value;
                return;
            }
            // Runs even when the file is missing, so a deleted file still opens its folder if that
            // folder exists.
            string directory = Path.GetDirectoryName(value) ?? string.Empty;
            if (directory.Length > 0 && Directory.Exists(directory))
            {
                dialog.InitialDirectory = directory;
            }
            if (File.Exists(value))
            {
                dialog.FileName = Path.GetFileName(value);
            }
        }
        catch (Exception failure) when (failure is ArgumentException or NotSupportedException or PathTooLongException)
        {
            SimpleFileLogger.LogWarning("The PDF file window could not start in " + value + ". " + failure.Message);
        }
    }

    /// <summary>
    /// Recomputes the palette layout. It picks the main and optional kinds, measures the detail
    /// text, asks WorshipAddItemLayout.Arrange for boxes, and applies them. Controls the plan does
    /// not name are hidden. _addActions and all of its children are always shown.
    /// </summary>
    private void PlaceAddPalette()
    {
        if (_palette == null)
        {
            return;
        }
        WorshipPlannerSettings settings = WorshipPlannerSettings.Load();
        // Take(6) runs before normalizing, filtering and Distinct, so fewer than six main kinds
        // can remain. Seven saved entries, two of which normalize to the same kind, give at most
        // five. A null or empty setting uses DefaultMain.
        List<string> main = settings.MainItemKinds != null && settings.MainItemKinds.Count > 0
            ? settings.MainItemKinds.Take(6).Select(WorshipItemKinds.Normalize).Where(WorshipItemKinds.OnPalette).Distinct().ToList()
            : [.. WorshipItemKinds.DefaultMain];
        List<string> optional = [];
        // Optional kinds are the palette kinds not in main, in Palette order, compared ordinally.
        foreach (string kind in WorshipItemKinds.Palette)
        {
            if (!main.Contains(kind, StringComparer.Ordinal))
            {
                optional.Add(kind);
            }
        }
        // With no kind chosen yet, the layout is built as if "song" were selected.
        string selectedKind = _addKind.Length == 0 ? "song" : _addKind;
        int textHeight = 32;
        if (_typeDetail != null)
        {
            // Measures the wrapped detail text at the palette width less 24, but at least 200,
            // then adds 8. The result is never below 32: text 20 high gives 28, raised to 32.
            Size text = TextRenderer.MeasureText(
                _typeDetail.Text,
                _typeDetail.Font,
                new Size(Math.Max(200, _palette.ClientSize.Width - 24), 0),
                TextFormatFlags.WordBreak);
            textHeight = text.Height + 8;
        }
        int detailHeight = Math.Max(32, textHeight);
        // The width is at least 280 and the scale is at least 1. At 144 DPI the scale is 1.5;
        // below 96 DPI it stays at 1.
        IReadOnlyList<WorshipAddBox> plan = WorshipAddItemLayout.Arrange(
            Math.Max(280, _palette.ClientSize.Width),
            Math.Max(1f, DeviceDpi / 96f),
            main,
            optional,
            selectedKind,
            detailHeight,
            MeasureKindButton);
        HashSet<string> visible = new(plan.Select(box => box.Name), StringComparer.Ordinal);
        EnsureAddActions();
        // First pass: visibility only. A control is shown exactly when the plan contains its Name;
        // a control with no Name is matched as an empty string.
        foreach (Control control in _palette.Controls)
        {
            if (control == _addActions)
            {
                control.Visible = true;
            }
            else
            {
                control.Visible = visible.Contains(control.Name ?? string.Empty);
            }
        }
        int bottom = 0;
        foreach (WorshipAddBox box in plan)
        {
            // These two names are left out of the bounds pass, so this loop never moves them.
            if (box.Name == "ButtonAddThis"
                || box.Name == "ButtonProgramSupport")
            {
                continue;
            }
            // Plan names with no matching palette control are skipped.
            Control? control = _palette.Controls[box.Name];
            if (control == null)
            {
                continue;
            }
            control.Visible = true;
            control.SetBounds(box.X, box.Y, box.Width, box.Height);
            // Tracks the lowest edge of any placed control, for the scroll decision below.
            bottom = Math.Max(bottom, box.Y + box.Height);
        }
        if (_addActions != null)
        {
            foreach (Control control in _addActions.Controls)
            {
                control.Visible = true;
            }
        }
        // Scrolls only when content runs past the visible height. With bottom 640 and height 500,
        // AutoScroll is on with a minimum height of 652; otherwise the minimum size is cleared.
        _palette.AutoScroll = bottom > _palette.ClientSize.Height;
        _palette.AutoScrollMinSize = _palette.AutoScroll ? new Size(0, bottom + 12) : Size.Empty;
        ShowProgramSupport();
    }

    /// <summary>
    /// Width callback for the layout: single-line text width, plus 32 for a pill button with an
    /// icon, plus 40. Text 90 wide with an icon gives 162. An unknown name gets 160.
    /// </summary>
    private int MeasureKindButton(string name)
    {
        Control? button = _palette?.Controls[name];
        if (button == null)
        {
            return 160;
        }
        Size text = TextRenderer.MeasureText(
            button.Text,
            button.Font,
            new Size(int.MaxValue, int.MaxValue),
            TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
        int icon = button is RockPillButton pill && pill.Icon != null ? 32 : 0;
        return text.Width + icon + 40;
    }

    /// <summary>
    /// Sets the program-support button's tooltip for the current presentation program and add kind.
    /// Nothing happens if that button is missing or is not a RockPillButton.
    /// </summary>
    private void ShowProgramSupport()
    {
        if (PaletteControl("ButtonProgramSupport") is not RockPillButton button)
        {
            return;
        }
        string program = "EasyWorship";
        // The flags are checked in order, ProPresenter, OpenLP, then FreeShow, and the first true
        // one wins. If none is true, or reading them throws, EasyWorship is used.
        try
        {
            program = PresentationSoftware.IsProPresenter
                ? "ProPresenter"
                : PresentationSoftware.IsOpenLp
                    ? "OpenLP"
                    : PresentationSoftware.IsFreeShow
                        ? "FreeShow"
                        : "EasyWorship";
        }
        catch (Exception failure)
        {
            SimpleFileLogger.LogError("Could not read the presentation program.", failure);
        }
        // The kind defaults to "song" as in PlaceAddPalette, so the tooltip matches the kind the
        // layout shows.
        WorshipProgramAnswer support = WorshipProgramSupport.For(
            program,
            _addKind.Length == 0 ? "song" : _addKind);
        button.Text = Strings.Get("Worship_ProgramSupport");
        LorleVelToolTips.Set(button, support.TipKey, true);
    }
}
