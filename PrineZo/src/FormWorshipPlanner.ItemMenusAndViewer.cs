/*
 * Builds plan rows from files, fills the editing palette from a saved row, and routes a row to
 * preview, edit, file location or the item viewer. It also builds the insert-kind menus, refreshes
 * deck PDFs in the background, and opens the presenter for the whole service. All of this works on
 * the shared _items list and the _selected index. Guard flags keep work from overlapping:
 * _fillingFields while boxes are filled, _viewerOpen while the viewer is shown, and
 * _deckPdfBusy/_deckPdfQueued while an export runs. FillInsertMenusAt stores a form in
 * _insertActor, and RunInsert later lends that form to _actionForm for the length of one order
 * command.
 */
using PrineZo.Localization;
using PrineZo.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Forms;
#pragma warning disable WFO5001

namespace PrineZo;

/// <summary>
/// Worship service planner.
/// </summary>
public partial class FormWorshipPlanner : Form
{
    /// <summary>
    /// Creates a new, unsaved row for a file of the given kind; nothing is added to _items here.
    /// </summary>
    private WorshipPlanItem ItemForFile(string kind, string path, string title,
        MediaItem? library)
    {
        // The title falls back in three steps: the trimmed title, then the file name without
        // extension, then the kind's catalog name. For example, a title of "  " with path
        // "D:\Media\Intro.mp4" gives "Intro".
        string clean = (title ?? string.Empty).Trim();
        if (clean.Length == 0)
        {
            clean = Path.GetFileNameWithoutExtension(path ?? string.Empty);
        }
        if (string.IsNullOrWhiteSpace(clean))
        {
            clean = WorshipTypeCatalog.NameOf(kind, _types);
        }
        // ItemJson always carries "kind". The "file" key is written only for a non-blank path, so
        // FileOf then falls back to Video.Reference.
        var values = new Dictionary<string, string> { ["kind"] = kind };
        if (!string.IsNullOrWhiteSpace(path))
        {
            values["file"] = path;
        }
        var row = new WorshipPlanItem
        {
            Kind = kind,
            Title = clean,
            ItemJson = JsonSerializer.Serialize(values)
        };
        // Only video rows get a Video record. A path starting with two backslashes is marked "unc"
        // and anything else "library". Status is checked once, here: it is "missing" when the path
        // is blank or the file is absent right now. Bytes is 0 when no library entry is passed.
        if (kind == "video")
        {
            row.Video = new WorshipVideo
            {
                Source = (path ?? string.Empty).StartsWith(@"\\", StringComparison.Ordinal)
                    ? "unc"
                    : "library",
                Reference = path ?? string.Empty,
                Status = !string.IsNullOrWhiteSpace(path) && File.Exists(path)
                    ? "ready" : "missing",
                Bytes = library?.FileSize ?? 0
            };
        }
        // The duration is copied only when the library entry has a positive value, so a null or 0
        // leaves the row's default.
        if (library?.DurationSeconds is int time && time > 0)
        {
            row.DurationSeconds = time;
        }
        return row;
    }

    /// <summary>
    /// By string.Format order, the kind's display name fills placeholder 0 of the localized
    /// template and the title fills placeholder 1.
    /// </summary>
    private string AddedText(string kind, string title) =>
        string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_AddedItem"),
            WorshipTypeCatalog.NameOf(kind, _types), title);

    /// <summary>
    /// Clamps the drop position into 0..Count. With 5 rows, a drop at -3 inserts at 0 and a drop at
    /// 99 inserts at 5, which appends.
    /// </summary>
    private void DropKind(string kind, int index)
    {
        InsertToken(Math.Max(0, Math.Min(index, _items.Count)),
            WorshipItemKinds.Normalize(kind));
    }

    /// <summary>
    /// The checks run in a fixed order: countdown, PowerPoint deck, mismatched PowerPoint,
    /// shell-openable file, and finally the stage window. Plan backgrounds are fetched before any
    /// branch, so each stage path has them.
    /// </summary>
    private void PreviewItem(int index)
    {
        if (index < 0 || index >= _items.Count)
        {
            return;
        }
        var model = ModelFor(_items[index]);
        FetchPlanBackgrounds();
        string kind = WorshipItemKinds.Normalize(_items[index].Kind);
        if (model.Mode == "countdown")
        {
            FormWorshipStage.Show(this, OrderScreen(), model);
            return;
        }
        if (IsDeckPowerPoint(_items[index]))
        {
            OpenDeckPowerPoint(_items[index], slideshow: true);
            return;
        }
        // A row marked as PowerPoint whose file does not match puts the message both in the status
        // bar and in a dialog, and shows no preview.
        if (WorshipFileKind.MismatchedPowerPoint(_items[index]))
        {
            _status.Text = Strings.Get("Worship_NotPowerPointFile");
            OwnedDialog.ShowMessage(ActionForm, Strings.Get("Worship_NotPowerPointFile"),
                Strings.Get("Worship_ChoosePowerPoint"), MessageBoxButtons.OK,
                MessageBoxIcon.Information);
            return;
        }
        // Song rows are never shell-opened, even when they have a file. The file must exist and
        // the mode must be one of the five listed; otherwise the row falls through to the stage
        // window.
        if (kind != "song" && model.Path.Length > 0 && File.Exists(model.Path) &&
            model.Mode is "picture" or "video" or "pdf" or "audio" or "slides")
        {
            // If the shell launch throws, the error is logged and the stage preview below is shown
            // instead.
            try
            {
                Process.Start(new ProcessStartInfo(model.Path) { UseShellExecute = true });
                return;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The worship planner could not preview " +
                    model.Path, ex);
            }
        }
        FormWorshipStage.Show(this, OrderScreen(), model);
    }

    /// <summary>
    /// Branch order matters. A song or deck is handled first, and a row with a source screen goes
    /// to EditItem before the "file" mode is checked, so such a row never reaches OpenSharedFile.
    /// </summary>
    private void EditChosen(int index)
    {
        if (index < 0 || index >= _items.Count)
        {
            return;
        }
        string mode = WorshipItemEdit.Choose(_items[index].Kind,
            IsDeckPowerPoint(_items[index]));
        if (mode == "song")
        {
            EditSong(index);
        }
        else if (mode == "deck")
        {
            OpenDeckPowerPoint(_items[index], slideshow: false);
        }
        else if (HasSourceScreen(_items[index]))
        {
            EditItem(index);
        }
        else if (mode == "file")
        {
            OpenSharedFile(index);
        }
        else
        {
            EditFields(index);
        }
    }

    /// <summary>
    /// Opens Explorer with the file highlighted through "/select,". The quotes keep a path with
    /// spaces in one argument. A blank or missing path, or a failed launch, leaves the NoFile
    /// status.
    /// </summary>
    private void OpenFileLocation(int index)
    {
        string path = FileOf(_items[index]);
        if (path.Length == 0 || !File.Exists(path))
        {
            _status.Text = Strings.Get("Worship_NoFile");
            return;
        }
        try
        {
            Process.Start(new ProcessStartInfo("explorer.exe",
                "/select,\"" + path + "\"") { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The worship planner could not show " + path, ex);
            _status.Text = Strings.Get("Worship_NoFile");
        }
    }

    /// <summary>
    /// Prefers the "file" key in ItemJson, then the video reference, and returns an empty string
    /// when neither is set.
    /// </summary>
    private static string FileOf(WorshipPlanItem item)
    {
        string path = WorshipItemCapture.Get(item.ItemJson, "file");
        return path.Length > 0 ? path : item.Video?.Reference ?? string.Empty;
    }

    /// <summary>
    /// Only records the selection. The call is ignored while the list is being restored or when the
    /// index is out of range.
    /// </summary>
    private void ShowInline(int index)
    {
        if (_restoringList || index < 0 || index >= _items.Count)
        {
            return;
        }
        _selected = index;
    }

    /// <summary>
    /// _fillingFields stays true for the whole fill and is reset in finally, even if a setter
    /// throws. The type is chosen before any box is set.
    /// </summary>
    private void FillFromItem(WorshipPlanItem item)
    {
        _fillingFields = true;
        try
        {
        ChooseType(WorshipItemKinds.Normalize(item.Kind));
        SetBox("TextFilePath", WorshipItemCapture.Get(item.ItemJson, "file"));
        SetBox("TextScripture", item.Scripture);
        SetBox("TextTranslation", WorshipItemCapture.Get(item.ItemJson, "translation"));
        SetBox("TextSlideStart", WorshipItemCapture.Get(item.ItemJson, "startSlide"));
        // The heading falls back to the row title when ItemJson has no "heading".
        SetBox("TextSlideHeading", FirstText(item, "heading"));
        SetBox("TextSlideBody", WorshipItemCapture.Get(item.ItemJson, "body"));
        // The image and message seconds boxes both read the same "seconds" key.
        SetBox("TextImageSeconds", WorshipItemCapture.Get(item.ItemJson, "seconds"));
        SetBox("TextPdfPages", WorshipItemCapture.Get(item.ItemJson, "pages"));
        SetBox("TextWebUrl", WorshipItemCapture.Get(item.ItemJson, "url"));
        SetBox("TextCameraSource", WorshipItemCapture.Get(item.ItemJson, "source"));
        SetBox("TextCountdown", WorshipItemCapture.Get(item.ItemJson, "until"));
        SetBox("TextCountdownMessage", WorshipItemCapture.Get(item.ItemJson, "message"));
        SetBox("TextMessage", WorshipItemCapture.Get(item.ItemJson, "text"));
        SetBox("TextMessageSeconds", WorshipItemCapture.Get(item.ItemJson, "seconds"));
        SetBox("TextHeaderHeading", item.Title);
        SetBox("TextPlaceholderWhat", WorshipItemCapture.Get(item.ItemJson, "what"));
        SetBox("TextPlaceholderWho", WorshipItemCapture.Get(item.ItemJson, "who"));
        SetBox("TextMomentName", WorshipItemCapture.Get(item.ItemJson, "name"));
        SetBox("TextMomentDescription", WorshipItemCapture.Get(item.ItemJson, "description"));
        // A zero or negative duration leaves the box empty rather than showing "0". Digits are
        // written in invariant culture.
        SetBox("TextDuration", item.DurationSeconds > 0
            ? item.DurationSeconds.ToString(CultureInfo.InvariantCulture) : string.Empty);
        SetBox("TextNote", item.Note);
        SetBox("TextTime", ServiceOrderClock.Format(item.StartTime));
        // Without a Video record the link and license boxes are not touched, so they keep whatever
        // text they held before.
        if (item.Video is not null)
        {
            SetBox("TextVideoLink", item.Video.Reference);
            SetBox("TextVideoLicense", item.Video.LicenseNote);
        }
        // A box is checked only for the exact string "true"; "True" or "1" leaves it unchecked.
        SetCheck("CheckSlideLoop", WorshipItemCapture.Get(item.ItemJson, "loop") == "true");
        SetCheck("CheckAudioOver",
            WorshipItemCapture.Get(item.ItemJson, "overSlides") == "true");
        SetCheck("CheckWebRefresh",
            WorshipItemCapture.Get(item.ItemJson, "refresh") == "true");
        SetCheck("CheckCameraAudio",
            WorshipItemCapture.Get(item.ItemJson, "audio") == "true");
        // The saved row must be able to reopen its own library song, not
        // merely display its title.
        SelectSong(item);
        }
        finally
        {
            _fillingFields = false;
        }
    }

    /// <summary>
    /// Returns the stored value for the key, or the row title when that value is empty.
    /// </summary>
    private static string FirstText(WorshipPlanItem item, string key)
    {
        string value = WorshipItemCapture.Get(item.ItemJson, key);
        return value.Length > 0 ? value : item.Title;
    }

    /// <summary>
    /// Relies on _songs listing songs in the same order as _librarySongs, because a position in one
    /// is used as SelectedIndex in the other. A row without a positive SongId, or one that has no
    /// match, leaves the selection alone. The first match wins in each loop.
    /// </summary>
    private void SelectSong(WorshipPlanItem item)
    {
        if (item.SongId <= 0)
        {
            return;
        }
        for (int i = 0; i < _librarySongs.Count; i++)
        {
            if (_librarySongs[i].SongId == item.SongId)
            {
                _songs.SelectedIndex = i;
                break;
            }
        }
        for (int i = 0; i < _arrangementRows.Count; i++)
        {
            if (_arrangementRows[i].ArrangementId == item.ArrangementId)
            {
                _arrangements.SelectedIndex = i;
                break;
            }
        }
    }

    /// <summary>
    /// Does nothing when no control has that name or the control is not a TextBox. A null value
    /// becomes empty text.
    /// </summary>
    private void SetBox(string name, string value)
    {
        if (PaletteControl(name) is TextBox box)
        {
            box.Text = value ?? string.Empty;
        }
    }

    /// <summary>
    /// Like SetBox, but only for CheckBox controls.
    /// </summary>
    private void SetCheck(string name, bool value)
    {
        if (PaletteControl(name) is CheckBox box)
        {
            box.Checked = value;
        }
    }

    /// <summary>
    /// In update mode the button shows the update caption. Otherwise its caption follows the
    /// current _addKind, or "song" when no kind has been chosen yet.
    /// </summary>
    private void SetAddCaption(bool update)
    {
        if (PaletteControl("ButtonAddThis") is not RockPillButton add)
        {
            return;
        }
        if (update)
        {
            add.Text = Strings.Get("Worship_UpdateThis");
            LorleVelToolTips.Set(add, "Worship_UpdateThis_ToolTip", true);
            return;
        }
        add.Text = Strings.Get(AddButtonKey(_addKind.Length == 0 ? "song" : _addKind));
        LorleVelToolTips.Set(add, "Worship_AddThis_ToolTip", true);
    }

    /// <summary>
    /// Focuses the first field that the layout lists for the selected row's kind, if there is one.
    /// </summary>
    private void FocusFirstField()
    {
        int index = SelectedIndex();
        if (index < 0)
        {
            return;
        }
        ShowInline(index);
        string first = WorshipAddItemLayout.FieldNames(_items[index].Kind).FirstOrDefault();
        if (!string.IsNullOrEmpty(first))
        {
            PaletteControl(first)?.Focus();
        }
    }

    /// <summary>
    /// Searches nested children by Name and returns the first match. Returns null before the
    /// palette exists or for an empty name.
    /// </summary>
    private Control? PaletteControl(string name)
    {
        if (_palette is null || string.IsNullOrEmpty(name))
        {
            return null;
        }
        var found = _palette.Controls.Find(name, searchAllChildren: true);
        return found.Length == 0 ? null : found[0];
    }

    /// <summary>
    /// Runs only once: later calls return because _addActions is already set. It docks a 56-pixel
    /// panel at the bottom and moves the two action buttons into it at x 8 and x 220.
    /// </summary>
    private void EnsureAddActions()
    {
        if (_palette is null || _addActions is not null)
        {
            return;
        }
        _addActions = new Panel
        {
            Name = "PanelAddActions",
            Dock = DockStyle.Bottom,
            Height = 56,
            BackColor = Color.White
        };
        _palette.Controls.Add(_addActions);
        MoveAction("ButtonProgramSupport", 8);
        MoveAction("ButtonAddThis", 220);
    }

    /// <summary>
    /// The Controls[name] indexer looks only at direct children of the palette, so a button nested
    /// deeper is not moved. The panel grows to fit the button with 6 pixels above and below. For
    /// example, a 50-pixel button raises the height from 56 to 62.
    /// </summary>
    private void MoveAction(string name, int left)
    {
        if (_palette is null || _addActions is null)
        {
            return;
        }
        var button = _palette.Controls[name];
        if (button is null)
        {
            return;
        }
        _palette.Controls.Remove(button);
        button.Location = new Point(left, 6);
        _addActions.Controls.Add(button);
        _addActions.Height = Math.Max(_addActions.Height, button.Height + 12);
    }

    /// <summary>
    /// A drag starts only after the left button has moved at least 8 pixels in combined X and Y
    /// distance. Moving 5 right and 3 down starts it; moving 4 and 3 does not. Clearing down before
    /// DoDragDrop makes one press start at most one drag. Each tile keeps its own start point in
    /// the closure.
    /// </summary>
    private void WireKindDrag(Control tile, string kind)
    {
        Point? down = null;
        tile.MouseDown += (_, args) =>
        {
            if (args.Button == MouseButtons.Left)
            {
                down = args.Location;
            }
        };
        tile.MouseMove += (_, args) =>
        {
            if (down is not { } start || args.Button != MouseButtons.Left)
            {
                return;
            }
            if (Math.Abs(args.X - start.X) + Math.Abs(args.Y - start.Y) < 8)
            {
                return;
            }
            down = null;
            tile.DoDragDrop(new WorshipKindDrag { Kind = kind }, DragDropEffects.Copy);
        };
        tile.MouseUp += (_, _) => down = null;
    }

    /// <summary>
    /// Uses the order view's selection when that view exists, and _selected otherwise.
    /// </summary>
    private void FillInsertMenus(ToolStripMenuItem above, ToolStripMenuItem below)
    {
        int selected = _order is null ? _selected : _order.Selected;
        FillInsertMenusAt(above, below, selected);
    }

    internal void FillInsertMenusAt(ToolStripMenuItem above, ToolStripMenuItem below, int index)
    {
        FillInsertMenusAt(above, below, index, null);
    }

    /// <summary>
    /// Both submenus are cleared and rebuilt on every call, so click handlers bound to an earlier
    /// index are thrown away. The actor stored here is the form RunInsert later lends to
    /// _actionForm.
    /// </summary>
    internal void FillInsertMenusAt(ToolStripMenuItem above, ToolStripMenuItem below,
        int index, Form? actor)
    {
        _insertActor = actor;
        above.DropDownItems.Clear();
        below.DropDownItems.Clear();
        above.DropDown.ShowItemToolTips = below.DropDown.ShowItemToolTips = true;
        FillKindMenu(above.DropDownItems, "above", index);
        FillKindMenu(below.DropDownItems, "below", index);
    }

    /// <summary>
    /// Settings are reloaded on every call. The main list takes the first six saved kinds,
    /// normalizes them, keeps only palette kinds and removes duplicates, so it can end up shorter
    /// than six. If every saved kind is filtered out, the main list stays empty rather than using
    /// the defaults.
    /// </summary>
    private void FillKindMenu(ToolStripItemCollection parent, string place, int index)
    {
        var settings = WorshipPlannerSettings.Load();
        var main = settings.MainItemKinds is { Count: > 0 }
            ? settings.MainItemKinds.Take(6).Select(WorshipItemKinds.Normalize)
                .Where(WorshipItemKinds.OnPalette).Distinct(StringComparer.Ordinal).ToList()
            : WorshipItemKinds.DefaultMain.ToList();
        // "More" holds every palette kind not already in the main list, kept in palette order.
        var more = new List<string>();
        foreach (var kind in WorshipItemKinds.Palette)
        {
            if (!main.Contains(kind, StringComparer.Ordinal))
            {
                more.Add(kind);
            }
        }
        AddInsertGroup(parent, "Worship_InsertGroupMain", main, place, index);
        parent.Add(new ToolStripSeparator());
        AddInsertGroup(parent, "Worship_InsertGroupMore", more, place, index);
        // The deck submenu is added only when generated decks exist. Each deck's token is "deck:"
        // plus its id in invariant digits; deck 12 gives "deck:12". A deck with a blank name uses
        // the generic caption.
        if (_generatedDecks.Count > 0)
        {
            parent.Add(new ToolStripSeparator());
            var decks = new ToolStripMenuItem
            {
                Name = "MenuInsertDecks",
                Text = Strings.Get("Worship_InsertGroupDecks"),
                ToolTipText = Strings.Get("Worship_InsertGroupDecks_ToolTip"),
                AutoToolTip = false
            };
            decks.DropDown.ShowItemToolTips = true;
            foreach (GeneratedDeckDefinition deck in _generatedDecks)
            {
                int deckId = deck.DeckId;
                string token = "deck:" + deckId.ToString(CultureInfo.InvariantCulture);
                var one = new ToolStripMenuItem
                {
                    Text = string.IsNullOrWhiteSpace(deck.Name)
                        ? Strings.Get("Worship_GeneratedDecks") : deck.Name,
                    ToolTipText = Strings.Get("Worship_InsertDeck_ToolTip"),
                    AutoToolTip = false
                };
                one.Click += (_, _) => RunInsert(place, index, token);
                decks.DropDownItems.Add(one);
            }
            parent.Add(decks);
        }
    }

    /// <summary>
    /// Each kind becomes a menu item that calls RunInsert with the place, the index and that kind.
    /// A group's tooltip key is its caption key plus "_ToolTip".
    /// </summary>
    private void AddInsertGroup(ToolStripItemCollection parent, string captionKey,
        IReadOnlyList<string> kinds, string place, int index)
    {
        var group = new ToolStripMenuItem
        {
            Text = Strings.Get(captionKey),
            ToolTipText = Strings.Get(captionKey + "_ToolTip"),
            AutoToolTip = false
        };
        group.DropDown.ShowItemToolTips = true;
        foreach (string kind in kinds)
        {
            string captured = kind;
            var item = new ToolStripMenuItem
            {
                Text = Strings.Get(KindTextKey(kind)),
                ToolTipText = Strings.Get("Worship_CardInsertKind_ToolTip"),
                AutoToolTip = false
            };
            item.Click += (_, _) => RunInsert(place, index, captured);
            group.DropDownItems.Add(item);
        }
        // Only the main group gets the chosen-clip entry, added after its kinds.
        if (captionKey == "Worship_InsertGroupMain")
        {
            AddChosenClipItem(group, place, index);
        }
        parent.Add(group);
    }

    /// <summary>
    /// Adds an entry that inserts the "chosen" token at the same place and index as its group.
    /// </summary>
    private void AddChosenClipItem(ToolStripMenuItem group, string place, int index)
    {
        var chosen = new ToolStripMenuItem
        {
            Name = "MenuChosenClip",
            Text = Strings.Get("Worship_ChosenClip"),
            ToolTipText = Strings.Get("Worship_ChosenClip_ToolTip"),
            AutoToolTip = false
        };
        chosen.Click += (_, _) => RunInsert(place, index, "chosen");
        group.DropDown.ShowItemToolTips = true;
        group.DropDownItems.Add(chosen);
    }

    /// <summary>
    /// "end" appends straight to the list without an actor. Other places send a command such as
    /// "above:song" to HandleOrderCommand. _actionForm holds the stored actor only during that call
    /// and is cleared in finally, even if the call throws.
    /// </summary>
    private void RunInsert(string place, int index, string token)
    {
        if (place == "end")
        {
            InsertToken(_items.Count, token);
            return;
        }

        _actionForm = _insertActor;
        try
        {
            HandleOrderCommand(index, place + ":" + token);
        }
        finally
        {
            _actionForm = null;
        }
    }

    private void ActivateCard(int index)
    {
        OpenViewer(index);
    }

    /// <summary>
    /// The viewer opens only when no viewer is already open, the order view exists and the index is
    /// valid. The _viewerOpen flag, reset in finally, stops a second viewer from opening while one
    /// is shown. Entry, skip, choice and exit are logged.
    /// </summary>
    private void OpenViewer(int index)
    {
        SimpleFileLogger.LogInfo("Worship preview open enter index " +
            index.ToString(CultureInfo.InvariantCulture));
        if (_viewerOpen || _order is null || index < 0 || index >= _items.Count)
        {
            SimpleFileLogger.LogInfo("Worship preview open leave index " +
                index.ToString(CultureInfo.InvariantCulture) + " skipped");
            return;
        }
        _selected = index;
        _viewerOpen = true;
        try
        {
            _order.Choose(index);
            _order.PrepareMenu(index);
            string title = CardTitle(_items[index]);
            var model = ModelFor(_items[index]);
            SimpleFileLogger.LogInfo("Worship preview open showing index " +
                index.ToString(CultureInfo.InvariantCulture) + " kind " +
                WorshipItemKinds.Normalize(_items[index].Kind) + " mode " + (model.Mode ?? string.Empty));
            int selection = index;
            var action = FormWorshipItemViewer.Show(this, OrderScreen(), title,
                model, _order.CardMenu);
            // The index is checked again against the current count because the list may have
            // changed while the viewer was shown.
            if (selection < 0 || selection >= _items.Count)
            {
                return;
            }
            // Each viewer choice sends the row to its own handler. OpenForm uses the screen named
            // by the model, and any other choice only logs.
            if (action == WorshipViewerChoice.Edit)
            {
                EditChosen(selection);
            }
            else if (action == WorshipViewerChoice.View)
            {
                PreviewItem(selection);
            }
            else if (action == WorshipViewerChoice.OpenForm)
            {
                OpenDeck(model.OpenScreen);
            }
            else if (action == WorshipViewerChoice.SongSelect)
            {
                // Search for the song named on this card without leaving the
                // planner or disturbing the selected service row.
                ImportLyricsForPreview(model);
            }
            SimpleFileLogger.LogInfo("Worship preview open leave index " +
                selection.ToString(CultureInfo.InvariantCulture) + " choice " + action.ToString());
        }
        finally
        {
            _viewerOpen = false;
        }
    }

    /// <summary>
    /// Songs go to EditSong. Other rows open the field popup, with an open-source callback only
    /// when the row has a source screen. _replaceIndex makes PlaceItem replace this row instead of
    /// inserting one, and is reset to -1 afterward. A cancelled popup changes nothing.
    /// </summary>
    private void EditFields(int index)
    {
        if (index < 0 || index >= _items.Count)
        {
            return;
        }
        _selected = index;
        if (WorshipItemKinds.Normalize(_items[index].Kind) == "song")
        {
            EditSong(index);
            return;
        }
        Action? open = HasSourceScreen(_items[index]) ? (() => EditItem(index)) : null;
        var item = AskFields(_items[index].Kind, _items[index], open);
        if (item is null)
        {
            return;
        }
        _replaceIndex = index;
        PlaceItem(item);
        _replaceIndex = -1;
        // Placing the item replaces the row only in memory; persist it so
        // reopening the plan keeps the edit.
        PersistLine(index, true);
    }

    /// <summary>
    /// True for song, speaker, prayer and announcements rows. A generated row qualifies when its
    /// deck source is check-email, prayer or calendar; the match ignores case.
    /// </summary>
    private bool HasSourceScreen(WorshipPlanItem item)
    {
        string kind = WorshipItemKinds.Normalize(item.Kind);
        return kind is "song" or "speaker" or "prayer" or "announcements" ||
            (kind == "generated" &&
             WorshipGeneratedDeckMatch.SourceFor(item.Kind, item.Title,
                item.GeneratedDeckId, _generatedDecks).
             Equals("check-email", StringComparison.OrdinalIgnoreCase)) ||
            (kind == "generated" &&
             WorshipGeneratedDeckMatch.SourceFor(item.Kind, item.Title,
                item.GeneratedDeckId, _generatedDecks).
             Equals("prayer", StringComparison.OrdinalIgnoreCase)) ||
            (kind == "generated" &&
             WorshipGeneratedDeckMatch.SourceFor(item.Kind, item.Title,
                item.GeneratedDeckId, _generatedDecks).
             Equals("calendar", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Songs return null at once. Other kinds get a popup filled with the speakers, the library
    /// songs and an arrangement loader.
    /// </summary>
    private WorshipPlanItem? AskFields(string kind, WorshipPlanItem? existing,
        Action? openSource)
    {
        if (WorshipItemKinds.Normalize(kind) == "song")
        {
            // Songs are edited in the full plan window, not in the field popup.
            return null;
        }
        // Copies each speaker into a popup-specific record that carries the display name.
        var speakers = new List<WorshipFieldPerson>();
        foreach (var person in _speakers)
        {
            speakers.Add(new WorshipFieldPerson
            {
                PersonId = person.PersonId,
                Name = PersonName(person)
            });
        }
        var item = FormWorshipItemFields.Ask(ActionForm, OrderScreen(), kind, existing,
            _librarySongs, speakers, LoadFieldArrangements, openSource,
            SearchSongSelectForFields, out bool opened);
        // The source screen opens only after the popup has closed, when the popup reports that the
        // user asked for it.
        if (opened)
        {
            openSource?.Invoke();
        }
        return item;
    }

    /// <summary>
    /// Sample mode and non-positive ids get an empty list without touching the database.
    /// </summary>
    private IReadOnlyList<SongArrangement> LoadFieldArrangements(int songId)
    {
        if (_sample || songId <= 0)
        {
            return Array.Empty<SongArrangement>();
        }
        return SongArrangementDatabase.Instance.List(songId);
    }

    /// <summary>
    /// Gives the order view's client area in screen coordinates for dialog placement, or
    /// Rectangle.Empty before that view has a handle.
    /// </summary>
    private Rectangle OrderScreen()
    {
        return _order is { IsHandleCreated: true }
            ? _order.RectangleToScreen(_order.ClientRectangle) : Rectangle.Empty;
    }

    /// <summary>
    /// The "end" place with index Count makes every entry in this menu append to the plan. The menu
    /// opens just under the anchor.
    /// </summary>
    private void ShowAddMenu(Control anchor)
    {
        var menu = new ContextMenuStrip { Name = "MenuAddItem" };
        menu.ShowItemToolTips = true;
        FillKindMenu(menu.Items, "end", _items.Count);
        menu.Show(anchor, new Point(0, anchor.Height));
    }

    /// <summary>
    /// Does nothing while presentation fields are locked. An existing folder is preselected, and
    /// the choice is saved only on OK.
    /// </summary>
    private void BrowseOutputFolder()
    {
        if (PresentationFieldsLocked())
        {
            return;
        }
        using FolderBrowserDialog folders = new()
        {
            Description = Strings.Get("Worship_OutputFolder"),
            UseDescriptionForTitle = true,
            ShowNewFolderButton = true
        };
        string current = _output.Text.Trim();
        if (current.Length > 0 && Directory.Exists(current))
        {
            folders.SelectedPath = current;
        }
        if (OwnedDialog.ShowFileDialog(this, folders) == DialogResult.OK)
        {
            _output.Text = folders.SelectedPath;
            SaveOutputFolder();
        }
    }

    /// <summary>
    /// An empty folder counts as reachable. IO, access and argument errors make the folder
    /// unreachable instead of throwing.
    /// </summary>
    private bool OutputFolderReachable()
    {
        string folder = _output.Text.Trim();
        try
        {
            return folder.Length == 0 || Directory.Exists(folder);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException)
        {
            return false;
        }
    }

    /// <summary>
    /// Every activation of the form re-checks deck status with the reason "focus".
    /// </summary>
    protected override void OnActivated(EventArgs e)
    {
        base.OnActivated(e);
        RefreshDeckStatus("focus");
    }

    /// <summary>
    /// Only one export runs at a time: a call made while busy just sets the queued flag. The three
    /// slide-deck/PDF pairs are inspected, and an export starts only if at least one needs
    /// regenerating. The completion callback is sent back to the form with BeginInvoke. A failure
    /// there is logged, for example when the form's handle is gone.
    /// </summary>
    private void QueueDeckPdfRefresh(string reason)
    {
        if (_sample || IsDisposed)
        {
            return;
        }
        if (_deckPdfBusy)
        {
            _deckPdfQueued = true;
            return;
        }
        var defs = new List<(string, string)>
        {
            (_sermonPptx, _sermonPdf), (_prayerPptx, _prayerPdf),
            (_announcePptx, _announcePdf)
        };
        IReadOnlyList<PresenterDeckCheck> checks = PresenterDeckRefresh.InspectAll(defs, reason);
        bool needs = false;
        foreach (PresenterDeckCheck check in checks)
        {
            needs |= check.Regenerate;
        }
        if (!needs)
        {
            return;
        }
        _deckPdfBusy = true;
        _status.Text = Strings.Get("Presenter_UpdatingSlides");
        PresenterDeckRefresh.RegenerateAsync(checks, null, wrote =>
        {
            try
            {
                BeginInvoke(new Action(() => FinishDeckPdfRefresh(wrote)));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Could not refresh the planner after a deck PDF export.", ex);
            }
        });
    }

    /// <summary>
    /// The busy flag is cleared first, even if the form has been disposed. A written PDF or a
    /// queued request triggers RefreshDecks. Otherwise the status is cleared only if it still shows
    /// the updating text, so a newer message is kept.
    /// </summary>
    private void FinishDeckPdfRefresh(bool wrote)
    {
        _deckPdfBusy = false;
        if (IsDisposed)
        {
            return;
        }
        bool runAgain = _deckPdfQueued;
        _deckPdfQueued = false;
        if (wrote || runAgain)
        {
            RefreshDecks();
        }
        else if (string.Equals(_status.Text, Strings.Get("Presenter_UpdatingSlides"), StringComparison.Ordinal))
        {
            _status.Text = string.Empty;
        }
    }

    /// <summary>
    /// Builds one presenter line per non-null row. BuildPresenterLine raises the undone count
    /// through ref, and any count above zero shows a warning, but the presenter still opens. The
    /// start time is worked out from the service date and the rows' start times. Any exception is
    /// logged and shown in both the status bar and a warning dialog.
    /// </summary>
    private void PresentService()
    {
        try
        {
            var lines = new List<PresenterLine>();
            int undone = 0;
            foreach (var item in _items)
            {
                if (item is null) continue;
                lines.Add(BuildPresenterLine(item, ref undone));
            }
            if (undone > 0)
            {
                _status.Text = Strings.Get("Presenter_SlideFailed");
            }
            FetchPlanBackgrounds();
            FormPresenterService.Open(this, lines,
                StageView.PlanStart(_plan.ServiceDate,
                    _items.Select(item => item.StartTime)), _plan.ServiceName);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not open the presenter.", ex);
            _status.Text = Strings.Get("Presenter_OpenFailed");
            OwnedDialog.ShowMessage(this, Strings.Get("Presenter_OpenFailed"),
                Strings.Get("Presenter_Window"), MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }
    }
}
