/*
 * A user control that lays out one row with a fund dropdown, an amount box and a remove button.
 * The containing code reads and wires them through the exposed properties.
 */
using System.Windows.Forms;
using PrineZo.UI;

namespace PrineZo.CustomControls;

public class OfferingAllocationRow : UserControl
{
    private System.ComponentModel.IContainer components;
    private ComboBox ComboBoxFund;
    private TextBox TextBoxAmount;
    private RockPillButton ButtonRemove;

    public OfferingAllocationRow()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
    }

    public ComboBox FundList => ComboBoxFund;

    public TextBox AmountText => TextBoxAmount;

    /// <summary>
    /// The remove button is a RockPillButton but is exposed as a plain Button.
    /// </summary>
    public Button RemoveButton => ButtonRemove;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComboBoxFund = new ComboBox();
        TextBoxAmount = new TextBox();
        ButtonRemove = new RockPillButton();
        SuspendLayout();
        // 
        // ComboBoxFund
        // 
        ComboBoxFund.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboBoxFund.Font = new System.Drawing.Font("Segoe UI", 12F);
        ComboBoxFund.Location = new System.Drawing.Point(8, 8);
        ComboBoxFund.Name = "ComboBoxFund";
        ComboBoxFund.Size = new System.Drawing.Size(260, 32);
        ComboBoxFund.TabIndex = 0;
        // 
        // TextBoxAmount
        // 
        TextBoxAmount.Font = new System.Drawing.Font("Segoe UI", 12F);
        TextBoxAmount.Location = new System.Drawing.Point(280, 8);
        TextBoxAmount.Name = "TextBoxAmount";
        TextBoxAmount.Size = new System.Drawing.Size(120, 32);
        TextBoxAmount.TabIndex = 1;
        // 
        // ButtonRemove
        // 
        ButtonRemove.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        ButtonRemove.Location = new System.Drawing.Point(424, 4);
        ButtonRemove.Name = "ButtonRemove";
        ButtonRemove.CenterText = true;
        ButtonRemove.IsDanger = true;
        ButtonRemove.ForeColor = PrineZo.UI.RockTheme.Danger;
        ButtonRemove.Size = new System.Drawing.Size(160, 36);
        ButtonRemove.TabIndex = 2;
        ButtonRemove.Text = Strings.OfferingAllocationRow_ButtonRemove_Text;
        // 
        // OfferingAllocationRow
        // 
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        Controls.Add(ComboBoxFund);
        Controls.Add(TextBoxAmount);
        Controls.Add(ButtonRemove);
        Name = "OfferingAllocationRow";
        Size = new System.Drawing.Size(600, 48);
        ResumeLayout(false);
        PerformLayout();
    }
}
