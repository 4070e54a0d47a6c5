/*
 * A modal dialog that shows a picture on an editable canvas so the user can place or move facility
 * pins, then save or cancel. The constructor hands the canvas copies of the given pins. After the
 * dialog closes with OK, the caller reads the resulting list through Pins. Save and Cancel each
 * set the dialog result and close; Enter and Escape trigger them through AcceptButton and
 * CancelButton.
 */
using System.ComponentModel;
using PrineZo.UI;


namespace PrineZo;

public class FormFacilityMapPlacer : Form {
    public FormFacilityMapPlacer(string title, string instructions, Image picture, List<FacilityMapPin> pins, int activeId) {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        // These assignments run after InitializeComponent, so they replace the default header text
        // set there.
        LabelPageTitle.Text = title;
        LabelMapPlacerInstructions.Text = instructions;
        List<FacilityMapPin> copies = new();
        // A null pin list is treated as empty, so the canvas always gets a list.
        foreach (FacilityMapPin pin in pins ?? new List<FacilityMapPin>())
            copies.Add(pin.Copy());
        CanvasMapPlacer.Picture = picture;
        CanvasMapPlacer.Pins = copies;
        CanvasMapPlacer.ActiveId = activeId;
        CanvasMapPlacer.Editable = true;
    }

    /// <summary>
    /// Returns whatever list the canvas currently holds, including the user's edits; read it after
    /// an OK result.
    /// </summary>
    public List<FacilityMapPin> Pins {
        get { return CanvasMapPlacer.Pins; }
    }

    private void ButtonMapPlacerSave_Click(object sender, EventArgs e) {
        DialogResult = DialogResult.OK;
        Close();
    }

    private void ButtonMapPlacerCancel_Click(object sender, EventArgs e) {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    protected override void Dispose(bool disposing) {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        RockHeaderBar = new RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        LabelMapPlacerInstructions = new Label();
        CanvasMapPlacer = new FacilityMapCanvas();
        RockBottomBar = new RockBottomBar();
        ButtonMapPlacerSave = new RockPillButton();
        ButtonMapPlacerCancel = new RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        RockBottomBar.SuspendLayout();
        SuspendLayout();

        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.ForeColor = RockTheme.HeaderText;
        RockHeaderBar.Location = new Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(1200, 64);
        RockHeaderBar.TabIndex = 0;

        LabelBrand.BackColor = RockTheme.Header;
        LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(220, 32);
        LabelBrand.TabIndex = 0;
        LabelBrand.Text = Strings.Get("FacilityMapPlacer_LabelBrand_Text");
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;

        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(250, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(930, 36);
        LabelPageTitle.TabIndex = 1;
        LabelPageTitle.Text = Strings.Get("FacilityMapPlacer_Form_Text");
        LabelPageTitle.TextAlign = ContentAlignment.MiddleCenter;

        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Controls.Add(CanvasMapPlacer);
        PanelBody.Controls.Add(LabelMapPlacerInstructions);
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Padding = new Padding(16, 8, 16, 16);
        PanelBody.Size = new Size(1200, 764);
        PanelBody.TabIndex = 1;

        LabelMapPlacerInstructions.Dock = DockStyle.Top;
        LabelMapPlacerInstructions.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point);
        LabelMapPlacerInstructions.Name = "LabelMapPlacerInstructions";
        LabelMapPlacerInstructions.Size = new Size(1168, 64);
        LabelMapPlacerInstructions.TabIndex = 0;
        LabelMapPlacerInstructions.TextAlign = ContentAlignment.MiddleLeft;

        CanvasMapPlacer.Dock = DockStyle.Fill;
        CanvasMapPlacer.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point);
        CanvasMapPlacer.Name = "CanvasMapPlacer";
        CanvasMapPlacer.TabIndex = 1;

        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Controls.Add(ButtonMapPlacerSave);
        RockBottomBar.Controls.Add(ButtonMapPlacerCancel);
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.ForeColor = RockTheme.HeaderText;
        RockBottomBar.Location = new Point(0, 828);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Size = new Size(1200, 72);
        RockBottomBar.TabIndex = 2;

        ButtonMapPlacerSave.Name = "ButtonMapPlacerSave";
        StyleButton(ButtonMapPlacerSave, Strings.Get("FacilityMapPlacer_ButtonMapPlacerSave_Text"), true, false, 732, 12, 220);
        ButtonMapPlacerSave.Click += ButtonMapPlacerSave_Click;

        ButtonMapPlacerCancel.Name = "ButtonMapPlacerCancel";
        StyleButton(ButtonMapPlacerCancel, Strings.Get("FacilityMapPlacer_ButtonMapPlacerCancel_Text"), false, false, 964, 12, 220);
        ButtonMapPlacerCancel.Click += ButtonMapPlacerCancel_Click;

        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        this.BackColor = RockTheme.Page;
        ClientSize = new Size(1200, 900);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        AcceptButton = ButtonMapPlacerSave;
        CancelButton = ButtonMapPlacerCancel;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        ShowIcon = false;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        Name = "FormFacilityMapPlacer";
        this.Text = Strings.Get("FacilityMapPlacer_Form_Text");
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }

    static void StyleButton(RockPillButton button, string text, bool primary, bool danger, int x, int y, int width) {
        button.FlatStyle = FlatStyle.Flat;
        button.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
        button.Location = new Point(x, y);
        button.Size = new Size(width, 48);
        button.Text = text;
        button.CenterText = true;
        button.IsPrimary = primary;
        button.IsDanger = danger;
        // A button that is neither primary nor danger, such as Cancel here, is drawn light with
        // header-colored text.
        button.IsLight = !primary && !danger;
        button.ForeColor = primary ? Color.White : RockTheme.Header;
        button.UseVisualStyleBackColor = false;
    }

    private IContainer components = null;
    private RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private Label LabelMapPlacerInstructions;
    private FacilityMapCanvas CanvasMapPlacer;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonMapPlacerSave;
    private RockPillButton ButtonMapPlacerCancel;
}
