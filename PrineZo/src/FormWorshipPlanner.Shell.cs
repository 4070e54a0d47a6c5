/*
 * Builds the worship planner's main screen in code. BuildShell fills one body panel with the date
 * and service pickers, the mode tabs, the order board, the deck column, several hidden alternative
 * views and the two bottom button rows, and routes each control's events to planner methods such
 * as TryLoadService, ReorderCards and SaveClicked. BuildPalette assembles the hidden add-item
 * panel. It adds one tile per palette kind, then the song, scripture, speaker, note and time
 * fields, and ends with AddFieldLabels and PlaceAddPalette. KindTextKey and KindTipKey turn kind
 * strings into resource keys, falling back to generic keys for any kind they do not list.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PrineZo.UI;
namespace PrineZo
{
	public partial class FormWorshipPlanner : Form
	{
		/// <summary>
		/// Runs through the shell controls in a fixed order. _date, _service, _status and
		/// _backgroundNote already exist and are only configured here, while the boards, panels and
		/// tabs are created here. Calling this again would attach a second set of handlers to the
		/// existing fields.
		/// </summary>
		void BuildShell(Panel body)
		{
			AddLabel(body, Strings.Get("Worship_Date"), 8, 10, "LabelDate");
			_date.Name = "DateService";
			_date.Location = new System.Drawing.Point(140, 4);
			_date.Size = new System.Drawing.Size(140, 32);
			PlainDateFormat.Apply(_date, "M/d/yyyy");
			// ValueChanged fires for changes made in code as well as by the user, so both reach
			// ChangeDate at once.
			_date.ValueChanged += (_, _) => ChangeDate();
			body.Controls.Add(_date);
			AddLabel(body, Strings.Get("Worship_Service"), 288, 10, "LabelService");
			_service.Name = "ComboService";
			_service.Location = new System.Drawing.Point(360, 4);
			_service.Size = new System.Drawing.Size(150, 32);
			_service.DropDownStyle = ComboBoxStyle.DropDown;
			// DropDown style lets the user type a service name, and typed text raises no
			// SelectedIndexChanged, so Leave also calls TryLoadService. Picking from the list and
			// then leaving the box therefore calls it twice.
			_service.SelectedIndexChanged += (_, _) => TryLoadService();
			_service.Leave += (_, _) => TryLoadService();
			body.Controls.Add(_service);
			AddButton(body, "ButtonLoadPlan", "Worship_LoadPlan", "Worship_LoadPlan_ToolTip", (_, _) => LoadClicked(), 518, 2, 140, true);
			// The tab ids "order", "week" and "more" are what ModeChosen receives when a tab is
			// chosen.
			_modes = new RockTabStrip { Name = "ModeTabs", Location = new System.Drawing.Point(8, 44), Size = new System.Drawing.Size(1248, 40), PanelColor = RockTheme.Page };
			_modes.AddTab("order", Strings.Get("Worship_TabOrder"), "Worship_TabOrder_ToolTip");
			_modes.AddTab("week", Strings.Get("Worship_TabWeek"), "Worship_TabWeek_ToolTip");
			_modes.AddTab("more", Strings.Get("Worship_More"), "Worship_More_ToolTip");
			_modes.TabChosen += ModeChosen;
			body.Controls.Add(_modes);
			_planningBar = BuildPlanningBar();
			_planningBar.Location = new System.Drawing.Point(8, 200);
			body.Controls.Add(_planningBar);
			// The order board, week board, add palette and More panel all start at (8,44) with a
			// height of 512. Of these, only the order board is left visible here; the other three
			// start hidden.
			_order = new WorshipOrderBoard { Location = new System.Drawing.Point(8, 44), Size = new System.Drawing.Size(760, 512) };
			LorleVelToolTips.Set(_order, "Worship_OrderBoard_ToolTip", false);
			// A pick copies the board's selection into _selected, shows it inline, then hands
			// focus back to the board. BeginInvoke queues the focus call so it runs after the
			// current event finishes. BeginInvoke needs a created handle, and the queued call
			// checks IsDisposed again because the board may be gone by then. When MenuKeepsFocus
			// is set, focus is left where the menu put it.
			_order.Picked += (_, _) =>
			{
				_selected = _order.Selected;
				ShowInline(_selected);
				if (_order.IsHandleCreated && !_order.MenuKeepsFocus)
					_order.BeginInvoke(() => { if (!_order.IsDisposed && _order.CanFocus) _order.Focus(); });
			};
			_order.Reordered += ReorderCards;
			_order.DeckDropped += InsertDeck;
			_order.MediaDropped += AttachProMedia;
			_order.CardCommand += CardCommand;
			_order.CardActivated += ActivateCard;
			_order.ThumbOpened += OpenViewer;
			_order.FilesDropped += DropFiles;
			_order.KindDropped += DropKind;
			_order.InsertMenus += FillInsertMenus;
			// DeckLine is assigned rather than subscribed, so LineForDeck replaces whatever
			// handler it held.
			_order.DeckLine = LineForDeck;
			body.Controls.Add(_order);
			_decks = new Panel { Name = "PanelDecks", Location = new System.Drawing.Point(776, 44), Size = new System.Drawing.Size(496, 512), BackColor = RockTheme.Page };
			_announceView = CreateDeck("AnnouncementsDeck", "Worship_ButtonOpenAnnouncements_ToolTip", "Announcements", 0, null);
			_prayerView = CreateDeck("PrayerDeck", "Worship_ButtonOpenPrayer_ToolTip", "PrayerRequests", 172, null);
			_sermonView = CreateDeck("SermonDeck", "Worship_ButtonOpenSermon_ToolTip", "SermonNotes", 344, null);
			// Each deck's reorder is wired under its own key; the sermon deck uses "speaker", not
			// "sermon".
			WireDeckReorder(_announceView, "announcements");
			WireDeckReorder(_prayerView, "prayer");
			WireDeckReorder(_sermonView, "speaker");
			PlaceDecks();
			body.Controls.Add(_decks);
			// Takes the same spot as the deck column but starts hidden, and the button that opens
			// it through ShowView("media") is hidden too.
			_proMedia = new ProPresenterMediaPanel
			{
				Location = new System.Drawing.Point(776, 44),
				Size = new System.Drawing.Size(496, 512),
				Visible = false
			};
			_proMedia.LiveService = ProPresenterMediaLive;
			body.Controls.Add(_proMedia);
			_tabMedia = AddButton(body, "ButtonProMedia", "ProMedia_Open", "ProMedia_Open_ToolTip", (_, _) => ShowView("media"), 598, 576, 250);
			_tabMedia.Visible = false;
			BuildSongSelect(body);
			_week = new WorshipWeekBoard { Location = new System.Drawing.Point(8, 44), Size = new System.Drawing.Size(1248, 512), Visible = false };
			body.Controls.Add(_week);
			_palette = BuildPalette();
			_palette.Visible = false;
			body.Controls.Add(_palette);
			_more = new Panel { Name = "PanelMore", Location = new System.Drawing.Point(8, 44), Size = new System.Drawing.Size(1248, 512), Visible = false, AutoScroll = false, BackColor = RockTheme.Page };
			BuildMore(_more);
			body.Controls.Add(_more);
			// The styling applies only if BuildMore created a Label named LabelEmail; otherwise it
			// is skipped. UseMnemonic is off so an ampersand in the text shows literally instead
			// of marking an access key.
			if (_more.Controls["LabelEmail"] is Label emailLabel)
			{
				emailLabel.Text = Strings.Get("Worship_EmailAddress");
				emailLabel.Font = new System.Drawing.Font("Segoe UI", 12F);
				emailLabel.ForeColor = System.Drawing.Color.Black;
				emailLabel.BackColor = RockTheme.Page;
				emailLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;	// plain, left-aligned caption
				emailLabel.UseMnemonic = false;
				emailLabel.AutoEllipsis = false;
			}
			LorleVelToolTips.Set(_email, "WorshipPlanner_TextEmail_ToolTip");
			_status.Name = "LabelStatus";
			_status.AutoSize = false;
			_status.Location = new System.Drawing.Point(8, 560);
			_status.Size = new System.Drawing.Size(1032, 68);
			_status.Font = new System.Drawing.Font("Segoe UI Semibold", 11F);
			_status.ForeColor = System.Drawing.Color.Black;
			// The status label and background note share the same yellow, which the
			// program-support button also uses.
			_status.BackColor = System.Drawing.Color.FromArgb(0xFF, 0xD2, 0x3F);
			_status.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			// A new text may need more or fewer lines, so the window is laid out again.
			_status.TextChanged += (_, _) => { if (_fittedWindow && !_arrangingShell) { _arrangingShell = true; try { ArrangeShell(); } finally { _arrangingShell = false; } } };
			body.Controls.Add(_status);
			_backgroundNote.Name = "LabelBackgroundFetch";
			_backgroundNote.AutoSize = false;
			_backgroundNote.Visible = false;
			_backgroundNote.Font = new System.Drawing.Font("Segoe UI Semibold", 11F);
			_backgroundNote.ForeColor = System.Drawing.Color.Black;
			_backgroundNote.BackColor = System.Drawing.Color.FromArgb(0xFF, 0xD2, 0x3F);
			_backgroundNote.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			_backgroundNote.Padding = new Padding(8, 2, 8, 2);
			body.Controls.Add(_backgroundNote);
			_undoService = AddButton(body, "ButtonUndoService", "Worship_UndoService", "Worship_UndoService_ToolTip", (_, _) => UndoRemoveService(), 856, 576, 180);
			_undoService.Visible = false;
			AddButton(body, "ButtonCheckEmail", "Worship_CheckEmail", "Worship_CheckEmail_ToolTip", (_, _) => CheckEmail(), 1048, 576, 200, true);
			// Declared first so the click lambda can capture it and pass the button itself to
			// ShowAddMenu as the menu's anchor. A click can only come after the assignment, so the
			// captured value is the button.
			RockPillButton addItem = null!;
			addItem = AddButton(body, "ButtonAddItem", "Worship_AddItem", "Worship_AddItem_ToolTip", (_, _) => ShowAddMenu(addItem), 8, 632, 120, true);
			var removeItem = AddButton(body, "ButtonRemoveItem", "Worship_RemoveItem", "Worship_RemoveItem_ToolTip", (_, _) => RemoveItem(), 132, 632, 160);
			// Remove and Clear All are drawn as danger buttons instead of light ones.
			removeItem.IsLight = false; removeItem.IsDanger = true;
			var clearAll = AddButton(body, "ButtonClearAll", "Worship_ClearAll", "Worship_ClearAll_ToolTip", (_, _) => ClearAllItems(), 296, 632, 120);
			clearAll.IsLight = false; clearAll.IsDanger = true;
			// Move takes a step: -1 moves the item one place up, and +1 moves it one place down.
			AddButton(body, "ButtonMoveUp", "Worship_MoveUp", "Worship_ButtonMoveUp_ToolTip", (_, _) => Move(-1), 424, 632, 110);
			AddButton(body, "ButtonMoveDown", "Worship_MoveDown", "Worship_ButtonMoveDown_ToolTip", (_, _) => Move(1), 542, 632, 130);
			var present = AddButton(body, "ButtonPresent", "Presenter_Open", "Presenter_Open_ToolTip", (_, _) => PresentService(), 680, 632, 160);
			PaintView(present);
			_buildMain = AddButton(body, "ButtonBuildNow", "Worship_BuildEasy", "Worship_BuildNow_ToolTip", (_, _) => BuildCurrent(), 848, 632, 230, true);
			var save = AddButton(body, "ButtonSave", "Worship_Save", "Worship_ButtonSave_ToolTip", (_, _) => SaveClicked(), 1086, 632, 140);
			PaintSave(save);
		}
		/// <summary>
		/// Builds the hidden add-item panel on a white background, at the same spot and size as the
		/// order board. Fields are placed and captioned first; the labels are then generated and
		/// the layout is done last.
		/// </summary>
		Panel BuildPalette()
		{
			var palette = new Panel { Name = "PanelAdd", Location = new System.Drawing.Point(8, 44), Size = new System.Drawing.Size(760, 512), Visible = false, BackColor = System.Drawing.Color.White };
			palette.Controls.Add(new Label
			{
				Name = "LabelAddTitle",
				AutoSize = false,
				Location = new System.Drawing.Point(12, 8),
				Size = new System.Drawing.Size(420, 24),
				Font = new System.Drawing.Font("Segoe UI Semibold", 13F),
				ForeColor = System.Drawing.Color.FromArgb(0x11, 0x11, 0x11),
				Text = Strings.Get("Worship_AddTitle")
			});
			_typeDetail = new Label
			{
				Name = "LabelTypeDetail",
				AutoSize = false,
				Location = new System.Drawing.Point(12, 300),
				Size = new System.Drawing.Size(730, 36),
				Font = new System.Drawing.Font("Segoe UI", 11F),
				ForeColor = System.Drawing.Color.FromArgb(0x11, 0x11, 0x11),
				Text = string.Empty
			};
			palette.Controls.Add(_typeDetail);
			palette.Controls.Add(new Label
			{
				Name = "LabelMoreItems",
				AutoSize = false,
				Text = Strings.Get("Worship_MoreItems"),
				ForeColor = System.Drawing.Color.Black,
				BackColor = System.Drawing.Color.White
			});
			// Looked up by name right after adding, since the label was created inline without a
			// variable.
			LorleVelToolTips.Set(palette.Controls["LabelMoreItems"],
				"Worship_MoreItems_ToolTip");
			AddKindButtons(palette);
			PlaceDetail(palette, Strings.Get("Worship_SongList"), _songs, 12, 342, 220);
			_songs.Name = "ComboSongs";
			_songs.Size = new System.Drawing.Size(220, 32);
			_songs.DropDownStyle = ComboBoxStyle.DropDownList;
			// Choosing a song reloads the arrangements, and choosing an arrangement shows its key,
			// so the two combos update in a chain.
			_songs.SelectedIndexChanged += (_, _) => LoadArrangements();
			PlaceDetail(palette, Strings.Get("Worship_Arrangement"), _arrangements, 250, 342, 150);
			_arrangements.Name = "ComboArrangements";
			_arrangements.SelectedIndexChanged += (_, _) => ShowArrangementKey();
			_arrangements.Size = new System.Drawing.Size(150, 32);
			// DropDownList allows only list entries, never free text.
			_arrangements.DropDownStyle = ComboBoxStyle.DropDownList;
			PlaceDetail(palette, Strings.Get("Worship_Scripture"), _scripture, 420, 342, 160);
			_scripture.Name = "TextScripture";
			_scripture.Size = new System.Drawing.Size(160, 32);
			PlaceDetail(palette, Strings.Get("Worship_Speaker"), _people, 590, 342, 150);
			_people.Name = "ComboSpeaker";
			_people.Size = new System.Drawing.Size(150, 32);
			_people.DropDownStyle = ComboBoxStyle.DropDownList;
			PlaceDetail(palette, Strings.Get("Worship_Note"), _note, 12, 392, 280);
			_note.Name = "TextNote";
			_note.Size = new System.Drawing.Size(280, 32);
			PlaceDetail(palette, Strings.Get("Worship_Time"), _time, 310, 392, 120);
			_time.Name = "TextTime";
			_time.Size = new System.Drawing.Size(120, 32);
			// The time is remembered when the box loses focus, not on each keystroke.
			_time.Leave += (_, _) => RememberTime();
			var addThis = AddButton(palette, "ButtonAddThis", "Worship_AddThis", "Worship_AddThis_ToolTip", (_, _) => AddSelected(), 450, 400, 280);
			PaintSave(addThis);
			AddVideoFields(palette);
			// These captions get empty names, so they cannot be found by name later.
			AddLabel(palette, Strings.Get("Worship_TypeName"), 12, 448, "");
			_typeName = new TextBox { Name = "TextTypeName", Location = new System.Drawing.Point(12, 470), Size = new System.Drawing.Size(220, 28) };
			LorleVelToolTips.Set(_typeName, "Worship_TypeName_ToolTip");
			palette.Controls.Add(_typeName);
			AddLabel(palette, Strings.Get("Worship_TypeDetail"), 244, 448, "");
			_typeEdit = new TextBox { Name = "TextTypeDetail", Location = new System.Drawing.Point(244, 470), Size = new System.Drawing.Size(300, 28) };
			LorleVelToolTips.Set(_typeEdit, "Worship_TypeDetail_ToolTip");
			palette.Controls.Add(_typeEdit);
			var saveTypes = AddButton(palette, "ButtonSaveTypes", "Worship_SaveTypes", "Worship_SaveTypes_ToolTip", (_, _) => SaveTypeNames(), 556, 462, 180);
			PaintSave(saveTypes);
			AddProgramSupport(palette);
			AddKindFields(palette);
			// Runs after every field has been added and named, so each captioned field gets its
			// label. A field added after this call would get none.
			AddFieldLabels(palette);
			PlaceAddPalette();
			return palette;
		}
		/// <summary>
		/// Adds one hidden caption label for each palette control that WorshipAddItemLayout says
		/// needs one. Its text is the resource looked up by that control's label key.
		/// </summary>
		static void AddFieldLabels(Panel palette)
		{
			var names = new List<string>();
			foreach (Control control in palette.Controls)															// collect first; adding while enumerating is not allowed
				if (WorshipAddItemLayout.ShowsCaption(control.Name)) names.Add(control.Name);
			// Each label is named "Label" plus the field's name; for example, a captioned TextNote
			// gets LabelTextNote. The new labels themselves are never scanned, because the names
			// were collected beforehand.
			foreach (string name in names)
			{
				string key = WorshipAddItemLayout.LabelKey(name);
				var label = new Label
				{
					Name = "Label" + name,
					Text = Strings.Get(key),
					AutoSize = false,
					ForeColor = System.Drawing.Color.Black,
					BackColor = System.Drawing.Color.White,
					TextAlign = System.Drawing.ContentAlignment.BottomLeft,
					Visible = false
				};
				palette.Controls.Add(label);
			}
		}
		/// <summary>
		/// AddTypeTile creates each tile at (0,0). The tile is then found under "ButtonType" plus
		/// the kind and renamed to "ButtonKind" plus the kind, so any later lookup must use the new
		/// name. If no tile is found, the kind gets no icon, colour or drag wiring.
		/// </summary>
		void AddKindButtons(Panel palette)
		{
			foreach (string kind in WorshipItemKinds.Palette)
			{
				string text = KindTextKey(kind);
				string tip = KindTipKey(kind);
				AddTypeTile(palette, kind, text, tip, 0, 0);
				if (palette.Controls["ButtonType" + kind] is RockPillButton button)
				{
					button.Name = "ButtonKind" + kind;													// this is the kind button, named for the kind
					// Video, camera and fade get dark faces with white text; every other kind
					// keeps the light style.
					if (kind == "video")
					{
						button.IsLight = false;
						button.ForeColor = System.Drawing.Color.White;									// white text to read on the dark face
						button.SetChromeFace(System.Drawing.Color.FromArgb(0x0F, 0x4C, 0x5C));
					}
					if (kind == "camera")
					{
						button.IsLight = false;
						button.ForeColor = System.Drawing.Color.White;									// white text to read on the dark face
						button.SetChromeFace(System.Drawing.Color.FromArgb(0x6D, 0x28, 0xD9));
					}
					if (kind == "fade")
					{
						button.IsLight = false;
						button.ForeColor = System.Drawing.Color.White;
						button.SetChromeFace(System.Drawing.Color.FromArgb(0x11, 0x18, 0x27));
					}
					button.Icon = WorshipKindIcons.For(kind);											// the shared icon
					WireKindDrag(button, kind);
				}
			}
		}
		/// <summary>
		/// Maps a kind to its caption key; for example, "pdf" gives "Worship_KindPdf". Any unlisted
		/// string, null included, falls to the "_" arm and gives "Worship_KindOther".
		/// </summary>
		static string KindTextKey(string kind) => kind switch
		{
			"song" => "Worship_KindSong",
			"scripture" => "Worship_KindScriptureReading",
			"powerpoint" => "Worship_KindPowerPoint",
			"video" => "Worship_KindVideo",
			"text" => "Worship_KindText",
			"image" => "Worship_KindImage",
			"pdf" => "Worship_KindPdf",
			"audio" => "Worship_KindAudio",
			"webpage" => "Worship_KindWeb",
			"camera" => "Worship_KindCamera",
			"countdown" => "Worship_KindCountdown",
			"message" => "Worship_KindMessage",
			"header" => "Worship_TypeHeader",
			"placeholder" => "Worship_KindPlaceholder",
			"moment" => "Worship_KindMoment",
			"fade" => "Worship_KindFade",
			_ => "Worship_KindOther"
		};
		/// <summary>
		/// Song, scripture, video and header use "Worship_Type…" tooltip keys, while the others use
		/// "Worship_Kind…". An unlisted kind gets "Worship_KindOther_ToolTip".
		/// </summary>
		static string KindTipKey(string kind) => kind switch
		{
			"song" => "Worship_TypeSong_ToolTip",
			"scripture" => "Worship_TypeScripture_ToolTip",
			"video" => "Worship_TypeVideo_ToolTip",
			"header" => "Worship_TypeHeader_ToolTip",
			"powerpoint" => "Worship_KindPowerPoint_ToolTip",
			"text" => "Worship_KindText_ToolTip",
			"image" => "Worship_KindImage_ToolTip",
			"pdf" => "Worship_KindPdf_ToolTip",
			"audio" => "Worship_KindAudio_ToolTip",
			"webpage" => "Worship_KindWeb_ToolTip",
			"camera" => "Worship_KindCamera_ToolTip",
			"countdown" => "Worship_KindCountdown_ToolTip",
			"message" => "Worship_KindMessage_ToolTip",
			"placeholder" => "Worship_KindPlaceholder_ToolTip",
			"moment" => "Worship_KindMoment_ToolTip",
			"fade" => "Worship_KindFade_ToolTip",
			_ => "Worship_KindOther_ToolTip"
		};
		/// <summary>
		/// Adds a dark-styled button at (0,0) with black text on the same yellow as the status
		/// label.
		/// </summary>
		void AddProgramSupport(Panel palette)
		{
			var presenter = AddButton(palette, "ButtonProgramSupport", "Worship_ProgramSupport",
				"Worship_ProgramSupport_ToolTip", (_, _) => { }, 0, 0, 200);
			presenter.IsLight = false;
			presenter.ForeColor = System.Drawing.Color.Black;
			presenter.SetChromeFace(System.Drawing.Color.FromArgb(0xFF, 0xD2, 0x3F));
		}
	}
}
