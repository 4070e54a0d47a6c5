using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo;

partial class FormFacilities
{
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private static void ConfigureHubButton(RockPillButton button, string text, bool primary)
    {
        button.FlatStyle = FlatStyle.Flat;
        button.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point);
        button.Margin = new Padding(0, 0, 0, 14);
        button.MaximumSize = new Size(340, 48);
        button.MinimumSize = new Size(340, 48);
        button.Size = new Size(340, 48);
        button.Text = text;
        button.CenterText = true;
        button.IsPrimary = primary;
        button.IsLight = !primary;
        button.ForeColor = primary ? Color.White : RockTheme.Header;
        button.UseVisualStyleBackColor = false;
    }

    private void InitializeComponent()
    {
        RockBottomBar = new PrineZo.UI.RockBottomBar();
        RockHeaderBar = new PrineZo.UI.RockHeaderBar();
        LabelBrand = new Label();
        LabelPageTitle = new Label();
        PanelBody = new Panel();
        LabelFacilitiesTitle = new Label();
        LabelFacilitiesHint = new Label();
        ButtonRequestReservation = new PrineZo.UI.RockPillButton();
        ButtonMyReservations = new PrineZo.UI.RockPillButton();
        ButtonSchedule = new PrineZo.UI.RockPillButton();
        ButtonManageFacilities = new PrineZo.UI.RockPillButton();
        ButtonApprovalQueue = new PrineZo.UI.RockPillButton();
        LabelPendingCount = new Label();
        PanelApproval = new Panel();
        FlowLayoutPanelHub = new FlowLayoutPanel();
        ButtonFacilitiesHelp = new PrineZo.UI.RockPillButton();
        ButtonFacilitiesClose = new PrineZo.UI.RockPillButton();
        RockHeaderBar.SuspendLayout();
        PanelBody.SuspendLayout();
        RockBottomBar.SuspendLayout();
        SuspendLayout();
        //
        // LabelFacilitiesTitle
        //
        LabelFacilitiesTitle.Font = new Font("Segoe UI", 28F, FontStyle.Bold, GraphicsUnit.Point);
        LabelFacilitiesTitle.Location = new Point(36, 20);
        LabelFacilitiesTitle.Name = "LabelFacilitiesTitle";
        LabelFacilitiesTitle.Visible = false;
        LabelFacilitiesTitle.Size = new Size(700, 52);
        LabelFacilitiesTitle.Text = Strings.Facilities_LabelFacilitiesTitle_Text;
        //
        // LabelFacilitiesHint
        //
        LabelFacilitiesHint.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point);
        LabelFacilitiesHint.Location = new Point(36, 12);
        LabelFacilitiesHint.Name = "LabelFacilitiesHint";
        LabelFacilitiesHint.Size = new Size(980, 56);
        LabelFacilitiesHint.Text = Strings.Facilities_LabelFacilitiesHint_Text;
        //
        // ButtonRequestReservation
        //
        ConfigureHubButton(ButtonRequestReservation, "Request a Reservation", primary: true);
        ButtonRequestReservation.Click += ButtonRequestReservation_Click;
        //
        // ButtonMyReservations
        //
        ConfigureHubButton(ButtonMyReservations, "My Reservations", primary: false);
        ButtonMyReservations.Click += ButtonMyReservations_Click;
        //
        // ButtonSchedule
        //
        ConfigureHubButton(ButtonSchedule, "Schedule", primary: false);
        ButtonSchedule.Click += ButtonSchedule_Click;
        //
        // ButtonManageFacilities
        //
        ConfigureHubButton(ButtonManageFacilities, "Manage Facilities", primary: false);
        ButtonManageFacilities.Click += ButtonManageFacilities_Click;
        //
        // ButtonApprovalQueue (inside queue panel)
        //
        ConfigureHubButton(ButtonApprovalQueue, "Approval Queue", primary: false);
        ButtonApprovalQueue.Location = new Point(0, 0);
        ButtonApprovalQueue.Margin = new Padding(0);
        ButtonApprovalQueue.Click += ButtonApprovalQueue_Click;
        //
        // LabelPendingCount (beside queue button in panel)
        //
        LabelPendingCount.Font = new Font("Segoe UI", 16F, FontStyle.Bold, GraphicsUnit.Point);
        LabelPendingCount.Location = new Point(500, 12);
        LabelPendingCount.Name = "LabelPendingCount";
        LabelPendingCount.Size = new Size(480, 40);
        LabelPendingCount.Text = Strings.Facilities_LabelPendingCount_Text;
        //
        // PanelApproval
        //
        PanelApproval.Controls.Add(ButtonApprovalQueue);
        PanelApproval.Controls.Add(LabelPendingCount);
        PanelApproval.Margin = new Padding(0, 0, 0, 14);
        PanelApproval.MaximumSize = new Size(1000, 70);
        PanelApproval.MinimumSize = new Size(1000, 70);
        PanelApproval.Name = "PanelApproval";
        PanelApproval.Size = new Size(1000, 70);
        //
        // FlowLayoutPanelHub
        //
        FlowLayoutPanelHub.Controls.Add(ButtonRequestReservation);
        FlowLayoutPanelHub.Controls.Add(ButtonMyReservations);
        FlowLayoutPanelHub.Controls.Add(ButtonSchedule);
        FlowLayoutPanelHub.Controls.Add(ButtonManageFacilities);
        FlowLayoutPanelHub.Controls.Add(PanelApproval);
        FlowLayoutPanelHub.FlowDirection = FlowDirection.TopDown;
        FlowLayoutPanelHub.Location = new Point(36, 84);
        FlowLayoutPanelHub.Margin = new Padding(0);
        FlowLayoutPanelHub.Name = "FlowLayoutPanelHub";
        FlowLayoutPanelHub.Padding = new Padding(0);
        FlowLayoutPanelHub.Size = new Size(1020, 430);
        FlowLayoutPanelHub.WrapContents = false;
        //
        // ButtonFacilitiesHelp
        //
        ButtonFacilitiesHelp.BackColor = Color.WhiteSmoke;
        ButtonFacilitiesHelp.FlatStyle = FlatStyle.Flat;
        ButtonFacilitiesHelp.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonFacilitiesHelp.Location = new Point(732, 12);
        ButtonFacilitiesHelp.Name = "ButtonFacilitiesHelp";
        ButtonFacilitiesHelp.CenterText = true;
        ButtonFacilitiesHelp.IsPrimary = false;
        ButtonFacilitiesHelp.IsLight = false;
        ButtonFacilitiesHelp.IsDanger = true;
        ButtonFacilitiesHelp.ForeColor = RockTheme.Danger;
        ButtonFacilitiesHelp.AccessibleName = Strings.Facilities_ButtonFacilitiesHelp_AccessibleName;
        ButtonFacilitiesHelp.TabStop = false;
        ButtonFacilitiesHelp.Text = Strings.Facilities_ButtonFacilitiesHelp_Text;
        ButtonFacilitiesHelp.Size = new Size(120, 48);
        ButtonFacilitiesHelp.UseVisualStyleBackColor = false;
        ButtonFacilitiesHelp.Click += ButtonFacilitiesHelp_Click;
        //
        // ButtonFacilitiesClose
        //
        ButtonFacilitiesClose.BackColor = Color.WhiteSmoke;
        ButtonFacilitiesClose.FlatStyle = FlatStyle.Flat;
        ButtonFacilitiesClose.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ButtonFacilitiesClose.CenterText = true;
        ButtonFacilitiesClose.IsLight = true;
        ButtonFacilitiesClose.ForeColor = RockTheme.Header;
        ButtonFacilitiesClose.Location = new Point(864, 12);
        ButtonFacilitiesClose.Name = "ButtonFacilitiesClose";
        ButtonFacilitiesClose.Size = new Size(200, 48);
        ButtonFacilitiesClose.Text = Strings.Facilities_ButtonFacilitiesClose_Text;
        ButtonFacilitiesClose.UseVisualStyleBackColor = false;
        ButtonFacilitiesClose.Click += ButtonFacilitiesClose_Click;
        //
        // RockHeaderBar
        //
        RockHeaderBar.BackColor = RockTheme.Header;
        RockHeaderBar.Controls.Add(LabelBrand);
        RockHeaderBar.Controls.Add(LabelPageTitle);
        RockHeaderBar.Dock = DockStyle.Top;
        RockHeaderBar.ForeColor = RockTheme.HeaderText;
        RockHeaderBar.Location = new Point(0, 0);
        RockHeaderBar.Name = "RockHeaderBar";
        RockHeaderBar.Size = new Size(1080, 64);
        RockHeaderBar.TabIndex = 0;
        //
        // LabelBrand
        //
        LabelBrand.BackColor = RockTheme.Header;
        LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelBrand.ForeColor = RockTheme.HeaderText;
        LabelBrand.Location = new Point(20, 16);
        LabelBrand.Name = "LabelBrand";
        LabelBrand.Size = new Size(220, 32);
        LabelBrand.TabIndex = 0;
        LabelBrand.Text = Strings.Facilities_LabelBrand_Text;
        LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
        //
        // LabelPageTitle
        //
        LabelPageTitle.BackColor = RockTheme.Header;
        LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
        LabelPageTitle.ForeColor = RockTheme.HeaderText;
        LabelPageTitle.Location = new Point(250, 14);
        LabelPageTitle.Name = "LabelPageTitle";
        LabelPageTitle.Size = new Size(810, 36);
        LabelPageTitle.TabIndex = 1;
        LabelPageTitle.Text = Strings.Facilities_LabelPageTitle_Text;
        LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
        //
        // PanelBody
        //
        PanelBody.BackColor = RockTheme.Page;
        PanelBody.Dock = DockStyle.Fill;
        PanelBody.Location = new Point(0, 64);
        PanelBody.Name = "PanelBody";
        PanelBody.Size = new Size(1080, 628);
        PanelBody.TabIndex = 1;
        //
        // RockBottomBar
        //
        RockBottomBar.BackColor = RockTheme.Header;
        RockBottomBar.Dock = DockStyle.Bottom;
        RockBottomBar.ForeColor = RockTheme.HeaderText;
        RockBottomBar.Location = new Point(0, 692);
        RockBottomBar.Name = "RockBottomBar";
        RockBottomBar.Controls.Add(ButtonFacilitiesClose);
        RockBottomBar.Controls.Add(ButtonFacilitiesHelp);
        RockBottomBar.Size = new Size(1080, 72);
        RockBottomBar.TabIndex = 2;
        //
        // FormFacilities
        //
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = RockTheme.Page;
        ClientSize = new Size(1080, 764);
        PanelBody.Controls.Add(LabelFacilitiesTitle);
        PanelBody.Controls.Add(LabelFacilitiesHint);
        PanelBody.Controls.Add(FlowLayoutPanelHub);
        Controls.Add(PanelBody);
        Controls.Add(RockBottomBar);
        Controls.Add(RockHeaderBar);
        ActiveControl = ButtonRequestReservation;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        ShowIcon = false;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        TopMost = true;
        Name = "FormFacilities";
        Text = Strings.Facilities_Form_Text;
        RockHeaderBar.ResumeLayout(false);
        PanelBody.ResumeLayout(false);
        RockBottomBar.ResumeLayout(false);
        ResumeLayout(false);
    }

    private IContainer components = null!;
    private Label LabelFacilitiesTitle = null!;
    private Label LabelFacilitiesHint = null!;
    private RockPillButton ButtonRequestReservation = null!;
    private RockPillButton ButtonMyReservations = null!;
    private RockPillButton ButtonSchedule = null!;
    private RockPillButton ButtonManageFacilities = null!;
    private RockPillButton ButtonApprovalQueue = null!;
    private Label LabelPendingCount = null!;
    private Panel PanelApproval = null!;
    private FlowLayoutPanel FlowLayoutPanelHub = null!;
    private RockPillButton ButtonFacilitiesHelp = null!;
    private RockPillButton ButtonFacilitiesClose = null!;
    private RockHeaderBar RockHeaderBar = null!;
    private Label LabelBrand = null!;
    private Label LabelPageTitle = null!;
    private Panel PanelBody = null!;
    private RockBottomBar RockBottomBar = null!;
}
