/*
 * Shows a fixed-size modal confirmation for unlinking a team and reports the keep-members choice
 * through KeepMembers. The constructor builds the controls, then puts the team name into the body
 * text. Confirm returns OK and Cancel returns Cancel, also bound to Enter and Escape, so callers
 * read KeepMembers after ShowDialog gives OK.
 */
using System.ComponentModel;
using PrineZo.UI;

namespace PrineZo.Forms;

/// <summary>
/// The modal dialog that confirms unlinking a team from its group. It names
/// the team, and the keep-members toggle (on by default) decides whether the
/// members stay in the group when the link is severed.
/// </summary>
public class FormUnlinkGroup : Form
{
    private IContainer components;
    private PrineZo.UI.RockHeaderBar RockHeaderBar;
    private Label LabelBrand;
    private Label LabelPageTitle;
    private Panel PanelBody;
    private Label LabelBody;
    private RockToggle CheckBoxKeep;
    private RockBottomBar RockBottomBar;
    private RockPillButton ButtonUseNone;
    private RockPillButton ButtonCancel;

    /// <summary>
    /// teamName fills the body text's format placeholder, replacing the unformatted text set in
    /// InitializeComponent.
    /// </summary>
    public FormUnlinkGroup(string teamName)
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
        // A null teamName formats as empty text, while a malformed placeholder in the resource
        // string throws FormatException.
        LabelBody.Text = string.Format(Strings.NotificationGroups_Unlink_Body, teamName);
        // Keep-members is set on again after the designer setup, so the default holds whatever the
        // designer code says.
        CheckBoxKeep.Checked = true;
    }

    /// <summary>
    /// Whether the members stay in the group when the link is severed.
    /// </summary>
    public bool KeepMembers => CheckBoxKeep.Checked;

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        // components is never assigned here, so this branch only runs if the designer adds
        // components.
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Docked heights add up to the client area: header 64, body 304 and bottom bar 72 make 440.
    /// Layout stays suspended until all these properties are set.
    /// </summary>
    private void InitializeComponent()
    {
        this.RockBottomBar = new PrineZo.UI.RockBottomBar();
        this.ButtonUseNone = new PrineZo.UI.RockPillButton();
        this.ButtonCancel = new PrineZo.UI.RockPillButton();
        this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
        this.LabelBrand = new System.Windows.Forms.Label();
        this.LabelPageTitle = new System.Windows.Forms.Label();
        this.PanelBody = new System.Windows.Forms.Panel();
        this.LabelBody = new System.Windows.Forms.Label();
        this.CheckBoxKeep = new PrineZo.UI.RockToggle();
        this.RockHeaderBar.SuspendLayout();
        this.PanelBody.SuspendLayout();
        this.RockBottomBar.SuspendLayout();
        this.SuspendLayout();
        this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
        this.RockHeaderBar.Controls.Add(this.LabelBrand);
        this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
        this.RockHeaderBar.Dock = System.Windows.Forms.DockStyle.Top;
        this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        this.RockHeaderBar.Location = new System.Drawing.Point(0, 0);
        this.RockHeaderBar.Name = "RockHeaderBar";
        this.RockHeaderBar.Size = new System.Drawing.Size(760, 64);
        this.RockHeaderBar.TabIndex = 0;
        this.LabelBrand.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        this.LabelBrand.Location = new System.Drawing.Point(20, 16);
        this.LabelBrand.Name = "LabelBrand";
        this.LabelBrand.Size = new System.Drawing.Size(220, 32);
        this.LabelBrand.Text = PrineZo.Strings.Teams_LabelBrand_Text;
        this.LabelPageTitle.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        this.LabelPageTitle.Location = new System.Drawing.Point(250, 14);
        this.LabelPageTitle.Name = "LabelPageTitle";
        this.LabelPageTitle.Size = new System.Drawing.Size(490, 36);
        this.LabelPageTitle.Text = PrineZo.Strings.NotificationGroups_Unlink_Title;
        this.LabelPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
        this.PanelBody.Controls.Add(this.LabelBody);
        this.PanelBody.Controls.Add(this.CheckBoxKeep);
        this.PanelBody.Dock = System.Windows.Forms.DockStyle.Fill;
        this.PanelBody.Location = new System.Drawing.Point(0, 64);
        this.PanelBody.Name = "PanelBody";
        this.PanelBody.Size = new System.Drawing.Size(760, 304);
        this.PanelBody.TabIndex = 1;
        this.LabelBody.Font = new System.Drawing.Font("Segoe UI", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.LabelBody.ForeColor = PrineZo.UI.RockTheme.Label;
        this.LabelBody.Location = new System.Drawing.Point(24, 16);
        this.LabelBody.Name = "LabelBody";
        this.LabelBody.Size = new System.Drawing.Size(712, 180);
        this.LabelBody.Text = PrineZo.Strings.NotificationGroups_Unlink_Body;
        this.CheckBoxKeep.Checked = true;
        this.CheckBoxKeep.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.CheckBoxKeep.ForeColor = PrineZo.UI.RockTheme.Label;
        this.CheckBoxKeep.Location = new System.Drawing.Point(24, 208);
        this.CheckBoxKeep.Name = "CheckBoxKeep";
        this.CheckBoxKeep.Size = new System.Drawing.Size(712, 48);
        this.CheckBoxKeep.Text = PrineZo.Strings.NotificationGroups_Unlink_Keep;
        this.ButtonUseNone.CenterText = true;
        this.ButtonUseNone.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.ButtonUseNone.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.ButtonUseNone.IsPrimary = true;
        this.ButtonUseNone.Location = new System.Drawing.Point(408, 12);
        this.ButtonUseNone.Name = "ButtonUseNone";
        this.ButtonUseNone.Size = new System.Drawing.Size(160, 48);
        this.ButtonUseNone.Text = PrineZo.Strings.NotificationGroups_Unlink_Confirm;
        this.ButtonCancel.CenterText = true;
        this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.ButtonCancel.Font = new System.Drawing.Font("Segoe UI Semibold", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.ButtonCancel.IsLight = true;
        this.ButtonCancel.Location = new System.Drawing.Point(584, 12);
        this.ButtonCancel.Name = "ButtonCancel";
        this.ButtonCancel.Size = new System.Drawing.Size(160, 48);
        this.ButtonCancel.Text = PrineZo.Strings.Common_Cancel;
        this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
        this.RockBottomBar.Controls.Add(this.ButtonUseNone);
        this.RockBottomBar.Controls.Add(this.ButtonCancel);
        this.RockBottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.RockBottomBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
        this.RockBottomBar.Location = new System.Drawing.Point(0, 368);
        this.RockBottomBar.Name = "RockBottomBar";
        this.RockBottomBar.Size = new System.Drawing.Size(760, 72);
        this.RockBottomBar.TabIndex = 2;
        this.AcceptButton = this.ButtonUseNone;
        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.BackColor = PrineZo.UI.RockTheme.Page;
        this.CancelButton = this.ButtonCancel;
        this.ClientSize = new System.Drawing.Size(760, 440);
        this.Controls.Add(this.PanelBody);
        this.Controls.Add(this.RockBottomBar);
        this.Controls.Add(this.RockHeaderBar);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "FormUnlinkGroup";
        this.ShowIcon = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = PrineZo.Strings.NotificationGroups_Unlink_Title;
        this.RockHeaderBar.ResumeLayout(false);
        this.PanelBody.ResumeLayout(false);
        this.RockBottomBar.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
