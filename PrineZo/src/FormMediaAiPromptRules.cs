/*
 * Edits the AI picture prompt rules for one church: a shared rule set, plus optional overrides for
 * each deck type. The constructor loads the church record. Edits then live in _drafts until Save
 * merges them back and writes the file. Every watched field change copies the screen into the
 * current draft. It then rebuilds a sample prompt from the drafts alone. The _loading flag
 * silences the change handlers while code, rather than the user, is filling controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo
{
public class FormMediaAiPromptRules : Form
{
	/// <summary>
	/// Loaded record; only the constructor and Save change it, and the preview builds its own copy
	/// instead.
	/// </summary>
	private readonly MediaAiPromptChurch _church;
	/// <summary>
	/// Rule drafts are keyed by deck id, and toggle markers are keyed by deck id plus ":on". The
	/// markers reuse MediaAiPromptRuleSet with only Opening set.
	/// </summary>
	private readonly Dictionary<string, MediaAiPromptRuleSet> _drafts = new Dictionary<string, MediaAiPromptRuleSet>(StringComparer.Ordinal);
	/// <summary>
	/// True while code sets control values, so SelectedIndexChanged, TextChanged and CheckedChanged
	/// handlers return without saving or previewing.
	/// </summary>
	private bool _loading;
	/// <summary>
	/// Deck whose rules are on screen; LoadFields, RememberDraft, StoreAspect and RefreshPreview
	/// all read it.
	/// </summary>
	private string _deck = "shared";
	/// <summary>
	/// Key into a draft's Aspects map for the ratio shown in TextBoxAspect. It starts as
	/// "background", matching placement index 0 chosen in FillChoices.
	/// </summary>
	private string _placement = "background";
	private IContainer components;

	private RockHeaderBar RockHeaderBar;

	private Label LabelBrand;

	private Label LabelPageTitle;

	private Panel PanelBody;

	private Label LabelDeck;

	private ComboBox ComboDeck;

	private RockToggle ToggleDeck;

	private Label LabelDeckToggle;

	private RockToggle ToggleSuggest;

	private Label LabelSuggest;

	private Label LabelOpening;

	private TextBox TextBoxOpening;

	private Label LabelReflect;

	private TextBox TextBoxReflect;

	private Label LabelSlideText;

	private TextBox TextBoxSlideText;

	private Label LabelStyles;

	private TextBox TextBoxStyles;

	private Label LabelPlacement;

	private ComboBox ComboPlacement;

	private Label LabelAspect;

	private TextBox TextBoxAspect;

	private Label LabelPreview;

	private TextBox TextBoxPreview;

	private RockBottomBar RockBottomBar;

	private RockPillButton ButtonReset;

	private RockPillButton ButtonSave;

	private RockPillButton ButtonHelp;

	private RockPillButton ButtonClose;

	public FormMediaAiPromptRules()
	{
		_church = MediaAiPromptRulesFile.Load(ChurchId());
		// A file with no shared rules or no deck map is filled in here, so later code can use them
		// without null checks.
		_church.Shared = _church.Shared ?? MediaAiPromptRuleSet.Defaults();
		_church.DeckTypes = _church.DeckTypes ?? new Dictionary<string, MediaAiPromptRuleSet>();
		// The shared draft is seeded before any control event can run, because RefreshPreview
		// indexes _drafts["shared"] directly.
		_drafts["shared"] = _church.Shared.Clone();
		InitializeComponent();
		LorleVelToolTips.Attach(this);
		RockMnemonic.Apply(this);
		// Enter clicks Save from most fields. TextBoxStyles sets AcceptsReturn, so Enter there
		// adds a keyword line instead.
		AcceptButton = ButtonSave;
		CancelButton = ButtonClose;
		// The deck toggle is wired here rather than in InitializeComponent; flipping it refreshes
		// the preview, which records the marker.
		ToggleDeck.CheckedChanged += FieldChanged;
		Text = Strings.Get("MediaAiPromptRules_Form_Text");
		FillChoices();
		ShowDeck("shared");
	}

	/// <summary>
	/// The using block disposes the form once the modal dialog returns, and drafts that were not
	/// saved are dropped with it.
	/// </summary>
	public static void Show(Form owner)
	{
		using (var form = new FormMediaAiPromptRules())
			OwnedDialog.ShowDialogInFront(owner, form);
	}

	private void FillChoices()
	{
		// Setting SelectedIndex raises SelectedIndexChanged; _loading keeps those handlers from
		// saving drafts while the fields are still empty.
		_loading = true;
		ComboDeck.Items.Clear();
		ComboDeck.Items.Add(new Choice("shared", Strings.Get("MediaAiPromptRules_Shared")));
		ComboDeck.Items.Add(new Choice("announcements", Strings.Get("MediaAiPromptRules_Announcements")));
		ComboDeck.Items.Add(new Choice("sermon", Strings.Get("MediaAiPromptRules_Sermon")));
		ComboDeck.Items.Add(new Choice("montage", Strings.Get("MediaAiPromptRules_Montage")));
		ComboDeck.Items.Add(new Choice("birthday", Strings.Get("MediaAiPromptRules_Birthday")));
		ComboDeck.Items.Add(new Choice("memorial", Strings.Get("MediaAiPromptRules_Memorial")));
		ComboDeck.Items.Add(new Choice("welcome", Strings.Get("MediaAiPromptRules_Welcome")));
		ComboDeck.Items.Add(new Choice("graduation", Strings.Get("MediaAiPromptRules_Graduation")));
		ComboDeck.SelectedIndex = 0;
		ComboPlacement.Items.Clear();
		ComboPlacement.Items.Add(new Choice("background", Strings.Get("MediaAiPromptRules_PlaceBackground")));
		ComboPlacement.Items.Add(new Choice("standalone", Strings.Get("MediaAiPromptRules_PlaceStandalone")));
		ComboPlacement.Items.Add(new Choice("text-left", Strings.Get("MediaAiPromptRules_PlaceTextLeft")));
		ComboPlacement.Items.Add(new Choice("text-right", Strings.Get("MediaAiPromptRules_PlaceTextRight")));
		ComboPlacement.Items.Add(new Choice("text-top", Strings.Get("MediaAiPromptRules_PlaceTextTop")));
		ComboPlacement.Items.Add(new Choice("text-bottom", Strings.Get("MediaAiPromptRules_PlaceTextBottom")));
		ComboPlacement.SelectedIndex = 0;
		ToggleSuggest.Checked = _church.SuggestPictures;
		_loading = false;
	}

	/// <summary>
	/// SelectedId falls back to "shared" if nothing usable is selected.
	/// </summary>
	private void ComboDeck_SelectedIndexChanged(object sender, EventArgs e)
	{
		if (_loading) return;
		// This stores the fields of the deck being left before ShowDeck replaces them; without it,
		// edits to that deck would be lost.
		RememberDraft();
		ShowDeck(SelectedId(ComboDeck, "shared"));
	}

	private void ComboPlacement_SelectedIndexChanged(object sender, EventArgs e)
	{
		if (_loading) return;
		// The typed ratio is written under the old _placement before it changes, or it would be
		// saved under the new one.
		StoreAspect();
		_placement = SelectedId(ComboPlacement, "background");
		LoadAspect();
		RefreshPreview();
	}

	/// <summary>
	/// Shared by the five editable text boxes and the deck toggle.
	/// </summary>
	private void FieldChanged(object sender, EventArgs e)
	{
		if (!_loading) RefreshPreview();
	}

	/// <summary>
	/// The draft is replaced with defaults, not with the shared rules or the stored override.
	/// _loading covers the toggle change and LoadFields, so their events don't write half-loaded
	/// fields back. The final RefreshPreview then records them and the marker.
	/// </summary>
	private void ButtonReset_Click(object sender, EventArgs e)
	{
		_loading = true;
		_drafts[_deck] = MediaAiPromptRuleSet.Defaults();
		// Reset gives defaults for this deck alone, and it turns the override on so those defaults
		// take effect once saved.
		if (_deck != "shared") ToggleDeck.Checked = true;
		LoadFields();
		_loading = false;
		RefreshPreview();
	}

	private void ButtonSave_Click(object sender, EventArgs e)
	{
		// The fields on screen belong to _deck and are not yet in _drafts, so they have to be
		// captured before anything is copied out.
		RememberDraft();
		_church.SuggestPictures = ToggleSuggest.Checked;
		_church.Shared = _drafts["shared"].Clone();
		// A copy is edited, so removals don't alter the loaded map until the whole loop has
		// finished.
		var decks = new Dictionary<string, MediaAiPromptRuleSet>(_church.DeckTypes ?? new Dictionary<string, MediaAiPromptRuleSet>());
		// Only decks with an ":on" draft are touched. "yes" copies the edited rules into
		// DeckTypes; "no", or a missing rules draft, removes the override. Decks the user never
		// toggled keep what was loaded.
		foreach (var deck in SlideDeckTypes.All) {
			if (!_drafts.TryGetValue(deck + ":on", out var toggle)) continue;
			MediaAiPromptRuleSet rules;
			if (toggle.Opening == "yes" && _drafts.TryGetValue(deck, out rules))
				decks[deck] = rules.Clone();
			else decks.Remove(deck);
		}
		// _church takes the merged rules before the write, so it holds them even when Save returns
		// false.
		_church.DeckTypes = decks;
		if (!MediaAiPromptRulesFile.Save(_church)) {
			OwnedDialog.ShowMessage(this, Strings.Get("MediaAiPromptRules_SaveFailed"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			return;
		}
		OwnedDialog.ShowMessage(this, Strings.Get("MediaAiPromptRules_Saved"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
	}

	private void ButtonHelp_Click(object sender, EventArgs e)
	{
		HelpForms.FormGeneralHelp.Show(this, Text, Strings.Get("MediaAiPromptRules_Help"), "Media Library", null, null);
	}

	private void ButtonClose_Click(object sender, EventArgs e)
	{
		Close();
	}

	/// <summary>
	/// _deck is set first because LoadFields, LoadAspect and RefreshPreview all look up
	/// _drafts[_deck].
	/// </summary>
	private void ShowDeck(string deck)
	{
		_loading = true;
		_deck = deck;
		if (!_drafts.ContainsKey(deck)) {
			MediaAiPromptRuleSet existing;
			// The first visit to a deck starts from its stored override if there is one, or else
			// from _church.Resolve(deck), so a deck with no override opens on the values it would
			// resolve to.
			_drafts[deck] = _church.DeckTypes != null && _church.DeckTypes.TryGetValue(deck, out existing) && existing != null ? existing.Clone() : _church.Resolve(deck);
		}
		var shared = deck == "shared";
		// Shared rules have no override switch, so the toggle is hidden.
		ToggleDeck.Visible = !shared;
		var on = !shared && _church.DeckTypes != null && _church.DeckTypes.ContainsKey(deck);
		MediaAiPromptRuleSet saved;
		// A toggle state already set in this session wins over what is saved. Otherwise the deck
		// counts as on only if DeckTypes already holds an override for it.
		if (_drafts.TryGetValue(deck + ":on", out saved)) on = saved.Opening == "yes";
		ToggleDeck.Checked = on;
		LoadFields();
		_loading = false;
		RefreshPreview();
	}

	/// <summary>
	/// Each keyword goes on its own line. For example, ["warm", "soft light"] shows as two lines,
	/// which RememberDraft splits back into the same list.
	/// </summary>
	private void LoadFields()
	{
		var rules = _drafts[_deck];
		TextBoxOpening.Text = rules.Opening;
		TextBoxReflect.Text = rules.Reflect;
		TextBoxSlideText.Text = rules.SlideText;
		TextBoxStyles.Text = string.Join(Environment.NewLine, rules.StyleKeywords ?? new List<string>());
		LoadAspect();
	}

	/// <summary>
	/// Reads the ratio for the current _placement only; ratios for other placements stay in the
	/// draft untouched.
	/// </summary>
	private void LoadAspect()
	{
		var rules = _drafts[_deck];
		string aspect;
		// A blank or missing ratio shows the placement default. If it is left unchanged,
		// StoreAspect later writes that default into the draft.
		TextBoxAspect.Text = rules.Aspects != null && rules.Aspects.TryGetValue(_placement, out aspect) && !string.IsNullOrWhiteSpace(aspect) ? aspect : SlideImagePlacements.DefaultAspect(_placement);
	}

	private void RememberDraft()
	{
		// RefreshPreview, through FieldChanged, can run before ShowDeck has made a draft for
		// _deck, so one is made here.
		if (!_drafts.ContainsKey(_deck)) _drafts[_deck] = MediaAiPromptRuleSet.Defaults();
		var rules = _drafts[_deck];
		rules.Opening = TextBoxOpening.Text.Trim();
		rules.Reflect = TextBoxReflect.Text.Trim();
		rules.SlideText = TextBoxSlideText.Text.Trim();
		// Each non-blank line becomes one keyword. "\r\n" and blank lines produce no empty
		// entries.
		rules.StyleKeywords = TextBoxStyles.Text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Trim()).Where(line => line.Length > 0).ToList();
		StoreAspect();
		// Each non-shared deck's toggle state is kept as a draft under the key deck + ":on", with
		// Opening set to "yes" or "no", so the switch survives moving between decks. Save reads
		// only these entries, so a deck that was never left or refreshed keeps its stored override
		// unchanged.
		if (_deck != "shared") _drafts[_deck + ":on"] = new MediaAiPromptRuleSet { Opening = ToggleDeck.Checked ? "yes" : "no" };
	}

	/// <summary>
	/// A cleared box stores an empty string. LoadAspect treats that as blank and shows the
	/// placement default again.
	/// </summary>
	private void StoreAspect()
	{
		MediaAiPromptRuleSet rules;
		// If there is no draft for _deck yet there is nowhere to store the ratio, so the step is
		// skipped.
		if (!_drafts.TryGetValue(_deck, out rules)) return;
		rules.Aspects = rules.Aspects ?? new Dictionary<string, string>();
		rules.Aspects[_placement] = TextBoxAspect.Text.Trim();
	}

	private void RefreshPreview()
	{
		// RememberDraft runs on every keystroke, through FieldChanged, so the drafts always match
		// the screen.
		RememberDraft();
		// The preview uses a throwaway church with SuggestPictures forced on and only the current
		// deck's override. That way the sample shows these drafts no matter what the switch or
		// other decks hold, and nothing reaches _church.
		var church = new MediaAiPromptChurch { ChurchId = _church.ChurchId, SuggestPictures = true, Shared = _drafts["shared"].Clone(), DeckTypes = new Dictionary<string, MediaAiPromptRuleSet>() };
		if (_deck != "shared" && ToggleDeck.Checked) church.DeckTypes[_deck] = _drafts[_deck].Clone();
		var deck = _deck == "shared" ? "shared" : _deck;
		// Topic and points are fixed samples, so only the drafts and placement change the preview
		// text.
		var prompt = SlideImageSlotService.Assemble(new SlideImageRequest { Source = "ai", DeckType = deck, Placement = _placement, Topic = "Hope", Points = "God is near", Rules = church }, church);
		TextBoxPreview.Text = prompt.Text;
	}

	private static int ChurchId()
	{
		try {
			var id = ChurchTenantService.Instance.ActiveTenantId;
			// A tenant id of zero or below, or any failure reading it, falls back to church 1.
			return id > 0 ? id : 1;
		} catch (Exception) {
			return 1;
		}
	}

	private static string SelectedId(ComboBox combo, string fallback)
	{
		var choice = combo.SelectedItem as Choice;
		// An empty or missing selection returns the fallback, so callers always get a usable id.
		return choice == null || choice.Id.Length == 0 ? fallback : choice.Id;
	}

	/// <summary>
	/// Pairs a fixed id with a localised caption. The ComboBox shows ToString, and handlers read Id
	/// through SelectedId.
	/// </summary>
	private sealed class Choice
	{
		public Choice(string id, string caption) { Id = id; Caption = caption; }
		public string Id { get; }
		public string Caption { get; }
		public override string ToString() { return Caption; }
	}

	/// <summary>
	/// Disposes the designer container only when disposing is true. The base call runs in every
	/// case.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
			components.Dispose();
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds the fixed-size layout: header, scrolling body and button bar. It hooks the text boxes
	/// and both combos to their handlers, so _loading must already guard those handlers when
	/// FillChoices first sets the combos. LabelSuggest and LabelDeckToggle are created but kept
	/// hidden.
	/// </summary>
	private void InitializeComponent()
	{
		this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
		this.LabelBrand = new System.Windows.Forms.Label();
		this.LabelPageTitle = new System.Windows.Forms.Label();
		this.PanelBody = new System.Windows.Forms.Panel();
		this.LabelDeck = new System.Windows.Forms.Label();
		this.ComboDeck = new System.Windows.Forms.ComboBox();
		this.ToggleDeck = new PrineZo.UI.RockToggle();
		this.LabelDeckToggle = new System.Windows.Forms.Label();
		this.ToggleSuggest = new PrineZo.UI.RockToggle();
		this.LabelSuggest = new System.Windows.Forms.Label();
		this.LabelOpening = new System.Windows.Forms.Label();
		this.TextBoxOpening = new System.Windows.Forms.TextBox();
		this.LabelReflect = new System.Windows.Forms.Label();
		this.TextBoxReflect = new System.Windows.Forms.TextBox();
		this.LabelSlideText = new System.Windows.Forms.Label();
		this.TextBoxSlideText = new System.Windows.Forms.TextBox();
		this.LabelStyles = new System.Windows.Forms.Label();
		this.TextBoxStyles = new System.Windows.Forms.TextBox();
		this.LabelPlacement = new System.Windows.Forms.Label();
		this.ComboPlacement = new System.Windows.Forms.ComboBox();
		this.LabelAspect = new System.Windows.Forms.Label();
		this.TextBoxAspect = new System.Windows.Forms.TextBox();
		this.LabelPreview = new System.Windows.Forms.Label();
		this.TextBoxPreview = new System.Windows.Forms.TextBox();
		this.RockBottomBar = new PrineZo.UI.RockBottomBar();
		this.ButtonReset = new PrineZo.UI.RockPillButton();
		this.ButtonSave = new PrineZo.UI.RockPillButton();
		this.ButtonHelp = new PrineZo.UI.RockPillButton();
		this.ButtonClose = new PrineZo.UI.RockPillButton();
		this.RockHeaderBar.SuspendLayout();
		this.PanelBody.SuspendLayout();
		this.RockBottomBar.SuspendLayout();
		this.SuspendLayout();
		// 
		// RockHeaderBar
		// 
		this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
		this.RockHeaderBar.Controls.Add(this.LabelBrand);
		this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
		this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
		this.RockHeaderBar.Name = "RockHeaderBar";
		this.RockHeaderBar.Size = new System.Drawing.Size(980, 64);
		// 
		// LabelBrand
		// 
		this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F);
		this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
		this.LabelBrand.Location = new System.Drawing.Point(20, 16);
		this.LabelBrand.Name = "LabelBrand";
		this.LabelBrand.Size = new System.Drawing.Size(220, 32);
		this.LabelBrand.Text = Strings.Get("MediaAiPromptRules_Brand");
		// 
		// LabelPageTitle
		// 
		this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 18F);
		this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
		this.LabelPageTitle.Location = new System.Drawing.Point(250, 14);
		this.LabelPageTitle.Name = "LabelPageTitle";
		this.LabelPageTitle.Size = new System.Drawing.Size(710, 36);
		this.LabelPageTitle.Text = Strings.Get("MediaAiPromptRules_LabelPageTitle_Text");
		this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		// 
		// PanelBody
		// 
		this.PanelBody.AutoScroll = true;
		this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
		this.PanelBody.Controls.Add(this.LabelDeck);
		this.PanelBody.Controls.Add(this.ComboDeck);
		this.PanelBody.Controls.Add(this.ToggleDeck);
		this.PanelBody.Controls.Add(this.LabelDeckToggle);
		this.PanelBody.Controls.Add(this.ToggleSuggest);
		this.PanelBody.Controls.Add(this.LabelSuggest);
		this.PanelBody.Controls.Add(this.LabelOpening);
		this.PanelBody.Controls.Add(this.TextBoxOpening);
		this.PanelBody.Controls.Add(this.LabelReflect);
		this.PanelBody.Controls.Add(this.TextBoxReflect);
		this.PanelBody.Controls.Add(this.LabelSlideText);
		this.PanelBody.Controls.Add(this.TextBoxSlideText);
		this.PanelBody.Controls.Add(this.LabelStyles);
		this.PanelBody.Controls.Add(this.TextBoxStyles);
		this.PanelBody.Controls.Add(this.LabelPlacement);
		this.PanelBody.Controls.Add(this.ComboPlacement);
		this.PanelBody.Controls.Add(this.LabelAspect);
		this.PanelBody.Controls.Add(this.TextBoxAspect);
		this.PanelBody.Controls.Add(this.LabelPreview);
		this.PanelBody.Controls.Add(this.TextBoxPreview);

		this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
		this.PanelBody.Name = "PanelBody";
		// 
		// LabelDeck
		// 
		this.LabelDeck.Font = new System.Drawing.Font("Segoe UI", 14F);
		this.LabelDeck.ForeColor = PrineZo.UI.RockTheme.Label;
		this.LabelDeck.Location = new System.Drawing.Point(24, 12);
		this.LabelDeck.Name = "LabelDeck";
		this.LabelDeck.Size = new System.Drawing.Size(200, 28);
		this.LabelDeck.Text = Strings.Get("MediaAiPromptRules_LabelDeck_Text");
		// 
		// ComboDeck
		// 
		this.ComboDeck.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.ComboDeck.Font = new System.Drawing.Font("Segoe UI", 14F);
		this.ComboDeck.Location = new System.Drawing.Point(230, 8);
		this.ComboDeck.Name = "ComboDeck";
		this.ComboDeck.Size = new System.Drawing.Size(320, 33);
		this.ComboDeck.SelectedIndexChanged += new System.EventHandler(this.ComboDeck_SelectedIndexChanged);
		// 
		// ToggleSuggest
		// 
		this.ToggleSuggest.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
		this.ToggleSuggest.Location = new System.Drawing.Point(24, 48);
		this.ToggleSuggest.Name = "ToggleSuggest";
		this.ToggleSuggest.Size = new System.Drawing.Size(440, 48);
		this.ToggleSuggest.Text = Strings.Get("MediaAiPromptRules_ToggleSuggest_Text");
		this.LabelSuggest.Name = "LabelSuggest";
		this.LabelSuggest.Visible = false;
		// 
		// ToggleDeck
		// 
		this.ToggleDeck.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
		this.ToggleDeck.Location = new System.Drawing.Point(480, 48);
		this.ToggleDeck.Name = "ToggleDeck";
		this.ToggleDeck.Size = new System.Drawing.Size(460, 48);
		this.ToggleDeck.Text = Strings.Get("MediaAiPromptRules_ToggleDeck_Text");
		this.LabelDeckToggle.Name = "LabelDeckToggle";
		this.LabelDeckToggle.Visible = false;
		// 
		// LabelOpening
		// 
		this.LabelOpening.Font = new System.Drawing.Font("Segoe UI", 12F);
		this.LabelOpening.Location = new System.Drawing.Point(24, 100);
		this.LabelOpening.Name = "LabelOpening";
		this.LabelOpening.Size = new System.Drawing.Size(900, 24);
		this.LabelOpening.Text = Strings.Get("MediaAiPromptRules_LabelOpening_Text");
		// 
		// TextBoxOpening
		// 
		this.TextBoxOpening.Font = new System.Drawing.Font("Segoe UI", 12F);
		this.TextBoxOpening.Location = new System.Drawing.Point(24, 126);
		this.TextBoxOpening.Name = "TextBoxOpening";
		this.TextBoxOpening.Size = new System.Drawing.Size(920, 29);
		this.TextBoxOpening.TextChanged += new System.EventHandler(this.FieldChanged);
		// 
		// LabelReflect
		// 
		this.LabelReflect.Font = new System.Drawing.Font("Segoe UI", 12F);
		this.LabelReflect.Location = new System.Drawing.Point(24, 164);
		this.LabelReflect.Name = "LabelReflect";
		this.LabelReflect.Size = new System.Drawing.Size(900, 24);
		this.LabelReflect.Text = Strings.Get("MediaAiPromptRules_LabelReflect_Text");
		// 
		// TextBoxReflect
		// 
		this.TextBoxReflect.Font = new System.Drawing.Font("Segoe UI", 12F);
		this.TextBoxReflect.Location = new System.Drawing.Point(24, 190);
		this.TextBoxReflect.Name = "TextBoxReflect";
		this.TextBoxReflect.Size = new System.Drawing.Size(920, 29);
		this.TextBoxReflect.TextChanged += new System.EventHandler(this.FieldChanged);
		// 
		// LabelSlideText
		// 
		this.LabelSlideText.Font = new System.Drawing.Font("Segoe UI", 12F);
		this.LabelSlideText.Location = new System.Drawing.Point(24, 228);
		this.LabelSlideText.Name = "LabelSlideText";
		this.LabelSlideText.Size = new System.Drawing.Size(900, 24);
		this.LabelSlideText.Text = Strings.Get("MediaAiPromptRules_LabelSlideText_Text");
		// 
		// TextBoxSlideText
		// 
		this.TextBoxSlideText.Font = new System.Drawing.Font("Segoe UI", 12F);
		this.TextBoxSlideText.Location = new System.Drawing.Point(24, 254);
		this.TextBoxSlideText.Multiline = true;
		this.TextBoxSlideText.Name = "TextBoxSlideText";
		this.TextBoxSlideText.Size = new System.Drawing.Size(920, 64);
		this.TextBoxSlideText.TextChanged += new System.EventHandler(this.FieldChanged);
		// 
		// LabelStyles
		// 
		this.LabelStyles.Font = new System.Drawing.Font("Segoe UI", 12F);
		this.LabelStyles.Location = new System.Drawing.Point(24, 326);
		this.LabelStyles.Name = "LabelStyles";
		this.LabelStyles.Size = new System.Drawing.Size(900, 24);
		this.LabelStyles.Text = Strings.Get("MediaAiPromptRules_LabelStyles_Text");
		// 
		// TextBoxStyles
		// 
		this.TextBoxStyles.Font = new System.Drawing.Font("Segoe UI", 12F);
		this.TextBoxStyles.Location = new System.Drawing.Point(24, 352);
		this.TextBoxStyles.AcceptsReturn = true;
		this.TextBoxStyles.Multiline = true;
		this.TextBoxStyles.Name = "TextBoxStyles";
		this.TextBoxStyles.Size = new System.Drawing.Size(920, 64);
		this.TextBoxStyles.TextChanged += new System.EventHandler(this.FieldChanged);
		// 
		// LabelPlacement
		// 
		this.LabelPlacement.Font = new System.Drawing.Font("Segoe UI", 12F);
		this.LabelPlacement.Location = new System.Drawing.Point(24, 426);
		this.LabelPlacement.Name = "LabelPlacement";
		this.LabelPlacement.Size = new System.Drawing.Size(160, 24);
		this.LabelPlacement.Text = Strings.Get("MediaAiPromptRules_LabelPlacement_Text");
		// 
		// ComboPlacement
		// 
		this.ComboPlacement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.ComboPlacement.Font = new System.Drawing.Font("Segoe UI", 12F);
		this.ComboPlacement.Location = new System.Drawing.Point(190, 422);
		this.ComboPlacement.Name = "ComboPlacement";
		this.ComboPlacement.Size = new System.Drawing.Size(280, 29);
		this.ComboPlacement.SelectedIndexChanged += new System.EventHandler(this.ComboPlacement_SelectedIndexChanged);
		// 
		// LabelAspect
		// 
		this.LabelAspect.Font = new System.Drawing.Font("Segoe UI", 12F);
		this.LabelAspect.Location = new System.Drawing.Point(490, 426);
		this.LabelAspect.Name = "LabelAspect";
		this.LabelAspect.Size = new System.Drawing.Size(240, 24);
		this.LabelAspect.Text = Strings.Get("MediaAiPromptRules_LabelAspect_Text");
		// 
		// TextBoxAspect
		// 
		this.TextBoxAspect.Font = new System.Drawing.Font("Segoe UI", 12F);
		this.TextBoxAspect.Location = new System.Drawing.Point(740, 422);
		this.TextBoxAspect.Name = "TextBoxAspect";
		this.TextBoxAspect.Size = new System.Drawing.Size(200, 29);
		this.TextBoxAspect.TextChanged += new System.EventHandler(this.FieldChanged);
		// 
		// LabelPreview
		// 
		this.LabelPreview.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
		this.LabelPreview.Location = new System.Drawing.Point(24, 462);
		this.LabelPreview.Name = "LabelPreview";
		this.LabelPreview.Size = new System.Drawing.Size(900, 24);
		this.LabelPreview.Text = Strings.Get("MediaAiPromptRules_LabelPreview_Text");
		// 
		// TextBoxPreview
		// 
		this.TextBoxPreview.Font = new System.Drawing.Font("Segoe UI", 11F);
		this.TextBoxPreview.Location = new System.Drawing.Point(24, 488);
		this.TextBoxPreview.Multiline = true;
		this.TextBoxPreview.Name = "TextBoxPreview";
		this.TextBoxPreview.ReadOnly = true;
		this.TextBoxPreview.Size = new System.Drawing.Size(920, 110);
		// 
		// RockBottomBar
		// 
		this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
		this.RockBottomBar.Controls.Add(this.ButtonReset);
		this.RockBottomBar.Controls.Add(this.ButtonSave);
		this.RockBottomBar.Controls.Add(this.ButtonHelp);
		this.RockBottomBar.Controls.Add(this.ButtonClose);
		this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.RockBottomBar.Name = "RockBottomBar";
		this.RockBottomBar.Size = new System.Drawing.Size(980, 72);
		// 
		// ButtonReset
		// 
		this.ButtonReset.CenterText = true;
		this.ButtonReset.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
		this.ButtonReset.Location = new System.Drawing.Point(16, 12);
		this.ButtonReset.Name = "ButtonReset";
		this.ButtonReset.Size = new System.Drawing.Size(200, 48);
		this.ButtonReset.Text = Strings.Get("MediaAiPromptRules_ButtonReset_Text");
		this.ButtonReset.Click += new System.EventHandler(this.ButtonReset_Click);
		// 
		// ButtonSave
		// 
		this.ButtonSave.CenterText = true;
		this.ButtonSave.Font = new System.Drawing.Font("Segoe UI Semibold", 12F);
		this.ButtonSave.IsPrimary = true;
		this.ButtonSave.Location = new System.Drawing.Point(228, 12);
		this.ButtonSave.Name = "ButtonSave";
		this.ButtonSave.Size = new System.Drawing.Size(240, 48);
		this.ButtonSave.Text = Strings.Get("MediaAiPromptRules_ButtonSave_Text");
		this.ButtonSave.Click += new System.EventHandler(this.ButtonSave_Click);
		// 
		// ButtonHelp
		// 
		this.ButtonHelp.CenterText = true;
		this.ButtonHelp.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
		this.ButtonHelp.IsDanger = true;
		this.ButtonHelp.Location = new System.Drawing.Point(688, 12);
		this.ButtonHelp.Name = "ButtonHelp";
		this.ButtonHelp.Size = new System.Drawing.Size(120, 48);
		this.ButtonHelp.Text = Strings.Get("MediaAiPromptRules_ButtonHelp_Text");
		this.ButtonHelp.Click += new System.EventHandler(this.ButtonHelp_Click);
		// 
		// ButtonClose
		// 
		this.ButtonClose.CenterText = true;
		this.ButtonClose.Font = new System.Drawing.Font("Segoe UI Semibold", 15F);
		this.ButtonClose.IsLight = true;
		this.ButtonClose.Location = new System.Drawing.Point(820, 12);
		this.ButtonClose.Name = "ButtonClose";
		this.ButtonClose.Size = new System.Drawing.Size(140, 48);
		this.ButtonClose.Text = Strings.Get("MediaAiPromptRules_ButtonClose_Text");
		this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);
		// 
		// FormMediaAiPromptRules
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.BackColor = PrineZo.UI.RockTheme.Page;
		this.ClientSize = new System.Drawing.Size(980, 760);
		this.Controls.Add(this.PanelBody);
		this.Controls.Add(this.RockBottomBar);
		this.Controls.Add(this.RockHeaderBar);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "FormMediaAiPromptRules";
		this.ShowIcon = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = Strings.Get("MediaAiPromptRules_Form_Text");
		this.RockHeaderBar.ResumeLayout(false);
		this.PanelBody.ResumeLayout(false);
		this.PanelBody.PerformLayout();
		this.RockBottomBar.ResumeLayout(false);
		this.ResumeLayout(false);
	}
}
}
