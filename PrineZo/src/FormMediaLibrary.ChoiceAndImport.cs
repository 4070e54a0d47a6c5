/*
 * Lets the user pick a media item to hand back to the caller, and handles importing items by
 * phone, web search, folder and drag-drop. It also turns the preview image, shows an announcement
 * slide preview, and builds and lays out the collections column and thumbnail grid. Choosing first
 * tries a matching online asset, then a row already in memory. If the row needs its file it starts
 * a download. Only when no bytes or file are at hand does it read the row from `_database` off the
 * UI thread and marshal the result back with BeginInvoke. `_selectedId`, `_loadingChoice`,
 * `_fullItems` and the `_turned*` fields are shared across these paths. Layout runs
 * AdoptScaledColumns before placing the columns, then stacks the filter rows above the grid.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using QRCoder;
using PrineZo.UI;

namespace PrineZo
{
	public partial class FormMediaLibrary : Form
	{
		/// <summary>
		/// Tries its cases in a fixed order, and the first that applies ends the click: an online
		/// asset for the selection, nothing selected, a known row whose file is not on this PC, a
		/// row with bytes or a file already here, and finally a background read from the store.
		/// </summary>
		private void ButtonChoose_Click(object sender, EventArgs e)
		{
			var chooseClock = Stopwatch.StartNew();
			SimpleFileLogger.LogInfo("Media picker choose id " + _selectedId.ToString(CultureInfo.InvariantCulture));
			// While a store read is pending, further clicks are ignored, so two reads never race
			// to return a choice.
			if (_loadingChoice)
			{
				SimpleFileLogger.LogInfo("Media picker choose already reading ms " + chooseClock.ElapsedMilliseconds.ToString(CultureInfo.InvariantCulture));
				return;
			}
			// When the selected id matches an online asset, worship picks check that asset's
			// LibraryRights first; BeginChooseDownload then takes over, and nothing below runs.
			OnlineBackgroundAsset pending = FindAsset(_selectedId);
			if (pending != null)
			{
				if (_worshipPick && !WorshipItemCapture.MayUse(pending.LibraryRights))
				{
					OwnedDialog.ShowMessage(this, Strings.Get("Worship_MediaRights"), Text,
						MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
				BeginChooseDownload();
				return;
			}
			// A zero or negative id means nothing is selected.
			if (_selectedId <= 0)
			{
				OwnedDialog.ShowMessage(this, "Choose a picture or video first.", "Media Library", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			MediaItem summary = ChoiceRow(_selectedId);
			OnlineBackgroundAsset asset = summary == null ? null : AssetFor(summary);
			// The row is known but its asset file is missing on this PC, so it is downloaded
			// first. `_acceptDownloadedPick` records whether the form was in picking mode when the
			// download started.
			if (summary != null && asset != null && !OnlineBackgroundNames.IsOnThisPc(summary, asset))
			{
				_acceptDownloadedPick = _picking;
				StartBackgroundDownload(asset);
				return;
			}
			// Bytes or a local file are already present, so the choice returns without touching
			// the store.
			if (summary != null && ChoiceHasPayload(summary))
			{
				SimpleFileLogger.LogInfo("Media picker choose ready ms " + chooseClock.ElapsedMilliseconds.ToString(CultureInfo.InvariantCulture));
				ReturnChoice(summary);
				return;
			}
			// The id is captured here so the continuation can tell whether the user moved to
			// another item while the read ran.
			int chooseId = _selectedId;
			_loadingChoice = true;
			SimpleFileLogger.LogInfo("Media picker choose read start id " + chooseId.ToString(CultureInfo.InvariantCulture) + " ms " + chooseClock.ElapsedMilliseconds.ToString(CultureInfo.InvariantCulture));
			// The continuation runs on a pool thread. A faulted or cancelled read leaves `loaded`
			// null, and that null is passed on to ReturnChoice.
			Task.Run(() => _database.Get(chooseId)).ContinueWith(task =>
			{
				long pastStore = chooseClock.ElapsedMilliseconds;
				MediaItem loaded = task.Status == TaskStatus.RanToCompletion ? task.Result : null;
				SimpleFileLogger.LogInfo("Media picker choose read done id " + chooseId.ToString(CultureInfo.InvariantCulture) + " ms " + pastStore.ToString(CultureInfo.InvariantCulture) + " found " + (loaded != null));
				try
				{
					BeginInvoke(new Action(() =>
					{
						// The flag is cleared before the checks, so a dropped result still
						// re-enables Choose.
						_loadingChoice = false;
						// A closed form, or a selection that changed during the read, discards the
						// loaded row.
						if (IsDisposed || _selectedId != chooseId)
						{
							return;
						}
						if (loaded != null)
						{
							// Caching the full row means the next Choose for this id finds it
							// through ChoiceRow and skips the store.
							_fullItems[chooseId] = loaded;
						}
						ReturnChoice(loaded);
					}));
				}
				catch (InvalidOperationException)
				{
					// BeginInvoke throws InvalidOperationException when the form has no window
					// handle; the flag is reset here so it is not left set.
					_loadingChoice = false;
				}
			});
		}

		/// <summary>
		/// Looks in the full-row cache first, then the visible thumbnail cards, then the catalog,
		/// and returns null when none of them holds the id.
		/// </summary>
		private MediaItem ChoiceRow(int id)
		{
			MediaItem full;
			if (_fullItems.TryGetValue(id, out full))
			{
				return full;
			}
			foreach (ThumbCard card in _cards)
			{
				if (card.ItemId == id)
				{
					return card.Item;
				}
			}
			MediaItem fromCatalog = CatalogItem(id);
			if (fromCatalog != null)
			{
				return fromCatalog;
			}
			return null;
		}

		// Is there already a readable copy, so Choose returns right away?
		private bool ChoiceHasPayload(MediaItem item)
		{
			if (item.ImageData != null && item.ImageData.Length > 0)
			{
				return true;
			}
			return FileIsHere(item);
		}

		// Is the row's file in place on this computer?
		private static bool FileIsHere(MediaItem item)
		{
			// "Url" rows count as present whenever a location string is set, and nothing is
			// fetched to confirm it; "File" rows need ExistingPath to find the file; every other
			// kind is absent.
			string kind = MediaStorage.Normalize(item.StorageKind);
			if (kind == "Url")
			{
				return item.StorageLocation.Length > 0;
			}
			if (kind != "File")
			{
				return false;
			}
			return OnlineBackgroundFiles.ExistingPath(item.StorageLocation, item.FileName).Length > 0;
		}

		/// <summary>
		/// Adapts the item to this computer and copies the catalog rights onto it, then lets
		/// CanReturn veto it. A passing item is stored in `_chosen` and either finishes the pick or
		/// hides the form with OK; Hide does not dispose the form.
		/// </summary>
		private void ReturnChoice(MediaItem item)
		{
			item = OnlineBackgroundFiles.ForThisComputer(item, AssetFor(item));
			// This must run before CanReturn, because worship picks check item.Rights there.
			CopyCatalogRights(item);
			if (!CanReturn(item))
			{
				return;
			}
			_chosen = item;
			if (_picking)
			{
				FinishPick(DialogResult.OK);
			}
			else
			{
				DialogResult = DialogResult.OK;
				Hide();
			}
		}

		/// <summary>
		/// True only for worship picks whose kind is "powerpoint", compared without regard to case.
		/// </summary>
		private bool PowerPointPick()
		{
			return _worshipPick && _worshipKind.Equals("powerpoint", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Prefers the trimmed StorageLocation and falls back to the trimmed FileName; for example,
		/// a location of spaces only yields the file name, and two empty values yield "".
		/// </summary>
		private static string LibraryFile(MediaItem item)
		{
			string stored = (item.StorageLocation ?? "").Trim();
			if (stored.Length > 0)
			{
				return stored;
			}
			return (item.FileName ?? "").Trim();
		}

		/// <summary>
		/// Checks run in order, and the first failure shows its own message and returns false:
		/// usage rights for worship picks, then the PowerPoint file type, then whether bytes or a
		/// file are available. A null item skips the first two checks and gets the "could not be
		/// loaded" message.
		/// </summary>
		private bool CanReturn(MediaItem item)
		{
			bool hasBytes = item != null && item.ImageData != null && item.ImageData.Length > 0;
			bool hasFile = item != null && FileIsHere(item);
			bool worshipUsable = _worshipPick && item != null && (hasBytes || FileIsHere(item));
			if (item != null && _worshipPick && !WorshipItemCapture.MayUse(item.Rights))
			{
				OwnedDialog.ShowMessage(this, Strings.Get("Worship_MediaRights"), Text,
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
			if (item != null && PowerPointPick() && !WorshipFileKind.IsPowerPointFile(LibraryFile(item)))
			{
				OwnedDialog.ShowMessage(this, Strings.Get("Worship_NotPowerPointFile"),
					Strings.Get("Worship_ChoosePowerPoint"), MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
			if (item == null || (!hasBytes && !hasFile && !worshipUsable))
			{
				OwnedDialog.ShowMessage(this, "That item could not be loaded.", "Media Library",
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		private void ButtonFromPhone_Click(object sender, EventArgs e)
		{
			FormMediaPhone.Show(this);
			RefreshInboxButton();
		}

		private void ButtonWebSearch_Click(object sender, EventArgs e)
		{
			// The web search dialog returns how many items it added; the library reloads only when
			// that count is positive.
			int added = FormMediaWebSearch.Show(this);
			if (added > 0)
			{
				Reload(added, true);
			}
		}

		private void ButtonFromFolder_Click(object sender, EventArgs e)
		{
			using (var dialog = new FolderBrowserDialog())
			{
				dialog.Description = "Choose a folder on this computer or a USB drive";
				dialog.UseDescriptionForTitle = true;
				// The folder browser opens at the first removable drive's root when one exists,
				// and otherwise at its default.
				string usb = MediaFolderImport.FirstRemovableRoot();
				if (!string.IsNullOrEmpty(usb))
				{
					dialog.SelectedPath = usb;
				}
				if (OwnedDialog.ShowFileDialog(this, dialog) != DialogResult.OK)
				{
					return;
				}
				AddFiles(MediaFolderImport.ListMediaFiles(dialog.SelectedPath));
			}
		}

		private void MediaLibrary_DragEnter(object sender, DragEventArgs e)
		{
			// Only file drops get the Copy effect; any other dragged data is refused.
			bool drop = (e.Data != null) && e.Data.GetDataPresent(DataFormats.FileDrop);
			e.Effect = drop ? DragDropEffects.Copy : DragDropEffects.None;
		}

		private void MediaLibrary_DragDrop(object sender, DragEventArgs e)
		{
			// The `as` cast gives null for anything that is not a file-name array, so such drops
			// are ignored.
			string[] files = e.Data?.GetData(DataFormats.FileDrop) as string[];
			if (files == null)
			{
				return;
			}
			AddFiles(files);
		}

		/// <summary>
		/// Offers three choices. Choosing the phone opens the phone flow and returns false. Only an
		/// exact match on the "from this PC" text returns true, so cancelling or closing also
		/// returns false.
		/// </summary>
		private bool ChooseLocalFile(string title)
		{
			string choice = FormPromptResponse.Show(title, Strings.MediaLibrary_SourceAsk, Strings.MediaLibrary_FromThisPc, false, "", Strings.MediaLibrary_ButtonFromPhone_Text, true, Strings.MediaLibrary_ButtonCancelLink_Text, false, this, true, false, "", "", "", "", false, false);
			if (string.Equals(choice, Strings.MediaLibrary_ButtonFromPhone_Text, StringComparison.Ordinal))
			{
				ButtonFromPhone_Click(this, EventArgs.Empty);
				return false;
			}
			return string.Equals(choice, Strings.MediaLibrary_FromThisPc, StringComparison.Ordinal);
		}

		private void BuildTurnButtons()
		{
			// The preview is sized to a width of at least 400. The four buttons form a two-by-two
			// grid starting 8 px below it, in columns at x 16 and 200 with rows 32 apart; a
			// preview bottom of 300 puts the rows at 308 and 340.
			Rectangle previewBox = MediaLibraryLayout.PreviewPicture(Math.Max(400, CardEditor.Width), 16, 32);
			PicturePreview.SetBounds(previewBox.X, previewBox.Y, previewBox.Width, previewBox.Height);
			int y = previewBox.Bottom + 8;
			// Rotate270FlipNone turns the picture 90 degrees counter-clockwise, which is a left
			// turn.
			AddTurn(Strings.MediaLibrary_RotateLeft, "ButtonRotateLeft", new Point(16, y), RotateFlipType.Rotate270FlipNone);
			AddTurn(Strings.MediaLibrary_RotateRight, "ButtonRotateRight", new Point(200, y), RotateFlipType.Rotate90FlipNone);
			AddTurn(Strings.MediaLibrary_FlipHorizontal, "ButtonFlipHorizontal", new Point(16, y + 32), RotateFlipType.RotateNoneFlipX);
			AddTurn(Strings.MediaLibrary_FlipVertical, "ButtonFlipVertical", new Point(200, y + 32), RotateFlipType.RotateNoneFlipY);
			// The buttons stay disabled until an item with image data enables them.
			SetTurnEnabled(false);
		}

		private void AddTurn(string text, string name, Point location, RotateFlipType flip)
		{
			var button = new RockPillButton
			{
				Name = name,
				Text = text,
				CenterText = true,
				IsLight = true,
				Font = new Font("Segoe UI Semibold", 9f),
				Location = location,
				Size = new Size(176, 28),
				Enabled = false,
			};
			LorleVelToolTips.Set(button, LorleVelToolTips.Key("FormMediaLibrary", name), false);
			// Each button keeps its own flip value in the closure.
			button.Click += delegate { TurnPreview(flip); };
			CardEditor.Controls.Add(button);
		}

		private void SetTurnEnabled(bool enabled)
		{
			// Buttons are found by name prefix, so the names given in BuildTurnButtons must keep
			// the "ButtonRotate" and "ButtonFlip" prefixes; SetSlidePreview finds them the same
			// way.
			foreach (Control control in CardEditor.Controls)
			{
				if (control.Name.StartsWith("ButtonRotate", StringComparison.Ordinal)
					|| control.Name.StartsWith("ButtonFlip", StringComparison.Ordinal))
				{
					control.Enabled = enabled;
				}
			}
		}

		private void TurnPreview(RotateFlipType flip)
		{
			if (_selectedId <= 0)
			{
				return;
			}
			MediaItem item = FullItem(_selectedId);
			// Earlier turns come first, so turns compound: two right turns leave the image at 180
			// degrees from the stored one. With no bytes at all, nothing happens.
			byte[] source = _turnedBytes ?? item?.ImageData ?? new byte[0];
			if (source.Length == 0)
			{
				return;
			}
			// An empty `_turnedMime` means there has been no turn yet, so the item's MIME type, or
			// "image/jpeg", describes the source.
			string startMime = _turnedMime.Length > 0 ? _turnedMime : (item?.MimeType ?? "image/jpeg");
			PreparedMediaImage turned;
			string error;
			if (!MediaImagePrep.TryTurn(source, flip, startMime, out turned, out error))
			{
				OwnedDialog.ShowMessage(this, error, "Media Library", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			// The turned result is kept only in these fields. The stored row is untouched, and the
			// next turn starts from these bytes.
			_turnedBytes = turned.ImageData;
			_turnedWidth = turned.Width;
			_turnedHeight = turned.Height;
			_turnedThumb = turned.Thumbnail;
			_turnedMime = turned.MimeType;
			ReplacePreview(_turnedBytes);
			RefreshSlideThumb(FullItem(_selectedId));
		}

		private void SetSlidePreview(AnnouncementSlidePreview slide)
		{
			// A null preview is ignored. The first call builds the 368 by 207 (16:9) slide picture
			// and hides the plain preview, turn buttons, notes and duration; later calls only
			// store the slide and redraw.
			if (slide == null)
			{
				return;
			}
			_slidePreview = slide;
			if (_slideThumb != null)
			{
				RefreshSlideThumb(null);
				return;
			}
			int width = 368;
			int height = 207;
			_slideThumb = new PictureBox
			{
				Name = "PictureSlidePreview",
				Location = new Point(16, 32),
				Size = new Size(width, height),
				SizeMode = PictureBoxSizeMode.Zoom,
				BackColor = Color.Black,
				TabStop = false,
			};
			CardEditor.Controls.Add(_slideThumb);
			_slideThumb.BringToFront();
			CardEditor.Title = Strings.Preview_SlideCaption;
			PicturePreview.Visible = false;
			foreach (Control control in CardEditor.Controls)
			{
				if (control.Name.StartsWith("ButtonRotate", StringComparison.Ordinal)
					|| control.Name.StartsWith("ButtonFlip", StringComparison.Ordinal))
				{
					control.Visible = false;
				}
			}
			LabelNotesCaption.Visible = false;
			TextBoxNotes.Visible = false;
			LabelDuration.Visible = false;
			PlaceEditorDetails();
			RefreshSlideThumb(null);
		}

		private void RefreshSlideThumb(MediaItem item)
		{
			if (_slideThumb == null || _slidePreview == null)
			{
				return;
			}
			// PhotoOf may return null, for example for a video, and that null is passed to Render.
			using (Image photo = PhotoOf(item, _turnedBytes))
			using (Bitmap image = AnnouncementSlideThumb.Render(_slidePreview.Title, _slidePreview.Detail, photo, _slidePreview.ChurchContact))
			{
				Image old = _slideThumb.Image;
				// The rendered bitmap is disposed when the using block ends, so a copy is shown.
				// The old image is disposed only after the swap, so the box never holds a disposed
				// image.
				_slideThumb.Image = new Bitmap(image);
				if (old != null)
				{
					old.Dispose();
				}
			}
		}

		/// <summary>
		/// Turned bytes take priority; otherwise a missing item or a video gives no photo, and a
		/// picture uses its full image data before falling back to its thumbnail.
		/// </summary>
		private static Image PhotoOf(MediaItem item, byte[] turned)
		{
			if (turned != null && turned.Length > 0)
			{
				return AnnouncementSlideThumb.ImageFrom(turned);
			}
			if (item == null || string.Equals(item.Kind, "Video", StringComparison.Ordinal))
			{
				return null;
			}
			if (item.ImageData != null && item.ImageData.Length > 0)
			{
				return AnnouncementSlideThumb.ImageFrom(item.ImageData);
			}
			return AnnouncementSlideThumb.ImageFrom(item.Thumbnail);
		}

		private void BuildAiButton()
		{
			// Shifts the toolbar left to make room. The buttons sit 6 px apart: 444 plus 130 plus
			// 6 gives 580, and 580 plus 140 plus 6 gives 726, so the AI button starts at 872.
			TextBoxSearch.Size = new Size(160, 32);
			LabelKind.Location = new Point(260, 62);
			ComboKind.Location = new Point(316, 60);
			ComboKind.Size = new Size(120, 33);
			ButtonFromPhone.Location = new Point(444, 58);
			ButtonFromPhone.Size = new Size(130, 36);
			ButtonWebSearch.Location = new Point(580, 58);
			ButtonWebSearch.Size = new Size(140, 36);
			ButtonFromFolder.Location = new Point(726, 58);
			ButtonFromFolder.Size = new Size(140, 36);
			var ai = new RockPillButton
			{
				Name = "ButtonAiGenerate",
				Text = Strings.MediaLibrary_AiGenerate,
				CenterText = true,
				Font = new Font("Segoe UI Semibold", 12f),
				ForeColor = Color.White,
				Location = new Point(872, 58),
				Size = new Size(160, 36),
				Visible = DemoCaptureMinistry.IsApplied || AiServices.ImagesEnabled(),
			};
			LorleVelToolTips.Set(ai, "MediaLibrary_ButtonAiGenerate_ToolTip", false);
			ai.Click += delegate
			{
				// Demo capture only opens the screenshot view; otherwise the dialog returns the
				// number of images added, and a positive count reloads the library.
				if (DemoCaptureMinistry.IsApplied)
				{
					FormAiImage.ShowForScreenshot(this);
					return;
				}
				int added = FormAiImage.ShowLibrary(this);
				if (added > 0)
				{
					Reload(added, true);
				}
			};
			PanelBody.Controls.Add(ai);
			ai.BringToFront();
		}

		private void ShowAiGenerateForScreenshot_Click(object sender, EventArgs e)
		{
			FormAiImage.ShowForScreenshot(this);
		}

		private void BuildCollections()
		{
			// Moves the thumbnail grid to x 260 to open a 236 px collections column at x 12. Below
			// the list come the drop status label and the add, rename and delete buttons, and
			// rename and delete start disabled.
			FlowThumbs.Location = new Point(260, 104);
			FlowThumbs.Size = new Size(512, 504);
			LabelEmpty.Location = new Point(276, 144);
			LabelEmpty.Size = new Size(480, 72);
			var label = new Label
			{
				Name = "LabelCollections",
				Text = Strings.MediaLibrary_Collections,
				Font = new Font("Segoe UI", 14f),
				ForeColor = UI.RockTheme.Label,
				Location = new Point(12, 104),
				Size = new Size(236, 28),
			};
			_collections = new ListBox
			{
				Name = "ListCollections",
				Font = new Font("Segoe UI", 12f),
				Location = new Point(12, 136),
				Size = new Size(236, 404),
				IntegralHeight = false,
				DrawMode = DrawMode.OwnerDrawFixed,
				ItemHeight = 28,
				AllowDrop = true,
			};
			LorleVelToolTips.Set(_collections, "MediaLibrary_ListCollections_ToolTip", false);
			_collections.SelectedIndexChanged += Collections_SelectedIndexChanged;
			_collections.DrawItem += Collections_DrawItem;
			_collections.MouseMove += Collections_MouseMove;
			// Leaving the list restores its general tooltip.
			_collections.MouseLeave += delegate { SetCollectionTip("MediaLibrary_ListCollections_ToolTip"); };
			_collections.DragEnter += Collections_DragEnter;
			_collections.DragOver += Collections_DragOver;
			_collections.DragDrop += Collections_DragDrop;
			_collections.DragLeave += Collections_DragLeave;
				_collectionStatus = new Label
				{
					Name = "LabelCollectionDrop",
					Text = "",
					AutoSize = false,
					Font = new Font("Segoe UI", 9f),
					ForeColor = UI.RockTheme.Label,
					Location = new Point(12, 548),
					Size = new Size(236, 52),
			};
			LorleVelToolTips.Set(_collectionStatus, "MediaLibrary_LabelCollectionDrop_ToolTip", false);
			var add = new RockPillButton
			{
				Name = "ButtonAddCollection",
				Text = Strings.MediaLibrary_CollectionAdd,
				CenterText = true,
				IsLight = true,
				Font = new Font("Segoe UI Semibold", 11f),
				Location = new Point(12, 608),
				Size = new Size(72, 36),
			};
			LorleVelToolTips.Set(add, "MediaLibrary_ButtonAddCollection_ToolTip", false);
			add.Click += delegate { AddCollection(); };
			_collectionRename = new RockPillButton
			{
				Name = "ButtonRenameCollection",
				Text = Strings.MediaLibrary_CollectionRename,
				CenterText = true,
				IsLight = true,
				Enabled = false,
				Font = new Font("Segoe UI Semibold", 11f),
				Location = new Point(88, 608),
				Size = new Size(88, 36),
			};
			LorleVelToolTips.Set(_collectionRename, "MediaLibrary_ButtonRenameCollection_ToolTip", false);
			_collectionRename.Click += delegate { RenameCollection(); };
			_collectionDelete = new RockPillButton
			{
				Name = "ButtonDeleteCollection",
				Text = Strings.MediaLibrary_CollectionDelete,
				CenterText = true,
				IsLight = true,
				Enabled = false,
				Font = new Font("Segoe UI Semibold", 11f),
				Location = new Point(180, 608),
				Size = new Size(68, 36),
			};
			LorleVelToolTips.Set(_collectionDelete, "MediaLibrary_ButtonDeleteCollection_ToolTip", false);
			_collectionDelete.Click += delegate { DeleteCollection(); };
			PanelBody.Controls.Add(label);
			PanelBody.Controls.Add(_collections);
			PanelBody.Controls.Add(_collectionStatus);
			PanelBody.Controls.Add(add);
			PanelBody.Controls.Add(_collectionRename);
			PanelBody.Controls.Add(_collectionDelete);
			label.BringToFront();
			_collections.BringToFront();
			_collectionStatus.BringToFront();
		}

		private void Collections_MouseMove(object sender, MouseEventArgs e)
		{
			// The row under the pointer supplies its own tooltip key when it has one; empty space
			// and rows without a key use the general key.
			int index = _collections.IndexFromPoint(e.Location);
			string tip = "MediaLibrary_ListCollections_ToolTip";
			if (index >= 0 && index < _collections.Items.Count)
			{
				var row = _collections.Items[index] as CollectionRow;
				if (row != null && !string.IsNullOrEmpty(row.Collection.ToolTipKey))
				{
					tip = row.Collection.ToolTipKey;
				}
			}
			SetCollectionTip(tip);
		}

		private void SetCollectionTip(string key)
		{
			// Repeated moves over the same row keep the same key, so the tooltip is not reset on
			// every mouse move.
			if (key == _collectionTip)
			{
				return;
			}
			_collectionTip = key;
			LorleVelToolTips.Set(_collections, key, true);
		}

		private void ArrangeMediaBin()
		{
			// Layout is skipped until every control exists and while the panel is smaller than 400
			// by 240. The gap follows the collections column's left edge, with a minimum of 8.
			if (PanelBody == null || FlowThumbs == null || _collections == null || CardEditor == null || TextBoxSearch == null)
			{
				return;
			}
			if (PanelBody.ClientSize.Width < 400 || PanelBody.ClientSize.Height < 240)
			{
				return;
			}
			int gap = Math.Max(8, _collections.Left);
			// Widths are adopted before the columns are placed, so a scaled-up preview width is
			// locked in first.
			AdoptScaledColumns();
			ArrangeCollectionsColumn(gap);
			PlacePreviewColumn(gap);
			int gridLeft = _collections.Right + gap;
			int gridRight = CardEditor.Left - gap;
			// When fewer than 180 px are left between the columns, the grid keeps its old bounds
			// and only the editor details are placed.
			if (gridRight - gridLeft < 180)
			{
				PlaceEditorDetails();
				return;
			}
			int panelBottom = PanelBody.ClientSize.Height - gap;
			// The grid width, for example 800 minus 260 gives 540.
			int gridWidth = gridRight - gridLeft;
			int filterTop = TextBoxSearch.Bottom + gap;
			filterTop = PlaceFilterRow(gridLeft, gridWidth, filterTop, gap);
			// The grid is at least 120 px tall even when the filter rows reach past the panel
			// bottom.
			int gridHeight = Math.Max(120, panelBottom - filterTop);
			FlowThumbs.SetBounds(gridLeft, filterTop, gridWidth, gridHeight);
			LabelEmpty.SetBounds(gridLeft + 16, filterTop + 16, Math.Max(80, gridWidth - 32), 72);
			int panelHeight = Math.Max(CardEditor.Height, panelBottom - CardEditor.Top);
			// The editor card is only ever made taller here, never shorter.
			if (panelHeight > CardEditor.Height)
			{
				CardEditor.Height = panelHeight;
			}
			ApplyBinTiles();
			PlaceEditorDetails();
			PlaceLibraryChrome();
		}

		/// <summary>
		/// Returns the top for the next content. The select-all box shows only when it is visible
		/// and the form is not in choose mode, and it is moved into PanelBody if needed. Its width
		/// is the text plus 36 scaled px, clamped between 128 scaled px and the grid width.
		/// </summary>
		private int PlaceFilterRow(int gridLeft, int gridWidth, int top, int gap)
		{
			bool selectVisible = _selectAll != null && _selectAll.Visible && !_choose;
			int selectWidth = 0;
			int rowHeight = Math.Max(ScalePx(32), _usedFor != null ? _usedFor.Height : 0);
			if (selectVisible)
			{
				if (!ReferenceEquals(_selectAll.Parent, PanelBody))
				{
					if (_selectAll.Parent != null)
					{
						_selectAll.Parent.Controls.Remove(_selectAll);
					}
					PanelBody.Controls.Add(_selectAll);
				}
				selectWidth = TextRenderer.MeasureText(_selectAll.Text, _selectAll.Font).Width + ScalePx(36);
				selectWidth = Math.Max(ScalePx(128), Math.Min(selectWidth, Math.Max(ScalePx(128), gridWidth)));
				rowHeight = Math.Max(rowHeight, Math.Max(ScalePx(36), _selectAll.Height));
			}
			bool selectOnRow = false;
			if (_usedFor != null && _usedForLabel != null)
			{
				// The combo gets at least 160 scaled px, or its widest choice plus 32, whichever
				// is wider, but no more than the room left on the row.
				int usedLabelWidth = TextRenderer.MeasureText(_usedForLabel.Text, _usedForLabel.Font).Width + ScalePx(12);
				int minCombo = ScalePx(160);
				foreach (object choice in _usedFor.Items)
				{
					int comboTextWidth = TextRenderer.MeasureText(choice.ToString(), _usedFor.Font).Width + ScalePx(32);
					minCombo = Math.Max(minCombo, comboTextWidth);
				}
				// Select-all shares this row only if at least 120 scaled px would remain; at a
				// scale where ScalePx(120) is 120, a grid of 540 with a label of 80, a gap of 8
				// and a select width of 140 leaves 304, so it fits.
				selectOnRow = selectVisible && (gridWidth - usedLabelWidth - gap * 2 - selectWidth) >= ScalePx(120);
				int reserveRight = selectOnRow ? selectWidth + gap : 0;
				int room = Math.Max(ScalePx(120), gridWidth - usedLabelWidth - gap - reserveRight);
				minCombo = Math.Min(minCombo, room);
				_usedForLabel.SetBounds(gridLeft, top, usedLabelWidth, rowHeight);
				_usedFor.SetBounds(gridLeft + usedLabelWidth + gap, top, minCombo, rowHeight);
				if (selectOnRow)
				{
					_selectAll.SetBounds(gridLeft + gridWidth - selectWidth, top, selectWidth, rowHeight);
					_selectAll.BringToFront();
				}
				top = Math.Max(_usedForLabel.Bottom, _usedFor.Bottom) + gap;
			}
			top = PlaceSeasonRow(gridLeft, gridWidth, top, gap);
			// Otherwise select-all gets its own row below the season row.
			if (selectVisible && !selectOnRow)
			{
				_selectAll.SetBounds(gridLeft, top, selectWidth, rowHeight);
				_selectAll.BringToFront();
				top = _selectAll.Bottom + gap;
			}
			return top;
		}

		private void PlacePreviewColumn(int gap)
		{
			// Anchors the preview column to the right edge. Its width is the locked width or the
			// current one, at least 280; its left edge stays at least one gap from the panel's
			// left; its height fills down to one gap above the bottom, at least 200.
			int right = _previewRightMargin > 0 ? _previewRightMargin : gap;
			int width = Math.Max(280, _lockedPreviewWidth > 0 ? _lockedPreviewWidth : CardEditor.Width);
			int left = Math.Max(gap, PanelBody.ClientSize.Width - right - width);
			int top = CardEditor.Top;
			int height = Math.Max(200, PanelBody.ClientSize.Height - gap - top);
			if (left + width > PanelBody.ClientSize.Width - right)
			{
				left = Math.Max(gap, PanelBody.ClientSize.Width - right - width);
			}
			CardEditor.SetBounds(left, top, width, height);
		}

		private void AdoptScaledColumns()
		{
			// The first call records the current widths as locked. Later, a preview more than 8 px
			// wider than the locked width scales the closed bounds and the collections width by
			// the growth ratio: growing from 400 to 500 gives 1.25, which takes a collections
			// width of 236 to 295. Shrinking never lowers the locked widths.
			int currentPreview = Math.Max(280, CardEditor.Width);
			int currentCollections = Math.Max(160, _collections.Width);
			if (_lockedPreviewWidth <= 0)
			{
				_lockedPreviewWidth = currentPreview;
				_lockedCollectionWidth = currentCollections;
				return;
			}
			if (currentPreview > _lockedPreviewWidth + 8)
			{
				float ratio = (float)currentPreview / _lockedPreviewWidth;
				ScaleClosedBounds(ratio);
				_lockedCollectionWidth = Math.Max(_lockedCollectionWidth, (int)Math.Round(_lockedCollectionWidth * ratio));
				_lockedPreviewWidth = currentPreview;
			}
		}
	}
}
