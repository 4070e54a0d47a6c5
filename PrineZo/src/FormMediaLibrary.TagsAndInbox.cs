/*
 * Keeps the library's thumbnail cards and preview image in step with the item list, and builds the
 * batch-tag and inbox panels in code. SyncCards reuses, creates, removes and reorders cards to
 * match a given item list. ReplacePreview swaps the preview bitmap. The inbox works as a chain:
 * ShowInbox fills the list, each check or tag edit re-runs ApplyInboxGate, and Accept or Discard
 * writes to `_database` and then refills the list. Closing the form releases the preview, the
 * shared slide thumbnail and every card.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using PrineZo.UI;


namespace PrineZo;

public partial class FormMediaLibrary : Form
{

	/// <summary>
	/// Reconciles `_cards` with `items` by item id. Cards whose id is no longer wanted are released
	/// and disposed, surviving cards are reused, and missing ones are created. Then `_cards` and
	/// the panel's child order are set to follow `items`. Only the reused card whose id equals
	/// `keepId` is refreshed. Example: cards 3,5,7 with items 7,9,3 remove card 5, create card 9,
	/// and end in the order 7,9,3.
	/// </summary>
	private void SyncCards(IReadOnlyList<MediaItem> items, int keepId)
	{
		var wanted = new HashSet<int>();
		foreach (var item in items)
			wanted.Add(item.Id);
		// Walks backwards so RemoveAt does not shift the indices still to be visited.
		for (int i = _cards.Count - 1; i >= 0; i--)
		{
			if (wanted.Contains(_cards[i].ItemId)) continue;
			var gone = _cards[i];
			_cards.RemoveAt(i);
			gone.Release();
			gone.Dispose();
		}
		// Built after the removals, so only surviving cards can be reused; new cards are added to
		// it as they are created.
		var byId = new Dictionary<int, ThumbCard>();
		foreach (var existing in _cards)
			byId[existing.ItemId] = existing;
		var ordered = new List<ThumbCard>(items.Count);
		bool failed = false;
		// Suspending layout means the adds and index changes cause one layout pass; the finally
		// resumes it even if an exception other than Win32Exception escapes.
		FlowThumbs.SuspendLayout();
		try
		{
			foreach (var item in items)
			{
				// A repeated id in `items` is skipped, so each id gets at most one card and one
				// slot in the order.
				if (ordered.Exists(kept => kept.ItemId == item.Id)) continue;
				if (!byId.TryGetValue(item.Id, out var card))
				{
					try
					{
						card = CreateCard(item);
					}
					catch (Win32Exception ex)
					{
						// Creation stops at the first failure. Cards created so far stay in the
						// panel and in `_cards`, but the reordering below is skipped.
						SimpleFileLogger.LogError("Media Library could not create a thumbnail.", ex);
						failed = true;
						break;
					}
					FlowThumbs.Controls.Add(card);
					_cards.Add(card);
					byId[item.Id] = card;
				}
				else if (item.Id == keepId)
				{
					card.Show(item, true);
					// An empty badge key means no badge; any other key is looked up as a localized
					// string.
					string badge = MediaRightsRules.BadgeKey(item, DateTime.Today);
					card.SetBadge(badge.Length == 0 ? string.Empty : Strings.Get(badge));
				}
				ordered.Add(card);
			}
			// Only a complete pass replaces `_cards` with the ordered list. After a failure
			// `_cards` keeps the survivors followed by the newly created cards.
			if (!failed)
			{
				_cards.Clear();
				_cards.AddRange(ordered);
				// FlowLayoutPanel lays children out by index, so index i puts each card in the
				// same position it has in `items`.
				for (int i = 0; i < ordered.Count; i++)
					FlowThumbs.Controls.SetChildIndex(ordered[i], i);
			}
		}
		finally
		{
			FlowThumbs.ResumeLayout();
		}
	}

	/// <summary>
	/// Empties `_cards` before releasing the cards, so the list never holds disposed cards; the
	/// loop runs over a snapshot copy.
	/// </summary>
	private void ClearThumbs()
	{
		_shownFilter = string.Empty;
		var cards = _cards.ToArray();
		_cards.Clear();
		foreach (var card in cards)
		{
			card.Release();
			card.Dispose();
		}
	}

	/// <summary>
	/// Returns the bytes shown by the first card with this id that has any, or an empty array; an
	/// id of 0 counts as no item.
	/// </summary>
	private byte[] CardStill(int id)
	{
		if (id == 0) return Array.Empty<byte>();
		foreach (var card in _cards)
		{
			if (card.ItemId == id && card.ShownBytes.Length != 0)
				return card.ShownBytes;
		}
		return Array.Empty<byte>();
	}

	/// <summary>
	/// Detaching the old image before disposing it keeps the PictureBox from painting a disposed
	/// bitmap. A null or empty input just leaves the preview blank.
	/// </summary>
	private void ReplacePreview(byte[] bytes)
	{
		var old = PicturePreview.Image;
		PicturePreview.Image = null;
		old?.Dispose();
		if (bytes == null || bytes.Length == 0) return;
		try
		{
			using var stream = new MemoryStream(bytes, false);
			// An image from Image.FromStream needs its stream to stay open; copying it into a new
			// Bitmap lets both the stream and the source be disposed here. Any decode failure
			// leaves the preview empty.
			using var source = Image.FromStream(stream, false, false);
			PicturePreview.Image = new Bitmap(source);
		}
		catch (Exception)
		{
			PicturePreview.Image = null;
		}
	}

	/// <summary>
	/// Adds the tag, batch and inbox surfaces in code. It sets properties on PanelVideoLink,
	/// LabelTagsCaption and the link buttons, so those must already exist. `choose` hides the inbox
	/// button.
	/// </summary>
	private void BuildTagSurfaces(bool choose)
	{
		LabelTagsCaption.Size = new Size(368, 24);
		PanelVideoLink.Size = new Size(600, 340);
		ButtonSaveLink.Location = new Point(248, 276);
		// Save starts disabled until something re-enables it.
		ButtonSaveLink.Enabled = false;
		ButtonCancelLink.Location = new Point(384, 276);
		// Local label, reachable afterwards only through PanelVideoLink's controls.
		System.Windows.Forms.Label _labelTagsCaption = new System.Windows.Forms.Label
		{
			Text = Strings.MediaLibrary_LabelTagsCaption_Text, Font = new Font("Segoe UI", 12F),
			ForeColor = RockTheme.Label, Location = new Point(16, 120), Size = new Size(80, 24)
		};
		TextBoxLinkTags = new TextBox
		{
			Name = "TextBoxLinkTags", Font = new Font("Segoe UI", 12F),
			Location = new Point(16, 148), Size = new Size(568, 29), PlaceholderText = Strings.MediaLibrary_TagsPlaceholder
		};
				PrineZo.UI.LorleVelToolTips.Set(TextBoxLinkTags, "CollectionRow_TextBoxLinkTags_ToolTip", false);
LabelLinkRequired = new System.Windows.Forms.Label
		{
			Name = "LabelLinkRequired", Text = Strings.MediaLibrary_TagRequired,
			Font = new Font("Segoe UI", 12F), ForeColor = RockTheme.Danger,
			Location = new Point(16, 188), Size = new Size(560, 48)
		};
		PanelVideoLink.Controls.Add(_labelTagsCaption);
		PanelVideoLink.Controls.Add(TextBoxLinkTags);
		PanelVideoLink.Controls.Add(LabelLinkRequired);

		PanelBatch = new PrineZo.UI.RockCardPanel
		{
			Name = "PanelBatch", Title = Strings.MediaLibrary_LabelTagsCaption_Text, CompactTitle = true, BackColor = RockTheme.Card,
			Location = new Point(300, 120), Size = new Size(600, 300), Visible = false
		};
		LabelBatchMessage = new System.Windows.Forms.Label
		{
			Name = "LabelBatchMessage", Text = Strings.MediaLibrary_BatchAll,
			Font = new Font("Segoe UI", 14F), ForeColor = RockTheme.Label,
			Location = new Point(16, 44), Size = new Size(568, 56)
		};
		TextBoxBatchTags = new TextBox
		{
			Name = "TextBoxBatchTags", Font = new Font("Segoe UI", 12F),
			Location = new Point(16, 108), Size = new Size(568, 29), PlaceholderText = Strings.MediaLibrary_TagsPlaceholder
		};
				PrineZo.UI.LorleVelToolTips.Set(TextBoxBatchTags, "CollectionRow_TextBoxBatchTags_ToolTip", false);
TextBoxBatchTags.TextChanged += (_, _) => ApplyBatchGate();
		LabelBatchRequired = new System.Windows.Forms.Label
		{
			Name = "LabelBatchRequired", Text = Strings.MediaLibrary_TagRequired,
			Font = new Font("Segoe UI", 12F), ForeColor = RockTheme.Danger,
			Location = new Point(16, 148), Size = new Size(568, 32)
		};
		// Starts disabled; only the batch gate wired to TextBoxBatchTags above changes that.
		ButtonApplyBatch = new PrineZo.UI.RockPillButton
		{
			Name = "ButtonApplyBatch", Text = Strings.MediaLibrary_ButtonSaveLink_Text, CenterText = true, IsPrimary = true,
			ForeColor = Color.White, Enabled = false,
			Font = new Font("Segoe UI Semibold", 15F), Location = new Point(248, 220), Size = new Size(120, 48)
		};
				PrineZo.UI.LorleVelToolTips.Set(ButtonApplyBatch, "CollectionRow_ButtonApplyBatch_ToolTip", false);
ButtonApplyBatch.Click += ButtonApplyBatch_Click;
		var ButtonCancelBatch = new PrineZo.UI.RockPillButton
		{
			Name = "ButtonCancelBatch", Text = Strings.MediaLibrary_ButtonCancelLink_Text, CenterText = true, IsLight = true,
			Font = new Font("Segoe UI Semibold", 15F), Location = new Point(384, 220), Size = new Size(160, 48)
		};
				PrineZo.UI.LorleVelToolTips.Set(ButtonCancelBatch, "CollectionRow_ButtonCancelBatch_ToolTip", false);
ButtonCancelBatch.Click += ButtonCancelBatch_Click;
		PanelBatch.Controls.Add(LabelBatchMessage);
		PanelBatch.Controls.Add(TextBoxBatchTags);
		PanelBatch.Controls.Add(LabelBatchRequired);
		PanelBatch.Controls.Add(ButtonApplyBatch);
		PanelBatch.Controls.Add(ButtonCancelBatch);

		PanelInbox = new PrineZo.UI.RockCardPanel
		{
			Name = "PanelInbox", Title = Strings.MediaLibrary_Inbox, CompactTitle = true, BackColor = RockTheme.Card,
			Location = new Point(180, 48), Size = new Size(840, 540), Visible = false
		};
		LabelInboxNote = new System.Windows.Forms.Label
		{
			Name = "LabelInboxNote", Text = Strings.MediaLibrary_InboxNote,
			Font = new Font("Segoe UI", 12F), ForeColor = RockTheme.Label,
			Location = new Point(16, 44), Size = new Size(808, 48)
		};
		ListInbox = new CheckedListBox
		{
			Name = "ListInbox", Font = new Font("Segoe UI", 12F),
			Location = new Point(16, 96), Size = new Size(808, 240),
			CheckOnClick = true
		};
				PrineZo.UI.LorleVelToolTips.Set(ListInbox, "CollectionRow_ListInbox_ToolTip", false);
ListInbox.ItemCheck += (_, _) =>
		{
			// The check is applied after the event, so recount on the next turn
			// or Accept is always one behind what the operator just did.
			BeginInvoke(new Action(ApplyInboxGate));
		};
		LabelInboxBulk = new System.Windows.Forms.Label
		{
			Name = "LabelInboxBulk", Text = "",
			Font = new Font("Segoe UI", 12F), ForeColor = RockTheme.Label,
			Location = new Point(16, 344), Size = new Size(808, 28)
		};
		System.Windows.Forms.Label _labelInboxTagsCaption = new System.Windows.Forms.Label
		{
			Text = Strings.MediaLibrary_LabelTagsCaption_Text, Font = new Font("Segoe UI", 12F),
			ForeColor = RockTheme.Label, Location = new Point(16, 376), Size = new Size(80, 24)
		};
		TextBoxInboxTags = new TextBox
		{
			Name = "TextBoxInboxTags", Font = new Font("Segoe UI", 12F),
			Location = new Point(100, 372), Size = new Size(724, 29), PlaceholderText = Strings.MediaLibrary_TagsPlaceholder
		};
				PrineZo.UI.LorleVelToolTips.Set(TextBoxInboxTags, "CollectionRow_TextBoxInboxTags_ToolTip", false);
TextBoxInboxTags.TextChanged += (_, _) => ApplyInboxGate();
		LabelInboxRequired = new System.Windows.Forms.Label
		{
			Name = "LabelInboxRequired", Text = Strings.MediaLibrary_TagRequired,
			Font = new Font("Segoe UI", 12F), ForeColor = RockTheme.Danger,
			Location = new Point(16, 408), Size = new Size(500, 28)
		};
		// Starts disabled until ApplyInboxGate sees at least one checked line and at least one
		// tag.
		ButtonAcceptInbox = new PrineZo.UI.RockPillButton
		{
			Name = "ButtonAcceptInbox", Text = Strings.MediaLibrary_Accept, CenterText = true, IsPrimary = true,
			ForeColor = Color.White, Enabled = false,
			Font = new Font("Segoe UI Semibold", 15F), Location = new Point(348, 468), Size = new Size(160, 48)
		};
				PrineZo.UI.LorleVelToolTips.Set(ButtonAcceptInbox, "CollectionRow_ButtonAcceptInbox_ToolTip", false);
ButtonAcceptInbox.Click += (_, _) => AcceptChecked();
		var ButtonDiscardInbox = new PrineZo.UI.RockPillButton
		{
			Name = "ButtonDiscardInbox", Text = Strings.MediaLibrary_Discard, CenterText = true, IsDanger = true,
			Font = new Font("Segoe UI Semibold", 15F), Location = new Point(520, 468), Size = new Size(120, 48)
		};
				PrineZo.UI.LorleVelToolTips.Set(ButtonDiscardInbox, "CollectionRow_ButtonDiscardInbox_ToolTip", false);
ButtonDiscardInbox.Click += (_, _) => DiscardChecked();
		var ButtonCloseInbox = new PrineZo.UI.RockPillButton
		{
			Name = "ButtonCloseInbox", Text = Strings.MediaLibrary_ButtonClose_Text, CenterText = true, IsLight = true,
			Font = new Font("Segoe UI Semibold", 15F), Location = new Point(656, 468), Size = new Size(160, 48)
		};
				PrineZo.UI.LorleVelToolTips.Set(ButtonCloseInbox, "CollectionRow_ButtonCloseInbox_ToolTip", false);
// Close only hides the panel; the rows stay until the next FillInboxList.
ButtonCloseInbox.Click += (_, _) => PanelInbox.Visible = false;
		PanelInbox.Controls.Add(LabelInboxNote);
		PanelInbox.Controls.Add(ListInbox);
		PanelInbox.Controls.Add(LabelInboxBulk);
		PanelInbox.Controls.Add(_labelInboxTagsCaption);
		PanelInbox.Controls.Add(TextBoxInboxTags);
		PanelInbox.Controls.Add(LabelInboxRequired);
		PanelInbox.Controls.Add(ButtonAcceptInbox);
		PanelInbox.Controls.Add(ButtonDiscardInbox);
		PanelInbox.Controls.Add(ButtonCloseInbox);

		ButtonInbox = new PrineZo.UI.RockPillButton
		{
			Name = "ButtonInbox", Text = Strings.MediaLibrary_Inbox, CenterText = true, IsPrimary = true,
			ForeColor = Color.White,
			Font = new Font("Segoe UI Semibold", 15F), Location = new Point(724, 12), Size = new Size(160, 48), Visible = !choose
		};
				PrineZo.UI.LorleVelToolTips.Set(ButtonInbox, "CollectionRow_ButtonInbox_ToolTip", false);
ButtonInbox.Click += (_, _) => ShowInbox();
		RockBottomBar.Controls.Add(ButtonInbox);

		PanelBody.Controls.Add(PanelBatch);
		PanelBody.Controls.Add(PanelInbox);
		// Called after every control above has been attached.
		PrineZo.UI.RockMnemonic.Apply(this);
	}

	/// <summary>
	/// In choose mode the button stays hidden and the database is not queried.
	/// </summary>
	private void RefreshInboxButton()
	{
		if (_choose) { ButtonInbox.Visible = false; return; }
		ApplyInboxCount(_database.CountInbox());
	}

	private void ApplyInboxCount(int count)
	{
		if (_choose) { ButtonInbox.Visible = false; return; }
		// Example: a count of 3 formats the count caption with 3; a count of 0 or below shows the
		// plain inbox caption.
		ButtonInbox.Text = count > 0 ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.MediaLibrary_InboxCount, count) : Strings.MediaLibrary_Inbox;
		ButtonInbox.Visible = true;
	}

	/// <summary>
	/// Cancels any batch edit and hides the link panel, then fills the list before showing, so the
	/// inbox never appears with stale rows.
	/// </summary>
	private void ShowInbox()
	{
		ButtonCancelBatch_Click(this, EventArgs.Empty);
		PanelVideoLink.Visible = false;
		FillInboxList();
		PanelInbox.Visible = true;
		PanelInbox.BringToFront();
	}

	/// <summary>
	/// Rows come back unchecked, so the gate is recomputed. The button caption is refreshed with a
	/// fresh count query.
	/// </summary>
	private void FillInboxList()
	{
		ListInbox.Items.Clear();
		foreach (var item in _database.ListInbox())
			ListInbox.Items.Add(new InboxLine(item), false);
		ApplyInboxGate();
		RefreshInboxButton();
	}

	private void ApplyInboxGate()
	{
		// Returns while the inbox controls are not built yet. The tag box and required label are
		// created before the Accept button, so they exist whenever it does.
		if (ListInbox == null || ButtonAcceptInbox == null) return;
		int picked = ListInbox.CheckedItems.Count;
		bool tagged = MediaTagText.HasAny(TextBoxInboxTags.Text);
		ButtonAcceptInbox.Enabled = picked > 0 && tagged;
		LabelInboxRequired.Text = tagged ? "" : Strings.MediaLibrary_TagRequired;
		// The bulk note only appears for two or more checked lines; one checked line leaves it
		// empty.
		LabelInboxBulk.Text = picked > 1
			? string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.MediaLibrary_BatchCount, picked) : "";
	}

	/// <summary>
	/// Checks the same conditions as the gate again before writing. The tags are parsed once and
	/// applied to every checked line. A returned id of 0 or less counts as not moved.
	/// </summary>
	private void AcceptChecked()
	{
		if (!MediaTagText.HasAny(TextBoxInboxTags.Text) || ListInbox.CheckedItems.Count == 0)
		{
			OwnedDialog.ShowMessage(this, "Add at least one tag.", "Media Library", MessageBoxButtons.OK, MessageBoxIcon.Information);
			return;
		}
		var tags = MediaTagText.Parse(TextBoxInboxTags.Text);
		int firstId = 0;
		int moved = 0;
		foreach (var line in ListInbox.CheckedItems.OfType<InboxLine>())
		{
			int id = _database.AcceptInbox(line.Item.Id, tags);
			if (id <= 0) continue;
			moved++;
			// Overwritten on each success, so it ends as the id of the last accepted item; this is
			// the id passed to Reload.
			firstId = id;
		}
		if (moved == 0)
		{
			OwnedDialog.ShowMessage(this, "Those items were not added.", "Media Library", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			// Refilling makes the list match whatever the database now holds.
			FillInboxList();
			return;
		}
		PanelInbox.Visible = false;
		Reload(firstId, true);
		RefreshInboxButton();
	}

	/// <summary>
	/// Discards only after a Yes; DiscardInbox results are not checked, and the list is rebuilt
	/// from the database afterwards.
	/// </summary>
	private void DiscardChecked()
	{
		if (ListInbox.CheckedItems.Count == 0) return;
		var answer = OwnedDialog.ShowMessage(this, "Discard the checked items? They are not added to the library.", "Inbox", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
		if (answer != DialogResult.Yes) return;
		foreach (var line in ListInbox.CheckedItems.OfType<InboxLine>())
			_database.DiscardInbox(line.Item.Id);
		FillInboxList();
	}

	/// <summary>
	/// While `_modalPickClosing` is set, only the base handler runs, and the flag is cleared after
	/// it. Otherwise the form stops background work, clears the preview and shared thumbnail, and
	/// releases all cards before the base handler.
	/// </summary>
	protected override void OnFormClosed(FormClosedEventArgs e)
	{
		if (_modalPickClosing)
		{
			base.OnFormClosed(e);
			_modalPickClosing = false;
			return;
		}
		StopOnlineBackgroundWork();
		ReplacePreview(null);
		// The shared preview instance outlives this form, so its bitmap is
		// handed back here or it leaks once per library session.
		if (_slideThumb != null)
		{
			var shared = _slideThumb.Image;
			_slideThumb.Image = null;
			shared?.Dispose();
		}
		ClearThumbs();
		base.OnFormClosed(e);
	}

	/// <summary>
	/// Disposes the `components` container only on an explicit dispose, not from a finalizer.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
}
