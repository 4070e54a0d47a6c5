/*
 * Modal three-way choice: each button stores a ChoiceKind in Choice, sets DialogResult and closes,
 * so the caller reads Choice after ShowDialog returns. Choice starts as Cancel, so closing the
 * window any other way still reports Cancel.
 */
using System.Windows.Forms;
using PrineZo.Properties;
using PrineZo.UI;

namespace PrineZo;

public partial class FormHostedKeepChoice : Form
{
    public enum ChoiceKind
    {
        Cancel,
        StartNew,
        Move
    }

    public ChoiceKind Choice { get; private set; } = ChoiceKind.Cancel;

    public FormHostedKeepChoice()
    {
        InitializeComponent();
        LorleVelToolTips.Attach(this);
        RockMnemonic.Apply(this);
    }

    private void ButtonStart_Click(object sender, EventArgs e)
    {
        Choice = ChoiceKind.StartNew;
        DialogResult = DialogResult.OK;
        Close();
    }

    private void ButtonMove_Click(object sender, EventArgs e)
    {
        Choice = ChoiceKind.Move;
        DialogResult = DialogResult.OK;
        Close();
    }

    private void ButtonCancelChoice_Click(object sender, EventArgs e)
    {
        Choice = ChoiceKind.Cancel;
        DialogResult = DialogResult.Cancel;
        Close();
    }
}
