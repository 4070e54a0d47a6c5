using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// The lyric screen credit controls: one panel holding the three choices together, each on its
/// own named row. The user picks what appears, how each credit line is written, and which slide
/// carries it. It reads and writes the church's own <see cref="SongCreditDisplay"/> default.
/// </summary>
internal sealed class CcliCreditDisplayBox : UserControl
{
    /// <summary>
    /// Raised after the user changes a stored choice, or after the box fills itself from the
    /// church's default, so the songs category can restyle what is already on its slides.
    /// </summary>
    public event EventHandler Changed;

    private TableLayoutPanel TableChoices;
    private Label LabelNumbers;
    private ComboBox ComboNumbers;
    private Label LabelDetail;
    private ComboBox ComboDetail;
    private Label LabelWhere;
    private ComboBox ComboWhere;

    /// <summary>True while the controls are being filled, so filling them does not echo back.</summary>
    private bool _filling;
    private bool _refreshWaiting;
    private bool _loaded;

    public CcliCreditDisplayBox()
    {
        InitializeComponent();

        // Word every part of the control here, at the moment the control is made, so the words
        // follow the church in force right now. Carry each label's text across, then fill the
        // menus.
        LabelNumbers.Text = Strings.Get("CreditDisplay_Numbers");
        LabelDetail.Text = Strings.Get("CreditDisplay_Detail");
        LabelWhere.Text = Strings.Get("CreditDisplay_Where");
        // Item order is the stored index: 0 is the Today wording and 1 the other, matching what
        // SongCreditDisplay.FromChoices reads back.
        Fill(ComboNumbers, "CreditDisplay_Numbers_Both", "CreditDisplay_Numbers_License");
        Fill(ComboDetail, "CreditDisplay_Detail_Full", "CreditDisplay_Detail_Numbers");
        Fill(ComboWhere, "CreditDisplay_Where_Every", "CreditDisplay_Where_First");

        PrineZo.UI.LorleVelToolTips.Set(ComboNumbers, "CreditDisplay_Numbers_ToolTip");
        PrineZo.UI.LorleVelToolTips.Set(ComboDetail, "CreditDisplay_Detail_ToolTip");
        PrineZo.UI.LorleVelToolTips.Set(ComboWhere, "CreditDisplay_Where_ToolTip");

        // Each change saves at once; Store ignores changes made while the combos are being filled.
        ComboNumbers.SelectedIndexChanged += (_, _) => Store();
        ComboDetail.SelectedIndexChanged += (_, _) => Store();
        ComboWhere.SelectedIndexChanged += (_, _) => Store();

        // Start from the Today choice. OnLoad fills in from the church's actual default.
        Show(SongCreditDisplay.Today);
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // OnLoad can run again if the control is re-parented; the guard keeps DisplayChanged from
        // being subscribed twice.
        if (_loaded || InDesigner()) return;
        _loaded = true;
        WorshipSlideDefaults.DisplayChanged += OnChurchDisplay;
        Show(WorshipSlideDefaults.LoadDisplay());
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The choice in force right now, read off the three controls.
    /// </summary>
    public SongCreditDisplay Read() => SongCreditDisplay.FromChoices(
        ComboNumbers.SelectedIndex, ComboDetail.SelectedIndex, ComboWhere.SelectedIndex);

    private void Show(SongCreditDisplay display)
    {
        // A null display falls back to Today, so every combo always ends with a selection.
        SongCreditDisplay chosen = display ?? SongCreditDisplay.Today;
        // Setting SelectedIndex raises SelectedIndexChanged, which calls Store; without this flag,
        // loading the default would save it straight back and raise Changed once per combo.
        _filling = true;
        try
        {
            ComboNumbers.SelectedIndex = chosen.NumbersIndex;
            ComboDetail.SelectedIndex = chosen.DetailIndex;
            ComboWhere.SelectedIndex = chosen.WhereIndex;
        }
        finally { _filling = false; }
    }

    private void Store()
    {
        if (_filling || InDesigner()) return;
        WorshipSlideDefaults.SaveDisplay(Read());
        Changed?.Invoke(this, EventArgs.Empty);
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        // If the church's setting changed before this control had a handle to marshal onto,
        // apply it once window creation finishes.
        if (InDesigner() || !_refreshWaiting || IsDisposed) return;
        _refreshWaiting = false;
        Show(WorshipSlideDefaults.LoadDisplay());
        Changed?.Invoke(this, EventArgs.Empty);
    }

    private void OnChurchDisplay()
    {
        if (IsDisposed || InDesigner()) return;
        // The church's setting changed underneath this control; update the visible choices
        // immediately. Without a handle yet, OnHandleCreated picks it up.
        if (!IsHandleCreated)
        {
            // Only a flag is kept, not the value; OnHandleCreated reloads the default, so several
            // changes before the handle exists collapse into one refresh.
            _refreshWaiting = true;
            return;
        }
        if (InvokeRequired)
        {
            // Marshals back onto the UI thread and re-enters this method, where the handle and
            // thread checks then pass; the event may be raised from any thread.
            BeginInvoke(new Action(OnChurchDisplay));
            return;
        }
        _refreshWaiting = false;
        Show(WorshipSlideDefaults.LoadDisplay());
        Changed?.Invoke(this, EventArgs.Empty);
    }

    private bool InDesigner()
    {
        if (DesignMode || System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
            return true;
        // DesignMode is false on a control nested in another designed control, so the parents'
        // sites are checked as well.
        for (Control c = Parent; c != null; c = c.Parent)
            if (c.Site?.DesignMode == true) return true;
        return false;
    }

    private static void Fill(ComboBox combo, string todayKey, string otherKey)
    {
        combo.Items.Clear();
        combo.Items.Add(Strings.Get(todayKey));
        combo.Items.Add(Strings.Get(otherKey));
        // Widen the drop-down to fit the longest entry. DropDownWidth is a width for the pop-up
        // list only; the ComboBox itself does not resize.
        combo.DropDownWidth = Math.Max(combo.Width, Widest(combo));
    }

    /// <summary>
    /// The width the longest entry needs, measured in the same font the drop-down draws with
    /// and given some breathing room.
    /// </summary>
    private static int Widest(ComboBox combo)
    {
        int widest = combo.Width;
        foreach (object item in combo.Items)
        {
            string entry = item?.ToString() ?? string.Empty;
            int measured = TextRenderer.MeasureText(entry, combo.Font).Width;
            // 28 pixels of room past the text, for example a 300-pixel entry gives a 328-pixel
            // list; the result is never narrower than the combo itself.
            widest = Math.Max(widest, measured + 28);
        }
        return widest;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            WorshipSlideDefaults.DisplayChanged -= OnChurchDisplay;
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        TableChoices = new TableLayoutPanel();
        LabelNumbers = new Label();
        ComboNumbers = new ComboBox();
        LabelDetail = new Label();
        ComboDetail = new ComboBox();
        LabelWhere = new Label();
        ComboWhere = new ComboBox();
        TableChoices.SuspendLayout();
        SuspendLayout();

        TableChoices.ColumnCount = 2;
        TableChoices.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 228f));
        TableChoices.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
        TableChoices.Controls.Add(LabelNumbers, 0, 0);
        TableChoices.Controls.Add(ComboNumbers, 1, 0);
        TableChoices.Controls.Add(LabelDetail, 0, 1);
        TableChoices.Controls.Add(ComboDetail, 1, 1);
        TableChoices.Controls.Add(LabelWhere, 0, 2);
        TableChoices.Controls.Add(ComboWhere, 1, 2);
        TableChoices.Dock = DockStyle.Fill;
        TableChoices.Location = new Point(0, 0);
        TableChoices.Name = "TableChoices";
        TableChoices.RowCount = 3;
        TableChoices.RowStyles.Add(new RowStyle(SizeType.Absolute, 48f));
        TableChoices.RowStyles.Add(new RowStyle(SizeType.Absolute, 48f));
        TableChoices.RowStyles.Add(new RowStyle(SizeType.Absolute, 48f));
        TableChoices.Size = new Size(720, 144);
        TableChoices.TabIndex = 0;

        LabelNumbers.Dock = DockStyle.Fill;
        LabelNumbers.Font = new Font("Segoe UI", 11f, FontStyle.Bold, GraphicsUnit.Point);
        LabelNumbers.ForeColor = Color.Black;
        LabelNumbers.Location = new Point(3, 0);
        LabelNumbers.Name = "LabelNumbers";
        LabelNumbers.Size = new Size(222, 48);
        LabelNumbers.TabIndex = 0;
        LabelNumbers.Text = "CCLI numbers";
        LabelNumbers.TextAlign = ContentAlignment.MiddleLeft;

        ComboNumbers.BackColor = Color.White;
        ComboNumbers.Dock = DockStyle.Fill;
        ComboNumbers.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboNumbers.Font = new Font("Segoe UI", 11f, FontStyle.Regular, GraphicsUnit.Point);
        ComboNumbers.ForeColor = Color.Black;
        ComboNumbers.Location = new Point(231, 8);
        ComboNumbers.Margin = new Padding(4, 8, 4, 8);
        ComboNumbers.Name = "ComboNumbers";
        ComboNumbers.Size = new Size(485, 28);
        ComboNumbers.TabIndex = 1;

        LabelDetail.Dock = DockStyle.Fill;
        LabelDetail.Font = new Font("Segoe UI", 11f, FontStyle.Bold, GraphicsUnit.Point);
        LabelDetail.ForeColor = Color.Black;
        LabelDetail.Location = new Point(3, 48);
        LabelDetail.Name = "LabelDetail";
        LabelDetail.Size = new Size(222, 48);
        LabelDetail.TabIndex = 2;
        LabelDetail.Text = "Credit line";
        LabelDetail.TextAlign = ContentAlignment.MiddleLeft;

        ComboDetail.BackColor = Color.White;
        ComboDetail.Dock = DockStyle.Fill;
        ComboDetail.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboDetail.Font = new Font("Segoe UI", 11f, FontStyle.Regular, GraphicsUnit.Point);
        ComboDetail.ForeColor = Color.Black;
        ComboDetail.Location = new Point(231, 56);
        ComboDetail.Margin = new Padding(4, 8, 4, 8);
        ComboDetail.Name = "ComboDetail";
        ComboDetail.Size = new Size(485, 28);
        ComboDetail.TabIndex = 3;

        LabelWhere.Dock = DockStyle.Fill;
        LabelWhere.Font = new Font("Segoe UI", 11f, FontStyle.Bold, GraphicsUnit.Point);
        LabelWhere.ForeColor = Color.Black;
        LabelWhere.Location = new Point(3, 96);
        LabelWhere.Name = "LabelWhere";
        LabelWhere.Size = new Size(222, 48);
        LabelWhere.TabIndex = 4;
        LabelWhere.Text = "Show credit";
        LabelWhere.TextAlign = ContentAlignment.MiddleLeft;

        ComboWhere.BackColor = Color.White;
        ComboWhere.Dock = DockStyle.Fill;
        ComboWhere.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboWhere.Font = new Font("Segoe UI", 11f, FontStyle.Regular, GraphicsUnit.Point);
        ComboWhere.ForeColor = Color.Black;
        ComboWhere.Location = new Point(231, 104);
        ComboWhere.Margin = new Padding(4, 8, 4, 8);
        ComboWhere.Name = "ComboWhere";
        ComboWhere.Size = new Size(485, 28);
        ComboWhere.TabIndex = 5;

        AutoScaleMode = AutoScaleMode.None;
        BackColor = PrineZo.UI.RockTheme.Page;
        Controls.Add(TableChoices);
        MinimumSize = new Size(360, 144);
        Name = "CreditDisplay";
        Size = new Size(720, 144);
        TableChoices.ResumeLayout(false);
        ResumeLayout(false);
    }
}
