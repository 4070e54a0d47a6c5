/*
 * One mapping row: a source fund label beside a drop-down list for picking a fund. Bind stores the
 * source in SourceFund and in the combo's Tag, so code reaching the row through FundCombo can
 * still tell which source it maps.
 */
using System.ComponentModel;
using PrineZo.UI;

namespace PrineZo.CustomControls;

public class TithelyFundMapRow : UserControl
{
    private IContainer components;
    private Label LabelSource;
    private ComboBox ComboBoxFund;

    public TithelyFundMapRow()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
    }

    public string SourceFund { get; private set; } = string.Empty;

    public ComboBox FundCombo => ComboBoxFund;

    public void Bind(string source)
    {
        SourceFund = source ?? string.Empty;
        // A blank source shows as "(Blank fund)" while SourceFund and the Tag stay empty.
        LabelSource.Text = SourceFund.Length == 0 ? "(Blank fund)" : SourceFund;
        ComboBoxFund.Tag = SourceFund;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components is not null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        LabelSource = new Label();
        ComboBoxFund = new ComboBox();
        SuspendLayout();
        // 
        // LabelSource
        // 
        LabelSource.Font = new Font("Segoe UI", 12F);
        LabelSource.Location = new Point(8, 4);
        LabelSource.Name = "LabelSource";
        LabelSource.Size = new Size(280, 28);
        LabelSource.TabIndex = 0;
        // 
        // ComboBoxFund
        // 
        ComboBoxFund.DropDownStyle = ComboBoxStyle.DropDownList;
        ComboBoxFund.Font = new Font("Segoe UI", 12F);
        ComboBoxFund.Location = new Point(300, 0);
        ComboBoxFund.Name = "ComboBoxFund";
        ComboBoxFund.Size = new Size(460, 32);
        ComboBoxFund.TabIndex = 1;
        // 
        // TithelyFundMapRow
        // 
        AutoScaleMode = AutoScaleMode.None;
        Controls.Add(LabelSource);
        Controls.Add(ComboBoxFund);
        Name = "TithelyFundMapRow";
        Size = new Size(760, 32);
        ResumeLayout(false);
    }
}
